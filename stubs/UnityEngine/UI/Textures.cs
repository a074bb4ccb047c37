// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, ImageConversion, Sprite and their enums (engine): sizes and pixels kept in memory, nothing uploaded.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7,
        R8 = 16
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;
        FilterMode m_FilterMode = FilterMode.Bilinear;

        protected Texture()
        {
        }

        public virtual int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public virtual int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

    }

    public sealed class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        Color[] Pixels
        {
            get
            {
                if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color[Math.Max(0, m_Width * m_Height)];
                return m_Pixels;
            }
        }

        Color GetPixel(int x, int y)
        {
            if (m_Width <= 0 || m_Height <= 0) return Color.clear;
            x = Wrap(x, m_Width);
            y = Wrap(y, m_Height);
            return Pixels[y * m_Width + x];
        }

        static int Wrap(int i, int size)
        {
            return ((i % size) + size) % size;
        }

        public Color GetPixelBilinear(float u, float v)
        {
            if (m_Width <= 0 || m_Height <= 0) return Color.clear;
            float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_Width * m_Height)
            {
                Debug.LogError("Texture2D.SetPixels: size of data to be filled was larger than the size of texture");
                return;
            }
            m_Pixels = (Color[])colors.Clone();
        }

        public void Apply()
        {
        }

        internal void SetDecoded(int width, int height, Color[] pixels)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = pixels;
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            return LoadImage(tex, data, false);
        }

        /// <summary>
        /// markNonReadable is ignored in this stub, unlike Unity, which frees the CPU copy so the
        /// pixels can no longer be read.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (tex == null || data == null) return false;
            try
            {
                if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') return DecodePng(tex, data);
                // For a JPEG this stub reads only the size and fills every pixel with white,
                // unlike Unity, which decodes the pixels.
                if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8) return ReadJpegSize(tex, data);
            }
            catch (Exception)
            {
            }
            return false;
        }

        static int BE32(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];

        static bool ReadJpegSize(Texture2D tex, byte[] d)
        {
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte marker = d[i + 1];
                int len = (d[i + 2] << 8) | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    int h = (d[i + 5] << 8) | d[i + 6], w = (d[i + 7] << 8) | d[i + 8];
                    var px = new Color[w * h];
                    for (int k = 0; k < px.Length; k++) px[k] = Color.white;
                    tex.SetDecoded(w, h, px);
                    return true;
                }
                i += 2 + len;
            }
            return false;
        }

        static bool DecodePng(Texture2D tex, byte[] d)
        {
            int pos = 8, width = 0, height = 0, depth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, trns = null;
            var idat = new MemoryStream();
            while (pos + 8 <= d.Length)
            {
                int len = BE32(d, pos);
                string type = System.Text.Encoding.ASCII.GetString(d, pos + 4, 4);
                int start = pos + 8;
                if (type == "IHDR")
                {
                    width = BE32(d, start);
                    height = BE32(d, start + 4);
                    depth = d[start + 8];
                    colorType = d[start + 9];
                    interlace = d[start + 12];
                }
                else if (type == "PLTE") palette = new ArraySegment<byte>(d, start, len).ToArray();
                else if (type == "tRNS") trns = new ArraySegment<byte>(d, start, len).ToArray();
                else if (type == "IDAT") idat.Write(d, start, len);
                else if (type == "IEND") break;
                pos = start + len + 4;
            }
            if (width <= 0 || height <= 0) return false;
            var pixels = new Color[width * height];
            // A PNG that is not 8 bits per channel, or that is interlaced, comes out all white in
            // this stub, unlike Unity, which decodes it.
            if (depth != 8 || interlace != 0)
            {
                for (int k = 0; k < pixels.Length; k++) pixels[k] = Color.white;
                tex.SetDecoded(width, height, pixels);
                return true;
            }
            int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : 4;
            int stride = width * channels;
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
            byte[] data = raw.ToArray();
            var prev = new byte[stride];
            var cur = new byte[stride];
            for (int y = 0; y < height; y++)
            {
                int rowStart = y * (stride + 1);
                byte filter = data[rowStart];
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= channels ? cur[x - channels] : 0, b = prev[x], c = x >= channels ? prev[x - channels] : 0;
                    int v = data[rowStart + 1 + x];
                    switch (filter)
                    {
                        case 1: v += a; break;
                        case 2: v += b; break;
                        case 3: v += (a + b) / 2; break;
                        case 4:
                            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                            v += pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                            break;
                    }
                    cur[x] = (byte)v;
                }
                int outRow = height - 1 - y;
                for (int x = 0; x < width; x++)
                {
                    int i = x * channels;
                    float r, g, bl, al = 1f;
                    switch (colorType)
                    {
                        case 0: r = g = bl = cur[i] / 255f; break;
                        case 2: r = cur[i] / 255f; g = cur[i + 1] / 255f; bl = cur[i + 2] / 255f; break;
                        case 3:
                            int idx = cur[i];
                            r = palette != null && idx * 3 + 2 < palette.Length ? palette[idx * 3] / 255f : 0f;
                            g = palette != null && idx * 3 + 2 < palette.Length ? palette[idx * 3 + 1] / 255f : 0f;
                            bl = palette != null && idx * 3 + 2 < palette.Length ? palette[idx * 3 + 2] / 255f : 0f;
                            if (trns != null && idx < trns.Length) al = trns[idx] / 255f;
                            break;
                        case 4: r = g = bl = cur[i] / 255f; al = cur[i + 1] / 255f; break;
                        default: r = cur[i] / 255f; g = cur[i + 1] / 255f; bl = cur[i + 2] / 255f; al = cur[i + 3] / 255f; break;
                    }
                    pixels[outRow * width + x] = new Color(r, g, bl, al);
                }
                var t = prev; prev = cur; cur = t;
            }
            tex.SetDecoded(width, height, pixels);
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture s_Active;
        int m_Depth;
        RenderTextureFormat m_Format;
        bool m_Created;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            m_Depth = depth;
            m_Format = format;
        }

        public static RenderTexture active
        {
            get { return s_Active; }
            set { s_Active = value; if (value != null) value.m_Created = true; }
        }

        public int depth
        {
            get { return m_Depth; }
            set { m_Depth = value; }
        }

        public RenderTextureFormat format
        {
            get { return m_Format; }
            set { m_Format = value; }
        }

        public bool Create()
        {
            m_Created = true;
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit = 100f;

        Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null)
            {
                Debug.LogError("Sprite.Create: texture is null");
                return null;
            }
            return new Sprite
            {
                m_Texture = texture,
                m_Rect = rect,
                m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f
            };
        }

        public Texture2D texture => m_Texture;

        public Rect rect => m_Rect;

        public Vector2 pivot => m_Pivot;

        public float pixelsPerUnit => m_PixelsPerUnit;

        public Bounds bounds
        {
            get
            {
                Vector2 size = new Vector2(m_Rect.width, m_Rect.height) / m_PixelsPerUnit;
                Vector2 center = (new Vector2(m_Rect.width, m_Rect.height) * 0.5f - m_Pivot) / m_PixelsPerUnit;
                return new Bounds(center, size);
            }
        }

        public Vector2[] vertices
        {
            get
            {
                Bounds b = bounds;
                return new[]
                {
                    new Vector2(b.min.x, b.max.y),
                    new Vector2(b.max.x, b.max.y),
                    new Vector2(b.min.x, b.min.y),
                    new Vector2(b.max.x, b.min.y)
                };
            }
        }

        public ushort[] triangles => new ushort[] { 0, 1, 3, 3, 2, 0 };
    }
}
