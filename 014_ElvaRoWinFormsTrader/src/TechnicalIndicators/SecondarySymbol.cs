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
        internal ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries _lineSeries;
        internal AreaSeries _areaSeries;
        internal StockSeries _stockSeries;
        internal ValueLabel _valueLabel;
        internal OhlcData[] _ohlcData;
        internal bool _limitYToStackSegment;
        double[] _closeValues;
        /// <summary>
        /// Offset used to map the main price scale onto this symbol's scale; set by AlignToMainScale to the
        /// close at the first visible bar, so it starts at 1 until data has been set.
        /// </summary>
        internal double _firstVisibleClose = 1;
        internal PriceChartType _seriesType = PriceChartType.Line;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorOrange;
        internal Color _positiveColor = Definitions.AppearanceSettings.MacdHistogramPositiveStrong;
        internal Color _negativeColor = Definitions.AppearanceSettings.MacdHistogramNegativeStrong;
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
            _lineSeries = new ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries(_view, _xAxis, _yAxis)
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
            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, LineColor);
            _lineSeries.MouseDown += Series_MouseDown;
            _view.PointLineSeries.Add(_lineSeries);

            // The area has a transparent line and no points; it only supplies the Mountain fill
            // under the line series.
            _areaSeries = new AreaSeries(_view, _xAxis, _yAxis)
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
            _areaSeries.Fill.Color = Color.FromArgb(100, LineColor.R, LineColor.G, LineColor.B);
            _areaSeries.Fill.GradientFill = GradientFill.Solid;
            _areaSeries.Fill.Style = RectFillStyle.ColorOnly;
            _areaSeries.BaseValue = 0;
            _areaSeries.CursorTrackEnabled = false;
            _areaSeries.ShowInLegendBox = false;
            // The area is always clipped to its segment, unlike the line and stock series, which
            // follow LimitYToStackSegment.
            _areaSeries.LimitYToStackSegment = true;
            _areaSeries.Visible = SeriesType == PriceChartType.Mountain;
            _areaSeries.MouseDown += Series_MouseDown;
            _view.AreaSeries.Add(_areaSeries);

            _stockSeries = new StockSeries(_view, _xAxis, _yAxis)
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
            _stockSeries.FillUp.Color = Color.FromArgb(150, _stockSeries.FillUp.Color.R, _stockSeries.FillUp.Color.G, _stockSeries.FillUp.Color.B);
            // ReSharper disable once LocalizableElement
            _stockSeries.FillDown.Color = Color.FromArgb(150, _stockSeries.FillDown.Color.R, _stockSeries.FillDown.Color.G, _stockSeries.FillDown.Color.B);
            // ReSharper disable once LocalizableElement
            _stockSeries.ColorStickUp = Color.FromArgb(150, _stockSeries.ColorStickUp.R, _stockSeries.ColorStickUp.G, _stockSeries.ColorStickUp.B);
            // ReSharper disable once LocalizableElement
            _stockSeries.ColorStickDown = Color.FromArgb(150, _stockSeries.ColorStickDown.R, _stockSeries.ColorStickDown.G, _stockSeries.ColorStickDown.B);
            _stockSeries.MouseDown += Series_MouseDown;
            _view.StockSeries.Add(_stockSeries);

            _valueLabel = new ValueLabel(_owner, _xAxis, _yAxis);
            _valueLabel.SetValueLabelColor(LineColor);
            _valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_valueLabel);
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
            double[] open = OhlcDataRoutines.GetOpenValuesFromOhlcData(_ohlcData);
            double[] high = OhlcDataRoutines.GetHighValuesFromOhlcData(_ohlcData);
            double[] low = OhlcDataRoutines.GetLowValuesFromOhlcData(_ohlcData);
            double[] close = OhlcDataRoutines.GetCloseValuesFromOhlcData(_ohlcData);
            double[] volume = OhlcDataRoutines.GetVolumeValuesFromOhlcData(_ohlcData);
            return new double[][] { open, high, low, close, volume };
        }
        /// <summary>
        /// Removes the indicator and its objects from the chart.
        /// </summary>
        internal override void RemoveIndicator()
        {
            // Each series and the axis is taken off the view before it is disposed, and the base
            // removal runs last, after this indicator's own objects are gone.
            _view.PointLineSeries.Remove(_lineSeries);
            _lineSeries.Dispose();
            _view.AreaSeries.Remove(_areaSeries);
            _areaSeries.Dispose();
            _view.StockSeries.Remove(_stockSeries);
            _stockSeries.Dispose();
            _view.YAxes.Remove(_yAxis);
            _yAxis.Dispose();
            _valueLabel.Dispose();
            base.RemoveIndicator();
        }
        internal void AlignToMainScale(bool assignOwnAxis)
        {
            if (assignOwnAxis)
            {
                // The hidden axis index is looked up on each call because YAxes can change as
                // other axes are added or removed.
                int i = _view.YAxes.IndexOf(_yAxis);
                _lineSeries.AssignYAxisIndex = i;
                _areaSeries.AssignYAxisIndex = i;
                _stockSeries.AssignYAxisIndex = i;
                // An empty close array leaves the previous range and _firstVisibleClose unchanged.
                if (_closeValues.Length > 0)
                {
                    // The left edge as an index of this symbol's bars, which stand at their dates:
                    // the bars before the edge are counted.
                    double min = _ohlcData.Count(o => _xAxis.DateTimeToAxisValue(o.DateTime) < _xAxis.Minimum);
                    _firstVisibleClose = _closeValues[0];
                    // A view starting past the last bar uses the last close, and one starting
                    // before bar 0 keeps the first close.
                    if (min > (_closeValues.Length - 1))
                    {
                        _firstVisibleClose = _closeValues[_closeValues.Length - 1];
                    }
                    else if (min > 0)
                    {
                        // The first bar at or after the left edge.
                        _firstVisibleClose = _closeValues[(int)Math.Ceiling(min)];
                    }
                    // Distances of the main Y axis bounds from symbolAutoInitial, scaled by _firstVisibleClose / symbolAutoInitial so
                    // both scales show the same relative move. Example: main axis 90..110 with
                    // symbolAutoInitial 100 and _firstVisibleClose 50 gives factor 0.5 and a range of 45..55.
                    double i5 = _owner.symbolAutoInitial - _owner._priceAxis.Minimum;
                    double i6 = _owner._priceAxis.Maximum - _owner.symbolAutoInitial;
                    double factor = _firstVisibleClose / _owner.symbolAutoInitial;
                    // ReSharper disable once PossibleLossOfFraction
                    _yAxis.SetRange(_firstVisibleClose - (i5 * factor), _firstVisibleClose + (i6 * factor));
                }
            }
            else
            {
                // Index 0 puts all three series back on the first Y axis of the view, drawing them
                // against that axis's scale.
                _lineSeries.AssignYAxisIndex = 0;
                _areaSeries.AssignYAxisIndex = 0;
                _stockSeries.AssignYAxisIndex = 0;
            }
        }
        /// <summary>
        /// Sets the Open, High, Low, Close and Volume data of the Secondary Symbol.
        /// </summary>
        public void SetData(OhlcData[] ohlcValues)
        {
            // The array is kept by reference; GetIndicatorValues reads it later.
            _ohlcData = ohlcValues;
            // BeginUpdate and EndUpdate bracket the clear and refill so the chart redraws once.
            _owner.BeginUpdate();
            _lineSeries.Clear();
            _areaSeries.Clear();
            _stockSeries.Clear();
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

                _lineSeries.AddPoints(xValues, yValues, true);
                AreaSeriesPoint[] asp = new AreaSeriesPoint[xValues.Length];
                for (int i = 0; i < xValues.Length; i++)
                {
                    asp[i] = new AreaSeriesPoint(xValues[i], yValues[i]);
                }
                _areaSeries.AddValues(asp);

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
                _stockSeries.AddPoints(_owner.BarSeriesData_AddOhlcBars(ohlcValuesWithXAsTime), true);
                // The label shows the last close; Double.MaxValue is passed when there is no data.
                _valueLabel.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
                if ((SeriesType == PriceChartType.CandleStick) || (SeriesType == PriceChartType.Bars))
                {
                    // An unchanged close (open equal to close) counts as positive.
                    if (ohlcValuesWithXAsTime[ohlcValuesWithXAsTime.Length - 1].Open <= ohlcValuesWithXAsTime[ohlcValuesWithXAsTime.Length - 1].Close)
                    {
                        _valueLabel.SetValueLabelColor(PositiveColor);
                    }
                    else
                    {
                        _valueLabel.SetValueLabelColor(NegativeColor);
                    }
                }
                else if ((SeriesType == PriceChartType.Line) || (SeriesType == PriceChartType.Mountain))
                {
                    _valueLabel.SetValueLabelColor(LineColor);
                }
                // The close values are stored before AlignToMainScale runs because AlignToMainScale reads them to align
                // the axis.
                _closeValues = yValues;
                AlignToMainScale(true);
            }
            else
            {
                _valueLabel.SetValueLabelPositionAndText(Double.MaxValue);
            }
            _owner.EndUpdate();
        }
        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            _valueLabel.SetValueLabelType(labelType);
        }
        /// <summary>
        /// Gets or sets the type of the Secondary Symbol (CandleSticks, Bars, Line etc.).
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the type of the Secondary Symbol (CandleSticks, Bars, Line etc.).")]
        public PriceChartType SeriesType
        {
            get { return _seriesType; }
            set
            {
                _seriesType = value;
                // The setter only stores the value until CreateChartObjects has built the series.
                if ((_lineSeries != null) && (_areaSeries != null) && (_stockSeries != null))
                {
                    ApplyIfConstructed(() =>
                    {
                        if (value == PriceChartType.CandleStick)
                        {
                            _stockSeries.Style = StockStyle.CandleStick;
                            _stockSeries.Visible = true;
                            _lineSeries.Visible = false;
                            _areaSeries.Visible = false;
                            // The label keeps the up or down colour reported by cjuol rather than
                            // recomputing it from the data.
                            if (_owner.LastCandleColor() == PositiveColor)
                            {
                                _valueLabel.SetValueLabelColor(PositiveColor);
                            }
                            else
                            {
                                _valueLabel.SetValueLabelColor(NegativeColor);
                            }
                        }
                        else if (value == PriceChartType.Bars)
                        {
                            _stockSeries.Style = StockStyle.Bars;
                            _stockSeries.Visible = true;
                            _lineSeries.Visible = false;
                            _areaSeries.Visible = false;
                            if (_owner.LastCandleColor() == PositiveColor)
                            {
                                _valueLabel.SetValueLabelColor(PositiveColor);
                            }
                            else
                            {
                                _valueLabel.SetValueLabelColor(NegativeColor);
                            }
                        }
                        else if (value == PriceChartType.Line)
                        {
                            _stockSeries.Visible = false;
                            _lineSeries.Visible = true;
                            _areaSeries.Visible = false;
                            _valueLabel.SetValueLabelColor(LineColor);
                        }
                        else if (value == PriceChartType.Mountain)
                        {
                            _stockSeries.Visible = false;
                            _lineSeries.Visible = true;
                            _areaSeries.Visible = true;
                            _valueLabel.SetValueLabelColor(LineColor);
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
                if ((_lineSeries != null) && (_areaSeries != null))
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, value);
                        // The area fill keeps alpha 100 with the new colour, as set at
                        // construction.
                        _areaSeries.Fill.Color = Color.FromArgb(100, value);
                        if ((SeriesType == PriceChartType.Line) || (SeriesType == PriceChartType.Mountain))
                        {
                            _valueLabel.SetValueLabelColor(value);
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
            get { return _positiveColor; }
            set
            {
                // The label colour is changed before _positiveColor is overwritten, because the comparison
                // needs the old colour to tell whether the label currently shows it.
                if ((_valueLabel != null) && ((SeriesType == PriceChartType.CandleStick) || (SeriesType == PriceChartType.Bars)))
                {
                    if (_owner.LastCandleColor() == _positiveColor)
                    {
                        _valueLabel.SetValueLabelColor(value);
                    }
                }
                _positiveColor = value;
                if (_stockSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        _stockSeries.ColorStickUp = Color.FromArgb(150, value);
                        _stockSeries.FillUp.Color = Color.FromArgb(150, value);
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
            get { return _negativeColor; }
            set
            {
                // Same order as PositiveColor: compare with the old _negativeColor first, then store.
                if ((_valueLabel != null) && ((SeriesType == PriceChartType.CandleStick) || (SeriesType == PriceChartType.Bars)))
                {
                    if (_owner.LastCandleColor() == _negativeColor)
                    {
                        _valueLabel.SetValueLabelColor(value);
                    }
                }
                _negativeColor = value;
                if (_stockSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        _stockSeries.ColorStickDown = Color.FromArgb(150, value);
                        _stockSeries.FillDown.Color = Color.FromArgb(150, value);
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
                if (_lineSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_lineSeries, value, LineColor);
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
                if ((_lineSeries != null) && (_areaSeries != null) && (_stockSeries != null))
                {
                    // The area series is left out; its cursor tracking stays off from
                    // construction.
                    _lineSeries.CursorTrackEnabled = value;
                    _stockSeries.CursorTrackEnabled = value;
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
                // Only _lineSeries is checked, but _stockSeries and _valueLabel are used as well; all are created
                // together in CreateChartObjects.
                if (_lineSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        _lineSeries.LimitYToStackSegment = value;
                        // The area series is left out and stays clipped whatever this value is.
                        _stockSeries.LimitYToStackSegment = value;
                        _valueLabel.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
    }
}
