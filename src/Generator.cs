/*
 * Runs a generator that stays full for a span of level time and then empties unless the hero
 * refills it with a needed product. Refill sets _emptyTime to the current level time plus the
 * active duration and a grace time. Update compares level time with _emptyTime to drive the
 * nearly-empty animator bool, the balloon asking for the product, the work gauge and the switch to
 * empty. Emptying applies a negative bonus and refilling reverts it, with an event raised on each
 * change of the full flag. Hero work pauses the countdown and refills on completion.
 */
using ELRENOR;
using ELRENOR.Core;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;
using UnityEngine.Audio;

public class Generator : GameButton
{
    /// <summary>
    /// Level-time milliseconds the gauge takes to drain from full to empty.
    /// </summary>
    [SerializeField]
    int _activeDuration;

    /// <summary>
    /// Added to _emptyTime but not to the gauge divisor, so after a refill the gauge stays clamped
    /// at 1 for this many milliseconds.
    /// </summary>
    [SerializeField]
    int _timeBeforeGaugeDrop;

    /// <summary>
    /// How many milliseconds before _emptyTime the nearly-empty state begins.
    /// </summary>
    [SerializeField]
    private int _nearlyEmptyTime;

    [Required]
    [SerializeField]
    private Product _neededProduct;

    [SerializeField]
    public TimedAnimation workAnimation;

    [SerializeField]
    private SFX workSFX;

    [SerializeField]
    private SFX _emptySFX;

    [SerializeField]
    private SFX _startSFX;

    [AnchorRef(iconName = "gauge")]
    [SerializeField]
    public AnchorReference gaugePoint;

    [AnchorRef(iconName = "balloon")]
    [SerializeField]
    public AnchorReference balloonPoint;

    [Required]
    [SerializeField]
    private NegativeBonus _emptyBonus;

    [InfoBox("trigger: full, empty, refilling\nbool: nearlyEmpty")]
    [Required]
    [SerializeField]
    private Animator _animator;

    private WorkGauge _workGauge;

    private int _workedTime;
    private GeneratorBalloon _balloon;

    /// <summary>
    /// Level time, in milliseconds, at which the generator empties.
    /// </summary>
    [ReadOnly, ShowInInspector]
    int _emptyTime;

    [ReadOnly, ShowInInspector]
    bool _heroWorking;

    /// <summary>
    /// Starts true, so the first Refill returns before raising generatorFull or reverting the
    /// bonus.
    /// </summary>
    [ReadOnly, ShowInInspector]
    private bool _full = true;
    private static Generator _instance;
    private bool _shiftOver;

    public bool Full
    {
        get { return _full; }
    }

    public static Generator Instance
    {
        get { return _instance; }
    }

    protected override AudioMixerGroup audioMixerGroup
    {
        get { return ScriptableObjectSingleton<GameParameters>.Instance.generatorAMG; }
    }

    public override SFX onClickedSFX {
        get { return ScriptableObjectSingleton<GameParameters>.Instance.generatorClickSFX; }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        using (GameEventSystem.Context(this))
        {
            var gameEvents = GameEventSystem.Events;
            gameEvents.startOfShift.AddListener(OnStartOfShift);
            gameEvents.endOfShift.AddListener(OnEndOfShift);
            gameEvents.workStarting.AddListener(OnHeroStartWork);
            gameEvents.workFinished.AddListener(OnHeroFinishedWork);
        }

        // The last enabled generator becomes the instance, and disabling any generator clears it.
        _instance = this;
    }

    void OnEndOfShift()
    {
        _shiftOver = true;
        StopWorkSFX();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        GameEventSystem.UnregisterFromAllEvents(this);
        _instance = null;
    }

    void OnHeroFinishedWork(GameButton arg0)
    {
        if (arg0 != this)
        {
            return;
        }

        _heroWorking = false;
        // The product is reported consumed before the refill runs.
        GameEventSystem.Events.inventoryProductConsumed.Invoke(_neededProduct);
        Refill();
    }

    void OnHeroStartWork(GameButton arg0)
    {
        if (arg0 != this)
        {
            return;
        }

        // Closes the product balloon when work begins; ShowBalloon opens no new one while the hero
        // works.
        if (_balloon)
        {
            _balloon.Close();
            _balloon = null;
        }

        _heroWorking = true;
        _animator.SetTrigger("refilling");
    }

    void OnStartOfShift(LevelComposition arg0)
    {
        Refill();
        _shiftOver = false;

        // Creates the gauge at its anchor, reparents the gauge's parent while keeping its world
        // position, and shows it full.
        _workGauge = WorkGauge.Create(gaugePoint.WorldPosition);
        _workGauge.transform.parent.SetParent(transform, true);
        _workGauge.SetProgress(1);
    }

    public void ApplyActiveDurationBonus(float multiplicator)
    {
        // Scales later refills; the result is truncated, and repeated calls compound: 20000 × 1.25
        // gives 25000.
        _activeDuration = (int)(_activeDuration * multiplicator);
    }

    [Button]
    void Refill()
    {
        Debug.Log("#Generator# Refilling, already full: " + Full);
        StartWorkSFX();
        // At level time 10000, with an active duration of 20000 and 3000 before the drop, the
        // generator empties at 33000.
        _emptyTime = LevelScheduler.levelTime + _activeDuration + _timeBeforeGaugeDrop;
        _animator.SetTrigger("full");

        // Refilling a full generator still resets the timer, trigger and sound, but raises no
        // event and leaves the bonus alone.
        if (Full)
        {
            return;
        }

        GameEventSystem.Events.generatorFull.Invoke(this);
        _full = true;
        _emptyBonus.RevertBonus(null);
    }

    private void StartWorkSFX()
    {
        // Skips when either sound is missing, the work sound is already playing, or the shift has
        // ended.
        if (!workSFX || !_startSFX || SFXSingletonPlayer.StaticIsPlaying(workSFX) || _shiftOver)
        {
            return;
        }

        SFXSingletonPlayer.StaticPlay(_startSFX, ScriptableObjectSingleton<GameParameters>.Instance.generatorAMG);

        // The work sound starts once the start clip's length has passed.
        this.DelayExec(_startSFX.GetAudioClip(0).length, () =>
        {
            SFXSingletonPlayer.StaticPlay(workSFX, ScriptableObjectSingleton<GameParameters>.Instance.generatorAMG);
        });
    }

    [Button]
    void Empty()
    {
        Debug.Log("#Generator# Empty, already empty: " + !Full);
        _animator.SetTrigger("empty");

        // An already-empty generator only gets the animator trigger.
        if (!Full)
        {
            return;
        }

        StopWorkSFX();
        GameEventSystem.Events.generatorEmpty.Invoke(this);
        // Applied once per full-to-empty change and paired with RevertBonus in Refill.
        _emptyBonus.ApplyToUpgradable(null);

        _full = false;
    }

    void Update()
    {
        // Time stands still until a level scheduler exists and the game has started.
        if (ELRENOR.Singleton<LevelScheduler>.Instance == null || !ELRENOR.Singleton<LevelScheduler>.Instance.gameStarted)
        {
            return;
        }

        if (_heroWorking)
        {
            // While the hero works, the deadline moves forward by the elapsed milliseconds, so the
            // time left stays constant.
            _emptyTime += (int)(LevelScheduler.floatLevelDeltaTime * 1000f);
        }

        // With _emptyTime 33000 and 5000 nearly-empty time, this turns true after level time
        // 28000.
        bool nearlyEmpty = LevelScheduler.levelTime > _emptyTime - _nearlyEmptyTime;

        _animator.SetBool("nearlyEmpty", nearlyEmpty);
        if (nearlyEmpty)
        {
            ShowBalloon();
        }

        // Shows the fraction of the active duration left, clamped to 0–1; during the grace time
        // the raw value exceeds 1.
        _workGauge.SetProgress(Mathf.Clamp01((float)(_emptyTime - LevelScheduler.levelTime) / _activeDuration));
        

        // The Full check makes Empty run once per countdown.
        if (LevelScheduler.levelTime > _emptyTime && Full)
        {
            Empty();
        }
    }

    public override bool CanHeroWorkOnButton(Hero hero)
    {
        // The hero may work here only while carrying the needed product.
        return hero.Inventory.ContainsProduct(_neededProduct);
    }

    private void ShowBalloon()
    {
        if (_balloon == null && !_heroWorking)
        {
            _balloon = ELRENOR.Singleton<BalloonManager>.Instance.CreateGeneratorBalloon(balloonPoint.WorldPosition, _neededProduct, this);
        }
    }

    public override BaseParam[] CreateStateParams()
    {
        // A single work state, parameterised with this generator and its work animation.
        return new []{new WorkStateParam<Generator>(
            this){
            stateType = typeof(WorkState<Generator>),
            timedAnimation = workAnimation
        }};
    }

    private void StopWorkSFX()
    {
        // The work sound is stopped only if it loops, while the empty sound plays every time,
        // including at the end of a shift.
        if (workSFX && workSFX.GetLoop())
        {
            SFXSingletonPlayer.StaticStop(workSFX);
        }

        SFXSingletonPlayer.StaticPlay(_emptySFX, ScriptableObjectSingleton<GameParameters>.Instance.generatorAMG);
    }

    public override void OnClicked()
    {
        base.OnClicked();
        GameEventSystem.Events.generatorClicked.Invoke(this);
    }
}
