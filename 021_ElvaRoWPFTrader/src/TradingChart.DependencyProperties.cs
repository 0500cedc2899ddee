/*
 * Registers the TradingChart's dependency properties, each with a default value and a change
 * callback, and handles the results of security lookups and OHLC data loads. Security arrays are
 * matched against the current Symbol to set SecurityInfo. Loaded bars are handed to
 * ValidateAndLoadTradingData, which moves onto the dispatcher thread, stores them in tempLoaded
 * and rebuilds the chart through SetData for the range between firstTimestamp and lastTimestamp.
 * Error texts go through ShowLicenseError, either instead of loading or, for one specific
 * free-tier message, alongside it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader
{
    public sealed partial class TradingChart : DataAwareControl
    {
        /// <summary>
        /// The delegate takes no parameters, so handlers receive neither a sender nor event
        /// arguments, unlike the standard EventHandler shape.
        /// </summary>
        public delegate void OhlcDataModifiedEventHandler();

        /// <summary>
        /// Because this field is static, one value is shared by every TradingChart instance.
        /// </summary>
        private static string _emptyText = string.Empty;

        /// <summary>
        /// WPF invokes a PropertyChangedCallback only when the effective value actually changes, so
        /// assigning the same chart name again does not run ChartNamePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ChartNameProperty = DependencyProperty.Register(
            nameof(ChartName),
            typeof(string),
            typeof(TradingChart),
            new PropertyMetadata("", ChartNamePropertyChanged));

        /// <summary>
        /// The toolbar is shown by default, while ShowSearchButton further down defaults to false,
        /// making it the one display flag here that starts off.
        /// </summary>
        public static readonly DependencyProperty ShowToolbarProperty = DependencyProperty.Register(
            nameof(ShowToolbar),
            typeof(bool),
            typeof(TradingChart),
            new PropertyMetadata(true, ShowToolbarPropertyChanged));
        public static readonly DependencyProperty ShowSearchButtonProperty = DependencyProperty.Register(
            nameof(ShowSearchButton),
            typeof(bool),
            typeof(TradingChart),
            new PropertyMetadata(false, ShowSearchButtonPropertyChanged));
        public static readonly DependencyProperty ShowWeekNumbersProperty = DependencyProperty.Register(
            nameof(ShowWeekNumbers),
            typeof(bool),
            typeof(TradingChart),
            new PropertyMetadata(true, ShowWeekNumbersPropertyChanged));
        public static readonly DependencyProperty ShowTimeLabelsProperty = DependencyProperty.Register(
            nameof(ShowTimeLabels),
            typeof(bool),
            typeof(TradingChart),
            new PropertyMetadata(true, ShowTimeLabelsPropertyChanged));
        public static readonly DependencyProperty ShowSegmentSplittersProperty = DependencyProperty.Register(
            nameof(ShowSegmentSplitters),
            typeof(bool),
            typeof(TradingChart),
            new PropertyMetadata(true, ShowSegmentSplittersPropertyChanged));
        public static readonly DependencyProperty ShowLatestValueLabelsProperty = DependencyProperty.Register(
            nameof(ShowLatestValueLabels),
            typeof(bool),
            typeof(TradingChart),
            new PropertyMetadata(true, ShowLatestValueLabelsPropertyChanged));
        public static readonly DependencyProperty ShowErrorMessagesProperty = DependencyProperty.Register(
            nameof(ShowErrorMessages),
            typeof(bool),
            typeof(TradingChart),
            new PropertyMetadata(true, ShowErrorMessagesPropertyChanged));
        /// <summary>
        /// The price axis is placed on the right by default.
        /// </summary>
        public static readonly DependencyProperty AxisOnRightProperty = DependencyProperty.Register(
            nameof(AxisOnRight),
            typeof(bool),
            typeof(TradingChart),
            new PropertyMetadata(true, AxisOnRightPropertyChanged));

        /// <summary>
        /// By default the left mouse button zooms and the right button pans. Each button has its
        /// own property, so both can be set to the same action independently.
        /// </summary>
        public static readonly DependencyProperty ZoomPanLeftButtonActionProperty = DependencyProperty.Register(
            nameof(ZoomPanLeftButtonAction),
            typeof(ZoomPanMouseButtonAction),
            typeof(TradingChart),
            new PropertyMetadata(ZoomPanMouseButtonAction.Zoom,
                ZoomPanLeftButtonPropertyChanged));
        public static readonly DependencyProperty ZoomPanRightButtonActionProperty = DependencyProperty.Register(
            nameof(ZoomPanRightButtonAction),
            typeof(ZoomPanMouseButtonAction),
            typeof(TradingChart),
            new PropertyMetadata(ZoomPanMouseButtonAction.Pan,
                ZoomPanRightButtonPropertyChanged));
        /// <summary>
        /// Zooming starts enabled, and ZoomingEnabledPropertyChanged is called only when this flag
        /// actually flips.
        /// </summary>
        public static readonly DependencyProperty ZoomingEnabledProperty = DependencyProperty.Register(
            nameof(ZoomingEnabled),
            typeof(bool),
            typeof(TradingChart),
            new PropertyMetadata(true,
                ZoomingEnabledPropertyChanged));
        /// <summary>
        /// No ValidateValueCallback is registered, so the property system itself accepts any int
        /// here, including negative values; the default of 0 means no extra vertical padding.
        /// </summary>
        public static readonly DependencyProperty ZoomToFitVerticalPaddingProperty = DependencyProperty.Register(
            nameof(ZoomToFitVerticalPadding),
            typeof(int),
            typeof(TradingChart),
            new PropertyMetadata(0,
                ZoomToFitVerticalPaddingPropertyChanged));

        /// <summary>
        /// The default symbol "SPY" is the value that OnSecuritiesReceived and OnSymbolsReceived
        /// compare against. Because string == is ordinal and case-sensitive, "spy" would not match
        /// "SPY".
        /// </summary>
        public static readonly DependencyProperty SymbolProperty = DependencyProperty.Register(
            nameof(Symbol),
            typeof(string),
            typeof(TradingChart),
            new PropertyMetadata("SPY",
                SymbolPropertyChanged));
        /// <summary>
        /// With no other settings, data is requested from the AlphaVantage provider in Json form;
        /// see DataRequestTypeProperty below.
        /// </summary>
        public static readonly DependencyProperty DataProviderProperty = DependencyProperty.Register(
            nameof(DataProvider),
            typeof(DataProvider),
            typeof(TradingChart),
            new PropertyMetadata(DataProvider.AlphaVantage,
                DataProviderPropertyChanged));
        public static readonly DependencyProperty DataRequestTypeProperty = DependencyProperty.Register(
            nameof(DataRequestType),
            typeof(DataRequestType),
            typeof(TradingChart),
            new PropertyMetadata(DataRequestType.Json,
                DataRequestTypePropertyChanged));
        /// <summary>
        /// No aggregation is applied to the bars by default.
        /// </summary>
        public static readonly DependencyProperty AggregationModeProperty = DependencyProperty.Register(
            nameof(AggregationMode),
            typeof(DataAggregationMode),
            typeof(TradingChart),
            new PropertyMetadata(DataAggregationMode.None,
                AggregationModePropertyChanged));
        /// <summary>
        /// Prices are drawn as candlesticks by default, on a Price axis type.
        /// </summary>
        public static readonly DependencyProperty PriceChartTypeProperty = DependencyProperty.Register(
            nameof(PriceChartType),
            typeof(PriceChartType),
            typeof(TradingChart),
            new PropertyMetadata(PriceChartType.CandleSticks,
                PriceChartTypePropertyChanged));
        public static readonly DependencyProperty PriceAxisTypeProperty = DependencyProperty.Register(
            nameof(PriceAxisType),
            typeof(AxisType),
            typeof(TradingChart),
            new PropertyMetadata(AxisType.Price,
                PriceAxisTypePropertyChanged));
        /// <summary>
        /// The d suffix is required: a PropertyMetadata default must match the registered type
        /// exactly, and an int 10 for a double property would make registration throw.
        /// </summary>
        public static readonly DependencyProperty LogarithmicBaseProperty = DependencyProperty.Register(
            nameof(LogarithmicBase),
            typeof(double),
            typeof(TradingChart),
            new PropertyMetadata(10d,
                LogarithmicBasePropertyChanged));
        /// <summary>
        /// By default the latest close is marked with both a label and a line.
        /// </summary>
        public static readonly DependencyProperty LatestCloseLabelProperty = DependencyProperty.Register(
            nameof(LatestCloseLabel),
            typeof(ValueLabelType),
            typeof(TradingChart),
            new PropertyMetadata(ValueLabelType.LabelAndLine,
                LatestCloseLabelPropertyChanged));
        /// <summary>
        /// Drawing tools are cleared by default when new data or a new time range arrives, as the
        /// enum member name states.
        /// </summary>
        public static readonly DependencyProperty AutoClearDrawingToolsProperty = DependencyProperty.Register(
            nameof(AutoClearDrawingTools),
            typeof(ClearDrawingTools),
            typeof(TradingChart),
            new PropertyMetadata(ClearDrawingTools.NewDataAndTimeRange,
                AutoClearDrawingToolsPropertyChanged));
        /// <summary>
        /// Data packing is off by default, while LimitOhlcDataToStackSegment and TrackOhlcData
        /// below default to true.
        /// </summary>
        public static readonly DependencyProperty DataPackingProperty = DependencyProperty.Register(
            nameof(DataPacking),
            typeof(bool),
            typeof(TradingChart),
            new PropertyMetadata(false,
                DataPackingPropertyChanged));
        public static readonly DependencyProperty LimitOhlcDataToStackSegmentProperty = DependencyProperty.Register(
            nameof(LimitOhlcDataToStackSegment),
            typeof(bool),
            typeof(TradingChart),
            new PropertyMetadata(true,
                LimitOhlcDataToStackSegmentPropertyChanged));
        public static readonly DependencyProperty TrackOhlcDataProperty = DependencyProperty.Register(
            nameof(TrackOhlcData),
            typeof(bool),
            typeof(TradingChart),
            new PropertyMetadata(true,
                TrackOhlcDataPropertyChanged));

        /// <summary>
        /// The default is null rather than an array instance. A non-null reference default would be
        /// one object shared by every chart, so readers see null until data is assigned.
        /// </summary>
        public static readonly DependencyProperty TradingDataProperty = DependencyProperty.Register(
            nameof(TradingData),
            typeof(OhlcData[]),
            typeof(TradingChart),
            new PropertyMetadata(null,
                TradingDataPropertyChanged));
        /// <summary>
        /// Picks the entry whose Symbol equals the current Symbol property; a null array is
        /// reported as an error and leaves SecurityInfo unchanged.
        /// </summary>
        private void OnSecuritiesReceived(SecurityInfo[] securities)
        {
            // Only a null array is treated as a failure. An empty array returns silently, with
            // SecurityInfo unchanged and no error shown.
            if (securities != null)
            {
                // The loop does not stop at the first match, so with duplicate symbols the last
                // matching entry wins; if nothing matches, SecurityInfo keeps its previous value.
                for (var n = 0; n < securities.Length; n++)
                {
                    if (Symbol == securities[n].Symbol)
                    {
                        SecurityInfo = securities[n];
                    }
                }
                return;
            }
            ShowLicenseError("OnSecuritiesReceived() failed");
        }
        /// <summary>
        /// The matching is the same as in OnSecuritiesReceived: the last entry whose Symbol equals
        /// the current Symbol wins, and an empty array changes nothing. Only the error text
        /// differs.
        /// </summary>
        private void OnSymbolsReceived(SecurityInfo[] securities)
        {
            if (securities != null)
            {
                for (var n = 0; n < securities.Length; n++)
                {
                    if (Symbol == securities[n].Symbol)
                    {
                        SecurityInfo = securities[n];
                    }
                }

                return;
            }
            // This is reached only when the array itself is null.
            ShowLicenseError("OnSymbolsReceived() failed");
        }
        /// <summary>
        /// An empty dataLoadingError means the load succeeded. Any other text is treated as an
        /// error message, except for the one free-tier message handled below.
        /// </summary>
        private void ValidateAndLoadTradingData(OhlcData[] data, int validOhlcDataCount, string dataLoadingError)
        {
            //we can only validate this with the GUI thread as it involves using GUI components for logging raising invalid operation exceptions if done off the GUI thread
            Dispatcher.Invoke(new Action(() =>
            {
                // Two cases count as success: an empty error, or exactly the free-tier intraday
                // message. For example, with that message the bars are still loaded, whereas any
                // other text, or even a slightly reworded version of that message, goes to the
                // else branch and nothing is loaded.
                if (
                        dataLoadingError == ""

                        ||
                        dataLoadingError == "Error: Your Alpha Vantage API free tier requests do not allow getting intraday data of the 'full' output size. Please upgrade rhttps://www.alphavantage.co/premium/ to get access to intraday data of less than 1 day."
                    ) //means json processing went alright
                {
                    // The free-tier message is shown to the user before the bars are stored, so
                    // the warning and the freshly loaded data both appear.
                    if (dataLoadingError == "Error: Your Alpha Vantage API free tier requests do not allow getting intraday data of the 'full' output size. Please upgrade rhttps://www.alphavantage.co/premium/ to get access to intraday data of less than 1 day.")
                    {
                        ShowLicenseError(dataLoadingError);
                    }
                    tempLoaded = data;
                    // tempLoaded must be set before this call so the raw data built for the
                    // current axis ranges comes from the newly received bars.
                    SetData(GetDataInRange(firstTimestamp, lastTimestamp, null), false, true);
                }
                else
                {
                    // Every other non-empty error text is reported without touching
                    // tempLoaded, so the chart keeps showing the previously loaded bars.
                    ShowLicenseError(dataLoadingError);
                }
            }));
        }
    }
}
