/*
 * Scales the customer work time of the SelfTreatment services on one Station target. Each such
 * service is swapped for an Object.Instantiate copy that keeps the original name. The new duration
 * is read from the original and written only to the copy, so the original service object keeps its
 * value.
 */
using UnityEngine;

public class BonusSelfTreatmentSpeed : BonusWithValue<float>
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
		for (int serviceIndex = station.parameters.services.Length - 1; serviceIndex >= 0; serviceIndex--)
		{
			SelfTreatment selfTreatment = station.parameters.services[serviceIndex] as SelfTreatment;
			if ((bool)selfTreatment)
			{
				string name = selfTreatment.name;
				station.parameters.services[serviceIndex] = Object.Instantiate(selfTreatment);
				station.parameters.services[serviceIndex].name = name;
				(station.parameters.services[serviceIndex] as SelfTreatment).customerWorkAnimation.duration = (int)((float)selfTreatment.customerWorkAnimation.duration * bonusValue);
			}
		}
	}
}
