// Stand-in for Unity's UnityEngine.ImageConversion (engine not available here): PNG decode and
// encode done here (8-bit grey/RGB/RGBA/grey+alpha, non-interlaced). JPEG is not decoded: LoadImage
// returns false and leaves the texture as it was.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public static class ImageConversion
    {
        private static readonly byte[] s_PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static bool LoadImage(Texture2D tex, byte[] data) => LoadImage(tex, data, false);

        public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (tex == null || data == null || data.Length < 8) return false;
            for (int i = 0; i < 8; i++) if (data[i] != s_PngSignature[i]) return false;
            try
            {
                return DecodePng(tex, data);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static int ReadInt(byte[] b, int o) => (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3];

        private static bool DecodePng(Texture2D tex, byte[] data)
        {
            int pos = 8, w = 0, h = 0, colorType = 0, bitDepth = 0, interlace = 0;
            var idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int len = ReadInt(data, pos);
                string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                int body = pos + 8;
                if (type == "IHDR")
                {
                    w = ReadInt(data, body);
                    h = ReadInt(data, body + 4);
                    bitDepth = data[body + 8];
                    colorType = data[body + 9];
                    interlace = data[body + 12];
                }
                else if (type == "IDAT") idat.Write(data, body, len);
                else if (type == "IEND") break;
                pos = body + len + 4;
            }
            int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
            if (w <= 0 || h <= 0 || bitDepth != 8 || channels == 0 || interlace != 0) return false;

            idat.Position = 0;
            int stride = w * channels;
            byte[] raw = new byte[(stride + 1) * h];
            using (var z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                int read = 0, n;
                while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0) read += n;
                if (read < raw.Length) return false;
            }

            byte[] prev = new byte[stride], cur = new byte[stride];
            var pixels = new Color32[w * h];
            for (int row = 0; row < h; row++)
            {
                int filter = raw[row * (stride + 1)];
                Buffer.BlockCopy(raw, row * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    int add;
                    switch (filter)
                    {
                        case 0: add = 0; break;
                        case 1: add = a; break;
                        case 2: add = b; break;
                        case 3: add = (a + b) >> 1; break;
                        case 4:
                            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                            add = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                            break;
                        default: return false;
                    }
                    cur[i] = (byte)(cur[i] + add);
                }
                // PNG rows run top to bottom; Unity's row 0 is the bottom.
                int dst = (h - 1 - row) * w;
                for (int x = 0; x < w; x++)
                {
                    int s = x * channels;
                    switch (channels)
                    {
                        case 1: pixels[dst + x] = new Color32(cur[s], cur[s], cur[s], 255); break;
                        case 2: pixels[dst + x] = new Color32(cur[s], cur[s], cur[s], cur[s + 1]); break;
                        case 3: pixels[dst + x] = new Color32(cur[s], cur[s + 1], cur[s + 2], 255); break;
                        default: pixels[dst + x] = new Color32(cur[s], cur[s + 1], cur[s + 2], cur[s + 3]); break;
                    }
                }
                byte[] t = prev; prev = cur; cur = t;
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
