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
		for (int num = station.parameters.services.Length - 1; num >= 0; num--)
		{
			SelfTreatment selfTreatment = station.parameters.services[num] as SelfTreatment;
			if ((bool)selfTreatment)
			{
				string name = selfTreatment.name;
				// Clone before editing so other stations using the same service asset are
				// unaffected; name copied back from the original.
				station.parameters.services[num] = Object.Instantiate(selfTreatment);
				station.parameters.services[num].name = name;
				(station.parameters.services[num] as SelfTreatment).customerWorkAnimation.duration = (int)((float)selfTreatment.customerWorkAnimation.duration * bonusValue);
			}
		}
	}
}
