/*
 * Timeline track bound to a Camera that holds CineCameraShakerClip clips and mixes them with a
 * CineCameraShakerMixerBehaviour, one input per clip.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.855f, 0.8623f, 0.87f)]
[TrackClipType(typeof(CineCameraShakerClip))]
[TrackBindingType(typeof(Camera))]
public class CineCameraShakerTrack : CustomTrack
{
	public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
	{
		return ScriptPlayable<CineCameraShakerMixerBehaviour>.Create(graph, inputCount);
	}
}
