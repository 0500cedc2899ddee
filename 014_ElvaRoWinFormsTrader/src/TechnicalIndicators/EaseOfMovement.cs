using System.ComponentModel;
using System.Drawing;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// EaseOfMovement represents experimental technical analysis indicator Ease Of Movement (EOM).
    /// The basic idea here is how easy price movement is related to volume.
    /// When an asset exhibits a large change in price with little volume, its price is said to move
    /// easily. And when an asset has a large volume with little price movement, its prices are
    /// displaying little ease of movement.
    /// </summary>
    public class EaseOfMovement : SegmentIndicator
    {
        internal PointLineSeries pointLineSeries;
        internal AxisX axisX;
        internal ValueLabel axis;

        internal int offsetFromStart = 0;

        private const string indicatorAcr = "EOM";
        private const MovingAverageType defaultMovingAverageType = MovingAverageType.SimpleMovingAverage;

        //Default values
        internal int periodCount = 14;
        internal MovingAverageType movingAverageType = MovingAverageType.SimpleMovingAverage;
        internal double scale = 100000000;
        internal Color lineColor = Definitions.AppearanceSettings.IndicatorPale;
        internal double lineWidth = 2;
        internal bool limitYToStackSegment = true;

        /// <summary>
        /// Instantiates a new technical analysis indicator object defined as EaseOfMovement (EOM).
        /// </summary>
        public EaseOfMovement() : base(null, null)
        {
            this.Title = Localization.Strings.EaseOfMovement;
            this.lineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        #region Indicator-specific functions

        private void IndicatorConstructObjects()
        {
            // The series shares the chart's common X axis and this segment's Y axis, so it scrolls
            // with the price data.
            this.pointLineSeries = new PointLineSeries(_view, this.axisX, _segmentYAxis);
            this.pointLineSeries.LineStyle.Width = this.lineWidth;
            this.pointLineSeries.Title.Text = this.Title;
            this.pointLineSeries.Tag = this;
            _view.PointLineSeries.Add(this.pointLineSeries);

            this.pointLineSeries.LimitYToStackSegment = this.limitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(this.pointLineSeries, this.lineWidth, this.lineColor);
            // Initial Y range for the segment.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = this.Title;

            // The segment axis carries the last-value marker and colour; it is registered with the
            // owner so the chart can lay it out and remove it.
            this.axis = new ValueLabel(_owner, this.axisX, _segmentYAxis);
            this.axis.SetValueLabelColor(this.lineColor);
            this.axis.SetVisibilityOfYOutofBoundsValue(this.limitYToStackSegment);
            _owner._indicatorPanes.Add(this.axis);

            // Marks construction complete.
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);

            // The X axis must be fetched before IndicatorConstructObjects, which passes it to the
            // new series and axis.
            this.axisX = _owner._xAxis;      //Fetch the new X axis and axis settings

            this.IndicatorConstructObjects();
        }

        internal override void RemoveIndicator()
        {
            // Series is detached from the view before disposal so the view never holds a disposed
            // series.
            _view.PointLineSeries.Remove(this.pointLineSeries);
            this.pointLineSeries.Dispose();

            this.axis.Dispose();

            // Base cleanup runs last because the series and axis above still use _view and the
            // owner.
            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return this.Title;
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return this.offsetFromStart;
        }

        /// <summary>
        /// Internal function for querying X and Y values used by the indicator. Used by LightningChart Trader Framework.
        /// Note that indicator might return more or less values than there are in daily OHLC data.
        /// GetIndicatorValues()[get_zero_based_series_index][get_value_point_index]
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { this.pointLineSeries.GetYValues() };
        }

        internal double[] PerformCalculations(double[] open, double[] high, double[] low)
        {
            // The open prices set the reference length for offsetFromStart even when another
            // source replaces them, so the offset is measured against the full OHLC series length.
            double[] dataForCalculation = open;
            int openCount = dataForCalculation.Length;

            //Find the source of data
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] resIndicator = _sourceIndicator.GetIndicatorValues();
                // An out-of-range source index falls back to the first series of the source
                // indicator instead of throwing; the corrected index is stored for later calls.
                if (_sourceIndex < 0 || _sourceIndex + 1 > resIndicator.Length) _sourceIndex = 0;
                dataForCalculation = resIndicator[_sourceIndex];
                // Inherits the source indicator's own shift so this line stays aligned with the
                // bars its input was drawn against.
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

            double[] result = TechnicalAnalysisRoutines.CalculateEaseOfMovement(dataForCalculation, high, low, this.PeriodCount, this.Scale, this.MovingAverageType);

            // Records how many leading bars the calculation consumed, e.g. 100 open values and 87
            // results give an offset of 13. A null result resets it to 0.
            if (result != null) this.offsetFromStart = openCount - result.Length;
            else this.offsetFromStart = 0;
            return result;
        }

        internal void DisplayCalculatedValues(double[] xValues, double[] yValues)
        {
            this.pointLineSeries.Clear();

            if (xValues != null && yValues != null)
            {
                double[] xFinalValues = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // Each point takes the X of its bar, both this indicator's warm-up length and the
                    // source's offset further on, so with offsetFromStart 13 and _offset 5 the first value
                    // lands at xValues[18]. xValues must hold 18 entries more than
                    // yValues.
                    xFinalValues[i] = xValues[i + this.offsetFromStart + _offset];
                }

                this.pointLineSeries.AddPoints(xFinalValues, yValues, false);
                // yValues is assumed non-empty here; an empty array would make this index -1.
                this.axis.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // double.MaxValue marks that there is no last value to show on the axis.
                this.axis.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator on the chart gets a chance to redraw auxiliary objects that depend
            // on this one, after the new points are in place.
            foreach (Indicator indicator in _owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }

            this.FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            this.axis.SetValueLabelType(labelType);
        }

        #endregion

        #region Indicator parameters

        /// <summary>
        /// Gets or sets the period length used for Easy Of Movement calculations, in which maximum and minimum
        /// price values are compared. Default value is 14.
        /// </summary>
        [Description("The number of time periods in the Ease of Movement calculations, set to 14 periods by default.")]
        [DefaultValue(14)]
        public int PeriodCount
        {
            get { return this.periodCount; }
            set
            {
                // Values below 1 are raised to 1 rather than rejected.
                if (value < 1) value = 1;
                this.periodCount = value;

                // Recalculation only runs once drawing objects exist; before that the value is
                // just stored.
                if (this.pointLineSeries is object) Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the type of Moving Average to be used for Ease of Movement calculation.
        /// Default value is Simple Moving Average.
        /// </summary>
        [Description("Gets or sets which moving average is used during the calculations.")]
        [DefaultValue(MovingAverageType.SimpleMovingAverage)]
        public MovingAverageType MovingAverageType
        {
            get { return this.movingAverageType; }
            set
            {
                this.movingAverageType = value;

                if (this.pointLineSeries != null) Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the scale used in Easy of Movement calculation. Default value is 100000000.
        /// </summary>
        [Description("Gets or sets the width of the Ease of Movement line.")]
        [DefaultValue(1E8)]
        public double Scale
        {
            get { return this.scale; }
            set
            {
                this.scale = value;

                if (this.pointLineSeries != null) Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the color of the Ease of Movement line.
        /// </summary>
        [Description("Gets or sets the color of the Ease of Movement line.")]
        public Color LineColor
        {
            get { return this.lineColor; }
            set
            {
                this.lineColor = value;
                // Visual changes are queued rather than applied directly, and the lambda uses the
                // new value captured at set time.
                if (this.pointLineSeries != null) { ApplyIfConstructed(() =>
                {
                    ChartRoutines.UpdateLineAndPointStyle(this.pointLineSeries, this.lineWidth, value);
                    this.axis.SetValueLabelColor(value);
                    Update(IndicatorUpdateFlags.Appearance);
                }); }
            }
        }

        /// <summary>
        /// Gets or sets the width of the Ease of Movement line.
        /// </summary>
        [Description("Gets or sets the width of the Ease of Movement line.")]
        [DefaultValue(2.0)]
        public double LineWidth
        {
            get { return this.lineWidth; }
            set
            {
                this.lineWidth = value;
                if (this.pointLineSeries != null) { ApplyIfConstructed(() =>
                {
                    ChartRoutines.UpdateLineAndPointStyle(this.pointLineSeries, value, this.lineColor);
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
                if (this.pointLineSeries != null) { ApplyIfConstructed(() =>
                {
                    this.pointLineSeries.LimitYToStackSegment = value;
                    this.axis.SetVisibilityOfYOutofBoundsValue(value);
                    Update(IndicatorUpdateFlags.Appearance);
                }); }
            }
        }

        #endregion
    }
}
