/*
 * Computes and plots a VIDYA line. Calculate picks its input in one of three ways: another
 * indicator's output when a source is set, otherwise a chosen OHLC field of the chart's current
 * data, otherwise the values passed in. It then hands that input to
 * TechnicalAnalysisRoutines.CalculateVIDYA together with the main period and the short and long
 * standard-deviation periods. Calculate calls valueLine, which CreateSeries builds during
 * CompleteWithChart, so attaching the indicator to a chart must come first. When either
 * standard-deviation period changes, its callback replaces values below 1 with 1 and requests a
 * data update.
 */
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{

	public class VIDYA : MovingAverage
	{


        public VIDYA() : base(null, null, null, null)
        {
            this.Title = "VIDYA";
            // This is the main VIDYA period; the two standard-deviation periods get their defaults
            // of 5 and 20 from their property metadata.
            this.PeriodCount = 9;
            this.Color = Definitions.AppearanceSettings.MovingAverageCyan;
        }


        /// <summary>
        /// Builds the value label in the indicator color, hidden when LimitYToStackSegment is set,
        /// and adds it to the owner chart's volumeGridLines before flagging the indicator as
        /// initialized.
        /// </summary>
        private void CreateSeries()
        {
            this.valueLine = new ValueLabelLine(this.OwnerChart, this._xAxis, this._yAxis);
            this.valueLine.SetValueLabelStyle(this.Color);
            this.valueLine.SetHidden(this.LimitYToStackSegment);
            this.OwnerChart.volumeGridLines.Add(this.valueLine);
            this.IsInitialized = true;
        }


        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);
            // Runs after the base setup has been done with the chart, because CreateSeries reads
            // OwnerChart.
            this.CreateSeries();
        }


        public override double[][] GetIndicatorValues()
        {
            // A single row is returned, so indicators that use this one as a source always select
            // series index 0.
            return new double[][]
            {
                this._lineSeries.GetYValues()
            };
        }


        internal override double[] Calculate(double[] values, int periodCount)
        {
            // n is the length of the array passed in, taken before values may be replaced, and
            // later sets firstIndicatorPointIndex.
            int n = values.Length;
            // Every run first resets the axis and offset to the main segment, so a source binding
            // from an earlier run does not leave a stale axis or offset behind.
            this._lineSeries.AssignYAxisIndex = 0;
            this.valueLine.SetSelectedYAxis(0);
            this.indicatorOffset = 0;
            if (this._source != null)
            {
                double[][] sourceValues = this._source.GetIndicatorValues();
                // An out-of-range index is reset and kept at 0; for example, index 2 against two
                // source series gives 2 + 1 > 2, so 0 is used.
                if (this._seriesIndex < 0 || this._seriesIndex + 1 > sourceValues.Length)
                {
                    this._seriesIndex = 0;
                }
                values = sourceValues[this._seriesIndex];
                // A segment source plots on its own Y axis, so the VIDYA line follows it onto that
                // segment's axis.
                if (this._source is SegmentIndicator)
                {
                    this._lineSeries.AssignYAxisIndex = this._source.GetVisibleSegmentIndex();
                    this.valueLine.SetSelectedYAxis(this._source.GetVisibleSegmentIndex());
                }
                // Takes over the source's offset, so positions line up with the source's own
                // shifted start.
                this.indicatorOffset = this._source.indicatorOffset;
            }
            else if (this._ohlcField != null)
            {
                OhlcData[] currentData = this.OwnerChart.GetCurrentData();
                OhlcField? ohlcField = this._ohlcField;
                if (ohlcField != null)
                {
                    // A field value that no case here matches leaves values as they were passed
                    // in.
                    switch (ohlcField.GetValueOrDefault())
                    {
                        case OhlcField.Open:
                            values = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData);
                            break;
                        case OhlcField.High:
                            values = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData);
                            break;
                        case OhlcField.Low:
                            values = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData);
                            break;
                        case OhlcField.Close:
                            values = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData);
                            break;
                        case OhlcField.Volume:
                            values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData);
                            break;
                        case OhlcField.OpenInterest:
                            values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData);
                            break;
                    }
                }
            }
            double[] result = TechnicalAnalysisRoutines.CalculateVIDYA(values, periodCount, this.PeriodCountStDevShort, this.PeriodCountStDevLong);
            if (result != null)
            {
                // The leading points without a value are counted from n; for example, n = 100 with
                // a result of 91 values gives a first index of 9.
                this.firstIndicatorPointIndex = n - result.Length;
            }
            else
            {
                this.firstIndicatorPointIndex = 0;
            }
            return result;
        }


		[System.ComponentModel.Description("The number of time periods used to calculate the shorter standard deviation used in VIDYA calculations, set to 5 periods by default.")]
		[System.ComponentModel.DefaultValue(5)]
		public int PeriodCountStDevShort
		{
			get
			{
				return (int)this.GetValue(VIDYA.PeriodCountStDevShortProperty);
			}
			set
			{
				this.SetValue(VIDYA.PeriodCountStDevShortProperty, value);
			}
		}

		[System.ComponentModel.Description("The number of time periods used to calculate the longer standard deviation used in VIDYA calculations, set to 20 periods by default.")]
		[System.ComponentModel.DefaultValue(20)]
		public int PeriodCountStDevLong
		{
			get
			{
				return (int)this.GetValue(VIDYA.PeriodCountStDevLongProperty);
			}
			set
			{
				this.SetValue(VIDYA.PeriodCountStDevLongProperty, value);
			}
		}

		/// <summary>
		/// Registers the property with a default of 5 and a change callback that clamps and
		/// recalculates.
		/// </summary>
		public static readonly System.Windows.DependencyProperty PeriodCountStDevShortProperty = System.Windows.DependencyProperty.Register("PeriodCountStDevShort", typeof(int), typeof(VIDYA), new System.Windows.PropertyMetadata(5, new System.Windows.PropertyChangedCallback(VIDYA.OnPeriodCountStDevShortChanged)));

		private static void OnPeriodCountStDevShortChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			VIDYA vidya = (VIDYA)d;
			// Before the series exists there is nothing to recalculate, so the change is only
			// stored.
			if (vidya._lineSeries == null)
			{
				return;
			}
			if ((int)e.NewValue < 1)
			{
				// Setting the property again fires this callback a second time with 1, and that
				// nested call issues its own Update before this one does.
				vidya.PeriodCountStDevShort = 1;
			}
			vidya.Update(IndicatorUpdateFlags.Data);
		}

		/// <summary>
		/// Registers the property with a default of 20; its callback follows the same
		/// clamp-then-update steps as the short period.
		/// </summary>
		public static readonly System.Windows.DependencyProperty PeriodCountStDevLongProperty = System.Windows.DependencyProperty.Register("PeriodCountStDevLong", typeof(int), typeof(VIDYA), new System.Windows.PropertyMetadata(20, new System.Windows.PropertyChangedCallback(VIDYA.OnPeriodCountStDevLongChanged)));

		private static void OnPeriodCountStDevLongChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			VIDYA vidya = (VIDYA)d;
			if (vidya._lineSeries == null)
			{
				return;
			}
			if ((int)e.NewValue < 1)
			{
				vidya.PeriodCountStDevLong = 1;
			}
			vidya.Update(IndicatorUpdateFlags.Data);
		}
	}
}
