/*
 * Counts mice found in past levels, listening for mouseFound only while such a level is running.
 * Each find counts once: finds outside a past level are ignored, as are a repeat of the last
 * counted mouse and a mouse in a level whose recorded result already has one found.
 */
using ELRENOR;
using UnityEngine;

namespace TakeOff.Scripts.MetaGame.Achievements
{
    public class PastMouseFoundAchievement : global::Achievements.AchievementDefinition
    {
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
            // Tracking needs both a location and a past level.
            _track = location != null && arg0.balancing.IsPastLevel();
            if (_track)
            {
                GameEventSystem.Events.mouseFound.AddListener(OnMouseFound, this);
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance of this class; once any instance counts a
        /// mouse, every instance skips that same mouse.
        /// </summary>
        private static FindTheMouseGame _lastMouse;
        
        private void OnMouseFound(FindTheMouseGame mouse)
        {
            var currentLevel = Singleton<LevelScheduler>.Instance.CurrentLevel;
            // Rechecks the current level, since the listener may still fire after the level
            // changes.
            if (!currentLevel.IsPastLevel())
            {
                return;
            }

            if (mouse == _lastMouse)
            {
                return;
            }

            var levelResult = ScoreSystem.GetLevelResult(currentLevel);
            
            // A level whose stored result already has its mouse found adds no progress; a missing
            // result counts as not found.
            if (levelResult?.mouseFound == true)
            {
                return;
            }

            Progress(1);
            _lastMouse = mouse;
        }

        public override bool UsesNonSpecificEvent()
        {
            return false;
        }
    }
}
