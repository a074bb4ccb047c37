// Float comparisons with Mathf.Approximately tolerance.
using UnityEngine;

namespace ELRENOR
{
    public static class FloatExtensions
    {
        public static bool IsZero(this float value)
        {
            // Near zero Mathf.Approximately allows only a few float.Epsilon, so this is almost
            // exact.
            return Mathf.Approximately(value, 0f);
        }

        public static bool IsAlmost(this float value, float other)
        {
            return Mathf.Approximately(value, other);
        }
    }
}
