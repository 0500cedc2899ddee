using System;
using System.ComponentModel;
using System.Drawing;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// EhlersFisherTransform represents experimental technical analysis indicator Ehler Fisher Transformations.
    /// The transform will push it toward extremes (i.e. above 1 and below -1) effectively everywhere in the trading range.
    /// When this pushing is coupled with smoothing, the result can be a very clear graphical sense of where prices are in
    /// a trading range and a definite in context signal of upturns and downturns.
    /// </summary>
    public class EhlerFisherTransform : SegmentIndicator
    {
        internal PointLineSeries pointLineSeriesIndicator;
        internal PointLineSeries pointLineSeriesSignal;
        internal AxisX axisX;
        internal ValueLabel axisIndicator;
        internal ValueLabel axisSignal;

        internal int offsetFromStart = 0;

        private const string indicatorAcr = "EFT";

        //Default values
        internal int periodCount = 14;
        internal int rawSmoothingPeriods = 5;
        internal int fisherSmoothingPeriods = 3;
        internal int signalPeriodCount = 10;
        internal Color lineColor = Definitions.AppearanceSettings.IndicatorBlue;
        internal Color signalLineColor = Definitions.AppearanceSettings.IndicatorSignalDark;
        internal double lineWidth = 2;
        internal bool limitYToStackSegment = true;

        /// <summary>
        /// Instantiates a new technical analysis indicator object defined as EhlerFisherTransform.
        /// </summary>
        public EhlerFisherTransform() : base(null, null)
        {
            this.Title = Localization.Strings.EhlersFisherTransform;
            this.lineColor = Definitions.AppearanceSettings.IndicatorBlue;
            this.signalLineColor = Definitions.AppearanceSettings.IndicatorSignalDark;
        }

        #region Indicator-specific functions

        private void IndicatorConstructObjects()
        {
            //Indicator line
            this.pointLineSeriesIndicator = new PointLineSeries(_view, this.axisX, _segmentYAxis);
            this.pointLineSeriesIndicator.LineStyle.Width = this.lineWidth;
            this.pointLineSeriesIndicator.Title.Text = this.Title;
            this.pointLineSeriesIndicator.Tag = this;
            _view.PointLineSeries.Add(this.pointLineSeriesIndicator);

            //Signal line
            this.pointLineSeriesSignal = new PointLineSeries(_view, this.axisX, _segmentYAxis);
            this.pointLineSeriesSignal.LineStyle.Width = this.lineWidth;
            this.pointLineSeriesSignal.Title.Text = Localization.Strings.EhlersFisherSignal;
            this.pointLineSeriesSignal.Tag = this;
            _view.PointLineSeries.Add(this.pointLineSeriesSignal);


            // Both lines share one clipping setting, as do both segment axes below.
            this.pointLineSeriesIndicator.LimitYToStackSegment = this.pointLineSeriesSignal.LimitYToStackSegment = this.limitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(this.pointLineSeriesIndicator, this.lineWidth, this.lineColor);
            ChartRoutines.UpdateLineAndPointStyle(this.pointLineSeriesSignal, this.lineWidth, this.signalLineColor);
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = this.Title;

            //Indicator axis
            this.axisIndicator = new ValueLabel(_owner, this.axisX, _segmentYAxis);
            this.axisIndicator.SetValueLabelColor(this.lineColor);
            this.axisIndicator.SetVisibilityOfYOutofBoundsValue(this.limitYToStackSegment);
            _owner._indicatorPanes.Add(this.axisIndicator);
            
            //Signal axis
            this.axisSignal = new ValueLabel(_owner, this.axisX, _segmentYAxis);
            this.axisSignal.SetValueLabelColor(this.signalLineColor);
            this.axisSignal.SetVisibilityOfYOutofBoundsValue(this.limitYToStackSegment);
            _owner._indicatorPanes.Add(this.axisSignal);

            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);

            // The shared X axis must be fetched before the series and axes that use it are
            // constructed.
            this.axisX = _owner._xAxis;      //Fetch the new X axis and axis settings

            this.IndicatorConstructObjects();
        }

        internal override void RemoveIndicator()
        {
            // Each series is removed from the view before it is disposed.
            _view.PointLineSeries.Remove(this.pointLineSeriesIndicator);
            this.pointLineSeriesIndicator.Dispose();
            _view.PointLineSeries.Remove(this.pointLineSeriesSignal);
            this.pointLineSeriesSignal.Dispose();

            this.axisIndicator.Dispose();
            this.axisSignal.Dispose();
            
            // Base cleanup runs last because the objects above still use _view and the owner.
            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            // Hit series are told apart by reference so the signal line gets its own label.
            if (series == this.pointLineSeriesSignal) return Localization.Strings.EhlersFisherSignal;
            return this.Title;
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            if (series == this.pointLineSeriesSignal)
            {
                return this.offsetFromStart + this.SignalPeriodCount - 1;
            }

            return this.offsetFromStart;
        }

        /// <summary>
        /// Internal function for querying X and Y values used by the indicator. Used by LightningChart Trader Framework.
        /// Note that indicator might return more or less values than there are in daily OHLC data.
        /// GetIndicatorValues()[get_zero_based_series_index][get_value_point_index]
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { this.pointLineSeriesIndicator.GetYValues(), this.pointLineSeriesSignal.GetYValues() };
        }

        internal void PerformCalculations(double[] open, double[] close, out double[] resultsIndicator, out double[] resultsSignal)
        {
            double[] dataForCalculation = open;
            // The open prices set the reference length for offsetFromStart even when another
            // source replaces them.
            int openCount = dataForCalculation.Length;

            //Find the source of data
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] resIndicator = _sourceIndicator.GetIndicatorValues();
                // An out-of-range source index falls back to the first series of the source
                // indicator, and the corrected index is kept.
                if (_sourceIndex < 0 || _sourceIndex + 1 > resIndicator.Length) _sourceIndex = 0;
                dataForCalculation = resIndicator[_sourceIndex];
                // Inherits the source indicator's shift so the output stays aligned with its input
                // bars.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] ohlcData = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open: dataForCalculation = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData); break;
                    case OhlcField.High: dataForCalculation = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData); break;
                    case OhlcField.Low: dataForCalculation = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData); break;
                    case OhlcField.Close: dataForCalculation = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData); break;
                    case OhlcField.Volume: dataForCalculation = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData); break;
                    case OhlcField.OpenInterest: dataForCalculation = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData); break;
                }
            }

            TechnicalAnalysisRoutines.CalculateEhlerFisherTransform(dataForCalculation, close,
                this.PeriodCount, this.rawSmoothingPeriods, this.fisherSmoothingPeriods, this.SignalPeriodCount,
                out resultsIndicator, out resultsSignal
                );

            // Leading bars consumed by the transform; the signal line adds its own lag on top of
            // this in GetOffset and DisplayCalculatedValues.
            if (resultsIndicator != null) this.offsetFromStart = openCount - resultsIndicator.Length;
            else this.offsetFromStart = 0;
        }

        internal void DisplayCalculatedValues(double[] xValues, double[] yValuesIndicator, double[] yValuesSignal)
        {
            this.pointLineSeriesIndicator.Clear();
            this.pointLineSeriesSignal.Clear();

            if (xValues != null && yValuesIndicator != null)
            {
                double[] xFinalValues = new double[yValuesIndicator.Length];
                for (int i = 0; i < yValuesIndicator.Length; i++)
                {
                    // Each point takes the X of the bar this indicator's warm-up length plus the source's
                    // offset further on; xValues must hold that many more than yValuesIndicator.Length entries.
                    xFinalValues[i] = xValues[i + this.offsetFromStart + _offset];
                }

                this.pointLineSeriesIndicator.AddPoints(xFinalValues, yValuesIndicator, false);

                if (yValuesSignal is object)
                {
                    // The signal reuses the transform's X positions minus the first
                    // SignalPeriodCount - 1, e.g. 87 transform points and period 10 leave 78
                    // signal X values. yValuesSignal is expected to have exactly that length.
                    double[] xFinalValuesSignal = new double[xFinalValues.Length - (this.SignalPeriodCount - 1)];
                    Array.Copy(xFinalValues, this.SignalPeriodCount - 1, xFinalValuesSignal, 0, xFinalValuesSignal.Length);
                    this.pointLineSeriesSignal.AddPoints(xFinalValuesSignal, yValuesSignal, false);
                    // Assumes the signal array is non-empty.
                    this.axisSignal.SetValueLabelPositionAndText(yValuesSignal[yValuesSignal.Length - 1]);
                }
                else
                {
                    // double.MaxValue marks that there is no signal value to show on the axis.
                    this.axisSignal.SetValueLabelPositionAndText(double.MaxValue);
                }

                // Assumes the transform array is non-empty.
                this.axisIndicator.SetValueLabelPositionAndText(yValuesIndicator[yValuesIndicator.Length - 1]);
            }
            else
            {
                this.axisIndicator.SetValueLabelPositionAndText(double.MaxValue);
                this.axisSignal.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator on the chart may redraw auxiliary objects that depend on this one,
            // once both lines are filled.
            foreach (Indicator indicator in _owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }
            this.FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            this.axisIndicator.SetValueLabelType(labelType);
            this.axisSignal.SetValueLabelType(labelType);
        }

        #endregion

        #region Indicator parameters

        /// <summary>
        /// Gets or sets number of time periods to calculate Ehler Fisher Transform. Default value is 14.
        /// </summary>
        [Description("The number of overall time periods (lookup periods) used to calculate Ehler Fisher Transform, set to 14 periods by default.")]
        [DefaultValue(14)]
        public int PeriodCount
        {
            get { return this.periodCount; }
            set
            {
                // Values below 1 are raised to 1 rather than rejected.
                if (value < 1) value = 1;
                this.periodCount = value;

                if (this.pointLineSeriesIndicator is object) Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets number of time periods to a raw smootihng. Default value is 5.
        /// </summary>
        [Description("The number of time periods used for raw smoothing before fisher transform, set to 5 periods by default.")]
        [DefaultValue(5)]
        public int RawSmoothingPeriods
        {
            get { return this.rawSmoothingPeriods; }
            set
            {
                if (value < 1) value = 1;
                this.rawSmoothingPeriods = value;

                if (this.pointLineSeriesIndicator is object) Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets number of time periods for finial smoothing are calculated using EMA. Default value is 3.
        /// </summary>
        [Description("The number of time periods used for final smoothing with EMA, set to 3 periods by default.")]
        [DefaultValue(3)]
        public int FisherSmoothingPeriods
        {
            get { return this.fisherSmoothingPeriods; }
            set
            {
                if (value < 1) value = 1;
                this.fisherSmoothingPeriods = value;

                if (this.pointLineSeriesIndicator is object) Update(IndicatorUpdateFlags.Data);
            }
        }
        /// <summary>
        /// Gets or sets time periods used to calculate signal. Default value is 10.
        /// </summary>
        [Description("The number of time periods used to calculate the signal line, set to 10 periods by default.")]
        [DefaultValue(10)]
        public int SignalPeriodCount
        {
            get { return this.signalPeriodCount; }
            set
            {
                if (value < 1) value = 1;
                this.signalPeriodCount = value;

                // Recalculation only starts once both series exist, since a new signal period
                // changes both the signal data and its X alignment.
                if (this.pointLineSeriesIndicator is object && pointLineSeriesSignal is object) Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the color of the Ehler Fisher Transform line.
        /// </summary>
        [Description("Gets or sets the color of the Ehler Fisher Transform line.")]
        public Color LineColor
        {
            get { return this.lineColor; }
            set
            {
                this.lineColor = value;
                if (this.pointLineSeriesIndicator != null)
                {
                    // The change is queued and applied with the value captured when the property
                    // was set.
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this.pointLineSeriesIndicator, this.lineWidth, value);
                        this.axisIndicator.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the Signal line.
        /// </summary>
        [Description("Gets or sets the color of the Signal line.")]
        public Color SignalLineColor
        {
            get { return this.signalLineColor; }
            set
            {
                this.signalLineColor = value;
                if (this.pointLineSeriesSignal is object) { ApplyIfConstructed(() =>
                {
                    ChartRoutines.UpdateLineAndPointStyle(this.pointLineSeriesSignal, this.lineWidth, value);
                    this.axisSignal.SetValueLabelColor(value);
                    Update(IndicatorUpdateFlags.Appearance);
                }); }
            }
        }

        /// <summary>
        /// Gets or sets width of the indicator lines. Default value is 2.
        /// </summary>
        [Description("Gets or sets the width of the indicator lines.")]
        [DefaultValue(2.0)]
        public double LineWidth
        {
            get { return this.lineWidth; }
            set
            {
                this.lineWidth = value;
                if (this.pointLineSeriesIndicator is object) { ApplyIfConstructed(() =>
                {
                    // Only the transform line receives the new width here; the signal line keeps
                    // its width until it is restyled.
                    ChartRoutines.UpdateLineAndPointStyle(this.pointLineSeriesIndicator, value, this.lineColor);
                    Update(IndicatorUpdateFlags.Appearance);
                }); }
            }
        }

        /// <summary>
        /// Determines whether an indicator is clipped outside the segment it is located in.
        /// If set to true, part of an indicator will be cut off if it does not fit in assigned
        /// trade value area.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get
            {
                return this.limitYToStackSegment;
            }
            set
            {
                this.limitYToStackSegment = value;
                if (this.pointLineSeriesIndicator != null) { ApplyIfConstructed(() =>
                {
                    this.pointLineSeriesIndicator.LimitYToStackSegment = value;
                    // The signal series is checked separately before its clipping is changed.
                    if (this.pointLineSeriesSignal is object) this.pointLineSeriesSignal.LimitYToStackSegment = value;
                    this.axisIndicator.SetVisibilityOfYOutofBoundsValue(value);
                    this.axisSignal.SetVisibilityOfYOutofBoundsValue(value);
                    Update(IndicatorUpdateFlags.Appearance);
                }); }
            }
        }

        #endregion
    }
}
