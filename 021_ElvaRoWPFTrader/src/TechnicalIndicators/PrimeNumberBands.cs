using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Class for Prime Number Bands impelmentation on chart.
    /// </summary>
    public class PrimeNumberBands : Indicator
    {
        internal HighLowSeries _series;
        internal ValueLabelLine _pointerHigh;
        internal ValueLabelLine _pointerLow;
        private const double DefaultLineWidth = 1.5;
        internal int _offsetResults;
        protected AxisX _xAxis;
        protected AxisY _yAxis;
        internal bool _fillEnabled;
        internal Color _fillColor = Definitions.AppearanceSettings.BollingerBandFillColor;
        internal Color _lineColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
        internal double _lineWidth = DefaultLineWidth;
        internal bool _trackCursor = true;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PrimeNumberBands() : base(null, null)
        {
            LineColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
            FillColor = Definitions.AppearanceSettings.BollingerBandFillColor;
            Title = "Prime Number Bands";
        }


        /// <summary>
        /// The X axis follows the main segment. The Y axis comes from the owner, so the bands sit
        /// on the axis it picks for this indicator.
        /// </summary>
        internal override void CompleteWithChart(TradingChart owner)
        {
            base.CompleteWithChart(owner);
            _xAxis = OwnerChart.xAxisMain;
            _yAxis = OwnerChart.yAxisMain;
            CreateObjects();
        }


        private void CreateObjects()
        {
            _series = new HighLowSeries(OwnerView, _xAxis, _yAxis);
            _series.Tag = this;
            _series.AllowUserInteraction = true;
            _series.Highlight = Highlight.None;
            _series.CursorTrackEnabled = TrackIndicator;
            _series.Fill.Color = FillColor;
            _series.Fill.GradientFill = GradientFill.Solid;
            // Fill and ReverseFill both get the same color and style. This colors the band
            // whichever of YHigh or YLow is larger at each point.
            _series.Fill.Style = FillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None;
            _series.ReverseFill.Color = FillColor;
            _series.ReverseFill.GradientFill = GradientFill.Solid;
            _series.ReverseFill.Style = FillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None;
            _series.LineStyleHigh.Color = LineColor;
            _series.LineStyleHigh.Width = LineWidth;
            _series.LineStyleLow.Color = LineColor;
            _series.LineStyleLow.Width = LineWidth;
            _series.LimitYToStackSegment = LimitYToStackSegment;
            // The handler is attached without a matching detach in _RemoveIndicatorObject.
            _series.MouseDown += _serie_MouseDown;
            OwnerView.HighLowSeries.Add(_series);

            _pointerHigh = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            _pointerHigh.SetValueLabelStyle(LineColor);
            _pointerHigh.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_pointerHigh);
            _pointerLow = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            _pointerLow.SetValueLabelStyle(LineColor);
            _pointerLow.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_pointerLow);

            IsInitialized = true;
        }


        /// <summary>
        /// A right click asks for confirmation, then removes the indicator and all its chart
        /// objects.
        /// </summary>
        private void _serie_MouseDown(object sender, MouseEventArgs e)
        {

            if (e.RightButton == MouseButtonState.Pressed)
            {
                if (MessageBox.Show(
                        "Remove " + Title + " from the chart?",
                        Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    OnRemove();
                    return;
                }
            }

        }


        /// <summary>
        /// Returns -1 when the Y axis is not in the view's axis list.
        /// </summary>
        internal override int GetVisibleSegmentIndex()
        {
            return OwnerView.YAxes.FindIndex(_YAxisMatchesThis);
        }
        internal override string GetSeriesTitle(SeriesBaseXY ser)
        {
            return "PNB";
        }
        internal override int GetFirstPointIndex(SeriesBaseXY ser = null)
        {
            return _offsetResults;
        }
        /// <summary>
        /// Index 0 holds the top band and index 1 the bottom band. Indicators that use this one as
        /// a source pick their series by _seriesIndex.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            double[] top = new double[_series.PointCount];
            double[] bottom = new double[_series.PointCount];
            for (int i = 0; i < _series.PointCount; i++)
            {
                top[i] = _series.Points[i].YHigh;
                bottom[i] = _series.Points[i].YLow;
            }

            return new[] { top, bottom };
        }
        internal override void OnRemove()
        {
            // Remove from charting control
            OwnerView.HighLowSeries.Remove(_series);
            _series.Dispose();

            _pointerHigh.Close();
            _pointerLow.Close();
            base.OnRemove();
        }

        /// <summary>
        /// The results come back through offsets and yValues; SetPrimeNumberBandsData is given the top and
        /// bottom series. The band is shifted by _offsetResults against the length of inputArray.
        /// </summary>
        internal void GetPrimeNumberBands(double[] inputArray, out double[] offsets, out double[] yValues)
        {
            // Object sets the array and field parameters
            double[] array = inputArray;
            int originalLength = array.Length;
            // The axis assignment is reset to 0 on every run, and only a SegmentIndicator source
            // moves it. Switching back to a price source returns the bands to the first Y axis.
            _series.AssignYAxisIndex = 0;
            _pointerHigh.SetSelectedYAxis(0);
            _pointerLow.SetSelectedYAxis(0);
            indicatorOffset = 0;
            if (_source != null)
            {
                // Object has a source indicator. Check that the source index is valid.
                double[][] sourceValues = _source.GetIndicatorValues();
                if (_seriesIndex < 0 || _seriesIndex + 1 > sourceValues.Length) _seriesIndex = 0;

                array = sourceValues[_seriesIndex];

                // A segment indicator's values are on its own scale, so the bands and pointers
                // move to that indicator's Y axis.
                if (_source is SegmentIndicator)
                {
                    // Source indicator is a SegmentIndicator -> MasterYAxis will be used
                    _series.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
                    _pointerHigh.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
                    _pointerLow.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
                }
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                // Object gets values from data.
                OhlcData[] currentData = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open: array = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData); break;
                    case OhlcField.High: array = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData); break;
                    case OhlcField.Low: array = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData); break;
                    case OhlcField.Close: array = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData); break;
                    case OhlcField.Volume: array = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData); break;
                    case OhlcField.OpenInterest: array = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData); break;
                }
            }

            // Do calculations
            TechnicalAnalysisRoutines.CalculatePrimeNumberBands(array, out offsets, out yValues);


            // Get offset
            if (offsets != null)
            {
                // For example, 50 input points and 48 offsets give _offsetResults = 2.
                _offsetResults = originalLength - offsets.Length;
            }
            else
            {
                _offsetResults = 0;
            }
        }


        internal void SetPrimeNumberBandsData(double[] offsets, double[] yValuesTop, double[] yValuesBottom)
        {
            // Delete previous data
            _series.Clear();

            // All three arrays are needed. yValuesBottom is indexed with yValuesTop's length, so
            // the two must be the same length.
            if (offsets != null && yValuesTop != null && yValuesBottom != null)
            {
                // Calculate offsets to match base data
                double[] offs = new double[yValuesTop.Length];
                // Same shift as in the PVT indicator: this indicator's warm-up plus the source
                // indicator's offset.
                for (int i = 0; i < yValuesTop.Length; i++) offs[i] = offsets[i] + _offsetResults + indicatorOffset;

                // Create points array for HighLowSeries series
                var points = new HighLowSeriesPoint[yValuesTop.Length];
                // HighLowSeriesPoint is filled in place inside the array, so each element's fields
                // are set directly.
                for (int i = 0; i < yValuesTop.Length; i++)
                {
                    points[i] = new HighLowSeriesPoint { X = offs[i] };
                    points[i].YHigh = yValuesTop[i];
                    points[i].YLow = yValuesBottom[i];
                }

                // The whole array is assigned in one step rather than adding points one at a time.
                _series.Points = points;


                // Each pointer shows the last value of its band. An empty, non-null array would
                // throw here.
                _pointerHigh.SetValue(yValuesTop[yValuesTop.Length - 1]);
                _pointerLow.SetValue(yValuesBottom[yValuesBottom.Length - 1]);
            }
            else
            {
                _pointerHigh.SetValue(double.MaxValue);
                _pointerLow.SetValue(double.MaxValue);
            }

            foreach (Indicator ind in OwnerChart.Indicators)
            {
                ind.SignalDataChange(this);
            }
        }


        internal override void SetValueLabelStyle(ValueLabelType type)
        {
            _pointerHigh.ConfigValueLabelType(type);
            _pointerLow.ConfigValueLabelType(type);
        }


        /// <summary>
        /// Gets or sets whether the band area is colored.
        /// </summary>
        [Description("Gets or sets whether the band area is colored.")]
        [DefaultValue(false)]
        public bool FillEnabled
        {
            get { return _fillEnabled; }
            set
            {
                _fillEnabled = value;
                if (_series != null)
                    Begin_InternalChange(() =>
                    {
                        // A disabled fill sets both fill styles to None; the stored FillColor is
                        // kept, so turning fill back on restores the color.
                        if (value == false)
                        {
                            _series.Fill.Style = RectFillStyle.None;
                            _series.ReverseFill.Style = RectFillStyle.None;
                        }
                        else
                        {
                            _series.Fill.Style = RectFillStyle.ColorOnly;
                            _series.ReverseFill.Style = RectFillStyle.ColorOnly;
                        }
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        /// <summary>
        /// The color of the band area. Has effect only if FillEnabled is set true.
        /// </summary>
        [Description("The color of the band area. Has effect only if FillEnabled is set true.")]
        public Color FillColor
        {
            get { return _fillColor; }
            set
            {
                _fillColor = value;
                if (_series != null)
                    Begin_InternalChange(() =>
                    {
                        // ReverseFill is set too, so the band keeps one color where high and low
                        // cross.
                        _series.Fill.Color = value;
                        _series.ReverseFill.Color = value;
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        /// <summary>
        /// Gets or sets the color for all the indicator lines.
        /// </summary>
        [Description("Gets or sets the color for all the indicator lines.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                if (_series != null)
                    Begin_InternalChange(() =>
                    {
                        _series.LineStyleHigh.Color = value;
                        _series.LineStyleLow.Color = value;
                        _pointerHigh.SetValueLabelStyle(value);
                        _pointerLow.SetValueLabelStyle(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        /// <summary>
        /// Gets or sets the width of all the indicator lines.
        /// </summary>
        [Description("Gets or sets the width of all the indicator lines.")]
        [DefaultValue(DefaultLineWidth)]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                if (_series != null)
                    Begin_InternalChange(() =>
                    {
                        _series.LineStyleHigh.Width = value;
                        _series.LineStyleLow.Width = value;
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        /// <summary>
        /// Allow Data Cursor to track this indicator.
        /// </summary>
        [Description("Allow Data Cursor to track this indicator.")]
        [DefaultValue(true)]
        public bool TrackIndicator
        {
            get { return _trackCursor; }
            set
            {
                _trackCursor = value;
                if (_series != null)
                    Begin_InternalChange(() =>
                    {
                        _series.CursorTrackEnabled = value;
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        /// <summary>
        /// Prime Number Bands are clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Prime Number Bands are clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                if (_series != null)
                    Begin_InternalChange(() =>
                    {
                        _series.LimitYToStackSegment = value;
                        _pointerHigh.SetHidden(value);
                        _pointerLow.SetHidden(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }
        /// <summary>
        /// Used by FindIndex in _GetYAxisIndex to match axes by reference.
        /// </summary>
        private bool _YAxisMatchesThis(AxisY ax)
        {
            return ax == _yAxis;
        }
    }
}
