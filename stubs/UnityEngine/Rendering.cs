// Stand-in for UnityEngine's renderer (engine not available here): Camera projections, Renderer settings, Material offsets,
// textures whose pixels are the camera's background colour, real PNG encoding and PNG size reading.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum ReflectionProbeUsage { Off, BlendProbes }
}

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_Depth;
        [SerializeField] Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] RenderTexture m_TargetTexture;

        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.isOn && c.CompareTag("MainCamera"));

        float TargetWidth => m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
        float TargetHeight => m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
        public int pixelWidth => (int)(m_Rect.width * TargetWidth);
        public int pixelHeight => (int)(m_Rect.height * TargetHeight);
        public Rect pixelRect => new Rect(m_Rect.x * TargetWidth, m_Rect.y * TargetHeight, pixelWidth, pixelHeight);
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        // Half extents of the view at distance z (z ignored when orthographic).
        Vector2 HalfSize(float z)
        {
            float h = m_Orthographic ? m_OrthographicSize : z * (float)Math.Tan(m_FieldOfView * Math.PI / 360.0);
            return new Vector2(h * aspect, h);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 half = HalfSize(v.z);
            var local = new Vector3((v.x * 2f - 1f) * half.x, (v.y * 2f - 1f) * half.y, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 half = HalfSize(local.z);
            return new Vector3(half.x == 0 ? 0.5f : local.x / half.x / 2f + 0.5f, half.y == 0 ? 0.5f : local.y / half.y / 2f + 0.5f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3((s.x - pixelRect.x) / pixelWidth, (s.y - pixelRect.y) / pixelHeight, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth + pixelRect.x, v.y * pixelHeight + pixelRect.y, v.z);
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

        // Drawing is blank: the target is filled with the background colour.
        public void Render()
        {
            if (m_TargetTexture != null) m_TargetTexture.contents = m_BackgroundColor;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        /// <summary>
        /// Unity has no parameterless Material constructor; here one exists, and the material holds
        /// only texture offsets, with no shader.
        /// </summary>
        public Material() { objName = "Material"; }
        public Vector2 GetTextureOffset(string propertyName) => offsets.TryGetValue(propertyName, out var v) ? v : Vector2.zero;
        public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] Rendering.ShadowCastingMode m_ShadowCastingMode = Rendering.ShadowCastingMode.On;
        [SerializeField] Rendering.ReflectionProbeUsage m_ReflectionProbeUsage = Rendering.ReflectionProbeUsage.BlendProbes;
        [SerializeField] bool m_ReceiveShadows = true, m_UseLightProbes = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        internal override bool EnabledSelf => m_Enabled;
        // A renderer always has a material here (the scene would have assigned one).
        public Material sharedMaterial { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public Rendering.ShadowCastingMode shadowCastingMode { get { return m_ShadowCastingMode; } set { m_ShadowCastingMode = value; } }
        public Rendering.ReflectionProbeUsage reflectionProbeUsage { get { return m_ReflectionProbeUsage; } set { m_ReflectionProbeUsage = value; } }
        public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }
        public bool useLightProbes { get { return m_UseLightProbes; } set { m_UseLightProbes = value; } }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Unity has no public Sprite constructors and makes sprites through Sprite.Create; here
        /// sprites are built directly and keep only a texture.
        /// </summary>
        public Sprite() { objName = "Sprite"; }
        public Sprite(Texture2D texture) { objName = texture != null ? texture.name : "Sprite"; this.texture = texture; }
        public Texture2D texture { get; set; }
    }

    public class Texture : Object
    {
        internal int w, h;
        public int width { get { return w; } set { w = value; } }
        public int height { get { return h; } set { h = value; } }
    }

    public sealed class RenderTexture : Texture
    {
        internal Color contents = Color.clear;
        /// <summary>
        /// The depth argument is ignored here; in Unity it sets the depth buffer's bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { objName = ""; w = width; h = height; }
        public static RenderTexture active { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        byte[] pixels; // RGBA, rows bottom-up as Unity reads them
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipmap argument is ignored here and no mip levels exist; Unity builds them when it
        /// is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            objName = "";
            w = width; h = height; this.format = format;
            pixels = new byte[w * h * 4];
        }

        // Copies a block of the active render target (or the screen, drawn by the main camera) into the texture.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // Every pixel of the block gets one colour because nothing is drawn here: the active
            // render texture's fill colour, else the main camera's background, else black. Unity
            // copies the actual rendered pixels instead.
            Color c = RenderTexture.active != null ? RenderTexture.active.contents : Camera.main != null ? Camera.main.backgroundColor : Color.black;
            byte[] rgba = { B(c.r), B(c.g), B(c.b), format == TextureFormat.RGB24 ? (byte)255 : B(c.a) };
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int px = destX + x, py = destY + y;
                    if (px < 0 || py < 0 || px >= w || py >= h) continue;
                    Array.Copy(rgba, 0, pixels, (py * w + px) * 4, 4);
                }
        }
        static byte B(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
        /// <summary>
        /// This does nothing here; Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG() => Png.Encode(w, h, pixels, format != TextureFormat.RGB24);

        public bool LoadImage(byte[] data)
        {
            // Only the width and height are taken from a PNG header, the pixels are left zero, and
            // JPEG data is refused, whereas Unity decodes PNG or JPG images into the texture.
            if (!Png.ReadSize(data, out int pw, out int ph)) return false;
            w = pw; h = ph;
            pixels = new byte[w * h * 4];
            return true;
        }
    }

    internal static class Png
    {
        static uint[] crcTable;

        static uint Crc(byte[] data, int start, int count)
        {
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    crcTable[n] = c;
                }
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = start; i < start + count; i++) crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        static void BigEndian(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

        static void Chunk(Stream s, string type, byte[] data)
        {
            BigEndian(s, (uint)data.Length);
            var buf = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) buf[i] = (byte)type[i];
            Array.Copy(data, 0, buf, 4, data.Length);
            s.Write(buf, 0, buf.Length);
            BigEndian(s, Crc(buf, 0, buf.Length));
        }

        // pixels: RGBA rows from the bottom up; PNG rows go top down.
        internal static byte[] Encode(int w, int h, byte[] pixels, bool alpha)
        {
            int bpp = alpha ? 4 : 3;
            var raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++) raw.Write(pixels, (y * w + x) * 4, bpp);
            }
            var z = new MemoryStream();
            raw.Position = 0;
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.CopyTo(zs);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream();
            BigEndian(ihdr, (uint)w); BigEndian(ihdr, (uint)h);
            ihdr.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        internal static bool ReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24 || d[0] != 137 || d[1] != 80 || d[2] != 78 || d[3] != 71) return false;
            w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
            h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
            return true;
        }
    }
}
