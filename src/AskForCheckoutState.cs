/*
 * Keeps a customer waiting at the checkout. begin shows the station balloon, starts the mood
 * countdown from CheckoutStation parameters, turns the customer to the camera, moves luggage to
 * the luggage point when there is a current station, and raises customerAskCheckout. update
 * watches the mood. Once it is dead, the customer is taken out of the checkout queue, its queued
 * states are cleared and it walks to the farthest exit.
 */
using ELRENOR;
using UnityEngine;

public class AskForCheckoutState : CharacterState
{
  protected Customer _customer;

  public override void begin()
  {
    base.begin();
    _customer = _context as Customer;
    StationParameters parameters = CheckoutStation.Instance.parameters;
    _customer.CreateStationBalloon(parameters);
    _customer.mood.SetStateToBeforeMoodDropping(parameters.beforeCustomerMoodDroppingDuration, parameters.customerMoodDroppingDuration);
    _customer.SetLookAtCamera();
    Station station = _customer.currentStation;
    if (station)
    {
      _customer.ChangeLuggageParent(station.luggagePoint, 0);
    }
    GameEventSystem.Events.customerAskCheckout.Invoke(_customer);
  }

  public override void OnDeselected()
  {
  }

  public override void OnSelected()
  {
  }

  public override void update(float deltaTime)
  {
    if (_customer.mood.IsDead())
    {
      CheckoutStation.Instance.RemoveCustomerFromQueue(_customer);
      _context.ClearStateQueue();
      MoveToParam moveToParam = new MoveToParam(new NavmeshPoint(CustomerSpawner.GetFarthestExitPoint(_context, true), NavmeshPoint.SpaceParam.WorldSpace));
      _machine.changeState(moveToParam);
    }
  }
}
