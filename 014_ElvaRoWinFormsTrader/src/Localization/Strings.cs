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
    }
}
