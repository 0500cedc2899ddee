/*
 * Shows a small overview chart under a parent LightningChart, copies the parent's series into it,
 * and lets the user change the parent's visible X range by mouse wheel, range handles or dragging;
 * with a single parent Y axis it also lets the user change the Y range. Two shaded bands cover the
 * parts of the overview's X axis outside the parent's visible range, and two event-marker handles
 * sit on their inner edges. With one parent Y axis a draggable rectangle annotation spans the
 * visible part; with several, a nearly transparent movable band does. Parent axis RangeChanged
 * events move these objects through DoAutoRange and YAxis1_RangeChanged, while user actions in the
 * overview write the parent's axis range with XAxis1_RangeChanged detached, so the write does not
 * come back as an event. The parent chart and the options must be set before Initialize builds the
 * overview, and the Invalidate and AddDataTo methods then rebuild or extend the series copies one
 * kind at a time.
 */
namespace ElvaRo.WPF.Charting.CustomControls
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using ElvaRo.WPF.Charting.Annotations;
	using ElvaRo.WPF.Charting.Axes;
	using ElvaRo.WPF.Charting.EventMarkers;
	using ElvaRo.WPF.Charting.SeriesXY;
	using ElvaRo.WPF.Charting.Titles;
	using ElvaRo.WPF.Charting.Views.ViewXY;
	using LineStyle = ElvaRo.WPF.Charting.LineStyle;
	using System.Windows.Media.Imaging;
	using System.Reflection;

	/// <summary>
	/// ZoomBar is an user control that contains LightningChart instance that is placed under a LightningChart instance in XAML view in a Grid Row (Can be seen from examples). 
	/// It contains different features and objects for user activated zooming and panning of the chart the control is supposed to be placed under.
	/// </summary>
	public partial class ZoomBar : UserControl, IDisposable
	{
		/// <summary>
		/// Parent chart whose axes the overview reads and writes; set by the constructors and
		/// UpdateReference, and nulled by Dispose.
		/// </summary>
		private LightningChart m_chart;
		/// <summary>
		/// Overview chart built by Initialize and placed in chartGrid; handlers such as
		/// OnChartPreviewMouseWheel use it without a null check, so they expect Initialize to have
		/// run.
		/// </summary>
		private LightningChart m_zoomChart;

		/// <summary>
		/// Options read by Initialize and the handlers; Binding and UnbindingOptions attach and
		/// detach this control's handlers on it and on its four per-series option objects.
		/// </summary>
		internal ZoomBarOptions m_zoomBarOptions;

		/// <summary>
		/// Upper and lower annotations shade the overview above and below the draggable rectangle,
		/// and InvalidateAnnotations fits them to its Y edges and X span. All three annotations
		/// exist only when the parent has exactly one Y axis.
		/// </summary>
		internal AnnotationXY m_annotationUpper;
		internal AnnotationXY m_annotationLower;
		/// <summary>
		/// Draggable rectangle showing the parent's visible X and Y range; it is the first
		/// annotation added, so code that reads Annotations[0] reads this one.
		/// </summary>
		internal AnnotationXY m_annotationDraggable;
		/// <summary>
		/// Shaded band from the overview X axis minimum to the start of the parent's visible range;
		/// its ValueEnd is the visible start.
		/// </summary>
		internal Band m_leftBarender;
		/// <summary>
		/// Shaded band from the end of the parent's visible range to the overview X axis maximum;
		/// its ValueBegin is the visible end.
		/// </summary>
		internal Band m_rightBarender;
		/// <summary>
		/// Movable band spanning the visible X range, made instead of the annotations when the
		/// parent has more than one Y axis; dragging it pans the parent's X axis.
		/// </summary>
		internal Band m_freemovingBarender;

		/// <summary>
		/// Handle kept at the right band's ValueBegin, which is the end of the visible range.
		/// </summary>
		internal ChartEventMarker m_leftMarker;
		/// <summary>
		/// Handle kept at the left band's ValueEnd, which is the start of the visible range.
		/// InvalidateAutoranging creates both handles.
		/// </summary>
		internal ChartEventMarker m_rightMarker;

		/// <summary>
		/// Can be used to bypass the zoom bar's default color theme behavior. <para />
		/// It is binded automatically if LightningChart's ColorTheme property value is changed by the user. <para />
		/// If bypassed the Theme can be forced to States Dark and Light, respectively. Object with value None chooses the theme automatically depending on the mother chart.
		/// </summary>
		internal ForcedTheme m_bForcedTheme;
		/// <summary>
		/// Setting the property reapplies the colours at once through OnColorThemeChanged, which
		/// uses the forced value unless it is None.
		/// </summary>
		public ForcedTheme ThemeForced
		{
			get
			{
				return m_bForcedTheme;
			}
			set
			{
				m_bForcedTheme = value;
				OnColorThemeChanged(this);
			}
		}
		/// <summary>
		/// None lets the overview's own ColorTheme decide; Light and Dark force the matching colour
		/// set.
		/// </summary>
		public enum ForcedTheme
		{
			None,
			Light,
			Dark
		}
		/// <summary>
		/// When false, OnColorThemeChanged leaves the overview's colours untouched, whether a theme
		/// is forced or chosen automatically.
		/// </summary>
		public bool overrideThemeChanges = true;

		/// <summary>
		/// Amount added above and subtracted below each overview Y axis range; it is used only in
		/// the AutoFitForAllData branch of InvalidateAutoscale.
		/// </summary>
		private double m_dVerticalMargin;
		/// <summary>
		/// True until the first InvalidateAutoscale call copies the parent's axis ranges;
		/// DoAutoScale sets it again to force another copy.
		/// </summary>
		private bool m_bOnlyAutoScaleOnce = true;
		/// <summary>
		/// Lets DoAutoRange copy the parent's Y range into the draggable rectangle once; later Y
		/// updates come from YAxis1_RangeChanged and from dragging.
		/// </summary>
		private bool m_bSetInitialYRange = true;

		/// <summary>
		/// Constructor that the zoombar needs to be supplied with the Parent LightningChart. <para />
		/// The default use for this constructor would be that variables are initialized and set in the XAML file, and after that constructor parameter chart is needed to bind the LightningChart to zoombar.
		/// </summary>
		/// <param name="chart">in constructor is needed to bind the Parent LightningChart to the zoombar</param>
		public ZoomBar(ref LightningChart chart)
		{
			// Set reference only
			m_chart = chart;
			// The options must exist before Initialize, which reads ShowYaxis and SeriesToUse.
			m_zoomBarOptions = new ZoomBarOptions();
			// Binding only attaches handlers; those handlers use m_zoomChart, which Initialize
			// creates further down.
			Binding();
			InitializeComponent();
			Initialize();
			// chartGrid comes from the control's XAML, so adding the overview has to follow
			// InitializeComponent.
			chartGrid.Children.Add(m_zoomChart);
			// This subscription is one-shot: Lc1AfterRendering detaches itself after the parent's
			// first render, when the parent's X range is known.
			m_chart.AfterRendering += Lc1AfterRendering;
		}

		/// <summary>
		/// Runs on the parent's first render to place the bands, handles and rectangle on the
		/// parent's X range, then unsubscribes so that later renders do not reset them.
		/// </summary>
		private void Lc1AfterRendering(object sender, AfterRenderingEventArgs e)
		{
			// Passes the range start first and the end second, the order DoAutoRange expects.
			DoAutoRange(m_chart.ViewXY.XAxes[0].Minimum, m_chart.ViewXY.XAxes[0].Maximum);
			m_chart.AfterRendering -= Lc1AfterRendering;
		}
		/// <summary>
		/// Constructor that the zoombar needs to be supploed with the Parent LightningChart. <para />
		/// The Zoombar has more configurations available within the ZoomBarOptions class that have default values, but can be configured within constructor or the properties from the object itself. <para />
		/// The default use for this constructor would be that variables are initialized and set in the code before the definition of the LightningChart.
		/// </summary>
		/// <param name="chart">in constructor is needed to bind the Parent LightningChart to the zoombar</param>
		/// <param name="zoom">Options to be shown on zoombar. Can be supplied here or on the LigtningChart's properties ZoomBarOptionsOnXAxis or ZoomBarOptionsOnYAxis</param>
		public ZoomBar(ref LightningChart chart, ZoomBarOptions zoom)
		{
			// Unlike the other constructor, the caller's options object is used as is; it must be
			// non-null because Initialize reads it.
			m_zoomBarOptions = zoom;
			// Set reference only
			m_chart = chart;
			Binding();
			InitializeComponent();
			Initialize();
			chartGrid.Children.Add(m_zoomChart);
			m_chart.AfterRendering += Lc1AfterRendering;
		}

		/// <summary>
		/// Detaches the handlers that Binding attached and does nothing when no options are set.
		/// Running it before the options are swapped stops the old object from driving this
		/// control.
		/// </summary>
		private void UnbindingOptions()
		{
			if (m_zoomBarOptions != null)
			{
				m_zoomBarOptions.SeriesToUse.PointlineSeries.OptionsPropertyChanged -= OnPointlineOptionsChanged;
				m_zoomBarOptions.SeriesToUse.FreeformPointlineSeries.OptionsPropertyChanged -= OnFreeformPointlineOptionsChanged;
				m_zoomBarOptions.SeriesToUse.AreaSeries.OptionsPropertyChanged -= OnAreaOptionsChanged;
				m_zoomBarOptions.SeriesToUse.HighlowSeries.OptionsPropertyChanged -= OnHighlowOptionsChanged;
				m_zoomBarOptions.OptionsPropertyChanged -= OnZoomBarOptionsChanged;
			}
		}

		/// <summary>
		/// Detaches the handlers on the overview's bands, wheel event, render event, handles and
		/// rectangle, and on the parent's first X and Y axes. It reads the bands and handles, so it
		/// must run before Dispose nulls them.
		/// </summary>
		private void Unbinding()
		{
			UnbindingOptions();
			if (m_zoomChart != null)
			{
				m_leftBarender.ValuesChanged -= onBarenderScrolledByUser;
				m_rightBarender.ValuesChanged -= onBarenderScrolledByUser;
				m_zoomChart.PreviewMouseWheel -= OnChartPreviewMouseWheel;
				m_zoomChart.AfterRendering -= Lc1BandAddedEvent;
				m_rightMarker.DraggedByUser -= onMarkerDraggedByUser;
				m_leftMarker.DraggedByUser -= onMarkerDraggedByUser;
				if (m_annotationDraggable != null)
				{
					m_annotationDraggable.DraggedByUser -= OnAnnotationDraggedByUser;
				}
			}
			// With the parent's axis handlers removed, later parent range changes no longer reach
			// an overview that is being torn down.
			if (m_chart != null)
			{
				if (m_chart.ViewXY != null)
				{
					m_chart.ViewXY.YAxes[0].RangeChanged -= YAxis1_RangeChanged;
				}
				if (m_chart.ViewXY != null)
				{
					m_chart.ViewXY.XAxes[0].RangeChanged -= XAxis1_RangeChanged;
				}
			}
		}

		/// <summary>
		/// Copies the dragged rectangle's X span to the inner band edges, and its X and Y span to
		/// the parent's axes. Each SetRange runs with the matching RangeChanged handler detached,
		/// so the parent's change is not echoed back into the overview during the drag.
		/// </summary>
		private void OnAnnotationDraggedByUser(object sender, MouseEventArgs e)
		{
			// Both charts batch their changes and refresh once at EndUpdate; the pairs are closed
			// in reverse order.
			m_zoomChart.BeginUpdate();
			m_chart.BeginUpdate();
			// Annotations[0] is the draggable rectangle; its XMin becomes the visible start and
			// its XMax the visible end.
			m_leftBarender.m_dValueEnd = m_zoomChart.ViewXY.Annotations[0].m_boundsAxisValues.XMin;
			m_rightBarender.m_dValueBegin = m_zoomChart.ViewXY.Annotations[0].m_boundsAxisValues.XMax;
			m_chart.ViewXY.XAxes[0].RangeChanged -= XAxis1_RangeChanged;
			m_chart.ViewXY.XAxes[0].SetRange(m_leftBarender.ValueEnd, m_rightBarender.ValueBegin);
			m_chart.ViewXY.XAxes[0].RangeChanged += XAxis1_RangeChanged;
			m_chart.ViewXY.YAxes[0].RangeChanged -= YAxis1_RangeChanged;
			// The Y range is written only here and in onBarenderScrolledByUser; the wheel and the
			// handles change X alone.
			m_chart.ViewXY.YAxes[0].SetRange(m_zoomChart.ViewXY.Annotations[0].m_boundsAxisValues.m_dYMin, m_zoomChart.ViewXY.Annotations[0].m_boundsAxisValues.m_dYMax);
			m_chart.ViewXY.YAxes[0].RangeChanged += YAxis1_RangeChanged;
			m_chart.EndUpdate();
			m_zoomChart.EndUpdate();
		}

		/// <summary>
		/// Runs after every overview render and pulls the handles and the rectangle back onto the
		/// inner band edges, so that code which moves only band fields still leaves all three in
		/// agreement.
		/// </summary>
		private void Lc1BandAddedEvent(object sender, AfterRenderingEventArgs e)
		{
			bool changed = false;
			// The handles follow the bands, not the other way round: m_rightMarker tracks the left
			// band's end, and m_leftMarker tracks the right band's begin.
			if (m_leftBarender.m_dValueEnd != m_rightMarker.m_dXValue)
			{
				m_rightMarker.m_dXValue = m_leftBarender.m_dValueEnd;
				changed = true;
			}
			if (m_rightBarender.m_dValueBegin != m_leftMarker.m_dXValue)
			{
				m_leftMarker.m_dXValue = m_rightBarender.m_dValueBegin;
				changed = true;
			}
			if (m_annotationDraggable != null)
			{
				// Only the rectangle's X span is synced here; its Y span is left to
				// YAxis1_RangeChanged and to dragging.
				if (m_annotationDraggable.AxisValuesBoundaries.m_dXMin != m_leftBarender.m_dValueEnd || m_annotationDraggable.AxisValuesBoundaries.m_dXMax != m_rightBarender.m_dValueBegin)
				{
					// While this handler is detached, OnAnnotationDraggedByUser cannot run, so
					// this sync cannot write the parent's axes.
					m_annotationDraggable.DraggedByUser -= OnAnnotationDraggedByUser;
					m_annotationDraggable.AxisValuesBoundaries.m_dXMin = m_leftBarender.m_dValueEnd;
					m_annotationDraggable.AxisValuesBoundaries.m_dXMax = m_rightBarender.m_dValueBegin;
					InvalidateAnnotations();
					m_annotationDraggable.DraggedByUser += OnAnnotationDraggedByUser;
					changed = true;
				}
			}
			// The empty update pair runs only when something moved, and it asks the overview to
			// refresh after the direct field writes above.
			if (changed)
			{
				m_zoomChart.BeginUpdate();
				m_zoomChart.EndUpdate();
			}
		}

		public ZoomBarOptions ZoomBarOptions
		{
			get
			{
				return m_zoomBarOptions;
			}
			set
			{
				// Handlers are moved from the old options object to the new one; a null value
				// leaves the control with no options bound. The chart handlers stay.
				UnbindingOptions();
				m_zoomBarOptions = value;
				Binding();
			}
		}

		/// <summary>
		/// Setting the margin reruns InvalidateAutoscale. The margin takes effect only when
		/// AutoFitForAllData is on and the first-copy pass has already run; for example, a Y range
		/// of 0..10 with a margin of 2 becomes -2..12.
		/// </summary>
		public double MarginToAdd
		{
			get
			{
				return m_dVerticalMargin;
			}
			set
			{
				m_dVerticalMargin = value;
				InvalidateAutoscale();
			}
		}

		/// <summary>
		/// Reacts to changes in the options object itself: ShowYAxisRange toggles the three
		/// annotations, and AutoFit reruns autoscaling. The range handlers on the parent are left
		/// as they are.
		/// </summary>
		private void OnZoomBarOptionsChanged(object sender, ZoomBarOptions.PropertyChangedInOptions e)
		{
			m_zoomChart.BeginUpdate();
			// The annotations exist only for a parent with one Y axis, hence the null check.
			if (e.PropertyToChange == PropertyToChange.ShowYAxisRange && m_annotationDraggable != null)
			{
				m_annotationDraggable.Visible = m_zoomBarOptions.ShowYaxis;
				m_annotationUpper.Visible = m_zoomBarOptions.ShowYaxis;
				m_annotationLower.Visible = m_zoomBarOptions.ShowYaxis;
			}
			if (e.PropertyToChange == PropertyToChange.AutoFit)
			{
				InvalidateAutoscale();
			}
			m_zoomChart.EndUpdate();
		}

		/// <summary>
		/// Attaches this control's handlers to the options; the ZoomBarOptions setter, the
		/// constructors and UpdateReference call it after they set m_zoomBarOptions.
		/// </summary>
		private void Binding()
		{
			if (m_zoomBarOptions != null)
			{
				m_zoomBarOptions.SeriesToUse.PointlineSeries.OptionsPropertyChanged += OnPointlineOptionsChanged;
				m_zoomBarOptions.SeriesToUse.FreeformPointlineSeries.OptionsPropertyChanged += OnFreeformPointlineOptionsChanged;
				m_zoomBarOptions.SeriesToUse.AreaSeries.OptionsPropertyChanged += OnAreaOptionsChanged;
				m_zoomBarOptions.SeriesToUse.HighlowSeries.OptionsPropertyChanged += OnHighlowOptionsChanged;
				m_zoomBarOptions.OptionsPropertyChanged += OnZoomBarOptionsChanged;
			}
		}

		/// <summary>
		/// Applies one changed HighLow option to every copy. If the parent's HighLow count differs
		/// from the overview's, the copies are rebuilt first so that index i addresses matching
		/// series on both charts.
		/// </summary>
		private void OnHighlowOptionsChanged(object sender, ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions e)
		{
			m_zoomChart.BeginUpdate();
			// After a rebuild the counts match, so the loop over the parent's count stays inside
			// the overview's list.
			if (m_chart.ViewXY.HighLowSeries.Count != m_zoomChart.ViewXY.HighLowSeries.Count)
				InvalidateHighlowSeries();
			for (int i = 0; i < m_chart.ViewXY.HighLowSeries.Count; i++)
			{
				if (e.PropertyToChange == PropertyToChange.Lines)
				{
					m_zoomChart.ViewXY.HighLowSeries[i].LineVisibleHigh = m_zoomBarOptions.SeriesToUse.HighlowSeries.LineVisible;
					m_zoomChart.ViewXY.HighLowSeries[i].LineVisibleLow = m_zoomBarOptions.SeriesToUse.HighlowSeries.LineVisible;
				}
				else if (e.PropertyToChange == PropertyToChange.Points)
				{
					m_zoomChart.ViewXY.HighLowSeries[i].PointsVisibleHigh = m_zoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible;
					m_zoomChart.ViewXY.HighLowSeries[i].PointsVisibleLow = m_zoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible;
				}
				else if (e.PropertyToChange == PropertyToChange.Fill)
				{
					// A fill toggle keeps the parent's colours when FillVisible is on and uses
					// Transparent otherwise, so the fill disappears without its gradient type
					// changing.
					m_zoomChart.ViewXY.HighLowSeries[i].Fill.GradientColor = m_zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chart.ViewXY.HighLowSeries[i].Fill.GradientColor : Colors.Transparent;
					m_zoomChart.ViewXY.HighLowSeries[i].Fill.Color = m_zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chart.ViewXY.HighLowSeries[i].Fill.Color : Colors.Transparent;
					m_zoomChart.ViewXY.HighLowSeries[i].ReverseFill.GradientColor = m_zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chart.ViewXY.HighLowSeries[i].ReverseFill.GradientColor : Colors.Transparent;
					m_zoomChart.ViewXY.HighLowSeries[i].ReverseFill.Color = m_zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chart.ViewXY.HighLowSeries[i].ReverseFill.Color : Colors.Transparent;
				}
			}
			m_zoomChart.EndUpdate();
		}

		/// <summary>
		/// Same pattern as the HighLow handler, for area series: rebuild on a count mismatch, then
		/// apply only the changed Lines, Points or Fill option.
		/// </summary>
		private void OnAreaOptionsChanged(object sender, ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions e)
		{
			m_zoomChart.BeginUpdate();
			if (m_chart.ViewXY.AreaSeries.Count != m_zoomChart.ViewXY.AreaSeries.Count)
				InvalidateAreaSeries();
			for (int i = 0; i < m_chart.ViewXY.AreaSeries.Count; i++)
			{
				if (e.PropertyToChange == PropertyToChange.Lines)
				{
					m_zoomChart.ViewXY.AreaSeries[i].LineVisible = m_zoomBarOptions.SeriesToUse.AreaSeries.LineVisible;
				}
				else if (e.PropertyToChange == PropertyToChange.Points)
				{
					m_zoomChart.ViewXY.AreaSeries[i].PointsVisible = m_zoomBarOptions.SeriesToUse.AreaSeries.PointsVisible;
				}
				else if (e.PropertyToChange == PropertyToChange.Fill)
				{
					m_zoomChart.ViewXY.AreaSeries[i].Fill.GradientColor = m_zoomBarOptions.SeriesToUse.AreaSeries.FillVisible ? m_chart.ViewXY.AreaSeries[i].Fill.GradientColor : Colors.Transparent;
					m_zoomChart.ViewXY.AreaSeries[i].Fill.Color = m_zoomBarOptions.SeriesToUse.AreaSeries.FillVisible ? m_chart.ViewXY.AreaSeries[i].Fill.Color : Colors.Transparent;
				}
			}
			m_zoomChart.EndUpdate();
		}

		/// <summary>
		/// Same pattern for freeform point-line series; only Lines and Points apply, and a Fill
		/// change leaves the copies untouched.
		/// </summary>
		private void OnFreeformPointlineOptionsChanged(object sender, ZoomBarOptions.PointsAndLines.PropertyChangedInOptions e)
		{
			m_zoomChart.BeginUpdate();
			if (m_chart.ViewXY.FreeformPointLineSeries.Count != m_zoomChart.ViewXY.FreeformPointLineSeries.Count)
				InvalidateFreeformPointlineSeries();
			for (int i = 0; i < m_chart.ViewXY.FreeformPointLineSeries.Count; i++)
			{
				if (e.PropertyToChange == PropertyToChange.Lines)
				{
					m_zoomChart.ViewXY.FreeformPointLineSeries[i].LineVisible = m_zoomBarOptions.SeriesToUse.FreeformPointlineSeries.LineVisible;
				}
				else if (e.PropertyToChange == PropertyToChange.Points)
				{
					m_zoomChart.ViewXY.FreeformPointLineSeries[i].PointsVisible = m_zoomBarOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible;
				}
			}
			m_zoomChart.EndUpdate();
		}

		/// <summary>
		/// Same pattern for point-line series; only Lines and Points apply.
		/// </summary>
		private void OnPointlineOptionsChanged(object sender, ZoomBarOptions.PointsAndLines.PropertyChangedInOptions e)
		{
			m_zoomChart.BeginUpdate();
			if (m_chart.ViewXY.PointLineSeries.Count != m_zoomChart.ViewXY.PointLineSeries.Count)
				InvalidatePointlineSeries();
			for (int i = 0; i < m_chart.ViewXY.PointLineSeries.Count; i++)
			{
				if (e.PropertyToChange == PropertyToChange.Lines)
				{
					m_zoomChart.ViewXY.PointLineSeries[i].LineVisible = m_zoomBarOptions.SeriesToUse.PointlineSeries.LineVisible;
				}
				else if (e.PropertyToChange == PropertyToChange.Points)
				{
					m_zoomChart.ViewXY.PointLineSeries[i].PointsVisible = m_zoomBarOptions.SeriesToUse.PointlineSeries.PointsVisible;
				}
			}
			m_zoomChart.EndUpdate();
		}

		/// <summary>
		/// Disposes the current overview chart and builds a new one for the given chart with
		/// default options. The old overview chart leaves chartGrid and the new one is added.
		/// </summary>
		public void UpdateReference(ref LightningChart chart)
		{
			// The old overview leaves the grid before Dispose disposes it.
			if (m_zoomChart != null)
				chartGrid.Children.Remove(m_zoomChart);
			// Dispose also nulls m_chart and the options, which are set again below. The one-time
			// flags m_bOnlyAutoScaleOnce and m_bSetInitialYRange keep their values, so DoAutoScale
			// is needed to copy the new parent's axis ranges again.
			Dispose();
			m_chart = chart;
			m_zoomBarOptions = new ZoomBarOptions();
			Binding();
			Initialize();
			chartGrid.Children.Add(m_zoomChart);
			// Unlike the constructors, this call syncs the range at once instead of waiting for
			// the parent's next render.
			DoAutoRange(m_chart.ViewXY.XAxes[0].Minimum, m_chart.ViewXY.XAxes[0].Maximum);
		}

		/// <summary>
		/// Same as the other overload, but keeps the caller's options object, which must be
		/// non-null.
		/// </summary>
		public void UpdateReference(ref LightningChart chart, ZoomBarOptions options)
		{
			if (m_zoomChart != null)
				chartGrid.Children.Remove(m_zoomChart);
			Dispose();
			m_chart = chart;
			m_zoomBarOptions = options;
			Binding();
			Initialize();
			chartGrid.Children.Add(m_zoomChart);
			DoAutoRange(m_chart.ViewXY.XAxes[0].Minimum, m_chart.ViewXY.XAxes[0].Maximum);
		}

		/// <summary>
		/// Tears down in dependency order: handlers first, since Unbinding reads the bands, handles
		/// and parent axes; then the overview chart; then the references. Unbinding runs only while
		/// options are set, so a second call skips it.
		/// </summary>
		public void Dispose()
		{
			// Unbind event handler(s) to some edge-cases exceptions
			if (m_zoomBarOptions != null)
			{
				Unbinding();
				m_zoomBarOptions = null;
			}

			if (m_zoomChart != null)
			{
				m_zoomChart.Dispose();
				m_zoomChart = null;
			}

			if (m_chart != null)
			{
				m_chart = null;
			}
			// Initialize creates these objects again when the control is rebuilt.
			m_annotationLower = null;
			m_annotationUpper = null;
			m_annotationDraggable = null;
			m_leftBarender = null;
			m_rightBarender = null;
			m_freemovingBarender = null;
			m_leftMarker = null;
			m_rightMarker = null;
		}

		/// <summary>
		/// Builds the overview chart from the parent's current layout and options. The order
		/// matters because each step reads what the earlier ones made: Y axes and segments are
		/// mirrored first, then the two bands, the range objects, the parent range handlers and the
		/// series copies, then the handles, and autoscaling last.
		/// </summary>
		private void Initialize()
		{
			var zoomer = new LightningChart()
			{
				ChartName = "LightningChart" + "AnotherChart"
			};
			m_zoomChart = zoomer;

			// Theme changes of the overview recolour the range objects through
			// OnColorThemeChanged.
			m_zoomChart.ThemeColorChanged += OnColorThemeChanged;
			m_zoomChart.BeginUpdate();
			m_zoomChart.ViewXY.XAxes[0].MajorGrid.Visible = false;
			m_zoomChart.ViewXY.XAxes[0].MinorGrid.Visible = false;
			m_zoomChart.ViewXY.YAxes[0].MajorGrid.Visible = false;
			m_zoomChart.ViewXY.YAxes[0].MinorGrid.Visible = false;
			m_zoomChart.ViewXY.AxisLayout.SegmentsGap = 1;
			m_zoomChart.ViewXY.AxisLayout.AutoShrinkSegmentsGap = false;

			// Fixed margins in device-independent pixels (left, top, right, bottom) for the
			// overview's graph area.
			m_zoomChart.ViewXY.Margins = new Thickness(80, 10, 30, 26);
			// The built-in zoom and pan are off; the overview changes the range only through the
			// wheel handler, the handles and the dragged objects.
			m_zoomChart.ViewXY.ZoomPanOptions.AltEnabled = false;
			m_zoomChart.ViewXY.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.None;
			m_zoomChart.ViewXY.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.None;
			m_zoomChart.ViewXY.YAxes[0].m_bZoomingEnabled = false;
			m_zoomChart.ViewXY.XAxes[0].m_bZoomingEnabled = false;
			// The overview uses the parent's value type, so the handle labels can choose number or
			// date/time formatting from it.
			m_zoomChart.ViewXY.XAxes[0].ValueType = m_chart.ViewXY.XAxes[0].ValueType;
			m_zoomChart.ViewXY.YAxes[0].m_bPanningEnabled = false;
			m_zoomChart.ViewXY.XAxes[0].m_bPanningEnabled = false;
			m_zoomChart.Title.Align = ChartTitleAlignment.TopLeftMargin;
			m_zoomChart.Title.Text = "Zoombar";
			// Mirrors the parent's Y axes and segments before any object bound to a Y axis is
			// created.
			InvalidateYAxis();
			// The inner end of this band and the inner begin of the right band mark the visible
			// range; InvalidateAutoscale and DoAutoRange set their outer ends to the axis limits.
			m_leftBarender = new Band()
			{
				Fill =
				{
					Color = Color.FromArgb(100, 199, 121, 08),
					GradientColor = Color.FromArgb(100, 199, 121, 08)
				}
			};
			// The wheel over the overview zooms the parent through OnChartPreviewMouseWheel.
			m_zoomChart.PreviewMouseWheel += OnChartPreviewMouseWheel;
			m_leftBarender.ValuesChanged += onBarenderScrolledByUser;
			// The bands cannot be dragged; their values change only in code.
			m_leftBarender.AllowUserInteraction = false;
			m_zoomChart.ViewXY.Bands.Add(m_leftBarender);

			m_rightBarender = new Band()
			{
				Fill =
				{
					Color = Color.FromArgb(100, 199, 121, 08),
					GradientColor = Color.FromArgb(100, 199, 121, 08)
				}
			};
			m_rightBarender.ValuesChanged += onBarenderScrolledByUser;
			m_rightBarender.AllowUserInteraction = false;
			m_zoomChart.ViewXY.Bands.Add(m_rightBarender);
			// Keeps the handles and the rectangle on the band edges after each render.
			m_zoomChart.AfterRendering += Lc1BandAddedEvent;

			if (m_chart.ViewXY.YAxes.Count == 1) // Annotation is needed to show visible range in zoom bar when possible
			{
				// Added first, so it is Annotations[0] wherever the code reads that index.
				m_annotationDraggable = new AnnotationXY(
					m_zoomChart.ViewXY,
					m_zoomChart.ViewXY.XAxes[0],
					m_zoomChart.ViewXY.YAxes[0])
				{
					AllowUserInteraction = true,
					AllowResize = false,
					AllowRotate = false,
					AllowDragging = true,
					AllowAnchorAdjust = false,
					AllowTargetMove = false,
					ClipInsideGraph = true,
					TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
					Fill =
					{
						Color = Color.FromArgb(50, 199, 121, 08)
					},
					BorderLineStyle =
					{
						Color = Colors.Red, 
						Width = 3,
						AntiAliasing = LineAntialias.None
					},
					BorderVisible = true,
					Style = AnnotationStyle.Rectangle,
					Sizing = AnnotationXYSizing.AxisValuesBoundaries,
					Shadow =
					{
						Visible = false
					},
					Behind = true,
					Highlight = Highlight.None
				};
				m_annotationDraggable.Fill.Style = RectFillStyle.ColorOnly;
				m_annotationDraggable.Fill.GradientFill = GradientFill.Solid;
				m_annotationDraggable.TextStyle.Visible = false;
				// Dragging the rectangle pans both parent axes through OnAnnotationDraggedByUser.
				m_annotationDraggable.DraggedByUser += OnAnnotationDraggedByUser;
				m_zoomChart.ViewXY.Annotations.Add(m_annotationDraggable);

				// Shading above the visible Y range. Behind is false, so the shade covers the
				// series, while the draggable rectangle is drawn behind them.
				m_annotationUpper = new AnnotationXY(
					m_zoomChart.ViewXY, 
					m_zoomChart.ViewXY.XAxes[0], 
					m_zoomChart.ViewXY.YAxes[0])
				{
					AllowUserInteraction = false,
					AllowResize = false,
					AllowRotate = false,
					AllowDragging = false,
					AllowAnchorAdjust = false,
					AllowTargetMove = false,
					ClipInsideGraph = true,
					TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
					Fill =
					{
						Color = Color.FromArgb(210, 0, 0, 0)
					},
					BorderVisible = false,
					Style = AnnotationStyle.Rectangle,
					Sizing = AnnotationXYSizing.AxisValuesBoundaries,
					Shadow = { Visible = false },
					Behind = false,
					Highlight = Highlight.None
				};
				m_annotationUpper.Fill.Style = RectFillStyle.ColorOnly;
				m_annotationUpper.Fill.GradientFill = GradientFill.Solid;
				m_annotationUpper.TextStyle.Visible = false;
				m_zoomChart.ViewXY.Annotations.Add(m_annotationUpper);

				// Bound to the last Y axis; with one parent axis, that is the same axis the other
				// annotations use.
				m_annotationLower = new AnnotationXY(
					m_zoomChart.ViewXY, 
					m_zoomChart.ViewXY.XAxes[0], 
					m_zoomChart.ViewXY.YAxes[m_zoomChart.ViewXY.YAxes.Count - 1])
				{
					AllowUserInteraction = false,
					AllowResize = false,
					AllowRotate = false,
					AllowDragging = false,
					AllowAnchorAdjust = false,
					AllowTargetMove = false,
					ClipInsideGraph = true,
					TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
					Fill =
					{
						Color = Color.FromArgb(210, 0, 0, 0)
					},
					BorderVisible = false,
					Style = AnnotationStyle.Rectangle,
					Sizing = AnnotationXYSizing.AxisValuesBoundaries,
					Shadow = { Visible = false },
					Behind = false,
					Highlight = Highlight.None
				};
				m_annotationLower.Fill.Style = RectFillStyle.ColorOnly;
				m_annotationLower.Fill.GradientFill = GradientFill.Solid;
				m_annotationLower.TextStyle.Visible = false;
				m_zoomChart.ViewXY.Annotations.Add(m_annotationLower);
			}
			else
			{
				// With several Y axes there is no Y range rectangle; this nearly transparent band
				// spans the visible X range and moves only horizontally.
				m_freemovingBarender = new Band(m_zoomChart.ViewXY, m_zoomChart.ViewXY.XAxes[0], m_zoomChart.ViewXY.YAxes[0])
				{
					Fill =
					{
						Color = Color.FromArgb(1, 0, 0, 0),
						GradientColor = Color.FromArgb(1, 0, 0, 0)
					}
				};
				// Dragging it pans the parent's X axis through OnFreeMovingObjectDraggedByUser.
				m_freemovingBarender.DraggedByUser += OnFreeMovingObjectDraggedByUser;
				m_freemovingBarender.AllowUserInteraction = true;
				m_freemovingBarender.AllowResizeByUser = false;
				m_freemovingBarender.AllowMoveByUser = true;
				// Bound to the X axis only, so it spans the full graph height.
				m_freemovingBarender.Binding = AxisBinding.XAxis;
				m_freemovingBarender.Highlight = Highlight.None;
				// Seeded from the right band's fields; DoAutoRange and the wheel handler later set
				// it to run from the left band's end to the right band's begin.
				m_freemovingBarender.m_dValueEnd = m_rightBarender.m_dValueBegin;
				m_freemovingBarender.m_dValueBegin = m_rightBarender.m_dValueEnd;

				m_zoomChart.ViewXY.Bands.Add(m_freemovingBarender);
			}
			// Range handlers by case: with one Y axis and ShowYaxis, both parent axes are listened
			// to; with several Y axes and ShowYaxis, only X is; without ShowYaxis no handler is
			// attached here, and the annotations stay hidden.
			if (m_chart.ViewXY.YAxes.Count == 1 && m_zoomBarOptions.ShowYaxis)
			{
				if (m_annotationUpper != null)
				{
					m_annotationUpper.Visible = true;
					m_annotationLower.Visible = true;
					m_annotationDraggable.Visible = true;
				}
				m_chart.ViewXY.YAxes[0].RangeChanged += YAxis1_RangeChanged;
				m_chart.ViewXY.XAxes[0].RangeChanged += XAxis1_RangeChanged;
			}
			else if (m_chart.ViewXY.YAxes.Count > 1 && m_zoomBarOptions.ShowYaxis)
			{
				if (m_annotationUpper != null)
				{
					m_annotationUpper.Visible = false;
					m_annotationLower.Visible = false;
					m_annotationDraggable.Visible = false;
				}
				// With several parent Y axes only the X range is followed, since no rectangle
				// shows Y.
				m_chart.ViewXY.XAxes[0].RangeChanged += XAxis1_RangeChanged;
			}
			else 
			{
				if (m_annotationUpper != null)
				{
					m_annotationUpper.Visible = false;
					m_annotationLower.Visible = false;
					m_annotationDraggable.Visible = false;
				}
			}
			// Each series kind is copied only when the options ask for it: the point-based kinds
			// when points, lines or fill are visible, the other kinds by a flag.
			if (m_zoomBarOptions.SeriesToUse.PointlineSeries.PointsVisible || m_zoomBarOptions.SeriesToUse.PointlineSeries.LineVisible)
			{
				InvalidatePointlineSeries();
			}
			if (m_zoomBarOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible || m_zoomBarOptions.SeriesToUse.FreeformPointlineSeries.LineVisible)
			{
				InvalidateFreeformPointlineSeries();
			}
			if (m_zoomBarOptions.SeriesToUse.AreaSeries.LineVisible || m_zoomBarOptions.SeriesToUse.AreaSeries.PointsVisible || m_zoomBarOptions.SeriesToUse.AreaSeries.FillVisible)
			{
				InvalidateAreaSeries();
			}
			if (m_zoomBarOptions.SeriesToUse.HighlowSeries.LineVisible || m_zoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible || m_zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible)
			{
				InvalidateHighlowSeries();
			}
			// Besides copying the parent's markers, InvalidateChartEventMarkers creates the range
			// handles when the parent has markers.
			if (m_zoomBarOptions.SeriesToUse.ChartEventMarkers)
			{
				InvalidateChartEventMarkers();
			}
			if (m_zoomBarOptions.SeriesToUse.LineCollections)
			{
				InvalidateLineCollections();
			}
			if (m_zoomBarOptions.SeriesToUse.SampleDataBlockSeries)
			{
				InvalidateSampleDataBlockSeries();
			}
			if (m_zoomBarOptions.SeriesToUse.DigitalLineSeries)
			{
				InvalidateDigitalLineSeries();
			}
			if (m_zoomBarOptions.SeriesToUse.SampleDataSeries)
			{
				InvalidateSampleDataSeries();
			}
			if (m_zoomBarOptions.SeriesToUse.StockSeries)
			{
				InvalidateStockSeries();
			}
			if (m_zoomBarOptions.SeriesToUse.BarSeries)
			{
				InvalidateBarSeries();
			}
			if (m_zoomBarOptions.SeriesToUse.IntensityGridSeries)
			{
				InvalidateIntensityGridSeries();
			}
			if (m_zoomBarOptions.SeriesToUse.IntensityMeshSeries)
			{
				InvalidateIntensityMeshSeries();
			}
			if (m_zoomBarOptions.SeriesToUse.PolygonSeries)
			{
				InvalidatePolygonSeries();
			}
			if (m_zoomBarOptions.SeriesToUse.LiteFreeFormLineSeries)
			{
				InvalidateLiteFreeFormLineSeries();
			}
			if (m_zoomBarOptions.SeriesToUse.LiteLineSeries)
			{
				InvalidateLiteLineSeries();
			}
			// The handles are made here unless InvalidateChartEventMarkers has already made them.
			if (m_zoomChart.ViewXY.ChartEventMarkers.Count == 0)
				InvalidateAutoranging();
			// On the first call m_bOnlyAutoScaleOnce is still true, so the parent's axis ranges
			// are copied.
			InvalidateAutoscale();
			m_zoomChart.ViewXY.LegendBoxes[0].Visible = false;
			m_zoomChart.EndUpdate();
		}

		/// <summary>
		/// Pans the parent's X axis to the free band's span and moves the inner band edges with it.
		/// The handle positions catch up in Lc1BandAddedEvent after the overview redraws.
		/// </summary>
		private void OnFreeMovingObjectDraggedByUser(object sender, EventArgs e)
		{
			BeginUpdate();
			m_chart.BeginUpdate();
			// The band's begin and end become the new visible minimum and maximum.
			double newMin = (sender as Band).m_dValueBegin;
			double newMax = (sender as Band).m_dValueEnd;
			m_leftBarender.m_dValueEnd = newMin;
			m_rightBarender.m_dValueBegin = newMax;
			// The parent's range is written with the echo handler detached, as in the other drag
			// paths.
			m_chart.ViewXY.XAxes[0].RangeChanged -= XAxis1_RangeChanged;
			m_chart.ViewXY.XAxes[0].SetRange(newMin, newMax);
			m_chart.ViewXY.XAxes[0].RangeChanged += XAxis1_RangeChanged;
			m_chart.EndUpdate();
			EndUpdate();
		}

		/// <summary>
		/// Adapter from the chart's ThemeColorChanged event to the shared overload.
		/// </summary>
		private void OnColorThemeChanged(object sender, LightningChart.ColorThemeChangedEvent e)
		{
			OnColorThemeChanged(sender);
		}

		/// <summary>
		/// Chooses the colours: a forced theme wins; otherwise the overview's ColorTheme is checked
		/// against a list of seven dark themes, and every other theme gets the light colours. Does
		/// nothing while overrideThemeChanges is false.
		/// </summary>
		private void OnColorThemeChanged(object sender)
		{
			if (overrideThemeChanges)
			{
				m_zoomChart.BeginUpdate();

				if (ThemeForced != ForcedTheme.None)
				{
					if (m_bForcedTheme == ForcedTheme.Light)
					{
						LightTheme();
					}
					else if (m_bForcedTheme == ForcedTheme.Dark)
					{
						DarkTheme();
					}

					// A forced theme closes the update here and returns before the automatic
					// choice is made.
					m_zoomChart.EndUpdate();
					return;
				}

				// The overview's own ColorTheme is tested, not the parent's.
				if (m_zoomChart.ColorTheme == ColorTheme.TurquoiseHexagon ||
					m_zoomChart.ColorTheme == ColorTheme.CustomDynamicTheme ||
					m_zoomChart.ColorTheme == ColorTheme.Dark ||
					m_zoomChart.ColorTheme == ColorTheme.Magma ||
					m_zoomChart.ColorTheme == ColorTheme.Auroras ||
					m_zoomChart.ColorTheme == ColorTheme.RedCarbon ||
					m_zoomChart.ColorTheme == ColorTheme.WorldCyberSpace)
				{
					DarkTheme();
				}
				else
				{
					LightTheme();
				}

				m_zoomChart.EndUpdate();
			}
		}

		/// <summary>
		/// Light look: the outside-range bands and shades are white at alpha 210 of 255, which
		/// washes out the data outside the visible range. The rectangle and the free band are
		/// almost fully transparent (alpha 1), the rectangle gets a black border, and the handle
		/// labels turn black.
		/// </summary>
		private void LightTheme()
		{
			 m_leftBarender.Fill.Color = Color.FromArgb(210, 255, 255, 255);
			m_leftBarender.Fill.GradientColor = Color.FromArgb(210, 255, 255, 255);
			m_leftBarender.Title.Color = Colors.White;

			m_rightBarender.Fill.Color = Color.FromArgb(210, 255, 255, 255);
			m_rightBarender.Fill.GradientColor = Color.FromArgb(210, 255, 255, 255);
			m_rightBarender.Title.Color = Colors.White;

			if (m_annotationDraggable != null)
			{
				m_annotationDraggable.BorderVisible = true;
				m_annotationDraggable.Fill.Color = Color.FromArgb(1, 255, 255, 255);
				m_annotationDraggable.Fill.Style = RectFillStyle.ColorOnly;
				m_annotationDraggable.BorderLineStyle.Color = Colors.Black;
				m_annotationDraggable.BorderLineStyle.Width = 3;
			}
			if (m_annotationUpper != null)
			{
				m_annotationUpper.BorderVisible = false;
				m_annotationUpper.Fill.Color = Color.FromArgb(210, 255, 255, 255);
				m_annotationUpper.Fill.Style = RectFillStyle.ColorOnly;
			}
			if (m_annotationLower != null)
			{
				m_annotationLower.BorderVisible = false;
				m_annotationLower.Fill.Color = Color.FromArgb(210, 255, 255, 255);
				m_annotationLower.Fill.Style = RectFillStyle.ColorOnly;
			}
			if (m_freemovingBarender != null)
			{
				m_freemovingBarender.Fill.Color = Color.FromArgb(1, 255, 255, 255);
				m_freemovingBarender.Fill.GradientColor = Color.FromArgb(1, 255, 255, 255);
			}
			if (m_leftMarker != null)
			{
				m_leftMarker.Label.Color = Colors.Black;
			}
			if (m_rightMarker != null)
			{
				m_rightMarker.Label.Color = Colors.Black;
			}
		}

		/// <summary>
		/// Dark counterpart of LightTheme, using black at the same alphas, a white rectangle border
		/// and white handle labels; the band titles are not recoloured here.
		/// </summary>
		private void DarkTheme()
		{
			 m_leftBarender.Fill.Color = Color.FromArgb(210, 0, 0, 0);
			m_leftBarender.Fill.GradientColor = Color.FromArgb(210, 0, 0, 0);

			m_rightBarender.Fill.Color = Color.FromArgb(210, 0, 0, 0);
			m_rightBarender.Fill.GradientColor = Color.FromArgb(210, 0, 0, 0);

			if (m_annotationDraggable != null)
			{
				m_annotationDraggable.BorderVisible = true;
				m_annotationDraggable.Fill.Color = Color.FromArgb(1, 0, 0, 0);
				m_annotationDraggable.Fill.Style = RectFillStyle.ColorOnly;
				m_annotationDraggable.BorderLineStyle.Color = Colors.White;
				m_annotationDraggable.BorderLineStyle.Width = 3;
			}
			if (m_annotationUpper != null)
			{
				m_annotationUpper.BorderVisible = false;
				m_annotationUpper.Fill.Color = Color.FromArgb(210, 0, 0, 0);
				m_annotationUpper.Fill.Style = RectFillStyle.ColorOnly;
			}
			if (m_annotationLower != null)
			{
				m_annotationLower.BorderVisible = false;
				m_annotationLower.Fill.Color = Color.FromArgb(210, 0, 0, 0);
				m_annotationLower.Fill.Style = RectFillStyle.ColorOnly;
			}
			if (m_freemovingBarender != null)
			{
				m_freemovingBarender.Fill.Color = Color.FromArgb(1, 0, 0, 0);
				m_freemovingBarender.Fill.GradientColor = Color.FromArgb(1, 0, 0, 0);
			}
			if (m_leftMarker != null)
			{
				m_leftMarker.Label.Color = Colors.White;
			}
			if (m_rightMarker != null)
			{
				m_rightMarker.Label.Color = Colors.White;
			}
		}

		/// <summary>
		/// Creates the two range handles from the embedded PNG and places them at the inner band
		/// edges, with labels showing those X values. Called when the overview has no event markers
		/// yet, and by InvalidateChartEventMarkers after it clears them.
		/// </summary>
		private void InvalidateAutoranging()
		{
			m_zoomChart.BeginUpdate();
			// Symbol size in pixels. The offsets below shift each symbol sideways by half its
			// width, in opposite directions: -11 / 2 gives -5 and 11 / 2 gives 5 under integer
			// division.
			const int x = 11; // width
			const int y = 40; // height
			// This handle sits at the start of the visible range, which is the left band's end.
			m_rightMarker = new ChartEventMarker()
			{
				VerticalPosition = ChartEventMarkerVerticalPosition.GraphCenter
			};
			// The GDI+ bitmap from the resources becomes a WPF image by encoding it as PNG into
			// memory and decoding it with BitmapFrame; the stream is rewound first so that
			// decoding starts at the beginning.
			using (var stream = new MemoryStream())
			{
				GetResx().Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				stream.Position = 0;
				m_rightMarker.Symbol.BitmapImage = BitmapFrame.Create(stream);
			}
			// The tint colour matches the bands' initial fill colour, so the handles and bands
			// look related until a theme is applied.
			m_rightMarker.Symbol.BitmapAlphaLevel = 200;
			m_rightMarker.Symbol.BitmapImageTintColor = Color.FromArgb(255, 199, 121, 08);
			m_rightMarker.Highlight = Highlight.Simple;
			m_rightMarker.Symbol.Shape = Shape.Bitmap;
			m_rightMarker.Symbol.Width = x;
			m_rightMarker.Symbol.Height = y;
			m_rightMarker.Offset.X = -x / 2;
			m_rightMarker.Label.Distance = 5;
			m_rightMarker.Label.Angle = 90;
			m_rightMarker.Label.Shadow.Style = TextShadowStyle.DropShadow;
			m_rightMarker.Label.HorizontalAlign = AlignmentHorizontal.Left;
			m_rightMarker.Label.VerticalAlign = AlignmentVertical.Center;
			m_rightMarker.DraggedByUser += onMarkerDraggedByUser;
			m_rightMarker.XValue = m_leftBarender.ValueEnd;
			m_zoomChart.ViewXY.ChartEventMarkers.Add(m_rightMarker);

			// This handle sits at the end of the visible range, which is the right band's begin.
			m_leftMarker = new ChartEventMarker()
			{
				VerticalPosition = ChartEventMarkerVerticalPosition.GraphCenter
			};
			using (var stream = new MemoryStream())
			{
				GetResx().Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				stream.Position = 0;
				m_leftMarker.Symbol.BitmapImage = BitmapFrame.Create(stream);
			}
			m_leftMarker.Symbol.BitmapAlphaLevel = 200;
			m_leftMarker.Symbol.BitmapImageTintColor = Color.FromArgb(255, 199, 121, 08);
			m_leftMarker.Highlight = Highlight.Simple;
			m_leftMarker.Symbol.Shape = Shape.Bitmap;
			// The second handle uses the same image turned 180 degrees, with its label on the
			// other side (-90 instead of 90), so the two handles face each other.
			m_leftMarker.Symbol.Angle = 180;
			m_leftMarker.Symbol.Width = x;
			m_leftMarker.Symbol.Height = y;
			m_leftMarker.Offset.X = x / 2;
			m_leftMarker.Label.Distance = 5;
			m_leftMarker.Label.HorizontalAlign = AlignmentHorizontal.Right;
			m_leftMarker.Label.VerticalAlign = AlignmentVertical.Center;
			m_leftMarker.Label.Angle = -90;
			m_leftMarker.Label.Shadow.Style = TextShadowStyle.DropShadow;
			m_leftMarker.DraggedByUser += onMarkerDraggedByUser;
			m_leftMarker.XValue = m_rightBarender.ValueBegin;
			m_zoomChart.ViewXY.ChartEventMarkers.Add(m_leftMarker);

			// Both handles were just added, so this block runs and sets their positions and label
			// text.
			if (m_zoomChart.ViewXY.ChartEventMarkers.Count > 0)
			{
				m_rightMarker.XValue = m_leftBarender.ValueEnd;
				m_leftMarker.XValue = m_rightBarender.ValueBegin;
				// Numeric axes format the label with the parent axis's label format; DateTime and
				// Time axes convert the axis value to a DateTime and use its default text.
				if (m_zoomChart.ViewXY.XAxes[0].ValueType != AxisValueType.DateTime &&
					m_zoomChart.ViewXY.XAxes[0].ValueType != AxisValueType.Time)
				{
					m_rightMarker.Label.Text = m_leftBarender.ValueEnd.ToString(m_chart.ViewXY.XAxes[0].GetLabelsFormat());
					m_leftMarker.Label.Text = m_rightBarender.ValueBegin.ToString(m_chart.ViewXY.XAxes[0].GetLabelsFormat());
				}
				else
				{
					m_rightMarker.Label.Text = m_zoomChart.ViewXY.XAxes[0].AxisValueToDateTime(m_leftBarender.ValueEnd).ToString();
					m_leftMarker.Label.Text = m_zoomChart.ViewXY.XAxes[0].AxisValueToDateTime(m_rightBarender.ValueBegin).ToString();
				}
			}
			m_zoomChart.EndUpdate();
		}

		/// <summary>
		/// Mirrors the parent's Y layout: extra segments with their heights, extra Y axes with
		/// their segment index and no labels, grids or interaction, and the Y layout settings.
		/// Segments and axes are only ever added here, so calling this on an overview that already
		/// has them adds more.
		/// </summary>
		public void InvalidateYAxis()
		{
			m_zoomChart.ViewXY.XAxes[0].Title.Visible = false;
			m_zoomChart.ViewXY.XAxes[0].AllowUserInteraction = false;
			m_zoomChart.ViewXY.YAxes[0].Title.Visible = false;
			m_zoomChart.ViewXY.YAxes[0].AllowUserInteraction = false;
			m_zoomChart.ViewXY.YAxes[0].AutoDivSeparationPercent = 5;
			if (m_chart.ViewXY.AxisLayout.Segments.Count > 1)
			{
				// Index 0 already exists in a new overview, so only segments 1 and up are added;
				// segment 0's height is copied afterwards.
				for (int i = 1; i < m_chart.ViewXY.AxisLayout.Segments.Count; i++)
				{
					m_zoomChart.ViewXY.AxisLayout.Segments.Add(new YAxisSegment()
					{
						Height = m_chart.ViewXY.AxisLayout.Segments[i].Height
					});
				}
				m_zoomChart.ViewXY.AxisLayout.Segments[0].Height = m_chart.ViewXY.AxisLayout.Segments[0].Height;
			}
			if (m_chart.ViewXY.YAxes.Count > 1)
			{
				for (int i = 1; i < m_chart.ViewXY.YAxes.Count; i++)
				{
					// New axes are appended in order, so overview Y axis i matches parent Y axis
					// i; the series copies rely on this when they pick YAxes by the parent's axis
					// index.
					m_zoomChart.ViewXY.YAxes.Add(new AxisY()
					{
						Title = new AxisYTitle()
						{
							Visible = false
						},
						AllowUserInteraction = false,
						SegmentIndex = m_chart.ViewXY.YAxes[i].SegmentIndex,
						m_bPanningEnabled = false,
						m_bZoomingEnabled = false,
						LabelsVisible = false,
						MajorGrid = new GridOptions()
						{
							Visible = false
						},
						MinorGrid = new GridOptions()
						{
							Visible = false
						}
					});
					m_zoomChart.ViewXY.YAxes[i].SegmentIndex = m_chart.ViewXY.YAxes[i].SegmentIndex;
				}
				// With several axes, even the first axis hides its labels.
				m_zoomChart.ViewXY.YAxes[0].LabelsVisible = false;
				m_zoomChart.ViewXY.AxisLayout.YAxesLayout = m_chart.ViewXY.AxisLayout.YAxesLayout;
				m_zoomChart.ViewXY.AxisLayout.YAxisAutoPlacement = m_chart.ViewXY.AxisLayout.YAxisAutoPlacement;
			}
			// Three cases: one parent Y axis with ShowYaxis shows the annotations and listens to
			// both parent axes; with ShowYaxis off, or with several Y axes, the annotations are
			// hidden and both handlers detached, though Initialize reattaches the X handler in the
			// several-axes case. During Initialize the annotations do not exist yet, so only the
			// handler lines take effect.
			if (m_chart.ViewXY.YAxes.Count == 1 && m_zoomBarOptions.ShowYaxis)
			{
				if (m_annotationDraggable != null)
				{
					m_annotationDraggable.Visible = true;
					m_annotationUpper.Visible = true;
					m_annotationLower.Visible = true;
				}
				m_chart.ViewXY.YAxes[0].RangeChanged += YAxis1_RangeChanged;
				m_chart.ViewXY.XAxes[0].RangeChanged += XAxis1_RangeChanged;
			}
			else if (!m_zoomBarOptions.ShowYaxis)
			{
				if (m_annotationDraggable != null)
				{
					m_annotationDraggable.Visible = false;
					m_annotationUpper.Visible = false;
					m_annotationLower.Visible = false;
				}
				m_chart.ViewXY.YAxes[0].RangeChanged -= YAxis1_RangeChanged;
				m_chart.ViewXY.XAxes[0].RangeChanged -= XAxis1_RangeChanged;
			}
			else 
			{
				if (m_annotationDraggable != null)
				{
					m_annotationDraggable.Visible = false;
					m_annotationUpper.Visible = false;
					m_annotationLower.Visible = false;
				}
				m_chart.ViewXY.YAxes[0].RangeChanged -= YAxis1_RangeChanged;
				m_chart.ViewXY.XAxes[0].RangeChanged -= XAxis1_RangeChanged;
			}
		}

		/// <summary>
		/// A parent Y range change moves the rectangle's Y edges; InvalidateAnnotations then refits
		/// the shades above and below.
		/// </summary>
		private void YAxis1_RangeChanged(object sender, RangeChangedEventArgs e)
		{
			m_zoomChart.BeginUpdate();
			m_annotationDraggable.AxisValuesBoundaries.YMin = e.NewMin;
			m_annotationDraggable.AxisValuesBoundaries.YMax = e.NewMax;
			InvalidateAnnotations();
			m_zoomChart.EndUpdate();
		}

		/// <summary>
		/// Sets the overview's axis ranges. The first pass, while the flag is set, copies the
		/// parent's X range and each Y range by index, clears the flag and stretches the outer band
		/// edges to the new X limits. Later passes act only when AutoFitForAllData is on: they fit
		/// the axes to all data, widen each Y axis by m_dVerticalMargin on both sides and stretch
		/// the band edges again.
		/// </summary>
		private void InvalidateAutoscale()
		{
			if (m_zoomBarOptions.AutoFitForAllData && !m_bOnlyAutoScaleOnce)
			{
				// ZoomToFit sizes the axes to the copied data; the margin is added after it so
				// that the fit does not undo the margin.
				m_zoomChart.ViewXY.ZoomToFit();
				for (int i = 0; i < m_zoomChart.ViewXY.YAxes.Count; i++)
				{
					m_zoomChart.ViewXY.YAxes[i].Maximum += m_dVerticalMargin;
					m_zoomChart.ViewXY.YAxes[i].Minimum -= m_dVerticalMargin;
				}
				// The outer edges follow the fitted X axis so that the shading reaches the axis
				// ends.
				if (m_leftBarender != null && m_rightBarender != null)
				{
					m_leftBarender.m_dValueBegin = m_zoomChart.ViewXY.XAxes[0].m_dMinimum;
					m_rightBarender.m_dValueEnd = m_zoomChart.ViewXY.XAxes[0].m_dMaximum;
				}
			}
			else if (m_bOnlyAutoScaleOnce)
			{
				// The parent's current visible range becomes the overview's full range at this
				// point.
				m_zoomChart.ViewXY.XAxes[0].Minimum = m_chart.ViewXY.XAxes[0].Minimum;
				m_zoomChart.ViewXY.XAxes[0].Maximum = m_chart.ViewXY.XAxes[0].Maximum;
				// Indexing the parent's Y axes by the overview's count relies on InvalidateYAxis
				// having added one overview axis for each parent axis.
				for (int i = 0; i < m_zoomChart.ViewXY.YAxes.Count; i++)
				{
					m_zoomChart.ViewXY.YAxes[i].Maximum = m_chart.ViewXY.YAxes[i].Maximum;
					m_zoomChart.ViewXY.YAxes[i].Minimum = m_chart.ViewXY.YAxes[i].Minimum;
				}
				m_bOnlyAutoScaleOnce = false;
				if (m_zoomChart.ViewXY.Bands.Count > 0)
				{
					m_leftBarender.m_dValueBegin = m_zoomChart.ViewXY.XAxes[0].m_dMinimum;
					m_rightBarender.m_dValueEnd = m_zoomChart.ViewXY.XAxes[0].m_dMaximum;
				}
			}
		}
		/// <summary>
		/// The zoom bar has functions that are meant to be used after the zoombar control is initialized. <para />
		/// DoAutoScale copies the axis ranges of the parent chart to the zoom chart. <para />
		/// Call the method whenever the content has changed and there is a need to rescale the control.
		/// </summary>
		public void DoAutoScale()
		{
			// Re-arms the first-pass branch, so the next InvalidateAutoscale copies the parent's
			// current axis ranges again.
			m_bOnlyAutoScaleOnce = true;
			InvalidateAutoscale();
		}

		/// <summary>
		/// Copies each parent line collection: its Y axis index, a new line style, every segment's
		/// endpoints in a fresh array, and its clip areas.
		/// </summary>
		private void InvalidateLineCollections()
		{
			// Existing copies are cleared first, so re-copying replaces them instead of appending.
			// The point, area, sample block and digital line methods below work the same way.
			if (m_zoomChart.ViewXY.LineCollections.Count > 0)
			{
				m_zoomChart.ViewXY.LineCollections.DisposeAllAndClear();
			}

			for (int i = 0; i < m_chart.ViewXY.LineCollections.Count; i++)
			{
				var lineCollection = new LineCollection(m_zoomChart.ViewXY, m_zoomChart.ViewXY.XAxes[0], m_zoomChart.ViewXY.YAxes[0])
				{
					AllowUserInteraction = false,
					AssignYAxisIndex = m_chart.ViewXY.LineCollections[i].AssignYAxisIndex,
					LineStyle = CreateLineStyle(m_chart.ViewXY.LineCollections[i].LineStyle)
				};
				// The copy gets its own array, filled field by field from the parent's segments.
				SegmentLine[] lines = new SegmentLine[m_chart.ViewXY.LineCollections[i].Lines.Length];
				for (int j = 0; j < m_chart.ViewXY.LineCollections[i].Lines.Length; j++)
				{
					lines[j].AX = m_chart.ViewXY.LineCollections[i].Lines[j].AX;
					lines[j].AY = m_chart.ViewXY.LineCollections[i].Lines[j].AY;
					lines[j].BX = m_chart.ViewXY.LineCollections[i].Lines[j].BX;
					lines[j].BY = m_chart.ViewXY.LineCollections[i].Lines[j].BY;
				}
				lineCollection.Lines = lines;
				// Clip areas are taken from the parent series; most of the rebuild methods do the
				// same.
				lineCollection.SetClipAreas(m_chart.ViewXY.LineCollections[i].GetClipAreas());
				m_zoomChart.ViewXY.LineCollections.Add(lineCollection);
			}
		}

		/// <summary>
		/// Rebuilds the range handles when the counts differ, then appends a copy of each parent
		/// event marker that keeps its symbol and offset, hides its title and takes no user
		/// interaction.
		/// </summary>
		private void InvalidateChartEventMarkers()
		{
			// The overview's count includes the two handles, so after a rebuild it is the parent's
			// count plus two; later calls therefore see a difference and clear and rebuild the
			// handles together with the copies.
			if (m_chart.ViewXY.ChartEventMarkers.Count != m_zoomChart.ViewXY.ChartEventMarkers.Count)
			{
				// The old handles lose their drag handler before they are disposed.
				if (m_rightMarker != null)
				{
					m_rightMarker.DraggedByUser -= onMarkerDraggedByUser;
					m_leftMarker.DraggedByUser -= onMarkerDraggedByUser;
				}
				m_zoomChart.ViewXY.ChartEventMarkers.DisposeAllAndClear();
				// The handles are made before the copies, so they stay the first two event
				// markers.
				InvalidateAutoranging();
			}
			// The overview's first two event markers are its own range handles made by
			// InvalidateAutoranging; every source marker is copied after them.
			for (int i = 0; i < m_chart.ViewXY.ChartEventMarkers.Count; i++)
			{
				// The symbol style is rebuilt by CreatePointStyle; the vertical position, the X
				// binding, the X value and the pixel offset come from the parent marker's fields.
				var eventMarker = new ChartEventMarker(
					m_chart.ViewXY,
					CreatePointStyle(m_chart.ViewXY.ChartEventMarkers[i].m_symbol),
					m_chart.ViewXY.ChartEventMarkers[i].m_enumVertPosition,
					m_chart.ViewXY.ChartEventMarkers[i].m_bBindToXAxis,
					m_zoomChart.ViewXY.XAxes[0],
					m_chart.ViewXY.ChartEventMarkers[i].m_dXValue,
					new EventMarkerTitle()
					{
						Visible = false
					},
					new PointInt()
					{
						X = m_chart.ViewXY.ChartEventMarkers[i].m_offset.X,
						Y = m_chart.ViewXY.ChartEventMarkers[i].m_offset.Y
					}
				)
				{
					AllowUserInteraction = false
				};
				m_zoomChart.ViewXY.ChartEventMarkers.Add(eventMarker);
			}
		}

		/// <summary>
		/// Rebuilds the HighLow copies: limits, colours, Y axis index and styles come from the
		/// parent series, visibility of lines, points and fill comes from the options, and the high
		/// and low points are copied one by one.
		/// </summary>
		private void InvalidateHighlowSeries()
		{
			if (m_zoomChart.ViewXY.HighLowSeries.Count > 0)
			{
				m_zoomChart.ViewXY.HighLowSeries.DisposeAllAndClear();
			}

			for (int i = 0; i < m_chart.ViewXY.HighLowSeries.Count; i++)
			{
				var highlowSeries = new HighLowSeries(m_zoomChart.ViewXY, m_zoomChart.ViewXY.XAxes[0], m_zoomChart.ViewXY.YAxes[0])
				{
					AllowUserInteraction = false,
					ExceedColor = m_chart.ViewXY.HighLowSeries[i].ExceedColor,
					DeceedColor = m_chart.ViewXY.HighLowSeries[i].DeceedColor,
					ExceedLimit = m_chart.ViewXY.HighLowSeries[i].ExceedLimit,
					DeceedLimit = m_chart.ViewXY.HighLowSeries[i].DeceedLimit,
					LineVisible = m_zoomBarOptions.SeriesToUse.HighlowSeries.LineVisible,
					LineVisibleHigh = m_zoomBarOptions.SeriesToUse.HighlowSeries.LineVisible,
					LineVisibleLow = m_zoomBarOptions.SeriesToUse.HighlowSeries.LineVisible,
					AssignYAxisIndex = m_chart.ViewXY.HighLowSeries[i].AssignYAxisIndex,
					PointsVisibleHigh = m_zoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible,
					PointsVisibleLow = m_zoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible,
					PointStyleHigh = CreatePointStyle(m_chart.ViewXY.HighLowSeries[i].PointStyleHigh),
					PointStyleLow = CreatePointStyle(m_chart.ViewXY.HighLowSeries[i].PointStyleLow),
					Fill = new Fill()
					{
						GradientColor = m_zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chart.ViewXY.HighLowSeries[i].Fill.GradientColor : Colors.Transparent,
						GradientFill = m_chart.ViewXY.HighLowSeries[i].Fill.GradientFill,
						Color = m_zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chart.ViewXY.HighLowSeries[i].Fill.Color : Colors.Transparent
					},
					ReverseFill = new Fill()
					{
						GradientColor = m_zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chart.ViewXY.HighLowSeries[i].ReverseFill.GradientColor : Colors.Transparent,
						GradientFill = m_chart.ViewXY.HighLowSeries[i].ReverseFill.GradientFill,
						Color = m_zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chart.ViewXY.HighLowSeries[i].ReverseFill.Color : Colors.Transparent
					},
					LineStyleHigh = CreateLineStyle(m_chart.ViewXY.HighLowSeries[i].LineStyleHigh),
					LineStyleLow = CreateLineStyle(m_chart.ViewXY.HighLowSeries[i].LineStyleLow)
				};
				// The array is sized by PointCount, and Points is read up to that count.
				HighLowSeriesPoint[] data = new HighLowSeriesPoint[m_chart.ViewXY.HighLowSeries[i].PointCount];
				for (int j = 0; j < m_chart.ViewXY.HighLowSeries[i].PointCount; j++)
				{
					data[j].X = m_chart.ViewXY.HighLowSeries[i].Points[j].X;
					data[j].YHigh = m_chart.ViewXY.HighLowSeries[i].Points[j].YHigh;
					data[j].YLow = m_chart.ViewXY.HighLowSeries[i].Points[j].YLow;
				}
				highlowSeries.AddValues(data);
				highlowSeries.SetClipAreas(m_chart.ViewXY.HighLowSeries[i].GetClipAreas());
				m_zoomChart.ViewXY.HighLowSeries.Add(highlowSeries);
			}
		}

		/// <summary>
		/// Rebuilds the area copies the same way: the options drive line, point and fill
		/// visibility, while the styles, Y axis index, gradient type and points come from the
		/// parent.
		/// </summary>
		private void InvalidateAreaSeries()
		{
			if (m_zoomChart.ViewXY.AreaSeries.Count > 0)
			{
				m_zoomChart.ViewXY.AreaSeries.DisposeAllAndClear();
			}

			for (int i = 0; i < m_chart.ViewXY.AreaSeries.Count; i++)
			{
				var areaSeries = new AreaSeries(m_zoomChart.ViewXY, m_zoomChart.ViewXY.XAxes[0], m_zoomChart.ViewXY.YAxes[0])
				{
					AllowUserInteraction = false,
					LineVisible = m_zoomBarOptions.SeriesToUse.AreaSeries.LineVisible,
					PointsVisible = m_zoomBarOptions.SeriesToUse.AreaSeries.PointsVisible,
					AssignYAxisIndex = m_chart.ViewXY.AreaSeries[i].AssignYAxisIndex,
					Fill = new Fill()
					{
						GradientColor = m_zoomBarOptions.SeriesToUse.AreaSeries.FillVisible ? m_chart.ViewXY.AreaSeries[i].Fill.GradientColor : Colors.Transparent,
						Color = m_zoomBarOptions.SeriesToUse.AreaSeries.FillVisible ? m_chart.ViewXY.AreaSeries[i].Fill.Color : Colors.Transparent,
						GradientFill = m_chart.ViewXY.AreaSeries[i].Fill.GradientFill
					},
					LineStyle = CreateLineStyle(m_chart.ViewXY.AreaSeries[i].LineStyle),
					PointStyle = CreatePointStyle(m_chart.ViewXY.AreaSeries[i].PointStyle)
				};
				// Each copy receives its own point array, filled with X and Y from the parent.
				AreaSeriesPoint[] data = new AreaSeriesPoint[m_chart.ViewXY.AreaSeries[i].PointCount];
				for (int j = 0; j < m_chart.ViewXY.AreaSeries[i].PointCount; j++)
				{
					data[j].X = m_chart.ViewXY.AreaSeries[i].Points[j].X;
					data[j].Y = m_chart.ViewXY.AreaSeries[i].Points[j].Y;
				}
				areaSeries.AddValues(data);
				areaSeries.SetClipAreas(m_chart.ViewXY.AreaSeries[i].GetClipAreas());
				m_zoomChart.ViewXY.AreaSeries.Add(areaSeries);
			}
		}

		/// <summary>
		/// Rebuilds the freeform point-line copies; their points go in through the Points property.
		/// </summary>
		private void InvalidateFreeformPointlineSeries()
		{
			if (m_zoomChart.ViewXY.FreeformPointLineSeries.Count > 0)
			{
				m_zoomChart.ViewXY.FreeformPointLineSeries.DisposeAllAndClear();
			}

			for (int i = 0; i < m_chart.ViewXY.FreeformPointLineSeries.Count; i++)
			{
				var freeformPointLineSeries = new FreeformPointLineSeries(m_zoomChart.ViewXY, m_zoomChart.ViewXY.XAxes[0], m_zoomChart.ViewXY.YAxes[0])
				{
					AllowUserInteraction = false,
					LineVisible = m_zoomBarOptions.SeriesToUse.FreeformPointlineSeries.LineVisible,
					PointsVisible = m_zoomBarOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible,
					AssignYAxisIndex = m_chart.ViewXY.FreeformPointLineSeries[i].AssignYAxisIndex,
					LineStyle = CreateLineStyle(m_chart.ViewXY.FreeformPointLineSeries[i].LineStyle),
					PointStyle = CreatePointStyle(m_chart.ViewXY.FreeformPointLineSeries[i].PointStyle)
				};
				SeriesPoint[] data = new SeriesPoint[m_chart.ViewXY.FreeformPointLineSeries[i].PointCount];
				for (int j = 0; j < m_chart.ViewXY.FreeformPointLineSeries[i].PointCount; j++)
				{
					data[j].X = m_chart.ViewXY.FreeformPointLineSeries[i].Points[j].X;
					data[j].Y = m_chart.ViewXY.FreeformPointLineSeries[i].Points[j].Y;
				}
				freeformPointLineSeries.Points = data;
				freeformPointLineSeries.SetClipAreas(m_chart.ViewXY.FreeformPointLineSeries[i].GetClipAreas());
				m_zoomChart.ViewXY.FreeformPointLineSeries.Add(freeformPointLineSeries);
			}
		}

		/// <summary>
		/// Builds a new point style from the other style's stored fields, so the copy's style is a
		/// separate object from the parent's.
		/// </summary>
		private PointShapeStyle CreatePointStyle(PointShapeStyle other)
		{
			var newPointstyle = new PointShapeStyle()
			{
				Shape = other.m_enumShape,
				Width = other.m_dWidth,
				Height = other.m_dHeight,
				Color1 = other.m_color1UI,
				Color2 = other.m_color2UI,
				Color3 = other.m_color3UI,
				GradientFill = other.m_enumGradientFill,
				LinearGradientDirection = other.m_enumLinearGradientDirection,
				Angle = other.m_dAngle,
				Antialiasing = other.m_bAntialiasing,
				BodyThickness = other.m_dBodyThickness,
				BorderColor = other.m_colorBorderUI,
				BorderWidth = other.m_dBorderWidth,
			};
			return newPointstyle;
		}

		/// <summary>
		/// Same for line styles: colour, antialiasing, pattern, pattern scale and width.
		/// </summary>
		private ElvaRo.WPF.Charting.LineStyle CreateLineStyle(ElvaRo.WPF.Charting.LineStyle other)
		{
			ElvaRo.WPF.Charting.LineStyle newLinestyle = new ElvaRo.WPF.Charting.LineStyle()
			{
				Color = other.m_colorUI,
				AntiAliasing = other.m_enumAntiAliasing,
				Pattern = other.m_enumPattern,
				PatternScale = other.m_iPatternScale,
				Width = other.m_dWidth
			};
			return newLinestyle;
		}

		/// <summary>
		/// Rebuilds the point-line copies the same way as the freeform variant above.
		/// </summary>
		private void InvalidatePointlineSeries()
		{
			if (m_zoomChart.ViewXY.PointLineSeries.Count > 0)
			{
				m_zoomChart.ViewXY.PointLineSeries.DisposeAllAndClear();
			}

			for (int i = 0; i < m_chart.ViewXY.PointLineSeries.Count; i++)
			{
				var pointlineSeries = new PointLineSeries(m_zoomChart.ViewXY, m_zoomChart.ViewXY.XAxes[0], m_zoomChart.ViewXY.YAxes[0])
				{
					AllowUserInteraction = false,
					LineVisible = m_zoomBarOptions.SeriesToUse.PointlineSeries.LineVisible,
					PointsVisible = m_zoomBarOptions.SeriesToUse.PointlineSeries.PointsVisible,
					AssignYAxisIndex = m_chart.ViewXY.PointLineSeries[i].AssignYAxisIndex,
					PointStyle = CreatePointStyle(m_chart.ViewXY.PointLineSeries[i].PointStyle),
					LineStyle = CreateLineStyle(m_chart.ViewXY.PointLineSeries[i].LineStyle)
				};
				SeriesPoint[] data = new SeriesPoint[m_chart.ViewXY.PointLineSeries[i].PointCount];
				for (int j = 0; j < m_chart.ViewXY.PointLineSeries[i].PointCount; j++)
				{
					data[j].X = m_chart.ViewXY.PointLineSeries[i].Points[j].X;
					data[j].Y = m_chart.ViewXY.PointLineSeries[i].Points[j].Y;
				}
				pointlineSeries.Points = data;
				pointlineSeries.SetClipAreas(m_chart.ViewXY.PointLineSeries[i].GetClipAreas());
				m_zoomChart.ViewXY.PointLineSeries.Add(pointlineSeries);
			}
		}

		/// <summary>
		/// Rebuilds the sample block copies on the Y axis the parent series is assigned to, reading
		/// each sample by index.
		/// </summary>
		private void InvalidateSampleDataBlockSeries()
		{
			if (m_zoomChart.ViewXY.SampleDataBlockSeries.Count > 0)
			{
				m_zoomChart.ViewXY.SampleDataBlockSeries.DisposeAllAndClear();
			}

			for (int i = 0; i < m_chart.ViewXY.SampleDataBlockSeries.Count; i++)
			{
				// The parent's Y axis index must exist in the overview; InvalidateYAxis mirrors
				// one axis for each parent axis.
				var sampleDataBlockSeries = new SampleDataBlockSeries(m_zoomChart.ViewXY, m_zoomChart.ViewXY.XAxes[0], m_zoomChart.ViewXY.YAxes[m_chart.ViewXY.SampleDataBlockSeries[i].m_iAssignYAxisIndex])
				{
					AllowUserInteraction = false,
					AssignYAxisIndex = m_chart.ViewXY.SampleDataBlockSeries[i].AssignYAxisIndex,
					SamplingFrequency = m_chart.ViewXY.SampleDataBlockSeries[i].SamplingFrequency,
					Color = m_chart.ViewXY.SampleDataBlockSeries[i].Color,
					Width = m_chart.ViewXY.SampleDataBlockSeries[i].Width
				};
				// ActualPointCount bounds the read, and GetSampleAtIndex supplies each value.
				int nrOfSamples = m_chart.ViewXY.SampleDataBlockSeries[i].ActualPointCount();
				float[] samples = new float[nrOfSamples];
				for (int j = 0; j < nrOfSamples; j++)
				{
					samples[j] = m_chart.ViewXY.SampleDataBlockSeries[i].GetSampleAtIndex(j);
				}
				sampleDataBlockSeries.AddSamples(samples, false);
				sampleDataBlockSeries.SetClipAreas(m_chart.ViewXY.SampleDataBlockSeries[i].GetClipAreas());
				m_zoomChart.ViewXY.SampleDataBlockSeries.Add(sampleDataBlockSeries);
			}
		}

		/// <summary>
		/// Rebuilds the digital line copies by repacking the parent's bits into 32-bit words,
		/// lowest bit first: sample j goes to bit j % 32 of word j / 32.
		/// </summary>
		private void InvalidateDigitalLineSeries()
		{
			if (m_zoomChart.ViewXY.DigitalLineSeries.Count > 0)
			{
				m_zoomChart.ViewXY.DigitalLineSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < m_chart.ViewXY.DigitalLineSeries.Count; i++)
			{
				var digitalLineSeries = new DigitalLineSeries(m_zoomChart.ViewXY, m_zoomChart.ViewXY.XAxes[0], m_zoomChart.ViewXY.YAxes[m_chart.ViewXY.DigitalLineSeries[i].m_iAssignYAxisIndex])
				{
					AllowUserInteraction = false,
					AssignYAxisIndex = m_chart.ViewXY.DigitalLineSeries[i].AssignYAxisIndex,
					SamplingFrequency = m_chart.ViewXY.DigitalLineSeries[i].SamplingFrequency,
					Color = m_chart.ViewXY.DigitalLineSeries[i].Color,
					Width = m_chart.ViewXY.DigitalLineSeries[i].Width
				};
				long nSamples = m_chart.ViewXY.DigitalLineSeries[i].BitCount;
				// Only whole words are stored: with 70 bits the array holds 2 words, and bits 64
				// to 69 stay in uintValue, which is not written out.
				uint[] dwords = new uint[nSamples / 32];
				int bitCounter = 0;
				uint uintValue = 0;
				int uintsCounter = 0;
				for (long j = 0; j < nSamples; j++)
				{
					// For example, samples true, false, true at bits 0 to 2 give a uintValue of
					// binary 101, which is 5, so far.
					if (m_chart.ViewXY.DigitalLineSeries[i].GetSampleAtIndex(j))
						uintValue |= (uint)1 << bitCounter;
					// After 32 bits the word is stored, and the counters restart for the next
					// word.
					if (++bitCounter == 32)
					{
						bitCounter = 0;
						dwords[uintsCounter++] = uintValue;
						uintValue = 0;
					}
				}
				digitalLineSeries.AddBits( dwords, false);
				digitalLineSeries.SetClipAreas(m_chart.ViewXY.DigitalLineSeries[i].GetClipAreas());
				m_zoomChart.ViewXY.DigitalLineSeries.Add(digitalLineSeries);
			}
		}

		/// <summary>
		/// Appends samples to the overview copy at index. If the parent's count of this series kind
		/// differs, every copy of the kind is rebuilt from the parent first; an index past the
		/// copies is ignored, and autoscaling runs only when AutoScaleForDataAdding is set. The
		/// other AddDataTo methods follow the same steps for their kinds.
		/// </summary>
		public void AddDataToSampleDataBlockSeries(int index, float[] data)
		{
			if (m_chart.ViewXY.SampleDataBlockSeries.Count != m_zoomChart.ViewXY.SampleDataBlockSeries.Count)
			{
				Invalidate(InvalidateSeries.SampleDataBlockSeries);
			}
			if (m_zoomChart.ViewXY.SampleDataBlockSeries.Count > index)
			{
				m_zoomChart.ViewXY.SampleDataBlockSeries[index].AddSamples(data, false);
				if (m_zoomBarOptions.AutoScaleForDataAdding)
				{
					InvalidateAutoscale();
				}
			}
		}

		/// <summary>
		/// Point-line variant, appending through AddPoints.
		/// </summary>
		public void AddDataToPointLineSeries(int index, SeriesPoint[] data)
		{
			if (m_chart.ViewXY.PointLineSeries.Count != m_zoomChart.ViewXY.PointLineSeries.Count)
			{
				Invalidate(InvalidateSeries.PointlineSeries);
			}
			if (m_zoomChart.ViewXY.PointLineSeries.Count > index)
			{
				m_zoomChart.ViewXY.PointLineSeries[index].AddPoints(data, false);
				if (m_zoomBarOptions.AutoScaleForDataAdding)
				{
					InvalidateAutoscale();
				}
			}
		}

		/// <summary>
		/// Freeform variant taking separate X and Y arrays.
		/// </summary>
		public void AddDataToFreeformPointLineSeries(int index, double[] dataX, double[] dataY)
		{
			if (m_chart.ViewXY.FreeformPointLineSeries.Count != m_zoomChart.ViewXY.FreeformPointLineSeries.Count)
			{
				Invalidate(InvalidateSeries.FreeformPointlineSeries);
			}
			if (m_zoomChart.ViewXY.FreeformPointLineSeries.Count > index)
			{
				m_zoomChart.ViewXY.FreeformPointLineSeries[index].AddPoints(dataX, dataY, false);
				if (m_zoomBarOptions.AutoScaleForDataAdding)
				{
					InvalidateAutoscale();
				}
			}
		}

		public void AddDataToAreaSeries(int index, AreaSeriesPoint[] data)
		{
			if (m_chart.ViewXY.AreaSeries.Count != m_zoomChart.ViewXY.AreaSeries.Count)
			{
				Invalidate(InvalidateSeries.AreaSeries);
			}
			if (m_zoomChart.ViewXY.AreaSeries.Count > index)
			{
				// Area copies take new points through m_ioAddPointsToArray.
				m_zoomChart.ViewXY.AreaSeries[index].m_ioAddPointsToArray(data, false);
				if (m_zoomBarOptions.AutoScaleForDataAdding)
				{
					InvalidateAutoscale();
				}
			}
		}

		public void AddDataToHighLowSeries(int index, HighLowSeriesPoint[] data)
		{
			if (m_chart.ViewXY.HighLowSeries.Count != m_zoomChart.ViewXY.HighLowSeries.Count)
			{
				Invalidate(InvalidateSeries.HighlowSeries);
			}
			if (m_zoomChart.ViewXY.HighLowSeries.Count > index)
			{
				m_zoomChart.ViewXY.HighLowSeries[index].AddValues(data, false);
				if (m_zoomBarOptions.AutoScaleForDataAdding)
				{
					InvalidateAutoscale();
				}
			}
		}

		/// <summary>
		/// Adds the caller's marker object itself to the overview, not a copy, and with no index
		/// check; the counts are reconciled first.
		/// </summary>
		public void AddDataToChartEventMarkers(ChartEventMarker data)
		{
			if (m_chart.ViewXY.ChartEventMarkers.Count != m_zoomChart.ViewXY.ChartEventMarkers.Count)
			{
				Invalidate(InvalidateSeries.ChartEventMarker);
			}
			m_zoomChart.ViewXY.ChartEventMarkers.Add(data);
			if (m_zoomBarOptions.AutoScaleForDataAdding)
			{
				InvalidateAutoscale();
			}
		}

		public void AddDataToLineCollections(int index, SegmentLine[] data)
		{
			if (m_chart.ViewXY.LineCollections.Count != m_zoomChart.ViewXY.LineCollections.Count)
			{
				Invalidate(InvalidateSeries.LineCollections);
			}
			if (m_zoomChart.ViewXY.LineCollections.Count > index)
			{
				// Builds a new array with the old segments first and the new ones after: 3
				// existing plus 2 new gives 5, with the new segments at indices 3 and 4.
				int nLines = m_zoomChart.ViewXY.LineCollections[index].Lines.Length;
				SegmentLine[] newSegLineArray = new SegmentLine[nLines + data.Length];
				for (int i = 0; i < nLines; i++)
				{
					newSegLineArray[i] = m_zoomChart.ViewXY.LineCollections[index].Lines[i];
				}
				for (int i = 0; i < data.Length; i++)
				{
					newSegLineArray[nLines + i] = data[i];
				}
				m_zoomChart.ViewXY.LineCollections[index].Lines = newSegLineArray;
				if (m_zoomBarOptions.AutoScaleForDataAdding)
				{
					InvalidateAutoscale();
				}
			}
		}

		public void AddDataToSampleDataSeries(int index, float[] data)
		{
			if (m_chart.ViewXY.SampleDataSeries.Count != m_zoomChart.ViewXY.SampleDataSeries.Count)
			{
				Invalidate(InvalidateSeries.SampleDataSeries);
			}
			if (m_zoomChart.ViewXY.SampleDataSeries.Count > index)
			{
				m_zoomChart.ViewXY.SampleDataSeries[index].AddSamples(data, false);
				if (m_zoomBarOptions.AutoScaleForDataAdding)
				{
					InvalidateAutoscale();
				}
			}
		}

		/// <summary>
		/// Overwrites single-precision samples in place starting at FirstIndex: a FirstIndex of 10
		/// with 3 values writes indices 10 to 12, so that range must lie inside SamplesSingle.
		/// </summary>
		public void UpdateDataToSampleDataSeries(int index, float[] data, int FirstIndex)
		{
			if (m_chart.ViewXY.SampleDataSeries.Count != m_zoomChart.ViewXY.SampleDataSeries.Count)
			{
				Invalidate(InvalidateSeries.SampleDataSeries);
			}
			if (m_zoomChart.ViewXY.SampleDataSeries.Count > index)
			{
				for (int i = 0; i < data.Length; i++)
				{
					m_zoomChart.ViewXY.SampleDataSeries[index].SamplesSingle[FirstIndex + i] = data[i];
				}
				if (m_zoomBarOptions.AutoScaleForDataAdding)
				{
					InvalidateAutoscale();
				}
			}
		}

		/// <summary>
		/// Double-precision counterpart that writes SamplesDouble.
		/// </summary>
		public void UpdateDataToSampleDataSeries(int index, double[] data, int FirstIndex)
		{
			if (m_chart.ViewXY.SampleDataSeries.Count != m_zoomChart.ViewXY.SampleDataSeries.Count)
			{
				Invalidate(InvalidateSeries.SampleDataSeries);
			}
			if (m_zoomChart.ViewXY.SampleDataSeries.Count > index)
			{
				for (int i = 0; i < data.Length; i++)
				{
					m_zoomChart.ViewXY.SampleDataSeries[index].SamplesDouble[FirstIndex + i] = data[i];
				}
				if (m_zoomBarOptions.AutoScaleForDataAdding)
				{
					InvalidateAutoscale();
				}
			}
		}

		public void AddDataToSampleDataSeries(int index, double[] data)
		{
			if (m_chart.ViewXY.SampleDataSeries.Count != m_zoomChart.ViewXY.SampleDataSeries.Count)
			{
				Invalidate(InvalidateSeries.SampleDataSeries);
			}
			if (m_zoomChart.ViewXY.SampleDataSeries.Count > index)
			{
				m_zoomChart.ViewXY.SampleDataSeries[index].AddSamples(data, false);
				if (m_zoomBarOptions.AutoScaleForDataAdding)
				{
					InvalidateAutoscale();
				}
			}
		}

		/// <summary>
		/// The lite variants take an n-by-2 array of points.
		/// </summary>
		public void AddDataToLiteLineSeries(int index, double[,] data)
		{
			if (m_chart.ViewXY.LiteLineSeries.Count != m_zoomChart.ViewXY.LiteLineSeries.Count)
			{
				Invalidate(InvalidateSeries.LiteLineSeries);
			}
			if (m_zoomChart.ViewXY.LiteLineSeries.Count > index)
			{
				m_zoomChart.ViewXY.LiteLineSeries[index].AddPoints(data, false);
				if (m_zoomBarOptions.AutoScaleForDataAdding)
				{
					InvalidateAutoscale();
				}
			}
		}

		public void AddDataToLiteFreeFormLineSeries(int index, double[,] data)
		{
			if (m_chart.ViewXY.LiteFreeformLineSeries.Count != m_zoomChart.ViewXY.LiteFreeformLineSeries.Count)
			{
				Invalidate(InvalidateSeries.LiteFreeFormLineSeries);
			}
			if (m_zoomChart.ViewXY.LiteFreeformLineSeries.Count > index)
			{
				m_zoomChart.ViewXY.LiteFreeformLineSeries[index].AddPoints(data, false);
				if (m_zoomBarOptions.AutoScaleForDataAdding)
				{
					InvalidateAutoscale();
				}
			}
		}

		public void AddDataToStockSeries(int index, StockSeriesData[] data)
		{
			if (m_chart.ViewXY.StockSeries.Count != m_zoomChart.ViewXY.StockSeries.Count)
			{
				Invalidate(InvalidateSeries.StockSeries);
			}
			if (m_zoomChart.ViewXY.StockSeries.Count > index)
			{
				m_zoomChart.ViewXY.StockSeries[index].AddPoints(data, false);
				if (m_zoomBarOptions.AutoScaleForDataAdding)
				{
					InvalidateAutoscale();
				}
			}
		}

		/// <summary>
		/// Bar copies take a single value with its label text.
		/// </summary>
		public void AddDataToBarSeries(int index, double xval, double yval, string text)
		{
			if (m_chart.ViewXY.BarSeries.Count != m_zoomChart.ViewXY.BarSeries.Count)
			{
				Invalidate(InvalidateSeries.BarSeries);
			}
			if (m_zoomChart.ViewXY.BarSeries.Count > index)
			{
				m_zoomChart.ViewXY.BarSeries[index].AddValue(xval, yval, text, false);
				if (m_zoomBarOptions.AutoScaleForDataAdding)
				{
					InvalidateAutoscale();
				}
			}
		}

		/// <summary>
		/// Unlike the other AddDataTo methods, this one runs autoscaling even when index is past
		/// the copies.
		/// </summary>
		public void AddDataToDigitalLineSeries(int index, uint[] data)
		{
			if (m_chart.ViewXY.DigitalLineSeries.Count != m_zoomChart.ViewXY.DigitalLineSeries.Count)
			{
				Invalidate(InvalidateSeries.DigitallineSeries);
			}
			if (m_zoomChart.ViewXY.DigitalLineSeries.Count > index)
			{
				m_zoomChart.ViewXY.DigitalLineSeries[index].AddBits(data, false);
			}
			if (m_zoomBarOptions.AutoScaleForDataAdding)
			{
				InvalidateAutoscale();
			}
		}

		/// <summary>
		/// Wheel zoom on the overview. The step is the overview's X span divided by Zoomlevel: an
		/// axis of 0..100 with a Zoomlevel of 10 gives a step of 10. Wheel forward narrows the
		/// visible range by one step on each side, so 20..80 becomes 30..70, but only while the
		/// narrowed start stays below the narrowed end; 40..55 stays as it is because 50 is not
		/// below 45. Wheel back widens by one step on each side, so 20..80 becomes 10..90, with no
		/// such check.
		/// </summary>
		private void OnChartPreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			m_chart.BeginUpdate();
			m_zoomChart.BeginUpdate();
			if (e.Delta > 0 && m_leftBarender.m_dValueEnd + (m_zoomChart.ViewXY.XAxes[0].m_dMaximum - m_zoomChart.ViewXY.XAxes[0].m_dMinimum) / m_zoomBarOptions.Zoomlevel <
				m_rightBarender.m_dValueBegin - (m_zoomChart.ViewXY.XAxes[0].m_dMaximum - m_zoomChart.ViewXY.XAxes[0].m_dMinimum) / m_zoomBarOptions.Zoomlevel)
			{
				m_leftBarender.ValueEnd = m_leftBarender.ValueEnd + (m_zoomChart.ViewXY.XAxes[0].m_dMaximum - m_zoomChart.ViewXY.XAxes[0].m_dMinimum) / m_zoomBarOptions.Zoomlevel;
				// The outer band edges are pinned to the overview's axis limits on every wheel
				// step.
				m_leftBarender.ValueBegin = m_zoomChart.ViewXY.XAxes[0].m_dMinimum;
				m_rightBarender.ValueBegin = m_rightBarender.ValueBegin - (m_zoomChart.ViewXY.XAxes[0].m_dMaximum - m_zoomChart.ViewXY.XAxes[0].m_dMinimum) / m_zoomBarOptions.Zoomlevel;
				m_rightBarender.ValueEnd = m_zoomChart.ViewXY.XAxes[0].m_dMaximum;
				// The rectangle, both shades and the free band all take the new X span.
				if (m_annotationDraggable != null)
				{
					m_annotationDraggable.AxisValuesBoundaries.m_dXMin = m_leftBarender.m_dValueEnd;
					m_annotationDraggable.AxisValuesBoundaries.m_dXMax = m_rightBarender.m_dValueBegin;
				}
				if (m_annotationLower != null)
				{
					m_annotationLower.AxisValuesBoundaries.m_dXMin = m_leftBarender.m_dValueEnd;
					m_annotationLower.AxisValuesBoundaries.m_dXMax = m_rightBarender.m_dValueBegin;
				}
				if (m_annotationUpper != null)
				{
					m_annotationUpper.AxisValuesBoundaries.m_dXMin = m_leftBarender.m_dValueEnd;
					m_annotationUpper.AxisValuesBoundaries.m_dXMax = m_rightBarender.m_dValueBegin;
				}
				if (m_freemovingBarender != null)
				{
					m_freemovingBarender.m_dValueBegin = m_leftBarender.m_dValueEnd;
					m_freemovingBarender.m_dValueEnd = m_rightBarender.m_dValueBegin;
				}
				// The parent's range is written with the echo handler detached, so
				// XAxis1_RangeChanged does not move the bands a second time.
				m_chart.ViewXY.XAxes[0].RangeChanged -= XAxis1_RangeChanged;
				m_chart.ViewXY.XAxes[0].SetRange(m_leftBarender.ValueEnd, m_rightBarender.ValueBegin);
				m_chart.ViewXY.XAxes[0].RangeChanged += XAxis1_RangeChanged;
				// The handle positions and label text are written straight into fields, and
				// EndUpdate then shows them.
				if (m_zoomChart.ViewXY.ChartEventMarkers.Count > 0)
				{
					m_rightMarker.m_dXValue = m_leftBarender.m_dValueEnd;
					m_leftMarker.m_dXValue = m_rightBarender.m_dValueBegin;
					if (m_zoomChart.ViewXY.XAxes[0].m_valueType != AxisValueType.DateTime &&
						m_zoomChart.ViewXY.XAxes[0].m_valueType != AxisValueType.Time)
					{
						m_rightMarker.m_label.m_strTitleText = m_leftBarender.m_dValueEnd.ToString(m_chart.ViewXY.XAxes[0].GetLabelsFormat());
						m_leftMarker.m_label.m_strTitleText = m_rightBarender.m_dValueBegin.ToString(m_chart.ViewXY.XAxes[0].GetLabelsFormat());
					}
					else
					{
						m_rightMarker.m_label.m_strTitleText = m_zoomChart.ViewXY.XAxes[0].AxisValueToDateTime(m_leftBarender.ValueEnd).ToString();
						m_leftMarker.m_label.m_strTitleText = m_zoomChart.ViewXY.XAxes[0].AxisValueToDateTime(m_rightBarender.ValueBegin).ToString();
					}
				}
			}
			else if (e.Delta < 0)
			{
				// Widening moves each inner edge outwards by one step.
				m_leftBarender.ValueEnd = m_leftBarender.ValueEnd - (m_zoomChart.ViewXY.XAxes[0].m_dMaximum - m_zoomChart.ViewXY.XAxes[0].m_dMinimum) / m_zoomBarOptions.Zoomlevel;
				m_rightBarender.ValueBegin = m_rightBarender.ValueBegin + (m_zoomChart.ViewXY.XAxes[0].m_dMaximum - m_zoomChart.ViewXY.XAxes[0].m_dMinimum) / m_zoomBarOptions.Zoomlevel;
				m_rightBarender.ValueEnd = m_zoomChart.ViewXY.XAxes[0].m_dMaximum;
				m_leftBarender.ValueBegin = m_zoomChart.ViewXY.XAxes[0].m_dMinimum;
				if (m_annotationDraggable != null)
				{
					m_annotationDraggable.AxisValuesBoundaries.m_dXMin = m_leftBarender.m_dValueEnd;
					m_annotationDraggable.AxisValuesBoundaries.m_dXMax = m_rightBarender.m_dValueBegin;
				}
				if (m_annotationLower != null)
				{
					m_annotationLower.AxisValuesBoundaries.m_dXMin = m_leftBarender.m_dValueEnd;
					m_annotationLower.AxisValuesBoundaries.m_dXMax = m_rightBarender.m_dValueBegin;
				}
				if (m_annotationUpper != null)
				{
					m_annotationUpper.AxisValuesBoundaries.m_dXMin = m_leftBarender.m_dValueEnd;
					m_annotationUpper.AxisValuesBoundaries.m_dXMax = m_rightBarender.m_dValueBegin;
				}
				if (m_freemovingBarender != null)
				{
					m_freemovingBarender.m_dValueBegin = m_leftBarender.m_dValueEnd;
					m_freemovingBarender.m_dValueEnd = m_rightBarender.m_dValueBegin;
				}
				m_chart.ViewXY.XAxes[0].RangeChanged -= XAxis1_RangeChanged;
				m_chart.ViewXY.XAxes[0].SetRange(m_leftBarender.ValueEnd, m_rightBarender.ValueBegin);
				m_chart.ViewXY.XAxes[0].RangeChanged += XAxis1_RangeChanged;
				if (m_zoomChart.ViewXY.ChartEventMarkers.Count > 0)
				{
					m_rightMarker.m_dXValue = m_leftBarender.m_dValueEnd;
					m_leftMarker.m_dXValue = m_rightBarender.m_dValueBegin;
					if (m_zoomChart.ViewXY.XAxes[0].m_valueType != AxisValueType.DateTime &&
						m_zoomChart.ViewXY.XAxes[0].m_valueType != AxisValueType.Time)
					{
						m_rightMarker.m_label.m_strTitleText = m_leftBarender.m_dValueEnd.ToString(m_chart.ViewXY.XAxes[0].GetLabelsFormat());
						m_leftMarker.m_label.m_strTitleText = m_rightBarender.m_dValueBegin.ToString(m_chart.ViewXY.XAxes[0].GetLabelsFormat());
					}
					else
					{
						m_rightMarker.m_label.m_strTitleText = m_zoomChart.ViewXY.XAxes[0].AxisValueToDateTime(m_leftBarender.ValueEnd).ToString();
						m_leftMarker.m_label.m_strTitleText = m_zoomChart.ViewXY.XAxes[0].AxisValueToDateTime(m_rightBarender.ValueBegin).ToString();
					}
				}
			}
			m_zoomChart.EndUpdate();
			m_chart.EndUpdate();
		}

		/// <summary>
		/// Loads the handle image: the first embedded resource whose name contains "png", decoded
		/// into a GDI+ bitmap.
		/// </summary>
		private System.Drawing.Image GetResx()
		{
			Assembly _assembly = Assembly.GetExecutingAssembly();
			string _imageResourceName = "";
			foreach (string resourceName in _assembly.GetManifestResourceNames())
			{
				if (resourceName.Contains("png"))
				{
					_imageResourceName = resourceName;
					break;
				}
			}
			using (var _imageStream = _assembly.GetManifestResourceStream(_imageResourceName))
			{
				return new System.Drawing.Bitmap(_imageStream);
			}
		}

		/// <summary>
		/// BeginUpdate and EndUpdate batch changes to the overview chart only; the parent needs its
		/// own pair.
		/// </summary>
		public void BeginUpdate()
		{
			m_zoomChart.BeginUpdate();
		}

		public void EndUpdate()
		{
			m_zoomChart.EndUpdate();
		}

		/// <summary>
		/// Moves the overview's range objects to a new visible X range. maxi becomes the left
		/// band's end and the start handle's position, and mini becomes the right band's begin and
		/// the end handle's position; every caller passes the range start first and the end second.
		/// The outer band edges go to the overview's axis limits, the free band and the rectangle
		/// take the span, and the rectangle's Y range is copied from the parent once.
		/// </summary>
		private void DoAutoRange(double maxi, double mini, bool resetYRange = false)
		{
			// Nothing happens until Initialize has added the bands.
			if (m_zoomChart != null && m_zoomChart.ViewXY.Bands.Count > 0)
			{
				m_zoomChart.BeginUpdate();
				m_leftBarender.m_dValueEnd = maxi;
				m_leftBarender.m_dValueBegin = m_zoomChart.ViewXY.XAxes[0].m_dMinimum;
				m_rightBarender.m_dValueBegin = mini;
				m_rightBarender.m_dValueEnd = m_zoomChart.ViewXY.XAxes[0].m_dMaximum;
				if (m_freemovingBarender != null)
				{
					m_freemovingBarender.m_dValueBegin = m_leftBarender.m_dValueEnd;
					m_freemovingBarender.m_dValueEnd = m_rightBarender.m_dValueBegin;
				}
				// For example, a visible range of 20..80 on an axis of 0..100 gives the left band
				// 0..20, the right band 80..100, and handles at 20 and 80.
				m_rightMarker.m_dXValue = maxi;
				m_leftMarker.m_dXValue = mini;
				if (m_zoomChart.ViewXY.XAxes[0].ValueType != AxisValueType.DateTime &&
					m_zoomChart.ViewXY.XAxes[0].ValueType != AxisValueType.Time)
				{
					m_rightMarker.m_label.m_strTitleText = maxi.ToString(m_chart.ViewXY.XAxes[0].GetLabelsFormat());
					m_leftMarker.m_label.m_strTitleText = mini.ToString(m_chart.ViewXY.XAxes[0].GetLabelsFormat());
				}
				else
				{
					m_rightMarker.m_label.m_strTitleText = m_zoomChart.ViewXY.XAxes[0].AxisValueToDateTime(maxi).ToString();
					m_leftMarker.m_label.m_strTitleText = m_zoomChart.ViewXY.XAxes[0].AxisValueToDateTime(mini).ToString();
				}
				if (m_annotationDraggable != null)
				{
					m_annotationDraggable.AxisValuesBoundaries.m_dXMin = maxi;
					m_annotationDraggable.AxisValuesBoundaries.m_dXMax = mini;
					// Only the first call sets Y from the parent; after that, YAxis1_RangeChanged
					// and dragging set it.
					if (m_bSetInitialYRange)
					{
						m_annotationDraggable.AxisValuesBoundaries.m_dYMax = m_chart.ViewXY.YAxes[0].m_dMaximum;
						m_annotationDraggable.AxisValuesBoundaries.m_dYMin = m_chart.ViewXY.YAxes[0].m_dMinimum;
						m_bSetInitialYRange = false;
					}
				}

				InvalidateAnnotations();
				m_zoomChart.EndUpdate();
			}
		}


		/// <summary>
		/// Fits the upper and lower shades around Annotations[0], the draggable rectangle: the
		/// upper shade runs from its top to the axis maximum, the lower one from the axis minimum
		/// to its bottom, and both span its X range. For example, an axis of 0..100 with the
		/// rectangle at Y 30..60 gives an upper shade of 60..100 and a lower one of 0..30.
		/// </summary>
		internal void InvalidateAnnotations()
		{
			m_zoomChart.BeginUpdate();
			// Skipped when the overview has several Y axes, since the annotations do not exist
			// then.
			if (m_zoomChart.ViewXY.YAxes.Count == 1)
			{
				m_annotationUpper.AxisValuesBoundaries.m_dYMin = m_zoomChart.ViewXY.Annotations[0].AxisValuesBoundaries.YMax;
				m_annotationUpper.AxisValuesBoundaries.m_dYMax = m_zoomChart.ViewXY.YAxes[0].m_dMaximum;
				m_annotationLower.AxisValuesBoundaries.m_dYMin = m_zoomChart.ViewXY.YAxes[0].m_dMinimum;
				m_annotationLower.AxisValuesBoundaries.m_dYMax = m_zoomChart.ViewXY.Annotations[0].AxisValuesBoundaries.YMin;
				m_annotationUpper.AxisValuesBoundaries.m_dXMin = m_zoomChart.ViewXY.Annotations[0].AxisValuesBoundaries.m_dXMin;
				m_annotationUpper.AxisValuesBoundaries.m_dXMax = m_zoomChart.ViewXY.Annotations[0].AxisValuesBoundaries.m_dXMax;
				m_annotationLower.AxisValuesBoundaries.m_dXMin = m_zoomChart.ViewXY.Annotations[0].AxisValuesBoundaries.m_dXMin;
				m_annotationLower.AxisValuesBoundaries.m_dXMax = m_zoomChart.ViewXY.Annotations[0].AxisValuesBoundaries.m_dXMax;
			}
			m_zoomChart.EndUpdate();
		}

		/// <summary>
		/// Handle drag. A handle that crosses the other one is put back on it, and that drag step
		/// ends there; otherwise the matching inner band edge and the parent's X minimum or maximum
		/// follow, every annotation takes the new X span, and the shades are refitted.
		/// </summary>
		private void onMarkerDraggedByUser(object sender, MouseEventArgs e)
		{
			if ((sender as ChartEventMarker) == m_rightMarker)
			{
				// m_rightMarker marks the start of the range, so it may not pass m_leftMarker,
				// which marks the end.
				if (m_rightMarker.m_dXValue > m_leftMarker.m_dXValue)
				{
					m_rightMarker.m_dXValue = m_leftMarker.m_dXValue;
					return;
				}
			}
			else
			{
				if (m_leftMarker.m_dXValue < m_rightMarker.m_dXValue)
				{
					m_leftMarker.m_dXValue = m_rightMarker.m_dXValue;
					return;
				}
			}
			if (m_zoomChart != null && m_zoomChart.ViewXY.Bands.Count > 0)
			{
				m_zoomChart.BeginUpdate();
				m_chart.BeginUpdate();
				// Moving the start handle sets the parent's minimum only while the handle stays
				// below the right band's begin; the end handle likewise sets the maximum only
				// while it stays above the left band's end.
				if ((sender as ChartEventMarker) == m_rightMarker && (sender as ChartEventMarker).m_dXValue < m_rightBarender.m_dValueBegin)
				{
					m_leftBarender.m_dValueBegin = m_zoomChart.ViewXY.XAxes[0].m_dMinimum;
					m_leftBarender.m_dValueEnd = (sender as ChartEventMarker).XValue;
					m_chart.ViewXY.XAxes[0].Minimum = (sender as ChartEventMarker).XValue;
				}
				else if ((sender as ChartEventMarker) == m_leftMarker && (sender as ChartEventMarker).m_dXValue > m_leftBarender.m_dValueEnd)
				{
					m_rightBarender.m_dValueEnd = m_zoomChart.ViewXY.XAxes[0].m_dMaximum;
					m_rightBarender.m_dValueBegin = (sender as ChartEventMarker).XValue;
					m_chart.ViewXY.XAxes[0].Maximum = (sender as ChartEventMarker).XValue;
				}
				// Every annotation, the shades included, takes the handles' X span before
				// InvalidateAnnotations refits the Y edges.
				for (int i = 0; i < m_zoomChart.ViewXY.Annotations.Count; i++)
				{
					m_zoomChart.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMin = m_rightMarker.XValue;
					m_zoomChart.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMax = m_leftMarker.XValue;
				}
				// The inner band edges are set from the handles again, so they match even when
				// neither branch above ran.
				m_leftBarender.m_dValueEnd = m_rightMarker.XValue;
				m_rightBarender.m_dValueBegin = m_leftMarker.XValue;
				(sender as ChartEventMarker).ResetLocation();
				InvalidateAnnotations();
				m_zoomChart.EndUpdate();
				m_chart.EndUpdate();
			}
		}

		/// <summary>
		/// Band value-change handler. It continues only when the reported begin is not below the
		/// end, so an ordinary change with begin below end returns at once. Otherwise it writes the
		/// parent's X limits as the smaller and the larger of the two values, gives the rectangle
		/// that X span and the parent's Y range, moves the handles and their labels, and refits the
		/// shades.
		/// </summary>
		private void onBarenderScrolledByUser(object sender, ValuesChangedEventArgs e)
		{
			double Minimum = e.NewBeginValue;
			double Maximum = e.NewEndValue;
			if (Minimum < Maximum)
			{
				return;
			}
			if (m_chart != null)
			{
				m_chart.BeginUpdate();
				m_zoomChart.BeginUpdate();
				// The echo handler stays detached until after both EndUpdate calls.
				m_chart.ViewXY.XAxes[0].RangeChanged -= XAxis1_RangeChanged;
				m_chart.ViewXY.XAxes[0].m_dMinimum = Math.Min(Minimum, Maximum);
				m_chart.ViewXY.XAxes[0].m_dMaximum = Math.Max(Minimum, Maximum);
				if (m_annotationDraggable != null)
				{
					m_annotationDraggable.AxisValuesBoundaries.m_dXMin = Math.Min(Minimum, Maximum);
					m_annotationDraggable.AxisValuesBoundaries.m_dXMax = Math.Max(Minimum, Maximum);
					m_annotationDraggable.AxisValuesBoundaries.m_dYMin = m_chart.ViewXY.YAxes[0].m_dMinimum;
					m_annotationDraggable.AxisValuesBoundaries.m_dYMax = m_chart.ViewXY.YAxes[0].m_dMaximum;
				}
				if (m_zoomChart.ViewXY.ChartEventMarkers.Count > 0)
				{
					m_rightMarker.m_dXValue = Minimum;
					m_leftMarker.m_dXValue = Maximum;
					if (m_zoomChart.ViewXY.XAxes[0].ValueType != AxisValueType.DateTime &&
						m_zoomChart.ViewXY.XAxes[0].ValueType != AxisValueType.Time)
					{
						m_rightMarker.m_label.m_strTitleText = Minimum.ToString(m_chart.ViewXY.XAxes[0].GetLabelsFormat());
						m_leftMarker.m_label.m_strTitleText = Maximum.ToString(m_chart.ViewXY.XAxes[0].GetLabelsFormat());
					}
					else
					{
						m_rightMarker.m_label.m_strTitleText = m_zoomChart.ViewXY.XAxes[0].AxisValueToDateTime(Minimum).ToString();
						m_leftMarker.m_label.m_strTitleText = m_zoomChart.ViewXY.XAxes[0].AxisValueToDateTime(Maximum).ToString();
					}
				}
				InvalidateAnnotations();
				m_zoomChart.EndUpdate();
				m_chart.EndUpdate();
				m_chart.ViewXY.XAxes[0].RangeChanged += XAxis1_RangeChanged;
			}
		}

		/// <summary>
		/// Gives callers direct access to the overview chart; UpdateReference replaces that chart.
		/// </summary>
		public LightningChart GetInnerChart()
		{
			return m_zoomChart;
		}

		/// <summary>
		/// A parent X range change moves the overview's range objects. The band ValuesChanged
		/// handlers are detached while DoAutoRange moves the bands, so the move does not turn into
		/// another write to the parent's axis.
		/// </summary>
		private void XAxis1_RangeChanged(object sender, RangeChangedEventArgs e)
		{
			if (m_zoomChart != null && m_zoomChart.ViewXY.Bands.Count > 0)
			{
				m_leftBarender.ValuesChanged -= onBarenderScrolledByUser;
				m_rightBarender.ValuesChanged -= onBarenderScrolledByUser;
				DoAutoRange(e.NewMin, e.NewMax);
				m_leftBarender.ValuesChanged += onBarenderScrolledByUser;
				m_rightBarender.ValuesChanged += onBarenderScrolledByUser;
			}
		}

		/// <summary>
		/// Rebuilds one kind of series copy, or every kind in a fixed order for AllSeries, inside
		/// one overview update, then reruns autoscaling. A value with no case only reruns
		/// autoscaling.
		/// </summary>
		public void Invalidate(InvalidateSeries IS)
		{
			m_zoomChart.BeginUpdate();
			switch (IS)
			{
				case InvalidateSeries.PointlineSeries:
					InvalidatePointlineSeries();
					break;
				case InvalidateSeries.AreaSeries:
					InvalidateAreaSeries();
					break;
				case InvalidateSeries.HighlowSeries:
					InvalidateHighlowSeries();
					break;
				case InvalidateSeries.FreeformPointlineSeries:
					InvalidateFreeformPointlineSeries();
					break;
				case InvalidateSeries.ChartEventMarker:
					InvalidateChartEventMarkers();
					break;
				case InvalidateSeries.LineCollections:
					InvalidateLineCollections();
					break;
				case InvalidateSeries.SampleDataBlockSeries:
					InvalidateSampleDataBlockSeries();
					break;
				case InvalidateSeries.SampleDataSeries:
					InvalidateSampleDataSeries();
					break;
				case InvalidateSeries.StockSeries:
					InvalidateStockSeries();
					break;
				case InvalidateSeries.DigitallineSeries:
					InvalidateDigitalLineSeries();
					break;
				case InvalidateSeries.BarSeries:
					InvalidateBarSeries();
					break;
				case InvalidateSeries.IntensityGridSeries:
					InvalidateIntensityGridSeries();
					break;
				case InvalidateSeries.IntensityMeshSeries:
					InvalidateIntensityMeshSeries();
					break;
				case InvalidateSeries.PolygonSeries:
					InvalidatePolygonSeries();
					break;
				case InvalidateSeries.LiteFreeFormLineSeries:
					InvalidateLiteFreeFormLineSeries();
					break;
				case InvalidateSeries.LiteLineSeries:
					InvalidateLiteLineSeries();
					break;
				case InvalidateSeries.AllSeries:
					InvalidatePointlineSeries();
					InvalidateAreaSeries();
					InvalidateHighlowSeries();
					InvalidateFreeformPointlineSeries();
					InvalidateChartEventMarkers();
					InvalidateLineCollections();
					InvalidateSampleDataBlockSeries();
					InvalidateSampleDataSeries();
					InvalidateStockSeries();
					InvalidateDigitalLineSeries();
					InvalidateBarSeries();
					InvalidateIntensityGridSeries();
					InvalidateIntensityMeshSeries();
					InvalidatePolygonSeries();
					InvalidateLiteFreeFormLineSeries();
					InvalidateLiteLineSeries();
					break;
				default:
					break;
			}
			// Autoscaling runs after every rebuild so that the overview's axes cover the new
			// copies when AutoFitForAllData is on.
			InvalidateAutoscale();
			m_zoomChart.EndUpdate();
		}

		/// <summary>
		/// Rebuilds the LiteLine copies on the parent series' Y axis, with colour, width,
		/// visibility and Y offset, and with the points read by index.
		/// </summary>
		private void InvalidateLiteLineSeries()
		{
			// From here on, clearing depends on the parent's count: when the parent has none of a
			// kind, the old copies of that kind stay in the overview.
			if (m_chart.ViewXY.LiteLineSeries.Count > 0)
			{
				m_zoomChart.ViewXY.LiteLineSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < m_chart.ViewXY.LiteLineSeries.Count; i++)
			{
				var series = new LiteLineSeries(m_zoomChart.ViewXY, m_zoomChart.ViewXY.XAxes[0], m_zoomChart.ViewXY.YAxes[m_chart.ViewXY.LiteLineSeries[i].AssignYAxisIndex])
				{
					Color = m_chart.ViewXY.LiteLineSeries[i].Color,
					Width = m_chart.ViewXY.LiteLineSeries[i].Width,
					Visible = m_chart.ViewXY.LiteLineSeries[i].Visible,
					OffsetY = m_chart.ViewXY.LiteLineSeries[i].OffsetY,
					AllowUserInteraction = false
				};
				// An n-by-2 array holds X in column 0 and Y in column 1.
				double[,] data = new double[m_chart.ViewXY.LiteLineSeries[i].PointCount, 2];
				for (int j = 0; j < m_chart.ViewXY.LiteLineSeries[i].PointCount; j++)
				{
					var point = m_chart.ViewXY.LiteLineSeries[i].GetPointAtIndex(j);
					data[j, 1] = point.Y;
					data[j, 0] = point.X;
				}
				series.AddPoints(data, false);
				m_zoomChart.ViewXY.LiteLineSeries.Add(series);
			}
		}

		/// <summary>
		/// LiteFreeform variant that also copies the point count limit and whether that limit is
		/// enabled.
		/// </summary>
		private void InvalidateLiteFreeFormLineSeries()
		{
			if (m_chart.ViewXY.LiteFreeformLineSeries.Count > 0)
			{
				m_zoomChart.ViewXY.LiteFreeformLineSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < m_chart.ViewXY.LiteFreeformLineSeries.Count; i++)
			{
				var series = new LiteFreeformLineSeries(
					m_zoomChart.ViewXY,
					m_zoomChart.ViewXY.XAxes[0],
					m_zoomChart.ViewXY.YAxes[m_chart.ViewXY.LiteFreeformLineSeries[i].AssignYAxisIndex])
				{
					Color = m_chart.ViewXY.LiteFreeformLineSeries[i].Color,
					Width = m_chart.ViewXY.LiteFreeformLineSeries[i].Width,
					Visible = m_chart.ViewXY.LiteFreeformLineSeries[i].Visible,
					OffsetY = m_chart.ViewXY.LiteFreeformLineSeries[i].OffsetY,
					PointCountLimit = m_chart.ViewXY.LiteFreeformLineSeries[i].PointCountLimit,
					PointCountLimitEnabled = m_chart.ViewXY.LiteFreeformLineSeries[i].PointCountLimitEnabled,
					AllowUserInteraction = false
				};

				double[,] data = new double[m_chart.ViewXY.LiteFreeformLineSeries[i].PointCount, 2];
				for (int j = 0; j < m_chart.ViewXY.LiteFreeformLineSeries[i].PointCount; j++)
				{
					var point = m_chart.ViewXY.LiteFreeformLineSeries[i].GetPointAtIndex(j);
					data[j, 1] = point.Y;
					data[j, 0] = point.X;
				}
				series.AddPoints(data, false);
				m_zoomChart.ViewXY.LiteFreeformLineSeries.Add(series);
			}
		}

		/// <summary>
		/// Polygon copies take the parent's Points value, visibility, antialiasing, Y axis index
		/// and layering, plus a border line style and a fill rebuilt from the parent's fields.
		/// </summary>
		private void InvalidatePolygonSeries()
		{
			if (m_chart.ViewXY.PolygonSeries.Count > 0)
			{
				m_zoomChart.ViewXY.PolygonSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < m_chart.ViewXY.PolygonSeries.Count; i++)
			{
				var series = new PolygonSeries();
				series.AllowUserInteraction = false;
				series.Points = m_chart.ViewXY.PolygonSeries[i].Points;
				series.Visible = m_chart.ViewXY.PolygonSeries[i].Visible;
				series.Antialias = m_chart.ViewXY.PolygonSeries[i].Antialias;
				// The copies always use X axis 0, the overview's only X axis.
				series.AssignXAxisIndex = 0;
				series.AssignYAxisIndex = m_chart.ViewXY.PolygonSeries[i].m_iAssignYAxisIndex;
				series.Behind = m_chart.ViewXY.PolygonSeries[i].Behind;
				series.Border = new LineStyle()
				{
					AntiAliasing = m_chart.ViewXY.PolygonSeries[i].Border.AntiAliasing,
					Color = m_chart.ViewXY.PolygonSeries[i].Border.Color,
					Pattern = m_chart.ViewXY.PolygonSeries[i].Border.m_enumPattern,
					PatternScale = m_chart.ViewXY.PolygonSeries[i].Border.m_iPatternScale,
					Width = m_chart.ViewXY.PolygonSeries[i].Border.Width,
				};
				series.Fill = new Fill()
				{
					Color = m_chart.ViewXY.PolygonSeries[i].Fill.m_colorUI,
					GradientColor = m_chart.ViewXY.PolygonSeries[i].Fill.m_colorGradientUI,
					GradientDirection = m_chart.ViewXY.PolygonSeries[i].Fill.m_dGradientDirection,
					Style = m_chart.ViewXY.PolygonSeries[i].Fill.m_enumStyle,
					GradientFill = m_chart.ViewXY.PolygonSeries[i].Fill.m_enumGradientFillType
				};
				series.IntersectionsAllowed = m_chart.ViewXY.PolygonSeries[i].IntersectionsAllowed;
				m_zoomChart.ViewXY.PolygonSeries.Add(series);
			}
		}

		/// <summary>
		/// Intensity mesh copies drop the wireframe, contours and nodes, take their fill,
		/// interpolation, size and optimisation from the parent, get a palette rebuilt step by
		/// step, and are assigned the parent's Data value, followed by InvalidateData.
		/// </summary>
		private void InvalidateIntensityMeshSeries()
		{
			if (m_chart.ViewXY.IntensityMeshSeries.Count > 0)
			{
				m_zoomChart.ViewXY.IntensityMeshSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < m_chart.ViewXY.IntensityMeshSeries.Count; i++)
			{
				var series = new IntensityMeshSeries(m_zoomChart.ViewXY, m_zoomChart.ViewXY.XAxes[0], m_zoomChart.ViewXY.YAxes[m_chart.ViewXY.IntensityMeshSeries[i].m_iAssignYAxisIndex])
				{
					AllowUserInteraction = false,
					WireframeType = SurfaceWireframeType.None,
					ContourLineType = ContourLineTypeXY.None,
					Fill = m_chart.ViewXY.IntensityMeshSeries[i].Fill,
					FullInterpolation = m_chart.ViewXY.IntensityMeshSeries[i].FullInterpolation,
					ShowNodes = false,
					AssignYAxisIndex = m_chart.ViewXY.IntensityMeshSeries[i].AssignYAxisIndex,
					SizeX = m_chart.ViewXY.IntensityMeshSeries[i].SizeX,
					SizeY = m_chart.ViewXY.IntensityMeshSeries[i].SizeY,
					Optimization = m_chart.ViewXY.IntensityMeshSeries[i].Optimization
				};
				var palette = new ValueRangePalette();
				// Any steps already in the new palette are cleared, so that only the parent's
				// steps follow.
				palette.Steps.DisposeAllAndClear();
				palette.MinValue = m_chart.ViewXY.IntensityMeshSeries[i].ValueRangePalette.MinValue;
				for (int j = 0; j < m_chart.ViewXY.IntensityMeshSeries[i].ValueRangePalette.Steps.Count; j++)
				{
					palette.Steps.Add(new PaletteStep()
					{
						Color = m_chart.ViewXY.IntensityMeshSeries[i].ValueRangePalette.Steps[j].Color,
						MaxValue = m_chart.ViewXY.IntensityMeshSeries[i].ValueRangePalette.Steps[j].MaxValue
					});
				}
				series.ValueRangePalette = palette;
				// The parent's data value is assigned to the copy, and InvalidateData is called
				// after the assignment.
				IntensityPoint[,] data = m_chart.ViewXY.IntensityMeshSeries[i].Data;
				series.Data = data;
				series.InvalidateData();
				series.SetClipAreas(m_chart.ViewXY.IntensityMeshSeries[i].GetClipAreas());
				m_zoomChart.ViewXY.IntensityMeshSeries.Add(series);
			}
		}

		/// <summary>
		/// Intensity grid copies keep the parent's wireframe, node display, X and Y ranges and
		/// pixel rendering, drop contours, and get a rebuilt palette and the parent's data value.
		/// </summary>
		private void InvalidateIntensityGridSeries()
		{
			if (m_chart.ViewXY.IntensityGridSeries.Count > 0)
			{
				m_zoomChart.ViewXY.IntensityGridSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < m_chart.ViewXY.IntensityGridSeries.Count; i++)
			{
				var series = new IntensityGridSeries(
					m_zoomChart.ViewXY,
					m_zoomChart.ViewXY.XAxes[0],
					m_zoomChart.ViewXY.YAxes[m_chart.ViewXY.IntensityGridSeries[i].m_iAssignYAxisIndex])
				{
					AllowUserInteraction = false,
					WireframeType = m_chart.ViewXY.IntensityGridSeries[i].WireframeType,
					ContourLineType = ContourLineTypeXY.None,
					Fill = m_chart.ViewXY.IntensityGridSeries[i].Fill,
					FullInterpolation = m_chart.ViewXY.IntensityGridSeries[i].FullInterpolation,
					ShowNodes = m_chart.ViewXY.IntensityGridSeries[i].ShowNodes,
					AssignYAxisIndex = m_chart.ViewXY.IntensityGridSeries[i].AssignYAxisIndex,
					RangeMaxX = m_chart.ViewXY.IntensityGridSeries[i].RangeMaxX,
					RangeMaxY = m_chart.ViewXY.IntensityGridSeries[i].RangeMaxY,
					RangeMinX = m_chart.ViewXY.IntensityGridSeries[i].RangeMinX,
					RangeMinY = m_chart.ViewXY.IntensityGridSeries[i].RangeMinY,
					SizeX = m_chart.ViewXY.IntensityGridSeries[i].SizeX,
					SizeY = m_chart.ViewXY.IntensityGridSeries[i].SizeY,
					PixelRendering = m_chart.ViewXY.IntensityGridSeries[i].m_bPixelRendering
				};

				var palette = new ValueRangePalette();
				palette.Steps.DisposeAllAndClear();
				palette.MinValue = m_chart.ViewXY.IntensityGridSeries[i].ValueRangePalette.MinValue;
				for (int j = 0; j < m_chart.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps.Count; j++)
				{
					palette.Steps.Add(new PaletteStep()
					{
						Color = m_chart.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps[j].Color,
						MaxValue = m_chart.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps[j].MaxValue
					});
				}
				series.ValueRangePalette = palette;
				IntensityPoint[,] data = m_chart.ViewXY.IntensityGridSeries[i].m_data;
				series.Data = data;
				series.InvalidateData();
				series.SetClipAreas(m_chart.ViewXY.IntensityGridSeries[i].GetClipAreas());
				m_zoomChart.ViewXY.IntensityGridSeries.Add(series);
			}
		}

		/// <summary>
		/// Bar copies take their base level, thickness and values from the parent.
		/// </summary>
		private void InvalidateBarSeries()
		{
			if (m_chart.ViewXY.BarSeries.Count > 0)
			{
				m_zoomChart.ViewXY.BarSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < m_chart.ViewXY.BarSeries.Count; i++)
			{
				var series = new BarSeries(m_zoomChart.ViewXY, m_zoomChart.ViewXY.XAxes[0], m_zoomChart.ViewXY.YAxes[m_chart.ViewXY.BarSeries[i].m_iAssignYAxisIndex])
				{
					AllowUserInteraction = false,
					BaseLevel = m_chart.ViewXY.BarSeries[i].BaseLevel,
					BarThickness = m_chart.ViewXY.BarSeries[i].BarThickness
				};
				// The view-wide bar options are copied from the parent on every pass, so they
				// match whenever at least one bar series exists.
				m_zoomChart.ViewXY.BarViewOptions.BarSpacing = m_chart.ViewXY.BarViewOptions.BarSpacing;
				m_zoomChart.ViewXY.BarViewOptions.Grouping = m_chart.ViewXY.BarViewOptions.Grouping;
				m_zoomChart.ViewXY.BarViewOptions.IndexGroupingFitGroupDistance = m_chart.ViewXY.BarViewOptions.IndexGroupingFitGroupDistance;
				m_zoomChart.ViewXY.BarViewOptions.IndexGroupingFitSideMargins = m_chart.ViewXY.BarViewOptions.IndexGroupingFitSideMargins;
				m_zoomChart.ViewXY.BarViewOptions.Orientation = m_chart.ViewXY.BarViewOptions.Orientation;
				m_zoomChart.ViewXY.BarViewOptions.Stacking = m_chart.ViewXY.BarViewOptions.Stacking;
				m_zoomChart.ViewXY.BarViewOptions.StackSum = m_chart.ViewXY.BarViewOptions.StackSum;
				var data = m_chart.ViewXY.BarSeries[i].Values;
				series.Values = data;
				series.InvalidateData();
				series.SetClipAreas(m_chart.ViewXY.BarSeries[i].GetClipAreas());
				m_zoomChart.ViewXY.BarSeries.Add(series);
			}
		}

		/// <summary>
		/// Stock copies receive the parent's DataPoints through AddPoints.
		/// </summary>
		private void InvalidateStockSeries()
		{
			if (m_chart.ViewXY.StockSeries.Count > 0)
			{
				m_zoomChart.ViewXY.StockSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < m_chart.ViewXY.StockSeries.Count; i++)
			{
				var stockSeries = new StockSeries(m_zoomChart.ViewXY,
					m_zoomChart.ViewXY.XAxes[0],
					m_zoomChart.ViewXY.YAxes[m_chart.ViewXY.StockSeries[i].m_iAssignYAxisIndex])
				{
					AllowUserInteraction = false,
					AssignYAxisIndex = m_chart.ViewXY.StockSeries[i].AssignYAxisIndex
				};
				stockSeries.AddPoints(m_chart.ViewXY.StockSeries[i].DataPoints, false);
				stockSeries.SetClipAreas(m_chart.ViewXY.StockSeries[i].GetClipAreas());
				m_zoomChart.ViewXY.StockSeries.Add(stockSeries);
			}
		}

		/// <summary>
		/// Sample data copies take their sampling frequency, line style, format and first time
		/// stamp from the parent, then the first PointCount samples.
		/// </summary>
		private void InvalidateSampleDataSeries()
		{
			if (m_chart.ViewXY.SampleDataSeries.Count > 0)
			{
				m_zoomChart.ViewXY.SampleDataSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < m_chart.ViewXY.SampleDataSeries.Count; i++)
			{
				var series = new SampleDataSeries(m_zoomChart.ViewXY, m_zoomChart.ViewXY.XAxes[0], m_zoomChart.ViewXY.YAxes[m_chart.ViewXY.SampleDataSeries[i].m_iAssignYAxisIndex])
				{
					AllowUserInteraction = false,
					AssignYAxisIndex = m_chart.ViewXY.SampleDataSeries[i].AssignYAxisIndex,
					SamplingFrequency = m_chart.ViewXY.SampleDataSeries[i].SamplingFrequency,
					LineStyle = CreateLineStyle(m_chart.ViewXY.SampleDataSeries[i].LineStyle),
					SampleFormat = m_chart.ViewXY.SampleDataSeries[i].SampleFormat,
					FirstSampleTimeStamp = m_chart.ViewXY.SampleDataSeries[i].FirstSampleTimeStamp
				};
				int nrOfSamples = m_chart.ViewXY.SampleDataSeries[i].PointCount;
				// The samples are read from whichever of the single or double arrays matches the
				// series' SampleFormat.
				if (m_chart.ViewXY.SampleDataSeries[i].SampleFormat == SampleFormat.SingleFloat)
				{
					float[] samples = new float[nrOfSamples];
					for (int j = 0; j < nrOfSamples; j++)
					{
						samples[j] = m_chart.ViewXY.SampleDataSeries[i].m_aSamplesSingle[j];
					}
					series.AddSamples(samples, false);
				}
				else
				{
					double[] samples = new double[nrOfSamples];
					for (int j = 0; j < nrOfSamples; j++)
					{
						samples[j] = m_chart.ViewXY.SampleDataSeries[i].m_aSamplesDouble[j];
					}
					series.AddSamples(samples, false);
				}
				series.SetClipAreas(m_chart.ViewXY.SampleDataSeries[i].GetClipAreas());
				m_zoomChart.ViewXY.SampleDataSeries.Add(series);
			}

		}
	}
}
