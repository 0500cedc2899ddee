using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Indicator for Average Directional Index (ADX)
    /// ADX is a development of Directional Movement Index (DMI) indicator. 
    /// ADX evaluates the speed of trend direction and the trend strength. 
    /// ADX combines positive (+DI) and negative (-DI) directional indicators 
    /// to express the trend direction and a moving average to evaluate the trend strength. 
    /// </summary>
    public class AverageDirectionalIndex : SegmentIndicator
    {
        #region Public members

        /// <summary>
        /// Gets or sets the number of time periods in the Average Directional Index calculation.
        /// </summary>
        /// <value> Period count. </value>
        [Description("The number of time periods in the Average Directional Index calculation, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get => (int)this.GetValue(
                PeriodCountProperty);
            set => this.SetValue(
                PeriodCountProperty, value);
        }

        /// <summary>
        /// Gets or sets the color of the Average Directional Index line.
        /// </summary>
        /// <value> The color of the indicator line. </value>
        [Description("Gets or sets the color of the Average Directional Index line.")]
        public Color LineColor
        {
            get => (Color)this.GetValue(
                LineColorProperty);
            set => this.SetValue(
                LineColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the color of the negative directional indicator (-DI) line.
        /// </summary>
        /// <value> The color of the -DI line. </value>
        [Description("Gets or sets the color of the negative directional indicator (-DI) line.")]
        public Color DiMinusColor
        {
            get => (Color)this.GetValue(
                DiMinusColorProperty);
            set => this.SetValue(
                DiMinusColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the color of the positive directional indicator (+DMI) line.
        /// </summary>
        [Description("Gets or sets the color of the positive directional indicator (+DMI) line.")]
        public Color DiPlusColor
        {
            get => (Color)this.GetValue(
                DiPlusColorProperty);
            set => this.SetValue(
                DiPlusColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the width of the indicator lines.
        /// </summary>
        /// <value> The width of the indicator lines. </value>
        [Description("Gets or sets the width of the indicator lines.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get => (double)this.GetValue(
                LineWidthProperty);
            set => this.SetValue(
                LineWidthProperty, value);
        }

        /// <summary>
        /// Gets or sets whether to show directional movement indicator (DI) lines in the chart.
        /// </summary>
        /// <value> Direcitonal Indicator lines visiblity. </value>
        [Description("Show directional movement indicator (DI) lines.")]
        [DefaultValue(true)]
        public bool ShowDiLines
        {
            get => (bool)this.GetValue(
                ShowDiLinesProperty);
            set => this.SetValue(
                ShowDiLinesProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the series is clipped outside its segment.
        /// </summary>
        /// <value> 
        /// True, if the series is clipped outside its segment. 
        /// False, if the series can be partially out of its stacking segment
        /// </value>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get => (bool)this.GetValue(
                LimitYToStackSegmentProperty);
            set => this.SetValue(
                LimitYToStackSegmentProperty, value);
        }

        /// <summary>
        /// Creates a new Average Directional Index indicator.
        /// </summary>
        public AverageDirectionalIndex() : base(null, null)
        {
            // The colours set here replace the registered defaults through the property callbacks.
            // Those callbacks return early, because no series exists before Attach.
            this.Title = "ADX";
            this.LineColor = Definitions.AppearanceSettings.IndicatorBlue;
            this.DiMinusColor = Definitions.AppearanceSettings.LowerLine;
            this.DiPlusColor = Definitions.AppearanceSettings.UpperLine;
        }

        #endregion

        #region Internal members

        internal PointLineSeries adxSeries;
        internal PointLineSeries diMinusSeries;
        internal PointLineSeries diPlusSeries;
        internal AxisX xAxis;
        internal ValueLabelLine adxLabel;
        internal ValueLabelLine diPlusLabel;
        internal ValueLabelLine diMinusLabel;
        internal int adxIndexOffset;
        private const string DefaultTitle = "ADX";

        /// <summary>
        /// Creates the series.
        /// </summary>
        private void CreateSeries()
        {
            // The series are added in the order -DI, +DI, ADX. They share one X and Y axis, so
            // they are drawn in the same segment.
            this.diMinusSeries = new PointLineSeries(this.OwnerView, this.xAxis, this.yAxisSeg)
            {
                Title = { Text = "-DX" },
                Tag = this
            };
            this.OwnerView.PointLineSeries.Add(this.diMinusSeries);

            // PointLineSeries 2: +DI
            this.diPlusSeries = new PointLineSeries(this.OwnerView, this.xAxis, this.yAxisSeg)
            {
                Title = { Text = "+DX" },
                Tag = this
            };
            this.OwnerView.PointLineSeries.Add(this.diPlusSeries);

            // PointLineSeries 3: ADX
            this.adxSeries = new PointLineSeries(this.OwnerView, this.xAxis, this.yAxisSeg)
            {
                Title = { Text = Title },
                Tag = this
            };
            this.OwnerView.PointLineSeries.Add(this.adxSeries);

            // The three series and all three labels share one clipping setting. The
            // LimitYToStackSegment callback keeps this rule when the setting changes.
            this.diPlusSeries.LimitYToStackSegment = this.diMinusSeries.LimitYToStackSegment =
                this.adxSeries.LimitYToStackSegment = this.LimitYToStackSegment;

            // set line styles
            ChartRoutines.UpdateLineAndPointStyle(this.adxSeries, this.LineWidth, this.LineColor);
            ChartRoutines.UpdateLineAndPointStyle(this.diMinusSeries, this.LineWidth, this.DiMinusColor);
            ChartRoutines.UpdateLineAndPointStyle(this.diPlusSeries, this.LineWidth, this.DiPlusColor);

            // graph Y axis
            this.yAxisSeg.SetRange(0, 100.0);
            this.yAxisSeg.Title.Text = Title;

            // create value box
            this.adxLabel = new ValueLabelLine(this.OwnerChart, this.xAxis, this.yAxisSeg);
            this.adxLabel.SetValueLabelStyle(this.LineColor);
            this.adxLabel.SetHidden(this.LimitYToStackSegment);
            this.OwnerChart.volumeGridLines.Add(this.adxLabel);

            this.diPlusLabel = new ValueLabelLine(this.OwnerChart, this.xAxis, this.yAxisSeg);
            this.diPlusLabel.SetValueLabelStyle(this.DiPlusColor);
            this.diPlusLabel.SetHidden(this.LimitYToStackSegment);
            this.OwnerChart.volumeGridLines.Add(this.diPlusLabel);

            this.diMinusLabel = new ValueLabelLine(this.OwnerChart, this.xAxis, this.yAxisSeg);
            this.diMinusLabel.SetValueLabelStyle(this.DiMinusColor);
            this.diMinusLabel.SetHidden(this.LimitYToStackSegment);
            this.OwnerChart.volumeGridLines.Add(this.diMinusLabel);

            // Set last, after every series and label exists, so code that checks isCreated never
            // sees a half-built indicator.
            this.IsInitialized = true;
        }

        #endregion

        #region Protected and private members

        /// <summary>
        /// Triggers the indicator creation.
        /// </summary>
        /// <param name="chart"> The main TradingChart. </param>
        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);

            // find X axis
            this.xAxis = this.OwnerChart.xAxisMain;
            // The X axis has to be assigned before CreateSeries, because every series and label is
            // built on it.
            CreateSeries();
        }

        /// <summary>
        /// Removes any links created for this indicator.
        /// </summary>
        internal override void OnRemove()
        {
            // Each series is removed from the view before it is disposed, so the view never keeps
            // a disposed series. base.Detach runs last because the removals above use viewXY.
            this.OwnerView.PointLineSeries.Remove(this.adxSeries);
            this.adxSeries.Dispose();
            this.OwnerView.PointLineSeries.Remove(this.diMinusSeries);
            this.diMinusSeries.Dispose();
            this.OwnerView.PointLineSeries.Remove(this.diPlusSeries);
            this.diPlusSeries.Dispose();
            this.adxLabel.Close();
            this.diPlusLabel.Close();
            this.diMinusLabel.Close();
            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            // The DI series are created with the titles "-DX" and "+DX", but here they are
            // reported as "-DI" and "+DI". Any other series, including the ADX, takes the
            // indicator title.
            if (series == this.diMinusSeries)
                return "-DI";
            else if (series == this.diPlusSeries)
                return "+DI";
            return this.Title;
        }

        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            // The DI series start PeriodCount points into the data, and the ADX series starts at
            // the computed offset. Any other series, including null, gets the ADX offset.
            if (series == this.diMinusSeries
             || series == this.diPlusSeries)
                return PeriodCount;

            return this.adxIndexOffset;
        }

        /// <summary>
        /// Returns the calculation results of the ADX. The first points refer to the ADX, 
        /// second to -DI, and the last to +DI.
        /// </summary>
        /// <returns> The ADX calculation results. </returns>
        public override double[][] GetIndicatorValues()
        {
            // The order is ADX, -DI, +DI. An indicator that uses this one as its source picks an
            // array by position through sourceValueIndex, so changing this order changes what it
            // reads. The DI arrays are longer than the ADX array.
            return new double[][]
            {
                this.adxSeries.GetYValues(),
                this.diMinusSeries.GetYValues(),
                this.diPlusSeries.GetYValues()
            };
        }

        /// <summary>
        /// Performs the calculations of the Average Directional Index.
        /// </summary>
        /// <param name="sourceValues"> Source values, replaced by the source indicator or OHLC field when set. </param>
        /// <param name="highValues"> High values. </param>
        /// <param name="lowValues"> Low values. </param>
        /// <param name="periodCount"> Number of periods. </param>
        /// <param name="adxValues"> The ADX results. </param>
        /// <param name="diMinusValues"> The -DI results. </param>
        /// <param name="diPlusValues"> The +DI results. </param>
        internal void Calculate(
            double[] sourceValues,
            double[] highValues, double[] lowValues, int periodCount,
            out double[] adxValues, out double[] diMinusValues, out double[] diPlusValues)
        {
            // take source data from the source indicator or OHLC field, if set
            var values = sourceValues;
            int valueCount = values.Length;
            // The offset is reset on every calculation, so a removed source indicator does not
            // leave a stale shift behind.
            this.indicatorOffset = 0;
            if (this._source != null)
            {
                double[][] sourceIndicatorValues = this._source.GetIndicatorValues();
                // A stored index outside the source indicator's result arrays falls back to the
                // first array instead of throwing. The fallback is written back, so the choice
                // stays at 0 afterwards.
                if (this._seriesIndex < 0
                 || this._seriesIndex + 1 > sourceIndicatorValues.Length)
                    this._seriesIndex = 0;
                values = sourceIndicatorValues[this._seriesIndex];
                // The source indicator's own offset is carried over so that this indicator's
                // points stay aligned with the candles when it is chained after another indicator.
                // Without a source indicator the offset is reset to 0 above.
                this.indicatorOffset = this._source.indicatorOffset;
            }
            else if (this._ohlcField != null)
            {
                OhlcData[] ohlcData = OwnerChart.GetCurrentData();
                // An OhlcField value not listed here leaves values as the caller's sourceValues.
                switch (this._ohlcField)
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

            TechnicalAnalysisRoutines.CalculateAverageDirectionalIndex(
                values,
                highValues,
                lowValues,
                periodCount,
                out adxValues,
                out diMinusValues,
                out diPlusValues);

            // If the calculation returns no ADX values, the offset is 0, so Paint and
            // GetSeriesIndexOffset never use an offset left over from an earlier run.
            if (adxValues != null)
                this.adxIndexOffset = valueCount - adxValues.Length;
            else
                this.adxIndexOffset = 0;
        }

        /// <summary>
        /// Paints the Average Directional Index indicator onto the TradingChart.
        /// </summary>
        /// <param name="indexValues"> The index values of the ADX results. </param>
        /// <param name="adxValues"> The ADX results. </param>
        /// <param name="diMinusValues"> The -DI results. </param>
        /// <param name="diPlusValues"> The +DI results. </param>
        internal void Paint(
            double[] indexValues,
            double[] adxValues, double[] diMinusValues, double[] diPlusValues)
        {
            // reset and refill the series
            this.adxSeries.Clear();
            this.diMinusSeries.Clear();
            this.diPlusSeries.Clear();

            if (indexValues != null
             && adxValues != null
             && diMinusValues != null
             && diPlusValues != null)
            {
                // create indicator x values
                var adxXValues = new double[adxValues.Length];
                // Each ADX point takes the X of the bar past the leading points the calculation drops
                // (adxIndexOffset) plus the offset inherited from a source indicator, so the line
                // lines up with the candles it belongs to. indexValues must hold those plus
                // adxValues.Length entries.
                for (var i = 0; i < adxValues.Length; ++i)
                    adxXValues[i] = indexValues[i + this.adxIndexOffset + this.indicatorOffset];
                // The -DI and +DI arrays are PeriodCount - 1 points longer than the ADX array, so
                // their X values extend the ADX X values backwards. The first PeriodCount - 1
                // entries are the X values of the bars just before the first ADX bar, and the rest
                // copy adxXValues. For example, with PeriodCount 14 and the ADX starting at bar 40,
                // diXValues starts at bar 27 and runs 27..39 before joining 40, 41 and so on. If
                // PeriodCount is changed between Calculate and Paint, the lengths no longer match
                // the DI arrays.
                var diXValues = new double[adxXValues.Length + this.PeriodCount - 1];
                for (var i = 0; i < diXValues.Length; ++i)
                    diXValues[i] = i < this.PeriodCount - 1 ?
                        indexValues[this.adxIndexOffset + this.indicatorOffset - this.PeriodCount + 1 + i] :
                        adxXValues[i - this.PeriodCount + 1];

                // update series
                this.adxSeries.AddPoints(adxXValues, adxValues, false);
                this.diMinusSeries.AddPoints(diXValues, diMinusValues, false);
                this.diPlusSeries.AddPoints(diXValues, diPlusValues, false);

                // Each label shows the last value of its line, which is the most recent bar. This
                // needs non-empty arrays, otherwise the index is -1 and throws.
                this.adxLabel.SetValue(adxValues[adxValues.Length - 1]);
                this.diPlusLabel.SetValue(diPlusValues[diPlusValues.Length - 1]);
                this.diMinusLabel.SetValue(diMinusValues[diMinusValues.Length - 1]);
            }
            else
            {
                // double.MaxValue is passed when there are no results, so the labels do not show a
                // value from an earlier calculation.
                this.adxLabel.SetValue(double.MaxValue);
                this.diPlusLabel.SetValue(double.MaxValue);
                this.diMinusLabel.SetValue(double.MaxValue);
            }

            // refresh other dependent indicators 
            foreach (var indicator in OwnerChart.Indicators)
                indicator.SignalDataChange(this);

            // invalidate (refresh) chart
            this.PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType labelType)
        {
            this.adxLabel.ConfigValueLabelType(labelType);
            this.diPlusLabel.ConfigValueLabelType(labelType);
            this.diMinusLabel.ConfigValueLabelType(labelType);
        }

        #endregion

        #region Dependency properties

        /// <summary> Identifies the AverageDirectionalIndex.PeriodCount dependency property. </summary>
        public static readonly DependencyProperty PeriodCountProperty =
                DependencyProperty.Register(
                "PeriodCount",
                typeof(int),
                typeof(AverageDirectionalIndex),
                new PropertyMetadata(14,
                        (d, e) =>
                        {
                            var indicator = (AverageDirectionalIndex)d;
                            // Property changes made before the indicator is attached have no
                            // series yet. The new value is stored and only used when CreateSeries
                            // runs.
                            if (indicator.adxSeries == null
                             || indicator.diMinusSeries == null
                             || indicator.diPlusSeries == null)
                                return;

                            // Values below 1 are replaced by 1. Writing the property inside its
                            // own callback raises the callback again with the corrected value, so
                            // Update also runs once for the rejected value.
                            if ((int)e.NewValue < 1)
                                indicator.PeriodCount = 1;

                            // Changing the period needs a full recalculation (Data), unlike the
                            // colour and width changes, which only request an appearance update.
                            indicator.Update(IndicatorUpdateFlags.Data);
                        }));

        /// <summary> 
        /// Identifies the AverageDirectionalIndex.LineColor dependency property. 
        /// </summary>
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register(
                "LineColor",
                typeof(Color),
                typeof(AverageDirectionalIndex),
                new PropertyMetadata(
                    Definitions.AppearanceSettings.IndicatorBlue,
                    (d, e) =>
                    {
                        // Sanity check
                        var indicator = (AverageDirectionalIndex)d;
                        if (indicator.adxSeries == null)
                            return;

                        // The label is recoloured together with its line, so each label keeps the
                        // colour of the line it belongs to.
                        indicator.Begin_InternalChange(() =>
                                {
                                    ChartRoutines.UpdateLineAndPointStyle(
                                        indicator.adxSeries,
                                        indicator.LineWidth,
                                        (Color)e.NewValue);
                                    indicator.adxLabel.SetValueLabelStyle((Color)e.NewValue);

                                    indicator.Update(IndicatorUpdateFlags.Appearance);
                                });
                    }));

        /// <summary>
        /// Identifies the AverageDirectionalIndex.DiMinusColor dependency property.
        /// </summary>
        public static readonly DependencyProperty DiMinusColorProperty =
            DependencyProperty.Register(
                "DiMinusColor",
                typeof(Color),
                typeof(AverageDirectionalIndex),
                new PropertyMetadata(
                    Definitions.AppearanceSettings.LowerLine,
                    (d, e) =>
                    {
                        var indicator = (AverageDirectionalIndex)d;

                        // Sanity check
                        if (indicator.diMinusSeries == null)
                            return;

                        indicator.Begin_InternalChange(() =>
                                {
                                    ChartRoutines.UpdateLineAndPointStyle(
                                        indicator.diMinusSeries,
                                        indicator.LineWidth,
                                        (Color)e.NewValue);
                                    indicator.diMinusLabel.SetValueLabelStyle((Color)e.NewValue);
                                    indicator.Update(IndicatorUpdateFlags.Appearance);
                                });
                    }));

        /// <summary>
        /// Identifies the AverageDirectionalIndex.DiPlusColor dependency property.
        /// </summary>
        public static readonly DependencyProperty DiPlusColorProperty =
            DependencyProperty.Register(
                "DiPlusColor",
                typeof(Color),
                typeof(AverageDirectionalIndex),
                new PropertyMetadata(Definitions.AppearanceSettings.UpperLine,
                        (d, e) =>
                        {
                            var indicator = (AverageDirectionalIndex)d;
                            if (indicator.diPlusSeries == null)
                                return;

                            indicator.Begin_InternalChange(() =>
                                {
                                    ChartRoutines.UpdateLineAndPointStyle(
                                        indicator.diPlusSeries,
                                        indicator.LineWidth,
                                        (Color)e.NewValue);
                                    indicator.diPlusLabel.SetValueLabelStyle((Color)e.NewValue);
                                    indicator.Update(IndicatorUpdateFlags.Appearance);
                                });
                        }));

        /// <summary> Identifies the AverageDirectionalIndex.LineWidth dependency property. </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register(
                "LineWidth",
                typeof(double),
                typeof(AverageDirectionalIndex),
                new PropertyMetadata(2.0,
                        (d, e) =>
                        {
                            var indicator = (AverageDirectionalIndex)d;
                            if (indicator.adxSeries == null
                             || indicator.diMinusSeries == null
                             || indicator.diPlusSeries == null)
                                return;

                            indicator.Begin_InternalChange(() =>
                                {
                                    ChartRoutines.UpdateLineAndPointStyle(
                                        indicator.adxSeries,
                                        (double)e.NewValue,
                                        indicator.LineColor);
                                    ChartRoutines.UpdateLineAndPointStyle(
                                        indicator.diMinusSeries,
                                        (double)e.NewValue,
                                        indicator.DiMinusColor);
                                    ChartRoutines.UpdateLineAndPointStyle(
                                        indicator.diPlusSeries,
                                        (double)e.NewValue,
                                        indicator.DiPlusColor);
                                    indicator.Update(IndicatorUpdateFlags.Appearance);
                                });
                        }));

        /// <summary>
        /// Identifies the AverageDirectionalIndex.ShowDiLines dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowDiLinesProperty =
                DependencyProperty.Register(
                "ShowDiLines",
                typeof(bool),
                typeof(AverageDirectionalIndex),
                new PropertyMetadata(
                    true,
                    (d, e) =>
                    {
                        var indicator = (AverageDirectionalIndex)d;
                        if (indicator.diMinusSeries == null
                         || indicator.diPlusSeries == null)
                            return;
                        indicator.Begin_InternalChange(() =>
                        {
                            // The DI labels are hidden or shown together with their lines. The ADX
                            // line and its label are always left visible.
                            indicator.diMinusSeries.Visible = indicator.diPlusSeries.Visible = (bool)e.NewValue;
                            indicator.diPlusLabel.SetEnabled((bool)e.NewValue);
                            indicator.diMinusLabel.SetEnabled((bool)e.NewValue);
                            indicator.Update(IndicatorUpdateFlags.Appearance);
                        });
                    }));

        /// <summary> 
        /// Identifies the AverageDirectionalIndex.LimitYToStackSegment dependency property. 
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register(
                "LimitYToStackSegment",
                typeof(bool),
                typeof(AverageDirectionalIndex),
                new PropertyMetadata(
                    true,
                    (d, e) =>
                    {
                        var indicator = (AverageDirectionalIndex)d;
                        if (indicator.adxSeries == null
                         || indicator.diMinusSeries == null
                         || indicator.diPlusSeries == null)
                            return;
                        indicator.Begin_InternalChange(() =>
                        {
                            indicator.diPlusSeries.LimitYToStackSegment =
                                indicator.diMinusSeries.LimitYToStackSegment =
                                indicator.adxSeries.LimitYToStackSegment = (bool)e.NewValue;
                            indicator.adxLabel.SetHidden((bool)e.NewValue);
                            indicator.diPlusLabel.SetHidden((bool)e.NewValue);
                            indicator.diMinusLabel.SetHidden((bool)e.NewValue);
                            indicator.Update(IndicatorUpdateFlags.Appearance);
                        });
                    }));

        #endregion
    }
}
