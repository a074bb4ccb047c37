/// <summary>
/// Applies the inherited mood-drop scaling to the checkout station singleton instead of the
/// upgradable it is handed.
/// </summary>
public class BonusCheckoutMoodDropTime : BonusMoodDropTime
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(CheckoutStation.Instance);
	}
}
