using UnityEngine;

public class AnimatorTrigger : MonoBehaviour {

	/// <summary>
	/// Runs an animator-trigger on the held animator.
	/// </summary>
	/// <param name="trigger">Name of the trigger. Case-sensitive.</param>
	public void SetTrigger(string trigger) {
		// Looks up the Animator on each call; the object must carry one.
		GetComponent<Animator>().SetTrigger(trigger);
	}

}
