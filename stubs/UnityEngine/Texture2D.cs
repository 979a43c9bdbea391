// Stands in for Unity's UnityEngine.Texture2D: an image's size and pixels (bottom row first, as Unity has them);
// an image file's pixels are decoded when first asked for.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        private Color[] myPixels;
        private byte[] myFile;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>An image file's texture (its size read from the header), or null if the bytes are no image.</summary>
        internal static Texture2D fromFile(byte[] bytes, string name) =>
            ImageConversion.readSize(bytes, out int w, out int h) ? new Texture2D(w, h) { myFile = bytes, name = name } : null;

        private Color[] pixels
        {
            get
            {
                if (myPixels != null)
                    return myPixels;
                myPixels = new Color[width * height];
                if (myFile != null)
                {
                    byte[] rgba = ImageConversion.decode(myFile);
                    for (int y = 0; y < height; y++)
                        for (int x = 0; x < width; x++)
                        {
                            int i = ((height - 1 - y) * width + x) * 4;
                            myPixels[y * width + x] = new Color32(rgba[i], rgba[i + 1], rgba[i + 2], rgba[i + 3]);
                        }
                    myFile = null;
                }
                return myPixels;
            }
        }

        /// <summary>Coordinates wrap around (the default repeat mode).</summary>
        public Color GetPixel(int x, int y) => pixels[wrap(y, height) * width + wrap(x, width)];
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixel(int x, int y, Color color) => pixels[wrap(y, height) * width + wrap(x, width)] = color;

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, pixels, (y + j) * width + x, blockWidth);
        }

        /// <summary>Nothing to upload here.</summary>
        public void Apply() { }

        private static int wrap(int v, int size) => ((v % size) + size) % size;

        /// <summary>
        /// Packs the textures into this one, in rows by falling height, at the smallest power-of-two square that holds them
        /// (up to maximumAtlasSize, all scaled down by halves when they don't fit at that size, as Unity scales them);
        /// gives each one's rectangle in UV space (0..1). Null if they don't fit even at one pixel each.
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            var order = new List<int>();
            for (int i = 0; i < textures.Length; i++)
                order.Add(i);
            order.Sort((a, b) => textures[b].height.CompareTo(textures[a].height));
            var places = new Vector2[textures.Length];
            var sizes = new Vector2[textures.Length];
            int size = 1, scale = 1;
            while (!fits(textures, order, padding, size, scale, places, sizes))
            {
                if (size < maximumAtlasSize)
                    size *= 2;
                else if (order.Exists(i => textures[i].width > scale || textures[i].height > scale))
                    scale *= 2;
                else
                {
                    Debug.LogError("PackTextures: the textures don't fit into " + maximumAtlasSize + "x" + maximumAtlasSize);
                    return null;
                }
            }
            width = height = size;
            myPixels = new Color[size * size];
            myFile = null;
            var rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                for (int y = 0; y < sizes[i].y; y++)
                    for (int x = 0; x < sizes[i].x; x++)
                        SetPixel((int)places[i].x + x, (int)places[i].y + y, textures[i].GetPixel(x * scale, y * scale));
                rects[i] = new Rect(places[i].x / size, places[i].y / size, sizes[i].x / size, sizes[i].y / size);
            }
            return rects;
        }

        /// <summary>Places the textures, each shrunk by the scale (its sides divided, at least one pixel).</summary>
        private static bool fits(Texture2D[] textures, List<int> order, int padding, int size, int scale, Vector2[] places, Vector2[] sizes)
        {
            int x = 0, y = 0, rowHeight = 0;
            foreach (int i in order)
            {
                int w = Math.Max(1, textures[i].width / scale), h = Math.Max(1, textures[i].height / scale);
                if (x + w > size)
                {
                    x = 0;
                    y += rowHeight + padding;
                    rowHeight = 0;
                }
                if (x + w > size || y + h > size)
                    return false;
                places[i] = new Vector2(x, y);
                sizes[i] = new Vector2(w, h);
                x += w + padding;
                rowHeight = Math.Max(rowHeight, h);
            }
            return true;
        }

        internal byte[] rgbaTopDown()
        {
            var rgba = new byte[width * height * 4];
            Color[] p = pixels;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = p[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    rgba[i] = c.r;
                    rgba[i + 1] = c.g;
                    rgba[i + 2] = c.b;
                    rgba[i + 3] = c.a;
                }
            return rgba;
        }
    }
}
