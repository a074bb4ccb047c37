// 2D polygon (used by Triangle and ProjectedNavmesh's ear-clipping triangulation): point inside
// test, orientation fix and removal of one ear. "Clockwise" follows the ear test of
// ProjectedNavmesh: signed area sum((x[i+1]-x[i])*(y[i+1]+y[i]))/2 below zero.
using System.Collections.Generic;
using UnityEngine;

namespace ELRENOR
{
    public class Polygon
    {
        public Vector2[] Points;

        public Polygon()
        {
        }

        public Polygon(Vector2[] points)
        {
            Points = points;
        }

        // Even-odd rule: a horizontal ray from the point crosses the outline an odd number of times.
        public bool PointInPolygon(float x, float y)
        {
            bool inside = false;
            for (int i = 0, j = Points.Length - 1; i < Points.Length; j = i++)
            {
                Vector2 a = Points[i];
                Vector2 b = Points[j];
                if ((a.y > y) != (b.y > y) && x < (b.x - a.x) * (y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        public float SignedPolygonArea()
        {
            float area = 0f;
            for (int i = 0; i < Points.Length; i++)
            {
                Vector2 a = Points[i];
                Vector2 b = Points[(i + 1) % Points.Length];
                area += (b.x - a.x) * (b.y + a.y) / 2f;
            }
            return area;
        }

        public void OrientPolygonClockwise()
        {
            if (SignedPolygonArea() > 0f)
            {
                System.Array.Reverse(Points);
            }
        }

        // Cuts off the first ear found (a convex corner with no other point inside its triangle),
        // adds its triangle to triangles and removes its middle point.
        public void RemoveEar(List<Triangle> triangles)
        {
            int n = Points.Length;
            int a = 0;
            for (int i = 0; i < n; i++)
            {
                if (FormsEar(i, (i + 1) % n, (i + 2) % n))
                {
                    a = i;
                    break;
                }
            }
            int b = (a + 1) % n;
            int c = (b + 1) % n;
            triangles.Add(new Triangle(Points[a], Points[b], Points[c]));
            var remaining = new Vector2[n - 1];
            for (int i = 0, k = 0; i < n; i++)
            {
                if (i != b)
                {
                    remaining[k++] = Points[i];
                }
            }
            Points = remaining;
        }

        private bool FormsEar(int a, int b, int c)
        {
            Vector2 ba = Points[a] - Points[b];
            Vector2 bc = Points[c] - Points[b];
            float cross = ba.x * bc.y - ba.y * bc.x;
            float dot = ba.x * bc.x + ba.y * bc.y;
            if (Mathf.Atan2(cross, dot) > 0f)
            {
                return false;
            }
            var triangle = new Triangle(Points[a], Points[b], Points[c]);
            for (int i = 0; i < Points.Length; i++)
            {
                if (i != a && i != b && i != c && triangle.PointInPolygon(Points[i].x, Points[i].y))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
