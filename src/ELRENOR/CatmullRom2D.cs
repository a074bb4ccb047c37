using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// Represents the traditional Catmull-Rom function, with little optimizations.
    /// </summary>
    public static class CatmullRom2D
    {
        /// <summary>
        /// Definition of the function.
        /// </summary>
        /// <param name="p0">The point we are heading to, from P3</param>
        /// <param name="p1">The center point of the spline</param>
        /// <param name="p2">The point we just came from, to P3</param>
        /// <param name="p3">The point heading to P0. NOT THE POINT WE JUST CAME FROM</param>
        /// <param name="t">Our progression from p0 ([0;1])</param>
        /// <returns></returns>
        public static Vector2 Get(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
        {
            // Catmull-Rom polynomial in Horner form with tension 0.5. It gives p1 at t=0 and p2 at
            // t=1, while p0 and p3 only shape the tangents.
            return 0.5f * (2.0f * p1 + t * (p2 - p0 + t * (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3 + t * (3.0f * (p1 - p2) + p3 - p0))));
        }
        /// <summary>
        /// Definition of the function, for 1 dimension.
        /// </summary>
        /// <param name="p0">The point we are heading to, from P3</param>
        /// <param name="p1">The center point of the spline</param>
        /// <param name="p2">The point we just came from, to P3</param>
        /// <param name="p3">The point heading to P0. NOT THE POINT WE JUST CAME FROM</param>
        /// <param name="t">Our progression from p0 ([0;1])</param>
        /// <returns></returns>
        public static float Get(float p0, float p1, float p2, float p3, float t)
        {
            // Same polynomial for a single coordinate.
            return 0.5f * (2.0f * p1 + t * (p2 - p0 + t * (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3 + t * (3.0f * (p1 - p2) + p3 - p0))));
        }
        /// <summary>
        /// Definition of the function.
        /// </summary>
        /// <param name="p0">The point we are heading to, from P3</param>
        /// <param name="p1">The center point of the spline</param>
        /// <param name="p2">The point we just came from, to P3</param>
        /// <param name="p3">The point heading to P0. NOT THE POINT WE JUST CAME FROM</param>
        /// <param name="t">Our progression from p0 ([0;1])</param>
        /// <returns></returns>
        public static Vector2 Get(ref Vector2 p0, ref Vector2 p1, ref Vector2 p2, ref Vector2 p3, float t)
        {
            // Passing by ref avoids copying four vectors. None of them are modified.
            return 0.5f * (2.0f * p1 + t * (p2 - p0 + t * (2.0f * p0 - 5.0f * p1 + 4.0f * p2 - p3 + t * (3.0f * (p1 - p2) + p3 - p0))));
        }

        /// <summary>
        /// Returns the first derivative, providing us with the tangent's direction and magnitude.
        /// </summary>
        /// <param name="P0"></param>
        /// <param name="P1"></param>
        /// <param name="P2"></param>
        /// <param name="P3"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Vector2 GetFirstDerivative(ref Vector2 P0, ref Vector2 P1, ref Vector2 P2, ref Vector2 P3, float t)
        {
            // At t=0 this is (p2 - p0) / 2, the standard Catmull-Rom tangent at p1.
            return 0.5f * (
                -P0 + P2
                + 2.0f * (2.0f * P0 - 5.0f * P1 + 4.0f * P2 - P3) * t
                + 3.0f * (-P0 + 3.0f * P1 - 3.0f * P2 + P3) * t * t
            );
        }
        /// <summary>
        /// Returns the second derivative, providing us with the direction that the curvature is pointing to.
        /// </summary>
        /// <param name="P0"></param>
        /// <param name="P1"></param>
        /// <param name="P2"></param>
        /// <param name="P3"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Vector2 GetSecondDerivative(ref Vector2 P0, ref Vector2 P1, ref Vector2 P2, ref Vector2 P3, float t)
        {
            // Linear in t, since the curve is cubic.
            return 0.5f * (2.0f * (2.0f * P0 - 5.0f * P1 + 4.0f * P2 - P3) + 6.0f * (-P0 + 3.0f * P1 - 3.0f * P2 + P3) * t);
        }

        public static float WorldDistanceToSplineDistance(Vector2 P0, Vector2 P1, Vector2 P2, Vector2 P3, float t, float worldDistance)
        {
            Vector2 tangent = GetFirstDerivative(ref P0, ref P1, ref P2, ref P3, t);

            // The tangent's length is never negative, so the clamp keeps the divisor positive. The
            // result is only a local approximation. Example: a length of 4 and a world distance of 1
            // give a t step of 0.25.
            float tangentLength = tangent.magnitude;
            if (Mathf.Abs(tangentLength) < float.Epsilon) tangentLength = float.Epsilon * Mathf.Sign(tangentLength);

            return worldDistance / tangentLength;
        }

        static float sqr(float v) { return v * v; }

        /// <summary>
        /// Returns the curvature at a certain point.
        /// The higher the value, the more impact the curvature will have.
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static float GetCurvature(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
        {
            var deriv = GetFirstDerivative(ref p0, ref p1, ref p2, ref p3, t);
            var second_deriv = GetSecondDerivative(ref p0, ref p1, ref p2, ref p3, t);

            /// first, we need the derivative vector's magnitude.
            float deriv_magnitude = deriv.magnitude;

            // Where the curve stops moving, this returns float.MaxValue instead of dividing by
            // zero.
            if (deriv_magnitude < Mathf.Epsilon) 
                return float.MaxValue;

            /// we need to measure the length of the derivative cubed.
            deriv_magnitude = deriv_magnitude * deriv_magnitude * deriv_magnitude;
            /// from the derivative vector and the second derivative vector, we get the curvature
            return Mathf.Sqrt(sqr(second_deriv.y * deriv.x - second_deriv.x * deriv.y)) / deriv_magnitude;
        }
    }
}
