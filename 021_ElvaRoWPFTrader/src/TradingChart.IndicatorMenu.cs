/*
 * Turns a click on an indicator menu item into a new technical indicator on the chart. The clicked
 * item's header text is the only key: it is matched exactly against a fixed set of labels, and
 * each label constructs one indicator type and appends it to the control's Indicators collection.
 * The case labels and the menu headers must therefore stay identical, character for character. A
 * header with no matching label falls through and leaves the chart unchanged, with no error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.ComponentModel;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Trader.TechnicalIndicators;

namespace ElvaRo.WPF.Trader
{
    /// <summary>
    /// TradingChart WPF control.
    /// </summary>
    public sealed partial class TradingChart : DataAwareControl
    {
		/// <summary>
		/// Shared Click handler for the indicator menu items. A single handler serves all of them,
		/// so the item's Header alone decides which indicator is built. Each click constructs a
		/// fresh instance and passes it to Indicators.Add. Nothing here checks whether an indicator
		/// of the same type is already present, so the same item clicked twice reaches Add twice.
		/// </summary>
		private void OnAddIndicatorClick(object sender, RoutedEventArgs e)
		{
            // Precondition: the handler must only be attached to a MenuItem whose Header is not
            // null. Otherwise the as-cast yields null, or Header is null, and the dereference
            // throws NullReferenceException before any matching happens. A Header that is not a
            // string is matched by whatever its ToString returns.
            string str = (sender as MenuItem).Header.ToString();

			// Switching on a string is an ordinal, case-sensitive, whole-string comparison. A
			// header that differs only in case, spacing or punctuation matches nothing. Case order
			// has no effect on which branch runs. Repeating a label is a compile error, so every
			// header maps to at most one indicator.
			switch (str)
			{
				// The slash is part of the label. The header must read exactly
				// "Accumulation/Distribution", not "Accumulation Distribution".
				case "Accumulation/Distribution":
					this.Indicators.Add(new AccumulationDistribution());
					break;
				case "Accumulative Swing Index":
					this.Indicators.Add(new AccumulativeSwingIndex());
					break;
				case "Aroon":
					this.Indicators.Add(new Aroon());
					break;
				case "Aroon Oscillator":
					this.Indicators.Add(new AroonOscillator());
					break;
				case "Average Directional Index":
					this.Indicators.Add(new AverageDirectionalIndex());
					break;
				case "Average True Range":
					this.Indicators.Add(new AverageTrueRange());
					break;
				case "Awesome Oscillator":
					this.Indicators.Add(new AwesomeOscillator());
					break;
				case "Balance Of Power":
					this.Indicators.Add(new BalanceOfPower());
					break;
				// Labels and class names need not agree. The header "Bollinger Bands" (plural)
				// constructs a BollingerBand, so renaming either side does not update the other.
				case "Bollinger Bands":
					this.Indicators.Add(new BollingerBand());
					break;
				case "Center Of Gravity":
					this.Indicators.Add(new CenterOfGravity());
					break;
				case "Chaikin Money Flow":
					this.Indicators.Add(new ChaikinMoneyFlow());
					break;
				case "Chaikin Oscillator":
					this.Indicators.Add(new ChaikinOscillator());
					break;
				case "Chaikin Volatility":
					this.Indicators.Add(new ChaikinVolatility());
					break;
				case "Chande Forecast Oscillator":
					this.Indicators.Add(new ChandeForecastOscillator());
					break;
				case "Chande Momentum Oscillator":
					this.Indicators.Add(new ChandeMomentumOscillator());
					break;
				case "Commodity Channel Index":
					this.Indicators.Add(new CommodityChannelIndex());
					break;
				case "Coppock Curve":
					this.Indicators.Add(new CoppockCurve());
					break;
				case "Correlation Coefficient":
					// This is the only case that passes a constructor argument. Changing that
					// constructor's signature affects this line alone.
					this.Indicators.Add(new CorrelationCoefficient(""));
					break;
				case "Detrended Price Oscillator":
					this.Indicators.Add(new DetrendedPriceOscillator());
					break;
				case "Donchian Channels":
					this.Indicators.Add(new DonchianChannels());
					break;
				case "Ease Of Movement":
					this.Indicators.Add(new EaseOfMovement());
					break;
				case "Ehler Fisher Transform":
					this.Indicators.Add(new EhlerFisherTransform());
					break;
				case "Elder-Ray Index":
					this.Indicators.Add(new ElderRayIndex());
					break;
				case "Elder's Force Index":
					this.Indicators.Add(new EldersForceIndex());
					break;
				// The "(Custom)" suffix belongs to the label. A menu header without it matches
				// nothing rather than falling back to another case.
				case "Elder-Thermometer (Custom)":
					this.Indicators.Add(new ElderThermometerCustom());
					break;
				case "Exponential Moving Average":
					this.Indicators.Add(new ExponentialMovingAverage());
					break;
				case "Fractal Chaos Bands":
					this.Indicators.Add(new FractalChaosBands());
					break;
				case "Fractal Chaos Oscillator":
					this.Indicators.Add(new FractalChaosOscillator());
					break;
				case "Gopalakrishnan Range Index":
					this.Indicators.Add(new GopalakrishnanRangeIndex());
					break;
				case "High Low Bands":
					this.Indicators.Add(new HighLowBands());
					break;
				case "High Minus Low":
					this.Indicators.Add(new HighMinusLow());
					break;
				case "Historical Volatility Index":
					this.Indicators.Add(new HistoricalVolatilityIndex());
					break;
				case "Ichimoku Cloud":
					this.Indicators.Add(new IchimokuCloud());
					break;
				case "Intraday Momentum Index":
					this.Indicators.Add(new IntradayMomentumIndex());
					break;
				case "Keltner Channels":
					this.Indicators.Add(new KeltnerChannels());
					break;
				case "Klinger Volume Oscillator":
					this.Indicators.Add(new KlingerVolumeOscillator());
					break;
				case "Kurtosis":
					this.Indicators.Add(new Kurtosis());
					break;
				case "Linear Regression":
					this.Indicators.Add(new LinearRegression());
					break;
				// The plain and "(Custom)" labels are separate exact keys. Because matching does
				// no prefix or substring comparison, each header reaches only its own class.
				case "Moving Average Convergence/Divergence":
					this.Indicators.Add(new MovingAverageConvergenceDivergence());
					break;
				case "Moving Average Convergence/Divergence (Custom)":
					this.Indicators.Add(new MovingAverageConvergenceDivergenceCustom());
					break;
				// Labels are not in strict alphabetical order here or further down. Reordering
				// them is harmless, since matching does not depend on case order.
				case "Market Facilitation Index":
					this.Indicators.Add(new MarketFacilitationIndex());
					break;
				case "Mass Index":
					this.Indicators.Add(new MassIndex());
					break;
				case "Median Price":
					this.Indicators.Add(new MedianPrice());
					break;
				case "Momentum Oscillator":
					this.Indicators.Add(new MomentumOscillator());
					break;
				case "Money Flow Index":
					this.Indicators.Add(new MoneyFlowIndex());
					break;
				case "Moving Average Envelopes":
					this.Indicators.Add(new MovingAverageEnvelopes());
					break;
				case "Negative Volume Index":
					this.Indicators.Add(new NegativeVolumeIndex());
					break;
				case "On Balance Volume":
					this.Indicators.Add(new OnBalanceVolume());
					break;
				case "Open Interest":
					this.Indicators.Add(new OpenInterest());
					break;
				case "Parabolic SAR":
					this.Indicators.Add(new ParabolicSAR());
					break;
				case "Percentage Price Oscillator":
					this.Indicators.Add(new PercentagePriceOscillator());
					break;
				case "Performance Index":
					this.Indicators.Add(new PerformanceIndex());
					break;
				case "Positive Volume Index":
					this.Indicators.Add(new PositiveVolumeIndex());
					break;
				case "Pretty Good Oscillator":
					this.Indicators.Add(new PrettyGoodOscillator());
					break;
				case "Price Volume Trend":
					this.Indicators.Add(new PriceVolumeTrend());
					break;
				case "Prime Number Bands":
					this.Indicators.Add(new PrimeNumberBands());
					break;
				case "Prime Number Oscillator":
					this.Indicators.Add(new PrimeNumberOscillator());
					break;
				// The hyphen is required. "QStick" as a header would match nothing, even though it
				// is the class name.
				case "Q-Stick":
					this.Indicators.Add(new QStick());
					break;
				case "Rainbow Oscillator":
					this.Indicators.Add(new RainbowOscillator());
					break;
				case "Random Walk Index":
					this.Indicators.Add(new RandomWalkIndex());
					break;
				case "Rate Of Change":
					this.Indicators.Add(new RateOfChange());
					break;
				case "Range Action Verification Index":
					this.Indicators.Add(new RangeActionVerificationIndex());
					break;
				case "Relative Strength Index":
					this.Indicators.Add(new RelativeStrengthIndex());
					break;
				case "Schaff Trend Cycle":
					this.Indicators.Add(new SchaffTrendCycle());
					break;
				case "Schaff Trend Cycle Signal":
					this.Indicators.Add(new SchaffTrendCycleSignal());
					break;
				case "Simple Moving Average":
					this.Indicators.Add(new SimpleMovingAverage());
					break;
				case "Skewness":
					this.Indicators.Add(new Skewness());
					break;
				case "SQN Trend":
					this.Indicators.Add(new SQNTrend());
					break;
				case "Standard Deviation":
					this.Indicators.Add(new StandardDeviation());
					break;
				case "Standard Error":
					this.Indicators.Add(new StandardError());
					break;
				case "Standard Error Bands":
					this.Indicators.Add(new StandardErrorBands());
					break;
				case "Stoller Average Range Channel":
					this.Indicators.Add(new StollerAverageRangeChannel());
					break;
				case "Stochastic Momentum Index":
					this.Indicators.Add(new StochasticMomentumIndex());
					break;
				case "Stochastic Oscillator":
					this.Indicators.Add(new StochasticOscillator());
					break;
				case "Stochastic Oscillator Smoothed":
					this.Indicators.Add(new StochasticOscillatorSmoothed());
					break;
				// "SuperTrend" has no space, unlike most labels. "Super Trend" would fall to the
				// default branch.
				case "SuperTrend":
					this.Indicators.Add(new SuperTrend());
					break;
				case "Swing Index":
					this.Indicators.Add(new SwingIndex());
					break;
				case "Trade Volume Index":
					this.Indicators.Add(new TradeVolumeIndex());
					break;
				case "Triangular Moving Average":
					this.Indicators.Add(new TriangularMovingAverage());
					break;
				case "Triple Exponential Average":
					this.Indicators.Add(new TripleExponentialAverage());
					break;
				case "True Strength Index":
					this.Indicators.Add(new TrueStrengthIndex());
					break;
				case "Time Series Moving Average":
					this.Indicators.Add(new TimeSeriesMovingAverage());
					break;
				case "Twiggs Money Flow":
					this.Indicators.Add(new TwiggsMoneyFlow());
					break;
				case "Typical Price":
					this.Indicators.Add(new TypicalPrice());
					break;
				case "Ultimate Oscillator":
					this.Indicators.Add(new UltimateOscillator());
					break;
				case "Ultimate Oscillator Smoothed":
					this.Indicators.Add(new UltimateOscillatorSmoothed());
					break;
				case "Variable Moving Average":
					this.Indicators.Add(new VariableMovingAverage());
					break;
				case "Vertical Horizontal Filter":
					this.Indicators.Add(new VerticalHorizontalFilter());
					break;
				// "VIDYA" is matched in upper case only.
				case "VIDYA":
					this.Indicators.Add(new VIDYA());
					break;
				case "Volume":
					this.Indicators.Add(new Volume());
					break;
				case "Volume Oscillator":
					this.Indicators.Add(new VolumeOscillator());
					break;
				case "Volume Rate Of Change":
					this.Indicators.Add(new VolumeRateOfChange());
					break;
				case "Volume Weighted Moving Average":
					this.Indicators.Add(new VolumeWeightedMovingAverage());
					break;
				case "Weighted Close":
					this.Indicators.Add(new WeightedClose());
					break;
				case "Weighted Moving Average":
					this.Indicators.Add(new WeightedMovingAverage());
					break;
				case "Williams Accumulation/Distribution":
					this.Indicators.Add(new WilliamsAccumulationDistribution());
					break;
				case "Williams Percent Range":
					this.Indicators.Add(new WilliamsPercentRange());
					break;
				case "Williams Variable Accumulation/Distribution":
					this.Indicators.Add(new WilliamsVariableAccumulationDistribution());
					break;
				case "Welles Wilder Smoothing Average":
					this.Indicators.Add(new WellesWilderSmoothingAverage());
					break;
				case "Z Value":
					this.Indicators.Add(new ZValue());
					break;

				// Unmatched headers are ignored: Indicators is not touched, nothing is thrown and
				// nothing is reported. A new menu entry without a matching label here appears to
				// do nothing when clicked.
				default: break;
			}
		}
	}
}
