// Catmull-Rom spline point in 3D (see CatmullRom2D for the 2D version).
using UnityEngine;

namespace ELRENOR
{
    public static class CatmullRom
    {
        // Point between p1 (t = 0) and p2 (t = 1), with p0 and p3 shaping the tangents.
        public static Vector3 Get(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t;
            float t3 = t2 * t;
            return 0.5f * ((2f * p1) + (-p0 + p2) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (-p0 + 3f * p1 - 3f * p2 + p3) * t3);
        }
    }
}
