/*
 * A customer waits in a checkout queue built from linked spots. begin first moves the customer to
 * the farthest free spot ahead, then comes back into this state for that spot through a move. Once
 * no better spot remains, it announces the position and starts the mood countdown, and only the
 * front spot (nextSpot null) listens for checkout finishing. Finished checkout pops the hearts one
 * by one and leaves happy, while a dead mood in update leaves angry. Leave clears the queue,
 * unregisters events, frees the spot and walks to an exit.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;

public class CustomerCheckoutState : CharacterState
{
	protected CustomerCheckoutParam myParams;
	protected Customer _customer;

	public override void begin()
	{
		base.begin();
		myParams = baseParam as CustomerCheckoutParam;
		_customer = _context as Customer;

		// Any context that is not a Customer has its action finished at once, and the state does
		// nothing more.
		if (_customer == null)
		{
			Debug.LogError("Entering the Customer State 'CustomerCheckoutState' not as a Customer.");
			_context.OnActionFinished();
			return;
		}
		
		// GetBetterSpot walks forward while the next spot is free. From spot A, with B free and C
		// occupied, it returns B.
		CheckoutStation.Spot callSpot = GetBetterSpot(myParams.spot);
		if (callSpot != myParams.spot)
		{
			MoveToNextSpot(callSpot);
			return;
		}

		GameEventSystem.Events.checkoutPositionReached.Invoke(_customer);
		
		_customer.mood.SetStateToBeforeMoodDropping(CheckoutStation.Instance.parameters.beforeCustomerMoodDroppingDuration, CheckoutStation.Instance.parameters.customerMoodDroppingDuration);
		if (myParams.spot.nextSpot == null)
		{
			// The listener is registered with this state as owner, so UnregisterEvents in end or
			// Leave removes it.
			GameEventSystem.Events.customerCheckoutFinished.AddListener(OnCustomerCheckoutFinished, this);
		}
	}

	private void UnregisterEvents()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	public override void end()
	{
		base.end();
		UnregisterEvents();
	}

	public override void OnDeselected() { }
	public override void OnSelected() { }

	protected CheckoutStation.Spot GetBetterSpot(CheckoutStation.Spot currentSpot)
	{
		if (currentSpot.nextSpot == null)
			return currentSpot;
		
		return currentSpot.nextSpot.IsFree() ? GetBetterSpot(currentSpot.nextSpot) : currentSpot;
	}

	public void MoveToNextSpot(CheckoutStation.Spot spot)
	{
		// The old spot is freed before the new one is reserved. The new checkout param is queued
		// behind a move to the checkout station, so the customer re-enters this state for the new
		// spot after walking.
		myParams.spot.FreeSpot();
		spot.ReserveSpot(_customer);
		CustomerCheckoutParam param = new CustomerCheckoutParam(spot);
		_context.EnqueueStateParam(param);
		MoveToParam checkoutParam = new MoveToParam(CheckoutStation.Instance);
		_machine.changeState(checkoutParam);
		
		GameEventSystem.Events.customerMovesToNextCheckoutPoint.Invoke(_customer);
	}

	private IEnumerator CheckoutCoroutine()
	{
		// The heart count is read once. Three hearts raise three heart events, each followed by a
		// wait of oneHeartCheckoutDuration in level time, before Leave(false).
		int heartsToPop = _customer.mood.GetTotalHearts();

		for (int i = 0; i < heartsToPop; i++)
		{
			GameEventSystem.Events.customerHeartCheckedout.Invoke(_customer);
			yield return new WaitForDurationInLevel(ScriptableObjectSingleton<GameParameters>.Instance.oneHeartCheckoutDuration);
		}

		Leave(false);
	}

	private void OnCustomerCheckoutFinished()
	{
		// The mood is frozen before the heart countdown begins.
		_customer.mood.FreezeMood();
		StartCoroutine(CheckoutCoroutine());
	}

	public override void update(float deltaTime)
	{
		if (_customer.mood.IsDead())
		{
			Leave(true);
		}
	}

	protected void Leave(bool isAngry)
	{
		// The queue is cleared so that no queued state follows the exit move. CustomerSpawner
		// picks the exit point from the context and the isAngry flag.
		_context.ClearStateQueue();
		UnregisterEvents();

		myParams.spot.FreeSpot();

		if (isAngry)
		{
			GameEventSystem.Events.customerLeavesCheckout.Invoke(_customer);
		}
		else
		{
			GameEventSystem.Events.customerCheckout.Invoke(_customer);
		}

		NavmeshPoint endMoveToPoint = new NavmeshPoint(CustomerSpawner.GetFarthestExitPoint(_context, isAngry), NavmeshPoint.SpaceParam.WorldSpace);
		MoveToParam moveParams = new MoveToParam(endMoveToPoint);
		_machine.changeState(moveParams);
	}
}
