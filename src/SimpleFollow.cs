/*
 * Each frame, in edit mode too, places this object at the anchor's world position, or follows one
 * anchor axis while the other two come from localPosOnLockedAxis, then adds the offset, optionally
 * rotated by the anchor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SimpleFollow : MonoBehaviour {
	
	public Transform anchor;
	public Vector3 offset;
	[Tooltip("Should the offset be dependant on the anchor rotation ?")]
	public bool rotationOffset;

	public enum AxisFollow{
		All, X, Y, Z
	}

	public AxisFollow axisFollow;
	public Vector3 localPosOnLockedAxis;

	void Update () {
		if(anchor)
		{
			// objPos starts as the local position, but each listed case overwrites all three axes,
			// and the result is written as a world position.
			var objPos = this.transform.localPosition;
			var anchorPos = anchor.position;
			switch (axisFollow) {
				case AxisFollow.All:
					{
						objPos = anchor.position;
						break;
					}
				case AxisFollow.X:
					{
						objPos.x = anchorPos.x;
						objPos.y = localPosOnLockedAxis.y;
						objPos.z = localPosOnLockedAxis.z;
						break;
					}
				case AxisFollow.Y:
					{
						objPos.x = localPosOnLockedAxis.x;
						objPos.y = anchorPos.y;
						objPos.z = localPosOnLockedAxis.z;
						break;
					}
				case AxisFollow.Z:
					{
						objPos.x = localPosOnLockedAxis.x;
						objPos.y = localPosOnLockedAxis.y;
						objPos.z = anchorPos.z;
						break;
					}
			}

			// With rotationOffset, an offset of (0,0,1) under an anchor yawed 90° about Y becomes
			// (1,0,0).
			objPos += rotationOffset ? anchor.rotation * offset : offset;
			this.transform.position = objPos;
		}
	}
}
