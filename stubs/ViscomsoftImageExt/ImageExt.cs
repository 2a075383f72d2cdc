// Replacement for the maker's imaging library: the members that MainPage calls, and no more.
using System;
using System.IO;
using System.Windows.Media.Imaging;
using StbImageWriteSharp;
using ViscomsoftImageExt.Utils;

namespace ViscomsoftImageExt
{
    /// <summary>An image as RGBA bytes, top row first.</summary>
    public class ExtendedImage
    {
        internal int _iWidth;
        internal int _iHeight;
        internal byte[] _Pixels;
    }
}

namespace ViscomsoftImageExt.Utils
{
    public static class ImageExtensions
    {
        public static ExtendedImage ToImage(this WriteableBitmap bitmap)
        {
            return new ExtendedImage { _iWidth = bitmap.PixelWidth, _iHeight = bitmap.PixelHeight, _Pixels = bitmap.ToRgba() };
        }
    }
}

namespace ViscomsoftImageExt.IO.Jpeg
{
    public class JpegEncoder
    {
        /// <summary>1 to 100; higher keeps more detail in more bytes.</summary>
        public int Quality { get; set; } = 90;

        public void Encode(ExtendedImage image, Stream stream)
        {
            new ImageWriter().WriteJpg(image._Pixels, image._iWidth, image._iHeight, ColorComponents.RedGreenBlueAlpha, stream, Math.Max(1, Math.Min(100, Quality)));
        }

        /// <summary>The bitmap as a base64 JPEG.</summary>
        public string EncodeToString(WriteableBitmap bitmap)
        {
            MemoryStream stream = new MemoryStream();
            Encode(bitmap.ToImage(), stream);
            return Convert.ToBase64String(stream.ToArray());
        }
    }
}
