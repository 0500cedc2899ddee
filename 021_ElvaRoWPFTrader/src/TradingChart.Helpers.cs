using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Trader.TradingDataCursors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Threading.Tasks;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.TechnicalIndicators;

namespace ElvaRo.WPF.Trader
{
    /// <summary>
    /// Special chart for trading applications that contains all needed components: stock series, data cursor, technical indicators, analysis tools etc.
    /// </summary>
    public sealed partial class TradingChart : DataAwareControl
    {
        #region ChartType StyleMethod
        /// <summary>
        /// Sets the fill color for bullish data points.
        /// </summary>
        /// <param name="color">New color from System.Windows.Media.Color</param>
        public void SetPositiveBodyColor(Color color)
        {
            stockSeries.FillUp.Color = color;
        }

        /// <summary>
        /// Sets the border color for bullish data points.
        /// </summary>
        /// <param name="color">New color from System.Windows.Media.Color</param>
        public void SetPositiveWickColor(Color color)
        {
            stockSeries.ColorStickUp = color; 
        }

        /// <summary>
        /// Sets the fill color for bearish data points.
        /// </summary>
        /// <param name="color">New color from System.Windows.Media.Color</param>
        public void SetNegativeBodyColor(Color color)
        {
            stockSeries.FillDown.Color = color;
        }

        /// <summary>
        /// Sets the border color for bearish data points.
        /// </summary>
        /// <param name="color">New color from System.Windows.Media.Color</param>
        public void SetNegativeWickColor(Color color)
        {
            stockSeries.ColorStickDown = color;
        }

        /// <summary>
        /// Sets the line color for high low series and point line series.
        /// </summary>
        /// <param name="color">New color from System.Windows.Media.Color</param>
        public void SetLineColor(Color color)
        {
            pointLineSeriesNoExchangeData.LineStyle.Color = color;
            // The line and point styles are set together so the markers match the line.
            pointLineSeriesNoExchangeData.PointStyle.Color1 = color;

            HighLow.LineStyleHigh.Color = color;
            HighLow.PointStyleHigh.Color1 = color;
            // The mountain fill reuses the line colour at alpha 100 of 255, about 39% opacity, so
            // the area stays lighter than its outline.
            HighLow.Fill.Color = System.Windows.Media.Color.FromArgb(100, color.R, color.G, color.B);
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// Returns X axes first, then Y axes, in a new list, so callers can change the list without
        /// affecting the chart.
        /// </summary>
        private List<AxisBase> TradingChartAxis()
        {
            List<AxisBase> axis = new List<AxisBase>();
            axis.AddRange(ViewXY1.XAxes);
            axis.AddRange(ViewXY1.YAxes);
            return axis;
        }

        /// <summary>
        /// Changes the chart type to ElvaRo.WPF.Trader.PriceChartType
        /// </summary>
        internal void ChangeChartTypeInternal(PriceChartType priceChartType)
        {
            // The method does nothing until the chart and the line series exist.
            if (LightningChart1 == null || pointLineSeriesNoExchangeData == null)
            {
                return;
            }

            // All visibility and style changes are batched between BeginUpdate and EndUpdate so
            // the chart redraws once.
            LightningChart1.BeginUpdate();

            // Every price series is hidden first, and each branch then shows only the series it
            // needs.
            pointLineSeriesNoExchangeData.Visible = false;
            HighLow.Visible = false;
            stockSeries.Visible = false;

            // Candlestick is the default menu label, so a type that matches no branch still checks
            // the Candlestick entry while all series stay hidden.
            string menuItem = "Candlestick";
            if (priceChartType == PriceChartType.Candlestick)
            {
                stockSeries.Visible = true;
                stockSeries.Style = StockStyle.CandleStick;

                ChartTypeMenu.Style = this.FindResource("ChartTypeMenuPrice") as Style;
            }
            else if (priceChartType == PriceChartType.Bars)
            {
                stockSeries.Visible = true;
                stockSeries.Style = StockStyle.Bars;

                menuItem = "Bar";
                ChartTypeMenu.Style = this.FindResource("ChartTypeMenuBar") as Style;
            }
            else if (priceChartType == PriceChartType.Line)
            {
                pointLineSeriesNoExchangeData.Visible = true;
                menuItem = "Line";

                ChartTypeMenu.Style = this.FindResource("ChartTypeMenuLine") as Style;
            }
            else if (priceChartType == PriceChartType.Mountain)
            {
                HighLow.Visible = true;
                menuItem = "Mountain";

                ChartTypeMenu.Style = this.FindResource("ChartTypeMenuMountain") as Style;
                // Mountain displays the area series together with the line series drawn over it.
                pointLineSeriesNoExchangeData.Visible = true;
            }

            if (preLoadedData != null)
            {
                // Data is pushed again so the newly visible series gets the current points.
                SetData(preLoadedData, true, false);
            }

            if (dataCursor != null)
            {
                // The data cursor is refreshed because the visible series changed.
                dataCursor.updateCursor();
            }

            LightningChart1.EndUpdate();
            // Menu entries are matched by their header text, so the menuItem strings must equal
            // the headers exactly. Exactly one entry ends up checked when a header matches.
            foreach (MenuItem item in ChartTypeItem.Items.OfType<MenuItem>())
            {
                if (item.IsChecked)
                {
                    item.IsChecked = false;
                }
                if(item.Header.ToString() == menuItem)
                {
                    item.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Changes the axis type to ElvaRo.WPF.Trader.AxisType
        /// </summary>
        internal void ChangeAxisTypeInternal(AxisType axisType)
        {
            BeginUpdate();

            // Percentage keeps a linear scale and differs only in the argument passed to
            // SetYAxesToPercentage.
            if (axisType == AxisType.Linear)
            {
                yAxisMain.ScaleType = Charting.ScaleType.Linear;
                SetYAxesToPercentage(false);
            }
            else if (axisType == AxisType.Percentage)
            {
                yAxisMain.ScaleType= Charting.ScaleType.Linear;
                SetYAxesToPercentage(true);
            }
            else if (axisType == AxisType.Logarithmic)
            {
                // A logarithmic scale cannot plot zero or negative values.
                yAxisMain.ScaleType = Charting.ScaleType.Logarithmic;
                SetYAxesToPercentage(false);
            }

            EndUpdate();
        }

        /// <summary>
        /// Loads historical data of the symbol for the given time range
        /// </summary>
        internal void UseSampleData(string symbol, DateTime startTime, DateTime endTime)
        {
            ShowLicenseError("Loading chart symbol data...");
            GetDataForRangeAsync(symbol,startTime,endTime, new Action<OhlcData[], int, string>(ValidateAndLoadTradingData));
        }

        /// <summary>
        /// Gets the close values of the symbol during the run-time
        /// </summary>
        internal double[] GetDataValues(string symbol)
        {
            double[] dataarray = null;
            bool check = true;
            string TextStatus = "";
            ShowLicenseError("Sample Data From Internet...");
            // The callback runs asynchronously. It turns the bars into a close-only array and
            // clears check, which ends the wait loop below.
            GetDataForRangeAsync(symbol, firstTimestamp, lastTimestamp, (data, barsize, settings) => { dataarray = data.Select((k,i) => k.Close).ToArray(); check = false; TextStatus = "Successfully Loaded Changed Symbol."; });

            // This blocks the calling thread, polling every 10 ms, until the load callback has
            // run.
            while (check)
            {
                System.Threading.Thread.Sleep(10);
            }
            ShowLicenseError(TextStatus);

            return dataarray;
        }

        /// <summary>
        /// Sets the Rest API key
        /// </summary>
        /// <param name="restApiKey"></param>
        public void SetRestApiKey(string restApiKey)
        {
            Definitions.sApiKey = restApiKey;
        }

        /// <summary>
        /// Creates and Adds the loaded OHLC data to series
        /// </summary>
        private void SetupOhlcData(OhlcData[] data)
        {
            int dataCount = data.Length;
            dataDates = new DateTime[dataCount];
            loadedData = new OhlcData[dataCount];
            dataValues = new double[dataCount];

            // Each index writes only its own slot in three arrays that were pre-sized to the input
            // length, so the iterations need no locking. An empty input produces empty arrays.
            Parallel.For(0, dataCount, (i)=> 
            {
                dataDates[i] = data[i].DateTime;
                loadedData[i] = data[i];
                // The bar's X: seconds from the date origin (historicalStartingDate, which SetData sets
                // before this call and gives the X axis), where the stock series places the bar.
                dataValues[i] = (data[i].DateTime - historicalStartingDate).TotalSeconds;
            }); 
        }
        private void buttonRange_Click(object sender, RoutedEventArgs e)
        {
            DateTime EndTime = DateTime.Now;
            // TimeRange stays zero when the sender matches none of the range buttons.
            TimeSpan TimeRange = TimeSpan.Zero;
            string SymbolRange = Symbol; 
            object AxisRange = sender;
            //Part.1 time range checks

            if (AxisRange == ButtonRange50Y)
                TimeRange = TimeSpan.FromDays(50 * 365);
            else if (AxisRange == ButtonRange20Y)
                TimeRange = TimeSpan.FromDays(20 * 365);
            else if (AxisRange == ButtonRange10Y)
                TimeRange = TimeSpan.FromDays(10 * 365);
            else if (AxisRange == ButtonRange5Y)
                TimeRange = TimeSpan.FromDays(5 * 365);
            else if (AxisRange == ButtonRange3Y)
                TimeRange = TimeSpan.FromDays(3 * 365);
            else if (AxisRange == ButtonRange1Y)
                TimeRange = TimeSpan.FromDays(1 * 365);
            else if (AxisRange == ButtonRange3M)
                TimeRange = TimeSpan.FromDays(3 * 30);
            else if (AxisRange == ButtonRange1M)
                TimeRange = TimeSpan.FromDays(1 * 30);
            else if (AxisRange == ButtonRange10D)
                TimeRange = TimeSpan.FromDays(10);
            else if (AxisRange == ButtonRange5D)
                TimeRange = TimeSpan.FromDays(5);
            else if (AxisRange == ButtonRange1D)
                TimeRange = TimeSpan.FromDays(1);
            else if (AxisRange == ButtonRange12H)
                TimeRange = TimeSpan.FromHours(12);
            else if (AxisRange == ButtonRange3H)
                TimeRange = TimeSpan.FromHours(3);
            else if (AxisRange == ButtonRange1H)
                TimeRange = TimeSpan.FromHours(1);
            else if (AxisRange == ButtonRange10m)
                TimeRange = TimeSpan.FromMinutes(10);
            else if (AxisRange == ButtonRange1m)
                TimeRange = TimeSpan.FromMinutes(1);

            //Part.1 drawing tools checks
            if (AutoClearDrawingTools == ClearDrawingTools.Yes)
            {
                // This must run before toggleButton is reassigned below. Drawing tools are kept only when
                // the clicked button is the one already selected and it is still checked; any
                // other range button clears them.
                if (toggleButton != (ToggleButton)AxisRange || toggleButton.IsChecked == false)
                {
                    DisposeAllDrawingTools();
                }
            }
            //Part.1 Re-load data
            if (offlineSymbol)
            {
                bool isLive = NeedsDataReload(EndTime - TimeRange, EndTime);

                firstTimestamp = EndTime - TimeRange;
                lastTimestamp = EndTime;

                // Data is fetched again when chartLoadedOk is set or the loaded bars can't serve the range.
                // Otherwise the already loaded data is filtered to the new bounds.
                if (chartLoadedOk || isLive)
                {
                    UseSampleData(SymbolRange, EndTime - TimeRange, EndTime);
                }
                else
                {
                    SetData(GetDataInRange(firstTimestamp, lastTimestamp, null), false, true);
                }
            }
            else if (tempLoaded != null && tempLoaded.Length != 0)
            {
                // Without a data source to reload from, the range is cut from the cached tempLoaded.
                // The window ends at the last bar's time, not at the current time, and only bars
                // strictly newer than that time minus the range are kept.
                DateTime ProcessLastDT = tempLoaded[tempLoaded.Length - 1].DateTime - TimeRange;
                List<OhlcData> process = new List<OhlcData>();

                for (int i = 0; i < tempLoaded.Length; i++)
                {
                    if (tempLoaded[i].DateTime > ProcessLastDT)
                    {
                        process.Add(tempLoaded[i]);
                    }
                }
                // The range bounds are taken from the first and last kept bars, so the axis snaps
                // to real data rather than to the requested span.
                firstTimestamp = process[0].DateTime;
                lastTimestamp = process[process.Count - 1].DateTime;
                SetData(process.ToArray(), false, true);
            }
            else
            {
                firstTimestamp = EndTime - TimeRange;
                lastTimestamp = EndTime;
            }

            // All range buttons are reset to the normal look before the clicked one is
            // highlighted, so only one is shown as selected.
            foreach (ToggleButton obj in GetAllRangeButtons())
            {
                obj.IsChecked = false;
                obj.FontWeight = FontWeights.Normal;
                obj.Foreground = (SolidColorBrush)this.Resources["GreyedOut"];
                obj.Background = (SolidColorBrush)this.Resources["DarkSlate"];
            }

            toggleButton = (ToggleButton)AxisRange;

            toggleButton.FontWeight = FontWeights.Bold;
            toggleButton.Background = (SolidColorBrush)this.Resources["HighlightedButton"];
            toggleButton.IsChecked = true;

            // The drop-down button shows the label of the chosen range.
            TimeRangeButton.Content = (AxisRange as ToggleButton).Content;
        }

        public LightningChart GetInternalChart()
        {
            return LightningChart1;
        }

        #endregion
        #region LicenseCheck

        internal void LicenseCheck(string licenseKey)
        {
            string Software = LightningChart1.RTK(licenseKey);

            // When RTK returns an empty result the key is rejected, and the REST API key is left
            // unchanged.
            if (Software == "")
            {
                ShowLicenseError("Invalid Key!");
                return;
            }

            // This specific returned value is treated as an expired licence, and the key is left
            // unchanged.
            if (Software == "WelveLioDemor")
            {
                ShowLicenseError("License expired!");
                return;
            }

            byte[] A = new byte[0];

            // The stored REST API key is derived byte by byte from the RTK result. Results of five
            // characters or fewer are not transformed.
            if (Software.Length > 5)
            {
                int k = 0;
                byte[] B = System.Text.Encoding.ASCII.GetBytes(Software);

                A = new byte[B.Length];

                foreach (byte b in B)
                {
                    A[k] = (byte)(b - 2) < 0 ? (byte)(((byte)(b - 2)) + 127) : (byte)(b - 2);
                    k++;
                }

            }
            // This overwrites any key set earlier through SetRestApiKey.
            Definitions.sApiKey = System.Text.Encoding.ASCII.GetString(A);
            return;
        }
        #endregion
        #region Explicit Dispose
        public void Dispose()
        {
            // Tools and indicators are released only when licenseLevel is positive. The chart itself is
            // always detached and disposed if it exists.
            if (licenseLevel > 0)
            {
                DisposeAllDrawingTools();
                List<Indicator> ctsIndicator = new List<Indicator>();
                // Indicators are copied into a separate list first, because
                // RemoveAndDisposeIndicator removes them from indicatorCollection, and removing items from a
                // collection while enumerating it with foreach throws.
                foreach (var indicator in indicatorCollection)
                {
                    ctsIndicator.Add(indicator);
                }
                foreach (var indicator in ctsIndicator)
                {
                    RemoveAndDisposeIndicator(indicator);
                }
            }
            if (LightningChart1 != null)
            {
                // The chart is removed from the visual tree before it is disposed, and the field
                // is nulled so later calls that check LightningChart1 skip their work.
                ChartGrid.Children.Remove(LightningChart1);
                LightningChart1.Dispose();
                LightningChart1 = null;
            }
        }

        public void RemoveAndDisposeIndicator(Indicator indicator)
        {
            // After Dispose has run, removal does nothing because LightningChart1 is null.
            if (LightningChart1 != null)
            {
                LightningChart1.BeginUpdate();
                indicatorCollection.Remove(indicator);
                indicator = null;
                LightningChart1.EndUpdate();
            }
        }
        private Indicator IndicatorFromId(string ID)
        {
            // The search returns null both when there is no indicator list and when no ID matches.
            // It returns the first match.
            if (indicatorCollection == null)
            {
                return null;
            }

            foreach (var indicator in indicatorCollection)
            {
                if (indicator.ID == ID)
                {
                    return indicator;
                }
            }

            return null;
        }
        #endregion
    }
}
