/// <summary>
/// Applies the inherited infinite mood-drop effect to the checkout station singleton and ignores
/// whichever upgradable it is handed.
/// </summary>
public class BonusCheckoutInfiniteMoodDropTime : BonusInfiniteMoodDropTime
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(CheckoutStation.Instance);
	}
}
