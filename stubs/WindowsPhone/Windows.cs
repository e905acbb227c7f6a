// Stand-in for the phone runtime's System.Windows (no Windows Phone SDK can be had here): the application,
// the element base classes, the input events and the UI thread's dispatcher, with only the members that the
// app and its XAML use.
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public class DependencyObject
    {
        public Dispatcher Dispatcher => Dispatcher.UI;
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1.0;

        public event EventHandler<MouseEventArgs> MouseEnter;
        public event EventHandler<MouseButtonEventArgs> MouseLeftButtonDown;
        public event EventHandler<MouseButtonEventArgs> MouseLeftButtonUp;

        // A touch on the screen: contact, press, release.
        internal void Touch()
        {
            MouseEnter?.Invoke(this, new MouseEventArgs());
            MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs());
            MouseLeftButtonUp?.Invoke(this, new MouseButtonEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        // The x:Name scope, held by the element whose XAML was loaded.
        internal Dictionary<string, object> names;

        public string Name { get; set; }

        public object FindName(string name)
        {
            return names != null && names.TryGetValue(name, out object found) ? found : null;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        // Raised for an exception that escaped the UI thread's work; true if a handler marked it handled.
        internal bool OnUnhandledException(Exception ex)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Input
{
    public class MouseEventArgs : EventArgs
    {
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
    }
}

namespace System.Windows.Threading
{
    // The one UI thread's queue of work: all app code runs there, in the order it was queued.
    public sealed class Dispatcher
    {
        internal static readonly Dispatcher UI = new Dispatcher();

        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private bool running;

        public void BeginInvoke(Action a)
        {
            queue.Add(a);
        }

        // Runs the queued work on the calling thread, which becomes the UI thread, until Shutdown; or until an
        // exception escapes and Application.UnhandledException leaves it unhandled, which ends the app and
        // is returned.
        internal Exception Run()
        {
            running = true;
            while (running)
            {
                Action work = queue.Take();
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    if (!Application.Current.OnUnhandledException(ex))
                        return ex;
                }
            }
            return null;
        }

        internal void Shutdown()
        {
            BeginInvoke(() => running = false);
        }
    }
}
