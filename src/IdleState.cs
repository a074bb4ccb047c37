/*
 * A character entering idle turns to face Vector3.back from its position, and the idle can be
 * interrupted.
 */
using UnityEngine;

public class IdleState : CharacterState
{
	public override void begin()
	{
		_context.SetLookAt(_context.transform.position + Vector3.back);
		base.begin();
	}

	public override void OnDeselected() { }
	public override void OnSelected() { }
	public override bool IsInteruptible() => true;
}
