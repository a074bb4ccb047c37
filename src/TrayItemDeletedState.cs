/*
 * Animator state behaviour that holds a reference to its tray item; leaving the state only runs
 * the base handler.
 */
using UnityEngine;

public class TrayItemDeletedState : StateMachineBehaviour
{
    public TrayItemUI parentItem;
    
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Animations.AnimatorControllerPlayable controller)
    {
        base.OnStateExit(animator, stateInfo, layerIndex, controller);
    }
}
