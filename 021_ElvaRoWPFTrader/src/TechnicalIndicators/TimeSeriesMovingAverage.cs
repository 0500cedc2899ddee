/*
 * Computes a time series moving average and shows its latest value on a label. The constructor
 * sets the TSMA title, a 25-period default and a color. CompleteWithChart runs the base setup and
 * then builds the value label. Calculate chooses its input, which is the data passed in, a chosen
 * OHLC field or another indicator's output. It then runs the routine and records in
 * firstIndicatorPointIndex how many leading samples have no result.
 */
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Trader.Routines;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    public class TimeSeriesMovingAverage : MovingAverage
    {
        public TimeSeriesMovingAverage() : base (null, null, null, null)
        {
            Title = "TSMA";
            PeriodCount = 25;
            Color = Definitions.AppearanceSettings.MovingAverageBlue;
        }

        /// <summary>
        /// Builds the value label on _xAxis and _yAxis and styles it with Color. The label is
        /// hidden when LimitYToStackSegment is true, and it is added to volumeGridLines before the
        /// indicator is flagged as initialized.
        /// </summary>
        private void InitIndicatorSeries()
        {
            valueLine = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            valueLine.SetValueLabelStyle(Color);
            valueLine.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(valueLine);

            IsInitialized = true;
        }

        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);
            InitIndicatorSeries();
        }

        /// <summary>
        /// dataLength comes from the passed data before any swap. The Y-axis choice of the line
        /// series and the label is reset to 0 on every call, so an axis chosen for an earlier
        /// source does not remain.
        /// </summary>
        internal override double[] Calculate(double[] data, int periodCount)
        {
            var dataLength = data.Length;
            _lineSeries.AssignYAxisIndex = 0;

            //If external data are provided, use them instead of Ochl values
            valueLine.SetSelectedYAxis(0);

            indicatorOffset = 0;
            if (_source != null) //Use another indicator as input
            {
                var indicatorValues = _source.GetIndicatorValues();
                // An out-of-range series index falls back to 0, and that 0 is kept in the field.
                if (_seriesIndex < 0 || _seriesIndex + 1 > indicatorValues.Length)
                {
                    _seriesIndex = 0;
                }
                data = indicatorValues[_seriesIndex];

                // For a SegmentIndicator source, its GetFirstPointIndex result is used as the
                // Y-axis index for both the line series and the label.
                if (_source is SegmentIndicator)
                {
                    _lineSeries.AssignYAxisIndex = _source.GetFirstPointIndex();
                    valueLine.SetSelectedYAxis(_source.GetFirstPointIndex());
                }
                indicatorOffset = _source.indicatorOffset;
            }
            else //Use Ohlc data as input values
            {
                if (this._ohlcField != null)
                {
                    var ohlcData = this.OwnerChart.GetCurrentData();
                    switch (_ohlcField)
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
                        default:
                            break;
                    }
                }
            }

            var values = TechnicalAnalysisRoutines.CalculateTimeSeriesMovingAverage(data, periodCount);
            if (values != null)
            {
                // Example: 100 inputs and 76 results give firstIndicatorPointIndex = 24. A null
                // result sets it to 0.
                firstIndicatorPointIndex = dataLength - values.Length;
            }
            else
            {
                firstIndicatorPointIndex = 0;
            }

            return values;
        }

        /// <summary>
        /// Returns the line series' Y values as the one array that other indicators read.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { _lineSeries.GetYValues() };
        }

    }
}
