using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using PhotoFrame.Resources;

namespace PhotoFrame
{
    public partial class Login : ChildWindow
    {
        public Login()
        {
            InitializeComponent();
            Strings strings = (Application.Current as App)._ResourcesStrins;
            this.Title = strings.strLoginTitle;
            label1.Text = strings.strUserName;
            label2.Text = strings.strPassword;
            OKButton.Content = strings.strOK;
            CancelButton.Content = strings.strCancel;
        }

        #region //This section is for those user-defined properties

        /// <summary>
        /// Raised with strValue set: MainPage shows it, and asks for the login again when
        /// _bIsNeedResetLogin is set.
        /// </summary>
        public event EventHandler<EventArgs> MessageBoxChange;
        public Boolean _bIsNeedResetLogin = false;
        public String strValue = "";

        #endregion

        #region //this is the event handling functions
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Strings strings = (Application.Current as App)._ResourcesStrins;
            if (textBox1.Text.Length == 0)
            {
                ShowMessage(strings.strEnterUserName, false);
                return;
            }

            if (passwordBox1.Password.Length == 0)
            {
                ShowMessage(strings.strEnterPassword, false);
                return;
            }

            // The same check as MainPage.Connect.
            string strData = string.Format(@"?username={0}&password={1}", Uri.EscapeDataString(textBox1.Text), Uri.EscapeDataString(passwordBox1.Password));
            WebClient webClient = new WebClient();
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
            webClient.OpenReadAsync(new Uri("http://www.frame-gallery.example/social-galleries/index.php/login2/" + strData, UriKind.Absolute));
        }

        private void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            Strings strings = (Application.Current as App)._ResourcesStrins;
            if (e.Error == null && new StreamReader(e.Result).ReadToEnd() == "success")
            {
                // Kept in the form that MainPage.Loading reads.
                using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                using (StreamWriter strWriter = new StreamWriter(new IsolatedStorageFileStream("Data.txt", FileMode.Create, iso)))
                {
                    strWriter.Write("Username=" + textBox1.Text + ";Password=" + passwordBox1.Password + ";");
                }
                ShowMessage(strings.strLoginSuccess, false);
                this.DialogResult = true;
            }
            else
            {
                ShowMessage(strings.strLoginFail, true);
                this.DialogResult = false;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void ShowMessage(string strMessage, bool bIsNeedResetLogin)
        {
            strValue = strMessage;
            _bIsNeedResetLogin = bIsNeedResetLogin;
            MessageBoxChange?.Invoke(this, EventArgs.Empty);
        }
        #endregion
    }
}
