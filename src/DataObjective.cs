/*
 * Objective whose outcome is decided by a pluggable tracker asset. At each start of shift it
 * initializes itself, after delayBeforeStart milliseconds when a tracker is set and the delay is
 * positive. It then hands itself to the tracker, which reports progress and calls End. Disabling
 * shuts the tracker down and drops all event listeners.
 */
using System.Collections;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Events;


public class DataObjective : BaseObjective
{
	[Space(6)]
	[Header("Data Objective")]
	[SerializeField] private int delayBeforeStart;
	
	[NotNull("Missing object reference for property.")]
	public DataObjectiveTracker tracker;

	public override int MaxCount => tracker.MaxCount;

	protected override void OnEnable()
	{
		base.OnEnable();
		GameEventSystem.Events.startOfShift.AddListener(StartOfShift, this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (tracker)
			tracker.ShutDown();
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	private void StartOfShift(LevelComposition levelCompo)
	{
		if (tracker && delayBeforeStart > 0)
		{
			this.StartCoroutine(DelayedInit());
		}
		else
		{
			Initialize();
		}
	}

	private IEnumerator DelayedInit()
	{
		// delayBeforeStart is in milliseconds, e.g. 1500 waits 1.5 seconds.
		yield return new WaitForSeconds(delayBeforeStart / 1000f);
		Initialize();
	}

	protected override void Initialize()
	{
		base.Initialize();
		tracker.Init(this);
	}
}
