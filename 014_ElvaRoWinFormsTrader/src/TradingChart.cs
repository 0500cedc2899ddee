/*
 * Declares the shared state of the TradingChart control: the charting objects, the OHLC
 * (open-high-low-close) and time arrays, the flags for mouse and update state, the license data,
 * and the toolbar and menu controls that the rest of the partial class reads and writes. The class
 * is marked [Serializable], so every instance field that lacks [NonSerialized] stays part of its
 * serialized state. The settings, license and designer fields fall in that group, while most of
 * the runtime chart and data fields are excluded. DesignTimeVisible, ToolboxItem and ToolboxBitmap
 * expose the control in the Visual Studio toolbox, with its icon taken from a "TradingChart.bmp"
 * resource looked up beside the TradingChart type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.TechnicalIndicators;
using ElvaRo.WinForms.Trader.TradingDataCursors;


namespace ElvaRo.WinForms.Trader
{
	#region TradingChart.cs
	/// <summary>
	/// TradingChart is a Multi-Asset Chart for Trading Platforms.  It combines charting, technical indicators and powerful drawing tools.
	/// </summary>
	[Serializable, DesignTimeVisible(true), ToolboxItem(true)]
	[ToolboxBitmap(typeof(ElvaRo.WinForms.Trader.TradingChart), "TradingChart.bmp")]
	public partial class TradingChart : DataAwareControl
	{
		#region Fields

		/// <summary>
		/// level and rlevel carry no [NonSerialized] attribute, so, unlike the chart objects below,
		/// they stay in the serialized state of the class.
		/// </summary>
		private LicenseLevel level;
		private RestrictionLevel rlevel;

		/// <summary>
		/// [NonSerialized] applies only to the one field declared straight after it, which is why
		/// every excluded field repeats the attribute. Putting a new field between an attribute and
		/// its field moves the exclusion onto the new field.
		/// </summary>
		[NonSerialized]
		private ElvaRo.WinForms.Charting.LightningChart _chart;
		[NonSerialized]
		internal ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY _viewXY;
		[NonSerialized]
		internal ElvaRo.WinForms.Charting.Axes.AxisX _xAxis;
		[NonSerialized]
		internal ElvaRo.WinForms.Charting.Axes.AxisY _priceAxis;
		[NonSerialized]
		internal ElvaRo.WinForms.Charting.Axes.AxisY _secondaryYAxis;
		[NonSerialized]
		internal ElvaRo.WinForms.Charting.SeriesXY.StockSeries _stockSeries;
		[NonSerialized]
		private ElvaRo.WinForms.Charting.SeriesXY.HighLowSeries _highLowSeries;
		[NonSerialized]
		private ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries _lineSeries;
		[NonSerialized]
		internal ValueLabel _mainIndicatorPane;
		[NonSerialized]
		internal AnnotationXY _primaryAnnotation;
		[NonSerialized]
		internal ElvaRo.WinForms.Charting.Annotations.AnnotationXY _secondaryAnnotation;
		/// <summary>
		/// Reference-type fields start as null until assigned. The OHLC arrays, _timeStamps and
		/// _values hold no data before a load, so code reading them first needs to allow for null.
		/// </summary>
		[NonSerialized]
		private OhlcData[] _ohlcData;
		[NonSerialized]
		private OhlcData[] _visibleOhlcData;
		[NonSerialized]
		private DateTime[] _timeStamps;
		[NonSerialized]
		private double[] _values;
		[NonSerialized]
		private OhlcData[] _aggregatedOhlcData;
		/// <summary>
		/// _dataLoaded starts false and _dataCount starts at 0 until data is assigned.
		/// </summary>
		[NonSerialized]
		private bool _dataLoaded;
		[NonSerialized]
		private int _dataCount;
		[NonSerialized]
		private OhlcData[] _filteredOhlcData;
		[NonSerialized]
		private DateTimeRange[] _segmentRanges;
		[NonSerialized]
		private double[] _segmentPositions;
		/// <summary>
		/// _firstVisibleIndex and _lastVisibleIndex both start at 0 before any assignment.
		/// </summary>
		[NonSerialized]
		private int _firstVisibleIndex;
		[NonSerialized]
		private int _lastVisibleIndex;
		[NonSerialized]
		private DateTime _startTime;
		[NonSerialized]
		internal Appearance _appearance;
		[NonSerialized]
		private DateTime _endTime;
		[NonSerialized]
		internal DateTime _rangeStart;
		[NonSerialized]
		internal DateTime _rangeEnd;

		/// <summary>
		/// _updateIndicatorsCloseButton has no [NonSerialized] attribute, so it stays in the
		/// serialized state while its neighbours are excluded.
		/// </summary>
		internal bool _updateIndicatorsCloseButton;
		/// <summary>
		/// Const fields are static compile-time values. None of them is part of the serialized
		/// state, and each use inside this class has the value built in at compile time.
		/// </summary>
		const bool MountainsWithZeroBaseLevel = true;

		const double GapsRemovedDataIntervalSecOnXAxis = 1;
		/// <summary>
		/// PackedItemWidth and TimeScaleRowHeight are int constants, so arithmetic with other ints
		/// stays integer arithmetic and division truncates. For example, 15 / 2 gives 7.
		/// GapsRemovedDataIntervalSecOnXAxis is a double, so expressions that use it are computed
		/// in floating point.
		/// </summary>
		const int PackedItemWidth = 11;
		const int TimeScaleRowHeight = 15;

		[NonSerialized]
		internal double indicatorChartScroll;
		[NonSerialized]
		private bool hasReference;
		[NonSerialized]
		private System.Drawing.Color _penColor;
		[NonSerialized]
		internal AppearanceSettings[] _appearanceSettings;
		/// <summary>
		/// Field initializers run only when a constructor runs. An instance created without its
		/// constructor would hold null here rather than an empty list, because the attribute also
		/// keeps the list out of the serialized state.
		/// </summary>
		[NonSerialized]
		internal List<ValueLabel> _indicatorPanes = new List<ValueLabel>();
		[NonSerialized]
		internal List<ElvaRo.WinForms.Trader.TechnicalIndicators.Indicator> _indicatorList = new List<ElvaRo.WinForms.Trader.TechnicalIndicators.Indicator>();
		/// <summary>
		/// _indicatorPanes, _indicatorList and _indicatorVisibility are separate lists with nothing
		/// in their declarations tying their lengths together. Where code pairs them by index,
		/// every add or remove has to be applied to each of them in the same order.
		/// </summary>
		[NonSerialized]
		internal List<bool> _indicatorVisibility = new List<bool>();
		/// <summary>
		/// _isRemovingIndicator has no [NonSerialized] attribute, so unlike the indicator lists
		/// around it, it is kept in the serialized state.
		/// </summary>
		internal bool _isRemovingIndicator;
		/// <summary>
		/// Seventeen numbered toggle buttons, _toolbarButton1 to _toolbarButton17, each excluded
		/// from serialization and null until assigned.
		/// </summary>
		[NonSerialized]
		internal ToggleButton _toolbarButton1;
		[NonSerialized]
		internal ToggleButton _toolbarButton2;
		[NonSerialized]
		internal ToggleButton _toolbarButton3;
		[NonSerialized]
		internal ToggleButton _toolbarButton4;
		[NonSerialized]
		internal ToggleButton _toolbarButton5;
		[NonSerialized]
		internal ToggleButton _toolbarButton6;
		[NonSerialized]
		internal ToggleButton _toolbarButton7;
		[NonSerialized]
		internal ToggleButton _toolbarButton8;
		[NonSerialized]
		internal ToggleButton _toolbarButton9;
		[NonSerialized]
		internal ToggleButton _toolbarButton10;
		[NonSerialized]
		internal ToggleButton _toolbarButton11;
		[NonSerialized]
		internal ToggleButton _toolbarButton12;
		[NonSerialized]
		internal ToggleButton _toolbarButton13;
		[NonSerialized]
		internal ToggleButton _toolbarButton14;
		[NonSerialized]
		internal ToggleButton _toolbarButton15;
		[NonSerialized]
		internal ToggleButton _toolbarButton16;
		[NonSerialized]
		internal ToggleButton _toolbarButton17;
		[NonSerialized]
		internal SymbolSearch _symbolSearch;
		[NonSerialized]
		internal SecurityInfo _securityInfo;
		/// <summary>
		/// _lastMousePosition is a Point struct, so before any assignment it holds (0, 0), not
		/// null.
		/// </summary>
		[NonSerialized]
		private System.Drawing.Point _lastMousePosition;
		[NonSerialized]
		private bool _mouseDown;
		/// <summary>
		/// True if drawing function has been previously selected by the user
		/// </summary>
		[NonSerialized]
		private bool _drawingToolSelected = false;
		/// <summary>
		/// _isPanning, _isDragging, _isZooming and _isResizing are separate flags rather than one
		/// mode value, so nothing in their types prevents more than one of them being true at once.
		/// </summary>
		[NonSerialized]
		private bool _isPanning;
		[NonSerialized]
		private bool _isDragging = false;
		[NonSerialized]
		private bool _isZooming = false;
		[NonSerialized]
		private bool _isResizing = false;
		/// <summary>
		/// Used for trackball in low/high mode
		/// </summary>
		[NonSerialized]
		private bool _trackballLowHigh;
		[NonSerialized]
		private bool _trackballActive;
		[NonSerialized]
		private bool _searchButtonActive = false;
		/// <summary>
		/// _searchBarVisible lacks [NonSerialized] while _searchButtonActive just above has it, so
		/// only the bar's visibility stays in the serialized state.
		/// </summary>
		private bool _searchBarVisible = false;
		[NonSerialized]
		private bool _isUpdating = false;
		/// <summary>
		/// _initialized is internal and starts false, so other types in the assembly can read it.
		/// </summary>
		[NonSerialized]
		internal bool _initialized = false;
		/// <summary>
		/// _timeScaleAxis is a second AxisX reference, kept apart from _xAxis.
		/// </summary>
		[NonSerialized]
		private AxisX _timeScaleAxis;

		/// <summary>
		/// _licenseInfo and lh carry no [NonSerialized] attribute and stay in the serialized state
		/// along with level and rlevel.
		/// </summary>
		private ElvaRo.Licensing.LicenseInfo _licenseInfo;
		private ElvaRo.Licensing.LicenseHandler lh;

		#endregion Fields

		/// <summary>
		/// Used to hold values used in toolbar setup
		/// </summary>
		internal int _Limiter;

		/// <summary>
		/// BasicIndicator, BasicDrawingTools and BasicBoth are arrays that are null until assigned,
		/// and they are not excluded from serialization.
		/// </summary>
		internal string[] BasicIndicator;

		internal string[] BasicDrawingTools;

		internal string[] BasicBoth;

		#region Private Fields

		/// <summary>
		/// _timeScaleBinsCount starts at 0 until it is set.
		/// </summary>
		private int _timeScaleBinsCount = 0;
		/// <summary>
		/// currentMin and currentMax start at 0 and 1, so before any update they describe a range
		/// of width 1 rather than an empty one.
		/// </summary>
		private double currentMin = 0;
		private double currentMax = 1;

		/// <summary>
		/// _dataCursor is internal even though it sits with the private fields, and it has no
		/// [NonSerialized] attribute.
		/// </summary>
		internal ElvaRo.WinForms.Trader.TradingDataCursors.DataCursor _dataCursor;

		/// <summary>
		/// Fields declared without an initializer, such as these update flags, start false. None of
		/// them is marked [NonSerialized].
		/// </summary>
		private bool updateDataCursor;
		private bool updateIndicatorPositions;
		private bool updateIndicatorAppearance;
		private bool updateFibonacciArcsX;
		private bool updatePanAmount;
		private bool _dataUpdated_new;
		private bool _skipPercentageAxisFormattedUpdate;
		private bool _gestureCancelProcessing;
		private bool usesMain;
		private bool chartButton;
		private bool _downsampled;
		/// <summary>
		/// Whether the time range bar is open (TimeRangeButtonClick and ShowToolbar keep it in step).
		/// </summary>
		private bool _timeRangeBarVisible;
		/// <summary>
		/// SetData's default currency and title: a value equal to it leaves the legend's one as it is.
		/// </summary>
		private const string notUsed = " ";
		// Set by SetData / YourData_Process / AddData, read nowhere.
		private bool _legendMode_ExternalData;
		/// <summary>
		/// _downsampleCount starts at 0 until set, alongside _downsampled, which starts false.
		/// </summary>
		private int _downsampleCount;
		// SetAppearance's flag: raised on the theme-only path so the next call (chart_ColorThemeChanged's) takes the full pass; that handler clears it.
		private bool isUpdatingColors;
		internal double symbolAutoInitial;
		/// <summary>
		/// DateTime is a struct, so _firstTime, _lastTime, _originDate and _undefinedDateTime all
		/// hold DateTime.MinValue until assigned. Comparing against _undefinedDateTime before it is
		/// set is the same as comparing against DateTime.MinValue.
		/// </summary>
		private DateTime _firstTime;
		private DateTime _lastTime;
		private DateTime _originDate;
		private DateTime _undefinedDateTime;
		// Nothing sets it, so the pan pass in Chart_Rendered always re-runs SetXAxisInterlaced.
		private bool timeScaleWasClicked;

		#endregion Private Fields

		/// <summary>
		/// The three ObservableCollection fields have no initializer, so they stay null until
		/// something assigns them, unlike the List fields above, which start empty.
		/// </summary>
		[NonSerialized]
		internal ObservableCollection<ElvaRo.WinForms.Trader.TechnicalIndicators.Indicator> _indicators;
		[NonSerialized]
		internal ObservableCollection<ElvaRo.WinForms.Trader.DrawingTools.DrawingTool> _drawingTools;
		[NonSerialized]
		internal ObservableCollection<ElvaRo.WinForms.Trader.SpecialCharts.Heatmap> _heatmaps;

		/// <summary>
		/// The chart settings below have no [NonSerialized] attribute, so they make up the
		/// serialized configuration of the control. Fields without an initializer start at their
		/// type's default, which is null, false, 0 or the enum value 0.
		/// </summary>
		internal string _chartName;
		internal bool _showToolbar;
		internal bool _showSearchButton;
		internal bool _showWeekNumbers;
		/// <summary>
		/// _showTimeLabels, _showSegmentSplitters and _showErrorMessages are set to false
		/// explicitly, which is the same value a bool field would have without an initializer.
		/// </summary>
		internal bool _showTimeLabels = false;
		internal bool _showSegmentSplitters = false;
		internal bool _showLatestValueLabels;
		internal bool _showErrorMessages = false;
		internal bool _axisOnright;
		internal ZoomPanMouseButtonAction _zoomPanLeftButtonAction;
		internal ZoomPanMouseButtonAction _zoomPanRightButtonAction;
		internal bool _zoomingEnabled;
		internal int _zoomToFitVerticalPadding;
		internal string _symbol;
		internal DataProvider _dataProvider;
		internal DataRequestType _dataRequestType;
		internal DataAggregationMode _aggregationMode;
		internal PriceChartType _priceChartType;
		internal AxisType _priceAxisType;
		/// <summary>
		/// _logarithmicBase is 0.0 until assigned, so it holds no usable base before that.
		/// </summary>
		internal double _logarithmicBase;
		internal ValueLabelType _latestCloseLabel;
		internal ClearDrawingTools _autoClearDrawingTools;
		internal bool _dataPacking;
		internal bool _limitOhlcDataToStackSegment;
		internal bool _trackOhlcData;

		#region Designer Fields

		/// <summary>
		/// components is the designer's container field and starts as null.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// The designer-declared panels, menus, menu items and buttons have no [NonSerialized]
		/// attribute, unlike the runtime toggle buttons and search controls above.
		/// </summary>
		private System.Windows.Forms.Panel TimeRangeBar;
		private System.Windows.Forms.Panel mainPanel;
		private MenuStrip ColorMenuStrip;
		private ToolStripMenuItem ColorMenu;
		private ToolStripMenuItem DarkItem;
		private ToolStripMenuItem WhiteItem;
		private ToolStripMenuItem TurquoiseItem;
		private ToolStripMenuItem AcidGreenItem;
		private ToolStripMenuItem RedItem;
		private ToolStripMenuItem YellowItem;
		private ToolStripMenuItem BlueItem;
		private ToolStripMenuItem SilverItem;
		private ToolStripMenuItem EmeraldItem;
		private ToolStripMenuItem PurpleItem;
		private MenuStrip ToolMenuStrip;
		private ToolStripMenuItem ToolMenu;
		private ToolStripMenuItem ArrowMenuItem;
		private ToolStripMenuItem CrossLineMenuItem;
		private ToolStripMenuItem CycleLinesMenuItem;
		private ToolStripMenuItem DateRangeMenuItem;
		private ToolStripMenuItem ElliotWaveMenuItem;
		private ToolStripMenuItem EllipseMenuItem;
		private ToolStripMenuItem FiboArcMenuItem;
		private ToolStripMenuItem FiboExtensionMenuItem;
		private ToolStripMenuItem FiboFanMenuItem;
		private ToolStripMenuItem FiboRetracementsMenuItem;
		private ToolStripMenuItem FiboTimeZonesMenuItem;
		private ToolStripMenuItem FlatTopBottomMenuItem;
		private ToolStripMenuItem FreehandAnnoMenuItem;
		private ToolStripMenuItem HeadAndShouldersMenuItem;
		private ToolStripMenuItem HorizontalLineMenuItem;
		private ToolStripMenuItem HorizontalRayMenuItem;
		private ToolStripMenuItem LinearRegressionMenuItem;
		private ToolStripMenuItem ParallelChannelMenuItem;
		private ToolStripMenuItem PitchforkMenuItem;
		private ToolStripMenuItem PlainTextMenuItem;
		private ToolStripMenuItem PriceRangeMenuItem;
		private ToolStripMenuItem RectangleMenuItem;
		private ToolStripMenuItem SineWaveMenuItem;
		private ToolStripMenuItem TextBoxMenuItem;
		private ToolStripMenuItem TrendLineMenuItem;
		private ToolStripMenuItem TriangleMenuItem;
		private ToolStripMenuItem VerticalLineMenuItem;
		private ToolStripMenuItem XABCDPatternMenuItem;
		private MenuStrip ChartTypeMenuStrip;
		private ToolStripMenuItem ChartTypeMenu;
		private ToolStripMenuItem CandleTypeMenuItem;
		private ToolStripMenuItem BarTypeMenuItem;
		private ToolStripMenuItem LineTypeMenuItem;
		private ToolStripMenuItem MountainTypeMenuItem;
		/// <summary>
		/// SearchButton is a standard Windows Forms Button, while TimeRangeButton at the end of
		/// this group is a ToggleButton like the numbered toolbar buttons.
		/// </summary>
		private System.Windows.Forms.Button SearchButton;
		private ToolStripMenuItem TurquoiseHexagonItem;
		private ToolStripMenuItem MagmaItem;
		private ToolStripMenuItem AurorasItem;
		private ToolStripMenuItem BrushedMetalItem;
		private ToolStripMenuItem RedCarbonItem;
		private ToolStripMenuItem PaperItem;
		private ToolStripMenuItem CyberSpaceItem;
		private ToolStripMenuItem WallItem;
		private MenuStrip IndicatorMenuStrip;
		private ToolStripMenuItem IndicatorMenu;
		private ToolStripMenuItem EnvelopesMenuItem;
		private ToolStripMenuItem BollingerMenuItem;
		private ToolStripMenuItem DonchianMenuItem;
		private ToolStripMenuItem FractalChaosBandsMenuItem;
		private ToolStripMenuItem HighLowBandsMenuItem;
		private ToolStripMenuItem KeltnerMenuItem;
		private ToolStripMenuItem MAEMenuItem;
		private ToolStripMenuItem PrimeNumberBandsMenuItem;
		private ToolStripMenuItem SEBMenuItem;
		private ToolStripMenuItem STARCMenuItem;
		private ToolStripMenuItem MovingAveragesMenuItem;
		private ToolStripMenuItem EMAMenuItem;
		private ToolStripMenuItem SMAMenuItem;
		private ToolStripMenuItem TMAMenuItem;
		private ToolStripMenuItem TSMAMenuItem;
		private ToolStripMenuItem VIDYAMenuItem;
		private ToolStripMenuItem VMAMenuItem;
		private ToolStripMenuItem VWMAMenuItem;
		private ToolStripMenuItem WMAMenuItem;
		private ToolStripMenuItem WWSMenuItem;
		private ToolStripMenuItem MoneyFlowOscMenuItem;
		private ToolStripMenuItem ADMenuItem;
		private ToolStripMenuItem CMFMenuItem;
		private ToolStripMenuItem ChaikinOscMenuItem;
		private ToolStripMenuItem EOMMenuItem;
		private ToolStripMenuItem EFIMenuItem;
		private ToolStripMenuItem KVOMenuItem;
		private ToolStripMenuItem MarketFacilitationMenuItem;
		private ToolStripMenuItem MoneyFlowIndexMenuItem;
		private ToolStripMenuItem NVIMenuItem;
		private ToolStripMenuItem OBVMenuItem;
		private ToolStripMenuItem PVIMenuItem;
		private ToolStripMenuItem PriceVolumeTrendMenuItem;
		private ToolStripMenuItem TradeVolumeIndexMenuItem;
		private ToolStripMenuItem TwiggsMoneyFlowMenuItem;
		private ToolStripMenuItem VolumeMenuItem;
		private ToolStripMenuItem VolumeOscMenuItem;
		private ToolStripMenuItem VROCMenuItem;
		private ToolStripMenuItem WADMenuItem;
		private ToolStripMenuItem WVADMenuItem;
		private ToolStripMenuItem PriceOscMenuItem;
		private ToolStripMenuItem AroonOscMenuItem;
		private ToolStripMenuItem AwesomeOscMenuItem;
		private ToolStripMenuItem BOPMenuItem;
		private ToolStripMenuItem CCIMenuItem;
		private ToolStripMenuItem COGMenuItem;
		private ToolStripMenuItem CFOMenuItem;
		private ToolStripMenuItem CMOMenuItem;
		private ToolStripMenuItem CoppockCurveMenuItem;
		private ToolStripMenuItem DPOMenuItem;
		private ToolStripMenuItem ElderRayIndexMenuItem;
		private ToolStripMenuItem ElderThermometerMenuItem;
		private ToolStripMenuItem FCOMenuItem;
		private ToolStripMenuItem IMIMenuItem;
		private ToolStripMenuItem MomentumOscMenuItem;
		private ToolStripMenuItem MACDMenuItem;
		private ToolStripMenuItem MACDCMenuItem;
		private ToolStripMenuItem PPOMenuItem;
		private ToolStripMenuItem PerformanceIndexMenuItem;
		private ToolStripMenuItem PGOMenuItem;
		private ToolStripMenuItem PNOMenuItem;
		private ToolStripMenuItem QStickMenuItem;
		private ToolStripMenuItem RainbowOscMenuItem;
		private ToolStripMenuItem ROCMenuItem;
		private ToolStripMenuItem RSIMenuItem;
		private ToolStripMenuItem SMIMenuItem;
		private ToolStripMenuItem StochasticOscMenuItem;
		private ToolStripMenuItem SmoothedStochasticMenuItem;
		private ToolStripMenuItem TSIMenuItem;
		private ToolStripMenuItem UOMenuItem;
		private ToolStripMenuItem UOSMenuItem;
		private ToolStripMenuItem WilliamsPRMenuItem;
		private ToolStripMenuItem StatisticsMenuItem;
		private ToolStripMenuItem CorrrelationCoeffMenuItem;
		private ToolStripMenuItem KurtosisMenuItem;
		private ToolStripMenuItem MedianPriceMenuItem;
		private ToolStripMenuItem SkewnessMenuItem;
		private ToolStripMenuItem StDeviationMenuItem;
		private ToolStripMenuItem StErrorMenuItem;
		private ToolStripMenuItem TypicalPriceMenuItem;
		private ToolStripMenuItem WeightedCloseMenuItem;
		private ToolStripMenuItem TrendMenuItem;
		private ToolStripMenuItem ASIMenuItem;
		private ToolStripMenuItem ADXMenuItem;
		private ToolStripMenuItem AroonMenuItem;
		private ToolStripMenuItem GAPOMenuItem;
		private ToolStripMenuItem IchimokuCloudMenuItem;
		private ToolStripMenuItem LinearRegMenuItem;
		private ToolStripMenuItem PSARMenuItem;
		private ToolStripMenuItem RandomWalkIndexMenuItem;
		private ToolStripMenuItem RAVIMenuItem;
		private ToolStripMenuItem STCMenuItem;
		private ToolStripMenuItem STCSMenuItem;
		private ToolStripMenuItem SQNTrendMenuItem;
		private ToolStripMenuItem SupertrendMenuItem;
		private ToolStripMenuItem SwingIndexMenuItem;
		private ToolStripMenuItem TRIXMenuItem;
		private ToolStripMenuItem VHFMenuItem;
		private ToolStripMenuItem VolatilityMenuItem;
		private ToolStripMenuItem ATRMenuItem;
		private ToolStripMenuItem ChaikinVolatilityMenuItem;
		private ToolStripMenuItem EhlerFisherTransMenuItem;
		private ToolStripMenuItem HighMinusLowMenuItem;
		private ToolStripMenuItem HistoricalVolatilityMenuItem;
		private ToolStripMenuItem MassIndexMenuItem;
		private ToolStripMenuItem ZValueMenuItem;
		private ToolStripMenuItem OtherMenuItem;
		private ToolStripMenuItem OpenInterestMenuItem;
		private ToggleButton TimeRangeButton;

		#endregion Designer Fields
	}
	#endregion TradingChart.cs
}
