// Stand-in for Silverlight's System.Windows.Media and .Media.Imaging: brushes, transforms and bitmaps.
// Pixels are premultiplied ARGB, as in Silverlight; decoding hands on to StbImageSharp.
using System.IO;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Shapes;
using StbImageSharp;

namespace System.Windows.Media
{
    public abstract class ImageSource { }
    public enum Stretch { Uniform, Fill }
    public abstract class Brush { }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public struct Color
    {
        internal int _iArgb;
    }

    public static class Colors
    {
        public static Color Black => new Color { _iArgb = unchecked((int)0xFF000000) };
        public static Color White => new Color { _iArgb = -1 };
    }

    public abstract class Transform { }

    public class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        internal int[] _pixels = new int[0];
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }

        /// <summary>Decodes a PNG or JPEG.</summary>
        public void SetSource(Stream streamSource)
        {
            ImageResult image = ImageResult.FromStream(streamSource, ColorComponents.RedGreenBlueAlpha);
            PixelWidth = image.Width;
            PixelHeight = image.Height;
            _pixels = new int[PixelWidth * PixelHeight];
            for (int i = 0; i < _pixels.Length; i++)
            {
                int a = image.Data[i * 4 + 3];
                _pixels[i] = a << 24 | image.Data[i * 4] * a / 255 << 16 | image.Data[i * 4 + 1] * a / 255 << 8 | image.Data[i * 4 + 2] * a / 255;
            }
        }

        /// <summary>The pixels as plain (not premultiplied) RGBA bytes, for the encoders.</summary>
        internal byte[] ToRgba()
        {
            byte[] data = new byte[_pixels.Length * 4];
            for (int i = 0; i < _pixels.Length; i++)
            {
                int iColor = _pixels[i], iAlpha = (iColor >> 24) & 0xff;
                for (int iChannel = 0; iChannel < 3; iChannel++)
                    data[i * 4 + iChannel] = (byte)(iAlpha == 0 ? 0 : Math.Min(255, ((iColor >> (16 - iChannel * 8)) & 0xff) * 255 / iAlpha));
                data[i * 4 + 3] = (byte)iAlpha;
            }
            return data;
        }
    }

    public class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        /// <summary>A content file of the application.</summary>
        public BitmapImage(Uri uriSource)
        {
            StreamResourceInfo resource = Application.GetResourceStream(uriSource);
            if (resource != null)
                using (resource.Stream)
                    SetSource(resource.Stream);
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            _pixels = new int[pixelWidth * pixelHeight];
        }

        public WriteableBitmap(BitmapSource source) : this(source.PixelWidth, source.PixelHeight)
        {
            Array.Copy(source._pixels, _pixels, _pixels.Length);
        }

        /// <summary>The element rendered into a bitmap of its own size.</summary>
        public WriteableBitmap(UIElement element, Transform transform)
            : this((int)Math.Round(SizeOf(element, true)), (int)Math.Round(SizeOf(element, false)))
        {
            Render(element, transform);
        }

        public int[] Pixels => _pixels;

        public void Invalidate()
        {
        }

        private static double SizeOf(UIElement element, bool bIsWidth)
        {
            FrameworkElement frameworkElement = (FrameworkElement)element;
            double dSize = bIsWidth ? frameworkElement.Width : frameworkElement.Height;
            BitmapSource source = (element as Image)?.Source as BitmapSource;
            if (double.IsNaN(dSize))
                dSize = source == null ? 0 : bIsWidth ? source.PixelWidth : source.PixelHeight;
            return dSize;
        }

        /// <summary>
        /// Draws an Image (its Source stretched to its Width x Height) or a Rectangle (its Fill) over this
        /// bitmap at the transform's offset.
        /// </summary>
        public void Render(UIElement element, Transform transform)
        {
            TranslateTransform translate = transform as TranslateTransform;
            double dX = translate?.X ?? 0, dY = translate?.Y ?? 0;
            double dWidth = SizeOf(element, true), dHeight = SizeOf(element, false);
            BitmapSource source = (element as Image)?.Source as BitmapSource;
            SolidColorBrush fill = (element as Rectangle)?.Fill as SolidColorBrush;
            if ((source == null || source.PixelWidth == 0) && fill == null)
                return;

            int iRight = Math.Min(PixelWidth, (int)Math.Round(dX + dWidth));
            int iBottom = Math.Min(PixelHeight, (int)Math.Round(dY + dHeight));
            for (int y = Math.Max(0, (int)Math.Round(dY)); y < iBottom; y++)
                for (int x = Math.Max(0, (int)Math.Round(dX)); x < iRight; x++)
                {
                    int iColor = fill?.Color._iArgb ?? source._pixels[
                        Math.Min(source.PixelHeight - 1, Math.Max(0, (int)((y - dY) / dHeight * source.PixelHeight))) * source.PixelWidth +
                        Math.Min(source.PixelWidth - 1, Math.Max(0, (int)((x - dX) / dWidth * source.PixelWidth)))];
                    _pixels[y * PixelWidth + x] = Over(iColor, _pixels[y * PixelWidth + x]);
                }
        }

        private static int Over(int iSource, int iTarget)
        {
            int iAlpha = (iSource >> 24) & 0xff;
            if (iAlpha == 255)
                return iSource;
            int iResult = 0;
            for (int iShift = 0; iShift < 32; iShift += 8)
                iResult |= (((iSource >> iShift) & 0xff) + ((iTarget >> iShift) & 0xff) * (255 - iAlpha) / 255) << iShift;
            return iResult;
        }
    }
}
