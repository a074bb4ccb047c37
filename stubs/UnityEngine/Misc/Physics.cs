// Stand-in for UnityEngine.Collider, BoxCollider, RaycastHit and Physics (engine 3D physics): no simulation; Physics.Raycast
// tests the ray against the world-space bounds of every enabled collider on an active GameObject and returns the nearest hit.
namespace UnityEngine
{
    public class Collider : Component
    {
        internal bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        /// <summary>
        /// Computed even when the collider is disabled or its GameObject is inactive, where Unity
        /// gives an empty box.
        /// </summary>
        public Bounds bounds => ComputeBounds();

        internal virtual Bounds ComputeBounds() => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        internal Vector3 m_Center = Vector3.zero;
        internal Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        internal override Bounds ComputeBounds()
        {
            Vector3 e = m_Size * 0.5f;
            Bounds b = new Bounds(transform.TransformPoint(m_Center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                b.Encapsulate(transform.TransformPoint(m_Center + corner));
            }
            return b;
        }
    }

    public struct RaycastHit
    {
        internal Vector3 m_Point;
        internal float m_Distance;
        internal Collider m_Collider;

        public Vector3 point { get => m_Point; set => m_Point = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    public static class Physics
    {
        const int IgnoreRaycastLayer = 2;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.m_Enabled || c.gameObject == null || !c.gameObject.activeInHierarchy || c.gameObject.layer == IgnoreRaycastLayer) continue;
                if (!IntersectRay(c.bounds, ray, out float distance)) continue;
                if (found && distance >= hitInfo.m_Distance) continue;
                found = true;
                hitInfo.m_Collider = c;
                hitInfo.m_Distance = distance;
                hitInfo.m_Point = ray.GetPoint(distance);
            }
            return found;
        }

        // Slab test; a ray that starts inside a box does not hit it (as in Unity).
        static bool IntersectRay(Bounds b, Ray ray, out float distance)
        {
            distance = 0f;
            Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
            if (b.Contains(o)) return false;
            float tMin = 0f, tMax = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = o[axis], da = d[axis];
                if (Mathf.Abs(da) < 1e-8f)
                {
                    if (oa < min[axis] || oa > max[axis]) return false;
                    continue;
                }
                float t1 = (min[axis] - oa) / da, t2 = (max[axis] - oa) / da;
                if (t1 > t2) (t1, t2) = (t2, t1);
                tMin = Mathf.Max(tMin, t1);
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            distance = tMin;
            return true;
        }
    }
}
