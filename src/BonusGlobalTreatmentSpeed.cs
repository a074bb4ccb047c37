using UnityEngine;

public class BonusGlobalTreatmentSpeed : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		Station[] array = Object.FindObjectsOfType<Station>();
		for (int num = array.Length - 1; num >= 0; num--)
		{
			InstantiateStationParameters(array[num]);
			for (int num2 = array[num].parameters.services.Length - 1; num2 >= 0; num2--)
			{
				HeroService heroService = array[num].parameters.services[num2] as HeroService;
				if ((bool)heroService)
				{
					// Each hero service is cloned before editing so the shared asset is untouched;
					// the name is kept because instantiated clones get a changed name.
					string name = heroService.name;
					array[num].parameters.services[num2] = Object.Instantiate(heroService);
					array[num].parameters.services[num2].name = name;
					(array[num].parameters.services[num2] as HeroService).customerWorkAnimation.duration = (int)((float)heroService.customerWorkAnimation.duration * bonusValue);
				}
			}
		}
	}
}
