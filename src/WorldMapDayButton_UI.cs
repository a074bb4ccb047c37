/*
 * Drives one level button on the world map: its locked or unlocked look, earned stars, mouse and
 * diamond badges, purchase lock, and the unlock of the following level. Init reads the saved level
 * result and animates any stars, mouse or objective not yet shown on the map. It then saves the
 * updated display flags and raises firstResultPlayed when a level gets its first stars. Each
 * button whose mustBeCompleted matches that level runs Unlock. Unlock waits while popups are
 * blocked, shows an optional popup, then plays the unlock animation. Two profile ints record the
 * started and finished unlock, so an unlock that never reached OnUnlockFinished is completed on a
 * later Init.
 */
using System;
using System.Collections;
using System.Linq;
using PellaNo;
using ELRENOR;
using Tips;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class WorldMapDayButton_UI : ELRENOR.ELRENORMono
{
    [SerializeField] [HideInInspector] public LevelBalancing balancing;
    /// <summary>
    /// The previous level whose first completion unlocks this one. When unset, only level 1 starts
    /// as the next playable level.
    /// </summary>
    [SerializeField] public WorldMapDayButton_UI mustBeCompleted;

    /// <summary>
    /// Both hold level numbers, default to -1 and are written only for non-challenge levels. They
    /// differ only while an unlock has started but OnUnlockFinished has not yet run.
    /// </summary>
    private static ELRENOR.PlayerData.ProfileInt startedUnlock = new ELRENOR.PlayerData.ProfileInt("WMB_startedUnlock", -1);
    private static ELRENOR.PlayerData.ProfileInt finishedUnlock = new ELRENOR.PlayerData.ProfileInt("WMB_finishedUnlock", -1);


    [SerializeField] private GameObject lockedButton;
    [SerializeField] private GameObject unlockedButton;
    [SerializeField] private Animator unlockAnimator;

    [SerializeField] [Tooltip("Delay before playing any animation")] private float animationDelay = 1;
    [SerializeField] [Tooltip("Delay before unlocking next levels")] private float nextLevelsUnlockDelay = 1;

    [SerializeField] [Tooltip("Delay after each star unlock")] private float starUnlockDelay;

    [SerializeField] private GameObject[] stars;

    [SerializeField] private GameObject mouseFound;
    [SerializeField] private GameObject diamondFound;
    [SerializeField] private GameObject smallParticleVFX;

    [SerializeField] private GameObject gameLockedPrefab;
    [SerializeField] private GameObject glow;

    [Space] [SerializeField] private UnlockPopup unlockPopupPrefab;

    [SerializeField] [ELRENOR.LocalizedText] [ELRENOR.ConditionalHideFunction("ShouldShowUnlockPopup", true)] private string unlockedTitle;

    [SerializeField] [TextArea] [ELRENOR.LocalizedText] [ELRENOR.ConditionalHideFunction("ShouldShowUnlockPopup", true)]
    private string unlockedMessage;

    [SerializeField] [TextArea] [ELRENOR.LocalizedText] [ELRENOR.ConditionalHideFunction("ShouldShowUnlockPopup", true)]
    private string unlockedSecondMessage;

    [SerializeField] [ELRENOR.ConditionalHideFunction("ShouldShowUnlockPopup", true)] private bool unlockedShowUnlocked = true;
    [SerializeField] [ELRENOR.ConditionalHideFunction("ShouldShowUnlockPopup", true)] private Sprite unlockedSprite;
    [SerializeField] [Tooltip("Delay before opening unlocked play menu")] private float openPlayMenuDelay = 2;

    [Space] public TextMeshProUGUI levelNumber;
    [SerializeField] private Material levelNumberUnlockedMaterial;
    [SerializeField] private Material levelNumberLockedMaterial;

    [SerializeField] private WhenUnlocked whenUnlocked;

    /// <summary>
    /// While this holds a live object, unlock waits and CustomYield timers are held back, and any
    /// open level popup destroys itself. Unity's object bool check also treats a destroyed object
    /// as unset.
    /// </summary>
    public static Object preventPopups;


    private GameObject myLock;
    private bool unlockProblemDetected;

    private int currentStars = 0;
    private ScoreSystem.LevelResult levelResult;

    /// <summary>
    /// Every purchase gate in this class goes through this store check.
    /// </summary>
    private bool LevelPurchased()
    {
        return IAPManager.IsLevelFree(balancing);
    }
    
    public bool ShouldShowUnlockPopup()
    {
        // Unity's implicit object-to-bool check decides whether the popup text and sprite fields
        // are shown in the inspector.
        return unlockPopupPrefab;
    }


    /// <summary>
    /// The parent's sibling index serves as the world map page that holds this button.
    /// </summary>
    public int Page => transform.parent.GetSiblingIndex();

    private void Awake()
    {
        if (mustBeCompleted)
        {
            // Only buttons with a prerequisite listen for first results. Passing this as owner
            // lets OnDestroy remove the listener.
            ELRENOR.GameEventSystem.Events.firstResultPlayed.AddListener(OnFirstResultPlayed, this);
        }
    }

    private void OnDestroy()
    {
        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void OnDisable()
    {
        // OnEnable instantiates a new lock each time, so the lock is destroyed here to keep copies
        // from piling up.
        if (myLock)
        {
            Destroy(myLock);
            myLock = null;
        }
    }

    private void OnEnable()
    {
        // Example: started 4 and finished 3 gives true. Init then sends unlockedPlayed for the
        // next level if its number is at most 4, and raises finishedUnlock to the larger value.
        unlockProblemDetected = !startedUnlock.Value.Equals(finishedUnlock.Value);
        
        // Returns the map to the page of the last level the player opened.
        if (WorldMap_UI.lastSelectedlevel == balancing)
        {
            ELRENOR.Singleton<WorldMap_UI>.Instance.GotoPage(Page);
        }
        if (LevelPurchased())
        {
            return;
        }

        // An unpurchased level gets a lock overlay placed last among the button's children and
        // tied to this level. Without a lock prefab, the whole button is hidden.
        if (gameLockedPrefab)
        {
            myLock = Instantiate(gameLockedPrefab, transform);
            myLock.transform.SetAsLastSibling();
            myLock.transform.Reset();
            myLock.gameObject.SetActive(true);
            myLock.GetComponent<BuyGameButton>().balancing = balancing;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void OnFirstResultPlayed(WorldMapDayButton_UI button)
    {
        // The event carries the button that just earned its first stars. Only a match on the
        // prerequisite's level starts this button's unlock.
        if (button.balancing != mustBeCompleted.balancing)
        {
            return;
        }

        StartCoroutine(Unlock());
    }


    public override IEnumerator Init()
    {
        yield return base.Init();

        bool isNext = false;
        // A level with a saved result shows and animates its progress. A level without one is
        // either locked behind mustBeCompleted or marked as the next level to play.
        if (ScoreSystem.HasLevelResult(balancing))
        {
            bool needsSaving = false;


            // The result may already be cached by CompletedAndPlayedResult, which runs when a
            // later level's button checks this one.
            levelResult = levelResult ?? ScoreSystem.GetLevelResult(balancing);

            SetForUnlockedLevel(levelResult.starsPreviouslyReached);
            mouseFound.SetActive(levelResult.mouseDisplayedOnMap);
            if (!balancing.isChallenge)
            {
                diamondFound.SetActive(levelResult.objectiveDisplayedOnMap);
            }


            bool unlockNext = false;
            yield return new WaitForSeconds(animationDelay);

            // starsPreviouslyReached is what the map has already shown. Example: previously 0 and
            // reached 2 animates stars 0 and 1, and sets unlockNext because this is the first
            // completion.
            if (levelResult.starsPreviouslyReached != levelResult.starsReached)
            {
                unlockNext = levelResult.starsPreviouslyReached == 0;
                yield return UnlockStars(levelResult.starsReached);
                levelResult.starsPreviouslyReached = levelResult.starsReached;
                needsSaving = true;
            }

            // Challenge levels skip the mouse badge entirely.
            if (levelResult.mouseFound != levelResult.mouseDisplayedOnMap && !balancing.isChallenge)
            {
                yield return PlayMouseUnlockAnimation();
                levelResult.mouseDisplayedOnMap = true;
                if (levelResult.mouseFound)
                {
                    ELRENOR.GameEventSystem.Events.mouseFoundOnLevel.Invoke(balancing);
                }
                needsSaving = true;
            }

            if (levelResult.objectiveCompleted != levelResult.objectiveDisplayedOnMap)
            {
                yield return PlayDiamondUnlockAnimation();
                levelResult.objectiveDisplayedOnMap = true;
                needsSaving = true;
            }

            // Raised after all animations, and only for a first completion that earned stars; this
            // starts the dependent button's Unlock.
            if (unlockNext && levelResult.starsReached > 0)
            {
                ELRENOR.GameEventSystem.Events.firstResultPlayed.Invoke(this);
            }

            // Saving happens only when a display flag changed, so revisiting the map replays
            // nothing.
            if (needsSaving)
            {
                ScoreSystem.SaveLevelResult(balancing, levelResult);
            }
        }
        else
        {
            if (mouseFound)
            {
                mouseFound.SetActive(false);
            }

            if (diamondFound)
            {
                diamondFound.SetActive(false);
            }


            if (mustBeCompleted)
            {
                // The prerequisite counts as done only once its saved result has stars already
                // shown on the map.
                if (!mustBeCompleted.CompletedAndPlayedResult())
                {
                    SetForLockedLevel();
                }
                else
                {
                    isNext = true;
                }
            }
            else if (balancing.levelNumber == 1)
            {
                isNext = true;
            }
        }

        // The next level on the main path glows; challenge levels never do.
        if (isNext && !balancing.isChallenge)
        {
            if (unlockProblemDetected && balancing.levelNumber <= startedUnlock)
            {
                ELRENOR.GameEventSystem.Events.unlockedPlayed.Invoke(this);
                finishedUnlock.Value = Mathf.Max(balancing.levelNumber, finishedUnlock.Value);
            }

            glow.SetActive(true);
        }
    }

    private bool CompletedAndPlayedResult()
    {
        if (!ScoreSystem.HasLevelResult(balancing))
        {
            return false;
        }

        levelResult = levelResult ?? ScoreSystem.GetLevelResult(balancing);

        return levelResult.starsPreviouslyReached > 0;
    }

    IEnumerator AutoOpen()
    {
        if (LevelPurchased())
        {
            // CustomYield pauses this delay while popups are blocked.
            yield return new CustomYield(openPlayMenuDelay);
            OnButtonClicked();
        }
    }

    /// <summary>
    /// The inspector setting chooses whether to raise unlockedPlayed, auto-open the level popup, do
    /// both or do neither. Afterwards the level is recorded as finished, which makes the two unlock
    /// records equal again.
    /// </summary>
    public void OnUnlockFinished()
    {
        switch (whenUnlocked)
        {
            case WhenUnlocked.OpenPlayPopup:
                StartCoroutine(AutoOpen());
                break;
            case WhenUnlocked.SendUnlockEvent:
                ELRENOR.GameEventSystem.Events.unlockedPlayed.Invoke(this);
                break;
            case WhenUnlocked.SendUnlockAndOpenPlay:
                ELRENOR.GameEventSystem.Events.unlockedPlayed.Invoke(this);
                StartCoroutine(AutoOpen());
                break;
            case WhenUnlocked.DoNothing:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        if (!balancing.isChallenge)
        {
            finishedUnlock.Value = balancing.levelNumber;
        }
        if (glow)
        {
            glow.SetActive(true);
        }
    }

    IEnumerator Unlock()
    {
        if (!balancing.isChallenge)
        {
            // The start is recorded before any waiting, so leaving mid-sequence leaves the started
            // and finished records unequal.
            startedUnlock.Value = balancing.levelNumber;
        }
        yield return new CustomYield(nextLevelsUnlockDelay);
        // CustomYield has already waited, but preventPopups can be set again after it ends, so
        // this polls every frame until it clears.
        while (preventPopups)
        {
            yield return null;
        }
        if (unlockPopupPrefab)
        {
            // PLayUnlockAnimation is passed to the popup's Init; without a popup prefab it runs at
            // once.
            PopupManager.PopWindow(unlockPopupPrefab).Init(unlockedTitle, unlockedMessage, unlockedSecondMessage, unlockedShowUnlocked, unlockedSprite, PLayUnlockAnimation);
        }
        else
        {
            PLayUnlockAnimation();
        }
    }

    /// <summary>
    /// A wait that restarts its full duration on every frame preventPopups is set. Example: a 2 s
    /// wait blocked from 1 s to 5 s ends at about 7 s.
    /// </summary>
    public class CustomYield : CustomYieldInstruction
    {
        private float waitTime;
        private float endTime;
        
        public CustomYield(float time)
        {
            waitTime = time;
            endTime = time + Time.time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (preventPopups)
                {
                    endTime = Time.time + waitTime;
                    return true;
                }
                return Time.time < endTime;
            }
        }
    }
    
    public enum WhenUnlocked
    {
        OpenPlayPopup,
        DoNothing,
        SendUnlockEvent,
        SendUnlockAndOpenPlay
    }
    
    /// <summary>
    /// Marks the level completed with the given stars. Both star counts are set equal, so Init
    /// animates nothing. Level 1 also gets its objective marked complete. firstResultPlayed is
    /// raised only on request, which unlocks dependent levels.
    /// </summary>
    private void CheatWinLevel(bool sendAnimEvent, int stars = 1)
    {
        preventPopups = null;
        if (glow)
        {
            glow.SetActive(false);
        }

        ScoreSystem.LevelResult levelResult = this.levelResult ?? new ScoreSystem.LevelResult();
        if (levelResult.starsPreviouslyReached == 0)
        {
            // Fires only when no stars were shown before, matching a real first completion.
            ELRENOR.GameEventSystem.Events.levelCompletedForTheFirstTime.Invoke(balancing);
        }

        levelResult.starsPreviouslyReached = levelResult.starsReached = stars;

        if (balancing.levelNumber == 1)
        {
            levelResult.objectiveCompleted = true;
        }

        ScoreSystem.SaveLevelResult(balancing, levelResult);

        SetForUnlockedLevel(stars);
        
        ScoreSystem.RecalculateTotalStars();
        
        if (sendAnimEvent)
        {
            ELRENOR.GameEventSystem.Events.firstResultPlayed.Invoke(this);
        }
    }
    
    /// <summary>
    /// Plays the star, diamond and mouse animations from a one-star state without touching saved
    /// data.
    /// </summary>
    IEnumerator TestAddStars()
    {
        SetForUnlockedLevel(1);
        mouseFound.SetActive(false);
        diamondFound.SetActive(false);
        yield return new WaitForSeconds(2);

        yield return UnlockStars(3);

        yield return PlayDiamondUnlockAnimation();

        yield return PlayMouseUnlockAnimation();
    }

    public void SetBalancing(LevelBalancing p_balancing)
    {
        balancing = p_balancing;
    }

    public LevelBalancing GetBalancing()
    {
        return balancing;
    }

    public void OnButtonClicked()
    {
        // Clicks are ignored while any level popup exists, so popups cannot stack. Unpurchased
        // levels open the paywall instead.
        if (FindObjectOfType<WorldMapLevelPopup>())
        {
            return;
        }
        if (LevelPurchased())
        {
            WorldMapLevelPopup popup;
            if (balancing.isChallenge)
            {
                popup = (WorldMapLevelPopup) PopupManager.PopWindow(PopupManager.popupList.worldMapChallengePopup);
            }
            else
            {
                popup = PopupManager.PopWindow(PopupManager.popupList.worldMapLevelPopup);
            }

            popup.InitWithBalancing(balancing, levelResult);
            // Remembered so OnEnable can return the map to this page.
            WorldMap_UI.lastSelectedlevel = balancing;
        }
        else
        {
            IAPManager.ShowPaywall((b) => { });
        }
    }

    private void SetForLockedLevel()
    {
        lockedButton.SetActive(true);
        unlockedButton.SetActive(false);
        ChangeTextColor();
    }

    /// <summary>
    /// Turns on the first p_currentStars star objects, capped at the array length. Stars beyond
    /// that count are left as they are rather than turned off.
    /// </summary>
    private void SetForUnlockedLevel(int p_currentStars = 0)
    {
        lockedButton.SetActive(false);
        unlockedButton.SetActive(true);
        currentStars = p_currentStars;
        ChangeTextColor();
        for (int i = 0; i < currentStars; i++)
        {
            if (i < stars.Length)
            {
                stars[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Animates each star from currentStars up to newStars with parented particles, an index-based
    /// sound and a starUnlockDelay pause. Stars are indexed directly, so newStars must not exceed
    /// stars.Length.
    /// </summary>
    IEnumerator UnlockStars(int newStars)
    {
        for (int i = currentStars; i < newStars; i++)
        {
            stars[i].SetActive(true);
            var vfx = Instantiate(smallParticleVFX);
            vfx.transform.SetParent(stars[i].gameObject.transform);
            vfx.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            vfx.transform.localScale = Vector3.one;

            ELRENOR.SFXSingletonPlayer.StaticPlay(GetStarUnlockSFX(i), ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.worldMapAMG);

            yield return new WaitForSeconds(starUnlockDelay);
        }
        yield return null;
    }

    /// <summary>
    /// Indexes 0 and 1 have their own sounds; every higher index uses the third.
    /// </summary>
    private ELRENOR.SFX GetStarUnlockSFX(int starIndex)
    {
        if (starIndex == 0)
        {
            return ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.mapFirstStarSFX;
        }

        if (starIndex == 1)
        {
            return ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.mapSecondStarSFX;
        }

        return ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.mapThirdSFX;
    }

    /// <summary>
    /// Scrolls the map to this button's page and enables the unlock animator in the completion
    /// callback. An unpurchased level plays nothing.
    /// </summary>
    private void PLayUnlockAnimation()
    {
        if (LevelPurchased())
        {
            StartCoroutine(ELRENOR.Singleton<WorldMap_UI>.Instance.GotoPage(Page, () => { unlockAnimator.enabled = true; } ));
        }
    }

    IEnumerator PlayDiamondUnlockAnimation()
    {
        diamondFound.SetActive(true);
        diamondFound.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(starUnlockDelay);
    }

    IEnumerator PlayMouseUnlockAnimation()
    {
        mouseFound.SetActive(true);
        mouseFound.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(starUnlockDelay);
    }

    /// <summary>
    /// The material reflects whether any result is saved, not whether the button is locked.
    /// </summary>
    public void ChangeTextColor()
    {
        if (ScoreSystem.HasLevelResult(balancing))
        {
            levelNumber.fontMaterial = levelNumberUnlockedMaterial;
        }
        else
        {
            levelNumber.fontMaterial = levelNumberLockedMaterial;
        }
    }

    
    [ELRENOR.CheatFunction(ELRENOR.CheatCategory.Data, true)]
    private static void WinAllLevels()
    {
        foreach (var button in FindObjectsOfType<WorldMapDayButton_UI>())
        {
            button.CheatWinLevel(false);
        }
    }

    [ELRENOR.CheatFunction(ELRENOR.CheatCategory.Data, true)]
    private static void WinLevel(LevelBalancing level)
    {
        var button = GetButtonForLevel(level);
        if (button)
        {
            button.CheatWinLevel(true);
        }
    }


    private static WorldMapDayButton_UI GetButtonForLevel(LevelBalancing level)
    {
        return FindObjectsOfType<WorldMapDayButton_UI>().FirstOrDefault(b => b.balancing == level);
    }

    [ELRENOR.CheatFunction(ELRENOR.CheatCategory.Data, true)]
    private static void UnlockLevel(LevelBalancing level)
    {
        var button = GetButtonForLevel(level);
        if (button)
        {
            button.CheatUnlock();
        }
    }

    private void CheatUnlock()
    {
        preventPopups = null;
        // Unlock reads the delay before its first yield, and StartCoroutine runs that part
        // synchronously. Restoring the field right after therefore still leaves a zero wait.
        float currentDelay = nextLevelsUnlockDelay;
        nextLevelsUnlockDelay = 0;
        StartCoroutine(Unlock());
        nextLevelsUnlockDelay = currentDelay;
    }
}
