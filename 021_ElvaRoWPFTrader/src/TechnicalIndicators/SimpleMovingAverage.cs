using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
	/// <summary>Moving average that helps to analyze prices by smoothing them.</summary>
	public class SimpleMovingAverage : MovingAverage
	{
		/// <summary>
		/// Initializes a new instance of the SimpleMovingAverage class with the default values.
		/// </summary>
		public SimpleMovingAverage() : base(null, null, null, null)
		{
			Title = "SMA";
			Color = Definitions.AppearanceSettings.MovingAverageYellow;
		}

		#region Internal methods

		private void InitSMA()
		{
			// The value line is made after base CompleteWithChart, which sets the owner chart and the
			// axes used here.
			valueLine = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
			valueLine.SetValueLabelStyle(Color);
			valueLine.SetHidden(LimitYToStackSegment);
			OwnerChart.volumeGridLines.Add(valueLine);
			IsInitialized = true;
		}

		internal override void CompleteWithChart(TradingChart tradingchart)
		{
			base.CompleteWithChart(tradingchart);
			InitSMA();
		}

		/// <summary>
		/// Returns the SMA of the chosen input and sets firstIndicatorPointIndex. The output is
		/// shorter than the input by the length of the warm-up window.
		/// </summary>
		internal override double[] Calculate(double[] baseValues, int distance)
		{
			int baseLength = baseValues.Length;

			//Reset output parameters.
			_lineSeries.AssignYAxisIndex = 0;
			valueLine.SetSelectedYAxis(0);
			indicatorOffset = 0;

			//Use other indicator as data.
			if (_source != null)
			{
				double[][] otherValues = _source.GetIndicatorValues();
				// An output index that is out of range falls back to the first output.
				if (_seriesIndex < 0 || _seriesIndex + 1 > otherValues.Length)
				{
					_seriesIndex = 0;
				}

				baseValues = otherValues[_seriesIndex];
				//Use: AssignYaxisIndex
				if (_source is SegmentIndicator)
				{
					// The SMA is drawn on the source indicator's own segment axis, so the two
					// lines share one scale.
					_lineSeries.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
					valueLine.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
				}
				//Use: The same offset.
				indicatorOffset = _source.indicatorOffset;
			}
			//Use data set from source data.
			else if (_ohlcField.HasValue)
			{
				OhlcData[] currentOhlcData = OwnerChart.GetCurrentData();

				switch (_ohlcField)
				{
					case OhlcField.Open:
						baseValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentOhlcData);
						break;
					case OhlcField.High:
						baseValues = OhlcDataRoutines.GetHighValuesFromOhlcData(currentOhlcData);
						break;
					case OhlcField.Low:
						baseValues = OhlcDataRoutines.GetLowValuesFromOhlcData(currentOhlcData);
						break;
					case OhlcField.Close:
						baseValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentOhlcData);
						break;
					case OhlcField.Volume:
						baseValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentOhlcData);
						break;
					case OhlcField.OpenInterest:
						baseValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentOhlcData);
						break;
				}
			}

			//Process base values to get SMA.
			double[] output = TechnicalAnalysisRoutines.CalculateSimpleMovingAverage(baseValues, distance);

			//Calculate X Start Index.
			if (output != null) firstIndicatorPointIndex = baseLength - output.Length;
			else firstIndicatorPointIndex = 0;

			return output;
		}

		/// <summary>Gets SMA y values.</summary>
		/// <returns>An array of arrays containing SMA Y values.</returns>
		public override double[][] GetIndicatorValues()
		{
			return new double[][] { _lineSeries.GetYValues() };
		}

		#endregion
	}
}
