/*
 * Clip asset that creates one playable per clip from the template. The clip only marks the moment
 * at which the mixer disables all customers. ClipCaps.None allows no blending.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class DisableAllCustomersPlayableClip : PlayableAsset, ITimelineClipAsset
{
	public DisableAllCustomersPlayableBehaviour template = new DisableAllCustomersPlayableBehaviour ();
	public ClipCaps clipCaps { get { return ClipCaps.None; } }

	public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
	{
		var playable = ScriptPlayable<DisableAllCustomersPlayableBehaviour>.Create (graph, template);
		var clone = playable.GetBehaviour ();
		return (Playable)playable;
	}
}
