/*
 * Supplies Azure Maps raster tile addresses to the WPF map control. The constructor fills the key,
 * tileset and language into the template once and stores the result as UriFormat. GetUri then
 * fills x, y and zoom for each tile the control requests.
 */
using System;
using Microsoft.Maps.MapControl.WPF;

namespace Azure.Maps.WPF
{
    public class AzureMapsTileSource : TileSource
    {
        private const string AzureMapsTileUrl = "https://atlas.microsoft.com/map/tile?api-version=2024-04-01&tilesetId={tilesetId}&zoom={z}&x={x}&y={y}&subscription-key={AzureMapsKey}&view=Auto&tileSize=256&language={language}";
        private string AzureMapsKey = string.Empty;
        public AzureMapsTileSource(string azureMapsKey, string tilesetId, string cultureCode = "en-US")
            : base()
        {
            AzureMapsKey = azureMapsKey;
            base.UriFormat = AzureMapsTileUrl
                                .Replace("{AzureMapsKey}", AzureMapsKey)
                                .Replace("{tilesetId}", tilesetId)
                                .Replace("{language}", cultureCode);
        }
        /// <summary>
        /// Works on the already filled UriFormat, so the placeholders set by the constructor are in
        /// place before any tile is requested.
        /// </summary>
        public override Uri GetUri(int x, int y, int zoomLevel)
        {
            return new Uri(UriFormat.Replace("{x}", x.ToString())
                .Replace("{y}", y.ToString())
                .Replace("{z}", zoomLevel.ToString()));
        }
    }
}
