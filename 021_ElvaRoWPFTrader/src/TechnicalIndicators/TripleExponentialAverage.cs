/*
 * Computes the TRIX line and its signal line and draws both in a chart segment, with a dotted zero
 * line and two last-value labels. Dependency properties hold the settings. Each change callback
 * does nothing until AddLinesToChart has created the series; after that it restyles or
 * recalculates through Update. CompleteWithChart takes the main X axis and then builds the series,
 * so it must run before GetIndicatorValues, AddPoints or OnRemove. The calculating
 * GetIndicatorValues overload produces both lines and sets _sourceValueOffset, which AddPoints and
 * GetFirstPointIndex use to place points on the X axis, with the signal line shifted 8 points
 * further.
 */
using System;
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
	/// Triple exponential average.
	/// </summary>
	public class TripleExponentialAverage : SegmentIndicator
	{
		#region Dependency properties
		/// <summary>
		/// Dependency property for the setting PeriodCount.
		/// </summary>
		public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register("PeriodCount", typeof(int), typeof(TripleExponentialAverage), new PropertyMetadata(14, PeriodCountProperty_Changed));

		/// <summary>
		/// Dependency property for the setting LineColor.
		/// </summary>
		public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(TripleExponentialAverage), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorBlue, LineColorProperty_Changed));

		/// <summary>
		/// Dependency property for the setting LineWidth.
		/// </summary>
		public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(TripleExponentialAverage), new PropertyMetadata(2.0, LineWidthProperty_Changed));

		/// <summary>
		/// Dependency property for the setting ShowSignalLine.
		/// </summary>
		public static readonly DependencyProperty ShowSignalLineProperty = DependencyProperty.Register("ShowSignalLine", typeof(bool), typeof(TripleExponentialAverage), new PropertyMetadata(true, ShowSignalLineProperty_Changed));

		/// <summary>
		/// Dependency property for the setting LimitYToStackSegment.
		/// </summary>
		public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(TripleExponentialAverage), new PropertyMetadata(true, LimitYToStackSegmentProperty_Changed));
		#endregion

		#region Local variables
		/// <summary>
		/// TRIX line. Its Y values come first in GetIndicatorValues, so chained indicators see it
		/// as series 0.
		/// </summary>
		internal PointLineSeries _sourceSeries;
		/// <summary>
		/// Signal line, which chained indicators see as series 1. It is drawn starting 8 points
		/// after the TRIX line.
		/// </summary>
		internal PointLineSeries _signalSeries;
		internal ConstantLine _constantLine;
		internal AxisX _xAxis;
		internal ValueLabelLine _lastValueMarker_1;
		internal ValueLabelLine _lastValueMarker_2;
		/// <summary>
		/// Count of leading input points that have no TRIX value, set by the calculating
		/// GetIndicatorValues overload.
		/// </summary>
		internal int _sourceValueOffset = 0;
		private const string TechnicalIndicatorTitle = "TRIX";
		#endregion

		#region Constructor
		/// <summary>
		/// Default constructor.
		/// </summary>
		public TripleExponentialAverage() : base(null, null)
		{
			Title = Strings.TAG2;

			// At this point the value is only stored: the change callback returns early because no
			// series exist yet, and AddLinesToChart applies the color later.
			LineColor = Definitions.AppearanceSettings.IndicatorBlue;
		}
		#endregion

		#region PeriodCount
		/// <summary>
		/// The number of time periods used to calculate Triple Exponential Average, set to 14 periods by default.
		/// </summary>
		[Description("The number of time periods used to calculate Triple Exponential Average, set to 14 periods by default.")]
		[DefaultValue(typeof(int), "14")]
		public int PeriodCount
		{
			get
			{
				return (int)GetValue(PeriodCountProperty);
			}
			set
			{
				SetValue(PeriodCountProperty, value);
			}
		}

		private static void PeriodCountProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TripleExponentialAverage source = (TripleExponentialAverage)d;

			// Before AddLinesToChart has run there is nothing to update; the stored value is read
			// when the series are built.
			if (source._sourceSeries == null || source._signalSeries == null)
			{
				return;
			}

			int newValue = (int)e.NewValue;
			// Values below 1 are replaced by 1. Setting the property re-enters this callback with
			// the corrected value, and then the Update below also runs.
			if (newValue < 1)
			{
				source.PeriodCount = 1;
			}

			source.Update(IndicatorUpdateFlags.Data);
		}
		#endregion

		#region LineColor
		/// <summary>
		/// Gets or sets the color of the Triple Exponential Average line.
		/// </summary>
		[Description("Gets or sets the color of the Triple Exponential Average line.")]
		public Color LineColor
		{
			get
			{
				return (Color)GetValue(LineColorProperty);
			}

			set
			{
				SetValue(LineColorProperty, value);
			}
		}

		private static void LineColorProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TripleExponentialAverage source = (TripleExponentialAverage)d;

			if (source._sourceSeries == null || source._signalSeries == null)
			{
				return;
			}

			// Only the TRIX line and its label take the new color; the signal line keeps its fixed
			// signal color.
			source.Begin_InternalChange(() =>
			{
				ChartRoutines.UpdateLineAndPointStyle(source._sourceSeries, source.LineWidth, (Color)e.NewValue);
				source._lastValueMarker_1.SetValueLabelStyle((Color)e.NewValue);
				source.Update(IndicatorUpdateFlags.Appearance);
			});
		}
		#endregion

		#region LineWidth
		/// <summary>
		/// Gets or sets the width of the Triple Exponential Average line.
		/// </summary>
		[Description("Gets or sets the width of the Triple Exponential Average line.")]
		[DefaultValue(typeof(double), "2")]
		public double LineWidth
		{
			get
			{
				return (double)GetValue(LineWidthProperty);
			}

			set
			{
				SetValue(LineWidthProperty, value);
			}
		}

		private static void LineWidthProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TripleExponentialAverage source = (TripleExponentialAverage)d;

			if (source._sourceSeries == null || source._signalSeries == null)
			{
				return;
			}

			source.Begin_InternalChange(() =>
			{
				// The new width applies to both lines, and each line keeps its own color.
				ChartRoutines.UpdateLineAndPointStyle(source._sourceSeries, (double)e.NewValue, source.LineColor);
				ChartRoutines.UpdateLineAndPointStyle(source._signalSeries, (double)e.NewValue, Definitions.AppearanceSettings.IndicatorSignalDark);
				source.Update(IndicatorUpdateFlags.Appearance);
			});
		}
		#endregion

		#region ShowSignalLine
		/// <summary>
		/// Show signal line (9-day EMA) based on the Triple Exponential Average line.
		/// </summary>
		[Description("Show signal line (9-day EMA) based on the Triple Exponential Average line.")]
		[DefaultValue(true)]
		public bool ShowSignalLine
		{
			get
			{
				return (bool)GetValue(ShowSignalLineProperty);
			}

			set
			{
				SetValue(ShowSignalLineProperty, value);
			}
		}

		private static void ShowSignalLineProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TripleExponentialAverage source = (TripleExponentialAverage)d;

			if (source._sourceSeries == null || source._signalSeries == null)
			{
				return;
			}

			source.Begin_InternalChange(() =>
			{
				// Hides or shows the signal line and its last-value label together; the line's
				// points are kept.
				source._signalSeries.Visible = (bool)e.NewValue;
				source._lastValueMarker_2.SetEnabled((bool)e.NewValue);
				source.Update(IndicatorUpdateFlags.Appearance);
			});
		}
		#endregion

		#region LimitYToStackSegment
		/// <summary>
		/// Indicator is clipped outside the segment it belongs to.
		/// </summary>
		[Description("Indicator is clipped outside the segment it belongs to.")]
		[DefaultValue(true)]
		public bool LimitYToStackSegment
		{
			get
			{
				return (bool)GetValue(LimitYToStackSegmentProperty);
			}

			set
			{
				SetValue(LimitYToStackSegmentProperty, value);
			}
		}

		private static void LimitYToStackSegmentProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TripleExponentialAverage source = (TripleExponentialAverage)d;

			if (source._sourceSeries == null || source._signalSeries == null)
			{
				return;
			}

			source.Begin_InternalChange(() =>
			{
				source._sourceSeries.LimitYToStackSegment = (bool)e.NewValue;
				source._signalSeries.LimitYToStackSegment = (bool)e.NewValue;
				// Labels are hidden while the lines are clipped to their segment, as in the setup
				// in AddLinesToChart.
				source._lastValueMarker_1.SetHidden((bool)e.NewValue);
				source._lastValueMarker_2.SetHidden((bool)e.NewValue);
				source.Update(IndicatorUpdateFlags.Appearance);
			});
		}
		#endregion

		private void AddLinesToChart()
		{
			// Needs _xAxis, which CompleteWithChart sets just before calling this method. The Y
			// axis is this indicator's segment axis.
			_sourceSeries = new PointLineSeries(OwnerView, _xAxis, yAxisSeg);
			_sourceSeries.LineStyle.Width = LineWidth;
			_sourceSeries.Title.Text = Title;
			_sourceSeries.Tag = this;
			OwnerView.PointLineSeries.Add(_sourceSeries);

			_signalSeries = new PointLineSeries(OwnerView, _xAxis, yAxisSeg);
			_signalSeries.LineStyle.Width = LineWidth;
			_signalSeries.Title.Text = Strings.TAG3;
			_signalSeries.Tag = this;
			OwnerView.PointLineSeries.Add(_signalSeries);

			// Dotted horizontal reference line at zero, kept out of the legend and closed to user
			// interaction.
			_constantLine = new ConstantLine(OwnerView, _xAxis, yAxisSeg);
			_constantLine.ShowInLegendBox = false;
			_constantLine.AllowUserInteraction = false;
			_constantLine.LimitYToStackSegment = true;
			_constantLine.LineStyle.Width = 1.0;
			_constantLine.LineStyle.Pattern = LinePattern.Dot;
			_constantLine.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
			_constantLine.Value = 0;
			OwnerView.ConstantLines.Add(_constantLine);

			_sourceSeries.LimitYToStackSegment = _signalSeries.LimitYToStackSegment = LimitYToStackSegment;

			ChartRoutines.UpdateLineAndPointStyle(_sourceSeries, LineWidth, LineColor);
			ChartRoutines.UpdateLineAndPointStyle(_signalSeries, LineWidth, Definitions.AppearanceSettings.IndicatorSignalDark);

			// Starting Y range of the segment, before any points are added.
			yAxisSeg.SetRange(0, 100);

			yAxisSeg.Title.Text = Title;
			
			// Source
			_lastValueMarker_1 = new ValueLabelLine(OwnerChart, _xAxis, yAxisSeg);
			_lastValueMarker_1.SetValueLabelStyle(LineColor);
			_lastValueMarker_1.SetHidden(LimitYToStackSegment);
			OwnerChart.volumeGridLines.Add(_lastValueMarker_1);

			_lastValueMarker_2 = new ValueLabelLine(OwnerChart, _xAxis, yAxisSeg);
			_lastValueMarker_2.SetValueLabelStyle(Definitions.AppearanceSettings.IndicatorSignalDark);
			_lastValueMarker_2.SetHidden(LimitYToStackSegment);
			OwnerChart.volumeGridLines.Add(_lastValueMarker_2);

			// Set last, once every series and label exists.
			IsInitialized = true;
		}

		internal override void CompleteWithChart(TradingChart tradingChart)
		{
			base.CompleteWithChart(tradingChart);

			// Must come before AddLinesToChart, which builds every series on this axis.
			_xAxis = OwnerChart.xAxisMain;

			AddLinesToChart();
		}

		internal override void OnRemove()
		{
			// Each series is detached from the view and then disposed. The labels are closed after
			// that, and the base cleanup runs last.
			OwnerView.PointLineSeries.Remove(_sourceSeries);
			_sourceSeries.Dispose();

			OwnerView.PointLineSeries.Remove(_signalSeries);
			_signalSeries.Dispose();

			OwnerView.ConstantLines.Remove(_constantLine);
			_constantLine.Dispose();

			_lastValueMarker_1.Close();
			_lastValueMarker_2.Close();

			base.OnRemove();
		}

		internal override string GetSeriesTitle(SeriesBaseXY series)
		{
			// Compared by reference. Only the signal series gets its own title; the TRIX series
			// and any other series get the indicator title.
			if (series == _signalSeries)
			{
				return Strings.TAG4;
			}

			return Title;
		}

		internal override int GetFirstPointIndex(SeriesBaseXY series = null)
		{
			if (series == _signalSeries)
			{
				// Matches the 8-point shift applied to the signal line in AddPoints. For example,
				// an offset of 42 gives 50.
				return _sourceValueOffset + 8;
			}

			return _sourceValueOffset;
		}

		/// <summary>
		/// Gets current indicator values for current segment. This method is used by exporting methods.
		/// </summary>
		/// <returns>An array representing indicator values for one segment. Null is returned when indicator values are not calculated yet but can be calculated.</returns>
		public override double[][] GetIndicatorValues()
		{
			return new double[][] { _sourceSeries.GetYValues(), _signalSeries.GetYValues() };
		}

		/// <summary>
		/// Picks the input in this order: another indicator's series, else an OHLC field of the
		/// current chart data, else the passed array. CalculateTripleMovingAverage then fills
		/// values_1 with the TRIX line and values_2 with the signal line.
		/// </summary>
		internal void GetIndicatorValues(double[] sourceValues, int sourcePeriodCount, out double[] values_1, out double[] values_2)
		{
			// Length of the caller's array, read before the input may be replaced;
			// _sourceValueOffset is measured against it.
			int sourceValuesCount = sourceValues.Length;

			indicatorOffset = 0;
			if (_source != null)
			{
				double[][] indicatorValues = _source.GetIndicatorValues();
				// An out-of-range index falls back to the first series. For example, a source with
				// one series and _seriesIndex 3 uses series 0.
				if (_seriesIndex < 0 || _seriesIndex + 1 > indicatorValues.Length)
				{
					_seriesIndex = 0;
				}

				sourceValues = indicatorValues[_seriesIndex];
				// Carries the source's own offset, so AddPoints shifts the X positions by both
				// offsets.
				indicatorOffset = _source.indicatorOffset;
			}
			else if (_ohlcField.HasValue)
			{
				OhlcData[] ohlcDatas = OwnerChart.GetCurrentData();
				switch (_ohlcField)
				{
					case OhlcField.Open:
						sourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcDatas);
						break;
					case OhlcField.High:
						sourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcDatas);
						break;
					case OhlcField.Low:
						sourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcDatas);
						break;
					case OhlcField.Close:
						sourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcDatas);
						break;
					case OhlcField.Volume:
						sourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcDatas);
						break;
					case OhlcField.OpenInterest:
						sourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcDatas);
						break;
				}
			}

			TechnicalAnalysisRoutines.CalculateTripleMovingAverage(sourceValues, sourcePeriodCount, out values_1, out values_2);

			if (values_1 != null)
			{
				// For example, 100 inputs and 58 TRIX values give 42. A null result sets the
				// offset to 0 below.
				_sourceValueOffset = sourceValuesCount - values_1.Length;
				return;
			}

			_sourceValueOffset = 0;
		}

		internal void AddPoints(double[] sourceOffsets, double[] values_1, double[] values_2)
		{
			// Both lines are rebuilt from scratch on each call.
			_sourceSeries.Clear();
			_signalSeries.Clear();

			if (sourceOffsets != null && values_1 != null)
			{
				double[] xValues = new double[values_1.Length];
				// For example, with _sourceValueOffset 42 and indicatorOffset 3, TRIX point 0 is
				// placed at sourceOffsets[45].
				for (int n = 0; n < values_1.Length; n++)
				{
					// The x position is the source offset the warm-up skip plus the seed's y
					// offset further on. sourceOffsets needs those plus values_1.Length entries.
					xValues[n] = sourceOffsets[n + _sourceValueOffset + indicatorOffset];
				}

				_sourceSeries.AddPoints(xValues, values_1, false);

				if (values_2 != null)
				{
					// 8 is the offset of the signal line relative to the TRIX line
					double[] xValues_correct = new double[xValues.Length - 8];
					// Drops the first 8 X positions, so values_2[0] is paired with xValues[8] and
					// each later signal point lines up 8 places after the matching TRIX point.
					Array.Copy(xValues, 8, xValues_correct, 0, xValues_correct.Length);
					_signalSeries.AddPoints(xValues_correct, values_2, false);

					// Each last-value label shows the final point of its line. Double.MaxValue is
					// set instead when a line has no data.
					_lastValueMarker_2.SetValue(values_2[values_2.Length - 1]);
				}
				else
				{
					_lastValueMarker_2.SetValue(Double.MaxValue);
				}

				_lastValueMarker_1.SetValue(values_1[values_1.Length - 1]);
			}
			else
			{
				_lastValueMarker_1.SetValue(Double.MaxValue);
				_lastValueMarker_2.SetValue(Double.MaxValue);
			}

			// Every indicator in the chart is told about the new points, and then the view is
			// reset.
			foreach (Indicator indicator in OwnerChart.Indicators)
			{
				indicator.SignalDataChange(this);
			}

			PerformReset();
		}

		/// <summary>
		/// Applies the same label type to both last-value labels.
		/// </summary>
		internal override void SetValueLabelStyle(ValueLabelType valueLabelType)
		{
			_lastValueMarker_1.ConfigValueLabelType(valueLabelType);
			_lastValueMarker_2.ConfigValueLabelType(valueLabelType);
		}

	}
}
