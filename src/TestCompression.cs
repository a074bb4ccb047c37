using UnityEngine;

/// <summary>
/// Unity still calls its empty Start and Update.
/// </summary>
public class TestCompression : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
