/*
 * Counts mice found in any of the listed locations. When a level becomes ready, tracking starts
 * only if its location is in the list, and the mouseFound listener is added only for that level.
 * Finishing or clearing the level stops tracking, removes the listener and saves the current
 * completion. Getting a new level while still tracking closes the previous one first, so the
 * listener is never added twice.
 */
using System.Linq;
using ELRENOR;
using UnityEngine;

namespace TakeOff.Scripts.MetaGame.Achievements
{
    public class LocationSpecificAchievement : global::Achievements.AchievementDefinition
    {
        [SerializeField] private Location[] _locations;

        private bool _track;

        protected override void RegisterToEvent(EventHolder events)
        {
            events.levelReady.AddListener(OnLevelReady);
            events.levelFinished.AddListener(OnLevelFinished);
            events.onClearLevel.AddListener(OnLevelFinished);
        }

        private void OnLevelFinished()
        {
            if (_track)
            {
                _track = false;

                // Completion is saved under the current level's location name rather than this
                // achievement's name.
                PlayerData.SaveFloat(Singleton<LevelScheduler>.Instance.CurrentLevel.location.name, (float)Completion);
                global::Achievements.AchievementsTracker.Log($"Stop Tracking Location Achievement {this}!");
                GameEventSystem.Events.mouseFound.RemoveListener(OnMouseFound);
            }
        }

        private void OnLevelReady(LevelComposition arg0)
        {
            if (_track)
            {
                OnLevelFinished();
            }

            var location = arg0.balancing.location;
            // Only listed locations are tracked; other levels leave tracking off.
            _track = _locations.Contains(location);
            if (_track && location != null)
            {
                global::Achievements.AchievementsTracker.Log($"Start Tracking Location Achievement {this}; location: {location}; track: {_track}");
                GameEventSystem.Events.mouseFound.AddListener(OnMouseFound, this);
            }
        }

        private void OnMouseFound(FindTheMouseGame mouse)
        {
            global::Achievements.AchievementsTracker.Log($"Tracking Location Achievement Mouse Found! {this}; Scene: {mouse?.gameObject.scene.name}!");
            Progress(1);
        }

        /// <summary>
        /// If destroyed mid-level while tracking, the completion is still saved under the
        /// location's name.
        /// </summary>
        private void OnDestroy()
        {
            if (_track)
            {
                PlayerData.SaveFloat(Singleton<LevelScheduler>.Instance.CurrentLevel.location.name, (float)Completion);
            }
        }

        public override bool UsesNonSpecificEvent()
        {
            return false;
        }
    }
}
