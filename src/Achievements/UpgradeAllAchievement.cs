/*
 * Advances progress by one when a bought upgrade whose object name contains "DigHole" leaves every
 * such upgrade in the shop fully upgraded.
 */
using System.Linq;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

namespace Achievements
{
    public class UpgradeAllAchievement : AchievementDefinition
    {
        private const string SearchTerm = "DigHole";
        protected override void RegisterToEvent(EventHolder events)
        {
            events.upgradeBought.AddListener(OnUpgradeBought);
        }

        private void OnUpgradeBought(IUpgradable upgradable)
        {
            if (upgradable.GetGameObject().name.Contains(SearchTerm))
            {
                // Every matching purchase rechecks all shop upgradables with that name; purchases
                // of other upgrades are ignored before this check.
                if (Shop.FindAllUpgradables().Where(upgrade=>upgrade.GetGameObject().name.Contains(SearchTerm)).ToList().All(upgrade=>upgrade.FullyUpgraded()))
                {
                    Progress(1);
                }
            }
        }

        public override bool UsesNonSpecificEvent()
        {
            return false;
        }
    }
}
