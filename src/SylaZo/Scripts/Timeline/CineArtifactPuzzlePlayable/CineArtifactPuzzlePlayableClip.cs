/*
 * Timeline clip asset with no clip capabilities (ClipCaps.None). Each playable it creates gets a
 * copy of the serialized template behaviour, including its ArtifactSetupToPuzzle, bound to the
 * director on the timeline's owner object.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace SylaZo.Scripts.Timeline.CineArtifactPuzzlePlayable
{
    [System.Serializable]
    public class CineArtifactPuzzlePlayableClip : PlayableAsset, ITimelineClipAsset
    {
        public CineArtifactPuzzlePlayableBehaviour template = new CineArtifactPuzzlePlayableBehaviour ();

        public ClipCaps clipCaps
        {
            get { return ClipCaps.None; }
        }

        public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<CineArtifactPuzzlePlayableBehaviour>.Create (graph, template);
            CineArtifactPuzzlePlayableBehaviour clone = playable.GetBehaviour ();
            // If the owner has no PlayableDirector this stays null, and the behaviour's Director
            // getter then searches the scene instead.
            clone.Director = owner.GetComponent<PlayableDirector>();
            return playable;
        }
    }
}
