/*
 * Clip asset for the unflatten track; it creates its playable from the template and offers no
 * blending or extrapolation options.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CineUnflattenClip : PlayableAsset, ITimelineClipAsset
{
	public CineUnflattenBehaviour template = new CineUnflattenBehaviour();

	public ClipCaps clipCaps => ClipCaps.None;
	
	public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
		var playable = ScriptPlayable<CineUnflattenBehaviour>.Create (graph, template);
		playable.GetBehaviour();
		return playable;
	}
}
