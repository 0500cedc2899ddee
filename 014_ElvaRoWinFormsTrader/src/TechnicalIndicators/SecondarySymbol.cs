using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;


namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{

    /// <summary>
    /// A Secondary Symbol is shown in one or more stacking panels, having its own Y axis. Use this indicator e.g. to show other markets 
    /// in the same or linked panels as the primary price data.
    /// </summary>
    public class SecondarySymbol : Indicator
    {
        internal ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries ohibv;
        internal AreaSeries ohibw;
        internal StockSeries ohibx;
        internal ValueLabel ohhqz;
        internal OhlcData[] ohibz;
        internal bool _limitYToStackSegment;
        double[] _closeValues;
        /// <summary>
        /// Offset used to map the main price scale onto this symbol's scale; set by AlignToMainScale to the
        /// close at the first visible bar, so it starts at 1 until data has been set.
        /// </summary>
        internal double ohiby = 1;
        internal PriceChartType ohicb = PriceChartType.Line;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorOrange;
        internal Color ohiaw = Definitions.AppearanceSettings.MacdHistogramPositiveStrong;
        internal Color ohiax = Definitions.AppearanceSettings.MacdHistogramNegativeStrong;
        internal double _lineWidth = 2;
        internal bool _trackIndicator = true;
        protected AxisX _xAxis;
        /// <summary>
        /// Y Axis used for the Secondary Symbol.
        /// </summary>
        protected AxisY _yAxis;

        /// <summary>
        /// Creates a new Secondary Symbol instance.
        /// </summary>
        /// <param name="name">An optional name used as the default title of the indicator.</param>
        public SecondarySymbol(string name = "") : base(null, null)
        {
            if (name != "")
            {
                Title = name;
            }
            LineColor = Definitions.AppearanceSettings.IndicatorOrange;
        }
        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);
            _xAxis = _owner._xAxis;
            CreateChartObjects();
        }
        private void CreateChartObjects()
        {
            // The axis is hidden, fixed and transparent because its range is driven only by AlignToMainScale;
            // auto-fit, zooming or panning would break the alignment with the main price scale.
            _yAxis = new ElvaRo.WinForms.Charting.Axes.AxisY(_view)
            {
                Visible = false,
                AllowAutoYFit = false,
                AutoFormatLabels = false,
                ZoomingEnabled = false,
                PanningEnabled = false,
                AxisColor = Color.FromArgb(0, 0, 0, 0),
                CustomTicksEnabled = true
            };
            _view.YAxes.Add(_yAxis);

            // The line, area and stock series are all built up front and share one Y axis;
            // SeriesType only toggles which are visible, so switching type needs no rebuild.
            ohibv = new ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries(_view, _xAxis, _yAxis)
            {
                Tag = this,
                Title =
                {
                    Text = Title
                },
                AllowUserInteraction = false,
                IncludeInAutoFit = false,
                Highlight = Highlight.None,
                LineStyle =
                {
                    Color = LineColor
                },
                PointStyle =
                {
                    Color1 = LineColor
                },
                CursorTrackEnabled = TrackIndicator,
                LimitYToStackSegment = LimitYToStackSegment,
                Visible = (SeriesType == PriceChartType.Line || SeriesType == PriceChartType.Mountain)
            };
            ChartRoutines.UpdateLineAndPointStyle(ohibv, LineWidth, LineColor);
            ohibv.MouseDown += Series_MouseDown;
            _view.PointLineSeries.Add(ohibv);

            // The area has a transparent line and no points; it only supplies the Mountain fill
            // under the line series.
            ohibw = new AreaSeries(_view, _xAxis, _yAxis)
            {
                Tag = this,
                AllowUserInteraction = false,
                IncludeInAutoFit = false,
                Highlight = Highlight.None,
                LineStyle =
                    {
                        Color = Color.FromArgb(0, 0, 0, 0)
                    },
                PointsVisible = false
            };
            // ReSharper disable once LocalizableElement
            ohibw.Fill.Color = Color.FromArgb(100, LineColor.R, LineColor.G, LineColor.B);
            ohibw.Fill.GradientFill = GradientFill.Solid;
            ohibw.Fill.Style = RectFillStyle.ColorOnly;
            ohibw.BaseValue = 0;
            ohibw.CursorTrackEnabled = false;
            ohibw.ShowInLegendBox = false;
            // The area is always clipped to its segment, unlike the line and stock series, which
            // follow LimitYToStackSegment.
            ohibw.LimitYToStackSegment = true;
            ohibw.Visible = SeriesType == PriceChartType.Mountain;
            ohibw.MouseDown += Series_MouseDown;
            _view.AreaSeries.Add(ohibw);

            ohibx = new StockSeries(_view, _xAxis, _yAxis)
            {
                Tag = this,
                Title =
                {
                    Text = Title
                },
                AllowUserInteraction = false,
                IncludeInAutoFit = false,
                Packing = StockSeriesPacking.On,
                Highlight = Highlight.None,
                CursorTrackEnabled = TrackIndicator,
                LimitYToStackSegment = LimitYToStackSegment,
                Visible = (SeriesType == PriceChartType.CandleStick || SeriesType == PriceChartType.Bars),
                Style = (SeriesType == PriceChartType.Bars ? StockStyle.Bars : StockStyle.CandleStick),
                FillUp = {GradientFill = GradientFill.Solid},
                FillDown = {GradientFill = GradientFill.Solid}
            };
            // ReSharper disable once LocalizableElement
            ohibx.FillUp.Color = Color.FromArgb(150, ohibx.FillUp.Color.R, ohibx.FillUp.Color.G, ohibx.FillUp.Color.B);
            // ReSharper disable once LocalizableElement
            ohibx.FillDown.Color = Color.FromArgb(150, ohibx.FillDown.Color.R, ohibx.FillDown.Color.G, ohibx.FillDown.Color.B);
            // ReSharper disable once LocalizableElement
            ohibx.ColorStickUp = Color.FromArgb(150, ohibx.ColorStickUp.R, ohibx.ColorStickUp.G, ohibx.ColorStickUp.B);
            // ReSharper disable once LocalizableElement
            ohibx.ColorStickDown = Color.FromArgb(150, ohibx.ColorStickDown.R, ohibx.ColorStickDown.G, ohibx.ColorStickDown.B);
            ohibx.MouseDown += Series_MouseDown;
            _view.StockSeries.Add(ohibx);

            ohhqz = new ValueLabel(_owner, _xAxis, _yAxis);
            ohhqz.SetValueLabelColor(LineColor);
            ohhqz.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(ohhqz);
            // Marks the objects as built; the property setters check the series for null so they
            // can run before this point.
            _objectsConstructed = true;
        }
        private void Series_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {

                // Right-clicking any of the three series asks for confirmation, and Yes removes
                // the whole indicator.
                DialogResult result = MessageBox.Show(xwjxh.xbuyj(11292) + Title + xwjxh.xbuyj(11327), Title, MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    RemoveIndicator();
                }
            }
        }
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Always returns 0 for any series passed in.
            return 0;
        }

        /// <summary>
        /// Gets the Open, High, Low, Close and Volume values of the Secondary Symbol as a jagged array.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            // Reads from the last array given to SetData; all five arrays come from the same data,
            // so they line up index by index.
            double[] open = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohibz);
            double[] high = OhlcDataRoutines.GetHighValuesFromOhlcData(ohibz);
            double[] low = OhlcDataRoutines.GetLowValuesFromOhlcData(ohibz);
            double[] close = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohibz);
            double[] volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohibz);
            return new double[][] { open, high, low, close, volume };
        }
        /// <summary>
        /// Removes the indicator and its objects from the chart.
        /// </summary>
        internal override void RemoveIndicator()
        {
            // Each series and the axis is taken off the view before it is disposed, and the base
            // removal runs last, after this indicator's own objects are gone.
            _view.PointLineSeries.Remove(ohibv);
            ohibv.Dispose();
            _view.AreaSeries.Remove(ohibw);
            ohibw.Dispose();
            _view.StockSeries.Remove(ohibx);
            ohibx.Dispose();
            _view.YAxes.Remove(_yAxis);
            _yAxis.Dispose();
            ohhqz.Dispose();
            base.RemoveIndicator();
        }
        internal void AlignToMainScale(bool assignOwnAxis)
        {
            if (assignOwnAxis)
            {
                // The hidden axis index is looked up on each call because YAxes can change as
                // other axes are added or removed.
                int i = _view.YAxes.IndexOf(_yAxis);
                ohibv.AssignYAxisIndex = i;
                ohibw.AssignYAxisIndex = i;
                ohibx.AssignYAxisIndex = i;
                // An empty close array leaves the previous range and ohiby unchanged.
                if (_closeValues.Length > 0)
                {
                    // The left edge as an index of this symbol's bars, which stand at their dates:
                    // the bars before the edge are counted.
                    double min = ohibz.Count(o => _xAxis.DateTimeToAxisValue(o.DateTime) < _xAxis.Minimum);
                    ohiby = _closeValues[0];
                    // A view starting past the last bar uses the last close, and one starting
                    // before bar 0 keeps the first close.
                    if (min > (_closeValues.Length - 1))
                    {
                        ohiby = _closeValues[_closeValues.Length - 1];
                    }
                    else if (min > 0)
                    {
                        // The first bar at or after the left edge.
                        ohiby = _closeValues[(int)Math.Ceiling(min)];
                    }
                    // Distances of the main Y axis bounds from edvwj, scaled by ohiby / edvwj so
                    // both scales show the same relative move. Example: main axis 90..110 with
                    // edvwj 100 and ohiby 50 gives factor 0.5 and a range of 45..55.
                    double i5 = _owner.symbolAutoInitial - _owner._priceAxis.Minimum;
                    double i6 = _owner._priceAxis.Maximum - _owner.symbolAutoInitial;
                    double factor = ohiby / _owner.symbolAutoInitial;
                    // ReSharper disable once PossibleLossOfFraction
                    _yAxis.SetRange(ohiby - (i5 * factor), ohiby + (i6 * factor));
                }
            }
            else
            {
                // Index 0 puts all three series back on the first Y axis of the view, drawing them
                // against that axis's scale.
                ohibv.AssignYAxisIndex = 0;
                ohibw.AssignYAxisIndex = 0;
                ohibx.AssignYAxisIndex = 0;
            }
        }
        /// <summary>
        /// Sets the Open, High, Low, Close and Volume data of the Secondary Symbol.
        /// </summary>
        public void SetData(OhlcData[] ohlcValues)
        {
            // The array is kept by reference; GetIndicatorValues reads it later.
            ohibz = ohlcValues;
            // BeginUpdate and EndUpdate bracket the clear and refill so the chart redraws once.
            _owner.BeginUpdate();
            ohibv.Clear();
            ohibw.Clear();
            ohibx.Clear();
            if ((ohlcValues != null) && (ohlcValues.Length > 0))
            {
                // X values are the bars' own dates on the main chart's time axis, in seconds as the
                // main stock series places its bars.
                double[] xValues = new double[ohlcValues.Length];
                for (int i = 0; i < xValues.Length; i++)
                {
                    xValues[i] = _xAxis.DateTimeToAxisValue(ohlcValues[i].DateTime);
                }
                double[] yValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcValues);

                ohibv.AddPoints(xValues, yValues, true);
                AreaSeriesPoint[] asp = new AreaSeriesPoint[xValues.Length];
                for (int i = 0; i < xValues.Length; i++)
                {
                    asp[i] = new AreaSeriesPoint(xValues[i], yValues[i]);
                }
                ohibw.AddValues(asp);

                // Stock points need times: each bar keeps its own date, where the stock series
                // places it.
                OhlcData[] ohlcValuesWithXAsTime = new OhlcData[ohlcValues.Length];
                for (int i = 0; i < ohlcValuesWithXAsTime.Length; i++)
                {

                    ohlcValuesWithXAsTime[i] = new OhlcData
                    {
                        DateTime = ohlcValues[i].DateTime,
                        Open = ohlcValues[i].Open,
                        High = ohlcValues[i].High,
                        Low = ohlcValues[i].Low,
                        Close = ohlcValues[i].Close,
                        Volume = ohlcValues[i].Volume,
                        OpenInterest = ohlcValues[i].OpenInterest
                    };
                }
                ohibx.AddPoints(_owner.BarSeriesData_AddOhlcBars(ohlcValuesWithXAsTime), true);
                // The label shows the last close; Double.MaxValue is passed when there is no data.
                ohhqz.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
                if ((SeriesType == PriceChartType.CandleStick) || (SeriesType == PriceChartType.Bars))
                {
                    // An unchanged close (open equal to close) counts as positive.
                    if (ohlcValuesWithXAsTime[ohlcValuesWithXAsTime.Length - 1].Open <= ohlcValuesWithXAsTime[ohlcValuesWithXAsTime.Length - 1].Close)
                    {
                        ohhqz.SetValueLabelColor(PositiveColor);
                    }
                    else
                    {
                        ohhqz.SetValueLabelColor(NegativeColor);
                    }
                }
                else if ((SeriesType == PriceChartType.Line) || (SeriesType == PriceChartType.Mountain))
                {
                    ohhqz.SetValueLabelColor(LineColor);
                }
                // The close values are stored before AlignToMainScale runs because AlignToMainScale reads them to align
                // the axis.
                _closeValues = yValues;
                AlignToMainScale(true);
            }
            else
            {
                ohhqz.SetValueLabelPositionAndText(Double.MaxValue);
            }
            _owner.EndUpdate();
        }
        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            ohhqz.SetValueLabelType(labelType);
        }
        /// <summary>
        /// Gets or sets the type of the Secondary Symbol (CandleSticks, Bars, Line etc.).
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the type of the Secondary Symbol (CandleSticks, Bars, Line etc.).")]
        public PriceChartType SeriesType
        {
            get { return ohicb; }
            set
            {
                ohicb = value;
                // The setter only stores the value until CreateChartObjects has built the series.
                if ((ohibv != null) && (ohibw != null) && (ohibx != null))
                {
                    ApplyIfConstructed(() =>
                    {
                        if (value == PriceChartType.CandleStick)
                        {
                            ohibx.Style = StockStyle.CandleStick;
                            ohibx.Visible = true;
                            ohibv.Visible = false;
                            ohibw.Visible = false;
                            // The label keeps the up or down colour reported by cjuol rather than
                            // recomputing it from the data.
                            if (_owner.LastCandleColor() == PositiveColor)
                            {
                                ohhqz.SetValueLabelColor(PositiveColor);
                            }
                            else
                            {
                                ohhqz.SetValueLabelColor(NegativeColor);
                            }
                        }
                        else if (value == PriceChartType.Bars)
                        {
                            ohibx.Style = StockStyle.Bars;
                            ohibx.Visible = true;
                            ohibv.Visible = false;
                            ohibw.Visible = false;
                            if (_owner.LastCandleColor() == PositiveColor)
                            {
                                ohhqz.SetValueLabelColor(PositiveColor);
                            }
                            else
                            {
                                ohhqz.SetValueLabelColor(NegativeColor);
                            }
                        }
                        else if (value == PriceChartType.Line)
                        {
                            ohibx.Visible = false;
                            ohibv.Visible = true;
                            ohibw.Visible = false;
                            ohhqz.SetValueLabelColor(LineColor);
                        }
                        else if (value == PriceChartType.Mountain)
                        {
                            ohibx.Visible = false;
                            ohibv.Visible = true;
                            ohibw.Visible = true;
                            ohhqz.SetValueLabelColor(LineColor);
                        }
                    });
                }
            }
        }
        /// <summary>
        /// Gets or sets the color of the Secondary Symbol line. Affects also the area fill when series type is set to Mountain.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the Secondary Symbol line. Affects also the area fill when series type is set to Mountain.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                if ((ohibv != null) && (ohibw != null))
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(ohibv, LineWidth, value);
                        // The area fill keeps alpha 100 with the new colour, as set at
                        // construction.
                        ohibw.Fill.Color = Color.FromArgb(100, value);
                        if ((SeriesType == PriceChartType.Line) || (SeriesType == PriceChartType.Mountain))
                        {
                            ohhqz.SetValueLabelColor(value);
                        }
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        /// <summary>
        /// Gets or sets the color of the positive candles and bars, when the Secondary Symbol uses the respective series type.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the positive candles and bars, when the Secondary Symbol uses the respective series type.")]
        public Color PositiveColor
        {
            get { return ohiaw; }
            set
            {
                // The label colour is changed before ohiaw is overwritten, because the comparison
                // needs the old colour to tell whether the label currently shows it.
                if ((ohhqz != null) && ((SeriesType == PriceChartType.CandleStick) || (SeriesType == PriceChartType.Bars)))
                {
                    if (_owner.LastCandleColor() == ohiaw)
                    {
                        ohhqz.SetValueLabelColor(value);
                    }
                }
                ohiaw = value;
                if (ohibx != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ohibx.ColorStickUp = Color.FromArgb(150, value);
                        ohibx.FillUp.Color = Color.FromArgb(150, value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        /// <summary>
        /// Gets or sets the color of the negative candles and bars, when the Secondary Symbol uses the respective series type.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the negative candles and bars, when the Secondary Symbol uses the respective series type.")]
        public Color NegativeColor
        {
            get { return ohiax; }
            set
            {
                // Same order as PositiveColor: compare with the old ohiax first, then store.
                if ((ohhqz != null) && ((SeriesType == PriceChartType.CandleStick) || (SeriesType == PriceChartType.Bars)))
                {
                    if (_owner.LastCandleColor() == ohiax)
                    {
                        ohhqz.SetValueLabelColor(value);
                    }
                }
                ohiax = value;
                if (ohibx != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ohibx.ColorStickDown = Color.FromArgb(150, value);
                        ohibx.FillDown.Color = Color.FromArgb(150, value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        /// <summary>
        /// Gets or sets the width of the Secondary Symbol line. Affects Line and Mountain series types.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the width of the Secondary Symbol line. Affects Line and Mountain series types.")]
        [System.ComponentModel.DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                if (ohibv != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(ohibv, value, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        /// <summary>
        /// Allow Data Cursor to track this indicator.
        /// </summary>
        [System.ComponentModel.Description("Allow Data Cursor to track this indicator.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool TrackIndicator
        {
            get { return _trackIndicator; }
            set
            {
                _trackIndicator = value;
                if ((ohibv != null) && (ohibw != null) && (ohibx != null))
                {
                    // The area series is left out; its cursor tracking stays off from
                    // construction.
                    ohibv.CursorTrackEnabled = value;
                    ohibx.CursorTrackEnabled = value;
                }
            }
        }

        /// <summary> 
        /// Secondary Symbol is clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Secondary Symbol is clipped outside the main segment, and not shown on segment indicators.")]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                // Only ohibv is checked, but ohibx and ohhqz are used as well; all are created
                // together in CreateChartObjects.
                if (ohibv != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ohibv.LimitYToStackSegment = value;
                        // The area series is left out and stays clipped whatever this value is.
                        ohibx.LimitYToStackSegment = value;
                        ohhqz.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
    }
}
