/// <summary>
/// Applies the base bonus, then, for a Generator only, passes the float value to its
/// active-duration bonus.
/// </summary>
public class BonusGeneratorActiveDuration : BonusWithValue<float>
{

    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        base.ApplyToUpgradable(upgradable);

        Generator generator = upgradable as Generator;
        if (!generator)
            return;
        
        generator.ApplyActiveDurationBonus(this.bonusValue);
    }
}
