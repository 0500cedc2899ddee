using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
	/// <summary>
	/// Created by A.P. Gopalakrishnan, the Gopalakrishnan Range Index (GAPO) is an indicator that measures price volatility and can be used to identify market ranges.
	/// </summary>
	public class GopalakrishnanRangeIndex : SegmentIndicator
	{
		/// <summary>
		/// Creates the LineSeries used to visualize the GopalakrishnanRangeIndex Values.
		/// </summary>
		internal PointLineSeries pointLineSeries;
		/// <summary>
		/// The XAxis being used by the GopalakrishnanRangeIndex. This is usually the XAxis of the owner Chart.
		/// </summary>
		internal AxisX xAxis;
		/// <summary>
		/// The ThresholdGroup of this indicator.
		/// </summary>
		internal ValueLabelLine thresholdGroup;
		/// <summary>
		/// The amount of calculated values that is dropped because the formula requires values from earlier items.
		/// </summary>
		internal int resultOffset = 0;
		/// <summary>
		/// Short name of the indicator.
		/// </summary>
		private const string ShortName = "GAPO";

		#region DependencyProperties

		/// <summary>
		/// DependencyProperty for the PeriodCount property.
		/// </summary>
		public static readonly DependencyProperty PeriodCountProperty =
			DependencyProperty.Register(nameof(PeriodCount), typeof(int), typeof(GopalakrishnanRangeIndex), new PropertyMetadata(14, PeriodCountChanged));

		/// <summary>
		/// DependencyProperty for the LineColor property.
		/// </summary>
		public static readonly DependencyProperty LineColorProperty =
			DependencyProperty.Register(nameof(LineColor), typeof(Color), typeof(GopalakrishnanRangeIndex), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorOrange, LineColorChanged));

		/// <summary>
		/// DependencyProperty for the LineWidth property.
		/// </summary>
		public static readonly DependencyProperty LineWidthProperty =
			DependencyProperty.Register(nameof(LineWidth), typeof(double), typeof(GopalakrishnanRangeIndex), new PropertyMetadata(2.0, LineWidthChanged));

		/// <summary>
		/// DependencyProperty for the LimitYToStackSegment property.
		/// </summary>
		public static readonly DependencyProperty LimitYToStackSegmentProperty =
			DependencyProperty.Register(nameof(LimitYToStackSegment), typeof(bool), typeof(GopalakrishnanRangeIndex), new PropertyMetadata(true, LimitYToStackSegmentChanged));
		#endregion
		#region Properties

		/// <summary>
		/// Gets or sets the amount of time periods to be used in the Gopalakrishnan Range Index calculations.
		/// </summary>
		[Description("The number of time periods in the Gopalakrishnan Range Index calculations, set to 14 periods by default.")]
		[DefaultValue(typeof(int), "14")]
		public int PeriodCount
		{
			// Stored unclamped here; PeriodCountChanged raises values below 1 back to 1 once the
			// view exists.
			get { return (int)GetValue(PeriodCountProperty); }
			set { SetValue(PeriodCountProperty, value); }
		}

		/// <summary>
		/// Gets or sets the color of the Gopalakrishnan Range Index values line.
		/// </summary>
		[Description("Gets or sets the color of the Gopalakrishnan Range Index line.")]
		public Color LineColor
		{
			get { return (Color)GetValue(LineColorProperty); }
			set { SetValue(LineColorProperty, value); }
		}

		/// <summary>
		/// Gets or sets the width of the Gopalakrishnan Range Index values line.
		/// </summary>
		[Description("Gets or sets the width of the Gopalakrishnan Range Index line.")]
		[DefaultValue(typeof(double), "2")]
		public double LineWidth
		{
			get { return (double)GetValue(LineWidthProperty); }
			set { SetValue(LineWidthProperty, value); }
		}

		/// <summary>
		/// Limits the indicator outside the segment it belongs to. This means that when using LightningTrader indicator stacking, the indicator values are completely clipped outside the segment they are attached to.
		/// </summary>
		[Description("Indicator is clipped outside the segment it belongs to.")]
		[DefaultValue(true)]
		public bool LimitYToStackSegment
		{
			get { return (bool)GetValue(LimitYToStackSegmentProperty); }
			set { SetValue(LimitYToStackSegmentProperty, value); }
		}
		#endregion
		#region Constructors

		/// <summary>
		/// Created a new instance of <see cref="GopalakrishnanRangeIndex"/>.
		/// </summary>
		public GopalakrishnanRangeIndex() : base(null, null)
		{
			Title = "Gopalakrishnan Range Index";
			// Runs before AssignToChart, so LineColorChanged returns early because pointLineSeries
			// is still null; CreateView applies the color.
			LineColor = Definitions.AppearanceSettings.IndicatorOrange;
		}
		#endregion
		#region Methods

		/// <summary>
		/// Creates the needed axes and lineseries for the indicator.
		/// </summary>
		private void CreateView()
		{
			//Creates a new line series and adds it to the chart's point-line series collection.
			pointLineSeries = new PointLineSeries(OwnerView, xAxis, yAxisSeg)
			{
				LineStyle = { Width = LineWidth },
				Title = { Text = Title },
				Tag = this
			};
			// The series must be in the chart's collection before styling and before
			// FreeReferences removes it.
			OwnerView.PointLineSeries.Add(pointLineSeries);
			pointLineSeries.LimitYToStackSegment = LimitYToStackSegment;
			ChartRoutines.UpdateLineAndPointStyle(pointLineSeries, LineWidth, LineColor);

			// Only the starting range; after each data update UpdateYAxisIntervalType takes over
			// the Y axis instead of this fixed range.
			yAxisSeg.SetRange(0, 100);
			yAxisSeg.Title.Text = this.Title;

			thresholdGroup = new ValueLabelLine(OwnerChart, xAxis, yAxisSeg);
			thresholdGroup.SetValueLabelStyle(LineColor);
			thresholdGroup.SetHidden(LimitYToStackSegment);
			// Registers the group with the owner chart so its value label is handled with the
			// other indicators' labels.
			OwnerChart.volumeGridLines.Add(thresholdGroup);

			// Set last, so the indicator counts as ready only after the series, axis and threshold
			// group all exist.
			IsInitialized = true;
		}
		#endregion
		#region ISegmentIndicator

		/// <summary>
		/// Called for initializing when the chart is assigned. Most goes for the Stacked Indicator user.
		/// </summary>
		internal override void CompleteWithChart(TradingChart chart)
		{
			// base.AssignToChart must run first; chartOwner, chart and yAxis come from it and
			// CreateView needs them.
			base.CompleteWithChart(chart);
			xAxis = OwnerChart.xAxisMain;
			CreateView();
		}

		/// <summary>
		/// Called for freeing some references to let the GC free memory.
		/// </summary>
		internal override void OnRemove()
		{
			// Removed from the chart before Dispose; base.FreeReferences runs last because the
			// lines above still use chart.
			OwnerView.PointLineSeries.Remove(pointLineSeries);
			pointLineSeries.Dispose();

			thresholdGroup.Close();
			base.OnRemove();
		}

		/// <summary>
		/// Creates a case sensitive unique identifier.
		/// </summary>
		internal override string GetSeriesTitle(SeriesBaseXY series)
		{
			// The key is the Title alone, so two instances with the same Title produce the same
			// key.
			return Title;
		}

		internal override int GetFirstPointIndex(SeriesBaseXY series = null)
		{
			return resultOffset;
		}
		#endregion

		/// <summary>
		/// Gets the indicators main values data.
		/// </summary>
		public override double[][] GetIndicatorValues()
		{
			// Returns the drawn Y values, so dependents see the results of the last
			// AddGopalakrishnanRangeIndexValues call.
			return new[] { pointLineSeries.GetYValues() };
		}

		#region TechnicalAnalysisCalculations

		/// <summary>
		/// Implementation of the Gopalakrishnan Range Index. Method for making calculations and getting the result.
		/// </summary>
		internal double[] CalculateGopalakrishnanRangeIndex(double[] xValues, double[] yValues)
		{
			// Defaults to the passed X values; a source indicator or price field below replaces
			// them, and an unlisted field leaves this default.
			double[] originalValues = xValues;

			// Counted from xValues before replacement, so resultOffset is measured against the
			// chart's X count.
			int originalValuesCount = originalValues.Length;
			// Reset each time so a former source indicator's offset does not linger.
			indicatorOffset = 0;
			double[] results;
			if (_source != null)
			{
				double[][] sourceIndicatorValues = _source.GetIndicatorValues();
				// An index outside the source's arrays falls back to the first array.
				if (_seriesIndex < 0 || _seriesIndex + 1 > sourceIndicatorValues.Length)
				{
					_seriesIndex = 0;
				}

				originalValues = sourceIndicatorValues[_seriesIndex];
				// Inherits the source's shift so results align with the source's shifted X
				// positions.
				indicatorOffset = _source.indicatorOffset;
			}
			else if (_ohlcField.HasValue)
			{
				OhlcData[] currentData = OwnerChart.GetCurrentData();
				switch (_ohlcField.Value)
				{
					case OhlcField.Open:
						originalValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData);
						break;
					case OhlcField.High:
						originalValues = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData);
						break;
					case OhlcField.Low:
						originalValues = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData);
						break;
					case OhlcField.Close:
						originalValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData);
						break;
					case OhlcField.Volume:
						originalValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData);
						break;
					case OhlcField.OpenInterest:
						originalValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData);
						break;
				}
			}

			// Calculate the Gopalakrishnan Range Index.
			results = TechnicalAnalysisRoutines.CalculateGopalakrishnanRangeIndex(originalValues, yValues, PeriodCount);

			// Calculate offset for X values so calculated Gopalakrishnan Range Index values will have correct X values.
			if (results != null)
			{
				// Example: with PeriodCount 14, 100 X values and 87 results give an offset of 13.
				resultOffset = originalValuesCount - results.Length;
			}
			else
			{
				resultOffset = 0;
			}

			// Return calculated values.
			return results;
		}
		#endregion
		/// <summary>
		/// Adds the new Gopalakrishnan Range values to the owner Chart.
		/// </summary>
		internal void AddGopalakrishnanRangeIndexValues(double[] xValues, double[] yValues)
		{
			pointLineSeries.Clear();

			if (xValues != null && yValues != null)
			{
				double[] updatedXValues = new double[yValues.Length];
				for (int i = 0; i < yValues.Length; i++)
				{
					// Example: i = 20, resultOffset = 13 and valueOffset = 0 put the
					// point at xValues[33]. The loop runs over yValues.Length, so xValues needs the offsets plus
					// that many items.
					updatedXValues[i] = xValues[i + resultOffset + indicatorOffset];
				}

				pointLineSeries.AddPoints(updatedXValues, yValues, false);
				// The value label shows the newest result, which is the last item.
				thresholdGroup.SetValue(yValues[yValues.Length - 1]);
			}
			else
			{
				// double.MaxValue is passed when there is no data, instead of a real value.
				thresholdGroup.SetValue(double.MaxValue);
			}

			// Runs after the points are added, since dependents read the series' Y values through
			// GetIndicatorValues.
			foreach (Indicator indicator in OwnerChart.Indicators)
			{
				indicator.SignalDataChange(this);
			}

			PerformReset();
		}

		internal override void SetValueLabelStyle(ValueLabelType labelType)
		{
			thresholdGroup.ConfigValueLabelType(labelType);
		}
		#region DependencyPropertyChanged

		private static void PeriodCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			GopalakrishnanRangeIndex gap = (GopalakrishnanRangeIndex)obj;
			// Changes made before the view exists are only stored and used at the next
			// calculation.
			if (gap.pointLineSeries == null)
			{
				return;
			}
			// Setting PeriodCount to 1 re-enters this callback, which runs its own data update
			// too.
			if ((int)e.NewValue < 1)
			{
				gap.PeriodCount = 1;
			}
			gap.Update(IndicatorUpdateFlags.Data);
		}

		private static void LineColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			GopalakrishnanRangeIndex gap = (GopalakrishnanRangeIndex)obj;
			if (gap.pointLineSeries == null)
			{
				return;
			}
			// Appearance changes are run through UpdateOnDispatcherThread because they touch chart
			// objects.
			gap.Begin_InternalChange(() =>
			{
				ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(gap.pointLineSeries, gap.LineWidth, (Color)e.NewValue);
				gap.thresholdGroup.SetValueLabelStyle((Color)e.NewValue);
				gap.Update(IndicatorUpdateFlags.Appearance);
			});

		}

		private static void LineWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			GopalakrishnanRangeIndex gap = (GopalakrishnanRangeIndex)obj;
			if (gap.pointLineSeries == null)
			{
				return;
			}
			gap.Begin_InternalChange(() =>
			{
				ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(gap.pointLineSeries, (double)e.NewValue, gap.LineColor);
				gap.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		private static void LimitYToStackSegmentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			GopalakrishnanRangeIndex gap = (GopalakrishnanRangeIndex)obj;
			if (gap.pointLineSeries == null)
			{
				return;
			}
			gap.Begin_InternalChange(() =>
			{
				gap.pointLineSeries.LimitYToStackSegment = (bool)e.NewValue;
				gap.thresholdGroup.SetHidden((bool)e.NewValue);
				gap.Update(IndicatorUpdateFlags.Appearance);
			});
		}
		#endregion
	}
}
