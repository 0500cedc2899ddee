using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Trader;
using ElvaRo.WinForms.Trader.DrawingTools;
using ElvaRo.WinForms.Trader.SpecialCharts;
using ElvaRo.WinForms.Trader.TechnicalIndicators;
using Xunit;

namespace ElvaRo.WinForms.Trader.Tests
{
    /// <summary>
    /// TradingChart's jobs as the program drives them: the CSV load, SetData, AddData,
    /// UpdateLastDataPoint, the price chart types on the chart's stock series; indicators, drawing
    /// tools and the heatmap started behind the licence gate (no key is set, so the gate itself
    /// rejects them), removing an oscillator's pane; the appearance themes, the data cursor, the
    /// image export at the missing device and OpenSymbol through a data provider.
    /// </summary>
    public class TradingChartJobTests
    {
        static OhlcData[] Bars(DateTime first, int count)
        {
            var bars = new OhlcData[count];
            for (int i = 0; i < count; i++)
            {
                bars[i] = new OhlcData { DateTime = first.AddDays(i), Open = 10 + i, High = 12 + i, Low = 9 + i, Close = 11 + i, Volume = 1000 };
            }
            return bars;
        }

        [Fact]
        public void GetOhlcDataFromFileThenSetDataShowsTheBars()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "Date,Open,High,Low,Close,Volume\n2020-01-02,10,12,9,11,1500\n2020-01-03,11,13,10,12,2000\n2020-01-06,12,14,11,13,2500\n");
                using (var chart = new TradingChart())
                {
                    OhlcData[] data = chart.GetOhlcDataFromFile(file);
                    chart.SetData(data);

                    Assert.Same(data, chart.GetOhlcData());
                    Assert.Equal(3, chart._stockSeries.DataPoints.Length);
                    Assert.Equal(13, chart._stockSeries.DataPoints[2].Close);
                    // A bar's X is its date on the time axis, where the stock series puts it.
                    Assert.Equal(chart._xAxis.DateTimeToAxisValue(new DateTime(2020, 1, 6)), chart.DateTimeToXValue(new DateTime(2020, 1, 6)));
                }
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void AddDataAppendsAndUpdateLastDataPointReplacesTheLastBar()
        {
            using (var chart = new TradingChart())
            {
                chart.SetData(Bars(new DateTime(2020, 1, 1), 20));
                chart.AddData(Bars(new DateTime(2020, 1, 21), 5));
                Assert.Equal(25, chart.GetOhlcData().Length);

                OhlcData last = chart.GetOhlcData()[24];
                last.Close = 99;
                last.High = 100;
                chart.UpdateLastDataPoint(last);
                Assert.Equal(25, chart.GetOhlcData().Length);
                Assert.Equal(99, chart.GetOhlcData()[24].Close);
            }
        }

        [Fact]
        public void PriceChartTypesPickTheStockSeriesStyle()
        {
            using (var chart = new TradingChart())
            {
                chart.SetData(Bars(new DateTime(2020, 1, 1), 10));

                chart.PriceChartType = PriceChartType.Bars;
                Assert.True(chart._stockSeries.Visible);
                Assert.Equal(StockStyle.Bars, chart._stockSeries.Style);

                chart.PriceChartType = PriceChartType.CandleSticks;
                Assert.Equal(StockStyle.CandleStick, chart._stockSeries.Style);

                chart.PriceChartType = PriceChartType.Line;
                Assert.False(chart._stockSeries.Visible);

                // DataPacking turns the series' packing on, as the chart's initialization does.
                chart.DataPacking = true;
                Assert.Equal(StockSeriesPacking.On, chart._stockSeries.Packing);
            }
        }
        [Fact]
        public void IndicatorsBehindTheGateFollowTheBars()
        {
            using (var chart = new TradingChart())
            {
                chart.SetData(Bars(new DateTime(2020, 1, 1), 30));
                var sma = new SimpleMovingAverage { PeriodCount = 5 };
                var swing = new SwingIndex();
                sma.AttachToChart(chart);
                swing.AttachToChart(chart);
                chart.UpdateIndicators(new List<Indicator> { sma, swing }, IndicatorUpdateFlags.Appearance | IndicatorUpdateFlags.Data);

                // SMA(5) of closes 11..40: one value per full window, the last being 38.
                Assert.Equal(26, sma._series.PointCount);
                Assert.Equal(38, sma._series.Points[25].Y, 6);
                // Its first value sits at the bar that completes the first window.
                Assert.Equal(chart.DateTimeToXValue(new DateTime(2020, 1, 5)), sma._series.Points[0].X);
                Assert.Equal(29, swing._pointLineSeries.PointCount);
                // So does a panel indicator's: the swing index's first value is the second bar's.
                Assert.Equal(chart.DateTimeToXValue(new DateTime(2020, 1, 2)), swing._pointLineSeries.Points[0].X);

                // An indicator computed from another one starts at the bar of its source's first
                // value: the median of SMA(5) and the lows begins at the fifth bar.
                var median = new MedianPrice();
                median.AttachToChart(chart);
                median.SetSource(sma, 0);
                chart.UpdateIndicators(new List<Indicator> { median }, IndicatorUpdateFlags.Appearance | IndicatorUpdateFlags.Data);
                Assert.Equal(chart.DateTimeToXValue(new DateTime(2020, 1, 5)), median._series.Points[0].X);

                // The RSI pane's threshold ticks show their levels.
                var rsi = new RelativeStrengthIndex();
                rsi.AttachToChart(chart);
                Assert.Contains(rsi._segmentYAxis.CustomTicks, t => t.AxisValue == 70 && t.LabelText == "70");

                sma.RemoveIndicator();
                Assert.DoesNotContain(sma._series, chart._viewXY.PointLineSeries);

                // An overlay goes on the price axis.
                var overlay = new CustomOverlay();
                overlay.AttachToChart(chart);
                Assert.Same(chart._priceAxis, overlay._label.axisY);
            }
        }

        [Fact]
        public void DrawingToolBehindTheGatePutsItsLineOnThePriceAxis()
        {
            using (var chart = new TradingChart())
            {
                chart.SetData(Bars(new DateTime(2020, 1, 1), 10));
                var line = new HorizontalLine();
                line._addTo(chart);
                chart.HandleDrawingToolUpdate(new List<DrawingTool> { line }, DrawingToolsUpdateFlags.Calculations);
                Assert.Contains(line._ConstantLine, chart._viewXY.ConstantLines);
                Assert.Same(chart._priceAxis, line._yAxis);

                var drawn = line._ConstantLine;
                line._dispose();
                Assert.DoesNotContain(drawn, chart._viewXY.ConstantLines);
            }
        }

        [Fact]
        public void EllipseDraggedPastItsFirstPointKeepsThatPointAsAnEdge()
        {
            using (var chart = new TradingChart())
            {
                chart.SetData(Bars(new DateTime(2020, 1, 1), 30));
                var ellipse = new Ellipse();
                ellipse._addTo(chart);
                Func<int, System.Windows.Point> pointer = day => new System.Windows.Point(
                    chart._xAxis.ValueToCoord(chart.DateTimeToXValue(new DateTime(2020, 1, day)), true), chart._priceAxis.ValueToCoord(25, true));

                ellipse.PointerMoved(null, pointer(20));
                double first = ellipse._annotation.AxisValuesBoundaries.XMin;
                // Two pointer moves to the left of the first point.
                ellipse.PointerPressed(null, pointer(15));
                ellipse.PointerPressed(null, pointer(10));
                Assert.Equal(first, ellipse._annotation.AxisValuesBoundaries.XMax);
                Assert.InRange(ellipse._annotation.AxisValuesBoundaries.XMin, chart.DateTimeToXValue(new DateTime(2020, 1, 9)), chart.DateTimeToXValue(new DateTime(2020, 1, 11)));
            }
        }

        [Fact]
        public void HeatmapBehindTheGateAddsItsGridToTheView()
        {
            using (var chart = new TradingChart())
            {
                var heatmap = new Heatmap();
                heatmap.ConstructObjects(chart);
                Assert.Contains(heatmap._heatmap, chart._viewXY.IntensityGridSeries);
                heatmap.Dispose();
                Assert.Empty(chart._viewXY.IntensityGridSeries);
            }
        }

        [Fact]
        public void AppearanceThemeColoursTheCandles()
        {
            using (var chart = new TradingChart())
            {
                // Dark has no built-in chart theme, so the full pass colours each element.
                chart.SetAppearance(Appearance.Dark);
                AppearanceSettings dark = chart._appearanceSettings[(int)Appearance.Dark];
                Assert.Same(dark, Definitions.AppearanceSettings);
                Assert.Equal(dark.CandleUpColor, chart._stockSeries.ColorStickUp);
                Assert.Equal(dark.BackgroundColor, chart.GetInternalChart().Background.Color);

                // Paper sets the chart's theme, whose change event brings the full pass.
                chart.SetAppearance(Appearance.Paper);
                AppearanceSettings paper = chart._appearanceSettings[(int)Appearance.Paper];
                Assert.Equal(ColorTheme.Paper, chart.GetInternalChart().ColorTheme);
                Assert.Same(paper, Definitions.AppearanceSettings);
                Assert.Equal(paper.CandleUpColor, chart._stockSeries.ColorStickUp);
            }
        }

        [Fact]
        public void RemovingAnOscillatorTakesItsPaneAway()
        {
            using (var chart = new TradingChart())
            {
                chart.SetData(Bars(new DateTime(2020, 1, 1), 30));
                int segments = chart._viewXY.AxisLayout.Segments.Count, yAxes = chart._viewXY.YAxes.Count;
                var rsi = new RelativeStrengthIndex();
                rsi.AttachToChart(chart);
                Assert.Equal(segments + 1, chart._viewXY.AxisLayout.Segments.Count);

                // What the pane's remove button does.
                rsi.RemoveIndicator();
                Assert.Equal(segments, chart._viewXY.AxisLayout.Segments.Count);
                Assert.Equal(yAxes, chart._viewXY.YAxes.Count);
                Assert.DoesNotContain(rsi._removeButton, chart._viewXY.Annotations);
                Assert.DoesNotContain(rsi._sizeLine, chart._viewXY.ConstantLines);
            }
        }

        [Fact]
        public void DataCursorShowsTheDateAndPriceOfTheBarUnderThePointer()
        {
            using (var chart = new TradingChart())
            {
                chart.SetData(Bars(new DateTime(2020, 1, 1), 30));
                var bar = new DateTime(2020, 1, 11);
                var pointer = new System.Drawing.Point((int)chart._xAxis.ValueToCoord(chart.DateTimeToXValue(bar), true), (int)chart._priceAxis.ValueToCoord(21, true));

                chart._dataCursor.SetEnabled(true);
                chart._dataCursor.SetPositionFromPoint(pointer);
                Assert.Equal(bar.ToShortDateString(), chart._dataCursor._xLabel.Text);
                Assert.Equal(21, chart._dataCursor._yLine.Value);
                Assert.True(chart._dataCursor._yLine.Visible);

                chart._dataCursor.SetEnabled(false);
                Assert.False(chart._dataCursor._xLabel.Visible);
                Assert.False(chart._dataCursor._yLine.Visible);
            }
        }

        [Fact]
        public void CandleWidthFollowsTheBarsInView()
        {
            using (var chart = new TradingChart())
            {
                // 30 daily bars at their dates on the time axis: the width is taken per bar, not per second.
                chart.SetData(Bars(new DateTime(2020, 1, 1), 30));
                Assert.InRange(chart._stockSeries.ItemWidth, 5, 10);

                // Behind the chart's licence gate, the SVG export draws the day labels below the price
                // graph, inside the picture; each label's group places it with matrix(1 0 0 1 x y).
                ElvaRo.WinForms.Charting.Tests.ChartJobTests.SetLicensed(chart.GetInternalChart());
                using (var stream = new MemoryStream())
                {
                    Assert.True(chart.SaveToStream(stream, TargetImageFormat.Svg, 800, 500));
                    var svg = System.Xml.Linq.XDocument.Parse(System.Text.Encoding.UTF8.GetString(stream.ToArray()));
                    var label = svg.Descendants("{http://www.w3.org/2000/svg}text").Single(t => t.Value == "15");
                    string[] matrix = ((string)label.Parent.Attribute("transform")).TrimEnd(')').Split(' ');
                    Assert.InRange(double.Parse(matrix[5], System.Globalization.CultureInfo.InvariantCulture), 250, 500);
                }
            }
        }

        [Fact]
        public void SaveToStreamWritesAnImageOfTheAskedSize()
        {
            using (var chart = new TradingChart())
            using (var stream = new MemoryStream())
            {
                chart.SetData(Bars(new DateTime(2020, 1, 1), 10));
                Assert.True(chart.SaveToStream(stream, TargetImageFormat.Png, 800, 600));
                stream.Position = 0;
                using (var image = System.Drawing.Image.FromStream(stream))
                    Assert.Equal(new System.Drawing.Size(800, 600), image.Size);
            }
        }

        [Theory]
        [InlineData(DataProvider.AlphaVantage)]
        [InlineData(DataProvider.MarketStack)]
        public void OpenSymbolShowsTheProvidersBarsForTheRange(DataProvider provider)
        {
            string folder = Path.Combine(Path.GetDirectoryName(typeof(TradingChartJobTests).Assembly.Location), "Data");
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            DataRequestType savedRequestType = Definitions.dataRequestType;
            string savedUrl = Definitions.AlphaVantageUrl, savedMarketStackUrl = Definitions.MarketStackUrl;
            try
            {
                using (var server = new PriceDataServer.PriceDataServer(folder, port))
                using (var form = new System.Windows.Forms.Form())
                using (var chart = new TradingChart())
                {
                    server.Start();
                    Definitions.AlphaVantageUrl = server.Url;
                    Definitions.MarketStackUrl = server.Url + "v1/";
                    Definitions.dataRequestType = DataRequestType.Csv;
                    // The fetched bars come back through Invoke, so the chart needs a window and a pump.
                    form.Controls.Add(chart);
                    form.Show();
                    chart.DataProvider = provider;
                    chart.Symbol = "MSFT";

                    chart.OpenSymbol(new DateTime(2020, 1, 1), new DateTime(2020, 3, 31));
                    DateTime giveUp = DateTime.Now.AddSeconds(20);
                    while (chart.GetOhlcData() == null && DateTime.Now < giveUp)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(20);
                    }

                    Assert.Equal(4, chart.GetOhlcData().Length);
                    Assert.Equal(4, chart._stockSeries.DataPoints.Length);
                    Assert.Equal(10.8, Array.Find(chart._stockSeries.DataPoints, p => p.Date == new DateTime(2020, 3, 6)).Close);
                }
            }
            finally
            {
                Definitions.dataRequestType = savedRequestType;
                Definitions.AlphaVantageUrl = savedUrl;
                Definitions.MarketStackUrl = savedMarketStackUrl;
            }
        }

        [Fact]
        public void PlainTextShowsItsTextAtTheAxisValuesItIsGiven()
        {
            using (var chart = new TradingChart())
            {
                chart.SetData(Bars(new DateTime(2020, 1, 1), 10));
                var text = new PlainText { TextContent = "Breakout" };
                text._addTo(chart);
                double x = chart.DateTimeToXValue(new DateTime(2020, 1, 5));
                text.SetLocation(x, 15);

                Assert.Equal("Breakout", text._annotationText.Text);
                Assert.Equal(CoordinateSystem.AxisValues, text._annotationText.LocationCoordinateSystem);
                Assert.Equal(x, text._annotationText.LocationAxisValues.X);
                Assert.Equal(15, text._annotationText.LocationAxisValues.Y);
                text._dispose();
            }
        }

        [Fact]
        public void SettingsMadeBeforeAttachingAreKeptAndUsed()
        {
            using (var chart = new TradingChart())
            {
                chart.SetData(Bars(new DateTime(2020, 1, 1), 30));
                var sma = new SimpleMovingAverage { PeriodCount = 5 };
                // No chart yet: the source is only stored.
                Assert.Null(Record.Exception(() => sma.SetSource(OhlcField.High)));
                sma.AttachToChart(chart);
                chart.UpdateIndicators(new List<Indicator> { sma }, IndicatorUpdateFlags.Appearance | IndicatorUpdateFlags.Data);

                // SMA(5) of the highs 12..41: the last window 37..41 gives 39.
                Assert.Equal(26, sma._series.PointCount);
                Assert.Equal(39, sma._series.Points[25].Y, 6);

                // So are lines hidden before attaching.
                var cloud = new IchimokuCloud { ShowKijunSen = false };
                cloud.AttachToChart(chart);
                Assert.False(cloud._kijunSenSeries.Visible);
                Assert.False(cloud._kijunSenLabel.Visible);
                Assert.True(cloud._tenkanSenSeries.Visible);
                var adx = new AverageDirectionalIndex { ShowDiLines = false };
                adx.AttachToChart(chart);
                Assert.False(adx._plusDiLineSeries.Visible);
                var trix = new TripleExponentialAverage { ShowSignalLine = false };
                trix.AttachToChart(chart);
                Assert.False(trix._signalMarker.Visible);
            }
        }

        [Fact]
        public void SecondarySymbolCandleColoursCanBeSetBeforeItIsOnAChart()
        {
            // As the designer or an object initializer sets them: the series type first, then the colours.
            var symbol = new SecondarySymbol { SeriesType = PriceChartType.CandleStick };
            symbol.PositiveColor = System.Drawing.Color.Lime;
            symbol.NegativeColor = System.Drawing.Color.Red;

            Assert.Equal(System.Drawing.Color.Lime, symbol.PositiveColor);
            Assert.Equal(System.Drawing.Color.Red, symbol.NegativeColor);
        }

        [Fact]
        public void DataRefreshRecalculatesTheDrawingTools()
        {
            using (var chart = new TradingChart())
            {
                chart.SetData(Bars(new DateTime(2020, 1, 1), 30));
                var cycle = new CycleLines();
                cycle._addTo(chart);
                cycle.CreateVerticalLines();
                // The anchors move without a drag, as after new data.
                cycle.ControlPoints[0].X = 2;
                cycle.ControlPoints[1].X = 5;

                // SetData, AddData and the theme change ask for both at once.
                chart.HandleDrawingToolUpdate(new List<DrawingTool> { cycle }, DrawingToolsUpdateFlags.Appearance | DrawingToolsUpdateFlags.Calculations);

                // The cycle's lines (the anchor series draws no line) fall every 3 bars from bar 2.
                var lines = chart._viewXY.FreeformPointLineSeries.Where(s => s.Tag == cycle && s.LineVisible).ToList();
                Assert.Equal(cycle.CycleCount + 1, lines.Count);
                Assert.Equal(2, lines[0].Points[0].X);
                Assert.Equal(5, lines[1].Points[0].X);
            }
        }
    }
}
