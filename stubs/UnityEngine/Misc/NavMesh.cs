// Stand-in for UnityEngine.AI (NavMesh, NavMeshPath, NavMeshHit, NavMeshPathStatus, NavMeshData) and the NavMeshComponents
// package's NavMeshSurface. BuildNavMesh keeps the walkable triangles (slope under 45 degrees) of the meshes under the surface, in
// world space; the queries search those of the enabled surfaces. As in Unity a point is matched to the mesh vertically above or
// below it, else to the nearest point of its triangles' edges. SamplePosition: that point within maxDistance; FindClosestEdge:
// the nearest point on the outer edges (those of one triangle only); CalculatePath: PathInvalid when an end is more than 0.5 off
// the mesh, else the shortest path from end to end through the corners of the outer edges, each leg crossing no outer edge and
// its middle on the mesh (PathPartial to the nearest reachable corner when the target's part is cut off).
// The package's CollectObjects enum is the game's own (src/UnityEngine/AI/CollectObjects.cs), so the surface does not use it.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public struct NavMeshHit
    {
        internal Vector3 m_Position;

        public Vector3 position { get => m_Position; set => m_Position = value; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        internal NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners => (Vector3[])m_Corners.Clone();
        public NavMeshPathStatus status => m_Status;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        const float Extent = 0.5f;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.m_Corners = new Vector3[0];
            path.m_Status = NavMeshPathStatus.PathInvalid;
            if (!SamplePosition(sourcePosition, out NavMeshHit from, Extent, areaMask) || !SamplePosition(targetPosition, out NavMeshHit to, Extent, areaMask)) return false;
            List<Vector3> triangles = Triangles();
            List<(Vector3, Vector3)> edges = OuterEdges(triangles);
            List<Vector3> nodes = new List<Vector3> { from.position, to.position };
            foreach ((Vector3 a, Vector3 b) in edges)
            {
                if (!nodes.Contains(a)) nodes.Add(a);
            }
            // Dijkstra from node 0 over the legs that stay on the mesh.
            float[] dist = new float[nodes.Count];
            int[] previous = new int[nodes.Count];
            bool[] done = new bool[nodes.Count];
            for (int i = 1; i < nodes.Count; i++) dist[i] = float.MaxValue;
            for (int u = 0; u >= 0 && u != 1;)
            {
                done[u] = true;
                for (int v = 0; v < nodes.Count; v++)
                {
                    float d = dist[u] + Vector3.Distance(nodes[u], nodes[v]);
                    if (!done[v] && d < dist[v] && StaysOn(nodes[u], nodes[v], triangles, edges))
                    {
                        dist[v] = d;
                        previous[v] = u;
                    }
                }
                u = -1;
                for (int v = 0; v < nodes.Count; v++)
                {
                    if (!done[v] && dist[v] < float.MaxValue && (u < 0 || dist[v] < dist[u])) u = v;
                }
            }
            int end = 0;
            for (int i = 1; i < nodes.Count; i++)
            {
                if (dist[i] < float.MaxValue && (nodes[i] - to.position).sqrMagnitude <= (nodes[end] - to.position).sqrMagnitude) end = i;
            }
            List<Vector3> corners = new List<Vector3>();
            for (int i = end; i != 0; i = previous[i]) corners.Insert(0, nodes[i]);
            corners.Insert(0, nodes[0]);
            path.m_Corners = corners.ToArray();
            path.m_Status = end == 1 ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathPartial;
            return true;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            List<Vector3> triangles = Triangles();
            hit = new NavMeshHit();
            bool found = false;
            for (int i = 0; i < triangles.Count; i += 3)
            {
                Vector3 p = ClosestOnTriangle(sourcePosition, triangles[i], triangles[i + 1], triangles[i + 2]);
                if (Vector3.Distance(p, sourcePosition) <= maxDistance)
                {
                    maxDistance = Vector3.Distance(p, sourcePosition);
                    hit.m_Position = p;
                    found = true;
                }
            }
            return found;
        }

        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit();
            float best = float.MaxValue;
            foreach ((Vector3 a, Vector3 b) in OuterEdges(Triangles()))
            {
                Vector3 p = ClosestOnSegment(sourcePosition, a, b);
                if (Vector3.Distance(p, sourcePosition) < best)
                {
                    best = Vector3.Distance(p, sourcePosition);
                    hit.m_Position = p;
                }
            }
            return best < float.MaxValue;
        }

        // The triangles of the enabled surfaces' data, three corners each.
        static List<Vector3> Triangles()
        {
            List<Vector3> triangles = new List<Vector3>();
            foreach (NavMeshSurface surface in Object.FindObjectsOfType<NavMeshSurface>())
            {
                if (surface.isActiveAndEnabled && surface.m_NavMeshData != null) triangles.AddRange(surface.m_NavMeshData.m_Triangles);
            }
            return triangles;
        }

        // The edges that belong to one triangle only.
        static List<(Vector3, Vector3)> OuterEdges(List<Vector3> triangles)
        {
            HashSet<(Vector3, Vector3)> edges = new HashSet<(Vector3, Vector3)>();
            for (int i = 0; i < triangles.Count; i++)
            {
                Vector3 a = triangles[i], b = triangles[i % 3 == 2 ? i - 2 : i + 1];
                if (!edges.Remove((b, a)) && !edges.Remove((a, b))) edges.Add((a, b));
            }
            return new List<(Vector3, Vector3)>(edges);
        }

        // A leg stays on the mesh when it crosses no outer edge (in x/z) and its middle is on a triangle.
        static bool StaysOn(Vector3 p, Vector3 q, List<Vector3> triangles, List<(Vector3, Vector3)> edges)
        {
            foreach ((Vector3 a, Vector3 b) in edges)
            {
                if (Side(a, b, p) * Side(a, b, q) < 0 && Side(p, q, a) * Side(p, q, b) < 0) return false;
            }
            Vector3 m = (p + q) * 0.5f;
            for (int i = 0; i < triangles.Count; i += 3)
            {
                Vector3 c = ClosestOnTriangle(m, triangles[i], triangles[i + 1], triangles[i + 2]);
                if (new Vector2(c.x - m.x, c.z - m.z).sqrMagnitude < 1e-6f) return true;
            }
            return false;
        }

        static int Side(Vector3 a, Vector3 b, Vector3 p)
        {
            float cross = (b.x - a.x) * (p.z - a.z) - (b.z - a.z) * (p.x - a.x);
            return cross > 1e-4f ? 1 : cross < -1e-4f ? -1 : 0;
        }

        // The point of the triangle straight above or below p (in x/z), else the nearest point of its edges.
        static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            float d = (b.z - c.z) * (a.x - c.x) + (c.x - b.x) * (a.z - c.z);
            float u = ((b.z - c.z) * (p.x - c.x) + (c.x - b.x) * (p.z - c.z)) / d;
            float v = ((c.z - a.z) * (p.x - c.x) + (a.x - c.x) * (p.z - c.z)) / d;
            if (u >= 0 && v >= 0 && u + v <= 1) return new Vector3(p.x, u * a.y + v * b.y + (1 - u - v) * c.y, p.z);
            Vector3 best = ClosestOnSegment(p, a, b);
            foreach (Vector3 q in new[] { ClosestOnSegment(p, b, c), ClosestOnSegment(p, c, a) })
            {
                if ((q - p).sqrMagnitude < (best - p).sqrMagnitude) best = q;
            }
            return best;
        }

        static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            return a + (b - a) * Mathf.Clamp01(Vector3.Dot(p - a, b - a) / (b - a).sqrMagnitude);
        }
    }

    public sealed class NavMeshData : Object
    {
        internal Vector3[] m_Triangles;
    }

    public class NavMeshSurface : MonoBehaviour
    {
        internal NavMeshData m_NavMeshData;

        public NavMeshData navMeshData { get => m_NavMeshData; set => m_NavMeshData = value; }

        public void BuildNavMesh()
        {
            List<Vector3> triangles = new List<Vector3>();
            foreach (MeshFilter filter in GetComponentsInChildren<MeshFilter>())
            {
                if (filter.sharedMesh == null) continue;
                Vector3[] vertices = filter.sharedMesh.vertices;
                int[] indices = filter.sharedMesh.triangles;
                for (int i = 0; i < indices.Length; i += 3)
                {
                    Vector3 a = filter.transform.TransformPoint(vertices[indices[i]]), b = filter.transform.TransformPoint(vertices[indices[i + 1]]), c = filter.transform.TransformPoint(vertices[indices[i + 2]]);
                    Vector3 normal = Vector3.Cross(b - a, c - a);
                    if (Mathf.Abs(normal.y) >= 0.7071f * normal.magnitude) triangles.AddRange(new[] { a, b, c });
                }
            }
            m_NavMeshData = new NavMeshData { name = name, m_Triangles = triangles.ToArray() };
        }
    }
}
