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
	/// Fractal Chaos Oscillator is a Fractal Dimension indicator.
	/// It measures how deterministic or noisy the series are on a scale of -1 to +1. +1 means totally deterministic,
	/// and -1 is totally noisy (random/equal to random walk). It eliminates rapid changes and shows bigger trends clearly.
	///
	/// For technical analysis of the Fractal Chaos Oscillator and Fractal Chaos Bands.
	/// https://www.investopedia.com/terms/b/bw-fractalchaosbands.asp
	/// </summary>
	public class FractalChaosOscillator : SegmentIndicator
	{
		/// <summary>
		/// Creates the LineSeries used to visualize the Fractal Chaos Oscillator Values.
		/// </summary>
		internal PointLineSeries pointLineSeries;
		/// <summary>
		/// The XAxis being used by the FractalChaosOscillator. This is usually the XAxis of the owner Chart.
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
		private const string ShortName = "FCO";

		#region DependencyProperties

		/// <summary>
		/// DependencyProperty for the PeriodCount property.
		/// </summary>
		public static readonly DependencyProperty PeriodCountProperty =
			DependencyProperty.Register(nameof(PeriodCount), typeof(int), typeof(FractalChaosOscillator), new PropertyMetadata(2, PeriodCountChanged));

		/// <summary>
		/// DependencyProperty for the LineColor property.
		/// </summary>
		public static readonly DependencyProperty LineColorProperty =
			DependencyProperty.Register(nameof(LineColor), typeof(Color), typeof(FractalChaosOscillator), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, LineColorChanged));

		/// <summary>
		/// DependencyProperty for the LineWidth property.
		/// </summary>
		public static readonly DependencyProperty LineWidthProperty =
			DependencyProperty.Register(nameof(LineWidth), typeof(double), typeof(FractalChaosOscillator), new PropertyMetadata(2.0, LineWidthChanged));

		/// <summary>
		/// DependencyProperty for the LimitYToStackSegment property.
		/// </summary>
		public static readonly DependencyProperty LimitYToStackSegmentProperty =
			DependencyProperty.Register(nameof(LimitYToStackSegment), typeof(bool), typeof(FractalChaosOscillator), new PropertyMetadata(true, LimitYToStackSegmentChanged));
		#endregion
		#region Properties

		/// <summary>
		/// Gets or sets the number of bars/candles needed to form a fractal.
		/// </summary>
		[Description("The number of bars/candles needed to form a fractal.\nA new fractal is formed when n number of bars/candles before and after a High or Low peak are lower or higher respectively.")]
		[DefaultValue(typeof(int), "2")]
		public int PeriodCount
		{
			// Stored unclamped here; PeriodCountChanged raises values below 1 back to 1 once the
			// view exists.
			get { return (int)GetValue(PeriodCountProperty); }
			set { SetValue(PeriodCountProperty, value); }
		}

		/// <summary>
		/// Gets or sets the color of the Fractal Chaos Oscillator values line.
		/// </summary>
		[Description("Gets or sets the color of the Fractal Chaos Oscillator line.")]
		public Color LineColor
		{
			get { return (Color)GetValue(LineColorProperty); }
			set { SetValue(LineColorProperty, value); }
		}

		/// <summary>
		/// Gets or sets the width of the Fractal Chaos Oscillator values line.
		/// </summary>
		[Description("Gets or sets the width of the Fractal Chaos Oscillator line.")]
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
		/// Creates a new instance of <see cref="FractalChaosOscillator"/>.
		/// </summary>
		public FractalChaosOscillator() : base(null, null)
		{
			Title = "Fractal Chaos Oscillator";
			// Runs before AssignToChart, so LineColorChanged returns early because pointLineSeries
			// is still null; the color is applied later in CreateView.
			LineColor = Definitions.AppearanceSettings.IndicatorCyan;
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
			// The series must be in the chart's collection before its style is set and before
			// FreeReferences can remove it again.
			OwnerView.PointLineSeries.Add(pointLineSeries);
			pointLineSeries.LimitYToStackSegment = LimitYToStackSegment;
			ChartRoutines.UpdateLineAndPointStyle(pointLineSeries, LineWidth, LineColor);

			// The oscillator's scale is fixed to -1 to +1, so the Y axis is pinned here rather
			// than fitted to the data.
			yAxisSeg.SetRange(-1, 1);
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
			// base.AssignToChart must run first; chartOwner, chart and yAxis come from it, and
			// CreateView uses all of them plus xAxis.
			base.CompleteWithChart(chart);
			xAxis = OwnerChart.xAxisMain;
			CreateView();
		}

		/// <summary>
		/// Called for freeing some references to let the GC free memory.
		/// </summary>
		internal override void OnRemove()
		{
			// Removed from the chart before Dispose, so the chart never holds a disposed series;
			// base.FreeReferences runs last because the lines above still use chart.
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
			// Returns what is currently drawn, so dependent indicators see the values from the
			// last AddFractalChaosOscillatorValues call.
			return new[] { pointLineSeries.GetYValues() };
		}

		#region TechnicalAnalysisCalculations

		/// <summary>
		/// Implementation of the Fractal Chaos Oscillator. Method for making calculations and getting the result.
		/// It measures how deterministic or noisy the series are on a scale of -1 to +1. +1 means totally deterministic,
		/// and -1 is totally noisy (random/equal to random walk). It eliminates rapid changes and shows bigger trends clearly.
		///
		/// For technical analysis of the Fractal Chaos Oscillator and Fractal Chaos Bands.
		/// https://www.investopedia.com/terms/b/bw-fractalchaosbands.asp
		/// </summary>
		internal double[] CalculateFractalChaosOscillator(double[] xValues, double[] yValues)
		{
			// Defaults to the passed X values; a source indicator or a price field below replaces
			// them. If usedPriceInSource holds a field not listed in the switch, this default
			// stays in place.
			double[] originalValues = xValues;

			// The count is taken from xValues before any replacement, so resultOffset below is
			// measured against the chart's X count, not the source's length.
			int originalValuesCount = originalValues.Length;
			// Reset on every calculation so an offset from a former source indicator does not
			// carry over.
			indicatorOffset = 0;
			double[] results;
			if (_source != null)
			{
				double[][] sourceIndicatorValues = _source.GetIndicatorValues();
				// An index outside the source's arrays falls back to the first array instead of
				// throwing.
				if (_seriesIndex < 0 || _seriesIndex + 1 > sourceIndicatorValues.Length)
				{
					_seriesIndex = 0;
				}

				originalValues = sourceIndicatorValues[_seriesIndex];
				// Inherits the source's shift so these results line up with the source's own
				// shifted X positions.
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

			// Calculate the Fractal Chaos Oscillator.
			results = TechnicalAnalysisRoutines.CalculateFractalChaosOscillator(originalValues, yValues, PeriodCount);

			// Calculate offset for X values so calculated FCO values will have correct X values.
			if (results != null)
			{
				// Example: 100 X values and 96 results give an offset of 4, so the first result is
				// drawn at the fifth X position.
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
		/// Adds the new Fractal Chaos Oscillator values to the owner Chart.
		/// </summary>
		internal void AddFractalChaosOscillatorValues(double[] xValues, double[] yValues)
		{
			pointLineSeries.Clear();

			if (xValues != null && yValues != null)
			{
				double[] updatedXValues = new double[yValues.Length];
				for (int i = 0; i < yValues.Length; i++)
				{
					// Example: i = 10, resultOffset = 4 and valueOffset = 2 put the point
					// at xValues[16]. The loop runs over yValues.Length, so xValues must hold the offsets plus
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

			// Runs after the points are added, because dependents read this indicator through
			// GetIndicatorValues, which returns the series' Y values.
			foreach (Indicator indicator in OwnerChart.Indicators)
			{
				indicator.SignalDataChange(this);
			}

			// Reapplied after every data update so the axis stays at -1 to +1.
			yAxisSeg.SetRange(-1, 1);
		}

		internal override void SetValueLabelStyle(ValueLabelType labelType)
		{
			thresholdGroup.ConfigValueLabelType(labelType);
		}
		#region DependencyPropertyChanged

		private static void PeriodCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			FractalChaosOscillator fco = (FractalChaosOscillator)obj;
			// Changes made before the view exists are only stored; they are picked up at the next
			// calculation.
			if (fco.pointLineSeries == null)
			{
				return;
			}
			// Setting PeriodCount to 1 re-enters this callback with the clamped value, which runs
			// its own data update as well.
			if ((int)e.NewValue < 1)
			{
				fco.PeriodCount = 1;
			}
			fco.Update(IndicatorUpdateFlags.Data);
		}

		private static void LineColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			FractalChaosOscillator fco = (FractalChaosOscillator)obj;
			if (fco.pointLineSeries == null)
			{
				return;
			}
			// Appearance changes are run through UpdateOnDispatcherThread because they touch chart
			// objects.
			fco.Begin_InternalChange(() =>
			{
				ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(fco.pointLineSeries, fco.LineWidth, (Color)e.NewValue);
				fco.thresholdGroup.SetValueLabelStyle((Color)e.NewValue);
				fco.Update(IndicatorUpdateFlags.Appearance);
			});

		}

		private static void LineWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			FractalChaosOscillator fco = (FractalChaosOscillator)obj;
			if (fco.pointLineSeries == null)
			{
				return;
			}
			fco.Begin_InternalChange(() =>
			{
				ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(fco.pointLineSeries, (double)e.NewValue, fco.LineColor);
				fco.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		private static void LimitYToStackSegmentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			FractalChaosOscillator fco = (FractalChaosOscillator)obj;
			if (fco.pointLineSeries == null)
			{
				return;
			}
			fco.Begin_InternalChange(() =>
			{
				fco.pointLineSeries.LimitYToStackSegment = (bool)e.NewValue;
				fco.thresholdGroup.SetHidden((bool)e.NewValue);
				fco.Update(IndicatorUpdateFlags.Appearance);
			});
		}
		#endregion
	}
}
