/*
 * Serializable data for one spawned customer: spawn time, starting and maximum mood, and a list of
 * orders, each pairing a station's parameters with a service. Helpers count the orders and check
 * whether any ordered station keeps the customer persistent.
 */
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;
using System.Linq;

[System.Serializable]
public class CustomerParameters
{
    [System.Serializable]
    public class Order
    {
        public StationParameters station;
        public Service service;

        public Order()
        {
            station = null;
            service = null;
        }
        public Order(StationParameters station, Service service)
        {
            this.station = station;
            this.service = service;
        }

        public int GetMaxMoodGain()
        {
            // An unset service yields 0 instead of being asked for its gain.
            if (!service)
                return 0;
            return service.GetMaxMoodGain();
        }
    }

    public int time = 0; // The time at which this customer is spawned into the game
    public int initialMood = 1;
    public int maxMood = 5;
    public List<Order> orderList = null;

    public override string ToString()
    {
        return "Customer {Time =" + time.ToString() + "; mood = " + initialMood.ToString() + "/" + maxMood.ToString() + "; " + GetOrderCount() + " order(s) }";
    }

    public int GetOrderCount()
    {
        // A null list counts as zero orders; IsPersistant and PersistantStationParameters below
        // read orderList without this check.
        if (orderList == null)
            return 0;
        return orderList.Count;
    }

    public bool IsPersistant()
    {
        return orderList.Exists(o => o.station.customerIsPersistant);
    }

    public StationParameters PersistantStationParameters()
    {
        // Returns the station of the first persistent order in list order, or null when there is
        // none.
        List<Order> persistantStationOrders = orderList.Where(o => o.station.customerIsPersistant).ToList();
        if(persistantStationOrders.Count > 0)
        {
            return persistantStationOrders[0].station;
        }
        return null;
    }
}
