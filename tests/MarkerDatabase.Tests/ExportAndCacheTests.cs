/*
 * Checks three unrelated pieces: the KML Placemark made from a local marker, the password kept in
 * the user cache, and the Azure Maps tile address.
 */
using System.Globalization;
using System.Text;
using Azure.Maps.WPF;
using MarkerDatabase.Models;
using Xunit;

namespace MarkerDatabase.Tests
{
    public class ExportAndCacheTests
    {
        [Fact]
        public void KmlPlacemarkFallsBackToRowNumberAndWritesDotsUnderAnyCulture()
        {
            CultureInfo before = CultureInfo.CurrentCulture;
            try
            {
                // sk-SK writes decimals with a comma, so the expected dots show the coordinates
                // are written without regard to culture.
                CultureInfo.CurrentCulture = new CultureInfo("sk-SK");
                // A marker id of only spaces counts as missing, so the name falls back to the row
                // number; the GPS texts give 17.5 and 48.25, written longitude first as KML orders
                // them, then altitude 0.
                Placemark p = new Placemark(new MarkerLocal { markerid = "   ", rownumber = "0003", gpsdlzka = "+017300000", gpssirka = "+048150000" });
                Assert.Equal("0003", p.name);
                Assert.Equal("17.5,48.25,0", p.Point.coordinates);
                Assert.Equal("AB12", new Placemark(new MarkerLocal { markerid = "AB12 ", rownumber = "0003" }).name);
                Assert.Equal("0004", new Placemark(new MarkerLocal { rownumber = "0004" }).name);
            }
            finally
            {
                CultureInfo.CurrentCulture = before;
            }
        }

        [Fact]
        public void CachedPasswordRoundTripsAndIsEmptyWhenNothingIsStored()
        {
            UserCache u = new UserCache { heslo2 = "tajné heslo" };
            // The stored bytes differ from the plain UTF-8 of the password, yet heslo2 gives it
            // back; a cache with nothing stored reads as an empty string, not null.
            Assert.NotEqual(Encoding.UTF8.GetBytes("tajné heslo"), u.heslos);
            Assert.Equal("tajné heslo", u.heslo2);
            Assert.Equal("", new UserCache().heslo2);
        }

        [Fact]
        public void TileAddressHoldsZoomXAndYBesideKeyTilesetAndLanguage()
        {
            string uri = new AzureMapsTileSource("KEY1", "microsoft.base.road", "sk-SK").GetUri(3, 5, 7).ToString();
            // GetUri takes x, y and zoom in that order, so 3, 5, 7 come out as x=3, y=5 and
            // zoom=7.
            Assert.Contains("tilesetId=microsoft.base.road&zoom=7&x=3&y=5&subscription-key=KEY1", uri);
            Assert.Contains("language=sk-SK", uri);
        }
    }
}
