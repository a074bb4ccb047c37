using UnityEngine;

internal class BonusStationTreatmentSpeed : BonusTreatmentSpeed
{
	[SerializeField]
	public StationParameters station;

	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		// This first call gets the shop's upgradable, which the base class skips unless it is a
		// station.
		base.ApplyToUpgradable(upgradable);
		Station[] array = Object.FindObjectsOfType<Station>();
		for (int num = array.Length - 1; num >= 0; num--)
		{
			// Compares against the original asset; a station whose parameters were already cloned
			// no longer matches.
			if (array[num].parameters == station)
			{
				base.ApplyToUpgradable(array[num]);
			}
		}
	}
}
