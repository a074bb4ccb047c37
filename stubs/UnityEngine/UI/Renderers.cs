// Stand-in for UnityEngine.Renderer, SpriteRenderer, SpriteMask, MeshRenderer, SkinnedMeshRenderer, MeshFilter, Mesh, SortingLayer (engine): values and bounds kept, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SpriteMaskInteraction
    {
        None = 0,
        VisibleInsideMask = 1,
        VisibleOutsideMask = 2
    }

    public struct SortingLayer
    {
        int m_Id;
        string m_Name;

        public int id => m_Id;

        public string name => m_Name;

        /// <summary>
        /// Only the Default layer with id 0 is listed; Unity lists every sorting layer defined in
        /// the project.
        /// </summary>
        public static SortingLayer[] layers => new[] { new SortingLayer { m_Id = 0, m_Name = "Default" } };
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        internal Material[] m_Materials = Array.Empty<Material>();
        MaterialPropertyBlock m_Block;
        int m_SortingOrder;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public Matrix4x4 localToWorldMatrix => transform.localToWorldMatrix;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                else m_Materials = (Material[])m_Materials.Clone();
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : Array.Empty<Material>(); }
        }

        Material Instance(int index)
        {
            Material m = m_Materials[index];
            if (m == null || ReferenceEquals(m.m_Owner, this)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)", m_Owner = this };
            m_Materials = (Material[])m_Materials.Clone();
            m_Materials[index] = copy;
            return copy;
        }

        public Material material
        {
            get { return m_Materials.Length > 0 ? Instance(0) : null; }
            set
            {
                sharedMaterial = value;
                if (value != null) value.m_Owner = this;
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Instance(i);
                return (Material[])m_Materials.Clone();
            }
            set
            {
                sharedMaterials = value;
                foreach (Material m in m_Materials)
                {
                    if (m != null) m.m_Owner = this;
                }
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                m_Block = null;
                return;
            }
            m_Block = new MaterialPropertyBlock { m_Props = properties.m_Props };
        }

        internal virtual Bounds GetLocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.one);
        }

        public Bounds bounds
        {
            get
            {
                Bounds local = GetLocalBounds();
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 min = local.min, max = local.max;
                var b = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                    b.Encapsulate(m.MultiplyPoint3x4(corner));
                }
                return b;
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        static Material s_Default;
        Sprite m_Sprite;
        Color m_Color = Color.white;
        bool m_FlipX;
        SpriteMaskInteraction m_MaskInteraction;

        public SpriteRenderer()
        {
            if (s_Default == null) s_Default = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
            m_Materials = new[] { s_Default };
        }

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public bool flipX
        {
            get { return m_FlipX; }
            set { m_FlipX = value; }
        }

        public SpriteMaskInteraction maskInteraction
        {
            get { return m_MaskInteraction; }
            set { m_MaskInteraction = value; }
        }

        internal override Bounds GetLocalBounds()
        {
            return m_Sprite != null ? m_Sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    public sealed class SpriteMask : Renderer
    {
        Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        internal override Bounds GetLocalBounds()
        {
            return m_Sprite != null ? m_Sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    public sealed class MeshRenderer : Renderer
    {
        internal override Bounds GetLocalBounds()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            Mesh mesh = f != null ? f.sharedMesh : null;
            return mesh != null ? mesh.bounds : base.GetLocalBounds();
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public bool updateWhenOffscreen;
        Mesh m_Mesh;
        Bounds? m_LocalBounds;
        readonly Dictionary<int, float> m_Weights = new Dictionary<int, float>();

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        public Bounds localBounds
        {
            get { return m_LocalBounds ?? (m_Mesh != null ? m_Mesh.bounds : new Bounds(Vector3.zero, Vector3.zero)); }
            set { m_LocalBounds = value; }
        }

        internal override Bounds GetLocalBounds()
        {
            return localBounds;
        }

        public float GetBlendShapeWeight(int index)
        {
            return m_Weights.TryGetValue(index, out float w) ? w : 0f;
        }

        public void SetBlendShapeWeight(int index, float value)
        {
            m_Weights[index] = value;
        }

        /// <summary>
        /// Only blend shape vertex offsets are baked, each scaled by weight over frame weight:
        /// weight 50 on a frame of weight 100 adds half of each delta. Bones, normals and the
        /// renderer's transform are ignored, while Unity bakes the full skinned pose.
        /// </summary>
        public void BakeMesh(Mesh mesh)
        {
            if (mesh == null) return;
            if (m_Mesh == null)
            {
                mesh.Clear();
                return;
            }
            Vector3[] verts = m_Mesh.vertices;
            for (int s = 0; s < m_Mesh.blendShapeCount; s++)
            {
                float w = GetBlendShapeWeight(s);
                if (w == 0f) continue;
                m_Mesh.ApplyBlendShape(s, w, verts);
            }
            mesh.CopyFrom(m_Mesh);
            mesh.vertices = verts;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        Mesh m_Instance;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) return null;
                if (!ReferenceEquals(m_Mesh, m_Instance))
                {
                    var copy = new Mesh();
                    copy.CopyFrom(m_Mesh);
                    copy.name = m_Mesh.name + " Instance";
                    m_Mesh = m_Instance = copy;
                }
                return m_Mesh;
            }
            set { m_Mesh = m_Instance = value; }
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = Array.Empty<Vector3>();
        Vector3[] m_Normals = Array.Empty<Vector3>();
        Vector2[] m_UV = Array.Empty<Vector2>();
        int[] m_Triangles = Array.Empty<int>();
        Bounds m_Bounds;
        List<BlendShape> m_BlendShapes = new List<BlendShape>();

        class BlendShape
        {
            public string name;
            public float frameWeight;
            public Vector3[] deltaVertices;
        }

        public Mesh()
        {
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value != null ? (Vector3[])value.Clone() : Array.Empty<Vector3>(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set { m_Normals = value != null ? (Vector3[])value.Clone() : Array.Empty<Vector3>(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_UV.Clone(); }
            set { m_UV = value != null ? (Vector2[])value.Clone() : Array.Empty<Vector2>(); }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                m_Triangles = value != null ? (int[])value.Clone() : Array.Empty<int>();
                RecalculateBounds();
            }
        }

        public int vertexCount => m_Vertices.Length;

        public Bounds bounds
        {
            get { return m_Bounds; }
            set { m_Bounds = value; }
        }

        public int blendShapeCount => m_BlendShapes.Count;

        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            if (deltaVertices == null || deltaVertices.Length != m_Vertices.Length)
            {
                Debug.LogError("Mesh.AddBlendShapeFrame: deltaVertices must match the vertex count");
                return;
            }
            var list = new List<BlendShape>(m_BlendShapes)
            {
                new BlendShape { name = shapeName, frameWeight = frameWeight == 0f ? 100f : frameWeight, deltaVertices = (Vector3[])deltaVertices.Clone() }
            };
            m_BlendShapes = list;
        }

        public int GetBlendShapeIndex(string blendShapeName)
        {
            return m_BlendShapes.FindIndex(b => b.name == blendShapeName);
        }

        internal void ApplyBlendShape(int index, float weight, Vector3[] verts)
        {
            BlendShape b = m_BlendShapes[index];
            float t = weight / b.frameWeight;
            for (int i = 0; i < verts.Length && i < b.deltaVertices.Length; i++) verts[i] += b.deltaVertices[i] * t;
        }

        internal void CopyFrom(Mesh other)
        {
            m_Vertices = other.m_Vertices;
            m_Normals = other.m_Normals;
            m_UV = other.m_UV;
            m_Triangles = other.m_Triangles;
            m_Bounds = other.m_Bounds;
            m_BlendShapes = other.m_BlendShapes;
        }

        public void Clear()
        {
            m_Vertices = Array.Empty<Vector3>();
            m_Normals = Array.Empty<Vector3>();
            m_UV = Array.Empty<Vector2>();
            m_Triangles = Array.Empty<int>();
            m_Bounds = new Bounds();
            m_BlendShapes = new List<BlendShape>();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds();
                return;
            }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
            m_Bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
    }
}
