using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Trader;
using ElvaRo.WinForms.Trader.DrawingTools;
using ElvaRo.WinForms.Trader.SpecialCharts;
using ElvaRo.WinForms.Trader.TechnicalIndicators;
using Xunit;
using Xunit.Abstractions;

namespace ElvaRo.WinForms.Trader.Tests
{
    public class ZzProbe
    {
        readonly ITestOutputHelper o;
        public ZzProbe(ITestOutputHelper o) { this.o = o; }
        static OhlcData[] Bars(DateTime first, int count)
        {
            var bars = new OhlcData[count];
            for (int i = 0; i < count; i++)
                bars[i] = new OhlcData { DateTime = first.AddDays(i), Open = 10 + i, High = 12 + i, Low = 9 + i, Close = 11 + i, Volume = 1000 };
            return bars;
        }
        static void Pump(int ms) { var end = DateTime.Now.AddMilliseconds(ms); while (DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(20); } }

        [Fact]
        public void Probe1_Gate()
        {
            var seen = new List<string>();
            using (var form = new Form { Width = 1000, Height = 700 })
            using (var chart = new TradingChart { Dock = DockStyle.Fill })
            {
                form.Controls.Add(chart);
                form.Show();
                Pump(300);
                var closer = new Timer { Interval = 200 };
                closer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                        if (f != form)
                        {
                            string fields = string.Join(";", f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(fi => fi.FieldType == typeof(string)).Select(fi => fi.Name + "=" + fi.GetValue(f)));
                            seen.Add(f.GetType().FullName + " text='" + f.Text + "' " + fields);
                            f.Close();
                        }
                };
                closer.Start();
                chart.SetData(Bars(new DateTime(2020, 1, 1), 30));
                chart.Indicators.Add(new SimpleMovingAverage());
                o.WriteLine("indicators " + chart.Indicators.Count + " pls " + chart._viewXY.PointLineSeries.Count);
                chart.DrawingTools.Add(new HorizontalLine());
                o.WriteLine("tools " + chart.DrawingTools.Count + " cl " + chart._viewXY.ConstantLines.Count);
                chart.Heatmaps.Add(new Heatmap());
                o.WriteLine("heatmaps " + chart.Heatmaps.Count + " ig " + chart._viewXY.IntensityGridSeries.Count);
                closer.Stop();
                foreach (var s in seen) o.WriteLine(s);
                int en = 0, dis = 0;
                foreach (ToolStripDropDownItem c in chart.IndicatorMenu.DropDownItems) foreach (ToolStripItem i in c.DropDownItems) { if (i.Enabled) en++; else dis++; }
                o.WriteLine("ind menu en " + en + " dis " + dis);
                chart.DemoMenues(RestrictionLevel.Restrict);
                en = 0; dis = 0; var names = new List<string>();
                foreach (ToolStripDropDownItem c in chart.IndicatorMenu.DropDownItems) foreach (ToolStripItem i in c.DropDownItems) { if (i.Enabled) { en++; names.Add(i.Text); } else dis++; }
                foreach (ToolStripItem i in chart.ToolMenu.DropDownItems) { if (i.Enabled) { en++; names.Add(i.Text); } else dis++; }
                o.WriteLine("restrict en " + en + " dis " + dis + " : " + string.Join("|", names));
            }
        }

        [Fact]
        public void Probe2_Cursor()
        {
            using (var form = new Form { Width = 1000, Height = 700 })
            using (var chart = new TradingChart { Dock = DockStyle.Fill })
            {
                form.Controls.Add(chart);
                form.Show();
                Pump(300);
                chart.SetData(Bars(new DateTime(2020, 1, 1), 30));
                Pump(300);
                var x = chart._xAxis; var y = chart._priceAxis;
                o.WriteLine("x " + x.Minimum + ".." + x.Maximum + " y " + y.Minimum + ".." + y.Maximum + " margins " + chart._viewXY.GetMarginsRect(true));
                float px = x.ValueToCoord(chart.DateTimeToXValue(new DateTime(2020, 1, 11)), true);
                float py = y.ValueToCoord(21, true);
                o.WriteLine("px " + px + " py " + py);
                chart._dataCursor.SetEnabled(true);
                chart._dataCursor.SetPositionFromPoint(new System.Drawing.Point((int)px, (int)py));
                o.WriteLine("xlabel vis " + chart._dataCursor._xLabel.Visible + " text " + chart._dataCursor._xLabel.Text + " yline " + chart._dataCursor._yLine.Value + " vis " + chart._dataCursor._yLine.Visible);
                chart._dataCursor.SetEnabled(false);
                o.WriteLine("after off xlabel vis " + chart._dataCursor._xLabel.Visible + " yline vis " + chart._dataCursor._yLine.Visible);
            }
        }

        [Fact]
        public void Probe3_Open()
        {
            string folder = Path.Combine(Path.GetDirectoryName(typeof(ZzProbe).Assembly.Location), "Data");
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0); l.Start(); int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            using (var server = new PriceDataServer.PriceDataServer(folder, port))
            using (var form = new Form { Width = 1000, Height = 700 })
            using (var chart = new TradingChart { Dock = DockStyle.Fill })
            {
                server.Start();
                Definitions.AlphaVantageUrl = server.Url;
                Definitions.dataRequestType = DataRequestType.Csv;
                form.Controls.Add(chart);
                form.Show();
                Pump(300);
                chart.DataProvider = DataProvider.AlphaVantage;
                chart.Symbol = "MSFT";
                chart.OpenSymbol(new DateTime(2020, 1, 1), new DateTime(2020, 3, 31));
                var end = DateTime.Now.AddSeconds(20);
                while (DateTime.Now < end && chart.GetOhlcData() == null) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
                var d = chart.GetOhlcData();
                o.WriteLine("bars " + (d == null ? "null" : d.Length + " " + d[0].DateTime + ".." + d[d.Length - 1].DateTime) + " stock " + chart._stockSeries.DataPoints?.Length);
            }
        }

        [Fact]
        public void Probe4_Save()
        {
            using (var chart = new TradingChart())
            {
                chart.SetData(Bars(new DateTime(2020, 1, 1), 30));
                string f = Path.Combine(Path.GetTempPath(), "h7probe.png");
                o.WriteLine("file " + chart.SaveToFile(f, 800, 600) + " exists " + File.Exists(f));
                using (var ms = new MemoryStream()) o.WriteLine("stream " + chart.SaveToStream(ms, TargetImageFormat.Png, 800, 600) + " len " + ms.Length);
            }
        }
    }
}
