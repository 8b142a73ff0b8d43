/*
 * Checks how MarkerLocal keeps its GPS text, the parts typed one by one and the display strings in
 * step, how its id and row number are shown, and how it is built from a MarkerCloud.
 */
using MarkerDatabase.Models;
using Xunit;

namespace MarkerDatabase.Tests
{
    public class MarkerLocalTests
    {
        [Fact]
        public void GpsPartsEnteredOneByOneBuildSignedFixedWidthText()
        {
            MarkerLocal m = new MarkerLocal();
            // A new marker's longitude display starts with E.
            Assert.Equal("E", m.gpsdlzka2);

            // Each part keeps the sign that the letter set.
            m.gpsdz = "W";
            // Degrees are padded to three digits and the minute parts not yet set to zeros, so
            // "17" gives -017000000.
            m.gpsds = "17";
            Assert.Equal("-017000000", m.gpsdlzka);
            m.gpsdm = "30";
            Assert.Equal("-017300000", m.gpsdlzka);
            // "5" lands in the last four places as 0005, the ten-thousandths of a minute.
            m.gpsdt = "5";
            Assert.Equal("-017300005", m.gpsdlzka);
            m.gpssz = "S";
            m.gpsss = "48";
            Assert.Equal("-048000000", m.gpssirka);
            m.gpssm = "9";
            Assert.Equal("-048090000", m.gpssirka);
            m.gpsst = "2500";
            Assert.Equal("-048092500", m.gpssirka);

            // 17 + 30.0005/60 = 17.5000083…, expected as 17.50001; the display puts the letter
            // first and a comma before the minute fraction.
            Assert.Equal(-17.50001, Tools.VratGps(m.gpsdlzka));
            Assert.Equal(-48.15417, Tools.VratGps(m.gpssirka));
            Assert.Equal("W 017°30,0005", m.gpsdlzka2);
            Assert.Equal("S 048°09,2500", m.gpssirka2);
        }

        [Fact]
        public void MarkerIdShowsInDashedPairsAndRowNumberPadsToFourDigits()
        {
            MarkerLocal m = new MarkerLocal { markerid = "AB12CD34EF", rn = 7 };
            Assert.Equal("AB-12-CD-34-EF", m.mide);
            Assert.Equal("0007", m.rownumber);
            Assert.Equal(7, m.rn);

            // Setting mide drops the dashes and upper-cases the id; a three-letter id shows with
            // no dashes.
            m.mide = "0a-1b-2c-3d-4e";
            Assert.Equal("0A1B2C3D4E", m.markerid);
            m.markerid = "ABC";
            Assert.Equal("ABC", m.mide);
        }

        [Fact]
        public void CloudMarkerNumericCoordinatesReplaceTheText()
        {
            // Set gpslong and gpslat override the text: -48.25 is 48 degrees 15.0000 minutes,
            // giving -048150000; without them the text is kept.
            MarkerCloud withNumbers = new MarkerCloud { gpsdlzka = "+001000000", gpssirka = "+002000000", gpslong = 17.5m, gpslat = -48.25m };
            MarkerLocal m = new MarkerLocal(withNumbers);
            Assert.Equal("+017300000", m.gpsdlzka);
            Assert.Equal("-048150000", m.gpssirka);

            MarkerLocal kept = new MarkerLocal(new MarkerCloud { gpsdlzka = "+001000000", gpssirka = "+002000000" });
            Assert.Equal("+001000000", kept.gpsdlzka);
            Assert.Equal("+002000000", kept.gpssirka);
        }
    }
}
