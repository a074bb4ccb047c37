/*
 * Tracker that sums how far the hero travels while moving and ends the objective once the sum
 * exceeds distance, with success for MoveAtLeast and failure for DontMoveMore. A coroutine on the
 * hero runs between the start-moving and stop-moving events and reports the sum as a ratio clamped
 * to 0..1.
 */
using System.Collections;
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;


internal class DistanceTracker : DataObjectiveTracker
{
	[SerializeField] private ConditionType successCondition; 
	[SerializeField] private float distance;

	public enum ConditionType
	{
		DontMoveMore, MoveAtLeast
	}

	private Coroutine movingCoroutine;
	private float totalDistance;
	private Hero hero;

	protected override void InitInternal()
	{
		totalDistance = 0;
		// A non-positive distance becomes 0.001, so the ratio never divides by zero and almost any
		// movement ends the objective.
		if (distance <= 0)
			distance = 0.001f;
		hero = Hero.Instance;

		using (GameEventSystem.RegisteringContext context = GameEventSystem.Context(this))
		{
			EventHolder evt = (EventHolder)context;
			evt.heroStartsMoving.AddListener(OnStartMoving);
			evt.heroStoppedMoving.AddListener(OnStopMoving);
		}
	}

	private void OnStartMoving(ICharacterDestination destination)
	{
		hero.StopAndStartCoroutine(ref movingCoroutine, Moving());
	}

	private IEnumerator Moving()
	{
		while (true)
		{
			Vector3 currentPosition = hero.transform.position;
			yield return null;
			// Adds the distance covered in one frame: the position before the yield minus the
			// position after it.
			currentPosition -= hero.transform.position;
			totalDistance += currentPosition.magnitude;

			// E.g. distance 4 with 3.9 covered: a 0.2 step brings the sum to 4.1 and ends the
			// objective.
			if(totalDistance > distance)
			{
				End(successCondition == ConditionType.MoveAtLeast);
			}

			owner.SetProgress(Mathf.Clamp01(totalDistance / distance));
		}
	}

	private void OnStopMoving(ICharacterDestination destination)
	{
		hero.DestroyCoroutine(ref movingCoroutine);
	}

	public override void ShutDown()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
		hero.DestroyCoroutine(ref movingCoroutine);
	}
}
