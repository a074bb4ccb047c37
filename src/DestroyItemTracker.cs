/*
 * Tracker that fails the objective once more products are destroyed in the inventory than
 * dontDestroyMoreThan allows; it never reports success or progress itself.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;


internal class DestroyItemTracker : DataObjectiveTracker
{
	[SerializeField] private int dontDestroyMoreThan;
	

	private int destroyCount;

	protected override void InitInternal()
	{
		using (GameEventSystem.RegisteringContext context = GameEventSystem.Context(this))
		{
			((EventHolder)context).productDestroyedInInventory.AddListener(OnDestroySlot);
		}
		destroyCount = 0;
	}

	private void OnDestroySlot(Inventory.Slot dummy)
	{
		destroyCount++;
		// E.g. with dontDestroyMoreThan 2, the third destruction calls End(false), and ShutDown
		// then drops the listener.
		if (destroyCount > dontDestroyMoreThan)
			End(false);
	}

	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}
}
