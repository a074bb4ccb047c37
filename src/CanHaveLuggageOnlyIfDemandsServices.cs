/*
 * Gives a customer luggage only when one of its orders uses a service from the configured list. In
 * that case it hands the customer to the luggage constraint; otherwise it clears the customer's
 * luggage.
 */
using System;
using System.Linq;
using UnityEngine;

internal class CanHaveLuggageOnlyIfDemandsServices : CustomerConstraint
{
    [SerializeField] LuggageConstraint luggages;

    [SerializeField] Service[] services;

    public override void FulFill(Customer customer)
    {
        bool needsLuggage = false;
        foreach (var specifiedOrder in customer.Parameters.orderList)
        {
            if (services.Contains(specifiedOrder.service))
            {
                needsLuggage = true;
                break;
            }
        }

        if (needsLuggage)
        {
            luggages.FulFill(customer);
        }
        else
        {
            customer.Luggage = null;
        }
    }
}
