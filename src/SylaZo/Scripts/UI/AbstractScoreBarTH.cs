/*
 * Shows score progress on a UI image, either as a Filled image's fillAmount or as a Sliced image
 * whose width is scaled against a background rect, while subclasses supply the scoring math
 * through FillWithAnimation and SetForScore. InitWithBalancing should run before any fill
 * animation, because it stores the balancing and turns the fill duration into a per-second speed,
 * and BarPositionForCurrentFill also reads that balancing. AnimateForScore runs the subclass
 * coroutine on this component. The optional mouse reward object turns white from a stored level
 * result, or has its Animator switched on when the mouseFound event fires.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ELRENOR;
using UI.ResultScreen;
using UnityEngine;
using UnityEngine.UI;

namespace SylaZo.Scripts.UI {
    // Base class for score bars that give the ability of animating and setting the fill amount
    public abstract class AbstractScoreBarTH : MonoBehaviour {
        [SerializeField]
        private bool _isVertical;
        [SerializeField]
        protected Image _scoreImage;
        [SerializeField]
        private RectTransform _scoreBGTransform;
        [SerializeField]
        private RectTransform _newScoreReceivedTransform;

        [Header("General")]
        [SerializeField]
        private float _scoreFillDuration = 3.0f;
        [SerializeField]
        protected float _scoreFillDelay = 0.25f;
        [SerializeField]
        protected GameObject _mouseReward;

        /// <summary>
        /// Static flag shared by every score bar instance; subclasses set it, and destroying any
        /// instance clears it again.
        /// </summary>
        public static bool Loaded {
            get;
            protected set;
        }

        protected LevelBalancing _currentBalancing;
        protected float _currentScoreDisplayValue;
        protected float _scoreCurveEvaluation;
        protected float _scoreFillSpeed;

        /// <summary>
        /// Looks up the fill image's RectTransform on first use and caches it in
        /// FILL_RECT_TRANSFORM for later calls.
        /// </summary>
        public RectTransform FillRectTransform {
            get {
                if (FILL_RECT_TRANSFORM == null) {
                    FILL_RECT_TRANSFORM = _scoreImage.GetComponent<RectTransform>();
                }
                return FILL_RECT_TRANSFORM;
            }
        }

        [HideInInspector]
        private EndOfShiftCamera _endOfShiftCamera;
        public EndOfShiftCamera endOfShiftCamera {
            get { return _endOfShiftCamera; }
            set { _endOfShiftCamera = value; }
        }

        private RectTransform FILL_RECT_TRANSFORM;

        public abstract IEnumerator FillWithAnimation(int playerScore, bool isResultScreen = false);
        public abstract void SetForScore(int playerScore, ScoreSystem.LevelResult oldResult = null);

        void OnDestroy() {
            AbstractScoreBarTH.Loaded = false;
        }

        protected virtual void OnEnable() {
            using (GameEventSystem.Context(this)) {
                var events = GameEventSystem.Events;

                // Subscribes only when a reward object is assigned; the listener ignores the event
                // argument and just enables the reward's Animator.
                if (_mouseReward) {
                    events.mouseFound.AddListener(mouse => {
                        _mouseReward.GetComponent<Animator>().enabled = true;
                    });
                }
            }
        }

        public virtual void InitWithBalancing(LevelBalancing levelCompoBalancing, bool isResultScreen = false) {
            _currentBalancing = levelCompoBalancing;
            // Converts the duration into a rate per second, e.g. the default 3 s gives about 0.333
            // of the bar per second; a zero duration yields float infinity.
            _scoreFillSpeed = 1f / _scoreFillDuration;
        }

        public virtual void SetPreviousResults(ScoreSystem.LevelResult result) {
            CheckSetMouseFromLevelResult(result);
        }

        protected void CheckSetMouseFromLevelResult(ScoreSystem.LevelResult result) {
            // A null result, or a result without the mouse found, leaves the reward's color
            // untouched.
            if (result != null && result.mouseFound && _mouseReward != null) {
                _mouseReward.GetComponent<Image>().color = Color.white;
            }
        }

        public void AnimateForScore(int playerScore) {
            StartCoroutine(this.FillWithAnimation(playerScore));
        }

        /// <summary>
        /// Returns a point in parentCanvas space marking where the fill currently ends, checked in
        /// priority order: an explicit marker transform, then the present objective gauge once
        /// enough artifact pieces are found in a non-past level, then the edge of a Filled image,
        /// and otherwise an offset by the fill rect's width.
        /// </summary>
        public Vector2 BarPositionForCurrentFill(RectTransform parentCanvas) {
            if (_newScoreReceivedTransform) {
                return PlaneProj.Instance.WorldToRect(_newScoreReceivedTransform.position, parentCanvas);
            }

            // Reads _currentBalancing, so InitWithBalancing must already have run by the time this
            // branch is reached.
            if (!_currentBalancing.IsPastLevel() && ObjectiveGauge.Instance && ScoreSystem.Instance.ArtifactPiecesFound >= _currentBalancing.digFindConfig.ArtifactPiecesToFind) {
                var fill = ObjectiveGauge.Instance.PresentBarFill;
                var rectTransform = fill.GetComponent<RectTransform>();
                // Moves from the rect's center to the fill edge, e.g. a fill of 0.75 on a 200-wide
                // rect adds 200 × 0.25 = 50 on x.
                return PlaneProj.Instance.WorldToRect(rectTransform.position, parentCanvas) + new Vector2(rectTransform.sizeDelta.x * (fill.fillAmount - 0.5f), 0);
            }

            if (_scoreImage.type == Image.Type.Filled) {
                // Applies the same center-to-edge shift, along y for a vertical bar and along x
                // otherwise.
                return PlaneProj.Instance.WorldToRect(FillRectTransform.position, parentCanvas) + (_isVertical ? new Vector2(0, FillRectTransform.sizeDelta.y * (_scoreImage.fillAmount - 0.5f)) : new Vector2(FillRectTransform.sizeDelta.x * (_scoreImage.fillAmount - 0.5f), 0));
            }

            Vector2 movingOffset;
            var angle = FillRectTransform.sizeDelta.x;
            // The width value goes only on the axis the bar runs along, and the other component
            // stays 0.
            movingOffset = new Vector2(_isVertical ? 0 : angle, _isVertical ? angle : 0);

            return PlaneProj.Instance.WorldToRect(FillRectTransform.position, parentCanvas) + movingOffset;
        }

        /// <summary>
        /// fillAmount is expected in 0..1. For Sliced images the width becomes that fraction of the
        /// background width, e.g. 0.5 of 400 gives 200, and the current height is kept.
        /// </summary>
        protected void FillScoreBarImage(float fillAmount) {
            switch (_scoreImage.type) {
                case UnityEngine.UI.Image.Type.Sliced:
                    FillRectTransform.sizeDelta = new Vector2(_scoreBGTransform.sizeDelta.x * fillAmount, FillRectTransform.sizeDelta.y);
                    break;
                case UnityEngine.UI.Image.Type.Filled:
                    _scoreImage.fillAmount = fillAmount;
                    break;
                default:
                    // Any other image type leaves the bar unchanged and only logs.
                    Debug.Log("Score image sprite type does not support filling. Set it Filled/Sliced");
                    break;
            }
        }
    }
}
