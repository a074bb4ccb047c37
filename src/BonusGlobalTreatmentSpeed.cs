/*
 * Scales the customer work time of hero services on every active station by bonusValue, whatever
 * the target. Each HeroService in a station's services array is replaced by an Object.Instantiate
 * copy, and only that copy gets the new duration, computed from the original's value.
 */
using UnityEngine;

public class BonusGlobalTreatmentSpeed : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		Station[] stations = Object.FindObjectsOfType<Station>();
		for (int stationIndex = stations.Length - 1; stationIndex >= 0; stationIndex--)
		{
			InstantiateStationParameters(stations[stationIndex]);
			for (int serviceIndex = stations[stationIndex].parameters.services.Length - 1; serviceIndex >= 0; serviceIndex--)
			{
				HeroService heroService = stations[stationIndex].parameters.services[serviceIndex] as HeroService;
				if ((bool)heroService)
				{
					// Instantiate gives the copy a "(Clone)" suffix, so the original name is saved
					// here and restored afterwards.
					string name = heroService.name;
					stations[stationIndex].parameters.services[serviceIndex] = Object.Instantiate(heroService);
					stations[stationIndex].parameters.services[serviceIndex].name = name;
					(stations[stationIndex].parameters.services[serviceIndex] as HeroService).customerWorkAnimation.duration = (int)((float)heroService.customerWorkAnimation.duration * bonusValue);
				}
			}
		}
	}
}
