/*
 * Computes a Negative Volume Index from a value array and a volume array and draws it as one line
 * in the indicator's own chart segment, with a value label on its last value. AttachToChart takes
 * the chart's x axis and builds the series and label on it and on _segmentYAxis. CalculateValues
 * chooses the input and records _phaseShift and _offset, and UpdateSeries plots the result with
 * them, notifies the chart's indicators and refits the segment axis. Property setters store their
 * value and, once the series exists, apply it through ApplyIfConstructed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;

using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
	/// <summary>
	/// Base class for Negative Volume Index technical indicators derived from an Indicator class.
	/// </summary>
	public class NegativeVolumeIndex : SegmentIndicator
	{
        #region member declarations
        /// <summary>
        /// The single line; its y values are the only array GetIndicatorValues returns, so any
        /// other source index used by a dependent indicator falls back to 0.
        /// </summary>
        internal PointLineSeries _nviSeries;
        internal AxisX _seriesXAxis;
		internal ValueLabel _crosshair;
		
		/// <summary>
		/// Input length minus result length, set by CalculateValues; it is 0 before the first
		/// calculation and after a null result.
		/// </summary>
		internal int _phaseShift; // phase shift
        #endregion

		private const string NVI_TEXT = "NVI";
		
		#region defaults
        internal Color _lineColor = Definitions.AppearanceSettings.LowerLine;
        /// <summary>
        /// The setters and CreateSeries read these defaults, and setting a property before attach
        /// only changes these fields.
        /// </summary>
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;		
        #endregion
		
		#region constructor
		/// <summary>
		/// Initializes a new instance of the NegativeVolumeIndex class with its default settings.
		/// </summary>
		public NegativeVolumeIndex() : 
			base (null, null)
		{
            Title = "Negative Volume Index";
			// Only the field is set here, because _nviSeries is still null.
			LineColor = Definitions.AppearanceSettings.LowerLine;
		}
		#endregion
        
		#region methods
        private void CreateSeries()
        {
            // The series lives on the chart's shared x axis and on this indicator's segment y
            // axis, which also gets the title as its axis text.
            _nviSeries = new PointLineSeries(_view, _seriesXAxis, _segmentYAxis);
            _nviSeries.LineStyle.Width = LineWidth;
            _nviSeries.Title.Text = Title;
            _nviSeries.Tag = this;
            _view.PointLineSeries.Add(_nviSeries);

            _nviSeries.LimitYToStackSegment = this.LimitYToStackSegment;
            // The routine applies width and colour after LineStyle.Width was already set directly
            // above.
            ChartRoutines.UpdateLineAndPointStyle(_nviSeries, LineWidth, LineColor);

            _segmentYAxis.Title.Text = Title;

            _crosshair = new ValueLabel(_owner, _seriesXAxis, _segmentYAxis);
            _crosshair.SetValueLabelColor(LineColor);
            _crosshair.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            _owner._indicatorPanes.Add(_crosshair);
            _objectsConstructed = true;
        }

		/// <summary>
        /// Initializes indicator to its default values
        /// </summary>
        /// <param name="owner">TradingChart object that owns this indicator.</param>
		internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            // CreateSeries builds on _seriesXAxis, so that axis is assigned after the base attach
            // and before the call.
            _seriesXAxis = _owner._xAxis;

            CreateSeries();
        }

        internal override void RemoveIndicator()
        {
            // The series is removed from the view before it is disposed, and the base removal runs
            // last.
            if (_nviSeries != null)
            {
                _view.PointLineSeries.Remove(_nviSeries);
                _nviSeries.Dispose();
            }

            _crosshair.Dispose();
            base.RemoveIndicator();
        }

		/// <summary>
        /// Returns string value associated with the tick of the given series
        /// </summary>
        /// <param name="series">Series to use</param>
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            // The series argument is ignored, and the Title is returned.
            return Title;
        }

		/// <summary>
        /// Returns the origin of indicator series values in relation to the original series values of a TradingChart
        /// </summary>
        /// <returns></returns>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _phaseShift;
        }

        /// <summary>
        /// Gets the Indicator values calculated based on data from the TradingChart.
        /// </summary>
        /// <returns>The indicator values in a two-dimensional array.</returns>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { _nviSeries.GetYValues() };
        }

        /// <summary>
        /// A source indicator takes priority, then a source OHLC field, and otherwise the passed
        /// values are used; volumes are always used as passed. n is read before values is replaced,
        /// so the phase shift is measured against the caller's array.
        /// </summary>
        internal double[] CalculateValues(double[] values, double[] volumes)
        {
            int n = values.Length;
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] sourceValues = _sourceIndicator.GetIndicatorValues();
                // An out-of-range index falls back to 0; for example, index 1 is reset to 0 when
                // the source returns a single array.
                if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length)
                {
                    _sourceIndex = 0;
                }

                values = sourceValues[_sourceIndex];
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] data = _owner.GetCurrentData();
                // The switch has no default case, so an unmatched field leaves values as passed.
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            double[] result = TechnicalAnalysisRoutines.CalculateNegativeVolumeIndex(values, volumes);

            if (result != null)
            {
                // Example: 30 inputs and 29 results give a phase shift of 1.
                _phaseShift = n - result.Length;
            }
            else
            {
                _phaseShift = 0;
            }
            return result;
        }

        /// <summary>
        /// The series is cleared first, so null arrays or an empty result leave it empty and set
        /// the label to double.MaxValue; xValues needs at least values.Length entries.
        /// </summary>
        internal void UpdateSeries(double[] xValues, double[] values)
        {
            _nviSeries.Clear();
            if (xValues != null && values != null && values.Length > 0)
            {
                double[] xs = new double[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    // The shift and offset are added to the x value at the same index: xValues[0]
                    // = 100 with shift 1 and offset 0 gives x 101.
                    xs[i] = xValues[i] + _phaseShift + _offset;
                }
                _nviSeries.AddPoints(xs, values, false);
                // The value label shows the last NVI value.
                _crosshair.SetValueLabelPositionAndText(values[values.Length - 1]);
            }
            else
            {
                _crosshair.SetValueLabelPositionAndText(double.MaxValue);
            }
            // Every indicator on the chart is notified on both branches, including the one where
            // the series was left empty.
            foreach (Indicator indicator in _owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }

            // The segment y axis is refitted last, after the series holds its new points.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            _crosshair.SetValueLabelType(labelType);
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets the color of the Negative Volume Index line.
        /// </summary>
        [Description("Gets or sets the color of the Negative Volume Index line.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;
                if (_nviSeries != null)
                {
                    Action del = delegate()
                    {
                        // The colour goes to the line, together with the current LineWidth, and to
                        // the value label.
                        ChartRoutines.UpdateLineAndPointStyle(_nviSeries, LineWidth, value);
                        _crosshair.SetValueLabelColor(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    };
                    ApplyIfConstructed(del);
                }
            }
        }
        /// <summary>
        /// Gets or sets the width of the Negative Volume Index line.
        /// </summary>
        [Description("Gets or sets the width of the Negative Volume Index line.")]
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
                if (_nviSeries != null)
                {
                    Action del = delegate()
                    {
                        // The width keeps the current LineColor, and the value label is not
                        // affected.
                        ChartRoutines.UpdateLineAndPointStyle(_nviSeries, value, LineColor);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    };
                    ApplyIfConstructed(del);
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
            get
            {
                return _limitYToStackSegment;
            }
            set
            {
                _limitYToStackSegment = value;
                if (_nviSeries != null)
                {
                    Action del = delegate()
                    {
                        // Clipping of the line and the label's visibility of out-of-bounds values
                        // change together.
                        _nviSeries.LimitYToStackSegment = value;
                        _crosshair.SetVisibilityOfYOutofBoundsValue(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    };

                    ApplyIfConstructed(del);
                }
            }
        }
        #endregion
	}
}
