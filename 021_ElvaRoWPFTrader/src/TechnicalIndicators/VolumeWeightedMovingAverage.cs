/*
 * Computes a volume-weighted moving average on top of the MovingAverage line and adds a value
 * label in the volume grid once the chart is bound. CalculateVWMA takes its first input from a
 * source indicator or an OHLC field when one is set. When the source is a segment indicator, it
 * places the line and label on that source's visible segment. It then records how many leading
 * points have no value. The inherited Calculate is overridden to return null, so values come only
 * from CalculateVWMA.
 */
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    public class VolumeWeightedMovingAverage : MovingAverage
    {
        /// <summary>
        /// Base arguments are null; defaults here are period 20, the title and the pale overlay
        /// colour.
        /// </summary>
        public VolumeWeightedMovingAverage()
            : base(null, null, null, null)
        {
            Title = "VWMA";
            PeriodCount = 20;
            Color = Definitions.AppearanceSettings.OverlayPale;
        }

        internal override void CompleteWithChart(TradingChart chart)
        {
            // Runs after the base setup, which supplies OwnerChart and the axes the label needs.
            base.CompleteWithChart(chart);
            initAxisLabel();
        }

        private void initAxisLabel()
        {
            // The label is hidden whenever the line is clipped to its segment, and IsInitialized
            // is set only after it exists.
            valueLine = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            valueLine.SetValueLabelStyle(Color);
            valueLine.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(valueLine);
            IsInitialized = true;
        }

        internal double[] CalculateVWMA(double[] xValues, double[] yValues, int periodCount)
        {
            // Counted from the passed array before any input swap, so the later offset is measured
            // against it.
            int totalCount = xValues.Length;
            
            // Reset to the first Y axis each time so a segment chosen for an earlier source does
            // not persist.
            this._lineSeries.AssignYAxisIndex = 0;
            this.valueLine.SetSelectedYAxis(0);

            this.indicatorOffset = 0;

            if (this._source != null)
            {
                double[][] values = this._source.GetIndicatorValues();

                // An out-of-range series index falls back to the first series.
                if (_seriesIndex < 0 || _seriesIndex + 1 > values.Length)
                {
                    _seriesIndex = 0;
                }

                xValues = values[_seriesIndex];

                if(this._source is SegmentIndicator)
                {
                    this._lineSeries.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
                    this.valueLine.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
                }

                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField.HasValue)
            {
                // convert types to double[]
                OhlcData[] ohlcData = this.OwnerChart.GetCurrentData();

                switch (_ohlcField)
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
                // 100 passed points and 81 results give 19 leading points without a value; with no
                // result the index falls back to 0.
                firstIndicatorPointIndex = totalCount - result.Length;
            }
            else
            {
                firstIndicatorPointIndex = 0;
            }
            return result;
        }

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
            // Exposes the plotted Y values as a single series for indicators that use this one as
            // a source.
            return new double[][] { _lineSeries.GetYValues() };
        }
    }
}
