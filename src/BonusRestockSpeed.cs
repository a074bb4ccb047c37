/// <summary>
/// Scales a RestockButton's workAnimation duration by bonusValue; any other target gets only the
/// base bonus step.
/// </summary>
public class BonusRestockSpeed : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		RestockButton restockButton = upgradable as RestockButton;
		if (!restockButton)
		{
			return;
		}
		restockButton.workAnimation.duration = (int)((float)restockButton.workAnimation.duration * bonusValue);
	}
}
