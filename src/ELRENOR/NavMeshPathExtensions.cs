// Nav mesh path measurement.
using UnityEngine;
using UnityEngine.AI;

namespace ELRENOR
{
    public static class NavMeshPathExtensions
    {
        // Walking distance from a start point through every corner of the path.
        public static float GetLength(this NavMeshPath path, Vector3 from)
        {
            float length = 0f;
            Vector3 previous = from;
            foreach (Vector3 corner in path.corners)
            {
                length += Vector3.Distance(previous, corner);
                previous = corner;
            }
            return length;
        }
    }
}
