// Header texts of the menu items that InitializeComponent creates: the click handlers choose by
// Header (OnAddIndicatorClick by its case labels, miAddDrawingTool, OnChartTypeSelect and
// OnSelectAppearance by the Strings captions), so each item carries the text its handler reads.
using System.Collections.Generic;

namespace ElvaRo.WPF.Trader
{
    public sealed partial class TradingChart : DataAwareControl
    {
        /// <summary>
        /// Indicator menu headers by item name: the labels OnAddIndicatorClick switches on.
        /// </summary>
        private static readonly Dictionary<string, string> IndicatorHeaders = new Dictionary<string, string>
        {
            { "_BollingerBand", "Bollinger Bands" },
            { "_DonchianChannels", "Donchian Channels" },
            { "_FractalChaosBands", "Fractal Chaos Bands" },
            { "_HighLowBands", "High Low Bands" },
            { "_KeltnerChannels", "Keltner Channels" },
            { "_MovingAverageEnvelopes", "Moving Average Envelopes" },
            { "_PrimeNumberBands", "Prime Number Bands" },
            { "_StandardErrorBands", "Standard Error Bands" },
            { "_STARC", "Stoller Average Range Channel" },
            { "_ExponentialMovingAverage", "Exponential Moving Average" },
            { "_SimpleMovingAverage", "Simple Moving Average" },
            { "_TriangularMovingAverage", "Triangular Moving Average" },
            { "_TSMA", "Time Series Moving Average" },
            { "_VIDYA", "VIDYA" },
            { "_VariableMovingAverage", "Variable Moving Average" },
            { "_VWMA", "Volume Weighted Moving Average" },
            { "_WeightedMovingAverage", "Weighted Moving Average" },
            { "_WWS", "Welles Wilder Smoothing Average" },
            { "_AccumulationDistribution", "Accumulation/Distribution" },
            { "_ChaikinMoneyFlow", "Chaikin Money Flow" },
            { "_ChaikinOscillator", "Chaikin Oscillator" },
            { "_EaseofMovement", "Ease Of Movement" },
            { "_EldersForceIndex", "Elder's Force Index" },
            { "_KlingerVolumeOscillator", "Klinger Volume Oscillator" },
            { "_MarketFacilitationIndex", "Market Facilitation Index" },
            { "_MoneyFlowIndex", "Money Flow Index" },
            { "_NegativeVolumeIndex", "Negative Volume Index" },
            { "_OnBalanceVolume", "On Balance Volume" },
            { "_PositiveVolumeIndex", "Positive Volume Index" },
            { "_PriceVolumeTrend", "Price Volume Trend" },
            { "_TradeVolumeIndex", "Trade Volume Index" },
            { "_TwiggsMoneyFlow", "Twiggs Money Flow" },
            { "_Volume", "Volume" },
            { "_VolumeOscillator", "Volume Oscillator" },
            { "_VolumeRateofChange", "Volume Rate Of Change" },
            { "_WilliamsAD", "Williams Accumulation/Distribution" },
            { "_WVAD", "Williams Variable Accumulation/Distribution" },
            { "_AroonOscillator", "Aroon Oscillator" },
            { "_AwesomeOscillator", "Awesome Oscillator" },
            { "_BalanceofPower", "Balance Of Power" },
            { "_CommodityChannelIndex", "Commodity Channel Index" },
            { "_CenterofGravity", "Center Of Gravity" },
            { "_ChandeForecastOscillator", "Chande Forecast Oscillator" },
            { "_ChandeMomentumOscillator", "Chande Momentum Oscillator" },
            { "_CoppockCurve", "Coppock Curve" },
            { "_DetrendedPriceOscillator", "Detrended Price Oscillator" },
            { "_ElderRayIndex", "Elder-Ray Index" },
            { "_ElderThermometerCustom", "Elder-Thermometer (Custom)" },
            { "_FractalChaosOscillator", "Fractal Chaos Oscillator" },
            { "_IntradayMomentumIndex", "Intraday Momentum Index" },
            { "_MACD", "Moving Average Convergence/Divergence" },
            { "_MACDCustom", "Moving Average Convergence/Divergence (Custom)" },
            { "_MomentumOscillator", "Momentum Oscillator" },
            { "_PercentagePriceOscillator", "Percentage Price Oscillator" },
            { "_PerformanceIndex", "Performance Index" },
            { "_PrettyGoodOscillator", "Pretty Good Oscillator" },
            { "_PrimeNumberOscillator", "Prime Number Oscillator" },
            { "_QStick", "Q-Stick" },
            { "_RainbowOscillator", "Rainbow Oscillator" },
            { "_RateofChange", "Rate Of Change" },
            { "_RelativeStrengthIndex", "Relative Strength Index" },
            { "_StochasticMomentumIndex", "Stochastic Momentum Index" },
            { "_StochasticOscillator", "Stochastic Oscillator" },
            { "_SmoothedStochastic", "Stochastic Oscillator Smoothed" },
            { "_TrueStrengthIndex", "True Strength Index" },
            { "_UltimateOscillator", "Ultimate Oscillator" },
            { "_UltimateOscillatorST", "Ultimate Oscillator Smoothed" },
            { "_WilliamsPercentRange", "Williams Percent Range" },
            { "_CorrelationCoefficient", "Correlation Coefficient" },
            { "_Kurtosis", "Kurtosis" },
            { "_MedianPrice", "Median Price" },
            { "_Skewness", "Skewness" },
            { "_StandardDeviation", "Standard Deviation" },
            { "_StandardError", "Standard Error" },
            { "_TypicalPrice", "Typical Price" },
            { "_WeightedClose", "Weighted Close" },
            { "_AccumulativeSwingIndex", "Accumulative Swing Index" },
            { "_AverageDirectionalIndex", "Average Directional Index" },
            { "_Aroon", "Aroon" },
            { "_GopalakrishnanRangeIndex", "Gopalakrishnan Range Index" },
            { "_IchimokuCloud", "Ichimoku Cloud" },
            { "_LinearRegression", "Linear Regression" },
            { "_ParabolicSAR", "Parabolic SAR" },
            { "_RandomWalkIndex", "Random Walk Index" },
            { "_RAVI", "Range Action Verification Index" },
            { "_SchaffTrendCycle", "Schaff Trend Cycle" },
            { "_SchaffTrendCycleSignal", "Schaff Trend Cycle Signal" },
            { "_SQNTrend", "SQN Trend" },
            { "_Supertrend", "SuperTrend" },
            { "_SwingIndex", "Swing Index" },
            { "_TripleExponentialAverage", "Triple Exponential Average" },
            { "_VerticalHorizontalFilter", "Vertical Horizontal Filter" },
            { "_AverageTrueRange", "Average True Range" },
            { "_ChaikinVolatility", "Chaikin Volatility" },
            { "_EhlerFisherTransform", "Ehler Fisher Transform" },
            { "_HighMinusLow", "High Minus Low" },
            { "_HistoricalVolatilityIndex", "Historical Volatility Index" },
            { "_MassIndex", "Mass Index" },
            { "_ZValue", "Z Value" },
            { "_OpenInterest", "Open Interest" },
        };

        /// <summary>
        /// Drawing tool menu headers by item name: the captions miAddDrawingTool compares with.
        /// </summary>
        private static readonly Dictionary<string, string> DrawingToolHeaders = new Dictionary<string, string>
        {
            { "_Arrow", Strings.menuitem_Arrow },
            { "_CrossLine", Strings.menuitem_CrossLine },
            { "_CycleLines", Strings.menuitem_CycleLines },
            { "_DateRange", Strings.menuitem_DateRange },
            { "_ElliotWave", Strings.menuitem_ElliotWave },
            { "_Ellipse", Strings.menuitem_Ellipse },
            { "_FibonacciArc", Strings.menuitem_FibonacciArc },
            { "_FibonacciExtension", Strings.menuitem_FibonacciExtension },
            { "_FibonacciFan", Strings.menuitem_FibonacciFan },
            { "_FibonacciRetracements", Strings.menuitem_FibonacciRetracement },
            { "_FibonacciTimeZones", Strings.menuitem_FibonacciTimeZones },
            { "_FlatTopBottom", Strings.menuitem_FlatTopBottom },
            { "_FreehandAnnotation", Strings.menuitem_FreehandAnnotation },
            { "_HeadandShoulders", Strings.menuitem_HeadAndShoulders },
            { "_HorizontalLine", Strings.menuitem_HorizontalLine },
            { "_HorizontalRay", Strings.menuitem_HorizontalRay },
            { "_LinearRegressionD", Strings.menuitem_LinearRegressionChannel },
            { "_ParallelChannel", Strings.menuitem_ParallelChannel },
            { "_Pitchfork", Strings.menuitem_Pitchfork },
            { "_PlainText", Strings.menuitem_PlainText },
            { "_PriceRange", Strings.menuitem_PriceRange },
            { "_Rectangle", Strings.menuitem_Rectangle },
            { "_SineWave", Strings.menuitem_SineWave },
            { "_TextBox", Strings.menuitem_TextBox },
            { "_TrendLine", Strings.menuitem_TrendLine },
            { "_Triangle", Strings.menuitem_Triangle },
            { "_VerticalLine", Strings.menuitem_VerticalLine },
            { "_XABCDPattern", Strings.menuitem_XABCDPattern },
        };

        /// <summary>
        /// The four chart type items, in the order OnChartTypeSelect lists them.
        /// </summary>
        private static readonly string[] ChartTypeHeaders =
        {
            Strings.chartType_CandleSticks, Strings.chartType_Bars, Strings.chartType_Line, Strings.chartType_Mountain
        };

        /// <summary>
        /// The eighteen appearance items, in the order OnSelectAppearance lists them.
        /// </summary>
        private static readonly string[] AppearanceHeaders =
        {
            Strings.appearance_Light, Strings.appearance_Grey, Strings.appearance_Dark, Strings.appearance_Theme6,
            Strings.appearance_Theme7, Strings.appearance_Theme8, Strings.appearance_Theme9, Strings.appearance_Theme10,
            Strings.appearance_White, Strings.appearance_Black, Strings.appearance_Turquoise, Strings.appearance_AcidGreen,
            Strings.appearance_Red, Strings.appearance_DeepYellow, Strings.appearance_Silver, Strings.appearance_Emerald,
            Strings.appearance_Purple, Strings.appearance_Blue
        };
    }
}
