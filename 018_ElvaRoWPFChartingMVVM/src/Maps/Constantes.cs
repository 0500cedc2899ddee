// Constantes: the map tile server address formats (Tile.GetMapUrl2/GetMapUrl: string.Format(format, server, zoom,
// tileX, tileY, apiKey)) for the street (normal.day) and satellite tile requests.
namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    internal static class Constantes
    {
        internal const string tileServerString = "https://{0}.base.maps.ls.hereapi.com/maptile/2.1/maptile/newest/normal.day/{1}/{2}/{3}/512/png8?apiKey={4}";

        internal const string tileServerStringSatellite = "https://{0}.aerial.maps.ls.hereapi.com/maptile/2.1/maptile/newest/satellite.day/{1}/{2}/{3}/512/png8?apiKey={4}";
    }
}
