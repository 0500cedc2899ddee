/*
 * Holds the TradingChart's designer-visible settings and the click handlers for its toolbar and
 * menus. Most property setters store their backing field and then push the change straight to the
 * chart surface, toolbar controls, indicators or axes, often inside a BeginUpdate/EndUpdate pair
 * so the chart redraws once. The menu handlers compare the clicked sender's ToString text with
 * fixed labels, then create a drawing tool, switch the price chart type or apply an appearance.
 * ShowToolbar, ShowSearchButton and the two toggle handlers share the _searchBarVisible and
 * _timeRangeBarVisible flags, so a bar's recorded state matches whether it is shown.
 * Chart_InitializeChartProperties sets the starting field values and runs again after
 * deserialization.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Trader.TradingDataCursors;
using ElvaRo.WinForms.Trader.SpecialCharts;
using System.Collections.ObjectModel;
using ElvaRo.WinForms.Trader.DrawingTools;
using ElvaRo.WinForms.Trader.TechnicalIndicators;

namespace ElvaRo.WinForms.Trader
{
    public partial class TradingChart : DataAwareControl
    {
        /// <summary>
        /// This event is triggered, when ohlc data is modified.
        /// </summary>
        public event OhlcDataModifiedEventHandler OhlcDataModified;

        #region PUBLIC FUNCTION
        /// <summary>
        /// Initializes chart properties.
        /// </summary>
        private void Chart_InitializeChartProperties()
        {
            // The visible index window starts with first and last both at 1.
            _firstVisibleIndex = 1;
            _lastVisibleIndex = 1;
            _startTime = new DateTime(1970, 1, 1);
            // DateTime(0) is zero ticks, the same as DateTime.MinValue, so _endTime starts earlier
            // than _startTime.
            _endTime = new DateTime(0);
            _rangeStart = new DateTime(1970, 1, 1);
            // The initial range is exactly one day wide, from _rangeStart to _rangeEnd.
            _rangeEnd = new DateTime(1970, 1, 2);
            _appearance = Appearance.Dark;
            _penColor = Color.Gray;
            // Each call creates a new SymbolSearch, so a rerun after deserialization replaces any
            // earlier instance held in this field.
            _symbolSearch = new SymbolSearch();
            // Set last, after every other field here has its starting value.
            _initialized = true;
        }
        #endregion PUBLIC FUNCTION

        #region SERIALIZATION
        /// <summary>
        /// Gets or sets indicators currently on the chart object.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObservableCollection<Indicator> Indicators
        {
            // Hidden designer serialization means the Windows Forms designer writes no code for
            // this collection. It is set and read only at run time.
            get
            {
                return _indicators;
            }
            set
            {
                // The new collection must not be null: ToList on the next line would throw
                // ArgumentNullException.
                _indicators = value;
                // Refreshes both the appearance and the data of every indicator in a snapshot
                // list. The snapshot is a copy, so changes to the collection during the update do
                // not affect the pass.
                UpdateIndicators(_indicators.ToList(), IndicatorUpdateFlags.Appearance | IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets drawingtools currently on the chart object.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObservableCollection<DrawingTool> DrawingTools
        {
            get
            {
                return _drawingTools;
            }
            set
            {
                // As with Indicators, the value must be non-null because ToList runs on it right
                // away.
                _drawingTools = value;
                // Drawing tools get only a Calculations refresh, unlike indicators, which also get
                // an Appearance refresh.
                HandleDrawingToolUpdate(_drawingTools.ToList(), DrawingToolsUpdateFlags.Calculations);
            }
        }

        /// <summary>
        /// Gets or sets heatmaps currently on the chart object.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObservableCollection<Heatmap> Heatmaps
        {
            get
            {
                return _heatmaps;
            }
            set
            {
                // Only the reference is replaced. No refresh of the chart follows, unlike the
                // Indicators and DrawingTools setters.
                _heatmaps = value;
            }
        }
        #endregion SERIALIZATION

        #region DATA CURSOR
        /// <summary>
        /// Gets the DataCursor for OHLC data.
        /// </summary>
        public DataCursor DataCursor
        {
            get
            {
                return _dataCursor;
            }
        }
        #endregion DATA CURSOR

        #region DEFAULT PROPERTIES
        /// <summary>
        /// The name of the chart
        /// </summary>
        [Description("The name of the _chart")]
        [DefaultValue("TradingChart")]
        public string ChartName
        {
            get
            {
                return _chartName;
            }
            set
            {
                _chartName = value;
            }
        }

        /// <summary>
        /// Show the the toolbar on the left side of the chart.
        /// </summary>
        [Description("Show the the toolbar on the left side of the _chart.")]
        [DefaultValue(true)]
        public bool ShowToolbar
        {
            get
            {
                return _showToolbar;
            }
            set
            {
                // This flag is raised on every assignment, whether the toolbar is being shown or
                // hidden.
                _updateIndicatorsCloseButton = true;
                _showToolbar = value;
                if (value)
                {
                    // The search button follows ShowSearchButton, so a search button that was
                    // turned off stays hidden when the toolbar returns.
                    SearchButton.Visible = ShowSearchButton;
                    TimeRangeButton.Visible = true;
                    IndicatorMenuStrip.Visible = true;
                    ToolMenuStrip.Visible = true;
                    ChartTypeMenuStrip.Visible = true;
                    ColorMenuStrip.Visible = true;
                    // The symbol name appears in the primary annotation only while the toolbar is
                    // shown.
                    _primaryAnnotation.Text = Symbol;
                    _secondaryYAxis.Visible = true;
                }
                else
                {
                    // Hiding the toolbar also closes the search bar and the time range bar and
                    // clears their flags, so the next toggle click opens them instead of closing
                    // them. Showing the toolbar again does not reopen either bar.
                    SearchButton.Visible = false;
                    _symbolSearch.Visible = false;
                    _searchBarVisible = false;
                    TimeRangeButton.Visible = false;
                    _timeRangeBarVisible = false;
                    TimeRangeBar.Visible = false;
                    IndicatorMenuStrip.Visible = false;
                    ToolMenuStrip.Visible = false;
                    ChartTypeMenuStrip.Visible = false;
                    ColorMenuStrip.Visible = false;
                    _primaryAnnotation.Text = "";
                    _secondaryYAxis.Visible = false;
                }
            }
        }

        /// <summary>
        /// Show the button for search bar. Search works only if proper API key has been provided.
        /// </summary>
        [Description("Show the button for search bar. Search works only if proper API key has been provided.")]
        [DefaultValue(false)]
        public bool ShowSearchButton
        {
            get
            {
                return _showSearchButton;
            }
            set
            {
                _showSearchButton = value;
                // The search button can be visible only while the toolbar is shown, whatever value
                // is assigned here.
                SearchButton.Visible = ShowToolbar ? value : false;
                if (value)
                {
                    // The toolbar items stack at x = 2 in 32-pixel steps. With the search button
                    // present, the column starts at y = 34, leaving the top slot at y = 2 for the
                    // search button.
                    TimeRangeButton.Location = new Point(2, 34);
                    IndicatorMenuStrip.Location = new Point(2, 66);
                    ToolMenuStrip.Location = new Point(2, 98);
                    ChartTypeMenuStrip.Location = new Point(2, 130);
                    ColorMenuStrip.Location = new Point(2, 162);
                    // The time range bar opens to the right of the toolbar column (x = 34), level
                    // with TimeRangeButton.
                    TimeRangeBar.Location = new Point(34, 34);
                }
                else
                {
                    // Without the search button, every item moves up by one 32-pixel slot, for
                    // example TimeRangeButton from y = 34 to y = 2.
                    TimeRangeButton.Location = new Point(2, 2);
                    IndicatorMenuStrip.Location = new Point(2, 34);
                    ToolMenuStrip.Location = new Point(2, 66);
                    ChartTypeMenuStrip.Location = new Point(2, 98);
                    ColorMenuStrip.Location = new Point(2, 130);
                    TimeRangeBar.Location = new Point(34, 2);
                    // Removing the search button also closes an open search bar and resets its
                    // flag.
                    _symbolSearch.Visible = false;
                    _searchBarVisible = false;
                }
            }
        }

        /// <summary>
        /// Show the week numbers above the chart.
        /// </summary>
        [Description("Show the week numbers above the _chart.")]
        [DefaultValue(true)]
        public bool ShowWeekNumbers
        {
            get
            {
                return _showWeekNumbers;
            }
            set
            {
                _showWeekNumbers = value;
                // User interaction on the time scale axis is turned on only while week numbers are
                // shown.
                if (value)
                {
                    _timeScaleAxis.AllowUserInteraction = true;
                }
                else
                {
                    _timeScaleAxis.AllowUserInteraction = false;
                }
                // Rebuilds the time scale bins so the new setting shows at once. ShowTimeLabels
                // does the same.
                UpdateTimeScaleBins(true);
            }
        }

        /// <summary>
        /// Show time labels below the chart..
        /// </summary>
        [Description("Show time labels below the _chart..")]
        [DefaultValue(true)]
        public bool ShowTimeLabels
        {
            get
            {
                return _showTimeLabels;
            }
            set
            {
                _showTimeLabels = value;
                UpdateTimeScaleBins(true);
            }
        }

        /// <summary>
        /// Show or hide the splitter ConstantLines separating the segments.
        /// </summary>
        [Description("Show or hide the splitter ConstantLines separating the segments.")]
        [DefaultValue(true)]
        public bool ShowSegmentSplitters
        {
            get
            {
                return _showSegmentSplitters;
            }
            set
            {
                _showSegmentSplitters = value;
                // BeginUpdate and EndUpdate bracket the loop so all the splitter changes redraw
                // together.
                BeginUpdate();
                // Only SegmentIndicator entries have a splitter line. Other indicator types are
                // skipped.
                foreach (Indicator indic in _indicators)
                {
                    if (indic is SegmentIndicator)
                    {
                        (indic as SegmentIndicator)._sizeLine.Visible = value;
                        (indic as SegmentIndicator)._sizeLineRebuilding = false;
                        (indic as SegmentIndicator)._sizeLine.Title.Text = "";
                    }
                }
                // Switches the internal chart's active view to ViewXY before the update ends.
                GetInternalChart().ActiveView = ActiveView.ViewXY;
                EndUpdate();
            }
        }

        /// <summary>
        /// Shows or hides latest value labels. When disabled, hides all labels ignoring indicator and drawing tool specific label settings. When enabled, indicators' and drawing tools' settings are obeyed.
        /// </summary>
        [Description("Shows or hides latest value labels. When disabled, hides all labels ignoring indicator and drawing tool specific label settings. When enabled, indicators' and drawing tools' settings are obeyed.")]
        [DefaultValue(true)]
        public bool ShowLatestValueLabels
        {
            get
            {
                return _showLatestValueLabels;
            }
            set
            {
                _showLatestValueLabels = value;
                BeginUpdate();
                // Every entry in _indicatorPanes gets the same visibility value, inside one
                // BeginUpdate/EndUpdate pair.
                foreach (ValueLabel reference in _indicatorPanes)
                {
                    reference.SetVisibility(value);
                }
                EndUpdate();
            }
        }

        /// <summary>
        /// When enabled, shows error messages above the chart.
        /// </summary>
        [Description("When enabled, shows error messages above the _chart.")]
        [DefaultValue(true)]
        public bool ShowErrorMessages
        {
            get
            {
                return _showErrorMessages;
            }
            set
            {
                _showErrorMessages = value;
                // If an error message is already shown, it goes through ShowLicenseError again so
                // the new setting applies to it. An empty annotation means there is nothing to
                // redisplay.
                if (_secondaryAnnotation.Text != "")
                {
                    ShowLicenseError(_secondaryAnnotation.Text);
                }
            }
        }

        /// <summary>
        /// Determines whether the price axis is shown on the right (true) or on the left (false) side of the chart.
        /// </summary>
        [Description("Determines whether the price axis is shown on the right (true) or on the left (false) side of the _chart.")]
        [DefaultValue(true)]
        public bool AxisOnRight
        {
            get
            {
                return _axisOnright;
            }
            set
            {
                _axisOnright = value;
                // The axis placement, title alignment, cursor label and margin changes are applied
                // in one _chart update.
                _chart.BeginUpdate();

                if (value)
                {
                    // With the axis on the right, the Y axes are placed right then left, and the
                    // title and units alignments are mirrored.
                    _chart.ViewXY.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.RightThenLeft;
                    _priceAxis.Title.HorizontalAlign = YAxisTitleAlignmentHorizontal.Right;
                    _priceAxis.Units.HorizontalAlign = YAxisTitleAlignmentHorizontal.Left;
                    // The data cursor's Y label is anchored at its left-middle point (0.0, 0.5)
                    // and pushed 10 units right, so it sits just right of its position.
                    _dataCursor._yLabel.Anchor.SetValues(0.0, 0.5);
                    _dataCursor._yLabel.LocationRelativeOffset.SetValues(10, 0.0);
                }
                else
                {
                    // All Y axes go on the left.
                    _chart.ViewXY.AxisLayout.YAxisAutoPlacement = YAxisAutoPlacement.AllLeft;

                    _priceAxis.Title.HorizontalAlign = YAxisTitleAlignmentHorizontal.Left;
                    _priceAxis.Units.HorizontalAlign = YAxisTitleAlignmentHorizontal.Right;
                    // Mirror of the right-side case: the label is anchored at its right-middle
                    // point (1.0, 0.5) and pushed 10 units left.
                    _dataCursor._yLabel.Anchor.SetValues(1.0, 0.5);
                    _dataCursor._yLabel.LocationRelativeOffset.SetValues(-10, 0.0);
                }

                // Segment indicators have their own axis titles, so each one realigns its title to
                // the new side.
                foreach (Indicator indic in Indicators)
                {
                    if (indic is SegmentIndicator)
                    {
                        (indic as SegmentIndicator).UpdateAxisTitlePosition();
                    }
                }
                // The time scale label padding and the chart margins are recalculated after the
                // axis side changes and before EndUpdate, so they match the new placement.
                SetTimeScaleLabelPadding();
                AdjustChartMargins();

                _chart.EndUpdate();
            }
        }

        /// <summary>
        /// Left mouse button action
        /// </summary>
        [Description("Left mouse button action")]
        [DefaultValue(ZoomPanMouseButtonAction.Zoom)]
        public ZoomPanMouseButtonAction ZoomPanLeftButtonAction
        {
            get
            {
                return _zoomPanLeftButtonAction;
            }
            set
            {
                _zoomPanLeftButtonAction = value;
                // The cast converts by underlying integer value, so ZoomPanMouseButtonAction
                // members must line up numerically with UserInteractiveDeviceButtonAction.
                _viewXY.ZoomPanOptions.DevicePrimaryButtonAction = (UserInteractiveDeviceButtonAction)value;
            }
        }

        /// <summary>
        /// Right mouse button action
        /// </summary>
        [Description("Right mouse button action")]
        [DefaultValue(ZoomPanMouseButtonAction.Pan)]
        public ZoomPanMouseButtonAction ZoomPanRightButtonAction
        {
            get
            {
                return _zoomPanRightButtonAction;
            }
            set
            {
                _zoomPanRightButtonAction = value;
                // Same conversion as for the left button, applied to the secondary button.
                _viewXY.ZoomPanOptions.DeviceSecondaryButtonAction = (UserInteractiveDeviceButtonAction)value;
            }
        }
        #endregion DEFAULT PROPERTIES

        #region DRAWING TOOLS CONTEXTMENU PROPERTIES
        private void CreateDrawingTool(object sender, EventArgs e)
        {
            // The sender's ToString text is compared with each menu label in turn. In each
            // matching branch, a new tool is added to DrawingTools and then StartDrawing begins
            // placing it interactively. Text that matches no label creates nothing.
            if (sender.ToString() == "Arrow")
            {
                Arrow DT = new Arrow();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Cross line")
            {
                CrossLine DT = new CrossLine();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Cycle lines")
            {
                CycleLines DT = new CycleLines();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Date range")
            {
                DateRange DT = new DateRange();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Elliott wave")
            {
                ElliotWave DT = new ElliotWave();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Ellipse")
            {
                Ellipse DT = new Ellipse();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Fibonacci arc")
            {
                FibonacciArc DT = new FibonacciArc();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Fibonacci extension")
            {
                FibonacciExtension DT = new FibonacciExtension();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Fibonacci fan")
            {
                FibonacciFan DT = new FibonacciFan();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Fibonacci retracement")
            {
                FibonacciRetracement DT = new FibonacciRetracement();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Fibonacci time zones")
            {
                FibonacciTimeZones DT = new FibonacciTimeZones();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Flat top bottom")
            {
                FlatTopBottom DT = new FlatTopBottom();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Freehand annotation")
            {
                FreehandAnnotation DT = new FreehandAnnotation();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Head and shoulders")
            {
                HeadAndShoulders DT = new HeadAndShoulders();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Horizontal line")
            {
                HorizontalLine DT = new HorizontalLine();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Horizontal ray")
            {
                HorizontalRay DT = new HorizontalRay();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Linear regression channel")
            {
                LinearRegressionChannel DT = new LinearRegressionChannel();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Parallel channel")
            {
                ParallelChannel DT = new ParallelChannel();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Pitchfork")
            {
                Pitchfork DT = new Pitchfork();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Plain text")
            {
                PlainText DT = new PlainText();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Price range")
            {
                PriceRange DT = new PriceRange();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Rectangle")
            {
                // The type is fully qualified because System.Drawing also imports a Rectangle
                // type.
                ElvaRo.WinForms.Trader.DrawingTools.Rectangle DT = new ElvaRo.WinForms.Trader.DrawingTools.Rectangle();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Sine wave")
            {
                SineWave DT = new SineWave();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Text box")
            {
                // The type is fully qualified because System.Windows.Forms also imports a TextBox
                // type.
                ElvaRo.WinForms.Trader.DrawingTools.TextBox DT = new ElvaRo.WinForms.Trader.DrawingTools.TextBox();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Trend line")
            {
                TrendLine DT = new TrendLine();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Triangle")
            {
                Triangle DT = new Triangle();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "Vertical line")
            {
                VerticalLine DT = new VerticalLine();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
            else if (sender.ToString() == "XABCD pattern")
            {
                XABCDPattern DT = new XABCDPattern();
                this.DrawingTools.Add(DT);
                DT.StartDrawing();
            }
        }
        #endregion DRAWING TOOLS CONTEXTMENU PROPERTIES

        #region CHART TYPE, APPEARANCE MENU
        void ChartTypes_ItemClick(object sender, EventArgs e)
        {
            // Menu labels map to PriceChartType values; "Filled line" maps to PriceChartType.Line.
            // Unrecognised text leaves the chart type unchanged.
            switch (sender.ToString())
            {
                case "Candlesticks": PriceChartType = PriceChartType.CandleSticks; break;
                case "Bar OHLC": PriceChartType = PriceChartType.Bars; break;
                case "Filled line": PriceChartType = PriceChartType.Line; break;
                case "Mountain": PriceChartType = PriceChartType.Mountain; break;
                default: break;
            }
        }

        // Color menu item events
        // Sets TradingChart appearance.
        private void ColorMenu_ItemClick(object sender, EventArgs e)
        {
            // Each label maps to one Appearance value passed to SetAppearance. Unrecognised text
            // changes nothing.
            switch (sender.ToString())
            {
                case "Blue": SetAppearance(Appearance.Blue); break;
                case "Red": SetAppearance(Appearance.Red); break;
                case "Silver": SetAppearance(Appearance.Silver); break;
                case "White": SetAppearance(Appearance.White); break;
                case "Auroras": SetAppearance(Appearance.Auroras); break;
                case "Wall": SetAppearance(Appearance.Wall); break;
                case "Magma": SetAppearance(Appearance.Magma); break;
                case "Turquoise": SetAppearance(Appearance.Turquoise); break;
                case "CyberSpace": SetAppearance(Appearance.CyberSpace); break;
                case "Turquoise hexagon": SetAppearance(Appearance.TurquoiseHexagon); break;
                case "Brushed Metal": SetAppearance(Appearance.BrushedMetal); break;
                case "Paper": SetAppearance(Appearance.Paper); break;
                case "Dark": SetAppearance(Appearance.Dark); break;
                case "Red carbon": SetAppearance(Appearance.RedCarbon); break;
                case "Emerald": SetAppearance(Appearance.Emerald); break;
                case "Acid green": SetAppearance(Appearance.AcidGreen); break;
                case "Deep yellow": SetAppearance(Appearance.DeepYellow); break;
                case "Purple": SetAppearance(Appearance.Purple); break;
                default: break;
            }
        }

        #endregion CHART TYPE, APPEARANCE MENU

        #region TOOLBAR/TIMERANGEBAR MENU ITEMS
        private void SearchButtonClick(object sender, EventArgs e)
        {
            // Opening and closing are decided by the _searchBarVisible flag, not by the control's
            // Visible property. The flag is kept in step with the control here and in the
            // ShowToolbar and ShowSearchButton setters.
            if (_searchBarVisible)
            {
                _searchBarVisible = false;
                _symbolSearch.Visible = false;
            }
            else
            {
                _searchBarVisible = true;
                // The search bar is brought to the front before it is shown so it sits above the
                // chart area.
                _symbolSearch.BringToFront();
                _symbolSearch.Visible = true;
            }
        }

        private void TimeRangeButtonClick(object sender, EventArgs e)
        {
            // Same toggle pattern as the search bar, using the _timeRangeBarVisible flag.
            if (_timeRangeBarVisible)
            {
                _timeRangeBarVisible = false;
                TimeRangeBar.Visible = false;
            }
            else
            {
                _timeRangeBarVisible = true;
                // The time range bar is brought to the front before it is shown so it sits above
                // the chart area.
                TimeRangeBar.BringToFront();
                TimeRangeBar.Visible = true;
            }
        }

        private void ToolbarButtonClick(object sender, EventArgs e)
        {
            // Assigning through the property runs the full ShowToolbar setter, including closing
            // the open bars when the toolbar hides.
            ShowToolbar = !ShowToolbar;
        }
        #endregion TOOLBAR MENU ITEMS

        // Restores the non-serialized chart properties after deserialization.
        [System.Runtime.Serialization.OnDeserialized()]
        private void RestoreChartPropertiesOnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Runs through the OnDeserialized attribute once deserialization finishes, and
            // overwrites these fields with the fixed starting values, including the Dark
            // appearance and a new SymbolSearch.
            Chart_InitializeChartProperties();
        }
        
        private void PaintHandlerWPF(object sender, PaintEventArgs e)
        {
            // Paints the whole client rectangle with white at alpha 10 out of 255, a faint
            // translucent layer.
            e.Graphics.FillRectangle(new System.Drawing.SolidBrush(Color.FromArgb(10, 255, 255, 255)), this.ClientRectangle);
        }
    }
}
