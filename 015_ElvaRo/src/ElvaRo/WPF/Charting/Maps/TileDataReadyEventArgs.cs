// TileDataReadyEventArgs: joined from 016_ElvaRo/src/WPF/BindableCharting/Maps/EventsArgsMaps.cs (the 016_ElvaRo flavour's copy);
// Tile raises its TileReady event with it and TileProvider.tile_TileReady reads AddToCache and Tile. 015 and 023 hold none.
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
