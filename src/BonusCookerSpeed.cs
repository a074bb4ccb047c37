/// <summary>
/// Scales one self-cooking button's selfCookingDuration by bonusValue and truncates the result; any
/// other kind of target gets only the base bonus step.
/// </summary>
public class BonusCookerSpeed : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		SelfCookingItemButton selfCookingItemButton = upgradable as SelfCookingItemButton;
		if (!selfCookingItemButton)
		{
			return;
		}
		selfCookingItemButton.selfCookingDuration = (int)((float)selfCookingItemButton.selfCookingDuration * bonusValue);
	}
}
