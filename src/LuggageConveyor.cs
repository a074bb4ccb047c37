/*
 * Spawns luggage on a chain of conveyor points and moves each piece from point to point until it
 * reaches the last point, where it is destroyed. Spawning runs only between start and end of shift
 * and pauses while the station is broken. The spawn timer is in milliseconds and is reset to a
 * value from spawnDelay after each spawn. Each piece is given a path with an arrival callback that
 * sets its next leg, so the conveyor links the legs while each piece handles its own per-frame
 * movement.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using Random = UnityEngine.Random;

public class LuggageConveyor : Singleton<LuggageConveyor>
{
	public float luggagesSpeed = 1;

	[SerializeField] protected ConveyorPoint[] conveyorPoints;
	[SerializeField] protected MovingLuggage[] luggagePrefabs;

	[MinMaxRange(0, 60000)]
	[SerializeField] protected ELRENOR.Core.MinMaxRangeInt spawnDelay;
	
	[Header("Debug")]
	[SerializeField] protected bool autoFillConveyorPoints;
	[SerializeField] protected bool drawGizmos;
	
	[SerializeField] protected bool spawnAutomatically = true;

	/// <summary>
	/// Milliseconds left before the next spawn; it starts at 0, so the first spawn comes on the
	/// first active frame.
	/// </summary>
	protected int spawnTimeDelay;
	protected List<MovingLuggage> movingLuggages = new List<MovingLuggage>();

	protected bool shouldUpdate;

	void OnEnable()
	{
		using (var context = GameEventSystem.Context(this))
		{
			var events = GameEventSystem.Events;
			events.startOfShift.AddListener(this.OnStartOfShift);
			events.endOfShift.AddListener(this.OnEndOfShift);
			events.stationBreak.AddListener(this.OnConveyorBreak);
			events.stationFixed.AddListener(this.OnConveyorFixed);
		}
	}


	protected void OnConveyorFixed()
	{
		shouldUpdate = true;
	}

	protected void OnConveyorBreak()
	{
		shouldUpdate = false;
	}

	protected void OnDisable()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	private void OnStartOfShift(LevelComposition levelCompo)
	{
		shouldUpdate = true;
	}

	private void OnEndOfShift()
	{
		shouldUpdate = false;
	}


	void Update()
	{
		if (!shouldUpdate)
		{
			return;
		}
		
		
		if (!spawnAutomatically)
		{
			return;
		}
		
		
		// At 60 fps each frame subtracts (int)(0.0167*1000) = 16 ms; the fraction is dropped.
		spawnTimeDelay -= (int)(Time.deltaTime * 1000);

		if (spawnTimeDelay <= 0)
		{
			SpawnRandomLuggage();
		}
	}

	public void SpawnRandomLuggage()
	{
		var movingLuggage = Instantiate(luggagePrefabs[Random.Range(0, luggagePrefabs.Length)], transformCached);
		// New pieces always start on the first leg, from point 0 to point 1, so at least two
		// points are required.
		SetupMovingLuggage(movingLuggage, conveyorPoints[0], conveyorPoints[1]);
		
		spawnTimeDelay = spawnDelay.Value;
	}

	public void AddMovingLuggage(MovingLuggage movingLuggage, ConveyorPoint entryPoint)
	{
		SetupMovingLuggage(movingLuggage, entryPoint, GetNextConveyorPoint(entryPoint));
	}

	protected void SetupMovingLuggage(MovingLuggage movingLuggage, ConveyorPoint p0, ConveyorPoint p1)
	{
		movingLuggage.transformCached.position = p0.transformCached.position;
		movingLuggage.SetPath(p0, p1, luggagesSpeed, this.OnMovingLuggageArrived);
		movingLuggages.Add(movingLuggage);
	}
	
	public void OnMovingLuggageArrived(MovingLuggage movingLuggage, ConveyorPoint conveyorPoint)
	{
		if (!movingLuggage || !conveyorPoint)
		{
			return;
		}
		
		// Reaching the last point ends the trip: the piece is removed from the list and destroyed.
		if(conveyorPoint == conveyorPoints[conveyorPoints.Length - 1])
		{
			movingLuggages.Remove(movingLuggage);
			Destroy(movingLuggage.gameObject);
			return;
		}

		var nextPoint = GetNextConveyorPoint(conveyorPoint);
		movingLuggage.SetPath(conveyorPoint, nextPoint, luggagesSpeed, this.OnMovingLuggageArrived);
	}

	protected ConveyorPoint GetNextConveyorPoint(ConveyorPoint conveyorPoint)
	{
		// The loop stops before the last index so that i+1 stays in range; a point not in the
		// array, or the last point itself, maps to the last point.
		for (int i = 0; i < conveyorPoints.Length - 1; i++)
		{
			if(conveyorPoints[i] == conveyorPoint)
				return conveyorPoints[i + 1];
		}
		
		return conveyorPoints[conveyorPoints.Length - 1];
	}

	public List<MovingLuggage> GetMovingLuggages()
	{
		// Returns the live list field, so callers see later additions and removals.
		return movingLuggages;
	}

	public void SetSpawnAutomatically(bool value)
	{
		spawnAutomatically = value;
	}
}
