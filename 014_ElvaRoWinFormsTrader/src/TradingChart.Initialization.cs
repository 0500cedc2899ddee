/*
 * Builds a trading chart control and, depending on the license, either fully wires it or leaves it
 * mostly unconfigured. The constructor sets property defaults, lists which indicator and
 * drawing-tool names restricted licenses may use, creates a default security, and runs the license
 * check before any chart wiring. Unless the resulting level is RevokeFreeze, it configures a
 * segmented price axis with a hidden companion Y axis, a date-time X axis plus a label-less
 * time-scale X axis, three price series, two annotations, a custom data cursor and event handlers,
 * all inside one BeginUpdate/EndUpdate batch. CheckLimitations derives the restriction level,
 * through GetLicenseLevel when validation tags are used, and passes it to DemoMenues, which
 * disables menu items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using ElvaRo.Licensing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Trader.Routines;
using EventHandler = System.EventHandler;

namespace ElvaRo.WinForms.Trader
{
    public partial class TradingChart : DataAwareControl
    {
        #region Initializations
        #region Initialization

        /// <summary>
        /// Order matters here: the designer controls from InitializeComponent must exist before the
        /// license check reads the menus, and the license check must run before the chart setup so
        /// that RevokeFreeze can skip it.
        /// </summary>
        public TradingChart()
        {
            #region property defaults

            _firstVisibleIndex = 1;
            _lastVisibleIndex = 1;
            _startTime = new DateTime(1970, 1, 1);
            _appearance = Appearance.Dark;
            // Zero ticks, the same value as DateTime.MinValue, unlike the start time above.
            _endTime = new DateTime(0);
            _rangeStart = new DateTime(1970, 1, 1);
            // The default range spans exactly one day.
            _rangeEnd = new DateTime(1970, 1, 2);
            _penColor = Color.Gray;
            _symbolSearch = new SymbolSearch();

            _initialized = true;
            // The license handler must exist before CheckLimitations runs, because that method
            // calls GetLicenseInfo on it.
            lh = new LicenseHandler();
            _Limiter = 4;


            #region available tool list
            // Names of indicators left enabled under the Restrict level. DemoMenues compares them
            // with the Text of the second-level IndicatorMenu items using string[].Contains, which
            // is an exact, case-sensitive match, so every entry must equal the menu text character
            // for character.
            BasicIndicator = new string[] {
                "Accumulative Swing Index (ASI)",
                "Accumulation/Distribution Line (ADL)",
                "AccDist Oscillator",
                "Alpha Trend",
                "Average True Range (ATR)",
                "Awesome Oscillator",

                "Bollinger Bands",
                "Chande Momentum Oscillator (CMO)",
                "Chande Price Band",
                "Chande Recency Volatility (CRV)",
                "Central Moving Average",
                "Central Moving Average Band",

                "Detrended Price Oscillator (DPO)",
                "Directional Movement Index (DMX)",
                "Envelope (ENV)",
                "Fisher's Inverse Transform (FIT)",
                "Historic Volatility (HVT)",
                "High Low Differential",

                "Kase Stop (KST)",
                "Keltner Channels (KLT)",
                "Moving Average Band",
                "Money Flow Index (MFI)"
            };



            // Names of drawing tools left enabled under Restrict, matched exactly against the Text
            // of the direct children of ToolMenu.
            BasicDrawingTools = new string[] {
                "Arrow",
                "Arrow Line",
                "Arrow Mark",
                "Cross",
                "Elliott Wave - Five Waves Down (OPTION)",
                "Elliott Wave - Five Waves Up (OPTION)",
                "Elliott Wave - Three Waves Down (OPTION)",
                "Elliott Wave - Three Waves Up (OPTION)",
                "Fibo Fan Up (OPTION)",
                "Fibo Fan Down (OPTION)",
                "Horizontal Line",
                "Text",
                "Vertical Line"
            };


            // Combined list of indicator and drawing-tool names; DemoMenues does not consult it,
            // and some names occur more than once.
            BasicBoth = new string[] {
                "Accumulative Swing Index (ASI)",
                "Accumulation/Distribution Line (ADL)",
                "Arrow Line",
                "Arrow Mark",
                "Accumulation/Distribution Line (ADL)",
                "Band",
                "AccDist Oscillator",
                "Alpha Trend",
                "Average True Range (ATR)",
                "Chande Recency Volatility (CRV)",
                "Bollinger Bands",
                "Chande Momentum Oscillator (CMO)",
                "Chande Price Band",
                "Chande Recency Volatility (CRV)",
                "Central Moving Average",
                "Central Moving Average Band",
                "Continous Contract",
                "Cross",
                "Detrended Price Oscillator (DPO)",
                "Keltner Channels (KLT)",
                "Elliott Wave - Five Waves Down (OPTION)",
                "Elliott Wave - Five Waves Up (OPTION)",
                "Elliott Wave - Three Waves Down (OPTION)",
                "Arrow Line",
                "Fibo Fan Up (OPTION)",
                "Cross",
                "Envelope (ENV)",
                "Fisher's Inverse Transform (FIT)",
                "Horizontal Line",
                "Historic Volatility (HVT)",
                "High Low Differential",
                "Kase Stop (KST)",
                "Keltner Channels (KLT)",
                "Moving Average Band",
                "Vertical Line"
            };
            #endregion available tool list

            // The extremes start inverted, with MaxValue as the minimum and MinValue as the
            // maximum, which is the usual starting point for a running min/max search.
            currentMin = double.MaxValue;
            currentMax = double.MinValue;


            _chartName = "TRADING CHART";
            _showToolbar = true;
            _showWeekNumbers = true;
            _showTimeLabels = true;
            _showSegmentSplitters = true;
            _showLatestValueLabels = true;
            _showErrorMessages = true;
            _axisOnright = true;

            // These defaults are cast to the chart's device button actions further down, so the
            // left button zooms and the right button pans.
            _zoomPanLeftButtonAction = ZoomPanMouseButtonAction.Zoom;
            _zoomPanRightButtonAction = ZoomPanMouseButtonAction.Pan;
            _zoomingEnabled = true;

            _symbol = "MSFT";
            _dataProvider = DataProvider.AlphaVantage;
            _logarithmicBase = 10.0;
            _limitOhlcDataToStackSegment = true;
            _trackOhlcData = true;

            // Creates the designer controls, including mainPanel and the menu strips that the code
            // below and DemoMenues use.
            InitializeComponent();
            // The default security describes the same symbol as the _symbol default above.
            _securityInfo = new SecurityInfo
            {
                Symbol = "MSFT",
                Name = "MICROSOFT CORP",
                ExchangeShort = "MSFT",
                ExchangeLong = "NASDAQ Stock Exchange",
                Currency = "USD",
                Price = 0.0,
                Region = "MICROSOFT CORP",
                TimeZone = "",
                Type = ""
            };
            // The time-range buttons are created before the license branch, so they exist at every
            // restriction level.
            CreateTimeRangeButtons();

            // These lists are created before the license check, so they are non-null even when the
            // chart setup below is skipped.
            _indicatorPanes = new List<ValueLabel>();
            _indicatorList = new List<ElvaRo.WinForms.Trader.TechnicalIndicators.Indicator>();
            _indicatorVisibility = new List<bool>();

            // The chart lives inside mainPanel and fills it.
            _chart = new ElvaRo.WinForms.Charting.LightningChart();
            _chart.Parent = mainPanel;
            _chart.Dock = DockStyle.Fill;
            // Sets rlevel and disables menu items; it needs the menus created by
            // InitializeComponent.
            CheckLimitations();
            // Under RevokeFreeze this constructor skips everything that follows: no axes, series,
            // annotations or event handlers are set up, and _viewXY is not assigned here.
            if (rlevel == RestrictionLevel.RevokeFreeze)
            {

            }
            else
            {
                #region Disable
                // The symbol search box is parented to the main panel at a fixed offset and starts
                // hidden.
                _symbolSearch.Parent = mainPanel;
                _symbolSearch.Location = new Point(40, 2);
                _symbolSearch.Visible = false;
                #endregion
                #region Contextmenus
                // Keeps the indicator dropdown at its current width but no taller than 300 pixels,
                // so a long indicator list does not run off the screen.
                IndicatorMenu.DropDown.MaximumSize = new Size(IndicatorMenu.DropDown.Width, 300);


                // All four menu strips get a renderer with identical arguments, so they look the
                // same.
                IndicatorMenuStrip.Renderer = new AtomToolstripRenderer(0, Color.Black, Color.Black, Color.White, Color.White, Color.Black, Color.Black);
                ToolMenuStrip.Renderer = new AtomToolstripRenderer(0, Color.Black, Color.Black, Color.White, Color.White, Color.Black, Color.Black);
                ChartTypeMenuStrip.Renderer = new AtomToolstripRenderer(0, Color.Black, Color.Black, Color.White, Color.White, Color.Black, Color.Black);
                ColorMenuStrip.Renderer = new AtomToolstripRenderer(0, Color.Black, Color.Black, Color.White, Color.White, Color.Black, Color.Black);
                InitDefaultAppearanceSettings();


                #endregion
                // From here to EndUpdate all chart changes are batched, so nothing in between may
                // return early or EndUpdate is never reached.
                _chart.BeginUpdate();
                _viewXY = _chart.ViewXY;


                _viewXY.AxisLayout.YAxesLayout = YAxesLayout.Segmented;
                _viewXY.AxisLayout.YAxisTitleAutoPlacement = false;
                _viewXY.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.RightThenLeft;

                // Always removes index 0, because each removal shifts the rest down; the loop ends
                // when no segment is left, and exactly one segment is then added.
                while (_viewXY.AxisLayout.Segments.Count > 0)
                {
#pragma warning disable CS0619 // Type or member is obsolete
                    _viewXY.AxisLayout.Segments.RemoveAndDispose<YAxisSegment>(0);
#pragma warning restore CS0619 // Type or member is obsolete
                }
                YAxisSegment segmentP = new YAxisSegment(_viewXY.AxisLayout)
                {
                    Height = 3
                };
                _viewXY.AxisLayout.Segments.Add(segmentP);
                // The price axis reuses the Y axis the view already has rather than creating one,
                // and it is placed in the single segment 0.
                _priceAxis = _viewXY.YAxes[0];
                _priceAxis.SegmentIndex = 0;
                _priceAxis.MajorDivTickStyle.LineLength = 8;
                _priceAxis.Units.Visible = true;
                _priceAxis.Units.Text = "";
                // Sits the empty units label 55 pixels from the axis, aligned right.
                _priceAxis.Units.DistanceToAxis = 55;
                _priceAxis.Units.HorizontalAlign = YAxisTitleAlignmentHorizontal.Right;
                _priceAxis.Title.Text = "PRICE";
                _priceAxis.MouseDoubleClick += ScreenCoordinateAxis_MouseDoubleClick;
                _priceAxis.RangeChanged += FormattedRangeChanged;
                _priceAxis.Title.VerticalAlign = YAxisTitleAlignmentVertical.Center;
                _priceAxis.Title.HorizontalAlign = YAxisTitleAlignmentHorizontal.Left;
                _priceAxis.Title.Angle = 0;
                _priceAxis.Title.DistanceToAxis = Definitions.YAxisTitleDistanceToAxis;
                _priceAxis.Title.AllowUserInteraction = false;

                // A second Y axis in the same segment that draws nothing: it is transparent, with
                // no ticks, labels, title or grids, and it allows no interaction or scaling. Its
                // thickness of 40 still reserves room beside the plot.
                _secondaryYAxis = new AxisY(_viewXY);
                _secondaryYAxis.SegmentIndex = 0;
                _secondaryYAxis.MajorDivTickStyle.Visible = false;
                _secondaryYAxis.MinorDivTickStyle.Visible = false;
                _secondaryYAxis.Title.Visible = false;
                _secondaryYAxis.AllowUserInteraction = false;
                _secondaryYAxis.AllowScaling = false;
                _secondaryYAxis.AxisColor = Color.Transparent;
                _secondaryYAxis.AxisThickness = 40;
                _secondaryYAxis.LabelsVisible = false;
                _secondaryYAxis.MajorGrid.Visible = false;
                _secondaryYAxis.MinorGrid.Visible = false;
                _viewXY.YAxes.Add(_secondaryYAxis);

                _viewXY.LegendBoxes[0].Visible = false;

                // The main X axis shows date-time values through custom ticks, with automatic
                // scaling off; its thickness of 56 leaves room for the time labels.
                _xAxis = _viewXY.XAxes[0];
                _xAxis.ValueType = AxisValueType.DateTime;
                _xAxis.AxisThickness = 56;
                _xAxis.AxisColor = Color.Transparent;
                _xAxis.MouseDoubleClick += Chart2D_MouseDoubleClick;
                _xAxis.CustomTicksEnabled = true;
                _xAxis.AllowScaling = false;
                _xAxis.Highlight = Highlight.None;


                // A hidden, 15-pixel time-scale axis. Its range changes go to
                // XAxisValueRangeChanged, separately from the main X axis handler attached further
                // down.
                _timeScaleAxis = new AxisX(_viewXY);
                _timeScaleAxis.AxisColor = Color.Transparent;
                _timeScaleAxis.AxisThickness = 15;
                _timeScaleAxis.MajorGrid.Visible = false;
                _timeScaleAxis.MinorGrid.Visible = false;
                _timeScaleAxis.MajorDivTickStyle.Visible = false;
                _timeScaleAxis.MinorDivTickStyle.Visible = false;
                _timeScaleAxis.LabelsVisible = false;
                _timeScaleAxis.MouseDoubleClick += chart_MouseDoubleClick;
                _timeScaleAxis.RangeChanged += XAxisValueRangeChanged;
                _timeScaleAxis.AllowScaling = false;
                _timeScaleAxis.Highlight = Highlight.None;
                _viewXY.XAxes.Add(_timeScaleAxis);
                //Stock series (for ohlc data)
                _stockSeries = new StockSeries(_viewXY, _xAxis, _priceAxis);
                _stockSeries.Highlight = Highlight.None;
                _stockSeries.FillUp.GradientFill = GradientFill.Solid;
                _stockSeries.FillDown.GradientFill = GradientFill.Solid;

                _stockSeries.LimitYToStackSegment = LimitOhlcDataToStackSegment;
                _stockSeries.ItemWidth = PackedItemWidth;
                _stockSeries.Behind = true;
                // Packing is on when data packing is on, off otherwise.
                _stockSeries.Packing = _dataPacking ? StockSeriesPacking.On : StockSeriesPacking.Off;
                _viewXY.StockSeries.Add(_stockSeries);



                // The high-low series stays out of auto-fit, cursor tracking, the legend and user
                // interaction, so it never drives the Y range or the cursor.
                _highLowSeries = new HighLowSeries(_viewXY, _xAxis, _priceAxis);
                _highLowSeries.Highlight = Highlight.None;
                _highLowSeries.IncludeInAutoFit = false;
                _highLowSeries.CursorTrackEnabled = false;
                _highLowSeries.LimitYToStackSegment = LimitOhlcDataToStackSegment;
                _highLowSeries.ShowInLegendBox = false;
                _highLowSeries.AllowUserInteraction = false;
                _viewXY.HighLowSeries.Add(_highLowSeries);

                _lineSeries = new PointLineSeries(_viewXY, _xAxis, _priceAxis);
                _lineSeries.Highlight = Highlight.None;
                _lineSeries.LimitYToStackSegment = LimitOhlcDataToStackSegment;
                _lineSeries.LineStyle.Width = 2;
                // Applies the shared line and point style using the width and color the series
                // already has.
                ChartRoutines.UpdateLineAndPointStyle(_lineSeries, _lineSeries.LineStyle.Width, _lineSeries.LineStyle.Color); //default line style
                _viewXY.PointLineSeries.Add(_lineSeries);

                // Called only once all three price series exist, with candlesticks as the starting
                // type.
                setChartType(PriceChartType.CandleSticks); //default chart style

                //current crosshair axis value background.
                _mainIndicatorPane = new ValueLabel(this, _xAxis, _priceAxis);
                _mainIndicatorPane.SetValueLabelPositionAndText(double.MaxValue);
                _indicatorPanes.Add(_mainIndicatorPane);

                // The built-in cursor is hidden and replaced by a custom cursor that gets data-bin
                // ranges and X values back from this control through the two delegates.
                _viewXY.DataCursor.Visible = false;
                _dataCursor = new TradingDataCursors.DataCursor(this, _viewXY, GetDataBinRangeByDataIndex, GetXValues);
                // The OHLC tracking flag is copied once here, taking the constructor default of
                // true.
                _dataCursor._trackOhlc = TrackOhlcData;


                // A fixed overlay that shows "LOADING..." in 14-point text. It is positioned in
                // axis values, drawn outside the graph clip, sized automatically, and cannot be
                // moved, resized, rotated or re-anchored. A click on it goes to window_Click.
                _primaryAnnotation = new AnnotationXY(_viewXY, _xAxis, _priceAxis);
                _primaryAnnotation.BorderVisible = false;
                _primaryAnnotation.Fill.Style = RectFillStyle.None;
                _primaryAnnotation.Shadow.Visible = false;
                _primaryAnnotation.Style = AnnotationStyle.Rectangle;
                _primaryAnnotation.Highlight = Highlight.None;
                _primaryAnnotation.AllowAnchorAdjust = false;
                _primaryAnnotation.AllowTargetMove = false;
                _primaryAnnotation.AllowRotate = false;
                _primaryAnnotation.AllowDragging = false;
                _primaryAnnotation.AllowResize = false;
                _primaryAnnotation.ClipInsideGraph = false;
                _primaryAnnotation.LocationCoordinateSystem = CoordinateSystem.AxisValues;

                _primaryAnnotation.Sizing = AnnotationXYSizing.Automatic;
                _primaryAnnotation.SizeScreenCoords.SetValues(30, 30);

                // Keeps the current font family and changes only its size.
                _primaryAnnotation.TextStyle.Font = new Font(_primaryAnnotation.TextStyle.Font.Name, 14);
                _primaryAnnotation.Text = "LOADING...";
                _primaryAnnotation.MouseClick += window_Click;
                _viewXY.Annotations.Add(_primaryAnnotation);


                // A second fixed overlay with the same locks, empty 17-point text and an anchor of
                // (0, .5). Its MouseClick event is routed to chart_DoubleClick.
                _secondaryAnnotation = new AnnotationXY(_viewXY, _xAxis, _priceAxis);
                _secondaryAnnotation.BorderVisible = false;
                _secondaryAnnotation.Fill.Style = RectFillStyle.None;
                _secondaryAnnotation.Shadow.Visible = false;
                _secondaryAnnotation.Style = AnnotationStyle.Rectangle;
                _secondaryAnnotation.LocationCoordinateSystem = CoordinateSystem.AxisValues;
                _secondaryAnnotation.Highlight = Highlight.None;
                _secondaryAnnotation.MouseClick += chart_DoubleClick;
                _secondaryAnnotation.AllowAnchorAdjust = false;
                _secondaryAnnotation.AllowTargetMove = false;
                _secondaryAnnotation.AllowRotate = false;
                _secondaryAnnotation.AllowDragging = false;
                _secondaryAnnotation.AllowResize = false;
                _secondaryAnnotation.ClipInsideGraph = false;
                _secondaryAnnotation.Anchor.SetValues(0, .5);
                _secondaryAnnotation.TextStyle.Font = new Font(_secondaryAnnotation.TextStyle.Font.Name, 17);
                _secondaryAnnotation.Text = "";
                _viewXY.Annotations.Add(_secondaryAnnotation);
                // Both X axes stack at the bottom, where the time scale rows are drawn below the
                // graph; titles are hidden on all of them.
                _viewXY.AxisLayout.XAxisAutoPlacement = XAxisAutoPlacement.AllBottom;
                // Runs after the time-scale axis is added, so the titles of both X axes are
                // hidden.
                foreach (AxisX axis in _viewXY.XAxes)
                {
                    axis.Title.Visible = false;
                }

                _chart.Options.ShowHints = HintsVisible.False;
                _chart.Title.Align = ChartTitleAlignment.TopCenter;
                _chart.Title.AllowDragging = false;
                _chart.Title.Visible = true;

                // The mouse wheel zooms only along the X axis.
                _viewXY.ZoomPanOptions.WheelZooming = WheelZooming.XAxis;

                // The cast relies on the zoom-pan enum having the same underlying values as the
                // device button action enum.
                _viewXY.ZoomPanOptions.DevicePrimaryButtonAction = (UserInteractiveDeviceButtonAction)_zoomPanLeftButtonAction;
                _viewXY.ZoomPanOptions.DeviceSecondaryButtonAction = (UserInteractiveDeviceButtonAction)_zoomPanRightButtonAction;

                // When zooming is off, wheel zoom is removed and any button mapped to Zoom is set
                // to None, while a button mapped to Pan keeps working. With the constructor
                // default of true this block does not run.
                if (_zoomingEnabled == false)
                {
                    _viewXY.ZoomPanOptions.WheelZooming = WheelZooming.None;
                    if (_zoomPanLeftButtonAction == ZoomPanMouseButtonAction.Zoom)
                    {
                        _viewXY.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.None;
                    }
                    if (_zoomPanRightButtonAction == ZoomPanMouseButtonAction.Zoom)
                    {
                        _viewXY.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.None;
                    }
                }

                // The main X axis handler is attached only after the axes and series are
                // configured.
                _xAxis.RangeChanged += XAxisRangeChanged;

                _chart.MouseDown += chart_MouseDown;
                _chart.MouseUp += chart_MouseUp;
                _chart.ChartMessage += ChartMessageEvent;

                // The 1-year range button is the selected range button from the start.
                _toolbarButton1 = _toolbarButton12;

                // Each collection gets its change handler immediately after it is created, before
                // anything is added, so every later addition or removal reaches the handler.
                _indicators = new ObservableCollection<ElvaRo.WinForms.Trader.TechnicalIndicators.Indicator>();

                _drawingTools = new ObservableCollection<ElvaRo.WinForms.Trader.DrawingTools.DrawingTool>();
                _heatmaps = new ObservableCollection<ElvaRo.WinForms.Trader.SpecialCharts.Heatmap>();
                _indicators.CollectionChanged += _indicators_CollectionChanged;
                _drawingTools.CollectionChanged += _drawingTools_CollectionChanged;
                _heatmaps.CollectionChanged += Heatmaps_CollectionChanged;

                // Replaces the Dark default set earlier. It runs before ThemeColorChanged is
                // subscribed on the next line, so chart_ColorThemeChanged does not see this
                // initial change.
                SetAppearance(Appearance.Blue);
                _chart.ThemeColorChanged += chart_ColorThemeChanged;
                _chart.AfterRendering += Chart_Rendered;

                _viewXY.MarginsChanged += Chart_MarginsChanged;

                // Ends the batch opened by BeginUpdate, which lets the chart apply all of the
                // configuration above.
                _chart.EndUpdate();

                // Symbol search results, selections, failures and focus loss on its text box are
                // wired only in the non-frozen branch.
                _symbolSearch.GetSymbolSearchResult += SearchSecurityTask;
                _symbolSearch.OnSymbolSelected += iRetriever_SearchSelectionChanged;
                _symbolSearch.OnSearchFailed += symbolSearch_OnSearchFailed;
                _symbolSearch.textBox.LostFocus += new EventHandler(textBox_LostFocus);
                // Resizing the chart triggers the axes layout handler.
                this._chart.SizeChanged += chart_AxesLayoutCalculated;

                _chart.MouseMove += new MouseEventHandler(chart_MouseMove);
                _chart.PreviewKeyDown += chart_PreviewKeyDown;

                _chart.Options.ShowDebugData = false;

                // This setting is process-wide: every later connection made through
                // ServicePointManager in the app domain uses TLS 1.2 only, not just this control's
                // requests. It is set only when the level is not RevokeFreeze.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            #endregion
            }
        }

        /// <summary>
        /// Only disables items and never re-enables them. Restrict disables items not named in the
        /// allowed lists, RevokeFreeze disables every indicator and tool item, and any other level
        /// leaves the menus unchanged.
        /// </summary>
        internal void DemoMenues(RestrictionLevel rlevel)
        {
            if (rlevel == RestrictionLevel.Restrict)
            {
                // The indicator menu has two levels, categories and then indicators. Every
                // top-level item must be a ToolStripDropDownItem, or the cast throws
                // InvalidCastException.
                foreach (var r1 in IndicatorMenu.DropDownItems)
                {
                    foreach (ToolStripDropDownItem r2 in ((ToolStripDropDownItem)r1).DropDownItems)
                    {
                        // Only the second-level items are checked; the category items stay enabled
                        // even when all of their children are disabled.
                        if (!BasicIndicator.Contains(r2.Text)) { r2.Enabled = false; }
                    }
                }
                // The tool menu has one level, and the typed foreach casts each item to
                // ToolStripDropDownItem.
                foreach (ToolStripDropDownItem r3 in ToolMenu.DropDownItems)
                {
                    if (!BasicDrawingTools.Contains(r3.Text)) { r3.Enabled = false; }
                }

            }
            else if (rlevel == RestrictionLevel.RevokeFreeze)
            {

                // The names are not checked under RevokeFreeze: every indicator under each
                // category and every tool is disabled.
                foreach (var r4 in IndicatorMenu.DropDownItems)
                {
                    foreach (var r5 in ((ToolStripDropDownItem)r4).DropDownItems)
                    {
                        ((ToolStripDropDownItem)r5).Enabled = false;
                    }
                }
                foreach (var r6 in ToolMenu.DropDownItems)
                {
                    ((ToolStripDropDownItem)r6).Enabled = false;
                }
            }
        }
        #endregion
        #region Fields
        /// <summary>
        /// When the license info has no feature list, or a deployment key is set, the tags from
        /// LicenseChecker.Validate decide rlevel. Otherwise the feature level goes into level and
        /// rlevel keeps its current value. DemoMenues runs in both cases.
        /// </summary>
        private void CheckLimitations()
        {
            _licenseInfo = lh.GetLicenseInfo();
            if (_licenseInfo.featureLists == null || strDeploymentKey != string.Empty)
            {
                byte[] mpData = null;
                int minutesLeft;
                DateTime timeStarted;
                byte[] restrictionTags = null;
                LicenseChecker.Validate(this.GetType(), new LicenseInstance(this, strDeploymentKey, false), mpData,
                    out minutesLeft, out timeStarted, ref restrictionTags, null, false);
                // Validate fills restrictionTags through the ref parameter, and GetLicenseLevel
                // reads indexes 20 to 22, so the array needs at least 23 entries.
                rlevel = GetLicenseLevel(restrictionTags);
            }
            else
            {
                level = GetFeatureLevel(_licenseInfo);
            }
            DemoMenues(rlevel);

        }
        #endregion
        #region Methods
        /// <summary>
        /// Tag 22 must be 1 for any restriction. With tags 21 and 22 both 1 the result is
        /// RevokeFreeze, even when tag 20 is also 1. With tags 20 and 22 set and tag 21 not set,
        /// the result is Restrict; for example, tags 20 = 1, 21 = 0, 22 = 1 give Restrict. If tag
        /// 22 is 0, the result is NoLimitation whatever the other tags hold.
        /// </summary>
        private RestrictionLevel GetLicenseLevel(byte[] restrictionTags)
        {
            RestrictionLevel rlevel = RestrictionLevel.NoLimitation;
            if ((restrictionTags[22] == 1) && (restrictionTags[21] == 1))
            {
                rlevel = RestrictionLevel.RevokeFreeze;
            }
            else if ((restrictionTags[22] == 1) && (restrictionTags[20] == 1))
            {
                rlevel = RestrictionLevel.Restrict;
            }
            return rlevel;
        }
        #endregion
        #endregion
    }
}
