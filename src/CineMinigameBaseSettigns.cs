/*
 * Base asset for minigame settings. The static CurrentSettings holds the settings of the minigame
 * that a timeline is running.
 */
using System;
using UnityEngine;

[Serializable]
public class CineMinigameBaseSettigns : ScriptableObject
{
	public static CineMinigameBaseSettigns CurrentSettings;
}
