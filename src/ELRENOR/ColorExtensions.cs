// Color helpers.
using UnityEngine;

namespace ELRENOR
{
    public static class ColorExtensions
    {
        // The same color with the given alpha.
        public static Color Alpha(this Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }
    }
}
