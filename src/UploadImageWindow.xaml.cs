using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace PhotoFrame
{
    public partial class UploadImageWindow : ChildWindow
    {
        /// <summary>
        /// Sends the JPEG, named by iNumber, with the login to the gallery, and shows the user's
        /// gallery address that comes back.
        /// </summary>
        public UploadImageWindow(int iNumber, Stream imageStream, string strUserName, string strPassword)
        {
            InitializeComponent();
            this.Title = (Application.Current as App)._ResourcesStrins.strUploadTitle;

            byte[] imageData = new byte[imageStream.Length];
            imageStream.Read(imageData, 0, imageData.Length);

            string strData = string.Format(@"?username={0}&password={1}&number={2}", Uri.EscapeDataString(strUserName ?? ""), Uri.EscapeDataString(strPassword ?? ""), iNumber);
            WebClient webClient = new WebClient();
            webClient.UploadStringCompleted += new UploadStringCompletedEventHandler(webClient_UploadStringCompleted);
            webClient.UploadStringAsync(new Uri("http://www.frame-gallery.example/social-galleries/index.php/upload/" + strData, UriKind.Absolute), Convert.ToBase64String(imageData));
        }

        #region //this is the event handling functions
        private void webClient_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error == null)
                textBox1.Text = (Application.Current as App)._ResourcesStrins.strYourUserGalleryURL + " " + e.Result;
            else
                textBox1.Text = e.Error.Message;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        #endregion
    }
}
