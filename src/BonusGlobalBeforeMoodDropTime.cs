/*
 * Scales beforeCustomerMoodDroppingDuration on every active Station in the scene by bonusValue,
 * whatever upgradable is passed in; the int cast truncates, so 9 × 0.5 gives 4.
 */
using UnityEngine;

public class BonusGlobalBeforeMoodDropTime : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		Station[] stations = Object.FindObjectsOfType<Station>();
		for (int stationIndex = stations.Length - 1; stationIndex >= 0; stationIndex--)
		{
			InstantiateStationParameters(stations[stationIndex]);
			stations[stationIndex].parameters.beforeCustomerMoodDroppingDuration = (int)((float)stations[stationIndex].parameters.beforeCustomerMoodDroppingDuration * bonusValue);
		}
	}
}
