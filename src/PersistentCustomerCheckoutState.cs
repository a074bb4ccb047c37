/*
 * Checks out a persistent customer's hearts one at a time at its spawn station, then reports that
 * all of them are done.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;

public class PersistentCustomerCheckoutState : CharacterState
{
    protected PersistentCustomerCheckoutParam myParams;
    protected PersistentCustomer _customer;

    public override void begin()
    {
        base.begin();

        myParams = baseParam as PersistentCustomerCheckoutParam;
        _customer = _context as PersistentCustomer;

        _customer.SetLookAt(_context.Character.transformCached.position + _customer.SpawnStation.customerPoints[0].WorldDirection, false);
        _customer.SetCurrentWaitingAnimation(_customer.SpawnStation.customerWaitingAnimation);

        StartCoroutine(CheckoutCoroutine());
    }

    IEnumerator CheckoutCoroutine()
    {
        yield return new WaitForSeconds(0.5f);

        var heartsToPop = _customer.mood.GetTotalHearts();

        // One event is sent per heart, spaced by the level-time duration from GameParameters. With
        // 3 hearts at 0.4 s each, the customer finishes after about 0.5 + 1.2 = 1.7 s. With no
        // hearts, it finishes right after the first wait.
        for (int i = 0; i < heartsToPop; i++)
        {
            GameEventSystem.Events.customerHeartCheckedout.Invoke(_customer);
            yield return new WaitForDurationInLevel(ScriptableObjectSingleton<GameParameters>.Instance.oneHeartCheckoutDuration);
        }

        _customer.OnAllHeartsCheckedOut();
    }

    public override void OnSelected()
    {
    }

    public override void OnDeselected()
    {
    }
}
