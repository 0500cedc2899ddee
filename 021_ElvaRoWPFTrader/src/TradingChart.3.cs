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
    public sealed partial class TradingChart : DataAwareControl, IComponentConnector
    {

        #region Methods

        /// <summary>
        /// Replaces or appends price bars and refreshes series, indicators, drawing tools and the
        /// last-price marker inside one BeginUpdate/EndUpdate batch.
        /// </summary>
        private void SetChartData(OhlcData[] data, bool appendOnly, bool zoomToFit = false)
        {
            //Update chart:
            //  If appendOnly == true, only new data is added
            //  If zoomToFit == true, zoom to fit is enabeld

            if (data == null || data.Length < 1)
            {
                this.olrac(lhjoe.olsmo(33975));
                return;
            }

            olqwf.BeginUpdate();

            // A full load resets the stored data and X state and resets the date origin of the X
            // axis.
            if (appendOnly == false)
            {
                olqwn = olqwr;
                olqyh = true;
                this.TradingData = olqwr;
                olqwt = 1;
                olqyq = 0;

                olquz.SetDateOrigin(olqwz);
            }

            Array.Copy(olqwo, olqwo.Length - data.Length, data, 0, data.Length);

            double[] xValues = new double[data.Length];
            // The X values of the new bars are the last data.Length entries of the stored X array.
            Array.Copy(olqwq, olqwq.Length - data.Length, xValues, 0, data.Length);

            Definitions.olqto = olqwo;

            if (this.PriceChartType == PriceChartType.Candle || this.PriceChartType == PriceChartType.Bars)
            {
                olqwi.AddPoints(olrax(data), false);
            }
            else if (this.PriceChartType == PriceChartType.Line)
            {
                olqwk.AddPoints(olray(data, xValues), false);
            }
            else if (this.PriceChartType == PriceChartType.Mountain)
            {
                // Mountain mode needs both the filled area and its outline line.
                olqwj.AddValues(olraz(data, xValues));
                olqwk.AddPoints(olray(data, xValues), false);
            }

            if (appendOnly == false)
            {
                olqwf.Title.Text = this.olqxo.ToString();
                olqwg.Title.Text = this.olqxo.Currency == "" ? this.olqxo.Name : string.Format(lhjoe.olsmo(34025), this.olqxo.Name, this.olqxo.Currency);
            }

            if (AutoClearDrawingTools != ClearDrawingTools.None)
            {
                DisposeAllDrawingTools();
            }

            this.olrap(olqyv.ToList(), IndicatorUpdateFlags.Appearance | IndicatorUpdateFlags.Data);

            if (zoomToFit == true)
            {
                ZoomToFit();
            }

            this.olrad(false);

            this.olraq(olqyw.ToList(), DrawingToolsUpdateFlags.Appearance | DrawingToolsUpdateFlags.Calculations);

            // Item width is recalculated only for candle and bar styles, and only when olqws is
            // false.
            if (this.PriceChartType == PriceChartType.Candle || this.PriceChartType == PriceChartType.Bars)
            {
                if (olqws == false)
                {
                    UpdateItemWidth();
                }
            }

            // Clears any earlier status message after a successful load.
            this.olrac("");

            olqwl.olqvk(GetLastClosePrice());
            olqwl.olqvl(GetLastPriceColor());

            if (olqyt != null)
            {
                olqyt();
            }

            olqwf.EndUpdate();

            // These flags are cleared only after EndUpdate, so they stay set during the whole
            // refresh.
            olqxu = false;
            olqyh = false;
        }

        public void UpdateLastDataPoint(OhlcData dataPoint)
        {
            // Nothing can be updated before a data set has been loaded, so only a status message
            // is shown.
            if (olqwr == null || olqwr.Length == 0)
            {
                this.olrac(lhjoe.olsmo(34080));
                return;
            }

            olqwf.BeginUpdate();

            // The new point takes the timestamp of the current last bar, so a live update replaces
            // that bar and never adds or moves one in time.
            dataPoint.DateTime = this.olqwn[this.olqwn.Length - 1].DateTime;

            // All four bar arrays are overwritten so that series, indicators and last-price
            // readouts see the same values.
            olqwr[olqwr.Length - 1] = dataPoint;
            olqwn[olqwn.Length - 1] = dataPoint;
            olqwo[olqwo.Length - 1] = dataPoint;
            TradingData[TradingData.Length - 1] = dataPoint;

            if (this.PriceChartType == PriceChartType.Candle || this.PriceChartType == PriceChartType.Bars)
            {
                StockSeriesData stockData = olrax(new OhlcData[] { dataPoint })[0];
                // Only the last item is replaced and invalidated; earlier points are not rebuilt.
                olqwi.DataPoints[olqwi.DataCount - 1] = stockData;
                olqwi.InvalidateData();
            }
            else if (this.PriceChartType == PriceChartType.Line)
            {
                olqwk.Points[olqwk.PointCount - 1].Y = dataPoint.Close;
                olqwk.InvalidateData();
            }
            else if (this.PriceChartType == PriceChartType.Mountain)
            {
                olqwj.Points[olqwj.PointCount - 1].YHigh = dataPoint.Close;
                olqwk.Points[olqwk.PointCount - 1].Y = dataPoint.Close;

                olqwj.InvalidateData();
                olqwk.InvalidateData();
            }

            this.olrap(olqyv.ToList(), IndicatorUpdateFlags.Appearance | IndicatorUpdateFlags.Data);
            this.olraq(olqyw.ToList(), DrawingToolsUpdateFlags.Appearance | DrawingToolsUpdateFlags.Calculations);

            olqwf.EndUpdate();
            olqwl.olqvk(GetLastClosePrice());
            olqwl.olqvl(GetLastPriceColor());

            if (olqyt != null)
            {
                olqyt();
            }
        }

        public SecondarySymbol AddSecondaryDataset(string name)
        {
            // The price axis is switched to percentage before the comparison symbol is added as an
            // indicator.
            PriceAxisType = AxisType.Percentage;
            SecondarySymbol secondarySymbol = new SecondarySymbol(name);
            Indicators.Add(secondarySymbol);
            return secondarySymbol;
        }

        internal double[] GetXValues()
        {
            if (olqws)
            {
                return olqww;
            }

            return olqwq;
        }

        internal double GetLastClosePrice()
        {
            if (olqwo == null || olqwo.Length < 1)
            {
                return 0.0;
            }

            return olqwo[olqwo.Length - 1].Close;
        }

        internal Color GetLastPriceColor()
        {
            if (olqwo == null || olqwo.Length < 1)
            {
                return Definitions.AppearanceSettings.CandleUpColor;
            }

            // A bar whose close equals its open counts as an up bar. Without data the up colour is
            // returned.
            if (olqwo[olqwo.Length - 1].Close >= olqwo[olqwo.Length - 1].Open)
            {
                return Definitions.AppearanceSettings.CandleUpColor;
            }
            else
            {
                return Definitions.AppearanceSettings.CandleDownColor;
            }
        }

        /// <summary>
        /// Times before the first stored time or after the last are clamped to the smallest or
        /// largest X value. An empty time array makes Min() throw InvalidOperationException.
        /// </summary>
        public double DateTimeToXValue(DateTime dateTime)
        {
            double xValue = 0.0;

            if (dateTime < olqwp.Min())
            {
                return olqwq.Min();
            }
            else if (dateTime > olqwp.Max())
            {
                return olqwq.Max();
            }

            for (int i = 0; i < olqwp.Length; i++)
            {
                if (dateTime == olqwp[i])
                {
                    xValue = olqwq[i];
                    break;
                }
                else if (i > 0 && dateTime > olqwp[i - 1] && dateTime < olqwp[i])
                {
                    // Linear interpolation by ticks between neighbouring bars. With bars at 10:00
                    // (X 3) and 10:10 (X 4), 10:04 gives a fraction of 0.4 and an X of 3.4.
                    double fraction = (double)(dateTime.Ticks - olqwp[i - 1].Ticks) / (double)(olqwp[i].Ticks - olqwp[i - 1].Ticks);
                    xValue = olqwq[i - 1] + ((olqwq[i] - olqwq[i - 1]) * fraction);
                }
            }

            // Stays 0.0 when no exact match or interval is found inside the range.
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

            // Narrow items below 5 px get a 1 px stick, wider ones 2 px.
            if (itemWidth < 5)
            {
                olqwi.StickWidth = 1;
            }
            else
            {
                olqwi.StickWidth = 2;
            }

            olqwi.ItemWidth = itemWidth;
        }

        private int GetPixelsPerItem()
        {
            // The X range is rounded up before dividing. For example, 800 px over a range of 99.2
            // becomes 800 / 100 = 8 px per item.
            int xRange = (int)Math.Ceiling(olquz.Maximum - olquz.Minimum);
            return (int)(olquy.GetMarginsRect(true).Width / xRange);
        }
        #endregion
    }
}
