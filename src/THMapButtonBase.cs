/*
 * Base for map buttons that keep an "unlocked" flag in player data under "UnlockedLevel_" plus a
 * string each subclass supplies. A button is interactable when the cheat flag is set, it has no
 * predecessor, or its _unlocksAfter predecessor is completed. Start either shows the button as
 * already unlocked or handles a first-time unlock: gates save the flag directly, ordinary buttons
 * raise newLevelUnlocked so their animator plays "Unlock", and the first button on a page goes to
 * WorldMapScreen.PageDone. The static cheat functions unlock buttons and write made-up level
 * results.
 */
using System.Linq;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;

public abstract class THMapButtonBase : MonoBehaviour {
    private const string UnlockedLevelPrefix = "UnlockedLevel_";

    [CheatFunction(CheatCategory.Data, true)]
    private static void UnlockAllLevels() {
        // This static flag makes IsInteractable true for every button for the rest of the session.
        _cheatUnlocked = true;
        var buttons = FindObjectsOfType<THMapButtonBase>();
        foreach (var button in buttons) {
            button.Unlock();		
        }
    }

    [CheatFunction(CheatCategory.Data, true)]
    private static void UnlockAllLevelsWith3Stars() {
        _cheatUnlocked = true;
        var buttons = FindObjectsOfType<THMapButtonBase>();
        foreach (var button in buttons) {
            button.Unlock();		
        }

        //show all levels opened
        var allLevels = ScriptableObjectSingleton<LevelsManifest>.Instance.GetLocations().
            SelectMany(l => l.levels.Select(x => x.balancing));

        foreach (var l in allLevels) {
            // A missing result is replaced by a new LevelResult. Past levels get a huge score and
            // 3 stars. Other levels get every artifact piece and optional, and nextFindIndex is
            // set past the last relative score. Intro levels are saved unchanged.
            var result = ScoreSystem.GetLevelResult(l) ?? new ScoreSystem.LevelResult();
            if (!l.isGameIntro) {
                if (l.IsPastLevel()) {
                    result.bestScore = 9999999;
                    result.starsReached = 3;
                } else {
                    result.artifactPiecesFound = l.Artifact.ArtifactPieceAmount;
                    result.optionalObjectsFound = l.digFindConfig.OptionalsToFind;
                    result.nextFindIndex = l.digFindConfig.DigFindRelativeScores.Count;
                }
            }
            ScoreSystem.SaveLevelResult(l, result);
        }
    }

    [CheatFunction(CheatCategory.Data, true)]
    private static void UnlockCh1With3Stars() {
        UnlockChapter("WorldMapPage1", 16, 3);
    }

    [CheatFunction(CheatCategory.Data, true)]
    private static void UnlockCh1With1Stars() {
        UnlockChapter("WorldMapPage1", 16, 1);
    }

    /// <summary>
    /// Unlocks only the buttons under the named GameObject. It writes results for levels in every
    /// location with levelNumber up to the limit; with 16, level 17 is left untouched. It does not
    /// set _cheatUnlocked, and non-past levels get only their artifact pieces.
    /// </summary>
    private static void UnlockChapter(string worlmapPageGameobjectName, int lastLEvelNumber, int starsReached) {
        //show all levels opened
        var buttons = GameObject.Find(worlmapPageGameobjectName).GetComponentsInChildren<THMapButtonBase>();
        foreach (var button in buttons) {
            button.Unlock();		
        }
        
        var chapOneLevels = ScriptableObjectSingleton<LevelsManifest>.Instance.GetLocations().
            SelectMany(l => l.levels.Select(x => x.balancing));

        foreach (var l in chapOneLevels.Where(level => level.levelNumber <= lastLEvelNumber)) {
            var result = ScoreSystem.GetLevelResult(l) ?? new ScoreSystem.LevelResult();
            if (!l.isGameIntro) {
                if (l.IsPastLevel()) {
                    result.bestScore = 9999999;
                    result.starsReached = starsReached;
                } else {
                    result.artifactPiecesFound = l.Artifact.ArtifactPieceAmount;
                }
            }
            ScoreSystem.SaveLevelResult(l, result);
        }
    }

    public bool IsUnlocked => PlayerData.HasKey(PlayerDataUnlockedKey);
    
    [SerializeField] 
    protected THMapButtonBase _unlocksAfter;
    
    [SerializeField] 
    protected Animator _unlockAnimator;

    [SerializeField] 
    private bool _isFirstOnPage;

    [SerializeField] 
    private bool _skipEvents;

    public abstract bool IsCompleted {get;}
    public virtual bool IsInteractable => _cheatUnlocked || _unlocksAfter == null || _unlocksAfter.IsCompleted;

    protected static bool _cheatUnlocked = false;

    /// <summary>
    /// Example: the gate with index 1 uses "UnlockedLevel_Gate_1".
    /// </summary>
    private string PlayerDataUnlockedKey => UnlockedLevelPrefix + UniqueButtonString;
    protected abstract string UniqueButtonString { get; }

    protected virtual void Start() {
        // A non-interactable button returns before Unlock, so it stays locked.
        if (!IsInteractable) {
            return;
        }
        
        // Taken only when the button has no saved flag yet, events are not skipped, and the
        // predecessor is completed.
        if (_skipEvents == false && !IsUnlocked && _unlocksAfter != null && _unlocksAfter.IsCompleted) {
            //this button can be newly unlocked, we send an event to potentially start an animation and save the unlocked state
            if (this is THWorldMapGateButton gateButton && gateButton.IsCompleted) {
                // A completed gate saves its flag at once and sets WorldMapScreen.GateUnlocked,
                // without the animation event.
                PlayerData.SaveInt(PlayerDataUnlockedKey, 1);
                WorldMapScreen.GateUnlocked = true;
            } else if (!_isFirstOnPage) {
                // The flag is saved later, in OnUnlockPlayed, once thUnlockPlayed names this
                // button.
                GameEventSystem.Events.newLevelUnlocked.Invoke(this);
            } else {
                // After a 0.1 s delay the page is reported done. No flag is saved on this path.
                this.DelayExec(0.1f, () => ELRENOR.Singleton<WorldMapScreen>.Instance.PageDone(this));
            }          
        } else {
            if (_skipEvents) {
                // With _skipEvents the flag is saved here, so the button never goes through the
                // newly-unlocked path.
                PlayerData.SaveInt(PlayerDataUnlockedKey, 1);
            }
            Unlock(); //this button has already been unlocked in the past and should be visible / interactable
        }

    }

    protected virtual void OnEnable() {
        using (GameEventSystem.Context(this)) {
            GameEventSystem.Events.thUnlockPlayed.AddListener(OnUnlockPlayed);
            GameEventSystem.Events.newLevelUnlocked.AddListener(OnNewLevelUnlocked);
        }
    }

    private void OnNewLevelUnlocked(THMapButtonBase button) {
        if (button == this)
            _unlockAnimator.SetTrigger("Unlock");
    }

    private void OnUnlockPlayed(THMapButtonBase button) {
        // Null and other buttons are ignored, so only the named button saves its flag.
        if(button == null)
            return;
        if (button != this)
            return;
        PlayerData.SaveInt(PlayerDataUnlockedKey, 1);
        Unlock();
    }

    public abstract void OnButtonClicked();

    
    /// <summary>
    /// Empty here. Subclasses override it to enable their own visuals.
    /// </summary>
    [RequireBaseCall]
    public virtual void Unlock() {
    }
}
