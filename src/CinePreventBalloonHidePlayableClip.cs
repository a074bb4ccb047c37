/*
 * Clip asset that creates one playable per clip from the template. The behaviour holds no data, so
 * the clip only marks a time range for the mixer to test. ClipCaps.None allows no blending.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CinePreventBalloonHidePlayableClip : PlayableAsset, ITimelineClipAsset
{
	public CinePreventBalloonHidePlayableBehaviour template = new CinePreventBalloonHidePlayableBehaviour ();
	public ClipCaps clipCaps { get { return ClipCaps.None; } }

	public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
	{
		var playable = ScriptPlayable<CinePreventBalloonHidePlayableBehaviour>.Create (graph, template);
		var clone = playable.GetBehaviour ();
		return (Playable)playable;
	}
}
