/*
 * Preset that holds a transform for the digsite clearing minigame's level objects.
 */
using UnityEngine;

public class ClearDigsiteMinigameBalancing : MiniGamePreset
{
    [SerializeField] private Transform _levelObjects;

    public Transform Objects => _levelObjects;
}
