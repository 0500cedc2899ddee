using System.ComponentModel;
using System.Windows;

using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;

using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Twiggs Money Flow is a long-term buying and selling pressures indicator.
    /// </summary>
    public class TwiggsMoneyFlow : SegmentIndicator
    {


		#region Dependency properties (4)

		/// <summary>
		/// Identifies the <see cref="PeriodCount"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register("PeriodCount", typeof(int), typeof(TwiggsMoneyFlow), new PropertyMetadata(21, InstanceOn_PeriodCountMutation));

		/// <summary>
		/// Identifies the <see cref="LineColor"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(System.Windows.Media.Color), typeof(TwiggsMoneyFlow), new PropertyMetadata(Definitions.AppearanceSettings.OverlayLineColor, InstanceOn_LineColorMutation));

		/// <summary>
		/// Identifies the <see cref="LineWidth"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(TwiggsMoneyFlow), new PropertyMetadata(2.0, InstanceOn_LineWidthMutation));

		/// <summary>
		/// Identifies the <see cref="LimitYToStackSegment"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(TwiggsMoneyFlow), new PropertyMetadata(true, InstanceOn_LimitYToStackSegmentMutation));
		#endregion Dependency properties (4)
		/// <summary>
		/// Gets or sets the number of time periods in the Twiggs Money Flow calculations, set to 21 periods by default.
		/// </summary>
		[Description("The number of time periods in the Twiggs Money Flow calculations, set to 21 periods by default.")]
		[DefaultValue(typeof(int), "21")]
		public int PeriodCount
		{
			get { return (int)GetValue(PeriodCountProperty); }
			set { SetValue(PeriodCountProperty, value); }
		}
		/// <summary>
		/// Gets or sets the color of the Twiggs Money Flow line.
		/// </summary>
		[Description("Gets or sets the color of the Twiggs Money Flow line.")]
		public System.Windows.Media.Color LineColor
		{
			get { return (System.Windows.Media.Color)GetValue(LineColorProperty); }
			set { SetValue(LineColorProperty, value); }
		}
		/// <summary>
		/// Gets or sets the width of the Twiggs Money Flow line.
		/// </summary>
		[Description("Gets or sets the width of the Twiggs Money Flow line.")]
		[DefaultValue(typeof(double), "2")]
		public double LineWidth
		{
			get { return (double)GetValue(LineWidthProperty); }
			set { SetValue(LineWidthProperty, value); }
		}
		/// <summary>
		/// Gets or sets whether indicator is clipped outside the segment it belongs to.
		/// </summary>
		[Description("Indicator is clipped outside the segment it belongs to.")]
		[DefaultValue(true)]
		public bool LimitYToStackSegment
		{
			get { return (bool)GetValue(LimitYToStackSegmentProperty); }
			set { SetValue(LimitYToStackSegmentProperty, value); }
		}

		#region Private fields (5)

		private const string _abbreviation = "TMF";
		internal PointLineSeries TmfSeries;
		internal AxisX AxisX;
		internal ValueLabelLine ValueLabelPanel;
		internal int TmfOffset;

		#endregion Private fields (5)

		#region Constructor (1)

		/// <summary>
		/// Initializes a new instance of the TwiggsMoneyFlow class.
		/// </summary>
		public TwiggsMoneyFlow()
			: base(null, null)
		{
			this.Title = LanguageManager.Get("TWIGGSMONEYFLOW");
			this.LineColor = Definitions.AppearanceSettings.OverlayLineColor;

		}
		#endregion Constructor (1)

		#region Private methods (5)

		private static void InstanceOn_PeriodCountMutation(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// This method is called via the construction of base TechnicalIndicator class first
			// so need to clear TmfSeries first.
			TwiggsMoneyFlow instanceBeingChanged = (TwiggsMoneyFlow)d;
			// Property callbacks can fire while the base class is still constructing, before
			// InitTmfSeries has created the series. They must do nothing until then.
			if (instanceBeingChanged.TmfSeries == null)
				return;

			// Make sure PeriodCount is valid
			int periodCount = (int)e.NewValue;
			// Values below 1 are clamped to 1. The reassignment re-enters this callback with the
			// valid value, so Update then runs twice: once from the nested call and once here.
			if (periodCount < 1)
			{
				instanceBeingChanged.PeriodCount = 1;
			}

			instanceBeingChanged.Update(IndicatorUpdateFlags.Data);
		}

		private static void InstanceOn_LineColorMutation(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TwiggsMoneyFlow instanceBeingChanged = (TwiggsMoneyFlow)d;
			if (instanceBeingChanged.TmfSeries == null)
				return;

			// Prevent chaos by forcing execution on the form's main thread!
			instanceBeingChanged.Begin_InternalChange(delegate
			{
				// Update line color
				ChartRoutines.UpdateLineAndPointStyle(instanceBeingChanged.TmfSeries, instanceBeingChanged.LineWidth, (System.Windows.Media.Color)e.NewValue);

				// Update ValueLabelPanel
				instanceBeingChanged.ValueLabelPanel.SetValueLabelStyle((System.Windows.Media.Color)e.NewValue);

				// Update indicator
				instanceBeingChanged.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		private static void InstanceOn_LineWidthMutation(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TwiggsMoneyFlow instanceBeingChanged = (TwiggsMoneyFlow)d;
			if (instanceBeingChanged.TmfSeries == null)
				return;

			// Prevent chaos by forcing execution on the form's main thread!
			instanceBeingChanged.Begin_InternalChange(delegate
			{
				// Update line width
				ChartRoutines.UpdateLineAndPointStyle(instanceBeingChanged.TmfSeries, (double)e.NewValue, instanceBeingChanged.LineColor);
				// Update indicator
				instanceBeingChanged.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		private static void InstanceOn_LimitYToStackSegmentMutation(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TwiggsMoneyFlow instanceBeingChanged = (TwiggsMoneyFlow)d;
			if (instanceBeingChanged.TmfSeries == null)
				return;

			// Prevent chaos by forcing execution on the form's main thread!
			instanceBeingChanged.Begin_InternalChange(delegate
			{
				// Update indicator
				instanceBeingChanged.TmfSeries.LimitYToStackSegment = (bool)e.NewValue;

				// Update valuelabel
				instanceBeingChanged.ValueLabelPanel.SetHidden((bool)e.NewValue);


				// Update indicator
				instanceBeingChanged.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		private void InitTmfSeries()
		{
			// Create TMF series
			TmfSeries = new PointLineSeries(OwnerView, AxisX, yAxisSeg);
			TmfSeries.LineStyle.Width = LineWidth;
			TmfSeries.Title.Text = Title;
			TmfSeries.Tag = this;
			OwnerView.PointLineSeries.Add(TmfSeries);
			TmfSeries.LimitYToStackSegment = LimitYToStackSegment;
			ChartRoutines.UpdateLineAndPointStyle(TmfSeries, LineWidth, LineColor);

			//Set range
			yAxisSeg.SetRange(0, 100);

			// Create axis title
			yAxisSeg.Title.Text = Title;

			// Create ValueLabelPanel
			ValueLabelPanel = new ValueLabelLine(OwnerChart,AxisX,yAxisSeg);
			ValueLabelPanel.SetValueLabelStyle(LineColor);
			ValueLabelPanel.SetHidden(LimitYToStackSegment);
			OwnerChart.volumeGridLines.Add(ValueLabelPanel);

			// Marks the indicator as ready only after the series and value label exist, since both
			// are used unguarded later.
			IsInitialized = true;


		}
		#endregion Private methods (5)


		#region Internal and protected virtual methods (5)
		/// <summary>
		/// Initialize method
		/// </summary>
		/// <param name="priceChart"></param>
		internal override void CompleteWithChart(TradingChart priceChart)
		{
			base.CompleteWithChart(priceChart);

			// Distribute references
			this.AxisX = OwnerChart.xAxisMain;

			// AxisX must be assigned before InitTmfSeries, which passes it to the series and the
			// value label.
			this.InitTmfSeries();

		}

		internal override void OnRemove()
		{
			// Remove from series list
			OwnerView.PointLineSeries.Remove(TmfSeries);

			// Dispose series
			TmfSeries.Dispose();

			// Remove valuelabelpanel
			ValueLabelPanel.Close();

			base.OnRemove();
		}

		internal override string GetSeriesTitle(SeriesBaseXY series)
		{
			return Title;
		}

		internal override int GetFirstPointIndex(SeriesBaseXY series = null)
		{
			// The first bar index that has a TMF value. It is 0 until values have been calculated.
			return TmfOffset;
		}
		public override double[][] GetIndicatorValues()
		{
			// A single array, so index 0 is the only valid ChainFromIndicatorValueIndex for
			// indicators chained from this one.
			return new double[][] { TmfSeries.GetYValues() };
		}
		/// <summary>
		/// CalculateValuesFromOhlcData method
		/// </summary>
		/// <param name="openValues"></param>
		/// <param name="highValues"></param>
		/// <param name="lowValues"></param>
		/// <param name="closeValues"></param>
		/// <returns></returns>
		#endregion Internal and protected virtual methods (5)


		internal double[] CalculateValuesFromOhlcData(double[] openValues, double[] highValues, double[] lowValues, double[] closeValues)
		{
			// Get open/high/low/close values from underlying OHLC-data
			double[] oV = openValues;

			// Total prices count
			int totalCount = oV.Length;

			// Reset on every recalculation so a previous chain's offset never leaks into an
			// unchained run.
			indicatorOffset = 0;

			// Chain to/from other indicator
			if (_source != null)
			{
				double[][] allValues = _source.GetIndicatorValues();
				// If we have chain index issue, reset to stop crashing
				if (_seriesIndex < 0 || _seriesIndex + 1 > allValues.Length)
				{
					_seriesIndex = 0;
				}
				oV = allValues[_seriesIndex];
				// Inherits the parent's offset so this series stays aligned with the bars that the
				// chained values came from.
				indicatorOffset = _source.indicatorOffset;
			}
			else if (_ohlcField.HasValue)
			{
				OhlcData[] ohlcData = OwnerChart.GetCurrentData();

				switch (_ohlcField)
				{
					case OhlcField.Open:
						oV = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
						break;
					case OhlcField.High:
						oV = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
						break;
					case OhlcField.Low:
						oV = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
						break;
					case OhlcField.Close:
						oV = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
						break;
					case OhlcField.Volume:
						oV = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
						break;
					case OhlcField.OpenInterest:
						oV = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
						break;
					// Any other field leaves oV as the supplied open values.
					default:
						// oV already set above
						break;
				}
			}

			// Calculate TMF values
			double[] tmfValues = TechnicalAnalysisRoutines.CalculateTwiggsMoneyFlow(oV,highValues,lowValues, closeValues, PeriodCount);

			if (tmfValues != null)
			{
				// The calculation returns fewer values than input bars because early bars lack a
				// full period. The gap becomes the start offset: 100 bars and 80 results give
				// TmfOffset 20. This is measured against openValues, not the chained series.
				TmfOffset = totalCount - tmfValues.Length;
			}
			else
			{
				TmfOffset = 0;
			}

			return tmfValues;
		}


		/// <summary>
		/// UpdateSeries method
		/// </summary>
		/// <param name="yValues"></param>
		internal void UpdateSeries(double[] xValues, double[] yValues)
		{
			// Clear old TMF values
			TmfSeries.Clear();

			// Add new TMF data
			if (xValues != null && yValues != null)
			{
				double[] xV = new double[yValues.Length];
				for (int n = 0; n < yValues.Length; n++)
				{
					// Maps each result back to its source bar: n plus TmfOffset skips the
					// warm-up bars, and ParentSlaveIndexOffset adds the chained parent's own
					// shift. For example, with 100 bars and 80 results, result 0 plots at
					// xValues[20]. xValues must hold those plus yValues.Length entries.
					xV[n] = xValues[n + TmfOffset + indicatorOffset];
				}
				TmfSeries.AddPoints(xV, yValues, false);

				// The label shows the latest TMF value. This assumes yValues is non-empty.
				ValueLabelPanel.SetValue(yValues[yValues.Length - 1]);
			}
			else
			{
				// Make sure value label hides
				ValueLabelPanel.SetValue(double.MaxValue);
			}

			// ParentSlaveIndexOffset changes, update all chained indicators
			foreach (var indicator in OwnerChart.Indicators)
			{
				indicator.SignalDataChange(this);
			}

			PerformReset();

		}

		internal override void SetValueLabelStyle(ValueLabelType valueLabelType)
		{
			ValueLabelPanel.ConfigValueLabelType(valueLabelType);
		}






	}
}
