/*
 * Timeline track that holds artifact-puzzle clips and mixes them through
 * CineArtifactPuzzlePlayableMixerBehaviour.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace SylaZo.Scripts.Timeline.CineArtifactPuzzlePlayable
{
    [TrackColor(0.08802067f, 0.4496707f, 0.8113208f)]
    [TrackClipType(typeof(CineArtifactPuzzlePlayableClip))]
    public class CineArtifactPuzzlePlayableTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            // The mixer gets one input per clip, and Timeline connects each clip's playable to one
            // of them.
            return ScriptPlayable<CineArtifactPuzzlePlayableMixerBehaviour>.Create(graph, inputCount);
        }
    }
}
