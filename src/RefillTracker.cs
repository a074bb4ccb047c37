/*
 * Counts restocked units toward the objective from restock events, either across all restocked
 * buttons or only across the named ones.
 */
using System.Linq;
using ELRENOR;
using UnityEngine;

public class RefillTracker : CountingDataObjectiveTracker
{
	[SerializeField]
	private string[] buttonNames;

	protected override void InitInternal()
	{
		base.InitInternal();
		using (GameEventSystem.Context(this))
		{
			GameEventSystem.Events.restock.AddListener(OnRestock);
		}
	}
	
	private void OnRestock(Restock restock)
	{
		var filterByName = buttonNames == null || buttonNames.Length != 0;
		
		// Unfiltered, every button counts the full quantity, e.g. quantity 2 over 3 buttons gives
		// 6.
		var buttonCount = filterByName ? 0 : restock.quantity * restock.itemButtons.Count;
		if (filterByName)
		{
			foreach (var restockItemButton in restock.itemButtons)
			{
				if (buttonNames.Contains(restockItemButton.name))
				{
					// A named button counts at most the units it lacked, e.g. quantity 3 with 1
					// missing adds 1.
					var missing = restockItemButton.maxQuantity - restockItemButton.CurrentQuantity;
					buttonCount += Mathf.Min(restock.quantity, missing);
				}
			}
		}

		// Count is skipped when nothing was added.
		if (buttonCount > 0)
			Count(buttonCount, false);
	}

	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}
}
