/*
 * Computes an exponential moving average for the trading chart. Its input is taken from another
 * indicator's output when one is set, otherwise from a chosen OHLC field of the chart's current
 * data, and otherwise from the values passed in. AttachToChart runs the base attachment and then
 * builds the cursor value label, so CalculateMovingAverage, which moves that label between axes,
 * expects attachment to have happened first. GetIndicatorValues hands the plotted series back as a
 * single array.
 */
using System.Drawing;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;

using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
	/// Exponential moving average indicator.
	/// </summary>
    public class ExponentialMovingAverage : MovingAverage
    {
        public ExponentialMovingAverage() : base(null, null, null, null)
        {
            Title = "EMA";
            Color = Definitions.AppearanceSettings.MovingAveragePink;
        }


        internal override void AttachToChart(TradingChart owner)
		{
			base.AttachToChart(owner);

			// Custom objects
			ConstructObjects();
		}


		private void ConstructObjects()
		{
			// Helpers
			this._cursorLabel = new ValueLabel(_owner, _xAxis, _yAxis);
			this._cursorLabel.SetValueLabelColor(Color);
			this._cursorLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			this._owner._indicatorPanes.Add(this._cursorLabel);

			_objectsConstructed = true;
		}


        /// <summary>
        /// Gets the indicator values.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { this._series.GetYValues() };
        }


        internal override double[] CalculateMovingAverage(double[] values, int length)
		{
			// The length is taken from the passed-in array before any source replaces it, so
			// _bufferSize below is measured against the caller's array.
			int valuesLength = values.Length;

			// Defaults to axis 0 and no offset; both are overwritten below when a source indicator
			// is set.
			this._series.AssignYAxisIndex = 0;
			_cursorLabel.SetAxis(0);
			_offset = 0;
			if (_sourceIndicator != null)
			{
				var tempValues = _sourceIndicator.GetIndicatorValues();
				// An out-of-range index falls back to the first output array. For example, with a
				// source returning three arrays, index 3 fails 3 + 1 > 3 and becomes 0.
				if (_sourceIndex < 0 || _sourceIndex + 1 > tempValues.Length)
					_sourceIndex = 0;
				values = tempValues[_sourceIndex];

				// For a SegmentIndicator source, the series and cursor label follow the source's Y
				// axis; other sources keep axis 0.
				if (_sourceIndicator is SegmentIndicator)
				{
					this._series.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
					_cursorLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
				}

				_offset = _sourceIndicator._offset;
			}
			else if (_sourceField != null)
			{
				var ohlcData = _owner.GetCurrentData();
				switch (_sourceField)
				{
					case OhlcField.Open:
						values = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
						break;
					case OhlcField.High:
						values = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
						break;
					case OhlcField.Low:
						values = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
						break;
					case OhlcField.Close:
						values = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
						break;
					case OhlcField.Volume:
						values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
						break;
					case OhlcField.OpenInterest:
						values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
						break;
				}
			}

			// _bufferSize is the number of leading inputs without an average. For example, 100
			// inputs and 91 results give 9, and a null result gives 0.
			var retVals = TechnicalAnalysisRoutines.CalculateExponentialMovingAverage(values, length);
			if (retVals != null)
				_bufferSize = valuesLength - retVals.Length;
			else
				_bufferSize = 0;
			return retVals;
		}


    }

}
