/*
 * Maps the chart's dependency properties onto the internal LightningChart objects. Four properties
 * are declared here as CLR wrappers. Each changed-handler casts the sender to TradingChart,
 * returns if LightningChart1 is not yet set, and then pushes the new value into series, axes,
 * toolbar buttons, the data cursor or the static Definitions settings. Several handlers wrap their
 * changes in BeginUpdate/EndUpdate so the work is batched into one update. A static deployment
 * key, shared by every chart instance, is accepted only after LicenseChecker approves it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.Charting;
using ElvaRo.Licensing;

namespace ElvaRo.WPF.Trader
{
    public sealed partial class TradingChart : DataAwareControl
    {
        #region Dependency properties

        /// <summary>
        /// OHLC data is automatically packed if data values are starting to overlap each other.
        /// Increases performance, but may decrease accuracy.
        /// </summary>
        [Description("OHLC data is automatically packed if data values are starting to overlap each other. Increases performance, but may decrease accuracy.")]
        [DefaultValue(false)]
        public bool DataPacking
        {
            // The wrapper only reads and writes DataPackingProperty. WPF bindings, styles and XAML
            // set the dependency property directly and bypass this setter, so any reaction to a
            // change must go in a changed-handler, not here.
            get { return (bool)GetValue(DataPackingProperty); }
            set { SetValue(DataPackingProperty, value); }
        }

        /// <summary>
        /// Indicator data is clipped outside the main chart's segment, 
        /// and is not shown on segment indicators.
        /// </summary>
        [Description("Indicator is clipped outside the main segment, and is not shown on segment indicators.")]
        [DefaultValue(true)]
        public bool LimitOhlcDataToStackSegment
        {
            // As with the other wrappers, the unboxing cast to bool relies on the property always
            // holding a bool value.
            get { return (bool)GetValue(LimitOhlcDataToStackSegmentProperty); }
            set { SetValue(LimitOhlcDataToStackSegmentProperty, value); }
        }

        /// <summary>
        /// Allows data cursor to track the visible Ohlc-data. When disabled cursor
        /// can still track technical indicators, that fall inside the main segment.
        /// </summary>
        [Description("Allows data cursor to track the visible Ohlc-data. When disabled, cursor can still track technical indicators.")]
        [DefaultValue(true)]
        public bool TrackOhlcData
        {
            get { return (bool)GetValue(TrackOhlcDataProperty); }
            set { SetValue(TrackOhlcDataProperty, value); }
        }

        /// <summary>
        /// Trading data loaded to chart. Useful for binding market data,
        /// that is loaded wherever and whenever, to the chart.
        /// </summary>          
        [Description("Trading data loaded to chart. This is a bindable dependency property.")]
        [DefaultValue(null)]
        public OhlcData[] TradingData
        {
            // With the declared default of null, this getter returns null until data is assigned
            // or bound, and the cast to OhlcData[] passes that null through.
            get { return (OhlcData[])GetValue(TradingDataProperty); }
            set { SetValue(TradingDataProperty, value); }
        }
        #endregion
        #region Dependency property handlers
        private static void ChartNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            // Every handler returns early while LightningChart1 is null, so a property set before it is
            // assigned only stores the value and changes nothing on screen.
            if (chart.LightningChart1 == null) return;
            chart.LightningChart1.ChartName = e.NewValue.ToString();
        }
        private static void ShowToolbarPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            // autoScroll keeps the new toolbar state, and showVolume is always set, whichever value arrives.
            chart.showVolume = true;
            chart.autoScroll = (bool)e.NewValue;

            // Showing the toolbar only opens the settings grid and turns yAxisSecond on. Hiding it also
            // closes the symbol search and the time range bar and clears their open flags, so
            // neither panel stays visible without its toolbar.
            if ((bool)e.NewValue == true)
            {
                chart.SettingsGrid.Visibility = Visibility.Visible;
                chart.ShowToolbarButton.Margin = new Thickness(4, 0, 0, 60);
                // Only the glyph changes between the two states. The margin written in both
                // branches is identical, so the button stays in place whether the toolbar is open
                // or closed.
                chart.ShowToolbarButton.Content = '⮜';
                chart.yAxisSecond.Visible = true;
            }
            else
            {
                // Collapsed, unlike Hidden, removes the settings grid from layout, so it no longer
                // takes up space.
                chart.SettingsGrid.Visibility = Visibility.Collapsed;
                chart.ShowToolbarButton.Margin = new Thickness(4, 0, 0, 60);
                chart.ShowToolbarButton.Content = '⮞';
                chart.yAxisSecond.Visible = false;
                chart.stopAutoScroll = false;
                chart.symbolSearch.Visibility = Visibility.Collapsed;
                chart.yAxisAutoFitBackgroundUpdate = false;
                chart.TimeRangeBar.Visibility = Visibility.Collapsed;
            }
        }
        private static void ShowSearchButtonPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;

            // The toolbar items are stacked 32 units apart. When the search button is shown, every
            // item moves down by 32 to leave room at the top. For example, TimeRangeButton goes
            // from 2 to 34 and SettingsMenu from 130 to 162. TimeRangeBar follows the same 32-unit
            // shift in its top margin.
            if ((bool)e.NewValue)
            {
                chart.SearchButton.Visibility = Visibility.Visible;
                chart.TimeRangeButton.Margin = new Thickness(2, 34, 0, 0);
                chart.indicatorMenu.Margin = new Thickness(2, 66, 0, 0);
                chart.drawingToolMenu.Margin = new Thickness(2, 98, 0, 0);
                chart.ChartTypeMenu.Margin = new Thickness(2, 130, 0, 0);
                chart.SettingsMenu.Margin = new Thickness(2, 162, 0, 0);

                chart.TimeRangeBar.Margin = new Thickness(40, 34, 0, 0);
            }
            else
            {
                chart.SearchButton.Visibility = Visibility.Collapsed;
                chart.TimeRangeButton.Margin = new Thickness(2, 2, 0, 0);
                chart.indicatorMenu.Margin = new Thickness(2, 34, 0, 0);
                chart.drawingToolMenu.Margin = new Thickness(2, 66, 0, 0);
                chart.ChartTypeMenu.Margin = new Thickness(2, 98, 0, 0);
                chart.SettingsMenu.Margin = new Thickness(2, 130, 0, 0);

                chart.TimeRangeBar.Margin = new Thickness(40, 2, 0, 0);
                // Hiding the search button also closes the symbol search panel, so it cannot stay
                // open with no button to reach it.
                chart.stopAutoScroll = false;
                chart.symbolSearch.Visibility = Visibility.Collapsed;
            }
        }
        private static void ShowWeekNumbersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;

            // The new value sets both zoomedTowardsPresent and the user interaction of
            // settingTimeAxis. The branches write the same flag value to each, true or false.
            if ((bool)e.NewValue)
            {
                chart.zoomedTowardsPresent = true;
                chart.settingTimeAxis.AllowUserInteraction = true;
            }
            else
            {
                chart.zoomedTowardsPresent = false;
                chart.settingTimeAxis.AllowUserInteraction = false;
            }
            // Both interaction handlers store their flag first and then call UpdateTimeScaleBins(true), which
            // runs with the updated value.
            chart.UpdateTimeScaleBins(true);
        }
        private static void ShowTimeLabelsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;

            if ((bool)e.NewValue)
            {
                // dragOnYAxis simply takes the new bool. The time bins are then rebuilt with it,
                // as in the handler above.
                chart.dragOnYAxis = true;
            }
            else
            {
                chart.dragOnYAxis = false;
            }
            chart.UpdateTimeScaleBins(true);
        }
        private static void ShowSegmentSplittersPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            // The loop over every indicator runs inside one update block. That way divider
            // visibility and title changes across all segment indicators are applied together, not
            // one redraw per indicator.
            chart.BeginUpdate();
            // Only segment indicators are changed. Each one has autoModifyingContent cleared and its title text
            // reset, in addition to the visibility change.
            foreach (var indicator in chart.indicatorCollection)
            {
                if (indicator is TechnicalIndicators.SegmentIndicator)
                { 
                    (indicator as TechnicalIndicators.SegmentIndicator).divLine.Visible = (bool)e.NewValue;
                    (indicator as TechnicalIndicators.SegmentIndicator).autoModifyingContent = false;
                    (indicator as TechnicalIndicators.SegmentIndicator).divLine.Title.Text = lhjoe.olsmo(51957);
                }
            }
            // After the splitters change, the internal chart's active view is set back to ViewXY
            // before the update block ends.
            chart.GetInternalChart().ActiveView = ActiveView.ViewXY;
            chart.EndUpdate();
        }
        private static void ShowLatestValueLabelsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            // Every entry in volumeGridLines is enabled or disabled with the same new value. An
            // empty collection leaves the chart unchanged, apart from the begin/end update pair.
            chart.BeginUpdate();
            foreach (var item in chart.volumeGridLines)
            {
                item.SetEnabled((bool)e.NewValue);
            }
            chart.EndUpdate();
        }
        private static void ShowErrorMessagesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            // The stored annotation text is re-shown through ShowLicenseError only if it is not
            // blank. Toggling this property therefore re-displays a message already held in
            // infoAnnotation and never builds a new one.
            if (chart.infoAnnotation.Text != "")
            {
                chart.ShowLicenseError(chart.infoAnnotation.Text);
            }
        }
        private static void AxisOnRightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            chart.LightningChart1.BeginUpdate();

            // With the axis on the right, the main Y axis title is aligned left and its units
            // right. The data cursor's value annotation is anchored at x 0.0 with a +10 offset.
            // The left layout mirrors all three: title right, units left, anchor 1.0 with a -10
            // offset.
            if ((bool)e.NewValue)
            {
                chart.LightningChart1.ViewXY.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.RightThenLeft;
                chart.yAxisMain.Title.HorizontalAlign = YAxisTitleAlignmentHorizontal.Left;
                chart.yAxisMain.Units.HorizontalAlign = YAxisTitleAlignmentHorizontal.Right;

                chart.dataCursor.valueAnn.Anchor.SetValues(0.0, 0.5);
                chart.dataCursor.valueAnn.LocationRelativeOffset.SetValues(10, 0);
            }
            else
            {
                chart.LightningChart1.ViewXY.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.AllLeft;
                chart.yAxisMain.Title.HorizontalAlign = YAxisTitleAlignmentHorizontal.Right;
                chart.yAxisMain.Units.HorizontalAlign = YAxisTitleAlignmentHorizontal.Left;

                chart.dataCursor.valueAnn.Anchor.SetValues(1.0, 0.5);
                chart.dataCursor.valueAnn.LocationRelativeOffset.SetValues(-10, 0);
            }

            // Segment indicators re-run UpdateAxesInfo after the axis sides change, so their own axes
            // follow the new placement.
            foreach (var indicator in chart.Indicators)
            {
                if (indicator is TechnicalIndicators.SegmentIndicator)
                {
                    (indicator as TechnicalIndicators.SegmentIndicator).UpdateAxesInfo();
                }
            }
            // The whole relayout sits in one update block of LightningChart1, so only one redraw happens.
            chart.LightningChart1.EndUpdate();
        }
        private static void ZoomPanLeftButtonPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            // The new value is unboxed straight to UserInteractiveDeviceButtonAction and given to
            // the primary (left) button of ViewXY1, with no mapping step in between.
            chart.ViewXY1.ZoomPanOptions.DevicePrimaryButtonAction = (UserInteractiveDeviceButtonAction)e.NewValue;
        }
        private static void ZoomPanRightButtonPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            // Same as the left-button handler, but for the secondary (right) button.
            chart.ViewXY1.ZoomPanOptions.DeviceSecondaryButtonAction = (UserInteractiveDeviceButtonAction)e.NewValue;
        }
        private static void ZoomingEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;

            // The new value changes only the wheel mode: false gives WheelZooming.Both and true
            // gives Horizontal. In both branches a mouse button is set to Zoom only if its
            // configured ZoomPan action is Zoom. Otherwise the button action is left as it was.
            if ((bool)e.NewValue == false)
            {
                chart.ViewXY1.ZoomPanOptions.WheelZooming = WheelZooming.Both;
                if (chart.ZoomPanLeftButtonAction == ZoomPanMouseButtonAction.Zoom) 
                    chart.ViewXY1.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.Zoom;
                if (chart.ZoomPanRightButtonAction == ZoomPanMouseButtonAction.Zoom) 
                    chart.ViewXY1.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.Zoom;
            }
            else
            {
                chart.ViewXY1.ZoomPanOptions.WheelZooming = WheelZooming.Horizontal;
                if (chart.ZoomPanLeftButtonAction == ZoomPanMouseButtonAction.Zoom) 
                    chart.ViewXY1.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.Zoom;
                if (chart.ZoomPanRightButtonAction == ZoomPanMouseButtonAction.Zoom) 
                    chart.ViewXY1.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.Zoom;
            }
        }         
        private static void ZoomToFitVerticalPaddingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            // The new padding value is not read here. The handler only re-runs ZoomToFit so the
            // view is refit after the change.
            chart.ZoomToFit();
        }
        private static void SymbolPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            // Only the guard runs. The new symbol stays on the property with no further action in
            // this handler.
            if (chart.LightningChart1 == null) return;
        }
        private static void DataProviderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            // The provider is also written to the static Definitions.dataProvider, so it is shared by all
            // instances. AlphaVantage and TwelveData each pass a setting to LicenseCheck; other providers
            // do not.
            chart.SetProvider((DataProvider)e.NewValue, null);
            // Definitions.dataProvider is set after SetProvider has run on this instance. The
            // license check for the two listed providers runs last.
            Definitions.dataProvider = (DataProvider)e.NewValue;
            if ((DataProvider)e.NewValue == DataProvider.AlphaVantage)
                chart.LicenseCheck(lhjoe.olsmo(51980));
            else if ((DataProvider)e.NewValue == DataProvider.TwelveData)
                chart.LicenseCheck(lhjoe.olsmo(51971));
        }
        private static void DataRequestTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            // Writing to the static Definitions.dataRequestType changes the request type for every
            // chart, not just this one. Nothing is written if LightningChart1 is still null.
            Definitions.dataRequestType = (DataRequestType)e.NewValue;
        }
        private static void AggregationModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            // Only the guard runs. The new aggregation mode is stored on the property without any
            // action here.
            if (chart.LightningChart1 == null) return;
        }
        private static void PriceChartTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            // The chart type change is passed in full to ChangeChartTypeInternal. No update block
            // is opened here.
            chart.ChangeChartTypeInternal((PriceChartType)e.NewValue);
        }
        private static void PriceAxisTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            // The axis type is forwarded the same way, to ChangeAxisTypeInternal.
            chart.ChangeAxisTypeInternal((AxisType)e.NewValue);
        }
        private static void LogarithmicBasePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;

            // A base of 1 or less is replaced by 1.1. Setting the property from inside its own
            // handler fires this handler again with 1.1, which passes the check. For example,
            // setting 0.5 ends with both the property and yAxisMain.LogBase at 1.1.
            if ((double)e.NewValue <= 1)
            {
                chart.LogarithmicBase = 1.1;
            }
            // LogBase is read back from the property rather than from e.NewValue, so it picks up
            // the 1.1 replacement when that occurred.
            chart.yAxisMain.LogBase = chart.LogarithmicBase;
        }
        private static void LatestCloseLabelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            chart.BeginUpdate();
            // The value label type of gridLines is reconfigured inside one update block.
            chart.gridLines.ConfigValueLabelType((ValueLabelType)e.NewValue);
            chart.EndUpdate();
        }
        private static void AutoClearDrawingToolsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            // Only the guard runs. The setting stays on the property and nothing is cleared here.
            if (chart.LightningChart1 == null) return;
        }
        private static void DataPackingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            if ((bool)e.NewValue)
            {
                // True turns packing on, as the chart's initialization does.
                chart.stockSeries.Packing = StockSeriesPacking.Enabled;
            }
            else
            {
                // False disables packing on stockSeries, so every OHLC value is drawn even when
                // values overlap.
                chart.stockSeries.Packing = StockSeriesPacking.Disabled;
            }
        }
        private static void LimitOhlcDataToStackSegmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            chart.BeginUpdate();
            // The chained assignment gives HighLow, pointLineSeriesNoExchangeData and stockSeries
            // the same LimitYToStackSegment value. The gridLines hidden state follows that value
            // too: it is hidden when limiting is on and shown when it is off.
            chart.HighLow.LimitYToStackSegment = chart.pointLineSeriesNoExchangeData.LimitYToStackSegment = chart.stockSeries.LimitYToStackSegment = (bool)e.NewValue;
            chart.gridLines.SetHidden((bool)e.NewValue);
            chart.EndUpdate();
        }
        private static void TrackOhlcDataPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;
            chart.BeginUpdate();
            // Cursor tracking of the OHLC series and the data cursor's own flag are set together,
            // and updateCursor is then called with the new setting.
            chart.pointLineSeriesNoExchangeData.CursorTrackEnabled = (bool)e.NewValue;
            chart.DataCursor.SecondaryDataCursorVisible = (bool)e.NewValue;
            chart.DataCursor.updateCursor();
            chart.EndUpdate();
        }
        private static void TradingDataPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TradingChart chart = (TradingChart)d;
            if (chart.LightningChart1 == null) return;

            // Incoming data is loaded only while isUpdating is false. When it is true the new array is
            // stored on the property but not drawn.
            if (chart.isUpdating == false)
            {
                chart.BeginUpdate();
                // SetData receives the bound array as is, so a null array is handed to SetData
                // too. The begin/end pair around it makes the load a single update.
                chart.SetData((OhlcData[])e.NewValue, true, true);
                chart.EndUpdate();
            }
        }
        #endregion

        /// <summary>
        /// Static, so one key is shared by every TradingChart instance. The only write in this code
        /// is in SetDeploymentKey.
        /// </summary>
        private static string strDeploymentKey = String.Empty;

        public static void SetDeploymentKey(string deploymentKey)
        {
            // A null or empty key skips the LicenseChecker call and is stored as it is.
            if (!string.IsNullOrEmpty(deploymentKey))
            {
                var check = LicenseChecker.IsDeployable(deploymentKey);
                // When IsDeployable rejects the key, an ArgumentException is thrown before the
                // assignment. The previously stored key then stays in place.
                if (!check)
                {
                    throw new ArgumentException(lhjoe.olsmo(51991));
                }
            }
            strDeploymentKey = deploymentKey;
        }
    }
}
