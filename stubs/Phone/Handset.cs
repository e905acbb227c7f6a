// Stand-in for the phone itself: it runs the app on the runtime's UI thread, starts it as the phone does,
// touches what is on the screen, presses Back, and shows the screen as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using IChingWP7;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Phone
{
    public sealed class Handset
    {
        private readonly TextWriter screen;
        private readonly ManualResetEventSlim ended = new ManualResetEventSlim();
        private PhoneApplicationService service;

        public Handset(TextWriter screen)
        {
            this.screen = screen;
        }

        public App App { get; private set; }

        // The exception that escaped the app's code and ended it, if one did.
        public Exception Failure { get; private set; }

        public bool Running => !ended.IsSet;

        public PhoneApplicationPage Page => App.RootFrame.Content as PhoneApplicationPage;

        // Starts the UI thread, then on it the app: App, /MainPage.xaml, Launching; and shows the screen.
        public void Start()
        {
            new Thread(() =>
            {
                Failure = Dispatcher.UI.Run();
                ended.Set();
            }) { IsBackground = true, Name = "UI" }.Start();
            Invoke(() =>
            {
                App = new App();
                App.RootFrame.NavigationFailed += (sender, e) => screen.WriteLine("(no page at " + e.Uri + ")");
                App.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
                service = App.ApplicationLifetimeObjects.OfType<PhoneApplicationService>().Single();
                service.OnLaunching();
                Show();
            });
        }

        // One command: "tap NAME", "back", "go URI" or an empty line; then the screen is shown.
        public void Command(string line)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0] : "";
            string argument = words.Length > 1 ? words[1].Trim() : "";
            bool close = false;
            Invoke(() =>
            {
                if (command == "tap")
                    Tap(argument);
                else if (command == "go")
                    App.RootFrame.Navigate(new Uri(argument, UriKind.Relative));
                else if (command == "back" && App.RootFrame.CanGoBack)
                    App.RootFrame.GoBack();
                else if (command == "back")
                    close = true;
                else if (command != "")
                    screen.WriteLine("(commands: tap NAME, back, go URI, or an empty line)");
                if (!close)
                    Show();
            });
            if (close)
                Close();
        }

        // The Back key on the first page, or the end of input: Closing, then the UI thread ends.
        public void Close()
        {
            if (!Running)
                return;
            Invoke(() => service.OnClosing());
            Dispatcher.UI.Shutdown();
            ended.Wait();
        }

        // Runs work on the UI thread and waits until it is done, or until the app has ended.
        private void Invoke(Action work)
        {
            var done = new ManualResetEventSlim();
            Dispatcher.UI.BeginInvoke(() =>
            {
                work();
                done.Set();
            });
            WaitHandle.WaitAny(new[] { done.WaitHandle, ended.WaitHandle });
        }

        // A touch on the first visible element whose x:Name starts with name.
        private void Tap(string name)
        {
            FrameworkElement target = Visible(Page).OfType<FrameworkElement>()
                .FirstOrDefault(element => element.Name != null && element.Name.StartsWith(name));
            if (target == null)
                screen.WriteLine("(nothing named " + name + " to tap)");
            else
                target.Touch();
        }

        // The screen: the current page's visible text, and its visible images by name, with opacity below 1.
        private void Show()
        {
            screen.WriteLine("===== " + Page?.GetType().Name);
            if (App.RootVisual == null)
                return;
            foreach (UIElement element in Visible(Page))
            {
                if (element is TextBlock text && !string.IsNullOrEmpty(text.Text))
                    screen.WriteLine(text.Text);
                else if (element is Image image)
                    screen.WriteLine(image.Opacity < 1 ? $"[{image.Name} {image.Opacity:0.0}]" : $"[{image.Name}]");
            }
        }

        private static IEnumerable<UIElement> Visible(UIElement element)
        {
            if (element == null || element.Visibility != Visibility.Visible)
                yield break;
            yield return element;
            IEnumerable<object> children = element is Panel panel ? panel.Children
                : element is ContentControl control ? new[] { control.Content }
                : Array.Empty<object>();
            foreach (object child in children)
                foreach (UIElement visible in Visible(child as UIElement))
                    yield return visible;
        }
    }
}
