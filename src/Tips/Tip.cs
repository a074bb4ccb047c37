/*
 * A popup window that shows a localized message next to a target given as four world corners, with
 * an arrow aimed at it. Init stores the definition and converts the target into a screen rect for
 * click-to-close. It then places the background beside the target and the arrow on the background
 * edge facing it, and fires the open animation through DelayExec. Opening can block pointer input
 * and either pause time or schedule an automatic close. Closing raises onCloseTip, resumes time,
 * reports the tip as seen, and lifts the input block 0.1 s later.
 */
using System.Collections;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Tips
{
    public class Tip : PopupBaseWindow
    {
        [SerializeField]
        private TextMeshProUGUI text;

        [SerializeField]
        private Transform arrow;

        [SerializeField]
        private RectTransform background;

        [SerializeField]
        public bool block;

        [SerializeField]
        public bool stopTime = true;

        /// <summary>
        /// Passed to WaitForDurationInLevel when stopTime is off; zero or less disables the
        /// automatic close.
        /// </summary>
        [SerializeField]
        private int showDuration = 750;

        [SerializeField]
        private Image blockerImage;

        public TipDefinition definition { get; private set; }

        [SerializeField]
        public bool clickOnTargetToClose;

        /// <summary>
        /// Invoked right after a mouse press inside targetRect closes the tip, so that a definition
        /// can replay the click the tip took.
        /// </summary>
        public UnityEvent fakeClickAction;

        /// <summary>
        /// In screen pixels, built by SetClickRect from corners 0 and 2.
        /// </summary>
        private Rect targetRect; 
        
        private static Vector2 half = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Keeps this RectTransform centred on its parent with a centre pivot. Local points from
        /// InverseTransformPoint are then measured from the centre, which the sign tests in
        /// SetBackgroundPosition rely on.
        /// </summary>
        private void OnValidate()
        {
            var r = GetComponent<RectTransform>();
            r.anchorMin = half;
            r.anchorMax = half;
            r.anchoredPosition = Vector2.zero;
            r.pivot = half;
        }

        public void Init(string message, TipDefinition tipDef, Vector3[] corners)
        {
            // Only indexes 0 and 2 are read, as opposite corners, in the bottom-left, top-left,
            // top-right, bottom-right order that GetWorldCorners produces.
            SetClickRect(corners);
            text.SetText(Localization.Localize(message));
            SetBackgroundPosition(corners);
            // The midpoint of the two opposite corners is the target centre the arrow aims at.
            SetArrowOnRect(0.5f * (corners[0] + corners[2]));

            definition = tipDef;
            name = definition.name;
            GameEventSystem.Events.onShowTip.Invoke(definition);
            
            // The animator trigger is deferred through DelayExec, after text, background and arrow
            // have been placed.
            DelayExec(0, () =>
            {
                _animator.SetTrigger(doOpen);
            });
        }

        public void SetClickRect(Vector3[] corners)
        {
            var cam = Camera.main;
            // Example: corners projecting to (100,50) and (300,150) give Rect(100,50,200,100). The
            // origin is corner 0's screen point, so corner 0 must be the lower-left one on screen
            // for Contains to cover the target.
            var firstCornerScreenPoint = cam.WorldToScreenPoint(corners[0]);
            var lastCornerScreenPoint = cam.WorldToScreenPoint(corners[2]);
            var width = Mathf.Abs(firstCornerScreenPoint.x - lastCornerScreenPoint.x);
            var height = Mathf.Abs(firstCornerScreenPoint.y - lastCornerScreenPoint.y);
            targetRect = new Rect(firstCornerScreenPoint.x, firstCornerScreenPoint.y, width, height);
        }

        private static readonly int doOpen = Animator.StringToHash("doOpen");

        /// <summary>
        /// Only sets the text and centres the background on the point. It leaves targetRect,
        /// definition and the arrow untouched and does not fire the open animation.
        /// </summary>
        public void Init(string message, Vector3 worldPosition)
        {
            text.SetText(Localization.Localize(message));
            SetBackgroundPosition(worldPosition);
        }

        private void SetArrowOnRect(Vector3 worldPosition)
        {
            // Draws a segment from the background's local origin to the target. For each of the
            // four edges that LineSegmentsIntersect reports crossing, the arrow moves to the
            // crossing point, so a later edge overrides an earlier one. If no edge is crossed, the
            // default set below is kept.
            var rec = background.rect;
            var direction = (Vector2) background.transform.InverseTransformPoint(worldPosition);
            var dirNorm = direction.normalized;

            // Default placement at the target itself: passing -Vector2.up makes the arrow's up
            // axis point straight up.
            SetArrowAt(worldPosition, -Vector2.up);

            float ratio;
            float otherRatio;
            Vector2 cross;
            if (Vector2Extensions.LineSegmentsIntersect(Vector2.zero, direction, new Vector2(rec.xMin, rec.yMin),
                new Vector2(rec.xMin, rec.yMax), out cross, out otherRatio, out ratio))
            {
                SetArrowAt(background.transform.TransformPoint(cross), dirNorm);
            }

            if (Vector2Extensions.LineSegmentsIntersect(Vector2.zero, direction, new Vector2(rec.xMax, rec.yMin),
                new Vector2(rec.xMax, rec.yMax), out cross, out otherRatio, out ratio))
            {
                SetArrowAt(background.transform.TransformPoint(cross), dirNorm);
            }

            if (Vector2Extensions.LineSegmentsIntersect(Vector2.zero, direction, new Vector2(rec.xMin, rec.yMin),
                new Vector2(rec.xMax, rec.yMin), out cross, out otherRatio, out ratio))
            {
                SetArrowAt(background.transform.TransformPoint(cross), dirNorm);
            }

            if (Vector2Extensions.LineSegmentsIntersect(Vector2.zero, direction, new Vector2(rec.xMin, rec.yMax),
                new Vector2(rec.xMax, rec.yMax), out cross, out otherRatio, out ratio))
            {
                SetArrowAt(background.transform.TransformPoint(cross), dirNorm);
            }
        }

        private void SetArrowAt(Vector3 worldPoint, Vector2 direction)
        {
            if (!arrow)
            {
                return;
            }
            arrow.transform.position = worldPoint;
            // Up is set opposite to the given direction, so for edge placements it faces from the
            // target back toward the background centre.
            arrow.transform.up = -direction;
        }

        private void SetBackgroundPosition(Vector3 worldPosition)
        {
            var position = (Vector2) GetComponent<RectTransform>().InverseTransformPoint(worldPosition);
            background.anchoredPosition = position;
        }

        /// <summary>
        /// Puts the background beside the target on the side nearer this transform's centre.
        /// Example: the target spans local (100,50) to (200,150) with a 80x40 background. The
        /// centre (150,100) is right and up, so x = 100-40 = 60 and y = 50-20 = 30. The
        /// background's top-right corner then touches the target's bottom-left corner.
        /// </summary>
        private void SetBackgroundPosition(Vector3[] corners)
        {
            var r = GetComponent<RectTransform>();
            var corner0 = r.InverseTransformPoint(corners[0]);
            var corner1 = r.InverseTransformPoint(corners[2]);
            var center = 0.5f * (corner0 + corner1);
            var halfSize = new Vector2(background.rect.width * 0.5f, background.rect.height * 0.5f);
            var anchoredPosition = new Vector2(
                center.x > 0 ? (corner0.x - halfSize.x) : (corner1.x + halfSize.x),
                center.y < 0 ? (corner1.y + halfSize.y) : (corner0.y - halfSize.y));
            background.anchoredPosition = anchoredPosition;
        }

        public override void OnOpened()
        {
            // When stopTime is set, the pause wins and the tip never closes by itself.
            base.OnOpened();
            if (stopTime)
            {
                TimeScale.Pause();
            }
            else if (showDuration > 0)
            {
                StartCoroutine(CloseIn(showDuration));
            }
        }

        IEnumerator CloseIn(int duration)
        {
            yield return new WaitForDurationInLevel(duration);
            Close();
        }

        public override void OnOpening()
        {
            if (block)
            {
                // Blocking happens before the base opening runs.
                PointerManager.Block((int)TakeOffPointerManager.eTakeOffBlockedBy.Tips, true);
            }

            base.OnOpening();
        }

        public override void OnClosing()
        {
            // Raised before the base closing, which is what lets RankMenuInfoTip request its open
            // as RankMenuTip starts closing.
            GameEventSystem.Events.onCloseTip.Invoke(definition);
            base.OnClosing();
            if (stopTime)
            {
                TimeScale.Play();
            }
        }

        public override void OnClosed()
        {
            base.OnClosed();
            // A tip opened without a definition (second Init overload) advances the tracker queue
            // directly, so later tips are not held back.
            if (definition)
            {
                definition.Seen();
            }
            else
            {
                TipsTracker.Instance.Seen();
            }

            if (block)
            {
                // The block is lifted 0.1 s after closing, through DelayExec on the PointerManager
                // instance.
                Singleton<PointerManager>.Instance.DelayExec(0.1f,
                    () => PointerManager.Block((int)TakeOffPointerManager.eTakeOffBlockedBy.Tips, false));
            }
        }

        /// <summary>
        /// Clones the arrow for an extra target. The clone sits at the target centre m plus the
        /// target's diagonal d, along the direction from m toward this tip flattened to z=0, and
        /// its up axis faces along that direction. Example: m at the origin, tip at (3,4), d=2
        /// gives direction (0.6,0.8,0) and position (1.2,1.6,0).
        /// </summary>
        public void AddArrow(Vector3[] corners)
        {
            var m = 0.5f * (corners[0] + corners[2]);
            var d = (corners[0] - corners[2]).magnitude;
            var other = Instantiate(arrow, arrow.transform.parent, false);
            var tipPos = transform.position - m;
            tipPos.z = 0;
            tipPos.Normalize();
            other.transform.position = m + d * tipPos;
            other.up = tipPos;
        }

        private void Update()
        {
            // Closes a world-map-only tip when preventPopups is set to something other than this
            // Tip.
            if (definition && definition.onlyInWorldMap && WorldMapDayButton_UI.preventPopups 
                && WorldMapDayButton_UI.preventPopups != this)
            {
                Close();
            }
            
            if (!clickOnTargetToClose) return;
            // The check is in screen space against targetRect. Close runs before fakeClickAction.
            if (Input.GetMouseButtonDown(0))
            {
                if (targetRect.Contains(Input.mousePosition))
                {
                    Close();
                    fakeClickAction.Invoke();
                }
            }
        }

        public void SetBlockerColor(Color color)
        {
            if (blockerImage)
            {
                blockerImage.color = color;
            }
        }
    }
}
