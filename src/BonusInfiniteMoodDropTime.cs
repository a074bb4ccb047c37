/// <summary>
/// Sets a Station target's customerMoodDroppingDuration to int.MaxValue, the longest duration an
/// int can hold; targets that are not a Station are ignored.
/// </summary>
public class BonusInfiniteMoodDropTime : Bonus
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
		station.parameters.customerMoodDroppingDuration = int.MaxValue;
	}
}
