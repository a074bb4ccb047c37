/*
 * Timeline track for station balloon clips, with one mixer input per clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.855f, 0.8623f, 0.870f)]
[TrackClipType(typeof(CineStationBalloonClip))]
public class CineStationBalloonTrack : CharacterTrack
{
	public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
	{
		return ScriptPlayable<CineStationBalloonMixerBehaviour>.Create(graph, inputCount);
	}
}
