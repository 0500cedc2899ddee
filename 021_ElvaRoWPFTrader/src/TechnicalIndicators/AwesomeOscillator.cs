using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Class that represents the Awesome Oscillator.
    /// The Awesome Oscillator technical indicator calculates the difference between two moving averages - one based on a lesser and one based on a higher number of periods.
    /// The main goal of using the Awesome Oscillator is to confirm trends or to anticipate possible trend reversals.
    /// </summary>
    public class AwesomeOscillator : SegmentIndicator, ILineSettings
    {
        /// <summary>
        /// Dependency property for PeriodCountShort.
        /// Change event handler is OnPeriodCountShortChanged
        /// </summary>
        public static readonly DependencyProperty PeriodCountShortProperty = DependencyProperty.Register("PeriodCountShort", typeof(int), typeof(AwesomeOscillator),
                new PropertyMetadata(5, new PropertyChangedCallback(OnPeriodCountShortChanged)));

        /// <summary>
        /// The number of short-term periods in the Awesome Oscillator calculations, set to 5 periods by default.
        /// </summary>
        [Description("The number of short-term periods in the Awesome Oscillator calculations, set to 5 periods by default.")]
        [DefaultValue(typeof(int), "5")]
        public int PeriodCountShort
        {
            get { return (int)GetValue(PeriodCountShortProperty); }
            set { SetValue(PeriodCountShortProperty, value); }
        }

        private static void OnPeriodCountShortChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AwesomeOscillator indicator = (AwesomeOscillator)sender;
            // The callback does nothing before both bar collections exist. Before attachment, the
            // new period is simply used by the first calculation.
            if (indicator._barSeries == null || indicator._barSeries2 == null)
            {
                return;
            }

            // Periods below 1 are raised to 1. Setting the property re-enters this callback with
            // the corrected value.
            if ((int)e.NewValue < 1)
            {
                indicator.PeriodCountShort = 1;
            }

            indicator.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Dependency property for PeriodCountLong.
        /// Change event handler is OnPeriodCountLongChanged
        /// </summary>
        public static readonly DependencyProperty PeriodCountLongProperty = DependencyProperty.Register("PeriodCountLong", typeof(int), typeof(AwesomeOscillator),
                new PropertyMetadata(34, new PropertyChangedCallback(OnPeriodCountLongChanged)));

        /// <summary>
        /// The number of long-term periods in the Awesome Oscillator calculations, set to 34 periods by default.
        /// </summary>
        [Description("The number of long-term periods in the Awesome Oscillator calculations, set to 34 periods by default.")]
        [DefaultValue(typeof(int), "34")]
        public int PeriodCountLong
        {
            get { return (int)GetValue(PeriodCountLongProperty); }
            set { SetValue(PeriodCountLongProperty, value); }
        }

        private static void OnPeriodCountLongChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AwesomeOscillator indicator = (AwesomeOscillator)sender;
            if (indicator._barSeries == null || indicator._barSeries2 == null)
            {
                return;
            }

            // Same rule as the short period: nothing happens before the visuals exist, and values
            // below 1 are raised to 1.
            if ((int)e.NewValue < 1)
            {
                indicator.PeriodCountLong = 1;
            }

            indicator.Update(IndicatorUpdateFlags.Data);
        }

        #region styling

        /// <summary>
        /// Dependency property of ColorUp.
        /// Change event handler is OnColorUpChanged
        /// </summary>
        public static readonly DependencyProperty ColorUpProperty = DependencyProperty.Register("ColorUp", typeof(Color), typeof(AwesomeOscillator),
                new PropertyMetadata(Definitions.AppearanceSettings.CandleUpColor, new PropertyChangedCallback(OnColorUpChanged)));

        /// <summary>
        /// Gets or sets the color of the bar, when its value is higher that the previous bar.
        /// </summary>
        [Description("Gets or sets the color of the bar, when its value is higher that the previous bar.")]
        public Color ColorUp
        {
            get { return (Color)GetValue(ColorUpProperty); }
            set { SetValue(ColorUpProperty, value); }
        }

        private static void OnColorUpChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AwesomeOscillator indicator = (AwesomeOscillator)sender;
            if (indicator._barSeries == null)
            {
                return;
            }

            indicator.Begin_InternalChange(() =>
            {
                // The tracker takes the new up color unless it currently shows ColorDown. This
                // keeps a marker that reflects a falling last bar from being switched to the up
                // color.
                if (indicator._valueLabel != null && indicator._valueLabel.LineObject.LineStyle.Color != indicator.ColorDown)
                {
                    indicator._valueLabel.SetValueLabelStyle((Color)e.NewValue);
                }
                indicator._barSeries.LineStyle.Color = (Color)e.NewValue;
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Dependency property of ColorDown.
        /// Change event handler is OnColorDownChanged
        /// </summary>
        public static readonly DependencyProperty ColorDownProperty = DependencyProperty.Register("ColorDown", typeof(Color), typeof(AwesomeOscillator),
                new PropertyMetadata(Definitions.AppearanceSettings.CandleDownColor, new PropertyChangedCallback(OnColorDownChanged)));

        /// <summary>
        /// Gets or sets the color of the bar, when its value is lower that the previous bar.
        /// </summary>
        [Description("Gets or sets the color of the bar, when its value is lower that the previous bar.")]
        public Color ColorDown
        {
            get { return (Color)GetValue(ColorDownProperty); }
            set { SetValue(ColorDownProperty, value); }
        }

        private static void OnColorDownChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AwesomeOscillator indicator = (AwesomeOscillator)sender;
            if (indicator._barSeries2 == null)
            {
                return;
            }

            indicator.Begin_InternalChange(() =>
            {
                // This mirrors the up-color handler. The tracker takes the new down color unless
                // it currently shows ColorUp, so a marker for a rising last bar keeps its color.
                if (indicator._valueLabel != null && indicator._valueLabel.LineObject.LineStyle.Color != indicator.ColorUp)
                {
                    indicator._valueLabel.SetValueLabelStyle((Color)e.NewValue);
                }
                indicator._barSeries2.LineStyle.Color = (Color)e.NewValue;
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Dependency property for value limiting.
        /// Change event handler is OnLimitYToStackSegmentChanged
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(AwesomeOscillator),
                new PropertyMetadata(true, new PropertyChangedCallback(OnLimitYToStackSegmentChanged)));


        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        private static void OnLimitYToStackSegmentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AwesomeOscillator indicator = (AwesomeOscillator)sender;
            if (indicator._barSeries == null || indicator._barSeries2 == null)
            {
                return;
            }

            indicator.Begin_InternalChange(() =>
            {
                indicator._barSeries.LimitYToStackSegment = indicator._barSeries2.LimitYToStackSegment = (bool)e.NewValue;
                // Both collections and the tracker share the same clipping setting. The tracker is
                // created in the same step as the collections, so it exists here.
                indicator._valueLabel.SetHidden((bool)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion

        #region members


        private AxisX _xAxis;

        //bars
        internal LineCollection _barSeries, _barSeries2;
        internal VerticalBarsStat _barsStat;
        internal LineCollectionData _barsData;

        //histogram
        private BarSeries _histogram;

        internal ValueLabelLine _valueLabel; //marker
        internal double[] _values;

        #endregion //members


        #region properties upon initialization


        /// <summary>
        /// The constructor.
        /// </summary>
        public AwesomeOscillator()
            : base(null, null)
        {
            Title = "Awesome Oscillator";//initialization also used in Trading Manager
            ColorUp = Definitions.AppearanceSettings.CandleUpColor;
            ColorDown = Definitions.AppearanceSettings.CandleDownColor;
        }

        /// <summary>
        /// This method creates all visualization components and prepares them for example for appearance settings, value calculations and visualization data addition.
        /// </summary>
        private void InitializeVisuals()   //Initialize.
        {
            //bars
            _barSeries = new LineCollection(OwnerView, _xAxis, yAxisSeg);
            _barSeries.Tag = this;
            // Bars run from a bottom value to a top value, which is why highlighting is turned
            // off.
            _barSeries.Highlight = Highlight.Off; //signal data can be bottom and top value, highlighting causes conflicts
            _barSeries.LineStyle.Color = ColorUp;
            _barSeries.Title.Text = Title;
            _barSeries.AllowUserInteraction = false; //otherwise trading data series might receive these mouse/keyboard events
            _barSeries.LimitYToStackSegment = LimitYToStackSegment;
            // The collection must be in the view's collection to be drawn. RemoveFromChart removes
            // it from the same collection.
            OwnerView.LineCollections.Add(_barSeries); //very important

            _barSeries2 = new LineCollection(OwnerView, _xAxis, yAxisSeg);
            _barSeries2.Tag = this;
            _barSeries2.Highlight = Highlight.Off; //signal data can be bottom and top value, highlighting causes conflicts
            _barSeries2.LineStyle.Color = ColorDown;
            _barSeries2.Title.Text = Title;
            _barSeries2.AllowUserInteraction = false; //otherwise trading data series might receive these mouse/keyboard events
            _barSeries2.LimitYToStackSegment = LimitYToStackSegment;
            OwnerView.LineCollections.Add(_barSeries2); //very important

            yAxisSeg.Title.Text = Title;

            //histogram
            _histogram = new BarSeries(OwnerView, _xAxis, yAxisSeg);
            _histogram.Fill.Style = RectFillStyle.ColorOnly;
            _histogram.Fill.GradientFill = GradientFill.Solid;
            _histogram.AllowUserInteraction = false; //otherwise trading data series might receive these mouse/keyboard events
            OwnerView.BarSeries.Add(_histogram); //very important

            //tracker
            _valueLabel = new ValueLabelLine(OwnerChart, _xAxis, yAxisSeg);
            _valueLabel.SetValueLabelStyle(ColorUp);
            _valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_valueLabel);

            IsInitialized = true;
        }

        #endregion

        #region initialize and remove

        /// <summary>
        /// Each visual is removed from its view collection before it is disposed, and the base
        /// removal runs last, after the indicator's own visuals are gone.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.LineCollections.Remove(_barSeries);
            _barSeries.Dispose();
            OwnerView.LineCollections.Remove(_barSeries2);
            _barSeries2.Dispose();

            OwnerView.BarSeries.Remove(_histogram);
            _histogram.Dispose();

            //tracker
            _valueLabel.Close();

            base.OnRemove();
        }

        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base attachment runs first so Chart, View and YAxis are available when the
            // visuals are built.
            base.CompleteWithChart(chart);
            _xAxis = OwnerChart.xAxisMain;
            InitializeVisuals();
        }

        #endregion


        #region set properties


        internal override string GetSeriesTitle(SeriesBaseXY series) { return Title; }



        internal int _offset;

        internal override int GetFirstPointIndex(SeriesBaseXY series = null) { return _offset; }

        #endregion

        #region ind calc

        /// <summary>
        /// This method returns the indicator values.
        /// This method can be used to get indicator values; those values can be directly used, for example, in machine learning.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            // This returns the array from the last calculation, or null before any calculation or
            // after one that failed.
            return (new double[][] { _values });
        }


        /// <summary>
        /// Calculates the Awesome Oscillator.
        /// </summary>
        /// <returns></returns>
        internal double[] Calculate(double[] highValues, double[] lowValues)
        {
            double[] sourceValues = highValues;
            indicatorOffset = 0;

            if (_source != null)
            {
                double[][] array = _source.GetIndicatorValues();
                // An index outside the source indicator's value arrays is reset to 0 and written
                // back to SourceValueIndex, so the first array is used.
                if (_seriesIndex < 0 || (_seriesIndex + 1) > array.Length) { _seriesIndex = 0; }
                sourceValues = array[_seriesIndex];
                // The source indicator's own offset is inherited, so x positions stay aligned with
                // the chart bars through a chain of indicators.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                OhlcData[] currentData = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        sourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData);
                        break;

                    case OhlcField.High:
                        sourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData);
                        break;

                    case OhlcField.Low:
                        sourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData);
                        break;

                    case OhlcField.Close:
                        sourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData);
                        break;

                    case OhlcField.Volume:
                        sourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData);
                        break;

                    case OhlcField.OpenInterest:
                        sourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData);
                        break;
                }
            }

            int originalCount = highValues.Length;
            // The high series, or the replacement chosen above, goes to the routine together with
            // the low series. The offset below is still measured against the length of the
            // original high series.
            _values = TechnicalAnalysisRoutines.CalculateAwesomeOscillator(sourceValues, lowValues, PeriodCountShort, PeriodCountLong);

            if (_values != null)
            {
                // The offset is the number of leading bars the oscillator result does not cover.
                // For example, 100 input bars and 67 results give an offset of 33, which SetData
                // goes on by for each x value.
                _offset = originalCount - _values.Length;
            }
            else
            {
                // When there is no result, the offset falls back to 0 and SetData takes the
                // no-data path.
                _offset = 0;
            }

            return _values;
        }

        #endregion

        #region add data


        /// <summary>
        /// Sets indicator data to the visual indicator object which makes this method for visual purposes only.
        /// </summary>
        /// <param name="indices"></param>
        /// <param name="values"></param>
        internal void SetData(double[] indices, double[] values)
        {
            // Both collections are emptied before the null check, so a failed calculation leaves
            // no stale bars on the chart.
            _barSeries.Lines = new Charting.SegmentLine[0];
            _barSeries2.Lines = new Charting.SegmentLine[0];

            if (indices != null && values != null)
            {
                double[] xValues = new double[values.Length];
                for (int ind = 0; ind < values.Length; ind++)
                {
                    // Each x value is taken the calculation offset plus the inherited source
                    // offset further on, so a result lines up with the bar it belongs to.
                    xValues[ind] = indices[ind + _offset + indicatorOffset];
                }

                int n = xValues.Length;
                // These statistics feed GetMaxBarWidth. They are set only when there is data, so
                // the previous values remain after a failed calculation.
                _barsStat.FirstX = xValues[0];
                _barsStat.LastX = xValues[n - 1];
                _barsStat.Count = n;

                _barsData = new LineCollectionData();
                _barsData.XValues = xValues;
                _barsData.YValues = values;

                // BarCollections holds one entry per bar, recording which of the two collections
                // drew it, in step with XValues and YValues.
                _barsData.Lines = new LineCollection[values.Length];
                Charting.SegmentLine[] bars = ChartRoutines.MakeLineCollectionVerticalBars(0, xValues, values);
                System.Collections.Generic.List<Charting.SegmentLine> bars1 = new System.Collections.Generic.List<Charting.SegmentLine>();
                // The first bar has no predecessor, so it always goes to the up collection and is
                // recorded against _barSeries.
                bars1.Add(bars[0]);
                _barsData.Lines[0] = _barSeries;
                System.Collections.Generic.List<Charting.SegmentLine> bars2 = new System.Collections.Generic.List<Charting.SegmentLine>();
                for (int ind = 1; ind < xValues.Length; ind++)
                {
                    // A bar goes to the up collection when its value is greater than or equal to
                    // the previous one, so a flat step is drawn in ColorUp. For example, values 2,
                    // 3, 3, 1 give up, up, up, down.
                    if (values[ind] >= values[ind - 1])
                    {
                        bars1.Add(bars[ind]);
                        _barsData.Lines[ind] = _barSeries;
                    }
                    else
                    {
                        bars2.Add(bars[ind]);
                        _barsData.Lines[ind] = _barSeries2;
                    }

                    // Only the last bar decides the tracker color, using the same greater-or-equal
                    // rule as the bars, so the marker matches the color of the latest bar.
                    if (ind == (xValues.Length - 1))
                    {
                        if (values[ind] >= values[ind - 1])
                        {
                            _valueLabel.SetValueLabelStyle(ColorUp);
                        }
                        else
                        {
                            _valueLabel.SetValueLabelStyle(ColorDown);
                        }
                    }

                }

                _barSeries.Lines = bars1.ToArray();
                _barSeries2.Lines = bars2.ToArray();
                _valueLabel.SetValue(values[values.Length - 1]);
                // This is an appearance update so the new bars get their styling. It is not a data
                // update, which would start the calculation again.
                Update(IndicatorUpdateFlags.Appearance);
            }
            else //unable to get valid results
            {
                // double.MaxValue is passed instead of a real value when there is no result to
                // show.
                _valueLabel.SetValue(double.MaxValue);
            }

            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this); //notifies dependent indicators
            }

            bool updateLastArea = false;
            // The Y axis is refit after each data set because oscillator values are not limited to
            // a fixed range.
            yAxisSeg.Fit(0, out updateLastArea, false, false);
        }

        #endregion

        float ILineSettings.GetWidth()
        {
            // With zero or one bar there is no spacing to measure, so the 10-pixel default is
            // used, which becomes 9.5 after the gap reduction below.
            float bars_max_width = 10;

            if (_barsStat.Count > 1)
            {
                // The width per bar is the pixel distance from the first to the last bar divided
                // by the number of gaps, rounded down. For example, coordinates 100 and 500 with
                // 101 bars give 400 / 100 = 4. This is reached only with at least two bars, so the
                // divisor is never zero.
                bars_max_width = (float)Math.Floor((_xAxis.ValueToCoord(_barsStat.LastX) - _xAxis.ValueToCoord(_barsStat.FirstX)) / (double)((float)_barsStat.Count - 1));
            }

            // The result is capped at 10 pixels. A value under 1 becomes exactly 1. Otherwise 0.5
            // is taken off to leave a gap between neighbouring bars, so 4 becomes 3.5 and a capped
            // 10 becomes 9.5.
            if (bars_max_width > 10) { bars_max_width = 10; }
            if (bars_max_width < 1)
            {
                bars_max_width = 1;
            }
            else
            {
                bars_max_width = bars_max_width - 0.5f;
            }

            return bars_max_width;
        }

        void ILineSettings.SetWidth(float width)
        {
            // The width is rounded down and 0.5 is taken off. For example, 4.7 gives 3.5, so both
            // up and down bars get the same width.
            _barSeries.LineStyle.Width = Math.Floor(width) - 0.5;
            _barSeries2.LineStyle.Width = Math.Floor(width) - 0.5;
        }

        void ILineSettings.SetColor(Color color, string title)
        {
            _histogram.Fill.Color = color;
            _histogram.Title.Text = title;
        }

        bool ILineSettings.IsVisible()
        {
            return true;
        }

        LineCollectionData ILineSettings.GetOwner()
        {
            // This is null until SetData has received valid data at least once.
            return _barsData;
        }

        internal override void SetValueLabelStyle(ValueLabelType labelType)
        {
            _valueLabel.ConfigValueLabelType(labelType);
        }
    }
}
