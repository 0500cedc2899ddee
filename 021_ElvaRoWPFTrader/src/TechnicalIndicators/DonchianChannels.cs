using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;

using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting;

using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Donchian Channels indicator.
    /// </summary>
    public class DonchianChannels : Indicator
    {
        internal HighLowSeries hlsDonchianChannels;
        internal PointLineSeries plsIndicator;
        internal ValueLabelLine lvlUpper;
        internal ValueLabelLine lvlMiddle;
        internal ValueLabelLine lvlLower;

        protected AxisX _xAxis;
        protected AxisY _yAxis;
        internal bool _fillEnabled = false;
        const double DEFAULT_WIDTH = 1.5;

        internal bool _limitYToStackSegment = false;
        internal int _lookBack = 0;
        internal int _periodCount = 20;
        internal Color _fillColor = Definitions.AppearanceSettings.BollingerBandFillColor;
        internal Color _upperColor = Definitions.AppearanceSettings.BollingerBandLineColor;
        internal Color _lowerColor = Definitions.AppearanceSettings.BollingerBandLineColor;
        internal Color _middleColor = Definitions.AppearanceSettings.IndicatorOrange;
        internal double _lineWidth = DEFAULT_WIDTH;
        internal bool _trackIndicator = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DonchianChannels()
            : base(null, null)
        {
            //Initialize colors.
            UpperLineColor = Definitions.AppearanceSettings.BollingerBandLineColor;
            // Assigned through the setters, but the series are not yet built, so only the backing
            // fields change here.
            LowerLineColor = Definitions.AppearanceSettings.BollingerBandLineColor;
            MidLineColor = Definitions.AppearanceSettings.IndicatorOrange;
            FillColor = Definitions.AppearanceSettings.BollingerBandFillColor;

            //Set title.
            Title = "Donchian Channels";
        }

        #region Methods

        internal override void CompleteWithChart(TradingChart owner)
        {
            base.CompleteWithChart(owner);

            _xAxis = OwnerChart.xAxisMain;
            // The Y axis is resolved once at construction. GetDonchianCannels redirects drawing by axis
            // index instead of changing this field.
            _yAxis = OwnerChart.yAxisMain;

            //Draw indicator.
            ConstructIndicator();
        }

        void ConstructIndicator()
        {
            //Create HighLowSeries to draw bands.
            hlsDonchianChannels = new HighLowSeries(OwnerView, _xAxis, _yAxis);
            hlsDonchianChannels.Tag = this;
            hlsDonchianChannels.AllowUserInteraction = true;
            hlsDonchianChannels.Highlight = Highlight.None;
            hlsDonchianChannels.CursorTrackEnabled = false;
            hlsDonchianChannels.Fill.Color = FillColor;
            hlsDonchianChannels.Fill.GradientFill = GradientFill.Solid;
            // The fill style follows _fillEnabled at construction. Later changes go through
            // FillEnabled. Both Fill and ReverseFill are set so the area is colored whether upper
            // is above lower or not.
            hlsDonchianChannels.Fill.Style = _fillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None;

            hlsDonchianChannels.ReverseFill.Color = FillColor;
            hlsDonchianChannels.ReverseFill.GradientFill = GradientFill.Solid;
            hlsDonchianChannels.ReverseFill.Style = _fillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None;

            hlsDonchianChannels.LineStyleHigh.Color = UpperLineColor;
            hlsDonchianChannels.LineStyleHigh.Width = LineWidth;
            hlsDonchianChannels.LineStyleLow.Color = LowerLineColor;
            hlsDonchianChannels.LineStyleLow.Width = LineWidth;
            // The delete handler is attached only to the band series. plsIndicator has user
            // interaction disabled, so it never receives clicks.
            hlsDonchianChannels.MouseDown += new MouseEventHandler(DrawingToolDeleteEvent);
            OwnerView.HighLowSeries.Add(hlsDonchianChannels);

            //Create line indicator.
            plsIndicator = new PointLineSeries(OwnerView, _xAxis, _yAxis);
            plsIndicator.Tag = this;
            plsIndicator.AllowUserInteraction = false;
            plsIndicator.CursorTrackEnabled = TrackIndicator;
            OwnerView.PointLineSeries.Add(plsIndicator);

            //Update line appearance.
            ChartRoutines.UpdateLineAndPointStyle(plsIndicator, LineWidth, MidLineColor);

            //Limit series in indicator to stack segment and also limit all ValueLabels.
            hlsDonchianChannels.LimitYToStackSegment = plsIndicator.LimitYToStackSegment = LimitYToStackSegment;

            lvlUpper = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            lvlUpper.SetValueLabelStyle(UpperLineColor);
            lvlUpper.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(lvlUpper);

            lvlMiddle = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            lvlMiddle.SetValueLabelStyle(MidLineColor);
            lvlMiddle.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(lvlMiddle);

            lvlLower = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            lvlLower.SetValueLabelStyle(LowerLineColor);
            lvlLower.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(lvlLower);

            // Marks the chart objects as created; the base class presumably checks this before
            // updating.
            IsInitialized = true;
        }

        void DrawingToolDeleteEvent(object s, MouseEventArgs e)
        {
            // Only a right-click asks for confirmation. Any other button, or answering No, leaves
            // the indicator in place.
            if ((e.RightButton == MouseButtonState.Pressed) && (MessageBox.Show("Remove " + Title + "?", Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes))
            {
                OnRemove();
            }
        }

        /// <summary>
        /// Returns -1 if _yAxis is no longer in the view's axis list.
        /// </summary>
        internal override int GetVisibleSegmentIndex()
        {
            return OwnerView.YAxes.FindIndex(axis => axis == _yAxis);
        }

        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            // No Y value text is provided for any series of this indicator.
            return "";
        }

        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return _lookBack;
        }

        /// <summary>
        /// Get donchian channels values. Returned jagged double array is interpreted as follows:
        /// [0][...] => indicator values.
        /// [1][...] => upper band.
        /// [2][...] => lower band.
        /// </summary>
        /// <returns>That double[][] returned is interpreted by the following way:
        /// [0][...] => indicator values.
        /// [1][...] => upper band.
        /// [2][...] => lower band.</returns>
        public override double[][] GetIndicatorValues()
        {
            // The bands are read back from the drawn series points, so they match what was last
            // passed to SetDonchianChannelsData, not a fresh calculation.
            double[] point = new double[hlsDonchianChannels.PointCount];
            double[] pointR = new double[hlsDonchianChannels.PointCount];

            for (int i = 0; i < hlsDonchianChannels.PointCount; i++)
            {
                point[i] = hlsDonchianChannels.Points[i].YHigh;
                pointR[i] = hlsDonchianChannels.Points[i].YLow;
            }

            // The order [0] middle, [1] upper, [2] lower is relied on by indicators that use this
            // one as a source via _seriesIndex.
            return new double[][] { plsIndicator.GetYValues(), point, pointR };
        }

        /// <summary>
        /// Series are removed from the view before being disposed, so the chart never renders a
        /// disposed series. The base cleanup runs last.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.HighLowSeries.Remove(hlsDonchianChannels);
            hlsDonchianChannels.Dispose();

            OwnerView.PointLineSeries.Remove(plsIndicator);
            plsIndicator.Dispose();

            lvlUpper.Close();
            lvlMiddle.Close();
            lvlLower.Close();

            base.OnRemove();
        }

        internal void GetDonchianCannels(
            double[] currentOpenValues,
            double[] inputSeriesYValues,
            int periodCount,
            out double[] upperBand,
            out double[] lowerBand,
            out double[] indicatorValues)
        {
            double[] inputYValues = currentOpenValues;
            int orgSourceValueCount = inputYValues.Length;

            // The axis index is reset to 0 on every call, so a previous source's axis does not
            // persist after the source changes.
            plsIndicator.AssignYAxisIndex = 0;
            hlsDonchianChannels.AssignYAxisIndex = 0;
            lvlMiddle.SetSelectedYAxis(0);
            lvlUpper.SetSelectedYAxis(0);
            lvlLower.SetSelectedYAxis(0);

            // The offset is reset here and inherited only from a source indicator, so a field or
            // price source is never shifted.
            indicatorOffset = 0;

            if (_source != null)
            {
                double[][] sourceValues = _source.GetIndicatorValues();

                // An out-of-range source index falls back to the first array, the indicator
                // values, rather than throwing.
                if ((_seriesIndex < 0) || (_seriesIndex + 1 > sourceValues.Length))
                    _seriesIndex = 0;

                inputYValues = sourceValues[_seriesIndex];
                // Only a segment source moves the series and labels onto that segment's Y axis.
                // Otherwise they stay on axis index 0, set above.
                if (_source is SegmentIndicator)
                {
                    plsIndicator.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
                    hlsDonchianChannels.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
                    lvlMiddle.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
                    lvlUpper.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
                    lvlLower.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
                }
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                OhlcData[] ohlcArray = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        inputYValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcArray);
                        break;
                    case OhlcField.High:
                        inputYValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcArray);
                        break;
                    case OhlcField.Low:
                        inputYValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcArray);
                        break;
                    case OhlcField.Close:
                        inputYValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcArray);
                        break;
                    case OhlcField.Volume:
                        inputYValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcArray);
                        break;
                    case OhlcField.OpenInterest:
                        inputYValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcArray);
                        break;
                }
            }

            TechnicalAnalysisRoutines.CalculateDonchianChannels(inputYValues, inputSeriesYValues, periodCount, out upperBand, out lowerBand, out indicatorValues);
            if (indicatorValues != null)
                _lookBack = orgSourceValueCount - indicatorValues.Length;
            else
                _lookBack = 0;
        }

        internal void SetDonchianChannelsData(
            double[] currentTimeStamps,
            double[] mavUpper,
            double[] mavLower,
            double[] indicatorValues)
        {
            //Remove previous data.
            plsIndicator.Clear();
            // Both series are cleared first, so a failed or empty calculation leaves nothing drawn
            // rather than old data.
            hlsDonchianChannels.Clear();

            if ((currentTimeStamps != null) && (mavUpper != null) && (mavLower != null) && (indicatorValues != null))
            {
                //Calculate indicator point values.
                double[] pointX = new double[indicatorValues.Length];
                for (int i = 0; i < indicatorValues.Length; i++)
                {
                    // X is taken the lookback further on so each output lands on the bar that completes
                    // its window. Example: 100 inputs with a 20-period window give 81 values with
                    // a lookback of 19, so value 0 is drawn at timestamp[19]. indicatorOffset adds the
                    // shift already applied to a source indicator.
                    pointX[i] = currentTimeStamps[i + _lookBack + indicatorOffset];
                }

                //Draw data.
                plsIndicator.AddPoints(pointX, indicatorValues, false);

                var points = new HighLowSeriesPoint[pointX.Length];
                for (int i = 0; i < pointX.Length; i++)
                {
                    // HighLowSeriesPoint is a struct, so its fields are set directly in the array
                    // with no allocation. The bands are assumed to be at least as long as
                    // indicatorValues.
                    points[i] = new HighLowSeriesPoint { X = pointX[i] };
                    points[i].YHigh = mavUpper[i];
                    points[i].YLow = mavLower[i];
                }
                hlsDonchianChannels.Points = points;

                //Update labels.
                lvlUpper.SetValue(mavUpper[mavUpper.Length - 1]);
                lvlMiddle.SetValue(indicatorValues[indicatorValues.Length - 1]);
                lvlLower.SetValue(mavLower[mavLower.Length - 1]);
            }
            else
            {
                // With no data, labels are given double.MaxValue instead of a real value, so a
                // stale reading is not left from the previous draw.
                lvlUpper.SetValue(double.MaxValue);
                lvlMiddle.SetValue(double.MaxValue);
                lvlLower.SetValue(double.MaxValue);
            }
            //Update dependent indicators.
            foreach (Indicator ind in OwnerChart.Indicators)
            {
                ind.SignalDataChange(this);
            }
        }

        internal override void SetValueLabelStyle(ValueLabelType valueType)
        {
            lvlUpper.ConfigValueLabelType(valueType);
            lvlMiddle.ConfigValueLabelType(valueType);
            lvlLower.ConfigValueLabelType(valueType);
        }

        #endregion

        #region Properies

        /// <summary>
        /// The number of time periods used to calculate Donchian Channels, set to 20 periods by default.
        /// </summary>
        [Description("The number of time periods used to calculate Donchian Channels, set to 20 periods by default.")]
        [DefaultValue(typeof(int), "20")]
        public int PeriodCount
        {
            get { return _periodCount; }

            set
            {
                // Values below 1 are clamped to 1, so a zero or negative period never reaches the
                // calculation.
                if (value < 1)
                    value = 1;
                _periodCount = value;

                // Before Construct the setter only stores the value. The first draw picks it up.
                if ((hlsDonchianChannels != null) && (plsIndicator != null))
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the area between the channels is colored.
        /// </summary>
        [Description("Gets or sets whether the area between the channels is colored.")]
        [DefaultValue(false)]
        public bool FillEnabled
        {
            get { return _fillEnabled; }

            set
            {
                _fillEnabled = value;

                if (hlsDonchianChannels != null)
                {
                    // Series changes are marshalled through AsynchronousCall. The field is read
                    // inside the lambda, so if several sets are queued, the latest value is
                    // applied.
                    Begin_InternalChange(new Action(() =>
                    {
                        if (!_fillEnabled)
                        {
                            hlsDonchianChannels.Fill.Style = RectFillStyle.None;
                            hlsDonchianChannels.ReverseFill.Style = RectFillStyle.None;
                        }
                        else
                        {
                            hlsDonchianChannels.Fill.Style = RectFillStyle.ColorOnly;
                            hlsDonchianChannels.ReverseFill.Style = RectFillStyle.ColorOnly;
                        }
                        Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        /// <summary>
        /// The color of the area between the channels. Has effect only if FillEnabled is set true.
        /// </summary>
        [Description("The color of the area between the channels. Has effect only if FillEnabled is set true.")]
        public Color FillColor
        {
            get { return _fillColor; }

            set
            {
                _fillColor = value;

                if (hlsDonchianChannels != null)
                {
                    Begin_InternalChange(new Action(() =>
                    {
                        hlsDonchianChannels.Fill.Color = _fillColor;
                        hlsDonchianChannels.ReverseFill.Color = _fillColor;
                        Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        /// <summary>
        /// The line color of the upper band.
        /// </summary>
        [Description("The line color of the upper band.")]
        public Color UpperLineColor
        {
            get { return _upperColor; }

            set
            {
                _upperColor = value;

                // A null check on the band series also guards lvlUpper, because both are created
                // together in ConstructIndicator.
                if (hlsDonchianChannels != null)
                {
                    Begin_InternalChange(new Action(() =>
                    {
                        hlsDonchianChannels.LineStyleHigh.Color = _upperColor;
                        lvlUpper.SetValueLabelStyle(_upperColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        /// <summary>
        /// The line color of the lower band.
        /// </summary>
        [Description("The line color of the lower band.")]
        public Color LowerLineColor
        {
            get { return _lowerColor; }

            set
            {
                _lowerColor = value;

                if (hlsDonchianChannels != null)
                {
                    Begin_InternalChange(new Action(() =>
                    {
                        hlsDonchianChannels.LineStyleLow.Color = _lowerColor;
                        lvlLower.SetValueLabelStyle(_lowerColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        /// <summary>
        /// The line color of the middle band.
        /// </summary>
        [Description("The line color of the middle band.")]
        public Color MidLineColor
        {
            get { return _middleColor; }

            set
            {
                _middleColor = value;

                // Only the point-line series is checked. lvlMiddle is created after it in the same
                // method and is assumed present.
                if (plsIndicator != null)
                {
                    Begin_InternalChange(new Action(() =>
                    {
                        // The middle line style is rebuilt with the current width and color
                        // together, so MidLineColor and LineWidth must both pass both values.
                        ChartRoutines.UpdateLineAndPointStyle(plsIndicator, LineWidth, _middleColor);
                        lvlMiddle.SetValueLabelStyle(_middleColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of all the Donchian Channels lines.
        /// </summary>
        [Description("Gets or sets the width of all the Donchian Channels lines.")]
        [DefaultValue(DEFAULT_WIDTH)]
        public double LineWidth
        {
            get { return _lineWidth; }

            set
            {
                _lineWidth = value;

                if ((hlsDonchianChannels != null) && (plsIndicator != null))
                {
                    Begin_InternalChange(new Action(() =>
                    {
                        hlsDonchianChannels.LineStyleHigh.Width = _lineWidth;
                        hlsDonchianChannels.LineStyleLow.Width = _lineWidth;
                        // All three lines share one width. This call reuses _middleColor so the
                        // color is not lost.
                        ChartRoutines.UpdateLineAndPointStyle(plsIndicator, _lineWidth, _middleColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        /// <summary>
        /// Allow Data Cursor to track this indicator.
        /// </summary>
        [Description("Allow Data Cursor to track this indicator.")]
        [DefaultValue(true)]
        public bool TrackIndicator
        {
            get { return _trackIndicator; }

            set
            {
                _trackIndicator = value;

                if ((hlsDonchianChannels != null) && (plsIndicator != null))
                {
                    Begin_InternalChange(new Action(() =>
                    {
                        plsIndicator.CursorTrackEnabled = _trackIndicator;
                        Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        /// <summary>
        /// Donchian Channels are clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Donchian Channels are clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }

            set
            {
                _limitYToStackSegment = value;

                if ((hlsDonchianChannels != null) && (plsIndicator != null))
                {
                    Begin_InternalChange(new Action(() =>
                    {
                        hlsDonchianChannels.LimitYToStackSegment = _limitYToStackSegment;
                        plsIndicator.LimitYToStackSegment = _limitYToStackSegment;
                        lvlUpper.SetHidden(_limitYToStackSegment);
                        lvlMiddle.SetHidden(_limitYToStackSegment);
                        lvlLower.SetHidden(_limitYToStackSegment);
                        Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        #endregion
    }
}
