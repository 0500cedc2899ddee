/*
 * Plots a Skewness line in a separate chart segment, with a value label that shows the most recent
 * result. The line and label are created only when the indicator is attached to a chart through
 * CompleteWithChart, and until then every property change callback returns early. Data properties
 * trigger a recalculation, while color, width and clipping restyle the existing series inside
 * Begin_InternalChange. ProcessValues selects the input from a parent indicator, an OHLC field or
 * the given array, calls the Skewness calculation and stores the leading gap. Refresh uses that
 * gap and the offset to draw the results under their bars, then notifies all chart indicators.
 */
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Trader;
using ElvaRo.WPF.Trader.Routines;
using ElvaRo.WPF.Charting;
using System.ComponentModel;
using System.Collections.Generic;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Lives on the segment axis yAxisSeg from SegmentIndicator; OnRemove undoes everything
    /// UpdateSeries adds.
    /// </summary>
    public class Skewness : SegmentIndicator
    {

        #region CONSTANTS
        private const MovingAverageType INIT_MOVING_AVERAGE_TYPE = MovingAverageType.None;
        private const string DEFAULT_TITLE = "Skewness";
        #endregion

        #region Public Dependency Properties

        /// <summary>
        /// The number of time periods in the Skewness calculations, set to 20 periods by default.
        /// </summary>
        [DefaultValue(typeof(int), "20")]
        [Description("The number of time periods in the Skewness calculations, set to 20 periods by default.")]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }
        /// <summary>
        /// A new value below 1 is replaced by 1. That assignment raises this callback again with 1,
        /// which updates, and the outer callback then updates once more.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(
            "PeriodCount", typeof(int), typeof(Skewness), new PropertyMetadata(20,
            delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
            {
                Skewness ind = (Skewness)sender;
                // A null series means the indicator is not attached yet, so the stored value is
                // picked up later by UpdateSeries.
                if (ind._skewness == null) return;
                if ((int)e.NewValue < 1) ind.PeriodCount = 1;
                ind.Update(IndicatorUpdateFlags.Data);
            }));


        /// <summary>
        /// Gets or sets which moving average is used during Skewness calculations.
        /// </summary>
		[DefaultValue(MovingAverageType.None)]
		[Description("Gets or sets which moving average is used during Skewness calculations.")]
        public MovingAverageType MovingAverageType
        {
            get { return (MovingAverageType)GetValue(MovingAverageTypeProperty); }
            set { SetValue(MovingAverageTypeProperty, value); }
        }
        /// <summary>
        /// The default is None, as opposed to SimpleMovingAverage in SQNTrend; a change only reruns
        /// the calculation.
        /// </summary>
        public static readonly DependencyProperty MovingAverageTypeProperty = DependencyProperty.Register(
            "MovingAverageType", typeof(MovingAverageType), typeof(Skewness), new PropertyMetadata(MovingAverageType.None, 
            delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
            {
                Skewness ind = (Skewness)sender;
                if (ind._skewness == null) return;
                ind.Update(IndicatorUpdateFlags.Data);
            }));

        /// <summary>
        /// Gets or sets the color of the Skewness line.
        /// </summary>
		[Description("Gets or sets the color of the Skewness line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            "LineColor", typeof(Color), typeof(Skewness), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorPale, 
            delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
            {
                Skewness ind = (Skewness)sender;
                if (ind._skewness == null) return;
                // Applies the new color to both the series and its value label in one
                // Begin_InternalChange block.
                ind.Begin_InternalChange(delegate
                {
                    ChartRoutines.UpdateLineAndPointStyle(ind._skewness, ind.LineWidth, (Color)e.NewValue);
                    ind.valueLabel.SetValueLabelStyle((Color)e.NewValue);
                    ind.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// Gets or sets the width of the Skewness line.
        /// </summary>
        [DefaultValue(typeof(double), "2")]
        [Description("Gets or sets the width of the Skewness line.")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "LineWidth", typeof(double), typeof(Skewness), new PropertyMetadata(2D, 
            delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
            {
                Skewness ind = (Skewness)sender;
                if (ind._skewness == null) return;
                ind.Begin_InternalChange(delegate
                {
                    // Combines the new width from the event with the current LineColor.
                    ChartRoutines.UpdateLineAndPointStyle(ind._skewness, (double)e.NewValue, ind.LineColor);
                    ind.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [DefaultValue(true)]
        [Description("Indicator is clipped outside the segment it belongs to.")]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        /// <summary>
        /// True keeps the line inside its segment and hides the value label; false draws the line
        /// past the segment and shows the label.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
            "LimitYToStackSegment", typeof(bool), typeof(Skewness),
            new PropertyMetadata(true,
                delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                {                    
                    Skewness ind = (Skewness)sender;
                    if (ind._skewness == null)
                        return;
                    ind.Begin_InternalChange(delegate
                    {
                        ind._skewness.LimitYToStackSegment = (bool)e.NewValue;
                        ind.valueLabel.SetHidden((bool)e.NewValue);
                        ind.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));
               
        #endregion

        #region Private and Internal member data
        /// <summary>
        /// The only plotted series; it is null until UpdateSeries runs, and every callback tests it
        /// for that.
        /// </summary>
        internal PointLineSeries _skewness;
        internal AxisX _xAxis;

        internal ValueLabelLine valueLabel;
		/// <summary>
		/// Number of leading input values that got no result, set by ProcessValues and read by
		/// Refresh and GetFirstPointIndex.
		/// </summary>
		internal int _valuesAddedFromStart;

        #endregion

        /// <summary>
        /// This LineColor assignment is only stored, because _skewness is still null when the
        /// callback runs.
        /// </summary>
        public Skewness() : base(null, null)
        {
            Title = DEFAULT_TITLE;
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        /// <summary>
        /// Runs once from CompleteWithChart after _xAxis is assigned; each object made here is
        /// removed in OnRemove.
        /// </summary>
        private void UpdateSeries()
        {
            _skewness = new PointLineSeries(OwnerView, _xAxis, yAxisSeg);
            _skewness.LineStyle.Width = LineWidth;
            _skewness.Title.Text = Title;
            _skewness.Tag = this;
            OwnerView.PointLineSeries.Add(_skewness);

            // Applies the stored clipping, width and color to the new series, because the
            // callbacks skipped them while the series was null.
            _skewness.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_skewness, LineWidth, LineColor);
            // The y range is set to 0 to 100 here, whatever values the calculation produces.
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;
            valueLabel = new ValueLabelLine(OwnerChart, _xAxis, yAxisSeg);
            valueLabel.SetValueLabelStyle(LineColor);
            // The label starts hidden whenever the line is clipped to its segment.
            valueLabel.SetHidden(LimitYToStackSegment);
            // The label is kept in the chart's volumeGridLines, not the view, and OnRemove closes
            // it instead of removing it from a view list.
            OwnerChart.volumeGridLines.Add(valueLabel);

            IsInitialized = true;
        }

        internal override void CompleteWithChart(TradingChart ownerChart)
        {
            base.CompleteWithChart(ownerChart);
            // The main x axis must be known before UpdateSeries creates objects on it.
            _xAxis = OwnerChart.xAxisMain;
            UpdateSeries();
        }

        internal override void OnRemove()
        {
            // Removes the series from the view before disposing it, closes the label, and then
            // hands off to the base class.
            OwnerView.PointLineSeries.Remove(_skewness);
            _skewness.Dispose();
            valueLabel.Close();
            base.OnRemove();
        }

		internal override string GetSeriesTitle(SeriesBaseXY series)
		{
			return Title;
		}

		internal override int GetFirstPointIndex(SeriesBaseXY series = null)
		{
			// Zero before the first calculation, and also whenever the last calculation returned
			// null.
			return _valuesAddedFromStart;
		}

        public override double[][] GetIndicatorValues()
        {
            // A single array of the plotted y values; ProcessValues resets any other requested
            // index to 0.
            return new double[][] { _skewness.GetYValues() };
        }

        internal double[] ProcessValues(double[] values)
        {
			// The length comes from the argument before it may be replaced by parent or OHLC
			// values, and the gap is measured against it.
			int valuesSize = values.Length;
            // Starts at zero and is set only when a parent source supplies its own offset.
            indicatorOffset = 0;
            
			if (_source != null)
            {
                double[][] parentIndicatorValues = _source.GetIndicatorValues();
                // A negative or too-large index is written back as 0; with a parent that returns
                // two arrays, index 5 becomes 0.
                if (_seriesIndex < 0  ||  _seriesIndex+1 > parentIndicatorValues.Length) _seriesIndex = 0;
                values = parentIndicatorValues[_seriesIndex];
                // Copies the parent's offset, because the parent's values already begin that many
                // bars into the x values.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField.HasValue)
            {
				// For an OHLC field the input is the chart's current data, not the values
				// argument.
				OhlcData[] ohlc = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlc);
                        break;
                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlc);
                        break;
                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlc);
                        break;
                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlc);
                        break;
                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlc);
                        break;
                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlc);
                        break;
                }
            }
            // Example: 100 input values with 81 results give _valuesAddedFromStart = 100 - 81 =
            // 19.
            var calculated = TechnicalAnalysisRoutines.CalculateSkewness(values, PeriodCount, MovingAverageType);

			if (calculated != null)
			{
				_valuesAddedFromStart = valuesSize - calculated.Length;
			}
			else
			{
				_valuesAddedFromStart = 0;
			}

            return calculated;
        }

        /// <summary>
        /// Redraws the line; yValues[i] is placed at the xValues entry the leading gap and the
        /// parent offset past i, so xValues needs those plus yValues.Length items.
        /// </summary>
        internal void Refresh(double[] xValues, double[] yValues)
        {
            // Clears old points so that a shorter result leaves none behind.
            _skewness.Clear();
            if (xValues != null && yValues != null)
            {
                double[] xValuesCopy = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
					// Example: with 19 leading values skipped and offset 0, the first result
					// is drawn at xValues[19], under the bar it was computed for.
					xValuesCopy[i] = xValues[i + _valuesAddedFromStart + indicatorOffset];
                }                
                _skewness.AddPoints(xValuesCopy, yValues, false);
				// The label shows the last, newest value.
				valueLabel.SetValue(yValues[yValues.Length - 1]);
            }
            else
            {
                // double.MaxValue is sent to the label when there are no x or y values.
                valueLabel.SetValue(double.MaxValue);
            }
            // Notifies every indicator on the chart, this one included, that this indicator's data
            // changed, and then PerformReset runs.
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }
            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType valueType)
        {
            // Needs valueLabel, which exists only after CompleteWithChart.
            valueLabel.ConfigValueLabelType(valueType);
        }
    }
}
