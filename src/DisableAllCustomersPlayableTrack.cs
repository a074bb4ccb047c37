/*
 * Timeline track for customer-disabling clips. Its mixer gets one input per clip and disables
 * customers when the first clip is reached.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor (1f, 0.0f, 0.0f)]
[TrackClipType (typeof (DisableAllCustomersPlayableClip))]
public class DisableAllCustomersPlayableTrack : TrackAsset
{
public override Playable CreateTrackMixer (PlayableGraph graph, GameObject go, int inputCount)
	{
		return ScriptPlayable<DisableAllCustomersPlayableMixerBehaviour>.Create (graph, inputCount);
	}
}
