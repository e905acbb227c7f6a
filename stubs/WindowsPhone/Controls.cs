// Stand-in for the phone runtime's System.Windows.Controls and System.Windows.Navigation: the elements the
// app's XAML names and the page's navigation members, with no layout or rendering.
using System.Collections.Generic;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        /// <summary>
        /// In this stub, Children is a plain list that sets no parent, unlike the runtime's
        /// UIElementCollection.
        /// </summary>
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class UserControl : ContentControl
    {
    }

    public class Page : UserControl
    {
        public NavigationContext NavigationContext { get; internal set; }
        public NavigationService NavigationService { get; internal set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }
    }

    public class TextBlock : FrameworkElement
    {
        /// <summary>
        /// In this stub, Text starts as null, unlike the runtime's TextBlock, whose Text defaults
        /// to an empty string.
        /// </summary>
        public string Text { get; set; }
    }

    public class Image : FrameworkElement
    {
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }

    public sealed class NavigationContext
    {
        // query: the URI's part after '?', such as "h=1110003".
        internal NavigationContext(string query)
        {
            foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=', 2);
                QueryString[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : "";
            }
        }

        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }

    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }
    }
}
