/*
 * Timeline clip asset that creates one script playable per clip from the template behaviour. This
 * carries the minigame and settings chosen in the inspector to the track mixer. ClipCaps.None
 * gives the clip no blending or extrapolation.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[Serializable]
public class CineMinigamePlayableClip : PlayableAsset, ITimelineClipAsset
{
	public CineMinigamePlayableBehaviour template = new CineMinigamePlayableBehaviour ();
	public ClipCaps clipCaps { get { return ClipCaps.None; } }

	public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
	{
		var playable = ScriptPlayable<CineMinigamePlayableBehaviour>.Create (graph, template);
		var clone = playable.GetBehaviour ();
		return (Playable)playable;
	}
}
