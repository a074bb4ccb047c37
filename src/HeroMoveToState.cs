/*
 * The hero moves with the base path-following state and raises events when it starts, stops,
 * arrives or fails to find a path.
 */
using System;
using ELRENOR;
using UnityEngine;

public class HeroMoveToState : MoveToState
{
	public override void begin()
	{
		// myParam is read here, before base.begin assigns it, so the start event can name the
		// destination before the path is built.
		myParam = baseParam as MoveToParam;
		GameEventSystem.Events.heroStartsMoving.Invoke(myParam._destination);
		base.begin();
	}

	public override void end()
	{
		base.end();
		GameEventSystem.Events.heroStoppedMoving.Invoke(myParam._destination);
	}

	protected override void Arrived()
	{
		base.Arrived();
		GameEventSystem.Events.heroArrivedAtDestination.Invoke(myParam._destination);
		_context.OnActionFinished();
	}

	protected override void OnMistake()
	{
		base.OnMistake();
		GameEventSystem.Events.heroMistake.Invoke(null);
	}

	public override Type GetStateType() => typeof(MoveToState);
}
