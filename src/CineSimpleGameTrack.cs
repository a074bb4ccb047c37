/*
 * Timeline track for gesture clips; its mixer is created with one input per clip and does the
 * pausing.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.855f, 0.8623f, 0.870f)]
[TrackClipType(typeof(CineSimpleGameClip))]
public class CineSimpleGameTrack : TrackAsset
{
	public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
	{
		return ScriptPlayable<CineSimpleGameMixerBehaviour>.Create(graph, inputCount);
	}
}
