/*
 * State for a persistent customer back at its spawn station. It links the customer to the station,
 * turns it toward the station's first customer point, sets the station's waiting animation and
 * validates the current order.
 */
using UnityEngine;

public class PersistentBackToStationState : CharacterState
{
    protected PersistentCustomer _customer;

    public override void begin()
    {
        _customer = _context as PersistentCustomer;

        _customer.SpawnStation.LinkPersistentCustomer(_customer);
        _customer.SetLookAt(_context.Character.transformCached.position + _customer.SpawnStation.customerPoints[0].WorldDirection, false);
        _customer.SetCurrentWaitingAnimation(_customer.SpawnStation.customerWaitingAnimation);
        _customer.ValidateCurrentOrder();
    }

    public override void OnSelected()
    {
    }

    public override void OnDeselected()
    {
    }
}
