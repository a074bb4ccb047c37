/*
 * Base window for the in-level game bar. It opens when a non-cutscene shift starts, closes when
 * the level finishes, is left or is cleared, and forwards each score change to the serialized
 * score bar as an animated fill. Listeners are registered under this object's event context on
 * enable and all removed on disable.
 */
using System;
using DG.Tweening;
using ELRENOR;
using MiveRix;
using UI.ResultScreen;
using UnityEngine;
using UnityEngine.UI;

namespace SylaZo.Scripts.UI {
    public abstract class BaseGameBarUITH : BaseWindow {

        [Header("Clock")]
        [SerializeField]
        private TimerUI _timerUI;

        [Header("Score")]
        [SerializeField]
        protected AbstractScoreBarTH _scoreBar;

        public TimerUI TimerUi {
            get { return _timerUI; }
        }

        protected virtual void OnEnable() {
            using (GameEventSystem.Context(this)) {
                EventHolder events = GameEventSystem.Events;
                events.startOfShift.AddListener(this.OnStartOfService);
                events.levelFinished.AddListener(OnLevelFinished);
                events.levelLeft.AddListener(this.CloseGameUI);
                events.onClearLevel.AddListener(CloseGameUI);
                events.scoreChanged.AddListener(OnScoreChanged);
            }
        }

        private void OnLevelFinished() {
            // The clock is reset before closing, so a finished level leaves the timer stopped and
            // back at its start fills.
            _timerUI.ResetClock();
            CloseGameUI();
        }

        void OnDisable() {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        protected virtual void OnStartOfService(LevelComposition levelCompo) {
            // Cutscene levels keep the bar closed and the timer not running.
            if (levelCompo.balancing.IsCutscene) {
                return;
            }
            _timerUI.UpdateTimer = true;

            if (!LevelScheduler.Instance) {
                throw new Exception("GameBarUI created before level creation");
            }

            Open();
        }

        private void CloseGameUI() {
            // Cutscenes are closed with ForceClose, while all other levels use the normal Close.
            if (LevelScheduler.Instance.CurrentLevel.IsCutscene) {
                ForceClose();
            } else {
                Close();
            }
        }

        private void OnScoreChanged(int score) {
            _scoreBar.AnimateForScore(score);
        }
    }
}
