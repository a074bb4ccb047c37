/*
 * Animator state hook that destroys its owning effect and canvas when the state is left.
 */
using ELRENOR;
using UnityEngine;
public class VFXAnimationState : StateMachineBehaviour
{
    [HideInInspector] public VFXUI parentVFX;
	
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Animations.AnimatorControllerPlayable controller) {
        // parentVFX is hidden from the Inspector, so code must assign it before exit.
        parentVFX.DestroyVFXAndCanvas();
        base.OnStateExit(animator, stateInfo, layerIndex, controller);
    }
}
