// Stand-in for UnityEngine.Shader, Material and MaterialPropertyBlock (engine): property values kept by id, nothing rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();

        Shader()
        {
        }

        public static int PropertyToID(string name)
        {
            name = name ?? "";
            if (!s_Ids.TryGetValue(name, out int id))
            {
                id = s_Ids.Count + 1;
                s_Ids[name] = id;
            }
            return id;
        }

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Any non-empty name gives a shader, made on first request; Unity returns null for a
            // shader that does not exist.
            if (!s_Shaders.TryGetValue(name, out Shader s) || s == null)
            {
                s = new Shader { name = name };
                s_Shaders[name] = s;
            }
            return s;
        }

        public static void SetGlobalFloat(int nameID, float value)
        {
            s_Globals[nameID] = value;
        }

        public static void SetGlobalFloat(string name, float value)
        {
            SetGlobalFloat(PropertyToID(name), value);
        }

        public static float GetGlobalFloat(int nameID)
        {
            return s_Globals.TryGetValue(nameID, out object v) && v is float f ? f : 0f;
        }

        public static float GetGlobalFloat(string name)
        {
            return GetGlobalFloat(PropertyToID(name));
        }
    }

    // Property storage shared by Material and MaterialPropertyBlock. The dictionary is replaced on every write
    // (never changed in place), so a field-by-field copy of the owner never shares later changes.
    internal struct PropertyValues
    {
        Dictionary<int, object> m_Values;

        public bool Has(int id) => m_Values != null && m_Values.ContainsKey(id);

        public void Set(int id, object value)
        {
            var d = m_Values != null ? new Dictionary<int, object>(m_Values) : new Dictionary<int, object>();
            d[id] = value;
            m_Values = d;
        }

        public void Clear()
        {
            m_Values = null;
        }

        public object Get(int id) => m_Values != null && m_Values.TryGetValue(id, out object v) ? v : null;

        public float GetFloat(int id)
        {
            object v = Get(id);
            if (v is float f) return f;
            if (v is int i) return i;
            return 0f;
        }

        public Vector4 GetVector(int id)
        {
            object v = Get(id);
            if (v is Vector4 vec) return vec;
            if (v is Color c) return new Vector4(c.r, c.g, c.b, c.a);
            return Vector4.zero;
        }

        public Color GetColor(int id)
        {
            object v = Get(id);
            if (v is Color c) return c;
            if (v is Vector4 vec) return new Color(vec.x, vec.y, vec.z, vec.w);
            return Color.clear;
        }
    }

    public class Material : Object
    {
        static readonly int s_Color = Shader.PropertyToID("_Color");
        static readonly int s_MainTex = Shader.PropertyToID("_MainTex");
        Shader m_Shader;
        internal PropertyValues m_Props;
        [NonSerialized] internal Renderer m_Owner;

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            if (source == null) return;
            m_Shader = source.m_Shader;
            m_Props = source.m_Props;
            name = source.name;
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public Color color
        {
            get { return GetColor(s_Color); }
            set { SetColor(s_Color, value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(s_MainTex); }
            set { SetTexture(s_MainTex, value); }
        }

        /// <summary>
        /// True only once a value has been set on this material; Unity answers by whether the
        /// shader declares the property.
        /// </summary>
        public bool HasProperty(int nameID) => m_Props.Has(nameID);
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));

        public void SetFloat(int nameID, float value) => m_Props.Set(nameID, value);
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int nameID) => m_Props.GetFloat(nameID);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));

        public void SetColor(int nameID, Color value) => m_Props.Set(nameID, value);
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public Color GetColor(int nameID) => m_Props.GetColor(nameID);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));

        public void SetVector(int nameID, Vector4 value) => m_Props.Set(nameID, value);
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public Vector4 GetVector(int nameID) => m_Props.GetVector(nameID);
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));

        public void SetMatrix(int nameID, Matrix4x4 value) => m_Props.Set(nameID, value);
        public void SetMatrix(string name, Matrix4x4 value) => SetMatrix(Shader.PropertyToID(name), value);

        public void SetTexture(int nameID, Texture value) => m_Props.Set(nameID, value);
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public Texture GetTexture(int nameID) => m_Props.Get(nameID) as Texture;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
    }

    public sealed class MaterialPropertyBlock
    {
        internal PropertyValues m_Props;

        public void SetVector(int nameID, Vector4 value) => m_Props.Set(nameID, value);
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);

        public void SetMatrix(int nameID, Matrix4x4 value) => m_Props.Set(nameID, value);
        public void SetMatrix(string name, Matrix4x4 value) => SetMatrix(Shader.PropertyToID(name), value);

        public void SetTexture(int nameID, Texture value) => m_Props.Set(nameID, value);
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
    }
}
