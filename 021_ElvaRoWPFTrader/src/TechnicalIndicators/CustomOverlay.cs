using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// CustomOverlay is an user-specified data series that can be added to <see cref="ElvaRo.WinForms.Trader.TradingChart.CustomOverlays">CustomOverlays</see>. 
    /// CustomOverlay inherits all the features of an <see cref="Indicator">Indicator</see>, making it easy to derive and customize a behavior that fits needs.
    /// </summary>
    /// <example>
    /// <code>
    /// CustomOverlay myScatter = new CustomOverlay() { LineColor = Colors.Red,LineWidth = 3 };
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
        internal ValueLabelLine _label;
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
                    Begin_InternalChange(() => { ChartRoutines.UpdateLineAndPointStyle(this._lineSeries, this.LineWidth, value); this._label.SetValueLabelStyle(value); this.Update(IndicatorUpdateFlags.Appearance); });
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
                    Begin_InternalChange(() => { ChartRoutines.UpdateLineAndPointStyle(this._lineSeries, value, this.LineColor); this.Update(IndicatorUpdateFlags.Appearance); });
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
                    Begin_InternalChange(() => { this._lineSeries.CursorTrackEnabled = value; this.Update(IndicatorUpdateFlags.Appearance); });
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
                    Begin_InternalChange(() => { this._lineSeries.LimitYToStackSegment = value; this._label.SetHidden(value); this.Update(IndicatorUpdateFlags.Appearance);  });
                }
            }
        }

        internal Color _lineColor = Definitions.AppearanceSettings.OverlayLineColor;
        internal double _lineWidth = defaultLineWidth;
        internal bool _trackIndicator = true;
        protected ElvaRo.WPF.Charting.Axes.AxisX _xAxis;
        protected ElvaRo.WPF.Charting.Axes.AxisY _yAxis;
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

        internal override void CompleteWithChart(TradingChart owner)
        {
            base.CompleteWithChart(owner);
            _xAxis = base.OwnerChart.xAxisMain;
            // The Y axis comes from the owner, so the overlay is drawn on the axis the chart
            // chooses for it, usually the price segment.
            _yAxis = base.OwnerChart.yAxisMain;
            AddSeries();
        }

        private void AddSeries()
        {
            _lineSeries = new PointLineSeries(OwnerView, _xAxis, _yAxis);
            _lineSeries.Tag = this;
            _lineSeries.AllowUserInteraction = true;
            _lineSeries.Highlight = ElvaRo.WPF.Charting.Highlight.None;
            // Right-clicking the line asks whether to remove this overlay.
            _lineSeries.MouseDown += s_ConstantLineMouseDown;
            _lineSeries.CursorTrackEnabled = TrackIndicator;
            _lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            OwnerView.PointLineSeries.Add(_lineSeries);
            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, this.LineWidth, this.LineColor);
            _label = new ValueLabelLine(base.OwnerChart, _xAxis, _yAxis);
            _label.SetValueLabelStyle(LineColor);
            _label.SetHidden(LimitYToStackSegment);
            base.OwnerChart.volumeGridLines.Add(_label);
            this.IsInitialized = true;
        }
        private void s_ConstantLineMouseDown(object sender, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                if (MessageBox.Show("Remove " + Title + "?", Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    this.OnRemove();
                }
            }
        }

        /// <summary>
        /// Returns index of the axis, on which the operation is performed.
        /// </summary>
        internal override int GetVisibleSegmentIndex()
        {
            // Returns -1 when the Y axis is no longer in the view.
            return OwnerView.YAxes.FindIndex(t => t == _yAxis);
        }
        /// <summary>
        /// Returns the text color for the given series.
        /// </summary>
        internal override string GetSeriesTitle(SeriesBaseXY src)
        {
            return "DimGray";
        }
        /// <summary>
        /// Returns the offset of the indicator.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY src = null)
        {
            return _customOffset;
        }
        /// <summary>
        /// Removes the object from the view.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.PointLineSeries.Remove(_lineSeries);
            _lineSeries.Dispose();
            _label.Close();
            base.OnRemove();
        }

        /// <summary>
        /// Inputs an array of values to be drawn in a given location.
        /// </summary>
        /// <param name="dataValues">Data values to add.</param>
        public void AddDataValues(double[] dataValues)
        {
            OwnerChart.BeginUpdate();
            _lineSeries.Clear();
            // The data is stored so that a later change to Offset can redraw it.
            _indicatorData = dataValues;
            // Points are placed one bar apart, starting at the first bar. Example: an Offset of 2
            // places point 0 at bar 2's date, point 1 at bar 3's, and so on.
            double[] dates = new double[dataValues.Length];
            for (int i = 0; i < dataValues.Length; i++)
            {
                dates[i] = OwnerChart.BarIndexToXValue(i + Offset);
            }
            // An empty dataValues array skips the last-value lookup below, because that check
            // also tests the length.
            _lineSeries.AddPoints(dates, dataValues, true);
            if (dates != null && dataValues != null && dataValues.Length > 0)
            {
                _label.SetValue(dataValues[dataValues.Length - 1]);
            }
            else
            {
                _label.SetValue(Double.MaxValue);
            }
            // Zoom and scroll are recalculated for every indicator inside the BeginUpdate and
            // EndUpdate pair. After that the chart is fitted to the new data.
            foreach (Indicator allInd in OwnerChart.Indicators)
            {
                allInd.SignalDataChange(this);
            }
            OwnerChart.EndUpdate();
            OwnerChart.ZoomToFit();
        }
        internal override void SetValueLabelStyle(ValueLabelType type)
        {
            _label.ConfigValueLabelType(type);
        }
    }
}
