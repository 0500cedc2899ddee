/*
 * Computes a Skewness-style line for one segment of a trading chart and keeps its chart objects in
 * step with its settings. AttachToChart must run first: it copies the owner's X axis and builds
 * the line series, four fixed horizontal reference lines and a value label. Only after that do
 * property setters request redraws. calculate picks the input (another indicator's output, an OHLC
 * field, or the values passed in), runs TechnicalAnalysisRoutines.CalculateSQNTrend and records
 * how many leading inputs produced no value. updateGraphic then places the results at the matching
 * X positions, updates the label and notifies every indicator on the chart; RemoveIndicator
 * detaches and disposes what constructObjects built.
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
    public class SQNTrend : SegmentIndicator
    {
        /// <summary>
        /// Drawn series, and also the store GetIndicatorValues reads from, so the indicator's
        /// values are whatever the last updateGraphic call put here.
        /// </summary>
        internal PointLineSeries mSerie;
        /// <summary>
        /// Reference lines at Y = 1, 3, 5 and 7, created in constructObjects; each one is added to
        /// _view.ConstantLines and has to be removed and disposed in RemoveIndicator.
        /// </summary>
        internal ConstantLine mConstantLine1;
        internal ConstantLine mConstantLine2;
        internal ConstantLine mConstantLine3;
        internal ConstantLine mConstantLine4;
        internal AxisX mXAxis;
        /// <summary>
        /// Value label registered in _owner._indicatorPanes; it shows the newest computed value and
        /// follows the line's color and clipping setting.
        /// </summary>
        internal ValueLabel mMousePointer;
        /// <summary>
        /// Count of leading inputs with no result, set by calculate as input count minus result
        /// length; used by updateGraphic and GetBufferSize. Separate from the inherited _offset,
        /// which carries the source indicator's offset.
        /// </summary>
        internal int offset = 0;
        private const MovingAverageType DEFAULT_MOVINGAVERAGETYPE = MovingAverageType.SimpleMovingAverage;
        private const string DEFAULT_TITLE = "SQN Trend";


        internal int mPeriodCount = 20;
        internal MovingAverageType mMovingAverageType = MovingAverageType.SimpleMovingAverage;
        internal Color mLineColor = Definitions.AppearanceSettings.IndicatorGreen;
        internal double mLineWidth = 2;
        internal bool mLimitYToStackSegment = true;

        /// <summary>
        /// Values below 1 are stored as 1, so 0 or -5 become 1. A data update is requested only
        /// once mSerie exists, i.e. after AttachToChart; before that the value is simply kept for
        /// calculate.
        /// </summary>
        [Description("The number of time periods in the SQN Trend calculations.")]
        [DefaultValue(typeof(int), "20")]
        public int PeriodCount { get { return mPeriodCount; } set { if (value < 1) value = 1; mPeriodCount = value; if (mSerie != null) Update(IndicatorUpdateFlags.Data); } }

        [Description("Gets or sets which moving average is used during SQN Trend calculations.")]
        [DefaultValue(DEFAULT_MOVINGAVERAGETYPE)]
        public MovingAverageType MovingAverageType { get { return mMovingAverageType; } set { mMovingAverageType = value; if (mSerie != null) Update(IndicatorUpdateFlags.Data); } }

        /// <summary>
        /// Before AttachToChart mSerie is null, so only the field changes; the constructor relies
        /// on this. Afterwards the series style and the label color are changed together so they
        /// stay matched.
        /// </summary>
        [Description("Gets or sets the color of the SQN Trend line.")]
        public Color LineColor {
            get { return mLineColor; }
            set { mLineColor = value; if (mSerie != null) ApplyIfConstructed(() => { ChartRoutines.UpdateLineAndPointStyle(mSerie, LineWidth, value); mMousePointer.SetValueLabelColor(value); Update(IndicatorUpdateFlags.Appearance); }); }
        }

        [Description("Gets or sets the width of the SQN Trend line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth {
            get { return mLineWidth; }
            set { mLineWidth = value; if (mSerie != null) ApplyIfConstructed(() => { ChartRoutines.UpdateLineAndPointStyle(mSerie, value, LineColor); Update(IndicatorUpdateFlags.Appearance); }); }
        }

        /// <summary>
        /// Sets series clipping and the label's out-of-bounds visibility from the same value,
        /// keeping the two consistent.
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
        /// SQN Trend class constructor. Create SQN indicator object.
        /// </summary>
        public SQNTrend() : base(null, null)
        {
            // Both assignments run before the indicator is attached, so the setters only store
            // values that constructObjects applies later.
            Title = Localization.Strings.GetSqnTitle();
            LineColor = Definitions.AppearanceSettings.IndicatorGreen;
        }

        /// <summary>
        /// Requires _view, _segmentYAxis, _owner and mXAxis to be set, which is why AttachToChart
        /// calls it last. _objectsConstructed is set only after every object exists.
        /// </summary>
        private void constructObjects()
        {
            //Create SQN serie
            mSerie = new PointLineSeries(_view, mXAxis, _segmentYAxis);
            mSerie.LineStyle.Width = LineWidth;
            mSerie.Title.Text = Title;
            mSerie.Tag = this;
            _view.PointLineSeries.Add(mSerie);

            //Constant lines
            mConstantLine1 = new ConstantLine(_view, mXAxis, _segmentYAxis);
            mConstantLine1.LineStyle.Width = 1;
            mConstantLine1.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
            mConstantLine1.AllowUserInteraction = false;
            mConstantLine1.Value = 1;
            mConstantLine1.ShowInLegendBox = false;
            mConstantLine1.Behind = true;
            mConstantLine1.LimitYToStackSegment = false;
            mConstantLine1.IncludeInAutoFit = false;
            _view.ConstantLines.Add(mConstantLine1);
            mConstantLine2 = new ConstantLine(_view, mXAxis, _segmentYAxis);
            mConstantLine2.LineStyle.Width = 1;
            mConstantLine2.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
            mConstantLine2.AllowUserInteraction = false;
            mConstantLine2.Value = 3;
            mConstantLine2.ShowInLegendBox = false;
            mConstantLine2.Behind = true;
            mConstantLine2.LimitYToStackSegment = false;
            mConstantLine2.IncludeInAutoFit = false;
            _view.ConstantLines.Add(mConstantLine2);
            mConstantLine3 = new ConstantLine(_view, mXAxis, _segmentYAxis);
            mConstantLine3.LineStyle.Width = 1;
            mConstantLine3.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
            mConstantLine3.AllowUserInteraction = false;
            mConstantLine3.Value = 5;
            mConstantLine3.ShowInLegendBox = false;
            mConstantLine3.Behind = true;
            mConstantLine3.LimitYToStackSegment = false;
            mConstantLine3.IncludeInAutoFit = false;
            _view.ConstantLines.Add(mConstantLine3);
            mConstantLine4 = new ConstantLine(_view, mXAxis, _segmentYAxis);
            mConstantLine4.LineStyle.Width = 1;
            mConstantLine4.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
            mConstantLine4.AllowUserInteraction = false;
            mConstantLine4.Value = 7;
            mConstantLine4.ShowInLegendBox = false;
            mConstantLine4.Behind = true;
            mConstantLine4.LimitYToStackSegment = false;
            mConstantLine4.IncludeInAutoFit = false;
            _view.ConstantLines.Add(mConstantLine4);

            mSerie.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(mSerie, LineWidth, LineColor);
            // Starting Y range before any data; updateGraphic ends with FitSegmentYAxis.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = Title;

            mMousePointer = new ValueLabel(_owner, mXAxis, _segmentYAxis);
            mMousePointer.SetValueLabelColor(LineColor);
            mMousePointer.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(mMousePointer);
            
            _objectsConstructed = true;
        }

        /// <summary>
        /// Order matters: the base call supplies _owner, then the X axis is copied, then
        /// constructObjects uses both.
        /// </summary>
        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            mXAxis = _owner._xAxis;
            constructObjects();
        }

        /// <summary>
        /// Each chart object is removed from its _view collection before being disposed, and
        /// base.RemoveIndicator runs only after this class's objects are gone.
        /// </summary>
        internal override void RemoveIndicator()
        {
            _view.PointLineSeries.Remove(mSerie);
            mSerie.Dispose();
            _view.ConstantLines.Remove(mConstantLine1);
            mConstantLine1.Dispose();
            _view.ConstantLines.Remove(mConstantLine2);
            mConstantLine2.Dispose();
            _view.ConstantLines.Remove(mConstantLine3);
            mConstantLine3.Dispose();
            _view.ConstantLines.Remove(mConstantLine4);
            mConstantLine4.Dispose();
            mMousePointer.Dispose();
            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY graphic)
        {
            return Title;
        }

        /// <summary>
        /// Warm-up count from the last calculate, e.g. 19 when 100 inputs gave 81 results.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY graphic = null)
        {
            return offset;
        }

        /// <summary>
        /// Returns the calculated indicator data as double[][] array. The array holds one array, which contains the Y values of the indicator.
        /// </summary>
        /// <returns>The indicator values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // A single inner array, so an indicator that uses this one as its source reads index
            // 0.
            double[][] values = new double[1][];
            values[0] = mSerie.GetYValues();
            return values;
        }

        /// <summary>
        /// The length of the passed yValues is captured before the input may be replaced, so offset
        /// is measured against those values and not against the chosen source.
        /// </summary>
        internal double[] calculate(double[] yValues)
        {
            int originalIndicatorValuesCount = yValues.Length;
            // Reset so it stays 0 unless a source indicator supplies its own offset.
            _offset = 0;

            if (_sourceIndicator != null)
            {
                double[][] ind = _sourceIndicator.GetIndicatorValues();

                // An out-of-range index falls back to 0: with one array, index 1 gives 1 + 1 > 1
                // and becomes 0; a negative index does the same.
                if (_sourceIndex < 0 || (_sourceIndex + 1) > ind.Length)
                    _sourceIndex = 0;

                yValues = ind[_sourceIndex];
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] data = _owner.GetCurrentData();
                // A field not listed leaves yValues as passed in.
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

            double[] result =  TechnicalAnalysisRoutines.CalculateSQNTrend(yValues, PeriodCount, MovingAverageType);

            // A null result gives offset 0 and is returned unchanged; updateGraphic then takes its
            // null branch.
            if (result != null)
            {
                // For 100 inputs and 81 results, offset = 100 - 81 = 19.
                offset = originalIndicatorValuesCount - result.Length;
            }
            else { offset = 0; }

            return result;
        }

        internal void updateGraphic(double[] xValues, double[] yValues)
        {
            mSerie.Clear();

            // Assumes xValues holds both offsets more entries than yValues. Positions are taken both
            // offsets further on so the line lines up with the bars it was computed from.
            if (xValues != null && yValues != null)
            {
                double[] newXValues = new double[yValues.Length];
                // With offset 19 and _offset 2, yValues[0] is placed at xValues[21].
                for (int i = 0; i < yValues.Length; i++)
                    newXValues[i] = xValues[i + offset + _offset];

                mSerie.AddPoints(newXValues, yValues, false);
                // The label tracks the last, newest value.
                mMousePointer.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // With no data, double.MaxValue is passed to the label instead of a real value.
                mMousePointer.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator on the chart, this one included, is told this source changed, so
            // indicators fed from it can recalculate before the axis is refitted.
            foreach (Indicator indicator in _owner.Indicators)
                indicator.OnSourceUpdated(this);
            FitSegmentYAxis();
        }

        /// <summary>
        /// Hands the chosen label style straight to the value label.
        /// </summary>
        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            mMousePointer.SetValueLabelType(type);
        }
    }
}
