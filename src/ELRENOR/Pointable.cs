using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ELRENOR
{
    /// <summary>
    /// An object the PointerManager can point at; hitboxes are rectangles around the object, cached
    /// in world space by RefreshHitbox.
    /// </summary>
    public class Pointable : ELRENORMono
    {
        public int priority;
        public bool overridePriority;

        [Tooltip("Hitboxes relative to the object position, in world units. Empty: the RectTransform rect, the Collider2D or the sprite bounds are used.")]
        [SerializeField] protected List<Rect> hitboxes = new List<Rect>();

        public UnityEvent OnPointerClicked = new UnityEvent();
        public UnityEvent OnPointerEnter = new UnityEvent();
        public UnityEvent OnPointerExit = new UnityEvent();
        public UnityEvent OnPointerPressed = new UnityEvent();
        public UnityEvent OnPointerReleased = new UnityEvent();

        /// <summary>
        /// Filled by RefreshHitbox. hitboxReady makes the first query build the list lazily.
        /// </summary>
        private readonly List<Rect> worldHitboxes = new List<Rect>();
        private bool hitboxReady;

        public bool isPressed { get; private set; }

        protected virtual void OnEnable()
        {
            RefreshHitbox(transform.position);
            PointerManager.RemovePointableObject(this);
            PointerManager.AddPointableObject(this);
        }

        protected virtual void OnDisable()
        {
            isPressed = false;
            PointerManager.RemovePointableObject(this);
        }

        protected virtual void OnDestroy()
        {
            PointerManager.RemovePointableObject(this);
        }

        /// <summary>
        /// Rects are built as if the object stood at position, which may differ from
        /// transform.position. The first source found wins: the hitboxes list, then a
        /// RectTransform, then a Collider2D, then sprite bounds. With none, nothing is ever hit.
        /// </summary>
        public void RefreshHitbox(Vector2 position)
        {
            worldHitboxes.Clear();
            // Set even when no rect results, so an empty list is not rebuilt on every query.
            hitboxReady = true;
            if (hitboxes != null && hitboxes.Count > 0)
            {
                foreach (Rect box in hitboxes)
                {
                    // Offsets ignore rotation and scale: box (-1,-1,2,2) at (5,3) covers (4,2) to
                    // (6,4).
                    worldHitboxes.Add(new Rect(position.x + box.x, position.y + box.y, box.width, box.height));
                }
                return;
            }

            RectTransform rectTransform = transform as RectTransform;
            if (rectTransform != null)
            {
                Vector3[] corners = new Vector3[4];
                rectTransform.GetWorldCorners(corners);
                Vector2 offset = position - (Vector2)transform.position;
                worldHitboxes.Add(RectFromCorners(corners, offset));
                return;
            }

            Collider2D collider = GetComponent<Collider2D>();
            if (collider)
            {
                // Leaves the list empty, so HitboxesContainPoint asks the collider on every query.
                return;
            }

            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            if (spriteRenderer)
            {
                Bounds bounds = spriteRenderer.bounds;
                Vector2 offset = position - (Vector2)transform.position;
                worldHitboxes.Add(new Rect(bounds.min.x + offset.x, bounds.min.y + offset.y, bounds.size.x, bounds.size.y));
            }
        }

        public bool HitboxesContainPoint(Vector2 point)
        {
            if (!hitboxReady)
            {
                RefreshHitbox(transform.position);
            }

            for (int i = 0; i < worldHitboxes.Count; i++)
            {
                if (worldHitboxes[i].Contains(point))
                {
                    return true;
                }
            }

            // The collider is asked only when there are no rects. It uses its live position, not
            // the one given to RefreshHitbox.
            if (worldHitboxes.Count == 0)
            {
                Collider2D collider = GetComponent<Collider2D>();
                if (collider && collider.OverlapPoint(point))
                {
                    return true;
                }
            }

            return false;
        }

        // Bottom-left, top-left, top-right, bottom-right, like RectTransform.GetWorldCorners.
        public void GetWorldCorners(Vector3[] corners)
        {
            if (!hitboxReady)
            {
                RefreshHitbox(transform.position);
            }

            float z = transform.position.z;
            if (worldHitboxes.Count == 0)
            {
                Vector3 p = transform.position;
                corners[0] = corners[1] = corners[2] = corners[3] = p;
                Collider2D collider = GetComponent<Collider2D>();
                if (collider)
                {
                    Bounds b = collider.bounds;
                    corners[0] = new Vector3(b.min.x, b.min.y, z);
                    corners[1] = new Vector3(b.min.x, b.max.y, z);
                    corners[2] = new Vector3(b.max.x, b.max.y, z);
                    corners[3] = new Vector3(b.max.x, b.min.y, z);
                }
                return;
            }

            // Corners enclose all rects: (0,0,1,1) and (2,0,1,1) give (0,0) to (3,1).
            float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
            foreach (Rect r in worldHitboxes)
            {
                xMin = Mathf.Min(xMin, r.xMin);
                yMin = Mathf.Min(yMin, r.yMin);
                xMax = Mathf.Max(xMax, r.xMax);
                yMax = Mathf.Max(yMax, r.yMax);
            }

            corners[0] = new Vector3(xMin, yMin, z);
            corners[1] = new Vector3(xMin, yMax, z);
            corners[2] = new Vector3(xMax, yMax, z);
            corners[3] = new Vector3(xMax, yMin, z);
        }

        public void SetPointableIsPressed(bool pressed)
        {
            isPressed = pressed;
        }

        public void TriggerOnClicked()
        {
            OnPointerClicked.Invoke();
        }

        public void TriggerOnPointerEnter()
        {
            OnPointerEnter.Invoke();
        }

        public void TriggerOnPointerExit()
        {
            OnPointerExit.Invoke();
        }

        public void TriggerOnPressed()
        {
            // isPressed is cleared only by SetPointableIsPressed(false) or OnDisable.
            isPressed = true;
            OnPointerPressed.Invoke();
        }

        public void TriggerOnReleased()
        {
            OnPointerReleased.Invoke();
        }

        private static Rect RectFromCorners(Vector3[] corners, Vector2 offset)
        {
            // Corners 0 and 2 are opposite. Min/Max keep the size positive under negative scale.
            float xMin = Mathf.Min(corners[0].x, corners[2].x), xMax = Mathf.Max(corners[0].x, corners[2].x);
            float yMin = Mathf.Min(corners[0].y, corners[2].y), yMax = Mathf.Max(corners[0].y, corners[2].y);
            return new Rect(xMin + offset.x, yMin + offset.y, xMax - xMin, yMax - yMin);
        }
    }
}
