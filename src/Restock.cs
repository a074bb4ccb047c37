/*
 * Service result that refills a list of item buttons by raising the restock event, which each
 * listed ItemButton handles for itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ELRENOR;

[Serializable]
public class Restock : ServiceResult
{
	public bool canBeStopped = true;
	public List<ItemButton> itemButtons;
  
	[HideInInspector]
	public GameButton parentButton;

	public int quantity;
	public bool loop;
	public override string ToString()
	{
		return "Restock " + quantity + " to " + itemButtons.Count + " item buttons " + (loop ? "loop" : "");
	}

	public bool ContainsItem(ItemButton item)
	{
		return itemButtons.Contains(item);
	}

	/// <summary>
	/// True if any active, stocked button in the list is below its maximum; inactive or unstocked
	/// buttons never count.
	/// </summary>
	public bool AnyItemNeedsRestocking()
	{
		int i = itemButtons.Count;
		while (--i >= 0)
		{
			if (itemButtons[i].gameObject.activeInHierarchy && itemButtons[i].hasStock && itemButtons[i].CurrentQuantity < itemButtons[i].maxQuantity)
				return true;
		}
		return false;
	}

	public override void Execute()
	{
		GameEventSystem.Events.restock.Invoke(this);
	}
	public override int GetMaxMoodGain()
	{
		return 0;
	}
}
