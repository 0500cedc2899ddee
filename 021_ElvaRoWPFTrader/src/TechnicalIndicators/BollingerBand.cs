/*
 * Draws a Bollinger Band indicator on a trading chart as a moving-average line plus a filled
 * high-low band, with value labels for the latest average, upper and lower values. Once the chart
 * hands the indicator over through CompleteWithChart, the series and labels are built.
 * InternalCalculate then picks the input values (another indicator's output, an OHLC field, or the
 * passed x values) and runs TechnicalAnalysisRoutines.CalculateBollingerBand. InternalSetValues
 * plots the results and notifies every chart indicator. InternalCalculate sets
 * firstIndicatorPointIndex and indicatorOffset, which InternalSetValues uses to line results up
 * with x values, so the two must be called in that order. Dependency property callbacks either
 * restyle the series in place or request a data update.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WpfColor = System.Windows.Media.Color;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Extends SimpleMovingAverage: the inherited _lineSeries and valueLine carry the average, and
    /// this class adds the band series and two more value labels.
    /// </summary>
    public class BollingerBand : SimpleMovingAverage
    {
        // SeriesXY objects
        internal HighLowSeries _highLowSeries = null;
        /// <summary>
        /// Value labels for the newest upper and lower band values; the middle label for the
        /// average is the inherited valueLine.
        /// </summary>
        internal ValueLabelLine _upperBandFigure = null;
        internal ValueLabelLine _lowerBandFigure = null;

        // Default value definitions
        const double DefaultNumberOfStandardDeviations = 2.0;
        /// <summary>
        /// Border width is stored as a double but narrowed to float whenever it is applied to the
        /// series line styles.
        /// </summary>
        const double DefaultBorderLineWidth = 1.5;
        const BollingerBandFillType DefaultFillType = BollingerBandFillType.Solid;

        // DP registerings
        public static readonly DependencyProperty FillTypeProperty = DependencyProperty.Register("FillType", typeof(BollingerBandFillType), typeof(BollingerBand), new PropertyMetadata(BollingerBandFillType.Solid, FillTypePropertyChanged));
        /// <summary>
        /// Both color defaults come from the shared appearance settings, the same values the
        /// constructor assigns again.
        /// </summary>
        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor", typeof(Color), typeof(BollingerBand), new PropertyMetadata(Definitions.AppearanceSettings.BollingerBandFillColor, FillColorPropertyChanged));
        public static readonly DependencyProperty BorderLineColorProperty = DependencyProperty.Register("BorderLineColor", typeof(Color), typeof(BollingerBand), new PropertyMetadata(Definitions.AppearanceSettings.BollingerBandLineColor, BorderLineColorPropertyChanged));
        public static readonly DependencyProperty BorderLineWidthProperty = DependencyProperty.Register("BorderLineWidth", typeof(double), typeof(BollingerBand), new PropertyMetadata(DefaultBorderLineWidth, BorderLineWidthPropertyChanged));
        /// <summary>
        /// Only this property's callback requests a data recalculation; the other four callbacks
        /// only restyle.
        /// </summary>
        public static readonly DependencyProperty NumberOfStandardDeviationsProperty = DependencyProperty.Register("NumberOfStandardDeviations", typeof(double), typeof(BollingerBand), new PropertyMetadata(DefaultNumberOfStandardDeviations, NumberOfStandardDeviationsPropertyChanged));


        /// <summary>
        /// Creates a new Bollinger Band indicator.
        /// </summary>
        public BollingerBand()
        {
            // Set default colors for upper and lower bounds and the fill between them.
            BorderLineColor = Definitions.AppearanceSettings.BollingerBandLineColor;
            // The series do not exist yet, so the change callbacks return early;
            // CreateSeriesXYObjects reads these values when it builds the series.
            FillColor = Definitions.AppearanceSettings.BollingerBandFillColor;

            Title = "Bollinger Band";
        }

        internal override void CompleteWithChart(TradingChart parentTradingChart)
        {
            // Series creation follows the base call; CreateSeriesXYObjects does nothing, and
            // leaves IsInitialized untouched, while OwnerView is null.
            base.CompleteWithChart(parentTradingChart);
            CreateSeriesXYObjects();
        }


        void CreateSeriesXYObjects()
        {
            if (OwnerView == null)
                return;

            // Create SeriesXY objects
            _highLowSeries = new HighLowSeries(OwnerView, _xAxis, _yAxis);
            // Tag points back to this indicator, and user interaction is enabled so the
            // right-click handler below can receive mouse presses.
            _highLowSeries.Tag = this;
            _highLowSeries.AllowUserInteraction = true;
            _highLowSeries.Highlight = Highlight.None;
            _highLowSeries.MouseDown += new MouseEventHandler(OnHighLowSeriesMouseDown);
            OwnerView.HighLowSeries.Add(_highLowSeries);
            _highLowSeries.Fill.Color = FillColor;
            _highLowSeries.Fill.GradientFill = GradientFill.Solid;
            // Solid maps to RectFillStyle.None and every other fill type to ColorOnly;
            // FillTypePropertyChanged applies the same mapping later, so change both together.
            _highLowSeries.Fill.Style = FillType == BollingerBandFillType.Solid ? RectFillStyle.None : RectFillStyle.ColorOnly;
            // ReverseFill is kept identical to Fill, both here and in the fill change callbacks.
            _highLowSeries.ReverseFill.Color = FillColor;
            _highLowSeries.ReverseFill.GradientFill = GradientFill.Solid;
            _highLowSeries.ReverseFill.Style = FillType == BollingerBandFillType.Solid ? RectFillStyle.None : RectFillStyle.ColorOnly;
            // Set border line width and color  
            _highLowSeries.LineStyleHigh.Color = BorderLineColor;
            _highLowSeries.LineStyleHigh.Width = (float)BorderLineWidth;
            _highLowSeries.LineStyleLow.Color = BorderLineColor;
            _highLowSeries.LineStyleLow.Width = (float)BorderLineWidth;
            _highLowSeries.LimitYToStackSegment = LimitYToStackSegment;

            // The average's label is styled with the inherited Color, while the two band labels
            // use BorderLineColor, which is also what BorderLineColorPropertyChanged updates.
            valueLine = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            valueLine.SetValueLabelStyle(Color);
            // All three labels are hidden when LimitYToStackSegment is true, and all are
            // registered in the chart's volumeGridLines list.
            valueLine.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(valueLine);

            _upperBandFigure = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            _upperBandFigure.SetValueLabelStyle(BorderLineColor);
            _upperBandFigure.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_upperBandFigure);

            _lowerBandFigure = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            _lowerBandFigure.SetValueLabelStyle(BorderLineColor);
            _lowerBandFigure.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_lowerBandFigure);

            // Set only after every series and label exists.
            IsInitialized = true;
        }

        /// <summary>
        /// Remove a Bollinger Band from GUI when user has right-clicked on it.
        /// </summary>
        private void OnHighLowSeriesMouseDown(object sender, MouseEventArgs e)
        {
            // Only a right-button press reacts, and removal happens only after the user answers
            // Yes.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                if (MessageBox.Show("Remove " + Title + "?", Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    // Remove the indicator from GUI
                    OnRemove();
                }
            }
        }

        /// <summary>
        /// Precondition: CreateSeriesXYObjects has run, because the band series and band labels are
        /// used without null checks. The series is detached from the view before it is disposed,
        /// and base.OnRemove runs last.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.HighLowSeries.Remove(_highLowSeries);
            _highLowSeries.Dispose();
            _upperBandFigure.Close();
            _lowerBandFigure.Close();
            base.OnRemove();
        }




        /// <summary>
        /// Gets the values of the Bollinger Band indicator
        /// </summary>
        /// <returns>Index [0] = the SMA values, [1] = the upper band values, [2] = the lower band values</returns>
        public override double[][] GetIndicatorValues()
        {
            // Copies the band out of the plotted points, so the arrays reflect the last
            // InternalSetValues call; after a call with null input they are empty because the
            // series was cleared.
            double[] highValues = new double[_highLowSeries.PointCount];
            double[] lowValues = new double[_highLowSeries.PointCount];

            for (int i = 0; i < _highLowSeries.PointCount; i++)
            {
                highValues[i] = _highLowSeries.Points[i].YHigh;
                lowValues[i] = _highLowSeries.Points[i].YLow;
            }

            // Index 0 comes from the average line series; an indicator using this one as its
            // source picks among these three arrays with its _seriesIndex.
            return new double[][] { _lineSeries.GetYValues(), highValues, lowValues };
        }




        /// <summary>
        /// Chooses the input values, computes the band with PeriodCount and
        /// NumberOfStandardDeviations, and records firstIndicatorPointIndex and indicatorOffset for
        /// InternalSetValues. Only x, average and low arrays are returned through the out
        /// parameters.
        /// </summary>
        internal void InternalCalculate(double[] safe_xvals, double[] safe_yvals, double[] ohlcValues, double scaleFactor, int sourceValOffsetLength, out double[] xValuesWithIndicator, out double[] yValuesSMA, out double[] yValuesLow)
        {
            double[] sourceVals = safe_xvals;
            // The length is taken from safe_xvals before sourceVals may be replaced, and the point
            // offset below is measured against it.
            int sourceLength = sourceVals.Length;
            // Set assigned y-axis index to series
            _lineSeries.AssignYAxisIndex = 0;
            _highLowSeries.AssignYAxisIndex = 0;
            valueLine.SetSelectedYAxis(0);
            _upperBandFigure.SetSelectedYAxis(0);
            _lowerBandFigure.SetSelectedYAxis(0);
            indicatorOffset = 0;


            if (_source != null)
            {
                // Use the values of the source indicator.
                double[][] indicatorValues = _source.GetIndicatorValues();
                // An out-of-range _seriesIndex is reset to 0 and stays so; with three arrays,
                // index 3 gives 3 + 1 > 3 and becomes 0. A negative index is reset as well.
                if (_seriesIndex < 0 || _seriesIndex + 1 > indicatorValues.Length)
                {
                    _seriesIndex = 0;
                }
                sourceVals = indicatorValues[_seriesIndex];

                // For a segment source, the line, the band and all three labels follow the
                // source's visible segment.
                if (_source is SegmentIndicator)
                {
                    _lineSeries.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
                    _highLowSeries.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
                    valueLine.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
                    _upperBandFigure.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
                    _lowerBandFigure.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
                }

                // Taking over the source's shift keeps this indicator aligned with the x positions
                // the source itself plotted at.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField.HasValue)
            {
                // Read data from OHLC.
                OhlcData[] prices = OwnerChart.GetCurrentData();
                // There is no default case: a field outside these six leaves sourceVals as
                // safe_xvals, which is also the input when there is neither a source nor an OHLC
                // field.
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        sourceVals = OhlcDataRoutines.GetOpenValuesFromOhlcData(prices);
                        break;
                    case OhlcField.High:
                        sourceVals = OhlcDataRoutines.GetHighValuesFromOhlcData(prices);
                        break;
                    case OhlcField.Low:
                        sourceVals = OhlcDataRoutines.GetLowValuesFromOhlcData(prices);
                        break;
                    case OhlcField.Close:
                        sourceVals = OhlcDataRoutines.GetCloseValuesFromOhlcData(prices);
                        break;
                    case OhlcField.Volume:
                        sourceVals = OhlcDataRoutines.GetVolumeValuesFromOhlcData(prices);
                        break;
                    case OhlcField.OpenInterest:
                        sourceVals = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(prices);
                        break;
                }
            }

            // safe_yvals and ohlcValues pass through unchanged; only the first argument depends on
            // the input choice above.
            TechnicalAnalysisRoutines.CalculateBollingerBand
            (
                sourceVals,
                safe_yvals,
                ohlcValues,
                NumberOfStandardDeviations,
                PeriodCount,
                out xValuesWithIndicator,
                out yValuesSMA,
                out yValuesLow
            );

            if (xValuesWithIndicator != null)
            {
                // Counts the leading input points that got no result. Example: 100 input values
                // and 81 results give 19.
                firstIndicatorPointIndex = sourceLength - xValuesWithIndicator.Length;
            }
            else
            {
                // A null result means no leading offset.
                firstIndicatorPointIndex = 0;
            }
        }


        /// <summary>
        /// Expects yValuesHigh and yValuesLow to be at least as long as yValuesSMA, and xValues at
        /// least yValuesSMA.Length + firstIndicatorPointIndex + indicatorOffset long.
        /// </summary>
        internal void InternalSetValues(double[] xValues, double[] yValuesSMA, double[] yValuesHigh, double[] yValuesLow)
        {
            // Both series are cleared first, so a call with any null array leaves the chart with
            // no average line and no band.
            _lineSeries.Clear();
            _highLowSeries.Clear();

            if (xValues != null && yValuesSMA != null && yValuesLow != null && yValuesHigh != null)
            {
                // Adjust values to LanneRen-format.
                double[] xLC = new double[yValuesSMA.Length];
                // The loop runs over yValuesSMA.Length, so xValues must be the offsets longer.
                for (int i = 0; i < yValuesSMA.Length; i++)
                {
                    // Each result takes the x past the leading points it lacks and any shift
                    // inherited from the source indicator. For example, value 0 with an
                    // offset of 19 and a shift of 0 plots at xValues[19].
                    xLC[i] = xValues[i + firstIndicatorPointIndex + indicatorOffset];
                }

                // The average line and the band share the same shifted x values.
                _lineSeries.AddPoints(xLC, yValuesSMA, false);

                // Prepare high-low-points.
                int len = xLC.Length;
                HighLowSeriesPoint[] hlPoints = new HighLowSeriesPoint[len];
                for (int i = 0; i < len; i++)
                {
                    hlPoints[i] = new HighLowSeriesPoint { X = xLC[i] };
                    hlPoints[i].YHigh = yValuesHigh[i];
                    hlPoints[i].YLow = yValuesLow[i];
                }

                // Set values.
                _highLowSeries.Points = hlPoints;

                // Labels show the last element of each array, the newest computed value.
                _upperBandFigure.SetValue(yValuesHigh[yValuesHigh.Length - 1]);
                valueLine.SetValue(yValuesSMA[yValuesSMA.Length - 1]);
                _lowerBandFigure.SetValue(yValuesLow[yValuesLow.Length - 1]);
            }
            else
            {
                // All three labels get double.MaxValue when any input array is null.
                _upperBandFigure.SetValue(double.MaxValue);
                valueLine.SetValue(double.MaxValue);
                _lowerBandFigure.SetValue(double.MaxValue);
            }

            // Every indicator in OwnerChart.Indicators receives SignalDataChange with this
            // indicator, whether or not values were plotted.
            foreach (Indicator inner in OwnerChart.Indicators)
            {
                inner.SignalDataChange(this);
            }
        }


        /// <summary>
        /// Applies one label type to all three value labels.
        /// </summary>
        internal override void SetValueLabelStyle(ValueLabelType priceLabelType)
        {
            _upperBandFigure.ConfigValueLabelType(priceLabelType);
            valueLine.ConfigValueLabelType(priceLabelType);
            _lowerBandFigure.ConfigValueLabelType(priceLabelType);
        }



        /// <summary>
        /// Gets/sets the type of fill used in Bollinger Band.
        /// </summary>
        [Description("Bollinger Band fill type")]
        [DefaultValue(BollingerBandFillType.Solid)]
        public BollingerBandFillType FillType
        {
            get
            {
                return (BollingerBandFillType)GetValue(FillTypeProperty);
            }
            set
            {
                SetValue(FillTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets/sets the color of the Bollinger Band fill.
        /// </summary>
        [Description("The color of the Bollinger Band")]
        public Color FillColor
        {
            get
            {
                return (Color)GetValue(FillColorProperty);
            }
            set
            {
                SetValue(FillColorProperty, value);
            }
        }

        /// <summary>
        /// Gets/sets the color of the border of the band
        /// </summary>
        [Description("The color of the border of the band")]
        public Color BorderLineColor
        {
            get
            {
                return (Color)GetValue(BorderLineColorProperty);
            }
            set
            {
                SetValue(BorderLineColorProperty, value);
            }
        }

        /// <summary>
        /// Gets/sets the width of the border of the band.
        /// </summary>
        [Description("Gets or sets the width of the border of the band.")]
        [DefaultValue(DefaultBorderLineWidth)]
        public double BorderLineWidth
        {
            get
            {
                return (double)GetValue(BorderLineWidthProperty);
            }
            set
            {
                SetValue(BorderLineWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets/sets the number of standard deviations. Upper band is SD * this value above Simple Moving Average line, and Lower band respectively below.
        /// </summary>
        [Description("Number of Standard Deviations. Upper band is SD * this value above Simple Moving Average line, and Lower band respectively below.")]
        [DefaultValue(DefaultNumberOfStandardDeviations)]
        public double NumberOfStandardDeviations
        {
            get
            {
                return (double)GetValue(NumberOfStandardDeviationsProperty);
            }
            set
            {
                SetValue(NumberOfStandardDeviationsProperty, value);
            }
        }

        /// <summary>
        /// Applies a changed FillType to the band fill.
        /// </summary>
        /// <param name="sender">DependencyObject calling this method.</param>
        /// <param name="args">Event args.</param>
        private static void FillTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Each change callback returns early until CreateSeriesXYObjects has run, which then
            // reads the current property value instead.
            BollingerBand bb = (BollingerBand)sender;
            if (bb._highLowSeries == null)
                return;
            // Changes are wrapped in Begin_InternalChange and end with an appearance-only update.
            bb.Begin_InternalChange(() =>
            {
                if ((BollingerBandFillType)args.NewValue == BollingerBandFillType.Solid)
                {
                    bb._highLowSeries.Fill.Style = RectFillStyle.None;
                    bb._highLowSeries.ReverseFill.Style = RectFillStyle.None;
                }
                else
                {
                    bb._highLowSeries.Fill.Style = RectFillStyle.ColorOnly;
                    bb._highLowSeries.ReverseFill.Style = RectFillStyle.ColorOnly;
                }
                bb.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Applies a changed FillColor to the band fill.
        /// </summary>
        /// <param name="sender">DependencyObject calling this method.</param>
        /// <param name="args">Event args.</param>
        private static void FillColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            BollingerBand bb = (BollingerBand)sender;
            if (bb._highLowSeries == null)
                return;
            bb.Begin_InternalChange(() =>
            {
                // Both fills take the new color.
                bb._highLowSeries.Fill.Color = (WpfColor)args.NewValue;
                bb._highLowSeries.ReverseFill.Color = (WpfColor)args.NewValue;
                bb.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Applies a changed BorderLineColor to the band borders and their value labels.
        /// </summary>
        /// <param name="sender">DependencyObject calling this method.</param>
        /// <param name="args">Event args.</param>
        private static void BorderLineColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            BollingerBand bb = (BollingerBand)sender;
            if (bb._highLowSeries == null)
                return;
            bb.Begin_InternalChange(() =>
            {
                // The average's label keeps its own color; only the two band labels change.
                bb._highLowSeries.LineStyleHigh.Color = (WpfColor)args.NewValue;
                bb._highLowSeries.LineStyleLow.Color = (WpfColor)args.NewValue;
                bb._upperBandFigure.SetValueLabelStyle((WpfColor)args.NewValue);
                bb._lowerBandFigure.SetValueLabelStyle((WpfColor)args.NewValue);
                bb.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Applies a changed BorderLineWidth to the band borders.
        /// </summary>
        /// <param name="sender">DependencyObject calling this method.</param>
        /// <param name="args">Event args.</param>
        private static void BorderLineWidthPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            BollingerBand bb = (BollingerBand)sender;
            if (bb._highLowSeries == null)
                return;
            bb.Begin_InternalChange(() =>
            {
                // The boxed value is unboxed as double before narrowing, because casting the
                // object straight to float would throw.
                bb._highLowSeries.LineStyleHigh.Width = (float)(double)args.NewValue;
                bb._highLowSeries.LineStyleLow.Width = (float)(double)args.NewValue;
                bb.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Applies a changed NumberOfStandardDeviations; negative values are reset to zero.
        /// </summary>
        /// <param name="sender">DependencyObject calling this method.</param>
        /// <param name="args">Event args.</param>
        private static void NumberOfStandardDeviationsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            BollingerBand bb = (BollingerBand)sender;
            if (bb._highLowSeries == null)
                return;
            bb.Begin_InternalChange(() =>
            {
                // Negative values are clamped to 0, and the assignment raises this callback again
                // with 0.
                if ((double)args.NewValue < 0)
                {
                    bb.NumberOfStandardDeviations = 0;
                }
                // Data rather than Appearance, because the band values depend on this multiplier.
                bb.Update(IndicatorUpdateFlags.Data);
            });
        }
    }
}
