/*
 * Scales the ready phase of the cookers that make one chosen product. After the base bonus step,
 * it searches the whole scene for SelfCookingItemButton objects rather than using the given
 * target, and multiplies their readyDuration by bonusValue.
 */
using UnityEngine;

public class BonusCookerReadySpeed : BonusWithValue<float>
{
	public Product product;
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		SelfCookingItemButton[] cookers = Object.FindObjectsOfType<SelfCookingItemButton>();
		if (cookers.Length == 0)
		{
			return;
		}
		for (int cookerIndex = cookers.Length - 1; cookerIndex >= 0; cookerIndex--)
		{
			for (int i = 0; i < cookers[cookerIndex].cookingToLootItems.Length; i++)
			{
				// Each matching entry scales the cooker again, so two entries for the product with
				// a value of 0.5 turn 40 into 10.
				if (cookers[cookerIndex].cookingToLootItems[i].cookingItem.product == product)
				{
					// The cast truncates the result: 7 × 0.8 = 5.6 becomes 5.
					cookers[cookerIndex].readyDuration = (int)((float)cookers[cookerIndex].readyDuration * bonusValue);
				}
			}
		}
	}
}
