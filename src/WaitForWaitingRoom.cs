/*
 * Holds a customer in a full waiting room until a set time passes or another customer spawns, then
 * finishes the action. While it waits, the customer uses the room's extra waiting animation and
 * luggage point when one is set, and end moves the luggage back to the right hand.
 */
using ELRENOR;
using System.Collections;

class WaitForWaitingRoom : CharacterState
{
    Customer _customer;

    public override void OnSelected()
    {
       
    }

    public override void OnDeselected()
    {
        
    }

    public override void begin()
    {
        _customer = _context as Customer;

        base.begin();

        WaitForWaitingRoomParams param = baseParam as WaitForWaitingRoomParams;

        var waitingRoom = Singleton<WaitingRoom>.Instance;

        if (waitingRoom.extraCustomerLuggagePoint)
        {
			_customer.SetCurrentWaitingAnimation(waitingRoom.extraCustomerWaitingAnimation);
            _customer.ChangeLuggageParent(waitingRoom.extraCustomerLuggagePoint);
        }

        using (GameEventSystem.Context(this))
        {
            // Any newly spawned customer makes this one leave early.
            GameEventSystem.Events.customerSpawned.AddListener(OnNewCustomer);
        }

        StartCoroutine(WaitABit(param.waitTime));
    }

    void OnNewCustomer(Customer arg0)
    {
        Leave();
    }

    IEnumerator WaitABit(int waitTime)
    {
        // The room-full event fires before the wait starts.
        GameEventSystem.Events.waitingRoomFull.Invoke(_customer);

        yield return new WaitForDurationInLevel(waitTime);

        Leave();
    }

    public override void end()
    {
        base.end();

        //this is to avoid losing the luggage on parent destroy
        if (_customer.gameObject.activeInHierarchy)
        {
            _customer.ChangeLuggageParent(_customer.Character.rightHand, 1);
        }

        // Removes every listener registered under this state's context, including the spawn
        // listener.
        GameEventSystem.UnregisterFromAllEvents(this);
    }
    
    void Leave()
    {
        _context.OnActionFinished();
    }
}
