/*
 * Draws a seven-point head-and-shoulders pattern on a trading chart. It uses a main line through
 * the control points, a dotted line through the two troughs, and three filled triangles.
 * ConfigureForTrader picks the axes and then CreatePointLineSeries builds the five series and
 * seven control points; ResetDrawingTool removes and disposes them again. As the drawing phase
 * advances, SetDisplayPoints reveals control points in order through PerformToolAction and, unless
 * Magnetic is set, rebuilds the geometry with InternalDatapointAdd. Changes_EndEdit rebuilds the
 * same geometry with Y values taken from a per-index array. The dependency-property callbacks
 * restyle the existing series and do nothing while the series are null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using ElvaRo.WPF;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;

namespace ElvaRo.WPF.Trader.DrawingTools
{
	/// <summary>
	/// Head and Shoulders chart pattern drawing tool.
	/// </summary>
	public class HeadAndShoulders : DrawingTool
	{
		#region Fields

		/// <summary>
		/// Main line through the visible control points in index order; its event markers are the
		/// list GenerateMarkers returns. Null before CreatePointLineSeries and after
		/// ResetDrawingTool, and every property callback tests it first.
		/// </summary>
		private FreeformPointLineSeries m_lineSeries = null;
		/// <summary>
		/// Dotted line along the line through control points 2 and 4, always holding exactly two
		/// points; InternalDatapointAdd sets both ends on the left side and may then overwrite only
		/// the second end on the right side.
		/// </summary>
		private FreeformPointLineSeries m_patternStyleHeadToNeckLineSeries = null;
		/// <summary>
		/// Triangle between the left intersection point, control point 1 and control point 2; shown
		/// only while that intersection falls inside segment 0–1.
		/// </summary>
		private PolygonSeries m_patternStylePeak1Series = null;
		/// <summary>
		/// Triangle between control point 4, control point 5 and the right intersection point;
		/// shown only while that intersection falls inside segment 5–6.
		/// </summary>
		private PolygonSeries m_patternStylePeak2Series = null;
		/// <summary>
		/// Triangle through control points 2, 3 and 4; made visible at phase SENT_FIVE_POINTS.
		/// </summary>
		private PolygonSeries m_patternStyleSmallSeries = null;

		/// <summary>
		/// Used both as the registered default of LineWidth and in its DefaultValue attribute, so
		/// the two stay equal.
		/// </summary>
		private const double c_defaultLineWidth = 2.0;

		#endregion

		#region Properties

		#region Line color

		/// The unique identifier for the <see cref="LineColor"/> dependency property.
		public static readonly DependencyProperty LineColorProperty =
		  DependencyProperty.Register(nameof(LineColor), typeof(Color), typeof(HeadAndShoulders),
			new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, OnLineColorChanged));

		/// <summary>
		/// Gets or sets the color of the Head and Shoulders line.
		/// </summary>
		[Description("Gets or sets the color of the Head and Shoulders line.")]
		public Color LineColor
		{
			get => (Color)GetValue(LineColorProperty);
			set => SetValue(LineColorProperty, value);
		}

		/// <summary>Handles "LineColor" property changed event.</summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event arguments.</param>
		private static void OnLineColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// Callbacks can fire before the tool is configured, so every callback checks the
			// series for null before touching them.
			var headAndShoulders = (HeadAndShoulders)sender;

			// Before the series exist the new color is only stored; CreatePointLineSeries later
			// reads LineColor when it builds and styles the series.
			if (headAndShoulders.m_lineSeries == null || headAndShoulders.m_patternStyleHeadToNeckLineSeries == null)
				return;

			// The dotted line is restyled with a fixed width of 1, matching its creation width, so
			// LineWidth never affects it.
			headAndShoulders.PerformToolAction(() =>
			{
				//set main line series color
				Routines.ChartRoutines.UpdateLineAndControlPointStyle(headAndShoulders.m_lineSeries, headAndShoulders.LineWidth, (Color)e.NewValue);

				//set head to neck line series color
				Routines.ChartRoutines.UpdateLineAndControlPointStyle(headAndShoulders.m_patternStyleHeadToNeckLineSeries, 1, (Color)e.NewValue);
			});
		}

		#endregion

		#region Line width

		/// The unique identifier for the <see cref="LineWidth"/> dependency property.
		public static readonly DependencyProperty LineWidthProperty =
		  DependencyProperty.Register(nameof(LineWidth), typeof(double), typeof(HeadAndShoulders),
			  new PropertyMetadata(c_defaultLineWidth, OnLineWidthChanged));

		/// <summary>
		/// Gets or sets the width of the Head and Shoulders line.
		/// </summary>
		[Description("Gets or sets the width of the Head and Shoulders line.")]
		[DefaultValue(c_defaultLineWidth)]
		public double LineWidth
		{
			get => (double)GetValue(LineWidthProperty);
			set => SetValue(LineWidthProperty, value);
		}

		/// <summary>Handles "LineWidth" property changed event.</summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event arguments.</param>
		private static void OnLineWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var headAndShoulders = (HeadAndShoulders)sender;

			// Only the main line depends on LineWidth, so only that series is checked and
			// restyled.
			if (headAndShoulders.m_lineSeries == null)
				return;

			headAndShoulders.PerformToolAction(() =>
			{
				// Width comes from the event's new value while the color is read from the current
				// LineColor, so the color stays unchanged.
				Routines.ChartRoutines.UpdateLineAndControlPointStyle(headAndShoulders.m_lineSeries, (double)e.NewValue, headAndShoulders.LineColor);
			});
		}

		#endregion

		#region Fill color

		/// The unique identifier for the <see cref="FillColor"/> dependency property.
		public static readonly DependencyProperty FillColorProperty =
		  DependencyProperty.Register(nameof(FillColor), typeof(Color), typeof(HeadAndShoulders),
			  new PropertyMetadata(Definitions.AppearanceSettings.DrawingToolFillColor, OnFillColorChanged));

		/// <summary>
		/// Gets or sets the color of the peak areas.
		/// </summary>
		[Description("Gets or sets the color of the peak areas.")]
		public Color FillColor
		{
			get => (Color)GetValue(FillColorProperty);
			set => SetValue(FillColorProperty, value);
		}

		/// <summary>Handles "FillColor" property changed event.</summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event arguments.</param>
		private static void OnFillColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var headAndShoulders = (HeadAndShoulders)sender;

			// The three triangle series are created in the same call as these two line series, so
			// they are set whenever these are.
			if (headAndShoulders.m_lineSeries == null || headAndShoulders.m_patternStyleHeadToNeckLineSeries == null)
				return;

			headAndShoulders.PerformToolAction(() =>
			{
				// All three areas share one fill color.
				headAndShoulders.m_patternStylePeak1Series.Fill.Color = (Color)e.NewValue;
				headAndShoulders.m_patternStylePeak2Series.Fill.Color = (Color)e.NewValue;
				headAndShoulders.m_patternStyleSmallSeries.Fill.Color = (Color)e.NewValue;
			});
		}

		#endregion

		#region Label color

		/// The unique identifier for the <see cref="LabelColor"/> dependency property.
		public static readonly DependencyProperty LabelColorProperty =
		  DependencyProperty.Register(nameof(LabelColor), typeof(Color), typeof(HeadAndShoulders),
			  new PropertyMetadata(Definitions.AppearanceSettings.AxisLabelsColor, OnLabelColorChanged));

		/// <summary>
		/// Gets or sets the color of the labels
		/// </summary>
		[Description("Gets or sets the color of the labels")]
		public Color LabelColor
		{
			get => (Color)GetValue(LabelColorProperty);
			set => SetValue(LabelColorProperty, value);
		}

		/// <summary>Handles "LabelColor" property changed event.</summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event arguments.</param>
		private static void OnLabelColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var headAndShoulders = (HeadAndShoulders)sender;

			if (headAndShoulders.m_lineSeries == null)
				return;

			// Indices 1, 3 and 5 are the only points given labels in CreatePointLineSeries (left
			// shoulder, head, right shoulder), so only they are recolored.
			headAndShoulders.PerformToolAction(() =>
			{
				//shoulders' and head's points labels
				headAndShoulders.ControlPoints[1].SetLabelColor((Color)e.NewValue);
				headAndShoulders.ControlPoints[3].SetLabelColor((Color)e.NewValue);
				headAndShoulders.ControlPoints[5].SetLabelColor((Color)e.NewValue);
			});
		}

		#endregion

		#region Magnetic

		/// The unique identifier for the <see cref="Magnetic"/> dependency property.
		public static readonly DependencyProperty MagneticProperty =
		  DependencyProperty.Register(nameof(Magnetic), typeof(bool), typeof(HeadAndShoulders),
			  new PropertyMetadata(false, OnMagneticChanged));

		/// <summary>
		/// Head and Shoulders' control points are attached to the nearest OHLC-data value in vertical direction.
		/// </summary>
		[Description("Head and Shoulders' control points are attached to the nearest OHLC-data value in vertical direction.")]
		[DefaultValue(false)]
		public bool Magnetic
		{
			get => (bool)GetValue(MagneticProperty);
			set => SetValue(MagneticProperty, value);
		}

		/// <summary>Handles "Magnetic" property changed event.</summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event arguments.</param>
		private static void OnMagneticChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var headAndShoulders = (HeadAndShoulders)sender;

			if (headAndShoulders.m_lineSeries == null || headAndShoulders.m_patternStyleHeadToNeckLineSeries == null)
				return;

			headAndShoulders.PerformToolAction(() =>
			{
				// Re-running the master update makes the new Magnetic value take effect: when
				// true, OnControlPointsVisibilityChanged no longer rebuilds geometry from the
				// control points' own Y values.
				headAndShoulders.SetDisplayPoints();
			});
		}

		#endregion

		#region LimitYToStackSegment

		/// The unique identifier for the <see cref="LimitYToStackSegment"/> dependency property.
		public static readonly DependencyProperty LimitYToStackSegmentProperty =
		  DependencyProperty.Register(nameof(LimitYToStackSegment), typeof(bool), typeof(HeadAndShoulders),
			  new PropertyMetadata(false, OnLimitYToStackSegmentChanged));

		/// <summary>
		/// Head and Shoulders is clipped outside the main segment, and not shown on segment indicators.
		/// </summary>
		[Description("Head and Shoulders is clipped outside the main segment, and not shown on segment indicators.")]
		[DefaultValue(false)]
		public bool LimitYToStackSegment
		{
			get => (bool)GetValue(LimitYToStackSegmentProperty);
			set => SetValue(LimitYToStackSegmentProperty, value);
		}

		/// <summary>Handles "LimitYToStackSegment" property changed event.</summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event arguments.</param>
		private static void OnLimitYToStackSegmentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var headAndShoulders = (HeadAndShoulders)sender;

			// All five series are written below, so all five must exist.
			if (headAndShoulders.m_lineSeries == null ||
				headAndShoulders.m_patternStyleHeadToNeckLineSeries == null ||
				headAndShoulders.m_patternStylePeak1Series == null ||
				headAndShoulders.m_patternStylePeak2Series == null ||
				headAndShoulders.m_patternStyleSmallSeries == null)
			{
				return;
			}

			headAndShoulders.PerformToolAction(() =>
			{
				// Chained assignment writes the same new value to all five series, keeping them
				// consistent with the values set at creation.
				headAndShoulders.m_patternStyleSmallSeries.LimitYToStackSegment = headAndShoulders.m_patternStylePeak2Series.LimitYToStackSegment =
					headAndShoulders.m_patternStylePeak1Series.LimitYToStackSegment = headAndShoulders.m_patternStyleHeadToNeckLineSeries.LimitYToStackSegment =
					headAndShoulders.m_lineSeries.LimitYToStackSegment = (bool)e.NewValue;
			});
		}

		#endregion

		#endregion

		#region Constructor

		/// <summary>Initializes a new instance of the <see cref="HeadAndShoulders"/> class.</summary>
		public HeadAndShoulders()
		{
			// Runs before any series exist, so any change callback raised here returns at its null
			// check.
			LineColor = Definitions.AppearanceSettings.LineSeriesColor;
			FillColor = Definitions.AppearanceSettings.DrawingToolFillColor;
		}

		#endregion

		/// <summary>
		/// Must run after _chart, _axisX and _axisY are set, as ConfigureForTrader does, since
		/// every series is built on them. Tag links each series back to this tool. The series are
		/// not interactive, not in the legend and excluded from auto-fit, so the tool never changes
		/// the axis ranges.
		/// </summary>
		private void CreatePointLineSeries() //overload
		{
			m_lineSeries = new FreeformPointLineSeries(_chart, _axisX, _axisY);
			m_lineSeries.Tag = this;
			m_lineSeries.AllowUserInteraction = false;
			m_lineSeries.ShowInLegendBox = false;
			m_lineSeries.IncludeInAutoFit = false;
			_chart.FreeformPointLineSeries.Add(m_lineSeries);

			//head to neck line
			m_patternStyleHeadToNeckLineSeries = new FreeformPointLineSeries(_chart, _axisX, _axisY);
			m_patternStyleHeadToNeckLineSeries.Tag = this;
			m_patternStyleHeadToNeckLineSeries.LineStyle.Color = LineColor;
			// Dotted and 1 pixel wide; the color callback later keeps this width.
			m_patternStyleHeadToNeckLineSeries.LineStyle.Pattern = LinePattern.Dot;
			m_patternStyleHeadToNeckLineSeries.LineStyle.Width = 1.0;
			m_patternStyleHeadToNeckLineSeries.AllowUserInteraction = false;
			m_patternStyleHeadToNeckLineSeries.ShowInLegendBox = false;
			m_patternStyleHeadToNeckLineSeries.IncludeInAutoFit = false;
			// Hidden until the drawing phase reaches SENT_FIVE_POINTS.
			m_patternStyleHeadToNeckLineSeries.Visible = false;
			_chart.FreeformPointLineSeries.Add(m_patternStyleHeadToNeckLineSeries);

			//left peak area
			m_patternStylePeak1Series = new PolygonSeries(_chart, _axisX, _axisY);
			m_patternStylePeak1Series.Tag = this;
			m_patternStylePeak1Series.Border.Width = 0;
			// A zero-width, fully transparent border leaves only the solid fill visible. The three
			// area series are styled identically and differ only in their points.
			m_patternStylePeak1Series.Border.Color = Color.FromArgb(0, 0, 0, 0);
			m_patternStylePeak1Series.Fill.GradientFill = GradientFill.Solid;
			m_patternStylePeak1Series.Fill.Color = FillColor;
			m_patternStylePeak1Series.AllowUserInteraction = false;
			m_patternStylePeak1Series.ShowInLegendBox = false;
			m_patternStylePeak1Series.IncludeInAutoFit = false;
			m_patternStylePeak1Series.Visible = false;
			m_patternStylePeak1Series.Behind = true;
			_chart.PolygonSeries.Add(m_patternStylePeak1Series);

			//right peak area
			m_patternStylePeak2Series = new PolygonSeries(_chart, _axisX, _axisY);
			m_patternStylePeak2Series.Tag = this;
			m_patternStylePeak2Series.Border.Width = 0;
			m_patternStylePeak2Series.Border.Color = Color.FromArgb(0, 0, 0, 0);
			m_patternStylePeak2Series.Fill.GradientFill = GradientFill.Solid;
			m_patternStylePeak2Series.Fill.Color = FillColor;
			m_patternStylePeak2Series.AllowUserInteraction = false;
			m_patternStylePeak2Series.ShowInLegendBox = false;
			m_patternStylePeak2Series.IncludeInAutoFit = false;
			m_patternStylePeak2Series.Visible = false;
			m_patternStylePeak2Series.Behind = true;
			_chart.PolygonSeries.Add(m_patternStylePeak2Series);

			//small area
			m_patternStyleSmallSeries = new PolygonSeries(_chart, _axisX, _axisY);
			m_patternStyleSmallSeries.Tag = this;
			m_patternStyleSmallSeries.Border.Width = 0;
			m_patternStyleSmallSeries.Border.Color = Color.FromArgb(0, 0, 0, 0);
			m_patternStyleSmallSeries.Fill.GradientFill = GradientFill.Solid;
			m_patternStyleSmallSeries.Fill.Color = FillColor;
			m_patternStyleSmallSeries.AllowUserInteraction = false;
			m_patternStyleSmallSeries.ShowInLegendBox = false;
			m_patternStyleSmallSeries.IncludeInAutoFit = false;
			m_patternStyleSmallSeries.Visible = false;
			m_patternStyleSmallSeries.Behind = true;
			_chart.PolygonSeries.Add(m_patternStyleSmallSeries);

			//group
			var childSeries = m_lineSeries;

			// childSeries is just m_lineSeries. The current LimitYToStackSegment is copied to all
			// five series here, and OnLimitYToStackSegmentChanged keeps them in step afterwards.
			childSeries.LimitYToStackSegment =
				m_patternStyleHeadToNeckLineSeries.LimitYToStackSegment =
				m_patternStylePeak1Series.LimitYToStackSegment =
				m_patternStylePeak2Series.LimitYToStackSegment =
				m_patternStyleSmallSeries.LimitYToStackSegment = LimitYToStackSegment;

			//DefaultPoints
			var controlPoint0 = new ControlPoint();
			// Seven points, all bound to the main line. Their order in ControlPoints (0 start, 1
			// left shoulder, 2 first trough, 3 head, 4 second trough, 5 right shoulder, 6 final)
			// is what every other method indexes directly.
			controlPoint0.Init(this, m_lineSeries);

			var controlPoint1 = new ControlPoint();
			controlPoint1.Init(this, m_lineSeries);
			controlPoint1.SetLabel("Left Shoulder");
			controlPoint1.SetLabelColor(LabelColor);

			var controlpoint2 = new ControlPoint();
			controlpoint2.Init(this, m_lineSeries);

			var controlPoint3 = new ControlPoint();
			controlPoint3.Init(this, m_lineSeries);
			controlPoint3.SetLabel("Head");
			controlPoint3.SetLabelColor(LabelColor);

			var controlPoint4 = new ControlPoint();
			controlPoint4.Init(this, m_lineSeries);

			var controlPoint5 = new ControlPoint();
			controlPoint5.Init(this, m_lineSeries);
			controlPoint5.SetLabel("Right Shoulder");
			controlPoint5.SetLabelColor(LabelColor);

			var controlPoint6 = new ControlPoint();
			controlPoint6.Init(this, m_lineSeries);

			ControlPoints.Add(controlPoint0);
			ControlPoints.Add(controlPoint1);
			ControlPoints.Add(controlpoint2);
			ControlPoints.Add(controlPoint3);
			ControlPoints.Add(controlPoint4);
			ControlPoints.Add(controlPoint5);
			ControlPoints.Add(controlPoint6);

			// Applies the current width and color to the main line and its control points once
			// they are all added.
			Routines.ChartRoutines.UpdateLineAndControlPointStyle(m_lineSeries, (float)LineWidth, LineColor);
		}

		internal override void ConfigureForTrader(TradingChart chart) //stack
		{
			// Base configuration runs first; the axes and series below depend on state it sets up.
			base.ConfigureForTrader(chart); //do not remove

			_axisX = _trader.xAxisMain;

			// The Y axis is chosen by the trader for this tool, so the pattern is drawn on that
			// axis rather than on a fixed one.
			_axisY = _trader.TraderYAxisFromDrawingTool(this);

			CreatePointLineSeries();
		}

		internal override List<SeriesEventMarker> GenerateMarkers()
		{
			// Valid only while the main line exists; after ResetDrawingTool the field is null.
			return m_lineSeries.SeriesEventMarkers;
		}

		internal override void ResetDrawingTool()
		{
			// Each series is removed from the chart's collection, then disposed, then nulled. The
			// null fields make the property callbacks skip, and make a second reset do nothing
			// here before the base reset runs.
			if (m_lineSeries != null)
			{
				// Markers are cleared only on the main line, the one series that carries them.
				m_lineSeries.SeriesEventMarkers.Clear();
				_chart.FreeformPointLineSeries.Remove(m_lineSeries);
				m_lineSeries.Dispose();
				m_lineSeries = null;
			}

			if (m_patternStyleHeadToNeckLineSeries != null)
			{
				_chart.FreeformPointLineSeries.Remove(m_patternStyleHeadToNeckLineSeries);
				m_patternStyleHeadToNeckLineSeries.Dispose();
				m_patternStyleHeadToNeckLineSeries = null;
			}

			if (m_patternStylePeak1Series != null)
			{
				_chart.PolygonSeries.Remove(m_patternStylePeak1Series);
				m_patternStylePeak1Series.Dispose();
				m_patternStylePeak1Series = null;
			}

			if (m_patternStylePeak2Series != null)
			{
				_chart.PolygonSeries.Remove(m_patternStylePeak2Series);
				m_patternStylePeak2Series.Dispose();
				m_patternStylePeak2Series = null;
			}

			if (m_patternStyleSmallSeries != null)
			{
				_chart.PolygonSeries.Remove(m_patternStyleSmallSeries);
				m_patternStyleSmallSeries.Dispose();
				m_patternStyleSmallSeries = null;
			}

			base.ResetDrawingTool();
		}

		/// <summary>
		/// Master update.
		/// </summary>
		internal override void SetDisplayPoints()
		{
			//execute changes in button visibility from render thread
			PerformToolAction(OnControlPointsVisibilityChanged);
		}

		/// <summary>
		/// Rebuilds all series geometry from seven X/Y pairs. Points 0 and 1 are always drawn;
		/// points 2 to 6 are appended only while visible. Because visibility is switched on in
		/// index order, the line grows one vertex per drawing phase.
		/// </summary>
		private void InternalDatapointAdd(double x0, double x1, double x2, double x3, double x4, double x5, double x6,
			double y0, double y1, double y2, double y3, double y4, double y5, double y6)
		{
			// Assigning a new array discards the previous geometry before the conditional appends.
			m_lineSeries.Points = new SeriesPoint[]
			{
				new SeriesPoint(x0, y0), new SeriesPoint(x1, y1)
			};

			if (ControlPoints[2].Visible)
			{
				m_lineSeries.AddPoints(new SeriesPoint[]
				{
					new SeriesPoint(x2, y2)
				}, false);
			}

			if (ControlPoints[3].Visible)
			{
				m_lineSeries.AddPoints(new SeriesPoint[]
				{
					new SeriesPoint(x3, y3)
				}, false);
			}

			// Point 4 completes the left half. Besides extending the line, it computes the dotted
			// trough line, the left area and the middle triangle through points 2, 3 and 4.
			if (ControlPoints[4].Visible)
			{
				m_lineSeries.AddPoints(new SeriesPoint[]
				{
					new SeriesPoint(x4, y4)
				}, false);

				//help lines & peaks RisingSlopeLine
				double mRising = (y4 - y2) / (x4 - x2);
				// The trough line runs through (x2,y2) and (x4,y4): slope m = (y4-y2)/(x4-x2),
				// intercept b = y2 - m·x2. Segment 0–1 gives the second line. Example: troughs
				// (2,10) and (4,10) give m 0, b 10; points (0,5) and (1,15) give slope 10,
				// intercept 5.
				double bRising = y2 - mRising * x2;
				double mFalling = (y1 - y0) / (x1 - x0);
				double bFalling = y0 - mFalling * x0;

				// Intersection x = (bRising - bFalling)/(mFalling - mRising); in the example
				// (10-5)/(10-0) = 0.5, y = 10. Parallel lines divide by zero and give ±Infinity or
				// NaN, which fail the range test below.
				double xLeftPeakTop = (bRising - bFalling) / (mFalling - mRising);
				// The intersection counts only inside the bounding box of segment 0–1. The
				// example's (0.5,10) lies within x 0..1 and y 5..15, so the dotted line starts
				// there and the left area shows. Otherwise the line spans the whole X axis and the
				// left area is hidden.
				double yCommon = mRising * xLeftPeakTop + bRising;

				//Horizontal limit check:
				if ((xLeftPeakTop >= Math.Min(x0, x1) && xLeftPeakTop <= Math.Max(x0, x1)) && (yCommon >= Math.Min(y0, y1) && yCommon <= Math.Max(y0, y1)))
				{
					//Fill between RisingSlopeLine and main line
					m_patternStyleHeadToNeckLineSeries.Points = new SeriesPoint[]
					{
						new SeriesPoint(xLeftPeakTop, yCommon),
						new SeriesPoint(_axisX.Maximum, mRising * _axisX.Maximum + bRising)
					};

					//Peak area left
					m_patternStylePeak1Series.Visible = true;
					// The first vertex repeats yCommon computed from the trough line; the triangle
					// closes on the left shoulder and first trough.
					m_patternStylePeak1Series.Points = new PointDouble2D[]
					{
						new PointDouble2D(xLeftPeakTop, mRising * xLeftPeakTop + bRising),
						new PointDouble2D(x1, y1),
						new PointDouble2D(x2, y2)
					};
				}
				else
				{
					//Draw PatternStyle lines through top
					m_patternStyleHeadToNeckLineSeries.Points = new SeriesPoint[]
					{
						new SeriesPoint(_axisX.Minimum, mRising * _axisX.Minimum + bRising),
						new SeriesPoint(_axisX.Maximum, mRising * _axisX.Maximum + bRising)
					};

					//Remove left peak
					m_patternStylePeak1Series.Visible = false;
				}

				//Fill on middle of head
				m_patternStyleSmallSeries.Points = new PointDouble2D[]
				{
					new PointDouble2D(x2, y2),
					new PointDouble2D(x3, y3),
					new PointDouble2D(x4, y4)
				};
			}

			if (ControlPoints[5].Visible)
			{
				m_lineSeries.AddPoints(new SeriesPoint[]
				{
					new SeriesPoint(x5, y5)
				}, false);
			}

			// The right side writes Points[1] of the dotted line, which only the point-4 block
			// creates. It therefore relies on point 4 being visible whenever point 6 is, which the
			// phase order ensures.
			if (ControlPoints[6].Visible)
			{
				m_lineSeries.AddPoints(new SeriesPoint[]
				{
					new SeriesPoint(x6, y6)
				}, false);

				//help lines & peaks. FallingSlopeLine
				double mRising = (y4 - y2) / (x4 - x2);
				// Same trough line as the left side; the second line now runs through points 5 and
				// 6, with its intercept taken from point 6.
				double bRising = y2 - mRising * x2;
				double mFalling = (y6 - y5) / (x6 - x5);
				double bFalling = y6 - mFalling * x6;

				// Same intersection formula as the left side, checked against the bounding box of
				// segment 5–6.
				double xRightPeakTop = (bRising - bFalling) / (mFalling - mRising);
				double yCommon = mRising * xRightPeakTop + bRising;

				//Horizontal limit check:
				if ((xRightPeakTop >= Math.Min(x5, x6) && xRightPeakTop <= Math.Max(x5, x6)) && (yCommon >= Math.Min(y5, y6) && yCommon <= Math.Max(y5, y6)))
				{
					//Fill between FallingSlopeLine and main line
					m_patternStyleHeadToNeckLineSeries.Points[1].X = xRightPeakTop;
					// Only the second end is moved, so the dotted line runs from the left
					// intersection (or the axis minimum) to the right intersection.
					m_patternStyleHeadToNeckLineSeries.Points[1].Y = yCommon;

					//Peak area right
					m_patternStylePeak2Series.Visible = true;
					// Right area: second trough, right shoulder, then the right intersection on
					// the trough line.
					m_patternStylePeak2Series.Points = new PointDouble2D[]
					{
						new PointDouble2D(x4, y4),
						new PointDouble2D(x5, y5),
						new PointDouble2D(xRightPeakTop, mRising * xRightPeakTop + bRising)
					};
				}
				else
				{
					//Draw PatternStyle lines through top
					m_patternStyleHeadToNeckLineSeries.Points[1].X = _axisX.Maximum;
					// With no valid right intersection, the end is reset to the axis maximum, as
					// in the left-side computation.
					m_patternStyleHeadToNeckLineSeries.Points[1].Y = mRising * _axisX.Maximum + bRising;

					//Remove right peak
					m_patternStylePeak2Series.Visible = false;
				}
			}
		}

		/// <summary>
		/// Rebuilds the geometry with each point's Y replaced by intermediateYPoints at the rounded
		/// X index. The replacement applies only when X lies in [0, Length-1]; otherwise, or when
		/// the array is null, the control point's own Y is used. Example: Length 10, X 3.4 gives
		/// index 3, X 8.6 gives index 9, and X -0.2 keeps its own Y. Control points themselves are
		/// not moved.
		/// </summary>
		internal void Changes_EndEdit(double[] intermediateYPoints)
		{
			var startPoint = ControlPoints[0];
			var leftShoulderPoint = ControlPoints[1];
			var firstTrough = ControlPoints[2];
			var headPoint = ControlPoints[3];
			var secondTrough = ControlPoints[4];
			var rightShoulderPoint = ControlPoints[5];
			var finalPoint = ControlPoints[6];

			double startY = startPoint.Y;
			double leftShoulderY = leftShoulderPoint.Y;
			double firstTroughY = firstTrough.Y;
			double headY = headPoint.Y;
			double secondTroughY = secondTrough.Y;
			double rightShoulderY = rightShoulderPoint.Y;
			double finalY = finalPoint.Y;

			if (intermediateYPoints != null)
			{
				//StartPoint
				if (startPoint.X >= 0 && startPoint.X <= intermediateYPoints.Length - 1)
					startY = intermediateYPoints[(int)Math.Round(startPoint.X)];

				//LeftShoulder
				if (leftShoulderPoint.X >= 0 && leftShoulderPoint.X <= intermediateYPoints.Length - 1)
					leftShoulderY = intermediateYPoints[(int)Math.Round(leftShoulderPoint.X)];

				//FirstTrough
				if (firstTrough.X >= 0 && firstTrough.X <= intermediateYPoints.Length - 1)
					firstTroughY = intermediateYPoints[(int)Math.Round(firstTrough.X)];

				//Head
				if (headPoint.X >= 0 && headPoint.X <= intermediateYPoints.Length - 1)
					headY = intermediateYPoints[(int)Math.Round(headPoint.X)];

				//SecondTrough
				if (secondTrough.X >= 0 && secondTrough.X <= intermediateYPoints.Length - 1)
					secondTroughY = intermediateYPoints[(int)Math.Round(secondTrough.X)];

				//RightShoulder
				if (rightShoulderPoint.X >= 0 && rightShoulderPoint.X <= intermediateYPoints.Length - 1)
					rightShoulderY = intermediateYPoints[(int)Math.Round(rightShoulderPoint.X)];

				//FinalPoint
				if (finalPoint.X >= 0 && finalPoint.X <= intermediateYPoints.Length - 1)
					finalY = intermediateYPoints[(int)Math.Round(finalPoint.X)];
			}

			// X values pass through unchanged; only the Y values may have been snapped.
			InternalDatapointAdd(startPoint.X, leftShoulderPoint.X, firstTrough.X, headPoint.X, secondTrough.X, rightShoulderPoint.X, finalPoint.X,
				startY, leftShoulderY, firstTroughY, headY, secondTroughY, rightShoulderY, finalY);
		}

		/// <summary>
		/// Runs through PerformToolAction from SetDisplayPoints. Every phase except
		/// FIRST_LEFT_MOUSE only turns things on, so earlier points stay visible from earlier
		/// calls. FIRST_LEFT_MOUSE hides all seven points, and phases not listed change no
		/// visibility.
		/// </summary>
		private void OnControlPointsVisibilityChanged()
		{
			var startPoint = ControlPoints[0];
			var leftShoulderPoint = ControlPoints[1];
			var firstTrough = ControlPoints[2];
			var headPoint = ControlPoints[3];
			var secondTrough = ControlPoints[4];
			var rightShoulderPoint = ControlPoints[5];
			var finalPoint = ControlPoints[6];

			if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
			{
				//hide all points in "Ready" state
				startPoint.Visible = false;
				leftShoulderPoint.Visible = false;
				firstTrough.Visible = false;
				headPoint.Visible = false;
				secondTrough.Visible = false;
				rightShoulderPoint.Visible = false;
				finalPoint.Visible = false;
			}
			else if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
			{
				//show first 2 points in "Create_1" state
				startPoint.Visible = true;
				leftShoulderPoint.Visible = true;
				// The shoulder and head points also show their labels, matching the labels set at
				// creation.
				leftShoulderPoint.eventMarker.Label.Visible = true;
			}
			else if (_drawinPhase == UserInputState.SENT_THREE_POINTS)
			{
				//show third point in "Create_2" state
				firstTrough.Visible = true;
			}
			else if (_drawinPhase == UserInputState.SENT_FOUR_POINTS)
			{
				//show forth point in "Create_3" state
				headPoint.Visible = true;
				headPoint.eventMarker.Label.Visible = true;
			}
			else if (_drawinPhase == UserInputState.SENT_FIVE_POINTS)
			{
				//show fifth point and lines in "Create_4" state
				secondTrough.Visible = true;
				// The dotted line and middle triangle become visible together with point 4, the
				// point whose block in InternalDatapointAdd first fills them. The peak areas'
				// visibility is set there instead.
				m_patternStyleHeadToNeckLineSeries.Visible = true;
				m_patternStyleSmallSeries.Visible = true;
			}
			else if (_drawinPhase == UserInputState.SENT_SIX_POINTS)
			{
				//show sixth point in "Create_5" state
				rightShoulderPoint.Visible = true;
				rightShoulderPoint.eventMarker.Label.Visible = true;
			}
			else if (_drawinPhase == UserInputState.SENT_SEVEN_POINTS)
			{
				//show seventh point in "Create_6" state
				finalPoint.Visible = true;
			}

			//calculate for edit
			if (_drawinPhase != UserInputState.FIRST_LEFT_MOUSE)
			{
				// In Magnetic mode geometry is not rebuilt from the raw control-point Y values
				// here; Changes_EndEdit supplies it.
				if (!Magnetic)
				{
					InternalDatapointAdd(
						startPoint.X, leftShoulderPoint.X, firstTrough.X, headPoint.X, secondTrough.X, rightShoulderPoint.X, finalPoint.X,
						startPoint.Y, leftShoulderPoint.Y, firstTrough.Y, headPoint.Y, secondTrough.Y, rightShoulderPoint.Y, finalPoint.Y);
				}

				// The calculation update runs in every phase except FIRST_LEFT_MOUSE, whether or
				// not Magnetic is set.
				Update(DrawingToolsUpdateFlags.Calculations);
			}
		}
	}
}
