/*
 * Assigns waiting stations to customers and queues those that find none. ReserveWaitingStation
 * reserves a free station and hands it to the customer, or else queues the customer. Update then
 * gives the front of the queue the first free station, at most one customer per frame. Init must
 * run before queueing, since it creates the queue and subscribes to customer exits, which remove
 * that customer from the queue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using UnityEngine;

public class WaitingRoom : Singleton<WaitingRoom>
{
    public WaitingStation[] stations;
    
    public bool prioritizeUpgradedStations = true;

    private List<Customer> _customerQueue;
    
    [Header("Extra customer settings")]
    [AnchorRef(iconName = "hourglass")]
    public AnchorReference extraCustomerPoint;
    [SerializeField]
    public Transform extraCustomerLuggagePoint;
    [SerializeField, AnimationTrigger("customerWaitAnimationTriggers")]
    public string extraCustomerWaitingAnimation;

    [SerializeField]
    public int extraClientWaitTime = 5000;
    
    public override IEnumerator Init()
    {
        _customerQueue = new List<Customer>();
        GameEventSystem.Events.customerExit.AddListener(OnCustomerExit,this);
        return base.Init();
    }

    public void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    private void Update()
    {
        if (_customerQueue == null || _customerQueue.Count < 1)
            return;

        WaitingStation station = GetFirstEmptyStation();
        if (station != null) {
            // The station is reserved before the customer is told, in the same order as
            // ReserveWaitingStation.
            station.ReserveStation (_customerQueue[0]);
            _customerQueue[0].GiveWaitingStation (station);
            _customerQueue.RemoveAt (0);
        }
    }

    public void ReserveWaitingStation (Customer customer) {
        WaitingStation station = GetFirstEmptyStation ();
        if (station != null) {
            station.ReserveStation (customer);
            customer.GiveWaitingStation (station);
        } else {
            AddCustomerToQueue (customer);
        }
    }

    public WaitingStation GetFirstEmptyStation()
    {
        // With prioritizeUpgradedStations set, enabled upgraded free stations are tried first.
        // After that comes any enabled free station, in array order.
        if (prioritizeUpgradedStations)
        {
            for (int i = 0; i < stations.Length; i++)
            {
                WaitingStation station = stations[i];
                if (station.enabled && station.IsUpgraded() && station.IsFree())
                {
                    return station;
                }
            }
        }

        for (int i = 0; i < stations.Length; i++)
        {
            WaitingStation station = stations[i];
            if (station.enabled && station.IsFree())
            {
                return station;
            }
        }
        return null;
    }

    public bool IsFull()
    {
        // Checks every station in the array, enabled or not.
        return stations.All(aStation => !aStation.IsFree());
    }

    public void AddCustomerToQueue (Customer aCustomer) {
        // A customer already in the queue is not added twice.
        for (int i = _customerQueue.Count - 1; i >= 0; --i) {
            if (_customerQueue[i] == aCustomer)
                return;
        }
        _customerQueue.Add (aCustomer);
    }

    private void OnCustomerExit(Customer customer)
    {
        if(customer)
            _customerQueue.Remove(customer);
    }
}
