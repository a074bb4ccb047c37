/*
 * Timed makeup minigame whose win behaviours run in order. The first time a preset with lipstick
 * is played, it grants extra time and stores a flag so that later runs get none.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;

public class MakeupMinigame : THMinigame<MakeupMinigamePreset>
{
    [SerializeField] private int _additionalTimeFirstLipstick = 5000;
    public override bool IsInfinite => false;

    protected override bool Ordered => true;

    public override void Initialize(MiniGamePreset preset, MiniGame owner, Customer customer)
    {
        base.Initialize(preset, owner, customer);

        if (Preset.DoLipstick && !PlayerData.HasKey("FirstLipstickDone")) // First time player has done this minigame with lipstick 
        {
            // The field is in milliseconds: the default 5000 adds 5 seconds.
            TimeLeftInSeconds += _additionalTimeFirstLipstick / 1000f;
            PlayerData.SaveInt("FirstLipstickDone", 1);
        }
    }

    protected override IEnumerator StartMinigame()
    {
        yield return null;
    }
}
