using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Achievements
{
    /// <summary>
    /// The achievements service. On first use it loads the directory, picks the social platform
    /// (Steam when it runs and is not disabled in the config, otherwise progress kept in the player
    /// profile), loads the saved progress, and registers every definition to the game events.
    /// Progress goes to the platform; a completion raises onAchievement.
    /// </summary>
    public class AchievementsTracker
    {
        private const string DirectoryPath = "Parameters/AchievementsDirectory";

        private static AchievementsTracker instance;

        private readonly AchievementsDirectory directory;
        private readonly ISocialPlatform platform;

        public ISocialPlatform Platform => platform;

        /// <summary>
        /// Never null: with no directory or no definitions this is an empty array, so the loops
        /// below do nothing.
        /// </summary>
        private AchievementDefinition[] Definitions => directory && directory.achievementsDefinitions != null ? directory.achievementsDefinitions : new AchievementDefinition[0];

        public static AchievementsTracker GetInstance()
        {
            return instance ?? (instance = new AchievementsTracker());
        }

        private AchievementsTracker()
        {
            directory = LoadDirectory();
            if (!directory)
            {
                Log("No AchievementsDirectory found, achievements are not tracked");
                // Returning here leaves platform null, which ReportProgress and ShowAchievementsUI
                // check for.
                return;
            }

            platform = CreatePlatform(directory);
            Log("Social platform: " + platform.GetType().Name);
            platform.Authenticate(platform.localUser, success => Log("Authenticated: " + success));
            LoadProgress();

            foreach (AchievementDefinition definition in Definitions)
            {
                if (!definition)
                {
                    continue;
                }
                // Registering inside the definition's context ties the listeners it adds to that
                // definition.
                using (GameEventSystem.Context(definition))
                {
                    definition.Register(GameEventSystem.Events);
                }
            }

            // Each profile keeps its own progress, so selecting one reloads it.
            GameEventSystem.Events.onProfileSelected.AddListener(OnProfileSelected, this);
        }

        private static AchievementsDirectory LoadDirectory()
        {
            AchievementsDirectory found = Resources.Load<AchievementsDirectory>(DirectoryPath);
            if (!found)
            {
                // Fallback when nothing is at DirectoryPath: the first directory found anywhere
                // under Resources.
                AchievementsDirectory[] all = Resources.LoadAll<AchievementsDirectory>("");
                found = all.Length > 0 ? all[0] : null;
            }
            return found;
        }

        private static ISocialPlatform CreatePlatform(AchievementsDirectory achievements)
        {
            // Steam is allowed when there is no config or the config does not disable it.
            bool steamAllowed = !(Config.Instance && Config.Instance.isDisableSteam);
            if (steamAllowed && SteamManager.Initialized)
            {
                // If the Steam platform cannot be built, progress is kept in the player profile
                // instead.
                try
                {
                    return new SteamSocial(achievements);
                }
                catch (Exception e)
                {
                    Log("Steam achievements unavailable: " + e.Message);
                }
            }
            return new PersistentLocalSocial(achievements);
        }

        private void LoadProgress()
        {
            // Resetting first makes definitions the platform does not report start at zero,
            // instead of keeping values from the previous profile.
            foreach (AchievementDefinition definition in Definitions)
            {
                if (definition) definition.ResetProgress();
            }
            platform.LoadAchievements(achievements =>
            {
                foreach (IAchievement achievement in achievements)
                {
                    // Achievements match definitions by asset name; ids without a definition are
                    // ignored.
                    AchievementDefinition definition = Array.Find(Definitions, d => d && d.name == achievement.id);
                    if (definition)
                    {
                        definition.SetCompletion(achievement.percentCompleted);
                    }
                }
            });
        }

        private void OnProfileSelected(int profileIndex)
        {
            Log("Profile " + profileIndex + " selected, reloading achievements");
            LoadProgress();
        }

        internal void ReportProgress(AchievementDefinition definition, bool wasCompleted)
        {
            // True only on the step from not completed to completed, so the flag and onAchievement
            // fire once.
            bool justCompleted = !wasCompleted && definition.Completed;
            // Definitions that use a non-specific event reach the platform only on completion; the
            // others report every step.
            if (platform != null && (justCompleted || !definition.UsesNonSpecificEvent()))
            {
                platform.ReportProgress(definition.name, definition.Completion, success =>
                {
                    if (!success) Log("Progress report failed for " + definition.name);
                });
            }
            Log("Progress " + definition);

            if (justCompleted)
            {
                PlayerData.SaveInt("NewAchievement", 1);
                Log("Achievement completed: " + definition.name);
                GameEventSystem.Events.onAchievement.Invoke(definition);
            }
        }

        public AchievementDefinition GetAchievementByPosition(int position)
        {
            AchievementDefinition[] definitions = Definitions;
            return position >= 0 && position < definitions.Length ? definitions[position] : null;
        }

        // A page is unseen when its achievement is completed and the page was not shown since.
        public bool IsAchievementPageUnseen(int pageIndex)
        {
            AchievementDefinition definition = GetAchievementByPosition(pageIndex);
            // The seen flag is keyed by page index, so reordering the definitions moves flags to
            // other achievements.
            return definition && definition.Completed && PlayerData.LoadInt("HasSeenAchievementPage_" + pageIndex, 0) != 1;
        }

        public int GetFirstUnseenAchievement()
        {
            for (int i = 0; i < Definitions.Length; i++)
            {
                if (IsAchievementPageUnseen(i))
                {
                    return i;
                }
            }
            // 0 both when page 0 is unseen and when nothing is; IsThereAnyAchievementNotSeen tells
            // these apart.
            return 0;
        }

        public bool IsThereAnyAchievementNotSeen()
        {
            for (int i = 0; i < Definitions.Length; i++)
            {
                if (IsAchievementPageUnseen(i))
                {
                    return true;
                }
            }
            return false;
        }

        // Only a real platform has its own achievements screen; the local one has none.
        public static void ShowAchievementsUI()
        {
            // GetInstance builds the tracker on first use.
            ISocialPlatform current = GetInstance().platform;
            if (current == null || current is PersistentLocalSocial)
            {
                Log("No platform achievements screen");
                return;
            }
            current.ShowAchievementsUI();
        }

        public static void Log(string message)
        {
            Debug.Log("#Achievements# " + message);
        }
    }
}
