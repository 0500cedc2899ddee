/*
 * Volume-weighted moving average drawn as an overlay, built on MovingAverage. The constructor sets
 * the title, a 20-period default and a colour, and AttachToChart adds a cursor value label.
 * calculateIndicator picks the price input from a source indicator's output, an OHLC field, or the
 * given closeData, and pairs it with volumeData in
 * TechnicalAnalysisRoutines.CalculateVolumeWeightedMovingAverage. It sets _bufferSize to the
 * number of leading points without a result. It also resets the series and label to Y axis 0 and
 * moves them to the source's axis when the source is a SegmentIndicator. The single-input
 * CalculateMovingAverage override returns null, so values here come from the two-input
 * calculateIndicator.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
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
            this.PeriodCount = 20;
            this.Color = Definitions.AppearanceSettings.OverlayPale;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            buildIndicator();
        }

        private void buildIndicator()
        {
            // Runs after base.AttachToChart, which this method relies on to have _owner, _xAxis
            // and _yAxis available.
            _cursorLabel = new ValueLabel(_owner, _xAxis, _yAxis);
            _cursorLabel.SetValueLabelColor(this.Color);
            _cursorLabel.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            _owner._indicatorPanes.Add(_cursorLabel);

            this._objectsConstructed = true;
        }

        internal double[] calculateIndicator(double[] closeData, double[] volumeData, int periodCount)
        {
            // The length is taken from the passed closeData before any replacement below, so
            // _bufferSize is measured against the caller's data.
            int closeDataLength = closeData.Length;

            // Reset to axis 0 on every call so an axis chosen for a previous source does not
            // persist.
            _series.AssignYAxisIndex = 0; 
            _cursorLabel.SetAxis(0);

            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] data = _sourceIndicator.GetIndicatorValues();
                // An out-of-range index falls back to the first array.
                if (_sourceIndex < 0 || _sourceIndex + 1 > data.Length)
                    _sourceIndex = 0;

                closeData = data[_sourceIndex];

                // Only a segment-based source moves the line and label onto that source's axis;
                // any other source stays on axis 0.
                if (_sourceIndicator is SegmentIndicator)
                {
                    _series.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
                    _cursorLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
                }

                // Inherits the source's shift so X alignment also skips the points the source
                // could not compute.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] data = _owner.GetCurrentData();

                switch (_sourceField)
                {
                    case OhlcField.Open:
                        closeData = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        closeData = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        closeData = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        closeData = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        closeData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        closeData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            // Calculate moving average values.
            double[] retVal = TechnicalAnalysisRoutines.CalculateVolumeWeightedMovingAverage(closeData, volumeData, periodCount);

            // For example, 100 input points and 81 results give a buffer of 19; a null result
            // gives 0.
            if (retVal != null)            
                _bufferSize = closeDataLength - retVal.Length;
            else
                _bufferSize = 0;

            return retVal;
        }

        internal override double[] CalculateMovingAverage(double[] closeData, int periodCount)
        {
            // Always null; this class computes its values through calculateIndicator, which also
            // needs volume.
            return null;
        }

        /// <summary>
        /// Retrieves the location and amount of points in the elements within the array returned from GetIndicatorValues.
        /// </summary>
        /// <returns>Locations and amount of points in the indicator's elements.</returns>
        public override double[][] GetIndicatorValues()
        {
            // One element holding the series' Y values, which is what a dependent indicator reads
            // at index 0.
            return new double[][] {
                _series.GetYValues()
            };
        }
    }
}
