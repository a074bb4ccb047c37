using ELRENOR;

/// <summary>
/// Event raised when the customer begins a new order and requests ingredients for their new order.
/// </summary>
public class CustomerNextOrderEvent : GameEvent<CustomerNextOrderData> {
}

/// <summary>
/// The class containing all the relevant data for the CustomerNextOrderEvent.
/// </summary>
public class CustomerNextOrderData {
	/// <summary>
	/// Carries the customer and the index of the order they have just started.
	/// </summary>
	public CustomerNextOrderData(Customer customer, int orderIndex) {
		Customer = customer;
		OrderIndex = orderIndex;
	}

	public Customer Customer;
	public int OrderIndex;
}
