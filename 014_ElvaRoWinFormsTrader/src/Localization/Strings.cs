namespace ElvaRo.WinForms.Trader.Localization
{
    /// <summary>
    /// Texts that the chart shows: titles, menu captions and messages.
    /// </summary>
    internal static class Strings
    {
        // Messages
        internal static string UnsupportedFeature => "This feature is not supported by the current license.";
        internal static string IndicatorLimitFree => "The trial license supports only the basic indicators.";
        internal static string DrawingToolLimitFree => "The trial license supports only the basic drawing tools.";
        internal static string NoDataFound => "No data found";
        internal static string NoData => "No data";
        internal static string NoDataFoundWithRange => "No data found in the range ";
        internal static string NoDataFoundPan => "No data found between ";
        internal static string With => " and ";
        internal static string SetTimeIncorrect => "The time range is incorrect.";
        internal static string EndTimeBeforeStartTime => "The end time is before the start time.";
        internal static string OhlcDataOperation => "This operation needs OHLC data.";
        internal static string LoadingData => "Loading data...";
        internal static string InvalidCode => "Invalid code";
        internal static string GenerateSerial => "Generate a serial first";
        internal static string RemoveIndicatorConfirm1 => "Remove the indicator ";
        internal static string RemoveIndicatorConfirm2 => "?";

        // Chart and axis texts
        internal static string CandlestickChart => "Candlestick";
        internal static string BarChart => "Bar";
        internal static string LineChart => "Line";
        internal static string MountainChart => "Mountain";
        internal static string LOGARITHMIC => "LOGARITHMIC";
        internal static string CurrentPricePos => "Current price";
        internal static string CurrentPriceNeg => "Current price ";

        // Indicator titles
        internal static string EaseOfMovement => "Ease of Movement";
        internal static string EhlersFisherTransform => "Ehlers Fisher Transform";
        internal static string EhlersFisherSignal => "Signal";
        internal static string MassIndex => "Mass Index";
        internal static string MarketFacilityIndex => "Market Facilitation Index";
        internal static string Volume_Title => "Volume";
        internal static string VolumeRateOfChange_Title => "Volume Rate of Change";
        internal static string VolumeWeightedMovingAverage_Title => "Volume Weighted Moving Average";
        internal static string StringChaikinMoneyFlow => "Chaikin Money Flow";
        internal static string StringChaikinOscillator => "Chaikin Oscillator";
        internal static string TitleWeightedClose => "Weighted Close";
        internal static string TitleWeightedMovingAverage => "Weighted Moving Average";
        internal static string TitleWellesWilderSmoothingAverage => "Welles Wilder Smoothing Average";
        internal static string TitleWilliamsAccumulationDistribution => "Williams Accumulation/Distribution";
        internal static string GetSkewnessTitle() => "Skewness";
        internal static string GetSqnTitle() => "SQN Trend";

        // Menu captions of the WPF trader's menus (constants: its handlers switch on them). The chart
        // type and appearance texts are the ones ChangeChartTypeInternal and SetAppearance match the
        // menu headers against; the drawing tool texts are plain texts from the member names.
        internal const string chartType_CandleSticks = "Candlestick";
        internal const string chartType_Bars = "Bar";
        internal const string chartType_Line = "Line";
        internal const string chartType_Mountain = "Mountain";
        internal const string appearance_Theme6 = "Brushed Metal";
        internal const string appearance_Theme7 = "Red Carbon";
        internal const string appearance_Theme8 = "Paper";
        internal const string appearance_Theme9 = "CyberSpace";
        internal const string appearance_Theme10 = "Wall";
        internal const string appearance_Light = "User";
        internal const string appearance_Grey = "Magma";
        internal const string appearance_Black = "Dark";
        internal const string appearance_Dark = "Auroras";
        internal const string appearance_White = "White";
        internal const string appearance_Turquoise = "Turquoise";
        internal const string appearance_AcidGreen = "AcidGreen";
        internal const string appearance_Red = "Red";
        internal const string appearance_DeepYellow = "DeepYellow";
        internal const string appearance_Blue = "Blue";
        internal const string appearance_Silver = "Silver";
        internal const string appearance_Emerald = "Emerald";
        internal const string appearance_Purple = "Purple";
        internal const string menuitem_Arrow = "Arrow";
        internal const string menuitem_CrossLine = "Cross Line";
        internal const string menuitem_CycleLines = "Cycle Lines";
        internal const string menuitem_DateRange = "Date Range";
        internal const string menuitem_ElliotWave = "Elliot Wave";
        internal const string menuitem_Ellipse = "Ellipse";
        internal const string menuitem_FibonacciArc = "Fibonacci Arc";
        internal const string menuitem_FibonacciExtension = "Fibonacci Extension";
        internal const string menuitem_FibonacciFan = "Fibonacci Fan";
        internal const string menuitem_FibonacciRetracement = "Fibonacci Retracement";
        internal const string menuitem_FibonacciTimeZones = "Fibonacci Time Zones";
        internal const string menuitem_FlatTopBottom = "Flat Top Bottom";
        internal const string menuitem_FreehandAnnotation = "Freehand Annotation";
        internal const string menuitem_HeadAndShoulders = "Head And Shoulders";
        internal const string menuitem_HorizontalLine = "Horizontal Line";
        internal const string menuitem_HorizontalRay = "Horizontal Ray";
        internal const string menuitem_LinearRegressionChannel = "Linear Regression Channel";
        internal const string menuitem_ParallelChannel = "Parallel Channel";
        internal const string menuitem_Pitchfork = "Pitchfork";
        internal const string menuitem_PlainText = "Plain Text";
        internal const string menuitem_PriceRange = "Price Range";
        internal const string menuitem_Rectangle = "Rectangle";
        internal const string menuitem_SineWave = "Sine Wave";
        internal const string menuitem_TextBox = "Text Box";
        internal const string menuitem_TrendLine = "Trend Line";
        internal const string menuitem_Triangle = "Triangle";
        internal const string menuitem_VerticalLine = "Vertical Line";
        internal const string menuitem_XABCDPattern = "XABCDPattern";
    }
}
