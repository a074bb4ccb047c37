/*
 * Timeline track bound to a Transform that holds CineChildrenActivationClip clips and mixes them
 * with a CineChildrenActivationMixerBehaviour.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.855f, 0.8623f, 0.87f)]
[TrackClipType(typeof(CineChildrenActivationClip))]
[TrackBindingType(typeof(Transform))]
public class CineChildrenActivationTrack : CustomTrack
{
	public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
	{
		return ScriptPlayable<CineChildrenActivationMixerBehaviour>.Create(graph, inputCount);
	}
}
