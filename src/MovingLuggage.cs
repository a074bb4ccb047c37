using System;
using UnityEngine;

/// <summary>
/// Moves at constant speed along one segment, then stops and reports arrival through the callback;
/// the owner sets the next segment.
/// </summary>
public class MovingLuggage : ELRENOR.ELRENORMono
{
	protected ConveyorPoint from;
	protected ConveyorPoint to;

	protected Action<MovingLuggage, ConveyorPoint> OnArrived;

	protected float distance;
	protected float traveledDistance;
	protected float speed;
	protected bool shouldUpdate;

	void Awake()
	{
		StopMoving();
	}

	void OnEnable()
	{
		using (var context = ELRENOR.GameEventSystem.Context(this))
		{
			var events = ELRENOR.GameEventSystem.Events;

			events.stationBreak.AddListener(StopMoving);
			// Resumes the current segment without resetting traveled distance, so luggage
			// continues where it stopped.
			events.stationFixed.AddListener(() => { shouldUpdate = from != null && to != null && traveledDistance < distance; });
		}
	}

	void OnDisable()
	{
		ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
	}

	void Update()
	{
		if (!shouldUpdate)
		{
			return;
		}
		
		// The lerp factor goes slightly past 1 on the last frame; Vector3.Lerp clamps it, so the
		// object lands exactly on the target.
		traveledDistance += Time.deltaTime * speed;
		
		//we lerp the position of the object between our two points
		transformCached.position = Vector3.Lerp(from.position, to.position, traveledDistance / distance);
		transformCached.localRotation = Quaternion.Lerp(from.rotatorRotation, to.rotatorRotation, traveledDistance / distance);
		
		//if we arrived at destination
		if (traveledDistance >= distance)
		{
			//the object won't move anymore
			StopMoving();
			
			//we preform and event, often to say we reached our end
			OnArrived(this, to);
		}
	}

	/// <summary>
	/// Each call restarts at zero distance from the given start point, whatever the current
	/// position.
	/// </summary>
	public void SetPath(ConveyorPoint from, ConveyorPoint to, float speed, Action<MovingLuggage, ConveyorPoint> OnArrived)
	{
		this.from = from;
		this.to = to;

		this.speed = speed;

		this.OnArrived = OnArrived;
		
		StartMoving();
	}

	public bool IsMoving()
	{
		return shouldUpdate;
	}
	
	public void StopMoving()
	{
		shouldUpdate = false;
	}
	
	public void StartMoving()
	{
		// Missing endpoints leave the luggage still instead of moving toward null.
		if (!from || !to)
		{
			StopMoving();
			return;
		}
		
		//we find how far away are our two points.
		distance = Vector3.Distance(from.position, to.position);

		//we ensure that we start at 0 traveled distance
		traveledDistance = 0;

		shouldUpdate = true;
	}
}
