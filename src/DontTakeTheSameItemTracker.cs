/*
 * Tracker that fails the objective when the same tracked product arrives in the inventory twice in
 * a row.
 */
using System.Linq;
using ELRENOR;
using UnityEngine;

public class DontTakeTheSameItemTracker : DataObjectiveTracker
{
	[SerializeField]
	private Product[] itemList;
	private Product lastItemTaken;
	
	protected override void InitInternal()
	{
		lastItemTaken = null;
		using (GameEventSystem.RegisteringContext context = GameEventSystem.Context(this))
		{
			((EventHolder)context).productArrivedInInventory
				.AddListener(OnItemInInventory);
		}
	}

	private void OnItemInInventory(TrayItemUI trayItem)
	{
		Product newItem = trayItem.InventorySlot.product;
		// A product outside a non-empty itemList only becomes the last item; a null or empty list
		// makes every product tracked. E.g. taking A, then unlisted B, then A does not fail,
		// because B replaced lastItemTaken.
		if (itemList != null && itemList.Length != 0 && itemList.All((product) => newItem != product))
		{
			lastItemTaken = newItem;
			return;
		}
		if (lastItemTaken && newItem == lastItemTaken) // Unity objects should be checked for nulls like this
			End(false);
		lastItemTaken = newItem;
	}

	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}
}
