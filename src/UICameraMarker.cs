using UnityEngine;

/// <summary>
/// Marks a camera as a specific type.
/// </summary>
[RequireComponent(typeof(Camera))]
public class UICameraMarker : MiveRix.Singleton<UICameraMarker> {
	public Camera Camera { get; private set; }
	protected override void Awake() {
		base.Awake();
		// Cached once so callers reach the marked camera through the singleton.
		Camera = GetComponent<Camera>();
	}
}
