/*
 * Applies a negative bonus that scales customer work time by bonusValue, on every station or only
 * on the listed ones. Applying stretches the occupant's running wait and work clock around the
 * current moment and replaces each service with a copy whose work duration is multiplied by
 * bonusValue. Reverting rebuilds those timings with the duration divided by bonusValue and scales
 * the services by the inverse. A static counter means only the first apply and the last revert
 * change anything, so overlapping sources don't stack.
 */
namespace Pause
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MiveRix;
    using UnityEngine;

    using UnityEngine.SceneManagement;

    public class NegativeBonusGlobalCustomerWorkSpeed : NegativeBonus
    {
        [SerializeField, Sirenix.OdinInspector.SuffixLabel("optional")]
        private List<StationParameters> _onlyOnThoseStations = new List<StationParameters>();
        /// <summary>
        /// Shared by all instances: apply adds one and revert removes one.
        /// </summary>
        private static int _activeCount;

        public override void ApplyToUpgradable(IUpgradable upgradable)
        {
            base.ApplyToUpgradable(upgradable);

            _activeCount++;
            // Only the change from 0 to 1 touches stations; later applies are only counted.
            if (_activeCount > 1)
            {
                return;
            }

            var stationList = FindObjectsOfType<Station>();
            for (var i = stationList.Length - 1; i >= 0; i--)
            {
                // An empty list means every station; otherwise the station's parameters must match
                // an entry by ==.
                if (_onlyOnThoseStations.Count <= 0 || _onlyOnThoseStations.Exists(p => p == stationList[i].parameters))
                {
                    Customer customer = stationList[i].GetOccupant();
                    if ((customer != null) && (customer.Parameters != null)
                        && customer.Character.CurrentAnimWaitFor != null)
                    {
                        var waitForDuration = customer.Character.CurrentAnimWaitFor;
                        // Fraction of the wait still remaining, falling from 1 at the start to 0
                        // at the end.
                        var waitPercentage = (float)(waitForDuration.EndTime - LevelScheduler.levelTime)
                                             / waitForDuration.Duration;

                        // Spreads the extra time so progress is kept: with a duration of 10000,
                        // bonus 1.5 and 40% left, the extra 5000 moves the start back 3000 and the
                        // end forward 2000, leaving 6000 of 15000, still 40%.
                        var timeDelta = waitForDuration.Duration * bonusValue - waitForDuration.Duration;
                        var toAddStart = (int)(timeDelta * (1f - waitPercentage));
                        var toAddEnd = (int)(timeDelta * waitPercentage);

                        waitForDuration.StartTime -= toAddStart;
                        waitForDuration.EndTime += toAddEnd;
                        var workClock = customer.Character.CurrentWorkClock;

                        if (workClock != null)
                        {
                            workClock.StartTime -= toAddStart;
                            workClock.EndTime += toAddEnd;
                            // The clock is flagged as warned while slowed.
                            workClock.SetWarn(true);
                        }
                    }

                    InstantiateStationParameters(stationList[i]);

                    for (var j = stationList[i].parameters.services.Length - 1; j >= 0; j--)
                    {
                        var s = stationList[i].parameters.services[j];
                        var name = s.name;
                        // Instantiate renames the copy, so the original name is restored
                        // afterwards.
                        stationList[i].parameters.services[j] = Instantiate(s);
                        stationList[i].parameters.services[j].name = name;
                        // Truncated to int: 8000 × 1.5 gives 12000.
                        stationList[i].parameters.services[j].customerWorkAnimation.duration =
                            (int)((float)s.customerWorkAnimation.duration * bonusValue);
                    }
                }
            }
        }

        public override void RevertBonus(IUpgradable upgradable)
        {
            _activeCount--;
            // Only the revert of the last active bonus changes stations.
            if (_activeCount > 0)
            {
                return;
            }

            var stationList = FindObjectsOfType<Station>();
            for (var i = stationList.Length - 1; i >= 0; i--)
            {
                if (_onlyOnThoseStations.Count <= 0 || _onlyOnThoseStations.Exists(p => p == stationList[i].parameters))
                {
                    Customer customer = stationList[i].GetOccupant();
                    if ((customer != null) && (customer.Parameters != null)
                        && customer.Character.CurrentAnimWaitFor != null)
                    {
                        var waitForDuration = customer.Character.CurrentAnimWaitFor;
                        // Recovers the original duration: 15000 / 1.5 = 10000.
                        var duration = waitForDuration.Duration / bonusValue;
                        var waitPercentage = (float)(waitForDuration.EndTime - LevelScheduler.levelTime)
                                             / waitForDuration.Duration;

                        // Rebuilds the times around now with the same remaining fraction: with 40%
                        // left, the start is now - 6000 and the end is now + 4000.
                        var start = (int)(LevelScheduler.levelTime - duration * (1f - waitPercentage));
                        var end = (int)(LevelScheduler.levelTime + duration * waitPercentage);

                        waitForDuration.StartTime = start;
                        waitForDuration.EndTime = end;

                        if (customer.Character.CurrentWorkClock != null)
                        {
                            var workClock = customer.Character.CurrentWorkClock;
                            workClock.StartTime = start;
                            workClock.EndTime = end;
                            workClock.SetWarn(false);
                        }
                    }

                    InstantiateStationParameters(stationList[i]);
                    for (var j = stationList[i].parameters.services.Length - 1; j >= 0; j--)
                    {
                        var s = stationList[i].parameters.services[j];
                        var name = s.name;
                        stationList[i].parameters.services[j] = Instantiate(s);
                        stationList[i].parameters.services[j].name = name;
                        // Scales the current copy by the inverse: 12000 × (1 / 1.5) gives 8000.
                        stationList[i].parameters.services[j].customerWorkAnimation.duration =
                            (int)((float)s.customerWorkAnimation.duration * (1f / bonusValue));
                    }
                }
            }
        }
    }
}
