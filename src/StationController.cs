/*
 * Plays station animations for customers served at a linked station. OnEnable finds the station
 * and its Animator when they are not assigned, hashes each configured trigger name, and subscribes
 * only to the global events whose trigger is set. When a customer at this station starts or
 * finishes work, CheckCustomer records it and sets the has-service bool by whether any of its
 * orders uses a listed service; then the matching trigger fires. When that recorded customer
 * starts moving, the leave trigger fires and the record is cleared.
 */
using System.Linq;
using UnityEngine;

internal class StationController : ELRENOR.ELRENORMono
{
    [SerializeField] private Service[] services;
    [SerializeField] private Station station;
    [SerializeField] private Animator animator;
    [SerializeField] private string triggerWhenCustomerStartsWorking;
    [SerializeField] private string triggerWhenCustomerStopsWorking;
    [SerializeField] private string triggerWhenCustomerLeaves;
    [SerializeField] private string booleanCustomerHasService = "hasService";
    
    private int startHash;
    private int stopHash;
    private int leaveHash;
    private int hasServiceHash;
    
    private Customer myCustomer;
    
    private void OnEnable()
    {
        if (!station)
        {
            // Searches inactive children too. The Animator is then taken from the station's own
            // object.
            station = GetComponentInChildren<Station>(true);
        }

        if (!animator)
        {
            animator = station.GetComponent<Animator>();
        }
        
        using (ELRENOR.GameEventSystem.Context(this))
        {
            ELRENOR.EventHolder ev = ELRENOR.GameEventSystem.Events;
            if (!string.IsNullOrEmpty(triggerWhenCustomerStartsWorking))
            {
                startHash = Animator.StringToHash(triggerWhenCustomerStartsWorking);
                ev.customerStartedWork.AddListener(OnCustomerStartsWorking);
            }
            if (!string.IsNullOrEmpty(triggerWhenCustomerStopsWorking))
            {
                stopHash = Animator.StringToHash(triggerWhenCustomerStopsWorking);
                ev.customerFinishedWork.AddListener(OnCustomerFinishWork);
            }
            if (!string.IsNullOrEmpty(triggerWhenCustomerLeaves))
            {
                leaveHash = Animator.StringToHash(triggerWhenCustomerLeaves);
                ev.customerStartedMoving.AddListener(OnCustomerMoves);
            }

            hasServiceHash = Animator.StringToHash(booleanCustomerHasService);
        }
    }

    private void OnCustomerMoves(Customer customer)
    {
        // Only the customer recorded by a start or finish event triggers the leave animation.
        if (customer == myCustomer)
        {
            animator.SetTrigger(leaveHash);
            myCustomer = null;
        }
    }

    private void OnCustomerStartsWorking(CustomerAndAnimation customerAndAnim)
    {
        if (CheckCustomer(customerAndAnim.customer)) return;
        
        animator.SetTrigger(startHash);
    }

    /// <summary>
    /// Returns true, telling the caller to skip, when the customer is at another station. Otherwise
    /// it stores the customer, sets the bool and returns false.
    /// </summary>
    private bool CheckCustomer(Customer customer)
    {
        if (customer.currentStation != station)
            return true;

        myCustomer = customer;
        bool atLeastOne = false;
        foreach (var order in customer.Parameters.orderList)
        {
            if (services.Contains(order.service))
            {
                atLeastOne = true;
                break;
            }
        }

        animator.SetBool(hasServiceHash, atLeastOne);
        return false;

    }

    private void OnCustomerFinishWork(Customer customer)
    {
        if (CheckCustomer(customer)) return;
        
        animator.SetTrigger(stopHash);
    }

    private void OnDisable()
    {
        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
    }
    
}
