/*
 * Timeline track bound to a Character. Its mixer keeps that character's tell-story balloon from
 * fading out while a clip on the track plays.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor (0.1901654f, 0.764151f, 0)]
[TrackClipType (typeof (CinePreventBalloonHidePlayableClip))]
[TrackBindingType(typeof(Character))]
public class CinePreventBalloonHidePlayableTrack : TrackAsset
{
	public override Playable CreateTrackMixer (PlayableGraph graph, GameObject go, int inputCount)
	{
		return ScriptPlayable<CinePreventBalloonHidePlayableMixerBehaviour>.Create (graph, inputCount);
	}
}
