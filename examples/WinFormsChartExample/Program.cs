using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.SeriesSmith;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace WinFormsChartExample
{
    /// <summary>
    /// A form holding one LightningChart. The job picks the view and its series:
    /// xy (default), 3d, polar, smith, pie3d, map &lt;tile folder [HERE key] | shape file [configuration file]&gt;;
    /// save &lt;file&gt; [job [argument]] shows the job's chart, writes it with SaveToStream in the
    /// format of the file's extension and exits (0 when the chart wrote the file).
    /// </summary>
    internal sealed class MainForm : Form
    {
        private readonly LightningChart chart = new LightningChart();

        public MainForm(string job, string argument, string configFile = null)
        {
            Text = "ElvaRo WinForms chart example: " + job;
            ClientSize = new Size(900, 600);
            chart.Dock = DockStyle.Fill;
            Controls.Add(chart);

            chart.BeginUpdate();
            switch (job)
            {
                case "3d": Show3D(); break;
                case "polar": ShowPolar(); break;
                case "smith": ShowSmith(); break;
                case "pie3d": ShowPie3D(); break;
                case "map": ShowMap(argument, configFile); break;
                default: ShowXY(); break;
            }
            chart.EndUpdate();
        }

        private void ShowXY()
        {
            chart.ActiveView = ActiveView.ViewXY;
            ViewXY view = chart.ViewXY;
            AxisX x = view.XAxes[0];
            AxisY y = view.YAxes[0];
            x.SetRange(0, 100);
            y.SetRange(-20, 120);
            x.Title.Text = "X";
            y.Title.Text = "Value";

            SeriesPoint[] points = new SeriesPoint[101];
            for (int i = 0; i < points.Length; i++)
                points[i] = new SeriesPoint(i, 50 + 40 * Math.Sin(i / 8.0));
            PointLineSeries line = new PointLineSeries(view, x, y) { Points = points };
            view.PointLineSeries.Add(line);

            double[] samples = new double[200];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = 20 + 10 * Math.Cos(i / 10.0);
            SampleDataSeries sampled = new SampleDataSeries(view, x, y) { SamplingFrequency = 2, FirstSampleTimeStamp = 0 };
            sampled.AddSamples(samples, false);
            view.SampleDataSeries.Add(sampled);

            FreeformPointLineSeries freeform = new FreeformPointLineSeries(view, x, y);
            freeform.Points = new[] { new SeriesPoint(10, 100), new SeriesPoint(30, 110), new SeriesPoint(20, 90), new SeriesPoint(10, 100) };
            view.FreeformPointLineSeries.Add(freeform);

            LiteLineSeries lite = new LiteLineSeries(view, x, y);
            lite.AddPoints(new double[,] { { 0, 5 }, { 50, 15 }, { 100, 5 } }, false);
            view.LiteLineSeries.Add(lite);

            DigitalLineSeries digital = new DigitalLineSeries(view, x, y) { SamplingFrequency = 1, FirstSampleTimeStamp = 0 };
            digital.AddBits(new uint[] { 0x0F0F0F0F, 0x00FF00FF, 0xF0F0F0F0 }, false);
            view.DigitalLineSeries.Add(digital);

            BarSeries bars = new BarSeries(view, x, y);
            bars.Values = new[] { new BarSeriesValue { Location = 60, Value = 30, Text = "a" }, new BarSeriesValue { Location = 70, Value = 45, Text = "b" } };
            view.BarSeries.Add(bars);

            AreaSeries area = new AreaSeries(view, x, y);
            area.Points = new[] { new AreaSeriesPoint(75, 10), new AreaSeriesPoint(85, 25), new AreaSeriesPoint(95, 15) };
            view.AreaSeries.Add(area);

            HighLowSeries highLow = new HighLowSeries(view, x, y);
            highLow.Points = new[] { new HighLowSeriesPoint(40, 70, 60), new HighLowSeriesPoint(45, 75, 62), new HighLowSeriesPoint(50, 72, 58) };
            view.HighLowSeries.Add(highLow);

            StockSeries stock = new StockSeries(view, x, y);
            stock.DataPoints = new[] { new StockSeriesData(2024, 1, 2, 80, 85, 88, 78, 1000, 0), new StockSeriesData(2024, 1, 3, 85, 82, 87, 80, 1200, 0) };
            view.StockSeries.Add(stock);

            PolygonSeries polygon = new PolygonSeries(view, x, y);
            polygon.Points = new[] { new PointDouble2D(55, 90), new PointDouble2D(65, 105), new PointDouble2D(75, 90) };
            view.PolygonSeries.Add(polygon);

            Band band = new Band(view, x, y);
            band.SetValues(20, 30);
            view.Bands.Add(band);

            ConstantLine level = new ConstantLine(view, x, y) { Value = 50 };
            view.ConstantLines.Add(level);

            IntensityGridSeries grid = new IntensityGridSeries(view, x, y);
            grid.SetRangesXY(80, 100, -20, 0);
            IntensityPoint[,] data = new IntensityPoint[10, 10];
            for (int i = 0; i < 10; i++)
                for (int j = 0; j < 10; j++)
                    data[i, j] = new IntensityPoint(0, 0, i * j, Color.Empty);
            grid.Data = data;
            view.IntensityGridSeries.Add(grid);
        }

        private void Show3D()
        {
            chart.ActiveView = ActiveView.View3D;
            View3D view = chart.View3D;
            SeriesPoint3D[] points = new SeriesPoint3D[50];
            for (int i = 0; i < points.Length; i++)
                points[i] = new SeriesPoint3D(i * 2, 50 + 40 * Math.Sin(i / 5.0), 50 + 40 * Math.Cos(i / 5.0));
            PointLineSeries3D series = new PointLineSeries3D(view, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary) { Points = points };
            view.PointLineSeries3D.Add(series);
        }

        private void ShowPolar()
        {
            chart.ActiveView = ActiveView.ViewPolar;
            ViewPolar view = chart.ViewPolar;
            PolarSeriesPoint[] points = new PolarSeriesPoint[73];
            for (int i = 0; i < points.Length; i++)
                points[i] = new PolarSeriesPoint(i * 5, 50 + 40 * Math.Sin(i * 5 * Math.PI / 90));
            view.Axes[0].MaxAmplitude = 100;
            view.PointLineSeries.Add(new PointLineSeriesPolar(view, view.Axes[0]) { Points = points });
        }

        private void ShowSmith()
        {
            chart.ActiveView = ActiveView.ViewSmith;
            ViewSmith view = chart.ViewSmith;
            SmithSeriesPoint[] points = new SmithSeriesPoint[20];
            for (int i = 0; i < points.Length; i++)
                points[i] = new SmithSeriesPoint(25 + i * 5, -50 + i * 5);
            view.PointLineSeries.Add(new PointLineSeriesSmith(view, view.Axis) { Points = points });
        }

        private void ShowPie3D()
        {
            chart.ActiveView = ActiveView.ViewPie3D;
            ViewPie3D view = chart.ViewPie3D;
            new PieSlice("North", Color.SteelBlue, 40, view, true);
            new PieSlice("South", Color.Orange, 25, view, true);
            new PieSlice("East", Color.SeaGreen, 35, view, true);
        }

        /// <summary>A folder gives a street tile layer read from that tile cache folder
        /// (&lt;zoom&gt;\_tilecache_&lt;y&gt;_&lt;x&gt;.png) and, with a HERE key, fetched from the tile
        /// server (appSettings HEREBaseTileServerUrl) into it; a file is imported as a shape file layer,
        /// through the conversion wizard or, with a configuration file, without it.</summary>
        private void ShowMap(string path, string keyOrConfigFile)
        {
            chart.ActiveView = ActiveView.ViewXY;
            Map map = chart.ViewXY.Maps;
            if (Directory.Exists(path))
            {
                map.TileCacheFolder = path;
                map.TileLayers.Add(new TileLayer(map) { Type = TileLayer.LayerType.Street, CacheImages = true, HEREApiKey = keyOrConfigFile ?? "" });
            }
            else if (path != null)
                Console.WriteLine("Shape file import: " + (keyOrConfigFile == null ? map.ImportNewLayer(path, 0) : map.ImportNewLayer(path, 0, keyOrConfigFile)));
            map.Fit();
        }

        /// <summary>Writes the shown chart with SaveToStream, the format taken from the extension; false when the chart
        /// writes nothing or refuses the format.</summary>
        public bool Save(string fileName)
        {
            TargetImageFormat format;
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".png": format = TargetImageFormat.Png; break;
                case ".jpg": case ".jpeg": format = TargetImageFormat.Jpg; break;
                case ".gif": format = TargetImageFormat.Gif; break;
                case ".tif": case ".tiff": format = TargetImageFormat.Tif; break;
                case ".emf": format = TargetImageFormat.Emf; break;
                case ".svg": format = TargetImageFormat.Svg; break;
                default: format = TargetImageFormat.Bmp; break;
            }
            using (FileStream stream = File.Create(fileName))
            {
                try
                {
                    return chart.SaveToStream(stream, format);
                }
                catch (ChartException ex)
                {
                    // The chart refuses a format its view has no export for (EMF and SVG outside the XY and round views).
                    Console.Error.WriteLine(ex.Message);
                    return false;
                }
            }
        }
    }

    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            string job = args.Length > 0 ? args[0] : "xy";
            if (job != "save")
            {
                Application.Run(new MainForm(job, args.Length > 1 ? args[1] : null, args.Length > 2 ? args[2] : null));
                return 0;
            }
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: WinFormsChartExample save <file> [xy|3d|polar|smith|pie3d|map <folder [HERE key]|shape file [configuration]>]");
                return 2;
            }
            MainForm form = new MainForm(args.Length > 2 ? args[2] : "xy", args.Length > 3 ? args[3] : null, args.Length > 4 ? args[4] : null);
            bool saved = false;
            form.Shown += (s, e) =>
            {
                Application.DoEvents();
                saved = form.Save(args[1]);
                Console.WriteLine("SaveToStream {0}: {1}, {2} bytes", args[1], saved, new FileInfo(args[1]).Length);
                form.Close();
            };
            Application.Run(form);
            return saved ? 0 : 1;
        }
    }
}
