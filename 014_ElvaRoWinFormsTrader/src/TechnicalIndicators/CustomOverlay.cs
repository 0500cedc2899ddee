using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// CustomOverlay is an user-specified data series that can be added to <see cref="ElvaRo.WinForms.Trader.TradingChart.CustomOverlays">CustomOverlays</see>. 
    /// CustomOverlay inherits all the features of an <see cref="Indicator">Indicator</see>, making it easy to derive and customize a behavior that fits needs.
    /// </summary>
    /// <example>
    /// <code>
    /// CustomOverlay myScatter = new CustomOverlay() { LineColor = Color.Red,LineWidth = 3 };
    /// IReader reader = new ElvaRo.WinForms.Trader.DataInputModules.TextFileReader("survey_data.txt");
    /// tradingChart1.Start(reader);
    /// myScatter.AddValueLabel();
    /// myScatter.CursorLine();
    /// tradingChart1.CustomOverlays.Add(myScatter);
    /// </code>
    /// </example>
    public class CustomOverlay : Indicator
    {
        internal PointLineSeries _lineSeries;
        internal ValueLabel _label;
        internal double[] _indicatorData;

        private const double defaultLineWidth = 2.0;

        internal int _customOffset;
        /// <summary>
        /// Moves the indicator horizontally based on the given number of time periods.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(int), "0")]
        [System.ComponentModel.Description("Moves the indicator horizontally based on the given number of time periods.")]
        public int Offset
        { get { return _defaultDataOffset; }
            // Changing the offset redraws the last stored data, but only once both the series and
            // the data exist.
            set { _defaultDataOffset = value;
                if (_lineSeries != null && _indicatorData != null)
                {
                    AddDataValues(_indicatorData);
                }
            }
        }
        /// <summary>
        /// The color of the Custom Overlay line.
        /// </summary>
        [System.ComponentModel.Description("The color of the Custom Overlay line.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                if (_lineSeries != null)
                {
                    ApplyIfConstructed(() => { ChartRoutines.UpdateLineAndPointStyle(this._lineSeries, this.LineWidth, value); this._label.SetValueLabelColor(value); this.Update(IndicatorUpdateFlags.Appearance); });
                }
            }
        }
        /// <summary>
        /// The width of the Custom Overlay line.
        /// </summary>
        [System.ComponentModel.DefaultValue(defaultLineWidth)]
        [System.ComponentModel.Description("The width of the Custom Overlay line.")]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                if (_lineSeries != null)
                {
                    ApplyIfConstructed(() => { ChartRoutines.UpdateLineAndPointStyle(this._lineSeries, value, this.LineColor); this.Update(IndicatorUpdateFlags.Appearance); });
                }
            }
        }
        /// <summary>
        /// Allow Data Cursor to track this indicator.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Allow Data Cursor to track this indicator.")]
        public bool TrackIndicator
        {
            get { return _trackIndicator; }
            set
            {
                _trackIndicator = value;
                if (_lineSeries != null)
                {
                    ApplyIfConstructed(() => { this._lineSeries.CursorTrackEnabled = value; this.Update(IndicatorUpdateFlags.Appearance); });
                }
            }
        }
        /// <summary>
        /// Custom Overlay line is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Custom Overlay line is clipped outside the main segment, and not shown on segment indicators.")]
        public bool LimitYToStackSegment
        {
            get { return _limitToSegment; }
            set
            {
                _limitToSegment = value;
                if (_lineSeries != null)
                {
                    ApplyIfConstructed(() => { this._lineSeries.LimitYToStackSegment = value; this._label.SetVisibilityOfYOutofBoundsValue(value); this.Update(IndicatorUpdateFlags.Appearance);  });
                }
            }
        }

        internal System.Drawing.Color _lineColor = Definitions.AppearanceSettings.OverlayLineColor;
        internal double _lineWidth = defaultLineWidth;
        internal bool _trackIndicator = true;
        protected ElvaRo.WinForms.Charting.Axes.AxisX _xAxis;
        protected ElvaRo.WinForms.Charting.Axes.AxisY _yAxis;
        internal int _defaultDataOffset = 0;
        internal bool _limitToSegment;

        /// <summary>
        /// Custom Overlay constructor.
        /// </summary>
        public CustomOverlay() : base(null, null)
        {
            LineColor = Definitions.AppearanceSettings.OverlayLineColor;
            Title = "Custom Overlay";
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            _xAxis = base._owner._xAxis;
            // The Y axis comes from the owner, so the overlay is drawn on the axis the chart
            // chooses for it, usually the price segment.
            _yAxis = base._owner.GetIndicatorOwner(this);
            AddSeries();
        }

        private void AddSeries()
        {
            _lineSeries = new PointLineSeries(_view, _xAxis, _yAxis);
            _lineSeries.Tag = this;
            _lineSeries.AllowUserInteraction = true;
            _lineSeries.Highlight = ElvaRo.WinForms.Charting.Highlight.None;
            // Right-clicking the line asks whether to remove this overlay.
            _lineSeries.MouseDown += s_ConstantLineMouseDown;
            _lineSeries.CursorTrackEnabled = TrackIndicator;
            _lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            _view.PointLineSeries.Add(_lineSeries);
            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, this.LineWidth, this.LineColor);
            _label = new ValueLabel(base._owner, _xAxis, _yAxis);
            _label.SetValueLabelColor(LineColor);
            _label.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            base._owner._indicatorPanes.Add(_label);
            this._objectsConstructed = true;
        }
        private void s_ConstantLineMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                if (MessageBox.Show("Remove " + Title + "?", Title, MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    this.RemoveIndicator();
                }
            }
        }

        /// <summary>
        /// Returns index of the axis, on which the operation is performed.
        /// </summary>
        internal override int GetYAxisIndex()
        {
            // Returns -1 when the Y axis is no longer in the view.
            return _view.YAxes.FindIndex(t => t == _yAxis);
        }
        /// <summary>
        /// Returns the text color for the given series.
        /// </summary>
        internal override string GetCursorTitle(SeriesBaseXY src)
        {
            return "DimGray";
        }
        /// <summary>
        /// Returns the offset of the indicator.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY src = null)
        {
            return _customOffset;
        }
        /// <summary>
        /// Removes the object from the view.
        /// </summary>
        internal override void RemoveIndicator()
        {
            _view.PointLineSeries.Remove(_lineSeries);
            _lineSeries.Dispose();
            _label.Dispose();
            base.RemoveIndicator();
        }

        /// <summary>
        /// Inputs an array of values to be drawn in a given location.
        /// </summary>
        /// <param name="dataValues">Data values to add.</param>
        public void AddDataValues(double[] dataValues)
        {
            _owner.BeginUpdate();
            _lineSeries.Clear();
            // The data is stored so that a later change to Offset can redraw it.
            _indicatorData = dataValues;
            // Points are placed one bar apart, starting at the first bar. Example: an Offset of 2
            // places point 0 at bar 2's date, point 1 at bar 3's, and so on.
            double[] dates = new double[dataValues.Length];
            for (int i = 0; i < dataValues.Length; i++)
            {
                dates[i] = _owner.BarIndexToXValue(i + Offset);
            }
            // An empty dataValues array skips the last-value lookup below, because that check
            // also tests the length.
            _lineSeries.AddPoints(dates, dataValues, true);
            if (dates != null && dataValues != null && dataValues.Length > 0)
            {
                _label.SetValueLabelPositionAndText(dataValues[dataValues.Length - 1]);
            }
            else
            {
                _label.SetValueLabelPositionAndText(Double.MaxValue);
            }
            // Zoom and scroll are recalculated for every indicator inside the BeginUpdate and
            // EndUpdate pair. After that the chart is fitted to the new data.
            foreach (Indicator allInd in _owner.Indicators)
            {
                allInd.OnSourceUpdated(this);
            }
            _owner.EndUpdate();
            _owner.ZoomToFit();
        }
        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            _label.SetValueLabelType(type);
        }
    }
}
