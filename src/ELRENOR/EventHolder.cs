/*
 * Collects the game's named events as public fields, each a separate GameEvent or GameEvent<T>
 * instance created when an EventHolder is constructed. Code raises an event by calling Invoke on a
 * field and subscribes with AddListener, which hands the callback to GameEventSystem.Instance
 * rather than storing it on the event directly. The field's declared type fixes the payload: a
 * GameEvent field passes nothing, while a GameEvent<T> field or a named subclass of one passes a
 * single T to every listener. Because the initializers run per instance, two EventHolder objects
 * hold separate events, and listeners added on one never hear invocations on the other.
 */
namespace ELRENOR
{
    /// <summary>
    /// Global game events handler
    /// Instancing this class on top of the scene, any event call can set a listener
    /// </summary>
    public class EventHolder
    {
        #region Camera
        /// <summary>
        /// Readonly, like every field in the Camera, Localization, Profile and Popup regions, so
        /// the instance cannot be swapped after construction and listeners added to it stay
        /// reachable through this field; ShakeEvent passes a ShakeParameters value to each
        /// listener.
        /// </summary>
        public readonly ShakeEvent cameraShake = new ShakeEvent();
        /// <summary>
        /// Carries no payload, so listeners are parameterless UnityAction callbacks; starting and
        /// stopping a shake are separate instances, each with its own listeners.
        /// </summary>
        public readonly GameEvent cameraStopShake = new GameEvent();
        #endregion
        #region Localization
        /// <summary>
        /// Loaded and changed are distinct instances: a listener on localizationLoaded is not
        /// called when localizationChanged is invoked, so code that must react to both has to
        /// subscribe to both.
        /// </summary>
        public readonly GameEvent localizationLoaded = new GameEvent();
        public readonly GameEvent localizationChanged = new GameEvent();
        #endregion
        #region Profile
        /// <summary>
        /// All four profile events are IntEvent, so a single UnityAction&lt;int&gt; handler can be
        /// added to any of them; the int is whatever value the invoker passes.
        /// </summary>
        public readonly IntEvent onProfileSelected = new IntEvent();
        public readonly IntEvent onProfileDeleted = new IntEvent();
        public readonly IntEvent onProfileCreated = new IntEvent();
        public readonly IntEvent onProfileRenamed = new IntEvent();
        #endregion
        #region Popup
        /// <summary>
        /// PopupEvent hands listeners the PopupBaseWindow passed to Invoke, so open and close
        /// listeners can tell which window is involved.
        /// </summary>
        public readonly PopupEvent onOpenPopup = new PopupEvent();
        public readonly PopupEvent onClosedPopup = new PopupEvent();
        /// <summary>
        /// Unlike the two popup events above, this one carries no window, only the fact that it was
        /// raised.
        /// </summary>
        public readonly GameEvent OnBackButtonPressed = new GameEvent();
        #endregion
        #region Item Interactions
        /// <summary>
        /// From this region on the fields are not readonly: assigning a new instance replaces the
        /// event, and listeners registered on the old instance are not carried over to the new one.
        /// </summary>
        public GameButtonEvent heroMistake = new GameButtonEvent();
        /// <summary>
        /// The three movement events share CharacterDestinationEvent, so one handler signature fits
        /// all of them; which phase fired is known only from the field that was subscribed to.
        /// </summary>
        public CharacterDestinationEvent heroStartsMoving = new CharacterDestinationEvent();
        public CharacterDestinationEvent heroArrivedAtDestination = new CharacterDestinationEvent();
        public CharacterDestinationEvent heroStoppedMoving = new CharacterDestinationEvent();
        public StationEvent stationClicked = new StationEvent();
        public CustomerEvent stationBalloonClicked = new CustomerEvent();
        public CustomerEvent serviceBalloonClicked = new CustomerEvent();
        public ProductClicked productClicked = new ProductClicked();
        public IngredientClicked ingredientClicked = new IngredientClicked();
        public CookerClicked cookerClicked = new CookerClicked();
        /// <summary>
        /// Pressing and starting self-cooking use the same event type but separate instances, so a
        /// press and a start are told apart by which field raised them.
        /// </summary>
        public SelfCookingItemButtonEvent selfCookingItemButtonPressed = new SelfCookingItemButtonEvent();
        public SelfCookingItemButtonEvent selfCookingStarted = new SelfCookingItemButtonEvent();
        public RestockClicked restockClicked = new RestockClicked();
        /// <summary>
        /// restockClicked, restock and restockCount use three different event types, so their
        /// listeners take different parameters and cannot share one handler.
        /// </summary>
        public RestockEvent restock = new RestockEvent();
        public ItemButtonRestockEvent restockCount = new ItemButtonRestockEvent();
        public ItemButtonEvent consumeItem = new ItemButtonEvent();
        public GameButtonEvent workStarting = new GameButtonEvent();
        public GameButtonEvent workFinished = new GameButtonEvent();
        /// <summary>
        /// Checkout start and finish carry no payload, so listeners cannot learn which customer is
        /// involved from the event itself.
        /// </summary>
        public GameEvent customerCheckoutStarted = new GameEvent();
        public GameEvent customerCheckoutFinished = new GameEvent();
        /// <summary>
        /// The three step events share CompoundStepEvent, while starting, cancelled and mistake
        /// below share CompoundAsemblerEvent, the same type as compoundAssembled further down the
        /// class.
        /// </summary>
        public CompoundStepEvent compoundStepFinished = new CompoundStepEvent();
        public CompoundStepEvent compoundStep = new CompoundStepEvent();
        public CompoundStepEvent compoundFirstStep = new CompoundStepEvent();
        public CompoundAsemblerEvent compoundStarting = new CompoundAsemblerEvent();
        public CompoundAsemblerEvent compoundCancelled = new CompoundAsemblerEvent();
        public CompoundAsemblerEvent compoundMistake = new CompoundAsemblerEvent();
        /// <summary>
        /// Parameterless, unlike compoundCancelled, so a listener for a single cancellation is not
        /// run when this one fires.
        /// </summary>
        public GameEvent allCompoundsCancelled = new GameEvent();
        /// <summary>
        /// loot, decay and cookingItemReady share LootEvent, so a handler written for one can also
        /// be added to the other two.
        /// </summary>
        public LootEvent loot = new LootEvent();
        public LootEvent decay = new LootEvent();
        public LootToInventoryEvent lootToInventory = new LootToInventoryEvent();
        public LootEvent cookingItemReady = new LootEvent();
        public GameButtonEvent gameButtonClicked = new GameButtonEvent();
        public ProductEvent productMissing = new ProductEvent();
        public InventoryEvent inventoryCreated = new InventoryEvent();
        /// <summary>
        /// Six fields share InventorySlotEvent; removal with and without animation are separate
        /// instances, so a listener on one is not run for the other.
        /// </summary>
        public InventorySlotEvent productAddedToInventory = new InventorySlotEvent();
        public InventorySlotEvent slotReservedInInventory = new InventorySlotEvent();
        public InventorySlotEvent productRemovedFromInventory = new InventorySlotEvent();
        public InventorySlotEvent productRemovedFromInventoryWithAnimation = new InventorySlotEvent();
        public InventorySlotEvent productDestroyedInInventory = new InventorySlotEvent();
        /// <summary>
        /// Its payload type, TrayItemUIEvent, differs from the slot events around it, so slot
        /// handlers cannot be reused here.
        /// </summary>
        public TrayItemUIEvent productArrivedInInventory = new TrayItemUIEvent();
        public InventorySlotEvent slotPreviewChanged = new InventorySlotEvent();
        /// <summary>
        /// inventoryFull and productMissing both use ProductEvent, as does inventoryProductConsumed
        /// in the Level region.
        /// </summary>
        public ProductEvent inventoryFull = new ProductEvent();
        #endregion
        #region Customer Lifecycle
        /// <summary>
        /// spawnCustomer and findPersistentCustomer share CustomerSpawnEvent; customerStartedWork
        /// alone uses CustomerTimedEvent, so its listeners take a different parameter from the
        /// CustomerEvent fields here.
        /// </summary>
        public CustomerSpawnEvent spawnCustomer = new CustomerSpawnEvent();
        public CustomerSpawnEvent findPersistentCustomer = new CustomerSpawnEvent();
        public CustomerEvent customerSpawned = new CustomerEvent();
        public CustomerEvent customerExit = new CustomerEvent();
        public CustomerEvent heroStartedCustomerInteraction = new CustomerEvent();
        public CustomerTimedEvent customerStartedWork = new CustomerTimedEvent();
        public CustomerEvent customerFinishedWork = new CustomerEvent();
        #endregion

        #region Level
        /// <summary>
        /// startOfShift passes a level composition while endOfShift and levelFinished pass nothing;
        /// levelLoaded and levelReady in Application States use the same LevelCompositionEvent
        /// type.
        /// </summary>
        public LevelCompositionEvent startOfShift = new LevelCompositionEvent();
        public GameEvent endOfShift = new GameEvent();
        public GameEvent levelFinished = new GameEvent();
        /// <summary>
        /// onResultScreen and levelCompletedForTheFirstTime share LevelBalancingEvent, as does
        /// mouseFoundOnLevel in the monetization region.
        /// </summary>
        public LevelBalancingEvent onResultScreen = new LevelBalancingEvent();
        public LevelBalancingEvent levelCompletedForTheFirstTime = new LevelBalancingEvent();
        public GameEvent levelLeft = new GameEvent();
        public GameEvent openShop = new GameEvent();
        public GameEvent startOfShop = new GameEvent();
        public GameEvent shoppingFinished = new GameEvent();
        public GameEvent endOfShiftContinuePressed = new GameEvent();
        public GameEvent onClearLevel = new GameEvent();
        public ProductEvent inventoryProductConsumed = new ProductEvent();
        public WorldMapDayButtonEvent firstResultPlayed = new WorldMapDayButtonEvent();
        public WorldMapDayButtonEvent unlockedPlayed = new WorldMapDayButtonEvent();
        #endregion

        #region CustomerInteraction
        /// <summary>
        /// Most events in this region are CustomerEvent; the exceptions are the three IntEvent
        /// fields, the two parameterless heart events, showFeedbackMessage and ratioChanged.
        /// </summary>
        public CustomerEvent quickAction = new CustomerEvent();
        public CustomerEvent quickService = new CustomerEvent();
        public CustomerEvent quickAssign = new CustomerEvent();
        public CustomerEvent customerSelected = new CustomerEvent();
        public CustomerEvent customerDeselected = new CustomerEvent();
        public CustomerEvent customerCheckout = new CustomerEvent();
        public CustomerEvent customerLeavesCheckout = new CustomerEvent();
        public CustomerEvent customerMovesToNextCheckoutPoint = new CustomerEvent();
        public CustomerEvent customerAskCheckout = new CustomerEvent();
        public CustomerEvent customerAskStation = new CustomerEvent();
        /// <summary>
        /// checkoutComboEvent, endCheckoutSerie and scoreChanged each pass a single int chosen by
        /// the invoker.
        /// </summary>
        public IntEvent checkoutComboEvent = new IntEvent();
        public IntEvent endCheckoutSerie = new IntEvent();
        public IntEvent scoreChanged = new IntEvent();
        /// <summary>
        /// Increase and decrease are separate instances, so a listener tracking every mood change
        /// must subscribe to both.
        /// </summary>
        public CustomerEvent moodIncreased = new CustomerEvent();
        public CustomerEvent moodDecreased = new CustomerEvent();
        public CustomerEvent customerBecomesGolden = new CustomerEvent();
        public CustomerEvent customerHeartCheckedout = new CustomerEvent();
        public CustomerEvent customerStartedMoving = new CustomerEvent();
        public GameEvent checkoutHeartReachedScore = new GameEvent();
        public GameEvent quickAssignHeartReachedScore = new GameEvent();
        public CustomerEvent waitingRoomFull = new CustomerEvent();
        public CustomerEvent customerSwap = new CustomerEvent();
        public FeedbackMessageEvent showFeedbackMessage = new FeedbackMessageEvent();
        public GameEvent ratioChanged = new GameEvent();
        #endregion

        #region Application States
        /// <summary>
        /// The loading-screen requests and notifications are all parameterless, so listeners get no
        /// detail beyond which field fired.
        /// </summary>
        public GameEvent requestOpenLoadingScreen = new GameEvent();
        public GameEvent requestOpenLoadingScreenImmediate = new GameEvent();
        public GameEvent loadingScreenOpened = new GameEvent();
        public GameEvent loadingScreenClosed = new GameEvent();
        public GameEvent requestCloseLoadingScreen = new GameEvent();
        public GameEvent howToPlayPressed = new GameEvent();
        public GameEvent moreGamesPressed = new GameEvent();
        public GameEvent worldMapOpened = new GameEvent();
        /// <summary>
        /// The only LocationEvent field in the class.
        /// </summary>
        public LocationEvent startingLocationLoad = new LocationEvent();
        public LevelCompositionEvent levelLoaded = new LevelCompositionEvent();
        public LevelCompositionEvent levelReady = new LevelCompositionEvent();
        #endregion
        #region MiniGames Events
        /// <summary>
        /// MiniGameEvent covers five of the mini-game fields; miniGameAboutToClose alone uses
        /// MiniGameWindowEvent, and the simple-game and gesture fields use their own types.
        /// </summary>
        public MiniGameEvent aboutToOpenMinigame = new MiniGameEvent();
        public MiniGameEvent miniGameStarted = new MiniGameEvent();
        public MiniGameWindowEvent miniGameAboutToClose = new MiniGameWindowEvent();
        public MiniGameEvent miniGameClosed = new MiniGameEvent();
        public MiniGameEvent miniGameFinished = new MiniGameEvent();
        public MiniGameEvent miniGameProgress = new MiniGameEvent();
        public CustomerEvent customerLuggageWeighted = new CustomerEvent();
        public SimpleGameEvent simpleGameStarted = new SimpleGameEvent();
        public SimpleGameEvent simpleGameFinished = new SimpleGameEvent();
        public GestureEvent onGestureProgress = new GestureEvent();
        #endregion
        #region Cinematics
        /// <summary>
        /// Every cinematic event except gameIntroStarted is parameterless; gameIntroStarted is a
        /// StringEvent and hands its listeners a string.
        /// </summary>
        public GameEvent dialogShown = new GameEvent();
        public GameEvent dialogSkipped = new GameEvent();
        public GameEvent tutorialBalloonOpened = new GameEvent();
        public GameEvent tutorialBalloonClosed = new GameEvent();
        public GameEvent tutorialPreventSkip = new GameEvent();
        public GameEvent cinematicSkipped = new GameEvent();
        public GameEvent cinematicRequested = new GameEvent();
        public GameEvent introStarted = new GameEvent();
        public GameEvent introFinished = new GameEvent();
        public GameEvent outroStarted = new GameEvent();
        public GameEvent outroFinished = new GameEvent();
        public GameEvent tellStoryStarted = new GameEvent();
        public GameEvent tellStoryFinished = new GameEvent();
        public StringEvent gameIntroStarted = new StringEvent();
        public GameEvent gameIntroFinished = new GameEvent();
        #endregion
        #region Tutorials
        /// <summary>
        /// tutorialHintBalloonOpened passes a string and tutorialHintRequested uses
        /// GameButtonEvent; the other tutorial events carry nothing.
        /// </summary>
        public GameEvent tutorialStarted = new GameEvent();
        public GameEvent tutorialNotStarted = new GameEvent();
        public StringEvent tutorialHintBalloonOpened = new StringEvent();
        public GameButtonEvent tutorialHintRequested = new GameButtonEvent();
        public GameEvent tutorialHintCloseRequest = new GameEvent();
        public GameEvent tutorialCheckout = new GameEvent();
        public GameEvent tutorialCheckoutHeartPop = new GameEvent();
        #endregion

        #region Challenge
        /// <summary>
        /// The four objective events share ObjectiveEvent and the two delivery events share
        /// DeliveryEvent; moleFound passes a Transform.
        /// </summary>
        public FindTheMouseGameEvent mouseFound = new FindTheMouseGameEvent();
        public GameEvent tellStoryAsked = new GameEvent();     
        public GameEvent stayAlertRunAway = new GameEvent();
        public ObjectiveEvent objectiveClicked = new ObjectiveEvent();
        public ObjectiveEvent objectiveEnded = new ObjectiveEvent();
        public ObjectiveEvent objectiveProgress = new ObjectiveEvent();
        public ObjectiveEvent hiddenObjectFound = new ObjectiveEvent();
        public DeliveryEvent deliveryCanceled = new DeliveryEvent();
        public DeliveryEvent deliverySuccess = new DeliveryEvent();
        public TransformEvent moleFound = new TransformEvent();
        public GameEvent challengeFinished = new GameEvent();
        #endregion

        #region Events
        /// <summary>
        /// A break and its fix are separate parameterless events, so no station reference comes
        /// with either.
        /// </summary>
        public GameEvent stationBreak = new GameEvent();
        public GameEvent stationFixed = new GameEvent();
        #endregion
        #region UI Battery
        /// <summary>
        /// pauseChanged passes a bool, so one listener can handle both states, while pauseClicked
        /// only reports the click.
        /// </summary>
        public GameEvent pauseClicked = new GameEvent();
        public BoolEvent pauseChanged = new BoolEvent();
        public FloatEvent pauseMenuChangeSize = new FloatEvent();
        public GameEvent creditsClicked = new GameEvent();
        public VFXEvent vfx = new VFXEvent();
        public GameObjectEvent onServiceBalloonCreated = new GameObjectEvent();
        /// <summary>
        /// ColorEvent passes a UnityEngine Color value to each listener.
        /// </summary>
        public ColorEvent bookColorChanged = new ColorEvent();
        public GameEvent diamondsCountChanged = new GameEvent();
        #endregion
        #region Achievements UI
        /// <summary>
        /// The first three achievement UI events pass an int; achievementPageUnlocked uses
        /// AchievementEvent, the same type as onAchievement and onAchievementSeen further down.
        /// </summary>
        public IntEvent achievementBookPageChange = new IntEvent();
        public IntEvent achievementDescriptionOpened = new IntEvent();
        public IntEvent achievementBookButtonPressed = new IntEvent();
        public AchievementEvent achievementPageUnlocked = new AchievementEvent();
        #endregion
        #region Unlockables UI
        /// <summary>
        /// Five unlockable events share TrophyUnlockableEvent; unlockableAvailableSeen is
        /// parameterless, so its listeners are not told which unlockable was seen.
        /// </summary>
        public TrophyUnlockableEvent unlockableButtonPressed = new TrophyUnlockableEvent();
        public TrophyUnlockableEvent unlockableVariationShown = new TrophyUnlockableEvent();
        public TrophyUnlockableEvent unlockableVariationSelected = new TrophyUnlockableEvent();
        public TrophyUnlockableEvent unlockablePurchased = new TrophyUnlockableEvent();
        public TrophyUnlockableEvent unlockableAvailable = new TrophyUnlockableEvent();
        public GameEvent unlockableAvailableSeen = new GameEvent();
        #endregion
        #region SocialNetwork
        public GameEvent screenshotTaken = new GameEvent();
        public GameEvent browsingScreen = new GameEvent();
        public GameEvent shareButtonPressed = new GameEvent();
        #endregion
        #region Tips
        public GameEvent locationLayoutModified = new GameEvent();
        /// <summary>
        /// Showing and closing tips share TipEvent, while locationLayoutModified above carries no
        /// payload.
        /// </summary>
        public TipEvent onShowTip = new TipEvent();
        public TipEvent onCloseTip = new TipEvent();
        #endregion
        #region MonetizationEvents
        /// <summary>
        /// Paywall and ad events are parameterless; OnInAppPurchaseValidated and OnQualitySet use
        /// their own event types and so take different listener parameters.
        /// </summary>
        public GameEvent OnPaywallShowed = new GameEvent();
        public GameEvent OnPaywallClosed = new GameEvent();
        public InAppEvent OnInAppPurchaseValidated = new InAppEvent();
        public GameEvent OnAdStarted = new GameEvent();
        public GameEvent OnAdUnavailable = new GameEvent();
        public GameEvent OnAdWatched = new GameEvent();
        public GameEvent OnAdSkipped = new GameEvent();
        public QualityEvent OnQualitySet = new QualityEvent();
        public AchievementEvent onAchievement = new AchievementEvent();
        public AchievementEvent onAchievementSeen = new AchievementEvent();
        public UpgradableEvent upgradeBought = new UpgradableEvent();
        public LevelBalancingEvent mouseFoundOnLevel = new LevelBalancingEvent();
        public GameEvent checkedOutGoldenMood = new GameEvent();
        public GameEvent checkedOutGoldenMoodCustomer = new GameEvent();
        public StringEvent diaryPartBought = new StringEvent();
        #endregion
        /// <summary>
        /// From here the fields sit outside any region, and several use GameEvent&lt;T&gt; directly
        /// instead of a named subclass.
        /// </summary>
        public IntEvent presentScoreLoaded = new IntEvent();
        public GameEvent worldMapLoaded = new GameEvent();
        
        public CompoundAsemblerEvent compoundAssembled = new CompoundAsemblerEvent();

        public GameEvent spawnSpecialPresentDigFindCustomer = new GameEvent();
        public DigFindEvent digObjectFound = new DigFindEvent();
        public DigFindEvent digObjectUnlocked = new DigFindEvent();
        public CustomerEvent checkoutPositionReached = new CustomerEvent();
        public StationServiceEvent serviceAsked = new StationServiceEvent();
        public GameEvent<TimedAnimation> heroNeedsWorkClock = new GameEvent<TimedAnimation>();
        /// <summary>
        /// Typed GameEvent&lt;int&gt;, not IntEvent; both take the same UnityAction&lt;int&gt;
        /// listeners, and an IntEvent could be stored in this field, but a plain
        /// GameEvent&lt;int&gt; could not be stored in an IntEvent field.
        /// </summary>
        public GameEvent<int> willSpawnCustomer = new GameEvent<int>();
        public CustomerEvent persistentCustomerSpawned = new CustomerEvent();
        public CustomerNextOrderEvent customerStartNextOrder = new CustomerNextOrderEvent();
        public CustomerEvent customerWaitingForHeroInteractionStart = new CustomerEvent();
        public CustomerEvent customerWaitingForHeroInteractionStop = new CustomerEvent();

        public CustomerStationEvent customerLeavesStation = new CustomerStationEvent();
        public CustomerStationEvent customerArrivesAtStation = new CustomerStationEvent();
        public CustomerStationEvent persistentCustomerAvailable = new CustomerStationEvent();
        /// <summary>
        /// Passes the ObjectiveGauge instance to listeners through the generic GameEvent&lt;T&gt;
        /// form.
        /// </summary>
        public GameEvent<ObjectiveGauge> objectiveGaugeInstantiated = new GameEvent<ObjectiveGauge>();

        public GameEvent currencyReceived = new GameEvent();
        public GameEvent currencyArrivedAtCounter = new GameEvent();
        public GameEvent lastCustomerSpawned = new GameEvent();
        /// <summary>
        /// The four generator events pass a Generator, so one UnityAction&lt;Generator&gt; handler
        /// fits any of them.
        /// </summary>
        public GameEvent<Generator> generatorClicked = new GameEvent<Generator>();
        public GameEvent<Generator> generatorBalloonClicked = new GameEvent<Generator>();
        public GameEvent<Generator> generatorEmpty = new GameEvent<Generator>();
        public GameEvent<Generator> generatorFull = new GameEvent<Generator>();
        public SimpleGameEvent simpleGameGestureFinished = new SimpleGameEvent();
        public SimpleGameEvent simpleGameNewGesture = new SimpleGameEvent();
        /// <summary>
        /// Written as UnityEngine.Vector2 because this file has no using directive for UnityEngine;
        /// GameEvent&lt;Vector2&gt; is a different type from Vector2Event, though listeners take
        /// the same parameter.
        /// </summary>
        public GameEvent<UnityEngine.Vector2> newStarEarned = new GameEvent<UnityEngine.Vector2>();
        public GameEvent threeStarsReached = new GameEvent();
        public GameEvent findAllOptionals = new GameEvent();
        /// <summary>
        /// artifactPuzzleComplete and onArtifactSeen both pass an ArtifactSetup; newLevelUnlocked
        /// and thUnlockPlayed both pass a THMapButtonBase.
        /// </summary>
        public GameEvent<ArtifactSetup> artifactPuzzleComplete = new GameEvent<ArtifactSetup>();
        public GameEvent<ArtifactSetup> onArtifactSeen = new GameEvent<ArtifactSetup>();
        public GameEvent<THMapButtonBase> newLevelUnlocked = new GameEvent<THMapButtonBase>();
        public GameEvent concubineRankIncreased = new GameEvent();
        public RankUpEvent heroRankUp = new RankUpEvent();
        public MenuTutorialRequestEvent menuTutorialRequest = new MenuTutorialRequestEvent();
        public GameEvent<THMapButtonBase> thUnlockPlayed = new GameEvent<THMapButtonBase>();
        /// <summary>
        /// One event carries both states, so listeners must read the bool rather than rely on which
        /// field fired.
        /// </summary>
        public GameEvent<bool> toggleBlockScore = new GameEvent<bool>();
        public LanguageChangedEvent languageChanged = new LanguageChangedEvent();
        public GameEvent privacyPolicyAccepted = new GameEvent();
        public GameEvent doubleCoinsAwarded = new GameEvent();
        public GameEvent<int>gateUnlocked = new GameEvent<int>();
        /// <summary>
        /// Purchase start and success both pass PurchaseData, so one handler can serve both.
        /// </summary>
        public GameEvent<PurchaseData> onPurchaseStarted = new GameEvent<PurchaseData>();
        public GameEvent<PurchaseData> onPurchaseSucceeded = new GameEvent<PurchaseData>();
        /// <summary>
        /// Passes a whole Core.BaseParam array as a single payload, so listeners take one array
        /// parameter.
        /// </summary>
        public GameEvent<Core.BaseParam[]> stateParamsEnqueued = new GameEvent<Core.BaseParam[]>();
    }
}
