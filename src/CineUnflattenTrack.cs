/*
 * Timeline track for unflatten clips, with one mixer input per clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.855f, 0.8623f, 0.870f)]
[TrackClipType(typeof(CineUnflattenClip))]
public class CineUnflattenTrack : CharacterTrack
{
	public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
	{
		return ScriptPlayable<CineUnflattenMixerBehaviour>.Create(graph, inputCount);
	}
}
