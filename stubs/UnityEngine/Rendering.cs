// Stand-in for Unity's engine (materials, shaders, textures, renderers, lights, quality settings): not Unity itself.
// Nothing is drawn; these keep the state that scripts set and read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Find never gives null and makes a new Shader on each call, so two finds of one name are not
    /// ==. Unity returns null for an unknown name and the same shader object for a known one.
    /// </summary>
    public class Shader : Object
    {
        /// <summary>A shader of that name (shader files are not read; every name is found).</summary>
        public static Shader Find(string name) { return string.IsNullOrEmpty(name) ? null : new Shader { name = name }; }
        /// <summary>Keywords only choose shader variants to draw with; nothing is drawn.</summary>
        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }
    }

    /// <summary>Keeps the properties set on it; a property exists once it has been set.</summary>
    public class Material : Object
    {
        Dictionary<string, object> m_Props = new Dictionary<string, object>();
        internal Material() : this((Shader)null) { }
        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            m_Props = new Dictionary<string, object>(source.m_Props);
        }
        internal Material Copy() { return new Material(this) { name = name + " (Instance)" }; }
        internal override Object ShallowCopy() { return new Material(this); }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_offset", Vector2.zero); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_ST_scale", Vector2.one); } set { SetTextureScale("_MainTex", value); } }

        T Get<T>(string key, T fallback) { return m_Props.TryGetValue(key, out object v) && v is T t ? t : fallback; }
        /// <summary>
        /// This is true only for properties already set on this material. Unity's HasProperty asks
        /// the shader, so there it is true for every property the shader declares, set or not.
        /// </summary>
        public bool HasProperty(string propertyName) { return m_Props.ContainsKey(propertyName); }
        public Color GetColor(string propertyName) { return Get(propertyName, new Color(0, 0, 0, 0)); }
        public void SetColor(string propertyName, Color value) { m_Props[propertyName] = value; }
        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        public void SetFloat(string propertyName, float value) { m_Props[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
        public void SetTexture(string propertyName, Texture value) { m_Props[propertyName] = value; }
        public void SetVector(string propertyName, Vector4 value) { m_Props[propertyName] = value; }
        public void SetMatrix(string propertyName, Matrix4x4 value) { m_Props[propertyName] = value; }
        public void SetTextureOffset(string propertyName, Vector2 value) { m_Props[propertyName + "_ST_offset"] = value; }
        public void SetTextureScale(string propertyName, Vector2 value) { m_Props[propertyName + "_ST_scale"] = value; }
        /// <summary>Keywords only choose shader variants to draw with; nothing is drawn.</summary>
        public void DisableKeyword(string keyword) { }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12 }

    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        internal Texture2D() : this(1, 1, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            m_Pixels = new Color[width * height];
        }
        public TextureFormat format { get; }
        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here. Unity clamps or repeats
        /// them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
        public void Apply() { }
        /// <summary>Copies screen pixels; nothing is drawn, so the screen is black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }
        /// <summary>Loads a PNG or JPG into the texture: its size is read from the header, the pixels stay blank.</summary>
        internal bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            m_Pixels = new Color[width * height];
            return true;
        }

        /// <summary>An 8-bit RGBA PNG of the pixels (bottom row last, as images are stored top first).</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = m_Pixels[y * width + x];
                    foreach (float f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255f));
                }
            }
            var zip = new MemoryStream();
            using (var z = new ZLibStream(zip, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            // Colour type 6 (8-bit RGBA) is written whatever the texture's format. Unity leaves
            // the alpha channel out for RGB24 textures.
            Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", zip.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(BigEndian(data.Length)); s.Write(head); s.Write(data);
            s.Write(BigEndian((int)Crc32.Of(head.Concat(data))));
        }
    }

    public class RenderTexture : Texture
    {
    }

    /// <summary>A movie: it plays for its audio clip's length (none: until stopped); nothing is shown.</summary>
    public class MovieTexture : Texture
    {
        float m_Started = -1f;
        public AudioClip audioClip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying => m_Started >= 0f && (loop || audioClip == null || Time.time - m_Started < audioClip.length);
        public void Play() { if (!isPlaying) m_Started = Time.time; }
        public void Stop() { m_Started = -1f; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Bounds bounds { get; set; }
        public void RecalculateBounds() { bounds = vertices.Length == 0 ? new Bounds() : Bounds.Around(vertices); }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        [NonSerialized] bool m_Instanced;
        public bool enabled { get; set; } = true;
        /// <summary>Where the renderer is; there is no mesh here, so the box has no size.</summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Material sharedMaterial { get { return m_Materials.FirstOrDefault(); } set { sharedMaterials = value == null ? new Material[0] : new[] { value }; } }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = false; } }
        /// <summary>This renderer's own copies of its materials (made on first use, as Unity does).</summary>
        public Material[] materials
        {
            get
            {
                if (!m_Instanced) { m_Materials = m_Materials.Select(m => m == null ? null : m.Copy()).ToArray(); m_Instanced = true; }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = true; }
        }
        public Material material
        {
            get { return materials.FirstOrDefault(); }
            set { materials = value == null ? new Material[0] : new[] { value }; }
        }
    }

    public class MeshRenderer : Renderer { }
    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }
    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];
        public Mesh sharedMesh { get; set; }
        public SkinQuality quality { get; set; }
    }
    public class LineRenderer : Renderer
    {
        public void SetPosition(int index, Vector3 position) { }
    }

    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
    }

    public class Projector : Behaviour
    {
        public float nearClipPlane { get; set; } = 0.1f;
        public float farClipPlane { get; set; } = 100f;
    }

    public static class GL
    {
        public static bool invertCulling { get; set; }
    }

    /// <summary>Editor drawing aids: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public static class QualitySettings
    {
        static int s_Level = 1;
        /// <summary>The project's quality levels; the host may set them.</summary>
        public static string[] names { get; set; } = { "Very Low", "Low", "Medium", "High", "Very High" };
        public static int vSyncCount { get; set; } = 1;
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
    }
}
