/*
 * Counts one step for each quick service whose order matches both the service and the station
 * filters; a null or empty filter accepts any value.
 */
using System.Linq;
using ELRENOR;
using UnityEngine;

public class QuickServiceTracker : CountingDataObjectiveTracker
{
	[SerializeField]
	private Service[] services;
	[SerializeField]
	private StationParameters[] stations;
	
	protected override void InitInternal()
	{
		base.InitInternal();
		using (GameEventSystem.Context(this))
		{
			GameEventSystem.Events.quickService.AddListener(OnQuickService);
		}
	}

	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	private void OnQuickService(Customer customer)
	{
		var okService = services == null || services.Length == 0 || services.Contains(customer.currentOrder.service);
		var okStation = stations == null || stations.Length == 0 || stations.Contains(customer.currentOrder.station);
		if (okService && okStation)
		{
			Count(1, false);
		}
	}
}
