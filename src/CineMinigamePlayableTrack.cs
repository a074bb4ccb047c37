/*
 * Timeline track for minigame clips. Its mixer gets one input per clip, and it pauses the director
 * while each minigame runs.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor (0.855f, 0.8623f, 0.870f)]
[TrackClipType (typeof (CineMinigamePlayableClip))]
public class CineMinigamePlayableTrack : TrackAsset
{
public override Playable CreateTrackMixer (PlayableGraph graph, GameObject go, int inputCount)
	{
		return ScriptPlayable<CineMinigamePlayableMixerBehaviour>.Create (graph, inputCount);
	}
}
