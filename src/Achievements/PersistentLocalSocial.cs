/*
 * Keeps achievement progress locally instead of on an online service, behind Unity's
 * ISocialPlatform interface. The directory's definitions drive everything:
 * LoadAchievementDescriptions and LoadAchievements each rebuild an in-memory list from them, and
 * LoadAchievements reads each definition's stored percentage through PlayerData. ReportProgress
 * updates or creates the matching in-memory entry and writes the percentage back under the same
 * key, which GetKeyFor builds for every read and write. Reset only zeroes the achievements
 * currently in the list, so it affects nothing until achievements have been loaded or reported.
 * Authentication succeeds at once, and the lazily created local user forwards its calls back to
 * this platform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using ELRENOR;

namespace Achievements
{
    class PersistentLocalSocial : ISocialPlatform, IResetable
    {
        /// <summary>
        /// Source of the definitions; each definition's name serves as the achievement id and as
        /// the base of its storage key.
        /// </summary>
        readonly AchievementsDirectory directory;
        /// <summary>
        /// In-memory achievements filled by LoadAchievements and ReportProgress; Reset walks only
        /// this list.
        /// </summary>
        List<Achievement> achievements;
        List<AchievementDescription> descriptions;

        public PersistentLocalSocial(AchievementsDirectory directory)
        {
            this.directory = directory;
            // The definition count sets only the initial capacity; the lists start empty.
            achievements = new List<Achievement>(directory.achievementsDefinitions.Length);
            descriptions = new List<AchievementDescription>(directory.achievementsDefinitions.Length);
        }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            throw new NotImplementedException();
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            // Linear search by id; an unknown id gets a new entry at 0 so progress can be reported
            // before LoadAchievements has run.
            var achievement = achievements.Find((achievement1 => achievement1.id == achievementID));
            if (achievement == null)
            {
                achievement = new Achievement(achievementID, 0.0);
                achievements.Add(achievement);
            }

            //Update achievement
            if (progress >= 100.0)
            {
                achievement.SetCompleted(true);
            }
            achievement.SetHidden(false);
            achievement.SetLastReportedDate(DateTime.Now);
            achievement.percentCompleted = progress;
            // Stored as a float under the same key LoadAchievements reads, e.g. id "Walk" with
            // 37.5 is saved under "_Walk".
            PlayerData.SaveFloat(GetKeyFor(achievementID), (float)progress);
            // The callback may be null; when present it always receives true.
            callback?.Invoke(true);

        }

        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            // Cleared first so repeated calls do not accumulate duplicate descriptions.
            descriptions.Clear();
            foreach (var achievementsDefinition in directory.achievementsDefinitions)
            {
                Debug.Log(StringExtensions.InColor("Adding definition for"+ achievementsDefinition.name, 0.5f*(Color.red + Color.yellow)));
                // The title argument receives the localisation id rather than resolved text;
                // hidden is always false and points always 0.
                AchievementDescription description = new AchievementDescription(
                                                                                achievementsDefinition.name,
                                                                                achievementsDefinition.titleLocaId,
                                                                                achievementsDefinition.image.texture,
                                                                                achievementsDefinition.achievedDescription,
                                                                                achievementsDefinition.unachievedDescription,
                                                                                false,
                                                                                0
                                                                               );
                descriptions.Add(description);
            }

            // Invoked synchronously with a copy of the list.
            callback(descriptions.ToArray());
        }

        private string GetKeyFor(string id)
        {
            // Prefixing keeps every achievement key in one shared naming scheme, e.g. "Walk"
            // becomes "_Walk".
            return "_" + id;
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            Debug.Log("Loading achievements".InRed());
            // Rebuilt from the directory, so entries created by ReportProgress for ids outside the
            // directory are dropped here.
            achievements.Clear();
            foreach (var achievementsDefinition in directory.achievementsDefinitions)
            {
                // Missing keys load as 0; a stored 100 or more loads as completed; hidden is false
                // and the reported date is the load time, not a stored one.
                var progress = PlayerData.LoadFloat(GetKeyFor(achievementsDefinition.name), 0f);
                achievements.Add(new Achievement(achievementsDefinition.name, progress, progress >= 100f, false, DateTime.Now));
            }
            callback(achievements.ToArray());
        }

        public IAchievement CreateAchievement()
        {
            return new Achievement();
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
            throw new NotImplementedException();
        }

        public void ShowLeaderboardUI()
        {
            throw new NotImplementedException();
        }

        public void Authenticate(ILocalUser localUser, Action<bool> callback)
        {
            // No real sign-in: success is reported immediately, and a null callback is tolerated.
            callback?.Invoke(true);
        }

        public void Authenticate(ILocalUser user, Action<bool, string> callback)
        {
            // Adapts the two-argument callback by passing the user's userName alongside the
            // result.
            Authenticate(user, (success => callback(success, user.userName)));

        }

        public void LoadFriends(ILocalUser user, Action<bool> callback)
        {
            // Friend loading does nothing and reports success.
            callback(true);
        }

        public void LoadScores(ILeaderboard board, Action<bool> callback)
        {
            // Leaderboard score loading does nothing and reports success.
            callback(true);
        }

        public bool GetLoading(ILeaderboard board)
        {
            return false;
        }

        #region Implementation of ISocialPlatform
        private ILocalUser _localUser;
        /// <summary>
        /// Created on first access and cached, so every caller gets the same user object.
        /// </summary>
        public ILocalUser localUser => _localUser ?? (_localUser = GetLocaUser());

        private ILocalUser GetLocaUser()
        {
            return new PersistentLocalUser(this);
        }

        #endregion

        #region Implementation of IResetable

        /// <summary>
        /// Touches only listed achievements; each gets 0 in memory and in storage under its usual
        /// key, while hidden state and report date are left as they are.
        /// </summary>
        public void Reset()
        {
            foreach (var achievement in achievements)
            {
                achievement.percentCompleted = 0;
                achievement.SetCompleted(false);
                PlayerData.SaveFloat(GetKeyFor(achievement.id), 0);
            }
        }
        #endregion

        /// <summary>
        /// Local user that routes Authenticate and LoadFriends back to the owning platform; its
        /// profile properties are only privately settable and are not assigned here.
        /// </summary>
        private class PersistentLocalUser : ILocalUser
        {
            private readonly ISocialPlatform myPlatform;
            #region Implementation of ILocalUser

            internal PersistentLocalUser(ISocialPlatform myPlatform)
            {
                this.myPlatform = myPlatform;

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
    }
}
