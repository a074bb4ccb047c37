/*
 * Bridges Unity's social achievement interface to Steamworks stats and achievements. Each
 * definition is paired with an integer Steam stat named "Stat" plus the definition name, and
 * progress is tracked as an occurrence count rather than a percentage. The constructor registers
 * Steam callbacks and creates a persistent SteamUpdater, which shares the stats list and does all
 * Steam writes once per frame; the public methods only change the list and raise its flags.
 * LoadAchievementDescriptions requests stats through the updater, and OnUserStatsReceived rebuilds
 * the list and answers the pending callback. Until stats have arrived the list is empty, so
 * ReportProgress fails and LoadAchievements returns nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using AchievementDescription = UnityEngine.SocialPlatforms.Impl.AchievementDescription;

namespace Achievements
{
    class SteamSocial : ISocialPlatform, IResetable
    {
        /// <summary>
        /// Local mirror of one achievement: its current Steam stat value, whether Steam reports it
        /// unlocked, and whether an unlock is waiting for the updater.
        /// </summary>
        private class AchievementStat
        {
            public AchievementStat(AchievementDefinition achievementDefinition)
            {
                // For example, a definition named "Walk" uses the stat "StatWalk".
                statId = "Stat" + achievementDefinition.name;
                definition = achievementDefinition;
            }

            public readonly string statId;
            public bool unlocked;
            /// <summary>
            /// Set by ReportProgress when the count is reached; cleared once SetAchievement
            /// succeeds or on Reset.
            /// </summary>
            public bool justUnlocked;
            public int currentStatValue;
            public readonly AchievementDefinition definition;
        }
        private readonly AchievementsDirectory achievementsDirectory;
        private ILocalUser _localUser;
        private readonly CGameID gameID;
        /// <summary>
        /// The same list instance is handed to the updater, so clearing or refilling it here
        /// changes what the updater writes.
        /// </summary>
        private readonly List<AchievementStat> stats;
        private readonly SteamUpdater updater;

        private Callback<UserStatsReceived_t> userStatsReceived;
        private Callback<UserStatsStored_t> userStatsStored;
        private Callback<UserAchievementStored_t> userAchievementStored;
        private Callback<GameOverlayActivated_t> m_GameOverlayActivated;
        /// <summary>
        /// At most one pending request; cleared before it is invoked.
        /// </summary>
        private Action<IAchievementDescription[]> achievementDescriptionLoadedCallback;

        /// <summary>
        /// Pause state captured when the overlay opens, so closing it restores that state.
        /// </summary>
        private bool wasPaused = false;

        public SteamSocial(AchievementsDirectory directory)
        {
            // Steam must already be initialised before this platform can be constructed.
            if (!SteamManager.Initialized)
                throw new Exception("SteamManager not initialized");
            achievementsDirectory = directory;
            stats = new List<AchievementStat>(achievementsDirectory.achievementsDefinitions.Length);

            gameID = new CGameID(SteamUtils.GetAppID());
            if ((ulong)gameID == 480)
            {
                throw new Exception("Shit, wrong gameID!");
            }

            // Handlers are kept in fields so they stay referenced; they run when
            // SteamAPI.RunCallbacks is called by the updater.
            userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            userStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            userAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);

            // The updater's GameObject survives scene loads, so stats keep being written across
            // levels.
            updater = new GameObject().AddComponent<SteamUpdater>();
            GameObject.DontDestroyOnLoad(updater.gameObject);
            updater.stats = stats;
        }

        private void OnGameOverlayActivated(GameOverlayActivated_t param)
        {
            // Opening the overlay pauses the game; closing it unpauses only if the game was not
            // already paused when the overlay opened, so an existing pause stays in place.
            if (param.m_bActive != 0)
            {
                wasPaused = PauseManager.IsPaused;
                if (!wasPaused)
                {
                    PauseManager.IsPaused = true;
                }
            } else
            {
                if (!wasPaused)
                {
                    PauseManager.IsPaused = false;
                }
            }
        }

        private void OnAchievementStored(UserAchievementStored_t param)
        {
            // Callbacks for other game IDs are ignored; a max progress of 0 signals an unlock,
            // anything else is a progress notification.
            if ((ulong)gameID != param.m_nGameID)
                return;
            if (param.m_nMaxProgress == 0)
                Debug.Log("Achievement '" + param.m_rgchAchievementName + "' unlocked!");
            else
                Debug.Log("Achievement '" + param.m_rgchAchievementName +
                          "' progress callback, (" + param.m_nCurProgress + "," + param.m_nMaxProgress + ")");
        }

        private void OnUserStatsStored(UserStatsStored_t param)
        {
            if ((ulong)gameID != param.m_nGameID)
                return;
            if (EResult.k_EResultOK == param.m_eResult)
            {
                Debug.Log("StoreStats - success");
            }
            else if (EResult.k_EResultInvalidParam == param.m_eResult)
            {
                // Steam rejected some values, so the local mirror is overwritten with Steam's
                // current stat and unlock state; the out arguments write straight into each entry.
                Debug.Log("StoreStats - some failed to validate");

                foreach (var stat  in stats)
                {
                    if(!SteamUserStats.GetStat(stat.statId, out stat.currentStatValue))
                        Debug.LogWarning("Could not sync " + stat.statId);
                    if(!SteamUserStats.GetAchievement(stat.definition.name, out stat.unlocked))
                        Debug.LogWarning("Could not sync " + stat.definition.name);
                }
            }
            else
            {
                Debug.Log("StoreStats - failed, " + param.m_eResult);
            }
        }

        private void OnUserStatsReceived(UserStatsReceived_t param)
        {
            // Callbacks can still arrive after Steam shuts down, so they are ignored then.
            if (!SteamManager.Initialized)
                return;

            if (param.m_nGameID != (ulong)gameID)
                return;

            // Rebuilt from the directory each time stats arrive; the fresh entries start with
            // justUnlocked false.
            stats.Clear();

            foreach (var definition in achievementsDirectory.achievementsDefinitions)
            {
                AchievementStat stat = new AchievementStat(definition);
                stats.Add(stat);
                
                // Failures are only logged; the entry keeps 0 and false.
                if(!SteamUserStats.GetStat(stat.statId, out stat.currentStatValue))
                    Debug.LogWarning(stat.statId + ": could not get value.");
                if(!SteamUserStats.GetAchievement(definition.name, out stat.unlocked))
                    Debug.LogWarning(definition.name + ": could not get value");
            }

            var descriptions = new IAchievementDescription[achievementsDirectory.achievementsDefinitions.Length];

            for (int i = 0; i < descriptions.Length; i++)
            {
                var achievementsDefinition = achievementsDirectory.achievementsDefinitions[i];
                // Title and both descriptions come from Steam's "name" and "desc" display
                // attributes; hidden is true only when "hidden" is "1", and the image is null when
                // the definition has none.
                descriptions[i] = new AchievementDescription(
                                                             achievementsDefinition.name,
                                                             SteamUserStats.GetAchievementDisplayAttribute(achievementsDefinition.name, "name"),
                                                             achievementsDefinition.image ? achievementsDefinition.image.texture : null,
                                                             SteamUserStats.GetAchievementDisplayAttribute(achievementsDefinition.name, "desc"),
                                                             SteamUserStats.GetAchievementDisplayAttribute(achievementsDefinition.name, "desc"),
                                                             SteamUserStats.GetAchievementDisplayAttribute(achievementsDefinition.name, "hidden") == "1",
                                                             0
                                                            );
            }

            // Without a pending request the stats are refreshed silently; clearing the field
            // before invoking lets the callback start a new request without the pending-request
            // exception.
            if(achievementDescriptionLoadedCallback == null)
                return;
            var cachedCallback = achievementDescriptionLoadedCallback;
            achievementDescriptionLoadedCallback = null;
            cachedCallback(descriptions);
        }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Converts a percentage to occurrences with truncation, e.g. occurenceCount 10 and
        /// progress 37 give 3.7, stored as 3. A value below Steam's current one is ignored but
        /// reported as success; an equal value still schedules a store.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            var stat = stats.Find((s => s.definition.name == achievementID));

            if (stat == null)
            {
                Debug.LogError("Could not find " + achievementID + " on steam platform");
                callback(false);
                return;
            }

            int requestedStat = (int)((stat.definition.occurenceCount * progress) /100d);
            if (requestedStat < stat.currentStatValue)
            {
                Debug.Log("Steam progress is at least as great as "+requestedStat+" not reporting it.");
                callback(true);
                return;
            }

            // The updater rewrites every stat next frame; this is set before any unlock, so an
            // unlock is always followed by a stat store.
            updater.updateStats = true;
            stat.currentStatValue = requestedStat;
            // Unlocks once the count is reached, e.g. 100 percent of 10 gives 10, which is at
            // least 10.
            if (!stat.unlocked && requestedStat >= stat.definition.occurenceCount)
            {
                Debug.Log("Unlocking "+stat.definition.name);
                stat.justUnlocked = true; // Make sure the update is not dropped because it believes it is already up-to-date
                updater.updateAchievements = true;
            }

            callback (true);
        }
        /// <summary>
        /// Asynchronous: the updater requests current stats, and the callback fires from
        /// OnUserStatsReceived on a later frame.
        /// </summary>
        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            if (achievementDescriptionLoadedCallback != null) 
                throw new Exception("A request is already pending");

            updater.requestStat = true;
            achievementDescriptionLoadedCallback = callback;
        }

        /// <summary>
        /// Converts counts back to percentages, e.g. a stat of 3 with occurenceCount 10 gives 30;
        /// the list is empty until stats have been received.
        /// </summary>
        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            var achievements = new IAchievement[stats.Count];
            for (int i = 0; i < achievements.Length; i++)
            {
                var stat = stats[i];
                achievements[i]=new Achievement(stat.definition.name, stat.currentStatValue*100d/stat.definition.occurenceCount, stat.unlocked,false,DateTime.Now);
            }   
            
            callback(achievements);
        }

        public IAchievement CreateAchievement()
        {
            throw new NotImplementedException();
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            throw new NotImplementedException();
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            throw new NotImplementedException();
        }

        public ILeaderboard CreateLeaderboard()
        {
            throw new NotImplementedException();
        }

        public void ShowAchievementsUI()
        {
        }

        public void ShowLeaderboardUI()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reports success immediately; a null callback is skipped.
        /// </summary>
        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            if(callback != null)
                callback(true);
        }


        public void Authenticate(ILocalUser user, Action<bool, string> callback)
        {
            // The string passed along is the local user's Steam persona name.
            Authenticate(user, (success => callback(success, user.userName)));
        }

        public void LoadFriends(ILocalUser user, Action<bool> callback)
        {
            throw new NotImplementedException();
        }

        public void LoadScores(ILeaderboard board, Action<bool> callback)
        {
            throw new NotImplementedException();
        }

        public bool GetLoading(ILeaderboard board)
        {
            throw new NotImplementedException();
        }

        #region Implementation of ISocialPlatform
        /// <summary>
        /// Created on first access and cached.
        /// </summary>
        public ILocalUser localUser => _localUser ?? (_localUser = GetLocaUser());

        private ILocalUser GetLocaUser()
        {
            return new SteamLocalUser(this);
        }

        #endregion

        #region Implementation of IResetable
        public void Reset()
        {
            // Clears stats and achievements on Steam, then zeroes the local mirror so later
            // reports start from zero.
            SteamUserStats.ResetAllStats(true);
            foreach (var stat in stats)
            {
                stat.currentStatValue = 0;
                stat.unlocked = false;
                stat.justUnlocked = false;
            }
        }

        #endregion

        /// <summary>
        /// Local user whose name is the Steam persona name, read once at creation; its calls route
        /// back to the owning platform.
        /// </summary>
        private class SteamLocalUser : ILocalUser
        {
            private readonly ISocialPlatform myPlatform;

            #region Implementation of ILocalUser
            internal SteamLocalUser(ISocialPlatform myPlatform)
            {
                this.myPlatform = myPlatform;
                userName = SteamFriends.GetPersonaName();

            }

            public void Authenticate(Action<bool> callback)
            {
                myPlatform.Authenticate(this, callback);
            }

            public void Authenticate(Action<bool, string> callback)
            {
                myPlatform.Authenticate(this, callback);
            }

            public void LoadFriends(Action<bool> callback)
            {
                myPlatform.LoadFriends(this, callback);
            }

            public IUserProfile[] friends { get; private set; }
            public bool authenticated { get; private set; }
            public bool underage { get; private set; }

            #endregion

            #region Implementation of IUserProfile

            public string userName { get; private set; }
            public string id { get; private set; }
            public bool isFriend { get; private set; }
            public UserState state { get; private set; }
            public Texture2D image { get; private set; }

            #endregion
        }

        /// <summary>
        /// Runs a per-frame loop that performs the Steam requests the platform flags; each flag
        /// stays set until its Steam call succeeds, so failed calls are retried on the next frame.
        /// </summary>
        private class SteamUpdater : MonoBehaviour
        {
            private void Awake()
            {
                StartCoroutine(UpdateSteam());
            }

            public List<AchievementStat> stats { get; set; }

            public bool requestStat { get; set; }

            public bool updateAchievements { get; set; }

            public bool updateStats { get; set; }

            private IEnumerator UpdateSteam()
            {
                while (true)
                {
                    if (requestStat)
                        requestStat = !SteamUserStats.RequestCurrentStats();

                    if (updateAchievements)
                    {
                        bool result = true;
                        // The result is false if any SetAchievement call fails; entries that
                        // succeeded are marked unlocked so only the failures are retried.
                        foreach (var stat in stats)
                        {
                            if (stat.justUnlocked && !stat.unlocked)
                            {
                                Debug.Log("Unlocking achievement " + stat.definition.name);
                                bool set = SteamUserStats.SetAchievement(stat.definition.name);
                                result &= set;
                                if (set)
                                {
                                    stat.unlocked = true;
                                    stat.justUnlocked = false;
                                }
                            }
                        }

                        updateAchievements = !result; // Was not successful, will try again next iteration
                        Debug.Log("Updating achievements result " + updateAchievements);
                    }

                    if (updateStats)
                    {
                        // Every stat is written, not just changed ones, before a single StoreStats
                        // upload.
                        foreach (var stat in stats)
                        {
                            SteamUserStats.SetStat(stat.statId, stat.currentStatValue);
                        }
                        updateStats = !SteamUserStats.StoreStats();
                        Debug.Log("Updating stats result " + updateStats);
                    }
                    // Dispatches Steam callbacks to the handlers registered in the constructor,
                    // once per frame.
                    SteamAPI.RunCallbacks();
                    yield return null;
                }
            }
        }
    }
}
