/*
 * Turns gameplay events into on-screen feedback: floating score and message text, hearts, stars
 * and currency flying across a UI canvas, work and decay clocks above characters, and click
 * particles. OnEnable subscribes the handlers to GameEventSystem events and builds the object
 * pools, and OnDisable unregisters everything. Handlers feed a few builders. The text builders
 * create a fresh canvas at a world position and instantiate a prefab onto it. The PopHeart
 * variants spawn a pooled spinning heart and tween it over heartVFXCanvas, then fire an event or
 * callback when it arrives. VFXEnabled follows the quality level and gates trails, in-world hearts
 * and heart bursts, while previousScore carries the last score so that star thresholds can be
 * detected.
 */
using DG.Tweening;
using ELRENOR;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using SylaZo.Scripts.UI;
using SylaZo.Scripts.UI.PastRankUI;
using SylaZo.Scripts;

/// <summary>
/// Reached through Singleton&lt;VFXManager&gt;.Instance, which is how ShowStartOfService reads
/// messageFeedbackVFXAnchor.
/// </summary>
public class VFXManager : Singleton<VFXManager>
{
    private AbstractScoreBarTH _scoreBar;

    /// <summary>
    /// Lazily searches the main canvas children for the score bar and caches it. If nothing is
    /// found, or the cached bar was destroyed (Unity's null comparison), the search runs again on
    /// the next access.
    /// </summary>
    public AbstractScoreBarTH ScoreBar {
        get {
            if (_scoreBar == null)
            {
                _scoreBar = PopupManager.FindMainCanvas().GetComponentInChildren<AbstractScoreBarTH>();
            }
            return _scoreBar;
        }
    }

    /// <summary>
    /// Pools for the currency and star fly-to-UI effects, created in OnEnable together with the
    /// other pools.
    /// </summary>
    private AutoDespawnPool _spinningCurrencyPool;
    private AutoDespawnPool _spinningStarPool;

    [Header("Texts")]
    [SerializeField]
    private GenericTextFeedbackUI genericTextVFXPrefab;

    [SerializeField]
    private TextWithScoreFeedbackUI[] checkoutComboVFXPrefab;

    [SerializeField]
    private TextWithScoreFeedbackUI scoreTextVFXPrefab;
    
    [SerializeField]
    private TextWithScoreFeedbackUI heartTextVFXPrefab;

    [SerializeField]
    private GenericTextFeedbackUI goldenTextVFXPrefab;

    [SerializeField]
    private TextWithScoreFeedbackUI serviceChainComboVFXPrefab;

    [SerializeField]
    private TextWithScoreFeedbackUI objectiveAdvanceVFXPrefab;

    [SerializeField]
    private VFXMessageFeedbackUI messageFeedbackVFXPrefab;

    [SerializeField]
    private VFXMessageFeedbackUI[] starsReachedFeedbackVFXPrefab;

    [SerializeField]
    private VFXSimpleText simpleTextVFXPrefab;

    [SerializeField]
    private TextWithScoreFeedbackUI swapCustomerVFXPrefab;

    [Header("Hearts")]
    [SerializeField]
    private SpinningHeart_UI spinningHeartFeedback;
    
    [SerializeField]
    private InWorldHeartVFX inWorldHeartVFX;

    /// <summary>
    /// Parent for most pooled UI effects, and the rect space that PlaneProj.WorldToRect converts
    /// world positions into, so every from/to point of a flying heart is expressed in this canvas.
    /// </summary>
    [SerializeField]
    public RectTransform heartVFXCanvas;

    [SerializeField]
    private AutoDespawnPoolableMono moodDropVFX;

    [SerializeField]
    private InWorldHeartVFX moodDropParticles;

    /// <summary>
    /// Starts true and is rewritten by OnQualitySet; it becomes false only for the Low quality
    /// level.
    /// </summary>
    private bool VFXEnabled = true;

    [Header("Clicks")]
    [SerializeField]
    private ParticleVFX clickVFX;

    [SerializeField]
    private ParticleVFX minigameClickVFX;

    [Header ("Work")]
    [SerializeField]
    private WorkClock_UI workClock;

    [SerializeField]
    private DecayClock_UI decayClock;

    /// <summary>
    /// Animations whose duration is at or below this value get no clock; for example 500 shows none
    /// and 501 shows one. The value is compared with, and added to, the same units as
    /// LevelScheduler.levelTime.
    /// </summary>
    [SerializeField]
    private int minimumTimeForClock = 500;

    [Space(6)]
    [SerializeField]
    private int[] particlesCountForStars;


    /// <summary>
    /// World position where centered banner messages (start, end of shift, stars reached, simple
    /// texts) are placed.
    /// </summary>
    [SerializeField]
    private Transform messageFeedbackVFXAnchor;

    [SerializeField]
    private SpinningHeart_UI _spinningCurrency;
    
    [SerializeField]
    private SpinningHeart_UI _spinningStar;
    
    [SerializeField]
    private VFXMessageFeedbackUI _endOfShiftPresentVFXPrefab;

    [SerializeField]
    private VFXMessageFeedbackUI _endOfShiftPastVFXPrefab;

    [SerializeField]
    private VFXMessageFeedbackUI _lastCustomerArrivedVFXPrefab;
    
    [SerializeField]
    private VFXMessageFeedbackUI _startShopVFXPrefab;

    [SerializeField]
    private VFXMessageFeedbackUI _starsReachedPastVFXPrefab;   

    private AutoDespawnPool clickParticlesPool;
    private AutoDespawnPool minigameClickParticlesPool;
    private AutoDespawnPool spinningHeartsPool;
    private AutoDespawnPool inWorldHeartVFXPool;
    private AutoDespawnPool moodDropPool;
    private AutoDespawnPool moodDropParticlesPool;
    /// <summary>
    /// Filled on first use by the hero property.
    /// </summary>
    private Hero _hero;
    private ScreenRatio _screenRatio;

    private void OnEnable()
    {
        // Listeners are added inside a context for this object, and OnDisable removes them with
        // UnregisterFromAllEvents(this), so the two calls work as a pair on every enable/disable
        // cycle.
        using (GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;
            events.quickAction.AddListener(OnQuickAction);
            events.quickService.AddListener(OnQuickService);
            events.quickAssign.AddListener(OnQuickAssign);
            events.customerHeartCheckedout.AddListener(PopCheckoutHeartToScore);
            events.checkoutComboEvent.AddListener(OnCheckoutCombo);
            events.moodIncreased.AddListener(OnMoodIncreased);
            events.scoreChanged.AddListener(OnScoreChanged);
            events.endOfShift.AddListener(OnEndOfService);
            events.startOfShift.AddListener(OnStartOfService);
            events.startOfShop.AddListener(OnStartOfShop);
            events.customerStartedWork.AddListener(OnCustomerWorkStarted);
            events.customerSwap.AddListener(OnCustomerSwap);
            events.miniGameStarted.AddListener(OnMinigameStarted);
            events.mouseFound.AddListener(OnMouseFound);
            events.moleFound.AddListener(OnMoleFound);
            events.moodDecreased.AddListener(OnMoodDrop);
            events.customerBecomesGolden.AddListener(OnCustomerGolden);
            events.gameButtonClicked.AddListener(OnGameButtonClicked);
            // Objective clicks reuse the game-button handler, so both produce the same click
            // particles.
            events.objectiveClicked.AddListener(OnGameButtonClicked);
            events.serviceBalloonClicked.AddListener(OnBalloonClicked);
            events.stationBalloonClicked.AddListener(OnBalloonClicked);
            events.selfCookingStarted.AddListener(OnSelfCookingStarted);
            events.objectiveProgress.AddListener(OnObjectiveProgress);
            events.objectiveEnded.AddListener(OnObjectiveEnded);
            events.showFeedbackMessage.AddListener(ShowSimpleText);
            events.miniGameProgress.AddListener(OnMinigameProgress);
            // Generic particle requests carry a pool name string that CreateParticlesOnTransform
            // maps to a pool.
            events.vfx.AddListener(CreateParticlesOnTransform);
            events.OnQualitySet.AddListener(OnQualitySet);
            events.heroNeedsWorkClock.AddListener(OnHeroNeedsWorkClock);
            events.newStarEarned.AddListener(OnNewStarReached);
            events.digObjectFound.AddListener(OnDigObjectFound);
            events.lastCustomerSpawned.AddListener(OnLastCustomerSpawned);
        }

        // Pools are recreated with new instances on every enable. The number passed to
        // InitWithSize is the pool size, and the canvas is the parent for spawned objects.
        clickParticlesPool = new AutoDespawnPool();
        clickParticlesPool.InitWithSize(10, clickVFX, heartVFXCanvas);

        minigameClickParticlesPool = new AutoDespawnPool();
        minigameClickParticlesPool.InitWithSize(3, minigameClickVFX, heartVFXCanvas);

        moodDropPool = new AutoDespawnPool();
        moodDropPool.InitWithSize(3, moodDropVFX, heartVFXCanvas);

        moodDropParticlesPool = new AutoDespawnPool();
        moodDropParticlesPool.InitWithSize(3, moodDropParticles, heartVFXCanvas);

        inWorldHeartVFXPool = new AutoDespawnPool();
        // In-world hearts get no canvas parent, unlike the other pools.
        inWorldHeartVFXPool.InitWithSize(5, inWorldHeartVFX, null);

        spinningHeartsPool = new AutoDespawnPool();
        spinningHeartsPool.InitWithSize(10, spinningHeartFeedback, heartVFXCanvas);
        
        _spinningCurrencyPool = new AutoDespawnPool();
        _spinningCurrencyPool.InitWithSize(3, _spinningCurrency, heartVFXCanvas);
        
        _spinningStarPool = new AutoDespawnPool();
        _spinningStarPool.InitWithSize(3, _spinningStar, heartVFXCanvas);
        
        // Reads the current quality now, so VFXEnabled matches it before any quality-change event
        // arrives.
        OnQualitySet(PerformanceManager.CurrentQuality);
    }

    private void OnNewStarReached(Vector2 pos) {
        // A newly earned star flies from pos to the rank icon with no trail flip and no arrival
        // event.
        PopStarToUI(pos, false, null);
    }

    private void OnCurrencyReceived() {
        // Flies currency from canvas origin (0,0) to the currency display and raises
        // currencyArrivedAtCounter on arrival.
        PopCurrencyToUI(Vector2.zero,false, GameEventSystem.Events.currencyArrivedAtCounter);
    }

    private void OnHeroNeedsWorkClock(TimedAnimation arg0) {
        // Same clock as for customers, but anchored on the hero and not stored anywhere. For
        // example, levelTime 12000 with duration 800 gives EndTime 12800.
        if (arg0.duration > minimumTimeForClock)
        {
            Canvas clockCanvas = PlaneProjHelper.AddBalloonCanvas(hero.Character.GetBalloonAnchorPosition(), true);
            clockCanvas.name = "Hero_ClockCanvas";

            WorkClock_UI newWorkClock = Instantiate(workClock);
            newWorkClock.transform.SetParent(clockCanvas.transform, false);
            newWorkClock.StartTime = LevelScheduler.levelTime;
            newWorkClock.EndTime = newWorkClock.StartTime + arg0.duration;
        }
    }

    private void OnStartOfShop() {
        // 900 is the delay before the message starts its disappear animation.
        CreateMessageFeedbackTextVFX(_startShopVFXPrefab, 900, messageFeedbackVFXAnchor.position);
    }

    protected void OnEndOfService()
    {
        // Intro levels show no end-of-shift banner and keep their music.
        if (Singleton<LevelScheduler>.Instance.CurrentLevel.isGameIntro)
        {
            return;
        }
        var scheduler = Singleton<LevelScheduler>.Instance;

        // Past levels and present levels use different end-of-shift prefabs. The banner stays 1500
        // before disappearing, and the end-of-service music interrupts the current track.
        VFXMessageFeedbackUI prefab = scheduler.CurrentLevel.IsPastLevel() ? _endOfShiftPastVFXPrefab : _endOfShiftPresentVFXPrefab;

        CreateMessageFeedbackTextVFX(prefab, 1500, messageFeedbackVFXAnchor.position);

        Singleton<MusicManager>.Instance.InterruptWithMusic(ScriptableObjectSingleton<GameParameters>.Instance.endOfServiceMusic, true);
    }

    private void OnLastCustomerSpawned() {
        // Intro levels get no last-customer banner.
        if (Singleton<LevelScheduler>.Instance.CurrentLevel.isGameIntro)
        {
            return;
        }
        CreateMessageFeedbackTextVFX(_lastCustomerArrivedVFXPrefab, 1500, messageFeedbackVFXAnchor.position);        
    }
    
    private void PopCurrencyToUI(Vector2 from, bool upsideDown = false, GameEvent eventToSend = null)
    {
        // Without a JadeUI instance the target falls back to canvas origin. The Vector3 is reduced
        // to its x and y.
        var position3 = JadeUI.Instance?.GetCenteredCurrencyPosition() ?? Vector2.zero;
        var to = new Vector2(position3.x, position3.y);
        SpinningHeart_UI objectToPop = _spinningCurrencyPool.Spawn() as SpinningHeart_UI;
        PopSpinningHeartUI(objectToPop, from, to, upsideDown ? -1 : 1, true, eventToSend);
    }

    private void PopStarToUI(Vector2 from, bool upsideDown = false, GameEvent eventToSend = null)
    {
        // Same fallback as for currency: with no rank UI instance, stars fly to (0,0).
        var position2 = ConcubineRankUI.Instance?.GetRankIconCenteredPosition() ?? Vector2.zero;
        var to = new Vector2(position2.x, position2.y);
        SpinningHeart_UI objectToPop = _spinningStarPool.Spawn() as SpinningHeart_UI;
        PopSpinningHeartUI(objectToPop, from, to, upsideDown ? -1 : 1, true, eventToSend);
    }

    private void PopSpinningHeartUI(SpinningHeart_UI fxToPop, Vector2 from, Vector2 to, float upFactor = 1, bool showTrail = false, GameEvent eventToSend = null, Action functionToCall = null)
    {
        fxToPop.timeToLive = ScriptableObjectSingleton<GameParameters>.Instance.currencyFXTravelDuration;
        fxToPop.transform.SetParent(heartVFXCanvas, false);
        fxToPop.SetTrailVisibility(showTrail);
        fxToPop.SetForNormalHeart();
        AutoSingleton<MoveTransformWithCMR>.Instance.MoveRectTransform(fxToPop.GetComponent<RectTransform>(), from, to, ScriptableObjectSingleton<GameParameters>.Instance.heartFXTravelDuration, upFactor, () =>
        {
            if (eventToSend != null) eventToSend.Invoke();
            if (functionToCall != null) functionToCall();
        });
    }

    public VFXMessageFeedbackUI CreateMessageFeedbackTextVFX(VFXMessageFeedbackUI prefab, int delayBeforeDisappearAnimation, Vector3 worldPosition, string message = null)
    {
        Canvas newCanvas = PlaneProjHelper.AddTextVFXCanvas(worldPosition);
        VFXMessageFeedbackUI instance = Instantiate(prefab);
        if (!string.IsNullOrEmpty(message))
        {
            instance.messageText.text = message;
        }
        instance.delayBeforeDisappearAnimation = delayBeforeDisappearAnimation;
        instance.transform.SetParent(newCanvas.transform, false);
        instance.parentCanvas = newCanvas;
        return instance;
    }

    private Hero hero {
        // Resolves Hero.Instance on first use and keeps it.
        get { return _hero ?? (_hero = Hero.Instance); }
    }

    public ScreenRatio screenRatio {
        // Lazily finds the scene's ScreenRatio and caches it, searching again while none is found.
        get {
            if (_screenRatio == null)
            {
                _screenRatio = FindObjectOfType<ScreenRatio>();
            }
            return _screenRatio;
        }
    }

    void OnQualitySet(PerformanceManager.Quality quality)
    {
        // Only Low disables the optional effects; any other quality level enables them.
        VFXEnabled = quality != PerformanceManager.Quality.Low;
    }

    private void ShowEndMessage(BaseObjective objective) {
        // Objectives with a positive score show text plus a "+score" label; otherwise they show
        // plain localized text at the same position.
        if (objective.scoreForObjective > 0)
        {
            CreateScoreTextVFX(Localization.Localize(objective.successMessage), objective.scoreForObjective,
                objective.MessagePosition, objectiveAdvanceVFXPrefab);
        }
        else
        {
            CreateGenericTextVFX(Localization.Localize(objective.successMessage), objective.MessagePosition);
        }
    }

    void OnObjectiveProgress(BaseObjective objective)
    {
        // The text message and the heart burst are independent, so an objective can show either,
        // both or neither.
        if (!string.IsNullOrEmpty(objective.progressMessage))
        {
            Vector3 position = objective.MessagePosition;
            string message = objective.progressMessage;
            if (objective.scoreForProgress > 0)
            {
                CreateScoreTextVFX(Localization.Localize(message), objective.scoreForProgress, position, objectiveAdvanceVFXPrefab);
            }
            else
            {
                CreateGenericTextVFX(Localization.Localize(message), position);
            }
        }

        if (objective.heartForProgress > 0)
        {
            // The duration is in milliseconds and is converted to seconds for WaitForSeconds; for
            // example 250 gives 0.25 s between hearts.
            float delay = ScriptableObjectSingleton<GameParameters>.Instance.oneHeartCheckoutDuration / 1000.0f;
            StartCoroutine(ShowHeartsAtPos(objective.MessagePosition, objective.heartForProgress, delay));
        }
    }

    private void OnObjectiveEnded(BaseObjective objective)
    {
        // Only successful objectives that have a success message show anything; a positive
        // showEndMessageDelay defers the message through a coroutine.
        if (objective.IsSuccessfull && !string.IsNullOrEmpty(objective.successMessage))
        {
            if (objective.showEndMessageDelay > 0) {
              StartCoroutine(DelayedShowEndMessage(objective));
            } else {
              ShowEndMessage(objective);
            }
        }
    }

    IEnumerator DelayedShowEndMessage(BaseObjective objective){
        // The wait uses WaitForDurationInLevel with the objective's delay instead of real seconds.
        yield return new WaitForDurationInLevel(objective.showEndMessageDelay);
        ShowEndMessage(objective);
    }
    
    private void OnDigObjectFound(DigFindEventData digfindData) {
        // The message is placed at world origin for every find type.
        Vector3 digFxPosition = Vector3.zero;

        string locstringFileNameToShow;
        // Picks a localization key per find type; an unknown type uses the literal key string as
        // shown. Every type then shows scoreForFindingMouse as the score.
        switch (digfindData.Type) {
            case LevelBalancing.DigFindType.Artifact:
                locstringFileNameToShow = ScriptableObjectSingleton<GameParameters>.Instance.ArtifactPieceFound;
                break;
            case LevelBalancing.DigFindType.Optional:
                locstringFileNameToShow = ScriptableObjectSingleton<GameParameters>.Instance.OptionalFound;
                break;
            case LevelBalancing.DigFindType.Currency:
                locstringFileNameToShow = ScriptableObjectSingleton<GameParameters>.Instance.CurrencyFound;
                break;
            case LevelBalancing.DigFindType.Mouse:
                locstringFileNameToShow = ScriptableObjectSingleton<GameParameters>.Instance.MouseFound;
                break;
            default:
                locstringFileNameToShow = ("ERR_DIGFINDTYPE_UNKNOWN");
                break;
        }

        CreateScoreTextVFX(Localization.Localize(locstringFileNameToShow), ScriptableObjectSingleton<GameParameters>.Instance.scoreForFindingMouse, digFxPosition, objectiveAdvanceVFXPrefab);
    }

    void OnMouseFound(FindTheMouseGame mouse)
    {
        // Mouse finds give feedback only on past levels.
        if (!Singleton<LevelScheduler>.Instance.CurrentLevel.IsPastLevel())
            return;

        Vector3 position = mouse.transform.position;
        CreateScoreTextVFX(Localization.Localize(ScriptableObjectSingleton<GameParameters>.Instance.MouseFound),
            ScriptableObjectSingleton<GameParameters>.Instance.scoreForFindingMouse, position, objectiveAdvanceVFXPrefab);
        PopHeartsFromPos(position);
    }

    void OnMoleFound(Transform mole)
    {
        // Mole finds have no level check, unlike mouse finds, and also end in a heart burst.
        Vector3 position = mole.position;
        CreateScoreTextVFX(Localization.Localize("GUI_Bonus_Score"), ScriptableObjectSingleton<GameParameters>.Instance.scoreForFindingMole, position, objectiveAdvanceVFXPrefab);
        PopHeartsFromPos(mole.position);
    }

    void PopHeartsFromPos(Vector3 pos) {
        // The burst size is heartCountWhenMouseFound for both mouse and mole finds, and nothing
        // happens when effects are disabled.
        if(VFXEnabled) {
            var parameters = ScriptableObjectSingleton<GameParameters>.Instance;
            int heartCount = parameters.heartCountWhenMouseFound;
            float delay = parameters.oneHeartCheckoutDuration / 1000.0f;
            StartCoroutine(ShowHeartsAtPos(pos, heartCount, delay));
        }
    }

    IEnumerator ShowHeartsAtPos(Vector3 startPosition, int heartCount, float delay) {
        // Checked again inside the coroutine, so objective hearts started by OnObjectiveProgress
        // also respect the quality setting.
        if (!VFXEnabled) {
            yield break;
        }

        // The start point is converted to canvas space once. For example, heartCount 3 pops hearts
        // as the counter goes 2, 1, 0, which is three hearts each followed by a wait. A count of 0
        // or less pops none.
        Vector2 position = PlaneProj.Instance.WorldToRect(startPosition, heartVFXCanvas);
        while (--heartCount >= 0) {
            PopHeartFromPositionToScore(false, position);
            yield return new WaitForSeconds(delay);
        }
    }

    private void OnMinigameStarted(MiniGame arg0) {
        // Starting a minigame clears the in-flight spinning hearts after a short wait.
        StartCoroutine(StopAllVFX());
    }

    IEnumerator StopAllVFX()
    {
        // Waits 0.1 s before despawning. Only the heart pool is cleared; currency and star flights
        // continue.
        yield return new WaitForSeconds(0.1f);
        spinningHeartsPool.DespawnAll();
    }

    void OnCustomerWorkStarted(CustomerAndAnimation customerService)
    {
        // Services flagged NoWorkClock get no clock. A customer with no current order does not
        // match that check and still gets one.
        if (customerService.customer.currentOrder?.service.NoWorkClock ?? false) return;
        
        if (customerService.animation.duration > minimumTimeForClock)
        {
        
            Canvas clockCanvas = PlaneProjHelper.AddBalloonCanvas(customerService.customer.Character.GetBalloonAnchorPosition(), true);
            clockCanvas.name = customerService.customer.name + "_ClockCanvas";

            WorkClock_UI newWorkClock = Instantiate(workClock);
            newWorkClock.transform.SetParent(clockCanvas.transform, false);
            newWorkClock.StartTime = LevelScheduler.levelTime;
            newWorkClock.EndTime = newWorkClock.StartTime + customerService.animation.duration;

            // The clock is stored on the customer's character; the hero clock in
            // OnHeroNeedsWorkClock is not stored anywhere.
            customerService.customer.Character.CurrentWorkClock = newWorkClock;
        }
    }

    void OnSelfCookingStarted(SelfCookingItemButton selfCookingItemButton) {
        // A decay clock needs both a decaying item and at least one clock point. The clock gets
        // the button as its parent button, and nothing here sets its times.
        if (selfCookingItemButton.decays && selfCookingItemButton.clockPoint.Count > 0)
        {
            Canvas clockCanvas = PlaneProjHelper.AddBalloonCanvas(selfCookingItemButton.clockPoint.WorldPosition, true);
            clockCanvas.name = selfCookingItemButton.name + "_DecayCanvas";
            
            DecayClock_UI decayClockObj = Instantiate(decayClock);
            decayClockObj.transform.SetParent(clockCanvas.transform, false);
            decayClockObj.parentButton = selfCookingItemButton;
        }
    }

    public void ShowStartOfService() {
        // Uses the string overload with a null prefab, which falls back to
        // messageFeedbackVFXPrefab.
        CreateMessageFeedbackTextVFX(Localization.Localize("GUI_Global_StartOfService"), 900, Singleton<VFXManager>.Instance.messageFeedbackVFXAnchor.position, null);
    }
    
    void OnStartOfService(LevelComposition levelCompo)
    {
        // Shop and challenge levels skip the start-of-service banner and sound. Past and present
        // levels use different start sounds.
        if (levelCompo.balancing.showShop || levelCompo.balancing.isChallenge) {
            return;
        }

        ShowStartOfService();

        SFX sfxUsed = levelCompo.balancing.IsPastLevel() ? ScriptableObjectSingleton<GameParameters>.Instance.startOfServicePast : ScriptableObjectSingleton<GameParameters>.Instance.startOfServicePresent;
        SFXSingletonPlayer.Instance.Play(sfxUsed, ScriptableObjectSingleton<GameParameters>.Instance.scoreAMG);
    }

    private void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    void OnMoodIncreased(Customer customer)
    {
        // Without the in-world heart prefab the handler logs an error and shows nothing at all,
        // not even the flying heart.
        if (inWorldHeartVFX == null)
        {
            Debug.LogError("inWorldHeartVFX is not set in VFX manager");
            return;
        }
        
        // Station-caused mood gains fly from the station, but only while the customer still has a
        // current station; every other source flies from the hero.
        if (customer.mood.MoodChangeSource == CustomerMood.MoodSource.Station && customer.currentStation)
        {
            PopHeartFromStationToCustomer(customer.currentStation, customer);
        }
        else
        {
            PopHeartFromHeroToCustomer(customer);
        }
        
        // The flying heart always plays, while the extra in-world heart on the customer appears
        // only when effects are enabled.
        if (VFXEnabled) 
        {
            InWorldHeartVFX newHeart = inWorldHeartVFXPool.Spawn() as InWorldHeartVFX;
            newHeart.InitForCustomer(customer);
        }
    }

    private void PopCheckoutHeartToScore(Customer customer)
    {
        // Checkout hearts fly upside down (upFactor -1) and raise checkoutHeartReachedScore on
        // arrival.
        PopHeartFromCustomerToScore(customer, true, GameEventSystem.Events.checkoutHeartReachedScore);
    }

    private void PopHeartFromCustomerToScore(Customer customer, bool upsideDown = false, GameEvent eventToSend = null)
    {
        if (customer == null)
        {
            return;
        }
        // Start point is the balloon anchor plus the offset of the customer's first mood heart,
        // converted to canvas space. The customer's golden state picks the heart look.
        PopHeartFromPositionToScore(customer.mood.IsGolden(), PlaneProj.Instance.WorldToRect(customer.Character.GetBalloonAnchorPosition() + customer.GetComponent<CustomerMoodUI>().FirstHeartPosition(), heartVFXCanvas), upsideDown, eventToSend);
    }

    public void PopHeartFromPositionToScore(bool isGolden, Vector2 position, bool upsideDown = false, GameEvent eventToSend = null) {
        // The target is the score bar's current fill position, read when the heart is launched.
        // Each heart also plays the fly-to-GUI sound once.
        var barPosition3 = ScoreBar.BarPositionForCurrentFill(heartVFXCanvas);
        var barPosition = new Vector2(barPosition3.x, barPosition3.y);
        PopHeart(isGolden, position, barPosition, upsideDown ? -1 : 1, true, eventToSend);
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.heartFliesToGUISFX, ScriptableObjectSingleton<GameParameters>.Instance.scoreAMG);
    }

    void PopHeartFromHeroToCustomer(Customer customer) {
        if (customer == null)
        {
            return;
        }

        // The target is passed as a function that computes the customer's balloon position in
        // canvas space when called, not a fixed point. Both the hero and customer positions come
        // from balloon anchors, the upFactor is 5 and no trail is shown.
        Vector2 heroPosition = PlaneProj.Instance.WorldToRect(hero.Character.GetBalloonAnchorPosition(), heartVFXCanvas);
        PopHeart(customer.mood.IsGolden(), heroPosition, () => PlaneProj.Instance.WorldToRect(customer.Character.GetBalloonAnchorPosition(), heartVFXCanvas), 5, false,
            null, () =>
            {
                // On arrival the mood sound plays and the customer's mood UI is told a heart
                // landed.
                SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.customerMoodIncreasedSFX, ScriptableObjectSingleton<GameParameters>.Instance.customerAMG);
                customer.moodUI.OnHeartArrivedOnMoodUI();
            });
    }

    public void PopHeartFromStationToCustomer (Station aStation, Customer aCustomer) {
        if (aCustomer == null) {
            return;
        }

        // The start point is the station's customer point nearest the customer, converted to
        // canvas space. The flight then matches the hero-to-customer one.
        Vector2 stationPosition = PlaneProj.Instance.WorldToRect(aStation.customerPoints.NearestWorldPoint(aCustomer.transformCached.position).WorldPosition, heartVFXCanvas);
        PopHeart(aCustomer.mood.IsGolden(), stationPosition, () => PlaneProj.Instance.WorldToRect(aCustomer.Character.GetBalloonAnchorPosition(), heartVFXCanvas), 5, false,
            null, () => {
                SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.customerMoodIncreasedSFX, ScriptableObjectSingleton<GameParameters>.Instance.customerAMG);
                aCustomer.moodUI.OnHeartArrivedOnMoodUI();
            });
    }


    /// <summary>
    /// Fixed-target flight: the pooled heart's lifetime equals the travel duration. The trail shows
    /// only when requested and effects are enabled, and the golden flag picks the look. On arrival
    /// the event fires first, then the callback.
    /// </summary>
    public void PopHeart(bool isGolden, Vector2 from, Vector2 to, float upFactor = 1, bool showTrail = false, GameEvent eventToSend = null, Action functionToCall = null)
    {
        SpinningHeart_UI objectToPop = spinningHeartsPool.Spawn() as SpinningHeart_UI;
        objectToPop.timeToLive = ScriptableObjectSingleton<GameParameters>.Instance.heartFXTravelDuration;
        objectToPop.transform.SetParent(heartVFXCanvas, false);
        objectToPop.SetTrailVisibility(showTrail && VFXEnabled);
        if (isGolden)
        {
            objectToPop.SetForGoldenHeart();
        }
        else
        {
            objectToPop.SetForNormalHeart();
        }
        AutoSingleton<MoveTransformWithCMR>.Instance.MoveRectTransform(objectToPop.GetComponent<RectTransform>(), from, to, ScriptableObjectSingleton<GameParameters>.Instance.heartFXTravelDuration, upFactor, () =>
        {
            if (eventToSend != null) eventToSend.Invoke();
            if (functionToCall != null) functionToCall();
        });

    }

    /// <summary>
    /// Same as the fixed-target PopHeart, but hands the target as a function to MoveRectTransform;
    /// used for flights that end on a customer.
    /// </summary>
    void PopHeart(bool isGolden, Vector2 from, Func<Vector2> to, float upFactor = 1, bool showTrail = false, GameEvent eventToSend = null, Action functionToCall = null)
    {
        SpinningHeart_UI objectToPop = spinningHeartsPool.Spawn() as SpinningHeart_UI;
        objectToPop.timeToLive = ScriptableObjectSingleton<GameParameters>.Instance.heartFXTravelDuration;
        objectToPop.transform.SetParent(heartVFXCanvas, false);
        objectToPop.SetTrailVisibility(showTrail && VFXEnabled);
        if (isGolden)
        {
            objectToPop.SetForGoldenHeart();
        }
        else
        {
            objectToPop.SetForNormalHeart();
        }
        AutoSingleton<MoveTransformWithCMR>.Instance.MoveRectTransform(objectToPop.GetComponent<RectTransform>(), from, to, ScriptableObjectSingleton<GameParameters>.Instance.heartFXTravelDuration, upFactor, () =>
        {
            if (eventToSend != null) eventToSend.Invoke();
            if (functionToCall != null) functionToCall();
        });

    }

    void OnCheckoutCombo(int comboValue)
    {
        GameParameters aParam = ScriptableObjectSingleton<GameParameters>.Instance;
        CheckoutStation station = CheckoutStation.Instance;
        // Combo messages appear at the checkout's custom bonus point when it has one, else above
        // the hero.
        Vector3 position =
            station.HasCustomBonusMessagePoint()
                ? station.checkoutComboMessagesPoint.WorldPosition
                : hero.Character.GetBalloonAnchorPosition();
                
        // Combos 2 to 5 map to prefabs 0 to 3 and anything above 5 reuses prefab 3; for example
        // combo 7 uses prefab 3. The combo value supplies both the text and the score.
        CreateScoreTextVFX(aParam.TextForCheckoutCombo(comboValue), aParam.ScoreForCheckoutCombo(comboValue),
            position,
            (comboValue <= 5) ? checkoutComboVFXPrefab[comboValue - 2] : checkoutComboVFXPrefab[3]);

        if (comboValue >= 2) {
            // Sounds map combos 2 to 5 to entries 0 to 3 and combo 6 or more to entry 4; for
            // example combo 7 plays entry 4.
            SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.comboCheckoutSFX[comboValue < 6 ? comboValue - 2 : 4], ScriptableObjectSingleton<GameParameters>.Instance.scoreAMG);
        }
    }

    void OnCustomerSwap(Customer customer1)
    {
        GameParameters aParam = ScriptableObjectSingleton<GameParameters>.Instance;

        // The swap message and swapCustomersPoints appear above the given customer.
        CreateScoreTextVFX(aParam.GetSwapCustomerMessage(), aParam.swapCustomersPoints,
            customer1.Character.GetBalloonAnchorPosition(), swapCustomerVFXPrefab);
    }

    /// <summary>
    /// Last score seen by OnScoreChanged. It is updated on every change, including on non-past
    /// levels, so the comparison uses the true previous value.
    /// </summary>
    protected int previousScore;

    void OnScoreChanged(int score)
    {
        // Store the new score before any early return so the next call compares against it.
        int oldScore = previousScore;
        previousScore = score;

        if (!Singleton<LevelScheduler>.instance.CurrentLevel.IsPastLevel())
            return;

        // Each threshold fires its star only when the old score was below it and the new one
        // reaches it. The early returns stop at the first threshold not reached. For example, with
        // thresholds 100, 200 and 300, going from 150 to 320 fires stars 2 and 3, while a falling
        // score fires none.
        if (score < Singleton<LevelScheduler>.Instance.CurrentLevel.starScore[0])
            return;
        if (oldScore < Singleton<LevelScheduler>.Instance.CurrentLevel.starScore[0])
            OnStarReached(1);
        if (score < Singleton<LevelScheduler>.Instance.CurrentLevel.starScore[1])
            return;
        if (oldScore < Singleton<LevelScheduler>.Instance.CurrentLevel.starScore[1])
            OnStarReached(2);
        if (score < Singleton<LevelScheduler>.Instance.CurrentLevel.starScore[2])
            return;
        if (oldScore < Singleton<LevelScheduler>.Instance.CurrentLevel.starScore[2])
            OnStarReached(3);
    }

    private void OnStarReached(int star) {
        // Challenge levels use the diamonds text and other levels the stars text. The prefab is
        // picked per star, so star 1 uses entry 0.
        string messageLocalizedKey = Singleton<LevelScheduler>.Instance.CurrentLevel.isChallenge ? "GUI_Global_DiamondsReached" : "GUI_Global_StarsReached";
        var prefab = starsReachedFeedbackVFXPrefab;
        var reachedVFX = CreateMessageFeedbackTextVFX(Localization.Localize(messageLocalizedKey), 1000, messageFeedbackVFXAnchor.position, prefab[star-1]);
        // Sorting order 501 and the level's camera offset position the banner canvas for this
        // level.
        reachedVFX.parentCanvas.sortingOrder = 501;
        reachedVFX.parentCanvas.GetComponent<RectTransform>().anchoredPosition += Singleton<LevelScheduler>.Instance.CurrentLevel.CameraOffset;

        // Particles play only for stars 2 and above, and only when the array has an entry for that
        // star.
        if (star - 1 > 0 && star - 1 < particlesCountForStars.Length) reachedVFX.PlayParticles(particlesCountForStars[star - 1]);

    }

    /// <summary>
    /// Executes all code when the hero quickly assigns a customer
    /// </summary>
    /// <param name="aCustomer">A Customer.</param>
    void OnQuickAssign(Customer aCustomer)
    {
        CreateScoreTextVFX(Localization.Localize(ScriptableObjectSingleton<GameParameters>.Instance.quickAssignMessage),
            ScriptableObjectSingleton<GameParameters>.Instance.quickAssignPoints,
            aCustomer.Character.GetBalloonAnchorPosition(), scoreTextVFXPrefab);

        // Also sends a heart from the customer to the score bar, flying upright, which raises
        // quickAssignHeartReachedScore on arrival.
        PopHeartFromCustomerToScore(aCustomer, false, GameEventSystem.Events.quickAssignHeartReachedScore);

        SFXSingletonPlayer.Instance.Play(ScriptableObjectSingleton<GameParameters>.Instance.onBonusSFX, ScriptableObjectSingleton<GameParameters>.Instance.scoreAMG);
    }

    /// <summary>
    /// Executes all code when the hero makes a quick service
    /// </summary>
    /// <param name="aCustomer">A Customer.</param>
    void OnQuickService(Customer aCustomer)
    {
        // The score label shows "+1" with the heart-styled prefab. Quick actions below use the
        // same prefab but play no sound.
        CreateScoreTextVFX(Localization.Localize(ScriptableObjectSingleton<GameParameters>.Instance.quickServiceMessage), 1,
            aCustomer.Character.GetBalloonAnchorPosition(), heartTextVFXPrefab);

        SFXSingletonPlayer.Instance.Play(ScriptableObjectSingleton<GameParameters>.Instance.onBonusSFX, ScriptableObjectSingleton<GameParameters>.Instance.scoreAMG);
    }

    /// <summary>
    /// Executes all code when the hero makes a quick action
    /// </summary>
    /// <param name="aCustomer">A Customer.</param>
    void OnQuickAction(Customer aCustomer)
    {
        CreateScoreTextVFX(Localization.Localize(ScriptableObjectSingleton<GameParameters>.Instance.quickActionMessage), 1,
            aCustomer.Character.GetBalloonAnchorPosition(), heartTextVFXPrefab);
    }

    void OnCustomerGolden(Customer aCustomer)
    {
        CreateTextVFX(Localization.Localize("GUI_Bonus_Golden"), aCustomer.Character.GetBalloonAnchorPosition(), goldenTextVFXPrefab);
    }

    void CreateGenericTextVFX(string textValue, Vector3 worldPosition)
    {
        // Each generic text gets its own canvas, whose layer is copied from the instantiated
        // prefab so both share a layer.
        Canvas newCanvas = PlaneProjHelper.AddTextVFXCanvas(worldPosition);
        GenericTextFeedbackUI instance = Instantiate(genericTextVFXPrefab);
        instance.text.text = textValue;
        instance.transform.SetParent(newCanvas.transform, false);
        instance.parentCanvas = newCanvas;
        newCanvas.gameObject.layer = instance.gameObject.layer;
    }

    void CreateTextVFX(string textValue, Vector3 worldPosition, GenericTextFeedbackUI textPrefab)
    {
        // Same as CreateGenericTextVFX but with the prefab chosen by the caller, for example the
        // golden-customer text.
        Canvas newCanvas = PlaneProjHelper.AddTextVFXCanvas(worldPosition);
        GenericTextFeedbackUI instance = Instantiate(textPrefab);
        instance.text.text = textValue;
        instance.transform.SetParent(newCanvas.transform, false);
        instance.parentCanvas = newCanvas;
        newCanvas.gameObject.layer = instance.gameObject.layer;
    }

    public VFXMessageFeedbackUI CreateMessageFeedbackTextVFX(string textValue, int delayBeforeDisappearAnimation,
        Vector3 worldPosition, VFXMessageFeedbackUI prefab = null)
    {
        Canvas newCanvas = PlaneProjHelper.AddTextVFXCanvas(worldPosition);
        // A null prefab falls back to messageFeedbackVFXPrefab; the text always overwrites the
        // prefab's message.
        VFXMessageFeedbackUI instance = Instantiate(prefab == null ? messageFeedbackVFXPrefab : prefab);
        instance.messageText.text = textValue;
        instance.delayBeforeDisappearAnimation = delayBeforeDisappearAnimation;
        instance.transform.SetParent(newCanvas.transform, false);
        instance.parentCanvas = newCanvas;
        return instance;
    }

    TextWithScoreFeedbackUI CreateScoreTextVFX(string textValue, int score, Vector3 worldPosition,
        TextWithScoreFeedbackUI textWithScoreVFXPrefab)
    {
        Canvas newCanvas = PlaneProjHelper.AddTextVFXCanvas(worldPosition);
        TextWithScoreFeedbackUI instance = Instantiate(textWithScoreVFXPrefab);
        instance.feedbackText.text = textValue;
        // The format "+0;-0" always shows a sign: 5 becomes "+5", -3 becomes "-3" and 0 becomes
        // "+0".
        instance.scoreText.text = score.ToString("+0;-0");
        instance.transform.SetParent(newCanvas.transform, false);
        instance.parentCanvas = newCanvas;
        return instance;
    }

    void ShowSimpleText(FeedbackSimpleText feedback)
    {
        // Simple texts always appear at the message anchor, and the delay before disappearing
        // comes from the feedback data.
        Canvas newCanvas = PlaneProjHelper.AddTextVFXCanvas(messageFeedbackVFXAnchor.position);
        VFXSimpleText instance = Instantiate(simpleTextVFXPrefab);

        instance.SetText(feedback.text);

        instance.delayBeforeDisappearAnimation = feedback.delayBeforeDisappear;
        instance.transform.SetParent(newCanvas.transform, false);
        instance.parentCanvas = newCanvas;
    }

    private void OnMinigameProgress(MiniGame arg0) {
        // Minigame progress uses the smaller minigame particle pool; button, objective and balloon
        // clicks use the regular one.
        CreateParticlesOnClick(minigameClickParticlesPool);
    }
    
    void OnGameButtonClicked(GameButton arg0)
    {
        CreateParticlesOnClick(clickParticlesPool);
    }

    void OnBalloonClicked(Customer arg0)
    {
        CreateParticlesOnClick(clickParticlesPool);
    }

    void CreateParticlesOnClick(AutoDespawnPool particle)
    {
        // Particles are placed at the mouse position at the moment the event is handled, not at
        // the clicked object. The screen z is set to 0 before converting with the main camera.
        AutoDespawnPoolableMono newParticle = particle.Spawn();

        Vector3 v3 = Input.mousePosition;
        v3.z = 0;
        newParticle.transform.position = PlaneProj.GetMainCamera().ScreenToWorldPoint(v3);
    }

    void CreateParticlesOnTransform(VFXPosition position)
    {
        AutoDespawnPoolableMono newParticle = null;
        // Only the name "minigameClickParticlesPool" is mapped to a pool here.
        switch (position.particle)
        {
            case "minigameClickParticlesPool": newParticle = minigameClickParticlesPool.Spawn(); break;

            default: break;
        }
        
        // The particle copies the target transform's position once and does not follow it
        // afterwards.
        newParticle.transform.position = position.target.position;
    }

    void OnMoodDrop(Customer theCustomer)
    {
        // Mood drops use two pooled effects: a UI effect placed at the customer's balloon anchor
        // in canvas space, and a particle heart initialized for the customer. Neither is gated by
        // VFXEnabled.
        moodDropPool.Spawn().GetComponent<RectTransform>().anchoredPosition =
            PlaneProj.Instance.WorldToRect(theCustomer.Character.GetBalloonAnchorPosition(), heartVFXCanvas);
        
        InWorldHeartVFX newHeart = moodDropParticlesPool.Spawn() as InWorldHeartVFX;
        newHeart.InitForCustomer(theCustomer);
    }
}
