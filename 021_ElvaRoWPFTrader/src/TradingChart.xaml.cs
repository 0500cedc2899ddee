/*
 * Holds the state of a sealed WPF trading-chart control derived from DataAwareControl. It keeps
 * the charting objects the control is built from (a LightningChart, an XY view, one X and two Y
 * axes, and stock, high-low and point-line series), along with arrays of pre-loaded, loaded and
 * historical bar data. It also keeps bookkeeping indices and timestamps and a set of boolean
 * flags. Most chart parts are internal, so other types in the same assembly can reach them
 * directly.
 */
using ElvaRo.Licensing;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Markers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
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
    public sealed partial class TradingChart : DataAwareControl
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

        internal ValueLabelLine gridLines;

        internal AnnotationXY infoAnnotation;

        /// <summary>
        /// Like every array field here, this starts as null until some code assigns it. The int
        /// index fields below start at zero.
        /// </summary>
        private OhlcData[] preLoadedData;

        private OhlcData[] loadedData;

        private DateTime[] dataDates;

        private double[] dataValues;

        private OhlcData[] tempLoaded;

        private bool hasUnlistedBars;

        private int unlistedBarsStartIndex;

        private OhlcData[] historicalBars;

        private DateTimeRange[] historicalDates;

        private double[] historicalValues;

        private int historicalFirstIndex;

        private int historicalLastIndex;

        private DateTime historicalStartingDate;

        internal Appearance color;

        private string activeSeriesType;

        /// <summary>
        /// These DateTime fields hold DateTime.MinValue until they are set.
        /// </summary>
        private DateTime lastClickedTime;
        internal DateTime firstTimestamp;

        internal DateTime lastTimestamp;

        /// <summary>
        /// Because this is a true constant, any check on it always takes the same branch.
        /// </summary>
        private const bool canScrollToFuture = true;

        private const double minPadding = 1.0;

        private const int DefaultNumberOfBars = 11;

        private const int MaxNumberOfBars = 15;

        internal bool showVolume;

        internal double maximumVolume;

        private bool firstTime;

        internal AppearanceSettings[] defaultAppearanceRed_Green;

        internal ToggleButton toggleButton;

        internal ElvaRo.WinForms.Trader.SecurityInfo SecurityInfo;

        internal List<ValueLabelLine> volumeGridLines;

        internal List<Indicator> mainIndicatorSeries;

        internal List<bool> split;

        /// <summary>
        /// This is written as System.Windows.Point because System.Drawing is also imported and
        /// declares its own Point, so the bare name would be ambiguous.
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
        /// The explicit false matches the default that every other non-constant bool field here
        /// already starts with.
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

        internal DataCursor dataCursor;

        /// <summary>
        /// Each ObservableCollection raises CollectionChanged on every add, remove or reset, so
        /// subscribers can track changes to indicators, drawing tools and heatmaps as they happen.
        /// </summary>
        internal ObservableCollection<Indicator> indicatorCollection;

        internal ObservableCollection<DrawingTool> drawingToolCollection;

        internal ObservableCollection<Heatmap> heatmapCollection;

        private bool _contentLoaded;
    }
}
