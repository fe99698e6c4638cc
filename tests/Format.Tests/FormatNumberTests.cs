/*
 * Checks that Format.FormatNumber writes a comma between thousands and a point before decimals
 * even when the thread's culture is German.
 */
using System.Globalization;
using System.Threading;
using Xunit;

namespace FactoryTests
{
    public class FormatNumberTests
    {
        [Fact]
        public void GroupsThousandsWithCommaWhateverTheCulture()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            Assert.Equal("1,234.50", global::Format.FormatNumber(1234.5m));
        }
    }
}
