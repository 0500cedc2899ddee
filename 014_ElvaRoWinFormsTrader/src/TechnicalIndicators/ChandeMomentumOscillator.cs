/*
 * Plots a Chande Momentum Oscillator as a line in its own chart segment, with a zero line drawn
 * behind it and a value label for the latest reading. AttachToChart stores the chart's X axis and
 * then builds the series, zero line and label, so the property setters only restyle these objects
 * once they exist. _ChangeValuesIfNeeded picks the input (another indicator's output, a chosen
 * OHLC field, or the array passed in), runs the calculation and records how many leading bars got
 * no value. _updateCMOValues relies on that count and on _offset from the preceding
 * _ChangeValuesIfNeeded call to place each result on its bar time, then notifies the chart's
 * indicators and refits the Y axis.
 */
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// ChandeMomentumOscillator.
    /// </summary>
    public class ChandeMomentumOscillator : SegmentIndicator
    {
        internal PointLineSeries _valueLine;
        /// <summary>
        /// _calculatedValuesStart is the number of leading input bars without an oscillator value;
        /// it is both the size GetBufferSize reports and the index shift used when plotting.
        /// </summary>
        internal AxisX _axisX; internal ValueLabel _label; internal int _calculatedValuesStart;

        private const string DefaultTitle = "CMO";

        /// <summary>
        /// Backing field for PeriodCount, whose setter keeps it at 1 or more.
        /// </summary>
        internal int _cmoPeriodCount = 9;

        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorGreen;

        internal double _lineWidth = 2;

        internal ConstantLine _middleLine;

        /// <summary>
        /// Copied to both the value line and the zero line at construction, and drives whether the
        /// label shows values outside the segment.
        /// </summary>
        internal bool _limitYToStackSegment = true;


        /// <summary>
        /// Constructs ChandeMomentumOscillator.
        /// </summary>
        public ChandeMomentumOscillator() : base(null, null)
        {
            // Set before any chart objects exist so _constructObjects can use it for the series
            // title and the axis title.
            base.Title = DefaultTitle;
            // Goes through the setter, but _valueLine is still null here, so only the field
            // changes; the colour is applied in _constructObjects.
            LineColor = Definitions.AppearanceSettings.IndicatorGreen;
        }

        void _constructObjects()
        {
            // Needs _axisX already assigned, which AttachToChart does just before calling this
            // method.
            _valueLine = new PointLineSeries(_view, _axisX, _segmentYAxis);

            _valueLine.LineStyle.Width = LineWidth;

            _valueLine.Title.Text = Title;

            // The tag links the series back to this indicator object.
            _valueLine.Tag = this;
            _view.PointLineSeries.Add(_valueLine);

            // Reference line at zero, the oscillator's midpoint; it is drawn behind the line, kept
            // out of the legend and cannot be dragged.
            _middleLine = new ConstantLine(_view, _axisX, _segmentYAxis);
            _middleLine.LineStyle.Width = 1;
            _middleLine.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
            _middleLine.AllowUserInteraction = false;
            _middleLine.Value = 0;
            _middleLine.ShowInLegendBox = false;
            _middleLine.Behind = true;
            _view.ConstantLines.Add(_middleLine);

            // The chained assignment gives the line and the zero line the same clipping setting.
            _valueLine.LimitYToStackSegment = _middleLine.LimitYToStackSegment = _limitYToStackSegment;


            ChartRoutines.UpdateLineAndPointStyle(_valueLine, LineWidth, LineColor);

            // Starts the segment at the oscillator's full scale of -100 to 100; FitSegmentYAxis
            // runs on each later value update.
            _segmentYAxis.SetRange(-100, 100);
            _segmentYAxis.Title.Text = Title;

            _label = new ValueLabel(_owner, _axisX, _segmentYAxis);
            _label.SetValueLabelColor(LineColor);
            _label.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_label);


            // Set last, after every chart object has been created.
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            _axisX = _owner._xAxis;
            _constructObjects();
        }

        internal override void RemoveIndicator()
        {
            // Each chart object is taken out of its view collection and disposed before the base
            // class cleans up.
            _view.PointLineSeries.Remove(_valueLine);
            _valueLine.Dispose();

            _view.ConstantLines.Remove(_middleLine);
            _middleLine.Dispose();

            _label.Dispose();

            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Ignores the series argument; an indicator with a single line has only one buffer
            // size.
            return _calculatedValuesStart;
        }
        
        /// <summary>
        /// Gets indicator value arrays.
        /// Always contains single value array with values of indicators line series.
        /// </summary>
        /// <returns>Indicator value arrays.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Wraps the line's Y values in a one-element array, so 0 is the only valid
            // _sourceIndex for an indicator reading from this one.
            return new double[][] { _valueLine.GetYValues() };
        }

        /// <summary>
        /// The length of the passed array is taken before any replacement, so
        /// _calculatedValuesStart is measured against the caller's bar count even when the input is
        /// switched to another series.
        /// </summary>
        internal double[] _ChangeValuesIfNeeded(double[] values, int cmoPeriodCount)
        {
            int valuesCount = values.Length;

            // Reset on every call; only a source indicator sets a non-zero offset.
            _offset = 0;

            if (_sourceIndicator != null)
            {
                double[][] sourceValues = _sourceIndicator.GetIndicatorValues();
                // An index outside the source's arrays falls back to the first one; for example,
                // index 2 against a single array becomes 0.
                if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length)
                {
                    _sourceIndex = 0;
                }


                values = sourceValues[_sourceIndex];

                // Inherits the source's own shift so that plotted points still line up with their
                // bars.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField.HasValue)
            {
                // Field values are read afresh from the chart's current data. The switch has no
                // default case, so any other field leaves the passed values in place.
                OhlcData[] ohlcData = _owner.GetCurrentData();
                switch (_sourceField.Value)
                {
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;
                }
            }

            double[] ret = TechnicalAnalysisRoutines.CalculateChandeMomentumOscillator(values, cmoPeriodCount);

            if (ret != null)
            {
                // With 100 bars and 91 results the start is 9.
                _calculatedValuesStart = valuesCount - ret.Length;
            }
            else
            {
                // A null result counts as no skipped bars.
                _calculatedValuesStart = 0;
            }
           

            return ret;
        }

        /// <summary>
        /// The line is cleared first, so null input leaves it empty; in that case the label is
        /// given double.MaxValue rather than a reading.
        /// </summary>
        internal void _updateCMOValues(double[] dateTimes, double[] cmoValues)
        {
            _valueLine.Clear();
            if (dateTimes != null && cmoValues != null)
            {
                // Each plotted point takes the X of the bar past the leading bars the oscillator
                // could not compute plus the source indicator's own offset, so point 0 sits on the
                // bar it belongs to. With 100 bars and 91 results the start is 9.
                double[] csmOxAxisValues = new double[cmoValues.Length];
                for (int i = 0; i < cmoValues.Length; i++)
                {
                    csmOxAxisValues[i] = dateTimes[i + _calculatedValuesStart + _offset];
                }

                _valueLine.AddPoints(csmOxAxisValues, cmoValues, false);

                // The label follows the newest value, which requires at least one result.
                _label.SetValueLabelPositionAndText(cmoValues[cmoValues.Length - 1]);
            }
            else
            {
                _label.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator on the chart, this one included, is told that this indicator's
            // values changed.
            foreach (Indicator i in _owner.Indicators)
            {
                i.OnSourceUpdated(this);
            }

            // Refits the segment's Y axis after the new points are added.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType valueLabel)
        {
            _label.SetValueLabelType(valueLabel);
        }


        /// <summary>
        /// Chande Momentum Oscillator PeriodCount.
        /// Value must be >= 1.
        /// Default value is 9.
        /// </summary>
        [Description("The number of time periods in Chande Momentum Oscillator calculations, set to 9 periods by default.")]

        [DefaultValue(typeof(int), "9")]
        public int PeriodCount
        {
            get { return _cmoPeriodCount; }
            set
            {
                // Values below 1 are clamped, so 0 or -5 become 1.
                if (value < 1)
                {
                    value = 1;
                }
                _cmoPeriodCount = value;
                // Before attachment only the field is stored; afterwards the change triggers a
                // data update.
                if (_valueLine != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }


        /// <summary>
        /// Chande Momentum Oscillator LineColor.
        /// </summary>
        [Description("Gets or sets the color of the Chande Momentum Oscillator line.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                if (_valueLine != null)
                {
                    // The restyle is deferred through ApplyIfConstructed and reaches both the line
                    // and the label colour.
                    ApplyIfConstructed(delegate
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_valueLine, _lineWidth, _lineColor);
                        _label.SetValueLabelColor(_lineColor);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Chande Momentum Oscillator LineWidth.
        /// Default value is 2.
        /// </summary>
        [Description("Gets or sets the width of the Chande Momentum Oscillator line.")]

        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;

                if (_valueLine != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        // Reapplies the style with the new width and the current colour.
                        ChartRoutines.UpdateLineAndPointStyle(_valueLine, _lineWidth, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

       

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                if (_valueLine != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        // Only the value line and the label are updated here.
                        _valueLine.LimitYToStackSegment = _limitYToStackSegment;
                        _label.SetVisibilityOfYOutofBoundsValue(_limitYToStackSegment);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
    }
}
