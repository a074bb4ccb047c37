/*
 * Counts one step toward the objective for each product added to the inventory, limited to the
 * listed products unless the list is null or empty.
 */
using System.Linq;
using ELRENOR;
using UnityEngine;

public class PrepareAProductTracker : CountingDataObjectiveTracker
{
	[SerializeField]
	private Product[] products;

	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	protected override void InitInternal()
	{
		base.InitInternal();
		using (GameEventSystem.Context(this))
		{
			GameEventSystem.Events.productAddedToInventory.AddListener(OnProductCreated);
		}
	}

	private void OnProductCreated(Inventory.Slot slot)
	{
		if (products == null || products.Length == 0 || products.Contains(slot.product))
		{
			Count(1, false);
		}
	}
}
