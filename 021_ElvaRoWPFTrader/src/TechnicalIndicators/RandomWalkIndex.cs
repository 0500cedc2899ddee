/*
 * Computes a Random Walk Index and draws it as two line series, high and low, in its own chart
 * segment. The segment's Y axis is fixed to 0–100, and each series has a value label.
 * CompleteWithChart must run first: it takes the main X axis and builds the series and labels.
 * Until then, every property-change callback returns early. After that, the callbacks restyle
 * inside Begin_InternalChange, or request a Data update when the period changes.
 * calculateRandomWalkIndex picks the input and computes both arrays, and
 * updateRandomWalkIndexSeriesData plots them, moves the labels and notifies the chart's
 * indicators.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;

using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
	/// <summary>
	/// Holds the two result series, their labels and the bar offset that lines the results up with
	/// the X values.
	/// </summary>
	public class RandomWalkIndex : SegmentIndicator
	{
		private const string DefaultTitle = "RWI";
		[Description("The number of time periods used to calculate the Random Walk Index.")]
		[DefaultValue(typeof(int), "14")]
		public int PeriodCount
		{
			get { return (int)GetValue(PeriodCountProperty); }
			set { SetValue(PeriodCountProperty, value); }
		}
		/// <summary>
		/// Defaults to 14 periods, and a change triggers a Data update rather than an Appearance
		/// update.
		/// </summary>
		public static readonly DependencyProperty PeriodCountProperty =
			DependencyProperty.Register(Strings.PeriodCount, typeof(int), typeof(RandomWalkIndex),
			new PropertyMetadata(14, PeriodCountPropertyChanged));

		[Description("Gets or sets the color of the RWI High line.")]
		public System.Windows.Media.Color RWIHighColor
		{
			get { return (System.Windows.Media.Color)GetValue(RWIHighColorProperty); }
			set { SetValue(RWIHighColorProperty, value); }
		}
		public static readonly DependencyProperty RWIHighColorProperty =
			DependencyProperty.Register(Strings.RWIHigh, typeof(System.Windows.Media.Color), typeof(RandomWalkIndex),
			new PropertyMetadata(Definitions.AppearanceSettings.CandleUpColor, RWIHighColorPropertyChanged));

		[Description("Gets or sets the color of the RWI Low line.")]
		public System.Windows.Media.Color RWILowColor
		{
			get { return (System.Windows.Media.Color)GetValue(RWILowColorProperty); }
			set { SetValue(RWILowColorProperty, value); }
		}
		public static readonly DependencyProperty RWILowColorProperty =
			DependencyProperty.Register(Strings.RWILow, typeof(System.Windows.Media.Color), typeof(RandomWalkIndex),
			new PropertyMetadata(Definitions.AppearanceSettings.CandleDownColor, RWILowColorPropertyChanged));

		[Description("Gets or sets the width of the indicator lines.")]
		[DefaultValue(typeof(double), "2")]
		public double LineWidth
		{
			get { return (double)GetValue(LineWidthProperty); }
			set { SetValue(LineWidthProperty, value); }
		}
		public static readonly DependencyProperty LineWidthProperty =
			DependencyProperty.Register(Strings.LineWidth, typeof(double), typeof(RandomWalkIndex),
			new PropertyMetadata(2.0, LineWidthPropertyChanged));

		[Description("Indicator is clipped outside the segment it belongs to.")]
		[DefaultValue(true)]
		public bool LimitYToStackSegment
		{
			get { return (bool)GetValue(LimitYToStackSegmentProperty); }
			set { SetValue(LimitYToStackSegmentProperty, value); }
		}
		public static readonly DependencyProperty LimitYToStackSegmentProperty =
			DependencyProperty.Register(Strings.LimitYToStackSegment, typeof(bool), typeof(RandomWalkIndex),
			new PropertyMetadata(true, LimitYToStackSegmentPropertyChanged));


		/// <summary>
		/// Runs only once both series exist. A value below 1 is replaced by 1 through the setter,
		/// which re-enters this callback with the corrected value.
		/// </summary>
		private static void PeriodCountPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			RandomWalkIndex indicator = (RandomWalkIndex)obj;
			if (indicator.rwiHighSeries == null || indicator.rwiLowSeries == null) return;

			if ((int)e.NewValue < 1) indicator.PeriodCount = 1;

			indicator.Update(IndicatorUpdateFlags.Data);
		}

		private static void RWIHighColorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			RandomWalkIndex indicator = (RandomWalkIndex)obj;
			if (indicator.rwiHighSeries == null) return;
			indicator.Begin_InternalChange(() =>
			{
				// Uses the current LineWidth with the new color, so only the high series and its
				// label change.
				ChartRoutines.UpdateLineAndPointStyle(indicator.rwiHighSeries, indicator.LineWidth, (System.Windows.Media.Color)e.NewValue);
				indicator.rwiHighLabel.SetValueLabelStyle((System.Windows.Media.Color)e.NewValue);
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		private static void RWILowColorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			RandomWalkIndex indicator = (RandomWalkIndex)obj;
			if (indicator.rwiLowSeries == null) return;
			indicator.Begin_InternalChange(() =>
			{
				ChartRoutines.UpdateLineAndPointStyle(indicator.rwiLowSeries, indicator.LineWidth, (System.Windows.Media.Color)e.NewValue);
				indicator.rwiLowLabel.SetValueLabelStyle((System.Windows.Media.Color)e.NewValue);
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		/// <summary>
		/// Restyles both series with the new width and each one's current color; the labels are
		/// left as they are.
		/// </summary>
		private static void LineWidthPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			RandomWalkIndex indicator = (RandomWalkIndex)obj;
			if (indicator.rwiHighSeries == null || indicator.rwiLowSeries == null) return;
			indicator.Begin_InternalChange(() =>
			{
				ChartRoutines.UpdateLineAndPointStyle(indicator.rwiHighSeries, (double)e.NewValue, indicator.RWIHighColor);
				ChartRoutines.UpdateLineAndPointStyle(indicator.rwiLowSeries, (double)e.NewValue, indicator.RWILowColor);
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		private static void LimitYToStackSegmentPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			RandomWalkIndex indicator = (RandomWalkIndex)obj;
			if (indicator.rwiHighSeries == null || indicator.rwiLowSeries == null) return;
			indicator.Begin_InternalChange(() =>
			{
				indicator.rwiHighSeries.LimitYToStackSegment = (bool)e.NewValue;
				indicator.rwiLowSeries.LimitYToStackSegment = (bool)e.NewValue;
				// The same flag sets the series clipping and is passed to SetHidden, so clipping
				// and label hiding always switch together.
				indicator.rwiHighLabel.SetHidden((bool)e.NewValue);
				indicator.rwiLowLabel.SetHidden((bool)e.NewValue);
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}


		/// <summary>
		/// These stay null until CreateSeries, which is why each callback checks them before
		/// touching anything.
		/// </summary>
		internal PointLineSeries rwiHighSeries;
		internal PointLineSeries rwiLowSeries;

		internal AxisX xAxis;
		internal ValueLabelLine rwiHighLabel;
		internal ValueLabelLine rwiLowLabel;

		/// <summary>
		/// Counts the leading bars that have no indicator value. For example, 100 X values and 86
		/// results give 14.
		/// </summary>
		internal int startIndex;

		const string LegendRWI = "RWI";

		/// <summary>
		/// Setting the colors here fires their callbacks, which return at once because no series
		/// exist yet.
		/// </summary>
		public RandomWalkIndex()
			: base(null, null)
		{
			Title = DefaultTitle;
			RWIHighColor = Definitions.AppearanceSettings.CandleUpColor;
			RWILowColor = Definitions.AppearanceSettings.CandleDownColor;
		}


		/// <summary>
		/// Needs OwnerView, OwnerChart, xAxis and yAxisSeg to be set already, so it is called only
		/// from CompleteWithChart.
		/// </summary>
		void CreateSeries()
		{
			rwiHighSeries = new PointLineSeries(OwnerView, xAxis, yAxisSeg);
			rwiHighSeries.LineStyle.Width = LineWidth;
			rwiHighSeries.Title.Text = LegendRWI + "H";
			rwiHighSeries.Tag = this;
			OwnerView.PointLineSeries.Add(rwiHighSeries);

			rwiLowSeries = new PointLineSeries(OwnerView, xAxis, yAxisSeg);
			rwiLowSeries.LineStyle.Width = LineWidth;
			rwiLowSeries.Title.Text = LegendRWI + "L";
			rwiLowSeries.Tag = this;
			OwnerView.PointLineSeries.Add(rwiLowSeries);

			// Both series take the current clipping flag; later changes come through
			// LimitYToStackSegmentPropertyChanged.
			rwiHighSeries.LimitYToStackSegment = rwiLowSeries.LimitYToStackSegment = LimitYToStackSegment;

			ChartRoutines.UpdateLineAndPointStyle(rwiHighSeries, LineWidth, RWIHighColor);
			ChartRoutines.UpdateLineAndPointStyle(rwiLowSeries, LineWidth, RWILowColor);

			// Configure Y-Axis.
			yAxisSeg.SetRange(0, 100);
			yAxisSeg.Title.Text = Title;

			// Create value labels.
			rwiHighLabel = new ValueLabelLine(OwnerChart, xAxis, yAxisSeg);
			rwiHighLabel.SetValueLabelStyle(RWIHighColor);
			rwiHighLabel.SetHidden(LimitYToStackSegment);
			// The labels go into the chart's volumeGridLines collection, and OnRemove closes them
			// again.
			OwnerChart.volumeGridLines.Add(rwiHighLabel);

			rwiLowLabel = new ValueLabelLine(OwnerChart, xAxis, yAxisSeg);
			rwiLowLabel.SetValueLabelStyle(RWILowColor);
			rwiLowLabel.SetHidden(LimitYToStackSegment);
			OwnerChart.volumeGridLines.Add(rwiLowLabel);

			// Set only after both series and both labels exist.
			IsInitialized = true;
		}

		/// <summary>
		/// The base call comes first because OwnerChart, which supplies xAxisMain, is needed by
		/// CreateSeries.
		/// </summary>
		internal override void CompleteWithChart(TradingChart tradingChart)
		{
			base.CompleteWithChart(tradingChart);
			xAxis = OwnerChart.xAxisMain;
			CreateSeries();
		}

		/// <summary>
		/// Takes each series out of the view before disposing it, closes both labels, and calls the
		/// base last.
		/// </summary>
		internal override void OnRemove()
		{
			OwnerView.PointLineSeries.Remove(rwiHighSeries);
			rwiHighSeries.Dispose();
			OwnerView.PointLineSeries.Remove(rwiLowSeries);
			rwiLowSeries.Dispose();
			rwiHighLabel.Close();
			rwiLowLabel.Close();

			base.OnRemove();
		}

		/// <summary>
		/// The legend names match the series titles given in CreateSeries; any other series gets
		/// the indicator's Title.
		/// </summary>
		internal override string GetSeriesTitle(SeriesBaseXY series)
		{
			if (series == rwiHighSeries) return LegendRWI + "H";
			if (series == rwiLowSeries) return LegendRWI + "L";
			return Title;
		}

		internal override int GetFirstPointIndex(SeriesBaseXY series = null)
		{
			return startIndex;
		}

		/// <summary>
		/// The high values are at index 0 and the low values at index 1, which is the order a
		/// dependent indicator's _seriesIndex selects from.
		/// </summary>
		public override double[][] GetIndicatorValues()
		{
			return new double[][] { rwiHighSeries.GetYValues(), rwiLowSeries.GetYValues() };
		}

		internal void calculateRandomWalkIndex(double[] xValues, double[] highValues, double[] lowValues, out double[] yHighValues, out double[] yLowValues)
		{
			// The input defaults to xValues and is replaced when another indicator or an OHLC
			// field is set as the source.
			double[] calculatedValues = xValues;
			int length = calculatedValues.Length;

			indicatorOffset = 0;
			if (_source != null)
			{
				double[][] values = _source.GetIndicatorValues();
				// An out-of-range index is written back as 0. For example, with 2 arrays, index 2
				// fails the check 2+1>2 and becomes 0.
				if (_seriesIndex < 0 || _seriesIndex + 1 > values.Length) _seriesIndex = 0;
				calculatedValues = values[_seriesIndex];
				// The source's own offset is carried over, so points line up with the bars the
				// source values came from.
				indicatorOffset = _source.indicatorOffset;
			}
			else if (_ohlcField != null)
			{
				// If the OHLC field matches no case, the input stays xValues.
				OhlcData[] data = OwnerChart.GetCurrentData();
				switch (_ohlcField)
				{
					case OhlcField.Open: calculatedValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(data); break;
					case OhlcField.High: calculatedValues = OhlcDataRoutines.GetHighValuesFromOhlcData(data); break;
					case OhlcField.Low: calculatedValues = OhlcDataRoutines.GetLowValuesFromOhlcData(data); break;
					case OhlcField.Close: calculatedValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(data); break;
					case OhlcField.Volume: calculatedValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data); break;
					case OhlcField.OpenInterest: calculatedValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data); break;
				}
			}

			TechnicalAnalysisRoutines.CalculateRandomWalkIndex(calculatedValues, highValues, lowValues, PeriodCount, out yHighValues, out yLowValues);

			// length comes from xValues, not from the chosen input. If there is no result, no bars
			// are skipped.
			if (yHighValues != null) startIndex = length - yHighValues.Length;
			else
			{
				startIndex = 0;
			}
		}

		/// <summary>
		/// yValues fill the high series and yHVAlues fill the low series, and both are placed on
		/// the same X positions.
		/// </summary>
		internal void updateRandomWalkIndexSeriesData(double[] xValues, double[] yValues, double[] yHVAlues)
		{
			rwiHighSeries.Clear();
			rwiLowSeries.Clear();

			// Both series were cleared above, so if any array is null or empty the series stay
			// empty and the labels get double.MaxValue instead of a data value.
			if (xValues != null && yValues != null && yHVAlues != null && yValues.Length > 0 && yHVAlues.Length > 0)
			{
				double[] xMapping = new double[yValues.Length];
				// Point i sits at the bar of xValues past i, the skipped lead-in and any inherited
				// offset. xValues must hold those plus as many entries as yValues.
				for (int i = 0; i < yValues.Length; i++) xMapping[i] = xValues[i + startIndex + indicatorOffset];
				rwiHighSeries.AddPoints(xMapping, yValues, false);
				rwiLowSeries.AddPoints(xMapping, yHVAlues, false);
				// Each label shows the last value of its series.
				rwiHighLabel.SetValue(yValues[yValues.Length - 1]);
				rwiLowLabel.SetValue(yHVAlues[yHVAlues.Length - 1]);
			}
			else
			{
				rwiHighLabel.SetValue(double.MaxValue);
				rwiLowLabel.SetValue(double.MaxValue);
			}

			// Every indicator on the chart gets SignalDataChange with this indicator as the
			// argument, after the series hold their new points.
			foreach (Indicator indicator in OwnerChart.Indicators)
			{
				indicator.SignalDataChange(this);
			}
			PerformReset();
		}

		/// <summary>
		/// Both labels get the same label type.
		/// </summary>
		internal override void SetValueLabelStyle(ValueLabelType type)
		{
			rwiHighLabel.ConfigValueLabelType(type);
			rwiLowLabel.ConfigValueLabelType(type);
		}
	}
}
