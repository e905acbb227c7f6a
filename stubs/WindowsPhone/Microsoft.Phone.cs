// Stand-in for the phone runtime's Microsoft.Phone and Microsoft.Devices: the frame that navigates between
// the app's pages, the application service's lifetime events, and the vibration motor.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// Navigates between pages with a back stack and raises the launch and close events; vibration
    /// only writes a line. Here Navigate shows the page and raises OnNavigatedTo and Navigated
    /// before it returns, unlike the phone's frame, which navigates asynchronously.
    /// </summary>
    public class PhoneApplicationPage : Page
    {
    }

    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack => backStack.Count > 0;

        // Opens the page whose XAML file the URI names, such as "/HexagramPage.xaml?h=1110003", with the
        // query string after '?'.
        public bool Navigate(Uri source)
        {
            string[] parts = source.OriginalString.Split('?', 2);
            Type type = XamlLoader.ClassOf(Application.Current.GetType().Assembly, parts[0]);
            if (type == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(source));
                return false;
            }
            var page = (PhoneApplicationPage)Activator.CreateInstance(type);
            page.NavigationContext = new NavigationContext(parts.Length > 1 ? parts[1] : "");
            page.NavigationService = new NavigationService(this);
            if (Content is PhoneApplicationPage previous)
                backStack.Push(previous);
            Show(page);
            return true;
        }

        public void GoBack()
        {
            Show(backStack.Pop());
        }

        private void Show(PhoneApplicationPage page)
        {
            Content = page;
            page.OnNavigatedTo(new NavigationEventArgs());
            Navigated?.Invoke(this, new NavigationEventArgs());
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
#pragma warning disable CS0067 // the phone here never sends the app to the background
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
#pragma warning restore CS0067

        internal void OnLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void OnClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }
}

namespace Microsoft.Devices
{
    // The device's vibration motor: it only says that it vibrated and for how long.
    public class VibrateController
    {
        public static VibrateController Default { get; } = new VibrateController();

        public void Start(TimeSpan duration)
        {
            // The phone's controller vibrates the motor for the duration; this stub only writes
            // this line to standard output.
            Console.WriteLine("(vibrates " + duration.TotalMilliseconds + " ms)");
        }
    }
}
