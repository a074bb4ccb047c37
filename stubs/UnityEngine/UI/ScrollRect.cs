// Stand-in for UnityEngine.UI.ScrollRect (uGUI): content moved inside the viewport by normalized position, drags and inertia; raises onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        Vector2 m_Velocity;
        bool m_Dragging;
        Vector2 m_PointerStartLocal;
        Vector2 m_ContentStartPosition;
        Vector2 m_PrevPosition;
        Bounds m_PrevContentBounds;
        Bounds m_PrevViewBounds;
        bool m_HasPrev;

        protected ScrollRect()
        {
        }

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        Bounds ViewBounds()
        {
            Rect r = viewRect.rect;
            return new Bounds(r.center, r.size);
        }

        Bounds ContentBounds()
        {
            if (m_Content == null) return new Bounds();
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Matrix4x4 toView = viewRect.worldToLocalMatrix;
            Vector3 p = toView.MultiplyPoint3x4(corners[0]);
            var b = new Bounds(p, Vector3.zero);
            for (int i = 1; i < 4; i++) b.Encapsulate(toView.MultiplyPoint3x4(corners[i]));
            return b;
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        float GetNormalizedPosition(int axis)
        {
            Bounds view = ViewBounds(), cont = ContentBounds();
            float hidden = cont.size[axis] - view.size[axis];
            if (hidden <= 0f || Mathf.Approximately(hidden, 0f)) return view.min[axis] > cont.min[axis] ? 1f : 0f;
            return (view.min[axis] - cont.min[axis]) / hidden;
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            Bounds view = ViewBounds(), cont = ContentBounds();
            float hidden = cont.size[axis] - view.size[axis];
            float wantedMin = view.min[axis] - value * hidden;
            Vector2 pos = m_Content.anchoredPosition;
            float newPos = pos[axis] + wantedMin - cont.min[axis];
            if (Mathf.Abs(pos[axis] - newPos) > 0.01f)
            {
                pos[axis] = newPos;
                m_Content.anchoredPosition = pos;
                m_Velocity[axis] = 0f;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_HasPrev = false;
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        Vector2 LocalPointer(PointerEventData eventData)
        {
            // No camera is passed, so the point is right only for overlay canvases; Unity uses the
            // event's press camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out Vector2 local);
            return local;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            m_PointerStartLocal = LocalPointer(eventData);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            Vector2 target = m_ContentStartPosition + (LocalPointer(eventData) - m_PointerStartLocal);
            // Elastic is held at the limits like Clamped; Unity lets elastic content overshoot
            // while dragging and then springs it back.
            SetContentAnchoredPosition(target, m_MovementType != MovementType.Unrestricted);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        void SetContentAnchoredPosition(Vector2 position, bool clamp)
        {
            if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            Vector2 old = m_Content.anchoredPosition;
            m_Content.anchoredPosition = position;
            if (!clamp) return;
            Vector2 offset = ClampOffset();
            if (offset != Vector2.zero) m_Content.anchoredPosition = position + offset;
            if (m_Content.anchoredPosition != old && offset != Vector2.zero)
            {
                if (offset.x != 0f) m_Velocity.x = 0f;
                if (offset.y != 0f) m_Velocity.y = 0f;
            }
        }

        Vector2 ClampOffset()
        {
            Bounds view = ViewBounds(), cont = ContentBounds();
            Vector2 offset = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                if (cont.size[axis] <= view.size[axis])
                {
                    float d = view.max[axis] - cont.max[axis];
                    if (axis == 0) d = view.min[axis] - cont.min[axis];
                    offset[axis] = d;
                    continue;
                }
                if (cont.min[axis] > view.min[axis]) offset[axis] = view.min[axis] - cont.min[axis];
                else if (cont.max[axis] < view.max[axis]) offset[axis] = view.max[axis] - cont.max[axis];
            }
            return offset;
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            if (!m_Dragging && m_Velocity != Vector2.zero && dt > 0f)
            {
                Vector2 pos = m_Content.anchoredPosition;
                if (m_Inertia)
                {
                    m_Velocity *= (float)Math.Pow(m_DecelerationRate, dt);
                    if (Mathf.Abs(m_Velocity.x) < 1f) m_Velocity.x = 0f;
                    if (Mathf.Abs(m_Velocity.y) < 1f) m_Velocity.y = 0f;
                    pos += m_Velocity * dt;
                }
                else
                {
                    m_Velocity = Vector2.zero;
                }
                SetContentAnchoredPosition(pos, m_MovementType != MovementType.Unrestricted);
            }
            if (m_Dragging && m_Inertia && dt > 0f && m_HasPrev)
            {
                Vector2 newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / dt;
                m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, dt * 10f);
            }
            Bounds view = ViewBounds(), cont = ContentBounds();
            if (!m_HasPrev || m_Content.anchoredPosition != m_PrevPosition || view != m_PrevViewBounds || cont != m_PrevContentBounds)
            {
                if (m_HasPrev) m_OnValueChanged.Invoke(normalizedPosition);
                m_PrevPosition = m_Content.anchoredPosition;
                m_PrevViewBounds = view;
                m_PrevContentBounds = cont;
                m_HasPrev = true;
            }
        }
    }
}
