/*
 * Holds a customer's luggage at luggagePosition: FromCustomer keeps the transform the customer
 * deposits, and ToCustomer hands it back only if it still exists.
 */
using ELRENOR;
using UnityEngine;

public class Deposit : ELRENORMono
{
    [SerializeField]
    private Transform luggagePosition;

    private Transform luggage;
    public int index { get; set; }

    public void FromCustomer(Customer customer)
    {
        luggage = customer.DepositLuggage(luggagePosition);
    }
    
    public void ToCustomer(Customer customer)
    {
        if (luggage)
        {
            customer.PickupLuggage(luggage);
        }
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }
}
