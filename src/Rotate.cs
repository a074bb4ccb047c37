/*
 * Spins the object about its Y axis at 100 degrees per second, starting from its initial Euler
 * angles.
 */
using UnityEngine;

public class Rotate : MonoBehaviour 
{
    private Vector3 angle;

	void Start () 
    {
        angle = transform.eulerAngles;
	}

    void Update()
    {
        angle.y += Time.deltaTime * 100f;
        transform.eulerAngles = angle;
    }
}
