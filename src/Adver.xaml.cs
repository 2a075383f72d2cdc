using System;
using System.Windows;
using System.Windows.Controls;

namespace PhotoFrame
{
    public partial class Adver : ChildWindow
    {
        public Adver()
        {
            InitializeComponent();
        }

        #region //This section is for those user-defined properties

        /// <summary>
        /// Set for the VISCOM3 title: the close button then leaves the window open.
        /// </summary>
        public Boolean _bForeverNotClose = false;

        #endregion

        #region //this is the event handling functions
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            if (_bForeverNotClose)
                return;

            this.DialogResult = true;
        }
        #endregion
    }
}
