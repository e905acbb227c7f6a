/*
 * Code-behind for a page whose constructor only loads its XAML-defined layout, with no other
 * logic.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace IChingWP7
{
    public partial class AboutPage : PhoneApplicationPage
    {
        // Constructor
        public AboutPage()
        {
            InitializeComponent();
        }
    }
}
