// Stand-in for UnityEngine 2D colliders (Collider2D, BoxCollider2D, CircleCollider2D, PolygonCollider2D), Rigidbody2D, Collision2D
// and ContactFilter2D: no forces or motion. Shapes are real: OverlapPoint tests the world-space shape (through the transform), bounds
// is its world AABB (z = transform z, no depth), OverlapCollider counts other enabled 2D colliders whose bounds overlap (in x/y).
// Contacts: in the fixed step, two enabled colliders on different bodies (one at least under a Rigidbody2D) whose bounds begin to
// overlap each get OnCollisionEnter2D naming the other (OnTriggerEnter2D when one is a trigger), once until they part.
// A PolygonCollider2D with no path set takes the outline of its GameObject's SpriteRenderer bounds, as Unity builds it from the sprite.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        public ContactFilter2D NoFilter()
        {
            useTriggers = true;
            useLayerMask = false;
            layerMask = -1;
            return this;
        }

        internal bool Accepts(Collider2D c)
        {
            if (!useTriggers && c.m_IsTrigger) return false;
            return !useLayerMask || (layerMask.value & (1 << c.gameObject.layer)) != 0;
        }
    }

    public class Collision2D
    {
        internal Collider2D m_Collider;

        public GameObject gameObject => m_Collider != null ? m_Collider.gameObject : null;
    }

    /// <summary>
    /// Has no velocity, mass or body type. It only decides which colliders share a body for
    /// contacts.
    /// </summary>
    public class Rigidbody2D : Component
    {
    }

    public class Collider2D : Behaviour
    {
        static HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();

        internal bool m_IsTrigger;
        internal Vector2 m_Offset;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        public Bounds bounds
        {
            get
            {
                GetWorldBounds(out Vector2 min, out Vector2 max);
                Bounds b = new Bounds();
                b.SetMinMax(new Vector3(min.x, min.y, transform.position.z), new Vector3(max.x, max.y, transform.position.z));
                return b;
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return isActiveAndEnabled && ContainsWorldPoint(point);
        }

        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            if (!isActiveAndEnabled || results == null) return 0;
            int count = 0;
            foreach (Collider2D other in Object.FindObjectsOfType<Collider2D>())
            {
                if (count >= results.Length) break;
                if (ReferenceEquals(other, this) || !other.isActiveAndEnabled || !contactFilter.Accepts(other)) continue;
                if (BoundsOverlap(other)) results[count++] = other;
            }
            return count;
        }

        bool BoundsOverlap(Collider2D other)
        {
            GetWorldBounds(out Vector2 min, out Vector2 max);
            other.GetWorldBounds(out Vector2 oMin, out Vector2 oMax);
            return min.x <= oMax.x && oMin.x <= max.x && min.y <= oMax.y && oMin.y <= max.y;
        }

        // The fixed step's contacts (see the header); pairs that part are forgotten.
        internal static void SendContacts()
        {
            Collider2D[] all = Object.FindObjectsOfType<Collider2D>();
            HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    Rigidbody2D bodyA = a.GetComponentInParent<Rigidbody2D>(), bodyB = b.GetComponentInParent<Rigidbody2D>();
                    if (bodyA == bodyB || !a.isActiveAndEnabled || !b.isActiveAndEnabled || !a.BoundsOverlap(b)) continue;
                    touching.Add((a, b));
                    if (s_Touching.Contains((a, b))) continue;
                    a.SendEnter(b, a.m_IsTrigger || b.m_IsTrigger);
                    b.SendEnter(a, a.m_IsTrigger || b.m_IsTrigger);
                }
            }
            s_Touching = touching;
        }

        void SendEnter(Collider2D other, bool trigger)
        {
            // Messages go only to scripts on this collider's GameObject. Unity also sends them to
            // the GameObject of its Rigidbody2D.
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                if (trigger) EngineLoop.Send(mb, "OnTriggerEnter2D", other);
                else EngineLoop.Send(mb, "OnCollisionEnter2D", new Collision2D { m_Collider = other });
            }
        }

        internal Vector2 ToWorld(Vector2 local) => transform.TransformPoint(local + m_Offset);

        internal virtual bool ContainsWorldPoint(Vector2 point) => false;

        internal virtual void GetWorldBounds(out Vector2 min, out Vector2 max)
        {
            min = max = ToWorld(Vector2.zero);
        }

        internal static void PolygonBounds(List<Vector2[]> worldPaths, Vector2 fallback, out Vector2 min, out Vector2 max)
        {
            bool any = false;
            min = max = fallback;
            foreach (Vector2[] path in worldPaths)
            {
                foreach (Vector2 p in path)
                {
                    if (!any)
                    {
                        min = max = p;
                        any = true;
                    }
                    min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                    max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
                }
            }
        }

        // Even-odd rule over all paths (a path inside another is a hole).
        internal static bool PolygonContains(List<Vector2[]> worldPaths, Vector2 point)
        {
            bool inside = false;
            foreach (Vector2[] path in worldPaths)
            {
                for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
                {
                    Vector2 a = path[i], b = path[j];
                    if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
                }
            }
            return inside;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        internal Vector2 m_Size = Vector2.one;

        public Vector2 size { get => m_Size; set => m_Size = value; }

        List<Vector2[]> WorldPaths()
        {
            Vector2 e = m_Size * 0.5f;
            return new List<Vector2[]> { new[] { ToWorld(new Vector2(-e.x, -e.y)), ToWorld(new Vector2(e.x, -e.y)), ToWorld(new Vector2(e.x, e.y)), ToWorld(new Vector2(-e.x, e.y)) } };
        }

        internal override bool ContainsWorldPoint(Vector2 point) => PolygonContains(WorldPaths(), point);

        internal override void GetWorldBounds(out Vector2 min, out Vector2 max) => PolygonBounds(WorldPaths(), ToWorld(Vector2.zero), out min, out max);
    }

    public class CircleCollider2D : Collider2D
    {
        internal float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
        }

        internal override bool ContainsWorldPoint(Vector2 point) => (point - ToWorld(Vector2.zero)).sqrMagnitude <= WorldRadius() * WorldRadius();

        internal override void GetWorldBounds(out Vector2 min, out Vector2 max)
        {
            Vector2 c = ToWorld(Vector2.zero);
            float r = WorldRadius();
            min = c - new Vector2(r, r);
            max = c + new Vector2(r, r);
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        internal List<Vector2[]> m_Paths = new List<Vector2[]>();
        internal bool m_PathsSet;

        public Vector2[] points
        {
            get => GetPath(0);
            set => SetPath(0, value);
        }

        public Vector2[] GetPath(int index)
        {
            EnsureShape();
            return index >= 0 && index < m_Paths.Count ? (Vector2[])m_Paths[index].Clone() : new Vector2[0];
        }

        public void SetPath(int index, Vector2[] points)
        {
            EnsureShape();
            m_PathsSet = true;
            while (m_Paths.Count <= index) m_Paths.Add(new Vector2[0]);
            m_Paths[index] = points != null ? (Vector2[])points.Clone() : new Vector2[0];
        }

        // Outline taken from the sprite (its renderer's bounds, in local space), done once while no path was set.
        void EnsureShape()
        {
            if (m_PathsSet || gameObject == null) return;
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (sr == null || sr.sprite == null) return;
            Bounds wb = sr.bounds;
            Vector3 wMin = wb.min, wMax = wb.max;
            Bounds lb = new Bounds(transform.InverseTransformPoint(wb.center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                lb.Encapsulate(transform.InverseTransformPoint(new Vector3((i & 1) == 0 ? wMin.x : wMax.x, (i & 2) == 0 ? wMin.y : wMax.y, (i & 4) == 0 ? wMin.z : wMax.z)));
            }
            Vector2 min = (Vector2)lb.min - m_Offset, max = (Vector2)lb.max - m_Offset;
            m_Paths.Clear();
            m_Paths.Add(new[] { min, new Vector2(max.x, min.y), max, new Vector2(min.x, max.y) });
            m_PathsSet = true;
        }

        List<Vector2[]> WorldPaths()
        {
            EnsureShape();
            List<Vector2[]> world = new List<Vector2[]>(m_Paths.Count);
            foreach (Vector2[] path in m_Paths)
            {
                Vector2[] w = new Vector2[path.Length];
                for (int i = 0; i < path.Length; i++) w[i] = ToWorld(path[i]);
                world.Add(w);
            }
            return world;
        }

        internal override bool ContainsWorldPoint(Vector2 point) => PolygonContains(WorldPaths(), point);

        internal override void GetWorldBounds(out Vector2 min, out Vector2 max) => PolygonBounds(WorldPaths(), ToWorld(Vector2.zero), out min, out max);
    }
}
