/*
 * Builds and maintains the chart's axes: the security title, the date labels and grid ticks along
 * the time axis, the percentage scale on the price axis, and which Y axes may be panned. The
 * X-axis range handlers all pass through UpdateTimeScaleBins, which rebuilds the labels only when
 * the visible span in bars changes by more than 10%. When the price axis is in percentage mode,
 * they also rebuild its ticks through SetYAxesToPercentage. That method sets
 * _skipPercentageAxisFormattedUpdate while it runs, and the handlers skip their own call whenever
 * that flag is set. DetermineMousePanning and ReturnOriginalMousePanning bracket a drag gesture
 * and share _gestureCancelProcessing with XAxisRangeChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElvaRo.WinForms.Trader.DrawingTools;
using ElvaRo.WinForms.Trader.TechnicalIndicators;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Trader
{
    public partial class TradingChart : DataAwareControl
    {
        /// <summary>
        /// Copies every argument into _securityInfo and sets Symbol. When updateTitle is true, the
        /// chart title becomes the text that _securityInfo.ToString() builds from those fields, so
        /// the title matches the stored data.
        /// </summary>
        public void SetSecurityInfo(string securityName, string symbol, string currency, string exchangeLongName = "", string exchangeShortName = "", double price = 0, string region = "", string type = "", string timeZone = "", bool updateTitle = true)
        {
            this._securityInfo.Name = securityName;
            this._securityInfo.Symbol = symbol;
            this._securityInfo.Currency = currency;
            this._securityInfo.ExchangeLong = exchangeLongName;
            this._securityInfo.ExchangeShort = exchangeShortName;
            this._securityInfo.Price = price;
            this._securityInfo.Region = region;
            this._securityInfo.Type = type;
            this._securityInfo.TimeZone = timeZone;
            this.Symbol = symbol;
            if (updateTitle) this._chart.Title.Text = _securityInfo.ToString();
        }

        private void XAxisRangeChanged(object sender, RangeChangedEventArgs e)
        {
            // Rendering for this event is cancelled, and all the changes below are batched between
            // BeginUpdate and EndUpdate so the chart redraws once.
            e.CancelRendering = true;
            _chart.BeginUpdate();
            double Min = e.NewMin;
            double Max = e.NewMax;
            if (_ohlcData != null && _ohlcData.Length > 0)
            {
                // A range starting exactly at 0 is moved out to -0.2, and one ending exactly at
                // the last bar index gets 0.2 more, so the edge bars are not drawn on the axis
                // boundary. Only the local Min and Max change, and they go to _timeScaleAxis
                // below.
                if (e.NewMin == 0)
                {
                    _xAxis.RangeChanged -= XAxisRangeChanged;
                    Min = -(0.2);
                    _xAxis.RangeChanged += XAxisRangeChanged;
                }
                if (e.NewMax == _ohlcData.Length - 1)
                {
                    _xAxis.RangeChanged -= XAxisRangeChanged;
                    Max += (0.2);
                    _xAxis.RangeChanged += XAxisRangeChanged;
                }
            }
            // Indicators are refreshed from a copied list, with the appearance flag, before the
            // time labels and Y ranges are recalculated for the new X range.
            UpdateIndicators(_indicators.ToList(), IndicatorUpdateFlags.Appearance);
            UpdateTimeScaleBins();

            // Logarithmic price axes keep their current Y range.
            if (PriceAxisType != AxisType.Logarithmic) SetYAxesRanges();
            _timeScaleAxis.SetRange(Min, Max);
            // While a drag gesture is active (set by DetermineMousePanning), the data cursor is
            // not moved to the mouse.
            if (!_gestureCancelProcessing)
            {
                UpdateTimeScaleBins();
                _dataCursor.SetPositionFromPoint(PointToClient(Control.MousePosition));
            }
            // The percentage ticks depend on the first visible bar, so they are rebuilt unless
            // SetYAxesToPercentage itself is running.
            if (PriceAxisType == AxisType.Percentage && !_skipPercentageAxisFormattedUpdate)
            {
                SetYAxesToPercentage(true);
            }

            _chart.EndUpdate();
        }

        private void XAxisValueRangeChanged(object sender, RangeChangedEventArgs e)
        {
            UpdateTimeScaleBins();
            if (PriceAxisType == AxisType.Percentage && !_skipPercentageAxisFormattedUpdate)
            {
                SetYAxesToPercentage(true);
            }
            BeginUpdate();
            // The volume indicators are recoloured after the range changes: each bar is marked up
            // when its close is at least its open. For example, open 10 and close 10 is up, while
            // open 10 and close 9.5 is down. _values supplies the X positions.
            double[] open = OhlcDataRoutines.GetOpenValuesFromOhlcData(_ohlcData);
            double[] close = OhlcDataRoutines.GetCloseValuesFromOhlcData(_ohlcData);
            double[] volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(_ohlcData);
            double[] openDates = _values;
            foreach (Indicator item in Indicators)
            {
                if (item is TechnicalIndicators.Volume vol)
                {
                    bool[] isUp = new bool[open.Length];
                    for (int i = 0; i < open.Length; i++)
                    {
                        if (close[i] < open[i])
                        {
                            isUp[i] = false;
                        }
                        else
                            isUp[i] = true;
                    }
                    vol.setIndicatorValues(openDates, isUp, volume);
                }
            }
            EndUpdate();
        }

        internal void ShowLicenseError(string message)
        {
            // An empty message always hides the annotation. A non-empty one is shown only when
            // ShowErrorMessages is set. The text is stored either way.
            if (message == "")
            {
                _secondaryAnnotation.Visible = false;
            }
            else if (ShowErrorMessages)
            {
                _secondaryAnnotation.Visible = true;
            }
            else
            {
                _secondaryAnnotation.Visible = false;
            }
            _secondaryAnnotation.Text = message;
            // The annotation is placed 100 px right of the title's right edge, at 80% of the
            // title's height below the title's top.
            _secondaryAnnotation.LocationScreenCoords.SetValues(_chart.Title.DrawRectangle.X + _chart.Title.DrawRectangle.Width + 100, _chart.Title.DrawRectangle.Y + _chart.Title.DrawRectangle.Height * 0.8);
        }

        /// <summary>
        /// Rebuilds the date labels (day, month and year rows under the graph, ISO week numbers
        /// above it) and the vertical grid ticks. It returns early when the visible span in bars is
        /// within 10% of the last build, unless forceUpdate is set.
        /// </summary>
        private void UpdateTimeScaleBins(bool forceUpdate = false)
        {
            if (_stockSeries == null || _values == null) return;
            // Chooses the grid spacing. Data spanning under 60 days gets a grid line at each drawn
            // day label, and longer data gets one at each month label.
            bool lessThanTwoMonths = (_timeStamps[_timeStamps.Length - 1] - _timeStamps[0]).TotalDays < 60;

            currentMin = _xAxis.Minimum;
            currentMax = _xAxis.Maximum;
            // The span in bars: the X axis is in seconds, one bin's seconds a bar.
            double range = (currentMax - currentMin) / GetNumberOfSecondsInBin();
            //Stop update if the drawn range is between the last update +- 10%
            bool update = forceUpdate;
            // Example: with daily bins and 95 bars drawn last time, a new span of 100 bars lies
            // inside 85.5–104.5 and returns without rebuilding, while 110 bars rebuilds.
            if (range < _timeScaleBinsCount * 0.9 || range > _timeScaleBinsCount * 1.1) update = true;
            if (!update) return;
            _timeScaleBinsCount = (int)range;

            double[] datesCoord = _values;
            int sizeX = datesCoord.Length;

            #region logic
            float[] timeScaleBinsCoord = new float[sizeX];

            // The X axis is fixed during this call, so each bar's pixel coordinate is computed
            // independently and in parallel, one slot per bar.
            System.Threading.Tasks.Parallel.For(0, sizeX, bin =>
            {
                timeScaleBinsCoord[bin] = _xAxis.ValueToCoord(datesCoord[bin], true);
            });

            // The old event markers and custom ticks are disposed and cleared before the full new
            // set is added at the end.
            ChartRoutines.DisposeAllAndClear(_viewXY.ChartEventMarkers);
            ChartRoutines.DisposeAllAndClear(_xAxis.CustomTicks);

            List<CustomAxisTick> ticks = new List<CustomAxisTick>();
            List<ChartEventMarker> chartTimeLabels = new List<ChartEventMarker>();

            // Marks the bars that received a month or year label. Day labels check this so they do
            // not overlap those spans.
            bool[] hasVisibleLabel = new bool[sizeX];

            //Min and max value for this tick
            float[] tickMinCoord = new float[sizeX];
            float[] tickMaxCoord = new float[sizeX];

            DateTime prevDate = _timeStamps[0];
            int year = prevDate.Year, lastYear, yearBinIndex = 0;
            int month = prevDate.Month, nextMonth, monthBinIndex = 0;
            int day = prevDate.Day, nextDay;
            ChartEventMarker rowLabel = null, lastLabel = null;
            // The first bar always gets the year, month and day labels plus a grid tick. It
            // becomes lastLabel, the point from which the spacing of later day labels is measured.
            if (ShowTimeLabels)
            {
                chartTimeLabels.Add(GetEventMarker(year.ToString(), datesCoord[0], 2, true));
                chartTimeLabels.Add(GetEventMarker(_timeStamps[0].ToString("MMM"), datesCoord[0], 1, true));
                rowLabel = GetEventMarker(day.ToString(), datesCoord[0], 0, true);
                ticks.Add(GetCustomAxisTick(datesCoord[0]));
                chartTimeLabels.Add(rowLabel);
                lastLabel = rowLabel;
            }
            int weekNumBinIndex = 0, currentWeekNum;
            int lastWeekNum = 0;
            float weekRowOffset = 15;
            if (ShowWeekNumbers)
            {
                lastWeekNum = ChartRoutines.GetIso8601WeekOfYear(prevDate);
                chartTimeLabels.Add(GetEventMarker(lastWeekNum.ToString(), datesCoord[0], 0, false));
            }
            // The pixel gap added after a marked label's measured width when building its occupied
            // span.
            float minXStepDistance = 2;
            // The bars' X are their dates in seconds, so the visible bars' indices are counted
            // from them: the first at or after the visible minimum, and the end before the maximum.
            int firstVisible = datesCoord.Count(x => x < currentMin), endVisible = datesCoord.Count(x => x < currentMax);
            // The scan starts at the first visible bar (never before bar 1, since bar 0 is already
            // labelled) and continues to the last bar.
            for (int i = firstVisible > 1 ? firstVisible : 1; i < sizeX; i++)
            {
                #region Labels
                if (_showTimeLabels)
                {
                    #region check if label can be drawn
                    bool drawLabel = false;
                    if (hasVisibleLabel[i])
                    {
                        tickMinCoord[i] = timeScaleBinsCoord[i];
                        tickMaxCoord[i] = tickMinCoord[i] + _chart.MeasureText("AA", rowLabel.Label.Font).X + minXStepDistance;
                    }
                    // A day label is considered only when the calendar day changes from the
                    // previous bar.
                    nextDay = _timeStamps[i].Day;
                    if (nextDay != day)
                    {
                        day = nextDay;
                        if (hasVisibleLabel[i])
                        {
                            drawLabel = true;
                        }
                        else
                        {
                            // The width of "AA" is used as the width of a day label. The new day
                            // is drawn only if it starts after the last drawn label ends and does
                            // not overlap any marked label span between the first and end visible
                            // bars.
                            float labelWidth = _chart.MeasureText("AA", lastLabel.Label.Font).X;
                            float lastLabelEndCoord = _xAxis.ValueToCoord(lastLabel.XValue, true) + labelWidth;
                            float dayCoord = timeScaleBinsCoord[i];
                            if (lastLabelEndCoord < dayCoord)
                            {
                                bool intersects = false;
                                for (int en = firstVisible > 1 ? firstVisible : 1; en < endVisible; en++)
                                {
                                    if (hasVisibleLabel[en] && dayCoord + labelWidth >= tickMinCoord[en] && dayCoord <= tickMaxCoord[en])
                                    {
                                        intersects = true;
                                        break;
                                    }
                                }
                                if (!intersects)
                                {
                                    drawLabel = true;
                                }
                            }
                        }
                        if (drawLabel)
                        {
                            var label = GetEventMarker(day.ToString(), datesCoord[i], 0, true);
                            chartTimeLabels.Add(label);
                            lastLabel = label;
                            if (lessThanTwoMonths) ticks.Add(GetCustomAxisTick(datesCoord[i]));
                        }
                    }
                    // Month and year labels are only placed on bars that also got a day label, so
                    // they always line up with a day.
                    if (drawLabel)
                    {
                        #region Month
                        nextMonth = _timeStamps[i].Month;
                        if (nextMonth != month)
                        {
                            month = nextMonth;
                            // A new month is labelled only if it is at least 20 px right of the
                            // previous month label (or of bar 0). Otherwise the month is still
                            // recorded as seen, and its label is skipped.
                            if (timeScaleBinsCoord[i] >= timeScaleBinsCoord[monthBinIndex] + 20)
                            {
                                monthBinIndex = i;
                                chartTimeLabels.Add(GetEventMarker(_timeStamps[i].ToString("MMM"), datesCoord[i], 1, true));
                                if(!lessThanTwoMonths) ticks.Add(GetCustomAxisTick(datesCoord[i]));
                                hasVisibleLabel[i] = true;
                            }
                        }
                        #endregion
                        #region Year
                        // The year works the same way but needs a 25 px gap. Only an increasing
                        // year counts.
                        lastYear = _timeStamps[i].Year;
                        if (lastYear > year)
                        {
                            year = lastYear;
                            if (timeScaleBinsCoord[i] >= timeScaleBinsCoord[yearBinIndex] + 25)
                            {
                                yearBinIndex = i;
                                chartTimeLabels.Add(GetEventMarker(year.ToString(), datesCoord[i], 2, true));
                                hasVisibleLabel[i] = true;
                            }
                        }
                        #endregion
                    }
                    #endregion
                }
                #endregion

                #region WeekNumbers
                // Week numbers sit at least weekRowOffset (15) px apart. From the third bar on,
                // they are added at a day change that enters a new ISO week.
                if (_showWeekNumbers && timeScaleBinsCoord[i] >= timeScaleBinsCoord[weekNumBinIndex] + weekRowOffset)
                {
                    if (i - 1 > 0)
                    {
                        if (_timeStamps[i].Day != _timeStamps[i - 1].Day)
                        {
                            currentWeekNum = ChartRoutines.GetIso8601WeekOfYear(_timeStamps[i]);
                            if (currentWeekNum != lastWeekNum)
                            {
                                lastWeekNum = currentWeekNum;
                                weekNumBinIndex = i;
                                chartTimeLabels.Add(GetEventMarker(currentWeekNum.ToString(), datesCoord[i], 0, false));
                            }
                        }
                    }
                }
                #endregion
            }

            _viewXY.ChartEventMarkers.AddRange(chartTimeLabels);
            _xAxis.CustomTicks.AddRange(ticks);
            _xAxis.InvalidateCustomTicks();
            #endregion
        }

        /// <summary>
        /// Builds a non-interactive 1 px by 15 px marker drawn outside the graph clip, using the
        /// current appearance's colours. Tag is set to true. The row counts outward from the graph:
        /// labels with bottom set go below the graph at 7 + row × TimeScaleRowHeight px, and the
        /// others go above it at the mirrored offset. For example, with a row height of 12, row 2
        /// sits 31 px below.
        /// </summary>
        private ChartEventMarker GetEventMarker(string text, double xValue, int row, bool bottom)
        {
            ChartEventMarker marker = new ChartEventMarker();
            AppearanceSettings st = _appearanceSettings[(int)_appearance];
            marker.Symbol.Height = 15;
            marker.Symbol.Color1 = st.AxisMajorTicksColor;
            marker.Symbol.Width = 1;
            marker.Symbol.GradientFill = GradientFillPoint.Solid;
            marker.Label.VerticalAlign = AlignmentVertical.Bottom;
            marker.Label.HorizontalAlign = AlignmentHorizontal.Right;
            marker.AllowUserInteraction = false;
            marker.Label.AllowUserInteraction = false;
            marker.Label.Color = st.AxisLabelsColor;
            marker.ClipInsideGraph = false;
            marker.Label.Text = text;
            marker.Tag = true;
            if (bottom)
            {
                marker.Offset.Y = 7 + row * TimeScaleRowHeight;
                marker.VerticalPosition = ChartEventMarkerVerticalPosition.BottomOfGraph;
            }
            else
            {
                marker.Offset.Y = -7 - row * TimeScaleRowHeight;
                marker.VerticalPosition = ChartEventMarkerVerticalPosition.TopOfGraph;
            }
            marker.XValue = xValue;
            return marker;
        }

        private CustomAxisTick GetCustomAxisTick(double xValue)
        {
            // An unlabelled grid-only tick at xValue, in the shared grid line colour.
            return new CustomAxisTick(_xAxis, xValue, "", 0, true, ElvaRo.WinForms.Trader.Definitions.AppearanceSettings.GridLineColor, CustomTickStyle.Grid);
        }

        /// <summary>
        /// Applies the same label and percentage refresh as XAxisValueRangeChanged, without
        /// recolouring volume.
        /// </summary>
        private void FormattedRangeChanged(object sender, RangeChangedEventArgs e)
        {
            UpdateTimeScaleBins();
            if (PriceAxisType == AxisType.Percentage && !_skipPercentageAxisFormattedUpdate)
            {
                SetYAxesToPercentage(true);
            }
        }

        internal void SetYAxesToPercentage(bool enabled)
        {
            // Set first and cleared last so that range handlers fired during this rebuild do not
            // call back into it.
            _skipPercentageAxisFormattedUpdate = true;
            BeginUpdate();
            if (enabled)
            {
                _priceAxis.CustomTicksEnabled = true;
                _priceAxis.AutoFormatLabels = false;
                _priceAxis.CustomTicks.Clear();
                if (_ohlcData.Length != 0)
                {
                    double[] close = OhlcDataRoutines.GetCloseValuesFromOhlcData(_ohlcData);
                    // The left edge as a bar index: the bars' X are their dates in seconds, so the
                    // bars before the edge are counted.
                    double visibleMin = GetXValues().Count(x => x < _xAxis.Minimum);
                    // The 100% base is the close of the first visible bar. For example, with 3
                    // bars left of the X minimum, the base is close[3]. It falls back to close[0]
                    // when no bars are hidden and to the last close when every bar lies left of
                    // the minimum.
                    symbolAutoInitial = close[0];

                    if (visibleMin > _ohlcData.Length - 1)
                    {
                        symbolAutoInitial = close[close.Length - 1];
                    }
                    else
                    {
                        if (visibleMin > 0)
                        {
                            symbolAutoInitial = close[(int)Math.Ceiling(visibleMin)];
                        }
                    }
                    _priceAxis.CustomTicks.Add(new CustomAxisTick(
                        _priceAxis,
                        symbolAutoInitial,
                        "100%",
                        4,
                        true,
                        Color.FromArgb(100, 150, 150, 150),
                        CustomTickStyle.TickAndGrid
                        ));
                    // One percent of the base in price units. The step per tick depends on the
                    // largest swing of any close from the base: below 1% the step is 0.1%, between
                    // 10% and 20% (exclusive) it is 2%, and otherwise it is 5%.
                    double percStep = symbolAutoInitial / 100d;
                    double visibleMax = close.Max();
                    double visibleMin2 = close.Min();
                    double maxPerc = Math.Max((visibleMax - symbolAutoInitial) / percStep, (symbolAutoInitial - visibleMin2) / percStep);
                    double plus = 5;
                    if (maxPerc < 1)
                    {
                        plus = 0.1;
                    }
                    else if (maxPerc > 10 && maxPerc < 20)
                    {
                        plus = 2;
                    }
                    double currentValue = symbolAutoInitial;
                    int counter = 1;
                    // Example: base 50, closes from 45 to 60, so the swing is 20% and the step is
                    // 5% (2.5). Ticks go up from 52.5 (5%) until the loop condition fails past 60
                    // + 25 = 85, which gives a last tick at 87.5 (75%).
                    while (currentValue <= visibleMax +10 * percStep * plus)
                    {
                        currentValue += percStep * plus;
                        _priceAxis.CustomTicks.Add(new CustomAxisTick(
                        _priceAxis,
                        currentValue,
                        $"{counter * plus}{"%"}",
                        4,
                        true,
                        Color.FromArgb(100, 150, 150, 150),
                        CustomTickStyle.TickAndGrid
                        ));
                        counter += 1;
                    }
                    currentValue = symbolAutoInitial;
                    counter = 1;
                    // Going down in the same example, ticks run from 47.5 (-5%) to 17.5 (-65%),
                    // the last tick once the value reaches the 45 - 25 = 20 bound. Stepping stops
                    // before any label below -100%.
                    while (currentValue >= visibleMin2 - 10 * percStep * plus)
                    {
                        if (-counter * plus < -100)
                        {
                            break;
                        }
                        else
                        {
                            currentValue -= percStep * plus;
                            _priceAxis.CustomTicks.Add(new CustomAxisTick(
                        _priceAxis,
                        currentValue,
                        $"{-counter * plus}{"%"}",
                        4,
                        true,
                        Color.FromArgb(100, 150, 150, 150),
                        CustomTickStyle.TickAndGrid
                        ));
                            counter += 1;
                        }
                    }
                }
                else
                {
                    // With no bars, PackedItemWidth ticks are laid from the axis minimum, the i-th
                    // at Min plus i times the axis span, labelled i × 10%.
                    double Min = _priceAxis.Minimum;
                    double fd = _priceAxis.Maximum - Min;
                    for (int i = 0; i < PackedItemWidth; i++)
                    {
                        _priceAxis.CustomTicks.Add(new CustomAxisTick(
                            _priceAxis,
                            Min + i * fd,
                            $"{i * 10}{"%"}",
                            4,
                            true,
                            Color.FromArgb(100, 150, 150, 150),
                            CustomTickStyle.TickAndGrid
                            ));
                    }
                }
                _priceAxis.InvalidateCustomTicks();

                // Secondary symbols are switched to or from the main scale together with the axis
                // mode.
                foreach (Indicator ind in Indicators)
                {
                    if (ind is SecondarySymbol ss)
                    {
                        ss.AlignToMainScale(true);
                    }
                }
            }
            else
            {
                // Turning percentage off restores the axis's automatic labels and disables its
                // custom ticks.
                _priceAxis.CustomTicksEnabled = false; _priceAxis.AutoFormatLabels = true;
                foreach (Indicator ind in Indicators)
                {
                    if (ind is SecondarySymbol ss)
                    {
                        ss.AlignToMainScale(false);
                    }
                }
            }

            EndUpdate();
            _skipPercentageAxisFormattedUpdate = false;
        }

        private void chartView_ZoomedXY(object sender, ZoomedXYEventArgs e)
        {
            // After a zoom, rendering for the event is cancelled and the data cursor follows the
            // mouse position.
            e.CancelRendering = true;
            _dataCursor.SetPositionFromPoint(PointToClient(Control.MousePosition));
        }

        /// <summary>
        /// Called at the start of a drag. The data cursor is disabled and _gestureCancelProcessing
        /// is set so range changes stop moving the cursor. Visible Y axes are first made pannable,
        /// then every axis in a segment that does not contain the mouse's Y is locked, so only the
        /// pane under the pointer pans vertically.
        /// </summary>
        private void DetermineMousePanning(Point mouseCoordinates)
        {
            _gestureCancelProcessing = true;
            _dataCursor.SetEnabled(false);
            foreach (AxisY item in _viewXY.YAxes)
            {
                if (item.Visible) ((AxisXYBase)item).PanningEnabled = true;
            }
            GraphSegmentInfo info = _viewXY.GetGraphSegmentInfo();
            for (int i = 0; i < info.SegmentCount; i++)
            {
                if (mouseCoordinates.Y >= info.SegmentTops[i] && mouseCoordinates.Y <= info.SegmentBottoms[i]) { /*PANNING ALLOWED!*/}
                else
                {
                    foreach (AxisY item in _viewXY.GetYAxesInSegment(i))
                    {
                        ((AxisXYBase)item).PanningEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Undoes DetermineMousePanning: all visible Y axes become pannable again, and the cursor
        /// and range handling resume.
        /// </summary>
        private void ReturnOriginalMousePanning()
        {
            foreach (AxisY item in _viewXY.YAxes)
            {
                if (item.Visible) ((AxisXYBase)item).PanningEnabled = true;
            }
            _gestureCancelProcessing = false;
            _dataCursor.SetEnabled(true);
        }

        private void Chart2D_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicking the graph fits the X axis to the data.
            _xAxis.Fit(out _, true);
        }

        private void ScreenCoordinateAxis_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicking the axis area fits the price axis.
            _priceAxis.Fit(0, out _, true, false);
        }

        /// <summary>
        /// Overlay indicators of the listed types and all drawing tools are owned by the price
        /// axis. Every other type gets null.
        /// </summary>
        internal AxisY GetIndicatorOwner(object indicator)
        {
            //returns main y axis.
            if (indicator is MovingAverage || indicator is IchimokuCloud ||
                indicator is DonchianChannels || indicator is FractalChaosBands ||
                indicator is HighLowBands || indicator is KeltnerChannels ||
                indicator is MedianPrice || indicator is MovingAverageEnvelopes ||
                indicator is ParabolicSAR || indicator is PrimeNumberBands ||
                indicator is SecondarySymbol || indicator is StandardErrorBands ||
                indicator is StollerAverageRangeChannel || indicator is SuperTrend ||
                indicator is TypicalPrice || indicator is WeightedClose || indicator is CustomOverlay) return _priceAxis;
            else if (indicator is DrawingTool) return _priceAxis;
            else return null;
        }

        internal void SetTimeScaleLabelPadding()
        {
            // With the price axis on the right, the title is pushed out to the margin's far edge
            // with 5 px spare. For example, an 80 px margin and a 40 px title give a distance of
            // 35.
            if (AxisOnRight)
            {
                int textWidth = _chart.MeasureText(_priceAxis.Title.Text, _priceAxis.Title.Font).X;
                int yAxisWidth = _viewXY.GetMarginsRect(false).Width;
                _priceAxis.Title.DistanceToAxis = yAxisWidth - textWidth - 5;
            }
            else
            {
                _priceAxis.Title.DistanceToAxis = Definitions.YAxisTitleDistanceToAxis;
            }
        }

        internal void UpdateConstantLineYValue(ConstantLine line)
        {
            // Only done with more than one segment. The line's value becomes the value at the
            // pixel midway between the bottom of the segment above the line's axis and the top of
            // the line's own segment, for example bottom 200 and top 210 give 205. The conversion
            // uses the line's Y axis.
            if (_viewXY.AxisLayout.Segments.Count > 1)
            {
                GraphSegmentInfo info = _viewXY.GetGraphSegmentInfo();
                int seg = _viewXY.YAxes[line.AssignYAxisIndex].SegmentIndex;
                float tickValue = (info.SegmentBottoms[seg-1] + info.SegmentTops[seg]) / 2f;               
                double newValue = 0;
                _viewXY.YAxes[line.AssignYAxisIndex].CoordToValue(tickValue, out newValue, false);
                line.Value = newValue;
            }
        }
    }
}
