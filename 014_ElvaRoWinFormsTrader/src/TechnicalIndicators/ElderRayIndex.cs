/*
 * Computes bull and bear power series and draws them as two lines in the indicator's own chart
 * segment, each with a value label showing its latest value. AttachToChart takes the owner's X
 * axis and builds the lines and labels. CalculateColors then derives both series from one input (a
 * source indicator's output, an OHLC field, or the passed dates array) plus highs and lows, and
 * records how many leading bars the result is shorter than its input. Update uses that count
 * together with the source offset to place each value at its matching date, refreshes the labels
 * and notifies the owner's indicators. Property setters store their value at any time but touch
 * chart objects only once the lines exist.
 */
namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    using System;
    using System.ComponentModel;
    using System.Drawing;

    using ElvaRo.WinForms.Charting;
    using ElvaRo.WinForms.Charting.Axes;
    using ElvaRo.WinForms.Charting.SeriesXY;
    using ElvaRo.WinForms.Trader.Routines;

    public class ElderRayIndex : SegmentIndicator
    {
        private const string INDICATOR_TITLE = "Elder-Ray Index";
        private const MovingAverageType DEFAULT_TYPE = MovingAverageType.ExponentialMovingAverage;

        /// <summary>
        /// Kept at 1 or more by the PeriodCount setter and passed to the Elder-Ray calculation.
        /// </summary>
        private int _periodCount = 13;
        internal MovingAverageType _type = DEFAULT_TYPE;
        internal PointLineSeries _bullLine;
        internal PointLineSeries _bearLine;
        internal AxisX _bearBullAxisX;
        internal ValueLabel _bullLabel;
        internal ValueLabel _bearLabel;

        internal Color _bullLineColor = Definitions.AppearanceSettings.UpperLine;
        internal Color _bearLineColor = Definitions.AppearanceSettings.LowerLine;

        internal double _lineWidth = 2;
        /// <summary>
        /// Number of leading input bars with no output value, i.e. input length minus result
        /// length; set by CalculateColors, used by Update to shift dates and reported as the buffer
        /// size for every series.
        /// </summary>
        internal int _correspondingDataOffset;

        /// <summary>
        /// One setting for both lines and both labels, copied onto them at creation and again by
        /// the LimitYToStackSegment setter.
        /// </summary>
        internal bool _limitYToStackSegment = true;

        public ElderRayIndex()
            : base(null, null)
        {
            Title = INDICATOR_TITLE;

            // These go through the setters, but the lines are still null here, so the setters only
            // store the colors.
            BullLineColor = Definitions.AppearanceSettings.UpperLine;
            BearLineColor = Definitions.AppearanceSettings.LowerLine;
        }

        /// <summary>
        /// Create what is needed for chart.
        /// </summary>
        private void CreateBarSeries()
        {
            // Both lines share the owner's X axis and this segment's Y axis, so this must run
            // after base.AttachToChart and after _bearBullAxisX is set.
            _bullLine = new PointLineSeries(_view, _bearBullAxisX, _segmentYAxis);
            _bullLine.LineStyle.Width = LineWidth;
            _bullLine.Title.Text = INDICATOR_TITLE + ".Bear";
            // Tag gives chart-side code a way back from a series to this indicator.
            _bullLine.Tag = this;
            _view.PointLineSeries.Add(_bullLine);

            _bearLine = new PointLineSeries(_view, _bearBullAxisX, _segmentYAxis);
            _bearLine.LineStyle.Width = LineWidth;
            _bearLine.Title.Text = INDICATOR_TITLE + ".Bull";
            _bearLine.Tag = this;
            _view.PointLineSeries.Add(_bearLine);

            // Both lines always start with the same clipping setting.
            _bullLine.LimitYToStackSegment = _bearLine.LimitYToStackSegment = _limitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(_bullLine, LineWidth, _bullLineColor);
            ChartRoutines.UpdateLineAndPointStyle(_bearLine, LineWidth, _bearLineColor);

            // A starting range only; Update calls FitSegmentYAxis once real values are plotted.
            _segmentYAxis.SetRange(0d, 100);

            _segmentYAxis.Title.Text = Title;
            _bullLabel = new ValueLabel(_owner, _bearBullAxisX, _segmentYAxis);
            _bullLabel.SetValueLabelColor(_bullLineColor);
            _bullLabel.SetVisibilityOfYOutofBoundsValue(_limitYToStackSegment);

            // Labels are added to the owner's panes here and disposed in RemoveIndicator.
            _owner._indicatorPanes.Add(_bullLabel);

            _bearLabel = new ValueLabel(_owner, _bearBullAxisX, _segmentYAxis);
            _bearLabel.SetValueLabelColor(_bearLineColor);
            _bearLabel.SetVisibilityOfYOutofBoundsValue(_limitYToStackSegment);

            _owner._indicatorPanes.Add(_bearLabel);

            // Lets the setters' ApplyIfConstructed calls take effect from now on.
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);

            // Must be set before CreateBarSeries, which builds both lines and labels on this axis.
            _bearBullAxisX = _owner._xAxis;

            CreateBarSeries();
        }

        internal override void RemoveIndicator()
        {
            // Each line leaves the view before it is disposed; the base call comes last so shared
            // state such as _view stays usable during this teardown.
            _view.PointLineSeries.Remove(_bullLine);
            _bullLine.Dispose();

            _view.PointLineSeries.Remove(_bearLine);
            _bearLine.Dispose();

            _bullLabel.Dispose();
            _bearLabel.Dispose();

            base.RemoveIndicator();
        }

        /// <summary>
        /// Picks the cursor prefix by which line is hovered; any other series gets the indicator
        /// title.
        /// </summary>
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            if (series == _bullLine)
            {
                return "Bull=";
            }

            if (series == _bearLine)
            {
                return "Bear=";
            }

            return Title;
        }

        /// <summary>
        /// Every series gets the same count, since both lines come from one calculation.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _correspondingDataOffset;
        }

        /// <summary>
        /// Retrieves all indicator values from all chart series.
        /// </summary>
        /// <returns>Double array containing Bull and Bear power series values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Bull comes first and bear second, so a dependent indicator picks bull with source
            // index 0 and bear with 1.
            return new double[][] { _bullLine.GetYValues(), _bearLine.GetYValues() };
        }

        internal void CalculateColors(
            double[] dates,
            double[] highs,
            double[] lows,
            out double[] bullValues,
            out double[] bearValues)
        {
            // inputLength is taken from dates before any replacement, so the offset below is
            // measured against the date count.
            double[] tempValues = dates;
            int inputLength = tempValues.Length;

            // Reset on each run; only a source indicator supplies a nonzero shift.
            _offset = 0;

            if (_sourceIndicator != null)
            {
                // get data from source indicator
                double[][] tempValuesFromIndicators = _sourceIndicator.GetIndicatorValues();

                // An out-of-range index falls back to the first series; for example, index 2
                // against two series becomes 0.
                if ((_sourceIndex < 0) || ((_sourceIndex + 1) > tempValuesFromIndicators.Length))
                {
                    _sourceIndex = 0;
                }

                tempValues = tempValuesFromIndicators[_sourceIndex];

                // get the offset
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] ohlcDataInput = _owner.GetCurrentData();

                // A field with no matching case leaves tempValues as the dates array.
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        tempValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcDataInput);
                        break;
                    case OhlcField.High:
                        tempValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcDataInput);
                        break;
                    case OhlcField.Low:
                        tempValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcDataInput);
                        break;
                    case OhlcField.Close:
                        tempValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcDataInput);
                        break;
                    case OhlcField.Volume:
                        tempValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcDataInput);
                        break;
                    case OhlcField.OpenInterest:
                        tempValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcDataInput);
                        break;
                }
            }

            double[] bulls;
            double[] bears;

            TechnicalAnalysisRoutines.CalculateElderRayIndex(
                tempValues,
                highs,
                lows,
                PeriodCount,
                MovingAverageType,
                out bulls,
                out bears);

            bullValues = bulls;
            bearValues = bears;

            if (bullValues != null)
            {
                // Example: 100 dates and 88 results give 12, so the first result belongs to the
                // 13th bar. A null result gives 0.
                _correspondingDataOffset = inputLength - bullValues.Length;
            }
            else
            {
                _correspondingDataOffset = 0;
            }
        }

        internal void Update(double[] dates, double[] bullValues, double[] bearValues)
        {
            // Cleared first so that missing data leaves no stale points on either line.
            _bullLine.Clear();
            _bearLine.Clear();

            if (dates != null && bullValues != null && bearValues != null)
            {
                // One date per value, taken at i plus both offsets; for example, with offsets 12
                // and 5, value 0 goes to dates[17]. The sum must stay inside dates.
                double[] tempValues = new double[bullValues.Length];

                for (int i = 0; i < bullValues.Length; i++)
                {
                    // Takes the date of the bar both the result's shift and the source indicator's
                    // shift further on.
                    tempValues[i] = dates[i + _correspondingDataOffset + _offset];
                }

                _bullLine.AddPoints(tempValues, bullValues,false);
                _bearLine.AddPoints(tempValues, bearValues,false);

                // Each label shows the last value of its series.
                _bullLabel.SetValueLabelPositionAndText(bullValues[bullValues.Length - 1]);
                _bearLabel.SetValueLabelPositionAndText(bearValues[bearValues.Length - 1]);
            }
            else
            {
                // Without data both labels are given double.MaxValue instead of a value.
                _bullLabel.SetValueLabelPositionAndText(double.MaxValue);
                _bearLabel.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator on the owner is told this one changed, so any that use it as a
            // source can recompute; this also happens when there is no data.
            foreach (Indicator ind in _owner.Indicators)
            {
                ind.OnSourceUpdated(this);
            }

            // Runs after the points are added so the fit covers the new values.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            // Both labels always share one style.
            _bullLabel.SetValueLabelType(type);
            _bearLabel.SetValueLabelType(type);
        }

        /// <summary>
        /// Gets or sets the number of time periods used to calculate the Elder-Ray Index.
        /// </summary>
        [Description("The number of time periods used to calculate the Elder-Ray Index, set to 13 periods by default.")]
        [DefaultValue(typeof(int), "13")]
        public int PeriodCount
        {
            get 
            {
                return _periodCount;
            }

            set 
            {
                // Values below 1 are raised to 1; for example, 0 or -5 is stored as 1.
                if (value < 1)
                {
                    value = 1;
                }

                _periodCount = value;

                // avoid premature updates
                if ((_bullLine != null) && (_bearLine != null))
                {
                    // A data update so the series are recomputed with the new period.
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets which moving average is used during Elder-Ray Index calculations.
        /// </summary>
        [Description("Gets or sets which moving average is used during Elder-Ray Index calculations.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageType
        {
            get
            {
                return _type;
            }

            set
            {
                _type = value;

                // avoid premature updates
                if ((_bullLine != null) && (_bearLine != null))
                {
                    // A data update, since a different average changes the values and not just the
                    // look.
                    Update(IndicatorUpdateFlags.Data);
                }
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
                return _bullLineColor;
            }

            set
            {
                _bullLineColor = value;

                // avoid premature updates
                if (_bullLine != null)
                {
                    // Restyles the line and recolors its label, then runs an appearance-only
                    // update.
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_bullLine, LineWidth, _bullLineColor);
                        _bullLabel.SetValueLabelColor(_bullLineColor);
                        
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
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
                return _bearLineColor;
            }

            set
            {
                _bearLineColor = value;

                // avoid premature updates
                if (_bearLine != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // Mirrors BullLineColor for the bear line and label.
                        ChartRoutines.UpdateLineAndPointStyle(_bearLine, LineWidth, _bearLineColor);
                        _bearLabel.SetValueLabelColor(_bearLineColor);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of indicator's line.
        /// </summary>
        [Description("Gets or sets the width of the indicator lines.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }

            set
            {
                _lineWidth = value;

                // avoid premature updates
                if ((_bullLine != null) && (_bearLine != null))
                {
                    ApplyIfConstructed(() =>
                    {
                        // The new width is applied to both lines with their current colors.
                        ChartRoutines.UpdateLineAndPointStyle(_bullLine, value, BullLineColor);
                        ChartRoutines.UpdateLineAndPointStyle(_bearLine, value, BearLineColor);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets indicator clipping beyond subchart range.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            set
            {
                _limitYToStackSegment = value;

                // avoid premature updates
                if ((_bullLine != null) && (_bearLine != null))
                {
                    ApplyIfConstructed(() =>
                    {
                        // Lines and labels are switched together so the labels follow the lines'
                        // clipping.
                        _bullLine.LimitYToStackSegment = _bearLine.LimitYToStackSegment = value;
                        _bullLabel.SetVisibilityOfYOutofBoundsValue(value);
                        _bearLabel.SetVisibilityOfYOutofBoundsValue(value);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }

            get
            {
                return _limitYToStackSegment;
            }
        }
    }
}
