/*
 * Shows a cash count either on the game bar or, when placed under an end-of-shift present popup,
 * as the level total prefixed with "+". Awake decides which mode applies and Start writes the
 * initial value. Dig finds with currency, or a double-coins event, start a coroutine that waits
 * two frames, reads the new value from the source for that mode and counts the text up to it.
 * _currentValue is where the next count starts, so it changes only when a count finishes or a
 * value is set directly.
 */
using System.Collections;
using UI.ResultScreen;
using UnityEngine;
using UnityEngine.Serialization;

namespace SylaZo.Scripts.UI {
    using GamebarUI;
    using ELRENOR;
    using TMPro;

    // Controls the Jade UI at the top left of the Game Bar
    // or below the play button on the "Shift Success"-Screen
    public class JadeUI : MiveRix.Singleton<JadeUI> {
        [SerializeField] [FormerlySerializedAs("_jadeValueText")]
        private TextMeshProUGUI _cashValueText;
        [SerializeField]
        private float _updateCashTime = 0.0f;

        private RectTransform _cashRectTransform;
        private int _currentValue;
        private bool _isResultScreen;

        protected override void Awake() {
            base.Awake();
            this._cashRectTransform = GetComponent<RectTransform>();
            // The mode is decided once in Awake, from whether an end-of-shift present popup is
            // among the parents.
            this._isResultScreen = (this.GetComponentInParent<EndOfShiftPresentPopup>() != null);
        }

        private void Start() {
            if (this._isResultScreen) {
                this.SetCashValue(ScoreSystem.Instance.LevelCurrencyFound);
            } else {
                this.SetCashValue(PresentScoreBarTH.Instance.CurrentCashValue());
            }
        }

        private void OnEnable() {
            using (GameEventSystem.Context(this)) {
                var events = GameEventSystem.Events;
                events.digObjectFound.AddListener(OnDigObjectFound);
                events.doubleCoinsAwarded.AddListener(OnDoubleCoins);
            }
        }

        private void OnDoubleCoins() {
            StartCoroutine(AnimateCashValue());
        }

        private void OnDigObjectFound(DigFindEventData arg0) {
            // Finds that carry no currency do not start a count.
            if (arg0.CurrencyValueFound > 0) {
                StartCoroutine(AnimateCashValue());
            }
        }

        private void OnDisable() {
            GameEventSystem.UnregisterFromAllEvents(this);
        }


        // Sets the specified value to the text
        public void SetCashValue(int newValue) {
            this._cashValueText.text = (this._isResultScreen ? "+" : "") + newValue;
            this._currentValue = newValue;
        }
        

        private IEnumerator AnimateCashValue() {
            // Wait 2 frames:
            // First Frame Scoring Values get calculated in DigFindGame
            // Second Frame GetLevelCurrencyFound gets invoked and calulates the jade/cash value
            yield return null;
            yield return null;

            int newValue;
            if (_isResultScreen) {
                newValue = ScoreSystem.Instance.LevelCurrencyFound;
            }
            else {
                newValue = PresentScoreBarTH.Instance.CurrentCashValue();
            }
            
            int oldValue = this._currentValue;
            // Writes the text 11 times, for i from 0 to 10, with 0.05 s between updates, rounding
            // the lerp; e.g. counting from 20 to 30 shows 20, 21, … 30.
            for (int i = 0; i <= 10; i++) {
                this._cashValueText.text = (this._isResultScreen ? "+" : "") + Mathf.RoundToInt(Mathf.Lerp(oldValue, newValue, i / 10.0f));
                yield return new WaitForSeconds(0.05f);
            }

            // Stored only after the full count, so SetCashValue and the next animation start from
            // the final shown value.
            this._currentValue = newValue;
        }

        /// <summary>
        /// Subtracts half of the canvas-minus-rect size from the rect's anchor-independent
        /// position, e.g. a 1000×800 canvas and a 200×100 rect subtract (400, 350).
        /// </summary>
        public Vector3 GetCenteredCurrencyPosition() {
            var rectTransform = _cashRectTransform;
            var position = rectTransform.GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot);
            var canvas = rectTransform.GetCanvas();
            var canvasSize = canvas.sizeDelta;
            var rectSize = rectTransform.sizeDelta;

            var delta = (canvasSize - rectSize) * 0.5f;

            return position - delta;
        }
    }
}
