/*
 * Computes and draws the Elder-Ray Index as two point-line series, bull power and bear power, in a
 * chart segment, each paired with a value-label line that shows its latest value. The
 * dependency-property callbacks do nothing until the series exist, so values set early are simply
 * stored and picked up later by CreateSeries. CompleteWithChart takes the chart's main X axis and
 * builds the series and label lines, and OnRemove tears them down again. Calculate chooses the
 * input (a chained indicator's output, an OHLC field, or the passed values) and records
 * dataOffset. SetData then uses dataOffset and indicatorOffset, so it must run after Calculate.
 */
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Creates a two line indicator to help identify market sentiment and potential market turning points using the Elder-Ray Index.
    /// </summary>
    public class ElderRayIndex : SegmentIndicator
    {

        /// <summary>
        /// Identifies the <see cref="PeriodCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(
            lhjoe.olsmo(33514), typeof(int), typeof(ElderRayIndex), new PropertyMetadata(13, (o, e) =>
            {
                // The early return covers both series, so a value set before the indicator joins a
                // chart is only stored and no update is requested.
                ElderRayIndex t = ((ElderRayIndex)o);
                if (t.bullSeries == null || t.bearSeries == null)
                    return;
                // Values below 1 are raised to 1. For example, setting 0 stores 0, then this
                // assignment re-enters the callback with 1, which passes the check and requests a
                // data update. The outer call then requests one as well.
                if ((int)e.NewValue < 1)
                    t.PeriodCount = 1;
                t.Update(IndicatorUpdateFlags.Data);

            }));

        /// <summary>
        /// Identifies the <see cref="MovingAverageType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MovingAverageTypeProperty = DependencyProperty.Register(
            lhjoe.olsmo(33541), typeof(MovingAverageType), typeof(ElderRayIndex), new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, (o, e) =>
            {
                // Changing the moving average type keeps the stored period and only triggers a
                // data update once both series exist.
                ElderRayIndex t = ((ElderRayIndex)o);
                if (t.bullSeries == null || t.bearSeries == null)
                    return;
                t.Update(IndicatorUpdateFlags.Data);
            }));

        /// <summary>
        /// Identifies the <see cref="BullLineColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BullLineColorProperty =
            DependencyProperty.Register(lhjoe.olsmo(33559), typeof(Color), typeof(ElderRayIndex), new PropertyMetadata(Definitions.AppearanceSettings.UpperLine, (o, e) =>
            {
                ElderRayIndex t = (ElderRayIndex)o;
                // Only bullSeries is checked, but bullTrendLine is created in the same
                // CreateSeries call, so both are in place together.
                if (t.bullSeries == null)
                    return;
                t.Begin_InternalChange(() =>
                {
                    // The new color restyles the series at the current LineWidth and also restyles
                    // the matching value label, so line and label stay the same color.
                    ChartRoutines.UpdateLineAndPointStyle(t.bullSeries, t.LineWidth, (Color)e.NewValue);
                    t.bullTrendLine.SetValueLabelStyle((Color)e.NewValue);
                    t.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// Identifies the <see cref="BearLineColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BearLineColorProperty =
            DependencyProperty.Register(lhjoe.olsmo(33573), typeof(Color), typeof(ElderRayIndex), new PropertyMetadata(Definitions.AppearanceSettings.LowerLine, (o, e) =>
            {
                ElderRayIndex t = (ElderRayIndex)o;
                // Mirrors the bull color callback, with bearSeries and bearTrendLine.
                if (t.bearSeries == null)
                    return;
                t.Begin_InternalChange(() =>
                {
                    ChartRoutines.UpdateLineAndPointStyle(t.bearSeries, t.LineWidth, (Color)e.NewValue);
                    t.bearTrendLine.SetValueLabelStyle((Color)e.NewValue);
                    t.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// Identifies the <see cref="LineWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register(lhjoe.olsmo(33595), typeof(double), typeof(ElderRayIndex), new PropertyMetadata(2.0, (o, e) =>
            {
                ElderRayIndex t = (ElderRayIndex)o;
                if (t.bullSeries == null || t.bearSeries == null)
                    return;
                t.Begin_InternalChange(() =>
                {
                    // UpdateLineAndPointStyle takes width and color together, so a width change
                    // reapplies each series' current color along with the new width.
                    ChartRoutines.UpdateLineAndPointStyle(t.bullSeries, (double)e.NewValue, t.BullLineColor);
                    ChartRoutines.UpdateLineAndPointStyle(t.bearSeries, (double)e.NewValue, t.BearLineColor);
                    t.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// Identifies the <see cref="LimitYToStackSegment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register(lhjoe.olsmo(33613), typeof(bool), typeof(ElderRayIndex), new PropertyMetadata(true, (o, e) =>
            {
                ElderRayIndex t = (ElderRayIndex)o;
                if (t.bullSeries == null || t.bearSeries == null)
                    return;

                t.Begin_InternalChange(() =>
                {
                    // When the series are clipped to their stack segment, both value-label lines
                    // are hidden. Turning clipping off shows them again.
                    t.bullSeries.LimitYToStackSegment = (bool)e.NewValue;
                    t.bearSeries.LimitYToStackSegment = (bool)e.NewValue;
                    t.bullTrendLine.SetHidden((bool)e.NewValue);
                    t.bearTrendLine.SetHidden((bool)e.NewValue);

                    t.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// Both series, the X axis and the label lines are null until CreateSeries runs, and the
        /// property callbacks test the series for null to detect that state.
        /// </summary>
        internal PointLineSeries bullSeries;
        internal PointLineSeries bearSeries;
        internal AxisX xAxis;
        internal ValueLabelLine bullTrendLine;
        internal ValueLabelLine bearTrendLine;
        /// <summary>
        /// The number of leading input bars that have no bull/bear value. Calculate sets it and
        /// SetData and GetFirstPointIndex read it.
        /// </summary>
        internal int dataOffset;

        private const string DefaultTitle = "Elder-Ray Index";
        private const MovingAverageType DefaultMovingAverageType = MovingAverageType.ExponentialMovingAverage;

        /// <summary>
        /// Initializes a new <see cref="ElderRayIndex"/> instance.
        /// </summary>
        public ElderRayIndex()
            : base(null, null)
        {
            // The colors set here reach their callbacks while bullSeries and bearSeries are still
            // null, so the callbacks only store the values.
            this.Title = lhjoe.olsmo(33338);
            BullLineColor = Definitions.AppearanceSettings.UpperLine;
            BearLineColor = Definitions.AppearanceSettings.LowerLine;
        }

        /// <summary>
        /// Requires OwnerView, yAxisSeg and xAxis to be set, which is why CompleteWithChart assigns
        /// xAxis before calling it.
        /// </summary>
        private void CreateSeries()
        {
            bullSeries = new PointLineSeries(OwnerView, xAxis, yAxisSeg)
            {
                LineStyle =
                {
                    Width = LineWidth
                },
                Title =
                {
                    Text = lhjoe.olsmo(33347)
                },
                Tag = this
            };

            OwnerView.PointLineSeries.Add(bullSeries);

            bearSeries = new PointLineSeries(OwnerView, xAxis, yAxisSeg)
            {
                LineStyle =
                {
                    Width = LineWidth
                },
                Title =
                {
                    Text = lhjoe.olsmo(33364)
                },
                Tag = this
            };

            OwnerView.PointLineSeries.Add(bearSeries);

            // The property callbacks were skipped while the series were null, so the current
            // clipping flag, width and colors are applied here directly.
            bullSeries.LimitYToStackSegment = bearSeries.LimitYToStackSegment = LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(bullSeries, LineWidth, BullLineColor);
            ChartRoutines.UpdateLineAndPointStyle(bearSeries, LineWidth, BearLineColor);

            // The segment's Y axis starts with a fixed range of 0 to 100 and takes the indicator
            // title as its axis title.
            yAxisSeg.SetRange(0, 100);

            yAxisSeg.Title.Text = Title;

            bullTrendLine = new ValueLabelLine(OwnerChart, xAxis, yAxisSeg);
            bullTrendLine.SetValueLabelStyle(BullLineColor);
            // Uses the same rule as the LimitYToStackSegment callback: label lines are hidden
            // while the series are clipped.
            bullTrendLine.SetHidden(LimitYToStackSegment);
            // Each label line is registered in the chart's volumeGridLines collection once it is
            // styled.
            OwnerChart.volumeGridLines.Add(bullTrendLine);


            bearTrendLine = new ValueLabelLine(OwnerChart, xAxis, yAxisSeg);
            bearTrendLine.SetValueLabelStyle(BearLineColor);
            bearTrendLine.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(bearTrendLine);

            // The indicator is flagged initialized only after both series and both label lines
            // exist.
            IsInitialized = true;
        }

        /// <summary>
        /// Gets or sets the number of time periods used to calculate the Elder-Ray Index,
        /// set to 13 periods by default.
        /// </summary>
        [Description("The number of time periods used to calculate the Elder-Ray Index, set to 13 periods by default.")]
        [DefaultValue(typeof(int), "13")]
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
        /// Gets or sets which <see cref="MovingAverageType"/> is used during Elder-Ray Index calculations.
        /// </summary>
        [Description("Gets or sets which moving average is used during Elder-Ray Index calculations.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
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
        /// Gets or sets the color of the Bull Power line.
        /// </summary>
        [Description("Gets or sets the color of the Bull Power line.")]
        public Color BullLineColor
        {
            get
            {
                return (Color)GetValue(BullLineColorProperty);
            }
            set
            {
                SetValue(BullLineColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the Bear Power line.
        /// </summary>
        [Description("Gets or sets the color of the Bear Power line.")]
        public Color BearLineColor
        {
            get
            {
                return (Color)GetValue(BearLineColorProperty);
            }
            set
            {
                SetValue(BearLineColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the width of the indicator lines.
        /// </summary>
        [Description("Gets or sets the width of the indicator lines.")]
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
        /// Gets or sets whether the indicator should be clipped outside the segment it belongs to
        /// or should it be displayed separately for each segment. True by default.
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

        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);
            // xAxis has to be assigned before CreateSeries, because both series and both label
            // lines are constructed against it.
            xAxis = OwnerChart.xAxisMain;
            CreateSeries();
        }

        /// <summary>
        /// Everything CreateSeries added is removed and disposed before the base detaches. It
        /// assumes the series were created, so it must follow CompleteWithChart.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.PointLineSeries.Remove(bullSeries);
            // OnRemove dereferences the series and label lines without null checks.
            bullSeries.Dispose();

            OwnerView.PointLineSeries.Remove(bearSeries);
            bearSeries.Dispose();

            bullTrendLine.Close();
            bearTrendLine.Close();

            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            // Each of the two owned series gets its own title. Any other series, including null,
            // falls back to the indicator Title.
            if (series == bullSeries)
            {
                return lhjoe.olsmo(33405);
            }
            if (series == bearSeries)
            {
                return lhjoe.olsmo(33489);
            }
            return this.Title;
        }

        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            // The series argument is ignored, because both series are built from the same x
            // positions and therefore start at the same input index.
            return dataOffset;
        }

        /// <summary>
        /// Returns all the values this indicator calculates in a two-dimensional array.
        /// If this indicator has more than one series, an array of indicator values for each series
        /// is returned.
        /// </summary>
        /// <returns>Two-dimensional array of indicator values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Index 0 holds bull power and index 1 holds bear power, and a chained consumer's
            // series index selects between them by that order.
            return new double[][] { bullSeries.GetYValues(), 
                                           bearSeries.GetYValues() };
        }

        internal void Calculate(double[] values, double[] highValues, double[] lowValues,
            out double[] bullPower, out double[] bearPower)
        {
            // Input priority: a chained _source wins, then _ohlcField, and otherwise the values
            // argument is used unchanged. highValues and lowValues always come from the arguments.
            var xValues = values;
            // valueCount is taken from the values argument before any substitution, and dataOffset
            // is later measured against this length.
            int valueCount = xValues.Length;
            //_source is chained indicator's reference
            //_seriesIndex is it's series index
            indicatorOffset = 0;
            if (_source != null)
            {
                var ivals = _source.GetIndicatorValues();
                // An out-of-range series index falls back to 0. For example, with two arrays,
                // index 2 gives 2 + 1 > 2, and so does any negative index.
                if (_seriesIndex < 0 || _seriesIndex + 1 > ivals.Length)
                    _seriesIndex = 0;
                xValues = ivals[_seriesIndex];
                //so that elder ray places its calculation after these in indicator
                //array
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                var ohlcData = OwnerChart.GetCurrentData();
                // If _ohlcField matches none of these cases, xValues keeps the passed values.
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        xValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.High:
                        xValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Low:
                        xValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Close:
                        xValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Volume:
                        xValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.OpenInterest:
                        xValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;
                }
            }
            // Bull and bear power come from the selected input together with the high and low
            // arrays, using PeriodCount and MovingAverageType.
            TechnicalAnalysisRoutines.CalculateElderRayIndex(xValues, highValues, lowValues,
                PeriodCount, this.MovingAverageType, out bullPower, out bearPower);
            // With 100 input values and 88 results, dataOffset = 100 - 88 = 12, so the first
            // result belongs to bar 12. A null result resets the offset to 0.
            if (bullPower != null)
                dataOffset = valueCount - bullPower.Length;
            else
                dataOffset = 0;
        }

        internal void SetData(double[] xValues, double[] bullPower, double[] bearPower)
        {
            // Both series are cleared first, so missing input leaves them empty rather than
            // showing stale points.
            bullSeries.Clear();
            bearSeries.Clear();

            // All three arrays must be non-null. Otherwise both label lines receive
            // double.MaxValue instead of a last value.
            if (xValues != null && bullPower != null && bearPower != null)
            {
                // X positions are taken the moving average offset plus any chained
                // indicator's shift on. This lines up each bull/bear value with the bar it was
                // computed for. bullPower.Length x values are read past the offsets, so xValues must
                // be that much longer.
                var nxValues = new double[bullPower.Length];
                // With dataOffset 12 and indicatorOffset 0, point 0 takes xValues[12], point 1
                // takes xValues[13], and so on.
                for (var i = 0; i < bullPower.Length; i++)
                    nxValues[i] = xValues[i + dataOffset + indicatorOffset];

                // The bear series reuses the bull x positions, so bearPower must be at least as
                // long as bullPower.
                bullSeries.AddPoints(nxValues, bullPower, false);
                bearSeries.AddPoints(nxValues, bearPower, false);

                // Each label line shows the last computed value, which requires bullPower and
                // bearPower to hold at least one element.
                bullTrendLine.SetValue(bullPower[bullPower.Length - 1]);
                bearTrendLine.SetValue(bearPower[bearPower.Length - 1]);
            }
            else
            {
                bullTrendLine.SetValue(double.MaxValue);
                bearTrendLine.SetValue(double.MaxValue);
            }

            // Every indicator on the chart, this one included, is notified with this instance once
            // the new points and label values are in place.
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }

            // The reset runs last, after the series are refilled and all indicators have been
            // notified.
            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType labelType)
        {
            // The label type is applied to both lines so the bull and bear labels stay consistent.
            bullTrendLine.ConfigValueLabelType(labelType);
            bearTrendLine.ConfigValueLabelType(labelType);
        }
    }
}
