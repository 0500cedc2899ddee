using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElvaRo.WinForms.Trader;
using ElvaRo.WinForms.Trader.DrawingTools;
using ElvaRo.WinForms.Trader.SpecialCharts;
using ElvaRo.WinForms.Trader.TechnicalIndicators;
using Xunit;

namespace ElvaRo.WinForms.Trader.Tests
{
    /// <summary>
    /// The trader's licence limiter as the program meets it with no key: the licence check grants
    /// nothing, so TradingChart's level is None and its restriction NoLimitation. What the chart
    /// refuses then, and the menu whitelist that DemoMenues applies for each restriction.
    /// </summary>
    public class LicenceGateTests
    {
        static OhlcData[] Bars(int count)
        {
            var bars = new OhlcData[count];
            for (int i = 0; i < count; i++)
                bars[i] = new OhlcData { DateTime = new DateTime(2020, 1, 1).AddDays(i), Open = 10 + i, High = 12 + i, Low = 9 + i, Close = 11 + i, Volume = 1000 };
            return bars;
        }

        /// <summary>
        /// Runs the action and closes every message box it opens, returning their texts (Mono's
        /// message box is a Form that keeps its text in msgbox_text).
        /// </summary>
        static List<string> MessagesOf(Action action)
        {
            var texts = new List<string>();
            using (var closer = new Timer { Interval = 100 })
            {
                closer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                    {
                        FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        if (text == null)
                            continue;
                        texts.Add((string)text.GetValue(box));
                        box.Close();
                    }
                };
                closer.Start();
                action();
            }
            return texts;
        }

        static ToolStripItem[] MenuItems(TradingChart chart, string strip, bool nested)
        {
            var menu = (ToolStripMenuItem)((MenuStrip)chart.Controls.Find(strip, true)[0]).Items[0];
            var items = menu.DropDownItems.Cast<ToolStripItem>();
            return (nested ? items.SelectMany(c => ((ToolStripDropDownItem)c).DropDownItems.Cast<ToolStripItem>()) : items).ToArray();
        }

        [Fact]
        public void WithNoKeyIndicatorsDrawingToolsAndHeatmapsAreRefused()
        {
            using (var chart = new TradingChart())
            {
                chart.SetData(Bars(30));
                int lines = chart._viewXY.PointLineSeries.Count, constantLines = chart._viewXY.ConstantLines.Count;
                string refused = "This feature is not supported by the current license.";

                Assert.Equal(new[] { refused }, MessagesOf(() => chart.Indicators.Add(new SimpleMovingAverage())));
                Assert.Empty(chart.Indicators);
                Assert.Equal(lines, chart._viewXY.PointLineSeries.Count);

                Assert.Equal(new[] { refused }, MessagesOf(() => chart.DrawingTools.Add(new HorizontalLine())));
                Assert.Empty(chart.DrawingTools);
                Assert.Equal(constantLines, chart._viewXY.ConstantLines.Count);

                Assert.Equal(new[] { refused }, MessagesOf(() => chart.Heatmaps.Add(new Heatmap())));
                Assert.Empty(chart.Heatmaps);
                Assert.Empty(chart._viewXY.IntensityGridSeries);
            }
        }

        [Fact]
        public void MenusStayEnabledWithNoKeyAndRestrictionsKeepOnlyTheBasicItems()
        {
            using (var chart = new TradingChart())
            {
                // No key: the restriction is NoLimitation, so no menu item is disabled.
                Assert.Equal(100, MenuItems(chart, "IndicatorMenuStrip", true).Count(i => i.Enabled));
                Assert.Equal(28, MenuItems(chart, "ToolMenuStrip", false).Count(i => i.Enabled));

                // Restrict keeps the items whose text is in the basic lists.
                chart.DemoMenues(RestrictionLevel.Restrict);
                Assert.Equal(new[] { "Bollinger Bands", "Awesome Oscillator" }, MenuItems(chart, "IndicatorMenuStrip", true).Where(i => i.Enabled).Select(i => i.Text));
                Assert.Equal(new[] { "Arrow" }, MenuItems(chart, "ToolMenuStrip", false).Where(i => i.Enabled).Select(i => i.Text));

                // RevokeFreeze disables every item.
                chart.DemoMenues(RestrictionLevel.RevokeFreeze);
                Assert.DoesNotContain(MenuItems(chart, "IndicatorMenuStrip", true).Concat(MenuItems(chart, "ToolMenuStrip", false)), i => i.Enabled);
            }
        }

        [Fact]
        public void EachChartTypeColourAndDrawingToolItemReachesItsHandler()
        {
            using (var chart = new TradingChart())
            {
                chart.SetData(Bars(30));
                Assert.Equal(new[] { PriceChartType.CandleSticks, PriceChartType.Bars, PriceChartType.Line, PriceChartType.Mountain },
                    MenuItems(chart, "ChartTypeMenuStrip", false).Select(i => { i.PerformClick(); return chart.PriceChartType; }).ToArray());

                // Each colour item applies its own appearance in full.
                Assert.Equal(Enum.GetValues(typeof(Trader.Appearance)).Cast<Trader.Appearance>().OrderBy(a => a),
                    MenuItems(chart, "ColorMenuStrip", false).Select(i => { i.PerformClick(); return chart._appearance; }).OrderBy(a => a));

                // Each drawing tool item starts its tool, which the gate refuses.
                foreach (ToolStripItem item in MenuItems(chart, "ToolMenuStrip", false))
                    Assert.Equal(new[] { "This feature is not supported by the current license." }, MessagesOf(item.PerformClick));
                Assert.Empty(chart.DrawingTools);
            }
        }
    }
}
