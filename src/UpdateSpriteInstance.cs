/*
 * Animator state behaviour that refreshes the sprite of the animator object's
 * SimpleInstancedMaterialControl every update while the state runs. It refreshes once more 0.05 s
 * after exit.
 */
using UnityEngine;

public class UpdateSpriteInstance : StateMachineBehaviour
{
    protected internal SimpleInstancedMaterialControl _simpleInstancedMaterialControl;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _simpleInstancedMaterialControl = animator.GetComponent<SimpleInstancedMaterialControl>();
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        _simpleInstancedMaterialControl.UpdateSprite();
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The deferred refresh runs through the control's own DelayExec, so it can fire after the
        // state has ended.
        _simpleInstancedMaterialControl.DelayExec(0.05f, () => _simpleInstancedMaterialControl.UpdateSprite());
    }
}
