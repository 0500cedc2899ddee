/*
 * Computes the prime number oscillator from bar data and draws it in a chart segment.
 * CalculateValues chooses its input from a source indicator, an OHLC field or the passed array. It
 * runs TechnicalAnalysisRoutines.CalculatePrimeNumberOscillator and stores in _resultOffset how
 * many fewer values came back. ShowValues then plots the result shifted by that count plus the
 * inherited _offset, sets the label, notifies the owner's indicators and refits the Y axis.
 * ShowValues, GetIndicatorValues and RemoveIndicator use the objects CreateChartObjects builds, so
 * they need AttachToChart first.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Indicator drawn in its own chart segment as one line with a zero reference line and a
    /// last-value label. Chart objects exist only between AttachToChart and RemoveIndicator, so every setter checks
    /// _oscillatorSeries for null before touching them.
    /// </summary>
    public class PrimeNumberOscillator : SegmentIndicator
    {
        internal PointLineSeries _oscillatorSeries;

        internal ConstantLine _zeroLine;

        internal AxisX _axisX;

        internal ValueLabel _valueLabel;

        /// <summary>
        /// Number of leading input bars that got no result, computed as input length minus result
        /// length; GetBufferSize returns it and ShowValues shifts X by it.
        /// </summary>
        internal int _resultOffset;

        private const string ShortTitle = "PNO";

        internal Color _lineColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;

        internal double _lineWidth = 2.0;

        internal bool _limitYToStackSegment = true;

        public PrimeNumberOscillator()
            : base(null, null)
        {
            // At construction _oscillatorSeries is still null, so the LineColor setter below only
            // stores the field.
            base.Title = xwjxh.xbuyj(11619);
            LineColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
        }

        private void CreateChartObjects()
        {
            // The Y axis is _segmentYAxis from the base class; the series, the zero line and the label all
            // share it with _axisX, so _axisX must be assigned before this runs.
            _oscillatorSeries = new PointLineSeries(base._view, _axisX, _segmentYAxis);
            _oscillatorSeries.LineStyle.Width = LineWidth;
            _oscillatorSeries.Title.Text = Title;
            _oscillatorSeries.Tag = this;
            // The series joins the view's collection here, and RemoveIndicator takes it out of
            // that collection before disposing it.
            base._view.PointLineSeries.Add(_oscillatorSeries);
            _oscillatorSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_oscillatorSeries, LineWidth, LineColor);
            _zeroLine = new ConstantLine(base._view, _axisX, _segmentYAxis);
            _zeroLine.LineStyle.Width = 1.5;
            _zeroLine.LineStyle.Color = Definitions.AppearanceSettings.BasicLine;
            _zeroLine.AllowUserInteraction = false;
            _zeroLine.Value = 0.0;
            _zeroLine.ShowInLegendBox = false;
            base._view.ConstantLines.Add(_zeroLine);
            // 0 to 100 is only a starting range; ShowValues calls FitSegmentYAxis once points are
            // plotted.
            _segmentYAxis.SetRange(0.0, 100.0);
            _segmentYAxis.Title.Text = Title;
            _valueLabel = new ValueLabel(base._owner, _axisX, _segmentYAxis);
            _valueLabel.SetValueLabelColor(LineColor);
            _valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            base._owner._indicatorPanes.Add(_valueLabel);
            // Set only after every chart object has been created.
            base._objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);
            // _axisX must be read after base.AttachToChart, which sets _owner, and before
            // CreateChartObjects uses it.
            _axisX = base._owner._xAxis;
            CreateChartObjects();
        }

        internal override void RemoveIndicator()
        {
            // Each chart object leaves its view collection before Dispose, and
            // base.RemoveIndicator runs after this class's objects are gone.
            base._view.PointLineSeries.Remove(_oscillatorSeries);
            _oscillatorSeries.Dispose();
            base._view.ConstantLines.Remove(_zeroLine);
            _zeroLine.Dispose();
            _valueLabel.Dispose();
            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _resultOffset;
        }

        /// <summary>
        /// Returns one array holding the Y values now in the series, so an indicator reading this
        /// one as its source finds them at index 0; the series must exist when this is called.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[1][]
            {
            _oscillatorSeries.GetYValues()
            };
        }

        internal double[] CalculateValues(double[] values)
        {
            // Length is taken from the passed array before values may be swapped for a source
            // indicator's output or an OHLC field, and _resultOffset is measured against it.
            int num = values.Length;
            base._offset = 0;
            if (base._sourceIndicator != null)
            {
                double[][] indicatorValues = base._sourceIndicator.GetIndicatorValues();
                // An out-of-range source index falls back to 0: with two arrays, index 2 fails
                // because 2 + 1 > 2, and -1 fails the first test.
                if (base._sourceIndex < 0 || base._sourceIndex + 1 > indicatorValues.Length)
                {
                    base._sourceIndex = 0;
                }
                values = indicatorValues[base._sourceIndex];
                // The source indicator's shift is inherited so that ShowValues can add it to this
                // one's.
                base._offset = base._sourceIndicator._offset;
            }
            else if (base._sourceField.HasValue)
            {
                OhlcData[] currentData = base._owner.GetCurrentData();
                // A field value not listed here leaves values as passed in.
                switch (base._sourceField.Value)
                {
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData);
                        break;
                }
            }
            double[] result = TechnicalAnalysisRoutines.CalculatePrimeNumberOscillator(values);
            if (result != null)
            {
                // With 100 input values and 91 results, _resultOffset is 9.
                _resultOffset = num - result.Length;
            }
            else
            {
                // A null result leaves no shift, and ShowValues then shows the label as empty.
                _resultOffset = 0;
            }
            return result;
        }

        internal void ShowValues(double[] xValues, double[] yValues)
        {
            // Old points are cleared first, so null input leaves the series empty.
            _oscillatorSeries.Clear();
            if (xValues != null && yValues != null)
            {
                double[] array = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // Each X is the input X plus both shifts: xValues[i] of 10 with _resultOffset
                    // 9 and _offset 2 gives 21.
                    array[i] = xValues[i] + (double)_resultOffset + (double)base._offset;
                }
                _oscillatorSeries.AddPoints(array, yValues, false);
                // A non-null yValues must hold at least one value, since its last entry is read
                // for the label.
                _valueLabel.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // double.MaxValue goes to the label in place of a reading when either array is
                // null.
                _valueLabel.SetValueLabelPositionAndText(double.MaxValue);
            }
            // Every indicator on the owner, this one included, receives OnSourceUpdated with this
            // instance once the series holds the new points.
            foreach (Indicator indicator in base._owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            _valueLabel.SetValueLabelType(labelType);
        }

        [Description("Gets or sets the color of the Prime Number Oscillator line.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                // The field is stored even before attachment, and CreateChartObjects later reads
                // it through LineColor.
                _lineColor = value;
                if (_oscillatorSeries != null)
                {
                    // The chart update runs through ApplyIfConstructed, and the captured value is used rather
                    // than the field.
                    ApplyIfConstructed(delegate
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_oscillatorSeries, LineWidth, value);
                        _valueLabel.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Gets or sets the width of the Prime Number Oscillator line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                // The width is stored first, then the series is restyled with the captured width
                // and the current color.
                _lineWidth = value;
                if (_oscillatorSeries != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_oscillatorSeries, value, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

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
                // The same flag drives both the series clipping and the label's out-of-bounds
                // visibility, keeping them in step.
                _limitYToStackSegment = value;
                if (_oscillatorSeries != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        _oscillatorSeries.LimitYToStackSegment = value;
                        _valueLabel.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
    }
}
