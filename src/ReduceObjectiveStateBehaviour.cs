using UnityEngine;

public class ReduceObjectiveStateBehaviour : StateMachineBehaviour
{
	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	public override void OnStateExit (Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		// Hides the gauge icons once the reduce animation state is left.
		animator.GetComponent<ObjectiveGauge>().HideIcons();
	}
}
