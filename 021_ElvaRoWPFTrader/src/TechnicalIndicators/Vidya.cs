using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{

	/// <summary>
	/// Moving average whose source is a price field or another indicator's output, smoothed with
	/// the short and long standard-deviation periods below.
	/// </summary>
	public class VIDYA : MovingAverage
	{


        public VIDYA() : base()
        {
            this.Title = "VIDYA";
            this.PeriodCount = 9;
            this.Color = Definitions.AppearanceSettings.MovingAverageCyan;
        }


        private void CreateSeries()
        {
            // The line is added to the chart's collection and marked as created before any data is
            // computed, so it exists when the first calculation runs.
            this.olrfh = new lhjob(this.olqux, this._xAxis, this._yAxis);
            this.olrfh.olqvl(this.Color);
            this.olrfh.olqvm(this.LimitYToStackSegment);
            this.olqux.olqxp.Add(this.olrfh);
            this.olrzn = true;
        }


        internal override void olscp(TradingChart chart)
        {
            // Base setup runs first because the series is built on the axes it provides.
            base.olscp(chart);
            this.CreateSeries();
        }


        public override double[][] GetIndicatorValues()
        {
            return new double[][]
            {
                this._lineSeries.GetYValues()
            };
        }


        /// <summary>
        /// The source is chosen in this order: another indicator if set, else a price field, else
        /// the values passed in.
        /// </summary>
        internal override double[] olrfl(double[] values, int periodCount)
        {
            int n = values.Length;
            // Reset to the main Y axis first, so that a source that is no longer a segment
            // indicator leaves nothing behind.
            this._lineSeries.AssignYAxisIndex = 0;
            this.olrfh.olqvi(0);
            this.olrzr = 0;
            if (this.olrzo != null)
            {
                double[][] sourceValues = this.olrzo.GetIndicatorValues();
                // An output index that is negative or past the source's last output falls back to
                // its first output.
                if (this.olrzq < 0 || this.olrzq + 1 > sourceValues.Length)
                {
                    this.olrzq = 0;
                }
                values = sourceValues[this.olrzq];
                // The line is drawn on the same axis as a segment source, so it shares that
                // source's scale.
                if (this.olrzo is SegmentIndicator)
                {
                    this._lineSeries.AssignYAxisIndex = this.olrzo.olsnw();
                    this.olrfh.olqvi(this.olrzo.olsnw());
                }
                // The source's offset value is carried over so this line lines up with the source
                // it follows.
                this.olrzr = this.olrzo.olrzr;
            }
            else if (this.olrzp != null)
            {
                OhlcData[] currentData = this.olqux.GetCurrentData();
                OhlcField? ohlcField = this.olrzp;
                if (ohlcField != null)
                {
                    // An OhlcField value not listed here leaves the passed-in values unchanged.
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
            // The offset is measured against the length of the array passed in. For example, 100
            // values and 92 results give 8. A null result gives 0.
            if (result != null)
            {
                this.olrfi = n - result.Length;
            }
            else
            {
                this.olrfi = 0;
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

		public static readonly System.Windows.DependencyProperty PeriodCountStDevShortProperty = System.Windows.DependencyProperty.Register("PeriodCountStDevShort", typeof(int), typeof(VIDYA), new System.Windows.PropertyMetadata(5, new System.Windows.PropertyChangedCallback(VIDYA.OnPeriodCountStDevShortChanged)));

		private static void OnPeriodCountStDevShortChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			VIDYA vidya = (VIDYA)d;
			// Before the series exists there is nothing to recalculate, so the value is just
			// stored.
			if (vidya._lineSeries == null)
			{
				return;
			}
			if ((int)e.NewValue < 1)
			{
				// Clamping to 1 sets the property again and runs this callback again with a valid
				// value. The update therefore runs once for the clamped value and once more here.
				vidya.PeriodCountStDevShort = 1;
			}
			vidya.Update(IndicatorUpdateFlags.Data);
		}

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
