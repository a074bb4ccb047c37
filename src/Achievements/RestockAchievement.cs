/*
 * Counts restocks: each restockCount event advances this achievement's progress by the count
 * carried by the restock.
 */
using UnityEngine;
using ELRENOR;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Achievements
{
    class RestockAchievement : AchievementDefinition
    {
        protected override void RegisterToEvent(EventHolder events)
        {
            events.restockCount.AddListener(CountRestock);
        }

        public override bool UsesNonSpecificEvent()
        {
            return false;
        }

        void CountRestock(ItemButtonRestock restock)
        {
            Progress(restock.count);
        }
    }
}
