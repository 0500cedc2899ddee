/*
 * Computes a Variable Index Dynamic Average as a moving-average line, and adds a cursor value
 * label for it. Once the indicator is attached to a chart, CalculateMovingAverage picks its input.
 * That input is another indicator's output if one is set, else a chosen OHLC field of the chart
 * data, else the array passed in. The input goes to TechnicalAnalysisRoutines.CalculateVIDYA with
 * the main period count and the two standard-deviation period counts. The method records how many
 * leading points have no value. Changing either standard-deviation period triggers a data update
 * once the series exists.
 */
using System;
using System.ComponentModel;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Technical indicator Variable Index Dynamic Average (VIDYA).
    /// </summary>
    public class VIDYA : MovingAverage
    {
        /// <summary>
        /// Backing fields for the short and long standard-deviation windows. Both are passed to
        /// CalculateVIDYA alongside PeriodCount on every recalculation.
        /// </summary>
        internal int _periodCountStDevShort = 5;
        internal int _periodCountStDevLong = 20;

        #region constructors

        /// <summary>
        /// Constructs VIDYA indicator.
        /// </summary>
        public VIDYA() :
            base(null, null, null, null)
        {
            this.Title = Localization.Strings.VIDYA;
            // The main period count defaults to 9 here, while the two standard-deviation windows
            // keep their field defaults of 5 and 20.
            this.PeriodCount = 9;
            this.Color = Definitions.AppearanceSettings.MovingAverageCyan;
        }

        #endregion constructors

        /// <summary>
        /// Creates the cursor value label on the chart's indicator panes in the indicator's colour,
        /// then sets _objectsConstructed. It relies on _owner and the axes being set, so it can
        /// only run after the base attach.
        /// </summary>
        private void initObjects()
        {
            this._cursorLabel = new ValueLabel(_owner, _xAxis, _yAxis);
            this._cursorLabel.SetValueLabelColor(this.Color);
            this._cursorLabel.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            _owner._indicatorPanes.Add(this._cursorLabel);

            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart parent)
        {
            // The base attach must run first because initObjects reads _owner, _xAxis and _yAxis,
            // which it sets up.
            base.AttachToChart(parent);
            this.initObjects();
        }

        /// <summary>
        /// Returns indicator values.
        /// </summary>
        /// <returns>VIDYA values.</returns>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { this._series.GetYValues() };
        }

        /// <summary>
        /// Returns the VIDYA array for the chosen input and sets _bufferSize to the number of input
        /// points that produced no output value.
        /// </summary>
        internal override double[] CalculateMovingAverage(double[] values, int periodCount)
        {
            // N is taken from the array passed in, before it may be replaced by source-indicator
            // or OHLC values below.
            var N = values.Length;
            // Default to Y axis 0 and no inherited offset; a source indicator may override both
            // below.
            this._series.AssignYAxisIndex = 0;
            this._cursorLabel.SetAxis(0);
            _offset = 0;

            if (_sourceIndicator != null)
            {
                double[][] sourceValues = _sourceIndicator.GetIndicatorValues();

                // An out-of-range output index falls back to the first array. For example, index 3
                // on a source that returns two arrays becomes 0.
                if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length)
                    _sourceIndex = 0;

                values = sourceValues[_sourceIndex];
                // Only segment-based sources carry their own Y axis, so the line and its label
                // move onto that axis.
                if (_sourceIndicator is SegmentIndicator)
                {
                    this._series.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
                    this._cursorLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
                }
                // Inherit the source's offset so this line's points stay aligned with the points
                // of the indicator it is derived from.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField.HasValue)
            {
                var ohlcValues = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcValues);
                        break;
                }
            }

            double[] vidyaValues = TechnicalAnalysisRoutines.CalculateVIDYA(values, periodCount, this.PeriodCountStDevShort, this.PeriodCountStDevLong);
            // For example, with N = 100 and 80 VIDYA values, _bufferSize is 20. A null result sets
            // it to 0.
            if (vidyaValues != null)
                _bufferSize = N - vidyaValues.Length;
            else
                _bufferSize = 0;
            return vidyaValues;
        }

        #region propertyfunctions

        /// <summary>
        /// Gets or sets the VIDYA short standard deviation period count.
        /// </summary>
        [Description("The number of time periods used to calculate the shorter standard deviation used in VIDYA calculations, set to 5 periods by default."),
        DefaultValue(5)]
        public int PeriodCountStDevShort
        {
            get
            {
                return _periodCountStDevShort;
            }
            set
            {
                // Values below 1 are clamped to 1, so 0 or -5 become 1. A recalculation runs only
                // once the series exists, so setting this before attaching just stores the value.
                if (value < 1)
                    value = 1;
                _periodCountStDevShort = value;
                if (_series != null)
                    this.Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the VIDYA long standard deviation period count.
        /// </summary>
        [Description("The number of time periods used to calculate the longer standard deviation used in VIDYA calculations, set to 20 periods by default."),
        DefaultValue(20)]
        public int PeriodCountStDevLong
        {
            get
            {
                return _periodCountStDevLong;
            }
            set
            {
                if (value < 1)
                    value = 1;
                _periodCountStDevLong = value;
                if (_series != null)
                    this.Update(IndicatorUpdateFlags.Data);
            }
        }
        #endregion propertyfunctions
    }
}
