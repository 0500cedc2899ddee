/*
 * Computes an exponential moving average over a chosen input series and records where the result
 * starts relative to the chart's bars. The constructor only sets the title and color.
 * CompleteWithChart must run before Calculate, because Calculate points the value label line at a
 * Y axis and that line is only created after the base class binds the chart. Calculate takes its
 * input from a source indicator first, then from an OHLC field, and otherwise uses the price array
 * it was given.
 */
using System.Windows.Media;
using ElvaRo.WPF.Trader.Properties;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Trader.Routines;

using static ElvaRo.WinForms.Trader.Routines.TechnicalAnalysisRoutines;


namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Object representing the Exponential Moving Average indicator.
    /// </summary>
    public class ExponentialMovingAverage : MovingAverage 
    {
        #region private methods

        public ExponentialMovingAverage() : base(null, null, null, null)
        {
            Title = Strings.ExponentialMovingAverage;
            Color = Definitions.AppearanceSettings.MovingAveragePink;           
        }

        /// <summary>
        /// The base call has to come first: it assigns OwnerChart, which InitializeComponents needs
        /// to build the value line.
        /// </summary>
        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);

            InitializeComponents(); 
        }
        
        private void InitializeComponents()
        {
            valueLine = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);

            valueLine.SetValueLabelStyle(Color);
            valueLine.SetHidden(LimitYToStackSegment);

            OwnerChart.volumeGridLines.Add(valueLine);

            // Set last, so Begin_InternalChange runs property-change work only once the value line
            // exists.
            IsInitialized = true;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Returns the calculated indicator values as double arrays. This method should be called only
        /// after the data has been entered and the indicator has been calculated.
        /// </summary>
        /// <returns>A vector containing the calculated indicator values as doubles.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Wraps the single line series in a one-element array, so indicators sourcing from
            // this one can only use series index 0.
            return new double[][] { _lineSeries.GetYValues() };
            
        }

        internal override double[] Calculate(double[] price, int periodCount)
        {                    
            // Length of the passed-in array, taken before price may be replaced;
            // firstIndicatorPointIndex is measured against it.
            int oriLen = price.Length;
            // Axis choices reset to 0 on every call, so a segment axis picked for an earlier
            // source doesn't linger after the source changes.
            _lineSeries.AssignYAxisIndex = 0;
            valueLine.SetSelectedYAxis(0);
            indicatorOffset = 0;
            
            if (_source != null)
            {
                var sourceValues = _source.GetIndicatorValues();

                // An out-of-range series index is written back as 0, so later calls also read the
                // first array.
                if (_seriesIndex < 0 || _seriesIndex + 1 > sourceValues.Length)
                {
                    _seriesIndex = 0;
                }

                price = sourceValues[_seriesIndex];

                // A source drawn in its own segment moves this line and its value label onto that
                // segment's Y axis.
                if (_source is SegmentIndicator)
                {
                    _lineSeries.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
                    valueLine.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
                }

                indicatorOffset = _source.indicatorOffset;

            }
            else if (_ohlcField.HasValue)
            {
                var ohlcdata = OwnerChart.GetCurrentData();

                switch (_ohlcField)
                {
                    case OhlcField.Open: price = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcdata); break;
                    case OhlcField.High: price = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcdata); break;
                    case OhlcField.Low: price = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcdata); break;
                    case OhlcField.Close: price = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcdata); break;
                    case OhlcField.Volume: price = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcdata); break;
                    case OhlcField.OpenInterest: price = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcdata); break;
                }
            }
            
            var EMAValueArray = CalculateExponentialMovingAverage(price, periodCount);
            if (EMAValueArray != null)
            {             
                // Counts the leading bars that got no value: with 100 input bars and 91 returned
                // values, the first EMA point sits at bar 9.
                firstIndicatorPointIndex = oriLen - EMAValueArray.Length;
            }           
            else
            {              
                firstIndicatorPointIndex = 0;
            }
           
            return EMAValueArray;
        }
        #endregion
    }
}
