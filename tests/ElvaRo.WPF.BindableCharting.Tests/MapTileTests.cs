using ElvaRo.WPF.BindableCharting.Maps;
using Xunit;

namespace ElvaRo.WPF.BindableCharting.Tests
{
    // The Web Mercator tile grid that TileLayer fetches its tiles by (TileLayer.cs:777-789, 1089-1113, 1352)
    // and TileCacheWriter walks. (TileToWorldPos returns a SeriesPoint, which needs PresentationCore.)
    public class MapTileTests
    {
        [Fact]
        public void WorldPositionsMapToTheirTilesClampedToTheGrid()
        {
            Assert.Equal(4, Tile.MaxTileCount(2));

            var centre = Tile.WorldToTilePos(0, 0, 1);
            Assert.Equal(1, centre.X);
            Assert.Equal(1, centre.Y);

            var northEast = Tile.WorldToTilePos(45, 60, 3);
            Assert.Equal(5, northEast.X);
            Assert.Equal(2, northEast.Y);

            // Beyond the grid: clamped to 0..2^zoom (one past the last index, callers clip it).
            var southEast = Tile.WorldToTilePos(180, -89.9, 2);
            Assert.Equal(4, southEast.X);
            Assert.Equal(4, southEast.Y);
            var northWestOut = Tile.WorldToTilePos(-200, 89.9, 2);
            Assert.Equal(0, northWestOut.X);
            Assert.Equal(0, northWestOut.Y);
        }
    }
}
