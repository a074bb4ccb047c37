/*
 * Customer state that moves a persistent customer from its current spawn station to another free
 * station with matching parameters. PrepareCustomer builds a shuffled list of candidates that
 * leaves out the current station. Update takes the first free candidate, frees the old station,
 * links the customer to the new one and switches to a move state. If no candidate is free, the
 * customer goes to the persistent-available state at its old station, so each update call ends in
 * a state change.
 */
using System.Collections.Generic;
using ELRENOR;
using MiveRix;

/// <summary>
/// The stateType makes the state machine create a ChangeSpawnStationState for this parameter.
/// </summary>
public class ChangeSpawnStationParam : AskForStationParam {
    public ChangeSpawnStationParam(CustomerParameters.Order order) : base(order) {
        stateType = typeof(ChangeSpawnStationState);
    }
}

public class ChangeSpawnStationState : AskForStationState {
    private List<Station> potentialStations;

    protected override void PrepareCustomer() {
        potentialStations = new List<Station>();
        
        PersistentCustomerSpawnStation lastStation = ((PersistentCustomer) _customer).SpawnStation;
        
        Station.GetMatchingStations(lastStation.parameters, potentialStations);
        
        // Taking out the current station keeps the customer from being sent to the station it
        // already holds.
        potentialStations.Remove(lastStation);
        
        THDebug.Shuffle(potentialStations);
    }

    public override void OnSelected() { }

    public override void OnDeselected() { }

    public override void update(float deltaTime) {
        // Walks the shuffled list from the end, so the station chosen is a random free one among
        // the matches.
        int index = potentialStations.Count;
        while (--index >= 0) {
            Station station = potentialStations[index];
            if (!station.IsFree()) continue;
            
            //Free last station
            ((PersistentCustomer) _customer).SpawnStation.FreeStation();

            //Link persistent customer to new spawn station
            ((PersistentCustomerSpawnStation) station).LinkPersistentCustomer((PersistentCustomer) _customer);
            
            //Move to found station
            MoveToParam moveToParam = new MoveToParam(station);
            _machine.changeState(moveToParam);
            return;
        }
        
        PersistentAvailableParam stateParam = new PersistentAvailableParam { SpawnStation = ((PersistentCustomer) _customer).SpawnStation };
        _machine.changeState(stateParam);
    }

    protected override void OnGotoStation() { }
}
