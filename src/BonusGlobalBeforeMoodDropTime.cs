using UnityEngine;

public class BonusGlobalBeforeMoodDropTime : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		Station[] array = Object.FindObjectsOfType<Station>();
		for (int num = array.Length - 1; num >= 0; num--)
		{
			// Called before writing so the edit stays on this station's own copy.
			InstantiateStationParameters(array[num]);
			// Every station in the scene is scaled, whatever upgradable was passed.
			array[num].parameters.beforeCustomerMoodDroppingDuration = (int)((float)array[num].parameters.beforeCustomerMoodDroppingDuration * bonusValue);
		}
	}
}
