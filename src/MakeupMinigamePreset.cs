/*
 * Settings for the makeup minigame: whether lipstick is part of the run (on by default) and the
 * time penalty per eye poke (1000 by default).
 */
using ELRENOR;
using UnityEngine;

public class MakeupMinigamePreset : MiniGamePreset
{
    public bool DoLipstick   => _doLipstick;
    public int EyePokePenalty => _eyePokePenalty;
    [SerializeField] private bool _doLipstick = true;
    [SerializeField] private int  _eyePokePenalty = 1000;
    
}
