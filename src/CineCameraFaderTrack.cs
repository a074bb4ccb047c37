/*
 * Timeline track bound to a CameraGroup that holds CineCameraFaderClip clips and mixes them with a
 * CineCameraFaderMixerBehaviour, one input per clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0.96f, 0.66f, 0.55f)]
[TrackClipType(typeof(CineCameraFaderClip))]
[TrackBindingType(typeof(CameraGroup))]
public class CineCameraFaderTrack : CustomTrack
{
    public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
    {
        return ScriptPlayable<CineCameraFaderMixerBehaviour>.Create(graph, inputCount);
    }

    /// <summary>
    /// Adds no driven properties beyond those the base class gathers.
    /// </summary>
    public override void GatherProperties(PlayableDirector director, IPropertyCollector driver)
    {
        base.GatherProperties(director, driver);
    }
}
