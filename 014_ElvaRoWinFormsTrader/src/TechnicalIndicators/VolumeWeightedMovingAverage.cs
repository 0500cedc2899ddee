using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Definitions;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Class for Volume Weighted Moving Average indicator.
    /// </summary>
    public class VolumeWeightedMovingAverage : MovingAverage
    {
        /// <summary>
        /// Constructs a Volume Weighted Moving Average indicator.
        /// </summary>
        public VolumeWeightedMovingAverage() : base(null, null, null, null)
        {
            this.Title = Localization.Strings.VolumeWeightedMovingAverage_Title;
            // Overrides the base class's period with 20 for this indicator.
            this.PeriodCount = 20;
            this.Color = AppearanceSettings.OverlayPale;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            buildIndicator();
        }

        private void buildIndicator()
        {
            // The base class creates the moving-average series. This class adds only its own value
            // label after base.setChart.
            _valueLabelHelper = new ValueLabel(_owner, _xAxis, _yAxis);
            _valueLabelHelper.SetValueLabelColor(this.Color);
            _valueLabelHelper.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            _owner._indicatorPanes.Add(_valueLabelHelper);

            this._objectsConstructed = true;
        }

        /// <summary>
        /// Only the price input can be replaced by a source indicator or OHLC field; volumeData is
        /// always used as passed in. The offset is measured against the original closeData length.
        /// For example, 100 values with a result of 81 give an offset of 19.
        /// </summary>
        internal double[] calculateIndicator(double[] closeData, double[] volumeData, int periodCount)
        {
            int closeDataLength = closeData.Length;

            // The series and label are reset to y-axis 0 on every calculation. They move to the
            // source's axis only when the source is a SegmentIndicator.
            _movingAverageSeries.AssignYAxisIndex = 0; 
            _valueLabelHelper.SetAxis(0);

            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] data = _sourceIndicator.GetIndicatorValues();
                // An out-of-range _sourceIndex falls back to the first array of the source.
                if (_sourceIndex < 0 || _sourceIndex + 1 > data.Length)
                    _sourceIndex = 0;

                closeData = data[_sourceIndex];

                if (_sourceIndicator is SegmentIndicator)
                {
                    _movingAverageSeries.AssignYAxisIndex = _sourceIndicator.getYAxisIndex();
                    _valueLabelHelper.SetAxis(_sourceIndicator.getYAxisIndex());
                }

                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] data = _owner.GetCurrentData();

                switch (_sourceField)
                {
                    case OhlcField.Open:
                        closeData = data.GetOpenValuesFromOhlcData();
                        break;
                    case OhlcField.High:
                        closeData = data.GetHighValuesFromOhlcData();
                        break;
                    case OhlcField.Low:
                        closeData = data.GetLowValuesFromOhlcData();
                        break;
                    case OhlcField.Close:
                        closeData = data.GetCloseValuesFromOhlcData();
                        break;
                    case OhlcField.Volume:
                        closeData = data.GetVolumeValuesFromOhlcData();
                        break;
                    case OhlcField.OpenInterest:
                        closeData = data.GetOpenInterestValuesFromOhlcData();
                        break;
                }
            }

            // Calculate moving average values.
            double[] retVal = TechnicalAnalysisRoutines.CalculateVolumeWeightedMovingAverage(closeData, volumeData, periodCount);

            if (retVal != null)            
                _indicatorOffset = closeDataLength - retVal.Length;
            else
                _indicatorOffset = 0;

            return retVal;
        }

        /// <summary>
        /// This overload lacks volume data and always returns null. Values come only from the
        /// overload that takes a volume array.
        /// </summary>
        internal override double[] CalculateMovingAverage(double[] closeData, int periodCount)
        {
            return null;
        }

        /// <summary>
        /// Retrieves the location and amount of points in the elements within the array returned from GetIndicatorValues.
        /// </summary>
        /// <returns>Locations and amount of points in the indicator's elements.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Values are read back from the drawn series, so callers get whatever was last
            // plotted.
            return new double[][] {
                _movingAverageSeries.GetYValues()
            };
        }
    }
}
