/*
 * Simple moving average drawn over price data or over another indicator's output. The constructor
 * sets a default title and colour. AttachToChart runs the base attach and then adds a cursor value
 * label to the owner's indicator panes. CalculateMovingAverage picks its input and axis: a chosen
 * output of a source indicator, else an OHLC field of the owner's current data, else the array it
 * was given. It then computes the average and records how many leading points have no result.
 */
using System;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Simple moving average indicator, drawn as line above the main data
    /// </summary>
    public class SimpleMovingAverage : MovingAverage
    {
        /// <summary>
        /// SimpleMovingAverage constructor
        /// </summary>
        public SimpleMovingAverage() : base(null, null, null, null)
        {
            Title = Definitions.SimpleMovingAverage;
            Color = Definitions.AppearanceSettings.MovingAverageYellow;
        }

        private void CreateSeriesObjects()
        {
            // The label is bound to this indicator's axes and colour and registered with the owner
            // before the constructed flag is set.
            _cursorLabel = new ValueLabel(_owner, _xAxis, _yAxis);
            _cursorLabel.SetValueLabelColor(Color);
            _cursorLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_cursorLabel);
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);
            CreateSeriesObjects();
        }

        internal override double[] CalculateMovingAverage(double[] values, int periodCount)
        {
            //Get sourcevalues
            int valuesCount = values.Length;

            // Each run starts on the main axis with no offset; a source indicator may override all
            // three.
            _series.AssignYAxisIndex = 0;
            _cursorLabel.SetAxis(0);
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] sourceValues = _sourceIndicator.GetIndicatorValues();
                // An out-of-range output index falls back to 0; e.g. a source with 3 outputs and
                // index 3 uses output 0.
                if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length)
                {
                    _sourceIndex = 0;
                }
                values = sourceValues[_sourceIndex];
                // When the source sits in its own segment, the series and label follow that
                // segment's Y axis.
                if (_sourceIndicator is SegmentIndicator)
                {
                    _series.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
                    _cursorLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
                }
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] data = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(data); break;
                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(data); break;
                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(data); break;
                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(data); break;
                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data); break;
                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data); break;
                }
            }
            //Calculate indicator values
            double[] result = TechnicalAnalysisRoutines.CalculateSimpleMovingAverage(values, periodCount);
            // valuesCount is the length of the array passed in, taken before any source replaced
            // it; 100 values and a 91-point result give a buffer of 9.
            if (result != null)
            {
                _bufferSize = valuesCount - result.Length;
            }
            else
            {
                _bufferSize = 0;
            }
            return result;
        }

        /// <summary>
        /// Gets all values which are returned by this indicator
        /// </summary>
        /// <returns>Array of all values</returns>
        public override double[][] GetIndicatorValues()
        {
            // The single output is the series' current Y values.
            return new double[][] { _series.GetYValues() };
        }
    }
}
