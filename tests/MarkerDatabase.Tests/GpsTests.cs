/*
 * Checks that Tools and MDBFunctions agree, each turning GPS text into degrees and back, for
 * positive and negative values and for unreadable input.
 */
using MarkerDatabase.Converters;
using Xunit;

namespace MarkerDatabase.Tests
{
    /// <summary>
    /// The GPS text "+DDDMMTTTT" (sign, degrees, minutes, ten-thousandths of a minute) and degrees,
    /// in both places the program converts them.
    /// </summary>
    public class GpsTests
    {
        [Fact]
        public void GpsTextAndDegreesConvertBothWays()
        {
            // +017300000 is 17 degrees and 30.0000 minutes, so 17 + 30/60 = 17.5.
            Assert.Equal(17.5, Tools.VratGps("+017300000"));
            Assert.Equal("+017300000", Tools.DajSMdes(17.5));
            Assert.Equal(17.5, MDBFunctions.VratGps("+017300000"));
            Assert.Equal("+017300000", MDBFunctions.DajSMdes(17.5));
        }

        [Fact]
        public void MinusSignMeansNegativeDegrees()
        {
            // 48 degrees 09.2500 minutes is 48 + 9.25/60 = 48.154166…, expected rounded to five
            // places as 48.15417.
            Assert.Equal(-48.15417, Tools.VratGps("-048092500"));
            Assert.Equal("-048092500", Tools.DajSMdes(-48.1541666667));
            Assert.Equal(-48.15417, MDBFunctions.VratGps("-048092500"));
            Assert.Equal("-048092500", MDBFunctions.DajSMdes(-48.1541666667));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("+01730")]
        [InlineData("+0A7300000")]
        public void ShortOrGarbledTextGivesZero(string gps)
        {
            // Text that is too short, or has a letter among the digits, gives 0 rather than an
            // exception.
            Assert.Equal(0, Tools.VratGps(gps));
            Assert.Equal(0, MDBFunctions.VratGps(gps));
        }
    }
}
