/*
 * Abstract base for chart series plotted against one X axis and one Y axis. It keeps the resolved
 * axis objects and their list indices, plus visibility, legend, drawing order, auto-fit and
 * clip-area settings. Each setting is a WPF dependency property, and a static changed callback
 * copies the new value into a plain `m_` field and invalidates the chart. It also handles pointer
 * and drag state and offers a hit test and a nearest-index binary search over X values. For
 * cursors, it clips screen segments to the plot rectangle and to merged clip areas, and solves
 * nearest points and Y coordinates. `Construct` (or deserialization) must run first to create the
 * legend object and the clip-area comparison that `muanx` sorts with.
 */
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	/// <summary>
	/// Base class for all series using XY coordinates (types SeriesXY and beyond).
	/// </summary>
	[Serializable]
	[Description("Event marker X or Y value has been changed.")]
	public abstract class SeriesBaseXY : HighlightingItemBase, ILegendBoxObjectContainer
	{
		#region OWNER AXES

		/// <summary>
		/// Resolved Y axis object. It is not serialized, so after deserialization it is null until
		/// `AssignYAxis` resolves it again from `m_iAssignYAxisIndex`, via `SetSubNodeOwners` or
		/// the index property callback.
		/// </summary>
		[NonSerialized]
		internal AxisY m_axisY;

		/// <summary>
		/// Resolved X axis object, restored after deserialization from `m_iAssignXAxisIndex` in the
		/// same way as `m_axisY`.
		/// </summary>
		[NonSerialized]
		internal AxisX m_axisX;

		/// <summary>
		/// Index of Y axis to which this series is assigned.
		/// </summary>
		internal int m_iAssignYAxisIndex = 0;

		/// <summary>
		/// Index of X axis which is assigned for this series.
		/// </summary>
		internal int m_iAssignXAxisIndex = 0;

		/// <summary>
		/// Can be set to limit series point drawing from Y Axis "Graph rectangle".
		/// </summary>
		internal bool m_bLimitYToStackSegment = false;
		#endregion

		/// <summary>
		/// Setting of LegendBoxes referred by this series.
		/// </summary>
		internal int m_iLegendBoxIndex;

		/// <summary>
		/// If this is set to true, series rendering won't be broken when data is continuously depicted on the screen inside the scalebreak area(s). Normally scale break area does't draw to the screen.
		/// </summary>
		internal bool m_bContinuousOverScaleBreak = false;

		/// <summary>
		/// Sort comparison used by `muanx`. It is not serialized, so `Construct` and
		/// `RestoreAfterDeserialization` both assign it; `List.Sort` throws `ArgumentNullException`
		/// if it is still null when clip areas are merged.
		/// </summary>
		[NonSerialized]
		private Comparison<ClipArea> m_clipAreaComparison;

		[NonSerialized]
		internal int muanp;

		/// <summary>
		/// Legend entry for this series. It is created in `Construct` and after deserialization,
		/// handed out by the implicit cast and by `ILegendBoxObjectContainer`, and disposed and set
		/// to null in `Dispose`. After that, both return null.
		/// </summary>
		[NonSerialized]
		internal LegendBoxObject mtyio;

		/// <summary>
		/// Fractional position of the last nearest point along its segment. `muaoj` stores
		/// distance-from-first-point / segment length; `muaog` stores distance-from-second-point /
		/// length. For a point 3 px from p1 and 1 px from p2, `muaoj` writes 0.75 and `muaog`
		/// writes 0.25.
		/// </summary>
		[NonSerialized]
		internal float muanq;

		internal bool m_bAddingPoints;

		/// <summary>
		/// Clears the series data.
		/// </summary>
		public abstract void Clear();

		/// <summary>
		/// Mirrors `DisableDragToAnotherAxis`. Drag detection in `InteractiveDeviceStateChanged`
		/// runs only while this is false.
		/// </summary>
		internal bool m_bDisableDragging = true;

		/// <summary>
		/// These field defaults equal the dependency property metadata defaults (true, true, -1,
		/// -1). A changed callback only fires when the property value differs from the current one,
		/// so a mismatched default would never be synchronised if the property were set back to its
		/// default.
		/// </summary>
		internal bool m_bShowInLegendBox = true;

		internal bool m_bIncludeInAutoFit = true;

		internal int m_iLegendBoxOrderIndex = -1;

		internal int m_iZIndex = -1;

		/// <summary>
		/// Clip areas as set by the user, stored unmerged and possibly with `End` &lt; `Begin`.
		/// `SetClipAreas` writes only this field and not the `ClipAreas` property, so
		/// `GetClipAreas` and the property getter can return different lists.
		/// </summary>
		internal ClipAreaList m_aClipAreas = new ClipAreaList();

		/// <summary>
		/// Merged, begin-sorted clip areas built by `muanx` and read by `muaoh` while clipping. It
		/// is null when there are no clip areas. Changing `m_aClipAreas` does not update it until
		/// `muanx` runs again.
		/// </summary>
		[NonSerialized]
		internal ClipAreaList muanm = new ClipAreaList();

		/// <summary>
		/// Not serialized, so `Construct` and `RestoreAfterDeserialization` both create a fresh
		/// lock object.
		/// </summary>
		[NonSerialized]
		internal object m_lockDataPoints = new object();

		internal object m_lockPointsChanged = new object();

		/// <summary>
		/// Construct the object.
		/// </summary>
		protected SeriesBaseXY()
		{
		}

		/// <summary>
		/// Constructs the object.
		/// </summary>
		/// <param name="owner">Owner node.</param>
		protected SeriesBaseXY(IChartNode owner)
			: base(owner)
		{
		}

		/// <summary>
		/// Initialize the legend box object required in SeriesBaseXY.
		/// </summary>
		protected virtual void Construct()
		{
			// Neither constructor here calls this method, so whoever constructs a series must call
			// it before the legend object or clip-area merging is used.
			mtyio = new LegendBoxObject(this);
			m_lockDataPoints = new object();
			m_clipAreaComparison = CompareClipAreas;
		}

		/// <summary>
		/// Deletes this object freeing all resources it uses.
		/// </summary>
		/// <param name="disposing">Specifies whether this method was called by user application or runtime system.</param>
		protected override void Dispose(bool disposing)
		{
			// The legend object is disposed only on an explicit dispose, but the references below
			// are dropped in both paths.
			if (disposing)
			{
				if (mtyio != null)
				{
					mtyio.Dispose();
				}
			}

			mtyio = null;
			m_axisX = null;
			m_axisY = null;

			// -100 is below the -1 minimum that `muaot` accepts, so these indices can no longer be
			// confused with a valid or "unassigned" index. `AssignXAxis`/`AssignYAxis` with -100
			// leave the axis null.
			m_iAssignYAxisIndex = -100;
			m_iAssignXAxisIndex = -100;

			base.Dispose(disposing);
		}

		/// <summary>
		/// If this is overridden, derived class can add parameters or object references for the new title instance.
		/// </summary>
		protected virtual void CreateTitle()
		{
		}

		/// <summary>
		/// Checks the new title of the series.
		/// </summary>
		internal void mtvbr(ref SeriesTitle title, SeriesTitle newTitle)
		{
			// The old title is disposed only when a different instance replaces it, so reassigning
			// the same title keeps it alive. A non-null title gets this series as its owner; a
			// null one lets a derived class build a default through `CreateTitle`.
			if (title != null)
			{
				if (title != newTitle)
				{
					title.Dispose();
				}
			}

			title = newTitle;
			if (title != null)
			{
				title.SetSubNodeOwners(this);
			}
			else
			{
				CreateTitle();
			}
		}

		/// <summary>
		/// Re-derives the stored indices from where the current axis objects now sit in the view's
		/// lists. For example, after a Y axis moves from index 2 to 0, `IndexOf` gives 0 and both
		/// the field and the property become 0. `SetCurrentValue` keeps any binding on the
		/// property; its callback re-resolves the same axis, so no redraw is triggered. Axes not
		/// found in the list (`IndexOf` -1) leave the indices as they are.
		/// </summary>
		internal void muans(Views.ViewXY.ViewXY view)
		{
			if (m_axisY != null && view.m_listYAxes != null)
			{
				int iIndex = view.m_listYAxes.IndexOf(m_axisY);
				if (0 <= iIndex)
				{
					m_iAssignYAxisIndex = iIndex;
					SetCurrentValue(AssignYAxisIndexProperty, m_iAssignYAxisIndex);
				}
			}

			if (m_axisX != null && view.m_listXAxes != null)
			{
				int iIndex = view.m_listXAxes.IndexOf(m_axisX);
				if (0 <= iIndex)
				{
					m_iAssignXAxisIndex = iIndex;
					SetCurrentValue(AssignXAxisIndexProperty, m_iAssignXAxisIndex);
				}
			}
		}

		/// <summary>
		/// Check views
		/// </summary>
		internal bool muant(ViewBase view)
		{
			// A different, non-null view is a hard error. A null view or missing owner yields
			// false without throwing.
			if (m_owner != null && view != null)
			{
				if (m_owner != view)
				{
					throw new ChartException(this, MessageType.InvalidOwnerViewForItem, jjkxj.mudtt(64364), true);
				}
			}

			// True only when owned by exactly this view, with a usable chart and both axes
			// resolved; callers can treat true as "ready to draw against this view".
			return m_owner != null && m_owner == view && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false) && m_axisX != null && m_axisY != null;
		}

		/// <summary>
		/// Deserialized / Deserialisierter / Deserialise / Désérialisé / 逆序列化
		/// </summary>
		[OnDeserialized]
		private void RestoreAfterDeserialization(StreamingContext context)
		{
			// Deserialization runs no constructor or field initializers, so the non-serialized
			// members that `Construct` creates are rebuilt here. `muanm` stays null, which `muanx`
			// and `muaoh` both handle.
			mtyio = new LegendBoxObject(this);
			m_lockDataPoints = new object();
			m_clipAreaComparison = CompareClipAreas;
		}

		internal virtual bool IsTitleShownInLegendBox(out string text)
		{
			// Defaults for a series without a title: nothing shown in the legend, gray text, no
			// title object and empty title text. The data cursor label color falls back to the
			// title color.
			text = "";
			return false;
		}

		internal virtual ColorRD GetTitleTextColor()
		{
			return ColorRD.Gray;
		}

		internal virtual SeriesTitle GetTitle()
		{
			return null;
		}

		internal virtual ColorRD GetDataCursorLabelColor()
		{
			return GetTitleTextColor();
		}

		internal virtual string GetTitleText()
		{
			return "";
		}

		// PointLineSeries and BlockSeriesBase override it, PointLineSeriesBase reads it.
		/// <summary>
		/// Gets the data point coordinate in screen coordinate scale.
		/// </summary>
		internal virtual PointDouble2D GetDataPoint(int index)
		{
			// A NaN pair is the "no point" result that derived series replace.
			return new PointDouble2D(double.NaN, double.NaN);
		}

		private bool AssignYAxis(int index)
		{
			// Without a usable chart, only the index is stored and the axis is resolved later by
			// `SetSubNodeOwners`. -1 clears the axis. An index outside the Y axis list (e.g. 5
			// with 3 axes) is stored but keeps the previous axis. Returns true only when the axis
			// object actually changed: with axes [A,B] and A current, index 1 gives B and true,
			// and index 1 again gives false.
			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
			{
				AxisY axisBefore = m_axisY;
				if (index == -1)
				{
					m_axisY = null;
				}
				else if (m_chart.m_viewXY != null && m_chart.m_viewXY.m_listYAxes != null && index >= 0 && index < m_chart.m_viewXY.m_listYAxes.Count)
				{
					m_axisY = m_chart.m_viewXY.m_listYAxes[index];
				}

				m_iAssignYAxisIndex = index;
				if (m_axisY != axisBefore)
				{
					return true;
				}
			}

			m_iAssignYAxisIndex = index;
			return false;
		}

		private bool AssignXAxis(int index)
		{
			// Same rules as `AssignYAxis` for the X axis list: -1 clears, out-of-range indices are
			// stored without changing the axis, and true means the axis object changed.
			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
			{
				AxisX xAxisBefore = m_axisX;
				if (index == -1)
				{
					m_axisX = null;
				}
				else if (0 <= index)
				{
					if (index < ((m_chart.m_viewXY != null && m_chart.m_viewXY.m_listXAxes != null) ? m_chart.m_viewXY.m_listXAxes.Count : 0))
					{
						m_axisX = m_chart.m_viewXY.m_listXAxes[index];
					}
				}

				m_iAssignXAxisIndex = index;
				if (m_axisX != xAxisBefore)
				{
					return true;
				}
			}

			m_iAssignXAxisIndex = index;
			return false;
		}

		#region PROPERTIES

		/// <summary>
		/// Identifies the AssignYAxisIndex dependency property.
		/// </summary>
		public static readonly DependencyProperty AssignYAxisIndexProperty;

		/// <summary>
		/// Identifies the AssignXAxisIndex dependency property.
		/// </summary>
		public static readonly DependencyProperty AssignXAxisIndexProperty;

		/// <summary>
		/// Identifies the DisableDragToAnotherAxis dependency property.
		/// </summary>
		public static readonly DependencyProperty DisableDragToAnotherAxisProperty;

		/// <summary>
		/// Identifies the Visible dependency property.
		/// </summary>
		public static readonly DependencyProperty VisibleProperty;

		/// <summary>
		/// Identifies the ShowInLegendBox dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowInLegendBoxProperty;

		/// <summary>
		/// Identifies the LegendBoxOrderIndex dependency property.
		/// </summary>
		public static readonly DependencyProperty LegendBoxOrderIndexProperty;

		/// <summary>
		/// Identifies the ZIndex dependency property.
		/// </summary>
		public static readonly DependencyProperty ZIndexProperty;

		/// <summary>
		/// Identifies the IncludeInAutoFit dependency property.
		/// </summary>
		public static readonly DependencyProperty IncludeInAutoFitProperty;

		/// <summary>
		/// Identifies the LimitYToStackSegment dependency property.
		/// </summary>
		public static readonly DependencyProperty LimitYToStackSegmentProperty;

		/// <summary>
		/// Identifies the LegendBoxIndex dependency property.
		/// </summary>
		public static readonly DependencyProperty LegendBoxIndexProperty;

		/// <summary>
		/// Identifies the ClipAreas dependency property.
		/// </summary>
		public static readonly DependencyProperty ClipAreasProperty;

		/// <summary>
		/// Property names come from `jjkxj.mudtt` lookups. Every default here must stay equal to
		/// the matching field initializer. Both axis index properties use `muaot` as their
		/// validator, so WPF rejects any value below -1 with an exception at `SetValue`.
		/// `AllowUserInteraction` is re-defaulted to true for series and routed to `muaon`.
		/// </summary>
		static SeriesBaseXY()
		{
			AssignYAxisIndexProperty = ChartNode.RegisterDependencyProperty<int, SeriesBaseXY>(jjkxj.mudtt(57767), 0, new PropertyChangedCallback(mtxpm), null, new ValidateValueCallback(muaot));
			AssignXAxisIndexProperty = ChartNode.RegisterDependencyProperty<int, SeriesBaseXY>(jjkxj.mudtt(57736), 0, new PropertyChangedCallback(mtxpl), null, new ValidateValueCallback(muaot));
			DisableDragToAnotherAxisProperty = DependencyProperty.Register(jjkxj.mudtt(57753), typeof(bool), typeof(SeriesBaseXY), new PropertyMetadata(true, new PropertyChangedCallback(muaom)));
			VisibleProperty = DependencyProperty.Register(jjkxj.mudtt(57826), typeof(bool), typeof(SeriesBaseXY), new PropertyMetadata(true, new PropertyChangedCallback(mtuhs)));
			ShowInLegendBoxProperty = DependencyProperty.Register(jjkxj.mudtt(57850), typeof(bool), typeof(SeriesBaseXY), new PropertyMetadata(true, new PropertyChangedCallback(mtyqd)));
			LegendBoxOrderIndexProperty = DependencyProperty.Register(jjkxj.mudtt(57802), typeof(int), typeof(SeriesBaseXY), new PropertyMetadata(-1, new PropertyChangedCallback(mtyit)));
			ZIndexProperty = DependencyProperty.Register(jjkxj.mudtt(57467), typeof(int), typeof(SeriesBaseXY), new PropertyMetadata(-1, new PropertyChangedCallback(muaoo)));
			IncludeInAutoFitProperty = DependencyProperty.Register(jjkxj.mudtt(57458), typeof(bool), typeof(SeriesBaseXY), new PropertyMetadata(true, new PropertyChangedCallback(muaop)));
			LimitYToStackSegmentProperty = DependencyProperty.Register(jjkxj.mudtt(57411), typeof(bool), typeof(SeriesBaseXY), new PropertyMetadata(false, new PropertyChangedCallback(muaoq)));
			LegendBoxIndexProperty = DependencyProperty.Register(jjkxj.mudtt(57512), typeof(int), typeof(SeriesBaseXY), new PropertyMetadata(0, new PropertyChangedCallback(muaor)));
			ClipAreasProperty = DependencyProperty.Register(jjkxj.mudtt(57511), typeof(ClipAreaList), typeof(SeriesBaseXY), new PropertyMetadata(null, new PropertyChangedCallback(muaos)));
			UserInteractiveObject.AllowUserInteractionProperty.OverrideMetadata(typeof(SeriesBaseXY), new PropertyMetadata(true, new PropertyChangedCallback(muaon)));
		}

		#region Assignment

		/// <summary>
		/// The chart is invalidated only when the index resolved to a different axis object.
		/// Setting an index beyond the axis count stores it but causes no redraw.
		/// </summary>
		internal static void mtxpm(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseXY ser = (SeriesBaseXY)d;
			int newI = (int)e.NewValue;

			if (ser.AssignYAxis(newI))
			{
				ser.InvalidateChart(65584u, null);
			}
		}

		/// <summary>
		/// Gets or sets index of Y axis assigned to this series.
		/// Give -1 when you don't want to assign it yet to any Y axis.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets index of Y axis assigned to this series. Give -1 when you don't want to assign it yet to any Y axis. This is a dependency property.")]
		public int AssignYAxisIndex
		{
			get
			{
				return (int)GetValue(AssignYAxisIndexProperty);
			}
			set
			{
				SetValue(AssignYAxisIndexProperty, value);
			}
		}

		/// <summary>
		/// X axis counterpart of `mtxpm`: redraw only when `AssignXAxis` reports a different axis
		/// object.
		/// </summary>
		internal static void mtxpl(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseXY ser = (SeriesBaseXY)d;
			int newI = (int)e.NewValue;

			if (ser.AssignXAxis(newI))
			{
				ser.InvalidateChart(65584u, null);
			}
		}

		/// <summary>
		/// Gets or sets index of X axis assigned to this series.
		/// Give -1 when you don't want to assign it yet to any X axis.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets index of X axis assigned to this series. Give -1 when you don't want to assign it yet to any X axis. This is a dependency property.")]
		public int AssignXAxisIndex
		{
			get
			{
				return (int)GetValue(AssignXAxisIndexProperty);
			}
			set
			{
				SetValue(AssignXAxisIndexProperty, value);
			}
		}


		/// <summary>
		/// Pattern shared by the callbacks below: cast the sender, skip when the mirror field
		/// already holds the value, otherwise copy it and invalidate with a flag specific to the
		/// property. Here the flag is 0.
		/// </summary>
		internal static void muaom(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseXY ser = (SeriesBaseXY)d;
			bool newB = (bool)e.NewValue;

			if (ser.m_bDisableDragging == newB)
			{
				return;
			}

			ser.m_bDisableDragging = newB;
			ser.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Gets or sets if disable dragging from Y axis to another Y axis or from chart to another chart.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if disable dragging from Y axis to another Y axis or from chart to another chart. This is a dependency property.")]
		public bool DisableDragToAnotherAxis
		{
			get
			{
				return (bool)GetValue(DisableDragToAnotherAxisProperty);
			}
			set
			{
				SetValue(DisableDragToAnotherAxisProperty, value);
			}
		}

		#endregion

		#region Visual

		/// <summary>
		/// Keeps `m_bUserInteraction` in step with the `AllowUserInteraction` override; a changed
		/// value invalidates with flag 32. `InteractiveDeviceStateChanged` reads this field to
		/// decide whether to react at all.
		/// </summary>
		internal static void muaon(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseXY ser = (SeriesBaseXY)d;
			bool newB = (bool)e.NewValue;

			if (ser.m_bUserInteraction == newB)
			{
				return;
			}

			bool oldVis = ser.m_bUserInteraction;
			ser.m_bUserInteraction = newB;
			if (ser.m_bUserInteraction != oldVis)
			{
				ser.InvalidateChart(32u, null);
			}
			else
			{
				ser.InvalidateChart(0u, null);
			}
		}

		/// <summary>
		/// Gets or sets series visible state.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets series visible state. This is a dependency property.")]
		public bool Visible
		{
			get
			{
				return (bool)GetValue(VisibleProperty);
			}
			set
			{
				SetValue(VisibleProperty, value);
			}
		}


		/// <summary>
		/// `m_bVisible` gates interaction handling in `InteractiveDeviceStateChanged`; changes
		/// invalidate with flag 32.
		/// </summary>
		internal static void mtuhs(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseXY ser = (SeriesBaseXY)d;
			bool newB = (bool)e.NewValue;

			if (ser.m_bVisible == newB)
			{
				return;
			}

			ser.m_bVisible = newB;
			ser.InvalidateChart(32u, null);
		}

		#endregion

		#region Legend info

		/// <summary>
		/// Legend-related properties invalidate with flag 16.
		/// </summary>
		internal static void mtyqd(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseXY ser = (SeriesBaseXY)d;
			bool newB = (bool)e.NewValue;

			if (ser.m_bShowInLegendBox == newB)
			{
				return;
			}

			ser.m_bShowInLegendBox = newB;
			ser.InvalidateChart(16u, null);
		}

		/// <summary>
		/// Gets or sets if enlists the series title text in Legend box of the chart.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.")]
		public bool ShowInLegendBox
		{
			get
			{
				return (bool)GetValue(ShowInLegendBoxProperty);
			}
			set
			{
				SetValue(ShowInLegendBoxProperty, value);
			}
		}

		/// <summary>
		/// -1, the default, is stored like any other order value; no range check is applied here.
		/// </summary>
		internal static void mtyit(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseXY ser = (SeriesBaseXY)d;
			int newI = (int)e.NewValue;

			if (ser.m_iLegendBoxOrderIndex == newI)
			{
				return;
			}

			ser.m_iLegendBoxOrderIndex = newI;
			ser.InvalidateChart(16u, null);
		}

		/// <summary>
		/// Gets or sets LegendBoxOrderIndex.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets LegendBoxOrderIndex. This is a dependency property.")]
		public int LegendBoxOrderIndex
		{
			get
			{
				return (int)GetValue(LegendBoxOrderIndexProperty);
			}
			set
			{
				SetValue(LegendBoxOrderIndexProperty, value);
			}
		}

		#endregion

		#region Drawing order & behavior

		/// <summary>
		/// Drawing order changes invalidate with flag 0, like `IncludeInAutoFit` below.
		/// </summary>
		internal static void muaoo(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseXY ser = (SeriesBaseXY)d;
			int newI = (int)e.NewValue;

			if (ser.m_iZIndex == newI)
			{
				return;
			}

			ser.m_iZIndex = newI;
			ser.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Gets or sets ZIndex.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets ZIndex. This is a dependency property.")]
		public int ZIndex
		{
			get
			{
				return (int)GetValue(ZIndexProperty);
			}
			set
			{
				SetValue(ZIndexProperty, value);
			}
		}

		/// <summary>
		/// Mirrors `IncludeInAutoFit` into `m_bIncludeInAutoFit` for readers of the field.
		/// </summary>
		internal static void muaop(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseXY ser = (SeriesBaseXY)d;
			bool newB = (bool)e.NewValue;

			if (ser.m_bIncludeInAutoFit == newB)
			{
				return;
			}

			ser.m_bIncludeInAutoFit = newB;
			ser.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Gets or sets if includes series values in automatic fit.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if includes series values in automatic fit. This is a dependency property.")]
		public bool IncludeInAutoFit
		{
			get
			{
				return (bool)GetValue(IncludeInAutoFitProperty);
			}
			set
			{
				SetValue(IncludeInAutoFitProperty, value);
			}
		}


		/// <summary>
		/// The mirrored flag narrows both the hit test in `IsPositionOver` and the clip rectangle
		/// in `muaoh` to the Y axis graph segment, so it invalidates with flag 32.
		/// </summary>
		internal static void muaoq(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseXY ser = (SeriesBaseXY)d;
			bool newB = (bool)e.NewValue;

			if (ser.m_bLimitYToStackSegment == newB)
			{
				return;
			}

			ser.m_bLimitYToStackSegment = newB;
			ser.InvalidateChart(32u, null);
		}

		/// <summary>
		/// Gets or sets if limit Y draw range to segment area when y-axes are stacked. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if limit Y draw range to segment area when y-axes are stacked. This is a dependency property.")]
		public bool LimitYToStackSegment
		{
			get
			{
				return (bool)GetValue(LimitYToStackSegmentProperty);
			}
			set
			{
				SetValue(LimitYToStackSegmentProperty, value);
			}
		}
		#endregion

		#region Value Markers

		/// <summary>
		/// Legend box index changes invalidate with flag 1048576.
		/// </summary>
		internal static void muaor(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseXY ser = (SeriesBaseXY)d;
			int newI = (int)e.NewValue;

			if (ser.m_iLegendBoxIndex == newI)
			{
				return;
			}

			ser.m_iLegendBoxIndex = newI;
			ser.InvalidateChart(1048576u, null);
		}

		/// <summary>
		/// Gets or sets legendbox index.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets legendbox index. This is a dependency property.")]
		public int LegendBoxIndex
		{
			get
			{
				return (int)GetValue(LegendBoxIndexProperty);
			}
			set
			{
				SetValue(LegendBoxIndexProperty, value);
			}
		}

		#endregion

		#region Clip Areas

		/// <summary>
		/// Compares by reference. Editing the list currently assigned does not reach this callback;
		/// `muanm` is also not rebuilt here, only when `muanx` runs.
		/// </summary>
		internal static void muaos(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseXY ser = (SeriesBaseXY)d;
			ClipAreaList newC = (ClipAreaList)e.NewValue;

			if (ser.m_aClipAreas == newC)
			{
				return;
			}

			ser.m_aClipAreas = newC;
			ser.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Gets or sets Clip areas. Can be used to clip rendering of series data on axis x or y range. This is a dependency property.
		/// </summary>
		[Description("Gets or sets Clip areas. Can be used to clip rendering of series data on axis x or y range. This is a dependency property.")]
		public ClipAreaList ClipAreas
		{
			get
			{
				return (ClipAreaList)GetValue(ClipAreasProperty);
			}
			set
			{
				SetValue(ClipAreasProperty, value);
			}
		}

		#endregion


		#region Dependency property validation

		internal static object mtxpo(DependencyObject d, object baseValue)
		{
			SeriesBaseXY ser = (SeriesBaseXY)d;
			int propVal = (int)baseValue;

			// Clamps a Y axis index to the last existing axis: with 3 axes, 7 becomes 2; with no Y
			// axis list, the cap is -1. Negative values, or a chart without a usable XY view, pass
			// through unchanged.
			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(ser.m_chart, false) && ser.m_chart.m_viewXY != null && 0 <= propVal)
			{
				int count = ser.m_chart.m_viewXY.m_listYAxes != null ? ser.m_chart.m_viewXY.m_listYAxes.Count - 1 : -1;
				if (count < propVal)
				{
					return count;
				}
			}
			return propVal;
		}

		internal static object mtxpn(DependencyObject d, object baseValue)
		{
			SeriesBaseXY ser = (SeriesBaseXY)d;
			int propVal = (int)baseValue;

			// X axis version of `mtxpo`: an index above the last X axis is lowered to the last
			// index.
			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(ser.m_chart, false) && ser.m_chart.m_viewXY != null && 0 <= propVal)
			{
				int count = ser.m_chart.m_viewXY.m_listXAxes != null ? ser.m_chart.m_viewXY.m_listXAxes.Count - 1 : -1;
				if (count < propVal)
				{
					return count;
				}
			}
			return propVal;
		}

		internal static bool muaot(object value)
		{
			// -1 is the lowest accepted value, meaning "no axis assigned".
			int propVal = (int)value;
			return -1 <= propVal;
		}

		#endregion

		#endregion

		#region EVENTS

		/// <summary>
		/// The method pointer type needed for BeforeSeriesRendering-event.
		/// </summary>
		/// <param name="sender">Sender node.</param>
		/// <param name="e">Event args.</param>
		[Description("The delegate to use for handlers that receive the BeforeSeriesRendering event.")]
		public delegate void BeforeSeriesRenderingEventHandler(object sender, BeforeSeriesRenderingEventArgs e);

		/// <summary>
		/// Not serialized, so handlers are never persisted with the series.
		/// </summary>
		[NonSerialized]
		private BeforeSeriesRenderingEventHandler m_beforeSeriesRendering;

		/// <summary>
		/// Occurs just before the rendering of the series takes place.
		/// </summary>
		[Description("Occurs just before the rendering of the series takes place.")]
		public event BeforeSeriesRenderingEventHandler BeforeSeriesRendering
		{
			add
			{
				// Lock-free add: read the handler list, build the combined delegate and publish it
				// with `CompareExchange`. If another thread changed the field meanwhile, the
				// returned value differs from `prevState` and the loop retries with it.
				var handlers = m_beforeSeriesRendering;
				BeforeSeriesRenderingEventHandler prevState;

				do
				{
					prevState = handlers;
					var newState = (BeforeSeriesRenderingEventHandler)Delegate.Combine(prevState, value);
					handlers = System.Threading.Interlocked.CompareExchange(ref m_beforeSeriesRendering, newState, prevState);
				}
				while (handlers != prevState);
			}
			remove
			{
				// Same compare-and-swap retry as `add`, using `Delegate.Remove`.
				var handlers = m_beforeSeriesRendering;
				BeforeSeriesRenderingEventHandler prevState;

				do
				{
					prevState = handlers;
					var newState = (BeforeSeriesRenderingEventHandler)Delegate.Remove(prevState, value);
					handlers = System.Threading.Interlocked.CompareExchange(ref m_beforeSeriesRendering, newState, prevState);
				}
				while (handlers != prevState);
			}
		}

		#endregion

		/// <summary>
		/// Set null to clear all clip area settings.
		/// </summary>
		public void SetClipAreas(ClipAreaList clipAreas)
		{
			// `ChildPropertyChanged` with `source == this` adds flag 32 when the series has an
			// owner. Null is allowed and makes `muanx` produce a null merged list.
			m_aClipAreas = clipAreas;
			ChildPropertyChanged(this, this, 0u, "");
		}

		/// <summary>
		/// Gets series clip areas or returns null when no clip areas set.
		/// </summary>
		public ClipAreaList GetClipAreas()
		{
			// Returns the field set by `SetClipAreas` or the `ClipAreas` callback, not the
			// dependency property value.
			return m_aClipAreas;
		}

		/// <summary>
		/// Merges overlapping clip areas into `muanm`. Entries are sorted by normalised begin; each
		/// unused entry absorbs every later unused entry of the same direction that overlaps it,
		/// and absorbed indices go into `used`. Example: X[3,1] is normalised to [1,3], X[2,8]
		/// overlaps it, so begin=min(1,2,8)=1 and end=max(3,8,2)=8, giving [1,8]; a later X[9,10]
		/// stays separate. Overlap is tested against the entry as it stood, not the growing merged
		/// range.
		/// </summary>
		internal void muanx()
		{
			if (m_aClipAreas != null && 0 < m_aClipAreas.Count)
			{
				List<ClipArea> ranges = new List<ClipArea>(m_aClipAreas);
				ranges.Sort(m_clipAreaComparison);

				ClipAreaList optClipAreas = new ClipAreaList();
				HashSet<int> used = new HashSet<int>(ranges.Count);

				for (int i = 0; i < ranges.Count; i++)
				{
					if (!used.Contains(i))
					{
						ClipArea ca = ranges[i];
						double begin = ca.m_Begin, end = ca.m_End;
						if (end < begin)
						{
							global::ElvaRo.RenderingEngine.Tools.Swap(ref begin, ref end);
						}

						for (int j = i + 1; j < ranges.Count; j++)
						{
							if (!used.Contains(j) && ClipAreasOverlap(ca, ranges[j]))
							{
								used.Add(j);

								begin = Math.Min(begin, ranges[j].m_Begin);
								begin = Math.Min(begin, ranges[j].m_End);

								end = Math.Max(end, ranges[j].m_End);
								end = Math.Max(end, ranges[j].m_Begin);
							}
						} // for j

						ca.m_Begin = begin;
						ca.m_End = end;

						optClipAreas.Add(ca);
					}
				}

				muanm = optClipAreas;
			}
			else
			{
				muanm = null;
			}
		}

		/// <summary>
		/// Both ranges are put into begin ≤ end order first. Areas of different direction never
		/// overlap. Touching counts: [0,2] and [2,4] overlap because 2 lies in both.
		/// </summary>
		private bool ClipAreasOverlap(ClipArea current, ClipArea next)
		{
			if (current.m_End < current.m_Begin)
			{
				global::ElvaRo.RenderingEngine.Tools.Swap(ref current.m_End, ref current.m_Begin);
			}
			if (next.m_End < next.m_Begin)
			{
				global::ElvaRo.RenderingEngine.Tools.Swap(ref next.m_End, ref next.m_Begin);
			}

			if (current.m_ClipDirection == next.m_ClipDirection)
			{
				// next begins on current range begin-end:
				if (next.m_Begin <= current.m_Begin && current.m_Begin <= next.m_End ||
					next.m_Begin <= current.m_End && current.m_End <= next.m_End ||
					current.m_Begin <= next.m_Begin && next.m_Begin <= current.m_End ||
					current.m_Begin <= next.m_End && next.m_End <= current.m_End)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Orders by normalised begin only; equal begins compare as 0, and `List.Sort` is unstable,
		/// so such entries may come out in either order.
		/// </summary>
		private int CompareClipAreas(ClipArea first, ClipArea second)
		{
			if (first.m_End < first.m_Begin)
			{
				global::ElvaRo.RenderingEngine.Tools.Swap(ref first.m_End, ref first.m_Begin);
			}
			if (second.m_End < second.m_Begin)
			{
				global::ElvaRo.RenderingEngine.Tools.Swap(ref second.m_End, ref second.m_Begin);
			}

			if (first.m_Begin < second.m_Begin)
			{
				return -1;
			}

			if (second.m_Begin < first.m_Begin)
			{
				return 1;
			}

			return 0;
		}

		/// <summary>
		/// Determines whether this instance can handle user interaction.
		/// </summary>
		/// <param name="args">UserInteractiveDeviceEventArgs</param>
		/// <param name="eventType">UserInteractiveDeviceEventType</param>
		/// <param name="device">Device state.</param>
		/// <param name="cursorHandled">bool</param>
		/// <param name="optionA">bool</param>
		/// <param name="optionB">bool</param>
		/// <returns>
		/// True if consumed, else false.
		/// </returns>
		internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus device, bool cursorHandled, bool optionA, bool optionB)
		{
			// A hidden or non-interactive series consumes nothing. Losing interactivity also
			// forces the state back to `Idle`, so no stale selection or drag survives.
			if (!m_bVisible || !m_bUserInteraction)
			{
				if (!m_bUserInteraction)
				{
					m_interactionState = UserInteractiveObject.InteractionState.Idle;
				}

				return false;
			}

			// The base class updates the shared pointer fields (`m_iMouseX/Y`, `m_iMouseDownX/Y`,
			// `m_bMouseIsOver`, `m_interactionState`) that the rules below read.
			bool bConsumed = base.InteractiveDeviceStateChanged(args, eventType, device, cursorHandled, optionA, optionB);

			//Drag handling
			if (!m_bDisableDragging && m_interactionState == UserInteractiveObject.InteractionState.Selecting && eventType == UserInteractiveDeviceEventType.Moved &&
				Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY) > 5)
			{
				// A drag starts once the pointer has moved more than 5 px (Manhattan distance)
				// from the button-down point while selecting. For example, down at (10,10) and now
				// at (14,12) gives 4+2=6, which is more than 5, so it is a drag.
				m_interactionState = UserInteractiveObject.InteractionState.Drag;
				SetItemDragStartPosition();
				bConsumed = true;
			}

			// The cursor shape is set only when no other object has already claimed it for this
			// event.
			if (!cursorHandled)
			{
				SetProperCursor();
			}

			// Click
			if (eventType == UserInteractiveDeviceEventType.ButtonClicked || eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
			{
				// A click or double-click within 5 px of the press, still over the series, becomes
				// `Selected` or `Open`; released away from the series, it returns to `Idle`.
				// Either way the event is consumed if the previous state was not `Idle`.
				if (m_enumPrevState != UserInteractiveObject.InteractionState.Idle)
				{
					if (m_bMouseIsOver && Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY) <= 5)
					{
						m_interactionState = eventType == UserInteractiveDeviceEventType.ButtonClicked ?
							UserInteractiveObject.InteractionState.Selected : UserInteractiveObject.InteractionState.Open;
					}
					else if (!m_bMouseIsOver)
					{
						m_interactionState = UserInteractiveObject.InteractionState.Idle;
					}

					bConsumed = true;
				}
			}
			// Up
			else if (eventType == UserInteractiveDeviceEventType.ButtonUp)
			{
				// Finishing a drag reports `Release`.
				if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
				{
					m_interactionState = UserInteractiveObject.InteractionState.Release;
					bConsumed = true;
				}

				// A button-up near the press point while still over the series also becomes
				// `Release`; away from the series, the state returns to `Idle`.
				if (m_enumPrevState != UserInteractiveObject.InteractionState.Idle)
				{
					if (m_bMouseIsOver && Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY) <= 5)
					{
						m_interactionState = UserInteractiveObject.InteractionState.Release;
					}
					else if (!m_bMouseIsOver)
					{
						m_interactionState = UserInteractiveObject.InteractionState.Idle;
					}

					bConsumed = true;
				}
			}

			// Any state change flags a redraw of the series highlight.
			if (m_interactionState != m_enumPrevState)
			{
				m_bRefreshDraw = true;
			}

			return bConsumed;
		}


		/// <summary>
		/// Tests position for highlighting.
		/// </summary>
		/// <param name="x">X-coordinate.</param>
		/// <param name="y">Y-coordinate.</param>
		/// <param name="useDIP">Define if use Device Independent Pixel for X- and Y-coordinates.</param>
		/// <returns>True when is over drawn element.</returns>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// Coarse hit test: it needs both axes, the chart and its renderer. Everything else is
			// judged only against the plot area, not against drawn data.
			if (m_axisX == null || m_axisY == null || m_chart == null || m_chart.m_rd == null)
			{
				return false;
			}

			if (useDIP)
			{
				UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
			}

			// With `LimitYToStackSegment`, points above or below this axis's graph segment are
			// misses.
			if (m_bLimitYToStackSegment && m_axisY != null)
			{
				m_axisY.GetGraphSegmentTopAndHeight(out float top, out float height);
				if (y < top || top + height < y)
				{
					return false;
				}
			}

			var view = m_owner as Views.ViewXY.ViewXY;
			if (view != null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
			{
				// Inside the client area minus the view margins. For example, width 800 with left
				// margin 50 and right margin 20 accepts x from 50 to 780.
				if (y < view.m_iMarginTop || m_chart.m_iClientSizeH - view.m_iMarginBottom < y ||
					x < view.m_iMarginLeft || m_chart.m_iClientSizeW - view.m_iMarginRight < x)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// With a null axis or an empty `mudcv` list, any point passes. Otherwise the point must
		/// lie in at least one of the listed rectangles.
		/// </summary>
		internal static bool muaoa(int x, int y, AxisX axis)
		{
			if (axis != null && 0 < axis.mudcv.Count)
			{
				foreach (RectangleRD rect in axis.mudcv)
				{
					if (rect.Contains(x, y))
					{
						return true;
					}
				}

				return false;
			}

			return true;
		}

		internal void muaob(ref bool cancel)
		{
			// Handlers share one args object and run in order, so the last handler's
			// `CancelSeriesRendering` value decides. With no handlers, `cancel` is false.
			bool bCancel = false;
			if (m_beforeSeriesRendering != null)
			{
				BeforeSeriesRenderingEventArgs args = new BeforeSeriesRenderingEventArgs();
				args.CancelSeriesRendering = bCancel;
				args.Series = this;

				m_beforeSeriesRendering(this, args);

				bCancel = args.CancelSeriesRendering;
			}
			cancel = bCancel;
		}

		/// <summary>
		/// Saves series data to CSV file.
		/// </summary>
		/// <param name="file">File name (may not exist)</param>
		/// <param name="separator">separator, EXCEL uses world settings</param>
		/// <returns>true on success</returns>
		public virtual bool SaveToCSV(string file, SeparatorCSV separator)
		{
			// Base series have nothing to export and report failure; derived series override this.
			return false;
		}

		internal double ParseCsvDouble(string text)
		{
			// Commas become dots before an invariant-culture parse, so "1,5" reads as 1.5.
			// "1.234,5" becomes "1.234.5", fails and yields NaN. Any parse failure, including a
			// null string, returns NaN instead of throwing.
			double dVal = double.NaN;
			try
			{
				text = text.Replace(',', '.');

				// Always use invariant culture to avoid errors with different number formats.
				dVal = double.Parse(text, CultureInfo.InvariantCulture);
			}
			catch
			{
			}

			return dVal;
		}

		/// <summary>
		/// Loads series data from CSV file.
		/// </summary>
		/// <param name="fileName">File name</param>
		/// <param name="separator">Value separator</param>
		/// <returns>True when data is loaded successfully.</returns>
		public virtual bool LoadFromCSV(string fileName, SeparatorCSV separator)
		{
			// Base series load nothing and report failure.
			return false;
		}

		/// <summary>
		/// Gives series data as string.
		/// </summary>
		/// <returns>The series data as string.</returns>
		public override string ToString()
		{
			// The base series has no data to render as text.
			return "";
		}

		internal override bool SetSubNodeOwners(IChartNodeInt owner)
		{
			// Runs when the owner chain is set. An unresolved axis is looked up from its stored
			// index; an already resolved axis keeps its object and has its index recomputed from
			// its position in the view. X is handled before Y, and any change on either side makes
			// the result true.
			bool bChanged = base.SetSubNodeOwners(owner);

			if (m_axisX == null)
			{
				bChanged |= AssignXAxis(m_iAssignXAxisIndex);
			}
			else
			{
				bChanged |= UpdateXAxisIndex(m_axisX, ref m_iAssignXAxisIndex);
			}

			if (m_axisY == null)
			{
				bChanged |= AssignYAxis(m_iAssignYAxisIndex);
			}
			else
			{
				bChanged |= UpdateYAxisIndex(m_axisY, ref m_iAssignYAxisIndex);
			}

			return bChanged;
		}

		private bool UpdateXAxisIndex(AxisX axis, ref int index)
		{
			// Reads the field `m_axisX`, not the `axis` argument; callers pass that same field. If
			// the axis is no longer in the view's list, the index becomes -1. A non-`ViewXY` owner
			// leaves the index unchanged and returns false.
			int oldIdx = index;
			var view = m_owner as Views.ViewXY.ViewXY;
			if (view != null)
			{
				view.GetXAxisLocation(this);
				index = view.m_listXAxes.IndexOf(m_axisX);
			}
			return oldIdx != index;
		}

		private bool UpdateYAxisIndex(AxisY axis, ref int index)
		{
			// Y counterpart of `UpdateXAxisIndex`, with the same -1 result for an axis missing
			// from the list.
			int oldIdx = index;
			var view = m_owner as Views.ViewXY.ViewXY;
			if (view != null)
			{
				view.GetYAxisLocation(this);
				index = view.m_listYAxes.IndexOf(m_axisY);
			}
			return oldIdx != index;
		}

		internal override void ChildPropertyChanged(object sender, object source, uint flags, string propertyName)
		{
			// With an owner, flags are widened by the kind of child that changed: point shape and
			// line styles add 32 and 64, fills and titles add 64, error bars add 32, and a change
			// raised by the series itself adds 32. The call is always forwarded with this series
			// as sender, and without an owner the flags go through untouched.
			if (m_owner != null)
			{
				if (source is PointShapeStyle && sender is PointShapeStyle)
				{
					flags = flags | 32u;
					flags = flags | 64u;
				}
				else if (source is LineStyle)
				{
					flags = flags | 32u;
					flags = flags | 64u;
					if (this is FreeformPointLineSeries)
					{
						((FreeformPointLineSeries)this).UpdateLinePen();
					}
				}
				else if (source is Fill)
				{
					flags = flags | 64u;
				}
				else if (source is ErrorBarSettings)
				{
					flags = flags | 32u;
				}
				else if (source is TitleBase)
				{
					flags = flags | 64u;
				}
				else if (source == this)
				{
					flags = flags | 32u;
				}

				if (this is BarSeries)
				{
					BarSeries bar = (BarSeries)this;
					if (sender == bar.m_fill)
					{
						// Each per-bar fill is disposed and replaced by a new `Fill` built from
						// `bar.m_fill`, so every entry holds its own instance rather than a shared
						// one.
						foreach (Fill f in bar.m_barRenderingData.m_fills)
						{
							f.Dispose();
						}

						for (int i = 0; i < bar.m_barRenderingData.m_fills.Count; i++)
						{
							//No copy paste. Apprearance changes depending on LegendBox orientation, if the same object instance used. WPF, Silverlight.
							bar.m_barRenderingData.m_fills[i] = new Fill(bar.m_fill);
						}
						flags = flags | 32u;
						flags = flags | 64u;
					}
				}
				else if (this is Band)
				{
					Band band = (Band)this;
					if (sender == band.m_fill)
					{
						flags = flags | 32u;
						flags = flags | 64u;
					}
				}
			}

			base.ChildPropertyChanged(this, source, flags, propertyName);
		}

		/// <summary>
		/// Binary search for the data index closest to the given value.
		/// </summary>
		/// <returns>Index where located either close to double value given as input parameter.</returns>
		internal static int GetNearestIndex(IDataReader reader, double value, int count)
		{
			// Binary search over X values read through `reader`, for data sorted ascending in X.
			// Empty data returns -1. Example: X=[0,10,20,30] and value 12. Mid 1 (10<12) sets
			// iMin=1; mid 2 (20>12) sets iMax=2; mid 1 equals iMin, so the final step compares
			// X[0]=0 (distance 12), X[1]=10 (distance 2) and X[2]=20 (distance 8), and returns 1.
			if (count < 1)
			{
				return -1;
			}

			int iMin = 0, iMax = count - 1;

			int iBeginMin, iBeginMax, iMid;
			double dVal;
			iBeginMin = iMin;
			iBeginMax = iMax;

			while (true)
			{
				iMid = (iMin + iMax) / 2;
				dVal = reader.getX(iMid);

				// When the midpoint X is NaN, the bounds are walked inward past NaN values to find
				// real neighbours. If only NaNs turn up, it returns `iBeginMax` when that X is
				// real and the lower bound never moved, otherwise -1. If a bound moved, the search
				// restarts with the new bounds; otherwise it falls back to the saved bounds and
				// uses iMin as the midpoint.
				bool bValuesWere_NaN = ChartTools.IsNaN(dVal) && iMin != iMax;
				if (bValuesWere_NaN)
				{
					bool mbFoundSolution = true;
					int iMinIdxTemp = iMin, iMaxIdxTemp = iMax;
					while (mbFoundSolution && iMin < iMid)
					{
						dVal = reader.getX(++iMin);
						mbFoundSolution = ChartTools.IsNaN(dVal);
						if (!mbFoundSolution)
						{
							if (value < dVal)
							{
								iMin = iBeginMin;
							}
							else
							{
								iBeginMin = iMin;
							}
						}
					}

					if (mbFoundSolution)
					{
						if (iMin == iMid)
						{
							iMin = iBeginMin;
						}
					}
					else if (iMin == iMinIdxTemp)
					{
						mbFoundSolution = true;
					}

					while (mbFoundSolution && iMin < iMax)
					{
						dVal = reader.getX(--iMax);
						mbFoundSolution = ChartTools.IsNaN(dVal);
						if (!mbFoundSolution)
						{
							if (value <= dVal)
							{
								iBeginMax = iMax;
							}
							else
							{
								iMax = iBeginMax;
								break;
							}
						}
					}

					if (mbFoundSolution)
					{
						if (iMin == iMinIdxTemp && !ChartTools.IsNaN(reader.getX(iBeginMax)))
						{
							return iBeginMax;
						}

						return -1;
					}

					if (iMin != iMax)
					{
						if (iMin != iMinIdxTemp || iMax != iMaxIdxTemp)
						{
							continue;
						}
						iMin = iBeginMin;
						iMax = iBeginMax;
						iMid = iMin;
						dVal = reader.getX(iMid);
					}
					else
					{
						iMid = iMin;
					}
				}

				// Bounds are adjacent, so the search ends by comparing iMid with its lower
				// neighbour and with the saved upper bound. An exact hit returns at once.
				if (iMid == iMin)
				{
					// Check the closest item too to push the value where near edge of the chart
					double delta = Math.Abs(dVal - value);
					if (delta <= double.Epsilon)
					{
						return iMid;
					}

					iMin = iMid - 1;
					if (iMin < 0)
					{
						iMin = 0;
					}
					iMax = iBeginMax;
					double dMinValue, dMaxValue;

					bool bHasNaN = ChartTools.IsNaN(delta);
					// With a NaN at iMid, the neighbours are moved outward past NaN values before
					// comparing.
					if (bHasNaN)
					{
						while (iMin >= 0 && ChartTools.IsNaN(reader.getX(iMin)))
						{
							iMin--;
						}

						while (ChartTools.IsNaN(reader.getX(iMax)) && iMax < count)
						{
							iMax++;
						}
					}

					dMinValue = reader.getX(iMin);
					dMaxValue = reader.getX(iMax);

					if (bHasNaN)
					{
						if (ChartTools.IsNaN(dMinValue) && ChartTools.IsNaN(dMaxValue))
						{
							// With no real neighbour on either side, the middle of the whole data
							// range is returned as a fallback.
							return count / 2;
						}
						if (!ChartTools.IsNaN(dMinValue) && ChartTools.IsNaN(dMaxValue))
						{
							return iMin;
						}
						if (ChartTools.IsNaN(dMinValue) && !ChartTools.IsNaN(dMaxValue))
						{
							return iMax;
						}
						if (Math.Abs(dMinValue - value) < Math.Abs(dMaxValue - value))
						{
							return iMin;
						}
						return iMax;
					}

					// Without NaN at iMid, a NaN neighbour loses and the choice is between iMid
					// and the real neighbour.
					if (ChartTools.IsNaN(dMinValue) && ChartTools.IsNaN(dMaxValue))
					{
						return iMid;
					}
					if (!ChartTools.IsNaN(dMinValue) && ChartTools.IsNaN(dMaxValue))
					{
						if (delta < Math.Abs(dMinValue - value))
						{
							return iMid;
						}
						return iMin;
					}
					if (ChartTools.IsNaN(dMinValue) && !ChartTools.IsNaN(dMaxValue))
					{
						if (delta < Math.Abs(dMaxValue - value))
						{
							return iMid;
						}
						return iMax;
					}
					// The upper neighbour wins only if it is no farther than iMid and strictly
					// closer than the lower one; the lower wins if strictly closer than iMid; ties
					// otherwise go to iMid.
					double dBlocked = Math.Abs(dMinValue - value), dMaxValDelta = Math.Abs(dMaxValue - value);
					if (dMaxValDelta <= delta && dMaxValDelta < dBlocked)
					{
						return iMax;
					}
					if (dBlocked < delta)
					{
						return iMin;
					}
					return iMid;
				}

				// Bounds move to iMid, not past it, so the range narrows to two adjacent indices.
				// That is when iMid == iMin triggers the final comparison above.
				if (dVal < value)
				{
					iMin = iMid;
				}
				else if (value < dVal)
				{
					iMax = iMid;
				}
				else
				{
					return iMid;
				}

				iBeginMin = iMin;
				iBeginMax = iMax;
			}
		}


		

		#region CLIPPING

		internal void muaog(List<PointFloat> points, List<bool> sourceFlags, float firstX, long firstIndex, int firstCount, float lastX, long lastIndex, int lastCount, PointFloat position, ref PointFloat nearestPoint, ref long nearestIndex, ref int nearestCount, ref float minDistSq)
		{
			// Scans `points` as consecutive (start, end) pairs and updates the nearest point, its
			// index, count and squared distance. For the four line-type series, the Y on the
			// segment at the cursor X replaces the result whenever the cursor lies over the
			// segment. Other series use the perpendicular distance and replace the result only
			// when it is not farther.
			bool line = this is ProgressiveSingleLineSeriesBase || this is LiteLineSeries || this is SampleDataBlockSeries || this is DigitalLineSeries;

			int first = m_axisX.muddq(position.X);
			m_axisX.mudej((int)position.X, 0, first, true);

			for (int i = 0; i < points.Count; i += 2)
			{
				PointFloat p1 = points[i];
				PointFloat p2 = points[i + 1];

				// Zero-length pairs are skipped, since they define no line to measure against.
				if (p1.RDConv() != p2.RDConv())
				{
					#region Line

					if (line)
					{
						float x1 = p1.X;
						float y1 = p1.Y;
						float x2 = p2.X;
						float y2 = p2.Y;

						if (x2 < x1)
						{
							global::ElvaRo.RenderingEngine.Tools.Swap(ref x1, ref x2);
							global::ElvaRo.RenderingEngine.Tools.Swap(ref y1, ref y2);
						}

						float dCoordX = position.X;
						if (x1 <= dCoordX && dCoordX <= x2)
						{
							float dSlope = x2 - x1;
							float dSlopeY = y2 - y1;
							int iCoordY;
							// A segment narrower than 1 px takes the midpoint Y to avoid dividing
							// by a tiny width; y1=100 and y2=140 give 120. Otherwise Y is
							// interpolated: (0,100) to (10,140) at X=5 gives 100+5/10*40=120.
							if (-1 < dSlope && dSlope < 1)
							{
								iCoordY = (int)((y1 + y2) / 2f);
							}
							else
							{
								iCoordY = (int)(y1 + (dCoordX - x1) / dSlope * dSlopeY);
								// If y1 lies outside the int range, Y is recomputed from the other
								// endpoint instead.
								if (y1 < int.MinValue || int.MaxValue < y1)
								{
									iCoordY = (int)(y2 - (x2 - dCoordX) / dSlope * dSlopeY);
								}
							}

							nearestPoint.X = position.X;
							nearestPoint.Y = iCoordY;
							// Only the vertical offset is squared here, since the nearest point
							// was placed directly at the cursor X.
							minDistSq = position.Y - iCoordY;
							minDistSq *= minDistSq;
							nearestCount = 1;

							// The index is chosen by which reference X, `firstX` or `lastX`, lies
							// closer to the segment end.
							if (Math.Abs(firstX - p2.X) < Math.Abs(lastX - p2.X))
							{
								nearestIndex = firstIndex;
							}
							else
							{
								nearestIndex = lastIndex;
							}
						}
					}
					#endregion
					#region Progressive Line
					else
					{
						PointFloat p;
						float dSq, dTo;

						// When the perpendicular projection yields NaN, the two endpoints are
						// measured individually instead.
						dSq = MathRoutines.PointDistanceFromLineSquared(p1, p2, position, out p, out dTo);
						if (float.IsNaN(dSq))
						{
							dSq = MathRoutines.RelativeDistanceOfPoints(p1, position);
							if (dSq <= minDistSq)
							{
								minDistSq = dSq;
								nearestPoint = p1;

								if (Math.Abs(firstX - p1.X) < Math.Abs(lastX - p1.X))
								{
									// A negative index marks a result that does not map to exactly
									// one flagged source point, because the endpoint is unflagged
									// or the count is not 1.
									nearestIndex = sourceFlags != null && sourceFlags[i] && firstCount == 1 ? firstIndex : -firstIndex;
									nearestCount = firstCount;
								}
								else
								{
									nearestIndex = sourceFlags[i] && sourceFlags[i] && lastCount == 1 ? lastIndex : -lastIndex;
									nearestCount = lastCount;
								}
							}

							dSq = MathRoutines.RelativeDistanceOfPoints(p2, position);
							if (dSq <= minDistSq)
							{
								minDistSq = dSq;
								nearestPoint = p2;

								if (Math.Abs(firstX - p2.X) < Math.Abs(lastX - p2.X))
								{
									nearestIndex = sourceFlags[i + 1] && firstCount == 1 ? firstIndex : -firstIndex;
									nearestCount = firstCount;
								}
								else
								{
									nearestIndex = sourceFlags[i + 1] && lastCount == 1 ? lastIndex : -lastIndex;
									nearestCount = lastCount;
								}
							}
						}
						else if (dSq <= minDistSq)
						{
							minDistSq = dSq;
							nearestPoint = p;

							if (Math.Abs(firstX - p2.X) < Math.Abs(lastX - p2.X))
							{
								nearestIndex = firstIndex;
							}
							else
							{
								nearestIndex = lastIndex;
							}

							float x1 = MathRoutines.DistanceOfPoints(p1, p);
							float x2 = MathRoutines.DistanceOfPoints(p2, p);
							float len = x1 + x2;
							// Records where on the segment the nearest point lies, measured from
							// p2.
							muanq = x2 / len;
						}
					}
					#endregion
				}
			} // for i
		}
		/// <summary>
		/// Clips one screen segment to `rect` (narrowed to the Y axis graph segment when
		/// `LimitYToStackSegment` is set). It then splits the result into the pieces that fall
		/// between merged clip areas. The pieces are returned as a list of start/end pairs, or null
		/// when the segment misses the rectangle entirely. A zero-length segment is returned
		/// unchanged.
		/// </summary>
		internal List<PointFloat> muaoh(PointFloat start, PointFloat end, RectangleRD rect, global::tasqq dataRange, int firstIndex)
		{
			List<PointFloat> retVal = new List<PointFloat>();
			if (start.RDConv() == end.RDConv())
			{
				retVal.Add(start);
				retVal.Add(end);
				return retVal;
			}

			ClipSegment ps;
			ps.Start = start;
			ps.End = end;

			bool bChanged = false;
			m_axisY.GetGraphSegmentTopAndHeight(out float top, out float height);
			if (m_bLimitYToStackSegment)
			{
				rect.Y = top;
				rect.Height = height;
			}

			// The inside flags steer both the rectangle clip below and the final fallback at the
			// end of the method.
			ps.StartInside = rect.Contains(start.RDConv());
			ps.EndInside = rect.Contains(end.RDConv());
			if (!(ps.StartInside && ps.EndInside))
			{
				#region if not both inside, test clip

				var p = MathRoutines.AlignedRectLineIntersections(rect, ps.Start.RDConv(), ps.End.RDConv()).ConvertAll(q => q.ToChart());

				// Zero intersections means the segment lies fully outside; one means one end is
				// inside and is kept while the other is moved to the edge; two means both ends
				// were outside but the line crosses the rectangle.
				switch (p.Count)
				{
				case 0:
					// both filtered
					return null;

				case 1:
					// one filtered
					if (ps.StartInside)
					{
						ps.End = p[0];
						ps.EndInside = true;
					}
					else
					{
						ps.Start = p[0];
						ps.StartInside = true;
					}
					bChanged = true;
					break;

				case 2:
					// both inside
					ps.StartInside = ps.EndInside = true;
					ps.Start = p[0];
					ps.End = p[1];
					break;
				}
				#endregion
			}

			bool xReversed = m_axisX.m_bReversed;
			bool yReversed = m_axisY.m_bReversed;

			// X pass: `muanm` is sorted by begin, so areas are visited left to right in value
			// order. `last` holds the previous area's end value and `X1` the screen X where the
			// current visible gap starts. Each gap from `X1` to an area's begin clips the segment,
			// then `X1` jumps to that area's end. For example, with rect X 0..100 and an area at
			// 30..50, the gap is [0,30] and `X1` becomes 50.
			if (muanm != null && 0 < muanm.Count)
			{
				#region  Clip areas

				float X1 = rect.X;
				if (xReversed)
				{
					X1 = rect.Right;
				}

				double last = m_axisX.m_dMinimum;
				for (int i = 0; i < muanm.Count; i++)
				{
					ClipArea range = muanm[i];

					if (range.m_ClipDirection == ClipDirection.X &&
						!(range.m_End <= dataRange.Minimum || dataRange.Maximum <= range.m_Begin || range.m_End <= last))
					{
						last = range.m_End;
						float clippedRngTo = m_axisX.muddu(last, false, dataRange);

						RectangleRD recXRange = default(RectangleRD);
						recXRange.Y = rect.Y;
						recXRange.Height = rect.Height;

						float dCoordX;
						dCoordX = m_axisX.muddu(range.m_Begin, false, dataRange);

						if (xReversed)
						{
							recXRange.X = dCoordX;
							recXRange.Width = X1 - dCoordX;
							X1 = clippedRngTo;
						}
						else
						{
							recXRange.X = X1;
							recXRange.Width = dCoordX - X1;
							X1 = clippedRngTo;
						}

						// Gaps narrower than 1 px are not drawn.
						if (!(recXRange.Width < 1) && ClipSegmentToRectangle(recXRange, ref start, ref end, ref bChanged, ref ps))
						{
							retVal.Add(start);
							retVal.Add(end);
						}
					}
				}

				// Handles the stretch between the last X area and the far plot edge. `dTemp` ends
				// as `X1` when an area starts beyond the far edge, or as the end coordinate of the
				// last X area examined; the part of the segment from there to the edge is then
				// clipped.
				if (!((xReversed && X1 == rect.Left) || (!xReversed && X1 == rect.X)))
				{
					float x1 = rect.Left;
					float x2 = rect.Right;
					if (xReversed)
					{
						x1 = rect.Right;
						x2 = rect.Left;
					}

					float dTemp = float.NaN;
					bool bMatch = false;
					for (int i = 0; i < muanm.Count; i++)
					{
						var clipArea = muanm[i];
						if (clipArea.m_ClipDirection == ClipDirection.X)
						{
							x1 = m_axisX.muddu(clipArea.m_Begin, false, dataRange);
							dTemp = m_axisX.muddu(clipArea.m_End, false, dataRange);

							if (xReversed)
							{
								if (dTemp <= x2 && x2 <= x1)
								{
									bMatch = true;
									break;
								}
								if (x1 < x2)
								{
									dTemp = X1;
									break;
								}
							}
							else
							{
								if (x1 <= x2 && x2 <= dTemp)
								{
									bMatch = true;
									break;
								}
								if (x2 < x1)
								{
									dTemp = X1;
									break;
								}
							}
						}
					} // for

					if (bMatch)
					{
						RectangleRD recXRange = default(RectangleRD);
						if (xReversed)
						{
							recXRange.X = rect.Left;
							recXRange.Width = dTemp - rect.Left;
						}
						else
						{
							recXRange.X = dTemp;
							recXRange.Width = rect.Right - dTemp;
						}
						recXRange.Y = rect.Y;
						recXRange.Height = rect.Height;

						if (!(recXRange.Width < 1 || !ClipSegmentToRectangle(recXRange, ref start, ref end, ref bChanged, ref ps)))
						{
							retVal.Add(start);
							retVal.Add(end);
						}
					}
					else if (!float.IsNaN(dTemp))
					{
						RectangleRD recXRange = default(RectangleRD);
						if (xReversed)
						{
							recXRange.X = rect.Left;
							recXRange.Width = dTemp - rect.Left;
						}
						else
						{
							recXRange.X = dTemp;
							recXRange.Width = rect.Right - dTemp;
						}
						recXRange.Y = rect.Y;
						recXRange.Height = rect.Height;

						if (!(recXRange.Width < 1 || !ClipSegmentToRectangle(recXRange, ref start, ref end, ref bChanged, ref ps)))
						{
							retVal.Add(start);
							retVal.Add(end);
						}
					}
				}
				#endregion

				// If the X pass produced no pieces, the whole rectangle-clipped segment goes on to
				// the Y pass, provided both ends are inside.
				List<PointFloat> afterX = new List<PointFloat>();
				if (0 < retVal.Count)
				{
					afterX.AddRange(retVal);
				}
				else if (retVal.Count < 1 && ps.StartInside && ps.EndInside)
				{
					afterX.Add(ps.Start);
					afterX.Add(ps.End);
				}

				List<PointFloat> afterY = new List<PointFloat>();

				// The Y gaps start from the bottom edge, or from the top edge when the Y axis is
				// reversed.
				float nextY1, nextY2;
				nextY1 = rect.Bottom;
				nextY2 = yReversed ? rect.Top : rect.Bottom;

				bool bYClipped = false;

				for (int k = 0; k < afterX.Count; k += 2)
				{
					start = afterX[k];
					end = afterX[k + 1];

					ps.Start = start;
					ps.End = end;

					double last1 = m_axisY.m_dMinimum;
					for (int i = 0; i < muanm.Count; i++)
					{
						var range = muanm[i];

						if (range.m_ClipDirection == ClipDirection.Y)
						{
							bYClipped = true;

							// Without `LimitYToStackSegment`, every Y area is processed. With it,
							// only areas within the axis minimum and maximum and past the previous
							// area's end are used.
							if (!m_bLimitYToStackSegment ||
								!(range.m_End <= m_axisY.m_dMinimum || m_axisY.m_dMaximum <= range.m_Begin) &&
								!(range.m_End <= last1))
							{
								last1 = range.m_End;
								float clippedRngTo = m_axisY.ValueToCoordNonDPI(last1);

								RectangleRD recYRange = default(RectangleRD);
								float dCoordY;
								recYRange.X = dataRange.DrawRectangle.Left;
								recYRange.Width = dataRange.DrawRectangle.Width;
								dCoordY = m_axisY.ValueToCoordNonDPI(range.m_Begin);
								if (yReversed)
								{
									recYRange.Height = dCoordY - nextY2;
									recYRange.Y = nextY2;
								}
								else
								{
									recYRange.Height = nextY2 - dCoordY;
									recYRange.Y = dCoordY;
								}
								nextY2 = clippedRngTo;

								if (!(recYRange.Height < 1) && ClipSegmentToRectangle(recYRange, ref start, ref end, ref bChanged, ref ps))
								{
									afterY.Add(start);
									afterY.Add(end);
								}
							}
						}
					}

					// After the Y areas, the remaining stretch up to the opposite plot edge is
					// clipped, as in the X pass.
					if (bYClipped)
					{
						// remaining end
						if (!(yReversed ? nextY2 == rect.Y : nextY2 == nextY1))
						{
							float top1, bottom1 = rect.Y;
							float dTemp = float.NaN;

							if (yReversed)
							{
								top1 = rect.Bottom;
								bottom1 = top1;
							}
							else
							{
								top1 = bottom1;
							}

							bool bMatch = false;
							for (int i = 0; i < muanm.Count; i++)
							{
								var clipArea = muanm[i];
								if (clipArea.m_ClipDirection == ClipDirection.Y)
								{
									top1 = m_axisY.ValueToCoordNonDPI(clipArea.m_Begin);
									dTemp = m_axisY.ValueToCoordNonDPI(clipArea.m_End);

									if (dTemp <= bottom1 && bottom1 <= top1)
									{
										bMatch = true;
										break;
									}

									if (yReversed ? nextY1 <= dTemp : top1 <= rect.Y)
									{
										dTemp = nextY2;
										break;
									}
								}
							} // for

							if (bMatch)
							{
								RectangleRD recYRemaining = default(RectangleRD);
								recYRemaining.X = dataRange.DrawRectangle.Left;
								recYRemaining.Width = dataRange.DrawRectangle.Width;
								if (yReversed)
								{
									recYRemaining.Y = nextY2;
									recYRemaining.Height = top1 - nextY2;
								}
								else
								{
									recYRemaining.Y = top1;
									recYRemaining.Height = nextY2 - top1;
								}

								if (recYRemaining.Height < 1 || !ClipSegmentToRectangle(recYRemaining, ref start, ref end, ref bChanged, ref ps))
								{
									break;
								}
								afterY.Add(start);
								afterY.Add(end);
							}
							else if (!float.IsNaN(dTemp))
							{
								RectangleRD recYRemaining = default(RectangleRD);
								recYRemaining.X = dataRange.DrawRectangle.Left;
								recYRemaining.Width = dataRange.DrawRectangle.Width;
								if (yReversed)
								{
									recYRemaining.Y = dTemp;
									recYRemaining.Height = nextY1 - dTemp;
								}
								else
								{
									recYRemaining.Y = rect.Y;
									recYRemaining.Height = dTemp - rect.Y;
								}

								if (recYRemaining.Height < 1 || !ClipSegmentToRectangle(recYRemaining, ref start, ref end, ref bChanged, ref ps))
								{
									break;
								}
								afterY.Add(start);
								afterY.Add(end);
							}
						} // remaining end
					}
				} // for k

				// Once any Y area exists, the Y pass result replaces the X pass result, even when
				// it is empty.
				if (bYClipped)
				{
					retVal.Clear();
					if (0 < afterY.Count)
					{
						retVal.AddRange(afterY);
					}
				}
			} // if clip areas set

			// When no piece was produced but both ends of the rectangle-clipped segment are
			// inside, that whole segment is returned.
			if (ps.StartInside && ps.EndInside && retVal.Count < 1)
			{
				retVal.Add(ps.Start);
				retVal.Add(ps.End);
			}

			return retVal;
		}
		/// <summary>
		/// Flags each point as true when it coincides with an endpoint of any pair in `segments`.
		/// For example, points [(1,1),(5,5)] with segments [(1,1),(2,2)] give [true,false]. A null
		/// or empty point list returns null.
		/// </summary>
		internal List<bool> muaoi(List<PointFloat> points, PointFloat[] segments)
		{
			if (points == null || points.Count < 1)
			{
				return null;
			}

			List<bool> retVal = new List<bool>(points.Count);

			if (0 < points.Count)
			{
				for (int i = 0; i < points.Count; i++)
				{
					bool match = false;
					for (int j = 0; j < segments.Length; j += 2)
					{
						PointFloat cmp1 = segments[j], cmp2 = segments[j + 1];
						if (points[i].RDConv() == cmp1.RDConv() || points[i].RDConv() == cmp2.RDConv())
						{
							match = true;
							break;
						}
					}
					retVal.Add(match);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Always clips the stored `segment.Start`/`segment.End`, not the previous output. Each gap
		/// rectangle therefore cuts the same source segment, and only the inside flags in `segment`
		/// are updated. Returns false when the segment misses `rect` or collapses to a single
		/// point.
		/// </summary>
		private static bool ClipSegmentToRectangle(RectangleRD rect, ref PointFloat start, ref PointFloat end, ref bool changed, ref ClipSegment segment)
		{
			start = segment.Start;
			end = segment.End;
			segment.StartInside = rect.Contains(start.RDConv());
			segment.EndInside = rect.Contains(end.RDConv());
			if (!(segment.StartInside && segment.EndInside))
			{
				List<PointFloat> p = MathRoutines.AlignedRectLineIntersections(rect, start.RDConv(), end.RDConv()).ConvertAll(q => q.ToChart());
				switch (p.Count)
				{
				case 0:
					return false;

				case 1:
					if (segment.StartInside)
					{
						end = p[0];
					}
					else
					{
						start = p[0];
					}
					if (start.RDConv() == end.RDConv())
					{
						changed = true;
						return false;
					}
					break;

				case 2:
					start = p[0];
					end = p[1];
					break;
				}
				changed = true;
			}
			return true;
		}


		/// <summary>
		/// Finds the point on the data line (x1,y1)-(x2,y2) nearest to `position` and returns its
		/// screen X, or NaN. Both data points left of or right of `dataRange` give NaN immediately.
		/// Screen X values are truncated and Y values rounded, so a Y coordinate of 10.5 becomes
		/// floor(11.0)=11. The line is then clipped with `muaoh` before measuring.
		/// </summary>
		internal float muaoj(PointFloat position, ref float minDistSq, ref PointFloat nearest, ref PointDouble2D nearestValue, double x1, double y1, double x2, double y2, global::tasqq dataRange, bool limitToSegment, out bool nearerToFirst, bool interpolate = true)
		{
			nearerToFirst = true;
			if (x1 < dataRange.Minimum && x2 < dataRange.Minimum ||
			   dataRange.Maximum < x1 && dataRange.Maximum < x2)
			{
				return float.NaN;
			}

			float dCoordX_1;
			dCoordX_1 = m_axisX.muddu(x1, false, dataRange);
			if (float.IsNaN(dCoordX_1))
			{
				return float.NaN;
			}

			PointFloat p1;
			p1.X = (int)dCoordX_1;
			dCoordX_1 = m_axisX.muddu(x2, false, dataRange);
			if (float.IsNaN(dCoordX_1))
			{
				return float.NaN;
			}
			p1.Y = (float)Math.Floor(m_axisY.ValueToCoordNonDPI(y1) + 0.5);

			PointFloat p2;
			p2.X = (int)dCoordX_1;
			p2.Y = (float)Math.Floor(m_axisY.ValueToCoordNonDPI(y2) + 0.5);

			RectangleRD clipArea = dataRange.DrawRectangle;
			if (limitToSegment)
			{
				m_axisY.GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);
				clipArea.Y = segmentTop;
				clipArea.Height = segmentHeight;
			}

			int first = m_axisX.muddq(position.X);

			var clippedCoords = muaoh(p1, p2, clipArea, dataRange, first);

			if (clippedCoords == null || clippedCoords.Count < 1)
			{
				return float.NaN;
			}

			// One line
			float dCoordX = float.NaN;
			float dDataRef = position.X;
			// Snapshot of the incoming distance; beating it at the end converts the new nearest
			// screen point back into axis values.
			float dMinDist = minDistSq;

			for (int i = 0; i < clippedCoords.Count; i += 2)
			{
				p1 = clippedCoords[i];
				p2 = clippedCoords[i + 1];

				// Without interpolation, the perpendicular distance is used, falling back to the
				// endpoints when the projection is NaN.
				if (!interpolate)
				{
					float dBlocked = minDistSq;

					PointFloat p;
					float dTo;
					float dSq = MathRoutines.PointDistanceFromLineSquared(p1, p2, position, out p, out dTo);
					if (float.IsNaN(dSq))
					{
						dSq = MathRoutines.RelativeDistanceOfPoints(position, p1);
						if (dSq < minDistSq)
						{
							nearest = p1;
							dCoordX = p1.X;
							minDistSq = dSq;
						}

						dSq = MathRoutines.RelativeDistanceOfPoints(position, p2);
						if (dSq < minDistSq)
						{
							nearest = p2;
							dCoordX = p2.X;
							minDistSq = dSq;
						}
					}
					else if (dSq <= minDistSq)
					{
						minDistSq = dSq;
						nearest = p;
						dCoordX = p.X;
					}

					if (minDistSq < dBlocked)
					{
						double val;
						m_axisX.muddw((int)nearest.X, out val, false);
						double dOutVal;
						m_axisY.CoordToValueInternal(nearest.Y, out dOutVal);
						nearestValue.m_X = val;
						nearestValue.m_Y = dOutVal;
					}
				}
				else
				{
					#region Filter dCoordX, iCurrIdx and dMinDist

					PointFloat t1 = p1, t2 = p2;

					if (t2.X < t1.X)
					{
						t1 = p2;
						t2 = p1;
					}

					// A piece under 1 px wide, with the cursor within half a pixel of it, resolves
					// to whichever end is vertically closer. Further pieces are not examined.
					if (t2.X - t1.X < 1 && t1.X - 0.5f <= dDataRef && dDataRef <= t2.X + 0.5f)
					{
						float hlp1 = Math.Abs(t1.Y - position.Y);
						hlp1 = hlp1 * hlp1;

						float hlp2 = Math.Abs(t2.Y - position.Y);
						hlp2 = hlp2 * hlp2;

						if (hlp2 < hlp1)
						{
							if (!(hlp2 < minDistSq))
							{
								break;
							}

							minDistSq = hlp2;
							nearest = t2;
							dCoordX = t2.X;
							break;
						}

						if (!(hlp1 < minDistSq))
						{
							break;
						}

						minDistSq = hlp1;
						nearest = t1;
						dCoordX = t1.X;
						break;
					}

					// Interpolated mode measures only the vertical distance at the cursor X, for
					// pieces spanning that X.
					if (t1.X <= dDataRef && dDataRef <= t2.X)
					{
						if (dDataRef < t1.X)
						{
							dCoordX = t1.X;
							break;
						}

						float dSlopeX;
						float dSlopeY;
						float dEndY;
						float dEndX;
						float dStartX;
						float dStartY;
						muanw(t1, t2, out dSlopeX, out dSlopeY, out dStartX, out dEndX, out dStartY, out dEndY);


						int final;
						// For a piece under 1 px wide, Y is extrapolated from the end point;
						// otherwise it is taken from the start. For example, t1=(0,100),
						// t2=(10,140) and cursor X 5 give 100+5/10*40=120.
						if (-1 < dSlopeX && dSlopeX < 1)
						{
							final = (int)(dEndY + (dEndX - dDataRef) / dSlopeX * dSlopeY);
						}
						else
						{
							final = (int)(dStartY + (dDataRef - dStartX) / dSlopeX * dSlopeY);
						}


						float hlp1 = position.Y - final;
						hlp1 *= hlp1;

						if (hlp1 <= minDistSq)
						{
							minDistSq = hlp1;

							// Equal X or equal Y values keep the exact data value or line height.
							// `nearestValue` is still overwritten below whenever the distance
							// improved.
							if (x1 == x2)
							{
								nearestValue.m_X = x1;
								nearest.X = dDataRef;
							}
							else
							{
								nearest.X = dDataRef;
							}

							if (y1 == y2)
							{
								nearestValue.m_Y = y1;
								nearest.Y = p1.Y;
							}
							else
							{
								nearest.Y = final;
							}


							float len1 = MathRoutines.DistanceOfPoints(p1, nearest);
							float len2 = MathRoutines.DistanceOfPoints(p2, nearest);
							float len = len1 + len2;
							// Ratio of the distance from p1 to the whole length; the
							// nearer-to-first flag uses the same two lengths.
							muanq = len1 / len;
							nearerToFirst = len1 < len2;
						}

						dCoordX = dDataRef;
					}

					#endregion
				}
			}
			if (minDistSq < dMinDist)
			{
				double val;
				m_axisX.muddw((int)nearest.X, out val, false);
				nearestValue.m_X = val;
				double dOutVal;
				m_axisY.CoordToValueInternal(nearest.Y, out dOutVal);
				nearestValue.m_Y = dOutVal;
			}

			return dCoordX;
		}

		/// <summary>
		/// Converts the screen point to axis values and tests the unmerged `m_aClipAreas` as
		/// stored. An area with End &lt; Begin is not reordered here and so matches no value. On no
		/// match, the out value is a NaN area with direction `None`.
		/// </summary>
		internal virtual bool IsClipAreaOverlapping(PointFloat point, out ClipArea clipArea)
		{
			double val;
			m_axisX.muddw((int)point.X, out val, false);
			double dOutVal;
			m_axisY.CoordToValueInternal(point.Y, out dOutVal);

			if (m_aClipAreas != null)
			{
				for (int i = 0; i < m_aClipAreas.Count; i++)
				{
					ClipArea cr = m_aClipAreas[i];
					if (cr.m_ClipDirection == ClipDirection.X && (cr.m_Begin <= val && val <= cr.m_End) ||
						cr.m_ClipDirection == ClipDirection.Y && (cr.m_Begin <= dOutVal && dOutVal <= cr.m_End))
					{
						clipArea = cr;
						return true;
					}
				}
			}

			clipArea = new ClipArea(double.NaN, double.NaN, ClipDirection.None, null);
			return false;
		}

		internal bool muaok(float x, int firstIndex, out global::tasqq dataRange)
		{
			// True when `mudej` returns a range for this screen X.
			dataRange = m_axisX.mudej((int)x, 0, firstIndex, true);

			return dataRange != null;
		}

		internal bool muaol(float x, int count, DataBreakingOptions options, bool skipXCheck = false)
		{
			// Checks the preconditions before a series draws at screen X. Without a chart, it
			// returns false silently. A NaN X, missing axes or fewer than 1 point report a chart
			// message and return false. `skipXCheck` bypasses both X-dependent checks.
			if (m_chart == null)
			{
				return false;
			}

			if (!skipXCheck && ChartTools.IsNaN(x))
			{
				m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.RequirementsNotMet, this, jjkxj.mudtt(65177), "", false, null);
				return false;
			}

			if (m_axisX == null || m_axisY == null)
			{
				m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.NullReference, this, jjkxj.mudtt(65243), "", false, null);
				return false;
			}

			if (count < 1)
			{
				m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.RequirementsNotMet, this, jjkxj.mudtt(57653), "", false, null);
				return false;
			}

			if (!skipXCheck && m_axisX.muddt())
			{
				double xVal = m_axisX.muden(MathRoutines.RoundToInt(x));
				// An X that `mudek` resolves to an object stops drawing, unless
				// `m_bContinuousOverScaleBreak` is set.
				if (m_axisX.mudek(xVal) != null && !m_bContinuousOverScaleBreak)
				{
					return false;
				}
			}

			return true;
		}

		#endregion CLIPPING

		/// <summary>
		/// Working state for a segment being clipped. It is mutable and passed by `ref` so
		/// `ClipSegmentToRectangle` can update the inside flags in place.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		private struct ClipSegment
		{
			public PointFloat Start;
			public PointFloat End;
			public bool StartInside;
			public bool EndInside;
		}

		/// <summary>
		/// Get series owner view.
		/// </summary>
		[Browsable(false), Description("Owner view.")]
		public Views.ViewXY.ViewXY OwnerView
		{
			get
			{
				// Null when the owner is missing or is not an XY view.
				return m_owner as Views.ViewXY.ViewXY;
			}
		}

		#region implicit cast
		/// <summary>
		/// Implicit cast to <see cref="LegendBoxObject"/>.
		/// </summary>
		public static implicit operator LegendBoxObject(SeriesBaseXY s)
		{
			// A null series throws `NullReferenceException` here, and a disposed one yields null.
			return s.mtyio;
		}

		LegendBoxObject ILegendBoxObjectContainer.getLegendBoxObject()
		{
			return mtyio;
		}

		#endregion implicit cast

		/// <summary>
		/// Call this to update data when series is set with IDataReader etc DataProvider and the data has been changed from the original source; need to call this to force redrawing of the series.
		/// </summary>
		public virtual void InvalidateData()
		{
			// Goes through `ChildPropertyChanged` with the series as source, so flag 32 is also
			// added when an owner exists.
			ChildPropertyChanged(this, this, 65568u, "");
		}

		/// <summary>
		/// Free draw data
		/// </summary>
		/// <param name="freeMemory">Free points memory. If false, just marks that rebuild must be done and object must be regenerated if it is drawing done. </param>
		internal virtual void FreeDrawData(bool freeMemory = false)
		{
			// The base implementation only clears legend icon layout; `freeMemory` is not used
			// here.
			FreeLegendBoxIconData();
		}

		internal virtual void FreeLegendBoxIconData()
		{
			if (mtyio != null)
			{
				// Emptied rectangles leave the legend title and check box without a stored
				// position.
				mtyio.m_rectLegendBoxTitleText = RectangleRD.Empty;
				mtyio.m_rectLegendCheckBox = RectangleRD.Empty;
			}
		}

		/// <summary>
		/// Get point count.
		/// </summary>
		internal virtual int GetPointCount()
		{
			// A base series reports no points; derived series override both counts.
			return 0;
		}

		/// <summary>
		/// Get point count.
		/// </summary>
		internal virtual long GetPointCountLong()
		{
			return 0;
		}

		/// <summary>
		/// Get point on point coordinates by-reference.
		/// </summary>
		/// <param name="index">Index of the point.</param>
		internal virtual PointDouble2D GetSeriesDataPointFromIndex(int index)
		{
			return new PointDouble2D(double.NaN, double.NaN);
		}

		/// <summary>
		/// Get point on point coordinates by-reference.
		/// </summary>
		/// <param name="index">Index of the point.</param>
		internal virtual PointDouble2D GetSeriesDataPointFromIndex(long index)
		{
			// Digital line series get a NaN point. Other series narrow the index to int, which
			// wraps for values above `int.MaxValue` in the default unchecked context.
			if (this is DigitalLineSeries)
			{
				return new PointDouble2D(double.NaN, double.NaN);
			}

			return GetSeriesDataPointFromIndex((int)index);
		}

		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal virtual double GetSeriesXFromIndex(int index)
		{
			// NaN means "no X available" for the base series.
			return double.NaN;
		}

		/// <summary>
		/// Test mouse position calling this method.
		/// </summary>
		/// <param name="x">X coordinate; snapped to the nearest point when needed.</param>
		/// <param name="digital">True when the digital line solve result is used.</param>
		/// <param name="lineResult">Line series solve result.</param>
		/// <param name="digitalResult">Digital line series solve result.</param>
		/// <param name="mouseOver">True when the Y coordinate is interpolated from the data.</param>
		/// <param name="minX">Range minimum.</param>
		/// <param name="maxX">Range maximum.</param>
		/// <param name="dataRange">Data range; solved from X when null.</param>
		/// <returns>Y coordinate at the given position.</returns>
		internal virtual int CalculateYCoordinate(ref float x, bool digital, LineSeriesCoordinateSolveResult lineResult, DigitalLineSeriesCoordinateSolveResult digitalResult, bool mouseOver, double minX, double maxX, global::tasqq dataRange = null)
		{
			// The range is solved from the cursor X only when the caller passed none;
			// `minX`/`maxX` are then replaced locally from that range.
			if (dataRange == null)
			{
				int first = m_axisX.muddq(x);
				dataRange = m_axisX.mudej((int)x, 0, first, true);
			}

			if (dataRange != null)
			{
				minX = dataRange.Minimum;
				maxX = dataRange.Maximum;
			}

			// `temp` is the X value read back for the cursor position. The digital branches use it
			// to pick whichever neighbouring data point lies closer in X.
			long count = digital ? GetPointCountLong() : GetPointCount();
			var block = this as BlockSeriesBase;

			// for slope calculation
			m_axisX.muddw((int)x, out double temp, false);

			int iDataPointIndex = 0;

			// coordinates for x2
			float nearestX;
			float coordTop;
			float coordBottom;
			if (digital)
			{
				nearestX = digitalResult.NearestX;
				coordTop = digitalResult.CoordTop;
				coordBottom = digitalResult.CoordBottom;
			}
			else
			{
				nearestX = lineResult.NearestX;
				coordTop = lineResult.CoordTop;
				coordBottom = lineResult.CoordBottom;
			}

			if (mouseOver)
			{
				PointDouble2D p1, p2;

				#region mouse over

				int iDist = 1;
				// Within 1 px of the nearest point, the cursor snaps onto it. For example, x=99.6
				// rounds to 100, nearestX=101 is within ±1, so x becomes 101 and Y comes from that
				// point, or from the midpoint of its top and bottom (40 and 60 give 50).
				if (MathRoutines.RoundToInt(x) - iDist <= nearestX && MathRoutines.RoundToInt(x) + iDist >= nearestX)
				{
					x = nearestX;

					if (digital)
					{
						p1 = GetSeriesDataPointFromIndex(digitalResult.MinIndex);
						iDataPointIndex = (int)m_axisY.ValueToCoordNonDPI(p1.m_Y + block.m_dOffset);
					}
					else
					{
						iDataPointIndex = MathRoutines.RoundToInt((coordTop + coordBottom) / 2);
					}
				}
				else if ((nearestX < x && m_axisX.m_bReversed) || (x < nearestX && !m_axisX.m_bReversed))
				{
					// pointing to the point left of the nearest
					long iNearestIdxMin1 = digital ? digitalResult.MinIndex - 1 : lineResult.MinIndex - 1;
					// With no earlier point, the cursor snaps to the nearest point itself.
					if (iNearestIdxMin1 < 0)
					{
						// min idx is 0 and no point left of point with this idx: 
						x = nearestX;
						PointDouble2D p = digital ? GetSeriesDataPointFromIndex(digitalResult.MinIndex) : GetSeriesDataPointFromIndex(lineResult.MinIndex);
						if (block != null)
						{
							p.m_Y += block.m_dOffset;
						}
						iDataPointIndex = (int)m_axisY.ValueToCoordNonDPI(p.m_Y);
					}
					else if (iNearestIdxMin1 < count - 1)
					{
						p1 = GetSeriesDataPointFromIndex(iNearestIdxMin1);
						p2 = GetSeriesDataPointFromIndex(iNearestIdxMin1 + 1);
						if (digital)
						{
							if (Math.Abs(p1.m_X - temp) <= Math.Abs(p2.m_X - temp))
							{
								iDataPointIndex = (int)m_axisY.ValueToCoordNonDPI(p1.m_Y + block.m_dOffset);
							}
							else
							{
								iDataPointIndex = (int)m_axisY.ValueToCoordNonDPI(p2.m_Y + block.m_dOffset);
							}
						}
						else
						{
							if (block != null)
							{
								p1.m_Y += block.m_dOffset;
								p2.m_Y += block.m_dOffset;
							}
							muanw(p1, p2, m_bContinuousOverScaleBreak, out float dSlopeX, out float dSlopeY, out float startX, out float endX, out float startY, out float endY, dataRange);
							// Segments under 1 px wide use the average Y; otherwise Y is
							// interpolated along the segment, recomputed from the end if `startY`
							// exceeds the int range.
							if (-1 < dSlopeX && dSlopeX < 1)
							{
								iDataPointIndex = (int)((startY + endY) / 2);
							}
							else
							{
								iDataPointIndex = (int)(startY + (x - startX) / dSlopeX * dSlopeY);

								if (startY < int.MinValue || int.MaxValue < startY)
								{
									iDataPointIndex = (int)(endY - (endX - x) / dSlopeX * dSlopeY);
								}
							}
						}
					}
					else
					{
						// Past the data end, the cursor snaps and the last data point is used.
						x = nearestX;
						PointDouble2D p = digital ? GetSeriesDataPointFromIndex(count - 1) : GetSeriesDataPointFromIndex((int)count - 1);
						if (block != null)
						{
							p.m_Y += block.m_dOffset;
						}
						iDataPointIndex = (int)m_axisY.ValueToCoordNonDPI(p.m_Y);
					}
				}
				else
				{
					// pointing to the point right of the nearest
					long iNearestIdxPlus1 = digital ? digitalResult.MinIndex + digitalResult.PointCount - 1 : lineResult.MinIndex + lineResult.PointCount - 1;
					if (iNearestIdxPlus1 < count - 1)
					{
						p1 = GetSeriesDataPointFromIndex(iNearestIdxPlus1);
						p2 = GetSeriesDataPointFromIndex(iNearestIdxPlus1 + 1);
						if (digital)
						{
							if (p1.m_X <= temp)
							{
								iDataPointIndex = (int)m_axisY.ValueToCoordNonDPI(p1.m_Y + block.m_dOffset);
							}
							else
							{
								iDataPointIndex = (int)m_axisY.ValueToCoordNonDPI(p2.m_Y + block.m_dOffset);
							}
						}
						else
						{
							if (block != null)
							{
								p1.m_Y += block.m_dOffset;
								p2.m_Y += block.m_dOffset;
							}
							muanw(p1, p2, m_bContinuousOverScaleBreak, out float dSlopeX, out float dSlopeY, out float startX, out float endX, out float startY, out float endY, dataRange);
							if (-1 < dSlopeX && dSlopeX < 1)
							{
								iDataPointIndex = (int)(endY + (endX - x) / dSlopeX * dSlopeY);
							}
							else
							{
								iDataPointIndex = (int)(startY + (x - startX) / dSlopeX * dSlopeY);
							}
						}
					}
					else
					{
						x = nearestX;
						PointDouble2D p = digital ? GetSeriesDataPointFromIndex(count - 1) : GetSeriesDataPointFromIndex((int)count - 1);
						if (block != null)
						{
							p.m_Y += block.m_dOffset;
						}
						iDataPointIndex = (int)m_axisY.ValueToCoordNonDPI(p.m_Y);
					}
				}
				#endregion mouse over
			}
			else
			{
				// Outside mouse-over mode, the Y is the midpoint of the solved top and bottom
				// coordinates.
				iDataPointIndex = MathRoutines.RoundToInt((coordTop + coordBottom) / 2);
			}

			return iDataPointIndex;
		}

		/// <summary>
		/// Converts two data points to screen coordinates, orders them by screen X and returns the
		/// spans between them. For example, (50,200) and (30,100) swap to start (30,100) and end
		/// (50,200), giving slopeX 20 and slopeY 100.
		/// </summary>
		internal void muanw(PointDouble2D p1, PointDouble2D p2, bool continuous, out float slopeX, out float slopeY, out float startX, out float endX, out float startY, out float endY, global::tasqq dataRange = null)
		{
			startX = m_axisX.mtyav(p1.m_X, continuous, dataRange);
			endX = m_axisX.mtyav(p2.m_X, continuous, dataRange);
			startY = m_axisY.ValueToCoordNonDPI(p1.m_Y);
			endY = m_axisY.ValueToCoordNonDPI(p2.m_Y);

			if (endX < startX)
			{
				global::ElvaRo.RenderingEngine.Tools.Swap(ref startX, ref endX);
				global::ElvaRo.RenderingEngine.Tools.Swap(ref startY, ref endY);
			}

			slopeX = endX - startX;
			slopeY = endY - startY;
		}

		internal void muanw(PointFloat p1, PointFloat p2, out float slopeX, out float slopeY, out float startX, out float endX, out float startY, out float endY)
		{
			// Same ordering and span calculation as the data-point overload, for points already in
			// screen coordinates.
			startX = p1.X;
			endX = p2.X;
			startY = p1.Y;
			endY = p2.Y;

			if (endX < startX)
			{
				global::ElvaRo.RenderingEngine.Tools.Swap(ref startX, ref endX);
				global::ElvaRo.RenderingEngine.Tools.Swap(ref startY, ref endY);
			}

			slopeX = endX - startX;
			slopeY = endY - startY;
		}

		/// <summary>
		/// Empty hook for derived series; the base class has no data values to refresh.
		/// </summary>
		internal virtual void UpdateDPValuesOfData()
		{
		}
	}
}
