/*
 * Computes a skewness line for one segment of a trading chart and keeps its series and value label
 * in step with its settings. AttachToChart copies the owner's X axis and then builds both objects;
 * property setters only trigger updates after that. calculate selects the input from a source
 * indicator, an OHLC field or the passed values, runs TechnicalAnalysisRoutines.CalculateSkewness
 * and records how many leading inputs gave no result. updateGraphic places the results on the X
 * axis, sets the label, notifies all chart indicators and refits the Y axis. RemoveIndicator
 * removes and disposes the series and the label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Trader.Routines;
using System.ComponentModel;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    public class Skewness : SegmentIndicator
    {
        /// <summary>
        /// The drawn series, which GetIndicatorValues reads back; it is null until AttachToChart,
        /// and the setters test it to decide whether to request updates.
        /// </summary>
        internal PointLineSeries mSerie;
        internal AxisX mXAxis;
        internal ValueLabel mMousePointer;
        /// <summary>
        /// Leading inputs without a result, recomputed by each calculate call; the inherited
        /// _offset separately holds the source indicator's offset.
        /// </summary>
        internal int offset = 0;
        private const MovingAverageType DEFAULT_MOVINGAVERAGETYPE = MovingAverageType.None;
        private const string DEFAULT_TITLE = "Skewness";

        internal int mPeriodCount = 20;
        /// <summary>
        /// Defaults to no moving average, matching DEFAULT_MOVINGAVERAGETYPE, which the designer
        /// DefaultValue refers to.
        /// </summary>
        internal MovingAverageType mMovingAverageType = MovingAverageType.None;
        internal Color mLineColor = Definitions.AppearanceSettings.IndicatorPale;
        internal double mLineWidth = 2;
        internal bool mLimitYToStackSegment = true;

        /// <summary>
        /// Clamped to at least 1, so 0 is stored as 1; a data update follows only after the series
        /// exists.
        /// </summary>
        [Description("The number of time periods in the Skewness calculations, set to 20 periods by default.")]
        [DefaultValue(typeof(int), "20")]
        public int PeriodCount { get { return mPeriodCount; } set { if (value < 1) value = 1; mPeriodCount = value; if (mSerie != null) Update(IndicatorUpdateFlags.Data); } }

        [Description("Gets or sets which moving average is used during Skewness calculations.")]
        [DefaultValue(DEFAULT_MOVINGAVERAGETYPE)]
        public MovingAverageType MovingAverageType { get { return mMovingAverageType; } set { mMovingAverageType = value; if (mSerie != null) Update(IndicatorUpdateFlags.Data); } }

        /// <summary>
        /// Series style and label color change together once attached; before that only the field
        /// is stored.
        /// </summary>
        [Description("Gets or sets the color of the Skewness line.")]
        public Color LineColor {
            get { return mLineColor; }
            set { mLineColor = value; if (mSerie != null) ApplyIfConstructed(() => { ChartRoutines.UpdateLineAndPointStyle(mSerie, LineWidth, value); mMousePointer.SetValueLabelColor(value); Update(IndicatorUpdateFlags.Appearance); }); }
        }

        [Description("Gets or sets the width of the Skewness line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth {
            get { return mLineWidth; }
            set { mLineWidth = value; if (mSerie != null) ApplyIfConstructed(() => { ChartRoutines.UpdateLineAndPointStyle(mSerie, value, LineColor); Update(IndicatorUpdateFlags.Appearance); }); }
        }

        /// <summary>
        /// One value drives both the series clipping and whether the label shows out-of-bounds
        /// values.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return mLimitYToStackSegment; }
            set
            {
                mLimitYToStackSegment = value;
                if (mSerie != null)
                    ApplyIfConstructed(() =>
                    {
                        mSerie.LimitYToStackSegment = value;
                        mMousePointer.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }


        /// <summary>
        /// Skewness class constructor. Create Skewness indicator object.
        /// </summary>
        public Skewness() : base(null, null)
        {
            // mSerie is still null here, so the LineColor setter only stores the color.
            Title = Localization.Strings.GetSkewnessTitle();
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        /// <summary>
        /// Runs from AttachToChart once _owner and mXAxis are available; marks the objects as
        /// constructed only at the end.
        /// </summary>
        private void constructObjects()
        {
            //Create Skewness serie
            mSerie = new PointLineSeries(_view, mXAxis, _segmentYAxis);
            mSerie.LineStyle.Width = LineWidth;
            mSerie.Title.Text = Title;
            mSerie.Tag = this;
            _view.PointLineSeries.Add(mSerie);
            mSerie.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(mSerie, LineWidth, LineColor);
            // Initial Y range only; the axis is refitted at the end of updateGraphic.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = Title;

            mMousePointer = new ValueLabel(_owner, mXAxis, _segmentYAxis);
            mMousePointer.SetValueLabelColor(LineColor);
            mMousePointer.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(mMousePointer);

            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            mXAxis = _owner._xAxis;
            constructObjects();
        }

        /// <summary>
        /// The series is taken out of _view before disposal, and base.RemoveIndicator runs last.
        /// </summary>
        internal override void RemoveIndicator()
        {
            _view.PointLineSeries.Remove(mSerie);
            mSerie.Dispose();
            mMousePointer.Dispose();
            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY graphic)
        {
            return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY graphic = null)
        {
            // E.g. 20 inputs yielding 1 result gives 19.
            return offset;
        }

        /// <summary>
        /// Returns the calculated indicator data as double[][] array. The array holds one array, which contains the Y values of the indicator.
        /// </summary>
        /// <returns>The indicator values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // The outer array has one element, so a dependent indicator reads index 0.
            double[][] values = new double[1][];
            values[0] = mSerie.GetYValues();
            return values;
        }

        internal double[] calculate(double[] yValues)
        {
            // Measured before yValues may be swapped for another source, so offset compares
            // against the passed values.
            int originalIndicatorValuesCount = yValues.Length;
            _offset = 0;

            if (_sourceIndicator != null)
            {
                double[][] ind = _sourceIndicator.GetIndicatorValues();

                // An index below 0 or past the last array falls back to 0, e.g. index 2 with two
                // arrays.
                if (_sourceIndex < 0 || (_sourceIndex + 1) > ind.Length)
                    _sourceIndex = 0;

                yValues = ind[_sourceIndex];
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] data = _owner.GetCurrentData();
                // Any field not listed here keeps the passed yValues.
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        yValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        yValues = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        yValues = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        yValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        yValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        yValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            double[] result = TechnicalAnalysisRoutines.CalculateSkewness(yValues, PeriodCount, MovingAverageType);

            // A null result resets offset to 0 and is passed on as is.
            if (result != null)
            {
                offset = originalIndicatorValuesCount - result.Length;
            }
            else { offset = 0; }

            return result;
        }

        /// <summary>
        /// xValues is expected to hold the offsets plus as many entries as yValues. Each point takes the X
        /// this indicator's warm-up plus the source's offset further on.
        /// </summary>
        internal void updateGraphic(double[] xValues, double[] yValues)
        {
            mSerie.Clear();

            if (xValues != null && yValues != null)
            {
                double[] newXValues = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                    newXValues[i] = xValues[i + offset + _offset];

                mSerie.AddPoints(newXValues, yValues, false);
                // The label shows the newest value.
                mMousePointer.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // Without data, the label receives double.MaxValue in place of a value.
                mMousePointer.SetValueLabelPositionAndText(double.MaxValue);
            }

            // All indicators, including this one, get OnSourceUpdated so those fed from it can
            // recalculate.
            foreach (Indicator indicator in _owner.Indicators)
                indicator.OnSourceUpdated(this);
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            mMousePointer.SetValueLabelType(type);
        }
    }
}
