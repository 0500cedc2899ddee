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
			// The link series is made after base Init, which sets the owner chart and the axes
			// used here.
			lnkSMA = new LinkMovingAverage(OwnerChart, _xAxis, _yAxis);
			lnkSMA.SetColor(Color);
			lnkSMA.SetLimitYToStackSeg(LimitYToStackSegment);
			OwnerChart.Series.Add(lnkSMA);
			refreshed = true;
		}

		internal override void Init(TradingChart tradingchart)
		{
			base.Init(tradingchart);
			InitSMA();
		}

		/// <summary>
		/// Returns the SMA of the chosen input and sets xStartIndex. The output is shorter than the
		/// input by the length of the warm-up window.
		/// </summary>
		internal override double[] GetInputData(double[] baseValues, int distance)
		{
			int baseLength = baseValues.Length;

			//Reset output parameters.
			_lineSeries.AssignYAxisIndex = 0;
			lnkSMA.SetAssignYAxisIndex(0);
			outputDecimals = 0;

			//Use other indicator as data.
			if (otherIndicator != null)
			{
				double[][] otherValues = otherIndicator.GetIndicatorValues();
				// An output index that is out of range falls back to the first output.
				if (otherIndicatorOutputIndex < 0 || otherIndicatorOutputIndex + 1 > otherValues.Length)
				{
					otherIndicatorOutputIndex = 0;
				}

				baseValues = otherValues[otherIndicatorOutputIndex];
				//Use: AssignYaxisIndex
				if (otherIndicator is SegmentIndicator)
				{
					// The SMA is drawn on the source indicator's own segment axis, so the two
					// lines share one scale.
					_lineSeries.AssignYAxisIndex = otherIndicator.GetCurrentMaxSeriesCount();
					lnkSMA.SetAssignYAxisIndex(otherIndicator.GetCurrentMaxSeriesCount());
				}
				//Use: The same decimals.
				outputDecimals = otherIndicator.outputDecimals;
			}
			//Use data set from source data.
			else if (dataSource.HasValue)
			{
				OhlcData[] currentOhlcData = OwnerChart.GetCurrentData();

				switch (dataSource)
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
			if (output != null) xStartIndex = baseLength - output.Length;
			else xStartIndex = 0;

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
