/// <summary>
/// Scales customerMoodDroppingDuration by bonusValue on every active station whose parameters refer
/// to the StationParameters object held in station; the target passed in is ignored.
/// </summary>
public class BonusStationMoodDropTime : BonusWithValue<float>
{
	public StationParameters station;
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		Station[] stations = UnityEngine.Object.FindObjectsOfType<Station>();
		for (int stationIndex = stations.Length - 1; stationIndex >= 0; stationIndex--)
		{
			// The test compares object references, so a station whose parameters are a different
			// object with equal values does not match.
			if (stations[stationIndex].parameters == station)
			{
				InstantiateStationParameters(stations[stationIndex]);
				stations[stationIndex].parameters.customerMoodDroppingDuration = (int)((float)stations[stationIndex].parameters.customerMoodDroppingDuration * bonusValue);
			}
		}
	}
}
