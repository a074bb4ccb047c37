/*
 * Customers move through the base path-following state with extra hooks. begin clears the waiting
 * animation, and starting to move puts the luggage in the right hand. Arrival at a station sets
 * that station's waiting animation and hangs the luggage on the current station's luggage point.
 * The arrival event, the station notification and OnActionFinished are held back while a cinematic
 * plays, and update polls until the cinematic ends.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using ELRENOR;
using MiveRix;

public class CustomerMoveToState : MoveToState
{
	protected Customer _customer;
    protected bool delayedArrived;
	protected override void Arrived()
	{
        base.Arrived();
		// The destination may be something other than a Station. station is then null and the
		// station steps are skipped, but the arrival event still fires with a null station.
		Station station = myParam._destination as Station;

		if (station)
		{
			_customer.SetCurrentWaitingAnimation(station.customerWaitingAnimation);
			// The luggage point comes from the context's currentStation, which GoToStation sets to
			// the destination before the move starts.
			_customer.ChangeLuggageParent(_context.currentStation.luggagePoint, 0);
		}

        // Luggage and the waiting animation are set straight away, but the arrival is announced, the
        // station notified and the action finished only once the cinematic is over.
        if (ELRENOR.Singleton<LevelScheduler>.Instance.IsPlayingCinematic())
        {
            delayedArrived = true;
            return;
        }

		GameEventSystem.Events.customerArrivesAtStation.Invoke(new CustomerStationData(_customer, station));
		if (station)
		{
			station.CustomerHasArrived(_customer);
		}
        _context.OnActionFinished();
    }

    public override void begin()
	{
		
		_customer = _context as Customer;
        // _customer and delayedArrived must be set before base.begin, because base.begin can call
        // Arrived at once when the start and end positions are equal.
        delayedArrived = false;
        base.begin();
        _customer.SetCurrentWaitingAnimation(null, false);
	}

	protected override void OnStartMoving()
	{
		base.OnStartMoving();
		GameEventSystem.Events.customerStartedMoving.Invoke(_customer);
		_customer.ChangeLuggageParent(_customer.Character.rightHand, 1);
        
	}

	private void clientStartsMoving(ICharacterDestination myParamDestination)
	{
	}

    public override void update(float deltaTime)
    {
        // While arrival is pending, base.update is skipped, so the customer stays still until the
        // cinematic ends.
        if (delayedArrived)
        {
            if (ELRENOR.Singleton<LevelScheduler>.Instance.IsPlayingCinematic())
                return;
            delayedArrived = false;
            Station station = myParam._destination as Station;
            GameEventSystem.Events.customerArrivesAtStation.Invoke(new CustomerStationData(_customer, station));
            if (station)
            {
                station.CustomerHasArrived(_customer);
            }
            _context.OnActionFinished();
        }
        else
        {
            base.update(deltaTime);
        }
    }

    public override Type GetStateType() => typeof(MoveToState);
}
