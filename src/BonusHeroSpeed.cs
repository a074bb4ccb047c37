/// <summary>
/// Sets the static Hero.speedBonus to bonusValue, which replaces any value already there rather
/// than multiplying it.
/// </summary>
public class BonusHeroSpeed : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		Hero.speedBonus = bonusValue;
	}
}
