// Stand-in for UnityEngine.Graphics, GL, Gizmos, GUI, GUILayout, GUIContent, GUIStyle, GUISkin (engine): calls accepted, settings kept, nothing drawn.
// GUILayout places its controls top to bottom from the screen's top left corner, each OnGUI call anew; a Button answers
// true in the frame the left mouse button goes down inside it.
using System;

namespace UnityEngine
{
    public static class Graphics
    {
        /// <summary>
        /// Copies nothing into dest, unlike Unity, which renders source into it.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public sealed class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            Clear(clearDepth, clearColor, backgroundColor, 1f);
        }

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth)
        {
        }
    }

    public sealed class Gizmos
    {
        static Color s_Color = Color.white;
        static Matrix4x4 s_Matrix = Matrix4x4.identity;

        public static Color color
        {
            get { return s_Color; }
            set { s_Color = value; }
        }

        public static Matrix4x4 matrix
        {
            get { return s_Matrix; }
            set { s_Matrix = value; }
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text ?? "";
        }
    }

    public sealed class GUIStyleState
    {
        public Texture2D background { get; set; }
    }

    public sealed class GUIStyle
    {
        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name;
            normal = new GUIStyleState { background = other.normal.background };
        }

        public string name { get; set; } = "";
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
    }

    public class GUI
    {
        static GUISkin s_Skin;

        public static GUISkin skin
        {
            get
            {
                if (s_Skin == null) s_Skin = ScriptableObject.CreateInstance<GUISkin>();
                return s_Skin;
            }
            set { s_Skin = value; }
        }
    }

    public sealed class GUILayoutOption
    {
        internal readonly string m_Kind;
        internal readonly float m_Value;

        internal GUILayoutOption(string kind, float value)
        {
            m_Kind = kind;
            m_Value = value;
        }
    }

    public class GUILayout
    {
        // The top of the next control, in GUI coordinates (y down); a control without options is a line as wide as the screen.
        static float s_Y;
        const float LineHeight = 20f;

        internal static void BeginGUI() => s_Y = 0f;

        static Rect NextRect(GUILayoutOption[] options)
        {
            float width = Screen.width, height = LineHeight;
            foreach (GUILayoutOption option in options)
            {
                if (option.m_Kind == "width") width = option.m_Value;
                else height = option.m_Value;
            }
            Rect rect = new Rect(0f, s_Y, width, height);
            s_Y += height;
            return rect;
        }

        /// <summary>
        /// A press counts in the frame the left button goes down inside the rect; Unity's
        /// GUILayout.Button answers true only when the button is released over it.
        /// </summary>
        static bool Pressed(Rect rect) => Input.GetMouseButtonDown(0) && rect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));

        public static GUILayoutOption Width(float width) => new GUILayoutOption("width", width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption("height", height);

        public static void Label(string text, params GUILayoutOption[] options)
        {
            NextRect(options);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            NextRect(options);
        }

        public static bool Button(string text, params GUILayoutOption[] options) => Pressed(NextRect(options));
        public static bool Button(GUIContent content, params GUILayoutOption[] options) => Pressed(NextRect(options));
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => Pressed(NextRect(options));

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        /// <summary>
        /// Does nothing, so controls keep stacking downward; in Unity they sit side by side until
        /// EndHorizontal.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void FlexibleSpace()
        {
        }
    }
}
