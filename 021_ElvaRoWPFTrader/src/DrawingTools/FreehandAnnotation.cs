/*
 * Draws a freehand polygon annotation on a trading chart. ConfigureForTrader takes the axes from
 * the trader and then calls InitializeChart, which builds a point-line series that collects placed
 * points, a polygon series that shows the finished shape, and two control points. SetDisplayPoints
 * sends the current drawing phase to the state handler: the second-point phase appends a point,
 * and any later phase copies the collected points into the polygon through DoneDrawing. Property
 * callbacks apply changes to the chart series only once both series exist, and ResetDrawingTool
 * removes and disposes both series.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.DrawingTools
{
	/// <summary>
	/// Freehand annotation, made by placing points on the chart.
	/// </summary>
	public class FreehandAnnotation : DrawingTool
	{
		/// <summary>
		/// Holds the points as they are placed and is visible only during the second-point phase;
		/// null before ConfigureForTrader and after ResetDrawingTool.
		/// </summary>
		internal FreeformPointLineSeries _pointLineSeries;
		/// <summary>
		/// Shows the finished shape with its fill, border and title, and receives its vertices from
		/// DoneDrawing.
		/// </summary>
		internal PolygonSeries _polygonSeries;

		#region Properties

		/// <summary>
		/// The color of the annotation
		/// </summary>
		[Description("Gets or sets the color of the annotation.")]
		public Color FillColor
		{
			get { return (Color)GetValue(FillColorProperty); }
			set { SetValue(FillColorProperty, value); }
		}

		/// <summary>
		/// Alpha 100 of 255 makes the default fill partly transparent, using the RGB of the
		/// appearance area fill color.
		/// </summary>
		public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor", typeof(Color), typeof(FreehandAnnotation), new PropertyMetadata(Color.FromArgb(100, Definitions.AppearanceSettings.AreaFillColor.R, Definitions.AppearanceSettings.AreaFillColor.G, Definitions.AppearanceSettings.AreaFillColor.B), new PropertyChangedCallback(OnFillColorChanged)));

		/// <summary>
		/// Gets or sets the border color of the annotation.
		/// </summary>
		[Description("Gets or sets the border color of the annotation.")]
		public Color BorderColor
		{
			get { return (Color)GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}

		public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register("BorderColor", typeof(Color), typeof(FreehandAnnotation), new PropertyMetadata(Definitions.AppearanceSettings.LineSeriesColor, new PropertyChangedCallback(OnBorderColorChanged)));

		/// <summary>
		/// Gets or sets the border width
		/// </summary>
		[Description("Gets or sets the border width")]
		[DefaultValue(2.0)]
		public double BorderWidth
		{
			get { return (double)GetValue(BorderWidthProperty); }
			set { SetValue(BorderWidthProperty, value); }
		}

		public static readonly DependencyProperty BorderWidthProperty = DependencyProperty.Register("BorderWidth", typeof(double), typeof(FreehandAnnotation), new PropertyMetadata(2.0, new PropertyChangedCallback((d, e) =>
		{
			FreehandAnnotation obj = (FreehandAnnotation)d;
			// Before the series exist the new value is only stored; InitializeChart reads the
			// stored value when it builds the series.
			if (obj._pointLineSeries == null || obj._polygonSeries == null) return;
			// The boxed value must be unboxed as double before it is narrowed to float, because
			// casting the object straight to float would throw InvalidCastException.
			obj.PerformToolAction(() => obj._polygonSeries.Border.Width = (float)(double)e.NewValue);
		})));

		/// <summary>
		/// Show colored fill. If disabled, only the border line will be visible.
		/// </summary>
		[Description("Show colored fill. If disabled, only the border line will be visible.")]
		[DefaultValue(true)]
		public bool FillEnabled
		{
			get { return (bool)GetValue(FillEnabledProperty); }
			set { SetValue(FillEnabledProperty, value); }
		}

		public static readonly DependencyProperty FillEnabledProperty = DependencyProperty.Register("FillEnabled", typeof(bool), typeof(FreehandAnnotation), new PropertyMetadata(true, new PropertyChangedCallback((d, e) =>
		{
			FreehandAnnotation obj = (FreehandAnnotation)d;
			if (obj._pointLineSeries == null || obj._polygonSeries == null) return;
			obj.PerformToolAction(() =>
			{
				// Turning fill off leaves only the border drawn; turning it on restores the plain
				// color fill.
				if ((bool)e.NewValue == false)
				{
					obj._polygonSeries.Fill.Style = RectFillStyle.None;
					return;
				}
				obj._polygonSeries.Fill.Style = RectFillStyle.ColorOnly;
			});
		})));

		/// <summary>
		/// Gets or sets the visibility of the text.
		/// </summary>
		[Description("Gets or sets the visibility of the text.")]
		[DefaultValue(true)]
		public bool ShowText
		{
			get { return (bool)GetValue(ShowTextProperty); }
			set { SetValue(ShowTextProperty, value); }
		}

		public static readonly DependencyProperty ShowTextProperty = DependencyProperty.Register("ShowText", typeof(bool), typeof(FreehandAnnotation), new PropertyMetadata(true, new PropertyChangedCallback((d, e) =>
		{
			FreehandAnnotation obj = (FreehandAnnotation)d;
			if (obj._pointLineSeries == null || obj._polygonSeries == null) return;
			obj.PerformToolAction(() => obj._polygonSeries.Title.Visible = (bool)e.NewValue);
		})));

		/// <summary>
		/// Gets or sets the text of the annotation.
		/// </summary>
		[Description("Gets or sets the text of the annotation.")]
		[DefaultValue("Annotation")]
		public string AnnotationText
		{
			get { return (string)GetValue(AnnotationTextProperty); }
			set { SetValue(AnnotationTextProperty, value); }
		}

		public static readonly DependencyProperty AnnotationTextProperty = DependencyProperty.Register("AnnotationText", typeof(string), typeof(FreehandAnnotation), new PropertyMetadata("Annotation", new PropertyChangedCallback((d, e) =>
		{
			FreehandAnnotation obj = (FreehandAnnotation)d;
			if (obj._pointLineSeries == null || obj._polygonSeries == null) return;
			obj.PerformToolAction(() => obj._polygonSeries.Title.Text = (string)e.NewValue);
		})));

		/// <summary>
		/// The color of the annotation text
		/// </summary>
		[Description("The color of the annotation text")]
		public Color TextColor
		{
			get { return (Color)GetValue(TextColorProperty); }
			set { SetValue(TextColorProperty, value); }
		}

		public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register("TextColor", typeof(Color), typeof(FreehandAnnotation), new PropertyMetadata(Definitions.AppearanceSettings.AxisTitleColor, new PropertyChangedCallback((d, e) =>
		{
			FreehandAnnotation obj = (FreehandAnnotation)d;
			if (obj._pointLineSeries == null || obj._polygonSeries == null) return;
			obj.PerformToolAction(() => obj._polygonSeries.Title.Color = (Color)e.NewValue);
		})));

		/// <summary>
		/// Font size of the annotation text
		/// </summary>
		[Description("Font size of the annotation text")]
		[DefaultValue(typeof(double), "14")]
		public double FontSize
		{
			get { return (double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}

		public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(FreehandAnnotation), new PropertyMetadata(14.0, new PropertyChangedCallback((d, e) =>
		{
			FreehandAnnotation obj = (FreehandAnnotation)d;
			if (obj._pointLineSeries == null || obj._polygonSeries == null) return;
			obj.PerformToolAction(() => obj._polygonSeries.Title.Font.Size = (double)e.NewValue);
		})));

		/// <summary>
		/// The annotation is clipped outside the main segment, and not shown on segment indicators.
		/// </summary>
		[Description("The annotation is clipped outside the main segment, and not shown on segment indicators.")]
		[DefaultValue(false)]
		public bool LimitYToStackSegment
		{
			get { return (bool)GetValue(LimitYToStackSegmentProperty); }
			set { SetValue(LimitYToStackSegmentProperty, value); }
		}

		public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(FreehandAnnotation), new PropertyMetadata(false, new PropertyChangedCallback((d, e) =>
		{
			FreehandAnnotation obj = (FreehandAnnotation)d;
			if (obj._pointLineSeries == null || obj._polygonSeries == null) return;
			obj.PerformToolAction(() =>
			{
				// Set on both series so the line being drawn and the finished polygon are clipped
				// in the same way.
				obj._pointLineSeries.LimitYToStackSegment = (bool)e.NewValue;
				obj._polygonSeries.LimitYToStackSegment = (bool)e.NewValue;
			});
		})));

		#endregion

		#region MethodsAndEvents
		/// <summary>
		/// Changes only the polygon fill; the point-line series has no fill.
		/// </summary>
		static void OnFillColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var freehand = (FreehandAnnotation)obj;
			if (freehand._pointLineSeries == null || freehand._polygonSeries == null) return;
			freehand.PerformToolAction(() => freehand._polygonSeries.Fill.Color = (Color)e.NewValue);
		}

		/// <summary>
		/// Only the polygon border is recoloured; the point-line series keeps the line color it got
		/// in InitializeChart.
		/// </summary>
		static void OnBorderColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var freehand = (FreehandAnnotation)obj;
			if (freehand._pointLineSeries == null || freehand._polygonSeries == null) return;
			freehand.PerformToolAction(() => freehand._polygonSeries.Border.Color = (Color)e.NewValue);
		}

		/// <summary>
		/// Needs at least two control points, which InitializeChart adds: index 0 is shown as the
		/// start marker, and index 1 supplies the position of each new point.
		/// </summary>
		void FreeAnn_OnChartExecutorStateChanged()
		{
			ControlPoint cp = ControlPoints[0];
			ControlPoint cpEnd = ControlPoints[1];

			// At the first left click all drawing aids stay hidden, so nothing is shown until
			// points start to arrive.
			if (_drawinPhase == UserInputState.FIRST_LEFT_MOUSE)
			{
				cp.Visible = false;
				cpEnd.Visible = false;
				_pointLineSeries.Visible = false;
			}
			else if (_drawinPhase == UserInputState.SENT_TWO_POINTS)
			{
				cp.Visible = true;
				cpEnd.Visible = false;
				_pointLineSeries.Visible = true;
				_pointLineSeries.AddPoints(new SeriesPoint[] { new SeriesPoint(cpEnd.X, cpEnd.Y) }, true);
			}
			else
			{
				cp.Visible = false;
				cpEnd.Visible = false;
				_pointLineSeries.Visible = false;
				DoneDrawing();
			}
		}
		#endregion

		#region Constructor, Initialization and startup
		/// <summary>
		/// Default constructor for drawing tool.
		/// </summary>
		public FreehandAnnotation()
			: base()
		{
			// Assigns the same values as the registered defaults, but as local values on this
			// instance.
			this.FillColor = System.Windows.Media.Color.FromArgb(100, Definitions.AppearanceSettings.AreaFillColor.R, Definitions.AppearanceSettings.AreaFillColor.G, Definitions.AppearanceSettings.AreaFillColor.B);
			this.BorderColor = Definitions.AppearanceSettings.LineSeriesColor;
			this.TextColor = Definitions.AppearanceSettings.AxisTitleColor;
		}

		/// <summary>
		/// Requires _chart, _axisX and _axisY to be set, so it runs from ConfigureForTrader after
		/// the axes are chosen.
		/// </summary>
		void InitializeChart()
		{
			_pointLineSeries = new FreeformPointLineSeries(_chart, _axisX, _axisY);
			_pointLineSeries.Tag = this;
			_pointLineSeries.AllowUserInteraction = true;
			_pointLineSeries.Highlight = Highlight.Simple;
			_pointLineSeries.ShowInLegendBox = false;
			_pointLineSeries.IncludeInAutoFit = false;
			_pointLineSeries.LineStyle.Color = this.BorderColor;
			_pointLineSeries.LimitYToStackSegment = this.LimitYToStackSegment;
			_chart.FreeformPointLineSeries.Add(_pointLineSeries);
			_polygonSeries = new PolygonSeries(_chart, _axisX, _axisY);
			_polygonSeries.Tag = this;
			_polygonSeries.AllowUserInteraction = true;
			_polygonSeries.Highlight = Highlight.Simple;
			_polygonSeries.ShowInLegendBox = false;
			_polygonSeries.IncludeInAutoFit = false;
			// Freehand points can cross earlier edges, so the polygon is allowed to
			// self-intersect.
			_polygonSeries.IntersectionsAllowed = true;
			_polygonSeries.Title.HorizontalAlign = PolygonTitleAlignmentHorizontal.Center;
			_polygonSeries.Title.VerticalAlign = PolygonTitleAlignmentVertical.Center;
			_polygonSeries.Fill.GradientFill = GradientFill.Linear;
			_polygonSeries.Fill.Color = this.FillColor;
			_polygonSeries.Border.Color = this.BorderColor;
			_polygonSeries.Title.Visible = this.ShowText;
			// The initial styling comes from the current property values, because callbacks that
			// ran before this point returned early.
			_polygonSeries.Fill.Style = this.FillEnabled == false ? RectFillStyle.None : RectFillStyle.ColorOnly;
			_polygonSeries.Title.Text = AnnotationText;
			_polygonSeries.Title.Color = TextColor;
			_polygonSeries.Title.Font.Size = FontSize;
			_polygonSeries.LimitYToStackSegment = this.LimitYToStackSegment;
			_chart.PolygonSeries.Add(_polygonSeries);

			// Both control points are bound to the point-line series. The order of the two Add
			// calls fixes their indexes in ControlPoints (0 and 1), which the state handler relies
			// on.
			var clp1 = new ControlPoint();
			clp1.Init(this, _pointLineSeries);

			var clp2 = new ControlPoint();
			clp2.Init(this, _pointLineSeries);

			ControlPoints.Add(clp1);
			ControlPoints.Add(clp2);
		}
		#endregion
		internal override void ConfigureForTrader(TradingChart chart)
		{
			// _trader is read only after the base call, and the axes must be set before
			// InitializeChart hands them to the series constructors.
			base.ConfigureForTrader(chart);
			_axisX = _trader.xAxisMain;
			_axisY = _trader.TraderYAxisFromDrawingTool(this);

			InitializeChart();
		}

		#region Internal methods

		internal override List<ElvaRo.WPF.Charting.EventMarkers.SeriesEventMarker> GenerateMarkers()
		{
			// The markers come from the point-line series, not from the polygon series.
			return _pointLineSeries.SeriesEventMarkers;
		}

		/// <summary>
		/// Each series is cleared, taken off the chart and disposed on its own. Setting the fields
		/// to null makes later property callbacks return early and lets InitializeChart build fresh
		/// series.
		/// </summary>
		internal override void ResetDrawingTool()
		{
			if (_pointLineSeries != null)
			{
				_pointLineSeries.SeriesEventMarkers.Clear();
				_chart.FreeformPointLineSeries.Remove(_pointLineSeries);
				_pointLineSeries.Dispose();
				_pointLineSeries = null;
			}

			if (_polygonSeries != null)
			{
				_chart.PolygonSeries.Remove(_polygonSeries);
				_polygonSeries.Dispose();
				_polygonSeries = null;
			}
		}

		internal override void SetDisplayPoints()
		{
			// Runs the state handler through PerformToolAction, in the same way the property
			// callbacks apply their changes.
			PerformToolAction(() => FreeAnn_OnChartExecutorStateChanged());
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Needs more than two points to form an area. With two or fewer points the polygon keeps
		/// whatever points it already had, and the point-line series is left as it is.
		/// </summary>
		internal void DoneDrawing()
		{
			if (this._pointLineSeries.PointCount > 2)
			{
				// set points from pointline series to polygon
				var pts = new PointDouble2D[this._pointLineSeries.PointCount];
				// Copies the points one to one in the same order, so the polygon's vertex order
				// matches the click order. For example, three clicks give a triangle.
				for (int i = 0; i < this._pointLineSeries.PointCount; i++)
				{
					pts[i].X = this._pointLineSeries.Points[i].X;
					pts[i].Y = this._pointLineSeries.Points[i].Y;
				}

				this._polygonSeries.Points = pts;
			}
		}

		#endregion
	}
}
