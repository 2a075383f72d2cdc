using System.IO;
using System.Linq;
using StbImageSharp;
using Xunit;

namespace PhotoFrame.Tests
{
    public class SaveTests
    {
        /// <summary>A framed photo open, then the first Save's login as account demo.</summary>
        private static string[] LoggedIn(Host host, params string[] commands)
        {
            // The first Save shows a tip whose click leads to the login; only the second Save,
            // once logged in, reaches the save options that callers drive.
            return PhotoTests.Opened(host, true).Concat(new[] {
                "click BtnSave", "wait 2", "click MessageBoxEx", "type textBox1 demo", "type passwordBox1 secret", "click OK", "wait 2",
                "click BtnSave", "wait 2" }).Concat(commands).ToArray();
        }

        [Fact]
        public void SaveLoggedOut_ShowsTheTipThenSignupOnceAndTheLogin()
        {
            using (Host host = new Host())
            {
                // Shows splits the output at each show, so shows[1] is the first show, with the
                // tip over the login, and shows[0] what came before.
                string strOutput = host.Run("VISCOM0", PhotoTests.Opened(host, true).Concat(new[] {
                    "click BtnSave", "wait 2", "show", "click MessageBoxEx", "show", "click Cancel", "click BtnSave", "wait 2", "show" }).ToArray());

                string[] shows = Host.Shows(strOutput);
                Assert.Contains("TextBox MessageBoxEx Text=\"If you don't have one yet, create it now on \"", shows[1]);
                Assert.DoesNotContain("Login Title", shows[0]);
                Assert.Contains("Login Title=\"Login\"", shows[1]);
                Assert.DoesNotContain("StackMessageBox", shows[2]);
                Assert.Contains("Login Title=\"Login\"", shows[2]);
                // Splitting on the signup navigation gives two parts only when it happened exactly
                // once, though Save is clicked twice.
                Assert.Equal(2, strOutput.Split("navigate http://www.frame-gallery.example/social-galleries/index.php/signup _blank").Length);
            }
        }

        [Fact]
        public void LoginDialog_ChecksTheFieldsAndTheAccount_StoresAGoodLogin()
        {
            using (Host host = new Host())
            {
                string[] shows = Host.Shows(host.Run("VISCOM0", "wait 2", "click BtnSave", "wait 2", "click MessageBoxEx",
                    "click OK", "show", "type textBox1 demo", "click OK", "show",
                    "type passwordBox1 wrong", "click OK", "wait 2", "show", "click MessageBoxEx", "show",
                    "type textBox1 demo", "type passwordBox1 secret", "click OK", "wait 2", "show"));

                Assert.Contains("Login Title", shows[1]);
                Assert.Contains("MessageBoxEx Text=\" User Name can't be empty!\"", shows[1]);
                Assert.Contains("MessageBoxEx Text=\" Password can't be empty!\"", shows[2]);
                Assert.DoesNotContain("Login Title", shows[2]);
                Assert.Contains("MessageBoxEx Text=\" Login fail\"", shows[3]);
                Assert.Contains("Login Title", shows[3]);
                Assert.DoesNotContain("Login Title", shows[4]);
                Assert.Contains("MessageBoxEx Text=\" Login success!\"", shows[5]);
                // Single requires exactly one Data.txt anywhere under the folder, holding the good
                // login as key=value pairs.
                Assert.Equal("Username=demo;Password=secret;", File.ReadAllText(Directory.GetFiles(host.Folder, "Data.txt", SearchOption.AllDirectories).Single()));
            }
        }

        [Fact]
        public void SaveOptions_WriteTheFramedPhotoAtFullSizeAndTheChosenQuality_EvenAfterAFileThatIsNoPhoto()
        {
            using (Host host = new Host())
            {
                File.WriteAllText(host.File("no.png"), "no photo");
                // Publish is on by default in each Save's options, so checkBox2 is clicked each
                // time to keep the photo local; no.png is no image, so the earlier photo stays
                // open for the second save.
                string strOutput = host.Run("VISCOM0", LoggedIn(host, "show", "slide slider1 40", "click checkBox2", "click OK", host.File("40.jpg"),
                    "click BtnOpen", host.File("no.png"), "click BtnSave", "wait 2", "click checkBox2", "click OK", host.File("100.jpg")));

                Assert.Contains("FunctionSetWindow Title=\"Save Options\"", strOutput);
                ImageResult image = Host.Read(host.File("40.jpg"));
                // The file has the photo's own 1000x500 size, not the 800x400 on screen, and the
                // frame is scaled with it, still showing its colour at row 2.
                Assert.Equal((1000, 500), (image.Width, image.Height));
                Assert.InRange(Host.Pixel(image, 500, 2)[0], PhotoTests.FrameColour[0] - 10, PhotoTests.FrameColour[0] + 10);
                Assert.InRange(Host.Pixel(image, 500, 250)[2], PhotoTests.Blue[2] - 10, PhotoTests.Blue[2] + 10);
                Assert.Equal((1000, 500), (Host.Read(host.File("100.jpg")).Width, Host.Read(host.File("100.jpg")).Height));
                // Quality 40 must give a smaller file than the second save, whose slider is left
                // as it comes.
                Assert.True(new FileInfo(host.File("40.jpg")).Length < new FileInfo(host.File("100.jpg")).Length);
            }
        }

        [Fact]
        public void SaveOptions_CustomSizeKeepsTheRatioBothWaysFallsBackAndIsCapped()
        {
            using (Host host = new Host())
            {
                string[] shows = Host.Shows(host.Run("VISCOM0", LoggedIn(host,
                    "click checkBox1", "click checkBox3", "show",
                    "type textBox2 800", "show", "type textBox3 300", "show",
                    "type textBox2 abc", "show", "type textBox3 xyz", "show",
                    "type textBox2 6000", "click checkBox2", "click OK", host.File("big.jpg"))));

                // After checkBox1 and checkBox3 the boxes read 640x320, the photo's 2:1 ratio;
                // each edit recomputes the other box, 800 giving 400 and 300 giving 600, and a
                // non-number makes the other box fall back, to 320 and to 960.
                Assert.Contains("textBox2 Text=\"640\"", shows[0]);
                Assert.Contains("textBox3 Text=\"320\"", shows[0]);
                Assert.Contains("textBox3 Text=\"400\"", shows[1]);
                Assert.Contains("textBox2 Text=\"600\"", shows[2]);
                Assert.Contains("textBox3 Text=\"320\"", shows[3]);
                Assert.Contains("textBox2 Text=\"960\"", shows[4]);
                ImageResult image = Host.Read(host.File("big.jpg"));
                // A typed width of 6000 is capped; the file comes out 2592x1944.
                Assert.Equal((2592, 1944), (image.Width, image.Height));
            }
        }

        [Fact]
        public void Upload_SendsTheJpegOnlyWhenPublishIsChecked()
        {
            using (Host host = new Host())
            {
                // With publish left on, the first Save uploads though the empty answer cancels the
                // local file; the second, with publish off, writes only b.jpg, so the gallery
                // holds exactly one upload.
                string strOutput = host.Run("VISCOM0", LoggedIn(host, "click OK", "", "wait 2", "show", "click OK",
                    "click BtnSave", "wait 2", "click checkBox2", "click OK", host.File("b.jpg"), "wait 2"));

                Assert.Contains("UploadImageWindow Title=\" Upload Options\"", strOutput);
                Assert.Contains("Text=\" Your user gallery URL: http://www.frame-gallery.example/social-galleries/index.php/gallery/demo\"", strOutput);
                ImageResult image = Host.Read(Directory.GetFiles(host.Gallery).Single());
                Assert.Equal((1000, 500), (image.Width, image.Height));
                Assert.Equal(new[] { host.File("b.jpg") }, Directory.GetFiles(host.Folder, "*.jpg"));
            }
        }
    }
}
