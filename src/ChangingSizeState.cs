/*
 * Animator state behaviour that turns the progress of its state into a value from 0 to 1 and sends
 * it through the pauseMenuChangeSize event on every update and once more on exit.
 */
using UnityEngine;
using ELRENOR;

public class ChangingSizeState : StateMachineBehaviour
 {
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnSizeChange(stateInfo);
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnSizeChange(stateInfo);
    }

    private static void OnSizeChange(AnimatorStateInfo stateInfo)
    {
        float value = Mathf.Clamp01(stateInfo.normalizedTime);
        // Clamping keeps the value in 0 to 1 even after normalizedTime passes 1. With a positive
        // speed the value is reversed: a normalizedTime of 0.25 sends 0.75, while any other speed
        // sends 0.25.
        if (stateInfo.speed > 0)
        {
            value = 1 - value;
        }

        GameEventSystem.Events.pauseMenuChangeSize.Invoke( value );
    }

 }
