// Part of the stand-in for Unity: the baseline JPEG writer behind ImageConversion.EncodeToJPG (4:4:4, the standard tables).
using System;
using System.IO;

namespace UnityEngine
{
    internal static class JpegWriter
    {
        private static readonly byte[] ourZigzag = {
            0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
            35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };
        private static readonly byte[] ourLumaQ = {
            16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
            18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };
        private static readonly byte[] ourChromaQ = {
            17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };
        private static readonly byte[] ourDcBits0 = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
        private static readonly byte[] ourDcBits1 = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
        private static readonly byte[] ourDcValues = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
        private static readonly byte[] ourAcBits0 = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
        private static readonly byte[] ourAcValues0 = Convert.FromHexString(
            "01020300041105122131410613516107227114328191A1082342B1C11552D1F02433627282090A161718191A25262728292A3435363738393A434445464748494A" +
            "535455565758595A636465666768696A737475767778797A838485868788898A92939495969798999AA2A3A4A5A6A7A8A9AAB2B3B4B5B6B7B8B9BAC2C3C4C5C6C7" +
            "C8C9CAD2D3D4D5D6D7D8D9DAE1E2E3E4E5E6E7E8E9EAF1F2F3F4F5F6F7F8F9FA");
        private static readonly byte[] ourAcBits1 = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
        private static readonly byte[] ourAcValues1 = Convert.FromHexString(
            "000102031104052131061241510761711322328108144291A1B1C109233352F0156272D10A162434E125F11718191A262728292A35363738393A434445464748494A" +
            "535455565758595A636465666768696A737475767778797A82838485868788898A92939495969798999AA2A3A4A5A6A7A8A9AAB2B3B4B5B6B7B8B9BAC2C3C4C5C6C7" +
            "C8C9CAD2D3D4D5D6D7D8D9DAE2E3E4E5E6E7E8E9EAF2F3F4F5F6F7F8F9FA");

        private static Stream ourOut;
        private static int ourBits, ourBitCount;

        /// <summary>RGBA bytes, top row first, to a JPEG file's bytes.</summary>
        internal static byte[] encode(byte[] rgba, int width, int height, int quality)
        {
            quality = Math.Clamp(quality, 1, 100);
            int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
            byte[] q0 = scaled(ourLumaQ, scale), q1 = scaled(ourChromaQ, scale);
            var s = new MemoryStream();
            s.Write(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
            s.Write(new byte[] { 0xFF, 0xDB, 0, 132, 0 });
            foreach (byte z in ourZigzag) s.WriteByte(q0[z]);
            s.WriteByte(1);
            foreach (byte z in ourZigzag) s.WriteByte(q1[z]);
            s.Write(new byte[] { 0xFF, 0xC0, 0, 17, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 });
            s.Write(new byte[] { 0xFF, 0xC4, 0x01, 0xA2 });
            table(s, 0x00, ourDcBits0, ourDcValues);
            table(s, 0x10, ourAcBits0, ourAcValues0);
            table(s, 0x01, ourDcBits1, ourDcValues);
            table(s, 0x11, ourAcBits1, ourAcValues1);
            s.Write(new byte[] { 0xFF, 0xDA, 0, 12, 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 });
            (int[] code, int[] size) dc0 = codes(ourDcBits0, ourDcValues), ac0 = codes(ourAcBits0, ourAcValues0);
            (int[] code, int[] size) dc1 = codes(ourDcBits1, ourDcValues), ac1 = codes(ourAcBits1, ourAcValues1);
            ourOut = s;
            ourBits = ourBitCount = 0;
            var block = new float[3][] { new float[64], new float[64], new float[64] };
            int[] prevDc = new int[3];
            for (int by = 0; by < height; by += 8)
                for (int bx = 0; bx < width; bx += 8)
                {
                    for (int i = 0; i < 64; i++)
                    {
                        int x = Math.Min(bx + i % 8, width - 1), y = Math.Min(by + i / 8, height - 1), p = (y * width + x) * 4;
                        float r = rgba[p], g = rgba[p + 1], b = rgba[p + 2];
                        block[0][i] = 0.299f * r + 0.587f * g + 0.114f * b - 128f;
                        block[1][i] = -0.168736f * r - 0.331264f * g + 0.5f * b;
                        block[2][i] = 0.5f * r - 0.418688f * g - 0.081312f * b;
                    }
                    for (int c = 0; c < 3; c++)
                        prevDc[c] = encodeBlock(block[c], c == 0 ? q0 : q1, prevDc[c], c == 0 ? dc0 : dc1, c == 0 ? ac0 : ac1);
                }
            if (ourBitCount > 0)
                put(0x7F, 7);
            s.Write(new byte[] { 0xFF, 0xD9 });
            ourOut = null;
            return s.ToArray();
        }

        private static byte[] scaled(byte[] table, int scale)
        {
            var r = new byte[64];
            for (int i = 0; i < 64; i++)
                r[i] = (byte)Math.Clamp((table[i] * scale + 50) / 100, 1, 255);
            return r;
        }

        private static void table(Stream s, byte id, byte[] bits, byte[] values)
        {
            s.WriteByte(id);
            s.Write(bits);
            s.Write(values);
        }

        private static (int[], int[]) codes(byte[] bits, byte[] values)
        {
            var code = new int[256];
            var size = new int[256];
            int k = 0, c = 0;
            for (int len = 1; len <= 16; len++, c <<= 1)
                for (int n = 0; n < bits[len - 1]; n++, k++, c++)
                {
                    code[values[k]] = c;
                    size[values[k]] = len;
                }
            return (code, size);
        }

        private static int encodeBlock(float[] data, byte[] q, int prevDc, (int[] code, int[] size) dc, (int[] code, int[] size) ac)
        {
            var coef = new int[64];
            for (int v = 0; v < 8; v++)
                for (int u = 0; u < 8; u++)
                {
                    double sum = 0;
                    for (int y = 0; y < 8; y++)
                        for (int x = 0; x < 8; x++)
                            sum += data[y * 8 + x] * Math.Cos((2 * x + 1) * u * Math.PI / 16) * Math.Cos((2 * y + 1) * v * Math.PI / 16);
                    double cu = u == 0 ? Math.Sqrt(0.5) : 1, cv = v == 0 ? Math.Sqrt(0.5) : 1;
                    coef[v * 8 + u] = (int)Math.Round(0.25 * cu * cv * sum / q[v * 8 + u]);
                }
            int diff = coef[0] - prevDc;
            int cat = category(diff);
            put(dc.code[cat], dc.size[cat]);
            put(valueBits(diff, cat), cat);
            int run = 0;
            for (int k = 1; k < 64; k++)
            {
                int value = coef[ourZigzag[k]];
                if (value == 0)
                {
                    run++;
                    continue;
                }
                for (; run > 15; run -= 16)
                    put(ac.code[0xF0], ac.size[0xF0]);
                cat = category(value);
                put(ac.code[(run << 4) | cat], ac.size[(run << 4) | cat]);
                put(valueBits(value, cat), cat);
                run = 0;
            }
            if (run > 0)
                put(ac.code[0], ac.size[0]);
            return coef[0];
        }

        private static int category(int v)
        {
            int n = 0;
            for (v = Math.Abs(v); v > 0; v >>= 1)
                n++;
            return n;
        }

        private static int valueBits(int v, int cat) => v >= 0 ? v : v + (1 << cat) - 1;

        private static void put(int code, int size)
        {
            for (int i = size - 1; i >= 0; i--)
            {
                ourBits = (ourBits << 1) | ((code >> i) & 1);
                if (++ourBitCount == 8)
                {
                    ourOut.WriteByte((byte)ourBits);
                    if (ourBits == 0xFF)
                        ourOut.WriteByte(0);
                    ourBits = ourBitCount = 0;
                }
            }
        }
    }
}
