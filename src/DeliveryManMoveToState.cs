/*
 * A delivery man moves like any character and reports the action finished on arrival; GetStateType
 * reports MoveToState.
 */
using System;
using ELRENOR;
using UnityEngine;

public class DeliveryManMoveToState : MoveToState
{
    protected DeliveryMan _deliveryMan;

    protected override void Arrived()
    {
        base.Arrived();
        _context.OnActionFinished();
    }

    public override void begin()
    {
        base.begin();
        // This cast runs after base.begin, so _deliveryMan is still unset if arrival happens
        // during begin.
        _deliveryMan = _context as DeliveryMan;
    }

    public override Type GetStateType() => typeof(MoveToState);
}
