/*
 * Spawns one luggage at a time at the start of a conveyor path when a customer at the parent
 * station has luggage weighed. After a delay it moves the luggage point by point to the conveyor
 * point and hands it to the shared LuggageConveyor. A state field advanced in Update (None,
 * Spawned, Ready, Moving, then None) gates each step, and spawn requests are ignored unless the
 * state is None. Moving waits while the belt is broken or while other luggage on the shared
 * conveyor is nearer than the minimum distance for its side.
 */
using ELRENOR;
using UnityEngine;

public class ConveyorEntry : ELRENORMono
{
    [NotNull("Missing object reference for property.")]
    [SerializeField]
    protected Station parentStation;

    [Space(6f)]
    [SerializeField]
    protected ConveyorPoint[] path;

    [NotNull("Missing object reference for property.")]
    [SerializeField]
    protected ConveyorPoint conveyorPoint;

    [NotNull("Missing object reference for property.")]
    [SerializeField]
    protected Animator conveyorBackground;

    [Space(6f)]
    [SerializeField]
    protected int delay = 1000;

    [SerializeField]
    protected float luggageSpeed = 1.0f;

    [SerializeField]
    protected float minimalDistanceLeft;

    [SerializeField]
    protected float minimalDistanceRight;

    [Space(6f)]
    [SerializeField]
    protected bool drawGizmos;

    protected MovingLuggage currentLuggage;
    protected int currentDelay;
    protected LuggageState currentLuggageState = LuggageState.None;

    /// <summary>
    /// Toggled by the stationBreak and stationFixed events. The listeners take no argument, so no
    /// station filtering happens here.
    /// </summary>
    bool conveyorBeltBroken = false;

    new void OnEnable()
    {
        // Listeners added inside this context are registered for this object, which lets OnDisable
        // remove them with a single UnregisterFromAllEvents call.
        using (GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;
            events.customerLuggageWeighted.AddListener(OnCustomerLuggageWeighted);
            events.customerFinishedWork.AddListener(OnCustomerFinishedWorking);

            {
                events.stationFixed.AddListener(()=> conveyorBeltBroken = false);
                events.stationBreak.AddListener(()=> conveyorBeltBroken = true);
            }
        }

        // The belt animation runs only while luggage is in motion: MoveCurrentLuggage turns it on,
        // and arrival at conveyorPoint turns it off.
        conveyorBackground.enabled = false;
    }

    new void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
        // The Unity null check skips the Animator when it is missing or already destroyed.
        if (conveyorBackground)
        {
            conveyorBackground.enabled = false;
        }
    }

    protected void OnCustomerLuggageWeighted(Customer customer)
    {
        // Only the luggage of customers standing at this entry's own station is spawned.
        if (!customer || !customer.Luggage || customer.currentStation != parentStation)
            return;

        SpawnLuggage(customer.Luggage);
    }

    protected void OnCustomerFinishedWorking(Customer customer)
    {
        if (!customer || customer.currentOrder == null)
            return;

        // Re-raises the weighed event for luggage treatments; OnCustomerLuggageWeighted then
        // spawns the luggage only if the customer is at parentStation.
        if (customer.currentOrder.service is TreatmentWithLuggage)
        {
            GameEventSystem.Events.customerLuggageWeighted.Invoke(customer);
        }
        
    }
    
    protected void Update()
    {
        switch (currentLuggageState)
        {
            case LuggageState.Spawned:
                // The cast truncates, so a 16.7 ms frame removes 16 from the remaining delay.
                currentDelay -= (int)(Time.deltaTime * 1000);
                if (currentDelay <= 0)
                {
                    currentLuggageState = LuggageState.Ready;
                }
                break;

            case LuggageState.Ready:
                // Ready luggage retries every frame until the belt works and there is room.
                if (IsAbleToMove())
                {
                    MoveCurrentLuggage();
                }
                break;
        }
    }

    protected bool IsAbleToMove()
    {
        if (conveyorBeltBroken)
            return false;
        
        var movingLuggages = Singleton<LuggageConveyor>.Instance.GetMovingLuggages();

        Vector3 currentLuggagePosition = currentLuggage.transformCached.position;

        // Scans the shared conveyor's luggage backwards, and any single one closer than the side's
        // minimum blocks the move. Example: with minimalDistanceRight 2, luggage at x=1.5 blocks
        // current luggage at x=0 when y and z are equal.
        for (int luggageIndex = movingLuggages.Count; --luggageIndex >= 0;)
        {
            Vector3 luggagePosition = movingLuggages[luggageIndex].transformCached.position;

            float minDistance = (currentLuggagePosition.x < luggagePosition.x) ?  minimalDistanceRight : minimalDistanceLeft;

            if (Vector3.Distance(luggagePosition, currentLuggagePosition) < minDistance)
                return false;
        }
        return true;
    }

    protected void MoveCurrentLuggage()
    {
        // Starts the first segment from path[0] toward path[1]. OnMovingLuggageArrived then chains
        // each following segment.
        currentLuggage.SetPath(path[0], path[1], luggageSpeed, OnMovingLuggageArrived);
        currentLuggageState = LuggageState.Moving;
        conveyorBackground.enabled = true;
    }

    public void SpawnLuggage(Luggage luggage)
    {
        // Only one luggage per entry is handled; a request that comes while one is waiting or
        // moving is dropped, not queued.
        if(currentLuggageState != LuggageState.None)
        {
            return;
        }

        // The object is parented under the shared conveyor's transform and placed on the first
        // path point, using that point's rotator rotation.
        currentLuggage = luggage.InstantiateForConveyor(Singleton<LuggageConveyor>.Instance.transformCached);
        currentLuggage.transformCached.position = path[0].transformCached.position;
        currentLuggage.transformCached.localRotation = path[0].rotatorRotation;
        currentLuggageState = LuggageState.Spawned;
        currentDelay = delay;
    }

    protected void OnMovingLuggageArrived(MovingLuggage movingLuggage, ConveyorPoint arrivalPoint)
    {
        // Arriving at an intermediate point schedules the next segment. Arriving at conveyorPoint
        // passes the luggage to the shared conveyor and frees the entry for the next spawn.
        if (arrivalPoint != conveyorPoint)
        {
            movingLuggage.SetPath(arrivalPoint, GetNextPathPoint(arrivalPoint), luggageSpeed, OnMovingLuggageArrived);
        }
        else
        {
            Singleton<LuggageConveyor>.Instance.AddMovingLuggage(movingLuggage, conveyorPoint);
            currentLuggageState = LuggageState.None;
            currentLuggage = null;

            conveyorBackground.enabled = false;
        }
    }

    protected ConveyorPoint GetNextPathPoint(ConveyorPoint pathPoint)
    {
        // Returns the point after pathPoint. The loop stops one short of the end, so for the last
        // path point, or a point not in path, the target is conveyorPoint. Example: path [A,B],
        // arriving at B gives conveyorPoint.
        for (int pointIndex = 0; pointIndex < path.Length-1; ++pointIndex)
        {
            if (path[pointIndex] == pathPoint)
            {
                return path[pointIndex + 1];
            }
        }
        return conveyorPoint;
    }
    
    protected enum LuggageState
    {
        None,
        Spawned,
        Ready,
        Moving
    }
}
