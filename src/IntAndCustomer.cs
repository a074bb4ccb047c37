/// <summary>
/// Struct pairing an int service-chain combo value with a Customer.
/// </summary>
public struct IntAndCustomer
{
    public int serviceChainCombo;
    public Customer customer;
}
