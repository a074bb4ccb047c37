/*
 * Prioritized rule asset that subclasses apply to a Customer through FulFill.
 */
using UnityEngine;

public abstract class CustomerConstraint : ScriptableObject
{
    public int priority;

    public abstract void FulFill(Customer customer);
}
