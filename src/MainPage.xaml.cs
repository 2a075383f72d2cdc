using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;
using System.IO;
using System.Net;
using System.Windows.Browser;
using System.IO.IsolatedStorage;
using System.Linq;
using ViscomsoftImageExt.IO.Jpeg;
using ViscomsoftImageExt;
using ViscomsoftImageExt.Utils;

namespace PhotoFrame
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Width in atlas pixels of one top or bottom edge tile, read from the RowWidth entry. The
        /// value 1 switches the top and bottom edges off in ShowImageFrame, and it is also the step
        /// used to tile those edges.
        /// </summary>
        int _iRowFrameWidth = 0;
        /// <summary>
        /// Height in atlas pixels of the top and bottom bands and of every corner tile. It also
        /// sets the vertical inset of the photo and the atlas y where the side tiles start.
        /// </summary>
        int _iRowFrameHeight = 0;
        /// <summary>
        /// Width in atlas pixels of the left and right bands and of every corner tile. It is also
        /// the atlas x where the row tile starts, and the value 1 switches the side columns off.
        /// </summary>
        int _iColumnFrameWidth = 0;
        /// <summary>
        /// Height in atlas pixels of one left or right edge tile, which is also the vertical step
        /// when the sides are tiled.
        /// </summary>
        int _iColumnFrameHeight = 0;
        /// <summary>
        /// Atlas x coordinate where the right column and the two right corners are cut.
        /// </summary>
        int _iFrameRight = 0;
        /// <summary>
        /// Atlas y coordinate where the bottom row and the two bottom corners are cut.
        /// </summary>
        int _iFrameBottom = 0;

        /// <summary>
        /// Composite canvas the frame is drawn on. ShowImageFrame sizes it to _dCurElementSourWidth
        /// x _dCurElementSourHeight, so it is preview-sized after a frame or size change and full
        /// resolution after saveJpeg. The save and upload code reads this bitmap.
        /// </summary>
        WriteableBitmap _BorderImageSourWbitmapAddFrame = null;
        /// <summary>
        /// Decoded atlas image of the current frame, which GetFrame indexes directly by pixel.
        /// </summary>
        WriteableBitmap _FrameWbitmap = null;
        /// <summary>
        /// Unscaled tiles cut from the atlas by the Read*FrameImage methods; the Add*ToSource
        /// methods scale and stamp them onto the canvas.
        /// </summary>
        WriteableBitmap _FrameCornerWbitmap = null;
        WriteableBitmap _RightTopFrameCornerWbitmap = null;
        WriteableBitmap _RightBottomFrameCornerWbitmap = null;
        WriteableBitmap _LeftBottomFrameCornerWbitmap = null;
        WriteableBitmap _FrameRowWbitmap = null;
        WriteableBitmap _FrameColumnWbitmap = null;
        WriteableBitmap _FrameBottomRowWbitmap = null;
        WriteableBitmap _FrameRightColumnWbitmap = null;

        /// <summary>
        /// Hides the message strip after its interval and then calls ShowLoginUI, so a failed login
        /// reopens the login dialog even if the user ignores the message.
        /// </summary>
        DispatcherTimer _TimerShowMessage = new DispatcherTimer();

        /// <summary>
        /// Thumbnails for the frame list. Item i of FrameListBox shows entry i here, and that same
        /// index selects entry i in strImageFramePath and strImageFrameDataPath, so all three
        /// arrays must stay the same length and order.
        /// </summary>
        string[] strListBoxItemImagePath = new string[]{@"Images/paper01.png", @"Images/pattern01.png", 
                                                        @"Images/pattern02.png", @"Images/pattern04.png",
                                                        @"Images/pattern06.png", @"Images/pattern07.png",
                                                        @"Images/pattern08.png", @"Images/pattern14.png",
                                                        @"Images/pattern15.png", @"Images/pattern16.png",
                                                        @"Images/pattern05.png", @"Images/pattern13.png",
                                                        @"Images/christmas_stick04.png", @"Images/christmas_stick01.png",
                                                        @"Images/christmas_stick02.png", @"Images/christmas_stick03.png",
                                                        @"Images/film01.png", @"Images/film02.png",
                                                        @"Images/note01.png", @"Images/note02.png",          
                                                        @"Images/note04.png", @"Images/note07.png",                                                       
                                                        @"Images/note06.png", @"Images/stamp02.png",
                                                        @"Images/stamp.png", @"Images/White.png"};

        /// <summary>
        /// Frame atlas images, indexed by FrameListBox.SelectedIndex in parallel with the thumbnail
        /// list.
        /// </summary>
        string[] strImageFramePath = new string[]{@"Frame/paper01.png", @"Frame/pattern01.png", 
                                                        @"Frame/pattern02.png", @"Frame/pattern04.png",
                                                        @"Frame/pattern06.png", @"Frame/pattern07.png",
                                                        @"Frame/pattern08.png", @"Frame/pattern14.png",
                                                        @"Frame/pattern15.png", @"Frame/pattern16.png",
                                                        @"Frame/pattern05.png", @"Frame/pattern13.png",
                                                        @"Frame/christmas_stick04.png", @"Frame/christmas_stick01.png",
                                                        @"Frame/christmas_stick02.png", @"Frame/christmas_stick03.png",
                                                        @"Frame/film01.png", @"Frame/film02.png",
                                                        @"Frame/note01.png", @"Frame/note02.png",          
                                                        @"Frame/note04.png", @"Frame/note07.png",                                                       
                                                        @"Frame/note06.png", @"Frame/stamp02.png",
                                                        @"Frame/stamp.png", @"Frame/White.png"};

        /// <summary>
        /// Text resources with the six frame metrics, parsed by FindData, indexed in parallel with
        /// the other two arrays.
        /// </summary>
        string[] strImageFrameDataPath = new string[]{@"Frame/paper01.txt", @"Frame/pattern01.txt", 
                                                        @"Frame/pattern02.txt", @"Frame/pattern04.txt",
                                                        @"Frame/pattern06.txt", @"Frame/pattern07.txt",
                                                        @"Frame/pattern08.txt", @"Frame/pattern14.txt",
                                                        @"Frame/pattern15.txt", @"Frame/pattern16.txt",
                                                        @"Frame/pattern05.txt", @"Frame/pattern13.txt",
                                                        @"Frame/christmas_stick04.txt", @"Frame/christmas_stick01.txt",
                                                        @"Frame/christmas_stick02.txt", @"Frame/christmas_stick03.txt",
                                                        @"Frame/film01.txt", @"Frame/film02.txt",
                                                        @"Frame/note01.txt", @"Frame/note02.txt",          
                                                        @"Frame/note04.txt", @"Frame/note07.txt",                                                       
                                                        @"Frame/note06.txt", @"Frame/stamp02.txt",
                                                        @"Frame/stamp.txt", @"Frame/White.txt"};

        /// <summary>
        /// Token found in the startup web reply by FindTitle; it decides _bIsUse, the browser
        /// panels and any Adver window.
        /// </summary>
        string _strTitle = "";
        /// <summary>
        /// File name from the options window after CheckFinalName has reduced it to at most 20
        /// digits, letters and dashes.
        /// </summary>
        string _strFinalFileName = "";
        /// <summary>
        /// Photo scaled to the current working size with no letterboxing, which ReadSourceImage
        /// stretches into the area inside the frame.
        /// </summary>
        WriteableBitmap _wbCurSource;
        /// <summary>
        /// Set by the LeftSingleMarkup keyword in the frame data; it makes ReadSourceImage indent
        /// the photo on the left side only.
        /// </summary>
        bool _bIsOnlyLeftSingle = false;

        /// <summary>
        /// Stays false until the startup reply contains a recognized token; BtnOpen_Click and
        /// saveJpeg do nothing while it is false.
        /// </summary>
        bool _bIsUse = false;
        /// <summary>
        /// Set by FindTitle; when true, the two browser panels are shown, either at once or after
        /// the Adver window closes.
        /// </summary>
        bool _bIsDisplayAdver = false;

        /// <summary>
        /// Scale from atlas pixels to canvas pixels for every tile and inset, equal to
        /// _frameSizeRate * _adjustFrameHeightRate.
        /// </summary>
        double _frameHeightRate = 0; 
        /// <summary>
        /// Average of width/500 and height/500 of the working image. For an 800x450 preview: (1.6 +
        /// 0.9) / 2 = 1.25.
        /// </summary>
        double _adjustFrameHeightRate = 0;
        /// <summary>
        /// Working width and height that the canvas, tile counts and offsets are computed from.
        /// They hold the preview size, except during the full-resolution pass in saveJpeg.
        /// </summary>
        double _dCurElementSourWidth = 0;
        double _dCurElementSourHeight = 0;

        /// <summary>
        /// Frame thickness multiplier from cboframeHeight: 0.5, 1 or 2 for indexes 0, 1 and 2.
        /// </summary>
        double _frameSizeRate = 1;
        /// <summary>
        /// True until ShowLoginUI has opened the signup link once. webClient_OpenReadCompleted2
        /// also uses it to choose between showing the tips message and opening the login dialog.
        /// </summary>
        bool _bIsConnectHttp = true;

        /// <summary>
        /// Decoded photo at its own resolution, kept so saveJpeg can rebuild the frame at full
        /// size.
        /// </summary>
        BitmapImage _bitmapimage;

        /// <summary>
        /// Last result of AdjustSourceBitmapSize. Callers read these fields after the call instead
        /// of taking a return value, so their meaning depends on which bitmap was passed most
        /// recently.
        /// </summary>
        double adjustWidth;
        double adjustHeight;

        /// <summary>
        /// Set after a failed login or a cancelled login dialog; ShowLoginUI does nothing while it
        /// is false.
        /// </summary>
        bool _bIsNeedLogin = false;
        public MainPage()
        {
            InitializeComponent();
            // The order Small, Normal, Large matters: cboframeHeight_SelectionChanged maps indexes
            // 0, 1 and 2 to multipliers 0.5, 1 and 2.
            cboframeHeight.Items.Add(((App)Application.Current)._ResourcesStrins.strSmall);
            cboframeHeight.Items.Add(((App)Application.Current)._ResourcesStrins.strNormal);
            cboframeHeight.Items.Add(((App)Application.Current)._ResourcesStrins.strLarge);
            cboframeHeight.SelectedIndex = 1;

            // The list starts with no frame chosen; the save path and the size handler test for -1
            // and stop.
            FrameListBox.SelectedIndex = -1;
            AddListBoxItem();
            // Marks every right click as handled, so the page itself receives no right-button
            // behaviour.
            LayoutRoot.MouseRightButtonDown += (sender, e) =>
            {
                e.Handled = true;
            };

            // Ten-second lifetime for the message strip opened by showMessageBox.
            _TimerShowMessage.Interval = new TimeSpan(0, 0, 0, 10);
            _TimerShowMessage.Tick += _TimerShowMessage_Tick;
        }

        //message box 停留10秒后自动消失
        private void _TimerShowMessage_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the tick fire once per showMessageBox call, not every ten
            // seconds.
            _TimerShowMessage.Stop();
            StackMessageBox.Visibility = System.Windows.Visibility.Collapsed;
            ShowLoginUI();
        }

        /// <summary>
        /// Fills FrameListBox with one 60x60 stretched thumbnail per entry of
        /// strListBoxItemImagePath, in array order, so list index and array index match.
        /// </summary>
        private void AddListBoxItem()
        {
            //增加一个新的”ListBoxItem”ლ(╹◡╹ლ)				
            for (int i = 0; i < strListBoxItemImagePath.Count(); i++)
            {
                BitmapImage bitmapimage = new BitmapImage(new Uri(strListBoxItemImagePath[i], UriKind.Relative));            
                Image image = new Image();
                image.Source = bitmapimage;
                image.Stretch = Stretch.Fill;
                image.Width = 60;
                image.Height = 60;
                image.Margin = new Thickness(50, 0, 0, 0);
                FrameListBox.Items.Add(image);
            }
        }

        /// <summary>
        /// Rebuilds the framed preview for the chosen frame. Without a photo the selection is only
        /// highlighted and nothing is drawn.
        /// </summary>
        private void FrameListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = FrameListBox.SelectedIndex;
            if (index != -1)
            {
                // _wbCurSource and a non-zero working width exist only after BtnOpen_Click.
                // ShowImageFrame would otherwise build a zero-sized canvas.
                if (_wbCurSource == null || _dCurElementSourWidth == 0)
                    return;

                // The metrics must be parsed before ShowImageFrame, which reads them to cut and
                // place the tiles.
                UpdateFrameData(strImageFrameDataPath[index]);
                ShowImageFrame(strImageFramePath[index]);

                // Resize.
                image1.Source = AdjustSourceBitmapSize(_BorderImageSourWbitmapAddFrame);               
            }
        }

        
        ///
        // 讀取 Frame 資訊
        ///
        private void UpdateFrameData(string strFramePath)
        {
            // FindData fills the first metric that is still zero, so all six must be cleared
            // first; otherwise the values of the previous frame would keep their slots and the new
            // numbers would be skipped.
            _iRowFrameWidth = 0;
            _iRowFrameHeight = 0;
            _iColumnFrameWidth = 0;
            _iColumnFrameHeight = 0;
            _iFrameRight = 0;
            _iFrameBottom = 0;

            StreamResourceInfo resource = Application.GetResourceStream(new Uri(strFramePath, UriKind.Relative));
            StreamReader sr = new StreamReader(resource.Stream);
            string strTextData = sr.ReadToEnd();                        

            // The text is parsed into the six metric fields and _bIsOnlyLeftSingle.
            FindData(strTextData);

            resource.Stream.Dispose();
            resource.Stream.Close();
            sr.Dispose();
            sr.Close();
        }

        /// <summary>
        /// Parses the frame data one character at a time. A key such as RowWidth= only clears the
        /// buffer; which field a number goes to is decided by position alone, filling RowWidth,
        /// RowHeight, ColumnWidth, ColumnHeight, Right and Bottom in that order.
        /// </summary>
        private void FindData(string strTextData)
        {
            // Cleared on every parse, so the flag stays set only for frames whose data contains
            // the keyword.
            _bIsOnlyLeftSingle = false;

            int ilen = strTextData.Length;
            string strCheck = "";
            for (int i = 0; i < ilen; i++)
            {
                // The buffer grows until it equals a key, which resets it, or ends in a newline,
                // which makes it a value.
                strCheck += strTextData.Substring(i, 1);
                
                if (strCheck == "RowWidth=")
                    strCheck = "";
                if (strCheck == "RowHeight=")
                    strCheck = "";
                if (strCheck == "ColumnWidth=")
                    strCheck = "";
                if (strCheck == "ColumnHeight=")
                    strCheck = "";
                if (strCheck == "Right=")
                    strCheck = "";
                if (strCheck == "Bottom=")
                    strCheck = "";
                // The keyword takes no number; seeing it sets the flag and discards the text.
                if (strCheck == "LeftSingleMarkup")
                {
                    _bIsOnlyLeftSingle = true;
                    strCheck = "";
                }

                if (strCheck.Length > 0)
                {
                    // A value is complete at the line feed. The last three characters are dropped
                    // before conversion, so a buffer of length n yields its first n-3 characters
                    // as the number.
                    if (strCheck.Substring(strCheck.Length - 1, 1) == "\n")
                    {
                        // The first zero field takes the value. A number that parses as 0 leaves
                        // its slot open, and the next value fills it instead.
                        if (_iRowFrameWidth == 0)
                        {
                            _iRowFrameWidth = Convert.ToInt32(strCheck.Substring(0, strCheck.Length - 3));
                            strCheck = "";
                        }
                        else if (_iRowFrameHeight == 0)
                        {
                            _iRowFrameHeight = Convert.ToInt32(strCheck.Substring(0, strCheck.Length - 3));
                            strCheck = "";
                        }
                        else if (_iColumnFrameWidth == 0)
                        {
                            _iColumnFrameWidth = Convert.ToInt32(strCheck.Substring(0, strCheck.Length - 3));
                            strCheck = "";
                        }
                        else if (_iColumnFrameHeight == 0)
                        {
                            _iColumnFrameHeight = Convert.ToInt32(strCheck.Substring(0, strCheck.Length - 3));
                            strCheck = "";
                        }
                        else if (_iFrameRight == 0)
                        {
                            _iFrameRight = Convert.ToInt32(strCheck.Substring(0, strCheck.Length - 3));
                            strCheck = "";
                        }
                        else if (_iFrameBottom == 0)
                        {
                            _iFrameBottom = Convert.ToInt32(strCheck.Substring(0, strCheck.Length - 3));
                            strCheck = "";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the framed picture on a new canvas: background fill, then the photo, then tiles
        /// cut from the atlas. Edges come before corners, so corners cover any overlap left by the
        /// last edge tile.
        /// </summary>
        private void ShowImageFrame(string strFramePath)
        {
            StreamResourceInfo resource = Application.GetResourceStream(new Uri(strFramePath, UriKind.Relative));
            BitmapImage bitmapimage = new BitmapImage();
            bitmapimage.SetSource(resource.Stream);
            // GetFrame reads the Pixels array of this copy by index.
            _FrameWbitmap = new WriteableBitmap(bitmapimage);
            _FrameWbitmap.Invalidate();

            //和場景聯系起來
            Rectangle rectangle = new Rectangle();
            // These list entries get a black background and all others white; 16 and 17 are film01
            // and film02 in the path arrays, and ReadSourceImage also gives those two the full
            // width.
            if (FrameListBox.SelectedIndex == 9 || FrameListBox.SelectedIndex == 16 || FrameListBox.SelectedIndex == 17 ||
                FrameListBox.SelectedIndex == 21 || FrameListBox.SelectedIndex == 22)
            {
                rectangle.Fill = new SolidColorBrush(Colors.Black);
            }
            else
            {
                rectangle.Fill = new SolidColorBrush(Colors.White);
            }

            rectangle.Width = _dCurElementSourWidth;
            rectangle.Height = _dCurElementSourHeight;

            // Convert.ToInt32 rounds the working size to whole pixels, and the background
            // rectangle is rendered to cover the whole canvas.
            _BorderImageSourWbitmapAddFrame = new WriteableBitmap(Convert.ToInt32(_dCurElementSourWidth), Convert.ToInt32(_dCurElementSourHeight));
            _BorderImageSourWbitmapAddFrame.Render(rectangle, null);
            _BorderImageSourWbitmapAddFrame.Invalidate();

            // The photo is drawn before any frame tile, so the tiles sit on top of its edges.
            ReadSourceImage();

            // 左上角
            if (_iColumnFrameWidth != 1)
            {
                // Corner tiles are cut only when side columns are on, since their width is
                // ColumnWidth.
                ReadCornerFrameImage(0, 0, _iColumnFrameWidth, _iRowFrameHeight);
            }

            // 上下列
            if (_iRowFrameWidth != 1)
            {
                // The top row tile starts at atlas x = ColumnWidth, y = 0; the bottom one starts
                // at the same x and y = Bottom.
                ReadRowFrameImage(_iColumnFrameWidth, 0, _iRowFrameWidth, _iRowFrameHeight);
                ReadBottomRowFrameImage(_iColumnFrameWidth, _iFrameBottom, _iRowFrameWidth, _iRowFrameHeight);
            }

            // 左右行
            if (_iColumnFrameWidth != 1)
            {
                // The left tile sits under the top-left corner, at atlas x = 0, y = RowHeight.
                ReadColumnFrameImage(0, _iRowFrameHeight, _iColumnFrameWidth, _iColumnFrameHeight);

                if (_iRowFrameWidth != 1)
                {
                    // 右行
                    ReadRightColumnFrameImage(_iFrameRight, _iRowFrameHeight, _iColumnFrameWidth, _iColumnFrameHeight);

                    //右上角
                    ReadRightTopCornerFrameImage(_iFrameRight, 0, _iColumnFrameWidth, _iRowFrameHeight);
                    // The right-hand and bottom corners need both the rows and the columns, so
                    // they are cut only when both are enabled.
                    ReadRightBottomCornerFrameImage(_iFrameRight, _iFrameBottom, _iColumnFrameWidth, _iRowFrameHeight);
                    ReadLeftBottomCornerFrameImage(0, _iFrameBottom, _iColumnFrameWidth, _iRowFrameHeight);
                }
            }
            
            // Only bitmaps that were cut above are drawn; each guard here repeats the matching
            // guard in the cutting step.
            if (_iRowFrameWidth != 1)
            {
                AddRowFrameToSourceInTop();
                AddRowFrameToSourceInBottom();
            }

            if (_iColumnFrameWidth != 1)
            {
                AddColumnFrameToSourceInLeft();

                if (_iRowFrameWidth != 1)
                {
                    AddColumnFrameToSourceInRight();
                    
                    // Corners are stamped last so they cover the ends of the tiled edges.
                    AddLeftTopCornerFrameToSource();
                    AddRightTopCornerFrameToSource();

                    AddRightBottomCornerFrameToSource();
                    AddLeftBottomCornerFrameToSource();
                }
            }

            // The atlas has been copied into _FrameWbitmap, so the resource stream is no longer
            // needed.
            resource.Stream.Dispose();
            resource.Stream.Close();
        }

        // 左上角 RowWidth
        //  ─────────────────────
        // │                           │
        // │     此區                  │
        // │                           │
        // │                           │
        //左 └─────────────────────┘右
        //   ColumnWidth       Right
        // RowHeight 限制左上角的高


        void GetFrame(int iLeft, int iTop, int iWidth, int iHeight, out WriteableBitmap wbitmap)
        {
            // Copies an iWidth x iHeight rectangle of the atlas starting at (iLeft, iTop) into a
            // new bitmap. The rectangle must lie inside _FrameWbitmap, or the Pixels index runs
            // out of range.
            wbitmap = new WriteableBitmap(iWidth, iHeight);
            for (int j = iTop; j < iTop + iHeight; j++)
                for (int i = iLeft; i < iLeft + iWidth; i++)
                {
                    // Row-major index into the atlas: row j, column i.
                    int color = _FrameWbitmap.Pixels[j * _FrameWbitmap.PixelWidth + i];
                    // ARGB: 32bit int type. alpha << 24 | red << 16 | green << 8 | blue
                    int B, G, R;
                    B = color & 0xff;
                    color >>= 8;
                    G = color & 0xff;
                    color >>= 8;
                    R = color & 0xff;
                    color >>= 8;

                    // The RGB bytes are repacked with alpha forced to 255, so every copied tile
                    // pixel is fully opaque.
                    wbitmap.Pixels[(j - iTop) * iWidth + (i - iLeft)] = B | G << 8 | R << 16 | 255 << 24;
                }
            wbitmap.Invalidate();
        }

        /// <summary>
        /// Number of row tiles needed to span the working width, rounded up. For width 800 and a
        /// 50-pixel tile: 16 exactly; for width 810: 16.2 truncated to 16, plus 1, gives 17.
        /// </summary>
        int ComputeReadRowFrameTime(double iSingleFrameWidth)
        {
            int iTimes = 0;

            if (_dCurElementSourWidth % iSingleFrameWidth == 0)
            {
                iTimes = (int)(_dCurElementSourWidth / iSingleFrameWidth);
            }
            else
            {
                iTimes = (int)(_dCurElementSourWidth / iSingleFrameWidth) + 1;
            }

            return iTimes;
        }

        /// <summary>
        /// Same ceiling count for the side tiles over the working height. For height 450 and a
        /// 37.5-pixel tile it gives 12.
        /// </summary>
        int ComputeReadColumnFrameTime(double iSingleFrameHeight)
        {
            int iTimes = 0;

            if (_dCurElementSourHeight % iSingleFrameHeight == 0)
            {
                iTimes = (int)(_dCurElementSourHeight / iSingleFrameHeight);
            }
            else
            {
                iTimes = (int)(_dCurElementSourHeight / iSingleFrameHeight) + 1;
            }

            return iTimes;
        }

        /// <summary> 左上角每個元素的邊長
        /// iLeft=0;
        /// iTop=0;
        /// iWidth=_iColumnFrameWidth;
        /// iHeight=_iRowFrameHeight;
        /// </summary>
        private void ReadCornerFrameImage(int iLeft, int iTop, int iWidth, int iHeight)
        {
            GetFrame(iLeft, iTop, iWidth, iHeight, out _FrameCornerWbitmap);
        }

        /// <summary> 右上角每個元素的邊長
        /// iLeft=_iFrameRight;
        /// iTop=0;
        /// iWidth=_iColumnFrameWidth;
        /// iHeight=_iRowFrameHeight;
        /// </summary>
        private void ReadRightTopCornerFrameImage(int iLeft, int iTop, int iWidth, int iHeight)
        {
            GetFrame(iLeft, iTop, iWidth, iHeight, out _RightTopFrameCornerWbitmap);
        }

        /// <summary>右下角每個元素的邊長
        /// iLeft=_iFrameRight;
        /// iTop=_iFrameBottom;
        /// iWidth=_iColumnFrameWidth;
        /// iHeight=_iRowFrameHeight;
        /// </summary>
        private void ReadRightBottomCornerFrameImage(int iLeft, int iTop, int iWidth, int iHeight)
        {
            GetFrame(iLeft, iTop, iWidth, iHeight, out _RightBottomFrameCornerWbitmap);
        }

        /// <summary>左下角每個元素的邊長
        /// iLeft=0;
        /// iTop=_iFrameBottom;
        /// iWidth=_iColumnFrameWidth;
        /// iHeight=_iRowFrameHeight;
        /// </summary>
        private void ReadLeftBottomCornerFrameImage(int iLeft, int iTop, int iWidth, int iHeight)
        {
            GetFrame(iLeft, iTop, iWidth, iHeight, out _LeftBottomFrameCornerWbitmap);
        }

        /// <summary> 上下列每個元素的邊長
        /// iLeft=_iColumnFrameWidth;
        /// iTop=0;
        /// iWidth=_iRowFrameWidth;
        /// iHeight=_iRowFrameHeight;
        /// </summary>
        private void ReadRowFrameImage(int iLeft, int iTop, int iWidth, int iHeight)
        {
            GetFrame(iLeft, iTop, iWidth, iHeight, out _FrameRowWbitmap);
        }

        /// <summary>下下列每個元素的邊長
        /// iLeft=_iColumnFrameWidth;
        /// iTop=_iFrameBottom;
        /// iWidth=_iRowFrameWidth;
        /// iHeight=_iRowFrameHeight;
        /// </summary>
        private void ReadBottomRowFrameImage(int iLeft, int iTop, int iWidth, int iHeight)
        {
            GetFrame(iLeft, iTop, iWidth, iHeight, out _FrameBottomRowWbitmap);
        }

        /// <summary>左左行每個元素的邊長
        /// iLeft=0;
        /// iTop=_iRowFrameHeight;
        /// iWidth=_iColumnFrameWidth;
        /// iHeight=_iColumnFrameHeight;
        /// </summary>
        private void ReadColumnFrameImage(int iLeft, int iTop, int iWidth, int iHeight)
        {
            GetFrame(iLeft, iTop, iWidth, iHeight, out _FrameColumnWbitmap);
        }

        /// <summary>右行每個元素的邊長
        /// iLeft=_iFrameRight;
        /// iTop=_iRowFrameHeight;
        /// iWidth=_iColumnFrameWidth;
        /// iHeight=_iColumnFrameHeight;
        /// </summary>
        private void ReadRightColumnFrameImage(int iLeft, int iTop, int iWidth, int iHeight)
        {
            GetFrame(iLeft, iTop, iWidth, iHeight, out _FrameRightColumnWbitmap);
        }

        /// <summary>
        /// Scales the top-left tile by _frameHeightRate into a new bitmap and renders it at the
        /// canvas origin.
        /// </summary>
        void AddLeftTopCornerFrameToSource()
        {
            // The scaled copy is one pixel larger than the tile's scaled size, while placement
            // uses the unenlarged size, so it overlaps its neighbours by a pixel.
            WriteableBitmap _FrameCornerWbitmapCopy = new WriteableBitmap(
          new Image()
          {
              Source = _FrameCornerWbitmap,
              Width = _FrameCornerWbitmap.PixelWidth * _frameHeightRate + 1,
              Height = _FrameCornerWbitmap.PixelHeight * _frameHeightRate + 1,
              Stretch = Stretch.Fill
          }, null);
            _FrameCornerWbitmapCopy.Invalidate();

            //左上角
            Image imageCorner = new Image();
            imageCorner.Source = _FrameCornerWbitmapCopy;
            // With no transform the corner lands at (0,0).
            _BorderImageSourWbitmapAddFrame.Render(imageCorner, null);
            _BorderImageSourWbitmapAddFrame.Invalidate();                                                     
        }

        void AddRightTopCornerFrameToSource()
        {
            WriteableBitmap _FrameCornerWbitmapCopy = new WriteableBitmap(
          new Image()
          {
              Source = _RightTopFrameCornerWbitmap,
              Width = _RightTopFrameCornerWbitmap.PixelWidth * _frameHeightRate + 1,
              Height = _RightTopFrameCornerWbitmap.PixelHeight * _frameHeightRate + 1,
              Stretch = Stretch.Fill
          }, null);
            _FrameCornerWbitmapCopy.Invalidate();

            Image imageRightTopCorner = new Image();
            imageRightTopCorner.Source = _FrameCornerWbitmapCopy;
            TranslateTransform translateTransform = new TranslateTransform();
            // Aligns the corner's left edge at width minus the scaled column width; for 800 wide
            // and 30 x 1.25 = 37.5, x = 762.5.
            translateTransform.X = _dCurElementSourWidth - _iColumnFrameWidth * _frameHeightRate;
            _BorderImageSourWbitmapAddFrame.Render(imageRightTopCorner, translateTransform);
            _BorderImageSourWbitmapAddFrame.Invalidate();                       
        }

        void AddRightBottomCornerFrameToSource()
        {
            //右下角
            WriteableBitmap _FrameCornerWbitmapCopy = new WriteableBitmap(
            new Image()
            {
                Source = _RightBottomFrameCornerWbitmap,
                Width = _RightBottomFrameCornerWbitmap.PixelWidth * _frameHeightRate + 1,
                Height = _RightBottomFrameCornerWbitmap.PixelHeight * _frameHeightRate + 1,
                Stretch = Stretch.Fill
            }, null);
            _FrameCornerWbitmapCopy.Invalidate();

            Image imageRightBottomCorner = new Image();
            imageRightBottomCorner.Source = _FrameCornerWbitmapCopy;
            TranslateTransform translateTransform = new TranslateTransform();
            // Both offsets place the corner flush with the right and bottom edges of the canvas.
            translateTransform.X = _dCurElementSourWidth - _iColumnFrameWidth * _frameHeightRate;
            translateTransform.Y = _dCurElementSourHeight - _iRowFrameHeight * _frameHeightRate;
            _BorderImageSourWbitmapAddFrame.Render(imageRightBottomCorner, translateTransform);
            _BorderImageSourWbitmapAddFrame.Invalidate();                        
        }

        void AddLeftBottomCornerFrameToSource()
        {
            //左下角
            WriteableBitmap _FrameCornerWbitmapCopy = new WriteableBitmap(
            new Image()
            {
                Source = _LeftBottomFrameCornerWbitmap,
                Width = _LeftBottomFrameCornerWbitmap.PixelWidth * _frameHeightRate + 1,
                Height = _LeftBottomFrameCornerWbitmap.PixelHeight * _frameHeightRate + 1,
                Stretch = Stretch.Fill
            }, null);
            _FrameCornerWbitmapCopy.Invalidate();

            Image imageLeftBottomCorner = new Image();
            imageLeftBottomCorner.Source = _FrameCornerWbitmapCopy;
            TranslateTransform translateTransform = new TranslateTransform();
            // Bottom aligned as for the right-bottom corner, with x left at 0.
            translateTransform.Y = _dCurElementSourHeight - _iRowFrameHeight * _frameHeightRate;
            _BorderImageSourWbitmapAddFrame.Render(imageLeftBottomCorner, translateTransform);
            _BorderImageSourWbitmapAddFrame.Invalidate();                                      
        }

        /// <summary>
        /// Stacks scaled copies of the left side tile down the canvas at x = 0, using the same
        /// stepping rule as AddRowFrameToSourceInTop.
        /// </summary>
        void AddColumnFrameToSourceInLeft()
        {
            WriteableBitmap _FrameColumnWbitmapCopy = new WriteableBitmap(
            new Image()
            {
                Source = _FrameColumnWbitmap,
                Width = _FrameColumnWbitmap.PixelWidth * _frameHeightRate + 1,
                Height = _FrameColumnWbitmap.PixelHeight * _frameHeightRate + 1,
                Stretch = Stretch.Fill
            }, null);
            _FrameColumnWbitmapCopy.Invalidate();

            Image image = new Image();
            image.Source = _FrameColumnWbitmapCopy;

            // The count covers the whole working height in steps of the scaled tile height.
            int iTimes1 = ComputeReadColumnFrameTime(_iColumnFrameHeight * _frameHeightRate);
            TranslateTransform translateTransform = new TranslateTransform();
            for (int i = 0; i < iTimes1; i++)
            {
                double ytime = 0;
                // Tiles start below the top corner; the last tile is pulled up by one corner
                // height so it ends where the bottom corner begins when the height divides evenly.
                // Otherwise it reaches under that corner, which is drawn later on top.
                if (i == iTimes1 - 1)
                    ytime = i * _iColumnFrameHeight * _frameHeightRate - _iRowFrameHeight * _frameHeightRate;
                else
                    ytime = i * _iColumnFrameHeight * _frameHeightRate + _iRowFrameHeight * _frameHeightRate;

                // The same Image is rendered at each offset; Render reads the transform on each
                // call, so the shared transform can be moved between draws.
                translateTransform.Y = ytime;
                _BorderImageSourWbitmapAddFrame.Render(image, translateTransform);
                _BorderImageSourWbitmapAddFrame.Invalidate();
            }
        }

        /// <summary>
        /// Same vertical tiling as the left side, shifted to x = width minus the scaled column
        /// width.
        /// </summary>
        void AddColumnFrameToSourceInRight()
        {
            WriteableBitmap _FrameRightColumnWbitmapCopy = new WriteableBitmap(
            new Image()
            {
                Source = _FrameRightColumnWbitmap,
                Width = _FrameRightColumnWbitmap.PixelWidth * _frameHeightRate + 1,
                Height = _FrameRightColumnWbitmap.PixelHeight * _frameHeightRate + 1,
                Stretch = Stretch.Fill
            }, null);
            _FrameRightColumnWbitmapCopy.Invalidate();

            Image image = new Image();
            image.Source = _FrameRightColumnWbitmapCopy;

            //右行
            int iTimes2 = ComputeReadColumnFrameTime(_iColumnFrameHeight * _frameHeightRate);
            TranslateTransform translateTransform1 = new TranslateTransform();
            translateTransform1.X = _dCurElementSourWidth - _iColumnFrameWidth * _frameHeightRate;
            for (int i = 0; i < iTimes2; i++)
            {
                double ytime = 0;
                if (i == iTimes2 - 1)
                    ytime = i * _iColumnFrameHeight * _frameHeightRate - _iRowFrameHeight * _frameHeightRate;
                else
                    ytime = i * _iColumnFrameHeight * _frameHeightRate + _iRowFrameHeight * _frameHeightRate;

                translateTransform1.Y = ytime;
                _BorderImageSourWbitmapAddFrame.Render(image, translateTransform1);
                _BorderImageSourWbitmapAddFrame.Invalidate();
            }                        
        }

        /// <summary>
        /// Lays scaled copies of the top row tile across the canvas at y = 0, starting after the
        /// top-left corner.
        /// </summary>
        void AddRowFrameToSourceInTop()
        {
            WriteableBitmap _FrameRowWbitmapCopy = new WriteableBitmap(
        new Image()
        {
            Source = _FrameRowWbitmap,
            Width = _FrameRowWbitmap.PixelWidth * _frameHeightRate + 1,
            Height = _FrameRowWbitmap.PixelHeight * _frameHeightRate + 1,
            Stretch = Stretch.Fill
        }, null);
            _FrameRowWbitmapCopy.Invalidate();
            
            //上列       
            Image imageRow = new Image();
            imageRow.Source = _FrameRowWbitmapCopy;
            // Count for 800 wide and tile 40 x 1.25 = 50: 16 tiles.
            int iTimes1 = ComputeReadRowFrameTime(_iRowFrameWidth * _frameHeightRate);
            TranslateTransform translateTransform = new TranslateTransform();
            for (int i = 0; i < iTimes1; i++)
            {
                double xtime = 0;
                // With corner 37.5 and tile 50 over 16 tiles, x runs 37.5, 87.5 ... 737.5, and the
                // last one is placed at 15 x 50 - 37.5 = 712.5. It therefore ends at 762.5,
                // exactly where the right corner starts, and overlaps the previous tile.
                if (i == iTimes1 - 1)
                    xtime = i * _iRowFrameWidth * _frameHeightRate - _iColumnFrameWidth * _frameHeightRate;
                else
                    xtime = i * _iRowFrameWidth * _frameHeightRate + _iColumnFrameWidth * _frameHeightRate;

                translateTransform.X = xtime;
                _BorderImageSourWbitmapAddFrame.Render(imageRow, translateTransform);
                _BorderImageSourWbitmapAddFrame.Invalidate();
            }           
        }

        /// <summary>
        /// Same horizontal tiling as the top row, placed flush with the bottom edge.
        /// </summary>
        void AddRowFrameToSourceInBottom()
        {
            WriteableBitmap _FrameBottomRowWbitmapCopy = new WriteableBitmap(
        new Image()
        {
            Source = _FrameBottomRowWbitmap,
            Width = _FrameBottomRowWbitmap.PixelWidth * _frameHeightRate + 1,
            Height = _FrameBottomRowWbitmap.PixelHeight * _frameHeightRate + 1,
            Stretch = Stretch.Fill
        }, null);
            _FrameBottomRowWbitmapCopy.Invalidate();

            Image image = new Image();
            image.Source = _FrameBottomRowWbitmapCopy;

            //下列
            int iTimes1 = ComputeReadRowFrameTime(_iRowFrameWidth * _frameHeightRate);
            TranslateTransform translateTransform = new TranslateTransform();           
            // y is fixed for every tile: canvas height minus the scaled band height.
            translateTransform.Y = _dCurElementSourHeight - _iRowFrameHeight * _frameHeightRate;
            for (int i = 0; i < iTimes1; i++)
            {
                double xtime = 0;
                if (i == iTimes1 - 1)
                    xtime = i * _iRowFrameWidth * _frameHeightRate - _iColumnFrameWidth * _frameHeightRate;
                else
                    xtime = i * _iRowFrameWidth * _frameHeightRate + _iColumnFrameWidth * _frameHeightRate;

                translateTransform.X = xtime;
                _BorderImageSourWbitmapAddFrame.Render(image, translateTransform);
                _BorderImageSourWbitmapAddFrame.Invalidate();
            }                       
        }

        /// <summary>
        /// Renders _wbCurSource stretched into the area the frame leaves free. Any exception is
        /// swallowed, so the background and frame tiles are still drawn.
        /// </summary>
        private void ReadSourceImage()
        {
            try
            {
                Image image = new Image();
                image.Stretch = Stretch.Fill;
                image.Source = _wbCurSource;

                TranslateTransform translateTransform = new TranslateTransform();
                // In left-only mode the photo is shifted right by one scaled column width and
                // keeps the rest of the width.
                if (_bIsOnlyLeftSingle == true)
                {
                    image.Width = _BorderImageSourWbitmapAddFrame.PixelWidth - _iColumnFrameWidth * _frameHeightRate;
                    translateTransform.X = _iColumnFrameWidth * _frameHeightRate;
                }
                else
                {
                    // 根據 Frame 的資訊，縮放原始圖，區域如下: 扣掉 上下左右
                    //        width
                    //    --------------
                    // h |              |
                    // e |              |
                    // i |              |
                    // g |              |
                    // h |              |
                    // t |              |
                    //   ---------------
                    //      width
                    if (FrameListBox.SelectedIndex == 17 || FrameListBox.SelectedIndex == 16)
                    {
                        // For list entries 16 and 17 the photo spans the full canvas width, and
                        // only the vertical inset applies.
                        image.Width = _BorderImageSourWbitmapAddFrame.PixelWidth;
                        translateTransform.X = 0;
                    }
                    else
                    {
                        // Inset on both sides: for a canvas 800 wide with 37.5-pixel columns,
                        // width 725 at x = 37.5.
                        image.Width = _BorderImageSourWbitmapAddFrame.PixelWidth - _iColumnFrameWidth * 2 * _frameHeightRate;
                        translateTransform.X = _iColumnFrameWidth * _frameHeightRate;
                    }
                }
                // The vertical inset always applies: for 450 high with a 37.5-pixel band, height
                // 375 at y = 37.5.
                image.Height = _BorderImageSourWbitmapAddFrame.PixelHeight - _iRowFrameHeight * 2 * _frameHeightRate;
                translateTransform.Y = _iRowFrameHeight * _frameHeightRate;
                _BorderImageSourWbitmapAddFrame.Render(image, translateTransform);
                _BorderImageSourWbitmapAddFrame.Invalidate();
            }
            catch
            { }
        }

        ///
        // 將照片縮放並置中於 800x600 的畫面
        ///
        private WriteableBitmap AdjustSourceBitmapSize(WriteableBitmap wtSource)
        {
            // Scales a bitmap to fit 800x600 without changing its aspect ratio, and centres it on
            // a new 800x600 bitmap. The fitted size is also left in adjustWidth and adjustHeight
            // for the caller.
            double whRate = (double)wtSource.PixelWidth / wtSource.PixelHeight;

            // Too wide only: fit the width. 1000x500 gives 800x400.
            if (wtSource.PixelWidth > 800 && wtSource.PixelHeight <= 600)
            {
                adjustWidth = 800;
                adjustHeight = 800 / whRate;
            }

            // Too tall only: fit the height. 500x900 gives about 333x600.
            if (wtSource.PixelWidth <= 800 && wtSource.PixelHeight > 600)
            {
                adjustHeight = 600;
                adjustWidth = 600 * whRate;
            }

            // Both too large: the ratio compared with 4:3 decides which side limits. 1600x900 has
            // ratio 1.78 > 1.33, giving 800x450.
            if (wtSource.PixelWidth > 800 && wtSource.PixelHeight > 600)
            {
                if (whRate > 800.0 / 600.0)
                {
                    adjustWidth = 800;
                    adjustHeight = 800 / whRate;
                }
                else
                {
                    adjustHeight = 600;
                    adjustWidth = 600 * whRate;
                }
            }

            // Images that already fit keep their size and are not enlarged.
            if (wtSource.PixelWidth <= 800 && wtSource.PixelHeight <= 600)
            {
                adjustWidth = wtSource.PixelWidth;
                adjustHeight = wtSource.PixelHeight;
            }
            TranslateTransform translate = new TranslateTransform();
            // Centring offsets: 800x450 gives (0, 75) and 400x300 gives (200, 150).
            translate.X = (800 - adjustWidth) / 2;
            translate.Y = (600 - adjustHeight) / 2;
            
            Image image = new Image();
            image.Source = wtSource;
            image.Width = adjustWidth;
            image.Height = adjustHeight;
            image.Stretch = Stretch.Fill;

            WriteableBitmap wtsave = new WriteableBitmap(800, 600);
            wtsave.Render(image, translate);
            wtsave.Invalidate();

            return wtsave;
        }

        /// <summary>
        /// 開啟圖片(Silverlight)打開圖片並且放到控制項中並做流的儲存
        /// </summary>	
        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            
            // Opening a photo stays disabled until the startup reply has set _bIsUse.
            if (_bIsUse == false)
            {
                return;
            }

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "JPEG/Png File(*.jpg,*.png)|*.jpg;*.png";
            ofd.Multiselect = false;
            if (ofd.ShowDialog() == true)
            {
                using Stream stream = ofd.File.OpenRead();
                // _bitmapimage keeps the photo at full resolution for saveJpeg.
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.SetSource(stream);
                _bitmapimage = bitmapimage;

                //圖片一打開
                WriteableBitmap wtsave = new WriteableBitmap(_bitmapimage);
                wtsave.Invalidate();
                // The preview shows the photo without a frame until a frame is chosen.
                image1.Source = AdjustSourceBitmapSize(wtsave);

                // The fitted preview size becomes the working size, so frames are first built at
                // preview resolution.
                _dCurElementSourWidth = adjustWidth;
                _dCurElementSourHeight = adjustHeight;
                // A 1600x900 photo gives an 800x450 preview, (800/500 + 450/500) / 2 = 1.25, and
                // with Normal size _frameHeightRate = 1.25.
                _adjustFrameHeightRate = (adjustWidth / 500 + adjustHeight / 500
               ) / 2;

                _frameHeightRate = _frameSizeRate * _adjustFrameHeightRate;

                Image imageFrame = new Image();
                imageFrame.Source = wtsave;
                imageFrame.Width = adjustWidth;
                imageFrame.Height = adjustHeight;
                imageFrame.Stretch = Stretch.Fill;
                // _wbCurSource is the photo resized to exactly the working size, without the
                // 800x600 letterbox.
                _wbCurSource = new WriteableBitmap(imageFrame, null);
                _wbCurSource.Invalidate();
                stream.Dispose();
                stream.Close();
            }
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving starts with the login check; the options window appears only after the server
            // replies success.
            Loading();
        }

        ///
        // 處理 FunctionDialog 關閉時回應的 Message
        ///
        private void functionDialog_Closed(object sender, EventArgs e)
        {
            // Runs when the options window closes; a cancelled window writes and uploads nothing.
            if ((sender as FunctionSetWindow).DialogResult == true)
            {
                _strFinalFileName = (sender as FunctionSetWindow).strFinalName;
                // The name is cut to 20 characters, and anything that is not a digit or a
                // lower-case letter after lowering becomes a dash.
                _strFinalFileName = CheckFinalName(_strFinalFileName);

                int iWidth = (sender as FunctionSetWindow).iWidth;
                int iHeight = (sender as FunctionSetWindow).iHeight;
                bool bIsUpload = (sender as FunctionSetWindow)._bIsUpload;

                WriteableBitmap wbitmap = null;

                // Custom size: the canvas is stretched to exactly iWidth x iHeight, and the aspect
                // ratio is not kept if the two values disagree with it.
                if ((sender as FunctionSetWindow)._bIsCustomSize)
                {
                    Image element = new Image();
                    element.Stretch = Stretch.Fill;
                    element.Source = _BorderImageSourWbitmapAddFrame;
                    element.Width = iWidth;
                    element.Height = iHeight;
                    wbitmap = new WriteableBitmap(iWidth, iHeight);

                    wbitmap.Render(element, null);
                    wbitmap.Invalidate();
                }
                else
                {
                    // Otherwise the canvas saveJpeg just built at full photo resolution is written
                    // as it is.
                    wbitmap = _BorderImageSourWbitmapAddFrame;
                }

                if (wbitmap == null)
                    return;

                #region Save
                if (_BorderImageSourWbitmapAddFrame == null)
                    return;

                // Encodes with the library JpegEncoder at the quality chosen in the options
                // window. A cancelled save dialog skips only the file, and the upload section
                // below still runs.
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "Jpeg File(*.jpg)|*.jpg";
                if (dlg.ShowDialog() == true)
                {
                    Stream str = dlg.OpenFile();

                    JpegEncoder enco = new JpegEncoder();
                    enco.Quality = (sender as FunctionSetWindow)._iJPEGQuality;
                    ExtendedImage ext = wbitmap.ToImage();
                    enco.Encode(ext, str);
                    str.Close();
                }
                #endregion

                #region Upload
                // The seconds field of the current time, 0 to 59, is passed to UploadImageWindow.
                int iNumber = DateTime.Now.Second;

                JpegEncoder jpgUpload = new JpegEncoder();
                // The reduced image is encoded to a Base64 JPEG string, then decoded back to bytes
                // in a MemoryStream for the upload window.
                string str2 = jpgUpload.EncodeToString(ReduceUploadImageSize(wbitmap));                
                byte[] imageData = Convert.FromBase64String(str2);
                Stream imageStream = new MemoryStream(imageData);
                
                if (imageStream != null && imageStream.Length > 0)
                {
                    // The upload window opens only when the options window asked for an upload.
                    if (bIsUpload)
                    {
                        UploadImageWindow uploadImage = new UploadImageWindow(iNumber, imageStream, strUserName, strPassword);
                        uploadImage.Show();
                    }
                }
                #endregion
            }
        }

        ///
        // 調整上傳照片的大小，讓檔案可以更小，上傳速度更快(2000,1000)
        ///
        private WriteableBitmap ReduceUploadImageSize(WriteableBitmap wtsave)
        {
            // Renders the image at 60% when either side exceeds 2000 and at 40% when either side
            // exceeds 1000; smaller images keep their size. 2400x1800 becomes 1440x1080, and
            // 1500x800 becomes 600x320.
            Image element = new Image();
            element.Source = wtsave;
            element.Width = wtsave.PixelWidth;
            element.Height = wtsave.PixelHeight;

            if (wtsave.PixelWidth > 2000 || wtsave.PixelHeight > 2000)
            {
                element.Width = wtsave.PixelWidth * 0.6;
                element.Height = wtsave.PixelHeight * 0.6;
                element.Stretch = Stretch.Fill;
            }
            else if (wtsave.PixelWidth > 1000 || wtsave.PixelHeight > 1000)
            {
                element.Width = wtsave.PixelWidth * 0.4;
                element.Height = wtsave.PixelHeight * 0.4;
                element.Stretch = Stretch.Fill;
            }

            WriteableBitmap wtsaveupload = new WriteableBitmap(element,null);
            wtsaveupload.Invalidate();
            return wtsaveupload;
        }
        
        ///
        // 是否有數值
        ///
        private bool IsCheckNumber(char char1)
        {
            // True only for the ASCII digits '0' to '9'.
            int iAscII = Convert.ToInt32(char1);
            // Check Number
            if (iAscII >= 0x30 && iAscII <= 0x39)
                return true;

            return false;
        }

        /// <summary>
        /// 判斷是否為字母
        /// </summary>
        private bool IsCheckLetter(char char1)
        {
            // True only for the ASCII lower-case letters 'a' to 'z'; upper-case letters fail.
            int iAscII = Convert.ToInt32(char1);
            if (iAscII >= 0x61 && iAscII <= 0x7A)
            {
                return true;
            }
            return false;
        }

        ///
        // 檢查 檔名 是否有奇怪的字元
        //
        // 檔名不可含有 / \ : " * ？ < > | 這些字元
        // 小寫 a-z 字母與數值
        ///
        private string CheckFinalName(string FinalName)
        {
            // Keeps at most the first 20 characters; the test is run on a lower-cased copy.
            string strValue = "";
            if (FinalName.Length > 20)
            {
                strValue = FinalName.Substring(0, 20).ToLower();
            }
            else
            {
                strValue = FinalName.ToLower();
            }

            int ilen = strValue.Length;
            string strCheck = "";
            for (int i = 0; i < ilen; i++)
            {
                // Each position yields one output character, so the result has the same length as
                // the truncated name. For example, "a b/c" gives "a-b-c".
                char char1 = Convert.ToChar(strValue.Substring(i, 1));
                // Check Number
                if (IsCheckNumber(char1) == true)
                {
                    strCheck += FinalName.Substring(i, 1);
                }
                else if (IsCheckLetter(char1) == true)
                {
                    strCheck += FinalName.Substring(i, 1);
                }
                else
                {
                    strCheck += "-";
                }
            }

            return strCheck;
        }

        private void Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }

        ///
        // Load web text data
        ///
        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            // Requests the status page when the page loads; the reply is scanned by FindTitle to
            // enable the editor.
            WebClient webClient = new WebClient();
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
            webClient.OpenReadAsync(new Uri("http://www.frame-gallery.example/myoindex.php?pcode=photoframe", UriKind.Absolute));
        }

        private void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // On a failed request FindTitle is never called, so _bIsUse stays false and opening
            // and saving do nothing.
            if (e.Error == null)
            {
                StreamReader sr = new StreamReader(e.Result);
                string strValue = sr.ReadToEnd();
                FindTitle(strValue);
            }
        }

        private void FindTitle(string strValue)
        {
            // Scans the reply for a seven-character token: the six-letter prefix followed by '<'
            // or a digit from 0 to 3. The first match sets the flags and the panel visibility,
            // then ends the scan; with no match nothing changes.
            int ilen = strValue.Length;
            string strCheck = "";
            _strTitle = "";
            for (int i = 0; i < ilen; i++)
            {
                strCheck += strValue.Substring(i, 1);
                int iLen = strCheck.Length;
                string strTitle = string.Empty;
                // The trailing window is compared only once more than seven characters have been
                // read.
                if (strCheck.Length > 7)
                    strTitle = strCheck.Substring(iLen -7, 7);

                // A '<' after the prefix is stored as the bare prefix, which enables use without
                // touching the advert flag.
                if (strTitle == "VISCOM<")
                {
                    _strTitle = "VISCOM";
                }
                else if (strTitle == "VISCOM0")
                {
                    _strTitle = "VISCOM0";
                }
                else if (strTitle == "VISCOM1")
                {
                    _strTitle = "VISCOM1";
                }
                else if (strTitle == "VISCOM2")
                {
                    _strTitle = "VISCOM2";
                }
                else if (strTitle == "VISCOM3")
                {
                    _strTitle = "VISCOM3";
                }

                // Every recognized title is at least six characters, so this block runs exactly
                // once, on the first match.
                if (_strTitle.Length > 5)
                {
                    switch (_strTitle)
                    {
                        case "VISCOM":
                            _bIsUse = true;
                            break;
                        case "VISCOM0":
                            _bIsDisplayAdver = false;
                            _bIsUse = true;
                            break;
                        case "VISCOM1":
                            _bIsUse = true;
                            _bIsDisplayAdver = true;
                            break;
                        case "VISCOM2":
                            _bIsDisplayAdver = true;
                            _bIsUse = true;
                            break;
                        case "VISCOM3":
                            _bIsDisplayAdver = true;
                            _bIsUse = true;
                            break;
                        default:
                            _bIsUse = false;
                            break;
                    }

                    // Digit 1 shows the panels at once. Digits 2 and 3 leave them as they are
                    // until the Adver window closes, and digit 0 or the bare prefix collapses
                    // them.
                    if (_bIsDisplayAdver == true)
                    {
                        if (_strTitle != "VISCOM2" && _strTitle != "VISCOM3")
                        {
                            webBrowser1.Visibility = System.Windows.Visibility.Visible;
                            webBrowser2.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                    else
                    {
                        webBrowser1.Visibility = System.Windows.Visibility.Collapsed;
                        webBrowser2.Visibility = System.Windows.Visibility.Collapsed;
                    }

                    //廣告視窗
                    if (_strTitle == "VISCOM2")
                    {
                        // The panels appear in adver_Closed, after this window closes.
                        Adver adver = new Adver();
                        adver.Show();
                        adver.Closed += new EventHandler(adver_Closed);
                    }

                    if (_strTitle == "VISCOM3")
                    {
                        Adver adver = new Adver();
                        adver.Show();
                        // Digit 3 differs from digit 2 only by this flag on the Adver window.
                        adver._bForeverNotClose = true;
                        adver.Closed += new EventHandler(adver_Closed);
                    }
                    // Stops the scan at the first recognized token.
                    break;
                }
            }
        }

        /// <summary>
        /// Shows the two browser panels once the Adver window opened by FindTitle is closed.
        /// </summary>
        private void adver_Closed(object sender, EventArgs args)
        {
            webBrowser1.Visibility = System.Windows.Visibility.Visible;
            webBrowser2.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Maps the size choice to _frameSizeRate, then rebuilds the framed preview if a photo and
        /// a frame are both present.
        /// </summary>
        private void cboframeHeight_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cboframeHeight.SelectedIndex != -1)
            {
                if (cboframeHeight.SelectedIndex == 0)
                    _frameSizeRate = 0.5;
                if (cboframeHeight.SelectedIndex == 1)
                    _frameSizeRate = 1;
                if (cboframeHeight.SelectedIndex == 2)
                    _frameSizeRate = 2;

                // The multiplier is stored even when nothing can be rebuilt yet; the next photo or
                // frame choice uses it.
                if (_wbCurSource == null || _dCurElementSourWidth == 0 || FrameListBox.SelectedIndex == -1)
                    return;

                // The base rate from the current working size stays the same, and only the user
                // multiplier changes.
                _frameHeightRate = _frameSizeRate * _adjustFrameHeightRate;
                UpdateFrameData(strImageFrameDataPath[FrameListBox.SelectedIndex]);
                ShowImageFrame(strImageFramePath[FrameListBox.SelectedIndex]);

                //Resize
                image1.Source = AdjustSourceBitmapSize(_BorderImageSourWbitmapAddFrame);
            }
        }

        #region 登入部分
        /// <summary>
        /// Clicking the message dismisses it early and goes to ShowLoginUI, just as the timer tick
        /// does.
        /// </summary>
        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _TimerShowMessage.Stop();
            StackMessageBox.Visibility = Visibility.Collapsed;
            ShowLoginUI();
        }
        
        /// <summary>
        /// Opens the login dialog only while _bIsNeedLogin is set. On the first such call the
        /// signup link is also triggered, and _bIsConnectHttp is then cleared so this happens only
        /// once.
        /// </summary>
        private void ShowLoginUI()
        {
            if (_bIsNeedLogin == true)
            {
                if (_bIsConnectHttp == true)
                {
                    _bIsConnectHttp = false;
                    MyHyperlinkButton link = new MyHyperlinkButton();
                    link.NavigateUri = new Uri("http://www.frame-gallery.example/social-galleries/index.php/signup");
                    link.TargetName = "_blank";
                    //先连接一下服务点，因为需要用到cooker，如果没有cooker，其他网址则无法访问
                    link.ClickMe();
                }
                // MessageBoxChange lets the dialog update _bIsNeedLogin and show text in the
                // message strip; Closed records whether the login went through.
                Login loginDialog = new Login();
                loginDialog.MessageBoxChange += new EventHandler<EventArgs>(loginDialog_MessageBoxChange);
                loginDialog.Show();
                loginDialog.Closed += new EventHandler(loginDialog_Closed);
            }
        }

        private void loginDialog_MessageBoxChange(object sender, EventArgs e)
        {
            // The dialog decides whether another login attempt is needed, and its text goes to the
            // ten-second message strip.
            _bIsNeedLogin =(sender as Login)._bIsNeedResetLogin;
            showMessageBox((sender as Login).strValue);
        }

        private void showMessageBox(string strValue)
        {
            // Restarting the timer gives each new message its own ten seconds before ShowLoginUI
            // runs.
            _TimerShowMessage.Start();
            StackMessageBox.Visibility = Visibility.Visible;
            MessageBoxEx.Text = strValue;
        }

        /// <summary>
        /// 连接服务器，取得账号已经在服务器登入的信息
        /// </summary>
        public void Connect(string strUserName, string strUserPassword)
        {
            // Both values are URL-escaped, and a null is sent as an empty string, so the query
            // string always has both parameters.
            string strData = string.Format(@"?username={0}&password={1}", Uri.EscapeDataString(strUserName ?? ""), Uri.EscapeDataString(strUserPassword ?? ""));
            string strDataUri = "http://www.frame-gallery.example/social-galleries/index.php/login2/" + strData;

            WebClient webClient = new WebClient();

            //然后想webclient对象添加控件上传事件的处理事项
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted2);
            //开始连接服务器，取得返回值
            webClient.OpenReadAsync(new Uri(strDataUri, UriKind.Absolute));
        }

        /// <summary>
        /// Handles the login reply. The exact text success continues into saveJpeg; any other text
        /// marks login as needed; a transport error shows its message.
        /// </summary>
        void webClient_OpenReadCompleted2(object sender, OpenReadCompletedEventArgs e)
        {

            if (e.Error == null)
            {
                // show the reply
                StreamReader reader = new StreamReader(e.Result);
                string result = reader.ReadToEnd();
                reader.Dispose();
                
                // The comparison is exact, so any extra whitespace or different case counts as a
                // failure.
                if (result == "success")
                {
                    saveJpeg();
                    
                }
                else
                {
                    _bIsNeedLogin = true;
                    // Before the signup link has been opened, the failure shows the tips text, and
                    // ShowLoginUI follows after the timer or a click. After that, the login dialog
                    // opens straight away.
                    if (_bIsConnectHttp == true)
                    {
                        string strTips = ((App)Application.Current)._ResourcesStrins.strLoginTips;
                        showMessageBox(strTips);
                    }
                    else
                    {
                        ShowLoginUI();
                    }
                }
            }
            else
            {
                showMessageBox(e.Error.Message);
            }
        }

        /// <summary>
        /// An accepted dialog clears the need to log in; a cancelled one keeps it, so the next
        /// message timeout or click reopens the dialog.
        /// </summary>
        private void loginDialog_Closed(object sender, EventArgs args)
        {
            if ((sender as Login).DialogResult == true)
            {
                _bIsNeedLogin = false;
            }
            else
            {                
                _bIsNeedLogin = true;
            }
        }

        /// <summary>
        /// Credentials from the last Loading call; Connect reuses them even when the stored file
        /// has no usable content.
        /// </summary>
        string strUserName = "";
        string strPassword = "";
        /// <summary>
        /// 资料保存时调用，进行登入操作前，需要登入一次，已确定账号登入的cookie
        /// </summary>
        private void Loading()
        {
            #region 讀取帳號密碼
            // Reads Data.txt from isolated storage, creating it if it is missing. The expected
            // layout is Username=value;Password=value; and Connect runs with whatever was parsed.
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                iso.GetFileNames();
                IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream("Data.txt", FileMode.OpenOrCreate, iso);
                StreamReader strReader = new StreamReader(isoStream);                
                string strValue = strReader.ReadToEnd();
                // A file no longer than the Username= prefix counts as empty, and Connect runs
                // with the current field values.
                if (strValue.Length <= "Username=".Length)
                {
                    Connect(strUserName, strPassword);
                    isoStream.Dispose();
                    isoStream.Close();
                    iso.Dispose();
                    return;
                }
                int iIndex = strValue.IndexOf(';');
                if (iIndex == -1)
                {
                    Connect(strUserName, strPassword);
                    isoStream.Dispose();
                    isoStream.Close();
                    iso.Dispose();
                    return;
                }
                // For "Username=ab;Password=cd;" the first ';' is at 11, so the name is
                // Substring(9, 2) = "ab". The remainder "Password=cd;" has ';' at 11, so the
                // password is Substring(9, 2) = "cd".
                strUserName = strValue.Substring("Username=".Length, iIndex - "Username=".Length);
                string str1 = strValue.Substring(iIndex + 1);
                int iIndex1 = str1.IndexOf(';');
                if (iIndex1 == -1)
                {
                    Connect(strUserName, strPassword);
                    isoStream.Dispose();
                    isoStream.Close();
                    iso.Dispose();
                    return;
                }

                strPassword = str1.Substring("Password=".Length, iIndex1 - "Password=".Length);

                isoStream.Dispose();
                isoStream.Close();
                iso.Dispose();
            }
            #endregion
            
            // The login request is asynchronous; the rest of the save path continues in
            // webClient_OpenReadCompleted2.
            Connect(strUserName, strPassword);
        }

        /// <summary>
        /// Builds the framed image at the photo's full resolution for the save, then puts the
        /// working state back to preview size so later frame or size changes stay at preview scale.
        /// </summary>
        private void saveJpeg()
        {
            if (_bIsUse == false)
            {
                return;
            }

            if (_bitmapimage == null)
            {
                return;
            }

            if (FrameListBox.SelectedIndex == -1)
                return;

            // The working size becomes the original pixel size, and the rate is computed from it:
            // a 1600x900 photo gives (3.2 + 1.8) / 2 = 2.5.
            _dCurElementSourWidth = _bitmapimage.PixelWidth;
            _dCurElementSourHeight = _bitmapimage.PixelHeight;
            _adjustFrameHeightRate = (_dCurElementSourWidth / 500 + _dCurElementSourHeight / 500) / 2;

            _frameHeightRate = _frameSizeRate * _adjustFrameHeightRate;
            _wbCurSource = new WriteableBitmap(_bitmapimage);
            _wbCurSource.Invalidate();
            // Rebuilds _BorderImageSourWbitmapAddFrame at full resolution; this is the canvas
            // functionDialog_Closed saves.
            UpdateFrameData(strImageFrameDataPath[FrameListBox.SelectedIndex]);
            ShowImageFrame(strImageFramePath[FrameListBox.SelectedIndex]);

            // Uses the adjustWidth and adjustHeight left by the most recent AdjustSourceBitmapSize
            // call to restore the preview-scale rate and working size.
            _adjustFrameHeightRate = (adjustWidth / 500 + adjustHeight / 500
            ) / 2;

            _frameHeightRate = _frameSizeRate * _adjustFrameHeightRate;
            _dCurElementSourWidth = adjustWidth;
            _dCurElementSourHeight = adjustHeight;
            Image imageFrame = new Image();
            imageFrame.Source = _bitmapimage;
            imageFrame.Width = adjustWidth;
            imageFrame.Height = adjustHeight;
            imageFrame.Stretch = Stretch.Fill;
            // _wbCurSource is rebuilt at preview size from the full-resolution photo.
            _wbCurSource = new WriteableBitmap(imageFrame, null);
            _wbCurSource.Invalidate();

            // Width-to-height ratio at preview size, passed to the options window.
            double rate = _dCurElementSourWidth / _dCurElementSourHeight;

            // 開啟 FunctionSetDialog
            FunctionSetWindow functionDialog = new FunctionSetWindow(rate);
            functionDialog.Show();
            // The file is written in functionDialog_Closed once this window closes.
            functionDialog.Closed += new EventHandler(functionDialog_Closed);
        }
        #endregion
    }
}
