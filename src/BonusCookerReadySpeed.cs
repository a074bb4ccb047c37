using UnityEngine;

/// <summary>
/// Scales the ready duration of every self-cooking button that can produce the configured product.
/// </summary>
public class BonusCookerReadySpeed : BonusWithValue<float>
{
	public Product product;
	public override void ApplyToUpgradable(IUpgradable upgradable)
	{
		base.ApplyToUpgradable(upgradable);
		SelfCookingItemButton[] array = Object.FindObjectsOfType<SelfCookingItemButton>();
		if (array.Length == 0)
		{
			return;
		}
		for (int num = array.Length - 1; num >= 0; num--)
		{
			for (int i = 0; i < array[num].cookingToLootItems.Length; i++)
			{
				if (array[num].cookingToLootItems[i].cookingItem.product == product)
				{
					// Integer truncation: 7 * 0.8 = 5.6 becomes 5. A value below 1 shortens, above
					// 1 lengthens.
					array[num].readyDuration = (int)((float)array[num].readyDuration * bonusValue);
				}
			}
		}
	}
}
