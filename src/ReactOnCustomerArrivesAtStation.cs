/*
 * Advances the base event list whenever any customer arrives at the configured station, once per
 * arrival event.
 */
using ELRENOR;
using UnityEngine;

public class ReactOnCustomerArrivesAtStation : ReactOnEventBase
{
    [SerializeField]
    private Station _station;

    private void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.customerArrivesAtStation.AddListener(
                OnCustomerArrived
                );
        }
    }

    private void OnCustomerArrived(CustomerStationData arg0)
    {
        if (arg0.Station == _station)
        {
            ExecuteNextEvent();
        }
    }
}
