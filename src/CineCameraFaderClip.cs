using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[System.Serializable]
public class CineCameraFaderBehaviour : PlayableBehaviour
{
    public Color color = Color.black;
    public Color startColor = Color.clear;
    /// <summary>
    /// Stays fully opaque for the first 20% of the clip, then fades to 0 at the end.
    /// </summary>
    public AnimationCurve blending = new AnimationCurve(new Keyframe(0, 1f), new Keyframe(0.2f, 1f, 0, -1), new Keyframe(1f, 0, -1, 0));
}

[System.Serializable]
public class CineCameraFaderClip : PlayableAsset, ITimelineClipAsset
{
    public CineCameraFaderBehaviour template = new CineCameraFaderBehaviour();

    public ClipCaps clipCaps => ClipCaps.None;

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<CineCameraFaderBehaviour>.Create(graph, template);
        // Half a second until the timeline plays the clip; it then gives the playable the clip's
        // own length, which the mixer divides by.
        playable.SetDuration(0.5f);
        return playable;
    }
}
