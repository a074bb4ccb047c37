/*
 * Service with a balloon sprite set in the inspector or through SetBalloonSprite; it can be
 * provided in every level and gives mood only when handled manually.
 */
using ELRENOR;
using UnityEngine;

public class SelfTreatment : Service
{
    [SerializeField]
    private Sprite balloonSprite = null;

    public override Sprite GetBalloonSprite()
    {
        return balloonSprite;
    }

    public override int GetMaxMoodGain()
    {
        // An automatic self treatment gives no mood, so its maximum is 0.
        if (IsAutomatic)
        {
            return 0;   //Only matters manually
        }

        return ScriptableObjectSingleton<GameParameters>.Instance.maxMoodGainForSelfTreatment;
    }

    public override bool CanBeProvidedInLevel(LevelBalancing levelBalancing)
    {
        return true;
    }

    public void SetBalloonSprite(Sprite sprite)
    {
        balloonSprite = sprite;
    }
}
