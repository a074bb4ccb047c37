/*
 * Scales customerMoodDroppingDuration on every active Station by bonusValue, regardless of the
 * target passed in; with 0.5, a duration of 9 becomes 4 after truncation.
 */
using UnityEngine;

public class BonusGlobalMoodDropTime : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		Station[] stations = Object.FindObjectsOfType<Station>();
		for (int stationIndex = stations.Length - 1; stationIndex >= 0; stationIndex--)
		{
			InstantiateStationParameters(stations[stationIndex]);
			stations[stationIndex].parameters.customerMoodDroppingDuration = (int)((float)stations[stationIndex].parameters.customerMoodDroppingDuration * bonusValue);
		}
	}
}
