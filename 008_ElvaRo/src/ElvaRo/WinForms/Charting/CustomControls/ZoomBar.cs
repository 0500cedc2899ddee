/*
 * A WinForms control that embeds its own chart, fills it with copies of a main chart's series, and
 * lets the user choose the main chart's visible X range, plus its Y range when the main chart has
 * one Y axis. The user drags two end markers, a selection rectangle or a center band, or turns the
 * mouse wheel. ApplyControlStyle builds the inner chart with its side bands, rectangles or center
 * band, markers and the series copies that the options enable. User actions flow through the drag,
 * wheel and band handlers into AssignAxisRange and AssignYAxisRange, which raise ignoreEvent so
 * the main chart's RangeChanged echo is skipped. In the other direction, RangeChanged on the main
 * chart's first X axis (and its only Y axis, when hooked) moves the selection to match.
 * UpdateReference, Dispose and ResetMembers dispose and rebuild the inner chart, and the detached
 * flag makes handlers return while nothing is attached.
 */
namespace ElvaRo.WinForms.Charting.CustomControls
{
	using System;
	using System.Windows.Forms;
	using ElvaRo.WinForms.Charting.Annotations;
	using System.ComponentModel;
	using System.Linq;
	using System.Drawing;
	using ElvaRo.WinForms.Charting.Axes;
	using ElvaRo.WinForms.Charting.SeriesXY;
	using ElvaRo.WinForms.Charting.EventMarkers;

	/// <summary>
	/// A UserControl ZoomBar is meant to help you with zooming and scaling your charts
	/// and its elements.
	/// </summary>
	[ToolboxItem(typeof(ZoomBar)), ToolboxBitmap(typeof(LightningChart), "ZoomBar.bmp")]
    public class ZoomBar : UserControl
	{
		/// <summary>
		/// innerChart1 is the main chart supplied by the caller, whose first X axis (and only Y
		/// axis) the zoom bar drives. innerChart2 is the zoom bar's own chart, created in
		/// ApplyControlStyle and docked inside this control, then disposed and recreated by
		/// ResetMembers and UpdateReference.
		/// </summary>
		private LightningChart innerChart1, innerChart2;
		internal ZoomBarOptions zoomBarOptions;
		/// <summary>
		/// MainRect is the draggable selection rectangle in the inner chart; RectangleZoomHigh and
		/// RectangleZoomLow shade the space above and below it. All three are created only when the
		/// main chart had exactly one Y axis at build time, and stay null otherwise.
		/// </summary>
		internal AnnotationXY MainRect, RectangleZoomHigh, RectangleZoomLow;
		/// <summary>
		/// rightBand covers the inner X axis from its minimum up to the selection start, and
		/// leftBand from the selection end up to the maximum, so the unshaded gap between them is
		/// the selection. centerBand exists only when the main chart has several Y axes; it spans
		/// the selection and is what the user drags.
		/// </summary>
		internal Band rightBand, leftBand, centerBand;
		/// <summary>
		/// Arrow markers at the selection start and end; their labels show the formatted X values,
		/// and dragging either one moves that edge alone.
		/// </summary>
		internal ChartEventMarker markerBegin, markerEnd;
		/// <summary>
		/// Main chart ranges captured when MainRect is pressed. A pan restricted to one direction
		/// writes the other direction's bounds back from these values so the rectangle stays put on
		/// that axis. The maxima of 100 apply only until the first press.
		/// </summary>
		internal double yMinLast, yMaxLast = 100d, xMinLast, xMaxLast = 100d;
		/// <summary>
		/// True while no main chart is attached or during teardown; handlers that touch the charts
		/// check it first and return at once.
		/// </summary>
		private bool detached;
		/// <summary>
		/// Raised while the zoom bar itself writes a main chart axis range, so that the
		/// RangeChanged and band handlers triggered by that write return without moving the
		/// selection a second time.
		/// </summary>
		private bool ignoreEvent;
		/// <summary>
		/// The main chart axes currently subscribed to. They are kept so ReverseAxisHooking
		/// unsubscribes exactly these, even after the main chart's axis lists have changed.
		/// </summary>
		private AxisX xAxisIn;
		private AxisY yAxisIn;
        internal ZoomBarPanOptions zoomBarPanOptions = ZoomBarPanOptions.Both;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// When true, the ZoomBar applies its own colors whenever the theme changes.
		/// </summary>
		public bool overrideThemeChanges = true;
		/// <summary>
		/// When true, the next InitializeVeryBeginningValues also copies the main chart's first Y
		/// range into MainRect and then clears the flag. ResetMembers sets it again, so a rebuilt
		/// rectangle starts at the main chart's full Y range.
		/// </summary>
		private bool updatedMargin = true;
        
        /// <summary>
        /// Options that specify what automatic panning options ZoomBar can use to move the zoombar controller along with LightningChart when it is zoomed in. 
        /// </summary>
        public ZoomBarPanOptions Pan
        {
            get { return zoomBarPanOptions; }
            set { zoomBarPanOptions = value; }
        }

        /// <summary>
        /// Enum that defines what color palette to use for the zoombar colors.
        /// </summary>
        public enum ForcedTheme { None, Light, Dark }

        internal ForcedTheme forcedTheme = ForcedTheme.None;
        /// <summary>
        /// Use this property to force the ZoomBar to use Dark or Light theme colors with its specific preset color combinations.
        /// Normally zoombar uses the same color scheme that the
        /// <see cref="LightningChart"/> reference uses.
        /// </summary>
        public ForcedTheme ThemeForced
        {
            get { return forcedTheme; }
            // The new setting takes effect at once through ApplyTheme, which does nothing while
            // overrideThemeChanges is false.
            set { forcedTheme = value; ApplyTheme(); }
        }
        /// <summary>
        /// Enum for panning options. 
        /// </summary>
        public enum ZoomBarPanOptions { Both, Vertical, Horizontal }

		/// <summary>
		/// Creates a ZoomBar for the given chart with default options.
		/// </summary>
		/// <param name="chart">A LightningChart that is associated to this ZoomBar.</param>
		public ZoomBar(ref LightningChart chart)
		{
			// The chart must be stored before ApplyControlStyle, which reads its axes and series
			// to build the inner copies.
			innerChart1 = chart;
			zoomBarOptions = new ZoomBarOptions();
			// ApplyControlStyle builds innerChart2 with its bands, rectangles, markers and series
			// copies, and HookUpEventHandlings then subscribes to the options. Only after the
			// control exists does InitializeVeryBeginningValues place the selection.
			ApplyControlStyle();
			HookUpEventHandlings();
			InitializeComponent();
			this.CreateControl();
			// The first selection equals the main chart's current first X range, so the whole
			// visible main chart is framed. For example, a main axis of 10..40 gives rightBand an
			// end of 10 and leftBand a begin of 40.
			InitializeVeryBeginningValues(innerChart1.ViewXY.XAxes[0].Minimum, innerChart1.ViewXY.XAxes[0].Maximum);
		}

		/// <summary>
		/// Creates a ZoomBar for the given chart with the given options.
		/// </summary>
		/// <param name="chart">A LightningChart that is associated to this ZoomBar.</param>
		/// <param name="zoom">ZoomBarOptions with which you can customize the ZoomBar behaviour.</param>
		public ZoomBar(ref LightningChart chart, ZoomBarOptions zoom)
		{
			// The options are stored before ApplyControlStyle here too, because it reads ShowYaxis
			// and SeriesToUse to decide which rectangles and series copies to make.
			zoomBarOptions = zoom;
			innerChart1 = chart;
			ApplyControlStyle();
			HookUpEventHandlings();
			InitializeComponent();
			this.CreateControl();
			InitializeVeryBeginningValues(innerChart1.ViewXY.XAxes[0].Minimum, innerChart1.ViewXY.XAxes[0].Maximum);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSize = true;
			this.Name = "ZoomBar";
			this.ResumeLayout(false);
		}
        
		/// <summary>
		/// Undoes the subscriptions made by HookUpEventHandlings, ApplyControlStyle,
		/// ChartEventMarkersToMarkers and AxisHooking. With optionsOnly true, only the options
		/// objects and the main chart axes are released, and the inner chart's bands, markers and
		/// rectangles stay wired.
		/// </summary>
		private void ReverseEventHookings(bool optionsOnly = false)
		{
			if (zoomBarOptions != null)
			{
				zoomBarOptions.SeriesToUse.PointlineSeries.OptionsPropertyChanged -= PointLineSeries_PropertyChanged;
				zoomBarOptions.SeriesToUse.FreeformPointlineSeries.OptionsPropertyChanged -= FreeFormPointLine_PropertyChanged;
				zoomBarOptions.SeriesToUse.AreaSeries.OptionsPropertyChanged -= AreaSeries_PropertyChanged;
				zoomBarOptions.SeriesToUse.HighlowSeries.OptionsPropertyChanged -= HighLow_PropertyChanged;
				zoomBarOptions.OptionsPropertyChanged -= ZoomBar_PropertyChanged;
			}

			// The handlers on inner chart elements are released only on a full teardown. Each
			// element is null-checked because a multi-axis build has no MainRect and a partial
			// build may lack markers or bands.
			if (innerChart2 != null && !optionsOnly)
			{
				if (rightBand != null)
					rightBand.ValuesChanged -= bandRight_ValuesChanged;
				if (leftBand != null)
					leftBand.ValuesChanged -= bandRight_ValuesChanged;

				innerChart2.MouseWheel -= innerChart2_MouseWheel;
				innerChart2.AfterRendering -= innerChart2_AfterRendering;
				innerChart2.ThemeColorChanged -= innerChart2_ThemeColorChanged;

				if (markerBegin != null)
					markerBegin.DraggedByUser -= marker_DraggedByUser;

				if (markerEnd != null)
					markerEnd.DraggedByUser -= marker_DraggedByUser;

				if (MainRect != null)
				{
					MainRect.DraggedByUser -= Annotation_DraggedByUser;
					MainRect.ResizedByUser -= Annotation_ResizedByUser;
					MainRect.MouseDown -= MainRect_MouseDown;
				}

				if (centerBand != null)
				{
					centerBand.DraggedByUser -= centerBand_DraggedByUser;
					centerBand.ResizedByUser -= centerBand_ResizedByUser;
				}
			}

			// Axis handlers are released in both modes; the options setter calls AxisHooking
			// afterwards to subscribe again under the new options.
			ReverseAxisHooking();
		}

		private void ReverseAxisHooking()
		{
			if (xAxisIn != null)
			{
				xAxisIn.RangeChanged -= innerChart2_AxisX_RangeChanged;
				xAxisIn = null;
			}
			if (yAxisIn != null)
			{
				yAxisIn.RangeChanged -= innerChart2_AxisY_RangeChanged;
				yAxisIn = null;
			}
		}

		/// <summary>
		/// Subscribes to the main chart's first X axis, and also to its Y axis when there is
		/// exactly one and ShowYaxis is on. ReverseAxisHooking runs first, so repeated calls never
		/// leave a second subscription. Nothing is hooked while detached or when the main chart
		/// lacks axes.
		/// </summary>
		private void AxisHooking()
		{
			ReverseAxisHooking();

			if (detached ||
				innerChart1 == null ||
				zoomBarOptions == null ||
				innerChart1.m_viewXY == null ||
				innerChart1.m_viewXY.m_listXAxes.Count == 0 ||
				innerChart1.m_viewXY.m_listYAxes.Count == 0)
				return;

			xAxisIn = innerChart1.m_viewXY.m_listXAxes[0];
			xAxisIn.RangeChanged += new AxisBase.RangeChangedEventHandler(innerChart2_AxisX_RangeChanged);

			// With several Y axes there is no MainRect to move, so the Y range is not followed.
			if (innerChart1.m_viewXY.m_listYAxes.Count == 1 && zoomBarOptions.ShowYaxis)
			{
				yAxisIn = innerChart1.m_viewXY.m_listYAxes[0];
				yAxisIn.RangeChanged += new AxisBase.RangeChangedEventHandler(innerChart2_AxisY_RangeChanged);
			}
		}


		/// <summary>
		/// Sets the main chart's first X range. The previous ignoreEvent value is saved and
		/// restored in finally, so nested calls stay suppressed and an exception from SetRange
		/// cannot leave events suppressed.
		/// </summary>
		private void AssignAxisRange(double dmin, double dmax)
		{
			bool bIgnore = this.ignoreEvent;
			this.ignoreEvent = true;
			try
			{
				innerChart1.m_viewXY.m_listXAxes[0].SetRange(dmin, dmax);
			}
			finally
			{
				this.ignoreEvent = bIgnore;
			}
		}

		/// <summary>
		/// Y counterpart of AssignAxisRange for the axis at axisIndex; callers in this class pass
		/// 0.
		/// </summary>
		private void AssignYAxisRange(int axisIndex, double dmin, double dmax)
		{
			bool bIgnore = this.ignoreEvent;
			this.ignoreEvent = true;
			try
			{
				innerChart1.m_viewXY.m_listYAxes[axisIndex].SetRange(dmin, dmax);
			}
			finally
			{
				this.ignoreEvent = bIgnore;
			}
		}

		private void Annotation_DraggedByUser(object sender, MouseEventArgs e)
		{
			ProcessMouseDraggedByUser(sender as AnnotationXY);
		}

		/// <summary>
		/// Handled exactly like a drag; CancelRendering is set on the event after the new ranges
		/// have been applied through ProcessMouseDraggedByUser.
		/// </summary>
		private void Annotation_ResizedByUser(object sender, AnnotationResizedByUserXYEventArgs e)
		{
			ProcessMouseDraggedByUser(sender as AnnotationXY);
			e.CancelRendering = true;
		}

		/// <summary>
		/// Turns MainRect's bounds after a drag into main chart ranges, depending on Pan. With Both
		/// and bounds X 30..70, Y 5..15, the bands' inner edges become 30 and 70, the main X axis
		/// 30..70 and the main Y axis 5..15. Horizontal writes X only and resets the rectangle's Y
		/// to the values saved on mouse-down. Vertical writes Y only and resets its X the same way.
		/// </summary>
		private void ProcessMouseDraggedByUser(AnnotationXY annot)
		{
			if (detached || innerChart2 == null || innerChart1 == null || annot == null || rightBand == null || leftBand == null) return;

			// Both charts are suspended so the band, marker, axis and rectangle changes render
			// once, at the EndUpdate calls at the end.
			innerChart2.BeginUpdate();
			innerChart1.BeginUpdate();

			if (zoomBarPanOptions != ZoomBarPanOptions.Vertical)
			{
				// rightBand's end and leftBand's begin are the selection edges, so copying the
				// rectangle's X bounds there keeps the shaded sides flush with it.
				rightBand.m_dValueEnd = annot.m_boundsAxisValues.m_dXMin;
				leftBand.m_dValueBegin = annot.m_boundsAxisValues.m_dXMax;

				if (zoomBarPanOptions == ZoomBarPanOptions.Horizontal)
				{
					annot.m_boundsAxisValues.m_dYMin = yMinLast;
					annot.m_boundsAxisValues.m_dYMax = yMaxLast;
				}
				// The band properties are read back here, so the markers and the main X axis get
				// the same values just written to the fields.
				UpdateMarkers(rightBand.ValueEnd, leftBand.ValueBegin);
				AssignAxisRange(rightBand.ValueEnd, leftBand.ValueBegin);
			}

			if (zoomBarPanOptions != ZoomBarPanOptions.Horizontal)
			{
				// Only the first main Y axis is set, matching the single-axis case in which
				// MainRect exists.
				AssignYAxisRange(0, annot.m_boundsAxisValues.m_dYMin, annot.m_boundsAxisValues.m_dYMax);
				if (zoomBarPanOptions == ZoomBarPanOptions.Vertical)
				{
					annot.m_boundsAxisValues.m_dXMin = xMinLast;
					annot.m_boundsAxisValues.m_dXMax = xMaxLast;
				}
			}

			// The shading above and below must follow the moved rectangle.
			MoveRectsToExtremeEdges();

			this.innerChart1.EndUpdate();
			this.innerChart2.EndUpdate();
		}

		/// <summary>
		/// Runs after each inner chart render and re-aligns the markers and MainRect's X bounds
		/// with the band edges, which other code may have moved. When anything was out of line, an
		/// empty BeginUpdate/EndUpdate pair on the inner chart requests another render so the
		/// aligned state is shown.
		/// </summary>
		private void innerChart2_AfterRendering(object sender, AfterRenderingEventArgs e)
		{
			if (detached || innerChart2 == null || rightBand == null || leftBand == null || markerBegin == null || markerEnd == null) return;

			// Exact comparison of doubles, so any difference at all counts as a change.
			bool bChange = rightBand.m_dValueEnd != markerBegin.m_dXValue || leftBand.m_dValueBegin != markerEnd.m_dXValue;

			if (bChange)
			{
				UpdateMarkers(rightBand.m_dValueEnd, leftBand.m_dValueBegin);
			}

			if (MainRect != null && (MainRect.m_boundsAxisValues.m_dXMin != rightBand.m_dValueEnd || MainRect.m_boundsAxisValues.m_dXMax != leftBand.m_dValueBegin))
			{
				// The drag handler is detached while the bounds and shading are corrected and
				// attached again afterwards, so the correction is not processed as a user drag.
				MainRect.DraggedByUser -= Annotation_DraggedByUser;
				MainRect.m_boundsAxisValues.m_dXMin = rightBand.m_dValueEnd;
				MainRect.m_boundsAxisValues.m_dXMax = leftBand.m_dValueBegin;
				MoveRectsToExtremeEdges();
				MainRect.DraggedByUser += Annotation_DraggedByUser;
				bChange = true;
			}

			// Guarding with bChange keeps this from starting a new render on every render.
			if (bChange)
			{
				innerChart2.BeginUpdate();
				innerChart2.EndUpdate();
			}

		}

		/// <summary>
		/// Gets or sets <see cref="ZoomBarOptions"/> used by ZoomBar to customize,
		/// which protperties will be altered automatically and in what ways.
		/// </summary>
		/// <exception cref="ArgumentNullException"><see cref="ZoomBarOptions"/> can not be null reference (Nothing in Visual Basic)</exception>
		public ZoomBarOptions ZoomBarOptions
		{
			get { return zoomBarOptions; }
			set
			{
				// The null check comes before any unhooking, so a rejected value leaves the old
				// options fully wired.
				if (value == null) throw new System.ArgumentNullException(@"ZoomBarOptions");

				// Unhooks from the old options object before the new one is stored, so the old
				// object stops driving this control. The zoom bar's own chart handlers stay.
				ReverseEventHookings(true);
				zoomBarOptions = value;

				// HookUpEventHandlings subscribes to the new options, and AxisHooking decides
				// again whether the Y axis is hooked, since ShowYaxis may differ in the new
				// object.
				HookUpEventHandlings();
				AxisHooking();
			}
		}

		/// <summary>
		/// Amount added above and below each inner chart Y axis after ZoomToFit in AutofitYAxis,
		/// and only when AutoFitForAllData is on. For example, a fitted range of 0..50 with a
		/// margin of 5 becomes -5..55.
		/// </summary>
		private double marginToAdd = 0.0;
		/// <summary>
		/// Gets or sets the Y axis margin offset to the min and max values of the LightningChart component itself. 
		/// This offset is NOT applied to the charts in ZoomBar, just to the LightningChart reference, which ZoomBar gets its Y range. 
		/// </summary>
		public double MarginToAdd
		{
			get { return marginToAdd; }
			// Setting the margin reapplies the fit at once.
			set { marginToAdd = value; AutofitYAxis(); }
		}

		/// <summary>
		/// Reacts to changes in the options object. ShowYAxisRange shows or hides the three
		/// rectangles and re-hooks the axes; AutoFit runs AutofitYAxis again. Both are wrapped in
		/// one inner chart update.
		/// </summary>
		private void ZoomBar_PropertyChanged(object sender, ZoomBarOptions.PropertyChangedInOptions e)
		{
			if (detached || innerChart2 == null) return;

			innerChart2.BeginUpdate();

			if (e.PropertyToChange == PropertyToChange.ShowYAxisRange)
			{
				// Stays false whenever MainRect is missing (the multi-axis layout), so the shading
				// rectangles follow MainRect's visibility.
				bool bShowYAxis = zoomBarOptions.ShowYaxis && MainRect != null;
				if (MainRect != null)
					MainRect.m_bVisible = bShowYAxis;
				if (RectangleZoomHigh != null)
					RectangleZoomHigh.m_bVisible = bShowYAxis;
				if (RectangleZoomLow != null)
					RectangleZoomLow.m_bVisible = bShowYAxis;

				// AxisHooking subscribes to the Y axis only when ShowYaxis is on, so toggling the
				// option also decides whether the rectangle follows the main Y range.
				AxisHooking();
			}

			if (e.PropertyToChange == PropertyToChange.AutoFit)
			{
				AutofitYAxis();
			}
			innerChart2.EndUpdate();
		}

		/// <summary>
		/// Each handler is removed before it is added, so the constructor, the options setter and
		/// UpdateReference can all call this without stacking duplicate subscriptions.
		/// </summary>
		private void HookUpEventHandlings()
		{
			if (zoomBarOptions != null)
			{
				zoomBarOptions.SeriesToUse.PointlineSeries.OptionsPropertyChanged -= PointLineSeries_PropertyChanged;
				zoomBarOptions.SeriesToUse.FreeformPointlineSeries.OptionsPropertyChanged -= FreeFormPointLine_PropertyChanged;
				zoomBarOptions.SeriesToUse.AreaSeries.OptionsPropertyChanged -= AreaSeries_PropertyChanged;
				zoomBarOptions.SeriesToUse.HighlowSeries.OptionsPropertyChanged -= HighLow_PropertyChanged;
				zoomBarOptions.OptionsPropertyChanged -= ZoomBar_PropertyChanged;

				zoomBarOptions.SeriesToUse.PointlineSeries.OptionsPropertyChanged += PointLineSeries_PropertyChanged;
				zoomBarOptions.SeriesToUse.FreeformPointlineSeries.OptionsPropertyChanged += FreeFormPointLine_PropertyChanged;
				zoomBarOptions.SeriesToUse.AreaSeries.OptionsPropertyChanged += AreaSeries_PropertyChanged;
				zoomBarOptions.SeriesToUse.HighlowSeries.OptionsPropertyChanged += HighLow_PropertyChanged;
				zoomBarOptions.OptionsPropertyChanged += ZoomBar_PropertyChanged;
			}
		}

		/// <summary>
		/// Applies one changed high-low option to every copied high-low series. Lines drives both
		/// the high and low lines, Points both point sets, and Fill both the fill and the reverse
		/// fill.
		/// </summary>
		private void HighLow_PropertyChanged(object sender, ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions e)
		{
			innerChart2.BeginUpdate();
			// A kind whose options were off at start has no copies yet; they are made now.
			if (innerChart1.m_viewXY.m_listHighLowSeries.Count != innerChart2.m_viewXY.m_listHighLowSeries.Count)
				HighLowSeries();

			// The loop runs to the main chart's count; the rebuild above makes the copy list the
			// same length.
			for (int i = 0; i < innerChart1.m_viewXY.m_listHighLowSeries.Count; i++)
			{
				if (e.PropertyToChange == PropertyToChange.Lines)
				{
					innerChart2.m_viewXY.m_listHighLowSeries[i].m_bLineVisible = ZoomBarOptions.SeriesToUse.HighlowSeries.LineVisible;
					innerChart2.m_viewXY.m_listHighLowSeries[i].m_bLineVisibleLow = ZoomBarOptions.SeriesToUse.HighlowSeries.LineVisible;
				}
				else if (e.PropertyToChange == PropertyToChange.Points)
				{
					innerChart2.m_viewXY.m_listHighLowSeries[i].m_bPointsVisibleHigh = ZoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible;
					innerChart2.m_viewXY.m_listHighLowSeries[i].m_bPointsVisibleLow = ZoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible;
				}
				else if (e.PropertyToChange == PropertyToChange.Fill)
				{
					// A hidden fill is made transparent instead of being switched off, and turning
					// it back on copies the main series' current colors again.
					innerChart2.m_viewXY.m_listHighLowSeries[i].m_fill.GradientColor = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible
																  ? innerChart1.m_viewXY.HighLowSeries[i].Fill.GradientColor
																  : Color.Transparent;
					innerChart2.m_viewXY.m_listHighLowSeries[i].m_fill.Color = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible
																  ? innerChart1.m_viewXY.HighLowSeries[i].Fill.Color
																  : Color.Transparent;

					innerChart2.m_viewXY.m_listHighLowSeries[i].m_fillReverse.GradientColor = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible
																  ? innerChart1.m_viewXY.HighLowSeries[i].ReverseFill.GradientColor
																  : Color.Transparent;
					innerChart2.m_viewXY.m_listHighLowSeries[i].m_fillReverse.Color = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible
																  ? innerChart1.m_viewXY.HighLowSeries[i].ReverseFill.Color
																  : Color.Transparent;
				}
			}
			innerChart2.EndUpdate();
		}

		/// <summary>
		/// Area counterpart of HighLow_PropertyChanged: Lines and Points toggle visibility, and
		/// Fill switches the fill colors between the main series' colors and transparent.
		/// </summary>
		private void AreaSeries_PropertyChanged(object sender, ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions e)
		{
			innerChart2.BeginUpdate();
			// A kind whose options were off at start has no copies yet; they are made now.
			if (innerChart1.m_viewXY.m_listAreaSeries.Count != innerChart2.m_viewXY.m_listAreaSeries.Count)
				AreaSeries();

			for (int i = 0; i < innerChart1.m_viewXY.m_listAreaSeries.Count; i++)
			{
				if (e.PropertyToChange == PropertyToChange.Lines)
				{
					innerChart2.m_viewXY.m_listAreaSeries[i].m_bLineVisible = ZoomBarOptions.SeriesToUse.AreaSeries.LineVisible;
				}
				else if (e.PropertyToChange == PropertyToChange.Points)
				{
					innerChart2.m_viewXY.m_listAreaSeries[i].m_bPointsVisible = ZoomBarOptions.SeriesToUse.AreaSeries.PointsVisible;
				}
				else if (e.PropertyToChange == PropertyToChange.Fill)
				{
					innerChart2.m_viewXY.m_listAreaSeries[i].m_fill.GradientColor = zoomBarOptions.SeriesToUse.AreaSeries.FillVisible
																 ? innerChart1.m_viewXY.AreaSeries[i].Fill.GradientColor
																 : Color.Transparent;
					innerChart2.m_viewXY.m_listAreaSeries[i].m_fill.Color = zoomBarOptions.SeriesToUse.AreaSeries.FillVisible
																 ? innerChart1.m_viewXY.AreaSeries[i].Fill.Color
																 : Color.Transparent;
				}
			}
			innerChart2.EndUpdate();
		}

		/// <summary>
		/// For freeform point-line copies only Lines and Points are handled; any other property
		/// leaves the copies unchanged.
		/// </summary>
		private void FreeFormPointLine_PropertyChanged(object sender, ZoomBarOptions.PointsAndLines.PropertyChangedInOptions e)
		{
			innerChart2.BeginUpdate();
			// A kind whose options were off at start has no copies yet; they are made now.
			if (innerChart1.m_viewXY.m_listFreeformPointLineSeries.Count != innerChart2.m_viewXY.m_listFreeformPointLineSeries.Count)
				FreeformPointsLinesSeries();

			for (int i = 0; i < innerChart1.m_viewXY.m_listFreeformPointLineSeries.Count; i++)
			{
				if (e.PropertyToChange == PropertyToChange.Lines)
				{
					innerChart2.m_viewXY.m_listFreeformPointLineSeries[i].m_bLineVisible = ZoomBarOptions.SeriesToUse.FreeformPointlineSeries.LineVisible;
				}
				else if (e.PropertyToChange == PropertyToChange.Points)
				{
					innerChart2.m_viewXY.m_listFreeformPointLineSeries[i].m_bPointsVisible = ZoomBarOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible;
				}
			}

			innerChart2.EndUpdate();
		}

		/// <summary>
		/// Point-line counterpart of FreeFormPointLine_PropertyChanged, handling Lines and Points
		/// only.
		/// </summary>
		private void PointLineSeries_PropertyChanged(object sender, ZoomBarOptions.PointsAndLines.PropertyChangedInOptions e)
		{
			innerChart2.BeginUpdate();
			// A kind whose options were off at start has no copies yet; they are made now.
			if (innerChart1.m_viewXY.m_listPointLineSeries.Count != innerChart2.m_viewXY.m_listPointLineSeries.Count)
				PointsLinesSeries();

			for (int i = 0; i < innerChart1.m_viewXY.m_listPointLineSeries.Count; i++)
			{
				if (e.PropertyToChange == PropertyToChange.Lines)
				{
					innerChart2.m_viewXY.m_listPointLineSeries[i].m_bLineVisible = ZoomBarOptions.SeriesToUse.PointlineSeries.LineVisible;
				}
				else if (e.PropertyToChange == PropertyToChange.Points)
				{
					innerChart2.m_viewXY.m_listPointLineSeries[i].m_bPointsVisible = ZoomBarOptions.SeriesToUse.PointlineSeries.PointsVisible;
				}
			}

			innerChart2.EndUpdate();
		}

		///<summary>
		/// Use this method overload to set LightningChart if you haven't done so yet
		/// through the constructor.
		///</summary>
		/// <param name="chart">A LightningChart that is associated to this ZoomBar.</param>
		/// <exception cref="ArgumentNullException"><paramref name="chart"/> can not be null reference (Nothing in Visual Basic).</exception>
		public void UpdateReference(ref LightningChart chart)
		{
			// The current options are kept; a default options object is used only when none is
			// set.
			UpdateReference(ref chart, zoomBarOptions ?? new ZoomBarOptions());
		}
		/// <summary>
		/// Use this method overload to set LightningChart with chosen ZoomBarOptions if you haven't done so yet
		/// through the constructor.
		/// </summary>
		/// <param name="chart">A LightningChart that is associated to this ZoomBar.</param>
		/// <param name="options">ZoomBarOptions  with which you can customize the ZoomBar behaviour.</param>
		/// <exception cref="ArgumentNullException"><paramref name="chart"/> or <paramref name="options"/> can not be null reference (Nothing in Visual Basic).</exception>
		public void UpdateReference(ref LightningChart chart, ZoomBarOptions options)
		{
			if (chart == null)
				throw new ArgumentNullException("chart");
			if (options == null)
				throw new ArgumentNullException("options");

			// Read before ResetMembers disposes the current inner chart. The null-conditional
			// reads give null when no inner chart exists, and then nothing is reapplied.
			RendererDeviceType? rendOriginalDeviceType = innerChart2?.RenderOptions.DeviceType;
			bool? rendOriginalHeadlessMode = innerChart2?.RenderOptions.HeadlessMode;
			// Keep the data cursor visibility of the previous inner chart.
			bool? dataCursorVisible = innerChart2?.m_viewXY?.DataCursor?.Visible; 

			// ResetMembers sets detached and tears down the inner chart. detached is cleared right
			// after, so the handlers wired during the rebuild respond again.
			ResetMembers();
			detached = false;

			innerChart1 = chart;
			zoomBarOptions = options;

			HookUpEventHandlings();
			// ApplyControlStyle creates a new inner chart for the new main chart. The renderer and
			// cursor settings captured above are written to that new chart because it starts from
			// a freshly constructed instance.
			ApplyControlStyle();

			if (rendOriginalHeadlessMode.HasValue)
			{
				innerChart2.RenderOptions.HeadlessMode = rendOriginalHeadlessMode.Value;
			}
			if (rendOriginalDeviceType.HasValue)
			{
				innerChart2.RenderOptions.DeviceType = rendOriginalDeviceType.Value;
			}
			if (dataCursorVisible.HasValue)
			{
				innerChart2.m_viewXY.DataCursor.Visible = dataCursorVisible.Value;
			}

			// The selection is placed on the new main chart's current first X range.
			InitializeVeryBeginningValues(innerChart1.m_viewXY.m_listXAxes[0].m_dMinimum, innerChart1.m_viewXY.m_listXAxes[0].m_dMaximum, false);
		}


		/// <summary>
		/// The base control is disposed first, and then the zoom bar detaches from the main chart
		/// and the options. The detached check makes a second Dispose(true) skip the reset.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);

			if (disposing)
			{
				if (detached)
					return;

				ResetMembers();
				zoomBarOptions = null;
				innerChart1 = null;

				detached = true;
			}
		}

		/// <summary>
		/// Tears down the inner chart. detached is set first so events raised during disposal
		/// return early; the zoom bar then unhooks, disposes the chart and nulls every element.
		/// skipAutoScale is reset so the next AutofitYAxis copies the main ranges, and
		/// updatedMargin so the next initialization copies the Y range into MainRect.
		/// </summary>
		private void ResetMembers()
		{
			detached = true;

			ReverseEventHookings();
			innerChart2?.Dispose();
			innerChart2 = null;
			RectangleZoomHigh = null;
			RectangleZoomLow = null;
			MainRect = null;
			rightBand = null;
			leftBand = null;
			centerBand = null;
			markerBegin = null;
			markerEnd = null;
			skipAutoScale = true;
			updatedMargin = true;

		}
		/// <summary>
		/// Builds a fresh inner chart for innerChart1 and zoomBarOptions, both of which must
		/// already be set. It configures axes and interaction, adds the side bands, adds either the
		/// rectangle trio or the center band, copies each enabled series kind, then adds the end
		/// markers and fits the axes.
		/// </summary>
		private void ApplyControlStyle()
		{
			// A new chart is made on every call; UpdateReference runs ResetMembers first so the
			// previous one is disposed.
			innerChart2 = new LightningChart() { Name = @"CopyInnerChart" };
			innerChart2.ThemeColorChanged += innerChart2_ThemeColorChanged;

			// All setup is batched into one update, closed by the EndUpdate at the end of the
			// method.
			innerChart2.BeginUpdate();
			innerChart2.m_viewXY.m_listXAxes[0].m_majorGrid.m_bVisible = false;
			innerChart2.m_viewXY.m_listXAxes[0].m_minorGrid.m_bVisible = false;
			innerChart2.m_viewXY.m_listYAxes[0].m_majorGrid.m_bVisible = false;
			innerChart2.m_viewXY.m_listYAxes[0].m_minorGrid.m_bVisible = false;
			// Grids are hidden, segments packed 1 apart, and margins set to 80 left, 10 top, 30
			// right and 26 bottom pixels (Padding takes left, top, right, bottom).
			innerChart2.m_viewXY.m_axisLayout.m_iSegmentsGap = 1;
			innerChart2.m_viewXY.m_margins = new Padding(80, 10, 30, 26);

			// Built-in zoom, pan and mouse button actions are turned off, so mouse input on the
			// inner chart moves only the selection elements and never the inner chart's own axes.
			innerChart2.m_viewXY.m_zoomPanOptions.m_bAltEnabled = false;

			innerChart2.m_viewXY.m_zoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.None;
			innerChart2.m_viewXY.m_zoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.None;

			innerChart2.m_viewXY.m_listYAxes[0].m_bZoomingEnabled = false;
			innerChart2.m_viewXY.m_listXAxes[0].m_bZoomingEnabled = false;
			// The X value type is copied so the inner axis uses the same kind of values as the
			// main chart, such as time.
			innerChart2.m_viewXY.m_listXAxes[0].m_valueType = innerChart1.m_viewXY.m_listXAxes[0].m_valueType;

			innerChart2.m_viewXY.m_listYAxes[0].m_bPanningEnabled = false;
			innerChart2.m_viewXY.m_listXAxes[0].m_bPanningEnabled = false;

			innerChart2.m_title.m_enumAlign = ChartTitleAlignment.TopLeftMargin;
			innerChart2.m_title.Text = @"Zoom bar";
			// rightBand is still null here, both on first construction and after ResetMembers, so
			// InvalidateYAxis takes the YAxisInitializeFunction branch instead of re-entering
			// UpdateReference.
			InvalidateYAxis();

			// Create Rectangles
			rightBand = new Band()
			{
				m_fill = { Color = Color.FromArgb(100, 199, 121, 8), GradientColor = Color.FromArgb(100, 199, 121, 8) }
			};
			// The wheel zooms the selection in or out; see innerChart2_MouseWheel.
			innerChart2.MouseWheel += new MouseEventHandler(innerChart2_MouseWheel);
			// Both side bands share one handler. User interaction is off, so they move only
			// through code, and ApplyLightTheme or ApplyDarkTheme later replaces their fills.
			rightBand.ValuesChanged += new Band.ValuesChangedEventHandler(bandRight_ValuesChanged);
			rightBand.AllowUserInteraction = false;
			innerChart2.m_viewXY.Bands.Add(rightBand);

			leftBand = new Band()
			{
				m_fill = { Color = Color.FromArgb(100, 199, 121, 8), GradientColor = Color.FromArgb(100, 199, 121, 8) }
			};

			leftBand.ValuesChanged += new Band.ValuesChangedEventHandler(bandRight_ValuesChanged);
			leftBand.AllowUserInteraction = false;
			innerChart2.m_viewXY.Bands.Add(leftBand);

			// Keeps the markers and MainRect aligned with the band edges after every render.
			innerChart2.AfterRendering += new LightningChart.AfterRenderingEventHandler(innerChart2_AfterRendering);

			// A single main Y axis gets a rectangle that can also select a Y range; several Y axes
			// get a center band that selects X only.
			if (innerChart1.m_viewXY.YAxes.Count == 1)
			{

				// MainRect can be dragged but not resized or rotated, and its bounds are X and Y
				// axis values. It is the first annotation added, so it is annotation 0, which
				// MoveRectsToExtremeEdges depends on.
				MainRect = new AnnotationXY(this.innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[0])
				{
					AllowUserInteraction = true,
					AllowResize = false,
					AllowRotate = false,
					AllowDragging = true,
					AllowAnchorAdjust = false,
					AllowTargetMove = false,
					ClipInsideGraph = true,
					TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
				};
				MainRect.Fill.Color = Color.FromArgb(50, 199, 121, 8);
				MainRect.BorderLineStyle.Color = Color.Red;
				MainRect.BorderLineStyle.Width = 3;
				MainRect.BorderLineStyle.AntiAliasing = LineAntialias.None;
				MainRect.BorderVisible = true;
				MainRect.Style = AnnotationStyle.Rectangle;
				MainRect.Sizing = AnnotationXYSizing.AxisValuesBoundaries;
				MainRect.Shadow.Visible = false;
				MainRect.Fill.Style = RectFillStyle.ColorOnly;
				MainRect.Fill.GradientFill = GradientFill.Solid;
				MainRect.TextStyle.Visible = false;
				MainRect.Behind = true;
				MainRect.Highlight = Highlight.None;

				MainRect.DraggedByUser += new MouseEventHandler(Annotation_DraggedByUser);
				MainRect.ResizedByUser += new WinForms.Charting.Annotations.AnnotationXY.ResizedByUserEventHandler(Annotation_ResizedByUser);
				MainRect.MouseDown += new MouseEventHandler(MainRect_MouseDown);
				innerChart2.m_viewXY.Annotations.Add(MainRect);

				// Non-interactive shading above the selection. MoveRectsToExtremeEdges fills in
				// its bounds.
				RectangleZoomHigh = new AnnotationXY(this.innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[0])
				{
					AllowUserInteraction = false,
					AllowResize = false,
					AllowRotate = false,
					AllowDragging = false,
					AllowAnchorAdjust = false,
					AllowTargetMove = false,
					ClipInsideGraph = true,
					TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
				};
				RectangleZoomHigh.Fill.Color = Color.FromArgb(210, 0, 0, 0);
				RectangleZoomHigh.BorderVisible = false;
				RectangleZoomHigh.Style = AnnotationStyle.Rectangle;
				RectangleZoomHigh.Sizing = AnnotationXYSizing.AxisValuesBoundaries;
				RectangleZoomHigh.Shadow.Visible = false;
				RectangleZoomHigh.Fill.Style = RectFillStyle.ColorOnly;
				RectangleZoomHigh.Fill.GradientFill = GradientFill.Solid;
				RectangleZoomHigh.TextStyle.Visible = false;
				RectangleZoomHigh.Behind = false;
				RectangleZoomHigh.Highlight = Highlight.None;

				innerChart2.m_viewXY.Annotations.Add(RectangleZoomHigh);

				// Bound to the last inner Y axis. In this branch YAxisInitializeFunction has left
				// a single inner Y axis, so this is the same axis as the others.
				RectangleZoomLow = new AnnotationXY(this.innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[innerChart2.m_viewXY.YAxes.Count - 1])
				{
					AllowUserInteraction = false,
					AllowResize = false,
					AllowRotate = false,
					AllowDragging = false,
					AllowAnchorAdjust = false,
					AllowTargetMove = false,
					ClipInsideGraph = true,
					TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues,
				};
				RectangleZoomLow.Fill.Color = Color.FromArgb(210, 0, 0, 0);
				RectangleZoomLow.BorderVisible = false;
				RectangleZoomLow.Style = AnnotationStyle.Rectangle;
				RectangleZoomLow.Sizing = AnnotationXYSizing.AxisValuesBoundaries;
				RectangleZoomLow.Shadow.Visible = false;
				RectangleZoomLow.Fill.Style = RectFillStyle.ColorOnly;
				RectangleZoomLow.Fill.GradientFill = GradientFill.Solid;
				RectangleZoomLow.TextStyle.Visible = false;
				RectangleZoomLow.Behind = false;
				RectangleZoomLow.Highlight = Highlight.None;
				innerChart2.m_viewXY.Annotations.Add(RectangleZoomLow);
			}
			else
			{
				// centerBand has alpha 1, so it is nearly invisible yet still receives drags. It
				// is bound to the X axis and can be moved but not resized. Its values taken from
				// leftBand here are replaced when InitializeVeryBeginningValues runs.
				centerBand = new Band(this.innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[0])
				{
					Fill = { Color = Color.FromArgb(1, 0, 0, 0), GradientColor = Color.FromArgb(1, 0, 0, 0) },
				};
				centerBand.DraggedByUser += centerBand_DraggedByUser;
				centerBand.ResizedByUser += centerBand_ResizedByUser;
				centerBand.AllowUserInteraction = true;
				centerBand.AllowResizeByUser = false;
				centerBand.AllowMoveByUser = true;
				centerBand.Binding = AxisBinding.XAxis;
				centerBand.Highlight = Highlight.None;

				centerBand.m_dValueEnd = leftBand.m_dValueBegin;
				centerBand.m_dValueBegin = leftBand.m_dValueEnd;

				innerChart2.m_viewXY.Bands.Add(centerBand);
			}

			// The rectangles are shown only with exactly one main Y axis and ShowYaxis on; in
			// every other case they are hidden.
			if (innerChart1.m_viewXY.YAxes.Count == 1 && zoomBarOptions.ShowYaxis)
			{

				if (MainRect != null)
				{
					MainRect.Visible = true;
					RectangleZoomLow.Visible = true;
					RectangleZoomHigh.Visible = true;
				}
			}
			else
			{
				if (innerChart1.m_viewXY.YAxes.Count > 1 && zoomBarOptions.ShowYaxis)
				{
					if (MainRect != null)
					{
						MainRect.Visible = false;
						RectangleZoomLow.Visible = false;
						RectangleZoomHigh.Visible = false;
					}
				}
				else
				{
					if (MainRect != null)
					{
						MainRect.Visible = false;
						RectangleZoomLow.Visible = false;
						RectangleZoomHigh.Visible = false;
					}
				}
			}

			#region "configure series"
			// A series kind is copied only when the options enable it. The four styled kinds count
			// as enabled when any of their lines, points or fill are visible, and the others by a
			// single flag. A kind skipped here can be built later by its option handler or by
			// Invalidate.
			if (zoomBarOptions.SeriesToUse.PointlineSeries.PointsVisible || zoomBarOptions.SeriesToUse.PointlineSeries.LineVisible)
			{
				PointsLinesSeries();
			}

			if (zoomBarOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible || zoomBarOptions.SeriesToUse.FreeformPointlineSeries.LineVisible)
			{
				FreeformPointsLinesSeries();
			}

			if (zoomBarOptions.SeriesToUse.AreaSeries.LineVisible || zoomBarOptions.SeriesToUse.AreaSeries.PointsVisible || zoomBarOptions.SeriesToUse.AreaSeries.FillVisible)
			{
				AreaSeries();
			}

			if (zoomBarOptions.SeriesToUse.HighlowSeries.LineVisible || zoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible || zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible)
			{
				HighLowSeries();
			}

			if (zoomBarOptions.SeriesToUse.ChartEventMarkers)
			{
				ChartEventMarkers();
			}

			if (zoomBarOptions.SeriesToUse.LineCollections)
			{
				LineCollections();
			}

			if (zoomBarOptions.SeriesToUse.SampleDataBlockSeries)
			{
				SampleDataBlockSeries();
			}

			if (zoomBarOptions.SeriesToUse.DigitalLineSeries)
			{
				DigitalLineSeries();
			}

			if (zoomBarOptions.SeriesToUse.SampleDataSeries)
			{
				SampleDataSeries();
			}

			if (zoomBarOptions.SeriesToUse.StockSeries)
			{
				StockSeries();
			}

			if (zoomBarOptions.SeriesToUse.BarSeries)
			{
				BarSeries();
			}

			if (zoomBarOptions.SeriesToUse.IntensityGridSeries)
			{
				IntensityGridSeries();
			}

			if (zoomBarOptions.SeriesToUse.IntensityMeshSeries)
			{
				IntensityMeshSeries();
			}

			if (zoomBarOptions.SeriesToUse.PolygonSeries)
			{
				PolygonSeries();
			}

			if (zoomBarOptions.SeriesToUse.LiteFreeFormLineSeries)
			{
				LiteFreeformLineSeries();
			}

			if (zoomBarOptions.SeriesToUse.LiteLineSeries)
			{
				LiteLineSeries();
			}
			#endregion

			// The end markers are added after the series copies, taking their positions from the
			// band edges.
			ChartEventMarkersToMarkers();

			// Sets the inner axis ranges and the bands' outer edges before the chart is shown.
			AutofitYAxis();

			innerChart2.m_viewXY.LegendBoxes[0].Visible = false;

			// The inner chart is parented and docked to fill this control, so the control's size
			// is the chart's size.
			innerChart2.Parent = this;
			innerChart2.Dock = DockStyle.Fill;
			innerChart2.EndUpdate();
		}

		/// <summary>
		/// Records the main chart's ranges when the rectangle is pressed, before any drag, for use
		/// by a pan restricted to one direction.
		/// </summary>
		private void MainRect_MouseDown(object sender, MouseEventArgs e)
		{
			yMinLast = innerChart1.m_viewXY.m_listYAxes[0].m_dMinimum;
			yMaxLast = innerChart1.m_viewXY.m_listYAxes[0].m_dMaximum;
			xMinLast = innerChart1.m_viewXY.m_listXAxes[0].m_dMinimum;
			xMaxLast = innerChart1.m_viewXY.m_listXAxes[0].m_dMaximum;
		}

		private void centerBand_DraggedByUser(object sender, EventArgs e)
		{
			ProcessBandDraggedByUser(sender as Band);
		}

		/// <summary>
		/// Handled like a drag, then CancelRendering is set on the event.
		/// </summary>
		private void centerBand_ResizedByUser(object sender, BandResizedByUserEventArgs e)
		{
			ProcessBandDraggedByUser(sender as Band);
			e.CancelRendering = true;
		}

		/// <summary>
		/// Applies a center band move. The band's ends are ordered, then copied to the side bands'
		/// inner edges, the markers and the main X axis. For example, a begin of 70 and an end of
		/// 30 become 30..70 everywhere.
		/// </summary>
		private void ProcessBandDraggedByUser(Band band)
		{
			if (detached || innerChart2 == null || innerChart1 == null || band == null || rightBand == null || leftBand == null) return;

			// This control's BeginUpdate suspends only the inner chart; the main chart is
			// suspended separately on the next line.
			BeginUpdate();
			innerChart1.BeginUpdate();

			double valueMin = Math.Min(band.m_dValueBegin, band.m_dValueEnd);
			double valueMax = Math.Max(band.m_dValueBegin, band.m_dValueEnd);
			band.m_dValueBegin = valueMin;
			band.m_dValueEnd = valueMax;
			rightBand.m_dValueEnd = valueMin;
			leftBand.m_dValueBegin = valueMax;
			UpdateMarkers(valueMin, valueMax);
			AssignAxisRange(valueMin, valueMax);

			innerChart1.EndUpdate();
			EndUpdate();
		}

		private void innerChart2_ThemeColorChanged(object sender, LightningChart.ColorThemeChangedEvent e)
		{
			ApplyTheme();
		}

		/// <summary>
		/// A forced Light or Dark theme wins. Otherwise the seven listed inner chart themes get the
		/// dark palette and every other theme gets the light one. Nothing changes while
		/// overrideThemeChanges is false, and each path closes its update before returning.
		/// </summary>
		private void ApplyTheme()
		{
			if (overrideThemeChanges)
			{
				innerChart2.BeginUpdate();
				if (ThemeForced != ForcedTheme.None)
				{
					if (forcedTheme == ForcedTheme.Light)
					{
						ApplyLightTheme();
					}
					else if (forcedTheme == ForcedTheme.Dark)
					{
						ApplyDarkTheme();
					}
					innerChart2.EndUpdate();
					return;
				}

				if (innerChart2.ColorTheme != ColorTheme.TurquoiseHexagon &&
					innerChart2.ColorTheme != ColorTheme.CustomDynamicTheme &&
					innerChart2.ColorTheme != ColorTheme.Dark &&
					innerChart2.ColorTheme != ColorTheme.Magma &&
					innerChart2.ColorTheme != ColorTheme.Auroras &&
					innerChart2.ColorTheme != ColorTheme.RedCarbon &&
					innerChart2.ColorTheme != ColorTheme.WorldCyberSpace)
				{
					ApplyLightTheme();
				}
				else
				{
					ApplyDarkTheme();
				}
				innerChart2.EndUpdate();
			}
		}

		/// <summary>
		/// Light palette: the side bands and shading are white at alpha 210, MainRect is almost
		/// transparent with a black border 3 wide, the center band is alpha 1, and the marker
		/// labels are black.
		/// </summary>
		private void ApplyLightTheme()
		{
			rightBand.Fill.Color = Color.FromArgb(210, 255, 255, 255);
			rightBand.Fill.GradientColor = Color.FromArgb(210, 255, 255, 255);
			rightBand.Title.Color = Color.White;
			leftBand.Fill.Color = Color.FromArgb(210, 255, 255, 255);
			leftBand.Fill.GradientColor = Color.FromArgb(210, 255, 255, 255);
			leftBand.Title.Color = Color.White;

			if (MainRect != null)
			{
				MainRect.BorderVisible = true;
				MainRect.Fill.Color = Color.FromArgb(1, 255, 255, 255);
				MainRect.Fill.Style = RectFillStyle.ColorOnly;
				MainRect.BorderLineStyle.Color = Color.Black;
				MainRect.BorderLineStyle.Width = 3;
			}
			if (RectangleZoomHigh != null)
			{
				RectangleZoomHigh.BorderVisible = false;
				RectangleZoomHigh.Fill.Color = Color.FromArgb(210, 255, 255, 255);
				RectangleZoomHigh.Fill.Style = RectFillStyle.ColorOnly;
			}
			if (RectangleZoomLow != null)
			{
				RectangleZoomLow.BorderVisible = false;
				RectangleZoomLow.Fill.Color = Color.FromArgb(210, 255, 255, 255);
				RectangleZoomLow.Fill.Style = RectFillStyle.ColorOnly;
			}
			if (centerBand != null)
			{
				centerBand.Fill.Color = Color.FromArgb(1, 255, 255, 255);
				centerBand.Fill.GradientColor = Color.FromArgb(1, 255, 255, 255);
			}
			if (markerEnd != null)
			{
				markerEnd.Label.Color = Color.Black;
			}
			if (markerBegin != null)
			{
				markerBegin.Label.Color = Color.Black;
			}
		}

		/// <summary>
		/// Dark palette: the same layout with black shading, a white border and white marker
		/// labels. The band titles keep their current color.
		/// </summary>
		private void ApplyDarkTheme()
		{
			rightBand.Fill.Color = Color.FromArgb(210, 0, 0, 0);
			rightBand.Fill.GradientColor = Color.FromArgb(210, 0, 0, 0);
			leftBand.Fill.Color = Color.FromArgb(210, 0, 0, 0);
			leftBand.Fill.GradientColor = Color.FromArgb(210, 0, 0, 0);

			if (MainRect != null)
			{
				MainRect.BorderVisible = true;
				MainRect.Fill.Color = Color.FromArgb(1, 0, 0, 0);
				MainRect.Fill.Style = RectFillStyle.ColorOnly;
				MainRect.BorderLineStyle.Color = Color.White;
				MainRect.BorderLineStyle.Width = 3;
			}
			if (RectangleZoomHigh != null)
			{
				RectangleZoomHigh.BorderVisible = false;
				RectangleZoomHigh.Fill.Color = Color.FromArgb(210, 0, 0, 0);
				RectangleZoomHigh.Fill.Style = RectFillStyle.ColorOnly;
			}
			if (RectangleZoomLow != null)
			{
				RectangleZoomLow.BorderVisible = false;
				RectangleZoomLow.Fill.Color = Color.FromArgb(210, 0, 0, 0);
				RectangleZoomLow.Fill.Style = RectFillStyle.ColorOnly;
			}
			if (centerBand != null)
			{
				centerBand.Fill.Color = Color.FromArgb(1, 0, 0, 0);
				centerBand.Fill.GradientColor = Color.FromArgb(1, 0, 0, 0);
			}
			if (markerEnd != null)
			{
				markerEnd.Label.Color = Color.White;
			}
			if (markerBegin != null)
			{
				markerBegin.Label.Color = Color.White;
			}
		}

		/// <summary>
		/// Creates the two end markers, each 11 wide and 40 high. The offset is -11/2, which is -5
		/// in integer division, for the start marker and +5 for the end marker. The end symbol is
		/// turned 180 degrees, and the labels are rotated 90 and -90 degrees, so the two arrows and
		/// texts face opposite ways.
		/// </summary>
		private void ChartEventMarkersToMarkers()
		{
			innerChart2.BeginUpdate();
			int newMarkerSize = 11;
			int newMarkerHeight = 40;

			markerBegin = new ChartEventMarker()
			{
				VerticalPosition =  ChartEventMarkerVerticalPosition.GraphCenter
			};

			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				// Each marker loads the image separately; GetEmbeddedImage builds a new Bitmap on
				// every call.
				markerBegin.Symbol.BitmapImage = GetEmbeddedImage();
			}
			markerBegin.Symbol.BitmapAlphaLevel = 200;
			markerBegin.Symbol.BitmapImageTintColor = Color.FromArgb(255, 199, 121, 8);
			markerBegin.Highlight = Highlight.Simple;
			markerBegin.Symbol.Shape = Shape.Bitmap;
			markerBegin.Symbol.Width = newMarkerSize;
			markerBegin.Symbol.Height = newMarkerHeight;
			markerBegin.Offset.X = -newMarkerSize / 2;
			markerBegin.Label.Distance = 5;
			markerBegin.Label.Angle = 90;
			markerBegin.Label.Shadow.Style = TextShadowStyle.DropShadow;
			markerBegin.Label.HorizontalAlign = AlignmentHorizontal.Left;
			markerBegin.Label.VerticalAlign = AlignmentVertical.Center;

			markerBegin.DraggedByUser += new MouseEventHandler(marker_DraggedByUser);
			// The starting X values come from the band edges; UpdateMarkers then writes the label
			// text.
			markerBegin.XValue = rightBand.ValueEnd;
			innerChart2.m_viewXY.ChartEventMarkers.Add(markerBegin);

			markerEnd = new ChartEventMarker()
			{
				VerticalPosition = ChartEventMarkerVerticalPosition.GraphCenter
			};

			using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
			{
				markerEnd.Symbol.BitmapImage = GetEmbeddedImage();
			}

			markerEnd.Symbol.BitmapAlphaLevel = 200;
			markerEnd.Symbol.BitmapImageTintColor = Color.FromArgb(255, 199, 121, 8);
			markerEnd.Highlight = Highlight.Simple;
			markerEnd.Symbol.Shape = Shape.Bitmap;
			markerEnd.Symbol.Angle = 180d;

			markerEnd.Symbol.Width = newMarkerSize;
			markerEnd.Symbol.Height = newMarkerHeight;
			markerEnd.Offset.X = newMarkerSize / 2;
			markerEnd.Label.Distance = 5;
			
			markerEnd.Label.HorizontalAlign = AlignmentHorizontal.Right;
			markerEnd.Label.VerticalAlign = AlignmentVertical.Center;
			
			markerEnd.Label.Angle = -90;
			markerEnd.Label.Shadow.Style = TextShadowStyle.DropShadow;
			
			markerEnd.DraggedByUser += new MouseEventHandler(marker_DraggedByUser);
			markerEnd.XValue = leftBand.ValueBegin;
			innerChart2.m_viewXY.ChartEventMarkers.Add(markerEnd);

			if (innerChart2.m_viewXY.ChartEventMarkers.Count > 0)
			{
				UpdateMarkers(rightBand.ValueEnd, leftBand.ValueBegin);
			}
			innerChart2.EndUpdate();
		}

		/// <summary>
		/// Once the inner chart and bands exist, the whole zoom bar is rebuilt through
		/// UpdateReference with the current options, which also mirrors the main Y axes again.
		/// While ApplyControlStyle is still building, only the Y axis layout is mirrored.
		/// </summary>
		public void InvalidateYAxis()
		{
			if (innerChart2 != null && rightBand != null)
			{
				UpdateReference(ref innerChart1, zoomBarOptions);
			}
			else
			{
				YAxisInitializeFunction();
			}
		}

		/// <summary>
		/// Mirrors the main chart's Y axis layout. The inner chart is cut down to one Y axis and
		/// one segment, the layout settings are copied, and one segment of equal height is added
		/// for each extra main segment, plus one unlabelled, non-interactive axis per extra main Y
		/// axis with the same segment index. For example, 3 main Y axes in 2 segments give the
		/// inner chart 3 axes in 2 segments. The method ends by re-hooking the main axes.
		/// </summary>
		private void YAxisInitializeFunction()
		{
			if (innerChart2 == null || innerChart1 == null ||
				innerChart1.m_viewXY.m_listXAxes.Count == 0 ||
				innerChart1.m_viewXY.m_listYAxes.Count == 0)
				return;

			// The last axis and then the last segment are disposed repeatedly until one of each
			// remains.
			while (innerChart2.m_viewXY.YAxes.Count > 1)
			{
				innerChart2.m_viewXY.YAxes[innerChart2.m_viewXY.YAxes.Count - 1].Dispose();
			}

			while (innerChart2.m_viewXY.AxisLayout.Segments.Count > 1)
			{
				innerChart2.m_viewXY.AxisLayout.Segments[innerChart2.m_viewXY.AxisLayout.Segments.Count - 1].Dispose();
			}
			innerChart2.m_viewXY.AxisLayout.YAxesLayout = innerChart1.m_viewXY.AxisLayout.YAxesLayout;
			innerChart2.m_viewXY.AxisLayout.YAxisAutoPlacement = innerChart1.m_viewXY.AxisLayout.YAxisAutoPlacement;
			innerChart2.m_viewXY.XAxes[0].Title.Visible = false;
			innerChart2.m_viewXY.XAxes[0].AllowUserInteraction = false;
			innerChart2.m_viewXY.YAxes[0].Title.Visible = false;
			innerChart2.m_viewXY.YAxes[0].AllowUserInteraction = false;
			innerChart2.m_viewXY.YAxes[0].AutoDivSeparationPercent = 5;
			innerChart2.m_viewXY.YAxes[0].SegmentIndex = innerChart1.m_viewXY.YAxes[0].SegmentIndex;

			if (innerChart1.m_viewXY.AxisLayout.Segments.Count > 1)
			{
				for (int i = 1; i < innerChart1.m_viewXY.AxisLayout.Segments.Count; i++)
				{
					// Segment 0 already exists, so the loop starts at 1; segment 0's height is
					// copied only when there are several segments.
					innerChart2.m_viewXY.AxisLayout.Segments.Add(new WinForms.Charting.Views.ViewXY.YAxisSegment() { Height = innerChart1.m_viewXY.AxisLayout.Segments[i].Height });
				}

				innerChart2.m_viewXY.AxisLayout.Segments[0].Height = innerChart1.m_viewXY.AxisLayout.Segments[0].Height;
			}

			if (innerChart1.m_viewXY.YAxes.Count > 1)
			{
				for (int i = 1; i < innerChart1.m_viewXY.YAxes.Count; i++)
				{
					innerChart2.m_viewXY.YAxes.Add(new AxisY()
					{
						Title = new ElvaRo.WinForms.Charting.Titles.AxisYTitle() { Visible = false },
						AllowUserInteraction = false,
						SegmentIndex = innerChart1.m_viewXY.YAxes[i].SegmentIndex,
						PanningEnabled = false,
                        ZoomingEnabled = false,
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
                    innerChart2.m_viewXY.YAxes[i].SegmentIndex = innerChart1.m_viewXY.YAxes[i].SegmentIndex;
				}
				// With several axes, the first axis' labels are hidden too, so no inner Y axis
				// shows labels.
				innerChart2.m_viewXY.YAxes[0].LabelsVisible = false;
			}
			AxisHooking();
		}

		/// <summary>
		/// When the main chart's hooked Y axis changes range, MainRect's Y bounds follow and the
		/// shading is recomputed. The event is ignored while the zoom bar itself is writing the
		/// range.
		/// </summary>
		private void innerChart2_AxisY_RangeChanged(object sender, RangeChangedEventArgs e)
		{
			if (detached || ignoreEvent || sender != yAxisIn || innerChart2 == null || MainRect == null)
				return;

			innerChart2.BeginUpdate();

			MainRect.m_boundsAxisValues.m_dYMin = e.NewMin;
			MainRect.m_boundsAxisValues.m_dYMax = e.NewMax;
			MoveRectsToExtremeEdges();

			innerChart2.EndUpdate();
		}


		/// <summary>
		/// Works in two modes. With AutoFitForAllData, every call fits the inner chart to its data,
		/// widens each Y axis by marginToAdd, and moves the bands' outer edges to the fitted X
		/// ends. Without it, the main chart's X and Y ranges are copied onto the inner axes only
		/// while skipAutoScale is set, and the flag is then cleared. Both modes end by recomputing
		/// the shading.
		/// </summary>
		private void AutofitYAxis()
		{
			if (zoomBarOptions.AutoFitForAllData)
			{
                innerChart2.m_viewXY.ZoomToFit();
                for (int i = 0; i < innerChart2.m_viewXY.m_listYAxes.Count; i++)
				{
					innerChart2.m_viewXY.m_listYAxes[i].m_dMaximum = innerChart2.m_viewXY.m_listYAxes[i].m_dMaximum + marginToAdd;
					innerChart2.m_viewXY.m_listYAxes[i].m_dMinimum = innerChart2.m_viewXY.m_listYAxes[i].m_dMinimum - marginToAdd;

				}
				if (rightBand != null && leftBand != null)
				{
					rightBand.m_dValueBegin = innerChart2.m_viewXY.m_listXAxes[0].m_dMinimum;
					leftBand.m_dValueEnd = innerChart2.m_viewXY.m_listXAxes[0].m_dMaximum;
				}
				skipAutoScale = false;
			}
			else
			{
				if (skipAutoScale)
				{
					// Inner Y axes are matched to main axes by index; YAxisInitializeFunction made
					// the two lists the same length.
					innerChart2.m_viewXY.m_listXAxes[0].Minimum = innerChart1.m_viewXY.m_listXAxes[0].Minimum;
					innerChart2.m_viewXY.m_listXAxes[0].Maximum = innerChart1.m_viewXY.m_listXAxes[0].Maximum;

					for (int i = 0; i < innerChart2.m_viewXY.YAxes.Count; i++)
					{
						innerChart2.m_viewXY.m_listYAxes[i].Maximum = innerChart1.m_viewXY.m_listYAxes[i].Maximum;
						innerChart2.m_viewXY.m_listYAxes[i].Minimum = innerChart1.m_viewXY.m_listYAxes[i].Minimum;

					}
					skipAutoScale = false;
					if (innerChart2.m_viewXY.Bands.Count > 0)
					{
						rightBand.m_dValueBegin = innerChart2.m_viewXY.m_listXAxes[0].m_dMinimum;
						leftBand.m_dValueEnd = innerChart2.m_viewXY.m_listXAxes[0].m_dMaximum;
					}
				}
			}
			MoveRectsToExtremeEdges();
		}
		/// <summary>
		/// True means the next AutofitYAxis without AutoFitForAllData copies the main ranges.
		/// ResetMembers and DoAutoScale set it, and AutofitYAxis clears it.
		/// </summary>
		bool skipAutoScale = true;

		/// <summary>
		/// This method needs to be used after the ZoomBar has been initialized (both LightningChart instances and ZoomBar). 
		/// The method autofits the charts inside the zoombar to their current maximum X and Y values, and also
		/// determines the initial and final point of the cropping window (The window which determines the area that is cropped out from the 
		/// chart and shown in the other one) to the current maximum X values. 
		/// </summary>
		public void DoAutoScale()
		{

			// Forces one copy of the main ranges even when AutoFitForAllData is off.
			skipAutoScale = true;
			AutofitYAxis();
		}

		/// <summary>
		/// Rebuilds the line collection copies. Each one keeps its main collection's Y axis index,
		/// a copy of its line style, each segment's A and B endpoints, and its clip areas, and the
		/// user cannot interact with it.
		/// </summary>
		private void LineCollections()
		{
			if (innerChart1.m_viewXY.LineCollections.Count > 0)
			{
				innerChart2.m_viewXY.LineCollections.DisposeAllAndClear();
			}
			for (int i = 0; i < innerChart1.m_viewXY.LineCollections.Count; i++)
			{
				LineCollection newViewSeries = new LineCollection(innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[0])
				{
					AllowUserInteraction = false,
					AssignYAxisIndex = innerChart1.m_viewXY.LineCollections[i].AssignYAxisIndex,
					LineStyle = CopyLineStyle(innerChart1.m_viewXY.LineCollections[i].LineStyle)
				};

				SegmentLine[] lines = new SegmentLine[innerChart1.m_viewXY.LineCollections[i].Lines.Length];

				for (int j = 0; j < innerChart1.m_viewXY.LineCollections[i].Lines.Length; j++)
				{
					lines[j].AX = innerChart1.m_viewXY.LineCollections[i].Lines[j].AX;
					lines[j].AY = innerChart1.m_viewXY.LineCollections[i].Lines[j].AY;
					lines[j].BX = innerChart1.m_viewXY.LineCollections[i].Lines[j].BX;
					lines[j].BY = innerChart1.m_viewXY.LineCollections[i].Lines[j].BY;

				}

				newViewSeries.Lines = lines;
				newViewSeries.SetClipAreas(innerChart1.m_viewXY.LineCollections[i].GetClipAreas());
				innerChart2.m_viewXY.LineCollections.Add(newViewSeries);
			}
		}

		private void ChartEventMarkers()
		{
			if (innerChart1.m_viewXY.ChartEventMarkers.Count > 0)
			{
				// The drag handlers are taken off the current marker pair before
				// DisposeAllAndClear removes it; ChartEventMarkersToMarkers then makes a new pair
				// with fresh subscriptions.
				if (markerBegin != null)
					markerBegin.DraggedByUser -= new MouseEventHandler(marker_DraggedByUser);
				if (markerEnd != null)
					markerEnd.DraggedByUser -= new MouseEventHandler(marker_DraggedByUser);
				innerChart2.m_viewXY.ChartEventMarkers.DisposeAllAndClear();
				ChartEventMarkersToMarkers();
			}
			// All main chart markers are copied. markerBegin and markerEnd were re-added first by
			// ChartEventMarkersToMarkers.
			for (int i = 0; i < innerChart1.m_viewXY.ChartEventMarkers.Count; i++)
			{
				ChartEventMarker newViewSeries = new ChartEventMarker(innerChart1.m_viewXY, CopyPointStyle(innerChart1.m_viewXY.ChartEventMarkers[i].m_symbol), innerChart1.m_viewXY.ChartEventMarkers[i].m_enumVertPosition, innerChart1.m_viewXY.ChartEventMarkers[i].m_bBindToXAxis, innerChart2.m_viewXY.XAxes[0], innerChart1.m_viewXY.ChartEventMarkers[i].m_dXValue, new ElvaRo.WinForms.Charting.Titles.EventMarkerTitle() { Visible = false }, new PointInt() { X = innerChart1.m_viewXY.ChartEventMarkers[i].m_offset.X, Y = innerChart1.m_viewXY.ChartEventMarkers[i].m_offset.Y })
				{
					AllowUserInteraction = false,
				};
				innerChart2.m_viewXY.ChartEventMarkers.Add(newViewSeries);
			}
		}

		/// <summary>
		/// Rebuilds the high-low copies. Limits, exceed and deceed colors, point styles and line
		/// styles come from each main series; line and point visibility come from the options; and
		/// both fills turn transparent when the fill option is off. X, YHigh and YLow of every
		/// point go into a new array passed to AddValues.
		/// </summary>
		private void HighLowSeries()
		{
			if (innerChart1.m_viewXY.HighLowSeries.Count > 0)
			{
				innerChart2.m_viewXY.HighLowSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < innerChart1.m_viewXY.HighLowSeries.Count; i++)
			{
				HighLowSeries newViewSeries = new HighLowSeries(innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[0])
				{
					AllowUserInteraction = false,
					ExceedColor = innerChart1.m_viewXY.HighLowSeries[i].ExceedColor,
					DeceedColor = innerChart1.m_viewXY.HighLowSeries[i].DeceedColor,
					ExceedLimit = innerChart1.m_viewXY.HighLowSeries[i].ExceedLimit,
					DeceedLimit = innerChart1.m_viewXY.HighLowSeries[i].DeceedLimit,
					LineVisible = zoomBarOptions.SeriesToUse.HighlowSeries.LineVisible,
					LineVisibleHigh = zoomBarOptions.SeriesToUse.HighlowSeries.LineVisible,
					LineVisibleLow = zoomBarOptions.SeriesToUse.HighlowSeries.LineVisible,
					AssignYAxisIndex = innerChart1.m_viewXY.HighLowSeries[i].AssignYAxisIndex,
					PointsVisibleHigh = zoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible,
					PointsVisibleLow = zoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible,
					PointStyleHigh = CopyPointStyle(innerChart1.m_viewXY.HighLowSeries[i].PointStyleHigh),
					PointStyleLow = CopyPointStyle(innerChart1.m_viewXY.HighLowSeries[i].PointStyleLow),
					Fill = new Fill()
					{
						GradientColor = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? innerChart1.m_viewXY.HighLowSeries[i].Fill.GradientColor : Color.Transparent,
						GradientFill = innerChart1.m_viewXY.HighLowSeries[i].Fill.GradientFill,
						Color = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? innerChart1.m_viewXY.HighLowSeries[i].Fill.Color : Color.Transparent
					},
					ReverseFill = new Fill()
					{
						GradientColor = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? innerChart1.m_viewXY.HighLowSeries[i].ReverseFill.GradientColor : Color.Transparent,
						GradientFill = innerChart1.m_viewXY.HighLowSeries[i].ReverseFill.GradientFill,
						Color = zoomBarOptions.SeriesToUse.HighlowSeries.FillVisible ? innerChart1.m_viewXY.HighLowSeries[i].ReverseFill.Color : Color.Transparent
					},

					LineStyleHigh = CopyLineStyle(innerChart1.m_viewXY.HighLowSeries[i].LineStyleHigh),
					LineStyleLow = CopyLineStyle(innerChart1.m_viewXY.HighLowSeries[i].LineStyleLow)
				};

				HighLowSeriesPoint[] data = new HighLowSeriesPoint[innerChart1.m_viewXY.HighLowSeries[i].PointCount];
				for (int j = 0; j < innerChart1.m_viewXY.HighLowSeries[i].PointCount; j++)
				{
					data[j].X = innerChart1.m_viewXY.HighLowSeries[i].Points[j].X;
					data[j].YHigh = innerChart1.m_viewXY.HighLowSeries[i].Points[j].YHigh;
					data[j].YLow = innerChart1.m_viewXY.HighLowSeries[i].Points[j].YLow;
				}

				newViewSeries.AddValues(data);
				newViewSeries.SetClipAreas(innerChart1.m_viewXY.HighLowSeries[i].GetClipAreas());
				innerChart2.m_viewXY.HighLowSeries.Add(newViewSeries);
			}
		}

		/// <summary>
		/// Rebuilds the area copies, with visibility from the options, the fill transparent when
		/// fill is off, copied styles, and X and Y of each point moved into a new array.
		/// </summary>
		private void AreaSeries()
		{
			if (innerChart1.m_viewXY.AreaSeries.Count > 0)
			{
				innerChart2.m_viewXY.AreaSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < innerChart1.m_viewXY.AreaSeries.Count; i++)
			{
				AreaSeries newViewSeries = new AreaSeries(innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[0])
				{
					AllowUserInteraction = false,
					LineVisible = zoomBarOptions.SeriesToUse.AreaSeries.LineVisible,
					PointsVisible = zoomBarOptions.SeriesToUse.AreaSeries.PointsVisible,
					AssignYAxisIndex = innerChart1.m_viewXY.AreaSeries[i].AssignYAxisIndex,
					Fill = new Fill()
					{
						GradientColor = zoomBarOptions.SeriesToUse.AreaSeries.FillVisible ? innerChart1.m_viewXY.AreaSeries[i].Fill.GradientColor : Color.Transparent,
						Color = zoomBarOptions.SeriesToUse.AreaSeries.FillVisible ? innerChart1.m_viewXY.AreaSeries[i].Fill.Color : Color.Transparent,
						GradientFill = innerChart1.m_viewXY.AreaSeries[i].Fill.GradientFill
					},
					LineStyle = CopyLineStyle(innerChart1.m_viewXY.AreaSeries[i].LineStyle),
					PointStyle = CopyPointStyle(innerChart1.m_viewXY.AreaSeries[i].PointStyle)
				};

				AreaSeriesPoint[] data = new AreaSeriesPoint[innerChart1.m_viewXY.AreaSeries[i].PointCount];
				for (int j = 0; j < innerChart1.m_viewXY.AreaSeries[i].PointCount; j++)
				{
					data[j].X = innerChart1.m_viewXY.AreaSeries[i].Points[j].X;
					data[j].Y = innerChart1.m_viewXY.AreaSeries[i].Points[j].Y;
				}

				newViewSeries.AddValues(data);
				newViewSeries.SetClipAreas(innerChart1.m_viewXY.AreaSeries[i].GetClipAreas());
				innerChart2.m_viewXY.AreaSeries.Add(newViewSeries);

			}
		}

		/// <summary>
		/// Rebuilds the freeform point-line copies with visibility from the options, copied styles,
		/// and a new point array assigned through Points.
		/// </summary>
		private void FreeformPointsLinesSeries()
		{
			if (innerChart1.m_viewXY.FreeformPointLineSeries.Count > 0)
			{
				innerChart2.m_viewXY.FreeformPointLineSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < innerChart1.m_viewXY.FreeformPointLineSeries.Count; i++)
			{
				FreeformPointLineSeries newViewSeries = new FreeformPointLineSeries(innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[0])
				{
					AllowUserInteraction = false,
					LineVisible = zoomBarOptions.SeriesToUse.FreeformPointlineSeries.LineVisible,
					PointsVisible = zoomBarOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible,
					AssignYAxisIndex = innerChart1.m_viewXY.FreeformPointLineSeries[i].AssignYAxisIndex,
					LineStyle = CopyLineStyle(innerChart1.m_viewXY.FreeformPointLineSeries[i].LineStyle),
					PointStyle = CopyPointStyle(innerChart1.m_viewXY.FreeformPointLineSeries[i].PointStyle)
				};

				SeriesPoint[] data = new SeriesPoint[innerChart1.m_viewXY.FreeformPointLineSeries[i].PointCount];
				for (int i1 = 0; i1 < innerChart1.m_viewXY.FreeformPointLineSeries[i].PointCount; i1++)
				{
					data[i1].X = innerChart1.m_viewXY.FreeformPointLineSeries[i].Points[i1].X;
					data[i1].Y = innerChart1.m_viewXY.FreeformPointLineSeries[i].Points[i1].Y;
				}

				newViewSeries.Points = data;
				newViewSeries.SetClipAreas(innerChart1.m_viewXY.FreeformPointLineSeries[i].GetClipAreas());
				innerChart2.m_viewXY.FreeformPointLineSeries.Add(newViewSeries);

			}
		}

		/// <summary>
		/// Builds a new style object field by field from the source's backing fields, so later
		/// edits to the copy do not change the main chart's style object.
		/// </summary>
		private PointShapeStyle CopyPointStyle(PointShapeStyle oldStyle)
		{
			PointShapeStyle newStyle = new PointShapeStyle()
			{
				Shape = oldStyle.m_enumShape,
				Width = oldStyle.m_dWidth,
				Height = oldStyle.m_dHeight,
				Color1 = oldStyle.m_color1UI,
				Color2 = oldStyle.m_color2UI,
				Color3 = oldStyle.m_color3UI,
				GradientFill = oldStyle.m_enumGradientFill,
				LinearGradientDirection = oldStyle.m_enumLinearGradientDirection,
				Angle = oldStyle.m_dAngle,
				Antialiasing = oldStyle.m_bAntialiasing,
				BodyThickness = oldStyle.m_dBodyThickness,
				BorderColor = oldStyle.m_colorBorderUI,
				BorderWidth = oldStyle.m_dBorderWidth

			};

			return newStyle;
		}

		/// <summary>
		/// Line style counterpart of CopyPointStyle, copying color, antialiasing, pattern, pattern
		/// scale and width.
		/// </summary>
		private LineStyle CopyLineStyle(LineStyle oldStyle)
		{

			LineStyle newStyle = new LineStyle()
			{
				Color = oldStyle.m_colorUI,
				AntiAliasing = oldStyle.m_enumAntiAliasing,
				Pattern = oldStyle.m_enumPattern,
				PatternScale = oldStyle.m_iPatternScale,
				Width = oldStyle.m_dWidth
			};
			return newStyle;
		}

		/// <summary>
		/// Rebuilds the point-line copies the same way as the freeform ones.
		/// </summary>
		private void PointsLinesSeries()
		{
			if (innerChart1.m_viewXY.PointLineSeries.Count > 0)
			{
				innerChart2.m_viewXY.PointLineSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < innerChart1.m_viewXY.PointLineSeries.Count; i++)
			{
				PointLineSeries newViewSeries = new PointLineSeries(innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[0])
				{
					AllowUserInteraction = false,
					LineVisible = zoomBarOptions.SeriesToUse.PointlineSeries.LineVisible,
					PointsVisible = zoomBarOptions.SeriesToUse.PointlineSeries.PointsVisible,
					AssignYAxisIndex = innerChart1.m_viewXY.PointLineSeries[i].AssignYAxisIndex,
					PointStyle = CopyPointStyle(innerChart1.m_viewXY.PointLineSeries[i].PointStyle),
					LineStyle = CopyLineStyle(innerChart1.m_viewXY.PointLineSeries[i].LineStyle),
				};

				SeriesPoint[] data = new SeriesPoint[innerChart1.m_viewXY.PointLineSeries[i].PointCount];
				for (int j = 0; j < innerChart1.m_viewXY.PointLineSeries[i].PointCount; j++)
				{
					data[j].X = innerChart1.m_viewXY.PointLineSeries[i].Points[j].X;
					data[j].Y = innerChart1.m_viewXY.PointLineSeries[i].Points[j].Y;
				}

				newViewSeries.Points = data;
				newViewSeries.SetClipAreas(innerChart1.m_viewXY.PointLineSeries[i].GetClipAreas());
				innerChart2.m_viewXY.PointLineSeries.Add(newViewSeries);
			}
		}

		/// <summary>
		/// Rebuilds the sample data block copies on the Y axis at each main series' index. Samples
		/// are read one at a time with GetSampleAtIndex for ActualPointCount entries and added in a
		/// single AddSamples call.
		/// </summary>
		private void SampleDataBlockSeries()
		{
			if (innerChart1.m_viewXY.SampleDataBlockSeries.Count > 0)
			{
				innerChart2.m_viewXY.SampleDataBlockSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < innerChart1.m_viewXY.SampleDataBlockSeries.Count; i++)
			{
				SampleDataBlockSeries newViewSeries = new SampleDataBlockSeries(innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[innerChart1.m_viewXY.SampleDataBlockSeries[i].m_iAssignYAxisIndex])
				{
					AllowUserInteraction = false,
					AssignYAxisIndex = innerChart1.m_viewXY.SampleDataBlockSeries[i].AssignYAxisIndex,
					SamplingFrequency = innerChart1.m_viewXY.SampleDataBlockSeries[i].SamplingFrequency,
					Color = innerChart1.m_viewXY.SampleDataBlockSeries[i].Color,
					Width = innerChart1.m_viewXY.SampleDataBlockSeries[i].Width
				};

				int count = innerChart1.m_viewXY.SampleDataBlockSeries[i].ActualPointCount();
				float[] data = new float[count];
				for (int j = 0; j < count; j++)
				{
					data[j] = innerChart1.m_viewXY.SampleDataBlockSeries[i].GetSampleAtIndex(j);
				}

				newViewSeries.AddSamples(data, false);
				newViewSeries.SetClipAreas(innerChart1.m_viewXY.SampleDataBlockSeries[i].GetClipAreas());
				innerChart2.m_viewXY.SampleDataBlockSeries.Add(newViewSeries);
			}
		}

		/// <summary>
		/// Rebuilds the digital line copies, repacking each main series' bits into 32-bit words.
		/// </summary>
		private void DigitalLineSeries()
		{
			if (innerChart2.m_viewXY.DigitalLineSeries.Count > 0)
			{
				innerChart2.m_viewXY.DigitalLineSeries.DisposeAllAndClear();
			}

			for (int i = 0; i < innerChart1.m_viewXY.DigitalLineSeries.Count; i++)
			{
				DigitalLineSeries newViewSeries = new DigitalLineSeries(innerChart2.m_viewXY,
																		innerChart2.m_viewXY.XAxes[0],
																		innerChart2.m_viewXY.YAxes[innerChart1.m_viewXY.DigitalLineSeries[i].m_iAssignYAxisIndex])
				{
					AllowUserInteraction = false,
					AssignYAxisIndex = innerChart1.m_viewXY.DigitalLineSeries[i].AssignYAxisIndex,
					SamplingFrequency = innerChart1.m_viewXY.DigitalLineSeries[i].SamplingFrequency,
					Color = innerChart1.m_viewXY.DigitalLineSeries[i].Color,
					Width = innerChart1.m_viewXY.DigitalLineSeries[i].Width
				};

				// Form 32 bit words
				long nLength = innerChart1.m_viewXY.DigitalLineSeries[i].m_lBitCount;
				UInt32[] data = new UInt32[nLength / 32];
				uint word = 0;
				int j1 = 0;
				int wordIdx = 0;

				for (long j = 0; j < nLength; j++)
				{
					// Sample j sets bit j1 of the current word, least significant bit first. For
					// example, samples 1, 0, 1 followed by 29 zeros give the word 5, stored once
					// 32 bits have been collected; a bit count of 64 yields two words.
					if (innerChart1.m_viewXY.DigitalLineSeries[i].GetSampleAtIndex(j)) word |= (UInt32)(((uint)1) << j1);
					if (++j1 == 32)
					{
						j1 = 0;
						data[wordIdx++] = word;
						word = 0;
					}
				}

				newViewSeries.AddBits(data, false);
				newViewSeries.SetClipAreas(innerChart1.m_viewXY.DigitalLineSeries[i].GetClipAreas());
				innerChart2.m_viewXY.DigitalLineSeries.Add(newViewSeries);
			}

		}

		/// <summary>
		/// The AddDataTo methods append only to the zoom bar's copy; the main chart is not changed.
		/// When the copy count differs from the main chart's, that kind is first rebuilt from the
		/// main chart. An index with no copy is skipped, and the axes are refit afterwards when
		/// AutoScaleForDataAdding is on.
		/// </summary>
		public void AddDataToSampleDataBlockSeries(int index, float[] data)
		{
			if (innerChart1.m_viewXY.SampleDataBlockSeries.Count != innerChart2.m_viewXY.SampleDataBlockSeries.Count)
			{
				Invalidate(InvalidateSeries.SampleDataBlockSeries);
			}
			if (innerChart2.m_viewXY.SampleDataBlockSeries.Count > index)
			{
				innerChart2.m_viewXY.SampleDataBlockSeries[index].AddSamples(data, false);
				if (zoomBarOptions.AutoScaleForDataAdding)
				{
					AutofitYAxis();
				}
			}
		}

		/// <summary>
		/// Appends points to the point-line copy at index, following the same pattern as
		/// AddDataToSampleDataBlockSeries.
		/// </summary>
		public void AddDataToPointLineSeries(int index, SeriesPoint[] data)
		{
			if (innerChart1.m_viewXY.PointLineSeries.Count != innerChart2.m_viewXY.PointLineSeries.Count)
			{
				Invalidate(InvalidateSeries.PointlineSeries);
			}
			if (innerChart2.m_viewXY.PointLineSeries.Count > index)
			{
                innerChart2.m_viewXY.PointLineSeries[index].AddPoints(data, false);
                if (zoomBarOptions.AutoScaleForDataAdding)
				{
					AutofitYAxis();
				}
			}
		}

		/// <param name="dataX">X values of thw points you want to add.</param>
		/// <param name="dataY">Y values of the points your are adding.</param>
		public void AddDataToFreeformPointLineSeries(int index, Double[] dataX, Double[] dataY)
		{
			// Appends paired X and Y arrays to the freeform copy at index, using the same rebuild,
			// bounds check and refit steps.
			if (innerChart1.m_viewXY.FreeformPointLineSeries.Count != innerChart2.m_viewXY.FreeformPointLineSeries.Count)
			{
				Invalidate(InvalidateSeries.FreeformPointlineSeries);
			}
			if (innerChart2.m_viewXY.FreeformPointLineSeries.Count > index)
			{
				innerChart2.m_viewXY.FreeformPointLineSeries[index].AddPoints(dataX, dataY, false);
				if (zoomBarOptions.AutoScaleForDataAdding)
				{
					AutofitYAxis();
				}
			}
		}


		/// <summary>
		/// Appends points to the area copy at index.
		/// </summary>
		public void AddDataToAreaSeries(int index, AreaSeriesPoint[] data)
		{
			if (innerChart1.m_viewXY.AreaSeries.Count != innerChart2.m_viewXY.AreaSeries.Count)
			{
				Invalidate(InvalidateSeries.AreaSeries);
			}
			if (innerChart2.m_viewXY.AreaSeries.Count > index)
			{
				innerChart2.m_viewXY.AreaSeries[index].AddValues(data);
				if (zoomBarOptions.AutoScaleForDataAdding)
				{
					AutofitYAxis();
				}
			}
		}

		/// <summary>
		/// Appends points to the high-low copy at index.
		/// </summary>
		public void AddDataToHighLowSeries(int index, HighLowSeriesPoint[] data)
		{
			if (innerChart1.m_viewXY.HighLowSeries.Count != innerChart2.m_viewXY.HighLowSeries.Count)
			{
				Invalidate(InvalidateSeries.HighlowSeries);
			}
			if (innerChart2.m_viewXY.HighLowSeries.Count > index)
			{
				innerChart2.m_viewXY.HighLowSeries[index].AddValues(data);
				if (zoomBarOptions.AutoScaleForDataAdding)
				{
					AutofitYAxis();
				}
			}
		}

		/// <summary>
		/// Adds ChartEventMarker to the ZoomBar. You don't have to Dispose the data you pass as
		/// an argument since the ChartEventMarker instances inside the ZoomBar are treaded like copies.
		/// To make any changes to ChartEventMarker inside the ZoomBar you should set them in the arguments 
		/// before passing the parameter.
		/// </summary>
		public void AddDataToChartEventMarkers(ChartEventMarker data)
		{
			// Markers are added to the inner chart's marker list as a whole, with no index.
			if (innerChart1.m_viewXY.ChartEventMarkers.Count != innerChart2.m_viewXY.ChartEventMarkers.Count)
			{
				Invalidate(InvalidateSeries.ChartEventMarker);
			}
			innerChart2.m_viewXY.ChartEventMarkers.Add(data);
			if (zoomBarOptions.AutoScaleForDataAdding)
			{
				AutofitYAxis();
			}
		}

		/// <summary>
		/// Appends segments to the copy at index by building a new array of the old length plus the
		/// new one. For example, 3 existing lines and 2 new ones give a 5-element array holding the
		/// old ones first.
		/// </summary>
		public void AddDataToLineCollections(int index, SegmentLine[] data)
		{
			if (innerChart1.m_viewXY.LineCollections.Count != innerChart2.m_viewXY.LineCollections.Count)
			{
				Invalidate(InvalidateSeries.LineCollections);
			}
			int prevLength = innerChart2.m_viewXY.LineCollections[index].Lines.Length;
			SegmentLine[] data1 = new SegmentLine[prevLength + data.Length];

			for (int j = 0; j < prevLength; j++)
			{
				data1[j] = innerChart2.m_viewXY.LineCollections[index].Lines[j];
			}
			for (int j = 0; j < data.Length; j++)
			{
				data1[prevLength + j] = data[j];
			}
			if (innerChart2.m_viewXY.LineCollections.Count > index)
			{
				innerChart2.m_viewXY.LineCollections[index].Lines = data1;
				if (zoomBarOptions.AutoScaleForDataAdding)
				{
					AutofitYAxis();
				}
			}
		}


		/// <summary>
		/// Appends single-precision samples to the sample data copy at index.
		/// </summary>
		public void AddDataToSampleDataSeries(int index, float[] data)
		{
			if (innerChart1.m_viewXY.SampleDataSeries.Count != innerChart2.m_viewXY.SampleDataSeries.Count)
			{
				Invalidate(InvalidateSeries.SampleDataSeries);
			}
			if (innerChart2.m_viewXY.SampleDataSeries.Count > index)
			{
				innerChart2.m_viewXY.SampleDataSeries[index].AddSamples(data, false);
				if (zoomBarOptions.AutoScaleForDataAdding)
				{
					AutofitYAxis();
				}
			}
		}

		/// <summary>
		/// Updates SampleDataSeries single type data inside ZoomBar, from specified index. 
		/// Does not perform actual screen rendering.
		/// </summary>
		/// <param name="index">Index of inner SampleDataSeries</param>
		/// <param name="data">data to be added in</param>
		/// <param name="FirstIndex">Starting point of where to add data</param>
		public void UpdateDataToSampleDataSeries(int index, float[] data, int FirstIndex)
		{
			// Overwrites samples in place instead of appending. Value i goes to position
			// FirstIndex + i, so FirstIndex 10 with 3 values writes positions 10, 11 and 12.
			if (innerChart1.m_viewXY.SampleDataSeries.Count != innerChart2.m_viewXY.SampleDataSeries.Count)
			{
				Invalidate(InvalidateSeries.SampleDataSeries);
			}
			if (innerChart2.m_viewXY.SampleDataSeries.Count > index)
			{
				for (int i = 0; i < data.Length; i++)
				{
					innerChart2.m_viewXY.SampleDataSeries[index].SamplesSingle[FirstIndex + i] = data[i];
				}
				if (zoomBarOptions.AutoScaleForDataAdding)
				{
					AutofitYAxis();
				}
			}
		}

		/// <summary>
		/// Updates SampleDataSeries double type data inside ZoomBar, from specified index, does not perform actual screen rendering.
		/// </summary>
		/// <param name="index">Index of inner SampleDataSeries</param>
		/// <param name="data">data to be added in</param>
		/// <param name="FirstIndex">Starting point of where to add data</param>
		public void UpdateDataToSampleDataSeries(int index, double[] data, int FirstIndex)
		{
			// Double-precision counterpart of the method above, writing into SamplesDouble.
			if (innerChart1.m_viewXY.SampleDataSeries.Count != innerChart2.m_viewXY.SampleDataSeries.Count)
			{
				Invalidate(InvalidateSeries.SampleDataSeries);
			}
			if (innerChart2.m_viewXY.SampleDataSeries.Count > index)
			{
				for (int i = 0; i < data.Length; i++)
				{
					innerChart2.m_viewXY.SampleDataSeries[index].SamplesDouble[FirstIndex + i] = data[i];
				}
				if (zoomBarOptions.AutoScaleForDataAdding)
				{
					AutofitYAxis();
				}
			}
		}
		/// <summary>
		/// Appends double-precision samples to the sample data copy at index.
		/// </summary>
		public void AddDataToSampleDataSeries(int index, double[] data)
		{
			if (innerChart1.m_viewXY.SampleDataSeries.Count != innerChart2.m_viewXY.SampleDataSeries.Count)
			{
				Invalidate(InvalidateSeries.SampleDataSeries);
			}
			if (innerChart2.m_viewXY.SampleDataSeries.Count > index)
			{
				innerChart2.m_viewXY.SampleDataSeries[index].AddSamples(data, false);
				if (zoomBarOptions.AutoScaleForDataAdding)
				{
					AutofitYAxis();
				}
			}
		}


		/// <summary>
		/// Rows of data are points, with column 0 holding X and column 1 holding Y.
		/// </summary>
		public void AddDataToLiteLineSeries(int index, Double[,] data)
		{
			if (innerChart1.m_viewXY.m_listLiteLineSeries.Count != innerChart2.m_viewXY.m_listLiteLineSeries.Count)
			{
				Invalidate(InvalidateSeries.LiteLineSeries);
			}
			if (innerChart2.m_viewXY.m_listLiteLineSeries.Count > index)
			{
				innerChart2.m_viewXY.m_listLiteLineSeries[index].AddPoints(data, false);
				if (zoomBarOptions.AutoScaleForDataAdding)
				{
					AutofitYAxis();
				}
			}
		}


		/// <summary>
		/// Appends rows of X and Y to the lite freeform copy at index.
		/// </summary>
		public void AddDataToLiteFreeFormLineSeries(int index, Double[,] data)
		{
			if (innerChart1.m_viewXY.LiteFreeformLineSeries.Count != innerChart2.m_viewXY.LiteFreeformLineSeries.Count)
			{
				Invalidate(InvalidateSeries.LiteFreeFormLineSeries);
			}
			if (innerChart2.m_viewXY.LiteFreeformLineSeries.Count > index)
			{
				innerChart2.m_viewXY.LiteFreeformLineSeries[index].AddPoints(data, false);
				if (zoomBarOptions.AutoScaleForDataAdding)
				{
					AutofitYAxis();
				}
			}
		}

		/// <summary>
		/// Appends stock data points to the stock copy at index.
		/// </summary>
		public void AddDataToStockSeries(int index, StockSeriesData[] data)
		{
			if (innerChart1.m_viewXY.StockSeries.Count != innerChart2.m_viewXY.StockSeries.Count)
			{
				Invalidate(InvalidateSeries.StockSeries);
			}
			if (innerChart2.m_viewXY.StockSeries.Count > index)
			{
				innerChart2.m_viewXY.StockSeries[index].AddPoints(data, false);
				if (zoomBarOptions.AutoScaleForDataAdding)
				{
					AutofitYAxis();
				}
			}
		}

		/// <summary>
		/// Adds one bar value with its text to the bar copy at index.
		/// </summary>
		public void AddDataToBarSeries(int index, double xval, double yval, string text)
		{
			if (innerChart1.m_viewXY.BarSeries.Count != innerChart2.m_viewXY.BarSeries.Count)
			{
				Invalidate(InvalidateSeries.BarSeries);
			}
			if (innerChart2.m_viewXY.BarSeries.Count > index)
			{
				innerChart2.m_viewXY.BarSeries[index].AddValue(xval, yval, text, false);
				if (zoomBarOptions.AutoScaleForDataAdding)
				{
					AutofitYAxis();
				}
			}
		}

		/// <summary>
		/// Appends packed bit words to the digital line copy at index.
		/// </summary>
		public void AddDataToDigitalLineSeries(int index, uint[] data)
		{
			if (innerChart1.m_viewXY.DigitalLineSeries.Count != innerChart2.m_viewXY.DigitalLineSeries.Count)
			{
				Invalidate(InvalidateSeries.DigitallineSeries);
			}
			if (innerChart2.m_viewXY.DigitalLineSeries.Count > index)
			{
				innerChart2.m_viewXY.DigitalLineSeries[index].AddBits(data, false);
			}
			if (zoomBarOptions.AutoScaleForDataAdding)
			{
				AutofitYAxis();
			}
		}

		/// <summary>
		/// Wheel zoom on the selection. One step is the inner X span divided by Zoomlevel. With an
		/// axis of 0..100 and Zoomlevel 10, the step is 10. Wheeling forward with a selection of
		/// 20..80 gives 30..70, and wheeling back gives 10..90. The side bands, rectangles, center
		/// band, markers and main X axis are then all updated.
		/// </summary>
		private void innerChart2_MouseWheel(object sender, MouseEventArgs e)
		{
			innerChart1.BeginUpdate();
			innerChart2.BeginUpdate();
			// Zooming in happens only when the start stays below the end after each edge moves one
			// step inward.
			if (e.Delta > 0 && rightBand.m_dValueEnd + (innerChart2.m_viewXY.m_listXAxes[0].m_dMaximum - innerChart2.m_viewXY.m_listXAxes[0].m_dMinimum) / zoomBarOptions.Zoomlevel < leftBand.m_dValueBegin - (innerChart2.m_viewXY.m_listXAxes[0].m_dMaximum - innerChart2.m_viewXY.m_listXAxes[0].m_dMinimum) / zoomBarOptions.Zoomlevel)
			{
				rightBand.ValueEnd = rightBand.ValueEnd + (innerChart2.m_viewXY.m_listXAxes[0].m_dMaximum - innerChart2.m_viewXY.m_listXAxes[0].m_dMinimum) / zoomBarOptions.Zoomlevel;
				rightBand.ValueBegin = innerChart2.m_viewXY.m_listXAxes[0].m_dMinimum;
				leftBand.ValueBegin = leftBand.ValueBegin - (innerChart2.m_viewXY.m_listXAxes[0].m_dMaximum - innerChart2.m_viewXY.m_listXAxes[0].m_dMinimum) / zoomBarOptions.Zoomlevel;
				leftBand.ValueEnd = innerChart2.m_viewXY.m_listXAxes[0].m_dMaximum;

				if (MainRect != null)
				{
					MainRect.m_boundsAxisValues.m_dXMin = rightBand.m_dValueEnd;
					MainRect.m_boundsAxisValues.m_dXMax = leftBand.m_dValueBegin;
				}
				if (RectangleZoomHigh != null)
				{
					RectangleZoomHigh.m_boundsAxisValues.m_dXMin = rightBand.m_dValueEnd;
					RectangleZoomHigh.m_boundsAxisValues.m_dXMax = leftBand.m_dValueBegin;

				}
				if (RectangleZoomLow != null)
				{
					RectangleZoomLow.m_boundsAxisValues.m_dXMin = rightBand.m_dValueEnd;
					RectangleZoomLow.m_boundsAxisValues.m_dXMax = leftBand.m_dValueBegin;
				}

				if (centerBand != null)
				{
					centerBand.m_dValueBegin = rightBand.m_dValueEnd;
					centerBand.m_dValueEnd = leftBand.m_dValueBegin;
				}

				AssignAxisRange(rightBand.ValueEnd, leftBand.ValueBegin);
				if (innerChart2.m_viewXY.m_listChartEventMarkers.Count > 0)
				{
					UpdateMarkers(rightBand.ValueEnd, leftBand.ValueBegin);
				}


			}
			else if (e.Delta < 0)
			{
				// Zooming out widens the selection by one step on each side, and the outer band
				// edges are reset to the inner axis ends.
				rightBand.ValueEnd = rightBand.ValueEnd - (innerChart2.m_viewXY.m_listXAxes[0].m_dMaximum - innerChart2.m_viewXY.m_listXAxes[0].m_dMinimum) / zoomBarOptions.Zoomlevel;
				leftBand.ValueBegin = leftBand.ValueBegin + (innerChart2.m_viewXY.m_listXAxes[0].m_dMaximum - innerChart2.m_viewXY.m_listXAxes[0].m_dMinimum) / zoomBarOptions.Zoomlevel;
				leftBand.ValueEnd = innerChart2.m_viewXY.m_listXAxes[0].m_dMaximum;
				rightBand.ValueBegin = innerChart2.m_viewXY.m_listXAxes[0].m_dMinimum;

				if (MainRect != null)
				{
					MainRect.m_boundsAxisValues.m_dXMin = rightBand.m_dValueEnd;
					MainRect.m_boundsAxisValues.m_dXMax = leftBand.m_dValueBegin;
				}
				if (RectangleZoomHigh != null)
				{
					RectangleZoomHigh.m_boundsAxisValues.m_dXMin = rightBand.m_dValueEnd;
					RectangleZoomHigh.m_boundsAxisValues.m_dXMax = leftBand.m_dValueBegin;
				}
				if (RectangleZoomLow != null)
				{
					RectangleZoomLow.m_boundsAxisValues.m_dXMin = rightBand.m_dValueEnd;
					RectangleZoomLow.m_boundsAxisValues.m_dXMax = leftBand.m_dValueBegin;
				}
				if (centerBand != null)
				{
					centerBand.m_dValueBegin = rightBand.m_dValueEnd;
					centerBand.m_dValueEnd = leftBand.m_dValueBegin;
				}

				AssignAxisRange(rightBand.ValueEnd, leftBand.ValueBegin);
				if (innerChart2.m_viewXY.ChartEventMarkers.Count > 0)
				{
					UpdateMarkers(rightBand.ValueEnd, leftBand.ValueBegin);
				}
			}
			innerChart2.EndUpdate();
			innerChart1.EndUpdate();
		}

		/// <summary>
		/// The method returns an image from the internal resource of ZoomBar.
		/// </summary>
		/// <returns></returns>
		private System.Drawing.Image GetEmbeddedImage()
		{
			// The first manifest resource in this assembly whose name contains the file name is
			// used.
			System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			string s = "";
			foreach (string r in myAssembly.GetManifestResourceNames())
			{
				if (r.Contains("Direction.png"))
				{
					s = r;
					break;
				}
			}
			using (System.IO.Stream myStream = myAssembly.GetManifestResourceStream(s)) {
				return new System.Drawing.Bitmap(myStream);
			}
		}

		/// <summary>
		/// Begins update of the inner charts.
		/// </summary>
		public void BeginUpdate()
		{
			// Suspends only the inner chart; the main chart is not affected.
			this.innerChart2.BeginUpdate();
		}

		/// <summary>
		/// Ends update of the inner charts and performs actual screen rendering. 
		/// </summary>
		public void EndUpdate()
		{
			this.innerChart2.EndUpdate();
		}
		/// <summary>
		/// Sets the value ranges for the bands ChartEventMarkers and, if exists, the annotation rects.
		/// </summary>
		/// <param name="IniMin">Beginning value of the ZoomBar selection</param>
		/// <param name="IniMax">Ending value of the ZoomBar selection</param>
		private void InitializeVeryBeginningValues(double IniMin, double IniMax, bool AutofitAfter = false)
		{
			// Places the selection at IniMin..IniMax. rightBand runs from the inner X minimum to
			// IniMin and leftBand from IniMax to the inner maximum, and the center band, markers
			// and MainRect's X bounds follow. With an inner axis of 0..100 and 20..60, rightBand
			// is 0..20 and leftBand is 60..100. Nothing happens before the bands exist.
			if (innerChart2 != null && innerChart2.m_viewXY.m_listBands.Count > 0)
			{
				innerChart2.BeginUpdate();
				rightBand.m_dValueEnd = IniMin;
				rightBand.m_dValueBegin = innerChart2.m_viewXY.m_listXAxes[0].m_dMinimum;
				leftBand.m_dValueBegin = IniMax;
				leftBand.m_dValueEnd = innerChart2.m_viewXY.m_listXAxes[0].m_dMaximum;
				if (centerBand != null)
				{
					centerBand.m_dValueBegin = rightBand.m_dValueEnd;
					centerBand.m_dValueEnd = leftBand.m_dValueBegin;
				}

				UpdateMarkers(IniMin, IniMax);
				if (MainRect != null)
				{
					MainRect.m_boundsAxisValues.m_dXMin = IniMin;
					MainRect.m_boundsAxisValues.m_dXMax = IniMax;
					if (updatedMargin)
					{
						MainRect.m_boundsAxisValues.m_dYMax = innerChart1.m_viewXY.m_listYAxes[0].m_dMaximum;
						MainRect.m_boundsAxisValues.m_dYMin = innerChart1.m_viewXY.m_listYAxes[0].m_dMinimum;
						updatedMargin = false;
					}
				}
				MoveRectsToExtremeEdges();
				innerChart2.EndUpdate();

			}
		}

		/// <summary>
		/// Moves the zoombar annotations and ChartEventMarkers to the extreme edges of LightningChart, which defines the minimum and maximum values
		/// of the X and Y axis. 
		/// </summary>
		internal void MoveRectsToExtremeEdges()
		{
			// With a single inner Y axis, the shading fills the space between the rectangle and
			// the axis ends at the rectangle's X. With a Y axis of 0..100 and MainRect at Y
			// 20..60, the high shading is 60..100 and the low shading is 0..20. Annotation 0 is
			// MainRect because ApplyControlStyle adds it first.
			innerChart2.BeginUpdate();
			if (innerChart2.m_viewXY.YAxes.Count == 1)
			{
				RectangleZoomHigh.m_boundsAxisValues.m_dYMin = innerChart2.m_viewXY.m_listAnnotations[0].m_boundsAxisValues.m_dYMax;
				RectangleZoomHigh.m_boundsAxisValues.m_dYMax = innerChart2.m_viewXY.m_listYAxes[0].m_dMaximum;

				RectangleZoomLow.m_boundsAxisValues.m_dYMin = innerChart2.m_viewXY.m_listYAxes[0].m_dMinimum;
				RectangleZoomLow.m_boundsAxisValues.m_dYMax = innerChart2.m_viewXY.m_listAnnotations[0].m_boundsAxisValues.m_dYMin;

				RectangleZoomHigh.m_boundsAxisValues.m_dXMin = innerChart2.m_viewXY.m_listAnnotations[0].m_boundsAxisValues.m_dXMin;
				RectangleZoomHigh.m_boundsAxisValues.m_dXMax = innerChart2.m_viewXY.m_listAnnotations[0].m_boundsAxisValues.m_dXMax;

				RectangleZoomLow.m_boundsAxisValues.m_dXMin = innerChart2.m_viewXY.m_listAnnotations[0].m_boundsAxisValues.m_dXMin;
				RectangleZoomLow.m_boundsAxisValues.m_dXMax = innerChart2.m_viewXY.m_listAnnotations[0].m_boundsAxisValues.m_dXMax;
			}

			innerChart2.EndUpdate();
		}

		/// <summary>
		/// Handles the dragging of the selection markers.
		/// </summary>
		private void marker_DraggedByUser(object sender, MouseEventArgs e)
		{
			// A marker dragged past the other marker is put back level with it and returns without
			// changing any range.
			if (sender as ChartEventMarker == markerBegin)
			{
				
				if (markerBegin.m_dXValue >= markerEnd.m_dXValue)
				{
					markerBegin.m_dXValue = markerEnd.m_dXValue;
					((ChartEventMarker)sender).ResetLocation();
					return;
				}
			} 
			else
			{
				if (markerEnd.m_dXValue <= markerBegin.m_dXValue)
				{
					markerEnd.m_dXValue = markerBegin.m_dXValue;
					((ChartEventMarker)sender).ResetLocation();
					return;
				}
			}

			// A valid drag moves only the dragged edge on the main X axis, keeping the other end
			// at the main chart's current value.
			if (innerChart2 != null && innerChart2.m_viewXY.m_listBands.Count > 0)
			{
				innerChart2.BeginUpdate();
				innerChart1.BeginUpdate();
				if (sender == markerBegin)
				{
					if (((ChartEventMarker)sender).m_dXValue < leftBand.m_dValueBegin)
					{
						rightBand.m_dValueBegin = innerChart2.m_viewXY.m_listXAxes[0].m_dMinimum;
						rightBand.m_dValueEnd = ((ChartEventMarker)sender).m_dXValue;
						AssignAxisRange(((ChartEventMarker)sender).m_dXValue, innerChart1.m_viewXY.m_listXAxes[0].Maximum);
					}
				}
				else if (sender == markerEnd)
				{
					if (((ChartEventMarker)sender).m_dXValue > rightBand.m_dValueEnd)
					{
						leftBand.m_dValueEnd = innerChart2.m_viewXY.m_listXAxes[0].m_dMaximum;
						leftBand.m_dValueBegin = ((ChartEventMarker)sender).m_dXValue;
						AssignAxisRange(innerChart1.m_viewXY.m_listXAxes[0].Minimum, ((ChartEventMarker)sender).m_dXValue);
					}
				}

				// Every annotation, meaning MainRect and both shading rectangles, takes the
				// markers' X values.
				for (int i = 0; i < innerChart2.m_viewXY.m_listAnnotations.Count; i++)
				{
					innerChart2.m_viewXY.m_listAnnotations[i].AxisValuesBoundaries.m_dXMin = markerBegin.m_dXValue;
					innerChart2.m_viewXY.m_listAnnotations[i].AxisValuesBoundaries.m_dXMax = markerEnd.m_dXValue;

				}
				rightBand.m_dValueEnd = markerBegin.m_dXValue;
				leftBand.m_dValueBegin = markerEnd.m_dXValue;
				if (centerBand != null)
				{
					centerBand.m_dValueBegin = markerBegin.m_dXValue;
					centerBand.m_dValueEnd = markerEnd.m_dXValue;
				}
				UpdateMarkers(markerBegin.m_dXValue, markerEnd.m_dXValue);
				((ChartEventMarker)sender).ResetLocation();

				MoveRectsToExtremeEdges();
				innerChart2.EndUpdate();
				innerChart1.EndUpdate();
			}

		}

		/// <summary>
		/// Handles the value change of the side bands.
		/// </summary>
		private void bandRight_ValuesChanged(object sender, ValuesChangedEventArgs e)
		{
			// Pushes a side band change to the main X axis and stretches MainRect over the main
			// chart's full first Y range.
			if (detached || ignoreEvent || innerChart2 == null || innerChart1 == null)
				return;

			double newBegin = e.NewBeginValue;
			double newEnd = e.NewEndValue;
			if (newBegin < newEnd)
				return;

			innerChart1.BeginUpdate();
			innerChart2.BeginUpdate();
			// Min and Max order the two values before the main X axis is set.
			AssignAxisRange(Math.Min(newBegin, newEnd), Math.Max(newBegin, newEnd));
			if (MainRect != null)
			{
				MainRect.AxisValuesBoundaries.m_dXMin = Math.Min(newBegin, newEnd);
				MainRect.AxisValuesBoundaries.m_dXMax = Math.Max(newBegin, newEnd);
				MainRect.AxisValuesBoundaries.m_dYMin = innerChart1.m_viewXY.m_listYAxes[0].m_dMinimum;
				MainRect.AxisValuesBoundaries.m_dYMax = innerChart1.m_viewXY.m_listYAxes[0].m_dMaximum;
			}
			if (innerChart2.m_viewXY.ChartEventMarkers.Count > 0)
			{
				UpdateMarkers(newBegin, newEnd);
			}
			MoveRectsToExtremeEdges();
			innerChart2.EndUpdate();
			innerChart1.EndUpdate();
		}

		/// <summary>
		/// Updates the marker texts to new values and also updates the text distance so that the 
		/// marker text is placed correctly. 
		/// </summary>
		/// <param name="_new1">First text</param>
		/// <param name="_new2">Second text</param>
		private void UpdateMarkers(double _new1, double _new2)
		{
		  // Moves both markers and writes their labels with the main chart's first X axis
		  // formatting.
		  if (markerBegin == null || markerEnd == null || innerChart2 == null || innerChart1 == null)
			return;

		  markerBegin.XValue = _new1;
		  markerEnd.XValue = _new2;
		  AxisX axis = innerChart1.m_viewXY.m_listXAxes[0];
		  string labelsFormat = axis.GetLabelsFormat();
		  // When the axis has no labels format of its own, time and date-time axes use the time
		  // format and every other axis uses the number format.
		  if (String.IsNullOrEmpty(labelsFormat))
			labelsFormat = axis.ValueType == AxisValueType.Time || axis.ValueType == AxisValueType.DateTime ? axis.LabelsTimeFormat : axis.LabelsNumberFormat;

		  bool b1;
		  markerBegin.Label.Text = axis.DoFormatLabelValue(_new1, labelsFormat, labelsFormat, out b1);
		  markerEnd.Label.Text = axis.DoFormatLabelValue(_new2, labelsFormat, labelsFormat, out b1);
		}

		/// <summary>
		/// This method overload can be used to get the inner chart displayed for detecting mouse events.
		/// </summary>
		public LightningChart GetInnerChart()
		{
			// Returns the inner chart so callers can attach mouse handlers to it; a rebuild
			// replaces the instance.
			return innerChart2;
		}

		/// <summary>
		/// Handles the range change of the main chart's X axis.
		/// </summary>
		private void innerChart2_AxisX_RangeChanged(object sender, RangeChangedEventArgs e)
		{
			// When the main X axis range changes from outside, the selection is moved to the new
			// range. The band handlers are detached while the bands are rewritten, so the rewrite
			// is not sent back to the main chart.
			if (detached || ignoreEvent || sender != xAxisIn)
				return;

			if (innerChart2 != null && innerChart2.m_viewXY.m_listBands.Count > 0)
			{
				innerChart2.BeginUpdate();

				rightBand.ValuesChanged -= bandRight_ValuesChanged;
				leftBand.ValuesChanged -= bandRight_ValuesChanged;
				InitializeVeryBeginningValues(e.NewMin, e.NewMax);
				rightBand.ValuesChanged += bandRight_ValuesChanged;
				leftBand.ValuesChanged += bandRight_ValuesChanged;

				innerChart2.EndUpdate();
			}
		}

		/// <summary>
		/// Invalidates/Updates the SELECTED series from innerChart2. This is done by disposing the 
		/// old series and recreating it. NOTE: This causes major performance hit, so be careful when using it
		/// or rather put those above and below it with BeginUpdate() and EndUpdate() statements.
		/// </summary>
		/// <param name="IS">Enum value, which tells the method what series to invalidate</param>
		public void Invalidate(InvalidateSeries IS)
		{
			// Rebuilds the selected kind, or every kind with AllSeries, from the main chart, then
			// refits the axes. It all runs inside one inner chart update.
			innerChart2.BeginUpdate();
			switch (IS)
			{
				case InvalidateSeries.PointlineSeries:
					PointsLinesSeries();
					break;
				case InvalidateSeries.AreaSeries:
					AreaSeries();
					break;
				case InvalidateSeries.HighlowSeries:
					HighLowSeries();
					break;
				case InvalidateSeries.FreeformPointlineSeries:
					FreeformPointsLinesSeries();
					break;
				case InvalidateSeries.ChartEventMarker:
					ChartEventMarkers();
					break;
				case InvalidateSeries.LineCollections:
					LineCollections();
					break;
				case InvalidateSeries.SampleDataBlockSeries:
					SampleDataBlockSeries();
					break;
				case InvalidateSeries.SampleDataSeries:
					SampleDataSeries();
					break;
				case InvalidateSeries.StockSeries:
					StockSeries();
					break;
				case InvalidateSeries.DigitallineSeries:
					DigitalLineSeries();
					break;
				case InvalidateSeries.BarSeries:
					BarSeries();
					break;
				case InvalidateSeries.IntensityGridSeries:
					IntensityGridSeries();
					break;
				case InvalidateSeries.IntensityMeshSeries:
					IntensityMeshSeries();
					break;
				case InvalidateSeries.PolygonSeries:
					PolygonSeries();
					break;
				case InvalidateSeries.LiteFreeFormLineSeries:
					LiteFreeformLineSeries();
					break;
				case InvalidateSeries.LiteLineSeries:
					LiteLineSeries();
					break;
				case InvalidateSeries.AllSeries:
					PointsLinesSeries();
					AreaSeries();
					HighLowSeries();
					FreeformPointsLinesSeries();
					ChartEventMarkers();
					LineCollections();
					SampleDataBlockSeries();
					SampleDataSeries();
					StockSeries();
					DigitalLineSeries();
					BarSeries();
					IntensityGridSeries();
					IntensityMeshSeries();
					PolygonSeries();
					LiteFreeformLineSeries();
					LiteLineSeries();
					break;
				default:
					break;
			}

			AutofitYAxis();
            innerChart2.EndUpdate();
		}

		/// <summary>
		/// Rebuilds the lite line copies on the Y axis at each main series' index, copying color,
		/// width, visibility and Y offset. The points go into an array of X and Y rows.
		/// </summary>
		private void LiteLineSeries()
		{
			if (innerChart1.m_viewXY.m_listLiteLineSeries.Count > 0)
			{
				innerChart2.m_viewXY.m_listLiteLineSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < innerChart1.m_viewXY.m_listLiteLineSeries.Count; i++)
			{
				LiteLineSeries series = new LiteLineSeries(this.innerChart2.m_viewXY,
														   innerChart2.m_viewXY.m_listXAxes[0],
														   innerChart2.m_viewXY.m_listYAxes[innerChart1.m_viewXY.m_listLiteLineSeries[i].m_iAssignYAxisIndex])
				{
					Color = innerChart1.m_viewXY.m_listLiteLineSeries[i].m_colorRef,
					Width = innerChart1.m_viewXY.m_listLiteLineSeries[i].m_dLineWidth,
					Visible = innerChart1.m_viewXY.m_listLiteLineSeries[i].m_bVisible,
					OffsetY = innerChart1.m_viewXY.m_listLiteLineSeries[i].m_dOffset,
					AllowUserInteraction = false
				};

				Double[,] data = new Double[innerChart1.m_viewXY.m_listLiteLineSeries[i].PointCount, 2];
				for (int j = 0; j < innerChart1.m_viewXY.m_listLiteLineSeries[i].PointCount; j++)
				{
					PointDouble2D point = innerChart1.m_viewXY.m_listLiteLineSeries[i].GetPointAtIndex(j);
					data[j, 1] = point.m_Y;
					data[j, 0] = point.m_X;
				}

				series.AddPoints(data, false);
				innerChart2.m_viewXY.m_listLiteLineSeries.Add(series);
			}
		}

		/// <summary>
		/// Rebuilds the lite freeform copies on the same pattern, also copying the point count
		/// limit and whether it is enabled.
		/// </summary>
		private void LiteFreeformLineSeries()
		{
			if (innerChart1.m_viewXY.LiteFreeformLineSeries.Count > 0)
			{
				innerChart2.m_viewXY.LiteFreeformLineSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < innerChart1.m_viewXY.LiteFreeformLineSeries.Count; i++)
			{
				LiteFreeformLineSeries newViewSeries = new LiteFreeformLineSeries(innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[innerChart1.m_viewXY.LiteFreeformLineSeries[i].AssignYAxisIndex])
				{
					Color = innerChart1.m_viewXY.LiteFreeformLineSeries[i].Color,
					Width = innerChart1.m_viewXY.LiteFreeformLineSeries[i].Width,
					Visible = innerChart1.m_viewXY.LiteFreeformLineSeries[i].Visible,
					OffsetY = innerChart1.m_viewXY.LiteFreeformLineSeries[i].OffsetY,
					PointCountLimit = innerChart1.m_viewXY.LiteFreeformLineSeries[i].PointCountLimit,
					PointCountLimitEnabled = innerChart1.m_viewXY.LiteFreeformLineSeries[i].PointCountLimitEnabled,
					AllowUserInteraction = false
				};

				Double[,] data = new Double[innerChart1.m_viewXY.LiteFreeformLineSeries[i].PointCount, 2];
				for (int j = 0; j < innerChart1.m_viewXY.LiteFreeformLineSeries[i].PointCount; j++)
				{
					PointDouble2D point = innerChart1.m_viewXY.LiteFreeformLineSeries[i].GetPointAtIndex(j);
					data[j, 1] = point.m_Y;
					data[j, 0] = point.m_X;
				}

				newViewSeries.AddPoints(data, false);
				innerChart2.m_viewXY.LiteFreeformLineSeries.Add(newViewSeries);
			}
		}

		/// <summary>
		/// Rebuilds the polygon copies, bound to X axis 0 and the main series' Y axis index, with a
		/// newly built border style and fill.
		/// </summary>
		private void PolygonSeries()
		{
			if (innerChart1.m_viewXY.PolygonSeries.Count > 0)
			{
				innerChart2.m_viewXY.PolygonSeries.DisposeAllAndClear();
			}

			for (int i = 0; i < innerChart1.m_viewXY.PolygonSeries.Count; i++)
			{

				PolygonSeries newviewSeries = new PolygonSeries()
				{
					AllowUserInteraction = false,
					Points = innerChart1.m_viewXY.PolygonSeries[i].Points,
					Visible = innerChart1.m_viewXY.PolygonSeries[i].Visible,
					Antialias = innerChart1.m_viewXY.PolygonSeries[i].Antialias,
					AssignXAxisIndex = 0,
					AssignYAxisIndex = innerChart1.m_viewXY.PolygonSeries[i].m_iAssignYAxisIndex,
					Behind = innerChart1.m_viewXY.PolygonSeries[i].Behind,
					
					Border = new LineStyle()
					{
						AntiAliasing = innerChart1.m_viewXY.PolygonSeries[i].Border.AntiAliasing,
						Color = innerChart1.m_viewXY.PolygonSeries[i].Border.Color,
						Pattern = innerChart1.m_viewXY.PolygonSeries[i].Border.m_enumPattern,
						PatternScale = innerChart1.m_viewXY.PolygonSeries[i].Border.m_iPatternScale,
						Width = innerChart1.m_viewXY.PolygonSeries[i].Border.Width
					},

					Fill = new Fill()
					{
						Color = innerChart1.m_viewXY.PolygonSeries[i].Fill.m_colorUI,
						GradientColor = innerChart1.m_viewXY.PolygonSeries[i].Fill.m_colorGradientUI,
						GradientDirection = innerChart1.m_viewXY.PolygonSeries[i].Fill.m_dGradientDirection,
						Style = innerChart1.m_viewXY.PolygonSeries[i].Fill.m_enumStyle,
						GradientFill = innerChart1.m_viewXY.PolygonSeries[i].Fill.m_enumGradientFillType
					},
					
					IntersectionsAllowed = innerChart1.m_viewXY.PolygonSeries[i].IntersectionsAllowed,
				};

				innerChart2.m_viewXY.PolygonSeries.Add(newviewSeries);
			}
		}

		/// <summary>
		/// Rebuilds the intensity mesh copies with wireframe, contours and nodes turned off. Each
		/// copy gets a new palette with its own steps copied from the main palette's colors and
		/// maximum values.
		/// </summary>
		private void IntensityMeshSeries()
		{
			if (innerChart1.m_viewXY.IntensityMeshSeries.Count > 0)
			{
				innerChart2.m_viewXY.IntensityMeshSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < innerChart1.m_viewXY.IntensityMeshSeries.Count; i++)
			{
				IntensityMeshSeries newViewSeries = new IntensityMeshSeries(innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[innerChart1.m_viewXY.IntensityMeshSeries[i].m_iAssignYAxisIndex])
				{
					AllowUserInteraction = false,
					WireframeType = SurfaceWireframeType.None,
					ContourLineType = ContourLineTypeXY.None,
					Fill = innerChart1.m_viewXY.IntensityMeshSeries[i].Fill,
					FullInterpolation = innerChart1.m_viewXY.IntensityMeshSeries[i].FullInterpolation,
					ShowNodes = false,
					AssignYAxisIndex = innerChart1.m_viewXY.IntensityMeshSeries[i].AssignYAxisIndex,
					SizeX = innerChart1.m_viewXY.IntensityMeshSeries[i].SizeX,
					SizeY = innerChart1.m_viewXY.IntensityMeshSeries[i].SizeY,
					Optimization = innerChart1.m_viewXY.IntensityMeshSeries[i].Optimization
				};

				ValueRangePalette newPalette = new ValueRangePalette();
				// Any steps the new palette starts with are removed, so it holds only the copied
				// steps.
				newPalette.Steps.DisposeAllAndClear();

				newPalette.MinValue = innerChart1.m_viewXY.IntensityMeshSeries[i].ValueRangePalette.MinValue;
				for (int j = 0; j < innerChart1.m_viewXY.IntensityMeshSeries[i].ValueRangePalette.Steps.Count; j++)
				{
					PaletteStep newStep = new PaletteStep()
					{
						Color = innerChart1.m_viewXY.IntensityMeshSeries[i].ValueRangePalette.Steps[j].Color,
						MaxValue = innerChart1.m_viewXY.IntensityMeshSeries[i].ValueRangePalette.Steps[j].MaxValue
					};
					newPalette.Steps.Add(newStep);
				}

				newViewSeries.ValueRangePalette = newPalette;

				IntensityPoint[,] data = innerChart1.m_viewXY.IntensityMeshSeries[i].Data;

				newViewSeries.Data = data;
				newViewSeries.InvalidateData();
                newViewSeries.SetClipAreas(innerChart1.m_viewXY.IntensityMeshSeries[i].GetClipAreas());
                innerChart2.m_viewXY.IntensityMeshSeries.Add(newViewSeries);
			}
		}

		/// <summary>
		/// Rebuilds the intensity grid copies. The wireframe, nodes, ranges, sizes and pixel
		/// rendering are copied, contours are turned off, and a newly built palette is used as in
		/// the mesh copy.
		/// </summary>
		private void IntensityGridSeries()
		{
			if (innerChart1.m_viewXY.IntensityGridSeries.Count > 0)
			{
				innerChart2.m_viewXY.IntensityGridSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < innerChart1.m_viewXY.IntensityGridSeries.Count; i++)
			{
				IntensityGridSeries newViewSeries = new IntensityGridSeries(innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[innerChart1.m_viewXY.IntensityGridSeries[i].m_iAssignYAxisIndex])
				{
					AllowUserInteraction = false,
					WireframeType = innerChart1.m_viewXY.IntensityGridSeries[i].WireframeType,
					ContourLineType = ContourLineTypeXY.None,
					Fill = innerChart1.m_viewXY.IntensityGridSeries[i].Fill,
					FullInterpolation = innerChart1.m_viewXY.IntensityGridSeries[i].FullInterpolation,
					ShowNodes = innerChart1.m_viewXY.IntensityGridSeries[i].ShowNodes,
					AssignYAxisIndex = innerChart1.m_viewXY.IntensityGridSeries[i].AssignYAxisIndex,
					RangeMaxX = innerChart1.m_viewXY.IntensityGridSeries[i].RangeMaxX,
					RangeMaxY = innerChart1.m_viewXY.IntensityGridSeries[i].RangeMaxY,
					RangeMinX = innerChart1.m_viewXY.IntensityGridSeries[i].RangeMinX,
					RangeMinY = innerChart1.m_viewXY.IntensityGridSeries[i].RangeMinY,
					SizeX = innerChart1.m_viewXY.IntensityGridSeries[i].SizeX,
					SizeY = innerChart1.m_viewXY.IntensityGridSeries[i].SizeY,
					PixelRendering = innerChart1.m_viewXY.IntensityGridSeries[i].m_bPixelRendering
				};

				ValueRangePalette newPalette = new ValueRangePalette();
				newPalette.Steps.DisposeAllAndClear();

				newPalette.MinValue = innerChart1.m_viewXY.IntensityGridSeries[i].ValueRangePalette.MinValue;
				for (int j = 0; j < innerChart1.m_viewXY.IntensityGridSeries[i].ValueRangePalette.Steps.Count; j++)
				{
					PaletteStep newStep = new PaletteStep()
					{
						Color = innerChart1.m_viewXY.IntensityGridSeries[i].ValueRangePalette.Steps[j].Color,
						MaxValue = innerChart1.m_viewXY.IntensityGridSeries[i].ValueRangePalette.Steps[j].MaxValue
					};
					newPalette.Steps.Add(newStep);
				}

				newViewSeries.ValueRangePalette = newPalette;

				IntensityPoint[,] data = innerChart1.m_viewXY.IntensityGridSeries[i].m_data;

				newViewSeries.Data = data;
				newViewSeries.InvalidateData();
                newViewSeries.SetClipAreas(innerChart1.m_viewXY.IntensityGridSeries[i].GetClipAreas());
                innerChart2.m_viewXY.IntensityGridSeries.Add(newViewSeries);
			}
		}

		/// <summary>
		/// Rebuilds the bar copies and copies the view-wide bar options from the main chart.
		/// </summary>
		private void BarSeries()
		{
			if (innerChart1.m_viewXY.BarSeries.Count > 0)
			{
				innerChart2.m_viewXY.BarSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < innerChart1.m_viewXY.BarSeries.Count; i++)
			{
				BarSeries newViewSeries = new BarSeries(innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[innerChart1.m_viewXY.BarSeries[i].m_iAssignYAxisIndex])
				{
					AllowUserInteraction = false,
					BaseLevel = innerChart1.m_viewXY.BarSeries[i].BaseLevel,
					BarThickness = innerChart1.m_viewXY.BarSeries[i].BarThickness,

				};

				innerChart2.m_viewXY.BarViewOptions.BarSpacing = innerChart1.m_viewXY.BarViewOptions.BarSpacing;
				innerChart2.m_viewXY.BarViewOptions.Grouping = innerChart1.m_viewXY.BarViewOptions.Grouping;
				innerChart2.m_viewXY.BarViewOptions.IndexGroupingFitGroupDistance = innerChart1.m_viewXY.BarViewOptions.IndexGroupingFitGroupDistance;
				innerChart2.m_viewXY.BarViewOptions.IndexGroupingFitSideMargins = innerChart1.m_viewXY.BarViewOptions.IndexGroupingFitSideMargins;
				innerChart2.m_viewXY.BarViewOptions.Orientation = innerChart1.m_viewXY.BarViewOptions.Orientation;
				innerChart2.m_viewXY.BarViewOptions.Stacking = innerChart1.m_viewXY.BarViewOptions.Stacking;
				innerChart2.m_viewXY.BarViewOptions.StackSum = innerChart1.m_viewXY.BarViewOptions.StackSum;

				BarSeriesValue[] data = innerChart1.m_viewXY.BarSeries[i].Values;
				newViewSeries.Values = data;
				newViewSeries.InvalidateData();
                newViewSeries.SetClipAreas(innerChart1.m_viewXY.BarSeries[i].GetClipAreas());
                innerChart2.m_viewXY.BarSeries.Add(newViewSeries);
			}
		}

		/// <summary>
		/// Rebuilds the stock copies, adding each main series' data points to its copy.
		/// </summary>
		private void StockSeries()
		{

			if (innerChart1.m_viewXY.StockSeries.Count > 0)
			{
				innerChart2.m_viewXY.StockSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < innerChart1.m_viewXY.StockSeries.Count; i++)
			{
				var newViewSeries = new StockSeries(innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[innerChart1.m_viewXY.StockSeries[i].m_iAssignYAxisIndex])
				{
					AllowUserInteraction = false,
					AssignYAxisIndex = innerChart1.m_viewXY.StockSeries[i].AssignYAxisIndex,
				};
				newViewSeries.AddPoints(innerChart1.m_viewXY.StockSeries[i].DataPoints, false);
                newViewSeries.SetClipAreas(innerChart1.m_viewXY.StockSeries[i].GetClipAreas());
                innerChart2.m_viewXY.StockSeries.Add(newViewSeries);
			}
		}

		/// <summary>
		/// Rebuilds the sample data copies. The sample format picks whether the single or the
		/// double sample buffer is copied, with PointCount samples taken from it.
		/// </summary>
		private void SampleDataSeries()
        {
			if (innerChart1.m_viewXY.SampleDataSeries.Count > 0)
			{
				innerChart2.m_viewXY.SampleDataSeries.DisposeAllAndClear();
			}
			for (int i = 0; i < innerChart1.m_viewXY.SampleDataSeries.Count; i++)
			{
				SampleDataSeries newViewSeries = new SampleDataSeries(innerChart2.m_viewXY, innerChart2.m_viewXY.XAxes[0], innerChart2.m_viewXY.YAxes[innerChart1.m_viewXY.SampleDataSeries[i].m_iAssignYAxisIndex])
				{
					AllowUserInteraction = false,
					AssignYAxisIndex = innerChart1.m_viewXY.SampleDataSeries[i].AssignYAxisIndex,
					SamplingFrequency = innerChart1.m_viewXY.SampleDataSeries[i].SamplingFrequency,
					LineStyle = CopyLineStyle(innerChart1.m_viewXY.SampleDataSeries[i].LineStyle),
					SampleFormat = innerChart1.m_viewXY.SampleDataSeries[i].SampleFormat,
					FirstSampleTimeStamp = innerChart1.m_viewXY.SampleDataSeries[i].FirstSampleTimeStamp
				};
                int count = innerChart1.m_viewXY.SampleDataSeries[i].PointCount;

                if (innerChart1.m_viewXY.SampleDataSeries[i].SampleFormat == SampleFormat.SingleFloat)
                {
                    float[] data = new float[count];
                    for (int j = 0; j < count; j++)
                    {
                        data[j] = innerChart1.m_viewXY.SampleDataSeries[i].m_aSamplesSingle[j];
                    }
                    newViewSeries.AddSamples(data, false);
                }
                else
                {
                    double[] data = new double[count];
                    for (int j = 0; j < count; j++)
                    {
                        data[j] = innerChart1.m_viewXY.SampleDataSeries[i].m_aSamplesDouble[j];
                    }
                    newViewSeries.AddSamples(data, false);
                }
				newViewSeries.SetClipAreas(innerChart1.m_viewXY.SampleDataSeries[i].GetClipAreas());
				innerChart2.m_viewXY.SampleDataSeries.Add(newViewSeries);
			}
        }
    }
}
