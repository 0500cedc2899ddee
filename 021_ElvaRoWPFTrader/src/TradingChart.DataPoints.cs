/*
 * Feeds OHLC bars into the trading chart and keeps its price series, indicators, drawing tools and
 * last-price gridline in step. SetChartData loads or appends a batch, copying bar values and X
 * positions from the tail of the loaded arrays into the series that matches PriceChartType.
 * UpdateLastDataPoint rewrites only the final bar in place. Both wrap their series changes in
 * BeginUpdate/EndUpdate, then refresh indicators and drawing tools and raise OhlcDataModified. The
 * remaining helpers convert between bar indexes, dates and X-axis values, and size candles from
 * the pixels available per bar.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.SeriesXY;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows;
using ElvaRo.WPF.Trader.TechnicalIndicators;
using ElvaRo.WPF.Trader.DrawingTools;

namespace ElvaRo.WPF.Trader
{
    public sealed partial class TradingChart : DataAwareControl
    {

        #region Methods

        /// <summary>
        /// Rejects null or empty input before any chart state changes. A full load (appendOnly
        /// false) points the loaded arrays at tempLoaded and resets the axis date origin, while an
        /// append keeps them. Zoom to fit runs after indicators are rebuilt and before the
        /// time-scale bins are updated.
        /// </summary>
        private void SetChartData(OhlcData[] data, bool appendOnly, bool zoomToFit = false)
        {
            //Update chart:
            //  If appendOnly == true, only new data is added
            //  If zoomToFit == true, zoom to fit is enabeld

            if (data == null || data.Length < 1)
            {
                this.ShowLicenseError(lhjoe.olsmo(33975));
                return;
            }

            // This BeginUpdate pairs with the EndUpdate near the end; the early return above comes
            // before it, so no update is left open.
            LightningChart1.BeginUpdate();

            if (appendOnly == false)
            {
                // A full reload points preLoadedData and TradingData at tempLoaded and resets the
                // instrument selection and the unlisted-bar start index; isUpdating stays true
                // until the end of the method.
                preLoadedData = tempLoaded;
                isUpdating = true;
                this.TradingData = tempLoaded;
                unlistedBarsStartIndex = 1;
                selectedInstrument = 0;

                xAxisMain.SetDateOrigin(historicalStartingDate);
            }

            // Overwrites the contents of data with the last data.Length bars of loadedData, so
            // loadedData must hold at least that many items or Array.Copy throws.
            Array.Copy(loadedData, loadedData.Length - data.Length, data, 0, data.Length);

            double[] xValues = new double[data.Length];
            // X values come from the same tail of dataValues, so xValues[i] lines up with data[i];
            // with 3 bars and 10 values, indexes 7 to 9 are used.
            Array.Copy(dataValues, dataValues.Length - data.Length, xValues, 0, data.Length);

            Definitions.cachedData = loadedData;

            if (this.PriceChartType == PriceChartType.Candle || this.PriceChartType == PriceChartType.Bars)
            {
                stockSeries.AddPoints(CreateStockSeriesData(data), false);
            }
            else if (this.PriceChartType == PriceChartType.Line)
            {
                pointLineSeriesNoExchangeData.AddPoints(CreateLinePoints(data, xValues), false);
            }
            else if (this.PriceChartType == PriceChartType.Mountain)
            {
                // Mountain style draws two series from the same bars: a high-low fill and the
                // close line.
                HighLow.AddValues(CreateMountainPoints(data, xValues));
                pointLineSeriesNoExchangeData.AddPoints(CreateLinePoints(data, xValues), false);
            }

            if (appendOnly == false)
            {
                LightningChart1.Title.Text = this.SecurityInfo.ToString();
                // With an empty currency the axis title is just the security name; otherwise a
                // formatted string combines the name and the currency.
                yAxisMain.Title.Text = this.SecurityInfo.Currency == "" ? this.SecurityInfo.Name : string.Format(lhjoe.olsmo(34025), this.SecurityInfo.Name, this.SecurityInfo.Currency);
            }

            // Any setting other than None disposes all drawing tools on every call, appends
            // included.
            if (AutoClearDrawingTools != ClearDrawingTools.None)
            {
                DisposeAllDrawingTools();
            }

            this.AddIndicatorsAndCommitChanges(indicatorCollection.ToList(), IndicatorUpdateFlags.Appearance | IndicatorUpdateFlags.Data);

            if (zoomToFit == true)
            {
                ZoomToFit();
            }

            this.UpdateTimeScaleBins(false);

            this.UpdateDrawingTools(drawingToolCollection.ToList(), DrawingToolsUpdateFlags.Appearance | DrawingToolsUpdateFlags.Calculations);

            // Item width is recalculated only for candle and bar styles, and only when hasUnlistedBars is
            // false.
            if (this.PriceChartType == PriceChartType.Candle || this.PriceChartType == PriceChartType.Bars)
            {
                if (hasUnlistedBars == false)
                {
                    UpdateItemWidth();
                }
            }

            this.ShowLicenseError("");

            // The last-price gridline reads the final close and its up or down color from
            // loadedData.
            gridLines.SetValue(GetLastClosePrice());
            gridLines.SetValueLabelStyle(GetLastPriceColor());

            // Subscribers are notified while the chart is still inside BeginUpdate, unlike in
            // UpdateLastDataPoint, where the event follows EndUpdate.
            if (OhlcDataModified != null)
            {
                OhlcDataModified();
            }

            LightningChart1.EndUpdate();

            chartLoadedOk = false;
            isUpdating = false;
        }

        /// <summary>
        /// Replaces the final bar in place instead of adding one; it needs tempLoaded to be
        /// non-empty and the other three arrays to hold at least one item each.
        /// </summary>
        public void UpdateLastDataPoint(OhlcData dataPoint)
        {
            if (tempLoaded == null || tempLoaded.Length == 0)
            {
                this.ShowLicenseError(lhjoe.olsmo(34080));
                return;
            }

            LightningChart1.BeginUpdate();

            // The new point takes the date of the last preloaded bar, so it lands on the same slot
            // of the time axis.
            dataPoint.DateTime = this.preLoadedData[this.preLoadedData.Length - 1].DateTime;

            tempLoaded[tempLoaded.Length - 1] = dataPoint;
            preLoadedData[preLoadedData.Length - 1] = dataPoint;
            loadedData[loadedData.Length - 1] = dataPoint;
            TradingData[TradingData.Length - 1] = dataPoint;

            if (this.PriceChartType == PriceChartType.Candle || this.PriceChartType == PriceChartType.Bars)
            {
                StockSeriesData stockData = CreateStockSeriesData(new OhlcData[] { dataPoint })[0];
                // Candle and bar styles swap in a fully rebuilt last item; the line and mountain
                // styles below change only the Y of their last point, setting it to the close.
                stockSeries.DataPoints[stockSeries.DataCount - 1] = stockData;
                stockSeries.InvalidateData();
            }
            else if (this.PriceChartType == PriceChartType.Line)
            {
                pointLineSeriesNoExchangeData.Points[pointLineSeriesNoExchangeData.PointCount - 1].Y = dataPoint.Close;
                pointLineSeriesNoExchangeData.InvalidateData();
            }
            else if (this.PriceChartType == PriceChartType.Mountain)
            {
                HighLow.Points[HighLow.PointCount - 1].YHigh = dataPoint.Close;
                pointLineSeriesNoExchangeData.Points[pointLineSeriesNoExchangeData.PointCount - 1].Y = dataPoint.Close;

                HighLow.InvalidateData();
                pointLineSeriesNoExchangeData.InvalidateData();
            }

            this.AddIndicatorsAndCommitChanges(indicatorCollection.ToList(), IndicatorUpdateFlags.Appearance | IndicatorUpdateFlags.Data);
            this.UpdateDrawingTools(drawingToolCollection.ToList(), DrawingToolsUpdateFlags.Appearance | DrawingToolsUpdateFlags.Calculations);

            LightningChart1.EndUpdate();
            gridLines.SetValue(GetLastClosePrice());
            gridLines.SetValueLabelStyle(GetLastPriceColor());

            if (OhlcDataModified != null)
            {
                OhlcDataModified();
            }
        }

        public SecondarySymbol AddSecondaryDataset(string name)
        {
            // Switches the price axis to percentage before the symbol joins the indicators, and
            // returns the new symbol to the caller.
            PriceAxisType = AxisType.Percentage;
            SecondarySymbol secondarySymbol = new SecondarySymbol(name);
            Indicators.Add(secondarySymbol);
            return secondarySymbol;
        }

        internal double[] GetXValues()
        {
            // With unlisted bars, X positions come from historicalValues instead of dataValues;
            // BarIndexToXValue reads through here.
            if (hasUnlistedBars)
            {
                return historicalValues;
            }

            return dataValues;
        }

        /// <summary>
        /// The X of the bar at <paramref name="index"/>: its date on the time axis, and past either end
        /// of the data (or with no data) one bin's seconds further for each bar.
        /// </summary>
        internal double BarIndexToXValue(int index)
        {
            double[] x = GetXValues();
            if (x == null || x.Length == 0)
                return index * (double)GetIntervalSeconds();
            // Example with 5 values: index 7 clamps to 4 and returns x[4] plus 3 bins; index -2
            // clamps to 0 and returns x[0] minus 2 bins.
            int nearest = Math.Min(Math.Max(index, 0), x.Length - 1);
            return x[nearest] + (index - nearest) * (double)GetIntervalSeconds();
        }

        internal double GetLastClosePrice()
        {
            if (loadedData == null || loadedData.Length < 1)
            {
                return 0.0;
            }

            return loadedData[loadedData.Length - 1].Close;
        }

        internal Color GetLastPriceColor()
        {
            if (loadedData == null || loadedData.Length < 1)
            {
                return Definitions.AppearanceSettings.CandleUpColor;
            }

            // A close equal to the open counts as up.
            if (loadedData[loadedData.Length - 1].Close >= loadedData[loadedData.Length - 1].Open)
            {
                return Definitions.AppearanceSettings.CandleUpColor;
            }
            else
            {
                return Definitions.AppearanceSettings.CandleDownColor;
            }
        }

        public double DateTimeToXValue(DateTime dateTime)
        {
            double xValue = 0.0;

            // Dates before the first or after the last clamp to the smallest or largest X value.
            // dataDates must not be empty, as Min and Max throw on an empty sequence.
            if (dateTime < dataDates.Min())
            {
                return dataValues.Min();
            }
            else if (dateTime > dataDates.Max())
            {
                return dataValues.Max();
            }

            for (int i = 0; i < dataDates.Length; i++)
            {
                if (dateTime == dataDates[i])
                {
                    xValue = dataValues[i];
                    break;
                }
                else if (i > 0 && dateTime > dataDates[i - 1] && dateTime < dataDates[i])
                {
                    // Between two known dates the X value is interpolated linearly by ticks: with
                    // 10:00 at X 100 and 10:10 at X 200, 10:04 has fraction 0.4 and gives X 140.
                    double fraction = (double)(dateTime.Ticks - dataDates[i - 1].Ticks) / (double)(dataDates[i].Ticks - dataDates[i - 1].Ticks);
                    xValue = dataValues[i - 1] + ((dataValues[i] - dataValues[i - 1]) * fraction);
                }
            }

            return xValue;
        }

        /// <summary>
        /// Sets the width of bars and candles from the pixels available per item, at most 10.
        /// </summary>
        private void UpdateItemWidth()
        {
            int itemWidth = GetPixelsPerItem();

            if (itemWidth > 10)
            {
                itemWidth = 10;
            }

            // Narrow items get a 1-pixel stick and wider ones a 2-pixel stick. For example, 14
            // pixels per item is capped to width 10 with stick 2, and 4 pixels gives width 4 with
            // stick 1.
            if (itemWidth < 5)
            {
                stockSeries.StickWidth = 1;
            }
            else
            {
                stockSeries.StickWidth = 2;
            }

            stockSeries.ItemWidth = itemWidth;
        }

        private int GetPixelsPerItem()
        {
            // The X range, in seconds, is counted in bars (one bin's seconds each) and rounded up
            // before dividing. For example, 800 px over 99.2 bars becomes 800 / 100 = 8 px per item.
            int xRange = (int)Math.Ceiling((xAxisMain.Maximum - xAxisMain.Minimum) / GetIntervalSeconds());
            // The graph area's width is divided by the bar count and truncated, so 810 px over 100
            // bars also gives 8.
            return (int)(ViewXY1.GetMarginsRect(true).Width / xRange);
        }
        #endregion
    }
}
