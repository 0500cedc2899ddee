/*
 * Provides the shared base for chart views. It holds the margin state, derives the graph area from
 * the render size and margins, draws the margin border and raises MarginsChanged when margins
 * differ from the last snapshot. HandleUserInteractiveDeviceEvents is the pointer-event
 * dispatcher: it calls one overridable hook per event kind (move, press, release, click, double
 * click, wheel). Those hooks use the scroll-bar and legend-box helpers here, which record the
 * object that takes an event in m_userInteractiveObjects.hoverObject. After the hook returns, the
 * dispatcher compares that object with the one hovered before the event, sets objects that lost
 * the pointer to idle, chooses a cursor and decides whether the chart repaints. Margin edits go
 * from the Margins setter or SetMarginsToRelateToLegendBox through HandleMarginsChanged to
 * CalcMarginEffects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views
{
	/// <summary>
	/// View base class.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
	[Description("View base class.")]
	public abstract class ViewBase : ChartNode, IDDContainer
	{
		/// <summary>
		/// Each new view takes the current value of a static counter shared by all views as its ID
		/// and then increments it, so IDs follow creation order starting at 0. Fresh interaction
		/// containers are then built through the same virtual initializer that deserialization
		/// uses.
		/// </summary>
		protected ViewBase()
		{
			m_iViewID = m_iViewItemsCount++;
			InitializeUserInteractiveItemsVariables();
		}

		/// <summary>
		/// Same setup as the protected constructor, but the given chart is passed to the ChartNode
		/// base constructor first, so the view is attached to that chart before its ID and
		/// containers are set.
		/// </summary>
		public ViewBase(LightningChart owner)
			: base((IChartNode) owner)
		{
			m_iViewID = m_iViewItemsCount++;
			InitializeUserInteractiveItemsVariables();
		}

		/// <summary>
		/// Owned objects (the interaction container, the draw items and the margin border) are
		/// disposed only when disposing is true. All references are dropped in both paths, and the
		/// base Dispose runs last.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_userInteractiveObjects != null)
					m_userInteractiveObjects.Dispose();
				if (m_listDrawItems != null)
					m_listDrawItems.DisposeAllAndClear();
				if (m_tbMarginBorder != null)
					m_tbMarginBorder.Dispose();
			}

			m_tbMarginBorder = null;
			m_listDrawItems = null;
			m_uioOnMouseDown = null;
			m_uioTempOld = null;
			m_userInteractiveObjects = null;
			m_mouseObject = null;

			base.Dispose (disposing);
		}

		/// <summary>
		/// Margins changed.
		/// </summary>
		[NonSerialized]
		private MarginsChangedEventHandler m_eventMarginsChanged;

		/// <summary>
		/// The delegate to use for handlers that receive the Margins changed event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the Margins changed event.")]
		public delegate void MarginsChangedEventHandler(object sender, MarginsChangedEventArgs e);

		/// <summary>
		/// Margins changed.
		/// </summary>
		[Category("Chart")]
		[Description("Margins changed.")]
		public event MarginsChangedEventHandler MarginsChanged
		{
			// Subscription without a lock: read the current delegate, build the combined delegate
			// and publish it with CompareExchange only if the field still holds what was read. If
			// another thread changed the field in between, the loop retries with the value that
			// thread stored, so concurrent adds and removes do not overwrite each other.
			add
			{
				MarginsChangedEventHandler current = m_eventMarginsChanged;
				MarginsChangedEventHandler original;
				do
				{
					original = current;
					MarginsChangedEventHandler exchanged = (MarginsChangedEventHandler) Delegate.Combine(original, value);
					current = Interlocked.CompareExchange(ref m_eventMarginsChanged, exchanged, original);
				} while (current != original);
			}
			// Same compare-and-swap loop as add. Delegate.Remove returns null once the last
			// handler is removed, so the field returns to null and HandleMarginsChangedEvent then
			// skips building event arguments.
			remove
			{
				MarginsChangedEventHandler current = m_eventMarginsChanged;
				MarginsChangedEventHandler original;
				do
				{
					original = current;
					MarginsChangedEventHandler exchanged = (MarginsChangedEventHandler) Delegate.Remove(original, value);
					current = Interlocked.CompareExchange(ref m_eventMarginsChanged, exchanged, original);
				} while (current != original);
			}
		}

		/// <summary>
		/// Handles MarginsChanged event if margins have changed.
		/// </summary>
		internal void HandleMarginsChangedEvent()
		{
			// Acts only when at least one side differs from the snapshot taken after the previous
			// call. Example: the left margin moves from 80 to 95 and the other sides stay the
			// same. The event then carries OldMarginLeft 80 and NewMarginLeft 95, the snapshot
			// becomes 95, and a second call with the same margins does nothing.
			if (m_iOldMarginLeft != m_iMarginLeft ||
				m_iOldMarginTop != m_iMarginTop ||
				m_iOldMarginRight != m_iMarginRight ||
				m_iOldMarginBottom != m_iMarginBottom)
			{
				// With no subscribers, no arguments are built, but the snapshot below is still
				// updated. A handler attached later therefore never sees this change reported.
				if (m_eventMarginsChanged != null)
				{
					MarginsChangedEventArgs mcea = new MarginsChangedEventArgs();
					mcea.NewMarginLeft = m_iMarginLeft;
					mcea.OldMarginLeft = m_iOldMarginLeft;
					mcea.NewMarginTop = m_iMarginTop;
					mcea.OldMarginTop = m_iOldMarginTop;
					mcea.NewMarginBottom = m_iMarginBottom;
					mcea.OldMarginBottom = m_iOldMarginBottom;
					mcea.NewMarginRight = m_iMarginRight;
					mcea.OldMarginRight = m_iOldMarginRight;

					m_eventMarginsChanged(this, mcea);
				}

				// The snapshot is taken from the current fields after the handlers have returned,
				// so handlers still see the previous values in the Old fields while they run.
				m_iOldMarginLeft = m_iMarginLeft;
				m_iOldMarginTop = m_iMarginTop;
				m_iOldMarginRight = m_iMarginRight;
				m_iOldMarginBottom = m_iMarginBottom;

				// Any real margin change makes every scroll bar of the owner chart re-check its
				// position.
				InvalidateScrollBars();
			}
		}

		/// <summary>
		/// Asks each horizontal and then each vertical scroll bar of the owning chart to verify its
		/// position. The view must be attached to a chart, because m_view3D is used directly.
		/// </summary>
		internal void InvalidateScrollBars()
		{
			foreach (HorizontalScrollBar hsc in m_view3D.HorizontalScrollBars)
			{
				hsc.VerifyPosition();
			}

			foreach (VerticalScrollBar vsc in m_view3D.VerticalScrollBars)
			{
				vsc.VerifyPosition();
			}
		}

		/// <summary>
		/// Recomputes only the base graph area and its center from the current margins and render
		/// size. Unlike HandleMarginsChanged, it does not move axes or annotations and does not
		/// reset m_margins.
		/// </summary>
		internal void RefreshMarginEffects()
		{
			CalcMarginEffects();
		}

		/// <summary>
		/// Handles marginsChanged events.
		/// </summary>
		protected virtual void HandleMarginsChanged()
		{
			// Axes and annotations are placed first. With automatic sizing off, m_margins is then
			// reset from the constant margins, and CalcMarginEffects runs last because it reads
			// the m_margins value set just above.
			UpdateAxisLocationsBasedOnViewSize(false);
			UpdateAnnotationLocationsBasedOnViewSize();

			if (!m_bAutoSizeMargins)
			{
				// The float-to-int casts truncate toward zero, so a stored edge of 80.7 becomes
				// 80.
				m_margins = new Padding((int)m_rcfConstMargin.Left, (int)m_rcfConstMargin.Top,(int) m_rcfConstMargin.Right, (int)m_rcfConstMargin.Bottom);
			}

			CalcMarginEffects();
		}

		/// <summary>
		/// Margins.
		/// </summary>
		protected static Padding cMargins = new Padding(80, 30, 30, 60);

		/// <summary>
		/// Margins.
		/// </summary>
		internal Padding m_margins = cMargins;

		/// <summary>
		/// Left margin.
		/// </summary>
		internal int m_iMarginLeft = cMargins.Left;
		/// <summary>
		/// Right margin.
		/// </summary>
		internal int m_iMarginRight = cMargins.Right;
		/// <summary>
		/// Top margin.
		/// </summary>
		internal int m_iMarginTop = cMargins.Top;
		/// <summary>
		/// Bottom margin.
		/// </summary>
		internal int m_iMarginBottom = cMargins.Bottom;

		/// <summary>
		/// Old left margin.
		/// </summary>
		internal int m_iOldMarginLeft = cMargins.Left;
		/// <summary>
		/// Old right margin.
		/// </summary>
		internal int m_iOldMarginRight = cMargins.Right;
		/// <summary>
		/// Old top margin.
		/// </summary>
		internal int m_iOldMarginTop = cMargins.Top;
		/// <summary>
		/// Old bottom margin.
		/// </summary>
		internal int m_iOldMarginBottom = cMargins.Bottom;

		/// <summary>
		/// Render width and height from the last UpdateViewDependantVariables call, or (-1,-1) when
		/// no chart is attached. CalcMarginEffects reads it through m_pointFloatRenderDimensions,
		/// and it is reset to zero after deserialization.
		/// </summary>
		[NonSerialized]
		private PointFloat m_pfRenderDimensions = new PointFloat(0, 0);

		/// <summary>
		/// Margins are sized automatically.
		/// </summary>
		internal bool m_bAutoSizeMargins;

		/// <summary>
		/// Border drawn along the margins.
		/// </summary>
		internal ThinBorder m_tbMarginBorder;

		/// <summary>
		/// Rectangle inside the margins in render pixels, rebuilt by CalcMarginEffects. It is not
		/// serialized, so OnDeserialized recreates it empty.
		/// </summary>
		[NonSerialized]
		internal RectangleRD m_rcfBaseGraphArea;

		/// <summary>
		/// Not serialized; OnDeserialized recreates it as an empty rectangle.
		/// </summary>
		[NonSerialized]
		internal RectangleRD m_rcfReducedGraphArea;

		/// <summary>
		/// Center of m_rcfBaseGraphArea, computed as its location plus half its size.
		/// </summary>
		[NonSerialized]
		internal PointFloat m_pfGraphAreaCenter;

		/// <summary>
		/// Margins given through the Margins setter, in render pixels.
		/// SetMarginsToRelateToLegendBox and HandleMarginsChanged (with auto sizing off) fall back
		/// to its Left, Top, Right and Bottom values.
		/// </summary>
		[NonSerialized]
		internal RectangleRD m_rcfConstMargin;

		/// <summary>
		/// Pending rebuild flags. ResetGraphDirtyFlag ORs AxisLayoutChanged into this value, which
		/// leaves any other set flags in place.
		/// </summary>
		[NonSerialized]
		internal GraphDirty m_GraphDirty;

		[NonSerialized]
		internal LayoutDirty m_LayoutDirty;

		/// <summary>
		/// Mouse-press position, rounded from the owner chart's last mouse location by the base
		/// DeviceButtonDown.
		/// </summary>
		internal PointInt m_pnMouseDownCoord;

		/// <summary>
		/// Click position, rounded from the passed chart's last mouse location by the base
		/// DeviceButtonClicked.
		/// </summary>
		internal PointInt m_pnMouseClickedCoord;

		/// <summary>
		/// Number of consecutive move events at the same point. MoveOnSameCoordinate resets it to 0
		/// whenever the point changes.
		/// </summary>
		internal int m_iCountOfOnMouseMoveCoordOnSameLocation;

		/// <summary>
		/// Object hovered when the current event began. The dispatcher stores it before the hook
		/// runs, so the hook's new hover can be compared with the old one.
		/// </summary>
		[NonSerialized]
		internal object m_mouseObject;

		/// <summary>
		/// Object that took the last press. It stays set during a drag and is cleared when a later
		/// press, release, click or double click is not handled.
		/// </summary>
		[NonSerialized]
		internal UserInteractiveObject m_uioOnMouseDown;

		/// <summary>
		/// Previous m_uioOnMouseDown, saved at each press, click and double click before the hook
		/// may replace it.
		/// </summary>
		[NonSerialized]
		internal UserInteractiveObject m_uioTempOld;

		/// <summary>
		/// Result of PositionOverGraph for the current event. It is set before the per-event hook
		/// runs, so hooks in derived views can read it.
		/// </summary>
		protected bool m_bUserInteractiveDeviceIsOverGraph;

		/// <summary>
		/// View ID.
		/// </summary>
		internal int m_iViewID = -1;

		internal string m_DebugString = "";

		/// <summary>
		/// Last move position used by MoveOnSameCoordinate. It starts at (-1,-1) and is set to
		/// int.MinValue when interaction state is freed, so the next real move counts as a new
		/// point.
		/// </summary>
		internal PointInt m_pnLastMouseMove = new PointInt(-1, -1);

		internal PointInt m_pnPrevMouseMove = new PointInt(-1, -1);

		/// <summary>
		/// Holds hoverObject, the object that took the current event.
		/// InitializeUserInteractiveItemsVariables disposes and replaces it, and OnDeserialized
		/// recreates it.
		/// </summary>
		[NonSerialized]
		internal UserInteractiveObjectInt m_userInteractiveObjects = new UserInteractiveObjectInt();

		/// <summary>
		/// Draw items owned by the view, with an initial capacity of 50. They are disposed and
		/// cleared before the list is replaced or released.
		/// </summary>
		[NonSerialized]
		internal List<DrawItem> m_listDrawItems = new List<DrawItem>(50);

		/// <summary>
		/// Windows virtual-key code of the Escape key, in the form GetAsyncKeyState expects.
		/// </summary>
		internal const int VK_ESCAPE = 0x1B;

		/// <summary>
		/// Win32 call that reports whether a key is down at the moment of the call, regardless of
		/// the window message queue.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		internal static extern short GetAsyncKeyState(int vkey);

		protected abstract Padding GetZoomPadding();

		/// <summary>
		/// Called by HandleMarginsChanged before the graph area is recomputed.
		/// </summary>
		internal abstract void UpdateAnnotationLocationsBasedOnViewSize();

		/// <summary>
		/// Called by HandleMarginsChanged with bForce false, before the annotations and the graph
		/// area are updated.
		/// </summary>
		internal abstract void UpdateAxisLocationsBasedOnViewSize(bool bForce = false);

		/// <summary>
		/// Draws the border along the margins.
		/// </summary>
		internal void DrawMarginBorder()
		{
			// Draws a one-pixel rectangle along the margin edges when the border is visible. The
			// right and bottom edges are pulled in by one pixel so they fall on the last pixel
			// inside the margin: with a render width of 800 and a right margin of 30, fRight is
			// 769. m_tbMarginBorder must be set, and Dispose clears it.
			if (m_tbMarginBorder.IsVisible())
			{
				// Antialiasing is switched off so the one-pixel lines are not blended into
				// neighboring pixels. It is switched back on after drawing.
				m_view3D.m_rd.EnableAntialiasing(false);

				float fRight = m_view3D.m_renderWidth - m_iMarginRight - 1;
				float fBottom = m_view3D.m_renderHeight - m_iMarginBottom - 1;

				// Four segments written as point pairs (top, right, bottom, left); each segment
				// ends where the next one starts, which closes the frame.
				PointFloat[] borderLines = new PointFloat[]
				{
					new PointFloat(m_iMarginLeft, m_iMarginTop), new PointFloat(fRight, m_iMarginTop),
					new PointFloat(fRight, m_iMarginTop), new PointFloat(fRight, fBottom),
					new PointFloat(fRight, fBottom), new PointFloat(m_iMarginLeft, fBottom),
					new PointFloat(m_iMarginLeft, fBottom), new PointFloat(m_iMarginLeft, m_iMarginTop)
				};

				// The created line object is drawn once and disposed right after, so nothing is
				// kept from one frame to the next.
				var lines = m_view3D.m_rd.CreateLines(borderLines, true, 1f, LinePatternType.Solid, 1,
					LineJoinType.Miter, m_tbMarginBorder.m_color.ToColorRD(), AlphaBlendMode.Normal, false, false);
				m_view3D.m_rd.DrawLines(lines);
				lines.Dispose();

				m_view3D.m_rd.EnableAntialiasing(true);
			}
		}

		/// <summary>
		/// OnDeserialized.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Non-serialized fields come back null or default after deserialization. The
			// interaction containers, render size, graph areas and center are recreated here
			// before the view is used.
			m_userInteractiveObjects = new UserInteractiveObjectInt();
			m_listDrawItems = new List<DrawItem>(50);
			m_pfRenderDimensions = new PointFloat(0, 0);
			m_rcfBaseGraphArea = new RectangleRD();
			m_rcfReducedGraphArea = new RectangleRD();
			m_pfGraphAreaCenter = new PointFloat();
		}

		/// <summary>
		/// OnDeserializing.
		/// </summary>
		[System.Runtime.Serialization.OnDeserializing]
		internal void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			// Runs before the serializer fills the fields. Deserialization does not call
			// constructors, so the containers are built here instead.
			InitializeUserInteractiveItemsVariables();	
		}

		/// <summary>
		/// Explicit interface member that forwards to the overridable FreeDrawData, so derived
		/// views that override it also receive interface calls.
		/// </summary>
		void IDDContainer.FreeDrawData()
		{
			FreeDrawData();
		}

		/// <summary>
		/// Frees graph related data structures.
		/// </summary>
		internal virtual void FreeDrawData()
		{
			// The base version frees no data itself; it only marks the axis layout for a rebuild.
			ResetGraphDirtyFlag();
		}

		/// <summary>
		/// Marks the axis layout as changed.
		/// </summary>
		internal virtual void ResetGraphDirtyFlag()
		{
			// The OR keeps any other dirty flags that are already set.
			m_GraphDirty |= GraphDirty.AxisLayoutChanged;
		}

		internal virtual void UpdateAxisLayoutAccordingToSettings()
		{
		}

		/// <summary>
		/// Old containers are disposed before they are replaced, so a repeated call releases the
		/// earlier ones instead of dropping them undisposed.
		/// </summary>
		internal virtual void InitializeUserInteractiveItemsVariables()
		{
			if (m_userInteractiveObjects != null)
				m_userInteractiveObjects.Dispose();
			m_userInteractiveObjects = new UserInteractiveObjectInt();

			if (m_listDrawItems != null)
				m_listDrawItems.DisposeAllAndClear();
			m_listDrawItems = new List<DrawItem>(50);
		}

		/// <summary>
		/// Stores the render size and recomputes the graph area. Without an owning chart the size
		/// is (-1,-1); with the default margins this gives a base width of -1 - 30 - 80 = -111.
		/// </summary>
		internal virtual void UpdateViewDependantVariables(int iWidth ,int iHeight)
		{
			if (m_view3D != null)
				m_pfRenderDimensions = new PointFloat(iWidth, iHeight);
			else
				m_pfRenderDimensions = new PointFloat(-1, -1);

			CalcMarginEffects();
		}

		/// <summary>
		/// Returns true, if given position is over Graph and not on any other graph object.
		/// </summary>
		/// <param name="coord"></param>
		/// <returns></returns>
		protected virtual bool PositionOverGraph(CoordXY coord)
		{
			// The base view reports no position as over the graph, so
			// m_bUserInteractiveDeviceIsOverGraph stays false unless a derived view overrides
			// this.
			return false;
		}

		[Browsable(false)]
		public LightningChart OwnerChart
		{
			// Returns the chart this view belongs to, or null when the view is detached.
			get { return m_view3D; }
		}

		/// <summary>
		/// Read-only access to the stored render size. DebuggerStepThrough makes the debugger step
		/// over this getter.
		/// </summary>
		internal PointFloat m_pointFloatRenderDimensions
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_pfRenderDimensions; }
		}

		protected virtual void CalcMarginEffects()
		{
			// Example with the default margins (left 80, top 30, right 30, bottom 60) and an
			// 800x600 render: the area starts at (80,30) and is 800 - 30 - 80 = 690 wide and 600 -
			// 60 - 30 = 510 high.
			m_rcfBaseGraphArea = new RectangleRD(m_margins.Left, m_margins.Top, m_pointFloatRenderDimensions.X - m_margins.Right - m_margins.Left, m_pointFloatRenderDimensions.Y - m_margins.Bottom - m_margins.Top);
			// With the example above, the center is (690/2 + 80, 510/2 + 30) = (425, 285).
			m_pfGraphAreaCenter = m_rcfBaseGraphArea.GetSize() / 2f + m_rcfBaseGraphArea.GetLocation();
		}

		internal virtual DataCursor.DataCursor GetActiveDataCursor()
		{
			// The base view has no active data cursor, so ValidateRealtimeDataCursor returns false
			// and moves never mark the graph dirty because of one.
			return null;
		}

		internal virtual bool ValidateRealtimeDataCursor(DataCursor.DataCursor dc)
		{
			// True only for a data cursor that is visible and not in realtime tracking; null gives
			// false. On each move, such a cursor marks the graph dirty.
			if ((dc != null) && (dc.m_bVisible) && (!(dc.m_bRealtimeTracking)))
				return true;

			return false;
		}

		/// <summary>
		/// Handles user interactive device events. Returns true, if handled device event.
		/// </summary>
		/// <param name="ucea"></param>
		/// <param name="uidet"></param>
		internal virtual bool HandleUserInteractiveDeviceEvents(UserInteractiveDeviceEventArgs ucea, UserInteractiveDeviceEventType uidet, LightningChart chart)
		{
			// Events are ignored while the control exists and user interaction is not Enabled.
			// Before the control is created this check does not block events.
			if (m_view3D.IsControlCreated(false) && m_view3D.m_userInteractionState != LightningChart.UserInteractionState.Enabled)
				return false;

			// Stays false unless a hook reports that it handled the event. It is both the return
			// value and the gate for the post-processing below.
			bool bResult = false;

			// A view with no owner returns false without changing any interaction state.
			if (m_owner == null)
				return bResult;

			// Starts from the view's own request to repaint; the base implementation returns
			// false.
			bool bGraphDirty = ValidateUIDEventsGraphDirty();

			// Remembers the hover from the previous event so it can be compared with the object
			// the hook selects.
			m_mouseObject = m_userInteractiveObjects.hoverObject;

			// The chart's modification counter is raised under the chart lock while the event is
			// handled and lowered under the same lock later. No branch in between returns, so the
			// raise and the lower always pair up. The repaint decision near the end reads this
			// counter.
			lock (m_view3D.lockObject)
			{
				m_view3D.m_renderModificationCounter++;
			}

			// On a move, the previous hover is cleared unless that object is in the middle of a
			// drag, resize, rotate or one of the selecting states. An object in one of those
			// states stays the hover, so the move keeps going to it.
			if ((m_userInteractiveObjects.hoverObject != null) && (uidet == UserInteractiveDeviceEventType.Moved))
			{
				UserInteractiveObject uiAux = m_userInteractiveObjects.hoverObject as UserInteractiveObject;
				if (uiAux != null)
				{
					if ((uiAux.m_usState != UserInteractiveObject.InteractionState.Drag) &&
						(uiAux.m_usState != UserInteractiveObject.InteractionState.Resize) &&
						(uiAux.m_usState != UserInteractiveObject.InteractionState.Rotate) &&
						(uiAux.m_usState != UserInteractiveObject.InteractionState.Selecting) &&
						(uiAux.m_usState != UserInteractiveObject.InteractionState.ContextMenuSelecting) &&
						(uiAux.m_usState != UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting))
					{
						m_userInteractiveObjects.hoverObject = null;
					}
				}
				else
				{
					// A hovered object that is not an interactive object, such as a map item, is
					// always cleared on a move.
					m_userInteractiveObjects.hoverObject = null;
				}
			}

			// calc mouse over graph here...
			m_bUserInteractiveDeviceIsOverGraph = PositionOverGraph(ucea.Position);

			// The previous hover as an interactive object. It is null when nothing was hovered or
			// the hover was a map item.
			UserInteractiveObject uioMouseOver = m_mouseObject as UserInteractiveObject;
			UserInteractiveObject uioResult = null;
			// Stays true except after a rotating-up release whose rectangle did not change. It
			// decides whether an event handled by the view background marks the graph dirty.
			bool bMovedInBaseLayer = true;

			if (uidet == UserInteractiveDeviceEventType.Moved)
			{
				// When the move hook takes the move, an idle hovered object clears m_mouseObject
				// so it is not treated as the previously hovered object below. The hovered object
				// also updates its cursor.
				if (UserInteractiveDeviceMoved(ucea, uidet, chart))
				{
					bResult = true;
					if (m_userInteractiveObjects.hoverObject is UserInteractiveObject)
					{
						UserInteractiveObject uio = m_userInteractiveObjects.hoverObject as UserInteractiveObject;

						if (uio.m_usState == UserInteractiveObject.InteractionState.Idle)
							m_mouseObject = null;

						uio.SetProperCursor();
						// The object asked to be redrawn.
						if (uio.m_bInvalidateObject)
							bGraphDirty = true;
					}
				}

				// In a single 2D graph in rotating mode, a changed rotating rectangle needs a
				// repaint.
				if ((m_view3D.m_chartType == Charts.LightningChartType.SingleGraph2D) && (m_view3D.m_viewXY.m_viewType == View2D.ViewType.Rotating))
				{
					bGraphDirty |= m_view3D.m_viewXY.m_rotatingViewRectangleChange;
				}

				// A visible data cursor that is not tracking in realtime forces a repaint on every
				// move.
				if (ValidateRealtimeDataCursor(GetActiveDataCursor()))
				{
					bGraphDirty = true;
				}
			}
			else if (uidet == UserInteractiveDeviceEventType.ButtonDown)
			{
				// A press starts with no hover; the press hook sets the hover to whichever object
				// takes the press.
				m_userInteractiveObjects.hoverObject = null;
				// Saves the previous pressed object before the hook may replace m_uioOnMouseDown.
				m_uioTempOld = m_uioOnMouseDown;
			
				if (DeviceButtonDown(ucea, uidet, chart))
				{
					bResult = true;
					// Handled, but no object claimed the press (for example a press on the view
					// itself). The previously pressed object is set idle, its annotation drag flag
					// is cleared and the reference is dropped.
					if (m_userInteractiveObjects.hoverObject == null)
					{
						SetInteractiveObjectToIdle(m_uioOnMouseDown);

						if (m_uioOnMouseDown is Annotations.AnnotationBase)
						{
							((Annotations.AnnotationBase)m_uioOnMouseDown).bDraggedWithMouseButtonDown = false;
						}
						m_uioOnMouseDown = null;

						if (m_view3D.m_chartType == Charts.LightningChartType.SingleGraph2D)
						{
							// Repaints if the press started a rotating-down action that changed
							// the rectangle.
							bGraphDirty |= ((m_view3D.m_viewXY.m_viewType == View2D.ViewType.RotatingDown) && (m_view3D.m_viewXY.m_rotatingViewRectangleChange));
						}
					}
				}
				else
				{
					// An unhandled press forgets the pressed object without setting it idle.
					m_uioOnMouseDown = null;
				}
			}
			else if (uidet == UserInteractiveDeviceEventType.ButtonUp)
			{
				// A release also starts with no hover, so only objects that take the release
				// become the hover.
				m_userInteractiveObjects.hoverObject = null;
				
				// When no hook takes the release, the pressed object is forgotten; a handled
				// release keeps it.
				if (DeviceButtonUp(ucea, uidet, chart))
				{
					bResult = true;
				}
				else
				{
					m_uioOnMouseDown = null;
				}

				// In a single 2D graph, any release ends rotating. After a rotating-up release,
				// the graph is dirty only if the rectangle changed, and bMovedInBaseLayer follows
				// that value, so an unchanged rectangle causes no repaint from the view
				// background.
				if (m_view3D.m_chartType == Charts.LightningChartType.SingleGraph2D)
				{
					Views.ViewXY.ViewXY view = m_view3D.m_viewXY;
					if (view.m_viewType == View2D.ViewType.RotatingUp)
					{
						bGraphDirty = view.m_rotatingViewRectangleChange;
						bMovedInBaseLayer = bGraphDirty;
					}
					// Resets the view type whatever it was before the release.
					view.m_viewType = View2D.ViewType.Idle;
				}

				// Lets derived views update their properties from the new positions and sizes
				// after the release; the base view does nothing here.
				UpdatePropertiesAccordingToLocationAndSize();
				// Frees the cached draw data of the release target, if it is now idle, so the next
				// render rebuilds it.
				if (m_userInteractiveObjects.hoverObject is UserInteractiveObject)
				{
					UserInteractiveObject uio = m_userInteractiveObjects.hoverObject as UserInteractiveObject;
					if (uio.m_usState == UserInteractiveObject.InteractionState.Idle)
						InvalidateUIO(uio);
				}

				// Does the same for the object hovered before the release, when the hover has
				// moved to another object.
				if ((m_mouseObject != m_userInteractiveObjects.hoverObject) && (m_mouseObject is UserInteractiveObject))
				{
					UserInteractiveObject uio = m_mouseObject as UserInteractiveObject;
					if (uio.m_usState == UserInteractiveObject.InteractionState.Idle)
						InvalidateUIO(uio);
				}
			}
			else if (uidet == UserInteractiveDeviceEventType.ButtonClicked)
			{
				// A click starts with no hover and saves the previous pressed object, the same as
				// a press.
				m_userInteractiveObjects.hoverObject = null;
				m_uioTempOld = m_uioOnMouseDown;

				if (DeviceButtonClicked(ucea, uidet, chart))
				{
					// The pressed object follows the click target; a target that is not an
					// interactive object sets it to null.
					if (m_uioOnMouseDown != m_userInteractiveObjects.hoverObject)
						m_uioOnMouseDown = m_userInteractiveObjects.hoverObject as UserInteractiveObject;

					// The clicked object keeps a reference to this event's arguments.
					if (m_uioOnMouseDown != null)
						m_uioOnMouseDown.m_deviceEventArgs = ucea;

					bResult = true;
				}
				else
				{
					m_uioOnMouseDown = null;
				}
				
				// Runs whether or not the click was handled.
				UpdatePropertiesAccordingToLocationAndSize();
			}
			else if (uidet == UserInteractiveDeviceEventType.ButtonDoubleClicked)
			{
				// Same as a click, except that m_uioOnMouseDown is always overwritten with the
				// target.
				m_userInteractiveObjects.hoverObject = null;
				m_uioTempOld = m_uioOnMouseDown;

				if (DeviceButtonDoubleClicked(ucea, uidet, chart))
				{
					m_uioOnMouseDown = m_userInteractiveObjects.hoverObject as UserInteractiveObject;

					if (m_uioOnMouseDown != null)
						m_uioOnMouseDown.m_deviceEventArgs = ucea;
					
					bResult = true;
				}
				else
				{
					m_uioOnMouseDown = null;
				}
			}
			else if (uidet == UserInteractiveDeviceEventType.WheelScrolled)
			{
				// A handled wheel event always repaints.
				m_userInteractiveObjects.hoverObject = null;
				
				if (WheelScrolled(ucea, chart))
				{
					bResult = true;
					bGraphDirty = true;
				}
			}
			
			// Lowers the counter raised at the start of handling.
			lock (m_view3D.lockObject)
			{
				m_view3D.m_renderModificationCounter--;
			}
		
			if (bResult)
			{
				// A legend box with a click or hover action handles the event itself. The chart
				// repaints if the graph is dirty or the event was not a plain move, and the method
				// then returns at once.
				if (HandleLegendBoxAction(m_userInteractiveObjects.hoverObject, uidet))
				{
					if (bGraphDirty || (uidet != UserInteractiveDeviceEventType.Moved))
						Invalidate(this, this, 0u, "");

					return true;
				}
				
				// The object that ends up hovered after the hook, as an interactive object.
				uioResult = m_userInteractiveObjects.hoverObject as UserInteractiveObject;

				if (uioResult != null)
				{
					// When the hover has moved to another object, the old one is set idle with
					// IdleOver as its recorded previous state, and its draw data is freed.
					if (uioMouseOver != null)
					{
						if (uioMouseOver != uioResult)
						{
							// update old object...
							bGraphDirty |= uioMouseOver.m_bInvalidateObject;

							if (uioMouseOver.m_usState != UserInteractiveObject.InteractionState.Idle)
							{
								SetInteractiveObjectToIdle(uioMouseOver);

								uioMouseOver.m_usStateOld = UserInteractiveObject.InteractionState.IdleOver;
							}

							uioMouseOver.InvalidateItem();
							InvalidateUIO(uioMouseOver);
						}
					}

					// When InvalidateItem returns false and the target is an annotation that a
					// press has put into resize or rotate, its starting geometry is recorded
					// before the gesture goes on.
					if (!uioResult.InvalidateItem())
					{
						if (uioResult is Annotations.AnnotationBase)
						{
							Annotations.AnnotationBase ab = uioResult as Annotations.AnnotationBase;
							if ((ab.m_usState == UserInteractiveObject.InteractionState.Resize) ||
								(ab.m_usState == UserInteractiveObject.InteractionState.Rotate))
							{
								if (uidet == UserInteractiveDeviceEventType.ButtonDown)
								{
									ab.SetResizeRotateStartGeometry();
								}
							}
						}
					}

					uioResult.SetProperCursor();

					// The target's own redraw request is added; only a dirty graph frees the
					// target's draw data.
					bGraphDirty |= uioResult.m_bInvalidateObject;
					if (bGraphDirty)
						InvalidateUIO(uioResult);
				}
				else if (m_userInteractiveObjects.hoverObject is Maps.MapItem)
				{
					// Map items are not interactive objects; they cause a repaint only when the
					// hovered map item changed.
					Maps.MapItem mapItem  = m_userInteractiveObjects.hoverObject as Maps.MapItem;
					bGraphDirty |= (mapItem != m_mouseObject);
				}
				else
				{
					// The event was handled by the view itself: the cursor comes from the view
					// state, and the graph is dirty unless a rotating-up release cleared
					// bMovedInBaseLayer.
					HandleMouseMoveSetCursorNormal(bResult, uioResult);
					bGraphDirty |= bMovedInBaseLayer;
				}
			}
			else if (uioMouseOver != null)
			{
				// Nothing handled the event but something was hovered before, so the pointer has
				// left that object. A legend action still takes effect first.
				if (HandleLegendBoxAction(uioMouseOver, uidet))
				{
					SetInteractiveObjectToIdle(uioMouseOver);
					uioMouseOver.SetProperCursor();
					Invalidate(this, this, 0u, "");
					return true;
				}

				// Leaving an object always repaints.
				bGraphDirty = true;

				// and we are not doing drag on that
				if ((uidet == UserInteractiveDeviceEventType.Moved) &&
					(uioMouseOver.m_usState != UserInteractiveObject.InteractionState.Drag))
				{
					// A move sets the old object idle unless it is being dragged. For other event
					// kinds, every object except annotations is set idle, so annotations keep
					// their state through presses and releases that no hook handled.
					SetInteractiveObjectToIdle(uioMouseOver);
				}
				else if ((!(uioMouseOver is Annotations.AnnotationBase)) &&
					(uidet != UserInteractiveDeviceEventType.Moved))
				{
					SetInteractiveObjectToIdle(uioMouseOver);
				}

				if (uioMouseOver.m_bInvalidateObject)
					InvalidateUIO(uioMouseOver);

				uioMouseOver.InvalidateItem();		
				uioMouseOver.SetProperCursor();
			}
			else
			{
				HandleMouseMoveSetCursorNormal(bResult, uioResult);
			}

			// While the control exists, a repaint is held back only if the chart is suspended and
			// the counter is still above zero. For example, a suspend count of 1 with a counter of
			// 1 gives false || false = false.
			if (bGraphDirty && m_view3D.IsControlCreated(false))
			{
				bGraphDirty = (m_view3D.m_iSuspendCount == 0) || 
					!(m_view3D.m_renderModificationCounter > 0);
			}
			
			// A scroll-bar change on the owner chart forces a repaint even when the graph is not
			// dirty.
			if ((bGraphDirty) || ((m_view3D.IsControlCreated(false)) && (m_view3D.m_bInvalidateChartByScrollBar)))
				Invalidate(this, this, 0u, "");
		
			return bResult;
		}

		internal virtual void UpdatePropertiesAccordingToLocationAndSize()
		{
		}

		/// <summary>
		/// Chooses the cursor when the view itself, not an object, is handling the pointer. The
		/// type of the view decides which gesture state is checked.
		/// </summary>
		private void HandleMouseMoveSetCursorNormal(bool bResult, UserInteractiveObject uioResult)
		{
			// While a series is pressed and the target is an axis: the drag-drop cursor shows if
			// the axis is not the series' own, allows series drag-drop, is under the pointer and
			// the series can be dragged. Otherwise a drag or selection shows the not-allowed
			// cursor, and anything else shows the default cursor.
			if ((uioResult != null) && bResult)
			{
				if (m_uioOnMouseDown is SeriesXY.SeriesBaseXY)
				{
					SeriesXY.SeriesBaseXY series = (SeriesXY.SeriesBaseXY) m_uioOnMouseDown;

					if (uioResult is Axes.AxisY)
					{
						Axes.AxisY axisY = (Axes.AxisY) uioResult;
						if ((axisY != series.m_axisY) && axisY.m_bAllowSeriesDragDrop &&
							(axisY.m_mouseOverState == Axes.AxisXYBase.MouseOverState.Over) && !series.m_bDisableDragging)
						{
							SetChartCursor(MouseCursors.DragDrop);
							return;
						}

						if ((m_uioOnMouseDown.m_usState == UserInteractiveObject.InteractionState.Drag) ||
							(m_uioOnMouseDown.m_usState == UserInteractiveObject.InteractionState.Selecting))
						{
							SetChartCursor(MouseCursors.No);
							return;
						}

						SetChartCursor(MouseCursors.Default);
						return;
					}

					if (uioResult is Axes.AxisX)
					{
						Axes.AxisX axisX = (Axes.AxisX) uioResult;
						if ((axisX != series.m_axisX) && axisX.m_bAllowSeriesDragDrop &&
							(axisX.m_mouseOverState == Axes.AxisXYBase.MouseOverState.Over) && !series.m_bDisableDragging)
						{
							SetChartCursor(MouseCursors.DragDrop);
							return;
						}

						if ((m_uioOnMouseDown.m_usState == UserInteractiveObject.InteractionState.Drag) ||
							(m_uioOnMouseDown.m_usState == UserInteractiveObject.InteractionState.Selecting))
						{
							SetChartCursor(MouseCursors.No);
							return;
						}

						SetChartCursor(MouseCursors.Default);
						return;
					}
				}

				uioResult.SetProperCursor();
				return;
			}

			// Without a handled target, the pressed object decides: the default cursor if it is
			// idle, otherwise the object's own cursor.
			if (m_uioOnMouseDown != null)
			{
				if (m_uioOnMouseDown.m_usState == UserInteractiveObject.InteractionState.Idle)
				{
					SetChartCursor(MouseCursors.Default);
					return;
				}

				m_uioOnMouseDown.SetProperCursor();
			}
			else if (this is Views.ViewXY.ViewXY)
			{
				Views.ViewXY.ViewXY view = this as Views.ViewXY.ViewXY;
				// Zoom on either button lets a move with no target go to MouseMovedRotating, the
				// same as rotating mode.
				bool bZoom = view.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom ||
					view.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom;
				bool bProcessed = false;
				
				var coord = m_view3D.GetMouseCoordinatesFromLastMouseEvent();
				if (view.m_viewType == View2D.ViewType.Rotating || (bZoom && uioResult == null))
				{
					bProcessed = view.MouseMovedRotating(coord);
				}

				// Panning gets the move only if rotating did not process it and a pan is active.
				if ((!bProcessed) && (view.m_viewType == View2D.ViewType.Panning) && view.m_bPanning)
				{
					bProcessed = view.MouseMovedPanning(coord);
				}
				
				// The default cursor is set only when no gesture processed the move and there is
				// no target.
				if ((!bProcessed) && (uioResult == null))
				{
					SetChartCursor(MouseCursors.Default);
				}
			}
			else if (this is Views.ViewRound.ViewRoundBase)
			{
				(this as Views.ViewRound.ViewRoundBase).SetUIOCursor(uioResult);
			}
			else if (this is Views.View3D.View3D)
			{
				// In a 3D view, rotating shows the rotate cursor. Every pan variant shows the pan
				// cursor, and any other active press action shows a cross only when a point sight
				// is active; otherwise the cursor is left unchanged.
				Views.View3D.View3D view = (this as Views.View3D.View3D);
				if (view.m_bIsRotating)
				{
					SetChartCursor(MouseCursors.Rotate);
				}
				else
				{
					if (view.m_activeMouseDownAction != UserInteractiveDeviceButtonAction3D.None)
					{
						if (view.m_activeMouseDownAction == UserInteractiveDeviceButtonAction3D.Pan ||
							view.m_activeMouseDownAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY ||
							view.m_activeMouseDownAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ ||
							view.m_activeMouseDownAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
								SetChartCursor(MouseCursors.Pan);
						else
						{
							if (view.m_activeMouseDownPointSight != Views.View3D.View3D.PointSight.None)
								SetChartCursor(MouseCursors.Cross);
						}
					}
					else
					{
						SetChartCursor(MouseCursors.Default);
					}
				}
			}
			else if (this is Views.ViewPie3D.ViewPie3D)
			{
				// In a 3D pie view, any active press action other than rotating shows the pan
				// cursor.
				Views.ViewPie3D.ViewPie3D view = (this as Views.ViewPie3D.ViewPie3D);
				if (view.m_bIsRotating)
				{
					SetChartCursor(MouseCursors.Rotate);
				}
				else
				{
					if (view.m_activeMouseDownAction != UserInteractiveDeviceButtonAction3D.None)
					{
						SetChartCursor(MouseCursors.Pan);
					}
					else
					{
						SetChartCursor(MouseCursors.Default);
					}
				}
			}
			else
			{
				SetChartCursor(MouseCursors.Default);
			}
		}

		/// <summary>
		/// Returns true only for a legend box that has a click or a hover action; the click action
		/// wins when both are set. Null and every other object return false.
		/// </summary>
		private bool HandleLegendBoxAction(object interactiveObject, UserInteractiveDeviceEventType eventType)
		{
			if (interactiveObject is LegendBoxBase)
			{
				LegendBoxBase legendBox = interactiveObject as LegendBoxBase;
				if (legendBox.m_onClickAction != null)
				{
					legendBox.HandleClickAction(eventType);
					return true;
				}

				if (legendBox.m_onHoverAction != null)
				{
					legendBox.HandleHoverAction();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Does nothing before the control exists. The cursor is assigned only when it differs from
		/// the current one and the chart options allow the chart to change the cursor itself.
		/// </summary>
		internal virtual void SetChartCursor(System.Windows.Forms.Cursor c)
		{
			if (!m_view3D.IsControlCreated(false))
				return;

			if (((Control)(m_view3D)).Cursor != c && m_view3D.m_chartOptions.m_bAllowInternalMouseCursorChange)
				((Control)(m_view3D)).Cursor = c;
		}

		/// <summary>
		/// The base view adds no repaint request at the start of an event.
		/// </summary>
		internal virtual bool ValidateUIDEventsGraphDirty()
		{
			return false;
		}

		/// <summary>
		/// Frees cached draw data for series and axes so they are rebuilt on the next render; other
		/// object types are left alone.
		/// </summary>
		private static void InvalidateUIO(UserInteractiveObject uio)
		{
			if (uio is SeriesXY.SeriesBaseXY)
				((SeriesXY.SeriesBaseXY) uio).FreeDrawData(false);
			else if (uio is SeriesRound.SeriesBaseRound)
				((SeriesRound.SeriesBaseRound) uio).FreeDrawData(false);
			else if (uio is Axes.AxisBase)
				((Axes.AxisBase) uio).FreeDrawData();
		}

		/// <summary>
		/// UserInteractiveDeviceMoved. Returns true, if handled device event.
		/// </summary>
		protected virtual bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			return false;
		}
		

		/// <summary>
		/// Detects repeated moves at the same point. A first repeat raises the counter to 1 and
		/// returns false; the second and later repeats return true and restore the chart's saved
		/// cursor if there is one. Example: moves at (10,10), (10,10), (10,10) return false, false,
		/// true.
		/// </summary>
		protected bool MoveOnSameCoordinate(int iMouseX, int iMouseY)
		{
			bool res = false;
			if(iMouseX == m_pnLastMouseMove.X && iMouseY == m_pnLastMouseMove.Y)
			{
				m_iCountOfOnMouseMoveCoordOnSameLocation += 1;
				if(m_iCountOfOnMouseMoveCoordOnSameLocation >= 2)
				{
					if(m_view3D.m_oOldCursor != null)
						SetChartCursor(m_view3D.m_oOldCursor);

					res = true;
				}
			}
			else
			{
				m_iCountOfOnMouseMoveCoordOnSameLocation = 0;
			}
			// The last position is updated on every call, repeats included.
			m_pnLastMouseMove.X = iMouseX;
			m_pnLastMouseMove.Y = iMouseY;
			return res;
		}
		
		/// <summary>
		/// Check if mouse move was handled inside legendBox scrollbars.
		/// </summary>
		protected bool HandleDeviceMoveOnLegendBoxScrollBars(LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea)
		{
			// The horizontal bar is tried before the vertical one, and the first bar that takes
			// the move wins. Only bars used as view controls are recorded as the chart's scroll
			// bar from the mouse event.
			if (legendBox.m_horizontalScrollBar != null)
			{
				if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, legendBox.m_horizontalScrollBar))
				{
					if ((legendBox.m_horizontalScrollBar.m_ControlUsage == ScrollBarBase.ControlUsageById.ViewXYControl))
					{
						m_view3D.m_scrollBarFromMouseEvent = legendBox.m_horizontalScrollBar;
					}
					return true;
				}
			}
			
			if (legendBox.m_verticalScrollBar != null)
			{
				if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, legendBox.m_verticalScrollBar))
				{
					if ((legendBox.m_verticalScrollBar.m_ControlUsage == ScrollBarBase.ControlUsageById.ViewXYControl))
					{
						m_view3D.m_scrollBarFromMouseEvent = legendBox.m_verticalScrollBar;
					}
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Check if mouse move was handled inside horizontal scroll menu.
		/// </summary>
		protected virtual bool HandleHorizontalScrollBarsDeviceMove(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled)
		{
			// Walks the chart's horizontal bars from last to first, so later entries take
			// precedence. mibHandled is skipped so a bar that already got the move is not asked
			// again.
			if ((m_owner != null) && (m_view3D.m_listHorizontalScrollBars != null))
			{
				int i;
				int scCountLevel1 = m_view3D.m_listHorizontalScrollBars.Count;
				System.Collections.Generic.IList<HorizontalScrollBar> scListLevel1 = m_view3D.m_listHorizontalScrollBars;
				
				for (i = scCountLevel1 - 1; 0 <= i; i--)
				{
					HorizontalScrollBar hsc = scListLevel1[i];
					if (mibHandled != hsc)
					{
						if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, hsc))
						{
							if (hsc.m_ControlUsage == ScrollBarBase.ControlUsageById.ViewXYControl)
							{
								m_view3D.m_scrollBarFromMouseEvent = hsc;
							}
							return true;
						}
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Check if mouse move was handled inside vertical scroll menu.
		/// </summary>
		protected virtual bool HandleVerticalScrollBarsDeviceMove(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled)
		{
			// Same backward walk as the horizontal version, over the vertical bars.
			if ((m_owner != null) && (m_view3D.m_listVerticalScrollBars != null))
			{
				int i;
				int scCountLevel1 = m_view3D.m_listVerticalScrollBars.Count;
				System.Collections.Generic.IList<VerticalScrollBar> scListLevel1 = m_view3D.m_listVerticalScrollBars;

				for (i = scCountLevel1 - 1; i >= 0; i--)
				{
					VerticalScrollBar vsc = scListLevel1[i];
					if (mibHandled != vsc)
					{
						if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, vsc))
						{
							if (vsc.m_ControlUsage == ScrollBarBase.ControlUsageById.ViewXYControl)
							{
								m_view3D.m_scrollBarFromMouseEvent = vsc;
							}
							return true;
						}
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Called when device button down event occurs. Return true, if handled.
		/// </summary>
		protected virtual bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			// The base press records the rounded mouse position from the owner chart, clears the
			// hover and reports the press as not handled.
			m_pnMouseDownCoord = m_view3D.m_lastMouseLocation.ToPointInt(PointRounding.Round);
			m_userInteractiveObjects.hoverObject = null;
			return false;
		}

		/// <summary>
		/// Called when device button up event occurs. Return true, if handled.
		/// </summary>
		protected virtual bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			return false;
		}

		/// <summary>
		/// Called when device button up event occurs.
		/// </summary>
		protected void HandleHorizontalScrollBarsDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool mousedObjectFirst, ref bool exit)
		{
			// Every horizontal bar gets the release, from last to first, with no early exit.
			// Afterwards the chart's scroll bar from the mouse event is cleared.
			if ((m_owner != null) && (m_view3D.m_listHorizontalScrollBars != null))
			{
				int i;
				int scCountLevel1 = m_view3D.m_listHorizontalScrollBars.Count;
				System.Collections.Generic.IList<HorizontalScrollBar> scListLevel1 = m_view3D.m_listHorizontalScrollBars;
				
				for (i = scCountLevel1 - 1; 0 <= i; i--)
				{
					HorizontalScrollBar hsc = scListLevel1[i];
					HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, hsc);
				}

				m_view3D.m_scrollBarFromMouseEvent = null;
			}
		}
		
		protected void HandleDeviceButtonUpOnLegendBoxScrollBars(LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool mousedObjectFirst, ref bool exit)
		{
			// Each scroll bar of the legend box that exists gets the release, and the chart's
			// scroll bar from the mouse event is cleared after each one.
			if (legendBox.m_horizontalScrollBar != null)
			{
				HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, legendBox.m_horizontalScrollBar);
				m_view3D.m_scrollBarFromMouseEvent = null;
			}
			
			if (legendBox.m_verticalScrollBar != null)
			{
				HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, legendBox.m_verticalScrollBar);
				m_view3D.m_scrollBarFromMouseEvent = null;
			}
		}

		/// <summary>
		/// Called when device button up event occurs.
		/// </summary>
		protected void HandleVerticalScrollBarsDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool mousedObjectFirst, ref bool exit)
		{
			// Same as the horizontal release walk, over the vertical bars.
			if ((m_owner != null) && (m_view3D.m_listVerticalScrollBars != null))
			{
				int i;
				int scCountLevel1 = m_view3D.m_listVerticalScrollBars.Count;
				System.Collections.Generic.IList<VerticalScrollBar> scListLevel1 = m_view3D.m_listVerticalScrollBars;

				for (i = scCountLevel1 - 1; i >= 0; i--)
				{
					VerticalScrollBar vsc = scListLevel1[i];
					HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, vsc);
				}

				m_view3D.m_scrollBarFromMouseEvent = null;
			}
		}

		
		/// <summary>
		/// OnClick called when clicked at last MouseDown. Return true, if handled.
		/// </summary>
		protected virtual bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			// The click position comes from the chart passed in, while the press position comes
			// from the owning chart.
			m_pnMouseClickedCoord = chart.m_lastMouseLocation.ToPointInt(PointRounding.Round);
			return false;
		}
		
		/// <summary>
		/// Check if mouse clicked was handled inside horizontal scroll menu.
		/// </summary>
		protected bool HandleHorizontalScrollBarsDeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
		{
			// Each interactive horizontal bar, from last to first, handles the click. The first
			// bar left in a non-idle state becomes the hover and stops the walk; if none does, the
			// chart's scroll bar from the mouse event is cleared.
			if ((m_owner != null) && (m_view3D.m_listHorizontalScrollBars != null))
			{
				int i;
				int scCountLevel1 = m_view3D.m_listHorizontalScrollBars.Count;
				System.Collections.Generic.IList<HorizontalScrollBar> scListLevel1 = m_view3D.m_listHorizontalScrollBars;

				for (i = scCountLevel1 - 1; 0 <= i; i--)
				{
					HorizontalScrollBar hsc = scListLevel1[i];
					if (hsc.m_bUserInteraction)
					{
						hsc.HandleUserInteractiveDeviceEvents(eventArguments, eventType,
							InvalidationMode.TotalRepaint, true, bIsOutsideGraphArea, false);
												
						if (hsc.m_usState != UserInteractiveObject.InteractionState.Idle)
						{
							m_userInteractiveObjects.hoverObject = hsc;
							return true;
						}
					}
				}

				m_view3D.m_scrollBarFromMouseEvent = null;
			}
			
			return false;
		}

		
		/// <summary>
		/// Check if mouse click was handled inside legendBox scrollbars.
		/// </summary>
		protected bool HandleDeviceButtonClickedOnLegendBoxScrollBars(LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
		{
			// The horizontal bar is tried first; a non-idle result makes it the hover and returns
			// true. The vertical bar is tried only when the horizontal one did not take the click.
			bool result = false;
			if (legendBox.m_horizontalScrollBar != null)
			{
				if (legendBox.m_horizontalScrollBar.m_bUserInteraction)
				{
					legendBox.m_horizontalScrollBar.HandleUserInteractiveDeviceEvents(eventArguments, eventType,
						InvalidationMode.TotalRepaint, true, bIsOutsideGraphArea, false);
					
					if (legendBox.m_horizontalScrollBar.m_usState != UserInteractiveObject.InteractionState.Idle)
					{
						m_userInteractiveObjects.hoverObject = legendBox.m_horizontalScrollBar;
						result = true;
					}
					else
					{
						m_view3D.m_scrollBarFromMouseEvent = null;
					}
				}
			}
			
			if(result)
			{
				return true;
			}
			
			if (legendBox.m_verticalScrollBar != null)
			{
				if (legendBox.m_verticalScrollBar.m_bUserInteraction)
				{
					legendBox.m_verticalScrollBar.HandleUserInteractiveDeviceEvents(eventArguments, eventType,
						InvalidationMode.TotalRepaint, true, bIsOutsideGraphArea, false);
					
					if (legendBox.m_verticalScrollBar.m_usState != UserInteractiveObject.InteractionState.Idle)
					{
						m_userInteractiveObjects.hoverObject = legendBox.m_verticalScrollBar;
						result = true;
					}
				}
				else
				{
					m_view3D.m_scrollBarFromMouseEvent = null;
				}
			}
			
			if(result)
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Check if mouse clicked was handled inside vertical scroll menu.
		/// </summary>
		protected bool HandleVerticalScrollBarsDeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
		{
			// Same as the horizontal click walk, over the vertical bars.
			if ((m_owner != null) && (m_view3D.m_listVerticalScrollBars != null))
			{
				int i;
				int scCountLevel1 = m_view3D.m_listVerticalScrollBars.Count;
				System.Collections.Generic.IList<VerticalScrollBar> scListLevel1 = m_view3D.m_listVerticalScrollBars;

				for (i = scCountLevel1 - 1; 0 <= i; i--)
				{
					VerticalScrollBar vsc = scListLevel1[i];
					if (vsc.m_bUserInteraction)
					{
						vsc.HandleUserInteractiveDeviceEvents(eventArguments, eventType,
							InvalidationMode.TotalRepaint, true, bIsOutsideGraphArea, false);
						
						if (vsc.m_usState != UserInteractiveObject.InteractionState.Idle)
						{
							m_userInteractiveObjects.hoverObject = vsc;
							return true;
						}
					}
				}
				
				m_view3D.m_scrollBarFromMouseEvent = null;
			}
			
			return false;
		}
		
		/// <summary>
		/// OnDoubleClick called when clicked at last MouseDown twice upon same object. Return true, if handled.
		/// </summary>
		protected virtual bool DeviceButtonDoubleClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			// A double click is handled the same way as a single click unless a derived view
			// overrides this.
			return DeviceButtonClicked(eventArguments, eventType, chart);
		}
		
		/// <summary>
		/// OnMouse scrollwheel. Return true, if handled.
		/// </summary>
		public virtual bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
		{
			return false;
		}


		/// <summary>
		/// Check if mouse move was handled by the given item.
		/// </summary>
		protected virtual bool HandleDeviceMoveAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
		{
			// Items with user interaction turned off never take the move. An XY annotation that
			// may go outside the graph margins is treated as inside, so it still reacts in the
			// margin area.
			if (item.m_bUserInteraction == false)
				return false;


			bool returnValue = false;
			if ((item is Annotations.AnnotationXY) && ((Annotations.AnnotationXY)item).m_bLimitInsideGraphMargins == false)
				bIsOutsideGraphArea = false;
			
			// The item updates its own state from the move. The boolean this call returns is not
			// used; the outcome is read from m_usState below.
			item.HandleUserInteractiveDeviceEvents(eventArguments, UserInteractiveDeviceEventType.Moved, 
				InvalidationMode.TotalRepaint, true, bIsOutsideGraphArea, false);

			// Any hovered or active state claims the move. Only the first claiming item becomes
			// the hover, and later claimers leave it unchanged.
			if (item.m_usState == UserInteractiveObject.InteractionState.IdleOver ||
				item.m_usState == UserInteractiveObject.InteractionState.Drag ||
				item.m_usState == UserInteractiveObject.InteractionState.Resize ||
				item.m_usState == UserInteractiveObject.InteractionState.Rotate ||
				item.m_usState == UserInteractiveObject.InteractionState.Selecting ||
				item.m_usState == UserInteractiveObject.InteractionState.ContextMenuSelecting ||
				item.m_usState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting ||
				item.m_usState == UserInteractiveObject.InteractionState.Selected)
			{
				returnValue = true;
				if (m_userInteractiveObjects.hoverObject == null)
					m_userInteractiveObjects.hoverObject = item;
			}
			else if (
				(item.m_usState == UserInteractiveObject.InteractionState.IdleOver ||
				item.m_usState == UserInteractiveObject.InteractionState.Release))
			{
				if (m_userInteractiveObjects.hoverObject == null)
					m_userInteractiveObjects.hoverObject = item;
				returnValue = true;
			}
			else if ((item.m_usState == UserInteractiveObject.InteractionState.Idle) && (m_userInteractiveObjects.hoverObject == item))
			{
				if (item is Annotations.AnnotationBase)
				{
					if (((Annotations.AnnotationBase) item).bDraggedWithMouseButtonDown == false)
						m_userInteractiveObjects.hoverObject = null;
				}
				else
				{
					m_userInteractiveObjects.hoverObject = null;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Check if device button down was handled by the given item.
		/// </summary>
		protected virtual bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
		{
			// The same interaction and margin rules as the move handler apply here.
			if (item.m_bUserInteraction == false)
				return false;

			if ((item is Annotations.AnnotationXY) && ((Annotations.AnnotationXY)item).m_bLimitInsideGraphMargins == false)
				bIsOutsideGraphArea = false;

			item.HandleUserInteractiveDeviceEvents(eventArguments, UserInteractiveDeviceEventType.ButtonDown, 
				InvalidationMode.TotalRepaint, true, bIsOutsideGraphArea, false);

			// A non-idle item takes the press if nothing has yet, or if it is a band keeping its
			// split point; such a band replaces an earlier taker. The previous pressed object is
			// set idle unless it is the same item.
			if (item.m_usState != UserInteractiveObject.InteractionState.Idle)
			{
				if ((m_userInteractiveObjects.hoverObject == null) ||
					((item is SeriesXY.Band) && ((SeriesXY.Band) item).m_bSplitPointMaintainPosition))
				{
					m_userInteractiveObjects.hoverObject = item;

					if (m_uioOnMouseDown != item)
						SetInteractiveObjectToIdle(m_uioOnMouseDown);
					m_uioOnMouseDown = item;					
						
					return true;
				}
			}

			return false;
		}
	
		/// <summary>
		/// Check if device button down was handled inside LegendBox scrollbars.
		/// </summary>
		protected bool HandleDeviceButtonDownOnLegendBoxScrollBars(LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
		{
			// The legend box's horizontal bar is tried before its vertical one, and a view-control
			// bar that takes the press is recorded on the chart.
			if (legendBox.m_horizontalScrollBar != null)
			{
				if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, legendBox.m_horizontalScrollBar))
				{
					if ((legendBox.m_horizontalScrollBar.m_ControlUsage == ScrollBarBase.ControlUsageById.ViewXYControl))
					{
						m_view3D.m_scrollBarFromMouseEvent = legendBox.m_horizontalScrollBar;
					}
					return true;
				}
			}
			
			if (legendBox.m_verticalScrollBar != null)
			{
				if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, legendBox.m_verticalScrollBar))
				{
					if ((legendBox.m_verticalScrollBar.m_ControlUsage == ScrollBarBase.ControlUsageById.ViewXYControl))
					{
						m_view3D.m_scrollBarFromMouseEvent = legendBox.m_verticalScrollBar;
					}
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Check if device button down was handled inside horizontal scroll menu.
		/// </summary>
		protected bool HandleHorizontalScrollBarsDeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
		{
			// Walks from the last bar to the first and stops at the first bar that takes the
			// press.
			if ((m_owner != null) && (m_view3D.m_listHorizontalScrollBars != null))
			{
				int i;
				int scCountLevel1 = m_view3D.m_listHorizontalScrollBars.Count;
				System.Collections.Generic.IList<HorizontalScrollBar> scListLevel1 = m_view3D.m_listHorizontalScrollBars;
				
				for (i = scCountLevel1 - 1; 0 <= i; i--)
				{
					HorizontalScrollBar hsc = scListLevel1[i];
					if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, hsc))
					{
						if ((hsc.m_ControlUsage == ScrollBarBase.ControlUsageById.ViewXYControl))
						{
							m_view3D.m_scrollBarFromMouseEvent = hsc;
						}
						return true;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Check if device button down was handled inside vertical scroll menu.
		/// </summary>
		protected bool HandleVerticalScrollBarsDeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
		{
			// Same as the horizontal press walk, over the vertical bars.
			if ((m_owner != null) && (m_view3D.m_listVerticalScrollBars != null))
			{
				int i;
				int scCountLevel1 = m_view3D.m_listVerticalScrollBars.Count;
				System.Collections.Generic.IList<VerticalScrollBar> scListLevel1 = m_view3D.m_listVerticalScrollBars;

				for (i = scCountLevel1 - 1; i >= 0; i--)
				{
					VerticalScrollBar vsc = scListLevel1[i];
					if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, vsc))
					{
						if ((vsc.m_ControlUsage == ScrollBarBase.ControlUsageById.ViewXYControl))
						{
							m_view3D.m_scrollBarFromMouseEvent = vsc;
						}
						return true;
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Check if device button up was handled by the given item.
		/// </summary>
		protected virtual void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, UserInteractiveObject item)
		{
			// bExit becomes true when this item is the hover or when it reports that it handled
			// the release. When the caller passes interactedObjectFirst as true, the first
			// handling item keeps its state and each later one is set idle. The first handler also
			// becomes the hover if none is set.
			if (item.m_bUserInteraction == false)
				return;

			// handle events
			bExit = bExit || (m_userInteractiveObjects.hoverObject == item);
			
			if(item.HandleUserInteractiveDeviceEvents(eventArguments, eventType, 
				InvalidationMode.TotalRepaint, false, bIsOutsideGraphArea, false) == true)
			{
				if(interactedObjectFirst == false)
					SetInteractiveObjectToIdle(item);
				
				interactedObjectFirst = false;
				bExit = true;
				if (m_userInteractiveObjects.hoverObject == null)
					m_userInteractiveObjects.hoverObject = item;
			}
			
		}

		/// <summary>
		/// Sets the object's state to Idle, keeping the previous state,
		/// and resets the object's interaction data.
		/// </summary>
		protected static void SetInteractiveObjectToIdle(UserInteractiveObject mib)
		{
			// Null is ignored. The previous state is saved only when leaving a non-idle state, so
			// a second call keeps the real previous state instead of Idle. Type-specific
			// interaction data is then reset, and only the last branch frees draw data.
			if (mib==null)
				return;
			if (mib.m_usState != UserInteractiveObject.InteractionState.Idle)
			{
				mib.m_usStateOld = mib.m_usState;
				mib.m_usState = UserInteractiveObject.InteractionState.Idle;
			}
			
			mib.m_bInvalidateObject = true;
			if (mib is Axes.AxisXYBase)
			{
				((Axes.AxisXYBase) mib).m_movementByAxis = Axes.AxisXYBase.AxisMovementByAxis.NoMovement;
				((Axes.AxisXYBase) mib).m_mouseOverState = Axes.AxisXYBase.MouseOverState.None;
				return;
			}
			else if (mib is Axes.Axis3DBase)
			{
				((Axes.Axis3DBase) mib).m_movementByAxis = Axes.Axis3DBase.AxisMovementByAxis.NoMovement;
				((Axes.Axis3DBase) mib).m_dcActiveCursor = Axes.Axis3DBase.DataCursorActivationCondition.NoDataCursor;
				((Axes.Axis3DBase) mib).m_bIsDragging = true;
				return;
			}
			else if (mib is Annotations.AnnotationBase)
			{
				((Annotations.AnnotationBase) mib).m_bInvalidateObject = true;
				return;
			}
			else if (mib is SeriesXY.Band)
			{
				((SeriesXY.Band) mib).m_bSplitPointMaintainPosition = false;
				return;
			}
			else if (mib is SeriesXY.SeriesBaseXY)
			{
				((SeriesXY.SeriesBaseXY) mib).FreeDrawData(false);
			}
		}

		internal virtual void FreeUserInteractiveObjectsAndActivedEventStates()
		{
			// Drops all interaction state. The hover, the previously hovered object, the saved
			// object and the pressed object are set idle and cleared. The last move position goes
			// to int.MinValue so the next move counts as a new point.
			if (m_userInteractiveObjects != null && m_userInteractiveObjects.hoverObject is UserInteractiveObject)
			{
				UserInteractiveObject uio = m_userInteractiveObjects.hoverObject as UserInteractiveObject;
				SetInteractiveObjectToIdle(uio);
				uio.InvalidateItem();
				m_userInteractiveObjects.hoverObject = null;
			}

			m_pnLastMouseMove = new PointInt(int.MinValue, int.MinValue);

			SetInteractiveObjectToIdle(m_mouseObject as UserInteractiveObject);
			SetInteractiveObjectToIdle(m_uioTempOld);
			SetInteractiveObjectToIdle(m_uioOnMouseDown);
			
			m_mouseObject = null;
			m_uioTempOld = null;
			m_uioOnMouseDown = null;
		}

		/// <summary>
		/// Changes the drawing order of an annotation.
		/// </summary>
		internal void BringToFrontMovingAnnotation(ElvaRo.WinForms.Charting.Annotations.AnnotationBase ab, String strArguments, ViewBase vb)
		{
						
			// Copies the view's annotation list, moves ab within the copy according to
			// strArguments (compared with OrderChangeAction names) and writes the list back in the
			// new order. A view of another type, or an ab that is not in the list, leaves
			// everything unchanged.
			List<ElvaRo.WinForms.Charting.Annotations.AnnotationBase> temp = null;
			
			if (vb is ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY)
			{
				Views.ViewXY.ViewXY vx = vb as Views.ViewXY.ViewXY;
				int annotationsCount = (vx.m_listAnnotations != null) ? vx.m_listAnnotations.Count : 0;
				temp = new List<ElvaRo.WinForms.Charting.Annotations.AnnotationBase>(annotationsCount);
				for (int i = 0; i < annotationsCount; i++)
				{
					temp.Add(vx.m_listAnnotations[i]);
				}
			}
			else if (vb is ElvaRo.WinForms.Charting.Views.ViewPolar.ViewPolarBase)
			{
				Views.ViewPolar.ViewPolarBase vp = vb as Views.ViewPolar.ViewPolarBase;
				int annotationsCount = vp.m_listAnnotations.Count;
				temp = new List<ElvaRo.WinForms.Charting.Annotations.AnnotationBase>(annotationsCount);
				for (int i = 0; i < annotationsCount; i++)
				{
					temp.Add(vp.m_listAnnotations[i]);
				}
			}
			else if (vb is ElvaRo.WinForms.Charting.Views.View3D.View3D)
			{
				Views.View3D.View3D v3 = vb as Views.View3D.View3D;
				int annotationsCount = v3.m_listAnnotations.Count;
				temp = new List<ElvaRo.WinForms.Charting.Annotations.AnnotationBase>(annotationsCount);
				for (int i = 0; i < annotationsCount; i++)
				{
					temp.Add(v3.m_listAnnotations[i]);
				}
			}
			else if (vb is ElvaRo.WinForms.Charting.Views.ViewPie3D.ViewPie3D)
			{
				Views.ViewPie3D.ViewPie3D vp = vb as Views.ViewPie3D.ViewPie3D;
				int annotationsCount = (vp.m_listAnnotations != null) ? vp.m_listAnnotations.Count : 0;
				temp = new List<ElvaRo.WinForms.Charting.Annotations.AnnotationBase>(annotationsCount);
				for (int i = 0; i < annotationsCount; i++)
				{
					temp.Add(vp.m_listAnnotations[i]);
				}
			}

			if (temp == null) return;

			int index = temp.IndexOf(ab);
			if (index < 0)
			{
				return;
			}

			// Example with [A,B,C,D] and ab = B: BringToFront gives [A,C,D,B], MoveBack gives
			// [B,A,C,D], MoveFront gives [A,C,B,D] and SendToBack gives [B,A,C,D]. An unknown
			// argument leaves the order as it was.
			if (strArguments == OrderChangeAction.BringToFront.ToString())
			{
				temp.RemoveAt(index);
				temp.Add(ab);
			}
			else if (strArguments == OrderChangeAction.MoveBack.ToString())
			{
				// An annotation already first stays in place for MoveBack and SendToBack.
				if (index > 0)
				{
					temp.RemoveAt(index);
					temp.Insert(index-1, ab);
				}
			}
			else if (strArguments == OrderChangeAction.MoveFront.ToString())
			{
				// An annotation already last stays in place for MoveFront.
				if (index < temp.Count-1)
				{
					temp.RemoveAt(index);
					temp.Insert(index + 1, ab);
				}
			}
			else if (strArguments == OrderChangeAction.SendToBack.ToString())
			{
				if (index > 0)
				{
					temp.RemoveAt(index);
					temp.Insert(0, ab);
				}
			}

			// The view's list is cleared and filled again in place, so it stays the same list
			// object. Each cast expects the list to hold only its view's annotation type.
			if(vb is ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY)
			{
				Views.ViewXY.ViewXY vx = vb as Views.ViewXY.ViewXY;
				if (vx.m_listAnnotations != null)
				{
					vx.m_listAnnotations.Clear();
				}
				for (int i = 0, end = temp.Count; i < end; i++)
				{
					vx.m_listAnnotations.Add(temp[i] as Annotations.AnnotationXY);
				}
			}
			else if(vb is ElvaRo.WinForms.Charting.Views.ViewPolar.ViewPolarBase)
			{
				Views.ViewPolar.ViewPolarBase vp = vb as Views.ViewPolar.ViewPolarBase;
				vp.m_listAnnotations.Clear();
				for (int i = 0, end = temp.Count; i < end; i++)
				{
					vp.m_listAnnotations.Add(temp[i] as Annotations.AnnotationPolar);
				}
			}
			else if(vb is ElvaRo.WinForms.Charting.Views.View3D.View3D)
			{
				Views.View3D.View3D v3 = vb as Views.View3D.View3D;
				v3.m_listAnnotations.Clear();
				for (int i = 0, end = temp.Count; i < end; i++)
				{
					v3.m_listAnnotations.Add(temp[i] as Annotations.Annotation3D);
				}
			}
			else if (vb is ElvaRo.WinForms.Charting.Views.ViewPie3D.ViewPie3D)
			{
				Views.ViewPie3D.ViewPie3D vp = vb as Views.ViewPie3D.ViewPie3D;
				if (vp.m_listAnnotations != null)
				{
					vp.m_listAnnotations.Clear();
				}
				for (int i = 0, end = temp.Count; i < end; i++)
				{
					vp.m_listAnnotations.Add(temp[i] as Annotations.Annotation3DPie);
				}
			}
		}

		/// <summary>
		/// Handle item list changed.
		/// </summary>
		protected virtual void ItemListChanged(Object sender, System.ComponentModel.ListChangedEventArgs e)
		{
			// Any change in a watched item list repaints the view, with the sender given as the
			// source.
			Invalidate(this, sender, 0u, "");
		}

		/// <summary>
		/// Estimate legend box dimensions.
		/// </summary>
		internal static RectangleRD EstimateLegendBoxDimensions(LightningChart.MeasureString ms, LegendBoxBase legendBox, EstimatedBlockDimensions ebd, string strString)
		{
			// Width is 4, plus (checkbox width + 2 margins + 4) if checkboxes show, plus (icon
			// width + 4) if icons show, plus the text width + 4. For example, no checkbox, a
			// 16-pixel icon and text 50.6 wide give 4 + 20 + 54 = 78. ebd.m_iMaxWidth only grows,
			// and the measured text rectangle is returned.
			RectangleRD rcMS = ms(strString, ebd.m_iFontSizeI);

			int requestedWidth = 4;
			if (legendBox.m_bShowCheckboxes)
			{
				requestedWidth += legendBox.m_MI_checkBoxWidth + legendBox.m_MI_checkBoxMarginHorizontal * 2 + 4;
			}

			if (legendBox.m_bShowIcons)
			{
				requestedWidth += legendBox.m_MI_IconWidth + 4;
			}

			requestedWidth += (int) rcMS.Width + 4;

			if (ebd.m_iMaxWidth < requestedWidth)
				ebd.m_iMaxWidth = requestedWidth;

			return rcMS;
		}

		/// <summary>
		/// Estimate axis dimensions.
		/// </summary>
		internal static void EstimateAxisDimensions(LightningChart.MeasureString ms,  String strString, EstimatedBlockDimensions ebd, ref bool bFirstDimensionRequest, ref int iAxisElementsCount)
		{
			// Counts one more axis label, raises ebd.m_iMaxHeight to the measured text width when
			// that is larger, and sets bFirstDimensionRequest to true.
			iAxisElementsCount++;

			RectangleRD rcMS = ms(strString,  ebd.m_iFontSizeAxis);
			
			if (rcMS.Width > ebd.m_iMaxHeight)
				ebd.m_iMaxHeight = (int) rcMS.Width;
			
			bFirstDimensionRequest = true;
		}

		/// <summary>
		/// Set margins related to legendbox properties.
		/// </summary>
		internal void SetMarginsToRelateToLegendBox(int legendBoxWidth, int legendBoxHeight, LegendBoxBase legendBox)
		{
			// Starts from the constant margins. For a visible legend box, the margin on the box's
			// side is replaced by the box size; corner positions set one horizontal and one
			// vertical margin, center positions set one. Example: TopRight with a 120x40 box gives
			// right 120 and top 40, with left and bottom taken from m_rcfConstMargin.
			m_iMarginLeft = (int) m_rcfConstMargin.Left;
			m_iMarginTop = (int) m_rcfConstMargin.Top;
			m_iMarginRight = (int) m_rcfConstMargin.Right;
			m_iMarginBottom = (int) m_rcfConstMargin.Bottom; 

			if (legendBox.m_bVisible)
			{
				switch (legendBox.m_position)
				{
					case LegendBoxPosition.TopLeft:		
						m_iMarginLeft = legendBoxWidth;
						m_iMarginTop = legendBoxHeight;
						break;
					case LegendBoxPosition.TopCenter:	
						m_iMarginTop = legendBoxHeight;
						break;
					case LegendBoxPosition.TopRight:	
						m_iMarginRight = legendBoxWidth;
						m_iMarginTop = legendBoxHeight;
						break;
					case LegendBoxPosition.BottomLeft:	
						m_iMarginLeft = legendBoxWidth;
						m_iMarginBottom = legendBoxHeight;
						break;
					case LegendBoxPosition.BottomCenter:
						m_iMarginBottom = legendBoxHeight;
						break;
					case LegendBoxPosition.BottomRight:	
						m_iMarginRight = legendBoxWidth;
						m_iMarginBottom = legendBoxHeight;
						break;
					case LegendBoxPosition.LeftCenter:	
						m_iMarginLeft = legendBoxWidth;
						break;
					case LegendBoxPosition.RightCenter:	
						m_iMarginRight = legendBoxWidth;
						break;
					case LegendBoxPosition.GraphTopLeft:
					case LegendBoxPosition.GraphTopCenter:
					case LegendBoxPosition.GraphTopRight:
						m_iMarginTop = legendBoxHeight;
						break;
					case LegendBoxPosition.GraphBottomLeft:
					case LegendBoxPosition.GraphBottomCenter:
					case LegendBoxPosition.GraphBottomRight:
						m_iMarginBottom = legendBoxHeight;
						break;
					case LegendBoxPosition.GraphLeftMarginCenter:
						m_iMarginLeft = legendBoxWidth;
						break;
					case LegendBoxPosition.GraphRightMarginCenter:
						m_iMarginRight = legendBoxWidth;
						break;
				}
			}

			// m_margins is set from the fields before HandleMarginsChanged runs. With auto sizing
			// off, that call resets m_margins from the constant margins again.
			m_margins = new Padding(m_iMarginLeft, m_iMarginTop, m_iMarginRight, m_iMarginBottom);
			HandleMarginsChanged();
		}

		/// <summary>
		/// Margins.
		/// </summary>
		[Category("Chart")]
		[Description("Margins between control's edges and for example graph area borders in DIPs. If using ViewXY AxisLayout.AutoAdjustMargins must be disabled this to apply.")]		
		public Padding Margins
		{
			get
			{
				// Converts device pixels to DIPs by dividing by the DPI factor and truncating. At
				// a factor of 1.5, a stored left of 120 reads back as 80.
				float xf = DpiHelper.DpiXFactor;
				float yf = DpiHelper.DpiYFactor;
				
				return new Padding(
					(int) (m_iMarginLeft / xf), 
					(int) (m_iMarginTop / yf),
					(int) (m_iMarginRight / xf),
					(int) (m_iMarginBottom / yf)); 
			}
			set
			{
				// Converts DIPs to pixels with truncation. At a factor of 1.5, a left of 81
				// becomes (int)121.5 = 121, which reads back as (int)80.67 = 80.
				float xf = DpiHelper.DpiXFactor;
				float yf = DpiHelper.DpiYFactor;
				
				m_iMarginLeft = (int)(value.Left * xf);
				m_iMarginRight = (int) (value.Right * xf);
				m_iMarginTop = (int) (value.Top * yf);
				m_iMarginBottom = (int) (value.Bottom * yf);
				
				// Negative values are clamped to zero on each side separately.
				if (m_iMarginLeft < 0)
				{
					m_iMarginLeft = 0;
				}
				
				if (m_iMarginRight < 0)
				{
					m_iMarginRight = 0;
				}
				
				if (m_iMarginTop < 0)
				{
					m_iMarginTop = 0;
				}
				
				if (m_iMarginBottom < 0)
				{
					m_iMarginBottom = 0;
				}				

				m_rcfConstMargin = new RectangleRD(m_iMarginLeft, m_iMarginTop, m_iMarginRight - m_iMarginLeft, m_iMarginBottom - m_iMarginTop);
				
				m_margins = new Padding(m_iMarginLeft, m_iMarginTop, m_iMarginRight, m_iMarginBottom);

				// Only after the control exists: the translation matrix is refreshed and the
				// control's minimum size is set to the summed margins. With the default margins
				// that is 80 + 30 by 30 + 60 = 110x90 pixels.
				if(m_view3D.IsControlCreated(false))
				{
					m_view3D.SetTranslationMatrix();
					((Control)(m_view3D)).MinimumSize = new Size(m_iMarginLeft + m_iMarginRight, m_iMarginTop + m_iMarginBottom);
				}

				// Layout is recomputed from the new margins before the repaint is requested.
				HandleMarginsChanged();
				Invalidate(this, this, 512u, "");
			}
		}

		/// <summary>
		/// Count of created views.
		/// </summary>
		private static int m_iViewItemsCount = 0;
	}

}
