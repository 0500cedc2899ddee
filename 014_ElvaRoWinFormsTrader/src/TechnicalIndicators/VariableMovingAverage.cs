namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    using Charting.SeriesXY;
    using Routines;
    using System.Drawing;

    /// <summary>
    /// Non-ending average that updates itself based on the data fed.
    /// 
    /// It is also known as dynamic moving average.
    /// </summary>
    
    public class VariableMovingAverage : MovingAverage
    {
        /// <summary>
        /// Initializes a new instance of the VariableMovingAverage class.
        /// </summary>
        public VariableMovingAverage() : base(null, null, null, null)
        {
            // Title is resolved at runtime; period defaults to 9.
            Title = xwjxh.xbuyj(11200);
            PeriodCount = 9;
            Color = Definitions.AppearanceSettings.OverlayPale;
        }

        /// <summary>
        /// Constructs additional objects to begin rendering.
        /// </summary>
        private void ConstructObjects()
        {
            // Only the value marker is built here; the line series comes from the base class.
            _cursorLabel = new ValueLabel(_owner, _xAxis, _yAxis);
            _cursorLabel.SetValueLabelColor(Color);
            _cursorLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_cursorLabel);

            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            // Base attach first so _owner and the axes exist.
            base.AttachToChart(owner);

            ConstructObjects();
        }

        internal override double[] CalculateMovingAverage(double[] sourceValues, int count)
        {
            // Taken from the caller's array before any source substitution, so _bufferSize is relative
            // to the chart data length.
            int lenBefore = sourceValues.Length;

            // Reset to the first Y axis and marker axis 0 on every calculation; only a segment
            // source indicator moves them.
            _series.AssignYAxisIndex = 0;
            _cursorLabel.SetAxis(0);

            _offset = 0;

            if (_sourceIndicator != null)
            {
                double[][] srcIndValues = _sourceIndicator.GetIndicatorValues();
                if (_sourceIndex < 0 || _sourceIndex + 1 > srcIndValues.Length)
                {
                    _sourceIndex = 0;
                }
                sourceValues = srcIndValues[_sourceIndex];

                // A segment indicator has its own Y axis, so the average and marker are drawn on
                // that axis to share its scale.
                if (_sourceIndicator is SegmentIndicator)
                {
                    _series.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
                    _cursorLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
                }

                // Inherits the source indicator's shift to stay aligned with the bars.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] data = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        sourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        sourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        sourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        sourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        sourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        sourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            double[] outputValues = TechnicalAnalysisRoutines.CalculateVariableMovingAverage(sourceValues, count);
            if (outputValues != null)
            {
                // Example: 100 bars and 91 values gives _bufferSize 9.
                _bufferSize = lenBefore - outputValues.Length;
            }
            else
            {
                _bufferSize = 0;
            }

            return outputValues;
        }

        /// <summary>
        /// Returns only Y values for the entire VMA upon request.
        /// 
        /// This method is intended for use by programs utilizing LightningChart.
        /// </summary>
        /// <returns>Array of Y value arrays ready for indicator rendering.</returns>
        public override double[][] GetIndicatorValues()
        {
            double[][] values = new double[1][];
            values[0] = _series.GetYValues();
            return values;
        }
    }
}
