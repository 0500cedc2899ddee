using System.Windows;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System.Windows.Input;
using System;
using System.ComponentModel;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using ElvaRo.WPF.Charting.Annotations;

namespace ElvaRo.WPF.Trader.TechnicalIndicators 
{
    /// <summary>
    /// The Detrended Price Oscillator (DPO) is an indicator designed to remove trend from price and make it easier to identify cycles.
    /// </summary>
    [Serializable()]
    public class DetrendedPriceOscillator : SegmentIndicator 
    {
        /// <summary>
        /// The single DPO line, whose X positions are shifted back by indicatorOffset.
        /// </summary>
        internal PointLineSeries _indicatorSeries;
        internal AxisX _xAxisBound;
        internal ValueLabelLine _valueLabel;
        /// <summary>
        /// Leading source elements that have no DPO value, that is the source length minus the
        /// result length.
        /// </summary>
        internal int _offsetForLabels;
        private const int _DEFAULT_PERIOD_COUNT = 20;
        internal int _indicatorPeriodCount = _DEFAULT_PERIOD_COUNT;
        private const MovingAverageType _DEFAULT_MOVING_AVERAGE_TYPE = MovingAverageType.SimpleMovingAverage;
        internal MovingAverageType _indicatorMovingAverageType = _DEFAULT_MOVING_AVERAGE_TYPE;
        private const string _BASIC_TITLE = "DPO";
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorPale;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// Used internally to initialize this indicator
        /// </summary>
        public DetrendedPriceOscillator() : base(null,null) 
        {
            Title = "DPO";
            // Goes through the property; _indicatorSeries is still null here, so only the field is
            // set.
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        private void CreateObjects() 
        {
            // Uses _xAxisBound, so it must be called after Initialize has assigned it.
            _indicatorSeries = new PointLineSeries(OwnerView, _xAxisBound, yAxisSeg);
            _indicatorSeries.LineStyle.Width = LineWidth;
            _indicatorSeries.Title.Text = Title;

            _indicatorSeries.Tag = this;
            OwnerView.PointLineSeries.Add(_indicatorSeries);
            _indicatorSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_indicatorSeries, LineWidth, _lineColor);

            // Starting Y range only; it is not fitted to the DPO values.
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;

            _valueLabel = new ValueLabelLine(OwnerChart, _xAxisBound, yAxisSeg);
            _valueLabel.SetValueLabelStyle(_lineColor);
            _valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_valueLabel);

            IsInitialized = true;
        }

        /// <summary>
        /// Call internally to set up this indicator
        /// </summary>
        internal override void CompleteWithChart(TradingChart parent)
        {
            // Base initialization must run first because it sets OwnerChart, OwnerView and AxisY.
            base.CompleteWithChart(parent);
            _xAxisBound = OwnerChart.xAxisMain;
            CreateObjects();
        }

        internal override void OnRemove()
        {
            OwnerView.PointLineSeries.Remove(_indicatorSeries);
            _indicatorSeries.Dispose();
            _valueLabel.Close();
            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY series) 
        {
            return Title;        
        }

        /// <summary>
        /// Returns the number of elements from the used BasicData array that is not included in the returned Indicator results.
        /// </summary>
        /// <returns>Returns the number of elements from the used BasicData array that is not included in the returned Indicator results</returns>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null) 
        {
            return _offsetForLabels;
        }

        /// <summary>
        /// Gets values for DPO
        /// </summary>
        /// <returns>Returns the calculated Indicator values as a two dimensional array</returns>
        public override double[][] GetIndicatorValues() 
        {
            return new[] {_indicatorSeries.GetYValues() };
        }

        /// <summary>
        /// Chooses the source data: another indicator's output first, then an OHLC field, and
        /// otherwise the sourceValues passed in.
        /// </summary>
        internal double[] GetDetrendedPriceOscillator(double[] sourceValues) 
        {
            int len = sourceValues.Length;
            // Reset on each call so that offsets do not pile up from earlier calculations.
            indicatorOffset = 0;

            if (_source != null) 
            {    
                double[][] results = _source.GetIndicatorValues();
                // An out-of-range _seriesIndex is set back to 0 and keeps that value, so it points
                // at the source's first result array.
                if (_seriesIndex < 0 || _seriesIndex + 1 > results.Length) 
                {
                    _seriesIndex = 0;
                }
                sourceValues = results[_seriesIndex];
                // Inherits the source indicator's shift so the DPO lines up with the data it was
                // derived from.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null) 
            {
                // If _ohlcField matches none of the cases, the sourceValues passed in are kept.
                OhlcData[] ohlcData = OwnerChart.GetCurrentData();
                switch (_ohlcField) 
                {
                    case OhlcField.Open: sourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.High: sourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Low: sourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Close: sourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Volume: sourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.OpenInterest: sourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;
                }
            }
            // A null result means no DPO could be calculated, and the trim width is set to zero.
            double[] result = TechnicalAnalysisRoutines.CalculateDetrendedPriceOscillator(sourceValues, PeriodCount, MovingAverageType);
            if (result != null) 
            {
                // Shifts the line back by floor(PeriodCount/2 + 1); the default of 20 gives -11.
                indicatorOffset += -(int)Math.Floor(PeriodCount / 2.0 + 1);
                // len is the length of the sourceValues passed in, taken before any source
                // replacement, so the trim width is measured against that array.
                _offsetForLabels = len - result.Length;
            }
            else 
            {
                _offsetForLabels = 0;
            }
            return result;
        }

        internal void SetDetrendedPriceOscillatorData(double[] timesData, double[] values) 
        {
            _indicatorSeries.Clear();
            if (timesData != null && values != null) 
            {
                double[] times = new double[values.Length];
                for (int i = 0; i < values.Length; i++) 
                {
                    // Each value lands at the source time of its index plus the trim width plus the
                    // shift; with a trim of 19 and a shift of -11, value 0 lands at timesData[8].
                    times[i] = timesData[i + _offsetForLabels + indicatorOffset];
                }

                _indicatorSeries.AddPoints(times, values, false);
                // Assumes values is not empty; an empty array throws here.
                _valueLabel.SetValue(values[values.Length-1]);
            }
            else 
            {
                // Double.MaxValue is the value handed to the label when there is no data.
                _valueLabel.SetValue(Double.MaxValue);
            }

            // Dependent indicators are notified after every recalculation, including one that
            // produced no data.
            foreach (Indicator ind in OwnerChart.Indicators) 
            {
                ind.SignalDataChange(this);
            }
            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType newType) 
        {
            _valueLabel.ConfigValueLabelType(newType);
        }

        #region Properties region
        
        /// <summary>
        /// Gets or sets the number of time periods used in DPO calculations for this indicator,. The default setting is 20 periods.
        /// </summary>
        [Description("The number of time periods used in Detrended Price Oscillator calculations, set to 20 periods by default.")]
        [DefaultValue(typeof(System.Int32), "20")]
        public int PeriodCount 
        {
            get 
            {
                return _indicatorPeriodCount;
            }

            set 
            {
                // Values below 1 are raised to 1.
                if (value < 1) 
                {
                    value = 1;
                }
                _indicatorPeriodCount = value;
                // Before Initialize the value is only stored, and it is used the first time the
                // data is calculated.
                if (_indicatorSeries != null) 
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets which type of moving average is used in DPO calculations for this indicator.
        /// </summary>
        [Description("Gets or sets which moving average is used during Detrended Price Oscillator calculations.")]
        [DefaultValue(ElvaRo.WinForms.Trader.MovingAverageType.SimpleMovingAverage)]
        public MovingAverageType MovingAverageType 
        {
            get 
            {
                return _indicatorMovingAverageType;
            }

            set 
            {
                _indicatorMovingAverageType = value;
                if (_indicatorSeries != null) 
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets the line color of this DPO
        /// </summary>
        [Description("Gets or sets the color of the Detrended Price Oscillator line.")]
        public Color LineColor 
        {
            get 
            {
                return _lineColor;
            }

            set 
            {
                _lineColor = value;
                if (_indicatorSeries != null) 
                {
                    // The guard skips chart updates before the series exists; the stored color is
                    // used later in CreateObjects.
                    Begin_InternalChange(delegate 
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_indicatorSeries, LineWidth, _lineColor);
                        _valueLabel.SetValueLabelStyle(_lineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the line width of the line of this DPO in pixels.
        /// </summary>
        [Description("Gets or sets the width of the Detrended Price Oscillatorn line.")]
        [DefaultValue(typeof(System.Double), "2")]
        public double LineWidth 
        {
            get 
            {
                return _lineWidth;
            }

            set 
            {
                _lineWidth = value;
                if (_indicatorSeries != null) 
                {
                    Begin_InternalChange(delegate 
                    {
                        // Goes through the LineColor property, which returns the same value as
                        // _lineColor.
                        ChartRoutines.UpdateLineAndPointStyle(_indicatorSeries, LineWidth, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the DPO is displayed cropped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment 
        {
            get 
            {
                return _limitYToStackSegment;
            }

            set 
            {
                _limitYToStackSegment = value;
                if (_indicatorSeries != null) 
                {
                    Begin_InternalChange(delegate 
                    {
                        _indicatorSeries.LimitYToStackSegment = _limitYToStackSegment;
                        _valueLabel.SetHidden(_limitYToStackSegment);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
     
        #endregion
    }
}
