/*
 * Draws a Center of Gravity indicator as two point-line series in its own y-axis segment: the main
 * line and a signal line whose points start SignalPeriodCount - 1 positions after it. Dependency
 * properties hold the settings, and their change callbacks do nothing until CompleteWithChart has
 * run CreateSeries; after that they restyle the series and value labels or request a data update.
 * CalculateIndicator picks the input (another indicator's output, an OHLC field or the given
 * array), computes both arrays and records _firstPointIndex. UpdateValuesToSeries then uses that
 * index to line up x positions, fills both series and notifies every indicator on the chart.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    // Center of Gravity
    public class CenterOfGravity : SegmentIndicator
    {
        /// <summary>
        /// Main line series; null until CreateSeries runs, and every property callback checks it
        /// before touching anything.
        /// </summary>
        internal Charting.SeriesXY.PointLineSeries _cogSeries;
        internal Charting.SeriesXY.PointLineSeries _signalSeries;
        /// <summary>
        /// Value labels for the last main and signal values, registered in the chart's
        /// volumeGridLines by CreateSeries and closed in OnRemove.
        /// </summary>
        internal ValueLabelLine _valueLabel;
        internal ValueLabelLine _signalValueLabel;

        /// <summary>
        /// Hides the base member; CompleteWithChart sets it to the chart's main x axis before
        /// CreateSeries builds the series on it.
        /// </summary>
        internal new Charting.Axes.AxisX _xAxis;
        /// <summary>
        /// Count of input points that have no main-line value, set by CalculateIndicator and read
        /// by GetFirstPointIndex and UpdateValuesToSeries.
        /// </summary>
        internal int _firstPointIndex;

        private const string ShortTitle = "COG";

        #region --- Properties ---

        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register("PeriodCount", typeof(int), typeof(CenterOfGravity), new PropertyMetadata(10, OnPeriodCountChanged));

        public static readonly DependencyProperty SignalPeriodCountProperty = DependencyProperty.Register("SignalPeriodCount", typeof(int), typeof(CenterOfGravity), new PropertyMetadata(3, OnSignalPeriodCountChanged));

        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(CenterOfGravity), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, OnLineColorChanged));

        public static readonly DependencyProperty SignalLineColorProperty = DependencyProperty.Register("SignalLineColor", typeof(Color), typeof(CenterOfGravity), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorSignalLight, OnSignalLineColorChanged));

        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(CenterOfGravity), new PropertyMetadata(2.0d, OnLineWidthChanged));

        public static readonly DependencyProperty ShowSignalLineProperty = DependencyProperty.Register("ShowSignalLine", typeof(bool), typeof(CenterOfGravity), new PropertyMetadata(true, OnShowSignalLineChanged));

        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(CenterOfGravity), new PropertyMetadata(true, OnLimitYToStackSegmentChanged));


        /// <summary>
        /// Values below 1 are replaced by 1. That assignment re-enters this callback with 1, which
        /// passes the check and requests a data update, and then the outer call requests one as
        /// well.
        /// </summary>
        private static void OnPeriodCountChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (CenterOfGravity)sender;
            if (indicator._cogSeries == null || indicator._signalSeries == null)
                return;

            if ((int)e.NewValue < 1)
                indicator.PeriodCount = 1;

            // Period changes need recomputed data, not just restyling, so the Data flag is used
            // here.
            indicator.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Same clamping and update as the period callback, applied to the signal period.
        /// </summary>
        private static void OnSignalPeriodCountChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (CenterOfGravity)sender;
            if (indicator._cogSeries == null || indicator._signalSeries == null)
                return;

            if ((int)e.NewValue < 1)
                indicator.SignalPeriodCount = 1;

            indicator.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// The new color comes from the event args because the callback runs after the value is
        /// stored; the main series and its value label are restyled together.
        /// </summary>
        private static void OnLineColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (CenterOfGravity)sender;
            if (indicator._cogSeries == null || indicator._signalSeries == null)
                return;

            indicator.Begin_InternalChange(() =>
            {
                Routines.ChartRoutines.UpdateLineAndPointStyle(indicator._cogSeries, indicator.LineWidth, (Color)e.NewValue);
                indicator._valueLabel.SetValueLabelStyle((Color)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Restyles only the signal series and its label, keeping the current LineWidth.
        /// </summary>
        private static void OnSignalLineColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (CenterOfGravity)sender;
            if (indicator._cogSeries == null || indicator._signalSeries == null)
                return;

            indicator.Begin_InternalChange(() =>
            {
                Routines.ChartRoutines.UpdateLineAndPointStyle(indicator._signalSeries, indicator.LineWidth, (Color)e.NewValue);
                indicator._signalValueLabel.SetValueLabelStyle((Color)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Both series get the new width. The main series keeps LineColor, while the signal series
        /// is styled with MovingAverageBlendColor, the same color CreateSeries gives it.
        /// </summary>
        private static void OnLineWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (CenterOfGravity)sender;
            if (indicator._cogSeries == null || indicator._signalSeries == null)
                return;

            indicator.Begin_InternalChange(() =>
            {
                Routines.ChartRoutines.UpdateLineAndPointStyle(indicator._cogSeries, (double)e.NewValue, indicator.LineColor);
                Routines.ChartRoutines.UpdateLineAndPointStyle(indicator._signalSeries, (double)e.NewValue, Definitions.AppearanceSettings.MovingAverageBlendColor);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Hiding the signal line also disables its value label, so neither shows when
        /// ShowSignalLine is false.
        /// </summary>
        private static void OnShowSignalLineChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (CenterOfGravity)sender;
            if (indicator._cogSeries == null || indicator._signalSeries == null)
                return;

            indicator.Begin_InternalChange(() =>
            {
                indicator._signalSeries.Visible = (bool)e.NewValue;
                indicator._signalValueLabel.SetEnabled((bool)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// The same flag drives clipping of both series and the hidden state of both value labels,
        /// so labels are hidden whenever the lines are clipped to their segment.
        /// </summary>
        private static void OnLimitYToStackSegmentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (CenterOfGravity)sender;
            if (indicator._cogSeries == null || indicator._signalSeries == null)
                return;

            indicator.Begin_InternalChange(() =>
            {
                indicator._cogSeries.LimitYToStackSegment = (bool)e.NewValue;
                indicator._signalSeries.LimitYToStackSegment = (bool)e.NewValue;

                indicator._valueLabel.SetHidden((bool)e.NewValue);
                indicator._signalValueLabel.SetHidden((bool)e.NewValue);

                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// The DefaultValue attributes repeat the registered metadata defaults (10, 3, 2.0, true,
        /// true) and must be kept in step with them.
        /// </summary>
        [System.ComponentModel.Description(Definitions.DescriptionSettings.CenterOfGravity.Prop01)]
        [System.ComponentModel.DefaultValue(typeof(int), "10")]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }

        [System.ComponentModel.Description(Definitions.DescriptionSettings.CenterOfGravity.Prop02)]
        [System.ComponentModel.DefaultValue(typeof(int), "3")]
        public int SignalPeriodCount
        {
            get { return (int)GetValue(SignalPeriodCountProperty); }
            set { SetValue(SignalPeriodCountProperty, value); }

        }

        [System.ComponentModel.Description(Definitions.DescriptionSettings.CenterOfGravity.Prop03)]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        [System.ComponentModel.Description(Definitions.DescriptionSettings.CenterOfGravity.Prop04)]
        public Color SignalLineColor
        {
            get { return (Color)GetValue(SignalLineColorProperty); }
            set { SetValue(SignalLineColorProperty, value); }
        }

        [System.ComponentModel.Description(Definitions.DescriptionSettings.CenterOfGravity.Prop05)]
        [System.ComponentModel.DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        [System.ComponentModel.Description(Definitions.DescriptionSettings.CenterOfGravity.Prop06)]
        [System.ComponentModel.DefaultValue(true)]
        public bool ShowSignalLine
        {
            get { return (bool)GetValue(ShowSignalLineProperty); }
            set { SetValue(ShowSignalLineProperty, value); }
        }

        [System.ComponentModel.Description(Definitions.DescriptionSettings.CenterOfGravity.Prop07)]
        [System.ComponentModel.DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion


        /// <summary>
        /// The color assignments run before any series exist, so their callbacks return early and
        /// CreateSeries later reads the stored values.
        /// </summary>
        public CenterOfGravity()
            : base(null, null)
        {
            Title = Definitions.StringsSettings.COGTitle;

            LineColor = Definitions.AppearanceSettings.IndicatorCyan;
            SignalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
        }


        /// <summary>
        /// Builds both series on the indicator's y-axis segment, adds them to the owner view and
        /// applies the current width, colors and clipping. It fixes the segment range at 0 to 100,
        /// creates the two value labels and finally marks the indicator initialized. Only
        /// CompleteWithChart calls it, once OwnerView, OwnerChart and _xAxis are available.
        /// </summary>
        private void CreateSeries()
        {
            _cogSeries = new Charting.SeriesXY.PointLineSeries(OwnerView, _xAxis, yAxisSeg);
            _cogSeries.LineStyle.Width = LineWidth;
            _cogSeries.Title.Text = Title;
            // Tagging each series with this indicator links it back to its owner.
            _cogSeries.Tag = this;
            OwnerView.PointLineSeries.Add(_cogSeries);

            _signalSeries = new Charting.SeriesXY.PointLineSeries(OwnerView, _xAxis, yAxisSeg);
            _signalSeries.LineStyle.Width = LineWidth;
            _signalSeries.Title.Text = Definitions.StringsSettings.SIGTitle;
            _signalSeries.Tag = this;
            OwnerView.PointLineSeries.Add(_signalSeries);

            // Both series take the current LimitYToStackSegment; the labels below are hidden by
            // the same value.
            _cogSeries.LimitYToStackSegment = _signalSeries.LimitYToStackSegment = LimitYToStackSegment;

            Routines.ChartRoutines.UpdateLineAndPointStyle(_cogSeries, LineWidth, LineColor);
            Routines.ChartRoutines.UpdateLineAndPointStyle(_signalSeries, LineWidth, Definitions.AppearanceSettings.MovingAverageBlendColor);
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;

            _valueLabel = new ValueLabelLine(OwnerChart, _xAxis, yAxisSeg);
            _valueLabel.SetValueLabelStyle(LineColor);
            // Matches OnLimitYToStackSegmentChanged, which also hides the labels when clipping is
            // on.
            _valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_valueLabel);

            _signalValueLabel = new ValueLabelLine(OwnerChart, _xAxis, yAxisSeg);
            _signalValueLabel.SetValueLabelStyle(SignalLineColor);
            _signalValueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_signalValueLabel);

            IsInitialized = true;
        }


        /// <summary>
        /// The base call runs first so that OwnerChart is set before its main x axis is read and
        /// the series are created.
        /// </summary>
        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);

            _xAxis = OwnerChart.xAxisMain;


            CreateSeries();
        }

        /// <summary>
        /// Removes and disposes both series and closes both labels before the base removal runs; it
        /// assumes CreateSeries has run, since the fields are used without null checks.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.PointLineSeries.Remove(_cogSeries);
            _cogSeries.Dispose();

            OwnerView.PointLineSeries.Remove(_signalSeries);
            _signalSeries.Dispose();

            _valueLabel.Close();
            _signalValueLabel.Close();

            base.OnRemove();
        }


        /// <summary>
        /// The signal series reports PeriodsTitle; any other series, including the main one,
        /// reports the indicator Title.
        /// </summary>
        internal override string GetSeriesTitle(Charting.SeriesXY.SeriesBaseXY series)
        {
            if (series == _signalSeries)
                return Definitions.StringsSettings.PeriodsTitle;

            return Title;
        }


        /// <summary>
        /// The signal line starts SignalPeriodCount - 1 points after the main line. For example,
        /// with _firstPointIndex 9 and SignalPeriodCount 3, the signal series starts at 11.
        /// </summary>
        internal override int GetFirstPointIndex(Charting.SeriesXY.SeriesBaseXY series = null)
        {
            if (series == _signalSeries)
            {
                return _firstPointIndex + SignalPeriodCount - 1;
            }
            else
            {
                return _firstPointIndex;
            }
        }


        #region --- Public methods ---

        /// <summary>
        /// Index 0 holds the main-line values and index 1 the signal values; another indicator that
        /// uses this one as its source picks one of them through its _seriesIndex.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][]
            {
                _cogSeries.GetYValues(),
                _signalSeries.GetYValues()
            };
        }

        #endregion


        /// <summary>
        /// Input comes first from _source, then from the selected OHLC field, and otherwise from
        /// the values argument. count is taken from the argument before any replacement, so
        /// _firstPointIndex is measured against the array the caller passed.
        /// </summary>
        internal void CalculateIndicator(double[] values, out double[] cogValues, out double[] signalValues)
        {
            int count = values.Length;
            indicatorOffset = 0;

            if (_source != null)
            {
                var sourceValues = _source.GetIndicatorValues();

                // An index outside the source's arrays falls back to 0; for example, _seriesIndex
                // 2 against a two-array source reads array 0.
                if (_seriesIndex < 0 || _seriesIndex + 1 > sourceValues.Length)
                    _seriesIndex = 0;

                values = sourceValues[_seriesIndex];
                // The source's offset is carried over so that x positions stay aligned with the
                // source's own shift.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                var data = OwnerChart.GetCurrentData();
                switch (_ohlcField)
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
                }
            }

            TechnicalAnalysisRoutines.CalculateCenterOfGravity(values, PeriodCount, SignalPeriodCount, out cogValues, out signalValues);

            // The points that produce no value are counted from the front. For example, with 100
            // inputs and 91 returned values, _firstPointIndex is 9; with no result it is 0.
            if (cogValues != null)
                _firstPointIndex = count - cogValues.Length;
            else
                _firstPointIndex = 0;
        }


        /// <summary>
        /// Both series are cleared first, so a call with any null array leaves them empty and sets
        /// both labels to double.MaxValue.
        /// </summary>
        internal void UpdateValuesToSeries(double[] xValues, double[] cogValues, double[] signalValues)
        {
            _cogSeries.Clear();
            _signalSeries.Clear();

            if (xValues != null && cogValues != null && signalValues != null)
            {
                // Each main value i is placed at input position i + _firstPointIndex +
                // indicatorOffset. For example, with 9 and 0, value 0 sits at xValues[9].
                double[] shiftedX = new double[cogValues.Length];
                for (int i = 0; i < cogValues.Length; i++)
                    shiftedX[i] = xValues[i + _firstPointIndex + indicatorOffset];

                _cogSeries.AddPoints(shiftedX, cogValues, false);

                if (signalValues != null)
                {
                    // The signal x values are the tail of shiftedX from index SignalPeriodCount -
                    // 1. For example, 91 main points with SignalPeriodCount 3 give 89 signal
                    // positions copied from index 2, which must match the signal array's length.
                    var signalX = new double[shiftedX.Length - SignalPeriodCount + 1];
                    Array.Copy(shiftedX, SignalPeriodCount - 1, signalX, 0, signalX.Length);
                    _signalSeries.AddPoints(signalX, signalValues, false);
                    // Each label shows the last value of its line.
                    _signalValueLabel.SetValue(signalValues[signalValues.Length - 1]);
                }
                else
                    _signalValueLabel.SetValue(double.MaxValue);

                _valueLabel.SetValue(cogValues[cogValues.Length - 1]);
            }
            else
            {
                _valueLabel.SetValue(double.MaxValue);
                _signalValueLabel.SetValue(double.MaxValue);
            }

            // Every indicator on the chart is told this one's data changed, so indicators built on
            // its output can recompute; the reset follows once the series are filled.
            foreach (Indicator indicator in OwnerChart.Indicators)
                indicator.SignalDataChange(this);

            PerformReset();
        }


        /// <summary>
        /// The same label type is applied to both value labels.
        /// </summary>
        internal override void SetValueLabelStyle(ValueLabelType labelType)
        {
            _valueLabel.ConfigValueLabelType(labelType);
            _signalValueLabel.ConfigValueLabelType(labelType);
        }
    }
}
