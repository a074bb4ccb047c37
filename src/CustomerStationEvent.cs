using ELRENOR;

/// <summary>
/// Event raised when the customer arrives at a station.
/// </summary>
public class CustomerStationEvent : GameEvent<CustomerStationData> {
}

/// <summary>
/// The class containing all the relevant data for the CustomerStationEvent.
/// </summary>
public class CustomerStationData {
	/// <summary>
	/// Carries the customer and the station they reached.
	/// </summary>
	public CustomerStationData(Customer customer, Station station) {
		this.Customer = customer;
		this.Station = station;
	}

	public Customer Customer;
	public Station Station;
}
