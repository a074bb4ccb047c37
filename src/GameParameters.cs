/*
 * Holds the game's tunable balancing, timing, GUI, audio and music settings in one asset. A few
 * helpers turn those settings into values: checkout combo text and score, stock sprites, gesture
 * prefabs, and past-or-present music. It also keeps one piece of runtime state, a time multiplier
 * driven by dig-object events. OnEnable resets it and subscribes, each unlock increments a counter
 * and each find decrements it. The multiplier stays lowered while the counter is above zero.
 */
using UnityEngine;
using UnityEngine.Audio;
using ELRENOR;
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;

/// <summary>
/// Contains all parameters that are relevant to the game.
/// </summary>
[ScriptableSingletonFolder("Parameters")]
public class GameParameters : ScriptableObjectSingleton<GameParameters> {
    
    public string TreatmentArtifactFound = "Special_Artefact";
    public string TreatmentOptionalFound = "Special_Optional";
    public string TreatmentCurrencyFound = "Special_Currency";
    public string TreatmentMouseFound = "Special_Mouse";

    [Header("SylaZo Present Levels")]
    public LevelBalancing TutorialLevel;

    public LevelBalancing MainIntroCinematic;

    [LocalizedText]
    public string ArtifactPieceFound;

    [LocalizedText]
    public string ArtifactCompleted;

    public Color DefaultScorebarColoer = Color.white;
    public Color NoMoreScoreColor = Color.red;

    [LocalizedText]
    public string OptionalFound;

    [LocalizedText]
    public string CurrencyFound;

    [LocalizedText]
    public string MouseFound;

    public List<ArtifactSetup> AllArtifacts;
		
    /// <summary>
    /// The four find-delay ranges start with the same bounds, 1000 and 4000, but each is a separate
    /// field and is edited on its own.
    /// </summary>
    public MiveRix.RangeInt ArtifactFindDelay = new MiveRix.RangeInt(1000, 4000);

    public MiveRix.RangeInt OptionalFindDelay = new MiveRix.RangeInt(1000, 4000);

    public MiveRix.RangeInt CurrencyFindDelay = new MiveRix.RangeInt(1000, 4000);

    public MiveRix.RangeInt MouseFindDelay = new MiveRix.RangeInt(1000, 4000);

    public float defaultCharacterZSize = 0.005f;

    public int currencyFXTravelDuration = 1000;

    /// <summary>
    /// Applied to CurrentTimeMultiplier while at least one unlocked dig object is still unfound;
    /// the Range attribute keeps it between 0 and 1 in the inspector.
    /// </summary>
    [Range(0, 1)]
    [Tooltip("Slows down time decay for Quick Assign when a dig object is unlocked")]
    public float DigObjectUnlockedTimeMultiplier = 0.8f;

    /// <summary>
    /// Runtime value rather than tuning: OnEnable sets it to 1, and the dig-object handlers below
    /// switch it between 1 and DigObjectUnlockedTimeMultiplier.
    /// </summary>
    public float CurrentTimeMultiplier;

    /// <summary>
    /// Number of dig objects unlocked but not yet found; zero means no dig find is in progress.
    /// </summary>
    private int _activeDigFinds;

    [Header("World- and artifact map")]
    public float AfterRotationDelay;

    public float RotationDuration;

    public AnimationCurve ArtifactMapRotationCurve;

    public float AfterPuzzleRotationDuration;

    public AnimationCurve AfterPuzzleRotationEasing;

    public float AfterPuzzleMapFadeInDuration;

    public AnimationCurve AfterPuzzleMapFadeEasing;

    [Header("Result Screens")]
    public LevelBalancing[] PrinceLevels;

    public string adsNetworkErrorTitle = "GUI_Global_Internet_Title";
    public string adsNetworkErrorMessage = "GUI_Global_Internet_Content";
    public string paywallNetworkErrorTitle = "GUI_Global_InternetPaywall_Title";
    public string paywallNetworkErrorMessage = "GUI_Global_InternetPaywall_Content";

    #region GLOBAL

    [Header("Global Balancing")]
    public int timeForQuickAssign = 10000;
    #endregion
    #region SCORING

    [Header("Scoring")]
    [Tooltip("Number of points rewarded for a quick assign.")]
    public int quickAssignPoints = 10;
    [Tooltip("Number of points rewarded per heart when a Customer is checking out.")]
    public int heartPoints = 10;
    public int oneHeartCheckoutDuration = 350;
    /// <summary>
    /// Combo count at which checkout combos begin. TextForCheckoutCombo and ScoreForCheckoutCombo
    /// return empty text and 0 below it, and use it as the offset into their arrays.
    /// </summary>
    public int checkoutComboStartsOnClient = 2;
    [Tooltip("Number of points rewarded for swaping 2 customers")]
    public int swapCustomersPoints = 10;
    /// <summary>
    /// Kept private and read through GetSwapCustomerMessage, which passes it through
    /// Localization.Localize.
    /// </summary>
    [SerializeField, LocalizedText] string swapCustomersMessage = "CUSTOMERS SWAPPED!";

    [Space(6f)]
    [Tooltip("Amount of money given to the player for each star he reaches when playing a level.")]
    public int moneyForEachStarReached = 100;



    #endregion
    #region CINEMATICS
    [Header("Cinematics")]
    [Tooltip("Ms per character in the balloon")]
    public int mouthMoveSpeedRatio = 50;
    public int trayItemUImoveDownDuration = 200;
    public int trayItemUIremoveDuration = 300;
    [Tooltip("Number of blinks when an error occurs")]
    public int numberOfBlinks = 3;
    [Tooltip("Duration of one error blink (in milliseconds)")]
    public int oneBlinkDuration = 500;

    #endregion
    #region HIGHLIGHT

    [Header("Highlight")]
    [Range(0, 1)]
    public float materialHighlightEmission = 0.5f;
    [Tooltip("in milliseconds")]
    public int materialHighlightFadeSpeed = 100;
    [Tooltip("in milliseconds")]
    public int materialHighlightOneBlinkDuration = 500;
    [Tooltip("Number of blinks when an error occurs")]
    public int materialErrorNumberOfBlinks = 3;
    [Tooltip("Duration of one error blink (in milliseconds)")]
    public int materialErrorOneBlinkDuration = 500;
    #endregion
    #region GUI
    
    [Space(6f)]
    public Vector3 itemButtonScaleOnPressed = new Vector3(0.9f, 0.9f, 0.9f);

    #endregion

    #region HINTS
    [Header("Hints")]
    [Tooltip("in milliseconds")]
    public int restockHintAppearanceDelay = 4000;
    [Tooltip("in milliseconds")]
    public int stationAskedHintAppearanceDelay = 4000;
    [Tooltip("in milliseconds")]
    public int productAskedHintAppearanceDelay = 4000;
    [Tooltip("in milliseconds")]
    public int productMissingHintDuration = 2000;
    [Tooltip("in milliseconds")]
    public int showCompoundHintDuration = 2000;
    [Tooltip("in milliseconds")]
    public int firstLevelProductAskedHintAppearanceDelay = 1000;
    [Tooltip("in milliseconds")]
    public int firstLevelStationAskedHintAppearanceDelay = 1000;
    #endregion

    #region INVENTORY
    [Header("Inventory")]
    public int lootToTrayTravelDuration = 1000;
    #endregion

    #region HEARTS FX
    [Header("Hearts FX")]
    [Tooltip("Time it takes for a heart FX to reach its destination (in milliseconds)")]
    public int heartFXTravelDuration = 500;

    [SerializeField]
    public int heartBlinkTimeDuration = 2500;
    [SerializeField]
    public int heartBlinkFlashDuration = 150;

    [SerializeField]
    public int heartCountWhenMouseFound = 5;

    [SerializeField]
    public int delayBeforeEndOfShiftPopup = 1500;

    [SerializeField]
    public int challengeScoreSpeed = 5000;
    [SerializeField]
    public float challengeScoreFactor = 1f;

    #endregion

    /// <summary>
    /// Default caps rise from 1 for self treatment, through 2 and 3, to 4 for a mini game.
    /// </summary>
    [Header("Mood & Score")]
    public int maxMoodGainForBasicService = 2;
    public int maxMoodGainForSimpleGame = 3;
    public int maxMoodGainForMiniGame = 4;
    public int maxMoodGainForSelfTreatment = 1;

    public int scoreForFindingMouse = 50;
    public int scoreForFindingMole = 25;

    public int extraScoreForFullBar = 100;

    /// <summary>
    /// Both thresholds are limited to 0..1; the defaults leave a gap from 0.4 to 0.6 between them.
    /// </summary>
    [Space(6f)]
    [Range(0f, 1f)]
    public float angryMoodThreshold = 0.4f;
    [Range(0f, 1f)]
    public float happyMoodThreshold = 0.6f;

    /// <summary>
    /// Returns wheter or not a level should give Prince XPs.
    /// </summary>
    /// <param name="level">The LevelBalancing to test.</param>
    /// <returns>True when the level should give Prince XPs, false if not.</returns>
    public bool IsPrinceLevel(LevelBalancing level) {
        // Linear search of PrinceLevels with Linq Contains using LevelBalancing's default
        // equality; a level that is not listed gives false.
        return PrinceLevels.Contains(level);
    }

    

#region Providers

    [Space(6f)]
    [Header("Character")]
    public CharacterParameters DefaultCharacterParameters;
#endregion

    #region GUI
    /// <summary>
    /// Indexed by stock count through spriteForStock: entry i is the sprite for a stock of i, and
    /// the last entry covers every higher stock.
    /// </summary>
    [Header("GUI")]
    [SerializeField]
    Sprite[] stockSprite;

    public Color trayItemUIPreviewColor;
    public Color productButtonNotAvailableColor;

    // Method for stock sprite that returns the sprite 
    public Sprite spriteForStock(int stock) {
        // The stock is clamped into the array's index range. With 4 sprites a stock of -2 shows
        // sprite 0 and a stock of 7 shows sprite 3. The array needs at least one entry.
        return stockSprite[Mathf.Clamp(stock, 0, stockSprite.Length - 1)];
    }

    public string TextForCheckoutCombo(int comboValue) {
        if (comboValue < checkoutComboStartsOnClient)
            return string.Empty;

        // With checkoutComboStartsOnClient at 2 and three texts, a combo of 2 uses entry 0, 3 uses
        // entry 1, and 9 is clamped to entry 2. The entry is passed through Localization.Localize
        // before it is returned.
        return Localization.Localize( checkoutComboText[Mathf.Clamp(comboValue - checkoutComboStartsOnClient, 0, checkoutComboText.Length - 1)] );
    }

    public int ScoreForCheckoutCombo(int comboValue) {
        if (comboValue < checkoutComboStartsOnClient)
            return 0;

        // Same indexing as TextForCheckoutCombo but on its own array. The score and text arrays
        // can differ in length, and each clamps to its own last entry.
        return checkoutComboScore[Mathf.Clamp(comboValue - checkoutComboStartsOnClient, 0, checkoutComboScore.Length - 1)];
    }

    /// <summary>
    /// One entry per combo step from checkoutComboStartsOnClient upward; combos past the last entry
    /// reuse it.
    /// </summary>
    [Space(6f)]
    [SerializeField]
    [LocalizedText]
    string[] checkoutComboText;

    [SerializeField]
    int[] checkoutComboScore;
    #endregion
    
    #region Service Balloon
    [Header("Service Balloon")]
    public Color defaultFillColor;
    public Color miniGameFillColor;
    public Color simpleGameFillColor;
    [Space(6f)]
    public Color errorBlinkColor;
    public Color materialErrorBlinkColor;
    #endregion

    #region Animation
    [Header("Animation")]
    [SerializeField]
    public List<string> customerWaitAnimationTriggers;
    #endregion

    #region MiniGames
    [Header("MiniGames")]
    [SerializeField]
    public MiniGameTopBar_UI minigameTopbar;
    #endregion

    #region Luggages
    [Space( 6f )]
    public Luggage[] luggages;

    static List<Luggage> littleSuitcases;
    static List<Luggage> bigSuitcases;
    #endregion

    #region SimpleGames
    [Header("Simple Games")]
    [SerializeField]
    public GesturePrefab[] prefabsForGestureTypes;
    #endregion

    #region Objectives
    [Header("Objectives")]
    [SerializeField]
    public WorkGauge workGauge;
    [SerializeField]
    public ObjectiveGauge PastObjectiveGauge;
    [SerializeField]
    public ObjectiveGauge PresentObjectiveGauge;

    #endregion

    #region SFX
    //----------------------------
    //SFX Settings
    //----------------------------

    [Header("SFX")]
    public AudioMixerGroup objectiveAMG;
    public SFX objectiveCompletedSFX;
    public SFX objectiveFailedSFX;
    public SFX objectiveProgressSFX;

    [Space(6f)]
    public AudioMixerGroup scoreAMG;
    public SFX heartFliesToGUISFX;
    public SFX onBonusSFX;
    public SFX onAchievementUnlockedSFX;

    [Space(6f)]
    public AudioMixerGroup resultScreenAMG;
    public SFX[] resultStarReached;
    public SFX resultObjectiveReached;
    public SFX[] resultVoices;

    [Space(6f)]
    public AudioMixerGroup compoundAMG;
    public SFX compoundPopsSFX;
    public SFX compoundMergeSFX;

    [Space(6f)]
    public AudioMixerGroup trayAMG;
    public SFX itemArrivedOnTraySFX;
    public SFX removeItemFromTraySFX;
    public SFX trayFullSFX;

    [Space(6f)]
    public AudioMixerGroup miniGameAMG;
    public SFX miniGameCompletedSFX;
    public SFX miniGameOpenSFX;
    public SFX miniGameFailedSFX;
    public SFX miniGameCorrectSFX;
    public SFX miniGameIncorrectSFX;
    public SFX mousePopsSFX;
    public SFX mouseCatchedSFX;
    public SFX simpleGamePopsSFX;
    public SFX simpleGameCompletedSFX;

    [Space(6f)]
    public AudioMixerGroup customerAMG;
    public SFX customerBalloonPopUpSFX;
    public SFX customerBecomesGoldenSFX;
    public SFX customerMoodIncreasedSFX;
    public SFX customerMoodDecreasedSFX;
    public SFX customerSpawnSFX;

    [Space(6f)]
    public AudioMixerGroup stationAMG;
    public SFX sendStationErrorSFX;
    public SFX stationClickSFX;

    [Space(6f)]
    public AudioMixerGroup worldMapAMG;
    public SFX mapFirstStarSFX;
    public SFX mapSecondStarSFX;
    public SFX mapThirdSFX;

    [Space(6f)]
    public SFX noStockSFX;
    public SFX flyingProductSFX;

    [Space(6f)]
    public SFX genericButtonClickedSFX;

    [Space(6f)]
    public SFX shopPurchaseSFX;

    [Space(6f)]
    public AudioMixerGroup checkoutVoiceAMG;
    public SFX[] comboCheckoutVoiceSFX;
    public SFX[] comboCheckoutSFX;

	[Space(6f)]
	public AudioMixerGroup productsAMG;
	public SFX productsClickSFX;	

	[Space(6f)]
	public AudioMixerGroup ingredientsAMG;
	public SFX ingredientsClickSFX;

	[Space(6f)]
	public AudioMixerGroup restockersAMG;
	public SFX restockersClickSFX;

	[Space(6f)]
	public AudioMixerGroup cookersAMG;
	public SFX cookersClickSFX;

	[Space(6f)]
	public AudioMixerGroup generatorAMG;
	public SFX generatorClickSFX;

	[Space(6f)]
	public AudioMixerGroup heroAMG;
	public SFX heroMistakeSFX;

	[Space(6f)]
	public AudioMixerGroup timelineSFXAMG;

	#endregion

	#region Jingles
	//----------------------------
	//Music settings
	//----------------------------
	[Header("Jingles")]
    public Music endOfServiceMusic;
    public SFX startOfServicePresent;
    public SFX startOfServicePast;
    public Music enteringShopMusic;
    public Music dayEndSuccessMusicPast;
    public Music dayEndSuccessMusicPresent;
    public Music dayEndFailedMusicPast;
    public Music dayEndFailedMusicPresent;

    /// <summary>
    /// Chooses the past or present variant from the level LevelScheduler currently holds. It is
    /// evaluated on each read and needs a current level to be set.
    /// </summary>
    public Music dayEndSuccessMusic { get { return LevelScheduler.Instance.CurrentLevel.IsPastLevel() ? dayEndSuccessMusicPast : dayEndSuccessMusicPresent; } }
    public Music dayEndFailedMusic { get { return LevelScheduler.Instance.CurrentLevel.IsPastLevel() ? dayEndFailedMusicPast : dayEndFailedMusicPresent; } }
    #endregion
    #region Gesture
    /// <summary>
    /// Returns a prefab for the given gesture type.
    /// </summary>
    /// <param name="paramGestureType">The gesture type to get a prefab for.</param>
    /// <returns>A prefab for the given gestureType.</returns>
    public BaseGesture GetPrefabForGesture(GestureType paramGestureType) {
        // Searches the singleton instance's array rather than this object's own field, and returns
        // the first entry whose type matches.
        foreach (GesturePrefab gestureTypePrefab in ScriptableObjectSingleton<GameParameters>.Instance.prefabsForGestureTypes) {
            if (gestureTypePrefab.type == paramGestureType) {
                return gestureTypePrefab.prefabForType;
            }
        }
        // A gesture type with no entry raises an exception instead of returning null.
        throw new Exception("No prefab for gesture type found " + paramGestureType);
    }
    #endregion

    private void OnEnable() {
        // Resets the runtime state before subscribing, so counting starts from zero each time the
        // asset is enabled.
        CurrentTimeMultiplier = 1f;
        _activeDigFinds = 0;
        // Both listeners are added inside a registration context tied to this object.
        using (GameEventSystem.Context(this)) {
            EventHolder events = GameEventSystem.Events;
            events.digObjectFound.AddListener(OnDigObjectFound);
            events.digObjectUnlocked.AddListener(OnDigObjectUnlocked);
        }
    }

    private void OnDigObjectUnlocked(DigFindEventData arg0) {
        // Only the first of overlapping unlocks switches the multiplier. Two unlocks in a row
        // leave the count at 2, with the multiplier at DigObjectUnlockedTimeMultiplier.
        if (_activeDigFinds == 0) {
            CurrentTimeMultiplier = DigObjectUnlockedTimeMultiplier;
        }

        _activeDigFinds++;
    }

    private void OnDigObjectFound(DigFindEventData arg0) {
        // The multiplier returns to 1 only when the last outstanding find arrives: after two
        // unlocks, the first find leaves the count at 1 and the second restores 1. A find with no
        // earlier unlock takes the count below zero. Later unlocks then do not lower the
        // multiplier until the count is back at zero.
        _activeDigFinds--;
        if (_activeDigFinds == 0) {
            CurrentTimeMultiplier = 1f;
        }
    }

    private string[] sortingLayers
    {
        get
        {
            // Feeds the ValueDropdown on UISortingLayer with the names of the project's sorting
            // layers, read again on each access.
            return SortingLayer.layers.Select(l => l.name).ToArray();
        }
    }

    [Header("PersistenCustomerSpawnStation")]
    public AnimatorOverrideController DroneAnimatorController;

    public TimedAnimation SpecialDroneIdleAnimation;

    public TimedAnimation DroneWaitForHeroAnimation;

    [Header("Misc")]
    [ValueDropdown("sortingLayers")]
    public string UISortingLayer;

    public LayerMask layersToProject;

    public string GetSwapCustomerMessage()
    {
        return Localization.Localize(swapCustomersMessage);
    }

    public TimedAnimation defaultWork;

    [LocalizedText]
    public string quickAssignMessage;

    [LocalizedText]
    public string quickServiceMessage;

    [LocalizedText]
    public string quickActionMessage;
}
