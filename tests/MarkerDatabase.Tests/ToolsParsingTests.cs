/*
 * Checks Tools' text parsers for decimals, dates and times, including what they give for text they
 * cannot read.
 */
using System;
using System.Globalization;
using Xunit;

namespace MarkerDatabase.Tests
{
    public class ToolsParsingTests
    {
        [Theory]
        [InlineData("en-US")]
        [InlineData("sk-SK")]
        public void DecimalReadsDotAndCommaAlike(string culture)
        {
            CultureInfo before = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo(culture);
                // Both separators read as 3.5 under either culture; empty text gives null from
                // ConvertS2Dn, unreadable text 0 from ConvertS2D.
                Assert.Equal(3.5m, Tools.ConvertS2D("3.5"));
                Assert.Equal(3.5m, Tools.ConvertS2D("3,5"));
                Assert.Null(Tools.ConvertS2Dn(""));
                Assert.Equal(0m, Tools.ConvertS2D("x"));
            }
            finally
            {
                CultureInfo.CurrentCulture = before;
            }
        }

        [Fact]
        public void DateReadsTheDayFirst()
        {
            // 03.04 reads as day 3 of month 4, day before month; unreadable text gives null.
            Assert.Equal(new DateTime(2026, 4, 3), Tools.ConvertS2dt("03.04.2026"));
            Assert.Null(Tools.ConvertS2dt("not a date"));
        }

        [Fact]
        public void TimeReadsDotAsColon()
        {
            // The dot stands for the colon, so 8.30 reads as 8 hours 30 minutes on the fixed base
            // day the test expects.
            Assert.Equal(new DateTime(1900, 1, 1, 8, 30, 0), Tools.ConvertString2time("8.30"));
        }
    }
}
