/*
 * Advances the base event list whenever a customer leaves the configured station, once per leave
 * event.
 */
using ELRENOR;
using UnityEngine;

public class ReactOnCustomerLeavesStation : ReactOnEventBase
{
    [SerializeField]
    private Station _station;

    private void Start()
    {
        using (GameEventSystem.Context(this))
        {
            GameEventSystem.Events.customerLeavesStation.AddListener(
                OnCustomerLeaves
                );
        }
    }

    private void OnCustomerLeaves(CustomerStationData arg0)
    {
        if (arg0.Station == _station)
        {
            ExecuteNextEvent();
        }
    }
}
