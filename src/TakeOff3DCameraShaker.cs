/*
 * Shakes by rotating rather than moving: the first shake stores the resting Euler angles, and each
 * LateUpdate applies that base plus the accumulated currentShake, then clears it.
 */
using UnityEngine;
using ELRENOR;
using static ELRENOR.GameEventSystem;

public class TakeOff3DCameraShaker : TakeOffCineCameraShaker
{
	private Vector3? baseRotation = null; //used to set rotation back after shake
	public override void StartShake(ShakeParameters shakeParameters)
	{
		Shake(shakeParameters);
	}

	/// <summary>
	/// Hides rather than overrides the base StopShake, so this runs only when called through this
	/// type.
	/// </summary>
	protected new void StopShake() {
		transformCached.eulerAngles = baseRotation.Value;
		base.StopShake();
	}

	void Update() {

	}

	void LateUpdate()
	{
		if (!baseRotation.HasValue)
			return;
		transformCached.eulerAngles = baseRotation.Value + currentShake;
		currentShake = Vector3.zero;
	}
	protected void Shake(ShakeParameters parameters)
	{
		if (!parameters)
			parameters = defaultShake;
		if(!baseRotation.HasValue)
			baseRotation = transformCached.eulerAngles;
		StartCoroutine(ShakeCoroutine(parameters));
	}
}
