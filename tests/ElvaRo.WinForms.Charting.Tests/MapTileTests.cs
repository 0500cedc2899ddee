using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Maps;
using Xunit;

namespace ElvaRo.WinForms.Charting.Tests
{
	// The map's tile layer through the chart as examples/WinFormsChartExample's map job puts it on a
	// form: a tile cache folder, a street layer, Fit, then the frames.
	public class MapTileTests
	{
		[Fact]
		public void TileLayer_TilesInTheCacheFolder_LoadFromItWithoutAServerCall()
		{
			// Behind the licence gate, with no HERE key, the layer asks for the two zoom-5 tiles of the
			// fitted world view (x16, y15 and y16); the tile workers read them from the folder under
			// the cache's names (<zoom>\_tilecache_<y>_<x>.png).
			string folder = Path.Combine(Path.GetTempPath(), "maptiles-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "5"));
			try
			{
				foreach (int y in new[] { 15, 16 })
					using (Bitmap tile = new Bitmap(256, 256))
						tile.Save(Path.Combine(folder, "5", "_tilecache_" + y + "_16.png"), ImageFormat.Png);

				using (Form form = new Form { ClientSize = new Size(900, 600) })
				using (LightningChart chart = new LightningChart())
				{
					ChartJobTests.SetLicensed(chart);
					chart.Dock = DockStyle.Fill;
					form.Controls.Add(chart);
					chart.ActiveView = ActiveView.ViewXY;
					Map map = chart.ViewXY.Maps;
					map.TileCacheFolder = folder;
					TileLayer layer = new TileLayer(map) { Type = TileLayer.LayerType.Street, CacheImages = true };
					map.TileLayers.Add(layer);
					map.Fit();
					form.Show();

					DateTime end = DateTime.Now.AddSeconds(10);
					while (layer.CacheFetchCount < 2 && DateTime.Now < end)
					{
						Application.DoEvents();
						chart.Refresh();
						System.Threading.Thread.Sleep(50);
					}

					Assert.Equal(2, layer.CacheFetchCount);
					Assert.Equal(0, layer.MapQuestServerCallCount);
					foreach (int y in new[] { 15, 16 })
					{
						Tile tile = (Tile)layer.m_hashTiles[Tile.CalculateKey(16, y, 5)];
						Assert.Equal(Tile.TileLoadStatus.Loaded, tile.m_tileLoadStatus);
						Assert.NotNull(tile.m_bitmapData);
					}
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
