/*
 * Negative bonus that applies only the base behaviour and reverts nothing.
 */
using UnityEngine;

public class DummyNegativeBonus : NegativeBonus
{
    public override void ApplyToUpgradable(IUpgradable upgradable)
    {
        base.ApplyToUpgradable(upgradable);
    }

    public override void RevertBonus(IUpgradable upgradable) { }
}
