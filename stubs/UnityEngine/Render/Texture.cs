// Stand-in for Unity's UnityEngine.Texture, Texture2D, RenderTexture and their enums (engine not
// available here): sizes, sampling settings and, for Texture2D and RenderTexture, a CPU pixel buffer
// (row 0 at the bottom, as in Unity). Nothing is drawn.
using System;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        R16 = 9,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        RHalf = 15,
        RGHalf = 16,
        RGBAHalf = 17,
        RFloat = 18,
        RGFloat = 19,
        RGBAFloat = 20,
        R8 = 63
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7,
        ARGBFloat = 11,
        DefaultHDR = 9
    }

    public abstract class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        private Color[] m_Pixels;
        private int m_Width;
        private int m_Height;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            format = textureFormat;
            this.mipChain = mipChain;
            Allocate(width, height);
        }

        private void Allocate(int w, int h)
        {
            m_Width = Math.Max(0, w);
            m_Height = Math.Max(0, h);
            m_Pixels = new Color[m_Width * m_Height];
            // A new Unity texture is not cleared to a defined colour; start transparent black here.
        }

        public override int width { get => m_Width; set => throw new NotSupportedException("Texture2D.width can't be set; use Reinitialize"); }
        public override int height { get => m_Height; set => throw new NotSupportedException("Texture2D.height can't be set; use Reinitialize"); }
        public TextureFormat format { get; private set; }
        public bool mipChain { get; private set; }
        public bool isReadable => true;

        /// <summary>How many times Apply has been called (stand-in only: nothing is uploaded).</summary>
        public int applyCount { get; private set; }

        public bool Reinitialize(int width, int height) { Allocate(width, height); return true; }
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            mipChain = hasMipMap;
            Allocate(width, height);
            return true;
        }

        public bool Resize(int width, int height) => Reinitialize(width, height);
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) => Reinitialize(width, height, format, hasMipMap);

        private int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Mathf.Clamp(x, 0, m_Width - 1);
                y = Mathf.Clamp(y, 0, m_Height - 1);
            }
            else
            {
                x = ((x % m_Width) + m_Width) % m_Width;
                y = ((y % m_Height) + m_Height) % m_Height;
            }
            return y * m_Width + x;
        }

        public Color GetPixel(int x, int y) => m_Pixels.Length == 0 ? default : m_Pixels[Index(x, y)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
        }

        /// <summary>Bilinear sample at normalised coordinates (u, v).</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            if (m_Pixels.Length == 0) return default;
            float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
            int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color b = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.LerpUnclamped(a, b, ty);
        }

        public Color[] GetPixels() => (Color[])m_Pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public Color32[] GetPixels32()
        {
            var result = new Color32[m_Pixels.Length];
            for (int i = 0; i < result.Length; i++) result[i] = m_Pixels[i];
            return result;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = colors[i];
        }

        public void Apply() => applyCount++;
        public void Apply(bool updateMipmaps) => applyCount++;
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) => applyCount++;

        /// <summary>Copies pixels from RenderTexture.active (or the screen, which has no pixels here, when none is active).</summary>
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                    SetPixel(destX + i, destY + j, rt != null ? rt.GetPixel(sx + i, sy + j) : Color.black);
        }

        public bool LoadImage(byte[] data) => ImageConversion.LoadImage(this, data, false);
        public bool LoadImage(byte[] data, bool markNonReadable) => ImageConversion.LoadImage(this, data, markNonReadable);
        public byte[] EncodeToPNG() => ImageConversion.EncodeToPNG(this);

        internal void SetDecoded(int w, int h, Color32[] pixels)
        {
            Allocate(w, h);
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = pixels[i];
        }
    }

    public class RenderTexture : Texture
    {
        private Color[] m_Pixels;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            base.width = width;
            base.height = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>The render target ReadPixels reads from; null means the screen.</summary>
        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool IsCreated() => m_Pixels != null;

        public bool Create()
        {
            if (m_Pixels == null || m_Pixels.Length != width * height) m_Pixels = new Color[Math.Max(0, width * height)];
            return true;
        }

        public void Release() { m_Pixels = null; }

        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { temp?.Release(); }

        internal Color GetPixel(int x, int y)
        {
            if (m_Pixels == null || x < 0 || y < 0 || x >= width || y >= height) return default;
            return m_Pixels[y * width + x];
        }

        /// <summary>Fills the whole target with one colour (what a camera render with nothing drawn leaves).</summary>
        internal void Clear(Color color)
        {
            Create();
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = color;
        }
    }
}
