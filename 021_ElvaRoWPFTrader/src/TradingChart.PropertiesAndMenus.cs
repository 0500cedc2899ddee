using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Trader.DrawingTools;
using ElvaRo.WPF.Trader.TechnicalIndicators;
using ElvaRo.WPF.Trader.TradingDataCursors;

namespace ElvaRo.WPF.Trader
{
    public sealed partial class TradingChart : DataAwareControl
    {
        #region Event Handlers

        private void miAddDrawingTool(object sender, RoutedEventArgs e)
        {
            // Under the basic license the menu item's Name, not its Header, is checked against
            // instrumentSymbols. Items not in that list do nothing. The sender must be a
            // MenuItem here and in every branch below.
            if (licenseLevel == LicenseLevel.basic && !instrumentSymbols.Contains((sender as MenuItem).Name))return;
            // The tool is chosen by comparing the item's Header text with the Strings menu texts.
            // A header that matches none of them adds nothing.
            if ((sender as MenuItem).Header.ToString() == Strings.menuitem_Arrow)
            {
                var t = new Arrow();
                // The tool goes into DrawingTools before StartDrawing runs, so drawing begins on a
                // tool the chart already holds. The same order is kept in every branch below.
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_CrossLine)
            {
                var t = new CrossLine();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_CycleLines)
            {
                var t = new CycleLines();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_DateRange)
            {
                var t = new DateRange();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_ElliotWave)
            {
                var t = new ElliotWave();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_Ellipse)
            {
                var t = new Ellipse();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_FibonacciArc)
            {
                var t = new FibonacciArc();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_FibonacciExtension)
            {
                var t = new FibonacciExtension();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_FibonacciFan)
            {
                var t = new FibonacciFan();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_FibonacciRetracement)
            {
                var t = new FibonacciRetracement();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_FibonacciTimeZones)
            {
                var t = new FibonacciTimeZones();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_FlatTopBottom)
            {
                var t = new FlatTopBottom();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_FreehandAnnotation)
            {
                var t = new FreehandAnnotation();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_HeadAndShoulders)
            {
                var t = new HeadAndShoulders();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_HorizontalLine)
            {
                var t = new HorizontalLine();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_HorizontalRay)
            {
                var t = new HorizontalRay();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_LinearRegressionChannel)
            {
                var t = new LinearRegressionChannel();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_ParallelChannel)
            {
                var t = new ParallelChannel();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_Pitchfork)
            {
                var t = new Pitchfork();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_PlainText)
            {
                var t = new PlainText();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_PriceRange)
            {
                var t = new PriceRange();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_Rectangle)
            {
                var t = new Rectangle();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_SineWave)
            {
                var t = new SineWave();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_TextBox)
            {
                // The name is qualified so this is the drawing tool, not the WPF TextBox from
                // System.Windows.Controls.
                var t = new Trader.DrawingTools.TextBox();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_TrendLine)
            {
                var t = new TrendLine();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_Triangle)
            {
                var t = new Triangle();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_VerticalLine)
            {
                var t = new VerticalLine();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
            else if ((sender as MenuItem).Header.ToString() == Strings.menuitem_XABCDPattern)
            {
                var t = new XABCDPattern();
                DrawingTools.Add(t);
                t.StartDrawing();
            }
        }

        private void OnChartTypeSelect(object sender, RoutedEventArgs e)
        {
            // The Header text must equal one of the Strings chart type texts. A switch on strings
            // needs those Strings members to be constants.
            string selectedChart = (sender as MenuItem).Header.ToString();
            // A header that matches no case leaves PriceChartType unchanged. The check marks below
            // are still updated.
            switch (selectedChart)
            {
                case Strings.chartType_CandleSticks:
                    this.PriceChartType = PriceChartType.CandleSticks;
                    break;
                case Strings.chartType_Bars:
                    this.PriceChartType = PriceChartType.Bars;
                    break;
                case Strings.chartType_Line:
                    this.PriceChartType = PriceChartType.Line;
                    break;
                case Strings.chartType_Mountain:
                    this.PriceChartType = PriceChartType.Mountain;
                    break;
            }

            // This works like a radio group: every MenuItem under ChartTypeItem is unchecked and
            // only the one whose Header matches the selection is checked. Children that are not
            // MenuItems are skipped by OfType.
            foreach (MenuItem userControl in ChartTypeItem.Items.OfType<MenuItem>())
            {
                userControl.IsChecked = false;
                if (userControl.Header.ToString() == selectedChart)
                    userControl.IsChecked = true;
            }
        }
        private void OnSelectAppearance(object sender, RoutedEventArgs e)
        {
            string selected = (sender as MenuItem).Header.ToString();
            // The check marks are refreshed before the early return below, so picking the current
            // appearance again still leaves exactly one item checked.
            foreach (MenuItem userControl in settingsItem.Items.OfType<MenuItem>())
            {
                userControl.IsChecked = false;
                if (userControl.Header.ToString() == selected)
                    userControl.IsChecked = true;
            }

            // activeSeriesType holds the Header of the last applied appearance. Choosing it
            // again returns here, so the theme is not applied a second time.
            if (selected == activeSeriesType) return;
            activeSeriesType = selected;

            // There are two kinds of entries. The first group sets LightningChart1.ColorTheme directly from
            // an integer. The second group goes through SetAppearance with a named Appearance
            // value.
            switch (selected)
            {
                case Strings.appearance_Light:
                    // The integer is cast straight to ColorTheme. Each number used here must be a
                    // value ColorTheme defines.
                    LightningChart1.ColorTheme = (ColorTheme)3;
                    break;
                case Strings.appearance_Grey:
                    LightningChart1.ColorTheme = (ColorTheme)4;
                    break;
                case Strings.appearance_Dark:
                    LightningChart1.ColorTheme = (ColorTheme)5;
                    break;
                case Strings.appearance_Theme6:
                    LightningChart1.ColorTheme = (ColorTheme)6;
                    break;
                case Strings.appearance_Theme7:
                    LightningChart1.ColorTheme = (ColorTheme)7;
                    break;
                case Strings.appearance_Theme8:
                    LightningChart1.ColorTheme = (ColorTheme)8;
                    break;
                case Strings.appearance_Theme9:
                    LightningChart1.ColorTheme = (ColorTheme)9;
                    break;
                case Strings.appearance_Theme10:
                    LightningChart1.ColorTheme = (ColorTheme)10;
                    break;
                case Strings.appearance_White:
                    SetAppearance(Appearance.White);
                    break;
                case Strings.appearance_Black:
                    // The Black menu text maps to Appearance.Dark, not to an Appearance member
                    // named after the text.
                    SetAppearance(Appearance.Dark);
                    break;
                case Strings.appearance_Turquoise:
                    SetAppearance(Appearance.Turquoise);
                    break;
                case Strings.appearance_AcidGreen:
                    SetAppearance(Appearance.AcidGreen);
                    break;
                case Strings.appearance_Red:
                    SetAppearance(Appearance.Red);
                    break;
                case Strings.appearance_DeepYellow:
                    SetAppearance(Appearance.DeepYellow);
                    break;
                case Strings.appearance_Silver:
                    SetAppearance(Appearance.Silver);
                    break;
                case Strings.appearance_Emerald:
                    SetAppearance(Appearance.Emerald);
                    break;
                case Strings.appearance_Purple:
                    SetAppearance(Appearance.Purple);
                    break;
                case Strings.appearance_Blue:
                    SetAppearance(Appearance.Blue);
                    break;
            }
        }
        private void OnEnableSymbolSearch(object sender, RoutedEventArgs e)
        {
            // This toggles stopAutoScroll and the symbolSearch visibility together. When turned
            // off, Hidden keeps the search box's layout space, where Collapsed would free it.
            if (!stopAutoScroll) 
            {
                stopAutoScroll = true;
                symbolSearch.Visibility = Visibility.Visible;
            }
            else
            {
                stopAutoScroll = false;
                symbolSearch.Visibility = Visibility.Hidden;
            }
        }
        private void OnEnableTimeBar(object sender, RoutedEventArgs e)
        {
            // yAxisAutoFitBackgroundUpdate records whether the time range bar is shown and is flipped together with
            // its visibility. Hidden keeps the bar's layout space.
            if (!yAxisAutoFitBackgroundUpdate)
            {
                yAxisAutoFitBackgroundUpdate = true;
                TimeRangeBar.Visibility = Visibility.Visible;
            }
            else
            {
                yAxisAutoFitBackgroundUpdate = false;
                TimeRangeBar.Visibility = Visibility.Hidden;
            }
        }
        private void OnToolbarToggle(object sender, RoutedEventArgs e)
        {
            // The new ShowToolbar value is the inverse of autoScroll, not of ShowToolbar's current
            // value. The two must agree for the toggle to flip the toolbar.
            ShowToolbar = !autoScroll;
        }

        #endregion

        #region Events

        /// <summary>
        /// This event fires after the trading data modification is made.
        /// </summary>
        public event OhlcDataModifiedEventHandler OhlcDataModified;

        #endregion

        #region Chart Content

        /// <summary>
        /// This is read-only. It returns the cursor held in dataCursor.
        /// </summary>
        public DataCursor DataCursor
        {
            get { return dataCursor; }
        }

        public ObservableCollection<Indicator> Indicators
        {
            get { return indicatorCollection; }
            // Assigning a new collection refreshes all indicators with both the Appearance and
            // Data flags. A null value fails at ToList. Items added to or removed from the
            // collection afterwards do not pass through this setter.
            set
            {
                indicatorCollection = value;
                AddIndicatorsAndCommitChanges(indicatorCollection.ToList(), IndicatorUpdateFlags.Appearance | IndicatorUpdateFlags.Data);
            }
        }

        public ObservableCollection<DrawingTool> DrawingTools
        {
            get
            {
                return drawingToolCollection;

            }
            // The field is replaced before the license check. When the check returns early, the
            // new collection is kept, but UpdateDrawingTools is not called.
            set
            {
                drawingToolCollection = value;
                if (licenseLevel == LicenseLevel.basic)
                {
                    // Under the basic license, the last dot-separated part of the collection's
                    // ToString() text is looked up in instrumentExchanges.
                    string[] arr = drawingToolCollection.ToString().Split('.');
                    if (!instrumentExchanges.Contains(arr[arr.Length - 1])) return;
                }
                // Only the Calculations flag is passed when drawing tools change, unlike
                // Indicators, which passes Appearance and Data. The tools are copied with ToList,
                // so the handler gets a snapshot.
                UpdateDrawingTools(drawingToolCollection.ToList(), DrawingToolsUpdateFlags.Calculations);
            }
        }

        public ObservableCollection<SpecialCharts.Heatmap> Heatmaps
        {
            get { return heatmapCollection; }
            // This setter only stores the collection. It sends no change notification and triggers
            // no redraw.
            set { heatmapCollection = value; }
        }

        #endregion

        /// <summary>
        /// The name of the chart
        /// </summary>
        [Description("The name of the chart")]
        [DefaultValue("TradingChart")]
        public string ChartName
        {
            // This and the following properties wrap dependency properties. The DefaultValue
            // attributes describe the intended defaults for designers. The actual defaults come
            // from the registered property metadata.
            get { return (string)GetValue(ChartNameProperty); }
            set { SetValue(ChartNameProperty, value); }
        }

        /// <summary>
        /// Show the the toolbar on the left side of the chart.
        /// </summary>
        [Description("Show the the toolbar on the left side of the chart.")]
        [DefaultValue(true)]
        public bool ShowToolbar
        {
            get { return (bool)GetValue(ShowToolbarProperty); }
            set { SetValue(ShowToolbarProperty, value); }
        }

        /// <summary>
        /// Show / hide search bar button.
        /// </summary>
        [Description("Show the button for search bar. Search works only if proper API key has been provided.")]
        [DefaultValue(false)]
        public bool ShowSearchButton
        {
            get { return (bool)GetValue(ShowSearchButtonProperty); }
            set { SetValue(ShowSearchButtonProperty, value); }
        }

        /// <summary>
        /// Show the week numbers above the chart.
        /// </summary>
        [Description("Show the week numbers above the chart.")]
        [DefaultValue(true)]
        public bool ShowWeekNumbers
        {
            get { return (bool)GetValue(ShowWeekNumbersProperty); }
            set { SetValue(ShowWeekNumbersProperty, value); }
        }

        /// <summary>
        /// Show the time labels below the chart.
        /// </summary>
        [Description("Show the time labels below the chart.")]
        [DefaultValue(true)]
        public bool ShowTimeLabels
        {
            get { return (bool)GetValue(ShowTimeLabelsProperty); }
            set { SetValue(ShowTimeLabelsProperty, value); }
        }

        /// <summary>
        /// Show or hide the splitter ConstantLines separating the segments.
        /// </summary>
        [Description("Show or hide the splitter ConstantLines separating the segments.")]
        [DefaultValue(true)]
        public bool ShowSegmentSplitters
        {
            get { return (bool)GetValue(ShowSegmentSplittersProperty); }
            set { SetValue(ShowSegmentSplittersProperty, value); }
        }

        /// <summary>
        /// Shows or hides latest value labels.
        /// When disabled, hides all labels ignoring indicator and drawing tool specific label settings.
        /// When enabled, indicators' and drawing tools' settings are obeyed.
        /// </summary>
        [Description("Shows or hides latest value labels. When disabled, hides all labels ignoring indicator and drawing tool specific label settings. When enabled, indicators' and drawing tools' settings are obeyed.")]
        [DefaultValue(true)]
        public bool ShowLatestValueLabels
        {
            // When this is false, all latest value labels are hidden, whatever the indicator or
            // drawing tool settings say.
            get { return (bool)GetValue(ShowLatestValueLabelsProperty); }
            set { SetValue(ShowLatestValueLabelsProperty, value); }
        }

        /// <summary>
        /// Show or hide error messages above the chart.
        /// </summary>
        [Description("When enabled, shows error messages above the chart.")]
        [DefaultValue(true)]
        public bool ShowErrorMessages
        {
            get { return (bool)GetValue(ShowErrorMessagesProperty); }
            set { SetValue(ShowErrorMessagesProperty, value); }
        }

        /// <summary>
        /// Determines whether the price axis is shown on the right (true) or on the left (false) side of the chart.
        /// </summary>
        [Description("Determines whether the price axis is shown on the right (true) or on the left (false) side of the chart.")]
        [DefaultValue(true)]
        public bool AxisOnRight
        {
            get { return (bool)GetValue(AxisOnRightProperty); }
            set { SetValue(AxisOnRightProperty, value); }
        }


        // -----------
        // Interaction
        // -----------
        /// <summary>
        /// Left mouse button action.
        /// </summary>
        [Description("Left mouse button action")]
        [DefaultValue(ZoomPanMouseButtonAction.Zoom)]
        public ZoomPanMouseButtonAction ZoomPanLeftButtonAction
        {
            get { return (ZoomPanMouseButtonAction)GetValue(ZoomPanLeftButtonActionProperty); }
            set { SetValue(ZoomPanLeftButtonActionProperty, value); }
        }
        /// <summary>
        /// Right mouse button action.
        /// </summary>
        [Description("Right mouse button action")]
        [DefaultValue(ZoomPanMouseButtonAction.Pan)]
        public ZoomPanMouseButtonAction ZoomPanRightButtonAction
        {
            get { return (ZoomPanMouseButtonAction)GetValue(ZoomPanRightButtonActionProperty); }
            set { SetValue(ZoomPanRightButtonActionProperty, value); }
        }
        /// <summary>
        /// Allows zooming the chart. Applies to left / right mouse button zoom, and mouse wheel.
        /// </summary>
        [Description("Allows zooming the chart. Applies to left / right mouse button zoom, and mouse wheel.")]
        [DefaultValue(true)]
        public bool ZoomingEnabled
        {
            get { return (bool)GetValue(ZoomingEnabledProperty); }
            set { SetValue(ZoomingEnabledProperty, value); }
        }

        /// <summary>
        /// Empty space to leave above and below the trading data in pixel when calling ZoomToFit() -method. Does not apply to mouse zooming.
        /// </summary>
        [Description("Empty space in pixels left above and below the trading data when calling ZoomToFit() -method. Does not apply to mouse zooming.")]
        [DefaultValue(typeof(int), "0")]
        public int ZoomToFitVerticalPadding
        {
            // This is a pixel count used only by ZoomToFit(). Mouse zooming ignores it.
            get { return (int)GetValue(ZoomToFitVerticalPaddingProperty); }
            set { SetValue(ZoomToFitVerticalPaddingProperty, value); }
        }



        /// <summary>
        /// Ticker of Stocks, e.g. "AAPL"
        /// </summary>
        [Description("Symbol of Security, e.g. \"AAPL\"")]
        [DefaultValue("AAPL")]
        public string Symbol
        {
            // The symbol is passed as text to the selected DataProvider. The search button only
            // works when that provider accepts the API key it was given.
            get { return (string)GetValue(SymbolProperty); }
            set { SetValue(SymbolProperty, value); }
        }

        /// <summary>
        /// Controls which trading data provider should be used.
        /// </summary>
        [Description("Controls which trading data provider should be used.")]
        [DefaultValue(DataProvider.AlphaVantage)]
        public DataProvider DataProvider
        {
            get { return (DataProvider)GetValue(DataProviderProperty); }
            set { SetValue(DataProviderProperty, value); }
        }

        /// <summary>
        /// Set in which data string format (json, csv) the pre-defined provider returns data.
        /// </summary>
        [Description("Set in which data string format (json, csv) the pre-defined provider returns data.")]
        [DefaultValue(DataRequestType.Json)]
        public DataRequestType DataRequestType
        {
            // This chooses whether the built-in provider's response is read as json or csv. It
            // must match the format the provider actually returns.
            get { return (DataRequestType)GetValue(DataRequestTypeProperty); }
            set { SetValue(DataRequestTypeProperty, value); }
        }

        /// <summary>
        /// Aggreation mode (Grouping mode)
        /// </summary>
        [Description("Aggreation mode (data grouping mode)")]
        [DefaultValue(DataAggregationMode.None)]
        public DataAggregationMode AggregationMode
        {
            get { return (DataAggregationMode)GetValue(AggregationModeProperty); }
            set { SetValue(AggregationModeProperty, value); }
        }

        /// <summary>
        /// Price chart type
        /// </summary>
        [Description("Price chart type")]
        [DefaultValue(PriceChartType.CandleSticks)]
        public PriceChartType PriceChartType
        {
            get { return (PriceChartType)GetValue(PriceChartTypeProperty); }
            set { SetValue(PriceChartTypeProperty, value); }
        }

        /// <summary>
        /// Price axis type.
        /// </summary>
        [Description("Gets or sets the price axis type. Affects only the main price axis. Indicators are unaffected.")]
        [DefaultValue(AxisType.Price)]
        public AxisType PriceAxisType
        {
            // Only the main price axis follows this setting. Indicator axes keep their own type.
            get { return (AxisType)GetValue(PriceAxisTypeProperty); }
            set { SetValue(PriceAxisTypeProperty, value); }
        }

        /// <summary>
        /// Logarithmic base.
        /// </summary>
        [Description("Logarithmic base used when price axis type is set to logarithmic.")]
        [DefaultValue(typeof(double), "10")]
        public double LogarithmicBase
        {
            // This is used only when PriceAxisType is logarithmic. With the base of 10, a price of
            // 1000 sits 3 units up the axis and a price of 100 sits 2 units up.
            get { return (double)GetValue(LogarithmicBaseProperty); }
            set { SetValue(LogarithmicBaseProperty, value); }
        }

        /// <summary>
        /// Value label style showing the latest Close -price value.
        /// </summary>
        [Description("Configures the label marking the latest Close-value.")]
        [DefaultValue(ValueLabelType.LabelAndLine)]
        public ValueLabelType LatestCloseLabel
        {
            // This sets how the latest Close value is marked. With LabelAndLine, the value gets
            // both a label and a line.
            get { return (ValueLabelType)GetValue(LatestCloseLabelProperty); }
            set { SetValue(LatestCloseLabelProperty, value); }
        }

        /// <summary>
        /// Gets or sets if all Drawing Tools should be automatically cleared and disposed when new trading data is loaded to the chart.
        /// </summary>
        [Description("Gets or sets if all Drawing Tools should be automatically cleared and disposed when new trading data is loaded to the chart.")]
        [DefaultValue(ClearDrawingTools.NewDataAndTimeRange)]
        public ClearDrawingTools AutoClearDrawingTools
        {
            // This decides when the drawing tools are cleared and disposed. With
            // NewDataAndTimeRange, they are cleared both when new data loads and when the time
            // range changes.
            get { return (ClearDrawingTools)GetValue(AutoClearDrawingToolsProperty); }
            set { SetValue(AutoClearDrawingToolsProperty, value); }
        }

    }

}
