using ElvaRo.WPF.ChartingMVVM.Maps;
using Xunit;

namespace ElvaRo.WPF.ChartingMVVM.Tests
{
    // The Web Mercator tile grid the tile layer (TileLayer.cs:786-798, 1098) and
    // TileCacheWriter find their tiles by, and the tile's own corners (Tile.cs:347-348).
    public class MapTileTests
    {
        [Fact]
        public void PositionFallsInTheTileWhoseCornersHoldIt()
        {
            var tile = Tile.GetTileIndexs(24.94, 60.17, 10);
            Assert.Equal(582, tile.X);
            Assert.Equal(296, tile.Y);
            var northWest = Tile.GetLonLat(tile.X, tile.Y, 10);
            var southEast = Tile.GetLonLat(tile.X + 1, tile.Y + 1, 10);
            Assert.InRange(24.94, northWest.X, southEast.X);
            Assert.InRange(60.17, southEast.Y, northWest.Y);

            // Beyond the grid the indices are clamped to 0..2^zoom.
            var outside = Tile.GetTileIndexs(200, -89.99, 2);
            Assert.Equal(4, outside.X);
            Assert.Equal(4, outside.Y);
            Assert.Equal(0, Tile.GetTileIndexs(-200, 89.99, 2).Y);
        }
    }
}
