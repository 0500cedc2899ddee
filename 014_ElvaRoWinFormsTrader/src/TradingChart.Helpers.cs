using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System.Windows.Forms;

using ElvaRo.WinForms.Trader.TradingDataCursors;
using System.Linq;
using ElvaRo.WinForms.Trader.TechnicalIndicators;
using ElvaRo.WinForms.Trader.Localization;
using System.Threading;
using System.Threading.Tasks;

namespace ElvaRo.WinForms.Trader
{
    public partial class TradingChart : DataAwareControl
    {
        #region Helper Functions 

        private System.Collections.Generic.List<AxisBase> getAllAxesFromChart()
        {
            // X axes come before Y axes in the returned list.
            System.Collections.Generic.List<AxisBase> lstAxes = new System.Collections.Generic.List<AxisBase>();
            lstAxes.AddRange(_viewXY.XAxes);
            lstAxes.AddRange(_viewXY.YAxes);
            return lstAxes;
        }
        #endregion

        /// <summary>
        /// Sets the body color of the upward moving candlesticks/OHLCs or the body color of upward moving stock at area charts (Mountain/Candlestick/Line)
        /// </summary>
        public void SetPositiveBodyColor(Color color)
        {
            _stockSeries.FillUp.Color = color;
        }

        /// <summary>
        /// Sets the wick color of the upward moving candlesticks/OHLCs or the wick color of upward moving stock at area charts (Mountain/Candlestick/Line)
        /// </summary>
        public void SetPositiveWickColor(Color color)
        {
            _stockSeries.ColorStickUp = color;
        }

        /// <summary>
        /// Sets the body color of the downward moving candlesticks/OHLCs or the body color of downward moving stock at area charts (Mountain/Candlestick/Line)
        /// </summary>
        public void SetNegativeBodyColor(Color color)
        {
            _stockSeries.FillDown.Color = color;
        }

        /// <summary>
        /// Sets the wick color of the downward moving candlesticks/OHLCs or the wick color of downward moving stock at area charts (Mountain/Candlestick/Line)
        /// </summary>
        public void SetNegativeWickColor(Color color)
        {
            _stockSeries.ColorStickDown = color;
        }

        /// <summary>
        /// Sets line color of the Line Chart and color of the lines on Area charts (Mountain/Candlestick/Line)
        /// </summary>
        public void SetLineColor(Color color)
        {
            _lineSeries.LineStyle.Color = color;
            _lineSeries.PointStyle.Color1 = color;
            _highLowSeries.LineStyleHigh.Color = color;
            _highLowSeries.PointStyleHigh.Color1 = color;
            // The area fill uses the line colour at alpha 100 of 255, so the series beneath stays
            // visible.
            _highLowSeries.Fill.Color = Color.FromArgb(100, color);
        }

        #region Internal Members

        internal void setChartType(PriceChartType priceChartType)
        {
            // Does nothing once the chart has been disposed.
            if (_chart == null)
                return;

            _chart.BeginUpdate();
            // All three series are hidden first so only the ones picked below remain visible; an
            // unknown type leaves all hidden and the title set to candlestick.
            _lineSeries.Visible = false;
            _highLowSeries.Visible = false;
            _stockSeries.Visible = false;

            String chartTypeStr = Localization.Strings.CandlestickChart;
            if (priceChartType == PriceChartType.Candlestick)
            {
                _stockSeries.Visible = true;
                _stockSeries.Style = StockStyle.CandleStick;
            }
            else if (priceChartType == PriceChartType.Bars)
            {
                _stockSeries.Visible = true;
                _stockSeries.Style = StockStyle.Bars;
                chartTypeStr = Localization.Strings.BarChart;
            }
            else if (priceChartType == PriceChartType.Line)
            {
                _lineSeries.Visible = true;
                chartTypeStr = Localization.Strings.LineChart;
            }
            else if (priceChartType == PriceChartType.Mountain)
            {
                _highLowSeries.Visible = true;
                // Mountain shows the area series together with the line series drawn over it.
                _lineSeries.Visible = true;
                chartTypeStr = Localization.Strings.MountainChart;
            }

            if (_visibleOhlcData != null)
            {
                // Data is reset so the newly visible series gets filled.
                YourData_Process(_visibleOhlcData, true, false);
            }

            if (_dataCursor != null)
                _dataCursor.SetPositionFromPoint(this.PointToClient(MousePosition));

            _chart.EndUpdate();

            //Select the corresponding chart-type menu item
            foreach (var item in ChartTypeMenu.DropDownItems)
            {
                // Clears every check so only the item whose text matches the chosen type stays
                // checked.
                if ((item as ToolStripMenuItem).Checked)
                    (item as ToolStripMenuItem).Checked = false;

                if ((item as ToolStripMenuItem).ToString() == chartTypeStr)
                {
                    (item as ToolStripMenuItem).Checked = true;
                }
            }

            AppearanceSettings appearanceSettings = Definitions.AppearanceSettings;

            // The renderer is rebuilt with the current type index so the menu highlight follows
            // the selection.
            ChartTypeMenuStrip.Renderer = new AtomToolstripRenderer(
                    (int)_priceChartType,
                    appearanceSettings.MenuSelectionBorder,
                    appearanceSettings.MenuBorder,
                    appearanceSettings.MenuSelection,
                     appearanceSettings.MenuForeground,
                    appearanceSettings.MenuBackground,
                    appearanceSettings.AxisLabelsColor);
        }

        internal void setAxisType(AxisType axisType)
        {
            BeginUpdate();
            if (axisType == AxisType.Linear)
            {
                _priceAxis.ScaleType = ScaleType.Linear;
                // Linear and logarithmic both show absolute values; only percentage switches the Y
                // axis to relative values.
                SetYAxesToPercentage(false);
            }
            else if (axisType == AxisType.Percentage)
            {
                _priceAxis.ScaleType = ScaleType.Linear;
                SetYAxesToPercentage(true);
            }
            else if (axisType == AxisType.Logarithmic)
            {
                _priceAxis.ScaleType = ScaleType.Logarithmic;
                SetYAxesToPercentage(false);
            }
            EndUpdate();
        }

        internal void setDataFromMethod(
            string symbol,
            DateTime start,
            DateTime end)
        {
            // Shows a loading title until onStockDataReceived handles the result.
            ShowLicenseError(Localization.Strings.LoadingData);

            FetchDataForRange(symbol,
                start,
                end,
                new Action<OhlcData[], int, string>(PopulateData));
        }

        private void setStockData(string symbol, OhlcData[] data, DateTime start, DateTime end)
        {
            // Both an empty symbol and the no-data marker reload the given data and redraw the
            // stored range; any other symbol is shown as an error title.
            if (symbol == "" || symbol == Localization.Strings.NoData)
            {
                if (symbol == Localization.Strings.NoData)
                    ShowLicenseError(symbol);

                _ohlcData = data;
                // Redraws only the samples between _rangeStart and _rangeEnd, not the whole set just stored.
                YourData_Process(GetSlicedFinancialData(_rangeStart, _rangeEnd, null), false, true);
                return;
            }

            ShowLicenseError(symbol);
        }

        /// <summary>
        /// Returns the relative change of stock price for the given symbol from the start of its presented data to its end.
        /// </summary>
        /// <param name="symbol">The symbol of the stock for which the performance should be returned.</param>
        internal double[] GetStockPerformance(string symbol)
        {
            double[] returnData = null;
            string errorMessage = "";
            bool complete = true;

            ShowLicenseError(Localization.Strings.LoadingData);
            FetchDataForRange(symbol,
                _rangeStart,
                _rangeEnd,
                (data, type, message) =>
                {
                    // The other symbol's closes.
                    if (data != null)
                        returnData = Routines.OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                    // Only a non-empty message replaces the error text, so a call with no message
                    // ends with the title set to an empty string.
                    if (!string.IsNullOrEmpty(message))
                        errorMessage = message;

                    // The flag is cleared whatever the result type, so the wait below ends on both
                    // success and failure.
                    complete = false;
                });

            //Wait until complete
            while (complete)
            {
                System.Threading.Thread.Sleep(10);
            }

            ShowLicenseError(errorMessage);
            return returnData;
        }

        /// <summary>
        /// Sets the Rest API key needed to fetch end-of-day data from the IEX Cloud API.
        /// </summary>
        /// <param name="restApiKey">The API key used for IEX Cloud services.</param>
        public void SetRestApiKey(string restApiKey)
        {
            Definitions.sApiKey = restApiKey;
        }

        private void processPriceData(OhlcData[] data)
        {
            int dataSize = data.Length;
            _timeStamps = new DateTime[dataSize];
            _aggregatedOhlcData = new OhlcData[dataSize];
            _values = new double[dataSize];

            // Each index writes only its own slot in the three arrays, so the parallel loop needs
            // no locking.
            Parallel.For(0, dataSize, i =>
            {
                _timeStamps[i] = data[i].DateTime;
                _aggregatedOhlcData[i] = data[i];
                // The bar's X: seconds from the date origin (_originDate, which YourData_Process sets before this call and gives
                // the X axis), the time axis' value for the date the stock series places the bar at.
                _values[i] = (data[i].DateTime - _originDate).TotalSeconds;
            });
        }

        //Update the timeperiod to show
        private void updateTimePeriod(object sender, EventArgs e)
        {
            DateTime today = DateTime.Now;
            TimeSpan ts = TimeSpan.Zero;
            string symbol = Symbol;

            if (sender == _toolbarButton17)
                ts = TimeSpan.FromDays(50 * 365);
            else if (sender == _toolbarButton16)
                ts = TimeSpan.FromDays(20 * 365);
            else if (sender == _toolbarButton15)
                ts = TimeSpan.FromDays(10 * 365);
            else if (sender == _toolbarButton14)
                ts = TimeSpan.FromDays(5 * 365);
            else if (sender == _toolbarButton13)
                ts = TimeSpan.FromDays(3 * 365);
            else if (sender == _toolbarButton12)
                ts = TimeSpan.FromDays(365);
            else if (sender == _toolbarButton11)
                ts = TimeSpan.FromDays(90);
            else if (sender == _toolbarButton10)
                ts = TimeSpan.FromDays(30);
            else if (sender == _toolbarButton9)
                ts = TimeSpan.FromDays(10);
            else if (sender == _toolbarButton8)
                ts = TimeSpan.FromDays(5);
            else if (sender == _toolbarButton7)
                ts = TimeSpan.FromDays(1);
            else if (sender == _toolbarButton6)
                ts = TimeSpan.FromHours(12);
            else if (sender == _toolbarButton5)
                ts = TimeSpan.FromHours(3);
            else if (sender == _toolbarButton4)
                ts = TimeSpan.FromHours(1);
            else if (sender == _toolbarButton3)
                ts = TimeSpan.FromMinutes(10);
            else if (sender == _toolbarButton2)
                ts = TimeSpan.FromMinutes(1);

            if (AutoClearDrawingTools == ClearDrawingTools.EnabledForTimeRange)
            {
                // Drawing tools survive only when the same range button is clicked again while it
                // is already active; any other button clears them.
                if (_toolbarButton1 != (ToggleButton)sender || !_toolbarButton1.IsChecked)
                {
                    DisposeAllDrawingTools();
                }
            }

            if (chartButton)
            {
                // Bounds are checked before _rangeStart and _rangeEnd are overwritten, so the check sees the
                // old range.
                bool rangeOutOfBounds = UpdateFromBeginNeeded(today - ts, today);
                _rangeStart = today - ts;
                _rangeEnd = today;

                // A fresh fetch is made when usesMain is set or the new range falls outside the
                // loaded data; otherwise the loaded data is filtered locally.
                if (usesMain || rangeOutOfBounds)
                {
                    setDataFromMethod(symbol, today - ts, today);
                }
                else
                {
                    YourData_Process(GetSlicedFinancialData(_rangeStart, _rangeEnd, null), false, true);
                }
            }
            else if (_ohlcData != null && _ohlcData.Length > 0)
            {
                // The window is measured back from the last loaded sample, not from now, so older
                // data still fills the chosen span. For example, with 30 days and a last sample on
                // day 100, samples after day 70 are kept.
                DateTime lastTime = _ohlcData[_ohlcData.Length - 1].DateTime - ts;
                List<OhlcData> newData = new List<OhlcData>();
                foreach (OhlcData dat in _ohlcData)
                {
                    if (dat.DateTime > lastTime)
                        newData.Add(dat);
                }

                // The newest sample is always later than lastTime, so newData holds at least one
                // item here.
                _rangeStart = newData[0].DateTime;
                _rangeEnd = newData[newData.Count - 1].DateTime;

                YourData_Process(newData.ToArray(), false, true);
            }
            else
            {
                // With no loaded data only the range is recorded; nothing is redrawn.
                _rangeStart = today - ts;
                _rangeEnd = today;
            }

            // Every range button is reset first, so only the sender ends up bold and marked
            // active.
            foreach (ToggleButton button in GetAllRangeButtons())
            {
                button.IsChecked = false;
                button.Font = new Font(button.Font, FontStyle.Regular);
                button.BackColor = _appearanceSettings[(int)_appearance].MenuBackground;
            }

            _toolbarButton1 = (ToggleButton)sender;

            _toolbarButton1.Font = new Font(_toolbarButton1.Font, FontStyle.Bold);
            _toolbarButton1.IsChecked = true;
            _toolbarButton1.BackColor = ChartTools.CalcGradient(
                    _appearanceSettings[(int)_appearance].MenuForeground,
                    _appearanceSettings[(int)_appearance].MenuBackground,
                    80);

            // Shows the chosen range's text on the range menu button.
            TimeRangeButton.TrueText = (sender as ToggleButton).TrueText;
        }
        #endregion

        #region Public Members

        public ElvaRo.WinForms.Charting.LightningChart GetInternalChart() => _chart;

        internal void UnlockService(string code)
        {
            var auxKey = _chart.RTK(code);
            // An empty result from RTK means the code was rejected; the stored service key is left
            // unchanged.
            if (auxKey == "")
            {
                ShowLicenseError(Localization.Strings.InvalidCode);
                return;
            }
            // This marker string is checked before the length test; without that order it would be
            // shifted and stored as a key like any other string over five characters.
            if (auxKey == "GENERATE_PASSWORD")
            {
                ShowLicenseError(Localization.Strings.GenerateSerial);
                return;
            }

            byte[] result = new byte[0];

            // A key of five characters or fewer leaves the result empty, so the stored service key
            // becomes an empty string.
            if (auxKey.Length > 5)
            {
                int index = 0;
                byte[] byteArray = Encoding.ASCII.GetBytes(auxKey);
                result = new byte[byteArray.Length];
                foreach (byte b in byteArray)
                {
                    //This way there isn't an OverflowException error
                    result[index] = (byte)(b - 2) < 0 ? (byte)((byte)(b - 2) + 127) : (byte)(b - 2);
                    index++;
                }
            }

            Definitions.sApiKey = Encoding.ASCII.GetString(result);
        }

        /// <summary>
        /// Release memory resources taken by the control
        /// </summary>
        public void Dispose()
        {
            DisposeAllDrawingTools();
            List<Indicator> indicatorList = new List<Indicator>();
            // Indicators are copied to a separate list first, because removing them while looping
            // over _indicators would change the collection being enumerated.
            foreach (var indicator in _indicators)
            {
                indicatorList.Add(indicator);
            }
            foreach (var indicator in indicatorList)
            {
                RemoveAndDisposeIndicator(indicator);
            }
            // The chart is detached from its parent before disposal and then set to null, which
            // makes setChartType return early afterwards.
            _chart.Parent = null;
            _chart.Dispose();
            _chart = null;
        }

        #region Indicators

        public void RemoveAndDisposeIndicator(Indicator indicator)
        {
            _chart.BeginUpdate();

            // Removal is skipped when the list is empty.
            if (_indicators.Count > 0)
            {
                _indicators.Remove(indicator);
            }
            _chart.EndUpdate();
        }

        private Indicator GetIndicator(string indicatorId)
        {
            // Returns null both when there is no indicator list and when no ID matches.
            if (_indicators == null)
                return null;

            foreach (var indicator in _indicators)
            {
                if (indicator.ID == indicatorId)
                    return indicator;
            }
            return null;
        }

        #endregion

        #endregion
    }
}
