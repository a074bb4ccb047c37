using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor (0.855f, 0.8623f, 0.870f)]
[TrackClipType (typeof (OverrideLightingSettingClip))]
public class OverrideLightingSettingTrack : TrackAsset
{
/// <summary>
/// Uses the weighted lighting override mixer.
/// </summary>
public override Playable CreateTrackMixer (PlayableGraph graph, GameObject go, int inputCount)
	{
		return ScriptPlayable<OverrideLightingSettingMixerBehaviour>.Create (graph, inputCount);
	}
}
