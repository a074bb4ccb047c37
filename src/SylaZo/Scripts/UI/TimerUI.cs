/*
 * Drives the level timer display. Each frame while it runs, the level progress percentage empties
 * the upper fill and fills the lower one, and past a threshold the lower fill blinks between the
 * normal and blink colors. UpdateTimer combines an externally set flag with _isDone, which the
 * last-customer-spawned event sets and a shift start clears, and its setter shows and plays, or
 * hides and pauses, the sand particles. Clicking the timer raises the pause event, which this
 * component also handles by opening the pause menu when the game allows pausing.
 */
using DG.Tweening;
using ELRENOR;
using UI.ResultScreen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SylaZo.Scripts.UI {
    public class TimerUI : MonoBehaviour, IPointerClickHandler {

        [SerializeField, Range(0, 1f)]
        private float _minFrequencyAtPercentage = 0.8f;
        [SerializeField, Range(0, 1f)]
        private float _maxFrequencyAtPercentage = 0.95f;

        [SerializeField]
        private UnityEngine.UI.Image _upperFill;
        [SerializeField]
        private UnityEngine.UI.Image _lowerFill;
        
        [SerializeField]
        private ParticleSystem _sandEffectParticles;

        [SerializeField]
        private float _blinkDuration;
        [SerializeField]
        private AnimationCurve _blinkCurve;
        [SerializeField]
        private AnimationCurve _blinkFrequencyCurve;
        [SerializeField]
        private float _startFrequency = 0.0f;

        private float _nextBlinkTime = 0f;
        private float _currentBlinkTime = 0f;

        public Color BlinkColor = Color.red;
        public Color NormalColor = Color.green;

        private bool _levelForbidPause;
        
        private bool _updateTimer;
        public bool UpdateTimer {
            private get {
                // Reads as false after the last customer has spawned, whatever value was assigned.
                return this._updateTimer && !this._isDone;
            }
            set {
                this._updateTimer = value;
                // Checks the combined getter, so assigning true while done still hides and pauses
                // the particles.
                if (this.UpdateTimer) {
                    _sandEffectParticles.gameObject.SetActive(true);
                    _sandEffectParticles.Play();
                } else {
                    _sandEffectParticles.gameObject.SetActive(false);
                    _sandEffectParticles.Pause();
                }
            }
        }

        private bool _isDone;

        #region LifeCycle
        private void OnEnable() {
            using (GameEventSystem.Context(this)) {
                var events = GameEventSystem.Events;
                events.startOfShift.AddListener(this.OnStartOfShift);
                events.lastCustomerSpawned.AddListener(this.OnLastCustomerSpawned);
                events.levelLeft.AddListener(this.ResetClock);
                events.pauseClicked.AddListener(OnPauseClicked);
                events.levelReady.AddListener(delegate(LevelComposition l) {
                    _levelForbidPause = l.balancing.forbidPause;
                });
            }
        }

        private void OnDisable() {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        private void Awake() {
            this.UpdateTimer = false;
            // Keeps the blink range ordered so that the later Map call goes from min to max; e.g.
            // a max of 0.85 with a min of 0.9 becomes 0.9.
            if (_maxFrequencyAtPercentage < _minFrequencyAtPercentage) {
                _maxFrequencyAtPercentage = _minFrequencyAtPercentage;
            }
        }

        private void Update() {
            this.UpdateClock();
        }
        #endregion

        #region Clock functionality

        public void ResetClock() {
            this.UpdateTimer = false;

            // Back to the reset look: upper fill empty, lower fill full and in the normal color.
            _upperFill.fillAmount = 0;
            _lowerFill.fillAmount = 1;
            _lowerFill.color = NormalColor;
        }

        #endregion

        #region Event handlers

        private void OnStartOfShift(LevelComposition arg0) {
            this._isDone = false;
        }

        private void OnLastCustomerSpawned() {
            // The clock is reset first; the done flag then keeps UpdateTimer false until the next
            // shift starts.
            this.ResetClock();
            this._isDone = true;
        }

        #region GameBar UI Input
        private void OnPauseClicked() {
            if (AutoSingleton<GameStart>.Instance.PauseAllowed) {
                PauseMenu.OnPauseClicked();
            }
        }

        private void UpdateClock() {
            if (!this.UpdateTimer) {
                return;
            }

            // Progress from 0 to 1.
            float progress = LevelScheduler.Instance.GetLevelProgressPercentage();
            _upperFill.fillAmount = 1f - progress;
            _lowerFill.fillAmount = progress;

            // Blinking begins once progress reaches the min threshold, 0.8 with the default value.
            if (progress >= _minFrequencyAtPercentage) {
                // Between blinks nothing changes until the level time passes the scheduled next
                // blink time.
                if (LevelScheduler.levelTime > _nextBlinkTime) {
                    var timeNormalized = _currentBlinkTime / _blinkDuration;
                    // The blink curve value passes through |sin| to pick the color mix, where 0 is
                    // the normal color and 1 the blink color.
                    _lowerFill.color = Color.Lerp(NormalColor, BlinkColor, Mathf.Abs(Mathf.Sin(_blinkCurve.Evaluate(timeNormalized))));
                    _currentBlinkTime += Time.deltaTime;

                    // After a blink lasting _blinkDuration, the pause before the next one comes
                    // from the frequency curve at progress mapped from min..max onto 0..1; with
                    // the default _startFrequency of 0 the pause is 0 and blinks follow back to
                    // back.
                    if (timeNormalized >= 1) {
                        var frequencyTime = MiveRix.UnityUtils.Map(
                            progress,
                            _minFrequencyAtPercentage,
                            _maxFrequencyAtPercentage, 0f, 1f);

                        var frequency = (_startFrequency) * _blinkFrequencyCurve.Evaluate(frequencyTime) * 1000f;

                        _nextBlinkTime = LevelScheduler.levelTime + frequency;
                        _currentBlinkTime = 0f;
                    }
                }
            }
        }

        public void OnPointerClick(PointerEventData eventData) {
            // Tapping the timer only raises the shared pause event, and OnPauseClicked then
            // handles it like any other pause request.
            GameEventSystem.Events.pauseClicked.Invoke();
        }
        #endregion
        #endregion
    }
}
