using System;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Trader.TechnicalIndicators;
using AxisX = ElvaRo.WinForms.Charting.Axes.AxisX;
using AxisY = ElvaRo.WinForms.Charting.Axes.AxisY;


namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
	/// <summary>
	/// Schaff Trend Cycle Signal technical indicator (STC).
	/// </summary>
	public class SchaffTrendCycleSignal : SegmentIndicator
	{
		#region Private constants


		//Default values for public indicator properties.
		private const string DefaultIndicatorTitle = "STC Signal";

		private const int DefaultLongPeriodCount = 50;

		private const int DefaultShortPeriodCount = 23;

		private const int DefaultSignalPeriodCount = 3;

		private const int DefaultFirstStochasticPeriods = 10;

		private const int DefaultFirstStochKPeriods = 3;

		private const int DefaultFirstStochDPeriods = 3;

		private const int DefaultSecondStochasticPeriods = 10;

		private const int DefaultSecondStochKPeriods = 3;

		private const int DefaultSecondStochDPeriods = 3;

		private const double DefaultLineWidth = 2;

		private const bool DefaultLimitYToStackSegment = true;

		private const MovingAverageType DefaultMovingAverageShort = MovingAverageType.ExponentialMovingAverage;

		private const MovingAverageType DefaultMovingAverageLong = MovingAverageType.ExponentialMovingAverage;

		private const MovingAverageType DefaultMovingAverageSignal = MovingAverageType.ExponentialMovingAverage;

		private const MovingAverageType DefaultMovingAverageFirstStochK = MovingAverageType.ExponentialMovingAverage;

		private const MovingAverageType DefaultMovingAverageFirstStochD = MovingAverageType.ExponentialMovingAverage;

		private const MovingAverageType DefaultMovingAverageSecondStochK = MovingAverageType.ExponentialMovingAverage;

		private const MovingAverageType DefaultMovingAverageSecondStochD = MovingAverageType.ExponentialMovingAverage;


		#endregion


		#region Private fields


		//Indicator calculation start index.
		internal int _indicatorStartIndex;

		//Schaff Trend Cycle Signal indicator settings.
		internal int _longPeriodCount = DefaultLongPeriodCount;

		internal int _shortPeriodCount = DefaultShortPeriodCount;

		internal int _signalPeriodCount = DefaultSignalPeriodCount;
		internal MovingAverageType _movingAverageShort = DefaultMovingAverageShort;
		internal MovingAverageType _movingAverageLong = DefaultMovingAverageLong;
		internal MovingAverageType _movingAverageSignal = DefaultMovingAverageSignal;

		internal int _firstStochasticPeriods = DefaultFirstStochasticPeriods;

		internal int _firstStochKPeriods = DefaultFirstStochKPeriods;

		internal int _firstStochDPeriods = DefaultFirstStochDPeriods;

		internal int _secondStochasticPeriods = DefaultSecondStochasticPeriods;

		internal int _secondStochKPeriods = DefaultSecondStochKPeriods;

		internal int _secondStochDPeriods = DefaultSecondStochDPeriods;

		internal MovingAverageType _movingAverageFirstStochK = DefaultMovingAverageFirstStochK;

		internal MovingAverageType _movingAverageFirstStochD = DefaultMovingAverageFirstStochD;

		internal MovingAverageType _movingAverageSecondStochK = DefaultMovingAverageSecondStochK;

		internal MovingAverageType _movingAverageSecondStochD = DefaultMovingAverageSecondStochD;

		//Appearance settings.
		internal double _lineWidth = DefaultLineWidth;

		internal Color _lineColor = Definitions.AppearanceSettings.IndicatorPale;

		internal bool _limitYToSegment = DefaultLimitYToStackSegment;

		//Current series data.
		private AxisX _axisX;
		private PointLineSeries _schaffLineSeries;
		internal ValueLabel _axisYmanager;


		#endregion


		/// <summary>
		/// Public constructor.
		/// </summary>
		public SchaffTrendCycleSignal() : base(null, null)
		{
			//By default, set indicator title to Schaff Trend Cycle Signal.
			Title = DefaultIndicatorTitle;

			//By default, set Schaff Trend Cycle Signal line color to be pale, when the indicator is used in another.
			//In this context, the signal indicator is somewhat independent from the indicator it is the signal from,
			//therefore the appearance should not be kept as the indicator's as would happen normally.
			LineColor = Definitions.AppearanceSettings.IndicatorPale;
		}


		#region Public properties


		/// <summary>
		/// Gets or sets the long period count for MACD calculations.
		/// </summary>
		[Description("Gets or sets the long period count for MACD calculations.")]
		[DefaultValue(typeof(int), "50")]
		public int LongPeriodCount
		{
			get
			{
				return _longPeriodCount;
			}
			set
			{
				//Restrict inputs to valid values.
				if (value < 1)
				{
					// Values below 1 are clamped to 1 instead of rejected, so the setter never
					// throws.
					value = 1;
				}

				_longPeriodCount = value;
				if (_schaffLineSeries != null)
				{
					// Every calculation setting triggers a full data update only after the series
					// has been created. Earlier sets just store the value for the first
					// calculation.
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets the short period count for MACD calculations.
		/// </summary>
		[Description("Gets or sets the short period count for MACD calculations.")]
		[DefaultValue(typeof(int), "23")]
		public int ShortPeriodCount
		{
			get
			{
				return _shortPeriodCount;
			}
			set
			{
				//Restrict inputs to valid values.
				if (value < 1)
				{
					value = 1;
				}

				_shortPeriodCount = value;
				if (_schaffLineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets the signal line period count for MACD calculations.
		/// </summary>
		[Description("Gets or sets the signal line period count for MACD calculations.")]
		[DefaultValue(typeof(int), "3")]
		public int SignalPeriodCount
		{
			get
			{
				return _signalPeriodCount;
			}
			set
			{
				//Restrict inputs to valid values.
				if (value < 1)
				{
					value = 1;
				}

				_signalPeriodCount = value;
				if (_schaffLineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets the time period count used to calculate the first Stochastic. This means the lookback periods when finding the highest and lowest values.
		/// </summary>
		[Description(
			"Gets or sets the time period count used to calculate the first Stochastic. This means the lookback periods when finding the highest and lowest values.")]
		[DefaultValue(typeof(int), "10")]
		public int FirstStochasticPeriods
		{
			get
			{
				return _firstStochasticPeriods;
			}
			set
			{
				//Restrict inputs to valid values.
				if (value < 1)
				{
					value = 1;
				}

				_firstStochasticPeriods = value;
				if (_schaffLineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets the time period count used to smooth the first Stochastic (%K).
		/// </summary>
		[Description("Gets or sets the time period count used to smooth the first Stochastic (%K).")]
		[DefaultValue(typeof(int), "3")]
		public int FirstStochKPeriods
		{
			get
			{
				return _firstStochKPeriods;
			}
			set
			{
				//Restrict inputs to valid values.
				if (value < 1)
				{
					value = 1;
				}

				_firstStochKPeriods = value;
				if (_schaffLineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets the time period count used to calculate the first %D values.
		/// </summary>
		[Description("Gets or sets the time period count used to calculate the first %D values.")]
		[DefaultValue(typeof(int), "3")]
		public int FirstStochDPeriods
		{
			get
			{
				return _firstStochDPeriods;
			}
			set
			{
				//Restrict inputs to valid values.
				if (value < 1)
				{
					value = 1;
				}

				_firstStochDPeriods = value;
				if (_schaffLineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets the time period count used to calculate the second Stochastic. This means the lookback periods when finding the highest and lowest values.
		/// </summary>
		[Description(
			"Gets or sets the time period count used to calculate the second Stochastic. This means the lookback periods when finding the highest and lowest values.")]
		[DefaultValue(typeof(int), "10")]
		public int SecondStochasticPeriods
		{
			get
			{
				return _secondStochasticPeriods;
			}
			set
			{
				//Restrict inputs to valid values.
				if (value < 1)
				{
					value = 1;
				}

				_secondStochasticPeriods = value;
				if (_schaffLineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets the time period count used to smooth the second Stochastic (%K).
		/// </summary>
		[Description("Gets or sets the time period count used to smooth the second Stochastic (%K).")]
		[DefaultValue(typeof(int), "3")]
		public int SecondStochKPeriods
		{
			get
			{
				return _secondStochKPeriods;
			}
			set
			{
				//Restrict inputs to valid values.
				if (value < 1)
				{
					value = 1;
				}

				_secondStochKPeriods = value;
				if (_schaffLineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets the time period count used to calculate the second %D values, in other words the final STC values.
		/// </summary>
		[Description(
			"Gets or sets the time period count used to calculate the second %D values, in other words the final STC values.")]
		[DefaultValue(typeof(int), "3")]
		public int SecondStochDPeriods
		{
			get
			{
				return _secondStochDPeriods;
			}
			set
			{
				//Restrict inputs to valid values.
				if (value < 1)
				{
					value = 1;
				}

				_secondStochDPeriods = value;
				if (_schaffLineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}


		/// <summary>
		/// Gets or sets which moving average type is used to calculate the short moving average in MACD calculations.
		/// </summary>
		[Description("Gets or sets which moving average type is used to calculate the short moving average in MACD calculations.")]
		[DefaultValue(DefaultMovingAverageShort)]
		public MovingAverageType MovingAverageShort
		{
			get
			{
				return _movingAverageShort;
			}
			set
			{
				_movingAverageShort = value;
				if (_schaffLineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets which moving average type is used to calculate the long moving average in MACD calculations.
		/// </summary>
		[Description("Gets or sets which moving average type is used to calculate the long moving average in MACD calculations.")]
		[DefaultValue(DefaultMovingAverageLong)]
		public MovingAverageType MovingAverageLong
		{
			get
			{
				return _movingAverageLong;
			}
			set
			{
				_movingAverageLong = value;
				if (_schaffLineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets which moving average type is used to calculate the signal line in MACD calculations.
		/// </summary>
		[Description("Gets or sets which moving average type is used to calculate the signal line in MACD calculations.")]
		[DefaultValue(DefaultMovingAverageSignal)]
		public MovingAverageType MovingAverageSignal
		{
			get
			{
				return _movingAverageSignal;
			}
			set
			{
				_movingAverageSignal = value;
				if (_schaffLineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets which moving average type is used to calculate the first Stochastic %K values.
		/// </summary>
		[Description("Gets or sets which moving average type is used to calculate the first Stochastic %K values.")]
		[DefaultValue(DefaultMovingAverageSignal)]
		public MovingAverageType MovingAverageFirstStochK
		{
			get
			{
				return _movingAverageFirstStochK;
			}
			set
			{
				_movingAverageFirstStochK = value;
				if (_schaffLineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets which moving average type is used to calculate the first Stochastic %D values.
		/// </summary>
		[Description("Gets or sets which moving average type is used to calculate the first Stochastic %D values.")]
		[DefaultValue(DefaultMovingAverageSignal)]
		public MovingAverageType MovingAverageFirstStochD
		{
			get
			{
				return _movingAverageFirstStochD;
			}
			set
			{
				_movingAverageFirstStochD = value;
				if (_schaffLineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets which moving average type is used to calculate the second Stochastic %K values.
		/// </summary>
		[Description("Gets or sets which moving average type is used to calculate the second Stochastic %K values.")]
		[DefaultValue(DefaultMovingAverageSignal)]
		public MovingAverageType MovingAverageSecondStochK
		{
			get
			{
				return _movingAverageSecondStochK;
			}
			set
			{
				_movingAverageSecondStochK = value;
				if (_schaffLineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Gets or sets which moving average type is used to calculate the second Stochastic %D values.
		/// </summary>
		[Description("Gets or sets which moving average type is used to calculate the second Stochastic %D values.")]
		[DefaultValue(DefaultMovingAverageSignal)]
		public MovingAverageType MovingAverageSecondStochD
		{
			get
			{
				return _movingAverageSecondStochD;
			}
			set
			{
				_movingAverageSecondStochD = value;
				if (_schaffLineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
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
				return _lineWidth;
			}
			set
			{
				//Update line width.
				Action d = delegate
										  {
											  // The value is captured by the closure, so the
											  // queued update applies the width that was set even
											  // if another set occurs before it runs.
											  ChartRoutines.UpdateLineAndPointStyle(_schaffLineSeries, value, LineColor);
											  Update(IndicatorUpdateFlags.Appearance);
										  };
				_lineWidth = value;
				if (_schaffLineSeries != null)
				{
					// Before the graphical objects exist, only the field is stored.
					// CreateGraphicalObjects reads it when it builds the series.
					ApplyIfConstructed(d);
				}
			}
		}

		/// <summary>
		/// Gets or sets the line color.
		/// </summary>
		[Description("Gets or sets the line color.")]
		public Color LineColor
		{
			get
			{
				return _lineColor;
			}
			set
			{
				//Update line color.
				Action d = delegate
										  {
											  ChartRoutines.UpdateLineAndPointStyle(_schaffLineSeries, LineWidth, value);
											  // The axis handler exists whenever the series does,
											  // because both are created together in
											  // CreateGraphicalObjects.
											  _axisYmanager.SetValueLabelColor(value);
											  Update(IndicatorUpdateFlags.Appearance);
										  };
				_lineColor = value;
				if (_schaffLineSeries != null)
				{
					ApplyIfConstructed(d);
				}
			}
		}


		/// <summary>
		/// Indicator is clipped outside the segment it belongs to.
		/// </summary>
		[Description("Indicator is clipped outside the segment it belongs to.")]
		[DefaultValue(DefaultLimitYToStackSegment)]
		public bool LimitYToStackSegment
		{
			get
			{
				return _limitYToSegment;
			}
			set
			{
				Action d = delegate
										  {
											  // The queued delegate is only added after the null
											  // check, so the series is non-null when it runs.
											  _schaffLineSeries.LimitYToStackSegment = value;
											  _axisYmanager.SetVisibilityOfYOutofBoundsValue(value);
											  Update(IndicatorUpdateFlags.Appearance);
										  };
				_limitYToSegment = value;
				if (_schaffLineSeries != null)
				{
					ApplyIfConstructed(d);
				}
			}
		}


		#endregion


		#region Internal methods


		//At chart initialize.
		internal override void AttachToChart(TradingChart chart)
		{
			base.AttachToChart(chart);

			// The X axis is taken from the owner chart after base initialization, which supplies
			// the owner, view and Y axis used below.
			_axisX = _owner._xAxis;

			CreateGraphicalObjects();
		}


		//Construct chart objects.
		private void CreateGraphicalObjects()
		{
			//Create the line series for the Schaff Trend Cycle Signal indicator.
			_schaffLineSeries = new PointLineSeries(_view, _axisX, _segmentYAxis);
			// The tag links the series back to this indicator.
			_schaffLineSeries.Tag = this;

			//Set tooltip text.
			_schaffLineSeries.Title.Text = Title;

			//Don't support user interaction.
			_schaffLineSeries.Highlight = Highlight.None;
			// Interaction is turned off so the user cannot select or drag the computed line.
			_schaffLineSeries.AllowUserInteraction = false;

			_schaffLineSeries.LimitYToStackSegment = LimitYToStackSegment;

			//Add the new series to the chart.
			_view.PointLineSeries.Add(_schaffLineSeries);

			//Set the indicator title.
			_segmentYAxis.Title.Text = Title;

			//Set the appearance of the new series and axis.
			ChartRoutines.UpdateLineAndPointStyle(_schaffLineSeries, LineWidth, LineColor);

			// The bounds handler is registered with the owner so the Y axis range follows the
			// data. It is terminated in CompleteTerminate.
			_axisYmanager = new ValueLabel(_owner, _axisX, _segmentYAxis);
			_axisYmanager.SetValueLabelColor(LineColor);
			_axisYmanager.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			_owner._indicatorPanes.Add(_axisYmanager);

			// Marks the objects as built so base class logic can tell that the series and axis are
			// ready.
			_objectsConstructed = true;
		}

		internal override void RemoveIndicator()
		{
			// The series is removed from the view before it is disposed, so the view never holds a
			// disposed series.
			_view.PointLineSeries.Remove(_schaffLineSeries);

			//Destroy chart objects.
			_schaffLineSeries.Dispose();
			// The axis handler's terminate method runs before the base terminate, which may
			// release the shared view and axis.
			_axisYmanager.Dispose();

			base.RemoveIndicator();
		}


		/// <summary>
		/// Resolves the input in priority order: a source indicator, then a price field, then the
		/// passed-in values. It then runs the STC calculation and records where the results start
		/// relative to the input data.
		/// </summary>
		internal double[] ExecuteIndicatorCalculations(double[] sourceValues, double[] highValues, double[] lowValues)
		{
			var dataPointValues = sourceValues;
			// The point count is taken from the argument before any source substitution. The start
			// index below is therefore measured against the passed-in array length, not the length
			// of the substituted source data.
			long nOriginalPoints = dataPointValues.Length;

			// Reset on every calculation so a price-field or direct source never keeps an offset
			// left over from an earlier indicator source.
			_offset = 0;

			//Check if the indicator uses another indicator as its source.
			if (_sourceIndicator != null)
			{
				//Get the source indicator calculation results.
				var sourceIndicatorResults = _sourceIndicator.GetIndicatorValues();
				// An out-of-range source index falls back to the first result array instead of
				// throwing. The stored index is changed too, so later calls read that first array.
				if (_sourceIndex < 0 || _sourceIndex + 1 > sourceIndicatorResults.Length)
				{
					_sourceIndex = 0;
				}
				dataPointValues = sourceIndicatorResults[_sourceIndex];
				// The source indicator's offset is inherited so that shifts stack when indicators
				// are chained. Each level adds its own start index on top when placing points.
				_offset = _sourceIndicator._offset;
			}
			else if (_sourceField != null)
			{
				//Check if the indicator uses a price field as source.
				var rawData = _owner.GetCurrentData();

				// An OHLC field not listed here keeps the passed-in source values.
				switch (_sourceField)
				{
					case OhlcField.Open:
						dataPointValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(rawData);
						break;
					case OhlcField.High:
						dataPointValues = OhlcDataRoutines.GetHighValuesFromOhlcData(rawData);
						break;
					case OhlcField.Low:
						dataPointValues = OhlcDataRoutines.GetLowValuesFromOhlcData(rawData);
						break;
					case OhlcField.Close:
						dataPointValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(rawData);
						break;
					case OhlcField.Volume:
						dataPointValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(rawData);
						break;
					case OhlcField.OpenInterest:
						dataPointValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(rawData);
						break;
				}
			}

			//Get the indicator calculation results.
			var bufferedResults = TechnicalAnalysisRoutines.CalculateSchaffTrendCycleSignal(dataPointValues, highValues, lowValues, 	ShortPeriodCount, 
				LongPeriodCount, 	SignalPeriodCount,FirstStochasticPeriods, FirstStochKPeriods, FirstStochDPeriods, SecondStochasticPeriods,
                SecondStochKPeriods, SecondStochDPeriods, MovingAverageShort, MovingAverageLong, MovingAverageSignal,MovingAverageFirstStochK,MovingAverageFirstStochD,MovingAverageSecondStochK,MovingAverageSecondStochD);

			if (bufferedResults != null)
			{
				// Start index is the count of leading input points the calculation consumes before
				// its first output, e.g. 200 points and 150 results give 50. It assumes results
				// align to the end of the input, so the last result matches the last input point.
				_indicatorStartIndex = (int)(nOriginalPoints - bufferedResults.Length);
			}
			else
			{
				// No results means no leading gap. The series is then cleared and the axis range
				// is reset in PopulateSegmentSeries.
				_indicatorStartIndex = 0;
			}

			return bufferedResults;
		}

		/// <summary>
		/// Replaces the series contents with the new results and then propagates the change to
		/// dependent indicators. xValues must have at least as many entries as yValues.
		/// </summary>
		internal void PopulateSegmentSeries(double[] xValues, double[] yValues)
		{
			_schaffLineSeries.Clear();

			if (xValues != null && yValues != null)
			{
				var orderedXValues = new double[yValues.Length];
				for (var n = 0; n < yValues.Length; n++)
				{
					// Each X is taken the calculation start index plus the source offset further on, so
					// the first STC value lands on the bar it was computed for rather than at the
					// first bar. With a start index of 50 and an offset of 10, value 0 is drawn
					// at xValues[60].
					orderedXValues[n] = xValues[n + _indicatorStartIndex + _offset];
				}

				//Add new calculation results to series.
				_schaffLineSeries.AddPoints(orderedXValues, yValues, false);
				// The axis bounds handler receives the latest value, the last element of the
				// results.
				_axisYmanager.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
			}
			else
			{
				// double.MaxValue is passed when there is no data at all.
				_axisYmanager.SetValueLabelPositionAndText(double.MaxValue);
			}

			//Update indicators.
			foreach (var indicator in _owner.Indicators)
			{
				// Every indicator on the chart is offered this one as a possible source, so
				// chained indicators recalculate after this series changes. This must run after
				// the points are added, or they would read stale values.
				indicator.OnSourceUpdated(this);
			}
			FitSegmentYAxis();
		}

		internal override void ApplyValueLabelStyle(ValueLabelType type)
		{
			_axisYmanager.SetValueLabelType(type);
		}


		#endregion


		#region Public methods


		/// <summary>
		/// Gets the data index of the first indicator value.
		/// </summary>
		/// <param name="series">Series the start index is requested for. Not used by this indicator.</param>
		/// <returns>Index of the first value.</returns>
		internal override int GetBufferSize(SeriesBaseXY series = null)
		{
			//Get data start indice.
			return _indicatorStartIndex;
		}

		internal override string GetCursorTitle(SeriesBaseXY series)
		{
			return Title;
		}


		/// <summary>
		/// Gets the indicator values as arrays.
		/// </summary>
		/// <returns>Returns the indicator Y value array.</returns>
		public override double[][] GetIndicatorValues()
		{
			// Returns one array, so the only valid source index for dependent indicators is 0. It
			// reads the values currently in the series, so it reflects the last populate, not a
			// fresh calculation.
			return new[] { _schaffLineSeries.GetYValues() };
		}


		#endregion
	}
}
