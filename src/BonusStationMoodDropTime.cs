public class BonusStationMoodDropTime : BonusWithValue<float>
{
	public StationParameters station;
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		Station[] array = UnityEngine.Object.FindObjectsOfType<Station>();
		for (int num = array.Length - 1; num >= 0; num--)
		{
			// Matches by reference to the configured parameters asset, so it must run before any
			// clone replaces it.
			if (array[num].parameters == station)
			{
				InstantiateStationParameters(array[num]);
				array[num].parameters.customerMoodDroppingDuration = (int)((float)array[num].parameters.customerMoodDroppingDuration * bonusValue);
			}
		}
	}
}
