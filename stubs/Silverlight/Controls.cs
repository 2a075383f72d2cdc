// Stand-in for Silverlight's System.Windows.Controls: the controls that PhotoFrame's pages and code use.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Browser;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
        internal override IEnumerable<UIElement> LogicalChildren => Content is UIElement element ? new[] { element } : base.LogicalChildren;
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
        internal override IEnumerable<UIElement> LogicalChildren => Content != null ? new[] { Content } : base.LogicalChildren;
    }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
        internal override IEnumerable<UIElement> LogicalChildren => Children;
    }

    public class Grid : Panel { }
    public class StackPanel : Panel { }
    public class WebBrowser : FrameworkElement { }

    public class Border : FrameworkElement
    {
        public UIElement Child { get; set; }
        internal override IEnumerable<UIElement> LogicalChildren => Child != null ? new[] { Child } : base.LogicalChildren;
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; } = Stretch.Uniform;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        protected virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }

        internal void PerformClick() => OnClick();
    }

    public class Button : ButtonBase { }

    public class CheckBox : ButtonBase
    {
        public bool? IsChecked { get; set; } = false;

        protected override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public class HyperlinkButton : ButtonBase
    {
        public Uri NavigateUri { get; set; }
        public string TargetName { get; set; }

        protected override void OnClick()
        {
            base.OnClick();
            HtmlPage.Window.Navigate(NavigateUri, TargetName);
        }
    }

    public class TextChangedEventArgs : RoutedEventArgs { }
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextBox : Control
    {
        private string _strText = "";
        public event TextChangedEventHandler TextChanged;

        public string Text
        {
            get { return _strText; }
            set
            {
                if (_strText == value)
                    return;
                _strText = value;
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }
    }

    public class PasswordBox : Control
    {
        public string Password { get; set; } = "";
    }

    public class SelectionChangedEventArgs : RoutedEventArgs { }
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class Selector : Control
    {
        private int _iSelectedIndex = -1;
        public List<object> Items { get; } = new List<object>();
        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return _iSelectedIndex; }
            set
            {
                if (value < -1 || value >= Items.Count)
                    throw new ArgumentOutOfRangeException(nameof(value));
                if (_iSelectedIndex == value)
                    return;
                _iSelectedIndex = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }
    }

    public class ListBox : Selector { }
    public class ComboBox : Selector { }

    public class Slider : Control
    {
        private double _dValue;
        public double Maximum { get; set; } = 10;
        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        public double Value
        {
            get { return _dValue; }
            set
            {
                double dOld = _dValue;
                _dValue = Math.Max(0, Math.Min(Maximum, value));
                if (_dValue != dOld)
                    ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(dOld, _dValue));
            }
        }
    }

    /// <summary>A modal window over the page; setting DialogResult closes it.</summary>
    public class ChildWindow : ContentControl
    {
        internal static readonly List<ChildWindow> OpenWindows = new List<ChildWindow>();
        private bool? _bDialogResult;
        public object Title { get; set; }
        public event EventHandler Closed;

        public bool? DialogResult
        {
            get { return _bDialogResult; }
            set
            {
                _bDialogResult = value;
                if (OpenWindows.Remove(this))
                    Closed?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Show()
        {
            OpenWindows.Add(this);
        }
    }

    /// <summary>The host's file dialogs: each prints a prompt and takes the next typed line as the path.</summary>
    public abstract class FileDialog
    {
        internal static Func<string> ReadLine = Console.ReadLine;
        public string Filter { get; set; }
        protected string _strPath;

        public bool? ShowDialog()
        {
            Console.WriteLine(GetType().Name + " (" + Filter + "): type a path, or an empty line to cancel");
            _strPath = ReadLine();
            return !string.IsNullOrEmpty(_strPath);
        }
    }

    public class OpenFileDialog : FileDialog
    {
        public bool Multiselect { get; set; }
        public FileInfo File => new FileInfo(_strPath);
    }

    public class SaveFileDialog : FileDialog
    {
        public Stream OpenFile() => System.IO.File.Create(_strPath);
    }
}
