using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    public class VolumeWeightedMovingAverage : MovingAverage
    {
        public VolumeWeightedMovingAverage()
            : base(null, null, null, null)
        {
            Title = "VWMA";
            PeriodCount = 20;
            Color = Definitions.AppearanceSettings.OverlayPale;
        }

        internal override void OnChartSet(TradingChart chart)
        {
            base.OnChartSet(chart);
            initAxisLabel();
        }

        private void initAxisLabel()
        {
            _valueLabel = new ValueLabel(_chart, _xAxis, _yAxis);
            _valueLabel.setColor(Color);
            _valueLabel.setLimitoStackSegment(LimitYToStackSegment);
            _chart.ValueLabels.Add(_valueLabel);
            _innerInitComplete = true;
        }

        /// <summary>
        /// Despite the names, xValues is the price source and yValues the volume weights.
        /// totalCount is taken before xValues may be replaced by indicator or OHLC data.
        /// </summary>
        internal double[] CalculateVWMA(double[] xValues, double[] yValues, int periodCount)
        {
            int totalCount = xValues.Length;
            
            // Resets the line and label to the price axis. An input indicator drawn in its own
            // segment then moves both onto that segment's axis.
            this._lineSeries.AssignYAxisIndex = 0;
            this._valueLabel.setYAxisInd(0);

            this._indatOffset = 0;

            if (this._inputIndicator != null)
            {
                double[][] values = this._inputIndicator.GetIndicatorValues();

                // An out-of-range index falls back to the first value set, and the fallback is
                // stored.
                if (_inputIndicatorIndex < 0 || _inputIndicatorIndex + 1 > values.Length)
                {
                    _inputIndicatorIndex = 0;
                }

                xValues = values[_inputIndicatorIndex];

                if(this._inputIndicator is SegmentIndicator)
                {
                    this._lineSeries.AssignYAxisIndex = _inputIndicator.GetYAxisIndex();
                    this._valueLabel.setYAxisInd(_inputIndicator.GetYAxisIndex());
                }

                _indatOffset = _inputIndicator._indatOffset;
            }
            else if (_inputData.HasValue)
            {
                // convert types to double[]
                OhlcData[] ohlcData = this._chart.GetCurrentData();

                switch (_inputData)
                {
                    case OhlcField.Open:
                        xValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.High:
                        xValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Low:
                        xValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Close:
                        xValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Volume:
                        xValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.OpenInterest:
                        xValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;
                }
            }

            double[] result = TechnicalAnalysisRoutines.CalculateVolumeWeightedMovingAverage(xValues, yValues, periodCount);
            if (result != null)
            {                
                // Example: with 100 points and period 20, a result of 81 values gives an offset of
                // 19.
                offset = totalCount - result.Length;
            }
            else
            {
                offset = 0;
            }
            return result;
        }

        /// <summary>
        /// This always returns null. The values come from CalculateVWMA, which also takes the
        /// volume series.
        /// </summary>
        internal override double[] Calculate(double[] noResults, int totalCount)
        {
            return null;
        }

        /// <summary>
        ///     Gets a collection of doubles that contains the calculated values for all points. If no indicator
        ///     values calculated, method returns null.
        /// </summary>
        /// <returns>An array of doubles containing indicator values or null.</returns>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { _lineSeries.GetYValues() };
        }
    }
}
