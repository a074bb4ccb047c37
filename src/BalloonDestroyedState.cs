/*
 * Animator state behaviour that, when its state exits, destroys the balloon set by Balloon.Init
 * together with that balloon's canvas.
 */
using UnityEngine;

public class BalloonDestroyedState : StateMachineBehaviour
{
    public Balloon parentBalloon;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Animations.AnimatorControllerPlayable controller)
	{
		parentBalloon.DestroyBalloonAndCanvas();
		base.OnStateExit(animator, stateInfo, layerIndex, controller);
	}
}
