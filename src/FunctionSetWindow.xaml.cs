using System;
using System.Windows;
using System.Windows.Controls;


namespace PhotoFrame
{
    public partial class FunctionSetWindow : ChildWindow
    {
        public FunctionSetWindow(double AspectRatio)
        {
            InitializeComponent();
            // Setting the value fires slider1_ValueChanged, which syncs textBox1 and
            // _iJPEGQuality.
            slider1.Value = 100;
            _dAspectRatio = AspectRatio;
            this.Title = (Application.Current as App)._ResourcesStrins.strSaveTitle;
        }

        #region //This section is for those user-defined properties

        public Int32 _iJPEGQuality = 100;
        public Int32 iWidth = 640;
        public Int32 iHeight = 357; 
        public Boolean _bIsCustomSize = false;
        public Boolean _bIsUpload = true;

        //default aspect ratio
        private Double _dAspectRatio = 1.618; 
        public String strFinalName = "";

        /// <summary>
        /// True while the width box has focus; textBox3_TextChanged then ignores the height it was
        /// just given.
        /// </summary>
        private Boolean _bIsChangedWidthValue = false;
        private Boolean _bIsChangedHeightValue = false;

        #endregion

        #region //this is the event handling functions
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Each side is capped on its own, so a locked ratio is not kept when only one side
            // exceeds its limit.
            if (iWidth > 2592)
                iWidth = 2592;

            if (iHeight > 1944)
                iHeight = 1944;

            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void slider1_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Truncates, so quality is a whole number from 0 to 100.
            textBox1.Text = ((int)e.NewValue).ToString();
            _iJPEGQuality = (int)e.NewValue;
        }


        private void checkBox1_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox1.IsChecked == true)
            {
                this.textBox2.IsEnabled = true;
                this.textBox3.IsEnabled = true;
                _bIsCustomSize = true;
            }
            else
            {
                this.textBox2.IsEnabled =
                this.textBox3.IsEnabled = false;
                _bIsCustomSize = false;
            }
        }


        private void checkBox2_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox2.IsChecked == true)
            {
                _bIsUpload = true;
            }
            else
            {
                _bIsUpload = false;
            }
        }

        private void textBox2_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Skips while the height box drives the update, so setting textBox2.Text from there
            // does not recompute height back.
            if (_bIsChangedHeightValue)
                return;
            try
            {
                this.iWidth = Convert.ToInt32(this.textBox2.Text);

                if (this.checkBox3.IsChecked == true)
                {
                    // Height is truncated, e.g. width 800 at ratio 1.6 gives 500, and 801 also
                    // gives 500.
                    this.iHeight = (int)(this.iWidth / _dAspectRatio);
                    textBox3.Text = this.iHeight.ToString();
                }

            }
            catch
            {
                // Empty, non-numeric or overflowing text falls back to width 640.
                this.iWidth = 640;

                if (this.checkBox3.IsChecked == true)
                {
                    this.iHeight = (int)(640 / _dAspectRatio);
                    textBox3.Text = this.iHeight.ToString();
                }               
            }
        }

        private void textBox3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_bIsChangedWidthValue)
                return;

            try
            {
                this.iHeight = Convert.ToInt32(this.textBox3.Text);

                if (this.checkBox3.IsChecked == true)
                {
                    this.iWidth = (int)(iHeight * _dAspectRatio);
                    textBox2.Text = this.iWidth.ToString();
                }
            }
            catch
            { 
                // The height fallback is 480, e.g. ratio 1.6 gives width 768.
                this.iHeight = 480;

                if (this.checkBox3.IsChecked == true)
                {
                    this.iWidth = (int)(480 * _dAspectRatio);
                    textBox2.Text = this.iWidth.ToString();
                }
            }
        }

        private void checkBox3_Click(object sender, RoutedEventArgs e)
        {
            if (checkBox3.IsChecked == true)
            {
                try
                {
                    // Both guards keep the two TextChanged handlers from recomputing while the
                    // boxes are rewritten here; they stay set until a box gains focus.
                    _bIsChangedHeightValue = true;
                    _bIsChangedWidthValue = true;

                    this.iWidth = Convert.ToInt32(this.textBox2.Text);
                    this.iHeight = (int)(iWidth / _dAspectRatio);

                    textBox3.Text = this.iHeight.ToString();
                }
                catch
                {
                    this.iWidth = 640;
                    this.iHeight = (int)(640 / _dAspectRatio);
                    textBox3.Text = this.iHeight.ToString();
                    textBox2.Text = this.iWidth.ToString();
                }             
            }
        }

        /// <summary>
        /// Focus marks which box is the source and clears the other side's guard.
        /// </summary>
        private void textBox2_GotFocus(object sender, RoutedEventArgs e)
        {
            _bIsChangedWidthValue = true;
            _bIsChangedHeightValue = false;
        }

        private void textBox2_LostFocus(object sender, RoutedEventArgs e)
        {
            _bIsChangedWidthValue = false;
        }

        private void textBox3_GotFocus(object sender, RoutedEventArgs e)
        {
            _bIsChangedHeightValue = true;
            _bIsChangedWidthValue = false;
        }

        private void textBox3_LostFocus(object sender, RoutedEventArgs e)
        {
            _bIsChangedHeightValue = false;
        }


        #endregion
    }
}
