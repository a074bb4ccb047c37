/*
 * Game bar for present shifts. On shift start it can hide mouse-related objects for listed
 * balancings, then it opens and initializes the score bar. When the present score loads, it sets
 * the bar to the next artifact's cumulative find score.
 */
using System;
using System.Linq;
using DG.Tweening;
using ELRENOR;
using MiveRix;
using UI.ResultScreen;
using UnityEngine;
using UnityEngine.UI;

namespace SylaZo.Scripts.UI {
    // Controls the Game Bar's UI for the shifts in the present
    public class GameBarUIPresent : BaseGameBarUITH {
        [SerializeField]
        private GameObject[] _mouseRelatedObjects;
        [SerializeField]
        private LevelBalancing[] _hideMouseStuffIn;

        protected override void OnEnable() {
            base.OnEnable();
            using (GameEventSystem.Context(this)) {
                var events = GameEventSystem.Events;
                events.presentScoreLoaded.AddListener(this.OnPresentScoreLoaded);
            }
        }

        protected override void OnStartOfService(LevelComposition levelCompo) {
            if (levelCompo.balancing.IsCutscene) {
                return;
            }
            // The objects are only deactivated here; nothing in this class turns them back on.
            if (_hideMouseStuffIn.Contains(levelCompo.balancing)) {
                UnityUtils.SetActiveAll(_mouseRelatedObjects, false);
            }
            base.OnStartOfService(levelCompo);
            _scoreBar.InitWithBalancing(levelCompo.balancing);
        }

        private void OnPresentScoreLoaded(int score) {
            // The loaded score argument is ignored; the bar is set from ScoreSystem's next
            // artifact cumulative find score instead.
            _scoreBar.SetForScore(ScoreSystem.Instance.NextArtifactCumulativeFindScore);
        }
    }
}
