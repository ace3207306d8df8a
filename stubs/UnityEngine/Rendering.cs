// Stand-in for the Unity engine's rendering types (Renderer, Collider, Mesh, Material, Texture2D, Sprite, Font,
// Camera, TextMesh and their enums): plain state that draws nothing; only the members the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextAlignment { Left, Center, Right }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        Material mat;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>This renderer's own material, made blank on first use.</summary>
        public Material material
        {
            get { if (mat == null) mat = new Material(); return mat; }
            set { mat = value; }
        }

        /// <summary>Zero size at the object's position, except for a TextMesh on the same object: a plain
        /// estimate of the text block (0.5 × characterSize per character of the longest line, characterSize ×
        /// lineSpacing per line), so text measuring and word wrapping behave.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.zero;
                TextMesh tm = GetComponent<TextMesh>();
                if (tm != null && !string.IsNullOrEmpty(tm.text))
                {
                    string[] lines = tm.text.Split('\n');
                    int longest = 0;
                    foreach (string l in lines) longest = Math.Max(longest, l.Length);
                    size = new Vector3(longest * 0.5f * tm.characterSize, lines.Length * tm.characterSize * tm.lineSpacing, 0f);
                }
                return new Bounds(transform.position, size);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Texture mainTexture { get; set; }

        public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }

        /// <summary>The colour last set under this name, else white.</summary>
        public Color GetColor(string propertyName)
        {
            Color c;
            return colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        // A valid 1x1 PNG, encoded when no image bytes were loaded.
        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        byte[] image;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Keeps the bytes; a PNG or JPEG header sets width/height. False (size unchanged) for
        /// anything else, as Unity answers for data it cannot decode.</summary>
        public bool LoadImage(byte[] data)
        {
            image = data;
            int w, h;
            if (!ReadSize(data, out w, out h)) return false;
            width = w;
            height = h;
            return true;
        }

        public byte[] EncodeToPNG() { return image != null && image.Length > 0 ? image : BlankPng; }

        /// <summary>The loaded image bytes as they came (no re-encoding), else a blank 1x1 PNG.</summary>
        public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }

        static bool ReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            // PNG: 8-byte signature, then the IHDR chunk with big-endian width and height.
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = BE(d, 16, 4);
                h = BE(d, 20, 4);
                return true;
            }
            // JPEG: walk the segments to a start-of-frame marker (C0..CF except C4, C8, CC).
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte m = d[i + 1];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = BE(d, i + 5, 2);
                        w = BE(d, i + 7, 2);
                        return true;
                    }
                    if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7) || m == 0xFF) { i += m == 0xFF ? 1 : 2; continue; }
                    i += 2 + BE(d, i + 2, 2);
                }
            }
            return false;
        }

        static int BE(byte[] d, int at, int n)
        {
            int v = 0;
            for (int k = 0; k < n; k++) v = (v << 8) | d[at + k];
            return v;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class Font : Object { }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera in the scene, or null.</summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

        /// <summary>Plain mapping: world point = screen point (one unit per pixel, no camera offset).</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Font m_Font;
        [SerializeField] TextAlignment m_Alignment;
        [SerializeField] TextAnchor m_Anchor;
        [SerializeField] float m_CharacterSize = 1f;
        [SerializeField] float m_LineSpacing = 1f;

        public string text { get { return m_Text; } set { m_Text = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public TextAlignment alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public TextAnchor anchor { get { return m_Anchor; } set { m_Anchor = value; } }
        public float characterSize { get { return m_CharacterSize; } set { m_CharacterSize = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
    }
}
