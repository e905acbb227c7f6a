/*
 * Shows a cast hexagram passed in the page's query string, drawing its six lines and fading them
 * in. OnNavigatedTo parses the seven-digit value into the line array and the moving-line index.
 * updateHexagram then picks one image per line through fixLine, starts a 100 ms timer, and fills
 * the title, description and moving-line text from IchingDescLegge. The timer callback AnimateStep
 * moves its work onto the UI thread and raises the opacities until the last line is opaque, and
 * then killTimer stops it. The hexImages array and stickAnimateCount are shared between
 * updateHexagram and the timer ticks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Threading;

namespace IChingWP7
{
    public partial class HexagramPage : PhoneApplicationPage
    {
        /// <summary>
        /// Six line values in query-string digit order, each MainPage.YIN or another value that is
        /// treated as yang.
        /// </summary>
        private int[] hexagram;
        /// <summary>
        /// Index, 0 to 5, of the one line drawn with its moving image.
        /// </summary>
        private int movingLine;
        private Timer animateTimer;
        /// <summary>
        /// The visible image chosen for each line; AnimateStep fades exactly these.
        /// </summary>
        private Image[] hexImages;
        /// <summary>
        /// Ticks completed since the fade began; line n starts fading only once this count reaches
        /// n.
        /// </summary>
        private int stickAnimateCount = 0;

        // Constructor
        public HexagramPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Disposing and nulling the timer lets updateHexagram start a fresh one, and a repeated
        /// call then does nothing.
        /// </summary>
        protected void killTimer()
        {
            if (animateTimer != null)
            {
                animateTimer.Dispose();
                animateTimer = null;
            }
        }

        public void AnimateStep(Object state)
        {
            double stepSize = 0.1;
            HexagramPage p = (HexagramPage)state;

            p.Dispatcher.BeginInvoke(() =>
            {
                for (int n = 5; n >= 0; n--)
                {
                    if (stickAnimateCount >= n)
                    {
                        if (hexImages[n].Opacity < 1.0)
                        {
                            hexImages[n].Opacity += stepSize;
                        }

                        if ((n >= 5) && (hexImages[n].Opacity >= 1.0))
                        {
                            killTimer();
                        }
                    }
                }

                stickAnimateCount++;
            });

        }

        private void updateHexagram()
        {
            hexImages = new Image[6];

            for (int n = 0; n < 6; n++)
            {
                // Every chosen image starts fully transparent so the fade can bring it in.
                hexImages[n] = fixLine(n, hexagram[n], (n == movingLine), 0.0);
            }

            stickAnimateCount = 0;
            killTimer();
            animateTimer = new Timer(AnimateStep, this, 0, 100);


            // The lookup receives the lines in reverse index order, with index 5 first.
            int found = IchingDescLegge.findHexgramNo(hexagram[5],
                                                      hexagram[4],
                                                      hexagram[3],
                                                      hexagram[2],
                                                      hexagram[1],
                                                      hexagram[0]);

            PageTitle.Text = IchingDescLegge.getHexagramTitle(found);
            textHexDesc.Text = IchingDescLegge.getHexagramDesc(found);
            textMovingLine.Text = "Moving line: " + IchingDescLegge.getHexagramMovingLine(found, movingLine);
        }

        /// <summary>
        /// Hides all four images for line n, then shows the one matching its value and moving flag;
        /// any value other than MainPage.YIN selects a yang image.
        /// </summary>
        private Image fixLine(int n, int yinyang, bool moving, double initialOpacity = 0.0)
        {
            Image yin = (Image)FindName("yin" + n.ToString());
            Image yang = (Image)FindName("yang" + n.ToString());
            Image yin_moving = (Image)FindName("yin" + n.ToString() + "moving");
            Image yang_moving = (Image)FindName("yang" + n.ToString() + "moving");

            yin.Visibility = Visibility.Collapsed;
            yang.Visibility = Visibility.Collapsed;
            yin_moving.Visibility = Visibility.Collapsed;
            yang_moving.Visibility = Visibility.Collapsed;
            Image retval;

            if (yinyang == MainPage.YIN)
            {
                if (moving) { 
                    retval = yin_moving;      
                 } else { 
                    retval = yin;           
                }
            }
            else
            {
                if (moving) { 
                    retval = yang_moving;     
                } else { 
                    retval = yang;    
                }
            }
            retval.Opacity = initialOpacity;
            retval.Visibility = Visibility.Visible;
            return retval;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            String x= "";
            NavigationContext.QueryString.TryGetValue("h", out x);

            if ((x != null) && (x.Length>=7))
            {
                hexagram = new int[6];
                hexagram[0] = Int32.Parse(x[0].ToString());
                hexagram[1] = Int32.Parse(x[1].ToString());
                hexagram[2] = Int32.Parse(x[2].ToString());
                hexagram[3] = Int32.Parse(x[3].ToString());
                hexagram[4] = Int32.Parse(x[4].ToString());
                hexagram[5] = Int32.Parse(x[5].ToString());
                movingLine = Int32.Parse(x[6].ToString());
                updateHexagram();
            }
        }
    }
}
