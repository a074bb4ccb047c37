/*
 * Empty preset type for the printing minigame.
 */
using UnityEngine;

public class PrintingMinigamePreset : MiniGamePreset
{
}
