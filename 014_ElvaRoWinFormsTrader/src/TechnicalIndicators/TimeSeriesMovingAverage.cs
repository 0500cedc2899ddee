/*
 * Computes a time series moving average over PeriodCount values (25 unless changed) and plots it
 * through the MovingAverage base, adding a value label once attached. CalculateMovingAverage takes
 * its input from a source indicator, from an OHLC field of the chart's current data, or from the
 * passed array. It runs the routine and stores in _bufferSize how many leading inputs have no
 * average. When the input is a segment indicator's output, the series and label move onto that
 * indicator's Y axis, so the average is drawn over it.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Implementation class for TimeSeriesMovingAverage.
    /// </summary>
    /// <remarks>For a given period in a price series the TSF is the
    /// y value on the linear regression line for that period.</remarks>
    public class TimeSeriesMovingAverage : MovingAverage
    {
        #region ======================== FIELDS ========================

        private const string STANDARD_TITLE = "TSMA";

        #endregion


        #region ========================= CTR ==========================
        /// <summary>
        /// Creates a new instance of <see cref="TimeSeriesMovingAverage"/>.
        /// </summary>
        public TimeSeriesMovingAverage()
            : base(null, null, null, null)
        {
            Title = STANDARD_TITLE;
            PeriodCount = 25;
            Color = Definitions.AppearanceSettings.MovingAverageBlue;
        }
        #endregion


        #region ======================== INITIALIZATION ========================
        private void InitializeObjects()
        {
            // Built after base.AttachToChart, so the label belongs to the chart just attached. Its
            // color and clipping follow Color and LimitYToStackSegment.
            _cursorLabel = new ValueLabel(_owner, _xAxis, _yAxis);
            _cursorLabel.SetValueLabelColor(Color);
            _cursorLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_cursorLabel);
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);

            InitializeObjects();
        }
        #endregion


        #region ======================== METHODS ========================

        internal override double[] CalculateMovingAverage(double[] data, int periodCount)
        {
            // Measured before data may be swapped, so _bufferSize is compared against the passed
            // array's length.
            int yValsCount = data.Length;
            // Reset to axis 0 on every calculation, so a source that is no longer a segment
            // indicator draws on the main Y axis again.
            _series.AssignYAxisIndex = 0;
            _cursorLabel.SetAxis(0);
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] values = _sourceIndicator.GetIndicatorValues();
                // An out-of-range index falls back to the source's first output. For example,
                // _sourceIndex 2 with two outputs gives 3 > 2, so index 0 is used.
                if (_sourceIndex < 0 || _sourceIndex + 1 > values.Length)
                {
                    _sourceIndex = 0;
                }
                data = values[_sourceIndex];

                // Only segment indicators move the series and label; other sources keep axis 0.
                if (_sourceIndicator is SegmentIndicator)
                {
                    _series.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
                    _cursorLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
                }
                // Inherits the source's shift; without a source indicator _offset stays 0.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] ohlcData = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        data = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.High:
                        data = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.Low:
                        data = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.Close:
                        data = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.Volume:
                        data = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.OpenInterest:
                        data = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;

                }
            }
            double[] result = TechnicalAnalysisRoutines.CalculateTimeSeriesMovingAverage(data, periodCount);
            if (result != null)
            {
                // For example, if 100 inputs give 76 results, _bufferSize is 24; a null result
                // gives 0.
                _bufferSize = yValsCount - result.Length;
            }
            else
            {
                _bufferSize = 0;
            }
            return result;
        }
        #endregion


        #region ======================== PROPERTIES ========================

        /// <inheritdoc />
        public override double[][] GetIndicatorValues()
        {
            // Returns one array holding the Y values of the base's plotted series.
            return new[] { _series.GetYValues() };
        }
        #endregion
    }
}
