using System;
using System.Collections.Generic;
using System.IO;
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
    /// rejects them); the appearance themes.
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
                Assert.Equal(29, swing._pointLineSeries.PointCount);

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
            }
        }
    }
}
