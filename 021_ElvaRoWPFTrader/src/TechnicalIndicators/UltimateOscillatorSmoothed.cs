using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
	/// <summary>
	/// Represents a calculated smoothed Ultimate Oscillator shown on the TradingChart.
	/// </summary>
	public class UltimateOscillatorSmoothed : SegmentIndicator
	{
		// Line series
		internal PointLineSeries _lineSeries;

		// Segment axes
		internal AxisX _xAxisSegment;
		internal ValueLabelLine _valueLabelSet;

		// Number of leading periods without a calculated value
		internal int _emptyPeriodCount;
		/// <summary>
		/// This default is used by the MovingAverageType dependency property metadata.
		/// </summary>
		private const MovingAverageType DEFAULT_INDICATOR_TYPE = MovingAverageType.ExponentialMovingAverage;

		// Indicator's name
		private const string INDICATOR_NAME = "UO Smoothed";

		/// <summary>
		/// Creates an instance of the UltimateOscillatorSmoothed type.
		/// </summary>
		public UltimateOscillatorSmoothed() : base(null, null)
		{
			Title = INDICATOR_NAME;
			LineColor = Definitions.AppearanceSettings.IndicatorRed;
		}

		#region Initialization

		/// <summary>
		/// Creates a UO Smoothed object.
		/// </summary>
		private void AddNewIndicator()
		{
			// Line series
			_lineSeries = new PointLineSeries(OwnerChart.ViewXY1, _xAxisSegment, yAxisSeg);
			_lineSeries.LineStyle.Width = LineWidth;
			_lineSeries.Title.Text = Title;
			// The tag links the series back to this indicator.
			_lineSeries.Tag = this;
			OwnerChart.ViewXY1.PointLineSeries.Add(_lineSeries);
			_lineSeries.LimitYToStackSegment = LimitYToStackSegment;
			ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, LineColor);
			// Y axis is fixed to 0..100, the range this oscillator is drawn in.
			yAxisSeg.SetRange(0, 100);
			yAxisSeg.Title.Text = Title;
			// Value label set
			_valueLabelSet = new ValueLabelLine(OwnerChart, _xAxisSegment, yAxisSeg);
			_valueLabelSet.SetValueLabelStyle(LineColor);
			_valueLabelSet.SetHidden(LimitYToStackSegment);
			OwnerChart.volumeGridLines.Add(_valueLabelSet);
			// _isCreated is set last, after the series and label set exist.
			IsInitialized = true;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Initializes the indicator on the given chart.
		/// </summary>
		/// <param name="chart">Chart the indicator belongs to.</param>
		internal override void CompleteWithChart(TradingChart chart)
		{
			base.CompleteWithChart(chart);
			// The segment X axis must be taken from the chart before AddNewIndicator builds the
			// series on it.
			_xAxisSegment = OwnerChart.xAxisMain;

			AddNewIndicator();
		}

		/// <summary>
		/// Removes the indicator's components from the chart.
		/// </summary>
		internal override void OnRemove()
		{
			// Line series
			OwnerChart.ViewXY1.PointLineSeries.Remove(_lineSeries);
			// The series is removed from the chart's collection before it is disposed, so the
			// chart never holds a disposed series.
			_lineSeries.Dispose();

			_valueLabelSet.Close();

			// The base cleanup runs last, after this indicator's own components are released.
			base.OnRemove();
		}

		/// <summary>
		/// Returns the value of this indicator used in stacking.
		/// </summary>
		/// <param name="dependency">Dependent series.</param>
		/// <returns></returns>
		internal override string GetSeriesTitle(SeriesBaseXY dependency)
		{
			// The title serves as the stacking key, so two indicators with the same title share
			// one key.
			return Title;
		}

		/// <summary>
		/// Returns the number of leading periods without a calculated value.
		/// </summary>
		/// <param name="dependency">Dependent series.</param>
		/// <returns></returns>
		internal override int GetFirstPointIndex(SeriesBaseXY dependency = null)
		{
			// This is valid only after CalculateValuesUOS has run; before that it is 0.
			return _emptyPeriodCount;
		}

		/// <summary>
		/// Returns all tooltipable components contained in this Indicator.
		/// </summary>
		/// <returns></returns>
		public override double[][] GetIndicatorValues()
		{
			// Fetch values
			double[][] values = new double[1][];
			// The single domain holds the plotted Y values, not the shifted X positions.
			values[0] = _lineSeries.GetYValues();
			// Return
			return values;
		}

		/// <summary>
		/// Calculates values for the UO Smoothed indicator.
		/// </summary>
		/// <param name="xValues">Reference to the external X values.</param>
		/// <param name="highValues">External high prices.</param>
		/// <param name="lowValues">External low prices.</param>
		/// <returns></returns>
		internal double[] CalculateValuesUOS(double[] xValues, double[] highValues, double[] lowValues)
		{
			// Assign data sources
			double[] masterValues = xValues;
			int masterLength = masterValues.Length;

			// Assign possible offset from indicator dependencies
			indicatorOffset = 0;
			// Assign from indicator source
			if (_source != null)
			{
				double[][] indValues = _source.GetIndicatorValues();
				// An out-of-range source domain falls back to the first value array of the source
				// indicator, and the reset is stored so that later calculations use it too.
				if (_seriesIndex < 0 || _seriesIndex + 1 > indValues.Length)
				{
					_seriesIndex = 0;
				}
				masterValues = indValues[_seriesIndex];
				// The source indicator's own horizontal shift is inherited, so this line stays
				// aligned with the series it was computed from.
				indicatorOffset = _source.indicatorOffset;
			}
			// Assign from primary data
			else if (_ohlcField != null)
			{
				OhlcData[] data = OwnerChart.GetCurrentData();
				switch (_ohlcField)
				{
					case OhlcField.Open:
						masterValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
						break;

					case OhlcField.High:
						masterValues = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
						break;

					case OhlcField.Low:
						masterValues = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
						break;

					case OhlcField.Close:
						masterValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
						break;

					case OhlcField.Volume:
						masterValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
						break;

					case OhlcField.OpenInterest:
						masterValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
						break;

					default:
						break;
				}
			}
			// The calculation receives the resolved source values together with the high and low
			// arrays as passed in, so only the first argument follows the indicator or OHLC source
			// selection.
			double[] returnValues = TechnicalAnalysisRoutines.CalculateUltimateOscillatorSmoothed(masterValues, highValues, lowValues, PeriodCountShort, PeriodCountMid, PeriodCountLong, MovingAverageType);

			// Store empty period count
			if (returnValues != null)
			{
				// Leading periods with no value are the difference in length, measured against the
				// xValues length and not against the resolved source. With 100 bars and 72 results
				// this is 28, and the first point is drawn 28 periods to the right.
				_emptyPeriodCount = masterLength - returnValues.Length;
			}
			else
			{
				// A null result leaves no leading gap, so GetStartingPoint reports 0 for dependent
				// indicators.
				_emptyPeriodCount = 0;
			}
			// Return
			return returnValues;
		}

		/// <summary>
		/// Takes care of the tasks after the Indicator's calculation is complete.
		/// </summary>
		/// <param name="xValues">Reference to the external X values.</param>
		/// <param name="yValues">Reference to the external Y values.</param>
		internal void FinishValuesUOS(double[] xValues, double[] yValues)
		{
			// The series is cleared first, so a failed or null calculation leaves an empty line
			// and not the previous values.
			this._lineSeries.Clear();

			// An empty yValues array would make the index below equal to -1, so callers are
			// expected to pass null rather than an empty array when there is no result.
			if (xValues != null && yValues != null)
			{
				// Offset indicator data, if necessary
				double[] calculatedXValues = new double[yValues.Length];
				for (int i = 0; i < yValues.Length; i++)
				{
					// Each result takes the X past the empty leading periods plus any inherited
					// offset. With 27 empty periods and offset 0, the first point
					// lands at xValues[27]. This reads xValues past the offsets, so xValues must hold those plus
					// yValues.Length entries.
					calculatedXValues[i] = xValues[i + _emptyPeriodCount + indicatorOffset];
				}
				// Add new values
				_lineSeries.AddPoints(calculatedXValues, yValues, false);
				// Update value label
				_valueLabelSet.SetValue(yValues[yValues.Length - 1]);
			}
			else
			{
				// Update value label with an impossible value, so it is hidden
				_valueLabelSet.SetValue(double.MaxValue);
			}

			// Other indicators are notified only after the new points are in the series, because
			// they read them through GetIndicatorValues.
			foreach (Indicator ind in OwnerChart.Indicators)
			{
				ind.SignalDataChange(this);
			}

			// Dependency update
			PerformReset();
		}

		/// <summary>
		/// Updates the ValueLabelType to be shown on chart.
		/// </summary>
		/// <param name="valueType">ValueLabelType to be used.</param>
		internal override void SetValueLabelStyle(ValueLabelType valueType)
		{
			// Value label set
			_valueLabelSet.ConfigValueLabelType(valueType);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns or sets the number of time periods for the shortest average in Ultimate Oscillator calculations. Defaults to 7.
		/// </summary>
		[Description("The number of time periods for the shortest average in Ultimate Oscillator calculations, set to 7 periods by default.")]
		[DefaultValue(typeof(int), "7")]
		public int PeriodCountShort
		{
			get { return (int)GetValue(PeriodCountShortProperty); }
			set { SetValue(PeriodCountShortProperty, value); }
		}

		/// <summary>
		/// Returns or sets the number of time periods for the middle average in Ultimate Oscillator calculations. Defaults to 14.
		/// </summary>
		[Description("The number of time periods for the middle average in Ultimate Oscillator calculations, set to 14 periods by default.")]
		[DefaultValue(typeof(int), "14")]
		public int PeriodCountMid
		{
			get { return (int)GetValue(PeriodCountMidProperty); }
			set { SetValue(PeriodCountMidProperty, value); }
		}

		/// <summary>
		/// Returns or sets the number of time periods for the longest average in Ultimate Oscillator calculations. Defaults to 28.
		/// </summary>
		[Description("The number of time periods for the longest average in Ultimate Oscillator calculations, set to 28 periods by default.")]
		[DefaultValue(typeof(int), "28")]
		public int PeriodCountLong
		{
			get { return (int)GetValue(PeriodCountLongProperty); }
			set { SetValue(PeriodCountLongProperty, value); }
		}

		/// <summary>
		/// Returns or sets which MovingAverageType is to be used in Ultimate Oscillator Smoothed calculations. Defaults to ExponentialMovingAverage.
		/// </summary>
		[Description("Gets or sets which moving average is used during Ultimate Oscillator Smoothed calculations.")]
		[DefaultValue(MovingAverageType.ExponentialMovingAverage)]
		public MovingAverageType MovingAverageType
		{
			get { return (MovingAverageType)GetValue(MovingAverageTypeProperty); }
			set { SetValue(MovingAverageTypeProperty, value); }
		}

		/// <summary>
		/// Returns or sets the color of the Ultimate Oscillator line.
		/// </summary>
		[Description("Gets or sets the color of the Ultimate Oscillator line.")]
		public Color LineColor
		{
			get { return (Color)GetValue(LineColorProperty); }
			set { SetValue(LineColorProperty, value); }
		}

		/// <summary>
		/// Returns or sets the width of the Ultimate Oscillator line. Defaults to 2.
		/// </summary>
		[Description("Gets or sets the width of the Ultimate Oscillator line.")]
		[DefaultValue(typeof(double), "2")]
		public double LineWidth
		{
			get { return (double)GetValue(LineWidthProperty); }
			set { SetValue(LineWidthProperty, value); }
		}

		/// <summary>
		/// Determines whether the indicator's data should be clipped outside the segment it belongs to.
		/// </summary>
		[Description("Indicator is clipped outside the segment it belongs to.")]
		[DefaultValue(true)]
		public bool LimitYToStackSegment
		{
			get { return (bool)GetValue(LimitYToStackSegmentProperty); }
			set { SetValue(LimitYToStackSegmentProperty, value); }
		}

		#endregion

		#region Indicator dependencies

		/// <summary>
		/// Identifies the PeriodCountShort dependency property.
		/// </summary>
		public static readonly DependencyProperty PeriodCountShortProperty =
			DependencyProperty.Register("PeriodCountShort", 
			typeof(int), 
			typeof(UltimateOscillatorSmoothed),
			new PropertyMetadata(7, new PropertyChangedCallback(PeriodCountShortChanged)));

		/// <summary>
		/// Identifies the PeriodCountMid dependency property.
		/// </summary>
		public static readonly DependencyProperty PeriodCountMidProperty =
			DependencyProperty.Register("PeriodCountMid", 
			typeof(int), 
			typeof(UltimateOscillatorSmoothed),
			new PropertyMetadata(14, new PropertyChangedCallback(PeriodCountMidChanged)));

		/// <summary>
		/// Identifies the PeriodCountLong dependency property.
		/// </summary>
		public static readonly DependencyProperty PeriodCountLongProperty =
			DependencyProperty.Register("PeriodCountLong", 
			typeof(int), 
			typeof(UltimateOscillatorSmoothed),
			new PropertyMetadata(28, new PropertyChangedCallback(PeriodCountLongChanged)));

		/// <summary>
		/// Identifies the MovingAverageType dependency property.
		/// </summary>
		public static readonly DependencyProperty MovingAverageTypeProperty =
			DependencyProperty.Register("MovingAverageType", 
			typeof(MovingAverageType), 
			typeof(UltimateOscillatorSmoothed),
			new PropertyMetadata(DEFAULT_INDICATOR_TYPE, new PropertyChangedCallback(MovingAverageTypeChanged)));

		/// <summary>
		/// Identifies the LineColor dependency property.
		/// </summary>
		public static readonly DependencyProperty LineColorProperty =
			DependencyProperty.Register("LineColor", 
			typeof(Color), 
			typeof(UltimateOscillatorSmoothed),
			new PropertyMetadata(Definitions.AppearanceSettings.IndicatorRed, new PropertyChangedCallback(LineColorChanged)));

		/// <summary>
		/// Identifies the LineWidth dependency property.
		/// </summary>
		public static readonly DependencyProperty LineWidthProperty =
			DependencyProperty.Register("LineWidth", 
			typeof(double), 
			typeof(UltimateOscillatorSmoothed),
			new PropertyMetadata(2D, new PropertyChangedCallback(LineWidthChanged)));

		/// <summary>
		/// Identifies the LimitYToStackSegment dependency property.
		/// </summary>
		public static readonly DependencyProperty LimitYToStackSegmentProperty =
			DependencyProperty.Register("LimitYToStackSegment", 
			typeof(bool), 
			typeof(UltimateOscillatorSmoothed),
			new PropertyMetadata(true, new PropertyChangedCallback(LimitYToStackSegmentChanged)));

		#region DP methods

		/// <summary>
		/// Handles PeriodCountShort DependencyPropertyChanged events.
		/// </summary>
		/// <param name="o"></param>
		/// <param name="e"></param>
		private static void PeriodCountShortChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			// Convert
			UltimateOscillatorSmoothed indicator = (UltimateOscillatorSmoothed)o;

			// Verify if the object exists yet
			if (indicator._lineSeries == null)
			{
				// This callback fires during construction and property setup before OnInitial
				// creates the series, so the change is ignored until then. The calculation picks
				// up the value later.
				return;
			}

			// Set the new value to the object
			if ((int)e.NewValue < 1)
			{
				// Setting the property here re-enters this callback with 1, which triggers its own
				// update. This call then updates a second time with the clamped value already
				// stored.
				indicator.PeriodCountShort = 1;
			}

			// Refresh values
			indicator.Update(IndicatorUpdateFlags.Data);
		}

		/// <summary>
		/// Handles PeriodCountMid DependencyPropertyChanged events.
		/// </summary>
		/// <param name="o"></param>
		/// <param name="e"></param>
		private static void PeriodCountMidChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			// Convert
			UltimateOscillatorSmoothed indicator = (UltimateOscillatorSmoothed)o;

			// Verify if the object exists yet
			if (indicator._lineSeries == null)
			{
				return;
			}

			// Set the new value to the object
			if ((int)e.NewValue < 1)
			{
				// Values below 1 are clamped to 1 through re-entry, the same as for the short
				// period.
				indicator.PeriodCountMid = 1;
			}

			// Refresh values
			indicator.Update(IndicatorUpdateFlags.Data);
		}

		/// <summary>
		/// Handles PeriodCountLong DependencyPropertyChanged events.
		/// </summary>
		/// <param name="o"></param>
		/// <param name="e"></param>
		private static void PeriodCountLongChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			// Convert
			UltimateOscillatorSmoothed indicator = (UltimateOscillatorSmoothed)o;

			// Verify if the object exists yet
			if (indicator._lineSeries == null)
			{
				return;
			}

			// Set the new value to the object
			if ((int)e.NewValue < 1)
			{
				// Values below 1 are clamped to 1 through re-entry, the same as for the short
				// period.
				indicator.PeriodCountLong = 1;
			}

			// Refresh values
			indicator.Update(IndicatorUpdateFlags.Data);
		}

		/// <summary>
		/// Handles MovingAverageType DependencyPropertyChanged events.
		/// </summary>
		/// <param name="o"></param>
		/// <param name="e"></param>
		private static void MovingAverageTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			// Convert
			UltimateOscillatorSmoothed indicator = (UltimateOscillatorSmoothed)o;

			// Verify if the object exists yet
			if (indicator._lineSeries == null)
			{
				return;
			}

			// Refresh values
			indicator.Update(IndicatorUpdateFlags.Data);
		}

		/// <summary>
		/// Handles LineColor DependencyPropertyChanged events.
		/// </summary>
		/// <param name="o"></param>
		/// <param name="e"></param>
		private static void LineColorChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			// Convert
			UltimateOscillatorSmoothed indicator = (UltimateOscillatorSmoothed)o;

			// Verify if the object exists yet
			if (indicator._lineSeries == null)
			{
				return;
			}

			// Call from the dispatcher queue, since this is an UI thread things
			indicator.Begin_InternalChange(delegate
			{
				// The width is read from the property at execution time, while the color comes
				// from the event arguments.
				ChartRoutines.UpdateLineAndPointStyle(indicator._lineSeries, indicator.LineWidth, (Color)e.NewValue);
				indicator._valueLabelSet.SetValueLabelStyle((Color)e.NewValue);

				// Refresh values
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		/// <summary>
		/// Handles LineWidth DependencyPropertyChanged events.
		/// </summary>
		/// <param name="o"></param>
		/// <param name="e"></param>
		private static void LineWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			// Convert
			UltimateOscillatorSmoothed indicator = (UltimateOscillatorSmoothed)o;

			// Verify if the object exists yet
			if (indicator._lineSeries == null)
			{
				return;
			}

			// Call from the dispatcher queue, since this is an UI thread things
			indicator.Begin_InternalChange(delegate
			{
				ChartRoutines.UpdateLineAndPointStyle(indicator._lineSeries, (double)e.NewValue, indicator.LineColor);

				// Refresh values
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		/// <summary>
		/// Handles LimitYToStackSegment DependencyPropertyChanged events.
		/// </summary>
		/// <param name="o"></param>
		/// <param name="e"></param>
		private static void LimitYToStackSegmentChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			// Convert
			UltimateOscillatorSmoothed indicator = (UltimateOscillatorSmoothed)o;

			// Verify if the object exists yet
			if (indicator._lineSeries == null)
			{
				return;
			}

			// Call from the dispatcher queue, since this is an UI thread things
			indicator.Begin_InternalChange(delegate
			{
				// The series and the value label are kept in step so that both clip the same way.
				indicator._lineSeries.LimitYToStackSegment = (bool)e.NewValue;
				indicator._valueLabelSet.SetHidden((bool)e.NewValue);

				// Refresh values
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		#endregion

		#endregion
	}
}
