// Stand-in for the Silverlight plug-in: creates the application, raises Startup, shows RootVisual (raising
// Loaded) and runs one dispatcher thread, on which it turns typed lines into a user's clicks and typing.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using StbImageWriteSharp;

namespace Plugin
{
    /// <summary>The one dispatcher thread: WebClient completions and DispatcherTimer ticks are posted here.</summary>
    internal class Dispatcher : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();

        public override void Post(SendOrPostCallback d, object state) => _work.Add(() => d(state));

        public bool RunOne(int iTimeout)
        {
            if (!_work.TryTake(out Action action, iTimeout))
                return false;
            Program.Run(action);
            return true;
        }
    }

    internal static class Program
    {
        private static readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
        private static Application _app;

        private static void Main(string[] args)
        {
            new Thread(() =>
            {
                for (string strLine; (strLine = Console.ReadLine()) != null;)
                    _lines.Add(strLine);
                _lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            FileDialog.ReadLine = () => _lines.TryTake(out string strPath, -1) ? strPath : "";

            Dispatcher dispatcher = new Dispatcher();
            SynchronizationContext.SetSynchronizationContext(dispatcher);
            Type appType = Assembly.Load(args.Length > 0 ? args[0] : "PhotoFrame").GetTypes().First(t => t.IsSubclassOf(typeof(Application)));
            Run(() =>
            {
                _app = (Application)Activator.CreateInstance(appType);
                _app.RaiseStartup();
                (_app.RootVisual as FrameworkElement)?.RaiseLoaded();
            });

            DateTime holdUntil = DateTime.MinValue;
            while (true)
            {
                if (dispatcher.RunOne(0))
                    continue;
                if (DateTime.Now < holdUntil || !_lines.TryTake(out string strLine))
                {
                    if (_lines.IsCompleted && DateTime.Now >= holdUntil)
                        return;
                    dispatcher.RunOne(10);
                    continue;
                }

                string[] words = strLine.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (words[0] == "quit")
                    return;
                if (words[0] == "wait" && words.Length > 1 && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double dSeconds))
                    holdUntil = DateTime.Now.AddSeconds(dSeconds);
                else
                    Run(() => Execute(words));
            }
        }

        internal static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                e = e is TargetInvocationException ? e.InnerException : e;
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
        }

        private static void Execute(string[] words)
        {
            if (words[0] == "show")
            {
                foreach (UIElement root in Roots())
                    foreach ((UIElement element, int iDepth) in Visible(root, 0))
                        Console.WriteLine(new string(' ', iDepth * 2) + Describe(element));
                return;
            }

            UIElement target = words.Length < 2 ? null : Roots().SelectMany(root => Visible(root, 0)).Select(visible => visible.Item1)
                .FirstOrDefault(e => (e as FrameworkElement)?.Name == words[1] || (e as ButtonBase)?.Content as string == words[1]);
            string strArgument = words.Length > 2 ? words[2] : "";
            if (target == null)
                Console.WriteLine("no element " + (words.Length > 1 ? words[1] : "named"));
            else if (target is Control control && !control.IsEnabled)
                Console.WriteLine(words[1] + " is disabled");
            else if (words[0] == "click" && target is ButtonBase button)
                button.PerformClick();
            else if (words[0] == "click")
                target.RaiseMouseLeftButtonUp();
            else if (words[0] == "type")
            {
                target.RaiseGotFocus();
                if (target is PasswordBox passwordBox)
                    passwordBox.Password = strArgument;
                else
                    ((TextBox)target).Text = strArgument;
                target.RaiseLostFocus();
            }
            else if (words[0] == "select")
                ((Selector)target).SelectedIndex = int.Parse(strArgument);
            else if (words[0] == "slide")
                ((Slider)target).Value = double.Parse(strArgument, CultureInfo.InvariantCulture);
            else if (words[0] == "snap")
                Snap((BitmapSource)((Image)target).Source, strArgument);
            else
                Console.WriteLine("unknown command " + words[0]);
        }

        /// <summary>The open ChildWindows, top-most first, then the page.</summary>
        private static IEnumerable<UIElement> Roots()
        {
            return ChildWindow.OpenWindows.AsEnumerable().Reverse().Append(_app?.RootVisual).Where(root => root != null);
        }

        private static IEnumerable<(UIElement, int)> Visible(UIElement element, int iDepth)
        {
            if (element.Visibility == Visibility.Collapsed)
                return Enumerable.Empty<(UIElement, int)>();
            return new[] { (element, iDepth) }.Concat(element.LogicalChildren.SelectMany(child => Visible(child, iDepth + 1)));
        }

        private static string Describe(UIElement element)
        {
            string strText = element.GetType().Name + ((element as FrameworkElement)?.Name is string strName ? " " + strName : "");
            if (element is ChildWindow window)
                strText += " Title=\"" + window.Title + "\"";
            if (element is TextBox textBox)
                strText += " Text=\"" + textBox.Text + "\"";
            if (element is PasswordBox passwordBox)
                strText += " Password=\"" + new string('*', passwordBox.Password.Length) + "\"";
            if (element is ButtonBase button)
                strText += " Content=\"" + button.Content + "\"";
            if (element is CheckBox checkBox)
                strText += " IsChecked=" + checkBox.IsChecked;
            if (element is Slider slider)
                strText += " Value=" + slider.Value.ToString(CultureInfo.InvariantCulture);
            if (element is Selector selector)
                strText += " Items=[" + string.Join(", ", selector.Items.Select(item => item is UIElement ? item.GetType().Name : item)) + "] SelectedIndex=" + selector.SelectedIndex;
            if (element is Control control && !control.IsEnabled)
                strText += " disabled";
            return strText;
        }

        /// <summary>Writes the bitmap to a PNG file.</summary>
        private static void Snap(BitmapSource bitmap, string strPath)
        {
            if (bitmap == null)
            {
                Console.WriteLine("no bitmap shown");
                return;
            }
            using (Stream stream = File.Create(strPath))
                new ImageWriter().WritePng(bitmap.ToRgba(), bitmap.PixelWidth, bitmap.PixelHeight, ColorComponents.RedGreenBlueAlpha, stream);
            Console.WriteLine("snapped " + strPath);
        }
    }
}
