/*
 * A customer in this variant of the ask-for-station state is sent on without any player input.
 * PrepareCustomer replaces the base setup and does not call it, so no balloon is made and no click
 * listeners are added. Instead it builds a list of stations matching the order, and each update
 * sends the customer to the first free one. Selection handling and the quick-assign and voice step
 * are turned off.
 */
using System;
using ELRENOR;
using UnityEngine.Events;
using MiveRix;
using UnityEngine;
using System.Collections.Generic;


public class AutomaticAssignStationState : AskForStationState
{
    private List<Station> potentialStations;

    protected override void PrepareCustomer()
    {
        potentialStations = new List<Station>();
        Station.GetMatchingStations(myParams.order.station, potentialStations);
        // The list is shuffled before sorting, so stations that compare equal end up in random
        // order.
        THDebug.Shuffle(potentialStations);
        if (myParams.order.station.goToNearestStation)
        {
            // The comparer returns (d2 - d1) * 100 rounded, so farther stations sort first and the
            // nearest sort last. For d1 = 3 and d2 = 5 it returns 200, which places s1 after s2.
            // Distances within 0.005 of each other round to 0 and count as equal.
            potentialStations.Sort((s1, s2) =>
            {
                Vector3 customerPos = _customer.transformCached.position;
                return Mathf.RoundToInt((Vector3.Distance(s2.transformCached.position, customerPos) - Vector3.Distance(s1.transformCached.position, customerPos)) * 100);
            });
        }
        else if (myParams.order.station.orderByPriority)
        {
            // Both remaining sorts are ascending, so the highest priority or the highest upgrade
            // level ends up last and is tried first.
            potentialStations.Sort((s1, s2) => s1.customerPriority - s2.customerPriority);
        }
        else
        {
            potentialStations.Sort((s1, s2) => s1.CurrentUpgradeLevel - s2.CurrentUpgradeLevel);
        }
    }

    public override void OnSelected() { }
    public override void OnDeselected() { }
    
    public override void update(float deltaTime)
    {
        // The scan runs from the end of the list, which is where each sort above puts the
        // preferred stations.
        for (int index = potentialStations.Count; --index >= 0;)
        {
            Station station = potentialStations[index];
            if (station.IsFree())
            {
                GoToStation(station);
                return;
            }
        }

        base.update(deltaTime);
    }

    protected override void OnGotoStation()
    {
    }
}
