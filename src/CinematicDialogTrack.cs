/*
 * Timeline track for dialog clips, with one mixer input per clip.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor(0f, 0.486664453715972f, 1f)]
[TrackClipType(typeof(CinematicDialogClip))]
public class CinematicDialogTrack : CharacterTrack
{
	public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
	{

		return ScriptPlayable<CinematicDialogMixerBehaviour>.Create (graph, inputCount);
	}
}
