/*
 * Draws a TRIX indicator in its own chart segment as a main line, an optional signal line and a
 * dotted zero line, with a value label for each line on the owner chart. AttachToChart takes the
 * owner's X axis and then builds every chart object, so until then the property setters only store
 * their fields. CalculateValues picks the input: another indicator's output, an OHLC field, or the
 * passed array. It runs the triple average routine and records how many leading points lack a
 * result. UpdateSeries uses that count and the source offset to line the results up with the X
 * values, refreshes the labels, notifies the owner's indicators and fits the segment Y axis.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
	/// <summary>
	/// Triple EMA (Exponential Moving Average) is a composite of three single smoothed exponential moving average calculations. 
	/// </summary>
	public class TripleExponentialAverage : SegmentIndicator
	{
		/// <summary>
		/// The number of time periods used to calculate Triple Exponential Average, set to 14 periods by default.
		/// </summary>
		[Description("The number of time periods used to calculate Triple Exponential Average, set to 14 periods by default.")]
		[DefaultValue(typeof(int), "14")]
		public int PeriodCount { get => _periodCount; set { if (value < 1) value = 1; _periodCount = value; if (_mainSeries != null) Update(IndicatorUpdateFlags.Data); } }
		/// <summary>
		/// Gets or sets the color of the Triple Exponential Average line.
		/// </summary>
		[Description("Gets or sets the color of the Triple Exponential Average line.")]
		public Color LineColor { get => _lineColor; set { _lineColor = value; if (_mainSeries != null) ApplyIfConstructed(() => { ChartRoutines.UpdateLineAndPointStyle(_mainSeries, LineWidth, value); _mainMarker.SetValueLabelColor(value); Update(IndicatorUpdateFlags.Appearance); }); } }
		/// <summary>
		/// Gets or sets the width of the Triple Exponential Average line.
		/// </summary>
		[Description("Gets or sets the width of the Triple Exponential Average line.")]
		[DefaultValue(typeof(double), "2")]
		public double LineWidth { get => _lineWidth; set { _lineWidth = value; if (_mainSeries != null) ApplyIfConstructed(() => { ChartRoutines.UpdateLineAndPointStyle(_mainSeries, value, LineColor); _signalSeries.LineStyle.Width = value; Update(IndicatorUpdateFlags.Appearance); }); } }
		/// <summary>
		/// Show signal line (9-day EMA) based on the Triple Exponential Average line.
		/// </summary>
		[Description("Show signal line (9-day EMA) based on the Triple Exponential Average line.")]
		[DefaultValue(true)]
		public bool ShowSignalLine { get => _showSignalLine; set { _showSignalLine = value; if (_mainSeries != null && _signalSeries != null) ApplyIfConstructed(() => { _signalSeries.Visible = value; _signalMarker.SetVisibility(value); Update(IndicatorUpdateFlags.Appearance); }); } }
		/// <summary>
		/// Indicator is clipped outside the segment it belongs to.
		/// </summary>
		[Description("Indicator is clipped outside the segment it belongs to.")]
		[DefaultValue(true)]
		public bool LimitYToStackSegment { get => _limitYToStackSegment; set { _limitYToStackSegment = value; if (_mainSeries != null) ApplyIfConstructed(() => { _mainSeries.LimitYToStackSegment = value; _signalSeries.LimitYToStackSegment = value; _mainMarker.SetVisibilityOfYOutofBoundsValue(value); _signalMarker.SetVisibilityOfYOutofBoundsValue(value); Update(IndicatorUpdateFlags.Appearance); }); } }
		internal PointLineSeries _mainSeries;
		internal PointLineSeries _signalSeries;
		internal ConstantLine _zeroLine;
		internal AxisX _axisX;
		/// <summary>
		/// The value labels are added to the owner's indicator panes rather than to the segment
		/// view, and RemoveIndicator disposes them.
		/// </summary>
		internal ValueLabel _mainMarker;
		internal ValueLabel _signalMarker;
		/// <summary>
		/// The number of input points that have no TRIX value, set by CalculateValues as the input
		/// length minus the result length. UpdateSeries and GetBufferSize both use it to shift the
		/// lines right.
		/// </summary>
		internal int _valueOffset;
		/// <summary>
		/// The PeriodCount setter raises values below 1 to 1.
		/// </summary>
		internal int _periodCount = 14;
		internal Color _lineColor = Definitions.AppearanceSettings.IndicatorBlue;
		internal double _lineWidth = 2;
		internal bool _showSignalLine = true;
		internal bool _limitYToStackSegment = true;

		private const string ShortName = "TRIX";

		public TripleExponentialAverage() : base(null, null)
		{
			Title = xwjxh.xbuyj(10659);
			// This goes through the setter, but _mainSeries is still null here, so only _lineColor
			// is stored.
			LineColor = Definitions.AppearanceSettings.IndicatorBlue;
		}

		/// <summary>
		/// Needs _view, _segmentYAxis, _owner and _axisX to be set, which AttachToChart ensures by
		/// calling it last. The flag set at the end marks the objects as built.
		/// </summary>
		private void ConstructObjects()
		{
			// Master series
			_mainSeries = new PointLineSeries(_view, _axisX, _segmentYAxis);
			_mainSeries.LineStyle.Width = LineWidth;
			_mainSeries.Title.Text = Title;
			_mainSeries.Tag = this;
			_view.PointLineSeries.Add(_mainSeries);

			// Signal line series
			_signalSeries = new PointLineSeries(_view, _axisX, _segmentYAxis);
			_signalSeries.LineStyle.Width = LineWidth;
			_signalSeries.Title.Text = "Signal";
			_signalSeries.Tag = this;
			// ShowSignalLine may have been set before the series existed.
			_signalSeries.Visible = _showSignalLine;
			_view.PointLineSeries.Add(_signalSeries);


			// Middle line
			_zeroLine = new ConstantLine(_view, _axisX, _segmentYAxis);
			_zeroLine.ShowInLegendBox = false;
			_zeroLine.AllowUserInteraction = false;
			_zeroLine.LimitYToStackSegment = true;
			_zeroLine.LineStyle.Width = 1;
			_zeroLine.LineStyle.Pattern = LinePattern.Dot;
			_zeroLine.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
			_zeroLine.Value = 0.0;
			_view.ConstantLines.Add(_zeroLine);

			// Clip series
			_mainSeries.LimitYToStackSegment = _signalSeries.LimitYToStackSegment = LimitYToStackSegment;

			// Update appearance
			ChartRoutines.UpdateLineAndPointStyle(_mainSeries, LineWidth, LineColor);
			// The signal line keeps a fixed signal colour; the LineColor setter restyles only the
			// main series and its label.
			ChartRoutines.UpdateLineAndPointStyle(_signalSeries, LineWidth, Definitions.AppearanceSettings.IndicatorSignalDark);

			// Value marker axis
			_segmentYAxis.SetRange(0, 100);
			_segmentYAxis.Title.Text = Title;

			// Cursor markers
			_mainMarker = new ValueLabel(_owner, _axisX, _segmentYAxis);
			_mainMarker.SetValueLabelColor(LineColor);
			_mainMarker.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			_owner._indicatorPanes.Add(_mainMarker);

			_signalMarker = new ValueLabel(_owner, _axisX, _segmentYAxis);
			_signalMarker.SetValueLabelColor(Definitions.AppearanceSettings.IndicatorSignalDark);
			_signalMarker.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			// Label visibility follows _showSignalLine, just like the signal series above, so both
			// match a value set before attaching.
			_signalMarker.SetVisibility(_showSignalLine);
			_owner._indicatorPanes.Add(_signalMarker);

			// Mark constructed
			_objectsConstructed = true;
		}


		/// <summary>
		/// _owner is read only after the base call, and _axisX must be assigned before
		/// ConstructObjects uses it.
		/// </summary>
		internal override void AttachToChart(TradingChart chart)
		{
			// Init
			base.AttachToChart(chart);

			// Get X axis of the owner chart
			_axisX = _owner._xAxis;

			// Construct
			ConstructObjects();
		}

		/// <summary>
		/// Reverses ConstructObjects by removing each series and the zero line from the view before
		/// disposing it. The base call comes last.
		/// </summary>
		internal override void RemoveIndicator()
		{
			// Remove series
			_view.PointLineSeries.Remove(_mainSeries);
			_mainSeries.Dispose();

			_view.PointLineSeries.Remove(_signalSeries);
			_signalSeries.Dispose();

			_view.ConstantLines.Remove(_zeroLine);
			_zeroLine.Dispose();

			_mainMarker.Dispose();
			_signalMarker.Dispose();


			// Call base
			base.RemoveIndicator();
		}

		internal override string GetCursorTitle(SeriesBaseXY series)
		{
			if (series == _signalSeries)
				return "Signal";

			return Title;
		}

		/// <summary>
		/// Any series other than the signal line, including the default null, gets _valueOffset.
		/// The signal line starts 8 points later, matching the 8 X values that UpdateSeries skips;
		/// with an offset of 40 this returns 48.
		/// </summary>
		internal override int GetBufferSize(SeriesBaseXY series = null)
		{
			if (series == _signalSeries)
				return _valueOffset + 8;

			return _valueOffset;
		}


		/// <inheritdoc />
		public override double[][] GetIndicatorValues()
		{
			// Index 0 holds the main line and index 1 the signal line; these are the indexes a
			// linked indicator's _sourceIndex chooses between.
			return new double[][] { _mainSeries.GetYValues(), _signalSeries.GetYValues() };
		}

		internal void CalculateValues(double[] values, int periodCount, out double[] trixValues, out double[] signalValues)
		{
			// The count comes from the passed array, before either branch below may replace
			// values.
			int count = values.Length;

			// Check if linked to other indicator
			_offset = 0;
			if (_sourceIndicator != null)
			{
				double[][] sourceValues = _sourceIndicator.GetIndicatorValues();
				// An index outside the returned arrays falls back to 0; for example, index 2 with
				// two arrays becomes 0.
				if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length)
					_sourceIndex = 0;
				values = sourceValues[_sourceIndex];
				// Takes over the source's own offset so that chained indicators stay aligned on
				// the X axis.
				_offset = _sourceIndicator._offset;
			}
			else if (_sourceField != null)
			{
				OhlcData[] data = _owner.GetCurrentData();
				// A field not listed here leaves values as passed.
				switch (_sourceField)
				{
					case OhlcField.Open: values = OhlcDataRoutines.GetOpenValuesFromOhlcData(data); break;
					case OhlcField.High: values = OhlcDataRoutines.GetHighValuesFromOhlcData(data); break;
					case OhlcField.Low: values = OhlcDataRoutines.GetLowValuesFromOhlcData(data); break;
					case OhlcField.Close: values = OhlcDataRoutines.GetCloseValuesFromOhlcData(data); break;
					case OhlcField.Volume: values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data); break;
					case OhlcField.OpenInterest: values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data); break;
				}
			}

			// With 100 input values and 60 TRIX results, _valueOffset becomes 40 below; a null
			// result gives 0.
			TechnicalAnalysisRoutines.CalculateTripleMovingAverage(values, periodCount, out trixValues, out signalValues);

			// Calculate offset
			if (trixValues != null)
				_valueOffset = count - trixValues.Length;
			else
				_valueOffset = 0;
		}

		/// <summary>
		/// Expects CalculateValues to have run on the same data, because the X alignment relies on
		/// its _valueOffset and _offset. Both paths end by calling OnSourceUpdated on every
		/// indicator of the owner and then fitting the segment Y axis.
		/// </summary>
		internal void UpdateSeries(double[] xValues, double[] trixValues, double[] signalValues)
		{
			// Clear stored values
			_mainSeries.Clear();
			_signalSeries.Clear();

			if (xValues != null && trixValues != null)
			{
				// Modify offset
				double[] xo = new double[trixValues.Length];
				// With _valueOffset 40 and _offset 5, trixValues[0] is drawn at xValues[45], so
				// xValues needs at least 45 plus the TRIX length entries.
				for (int i = 0; i < trixValues.Length; i++)
					xo[i] = xValues[i + _valueOffset + _offset];
				_mainSeries.AddPoints(xo, trixValues, false);

				// Signal line
				if (signalValues != null)
				{
					// Modify offset
					double[] xs = new double[xo.Length - 8];
					// The signal X values drop the first 8 TRIX X values, so 60 TRIX points give
					// 52 signal positions.
					Array.Copy(xo, 8, xs, 0, xs.Length);
					_signalSeries.AddPoints(xs, signalValues, false);
					// Each label shows the last computed value of its line.
					_signalMarker.SetValueLabelPositionAndText(signalValues[signalValues.Length - 1]);
				}
				else
					_signalMarker.SetValueLabelPositionAndText(double.MaxValue);

				_mainMarker.SetValueLabelPositionAndText(trixValues[trixValues.Length - 1]);
			}
			else
			{
				// When there is no data, double.MaxValue is passed to both labels in place of a
				// value.
				_mainMarker.SetValueLabelPositionAndText(double.MaxValue);
				_signalMarker.SetValueLabelPositionAndText(double.MaxValue);
			}


			// Recalculate overlaying indicators
			foreach (Indicator ind in _owner.Indicators)
				ind.OnSourceUpdated(this);

			// Proceed base
			FitSegmentYAxis();
		}

		/// <summary>
		/// Applies the same label type to both the main and the signal label.
		/// </summary>
		internal override void ApplyValueLabelStyle(ValueLabelType labelType)
		{
			_mainMarker.SetValueLabelType(labelType);
			_signalMarker.SetValueLabelType(labelType);
		}
	}
}
