/*
 * A character making a mistake turns to face Vector3.back. When nothing is queued, it plays the
 * mistake trigger and switches to idle; otherwise it stays until the queue moves on.
 */
using UnityEngine;

public class MistakeState : CharacterState
{
	public override void begin()
	{
		base.begin();
		_context.SetLookAt(_context.transform.position + Vector3.back);
		if (_context.StateQueueCount() > 0)
		{
			return;
		}
		_context.Character.AnimatorSetTrigger("mistake");
		_context.Machine.changeState<IdleState>();
	}

	public override void OnDeselected() { }
	public override void OnSelected() { }
	public override bool IsInteruptible() => true;
}
