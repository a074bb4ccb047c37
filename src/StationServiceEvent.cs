using ELRENOR;

/// <summary>
/// Event raised when a station fixes something.
/// </summary>
public class StationServiceEvent : GameEvent<StationServiceData> {
}

/// <summary>
/// The class containing all the relevant data for the StationServiceEvent.
/// </summary>
public class StationServiceData {
	/// <summary>
	/// Carries the station and the service it performed.
	/// </summary>
	public StationServiceData(Station station, Service service) {
		this.Station = station;
		this.Service = service;
	}

	public Station Station;
	public Service Service;
}
