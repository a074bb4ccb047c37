/*
 * Builds straight-line gestures between the start and end transforms. CreateGestureAction disables
 * any swipe actions already on the cursor, then reuses or adds the one matching the gesture type
 * and enables only that one. The shared base projects the finger onto the start-to-end segment as
 * a fraction of its length. The single, looping, gauge-swipe and tap-gauge variants turn that
 * fraction, or taps, into Progress, counts and the handle position.
 */
using System;
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class SwipeGesture : BaseGesture
{
    protected override void CreateGestureAction(GestureParameters parameters)
    {
        var go = cursorImage.gameObject;
        SingleSwipeGestureAction singleSwipeGestureAction = go.GetComponent<SingleSwipeGestureAction>();
        LoopSwipeGestureAction loopSwipeGestureAction = go.GetComponent<LoopSwipeGestureAction>();
        GaugeSwipeGestureAction gaugeGestureAction = go.GetComponent<GaugeSwipeGestureAction>();
        GaugeTouchGestureAction gaugeTouchGestureAction = go.GetComponent<GaugeTouchGestureAction>();
        
        // Components left over from an earlier gesture are switched off first. The gauge variants
        // drain in Update, which a disabled component does not run.
        if(loopSwipeGestureAction)
            loopSwipeGestureAction.enabled = false;
        if(gaugeGestureAction)
            gaugeGestureAction.enabled = false;
        if(singleSwipeGestureAction)
            singleSwipeGestureAction.enabled = false;
        if (gaugeTouchGestureAction)
            gaugeTouchGestureAction.enabled = false;


        switch (parameters.gestureType)
        {
            case GestureType.SingleSwipe:
                singleSwipeGestureAction = singleSwipeGestureAction ? singleSwipeGestureAction : cursorImage.gameObject.AddComponent<SingleSwipeGestureAction>();
                singleSwipeGestureAction.InitSwipe(this, parameters);
                gestureAction = singleSwipeGestureAction;
                break;
            case GestureType.LoopSwipe:
                loopSwipeGestureAction = loopSwipeGestureAction ? loopSwipeGestureAction : cursorImage.gameObject.AddComponent<LoopSwipeGestureAction>();
                loopSwipeGestureAction.InitSwipe(this, parameters);
                gestureAction = loopSwipeGestureAction;
                break;
            case GestureType.GaugeSwipe:
                gaugeGestureAction = gaugeGestureAction ? gaugeGestureAction : cursorImage.gameObject.AddComponent<GaugeSwipeGestureAction>();
                gaugeGestureAction.InitSwipe(this, parameters);
                gestureAction = gaugeGestureAction;
                break;
            case GestureType.GaugeTouch:
                gaugeTouchGestureAction = gaugeTouchGestureAction ? gaugeTouchGestureAction : cursorImage.gameObject.AddComponent<GaugeTouchGestureAction>();
                gaugeTouchGestureAction.InitSwipe(this, parameters);
                gestureAction = gaugeTouchGestureAction;
                break;
            default:
                // Gesture types that have no swipe action here are rejected.
                throw new ArgumentOutOfRangeException();
        }
        gestureAction.enabled = true;
    }

    [SerializeField] private Transform start;
    [SerializeField] private Transform end;
    [SerializeField] private Image arrow;
    [Space]
    [SerializeField] private Sprite singleSwipeArrow;
    [SerializeField] private Sprite loopSwipeArrow;
    [SerializeField] private float initialSwipeGaugeProgress = .25f;
    /// <summary>
    /// Starting Progress for tap gauges, which is zero unless set in the inspector.
    /// </summary>
    [SerializeField] private float initialTouchGaugeProgress;

    private abstract class SwipeGestureAction : GestureAction
    {
        protected Vector2 startPosition;
        private Vector2 endPosition;
        protected Vector2 startToEnd;
        private float startToEndSquareMagniture;
        protected float z;

        public virtual void InitSwipe(SwipeGesture swipeGesture, GestureParameters parameters)
        {
            BaseInit(swipeGesture, parameters);

            // The direction arrow is hidden for touch gestures.
            swipeGesture.arrow.gameObject.SetActive(!parameters.IsTouch);

            z = swipeGesture.transform.position.z;

            var d = parameters.swipeDirection;
            // The direction's integer value times 90 gives the arrow's rotation, and any value
            // above zero also mirrors it vertically. For example, value 2 gives 180° with a Y
            // scale of −1.
            float angle = 90 * (int) d;
            float scaleY = (int) d <= 0 ? 1 : -1;
            swipeGesture.arrow.transform.localScale = new Vector3(1, scaleY, 1);
            swipeGesture.arrow.transform.localEulerAngles = new Vector3(0, 0, angle);

            startPosition = swipeGesture.start.position;
            // Seeding the finger at the start makes the first projected progress read 0.
            fingerPosition = startPosition;
            HandlePosition = new Vector3(startPosition.x, startPosition.y, z);
            endPosition = swipeGesture.end.position;
            startToEnd = endPosition - startPosition;
            startToEndSquareMagniture = startToEnd.sqrMagnitude;
        }

        /// <summary>
        /// Projects the finger onto the segment: 0 at start, 1 at end, with sideways offset
        /// ignored. The result can fall below 0 or above 1. For example, start (0,0), end (10,0)
        /// and finger (5,3) give 50/100 = 0.5.
        /// </summary>
        protected float GetFingerProgress()
        {
            return Vector2.Dot(fingerPosition - startPosition, startToEnd) /
                   startToEndSquareMagniture;
        }
    }

    private class SingleSwipeGestureAction : SwipeGestureAction
    {
        private Image arrowFill;
        public override void InitSwipe(SwipeGesture owner, GestureParameters parameters)
        {
            base.InitSwipe(owner, parameters);    
            owner.arrow.sprite = owner.singleSwipeArrow;
            arrowFill = owner.arrowFill;
        }
        /// <summary>
        /// Adds rate times frame time, then moves the fill and the handle along the segment to
        /// match.
        /// </summary>
        protected override void ForceProgress(float delta)
        {
            Progress += delta * Time.deltaTime;
            if(arrowFill)
                arrowFill.fillAmount = Progress;
            HandlePosition = startPosition + startToEnd * Progress;
        }

        protected override void OnDrag()
        {
            float fingerProgress = GetFingerProgress();

            // Progress only ratchets forward, so dragging back neither lowers it nor empties the
            // fill.
            if (fingerProgress > Progress)
            {
                Progress = fingerProgress;
                if(arrowFill)
                    arrowFill.fillAmount = Progress;
            }

            // The handle follows the owner's TotalProgress rather than this action's Progress.
            var endPos = startToEnd * owner.TotalProgress;
            HandlePosition = new Vector3(startPosition.x + endPos.x, startPosition.y + endPos.y, z);
        }

        public override Vector3 GetAntPos(float f)
        {
            return new Vector3(startPosition.x + f * startToEnd.x, startPosition.y + f * startToEnd.y, z);
        }
    }

    /// <summary>
    /// A back-and-forth swipe in which each reversal takes one count, with progress tied to
    /// distance travelled on each leg.
    /// </summary>
    private class LoopSwipeGestureAction : SwipeGestureAction
    {
        private bool forward;
        protected float localProgress;
        private Animator animator;
        private Image arrowFill;

        public override void InitSwipe(SwipeGesture owner, GestureParameters parameters)
        {
            base.InitSwipe(owner, parameters);
            localProgress = 0;
            forward = true;
            owner.arrow.sprite = owner.loopSwipeArrow;
            arrowFill = owner.arrowFill;
            if (owner.gameplayAnimator)
            {
                animator = owner.gameplayAnimator;
                var direction = parameters.swipeDirection;
                animator.SetFloat("direction", direction == SwipeDirection.Up?0:1 );
            }
        }

        /// <summary>
        /// Moves along the current leg through Move, so forced progress still reverses direction
        /// and takes counts.
        /// </summary>
        protected override void ForceProgress(float delta)
        {
            float localProgress1 =
                localProgress + delta * (forward ? Time.deltaTime : -Time.deltaTime);
            Move(localProgress1);
        }

        protected override void OnDrag()
        {
            Move(GetFingerProgress());
        }

        /// <summary>
        /// On a forward leg, the position follows the finger up to 1, and reaching 1 reverses the
        /// direction. If the finger falls back after at least gameTolerance was covered, the
        /// direction reverses early. For example, with a tolerance of 0.8, a position of 0.85 and a
        /// finger pulled back to 0.6, the count drops and the position stays at 0.85. The backward
        /// leg mirrors this toward 0.
        /// </summary>
        private void Move(float fingerProgress)
        {
            float lastProgress = localProgress;
            bool isNeedChangeDirection = false;
            
            if (forward)
            {
                if (fingerProgress >=
                    localProgress) //Add missing progress when the finger was too quick
                {
                    localProgress = Mathf.Min(fingerProgress, 1f);
                    if (localProgress >= 1f)
                        isNeedChangeDirection = true;
                }
                else if (localProgress >= gameTolerance)
                    isNeedChangeDirection = true;

            }
            else
            {
                if (fingerProgress <
                    localProgress) //Add missing progress when the finger was too quick
                {
                    localProgress = Mathf.Max(0f, fingerProgress);
                    if (localProgress <= 0f)
                        isNeedChangeDirection = true;
                }
                else if (localProgress <= 1f - gameTolerance)
                    isNeedChangeDirection = true;
            }

            if (isNeedChangeDirection)
            {
                owner.CountToGo--;
                forward = !forward;
                // animator is only assigned when gameplayAnimator is set, so both it and arrowFill
                // may be missing.
                if (animator)
                    animator.SetFloat("direction", forward ? 0 : 1);
                if (arrowFill)
                    arrowFill.transform.localScale = new Vector3(-arrowFill.transform.localScale.x, 1, 1);
            }

            // lastProgress is reused as the distance moved on this call. Moving from 0.3 to 0.7
            // with wantedCount 4 adds 0.1.
            lastProgress = Mathf.Abs(lastProgress - localProgress);
            if (lastProgress > 0)
                Progress += lastProgress / owner.wantedCount;

            var pos = startToEnd * localProgress;
            HandlePosition = new Vector3(startPosition.x + pos.x, startPosition.y + pos.y, z);

            UpdateFill();
        }

        private void UpdateFill()
        {
            // On the way back the fill shows 1 − localProgress, so it grows as the handle returns
            // toward the start.
            if (owner.CountToGo == 1 && arrowFill)
                arrowFill.fillAmount = !forward ? 1 - localProgress : localProgress;
        }

        public override float AnimProgress
        {
            get
            {
                if (owner.animationProgressType != GestureParameters.AnimationProgressType.Local)
                    return base.AnimProgress;
                return localProgress;
            }
        }

        public override Vector3 GetAntPos(float f)
        {
            // On a backward leg, f is measured from the end.
            if (!forward)
                f = 1 - f;
            return new Vector3(startPosition.x + f * startToEnd.x, startPosition.y + f * startToEnd.y, z);
        }
    }

    /// <summary>
    /// A single-count gauge that grows from movement in either direction and relies on UpdateGauge
    /// running every frame.
    /// </summary>
    private class GaugeSwipeGestureAction : LoopSwipeGestureAction
    {

        private float decreaseSpeed;
        private bool hadForwardProgress;
        private bool hadBackwardProgress;
        public override void InitSwipe(SwipeGesture owner, GestureParameters parameters)
        {
            base.InitSwipe(owner, parameters);
            owner.wantedCount = 1;
            owner.CountToGo = 1;
            decreaseSpeed = parameters.decreaseSpeed;
            hadForwardProgress = false;
            hadBackwardProgress = false;
            Progress = owner.initialSwipeGaugeProgress;
        }

        protected override void OnDrag()
        {
            // Clamping stops overshoot past either end from inflating the measured movement.
            float fingerProgress = Mathf.Clamp01(GetFingerProgress());
            float deltaProgress = fingerProgress - localProgress;
            if (deltaProgress > 0)
                hadForwardProgress = true;
            if (deltaProgress < 0)
                hadBackwardProgress = true;
            deltaProgress = Mathf.Abs(deltaProgress);
            localProgress = fingerProgress;
            var pos = startPosition + startToEnd * localProgress;
            HandlePosition = pos.ToXY(z);
            // Progress is withheld until the finger has moved both forward and backward since
            // init, so a first one-way stroke only moves the handle.
            if (!hadBackwardProgress || !hadForwardProgress) return;
            
            Progress += increaseCurve==null? deltaProgress : increaseCurve.Evaluate(deltaProgress);
        }

        public override Vector3 GetAntPos(float f)
        {
            // The direction flips every half second. Time 0.3 gives 0 (even), which reverses f,
            // while time 0.7 gives 1 and leaves f forward.
            if (((int) (Time.time * 2) & 1) == 0)
                f = 1 - f;
            return new Vector3(startPosition.x + f * startToEnd.x, startPosition.y + f * startToEnd.y, z);
        }

        private void Update()
        {
            UpdateGauge(decreaseSpeed);
        }
    }
    
    /// <summary>
    /// A gauge filled by taps instead of drags: OnDrag does nothing and the cursor always reports
    /// itself as not dragged.
    /// </summary>
    private class GaugeTouchGestureAction : SwipeGestureAction, IPointerClickHandler
    {
        private float decreaseSpeed;

        protected override void ForceProgress(float delta)
        {
            Progress += delta * Time.deltaTime;
        }

        protected override void OnDrag()
        {
        }

        /// <summary>
        /// Writes are discarded, so this always reads false.
        /// </summary>
        public override bool CursorDraged { get => false; protected set { } }

        public override void InitSwipe(SwipeGesture swipe, GestureParameters parameters)
        {
            base.InitSwipe(swipe, parameters);
            decreaseSpeed = parameters.decreaseSpeed;
            // Moves the handle to the owner's position, overriding the start point set by the
            // base.
            HandlePosition = owner.transform.position;
            Progress = swipe.initialTouchGaugeProgress;
        }

        public override Vector3 GetAntPos(float f)
        {
            // Returns the same constant point whatever f is.
            return new Vector3(100000, 100000, 100000);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Without a curve each tap adds 0.5. With a curve, the curve is evaluated at the
            // current Progress, so the step depends on how full the gauge already is.
            Progress += increaseCurve != null ? increaseCurve.Evaluate(Progress) : .5f;
        }

        private void Update()
        {
            UpdateGauge(decreaseSpeed);
        }
    }
}
