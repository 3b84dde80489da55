// Stand-in for the Unity engine's asset types: TextAsset, Texture/Texture2D (keeps the image bytes,
// reads PNG/JPEG sizes, encodes PNG), Sprite, AudioClip, AnimationClip, Font, Material.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public byte[] bytes { get { return m_Bytes; } }
        public long dataSize { get { return m_Bytes.Length; } }
        public override string ToString() { return text; }
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public sealed class Texture2D : Texture
    {
        byte[] m_Bytes;
        Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }
        /// <summary>
        /// Always true in this stub, whereas Unity reports false once LoadImage with
        /// markNonReadable, or Apply with makeNoLongerReadable, has dropped the CPU copy.
        /// </summary>
        public bool isReadable { get { return true; } }
        /// <summary>
        /// Fixed at 1 here, whereas in Unity a texture made with mipChain true has a full chain, so
        /// a 256 by 256 one reports 9.
        /// </summary>
        public int mipmapCount { get { return 1; } }

        static Texture2D s_White, s_Black;
        public static Texture2D whiteTexture { get { return s_White ?? (s_White = Solid(Color.white)); } }
        public static Texture2D blackTexture { get { return s_Black ?? (s_Black = Solid(Color.black)); } }

        static Texture2D Solid(Color c)
        {
            Texture2D t = new Texture2D(4, 4);
            Color32[] px = new Color32[16];
            for (int i = 0; i < px.Length; i++) px[i] = c;
            t.SetPixels32(px);
            return t;
        }

        /// <summary>Keeps the bytes; a PNG or JPEG gives its width and height. False for other data.</summary>
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || !ReadImageSize(data, out int w, out int h))
            {
                m_Width = m_Height = 8;
                m_Bytes = null;
                m_Pixels = null;
                return false;
            }
            m_Width = w;
            m_Height = h;
            m_Bytes = data;
            // Only the size is read and markNonReadable is ignored. The pixels are not decoded, so
            // GetPixel after a load gives white here, where Unity gives the image's colors.
            m_Pixels = null;
            return true;
        }

        /// <summary>
        /// Ignores data and drops any kept bytes, whereas Unity copies the raw data into the
        /// texture.
        /// </summary>
        public void LoadRawTextureData(byte[] data) { m_Bytes = null; }

        public byte[] EncodeToPNG()
        {
            if (m_Pixels == null && m_Bytes != null && IsPng(m_Bytes)) return m_Bytes;
            return EncodePng(Math.Max(1, m_Width), Math.Max(1, m_Height), m_Pixels);
        }

        /// <summary>The kept JPEG bytes, else the image encoded as PNG (the stand-in writes no JPEG).</summary>
        public byte[] EncodeToJPG() { return EncodeToJPG(75); }

        public byte[] EncodeToJPG(int quality)
        {
            if (m_Pixels == null && m_Bytes != null && m_Bytes.Length > 2 && m_Bytes[0] == 0xFF && m_Bytes[1] == 0xD8) return m_Bytes;
            return EncodeToPNG();
        }

        Color32[] Pixels()
        {
            if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height)
            {
                m_Pixels = new Color32[Math.Max(0, m_Width * m_Height)];
                for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(255, 255, 255, 255);
            }
            return m_Pixels;
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            // Coordinates are always clamped here, whereas Unity clamps or repeats them by
            // wrapMode: with Repeat on a 4-wide texture, x = 5 reads column 1 in Unity but column
            // 3 here.
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return Pixels()[y * m_Width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            Pixels()[y * m_Width + x] = color;
        }

        public Color[] GetPixels()
        {
            Color32[] px = Pixels();
            Color[] r = new Color[px.Length];
            for (int i = 0; i < px.Length; i++) r[i] = px[i];
            return r;
        }

        public Color32[] GetPixels32() { return (Color32[])Pixels().Clone(); }

        public void SetPixels(Color[] colors)
        {
            Color32[] px = Pixels();
            // Copies only as many colors as both arrays hold, whereas Unity rejects an array
            // shorter than width times height instead of filling part of the texture.
            for (int i = 0; i < px.Length && i < colors.Length; i++) px[i] = colors[i];
        }

        public void SetPixels32(Color32[] colors)
        {
            Color32[] px = Pixels();
            Array.Copy(colors, px, Math.Min(px.Length, colors.Length));
        }

        /// <summary>
        /// Does nothing here, whereas Unity uploads the pixels to the GPU and, with
        /// makeNoLongerReadable, frees the CPU copy.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = null;
            m_Bytes = null;
            return true;
        }

        static bool IsPng(byte[] b)
        {
            return b.Length >= 24 && b[0] == 0x89 && b[1] == 0x50 && b[2] == 0x4E && b[3] == 0x47;
        }

        internal static bool ReadImageSize(byte[] b, out int w, out int h)
        {
            w = h = 0;
            if (IsPng(b))
            {
                w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return true;
            }
            if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < b.Length)
                {
                    if (b[i] != 0xFF)
                    {
                        i++;
                        continue;
                    }
                    int marker = b[i + 1];
                    if (marker == 0xFF || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8))
                    {
                        i += marker == 0xFF ? 1 : 2;
                        continue;
                    }
                    int len = (b[i + 2] << 8) | b[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (b[i + 5] << 8) | b[i + 6];
                        w = (b[i + 7] << 8) | b[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }

        static byte[] EncodePng(int w, int h, Color32[] px)
        {
            byte[] raw = new byte[h * (w * 4 + 1)];
            int o = 0;
            for (int row = 0; row < h; row++)
            {
                raw[o++] = 0;
                int y = h - 1 - row;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px != null && y * w + x < px.Length ? px[y * w + x] : new Color32(255, 255, 255, 255);
                    raw[o++] = c.r;
                    raw[o++] = c.g;
                    raw[o++] = c.b;
                    raw[o++] = c.a;
                }
            }
            byte[] idat;
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
                idat = ms.ToArray();
            }
            using (MemoryStream png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                byte[] ihdr = new byte[13];
                WriteBE(ihdr, 0, w);
                WriteBE(ihdr, 4, h);
                ihdr[8] = 8;
                ihdr[9] = 6;
                Chunk(png, "IHDR", ihdr);
                Chunk(png, "IDAT", idat);
                Chunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        static void WriteBE(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteBE(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
            foreach (byte x in data) crc = Crc(crc, x);
            byte[] tail = new byte[4];
            WriteBE(tail, 0, (int)(crc ^ 0xFFFFFFFF));
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        /// <summary>
        /// Centered on zero whatever the pivot, whereas Unity offsets the bounds by the pivot, so a
        /// 100 by 100 rect with a bottom-left pivot at 100 pixels per unit has its center at (0.5,
        /// 0.5) there.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }

        Sprite() { }

        internal static Sprite Blank(string name)
        {
            Texture2D t = new Texture2D(2, 2) { name = name };
            return Create(t, new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude)
        {
            return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
        }

        /// <summary>pivot is given normalized, as in the engine; Sprite.pivot is in pixels.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null) return null;
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = Vector2.Scale(pivot, rect.size),
                pixelsPerUnit = pixelsPerUnit,
                border = border,
                name = texture.name
            };
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get { return (int)(length * frequency); } }
        public int channels { get; internal set; } = 2;
        public int frequency { get; internal set; } = 44100;
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, channels = channels, frequency = frequency, length = (float)lengthSamples / Math.Max(1, frequency) };
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; } = true;
        public WrapMode wrapMode { get; set; }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize { get { return 14; } }
        public bool dynamic { get { return true; } }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader, even for a name no shader has, whereas Unity returns null
        /// then.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Copies only shader and color, whereas Unity copies every property, mainTexture included.
        /// </summary>
        public Material(Material source) { shader = source.shader; color = source.color; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        /// <summary>
        /// Both ignore the value, whereas in Unity SetColor on the main color property also changes
        /// color.
        /// </summary>
        public void SetFloat(string name, float value) { }
        public void SetColor(string name, Color value) { }
    }
}
