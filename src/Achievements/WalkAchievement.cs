/*
 * Accumulates the hero's walking distance: each move adds the straight-line distance between where
 * it started and stopped, scaled by distanceFactor, and the total is reported when a level is
 * cleared.
 */
using UnityEngine;
using ELRENOR;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Achievements
{
    class WalkAchievement : AchievementDefinition
    {
        [SerializeField] private float distanceFactor = 1f;

        private Vector3 startPosition;
        private double sessionProgress;

        protected override void RegisterToEvent(EventHolder events)
        {
            events.heroStartsMoving.AddListener(OnStartMoving);
            events.heroStoppedMoving.AddListener(OnStopMoving);
            events.onClearLevel.AddListener(OnClearLevel);
            sessionProgress = 0;
        }

        private void OnClearLevel()
        {
            // The int cast drops the fraction, which is lost when the total resets, e.g. 12.8
            // reports 12.
            Progress((int)sessionProgress);
            sessionProgress = 0;
        }

        void OnStartMoving(ICharacterDestination dontCare)
        {
            startPosition = Hero.Instance.transform.position;
        }

        void OnStopMoving(ICharacterDestination dontCare)
        {
            // Measures displacement, not path length, so a detour that returns near its start adds
            // little.
            sessionProgress += distanceFactor * (Hero.Instance.transform.position - startPosition).magnitude;
        }

        public override bool UsesNonSpecificEvent()
        {
            return false;
        }
    }
}
