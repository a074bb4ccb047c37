/*
 * Clip asset for the gesture track; it creates its playable from the template and offers no
 * blending or extrapolation options.
 */
using System;
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CineSimpleGameClip : PlayableAsset, ITimelineClipAsset
{
	public CineSimpleGameBehaviour template = new CineSimpleGameBehaviour ();

	public ClipCaps clipCaps => ClipCaps.None;

	public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
		var playable = ScriptPlayable<CineSimpleGameBehaviour>.Create (graph, template);
		playable.GetBehaviour();
		return playable;
	}
}
