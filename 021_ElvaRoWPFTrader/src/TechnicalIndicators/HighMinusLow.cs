using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// High Minus Low technical indicator.
    /// </summary>
    public class HighMinusLow : SegmentIndicator
    {
        #region fields

        internal PointLineSeries lineSeries;
        private const string Abbreviation = "HML";

        internal AxisX XAxis; //x values accessor axis for the indicator
        internal ValueLabelLine valueLabel; //Indicator dedicated X value label axis
        internal int leftOutValueCount; //amount of historical values that is left out of the indicator values

        #endregion fields

        #region constructor

        ///<summary>
        /// Creates a new instance of the <see cref="ElvaRo.WPF.Trader.TechnicalIndicators.HighMinusLow"/> class.
        /// </summary>
        public HighMinusLow()
            : base(null, null)
        {
            Title = "Hi-Lo";
            LineColor = Definitions.AppearanceSettings.IndicatorCyan;
        }

        #endregion constructor

        #region methods

        private void CreateSeries()
        {
            lineSeries = new PointLineSeries(OwnerView, XAxis, yAxisSeg);
            lineSeries.LineStyle.Width = LineWidth;
            lineSeries.Title.Text = Title;
            lineSeries.Tag = this;
            OwnerView.PointLineSeries.Add(lineSeries);

            lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(lineSeries, LineWidth, LineColor);

            // A starting range of 0 to 100 is applied when the series is created.
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;

            valueLabel = new ValueLabelLine(OwnerChart, XAxis, yAxisSeg);
            valueLabel.SetValueLabelStyle(LineColor);
            valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(valueLabel);

            // This is set last, only after the series and the value label are registered with the
            // chart.
            IsInitialized = true;
        }

        ///<summary>
        /// Called when indicator is added to a stack segment
        ///</summary>
        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);
            // XAxis must be set before CreateSeries, which uses it for both the series and the
            // value label.
            XAxis = OwnerChart.xAxisMain;

            CreateSeries();
        }

        ///<summary>
        /// Called when indicator is cleared or removed from all the stack segments
        ///</summary>
        internal override void OnRemove()
        {
            // The series and the label are removed before base.DetachFromChart, because View and
            // Chart are read here and may not be reachable once the base has detached.
            OwnerView.PointLineSeries.Remove(lineSeries);
            lineSeries.Dispose();

            valueLabel.Close();

            base.OnRemove();
        }

        ///<inheritdoc/>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }

        ///<inheritdoc/>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return leftOutValueCount;
        }

        ///<summary>
        /// Gets the values of the indicator's data series as an array of arrays.
        ///</summary>
        public override double[][] GetIndicatorValues()
        {
            return new[] { lineSeries.GetYValues() };
        }

        ///<summary>
        /// Function to calculate indicator values.
        ///</summary>
        internal double[] CalculateValues(double[] highValues, double[] lowValues)
        {
            double[] values = highValues;

            int valueCount = values.Length;
            // The offset is reset on every calculation and is only set again when an indicator is
            // the source. A price field or the raw high values therefore always plot with no added
            // offset.
            indicatorOffset = 0;

            if (_source != null)
            {
                double[][] indicatorValues = _source.GetIndicatorValues();
                // An index outside the source's value arrays falls back to 0 and is written back,
                // so the stored setting is corrected as well as the read.
                if (_seriesIndex < 0 || _seriesIndex + 1 > indicatorValues.Length)
                {
                    _seriesIndex = 0; //value out of range, default to the first one of the available values
                }
                values = indicatorValues[_seriesIndex];

                // The source's offset is inherited so that indicators chained on indicators add up
                // their shifts along the chain.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                OhlcData[] ohlcData = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;
                }
            }

            // Only the high side can be swapped for another source. The low side always comes from
            // lowValues, so the two arrays are subtracted by position and assume the same
            // alignment.
            double[] result = TechnicalAnalysisRoutines.CalculateHighMinusLow(values, lowValues);
            if (result != null)
            {
                // The left-out count is measured against the length of highValues taken on entry,
                // not against the source actually used. For 100 input values and 95 results it
                // becomes 5, and SetValues uses it as the x shift.
                leftOutValueCount = valueCount - result.Length;
            }
            else
            {
                // A null result counts as nothing left out, so a later SetValues call does not
                // shift by a count from an earlier calculation.
                leftOutValueCount = 0;
            }

            return result;
        }

        ///<summary>
        /// Adds the given indicator data to the indicator series and x-axis.
        ///</summary>
        internal void SetValues(double[] xIndices, double[] values)
        {
            lineSeries.Clear();
            if (xIndices != null && values != null)
            {
                var xValues = new double[values.Length];
                for (var i = 0; i < values.Length; i++)
                {
                    // Each point is shifted right by the values the calculation dropped and by the
                    // source indicator's own offset, so the line stays aligned with the bars it
                    // was computed from. With xIndices[0] = 0, leftOutValueCount = 3 and
                    // SourceOffset = 2, the first point lands at x = 5.
                    xValues[i] = xIndices[i] + leftOutValueCount + indicatorOffset;
                }
                lineSeries.AddPoints(xValues, values, false);

                // The label shows the last calculated value. This needs values to hold at least
                // one entry, and xIndices to be at least as long as values.
                valueLabel.SetValue(values[values.Length - 1]);
            }
            else
            {
                // With no data, the label gets double.MaxValue in place of a real last value.
                valueLabel.SetValue(double.MaxValue);
            }

            // Every indicator on the chart is told about the change, so indicators using this one
            // as their source can recalculate from the new series.
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }
            PerformReset();
        }

        ///<inheritdoc/>
        internal override void SetValueLabelStyle(ValueLabelType labelType)
        {
            valueLabel.ConfigValueLabelType(labelType);
        }

        #endregion methods

        #region DependencyProperties

        /// <summary>
        /// Line color of the indicator. Only used when indicator is shown as line in the chart.
        /// </summary>
        [Description("Gets or sets the color of the High Minus Low line.")]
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
        ///<summary>
        /// Identifies the <see cref="LineColor"/> dependency property.
        ///</summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            "LineColor",
            typeof(Color),
            typeof(HighMinusLow),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, (d, e) =>
            {
                var c = (HighMinusLow)d;
                // Changes made before AttachToChart have no series to update. They are picked up
                // when CreateSeries reads the property values.
                if (c.lineSeries == null) { return; }

                c.Begin_InternalChange(() =>
                {
                    ChartRoutines.UpdateLineAndPointStyle(c.lineSeries, c.LineWidth, (Color)e.NewValue);
                    c.valueLabel.SetValueLabelStyle((Color)e.NewValue);
                    c.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// Line width of the indicator. Only used when indicator is shown as line in the chart.
        /// </summary>
        [Description("Gets or sets the width of the High Minus Low line.")]
        [DefaultValue(2.0)]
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
        /// Identifies the <see cref="LineWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "LineWidth",
            typeof(double),
            typeof(HighMinusLow),
            new PropertyMetadata(2.0, (d, e) =>
            {
                var c = (HighMinusLow)d;
                if (c.lineSeries == null) { return; }

                c.Begin_InternalChange(() =>
                {
                    ChartRoutines.UpdateLineAndPointStyle(c.lineSeries, (double)e.NewValue, c.LineColor);
                    c.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// Boolean value on whether to clip the vertical axis range to the range of the chart segment the indicator 
        /// belongs to or to be based on all the indicator data.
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
        /// <summary>
        /// Identifies the <see cref="LimitYToStackSegment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
            "LimitYToStackSegment",
            typeof(bool),
            typeof(HighMinusLow),
            new PropertyMetadata(true, (d, e) =>
            {
                var c = (HighMinusLow)d;
                if (c.lineSeries == null) { return; }

                c.Begin_InternalChange(() =>
                {
                    c.lineSeries.LimitYToStackSegment = (bool)e.NewValue;
                    c.valueLabel.SetHidden((bool)e.NewValue);
                    c.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        #endregion DependencyProperties
    }
}
