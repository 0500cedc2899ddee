/*
 * Keeps a rectangular band between a begin and an end value on one axis, X or Y, and lets the user
 * move it or drag its edges with the mouse. Values change through SetValues, ValueBegin or
 * ValueEnd, and the limit properties. When UseLimits is on, CheckLimits clamps the values first.
 * CheckIfBandValueChanged then raises ValuesChanged and invalidates rendering. Mouse input goes
 * through OnMouseCore, which turns Selecting into Drag or Resize once the pointer has moved past a
 * small tolerance. Edges are found by CheckWhereBandBorder, using rectangles cached in
 * m_self_rectangles, m_crossline_rectangles and m_fill_rect. OnMouseCoreEventPart then raises
 * DraggedByUser or ResizedByUser. Colors are kept as WPF Color plus ColorRD pairs, and
 * OnDeserialized rebuilds the non-serialized drawing side.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;

using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.ViewXY;

using Windows = System.Windows;

using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;
using RectangleRD = ElvaRo.RenderingDefinitions.RectangleRD;
using SizeRD = ElvaRo.RenderingDefinitions.SizeRD;
using MediaColor = System.Windows.Media.Color;



namespace ElvaRo.WPF.Charting.SeriesXY
{
	#region --- Band ---

	/// <summary>
	/// A band series spans the value range between m_dValueBegin and m_dValueEnd on the axis chosen
	/// by m_enumBinding. Begin may be greater than end; the border and drag code handle both
	/// orders.
	/// </summary>
	[SerializableAttribute]
	[DescriptionAttribute("Band series is X or Y axis bound vertical or horizontal rectangular area.")]
	public class Band : SeriesBaseXY
	{
		#region --- Contants ---

		/// <summary>
		/// Match the alignments CreateTitle assigns to a new title.
		/// </summary>
		internal const AlignmentHorizontal DefaultTitleHorizontalAlignment = AlignmentHorizontal.Right;
		internal const AlignmentVertical DefaultTitleVerticalAlignment = AlignmentVertical.Top;

		#endregion


		#region --- Fields ---

		#region --- Public ---

		#region --- Properties ---

		/// <summary>
		/// Owned title; its text and color also feed the legend box through
		/// GetSeriesLabelAndPlotter and Get_m_itemColorForLegendBox.
		/// </summary>
		internal SeriesTitle m_title;

		/// <summary>
		/// Selects the axis the band spans and the hit-test geometry. XAxis uses the two rectangle
		/// lists; any other value uses m_fill_rect.
		/// </summary>
		internal AxisBinding m_enumBinding;

		/// <summary>
		/// The limits default to the full double range and are applied only while m_bUseLimits is
		/// true.
		/// </summary>
		internal bool m_bUseLimits = false;
		internal double m_dMinLimit = double.MinValue;
		internal double m_dMaxLimit = double.MaxValue;

		internal ElvaRo.WPF.Charting.Fill m_fill;

		/// <summary>
		/// Kept at zero or above by the BorderWidth setter.
		/// </summary>
		internal double m_dBorderWidth = 1;

		/// <summary>
		/// Begin and end are not required to be ordered; a band from 50 to 20 is valid and is
		/// treated as reversed by the edge and drag logic.
		/// </summary>
		internal double m_dValueBegin = 0D;
		internal double m_dValueEnd = 1D;

		/// <summary>
		/// These are read on every mouse event and cursor update, so changing them needs no
		/// invalidation.
		/// </summary>
		internal bool m_bAllowMoveByUser = true;
		internal bool m_bAllowResizeByUser = true;
		internal bool m_bIsBehind = false;

		/// <summary>
		/// Width in pixels of the grab zone inside each band edge that CheckWhereBandBorder treats
		/// as a resize handle.
		/// </summary>
		internal int m_iResizeBorderWidth = 6;

		/// <summary>
		/// The WPF-side border color is the serialized source; m_drawingColor is always derived
		/// from it by Set_m_colorBorderUI_and_m_colorBorder.
		/// </summary>
		internal Windows.Media.Color m_colorBorderUI;

		/// <summary>
		/// Disposed and cleared by both FreeRefreshDrawData and Dispose.
		/// </summary>
		internal ElvaRo.WPF.Charting.Fill m_fillLegendIcon = null;

		#endregion Properties ---

		[DescriptionAttribute("The delegate to use for handlers that receive the ResizedByUser event.")]
		public delegate void ResizedByUserEventHandler(object sender, BandResizedByUserEventArgs e);
		[DescriptionAttribute("The delegate to use for handlers that receive the ValuesChanged event.")]
		public delegate void ValuesChangedEventHandler(object sender, ValuesChangedEventArgs e);
		[DescriptionAttribute("User interactive device over border status.")]
		public enum OverBorderStatus
		{
			[DescriptionAttribute("None.")]
			None = 0,
			[DescriptionAttribute("Right.")]
			Right = 1,
			[DescriptionAttribute("Top.")]
			Top = 2,
			[DescriptionAttribute("Left.")]
			Left = 3,
			[DescriptionAttribute("Bottom.")]
			Bottom,
		}

		#endregion Public ---


		#region --- Protected ---

		/// <summary>
		/// The drag start test compares the Manhattan distance from the press point against this
		/// value. For example, moving 3 pixels right and 3 pixels down gives 6, which is over 5 and
		/// starts a drag or resize.
		/// </summary>
		protected const int m_iMouseDragDistanceTolerance = 5;

		#endregion Protected ---


		#region --- Internal ---

		/// <summary>
		/// Starts as half-transparent black; Construct copies it into m_colorBorderUI, so it also
		/// sets the initial BorderColor.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_drawingColor = ColorRD.FromArgb(128, ColorRD.Black);
		[NonSerialized]
		internal SeriesDrawCache m_drawCache;
		/// <summary>
		/// For X-bound bands, hit testing accepts a point inside any of these rectangles, and the
		/// border check takes the outermost left and right edges across both lists.
		/// </summary>
		[NonSerialized]
		internal System.Collections.Generic.List<RectangleRD> m_self_rectangles = new List<RectangleRD>();
		[NonSerialized]
		internal System.Collections.Generic.List<RectangleRD> m_crossline_rectangles = new List<RectangleRD>();
		/// <summary>
		/// For bands that are not X-bound, the single rectangle used for hit testing and edge
		/// detection.
		/// </summary>
		[NonSerialized]
		internal RectangleRD m_fill_rect = RectangleRD.Empty;
		[NonSerialized]
		internal bool m_renderData = true;
		/// <summary>
		/// Reset to -1 on deserialization, matching its construction value.
		/// </summary>
		[NonSerialized]
		internal float m_bandThickness = -1f;
		/// <summary>
		/// Set by CheckWhereBandBorder when resizing is allowed, and read by SetProperCursor and
		/// OnMouseCore.
		/// </summary>
		[NonSerialized]
		internal bool m_bMouseOverBorder;

		#endregion Internal ---


		#region --- Private ---

		/// <summary>
		/// During Resize, true means the mouse edits ValueBegin.
		/// </summary>
		[NonSerialized]
		private bool m_bDragBottomOrLeft = false;
		/// <summary>
		/// During Resize, true means the mouse edits ValueEnd; OnMouseCore keeps it and
		/// m_bDragBottomOrLeft from being true together.
		/// </summary>
		[NonSerialized]
		private bool m_bGapForMouseTickOn = false;
		/// <summary>
		/// Values captured when a drag or resize starts. Each mouse move offsets from these rather
		/// than from the current values, so steps do not accumulate.
		/// </summary>
		[NonSerialized]
		private double m_dDragStartBegin = 0D;
		[NonSerialized]
		private double m_dDragStartEnd = 0D;
		/// <summary>
		/// NaN never compares equal, so the first resize always counts as a change in
		/// InvokeResizedByUserEvent.
		/// </summary>
		[NonSerialized]
		private double m_dPrevValueBegin = double.NaN;
		[NonSerialized]
		private double m_dPrevValueEnd = double.NaN;

		/// <summary>
		/// Backing delegates for the ResizedByUser and ValuesChanged events, updated only through
		/// their compare-and-swap accessors.
		/// </summary>
		[NonSerialized]
		private ResizedByUserEventHandler m_eventResizedByUser;
		[NonSerialized]
		private ValuesChangedEventHandler m_eventValuesChanged;

		#endregion Private ---


		#endregion Fields ---


		#region --- Constructors ---

		/// <summary>
		/// Leaves both axes unset; the hit-test and drag code check each axis for null before use.
		/// </summary>
		public Band()
			: base()
		{
			Construct();
		}

		/// <summary>
		/// Axes are assigned before Construct so that later steps see the owning axes.
		/// </summary>
		public Band(ElvaRo.WPF.Charting.Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY)
			: base(owner)
		{
			this.m_axisX = axisX;
			this.m_axisY = axisY;

			CreateDefaultFocusStyle(owner);

			Construct();
		}

		#endregion Constructors ---


		#region --- Construction, De-Construction ---

		/// <summary>
		/// Order matters: the fill and title are created first, then the border color pair is
		/// seeded from m_drawingColor's initial value.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();

			Create_m_fill();
			CreateTitle();
			Set_m_colorBorderUI_and_m_colorBorder(this.m_drawingColor.ToMediaColor());
		}

		#endregion Construction, De-Construction ---


		#region --- GetSeriesLabelAndPlotter ---

		/// <summary>
		/// Without a title the band reports no label and returns false. Otherwise the result
		/// follows m_bShowInLegendBox.
		/// </summary>
		internal override bool GetSeriesLabelAndPlotter(out string label)
		{
			if (this.m_title != null)
			{
				label = this.m_title.m_strTitleText;
				return this.m_bShowInLegendBox;
			}
			label = null;
			return false;
		}

		/// <summary>
		/// Falls back to the default ColorRD when there is no title.
		/// </summary>
		internal override ColorRD Get_m_itemColorForLegendBox()
		{
			if (this.m_title != null)
			{
				return this.m_title.m_color;
			}
			return default;
		}

		internal override SeriesTitle Get_itemTitleForLegendBox()
		{
			return this.m_title;
		}

		#endregion GetSeriesLabelAndPlotter ---


		#region --- Dispose ---

		/// <summary>
		/// Owned fills and the title are disposed only on an explicit dispose. References are
		/// cleared in both cases so nothing keeps the disposed objects reachable through this band.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.m_fill != null)
				{
					this.m_fill.Dispose();
				}

				if (this.m_fillLegendIcon != null)
				{
					this.m_fillLegendIcon.Dispose();
				}

				if (this.m_title != null)
				{
					this.m_title.Dispose();
				}
			}

			this.m_fill = null;
			this.m_fillLegendIcon = null;
			this.m_aClipAreas = null;
			this.m_drawCache = null;
			this.m_title = null;
			base.Dispose(disposing);
		}

		#endregion Dispose ---


		#region --- Create_m_fill ---

		/// <summary>
		/// Disposes any previous fill before replacing it. SetColor fills both the drawing color
		/// and its WPF counterpart, giving a silver-to-gray gradient at alpha 150.
		/// </summary>
		private void Create_m_fill()
		{
			if (this.m_fill != null)
			{
				this.m_fill.Dispose();
			}

			this.m_fill = new Fill(this);
			ChartTools.SetColor(ref this.m_fill.m_color, ColorRD.FromArgb(150, ColorRD.Silver), ref this.m_fill.m_colorUI);
			ChartTools.SetColor(ref this.m_fill.m_colorGradient, ColorRD.FromArgb(150, ColorRD.Gray), ref this.m_fill.m_colorGradientUI);
		}

		#endregion Create_m_fill ---


		#region --- CreateTitle ---

		/// <summary>
		/// Replaces any existing title with a new one that has no shadow, reads "Band", sits at the
		/// top right in black and cannot be dragged.
		/// </summary>
		protected override void CreateTitle()
		{
			base.CreateTitle();

			if (this.m_title != null)
			{
				this.m_title.Dispose();
			}

			this.m_title = new SeriesTitle(this, ChartDefaults.SeriesTitleDefault);
			this.m_title.m_shadow.m_style = TextShadowStyle.Off;
			this.m_title.m_strTitleText = "Band";
			this.m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
			this.m_title.m_enumVertAlign = AlignmentVertical.Top;
			ChartTools.SetColor(ref this.m_title.m_color, ColorRD.Black, ref this.m_title.m_colorUI);
			this.m_title.m_bAllowDragging = false;
		}

		#endregion CreateTitle ---


		#region --- Setting ---


		private void SetTitle(SeriesTitle value)
		{
			SetObject(ref this.m_title, value);
		}

		/// <summary>
		/// Assigning the same instance does nothing. A new instance disposes the old one and is
		/// re-owned. Assigning null builds a fresh default fill, so m_fill is non-null afterwards.
		/// </summary>
		private void SetFill(Fill value)
		{
			if (this.m_fill != value)
			{
				if (this.m_fill != null)
				{
					this.m_fill.Dispose();
				}

				this.m_fill = value;

				if (this.m_fill != null)
				{
					this.m_fill.SetOwner(this);
				}
				else
				{
					Create_m_fill();
				}
			}
		}

		/// <summary>
		/// Updates both color fields together so the drawing color never lags the WPF color.
		/// </summary>
		private void Set_m_colorBorderUI_and_m_colorBorder(Windows.Media.Color color)
		{
			this.m_colorBorderUI = color;
			this.m_drawingColor = this.m_colorBorderUI.ToColorRD();
		}

		/// <summary>
		/// Clamps each value into [m_dMinLimit, m_dMaxLimit] on its own. For example, with limits 0
		/// and 10, begin -2 and end 12 become 0 and 10. The band's order is kept, since no swapping
		/// is done.
		/// </summary>
		private void CheckLimits()
		{
			if (this.m_dValueBegin < this.m_dMinLimit) this.m_dValueBegin = this.m_dMinLimit;
			if (this.m_dValueEnd < this.m_dMinLimit) this.m_dValueEnd = this.m_dMinLimit;

			if (this.m_dValueEnd > this.m_dMaxLimit) this.m_dValueEnd = this.m_dMaxLimit;
			if (this.m_dValueBegin > this.m_dMaxLimit) this.m_dValueBegin = this.m_dMaxLimit;
		}

		#endregion Setting ---


		#region --- OnDeserialized ---

		/// <summary>
		/// Non-serialized caches are rebuilt here. Drawing colors for the border, title and fill
		/// are recreated from their serialized WPF colors, which relies on m_title and m_fill being
		/// present in the stream.
		/// </summary>
		[OnDeserialized()]
		protected void OnDeserialized(StreamingContext context)
		{
			this.m_self_rectangles = new List<RectangleRD>();
			this.m_crossline_rectangles = new List<RectangleRD>();
			this.m_fill_rect = RectangleRD.Empty;
			this.m_dPrevValueBegin = double.NaN;
			this.m_dPrevValueEnd = double.NaN;
			this.m_renderData = true;
			this.m_bandThickness = -1f;

			Set_m_colorBorderUI_and_m_colorBorder(this.m_colorBorderUI);
			this.m_title.m_color = this.m_title.m_colorUI.ToColorRD();
			this.m_fill.m_color = this.m_fill.m_colorUI.ToColorRD();
			this.m_fill.m_colorGradient = this.m_fill.m_colorGradientUI.ToColorRD();
		}

		#endregion OnDeserialized ---


		#region --- SetOwner ---

		/// <summary>
		/// Re-parents the title and fill to this band, creating defaults if either is missing.
		/// hasChanged is the OR of every owner change.
		/// </summary>
		internal override bool SetOwner(IChartNodeInt value)
		{
			bool hasChanged = base.SetOwner(value);

			if (this.m_title != null)
			{
				hasChanged |= this.m_title.SetOwner(this);
			}
			else
			{
				CreateTitle();
			}

			if (this.m_fill != null)
			{
				hasChanged |= this.m_fill.SetOwner(this);
			}
			else
			{
				Create_m_fill();
			}

			return hasChanged;
		}

		#endregion SetOwner ---


		#region --- PublicMethodsImplementationBands ---

		public override void Clear()
		{

		}


		/// <summary>
		/// Both values are written before clamping and the change check, so ValuesChanged fires at
		/// most once. Setting ValueBegin and then ValueEnd can fire it twice.
		/// </summary>
		public void SetValues(double begin, double end)
		{
			double prevBegin = this.m_dValueBegin;
			double prevEnd = this.m_dValueEnd;

			this.m_dValueBegin = begin;
			this.m_dValueEnd = end;

			if (this.m_bUseLimits == true)
			{
				CheckLimits();
			}
			CheckIfBandValueChanged(prevBegin, prevEnd);
		}


		/// <summary>
		/// Compares the values after clamping with the values before. A call that leaves both
		/// unchanged raises no event and no invalidation.
		/// </summary>
		private void CheckIfBandValueChanged(double prevBegin, double prevEnd)
		{
			if (prevBegin != this.m_dValueBegin || prevEnd != this.m_dValueEnd)
			{
				uint dirtyFlags = InverseDirtyFlag.Rendering;

				bool cancel = false;

				// Handlers see the new values and may set CancelRendering, which is read back
				// after the call returns.
				if (this.m_eventValuesChanged != null)
				{
					ValuesChangedEventArgs e = new ValuesChangedEventArgs();
					e.CancelRendering = cancel;
					e.NewBeginValue = this.m_dValueBegin;
					e.NewEndValue = this.m_dValueEnd;
					e.Band = this;
					this.m_eventValuesChanged(this, e);
					cancel = e.CancelRendering;
				}
				if (cancel)
				{
					// When a handler cancelled rendering, this extra bit is OR-ed into the flags
					// passed to InvalidateInverseDirtyFlag.
					dirtyFlags |= 32768u;
				}
				InvalidateInverseDirtyFlag(dirtyFlags, null);
			}
		}

		/// <summary>
		/// Besides the base release, frees the title and fill draw data and sets m_renderData so
		/// the next render rebuilds the band.
		/// </summary>
		internal override void FreeDrawData(bool freeRefreshDrawData = false)
		{
			base.FreeDrawData(freeRefreshDrawData);
			if (this.m_title != null)
			{
				this.m_title.FreeDrawData();
			}

			if (this.m_fill != null)
			{
				this.m_fill.ReleaseDrawData();
			}

			this.m_renderData = true;
		}


		/// <summary>
		/// Drops the refresh-level cache and the legend icon fill, which is disposed and cleared
		/// here.
		/// </summary>
		internal override void FreeRefreshDrawData()
		{
			base.FreeRefreshDrawData();

			SeriesDrawCache.ReleaseDrawDataRefresh(ref this.m_drawCache);

			if (this.m_fillLegendIcon != null)
			{
				this.m_fillLegendIcon.Dispose();
				this.m_fillLegendIcon = null;
			}
		}


		#endregion PublicMethodsImplementationBands ---


		#region --- Mouse Events ---

		/// <summary>
		/// Chooses the cursor from the interaction state. X-bound bands use SizeWE to move and
		/// VSplit on an edge; Y-bound bands use SizeNS and HSplit. Nothing happens when interaction
		/// is off or both moving and resizing are disabled.
		/// </summary>
		public override void SetProperCursor()
		{
			if (m_bUserInteraction == true)
			{
				if (this.m_bAllowResizeByUser == false && this.m_bAllowMoveByUser == false) return;

				if (this.m_bAllowMoveByUser == true && this.m_eventState == InteractionState.Drag)
				{
					if (this.m_enumBinding == AxisBinding.XAxis)
					{
						SetChartCursor(MouseCursors.SizeWE);
					}
					else
					{
						SetChartCursor(MouseCursors.SizeNS);
					}
				}
				else if (this.m_bAllowResizeByUser == true && this.m_eventState == InteractionState.Resize)
				{
					if (this.m_enumBinding == AxisBinding.XAxis)
					{
						SetChartCursor(MouseCursors.VSplit);
					}
					else
					{
						SetChartCursor(MouseCursors.HSplit);
					}
				}
				else if (this.m_eventState == InteractionState.Selecting || this.m_eventState == InteractionState.Selected)
				{
					if (this.m_bAllowResizeByUser == true && this.m_bMouseOverBorder == true)
					{
						if (this.m_enumBinding == AxisBinding.XAxis)
						{
							SetChartCursor(MouseCursors.VSplit);
						}
						else
						{
							SetChartCursor(MouseCursors.HSplit);
						}
					}
					else if (this.m_bAllowMoveByUser == true)
					{
						if (this.m_enumBinding == AxisBinding.XAxis)
						{
							SetChartCursor(MouseCursors.SizeWE);
						}
						else
						{
							SetChartCursor(MouseCursors.SizeNS);
						}
					}
					else
					{
						SetChartCursor(MouseCursors.Default);
					}
				}
				else if (this.m_eventState == InteractionState.IdleOver)
				{
					bool left = false;
					bool right = false;

					// Without applied event args there is no valid pointer position, so a point
					// off the plot (-10, -10) is probed instead, which yields no edge.
					if (this.m_userInteractiveDeviceEventAppliedArgs != null)
						CheckWhereBandBorder(this.m_iMouseX, this.m_iMouseY, ref left, ref right);
					else
						CheckWhereBandBorder(-10, -10, ref left, ref right);

					if (this.m_bAllowResizeByUser == true && (left || right))
					{
						if (this.m_enumBinding == AxisBinding.XAxis)
						{
							SetChartCursor(MouseCursors.VSplit);
						}
						else
						{
							SetChartCursor(MouseCursors.HSplit);
						}
					}
					else if (this.m_bAllowMoveByUser == true)
					{
						if (this.m_enumBinding == AxisBinding.XAxis)
						{
							SetChartCursor(MouseCursors.SizeWE);
						}
						else
						{
							SetChartCursor(MouseCursors.SizeNS);
						}
					}
					else
					{
						SetChartCursor(MouseCursors.Default);
					}
				}
			}
		}

		/// <summary>
		/// Edges are tested first, then the band body. X-bound bands accept a point inside any
		/// cached rectangle, edges included; other bindings test m_fill_rect. An invisible band is
		/// never hit.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (!this.m_bVisible) return false;
			// Converts device-independent coordinates into the pixel space the cached rectangles
			// use.
			if (useDIP)
				OnMouseReportPositionDIP(ref x, ref y);

			OverBorderStatus bandBorderStatus = IsOverBorder(x, y);

			if (bandBorderStatus != OverBorderStatus.None)
			{
                return true;
			}
			else
			{
				if (this.m_enumBinding == AxisBinding.XAxis)
				{
					foreach (RectangleRD rect in this.m_self_rectangles)
					{
						if (x >= rect.X && x <= rect.Right && y >= rect.Y && y <= rect.Bottom)
						{
							return true;
						}
					}

					foreach (RectangleRD rect in this.m_crossline_rectangles)
					{
						if (x >= rect.X && x <= rect.Right && y >= rect.Y && y <= rect.Bottom)
						{
							return true;
						}
					}

					return false;
				}
				else
				{
					if (this.m_fill_rect.X <= x && x <= this.m_fill_rect.Right && this.m_fill_rect.Top <= y && y <= this.m_fill_rect.Bottom)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Only Left, Right or None is returned. Left wins when both edge zones contain the point.
		/// The result already reflects reversed values and reversed axes, as worked out in
		/// CheckWhereBandBorder.
		/// </summary>
		public virtual OverBorderStatus IsOverBorder(int x, int y)
		{
			if (this.m_bVisible == false) return OverBorderStatus.None;
			bool left = false;
			bool right = false;
			CheckWhereBandBorder(x, y, ref left, ref right);

			if (left == true)
			{
				return OverBorderStatus.Left;
			}
			if (right == true)
			{
				return OverBorderStatus.Right;
			}
			return OverBorderStatus.None;
		}

		/// <summary>
		/// Drives drag and resize from mouse input and returns whether the chart must re-render.
		/// The base call updates the interaction state first. This method then promotes Selecting
		/// to Drag or Resize, settles which edge is moving, computes the new values and updates the
		/// cursor.
		/// </summary>
		internal override bool OnMouseCore(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType, UserInteractiveDeviceButtons buttons, bool isFromMouseDrag, bool isMouseDown, bool isMouseUp)
		{
			// A hidden band or one with interaction turned off resets all transient mouse state,
			// so a later re-enable does not resume a stale drag.
			if (m_bVisible == false || m_bUserInteraction == false)
			{
				this.m_eventState = InteractionState.Idle;
				this.m_bHasMouseFocus = false;
				this.m_bMouseOverBorder = false;
				this.m_bDragBottomOrLeft = false;
				this.m_bGapForMouseTickOn = false;
				return false;
			}

			bool renderingBecauseMouseEvent = base.OnMouseCore(e, eventType, buttons, isFromMouseDrag, isMouseDown, isMouseUp);

			if (renderingBecauseMouseEvent && this.m_eventState == InteractionState.Idle)
			{
				return false;
			}

			bool left = false;
			bool right = false;

			// A press becomes a move once the pointer travels more than
			// m_iMouseDragDistanceTolerance from the press point.
			if (this.m_bAllowMoveByUser == true && this.m_eventState == InteractionState.Selecting)
			{
				if (eventType == UserInteractiveDeviceEventType.Moved)
				{
					if (m_iMouseDragDistanceTolerance < (System.Math.Abs(this.m_iSelectedObjectMouseX - this.m_iMouseX) + System.Math.Abs(this.m_iSelectedObjectMouseY - this.m_iMouseY)))
					{
						this.m_eventState = InteractionState.Drag;
						SetItemDragStartPosition();
					}
				}
			}
			// If the press landed on an edge and resizing is allowed, the same movement threshold
			// turns Selecting into Resize instead.
			if (this.m_bAllowResizeByUser == true && IsOverBorder(this.m_iSelectedObjectMouseX, this.m_iSelectedObjectMouseY) != OverBorderStatus.None
				&& this.m_eventState == InteractionState.Selecting)
			{
				if (m_iMouseDragDistanceTolerance < (System.Math.Abs(this.m_iSelectedObjectMouseX - this.m_iMouseX) + System.Math.Abs(this.m_iSelectedObjectMouseY - this.m_iMouseY)))
				{
					SetItemDragStartPosition();
					this.m_eventState = InteractionState.Resize;
				}
			}

			// Edge flags come from the press point, not the current pointer, so the edge grabbed
			// at press time stays the one being resized.
			if (this.m_eventState == InteractionState.Resize)
			{
				CheckWhereBandBorder(this.m_iSelectedObjectMouseX, this.m_iSelectedObjectMouseY, ref left, ref right);
				this.m_bMouseOverBorder = left || right;
				if (this.m_bMouseOverBorder == true)
				{
					this.m_bDragBottomOrLeft = left;
					this.m_bGapForMouseTickOn = right;
				}
			}

			if (this.m_eventState != InteractionState.Idle &&
				this.m_eventState != InteractionState.Selecting &&
				this.m_eventState != InteractionState.Drag &&
				this.m_eventState != InteractionState.Resize)
			{
				CheckWhereBandBorder(this.m_iMouseX, this.m_iMouseY, ref left, ref right);
			}

			// On the first event in Drag or Resize, the current values are captured as the drag
			// origin. The state is then settled as Resize when the pointer was flagged over a
			// border and resizing is allowed, otherwise as Drag when moving is allowed.
			if (this.m_eventState == InteractionState.Resize || this.m_eventState == InteractionState.Drag)
			{
				if (this.m_lastInteractionState != this.m_eventState)
				{

					renderingBecauseMouseEvent = true;
					this.m_dDragStartBegin = this.m_dValueBegin;
					this.m_dDragStartEnd = this.m_dValueEnd;

					if (this.m_bMouseOverBorder == true && this.m_bAllowResizeByUser == true)
					{
						this.m_bGapForMouseTickOn = right;
						this.m_bDragBottomOrLeft = left;
						this.m_eventState = InteractionState.Resize;
					}
					else if (this.m_bAllowMoveByUser == true)
					{
						this.m_eventState = InteractionState.Drag;
					}
				}
			}

			// Release clears the edge flags so the next press starts fresh.
			if (this.m_eventState == InteractionState.Release)
			{
				renderingBecauseMouseEvent = true;
				if (isFromMouseDrag == false)
				{
					SetChartCursor(MouseCursors.Default);
				}

				this.m_bGapForMouseTickOn = false;
				this.m_bDragBottomOrLeft = false;
			}

			if (this.m_eventState == InteractionState.Drag)
			{
				renderingBecauseMouseEvent = true;
				double newBeginValue = this.m_dValueBegin;
				double newEndValue = this.m_dValueEnd;

				// Y-bound move. On a linear axis the pixel offset is turned into a value offset;
				// on any other scale, both ends are shifted in pixel space and converted back.
				if (this.m_enumBinding == AxisBinding.YAxis)
				{
					if (this.m_axisY != null)
					{
						if (this.m_axisY.m_scaleType == ChartXAxisType.Linear)
						{
							// The value offset is subtracted here, where the X branch adds it.
							double valueDiff = this.m_userInteractionHandler.m_viewXY.GetHorizontalDistanceInValues(this.m_axisY, 0, this.m_iMouseY - this.m_iSelectedObjectMouseY);
							double previousDiff = this.m_dValueEnd - this.m_dValueBegin;
							// With limits on, the band slides as a whole and keeps its width. An
							// end that would cross a limit is pinned to it and the other end is
							// placed one width away.
							if (this.m_bUseLimits == true)
							{
								if (this.m_dValueBegin < this.m_dValueEnd)
								{
									if (this.m_dDragStartBegin - valueDiff < this.m_dMinLimit) // if left side is out of bounds
									{
										newBeginValue = this.m_dMinLimit;
									}
									else if (this.m_dDragStartEnd - valueDiff > this.m_dMaxLimit) //if right side is out of bounds
									{
										newBeginValue = this.m_dMaxLimit - previousDiff;
									}
									else
									{
										newBeginValue = this.m_dDragStartBegin - valueDiff;
									}
									newEndValue = newBeginValue + previousDiff;
								}
								else
								{
									if (this.m_dDragStartBegin - valueDiff > this.m_dMaxLimit) // if left side is out of bounds
									{
										newBeginValue = this.m_dMaxLimit;
									}
									else if (this.m_dDragStartEnd - valueDiff < this.m_dMinLimit) //if right side is out of bounds
									{
										newBeginValue = this.m_dMinLimit - previousDiff;
									}
									else
									{
										newBeginValue = this.m_dDragStartBegin - valueDiff;
									}
									newEndValue = newBeginValue + previousDiff;
								}
							}
							else
							{
								// Without limits both ends shift by the same value offset.
								newBeginValue = this.m_dDragStartBegin - valueDiff;
								newEndValue = this.m_dDragStartEnd - valueDiff;
							}
						}
						else
						{
							// Non-linear scale: both start values are converted to pixels, shifted
							// by the mouse distance and converted back. The band then keeps its
							// pixel height rather than its value width.
							float yBeginCoordTemp, yEndCoordTemp;
							this.m_axisY.GetGraphSegmentTopAndHeight(out yBeginCoordTemp, out yEndCoordTemp);
							float beginCoord = this.m_userInteractionHandler.m_viewXY.TranslateCoordinate(0d, this.m_dDragStartBegin,
								yBeginCoordTemp, yEndCoordTemp, this.m_axisX, this.m_axisY).Y;
							float endCoord = this.m_userInteractionHandler.m_viewXY.TranslateCoordinate(0d, this.m_dDragStartEnd,
								yBeginCoordTemp, yEndCoordTemp, this.m_axisX, this.m_axisY).Y;

							int mouseMoveDistance = this.m_iMouseY - this.m_iSelectedObjectMouseY;

							if (this.m_bUseLimits == true)
							{
								// When an end crosses a limit, it is pinned to that limit. The
								// other end is found by moving the band's pixel height away from
								// the limit's pixel position and converting back to a value.
								float previousBeginToEndValuesDiff = endCoord - beginCoord;
								double newY1 = this.m_axisY.CoordToValue(beginCoord + mouseMoveDistance, yBeginCoordTemp, yEndCoordTemp);
								double newY2 = this.m_axisY.CoordToValue(endCoord + mouseMoveDistance, yBeginCoordTemp, yEndCoordTemp);
								if (this.m_dValueBegin < this.m_dValueEnd)
								{

									if (newY1 < this.m_dMinLimit) 
									{
										newBeginValue = this.m_dMinLimit;
										float minLimitCoord = this.m_userInteractionHandler.m_viewXY.TranslateCoordinate(0d, this.m_dMinLimit,
											yBeginCoordTemp, yEndCoordTemp, this.m_axisX, this.m_axisY).Y + previousBeginToEndValuesDiff;
										newEndValue = this.m_axisY.CoordToValue(minLimitCoord, yBeginCoordTemp, yEndCoordTemp);

									}
									else if (newY2 > this.m_dMaxLimit) 
									{
										newEndValue = this.m_dMaxLimit;
										float maxLimitCoord = this.m_userInteractionHandler.m_viewXY.TranslateCoordinate(0d, this.m_dMaxLimit,
											yBeginCoordTemp, yEndCoordTemp, this.m_axisX, this.m_axisY).Y - previousBeginToEndValuesDiff;
										newBeginValue = this.m_axisY.CoordToValue(maxLimitCoord, yBeginCoordTemp, yEndCoordTemp);
									}
									else
									{
										newBeginValue = newY1;
										newEndValue = newY2;
									}
								}
								else
								{
	
									if (newY1 > this.m_dMaxLimit)
									{
										newBeginValue = this.m_dMaxLimit;
										float maxLimitCoord = this.m_userInteractionHandler.m_viewXY.TranslateCoordinate(0d, this.m_dMaxLimit,
											yBeginCoordTemp, yEndCoordTemp, this.m_axisX, this.m_axisY).Y + previousBeginToEndValuesDiff;
										newEndValue = this.m_axisY.CoordToValue(maxLimitCoord, yBeginCoordTemp, yEndCoordTemp);
									}
									else if (newY2 < this.m_dMinLimit)
									{
										newEndValue = this.m_dMinLimit;
										float minLimitCoord = this.m_userInteractionHandler.m_viewXY.TranslateCoordinate(0d, this.m_dMinLimit,
											yBeginCoordTemp, yEndCoordTemp, this.m_axisX, this.m_axisY).Y - previousBeginToEndValuesDiff;
										newBeginValue = this.m_axisY.CoordToValue(minLimitCoord, yBeginCoordTemp, yEndCoordTemp);
									}
									else
									{
										newBeginValue = newY1;
										newEndValue = newY2;
									}
								}
							}
							else
							{
								newBeginValue = this.m_axisY.CoordToValue(beginCoord + mouseMoveDistance, yBeginCoordTemp, yEndCoordTemp);
								newEndValue = this.m_axisY.CoordToValue(endCoord + mouseMoveDistance, yBeginCoordTemp, yEndCoordTemp);
							}
						}
					}
				}
				else
				{
					// X-bound move, mirroring the Y branch with the offset added instead of
					// subtracted.
					if (this.m_axisX != null)
					{
						if (this.m_axisX.m_scaleType == ChartXAxisType.Linear)
						{
							double valueDiff = 0;
							double previousDiff = 0;
							// On an axis with category segments, the offset is the difference
							// between the transposed values under the current pointer and under
							// the press point.
							if (this.m_axisX.m_lCategorySegments != null && 0 < this.m_axisX.m_lCategorySegments.Count)
							{
								double newValuePosition = this.m_axisX.CoordToValueTransposed(this.m_iMouseX);
								double currentValuePosition = 0;
								currentValuePosition = this.m_axisX.CoordToValueTransposed(this.m_iSelectedObjectMouseX);
								valueDiff = newValuePosition - currentValuePosition;
							}
							else
							{
								valueDiff = this.m_userInteractionHandler.m_viewXY.GetHorizontalDistanceInValues(this.m_axisX, this.m_iMouseX - this.m_iSelectedObjectMouseX, 0);
							}
							previousDiff = this.m_dValueEnd - this.m_dValueBegin;
							// For example, with limits 0 and 100 and a band from 10 to 30 (width
							// 20): an offset of -15 pins begin at 0 and end at 20. An offset of
							// +80 would push end to 110, so end is pinned at 100 and begin is 80.
							if (this.m_bUseLimits == true)
							{
								if (this.m_dValueBegin < this.m_dValueEnd)
								{
									if (this.m_dDragStartBegin + valueDiff < this.m_dMinLimit) // if left side is out of bounds
									{
										newBeginValue = this.m_dMinLimit;
									}
									else if (this.m_dDragStartEnd + valueDiff > this.m_dMaxLimit) //if right side is out of bounds
									{
										newBeginValue = this.m_dMaxLimit - previousDiff;
									}
									else
									{
										newBeginValue = this.m_dDragStartBegin + valueDiff;
									}
									newEndValue = newBeginValue + previousDiff;
								}
								else
								{
									if (this.m_dDragStartBegin + valueDiff > this.m_dMaxLimit) // if left side is out of bounds
									{
										newBeginValue = this.m_dMaxLimit;
									}
									else if (this.m_dDragStartEnd + valueDiff < this.m_dMinLimit) //if right side is out of bounds
									{
										newBeginValue = this.m_dMinLimit - previousDiff;
									}
									else
									{
										newBeginValue = this.m_dDragStartBegin + valueDiff;
									}
									newEndValue = newBeginValue + previousDiff;
								}
							}
							else
							{
								newBeginValue = this.m_dDragStartBegin + valueDiff;
								newEndValue = this.m_dDragStartEnd + valueDiff;
							}
						}
						else
						{
							// Non-linear X: start values are turned into pixel positions, shifted
							// by the mouse distance and converted back. Coordinates are truncated
							// to int before conversion.
							int mouseMoveDistance = this.m_iMouseX - this.m_iSelectedObjectMouseX;
							float newCoordBeginValue = this.m_axisX.ValueToCoord(this.m_dDragStartBegin, false);
							float newCoordEndValue = this.m_axisX.ValueToCoord(this.m_dDragStartEnd, false);
							double newValueBegin = 0;
							double newValueEnd = 0;
							// Values are assigned only if both shifted coordinates convert
							// successfully. Otherwise the current values are passed to
							// SetValues and the band stays put.
							if (this.m_axisX.CoordToValue((int)newCoordBeginValue + mouseMoveDistance, out newValueBegin, false) &&
								this.m_axisX.CoordToValue((int)newCoordEndValue + mouseMoveDistance, out newValueEnd, false))
							{
								if (this.m_bUseLimits == true)
								{
									// Clamping works as in the Y branch, but a failed conversion
									// of the limit's shifted pixel leaves the other end at its
									// current value.
									float previousBeginToEndValuesDiff = newCoordEndValue - newCoordBeginValue;
									if (this.m_dValueBegin < this.m_dValueEnd)
									{
										if (newValueBegin < this.m_dMinLimit) // if left side is out of bounds
										{
											newBeginValue = this.m_dMinLimit;
											float minLimitCoord = this.m_axisX.ValueToCoord(this.m_dMinLimit, false) + previousBeginToEndValuesDiff;
											double minLimitValue;
											if (this.m_axisX.CoordToValue((int)minLimitCoord, out minLimitValue, false))
											{
												newEndValue = minLimitValue;
											}
										}
										else if (newValueEnd > this.m_dMaxLimit) //if right side is out of bounds
										{
											newEndValue = this.m_dMaxLimit;
											float maxLimitCoord = this.m_axisX.ValueToCoord(this.m_dMaxLimit, false) - previousBeginToEndValuesDiff;
											double maxLimitValue;
											if (this.m_axisX.CoordToValue((int)maxLimitCoord, out maxLimitValue, false))
											{
												newBeginValue = maxLimitValue;
											}
										}
										else
										{
											newBeginValue = newValueBegin;
											newEndValue = newValueEnd;
										}

									}
									else
									{
										if (newValueBegin > this.m_dMaxLimit) // if left side is out of bounds
										{
											newBeginValue = this.m_dMaxLimit;
											float maxLimitCoord = this.m_axisX.ValueToCoord(this.m_dMaxLimit, false) + previousBeginToEndValuesDiff;
											double maxLimitValue;
											if (this.m_axisX.CoordToValue((int)maxLimitCoord, out maxLimitValue, false))
											{
												newEndValue = maxLimitValue;
											}
										}
										else if (newValueEnd < this.m_dMinLimit) //if right side is out of bounds
										{
											newEndValue = this.m_dMinLimit;
											float minLimitCoord = this.m_axisX.ValueToCoord(this.m_dMinLimit, false) - previousBeginToEndValuesDiff;
											double minLimitValue;
											if (this.m_axisX.CoordToValue((int)minLimitCoord, out minLimitValue, false))
											{
												newBeginValue = minLimitValue;
											}
										}
										else
										{
											newBeginValue = newValueBegin;
											newEndValue = newValueEnd;
										}
									}
								}
								else
								{
									newBeginValue = newValueBegin;
									newEndValue = newValueEnd;
								}
							}
						}
					}
				}
				// All drag paths end in one SetValues call, giving a single clamp pass and at most
				// one ValuesChanged event per mouse move.
				SetValues(newBeginValue, newEndValue);
			}
			else if (this.m_eventState == InteractionState.Resize)
			{
				renderingBecauseMouseEvent = true;

				if (this.m_enumBinding == AxisBinding.YAxis)
				{
					if (this.m_axisY != null)
					{
						if (this.m_axisY.m_scaleType == ChartXAxisType.Linear)
						{
							// Linear Y: the grabbed end moves by the value offset from its drag
							// start value.
							double valueDiff = this.m_userInteractionHandler.m_viewXY.GetHorizontalDistanceInValues(this.m_axisY, 0, this.m_iMouseY - this.m_iSelectedObjectMouseY);
							if (this.m_bDragBottomOrLeft == true)
							{
								this.ValueBegin = this.m_dDragStartBegin - valueDiff;
							}
							else if (this.m_bGapForMouseTickOn == true)
							{
								this.ValueEnd = this.m_dDragStartEnd - valueDiff;
							}
						}
						else
						{
							// Non-linear Y: the grabbed end jumps to the value under the pointer
							// rather than moving by an offset.
							double dTempValue = 0d;
							this.m_axisY.CoordToValue(this.m_iMouseY, out dTempValue, false);

							if (this.m_bDragBottomOrLeft == true)
							{
								ValueBegin = dTempValue;
							}
							else if (this.m_bGapForMouseTickOn == true)
							{
								ValueEnd = dTempValue;
							}
						}
					}
				}
				else
				{
					if (this.m_axisX != null)
					{
						if (this.m_axisX.m_scaleType == ChartXAxisType.Linear)
						{
							// Category axis: the grabbed end takes the transposed value under the
							// pointer, and a NaN result is ignored.
							if (this.m_axisX.m_lCategorySegments != null && 0 < this.m_axisX.m_lCategorySegments.Count)
							{
								double newStartValue = 0;
								newStartValue = this.m_axisX.CoordToValueTransposed(this.m_iMouseX);
								if (!double.IsNaN(newStartValue))
								{
									if (this.m_bDragBottomOrLeft == true)
									{
										this.ValueBegin = newStartValue;
									}
									else if (this.m_bGapForMouseTickOn == true)
									{
										this.ValueEnd = newStartValue;
									}
								}
							}
							else
							{
								// The distance is measured press point minus pointer and then
								// subtracted, which amounts to adding the pointer's movement to
								// the start value.
								double valueDiff = this.m_userInteractionHandler.m_viewXY.GetHorizontalDistanceInValues(this.m_axisX, this.m_iSelectedObjectMouseX - this.m_iMouseX, 0);
								if (this.m_bDragBottomOrLeft == true)
								{
									this.ValueBegin = this.m_dDragStartBegin - valueDiff;
								}
								else if (this.m_bGapForMouseTickOn == true)
								{
									this.ValueEnd = this.m_dDragStartEnd - valueDiff;
								}
							}
						}
						else
						{
							// Non-linear X: the grabbed end takes the value under the pointer,
							// skipping NaN.
							double dTempValue = 0d;
							this.m_axisX.CoordToValue(this.m_iMouseX, out dTempValue, false);

							if (!double.IsNaN(dTempValue))
							{
								if (this.m_bDragBottomOrLeft == true)
								{
									ValueBegin = dTempValue;
								}
								else if (this.m_bGapForMouseTickOn == true)
								{
									ValueEnd = dTempValue;
								}
							}
						}
					}
				}
			}

			// The cursor is refreshed only for events that are not part of a mouse drag.
			if (isFromMouseDrag == false)
			{
				SetProperCursor();
			}

			// Flags a state transition so that state-dependent processing can see it.
			if (this.m_lastInteractionState != this.m_eventState)
			{
				this.m_bMouseStateUpdated = true;
			}

			return renderingBecauseMouseEvent;
		}


		/// <summary>
		/// Sets left or right when (x, y) lies in a resize zone of the band. Callers pass both as
		/// false and read them afterwards. Outside the band, both end false. With resizing
		/// disabled, they and m_bMouseOverBorder are left untouched.
		/// </summary>
		private void CheckWhereBandBorder(int x, int y, ref bool left, ref bool right)
		{
			if (this.m_axisX != null && this.m_axisY != null && !base.IsPositionOver(x, y))
			{
				left = false;
				right = false;
				return;
			}

			if (this.m_bAllowResizeByUser == true)
			{
				float dBorderWidth = this.m_iResizeBorderWidth;
				bool bReversed = false;

				// X-bound: the outermost left edge and outermost right edge are taken across all
				// cached rectangles, so a band drawn over several segments gets one pair of
				// handles.
				if (this.m_enumBinding == AxisBinding.XAxis)
				{
					if (this.m_axisX != null)
					{
						bReversed = this.m_axisX.m_bReversed;
					}

					//For Band to have whole rectangle over all axes
					List<RectangleRD> rects = new List<RectangleRD>();
					rects.AddRange(m_self_rectangles);
					rects.AddRange(m_crossline_rectangles);

					if (0 < rects.Count)
					{
						RectangleRD rect1 = rects[0];
						RectangleRD rect2 = rects[0];

						for (int i = 1; i < rects.Count; i++)
						{
							RectangleRD currentRect = rects[i];

							if (currentRect.X < rect1.X)
							{
								rect1 = currentRect;
							}
							if (rect2.Right < currentRect.Right)
							{
								rect2 = currentRect;
							}
						}

						// The left zone is [X, X + width] and is tested first. For example, with a
						// width of 6 and a band from X = 100 to Right = 108, x = 104 lies in both
						// zones and resolves to left. Rectangles of zero width never yield an
						// edge.
						if (0 < rect1.Width && rect1.X <= x && x <= (float)rect1.X + dBorderWidth)
						{
							left = true;
						}
						else if (0 < rect2.Width && (float)(rect2.Right - dBorderWidth) <= x && x <= rect2.Right)
						{
							right = true;
						}
					}
				}
				else
				{
					// Not X-bound: the top zone of m_fill_rect maps to right and the bottom zone
					// to left, and only when x is within the rectangle's horizontal span. The axis
					// reversal flag is read only in that case.
					if (this.m_fill_rect.Left <= x && x <= this.m_fill_rect.Right)
					{
						if (this.m_fill_rect.Y <= y && y <= (float)this.m_fill_rect.Y + dBorderWidth)
						{
							right = true;
						}
						else if ((float)(this.m_fill_rect.Bottom - dBorderWidth) <= y && y <= this.m_fill_rect.Bottom)
						{
							left = true;
						}

						if (this.m_axisY != null)
						{
							bReversed = this.m_axisY.m_bReversed;
						}
					}
				}

				// Screen edges are mapped to the value they control. With begin above end the
				// sides swap, and a reversed axis flips them again. For example, an X band from 50
				// to 20 grabbed at its left edge reports right, so Resize edits ValueEnd (20).
				if (left || right)
				{
					this.m_bMouseOverBorder = true;

					if (left && this.m_dValueBegin > this.m_dValueEnd)
					{
						left = false;
						right = true;
					}
					else if (right && this.m_dValueBegin > this.m_dValueEnd)
					{
						right = false;
						left = true;
					}

					if (bReversed == true)
					{
						left = !left;
						right = !right;
					}
				}
				else
				{
					this.m_bMouseOverBorder = false;
				}
			}
		}


		/// <summary>
		/// Raises the user events only when the base part did not already handle the event.
		/// </summary>
		internal override bool OnMouseCoreEventPart()
		{
			bool retVal = base.OnMouseCoreEventPart();
			if (retVal == false)
			{
				if (this.m_eventState == InteractionState.Drag)
				{
					retVal = InvokeDraggedByUserEvent();
				}
				else if (this.m_eventState == InteractionState.Selecting)
				{
					// A Selecting or Resize state reached straight from IdleOver on a button press
					// is reported as a button-down, not as a resize.
					if (this.m_lastInteractionState == InteractionState.IdleOver && this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
					{
						retVal = InvokeButtonDownEvent();
					}
				}
				else if (this.m_eventState == InteractionState.Resize)
				{
					if (this.m_lastInteractionState == InteractionState.IdleOver && this.m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
					{
						retVal = InvokeButtonDownEvent();
					}
					else
					{
						retVal = InvokeResizedByUserEvent();
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Raises DraggedByUser only while the interaction handler reports active user interaction,
		/// passing the applied event object as arguments.
		/// </summary>
		protected virtual bool InvokeDraggedByUserEvent()
		{
			if (this.m_userInteractionHandler.HasUserInteraction(false) == true)
			{
				return m_userInteractionHandler.CallCatchExceptionLessInvoker(this.DraggedByUser, this, this.m_userInteractiveDeviceEventAppliedArgs.EventObject);
			}
			return false;
		}


		/// <summary>
		/// Returns true without raising anything when the values equal the last ones reported.
		/// Otherwise the new values are stored before invoking, so repeated moves with no net
		/// change raise one event. The result is false when there is no user interaction or the
		/// invoker returns false.
		/// </summary>
		protected virtual bool InvokeResizedByUserEvent()
		{
			if (!(this.m_dPrevValueBegin == this.m_dValueBegin && this.m_dPrevValueEnd == this.m_dValueEnd))
			{
				if (this.m_userInteractionHandler.HasUserInteraction(false) == true)
				{
					this.m_dPrevValueBegin = this.m_dValueBegin;
					this.m_dPrevValueEnd = this.m_dValueEnd;
					BandResizedByUserEventArgs args = new BandResizedByUserEventArgs();
					args.Band = this;
					args.ValueBegin = this.m_dValueBegin;
					args.ValueEnd = this.m_dValueEnd;
					args.CancelRendering = false;

					if (m_userInteractionHandler.CallCatchExceptionLessInvoker(this.m_eventResizedByUser, this, args) == false)
					{
						return false;
					}
				}
				else return false;
				return true;
			}
			else return true;
		}

		#endregion Mouse Events ---


		#region --- ToString ---

		/// <summary>
		/// Always returns an empty string, whatever the band's state.
		/// </summary>
		public override String ToString()
		{
			string str = "";
			return str;
		}

		#endregion ToString ---


		#region --- Events ---

		[System.ComponentModel.Description("Moved by user.")]
		public virtual event EventHandler<EventArgs> DraggedByUser;

		/// <summary>
		/// Both accessors use a compare-and-swap loop. A new delegate list is built from a snapshot
		/// and stored only if the field still holds that snapshot; otherwise the loop retries with
		/// the value found there. Concurrent subscribers therefore do not overwrite each other.
		/// </summary>
		[System.ComponentModel.Description("Band has been resized by user.")]
		public virtual event ResizedByUserEventHandler ResizedByUser
		{
			add
			{
				ResizedByUserEventHandler prevHandler;
				ResizedByUserEventHandler currentHandler = this.m_eventResizedByUser;
				do
				{
					prevHandler = currentHandler;
					ResizedByUserEventHandler newHandler = (ResizedByUserEventHandler)System.Delegate.Combine(prevHandler, value);
					currentHandler = Interlocked.CompareExchange(ref this.m_eventResizedByUser, newHandler, prevHandler);
				} while (currentHandler != prevHandler);
			}
			remove
			{
				ResizedByUserEventHandler prevHandler;
				ResizedByUserEventHandler currentHandler = this.m_eventResizedByUser;
				do
				{
					prevHandler = currentHandler;
					ResizedByUserEventHandler newHandler = (ResizedByUserEventHandler)System.Delegate.Remove(prevHandler, value);
					currentHandler = Interlocked.CompareExchange(ref this.m_eventResizedByUser, newHandler, prevHandler);
				} while (currentHandler != prevHandler);
			}
		}


		/// <summary>
		/// Same lock-free add and remove pattern as ResizedByUser, applied to m_eventValuesChanged.
		/// </summary>
		[System.ComponentModel.Description("Band begin and/or end value have been changed.")]
		public event ValuesChangedEventHandler ValuesChanged
		{
			add
			{
				ValuesChangedEventHandler prevHandler;
				ValuesChangedEventHandler currentHandler = this.m_eventValuesChanged;
				do
				{
					prevHandler = currentHandler;
					ValuesChangedEventHandler newHandler = (ValuesChangedEventHandler)System.Delegate.Combine(prevHandler, value);
					currentHandler = Interlocked.CompareExchange(ref this.m_eventValuesChanged, newHandler, prevHandler);
				} while (currentHandler != prevHandler);
			}
			remove
			{
				ValuesChangedEventHandler prevHandler;
				ValuesChangedEventHandler currentHandler = this.m_eventValuesChanged;
				do
				{
					prevHandler = currentHandler;
					ValuesChangedEventHandler newHandler = (ValuesChangedEventHandler)System.Delegate.Remove(prevHandler, value);
					currentHandler = Interlocked.CompareExchange(ref this.m_eventValuesChanged, newHandler, prevHandler);
				} while (currentHandler != prevHandler);
			}
		}

		#endregion Events ---


		#region --- Properties ---

		[System.ComponentModel.Description("Series title.")]
		public ElvaRo.WPF.Charting.Titles.SeriesTitle Title
		{
			get { return this.m_title; }
			// The assigned title passes through SetObject before rendering is invalidated.
			set
			{
				SetTitle(value);
				InvalidateInverseDirtyFlag(this, this, InverseDirtyFlag.Rendering, "");
			}
		}


		[System.ComponentModel.Description("Is the band bound to X or Y axis.")]
		public AxisBinding Binding
		{
			get { return this.m_enumBinding; }
			set
			{
				this.m_enumBinding = value;
				InvalidateInverseDirtyFlag(this, this, InverseDirtyFlag.Rendering, "");
			}
		}


		[System.ComponentModel.Description("Maximum value for ValueBegin or ValueEnd.")]
		public bool UseLimits
		{
			get { return this.m_bUseLimits; }
			// Turning limits on clamps the current values at once and may raise ValuesChanged.
			// Turning them off keeps the clamped values.
			set
			{
				this.m_bUseLimits = value;
				if (this.m_bUseLimits == true)
				{
					double prevBegin = this.m_dValueBegin;
					double prevEnd = this.m_dValueEnd;

					CheckLimits();
					CheckIfBandValueChanged(prevBegin, prevEnd);
				}
			}
		}

		[System.ComponentModel.Description("Minimum value for ValueBegin or ValueEnd.")]
		public double MinLimit
		{
			get { return this.m_dMinLimit; }
			// The new limit takes effect on the current values only while UseLimits is on.
			set
			{
				double prevBegin = this.m_dValueBegin;
				double prevEnd = this.m_dValueEnd;
				this.m_dMinLimit = value;
				if (this.m_bUseLimits == true)
				{
					CheckLimits();
					CheckIfBandValueChanged(prevBegin, prevEnd);
				}
			}
		}


		[System.ComponentModel.Description("Maximum value for ValueBegin or ValueEnd.")]
		public double MaxLimit
		{
			get { return this.m_dMaxLimit; }
			// Like MinLimit. It also sends an invalidation with InverseDirtyFlag.Nothing whether
			// or not limits are in use.
			set
			{
				double prevBegin = this.m_dValueBegin;
				double prevEnd = this.m_dValueEnd;
				this.m_dMaxLimit = value;
				if (this.m_bUseLimits == true)
				{
					CheckLimits();
					CheckIfBandValueChanged(prevBegin, prevEnd);
				}
				InvalidateInverseDirtyFlag(this, this, InverseDirtyFlag.Nothing, "");
			}
		}


		[System.ComponentModel.Description("Fill.")]
		public ElvaRo.WPF.Charting.Fill Fill
		{
			get { return this.m_fill; }
			// Assigning null installs a new default fill instead of leaving the band without one.
			set
			{
				SetFill(value);
				InvalidateInverseDirtyFlag(this, this, InverseDirtyFlag.Cache | InverseDirtyFlag.Rendering, "");
			}
		}

		[System.ComponentModel.Description("Border width.")]
		public double BorderWidth
		{
			get { return this.m_dBorderWidth; }
			set
			{
				// Negative widths are stored as zero.
				if (value < 0) value = 0;
				this.m_dBorderWidth = value;
				InvalidateInverseDirtyFlag(this, this, InverseDirtyFlag.Cache | InverseDirtyFlag.Rendering, "");
			}
		}

		[System.ComponentModel.Description("Border color.")]
		public System.Windows.Media.Color BorderColor
		{
			get { return this.m_colorBorderUI; }
			// Updates the WPF and drawing colors together, then invalidates the cache and
			// rendering.
			set
			{
				Set_m_colorBorderUI_and_m_colorBorder(value);
				InvalidateInverseDirtyFlag(this, this, InverseDirtyFlag.Cache | InverseDirtyFlag.Rendering, "");
			}
		}

		[System.ComponentModel.Description("Band begin value.")]
		public double ValueBegin
		{
			get { return this.m_dValueBegin; }
			// Clamps when limits are on, then raises ValuesChanged and invalidates only when
			// ValueBegin actually changed.
			set
			{
				double prevBegin = this.m_dValueBegin;
				this.m_dValueBegin = value;
				if (this.m_bUseLimits == true)
				{
					CheckLimits();
				}
				CheckIfBandValueChanged(prevBegin, this.m_dValueEnd);
			}
		}

		[System.ComponentModel.Description("Band end value.")]
		public double ValueEnd
		{
			get { return this.m_dValueEnd; }
			// Clamps when limits are on, then raises ValuesChanged and invalidates only when
			// ValueEnd actually changed.
			set
			{
				double prevEnd = this.m_dValueEnd;
				this.m_dValueEnd = value;
				if (this.m_bUseLimits == true)
				{
					CheckLimits();
				}

				CheckIfBandValueChanged(this.m_dValueBegin, prevEnd);
			}
		}


		[System.ComponentModel.Description("Allows moving the band by user.")]
		public bool AllowMoveByUser
		{
			get { return this.m_bAllowMoveByUser; }
			set
			{
				this.m_bAllowMoveByUser = value;
			}
		}

		[System.ComponentModel.Description("Allows resizing the band by user.")]
		public bool AllowResizeByUser
		{
			get { return this.m_bAllowResizeByUser; }
			set
			{
				this.m_bAllowResizeByUser = value;
			}
		}


		[System.ComponentModel.Description("Is the band behind line series or on front of it.")]
		public bool Behind
		{
			get { return this.m_bIsBehind; }
			set
			{
				this.m_bIsBehind = value;
				InvalidateInverseDirtyFlag(this, this, InverseDirtyFlag.Rendering, "");
			}
		}

		[System.ComponentModel.Description("Band resize border width.")]
		public int ResizeBorderWidth
		{
			get { return this.m_iResizeBorderWidth; }
			// No range check is applied; the value is used directly as the pixel width of each
			// edge zone.
			set
			{
				this.m_iResizeBorderWidth = value;
				InvalidateInverseDirtyFlag(this, this, InverseDirtyFlag.Nothing, "");
			}
		}

		#endregion Properties ---
	}

	#endregion Band ---
}
