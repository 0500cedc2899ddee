/*
 * Computes an Intraday Momentum Index over a chosen input series and draws it as a
 * palette-coloured line in its own 0–100 segment, between two invisible constant lines and with a
 * value label at the latest value. Dependency properties hold the period, the thresholds, the
 * colours, the width and the clipping, and their callbacks restyle or recalculate only after the
 * series exist. CompleteWithChart must run first: it picks the main x axis and calls InitSeries,
 * which builds the line, its three-step palette, the constant lines and the label. After that,
 * _getIntradayMomentumIndex produces the values and OffsetDiff, and UpdateIndicator places them on
 * the x values and notifies every chart indicator.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
	/// <summary>
	/// Intraday Momentum Index. The purpose of the IMI is to gauge 
	/// how price action has been trending over a given period.
	/// </summary>
	public class IntradayMomentumIndex : SegmentIndicator
	{
		/// <summary>
		/// Registered with the default of 14; each change ends in a full data recalculation.
		/// </summary>
		public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(
			nameof(PeriodCount), typeof(int), typeof(IntradayMomentumIndex),
			new PropertyMetadata(DefaultPeriodCount, PeriodCountPropertyChanged));

		private static void PeriodCountPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var indicator = (IntradayMomentumIndex)obj;
			// Before InitSeries runs there is nothing to redraw, so changes made earlier, such as
			// those in the constructor, only store the value.
			if (indicator._dataLine == null) return;
			// Values below 1 are replaced by 1; the assignment re-enters this callback with 1,
			// which recalculates, and this call then goes on to recalculate too.
			if ((int) e.NewValue < 1)
			{
				indicator.PeriodCount = 1;
			}

			// A new period changes every computed value and the number of points, not just the
			// styling, so the Data flag is used.
			indicator.Update(IndicatorUpdateFlags.Data);
		}


		/// <summary>
		/// The number of time periods used in IMI calculations, set to 14 periods by default.
		/// </summary>
		[System.ComponentModel.Description("The number of time periods used in IMI calculations, set to 14 periods by default.")]
		[System.ComponentModel.DefaultValue(DefaultPeriodCount)]
		public int PeriodCount
		{
			get { return (int)GetValue(PeriodCountProperty); }
			set { SetValue(PeriodCountProperty, value); }
		}

		public static readonly DependencyProperty HighThresholdProperty = DependencyProperty.Register(
			nameof(HighThreshold), typeof(double), typeof(IntradayMomentumIndex),
			new PropertyMetadata(DefaultHighThreshold, HighThresholdPropertyChanged));

		private static void HighThresholdPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var indicator = (IntradayMomentumIndex)obj;
			if (indicator._dataLine == null) return;

			// Out-of-range values are clamped to 0 or 100 by reassignment, e.g. 120 becomes 100.
			// Nothing keeps HighThreshold above LowThreshold.
			if ((double) e.NewValue < 0d) indicator.HighThreshold = 0d;
			if ((double) e.NewValue > 100d) indicator.HighThreshold = 100d;

			// Thresholds move the palette step boundaries and the axis ticks, so only an
			// appearance update follows.
			indicator.Begin_InternalChange(() =>
			{
				indicator.UpdatePaletteSettings();
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		/// <summary>
		/// High threshold level, 70 percent by default
		/// </summary>
		[System.ComponentModel.Description("High threshold level, 70 percent by default")]
		[System.ComponentModel.DefaultValue(DefaultHighThreshold)]
		public double HighThreshold
		{
			get { return (double)GetValue(HighThresholdProperty); }
			set { SetValue(HighThresholdProperty, value); }
		}

		public static readonly DependencyProperty LowThresholdProperty = DependencyProperty.Register(
			nameof(LowThreshold), typeof(double), typeof(IntradayMomentumIndex),
			new PropertyMetadata(DefaultLowThreshold, LowThresholdPropertyChanged));

		private static void LowThresholdPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var indicator = (IntradayMomentumIndex)obj;
			if (indicator._dataLine == null) return;

			// Clamped the same way as HighThreshold, by reassignment and re-entry of this
			// callback.
			if ((double) e.NewValue < 0d) indicator.LowThreshold = 0d;
			if ((double) e.NewValue > 100d) indicator.LowThreshold = 100d;

			indicator.Begin_InternalChange(() =>
			{
				indicator.UpdatePaletteSettings();
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		/// <summary>
		/// Low threshold level, 30 percent by default
		/// </summary>
		[System.ComponentModel.Description("Low threshold level, 30 percent by default")]
		[System.ComponentModel.DefaultValue(DefaultLowThreshold)]
		public double LowThreshold
		{
			get { return (double)GetValue(LowThresholdProperty); }
			set { SetValue(LowThresholdProperty, value); }
		}

		public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
			nameof(LineWidth), typeof(double), typeof(IntradayMomentumIndex),
			new PropertyMetadata(2d, LineWidthPropertyChanged));

		private static void LineWidthPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var indicator = (IntradayMomentumIndex)obj;
			if (indicator._dataLine == null) return;

			indicator.Begin_InternalChange(() =>
			{
				// Takes the new width from the event with the current Color, because the property
				// value may not be read back here.
				ChartRoutines.UpdateLineAndPointStyle(indicator._dataLine, (double)e.NewValue, indicator.Color);
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		/// <summary>
		/// Gets or sets the width of the IMI lines.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets the width of the IMI lines.")]
		[System.ComponentModel.DefaultValue(typeof(double), "2")]
		public double LineWidth
		{
			get { return (double)GetValue(LineWidthProperty); }
			set { SetValue(LineWidthProperty, value); }
		}

		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
			nameof(Color), typeof(Color), typeof(IntradayMomentumIndex),
			new PropertyMetadata(Definitions.AppearanceSettings.IndicatorPale, LineColorPropertyChanged));

		private static void LineColorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var indicator = (IntradayMomentumIndex)obj;
			if (indicator._dataLine == null) return;

			indicator.Begin_InternalChange(() =>
			{
				// Takes the new colour from the event with the current LineWidth; the middle
				// palette step and the value label also use this colour.
				ChartRoutines.UpdateLineAndPointStyle(indicator._dataLine, indicator.LineWidth, (Color)e.NewValue);
				indicator.UpdatePaletteSettings();
				indicator._valueLabel.SetValueLabelStyle((Color)e.NewValue);
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		/// <summary>
		/// Indicator color between the threshold levels
		/// </summary>
		[System.ComponentModel.Description("Indicator color between the threshold levels")]
		public Color Color
		{
			get { return (Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}

		public static readonly DependencyProperty HighColorProperty = DependencyProperty.Register(
			nameof(HighColor), typeof(Color), typeof(IntradayMomentumIndex),
			new PropertyMetadata(Definitions.AppearanceSettings.UpperLine, HighColorPropertyChanged));

		private static void HighColorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var indicator = (IntradayMomentumIndex)obj;
			if (indicator._dataLine == null) return;

			indicator.Begin_InternalChange(() =>
			{
				indicator.UpdatePaletteSettings();
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		/// <summary>
		/// Get or set the color of the indicator above HighThreshold level.
		/// </summary>
		[System.ComponentModel.Description("Get or set the color of the indicator above HighThreshold level.")]
		public Color HighColor
		{
			get { return (Color)GetValue(HighColorProperty); }
			set { SetValue(HighColorProperty, value); }
		}

		public static readonly DependencyProperty LowColorProperty = DependencyProperty.Register(
			nameof(LowColor), typeof(Color), typeof(IntradayMomentumIndex),
			new PropertyMetadata(Definitions.AppearanceSettings.LowerLine, LowColorPropertyChanged));

		private static void LowColorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var indicator = (IntradayMomentumIndex)obj;
			if (indicator._dataLine == null) return;

			indicator.Begin_InternalChange(() =>
			{
				indicator.UpdatePaletteSettings();
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}
		
		/// <summary>
		/// Get or set the color of the indicator below LowThreshold level.
		/// </summary>
		[System.ComponentModel.Description("Get or set the color of the indicator below LowThreshold level.")]
		public Color LowColor
		{
			get { return (Color)GetValue(LowColorProperty); }
			set { SetValue(LowColorProperty, value); }
		}

		public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
			nameof(LimitYToStackSegment), typeof(bool), typeof(IntradayMomentumIndex),
			new PropertyMetadata(true, LimitYToStackSegmentPropertyChanged));

		private static void LimitYToStackSegmentPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var indicator = (IntradayMomentumIndex) obj;
			if (indicator._dataLine == null) return;

			indicator.Begin_InternalChange(() =>
			{
				// The same flag goes to the line and both constant lines. The value label is
				// hidden while clipping is on and shown when it is off.
				indicator._dataLine.LimitYToStackSegment = (bool) e.NewValue;
				indicator._thresholdLineUpper.LimitYToStackSegment = (bool) e.NewValue;
				indicator._thresholdLineLower.LimitYToStackSegment = (bool) e.NewValue;
				indicator._valueLabel.SetHidden((bool)e.NewValue);
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		/// <summary>
		/// Indicator is clipped outside the segment it belongs to.
		/// </summary>
		[System.ComponentModel.Description("Indicator is clipped outside the segment it belongs to.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool LimitYToStackSegment
		{
			get { return (bool)GetValue(LimitYToStackSegmentProperty); }
			set { SetValue(LimitYToStackSegmentProperty, value); }
		}

		private const int DefaultPeriodCount = 14;
		/// <summary>
		/// Number of leading input bars with no IMI value; UpdateIndicator and GetFirstPointIndex
		/// read it.
		/// </summary>
		internal int OffsetDiff;
		private AxisX _refAxisX;

		internal PointLineSeries _dataLine;
		private ConstantLine _thresholdLineLower;
		private ConstantLine _thresholdLineUpper;
		internal ValueLabelLine _valueLabel;

		private const double DefaultHighThreshold = 70;
		private const double DefaultLowThreshold = 30;
		private const string CaptionIndicator = "IMI";

		/// <summary>
		/// Both source and base arguments are null; the data input is chosen later in
		/// _getIntradayMomentumIndex from _source, _ohlcField or the close values.
		/// </summary>
		public IntradayMomentumIndex()
			: base(null, null)
		{
			Title = CaptionIndicator;
			Color = Definitions.AppearanceSettings.IndicatorPale;
			// Assigns LowerLine to HighColor and UpperLine to LowColor, the reverse of the
			// registered defaults, so new instances start with these values. _dataLine is still
			// null, so the callbacks return without drawing.
			HighColor = Definitions.AppearanceSettings.LowerLine;
			LowColor = Definitions.AppearanceSettings.UpperLine;
		}

		private void InitSeries()
		{
			// Needs OwnerView, _refAxisX and yAxisSeg, so it may only run from CompleteWithChart
			// after the base class and the x axis are set.
			_dataLine = new PointLineSeries(OwnerView, _refAxisX, yAxisSeg) {Tag = this};
			_dataLine.Title.Text = Title;
			_dataLine.Highlight = Highlight.None;
			_dataLine.IncludeInAutoFit = false;
			_dataLine.UsePalette = true;
			_dataLine.AllowUserInteraction = false;

			_dataLine.LineStyle.Width = LineWidth;

			// InitPalette reads _dataLine, so it has to be called after the series is created
			// above.
			_dataLine.ValueRangePalette = InitPalette();
			// Setting the breaking value to NaN makes the line break wherever a value is NaN
			// instead of joining across it.
			_dataLine.DataBreaking.Value = double.NaN;
			_dataLine.DataBreaking.Enabled = true;
		
			yAxisSeg.PaletteSeries = _dataLine;
			yAxisSeg.UsePalette = true;

			// These lines at 100 and 0 are included in auto-fit and drawn transparent, so the
			// segment keeps its full 0–100 span without visible lines.
			_thresholdLineUpper = new ConstantLine(OwnerView, _refAxisX, yAxisSeg) { Tag = this, Value = 100};
			OwnerView.ConstantLines.Add(_thresholdLineUpper);

			_thresholdLineLower = new ConstantLine(OwnerView, _refAxisX, yAxisSeg) { Tag = this, Value = 0 };
			OwnerView.ConstantLines.Add(_thresholdLineLower);

			// The view holds constant lines of every indicator; the Tag check restricts the
			// styling to the two created here.
			foreach (var constantline in OwnerView.ConstantLines)
			{
				if (constantline.Tag != this) continue;
				constantline.IncludeInAutoFit = true;
				constantline.AllowUserInteraction = false;
				constantline.LineStyle.Width = 1;
				constantline.LineStyle.Color = Colors.Transparent;
			}
		
			_dataLine.LimitYToStackSegment = _thresholdLineUpper.LimitYToStackSegment = _thresholdLineLower.LimitYToStackSegment = LimitYToStackSegment;

			// Called once before and once after the series is added to the view; both calls need
			// the three palette steps that InitPalette made.
			UpdatePaletteSettings();
			yAxisSeg.CustomTicksEnabled = true;
			// Fixes the y range to 0–100, which is the range every IMI value and threshold falls
			// in.
			yAxisSeg.SetRange(0, 100);
			yAxisSeg.Title.Text = Title;

			OwnerView.PointLineSeries.Add(_dataLine);
			ChartRoutines.UpdateLineAndPointStyle(_dataLine, LineWidth, Color);
			UpdatePaletteSettings();

			_valueLabel = new ValueLabelLine(OwnerChart, _refAxisX, yAxisSeg);
			_valueLabel.SetValueLabelStyle(Color);
			_valueLabel.SetHidden(LimitYToStackSegment);

			// The label is added to the chart's volumeGridLines collection rather than to the
			// view.
			OwnerChart.volumeGridLines.Add(_valueLabel);
			IsInitialized = true;
		}

		internal override void CompleteWithChart(TradingChart tradingChart)
		{
			// The base must run first because it provides OwnerChart, OwnerView and yAxisSeg,
			// which the next lines use.
			base.CompleteWithChart(tradingChart);
			_refAxisX = OwnerChart.xAxisMain;
			InitSeries();
		}

		internal override void OnRemove()
		{
			// Each chart object is taken out of its view collection before it is disposed, and the
			// base cleanup comes last.
			OwnerView.ConstantLines.Remove(_thresholdLineUpper);
			OwnerView.ConstantLines.Remove(_thresholdLineLower);
			OwnerView.PointLineSeries.Remove(_dataLine);
			_dataLine.Dispose();
			_thresholdLineUpper.Dispose();
			_thresholdLineLower.Dispose();
			_valueLabel.Close();
		

			base.OnRemove();
		}

		internal override string GetSeriesTitle(SeriesBaseXY series)
		{
			return Title;
		}

		internal ValueRangePalette InitPalette()
		{
			// The steps are filled as ranges ending at LowThreshold, HighThreshold and 100, so
			// with defaults 0–30 uses LowColor, 30–70 Color and 70–100 HighColor.
			var valueRangePalette = new ValueRangePalette(_dataLine);

			// Any steps the new palette may already hold are disposed and cleared so that exactly
			// three remain; UpdatePaletteSettings addresses them by index 0 to 2.
			ChartRoutines.DisposeAllAndClear(valueRangePalette.Steps);
			valueRangePalette.Steps.Add(new PaletteStep(valueRangePalette, LowColor, LowThreshold));
			valueRangePalette.Steps.Add(new PaletteStep(valueRangePalette, Color, HighThreshold));
			valueRangePalette.Steps.Add(new PaletteStep(valueRangePalette, HighColor, 100));

			valueRangePalette.MinValue = 0;
			valueRangePalette.Type = PaletteType.Uniform;

			return valueRangePalette;
		}

		internal double[] _getIntradayMomentumIndex(double[] xValues, double[] closeValues)
		{
			// Close values are the fallback input. A source indicator takes precedence, then an
			// OHLC field.
			double[] inputValues = closeValues;
			// The length is always taken from closeValues, even when another input is chosen
			// below, and OffsetDiff is measured against it.
			int inputValuesLength = inputValues.Length;

			indicatorOffset = 0;

			if (_source != null)
			{
				double[][] dataSeriesValues = _source.GetIndicatorValues();

				// A series index that is negative or past the source's arrays falls back to 0,
				// e.g. index 3 on a source returning one array.
				if (_seriesIndex < 0 || _seriesIndex + 1 > dataSeriesValues.Length)
				{
					_seriesIndex = 0;
				}
				inputValues = dataSeriesValues[_seriesIndex];
				// The source's own leading offset is kept so UpdateIndicator can shift by it in
				// addition to OffsetDiff.
				indicatorOffset = _source.indicatorOffset;
			}
			else if (_ohlcField != null)
			{
				// If no closevalues were supplied, extract them from OHLC data
				OhlcData[] currentOhlcData = OwnerChart.GetCurrentData();
				switch (_ohlcField)
				{
					case OhlcField.Open:
						inputValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentOhlcData);
						break;
					case OhlcField.High:
						inputValues = OhlcDataRoutines.GetHighValuesFromOhlcData(currentOhlcData);
						break;
					case OhlcField.Low:
						inputValues = OhlcDataRoutines.GetLowValuesFromOhlcData(currentOhlcData);
						break;
					case OhlcField.Close:
						inputValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentOhlcData);
						break;
					case OhlcField.Volume:
						inputValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentOhlcData);
						break;
					case OhlcField.OpenInterest:
						inputValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentOhlcData);
						break;
				}
			}

			// PeriodCount is at least 1 once the series exist, because of the clamp in its
			// callback.
			double[] imiValues =  TechnicalAnalysisRoutines.CalculateIntradayMomentumIndex(xValues, inputValues, PeriodCount);
			if (imiValues != null)
			{
				// Counts the input bars without an IMI value, e.g. 50 closes and 37 results give
				// 13.
				OffsetDiff = inputValuesLength - imiValues.Length;
			}
			else
			{
				// With no result, nothing is skipped.
				OffsetDiff = 0;
			}

			return imiValues;
		}

		internal override int GetFirstPointIndex(SeriesBaseXY series = null)
		{
			// The series argument is ignored; the single IMI line always starts at OffsetDiff.
			return OffsetDiff;
		}

		public override double[][] GetIndicatorValues()
		{
			// Returns one array, so an indicator that uses this one as its source always reads
			// index 0.
			return new[] { _dataLine.GetYValues() };
		}

		internal Color GetColorFromValue(double value)
		{
			Color value1Color;

			// Returns the colour of the palette step that covers the value, using the thresholds
			// and colours from the latest UpdatePaletteSettings call.
			_dataLine.ValueRangePalette.GetColorByValue(value, out value1Color);
			return value1Color;
		}

		internal void UpdatePaletteSettings()
		{
			// Steps are addressed by position, which depends on the order InitPalette added them:
			// low, middle, high.
			_dataLine.ValueRangePalette.Steps[0].Color = LowColor;
			_dataLine.ValueRangePalette.Steps[0].MaxValue = LowThreshold;

			_dataLine.ValueRangePalette.Steps[1].Color = Color;

			_dataLine.ValueRangePalette.Steps[2].Color = HighColor;

			_dataLine.ValueRangePalette.Steps[1].MaxValue = HighThreshold;

			// The old ticks are disposed and rebuilt each time, so a moved threshold leaves no
			// stale tick behind.
			ChartRoutines.DisposeAllAndClear(yAxisSeg.CustomTicks);
			yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, 0, "0", 0x8, true, yAxisSeg.MajorDivTickStyle.Color, CustomTickStyle.Tick));
			// Threshold ticks use their zone colours and are rounded to whole numbers, so 70.4 is
			// shown as "70".
			yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, LowThreshold, LowThreshold.ToString("0"), 0x8, true, LowColor, CustomTickStyle.Tick));
			yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, HighThreshold, HighThreshold.ToString("0"), 0x8, true, HighColor, CustomTickStyle.Tick));
			yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, 100, "100", 0x8, true, yAxisSeg.MajorDivTickStyle.Color, CustomTickStyle.Tick));
			yAxisSeg.InvalidateCustomTicks();
		}

		internal void UpdateIndicator(double[] xValues, double[] yValues)
		{
			// Old points are always cleared, so null input leaves an empty line.
			_dataLine.Clear();

			if (xValues != null && yValues != null)
			{
				double[] newXValues = new double[yValues.Length];
				for (int i = 0; i < yValues.Length; i++)
				{
					// X is taken OffsetDiff plus the source's offset on so each value sits on
					// the bar it was computed for; the result holds fewer points than the input.
					// Example: 100 inputs giving 87 values gives OffsetDiff 13, so value 0 is
					// drawn at x[13].
					newXValues[i] = xValues[i + OffsetDiff + indicatorOffset];
				}
				// The last value feeds the label, which tracks the most recent bar.
				_dataLine.AddPoints(newXValues, yValues, false);
				_valueLabel.SetValue(yValues[yValues.Length-1]);
			}
			else _valueLabel.SetValue(double.MaxValue);

			// Every indicator on the chart is notified, this one included, so indicators built on
			// the IMI can recompute from the new values.
			foreach (var indicator in OwnerChart.Indicators)
			{
				indicator.SignalDataChange(this);
			}
		
			// The range is set again after the points are loaded, so the segment stays at 0–100.
			yAxisSeg.SetRange(0, 100);
		}

		internal override void SetValueLabelStyle(ValueLabelType type)
		{
			// Only forwards the label type to the value label created in InitSeries.
			_valueLabel.ConfigValueLabelType(type);
		}
	}
}
