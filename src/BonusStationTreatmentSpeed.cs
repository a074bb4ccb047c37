/*
 * Applies treatment-speed scaling first to the given target, then to each active station whose
 * parameters are the StationParameters object in station; a matching station that is also the
 * target is scaled by both calls.
 */
using UnityEngine;

internal class BonusStationTreatmentSpeed : BonusTreatmentSpeed
{
	[SerializeField]
	public StationParameters station;

	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		Station[] stations = Object.FindObjectsOfType<Station>();
		for (int stationIndex = stations.Length - 1; stationIndex >= 0; stationIndex--)
		{
			if (stations[stationIndex].parameters == station)
			{
				base.ApplyToUpgradable(stations[stationIndex]);
			}
		}
	}
}
