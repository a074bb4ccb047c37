/*
 * Track mixer that starts the puzzle when play mode reaches a puzzle clip. The first frame any
 * input clip is in the Playing state, it deletes that artifact's saved ArtifactPuzzleDone_ flag,
 * shows the artifact map for it and pauses the director. The _isDone latch makes this happen once
 * per mixer instance, and the clip behaviour resumes the director later.
 */
using ELRENOR;
using MiveRix;
using UnityEngine;
using UnityEngine.Playables;

namespace SylaZo.Scripts.Timeline.CineArtifactPuzzlePlayable
{
    public class CineArtifactPuzzlePlayableMixerBehaviour : PlayableBehaviour
    {
        private bool _isDone = false;
        
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            int inputCount = playable.GetInputCount ();

            // Edit-mode scrubbing never opens the map, and after the first trigger no input is
            // examined again.
            if (_isDone || !Application.isPlaying) return;
            
            for (int i = 0; i < inputCount; i++)
            {
                playable.GetInputWeight(i);
                // The cast holds because the track only accepts CineArtifactPuzzlePlayableClip,
                // whose playables carry this behaviour type.
                var inputPlayable = (ScriptPlayable<CineArtifactPuzzlePlayableBehaviour>)playable.GetInput(i);
                var input = inputPlayable.GetBehaviour ();
               
                if (inputPlayable.GetPlayState() == PlayState.Playing)
                {
                    PlayerData.Delete("ArtifactPuzzleDone_" + input.ArtifactSetupToPuzzle.name);
                    // Opens the map with an empty balancing list and a null third argument, so
                    // only the artifact itself is passed.
                    ArtifactMapManager.Instance.ShowArtifactMap(input.ArtifactSetupToPuzzle, new System.Collections.Generic.List<LevelBalancing>(), null);
                    input.Director.Pause();
                    _isDone = true;
                }
            }
        }
    }
}
