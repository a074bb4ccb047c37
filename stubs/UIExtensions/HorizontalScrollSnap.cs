// Stand-in for Unity UI Extensions' HorizontalScrollSnap (UnityEngine.UI.Extensions): pages are the children of
// the ScrollRect's content, side by side; GoToScreen/NextScreen move the ScrollRect to a page at transitionSpeed
// on unscaled time, raising OnSelectionPageChangedEvent when the page changes and OnSelectionChangeEndEvent when
// the move ends.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    public class HorizontalScrollSnap : MonoBehaviour
    {
        [Serializable]
        public class SelectionChangeEndEvent : UnityEvent<int>
        {
        }

        [Serializable]
        public class SelectionPageChangedEvent : UnityEvent<int>
        {
        }

        public float transitionSpeed = 7.5f;
        [SerializeField] SelectionChangeEndEvent m_OnSelectionChangeEndEvent = new SelectionChangeEndEvent();
        [SerializeField] SelectionPageChangedEvent m_OnSelectionPageChangedEvent = new SelectionPageChangedEvent();

        public int _currentPage;
        public ScrollRect _scroll_rect;
        bool _lerp;

        public SelectionChangeEndEvent OnSelectionChangeEndEvent { get { return m_OnSelectionChangeEndEvent; } set { m_OnSelectionChangeEndEvent = value; } }
        public SelectionPageChangedEvent OnSelectionPageChangedEvent { get { return m_OnSelectionPageChangedEvent; } set { m_OnSelectionPageChangedEvent = value; } }

        void Awake()
        {
            if (_scroll_rect == null) _scroll_rect = GetComponent<ScrollRect>();
        }

        int PageCount => _scroll_rect != null && _scroll_rect.content != null ? _scroll_rect.content.childCount : 0;

        float PagePosition(int page)
        {
            int count = PageCount;
            return count > 1 ? (float)page / (count - 1) : 0f;
        }

        public void GoToScreen(int screenIndex)
        {
            if (_scroll_rect == null) _scroll_rect = GetComponent<ScrollRect>();
            int count = PageCount;
            if (count == 0) return;
            screenIndex = Mathf.Clamp(screenIndex, 0, count - 1);
            if (screenIndex != _currentPage)
            {
                _currentPage = screenIndex;
                m_OnSelectionPageChangedEvent.Invoke(_currentPage);
            }
            _lerp = true;
        }

        public void NextScreen()
        {
            if (_currentPage < PageCount - 1) GoToScreen(_currentPage + 1);
        }

        void Update()
        {
            if (!_lerp || _scroll_rect == null) return;
            float target = PagePosition(_currentPage);
            float position = Mathf.Lerp(_scroll_rect.horizontalNormalizedPosition, target, Mathf.Clamp01(transitionSpeed * Time.unscaledDeltaTime));
            if (Mathf.Abs(position - target) < 0.001f)
            {
                position = target;
                _lerp = false;
            }
            _scroll_rect.horizontalNormalizedPosition = position;
            if (!_lerp) m_OnSelectionChangeEndEvent.Invoke(_currentPage);
        }
    }
}
