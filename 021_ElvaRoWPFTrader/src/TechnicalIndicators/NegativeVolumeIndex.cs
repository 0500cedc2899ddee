/*
 * Draws one negative volume index line in its own chart segment, with a value label that follows
 * the newest point. CompleteWithChart must run first, because it takes the main X axis from the
 * owning chart and builds the series and label that the later calls use. CalculateValues picks the
 * input series, computes the index and records how many leading bars have no value. UpdateSeries
 * then plots the result shifted by that offset and signals a data change to each indicator on the
 * chart. A property change restyles the line only after the series exists.
 */
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Trader.Routines;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;


namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
	/// <summary>
	/// Keeps one line series, one value label and the offsets that place computed values under the
	/// right bars.
	/// </summary>
	public class NegativeVolumeIndex : SegmentIndicator { 
		internal PointLineSeries lineSeries; 
		internal AxisX axisX; 
		internal ValueLabelLine valueLabel; 
		/// <summary>
		/// Number of leading input bars with no output value; CalculateValues sets it and
		/// UpdateSeries adds it to every X.
		/// </summary>
		internal int indexOffset; 
		private const string ShortName = "NVI";

		public NegativeVolumeIndex() : base(null, null)
		{
			Title = lhjoe.olsmo(36857);
			LineColor = Definitions.AppearanceSettings.LowerLine;
		}

		private void CreateSeries()
		{
			// The series uses the main X axis and this segment's Y axis, and it only renders once
			// it is added to the view's list; Tag links it back to this indicator.
			lineSeries = new PointLineSeries(OwnerView, axisX, yAxisSeg);
			lineSeries.LineStyle.Width = LineWidth;
			lineSeries.Title.Text = Title;
			lineSeries.Tag = this;
			OwnerView.PointLineSeries.Add(lineSeries);
			lineSeries.LimitYToStackSegment = LimitYToStackSegment;

			ChartRoutines.UpdateLineAndPointStyle(lineSeries, LineWidth, LineColor);

			yAxisSeg.Title.Text = Title;

			valueLabel = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
			valueLabel.SetValueLabelStyle(LineColor);
			// The label is hidden while the line is clipped to its segment, and shown when
			// clipping is off.
			valueLabel.SetHidden(LimitYToStackSegment);
			OwnerChart.volumeGridLines.Add(valueLabel);

			IsInitialized = true;
		}

		internal override void CompleteWithChart(TradingChart tradingChart)
		{
			base.CompleteWithChart(tradingChart);

			// This must be assigned before CreateSeries, which passes it to both the series and
			// the label.
			axisX = OwnerChart.xAxisMain;

			CreateSeries();
		}

		internal override void OnRemove()
		{
			if (lineSeries != null)
			{
				// The series is taken out of the view before it is disposed, so the view no longer
				// holds a disposed series.
				OwnerView.PointLineSeries.Remove(lineSeries);
				lineSeries.Dispose();
			}
			valueLabel.Close();

			base.OnRemove();
		}

		internal override string GetSeriesTitle(SeriesBaseXY series)
		{
			return Title;
		}

		/// <summary>
		/// Returns the offset from the last CalculateValues run, which is zero before any run.
		/// </summary>
		internal override int GetFirstPointIndex(SeriesBaseXY series = null)
		{
			return indexOffset;
		}
			
		public override double[][] GetIndicatorValues()
		{
			return new double[][] { lineSeries.GetYValues() };
		}
						

		internal double[] CalculateValues(double[] closeValues, double[] volumeValues)
		{
			// The count is taken from the passed closes before they may be replaced, so the offset
			// is measured against the chart's bar count.
			int count = closeValues.Length;
			indicatorOffset = 0;

			if (_source != null)
			{			
				double[][] indValues = _source.GetIndicatorValues();
				// A series index out of range falls back to the source's first output; for
				// example, index 3 on a source with 2 outputs becomes 0.
				if (_seriesIndex < 0 || _seriesIndex + 1 > indValues.Length)
				{
					_seriesIndex = 0;
				}
				closeValues = indValues[_seriesIndex];
				// Inheriting the source's offset keeps this line aligned with where the source's
				// own values begin.
				indicatorOffset = _source.indicatorOffset;
			}
			else if (_ohlcField != null)
			{ 
				OhlcData[] currentData = OwnerChart.GetCurrentData();
				switch (_ohlcField.Value)
				{
					case OhlcField.Open: 
						closeValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData); 
						break;
					case OhlcField.High: 
						closeValues = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData); 
						break;
					case OhlcField.Low: 
						closeValues = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData); 
						break;
					case OhlcField.Close: 
						closeValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData); 
						break;
					case OhlcField.Volume: 
						closeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData); 
						break; 
					case OhlcField.OpenInterest: 
						closeValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData); 
						break; 
					// Any other field leaves the passed closes in use.
					default:
						break;
				}
			}
			double[] outputArray = TechnicalAnalysisRoutines.CalculateNegativeVolumeIndex(closeValues, volumeValues);

			if (outputArray != null)
			{
				// For example, 100 bars with 99 output values give an offset of 1, so the first
				// value is drawn at the second bar.
				indexOffset = count - outputArray.Length;
			}
			else
			{
				indexOffset = 0;
			}

			return outputArray;
		}

		internal void UpdateSeries(double[] indexValues, double[] indicatorValues)
		{
			lineSeries.Clear();
			// Missing or empty results leave the series cleared and set the label to
			// double.MaxValue.
			if(indexValues != null && indicatorValues != null && indicatorValues.Length > 0)
			{
				double[] xValues = new double[indicatorValues.Length];
				for (int n = 0; n < indicatorValues.Length; n++)
				{
					// X is the bar index plus both offsets; for example, index 0 with indexOffset
					// 1 and indicatorOffset 5 is drawn at 6.
					xValues[n] = indexValues[n] + indexOffset + indicatorOffset;
				}
				lineSeries.AddPoints(xValues, indicatorValues, false);

				// The label shows the newest value, which is the last element.
				valueLabel.SetValue(indicatorValues[indicatorValues.Length - 1]);
			}
			else
			{
				valueLabel.SetValue(double.MaxValue);
			}
			// Indicators fed from this one can learn here that its values changed.
			foreach (Indicator item in OwnerChart.Indicators)
			{
				item.SignalDataChange(this);
			}
			PerformReset();
		}

		internal override void SetValueLabelStyle(ValueLabelType valueLabelType)
		{
			valueLabel.ConfigValueLabelType(valueLabelType);
		}

		[Description("Gets or sets the color of the Negative Volume Index line.")]
		public Color LineColor
		{
			get { return (Color)GetValue(LineColorProperty); }
			set { SetValue(LineColorProperty, value); }
		}

		[Description("Gets or sets the width of the Negative Volume Index line.")]
		[DefaultValue(typeof(double), "2")]
		public double LineWidth
		{
			get { return (double)GetValue(LineWidthProperty); }
			set { SetValue(LineWidthProperty, value); }
		}

		[Description("Indicator is clipped outside the segment it belongs to.")]
		[DefaultValue(true)]
		public bool LimitYToStackSegment
		{
			get { return (bool)GetValue(LimitYToStackSegmentProperty); }
			set { SetValue(LimitYToStackSegmentProperty, value); }
		}

		private static void OnLineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			NegativeVolumeIndex indicator = (NegativeVolumeIndex)d;
			// Before CompleteWithChart there is no series, so the new value is only stored, and
			// CreateSeries applies it later.
			if (indicator.lineSeries == null)
			{
				return;
			}
			// The restyle runs inside Begin_InternalChange and ends with an appearance-only
			// update; the label gets the same colour as the line.
			indicator.Begin_InternalChange(() =>
			{
				ChartRoutines.UpdateLineAndPointStyle(indicator.lineSeries, indicator.LineWidth, (Color)e.NewValue);
				indicator.valueLabel.SetValueLabelStyle((Color)e.NewValue);
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		private static void OnLineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			NegativeVolumeIndex indicator = (NegativeVolumeIndex)d;
			if (indicator.lineSeries == null)
			{
				return;
			}
			indicator.Begin_InternalChange(() =>
			{
				ChartRoutines.UpdateLineAndPointStyle(indicator.lineSeries, (double)e.NewValue, indicator.LineColor);
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		private static void OnLimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			NegativeVolumeIndex indicator = (NegativeVolumeIndex)d;
			if (indicator.lineSeries == null)
			{
				return;
			}
			indicator.Begin_InternalChange(() =>
			{
				indicator.lineSeries.LimitYToStackSegment = (bool)e.NewValue;
				indicator.valueLabel.SetHidden((bool)e.NewValue);
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		/// <summary>
		/// The defaults match the constructor and the attributes: lower-line colour, width 2, and
		/// clipping on.
		/// </summary>
		public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(lhjoe.olsmo(45067), typeof(Color), typeof(NegativeVolumeIndex),
			new PropertyMetadata(Definitions.AppearanceSettings.LowerLine, OnLineColorChanged));

		public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(lhjoe.olsmo(45105), typeof(double), typeof(NegativeVolumeIndex),
			new PropertyMetadata(2d, OnLineWidthChanged));

		public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(lhjoe.olsmo(45131), typeof(bool), typeof(NegativeVolumeIndex),
			new PropertyMetadata(true, OnLimitYToStackSegmentChanged));
	}
}
