/*
 * Per-clip timeline data: the minigame to run, its settings, and a flag that lets the mixer start
 * it only once.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CineMinigamePlayableBehaviour : PlayableBehaviour
{
	public MiniGame miniGame;
    public CineMinigameBaseSettigns miniGameSettings;

	public bool hasBeenPlayed { get; set; }

	public override void OnGraphStart(Playable playable)
	{
	}
}
