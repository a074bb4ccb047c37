/*
 * Sets the game object active or inactive after a delay given in milliseconds.
 */
using UnityEngine;
using MiveRix;

public class DelayedSetActive : MonoBehaviour
{
	public void SetActiveDelayed(bool active, int delay)
	{
		// Converts milliseconds to seconds, so 1500 waits 1.5 s.
		this.DelayExec(delay / 1000f, () => gameObject.SetActive(active));
	}
}
