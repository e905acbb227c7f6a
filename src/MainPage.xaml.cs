/*
 * Runs the casting screen. A first tap on the symbol starts two timers, and each of six further
 * taps records one line before the result goes to HexagramPage. One timer cycles the nine symbol
 * images on the UI thread. The other timer flips lineDivided and rerolls movingLine every 20 ms,
 * so the state at the moment of each tap decides that line. symNo doubles as the idle flag,
 * because it is 0 only after stopAnimation.
 */
using System;
using Microsoft.Phone.Controls;
using System.Windows.Input;
using Microsoft.Devices;
using System.Threading;
using System.Windows.Controls;
using System.Windows;

namespace IChingWP7
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Line values stored in hexagram, which HexagramPage also compares against.
        /// </summary>
        public const int YIN = 0;
        public const int YANG = 1;

        /// <summary>
        /// Number of the symbol image currently shown; 0 means no throw is running.
        /// </summary>
        private int symNo;
        private Timer animationTimer = null;
        private Timer throwTimer = null;
        /// <summary>
        /// Flipped every 20 ms and read at a tap: true records YIN, false records YANG.
        /// </summary>
        private bool lineDivided = false;
        /// <summary>
        /// Rerolled to 0 to 5 on each flip; the value left when the sixth line is recorded is the
        /// one sent on.
        /// </summary>
        private int movingLine;
        private int[] hexagram;
        /// <summary>
        /// Lines recorded in the current throw, from 0 to 6.
        /// </summary>
        private int lineNo;
        /// <summary>
        /// Set while a tap is being handled, so that another tap arriving meanwhile is ignored.
        /// </summary>
        private bool working;

        private System.Random random = new System.Random();

        // Constructor
        public MainPage()
        {
            InitializeComponent();

            resetTopText();
        }

        private void resetTopText()
        {
            PageTitle.Text = "Focus on your question while trying NOT to wish for a specific answer.\n" +
                             "Then tap the symbol below 7 times.";
        }

        /// <summary>
        /// Runs on a timer thread every 100 ms. It cycles 1 to 8 and never returns to 0, so 0 stays
        /// reserved for idle. symNo and the visibility change only through the Dispatcher, and a tick
        /// still under way when stopAnimation disposed the timer does nothing.
        /// </summary>
        public void AnimateSymbol(Object state)
        {
            MainPage mp = (MainPage)state;

            mp.Dispatcher.BeginInvoke(() =>
                                      {
                                          if (animationTimer == null) { return; }

                                          if (symNo == 8)
                                          {
                                              symNo = 1;
                                          }
                                          else
                                          {
                                              symNo++;
                                          }

                                          mp.showSymbolNo(symNo);
                                      });
        }
        /// <summary>
        /// Runs on a timer thread rather than through the Dispatcher, and touches no UI.
        /// </summary>
        public void ShuffleStick(Object state)
        {
            lineDivided ^= true;
            movingLine = random.Next(6);
        }

        /// <summary>
        /// Shows the one image whose number matches and hides the other eight, then records the
        /// number; a value outside 0 to 8 hides all nine.
        /// </summary>
        public void showSymbolNo(int symNo)
        {
            iching0.Visibility = (symNo == 0) ? Visibility.Visible : Visibility.Collapsed;
            iching1.Visibility = (1 == symNo) ? Visibility.Visible : Visibility.Collapsed;
            iching2.Visibility = (2 == symNo) ? Visibility.Visible : Visibility.Collapsed;
            iching3.Visibility = (3 == symNo) ? Visibility.Visible : Visibility.Collapsed;
            iching4.Visibility = (4 == symNo) ? Visibility.Visible : Visibility.Collapsed;
            iching5.Visibility = (5 == symNo) ? Visibility.Visible : Visibility.Collapsed;
            iching6.Visibility = (6 == symNo) ? Visibility.Visible : Visibility.Collapsed;
            iching7.Visibility = (7 == symNo) ? Visibility.Visible : Visibility.Collapsed;
            iching8.Visibility = (8 == symNo) ? Visibility.Visible : Visibility.Collapsed;
            this.symNo = symNo;
        }
        private void startAnimation()
        {
            // Stopping first keeps an earlier pair of timers from running alongside the new ones.
            stopAnimation();
            movingLine = random.Next(6);
            hexagram = new int[6];
            animationTimer = new Timer(AnimateSymbol, this, 0, 100);


            // A due time of 0 starts both timers at once.
            throwTimer = new Timer(ShuffleStick, this, 0, 20);
            

        }
        private void stopAnimation()
        {
            if (animationTimer != null)
            {
                animationTimer.Dispose();
                animationTimer = null;
            }

            if (throwTimer != null)
            {
                throwTimer.Dispose();
                throwTimer = null;
            }

            // Returning to image 0 also resets symNo to 0, so the next tap starts a new throw.
            showSymbolNo(0);
        }

        private void ichingSymbol_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (working) { return; }

            info.Visibility = Visibility.Collapsed;
            VibrateController.Default.Start(TimeSpan.FromMilliseconds(20));

            // The first tap only starts the timers and records nothing, which is why the prompt
            // asks for 7 taps in all.
            if (symNo == 0)
            {
                working = true;

                lineNo = 0;
                startAnimation();
            }
            else
            {
                working = true;
                hexagram[lineNo] = lineDivided ? YIN : YANG;
                lineNo++;

                if (lineNo == 6)
                {
                    stopAnimation();
                    resetTopText();
                    info.Visibility = Visibility.Visible;
                    string hex = hexagram[0].ToString() +
                                 hexagram[1].ToString() +
                                 hexagram[2].ToString() +
                                 hexagram[3].ToString() +
                                 hexagram[4].ToString() +
                                 hexagram[5].ToString() + movingLine.ToString();
                    this.NavigationService.Navigate(new Uri("/HexagramPage.xaml?h="+hex, UriKind.Relative));
                    working = false;
                    return;
                }
            }
            // After the starting tap lineNo is 0, so this reads 6 more; each recorded line lowers
            // the count by one.
            PageTitle.Text = "Tap the symbol " + (6 - lineNo).ToString() + " more times";
            working = false;
        }

        private void canvas1_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void info_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        private void info_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Navigation happens when the pointer enters info; info is hidden during a throw and shown
        /// again when the throw ends.
        /// </summary>
        private void info_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            VibrateController.Default.Start(TimeSpan.FromMilliseconds(20));
            this.NavigationService.Navigate(new Uri("/InfoPage.xaml", UriKind.Relative));
        }

    }
}
