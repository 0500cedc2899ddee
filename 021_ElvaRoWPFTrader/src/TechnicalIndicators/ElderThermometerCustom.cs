/*
 * Draws an Elder thermometer-style indicator as vertical bars in a chart segment.
 * CompleteWithChart binds the indicator to the chart's main X axis and calls CreateComponents,
 * which builds a bull line collection, a bear line collection, a bar series and a value label and
 * registers them with the owner view and chart; OnRemove undoes this. CalculateValues picks the
 * source array from a parent indicator, an OHLC field or the given X values, passes it to
 * TechnicalAnalysisRoutines and records the lag in offset. SetValues then splits the up/down
 * results into bars per collection, keeps the merged values, updates the label, notifies every
 * chart indicator and refits the Y axis.
 */
namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
	using System;
	using System.Windows;
	using System.Windows.Media;
	using System.Linq;
	using System.ComponentModel;
	using System.Collections.Generic;
	using ElvaRo.WPF.Charting;
	using ElvaRo.WPF.Charting.SeriesXY;
	using ElvaRo.WPF.Trader.Routines;
	using ElvaRo.WPF.Charting.Axes;

	/// <summary>
	/// Indicator: ElderThermometerCustom.
	/// </summary>
	public class ElderThermometerCustom : SegmentIndicator, ILineSettings
	{

		#region Attributes

		private const string
			name = "Elder Thermometer Custom";

		private ElvaRo.WPF.Charting.Axes.AxisX
			xAxis;


		internal ElvaRo.WPF.Charting.SeriesXY.LineCollection
			upLine;

		internal ElvaRo.WPF.Charting.SeriesXY.LineCollection
			downLine;

		/// <summary>
		/// Holds the first X, last X and bar count from the last SetValues with data; GetWidth
		/// derives the bar width from this span.
		/// </summary>
		internal VerticalBarsStat
			VBS;

		/// <summary>
		/// Pairs each bar's X and Y with the collection that draws it; handed out through GetOwner.
		/// </summary>
		internal LineCollectionData
			_barsData;

		private ElvaRo.WPF.Charting.SeriesXY.BarSeries
			barS;

		internal ValueLabelLine
			valueLbl;

		/// <summary>
		/// Merged bar values, one per bar, exposed as a single series by GetIndicatorValues.
		/// </summary>
		internal double[]
			values;

		/// <summary>
		/// Count of leading input points that have no result, computed in CalculateValues as input
		/// length minus result length.
		/// </summary>
		internal int
			offset = 0;

		#endregion Attributes

		#region Properties

		/// <summary>
		/// The number of time periods when comparing current High/Low values to values n periods ago.
		/// </summary>
		public static readonly DependencyProperty PeriodCountProperty =
			DependencyProperty.Register(
			"PeriodCount",
			typeof(int),
			typeof(ElderThermometerCustom),
			new PropertyMetadata(
			21,
			new PropertyChangedCallback(OnPeriodCountPropertyChanged)));

		/// <summary>
		/// Values below 1 are reset to 1 by the change callback, but only once the line collections
		/// exist.
		/// </summary>
		[Description("The number of time periods when comparing current High/Low values to values n periods ago.")]
		[DefaultValue(typeof(int), "21")]
		public int PeriodCount
		{
			get { return (int)GetValue(PeriodCountProperty); }
			set { SetValue(PeriodCountProperty, value); }
		}

		public static readonly DependencyProperty BullColorProperty =
			DependencyProperty.Register(
			"BullColor",
			typeof(Color),
			typeof(ElderThermometerCustom),
			new PropertyMetadata(
				Definitions.AppearanceSettings.CandleUpColor,
				new PropertyChangedCallback(OnBullColorPropertyChanged)));

		[Description("Gets or sets the color of the bullish thermometer bars.")]
		public Color BullColor
		{
			get { return (Color)GetValue(BullColorProperty); }
			set { SetValue(BullColorProperty, value); }
		}

		public static readonly DependencyProperty BearColorProperty =
			DependencyProperty.Register(
			"BearColor",
			typeof(Color),
			typeof(ElderThermometerCustom),
			new PropertyMetadata(
			Definitions.AppearanceSettings.CandleDownColor,
				new PropertyChangedCallback(OnBearColorPropertyChanged)));

		[Description("Gets or sets the color of the bearish thermometer bars.")]
		public Color BearColor
		{
			get { return (Color)GetValue(BearColorProperty); }
			set { SetValue(BearColorProperty, value); }
		}


		public static readonly DependencyProperty LimitYToStackSegmentProperty =
			DependencyProperty.Register(
			"LimitYToStackSegment",
			typeof(bool),
			typeof(ElderThermometerCustom),
			new PropertyMetadata(
				true,
			new PropertyChangedCallback(OnLimitYToStackSegmentPropertyChanged)));

		[Description("Indicator is clipped outside the segment it belongs to.")]
		[DefaultValue(true)]
		public bool LimitYToStackSegment
		{
			get { return (bool)GetValue(LimitYToStackSegmentProperty); }
			set { SetValue(LimitYToStackSegmentProperty, value); }
		}

		#endregion Properties

		#region Constructor

		/// <summary>
		/// The colors are assigned here while upLine and downLine are still null, so their change
		/// callbacks return without touching any graphics.
		/// </summary>
		public ElderThermometerCustom()
			: base(null, null)
		{
			Title = "Elder Thermometer Custom";
			BullColor = Definitions.AppearanceSettings.CandleUpColor;
			BearColor = Definitions.AppearanceSettings.CandleDownColor;
		}

		#endregion Constructor

		#region Methods

		/// <summary>
		/// Needs OwnerView, OwnerChart, xAxis and yAxisSeg to be set, so it runs only from
		/// CompleteWithChart; the value label starts hidden whenever LimitYToStackSegment is true.
		/// </summary>
		private void CreateComponents()
		{
			upLine = new ElvaRo.WPF.Charting.SeriesXY.LineCollection(OwnerView, xAxis, yAxisSeg);
			upLine.Tag = this;
			upLine.Highlight = Highlight.None;
			upLine.LineStyle.Color = BullColor;
			upLine.Title.Text = Title;
			upLine.AllowUserInteraction = false;
			upLine.LimitYToStackSegment = LimitYToStackSegment;
			OwnerView.LineCollections.Add(upLine);

			downLine = new ElvaRo.WPF.Charting.SeriesXY.LineCollection(OwnerView, xAxis, yAxisSeg);
			downLine.Tag = this;
			downLine.Highlight = Highlight.None;
			downLine.LineStyle.Color = BearColor;
			downLine.Title.Text = Title;
			downLine.AllowUserInteraction = false;
			downLine.LimitYToStackSegment = LimitYToStackSegment;
			OwnerView.LineCollections.Add(downLine);

			yAxisSeg.Title.Text = Title;

			barS = new ElvaRo.WPF.Charting.SeriesXY.BarSeries(OwnerView, xAxis, yAxisSeg);
			barS.Fill.Style = RectFillStyle.ColorOnly;
			barS.Fill.GradientFill = GradientFill.Solid;
			barS.AllowUserInteraction = false;
			OwnerView.BarSeries.Add(barS);

			valueLbl = new ValueLabelLine(OwnerChart, xAxis, yAxisSeg);
			valueLbl.SetValueLabelStyle(BullColor);
			valueLbl.SetHidden(LimitYToStackSegment);
			OwnerChart.volumeGridLines.Add(valueLbl);

			IsInitialized = true;
		}

		/// <summary>
		/// Removes indicator graphics from given chart.
		/// </summary>
		internal override void OnRemove()
		{
			// Each graphic is removed from its owner collection before it is disposed, and the
			// base cleanup runs last.
			OwnerView.LineCollections.Remove(upLine);
			upLine.Dispose();

			OwnerView.LineCollections.Remove(downLine);
			downLine.Dispose();

			OwnerView.BarSeries.Remove(barS);
			barS.Dispose();

			valueLbl.Close();

			base.OnRemove();
		}

		/// <summary>
		/// Add indicator to chart.
		/// </summary>
		internal override void CompleteWithChart(TradingChart chart)
		{
			base.CompleteWithChart(chart);

			// xAxis must be assigned before CreateComponents, because every series is constructed
			// against it.
			this.xAxis = OwnerChart.xAxisMain;
			CreateComponents();
		}

		internal override string GetSeriesTitle(SeriesBaseXY series)
		{
			return Title;
		}

		/// <summary>
		/// The first drawable point is the calculation lag, not the start of the data.
		/// </summary>
		internal override int GetFirstPointIndex(SeriesBaseXY series = null)
		{
			return offset;
		}

		/// <summary>
		/// Gets an array of indicator values.
		/// </summary>
		public override double[][] GetIndicatorValues()
		{
			// Stays null inside the wrapper until SetValues has run with non-null input.
			return new double[1][] { values };
		}

		internal void CalculateValues(double[] xvalues, double[] yvalues, out double[] upBars, out double[] downBars)
		{
			// dataLen is taken from xvalues before sourceArray may be replaced, so offset measures
			// the lag against the X input length.
			double[] sourceArray = xvalues;
			int dataLen = sourceArray.Length;

			//get sourcearray from parent indicator if it exists
			indicatorOffset = 0;
			if (_source != null)
			{
				double[][] parentValues = _source.GetIndicatorValues();
				// An out-of-range series index falls back to the first series; e.g. a parent
				// returning 2 series with index 2 gives index 0.
				if (_seriesIndex < 0 || _seriesIndex + 1 > parentValues.Length)
					_seriesIndex = 0;
				sourceArray = parentValues[_seriesIndex];
				// The parent's own lag is inherited so SetValues can shift bar X positions by both
				// lags.
				indicatorOffset = _source.indicatorOffset;
			}
			else if (_ohlcField.HasValue)
			{
				OhlcData[] data = OwnerChart.GetCurrentData();
				switch (_ohlcField)
				{
					case OhlcField.Open:
						sourceArray = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
						break;

					case OhlcField.High:
						sourceArray = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
						break;

					case OhlcField.Low:
						sourceArray = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
						break;

					case OhlcField.Close:
						sourceArray = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
						break;

					case OhlcField.Volume:
						sourceArray = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
						break;

					case OhlcField.OpenInterest:
						sourceArray = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
						break;

					// Any other field keeps xvalues as the source.
					default:
						break;
				}
			}

			// Example: 100 X values and 80 results give offset 20; a null result gives offset 0.
			TechnicalAnalysisRoutines.CalculateElderThermometerCustom(sourceArray, yvalues, PeriodCount, out upBars, out downBars);
			if (upBars != null)
				offset = dataLen - upBars.Length;
			else
				offset = 0;
		}

		internal void SetValues(double[] xvalues, double[] yvalues, double[] yvalues2)
		{
			// Both collections are emptied first, so a call with null input leaves no stale bars.
			upLine.Lines = new SegmentLine[0];
			downLine.Lines = new SegmentLine[0];

			// create bars
			// Up-bars correspond to LineCollection upLine.
			// Down-bars correspond to LineCollection downLine.
			if (xvalues != null && yvalues != null && yvalues2 != null)
			{
				double[] xvalues2 = new double[yvalues.Length];
				for (int i =0; i < yvalues.Length; i++)
				{
					// Takes each bar's X the calculation lag plus any inherited parent lag on,
					// so bar i sits under the price bar it was computed from.
					xvalues2[i] = xvalues[i + offset + indicatorOffset];
				}

				int num2 = xvalues2.Length;
				// Records the span and count that GetWidth uses to space bars.
				VBS.FirstX = xvalues2[0];
				VBS.LastX = xvalues2[num2 - 1];
				VBS.Count = num2;

				double[] allValues = new double[yvalues.Length];

				for (int i = 0; i < yvalues.Length; i++)
				{
					// A bar is up only when its up value is nonzero and its down value is zero;
					// e.g. up 0.5, down 0 stores 0.5, while up 0, down -0.3 stores -0.3, and both
					// zero or both nonzero fall to the down value.
					if (yvalues[i] != 0 && yvalues2[i] == 0)
					{
						// upBars
						allValues[i] = yvalues[i];
					}
					else
					{
						// downBars
						allValues[i] = yvalues2[i];
					}
				}

				values = allValues;

				_barsData = new LineCollectionData();
				_barsData.XValues = xvalues2;
				_barsData.YValues = allValues;
				_barsData.Lines = new LineCollection[allValues.Length];

				// Builds one vertical segment per bar, measured from the zero baseline.
				SegmentLine[] array2 = ChartRoutines.MakeLineCollectionVerticalBars(0, xvalues2, allValues);
				// The first bar goes to upLine whatever its values; the loop below classifies from
				// index 1 on.
				List<SegmentLine> list = new List<SegmentLine>
					{
						array2[0]
					};

				_barsData.Lines[0] = upLine;

				List<SegmentLine> list2 = new List<SegmentLine>();
				// Each later bar goes to the collection matching the up/down test above, and
				// _barsData records the same choice.
				for (int i = 1; i < xvalues2.Length; i++)
				{
					if (yvalues[i] != 0 && yvalues2[i] == 0)
					{
						list.Add(array2[i]);
						_barsData.Lines[i] = upLine;
					}
					else
					{
						list2.Add(array2[i]);
						_barsData.Lines[i] = downLine;
					}
				}
				upLine.Lines = list.ToArray();

				downLine.Lines = list2.ToArray();

				// set appearance flag
				Update(IndicatorUpdateFlags.Appearance);

				// update value label
				if (yvalues[yvalues.Length - 1] != 0)
				{
					// The label shows the last up value in the bull color when that value is
					// nonzero, otherwise the last down value in the bear color; this test looks
					// only at the up value.
					valueLbl.SetValue(yvalues[yvalues.Length - 1]);
					valueLbl.SetValueLabelStyle(BullColor);
				}
				else
				{
					valueLbl.SetValue(yvalues2[yvalues2.Length - 1]);
					valueLbl.SetValueLabelStyle(BearColor);
				}

			}
			else
			{
				// With missing input the label receives double.MaxValue.
				valueLbl.SetValue(double.MaxValue);
			}

			// Every indicator on the chart is notified, including this one.
			foreach (Indicator indi in OwnerChart.Indicators)
			{
				indi.SignalDataChange(this);
			}

			bool b;
			// Refits the segment's Y axis to the new bars.
			yAxisSeg.Fit(0, out b, false, false);
		}

		//Gets the optimal Line Width for Up-down bars.
		Single ILineSettings.GetWidth()
		{
			// Example: the first and last X map to pixels 100 and 300 with 5 bars, so floor(200/4)
			// = 50, clamped to 10, minus 0.5 gives 9.5; with one bar or fewer the width starts at
			// 10 and also ends at 9.5; spacing under 1 pixel returns 1 with no subtraction.
			Single singleWidth = 10;
			if (VBS.Count > 1)
			{
				singleWidth = (Single)Math.Floor((xAxis.ValueToCoord(VBS.LastX, true) - xAxis.ValueToCoord(VBS.FirstX, true)) / (double)(VBS.Count - 1));
			}

			if (singleWidth > 10)
			{
				singleWidth = 10;
			}

			if (singleWidth < 1)
			{
				singleWidth = 1;
			}
			else
			{
				singleWidth = singleWidth - (Single)0.5;
			}

			return singleWidth;
		}

		//Draws the Up-down bars with the given Width.
		void ILineSettings.SetWidth(Single Margin)
		{
			// The given width is floored and reduced by 0.5 for both collections; e.g. 9.5 becomes
			// 8.5.
			upLine.LineStyle.Width = Math.Floor(Margin) - 0.5;
			downLine.LineStyle.Width = Math.Floor(Margin) - 0.5;
		}

		//Changes the color and the title of the bar series.
		void ILineSettings.SetColor(Color C, string NewTitle)
		{
			// Only the bar series changes here; the line collections keep their own colors.
			this.barS.Fill.Color = C;
			this.barS.Title.Text = NewTitle;
		}

		//Return the Visibility in boolean type.
		bool ILineSettings.IsVisible()
		{
			// Reports visible in every case.
			return true;
		}

		LineCollectionData ILineSettings.GetOwner()
		{
			// Returns null until SetValues has run with data.
			return this._barsData;
		}

		/// <summary>
		/// Sets label visibility.
		/// </summary>
		/// <param name="value"></param>
		internal override void SetValueLabelStyle(ValueLabelType value)
		{
			this.valueLbl.ConfigValueLabelType(value);
		}

		#endregion Methods

		#region DependencyProperty events

		private static void OnPeriodCountPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ElderThermometerCustom indi = (ElderThermometerCustom)o;
			// Does nothing before CreateComponents, so the default and constructor values trigger
			// no update.
			if (indi.upLine == null || indi.downLine == null) return;

			// Assigning PeriodCount re-enters this callback with 1, which also calls Update; the
			// outer call then updates as well.
			if ((int)e.NewValue < 1)
				indi.PeriodCount = 1;

			indi.Update(IndicatorUpdateFlags.Data);
		}

		private static void OnBullColorPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var indi = (ElderThermometerCustom)o;
			if (indi.upLine == null) return;

			indi.Begin_InternalChange(delegate
			{
				// The label takes the new bull color only when it is not currently showing the
				// bear color, so it keeps the side it is displaying.
				if (indi.valueLbl != null && indi.valueLbl.LineObject.LineStyle.Color != indi.BearColor)
					indi.valueLbl.SetValueLabelStyle((Color)e.NewValue);

				indi.upLine.LineStyle.Color = (Color)e.NewValue;
				indi.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		private static void OnBearColorPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var indi = (ElderThermometerCustom)o;
			if (indi.downLine == null) return;

			indi.Begin_InternalChange(delegate{
				// Mirrors the bull case: a label currently in the bull color keeps it.
				if (indi.valueLbl != null && indi.valueLbl.LineObject.LineStyle.Color != indi.BullColor)
					indi.valueLbl.SetValueLabelStyle((Color)e.NewValue);

				indi.downLine.LineStyle.Color = (Color)e.NewValue;
				indi.Update(IndicatorUpdateFlags.Appearance);
			});

		}

		private static void OnLimitYToStackSegmentPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ElderThermometerCustom indi = (ElderThermometerCustom)o;
			if (indi.upLine == null || indi.downLine == null) return;

			indi.Begin_InternalChange(delegate
			{
				// Both collections always share the same clipping flag, and the value label is
				// hidden while clipping is on.
				indi.upLine.LimitYToStackSegment = indi.downLine.LimitYToStackSegment = (bool)e.NewValue;
				indi.valueLbl.SetHidden((bool)e.NewValue);
				indi.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		#endregion DependencyProperty events
	}
}
