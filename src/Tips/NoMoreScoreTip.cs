/*
 * Opens this tip over the score bar's artifact holder when score becomes blocked, unless a story
 * is being told at that moment. The story start and finish listeners keep _tellStoryActive up to
 * date, and the block listener reads it. Once the tip opens, it unregisters from all events, so it
 * stays silent until Init subscribes it again.
 */
using ELRENOR;
using UnityEngine;
using SylaZo.Scripts.UI.GamebarUI;

namespace Tips
{
    public class NoMoreScoreTip : TipDefinition
    {
        private bool _tellStoryActive;

        protected override bool InternalInit(EventHolder events)
        {
            events.tellStoryStarted.AddListener(TellStoryStart);
            events.tellStoryFinished.AddListener(TellStoryEnd);
            events.toggleBlockScore.AddListener(OnToggleBlockScore);
            return true;
        }

        private void OnToggleBlockScore(bool blocks)
        {
            // Only a switch to blocked can show the tip; unblocking (false) is ignored.
            if (!blocks) return;
            if (_tellStoryActive)
            {
                return;
            }
            var corners = new Vector3[4];
            PresentScoreBarTH.Instance.ArtifactHolder.GetWorldCorners(corners);
            GameEventSystem.UnregisterFromAllEvents(this);
            RequestOpen(corners);
        }

        void TellStoryEnd()
        {
            _tellStoryActive = false;
        }

        void TellStoryStart()
        {
            _tellStoryActive = true;
        }
    }
}
