/*
 * Creates a hidden mood canvas at the customer's mood anchor and adds mood event listeners before
 * the base initialisation runs. When this customer's heart reaches the score while the mood state
 * is Golden, it raises the golden-mood checkout event.
 */
using System.Collections;
using UnityEngine;

public class CustomerMoodUIPresent : CustomerMoodUI
{
    public override IEnumerator Init()
    {
        // The canvas takes the anchor's x and y at z 0 and is then pushed 0.1 along z; it starts
        // disabled.
        parentCanvas = PlaneProjHelper.AddMoodCanvas(new Vector3(moodUIAnchor.position.x, moodUIAnchor.position.y, 0f));
        parentCanvas.transform.position += new Vector3(0f, 0f, 0.1f);
        parentCanvas.name = customerMood.name + " Mood Canvas";
        parentCanvas.enabled = false;


        InitForCurrentMood();

        // The base enumerator is returned for the caller to run once the canvas and listeners
        // exist.
        return base.Init();
        
    }

    public void InitForCurrentMood()
    {
        ELRENOR.GameEventSystem.Events.customerCheckout.AddListener(OnCustomerCheckout, false);
        ELRENOR.GameEventSystem.Events.customerHeartCheckedout.AddListener(OnCustomerHeartPoppedToScore, this);
        ELRENOR.GameEventSystem.Events.moodDecreased.AddListener(OnMoodDecreased, this);
    }

    private void OnMoodDecreased(Customer customer) {
        if (customer != customerMood.GetCustomer())
        {
            return;
        }
    }

    void OnCustomerCheckout(Customer arg0)
    {
        if (arg0 != customerMood.GetCustomer())
        {
            return;
        }
    }
    void OnCustomerHeartPoppedToScore(Customer customer)
    {
        if (customer != customerMood.GetCustomer())
        {
            return;
        }

        // Only the Golden state raises the event; every other state passes silently.
        if (customer.mood.currentState == CustomerMood.State.Golden)
        {
            ELRENOR.GameEventSystem.Events.checkedOutGoldenMood.Invoke();
        }
    }
}
