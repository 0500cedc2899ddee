using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
	/// <summary>
	/// Represents a calculated Variable MovingAverage shown on the TradingChart.
	/// </summary>
	public class VariableMovingAverage : MovingAverage
	{
		private const string INDICATOR_NAME = "VMA";
		/// <summary>
		/// Creates an instance of the VariableMovingAverage type.
		/// </summary>
		public VariableMovingAverage() : base(null, null, null, null)
		{
			Title = INDICATOR_NAME;
			// Default period is 9 for this average.
			PeriodCount = 9;
			Color = Definitions.AppearanceSettings.OverlayPale;
		}

		#region Initialization

		/// <summary>
		/// Creates a Variable MovingAverage object.
		/// </summary>
		private void AddNewIndicator()
		{
			// Value label set
			valueLine = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
			// The label set uses the base class _xAxis and _yAxis, which base.OnInitial is
			// expected to have prepared.
			valueLine.SetValueLabelStyle(Color);
			valueLine.SetHidden(LimitYToStackSegment);
			OwnerChart.volumeGridLines.Add(valueLine);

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

			// The base initialization must run first, since the label set here depends on its axes
			// and chart.
			AddNewIndicator();
		}

		/// <summary>
		/// Calculates the values for the Variable MovingAverage indicator.
		/// </summary>
		/// <param name="xValues"></param>
		/// <param name="periodCount"></param>
		/// <returns></returns>
		internal override double[] Calculate(double[] xValues, int periodCount)
		{
			// Assign data sources
			double[] masterValues = xValues;
			int masterLength = masterValues.Length;

			// Assign correct yAxis for SegmentIndicator or StandardIndicator
			_lineSeries.AssignYAxisIndex = 0;
			valueLine.SetSelectedYAxis(0);

			// Assign possible offset from indicator dependencies
			indicatorOffset = 0;
			// Assign from indicator source
			if (_source != null)
			{
				double[][] indValues = _source.GetIndicatorValues();
				// An out-of-range domain is reset to the first value array of the source, and the
				// reset is stored.
				if (_seriesIndex < 0 || _seriesIndex + 1 > indValues.Length)
				{
					_seriesIndex = 0;
				}
				masterValues = indValues[_seriesIndex];
				if (_source is SegmentIndicator)
				{
					// A segment-indicator source lives in its own stacked segment, so this average
					// is drawn on that segment's axis to share its scale.
					_lineSeries.AssignYAxisIndex = ((SegmentIndicator)_source).GetVisibleSegmentIndex();
					valueLine.SetSelectedYAxis(((SegmentIndicator)_source).GetVisibleSegmentIndex());
				}
				// The source's horizontal shift is inherited, so the average lines up with its
				// input.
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

			// The periodCount parameter is used here, not the PeriodCount property.
			double[] returnValues = TechnicalAnalysisRoutines.CalculateVariableMovingAverage(masterValues, periodCount);
			// Store empty period count
			if (returnValues != null)
			{
				// The leading gap is the xValues length minus the number of results. For example,
				// 100 bars and 91 results give 9.
				firstIndicatorPointIndex = masterLength - returnValues.Length;
			}
			else
			{
				// With a null result, dependents see no leading gap.
				firstIndicatorPointIndex = 0;
			}

			return returnValues;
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

		#endregion
	}
}
