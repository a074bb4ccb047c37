/*
 * Preset that sets how many leaves the leaf cutting minigame spawns, eight by default.
 */
using UnityEngine;

public class CutLeavesMinigamePreset : MiniGamePreset
{
    [SerializeField] private int _leaveAmount = 8;

    public int LeaveAmount => _leaveAmount;
}
