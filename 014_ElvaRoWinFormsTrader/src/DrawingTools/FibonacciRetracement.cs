/*
 * Draws a Fibonacci retracement on a trading chart. It consists of a trend line between two
 * control points, horizontal lines at 100%, 61.8%, 50% and 38.2% of the trend line's vertical
 * span, optional translucent bands between those lines, and four text labels. When the tool is
 * added to a chart, _addTo takes the axes from the owning chart and CreateSeries builds every
 * series, marker and control point. Layout changes queue UpdateAppearance through _beginConstruct;
 * it sets control point visibility from the tool state and, unless Magnetic is on, feeds the
 * control point coordinates to SetPoints, while AttachToValues instead snaps the Y ends to
 * supplied data values. Each property setter stores its backing field first and touches the series
 * only once they exist; _dispose removes and disposes everything CreateSeries added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.DrawingTools
{
	public class FibonacciRetracement : DrawingTool
	{
		/// <summary>
		/// Two-point line between the control points; the control points are bound to it and its
		/// style is set through ChartRoutines.
		/// </summary>
		private FreeformPointLineSeries _trendLine;

		/// <summary>
		/// Horizontal line at the second point's Y, the 100% level.
		/// </summary>
		private FreeformPointLineSeries _line100;

		private FreeformPointLineSeries _line618;

		private FreeformPointLineSeries _line500;

		private FreeformPointLineSeries _line382;

		/// <summary>
		/// Translucent band between the 100% and 61.8% lines, shown only while FillEnabled is true;
		/// the other three bands cover the remaining gaps down to the first point's Y.
		/// </summary>
		private PolygonSeries _fill100To618;

		private PolygonSeries _fill618To500;

		private PolygonSeries _fill500To382;

		private PolygonSeries _fill382To0;

		/// <summary>
		/// Text markers hosted on _labelSeries, hidden until UpdateLabels first finds a trend line
		/// with distinct X and Y ends.
		/// </summary>
		private SeriesEventMarker _label100;

		private SeriesEventMarker _label618;

		private SeriesEventMarker _label500;

		private SeriesEventMarker _label382;

		/// <summary>
		/// Carries only the four label markers; no points are given to it here.
		/// </summary>
		private StockSeries _labelSeries;

		private const double DefaultLineWidth = 2.0;

		internal bool _extendLines;

		internal bool _fillEnabled;

		internal bool _magnetic;

		internal bool _limitYToStackSegment;

		/// <summary>
		/// Initial value that the constructor replaces with the appearance settings color.
		/// </summary>
		internal Color _lineColor = Definitions.DeepYellow;

		internal double _lineWidth = DefaultLineWidth;

		internal Color _labelColor = Color.White;

		internal int _labelDistance = 10;

		[Description("Fibonacci lines are automatically extended to the right edge of the chart.")]
		[DefaultValue(false)]
		public bool ExtendLines
		{
			get
			{
				return _extendLines;
			}
			set
			{
				_extendLines = value;
				// Before CreateSeries runs, all series are null, so the value is only stored and
				// CreateSeries picks it up later.
				if (_trendLine != null && _line100 != null && _line618 != null && _line500 != null && _line382 != null)
				{
					_beginConstruct(OnExtendLinesChanged);
				}
			}
		}

		[Description("Gets or sets the color of the trend line and the retracements.")]
		public Color LineColor
		{
			get
			{
				return _lineColor;
			}
			set
			{
				Color color = (_lineColor = value);
				if (_trendLine != null && _line100 != null && _line618 != null && _line500 != null && _line382 != null)
				{
					// The change is queued through _beginConstruct rather than applied
					// immediately; color is a captured copy of the new value.
					_beginConstruct(delegate
					{
						ChartRoutines.UpdateLineAndControlPointStyle(_trendLine, LineWidth, color);
						// The trend line goes through ChartRoutines so its control points get the
						// same style, while the four level lines are set directly.
						_line100.LineStyle.Color = (_line618.LineStyle.Color = (_line500.LineStyle.Color = (_line382.LineStyle.Color = color)));
					});
				}
			}
		}

		[Description("Gets or sets the line width of the trend line and the retracements.")]
		[DefaultValue(2.0)]
		public double LineWidth
		{
			get
			{
				return _lineWidth;
			}
			set
			{
				double width = (_lineWidth = value);
				if (_trendLine != null && _line100 != null && _line618 != null && _line500 != null && _line382 != null)
				{
					_beginConstruct(delegate
					{
						ChartRoutines.UpdateLineAndControlPointStyle(_trendLine, width, LineColor);
						// LineStyle.Width is a float, so the double width is narrowed here.
						_line100.LineStyle.Width = (_line618.LineStyle.Width = (_line500.LineStyle.Width = (_line382.LineStyle.Width = (float)width)));
					});
				}
			}
		}

		[Description("Show colored fills between the Fibonacci lines. If disabled, only the lines are visible.")]
		[DefaultValue(false)]
		public bool FillEnabled
		{
			get
			{
				return _fillEnabled;
			}
			set
			{
				bool value2 = (_fillEnabled = value);
				// Only the fill series are checked here, because only they are touched by this
				// change.
				if (_fill100To618 != null && _fill618To500 != null && _fill500To382 != null && _fill382To0 != null)
				{
					// Chained assignments push the same visibility to all four bands.
					_beginConstruct(delegate
					{
						bool flag = (_fill382To0.Visible = value2);
						bool flag3 = (_fill500To382.Visible = flag);
						bool flag5 = (_fill618To500.Visible = flag3);
						_fill100To618.Visible = flag5;
					});
				}
			}
		}

		[Description("Gets or sets the color of the labels.")]
		public Color LabelColor
		{
			get
			{
				return _labelColor;
			}
			set
			{
				Color color = (_labelColor = value);
				if (_label100 != null && _label618 != null && _label500 != null && _label382 != null)
				{
					_beginConstruct(delegate
					{
						Color color2 = (_label382.Label.Color = color);
						Color color4 = (_label500.Label.Color = color2);
						Color color6 = (_label618.Label.Color = color4);
						_label100.Label.Color = color6;
					});
				}
			}
		}

		[Description("Label distance to the Fibonacci lines in pixels.")]
		[DefaultValue(typeof(int), "10")]
		public int LabelDistance
		{
			get
			{
				return _labelDistance;
			}
			set
			{
				int distance = (_labelDistance = value);
				if (_label100 != null && _label618 != null && _label500 != null && _label382 != null)
				{
					_beginConstruct(delegate
					{
						// The offset is stored negated, so the default distance of 10 gives
						// Offset.Y = -10 on every label.
						int num = (_label382.Offset.Y = -distance);
						int num3 = (_label500.Offset.Y = num);
						int y = (_label618.Offset.Y = num3);
						_label100.Offset.Y = y;
						// Label positions change on screen, so calculations are requested again.
						Update(DrawingToolsUpdateFlags.Calculations);
					});
				}
			}
		}

		[Description("Fibonacci Retracement is attached to the nearest OHLC-data value in vertical direction.")]
		[DefaultValue(false)]
		public bool Magnetic
		{
			get
			{
				return _magnetic;
			}
			set
			{
				_magnetic = value;
				// The property only sets a flag; the switch between free and snapped points
				// happens on the next layout pass.
				if (_trendLine != null && _line100 != null && _line618 != null && _line500 != null && _line382 != null)
				{
					_beginConstruct(OnMagneticChanged);
				}
			}
		}

		[Description("Fibonacci lines are clipped outside the main segment, and not shown on segment indicators.")]
		[DefaultValue(false)]
		public bool LimitYToStackSegment
		{
			get
			{
				return _limitYToStackSegment;
			}
			set
			{
				bool value2 = (_limitYToStackSegment = value);
				if (_trendLine != null && _line100 != null && _line618 != null && _line500 != null && _line382 != null)
				{
					_beginConstruct(delegate
					{
						// One value is chained through the trend line, all bands, the label series
						// and all level lines so none of them is clipped differently from the
						// rest.
						_trendLine.LimitYToStackSegment = (_fill100To618.LimitYToStackSegment = (_fill618To500.LimitYToStackSegment = (_fill500To382.LimitYToStackSegment = (_fill382To0.LimitYToStackSegment = (_labelSeries.LimitYToStackSegment = (_line100.LimitYToStackSegment = (_line618.LimitYToStackSegment = (_line500.LimitYToStackSegment = (_line382.LimitYToStackSegment = value2)))))))));
					});
				}
			}
		}

		public FibonacciRetracement()
		{
			// The series do not exist yet, so these setters only store the colors that
			// CreateSeries will read.
			LineColor = Definitions.AppearanceSettings.LineSeriesColor;
			LabelColor = Definitions.AppearanceSettings.AxisLabelsColor;
		}

		/// <summary>
		/// Needs _view, _xAxis and _yAxis to be set first, which _addTo does before calling it.
		/// </summary>
		private void CreateSeries()
		{
			// Bands are added before the trend and level lines, and each series gets Tag = this so
			// it can be traced back to this tool.
			_fill100To618 = new PolygonSeries(_view, _xAxis, _yAxis);
			((UserInteractiveObjectInt)_fill100To618).Tag = this;
			((SeriesBaseXY)_fill100To618).AllowUserInteraction = false;
			_fill100To618.BorderVisible = false;
			_fill100To618.Fill.GradientFill = GradientFill.Solid;
			// Alpha 40 out of 255 keeps the band translucent so price data stays visible through
			// it.
			_fill100To618.Fill.Color = Color.FromArgb(40, 250, 200, 50);
			((SeriesBaseXY)_fill100To618).ShowInLegendBox = false;
			((SeriesBaseXY)_fill100To618).IncludeInAutoFit = false;
			((SeriesBaseXY)_fill100To618).Visible = FillEnabled;
			((SeriesBaseXY)_fill100To618).LimitYToStackSegment = LimitYToStackSegment;
			_view.PolygonSeries.Add(_fill100To618);
			_fill618To500 = new PolygonSeries(_view, _xAxis, _yAxis);
			((UserInteractiveObjectInt)_fill618To500).Tag = this;
			((SeriesBaseXY)_fill618To500).AllowUserInteraction = false;
			_fill618To500.BorderVisible = false;
			_fill618To500.Fill.GradientFill = GradientFill.Solid;
			_fill618To500.Fill.Color = Color.FromArgb(40, 100, 250, 50);
			((SeriesBaseXY)_fill618To500).ShowInLegendBox = false;
			((SeriesBaseXY)_fill618To500).IncludeInAutoFit = false;
			((SeriesBaseXY)_fill618To500).Visible = FillEnabled;
			((SeriesBaseXY)_fill618To500).LimitYToStackSegment = LimitYToStackSegment;
			_view.PolygonSeries.Add(_fill618To500);
			_fill500To382 = new PolygonSeries(_view, _xAxis, _yAxis);
			((UserInteractiveObjectInt)_fill500To382).Tag = this;
			((SeriesBaseXY)_fill500To382).AllowUserInteraction = false;
			_fill500To382.BorderVisible = false;
			_fill500To382.Fill.GradientFill = GradientFill.Solid;
			_fill500To382.Fill.Color = Color.FromArgb(40, 50, 250, 250);
			((SeriesBaseXY)_fill500To382).ShowInLegendBox = false;
			((SeriesBaseXY)_fill500To382).IncludeInAutoFit = false;
			((SeriesBaseXY)_fill500To382).Visible = FillEnabled;
			((SeriesBaseXY)_fill500To382).LimitYToStackSegment = LimitYToStackSegment;
			_view.PolygonSeries.Add(_fill500To382);
			_fill382To0 = new PolygonSeries(_view, _xAxis, _yAxis);
			((UserInteractiveObjectInt)_fill382To0).Tag = this;
			((SeriesBaseXY)_fill382To0).AllowUserInteraction = false;
			_fill382To0.BorderVisible = false;
			_fill382To0.Fill.GradientFill = GradientFill.Solid;
			_fill382To0.Fill.Color = Color.FromArgb(40, 50, 100, 250);
			((SeriesBaseXY)_fill382To0).ShowInLegendBox = false;
			((SeriesBaseXY)_fill382To0).IncludeInAutoFit = false;
			((SeriesBaseXY)_fill382To0).Visible = FillEnabled;
			((SeriesBaseXY)_fill382To0).LimitYToStackSegment = LimitYToStackSegment;
			_view.PolygonSeries.Add(_fill382To0);
			// Unlike the bands, the trend and level lines allow user interaction.
			_trendLine = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
			((UserInteractiveObjectInt)_trendLine).Tag = this;
			((SeriesBaseXY)_trendLine).AllowUserInteraction = true;
			_trendLine.Highlight = Highlight.None;
			((SeriesBaseXY)_trendLine).ShowInLegendBox = false;
			((SeriesBaseXY)_trendLine).IncludeInAutoFit = false;
			_view.FreeformPointLineSeries.Add(_trendLine);
			_line100 = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
			((UserInteractiveObjectInt)_line100).Tag = this;
			((SeriesBaseXY)_line100).AllowUserInteraction = true;
			_line100.Highlight = Highlight.None;
			((SeriesBaseXY)_line100).ShowInLegendBox = false;
			((SeriesBaseXY)_line100).IncludeInAutoFit = false;
			_line100.LineStyle.Color = LineColor;
			((PointLineSeriesBase)_line100).LineStyle.Width = (float)LineWidth;
			_view.FreeformPointLineSeries.Add(_line100);
			_line618 = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
			((UserInteractiveObjectInt)_line618).Tag = this;
			((SeriesBaseXY)_line618).AllowUserInteraction = true;
			_line618.Highlight = Highlight.None;
			((SeriesBaseXY)_line618).ShowInLegendBox = false;
			((SeriesBaseXY)_line618).IncludeInAutoFit = false;
			((PointLineSeriesBase)_line618).LineStyle.Color = LineColor;
			((PointLineSeriesBase)_line618).LineStyle.Width = (float)LineWidth;
			_view.FreeformPointLineSeries.Add(_line618);
			_line500 = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
			((UserInteractiveObjectInt)_line500).Tag = this;
			((SeriesBaseXY)_line500).AllowUserInteraction = true;
			_line500.Highlight = Highlight.None;
			((SeriesBaseXY)_line500).ShowInLegendBox = false;
			((SeriesBaseXY)_line500).IncludeInAutoFit = false;
			((PointLineSeriesBase)_line500).LineStyle.Color = LineColor;
			((PointLineSeriesBase)_line500).LineStyle.Width = (float)LineWidth;
			_view.FreeformPointLineSeries.Add(_line500);
			_line382 = new FreeformPointLineSeries(_view, _xAxis, _yAxis);
			((UserInteractiveObjectInt)_line382).Tag = this;
			((SeriesBaseXY)_line382).AllowUserInteraction = true;
			_line382.Highlight = Highlight.None;
			((SeriesBaseXY)_line382).ShowInLegendBox = false;
			((SeriesBaseXY)_line382).IncludeInAutoFit = false;
			((PointLineSeriesBase)_line382).LineStyle.Color = LineColor;
			((PointLineSeriesBase)_line382).LineStyle.Width = (float)LineWidth;
			_view.FreeformPointLineSeries.Add(_line382);
			_labelSeries = new StockSeries(_view, _xAxis, _yAxis);
			((UserInteractiveObjectInt)_labelSeries).Tag = this;
			((SeriesBaseXY)_labelSeries).ShowInLegendBox = false;
			_view.StockSeries.Add(_labelSeries);
			// Clipping is copied from the stored property so a value set before the tool was added
			// still applies.
			_trendLine.LimitYToStackSegment = (_labelSeries.LimitYToStackSegment = LimitYToStackSegment);
			bool flag = (_line500.LimitYToStackSegment = (_line382.LimitYToStackSegment = LimitYToStackSegment));
			_line100.LimitYToStackSegment = (_line618.LimitYToStackSegment = flag);
			// The first point added becomes _controlPoints[0], which UpdateAppearance and
			// AttachToValues treat as the trend line's first end, and the second becomes
			// _controlPoints[1].
			ControlPoint point = new ControlPoint();
			point.Init(this, _trendLine);
			ControlPoint point2 = new ControlPoint();
			point2.Init(this, _trendLine);
			_controlPoints.Add(point);
			_controlPoints.Add(point2);
			ChartRoutines.UpdateLineAndControlPointStyle(_trendLine, (float)LineWidth, LineColor);
			// Each label's text comes from xwjxh.xbuyj with its own number; the markers go onto
			// _labelSeries, not the trend line.
			_label100 = CreateLabel(xwjxh.xbuyj(9510));
			_labelSeries.SeriesEventMarkers.Add(_label100);
			_label618 = CreateLabel(xwjxh.xbuyj(9508));
			_labelSeries.SeriesEventMarkers.Add(_label618);
			_label500 = CreateLabel(xwjxh.xbuyj(9513));
			_labelSeries.SeriesEventMarkers.Add(_label500);
			_label382 = CreateLabel(xwjxh.xbuyj(9516));
			_labelSeries.SeriesEventMarkers.Add(_label382);
		}

		/// <summary>
		/// Builds one text-only marker pinned to an X/Y value on _labelSeries, using the current
		/// LabelColor and LabelDistance.
		/// </summary>
		private SeriesEventMarker CreateLabel(string text)
		{
			SeriesEventMarker seriesEventMarker = new SeriesEventMarker(_labelSeries);
			// A zero-size symbol with no border leaves only the text visible.
			seriesEventMarker.Symbol.BorderWidth = (seriesEventMarker.Symbol.Width = (seriesEventMarker.Symbol.Height = 0.0));
			seriesEventMarker.Label.Text = text;
			seriesEventMarker.Label.Font = new Font(seriesEventMarker.Label.Font.Name, 12f);
			seriesEventMarker.Label.Color = LabelColor;
			seriesEventMarker.HorizontalPosition = SeriesEventMarkerHorizontalPosition.AtXValue;
			seriesEventMarker.VerticalPosition = SeriesEventMarkerVerticalPosition.AtYValue;
			seriesEventMarker.Label.Distance = -15;
			seriesEventMarker.Label.HorizontalAlign = AlignmentHorizontal.Right;
			seriesEventMarker.Offset.Y = -LabelDistance;
			((UserInteractiveObject)seriesEventMarker).AllowUserInteraction = false;
			((UserInteractiveObject)seriesEventMarker.Label).AllowUserInteraction = false;
			// Starts hidden because no valid position exists yet; UpdateLabels makes it visible.
			seriesEventMarker.Visible = false;
			return seriesEventMarker;
		}

		internal override void _addTo(TradingChart chart)
		{
			base._addTo(chart);
			_xAxis = _owner._xAxis;
			// The Y axis comes from GetIndicatorOwner, so the tool draws against the axis that the
			// owner chart picks for it.
			_yAxis = _owner.GetIndicatorOwner(this);
			CreateSeries();
		}

		internal override List<SeriesEventMarker> GetEventMarkers()
		{
			// Returns the trend line's markers, not the label markers on _labelSeries.
			return ((PointLineSeriesBase)_trendLine).SeriesEventMarkers;
		}

		internal override void _dispose()
		{
			// Labels are removed while _labelSeries still exists, since the removal goes through
			// it; _labelSeries itself is disposed last.
			if (_label100 != null)
			{
				_labelSeries.SeriesEventMarkers.Remove(_label100);
				((ChartNode)_label100).Dispose();
				_label100 = null;
			}
			if (_label618 != null)
			{
				_labelSeries.SeriesEventMarkers.Remove(_label618);
				((ChartNode)_label618).Dispose();
				_label618 = null;
			}
			if (_label500 != null)
			{
				_labelSeries.SeriesEventMarkers.Remove(_label500);
				((ChartNode)_label500).Dispose();
				_label500 = null;
			}
			if (_label382 != null)
			{
				_labelSeries.SeriesEventMarkers.Remove(_label382);
				((ChartNode)_label382).Dispose();
				_label382 = null;
			}
			if (_trendLine != null)
			{
				((PointLineSeriesBase)_trendLine).SeriesEventMarkers.Clear();
				_view.FreeformPointLineSeries.Remove(_trendLine);
				((ChartNode)_trendLine).Dispose();
				_trendLine = null;
			}
			if (_line100 != null)
			{
				((PointLineSeriesBase)_line100).SeriesEventMarkers.Clear();
				_view.FreeformPointLineSeries.Remove(_line100);
				((ChartNode)_line100).Dispose();
				_line100 = null;
			}
			if (_line618 != null)
			{
				_view.FreeformPointLineSeries.Remove(_line618);
				((ChartNode)_line618).Dispose();
				_line618 = null;
			}
			if (_line500 != null)
			{
				_view.FreeformPointLineSeries.Remove(_line500);
				((ChartNode)_line500).Dispose();
				_line500 = null;
			}
			if (_line382 != null)
			{
				_view.FreeformPointLineSeries.Remove(_line382);
				((ChartNode)_line382).Dispose();
				_line382 = null;
			}
			if (_fill100To618 != null)
			{
				_view.PolygonSeries.Remove(_fill100To618);
				((ChartNode)_fill100To618).Dispose();
				_fill100To618 = null;
			}
			if (_fill618To500 != null)
			{
				_view.PolygonSeries.Remove(_fill618To500);
				((ChartNode)_fill618To500).Dispose();
				_fill618To500 = null;
			}
			if (_fill500To382 != null)
			{
				_view.PolygonSeries.Remove(_fill500To382);
				((ChartNode)_fill500To382).Dispose();
				_fill500To382 = null;
			}
			if (_fill382To0 != null)
			{
				_view.PolygonSeries.Remove(_fill382To0);
				((ChartNode)_fill382To0).Dispose();
				_fill382To0 = null;
			}
			if (_labelSeries != null)
			{
				_view.StockSeries.Remove(_labelSeries);
				((ChartNode)_labelSeries).Dispose();
				_labelSeries = null;
			}
			// Base cleanup runs only after all series owned here are gone.
			base._dispose();
		}

		internal override void _updateLayout()
		{
			// Queued through _beginConstruct like the property changes, not run directly.
			_beginConstruct(UpdateAppearance);
		}

		/// <summary>
		/// Takes both X values and then both Y values, not two points. The level Y values follow y1
		/// + f * (y2 - y1): with y1 = 100 and y2 = 200 the lines sit at 200, 161.8, 150 and 138.2,
		/// and the lowest band reaches down to 100.
		/// </summary>
		private void SetPoints(double x1, double x2, double y1, double y2)
		{
			// The trend line always keeps the unextended ends.
			_trendLine.Points = new SeriesPoint[2]
			{
				new SeriesPoint(x1, y1),
				new SeriesPoint(x2, y2)
			};
			if (ExtendLines)
			{
				// Extension starts the levels at the left-most end and pushes the right end far
				// past the axis, for example a maximum of 500 gives 5000, so they run to the right
				// edge.
				x1 = Math.Min(x1, x2);
				x2 = _view.XAxes[0].Maximum * 10.0;
			}
			_line100.Points = new SeriesPoint[2]
			{
				new SeriesPoint(x1, y2),
				new SeriesPoint(x2, y2)
			};
			_line618.Points = new SeriesPoint[2]
			{
				new SeriesPoint(x1, y1 + 0.618 * (y2 - y1)),
				new SeriesPoint(x2, y1 + 0.618 * (y2 - y1))
			};
			_line500.Points = new SeriesPoint[2]
			{
				new SeriesPoint(x1, y1 + 0.5 * (y2 - y1)),
				new SeriesPoint(x2, y1 + 0.5 * (y2 - y1))
			};
			_line382.Points = new SeriesPoint[2]
			{
				new SeriesPoint(x1, y1 + 0.382 * (y2 - y1)),
				new SeriesPoint(x2, y1 + 0.382 * (y2 - y1))
			};
			_fill100To618.Points = new PointDouble2D[4]
			{
				new PointDouble2D(x1, y2),
				new PointDouble2D(x2, y2),
				new PointDouble2D(x2, y1 + 0.618 * (y2 - y1)),
				new PointDouble2D(x1, y1 + 0.618 * (y2 - y1))
			};
			_fill618To500.Points = new PointDouble2D[4]
			{
				new PointDouble2D(x1, y1 + 0.618 * (y2 - y1)),
				new PointDouble2D(x2, y1 + 0.618 * (y2 - y1)),
				new PointDouble2D(x2, y1 + 0.5 * (y2 - y1)),
				new PointDouble2D(x1, y1 + 0.5 * (y2 - y1))
			};
			_fill500To382.Points = new PointDouble2D[4]
			{
				new PointDouble2D(x1, y1 + 0.5 * (y2 - y1)),
				new PointDouble2D(x2, y1 + 0.5 * (y2 - y1)),
				new PointDouble2D(x2, y1 + 0.382 * (y2 - y1)),
				new PointDouble2D(x1, y1 + 0.382 * (y2 - y1))
			};
			_fill382To0.Points = new PointDouble2D[4]
			{
				new PointDouble2D(x1, y1 + 0.382 * (y2 - y1)),
				new PointDouble2D(x2, y1 + 0.382 * (y2 - y1)),
				new PointDouble2D(x2, y1),
				new PointDouble2D(x1, y1)
			};
		}

		/// <summary>
		/// Replaces the control point Y values with data values at the integer indices covered by
		/// the control points' X range, keeping both X values. If values is null, no index falls in
		/// range, or both ends lie outside the data, the control point Y values are used unchanged.
		/// </summary>
		internal void AttachToValues(double[] values)
		{
			ControlPoint controlPoint = _controlPoints[0];
			ControlPoint controlPoint2 = _controlPoints[1];
			List<double> list = new List<double>();
			// flag is true when the first control point is on the left; it decides which end gets
			// the first or last collected value.
			bool flag = controlPoint.X <= controlPoint2.X;
			double x = controlPoint.X;
			double x2 = controlPoint2.X;
			double y = controlPoint.Y;
			double y2 = controlPoint2.Y;
			double num = (flag ? controlPoint.X : controlPoint2.X);
			double num2 = (flag ? controlPoint2.X : controlPoint.X);
			if (values != null)
			{
				// Indices are compared with the possibly fractional X bounds, so X from 2.4 to 7.0
				// collects values[3] through values[7].
				for (int i = 0; i < values.Length; i++)
				{
					if (i >= num && i <= num2)
					{
						list.Add(values[i]);
					}
				}
				if (list.Count > 0 && (!(num < 0.0) || !(num2 > values.Length - 1)))
				{
					// The left end is before the data, so only the right end snaps, to the last
					// collected value, and the left end keeps its own Y.
					if (num < 0.0)
					{
						if (flag)
						{
							y = controlPoint.Y;
							y2 = list[list.Count - 1];
						}
						else
						{
							y = list[list.Count - 1];
							y2 = controlPoint2.Y;
						}
					}
					else if (num2 > values.Length - 1)
					{
						if (flag)
						{
							y = list[0];
							y2 = controlPoint2.Y;
						}
						else
						{
							y = controlPoint.Y;
							y2 = list[0];
						}
					}
					else if (flag)
					{
						y = list[0];
						y2 = list[list.Count - 1];
					}
					else
					{
						y = list[list.Count - 1];
						y2 = list[0];
					}
				}
			}
			SetPoints(x, x2, y, y2);
		}

		/// <summary>
		/// Only runs when the trend line has points and differs in both X and Y, which keeps labels
		/// hidden for a flat, vertical or single-point line.
		/// </summary>
		internal void UpdateLabels()
		{
			if (_trendLine.PointCount > 0 && _trendLine.Points[0].X != _trendLine.Points[1].X && _trendLine.Points[0].Y != _trendLine.Points[1].Y)
			{
				// All labels sit at the second point's X and use the same level formula as
				// SetPoints, so each label follows its line.
				_label100.XValue = (_label618.XValue = (_label500.XValue = (_label382.XValue = _trendLine.Points[1].X)));
				_label100.YValue = _trendLine.Points[1].Y;
				_label618.YValue = _trendLine.Points[0].Y + 0.618 * (_trendLine.Points[1].Y - _trendLine.Points[0].Y);
				_label500.YValue = _trendLine.Points[0].Y + 0.5 * (_trendLine.Points[1].Y - _trendLine.Points[0].Y);
				_label382.YValue = _trendLine.Points[0].Y + 0.382 * (_trendLine.Points[1].Y - _trendLine.Points[0].Y);
				// The four labels are shown together, so checking one of them stands for all.
				if (!_label100.Visible)
				{
					_label100.Visible = (_label618.Visible = (_label500.Visible = (_label382.Visible = true)));
				}
			}
		}

		/// <summary>
		/// Sets the four band colors back to the values CreateSeries uses.
		/// </summary>
		internal void ResetFillColors()
		{
			_fill100To618.Fill.Color = Color.FromArgb(40, 250, 200, 50);
			_fill618To500.Fill.Color = Color.FromArgb(40, 100, 250, 50);
			_fill500To382.Fill.Color = Color.FromArgb(40, 50, 250, 250);
			_fill382To0.Fill.Color = Color.FromArgb(40, 50, 100, 250);
		}

		private void UpdateAppearance()
		{
			ControlPoint controlPoint = _controlPoints[0];
			ControlPoint controlPoint2 = _controlPoints[1];
			// In the Start state nothing is shown; in Resizing only the first control point is
			// shown; every other state shows both points and the line.
			if (_state == DrawingToolState.Start)
			{
				controlPoint.Visible = false;
				controlPoint2.Visible = false;
				_trendLine.Visible = false;
			}
			else if (_state == DrawingToolState.Resizing)
			{
				controlPoint.Visible = true;
				controlPoint2.Visible = false;
				_trendLine.Visible = true;
			}
			else
			{
				controlPoint.Visible = true;
				controlPoint2.Visible = true;
				_trendLine.Visible = true;
			}
			// Identical control points skip both the point update and the recalculation, so a
			// zero-length line draws nothing new.
			if (controlPoint.X != controlPoint2.X || controlPoint.Y != controlPoint2.Y)
			{
				// With Magnetic on, the points are not set from the control points here;
				// AttachToValues is the method in this class that sets them from data.
				if (!Magnetic)
				{
					SetPoints(controlPoint.X, controlPoint2.X, controlPoint.Y, controlPoint2.Y);
				}
				Update(DrawingToolsUpdateFlags.Calculations);
			}
		}

		private void OnExtendLinesChanged()
		{
			_updateLayout();
		}

		private void OnMagneticChanged()
		{
			_updateLayout();
		}
	}
}
