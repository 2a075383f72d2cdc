// Stand-in for Silverlight's System.Windows: the application, elements and event arguments that PhotoFrame uses.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Resources;

namespace System.Windows
{
    public class Application
    {
        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public event StartupEventHandler Startup;

        public Application()
        {
            Current = this;
        }

        internal void RaiseStartup()
        {
            Startup?.Invoke(this, new StartupEventArgs());
        }

        /// <summary>Opens a content file that ships beside the application's assembly.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string strDirectory = Path.GetDirectoryName(Current.GetType().Assembly.Location);
            string strPath = Path.Combine(strDirectory, uriResource.OriginalString.TrimStart('/'));
            return File.Exists(strPath) ? new StreamResourceInfo(File.OpenRead(strPath), null) : null;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);
    public class StartupEventArgs : EventArgs { }
    public class RoutedEventArgs : EventArgs { }
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public class ExceptionRoutedEventArgs : RoutedEventArgs { }

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            NewValue = newValue;
        }

        public T NewValue { get; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public enum Visibility { Visible, Collapsed }

    /// <summary>Nothing here lays elements out, so a margin is taken and not kept.</summary>
    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom)
        {
        }
    }

    public class UIElement
    {
        public Visibility Visibility { get; set; }
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseButtonEventHandler MouseRightButtonDown;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        internal virtual IEnumerable<UIElement> LogicalChildren => Enumerable.Empty<UIElement>();

        /// <summary>A click that no control takes: MouseLeftButtonUp here, then on each parent until handled.</summary>
        internal void RaiseMouseLeftButtonUp()
        {
            MouseButtonEventArgs e = new MouseButtonEventArgs();
            for (UIElement element = this; element != null && !e.Handled; element = (element as FrameworkElement)?.Parent)
                element.MouseLeftButtonUp?.Invoke(element, e);
        }

        internal void RaiseGotFocus() => GotFocus?.Invoke(this, new RoutedEventArgs());
        internal void RaiseLostFocus() => LostFocus?.Invoke(this, new RoutedEventArgs());
    }

    public class FrameworkElement : UIElement
    {
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public string Name { get; set; }
        public Thickness Margin { get; set; }
        public FrameworkElement Parent { get; internal set; }
        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            return Descendants(this).FirstOrDefault(element => (element as FrameworkElement)?.Name == name);
        }

        internal static IEnumerable<UIElement> Descendants(UIElement element)
        {
            return new[] { element }.Concat(element.LogicalChildren.SelectMany(Descendants));
        }

        internal void RaiseLoaded()
        {
            foreach (FrameworkElement element in Descendants(this).OfType<FrameworkElement>())
                element.Loaded?.Invoke(element, new RoutedEventArgs());
        }
    }
}
