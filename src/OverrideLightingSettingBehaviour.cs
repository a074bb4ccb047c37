/*
 * Per-clip data naming the light setting asset that is blended in.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class OverrideLightingSettingBehaviour : PlayableBehaviour
{
	public LightSettingAsset LightSetting;
	public override void OnGraphStart(Playable playable)
	{
	}
}
