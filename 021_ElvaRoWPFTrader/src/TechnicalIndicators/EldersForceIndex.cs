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
	/// Elder's Force Index is a technical indicator that uses price and volume to assess the power
	/// behind a move or identify possible turning points.
	/// </summary>
	public class EldersForceIndex : SegmentIndicator
	{
		/// <summary>
		/// DependencyProperty for <see cref="PeriodCount"/> property.
		/// </summary>
		public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(
			"PeriodCount", typeof(int), typeof(EldersForceIndex), new PropertyMetadata(13, PeriodCountChangedCallback)
		);

		/// <summary>
		/// The number of time periods in the Elder's Force Index calculations, set to 13 periods by default.
		/// </summary>
		[Description("The number of time periods in the Elder's Force Index calculations, set to 13 periods by default.")]
		[DefaultValue(typeof(int), "13")]
		public int PeriodCount
		{
			get { return (int) GetValue(PeriodCountProperty); }
			set { SetValue(PeriodCountProperty, value); }
		}

		private static void PeriodCountChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EldersForceIndex indicator = (EldersForceIndex) d;
			// Before the indicator is added to a chart there is nothing to refresh. The stored
			// value is picked up when the series is built.
			if (indicator.internalSeries == null)
				return;
			// Values below 1 are replaced by 1. That nested set re-enters this callback, so Update
			// runs once for the corrected value and again when this call finishes.
			if ((int) e.NewValue < 1)
				indicator.PeriodCount = 1;
			indicator.Update(IndicatorUpdateFlags.Data);
		}

		/// <summary>
		/// DependencyProperty for <see cref="LineColor"/> property.
		/// </summary>
		public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
			"LineColor", typeof(Color), typeof(EldersForceIndex), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorRed, LineColorChangedCallback)
		);

		/// <summary>
		/// Gets or sets the color of the Elder's Force Index line.
		/// </summary>
		[Description("Gets or sets the color of the Elder's Force Index line.")]
		public Color LineColor
		{
			get { return (Color) GetValue(LineColorProperty); }
			set { SetValue(LineColorProperty, value); }
		}

		private static void LineColorChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EldersForceIndex indicator = (EldersForceIndex) d;
			if (indicator.internalSeries == null)
				return;
			// Series styling is changed on the chart thread, because the property may be set from
			// another thread.
			indicator.Begin_InternalChange(() =>
			{
				ChartRoutines.UpdateLineAndPointStyle(indicator.internalSeries, indicator.LineWidth, (Color)e.NewValue);
				indicator.inStackSeries.SetValueLabelStyle((Color) e.NewValue);
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		/// <summary>
		/// DependencyProperty for <see cref="LineWidth"/> property.
		/// </summary>
		public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
			"LineWidth", typeof(double), typeof(EldersForceIndex), new PropertyMetadata((double) 2, LineWidthChangedCallback)
		);

		/// <summary>
		/// Gets or sets the width of the Elder's Force Index line.
		/// </summary>
		[Description("Gets or sets the width of the Elder's Force Index line.")]
		[DefaultValue(typeof(double), "2")]
		public double LineWidth
		{
			get { return (double) GetValue(LineWidthProperty); }
			set { SetValue(LineWidthProperty, value); }
		}

		private static void LineWidthChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EldersForceIndex indicator = (EldersForceIndex) d;
			if (indicator.internalSeries == null)
				return;
			indicator.Begin_InternalChange(() =>
			{
				ChartRoutines.UpdateLineAndPointStyle(indicator.internalSeries, (double)e.NewValue, indicator.LineColor);
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		/// <summary>
		/// DependencyProperty for <see cref="LimitYToStackSegment"/> property.
		/// </summary>
		public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
			"LimitYToStackSegment", typeof(bool), typeof(EldersForceIndex), new PropertyMetadata(true, LimitYToStackSegmentChangedCallback)
		);

		/// <summary>
		/// Indicator is clipped outside the segment it belongs to.
		/// </summary>
		[Description("Indicator is clipped outside the segment it belongs to.")]
		[DefaultValue(true)]
		public bool LimitYToStackSegment
		{
			get { return (bool) GetValue(LimitYToStackSegmentProperty); }
			set { SetValue(LimitYToStackSegmentProperty, value); }
		}

		private static void LimitYToStackSegmentChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			EldersForceIndex indicator = (EldersForceIndex) d;
			// The center line is checked too, since both the series and the center line are
			// written below.
			if (indicator.internalSeries == null || indicator.efiCenterLine == null)
				return;
			indicator.Begin_InternalChange(() =>
			{
				// The series and the zero line share one clipping setting so they never disagree.
				indicator.internalSeries.LimitYToStackSegment = indicator.efiCenterLine.LimitYToStackSegment = (bool)e.NewValue;
				indicator.inStackSeries.SetHidden((bool) e.NewValue);
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		internal PointLineSeries internalSeries;
		internal ConstantLine efiCenterLine;
		internal AxisX stackAxisX;

		internal ValueLabelLine inStackSeries;
		internal int yOffset = 0;

		private const string ColumnName = "EFI";

		/// <summary>
		/// Elder's Force Index is a technical indicator that uses price and volume to assess the power
		/// behind a move or identify possible turning points.
		/// </summary>
		public EldersForceIndex() : base(null, null)
		{
			Title = "Elder's Force Index";
			LineColor = Definitions.AppearanceSettings.IndicatorRed;
		}

		private void InitializeIndicator()
		{
			// Create internalSeries
			internalSeries = new PointLineSeries(OwnerView, stackAxisX, yAxisSeg);
			internalSeries.LineStyle.Width = LineWidth;
			internalSeries.Title.Text = Title;
			internalSeries.Tag = this;
			OwnerView.PointLineSeries.Add(internalSeries);

			// Create center line
			efiCenterLine = new ConstantLine(OwnerView, stackAxisX, yAxisSeg);
			efiCenterLine.LineStyle.Width = 1;
			efiCenterLine.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
			efiCenterLine.AllowUserInteraction = false;
			// This is a fixed zero line that the force index crosses. The user cannot drag it.
			efiCenterLine.Value = 0;
			efiCenterLine.ShowInLegendBox = false;
			efiCenterLine.Behind = true;
			OwnerView.ConstantLines.Add(efiCenterLine);

			internalSeries.LimitYToStackSegment = efiCenterLine.LimitYToStackSegment = LimitYToStackSegment;
			ChartRoutines.UpdateLineAndPointStyle(internalSeries, LineWidth, LineColor);

			yAxisSeg.Title.Text = Title;
			yAxisSeg.AutoFormatLabels = false;
			yAxisSeg.RangeChanged += ValueAxis_RangeChanged;

			inStackSeries = new ValueLabelLine(OwnerChart, stackAxisX, yAxisSeg);
			inStackSeries.SetValueLabelStyle(LineColor);
			inStackSeries.SetHidden(LimitYToStackSegment);
			OwnerChart.volumeGridLines.Add(inStackSeries);

			// This asks the base class to collect data as part of setup.
			IsInitialized = true;
		}

		internal override void CompleteWithChart(TradingChart tradingChart)
		{
			base.CompleteWithChart(tradingChart);
			// The x axis comes from the stack set up by the base call. InitializeIndicator needs
			// it, so the order of these three steps matters.
			stackAxisX = OwnerChart.xAxisMain;
			InitializeIndicator();
		}

		internal override void OnRemove()
		{
			// The handler is detached first so that no format change fires on an axis whose series
			// is being torn down.
			yAxisSeg.RangeChanged -= ValueAxis_RangeChanged;
			OwnerView.PointLineSeries.Remove(internalSeries);
			internalSeries.Dispose();
			OwnerView.ConstantLines.Remove(efiCenterLine);
			efiCenterLine.Dispose();
			inStackSeries.Close();
			base.OnRemove();
		}

		internal override string GetSeriesTitle(SeriesBaseXY series)
		{
			return Title;
		}

		internal override int GetFirstPointIndex(SeriesBaseXY series = null)
		{
			return yOffset;
		}

		/// <summary>
		/// Gets the Elder's Force Index values.
		/// </summary>
		/// <returns>Arrays for Elder's Force Index values.</returns>
		public override double[][] GetIndicatorValues()
		{
			// This returns one array, holding the plotted y values. A relation reads column 0 of
			// it.
			return new double[][] { internalSeries.GetYValues() };
		}

		private void ValueAxis_RangeChanged(object sender, RangeChangedEventArgs e)
		{
			string formatString = ChartRoutines.GetKMBLabelTextForAxisY(e.Axis);
			// Rendering is cancelled only when the format actually changes, so the axis redraws
			// once with the new labels. Without this check, every range change would cancel a
			// frame.
			if (e.Axis.GetLabelsFormat() != formatString)
			{
				e.CancelRendering = true;
				e.Axis.LabelsNumberFormat = formatString;
			}
		}

		internal double[] CalculateIndicatorValues(double[] openValues, double[] dataValues, int invertedIndex)
		{
			int count = openValues.Length;

			// Handling relation
			indicatorOffset = 0;
			// A linked indicator takes precedence over a selected price field. Its x shift is
			// inherited so this series lines up with the one it is computed from.
			if (_source != null)
			{
				double[][] relValues = _source.GetIndicatorValues();
				// An out-of-range column falls back to the first column, and the field is
				// overwritten. A later valid column choice is needed to move away from 0.
				if (_seriesIndex < 0 || _seriesIndex + 1 > relValues.Length)
					_seriesIndex = 0;
				openValues = relValues[_seriesIndex];
				indicatorOffset = _source.indicatorOffset;
			}
			else if (_ohlcField != null)
			{
				OhlcData[] parentData = OwnerChart.GetCurrentData();
				// An unmatched selector leaves the caller's openValues in place.
				switch (_ohlcField)
				{
					case OhlcField.Open: openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(parentData); break;
					case OhlcField.High: openValues = OhlcDataRoutines.GetHighValuesFromOhlcData(parentData); break;
					case OhlcField.Low: openValues = OhlcDataRoutines.GetLowValuesFromOhlcData(parentData); break;
					case OhlcField.Close: openValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(parentData); break;
					case OhlcField.Volume: openValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(parentData); break;
					case OhlcField.OpenInterest: openValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(parentData); break;
				}
			}

			double[] values = TechnicalAnalysisRoutines.CalculateEldersForceIndex(openValues, dataValues, invertedIndex);

			// yOffset is the number of leading input bars with no result. It is taken from the
			// original input length, before any relation or price-field substitution replaced
			// openValues.
			if (values != null)
				yOffset = count - values.Length;
			else
				yOffset = 0;
			return values;
		}

		internal void UpdateDeMarkersChartValues(double[] xValues, double[] indicatorValues)
		{
			internalSeries.Clear();
			if (xValues != null && indicatorValues != null)
			{
				// The plotted series is shorter than the input by yOffset, so each point's x is
				// taken that gap plus the source's own shift on. Example: 100 inputs and
				// 87 results give yOffset 13, so result 0 lands on x[13]. indicatorValues.Length
				// entries of xValues are read past the offsets.
				double[] offsettedXArray = new double[indicatorValues.Length];
				for (int i = 0; i < indicatorValues.Length; i++)
					offsettedXArray[i] = xValues[i + yOffset + indicatorOffset];

				internalSeries.AddPoints(offsettedXArray, indicatorValues, false);

				inStackSeries.SetValue(indicatorValues[indicatorValues.Length - 1]);
			}
			else
				inStackSeries.SetValue(Double.MaxValue);

			// Siblings may take their input from this indicator, so they are re-resolved only
			// after the new points are in place.
			foreach (Indicator sibling in OwnerChart.Indicators)
			{
				sibling.SignalDataChange(this);
			}

			PerformReset();
		}

		internal override void SetValueLabelStyle(ValueLabelType labelType)
		{
			inStackSeries.ConfigValueLabelType(labelType);
		}
	}
}
