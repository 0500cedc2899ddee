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
	/// Represents a calculated Vertical Horizontal Filter shown on the TradingChart.
	/// </summary>
	public class VerticalHorizontalFilter : SegmentIndicator
	{
		// Line series
		internal PointLineSeries _lineSeries;

		// Segment axes
		internal AxisX _xAxisSegment;
		internal ValueLabelLine _valueLabelSet;

		// Number of leading periods without a calculated value
		internal int _emptyPeriodCount;

		// Indicator's name
		private const string INDICATOR_NAME = "VHF";

		/// <summary>
		/// Creates an instance of the VerticalHorizontalFilter type.
		/// </summary>
		public VerticalHorizontalFilter() : base(null, null)
		{
			Title = INDICATOR_NAME;
			LineColor = Definitions.AppearanceSettings.IndicatorGreen;
		}

		#region Initialization

		/// <summary>
		/// Creates a Vertical Horizontal Filter object.
		/// </summary>
		private void AddNewIndicator()
		{
			// Line series
			_lineSeries = new PointLineSeries(OwnerChart.ViewXY1, _xAxisSegment, yAxisSeg);
			_lineSeries.LineStyle.Width = LineWidth;
			_lineSeries.Title.Text = Title;
			_lineSeries.Tag = this;
			OwnerChart.ViewXY1.PointLineSeries.Add(_lineSeries);
			_lineSeries.LimitYToStackSegment = LimitYToStackSegment;
			ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, LineColor);
			// Y axis is fixed to 0..100, the range this indicator is drawn in.
			yAxisSeg.SetRange(0, 100);
			yAxisSeg.Title.Text = Title;
			// Value label set
			_valueLabelSet = new ValueLabelLine(OwnerChart, _xAxisSegment, yAxisSeg);
			_valueLabelSet.SetValueLabelStyle(LineColor);
			_valueLabelSet.SetHidden(LimitYToStackSegment);
			OwnerChart.volumeGridLines.Add(_valueLabelSet);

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
			// The segment X axis must be set before AddNewIndicator uses it.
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
			// The series is removed from the chart before it is disposed.
			_lineSeries.Dispose();

			_valueLabelSet.Close();

			base.OnRemove();
		}

		/// <summary>
		/// Returns the value of this indicator used in stacking.
		/// </summary>
		/// <param name="dependency">Dependent series.</param>
		/// <returns></returns>
		internal override string GetSeriesTitle(SeriesBaseXY dependency)
		{
			// The title is the stacking key.
			return Title;
		}

		/// <summary>
		/// Returns the number of leading periods without a calculated value.
		/// </summary>
		/// <param name="dependency">Dependent series.</param>
		/// <returns></returns>
		internal override int GetFirstPointIndex(SeriesBaseXY dependency = null)
		{
			// The value is current only after CalculateValuesVHF; before that it is 0.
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
			values[0] = _lineSeries.GetYValues();
			// Return
			return values;
		}

		/// <summary>
		/// Calculates values for the Vertical Horizontal Filter indicator.
		/// </summary>
		/// <param name="xValues">Reference to the external X values.</param>
		/// <returns></returns>
		internal double[] CalculateValuesVHF(double[] xValues)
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
				// An invalid domain falls back to the source's first value array, and the reset is
				// stored.
				if (_seriesIndex < 0 || _seriesIndex + 1 > indValues.Length)
				{
					_seriesIndex = 0;
				}
				masterValues = indValues[_seriesIndex];
				// The inherited offset keeps this line aligned with a shifted source indicator.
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
			// The period count is read from the property; values below 1 have already been clamped
			// by PeriodCountChanged once the series exists.
			double[] returnValues = TechnicalAnalysisRoutines.CalculateVerticalHorizontalFilter(masterValues, PeriodCount);

			// Store empty period count
			if (returnValues != null)
			{
				// The leading gap is the xValues length minus the number of results. With 100 bars
				// and 72 results this is 28.
				_emptyPeriodCount = masterLength - returnValues.Length;
			}
			else
			{
				// A null result leaves a gap of 0 for dependents.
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
		internal void FinishValuesVHF(double[] xValues, double[] yValues)
		{
			// The series is cleared first, so a null result leaves no stale line.
			this._lineSeries.Clear();

			// An empty yValues array would index -1 below, so "no result" has to arrive as null.
			if (xValues != null && yValues != null)
			{
				// Offset indicator data, if necessary
				double[] calculatedXValues = new double[yValues.Length];
				for (int i = 0; i < yValues.Length; i++)
				{
					// The X position is the input X past the empty periods plus the inherited
					// offset. For i = 5 with 28 empty periods, the point is at xValues[33]. xValues must be
					// that much longer than yValues.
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

			// Dependents are notified only after the new points are stored, since they read them
			// back through GetIndicatorValues.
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
		/// Returns or sets the number of time periods in the Vertical Horizontal Filter calculation. Defaults to 28
		/// </summary>
		[Description("The number of time periods in the Vertical Horizontal Filter calculation, set to 28 periods by default.")]
		[DefaultValue(typeof(int), "28")]
		public int PeriodCount
		{
			get { return (int)GetValue(PeriodCountProperty); }
			set { SetValue(PeriodCountProperty, value); }
		}

		/// <summary>
		/// Returns or sets the color of the Vertical Horizontal Filter line.
		/// </summary>
		[Description("Gets or sets the color of the Vertical Horizontal Filter line.")]
		public Color LineColor
		{
			get { return (Color)GetValue(LineColorProperty); }
			set { SetValue(LineColorProperty, value); }
		}

		/// <summary>
		/// Returns or sets the width of the Vertical Horizontal Filter line. Defaults to 2.
		/// </summary>
		[Description("Gets or sets the width of the Vertical Horizontal Filter line.")]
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
		/// Identifies the PeriodCount dependency property.
		/// </summary>
		public static readonly DependencyProperty PeriodCountProperty =
			DependencyProperty.Register("PeriodCount", 
			typeof(int), 
			typeof(VerticalHorizontalFilter),
			new PropertyMetadata(28, new PropertyChangedCallback(PeriodCountChanged)));

		/// <summary>
		/// Identifies the LineColor dependency property.
		/// </summary>
		public static readonly DependencyProperty LineColorProperty =
			DependencyProperty.Register("LineColor", 
			typeof(Color), 
			typeof(VerticalHorizontalFilter),
			new PropertyMetadata(Definitions.AppearanceSettings.IndicatorGreen, new PropertyChangedCallback(LineColorChanged)));

		/// <summary>
		/// Identifies the LineWidth dependency property.
		/// </summary>
		public static readonly DependencyProperty LineWidthProperty =
			DependencyProperty.Register("LineWidth", 
			typeof(double), 
			typeof(VerticalHorizontalFilter),
			new PropertyMetadata(2D, new PropertyChangedCallback(LineWidthChanged)));

		/// <summary>
		/// Identifies the LimitYToStackSegment dependency property.
		/// </summary>
		public static readonly DependencyProperty LimitYToStackSegmentProperty =
			DependencyProperty.Register("LimitYToStackSegment", 
			typeof(bool), 
			typeof(VerticalHorizontalFilter),
			new PropertyMetadata(true, new PropertyChangedCallback(LimitYToStackSegmentChanged)));

		#region DP methods

		/// <summary>
		/// Handles PeriodCount DependencyPropertyChanged events.
		/// </summary>
		/// <param name="o"></param>
		/// <param name="e"></param>
		private static void PeriodCountChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			// Convert
			VerticalHorizontalFilter indicator = (VerticalHorizontalFilter)o;

			// Verify if the object exists yet
			if (indicator._lineSeries == null)
			{
				// This ignores changes made before OnInitial creates the series; the calculation
				// reads the value later.
				return;
			}

			// Set the new value to the object
			if ((int)e.NewValue < 1)
			{
				// The re-entrant set runs this callback again with 1, so the update below runs
				// twice.
				indicator.PeriodCount = 1;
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
			VerticalHorizontalFilter indicator = (VerticalHorizontalFilter)o;

			// Verify if the object exists yet
			if (indicator._lineSeries == null)
			{
				return;
			}

			// Call from the dispatcher queue, since this is an UI thread things
			indicator.Begin_InternalChange(delegate
			{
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
			VerticalHorizontalFilter indicator = (VerticalHorizontalFilter)o;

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
			VerticalHorizontalFilter indicator = (VerticalHorizontalFilter)o;

			// Verify if the object exists yet
			if (indicator._lineSeries == null)
			{
				return;
			}

			// Call from the dispatcher queue, since this is an UI thread things
			indicator.Begin_InternalChange(delegate
			{
				// The series and the label clip together.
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
