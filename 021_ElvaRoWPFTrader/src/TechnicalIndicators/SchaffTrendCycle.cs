using System;
using System.Collections.Generic;
using System.ComponentModel;

using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Schaff Trend Cycle calculates momentum visually in a chart. It can be thought of as a fusion of Moving Average Convergence/Divergence (MACD) and Stochastics with faster trend changes and more user-friendly zero lines. The zero lines for STC are more visually quantifiable, median and standard deviation are used in normalizing the input data. 
    /// </summary>
    public class SchaffTrendCycle : SegmentIndicator
    {
        #region Data members
        private const double DefaultLineWidth = 2d;
        private const MovingAverageType DefaultMovingAverageShort = MovingAverageType.ExponentialMovingAverage;
        private const MovingAverageType DefaultMovingAverageLong = MovingAverageType.ExponentialMovingAverage;
        private const MovingAverageType DefaultMovingAverageFirstStochK = MovingAverageType.ExponentialMovingAverage;
        private const MovingAverageType DefaultMovingAverageFirstStochD = MovingAverageType.ExponentialMovingAverage;
        private const MovingAverageType DefaultMovingAverageSecondStochK = MovingAverageType.ExponentialMovingAverage;
        private const MovingAverageType DefaultMovingAverageSecondStochD = MovingAverageType.ExponentialMovingAverage;
        private const string DefaultTitle = "STC";

        /// <summary>
        /// Defines where the time series in a chart touch the indicator values.
        /// </summary>
        internal int _indicatorValueStartIndex = 0;

        /// <summary>
        /// X axis used by the indicator.
        /// </summary>
        private AxisX _axisX;

        /// <summary>
        /// Series that draws the Schaff Trend Cycle line.
        /// </summary>
        private PointLineSeries _pointLineSeries;

        /// <summary>
        /// Value label shown in the lower label area.
        /// </summary>
        internal ValueLabelLine _labelLowerAreaSeries;

        /// <summary>
        /// Gets or sets the long period count for MACD calculations.
        /// </summary>
        [Description("Gets or sets the long period count for MACD calculations.")]
        [DefaultValue(50)]
        public int LongPeriodCount
        {
            get
            {
                return (int)this.GetValue(LongPeriodCountProperty);
            }

            set
            {
                this.SetValue(LongPeriodCountProperty, value);
            }
        }
        /// <summary>
        /// Long period count for MACD calculations. It is used for <see cref="LongPeriodCount"/> <see cref="Definitions.DependencyProperty"/>.
        /// </summary>
		public static readonly DependencyProperty LongPeriodCountProperty = DependencyProperty.Register("LongPeriodCount", typeof(int), typeof(SchaffTrendCycle), new PropertyMetadata(50, new PropertyChangedCallback(OnLongPeriodCountPropertyChanged)));
        private static void OnLongPeriodCountPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            // Callbacks can run before Setup, for example while the constructor sets defaults or
            // XAML sets properties. Until the series exists there is nothing to recalculate, and
            // the value is simply kept.
            if (ind._pointLineSeries == null)
                return;
            // Periods below 1 are clamped to 1. Setting the property again re-enters this callback
            // with the clamped value, and the outer call still goes on to request its own update.
            if ((int)eventArgs.NewValue < 1)
                ind.LongPeriodCount = 1;
            // A change of period affects the calculated values, so a data update is requested
            // rather than only an appearance update.
            ind.Update(IndicatorUpdateFlags.Data);
        }


        /// <summary>
        /// Gets or sets the short period count for MACD calculations.
        /// </summary>
        [Description("Gets or sets the short period count for MACD calculations.")]
        [DefaultValue(23)]
        public int ShortPeriodCount
        {
            get
            {
                return (int)this.GetValue(ShortPeriodCountProperty);
            }

            set
            {
                this.SetValue(ShortPeriodCountProperty, value);
            }
        }
        /// <summary>
        /// Short period count for MACD calculations. It is used for <see cref="ShortPeriodCount"/> <see cref="Definitions.DependencyProperty"/>.
        /// </summary>
		public static readonly DependencyProperty ShortPeriodCountProperty = DependencyProperty.Register("ShortPeriodCount", typeof(int), typeof(SchaffTrendCycle), new PropertyMetadata(23, new PropertyChangedCallback(OnShortPeriodCountPropertyChanged)));
        private static void OnShortPeriodCountPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            if ((int)eventArgs.NewValue < 1)
                ind.ShortPeriodCount = 1;

            ind.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Gets or sets the time period count used to calculate the first Stochastic. This means the lookback periods when finding the highest and lowest values.
        /// </summary>
        [Description("Gets or sets the time period count used to calculate the first Stochastic. This means the lookback periods when finding the highest and lowest values.")]
        [DefaultValue(10)]
        public int FirstStochasticPeriods
        {
            get
            {
                return (int)this.GetValue(FirstStochasticPeriodsProperty);
            }

            set
            {
                this.SetValue(FirstStochasticPeriodsProperty, value);
            }
        }
        /// <summary>
        /// Time period count used to calculate the first Stochastic. This means the lookback periods when finding the highest and lowest values. . It is used for <see cref="FirstStochasticPeriods"/> <see cref="Definitions.DependencyProperty"/>.
        /// </summary>
		public static readonly DependencyProperty FirstStochasticPeriodsProperty = DependencyProperty.Register("FirstStochasticPeriods", typeof(int), typeof(SchaffTrendCycle), new PropertyMetadata(10, new PropertyChangedCallback(OnFirstStochasticPeriodsPropertyChanged)));
        private static void OnFirstStochasticPeriodsPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            if ((int)eventArgs.NewValue < 1)
                ind.FirstStochasticPeriods = 1;

            ind.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Gets or sets the time period count used to smooth the first Stochastic (%K).
        /// </summary>
        [Description("Gets or sets the time period count used to smooth the first Stochastic (%K).")]
        [DefaultValue(3)]
        public int FirstStochKPeriods
        {
            get
            {
                return (int)this.GetValue(FirstStochKPeriodsProperty);
            }

            set
            {
                this.SetValue(FirstStochKPeriodsProperty, value);
            }
        }
        /// <summary>
        /// Time period count used to smooth the first Stochastic (%K). It is used for <see cref="FirstStochKPeriods"/> <see cref="Definitions.DependencyProperty"/>.
        /// </summary>
		public static readonly DependencyProperty FirstStochKPeriodsProperty = DependencyProperty.Register("FirstStochKPeriods", typeof(int), typeof(SchaffTrendCycle), new PropertyMetadata(3, new PropertyChangedCallback(OnFirstStochKPeriodsPropertyChanged)));
        private static void OnFirstStochKPeriodsPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            if ((int)eventArgs.NewValue < 1)
                ind.FirstStochKPeriods = 1;

            ind.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Gets or sets the time period count used to calculate the first %D values.
        /// </summary>
        [Description("Gets or sets the time period count used to calculate the first %D values.")]
        [DefaultValue(3)]
        public int FirstStochDPeriods
        {
            get
            {
                return (int)this.GetValue(FirstStochDPeriodsProperty);
            }

            set
            {
                this.SetValue(FirstStochDPeriodsProperty, value);
            }
        }
        /// <summary>
        /// Time period count used to calculate the first %D values. It is used for <see cref="FirstStochDPeriods"/> <see cref="Definitions.DependencyProperty"/>.
        /// </summary>
		public static readonly DependencyProperty FirstStochDPeriodsProperty = DependencyProperty.Register("FirstStochDPeriods", typeof(int), typeof(SchaffTrendCycle), new PropertyMetadata(3, new PropertyChangedCallback(OnFirstStochDPeriodsPropertyChanged)));
        private static void OnFirstStochDPeriodsPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            if ((int)eventArgs.NewValue < 1)
                ind.FirstStochDPeriods = 1;

            ind.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Gets or sets the time period count used to calculate the second Stochastic. This means the lookback periods when finding the highest and lowest values.
        /// </summary>
        [Description("Gets or sets the time period count used to calculate the second Stochastic. This means the lookback periods when finding the highest and lowest values.")]
        [DefaultValue(10)]
        public int SecondStochasticPeriods
        {
            get
            {
                return (int)this.GetValue(SecondStochasticPeriodsProperty);
            }

            set
            {
                this.SetValue(SecondStochasticPeriodsProperty, value);
            }
        }
        /// <summary>
        /// Time period count used to calculate the second Stochastic. This means the lookback periods when finding the highest and lowest values.. It is used for <see cref="SecondStochasticPeriods"/> <see cref="Definitions.DependencyProperty"/>.
        /// </summary>
		public static readonly DependencyProperty SecondStochasticPeriodsProperty = DependencyProperty.Register("SecondStochasticPeriods", typeof(int), typeof(SchaffTrendCycle), new PropertyMetadata(10, new PropertyChangedCallback(OnSecondStochasticPeriodsPropertyChanged)));
        private static void OnSecondStochasticPeriodsPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            if ((int)eventArgs.NewValue < 1)
                ind.SecondStochasticPeriods = 1;

            ind.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Gets or sets the time period count used to smooth the second Stochastic (%K).
        /// </summary>
        [Description("Gets or sets the time period count used to smooth the second Stochastic (%K).")]
        [DefaultValue(3)]
        public int SecondStochKPeriods
        {
            get
            {
                return (int)this.GetValue(SecondStochKPeriodsProperty);
            }

            set
            {
                this.SetValue(SecondStochKPeriodsProperty, value);
            }
        }
        /// <summary>
        /// Time period count used to smooth the second Stochastic (%K). . It is used for <see cref="SecondStochKPeriods"/> <see cref="Definitions.DependencyProperty"/>.
        /// </summary>
		public static readonly DependencyProperty SecondStochKPeriodsProperty = DependencyProperty.Register("SecondStochKPeriods", typeof(int), typeof(SchaffTrendCycle), new PropertyMetadata(3, new PropertyChangedCallback(OnSecondStochKPeriodsPropertyChanged)));
        private static void OnSecondStochKPeriodsPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            if ((int)eventArgs.NewValue < 1)
                ind.SecondStochKPeriods = 1;

            ind.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Gets or sets the time period count used to calculate the second %D values, in other words the final STC values.
        /// </summary>
        [Description("Gets or sets the time period count used to calculate the second %D values, in other words the final STC values.")]
        [DefaultValue(3)]
        public int SecondStochDPeriods
        {
            get
            {
                return (int)this.GetValue(SecondStochDPeriodsProperty);
            }

            set
            {
                this.SetValue(SecondStochDPeriodsProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the time period count used to calculate the second %D values, in other words the final STC values. . It is used for <see cref="SecondStochDPeriods"/> <see cref="Definitions.DependencyProperty"/>.
        /// </summary>
		public static readonly DependencyProperty SecondStochDPeriodsProperty = DependencyProperty.Register("SecondStochDPeriods", typeof(int), typeof(SchaffTrendCycle), new PropertyMetadata(3, new PropertyChangedCallback(OnSecondStochDPeriodsPropertyChanged)));
        private static void OnSecondStochDPeriodsPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            if ((int)eventArgs.NewValue < 1)
                ind.SecondStochDPeriods = 1;

            ind.Update(IndicatorUpdateFlags.Data);
        }


        /// <summary>
        /// Gets or sets which moving average type is used to calculate the short moving average in MACD calculations.
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the short moving average in MACD calculations.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageShort
        {
            get
            {
                return (MovingAverageType)this.GetValue(MovingAverageShortProperty);
            }

            set
            {
                this.SetValue(MovingAverageShortProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets which moving average type is used to calculate the short moving average in MACD calculations. It is used for <see cref="MovingAverageShort"/> <see cref="Definitions.DependencyProperty"/>.
        /// </summary>
		public static readonly DependencyProperty MovingAverageShortProperty = DependencyProperty.Register("MovingAverageShort", typeof(MovingAverageType), typeof(SchaffTrendCycle), new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, new PropertyChangedCallback(OnMovingAverageShortPropertyChanged)));
        private static void OnMovingAverageShortPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            ind.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Gets or sets which moving average type is used to calculate the long moving average in MACD calculations.
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the long moving average in MACD calculations.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageLong
        {
            get
            {
                return (MovingAverageType)this.GetValue(MovingAverageLongProperty);
            }

            set
            {
                this.SetValue(MovingAverageLongProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets which moving average type is used to calculate the long moving average in MACD calculations. It is used for <see cref="MovingAverageLong"/> <see cref="Definitions.DependencyProperty"/>.
        /// </summary>
		public static readonly DependencyProperty MovingAverageLongProperty = DependencyProperty.Register("MovingAverageLong", typeof(MovingAverageType), typeof(SchaffTrendCycle), new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, new PropertyChangedCallback(OnMovingAverageLongPropertyChanged)));
        private static void OnMovingAverageLongPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            ind.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Gets or sets which moving average type is used to calculate the first Stochastic %K values.
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the first Stochastic %K values.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageFirstStochK
        {
            get
            {
                return (MovingAverageType)this.GetValue(MovingAverageFirstStochKProperty);
            }

            set
            {
                this.SetValue(MovingAverageFirstStochKProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets which moving average type is used to calculate the first Stochastic %K values. It is used for <see cref="MovingAverageFirstStochK"/> <see cref="Definitions.DependencyProperty"/>.
        /// </summary>
		public static readonly DependencyProperty MovingAverageFirstStochKProperty = DependencyProperty.Register("MovingAverageFirstStochK", typeof(MovingAverageType), typeof(SchaffTrendCycle), new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, new PropertyChangedCallback(OnMovingAverageFirstStochKPropertyChanged)));
        private static void OnMovingAverageFirstStochKPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            ind.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Gets or sets which moving average type is used to calculate the first Stochastic %D values.
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the first Stochastic %D values.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageFirstStochD
        {
            get
            {
                return (MovingAverageType)this.GetValue(MovingAverageFirstStochDProperty);
            }

            set
            {
                this.SetValue(MovingAverageFirstStochDProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets which moving average type is used to calculate the first Stochastic %D values. It is used for <see cref="MovingAverageFirstStochD"/> <see cref="Definitions.DependencyProperty"/>.
        /// </summary>
		public static readonly DependencyProperty MovingAverageFirstStochDProperty = DependencyProperty.Register("MovingAverageFirstStochD", typeof(MovingAverageType), typeof(SchaffTrendCycle), new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, new PropertyChangedCallback(OnMovingAverageFirstStochDPropertyChanged)));
        private static void OnMovingAverageFirstStochDPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            ind.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Gets or sets which moving average type is used to calculate the second Stochastic %K values.
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the second Stochastic %K values.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageSecondStochK
        {
            get
            {
                return (MovingAverageType)this.GetValue(MovingAverageSecondStochKProperty);
            }

            set
            {
                this.SetValue(MovingAverageSecondStochKProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets which moving average type is used to calculate the second Stochastic %K values. It is used for <see cref="MovingAverageSecondStochK"/> <see cref="Definitions.DependencyProperty"/>.
        /// </summary>
		public static readonly DependencyProperty MovingAverageSecondStochKProperty = DependencyProperty.Register("MovingAverageSecondStochK", typeof(MovingAverageType), typeof(SchaffTrendCycle), new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, new PropertyChangedCallback(OnMovingAverageSecondStochKPropertyChanged)));
        private static void OnMovingAverageSecondStochKPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            ind.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Gets or sets which moving average type is used to calculate the second Stochastic %D values.
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the second Stochastic %D values.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageSecondStochD
        {
            get
            {
                return (MovingAverageType)this.GetValue(MovingAverageSecondStochDProperty);
            }

            set
            {
                this.SetValue(MovingAverageSecondStochDProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets which moving average type is used to calculate the second Stochastic %D values. It is used for <see cref="MovingAverageSecondStochD"/> <see cref="Definitions.DependencyProperty"/>.
        /// </summary>
		public static readonly DependencyProperty MovingAverageSecondStochDProperty = DependencyProperty.Register("MovingAverageSecondStochD", typeof(MovingAverageType), typeof(SchaffTrendCycle), new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, new PropertyChangedCallback(OnMovingAverageSecondStochDPropertyChanged)));
        private static void OnMovingAverageSecondStochDPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            ind.Update(IndicatorUpdateFlags.Data);
        }


        /// <summary>
        /// Gets or sets the width of the Schaff Trend Cycle line.
        /// </summary>
        [Description("Gets or sets the width of the Schaff Trend Cycle line.")]
        [DefaultValue(DefaultLineWidth)]
        public double LineWidth
        {
            get
            {
                return (double)this.GetValue(LineWidthProperty);
            }

            set
            {
                this.SetValue(LineWidthProperty, value);
            }
        }
        /// <summary>
        /// Width of the Schaff Trend Cycle line. This property is used for <see cref="LineWidth"/> <see cref="Definitions.DependencyProperty"/>
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(SchaffTrendCycle), new PropertyMetadata(DefaultLineWidth, new PropertyChangedCallback(OnLineWidthPropertyChanged)));
        private static void OnLineWidthPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            // Update appearance
            ind.Begin_InternalChange(() =>
            {
                // The new width comes from the event arguments, while the color is read from the
                // current property value, so both are applied together.
                ChartRoutines.UpdateLineAndPointStyle(ind._pointLineSeries, (double)eventArgs.NewValue, ind.LineColor);

                ind.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Gets or sets the line color.
        /// </summary>
        [Description("Gets or sets the line color.")]
        public Color LineColor
        {
            get
            {
                return (Color)GetValue(LineColorProperty);
            }

            set
            {
                SetValue(LineColorProperty, value);
            }
        }
        /// <summary>
        /// Color of the Schaff Trend Cycle line. This property is used for <see cref="LineColor"/> <see cref="Definitions.DependencyProperty"/>
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(SchaffTrendCycle), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorPale, new PropertyChangedCallback(OnLineColorPropertyChanged)));
        private static void OnLineColorPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            // Update appearance
            ind.Begin_InternalChange(() =>
            {
                // The line and the value label are recolored together so the label keeps matching
                // the line.
                ChartRoutines.UpdateLineAndPointStyle(ind._pointLineSeries, ind.LineWidth, (Color)eventArgs.NewValue);
				ind._labelLowerAreaSeries.SetValueLabelStyle((Color)eventArgs.NewValue);

                ind.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Gets or sets a value indicating whether the indicator clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get
            {
                return (bool)GetValue(LimitYToStackSegmentProperty);
            }

            set
            {
                SetValue(LimitYToStackSegmentProperty, value);
            }
        }
        /// <summary>
        /// Is indicator clipped outside the segment it belongs to. This property is used for <see cref="LimitYToStackSegment"/> <see cref="Definitions.DependencyProperty"/>
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(SchaffTrendCycle), new PropertyMetadata(true, new PropertyChangedCallback(OnLimitYToStackSegmentPropertyChanged)));
        private static void OnLimitYToStackSegmentPropertyChanged(DependencyObject dObj, DependencyPropertyChangedEventArgs eventArgs)
        {
            SchaffTrendCycle ind = (SchaffTrendCycle)dObj;
            if (ind._pointLineSeries == null)
                return;

            // Update appearance
            ind.Begin_InternalChange(() =>
            {
              // The line and its label are clipped the same way, so the label cannot show outside
              // a segment the line is limited to.
              ind._pointLineSeries.LimitYToStackSegment = (bool)eventArgs.NewValue;
              ind._labelLowerAreaSeries.SetHidden((bool)eventArgs.NewValue);

              ind.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion


        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SchaffTrendCycle"/> class.
        /// </summary>
        public SchaffTrendCycle()
            : base(null, null)
        {
            //parameters
            Title = "STC";
            // This assignment equals the registered default, so the callback does not run here.
            // Even if it did, it would return early because the series does not exist yet.
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        #endregion constructors

        #region internal methods

        /// <summary>
        /// Method for setting up indicator's instance specific references for other objects.
        /// System calls this method automatically. Main purpose is to give the instance references to PointLineSeries and indicator's axis so they can be shared with StackedIndicators.
        /// </summary>
        /// <param name="ownerChart">Reference to the owner chart.</param>
        internal override void CompleteWithChart(TradingChart ownerChart)
        {
            // The base setup runs first because _viewXY, _axisY and _ownerChart, which are used
            // below, come from it.
            base.CompleteWithChart(ownerChart);

            // Take the X axis from the owner chart
            _axisX = OwnerChart.xAxisMain;

            SetupPointLineSeries();
        }


        /// <summary>
        /// Setups the point line series with default attributes and adds it to the collections needed.
        /// </summary>
        private void SetupPointLineSeries()
        {
            // The series needs the shared X axis, so SetupPointLineSeries must run after _axisX is
            // taken from the owner chart.
            _pointLineSeries = new PointLineSeries(OwnerView, _axisX, yAxisSeg);

            // The tag lets code holding only the series find the indicator that owns it.
            _pointLineSeries.Tag = this;

            _pointLineSeries.Title.Text = Title;
            _pointLineSeries.Highlight = Highlight.Off; //Indicator should not be visually highlighted if user interacts with something in the chart
            _pointLineSeries.AllowUserInteraction = false;    //Disable direct user interaction
            _pointLineSeries.LimitYToStackSegment = LimitYToStackSegment;
            OwnerView.PointLineSeries.Add(_pointLineSeries);

            yAxisSeg.Title.Text = Title;

            ChartRoutines.UpdateLineAndPointStyle(_pointLineSeries, LineWidth, LineColor);

			// This flag is set before the label series is created; its meaning belongs to the base
			// class.
			IsInitialized = true;

			_labelLowerAreaSeries = new ValueLabelLine(OwnerChart, _axisX, yAxisSeg);
			_labelLowerAreaSeries.SetValueLabelStyle(LineColor);
			_labelLowerAreaSeries.SetHidden(LimitYToStackSegment);
			// The label is registered with the owner chart so that it is drawn in the lower label
			// area; RemoveIndicator disposes it.
			OwnerChart.volumeGridLines.Add(_labelLowerAreaSeries);
        }


        /// <summary>
        /// Do the actual indicator calculation and return the calculated indicator double array.
        /// </summary>
        /// <param name="priceValues">Array of price data values.</param>
        /// <param name="highValues">Array of high data values.</param>
        /// <param name="lowValues">Array of low data values.</param>
        /// <returns>Calculated indicator values.</returns>
        internal double[] Calculate(double[] priceValues, double[] highValues, double[] lowValues)
        {
            double[] calculatedTimeSeries = priceValues;
            // The length is taken from the price array before the source may be swapped for
            // another indicator's values or an OHLC field. The start index below is therefore
            // measured against the price data length, not the length of the series actually used.
            int calculatedArrayLength = calculatedTimeSeries.Length;

            // The inherited shift is reset on every calculation so that a value left over from a
            // previously followed indicator is not kept when the source changes.
            indicatorOffset = 0;

            if (_source != null)
            {
                double[][] indicatorValues = _source.GetIndicatorValues();

                // An out-of-range array index falls back to the first value array rather than
                // throwing. This writes the corrected index back to the property.
                if (_seriesIndex < 0 || (_seriesIndex + 1 > indicatorValues.Length))
                    _seriesIndex = 0;

                calculatedTimeSeries = indicatorValues[_seriesIndex];
                // When following another indicator, its own time shift is carried over because its
                // values already start later than the price data; the two offsets are added
                // together when the line is drawn.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                OhlcData[] ohlcData = OwnerChart.GetCurrentData();

                // A field not covered by these cases leaves calculatedTimeSeries as the price
                // values.
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        {
                            calculatedTimeSeries = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                            break;
                        }

                    case OhlcField.High:
                        {
                            calculatedTimeSeries = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                            break;
                        }

                    case OhlcField.Low:
                        {
                            calculatedTimeSeries = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                            break;
                        }

                    case OhlcField.Close:
                        {
                            calculatedTimeSeries = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                            break;
                        }

                    case OhlcField.Volume:
                        {
                            calculatedTimeSeries = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                            break;
                        }

                    case OhlcField.OpenInterest:
                        {
                            calculatedTimeSeries = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                            break;
                        }
                }
            }

            // Calculate the indicator values.
            double[] indicatorTimeSeries = TechnicalAnalysisRoutines.CalculateSchaffTrendCycle(calculatedTimeSeries, highValues, lowValues, ShortPeriodCount, LongPeriodCount, FirstStochasticPeriods, FirstStochKPeriods, FirstStochDPeriods, SecondStochasticPeriods, SecondStochKPeriods, SecondStochDPeriods, MovingAverageShort, MovingAverageLong, MovingAverageFirstStochK, MovingAverageFirstStochD, MovingAverageSecondStochK, MovingAverageSecondStochD);

            if (indicatorTimeSeries != null)
            {
                // The calculation returns fewer values than it receives because the averages and
                // stochastic windows need a warm-up, so the difference is the number of leading
                // samples with no indicator value. For example 500 input samples and 430 results
                // give a start index of 70, and the line is drawn from bar 70 onward.
                _indicatorValueStartIndex = calculatedArrayLength - indicatorTimeSeries.Length;
            }
            else
            {
                // With no result, no offset is applied.
                _indicatorValueStartIndex = 0;
            }

            return indicatorTimeSeries;
        }


        /// <summary>
        /// Update only the point line series without calculating the income time series and settings again. This method is called when indicator's data to visualize has been calculated elsewhere.
        /// </summary>
        /// <param name="xValues">The x values.</param>
        /// <param name="yValues">The y values.</param>
        internal void UpdateValues(double[] xValues, double[] yValues)
        {
            // Clear all current data
            _pointLineSeries.Clear();

            // Add the new updated items
            if (xValues != null && yValues != null)
            {
                // Take x values further on if needed
                double[] xValuesShifted = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                    xValuesShifted[i] = xValues[i + _indicatorValueStartIndex + indicatorOffset];

                _pointLineSeries.AddPoints(xValuesShifted, yValues, false);
				// The label shows the newest value, which is the last item. An empty but non-null
				// yValues array would make this index -1 and throw.
				_labelLowerAreaSeries.SetValue(yValues[yValues.Length - 1]);
            }
            else
            {
				// double.MaxValue is passed when there is no data, in place of a real value.
				_labelLowerAreaSeries.SetValue(double.MaxValue);
            }

            // Update all other indicators that may use this indicator as a base indicator for themselves
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                // Indicators that follow this one read its values, so they are told to refresh
                // after the line data has been replaced.
                indicator.SignalDataChange(this);
            }

            // Update the current value label position
            PerformReset();
        }

        /// <summary>
        /// Change the location of the value labels of this indicator. Needed when stacking indicators.
        /// </summary>
		/// <param name="newValueLabelType">New value label type.</param>
        internal override void SetValueLabelStyle(ValueLabelType newValueLabelType)
        {
			// The label series handles its own move to the new location type.
			_labelLowerAreaSeries.ConfigValueLabelType(newValueLabelType);
        }


        /// <summary>
        /// Indicator has been removed, dispose indicator specific graphic components. Indicator cannot be used after calling this method.
        /// </summary>
        internal override void OnRemove()
        {
            // The series is detached from the view before it is disposed, so the chart never holds
            // a disposed series.
            OwnerView.PointLineSeries.Remove(_pointLineSeries);
            _pointLineSeries.Dispose();
			_labelLowerAreaSeries.Close();

            // The base removal runs last, after the indicator's own series are gone.
            base.OnRemove();
        }

        /// <summary>
        /// Return the time shift of the indicator values.
        /// </summary>
        /// <param name="baseIndicator">Base indicator for calculations if exists.</param>
        /// <returns>Index where the indicator values start.</returns>
        internal override int GetFirstPointIndex(SeriesBaseXY baseIndicator = null)
        {
            // Only this indicator's own start index is returned here; the inherited shift from a
            // followed indicator is not included.
            return _indicatorValueStartIndex;
        }

        internal override string GetSeriesTitle(SeriesBaseXY baseIndicator)
        {
            return Title;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Return the indicator calculated double arrays.
        /// </summary>
        /// <returns>Indicator calculated double arrays.</returns>
        public override double[][] GetIndicatorValues()
        {
            // One array is returned, so IndicatorValueArrayIndex 0 is the only valid index for
            // indicators that follow this one. The values are read back from the drawn series.
            return new double[1][] { _pointLineSeries.GetYValues() };
        }
        #endregion
    }
}
