/*
 * Service result that gives a product to the hero through the loot event once inventory space is
 * confirmed.
 */
using System;
using ELRENOR;
using UnityEngine;

[Serializable]
public class LootObject : ServiceResult
{
	public Product product;
	
	[HideInInspector]
	public GameButton parentButton;
	
	[HideInInspector]
	public eLootOrigin origin;

	public enum eLootOrigin { compound, productButton }

	public LootObject()
	{
		
	}

	public LootObject(Product product)
	{
		this.product = product;
	}

	public override string ToString()
	{
		if (product != null)
		{
			return "Loot " + product.name;
		}
		return "Loot ";
	}

	/// <summary>
	/// Execution is allowed with a reservation for this product, with free room, or with a full
	/// inventory the hero will consume from; only otherwise is inventoryFull raised and false
	/// returned.
	/// </summary>
	public override bool CanExecute()
	{
		if (Hero.Instance.Inventory.ContainsReservationFor(product))
		{
			return true;
		}
		bool result = Hero.Instance.Inventory.IsFull();
		if (result)
		{
			if (Hero.Instance.WillConsumeAnyProductFromInventory())
				return true;
			GameEventSystem.Events.inventoryFull.Invoke(product);
		}
		return !result;
    }

    public override void Execute()
    {
        GameEventSystem.Events.loot.Invoke(this);
    }

    public override int GetMaxMoodGain()
    {
        return ScriptableObjectSingleton<GameParameters>.Instance.maxMoodGainForBasicService;
    }

	
}
