/*
 * Checks the hexagram table against its lookup and its line texts. Each of the 64 rows is found at
 * its own index, and each line's reading names NINE for a yang (1) line or SIX for a yin (0) line.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace IChingWP7.Tests
{
    public class LookUpTests
    {
        [Fact]
        public void EachPatternIsFoundAtItsRowAndMatchesTheNineOrSixOfItsLineTexts()
        {
            for (int i = 0; i < 64; i++)
            {
                int[] row = IchingDescLegge.HEXAGRAMS[i];
                Assert.Equal(i, IchingDescLegge.findHexgramNo(row[0], row[1], row[2], row[3], row[4], row[5]));
                for (int line = 0; line < 6; line++)
                {
                    // Line 0 (the bottom) is column 5; its text is the moving-line reading 0.
                    string text = IchingDescLegge.getHexagramMovingLine(i, line);
                    Assert.StartsWith((line + 1) + ".", text);
                    Assert.Equal(row[5 - line] == 1 ? "NINE" : "SIX", Regex.Match(text, "NINE|SIX").Value);
                }
            }
        }

        [Fact]
        public void AValueOtherThanZeroOrOneFindsNoHexagram()
        {
            // A 2 in any position matches no row, so the lookup gives -1.
            Assert.Equal(-1, IchingDescLegge.findHexgramNo(1, 1, 1, 2, 1, 1));
        }
    }
}
