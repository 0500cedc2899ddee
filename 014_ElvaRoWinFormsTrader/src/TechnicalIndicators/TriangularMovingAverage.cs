/*
 * Computes a triangular moving average over PeriodCount values (20 by default) and plots it
 * through the MovingAverage base; this class adds a value label built on attach.
 * CalculateMovingAverage takes a source indicator's output first, and moves the series and label
 * onto that indicator's Y axis when it is a segment indicator. Otherwise it uses an OHLC field of
 * the chart's current data, and otherwise the passed array. It then runs the triangular routine
 * and stores in _bufferSize the number of leading inputs left without an average.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Implementation class for TriangularMovingAverage.
    /// </summary>
    /// <remarks>This indicator is calculated taking the average price over
    /// a set period and then taking the average of that value and
    /// once again taking an average to plot the indicator.</remarks>
    public class TriangularMovingAverage : MovingAverage
    {
        #region ======================== FIELDS =========================
        private const string STANDARD_TITLE = "Triangular Moving Average";
        #endregion

        #region ======================== CTR =========================
        /// <summary>
        /// Title, a period of 20 and the color are set through the properties.
        /// </summary>
        public TriangularMovingAverage()
            : base(null, null, null, null)
        {
            Title = STANDARD_TITLE;
            PeriodCount = 20;
            Color = Definitions.AppearanceSettings.MovingAverageBlue;
        }
        #endregion

        #region ======================== INITIALIZATION =========================
        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);

            // Called after the base attach, so the label is created for the chart just attached.
            InitializeObjects();
        }

        private void InitializeObjects()
        {
            // The label's color and out-of-bounds visibility follow Color and
            // LimitYToStackSegment, and the label is added to the owner's indicator panes.
            _cursorLabel = new ValueLabel(_owner, _xAxis, _yAxis);
            _cursorLabel.SetValueLabelColor(Color);
            _cursorLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_cursorLabel);
            _objectsConstructed = true;
        }
        #endregion

        #region ======================== TECHNICAL CALC =========================
        internal override double[] CalculateMovingAverage(double[] data, int periodCount)
        {
            // Counted before data may be swapped, so _bufferSize is measured against the passed
            // array.
            int yValsCount = data.Length;
            // Reset to axis 0 each time, so dropping a segment source returns the line to the main
            // Y axis.
            _series.AssignYAxisIndex = 0;
            _cursorLabel.SetAxis(0);
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] values = _sourceIndicator.GetIndicatorValues();
                // An out-of-range index falls back to the source's first output; for example,
                // index 1 with one output gives 1 + 1 > 1, so index 0 is used.
                if (_sourceIndex < 0 || _sourceIndex + 1 > values.Length)
                {
                    _sourceIndex = 0;
                }
                data = values[_sourceIndex];

                // Only segment indicators move the series and label onto their own Y axis.
                if (_sourceIndicator is SegmentIndicator)
                {
                    _series.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
                    _cursorLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
                }
                // Without a source indicator _offset remains 0.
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
            double[] result = TechnicalAnalysisRoutines.CalculateTriangularMovingAverage(data, periodCount);
            if (result != null)
            {
                // For example, if 100 inputs give 62 results, _bufferSize is 38; a null result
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

        ///<inheritdoc />
        public override double[][] GetIndicatorValues()
        {
            // Returns one array holding the Y values of the base's plotted series.
            return new[] { _series.GetYValues() };
        }
        #endregion
    }
}
