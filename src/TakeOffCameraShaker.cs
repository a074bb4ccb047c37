/*
 * Camera shaker that stops on level clear or level finish, and waits out shake delays in
 * milliseconds through WaitForDurationInLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using ELRENOR;

using static ELRENOR.GameEventSystem;

public class TakeOffCameraShaker : CameraShaker
{
	protected override void InitEvents(EventHolder events)
	{
		base.InitEvents(events);

		events.onClearLevel.AddListener(StopShake);
		events.levelFinished.AddListener(StopShake);
	}

	protected override IEnumerator WaitForDelay(int timeInMili)
    {
        return new WaitForDurationInLevel(timeInMili);
    }
}
