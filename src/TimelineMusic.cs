/*
 * Adds a Timeline track whose clips start music through MusicManager when played in play mode.
 * Each clip clones its template behaviour into its own playable, so the playing and played flags
 * belong to that instance. The behaviour starts the music once and, when keepPlayingAfterClip is
 * off, stops it once after the clip's weight reaches zero.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[System.Serializable]
public class TimelineMusicBehaviour : PlayableBehaviour
{
    public Music music;

    public bool crossFade = true;

    public bool keepPlayingAfterClip = true;

    bool playing;
    bool played;

    public override void OnBehaviourPlay(Playable playable, FrameData info)
    {
        // Scrubbing in edit mode plays no music.
        if (!Application.isPlaying)
        {
            return;
        }
        // Repeated play callbacks do not restart the music.
        if (playing)
        {
            return;
        }
        playing = true;
        ELRENOR.Singleton<ELRENOR.MusicManager>.Instance.Play(music, crossFade);
    }

    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        if (keepPlayingAfterClip)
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
        // A pause while the weight is still above 0 leaves the music running.
        if (info.weight > 0)
        {
            return;
        }
        played = true;

        ELRENOR.Singleton<ELRENOR.MusicManager>.Instance.Stop(false);
    }
}

[System.Serializable]
public class TimelineMusicClip : PlayableAsset, ITimelineClipAsset
{ 

	public TimelineMusicBehaviour template = new TimelineMusicBehaviour();

	public ClipCaps clipCaps
	{
		// ClipIn lets the clip be trimmed at its start.
		get { return ClipCaps.ClipIn; }
	}

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
	{
		// Create copies the template, so each new playable is set up from the clip's template
		// fields.
		var playable = ScriptPlayable<TimelineMusicBehaviour>.Create(graph, template);
		TimelineMusicBehaviour clone = playable.GetBehaviour();
		return playable;
	}
}

[TrackColor(1f, 0f, 0f)]
[TrackClipType(typeof(TimelineMusicClip))]
public class TimelineMusicTrack : TrackAsset
{

}
