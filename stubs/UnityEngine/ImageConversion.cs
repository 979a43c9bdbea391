// Stands in for Unity's UnityEngine.ImageConversion: PNG files to and from pixels (8-bit, not interlaced), JPEG files from pixels,
// and the size of PNG and JPEG files.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class ImageConversion
    {
        private static readonly byte[] ourSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        /// <summary>Width and height from a PNG or JPEG header; false for other bytes.</summary>
        internal static bool readSize(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b.Length >= 24 && b.AsSpan(0, 8).SequenceEqual(ourSignature))
            {
                width = be32(b, 16);
                height = be32(b, 20);
                return true;
            }
            // JPEG: walk the segments to a start-of-frame marker
            for (int i = 2; b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8 && i + 9 < b.Length; i += 2 + be16(b, i + 2))
            {
                if (b[i] != 0xFF)
                    return false;
                byte m = b[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    height = be16(b, i + 5);
                    width = be16(b, i + 7);
                    return true;
                }
            }
            return false;
        }

        /// <summary>A PNG's pixels, top row first, as RGBA bytes.</summary>
        internal static byte[] decodePng(byte[] b, out int width, out int height)
        {
            width = be32(b, 16);
            height = be32(b, 20);
            int depth = b[24], type = b[25];
            if (depth != 8 || b[28] != 0 || type == 1 || type > 6)
                throw new UnityException("Only 8-bit, non-interlaced PNG files can be read here");
            var idat = new MemoryStream();
            byte[] palette = null, alpha = null;
            for (int i = 8; i + 8 <= b.Length;)
            {
                int len = be32(b, i);
                string chunk = Encoding.ASCII.GetString(b, i + 4, 4);
                if (chunk == "IDAT")
                    idat.Write(b, i + 8, len);
                else if (chunk == "PLTE")
                    palette = b.AsSpan(i + 8, len).ToArray();
                else if (chunk == "tRNS")
                    alpha = b.AsSpan(i + 8, len).ToArray();
                i += 12 + len;
            }
            int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, _ => 4 };
            int stride = width * channels;
            var raw = new byte[(stride + 1) * height];
            idat.Position = 0;
            using (var z = new ZLibStream(idat, CompressionMode.Decompress))
                z.ReadExactly(raw);
            var rows = new byte[stride * height];
            for (int y = 0; y < height; y++)
            {
                int filter = raw[y * (stride + 1)];
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= channels ? rows[y * stride + x - channels] : 0;
                    int up = y > 0 ? rows[(y - 1) * stride + x] : 0;
                    int c = x >= channels && y > 0 ? rows[(y - 1) * stride + x - channels] : 0;
                    int p = a + up - c, pa = Math.Abs(p - a), pb = Math.Abs(p - up), pc = Math.Abs(p - c);
                    int pred = filter switch { 1 => a, 2 => up, 3 => (a + up) / 2, 4 => pa <= pb && pa <= pc ? a : pb <= pc ? up : c, _ => 0 };
                    rows[y * stride + x] = (byte)(raw[y * (stride + 1) + 1 + x] + pred);
                }
            }
            var rgba = new byte[width * height * 4];
            for (int i = 0; i < width * height; i++)
            {
                int s = i * channels;
                switch (type)
                {
                    case 0: rgba[i * 4] = rgba[i * 4 + 1] = rgba[i * 4 + 2] = rows[s]; rgba[i * 4 + 3] = 255; break;
                    case 2: Array.Copy(rows, s, rgba, i * 4, 3); rgba[i * 4 + 3] = 255; break;
                    case 3:
                        Array.Copy(palette, rows[s] * 3, rgba, i * 4, 3);
                        rgba[i * 4 + 3] = alpha != null && rows[s] < alpha.Length ? alpha[rows[s]] : (byte)255;
                        break;
                    case 4: rgba[i * 4] = rgba[i * 4 + 1] = rgba[i * 4 + 2] = rows[s]; rgba[i * 4 + 3] = rows[s + 1]; break;
                    default: Array.Copy(rows, s, rgba, i * 4, 4); break;
                }
            }
            return rgba;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            byte[] rgba = tex.rgbaTopDown();
            int stride = tex.width * 4;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = 0; y < tex.height; y++)
                {
                    z.WriteByte(0);
                    z.Write(rgba, y * stride, stride);
                }
            var png = new MemoryStream();
            png.Write(ourSignature);
            var header = new byte[13];
            put32(header, 0, tex.width);
            put32(header, 4, tex.height);
            header[8] = 8;
            header[9] = 6;
            chunk(png, "IHDR", header);
            chunk(png, "IDAT", raw.ToArray());
            chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        public static byte[] EncodeToJPG(this Texture2D tex, int quality) => JpegWriter.encode(tex.rgbaTopDown(), tex.width, tex.height, quality);

        private static void chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            put32(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            put32(tail, 0, (int)~crc);
            s.Write(tail);
        }

        private static int be32(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
        private static int be16(byte[] b, int i) => (b[i] << 8) | b[i + 1];
        private static void put32(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
    }
}
