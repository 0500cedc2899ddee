/*
 * Computes a triangular moving average over a chosen input and shows its last value as a label
 * line in the chart. CompleteWithChart first runs the base setup, then adds the label line and
 * marks the indicator initialized. Calculate picks its input (another indicator's series, an OHLC
 * field of the chart data, or the passed array), runs the averaging routine and records where the
 * result starts relative to the input.
 */
using System.Windows;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
	/// <summary>
	/// Triangular moving average.
	/// </summary>
	public class TriangularMovingAverage : MovingAverage
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public TriangularMovingAverage()
		  : base(null, null, null, null)
		{
			Title = Strings.TAG1;
			PeriodCount = 20;
			Color = Definitions.AppearanceSettings.MovingAverageBlue;
		}

		internal override void CompleteWithChart(TradingChart tradingChart)
		{
			// Runs before the label line is built, because that line reads OwnerChart, _xAxis and
			// _yAxis.
			base.CompleteWithChart(tradingChart);

			AddMovingAverageLineSeries();
		}

		private void AddMovingAverageLineSeries()
		{
			valueLine = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
			valueLine.SetValueLabelStyle(Color);
			// The label is hidden while the line is clipped to its stack segment.
			valueLine.SetHidden(LimitYToStackSegment);
			OwnerChart.volumeGridLines.Add(valueLine);

			IsInitialized = true;
		}

		internal override double[] Calculate(double[] sourceValues, int sourcePeriodCount)
		{
			// Read from the caller's array before the input may be replaced below, so
			// firstIndicatorPointIndex is measured against the caller's input length.
			int sourceValuesCount = sourceValues.Length;

			// Defaults to the first Y axis. This changes below only when the input is a segment
			// indicator, so that the average is drawn on that indicator's visible segment.
			_lineSeries.AssignYAxisIndex = 0;
			valueLine.SetSelectedYAxis(0);

			indicatorOffset = 0;
			if (_source != null)
			{
				double[][] indicatorValues = _source.GetIndicatorValues();
				// An out-of-range series index falls back to 0. For example, a source that exposes
				// two series with _seriesIndex 2 uses series 0.
				if (_seriesIndex < 0 || _seriesIndex + 1 > indicatorValues.Length)
				{
					_seriesIndex = 0;
				}

				sourceValues = indicatorValues[_seriesIndex];

				SegmentIndicator segmentIndicator = _source as SegmentIndicator;
				if (segmentIndicator != null)
				{
					_lineSeries.AssignYAxisIndex = segmentIndicator.GetVisibleSegmentIndex();
					valueLine.SetSelectedYAxis(segmentIndicator.GetVisibleSegmentIndex());
				}

				indicatorOffset = _source.indicatorOffset;
			}
			else if (_ohlcField.HasValue)
			{
				OhlcData[] ohlcDatas = OwnerChart.GetCurrentData();
				switch (_ohlcField)
				{
					case OhlcField.Open:
						sourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcDatas);
						break;
					case OhlcField.High:
						sourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcDatas);
						break;
					case OhlcField.Low:
						sourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcDatas);
						break;
					case OhlcField.Close:
						sourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcDatas);
						break;
					case OhlcField.Volume:
						sourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcDatas);
						break;
					case OhlcField.OpenInterest:
						sourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcDatas);
						break;
				}
			}

			double[] values = TechnicalAnalysisRoutines.CalculateTriangularMovingAverage(sourceValues, sourcePeriodCount);

			if (values != null)
			{
				// Number of leading input points that have no average. For example, 100 inputs and
				// 81 results give 19. A null result sets it to 0.
				firstIndicatorPointIndex = sourceValuesCount - values.Length;
			}
			else
			{
				firstIndicatorPointIndex = 0;
			}

			return values;
		}

		/// <summary>
		/// Gets current indicator values for current segment. This method is used by exporting methods.
		/// </summary>
		/// <returns>An array representing indicator values for one segment. Null is returned when indicator values are not calculated yet but can be calculated.</returns>
		public override double[][] GetIndicatorValues()
		{
			return new double[][] { _lineSeries.GetYValues() };
		}

	}
}
