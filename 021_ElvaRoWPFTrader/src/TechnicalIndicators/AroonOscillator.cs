/*
 * Draws the Aroon Oscillator as one line in its own segment, with the Y axis fixed at -100 to 100
 * and a value label line showing the latest value. After the indicator is added to a chart,
 * CompleteWithChart takes the main X axis and builds the line and label; until then the property
 * callbacks return early. CalculateIndicatorValues picks the input, computes the oscillator with
 * PeriodCount and stores in indexOffset how many leading bars lack output. Paint uses that offset
 * to align the points with the X values, then notifies the chart's indicators and resets, while
 * OnRemove removes and disposes what CreateRendering made.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Trader.Routines;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;
using System.ComponentModel;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Provides additional graphic setting options for AroonOscillator.
    /// </summary>
    public class AroonOscillator : SegmentIndicator
    {
        /// <summary>
        /// The oscillator line; null until CreateRendering runs, and the callbacks test it to skip
        /// work before the indicator is on a chart.
        /// </summary>
        internal PointLineSeries aroonOsc;
        internal AxisX axisX;
        /// <summary>
        /// Marks the last oscillator value and is hidden while LimitYToStackSegment is true.
        /// </summary>
        internal ValueLabelLine aroonOscZeroLineSeries;
        /// <summary>
        /// Number of leading input bars without output, computed as input length minus output
        /// length; it is used by Paint and GetFirstPointIndex.
        /// </summary>
        internal int indexOffset;

        private const string name = "Aroon Osc.";

        /// <summary>
        /// Indicator constructor. After creating an Indicator it still has to be added
        /// to the TradingChart instance via the AddIndicator method.
        /// </summary>
        public AroonOscillator()
            : base(null, null)
        {
            Title = "Aroon Osc.";
            // Same color as the registered default; CreateRendering applies it to the line and the
            // label.
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        /// <summary>
        /// Builds the line on the owner view, fixes the segment's Y axis and adds the value label
        /// to the chart's volumeGridLines. axisX and yAxisSeg must already be set, and the
        /// indicator is marked initialized last.
        /// </summary>
        private void CreateRendering()
        {
            aroonOsc = new PointLineSeries(OwnerView, axisX, yAxisSeg);
            aroonOsc.LineStyle.Width = LineWidth;
            aroonOsc.Title.Text = Title;
            aroonOsc.Tag = this;
            OwnerView.PointLineSeries.Add(aroonOsc);

            aroonOsc.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(aroonOsc, LineWidth, LineColor);

            // The axis is fixed to the oscillator's -100 to 100 range instead of being fitted to
            // the data.
            yAxisSeg.SetRange(-100, 100);
            yAxisSeg.Title.Text = Title;

            aroonOscZeroLineSeries = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            aroonOscZeroLineSeries.SetValueLabelStyle(LineColor);
            aroonOscZeroLineSeries.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(aroonOscZeroLineSeries);

            IsInitialized = true;
        }

        /// <summary>
        /// axisX is assigned before CreateRendering because the line and label are constructed with
        /// it.
        /// </summary>
        internal override void CompleteWithChart(TradingChart owner)
        {
            base.CompleteWithChart(owner);

            axisX = OwnerChart.xAxisMain;

            CreateRendering();
        }

        /// <summary>
        /// Reverses CreateRendering, then runs the base removal.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.PointLineSeries.Remove(aroonOsc);
            aroonOsc.Dispose();

            aroonOscZeroLineSeries.Close();

            base.OnRemove();
        }

        /// <summary>
        /// There is only one line, so every series maps to the Title.
        /// </summary>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return indexOffset;
        }

        /// <summary>
        /// Used to get the indicator values.
        /// </summary>
        /// <returns>Indicator values in double[][].</returns>
        public override double[][] GetIndicatorValues()
        {
            // Returns the plotted Y values, so the result reflects the last Paint; index 0 is the
            // only series.
            return new double[][] { aroonOsc.GetYValues() };
        }

        /// <summary>
        /// aroonUpValues must be non-null: it is the default input and sets the length indexOffset
        /// is measured against. aroonDownY and PeriodCount go straight to the oscillator routine. A
        /// null result leaves indexOffset at 0 and is returned unchanged.
        /// </summary>
        internal double[] CalculateIndicatorValues(double[] aroonUpValues, double[] aroonDownY)
        {
            double[] values = aroonUpValues;
            int valueCount = values.Length;

            // Cleared on each run; only the _source branch sets it, from the source's own shift.
            indicatorOffset = 0;

            if (_source != null)
            {
                double[][] tempValues = _source.GetIndicatorValues();

                // An out-of-range series index falls back to 0. Example: a one-series source with
                // _seriesIndex 1 gives 1 + 1 > 1, so series 0 is read.
                if (_seriesIndex < 0 || _seriesIndex + 1 > tempValues.Length)
                {
                    _seriesIndex = 0;
                }

                values = tempValues[_seriesIndex];
                indicatorOffset = _source.indicatorOffset;
            }
            else
            {
                if (_ohlcField != null)
                {
                    OhlcData[] data = OwnerChart.GetCurrentData();

                    if (_ohlcField != null)
                    {
                        // Picks one column of the current chart data; an unlisted field leaves
                        // values as aroonUpValues.
                        switch ((OhlcField)_ohlcField)
                        {
                            case OhlcField.Open:
                                values = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                                break;
                            case OhlcField.High:
                                values = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                                break;
                            case OhlcField.Low:
                                values = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                                break;
                            case OhlcField.Close:
                                values = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                                break;
                            case OhlcField.Volume:
                                values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                                break;
                            case OhlcField.OpenInterest:
                                values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            double[] tempOut = TechnicalAnalysisRoutines.CalculateAroonOscillator(values, aroonDownY, PeriodCount);

            if (tempOut != null)
            {
                // Example: 120 inputs and 95 outputs give indexOffset 25.
                indexOffset = valueCount - tempOut.Length;
            }
            else
            {
                indexOffset = 0;
            }

            return tempOut;
        }

        internal void Paint(double[] xValues, double[] yValues)
        {
            // Cleared first, so a null argument leaves the line empty.
            aroonOsc.Clear();

            // xValues must hold at least yValues.Length + indexOffset + indicatorOffset entries,
            // or the loop reads past its end.
            if (xValues != null && yValues != null)
            {

                double[] tempx = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // Points take the X the warm-up gap plus inherited offset further on. Example:
                    // indexOffset 25 gives value 0 the X of xValues[25].
                    tempx[i] = xValues[i + indexOffset + indicatorOffset];
                }

                aroonOsc.AddPoints(tempx, yValues, false);

                // The last element feeds the label, so yValues must be non-empty; length 0 gives
                // index -1 and throws.
                aroonOscZeroLineSeries.SetValue(yValues[yValues.Length - 1]);
            }
            else
            {
                // Without data, the label is given Double.MaxValue instead of a value.
                aroonOscZeroLineSeries.SetValue(Double.MaxValue);
            }

            // Every chart indicator, this one included, is notified only after the points are set,
            // and the reset follows.
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }

            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType valueLabelType)
        {
            aroonOscZeroLineSeries.ConfigValueLabelType(valueLabelType);
        }
        /// <summary>
        /// Used to set the number of time periods used to calculate Aroon-Up and Aroon-Down values.
        /// Parameter is set to 25 by default.
        /// </summary>
        [Description("The number of time periods used to calculate Aroon-Up and Aroon-Down values.")]
        [DefaultValue(25)]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { this.SetValue(PeriodCountProperty, value); }
        }
        /// <summary>
        /// Used to set indicator's line color.
        /// </summary>
        [Description("Gets or sets the color of the Aroon Oscillator line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { this.SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// Used to set indicator's line width.
        /// </summary>
        [Description("Gets or sets the width of the Aroon Oscillator line.")]
        [DefaultValue(2d)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { this.SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// Used to activate or deactivate indicator's clipping outside the segment it is added too.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { this.SetValue(LimitYToStackSegmentProperty, value); }
        }
        #region Dependency properties
        #region PeriodCount
        /// <summary>
        /// Skips until the line exists, so early values are only stored. Values under 1 are reset
        /// to 1, which re-enters this callback and requests one data update; the outer call then
        /// requests another. For example, 0 gives two Update(Data) calls and a PeriodCount of 1.
        /// </summary>
        private static void OnPeriodCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AroonOscillator aroonoscillator = (AroonOscillator)d;

            if (aroonoscillator.aroonOsc == null)
            {
                return;
            }

            if ((int)e.NewValue < 1)
            {
                aroonoscillator.PeriodCount = 1;
            }
            aroonoscillator.Update(IndicatorUpdateFlags.Data);
        }
        #endregion

        #region LineColor
        private static void OnLineColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            AroonOscillator aroonoscillator = (AroonOscillator)obj;

            if (aroonoscillator.aroonOsc == null)
            {
                return;
            }

            // Restyles the line with the current width and the new color and recolors the label
            // before the appearance update.
            aroonoscillator.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(aroonoscillator.aroonOsc, aroonoscillator.LineWidth, (Color)args.NewValue);
                aroonoscillator.aroonOscZeroLineSeries.SetValueLabelStyle((Color)args.NewValue);

                aroonoscillator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion

        #region LineWidth
        private static void OnLineWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            AroonOscillator aroonoscillator = (AroonOscillator)obj;

            if (aroonoscillator.aroonOsc == null)
            {
                return;
            }

            aroonoscillator.Begin_InternalChange(() =>
            {
                // Only the line takes the new width; the label is not resized.
                ChartRoutines.UpdateLineAndPointStyle(aroonoscillator.aroonOsc, (double)args.NewValue, aroonoscillator.LineColor);

                aroonoscillator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion

        #region LimitYToStackSegmentProperty
        private static void OnLimitYToStackSegmentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            AroonOscillator aroonoscillator = (AroonOscillator)obj;

            if (aroonoscillator.aroonOsc == null)
            {
                return;
            }

            aroonoscillator.Begin_InternalChange(() =>
            {
                // Turning clipping on hides the value label, and turning it off shows the label.
                aroonoscillator.aroonOsc.LimitYToStackSegment = (bool)args.NewValue;

                aroonoscillator.aroonOscZeroLineSeries.SetHidden((bool)args.NewValue);

                aroonoscillator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion
        /// <summary>
        /// Store keys associated with the corresponding Dependency properties.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(nameof(PeriodCount), typeof(int), typeof(AroonOscillator),
            new PropertyMetadata(25, new PropertyChangedCallback(OnPeriodCountChanged)));

        /// <summary>
        /// The default color equals the one the constructor assigns, so that assignment changes no
        /// effective value and raises no callback.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(nameof(LineColor), typeof(Color), typeof(AroonOscillator),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorPale, new PropertyChangedCallback(OnLineColorChanged)));

        /// <summary>
        /// The width default of 2 and the clipping default of true match the DefaultValue
        /// attributes.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(nameof(LineWidth), typeof(double), typeof(AroonOscillator),
            new PropertyMetadata(2d, new PropertyChangedCallback(OnLineWidthChanged)));

        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(nameof(LimitYToStackSegment), typeof(bool), typeof(AroonOscillator),
            new PropertyMetadata(true, new PropertyChangedCallback(OnLimitYToStackSegmentChanged)));
        #endregion
    }
}
