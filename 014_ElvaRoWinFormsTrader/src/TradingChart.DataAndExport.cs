using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Trader.DrawingTools;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Trader.TechnicalIndicators;
using System.Data;
using ElvaRo.WinForms.Trader.Properties;
using System.Threading.Tasks;

namespace ElvaRo.WinForms.Trader
{
    /// <summary>
    /// Chart for showing OHLCV financial data.
    /// </summary>
    public partial class TradingChart : DataAwareControl
    {
        internal void HandleDrawingToolUpdate(List<DrawingTools.DrawingTool> tools, DrawingToolsUpdateFlags flags)
        {
            // All tool updates run inside one BeginUpdate/EndUpdate pair, so the chart redraws
            // once after every tool has been recalculated rather than once per tool.
            _chart.BeginUpdate();
            foreach (DrawingTools.DrawingTool tool in tools)
            {
                if ((flags & DrawingToolsUpdateFlags.Calculations) != 0)
                {
                    #region Update calculated values
                    if (tool is DrawingTools.CrossLine crossLine)
                    {
                        if (crossLine.Magnetic)
                        {
                            // Magnetic tools are given the close series so their anchor points can
                            // follow actual close values. Non-magnetic tools keep their own
                            // values.
                            crossLine.UpdateDrawnXAndYCoordinates(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }
                    }
                    else if (tool is DrawingTools.CycleLines cycle)
                    {
                        cycle.UpdateVerticalLinePositions();
                    }
                    else if (tool is DrawingTools.DateRange dateRange)
                    {
                        // Date range statistics need closes, dates and volumes taken from the same
                        // data set, so that index i refers to the same record in all three arrays.
                        dateRange.UpdateCalc(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData), _timeStamps, OhlcDataRoutines.GetVolumeValuesFromOhlcData(_aggregatedOhlcData));
                    }
                    else if (tool is DrawingTools.ElliotWave elliotWave)
                    {
                        if (elliotWave.Magnetic)
                        {
                            elliotWave.AttachToOHLCData(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }
                    }
                    else if (tool is DrawingTools.FibonacciArc fibonacciArc)
                    {
                        if (fibonacciArc.Magnetic)
                        {
                            fibonacciArc.CalculatePoints(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }
                        fibonacciArc.UpdateActualForm();
                    }
                    else if (tool is DrawingTools.FibonacciExtension fibonacciExt)
                    {
                        if (fibonacciExt.Magnetic)
                        {
                            fibonacciExt.CalculateMagneticPoints(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }
                        fibonacciExt.UpdateLabelPositions();
                    }
                    else if (tool is DrawingTools.FibonacciFan fibonacciFan)
                    {
                        if (fibonacciFan.Magnetic)
                        {
                            fibonacciFan.CalculateMagneticPoints(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }
                        fibonacciFan.UpdateLabelPositions();
                    }
                    else if (tool is DrawingTools.FibonacciRetracement fibonacciRetrac)
                    {
                        if (fibonacciRetrac.Magnetic)
                        {
                            fibonacciRetrac.AttachToValues(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }
                        fibonacciRetrac.UpdateLabels();
                    }
                    else if (tool is DrawingTools.FibonacciTimeZones fibonacciTimeZ)
                    {
                        fibonacciTimeZ.UpdateFibTimeZones();
                    }
                    else if (tool is DrawingTools.FlatTopBottom flatTop)
                    {
                        if (flatTop.Magnetic)
                        {
                            flatTop.UpdateMagneticMode(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }
                    }
                    else if (tool is DrawingTools.HeadAndShoulders headShoulders)
                    {
                        if (headShoulders.Magnetic)
                        {
                            headShoulders.Calculate(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }
                    }
                    else if (tool is DrawingTools.HorizontalRay horzRay)
                    {
                        if (horzRay.Magnetic)
                        {
                            horzRay.SetPointLineSeriesPositions(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }
                    }
                    else if (tool is DrawingTools.LinearRegressionChannel linearReg)
                    {
                        // The regression channel pairs each visible X tick with a close value. It
                        // is only recalculated when both arrays exist and have equal length;
                        // otherwise the channel keeps its previous values.
                        double[] _dt = GetXValues();
                        double[] cv = OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData);

                        if (_dt != null && cv != null && _dt.Length == cv.Length)
                        {
                            linearReg.CalculateChannel(_dt, cv);

                            if (linearReg.ShowExtensions)
                            {
                                // The extension is taken to the largest visible tick, which is the
                                // right edge of the current view.
                                linearReg.UpdateExtensionProperties(GetXValues().Max());
                            }
                        }
                    }
                    else if (tool is DrawingTools.ParallelChannel paraChannel)
                    {
                        if (paraChannel.Magnetic)
                        {
                            paraChannel.UpdateMagneticMode(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }
                    }
                    else if (tool is DrawingTools.Pitchfork pitchFork)
                    {
                        if (pitchFork.Magnetic)
                        {
                            pitchFork.UpdatePitchforkMagnetic(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }
                    }
                    else if (tool is DrawingTools.PriceRange)
                    {
                        ((DrawingTools.PriceRange)tool).UpdateAppearance(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                    }
                    else if (tool is DrawingTools.Rectangle)
                    {
                        if (((DrawingTools.Rectangle)tool).Magnetic)
                        {
                            ((DrawingTools.Rectangle)tool).UpdateRectangleSeries(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }
                    }
                    else if (tool is DrawingTools.SineWave)
                    {
                        if (((DrawingTools.SineWave)tool).Magnetic)
                        {
                            ((DrawingTools.SineWave)tool).UpdateWaveSeries(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }
                    }
                    else if (tool is DrawingTools.TrendLine)
                    {
                        DrawingTools.TrendLine trendLine = ((DrawingTools.TrendLine)tool);

                        if (trendLine.Magnetic)
                        {
                            trendLine.UpdatePoints(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }

                        if (trendLine.ShowExtensions)
                        {
                            // When the visible range in ticks is unavailable, the extension falls
                            // back to the X axis minimum and maximum.
                            if (GetXValues() != null)
                        {
                                trendLine.UpdateExtenders(GetXValues().Min(), GetXValues().Max());
                            }
                            else
                            {
                                trendLine.UpdateExtenders(_xAxis.Minimum, _xAxis.Maximum);
                            }
                        }
                    }
                    else if (tool is DrawingTools.Triangle)
                    {
                        if (((DrawingTools.Triangle)tool).Magnetic)
                        {
                            ((DrawingTools.Triangle)tool).UpdatePoints(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }
                    }
                    else if (tool is DrawingTools.XABCDPattern)
                    {
                        if (((DrawingTools.XABCDPattern)tool).Magnetic)
                        {
                            ((DrawingTools.XABCDPattern)tool).SetDataMagnetic(OhlcDataRoutines.GetCloseValuesFromOhlcData(_aggregatedOhlcData));
                        }
                    }
                    #endregion
                }
            }
            _chart.EndUpdate();
        }

        /// <summary>
        /// Acquire access to underlying base instance for advanced configuration.
        /// </summary>
        /// <remarks>
        /// Attempts to rewire chart internal events are not advisable and may lead into unexpected behaviour.
        /// </remarks>
        public void BeginUpdate()
        {
            // Does nothing until the inner chart exists, so it can be called at any time.
            if (_chart != null)
            {
                _chart.BeginUpdate();
            }
        }

        /// <summary>
        /// Resume visual updates to control.
        /// </summary>
        public void EndUpdate()
        {
            if (_chart != null)
            {
                _chart.EndUpdate();
            }
        }

        /// <summary>
        /// Save chart as a bitmap to a file.
        /// </summary>
        /// <remarks>Size can be different on screen than in the image and result can be used for printing or publishing.</remarks>
        /// <param name="fileName">Target file name.</param>
        /// <param name="width">Target width in pixels. Bigger dimensions produce crisper image.</param>
        /// <param name="height">Target height in pixels. Bigger dimensions produce crisper image.</param>
        /// <param name="AllowScreenCoordinateChanges">If larger dimensions are used than available in control, chart dimensions will be temporarily changed. This will result in different aspect ratios and possibly inflated font sizes. Disabling this allows to avoid that. This may affect chart visual properties.</param>
        /// <returns></returns>
        public bool SaveToFile(string fileName, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // After a successful export the chart is fully repainted, because the export may
            // temporarily change chart dimensions. The method returns false when there is no chart
            // or the export fails.
            if (_chart != null && _chart.SaveToFile(fileName, width, height, AllowScreenCoordinateChanges))
            {
                _chart.FullRepaint();
                return true;
            } else
            {
                return false;
            }
        }

        /// <summary>
        /// Write chart to output stream in a specified image format.
        /// </summary>
        /// <remarks>Size can be different on screen than in the image and result can be used for printing or publishing.</remarks>
        /// <param name="stream">Stream to where image data will be written.</param>
        /// <param name="format">Selected target image format.</param>
        /// <param name="width">Target width in pixels. Bigger dimensions produce crisper image.</param>
        /// <param name="height">Target height in pixels. Bigger dimensions produce crisper image.</param>
        /// <param name="AllowScreenCoordinateChanges">If larger dimensions are used than available in control, chart dimensions will be temporarily changed. This will result in different aspect ratios and possibly inflated font sizes. Disabling this allows to avoid that. This may affect chart visual properties.</param>
        /// <returns>True if successful or false if unable to complete operation or stream is closed.</returns>
        public bool SaveToStream(Stream stream, TargetImageFormat format, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            // Repainting after a successful write restores the on-screen chart. Returns false when
            // there is no chart or the write fails.
            if (_chart != null && _chart.SaveToStream(stream, format, width, height, AllowScreenCoordinateChanges))
            {
                _chart.FullRepaint();
                return true;
            } else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Copy the chart image to clipboard in selected image format.
        /// </summary>
        /// <remarks>Size can be different on screen than in the image and result can be used for printing or publishing.</remarks>
        /// <param name="format">Selected target image format.</param>
        /// <param name="width">Target width in pixels. Bigger dimensions produce crisper image.</param>
        /// <param name="height">Target height in pixels. Bigger dimensions produce crisper image.</param>
        /// <param name="AllowScreenCoordinateChanges">If larger dimensions are used than available in control, chart dimensions will be temporarily changed. This will result in different aspect ratios and possibly inflated font sizes. Disabling this allows to avoid that. This may affect chart visual properties.</param>
        /// <returns></returns>
        public bool CopyToClipboard(ClipboardImageFormat format, int width, int height, bool AllowScreenCoordinateChanges = true)
        {
            if (_chart != null)
            {
                // The on-screen chart is repainted only after a successful copy.
                if (_chart.CopyToClipboard(format, width, height, AllowScreenCoordinateChanges))
                {
                    _chart.FullRepaint();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }        

        /// <summary>
        /// Actions when mouse has entered the chart
        /// </summary>
        void MouseHasEntered(object sender, MouseEventArgs e)
        {
            // Bars and candles are drawn fully opaque (alpha 255) while the mouse is over the
            // chart.
            if (_stockSeries != null && _stockSeries.Visible)
            {
                ChangeFillTransparency(_stockSeries, 255);
            }
        }

        /// <summary>
        /// Actions when mouse has exited the chart
        /// </summary>
        void MouseHasExitted(object sender, MouseEventArgs e)
        {
            if (_stockSeries != null && _stockSeries.Visible)
            {
                // When the mouse leaves, they drop back to alpha 150.
                ChangeFillTransparency(_stockSeries, 150);
            }
        }

        /// <summary>
        /// Changes the transparency of bars or candlesticks
        /// </summary>
        void ChangeFillTransparency(SeriesBaseXY series, byte alpha)
        {
            _chart.BeginUpdate();
            // Series other than StockSeries are left unchanged.
            if (series is StockSeries)
            {
                StockSeries bars = (StockSeries)series;

                Color col;

                col = bars.FillUp.Color;
                // Only the alpha channel changes; the RGB values of each fill and stick color are
                // kept.
                bars.FillUp.Color = Color.FromArgb(alpha, col.R, col.G, col.B);

                col = bars.FillDown.Color;
                bars.FillDown.Color = Color.FromArgb(alpha, col.R, col.G, col.B);

                col = bars.ColorStickUp;
                bars.ColorStickUp = Color.FromArgb(alpha, col.R, col.G, col.B);

                col = bars.ColorStickDown;
                bars.ColorStickDown = Color.FromArgb(alpha, col.R, col.G, col.B);
            }
            _chart.EndUpdate();
        }

        /// <summary>
        /// Get number of seconds in a bin count
        /// </summary>
        int GetNumberOfSecondsInBin()
        {
            // Returns the bin length in seconds. It is the raw data interval when aggregation is
            // off, the automatic span in auto mode, and 0 for any other mode.
            if (AggregationMode == DataAggregationMode.Off)
            {
                return _firstVisibleIndex;
            }
            else
            if (AggregationMode == DataAggregationMode.Auto)
            {
                return _lastVisibleIndex;
            }
            return 0;
        }

        /// <summary>
        /// Get information regarding the current coordinates on the chart. Returns false if information is not available.
        /// </summary>
        /// <param name="x">X-index on data</param>
        /// <param name="range">Calculated DateTime range this data point represents.</param>
        /// <param name="calculateWithOpening">If true, then calculation is done taking data openings into account. Otherwise just the time point will be evaluated.</param>
        /// <returns>True if information is available. If calculation fails, false will be returned.</returns>
        bool GetDataBinRangeByDataIndex(int x, out DateTimeRange range, out bool calculateWithOpening, ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series)
        {
            range = new DateTimeRange();
            range.Begin = _undefinedDateTime;
            range.End = _undefinedDateTime;
            // Bins shorter than one day (86400 seconds) are evaluated with openings. For example,
            // a 3600-second hourly bin gives true and a 86400-second daily bin gives false. A
            // result of 0 from an unknown aggregation mode also gives true.
            calculateWithOpening = GetNumberOfSecondsInBin() < 24 * 3600;

            // Account for indicator
            TechnicalIndicators.Indicator tag = series.Tag as TechnicalIndicators.Indicator;
            if (tag != null)
            {
                // An indicator series can be shifted against the price data, so its offset is
                // added before the index is looked up.
                x += tag.GetBufferSize(series);
            }

            // Price and volume series that are currently downsampled take their time range from
            // the downsampled bins. Other series use either the indicator's own adjustment or the
            // raw dates.
            if ((series is ElvaRo.WinForms.Charting.SeriesXY.StockSeries
                || series.Tag is TechnicalIndicators.Volume)
                && _downsampled && _segmentRanges != null)
            {
                // DownSampling point may not have data DateTime available
                if (x < 0 || x >= _segmentRanges.Length)
                {
                    return false;
                }
                range = _segmentRanges[x];
            }
            else
            {
                TechnicalIndicators.TwoHistogramsAndLine twoHisto = series.Tag as TechnicalIndicators.TwoHistogramsAndLine;
                if (twoHisto != null)
                {
                    range = twoHisto.MapIndicatorValue(series, x);
                }
                else
                {
                    // An index outside the date array, or a missing date array, reports no
                    // information rather than throwing.
                    if (x < 0 || _timeStamps == null || x >= _timeStamps.Length)
                    {
                        return false;
                    }
                    // For raw data a point covers a single instant, so Begin and End are the same
                    // date.
                    range = new DateTimeRange();
                    range.Begin = _timeStamps[x];
                    range.End = _timeStamps[x];
                }
            }

            return true;
        }

        void ChartMessageEvent(ChartMessageInfo info)
        {
        }

        internal StockSeriesData[] BarSeriesData_AddOhlcBars(OhlcData[] data)
        {
            if (data == null) return null;
            int amount = data.Length;
            StockSeriesData[] points = new StockSeriesData[amount];
            for (int i = 0; i < amount; i++)
            {
                points[i].Date = data[i].DateTime;
                points[i].Open = data[i].Open;
                points[i].High = data[i].High;
                points[i].Low = data[i].Low;
                points[i].Close = data[i].Close;
                points[i].Volume = data[i].Volume;
                // Each bar stores its index in the source array so it can later be mapped back to
                // the OHLC record.
                points[i].Tag = new ElvaRo.WPF.Charting.Tools.SeriesIndex() { Index = i };
            }
            return points;
        }

        SeriesPoint[] LineSeriesData_AddOhlcBars(OhlcData[] data, double[] dates)
        {
            if (data == null) return null;
            int amount = data.Length;
            SeriesPoint[] points = new SeriesPoint[amount];
            for (int i = 0; i < amount; i++)
            {
                points[i].X = dates[i];
                points[i].Y = data[i].Close;
            }           
            return points;
        }

        HighLowSeriesPoint[] HighLowSeriesData_AddOhlcBars(OhlcData[] data, double[] dates)
        {
            if (data == null) return null;
            int amount = data.Length;
            HighLowSeriesPoint[] points = new HighLowSeriesPoint[amount];
            // The filled area always starts from a lower edge of zero, with the close as the upper
            // edge.
            double low = 0.0;
            for (int i = 0; i < amount; i++)
            {
                points[i].X = dates[i];
                points[i].YHigh = data[i].Close;
                points[i].YLow = low;
            }
            return points;
        }

        /// <summary>
        /// Is data update from the begin needed 
        /// </summary>
        /// <remarks>Needed if update period is not in the middle of the dataset</remarks>
        internal bool UpdateFromBeginNeeded(DateTime firstTimeNew, DateTime lastTimeNew)
        {
            // A full reload is needed when there is no data yet, when the new period starts before
            // the stored data, or when it ends on a later day than both the stored last time and
            // the last record. Otherwise it depends on whether the time axis interval type
            // changes.
            if (_ohlcData == null || _ohlcData.Length == 0) return true;
            if (firstTimeNew < _ohlcData[0].DateTime || lastTimeNew.Date > _lastTime.Date && lastTimeNew.Date > _ohlcData[_ohlcData.Length - 1].DateTime.Date) return true;
            // The casts truncate to whole days, so a 30.9-day span counts as 30.
            int dif1 = (int)(_lastTime - _firstTime).TotalDays;
            int dif2 = (int)(lastTimeNew - firstTimeNew).TotalDays;
            return GetTimeAxisIntervalType(dif1, _firstTime) != GetTimeAxisIntervalType(dif2, firstTimeNew);
        }

        /// <summary>
        /// Time axis axis interval
        /// </summary>
        private string GetTimeAxisIntervalType(int days, DateTime firstTime)
        {
            // Thresholds: over 1825 days gives yearly, over 365 monthly, and over 30 daily. Short
            // spans that start more than 30 days before today are also daily; anything else is
            // hourly. For example, a 10-day span that began 60 days ago gives "d".
            if (days > 365 * 5) return "y";  //yearly
            if (days > 365) return "m";   //monthly
            if (days > 30) return "d";   //daily
            if (firstTime.Date < DateTime.Now.Date - TimeSpan.FromDays(30)) return "d";  //daily
            return "h";   //hourly
        }
        
        /// <summary>
        /// Take only the data of selected range from the given data 
        /// </summary>
        internal OhlcData[] GetSlicedFinancialData(DateTime start, DateTime end, OhlcData[] data = null)
        {
            // Both ends are inclusive. The result is an empty array when no record falls in the
            // range, and the input order is kept.
            List<OhlcData> list = new List<OhlcData>();
            if (data == null) data = _ohlcData;
            foreach (OhlcData d in data)
            {
                if (d.DateTime >= start && d.DateTime <= end)
                {
                    list.Add(d);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Get OHLC data from a file 
        /// </summary>
        /// <param name="fileName">Full name of file containing ticker legend</param>
        /// <param name="delimiter">The delimiter that separates the values in the file</param>
        /// <returns>Array of OHLC data. Null if file can not be found</returns>
        public OhlcData[] GetOhlcDataFromFile(string fileName, char delimiter=',')
        {
            return OhlcDataRoutines.ReadOhlcDataFromTxtFile(fileName, delimiter);
        }

        /// <summary>
        /// Get internal OhlcData array contents  
        /// </summary>
        /// <returns>Array of OHLC data</returns>
        public OhlcData[] GetOhlcData()
        {
            return _ohlcData;
        }

        public OhlcData[] GetCurrentData()
        {
            return _aggregatedOhlcData;
        }
        

        /// <summary>
        /// Set data
        /// </summary>
        /// <param name="data">Array of OHLC data </param>
        /// <param name="currency">Optional currency string</param>
        /// <param name="title">Optional name string for the instrument shown as the title</param>
        public void SetData(OhlcData[] data, string currency = " ", string title = " ")
        {
            // Null or empty input keeps the current data unchanged and only updates the axis text.
            if (data != null && data.Length != 0)
            {
                this._ohlcData = data;
                // Currency and title are replaced only when they differ from notUsed, so the
                // previous legend values can be kept.
                if (currency != notUsed)
                    _securityInfo.Currency = currency;
                if (title != notUsed)
                    _securityInfo.Name = title;
                _securityInfo.ExchangeShort = "";
                _securityInfo.ExchangeLong = "";
                _securityInfo.Price = 0;
                _securityInfo.Symbol = "";
                _securityInfo.Region = "";
                _securityInfo.TimeZone = "";
                _securityInfo.Type = "";
                _legendMode_ExternalData = false;
                _dataUpdated_new = true;
                // Loading new data clears any pressed range button, because a selected range no
                // longer applies to the new data.
                foreach (ToggleButton btn in GetAllRangeButtons())
                {
                    btn.IsChecked = false;
                    btn.Font = new Font(btn.Font, FontStyle.Regular);
                    btn.BackColor = _appearanceSettings[(int)_appearance].MenuBackground;
                }
                // The first and last records are taken as the time bounds, so the data is expected
                // in ascending time order.
                _firstTime = data[0].DateTime;
                _lastTime = data[data.Length - 1].DateTime;
                YourData_Process(data, false, true);

            }
            else ShowLicenseError("Ei dataa");
        }

        /// <summary>
        /// Process data 
        /// </summary>
        void YourData_Process(OhlcData[] data, bool updateFromBegin, bool zoomtofit = false)
        {
            if (data == null || data.Length < 1) { ShowLicenseError("Ei dataa"); return; }

            // The date origin is midnight of the first record's day, and X axis dates are measured
            // from it.
            _originDate = new DateTime(data[0].DateTime.Year, data[0].DateTime.Month, data[0].DateTime.Day);
            _firstVisibleIndex = OhlcDataRoutines.GetMinimumIntervalSeconds(data);            

            processPriceData(data);

            _chart.BeginUpdate();

            if (!updateFromBegin)
            {
                // A fresh load resets the downsampling state to the full source data with a count
                // of 1 before the axis origin is set.
                _visibleOhlcData = data;
                _downsampleCount = 1;
                _timeScaleBinsCount = 0;

                _xAxis.SetDateOrigin(_originDate);                
            }

            // From here on the series are filled from _currentData, not from the argument passed
            // in.
            data = _aggregatedOhlcData;

            Definitions.cachedData = _aggregatedOhlcData;


            if (PriceChartType == PriceChartType.CandleSticks || PriceChartType == PriceChartType.Bars)
            {
                _stockSeries.DataPoints = BarSeriesData_AddOhlcBars(data);
            }
            else if (PriceChartType == PriceChartType.Line)
            {
                _lineSeries.Points = LineSeriesData_AddOhlcBars(data, _values);
            }
            else if (PriceChartType == PriceChartType.Mountain)
            {
                _highLowSeries.Points = HighLowSeriesData_AddOhlcBars(data, _values);
                _lineSeries.Points = LineSeriesData_AddOhlcBars(data, _values);
            }        

            if (!updateFromBegin)
            {
                _chart.Title.Text = _securityInfo.ToString();
                _chart.Title.Text = _securityInfo.Currency == "" ? _securityInfo.Name : _securityInfo.Name + ", " + _securityInfo.Currency;
                // Downsampling is only redone on a full load; the append path leaves it as is.
                DownSample();
            }

            // Drawing tools are disposed only when new data arrived and automatic clearing is
            // enabled.
            if (AutoClearDrawingTools != ClearDrawingTools.None && _dataUpdated_new)
            {
                this.DisposeAllDrawingTools();
            }

            UpdateIndicators(_indicators.ToList(), IndicatorUpdateFlags.Appearance | IndicatorUpdateFlags.Data);

            // Zooming happens before the cursor and drawing tools are updated, so those steps see
            // the new visible range.
            if (zoomtofit)
            {
                ZoomToFit();
            }

            //Update the cursor
            UpdateTimeScaleBins(false);

            HandleDrawingToolUpdate(_drawingTools.ToList(), DrawingToolsUpdateFlags.Appearance | DrawingToolsUpdateFlags.Calculations);
            
            if (PriceChartType == PriceChartType.CandleSticks || PriceChartType == PriceChartType.Bars)
            {
                if (!_downsampled)
                {
                    AdjustCandleStickWidth();
                }
            }

            ShowLicenseError("");           

            _mainIndicatorPane.SetValueLabelPositionAndText(LastDataPointY());
            _mainIndicatorPane.SetValueLabelColor(LastCandleColor());

            OhlcDataModified?.Invoke();
            _chart.EndUpdate();            
            // The new-data flag is cleared last, after every consumer of it has run.
            _dataUpdated_new = false;
        }

        /// <summary>
        /// Add new data point 
        /// </summary>
        public void AddData(OhlcData[] data, string currency = " ", string title = " ", bool zoomToFit = true)
        {
            if (data != null && data.Length != 0)
            {
                if (currency != notUsed || title != notUsed)
                {
                    if (currency != notUsed)
                    {
                        _securityInfo.Currency = currency;
                    }

                    if (title != notUsed)
                    {
                        _securityInfo.Name = title;
                    }

                    _securityInfo.ExchangeShort = "";
                    _securityInfo.ExchangeLong = "";
                    _securityInfo.Price = 0;
                    _securityInfo.Symbol = "";
                    _securityInfo.Region = "";
                    _securityInfo.TimeZone = "";
                    _securityInfo.Type = "";
                }

                foreach (ToggleButton btn in GetAllRangeButtons())
                {
                    btn.IsChecked = false;
                    btn.Font = new Font(btn.Font, FontStyle.Regular);
                    btn.BackColor = _appearanceSettings[(int)_appearance].MenuBackground;
                }
                // It stays true only when every new record is at or after the stored last record.
                // In that case the records are appended; otherwise the combined data is sorted and
                // fully reprocessed.
                bool updateFromBegin = true;

                OhlcData[] allData = null;
                if (this._ohlcData == null || this._ohlcData.Length == 0)
                {
                    this._ohlcData = data;
                    allData = data;
                    // The first batch of data sets the date origin to midnight of its first day.
                    _originDate = new DateTime(data[0].DateTime.Year, data[0].DateTime.Month, data[0].DateTime.Day);
                }
                else
                {
                    foreach (OhlcData i in data)
                    {
                        if (i.DateTime < _ohlcData[_ohlcData.Length - 1].DateTime) updateFromBegin = false;
                    }
                    // The old records come first and the new ones follow, so the new batch sits at
                    // the tail of the combined array.
                    allData = new OhlcData[_ohlcData.Length + data.Length];
                    Array.Copy(this._ohlcData, allData, this._ohlcData.Length);
                    Array.Copy(data, 0, allData, this._ohlcData.Length, data.Length);
                    this._ohlcData = allData;
                }

                _legendMode_ExternalData = false;
                _dataUpdated_new = true;
                _firstTime = allData[0].DateTime;
                _lastTime = allData[allData.Length - 1].DateTime;
                if (!updateFromBegin)
                {
                    // OrderBy is a stable sort, so records with equal times keep their arrival
                    // order.
                    List<OhlcData> sorted = allData.ToList().OrderBy(o => o.DateTime).ToList();
                    YourData_Process(sorted.ToArray(), false, zoomToFit);
                }
                else
                {
                    // The interval is measured from the new batch only.
                    _firstVisibleIndex = OhlcDataRoutines.GetMinimumIntervalSeconds(data);

                    int len = allData.Length;

                    _timeStamps = new DateTime[len];
                    _aggregatedOhlcData = new OhlcData[len];
                    _values = new double[len];

                    // Each index is written independently, so the parallel fill needs no locking.
                    System.Threading.Tasks.Parallel.For(0, len, i =>
                     {
                         ref OhlcData refDataPoint = ref _aggregatedOhlcData[i];
                         refDataPoint = allData[i];
                         _timeStamps[i] = refDataPoint.DateTime;
                         _values[i] = (refDataPoint.DateTime - _originDate).TotalSeconds;
                     });

                    // Only the new batch is passed on; YourData_Update reads the matching tail of
                    // the rebuilt arrays.
                    YourData_Update(data, false, zoomToFit);
                }
                
            }
            else ShowLicenseError("No data");
        }
        
        /// <summary>
        /// Update data
        /// </summary>
        void YourData_Update(OhlcData[] data, bool updateFromBegin, bool zoomtofit = false)
        {
            if (data == null || data.Length < 1) { ShowLicenseError("No data"); return; }
            _chart.BeginUpdate();

            if (!updateFromBegin)
            {
                _visibleOhlcData = this._ohlcData;
                _downsampleCount = 1;
                _timeScaleBinsCount = 0;
                _xAxis.SetDateOrigin(_originDate);
            }

            // The last data.Length entries of _currentData and of _values line up with the
            // appended batch, and those tail slices are used to add points.
            Array.Copy(_aggregatedOhlcData, _aggregatedOhlcData.Length - data.Length, data, 0, data.Length);
            double[] data2 = new double[data.Length];
            Array.Copy(_values, _values.Length - data.Length, data2, 0, data.Length);

            Definitions.cachedData = _aggregatedOhlcData;

            if (PriceChartType == PriceChartType.CandleSticks || PriceChartType == PriceChartType.Bars)
            {
                _stockSeries.AddPoints(BarSeriesData_AddOhlcBars(data), false);
            }
            else if (PriceChartType == PriceChartType.Line)
            {
                _lineSeries.AddPoints(LineSeriesData_AddOhlcBars(data, data2), false);
            }
            else if (PriceChartType == PriceChartType.Mountain)
            {
                _highLowSeries.AddValues(HighLowSeriesData_AddOhlcBars(data, data2));
                _lineSeries.AddPoints(LineSeriesData_AddOhlcBars(data, data2), false);
            }            

            if (!updateFromBegin)
            {
                _chart.Title.Text = _securityInfo.ToString();
                _chart.Title.Text = _securityInfo.Currency == "" ? _securityInfo.Name : _securityInfo.Name + ", " + _securityInfo.Currency;
            }

            // Unlike a full load, an append clears drawing tools whenever automatic clearing is
            // enabled, whether or not the data is new.
            if (AutoClearDrawingTools != ClearDrawingTools.None)
            {
                DisposeAllDrawingTools();
            }

            UpdateIndicators(_indicators.ToList(), IndicatorUpdateFlags.Appearance | IndicatorUpdateFlags.Data);

            if (zoomtofit)
            {
                ZoomToFit();
            }

            //Update the cursor
            UpdateTimeScaleBins(false);

            HandleDrawingToolUpdate(_drawingTools.ToList(), DrawingToolsUpdateFlags.Appearance | DrawingToolsUpdateFlags.Calculations);
            
            if (PriceChartType == PriceChartType.CandleSticks || PriceChartType == PriceChartType.Bars)
            {
                if (!_downsampled)
                {
                    AdjustCandleStickWidth();
                }

            }

            ShowLicenseError("");
            _mainIndicatorPane.SetValueLabelPositionAndText(LastDataPointY());
            _mainIndicatorPane.SetValueLabelColor(LastCandleColor());
            OhlcDataModified?.Invoke();
            _chart.EndUpdate();
            _dataUpdated_new = false;
        }

        // Called by YourData_Process on a full load. The loads set _downsampleCount to 1, one source
        // bar a bin, so nothing is merged and the price and volume series keep their own dates
        // (_downsampled is what GetDataBinRangeByDataIndex reads).
        private void DownSample()
        {
            _downsampled = _downsampleCount > 1;
        }

    }    
}
