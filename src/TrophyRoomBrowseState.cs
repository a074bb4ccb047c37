/*
 * Raises the browsingScreen game event whenever an Animator enters the state this behaviour is
 * attached to.
 */
using ELRENOR;
using UnityEngine;

public class TrophyRoomBrowseState : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameEventSystem.Events.browsingScreen.Invoke();
    }
}
