// Stand-in for Unity's UnityEngine.Texture, Texture2D, RenderTexture and their enums (engine not
// available here): sizes, sampling settings and, for Texture2D, a CPU pixel buffer
// (row 0 at the bottom, as in Unity). Nothing is drawn.
using System;

namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public abstract class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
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

        /// <summary>How many times Apply has been called (stand-in only: nothing is uploaded).</summary>
        public int applyCount { get; private set; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = color;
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

        public byte[] EncodeToPNG() => ImageConversion.EncodeToPNG(this);

        internal void SetDecoded(int w, int h, Color32[] pixels)
        {
            Allocate(w, h);
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = pixels[i];
        }
    }

    public class RenderTexture : Texture
    {
    }
}
