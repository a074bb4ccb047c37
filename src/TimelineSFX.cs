/*
 * Follows the same pattern for sound effects: in play mode, each clip plays its SFX once on the
 * timeline mixer group from GameParameters. A looping effect is stopped once, when the clip pauses
 * at zero weight. The track supplies an empty mixer behaviour with one input per clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[System.Serializable]
public class TimeLineSFXBehaviour : PlayableBehaviour
{
    public ELRENOR.SFX sfx;
    
    bool playing;
    bool played;

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        if (!Application.isPlaying)
        {
            return;
        }
        if (playing)
        {
            return;
        }
        playing = true;
        // The sound goes through timelineSFXAMG, and the playing flag keeps repeated play
        // callbacks from stacking copies.
        ELRENOR.SFXSingletonPlayer.StaticPlay(sfx, ELRENOR.ScriptableObjectSingleton<GameParameters>.Instance.timelineSFXAMG);
    }

    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        // One-shot effects are left to finish; only looping ones are stopped.
        if (!sfx.GetLoop())
        {
            return;
        }
        if (!playing)
        {
            return;
        }
        if (played)
        {
            return;
        }
        if (info.weight > 0)
        {
            return;
        }
        played = true;

        ELRENOR.SFXSingletonPlayer.StaticStop(sfx);
    }
}

[System.Serializable]
public class TimeLineSFXClip : PlayableAsset,ITimelineClipAsset
{

	public TimeLineSFXBehaviour template = new TimeLineSFXBehaviour ();

	public ClipCaps clipCaps
	{
		// None means the clip offers no trimming, blending or looping options.
		get { return ClipCaps.None; }
	}

	public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
	{
		var playable = ScriptPlayable<TimeLineSFXBehaviour>.Create (graph, template);
		TimeLineSFXBehaviour clone = playable.GetBehaviour ();
		return playable;
	}
}

public class TimeLineSFXMixerBehaviour : PlayableBehaviour
{

}

[TrackColor (0.855f, 0.8623f, 0.870f)]
[TrackClipType (typeof (TimeLineSFXClip))]
public class TimeLineSFXTrack : TrackAsset
{
	public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
	{
		// The mixer adds no behaviour; it only gives the track a playable with inputCount inputs.
		return ScriptPlayable<TimeLineSFXMixerBehaviour>.Create(graph, inputCount);
	}
}
