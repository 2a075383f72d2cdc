using System.Linq;
using Xunit;

namespace PhotoFrame.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_ShowsTheFrameSizesTheFramesAndTheTitlesPanes()
        {
            using (Host host = new Host())
            {
                // Each command naming an unknown element prints "no element nosuch" once, so the
                // split below yields three parts.
                string strOutput = host.Run("VISCOM1", "wait 2", "show", "type nosuch x", "select nosuch 1");

                // Normal is preselected, and none of the 26 frames is.
                Assert.Contains("ComboBox cboframeHeight Items=[Small, Normal, Large] SelectedIndex=1", strOutput);
                Assert.Contains("ListBox FrameListBox Items=[" + string.Join(", ", Enumerable.Repeat("Image", 26)) + "] SelectedIndex=-1", strOutput);
                Assert.Contains("Button BtnOpen Content=\"Open\"", strOutput);
                Assert.Contains("Button BtnSave Content=\"Save\"", strOutput);
                Assert.DoesNotContain("StackMessageBox", strOutput);
                Assert.Contains("WebBrowser webBrowser1", strOutput);
                Assert.Contains("WebBrowser webBrowser2", strOutput);
                Assert.Equal(2, strOutput.Split("no element nosuch").Length - 1);
            }
        }

        [Fact]
        public void Title_DecidesUseAdPanesAndAdWindow()
        {
            using (Host host = new Host())
            {
                foreach (string strTitle in new[] { "VISCOM", "VISCOM0" })
                {
                    // Both VISCOM and VISCOM0 run without ads or panes and still allow Open.
                    string strUsable = host.Run(strTitle, "wait 2", "show", "click BtnOpen", "");
                    Assert.DoesNotContain("WebBrowser", strUsable);
                    Assert.DoesNotContain("Adver", strUsable);
                    Assert.Contains("OpenFileDialog", strUsable);
                }

                string[] shows = Host.Shows(host.Run("VISCOM2", "wait 2", "show", "click Close", "show"));
                // The Adver window is logged before the first show; the panes appear only after
                // Close, in shows[2], and with VISCOM3 they never do.
                Assert.Contains("Adver Title=", shows[0]);
                Assert.DoesNotContain("WebBrowser", shows[1]);
                Assert.DoesNotContain("Adver", shows[1]);
                Assert.Contains("WebBrowser webBrowser1", shows[2]);
                Assert.Contains("WebBrowser webBrowser2", shows[2]);

                shows = Host.Shows(host.Run("VISCOM3", "wait 2", "click Close", "show"));
                Assert.Contains("Adver Title=", shows[0]);
                Assert.DoesNotContain("WebBrowser", shows[1]);

                // Any other title, and no title at all, leave Open without effect.
                Assert.DoesNotContain("OpenFileDialog", host.Run("ANOTHER", "wait 2", "click BtnOpen"));
                Assert.DoesNotContain("OpenFileDialog", host.Run(null, "wait 2", "click BtnOpen"));
            }
        }
    }
}
