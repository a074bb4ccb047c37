/*
 * Sets customer speed through the static Customer.speedBonus for the rest of a level. The new
 * value replaces any earlier one, and the first levelLeft or levelFinished event sets it back to
 * 1.
 */
using ELRENOR;
using UnityEngine.Events;

public class BonusCustomerSpeed : BonusWithValue<float>
{
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		Customer.speedBonus = bonusValue;
		GameEventSystem.Events.levelLeft.AddListener(ResetCustomerSpeed, this);
		GameEventSystem.Events.levelFinished.AddListener(ResetCustomerSpeed, this);
	}

	private void ResetCustomerSpeed()
	{
		Customer.speedBonus = 1f;
		// Dropping every registration of this bonus makes the reset run only once, because the
		// other listener is removed before it can fire.
		GameEventSystem.UnregisterFromAllEvents(this);
	}
}
