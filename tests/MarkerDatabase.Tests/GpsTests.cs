using MarkerDatabase;
using Xunit;

namespace MarkerDatabase.Tests
{
    public class GpsTests
    {
        [Fact]
        public void GpsTextAndDegreesConvertBothWays()
        {
            Assert.Equal(17.5, Tools.VratGps("+017300000"));
            Assert.Equal("+017300000", Tools.DajSMdes(17.5));
        }
    }
}
