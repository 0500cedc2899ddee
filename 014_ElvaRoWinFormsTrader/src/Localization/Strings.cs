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

        // Texts that the WPF trader's indicators and drawing tools name. Dependency property
        // names are the properties' own names; the rest are plain texts made from the member names.
        internal const string CalculateFromDatasourceErr = "This indicator takes no data source.";
        internal const string Color = "Color";
        internal const string CoppockCurve = "Coppock Curve";
        internal const string Coppock_PeriodCountROCLong = "PeriodCountROCLong";
        internal const string Coppock_PeriodCountROCShort = "PeriodCountROCShort";
        internal const string DivSliderTitle = "DivSliderTitle";
        internal const string DivSliderTitleHover = "DivSliderTitleHover";
        internal const string EventMarker1Text = "EventMarker1Text";
        internal const string EventMarker2Text = "EventMarker2Text";
        internal const string EventMarker3Text = "EventMarker3Text";
        internal const string EventMarker4Text = "EventMarker4Text";
        internal const string EventMarker5Text = "EventMarker5Text";
        internal const string EventMarker6Text = "EventMarker6Text";
        internal const string EventMarker7Text = "EventMarker7Text";
        internal const string EventMarker8Text = "EventMarker8Text";
        internal const string EventMarker9Text = "EventMarker9Text";
        internal const string EventMarker_0_0p = "0.0%";
        internal const string EventMarker_38_2p = "38.2%";
        internal const string EventMarker_50p = "50%";
        internal const string EventMarker_61_8p = "61.8%";
        internal const string ExceptionSourceCircularReference = "The source would make a circular reference.";
        internal const string ExponentialMovingAverage = "Exponential Moving Average";
        internal const string ExtendLinesPropertyName = "ExtendLines";
        internal const string FillEnabled = "FillEnabled";
        internal const string FillEnabledPropertyName = "FillEnabled";
        internal const string Histogram = "Histogram";
        internal const string HistogramColor1 = "HistogramColor1";
        internal const string HistogramColor2 = "HistogramColor2";
        internal const string HistogramTitle1 = "HistogramTitle1";
        internal const string HistogramTitle2 = "HistogramTitle2";
        internal const string HistogramWidth1 = "HistogramWidth1";
        internal const string HistogramWidth2 = "HistogramWidth2";
        internal const string HistogramsStacked = "HistogramsStacked";
        internal const string Hundred = "100";
        internal const string ID = "ID";
        internal const string Indicator = "Indicator";
        internal const string IndicatorTitle_RAVI = "Range Action Verification Index";
        internal const string IndicatorTitle_ROC = "Rate of Change";
        internal const string Indicator_LimitYToStackSegment = "LimitYToStackSegment";
        internal const string Indicator_LineColor = "LineColor";
        internal const string Indicator_LineWidth = "LineWidth";
        internal const string LabelColor = "LabelColor";
        internal const string LabelColorPropertyName = "LabelColor";
        internal const string LabelDistance = "LabelDistance";
        internal const string LabelDistancePropertyName = "LabelDistance";
        internal const string Level100Percent = "100%";
        internal const string Level38_2Percent = "38.2%";
        internal const string Level50Percent = "50%";
        internal const string Level61_8Percent = "61.8%";
        internal const string LimitYToStackSegment = "LimitYToStackSegment";
        internal const string LimitYToStackSegmentPropertyName = "LimitYToStackSegment";
        internal const string LineColor = "LineColor";
        internal const string LineColorPropertyName = "LineColor";
        internal const string LineIndicator = "Line";
        internal const string LineSeriesTitle = "LineSeriesTitle";
        internal const string LineWidth = "LineWidth";
        internal const string LineWidthPropertyName = "LineWidth";
        internal const string LongLabel_ZeroLeve2 = "LongLabel_ZeroLeve2";
        internal const string Magnetic = "Magnetic";
        internal const string MagneticPropertyName = "Magnetic";
        internal const string MinusHundred = "-100";
        internal const string MoneyflowIndex = "Money Flow Index";
        internal const string MovingAverageIndicator_PeriodCount = "PeriodCountWMA";
        internal const string MovingAverageTitle = "Moving Average";
        internal const string NumberFormat = "0.00";
        internal const string OscillatorLevel = "OscillatorLevel";
        internal const string OverboughtColor = "OverboughtColor";
        internal const string OverboughtRange = "OverboughtRange";
        internal const string OversoldColor = "OversoldColor";
        internal const string OversoldRange = "OversoldRange";
        internal const string PeriodCount = "PeriodCount";
        internal const string Position_0 = "0";
        internal const string Position_0_236 = "0.236";
        internal const string Position_0_382 = "0.382";
        internal const string Position_0_5 = "0.5";
        internal const string Position_0_618 = "0.618";
        internal const string Position_0_786 = "0.786";
        internal const string Position_1 = "1";
        internal const string Position_1_618 = "1.618";
        internal const string Position_2_618 = "2.618";
        internal const string RWIHigh = "RWIHighColor";
        internal const string RWILow = "RWILowColor";
        internal const string ShowPricesPropertyName = "ShowPrices";
        internal const string SignalLevelTooltip = "SignalLevelTooltip";
        internal const string StochasticMomentumIndexTitle = "Stochastic Momentum Index";
        internal const string StrLN641 = "StrLN641";
        internal const string TAG1 = "TAG1";
        internal const string TAG2 = "TAG2";
        internal const string TAG3 = "TAG3";
        internal const string TAG4 = "TAG4";
        internal const string Title = "Title";
        internal const string TwoHistogramsAndLineIndicator = "Two Histograms and Line";
        internal const string ValueLabelStyle = "ValueLabelStyle";

        // Indicator titles and line names (plain texts from the member names)
        internal const string IchimokuCloudTitle = "Ichimoku Cloud";
        internal const string IchimokuCloudName = "Ichimoku Cloud";
        internal const string TenkanSenName = "Tenkan-sen";
        internal const string KijunSenName = "Kijun-sen";
        internal const string SenkouSpanAName = "Senkou Span A";
        internal const string SenkouSpanBName = "Senkou Span B";
        internal const string ChikouSpanName = "Chikou Span";
        internal const string OpenInterest = "Open Interest";
        internal const string Overbought = "Overbought";
        internal const string Oversold = "Oversold";
        internal const string RelativeStrengthIndex = "Relative Strength Index";
        internal const string VIDYA = "VIDYA";
        internal const string VerticalHorizontalFilter = "Vertical Horizontal Filter";
        internal const string Volume = "Volume";
        internal const string Indicator_Performance_index = "Performance Index";
        internal const string Indicator_Positive_volume_index = "Positive Volume Index";
        internal const string Indicator_Pretty_good_oscillator = "Pretty Good Oscillator";
    }
}
