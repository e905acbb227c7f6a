/*
 * Page code-behind that fills its single text block with fixed about text: the app name, a credit
 * for the public-domain translation used, and where to find support.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace IChingWP7
{
    public partial class InfoPage : PhoneApplicationPage
    {
        // Constructor
        public InfoPage()
        {
            InitializeComponent();

            // The leading newline leaves a blank line above the text.
            textInfo.Text = "\n" +
                              "I Ching v1.0 by Northwind Apps\n" +
                              "(C) NorthwindApps/Sam Sample, 2011\n" +
                              "\n" +
                              "The translation of the I Ching used in this application is the translation by James Legge (1815-1897), now in the public domain.\n" +
                              "\n" +
                              "For more information and support, visit\n" +
                              " http://www.northwindapps.example";
        }
    }
}
