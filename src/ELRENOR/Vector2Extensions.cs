// 2D segment geometry.
using UnityEngine;

namespace ELRENOR
{
    public static class Vector2Extensions
    {
        // Intersection of segments [p1, p2] and [q1, q2]: the point, its ratio along q (otherRatio)
        // and along p (ratio), each in 0..1 when the segments do cross.
        public static bool LineSegmentsIntersect(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2, out Vector2 intersection, out float otherRatio, out float ratio)
        {
            Vector2 r = p2 - p1;
            Vector2 s = q2 - q1;
            float denominator = r.x * s.y - r.y * s.x;
            intersection = Vector2.zero;
            otherRatio = 0f;
            ratio = 0f;
            if (Mathf.Approximately(denominator, 0f))
            {
                return false;
            }
            Vector2 qp = q1 - p1;
            ratio = (qp.x * s.y - qp.y * s.x) / denominator;
            otherRatio = (qp.x * r.y - qp.y * r.x) / denominator;
            intersection = p1 + r * ratio;
            return ratio >= 0f && ratio <= 1f && otherRatio >= 0f && otherRatio <= 1f;
        }

        public static Vector3 ToXY(this Vector2 vector, float z)
        {
            return new Vector3(vector.x, vector.y, z);
        }
    }
}
