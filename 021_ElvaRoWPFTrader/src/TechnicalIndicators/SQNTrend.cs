/*
 * Draws an SQN Trend line in its own chart segment, with fixed horizontal guide lines at 1, 3, 5
 * and 7 and a value label that shows the latest result. Property change callbacks do nothing until
 * the line series exists, which happens when CompleteWithChart calls UpdateSeries. After that,
 * data settings request a data update, and style settings restyle inside Begin_InternalChange.
 * ProcessValues chooses the input, runs the calculation and records how many leading bars produce
 * no result. Refresh then uses that count and the parent's offset to place each result on the x
 * axis, and signals every chart indicator that this one changed.
 */
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Trader;
using ElvaRo.WPF.Trader.Routines;
using ElvaRo.WPF.Charting;
using System.ComponentModel;
using System.Collections.Generic;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
	/// <summary>
	/// Works on the y-axis segment yAxisSeg from the SegmentIndicator base; every chart object
	/// UpdateSeries adds is removed again in OnRemove.
	/// </summary>
	public class SQNTrend : SegmentIndicator
	{
		#region CONSTANTS
		private const MovingAverageType INIT_MOVING_AVERAGE_TYPE = MovingAverageType.SimpleMovingAverage;
		private const string DEFAULT_TITLE = "SQN Trend";
		#endregion

		#region Public Dependency Properties

		/// <summary>
		/// The number of time periods in the SQN Trend calculations.
		/// </summary>
		[DefaultValue(typeof(int), "20")]
		[Description("The number of time periods in the SQN Trend calculations.")]
		public int PeriodCount
		{
			get { return (int)GetValue(PeriodCountProperty); }
			set { SetValue(PeriodCountProperty, value); }
		}
		/// <summary>
		/// Values below 1 are clamped. Setting PeriodCount to 1 inside the callback raises this
		/// callback again with 1, which requests a data update, and the outer call then requests
		/// one as well.
		/// </summary>
		public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(
					  "PeriodCount", typeof(int), typeof(SQNTrend), new PropertyMetadata(20,
					  delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
					  {
						  SQNTrend ind = (SQNTrend)sender;
						  // Before CompleteWithChart the series is null, so values set at
						  // construction or in markup are only stored here and are read later by
						  // UpdateSeries.
						  if (ind._sqn == null) return;
						  if ((int)e.NewValue < 1) ind.PeriodCount = 1;
						  ind.Update(IndicatorUpdateFlags.Data);
					  }));


		/// <summary>
		/// Gets or sets which moving average is used during SQN Trend calculations.
		/// </summary>
		[DefaultValue(MovingAverageType.SimpleMovingAverage)]
		[Description("Gets or sets which moving average is used during SQN Trend calculations.")]
		public MovingAverageType MovingAverageType
		{
			get { return (MovingAverageType)GetValue(MovingAverageTypeProperty); }
			set { SetValue(MovingAverageTypeProperty, value); }
		}
		/// <summary>
		/// Changing the average type only reruns the calculation; nothing is restyled.
		/// </summary>
		public static readonly DependencyProperty MovingAverageTypeProperty = DependencyProperty.Register(
					  "MovingAverageType", typeof(MovingAverageType), typeof(SQNTrend), new PropertyMetadata(MovingAverageType.SimpleMovingAverage,
					  delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
					  {
						  SQNTrend ind = (SQNTrend)sender;
						  if (ind._sqn == null) return;
						  ind.Update(IndicatorUpdateFlags.Data);
					  }));

		/// <summary>
		/// Gets or sets the color of the SQN Trend line.
		/// </summary>
		[Description("Gets or sets the color of the SQN Trend line.")]
		public Color LineColor
		{
			get { return (Color)GetValue(LineColorProperty); }
			set { SetValue(LineColorProperty, value); }
		}
		public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
					  "LineColor", typeof(Color), typeof(SQNTrend), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorGreen,
					  delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
					  {
						  SQNTrend ind = (SQNTrend)sender;
						  if (ind._sqn == null) return;
						  // Recolors both the line and its value label, and groups these changes
						  // with the appearance update inside Begin_InternalChange.
						  ind.Begin_InternalChange(delegate
						  {
							  ChartRoutines.UpdateLineAndPointStyle(ind._sqn, ind.LineWidth, (Color)e.NewValue);
							  ind.valueLabel.SetValueLabelStyle((Color)e.NewValue);
							  ind.Update(IndicatorUpdateFlags.Appearance);
						  });
					  }));

		/// <summary>
		/// Gets or sets the width of the SQN Trend line.
		/// </summary>
		[DefaultValue(typeof(double), "2")]
		[Description("Gets or sets the width of the SQN Trend line.")]
		public double LineWidth
		{
			get { return (double)GetValue(LineWidthProperty); }
			set { SetValue(LineWidthProperty, value); }
		}
		public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
					  "LineWidth", typeof(double), typeof(SQNTrend), new PropertyMetadata(2D,
					  delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
					  {
						  SQNTrend ind = (SQNTrend)sender;
						  if (ind._sqn == null) return;
						  ind.Begin_InternalChange(delegate
						  {
							  // The new width is taken from the event and the color from the
							  // current property, so both stay in step.
							  ChartRoutines.UpdateLineAndPointStyle(ind._sqn, (double)e.NewValue, ind.LineColor);
							  ind.Update(IndicatorUpdateFlags.Appearance);
						  });
					  }));

		/// <summary>
		/// Indicator is clipped outside the segment it belongs to.
		/// </summary>
		[DefaultValue(true)]
		[Description("Indicator is clipped outside the segment it belongs to.")]
		public bool LimitYToStackSegment
		{
			get { return (bool)GetValue(LimitYToStackSegmentProperty); }
			set { SetValue(LimitYToStackSegmentProperty, value); }
		}
		/// <summary>
		/// True clips the line to its segment and hides the value label; false lets the line leave
		/// the segment and shows the label.
		/// </summary>
		public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
			"LimitYToStackSegment", typeof(bool), typeof(SQNTrend),
			new PropertyMetadata(true,
				delegate (DependencyObject sender, DependencyPropertyChangedEventArgs e)
				{
					SQNTrend ind = (SQNTrend)sender;
					if (ind._sqn == null)
						return;
					ind.Begin_InternalChange(delegate
					{
						ind._sqn.LimitYToStackSegment = (bool)e.NewValue;
						ind.valueLabel.SetHidden((bool)e.NewValue);
						ind.Update(IndicatorUpdateFlags.Appearance);
					});
				}));

		#endregion

		#region Private and Internal member data
		/// <summary>
		/// _sqn is also the readiness marker: every property callback returns early while it is
		/// null.
		/// </summary>
		internal PointLineSeries _sqn;
		/// <summary>
		/// Four guide lines at y = 1, 3, 5 and 7. They are drawn behind the line, left out of the
		/// legend and autofit, and cannot be dragged.
		/// </summary>
		internal ConstantLine _cl0;
		internal ConstantLine _cl1;
		internal ConstantLine _cl2;
		internal ConstantLine _cl3;
		internal AxisX _xAxis;

		internal ValueLabelLine valueLabel;
		/// <summary>
		/// Count of leading input values that have no result; it is 0 when the calculation returns
		/// null.
		/// </summary>
		internal int _valuesAddedFromStart;

		#endregion

		/// <summary>
		/// Setting LineColor here runs its callback, which returns at once because _sqn is still
		/// null. UpdateSeries applies the color later.
		/// </summary>
		public SQNTrend() : base(null, null)
		{
			Title = DEFAULT_TITLE;
			LineColor = Definitions.AppearanceSettings.IndicatorGreen;
		}

		/// <summary>
		/// Called from CompleteWithChart after _xAxis is set, because every object is created on
		/// _xAxis and yAxisSeg.
		/// </summary>
		private void UpdateSeries()
		{
			_sqn = new PointLineSeries(OwnerView, _xAxis, yAxisSeg);
			_sqn.LineStyle.Width = LineWidth;
			_sqn.Title.Text = Title;
			_sqn.Tag = this;
			OwnerView.PointLineSeries.Add(_sqn);

			_cl0 = new ConstantLine(OwnerView, _xAxis, yAxisSeg);
			_cl0.LineStyle.Width = 1.0;
			_cl0.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
			_cl0.AllowUserInteraction = false;
			// The guide levels are fixed values and do not follow PeriodCount or the data.
			_cl0.Value = 1;
			_cl0.ShowInLegendBox = false;
			_cl0.Behind = true;
			_cl0.LimitYToStackSegment = false;
			_cl0.IncludeInAutoFit = false;
			OwnerView.ConstantLines.Add(_cl0);

			_cl1 = new ConstantLine(OwnerView, _xAxis, yAxisSeg);
			_cl1.LineStyle.Width = 1.0;
			_cl1.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
			_cl1.AllowUserInteraction = false;
			_cl1.Value = 3;
			_cl1.ShowInLegendBox = false;
			_cl1.Behind = true;
			_cl1.LimitYToStackSegment = false;
			_cl1.IncludeInAutoFit = false;
			OwnerView.ConstantLines.Add(_cl1);

			_cl2 = new ConstantLine(OwnerView, _xAxis, yAxisSeg);
			_cl2.LineStyle.Width = 1.0;
			_cl2.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
			_cl2.AllowUserInteraction = false;
			_cl2.Value = 5;
			_cl2.ShowInLegendBox = false;
			_cl2.Behind = true;
			_cl2.LimitYToStackSegment = false;
			_cl2.IncludeInAutoFit = false;
			OwnerView.ConstantLines.Add(_cl2);

			_cl3 = new ConstantLine(OwnerView, _xAxis, yAxisSeg);
			_cl3.LineStyle.Width = 1.0;
			_cl3.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
			_cl3.AllowUserInteraction = false;
			_cl3.Value = 7;
			_cl3.ShowInLegendBox = false;
			_cl3.Behind = true;
			_cl3.LimitYToStackSegment = false;
			_cl3.IncludeInAutoFit = false;
			OwnerView.ConstantLines.Add(_cl3);

			_sqn.LimitYToStackSegment = LimitYToStackSegment;
			ChartRoutines.UpdateLineAndPointStyle(_sqn, LineWidth, LineColor);
			// The segment starts with a 0 to 100 y range, whatever the calculated values are.
			yAxisSeg.SetRange(0, 100);
			yAxisSeg.Title.Text = Title;
			valueLabel = new ValueLabelLine(OwnerChart, _xAxis, yAxisSeg);
			valueLabel.SetValueLabelStyle(LineColor);
			valueLabel.SetHidden(LimitYToStackSegment);
			// The label is added to the owner chart's volumeGridLines, and OnRemove closes it with
			// Close.
			OwnerChart.volumeGridLines.Add(valueLabel);

			// Marks the indicator ready only after the series, guide lines and label all exist.
			IsInitialized = true;
		}

		internal override void CompleteWithChart(TradingChart ownerChart)
		{
			base.CompleteWithChart(ownerChart);
			// _xAxis must be set before UpdateSeries, which builds every object on it.
			_xAxis = OwnerChart.xAxisMain;
			UpdateSeries();
		}

		internal override void OnRemove()
		{
			// Removes each object UpdateSeries added from the view and disposes it, then lets the
			// base class finish the removal.
			OwnerView.PointLineSeries.Remove(_sqn);
			_sqn.Dispose();
			OwnerView.ConstantLines.Remove(_cl0);
			_cl0.Dispose();
			OwnerView.ConstantLines.Remove(_cl1);
			_cl1.Dispose();
			OwnerView.ConstantLines.Remove(_cl2);
			_cl2.Dispose();
			OwnerView.ConstantLines.Remove(_cl3);
			_cl3.Dispose();
			valueLabel.Close();
			base.OnRemove();
		}

		internal override string GetSeriesTitle(SeriesBaseXY series)
		{
			return Title;
		}

		/// <summary>
		/// The first bar that has a value, equal to the leading gap found by the last
		/// ProcessValues.
		/// </summary>
		internal override int GetFirstPointIndex(SeriesBaseXY series = null)
		{
			return _valuesAddedFromStart;
		}

		/// <summary>
		/// Returns a single array, the plotted y values. An indicator that reads this one with an
		/// out-of-range series index, as ProcessValues does, falls back to index 0.
		/// </summary>
		public override double[][] GetIndicatorValues()
		{
			return new double[][] { _sqn.GetYValues() };
		}

		/// <summary>
		/// Input priority is the parent indicator's selected series, then the chosen OHLC field of
		/// the chart's current data, and otherwise the values passed in. valuesSize is read from
		/// the argument before any replacement. Example: 100 values and 81 results give a gap of
		/// 19.
		/// </summary>
		internal double[] ProcessValues(double[] values)
		{
			int valuesSize = values.Length;
			// Reset so that input from raw data has no offset; only a parent source sets it.
			indicatorOffset = 0;
			
			if (_source != null)
			{
				double[][] parentIndicatorValues = _source.GetIndicatorValues();
				// An out-of-range index is written back as 0 and stays 0. For example, index 2
				// against a parent with one array becomes 0.
				if (_seriesIndex < 0 || _seriesIndex + 1 > parentIndicatorValues.Length) _seriesIndex = 0;
				values = parentIndicatorValues[_seriesIndex];
				// The parent's own values start that many bars in, so this offset carries over to
				// the placement in Refresh.
				indicatorOffset = _source.indicatorOffset;
			}
			else if (_ohlcField.HasValue)
			{
				OhlcData[] ohlc = OwnerChart.GetCurrentData();
				switch (_ohlcField)
				{
					case OhlcField.Open:
						values = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlc);
						break;
					case OhlcField.High:
						values = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlc);
						break;
					case OhlcField.Low:
						values = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlc);
						break;
					case OhlcField.Close:
						values = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlc);
						break;
					case OhlcField.Volume:
						values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlc);
						break;
					case OhlcField.OpenInterest:
						values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlc);
						break;
				}
			}
			// The calculation may return null; then the gap becomes 0 and null is returned to the
			// caller.
			var calculated = TechnicalAnalysisRoutines.CalculateSQNTrend(values, PeriodCount, MovingAverageType);

			if (calculated != null)
			{
				_valuesAddedFromStart = valuesSize - calculated.Length;
			}
			else
			{
				_valuesAddedFromStart = 0;
			}

			return calculated;
		}

		internal void Refresh(double[] xValues, double[] yValues)
		{
			// Cleared first, so the series holds only the points from this call.
			_sqn.Clear();
			if (xValues != null && yValues != null)
			{
				// yValues[i] goes to xValues[i + gap + offset], so xValues needs at least gap +
				// offset + yValues.Length entries.
				double[] xValuesCopy = new double[yValues.Length];
				for (int i = 0; i < yValues.Length; i++)
				{
					// Example: gap 19 and parent offset 5 place the first result
					// at xValues[24].
					xValuesCopy[i] = xValues[i + _valuesAddedFromStart + indicatorOffset];
				}
				_sqn.AddPoints(xValuesCopy, yValues, false);
				// The label shows the newest value, which is the last element.
				valueLabel.SetValue(yValues[yValues.Length - 1]);
			}
			else
			{
				// The label gets double.MaxValue when there is no data to show.
				valueLabel.SetValue(double.MaxValue);
			}
			// Each indicator on the chart, this one included, is signalled with this indicator as
			// the changed one.
			foreach (Indicator indicator in OwnerChart.Indicators)
			{
				indicator.SignalDataChange(this);
			}
			PerformReset();
		}

		internal override void SetValueLabelStyle(ValueLabelType valueType)
		{
			// Uses valueLabel, so this works only after CompleteWithChart has created it.
			valueLabel.ConfigValueLabelType(valueType);
		}
	}
}
