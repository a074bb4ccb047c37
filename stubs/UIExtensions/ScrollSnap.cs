// Stand-in for Unity UI Extensions' ScrollSnap (UnityEngine.UI.Extensions): pages are the children of the
// ScrollRect's content, side by side; ChangePage moves the ScrollRect to a page over the next frames,
// CurrentPage is the page nearest to where the ScrollRect is now, ResetPage puts it on the target page at once.
namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollSnap : MonoBehaviour
    {
        public float transitionSpeed = 7.5f;
        ScrollRect _scrollRect;
        int _targetPage;
        bool _lerp;

        ScrollRect Scroll => _scrollRect != null ? _scrollRect : _scrollRect = GetComponent<ScrollRect>();

        int PageCount => Scroll != null && Scroll.content != null ? Scroll.content.childCount : 0;

        float PagePosition(int page)
        {
            int count = PageCount;
            return count > 1 ? (float)page / (count - 1) : 0f;
        }

        public void ChangePage(int page)
        {
            int count = PageCount;
            if (count == 0) return;
            _targetPage = Mathf.Clamp(page, 0, count - 1);
            _lerp = true;
        }

        public int CurrentPage()
        {
            int count = PageCount;
            if (count <= 1) return 0;
            return Mathf.Clamp(Mathf.RoundToInt(Scroll.horizontalNormalizedPosition * (count - 1)), 0, count - 1);
        }

        public void ResetPage()
        {
            if (Scroll == null) return;
            Scroll.horizontalNormalizedPosition = PagePosition(_targetPage);
            _lerp = false;
        }

        void Update()
        {
            if (!_lerp || Scroll == null) return;
            float target = PagePosition(_targetPage);
            float position = Mathf.Lerp(Scroll.horizontalNormalizedPosition, target, Mathf.Clamp01(transitionSpeed * Time.unscaledDeltaTime));
            if (Mathf.Abs(position - target) < 0.001f)
            {
                position = target;
                _lerp = false;
            }
            Scroll.horizontalNormalizedPosition = position;
        }
    }
}
