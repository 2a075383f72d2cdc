// Stand-in for the smaller Silverlight namespaces that PhotoFrame uses: Shapes, Threading, Input, Browser,
// Resources, and Ink and Media.Animation (named by a using only).
using System.IO;
using System.Threading;
using System.Windows.Media;

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement
    {
        public Brush Fill { get; set; }
    }
}

namespace System.Windows.Threading
{
    /// <summary>Ticks arrive on the thread that started it, as the plug-in's dispatcher does.</summary>
    public class DispatcherTimer
    {
        private Timer _timer;
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            if (_timer != null)
                return;
            SynchronizationContext context = SynchronizationContext.Current;
            Timer timer = null;
            timer = new Timer(state => context.Post(data =>
            {
                if (_timer == timer)
                    Tick?.Invoke(this, EventArgs.Empty);
            }, null), null, Interval, Interval);
            _timer = timer;
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}

namespace System.Windows.Input
{
    public class MouseButtonEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    /// <summary>There is no browser here: a navigation is printed.</summary>
    public class HtmlWindow
    {
        public void Navigate(Uri navigateToUri, string target)
        {
            Console.WriteLine("navigate " + navigateToUri + " " + target);
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType)
        {
            Stream = stream;
        }

        public Stream Stream { get; }
    }
}

namespace System.Windows.Ink
{
    /// <summary>Placeholder: MainPage names this namespace in a using and calls nothing of it.</summary>
    public class StrokeCollection { }
}

namespace System.Windows.Media.Animation
{
    /// <summary>Placeholder: MainPage names this namespace in a using and calls nothing of it.</summary>
    public class Storyboard { }
}
