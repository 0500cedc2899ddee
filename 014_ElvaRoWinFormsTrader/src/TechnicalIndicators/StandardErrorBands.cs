/*
 * Computes standard error bands over a chosen source series and draws them as a filled high/low
 * band, a middle line and three value labels at the latest values. AttachToChart takes the owner's
 * axes and calls CreateSeries to build the series and labels. CalculateBands then picks the source
 * values and runs the band routine, storing the leading-bar gap and offset. SetSeriesValues uses
 * that gap to map results onto X values, fills the series and labels, and notifies the chart's
 * indicators. Each property setter stores its value; once the series exist, it either requests a
 * data update or restyles them through ApplyIfConstructed.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
	/// <summary>
	/// Class for StandardErrorBands -indicator.
	/// </summary>
	public class StandardErrorBands : Indicator
	{
		#region Fields

		/// <summary>
		/// Carries both bands in one series: YHigh is the upper band, YLow the lower band, and its
		/// fills shade the area between them.
		/// </summary>
		private HighLowSeries _upperLowerBand;

		/// <summary>
		/// Holds the moving-average middle line; only this series follows the TrackIndicator
		/// setting, while the band series has cursor tracking turned off.
		/// </summary>
		private PointLineSeries _middleLine;

		// markers
		internal ValueLabel _markerUpper;
		/// <summary>
		/// Each marker shows the last value of its line: upper band, middle line or lower band.
		/// </summary>
		internal ValueLabel _markerMiddle;
		internal ValueLabel _markerLower;

		// definition

		private const MovingAverageType DefaultMovingAverageType = MovingAverageType.SimpleMovingAverage;

		/// <summary>
		/// Scales the standard error when the upper and lower bands are offset from the middle
		/// line.
		/// </summary>
		private const double DefaultMultiplier = 1;

		private const double DefaultLineWidth = 1.5;

		/// <summary>
		/// Counts the leading source bars that have no computed value; CalculateBands sets it,
		/// GetBufferSize returns it, and SetSeriesValues uses it to shift X indices.
		/// </summary>
		private int _trueDataSize;

		/// <summary>
		/// Both axes come from the owning chart in AttachToChart and are shared by every series and
		/// marker created here.
		/// </summary>
		protected AxisX _xAxis;

		protected AxisY _yAxis;

		private bool _fillEnabled;

		private bool _limitYToSegment;

		private MovingAverageType _movingAverageType = DefaultMovingAverageType;

		/// <summary>
		/// Used as the band period; the setter raises any value below 1 to 1.
		/// </summary>
		private int _periodCount = 10;

		private double _multiplier = DefaultMultiplier;

		private Color _fillColor = Definitions.AppearanceSettings.BollingerBandFillColor;

		private Color _lineColor = Definitions.AppearanceSettings.BollingerBandLineColor;

		private double _lineWidth = DefaultLineWidth;

		private bool _trackIndicator = true;

		#endregion

		#region Public properties

		/// <summary>
		/// The moving average type used to calculate the bands.
		/// </summary>
		[Description("The moving average type used to calculate the bands.")]
		[DefaultValue(MovingAverageType.SimpleMovingAverage)]
		public MovingAverageType MovingAverageType
		{
			get => _movingAverageType;
            // Only a data update is requested here; the series are rebuilt once the bands are
            // recalculated with the new type.
            set
            {
                _movingAverageType = value;
                // Before AttachToChart both series are null, so the value is only stored and
                // CreateSeries picks it up later.
                if (_upperLowerBand != null && _middleLine != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
		}

		/// <summary>
		/// The number of time periods used to calculate the indicator, set to 10 periods by default.
		/// </summary>
		[Description("The number of time periods used to calculate the indicator, set to 10 periods by default.")]
		[DefaultValue(typeof(int), "10")]
		public int PeriodCount
		{
			get => _periodCount;
			set
			{
				// Clamps the period, so 0 or -5 is stored as 1, which keeps the period positive
				// when it reaches the band routine.
				if (value < 1)
				{
					value = 1;
				}
				_periodCount = value;
				if (_upperLowerBand != null && _middleLine != null)
				{
					Update(IndicatorUpdateFlags.Data);
				}
			}
		}

		/// <summary>
		/// Multiplier for the standard error used when calculating upper and lower bands.
		/// </summary>
		[Description("Multiplier for the standard error used when calculating upper and lower bands.")]
		[DefaultValue(1d)]
		public double Multiplier
		{
			get => _multiplier;
			set
			{
                // Any double is accepted, including zero or negative values; no range check is
                // made here.
                _multiplier = value;
                if (_upperLowerBand != null && _middleLine != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
		}

		/// <summary>
		/// Gets or sets whether the channel area is colored.
		/// </summary>
		[Description("Gets or sets whether the channel area is colored.")]
		[DefaultValue(false)]
		public bool FillEnabled
		{
			get => _fillEnabled;
            set
            {
                _fillEnabled = value;
                if (_upperLowerBand != null)
                {
                    // Appearance changes go through ApplyIfConstructed, and the chart is refreshed inside the
                    // same delegate after the fill styles are set.
                    ApplyIfConstructed(delegate
                    {
                        // Both Fill and ReverseFill are switched together so the channel is shaded
                        // whichever band is on top.
                        if (!_fillEnabled)
                        {
                            _upperLowerBand.Fill.Style = RectFillStyle.None;
                            _upperLowerBand.ReverseFill.Style = RectFillStyle.None;
                        }
                        else
                        {
                            _upperLowerBand.Fill.Style = RectFillStyle.ColorOnly;
                            _upperLowerBand.ReverseFill.Style = RectFillStyle.ColorOnly;
                        }
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
		}

		/// <summary>
		/// The color of the channel area. Has effect only if FillEnabled is set true.
		/// </summary>
		[Description("The color of the channel area. Has effect only if FillEnabled is set true.")]
		public Color FillColor
		{
			get => _fillColor;
			set
			{
                // The constructor also assigns this before the series exist, and then only the
                // field changes.
                _fillColor = value;
                if (_upperLowerBand != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        _upperLowerBand.Fill.Color = _fillColor;
                        _upperLowerBand.ReverseFill.Color = _fillColor;
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
		}

		/// <summary>
		/// Gets or sets the color for all the indicator lines.
		/// </summary>
		[Description("Gets or sets the color for all the indicator lines.")]
		public Color LineColor
		{
			get => _lineColor;
            set
            {
                // Applies the color to both band lines, the middle line and all three markers, so
                // every part of the indicator stays the same color.
                _lineColor = value;
                if (_middleLine != null && _upperLowerBand != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        _upperLowerBand.LineStyleHigh.Color = _lineColor;
                        _upperLowerBand.LineStyleLow.Color = _lineColor;
                        // Passes the current LineWidth so the middle line keeps its width while
                        // its color changes.
                        ChartRoutines.UpdateLineAndPointStyle(_middleLine, LineWidth, _lineColor);
                        _markerUpper.SetValueLabelColor(_lineColor);
                        _markerMiddle.SetValueLabelColor(_lineColor);
                        _markerLower.SetValueLabelColor(_lineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
		}

		/// <summary>
		/// Gets or sets the width of all the indicator lines.
		/// </summary>
		[Description("Gets or sets the width of all the indicator lines.")]
		[DefaultValue(1.5)]
		public double LineWidth
		{
			get => _lineWidth;
            set
            {
                // Only the band lines and the middle line take the width; markers are not changed.
                _lineWidth = value;
                if (_upperLowerBand != null && _middleLine != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        _upperLowerBand.LineStyleHigh.Width = _lineWidth;
                        _upperLowerBand.LineStyleLow.Width = _lineWidth;
                        // Reads LineColor so the restyle keeps the existing color.
                        ChartRoutines.UpdateLineAndPointStyle(_middleLine, _lineWidth, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
		}

		/// <summary>
		/// Allow Data Cursor to track this indicator.
		/// </summary>
		[Description("Allow Data Cursor to track this indicator.")]
		[DefaultValue(true)]
		public bool TrackIndicator
		{
			get => _trackIndicator;
            set
            {
                _trackIndicator = value;
                if (_upperLowerBand != null && _middleLine != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        // Only the middle line is switched, because the band series is created
                        // with cursor tracking off.
                        _middleLine.CursorTrackEnabled = _trackIndicator;
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
		}

		/// <summary>
		/// Standard Error Bands are clipped outside the main segment, and not shown on segment indicators.
		/// </summary>
		[Description("Standard Error Bands are clipped outside the main segment, and not shown on segment indicators.")]
		[DefaultValue(true)]
		public bool LimitYToStackSegment
		{
			get => _limitYToSegment;
			set
			{
                // The setting goes to both series and all three markers, so clipping and label
                // visibility stay consistent.
                _limitYToSegment = value;
                if (_upperLowerBand != null && _middleLine != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        _upperLowerBand.LimitYToStackSegment = _limitYToSegment;
                        _middleLine.LimitYToStackSegment = _limitYToSegment;

                        _markerUpper.SetVisibilityOfYOutofBoundsValue(_limitYToSegment);
                        _markerMiddle.SetVisibilityOfYOutofBoundsValue(_limitYToSegment);
                        _markerLower.SetVisibilityOfYOutofBoundsValue(_limitYToSegment);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
		}


		#endregion

		#region Default constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public StandardErrorBands()
			: base(null, null)
		{
			// These assignments go through the setters, but the series are still null here, so
			// they only set the fields that CreateSeries reads later.
			LineColor = Definitions.AppearanceSettings.BollingerBandLineColor;
			FillColor = Definitions.AppearanceSettings.BollingerBandFillColor;
			Title = xwjxh.xbuyj(11344);
		}

		#endregion

		#region Override / Implement inherited functions

		/// <summary>
		/// Must run before any drawing: it fixes the axes and builds every series and label that
		/// the other methods use.
		/// </summary>
		internal override void AttachToChart(TradingChart owner)
		{
			base.AttachToChart(owner);
			_xAxis = _owner._xAxis;
			// Asks the owner which Y axis this indicator belongs on, so the bands can sit on a
			// pane other than the main one.
			_yAxis = _owner.GetIndicatorOwner(this);
			CreateSeries();
		}


		/// <summary>
		/// Builds the band series, middle line and markers from the current property values, adds
		/// them to the view and owner panes, and marks construction complete.
		/// </summary>
		private void CreateSeries()
		{
			// upper and lower band
			_upperLowerBand = new HighLowSeries(_view, _xAxis, _yAxis)
			{
				Tag = this,
				AllowUserInteraction = true,
				CursorTrackEnabled = false
			};
			// Fill and ReverseFill get the same solid color and style, so the shading looks the
			// same whichever band is on top.
			_upperLowerBand.Fill.Color = FillColor;
			_upperLowerBand.Fill.GradientFill = GradientFill.Solid;
			_upperLowerBand.Fill.Style = FillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None;
			_upperLowerBand.ReverseFill.Color = FillColor;
			_upperLowerBand.ReverseFill.GradientFill = GradientFill.Solid;
			_upperLowerBand.ReverseFill.Style = FillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None;
			_upperLowerBand.LineStyleHigh.Color = LineColor;
			_upperLowerBand.LineStyleHigh.Width = LineWidth;
			_upperLowerBand.LineStyleLow.Color = LineColor;
			_upperLowerBand.LineStyleLow.Width = LineWidth;
			_upperLowerBand.Highlight = Highlight.None;
			// A right click over the band asks for a yes/no confirmation, and a Yes removes the
			// whole indicator.
			_upperLowerBand.MouseDown += delegate(object sender, MouseEventArgs e)
			{
				if (e.Button == MouseButtons.Right && MessageBox.Show(xwjxh.xbuyj(11379) + Title + xwjxh.xbuyj(12180), Title, MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					RemoveIndicator();
				}
			};
			_view.HighLowSeries.Add(_upperLowerBand);

			// middle line
			_middleLine = new PointLineSeries(_view, _xAxis, _yAxis)
			{
				Tag = this,
				AllowUserInteraction = false,
				CursorTrackEnabled = TrackIndicator
			};
			_view.PointLineSeries.Add(_middleLine);
			ChartRoutines.UpdateLineAndPointStyle(_middleLine, LineWidth, LineColor);
			// One assignment gives both series the same clipping setting.
			_upperLowerBand.LimitYToStackSegment = (_middleLine.LimitYToStackSegment = LimitYToStackSegment);

			// markers
			_markerUpper = new ValueLabel(_owner, _xAxis, _yAxis);
			_markerUpper.SetValueLabelColor(LineColor);
			_markerUpper.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			_owner._indicatorPanes.Add(_markerUpper);

			_markerMiddle = new ValueLabel(_owner, _xAxis, _yAxis);
			_markerMiddle.SetValueLabelColor(LineColor);
			_markerMiddle.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			_owner._indicatorPanes.Add(_markerMiddle);

			_markerLower = new ValueLabel(_owner, _xAxis, _yAxis);
			_markerLower.SetValueLabelColor(LineColor);
			_markerLower.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			_owner._indicatorPanes.Add(_markerLower);

			// Set last, once every series and marker exists.
			_objectsConstructed = true;
		}

		/// <summary>
		/// Returns the position of this indicator's Y axis in the view's list, or -1 if that axis
		/// is not in the list.
		/// </summary>
		internal override int GetYAxisIndex()
		{
			return _view.YAxes.FindIndex((AxisY axisY) => axisY == _yAxis);
		}

		internal override string GetCursorTitle(SeriesBaseXY series)
		{
			return xwjxh.xbuyj(12211);
		}

		/// <summary>
		/// The series argument is ignored, so the band and middle-line series report the same
		/// buffer size.
		/// </summary>
		internal override int GetBufferSize(SeriesBaseXY series = null)
		{
			return _trueDataSize;
		}

		/// <summary>
		/// Returns the arrays in the order middle, upper, lower; a dependent indicator picks one by
		/// its source index, so index 1 gives the upper band. It relies on the series built in
		/// CreateSeries.
		/// </summary>
		public override double[][] GetIndicatorValues()
		{
			double[] upper = new double[_upperLowerBand.PointCount];
			double[] lower = new double[_upperLowerBand.PointCount];
			for (int i = 0; i < _upperLowerBand.PointCount; i++)
			{
				upper[i] = _upperLowerBand.Points[i].YHigh;
				lower[i] = _upperLowerBand.Points[i].YLow;
			}
			return new double[3][] { _middleLine.GetYValues(), upper, lower };
		}

		/// <summary>
		/// Each series is taken out of the view before it is disposed, and the base removal runs
		/// last once this indicator's own objects are released.
		/// </summary>
		internal override void RemoveIndicator()
		{
			_view.HighLowSeries.Remove(_upperLowerBand);
			_upperLowerBand.Dispose();

			_view.PointLineSeries.Remove(_middleLine);
			_middleLine.Dispose();

			_markerUpper.Dispose();
			_markerMiddle.Dispose();
			_markerLower.Dispose();

			base.RemoveIndicator();
		}

		#endregion

		#region Private / Internal fields and functions

		/// <summary>
		/// Picks the source in order of precedence: another indicator's output, then an OHLC field
		/// of the chart's current data, otherwise the sourceData argument.
		/// </summary>
		internal void CalculateBands(double[] sourceData, out double[] middleLineData, out double[] upperLowerSource, out double[] lowerBandSource)
		{
			double[] sourceValues = sourceData;
			// The gap is measured against the length of the sourceData argument, even when another
			// source replaces the values below.
			int initialSize = sourceValues.Length;
			// Axis indices and the offset are reset on every call, so a source change away from a
			// segment indicator puts the bands back on axis 0.
			_upperLowerBand.AssignYAxisIndex = 0;
			_middleLine.AssignYAxisIndex = 0;
			_markerUpper.SetAxis(0);
			_markerMiddle.SetAxis(0);
			_markerLower.SetAxis(0);
			_offset = 0;

			if (_sourceIndicator != null)
			{
				double[][] sources = _sourceIndicator.GetIndicatorValues();
				// An out-of-range index falls back to the first array: with three source arrays,
				// index 3 fails 3 + 1 > 3 and becomes 0.
				if (_sourceIndex < 0 || _sourceIndex + 1 > sources.Length)
				{
					_sourceIndex = 0;
				}
				sourceValues = sources[_sourceIndex];

				// When the source sits in its own segment, the bands and markers move to that
				// segment's Y axis so they share its scale.
				if (_sourceIndicator is SegmentIndicator)
				{
					_upperLowerBand.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
					_middleLine.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
					_markerUpper.SetAxis(_sourceIndicator.GetYAxisIndex());
					_markerMiddle.SetAxis(_sourceIndicator.GetYAxisIndex());
					_markerLower.SetAxis(_sourceIndicator.GetYAxisIndex());
				}

				// Inherits the source indicator's offset so SetSeriesValues can also skip the bars
				// that the source itself lacks.
				_offset = _sourceIndicator._offset;
			}
			else if (_sourceField.HasValue)
			{
				OhlcData[] data = _owner.GetCurrentData();
				// An OhlcField value not listed here leaves sourceValues as the sourceData
				// argument.
				switch (_sourceField.Value)
				{
				case OhlcField.Open:
					sourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
					break;
				case OhlcField.High:
					sourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
					break;
				case OhlcField.Low:
					sourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
					break;
				case OhlcField.Close:
					sourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
					break;
				case OhlcField.Volume:
					sourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
					break;
				case OhlcField.OpenInterest:
					sourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
					break;
				}
			}
			TechnicalAnalysisRoutines.CalculateStandardErrorBands(sourceValues, PeriodCount, Multiplier, MovingAverageType, out middleLineData, out upperLowerSource, out lowerBandSource);
			if (middleLineData != null)
			{
				// If 100 source values give 91 computed values, nine leading bars have no band
				// value and _trueDataSize becomes 9.
				_trueDataSize = initialSize - middleLineData.Length;
			}
			else
			{
				// A null result leaves no gap to skip.
				_trueDataSize = 0;
			}
		}

		/// <summary>
		/// Expects the arrays produced by CalculateBands, and that call must come first because it
		/// sets _trueDataSize and _offset. The band arrays must be no longer than the middle-line
		/// array, since their points reuse its X values.
		/// </summary>
		internal void SetSeriesValues(double[] xValues, double[] middleLineValues, double[] upperLowerSource, double[] lowerBandSource)
		{
			// Clearing first means that null input leaves both series empty rather than showing
			// stale bands.
			_upperLowerBand.Clear();
			_middleLine.Clear();
			if (xValues != null && middleLineValues != null && upperLowerSource != null && lowerBandSource != null)
			{
				double[] xs = new double[middleLineValues.Length];
				for (int i = 0; i < middleLineValues.Length; i++)
				{
					// Each computed value takes the X past the number of leading bars it lacks
					// plus the source indicator's own offset, so a band point lines up with the
					// last bar of its period.
					xs[i] = xValues[i + _trueDataSize + _offset];
				}
				// With _trueDataSize 9 and _offset 0, the first middle-line point takes
				// xValues[9].
				_middleLine.AddPoints(xs, middleLineValues, false);
				HighLowSeriesPoint[] points = new HighLowSeriesPoint[upperLowerSource.Length];
				for (int i2 = 0; i2 < upperLowerSource.Length; i2++)
				{
					points[i2].X = xs[i2];
					points[i2].YHigh = upperLowerSource[i2];
					points[i2].YLow = lowerBandSource[i2];
				}
				// Assigns the whole point array at once, replacing any band points the series
				// held.
				_upperLowerBand.Points = points;
				// Each marker is placed at the last element of its array, the newest bar.
				_markerUpper.SetValueLabelPositionAndText(upperLowerSource[upperLowerSource.Length - 1]);
				_markerMiddle.SetValueLabelPositionAndText(middleLineValues[middleLineValues.Length - 1]);
				_markerLower.SetValueLabelPositionAndText(lowerBandSource[lowerBandSource.Length - 1]);
			}
			else
			{
				// With no data, each marker is given double.MaxValue instead of a real band value.
				_markerUpper.SetValueLabelPositionAndText(double.MaxValue);
				_markerMiddle.SetValueLabelPositionAndText(double.MaxValue);
				_markerLower.SetValueLabelPositionAndText(double.MaxValue);
			}
			// Every indicator on the chart is told about this update, so any that uses these bands
			// as its source can recalculate.
			foreach (Indicator item in _owner.Indicators)
			{
				item.OnSourceUpdated(this);
			}
		}

		/// <summary>
		/// Sets the same label type on all three markers so they keep one style.
		/// </summary>
		internal override void ApplyValueLabelStyle(ValueLabelType valueType)
		{
			_markerUpper.SetValueLabelType(valueType);
			_markerMiddle.SetValueLabelType(valueType);
			_markerLower.SetValueLabelType(valueType);
		}

		#endregion
	}
}
