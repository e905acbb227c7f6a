using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Phone;
using Xunit;

// One app runs per process: the tests take turns, each with its own app on the stand-in phone.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IChingWP7.Tests
{
    public sealed class JobTests : IDisposable
    {
        private readonly StringWriter screen = new StringWriter();
        private readonly Handset phone;

        public JobTests()
        {
            // The app's timers tick on the thread pool, which the test runner's own waiting threads may
            // otherwise hold up for longer than a pause between two taps.
            ThreadPool.SetMinThreads(16, 16);
            phone = new Handset(screen);
            phone.Start();
        }

        public void Dispose()
        {
            phone.Close();
        }

        /// <summary>
        /// Gives the text of the page's TextBlock with that x:Name; if the name is missing,
        /// FindName gives null and this line throws a NullReferenceException.
        /// </summary>
        private string Text(string name)
        {
            return ((TextBlock)phone.Page.FindName(name)).Text;
        }

        // The first tap starts the shuffle; each later tap records the line shown at that moment.
        private void Tap(int times)
        {
            for (int tap = 0; tap < times; tap++)
            {
                phone.Command("tap iching");
                // Command waits only for the tap's own work on the UI thread, so this pause leaves
                // the app's timer ticks time to run before the next tap.
                Thread.Sleep(150);
            }
        }

        // The one shown image of each line, bottom (0) first.
        private Image[] ShownLines()
        {
            // Each of the six lines has four images: yin, yang and their moving forms. Single
            // fails the test unless exactly one of them is visible.
            return Enumerable.Range(0, 6)
                .Select(n => new[] { "yin" + n, "yang" + n, "yin" + n + "moving", "yang" + n + "moving" }
                    .Select(name => (Image)phone.Page.FindName(name))
                    .Single(image => image.Visibility == Visibility.Visible))
                .ToArray();
        }

        [Fact]
        public void Start_ShowsTheMainPageAskingForSevenTaps()
        {
            Assert.IsType<MainPage>(phone.Page);
            Assert.Same(phone.App.RootFrame, phone.App.RootVisual);
            Assert.EndsWith("Then tap the symbol below 7 times.", Text("PageTitle"));
            Assert.Contains("[iching0]", screen.ToString());
        }

        [Fact]
        public void Cast_SevenTapsOpenTheReadingOfTheCastLines()
        {
            Tap(1);
            Assert.Equal("Tap the symbol 6 more times", Text("PageTitle"));
            Assert.Equal(Visibility.Collapsed, ((Image)phone.Page.FindName("info")).Visibility);
            Tap(1);
            Assert.Equal("Tap the symbol 5 more times", Text("PageTitle"));
            Tap(5);

            Assert.IsType<HexagramPage>(phone.Page);
            // h holds six line digits, bottom line first, where 1 is yang and 0 is yin, followed
            // by the index 0 to 5 of the moving line.
            string h = phone.Page.NavigationContext.QueryString["h"];
            Assert.Matches("^[01]{6}[0-5]$", h);
            int[] digits = h.Select(c => c - '0').ToArray();
            // findHexgramNo takes the top line first, so the digits go in reverse; for h=1110003
            // it gets 0,0,0,1,1,1.
            int found = IchingDescLegge.findHexgramNo(digits[5], digits[4], digits[3], digits[2], digits[1], digits[0]);
            Assert.Equal(IchingDescLegge.getHexagramTitle(found), Text("PageTitle"));
            Assert.Equal(IchingDescLegge.getHexagramDesc(found), Text("textHexDesc"));
            Assert.Equal("Moving line: " + IchingDescLegge.getHexagramMovingLine(found, digits[6]), Text("textMovingLine"));
        }

        [Fact]
        public void Cast_AnAnimationTickLeftRunningAfterTheSixthTapDoesNotSpoilTheNextCast()
        {
            Tap(7);
            phone.Command("back");
            // A timer tick that was already under way when the sixth tap disposed the timers.
            var page = (MainPage)phone.Page;
            page.AnimateSymbol(page);
            // An empty command only shows the screen, but it runs behind any work already queued
            // on the UI thread, so that work is done before the tap.
            phone.Command("");
            Tap(1);

            // A failure on the UI thread would end the app; its text becomes the assertion
            // message.
            Assert.True(phone.Running, phone.Failure?.ToString());
            Assert.Equal("Tap the symbol 6 more times", Text("PageTitle"));
        }

        [Fact]
        public void Read_ShowsTheHexagramOfTheGivenLinesAndItsMovingLine()
        {
            phone.Command("go /HexagramPage.xaml?h=1110003");

            Assert.StartsWith("XI. ", Text("PageTitle"));
            Assert.StartsWith("In Thai ", Text("textHexDesc"));
            Assert.StartsWith("Moving line: 4. The fourth SIX", Text("textMovingLine"));
            // With h=1110003 the three bottom lines are yang and the fourth is yin, and the final
            // digit 3 makes that fourth line, index 3, the moving one.
            Assert.Equal(new[] { "yang0", "yang1", "yang2", "yin3moving", "yin4", "yin5" }, ShownLines().Select(image => image.Name));
        }

        [Fact]
        public void Read_AllSixLinesFadeInToFullOpacity()
        {
            phone.Command("go /HexagramPage.xaml?h=0101105");
            Image[] lines = ShownLines();
            // Just after opening, every line is still fading in; the loop then polls for up to
            // five seconds until all six reach opacity 1.
            Assert.All(lines, line => Assert.True(line.Opacity < 1));

            DateTime deadline = DateTime.UtcNow.AddSeconds(5);
            while (lines.Any(line => line.Opacity < 1) && DateTime.UtcNow < deadline)
                Thread.Sleep(100);

            Assert.All(lines, line => Assert.True(line.Opacity >= 1, line.Name + " stays at " + line.Opacity));
        }

        [Fact]
        public void Read_AnHShorterThanSevenLeavesThePageEmpty()
        {
            phone.Command("go /HexagramPage.xaml?h=111000");

            Assert.IsType<HexagramPage>(phone.Page);
            // A six-character h fills nothing in, so the TextBlocks keep their initial null text.
            Assert.Null(Text("PageTitle"));
            Assert.Null(Text("textMovingLine"));
        }

        [Fact]
        public void Read_AnHWithAnythingButDigitsEndsTheApp()
        {
            phone.Command("go /HexagramPage.xaml?h=11x0003");

            // The letter makes parsing throw a FormatException on the UI thread. Nothing marks it
            // handled, so the dispatcher stops and Handset keeps the exception as Failure.
            Assert.False(phone.Running);
            Assert.IsType<FormatException>(phone.Failure);
        }

        [Fact]
        public void Info_TouchingTheInfoImageOpensTheCredits()
        {
            phone.Command("tap info");

            Assert.IsType<InfoPage>(phone.Page);
            Assert.Contains("translation by James Legge", Text("textInfo"));
        }

        [Fact]
        public void About_OpensByItsUri()
        {
            phone.Command("go /AboutPage.xaml");

            Assert.IsType<AboutPage>(phone.Page);
            Assert.EndsWith("I CHING\nabout\n", screen.ToString().ReplaceLineEndings("\n"));
        }

        [Fact]
        public void Back_ReturnsToANewCastAndClosesTheAppOnTheFirstPage()
        {
            Tap(7);
            phone.Command("back");

            Assert.IsType<MainPage>(phone.Page);
            Assert.EndsWith("Then tap the symbol below 7 times.", Text("PageTitle"));
            Assert.Equal(Visibility.Visible, ((Image)phone.Page.FindName("info")).Visibility);

            Tap(7);
            Assert.IsType<HexagramPage>(phone.Page);

            // The first back returns to MainPage; the second has no page to go back to, so it
            // closes the app without a failure.
            phone.Command("back");
            phone.Command("back");
            Assert.False(phone.Running);
            Assert.Null(phone.Failure);
        }
    }
}
