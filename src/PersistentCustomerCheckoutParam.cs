/*
 * Carries no data; its base type ties it to PersistentCustomerCheckoutState.
 */
using ELRENOR.Core;

public class PersistentCustomerCheckoutParam : ParamForState<PersistentCustomerCheckoutState>
{
}
