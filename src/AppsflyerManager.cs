/*
 * Sends analytics events to AppsFlyer in response to game events. Start sets the key and debug
 * mode and keeps the object across scene loads. OnEnable subscribes the handlers under a
 * GameEventSystem context tied to this component, and OnDisable drops them all. Both Start and
 * OnEnable return early when the Config singleton disables SDKs. Each handler builds a
 * string-to-string dictionary of parameters, with booleans and time periods turned into fixed
 * words by ParamToString, and passes it to AppsFlyer.trackRichEvent with an event name.
 */
using UnityEngine;
using System.Collections;
using ELRENOR;
using static ELRENOR.GameEventSystem;
using System.Collections.Generic;
using AppsFlyerSDK;

public class AppsflyerManager : MonoBehaviour
{
    enum eSkippedOrCompleted
    {
        skipped,
        completed,
    }

    /// <summary>
    /// Set when an intro or outro starts. The finish handlers report only while it is set and then
    /// clear it; a skip always reports and clears it.
    /// </summary>
    private bool cinematicPlaying = false;

    private void Start()
    {
        // This check also appears in OnEnable because Unity calls OnEnable before Start, so
        // returning early here alone would not stop the subscriptions.
        if (ELRENOR.PersistentSingleton<Config>.Instance.isDisableSDKs)
        {
            Debug.Log("Appslfyer disable because json disable it");
            return;
        }
        Debug.Log("Starting appsflyer manager");
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setIsDebug(true);

        // Persistence across scenes happens only when SDKs are enabled.
        DontDestroyOnLoad(gameObject);
    }

    IEnumerator TrackAppOpened()
    {
        // Waits three seconds, then sends app_opened with no parameters.
        yield return new WaitForSeconds(3 );
        TrackSimpleEvent("app_opened");
    }

    void OnEnable()
    {
        if (ELRENOR.PersistentSingleton<Config>.Instance.isDisableSDKs)
        {
            Debug.Log("Appslfyer disable because json disable it");
            return;
        }
        Debug.Log("Enabling appsflyer manager");
        // Listeners added inside this context are grouped under this component, which is what lets
        // UnregisterFromAllEvents in OnDisable remove them together.
        using (GameEventSystem.Context(this))
        {
            Events.introStarted.AddListener(OnCinematicStarted);
            Events.outroStarted.AddListener(OnCinematicStarted);
            Events.cinematicSkipped.AddListener(OnStorySkipped);

            Events.introFinished.AddListener(OnIntroFinished);
            Events.outroFinished.AddListener(OnOutroFinished);

            Events.startOfShift.AddListener(OnStartOfShift);
            Events.onResultScreen.AddListener(OnResultScreen);
            Events.upgradeBought.AddListener(OnUpgradeBought);
            Events.onAchievement.AddListener(OnAchievement);
            Events.onAchievementSeen.AddListener(OnAchievementClickedFirstTime);


            Events.howToPlayPressed.AddListener(OnHowToPlay);
            Events.moreGamesPressed.AddListener(OnMoreGames);
            Events.onProfileSelected.AddListener(OnProfileSelected);

            Events.OnPaywallShowed.AddListener(OnPaywallShowed);
            Events.OnInAppPurchaseValidated.AddListener(OnInAppPurchaseValidated);

            Events.languageChanged.AddListener(OnLanguageChanged);
            Events.privacyPolicyAccepted.AddListener(OnPrivacyPolicaAccepted);

            Events.artifactPuzzleComplete.AddListener(OnArtifactCompleted);
            // onAchievementSeen also has OnAchievementClickedFirstTime attached, so one event
            // sends both achievement_read and artifact_read.
            Events.onAchievementSeen.AddListener(OnArtifactSeen);
            Events.gateUnlocked.AddListener(OnGateUnlocked);
        }
    }

    void OnPurchaseStarted(PurchaseData arg0)
    {
        // StrDict reads its arguments as key, value pairs, giving three entries: content id,
        // currency and price.
        var dict = StrDict(
            AFInAppEvents.CONTENT_ID, arg0.ProductID,
            AFInAppEvents.CURRENCY, arg0.Currency,
            "af_price", arg0.Price);
        AppsFlyer.trackRichEvent(AFInAppEvents.INITIATED_CHECKOUT, dict);

    }
    void OnPurchaseSucceeded(PurchaseData arg0)
    {
        var dict = StrDict(
            AFInAppEvents.CONTENT_ID, arg0.ProductID,
            AFInAppEvents.CURRENCY, arg0.Currency,
            "af_price", arg0.Price);
        AppsFlyer.trackRichEvent(AFInAppEvents.PURCHASE, dict);
    }

    void OnGateUnlocked(int gateNumber)
    {
        // Looks up the cost with gateNumber - 1 and uses Item2 of the result; gate 3, for example,
        // queries index 2.
        var dict = StrDict("lock", gateNumber.ToString(),
            "cost", MiveRix.Singleton<MapUnlockManager>.Instance.GetTreasuresCurrentAndNeededForGate(gateNumber-1).Item2.ToString(),
            "currency", "treasures"
            );
        AppsFlyer.trackRichEvent("lock_removed", dict);
    }

    void OnArtifactSeen(Achievements.AchievementDefinition artifact)
    {
        var dict = StrDict("artifact_name", artifact.name
            );
        AppsFlyer.trackRichEvent("artifact_read", dict);
    }

    void OnArtifactCompleted(ArtifactSetup artifact)
    {
        var dict = StrDict("artifact_name", artifact.name
            );
        AppsFlyer.trackRichEvent("artifact_unlocked", dict);
    }

    void OnPrivacyPolicaAccepted()
    {
        var dict = StrDict(
            "answer", "accept"
            );
        AppsFlyer.trackRichEvent("consent_dialog", dict);
    }

    private void OnLanguageChanged(LanguageChangedData arg0)
    {
        var dict = StrDict(
            "new", arg0.New,
            "old", arg0.Old
            );
        AppsFlyer.trackRichEvent("set_language", dict);
    }

    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void TrackSimpleEvent(string eventName)
    {
        // The event is sent with an empty parameter set, so only its name is recorded.
        Dictionary<string, string> dict = new Dictionary<string, string>();
        AppsFlyer.trackRichEvent(eventName, dict);
    }

    void OnCinematicStarted()
    {
        cinematicPlaying = true;
    }

    void OnGameIntroStarted(string from)
    {
        
        Dictionary<string, string> dict = new Dictionary<string, string>();        
        dict.Add("name" , "introduction"  );
        dict.Add("from" , from);
        AppsFlyer.trackRichEvent("cinematic_started", dict);
    }

    void OnGameIntroFinished()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("name", "introduction");
        AppsFlyer.trackRichEvent("cinematic_completed", dict);
    }

    void OnIntroFinished()
    {        
        // A finish with no matching start is ignored, so it is not reported.
        if (!cinematicPlaying) return;
        OnStorySkippedOrCompleted(eSkippedOrCompleted.completed, CineDirectorController.eCinematicToPlay.intro);
        cinematicPlaying = false;
    }

    void OnOutroFinished()
    {
        if (!cinematicPlaying) return;
        OnStorySkippedOrCompleted(eSkippedOrCompleted.completed, CineDirectorController.eCinematicToPlay.outro);
        cinematicPlaying = false;
    }

    void OnStorySkipped()
    {
        // No cinematic is passed, so OnStorySkippedOrCompleted reads the intro or outro from
        // CineDirectorController's cinematicToPlay.
        OnStorySkippedOrCompleted(eSkippedOrCompleted.skipped);
        cinematicPlaying = false;


    }

    void OnStorySkippedOrCompleted(eSkippedOrCompleted skippedOrCompleted, CineDirectorController.eCinematicToPlay introOrOutro = CineDirectorController.eCinematicToPlay.none )
    {
        // Without a LevelScheduler nothing is tracked, although the caller still clears
        // cinematicPlaying.
        if (ELRENOR.Singleton<LevelScheduler>.Instance == null) return;
        LevelBalancing balancing = ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel;
        bool cutscene = balancing.IsCutscene;
        Debug.Log("Appsflyer Manager : tracking story event");

        string posString = "";

        if (introOrOutro == CineDirectorController.eCinematicToPlay.none) introOrOutro = CineDirectorController.Instance.cinematicToPlay;

        switch (introOrOutro)
        {
            case CineDirectorController.eCinematicToPlay.intro:
                posString = "before";
                break;
            case CineDirectorController.eCinematicToPlay.outro:
                posString = "after";
                break;
            // Any value other than intro or outro logs a warning and sends nothing.
            default:
                Debug.LogWarning("You are trying to track a Story Skipped event, but it's neither an intro or an outro");
                return;
        }

        Dictionary<string, string> dict = new Dictionary<string, string>();

        dict.Add("episode", balancing.episodeNumber.ToString());
        dict.Add("level", balancing.levelNumber.ToString());
        dict.Add("skipped", ParamToString(skippedOrCompleted == eSkippedOrCompleted.skipped));

        // Cutscene levels send cinematic_finished with level_type; other levels send
        // story_finished with position and story_step.
        if (cutscene)
        {
            
            dict.Add("level_type", ParamToString(balancing.location.timePeriod));
            AppsFlyer.trackRichEvent("cinematic_finished", dict);
        }
        else
        {
            dict.Add("position", posString);
            dict.Add("story_step", CineDirectorController.Instance.StoryStep.ToString());
            AppsFlyer.trackRichEvent("story_finished", dict);
        }
        
    }

    void OnStartOfShift(LevelComposition composition)
    {
        Debug.Log("Appsflyer Manager : tracking level event");

        LevelBalancing balancing = ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel;

        // The previous result is null for a level never played, and already_played then reports 0.
        ScoreSystem.LevelResult previousResult = ScoreSystem.GetLevelResult(balancing);

        Dictionary<string, string> dict = new Dictionary<string, string>();

        dict.Add("episode", balancing.episodeNumber.ToString());
        dict.Add("level", balancing.levelNumber.ToString());
        dict.Add("level_type", ParamToString(balancing.location.timePeriod));
        dict.Add("already_played", ( previousResult != null ? previousResult.playedCount : 0).ToString());
        dict.Add("level_completed", ParamToString(ELRENOR.Singleton<ScoreSystem>.Instance.EverythingFound())  );

        AppsFlyer.trackRichEvent("level_started", dict);
    }


    void OnResultScreen(LevelBalancing currentLevel)
    {
        Debug.Log("Appsflyer Manager : tracking level event");
        ScoreSystem.LevelResult previousResult = ScoreSystem.GetLevelResult(currentLevel);

        //Prepare for parameters of the event        
        Dictionary<string, string> dict = new Dictionary<string, string>();

        int starsReached = ELRENOR.Singleton<ScoreSystem>.Instance.GetStarsReached();

        dict.Add("episode", currentLevel.episodeNumber.ToString());
        // The objective flag is reported only for past levels; any other level reports false,
        // matching has_event.
        dict.Add("event_achieved", currentLevel.IsPastLevel() ? ParamToString(ELRENOR.Singleton<ScoreSystem>.Instance.HasCompletedObjective) : ParamToString(false));
        dict.Add("has_event", ParamToString(currentLevel.IsPastLevel()));
        dict.Add("level", currentLevel.levelNumber.ToString());
        dict.Add("level_type", ParamToString(currentLevel.location.timePeriod));
        dict.Add("mouse_found", ParamToString(ELRENOR.Singleton<ScoreSystem>.Instance.HasFoundMouse));
        dict.Add("score", ELRENOR.Singleton<ScoreSystem>.Instance.GetScore().ToString());
        dict.Add("coins_achieved", ELRENOR.Singleton<ScoreSystem>.Instance.CurrencyFound.ToString());
        dict.Add("stars_achieved", starsReached.ToString());
        dict.Add("artifacts_achieved", ELRENOR.Singleton<ScoreSystem>.Instance.ArtifactPiecesFoundThisPlaythrough.ToString());
        dict.Add("optional_artifacts_achieved", ELRENOR.Singleton<ScoreSystem>.Instance.OptionalsFoundThisPlaythrough.ToString());
        dict.Add("already_played", (previousResult != null ? previousResult.playedCount : 0).ToString());
        dict.Add("level_completed", ParamToString(ELRENOR.Singleton<ScoreSystem>.Instance.EverythingFound()) );
        // Example: a past level with 0 stars reports "false", while a non-past level reports
        // "true" whatever its stars.
        dict.Add("won", ParamToString(starsReached > 0 || !currentLevel.IsPastLevel()) );
        AppsFlyer.trackRichEvent("level_played", dict);
    }

    /// <summary>
    /// Integer division groups levels into episodes of 5 for challenges or 10 otherwise: level 12
    /// gives episode 3 as a challenge and episode 2 otherwise.
    /// </summary>
    int GetEpisodeNumber(int levelNumber, bool isChallenge)
    {
        if (isChallenge)
            return ((levelNumber - 1) / 5 + 1);
        else
            return ((levelNumber - 1) / 10 + 1);
    }

    void OnUpgradeBought(IUpgradable upgrade)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        dict.Add("item_id", upgrade.GetIdentifier());
        AppsFlyer.trackRichEvent("shop_item_bought", dict);
    }

    void OnAchievement(Achievements.AchievementDefinition achievementDefinition)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        dict.Add("achievement_name", achievementDefinition.trackingId);
        AppsFlyer.trackRichEvent("achievement_unlocked", dict);
    }

    void OnAchievementClickedFirstTime(Achievements.AchievementDefinition achievementDefinition)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        dict.Add("achievement_name", achievementDefinition.trackingId);
        AppsFlyer.trackRichEvent("achievement_read", dict);
    }

    void OnProfileSelected(int arg0)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        // The profile index is ignored; the name comes from PlayerData.
        dict.Add("player_name", PlayerData.CurrentProfileName);
        AppsFlyer.trackRichEvent("player_name", dict);
    }

    void OnHowToPlay()
    {
        TrackSimpleEvent("how_to_play");
    }

    void OnMoreGames()
    {
        TrackSimpleEvent("ghos_app_clicked");
    }

    void OnPaywallShowed()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        GameStart gameStart = AutoSingleton<GameStart>.Instance;

        // If GameStart or its location is missing, an error is logged and no event is sent.
        if (!gameStart)
        {
            Debug.LogError("No game start");
            return;
        }

        Location location = gameStart.GetStartedLocation();

        if (!location)
        {
            Debug.LogError("No current location");
            return;
        }

        string mainMenuContext = null;

        // Locations with levels report the current level's name; other locations report map_scene
        // when the world map screen is visible and main_menu otherwise.
        if (location.HasLevels)
            mainMenuContext = ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel.name;
        else
            mainMenuContext = Singleton<WorldMapScreen>.Instance.IsVisible ? "map_scene" : "main_menu";

        dict.Add("from", mainMenuContext);

        Debug.Log("Showed paywall from " + mainMenuContext);

        AppsFlyer.trackRichEvent("paywall_shown", dict);
    }

    void OnInAppPurchaseValidated(obrario.InAppPurchaseEvent inAppEvent)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        dict.Add(AFInAppEvents.CONTENT_ID, inAppEvent.productId);
        // Each validated purchase is recorded as a quantity of one.
        dict.Add(AFInAppEvents.QUANTITY, "1");
        dict.Add(AFInAppEvents.CURRENCY, inAppEvent.currency);
        // The price is formatted with the invariant culture, keeping its fractional part, so 4.99
        // stays "4.99".
        dict.Add(AFInAppEvents.REVENUE, inAppEvent.price.ToString(System.Globalization.CultureInfo.InvariantCulture));
        dict.Add(AFInAppEvents.CONTENT_TYPE, "iap");
        dict.Add(AFInAppEvents.VALIDATED, "true");

        AppsFlyer.trackRichEvent(AFInAppEvents.PURCHASE, dict);
    }

    public static Dictionary<string, string> BaseAdEventDictionary()
    {
        // Position is "after" when a LevelScheduler exists; otherwise the balancing comes from
        // BeforeLevelAdManager and the position is "before".
        string admostPosition = "after";

        LevelBalancing balancing;
        if (Singleton<LevelScheduler>.Instance != null)
            balancing = Singleton<LevelScheduler>.Instance.CurrentLevel;
        else
        {
            balancing = BeforeLevelAdManager.Instance.BalancingForAd;
            admostPosition = "before";
        }

        Dictionary<string, string> baseAdDictionary = new Dictionary<string, string>();
        // A missing balancing is reported as -1 for both episode and level.
        int levelNumber = balancing != null ? balancing.levelNumber : -1;
        baseAdDictionary.Add("episode", (balancing != null ? balancing.episodeNumber : -1).ToString());
        baseAdDictionary.Add("level", levelNumber.ToString() );
        baseAdDictionary.Add("position", admostPosition);
        
        return baseAdDictionary;
    }

    /// <summary>
    /// The four ad handlers share these base parameters and differ only in the event name.
    /// </summary>
    void OnAdStarted()
    {
        
        Dictionary<string, string> dict = BaseAdEventDictionary();
        AppsFlyer.trackRichEvent("video_ad_started", dict);
    }

    void OnAdUnavailable()
    {

        Dictionary<string, string> dict = BaseAdEventDictionary();
        AppsFlyer.trackRichEvent("video_ad_unavailable", dict);
    }

    void OnAdWatched()
    {

        Dictionary<string, string> dict = BaseAdEventDictionary();
        AppsFlyer.trackRichEvent("video_ad_completed", dict);
    }

    void OnAdSkipped()
    {

        Dictionary<string, string> dict = BaseAdEventDictionary();
        AppsFlyer.trackRichEvent("video_ad_closed", dict);
    }

    Dictionary<string, string> StrDict(params string[] keyValues)
    {
        var toReturn = new Dictionary<string, string>();
        // An odd count throws before any entry is added; a repeated key makes Dictionary.Add throw
        // on its second use.
        if (keyValues.Length % 2 == 1) throw new System.ArgumentException("There must be an even number of arguments for StrDict to work!");

        for (int i = 0; i < keyValues.Length; i += 2)
        {
            toReturn.Add(keyValues[i], keyValues[i + 1]);
        }

        return toReturn;
    }

    static string ParamToString(bool param)
    {
        return param ? "true" : "false";
    }

    static string ParamToString(LevelTimePeriod timePeriod)
    {
        // Every time period other than Present is reported as "past".
        return timePeriod == LevelTimePeriod.Present ? "present" : "past";
    }



}
