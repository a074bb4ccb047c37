/*
 * A customer waits at its current spot, showing a balloon for the station its order needs, until
 * the player sends it to a matching station. begin finds the best available station of the ordered
 * kind, builds the balloon from it, subscribes to click events and starts the mood countdown with
 * the current station's durations. While the customer's hand is up, clicks on stations or other
 * customers' balloons move it, swap it with another customer or make the station blink. update
 * handles a dead mood and keeps the balloon sprite in step with the best station. end sets
 * ignoreEvents first, so every click handler returns early while the state tears down.
 */
using System;
using ELRENOR;
using MiveRix;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;


public class AskForStationState : CharacterState
{
	protected AskForStationParam myParams;
	protected Customer _customer;
	/// <summary>
	/// True only while this state holds the hero's selection, so OnDeselected clears
	/// Hero.aCustomerIsSelected only when this customer had set it.
	/// </summary>
	protected bool selected;

	/// <summary>
	/// Reference to the station the balloon shows; update compares it by reference to notice when
	/// another station has become the best one.
	/// </summary>
	protected Station currentStationAsked;

	private bool ignoreEvents;

	protected override bool _usesMultiplier => true;

	public override void begin()
	{
		ignoreEvents = false;
		base.begin();
		myParams = baseParam as AskForStationParam;
		_customer = _context as Customer;

		// This must be set before PrepareCustomer, because the balloon is built from this
		// station's parameters.
		currentStationAsked = Station.GetBestAvailableStationWithParameters(myParams.order.station);
		PrepareCustomer();

		StationParameters stationParameters = _context.currentStation.parameters;
		_customer.mood.SetStateToBeforeMoodDropping(stationParameters.beforeCustomerMoodDroppingDuration, stationParameters.customerMoodDroppingDuration);

		if (!myParams.order.service.IsAutomatic)
		{
			GameEventSystem.Events.customerWaitingForHeroInteractionStart.Invoke(_customer);
		}
	}

	protected virtual void PrepareCustomer() {
		selected = false;
		// Persistent customers flagged DontRotateAskForStation keep their facing; every other
		// customer turns toward the camera.
		if (!(_customer is PersistentCustomer) || !((PersistentCustomer)_customer).DontRotateAskForStation)
		{
			_customer.SetLookAtCamera();
		}

		_customer.CreateStationBalloon(currentStationAsked.parameters);

		// The listeners are registered under this state's context, which end later passes to
		// UnregisterFromAllEvents.
		using (GameEventSystem.Context(this))
		{
			EventHolder Events = GameEventSystem.Events;
			Events.gameButtonClicked.AddListener(OnGameButtonClicked);
			Events.stationClicked.AddListener(StationClicked);
			Events.stationBalloonClicked.AddListener(OnStationBalloonClicked);
			Events.serviceBalloonClicked.AddListener(OnServiceBalloonClicked);
		}
	}
	
	private void OnServiceBalloonClicked(Customer arg0)
	{
		if (ignoreEvents)
			return;
		OnDeselected();
	}
	
	/// <summary>
	/// The steps run in order: the mood is refilled and frozen, OnGotoStation reads timeInState
	/// while it still measures the wait, and the old station is freed before the new one is
	/// reserved. The order's param is then enqueued before the machine switches to the move state,
	/// so it waits in the queue behind the move.
	/// </summary>
	public void GoToStation(Station station) {
		_customer.mood.RefillCurrentHeart();
		_customer.mood.FreezeMood();
		OnGotoStation();
		_customer.currentStation.FreeStation();
		station.ReserveStation(_customer);
		_customer.currentStation = station;

		_context.EnqueueStateParam(_customer.GetCurrentOrderParam());
		MoveToParam param = new MoveToParam(station);
		_machine.changeState(param);
		
		if (!myParams.order.service.IsAutomatic)
		{
			GameEventSystem.Events.customerWaitingForHeroInteractionStop.Invoke(_customer);
		}
	}

	public override void end()
	{
		ignoreEvents = true;
		base.end();
		OnDeselected();
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	private void OnGameButtonClicked(GameButton gameButton)
	{
		if (ignoreEvents)
			return;

		// Station clicks are left to StationClicked; a click on any other game button deselects
		// the customer.
		if (gameButton is Station)
		{
			return;
		}

		OnDeselected();
	}

	private bool Swap(Customer aCustomer)
	{
		return Customer.TryToSwapCustomersStations(_customer, aCustomer);
	}

	private void OnStationBalloonClicked(Customer aCustomer)
	{
		if (ignoreEvents)
			return;
		// A click on this customer's own balloon selects it. A click on another customer's
		// balloon, made while this one's hand is up, deselects this one and tries to swap the two
		// customers' stations; the other customer is deselected only when the swap succeeds.
		if (aCustomer == _customer)
		{
			OnSelected();
		}
		else if (_customer.handUp)
		{
			OnDeselected();
			if (Swap(aCustomer)) {
				aCustomer.OnDeselected();
			}
		}
	}

	protected void StationClicked(Station station)
	{
		if (ignoreEvents)
			return;
		if (station.GetOccupant() == _customer)
		{
			OnSelected();
		}
		else if (_customer.handUp)
		{
			Debug.Log("#input# Selected customer checks station");
			OnDeselected();
			// Only a station whose parameters are the very object the order names counts as a
			// match. A free match receives the customer, an occupied match is swapped with its
			// occupant and blinks if the swap fails, and any other station blinks.
			if (station.IsFree() && station.parameters == myParams.order.station)
			{
				Debug.Log("#input# Customer GoTo Station");
				GoToStation(station);
			}
			else if(station.IsOccupied() && station.parameters == myParams.order.station)
			{
				if (!Swap(station.GetOccupant()))
				{
					station.ErrorBlink();
				}
			}
			else
			{
				station.ErrorBlink();
			}
		}
	}

	protected virtual void OnGotoStation() {
		// timeInState is in milliseconds scaled by the time multiplier. With timeForQuickAssign at
		// 2000, a customer sent at 1500 ms raises quickAssign, and one sent at 2500 ms does not.
		if (timeInState < ScriptableObjectSingleton<GameParameters>.Instance.timeForQuickAssign)
		{
			GameEventSystem.Events.quickAssign.Invoke(_customer);
		}
		_customer.Character.PlaySFX(_customer.Character.voicePack.sendCustomerToStation);
	}

	public override void OnDeselected()
	{
		// Guarded so that deselecting an unselected customer leaves the hero flag set by another
		// customer untouched.
		if (selected)
		{
			Hero.Instance.aCustomerIsSelected = false;
			Debug.Log("#input# Customer Deselected");
		}
		selected = false;
		_customer.OnDeselected();
	}
    
	public override void OnSelected()
	{
		if (selected)
			return;
		selected = true;
		_customer.OnSelected();
		Hero.Instance.aCustomerIsSelected = true;
		Hero.Instance.SelectedCustomer = _customer;
		Debug.Log("#input# Customer Selected");
	}

	public override void update(float deltaTime)
	{
		// A dead mood takes priority over the balloon refresh; base.update still runs in both
		// branches to advance timeInState.
		if (_customer.mood.IsDead())
		{
			OnDeselected();
			_customer.OnMoodDeadWhileAsking();
		}
		else if (_customer.Character.HasBalloon())
		{
			// The best station is queried again each update, so the balloon can switch as stations
			// become free or busy.
			Station stationAsked = Station.GetBestAvailableStationWithParameters(myParams.order.station);
			if (stationAsked != currentStationAsked)
			{
				currentStationAsked = stationAsked;
				_customer.Character.GetBalloon().ChangeBalloonDisplayedSprite(currentStationAsked.parameters.balloonSprite);
			}
		}
		base.update(deltaTime);
	}
}
