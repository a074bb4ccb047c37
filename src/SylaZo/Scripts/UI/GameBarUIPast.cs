/*
 * Game bar for past shifts that, on a non-cutscene shift start, also initializes its score bar
 * with that level's balancing.
 */
using ELRENOR;
using UI.ResultScreen;
using UnityEngine;
using UnityEngine.UI;

namespace SylaZo.Scripts.UI {
    // Controls the Game Bar's UI for the shifts in the past
    public class GameBarUIPast : BaseGameBarUITH {

        public RectTransform GetScoreFillRectangle() {
            return _scoreBar.FillRectTransform;
        }

        protected override void OnStartOfService(LevelComposition levelCompo) {
            // Repeats the cutscene check so that InitWithBalancing is skipped along with the base
            // logic.
            if (levelCompo.balancing.IsCutscene) {
                return;
            }
            base.OnStartOfService(levelCompo);
            _scoreBar.InitWithBalancing(levelCompo.balancing);
        }
    }
}
