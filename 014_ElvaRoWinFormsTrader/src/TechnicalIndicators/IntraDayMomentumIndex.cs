/*
 * Computes an intraday momentum series from opening prices and a chosen second series, and draws
 * it in its own chart segment on a fixed 0–100 Y scale. After AttachToChart supplies the owner,
 * view and X axis, CreateObjects builds the line series, two invisible boundary lines and a value
 * label; until then the property setters only store their fields, because _lineSeries is still
 * null. CalculateValues picks the input, runs the calculation and records how many leading bars
 * got no value, which UpdateIndicator uses to line results up with X positions. A three-step
 * palette colours the line below, between and above the thresholds, and the threshold and colour
 * setters keep it and the axis ticks in step.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Trader.TechnicalIndicators;
using System;
using System.Collections.Generic;
using System.Drawing;
using Definitions = ElvaRo.WinForms.Trader.Definitions;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
	public class IntradayMomentumIndex : SegmentIndicator
	{
		private const int DefaultPeriodCount = 14;
		/// <summary>
		/// Number of leading input bars that get no value: input length minus result length, or 0
		/// when the calculation returns null.
		/// </summary>
		internal int _bufferSize;
		private AxisX _axisX;
		internal PointLineSeries _lineSeries;
		private ConstantLine _topLine;
		private ConstantLine _bottomLine;
		internal ValueLabel _valueLabel;
		
		private const double DefaultHighThreshold = 70d;
		
		private const double DefaultLowThreshold = 30d;
		private const string ShortName = "IMI";
		/// <summary>
		/// Kept at 1 or more by the PeriodCount setter.
		/// </summary>
		internal int _periodCount = DefaultPeriodCount;
		internal double _highThreshold = DefaultHighThreshold;
		internal double _lowThreshold = DefaultLowThreshold;
		internal double _lineWidth = 2.0;
		internal Color _color = Definitions.AppearanceSettings.IndicatorPale;
		internal Color _highColor = Definitions.AppearanceSettings.LowerLine;
		internal Color _lowColor = Definitions.AppearanceSettings.UpperLine;
		internal bool _limitYToStackSegment = true;
		public IntradayMomentumIndex()
            : base(null, null)
		{
			Title = xwjxh.xbuyj(12796);
			// These setters only store their fields here, since _lineSeries is still null and no
			// chart update can run.
			Color = Definitions.AppearanceSettings.IndicatorPale;
			HighColor = Definitions.AppearanceSettings.LowerLine;
			LowColor = Definitions.AppearanceSettings.UpperLine;
		}
		
		private void CreateObjects()
		{
			// Needs _view, _axisX and _segmentYAxis, so this runs only after base.AttachToChart
			// and the X axis assignment.
			_lineSeries = new PointLineSeries(_view, _axisX, _segmentYAxis);
			_lineSeries.Tag = this;
			_lineSeries.Title.Text = Title;
			_lineSeries.Highlight = Highlight.Off;
			_lineSeries.IncludeInAutoFit = false;
			_lineSeries.UsePalette = true;
			_lineSeries.AllowUserInteraction = false;
			_lineSeries.LineStyle.Width = (float)LineWidth;
			_lineSeries.ValueRangePalette = InitPalette();
			// NaN Y values break the line instead of joining the points on either side of a gap.
			_lineSeries.DataBreaking.Value = double.NaN;
			_lineSeries.DataBreaking.Enabled = true;
			// Linking the axis to the series palette lets the segment's Y axis show the same
			// colour bands as the line.
			_segmentYAxis.PaletteSeries = _lineSeries;
			_segmentYAxis.UsePalette = true;
			// The lines at 100 and 0 are made transparent below but take part in auto-fit, so the
			// segment keeps its full 0–100 span even though the series itself is left out of
			// auto-fit.
			_topLine = new ConstantLine(_view, _axisX, _segmentYAxis);
			_topLine.Tag = this;
			_topLine.Value = 100.0;
			_view.ConstantLines.Add(_topLine);
			_bottomLine = new ConstantLine(_view, _axisX, _segmentYAxis);
			_bottomLine.Tag = this;
			_bottomLine.Value = 0.0;
			_view.ConstantLines.Add(_bottomLine);
			// The Tag check picks out only the two lines this instance added and leaves other
			// indicators' constant lines untouched.
			foreach (ConstantLine current in _view.ConstantLines)
			{
				if ((object)current.Tag == this)
				{
					current.IncludeInAutoFit = true;
					current.AllowUserInteraction = false;
					current.LineStyle.Width = 1.0;
					current.LineStyle.Color = Color.Transparent;
				}
			}
			bool limitY = LimitYToStackSegment;
			_bottomLine.LimitYToStackSegment = limitY;
			_topLine.LimitYToStackSegment = limitY;
			_lineSeries.LimitYToStackSegment = limitY;
			UpdatePaletteSettings();
			_segmentYAxis.CustomTicksEnabled = true;
			_segmentYAxis.SetRange(0.0, 100.0);
			_segmentYAxis.Title.Text = Title;
			_view.PointLineSeries.Add(_lineSeries);
			ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, Color);
			UpdatePaletteSettings();
			// The label is registered with the owner's indicator panes; RemoveIndicator disposes
			// it.
			_valueLabel = new ValueLabel(_owner, _axisX, _segmentYAxis);
			_valueLabel.SetValueLabelColor(Color);
			_valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			_owner._indicatorPanes.Add(_valueLabel);
			_objectsConstructed = true;
		}
		
		internal override void AttachToChart(TradingChart chart)
		{
			base.AttachToChart(chart);
			// _axisX has to be set before CreateObjects, which passes it to every chart object it
			// builds.
			_axisX = _owner._xAxis;
			CreateObjects();
		}
		
		internal override void RemoveIndicator()
		{
			// Objects leave the view before they are disposed, and the base cleanup runs last.
			_view.ConstantLines.Remove(_topLine);
			_view.ConstantLines.Remove(_bottomLine);
			_view.PointLineSeries.Remove(_lineSeries);
			_lineSeries.Dispose();
			_topLine.Dispose();
			_bottomLine.Dispose();
			_valueLabel.Dispose();
			base.RemoveIndicator();
		}
		
		internal override string GetCursorTitle(SeriesBaseXY series)
		{
			return Title;
		}
		
		/// <summary>
		/// Builds three steps in a fixed order: LowColor up to LowThreshold, Color up to
		/// HighThreshold, and HighColor up to 100. UpdatePaletteSettings updates them by index, so this order must
		/// not change.
		/// </summary>
		internal ValueRangePalette InitPalette()
		{
			ValueRangePalette valueRangePalette = new ValueRangePalette(_lineSeries);
			// Clears any starting steps so only the three added below remain.
			ChartRoutines.DisposeAllAndClear(valueRangePalette.Steps);
			valueRangePalette.Steps.Add(new PaletteStep(valueRangePalette, LowColor, LowThreshold));
			valueRangePalette.Steps.Add(new PaletteStep(valueRangePalette, Color, HighThreshold));
			valueRangePalette.Steps.Add(new PaletteStep(valueRangePalette, HighColor, 100.0));
			valueRangePalette.MinValue = 0.0;
			valueRangePalette.Type = PaletteType.Uniform;
			return valueRangePalette;
		}
		
		internal double[] CalculateValues(double[] openValues, double[] closeValues)
		{
			// Closing prices are the default source; an attached source indicator takes precedence
			// over a source field.
			double[] sourceValues = closeValues;
			int dataLength = sourceValues.Length;
			_offset = 0;
			if (_sourceIndicator != null)
			{
				double[][] indicatorValues = _sourceIndicator.GetIndicatorValues();
				// An out-of-range index falls back to the first output array, e.g. index 3 against
				// a source with one array becomes 0.
				if (_sourceIndex < 0 || _sourceIndex + 1 > indicatorValues.Length)
				{
					_sourceIndex = 0;
				}
				sourceValues = indicatorValues[_sourceIndex];
				// The source's own offset is inherited so these results line up with the bars the
				// source was drawn on.
				_offset = _sourceIndicator._offset;
			}
			else
			{
				if (_sourceField.HasValue)
				{
					OhlcData[] currentData = _owner.GetCurrentData();
					OhlcField? sourceField = _sourceField;
					if (sourceField.HasValue)
					{
						// A field value not listed below leaves the closing prices in place.
						switch (sourceField.GetValueOrDefault())
						{
						case OhlcField.Open:
							sourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData);
							break;
						case OhlcField.High:
							sourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData);
							break;
						case OhlcField.Low:
							sourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData);
							break;
						case OhlcField.Close:
							sourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData);
							break;
						case OhlcField.Volume:
							sourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData);
							break;
						case OhlcField.OpenInterest:
							sourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData);
							break;
						}
					}
				}
			}
			// Opening prices always come from openValues, whichever source is chosen for the
			// second series.
			double[] result = TechnicalAnalysisRoutines.CalculateIntradayMomentumIndex(openValues, sourceValues, PeriodCount);
			if (result != null)
			{
				// dataLength is the closing-price count; e.g. 100 closes and 87 results give a
				// buffer size of 13.
				_bufferSize = dataLength - result.Length;
			}
			else
			{
				_bufferSize = 0;
			}
			return result;
		}
		
		internal override int GetBufferSize(SeriesBaseXY series = null)
		{
			// The series argument is ignored; before the first calculation this returns 0.
			return _bufferSize;
		}
		
		public override double[][] GetIndicatorValues()
		{
			// A single array, so index 0 is the only index CalculateValues would keep when this
			// instance is used as a source.
			return new double[][]
			{
				_lineSeries.GetYValues()
			};
		}
		
		internal Color GetColorFromValue(double value)
		{
			Color result;
			// Looks up the band holding the value; with the default 30 and 70 thresholds, 50 falls
			// in the step ending at 70 and gets Color.
			_lineSeries.ValueRangePalette.GetColorByValue(value, out result);
			return result;
		}
		
		internal void UpdatePaletteSettings()
		{
			// Relies on the three steps that InitPalette created, in that order.
			_lineSeries.ValueRangePalette.Steps[0].Color = LowColor;
			_lineSeries.ValueRangePalette.Steps[0].MaxValue = LowThreshold;
			_lineSeries.ValueRangePalette.Steps[1].Color = Color;
			_lineSeries.ValueRangePalette.Steps[2].Color = HighColor;
			_lineSeries.ValueRangePalette.Steps[1].MaxValue = HighThreshold;
			// Old ticks are disposed and cleared first so repeated calls do not pile up; four
			// ticks follow at 0, LowThreshold, HighThreshold and 100, the two threshold ticks in
			// their band colours.
			ChartRoutines.DisposeAllAndClear(_segmentYAxis.CustomTicks);
			_segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, 0.0, xwjxh.xbuyj(12477), 8, true, _segmentYAxis.MajorDivTickStyle.Color, CustomTickStyle.TickAndGrid));
			_segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, LowThreshold, LowThreshold.ToString(xwjxh.xbuyj(12477)), 8, true, LowColor, CustomTickStyle.TickAndGrid));
			_segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, HighThreshold, HighThreshold.ToString(xwjxh.xbuyj(12477)), 8, true, HighColor, CustomTickStyle.TickAndGrid));
			_segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, 100.0, xwjxh.xbuyj(12483), 8, true, _segmentYAxis.MajorDivTickStyle.Color, CustomTickStyle.TickAndGrid));
			_segmentYAxis.InvalidateCustomTicks();
		}
		
		internal void UpdateIndicator(double[] xValues, double[] yValues)
		{
			// The series is emptied first, so null input leaves an empty line rather than stale
			// points.
			_lineSeries.Clear();
			if (xValues != null && yValues != null)
			{
				// xValues needs at least yValues.Length + _bufferSize + _offset entries for the
				// indexing below.
				double[] array = new double[yValues.Length];
				for (int i = 0; i < yValues.Length; i++)
				{
					// Each point takes the X past the leading bars without a value and the
					// source offset. For example, value 0 with 13 missing bars and an offset of 5 is
					// drawn at xValues[18].
					array[i] = xValues[i + _bufferSize + _offset];
				}
				_lineSeries.AddPoints(array, yValues, false);
				// The label shows the latest value; double.MaxValue is passed instead when there
				// is no data.
				_valueLabel.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
			}
			else
			{
				_valueLabel.SetValueLabelPositionAndText(double.MaxValue);
			}
			// Every indicator on the chart, this one included, receives OnSourceUpdated with this
			// instance after the points change.
			foreach (Indicator current in _owner.Indicators)
			{
				current.OnSourceUpdated(this);
			}
			// The range is set back to 0–100 after each update.
			_segmentYAxis.SetRange(0.0, 100.0);
		}
		
		internal override void ApplyValueLabelStyle(ValueLabelType labelType)
		{
			_valueLabel.SetValueLabelType(labelType);
		}
		
[System.ComponentModel.Description("The number of time periods used in IMI calculations, set to 14 periods by default.")]
[System.ComponentModel.DefaultValue(14)]
		public int PeriodCount
		{
			get
			{
				return _periodCount;
			}
			set
			{
				// Values below 1 become 1, so 0 or -5 both give a one-period window; recalculation
				// only runs once the chart objects exist.
				if (value < 1)
				{
					value = 1;
				}
				_periodCount = value;
				if (_lineSeries != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}
		
[System.ComponentModel.Description("High threshold level, 70 percent by default")]
[System.ComponentModel.DefaultValue(70d)]
		public double HighThreshold
		{
			get
			{
				return _highThreshold;
			}
			set
			{
				// Clamped to 0–100, e.g. 120 becomes 100; palette and ticks refresh through
				// ApplyIfConstructed only after attachment.
				if (value < 0.0)
				{
					value = 0.0;
				}
				if (value > 100.0)
				{
					value = 100.0;
				}
				_highThreshold = value;
				if (_lineSeries != null)
				{
					ApplyIfConstructed(new Action(OnHighThresholdChanged));
				}
			}
		}
		
[System.ComponentModel.Description("Low threshold level, 30 percent by default")]
[System.ComponentModel.DefaultValue(30d)]
		public double LowThreshold
		{
			get
			{
				return _lowThreshold;
			}
			set
			{
				// Same clamping as HighThreshold, e.g. -10 becomes 0.
				if (value < 0.0)
				{
					value = 0.0;
				}
				if (value > 100.0)
				{
					value = 100.0;
				}
				_lowThreshold = value;
				if (_lineSeries != null)
				{
					ApplyIfConstructed(new Action(OnLowThresholdChanged));
				}
			}
		}
		
[System.ComponentModel.Description("Gets or sets the width of the IMI lines.")]
[System.ComponentModel.DefaultValue(typeof(double), "2")]
		public double LineWidth
		{
			get
			{
				return _lineWidth;
			}
			set
			{
				// The lambda captures this local copy, so the deferred update applies the width
				// that was set here.
				double val = value;
				this._lineWidth = val;
				if (_lineSeries != null)
				{
					this.ApplyIfConstructed(new Action(()=>
					{
						ChartRoutines.UpdateLineAndPointStyle(this._lineSeries, val, this.Color);
						this.Update(IndicatorUpdateFlags.Appearance);
					}));
				}
			}
		}
		
[System.ComponentModel.Description("Indicator color between the threshold levels")]
		public Color Color
		{
			get
			{
				return _color;
			}
			set
			{
				Color val = value;
				this._color = val;
				if (_lineSeries != null)
				{
					// A colour change reaches the line style, the middle palette band and the
					// value label together.
					this.ApplyIfConstructed(new Action(()=>
					{
						ChartRoutines.UpdateLineAndPointStyle(this._lineSeries, this.LineWidth, val);
						this.UpdatePaletteSettings();
						this._valueLabel.SetValueLabelColor(val);
						this.Update(IndicatorUpdateFlags.Appearance);
					}));
				}
			}
		}
		
[System.ComponentModel.Description("Get or set the color of the indicator above HighThreshold level.")]
		public Color HighColor
		{
			get
			{
				return _highColor;
			}
			set
			{
				_highColor = value;
				if (_lineSeries != null)
				{
					ApplyIfConstructed(new Action(OnHighColorChanged));
				}
			}
		}
		
[System.ComponentModel.Description("Get or set the color of the indicator below LowThreshold level.")]
		public Color LowColor
		{
			get
			{
				return _lowColor;
			}
			set
			{
				_lowColor = value;
				if (_lineSeries != null)
				{
					ApplyIfConstructed(new Action(OnLowColorChanged));
				}
			}
		}
		
[System.ComponentModel.Description("Indicator is clipped outside the segment it belongs to.")]
[System.ComponentModel.DefaultValue(true)]
		public bool LimitYToStackSegment
		{
			get
			{
				return _limitYToStackSegment;
			}
			set
			{
				bool val = value;
				this._limitYToStackSegment = val;
				if (_lineSeries != null)
				{
					// Clipping is applied to the series, both boundary lines and the label
					// together so they stay consistent.
					this.ApplyIfConstructed(new Action(()=>
					{
						this._lineSeries.LimitYToStackSegment = val;
						this._topLine.LimitYToStackSegment = val;
						this._bottomLine.LimitYToStackSegment = val;
						this._valueLabel.SetVisibilityOfYOutofBoundsValue(val);
						this.Update(IndicatorUpdateFlags.Appearance);
					}));
				}
			}
		}
		
		/// <summary>
		/// All four change handlers share one path: rewrite the palette steps and axis ticks, then
		/// request an appearance update.
		/// </summary>
		private void OnHighThresholdChanged()
		{
			UpdatePaletteSettings();
			Update(IndicatorUpdateFlags.Appearance);
		}
		
		private void OnLowThresholdChanged()
		{
			UpdatePaletteSettings();
			Update(IndicatorUpdateFlags.Appearance);
		}
		
		private void OnHighColorChanged()
		{
			UpdatePaletteSettings();
			Update(IndicatorUpdateFlags.Appearance);
		}
		
		private void OnLowColorChanged()
		{
			UpdatePaletteSettings();
			Update(IndicatorUpdateFlags.Appearance);
		}
	}
}
