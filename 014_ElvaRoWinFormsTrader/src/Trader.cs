/*
 * Declares the enumerations and small value types that describe chart time resolutions, index and
 * date ranges, drag states, legend items, data sources and drawing options. Several enums give one
 * underlying value more than one name, so a test against an alias matches its base member. The two
 * [Flags] enums are bit sets meant to be combined with bitwise OR. Each struct is a plain field
 * holder with no checks.
 */
using System;
using System.Drawing;

/// <summary>
/// Members run from the shortest interval to the longest, so ordering comparisons follow interval
/// length; the default value, 0, is Minute.
/// </summary>
internal enum TimeResolution
{
    Minute,
    FiveMinutes,
    FifteenMinutes,
    ThirtyMinutes,
    Hour,
    FourHours,
    Day,
    Week,
    Month,
    Quarter,
    Year
}

internal struct IndexHolder
{
    internal int Index;
}

/// <summary>
/// Nothing here keeps the first, visible and last times in order; a default instance holds
/// DateTime.MinValue and index 0 throughout.
/// </summary>
internal struct DateRangeInfo
{
    internal DateTime FirstTime;
    internal int FirstIndex;
    internal DateTime FirstVisibleTime;
    internal DateTime LastVisibleTime;
    internal int LastIndex;
    internal DateTime LastTime;
}

internal enum MouseDragState
{
    None,
    Started,
    Dragging
}

internal interface ILegendItem
{
    void SetLineWidth(float width);
    float GetLineWidth();
    void SetColor(Color color, string name);
    bool IsVisible();
    ElvaRo.WinForms.Trader.VisualObject GetOwner();
}

/// <summary>
/// No rule ties First to Last, so code that reads a range must not assume First &lt;= Last.
/// </summary>
internal struct IndexRange
{
    public int First;
    public int Last;
}

namespace ElvaRo.WinForms.Trader
{
    public enum Appearance
    {
        TurquoiseHexagon,
        Magma,
        Auroras,
        BrushedMetal,
        RedCarbon,
        Paper,
        CyberSpace,
        Wall,
        Dark,
        White,
        Turquoise,
        AcidGreen,
        Red,
        DeepYellow,
        Blue,
        Silver,
        Emerald,
        Purple
    }

    public enum ArrowType
    {
        UpArrow,
        DownArrow,
        LeftArrow,
        RightArrow
    }

    /// <summary>
    /// Because Linear and Price share the value 0, Enum.ToString on that value may print either
    /// name.
    /// </summary>
    public enum AxisType
    {
        Price,
        Percentage,
        Logarithmic,
        Linear = Price, // alias: the linear price axis
    }

    public enum BollingerBandFillType
    {
        None,
        Solid,
        Empty = None, // alias: no fill
    }

    /// <summary>
    /// Value 0, and so the default, is NewDataAndTimeRange; Yes and EnabledForTimeRange are that
    /// same value.
    /// </summary>
    public enum ClearDrawingTools
    {
        NewDataAndTimeRange,
        NewData,
        None,
        Yes = NewDataAndTimeRange, // alias: clears on a new time range
        EnabledForTimeRange = NewDataAndTimeRange, // alias: clears on a range change
    }

    /// <summary>
    /// The default, 0, means no aggregation under three names; only Auto, value 1, differs.
    /// </summary>
    public enum DataAggregationMode
    {
        None,
        Auto,
        Fixed = None, // alias: no aggregation, the data's own interval
        Off = None, // alias: no aggregation
    }

    public enum DataFetchStatus
    {
        OK,
        ConnectionError,
        TooShortData,
        DataContainsErrorMessage,
        WebException
    }
    
    /// <summary>
    /// Values do not line up with DataFetchStatus: TooShortData is 1 here but 2 there, so
    /// converting between the two by casting changes the meaning.
    /// </summary>
    public enum DataParseStatus
    {
        OK,
        TooShortData,
        DataContainsErrorMessage

    }

    public enum DataProvider
    {
        MarketStack,
        WorldTradingData,
        AlphaVantage,
        UserDefined,
        TwelveData, // named by the licence-setting check; no provider is implemented for it
        InteractiveBrokers = TwelveData, // alias: tested by the DataProvider setter
    }

    public enum DataRequestType
    {
        Json,
        Csv
    }

    public struct DateTimeRange
    {
        public DateTime Begin;
        public DateTime End;
    }

    /// <summary>
    /// There is no zero member, so an empty set prints as 0; Appearance | Calculations is 3.
    /// </summary>
    [Flags]
    public enum DrawingToolsUpdateFlags
    {
        Appearance = 1 << 0,
        Calculations = 1 << 1
    }

    public enum ElliotWaveType
    {
        ElliotWave,
        ImpulseWave,
        TriangleWave,
        TripleComboWave,
        CorrectionWave,
        DoubleComboWave,
        ZigZagWave = ElliotWave, // alias: tested for the drawing tool's 7th control point
    }

    [Flags]
    public enum IndicatorUpdateFlags
    {
        Appearance = 1 << 0,
        Data = 1 << 1,
    }

    public enum LinearRegressionChannelType
    {
        StandardDeviations,
        RaffChannel,
        Line
    }

    /// <summary>
    /// The default value, 0, is ExponentialMovingAverage, not None, which is 1.
    /// </summary>
    public enum MovingAverageType
    {
        ExponentialMovingAverage,
        None,
        SimpleMovingAverage,
        TimeSeriesMovingAverage,
        TriangularMovingAverage,
        VariableMovingAverage,
        VIDYA,
        VolumeWeightedMovingAverage,
        WeightedMovingAverage,
        WellesWilderSmoothing
    }
    public enum OhlcField
    {
        Open,
        High,
        Low,
        Close,
        Volume,
        OpenInterest
    }

    /// <summary>
    /// Its values 0 to 3 match Open to Close in OhlcField, so a cast between the two keeps the
    /// field.
    /// </summary>
    public enum PriceChartOhlcField
    {
        Open,
        High,
        Low,
        Close
    }

    /// <summary>
    /// Four extra names all equal 0, so any of them selects candlesticks.
    /// </summary>
    public enum PriceChartType
    {
        CandleSticks,
        Bars,
        Line,
        Mountain,
        Candlestick = CandleSticks, // alias: other spelling
        Candle = CandleSticks, // alias: other spelling
        CandleStick = CandleSticks, // alias: candle drawing of the second symbol
        HighLowBar = CandleSticks, // alias: tested in the OpenInterest pass
    }

    public enum ValueLabelType
    {
        LabelAndLine,
        Label,
        Line,
        Hidden
    }

    public struct VerticalBarsStat
    {
        public double FirstX, LastX;
        public int    Count;
    }

    public enum ZoomPanMouseButtonAction
    {
        None,
        Pan,
        Zoom
    }
}
