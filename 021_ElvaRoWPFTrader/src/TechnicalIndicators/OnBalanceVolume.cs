/*
 * Draws an on-balance volume line in its own chart segment, with a value label on the newest point
 * and Y-axis labels whose number format follows the visible range. CompleteWithChart must run
 * first: it takes the main X axis and builds the series and label, and it hooks the axis range
 * event that OnRemove later unhooks. CalculateValues chooses the price input, computes the
 * indicator and records how many leading bars lack a value. UpdateSeries plots the values shifted
 * by the offsets, sets the label and notifies each chart indicator. Property changes restyle the
 * line only once the series exists.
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
	/// Holds one line series and one value label, plus the offsets that align computed values with
	/// chart bars.
	/// </summary>
	public class OnBalanceVolume : SegmentIndicator { 
		internal PointLineSeries lineSeries; 
		internal AxisX axisX; 
		internal ValueLabelLine valueLabel; 
		/// <summary>
		/// Count of leading bars with no output, set by CalculateValues and added to each plotted
		/// X.
		/// </summary>
		internal int indexOffset; 
		private const string ShortName = "OBV";
        
        public OnBalanceVolume() : base(null, null)
		{
			Title = lhjoe.olsmo(45142);
			LineColor = Definitions.AppearanceSettings.IndicatorCyan;
		}

		private void CreateSeries()
		{
			// The series is built on the main X axis and this segment's Y axis, and it only draws
			// once it is added to the view; Tag ties it back to this indicator.
			lineSeries = new PointLineSeries(OwnerView, axisX, yAxisSeg);
			lineSeries.Title.Text = Title;
			lineSeries.Tag = this;
			OwnerView.PointLineSeries.Add(lineSeries);
			lineSeries.LimitYToStackSegment = LimitYToStackSegment;

			ChartRoutines.UpdateLineAndPointStyle(lineSeries, LineWidth, LineColor);

			yAxisSeg.Title.Text = Title;
			// Automatic formatting is turned off because AxisY_RangeChanged sets the label format
			// itself on every range change.
			yAxisSeg.AutoFormatLabels = false;
			yAxisSeg.RangeChanged += AxisY_RangeChanged;

			valueLabel = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
			valueLabel.SetValueLabelStyle(LineColor);
			// The label stays hidden while the line is clipped to its segment.
			valueLabel.SetHidden(LimitYToStackSegment);
			OwnerChart.volumeGridLines.Add(valueLabel);

			IsInitialized = true;
		}

		internal override void CompleteWithChart(TradingChart tradingChart)
		{
			base.CompleteWithChart(tradingChart);

			// This must be set before CreateSeries, which hands it to the series and the label.
			axisX = OwnerChart.xAxisMain;

			CreateSeries();
		}

		internal override void OnRemove()
		{
			// The range handler is removed first, so the axis stops calling into an indicator that
			// is being removed.
			yAxisSeg.RangeChanged -= AxisY_RangeChanged;

			if (lineSeries != null)
			{
				// The series leaves the view before disposal, so the view keeps no disposed
				// series.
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

		internal override int GetFirstPointIndex(SeriesBaseXY series = null)
		{
			// Returns the offset from the latest CalculateValues call, or zero if none has run.
			return indexOffset;
		}

		public override double[][] GetIndicatorValues()
		{
			return new double[][] { lineSeries.GetYValues() };
		}


		/// <summary>
		/// Asks GetKMBLabelTextForAxisY for a format suited to the new range. Only when it differs
		/// from the current format does this render get cancelled and the new format set, so the
		/// axis draws once more with the right labels. An unchanged format lets rendering go on.
		/// </summary>
		private void AxisY_RangeChanged(object renderOptions, RangeChangedEventArgs rangeChangedEventArgs)
		{
			string newFormat = ChartRoutines.GetKMBLabelTextForAxisY(rangeChangedEventArgs.Axis);
			if (rangeChangedEventArgs.Axis.GetLabelsFormat() != newFormat)
			{
				rangeChangedEventArgs.CancelRendering = true; 
				rangeChangedEventArgs.Axis.LabelsNumberFormat = newFormat; 
			}
		}

		internal double[] CalculateValues(double[] closeValues, double[] volumeValues)
		{
			// The bar count is read before the closes may be swapped, so the offset is relative to
			// the chart's own data length.
			int count = closeValues.Length;
			indicatorOffset = 0;

			if (_source != null)
			{			
				double[][] indValues = _source.GetIndicatorValues();
				// An out-of-range series index is reset to 0; for example, asking for output 2 of
				// a one-output source uses output 0.
				if (_seriesIndex < 0 || _seriesIndex + 1 > indValues.Length)
				{
					_seriesIndex = 0;
				}
				closeValues = indValues[_seriesIndex];
				// The source's offset carries over so this line starts where the source's values
				// start.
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
					// An unmatched field keeps the closes that were passed in.
					default:
						break;
				}
			}
			double[] outputArray = TechnicalAnalysisRoutines.CalculateOnBalanceVolume(closeValues, volumeValues, 0);

			if (outputArray != null)
			{
				// For example, 50 bars and 50 outputs give 0, while 50 bars and 48 outputs give 2,
				// which shifts every point two bars right.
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
			// When either array is null, the series stays cleared and the label is set to
			// double.MaxValue.
			if(indexValues != null && indicatorValues != null)
			{
				double[] xValues = new double[indicatorValues.Length];
				for (int n = 0; n < indicatorValues.Length; n++)
				{
					// X combines the bar index and both offsets; for example, index 4 with
					// indexOffset 0 and indicatorOffset 3 lands at 7.
					xValues[n] = indexValues[n] + indexOffset + indicatorOffset;
				}
				lineSeries.AddPoints(xValues, indicatorValues, false);

				// The label takes the final value, which is the newest bar.
				valueLabel.SetValue(indicatorValues[indicatorValues.Length - 1]);
			}
			else
			{
				valueLabel.SetValue(double.MaxValue);
			}
			// Each chart indicator receives the change signal, so indicators built on this one can
			// recompute.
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

		[Description("Gets or sets the color of the On-Balance Volume line.")]
		public Color LineColor
		{
			get { return (Color)GetValue(LineColorProperty); }
			set { SetValue(LineColorProperty, value); }
		}

		[Description("Gets or sets the width of the On-Balance Volume line.")]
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
			OnBalanceVolume indicator = (OnBalanceVolume)d;
			// With no series yet, the value is only stored, and CreateSeries picks it up later.
			if (indicator.lineSeries == null)
			{
				return;
			}
			// The restyle runs inside Begin_InternalChange and ends with an appearance-only
			// update, which recolours both the line and its label.
			indicator.Begin_InternalChange(() =>
			{
				ChartRoutines.UpdateLineAndPointStyle(indicator.lineSeries, indicator.LineWidth, (Color)e.NewValue);
				indicator.valueLabel.SetValueLabelStyle((Color)e.NewValue);
				indicator.Update(IndicatorUpdateFlags.Appearance);
			});
		}

		private static void OnLineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			OnBalanceVolume indicator = (OnBalanceVolume)d;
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
			OnBalanceVolume indicator = (OnBalanceVolume)d;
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
		/// The defaults match the constructor colour, the width attribute of 2 and the clipping
		/// attribute of true.
		/// </summary>
		public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(lhjoe.olsmo(45152), typeof(Color), typeof(OnBalanceVolume),
			new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, OnLineColorChanged));

		public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(lhjoe.olsmo(45196), typeof(double), typeof(OnBalanceVolume),
			new PropertyMetadata(2d, OnLineWidthChanged));

		public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(lhjoe.olsmo(45190), typeof(bool), typeof(OnBalanceVolume),
			new PropertyMetadata(true, OnLimitYToStackSegmentChanged));
	}
}
