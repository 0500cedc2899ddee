// TradingChart members that the callers name, with the same API as the WinForms trader's TradingChart.
using System;
using System.Collections.Generic;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ElvaRo.WPF.Trader.DrawingTools;
using ElvaRo.WPF.Trader.SpecialCharts;
using ElvaRo.WPF.Trader.TechnicalIndicators;

namespace ElvaRo.WPF.Trader
{
    public sealed partial class TradingChart : DataAwareControl
    {
        /// <summary>
        /// Shows a status or error text in the info annotation. Only an
        /// empty message hides it regardless of ShowErrorMessages.
        /// </summary>
        internal void ShowLicenseError(string message)
        {
            // Without a licence the constructor creates no annotation (see its comment), and the
            // data paths still report "No data" here.
            if (infoAnnotation == null)
                return;
            if (message == "")
            {
                infoAnnotation.Visible = false;
            }
            else if (ShowErrorMessages)
            {
                infoAnnotation.Visible = true;
            }
            else
            {
                infoAnnotation.Visible = false;
            }
            infoAnnotation.Text = message;
        }

        /// <summary>
        /// Scales the chart to fit the view.
        /// </summary>
        public void ZoomToFit()
        {
            LightningChart1.BeginUpdate();
            ViewXY1.ZoomToFit();
            bool changed = false;
            // Fits the price axis with ZoomToFitVerticalPadding after the view fit.
            yAxisMain.Fit(ZoomToFitVerticalPadding, out changed, true, true);
            LightningChart1.EndUpdate();
        }

        /// <summary>
        /// Removes all currently shown drawing tools from the chart.
        /// </summary>
        public void DisposeAllDrawingTools()
        {
            if (LightningChart1 != null)
            {
                LightningChart1.BeginUpdate();
                // Iterates a copy, because each Remove raises CollectionChanged. The tools are
                // released in DrawingTools_CollectionChanged.
                foreach (DrawingTool drawingTool in DrawingTools.ToList())
                {
                    DrawingTools.Remove(drawingTool);
                }
                LightningChart1.EndUpdate();
            }
        }

        private void Indicators_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LightningChart1.BeginUpdate();
            // Licence rules apply only to added items. Removed items are only released.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                List<Indicator> toBeGrabbed = new List<Indicator>();
                foreach (Indicator newIndicator in e.NewItems)
                {
                    // Below the basic limit only the types listed in instrumentExchanges are
                    // accepted; the name is the part after the last dot of ToString().
                    if (licenseLevel == LicenseLevel.basic && indicatorCollection.Count < initialBarCount)
                    {
                        string[] strArr = newIndicator.ToString().Split('.');
                        if (!instrumentExchanges.Contains(strArr[strArr.Length - 1]))
                        {
                            newIndicator.CompleteWithChart(this);
                            Indicators.Remove(newIndicator);
                            newIndicator.OnRemove();
                            MessageBox.Show(Strings.IndicatorLimitFree);
                            continue;
                        }
                    }
                    // No licence rejects every indicator; basic rejects them once the limit is
                    // reached.
                    if (licenseLevel == LicenseLevel.none || (licenseLevel == LicenseLevel.basic && indicatorCollection.Count >= initialBarCount))
                    {
                        newIndicator.CompleteWithChart(this);
                        Indicators.Remove(newIndicator);
                        newIndicator.OnRemove();
                        MessageBox.Show(Strings.UnsupportedFeature);
                        continue;
                    }
                    // An indicator that already has an owner keeps it.
                    if (newIndicator.OwnerChart == null)
                        newIndicator.CompleteWithChart(this);
                    // SecondarySymbol indicators are attached but left out of the update.
                    if (!(newIndicator is SecondarySymbol))
                        toBeGrabbed.Add(newIndicator);
                }
                AddIndicatorsAndCommitChanges(toBeGrabbed, IndicatorUpdateFlags.Appearance | IndicatorUpdateFlags.Data);
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (Indicator oldIndicator in e.OldItems)
                {
                    oldIndicator.OnRemove();
                }
            }
            LightningChart1.EndUpdate();
        }

        private void DrawingTools_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LightningChart1.BeginUpdate();
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                List<DrawingTool> toBeGrabbed = new List<DrawingTool>();
                foreach (DrawingTool newDrawingTool in e.NewItems)
                {
                    // Same basic rule as for indicators, counted against the drawing tools.
                    if (licenseLevel == LicenseLevel.basic && drawingToolCollection.Count < initialBarCount)
                    {
                        string[] strArr = newDrawingTool.ToString().Split('.');
                        if (!instrumentExchanges.Contains(strArr[strArr.Length - 1]))
                        {
                            newDrawingTool.ConfigureForTrader(this);
                            newDrawingTool.ResetDrawingTool();
                            DrawingTools.Remove(newDrawingTool);
                            MessageBox.Show(Strings.DrawingToolLimitFree);
                            continue;
                        }
                    }
                    if (licenseLevel == LicenseLevel.none || (licenseLevel == LicenseLevel.basic && drawingToolCollection.Count >= initialBarCount))
                    {
                        newDrawingTool.ConfigureForTrader(this);
                        newDrawingTool.ResetDrawingTool();
                        DrawingTools.Remove(newDrawingTool);
                        MessageBox.Show(Strings.UnsupportedFeature);
                        continue;
                    }
                    if (newDrawingTool._trader == null)
                        newDrawingTool.ConfigureForTrader(this);

                    toBeGrabbed.Add(newDrawingTool);
                }
                UpdateDrawingTools(toBeGrabbed, DrawingToolsUpdateFlags.Calculations);
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var drawingTool in e.OldItems)
                {
                    ((DrawingTool)drawingTool).ResetDrawingTool();
                }
            }
            LightningChart1.EndUpdate();
        }

        private void Heatmaps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LightningChart1.BeginUpdate();
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (Heatmap newHeatmap in e.NewItems)
                {
                    // Heatmaps are accepted only with the pro licence. Every other level removes
                    // them again right away.
                    if (licenseLevel != LicenseLevel.pro)
                    {
                        Heatmaps.Remove(newHeatmap);
                        MessageBox.Show(Strings.UnsupportedFeature);
                    }
                    else
                        newHeatmap.InitObject(this);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var heatmap in e.OldItems)
                {
                    ((Heatmap)heatmap).ClearAndDispose();
                }
            }
            LightningChart1.EndUpdate();
        }

        /// <summary>
        /// The data cursor and every drawing tool follow the mouse.
        /// </summary>
        private void Chart_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            LightningChart1.BeginUpdate();
            if (dataCursor != null)
                dataCursor.cursorSeries_MouseMove(sender, e);
            foreach (DrawingTool tool in drawingToolCollection)
            {
                tool.TraderChart_MouseMove(sender, e);
            }
            LightningChart1.EndUpdate();
        }

        /// <summary>
        /// DrawingTool declares TraderChart_PreviewMouseLeftButtonUp for this event of the chart and nothing else
        /// subscribes it, so the chart hands the release on to each tool.
        /// </summary>
        private void Chart_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            foreach (DrawingTool tool in drawingToolCollection)
            {
                tool.TraderChart_PreviewMouseLeftButtonUp(sender, e);
            }
        }

        /// <summary>
        /// A picked search result becomes the symbol, and its data is loaded for the current range.
        /// A cleared selection is ignored.
        /// </summary>
        private void SymbolSearch_SearchListSelectedIndexChanged(SearchGridSelectionChangedEventArgs searchResult)
        {
            if (searchResult.SelectedSearchResult != null)
            {
                SecurityInfo = searchResult.SelectedSearchResult;
                Symbol = searchResult.SelectedSearchResult.Symbol;
                // The range buttons now reload this symbol from the provider.
                offlineSymbol = true;
                chartLoadedOk = true;
                UseSampleData(Symbol, firstTimestamp, lastTimestamp);
            }
        }

        /// <summary>
        /// The close that the percentage axis calls 100% (set by SetYAxesToPercentage; the data
        /// cursor reads it for its percentage labels).
        /// </summary>
        internal double SymbolStartValue;

        /// <summary>
        /// Percentage mode replaces the price labels with percentage ticks around the first visible
        /// close; off restores the automatic labels.
        /// </summary>
        internal void SetYAxesToPercentage(bool enabled)
        {
            BeginUpdate();
            if (enabled)
            {
                yAxisMain.CustomTicksEnabled = true;
                yAxisMain.AutoFormatLabels = false;
                yAxisMain.CustomTicks.Clear();
                if (loadedData.Length != 0)
                {
                    double[] close = OhlcDataRoutines.GetCloseValuesFromOhlcData(loadedData);
                    // The left edge as a bar index: the bars' X are their dates in seconds, so the
                    // bars before the edge are counted.
                    double visibleMin = GetXValues().Count(x => x < xAxisMain.Minimum);
                    // The 100% reference is the close of the first bar at or after the left edge
                    // of the view. If the view starts past the data, the last close is used
                    // instead, and if it starts before bar 0, close[0] is used.
                    SymbolStartValue = close[0];

                    if (visibleMin > loadedData.Length - 1)
                    {
                        SymbolStartValue = close[close.Length - 1];
                    }
                    else
                    {
                        if (visibleMin > 0)
                        {
                            SymbolStartValue = close[(int)Math.Ceiling(visibleMin)];
                        }
                    }
                    yAxisMain.CustomTicks.Add(new CustomAxisTick(
                        yAxisMain,
                        SymbolStartValue,
                        "100%",
                        4,
                        true,
                        Color.FromArgb(100, 150, 150, 150),
                        CustomTickStyle.TickAndGrid
                        ));
                    // One percent of the reference price. The step size is 0.1% when the whole
                    // data set stays within 1% of the reference, 2% between 10% and 20%, and 5%
                    // otherwise.
                    double percStep = SymbolStartValue / 100d;
                    double visibleMax = close.Max();
                    double visibleMin2 = close.Min();
                    // Uses the min and max over all data, not just the visible bars, so the set of
                    // ticks does not change while panning.
                    double maxPerc = Math.Max((visibleMax - SymbolStartValue) / percStep, (SymbolStartValue - visibleMin2) / percStep);
                    double plus = 5;
                    if (maxPerc < 1)
                    {
                        plus = 0.1;
                    }
                    else if (maxPerc > 10 && maxPerc < 20)
                    {
                        plus = 2;
                    }
                    double currentValue = SymbolStartValue;
                    int counter = 1;
                    // Ticks continue up to ten steps above the data maximum, so they stay in place
                    // when the axis pads beyond the data.
                    while (currentValue <= visibleMax +10 * percStep * plus)
                    {
                        currentValue += percStep * plus;
                        yAxisMain.CustomTicks.Add(new CustomAxisTick(
                        yAxisMain,
                        currentValue,
                        $"{counter * plus}{"%"}",
                        4,
                        true,
                        Color.FromArgb(100, 150, 150, 150),
                        CustomTickStyle.TickAndGrid
                        ));
                        counter += 1;
                    }
                    currentValue = SymbolStartValue;
                    counter = 1;
                    while (currentValue >= visibleMin2 - 10 * percStep * plus)
                    {
                        // Stops at -100%, since the price cannot fall further below the reference.
                        if (-counter * plus < -100)
                        {
                            break;
                        }
                        else
                        {
                            currentValue -= percStep * plus;
                            yAxisMain.CustomTicks.Add(new CustomAxisTick(
                        yAxisMain,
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
                    double Min = yAxisMain.Minimum;
                    double fd = yAxisMain.Maximum - Min;
                    for (int i = 0; i < DefaultNumberOfBars; i++)
                    {
                        yAxisMain.CustomTicks.Add(new CustomAxisTick(
                            yAxisMain,
                            Min + i * fd,
                            $"{i * 10}{"%"}",
                            4,
                            true,
                            Color.FromArgb(100, 150, 150, 150),
                            CustomTickStyle.TickAndGrid
                            ));
                    }
                }
                yAxisMain.InvalidateCustomTicks();
            }
            else
            {
                yAxisMain.CustomTicksEnabled = false; yAxisMain.AutoFormatLabels = true;
            }

            EndUpdate();
        }

        /// <summary>
        /// Set while Indicator.OnRemove removes an indicator that others take values from;
        /// SignalDataChange then queues the dependents.
        /// </summary>
        internal bool IsRemovingIndicator;

        /// <summary>
        /// A drawing tool switches the chart's own mouse clicks off while it takes the clicks (StartDrawing) and on
        /// again when it is done; the left button then does what ZoomPanLeftButtonAction says.
        /// </summary>
        internal void SetMouseClickState(bool enabled)
        {
            ViewXY1.ZoomPanOptions.DevicePrimaryButtonAction = enabled
                ? (UserInteractiveDeviceButtonAction)ZoomPanLeftButtonAction
                : UserInteractiveDeviceButtonAction.None;
        }

        /// <summary>
        /// Drawing tools are drawn over the price series, on the price axis.
        /// </summary>
        internal AxisY TraderYAxisFromDrawingTool(DrawingTool tool)
        {
            return yAxisMain;
        }

        /// <summary>
        /// Places a segment divider at the midpoint between the bottom of the previous segment and
        /// the top of its own; only with more than one segment.
        /// </summary>
        internal void AlignTimestampLine(ConstantLine line)
        {
            if (ViewXY1.AxisLayout.Segments.Count > 1)
            {
                GraphSegmentInfo info = ViewXY1.GetGraphSegmentInfo();
                int seg = ViewXY1.YAxes[line.AssignYAxisIndex].SegmentIndex;
                float tickValue = (info.SegmentBottoms[seg - 1] + info.SegmentTops[seg]) / 2f;
                double newValue = 0;
                ViewXY1.YAxes[line.AssignYAxisIndex].CoordToValue(tickValue, out newValue, false);
                line.Value = newValue;
            }
        }

        // Called after a segment height changes (SegmentIndicator.SegmentHeight); they do nothing, as the chart lays its
        // axes out again when it next renders.
        internal void UpdateAxisLayout() { }
        internal void UpdateXAxisLayout() { }
        internal void Refresh() { }

        /// <summary>
        /// The time labels follow the visible range; UpdateTimeScaleBins skips spans within 10% of the last one.
        /// </summary>
        private void XAxisMain_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            UpdateTimeScaleBins();
        }

        // The constructor subscribes the handlers below; they are empty.
        private void YAxisMain_MouseDoubleClick(object sender, MouseEventArgs e) { }
        private void YAxisMain_RangeChanged(object sender, RangeChangedEventArgs e) { }
        private void XAxisMain_MouseDoubleClick(object sender, MouseEventArgs e) { }
        private void SettingTimeAxis_MouseDoubleClick(object sender, MouseEventArgs e) { }
        private void SettingTimeAxis_RangeChanged(object sender, RangeChangedEventArgs e) { }
        private void InfoAnnotation_MouseClick(object sender, MouseEventArgs e) { }
        private void Chart_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) { }
        private void Chart_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e) { }
        private void Chart_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) { }
        // SetAppearance sets only ColorTheme for the themed appearances and leaves the trader colours to this callback.
        // The WPF ColorTheme has no UltraDark (falls to Wall).
        private void Chart_ThemeColorChanged(object sender, LightningChart.ColorThemeChangedEvent e)
        {
            LightningChart1.BeginUpdate();
            // Both X axes get a fully transparent colour, alpha 0, before the theme is applied.
            xAxisMain.AxisColor = System.Windows.Media.Color.FromArgb(0, 255, 255, 255);
            settingTimeAxis.AxisColor = System.Windows.Media.Color.FromArgb(0, 255, 255, 255);
            switch (e.Theme)
            {
                case ColorTheme.TurquoiseHexagon:
                    SetAppearance(Appearance.TurquoiseHexagon);
                    break;
                case ColorTheme.Magma:
                    SetAppearance(Appearance.Magma);
                    break;
                case ColorTheme.Auroras:
                    SetAppearance(Appearance.Auroras);
                    break;
                case ColorTheme.BrushedMetal:
                    SetAppearance(Appearance.BrushedMetal);
                    break;
                case ColorTheme.RedCarbon:
                    SetAppearance(Appearance.RedCarbon);
                    break;
                case ColorTheme.Paper:
                    SetAppearance(Appearance.Paper);
                    break;
                case ColorTheme.CyberSpace:
                    SetAppearance(Appearance.CyberSpace);
                    break;
                default:
                    SetAppearance(Appearance.Wall);
                    break;
            }
            LightningChart1.EndUpdate();
        }
        private void Chart_BeforeRendering(object sender, BeforeRenderingEventArgs e) { }
        private void Chart_AfterRendering(object sender, AfterRenderingEventArgs e) { }
        private void Chart_SizeChanged(object sender, SizeChangedEventArgs e) { }
        private void Chart_PreviewKeyDown(object sender, KeyEventArgs e) { }

        /// <summary>
        /// Rows of the time labels under the graph: as high as the label marker's symbol (15 px).
        /// </summary>
        private const int TimeScaleRowHeight = 15;

        /// <summary>
        /// Rebuilds the day/month/year labels, week numbers and grid ticks of the time axis when the
        /// visible span has changed by more than 10% or forceUpdate is set.
        /// </summary>
        private void UpdateTimeScaleBins(bool forceUpdate = false)
        {
            if (stockSeries == null || GetXValues() == null) return;
            // Compares the first and last loaded timestamps, not the visible range. This flag
            // decides whether the grid ticks follow day labels (under 60 days) or month labels.
            bool lessThanTwoMonths = (dataDates[dataDates.Length - 1] - dataDates[0]).TotalDays < 60;

            selectedPointTemp = xAxisMain.Minimum;
            selectedPoint = xAxisMain.Maximum;
            // The span in bars: the X axis is in seconds, one bin's seconds a bar.
            double range = (selectedPoint - selectedPointTemp) / GetIntervalSeconds();
            //Stop update if the drawn range is between the last update +- 10%
            bool update = forceUpdate;
            // Bins are rebuilt only when the visible span leaves the band of 90% to 110% of the
            // span used last time. For example, with a stored count of 100, any range from 90 to
            // 110 returns early unless forceUpdate is set.
            if (range < selectedInstrument * 0.9 || range > selectedInstrument * 1.1) update = true;
            if (!update) return;
            // Truncates the span to whole bars and stores it as the reference for the next 10%
            // check.
            selectedInstrument = (int)range;

            double[] datesCoord = GetXValues();
            int sizeX = datesCoord.Length;

            #region logic
            float[] timeScaleBinsCoord = new float[sizeX];

            // Each iteration writes only its own slot of timeScaleBinsCoord, so the conversions
            // can run in parallel without locking.
            System.Threading.Tasks.Parallel.For(0, sizeX, bin =>
            {
                timeScaleBinsCoord[bin] = xAxisMain.ValueToCoord(datesCoord[bin], true);
            });

            // All existing markers and custom ticks are disposed before the new set is built, so
            // every marker on the view must come from this method.
            ChartRoutines.DisposeAllAndClear(ViewXY1.ChartEventMarkers);
            foreach (CustomAxisTick tick in xAxisMain.CustomTicks)
                tick.Dispose();
            xAxisMain.CustomTicks.Clear();

            List<CustomAxisTick> ticks = new List<CustomAxisTick>();
            List<ChartEventMarker> chartTimeLabels = new List<ChartEventMarker>();

            bool[] hasVisibleLabel = new bool[sizeX];

            //Min and max value for this tick
            float[] tickMinCoord = new float[sizeX];
            float[] tickMaxCoord = new float[sizeX];

            DateTime prevDate = dataDates[0];
            int year = prevDate.Year, lastYear, yearBinIndex = 0;
            int month = prevDate.Month, nextMonth, monthBinIndex = 0;
            int day = prevDate.Day, nextDay;
            ChartEventMarker rowLabel = null, lastLabel = null;
            // The first data point always gets year, month and day labels in rows 2, 1 and 0, plus
            // a grid tick. These also seed lastLabel, which the overlap test below reads.
            if (ShowTimeLabels)
            {
                chartTimeLabels.Add(GetEventMarker(year.ToString(), datesCoord[0], 2, true));
                chartTimeLabels.Add(GetEventMarker(dataDates[0].ToString("MMM"), datesCoord[0], 1, true));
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
            float minXStepDistance = 2;
            // The bars' X are their dates in seconds, so the visible bars' indices are counted
            // from them: the first at or after the visible minimum, and the end before the maximum.
            int firstVisible = datesCoord.Count(x => x < selectedPointTemp), endVisible = datesCoord.Count(x => x < selectedPoint);
            // Starts at the first visible bar, but never below 1, because index 0 was labelled
            // above. Bars before the visible minimum are skipped, while bars past the visible
            // maximum are still walked.
            for (int i = firstVisible > 1 ? firstVisible : 1; i < sizeX; i++)
            {
                #region Labels
                if (dragOnYAxis)
                {
                    #region check if label can be drawn
                    bool drawLabel = false;
                    // hasVisibleLabel is only set further down at index i, after this check, so
                    // during one pass this branch sees only values set earlier in the same run.
                    if (hasVisibleLabel[i])
                    {
                        tickMinCoord[i] = timeScaleBinsCoord[i];
                        tickMaxCoord[i] = tickMinCoord[i] + LightningChart1.MeasureText("AA", rowLabel.Label.Font).X + minXStepDistance;
                    }
                    nextDay = dataDates[i].Day;
                    // A day label is considered only on the first bar of a new calendar day, so
                    // several bars within one day produce at most one label.
                    if (nextDay != day)
                    {
                        day = nextDay;
                        if (hasVisibleLabel[i])
                        {
                            drawLabel = true;
                        }
                        else
                        {
                            // "AA" stands in for the width of a two-digit day number. A label is
                            // placed only if it starts past the end of the previous day label and
                            // does not overlap any month or year slot in the visible range.
                            float labelWidth = LightningChart1.MeasureText("AA", lastLabel.Label.Font).X;
                            float lastLabelEndCoord = xAxisMain.ValueToCoord(lastLabel.XValue, true) + labelWidth;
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
                            // Grid ticks follow day labels only for short data sets. Longer ones
                            // take their ticks from month changes instead.
                            if (lessThanTwoMonths) ticks.Add(GetCustomAxisTick(datesCoord[i]));
                        }
                    }
                    // Month and year labels are tested only on bars that got a day label. A month
                    // change that falls on a skipped day is still recorded in month, so that
                    // month's label is lost rather than shown later.
                    if (drawLabel)
                    {
                        #region Month
                        nextMonth = dataDates[i].Month;
                        if (nextMonth != month)
                        {
                            month = nextMonth;
                            // Keeps at least 20 pixels between month labels, measured from the
                            // last placed month label. For example, if the previous one sat at
                            // x=100, a new one needs x>=120.
                            if (timeScaleBinsCoord[i] >= timeScaleBinsCoord[monthBinIndex] + 20)
                            {
                                monthBinIndex = i;
                                chartTimeLabels.Add(GetEventMarker(dataDates[i].ToString("MMM"), datesCoord[i], 1, true));
                                if(!lessThanTwoMonths) ticks.Add(GetCustomAxisTick(datesCoord[i]));
                                hasVisibleLabel[i] = true;
                            }
                        }
                        #endregion
                        #region Year
                        lastYear = dataDates[i].Year;
                        if (lastYear > year)
                        {
                            year = lastYear;
                            // Year labels need 25 pixels from the previous year label, because the
                            // four-digit text is wider than a month name.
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
                if (zoomedTowardsPresent && timeScaleBinsCoord[i] >= timeScaleBinsCoord[weekNumBinIndex] + weekRowOffset)
                {
                    // Requires i>=2 so that i-1 is a valid bar past the seeded first one. Week
                    // numbers are then checked only on day boundaries and at least weekRowOffset
                    // pixels after the previous week label.
                    if (i - 1 > 0)
                    {
                        if (dataDates[i].Day != dataDates[i - 1].Day)
                        {
                            currentWeekNum = ChartRoutines.GetIso8601WeekOfYear(dataDates[i]);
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

            ViewXY1.ChartEventMarkers.AddRange(chartTimeLabels);
            xAxisMain.CustomTicks.AddRange(ticks);
            xAxisMain.InvalidateCustomTicks();
            #endregion
        }

        private ChartEventMarker GetEventMarker(string text, double xValue, int row, bool bottom)
        {
            ChartEventMarker marker = new ChartEventMarker();
            AppearanceSettings st = presets[(int)color];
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
            // Tag=true marks markers made here.
            marker.Tag = true;
            if (bottom)
            {
                // Row 0 sits nearest the graph edge, and each higher row moves by
                // TimeScaleRowHeight. Bottom markers move down and top markers, used for week
                // numbers, move up.
                marker.Offset.Y = 7 + row * TimeScaleRowHeight;
                marker.VerticalPosition = ChartEventMarkerVerticalPosition.GraphBottom;
            }
            else
            {
                marker.Offset.Y = -7 - row * TimeScaleRowHeight;
                marker.VerticalPosition = ChartEventMarkerVerticalPosition.GraphTop;
            }
            marker.XValue = xValue;
            return marker;
        }

        private CustomAxisTick GetCustomAxisTick(double xValue)
        {
            return new CustomAxisTick(xAxisMain, xValue, "", 0, true, Definitions.AppearanceSettings.GridLineColor, CustomTickStyle.Grid);
        }

        // Called at the end of SetAppearance (TradingChart.Appearance.cs).
        // The drawing tools' annotations: those in the view whose Tag is a tool of this chart (each tool tags its own).
        private List<ElvaRo.WPF.Charting.Annotations.AnnotationXY> GetDrawingToolAnnotationUIElements()
        {
            return ViewXY1.Annotations.Where(a => a.Tag is DrawingTool t && drawingToolCollection.Contains(t)).ToList();
        }

        private readonly DrawToolManager _drawToolManager = new DrawToolManager();

        // Used by SetAppearance (TradingChart.Appearance.cs). The tools' colours are set by SetAppearance's loops before the call,
        // so SetColors sets nothing.
        private sealed class DrawToolManager
        {
            internal void SetColors(List<ElvaRo.WPF.Charting.Annotations.AnnotationXY> annotations)
            {
            }
        }
    }
}
