// Stands in for Unity's UnityEngine.ImageConversion: image files to and from pixels, through the StbImageSharp and
// StbImageWriteSharp packages.
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public static class ImageConversion
    {
        /// <summary>Width and height from an image file's header; false for bytes that are no image.</summary>
        internal static bool readSize(byte[] bytes, out int width, out int height)
        {
            ImageInfo? info = ImageInfo.FromStream(new MemoryStream(bytes));
            width = info?.Width ?? 0;
            height = info?.Height ?? 0;
            return info != null;
        }

        /// <summary>An image file's pixels, top row first, as RGBA bytes.</summary>
        internal static byte[] decode(byte[] bytes) =>
            ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha).Data;

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var stream = new MemoryStream();
            new ImageWriter().WritePng(tex.rgbaTopDown(), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        public static byte[] EncodeToJPG(this Texture2D tex, int quality)
        {
            var stream = new MemoryStream();
            new ImageWriter().WriteJpg(tex.rgbaTopDown(), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
            return stream.ToArray();
        }
    }
}
