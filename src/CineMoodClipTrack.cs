/*
 * Timeline track accepting mood clips, whose mixer is the empty mood mixer created with one input
 * per clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.855f, 0.8623f, 0.870f)]
[TrackClipType(typeof(CineMoodClipClip))]
public class CineMoodClipTrack : CharacterTrack
{
	public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
	{
		return ScriptPlayable<CineMoodClipMixerBehaviour>.Create(graph, inputCount);
	}
}
