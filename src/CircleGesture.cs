/*
 * Runs a drag-around-a-circle gesture. The owner's world position is the circle's center, and the
 * handle's distance from it when InitCircle runs is the radius. CreateGestureAction reuses or adds
 * the nested action on the cursor image and calls InitCircle, which must run before the drag and
 * frame callbacks use the center, radius, angles and AddProgress delegate. Each drag turns finger
 * movement in the chosen direction into a fraction of a turn and passes it to a delegate picked
 * once at init for gauge, curved-gauge or counted mode. FixedUpdate eases the handle along the arc
 * toward the last accepted angle.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CircleGesture : BaseGesture
{
    protected override void CreateGestureAction(GestureParameters parameters)
    {
        // An action already on the cursor is reused rather than a second one being added, and
        // InitCircle then resets its fields for the new parameters.
        CircleGestureAction circleGestureAction = cursorImage.gameObject.GetComponent<CircleGestureAction>() ??
                                                  cursorImage.gameObject.AddComponent<CircleGestureAction>();
        circleGestureAction.InitCircle(this, parameters);
        gestureAction = circleGestureAction;
    }


    /// <summary>
    /// The X sign is toggled rather than set, so each anticlockwise InitCircle mirrors these
    /// transforms once more.
    /// </summary>
    [SerializeField] private RectTransform[] _flipWhenAntiClockwise;
    /// <summary>
    /// These two multipliers of the measured radius bound the ring where a drag may start. With a
    /// radius of 100 and the defaults, that ring runs from 80 to 140.
    /// </summary>
    [SerializeField] private float toleranceMinRadius = 0.8f;
    [SerializeField] private float toleranceMaxRadius = 1.4f;
    /// <summary>
    /// This is the interpolation factor given to Vector3.Slerp on each physics step. At 0.01 the
    /// handle covers 1% of the remaining way toward the cursor angle per step.
    /// </summary>
    [SerializeField] private float cursorSpeed = 0.01f;
    [SerializeField] private float initialGaugeProgressForSwipe = 0.25f;

    private class CircleGestureAction : GestureAction
    {
        /// <summary>
        /// A full turn in radians, used both to wrap angle differences and to turn a radian step
        /// into a fraction of a turn.
        /// </summary>
        protected float PI2 = Mathf.PI * 2;

        private Vector2 centerPosition;
        private float radius;
        private float z;
        private float startAngle;
        protected CircleDirection direction;
        private float cursorSpeed;
        /// <summary>
        /// It stays zero outside gauge mode, which turns off the drain call in FixedUpdate.
        /// </summary>
        private float decreaseSpeed;

        private float minRadius;
        private float maxRadius;

        private Image circleFill;


        /// <summary>
        /// fingerAngle comes from Atan2, in the range -π to π. cursorAngle is the last angle
        /// accepted as progress, and the handle is eased toward it.
        /// </summary>
        protected float fingerAngle;
        protected float cursorAngle;

        /// <summary>
        /// In counted mode this holds the current lap fraction, which is reduced by gameTolerance
        /// each time a count is taken.
        /// </summary>
        private float localProgress;

        private Action<float> AddProgress;

        /// <summary>
        /// Adds rate times frame time, then places the handle localProgress turns from startAngle
        /// in the gesture direction. In gauge modes localProgress is not advanced, so the handle
        /// stays at the start angle.
        /// </summary>
        protected override void ForceProgress(float delta)
        {
            AddProgress(delta * Time.deltaTime);
            float targetAngle = startAngle + (direction == CircleDirection.ClockWise ? -2f : 2f) * Mathf.PI * localProgress;
            HandlePosition =
                centerPosition + radius * new Vector2(Mathf.Cos(targetAngle), Mathf.Sin(targetAngle));
            UpdateFill();
        }

        /// <summary>
        /// A finger with radius 100 at distance 150 from the center is refused before the base
        /// checks run.
        /// </summary>
        protected override bool IsFingerInPositionToDrag()
        {
            var distanceToCenter = (fingerPosition - centerPosition).magnitude;
            if (distanceToCenter > maxRadius)
                return false;
            if (distanceToCenter < minRadius)
                return false;

            return base.IsFingerInPositionToDrag();
        }

        public void InitCircle(CircleGesture circleGesture, GestureParameters parameters)
        {
            BaseInit(circleGesture, parameters);

            var position = circleGesture.transform.position;
            centerPosition = position;

            z = position.z;
            var handlePosition = HandlePosition;
            // The radius is read from the handle before it is repositioned below, so wherever the
            // handle sits before init sets the circle's size.
            radius = (centerPosition - (Vector2) handlePosition).magnitude;

            minRadius = radius * circleGesture.toleranceMinRadius;
            maxRadius = radius * circleGesture.toleranceMaxRadius;

            //Start angle in Radians
            startAngle = (parameters.startAngle) * Mathf.Deg2Rad;
            //Clamp Angle
            if (startAngle > Mathf.PI)
            {
                // This brings the angle into the range Atan2 returns, so the first difference
                // measured in OnDrag is small. For example, 270° is 4.71 rad and becomes -1.57.
                startAngle -= PI2;
            }

            cursorAngle = startAngle;

            // position still holds the owner's world position here, so the handle lands radius
            // away at startAngle and keeps the owner's z.
            position += new Vector3(
                      radius * Mathf.Cos(startAngle),
                      radius * Mathf.Sin(startAngle), 0);

            HandlePosition = position;

            if (parameters.circleDirection == CircleDirection.AntiClockWise)
            {
                foreach (var trans in circleGesture._flipWhenAntiClockwise)
                {
                    var scale = trans.localScale;
                    scale = new Vector3(-scale.x, scale.y, scale.z);
                    trans.localScale = scale;
                }
            }

            if (circleGesture.gameplayAnimator)
                circleGesture.gameplayAnimator.SetFloat("direction", parameters.circleDirection==CircleDirection.ClockWise?1:0);
            direction = parameters.circleDirection;
            decreaseSpeed = parameters.IsGauge ? parameters.decreaseSpeed : 0;
            cursorSpeed = circleGesture.cursorSpeed;
            // The delegate is fixed here, so whether a curve is used is decided at init.
            if (parameters.IsGauge)
            {
                if(increaseCurve==null)
                    AddProgress = AddProgressForGauge;
                else
                    AddProgress = AddProgressForGaugeWithCurve;
                Progress = circleGesture.initialGaugeProgressForSwipe;
            }
            else
                AddProgress = AddProgressForSwipe;
            
            circleFill = circleGesture.arrowFill;
        }

        /// <summary>
        /// Builds the target point on the circle at cursorAngle, relative to the owner, and slerps
        /// the handle's current offset toward it. The handle therefore trails the finger along the
        /// arc instead of jumping.
        /// </summary>
        private void FixedUpdate()
        {
            var local = new Vector3(
                      radius * Mathf.Cos(cursorAngle),
                      radius * Mathf.Sin(cursorAngle), z);
            local = Vector3.Slerp(HandlePosition - owner.transform.position, local, cursorSpeed);
            HandlePosition = owner.transform.position + local;
            
            if (decreaseSpeed > 0f)
                UpdateGauge(decreaseSpeed);
        }

        /// <summary>
        /// Snaps fingerPosition onto the circle and returns the signed angle from cursorAngle to
        /// the finger, wrapped into -π to π. For example, a cursor at 3.0 rad and a finger at -3.0
        /// rad give -6.0, which wraps to 0.28: a small anticlockwise step, not most of a turn
        /// backwards.
        /// </summary>
        protected float ComputeFingerPositionAndAngle()
        {
            fingerPosition -= centerPosition;
            fingerPosition.Normalize();
            fingerAngle = Mathf.Atan2(fingerPosition.y, fingerPosition.x);
            fingerPosition = fingerPosition * radius + centerPosition;
            float angleDif = fingerAngle - cursorAngle;
            while (angleDif > Mathf.PI)
            {
                angleDif -= PI2;
            }

            while (angleDif < -Mathf.PI)
            {
                angleDif += PI2;
            }

            return angleDif;
        }

        private void AddProgressForGaugeWithCurve(float delta)
        {
            // The curve reshapes the raw turn fraction before it is added.
            delta = increaseCurve.Evaluate(delta);
            Progress += delta;
        }

        private void AddProgressForGauge(float delta)
        {
            Progress += delta;
        }

        /// <summary>
        /// Only one count can be taken per call. With wantedCount 3, a quarter turn adds 0.25 to
        /// localProgress and 0.0833 to Progress.
        /// </summary>
        private void AddProgressForSwipe(float delta)
        {
            localProgress += delta;

            if (localProgress > gameTolerance)
            {
                localProgress -= gameTolerance;
                owner.CountToGo--;
            }

            Progress += delta / owner.wantedCount;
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

        protected override void OnDrag()
        {
            float angleDif = ComputeFingerPositionAndAngle();

            // Clockwise movement needs a negative difference. Backward movement neither adds
            // progress nor moves cursorAngle, so the finger must pass the last accepted angle
            // again before anything counts. A quarter turn gives |±1.571| / 2π = 0.25.
            if (direction == CircleDirection.ClockWise ? angleDif < 0 : angleDif > 0)
            {
                AddProgress(Mathf.Abs(angleDif) / PI2);
                cursorAngle = fingerAngle;
            }

            UpdateFill();
        }

        /// <summary>
        /// The fill tracks the lap fraction only while the final count remains.
        /// </summary>
        private void UpdateFill()
        {
            if (owner.CountToGo == 1 && circleFill)
                circleFill.fillAmount = localProgress;
        }

        /// <summary>
        /// f is measured in turns from startAngle in the gesture direction. For example, f = 0.25
        /// clockwise gives startAngle − π/2 on the circle.
        /// </summary>
        public override Vector3 GetAntPos(float f)
        {
            float finalAngle =
                (direction == CircleDirection.AntiClockWise ? f * PI2 : f * -PI2) + startAngle;

            return new Vector3(centerPosition.x + radius * Mathf.Cos(finalAngle),
                    centerPosition.y + radius * Mathf.Sin(finalAngle), z);
        }
    }
}
