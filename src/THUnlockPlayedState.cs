using ELRENOR;
using UnityEngine;

/// <summary>
/// On the unlock animation's state: raises thUnlockPlayed for its map button when the state ends.
/// </summary>
public class THUnlockPlayedState : StateMachineBehaviour {
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        GameEventSystem.Events.thUnlockPlayed.Invoke(animator.GetComponentInParent<THMapButtonBase>());
    }
}
