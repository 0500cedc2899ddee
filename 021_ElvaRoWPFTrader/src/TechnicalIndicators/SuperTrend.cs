using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    public class SuperTrend : Indicator
    {
        internal HighLowSeries highLowSeries;
        internal ValueLabelLine l_Last;
        internal List<PointLineSeries> pointLineSeries = new List<PointLineSeries>();

        internal double[] segment;
        const double X_OFFSET_AMOUNT = 1.5;
        internal int segmentStartOffset;

        protected AxisX _xAxis;
        protected AxisY _yAxis;

        int _periodCount = 10;
        double _multiplier = 3f;
        bool _fillEnabled = true;
        /// <summary>
        /// Upper and lower take the colours named the other way round in AppearanceSettings. The
        /// constructor sets them the same way again.
        /// </summary>
        Color _upperLineColor = Definitions.AppearanceSettings.LowerLine;
        Color _lowerLineColor = Definitions.AppearanceSettings.UpperLine;
        double _lineWidth = 1.5;
        bool _trackIndicator = true;
        bool _limitYToStackSegment;

        public SuperTrend() : base(null, null)
        {
            UpperLineColor = Definitions.AppearanceSettings.LowerLine;
            LowerLineColor = Definitions.AppearanceSettings.UpperLine;
            this.Title = "Super Trend";
        }

        internal override void CompleteWithChart(TradingChart ownerTradingChart)
        {
            base.CompleteWithChart(ownerTradingChart);

            _xAxis = OwnerChart.xAxisMain;
            _yAxis = OwnerChart.yAxisMain;

            CreateInitialObjects();
        }
        /// <summary>
        /// Creates this indicator.
        /// </summary>
        void CreateInitialObjects()
        {
            /// Data
            highLowSeries = new HighLowSeries(OwnerView, _xAxis, _yAxis);
            highLowSeries.Tag = this;
            highLowSeries.AllowUserInteraction = true;
            // Right-clicking the shaded area asks the user before removing the whole indicator.
            highLowSeries.MouseDown += delegate (object sender, MouseEventArgs e)
            {
                //Remove the series you clicked on when right click is pressed.
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    MessageBoxResult dialogResult = MessageBox.Show("Do you want to remove " + Title + " indicator?", Title, MessageBoxButton.YesNo);
                    if (dialogResult == MessageBoxResult.Yes)
                    {
                        OnRemove();
                    }
                }
            };
            highLowSeries.Highlight = Highlight.None;
            highLowSeries.CursorTrackEnabled = TrackIndicator;

            // The fill alpha is 30 out of 255, so the shaded area stays see-through over the
            // candles. The line setters reuse this alpha.
            highLowSeries.Fill.Color = Color.FromArgb(30, UpperLineColor.R, UpperLineColor.G, UpperLineColor.B);
            highLowSeries.Fill.GradientFill = GradientFill.Solid;
            highLowSeries.Fill.Style = FillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None;
            highLowSeries.ReverseFill.Color = Color.FromArgb(30, LowerLineColor.R, LowerLineColor.G, LowerLineColor.B);
            highLowSeries.ReverseFill.GradientFill = GradientFill.Solid;
            highLowSeries.ReverseFill.Style = FillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None;
            // The high/low series only shades the area between the trend and the low. The trend
            // itself is drawn by the separate line series.
            highLowSeries.LineVisibleHigh = false;
            highLowSeries.LineVisibleLow = false;
            OwnerView.HighLowSeries.Add(highLowSeries);
            highLowSeries.LimitYToStackSegment = LimitYToStackSegment;

            /// Value Label
            l_Last = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            l_Last.SetValueLabelStyle(UpperLineColor);
            l_Last.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(l_Last);

            IsInitialized = true;
        }

        internal override int GetVisibleSegmentIndex()
        {
            // This returns -1 if _yAxis is no longer among the view's Y axes.
            return OwnerView.YAxes.FindIndex(a => a == _yAxis);
        }
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return "Price";
        }

        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return segmentStartOffset;
        }
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { segment };
        }
        #region RemoveFromChart
        internal override void OnRemove()
        {
            /// Data
            OwnerView.HighLowSeries.Remove(highLowSeries);
            highLowSeries.Dispose();

            for (int i = 0; i < pointLineSeries.Count; i++)
            {
                OwnerView.PointLineSeries.Remove(pointLineSeries[i]);
                pointLineSeries[i].Dispose();
            }
            pointLineSeries.Clear();

            /// Value Label
            l_Last.Close();

            base.OnRemove();
        }
        #endregion
        internal void GetSuperTrend(double[] sourceValues0, double[] high, double[] low, int numOfPeriods, out double[] result, out double[] sourceValues)
        {
            sourceValues = sourceValues0;
            int totalLen = sourceValues0.Length;
            foreach (PointLineSeries pls in pointLineSeries)
                pls.AssignYAxisIndex = 0;
            highLowSeries.AssignYAxisIndex = 0;
            l_Last.SetSelectedYAxis(0);

            indicatorOffset = 0;
            if (_source != null)
            {
                var subIndicatorValues = _source.GetIndicatorValues();
                // An index outside the source's value arrays falls back to the first array.
                // Example: a source with two arrays and _seriesIndex 2 gives 2 + 1 > 2, so index 0
                // is used.
                if (_seriesIndex < 0 || _seriesIndex + 1 > subIndicatorValues.Length)
                    _seriesIndex = 0;

                sourceValues = subIndicatorValues[_seriesIndex];
                //assign as needed
                if (_source is SegmentIndicator)
                {
                    foreach (PointLineSeries pls in pointLineSeries)
                        pls.AssignYAxisIndex = _source.GetVisibleSegmentIndex();

                    highLowSeries.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
                    l_Last.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
                }

                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField.HasValue)
            {
                OhlcData[] ohlcData = OwnerChart.GetCurrentData();
                switch (_ohlcField.Value)
                {
                    case OhlcField.Open: sourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData); break;
                    case OhlcField.High: sourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData); break;
                    case OhlcField.Low: sourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData); break;
                    case OhlcField.Close: sourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData); break;
                    case OhlcField.Volume: sourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData); break;
                    case OhlcField.OpenInterest: sourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData); break;
                }
            }

            // The trend is worked out from the chosen source values plus high and low. high and
            // low always come from the caller, never from the source indicator.
            result = TechnicalAnalysisRoutines.CalculateSuperTrend(sourceValues, high, low, numOfPeriods, Multiplier);
            if (result != null)
                segmentStartOffset = totalLen - result.Length;
            else
                segmentStartOffset = 0;
        }

        internal void SetSuperTrendData(double[] xValues, double[] allYValues, double[] low)
        {
            // Each update throws away all line series and rebuilds them. The colour segments
            // depend on where the crossings fall, and those change with the data.
            for (int i = 0; i < pointLineSeries.Count; i++)
            {
                OwnerView.PointLineSeries.Remove(pointLineSeries[i]);
                pointLineSeries[i].Dispose();
            }
            pointLineSeries.Clear();

            highLowSeries.Clear();

            segment = allYValues;

            if (xValues != null && allYValues != null)
            {
                bool above = true;
                bool newSegment = true;

                // Create a temporary array to store offset X values
                double[] offsetXValues = new double[allYValues.Length];

                for (int j = 0; j < allYValues.Length; j++)
                {
                    // Trend values start later than the price data, so each X is taken
                    // segmentStartOffset plus the source indicator's own offset further on. Example: 100
                    // prices and 91 results give segmentStartOffset 9, so result 0 is drawn at
                    // xValues[9].
                    offsetXValues[j] = xValues[j + segmentStartOffset + indicatorOffset];                    
                }

                //Add the indicator sourceValues0 to series.
                HighLowSeriesPoint[] sourceValues0 = new HighLowSeriesPoint[offsetXValues.Length];
                for (int j = 0; j < offsetXValues.Length; j++)
                {
                    sourceValues0[j] = new HighLowSeriesPoint { X = offsetXValues[j] };
                    sourceValues0[j].YHigh = allYValues[j];
                    // The trend array is shorter than the price arrays by PeriodCount - 1, so low
                    // is read PeriodCount - 1 ahead to line up with the same bar. Example: with
                    // PeriodCount 10, trend value 0 pairs with low[9]. If low is shorter than
                    // allYValues.Length + PeriodCount - 1, this throws.
                    sourceValues0[j].YLow = low[j+PeriodCount-1];

                    if (j > 0)
                    {
                        // A switch starts a new line series whenever the trend crosses the low of
                        // the same bar. A value equal to the low counts as above. Index 0 never
                        // switches, so the first series always starts as the up colour.
                        if (above && allYValues[j] < low[j+PeriodCount-1])
                        {
                            newSegment = true;
                            above = false;
                        }
                        else if (!above && allYValues[j] >= low[j+PeriodCount-1])
                        {
                            newSegment = true;
                            above = true;
                        }
                    }

                    if (newSegment)
                    {
                        newSegment = false;
                        PointLineSeries pls = new PointLineSeries(OwnerView, _xAxis, _yAxis);
                        pls.Tag = this;
                        pls.AssignYAxisIndex = (_source == null) ? 0 : _source.GetVisibleSegmentIndex();
                        pls.AllowUserInteraction = false;
                        pls.ShowInLegendBox = false;
                        pls.CursorTrackEnabled = false;
                        pls.LineStyle.Width = LineWidth;
                        if (above)
                        {
                            pls.LineStyle.Color = UpperLineColor;
                            pls.Title.Text = "SuperTrend Line Uptrend";
                        }
                        else
                        {
                            pls.LineStyle.Color = LowerLineColor;
                            pls.Title.Text = "SuperTrend Line Downtrend";
                        }
                        pls.LimitYToStackSegment = LimitYToStackSegment;
                        pointLineSeries.Add(pls);
                    }
                    // Every point goes into the newest series, including the one that caused a
                    // switch. Points are added with the second argument false, and the series are
                    // added to the view only after the loop.
                    pointLineSeries[pointLineSeries.Count - 1].AddPoints(new SeriesPoint[] { new SeriesPoint(offsetXValues[j], allYValues[j]) }, false);
                }
                
                for (int i = 0; i < pointLineSeries.Count; i++)
                {
                    OwnerView.PointLineSeries.Add(pointLineSeries[i]);
                }

                highLowSeries.Points = sourceValues0;

                // This needs at least one value. An empty result array makes both this index and
                // pointLineSeries[Count - 1] below throw.
                l_Last.SetValue(allYValues[allYValues.Length-1]);
                // The label colour follows the last series' line colour, not a stored trend flag.
                // It only works while UpperLineColor and LowerLineColor differ.
                if (pointLineSeries[pointLineSeries.Count-1].LineStyle.Color == UpperLineColor)
                    l_Last.SetValueLabelStyle(UpperLineColor);
                else
                    l_Last.SetValueLabelStyle(LowerLineColor);
            }
            else
            {
                // With no data, double.MaxValue is passed to the label in place of a value.
                l_Last.SetValue(double.MaxValue);
            }

            // Every indicator on the chart is given this SuperTrend after each redraw, so code
            // that depends on it sees the new values.
            foreach (Indicator i in OwnerChart.Indicators)
            {
                i.SignalDataChange(this);
            }
        }
        internal override void SetValueLabelStyle(ValueLabelType vlt)
        {
            l_Last.ConfigValueLabelType(vlt);
        }

        #region Properties
        /// <summary>Gets or sets the number of time periods used to calculate Super Trend, set to 10 periods by default.</summary>
        [Description("The number of time periods used to calculate Supertrend, set to 10 periods by default.")]
        [DefaultValue(typeof(int), "10")]
        public int PeriodCount
        {
            get
            {
                return _periodCount;
            }
            set
            {
                // Values below 1 are raised to 1, which keeps the low[j + PeriodCount - 1]
                // indexing from going negative.
                if (value < 1)
                    value = 1;

                _periodCount = value;
                // Before the indicator is linked to a chart, highLowSeries is null, so setting a
                // property only stores the value.
                if (highLowSeries != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }
        /// <summary>Gets or sets the Multiplier for the Average True Range used in Super Trend Calculation, set to 3 by default.</summary>
        [Description("Multiplier for the Average True Range used in Supertrend calculations, set to 3 by default.")]
        [DefaultValue(typeof(double), "3.0")]
        public double Multiplier
        {
            get
            {
                return _multiplier;
            }
            set
            {
                _multiplier = value;
                if (highLowSeries != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }
        /// <summary>Gets or sets whether the area between the Super Trend line and the trading data is colored.</summary>
        [Description("Gets or sets whether the area between the Supertrend line and the trading data is colored.")]
        [DefaultValue(true)]
        public bool FillEnabled
        {
            get
            {
                return _fillEnabled;
            }
            set
            {
                _fillEnabled = value;
                if (highLowSeries != null)
                {
                    // The change is queued rather than applied directly. The queued delegate uses
                    // the value captured here.
                    Begin_InternalChange(delegate
                    {
                        if (value == false)
                        {
                            highLowSeries.Fill.Style = RectFillStyle.None;
                            highLowSeries.ReverseFill.Style = RectFillStyle.None;
                        }
                        else
                        {
                            highLowSeries.Fill.Style = RectFillStyle.ColorOnly;
                            highLowSeries.ReverseFill.Style = RectFillStyle.ColorOnly;
                        }
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        /// <summary>Changes the color of the line when it is above the price data line (Uptrend).</summary>
        [Description("The color of the Supertrend when it is above the price data.")]
        public Color UpperLineColor
        {
            get
            {
                return _upperLineColor;
            }
            set
            {
                //capture
                Color v = value;
                // The label only takes the new colour if the last drawn segment currently uses the
                // old upper colour. This check must run before _upperLineColor is overwritten.
                if (pointLineSeries.Count > 0 && pointLineSeries[pointLineSeries.Count - 1].LineStyle.Color == _upperLineColor)
                    l_Last.SetValueLabelStyle(v);

                _upperLineColor = v;
                if (highLowSeries != null)
                {
                    Begin_InternalChange(delegate
                    {
                        for (int i = 0; i < OwnerView.PointLineSeries.Count; i++)
                        {
                            // Up segments are found by their title, so the title set in
                            // SetSuperTrendData must stay exactly the same as this string.
                            if (OwnerView.PointLineSeries[i].Title.Text == "SuperTrend Line Uptrend")
                                OwnerView.PointLineSeries[i].LineStyle.Color = v;
                        }
                        highLowSeries.Fill.Color = Color.FromArgb(30, v.R, v.G, v.B);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        /// <summary>Changes the color of the line when it is below the price data line (Downtrend).</summary>
        [Description("The color of the Supertrend when it is below the price data.")]
        public Color LowerLineColor
        {
            get
            {
                return _lowerLineColor;
            }
            set
            {
                //capture
                Color v = value;
                // Same as in UpperLineColor: the label is recoloured only if the last segment used
                // the old lower colour, so this check runs before the field changes.
                if (pointLineSeries.Count > 0 && pointLineSeries[pointLineSeries.Count - 1].LineStyle.Color == _lowerLineColor)
                    l_Last.SetValueLabelStyle(v);

                _lowerLineColor = v;
                if (highLowSeries != null)
                {
                    Begin_InternalChange(delegate
                    {
                        for (int i = 0; i < OwnerView.PointLineSeries.Count; i++)
                        {
                            // Down segments are found by their title, which must match the one
                            // given in SetSuperTrendData.
                            if (OwnerView.PointLineSeries[i].Title.Text == "SuperTrend Line Downtrend")
                                OwnerView.PointLineSeries[i].LineStyle.Color = v;
                        }
                        highLowSeries.ReverseFill.Color = Color.FromArgb(30, v.R, v.G, v.B);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        /// <summary>Gets or sets the width of the Super Trend line.</summary>
        [Description("Gets or sets the width of the Supertrend line.")]
        [DefaultValue(1.5)]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                double v = value;
                _lineWidth = value;
                if (highLowSeries != null)
                {
                    Begin_InternalChange(delegate
                    {
                        for (int i = 0; i < OwnerView.PointLineSeries.Count; i++)
                        {
                            // Width changes go to every line on the view whose Tag is this
                            // indicator, whatever its trend direction.
                            if (OwnerView.PointLineSeries[i].Tag == this)
                                OwnerView.PointLineSeries[i].LineStyle.Width = v;
                        }
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        /// <summary>Gets or sets whether the Data Cursor can track the indicator.</summary>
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
                if (highLowSeries != null)
                {
                    Begin_InternalChange(delegate
                    {
                        highLowSeries.CursorTrackEnabled = value;
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        /// <summary>Gets or sets whether the indicator is limited to the height of the StackSegment, or can it overflow (more like the original indicator).
        /// Supertrend segment indicators are not effected ever.</summary>
        [Description("Supertrend is clipped outside the main segment, and not shown on segment indicators.")]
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
                if (highLowSeries != null)
                {
                    Begin_InternalChange(delegate
                    {
                        highLowSeries.LimitYToStackSegment = value;
                        l_Last.SetHidden(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        #endregion Properties
    }
}
