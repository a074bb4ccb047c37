/*
 * Persists across scene loads and coordinates start-up: one frame after start it makes sure a
 * player profile exists, loads the first location, keeps the screen awake and creates the
 * achievement tracker. Level and location starts are deferred: StartLevel or StartLocation records
 * the target and requests the loading screen, and the loadingScreenOpened handler launches the
 * coroutine. PauseAllowed is true from start of shift until end of shift, a loading request or a
 * mini game. It decides whether the pause menu opens when the application goes to the background.
 */
using UnityEngine;
using ELRENOR;
using System.Collections;
using Achievements;

public class GameStart : AutoSingleton<GameStart> {
    Location locationToStart;
    Location startedLocation;
    int startLevelIndex;

    public bool PauseAllowed { get; private set; }

    bool _wasPauseAllowedBeforeMiniGame;

    protected override void Awake() {
        base.Awake();
        DontDestroyOnLoad(gameObject);
        CheatManager.Instance.Show = false;


        using (GameEventSystem.Context(this)) {
            EventHolder events = GameEventSystem.Events;
            events.loadingScreenOpened.AddListener(OnLoadingScreenOpened);
            events.startOfShift.AddListener(OnStartOfShift);
            events.endOfShift.AddListener(OnEndOfShift);
            events.requestOpenLoadingScreen.AddListener(OnLoading);
            events.aboutToOpenMinigame.AddListener(OnMiniGameOpened);
            events.miniGameClosed.AddListener(OnMiniGameClosed);
        }

        PauseAllowed = false;
    }

    void OnEndOfShift() {
        PauseAllowed = false;
    }

    void OnLoading() {
        PauseAllowed = false;
    }

    void OnStartOfShift(LevelComposition levelComp) {
        PauseAllowed = true;
    }

    void OnMiniGameClosed(MiniGame minigame) {
        // Restores the value saved when the mini game opened, so a mini game opened while pause
        // was blocked leaves it blocked.
        PauseAllowed = _wasPauseAllowedBeforeMiniGame;
    }

    void OnMiniGameOpened(MiniGame minigame) {
        _wasPauseAllowedBeforeMiniGame = PauseAllowed;
        PauseAllowed = false;

        if (PauseMenu.IsOpen)
        {
            PauseMenu.OnPauseClicked();
        }
    }

    void OnApplicationPause(bool pauseStatus) {
        // Reacts only when the app is going to the background, pause is allowed and the game is
        // not already paused, so the menu is not opened twice.
        if (pauseStatus && PauseAllowed && !PauseManager.IsPaused) {
            PauseMenu.OnPauseClicked();
        }
    }

    IEnumerator Start() {
        yield return null;
        Debug.Log("GameStart Start");
        if (PlayerData.ProfilesCount == 0) {
            PlayerData.CreateProfile(0, "Ivy");
        }

        ScriptableObjectSingleton<LevelsManifest>.Instance.LoadFirstLocation();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        CreateAchievementTrackingSystem();
    }

    private static void CreateAchievementTrackingSystem() {
        AchievementsTracker.GetInstance();
    }

    public void OnGameIntroSkippedOrFinished() {
        GameEventSystem.Events.requestOpenLoadingScreen.Invoke();
        // Unblocks the pointer and loads the world map straight away instead of waiting for
        // loadingScreenOpened.
        OnLoadingScreenOpenedForSkip();
    }

    void OnLoadingScreenOpenedForSkip() {
        Singleton<PointerManager>.Instance.SetBlockTo((int)TakeOffPointerManager.eTakeOffBlockedBy.Cinematic, false);
        LevelsManifest.LoadWorldMap();
    }

    void OnLoadingScreenOpened() {
        Debug.Log("GameStart OnLoadingScreenOpened; LocationToStart: " + locationToStart + "; startLevelIndex: " + startLevelIndex);
        if (locationToStart == null) {
            return;
        }

        // A negative index, as StartLocation stores with -1, starts the whole location instead of
        // one level.
        StartCoroutine(startLevelIndex >= 0 ? locationToStart.StartLevel(startLevelIndex) : locationToStart.StartLocation());

        startedLocation = locationToStart;

        // Clearing the target makes later loading-screen openings return early, so the same
        // location is not started twice.
        locationToStart = null;
    }

    public void StartLevel(Location location, int levelIndex) {
        locationToStart = location;
        startedLocation = null;
        startLevelIndex = levelIndex;
        
        GameEventSystem.Events.requestOpenLoadingScreen.Invoke();
    }

    public void StartLocation(Location location) {
        Debug.Log("GameStart Load Location: " + location);
        locationToStart = location;
        startedLocation = null;
        startLevelIndex = -1;
        GameEventSystem.Events.requestOpenLoadingScreen.Invoke();
    }

    public Location GetStartedLocation()
    {
        return startedLocation;
    }
}
