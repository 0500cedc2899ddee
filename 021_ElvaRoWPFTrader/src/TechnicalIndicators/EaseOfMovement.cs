using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    // Class definition for segment indicator
    public class EaseOfMovement : SegmentIndicator
    {
        // The default indicated of moving average type
        private const MovingAverageType DefaultMovingAverageType = MovingAverageType.SimpleMovingAverage;
        // Used to create a default title for this indicator
        private const string DefaultTitleString = "EOM";

        // The name of the value which indicates the number of periods used in the calculations within this indicator
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register("PeriodCount", typeof(int), typeof(EaseOfMovement), new PropertyMetadata(14, PeriodCountChanged));

        // The name of the value which indicates the moving average type in this indicator
        public static readonly DependencyProperty MovingAverageTypeProperty = DependencyProperty.Register("MovingAverageType", typeof(MovingAverageType), typeof(EaseOfMovement), new PropertyMetadata(DefaultMovingAverageType, MovingAverageTypeChanged));

        // The name of the value which indicates how much the volume indicator effects this indicators values
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale", typeof(double), typeof(EaseOfMovement), new PropertyMetadata(100000000.0, ScaleChanged));

        // The name of value which indicates the color of the indicator line in this indicator
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(EaseOfMovement), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorPale, LineColorChanged));

        // The name of the value which indicates the width of the indicator line in this indicator
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(EaseOfMovement), new PropertyMetadata(2.0, LineWidthChanged));

        // The name of the value which indicates whether this indicator should be clipped within the limits of the segment axis
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(EaseOfMovement), new PropertyMetadata(true, LimitYToStackSegmentChanged));

        // The point line series containing the actual indicator line
        internal PointLineSeries easeOfMovementLine;

        // The X axis used by this indicator
        internal AxisX axisX;

        // The level indicator used to show the current level of this indicator
        internal ValueLabelLine valueIndicator;

        // The offset of segment indicator in original scale, used when displaying stacked sub segments
        // such as the elements inside a StackedLine or StackedBandIndicator
        internal int EaseOfMovementOffset;

        /// <summary>
        /// The number of time periods in the Ease of Movement calculations, set to 14 periods by default.
        /// </summary>
        [Description("The number of time periods in the Ease of Movement calculations, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get
            {
                return (int)GetValue(PeriodCountProperty);
            }
            set
            {
                SetValue(PeriodCountProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets which moving average is used during the calculations.
        /// </summary>
        [Description("Gets or sets which moving average is used during the calculations.")]
        [DefaultValue(MovingAverageType.SimpleMovingAverage)]
        public MovingAverageType MovingAverageType
        {
            get
            {
                return (MovingAverageType)GetValue(MovingAverageTypeProperty);
            }
            set
            {
                SetValue(MovingAverageTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the width of the Ease of Movement line.
        /// </summary>
        [Description("Gets or sets the width of the Ease of Movement line.")]
        [DefaultValue(typeof(double), "100000000")]
        public double Scale
        {
            get
            {
                return (double)GetValue(ScaleProperty);
            }
            set
            {
                SetValue(ScaleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the Ease of Movement line.
        /// </summary>
        [Description("Gets or sets the color of the Ease of Movement line.")]
        public Color LineColor
        {
            get
            {
                return (Color)GetValue(LineColorProperty);
            }
            set
            {
                SetValue(LineColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the width of the Ease of Movement line.
        /// </summary>
        [Description("Gets or sets the width of the Ease of Movement line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get
            {
                return (double)GetValue(LineWidthProperty);
            }
            set
            {
                SetValue(LineWidthProperty, value);
            }
        }

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get
            {
                return (bool)GetValue(LimitYToStackSegmentProperty);
            }
            set
            {
                SetValue(LimitYToStackSegmentProperty, value);
            }
        }

        // Class constructor
        public EaseOfMovement() : base(null, null)
        {
            // The title is set before Attach, because the series title, the axis title and GetID
            // all read it.
            Title = "EOM";
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        // Adds the segment indicators elements to the chart
        private void AddIndicatorToChart()
        {
            // The line uses the chart's shared X axis and this indicator's own segment axis. axisX
            // must be set before this call, which is why Attach assigns it first.
            easeOfMovementLine = new PointLineSeries(OwnerView, axisX, yAxisSeg);

            easeOfMovementLine.LineStyle.Width = LineWidth;
            easeOfMovementLine.Title.Text = Title;
            // Tag points the series back to this indicator, so code that holds only the series can
            // find its owner.
            easeOfMovementLine.Tag = this;
            OwnerView.PointLineSeries.Add(easeOfMovementLine);
            easeOfMovementLine.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(easeOfMovementLine, LineWidth, LineColor);
            // The segment starts at a fixed 0 to 100 range, whatever the indicator's values are.
            yAxisSeg.SetRange(0d, 100d);
            yAxisSeg.Title.Text = Title;

            // Add a level indicator to the extra X axis to show the indicators current value
            valueIndicator = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            valueIndicator.SetValueLabelStyle(LineColor);
            valueIndicator.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(valueIndicator);

            // Flag that we have created our graphical elements
            IsInitialized = true;
        }

        // Called when the indicator is added to the chart
        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);
            // The shared X axis is only available after base.Attach has linked the chart.
            axisX = OwnerChart.xAxisMain;
            AddIndicatorToChart();
        }

        // Gets the unique ID of this indicator instance
        internal override string GetSeriesTitle(SeriesBaseXY parentSeries)
        {
            // The ID is the title alone, so two instances with the same title return the same ID.
            return Title;
        }

        // Gets the base calculation offset for this indicator
        internal override int GetFirstPointIndex(SeriesBaseXY parentSeries = null)
        {
            return EaseOfMovementOffset;
        }

        // Returns the segment indicators values
        /// <summary>
        /// Returns the Y-values of this indicator series.
        /// </summary>
        /// <returns>Returns the Y values of this indicator series in an array of value updates.</returns>
        public override double[][] GetIndicatorValues()
        {
            // The result holds a single buffer, which is the buffer index that indicators using
            // this one as a source fall back to.
            return new double[][] { easeOfMovementLine.GetYValues() };
        }

        // Calculates the segment indicators core values (XY pairs)
        internal double[] CalculateIndicatorValues(double[] highValues, double[] lowValues, double[] volumeValues)
        {
            // Create a local buffer with values used in calculations
            double[] valueBuffer = highValues;
            int valueCount = valueBuffer.Length;
            // The margin is reset on every calculation, so it stays zero unless a source indicator
            // supplies one.
            indicatorOffset = 0;

            // Check if calculations are made on another indicator
            if (_source != null)
            {
                double[][] indicatorValues = _source.GetIndicatorValues();

                // Check if the source indicators update buffer index has been changed
                if (_seriesIndex < 0 || _seriesIndex + 1 > indicatorValues.Length)
                {
                    _seriesIndex = 0;
                }

                valueBuffer = indicatorValues[_seriesIndex];
                // Taking the source's margin carries its own left shift through, so values
                // computed from an indicator stay aligned with that indicator's points.
                indicatorOffset = _source.indicatorOffset;
            }
            // Calculations are made on the series
            else if (_ohlcField.HasValue)
            {
                OhlcData[] data = OwnerChart.GetCurrentData();

                // Any other field value leaves the buffer as the high values that were passed in.
                // The chosen field replaces only the high input; low and volume always come from
                // the arguments.
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        valueBuffer = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        valueBuffer = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        valueBuffer = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        valueBuffer = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        valueBuffer = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        valueBuffer = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            // Calculate the Ease of Movement function
            double[] valueBufferOut = TechnicalAnalysisRoutines.CalculateEaseOfMovement(valueBuffer, lowValues, volumeValues, PeriodCount, Scale, MovingAverageType);

            // Calculate the original offset of this indicator, used while stacking
            if (valueBufferOut != null)
            {
                // Records how many leading input points produced no output, so UpdateValues can
                // shift the output right by that many X positions. For example, 100 input bars and
                // 87 output values give an offset of 13. valueCount is taken from the high values
                // before any source swap, so the offset is measured against the series length, not
                // the source indicator's length.
                EaseOfMovementOffset = valueCount - valueBufferOut.Length;
            }
            else
            {
                EaseOfMovementOffset = 0;
            }

            return valueBufferOut;
        }

        // Given y values, updates the segment indicators actual values
        internal void UpdateValues(double[] valuesX, double[] valuesY)
        {
            // The old points are always cleared, so null input leaves the line empty instead of
            // keeping stale values.
            easeOfMovementLine.Clear();

            // Check that we have some data that we can use to make calculations
            if (valuesX != null && valuesY != null)
            {
                // Calculate the right X values for the points by taking the new calculated offset into account
                double[] pointsXValues = new double[valuesY.Length];

                // Each output point takes the X the calculation offset plus the source's left
                // margin on, so the first value lines up with the bar it was computed from rather
                // than with the first bar. The loop reads valuesX up to the offsets plus valuesY.Length, so valuesX
                // must be that long.
                for (int i = 0; i < valuesY.Length; i++) pointsXValues[i] = valuesX[i + EaseOfMovementOffset + indicatorOffset];

                // Add all points at once to the segment indicator
                easeOfMovementLine.AddPoints(pointsXValues, valuesY, false);
                // The level label always shows the last computed value. An empty valuesY array
                // would make this index -1.
                valueIndicator.SetValue(valuesY[valuesY.Length - 1]);
            }
            else
            {
                // With no data, the label is given double.MaxValue instead of a real level.
                valueIndicator.SetValue(double.MaxValue);
            }

            // Update the main chart in case this indicator is used as a source indicator
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                // Every chart indicator is offered this one as a possible source, so indicators
                // built on it can recalculate after its values change.
                indicator.SignalDataChange(this);
            }

            // Notify the chart that conversion of world to screen coordinates necessary
            PerformReset();
        }

        // Removes this indicator from the chart
        internal override void OnRemove()
        {
            // The series is removed from the view before it is disposed, so the view no longer
            // holds a disposed series.
            OwnerView.PointLineSeries.Remove(easeOfMovementLine);
            easeOfMovementLine.Dispose();
            valueIndicator.Close();
            // Base cleanup runs last, after this indicator's own elements have been released.
            base.OnRemove();
        }

        // Sets the style of the value indicator related to this indicator
        internal override void SetValueLabelStyle(ValueLabelType valueIndicatorType)
        {
            valueIndicator.ConfigValueLabelType(valueIndicatorType);
        }

        #region DependencyValues

        // Called when the value in PeriodCount has been changed
        private static void PeriodCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EaseOfMovement indicator = (EaseOfMovement)d;

            // Property changes made before Attach creates the line return here without triggering
            // an update. The constructor's assignments also pass through this path.
            if (indicator.easeOfMovementLine == null) return;

            // Limit PeriodCount value to the minimum of 1
            if ((int)e.NewValue < 1)
            {
                // Setting the property again re-enters this handler with the value 1, which passes
                // the check. Both calls then request a data update.
                indicator.PeriodCount = 1;
            }

            // Notify the chart that the indicator values need to be updated
            indicator.Update(IndicatorUpdateFlags.Data);
        }

        // Called when the value in MovingAverageType has been changed
        private static void MovingAverageTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EaseOfMovement indicator = (EaseOfMovement)d;

            if (indicator.easeOfMovementLine == null) return;

            // Notify the chart that the indicator values need to be updated
            indicator.Update(IndicatorUpdateFlags.Data);
        }

        // Called when the value in Scale has been changed
        private static void ScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EaseOfMovement indicator = (EaseOfMovement)d;

            if (indicator.easeOfMovementLine == null) return;

            // Notify the chart that the indicator values need to be updated
            indicator.Update(IndicatorUpdateFlags.Data);
        }

        // Called when the value in LineColor has been changed
        private static void LineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EaseOfMovement indicator = (EaseOfMovement)d;

            if (indicator.easeOfMovementLine == null) return;

            // The style change is wrapped in an action and passed to UpdateOnce instead of being
            // applied directly.
            Action updateStyle = () =>
            {
                // Update the line style related to this indicator with the new line color
                ChartRoutines.UpdateLineAndPointStyle(indicator.easeOfMovementLine, indicator.LineWidth, (Color)e.NewValue);
                indicator.valueIndicator.SetValueLabelStyle((Color)e.NewValue);

                // Notify the chart that the indicator appearance need to be updated
                indicator.Update(IndicatorUpdateFlags.Appearance);
            };

            indicator.Begin_InternalChange(updateStyle);
        }

        // Called when the value in LineWidth has been changed
        private static void LineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EaseOfMovement indicator = (EaseOfMovement)d;

            if (indicator.easeOfMovementLine == null) return;

            Action updateStyle = () =>
            {
                // Update the line style related to this indicator with the new line width
                ChartRoutines.UpdateLineAndPointStyle(indicator.easeOfMovementLine, (double)e.NewValue, indicator.LineColor);
                // Notify the chart that the indicator appearance need to be updated
                indicator.Update(IndicatorUpdateFlags.Appearance);
            };

            indicator.Begin_InternalChange(updateStyle);
        }

        // Called when the value in LimitYToStackSegment has been changed
        private static void LimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EaseOfMovement indicator = (EaseOfMovement)d;

            if (indicator.easeOfMovementLine == null) return;

            Action updateStyle = () =>
            {
                // Update the clipping of the line and the value indicator related to this indicator
                indicator.easeOfMovementLine.LimitYToStackSegment = (bool)e.NewValue;
                indicator.valueIndicator.SetHidden((bool)e.NewValue);

                // Notify the chart that the indicator appearance need to be updated
                indicator.Update(IndicatorUpdateFlags.Appearance);
            };

            indicator.Begin_InternalChange(updateStyle);
        }

        #endregion
    }
}
