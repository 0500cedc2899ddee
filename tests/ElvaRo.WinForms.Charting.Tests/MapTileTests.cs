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

		[Fact]
		public void TileCacheWriter_WritesEachTileOfItsAreaUnderTheCacheNames()
		{
			// With its key, the writer asks the HERE aerial server (the test's App.config points it at
			// the tile server stand-in on 127.0.0.1:8766) for the four zoom-1 tiles of the box and writes
			// each to <folder>\HERE\Satellite\<zoom>\_tilecache_<y>_<x>.png, where the disk cache reads.
			string tiles = Path.Combine(Path.GetTempPath(), "tileserver-" + Guid.NewGuid().ToString("N"));
			string cache = Path.Combine(Path.GetTempPath(), "tilecache-" + Guid.NewGuid().ToString("N"));
			try
			{
				for (int x = 0; x < 2; x++)
				{
					Directory.CreateDirectory(Path.Combine(tiles, "satellite.day", "1", x.ToString()));
					for (int y = 0; y < 2; y++)
						using (Bitmap tile = new Bitmap(16, 16))
							tile.Save(Path.Combine(tiles, "satellite.day", "1", x.ToString(), y + ".png"), ImageFormat.Png);
				}
				string[] written = { "_tilecache_0_0.png", "_tilecache_1_0.png", "_tilecache_0_1.png", "_tilecache_1_1.png" };
				using (TileServer.TileServer server = new TileServer.TileServer(tiles, 8766))
				{
					server.Start();
					TileCacheWriter writer = new TileCacheWriter(cache) { HEREApiKey = "key" };
					Assert.True(writer.StartWriting(-10, 10, -10, 10, 1, 1, TileLayer.LayerType.Satellite));
					DateTime end = DateTime.Now.AddSeconds(10);
					while (!Array.TrueForAll(written, name => File.Exists(Path.Combine(cache, "HERE", "Satellite", "1", name))) && DateTime.Now < end)
						System.Threading.Thread.Sleep(50);
					writer.StopWriting();
				}
				Assert.All(written, name => Assert.True(File.Exists(Path.Combine(cache, "HERE", "Satellite", "1", name)), name));
			}
			finally
			{
				Directory.Delete(tiles, true);
				if (Directory.Exists(cache))
					Directory.Delete(cache, true);
			}
		}

		[Fact]
		public void ShapefileReader_ReadFileAsync_LineLayerFromConfiguration_ReadsTheLine()
		{
			// A one-line polyline shapefile and its dBASE table (NAME, WIDTH "  2.5"), converted from
			// a saved configuration as MapConverter's worker does.
			string shp = Path.Combine(Path.GetTempPath(), "lines-" + Guid.NewGuid().ToString("N") + ".shp");
			string dbf = Path.ChangeExtension(shp, ".dbf");
			try
			{
				Action<BinaryWriter, int> writeBE = (w, v) => { w.Write((byte)(v >> 24)); w.Write((byte)(v >> 16)); w.Write((byte)(v >> 8)); w.Write((byte)v); };
				using (BinaryWriter w = new BinaryWriter(File.Create(shp)))
				{
					writeBE(w, 9994);
					for (int i = 0; i < 5; i++) writeBE(w, 0);
					writeBE(w, 50 + 4 + 40); // file length in 16-bit words
					w.Write(1000); w.Write(3); // version, polyline
					for (int i = 0; i < 8; i++) w.Write(0.0);
					writeBE(w, 1); writeBE(w, 40); // record 1, 80 bytes of content
					w.Write(3);
					foreach (double d in new[] { 10.0, 20.0, 11.0, 21.0 }) w.Write(d);
					w.Write(1); w.Write(2); w.Write(0); // one part of two points, starting at 0
					foreach (double d in new[] { 10.0, 20.0, 11.0, 21.0 }) w.Write(d);
				}
				using (BinaryWriter w = new BinaryWriter(File.Create(dbf)))
				{
					w.Write((byte)3); w.Write((byte)124); w.Write((byte)1); w.Write((byte)1);
					w.Write(1); w.Write((short)(32 + 2 * 32 + 1)); w.Write((short)(1 + 10 + 5));
					w.Write(new byte[20]);
					foreach (var field in new[] { Tuple.Create("NAME", 'C', 10), Tuple.Create("WIDTH", 'N', 5) })
					{
						byte[] name = new byte[11];
						System.Text.Encoding.ASCII.GetBytes(field.Item1).CopyTo(name, 0);
						w.Write(name); w.Write((byte)field.Item2); w.Write(new byte[4]);
						w.Write((byte)field.Item3); w.Write(new byte[15]);
					}
					w.Write((byte)0x0D);
					w.Write(System.Text.Encoding.ASCII.GetBytes(" River       2.5"));
					w.Write((byte)0x1A);
				}

				var line = new ElvaRo.WinForms.Charting.Maps.Configuration.LineConfiguration { m_iNameFieldIndex = 0, m_iLineStrokeWidthField = 1, m_iColor = 0 };
				line.m_listFields.AddRange(new[] { 0, 1 });
				var conf = new ElvaRo.WinForms.Charting.Maps.Configuration.MapConfiguration { m_strFileName = shp };
				conf.m_listLayers.Add(new ElvaRo.WinForms.Charting.Maps.Configuration.LayerConfiguration { m_strName = "rivers", m_layerType = MapLayer.LayerType.River, m_layerData = line });

				ShapefileReader reader = new ShapefileReader();
				Assert.True(reader.ReadFileAsync(conf));
				Assert.Single(reader.m_aLines[0]);
				Assert.Equal("River", reader.m_aLines[0][0].Name);
				Assert.Equal(2.5f, reader.m_aLines[0][0].Width);
			}
			finally
			{
				File.Delete(shp);
				File.Delete(dbf);
			}
		}

		[Fact]
		public void RecordEncodingSelector_ShowsTheNamesInTheChosenEncoding()
		{
			// The dialog ShapefileReader opens for a layer's .dbf: one record whose 4-byte NAME holds
			// "Ab" in UTF-16, previewed after the user picks Unicode.
			string dbf = Path.Combine(Path.GetTempPath(), "names-" + Guid.NewGuid().ToString("N") + ".dbf");
			try
			{
				using (BinaryWriter w = new BinaryWriter(File.Create(dbf)))
				{
					w.Write((byte)3); w.Write((byte)124); w.Write((byte)1); w.Write((byte)1);
					w.Write(1); w.Write((short)(32 + 32 + 1)); w.Write((short)(1 + 4));
					w.Write(new byte[20]);
					byte[] name = new byte[11];
					System.Text.Encoding.ASCII.GetBytes("NAME").CopyTo(name, 0);
					w.Write(name); w.Write((byte)'C'); w.Write(new byte[4]); w.Write((byte)4); w.Write(new byte[15]);
					w.Write((byte)0x0D);
					w.Write((byte)' '); w.Write(System.Text.Encoding.Unicode.GetBytes("Ab"));
					w.Write((byte)0x1A);
				}
				using (var selector = new RecordEncodingSelector(Path.ChangeExtension(dbf, ".shp"), "names"))
				{
					var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
					var encodings = (ComboBox)typeof(RecordEncodingSelector).GetField("comboBoxNameEncoding", flags).GetValue(selector);
					var names = (ListBox)typeof(RecordEncodingSelector).GetField("listBoxRecordNames", flags).GetValue(selector);
					encodings.SelectedItem = "Unicode";
					Assert.Equal("Ab", (string)names.Items[0]);
				}
			}
			finally
			{
				File.Delete(dbf);
			}
		}
	}
}
