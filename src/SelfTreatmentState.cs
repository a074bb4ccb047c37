/*
 * State in which a customer performs the work animation for its own order, then gains mood and
 * validates the order.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class SelfTreatmentState : CharacterState
{
    protected SelfTreatmentParam myParams;
    protected Customer _customer;

    public override void begin()
    {
        base.begin();

        myParams = baseParam as SelfTreatmentParam;
        _customer = _context as Customer;

        // The station's version of the service, found by name, is used first. Without a station or
        // a matching service, the animation from the order's service is used.
        var stationService = _customer.currentStation ? _customer.currentStation.GetServiceByName(myParams.order.service.name) : null;

        TimedAnimation anim = stationService ? stationService.customerWorkAnimation : myParams.order.service.customerWorkAnimation;

        _customer.mood.FreezeMood();

        ELRENOR.GameEventSystem.Events.customerStartedWork.Invoke(new CustomerAndAnimation { animation = anim, customer = _customer });

        StartCoroutine(Play(anim));
    }

    IEnumerator Play(TimedAnimation animation)
    {
        // The event, the mood gain and the order validation all wait until the animation coroutine
        // completes.
        yield return animation.PlayOn(_context.Character);

        ELRENOR.GameEventSystem.Events.customerFinishedWork.Invoke(_customer);

        // Only non-automatic services grant one point of station mood.
        if (!_customer.currentOrder.service.IsAutomatic)
        {
            _customer.mood.IncreaseMood(CustomerMood.MoodSource.Station, 1);
        }
        _customer.ValidateCurrentOrder();
    }

    public override void OnDeselected()
    {
    }

    public override void OnSelected()
    {
    }
}
