/*
 * Shows a second security's price history on the main price chart, drawn against a hidden Y axis
 * of its own instead of a separate segment. CompleteWithChart shares the main X axis and calls
 * AttachDynamicAxes, which builds the hidden axis, a line series, an area series, a stock series
 * and a value label line. SetData fills all three series from one OhlcData array. SetHighlighting
 * then scales the hidden axis so that the symbol's price at the left edge of the view lines up
 * with the main symbol's start value. The dependency property callbacks restyle these shared
 * objects and switch which series is visible, and OnRemove tears them all down again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Defines a secondary symbol for data. 
    /// Is plotted together with the main symbol on a hidden Y-axis of its own, instead of an own segment.
    /// </summary>
    public class SecondarySymbol : Indicator
    {
        /// <summary>
        /// The series type of the secondary symbol.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the type of the Secondary Symbol (CandleSticks, Bars, Line etc.).")]
        public PriceChartType SeriesType
        {
            get { return (PriceChartType)GetValue(SeriesTypeProperty); }
            set { SetValue(SeriesTypeProperty, value); }
        }
        /// <summary>
        /// Series type property
        /// </summary>
        public static readonly DependencyProperty SeriesTypeProperty =
            DependencyProperty.Register("SeriesType", typeof(PriceChartType), typeof(SecondarySymbol), 
            new PropertyMetadata(PriceChartType.Line, OnSeriesTypePropertyChanged));
        /// <summary>
        /// Switches which of the three series is visible for the chosen type. It returns early
        /// until AttachDynamicAxes has created the series; AttachDynamicAxes reads SeriesType
        /// itself, so a type set earlier still takes effect.
        /// </summary>
        private static void OnSeriesTypePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SecondarySymbol source = (SecondarySymbol)obj;
            if (source._lineSeries == null || source._pieceWiseAreaSeries == null || source._stockSeries == null)
            {
                return;
            }
            source.Begin_InternalChange(() =>
                {
                    // Candlestick and Bars both use the stock series, only with a different style.
                    // The value label takes PositiveColor when the main chart's last price color
                    // equals PositiveColor, and NegativeColor otherwise.
                    if ((PriceChartType)e.NewValue == PriceChartType.Candlestick)
                    {
                        source._stockSeries.Style = StockStyle.Candlestick;
                        source._stockSeries.Visible = true;

                        source._lineSeries.Visible = false;
                        source._pieceWiseAreaSeries.Visible = false;
                        if (source.OwnerChart.GetLastPriceColor() == source.PositiveColor)
                        {
                            source._indicatorLineConverter.SetValueLabelStyle(source.PositiveColor);
                        }
                        else
                        {
                            source._indicatorLineConverter.SetValueLabelStyle(source.NegativeColor);
                        }
                    }
                    else if ((PriceChartType)e.NewValue == PriceChartType.Bars)
                    {
                        source._stockSeries.Style = StockStyle.Bars;
                        source._stockSeries.Visible = true;

                        source._lineSeries.Visible = false;
                        source._pieceWiseAreaSeries.Visible = false;
                        if (source.OwnerChart.GetLastPriceColor() == source.PositiveColor)
                        {
                            source._indicatorLineConverter.SetValueLabelStyle(source.PositiveColor);
                        }
                        else
                        {
                            source._indicatorLineConverter.SetValueLabelStyle(source.NegativeColor);
                        }
                    }
                    else if ((PriceChartType)e.NewValue == PriceChartType.Line)
                    {
                        source._stockSeries.Visible = false;

                        source._lineSeries.Visible = true;
                        source._pieceWiseAreaSeries.Visible = false;
                        source._indicatorLineConverter.SetValueLabelStyle(source.LineColor);
                    }
                    else if ((PriceChartType)e.NewValue == PriceChartType.Mountain)
                    {
                        source._stockSeries.Visible = false;

                        source._lineSeries.Visible = true;
                        source._pieceWiseAreaSeries.Visible = true;
                        source._indicatorLineConverter.SetValueLabelStyle(source.LineColor);
                    }
                });
        }

        /// <summary>
        /// The color for the area and outline of this indicator.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the Secondary Symbol line. Affects also the area fill when series type is set to Mountain.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// Dependency property for Line Color
        /// </summary>
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register("LineColor", typeof(Color), typeof(SecondarySymbol), 
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorOrange, OnLineColorPropertyChanged));
        /// <summary>
        /// Recolors the line and the area fill. The value label takes this color only for the Line
        /// and Mountain types, because for Candlestick and Bars the label follows PositiveColor and
        /// NegativeColor.
        /// </summary>
        private static void OnLineColorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SecondarySymbol source = (SecondarySymbol)obj;
            if (source._lineSeries == null || source._pieceWiseAreaSeries == null)
            {
                return;
            }
            source.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(source._lineSeries, source.LineWidth, (Color)e.NewValue);

                Color tempColor = (Color)e.NewValue;
                // The fill keeps the line's RGB with alpha fixed at 100 of 255, about 39 percent
                // opacity, so the main price series stays visible under the mountain.
                source._pieceWiseAreaSeries.Fill.Color = Color.FromArgb(100, tempColor.R, tempColor.G, tempColor.B);

                if (source.SeriesType == PriceChartType.Line || source.SeriesType == PriceChartType.Mountain)
                {
                    source._indicatorLineConverter.SetValueLabelStyle((Color)e.NewValue);
                }
                
                source.Update(IndicatorUpdateFlags.Appearance);    
            });
        }

        /// <summary>
        /// Defines the color of the positive candles and bars, if the price chart type is a candlestick or a bar chart type.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the positive candles and bars, when the Secondary Symbol uses the respective series type.")]
        public Color PositiveColor
        {
            get { return (Color)GetValue(PositiveColorProperty); }
            set { SetValue(PositiveColorProperty, value); }
        }
        /// <summary>
        /// Dependency property for Positive Color
        /// </summary>
        public static readonly DependencyProperty PositiveColorProperty =
            DependencyProperty.Register("PositiveColor", typeof(Color), typeof(SecondarySymbol), 
            new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramPositiveStrong, OnPositiveColorPropertyChanged));
        /// <summary>
        /// Applies the up color to the stock series at alpha 150 of 255, about 59 percent opacity.
        /// </summary>
        private static void OnPositiveColorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SecondarySymbol source = (SecondarySymbol)obj;
            if (source._stockSeries == null)
            {
                return;
            }
            source.Begin_InternalChange(() =>
            {
                if (source.SeriesType == PriceChartType.Candlestick || source.SeriesType == PriceChartType.Bars)
                {
                    // The label is recolored only when it is not currently showing NegativeColor,
                    // so a label that marks a falling last bar keeps its down color.
                    if (source._indicatorLineConverter != null && source._indicatorLineConverter.LineObject.LineStyle.Color != source.NegativeColor)
                    {
                        source._indicatorLineConverter.SetValueLabelStyle((Color)e.NewValue);
                    }
                }

                Color tempColor = (Color)e.NewValue;
                source._stockSeries.ColorStickUp = Color.FromArgb(150, tempColor.R, tempColor.G, tempColor.B);
                source._stockSeries.FillUp.Color = Color.FromArgb(150, tempColor.R, tempColor.G, tempColor.B);

                source.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Gets or sets the color of the negative candles and bars when price chart type is candlestick or a bar chart
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the negative candles and bars, when the Secondary Symbol uses the respective series type.")]
        public Color NegativeColor
        {
            get { return (Color)GetValue(NegativeColorProperty); }
            set { SetValue(NegativeColorProperty, value); }
        }
        /// <summary>
        /// Negative Color dependency property
        /// </summary>
        public static readonly DependencyProperty NegativeColorProperty =
            DependencyProperty.Register("NegativeColor", typeof(Color), typeof(SecondarySymbol), 
            new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramNegativeStrong, OnNegativeColorPropertyChanged));
        /// <summary>
        /// Mirrors the positive color callback for down candles and bars. The label is recolored
        /// only when it is not currently showing PositiveColor.
        /// </summary>
        private static void OnNegativeColorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SecondarySymbol source = (SecondarySymbol)obj;
            if (source._stockSeries == null)
            {
                return;
            }
            source.Begin_InternalChange(() =>
            {
                if (source.SeriesType == PriceChartType.Candlestick || source.SeriesType == PriceChartType.Bars)
                {
                    if (source._indicatorLineConverter != null && source._indicatorLineConverter.LineObject.LineStyle.Color != source.PositiveColor)
                    {
                        source._indicatorLineConverter.SetValueLabelStyle((Color)e.NewValue);
                    }
                }

                Color tempColor = (Color)e.NewValue;
                source._stockSeries.ColorStickDown = Color.FromArgb(150, tempColor.R, tempColor.G, tempColor.B);
                source._stockSeries.FillDown.Color = Color.FromArgb(150, tempColor.R, tempColor.G, tempColor.B);

                source.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Set the thickness of the indicator line.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the width of the Secondary Symbol line. Affects Line and Mountain series types.")]
        [System.ComponentModel.DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// Line Width dependency property
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(double), typeof(SecondarySymbol), 
            new PropertyMetadata(2.0, OnLineWidthPropertyChanged));
        /// <summary>
        /// Only the line series uses the width, so both the Line and Mountain outlines follow it.
        /// Candles and bars are not affected.
        /// </summary>
        private static void OnLineWidthPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SecondarySymbol source = (SecondarySymbol)obj;
            if (source._lineSeries == null )
            {
                return;
            }
            source.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(source._lineSeries, (double)e.NewValue, source.LineColor);

                source.Update(IndicatorUpdateFlags.Appearance);
            });
        }


        /// <summary>
        /// If this option is set true, the indicator is tracked by a Data Cursor in a Chart.
        /// Defines whether the Data Cursor will track this indicator.
        /// </summary>
        [System.ComponentModel.Description("Allow Data Cursor to track this indicator.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool TrackIndicator
        {
            get { return (bool)GetValue(TrackIndicatorProperty); }
            set { SetValue(TrackIndicatorProperty, value); }
        }
        /// <summary>
        /// Track Indicator dependency property
        /// </summary>
        public static readonly DependencyProperty TrackIndicatorProperty =
            DependencyProperty.Register("TrackIndicator", typeof(bool), typeof(SecondarySymbol), 
            new PropertyMetadata(true, OnTrackIndicatorPropertyChanged));
        /// <summary>
        /// Applies the flag to the line and stock series only. The area series has cursor tracking
        /// switched off in AttachDynamicAxes and is never changed here.
        /// </summary>
        private static void OnTrackIndicatorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SecondarySymbol source = (SecondarySymbol)obj;
            if (source._lineSeries == null || source._stockSeries == null)
            {
                return;
            }
            source._lineSeries.CursorTrackEnabled = (bool)e.NewValue;
            source._stockSeries.CursorTrackEnabled = (bool)e.NewValue;
        }


        /// <summary>
        /// Defines whether the secondary symbol is clipped outside the main segment.
        /// </summary>
        [System.ComponentModel.Description("Secondary Symbol is clipped outside the main segment, and not shown on segment indicators.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        /// <summary>
        /// Dependency Property for LimitYToStackSegment
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(SecondarySymbol), 
            new PropertyMetadata(true, OnLimitYToStackSegmentPropertyChanged));
        /// <summary>
        /// Passes the clipping flag to the line and stock series. The same flag goes to the value
        /// label line through SetHidden. The area series keeps the clipping it was given in
        /// AttachDynamicAxes.
        /// </summary>
        private static void OnLimitYToStackSegmentPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SecondarySymbol source = (SecondarySymbol)obj;
            if (source._lineSeries == null)
            {
                return;
            }
            source.Begin_InternalChange(() =>
                    {
                        source._lineSeries.LimitYToStackSegment = (bool)e.NewValue;
                        source._stockSeries.LimitYToStackSegment = (bool)e.NewValue;
                        source._indicatorLineConverter.SetHidden((bool)e.NewValue);
                        source.Update(IndicatorUpdateFlags.Appearance);
                    });
        }

        /// <summary>
        /// The three chart series are created together in AttachDynamicAxes and are null until
        /// then. All three are bound to the shared main X axis and the private hidden Y axis.
        /// </summary>
        internal PointLineSeries _lineSeries;
        internal AreaSeries _pieceWiseAreaSeries;
        internal StockSeries _stockSeries;

        /// <summary>
        /// The value label line marks the last close of the symbol on the hidden Y axis. It is
        /// added to the owner chart's volumeGridLines list.
        /// </summary>
        internal ValueLabelLine _indicatorLineConverter;

        /// <summary>
        /// Holds the array last passed to SetData, which may be null or empty. GetIndicatorValues
        /// and SetHighlighting read it.
        /// </summary>
        internal OhlcData[] _ohlcValues;

        /// <summary>
        /// Set only when SetData receives a non-empty array. SetHighlighting reads it to pick the
        /// close at the view's left edge.
        /// </summary>
        private double[] _closeValues;


        /// <summary>
        /// The Y multiplier of the line
        /// </summary>
        internal double _trackingMultiple = 1;

        /// <summary>
        /// The X axis where the indicator is displayed.
        /// </summary>
        protected AxisX _xAxis;

        /// <summary>
        /// The Y axis where the indicator is displayed.
        /// </summary>
        protected AxisY _yAxis;
        /// <summary>
        /// Create a new secondary symbol with the given name.
        /// </summary>
        /// <param name="name">The name of the secondary symbol.</param>
        public SecondarySymbol(string name = "")
            : base(null, null)
        {      
            // Title is set only when a name other than the default is passed, so the base title is
            // kept otherwise.
            if (name != "")
            {
                Title = name;
            }

            // The series do not exist yet at this point, so the change callback returns early.
            // AttachDynamicAxes reads LineColor later when it builds the series.
            LineColor = Definitions.AppearanceSettings.IndicatorOrange;         
        }


        /// <summary>
        /// Runs the base completion first, because the following lines read OwnerChart. _xAxis must
        /// be set before AttachDynamicAxes, since every series is built on it. Sharing the main X
        /// axis puts the symbol's bars on the main chart's time scale.
        /// </summary>
        internal override void CompleteWithChart(TradingChart parentChart)
        {
            base.CompleteWithChart(parentChart);

            _xAxis = OwnerChart.xAxisMain;

            AttachDynamicAxes();
        }

        /// <summary>
        /// Attaches this indicator to its Parent using the Y-axis, line and fill colors set by user.
        /// </summary>
        private void AttachDynamicAxes()
        {
            // The axis is invisible and has auto-fit, zooming and panning switched off. Its range
            // therefore changes only through the SetRange call in SetHighlighting.
            _yAxis = new AxisY(OwnerView);
            _yAxis.Visible = false;
            _yAxis.AllowAutoYFit = false;
            _yAxis.AutoFormatLabels = false;
            _yAxis.ZoomingEnabled = false;
            _yAxis.PanningEnabled = false;
            _yAxis.AxisColor = Color.FromArgb(0, 0, 0, 0);
            _yAxis.CustomTicksEnabled = true;

            OwnerView.YAxes.Add(_yAxis);

            // The series are kept out of auto-fit, so the secondary prices never stretch the main
            // axes. Their initial visibility follows SeriesType in the same way as
            // OnSeriesTypePropertyChanged.
            _lineSeries = new PointLineSeries(OwnerView, _xAxis, _yAxis);
            _lineSeries.Tag = this;
            _lineSeries.Title.Text = Title;
            _lineSeries.AllowUserInteraction = false;
            _lineSeries.IncludeInAutoFit = false;
            _lineSeries.Highlight = Highlight.None;
            _lineSeries.LineStyle.Color = LineColor;
            _lineSeries.PointStyle.Color1 = LineColor;
            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, LineColor);
            _lineSeries.CursorTrackEnabled = TrackIndicator;
            _lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            _lineSeries.Visible = SeriesType == PriceChartType.Line || SeriesType == PriceChartType.Mountain;

            // All three series share the same mouse handler, so a right click on any of them
            // offers removal.
            _lineSeries.MouseDown += new MouseEventHandler(_lineSeries_MouseDown);
            
            OwnerView.PointLineSeries.Add(_lineSeries);

            _pieceWiseAreaSeries = new AreaSeries(OwnerView, _xAxis, _yAxis);
            _pieceWiseAreaSeries.Tag = this;
            
            _pieceWiseAreaSeries.AllowUserInteraction = false;
            _pieceWiseAreaSeries.IncludeInAutoFit = false;
            _pieceWiseAreaSeries.Highlight = Highlight.None;
            _pieceWiseAreaSeries.LineStyle.Color = Color.FromArgb(0, 0, 0, 0);
            _pieceWiseAreaSeries.PointsVisible = false;
            _pieceWiseAreaSeries.Fill.Color = Color.FromArgb(100, LineColor.R, LineColor.G, LineColor.B);
            _pieceWiseAreaSeries.Fill.GradientFill = GradientFill.Solid;
            _pieceWiseAreaSeries.Fill.Style = RectFillStyle.ColorOnly;
            // The fill reaches down to a Y value of 0 on the hidden axis. The series stays clipped
            // to the stack segment whatever LimitYToStackSegment is set to.
            _pieceWiseAreaSeries.BaseValue = 0;
            _pieceWiseAreaSeries.CursorTrackEnabled = false;
            _pieceWiseAreaSeries.ShowInLegendBox = false;
            _pieceWiseAreaSeries.LimitYToStackSegment = true;
            
            _pieceWiseAreaSeries.Visible = (SeriesType == PriceChartType.Mountain);

            _pieceWiseAreaSeries.MouseDown += new MouseEventHandler(_lineSeries_MouseDown);
            
            OwnerView.AreaSeries.Add(_pieceWiseAreaSeries);

            _stockSeries = new StockSeries(OwnerView, _xAxis, _yAxis);
            _stockSeries.Tag = this;
            _stockSeries.Title.Text = Title;
            _stockSeries.AllowUserInteraction = false;
            _stockSeries.IncludeInAutoFit = false;
            // The style defaults to Candlestick for every type other than Bars. This way switching
            // to Candlestick later only needs the Visible change.
            _stockSeries.Packing = StockSeriesPacking.On;
            _stockSeries.Highlight = Highlight.None;
            _stockSeries.CursorTrackEnabled = TrackIndicator;
            _stockSeries.LimitYToStackSegment = LimitYToStackSegment; 
            _stockSeries.Visible = (SeriesType == PriceChartType.Candlestick || SeriesType == PriceChartType.Bars);
            _stockSeries.Style = (
                SeriesType == PriceChartType.Bars ?
                StockStyle.Bars : StockStyle.Candlestick);
            _stockSeries.FillUp.GradientFill = GradientFill.Solid;
            _stockSeries.FillDown.GradientFill = GradientFill.Solid;
            // These lines keep the stock series' own default colors and only lower their alpha to
            // 150. PositiveColor and NegativeColor reach the stock series through their change
            // callbacks.
            _stockSeries.FillUp.Color = Color.FromArgb(150, _stockSeries.FillUp.Color.R, _stockSeries.FillUp.Color.G, _stockSeries.FillUp.Color.B);
            _stockSeries.FillDown.Color = Color.FromArgb(150, _stockSeries.FillDown.Color.R, _stockSeries.FillDown.Color.G, _stockSeries.FillDown.Color.B);
            _stockSeries.ColorStickUp = Color.FromArgb(150, _stockSeries.ColorStickUp.R, _stockSeries.ColorStickUp.G, _stockSeries.ColorStickUp.B);
            _stockSeries.ColorStickDown = Color.FromArgb(150, _stockSeries.ColorStickDown.R, _stockSeries.ColorStickDown.G, _stockSeries.ColorStickDown.B);

            _stockSeries.MouseDown += new MouseEventHandler(_lineSeries_MouseDown);
            
            OwnerView.StockSeries.Add(_stockSeries);

            // The value label line is created on the same axes, so its value is read in the
            // symbol's own price units. Its hidden state starts from LimitYToStackSegment.
            _indicatorLineConverter = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            _indicatorLineConverter.SetValueLabelStyle(LineColor);
            _indicatorLineConverter.SetHidden(LimitYToStackSegment);

            OwnerChart.volumeGridLines.Add(_indicatorLineConverter);

            // Set last, after every series, the axis and the label exist and are registered.
            IsInitialized = true;
        }

        /// <summary>
        /// Only a right button press triggers the handler. It removes the symbol only after the
        /// user confirms with Yes in the dialog.
        /// </summary>
        void _lineSeries_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                if (MessageBox.Show("Are you sure you want to remove secondary symbol " + Title + " from the chart?", Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    OnRemove();
                }
            }
        }

        /// <summary>
        /// Every series of this symbol reports the same title, whichever one the chart asks about.
        /// </summary>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        /// No leading points are skipped, because each plotted value is a raw bar of the symbol
        /// rather than a computed value.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return 0;
        }

        /// <summary>
        /// Get the indicator's values. The first array is the Open value.
        /// The second array is the High value. The third array is the Low value. The fourth array is the Close value. 
        /// The fifth array is the Volume value.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            double[] openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(_ohlcValues);
            double[] highValues = OhlcDataRoutines.GetHighValuesFromOhlcData(_ohlcValues);
            double[] lowValues = OhlcDataRoutines.GetLowValuesFromOhlcData(_ohlcValues);
            double[] closeValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(_ohlcValues);
            double[] volumeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(_ohlcValues);

            return new double[][] { openValues, highValues, lowValues, closeValues, volumeValues };
        }

        /// <summary>
        /// Detaches secondary symbol from parent.
        /// </summary>
        internal override void OnRemove()
        {
            // Each series is detached from the view before it is disposed. The hidden axis is
            // removed only after all series bound to it are gone, then the label is closed, and
            // the base removal runs last.
            OwnerView.PointLineSeries.Remove(_lineSeries);
            _lineSeries.Dispose();

            OwnerView.AreaSeries.Remove(_pieceWiseAreaSeries);
            _pieceWiseAreaSeries.Dispose();

            OwnerView.StockSeries.Remove(_stockSeries);
            _stockSeries.Dispose();

            OwnerView.YAxes.Remove(_yAxis);
            _yAxis.Dispose();

            _indicatorLineConverter.Close();

            base.OnRemove();
        }

        /// <summary>
        /// Function that highlights the indicator on the given boolean flag.
        /// </summary>
        /// <param name="flag">Highlighting is set ON if the flag is True and OFF if False.</param>
        internal void SetHighlighting(bool flag)
        {
            // When the flag is on, all three series are bound to the hidden axis's current
            // position in the view's Y axis list, and that axis is rescaled around the symbol's
            // price at the view's left edge.
            if (flag)
            {
                int axisIndex = OwnerView.YAxes.IndexOf(_yAxis);

                _lineSeries.AssignYAxisIndex = axisIndex;
                _pieceWiseAreaSeries.AssignYAxisIndex = axisIndex;
                _stockSeries.AssignYAxisIndex = axisIndex;

                // Picks the anchor close. If no bars are left of the view the count is 0 and the
                // first close is used. If every bar is left of it, the count equals the length and
                // the last close is used. Otherwise, with 3 bars hidden for example, index 3 is
                // the first visible bar.
                if (_closeValues.Length != 0)
                {
                    // Despite its name, this holds the left edge of the view as an index of this
                    // symbol's bars, which stand at their dates: the bars before the edge are counted.
                    double xCurrentMaximum = _ohlcValues.Count(o => _xAxis.DateTimeToAxisValue(o.DateTime) < _xAxis.Minimum);

                    _trackingMultiple = _closeValues[0];
                    if (xCurrentMaximum > _closeValues.Length - 1)
                    {
                        _trackingMultiple = _closeValues[_closeValues.Length - 1];
                    }
                    else if (xCurrentMaximum > 0)
                    {
                        _trackingMultiple = _closeValues[(int)Math.Ceiling(xCurrentMaximum)];
                    }

                    // Maps the main axis around SymbolStartValue proportionally onto the hidden
                    // axis. For example, start 100 with main range 90 to 120 and anchor 50 gives
                    // ratio 0.5, so the range is 45 to 60. Equal percentage moves of both symbols
                    // then line up.
                    double leftRange = (OwnerChart.SymbolStartValue - OwnerChart.yAxisMain.Minimum);
                    double rightRange = (OwnerChart.yAxisMain.Maximum - OwnerChart.SymbolStartValue);
                    double normalizeRatio = (_trackingMultiple / OwnerChart.SymbolStartValue);
                    _yAxis.SetRange(_trackingMultiple - leftRange * normalizeRatio,
                                   _trackingMultiple + rightRange * normalizeRatio);
                }

            }
            else
            {
                // When the flag is off, all three series go back to axis index 0 of the view.
                _lineSeries.AssignYAxisIndex = 0;
                _pieceWiseAreaSeries.AssignYAxisIndex = 0;
                _stockSeries.AssignYAxisIndex = 0;
            }
        }


        /// <summary>
        /// Sets the historical data of the security to be displayed as a secondary symbol.
        /// </summary>
        /// <param name="ohlcValues">OhlcData array of the secondary symbol.</param>
        public void SetData(OhlcData[] ohlcValues)
        {
            // The array is stored before any checks, so GetIndicatorValues sees a null or empty
            // input too. BeginUpdate and EndUpdate bracket all the series changes.
            _ohlcValues = ohlcValues;

            OwnerChart.BeginUpdate();
            // All three series are cleared even when the new data is null or empty, which leaves
            // the symbol blank in that case.
            _lineSeries.Clear();
            _pieceWiseAreaSeries.Clear();
            _stockSeries.Clear();
            
            if(ohlcValues != null && ohlcValues.Length != 0)
            {
                // X values are the bars' own dates on the main chart's time axis, in seconds as the
                // main stock series places its bars.
                double[] xValues = new double[ohlcValues.Length];
                for (int i = 0; i < xValues.Length; i++)
                {
                    xValues[i] = _xAxis.DateTimeToAxisValue(ohlcValues[i].DateTime);
                }
            
                // The line and the area plot the same close values at the same X, so the mountain
                // fill sits exactly under the line.
                double[] closingValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcValues);
                _lineSeries.AddPoints(xValues, closingValues, true);

                AreaSeriesPoint[] pieceWiseData = new AreaSeriesPoint[xValues.Length];
                for (int i = 0; i < xValues.Length; i++)
                {
                    pieceWiseData[i] = new AreaSeriesPoint(xValues[i], closingValues[i]);
                }
                _pieceWiseAreaSeries.AddValues(pieceWiseData);

                // Each bar keeps its own date, so the candles and bars land at the same X as the
                // line and the area.
                OhlcData[] rebasedOhlcValues = new OhlcData[ohlcValues.Length];
                for (int i = 0; i < rebasedOhlcValues.Length; i++)
                {
                    rebasedOhlcValues[i] = new OhlcData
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

                _stockSeries.AddPoints(OwnerChart.CreateStockSeriesData(rebasedOhlcValues), true);

                // The label marks the latest close, the last element of the array.
                _indicatorLineConverter.SetValue(closingValues[closingValues.Length - 1]);

                if (SeriesType == PriceChartType.Candlestick || SeriesType == PriceChartType.Bars)
                {
                    // The last bar counts as rising when Open is less than or equal to Close. For
                    // example, open 10 and close 10 takes PositiveColor.
                    if (rebasedOhlcValues[rebasedOhlcValues.Length - 1].Open <= rebasedOhlcValues[rebasedOhlcValues.Length - 1].Close)
                    {
                        _indicatorLineConverter.SetValueLabelStyle(PositiveColor);

                    }
                    else
                    {
                        _indicatorLineConverter.SetValueLabelStyle(NegativeColor);
                    }
                }
                else if(SeriesType == PriceChartType.Line || SeriesType == PriceChartType.Mountain)
                {
                    _indicatorLineConverter.SetValueLabelStyle(LineColor);    
                }                       
                
                // The close values must be stored before SetHighlighting, because it reads them to
                // pick the anchor and rescale the hidden axis.
                _closeValues = closingValues;
                SetHighlighting(true);
            }
            else
            {
                // With no data, the label is given double.MaxValue instead of a price.
                _indicatorLineConverter.SetValue(double.MaxValue);
            }
            OwnerChart.EndUpdate();
        }

        /// <summary>
        /// Forwards the label type to the value label line unchanged.
        /// </summary>
        internal override void SetValueLabelStyle(ValueLabelType type)
        {
            _indicatorLineConverter.ConfigValueLabelType(type);
        }
    }
}
