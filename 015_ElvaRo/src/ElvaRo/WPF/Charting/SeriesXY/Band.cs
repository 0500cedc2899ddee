/*
 * Keeps a band, the region between a begin value and an end value on one axis, and lets the user
 * move it or drag either edge with the mouse. Values change through the ValueBegin/ValueEnd
 * properties, SetValues or mouse handling. Each path clamps the values with LimitValues when
 * limits are on, then calls TestNValuesChangedEvent, which raises ValuesChanged and requests a
 * redraw. InteractiveDeviceStateChanged turns the base interaction state into Drag or Resize,
 * snapshots the values when one of these starts, and converts the mouse offset into new values.
 * Hit tests and edge tests read the rectangle lists m_rectsInActiveRange, m_rectsOutOfActiveRange
 * and m_rectAll. InvokeEvent then raises the drag, button-down or resize event that matches the
 * state.
 */
using System;
using System.ComponentModel;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using ElvaRo.WPF.Charting.Views;

namespace ElvaRo.WPF.Charting.SeriesXY
{
	/// <summary>
	///  Band series is X or Y axis bound vertical or horizontal rectangular area.
	/// </summary>
	[Description("Band series is X or Y axis bound vertical or horizontal rectangular area.")]
	[Serializable()]
	public class Band : SeriesBaseXY
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal bool m_bOverYAxisFirst;
		internal global::ElvaRo.RenderingDefinitions.RectangleRD rbnbm;
		internal bool rjtjj;

		// Fields that this class reads and writes and that none of its files declared.
		internal bool m_bMouseActivated;
		/// <summary>
		/// Set to true at the end of InteractiveDeviceStateChanged whenever the interaction state
		/// differs from the previous one; nothing here sets it back to false.
		/// </summary>
		internal bool m_bMouseWasOverDraggable;

		/// <summary>
		///  User interactive device over border status.
		/// </summary>
		[Description("User interactive device over border status.")]
		public enum OverBorderStatus
		{
			/// <summary>
			///  Not over border.
			/// </summary>
			[Description("Not over border.")]
			None = 0,

			/// <summary>
			///  Over begin.
			/// </summary>
			[Description("Over begin.")]
			Begin = 1,

			/// <summary>
			///  Over end.
			/// </summary>
			[Description("Over end.")]
			End = 2
		}
		/// <summary>
		///  The delegate to use for handlers that receive the ResizedByUser event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the ResizedByUser event.")]
		public delegate void ResizedByUserEventHandler(object sender, BandResizedByUserEventArgs e);

		/// <summary>
		///  Moved by user.
		/// </summary>
		[Description("Moved by user.")]
		public virtual event EventHandler<EventArgs> DraggedByUser;

		/// <summary>
		///  Band has been resized by user.
		/// </summary>
		[Description("Band has been resized by user.")]
		public virtual event ResizedByUserEventHandler ResizedByUser;

		/// <summary>
		///  The delegate to use for handlers that receive the ValuesChanged event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the ValuesChanged event.")]
		public delegate void ValuesChangedEventHandler(object sender, ValuesChangedEventArgs e);

		/// <summary>
		///  Band begin and/or end value have been changed.
		/// </summary>
		[Description("Band begin and/or end value have been changed.")]
		public event ValuesChangedEventHandler ValuesChanged;

		/// <summary>
		/// CreateTitle gives a new title these same right/top alignments.
		/// </summary>
		internal const AlignmentHorizontal DefaultTitleHorizontalAlignment = AlignmentHorizontal.Right;
		internal const AlignmentVertical DefaultTitleVerticalAlignment = AlignmentVertical.Top;

		#region fields

		/// <summary>
		/// Created by CreateTitle and recreated by SetNewParent if missing; its color also serves
		/// as the legend box color.
		/// </summary>
		internal SeriesTitle m_title;
		/// <summary>
		/// Picks which axis converts values and coordinates, which hit-test path IsPositionOver
		/// uses, and whether cursors are horizontal or vertical.
		/// </summary>
		internal AxisBinding m_enumBinding = AxisBinding.XAxis;
		/// <summary>
		/// While false, values are never clamped, and MinLimit and MaxLimit only store their
		/// numbers.
		/// </summary>
		internal bool m_bUseLimits = false;
		/// <summary>
		/// The limits default to the full double range, so switching UseLimits on changes nothing
		/// until a limit is narrowed.
		/// </summary>
		internal double m_dMinLimit = Double.MinValue;
		internal double m_dMaxLimit = Double.MaxValue;
		internal Fill m_fill;
		/// <summary>
		/// Kept at zero or more by the BorderWidth setter; it also enlarges the drag hysteresis,
		/// the edge zones and the vertical hit margin.
		/// </summary>
		internal double m_dBorderWidth = 1;
		/// <summary>
		/// Begin may be above end; drag and edge code handle both orders rather than reordering
		/// them.
		/// </summary>
		internal double m_dValueBegin = 0;
		internal double m_dValueEnd = 1;
		internal bool m_bIsBehind = false;
		internal bool m_bAllowMoveByUser = true;
		internal bool m_bAllowResizeByUser = true;
		/// <summary>
		/// Pixel width of the grab zone at each edge; the larger of this and the border width is
		/// used.
		/// </summary>
		internal int m_iResizeBorderWidth = 6;
		/// <summary>
		/// Not serialized; OnDeserialized rebuilds it from m_colorBorderUI through SetBorderColor.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_color_BorderRD = ColorRD.FromArgb(128, ColorRD.Black);

		/// <summary>
		/// The serialized form of the border color, kept in step with m_color_BorderRD by
		/// SetBorderColor.
		/// </summary>
		internal Color m_colorBorderUI;
		/// <summary>
		/// For an X-bound band, IsPositionOver and CheckOverBorderRect treat the union of this list
		/// and the next one as the band's screen area.
		/// </summary>
		[NonSerialized]
		internal List<RectangleRD> m_rectsInActiveRange = new List<RectangleRD>();
		[NonSerialized]
		internal List<RectangleRD> m_rectsOutOfActiveRange = new List<RectangleRD>();
		/// <summary>
		/// Screen area of a Y-bound band, used for hit testing and the top/bottom edge zones; reset
		/// to Empty after deserialization.
		/// </summary>
		[NonSerialized]
		internal RectangleRD m_rectAll = RectangleRD.Empty;

		/// <summary>
		/// Released with DrawData.DisposeAndNull in FreeLegendBoxIconData and nulled on Dispose.
		/// </summary>
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_draw2d;

		internal Fill m_fillLegendIcon;

		/// <summary>
		/// Set back to true by FreeDrawData and by OnDeserialized.
		/// </summary>
		[NonSerialized]
		internal bool m_bDraw2dDataValid = true;
		[NonSerialized]
		internal float m_fCoordTotalRightBottom = -1f;

		/// <summary>
		/// CheckOverBorderRect sets this whenever it finds the point on an edge; SetProperCursor
		/// and the drag start read it to choose resizing over moving.
		/// </summary>
		[NonSerialized]
		internal bool m_bMouseOverHorizEnd = false;
		/// <summary>
		/// Values captured when a drag or resize starts; each mouse move applies the total offset
		/// since selection to these, so offsets do not add up across moves.
		/// </summary>
		[NonSerialized]
		private double m_dTempValueBegin;
		[NonSerialized]
		private double m_dTempValueEnd;
		/// <summary>
		/// Marks the edge being resized: m_bResizedVertAxis moves ValueBegin and m_bResizedOnAxis
		/// moves ValueEnd.
		/// </summary>
		[NonSerialized]
		private bool m_bResizedOnAxis = false;
		[NonSerialized]
		private bool m_bResizedVertAxis = false;

		/// <summary>
		/// Minimum pixel distance, measured as |dx|+|dy|, the pointer must travel from the
		/// selection point before a drag or resize begins.
		/// </summary>
		protected const int m_iMouseDragDistanceTolerance = 5;
		#endregion

		#region constructors

		/// <summary>
		/// Initializes a new instance of a series with default settings. 
		/// </summary>
		public Band()
			: base()
		{
			// Builds the default fill, title and border color on top of the base setup.
			Construct();
		}

		/// <summary>
		/// Initializes a new instance of a series with specific settings.  
		/// </summary>
		/// <param name="owner">A View object which is the owner of the new series.</param>
		/// <param name="axisX">AxisX identity to attach.</param>
		/// <param name="axisY">AxisY identity to attach.</param>
		public Band(ViewXY owner, AxisX axisX, AxisY axisY)
			: base(owner)
		{
			// Axes are assigned before SetNewParent so the parent link sees them; Construct then
			// disposes and replaces any title and fill SetNewParent created with default ones.
			m_axisX = axisX;
			m_axisY = axisY;

			SetNewParent(owner);

			Construct();
		}

		internal override void rbriy(ChartNode node)
		{
			// This removes the band from the view's list only when its owner disposes it and the
			// whole chain is present. Otherwise it does nothing.
			if (m_bIsDisposedByOwner && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_viewXY.m_listBands != null)
				m_Parent.Chart.m_viewXY.m_listBands.Remove((Band)node);
		}

		protected override void Construct()
		{
			base.Construct();

			// Fill, title and border color are independent, but each replaces whatever was there
			// before.
			ConstructFill();			

			CreateTitle();

			// Stores the default half-transparent black border in both its platform and rendering
			// forms.
			SetBorderColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color_BorderRD));
		}

		/// <summary>
		/// Disposes any existing fill and makes a new default one: silver with alpha 150, with a
		/// gray gradient color at alpha 150. Each call updates a color field and its UI counterpart
		/// by reference.
		/// </summary>
		private void ConstructFill()
		{
			if (m_fill != null)
				m_fill.Dispose();
			m_fill = new Fill(this);
			ChartTools.SetColorAndUpdateColorWPF(ref m_fill.m_color, ColorRD.FromArgb(150, ColorRD.Silver), ref m_fill.m_colorUI);
			ChartTools.SetColorAndUpdateColorWPF(ref m_fill.m_colorGradient, ColorRD.FromArgb(150, ColorRD.Gray), ref m_fill.m_colorGradientUI);
		}

		/// <summary>
		/// Creates title component for series.
		/// </summary>
		protected override void CreateTitle()
		{
			base.CreateTitle();

			if (m_title != null)
				m_title.Dispose();
			// Any previous title is disposed first so only one title object stays owned by the
			// band.
			m_title = new SeriesTitle(this, FontUsage.BandTitle);
			m_title.m_shadow.m_style = TextShadowStyle.Off;
			m_title.m_strTitleText = strings.S_titleBand;
			m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
			m_title.m_enumVertAlign = AlignmentVertical.Top;
			ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_color, ColorRD.Black, ref m_title.m_colorUI);
			// The title is styled without shadow, anchored right/top, colored black and cannot be
			// dragged.
			m_title.m_bAllowDragging = false;
		}

		/// <summary>
		/// Gives the title text as the legend text and reports whether the band shows in the legend
		/// box; with no title it gives null and false.
		/// </summary>
		internal override bool GetXAxisUnitScaleExtension(out string str)
		{
			if (m_title != null)
			{
				str = m_title.m_strTitleText;
				return m_bShowInLegendBox;
			}
			str = null;
			return false;
		}

		/// <summary>
		/// The legend box color comes from the title; without a title a default ColorRD is
		/// returned.
		/// </summary>
		internal override ColorRD GetLegendBoxColor()
		{
			if (m_title != null)
				return m_title.m_color;
			return new ColorRD();
		}

		internal override SeriesTitle GetLegendBoxText()
		{
			return m_title;
		}
		#endregion constructors

		#region destructor

		/// <summary>
		///  Disposes the object.
		/// </summary>
		/// <param name="disposing">If true, managed resources should be disposed; otherwise, only unmanaged resources should be released.</param>
		protected override void Dispose(bool disposing)
		{
			// Child objects are disposed only on an explicit dispose, but their references are
			// cleared in both cases.
			if (disposing)
			{
				if (m_fill != null)
					m_fill.Dispose();
				if (m_fillLegendIcon != null)
					m_fillLegendIcon.Dispose();
				if (m_title != null)
					m_title.Dispose();
			}

			m_fill = null;
			m_fillLegendIcon = null;
			m_aClipAreas = null;

			m_draw2d = null;
			m_title = null;

			base.Dispose(disposing);
		}

		#endregion destructor

		#region setface

		private void SetTitle(SeriesTitle value)
		{
			// Passes the field by reference so the base overload can replace the title itself.
			SetTitle(ref m_title, value);
		}

		/// <summary>
		/// Assigning the same instance does nothing. Otherwise the old fill is disposed before the
		/// swap, and a null value is replaced by a fresh default fill, so the property never stays
		/// null.
		/// </summary>
		private void SetFill(Fill value)
		{
			if (m_fill == value)
				return;
			if (m_fill != null)
				m_fill.Dispose();

			m_fill = value;
			if (m_fill != null)
			{
				m_fill.SetNewParent(this);
			}
			else
				ConstructFill();
		}

		#endregion setface

		#region util

		/// <summary>
		/// Keeps the UI color and the rendering color equal; every border color change goes through
		/// here.
		/// </summary>
		private void SetBorderColor(Color color)
		{
			m_colorBorderUI = color;
			m_color_BorderRD = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorBorderUI);
		}

		/// <summary>
		/// Clamps each value on its own into [MinLimit, MaxLimit]; with min 0 and max 10, begin -3
		/// and end 12 become 0 and 10. The max checks run after the min checks, so if MinLimit
		/// exceeds MaxLimit both values end at MaxLimit.
		/// </summary>
		private void LimitValues()
		{
			if (m_dValueBegin < m_dMinLimit)
				m_dValueBegin = m_dMinLimit;
			if (m_dValueEnd < m_dMinLimit)
				m_dValueEnd = m_dMinLimit;
			if (m_dValueEnd > m_dMaxLimit)
				m_dValueEnd = m_dMaxLimit;
			if (m_dValueBegin > m_dMaxLimit)
				m_dValueBegin = m_dMaxLimit;
		}

		#endregion setface util

		#region deserialization

		/// <summary>
		///  Restores runtime state after deserialization.
		/// </summary>
		/// <param name="context">Definition for streaming context.</param>
		[System.Runtime.Serialization.OnDeserialized()]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Fields marked NonSerialized come back as defaults, so the lists, the cached
			// rectangle, the saved resize values and the flags are rebuilt here. The rendering
			// colors are derived again from their serialized UI forms, so m_title and m_fill must
			// exist.
			m_rectsInActiveRange = new List<RectangleRD>();
			m_rectsOutOfActiveRange = new List<RectangleRD>();
			m_rectAll = RectangleRD.Empty;
			m_dTempSavedValueBegin = double.NaN;
			m_dTempSavedValueEnd = double.NaN;
			m_bDraw2dDataValid = true;
			m_fCoordTotalRightBottom = -1f;
			SetBorderColor(m_colorBorderUI);
			m_title.m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_title.m_colorUI);
			m_fill.m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_fill.m_colorUI);
			m_fill.m_colorGradient = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_fill.m_colorGradientUI);
		}

		#endregion deserialization

		/// <summary>
		/// Reparents the title and fill along with the band, or creates them if missing. The result
		/// is true if the base or either child reported a change.
		/// </summary>
		internal override bool SetNewParent(IChartNodeInt value)
		{
			bool change = base.SetNewParent(value);
			if (m_title == null)
				CreateTitle();
			else
				change |= m_title.SetNewParent(this);
			if (m_fill == null)
				ConstructFill();
			else
				change |= m_fill.SetNewParent(this);

			return change;
		}

		#region rendering

		/// <summary>
		///  Clears all data points.
		/// </summary>
		public override void Clear()
		{

		}

		/// <summary>
		///  Sets Begin and End values.
		/// </summary>
		/// <param name="begin">Begin value</param>
		/// <param name="end">End value</param>
		public void SetValues(double begin, double end)
		{
			// Both values are stored before clamping and before the event, so one call raises at
			// most one ValuesChanged for both edges.
			double oldBegin = m_dValueBegin;
			double oldEnd = m_dValueEnd;
			m_dValueBegin = begin;
			m_dValueEnd = end;
			if (m_bUseLimits)
				LimitValues();
			TestNValuesChangedEvent(oldBegin, oldEnd);
		}

		/// <summary>
		/// Acts only if either value differs from its old one; NaN never equals itself, so a NaN
		/// before or after always counts as a change. A handler may set CancelRendering, which adds
		/// bit 32768 to the flag passed to SetProperty.
		/// </summary>
		private void TestNValuesChangedEvent(double old1, double old2)
		{
			if (old1 != m_dValueBegin || old2 != m_dValueEnd)
			{
				UInt32 flag = 32u;

				bool cancel = false;
				if (ValuesChanged != null)
				{
					ValuesChangedEventArgs ee = new ValuesChangedEventArgs();
					ee.CancelRendering = cancel;
					ee.NewBeginValue = m_dValueBegin;
					ee.NewEndValue = m_dValueEnd;
					ee.Band = this;
					ValuesChanged(this, ee);
					cancel = ee.CancelRendering;
				}
				if (cancel)
					flag |= 32768u;

				SetProperty(flag, null);
			}
		}

		/// <summary>
		/// Besides the base data, drops the title and fill draw data and marks m_bDraw2dDataValid
		/// true.
		/// </summary>
		internal override void FreeDrawData(bool forceClear = false)
		{
			base.FreeDrawData(forceClear);
			if (m_title != null)
				m_title.FreeDrawData();
			if (m_fill != null)
				m_fill.FreeDrawData();
			m_bDraw2dDataValid = true;
		}

		/// <summary>
		/// Disposes the legend icon draw data and the icon fill so they can be built again.
		/// </summary>
		internal override void FreeLegendBoxIconData()
		{
			base.FreeLegendBoxIconData();
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_draw2d);
			if (m_fillLegendIcon != null)
			{
				m_fillLegendIcon.Dispose();
				m_fillLegendIcon = null;
			}
		}

		#endregion

		#region unnecessary stuff

		/// <summary>
		/// Updates the mouse cursor according to the current user interaction context.
		/// </summary>
		public override void SetProperCursor()
		{
			// Does nothing when interaction is off or the band can neither be moved nor resized.
			if (!m_bUserInteraction || (!m_bAllowResizeByUser && !m_bAllowMoveByUser))
				return;
			// Drag shows a move cursor and Resize shows a split cursor, each oriented by the bound
			// axis.
			if (m_bAllowMoveByUser && m_interactionState == UserInteractiveObject.InteractionState.Drag)
			{
				if (m_enumBinding == AxisBinding.XAxis)
					SetChartCursor(MouseCursors.SizeWE);
				else
					SetChartCursor(MouseCursors.SizeNS);
			}
			else if (m_bAllowResizeByUser && m_interactionState == UserInteractiveObject.InteractionState.Resize)
			{
				if (m_enumBinding == AxisBinding.XAxis)
					SetChartCursor(MouseCursors.VSplit);
				else
					SetChartCursor(MouseCursors.HSplit);
			}
			else if (m_interactionState == UserInteractiveObject.InteractionState.Selecting ||
					 m_interactionState == UserInteractiveObject.InteractionState.Selected)
			{
				// While selected, m_bMouseOverHorizEnd from the last edge test decides between the
				// resize and move cursors.
				if (m_bAllowResizeByUser && m_bMouseOverHorizEnd)
				{
					if (m_enumBinding == AxisBinding.XAxis)
						SetChartCursor(MouseCursors.VSplit);
					else
						SetChartCursor(MouseCursors.HSplit);
				}
				else if (m_bAllowMoveByUser)
				{
					if (m_enumBinding == AxisBinding.XAxis)
						SetChartCursor(MouseCursors.SizeWE);
					else
						SetChartCursor(MouseCursors.SizeNS);
				}
				else
					SetChartCursor(MouseCursors.Default);
			}
			else if (m_interactionState == UserInteractiveObject.InteractionState.IdleOver)
			{
				// CheckOverBorderRect also refreshes m_bMouseOverHorizEnd here. Without device
				// arguments the point (-10, -10) is tested instead of the stored mouse position.
				bool bBegin = false, bEnd = false;
				if (m_userInteractiveDeviceEventArgs != null)
					CheckOverBorderRect(m_iMouseX, m_iMouseY, ref bBegin, ref bEnd);
				else
					CheckOverBorderRect(-10, -10, ref bBegin, ref bEnd);

				if (m_bAllowResizeByUser && (bBegin | bEnd))
				{
					if (m_enumBinding == AxisBinding.XAxis)
						SetChartCursor(MouseCursors.VSplit);
					else
						SetChartCursor(MouseCursors.HSplit);
				}
				else if (m_bAllowMoveByUser)
				{
					if (m_enumBinding == AxisBinding.XAxis)
						SetChartCursor(MouseCursors.SizeWE);
					else
						SetChartCursor(MouseCursors.SizeNS);
				}
				else
					SetChartCursor(MouseCursors.Default);
			}
		}

		/// <summary>
		/// Points on a grab edge count as over even if they lie just outside the drawn area. An
		/// X-bound band is hit inside any of its rectangles, bounds included. A Y-bound band uses
		/// m_rectAll widened vertically by the border width: with Y from 100 to 150 and a border of
		/// 2, y from 98 to 152 is a hit.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (!m_bVisible)
				return false;
			if (useDIP)
				UserInteractiveObject.ConvertIntPairToPx(ref x, ref y);
			if (IsOverBorder(x, y) != OverBorderStatus.None)
				return true;
			if (m_enumBinding == AxisBinding.XAxis)
			{
				foreach (var rect in m_rectsInActiveRange)
				{
					if (rect.X <= x && x <= rect.Right && rect.Y <= y && y <= rect.Bottom)
						return true;
				}
				foreach (var rect in m_rectsOutOfActiveRange)
				{
					if (rect.X <= x && x <= rect.Right && rect.Y <= y && y <= rect.Bottom)
						return true;
				}
				return false;
			}
			else
				return m_rectAll.X <= x && x <= m_rectAll.Right && m_rectAll.Top - m_dBorderWidth <= y && y <= m_rectAll.Bottom + m_dBorderWidth;
		}
		#endregion

		/// <summary>
		///  Returns over border status of given point.
		/// </summary>
		/// <param name="x">X coordinate of given point.</param>
		/// <param name="y">Y coordinate of given point.</param>
		/// <returns></returns>
		public virtual OverBorderStatus IsOverBorder(int x, int y)
		{
			// CheckOverBorderRect sets at most one of the two flags, so the order here only picks
			// the enum value.
			if (!m_bVisible)
				return OverBorderStatus.None;
			bool b = false, e = false;
			CheckOverBorderRect(x, y, ref b, ref e);
			if (b)
				return OverBorderStatus.Begin;
			else if (e)
				return OverBorderStatus.End;
			else
				return OverBorderStatus.None;
		}

		internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs udargs, UserInteractiveDeviceEventType udet, global::ElvaRo.Common.InternalEnums.PositionOverStatus viewToMouseChange, bool objectMouseOver, bool viewMouseOver, bool allowStartDragNSelect)
		{
			// Hidden or non-interactive bands reset to Idle and clear all edge flags, so no drag
			// or resize survives a visibility change.
			if (!m_bVisible || !m_bUserInteraction)
			{
                m_interactionState = UserInteractiveObject.InteractionState.Idle;
                m_bMouseActivated = false;
				m_bMouseOverHorizEnd = false;
				m_bResizedOnAxis = false;
				m_bResizedVertAxis = false;
				return false;
			}
			// The base call moves the interaction state machine; the rest of this method refines
			// that state and applies its effect.
			bool ret1 = base.InteractiveDeviceStateChanged(udargs, udet, viewToMouseChange, objectMouseOver, viewMouseOver, allowStartDragNSelect);

			// The base handled the event and left the band idle, so nothing more is done.
			if (ret1 && m_interactionState == UserInteractiveObject.InteractionState.Idle)
				return false;

			bool margin1 = false, margin2 = false;

			// Hysteresis is the larger of the drag tolerance and the border width: a border of 8
			// gives 8, a border of 2 gives 5.
			int hysteresis = (m_iMouseDragDistanceTolerance < m_dBorderWidth ? ((int)m_dBorderWidth) : m_iMouseDragDistanceTolerance);
			// Selecting becomes Drag once the pointer has moved more than the hysteresis, as
			// |dx|+|dy|, from where the selection started.
			if (m_bAllowMoveByUser && (m_interactionState == UserInteractiveObject.InteractionState.Selecting &&
				udet == UserInteractiveDeviceEventType.Moved && hysteresis < Math.Abs(m_iSelectingMouseX - m_iMouseX) + Math.Abs(m_iSelectingMouseY - m_iMouseY)))
			{
				m_interactionState = UserInteractiveObject.InteractionState.Drag;
				SetItemDragStartPosition();
			}

			// IsOverBorder runs first in this condition whenever resizing is allowed, so it
			// refreshes m_bMouseOverHorizEnd for the selection point. The switch to Resize needs
			// the state still to be Selecting, so it happens when the move rule above did not
			// apply.
			if (m_bAllowResizeByUser && (IsOverBorder(m_iSelectingMouseX, m_iSelectingMouseY) != OverBorderStatus.None && m_interactionState == UserInteractiveObject.InteractionState.Selecting &&
				hysteresis < Math.Abs(m_iSelectingMouseX - m_iMouseX) + Math.Abs(m_iSelectingMouseY - m_iMouseY)))
			{
				SetItemDragStartPosition();
				m_interactionState = UserInteractiveObject.InteractionState.Resize;
			}
			if (m_interactionState == UserInteractiveObject.InteractionState.Resize)
			{
				// In Resize, the edge is taken from where the selection started, not from the
				// current pointer, so the grabbed edge stays fixed while the pointer moves.
				CheckOverBorderRect(m_iSelectingMouseX, m_iSelectingMouseY, ref margin1, ref margin2);
				m_bMouseOverHorizEnd = (margin1 | margin2);
				if (m_bMouseOverHorizEnd)
				{
					m_bResizedVertAxis = margin1;
					m_bResizedOnAxis = margin2;
				}
			}
			// In other active states, such as IdleOver, Selected or Release, the current pointer
			// is tested so edge flags and cursors follow it.
			if (m_interactionState != UserInteractiveObject.InteractionState.Idle &&
				m_interactionState != UserInteractiveObject.InteractionState.Selecting &&
				m_interactionState != UserInteractiveObject.InteractionState.Drag &&
				m_interactionState != UserInteractiveObject.InteractionState.Resize)
				CheckOverBorderRect(m_iMouseX, m_iMouseY, ref margin1, ref margin2);

			// When Drag or Resize has just begun, the values are snapshotted. A drag that started
			// on a grab edge is turned into a resize, using whichever edge flags this call has set
			// so far.
			if (m_interactionState == UserInteractiveObject.InteractionState.Resize || m_interactionState == UserInteractiveObject.InteractionState.Drag)
			{
				if (m_enumPrevState != m_interactionState)
				{
					ret1 = true;
					m_dTempValueBegin = m_dValueBegin;
					m_dTempValueEnd = m_dValueEnd;
					if (m_bMouseOverHorizEnd && m_bAllowResizeByUser)
					{
						m_bResizedVertAxis = margin1;
						m_bResizedOnAxis = margin2;
                        m_interactionState = UserInteractiveObject.InteractionState.Resize;
                    }
					else if (m_bAllowMoveByUser)
                        m_interactionState = UserInteractiveObject.InteractionState.Drag;
				}
			}
			
			// On release the edge flags are cleared. The default cursor is restored only if the
			// pointer has left the band.
			if (m_interactionState == UserInteractiveObject.InteractionState.Release)
			{
				ret1 = true;
				if (!objectMouseOver)
					SetChartCursor(MouseCursors.Default);
				m_bResizedVertAxis = false;
				m_bResizedOnAxis = false;
			}
			if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
			{
				// Both values start at the current ones. If no branch assigns them, for instance
				// when the axis is null or a conversion fails, the band stays put.
				ret1 = true;
				// Both values start at the current ones. If no branch assigns them, for instance
				// when the axis is null or a conversion fails, the band stays put.
				double newBegin = m_dValueBegin, newEnd = m_dValueEnd;

				if (m_enumBinding != AxisBinding.YAxis)
				{
					if (m_axisX != null)
					{
						if (m_axisX.m_scaleType == ScaleType.Linear)
						{
							double delta_x = 0;
							// With scale breaks, the offset is the value difference between the
							// two pointer positions rather than a pixel-range conversion, so a gap
							// between segments is bridged.
							if (m_axisX.m_listScaleBreaks != null && 0 < m_axisX.m_listScaleBreaks.Count)
								delta_x = m_axisX.CoordToValueWithBreaks(m_iMouseX) - m_axisX.CoordToValueWithBreaks(m_iSelectingMouseX);
							else
								delta_x = m_Chart.m_viewXY.PixelRangeToValueRange(m_axisX, m_iMouseX - m_iSelectingMouseX, 0, -1, -1d);
							// With limits, the band keeps its current length and stops at the
							// limit. With begin 2, end 5, limits 0..10 and delta -3: 2-3 < 0, so
							// begin 0 and end 3. With delta +6, end 11 > 10, so begin 7 and end
							// 10.
							double originalLength = m_dValueEnd - m_dValueBegin;
							if (m_bUseLimits)
							{
								if (m_dValueBegin < m_dValueEnd)
								{
									if (m_dTempValueBegin + delta_x < m_dMinLimit)
										newBegin = m_dMinLimit;
									else if (m_dTempValueEnd + delta_x > m_dMaxLimit)
										newBegin = m_dMaxLimit - originalLength;
									else
										newBegin = m_dTempValueBegin + delta_x;
									newEnd = newBegin + originalLength;
								}
								else
								{
									// When begin is above end the length is negative and the roles
									// flip: with begin 5, end 2 and delta +6, begin 11 > 10, so
									// begin 10 and end 7.
									if (m_dTempValueBegin + delta_x > m_dMaxLimit)
										newBegin = m_dMaxLimit;
									else if (m_dTempValueEnd + delta_x < m_dMinLimit)
										newBegin = m_dMinLimit - originalLength;
									else
										newBegin = m_dTempValueBegin + delta_x;
									newEnd = newBegin + originalLength;
								}
							}
							else
							{
								newBegin = m_dTempValueBegin + delta_x;
								newEnd = m_dTempValueEnd + delta_x;
							}
						}
						else
						{
							// On a non-linear X scale, both snapshot edges are turned into pixels,
							// shifted by the pointer offset and turned back into values. Values
							// are assigned only when both conversions succeed.
							int diffInCurMousePosFromBegMousePos = m_iMouseX - m_iSelectingMouseX;
							float oldCoordBegin = m_axisX.ValueToCoord(m_dTempValueBegin, false);
							float oldCoordEnd = m_axisX.ValueToCoord(m_dTempValueEnd, false);
							double newCoordBegin = 0, newCoordEnd = 0;
							if (m_axisX.CoordToValue((int)oldCoordBegin + diffInCurMousePosFromBegMousePos, out newCoordBegin, false, false) &&
								m_axisX.CoordToValue((int)oldCoordEnd + diffInCurMousePosFromBegMousePos, out newCoordEnd, false, false))
							{
								if (m_bUseLimits)
								{
									// The length is kept in pixels, not values. The edge that
									// crossed a limit is pinned there, and the other edge goes the
									// same number of pixels away; if that conversion fails, the
									// other edge keeps its current value.
									float originalLength = oldCoordEnd - oldCoordBegin;
									if (m_dValueBegin < m_dValueEnd)
									{
										if (newCoordBegin < m_dMinLimit)
										{
											newBegin = m_dMinLimit;
											float coordBegin = m_axisX.ValueToCoord(m_dMinLimit, false) + originalLength;
											double valueAtCoord;
											if (m_axisX.CoordToValue((int)coordBegin, out valueAtCoord, false, false))
												newEnd = valueAtCoord;
										}
										else if (newCoordEnd > m_dMaxLimit)
										{
											newEnd = m_dMaxLimit;
											float coordEnd = m_axisX.ValueToCoord(m_dMaxLimit, false) - originalLength;
											double valueAtCoord;
											if (m_axisX.CoordToValue((int)coordEnd, out valueAtCoord, false, false))
												newBegin = valueAtCoord;
										}
										else
										{
											newBegin = newCoordBegin;
											newEnd = newCoordEnd;
										}
									}
									else
									{
										if (newCoordBegin > m_dMaxLimit)
										{
											newBegin = m_dMaxLimit;
											float coordBegin = m_axisX.ValueToCoord(m_dMaxLimit, false) + originalLength;
											double valueAtCoord;
											if (m_axisX.CoordToValue((int)coordBegin, out valueAtCoord, false, false))
												newEnd = valueAtCoord;
										}
										else if (newCoordEnd < m_dMinLimit)
										{
											newEnd = m_dMinLimit;
											float coordEnd = m_axisX.ValueToCoord(m_dMinLimit, false) - originalLength;
											double valueAtCoord;
											if (m_axisX.CoordToValue((int)coordEnd, out valueAtCoord, false, false))
												newBegin = valueAtCoord;
										}
										else
										{
											newBegin = newCoordBegin;
											newEnd = newCoordEnd;
										}
									}
								}
								else
								{
									newBegin = newCoordBegin;
									newEnd = newCoordEnd;
								}
							}
						}
					}
				}
				else
				{
					if (m_axisY != null)
					{
						if (m_axisY.m_scaleType == ScaleType.Linear)
						{
							// On the Y axis the value offset is subtracted, the opposite sign to
							// the X branch; the limit handling otherwise mirrors it.
							double delta_y = m_Chart.m_viewXY.PixelRangeToValueRange(m_axisY, 0, m_iMouseY - m_iSelectingMouseY, -1, -1d);
							double actualLength = m_dValueEnd - m_dValueBegin;
							if (m_bUseLimits)
							{
								if (m_dValueBegin < m_dValueEnd)
								{
									if (m_dTempValueBegin - delta_y < m_dMinLimit)
										newBegin = m_dMinLimit;
									else if (m_dTempValueEnd - delta_y > m_dMaxLimit)
                                        newBegin = m_dMaxLimit - actualLength;
									else
										newBegin = m_dTempValueBegin - delta_y;
									newEnd = newBegin + actualLength;
								}
								else
								{
									if (m_dTempValueBegin - delta_y > m_dMaxLimit)
										newBegin = m_dMaxLimit;
									else if (m_dTempValueEnd - delta_y < m_dMinLimit)
                                        newBegin = m_dMinLimit - actualLength;
									else
										newBegin = m_dTempValueBegin - delta_y;
									newEnd = newBegin + actualLength;
								}
							}
							else
							{
								newBegin = m_dTempValueBegin - delta_y;
								newEnd = m_dTempValueEnd - delta_y;
							}
						}
						else
						{
                            float top, height;
                            m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
                            // The Y of the point rjsie returns for each snapshot value serves as
                            // that edge's pixel coordinate within the axis segment given by top
                            // and height.
                            float oldCoordBegin = m_Chart.m_viewXY.rjsie(0, m_dTempValueBegin, top, height, m_axisX, m_axisY).Y;
                            float oldCoordEnd = m_Chart.m_viewXY.rjsie(0, m_dTempValueEnd, top, height, m_axisX, m_axisY).Y;
                            int diffInCurMousePosFromBegMousePos = m_iMouseY - m_iSelectingMouseY;
							if (m_bUseLimits)
							{
								float originalLength = oldCoordEnd - oldCoordBegin;
								double newCoordBegin = m_axisY.CoordToValue(oldCoordBegin + diffInCurMousePosFromBegMousePos, top, height);
								double newCoordEnd = m_axisY.CoordToValue(oldCoordEnd + diffInCurMousePosFromBegMousePos, top, height);
								if (m_dValueBegin < m_dValueEnd)
								{
									if (newCoordBegin < m_dMinLimit)
									{
										newBegin = m_dMinLimit;
										float coordBegin = m_Chart.m_viewXY.rjsie(0, m_dMinLimit, top, height, m_axisX, m_axisY).Y + originalLength;
										newEnd = m_axisY.CoordToValue(coordBegin, top, height);
									}
									else if (newCoordEnd > m_dMaxLimit)
									{
										newEnd = m_dMaxLimit;
										float coordEnd = m_Chart.m_viewXY.rjsie(0, m_dMaxLimit, top, height, m_axisX, m_axisY).Y - originalLength;
										newBegin = m_axisY.CoordToValue(coordEnd, top, height);
									}
									else
									{
										newBegin = newCoordBegin;
										newEnd = newCoordEnd;
									}
								}
								else
								{
									if (newCoordBegin > m_dMaxLimit)
									{
										newBegin = m_dMaxLimit;
										float coordBegin = m_Chart.m_viewXY.rjsie(0, m_dMaxLimit, top, height, m_axisX, m_axisY).Y + originalLength;
										newEnd = m_axisY.CoordToValue(coordBegin, top, height);
									}
									else if (newCoordEnd < m_dMinLimit)
									{
										newEnd = m_dMinLimit;
										float coordEnd = m_Chart.m_viewXY.rjsie(0, m_dMinLimit, top, height, m_axisX, m_axisY).Y - originalLength;
										newBegin = m_axisY.CoordToValue(coordEnd, top, height);
									}
									else
									{
										newBegin = newCoordBegin;
										newEnd = newCoordEnd;
									}
								}
							}
							else
							{
                                newBegin = m_axisY.CoordToValue(oldCoordBegin + diffInCurMousePosFromBegMousePos, top, height);
                                newEnd = m_axisY.CoordToValue(oldCoordEnd + diffInCurMousePosFromBegMousePos, top, height);
							}
						}
					}
				}
				// SetValues applies the limits once more and raises ValuesChanged only if the band
				// moved.
				SetValues(newBegin, newEnd);
			}
			else if (m_interactionState == UserInteractiveObject.InteractionState.Resize)
			{
				ret1 = true;
				// Resizing writes through the ValueBegin and ValueEnd properties, so each edge is
				// clamped and notified on its own.
				if (m_enumBinding != AxisBinding.YAxis)
				{
					if (m_axisX != null)
					{
						if (m_axisX.m_scaleType == ScaleType.Linear)
						{
							if (m_axisX.m_listScaleBreaks != null && 0 < m_axisX.m_listScaleBreaks.Count)
							{
								// With scale breaks, the grabbed edge jumps to the value under the
								// pointer, and only if that value is not NaN.
								double coord = m_axisX.CoordToValueWithBreaks(m_iMouseX);
								if (!double.IsNaN(coord))
								{
									if (m_bResizedVertAxis)
										ValueBegin = (coord);
									else if (m_bResizedOnAxis)
										ValueEnd = (coord);
								}
							}
							else
							{
								// Without breaks, the pixel offset is taken as selection minus
								// pointer and then subtracted from the snapshot; this is the same
								// as adding the forward offset.
								double delta_x = m_Chart.m_viewXY.PixelRangeToValueRange(m_axisX, m_iSelectingMouseX - m_iMouseX, 0, -1, -1d);
								if (m_bResizedVertAxis)
									ValueBegin = (m_dTempValueBegin - delta_x);
								else if (m_bResizedOnAxis)
									ValueEnd = (m_dTempValueEnd - delta_x);
							}
						}
						else
						{
							// The edge is set only when the conversion succeeds and does not give
							// NaN.
							double coord = 0;
							// The edge is set only when the conversion succeeds and does not give
							// NaN.
							if (m_axisX.CoordToValue(m_iMouseX, out coord, false, false) && !double.IsNaN(coord))
							{
								if (m_bResizedVertAxis)
									ValueBegin = (coord);
								else if (m_bResizedOnAxis)
									ValueEnd = (coord);
							}
						}
					}
				}
				else
				{
					if (m_axisY != null)
					{
						if (m_axisY.m_scaleType == ScaleType.Linear)
						{
							// The vertical offset is subtracted from the snapshot, as in the Y
							// drag branch.
							double delta_y = m_Chart.m_viewXY.PixelRangeToValueRange(m_axisY, 0, m_iMouseY - m_iSelectingMouseY, -1, -1d);
							if (m_bResizedVertAxis)
								ValueBegin = (m_dTempValueBegin - delta_y);
							else if (m_bResizedOnAxis)
								ValueEnd = (m_dTempValueEnd - delta_y);
						}
						else
						{
							double coord = 0;
							m_axisY.CoordToValue(m_iMouseY, out coord, false);
							if (m_bResizedVertAxis)
								ValueBegin = (coord);
							else if (m_bResizedOnAxis)
								ValueEnd = (coord);
						}
					}
				}
			}

			// The cursor is updated here only when the pointer is not over the band.
			if (!objectMouseOver)
				SetProperCursor();

			if (m_enumPrevState != m_interactionState)
                m_bMouseWasOverDraggable = true;

			return ret1;
		}

		private void CheckOverBorderRect(int x, int y, ref bool b, ref bool e)
		{
			// When both axes exist and the base reports the point outside the band, neither edge
			// is hit. When resizing is disallowed, the flags and m_bMouseOverHorizEnd are left as
			// they were.
			if(m_axisX != null && m_axisY != null && !base.IsPositionOver(x,y,false))
			{
				b = false;
				e = false;
				return;
			}
			if (m_bAllowResizeByUser)
			{
				// Grab zone width is the larger of ResizeBorderWidth and the border width, in
				// pixels.
				int epsil = (m_iResizeBorderWidth < m_dBorderWidth ? ((int)m_dBorderWidth) : m_iResizeBorderWidth);
				bool revert = false;
				if (m_enumBinding == AxisBinding.XAxis)
				{
                    if (m_axisX != null)
						revert = m_axisX.m_bReversed;
					// The leftmost rectangle by X and the rightmost by Right, over both lists,
					// give the band's outer screen edges.
					List<RectangleRD> rel = new List<RectangleRD>();
					rel.AddRange(m_rectsInActiveRange);
					rel.AddRange(m_rectsOutOfActiveRange);
					if (0 < rel.Count)
					{
						RectangleRD lmost = rel[0];
						RectangleRD rmost = rel[0];
						for (int i = 1; i < rel.Count; ++i)
						{
							RectangleRD r = rel[i];
							if (r.X < lmost.X) lmost = r;
							if (rmost.Right < r.Right) rmost = r;
						}
						
						if (0 < lmost.Width && x >= lmost.X && x <= lmost.X + epsil)
							b = true;
						else if (0 < rmost.Width && x >= rmost.Right - epsil && x <= rmost.Right)
							e = true;

						// A hit within epsilon of the edge rectangle's center is cancelled, so
						// narrow bands are moved instead of resized. With X 100, width 8, zone 6
						// and epsilon 5, x = 101 lies in the begin zone, but |104-101| = 3 ≤ 5
						// clears it. A border of 13 gives epsilon 6.
						int epsilon = (m_iMouseDragDistanceTolerance < m_dBorderWidth / 2 ? ((int)m_dBorderWidth / 2) : m_iMouseDragDistanceTolerance);
						if (b)
						{
							if (Math.Abs(lmost.X + lmost.Width / 2 - x) <= epsilon)
								b = false;
						}
						else if (e && Math.Abs(rmost.X + rmost.Width / 2 - x) <= epsilon)
							e = false;
					}
				}
				else
				{
					// For a Y-bound band, the zone above the top counts as the end and the zone
					// below the bottom counts as the begin, in screen terms.
					if (m_rectAll.Left <= x && x <= m_rectAll.Right)
					{
						if (m_rectAll.Y - epsil <= y && y <= m_rectAll.Y)
							e = true;
						else if (m_rectAll.Bottom <= y && y <= m_rectAll.Bottom + epsil)
							b = true;
						
						if (m_axisY != null) revert = m_axisY.m_bReversed;
					}
					if (b | e)
					{
						int epsilon = (m_iMouseDragDistanceTolerance < m_dBorderWidth / 2 ? ((int)m_dBorderWidth / 2) : m_iMouseDragDistanceTolerance);
						if (Math.Abs(m_rectAll.Top + m_rectAll.Height / 2 - y) <= epsilon)
							b = e = false;
					}
				}
				// Screen edges are then mapped to values: they are swapped when begin is above
				// end, and swapped again when the axis is reversed, so both cancel out if both
				// apply.
				if (b || e)
				{
					m_bMouseOverHorizEnd = true;
					if (b && m_dValueBegin > m_dValueEnd)
					{
						b = false;
						e = true;
					}
					else if (e && m_dValueBegin > m_dValueEnd)
					{
						e = false;
						b = true;
					}
					if (revert)
					{
						b = !b;
						e = !e;
					}
				}
				else
					m_bMouseOverHorizEnd = false;
			}
		}
		/// <summary>
		/// Band events are raised only when the base did not handle the current state.
		/// </summary>
		internal override bool InvokeEvent()
		{
			bool ret = base.InvokeEvent();
			if (!ret)
			{
				if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
					ret = InvokeDraggedByUserEvent();
				else if (m_interactionState == UserInteractiveObject.InteractionState.Selecting)
				{
					// A button press on a hovered band raises the button-down event once, in both
					// the Selecting and Resize states; later resize steps raise ResizedByUser.
					if (m_enumPrevState == UserInteractiveObject.InteractionState.IdleOver && m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
						ret = InvokeButtonDownEvent();
				}
				else if (m_interactionState == UserInteractiveObject.InteractionState.Resize)
				{
                    if (m_enumPrevState == UserInteractiveObject.InteractionState.IdleOver && m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
						ret = InvokeButtonDownEvent();
                    else
                        ret = InvokeResizedByUserEvent();
				}

			}
			return ret;
		}

		protected virtual bool InvokeDraggedByUserEvent()
		{
			// Raised through the chart only if the chart reference is valid, with the original
			// device mouse arguments attached.
			return global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.RaiseChartEvent(DraggedByUser, new object[] { this, m_userInteractiveDeviceEventArgs.MouseEventArgsOfOriginalDeviceEvent });
		}

		/// <summary>
		/// Last values reported by ResizedByUser. Starting as NaN makes the first comparison always
		/// differ, so the first resize is always reported.
		/// </summary>
		private double m_dTempSavedValueBegin = double.NaN;
		private double m_dTempSavedValueEnd = double.NaN;

		/// <summary>
		/// Invokes resized by user event
		/// </summary>
		protected virtual bool InvokeResizedByUserEvent()
		{
			// Reports only values not yet reported, and returns true without raising anything when
			// nothing changed since the last report.
			if (m_dTempSavedValueBegin != m_dValueBegin || m_dTempSavedValueEnd != m_dValueEnd)
			{
				if (!global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
					return false;
				m_dTempSavedValueBegin = m_dValueBegin;
				m_dTempSavedValueEnd = m_dValueEnd;
				BandResizedByUserEventArgs args = new BandResizedByUserEventArgs();
				args.Band = this;
				args.ValueBegin = m_dValueBegin;
				args.ValueEnd = m_dValueEnd;
				args.CancelRendering = false;
				return m_Chart.RaiseChartEvent(ResizedByUser, new object[] { this, args });
			}
			return true;
		}

		/// <summary>
		/// Returns a String that represents the current Object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "";
		}

		#region properties

		/// <summary>
		///  Series title.
		/// </summary>
		[Description("Series title.")]
		public SeriesTitle Title
		{
			get
			{
				return this.m_title;
			}
			set
			{
				this.SetTitle(value);
                // Notifies with flag 32 after the title is replaced.
                OnPropertyChanged(this, this, 32u, "");
            }
		}

		/// <summary>
		///  Is the band bound to X or Y axis.
		/// </summary>
		[Description("Is the band bound to X or Y axis.")]
		public AxisBinding Binding
		{
			get
			{
				return this.m_enumBinding;
			}
			set
			{
				this.m_enumBinding = value;
                OnPropertyChanged(this, this, 32u, "");
            }
		}

		/// <summary>
		///  Maximum value for ValueBegin or ValueEnd.
		/// </summary>
		[Description("Maximum value for ValueBegin or ValueEnd.")]
		public bool UseLimits
		{
			get
			{
				return this.m_bUseLimits;
			}
			set
			{
				// Values are clamped only when limits are switched on; switching them off leaves
				// values as they were clamped.
				this.m_bUseLimits = value;
				if (this.m_bUseLimits)
				{
					double oldBegin = m_dValueBegin;
					double oldEnd = m_dValueEnd;
					this.LimitValues();
					TestNValuesChangedEvent(oldBegin, oldEnd);
				}
			}
		}

		/// <summary>
		///  Minimum value for ValueBegin or ValueEnd.
		/// </summary>
		[Description("Minimum value for ValueBegin or ValueEnd.")]
		public double MinLimit
		{
			get
			{
				return this.m_dMinLimit;
			}
			set
			{
				// Old values are captured before the limit changes so the event check compares
				// against the unclamped values.
				double oldBegin = m_dValueBegin;
				double oldEnd = m_dValueEnd;
				this.m_dMinLimit = value;
				if (this.m_bUseLimits)
				{
					this.LimitValues();
					TestNValuesChangedEvent(oldBegin, oldEnd);
				}
			}
		}

		/// <summary>
		///  Maximum value for ValueBegin or ValueEnd.
		/// </summary>
		[Description("Maximum value for ValueBegin or ValueEnd.")]
		public double MaxLimit
		{
			get
			{
				return this.m_dMaxLimit;
			}
			set
			{
				double oldBegin = m_dValueBegin;
				double oldEnd = m_dValueEnd;
				this.m_dMaxLimit = value;
				if (this.m_bUseLimits)
				{
					this.LimitValues();
					TestNValuesChangedEvent(oldBegin, oldEnd);
				}
                // Unlike MinLimit, this always notifies, with flag 0, even when no value moved.
                OnPropertyChanged(this, this, 0u, "");
            }
		}

		/// <summary>
		///  Fill.
		/// </summary>
		[Description("Fill.")]
		public Fill Fill
		{
			get
			{
				return this.m_fill;
			}
			set
			{
				// SetFill disposes the previous fill, and a null value installs a default one.
				this.SetFill(value);
                OnPropertyChanged(this, this, 96u, "");
            }
		}

		/// <summary>
		///  Border width.
		/// </summary>
		[Description("Border width.")]
		public double BorderWidth
		{
			get
			{
				return this.m_dBorderWidth;
			}
			set
			{
				// Negative widths become 0; the width also feeds the drag hysteresis and the edge
				// zone sizes.
				if (value < 0)
					value = 0;
				this.m_dBorderWidth = value;
                OnPropertyChanged(this, this, 96u, "");
            }
		}

		/// <summary>
		///  Border color.
		/// </summary>
		[Description("Border color.")]
		public Color BorderColor
		{
			get
			{
				return this.m_colorBorderUI;
			}
			set
			{

				// Updates the UI color and the rendering color together before notifying.
				this.SetBorderColor(value);
                OnPropertyChanged(this, this, 96u, "");
            }
		}

		/// <summary>
		///  Band begin value.
		/// </summary>
		[Description("Band begin value.")]
		public double ValueBegin
		{
			get
			{
				return this.m_dValueBegin;
			}
			set
            {
				// A single edge goes through the same clamp-then-notify path as SetValues; nothing
				// reorders begin and end.
				double oldValue = m_dValueBegin;
				this.m_dValueBegin = value;
				if (this.m_bUseLimits)
					this.LimitValues();
				TestNValuesChangedEvent(oldValue, m_dValueEnd);
            }
		}

		/// <summary>
		///  Band end value.
		/// </summary>
		[Description("Band end value.")]
		public double ValueEnd
		{
			get
			{
				return this.m_dValueEnd;
			}
			set
			{
				double oldValue = m_dValueEnd;
				this.m_dValueEnd = value;
				if (this.m_bUseLimits)
					this.LimitValues();
				TestNValuesChangedEvent(m_dValueBegin, oldValue);
			}
		}

		/// <summary>
		///  Allows moving the band by user.
		/// </summary>
		[Description("Allows moving the band by user.")]
		public bool AllowMoveByUser
		{
			get
			{
				return this.m_bAllowMoveByUser;
			}
			set
			{
				// Sends no notification; the flag is read on the next interaction and cursor
				// update.
				this.m_bAllowMoveByUser = value;
			}
		}

		/// <summary>
		///  Allows resizing the band by user.
		/// </summary>
		[Description("Allows resizing the band by user.")]
		public bool AllowResizeByUser
		{
			get
			{
				return this.m_bAllowResizeByUser;
			}
			set
			{
				this.m_bAllowResizeByUser = value;
			}
		}

		/// <summary>
		///  Is the band behind line series or on front of it.
		/// </summary>
		[Description("Is the band behind line series or on front of it.")]
		public bool Behind
		{
			get
			{
				return this.m_bIsBehind;
			}
			set
			{
				this.m_bIsBehind = value;
                // Only notifies with flag 32; the value is stored as given.
                OnPropertyChanged(this, this, 32u, "");
            }
		}

		/// <summary>
		///  Band resize border width.
		/// </summary>
		[Description("Band resize border width.")]
		public int ResizeBorderWidth
		{
			get
			{
				return this.m_iResizeBorderWidth;
			}
			set
			{
				// Not range-checked here; CheckOverBorderRect uses the larger of this and the
				// border width.
				this.m_iResizeBorderWidth = value;
				this.OnPropertyChanged(this, this, 0u, "");
			}
		}
		#endregion properties
	}
}
