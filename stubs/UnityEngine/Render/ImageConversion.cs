// Stand-in for Unity's UnityEngine.ImageConversion (engine not available here): LoadImage hands on to
// the StbImageSharp package (PNG, JPEG, BMP, TGA, GIF, PSD); a file it cannot read returns false and
// leaves the texture as it was. EncodeToPNG writes 8-bit RGBA PNG here.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class ImageConversion
    {
        private static readonly byte[] s_PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static bool LoadImage(Texture2D tex, byte[] data) => LoadImage(tex, data, false);

        /// <summary>
        /// markNonReadable is ignored here, so the texture stays readable. In Unity, passing true
        /// drops the texture's CPU-side copy after upload, and its pixels can no longer be read
        /// from script.
        /// </summary>
        public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (tex == null || data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            int w = image.Width, h = image.Height;
            if (w <= 0 || h <= 0) return false;
            var pixels = new Color32[w * h];
            for (int row = 0; row < h; row++)
            {
                // Image rows run top to bottom; Unity's row 0 is the bottom.
                int src = row * w * 4, dst = (h - 1 - row) * w;
                for (int x = 0; x < w; x++, src += 4)
                {
                    pixels[dst + x] = new Color32(image.Data[src], image.Data[src + 1], image.Data[src + 2], image.Data[src + 3]);
                }
            }
            tex.SetDecoded(w, h, pixels);
            return true;
        }

        /// <summary>RGBA 8-bit PNG of the texture's pixels.</summary>
        public static byte[] EncodeToPNG(Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            Color32[] px = tex.GetPixels32();
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                byte[] line = new byte[w * 4 + 1];
                for (int row = h - 1; row >= 0; row--)
                {
                    line[0] = 0;
                    for (int x = 0; x < w; x++)
                    {
                        Color32 c = px[row * w + x];
                        line[1 + x * 4] = c.r; line[2 + x * 4] = c.g; line[3 + x * 4] = c.b; line[4 + x * 4] = c.a;
                    }
                    z.Write(line, 0, line.Length);
                }
            }
            var outp = new MemoryStream();
            outp.Write(s_PngSignature, 0, 8);
            byte[] ihdr = new byte[13];
            WriteInt(ihdr, 0, w);
            WriteInt(ihdr, 4, h);
            ihdr[8] = 8; ihdr[9] = 6;
            WriteChunk(outp, "IHDR", ihdr);
            WriteChunk(outp, "IDAT", raw.ToArray());
            WriteChunk(outp, "IEND", new byte[0]);
            return outp.ToArray();
        }

        private static void WriteInt(byte[] b, int o, int v)
        {
            b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] body)
        {
            byte[] head = new byte[8];
            WriteInt(head, 0, body.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            uint crc = Crc(head, 4, 4, 0xFFFFFFFFu);
            crc = Crc(body, 0, body.Length, crc) ^ 0xFFFFFFFFu;
            byte[] c = new byte[4];
            WriteInt(c, 0, (int)crc);
            s.Write(c, 0, 4);
        }

        private static uint Crc(byte[] b, int off, int len, uint crc)
        {
            for (int i = off; i < off + len; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }
    }
}
