// Game time in milliseconds.
using UnityEngine;

namespace ELRENOR
{
    public static class TimeExtensions
    {
        public static int timeMilli
        {
            // Truncated. Fits an int only up to about 24.8 days of Time.time.
            get { return (int)(Time.time * 1000f); }
        }
    }
}
