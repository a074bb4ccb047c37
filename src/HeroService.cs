/*
 * A service the hero performs, whose result is a StartGame minigame and whose balloon sprite can
 * be replaced at runtime. HasGame needs both resultGame and its gamePrefab to be set. Without them
 * the service counts as basic, and its maximum mood gain comes from the GameParameters value for
 * basic services.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Serialization;

public class HeroService : Service
{
    /// <summary>
    /// Static, so one value is shared by every HeroService.
    /// </summary>
    public static MinigameItemType MinigameItemToUse;

    [SerializeField]
    public TimedAnimation heroTimedAnimation;

    [SerializeField]
    private bool _startGameDuringHeroWork = true;

    [Space(6)]
    public StartGame resultGame;

    [SerializeField]
    public TimedAnimation waitForHeroAnimation;

    [SerializeField]
    public MinigameItemType minigameItemType;

    [Space(6), SerializeField]
    private Sprite balloonSprite;

    [Tooltip("SFX played when the Hero gives to the Customer their request.")]
    public SFX onDeliveredSFX;

    public SFX onCustomerStartWorkingSFX;


    public virtual ServiceResult result
    {
        get { return resultGame; }
    }

    public override Sprite GetBalloonSprite()
    {
        return balloonSprite;
    }

    public virtual void SetBalloonSprite(Sprite sprite)
    {
        balloonSprite = sprite;
    }

    public virtual bool HasGame()
    {
        if (resultGame == null)
            return false;
        return resultGame.gamePrefab != null;
    }

    public override int GetMaxMoodGain()
    {
        if (!HasGame())
        {
            return ScriptableObjectSingleton<GameParameters>.Instance.maxMoodGainForBasicService;
        }

        return resultGame.GetMaxMoodGain();
    }

    public override bool CanBeProvidedInLevel(LevelBalancing levelBalancing) => true;

    public bool StartGameDuringHeroWork => _startGameDuringHeroWork;
}
