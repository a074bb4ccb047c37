/// <summary>
/// Scales one Station target's customerMoodDroppingDuration by bonusValue and truncates the result,
/// so 10 × 1.25 gives 12; targets of any other type are ignored.
/// </summary>
public class BonusMoodDropTime : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		Station station = upgradable as Station;
		if (!station)
		{
			return;
		}
		InstantiateStationParameters(station);
		station.parameters.customerMoodDroppingDuration = (int)((float)station.parameters.customerMoodDroppingDuration * bonusValue);
	}
}
