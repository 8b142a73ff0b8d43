using Microsoft.Maps.MapControl.WPF;

namespace Azure.Maps.WPF
{
    /// <summary>
    /// Map control of the map page. PageMapa uses only the members it has as a Map.
    /// </summary>
    public class AzureMapsControl : Map
    {
    }
}
