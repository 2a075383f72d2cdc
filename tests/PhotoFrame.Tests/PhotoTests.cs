using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using Xunit;

namespace PhotoFrame.Tests
{
    public class PhotoTests
    {
        internal static readonly byte[] Blue = { 30, 90, 200, 255 };
        /// <summary>
        /// The frame's colour comes from the top-left pixel of its image, so the asserts assume
        /// that pixel matches the whole drawn border.
        /// </summary>
        internal static readonly byte[] FrameColour = Host.Pixel(Host.Read(Path.Combine(AppContext.BaseDirectory, "Frame/paper01.png")), 0, 0);

        /// <summary>A 1000x500 photo opened and, with bIsFramed, the first frame chosen.</summary>
        internal static string[] Opened(Host host, bool bIsFramed)
        {
            // Take(3) passes only the RGB part; the snapped pixels must also carry Blue's alpha of
            // 255.
            string[] commands = { "wait 2", "click BtnOpen", host.Photo("photo.png", 1000, 500, Blue.Take(3).ToArray()) };
            return bIsFramed ? commands.Append("select FrameListBox 0").ToArray() : commands;
        }

        [Fact]
        public void Open_FitsThePhotoInto800x600()
        {
            using (Host host = new Host())
            {
                host.Run("VISCOM0", Opened(host, false).Concat(new[] { "snap image1 " + host.File("a.png"),
                    "click BtnOpen", host.Photo("tall.png", 1000, 900, Blue.Take(3).ToArray()), "snap image1 " + host.File("tall.png") }).ToArray());

                // 1000x500 fits 800x600 at scale 0.8, giving 800x400 centred in rows 100 to 499,
                // so rows 99 and 500 stay transparent.
                ImageResult image = Host.Read(host.File("a.png"));
                Assert.Equal((800, 600), (image.Width, image.Height));
                Assert.Equal(Blue, Host.Pixel(image, 0, 100));
                Assert.Equal(Blue, Host.Pixel(image, 799, 499));
                Assert.Equal(0, Host.Pixel(image, 400, 99)[3]);
                Assert.Equal(0, Host.Pixel(image, 400, 500)[3]);

                // 1000x900 fits at scale 0.667, giving about 667x600 centred in columns 67 to 733,
                // so columns 60 and 740 stay transparent.
                image = Host.Read(host.File("tall.png"));
                Assert.Equal(Blue, Host.Pixel(image, 400, 0));
                Assert.Equal(Blue, Host.Pixel(image, 400, 599));
                Assert.Equal(0, Host.Pixel(image, 60, 300)[3]);
                Assert.Equal(0, Host.Pixel(image, 740, 300)[3]);
            }
        }

        [Fact]
        public void Open_TakesAJpeg_FrameBeforePhotoAndCancelChangeNothing()
        {
            using (Host host = new Host())
            {
                string strPhoto = host.Photo("photo.jpg", 400, 300, new byte[] { 40, 160, 60 });
                // A frame picked with no photo open leaves no mark, and the empty answer cancels
                // the second Open, so the 400x300 photo stays unscaled in columns 200 to 599 and
                // rows 150 to 449.
                host.Run("VISCOM0", "wait 2", "select FrameListBox 0", "click BtnOpen", strPhoto, "click BtnOpen", "", "snap image1 " + host.File("a.png"));

                ImageResult image = Host.Read(host.File("a.png"));
                // JPEG is lossy, so a green of 160 is checked within 150 to 170.
                Assert.InRange(Host.Pixel(image, 200, 150)[1], 150, 170);
                Assert.InRange(Host.Pixel(image, 599, 449)[1], 150, 170);
                Assert.Equal(0, Host.Pixel(image, 199, 150)[3]);
            }
        }

        [Fact]
        public void Frame_IsDrawnAroundThePhoto()
        {
            using (Host host = new Host())
            {
                host.Run("VISCOM0", Opened(host, true).Append("snap image1 " + host.File("a.png")).ToArray());

                ImageResult image = Host.Read(host.File("a.png"));
                // The frame covers the outer rows and columns of the 800x400 photo, while the
                // photo's centre stays blue.
                Assert.Equal(FrameColour, Host.Pixel(image, 400, 100));
                Assert.Equal(FrameColour, Host.Pixel(image, 400, 499));
                Assert.Equal(FrameColour, Host.Pixel(image, 0, 300));
                Assert.Equal(FrameColour, Host.Pixel(image, 799, 300));
                Assert.Equal(Blue, Host.Pixel(image, 400, 300));
            }
        }

        [Fact]
        public void FrameSize_LargeIsWiderThanNormalAndNormalThanSmall()
        {
            using (Host host = new Host())
            {
                host.Run("VISCOM0", Opened(host, true).Concat(new[] {
                    "snap image1 " + host.File("normal.png"),
                    "select cboframeHeight 2", "snap image1 " + host.File("large.png"),
                    "select cboframeHeight 0", "snap image1 " + host.File("small.png") }).ToArray());

                // Each border is the run of frame-coloured rows from row 100 down column 400; the
                // range stops at 200 rows, so the bound of 199 shows the large border did not fill
                // it.
                int[] borders = new[] { "small", "normal", "large" }.Select(strName =>
                    Enumerable.Range(100, 200).TakeWhile(y => Host.Pixel(Host.Read(host.File(strName + ".png")), 400, y).SequenceEqual(FrameColour)).Count()).ToArray();
                Assert.InRange(borders[0], 1, borders[1] - 1);
                Assert.InRange(borders[2], borders[1] + 1, 199);
            }
        }
    }
}
