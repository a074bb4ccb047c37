using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SylaZo.Scripts.UI.MapSplines
{
    /// <summary>
    /// The dotted path between the map buttons of a page. Each segment (an Image filled along the
    /// path) leads to one button and is full once that button is unlocked; FillUntilLast animates
    /// the remaining segments up to the last one.
    /// </summary>
    public class MapSplineRenderer : MonoBehaviour
    {
        [Serializable]
        public class Segment
        {
            public Image image;
            [Tooltip("The button this segment leads to.")]
            public THMapButtonBase target;
            public BezierPointMode mode = BezierPointMode.Aligned;
        }

        [SerializeField] private Segment[] _segments = new Segment[0];
        [SerializeField, Tooltip("Seconds to fill one segment.")]
        private float _fillDuration = 0.75f;

        public bool Initialized { get; private set; }

        public void Initialize()
        {
            foreach (Segment segment in _segments)
            {
                SetFill(segment, IsReached(segment) ? 1f : 0f);
            }
            Initialized = true;
        }

        // Fills, one after the other, every segment that is not full yet, up to the last one (the
        // path to the next page), then calls onDone.
        public IEnumerator FillUntilLast(Action onDone)
        {
            foreach (Segment segment in _segments)
            {
                if (segment.image == null || segment.image.fillAmount >= 1f)
                {
                    continue;
                }

                float start = segment.image.fillAmount;
                float elapsed = 0f;
                while (elapsed < _fillDuration)
                {
                    SetFill(segment, Mathf.Lerp(start, 1f, elapsed / _fillDuration));
                    yield return null;
                    elapsed += Time.deltaTime;
                }
                SetFill(segment, 1f);
            }

            onDone?.Invoke();
        }

        private static bool IsReached(Segment segment)
        {
            return segment.target != null && segment.target.IsUnlocked;
        }

        private static void SetFill(Segment segment, float value)
        {
            if (segment.image != null)
            {
                segment.image.fillAmount = value;
            }
        }
    }
}
