using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;

using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;


namespace ElvaRo.WPF.Trader.TechnicalIndicators
{

    /// <summary>
    /// Fractal Chaos bands.
    /// </summary>
    public class FractalChaosBands : Indicator
    {

        internal PointLineSeries _fractalChaosBandsH;
        internal PointLineSeries _fractalChaosBandsL;
        internal HighLowSeries _fillObject;
        internal ValueLabelLine _chaosUpperLabel;
        internal ValueLabelLine _chaosLowerLabel;
        private const double _lineWidthDef = 1.5;
        // Buffer zone needed for calculations.
        internal int _paddingFront;
        internal int _paddingBack;
        protected AxisX _xAxis;
        protected AxisY _yAxis;
        internal bool _fillEnabled = false;
        internal bool _limitYToStackSegment = true;
        internal int _periodCount = 2;
        internal Color _fillColor = Definitions.AppearanceSettings.BollingerBandFillColor;
        internal Color _upperLineColor = Definitions.AppearanceSettings.UpperLine;
        internal Color _lowerLineColor = Definitions.AppearanceSettings.LowerLine;
        internal double _lineWidth = _lineWidthDef;
        internal bool _trackIndicator = true;

        /// <summary>
        /// And instance of FractalChaosBands.
        /// </summary>
        public FractalChaosBands()
            : base(null, null)
        {
            // Going through the property setters while the series are still null only stores the
            // colors; they are applied when the series are created.
            UpperLineColor = Definitions.AppearanceSettings.UpperLine;
            LowerLineColor = Definitions.AppearanceSettings.LowerLine;
            FillColor = Definitions.AppearanceSettings.BollingerBandFillColor;
            Title = "Fractal Chaos Bands";
            return;
        }
        /// <summary>
        /// The Y axis must be obtained from the owner before the series are created, because every
        /// series and label is bound to it.
        /// </summary>
        internal override void CompleteWithChart(TradingChart owner)
        {
            base.CompleteWithChart(owner);
            _xAxis = OwnerChart.xAxisMain;
            _yAxis = OwnerChart.yAxisMain;
            CreateIndicatorSeries();
        }
        private void CreateIndicatorSeries()
        {
            _fractalChaosBandsH = new PointLineSeries(OwnerView, _xAxis, _yAxis);
            _fractalChaosBandsH.Tag = this;
            _fractalChaosBandsH.AllowUserInteraction = true;
            _fractalChaosBandsH.CursorTrackEnabled = TrackIndicator;
            _fractalChaosBandsH.MouseDown += new MouseEventHandler(OnMouseDown);
            _fractalChaosBandsH.Highlight = Highlight.None;
            _fractalChaosBandsH.LimitYToStackSegment = LimitYToStackSegment;
            OwnerView.PointLineSeries.Add(_fractalChaosBandsH);
            ChartRoutines.UpdateLineAndPointStyle(_fractalChaosBandsH, LineWidth, UpperLineColor);
            _fractalChaosBandsL = new PointLineSeries(OwnerView, _xAxis, _yAxis);
            _fractalChaosBandsL.Tag = this;
            _fractalChaosBandsL.AllowUserInteraction = true;
            _fractalChaosBandsL.CursorTrackEnabled = TrackIndicator;
            _fractalChaosBandsL.LimitYToStackSegment = LimitYToStackSegment;
            _fractalChaosBandsL.MouseDown += new MouseEventHandler(OnMouseDown);
            _fractalChaosBandsL.Highlight = Highlight.None;
            OwnerView.PointLineSeries.Add(_fractalChaosBandsL);
            ChartRoutines.UpdateLineAndPointStyle(_fractalChaosBandsL, LineWidth, LowerLineColor);
            _fillObject = new HighLowSeries(OwnerView, _xAxis, _yAxis);
            _fillObject.Tag = this;
            _fillObject.AllowUserInteraction = true;
            _fillObject.MouseDown += new MouseEventHandler(OnMouseDown);
            _fillObject.Highlight = Highlight.None;
            // Cursor tracking is kept off for the fill, so the data cursor reports only the two
            // band lines.
            _fillObject.CursorTrackEnabled = false;
            _fillObject.Visible = FillEnabled;
            _fillObject.Fill.Color = FillColor;
            _fillObject.Fill.GradientFill = GradientFill.Solid;
            // The reverse fill is set to the same color, so the area looks the same whether the
            // upper band lies above or below the lower one.
            _fillObject.ReverseFill.Color = FillColor;
            _fillObject.ReverseFill.GradientFill = GradientFill.Solid;
            // The fill draws no lines of its own; the two point-line series draw the band edges.
            _fillObject.LineVisibleHigh = false;
            _fillObject.LineVisibleLow = false;
            _fillObject.LimitYToStackSegment = LimitYToStackSegment;
            OwnerView.HighLowSeries.Add(_fillObject);
            _chaosUpperLabel = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            _chaosUpperLabel.SetValueLabelStyle(UpperLineColor);
            _chaosUpperLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_chaosUpperLabel);
            _chaosLowerLabel = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            _chaosLowerLabel.SetValueLabelStyle(LowerLineColor);
            _chaosLowerLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_chaosLowerLabel);
            // This flag marks that the series and labels now exist.
            IsInitialized = true;
            return;
        }
        /// <summary>
        /// A right-click on any band series or on the fill asks to remove the whole indicator.
        /// Answering yes disposes of all its series and labels.
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                if (MessageBox.Show("Do you want to remove\n" + Title + "?", Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    OnRemove();
                }
            }
            return;
        }
        internal override int GetVisibleSegmentIndex()
        {
            return OwnerView.YAxes.FindIndex(FindYAxis);
        }
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            // Any series other than the upper line, including the fill, is reported as the lower
            // band.
            if (series == _fractalChaosBandsH)
            {
                return "Upper Fractal Chaos Bands";
            }
            else
            {
                return "Lower Fractal Chaos Bands";
            }
        }
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            if (series == _fractalChaosBandsH)
            {
                // The upper band uses the back padding and every other series uses the front
                // padding, matching the shifts applied in SetFractalChaosBandsData.
                return _paddingBack;
            }
            return _paddingFront;
        }
        /// <summary>
        /// Returns the latest calculated Fractal Chaos Bands values as double arrays.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { _fractalChaosBandsH.GetYValues(), _fractalChaosBandsL.GetYValues() };
        }
        /// <summary>
        /// Each series is removed from the view before it is disposed, so the chart never holds a
        /// disposed series.
        /// </summary>
        internal override void OnRemove()
        {
            // Dispose series.
            OwnerView.PointLineSeries.Remove(_fractalChaosBandsH); _fractalChaosBandsH.Dispose();
            OwnerView.PointLineSeries.Remove(_fractalChaosBandsL); _fractalChaosBandsL.Dispose();
            OwnerView.HighLowSeries.Remove(_fillObject); _fillObject.Dispose();
            _chaosUpperLabel.Close();
            _chaosLowerLabel.Close();
            base.OnRemove();
        }
        internal void GetFractalChaosBands(double[] source, double[] timeStamps, out double[] resultH, out double[] resultL)
        {
            double[] currentTimeStamps = source;
            int sourceLength = currentTimeStamps.Length;
            // Axis assignment is reset to the main Y axis on every calculation and only moved when
            // the source is a segment indicator. This way, switching away from a segment source
            // puts the bands back on the main axis.
            _fractalChaosBandsH.AssignYAxisIndex = 0;
            _fractalChaosBandsL.AssignYAxisIndex = 0;
            _fillObject.AssignYAxisIndex = 0;
            _chaosUpperLabel.SetSelectedYAxis(0);
            _chaosLowerLabel.SetSelectedYAxis(0);
            indicatorOffset = 0;
            if (_source != null)
            {
                double[][] indicatorValues = _source.GetIndicatorValues();
                // An out-of-range source index falls back to the first output array of the source
                // indicator instead of throwing.
                if (_seriesIndex < 0
                    || _seriesIndex + 1 > indicatorValues.Length)
                {
                    _seriesIndex = 0;
                }
                currentTimeStamps = indicatorValues[_seriesIndex];
                if (_source is SegmentIndicator)
                {
                    _fractalChaosBandsH.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
                    _fractalChaosBandsL.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
                    _fillObject.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
                    _chaosUpperLabel.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
                    _chaosLowerLabel.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
                }
                // The source indicator's own offset is inherited, so bands built on a lagging
                // indicator stay aligned with it.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                OhlcData[] currentData = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        currentTimeStamps = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.High:
                        currentTimeStamps = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Low:
                        currentTimeStamps = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Close:
                        currentTimeStamps = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Volume:
                        currentTimeStamps = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.OpenInterest:
                        currentTimeStamps = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData);
                        break;
                }
            }
            // The source array may be an indicator output, an OHLC field, or the raw source
            // argument; despite its name, currentTimeStamps holds Y values here, while timeStamps
            // holds the X positions.
            TechnicalAnalysisRoutines.CalculateFractalChaosBands(currentTimeStamps, timeStamps, _periodCount, out resultH, out resultL);
            // If either band comes back null, both paddings are reset to zero, so stale offsets
            // from an earlier calculation never shift the next set of points.
            if (resultH != null && resultL != null)
            {
                // The upper padding is measured against the length of the source argument, while
                // the lower padding is measured against timeStamps, so the two bands can start at
                // different X offsets when those lengths differ.
                _paddingBack = sourceLength - resultH.Length;
                _paddingFront = timeStamps.Length - resultL.Length;
            }
            else
            {
                _paddingBack = 0;
                _paddingFront = 0;
            }
            return;
        }
        internal void SetFractalChaosBandsData(double[] sampleTimeStampsHigh, double[] sampleTimeStampsLow, double[] resultValuesHigh, double[] resultValuesLow)
        {
            // All three series are cleared first, so a call with null inputs leaves the chart
            // empty rather than showing old bands.
            _fractalChaosBandsH.Clear();
            _fractalChaosBandsL.Clear();
            _fillObject.Clear();
            if (sampleTimeStampsHigh != null
                && sampleTimeStampsLow != null
                && resultValuesHigh != null
                && resultValuesLow != null)
            {

                double[] newElement0 = new double[resultValuesHigh.Length];
                for (int i = 0; i < resultValuesHigh.Length; ++i)
                {
                    // X positions are taken this band's padding plus the source indicator's
                    // offset on, so each value lines up with the bar it was computed from.
                    newElement0[i] = sampleTimeStampsHigh[i + _paddingBack + indicatorOffset];
                }
                double[] newElement1 = new double[resultValuesLow.Length];
                for (int i = 0; i < resultValuesLow.Length; ++i)
                {
                    newElement1[i] = sampleTimeStampsLow[i + _paddingFront + indicatorOffset];
                }
                _fractalChaosBandsH.AddPoints(newElement0, resultValuesHigh, false);
                _fractalChaosBandsL.AddPoints(newElement1, resultValuesLow, false);
                // The two bands may have different lengths; the fill pairs them from the end so
                // that the last high sits with the last low. For example, with 10 high values and
                // 8 low values, diff is 2 and fill point 0 takes high[2] with low[0].
                int diff = Math.Abs(resultValuesHigh.Length - resultValuesLow.Length);
                if (resultValuesHigh.Length > resultValuesLow.Length)
                {
                    // The fill uses the shorter band's X positions and length, so it only covers
                    // the range where both bands have values.
                    HighLowSeriesPoint[] points = new HighLowSeriesPoint[resultValuesLow.Length];
                    for (int i = 0; i < resultValuesLow.Length; ++i)
                    {
                        points[i] = new HighLowSeriesPoint { X = newElement1[i] };
                        points[i].YHigh = resultValuesHigh[i + diff];
                        points[i].YLow = resultValuesLow[i];
                    }
                    _fillObject.Points = points;
                }
                else
                {
                    var points = new HighLowSeriesPoint[resultValuesHigh.Length];
                    for (int i = 0; i < resultValuesHigh.Length; ++i)
                    {
                        points[i] = new HighLowSeriesPoint { X = newElement0[i] };
                        points[i].YHigh = resultValuesHigh[i];
                        points[i].YLow = resultValuesLow[i + diff];
                    }
                    _fillObject.Points = points;
                }
                // The value labels show the last value of each band. This assumes both result
                // arrays are non-empty; an empty array would index at -1 and throw.
                _chaosUpperLabel.SetValue(resultValuesHigh[resultValuesHigh.Length - 1]);
                _chaosLowerLabel.SetValue(resultValuesLow[resultValuesLow.Length - 1]);
            }
            else
            {
                // double.MaxValue is passed when no results exist, so that the labels do not keep
                // showing an old value.
                _chaosUpperLabel.SetValue(double.MaxValue);
                _chaosLowerLabel.SetValue(double.MaxValue);
            }
            // Every indicator is told that this one changed, so that indicators using it as their
            // source recalculate.
            foreach (var item in OwnerChart.Indicators)
            {
                item.SignalDataChange(this);
            }
        }
        internal override void SetValueLabelStyle(ValueLabelType value)
        {
            _chaosUpperLabel.ConfigValueLabelType(value);
            _chaosLowerLabel.ConfigValueLabelType(value);
        }
        /// <summary>
        /// The number of bars/candles needed to form a fractal. 
        /// A new fractal is formed when n number of bars/candles before and after a High or Low peak are lower or higher respectively.
        /// </summary>
        [Description("The number of bars/candles needed to form a fractal.\nA new fractal is formed when n number of bars/candles before and after a High or Low peak are lower or higher respectively.")]
        [DefaultValue(typeof(int), "2")]
        public int PeriodCount
        {
            get
            {
                return _periodCount;
            }
            set
            {
                // Values below 1 are raised to 1, since a fractal needs at least one bar on each
                // side.
                if (value < 1)
                {
                    value = 1;
                }
                _periodCount = value;
                // A null fill object means the series have not been created yet. In that case only
                // the field is stored, and the series pick it up in CreateIndicatorSeries.
                if (_fillObject != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
                return;
            }
        }
        /// <summary>
        /// Gets or sets whether the band area is colored.
        /// </summary>
        [Description("Gets or sets whether the band area is colored.")]
        [DefaultValue(false)]
        public bool FillEnabled
        {
            get
            {
                return _fillEnabled;
            }
            set
            {
                _fillEnabled = value;
                if (_fillObject != null)
                {
                    // Changes to the live series go through ApplyAction; before initialization,
                    // only the stored field changes.
                    Begin_InternalChange(() =>
                        {
                            _fillObject.Visible = value;
                            Update(IndicatorUpdateFlags.Appearance);
                        });
                }
                return;
            }
        }
        /// <summary>
        /// The color of the band area. Has effect only if FillEnabled is set true.
        /// </summary>
        [Description("The color of the band area. Has effect only if FillEnabled is set true.")]
        public Color FillColor
        {
            get
            {
                return _fillColor;
            }
            set
            {
                _fillColor = value;
                if (_fillObject != null)
                {
                    Begin_InternalChange(() =>
                        {
                            _fillObject.Fill.Color = value;
                            _fillObject.ReverseFill.Color = value;
                            Update(IndicatorUpdateFlags.Appearance);
                        });
                }
                return;
            }
        }
        /// <summary>
        /// Gets or sets the color for the upper band line.
        /// </summary>
        [Description("Gets or sets the color for the upper band line.")]
        public Color UpperLineColor
        {
            get
            {
                return _upperLineColor;
            }
            set
            {
                _upperLineColor = value;
                if (_fractalChaosBandsH != null)
                {
                    Begin_InternalChange(() =>
                    {
                        _fractalChaosBandsH.LineStyle.Color = value;
                        // The value label follows the line color, so it stays readable as
                        // belonging to the upper band.
                        _chaosUpperLabel.SetValueLabelStyle(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
                return;
            }
        }
        /// <summary>
        /// Gets or sets the color for the lower band line.
        /// </summary>
        [Description("Gets or sets the color for the lower band line.")]
        public Color LowerLineColor
        {
            get
            {
                return _lowerLineColor;
            }
            set
            {
                _lowerLineColor = value;
                if (_fractalChaosBandsL != null)
                {
                    Begin_InternalChange(() =>
                    {
                        _fractalChaosBandsL.LineStyle.Color = value;
                        _chaosLowerLabel.SetValueLabelStyle(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
                return;
            }
        }
        /// <summary>
        /// Gets or sets the width of all the indicator lines.
        /// </summary>
        [Description("Gets or sets the width of all the indicator lines.")]
        [DefaultValue(1.5)]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;
                if (_fractalChaosBandsH != null && _fractalChaosBandsL != null)
                {
                    Begin_InternalChange(() =>
                    {
                        _fractalChaosBandsH.LineStyle.Width = value;
                        _fractalChaosBandsL.LineStyle.Width = value;
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
                return;
            }
        }
        /// <summary>
        /// Allow Data Cursor to track this indicator.
        /// </summary>
        [Description("Allow Data Cursor to track this indicator.")]
        [DefaultValue(true)]
        public bool TrackIndicator
        {
            get
            {
                return _trackIndicator;
            }
            set
            {
                _trackIndicator = value;
                if (_fractalChaosBandsH != null && _fractalChaosBandsL != null)
                {
                    Begin_InternalChange(() =>
                        {
                            _fractalChaosBandsH.CursorTrackEnabled = value;
                            _fractalChaosBandsL.CursorTrackEnabled = value;
                            Update(IndicatorUpdateFlags.Appearance);
                        });
                }
                return;
            }
        }
        /// <summary>
        /// Fractal Chaos Bands are clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Fractal Chaos Bands are clipped outside the main segment, and not shown on segment indicators.")]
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
                // The clip setting is applied to both lines, the fill and both labels together, so
                // that none of them extends past the segment while the others are clipped.
                if (_fractalChaosBandsH != null && _fractalChaosBandsL != null && _fillObject != null)
                {
                    Begin_InternalChange(() =>
                    {
                        _fractalChaosBandsH.LimitYToStackSegment = value;
                        _fractalChaosBandsL.LimitYToStackSegment = value;
                        _fillObject.LimitYToStackSegment = value;
                        _chaosUpperLabel.SetHidden(value);
                        _chaosLowerLabel.SetHidden(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
                return;
            }
        }
        /// <summary>
        /// Used by GetVisibleSegmentIndex to find this indicator's own Y axis by reference; the result is -1
        /// if the axis has been removed from the view.
        /// </summary>
        private bool FindYAxis(AxisY axis)
        {
            return (axis == _yAxis);
        }
    }
}
