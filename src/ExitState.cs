/*
 * The customer's exit is announced on the first update, and its GameObject is then deactivated and
 * destroyed.
 */
using ELRENOR;
using UnityEngine;

public class ExitState : CharacterState
{
    public override void OnDeselected() { }
    public override void OnSelected() { }

    public override void update(float deltaTime)
    {
        // The cast yields null when the context is not a Customer.
        GameEventSystem.Events.customerExit.Invoke(_context as Customer);
        _context.gameObject.SetActive(false);
        Object.Destroy(_context.gameObject);
    }
}
