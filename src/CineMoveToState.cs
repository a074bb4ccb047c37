/*
 * This move state for cinematics finishes as soon as it has no path or no cinematic is playing; on
 * arrival it reports the action finished and ends itself.
 */
using ELRENOR;
using UnityEngine;

public class CineMoveToState : MoveToState {

	public override void update(float deltaTime)
	{
		if (agentPath == null || !Singleton<LevelScheduler>.Instance.IsPlayingCinematic())
		{
			Arrived();
			return;
		}
		base.update(deltaTime);
	}

	protected override void Arrived() {
		base.Arrived();
		_context.OnActionFinished();
		end();
	}
}
