using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.Maps.Configuration;
using Xunit;

namespace ElvaRo.WPF.ChartingMVVM.Tests
{
    // The map import: MapConverter's conversion worker reads the shape files with
    // ShapeFileReader.ReadCachedShp, then triangulates each area for the map file. (The writer,
    // MapConverter.Encoder, takes a WPF ContentControl and does not load under Mono.)
    public class MapImportTests
    {
        static readonly PointDouble2D[] LShape =
        {
            new PointDouble2D(0, 0), new PointDouble2D(2, 0), new PointDouble2D(2, 1), new PointDouble2D(1, 1),
            new PointDouble2D(1, 2), new PointDouble2D(0, 2), new PointDouble2D(0, 0),
        };

        [Fact]
        public void ConversionReadsEachAreaWithItsNameAndTheLayerBounds()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mvvm-import")).FullName;
            string shp = MapFiles.WritePolygons(dir,
                new[] { new double[] { 0, 0, 10, 10 }, new double[] { 20, 5, 30, 15 }, new double[] { 40, 40, 50, 50 } },
                new[] { "NAME", "KIND" }, new[] { new[] { "Alpha", "a" }, new[] { "Beta", "b" }, new[] { "Gone", "x" } },
                new[] { false, false, true });

            // The configuration as MapConverter.UseConfiguration builds it for one land layer.
            var config = new MapConfiguration { m_strFileName = shp };
            config.m_listLayers.Add(new LayerConfiguration
            {
                m_strName = "areas", m_layerType = MapLayer.LayerType.Land,
                m_layerData = new PolygonConfiguration { m_iNameFieldIndex = 0, m_iColor1 = 7 },
            });
            var reader = new ShapeFileReader();
            Assert.True(reader.ReadCachedShp(config));

            // The deleted .dbf record is skipped, so only two areas are read.
            var areas = reader.polygonLayers[0];
            Assert.Equal(new[] { "Alpha", "Beta" }, areas.Select(a => a.itemName));
            Assert.All(areas, a => Assert.Equal(7, a.indexOfAttribute));
            Assert.Equal(new[] { 0.0, 0, 0, 10, 10, 10, 10, 0, 0, 0 }, areas[0].polygon.parts[0].SelectMany(p => new[] { p.X, p.Y }));
            Assert.Equal(new[] { 0f, 30f, 0f, 15f }, new[] { reader.LongitudeMin, reader.LongitudeMax, reader.LatitudeMin, reader.LatitudeMax });
        }

        [Fact]
        public void AnAreaAfterANullShapeIsReadWithItsOwnName()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mvvm-nullshape")).FullName;
            string shp = MapFiles.WritePolygons(dir, new[] { null, new double[] { 20, 5, 30, 15 } },
                new[] { "NAME" }, new[] { new[] { "Empty" }, new[] { "Beta" } }, new[] { false, false });

            var config = new MapConfiguration { m_strFileName = shp };
            config.m_listLayers.Add(new LayerConfiguration
            {
                m_strName = "areas", m_layerType = MapLayer.LayerType.Land,
                m_layerData = new PolygonConfiguration { m_iNameFieldIndex = 0, m_iColor1 = 7 },
            });
            var reader = new ShapeFileReader();
            Assert.True(reader.ReadCachedShp(config));

            // The null shape stands for the first row and gives no area; the square keeps "Beta".
            var areas = reader.polygonLayers[0];
            Assert.Equal(new[] { "Beta" }, areas.Select(a => a.itemName));
            Assert.Equal(20.0, areas[0].polygon.parts[0][0].X);
        }

        [Fact]
        public void ConcaveRingIsCutIntoTrianglesThatCoverItOnceInEitherOrientation()
        {
            var converter = new MapConverter(true);
            foreach (var ring in new[] { LShape, LShape.Reverse().ToArray() })
            {
                var triangles = new List<PointDouble2D>();
                Assert.True(converter.Triangulate(ring, triangles, out bool clockwise));
                Assert.Equal(ring == LShape, clockwise);
                Assert.Equal(12, triangles.Count);
                double area = 0;
                for (int i = 0; i < triangles.Count; i += 3)
                {
                    PointDouble2D a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                    area += Math.Abs((b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X)) / 2;
                }
                Assert.Equal(3, area, 9);
            }
        }

        [Fact]
        public void PointCountsAsInsideAnAreaWithinTwoKilometresOfItsCorner()
        {
            Assert.True(ShapeFileReader.IsPointInPolygon(new PointDouble2D(0.5, 1.5), LShape));
            Assert.False(ShapeFileReader.IsPointInPolygon(new PointDouble2D(1.5, 1.5), LShape));
            Assert.True(ShapeFileReader.IsPointInPolygon(new PointDouble2D(1.01, 1.01), LShape));
            Assert.False(ShapeFileReader.IsPointInPolygon(new PointDouble2D(1.05, 1.05), LShape));
        }
    

        [Fact]
        public void StockSeriesData_SameDayDifferentTime_CollapsesInHashSet()
        {
            var morning = new StockSeriesData(new DateTime(2020, 3, 2, 9, 30, 0), 10, 11, 12, 9, 100, 0);
            var evening = new StockSeriesData(new DateTime(2020, 3, 2, 16, 0, 0), 10, 11, 12, 9, 100, 0);
            Assert.True(morning.Equals(evening));
            var set = new HashSet<StockSeriesData> { morning, evening };
            Assert.Single(set);
        }
    }
}
