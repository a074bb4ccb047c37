/*
 * Raises the screenshotTaken game event whenever an Animator enters the state this behaviour is
 * attached to.
 */
using ELRENOR;
using UnityEngine;

public class ScreenshotState : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
    {
        GameEventSystem.Events.screenshotTaken.Invoke();
    }
}
