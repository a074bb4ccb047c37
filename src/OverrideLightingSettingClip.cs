/*
 * Clip asset that creates each playable from its template. ClipCaps.Blending lets overlapping
 * clips cross-fade, so the mixer gets fractional weights to mix the light settings by.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class OverrideLightingSettingClip : PlayableAsset, ITimelineClipAsset
{
	public OverrideLightingSettingBehaviour template = new OverrideLightingSettingBehaviour ();
	public ClipCaps clipCaps { get { return ClipCaps.Blending; } }

	public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
	{
		var playable = ScriptPlayable<OverrideLightingSettingBehaviour>.Create (graph, template);
		var clone = playable.GetBehaviour ();
		return (Playable)playable;
	}
}
