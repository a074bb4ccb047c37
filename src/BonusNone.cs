/// <summary>
/// Runs only the base Bonus step and changes nothing else, so an upgrade can carry it without
/// adding an effect of its own.
/// </summary>
public class BonusNone : Bonus
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
	}
}
