/*
 * Counts optional dig finds toward the level's objective and shows each one as a highlight on the
 * owner's gauge. Saved progress is replayed at load, and live finds arrive through the dig-found
 * listener added at init.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

namespace SylaZo.Scripts.Objectives
{
    public class CollectAllOptionalsObjective : PersistentCountingDataObjectiveTracker
    {
        private int _wantedIndex = 0;

        public override void ShutDown()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        protected override void InitInternal()
        {
            base.InitInternal();

            // Registers inside a context keyed on this object, the same key ShutDown passes to
            // UnregisterFromAllEvents.
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.digObjectFound.AddListener(OnDigObjectFound);
            }
        }

        protected override void LoadObjectiveProgress()
        {
            // Restores the saved count, then lights highlights 0 to n-1. With 2 saved finds, slots
            // 0 and 1 light, and the next live find lights slot 2.
            Count(_currentLevelResult.optionalObjectsFound, true);
            for (int i = 0; i < _currentLevelResult.optionalObjectsFound; i++)
            {
                owner.Gauge.ActivateHighlight(i, false);
            }
        }

        void OnDigObjectFound(DigFindEventData arg0)
        {
            switch (arg0.Type)
            {
                case LevelBalancing.DigFindType.Optional:
                    Count();
                    owner.Gauge.ActivateHighlight(count-1, true);
                    break;
                default:
                    return;
            }
        }
    }
}
