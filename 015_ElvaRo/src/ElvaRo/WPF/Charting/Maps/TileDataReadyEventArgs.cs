// TileDataReadyEventArgs: Tile raises its TileReady event with it and TileProvider.tile_TileReady reads AddToCache
// and Tile.
namespace ElvaRo.WPF.Charting.Maps
{
    /// <summary>
    /// Tile data ready event arguments.
    /// </summary>
    class TileDataReadyEventArgs : ChartEventArgs
    {
        internal bool AddToCache;
        internal Tile Tile;
    }
}
