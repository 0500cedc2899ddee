/*
 * Loads OHLC price bars into the chart, keeps drawing tools in step with them, and exports the
 * rendered chart as an image. Public SetData replaces the cached bars in tempLoaded. AddData
 * appends to them and then either sorts and reloads everything or rebuilds the date, bar and
 * X-value arrays directly. The private SetData rebuilds the price series for the current chart
 * type, then indicators, then drawing tools, inside one BeginUpdate/EndUpdate pair. Mouse handlers
 * dim and restore the candles, and the range helpers map a series index back to the bar dates it
 * covers.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.DrawingTools;
using ElvaRo.WPF.Trader.Routines;
using ElvaRo.WPF.Trader.TechnicalIndicators;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader;

public sealed partial class TradingChart
{
    /// <summary>
    /// Recalculates finished drawing tools against the current bars in loadedData, choosing the
    /// work by each tool's concrete type. Magnetic tools are given the close prices so their points
    /// can snap to them, while other tools only refresh geometry or labels. The whole pass sits
    /// between BeginUpdate and EndUpdate so the chart redraws once after all tools change. Each
    /// branch ends with continue, so the first matching type wins.
    /// </summary>
    internal void UpdateDrawingTools(List<DrawingTool> tools, DrawingToolsUpdateFlags updateFlags)
    {
        LightningChart1.BeginUpdate();
        foreach (DrawingTool item in tools)
        {
            // Tools are recalculated whenever the flags include Calculations (alone or with
            // Appearance, as the data loads pass). Tools still being drawn are skipped.
            if (!updateFlags.HasFlag(DrawingToolsUpdateFlags.Calculations) || item._drawinPhase != UserInputState.DONE)
            {
                continue;
            }
            if (item is CrossLine crossLine)
            {
                if (crossLine.Magnetic)
                {
                    crossLine.SetLocation(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                }
                continue;
            }
            if (item is CycleLines cycleLines)
            {
                cycleLines.UpdateCycleLines();
                continue;
            }
            if (item is DateRange dateRange)
            {
                dateRange.UpdateCalc(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData), dataDates, OhlcDataRoutines.GetVolumeValuesFromOhlcData(loadedData));
                continue;
            }
            if (item is ElliotWave elliotWave)
            {
                if (elliotWave.Magnetic)
                {
                    elliotWave.UpdateMagneticMode(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                }
                continue;
            }
            if (item is FibonacciArc fibonacciArc)
            {
                if (fibonacciArc.Magnetic)
                {
                    fibonacciArc.CalculatePoints(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                }
                // Arcs are redrawn whether or not the tool is magnetic, after any snapped points
                // have been set.
                fibonacciArc.UpdateArcs();
                continue;
            }
            if (item is FibonacciExtension fibonacciExtension)
            {
                if (fibonacciExtension.Magnetic)
                {
                    fibonacciExtension.updatePointLineSeriesValues(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                }
                fibonacciExtension.updateFibonacciValues();
                continue;
            }
            if (item is FibonacciFan fibonacciFan)
            {
                if (fibonacciFan.Magnetic)
                {
                    fibonacciFan.CalculateMagneticPoints(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                }
                fibonacciFan.UpdateLabelPositions();
                continue;
            }
            if (item is FibonacciRetracement fibonacciRetracement)
            {
                if (fibonacciRetracement.Magnetic)
                {
                    fibonacciRetracement.SetAutoValues(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                }
                fibonacciRetracement.UpdateEventMarkerPositions();
                continue;
            }
            if (item is FibonacciTimeZones fibonacciTimeZones)
            {
                fibonacciTimeZones.UpdateTimeZones();
                continue;
            }
            if (item is FlatTopBottom flatTopBottom)
            {
                if (flatTopBottom.Magnetic)
                {
                    flatTopBottom.UpdateMagneticMode(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                }
                continue;
            }
            if (item is HeadAndShoulders headAndShoulders)
            {
                if (headAndShoulders.Magnetic)
                {
                    headAndShoulders.Changes_EndEdit(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                }
                continue;
            }
            if (item is HorizontalRay horizontalRay)
            {
                if (horizontalRay.Magnetic)
                {
                    horizontalRay.CalculateMagneticPoints(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                }
                continue;
            }
            if (item is LinearRegressionChannel linearRegressionChannel)
            {
                // The channel is fitted on bar X values paired with close prices, so it is skipped
                // when either array is missing or their lengths differ, for example 200 X values
                // against 199 closes.
                double[] array = GetXValues();
                double[] closeValuesFromOhlcData = OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData);
                if (array != null && closeValuesFromOhlcData != null && array.Length == closeValuesFromOhlcData.Length)
                {
                    linearRegressionChannel._SampleRelatedUpdate(array, closeValuesFromOhlcData);
                    if (linearRegressionChannel.ShowExtensions)
                    {
                        // With extensions shown, the channel is stretched out to the largest X
                        // value in the data.
                        linearRegressionChannel._ChartWidthBasedUpdate(GetXValues().Max());
                    }
                }
                continue;
            }
            if (item is ParallelChannel parallelChannel)
            {
                if (parallelChannel.Magnetic)
                {
                    parallelChannel.UpdateMagneticMode(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                }
                continue;
            }
            if (item is Pitchfork pitchfork)
            {
                if (pitchfork.Magnetic)
                {
                    pitchfork.UpdatePitchforkMagnetic(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                }
                continue;
            }
            if (item is PriceRange priceRange)
            {
                priceRange.Update(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                continue;
            }
            if (item is Rectangle rectangle)
            {
                if (rectangle.Magnetic)
                {
                    rectangle.PerformMagneticCalculations(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                }
                continue;
            }
            if (item is SineWave sineWave)
            {
                if (sineWave.Magnetic)
                {
                    sineWave.PerformMagneticCalculations(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                }
                continue;
            }
            if (item is TrendLine trendLine)
            {
                if (trendLine.Magnetic)
                {
                    trendLine.UpdateRightControlPt(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                }
                if (trendLine.ShowExtensions)
                {
                    // Extensions span the data's X range when X values exist, otherwise the main
                    // axis's current minimum and maximum.
                    if (GetXValues() != null)
                    {
                        trendLine.UpdateLeftExtensionLine(GetXValues().Min(), GetXValues().Max());
                    }
                    else
                    {
                        trendLine.UpdateLeftExtensionLine(xAxisMain.Minimum, xAxisMain.Maximum);
                    }
                }
                continue;
            }
            if (item is Triangle triangle)
            {
                if (triangle.Magnetic)
                {
                    triangle.calccoordstop(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
                }
                continue;
            }
            // This is the last type in the chain, so the type check and the Magnetic test are
            // merged and no continue is needed.
            if (item is XABCDPattern xabcdPattern && xabcdPattern.Magnetic)
            {
                xabcdPattern.SetDataMagnetic(OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData));
            }
        }
        LightningChart1.EndUpdate();
    }

    /// <summary>
    /// Null-guarded pass-through to the chart's batch update; pair each call with EndUpdate so the
    /// changes made in between are drawn together.
    /// </summary>
    public void BeginUpdate()
    {
        if (LightningChart1 != null)
        {
            LightningChart1.BeginUpdate();
        }
    }

    public void EndUpdate()
    {
        if (LightningChart1 != null)
        {
            LightningChart1.EndUpdate();
        }
    }

    /// <summary>
    /// Writes the chart to an image file at the given pixel size and returns whether the chart
    /// reported success; a missing chart also gives false.
    /// </summary>
    public bool SaveToFile(string fileName, int width, int height, bool AllowScreenCoordinateChanges = true)
    {
        if (LightningChart1 != null && LightningChart1.SaveToFile(fileName, width, height, AllowScreenCoordinateChanges))
        {
            // After a successful export the chart is repainted and the first grid row is set to 29
            // and then back to 30; the change in value makes WPF lay out the row again, leaving
            // its height at 30.
            LightningChart1.FullRepaint();
            ChartGrid.RowDefinitions[0].Height = new GridLength(29.0);
            ChartGrid.RowDefinitions[0].Height = new GridLength(30.0);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same export as SaveToFile, but written into a caller-supplied stream in the given image
    /// format.
    /// </summary>
    public bool SaveToStream(Stream stream, TargetImageFormat format, int width, int height, bool AllowScreenCoordinateChanges = true)
    {
        if (LightningChart1 != null && LightningChart1.SaveToStream(stream, format, width, height, AllowScreenCoordinateChanges))
        {
            // Same repaint and row-height toggle as after a file export.
            LightningChart1.FullRepaint();
            ChartGrid.RowDefinitions[0].Height = new GridLength(29.0);
            ChartGrid.RowDefinitions[0].Height = new GridLength(30.0);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Copies the rendered chart to the clipboard in the given format, with the same success result
    /// and layout refresh as the file and stream exports.
    /// </summary>
    public bool CopyToClipboard(ClipboardImageFormat format, int width, int height, bool AllowScreenCoordinateChanges = true)
    {
        if (LightningChart1 != null && LightningChart1.CopyToClipboard(format, width, height, AllowScreenCoordinateChanges))
        {
            LightningChart1.FullRepaint();
            ChartGrid.RowDefinitions[0].Height = new GridLength(29.0);
            ChartGrid.RowDefinitions[0].Height = new GridLength(30.0);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Restores full opacity to the candles while the pointer is over the chart; OnChartMouseLeave
    /// lowers the alpha to 150 of 255, so the price bars look dimmed when the pointer is elsewhere.
    /// </summary>
    private void OnChartMouseEnter(object sender, MouseEventArgs e)
    {
        if (stockSeries != null && stockSeries.Visible)
        {
            SetStockSeriesAlpha(stockSeries, byte.MaxValue);
        }
    }

    private void OnChartMouseLeave(object sender, MouseEventArgs e)
    {
        if (stockSeries != null && stockSeries.Visible)
        {
            SetStockSeriesAlpha(stockSeries, 150);
        }
    }

    /// <summary>
    /// Rewrites only the alpha channel of the up and down fills and stick colors, keeping their RGB
    /// values. A series that is not a StockSeries is left unchanged, though the batch update still
    /// runs.
    /// </summary>
    private void SetStockSeriesAlpha(SeriesBaseXY series, byte alpha)
    {
        LightningChart1.BeginUpdate();
        if (series is StockSeries)
        {
            StockSeries stockSeries = (StockSeries)series;
            Color colorFillUp = stockSeries.FillUp.Color;
            stockSeries.FillUp.Color = Color.FromArgb(alpha, colorFillUp.R, colorFillUp.G, colorFillUp.B);
            Color colorFillDown = stockSeries.FillDown.Color;
            stockSeries.FillDown.Color = Color.FromArgb(alpha, colorFillDown.R, colorFillDown.G, colorFillDown.B);
            Color colorStickUp = stockSeries.ColorStickUp;
            stockSeries.ColorStickUp = Color.FromArgb(alpha, colorStickUp.R, colorStickUp.G, colorStickUp.B);
            Color colorStickDown = stockSeries.ColorStickDown;
            stockSeries.ColorStickDown = Color.FromArgb(alpha, colorStickDown.R, colorStickDown.G, colorStickDown.B);
        }
        LightningChart1.EndUpdate();
    }

    /// <summary>
    /// Returns historicalFirstIndex for Fixed aggregation and historicalLastIndex for Auto, and 0
    /// for any other mode. SetData stores the minimum gap between bars, in seconds, in
    /// historicalFirstIndex, and TryGetDataRange treats the result as seconds.
    /// </summary>
    private int GetIntervalSeconds()
    {
        if (AggregationMode == DataAggregationMode.Fixed)
        {
            return historicalFirstIndex;
        }
        if (AggregationMode == DataAggregationMode.Auto)
        {
            return historicalLastIndex;
        }
        return 0;
    }

    /// <summary>
    /// Maps a point index on a series to the date range it covers and reports whether that range is
    /// valid. Both ends start at lastClickedTime, so every false return leaves that range.
    /// intradayData is true when the interval is below 86400 seconds, one day: 300-second bars give
    /// true, 86400-second bars give false, and the 0 returned for other aggregation modes gives
    /// true.
    /// </summary>
    private bool TryGetDataRange(int index, out DateTimeRange visibleDataRange, out bool intradayData, SeriesBaseXY series)
    {
        visibleDataRange = new DateTimeRange { Begin = lastClickedTime, End = lastClickedTime };
        intradayData = GetIntervalSeconds() < 86400;
        Indicator indicator = series.Tag as Indicator;
        if (indicator != null)
        {
            // An indicator series can start later than the price data, so the index is shifted by
            // the indicator's first point index; a first point index of 13 turns series index 5
            // into bar index 18.
            index += indicator.GetFirstPointIndex(series);
        }
        // Stock and volume series use the aggregated ranges in historicalDates when hasUnlistedBars is set; other
        // series use single bar times from dataDates.
        if ((series is StockSeries || series.Tag is Volume) && hasUnlistedBars && historicalDates != null)
        {
            // An out-of-range index, or no license, returns false with a range of lastClickedTime to lastClickedTime.
            if (index < 0 || index >= historicalDates.Length || licenseLevel == LicenseLevel.None)
            {
                return false;
            }
            visibleDataRange = historicalDates[index];
            return true;
        }
        TwoHistogramsAndLine twoHistogramsAndLine = series.Tag as TwoHistogramsAndLine;
        if (twoHistogramsAndLine != null)
        {
            // This path takes its range from the indicator and returns true without the bounds or
            // license checks used by the other paths.
            visibleDataRange = twoHistogramsAndLine.GetDateTimeRange(series, index);
        }
        else
        {
            if (index < 0 || dataDates == null || index >= dataDates.Length || licenseLevel == LicenseLevel.None)
            {
                return false;
            }
            visibleDataRange = new DateTimeRange { Begin = dataDates[index], End = dataDates[index] };
        }
        return true;
    }

    private void OnChartMessage(ChartMessageInfo info)
    {
    }

    /// <summary>
    /// Copies each bar into the chart's stock point struct, one to one and in the same order, and
    /// tags each point with a SeriesIndex holding its position i in the array.
    /// </summary>
    internal StockSeriesData[] CreateStockSeriesData(OhlcData[] data)
    {
        if (data == null && licenseLevel > LicenseLevel.None)
        {
            return null;
        }
        int num = data.Length;
        StockSeriesData[] array = new StockSeriesData[num];
        for (int i = 0; i < num; i++)
        {
            array[i].Date = data[i].DateTime;
            array[i].Open = data[i].Open;
            array[i].High = data[i].High;
            array[i].Low = data[i].Low;
            array[i].Close = data[i].Close;
            array[i].Volume = data[i].Volume;
            array[i].Tag = new ElvaRo.WPF.Charting.Tools.SeriesIndex
            {
                Index = i
            };
        }
        return array;
    }

    /// <summary>
    /// Builds one line point per bar, with X taken from xValues at the same index and Y set to the
    /// close price. xValues must hold at least as many entries as data, or indexing past its end
    /// throws.
    /// </summary>
    private SeriesPoint[] CreateLinePoints(OhlcData[] data, double[] xValues)
    {
        if (data == null && licenseLevel > LicenseLevel.None)
        {
            return null;
        }
        int num = data.Length;
        SeriesPoint[] array = new SeriesPoint[num];
        for (int i = 0; i < num; i++)
        {
            array[i].X = xValues[i];
            array[i].Y = data[i].Close;
        }
        return array;
    }

    /// <summary>
    /// Builds the mountain area so that each point spans from a low of 0 up to the close price,
    /// which makes the fill always start at zero. X values come from xValues by index, with the
    /// same length requirement as CreateLinePoints.
    /// </summary>
    private HighLowSeriesPoint[] CreateMountainPoints(OhlcData[] data, double[] xValues)
    {
        if (data == null && licenseLevel > LicenseLevel.None)
        {
            return null;
        }
        int num = data.Length;
        HighLowSeriesPoint[] array = new HighLowSeriesPoint[num];
        double num2 = 0.0;
        for (int i = 0; i < num; i++)
        {
            // HighLowSeriesPoint is a class in this chart, so each element is created first.
            array[i] = new HighLowSeriesPoint();
            array[i].X = xValues[i];
            array[i].YHigh = data[i].Close;
            array[i].YLow = num2;
        }
        return array;
    }

    /// <summary>
    /// Decides whether the bars for start to end must be fetched again rather than cut from
    /// tempLoaded. With no cached bars or no license the answer is always true. Otherwise it is
    /// true when start is before the first cached bar, or when the end date is past both
    /// lastTimestamp and the last cached bar's date.
    /// </summary>
    internal bool NeedsDataReload(DateTime start, DateTime end)
    {
        if (tempLoaded != null && tempLoaded.Length != 0 && licenseLevel > LicenseLevel.None)
        {
            if (start < tempLoaded[0].DateTime || (end.Date > lastTimestamp.Date && end.Date > tempLoaded[tempLoaded.Length - 1].DateTime.Date))
            {
                return true;
            }
            // Whole-day spans are compared by resolution name, so a range that falls into another
            // bucket also needs a reload: a cached span of 2000 days is Yearly and a request for
            // 100 days is Daily, so the method returns true.
            int num = (int)(lastTimestamp - firstTimestamp).TotalDays;
            int num2 = (int)(end - start).TotalDays;
            return GetResolutionName(num, firstTimestamp) != GetResolutionName(num2, start);
        }
        return true;
    }

    /// <summary>
    /// Puts a span of days into a resolution bucket: over 1825 days is Yearly, over 365 is Monthly
    /// and over 30 is Daily. A span of 30 days or less is Daily when start is more than 30 days
    /// before today, otherwise Intraday. For example, 10 days starting 60 days ago gives Daily, and
    /// 10 days starting 5 days ago gives Intraday.
    /// </summary>
    private string GetResolutionName(int days, DateTime start)
    {
        string result;
        if (days > 1825)
        {
            result = "Yearly";
        }
        else if (days > 365)
        {
            result = "Monthly";
        }
        else if (days > 30)
        {
            result = "Daily";
        }
        else if (start.Date < DateTime.Now.Date - TimeSpan.FromDays(30.0))
        {
            result = "Daily";
        }
        else
        {
            result = "Intraday";
        }
        return result;
    }

    /// <summary>
    /// Returns the bars whose time lies between start and end, both bounds inclusive, in source
    /// order. With no source given it filters tempLoaded, and it returns an empty array when
    /// nothing matches.
    /// </summary>
    internal OhlcData[] GetDataInRange(DateTime start, DateTime end, OhlcData[] source = null)
    {
        List<OhlcData> list = new List<OhlcData>();
        if (source == null)
        {
            source = tempLoaded;
        }
        foreach (OhlcData ohlcData in source)
        {
            if (ohlcData.DateTime >= start && ohlcData.DateTime <= end)
            {
                list.Add(ohlcData);
            }
        }
        return list.ToArray();
    }

    public OhlcData[] GetOhlcDataFromFile(string fileName, char delimiter = ',')
    {
        return OhlcDataRoutines.ReadOhlcDataFromTxtFile(fileName, delimiter);
    }

    /// <summary>
    /// Returns the full cached set in tempLoaded, while GetCurrentData returns loadedData, the
    /// array prepared for the chart; both hand back the stored arrays themselves.
    /// </summary>
    public OhlcData[] GetOhlcData()
    {
        return tempLoaded;
    }

    public OhlcData[] GetCurrentData()
    {
        return loadedData;
    }

    /// <summary>
    /// Replaces all chart data with data, which needs at least one bar and a license; otherwise
    /// only the No data error is shown. The first and last elements become firstTimestamp and
    /// lastTimestamp, so data is expected in time order.
    /// </summary>
    public void SetData(OhlcData[] data, string currency = " ", string title = " ")
    {
        if (data != null && data.Length > 0 && licenseLevel > LicenseLevel.None)
        {
            tempLoaded = data;
            // Currency and title are applied unless they equal the sentinel string, so the default
            // single-space arguments store a space. The remaining security fields are cleared
            // either way.
            if (currency != "\0\0\0")
            {
                SecurityInfo.Currency = currency;
            }
            if (title != "\0\0\0")
            {
                SecurityInfo.Name = title;
            }
            SecurityInfo.ExchangeShort = "";
            SecurityInfo.ExchangeLong = "";
            SecurityInfo.Price = 0.0;
            SecurityInfo.Symbol = "";
            SecurityInfo.Region = "";
            SecurityInfo.TimeZone = "";
            SecurityInfo.Type = "";
            // chartLoadedOk marks a fresh load, so the private SetData clears drawing tools when
            // AutoClearDrawingTools is not None.
            offlineSymbol = false;
            chartLoadedOk = true;
            // Every range button is unchecked and given the theme's normal font weight and colors.
            foreach (ToggleButton item in GetAllRangeButtons())
            {
                item.IsChecked = false;
                item.FontWeight = FontWeights.Normal;
                item.Foreground = (SolidColorBrush)Resources["ThemeForegroundColor"];
                item.Background = (SolidColorBrush)Resources["ThemeBackgroundColor"];
            }
            firstTimestamp = data[0].DateTime;
            lastTimestamp = data[data.Length - 1].DateTime;
            SetData(data, dataAppend: false, autoZoomIn: true);
            return;
        }
        ShowLicenseError("No data");
    }

    /// <summary>
    /// Rebuilds the chart from data. The date origin becomes midnight of the first bar, and
    /// historicalFirstIndex becomes the smallest gap between bars in seconds. SetupOhlcData must
    /// run before loadedData is read below. A load that does not append also resets the instrument
    /// and update state and moves the X axis date origin.
    /// </summary>
    private void SetData(OhlcData[] data, bool dataAppend, bool autoZoomIn = false)
    {
        if (data == null || (data.Length < 1 && licenseLevel > LicenseLevel.None))
        {
            ShowLicenseError("No data");
            return;
        }
        historicalStartingDate = new DateTime(data[0].DateTime.Year, data[0].DateTime.Month, data[0].DateTime.Day);
        historicalFirstIndex = OhlcDataRoutines.GetMinimumIntervalSeconds(data);
        SetupOhlcData(data);
        LightningChart1.BeginUpdate();
        if (!dataAppend)
        {
            preLoadedData = data;
            isUpdating = true;
            TradingData = data;
            unlistedBarsStartIndex = 1;
            selectedInstrument = 0;
            xAxisMain.SetDateOrigin(historicalStartingDate);
        }
        // From here on the method works on loadedData, the array prepared by SetupOhlcData, not on the data
        // that was passed in; the passed data only feeds the origin and interval above.
        data = loadedData;
        Definitions.cachedData = loadedData;
        // Only the series for the current chart type is filled; Mountain fills both the area and
        // the close line.
        if (PriceChartType == PriceChartType.Candlestick || PriceChartType == PriceChartType.Bars)
        {
            stockSeries.DataPoints = CreateStockSeriesData(data);
        }
        else if (PriceChartType == PriceChartType.Line)
        {
            pointLineSeriesNoExchangeData.Points = CreateLinePoints(data, dataValues);
        }
        else if (PriceChartType == PriceChartType.Mountain)
        {
            HighLow.Points = CreateMountainPoints(data, dataValues);
            pointLineSeriesNoExchangeData.Points = CreateLinePoints(data, dataValues);
        }
        // The title and Y axis label are set only when the load does not append. The axis shows
        // Name - Currency, or just the name when the currency is empty.
        if (!dataAppend)
        {
            LightningChart1.Title.Text = SecurityInfo.ToString();
            yAxisMain.Title.Text = (SecurityInfo.Currency != "") ? string.Format("{0} - {1}", SecurityInfo.Name, SecurityInfo.Currency) : SecurityInfo.Name;
        }
        // chartLoadedOk is set true by the public load and append paths and cleared at the end, so drawing
        // tools are cleared at most once per load.
        if (AutoClearDrawingTools != ClearDrawingTools.None && chartLoadedOk)
        {
            DisposeAllDrawingTools();
        }
        // The order matters here: indicators are rebuilt first, the view is zoomed if asked,
        // time-scale bins are updated, and only then are drawing tools recalculated against
        // loadedData.
        AddIndicatorsAndCommitChanges(indicatorCollection.ToList(), IndicatorUpdateFlags.Appearance | IndicatorUpdateFlags.Data);
        if (autoZoomIn)
        {
            ZoomToFit();
        }
        UpdateTimeScaleBins(false);
        UpdateDrawingTools(drawingToolCollection.ToList(), DrawingToolsUpdateFlags.Appearance | DrawingToolsUpdateFlags.Calculations);
        // Item width is adjusted only for candle and bar charts that have no aggregated unlisted
        // bars.
        if ((PriceChartType == PriceChartType.Candlestick || PriceChartType == PriceChartType.Bars) && !hasUnlistedBars)
        {
            UpdateItemWidth();
        }
        // An empty message clears any earlier error. The price grid line then moves to the last
        // close, colored by GetLastPriceColor.
        ShowLicenseError("");
        gridLines.SetValue(GetLastClosePrice());
        gridLines.SetValueLabelStyle(GetLastPriceColor());
        // OhlcDataModified is raised inside the batch update, before EndUpdate.
        OhlcDataModified?.Invoke();
        LightningChart1.EndUpdate();
        chartLoadedOk = false;
        isUpdating = false;
    }

    /// <summary>
    /// Appends bars to the cached set in tempLoaded, or starts the set when the cache is empty;
    /// empty or null input only shows an error. When any new bar is earlier than the last cached
    /// bar, the combined set is sorted by time and reloaded through SetData. Otherwise the chart
    /// arrays are rebuilt directly and the new bars are passed to SetChartData.
    /// </summary>
    public void AddData(OhlcData[] data, string currency = " ", string title = " ", bool zoomToFit = true)
    {
        if (data == null || data.Length == 0)
        {
            ShowLicenseError("Empty data");
            return;
        }
        // SecurityInfo is reset only when at least one of currency or title differs from the
        // sentinel string, and each of the two is then applied on its own.
        if (currency != "\0\0\0" || title != "\0\0\0")
        {
            if (currency != "\0\0\0")
            {
                SecurityInfo.Currency = currency;
            }
            if (title != "\0\0\0")
            {
                SecurityInfo.Name = title;
            }
            SecurityInfo.ExchangeShort = "";
            SecurityInfo.ExchangeLong = "";
            SecurityInfo.Price = 0.0;
            SecurityInfo.Symbol = "";
            SecurityInfo.Region = "";
            SecurityInfo.TimeZone = "";
            SecurityInfo.Type = "";
        }
        foreach (ToggleButton item2 in GetAllRangeButtons())
        {
            item2.IsChecked = false;
            item2.FontWeight = FontWeights.Normal;
            item2.Foreground = (SolidColorBrush)Resources["ThemeForegroundColor"];
            item2.Background = (SolidColorBrush)Resources["ThemeBackgroundColor"];
        }
        // flag stays true while every new bar is no earlier than the last cached bar. With the
        // cache ending at 10:00, new bars at 10:05 and 10:10 keep it true, while one at 09:55 sets
        // it false.
        bool flag = true;
        OhlcData[] allData;
        if (tempLoaded == null || tempLoaded.Length == 0)
        {
            tempLoaded = data;
            allData = data;
            // On a first load the date origin becomes midnight of the first bar; later appends
            // keep it, so existing bars keep their X values.
            historicalStartingDate = new DateTime(data[0].DateTime.Year, data[0].DateTime.Month, data[0].DateTime.Day);
        }
        else
        {
            OhlcData[] array = data;
            foreach (OhlcData ohlcData in array)
            {
                if (ohlcData.DateTime < tempLoaded[tempLoaded.Length - 1].DateTime)
                {
                    flag = false;
                }
            }
            // The combined array holds the old bars followed by the new ones and replaces
            // tempLoaded.
            allData = new OhlcData[tempLoaded.Length + data.Length];
            Array.Copy(tempLoaded, allData, tempLoaded.Length);
            Array.Copy(data, 0, allData, tempLoaded.Length, data.Length);
            tempLoaded = allData;
        }
        offlineSymbol = false;
        chartLoadedOk = true;
        firstTimestamp = allData[0].DateTime;
        lastTimestamp = allData[allData.Length - 1].DateTime;
        if (!flag)
        {
            // OrderBy is a stable sort, so bars with equal times keep their relative order.
            List<OhlcData> list = (from li in allData.ToList()
                orderby li.DateTime
                select li).ToList();
            SetData(list.ToArray(), dataAppend: false, zoomToFit);
        }
        else
        {
            // In the in-order path the interval is measured on the new bars only, while the whole
            // combined set is copied into dataDates, loadedData and dataValues.
            historicalFirstIndex = OhlcDataRoutines.GetMinimumIntervalSeconds(data);
            int num = allData.Length;
            dataDates = new DateTime[num];
            loadedData = new OhlcData[num];
            dataValues = new double[num];
            // Each index is written by exactly one iteration, so the parallel fill needs no
            // locking; the X value of bar i is its date, in seconds from the date origin.
            System.Threading.Tasks.Parallel.For(0, num, delegate(int i)
            {
                dataDates[i] = allData[i].DateTime;
                loadedData[i] = allData[i];
                dataValues[i] = (allData[i].DateTime - historicalStartingDate).TotalSeconds;
            });
            // Only the newly added bars are passed here, while the arrays above already hold the
            // whole set.
            SetChartData(data, false, zoomToFit);
        }
    }
}
