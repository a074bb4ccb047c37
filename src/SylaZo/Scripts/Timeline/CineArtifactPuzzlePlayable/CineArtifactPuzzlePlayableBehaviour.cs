/*
 * Pauses a cutscene until the player finishes one artifact puzzle. Each clip's behaviour
 * subscribes to the game-wide artifactPuzzleComplete event when its playable is created, in a
 * GameEventSystem context tied to itself. That lets OnPlayableDestroy drop every listener it added
 * with a single call. The mixer pauses the director and opens the map. When the completed artifact
 * matches ArtifactSetupToPuzzle, this behaviour resumes the director, hides the map and moves the
 * camera back.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.Serialization;

namespace SylaZo.Scripts.Timeline.CineArtifactPuzzlePlayable
{
    [System.Serializable]
    public class CineArtifactPuzzlePlayableBehaviour : PlayableBehaviour
    {
        [FormerlySerializedAs("_tutorialArtifact")] public ArtifactSetup ArtifactSetupToPuzzle;

        private PlayableDirector _director;
        public PlayableDirector Director
        {
            // Uses the director assigned by the clip; when that is null, it looks up a
            // PlayableDirector anywhere in the scene and caches the result.
            get => _director != null ? _director : _director = Object.FindObjectOfType<PlayableDirector>();
            set => _director = value;
        }

        public override void OnGraphStart(Playable playable)
        {
        }
        
        public override void OnPlayableCreate(Playable playable)
        {
            base.OnPlayableCreate(playable);
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.artifactPuzzleComplete.AddListener(OnPuzzleCompleted);
            }
        }
        
        public override void OnPlayableDestroy(Playable playable)
        {
            base.OnPlayableDestroy(playable);
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        private void OnPuzzleCompleted(ArtifactSetup arg0)
        {
            // Completions of other artifacts are ignored, so several clips can listen at once and
            // each reacts only to its own puzzle.
            if (!arg0.Equals(ArtifactSetupToPuzzle)) return;
            Director.Resume();
            ArtifactMapManager.Instance.Hide();
            ArtifactMapManager.Instance.MoveCameraToOriginalPosition(.01f);
        }
    }
}
