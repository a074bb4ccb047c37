using UnityEngine;

public class BonusGlobalMoodDropTime : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		Station[] array = Object.FindObjectsOfType<Station>();
		for (int num = array.Length - 1; num >= 0; num--)
		{
			// Ensures the multiplier edits this station's parameters, not a shared asset.
			InstantiateStationParameters(array[num]);
			array[num].parameters.customerMoodDroppingDuration = (int)((float)array[num].parameters.customerMoodDroppingDuration * bonusValue);
		}
	}
}
