/*
 * Computes a force index series and draws it as one line over a zero reference line in the
 * indicator's own chart segment, with a value label for the latest value. AttachToChart takes the
 * owner's X axis, builds the series, zero line and label, and hooks the Y axis range event;
 * RemoveIndicator unhooks and disposes them. CalculateColor picks the input (a source indicator's
 * output, an OHLC field, or the passed dates array), runs the calculation with volumes, and
 * records the length difference. Update uses that difference together with the source offset to
 * align values with dates. Setters store their value at any time but refresh the chart only once
 * the series exists.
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

    public class EldersForceIndex : SegmentIndicator
    {
        private const string INDICATOR_TITLE = "EFI";

        // determines the number of time periods in the EFI calculations
        private int _periodCount = 13;

        // the color of the EFI series
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorRed;

        // width of the EFI line
        internal double _lineWidth = 2;
        
        // the series for plotting the indicator line
        internal PointLineSeries _powerSeries;

        // constant line for 0 values
        internal ConstantLine _zeroLine;

        internal ValueLabel _powerLabel;

        // the axis used for plotting the indicator
        internal AxisX _axisX;

        /// <summary>
        /// Number of leading input bars with no output value; set in CalculateColor and read by
        /// Update and GetBufferSize.
        /// </summary>
        internal int _correspondingDataOffset;
        
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// Constructs Elder's Force Index.
        /// </summary>
        public EldersForceIndex()
            : base(null, null)
        {
            Title = INDICATOR_TITLE;

            // Goes through the setter, but _powerSeries is still null here, so the color is only
            // stored.
            LineColor = Definitions.AppearanceSettings.IndicatorRed;
        }

        private void CreatePowerLineSeries()
        {
            // construct the series for plotting the indicator
            _powerSeries = new PointLineSeries(_view, _axisX, _segmentYAxis);
            _powerSeries.LineStyle.Width = LineWidth;
            _powerSeries.Title.Text = Title;

            // set indicator backreference for view operations
            _powerSeries.Tag = this;

            _view.PointLineSeries.Add(_powerSeries);

            // The zero line uses the same axes as the series, stays behind it, ignores user
            // interaction and is left out of the legend.
            _zeroLine = new ConstantLine(_view, _axisX, _segmentYAxis);
            _zeroLine.LineStyle.Width = 1;
            _zeroLine.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
            _zeroLine.AllowUserInteraction = false;
            _zeroLine.Value = 0;
            _zeroLine.ShowInLegendBox = false;
            _zeroLine.Behind = true;

            _view.ConstantLines.Add(_zeroLine);

            // The series and the zero line start with the same clipping setting.
            _powerSeries.LimitYToStackSegment = _zeroLine.LimitYToStackSegment = LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(_powerSeries, LineWidth, LineColor);

            _segmentYAxis.Title.Text = Title;
            // Automatic formatting is turned off because the RangeChanged handler sets the label
            // format.
            _segmentYAxis.AutoFormatLabels = false;
            // Subscribed here and unsubscribed first thing in RemoveIndicator.
            _segmentYAxis.RangeChanged += ValueAxisY_RangeChanged;

            _powerLabel = new ValueLabel(_owner, _axisX, _segmentYAxis);
            _powerLabel.SetValueLabelColor(LineColor);
            _powerLabel.SetVisibilityOfYOutofBoundsValue(_limitYToStackSegment);

            _owner._indicatorPanes.Add(_powerLabel);

            // Lets the setters' ApplyIfConstructed calls take effect from now on.
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);

            // Must be set before CreatePowerLineSeries, which builds the series, zero line and
            // label on this axis.
            _axisX = _owner._xAxis;

            CreatePowerLineSeries();
        }

        internal override void RemoveIndicator()
        {
            // Unhooked first, before the chart parts it works with are torn down.
            _segmentYAxis.RangeChanged -= ValueAxisY_RangeChanged;
            _view.PointLineSeries.Remove(_powerSeries);
            _powerSeries.Dispose();

            _view.ConstantLines.Remove(_zeroLine);
            _zeroLine.Dispose();

            _powerLabel.Dispose();

            base.RemoveIndicator();
        }

        /// <summary>
        /// The same title for every series, including the zero line.
        /// </summary>
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _correspondingDataOffset;
        }

        /// <summary>
        /// Retrieves all indicator values from all chart series.
        /// </summary>
        /// <returns>Double array containing Force Index series values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // A single series, so a dependent indicator's source index resolves to 0.
            return new double[][] { _powerSeries.GetYValues() };
        }

        /// <summary>
        /// Works out a label format for the axis's new range. If it differs from the current one,
        /// rendering of this pass is cancelled and the new format stored; once the formats match,
        /// the event leaves rendering alone.
        /// </summary>
        private void ValueAxisY_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            string labelFormat = ChartRoutines.GetABCSuffix(e.Axis);

            if (e.Axis.GetLabelsFormat() != labelFormat)
            {
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = labelFormat;
            }
        }

        internal double[] CalculateColor(
            double[] dates,
            double[] volumes,
            int magicConst)
        {
            // inputLength is taken from dates before any replacement, so the offset is measured
            // against the date count.
            double[] tempValues = dates;
            int inputLength = tempValues.Length;

            _offset = 0;

            if (_sourceIndicator != null)
            {
                // get data from source indicator
                double[][] tempValuesFromIndicators = _sourceIndicator.GetIndicatorValues();

                // An out-of-range index falls back to the first series.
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

            double[] effectValues = TechnicalAnalysisRoutines.CalculateEldersForceIndex(tempValues, volumes, magicConst);

            if (effectValues != null)
            {
                // Example: 50 dates and 49 results give 1, so the first result belongs to the
                // second bar. A null result gives 0.
                _correspondingDataOffset = inputLength - effectValues.Length;
            }
            else
            {
                _correspondingDataOffset = 0;
            }

            return effectValues;
        }

        internal void Update(double[] dates, double[] effectValues)
        {
            // Cleared first so that missing data leaves no stale points.
            _powerSeries.Clear();
           
            if (dates != null && effectValues != null)
            {

                // One date per value; for example, with offsets 1 and 0, value i goes to dates[i +
                // 1]. The sum must stay inside dates.
                double[] tempDates = new double[effectValues.Length];

                for (int i = 0; i < effectValues.Length; i++)
                {
                    // Places each value at the date both offsets further on, so it lines up with the
                    // input bar it comes from.
                    tempDates[i] = dates[i + _correspondingDataOffset + _offset];
                }

                _powerSeries.AddPoints(tempDates, effectValues,false);

                // The label shows the last value of the series.
                _powerLabel.SetValueLabelPositionAndText(effectValues[effectValues.Length - 1]);
            }
            else
            {
                // Without data the label is given double.MaxValue instead of a value.
                _powerLabel.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator on the owner is told this one changed, so dependents can recompute;
            // this also happens when there is no data.
            foreach (Indicator ind in _owner.Indicators)
            {
                ind.OnSourceUpdated(this);
            }

            // Runs after the points are added so the fit covers the new values.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            _powerLabel.SetValueLabelType(type);
        }

        /// <summary>
        /// Gets or sets number of periods used for EFI calculations.
        /// </summary>
        [Description("The number of time periods in the Elder's Force Index calculations, set to 13 periods by default.")]
        [DefaultValue(typeof(int), "13")]
        public int PeriodCount
        {
            get 
            {
                return _periodCount;
            }

            set 
            {
                // Values below 1 are raised to 1; for example, 0 is stored as 1.
                if (value < 1)
                {
                    value = 1;
                }

                _periodCount = value;

                // avoid premature updates
                if (_powerSeries != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets EFI color.
        /// </summary>
        [Description("Gets or sets the color of the Elder's Force Index line.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }

            set
            {
                _lineColor = value;

                // avoid premature updates
                if (_powerSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // Restyles the line and recolors its label, then runs an appearance-only
                        // update.
                        ChartRoutines.UpdateLineAndPointStyle(_powerSeries, LineWidth, _lineColor);

                        _powerLabel.SetValueLabelColor(_lineColor);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of EFI.
        /// </summary>
        [Description("Gets or sets the width of the Elder's Force Index line.")]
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
                if (_powerSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // The new width is applied with the current color.
                        ChartRoutines.UpdateLineAndPointStyle(_powerSeries, value, LineColor);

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
                if (_powerSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // The series and the zero line are switched together, and the label
                        // follows the same setting.
                        _powerSeries.LimitYToStackSegment = _zeroLine.LimitYToStackSegment = value;

                        _powerLabel.SetVisibilityOfYOutofBoundsValue(value);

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
