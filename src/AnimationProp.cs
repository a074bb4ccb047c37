/*
 * Animation prop; Drop unparents it in place and clears its carrier.
 */
using UnityEngine;

public class AnimationProp : MonoBehaviour 
{
    public GameObject prefab;
    public Character carrier;
	public bool locked;

	public void Drop()
	{
		transform.SetParent(null, true);
		carrier = null;
	}
}
