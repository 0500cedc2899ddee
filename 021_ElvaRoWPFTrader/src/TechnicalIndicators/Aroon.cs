/*
 * Draws the Aroon indicator as two lines, Up and Down, in its own chart segment whose Y axis is
 * fixed at 0 to 100. Each line has a value label line showing its latest value. Once the indicator
 * is added to a chart, CompleteWithChart takes the main X axis and builds the series and labels;
 * until then the property callbacks return early. CalculateIndicatorValues picks the input, runs
 * the Aroon routine and records in indexOffset how many leading bars have no output. Paint places
 * the results on X positions shifted by that offset, notifies the chart's indicators and resets,
 * while OnRemove tears down what CreateRendering built.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Trader.Routines;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;
using System.ComponentModel;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Provides additional graphic setting options for Aroon.
    /// </summary>
    public class Aroon : SegmentIndicator
    {
        /// <summary>
        /// Up and Down lines; null until CreateRendering runs, and the property callbacks test them
        /// to skip work before the indicator is on a chart.
        /// </summary>
        internal PointLineSeries aroonUp;
        internal PointLineSeries aroonDown;
        /// <summary>
        /// Main X axis of the owning chart, assigned in CompleteWithChart and shared by both lines
        /// and both value labels.
        /// </summary>
        internal AxisX axisX;
        /// <summary>
        /// Label lines marking the last Up and Down values; they are added to the chart's
        /// volumeGridLines and hidden while LimitYToStackSegment is true.
        /// </summary>
        internal ValueLabelLine aroonUpZeroLineSeries;
        internal ValueLabelLine aroonDownZeroLineSeries;
        /// <summary>
        /// Number of leading input bars with no Aroon output, computed as input length minus output
        /// length; Paint and GetFirstPointIndex use it to line the points up with the X values.
        /// </summary>
        internal int indexOffset;

        private const string name = "Aroon";

        /// <summary>
        /// Indicator constructor. After creating an Indicator it still has to be added to the TradingChart with the AddIndicator method.
        /// </summary>
        public Aroon()
            : base(null, null)
        {
            Title = "Aroon";
            // Both colors equal the registered defaults and are kept as local values;
            // CreateRendering applies them to the lines and labels.
            AroonUpLineColor = Definitions.AppearanceSettings.IndicatorOrange;
            AroonDownLineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }

        /// <summary>
        /// Builds both lines on the owner view, styles them from the current properties, fixes the
        /// segment's Y axis and adds the two value labels to the chart. axisX and yAxisSeg must
        /// already be set, and the indicator is marked initialized only at the end.
        /// </summary>
        private void CreateRendering()
        {
            aroonUp = new PointLineSeries(OwnerView, axisX, yAxisSeg);
            aroonUp.LineStyle.Width = LineWidth;
            aroonUp.Title.Text = "Aroon Up";
            aroonUp.Tag = this;
            OwnerView.PointLineSeries.Add(aroonUp);

            aroonDown = new PointLineSeries(OwnerView, axisX, yAxisSeg);
            aroonDown.LineStyle.Width = LineWidth;
            aroonDown.Title.Text = "Aroon Down";
            aroonDown.Tag = this;
            OwnerView.PointLineSeries.Add(aroonDown);

            aroonUp.LimitYToStackSegment = aroonDown.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(aroonUp, LineWidth, AroonUpLineColor);
            ChartRoutines.UpdateLineAndPointStyle(aroonDown, LineWidth, AroonDownLineColor);

            // The axis is fixed to the 0 to 100 range of Aroon values instead of being fitted to
            // the data.
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;

            aroonUpZeroLineSeries = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            aroonUpZeroLineSeries.SetValueLabelStyle(AroonUpLineColor);
            // Labels are hidden while the lines are clipped to their segment and shown when
            // clipping is off.
            aroonUpZeroLineSeries.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(aroonUpZeroLineSeries);

            aroonDownZeroLineSeries = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            aroonDownZeroLineSeries.SetValueLabelStyle(AroonDownLineColor);
            aroonDownZeroLineSeries.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(aroonDownZeroLineSeries);

            IsInitialized = true;
        }

        /// <summary>
        /// axisX has to be assigned before CreateRendering, because the series and label lines are
        /// constructed with it.
        /// </summary>
        internal override void CompleteWithChart(TradingChart owner)
        {
            base.CompleteWithChart(owner);

            axisX = OwnerChart.xAxisMain;

            CreateRendering();
        }

        /// <summary>
        /// Reverses CreateRendering: both lines leave the view and are disposed, both label lines
        /// are closed, and the base removal runs last.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.PointLineSeries.Remove(aroonUp);
            aroonUp.Dispose();

            OwnerView.PointLineSeries.Remove(aroonDown);
            aroonDown.Dispose();

            aroonUpZeroLineSeries.Close();
            aroonDownZeroLineSeries.Close();

            base.OnRemove();
        }

        /// <summary>
        /// Maps a series to its legend text; any series other than the two lines falls back to the
        /// indicator Title.
        /// </summary>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            if (series == aroonUp)
            {
                return "Aroon Up";
            }
            else if (series == aroonDown)
            {
                return "Aroon Down";
            }

            return Title;
        }

        /// <summary>
        /// Both lines share one offset, so the series argument is ignored.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return indexOffset;
        }

        /// <summary>
        /// Used to get the indicator values. Indicator can have multiple value series.
        /// Index 0: Up line values.
        /// Index 1: Down line values.
        /// </summary>
        /// <returns>Indicator values in double[][].</returns>
        public override double[][] GetIndicatorValues()
        {
            // Reads the Y values currently plotted, so the result reflects the last Paint; an
            // indicator using this one as its _source picks index 0 or 1 from here.
            return new double[][] { aroonUp.GetYValues(), aroonDown.GetYValues() };
        }

        /// <summary>
        /// aroonUpValues is the default input and sets the length indexOffset is measured against,
        /// so it must be non-null. The input is swapped for the source indicator's series when
        /// _source is set, or for an OHLC column of the chart data when _ohlcField is set. old is
        /// passed straight to the Aroon routine.
        /// </summary>
        internal void CalculateIndicatorValues(double[] aroonUpValues, double[] aroonDownValues, int old, out double[] aroonUpOut, out double[] aroonDownOut)
        {
            double[] values = aroonUpValues;
            // Taken before the input may be swapped, so indexOffset is measured against
            // aroonUpValues even when another series is used.
            int valueCount = values.Length;

            // Reset on each run so an earlier source's shift is not kept; only the _source branch
            // sets it again.
            indicatorOffset = 0;

            if (_source != null)
            {
                double[][] tempValues = _source.GetIndicatorValues();

                // An out-of-range series index falls back to 0. Example: a source with two series
                // and _seriesIndex 2 gives 2 + 1 > 2, so series 0 is read.
                if (_seriesIndex < 0 || _seriesIndex + 1 > tempValues.Length)
                {
                    _seriesIndex = 0;
                }

                values = tempValues[_seriesIndex];
                // Inherited so that Paint shifts these points by the amount the source's own
                // output was already shifted.
                indicatorOffset = _source.indicatorOffset;
            }
            else
            {
                if (_ohlcField != null)
                {
                    OhlcData[] data = OwnerChart.GetCurrentData();

                    if (_ohlcField != null)
                    {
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
                            // Any other field leaves values as aroonUpValues.
                            default:
                                break;
                        }
                    }
                }
            }

            TechnicalAnalysisRoutines.CalculateAroon(values, aroonDownValues, old, out aroonUpOut, out aroonDownOut);

            if (aroonUpOut != null)
            {
                // Example: 100 input values and 75 outputs give indexOffset 25, which leaves 25
                // leading bars undrawn.
                indexOffset = valueCount - aroonUpOut.Length;
            }
            else
            {
                indexOffset = 0;
            }
        }

        /// <summary>
        /// Clears and redraws both lines. Expects xValues to have the offsets plus as many entries as
        /// aroonUpYValues.
        /// </summary>
        internal void Paint(double[] xValues, double[] aroonUpYValues, double[] aroonDownYValues)
        {
            // Both lines are cleared first, so a null argument leaves the chart with no Aroon
            // lines.
            aroonUp.Clear();
            aroonDown.Clear();

            if (xValues != null && aroonUpYValues != null && aroonDownYValues != null)
            {
                // One X array serves both lines and is sized from the Up values, so the Down
                // values are paired with X positions counted from the Up length.
                double[] aroonUpXValues = new double[aroonUpYValues.Length];

                for (int i = 0; i < aroonUpYValues.Length; i++)
                {
                    // Each point takes the X the warm-up length plus any inherited shift further on.
                    // Example: indexOffset 24, timePeriodsOffset 0 gives value 0 the X of xValues[24].
                    aroonUpXValues[i] = xValues[i + indexOffset + indicatorOffset];
                }

                aroonUp.AddPoints(aroonUpXValues, aroonUpYValues, false);
                aroonDown.AddPoints(aroonUpXValues, aroonDownYValues, false);
                // The labels take the last element, so the arrays must be non-empty; with length 0
                // the index is -1 and an IndexOutOfRangeException is thrown.
                aroonUpZeroLineSeries.SetValue(aroonUpYValues[aroonUpYValues.Length - 1]);
                aroonDownZeroLineSeries.SetValue(aroonDownYValues[aroonDownYValues.Length - 1]);
            }
            else
            {
                // Without data, both labels are given Double.MaxValue instead of a data value.
                aroonUpZeroLineSeries.SetValue(Double.MaxValue);
                aroonDownZeroLineSeries.SetValue(Double.MaxValue);
            }

            // Every indicator on the chart, this one included, is told about the change only after
            // the new points are in place.
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }

            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType valueLabelType)
        {
            aroonUpZeroLineSeries.ConfigValueLabelType(valueLabelType);
            aroonDownZeroLineSeries.ConfigValueLabelType(valueLabelType);
        }
        /// <summary>
        /// Used to set indicator's periods for.
        /// </summary>
        [Description("The number of time periods used to calculate Aroon indicator, set to 25 periods by default.")]
        [DefaultValue(25)]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { this.SetValue(PeriodCountProperty, value); }
        }
        /// <summary>
        /// Used to set indicator's line color.
        /// </summary>
        [Description("Gets or sets the color of the Aroon Up line.")]
        public Color AroonUpLineColor
        {
            get { return (Color)GetValue(AroonUpLineColorProperty); }
            set { this.SetValue(AroonUpLineColorProperty, value); }
        }
        /// <summary>
        /// Used to set indicator's down line color.
        /// </summary>
        [Description("Gets or sets the color of the Aroon Down line.")]
        public Color AroonDownLineColor
        {
            get { return (Color)GetValue(AroonDownLineColorProperty); }
            set { this.SetValue(AroonDownLineColorProperty, value); }
        }
        /// <summary>
        /// Used to set indicator's line width.
        /// </summary>
        [Description("Gets or sets the width of the Aroon lines.")]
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
        /// Returns while the lines are missing, so a value set before the indicator joins a chart
        /// is only stored. Values below 1 are replaced by 1. That assignment re-enters this
        /// callback, which requests a data update, and the outer call then requests another; for
        /// example, 0 ends as 1 after two Update(Data) calls.
        /// </summary>
        private static void OnPeriodCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Aroon aroon = (Aroon)d;

            if (aroon.aroonUp == null || aroon.aroonDown == null)
            {
                return;
            }

            if ((int)e.NewValue < 1)
            {
                aroon.PeriodCount = 1;
            }
            aroon.Update(IndicatorUpdateFlags.Data);
        }
        #endregion

        #region AroonUpLineColor
        private static void OnAroonUpLineColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Aroon aroon = (Aroon)obj;

            if (aroon.aroonUp == null)
            {
                return;
            }
            // Restyles the Up line with the current width and the new color and recolors its
            // label, then requests an appearance update, all inside Begin_InternalChange.
            aroon.Begin_InternalChange(() =>
           {
               ChartRoutines.UpdateLineAndPointStyle(aroon.aroonUp, aroon.LineWidth, (Color)args.NewValue);
               aroon.aroonUpZeroLineSeries.SetValueLabelStyle((Color)args.NewValue);

               aroon.Update(IndicatorUpdateFlags.Appearance);
           });
        }
        #endregion

        #region AroonDownLineColor
        private static void OnAroonDownLineColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Aroon aroon = (Aroon)obj;

            if (aroon.aroonDown == null)
            {
                return;
            }

            aroon.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(aroon.aroonDown, aroon.LineWidth, (Color)args.NewValue);
                aroon.aroonDownZeroLineSeries.SetValueLabelStyle((Color)args.NewValue);

                aroon.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion
 
        #region lineWidthProperty
        private static void OnLineWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Aroon aroon = (Aroon)obj;

            if (aroon.aroonUp == null || aroon.aroonDown == null)
            {
                return;
            }

            aroon.Begin_InternalChange(() =>
            {
                // Width affects only the two lines, not the labels; each line keeps its current
                // color.
                ChartRoutines.UpdateLineAndPointStyle(aroon.aroonUp, (double)args.NewValue, aroon.AroonUpLineColor);
                ChartRoutines.UpdateLineAndPointStyle(aroon.aroonDown, (double)args.NewValue, aroon.AroonDownLineColor);

                aroon.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion

        #region LimitYToStackSegmentProperty
        private static void OnLimitYToStackSegmentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Aroon aroon = (Aroon)obj;

            if (aroon.aroonUp == null || aroon.aroonDown == null)
            {
                return;
            }

            aroon.Begin_InternalChange(() =>
            {
                // Clipping and label visibility change together: with clipping on, both labels are
                // hidden.
                aroon.aroonUp.LimitYToStackSegment = (bool)args.NewValue;
                aroon.aroonDown.LimitYToStackSegment = (bool)args.NewValue;

                aroon.aroonUpZeroLineSeries.SetHidden((bool)args.NewValue);
                aroon.aroonDownZeroLineSeries.SetHidden((bool)args.NewValue);

                aroon.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion
        /// <summary>
        /// Store keys associated with the corresponding Dependency properties.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(nameof(PeriodCount), typeof(int), typeof(Aroon),
            new PropertyMetadata(25, new PropertyChangedCallback(OnPeriodCountChanged)));

        /// <summary>
        /// Color defaults equal what the constructor assigns, so those assignments change no
        /// effective value and raise no callback.
        /// </summary>
        public static readonly DependencyProperty AroonUpLineColorProperty = DependencyProperty.Register(nameof(AroonUpLineColor), typeof(Color), typeof(Aroon),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorOrange, new PropertyChangedCallback(OnAroonUpLineColorChanged)));

        public static readonly DependencyProperty AroonDownLineColorProperty = DependencyProperty.Register(nameof(AroonDownLineColor), typeof(Color), typeof(Aroon),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorBlue, new PropertyChangedCallback(OnAroonDownLineColorChanged)));

        /// <summary>
        /// The width default of 2 and the clipping default of true match the DefaultValue
        /// attributes on the properties.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(nameof(LineWidth), typeof(double), typeof(Aroon),
            new PropertyMetadata(2d, new PropertyChangedCallback(OnLineWidthChanged)));

        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(nameof(LimitYToStackSegment), typeof(bool), typeof(Aroon),
            new PropertyMetadata(true, new PropertyChangedCallback(OnLimitYToStackSegmentChanged)));
        #endregion
    }
}
