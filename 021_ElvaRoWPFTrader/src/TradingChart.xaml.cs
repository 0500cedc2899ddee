using ElvaRo.Licensing;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Markers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Trader.DetailedControls;
using ElvaRo.WPF.Trader.DrawingTools;
using ElvaRo.WPF.Trader.SpecialCharts;
using ElvaRo.WPF.Trader.TechnicalIndicators;
using ElvaRo.WPF.Trader.TradingDataCursors;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace ElvaRo.WPF.Trader
{
    [ToolboxBitmap(typeof(TradingChart), "TradingChart.bmp")]
    [DesignTimeVisible(true)]
    [ToolboxItem(typeof(TradingChart))]
    public sealed partial class TradingChart : DataAwareControl, IComponentConnector
    {
        private LicenseLevel licenseLevel;

        private LightningChart LightningChart1;

        internal ViewXY ViewXY1;

        internal AxisX xAxisMain;

        internal AxisY yAxisMain;

        internal AxisY yAxisSecond;

        internal StockSeries stockSeries;

        private HighLowSeries HighLow;

        private PointLineSeries pointLineSeriesNoExchangeData;

        internal lhjob gridLines;

        internal AnnotationXY infoAnnotation;

        /// <summary>
        /// These arrays are null until data is loaded. Code that reads them must not assume they
        /// are non-empty.
        /// </summary>
        private OhlcData[] preLoadedData;

        private OhlcData[] loadedData;

        private DateTime[] dataDates;

        private double[] dataValues;

        private OhlcData[] tempLoaded;

        private bool hasUnlistedBars;

        private int unlistedBarsStartIndex;

        /// <summary>
        /// The historical arrays are null until filled, and the first and last index fields start
        /// at 0.
        /// </summary>
        private OhlcData[] historicalBars;

        private DateTimeRange[] historicalDates;

        private double[] historicalValues;

        /// <summary>
        /// This is 0 by default, so it reads as a valid index even before any historical data
        /// exists.
        /// </summary>
        private int historicalFirstIndex;

        private int historicalLastIndex;

        private DateTime historicalStartingDate;

        internal Appearance color;

        private string activeSeriesType;

        /// <summary>
        /// A DateTime field starts as DateTime.MinValue until it is first assigned. Code that
        /// compares against it sees that value before the first click.
        /// </summary>
        private DateTime lastClickedTime;
        /// <summary>
        /// This starts as DateTime.MinValue until set, just like lastTimestamp.
        /// </summary>
        internal DateTime firstTimestamp;

        internal DateTime lastTimestamp;

        /// <summary>
        /// Being const, this value is fixed when the class is built. Any branch that tests it
        /// always goes the same way at run time.
        /// </summary>
        private const bool canScrollToFuture = true;

        private const double minPadding = 1.0;

        /// <summary>
        /// The default bar count of 11 stays below the maximum of 15. Keep that order if either
        /// value changes.
        /// </summary>
        private const int DefaultNumberOfBars = 11;

        /// <summary>
        /// This is the upper limit that the default of 11 is measured against.
        /// </summary>
        private const int MaxNumberOfBars = 15;

        internal bool showVolume;

        internal double maximumVolume;

        private bool firstTime;

        internal AppearanceSettings[] defaultAppearanceRed_Green;

        internal ToggleButton toggleButton;

        /// <summary>
        /// Fully qualified because the field has the same name as its type, and a bare name here
        /// would resolve to the member rather than the type.
        /// </summary>
        internal ElvaRo.WPF.Trader.SecurityInfo SecurityInfo;

        /// <summary>
        /// These lists and the indicator list are null until assigned, so adding to them before
        /// setup throws.
        /// </summary>
        internal List<lhjob> volumeGridLines;

        internal List<Indicator> mainIndicatorSeries;

        internal List<bool> split;

        /// <summary>
        /// Fully qualified because System.Drawing is also imported and has its own Point, so a bare
        /// Point would be ambiguous.
        /// </summary>
        private System.Windows.Point lastBarDragPoint;

        private bool offlineSymbol;

        private bool chartLoadedOk;

        private bool yAxisIsAutoFitting;

        private bool hasPriceData;

        private bool fetchedAllHistoricalBars;

        private bool dataLoadingInProgress;

        private bool autorangeStateBeforeStart;

        private bool restoreShiftForReDrawingBars;

        /// <summary>
        /// This starts false explicitly, so indicators are not drawn until something enables it.
        /// </summary>
        private bool allowDrawingIndicators = false;

        private bool zoomedTowardsPresent;

        private bool dragOnYAxis;

        private bool autoScroll;

        private bool stopAutoScroll;
        private bool yAxisAutoFitBackgroundUpdate;

        private bool isUpdating;

        internal bool isInitialized;

        private AxisX settingTimeAxis;

        private ElvaRo.Licensing.LicenseInfo licensing;

        private ElvaRo.Licensing.LicenseHandler hndlrLicensing;

        internal int initialBarCount;

        internal string[] instrumentNames;

        internal string[] instrumentSymbols;

        internal string[] instrumentExchanges;

        private int selectedInstrument;

        private double selectedPointTemp;

        private double selectedPoint;

        /// <summary>
        /// A delegate field is null until a handler is attached, so code that raises it has to
        /// check for null or use ?.Invoke.
        /// </summary>
        private TradingChart.OhlcDataModifiedEventHandler OhlcDataModified;

        internal DataCursor dataCursor;

        /// <summary>
        /// ObservableCollection raises change notifications on every add and remove. WPF bindings
        /// expect these changes on the UI thread, because the collection is not thread-safe.
        /// </summary>
        internal ObservableCollection<Indicator> indicatorCollection;

        /// <summary>
        /// The same threading rule applies to the drawing tool collection.
        /// </summary>
        internal ObservableCollection<DrawingTool> drawingToolCollection;

        /// <summary>
        /// The same threading rule applies to the heatmap collection.
        /// </summary>
        internal ObservableCollection<Heatmap> heatmapCollection;

        internal System.Windows.Controls.Grid MainGrid;

        internal System.Windows.Controls.Grid SettingsGrid;

        internal Button SearchButton;

        internal Button TimeRangeButton;

        internal System.Windows.Controls.Menu indicatorMenu;

        internal MenuItem mainIndicatorItem;

        internal MenuItem _BollingerBand;

        internal MenuItem _DonchianChannels;

        internal MenuItem _FractalChaosBands;

        internal MenuItem _HighLowBands;

        internal MenuItem _KeltnerChannels;

        internal MenuItem _MovingAverageEnvelopes;

        internal MenuItem _PrimeNumberBands;

        internal MenuItem _StandardErrorBands;

        internal MenuItem _STARC;

        internal MenuItem _ExponentialMovingAverage;

        internal MenuItem _SimpleMovingAverage;

        internal MenuItem _TriangularMovingAverage;

        internal MenuItem _TSMA;

        internal MenuItem _VIDYA;

        internal MenuItem _VariableMovingAverage;

        internal MenuItem _VWMA;

        internal MenuItem _WeightedMovingAverage;

        internal MenuItem _WWS;

        internal MenuItem _AccumulationDistribution;

        internal MenuItem _ChaikinMoneyFlow;

        internal MenuItem _ChaikinOscillator;

        internal MenuItem _EaseofMovement;

        internal MenuItem _EldersForceIndex;

        internal MenuItem _KlingerVolumeOscillator;

        internal MenuItem _MarketFacilitationIndex;

        internal MenuItem _MoneyFlowIndex;

        internal MenuItem _NegativeVolumeIndex;

        internal MenuItem _OnBalanceVolume;

        internal MenuItem _PositiveVolumeIndex;

        internal MenuItem _PriceVolumeTrend;

        internal MenuItem _TradeVolumeIndex;

        internal MenuItem _TwiggsMoneyFlow;

        internal MenuItem _Volume;

        internal MenuItem _VolumeOscillator;

        internal MenuItem _VolumeRateofChange;

        internal MenuItem _WilliamsAD;

        internal MenuItem _WVAD;

        internal MenuItem _AroonOscillator;

        internal MenuItem _AwesomeOscillator;

        internal MenuItem _BalanceofPower;

        internal MenuItem _CommodityChannelIndex;

        internal MenuItem _CenterofGravity;

        internal MenuItem _ChandeForecastOscillator;

        internal MenuItem _ChandeMomentumOscillator;

        internal MenuItem _CoppockCurve;

        internal MenuItem _DetrendedPriceOscillator;

        internal MenuItem _ElderRayIndex;

        internal MenuItem _ElderThermometerCustom;

        internal MenuItem _FractalChaosOscillator;

        internal MenuItem _IntradayMomentumIndex;

        internal MenuItem _MACD;

        internal MenuItem _MACDCustom;

        internal MenuItem _MomentumOscillator;

        internal MenuItem _PercentagePriceOscillator;

        internal MenuItem _PerformanceIndex;

        internal MenuItem _PrettyGoodOscillator;

        internal MenuItem _PrimeNumberOscillator;

        internal MenuItem _QStick;

        internal MenuItem _RainbowOscillator;

        internal MenuItem _RateofChange;

        internal MenuItem _RelativeStrengthIndex;

        internal MenuItem _StochasticMomentumIndex;

        internal MenuItem _StochasticOscillator;

        internal MenuItem _SmoothedStochastic;

        internal MenuItem _TrueStrengthIndex;

        internal MenuItem _UltimateOscillator;

        internal MenuItem _UltimateOscillatorST;

        internal MenuItem _WilliamsPercentRange;

        internal MenuItem _CorrelationCoefficient;

        internal MenuItem _Kurtosis;

        internal MenuItem _MedianPrice;

        internal MenuItem _Skewness;

        internal MenuItem _StandardDeviation;

        internal MenuItem _StandardError;

        internal MenuItem _TypicalPrice;

        internal MenuItem _WeightedClose;

        internal MenuItem _AccumulativeSwingIndex;

        internal MenuItem _AverageDirectionalIndex;

        internal MenuItem _Aroon;

        internal MenuItem _GopalakrishnanRangeIndex;

        internal MenuItem _IchimokuCloud;

        internal MenuItem _LinearRegression;

        internal MenuItem _ParabolicSAR;

        internal MenuItem _RandomWalkIndex;

        internal MenuItem _RAVI;

        internal MenuItem _SchaffTrendCycle;

        internal MenuItem _SchaffTrendCycleSignal;

        internal MenuItem _SQNTrend;

        internal MenuItem _Supertrend;

        internal MenuItem _SwingIndex;

        internal MenuItem _TripleExponentialAverage;

        internal MenuItem _VerticalHorizontalFilter;

        internal MenuItem _AverageTrueRange;

        internal MenuItem _ChaikinVolatility;

        internal MenuItem _EhlerFisherTransform;

        internal MenuItem _HighMinusLow;

        internal MenuItem _HistoricalVolatilityIndex;

        internal MenuItem _MassIndex;

        internal MenuItem _ZValue;

        internal MenuItem _OpenInterest;

        internal System.Windows.Controls.Menu drawingToolMenu;

        internal MenuItem mainItem;

        internal MenuItem _Arrow;

        internal MenuItem _CrossLine;

        internal MenuItem _CycleLines;

        internal MenuItem _DateRange;

        internal MenuItem _ElliotWave;

        internal MenuItem _Ellipse;

        internal MenuItem _FibonacciArc;

        internal MenuItem _FibonacciExtension;

        internal MenuItem _FibonacciFan;

        internal MenuItem _FibonacciRetracements;

        internal MenuItem _FibonacciTimeZones;

        internal MenuItem _FlatTopBottom;

        internal MenuItem _FreehandAnnotation;

        internal MenuItem _HeadandShoulders;

        internal MenuItem _HorizontalLine;

        internal MenuItem _HorizontalRay;

        internal MenuItem _LinearRegressionD;

        internal MenuItem _ParallelChannel;

        internal MenuItem _Pitchfork;

        internal MenuItem _PlainText;

        internal MenuItem _PriceRange;

        internal MenuItem _Rectangle;

        internal MenuItem _SineWave;

        internal MenuItem _TextBox;

        internal MenuItem _TrendLine;

        internal MenuItem _Triangle;

        internal MenuItem _VerticalLine;

        internal MenuItem _XABCDPattern;

        internal System.Windows.Controls.Menu ChartTypeMenu;

        internal MenuItem ChartTypeItem;

        internal System.Windows.Controls.Menu SettingsMenu;

        internal MenuItem settingsItem;

        internal System.Windows.Controls.Grid ChartGrid;

        internal TextBlock WrongLicense;

        internal Button ShowToolbarButton;

        internal SymbolSearch symbolSearch;

        internal System.Windows.Controls.StackPanel TimeRangeBar;

        internal ToggleButton ButtonRange50Y;

        internal ToggleButton ButtonRange20Y;

        internal ToggleButton ButtonRange10Y;

        internal ToggleButton ButtonRange5Y;

        internal ToggleButton ButtonRange3Y;

        internal ToggleButton ButtonRange1Y;

        internal ToggleButton ButtonRange3M;

        internal ToggleButton ButtonRange1M;

        internal ToggleButton ButtonRange10D;

        internal ToggleButton ButtonRange5D;

        internal ToggleButton ButtonRange1D;

        internal ToggleButton ButtonRange12H;

        internal ToggleButton ButtonRange3H;

        internal ToggleButton ButtonRange1H;

        internal ToggleButton ButtonRange10m;

        internal ToggleButton ButtonRange1m;

        /// <summary>
        /// This guards so that the XAML content connects only once per instance, even if
        /// InitializeComponent is called again.
        /// </summary>
        private bool _contentLoaded;
    }
}
