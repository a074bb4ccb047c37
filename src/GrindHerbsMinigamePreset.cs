/*
 * Preset holding how long the pestle must grind a herb.
 */
using UnityEngine;

public class GrindHerbsMinigamePreset : MiniGamePreset
{
    public float GrindDuration => _grindDuration;
    [SerializeField] private float _grindDuration = 1;
}
