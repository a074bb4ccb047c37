/*
 * Eye that a face click can hit. Each poke subtracts the preset's EyePokePenalty from the
 * minigame's time.
 */
using UnityEngine;

public class MakeupMinigameEye : MinigameBehaviour<MakeupMinigame>
{
    private bool _wasPoked;

    public void DoEyePoke()
    {
        _wasPoked = true;
        _minigame.RemoveTime(_minigame.Preset.EyePokePenalty);
    }
}
