/*
 * Invokes UnityEvents set in the inspector at points in a shift's level time. Each start of shift
 * launches one coroutine per fixed trigger and per random trigger. It also feeds a
 * MultipleAppearanceParameters schedule whose shows call the repetitive events in turn. Times are
 * counted from the start of the level or, when timeFromEnding is set, back from the balancing's
 * serviceDuration. Listening starts on enable and stops on disable.
 */
using System;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class LevelTimeTrigger : ELRENORMono
{
	[Serializable]
	public class FixedTimeTrigger
	{
		[Space(6)]
		[Tooltip("Time (in level time) at which the functions will be called.")]
		public int time;

		[Tooltip("false: The time is from the begining of the level.\n" +
			   "true:  The time is from the ending of the level (ex: level finishes at 10 000, time is 2000, the event will be triggered at 8000)")]
		public bool timeFromEnding;

		[Space(6)]
		[Tooltip("Functions to call when the level time is reached.")]
		public UnityEvent OnReachedLevelTime;

		public string name = "TimeTrigger";

		/// <summary>
		/// Each trigger owns its own wait object, so triggers wait independently of each other.
		/// </summary>
		protected readonly PausableWaitForLevelTime waitForTime = new PausableWaitForLevelTime();
		public System.Collections.IEnumerator WaitCoroutine(LevelBalancing levelBalancing)
		{
            // Wait in level time
            int timeInLevelTime;
            if (timeFromEnding)
			{
				// Example: serviceDuration 60000 and time 15000 give 45000. A time larger than the
				// service duration gives a negative value, and the event fires at once.
				timeInLevelTime = levelBalancing.serviceDuration - time;
			}
			else
			{
				timeInLevelTime = time;
			}
			// A zero or negative time skips the wait, so the event fires right at shift start.
			if (timeInLevelTime > 0)
			{
				yield return waitForTime.Set(timeInLevelTime);
			}

			OnReachedLevelTime.Invoke();
		}
	}

	[Serializable]
	public class RandomTimeTrigger
	{
		[Space(6)]
		[Tooltip("Time (in level time) from which the functions can be called.\n" +
			"The functions will be called 1 time between 'from' and 'to'.")]
		public int from;

		[Tooltip("Time (in level time) until which the functions can be called.\n" +
			"The functions will be called 1 time between 'from' and 'to'.")]
		public int to;

		[Tooltip("false: The time is from the begining of the level.\n" +
			   "true:  The time is from the ending of the level (ex: level finishes at 10 000, time is 2000, the event will be triggered at 8000)")]
		public bool timeFromEnding;

		[Space(6)]
		[Tooltip("Functions to call when the level time is reached.")]
		public UnityEvent OnReachedLevelTime;

		public string name = "TimeTrigger";

		protected readonly PausableWaitForLevelTime waitForTime = new PausableWaitForLevelTime();
		public System.Collections.IEnumerator WaitCoroutine(LevelBalancing levelBalancing)
		{
			// Wait in level time
			int randomTimeInLevelTime;
			if (timeFromEnding)
			{
				// Example: serviceDuration 60000, from 20000 and to 10000 give Range(40000,
				// 50000), a point between 20000 and 10000 before the end.
				randomTimeInLevelTime = UnityEngine.Random.Range(levelBalancing.serviceDuration-from, levelBalancing.serviceDuration-to);
			}else{
				// The int overload of Range excludes its upper bound: from 1000 and to 5000 yield
				// 1000 to 4999.
				randomTimeInLevelTime = UnityEngine.Random.Range(from, to);
			}
			if (randomTimeInLevelTime > 0)
			{
				yield return waitForTime.Set(randomTimeInLevelTime);
			}
			OnReachedLevelTime.Invoke();
		}
	}

	//  Fixed events
	public FixedTimeTrigger[] fixedTimeTriggers;

	//  Randomized events
	public RandomTimeTrigger[] randomTimeTriggers;

	//  Repetitive events
	public UnityEvent[] multipleAppearenceEvents;
	public MultipleAppearanceParameters multipleAppearance;
	int multipleAppearanceIndex;

	private void OnEnable()
	{
		GameEventSystem.Events.startOfShift.AddListener(OnStartOfShift, this);
	}

	private void OnDisable()
	{
		// This only removes the listener; it does not stop coroutines that have already started.
		GameEventSystem.Events.startOfShift.RemoveListener(OnStartOfShift);
	}

	protected void OnStartOfShift(LevelComposition levelCompo)
	{
		// Fixed events
		foreach (var t in fixedTimeTriggers)
		{
			// Every start of shift starts fresh coroutines that recompute their times, so random
			// triggers draw a new time for each shift.
			StartCoroutine(t.WaitCoroutine(levelCompo.balancing));
		}

		// Randomized events
		foreach (var t in randomTimeTriggers)
		{
			StartCoroutine(t.WaitCoroutine(levelCompo.balancing));
		}

		// Repetitive events
		if (multipleAppearance.Count > 0 && multipleAppearenceEvents != null && multipleAppearenceEvents.Length > 0)
		{
			// Restarts the cycle so each shift begins with the first event.
			multipleAppearanceIndex = 0;
			// Removing the handler before adding it keeps a single subscription across shifts.
			// Only show is subscribed here, so if nothing else subscribes to hide, Tick sets the
			// duration to zero and never waits for a hide.
			multipleAppearance.show -= ShowNextMultipleAppearanceEvent;
			multipleAppearance.show += ShowNextMultipleAppearanceEvent;
			StartCoroutine(multipleAppearance.Tick(levelCompo.balancing.serviceDuration));
		}
	}

	private void ShowNextMultipleAppearanceEvent()
	{
		// The index grows by one per show, so successive appearances reach successive entries as
		// chosen by the Modulo extension; with 3 appearances the indices passed are 0, 1 and 2.
		multipleAppearenceEvents.Modulo(multipleAppearanceIndex++).Invoke();
	}

	protected readonly PausableWaitForLevelTime waitForTime = new PausableWaitForLevelTime();
}
