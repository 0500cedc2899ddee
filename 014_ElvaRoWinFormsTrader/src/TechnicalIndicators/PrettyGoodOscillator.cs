/*
 * Draws a Pretty Good Oscillator line in its own segment, with the Y axis set to 0 to 100 and a
 * value label beside it. The line is computed from a price series plus high and low values, using
 * two period counts and two moving average types. AttachToChart creates the series and label.
 * CalculatePrettyGoodOscillatorValues may replace the price series with an output of another
 * indicator or an OHLC column, then records the warm-up length and the inherited offset.
 * UpdateData reads both when it picks X values for the points, so it must follow the calculation.
 * The period and moving average setters request a data recalculation once the series exists; the
 * appearance setters only restyle.
 */
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System;
using System.ComponentModel;
using System.Drawing;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    public class PrettyGoodOscillator : SegmentIndicator
    {

        #region Private members

        /// <summary>
        /// Null until InitializeObjects runs; the setters use it to tell whether the indicator is
        /// attached.
        /// </summary>
        PointLineSeries pointLine;
        AxisX view_axis_X;
        ValueLabel valueIndicator;
        /// <summary>
        /// Count of leading bars without a value: the input length minus the result length.
        /// UpdateData and GetBufferSize both read it.
        /// </summary>
        int indicatorStartIndex;

        private const string TITLE = "PGO";

        const MovingAverageType DEFAULT_ATR_MA = MovingAverageType.SimpleMovingAverage;
        const MovingAverageType DEFAULT_ATR_MA_TYPE = MovingAverageType.ExponentialMovingAverage;


        int _averageTruePeriodCount = 14;
        int _maPeriodCount = 14;
        /// <summary>
        /// The close-based average starts as the simple moving average given by DEFAULT_ATR_MA.
        /// </summary>
        MovingAverageType _movingAverage = DEFAULT_ATR_MA;
        Color _lineColor = Definitions.AppearanceSettings.IndicatorOrange;
        double _lineWidth = 2;
        MovingAverageType _averageTrueMovingAverage;
        bool _limitYToStackSegment = true;
        #endregion




        #region Public properties.

        /// <summary>
        /// The number of time periods used to calculate the moving averages.
        /// </summary>
        [Description("The number of time periods used to calculate the moving averages.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCountMA
        {
            get { return _maPeriodCount; }
            set
            {
                // Values below 1 are raised to 1, so 0 or -5 become 1. A data recalculation is
                // requested only once the series exists.
                if (value < 1)
                    value = 1;
                _maPeriodCount = value;
                if (pointLine != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// The number of time periods used to calculate the Average True Range.
        /// </summary>
        [Description("The number of time periods used to calculate the Average True Range.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCountATR
        {
            get { return _averageTruePeriodCount; }
            set
            {
                // The same lower bound of 1 applies to the ATR period, and recalculation likewise
                // waits for attachment.
                if (value < 1)
                    value = 1;
                _averageTruePeriodCount = value;
                if (pointLine != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the type of the Close value based moving average.
        /// </summary>
        [Description("Gets or sets the type of the Close value based moving average.")]
        [DefaultValue(MovingAverageType.SimpleMovingAverage)]
        public MovingAverageType MovingAverageMA
        {
            get { return _movingAverage; }
            set
            {
                // Any type is accepted without checks. Before attachment it is only stored and is
                // used by the next calculation.
                _movingAverage = value;
                if (pointLine != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the type of the Average True Range based moving average.
        /// </summary>
        [Description("Gets or sets the type of the Average True Range based moving average.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageATR
        {
            get { return _averageTrueMovingAverage; }
            set
            {
                // Stored unchecked, and used by the next recalculation once the series exists.
                _averageTrueMovingAverage = value;
                if (pointLine != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the color of the Pretty Good Oscillator line.
        /// </summary>
        [Description("Gets or sets the color of the Pretty Good Oscillator line.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                // Before attachment the color is only stored, and InitializeObjects applies it
                // later.
                if (pointLine != null)
                {
                    ApplyIfConstructed(() =>
                        {
                            // Passes the stored width so the restyle keeps it.
                            ChartRoutines.UpdateLineAndPointStyle(pointLine, LineWidth, value);
                            valueIndicator.SetValueLabelColor(value);
                            Update(IndicatorUpdateFlags.Appearance);
                        });
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the Pretty Good Oscillator line.
        /// </summary>
        [Description("Gets or sets the width of the Pretty Good Oscillator line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                if (pointLine != null)
                {
                    ApplyIfConstructed(() =>
                        {
                            ChartRoutines.UpdateLineAndPointStyle(pointLine, value, LineColor);
                            Update(IndicatorUpdateFlags.Appearance);
                        });
                }
            }
        }

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                if (pointLine != null)
                {
                    ApplyIfConstructed(() =>
                        {
                            // Series clipping and label visibility are kept in step by setting
                            // both from the same value.
                            pointLine.LimitYToStackSegment = value;
                            valueIndicator.SetVisibilityOfYOutofBoundsValue(value);
                            Update(IndicatorUpdateFlags.Appearance);
                        });
                }
            }
        }
        #endregion



        public PrettyGoodOscillator()
            : base(null, null)
        {
            Title = Localization.Strings.Indicator_Pretty_good_oscillator;
            // pointLine is null here, so this only records the color.
            this.LineColor = Definitions.AppearanceSettings.IndicatorOrange;
        }

        /// <summary>
        /// Creates the series on the chart's X axis and the segment's Y axis, fixes that axis to
        /// 0..100, and registers the value label with the owner. The constructed flag is set only
        /// after both objects exist.
        /// </summary>
        void InitializeObjects()
        {
            pointLine = new PointLineSeries(_view, view_axis_X, _segmentYAxis);
            pointLine.LineStyle.Width = LineWidth;
            pointLine.Title.Text = Title;
            pointLine.Tag = this;
            _view.PointLineSeries.Add(pointLine);
            pointLine.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(pointLine, LineWidth, LineColor);
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = Title;

            valueIndicator = new ValueLabel(_owner, view_axis_X, _segmentYAxis);
            valueIndicator.SetValueLabelColor(LineColor);
            valueIndicator.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(valueIndicator);

            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            // The X axis is read from _owner after the base call, and InitializeObjects then needs
            // that axis.
            base.AttachToChart(owner);

            view_axis_X = _owner._xAxis;

            InitializeObjects();
        }


        internal override void RemoveIndicator()
        {
            // Removes the series from the view before disposing it, and calls the base last. Both
            // objects are dereferenced directly, so AttachToChart must have run first.
            _view.PointLineSeries.Remove(pointLine);
            pointLine.Dispose();
            valueIndicator.Dispose();

            base.RemoveIndicator();
        }


        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }


        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // The warm-up length from the latest calculation.
            return indicatorStartIndex;
        }

        /// <summary>
        /// This function returns the indicator line's Y values as a double[][] with a single array.
        /// </summary>
        /// <returns>A double[][] with the points' Y values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // One output array, so dependents reading this end up with source index 0.
            return new double[][] { pointLine.GetYValues() };
        }



        internal double[] CalculatePrettyGoodOscillatorValues(double[] closeValues, double[] highValues, double[] lowValues)
        {
            // Starts as the close prices and may be replaced by a source below. High and low
            // always come from the arguments.
            double[] pgoArr = closeValues;
            // Taken before any replacement, so the start index is measured against the length of
            // the close array passed in.
            int dataPointCount = pgoArr.Length;

            // Cleared so that an OHLC field or the plain close input gives no shift.
            _offset = 0;

            if (_sourceIndicator != null)
            {
                var res = _sourceIndicator.GetIndicatorValues();
                // A negative or too large index becomes 0; with a single output array, index 1
                // fails the test 1 + 1 > 1.
                if (_sourceIndex < 0 || _sourceIndex + 1 > res.Length)
                    _sourceIndex = 0;
                pgoArr = res[_sourceIndex];

                // The source's offset is inherited so the points line up with the bars that the
                // source used.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField.HasValue)
            {
                // With no indicator source, a set field swaps in that column of the chart's
                // current data; otherwise the close prices are kept.
                OhlcData[] _ohlcData = _owner.GetCurrentData();

                if (_sourceField.HasValue)
                    switch (_sourceField.Value)
                    {
                        case OhlcField.Open:
                            pgoArr = OhlcDataRoutines.GetOpenValuesFromOhlcData(_ohlcData);
                            break;
                        case OhlcField.High:
                            pgoArr = OhlcDataRoutines.GetHighValuesFromOhlcData(_ohlcData);
                            break;
                        case OhlcField.Low:
                            pgoArr = OhlcDataRoutines.GetLowValuesFromOhlcData(_ohlcData);
                            break;
                        case OhlcField.Close:
                            pgoArr = OhlcDataRoutines.GetCloseValuesFromOhlcData(_ohlcData);
                            break;
                        case OhlcField.Volume:
                            pgoArr = OhlcDataRoutines.GetVolumeValuesFromOhlcData(_ohlcData);
                            break;
                        case OhlcField.OpenInterest:
                            pgoArr = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(_ohlcData);
                            break;
                    }
            }


            // The price series, high, low, both period counts and both moving average types all go
            // to the calculation. The length of the result then fixes the warm-up.
            var prettyGoodOscillatorValues = TechnicalAnalysisRoutines.CalculatePrettyGoodOscillator(pgoArr,
                                                                                                  highValues,
                                                                                                  lowValues,
                                                                                                  PeriodCountMA,
                                                                                                  PeriodCountATR,
                                                                                                  MovingAverageMA,
                                                                                                  MovingAverageATR
                                                                                                  );





            // For example, 100 close values and 86 results give a start index of 14; a null result
            // gives 0.
            if (prettyGoodOscillatorValues != null)
                indicatorStartIndex = dataPointCount - prettyGoodOscillatorValues.Length;
            else
                indicatorStartIndex = 0;

            return prettyGoodOscillatorValues;
        }

        internal void UpdateData(double[] xValues, double[] yValues)
        {
            // Cleared first, so the line empties even when no arrays are given.
            pointLine.Clear();
            if (xValues != null && yValues != null)
            {
                // A non-null yValues must be non-empty for the label step below.
                double[] newXValues = new double[yValues.Length];
                // X values are picked by index, not shifted by adding to them. With a start index
                // of 14 and an offset of 0, point 0 takes xValues[14], so xValues needs at least
                // yValues.Length + indicatorStartIndex + _offset entries.
                for (int h = 0; h < yValues.Length; h++)
                {
                    // Each point takes the X the warm-up and the inherited source offset further on, so it
                    // lines up with its bar.
                    newXValues[h] = xValues[h + indicatorStartIndex + _offset];
                }

                pointLine.AddPoints(newXValues, yValues, false);

                // The label shows the newest value, the last element.
                valueIndicator.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // With no arrays there is no last value, so double.MaxValue is passed in its
                // place.
                valueIndicator.SetValueLabelPositionAndText(double.MaxValue);
            }


            // Update MAs and other dependent indicators
            foreach (var indi in _owner.Indicators)
                indi.OnSourceUpdated(this);

            // Fitting comes after the points are added and dependents are notified, so it works on
            // the new data.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType location)
        {
            // Only the label's placement is changed; the line is not affected.
            valueIndicator.SetValueLabelType(location);
        }


    }
}
