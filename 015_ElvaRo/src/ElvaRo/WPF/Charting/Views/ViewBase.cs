/*
 * Serves as the abstract base for every chart view. It keeps the margins in device pixels and
 * derives the graph area and its centre from the view size. It draws the border along the graph
 * area's edge and routes each pointer-device event (move, button down, button up, click,
 * double-click, wheel) through virtual hooks that the concrete views override. After a hook has
 * run, HandleDeviceEvent reconciles three things: the item under the device (mibMouseOn), the item
 * that was under it before, and the selected item. It does this by setting states to idle,
 * invoking item events, freeing draw data, choosing the cursor and raising one property change.
 * The file also holds the shared helpers for scroll bars, legend measurement, annotation
 * reordering and draw-data release.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.WPF.Charting.SeriesRound;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views.ViewPie3D;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using System.Diagnostics;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting.Views
{
    /// <summary>
    /// View base class.
    /// </summary>
    [Serializable]
    [Description("View base class.")]
    public abstract class ViewBase : ChartNode, IDDContainer
    {
        /// <summary>
        /// The delegate to use for handlers that receive the Margins changed event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the Margins changed event.")]
        public delegate void MarginsChangedEventHandler(object sender, MarginsChangedEventArgs e);

        /// <summary>
        /// Default margins: 80 left, 30 top, 30 right and 60 bottom. They seed m_margins, the
        /// current integer margins and the "old" integer margins, so a new view reports no margin
        /// change until one of them is set.
        /// </summary>
        protected static Thickness cMargins = new Thickness(80, 30, 30, 60);

        /// <summary>
        /// Counter shared by every view in the process. Each constructor takes its current value as
        /// m_iViewID and then increments it, so the first view built gets 0, the next gets 1, and
        /// so on across all charts.
        /// </summary>
        private static int m_iViewItemsCount = 0;
        /// <summary>
        /// Margins that CalcMarginEffects uses to build graphArea. The Margins setter and
        /// AssignNewTopMargin write it; HandleMarginsChanged overwrites it from m_rectangleMargins
        /// unless auto sizing is on.
        /// </summary>
        internal Thickness m_margins = cMargins;
        /// <summary>
        /// Current margins in device pixels, as the Margins setter leaves them after DPI scaling
        /// and clamping to zero.
        /// </summary>
        internal int m_iMarginLeft = (int)cMargins.Left;
        internal int m_iMarginRight = (int)cMargins.Right;
        internal int m_iMarginTop = (int)cMargins.Top;
        internal int m_iMarginBottom = (int)cMargins.Bottom;
        /// <summary>
        /// Margins last reported through MarginsChanged. OnMarginsChanged compares them with the
        /// current values to detect a change and then copies the current values into them.
        /// </summary>
        internal int m_iOldMarginLeft = (int)cMargins.Left;
        internal int m_iOldMarginRight = (int)cMargins.Right;
        internal int m_iOldMarginTop = (int)cMargins.Top;
        internal int m_iOldMarginBottom = (int)cMargins.Bottom;
        /// <summary>
        /// The CustomMessage getter reads only element 0, and its setter replaces the whole list
        /// with a single entry.
        /// </summary>
        internal List<string> m_customMessages = new List<string>();
        /// <summary>
        /// The size of view area
        /// </summary>
        [NonSerialized]
        private PointFloat h_iSizeOfViewArea = new PointFloat(0, 0);
        /// <summary>
        /// Stays -1 only until a constructor assigns the next value of m_iViewItemsCount.
        /// </summary>
        internal int m_iViewID = -1;
        /// <summary>
        /// for debugging purpose.
        /// </summary>
        internal string m_DebugString = "";
        /// <summary>
        /// Point of the last move seen by MoveOnSameCoordinate. ResetUserInteraction sets it to
        /// int.MinValue on both axes, so the next move never counts as "same place".
        /// </summary>
        internal PointInt m_pnLastMouseMove = new PointInt(-1, -1);
        internal PointInt m_pnPrevMouseMove = new PointInt(-1, -1);
        /// <summary>
        /// Holder whose Item is the object currently under the device. Hooks set Item when they
        /// claim an event, and HandleDeviceEvent clears it before each dispatch. It is not
        /// serialized, so the deserialization callbacks and ClearUserInteractiveObjects recreate
        /// it.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveObjectInt mibMouseOn = new UserInteractiveObjectInt();
        /// <summary>
        /// Reset to false each time CustomMessage is assigned.
        /// </summary>
        internal bool m_chartMessageAdded;
        /// <summary>
        /// When true, HandleMarginsChanged keeps m_margins as it is instead of copying it from
        /// m_rectangleMargins.
        /// </summary>
        internal bool m_bAutoSizeMargins;
        /// <summary>
        /// Supplies the width, colour and rendering flags for RenderMarginBorder. Null means no
        /// border is drawn.
        /// </summary>
        internal ThinBorder m_tbMarginBorder;
        /// <summary>
        /// Draw data that a rendering engine reuses from frame to frame. RenderMarginBorder refills
        /// it by reference, and Dispose and FreeDrawData release it.
        /// </summary>
        [NonSerialized]
        private global::ElvaRo.RenderingEngine.DrawData h_rfMarginBorder;

        /// <summary>
        /// Area of the view inside the margins.
        /// </summary>
        [NonSerialized]
        internal RectangleRD graphArea;
        // Margin area less the zoom padding: the round views' zoom-to-fit centres on it.
        [NonSerialized] internal RectangleRD m_rectZoomPadArea;
        [NonSerialized]
        internal RectangleRD m_rectangleFullView;

        /// <summary>
        /// Centre of graphArea, recomputed by CalcMarginEffects whenever the graph area changes.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_pfCenterViewPoint;
        /// <summary>
        /// Margins stored as a rectangle: left, top, right and bottom.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectangleMargins;
        /// <summary>
        /// Flags for cached values. FreeAllCachedValues ORs All into it; the views read it back.
        /// </summary>
        [NonSerialized]
        internal CachedValueFlags m_cachedValues;
        /// <summary>
        /// FreeDrawData passes whether this equals ApplicationClosing on to FreeDrawDataImpl.
        /// </summary>
        [NonSerialized]
        internal DisposeState m_disposeState;
        /// <summary>
        /// Device position when a button went down, recorded by the base DeviceButtonDown from
        /// m_Chart.rjped.
        /// </summary>
        internal PointInt m_pnMouseDownCoord;
        /// <summary>
        /// Device position of the last click, recorded by the base DeviceButtonClicked from the
        /// chart's rjped.
        /// </summary>
        internal PointInt m_pnMouseClickedCoord;
        /// <summary>
        /// Number of consecutive moves that arrived at the same point. MoveOnSameCoordinate counts
        /// them and resets the count to zero on any different point.
        /// </summary>
        internal int m_iCountOfOnMouseMoveCoordOnSameLocation;

        /// <summary>
        /// Item that the device was over before the current event.
        /// </summary>
        [NonSerialized]
        internal object m_mibMouseOnPrevious;

        /// <summary>
        /// Item that claimed the last button down, click or double-click. Each of those events sets
        /// it to null when its hook reports the event as not handled.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveObject m_mibSelected;

        /// <summary>
        /// Snapshot of m_mibSelected taken just before each button-down, click and double-click
        /// hook runs, so the hooks can compare the old selection with the new one.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveObject m_mibSelectedPrevious;

        /// <summary>
        /// Set on every device event from PositionOverGraph, before any hook runs, so the hooks can
        /// read it.
        /// </summary>
        protected bool m_bUserInteractiveDeviceIsOverGraph;

        /// <summary>
        /// Disposed and recreated by ClearUserInteractiveObjects and disposed in Dispose. The
        /// initial capacity is 50.
        /// </summary>
        [NonSerialized]
        internal List<BatchTextDrawItem> m_listGraphSurfaces = new List<BatchTextDrawItem>(50);

        /// <summary>
        /// Raised only by OnMarginsChanged, and only when at least one margin differs from the last
        /// reported value. The backing field is not serialized, so subscribers are not carried
        /// through serialization.
        /// </summary>
        [Category("Chart")]
        [Description("Margins changed.")]
        [field: NonSerialized]
        public event MarginsChangedEventHandler MarginsChanged;

        /// <summary>
        /// Both constructors take a unique sequence ID and start with a fresh holder and surface
        /// list from ClearUserInteractiveObjects. This one passes no owner to the base class.
        /// </summary>
        protected ViewBase()
        {
            m_iViewID = m_iViewItemsCount++;
            ClearUserInteractiveObjects();
        }

        /// <summary>
        /// Passes the owning chart to ChartNode. OwnerChart and every m_Chart access in this class
        /// depend on the owner being set.
        /// </summary>
        public ViewBase(LightningChart owner) : base(owner)
        {
            m_iViewID = m_iViewItemsCount++;
            ClearUserInteractiveObjects();
        }

        /// <summary>
        /// Managed members are disposed only when disposing is true. The references are nulled in
        /// both cases, so a repeated call finds nulls and skips the disposal, and the base class is
        /// disposed last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mibMouseOn != null)
                {
                    mibMouseOn.Dispose();
                }
                if (m_listGraphSurfaces != null)
                {
                    m_listGraphSurfaces.DisposeAllAndClear();
                }
                if (m_tbMarginBorder != null)
                {
                    m_tbMarginBorder.Dispose();
                }
                if (h_rfMarginBorder != null)
                {
                    h_rfMarginBorder.Dispose();
                }
            }
            // Nulled whether or not disposing is true, so a view that has been finalized holds no
            // interaction items or draw data.
            m_tbMarginBorder = null;
            m_listGraphSurfaces = null;
            m_mibSelected = null;
            m_mibSelectedPrevious = null;
            mibMouseOn = null;
            m_mibMouseOnPrevious = null;
            h_rfMarginBorder = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Raises MarginsChanged only if an integer margin differs from the last reported one, then
        /// records the current values as reported. Example: left goes from 80 to 100, so the event
        /// carries OldMarginLeft 80 and NewMarginLeft 100; a second call with no change in between
        /// does nothing.
        /// </summary>
        internal void OnMarginsChanged()
        {
            if (m_iOldMarginLeft != m_iMarginLeft ||
                m_iOldMarginTop != m_iMarginTop ||
                m_iOldMarginRight != m_iMarginRight ||
                m_iOldMarginBottom != m_iMarginBottom)
            {
                // The old values below are updated even when nobody is subscribed, so a handler
                // added later is not sent a stale change.
                if (MarginsChanged != null)
                {
                    MarginsChangedEventArgs _marginsChangedEventArgs = new MarginsChangedEventArgs {NewMarginLeft = m_iMarginLeft, OldMarginLeft = m_iOldMarginLeft, NewMarginTop = m_iMarginTop, OldMarginTop = m_iOldMarginTop, NewMarginBottom = m_iMarginBottom, OldMarginBottom = m_iOldMarginBottom, NewMarginRight = m_iMarginRight, OldMarginRight = m_iOldMarginRight};
                    MarginsChanged(this, _marginsChangedEventArgs);
                }
                m_iOldMarginLeft = m_iMarginLeft;
                m_iOldMarginTop = m_iMarginTop;
                m_iOldMarginRight = m_iMarginRight;
                m_iOldMarginBottom = m_iMarginBottom;

                // Reached only after a real change, so the scroll bars release their render
                // resources once per change rather than on every call.
                RecalculateScrollBars();
            }
        }

        /// <summary>
        /// Makes every horizontal and vertical scroll bar of the owning chart release its render
        /// resources. m_Chart must be set, because it is dereferenced without a check.
        /// </summary>
        internal void RecalculateScrollBars()
        {
            foreach (HorizontalScrollBar horizontalScrollBar in m_Chart.HorizontalScrollBars)
            {
                horizontalScrollBar.ReleaseRenderResources();
            }
            foreach (VerticalScrollBar verticalScrollBar in m_Chart.VerticalScrollBars)
            {
                verticalScrollBar.ReleaseRenderResources();
            }
        }

        /// <summary>
        /// Recomputes graphArea and the centre from the current m_margins. Unlike
        /// HandleMarginsChanged, it neither frees series or axis draw data nor copies
        /// m_rectangleMargins.
        /// </summary>
        internal void UpdateMarginEffects()
        {
            CalcMarginEffects();
        }

        /// <summary>
        /// Order matters. Series and axis draw data are freed first, then the
        /// margins are copied from m_rectangleMargins unless auto sizing is on. The graph area is
        /// recalculated last so it uses the final margins.
        /// </summary>
        protected virtual void HandleMarginsChanged()
        {
            // false is the engineChanged argument: the series draw data is freed for a layout
            // change, not because the rendering engine was replaced.
            FreeAllSeriesDrawData(false);
            FreeAxesDrawData();
            if (!m_bAutoSizeMargins)
            {
                m_margins = new Thickness(m_rectangleMargins.Left, m_rectangleMargins.Top, m_rectangleMargins.Right, m_rectangleMargins.Bottom);
            }
            CalcMarginEffects();
        }

        /// <summary>
        /// Draws a frame m_tbMarginBorder.m_iWidth pixels wide just inside the edges of graphArea.
        /// It draws only when the border's IsRenderBehindSeriesEnabled() result equals bOnTop, so a
        /// caller that renders once with each value of bOnTop gets the border exactly once, in one
        /// of the two passes.
        /// </summary>
        internal void RenderMarginBorder(IRenderingEngine renderingEngine, bool bOnTop = false)
        {
            if (m_tbMarginBorder == null)
            {
                return;
            }
            if (!m_tbMarginBorder.IsRendered() || m_tbMarginBorder.IsRenderBehindSeriesEnabled() != bOnTop)
            {
                return;
            }

            // The inner rectangle is inset by the border width on each side. Example: graphArea
            // from (80,30) to (500,400) with width 2 gives an inner rectangle from (82,32) to
            // (498,398); the frame is the band between the two rectangles.
            float left = graphArea.Left;
            float right = graphArea.Right;
            float top = graphArea.Top;
            float bottom = graphArea.Bottom;
            float width = m_tbMarginBorder.m_iWidth;
            float innerLeft = left + width;
            float innerRight = right - width;
            float innerTop = top + width;
            float innerBottom = bottom - width;

            if (renderingEngine != null)
            {
                // The points alternate between an inner corner and the matching outer corner,
                // going top-left, top-right, bottom-right, bottom-left and back to top-left. That
                // gives 10 points, which a triangle strip turns into 8 triangles covering the four
                // sides.
                PointFloat[] stripPoints = new PointFloat[]
                {
                    new PointFloat(innerLeft, innerTop), new PointFloat(left, top),
                    new PointFloat(innerRight, innerTop), new PointFloat(right, top),
                    new PointFloat(innerRight, innerBottom), new PointFloat(right, bottom),
                    new PointFloat(innerLeft, innerBottom), new PointFloat(left, bottom),
                    new PointFloat(innerLeft, innerTop), new PointFloat(left, top)
                };
                // The cached h_rfMarginBorder is passed by reference, so the engine fills it on
                // each call and it stays alive for reuse until FreeDrawData or Dispose releases
                // it.
                renderingEngine.MakeTriangleStripDrawData(ref h_rfMarginBorder, stripPoints.ToRenderingType(), m_tbMarginBorder.m_Color.ToArgb());
                renderingEngine.DrawWithDrawData(h_rfMarginBorder);
                return;
            }

            // Path used when no engine is passed: the same frame is built as a triangle list
            // through the chart's m_rd. The list has 24 points, that is 8 triangles, two per side.
            if (m_Chart != null && m_Chart.m_rd != null)
            {
                // These draw data are temporary: they are built, drawn and disposed within this
                // call, unlike the cached h_rfMarginBorder.
                global::ElvaRo.RenderingEngine.DrawData triangles = null;
                PointFloat[] trianglePoints = new PointFloat[]
                {
                    new PointFloat(innerLeft, innerTop), new PointFloat(left, top), new PointFloat(innerRight, innerTop),
                    new PointFloat(left, top), new PointFloat(right, top), new PointFloat(innerRight, innerTop),
                    new PointFloat(innerRight, innerTop), new PointFloat(right, top), new PointFloat(innerRight, innerBottom),
                    new PointFloat(right, top), new PointFloat(right, bottom), new PointFloat(innerRight, innerBottom),
                    new PointFloat(innerRight, innerBottom), new PointFloat(right, bottom), new PointFloat(innerLeft, innerBottom),
                    new PointFloat(right, bottom), new PointFloat(left, bottom), new PointFloat(innerLeft, innerBottom),
                    new PointFloat(innerLeft, innerBottom), new PointFloat(left, bottom), new PointFloat(innerLeft, innerTop),
                    new PointFloat(left, bottom), new PointFloat(left, top), new PointFloat(innerLeft, innerTop)
                };
                m_Chart.m_rd.MakeTriangleListDrawData(ref triangles, trianglePoints.ToRenderingType(), m_tbMarginBorder.m_Color.ToArgb());
                m_Chart.m_rd.DrawWithDrawData(triangles);
                triangles.Dispose();
            }
        }

        /// <summary>
        /// Runs after deserialization. It recreates the members marked NonSerialized that
        /// interaction and layout code use without null checks. The sizes and rectangles start
        /// empty until SetViewSize and CalcMarginEffects run again.
        /// </summary>
        [OnDeserialized()]
        private void mtdOnDeserialized(StreamingContext Context)
        {
            mibMouseOn = new UserInteractiveObjectInt();
            m_listGraphSurfaces = new List<BatchTextDrawItem>(50);
            h_iSizeOfViewArea = new PointFloat(0, 0);
            graphArea = new RectangleRD();
            m_rectangleFullView = new RectangleRD();
            m_pfCenterViewPoint = new ElvaRo.RenderingDefinitions.PointFloat();
        }

        /// <summary>
        /// Runs before fields are populated. ClearUserInteractiveObjects skips disposal for the
        /// still-null holder and list and creates new ones. mtdOnDeserialized then replaces them
        /// once more after the fields are filled.
        /// </summary>
        [OnDeserializing()]
        internal void OnDeserializing(StreamingContext Context)
        {
            ClearUserInteractiveObjects();
        }

        /// <summary>
        /// Explicit interface member that forwards to the virtual FreeDrawData, so the views'
        /// overrides also run when the view is freed through IDDContainer.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            FreeDrawData();
        }

        /// <summary>
        /// The base answers false. Views override it to tell whether the device position lies over
        /// their graph, and HandleDeviceEvent stores the answer in
        /// m_bUserInteractiveDeviceIsOverGraph on every event.
        /// </summary>
        protected virtual bool PositionOverGraph(CoordXY coord)
        {
            return false;
        }

        [Browsable(false)]
        public LightningChart OwnerChart
        {
            get { return m_Chart; }
        }

        /// <summary>
        /// Read-only access to the size stored by SetViewSize. DebuggerStepThrough makes the
        /// debugger step over this getter.
        /// </summary>
        internal PointFloat m_pfViewArea
        {
            [DebuggerStepThrough]
            get { return h_iSizeOfViewArea; }
        }

        /// <summary>
        /// graphArea starts at the left and top margins; its width is the view width minus left and
        /// right margins, and its height the view height minus top and bottom. Example: an 800x600
        /// view with margins 80,30,30,60 gives a rectangle at (80,30) of 690x510. If the margins
        /// exceed the view size, width or height comes out negative, since nothing here clamps
        /// them.
        /// </summary>
        protected virtual void CalcMarginEffects()
        {
            graphArea = new RectangleRD((float)m_margins.Left, (float)m_margins.Top,
                                        (float)(m_pfViewArea.X - m_margins.Right - m_margins.Left),
                                        (float)(m_pfViewArea.Y - m_margins.Bottom - m_margins.Top));
            // The centre is half of SizeToPF(graphArea) added to LTC(graphArea), and it is
            // recomputed together with graphArea.
            m_pfCenterViewPoint = global::ElvaRo.Common.InternalExtensions.InternalExtensions.SizeToPF(graphArea)/2 + global::ElvaRo.Common.InternalExtensions.InternalExtensions.LTC(graphArea);
        }

        /// <summary>
        /// The base view has no data cursor. HandleDataCursor(null) then returns false, so moves
        /// never force a refresh for a data cursor unless a view overrides this.
        /// </summary>
        internal virtual DataCursor.DataCursor GetActiveDataCursor()
        {
            return null;
        }

        /// <summary>
        /// True only for a visible data cursor that is not tracking in real time. On a move, true
        /// forces a refresh, and for ViewXY it also sets m_bDataCursorChanged.
        /// </summary>
        internal virtual bool HandleDataCursor(DataCursor.DataCursor dataCursor)
        {
            return dataCursor != null && dataCursor.m_bVisible && !dataCursor.m_bRealtimeTracking;
        }

        /// <summary>
        /// Central dispatcher for device events. It increments the chart's update count, passes the
        /// event to the hook for its type, and decrements the count again. It then reconciles the
        /// previously and newly hovered items (idle state, events, cursor, draw data) and raises at
        /// most one refresh. It returns true when a hook handled the event.
        /// </summary>
        internal virtual bool HandleDeviceEvent(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // While the chart reference is valid and rbjac is not DeviceAvailable, the event is
            // ignored: false is returned before any hover or selection state changes.
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.rbjac != LightningChart.DeviceState.DeviceAvailable)
            {
                return false;
            }

            // Becomes true once a hook reports the event as handled. It selects the reconciliation
            // branch below and is the return value.
            bool same = false;
            if (this.m_Chart == null)
            {
                return same;
            }
            // Collects the reasons to redraw. It starts from the view's NeedsRefreshOnDeviceEvent
            // answer, which is false in the base class.
            bool bMouseOnChanged = NeedsRefreshOnDeviceEvent();
            // Captured before dispatch, because the hooks overwrite mibMouseOn.Item.
            m_mibMouseOnPrevious = mibMouseOn.Item;
            // The counter is raised for the whole dispatch and lowered after it under the same
            // lock. Every path from here reaches that decrement without returning. The final
            // refresh needs the count to be zero or less, so an update already running on the
            // chart suppresses the refresh unless m_bUpdatePending is set.
            lock (m_Chart.m_updateLock)
            {
                m_Chart.m_iUpdateCount++;
            }
            // On a move, the hovered item is dropped so the hooks can detect what is under the
            // device now. An item in the middle of a drag, resize, rotate or one of the selecting
            // states keeps the slot, so it stays the target even if the pointer leaves it. An item
            // that is not a UserInteractiveObject is always dropped.
            if (mibMouseOn.Item != null && eventType == UserInteractiveDeviceEventType.Moved)
            {
                UserInteractiveObject oMib = mibMouseOn.Item as UserInteractiveObject;
                if (oMib != null)
                {
                    if (oMib.m_interactionState != UserInteractiveObject.InteractionState.Drag &&
                        oMib.m_interactionState != UserInteractiveObject.InteractionState.Resize &&
                        oMib.m_interactionState != UserInteractiveObject.InteractionState.Rotate &&
                        oMib.m_interactionState != UserInteractiveObject.InteractionState.Selecting &&
                        oMib.m_interactionState != UserInteractiveObject.InteractionState.ContextMenuSelecting &&
                        oMib.m_interactionState != UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting)
                        mibMouseOn.Item = null;
                }
                else
                {
                    mibMouseOn.Item = null;
                }
            }

            // Computed before dispatch, so the hooks see the current answer.
            m_bUserInteractiveDeviceIsOverGraph = PositionOverGraph(eventArguments.Position);

            // The previous item as a UserInteractiveObject; for other types, such as MapItem, it
            // is null.
            UserInteractiveObject mibMouseOnOld = m_mibMouseOnPrevious as UserInteractiveObject;
            UserInteractiveObject mibMouseOnNew = null;
            // Starts true. Only a ButtonUp that finishes a ViewXY zoom or pan changes it. It is
            // used at the end when nothing interactive is hovered.
            bool bIsOutsideGraphArea = true;

            if (eventType == UserInteractiveDeviceEventType.Moved)
            {
                // Move handled: an idle hovered item clears m_mibMouseOnPrevious. mibMouseOnOld
                // was captured earlier, so only the later MapItem comparison and the subclasses
                // see that change.
                if (UserInteractiveDeviceMoved(eventArguments, eventType, chart))
                {
                    same = true;
                    if (mibMouseOn.Item is UserInteractiveObject)
                    {
                        UserInteractiveObject oMib = mibMouseOn.Item as UserInteractiveObject;
                        if (oMib.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mibMouseOnPrevious = null;
                        }
                        oMib.SetProperCursor();
                        if (oMib.m_bCurrentStateChanged)
                        {
                            bMouseOnChanged = true;
                        }
                    }
                }
                // While a rectangle zoom is being drawn in ViewXY, rjsev is OR'ed into the redraw
                // flag on every move.
                if (m_Chart.m_chartType == ActiveView.ViewXY &&
                    m_Chart.m_viewXY.ZoomPanStateInternal == View2D.ZoomPanState.RectangleZooming)
                {
                    bMouseOnChanged |= m_Chart.m_viewXY.rjsev;
                }
                // A visible data cursor that is not tracking in real time always forces a redraw
                // on a move.
                if (HandleDataCursor(GetActiveDataCursor()))
                {
                    bMouseOnChanged = true;
                    ViewXY.ViewXY viewXY = this as ViewXY.ViewXY;
                    if (viewXY != null)
                    {
                        viewXY.m_bDataCursorChanged = true;
                    }
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonDown)
            {
                // Button down: the hooks start from an empty hovered slot, and the old selection
                // is kept for comparison.
                mibMouseOn.Item = null;
                m_mibSelectedPrevious = m_mibSelected;

                if (DeviceButtonDown(eventArguments, eventType, chart))
                {
                    same = true;
                    // Handled, but no object claimed the press: the old selection is set to idle,
                    // an annotation also loses its m_bSelected flag, and the selection is cleared.
                    if (mibMouseOn.Item == null)
                    {
                        // "Unselect" if user didn't click any object
                        SetInteractiveObjectToIdle(m_mibSelected);
                        if (m_mibSelected is AnnotationBase)
                        {
                            (m_mibSelected as AnnotationBase).m_bSelected = false;
                        }
                        m_mibSelected = null;
                        if (m_Chart.m_chartType == ActiveView.ViewXY)
                        {
                            // Pressing empty space in ViewXY redraws when a zoom or pan is
                            // finishing and rjsev is set.
                            bMouseOnChanged |= m_Chart.m_viewXY.ZoomPanStateInternal == View2D.ZoomPanState.Finishing &&
                                               m_Chart.m_viewXY.rjsev;
                        }
                    }
                }
                else
                {
                    // Not handled: the selection is dropped without being set to idle.
                    m_mibSelected = null;
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                // Button up: the hovered slot is emptied so the release hooks can claim it again.
                mibMouseOn.Item = null;
                if (DeviceButtonUp(eventArguments, eventType, chart))
                {
                    same = true;
                }
                else
                {
                    m_mibSelected = null;
                }
                // For ViewXY, a finishing zoom or pan copies rjsev into both the redraw flag and
                // bIsOutsideGraphArea. The zoom-pan state then goes back to None on every release,
                // so no zoom or pan outlives the button.
                if (m_Chart.m_chartType == ActiveView.ViewXY)
                {
                    ViewXY.ViewXY viewXY = m_Chart.m_viewXY;
                    if (viewXY.ZoomPanStateInternal == View2D.ZoomPanState.Finishing)
                    {
                        bMouseOnChanged = viewXY.rjsev;
                        bIsOutsideGraphArea = bMouseOnChanged;
                    }
                    viewXY.ZoomPanStateInternal = View2D.ZoomPanState.None;
                }
                // Extra release step for views that override it; the base does nothing.
                DeviceButtonUpDoSomething();
                // After release, an idle item under the device and an idle item that was hovered
                // before both free their series, round-item or axis draw data, so they are rebuilt
                // without hover styling.
                if (mibMouseOn.Item is UserInteractiveObject)
                {
                    UserInteractiveObject oMib = mibMouseOn.Item as UserInteractiveObject;
                    if (oMib.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        FreeDrawDataIfSeriesOrRoundItem(oMib);
                    }
                }
                if (m_mibMouseOnPrevious != mibMouseOn.Item && m_mibMouseOnPrevious is UserInteractiveObject)
                {
                    UserInteractiveObject oMib = m_mibMouseOnPrevious as UserInteractiveObject;
                    if (oMib.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        FreeDrawDataIfSeriesOrRoundItem(oMib);
                    }
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
            {
                // Click: when a hook handles it, the selection moves to whatever claimed the
                // click, and that item receives the event arguments.
                mibMouseOn.Item = null;
                m_mibSelectedPrevious = m_mibSelected;

                if (DeviceButtonClicked(eventArguments, eventType, chart))
                {
                    if (m_mibSelected != mibMouseOn.Item)
                        m_mibSelected = mibMouseOn.Item as UserInteractiveObject;

                    if (m_mibSelected != null)
                        m_mibSelected.m_eviMouseEventArgs = eventArguments;

                    same = true;
                }
                else
                {
                    m_mibSelected = null;
                }
                DeviceButtonUpDoSomething();
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
            {
                // Double-click: same as a click, except the selection is always replaced by the
                // claimant, even when it is the current selection. The default hook is
                // DeviceButtonClicked, so the click position is recorded too.
                mibMouseOn.Item = null;
                m_mibSelectedPrevious = m_mibSelected;

                if (DeviceButtonDoubleClicked(eventArguments, eventType, chart))
                {
                    m_mibSelected = mibMouseOn.Item as UserInteractiveObject;

                    if (m_mibSelected != null)
                        m_mibSelected.m_eviMouseEventArgs = eventArguments;

                    same = true;
                }
                else
                {
                    m_mibSelected = null;
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
            {
                // A handled wheel step always requests a redraw.
                mibMouseOn.Item = null;
                if (WheelScrolled(eventArguments, chart))
                {
                    same = true;
                    bMouseOnChanged = true;
                }
            }

            lock (m_Chart.m_updateLock)
            {
                // Matches the increment made before dispatch.
                m_Chart.m_iUpdateCount--;
            }

            if (same)
            {
                // A legend box with a pending title or checkbox change short-circuits the rest of
                // the method. It refreshes on any non-move event, or on a move that changed
                // something, copies the legend's m_bMouseEventHandled into Handled, and returns
                // true.
                if (HandleLegend(mibMouseOn.Item, eventType, eventArguments))
                {
                    if (bMouseOnChanged || eventType != UserInteractiveDeviceEventType.Moved)
                    {
                        OnPropertyChanged(this, this, 0, "");
                    }
                    if (mibMouseOn.Item is LegendBoxBase)
                    {
                        LegendBoxBase lb = mibMouseOn.Item as LegendBoxBase;
                        eventArguments.Handled = lb.m_bMouseEventHandled;
                    }
                    return true;
                }

                // A different item is now hovered: the old one contributes its state change, is
                // forced to idle, has its event invoked and frees its draw data, so it stops
                // drawing as hovered.
                mibMouseOnNew = mibMouseOn.Item as UserInteractiveObject;
                if (mibMouseOnNew != null)
                {
                    if (mibMouseOnOld != null)
                    {
                        if (mibMouseOnOld != mibMouseOnNew)
                        {
                            bMouseOnChanged |= mibMouseOnOld.m_bCurrentStateChanged;

                            if (mibMouseOnOld.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                SetInteractiveObjectToIdle(mibMouseOnOld);
                                // SetInteractiveObjectToIdle has just saved the old state; this
                                // line overwrites that saved state with IdleOver.
                                mibMouseOnOld.m_eSavedInteractionState = UserInteractiveObject.InteractionState.IdleOver;
                            }
                            mibMouseOnOld.InvokeEvent();
                            FreeDrawDataIfSeriesOrRoundItem(mibMouseOnOld);
                        }
                    }

                    // When InvokeEvent returns false for an annotation that is resizing or
                    // rotating, a ButtonDown also calls InvokeMouseDown directly.
                    if (!mibMouseOnNew.InvokeEvent() && mibMouseOnNew is AnnotationBase)
                    {
                        AnnotationBase annotation = mibMouseOnNew as AnnotationBase;
                        if (annotation != null && (annotation.m_interactionState == UserInteractiveObject.InteractionState.Resize ||
                                                   annotation.m_interactionState == UserInteractiveObject.InteractionState.Rotate))
                        {
                            if (eventType == UserInteractiveDeviceEventType.ButtonDown)
                            {
                                annotation.InvokeMouseDown();
                            }
                        }
                    }
                    // The new item sets its cursor. Its draw data is freed only if something
                    // requested a redraw, so unchanged hovering causes no rebuild.
                    mibMouseOnNew.SetProperCursor();
                    bMouseOnChanged |= mibMouseOnNew.m_bCurrentStateChanged;
                    if (bMouseOnChanged)
                    {
                        FreeDrawDataIfSeriesOrRoundItem(mibMouseOnNew);
                    }
                }
                else if (mibMouseOn.Item is MapItem)
                {
                    // For map items, a redraw is needed only when the hovered map item differs
                    // from the previous one.
                    bMouseOnChanged |= mibMouseOn.Item != m_mibMouseOnPrevious;
                }
                else
                {
                    // Nothing interactive is hovered: the cursor is chosen from the selection or
                    // the view type. bIsOutsideGraphArea, true unless a finishing ViewXY zoom set
                    // it from rjsev, decides the redraw.
                    SetCursorForMouseOnNull(same, mibMouseOnNew);
                    bMouseOnChanged |= bIsOutsideGraphArea;
                }
            }
            else
            {
                // Unhandled event with an item hovered before: a legend box gets its chance first.
                // Otherwise a redraw is forced and the old item goes idle, except during a drag on
                // a move, or for an annotation on a non-move event, where its state is kept.
                if (mibMouseOnOld != null)
                {
                    if ( HandleLegend(mibMouseOnOld, eventType, eventArguments) ) {
                        SetInteractiveObjectToIdle(mibMouseOnOld);
                        mibMouseOnOld.SetProperCursor();
                        if (mibMouseOnOld is LegendBoxBase)
                        {
                            LegendBoxBase lb = mibMouseOnOld as LegendBoxBase;
                            eventArguments.Handled = lb.m_bMouseEventHandled;
                        }
                        OnPropertyChanged(this, this, 0, "");
                        return true;
                    }
                    bMouseOnChanged = true;
                    if (eventType == UserInteractiveDeviceEventType.Moved && mibMouseOnOld.m_interactionState != UserInteractiveObject.InteractionState.Drag)
                    {
                        SetInteractiveObjectToIdle(mibMouseOnOld);
                    }
                    else
                    if (!(mibMouseOnOld is AnnotationBase) && eventType != UserInteractiveDeviceEventType.Moved)
                    {
                        SetInteractiveObjectToIdle(mibMouseOnOld);
                    }
                    // Draw data are freed only when idling or the item itself changed its state.
                    if (mibMouseOnOld.m_bCurrentStateChanged)
                    {
                        FreeDrawDataIfSeriesOrRoundItem(mibMouseOnOld);
                    }
                    mibMouseOnOld.InvokeEvent();
                    mibMouseOnOld.SetProperCursor();
                }
                else
                    SetCursorForMouseOnNull(same, mibMouseOnNew);
            }
            // A pending redraw survives only while no update is running, that is with the update
            // count at zero or below.
            if ( bMouseOnChanged && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) ) {
                bMouseOnChanged = m_Chart.m_iUpdateCount == 0 ||
                                m_Chart.m_iUpdateCount <= 0;
            }

            // A chart with m_bUpdatePending also refreshes here, even when this event changed
            // nothing.
            if (bMouseOnChanged || (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_bUpdatePending))
            {
                OnPropertyChanged(this, this, 0, "");
            }
            return same;
        }

        /// <summary>
        /// Empty hook, called after button-up and click handling.
        /// </summary>
        internal virtual void DeviceButtonUpDoSomething()
        {
        }

        /// <summary>
        /// Only for a LegendBoxBase. A title-state change is raised in preference to a
        /// checkbox-state change, and the method returns true as soon as it has raised one. Any
        /// other object returns false.
        /// </summary>
        private bool HandleLegend(object mibDevice, UserInteractiveDeviceEventType eventType, UserInteractiveDeviceEventArgs eventArguments)
        {
            if (mibDevice is LegendBoxBase)
            {
                LegendBoxBase lb = mibDevice as LegendBoxBase;
                if (lb.m_seriesTitleMouseStateChanged != null)
                {
                    lb.RaiseSeriesTitleEvent(eventType, eventArguments);
                    return true;

                }
                if (lb.m_seriesVisibleStateChanged != null)
                {
                    lb.RaiseCheckBoxStateChanged();
                    return true;

                }
            }
            return false;
        }

        /// <summary>
        /// Picks the cursor when no interactive item is hovered. The checks run in order: a hovered
        /// item with a handled event, then the selection, then the cursor rules of the view type.
        /// The first branch that applies decides.
        /// </summary>
        private void SetCursorForMouseOnNull(bool same, UserInteractiveObject mibMouseOnNew)
        {
            if (mibMouseOnNew != null & same)
            {
                // A selected XY series over an axis other than its own shows DragDrop only if that
                // axis accepts series drops, is in SeriesOver state and the series may be dragged.
                // Otherwise a selection being dragged or selected shows No, and anything else
                // shows Default.
                if (m_mibSelected is SeriesBaseXY)
                {
                    SeriesBaseXY seriesBaseXY = m_mibSelected as SeriesBaseXY;
                    if (mibMouseOnNew is AxisY)
                    {
                        AxisY axisY = mibMouseOnNew as AxisY;
                        if (axisY != seriesBaseXY.m_axisY && axisY.m_bAllowSeriesDragDrop &&
                            axisY.m_eDragDropState == AxisXYBase.DragDropState.SeriesOver &&
                            seriesBaseXY.m_bDisableDragging == false)
                        {
                            SetChartCursor(MouseCursors.DragDrop);
                        }
                        else if (m_mibSelected.m_interactionState == UserInteractiveObject.InteractionState.Drag ||
                                 m_mibSelected.m_interactionState == UserInteractiveObject.InteractionState.Selecting)
                        {
                            SetChartCursor(MouseCursors.No);
                        }
                        else
                        {
                            SetChartCursor(MouseCursors.Default);
                        }
                    }
                    else if (mibMouseOnNew is AxisX)
                    {
                        AxisX axisX = mibMouseOnNew as AxisX;
                        if (axisX != seriesBaseXY.m_axisX && axisX.m_bAllowSeriesDragDrop &&
                            axisX.m_eDragDropState == AxisXYBase.DragDropState.SeriesOver &&
                            seriesBaseXY.m_bDisableDragging == false)
                        {
                            SetChartCursor(MouseCursors.DragDrop);
                        }
                        else if (m_mibSelected.m_interactionState == UserInteractiveObject.InteractionState.Drag ||
                                 m_mibSelected.m_interactionState == UserInteractiveObject.InteractionState.Selecting)
                        {
                            SetChartCursor(MouseCursors.No);
                        }
                        else
                        {
                            SetChartCursor(MouseCursors.Default);
                        }
                    }
                    else
                    {
                        mibMouseOnNew.SetProperCursor();
                    }
                }
                else
                {
                    mibMouseOnNew.SetProperCursor();
                }
            }
            else if (m_mibSelected != null)
            {
                // An idle selection gets the default cursor; a busy selection sets its own.
                if (m_mibSelected.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                    SetChartCursor(MouseCursors.Default);
                else
                {
                    m_mibSelected.SetProperCursor();
                }                
            }
            else if (this is ViewXY.ViewXY)
            {
                ViewXY.ViewXY viewXY = this as ViewXY.ViewXY;
                // Zoom counts as enabled when either the left or the right button action is Zoom.
                bool zoomEnabled = (viewXY.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom) ||
                                    (viewXY.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom);
                bool cursorSet = false;
                global::ElvaRo.Common.InternalEnums.ModKeys mouseBoundaries = OwnerChart.GetModifierKeys();
                // The zoom cursor is tried while a rectangle zoom is drawn, or when zoom is
                // enabled and nothing is hovered. The pan cursor is tried only if no zoom cursor
                // was set, panning is active and rjsfg is set. If neither applies and nothing is
                // hovered, the cursor falls back to Default.
                if (viewXY.ZoomPanStateInternal == View2D.ZoomPanState.RectangleZooming || (zoomEnabled && mibMouseOnNew == null))
                {
                    cursorSet = viewXY.SetZoomCursor(mouseBoundaries);
                }
                if (!cursorSet && viewXY.ZoomPanStateInternal == View2D.ZoomPanState.Panning && viewXY.rjsfg)
                {
                    cursorSet = viewXY.SetPanCursor(mouseBoundaries);
                }
                if (!cursorSet && mibMouseOnNew == null)
                    SetChartCursor(MouseCursors.Default);
            }
            else if (this is ViewRoundBase)
            {
                ViewRoundBase viewRound = this as ViewRoundBase;
                // Round views decide their cursor themselves from the hovered item.
                viewRound.UpdateCursor(mibMouseOnNew);
            }
            else if (this is View3D.View3D)
            {
                View3D.View3D view3D = this as View3D.View3D;
                // In 3D, a rotation in progress shows Rotate. Any of the four pan actions shows
                // Pan, and other actions show Cross when a zoom box style is set. An action with
                // neither leaves the cursor unchanged.
                if (view3D.m_bRotationInProgress)
                    SetChartCursor(MouseCursors.Rotate);
                else if (view3D.m_userInteractiveDeviceAction != UserInteractiveDeviceButtonAction3D.None)
                {    // Pan
                    if (view3D.m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.Pan ||
                        view3D.m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY ||
                        view3D.m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ ||
                        view3D.m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
                    {
                        SetChartCursor(MouseCursors.Pan);
                    }
                    else if (view3D.m_eZoomBoxStyle != global::ElvaRo.RenderingDefinitions.ZoomBoxStyle.None)
                    {
                        SetChartCursor(MouseCursors.Cross);
                    }
                }
                else
                    SetChartCursor(MouseCursors.Default);

            }
            else if (this is ViewPie3D.ViewPie3D)
            {
                ViewPie3D.ViewPie3D viewPie3D = this as ViewPie3D.ViewPie3D;

                // Pie 3D uses Rotate while rotating and Pan for any active action.
                if (viewPie3D.m_bRotationInProgress)
                    SetChartCursor(MouseCursors.Rotate);
                else if (viewPie3D.m_userInteractiveDeviceAction != UserInteractiveDeviceButtonAction3D.None)    // Pan
                    SetChartCursor(MouseCursors.Pan);
                else
                    SetChartCursor(MouseCursors.Default);
            }
            else
                SetChartCursor(MouseCursors.Default);
        }

        /// <summary>
        /// Assigns the chart cursor only when the chart reference is valid, the cursor actually
        /// differs and the chart options allow internal cursor changes. With that option off, a
        /// cursor set by the application is left alone.
        /// </summary>
        internal virtual void SetChartCursor(Cursor eCursors)
        {
            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) &&
                OwnerChart.Cursor != eCursors &&
                OwnerChart.m_chartOptions.m_bAllowInternalMouseCursorChange)
                OwnerChart.Cursor = eCursors;
        }
        /// <summary>
        /// The base view needs no extra refresh; it is the starting value of the redraw flag in
        /// HandleDeviceEvent.
        /// </summary>
        internal virtual bool NeedsRefreshOnDeviceEvent()
        {
            return false;
        }
        /// <summary>
        /// Frees the draw data of an XY series, a round series (through its RoundItemBase
        /// FreeDrawData) or an axis. Any other type, including null, is ignored.
        /// </summary>
        private static void FreeDrawDataIfSeriesOrRoundItem(UserInteractiveObject mibMouseOnNew)
        {
            if (mibMouseOnNew is SeriesBaseXY)
            {
                (mibMouseOnNew as SeriesBaseXY).FreeDrawData(false);
            }
            else if (mibMouseOnNew is SeriesBaseRound)
            {
                (mibMouseOnNew as RoundItemBase).FreeDrawData(false);
            }
            else if (mibMouseOnNew is AxisBase) {
                (mibMouseOnNew as AxisBase).FreeDrawData();
            }
        }
        /// <summary>
        /// The base view handles no moves. Views override this to run their hit testing for each
        /// Moved event.
        /// </summary>
        protected virtual bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            return false;
        }
        /// <summary>
        /// Counts consecutive moves at the same point. From the second repeat on, it restores the
        /// cursor stored by the effect timer and returns true. Example: three moves to (10,10)
        /// after a move elsewhere give counts 0, 1 and 2, so only the third returns true. A move to
        /// another point resets the count.
        /// </summary>
        protected bool MoveOnSameCoordinate(int iMouseX, int iMouseY)
        {
            bool restartTimer = false;
            if (iMouseX == m_pnLastMouseMove.X && iMouseY == m_pnLastMouseMove.Y)
            {
                m_iCountOfOnMouseMoveCoordOnSameLocation++;

                if (m_iCountOfOnMouseMoveCoordOnSameLocation >= 2)
                {
                    if (this.OwnerChart.m_cursorStoredByEffectTimer != null)
                        SetChartCursor(this.OwnerChart.m_cursorStoredByEffectTimer);
                    restartTimer = true;
                }
            }
            else
            {
                m_iCountOfOnMouseMoveCoordOnSameLocation = 0;
            }
            // The point is stored on every call, so the comparison is always against the
            // immediately preceding move.
            m_pnLastMouseMove.X = iMouseX;
            m_pnLastMouseMove.Y = iMouseY;
            return restartTimer;
        }

        /// <summary>
        /// The horizontal bar is tried before the vertical one, and the first bar that claims the
        /// move wins. A bar becomes the chart's active scroll bar only while its scroll box is
        /// being dragged.
        /// </summary>
        protected bool HandleDeviceMoveOnLegendBoxScrollBars(LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea)
        {
            if (legendBox.m_horizontalScrollBar != null &&
                HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, legendBox.m_horizontalScrollBar))
            {
                if (legendBox.m_horizontalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged)
                {
                    OwnerChart.m_activeScrollBar = legendBox.m_horizontalScrollBar;
                }
                return true;
            }
            if (legendBox.m_verticalScrollBar != null &&
                HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, legendBox.m_verticalScrollBar))
            {
                if (legendBox.m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged)
                {
                    OwnerChart.m_activeScrollBar = legendBox.m_verticalScrollBar;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Bars are tried from the end of the list to the start, skipping mibHandled, which was
        /// already processed. The first bar that claims the move stops the loop, and it becomes
        /// active only if its scroll box is dragged.
        /// </summary>
        protected virtual bool HandleHorizontalScrollBarsDeviceMove(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled)
        {
            if (this.m_Chart != null)
            {
                if (OwnerChart.m_listHorizontalScrollBars != null)
                {
                    int iCount = OwnerChart.m_listHorizontalScrollBars.Count;
                    var horizontalScrollBars = OwnerChart.m_listHorizontalScrollBars;
                    for (int i = iCount - 1; 0 <= i; i--)
                    {
                        HorizontalScrollBar horizontalScrollBar = horizontalScrollBars[i];
                        if (mibHandled != horizontalScrollBar && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, horizontalScrollBar))
                        {
                            if (horizontalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged)
                            {
                                OwnerChart.m_activeScrollBar = horizontalScrollBar;
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same as the horizontal variant, applied to the vertical scroll bars of the chart.
        /// </summary>
        protected virtual bool HandleVerticalScrollBarsDeviceMove(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled)
        {
            if (this.m_Chart != null)
            {
                if (OwnerChart.m_listVerticalScrollBars != null)
                {
                    int iCount = OwnerChart.m_listVerticalScrollBars.Count;
                    var verticalScrollBars = OwnerChart.m_listVerticalScrollBars;
                    for (int i = iCount - 1; i >= 0; i--)
                    {
                        VerticalScrollBar verticalScrollBar = verticalScrollBars[i];
                        if (mibHandled != verticalScrollBar && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, verticalScrollBar))
                        {
                            if (verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged)
                            {
                                OwnerChart.m_activeScrollBar = verticalScrollBar;
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Base press handling: records the press position from m_Chart.rjped with
        /// RoundingType.Direct, empties the hovered slot and reports not handled. m_Chart must be
        /// set; HandleDeviceEvent returns earlier when it is null.
        /// </summary>
        protected virtual bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            m_pnMouseDownCoord = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointInt(m_Chart.rjped, global::ElvaRo.Common.InternalEnums.RoundingType.Direct);
            mibMouseOn.Item = null;
            return false;
        }
        /// <summary>
        /// The base view does not handle releases.
        /// </summary>
        protected virtual bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            return false;
        }
        /// <summary>
        /// Every horizontal bar receives the release, with no early exit, so a bar whose drag ends
        /// is updated even if another bar also responds. The flags passed by reference accumulate
        /// across bars, and the active scroll bar is cleared afterwards.
        /// </summary>
        protected void HandleHorizontalScrollBarsDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool mousedObjectFirst, ref bool exit)
        {
            if (this.m_Chart != null)
            {
                if (OwnerChart.m_listHorizontalScrollBars != null)
                {
                    int iCount = OwnerChart.m_listHorizontalScrollBars.Count;
                    var horizontalScrollBars = OwnerChart.m_listHorizontalScrollBars;
                    for (int i = iCount - 1; 0 <= i; i--)
                    {
                        HorizontalScrollBar horizontalScrollBar = horizontalScrollBars[i];
                        this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, horizontalScrollBar);
                    }
                    OwnerChart.m_activeScrollBar = null;
                }
            }
        }

        /// <summary>
        /// Both legend-box bars, where present, receive the release, and the active scroll bar is
        /// cleared after each one.
        /// </summary>
        protected void HandleDeviceButtonUpOnLegendBoxScrollBars(LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool mousedObjectFirst, ref bool exit)
        {
            if (legendBox.m_horizontalScrollBar != null)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, legendBox.m_horizontalScrollBar);
                OwnerChart.m_activeScrollBar = null;
            }
            if (legendBox.m_verticalScrollBar != null)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, legendBox.m_verticalScrollBar);
                OwnerChart.m_activeScrollBar = null;
            }
        }

        /// <summary>
        /// Same as the horizontal variant, for the vertical bars of the chart.
        /// </summary>
        protected void HandleVerticalScrollBarsDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool mousedObjectFirst, ref bool exit)
        {
            if (this.m_Chart != null)
            {
                if (OwnerChart.m_listVerticalScrollBars != null)
                {
                    int iCount = OwnerChart.m_listVerticalScrollBars.Count;
                    var verticalScrollBars = OwnerChart.m_listVerticalScrollBars;
                    for (int i = iCount - 1; i >= 0; i--)
                    {
                        VerticalScrollBar verticalScrollBar = verticalScrollBars[i];
                        this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, verticalScrollBar);
                    }
                    OwnerChart.m_activeScrollBar = null;
                }
            }
        }
        /// <summary>
        /// Records the click position from the chart passed in, not from m_Chart, and reports not
        /// handled.
        /// </summary>
        protected virtual bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            m_pnMouseClickedCoord = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointInt(chart.rjped, global::ElvaRo.Common.InternalEnums.RoundingType.Direct);
            return false;
        }

        /// <summary>
        /// Bars with interaction enabled receive the click, from last to first. The first bar left
        /// in a non-idle state becomes the hovered item and ends the search. The active scroll bar
        /// is cleared only if no bar claimed the click.
        /// </summary>
        protected bool HandleHorizontalScrollBarsDeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (m_Chart != null)
            {
                if (OwnerChart.m_listHorizontalScrollBars != null)
                {
                    int iCount = OwnerChart.m_listHorizontalScrollBars.Count;
                    var horizontalScrollBars = OwnerChart.m_listHorizontalScrollBars;
                    for (int i = iCount - 1; 0 <= i; i--)
                    {
                        HorizontalScrollBar horizontalScrollBar = horizontalScrollBars[i];
                        if (horizontalScrollBar.m_bUserInteraction)
                        {
                            horizontalScrollBar.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);
                            if (horizontalScrollBar.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                mibMouseOn.Item = horizontalScrollBar;
                                return true;
                            }
                        }
                    }
                    OwnerChart.m_activeScrollBar = null;
                }
            }
            return false;
        }

        /// <summary>
        /// The horizontal bar is tried first, and only if interaction is enabled on it. If it stays
        /// non-idle it becomes the hovered item; otherwise the active scroll bar is cleared. For
        /// the vertical bar, the active scroll bar is cleared only when that bar has interaction
        /// turned off.
        /// </summary>
        protected bool HandleDeviceButtonClickedOnLegendBoxScrollBars(LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            bool mouseButtonDown = false;
            if (legendBox.m_horizontalScrollBar != null && legendBox.m_horizontalScrollBar.m_bUserInteraction)
            {
                legendBox.m_horizontalScrollBar.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);
                if (legendBox.m_horizontalScrollBar.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    mibMouseOn.Item = legendBox.m_horizontalScrollBar;
                    mouseButtonDown = true;
                }
                else
                {
                    OwnerChart.m_activeScrollBar = null;
                }

            }
            if (mouseButtonDown) return true;

            if (legendBox.m_verticalScrollBar != null)
            {
                if (legendBox.m_verticalScrollBar.m_bUserInteraction)
                {
                    legendBox.m_verticalScrollBar.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);
                    if (legendBox.m_verticalScrollBar.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        mibMouseOn.Item = legendBox.m_verticalScrollBar;
                        mouseButtonDown = true;
                    }
                }
                else
                {
                    OwnerChart.m_activeScrollBar = null;
                }
            }
            if (mouseButtonDown) return true;
            return false;
        }

        protected bool HandleVerticalScrollBarsDeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (m_Chart != null)
            {
                if (OwnerChart.m_listVerticalScrollBars != null)
                {
                    int iCount = OwnerChart.m_listVerticalScrollBars.Count;
                    var verticalScrollBars = OwnerChart.m_listVerticalScrollBars;
                    for (int i = iCount - 1; 0 <= i; i--)
                    {
                        VerticalScrollBar verticalScrollBar = verticalScrollBars[i];
                        if (verticalScrollBar.m_bUserInteraction)
                        {
                            verticalScrollBar.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);
                            if (verticalScrollBar.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                mibMouseOn.Item = verticalScrollBar;
                                return true;
                            }
                        }
                    }
                    OwnerChart.m_activeScrollBar = null;
                }
            }
            return false;
        }
        /// <summary>
        /// By default a double-click is processed exactly like a single click, including recording
        /// the click position.
        /// </summary>
        protected virtual bool DeviceButtonDoubleClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            return DeviceButtonClicked(eventArguments, eventType, chart);
        }
        /// <summary>
        /// The base view ignores the wheel; a view that overrides this and returns true always
        /// triggers a redraw.
        /// </summary>
        public virtual bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            return false;
        }
        protected virtual bool HandleDeviceMoveAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            // Items with interaction turned off never claim a move and their state is not touched.
            if (!item.m_bUserInteraction)
                return false;
            bool handledMouseDevice = false;
            // An XY annotation that may leave the graph margins is treated as inside the graph
            // area, so it keeps reacting outside it.
            if (item is AnnotationXY && !(item as AnnotationXY).m_bLimitInsideGraphMargins)
            {
                bIsOutsideGraphArea = false;
            }
            item.InteractiveDeviceStateChanged(eventArguments, UserInteractiveDeviceEventType.Moved, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);
            // The item updates its own state from the move. Any active or hovered state claims the
            // event, and the first claimant fills the hovered slot without replacing an earlier
            // one.
            if (item.m_interactionState == UserInteractiveObject.InteractionState.IdleOver ||
                item.m_interactionState == UserInteractiveObject.InteractionState.Drag ||
                item.m_interactionState == UserInteractiveObject.InteractionState.Resize ||
                item.m_interactionState == UserInteractiveObject.InteractionState.Rotate ||
                item.m_interactionState == UserInteractiveObject.InteractionState.Selecting ||
                item.m_interactionState == UserInteractiveObject.InteractionState.ContextMenuSelecting ||
                item.m_interactionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting ||
                item.m_interactionState ==
                UserInteractiveObject.InteractionState.Selected)
            {
                handledMouseDevice = true;
                if (mibMouseOn.Item == null)
                    mibMouseOn.Item = item;
            }
            else if (item.m_interactionState == UserInteractiveObject.InteractionState.IdleOver ||
                     item.m_interactionState == UserInteractiveObject.InteractionState.Release)
            {
                if (mibMouseOn.Item == null)
                    mibMouseOn.Item = item;
                handledMouseDevice = true;
            }
            else if (item.m_interactionState == UserInteractiveObject.InteractionState.Idle)
            {
                if (mibMouseOn.Item == item)
                {
                    if (item is AnnotationBase)
                    {
                        if (!(item as AnnotationBase).m_bSelected)
                            mibMouseOn.Item = null;
                    }
                    else
                        mibMouseOn.Item = null;
                }
            }
            return handledMouseDevice;
        }

        /// <summary>
        /// The item processes the press. If it leaves Idle, it becomes the hovered and selected
        /// item when nothing was claimed yet. A Band whose m_bOverYAxisFirst is set may also take
        /// over from an earlier claimant. A different previous selection is set to idle first.
        /// </summary>
        protected virtual bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            if (!item.m_bUserInteraction)
                return false;
            if (item is AnnotationXY && !(item as AnnotationXY).m_bLimitInsideGraphMargins)
            {
                bIsOutsideGraphArea = false;
            }
            item.InteractiveDeviceStateChanged(eventArguments, UserInteractiveDeviceEventType.ButtonDown, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);
            if (item.m_interactionState != UserInteractiveObject.InteractionState.Idle &&
                (mibMouseOn.Item == null || (item is SeriesXY.Band && (item as SeriesXY.Band).m_bOverYAxisFirst)))
            {
                mibMouseOn.Item = item;
                if (m_mibSelected != item)
                {
                    SetInteractiveObjectToIdle(m_mibSelected);
                }
                m_mibSelected = item;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Horizontal bar first; the first legend-box bar that claims the press wins. It becomes
        /// active only if the press started a scroll-box drag.
        /// </summary>
        protected bool HandleDeviceButtonDownOnLegendBoxScrollBars(LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (legendBox.m_horizontalScrollBar != null &&
                HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, legendBox.m_horizontalScrollBar))
            {
                if (legendBox.m_horizontalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged)
                {
                    OwnerChart.m_activeScrollBar = legendBox.m_horizontalScrollBar;
                }
                return true;
            }
            if (legendBox.m_verticalScrollBar != null &&
                HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, legendBox.m_verticalScrollBar))
            {
                if (legendBox.m_verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged)
                {
                    OwnerChart.m_activeScrollBar = legendBox.m_verticalScrollBar;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Bars are tried from last to first. The first one that claims the press becomes the
        /// hovered and selected item, and it is made active when its scroll box is dragged.
        /// </summary>
        protected bool HandleHorizontalScrollBarsDeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (m_Chart != null)
            {
                if (OwnerChart.m_listHorizontalScrollBars != null)
                {
                    int iCount = OwnerChart.m_listHorizontalScrollBars.Count;
                    var horizontalScrollBars = OwnerChart.m_listHorizontalScrollBars;
                    for (int i = iCount - 1; 0 <= i; i--)
                    {
                        HorizontalScrollBar horizontalScrollBar = horizontalScrollBars[i];
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, horizontalScrollBar))
                        {
                            if (horizontalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged)
                            {
                                OwnerChart.m_activeScrollBar = horizontalScrollBar;
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Same as the horizontal variant, for the vertical bars of the chart.
        /// </summary>
        protected bool HandleVerticalScrollBarsDeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (this.m_Chart != null)
            {
                if (OwnerChart.m_listVerticalScrollBars != null)
                {
                    int iCount = OwnerChart.m_listVerticalScrollBars.Count;
                    var verticalScrollBars = OwnerChart.m_listVerticalScrollBars;
                    for (int i = iCount - 1; i >= 0; i--)
                    {
                        VerticalScrollBar verticalScrollBar = verticalScrollBars[i];
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, verticalScrollBar))
                        {
                            if (verticalScrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged)
                            {
                                OwnerChart.m_activeScrollBar = verticalScrollBar;
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        protected virtual void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, UserInteractiveObject item)
        {
            if (!item.m_bUserInteraction)
                return;

            // bExit turns true once the hovered item itself gets the release, and it never turns
            // false again.
            bExit = bExit || (mibMouseOn.Item == item);
            // When the item reports a state change, it goes idle unless it is the first responder
            // the caller flagged. The flag is then cleared, so every later responder goes idle.
            // bExit is set, and the item fills the hovered slot if it is still empty.
            if (item.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false))
            {
                if (!interactedObjectFirst)
                {
                    SetInteractiveObjectToIdle(item);
                }
                interactedObjectFirst = false;
                bExit = true;
                if (this.mibMouseOn.Item == null)
                    this.mibMouseOn.Item = item;
            }
        }
        /// <summary>
        /// Sets the interaction state of the object to idle.
        /// </summary>
        protected static void SetInteractiveObjectToIdle(UserInteractiveObject mib)
        {
            // Null is ignored, so callers can pass an unset selection or hover without checking.
            if (mib == null)
                return;

            // A non-idle state is saved before being replaced, and the item is always marked as
            // changed so it is redrawn. Type-specific resets then follow; the first matching type
            // in the chain wins.
            if (mib.m_interactionState != UserInteractiveObject.InteractionState.Idle)
            {
                mib.m_eSavedInteractionState = mib.m_interactionState;
                mib.m_interactionState = UserInteractiveObject.InteractionState.Idle;
            }
            mib.m_bCurrentStateChanged = true;

            if (mib is AxisXYBase)
            {
                (mib as AxisXYBase).m_eMouseOverArea = AxisXYBase.MouseOverArea.None;
                (mib as AxisXYBase).m_eDragDropState = AxisXYBase.DragDropState.Normal;
            }
            else if (mib is Axis3DBase)
            {
                (mib as Axis3DBase).m_eInteractionModeX = Axis3DBase.AxisHitArea.None;
                (mib as Axis3DBase).m_eInteractionModeX2 = Axis3DBase.AxisDragMode.None;
                (mib as Axis3DBase).m_bMouseOverChanged = true;
            }
            else if (mib is AnnotationBase)
            {
                (mib as AnnotationBase).m_bCurrentStateChanged = true;
            }
            else if (mib is Band)
                (mib as Band).m_bOverYAxisFirst = false;
            else if (mib is SeriesBaseXY)
            {
                (mib as SeriesBaseXY).FreeDrawData(false);
            }
        }

        /// <summary>
        /// Drops every interaction reference. The hovered item is set to idle and its event
        /// invoked. The previous hovered item, the previous selection and the selection are set to
        /// idle and cleared. The last move point is reset, so the next move never counts as a
        /// repeat.
        /// </summary>
        internal virtual void ResetUserInteraction()
        {
            if (mibMouseOn != null && mibMouseOn.Item is UserInteractiveObject)
            {
                UserInteractiveObject item = mibMouseOn.Item as UserInteractiveObject;
                SetInteractiveObjectToIdle(item);
                item.InvokeEvent();
                mibMouseOn.Item = null;
            }
            m_pnLastMouseMove = new PointInt(int.MinValue, int.MinValue);
            SetInteractiveObjectToIdle(m_mibMouseOnPrevious as UserInteractiveObject);
            SetInteractiveObjectToIdle(m_mibSelectedPrevious);
            SetInteractiveObjectToIdle(m_mibSelected);
            m_mibMouseOnPrevious = null;
            m_mibSelectedPrevious = null;
            m_mibSelected = null;
        }

        /// <summary>
        /// Reorders the annotation of the given view (ViewXY, polar, 3D or pie 3D) by copying the
        /// list, moving the item and writing the list back. Any other view type, or an annotation
        /// not in the list, leaves everything unchanged. The action string is compared with the
        /// OrderChangeAction names.
        /// </summary>
        internal void ChangeAnnotationOrder(AnnotationBase annotation, string action, ViewBase view)
        {
            ViewXY.ViewXY viewXY = view as ViewXY.ViewXY;
            ViewPolarBase viewPolar = view as ViewPolarBase;
            View3D.View3D view3D = view as View3D.View3D;
            ViewPie3D.ViewPie3D viewPie3D = view as ViewPie3D.ViewPie3D;

            List<AnnotationBase> annotations = null;
            if (viewXY != null)
            {
                annotations = new List<AnnotationBase>();
                if (viewXY.m_listAnnotations != null)
                {
                    foreach (AnnotationBase item in viewXY.m_listAnnotations)
                        annotations.Add(item);
                }
            }
            else if (viewPolar != null)
            {
                annotations = new List<AnnotationBase>();
                foreach (AnnotationBase item in viewPolar.m_listAnnotations)
                    annotations.Add(item);
            }
            else if (view3D != null)
            {
                annotations = new List<AnnotationBase>();
                foreach (AnnotationBase item in view3D.m_listAnnotations)
                    annotations.Add(item);
            }
            else if (viewPie3D != null)
            {
                annotations = new List<AnnotationBase>();
                if (viewPie3D.m_listAnnotations != null)
                {
                    foreach (AnnotationBase item in viewPie3D.m_listAnnotations)
                        annotations.Add(item);
                }
            }
            if (annotations == null)
                return;

            // Example with [A,B,C,D] and annotation B at index 1: BringToFront gives [A,C,D,B],
            // MoveBack gives [B,A,C,D], MoveFront gives [A,C,B,D] and SendToBack gives [B,A,C,D].
            // MoveBack and SendToBack do nothing at index 0, and MoveFront does nothing at the
            // last index.
            int index = annotations.IndexOf(annotation);
            if (index < 0)
                return;

            if (action == OrderChangeAction.BringToFront.ToString())
            {
                annotations.RemoveAt(index);
                annotations.Add(annotation);
            }
            else if (action == OrderChangeAction.MoveBack.ToString())
            {
                if (index > 0)
                {
                    annotations.RemoveAt(index);
                    annotations.Insert(index - 1, annotation);
                }
            }
            else if (action == OrderChangeAction.MoveFront.ToString())
            {
                if (index < annotations.Count - 1)
                {
                    annotations.RemoveAt(index);
                    annotations.Insert(index + 1, annotation);
                }
            }
            else if (action == OrderChangeAction.SendToBack.ToString() && index > 0)
            {
                annotations.RemoveAt(index);
                annotations.Insert(0, annotation);
            }

            // The list of the view is cleared and refilled in the new order, with each item cast
            // to the annotation type of that view. An unrecognised action rewrites the same order.
            if (viewXY != null)
            {
                if (viewXY.m_listAnnotations != null)
                    viewXY.m_listAnnotations.Clear();
                foreach (AnnotationBase item in annotations)
                    viewXY.m_listAnnotations.Add(item as AnnotationXY);
            }
            else if (viewPolar != null)
            {
                viewPolar.m_listAnnotations.Clear();
                foreach (AnnotationBase item in annotations)
                    viewPolar.m_listAnnotations.Add(item as AnnotationPolar);
            }
            else if (view3D != null)
            {
                view3D.m_listAnnotations.Clear();
                foreach (AnnotationBase item in annotations)
                    view3D.m_listAnnotations.Add(item as Annotation3D);
            }
            else if (viewPie3D != null)
            {
                if (viewPie3D.m_listAnnotations != null)
                    viewPie3D.m_listAnnotations.Clear();
                foreach (AnnotationBase item in annotations)
                    viewPie3D.m_listAnnotations.Add(item as Annotation3DPie);
            }
        }

        /// <summary>
        /// A change in an item list is passed on as a property change, with the sender as the
        /// changed object and code 0.
        /// </summary>
        protected virtual void ItemListChanged(object sender, ListChangedEventArgs e)
        {
            OnPropertyChanged(this, sender, 0, "");
        }

        /// <summary>
        /// Entry width = 4 + (checkbox size + twice the checkbox border + 4, if checkboxes are
        /// shown) + (icon width + 4, if icons are shown) + truncated text width + 4. layout.Scale
        /// is raised to the widest entry measured so far. Example: checkbox 12 with border 1, icon
        /// 16 and text 50.7 give 4 + 18 + 20 + 50 + 4 = 96.
        /// </summary>
        internal static RectangleRD MeasureLegendEntry(global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText, LegendBoxBase legendBox, global::LegendBoxLayout layout, string text)
        {
            RectangleRD textRect = measureText(text, layout.TitleFont);
            int iWidth = 4;
            if (legendBox.m_bShowCheckboxes)
            {
                iWidth += legendBox.m_iCheckBoxSize + legendBox.m_iCheckBoxBorderWidth * 2 + 4;
            }
            if (legendBox.m_bShowIcons)
            {
                iWidth += legendBox.m_iIconWidth + 4;
            }
            iWidth += (int)textRect.Width + 4;
            if (layout.Scale < iWidth)
            {
                layout.Scale = iWidth;
            }
            return textRect;
        }

        /// <summary>
        /// Counts the title and measures it with the category font. layout.ScrollOffset is raised
        /// to the widest title so far, truncated to an integer, and bHasTitle is set.
        /// </summary>
        internal static void MeasureLegendTitle(global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler measureText, string text, global::LegendBoxLayout layout, ref bool bHasTitle, ref int iCount)
        {
            iCount++;
            RectangleRD textRect = measureText(text, layout.CategoryFont);
            if (textRect.Width > layout.ScrollOffset)
            {
                layout.ScrollOffset = (int)textRect.Width;
            }
            bHasTitle = true;
        }

        /// <summary>
        /// Releases the cached margin-border draw data, marks every cached value and then lets the
        /// view free its own data. That step is told whether the application is closing.
        /// </summary>
        internal virtual void FreeDrawData()
        {
           if ( this.h_rfMarginBorder != null) {
                this.h_rfMarginBorder.Dispose();
                this.h_rfMarginBorder = null;
           }
           FreeAllCachedValues();
           FreeDrawDataImpl(m_disposeState == DisposeState.ApplicationClosing); 
        }

        /// <summary>
        /// Empty in the base view; views release their own draw data here.
        /// </summary>
        internal virtual void FreeDrawDataImpl(bool applicationClosingDispose)
        {

        }

        // Per-view release steps that the chart runs on each view; the
        // views override the ones they hold data for.
        internal virtual void CreateDataCursor()
        {
            // The base view has no data cursor, so calling this on a view that does not override
            // it throws NotImplementedException.
            throw new NotImplementedException("DataCursor not implemented for this view.");
        }

        /// <summary>
        /// Empty in the base view; engineChanged tells the overriding views why their cursor data
        /// are being freed.
        /// </summary>
        internal virtual void FreeDataCursorDrawData(bool engineChanged)
        {
        }

        /// <summary>
        /// Only records the legend-box icon flag in m_enumFreeDrawDataTypeTarget; nothing is freed
        /// in this method.
        /// </summary>
        internal virtual void FreeAllLegendBoxIconData()
        {
            m_enumFreeDrawDataTypeTarget |= ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon;
        }

        /// <summary>
        /// Empty in the base view.
        /// </summary>
        internal virtual void PendingFreeLegendBoxIconData()
        {
        }

        /// <summary>
        /// Empty in the base view; HandleMarginsChanged calls it so views free axis data whenever
        /// the margins change.
        /// </summary>
        internal virtual void FreeAxesDrawData()
        {
        }

        [NonSerialized] internal ElvaRo.Common.InternalEnums.FreeDrawDataReason m_freeDrawDataReason;

        /// <summary>
        /// Flags of the kinds of draw data to release; FreeAllLegendBoxIconData ORs its flag in.
        /// </summary>
        [NonSerialized] internal ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget m_enumFreeDrawDataTypeTarget;

        /// <summary>
        /// Empty in the base view; HandleMarginsChanged calls it with false before recomputing the
        /// graph area.
        /// </summary>
        internal virtual void FreeAllSeriesDrawData(bool engineChanged = false)
        {
        }

        /// <summary>
        /// Empty in the base view.
        /// </summary>
        internal virtual void ResetZoomPanState()
        {
        }

        /// <summary>
        /// ORs CachedValueFlags.All into the flags, marking every cached value at once; the
        /// existing bits are kept.
        /// </summary>
        internal virtual void FreeAllCachedValues()
        {
            m_cachedValues |= CachedValueFlags.All;
        }

        /// <summary>
        /// Empty in the base view.
        /// </summary>
        internal virtual void ClearAllCachedValues()
        {

        }

        /// <summary>
        /// Disposes the current hovered holder and surface items and replaces them with fresh ones.
        /// Any reference kept elsewhere to the old holder then points to a disposed object. The
        /// null checks let this run during construction and deserialization.
        /// </summary>
        internal virtual void ClearUserInteractiveObjects()
        {
            if (this.mibMouseOn != null)
            {
                mibMouseOn.Dispose();
            }
            mibMouseOn = new UserInteractiveObjectInt();
            if (m_listGraphSurfaces != null)
            {
                m_listGraphSurfaces.DisposeAllAndClear();
            }
            m_listGraphSurfaces = new List<BatchTextDrawItem>(50);
        }

        /// <summary>
        /// Stores the view size only when an owner chart exists; otherwise it stores -1 by -1.
        /// Either way the graph area and centre are recomputed from the stored size.
        /// </summary>
        internal virtual void SetViewSize(int width, int height)
        {
            if (OwnerChart != null)
            {
                h_iSizeOfViewArea = new PointFloat(width, height);
            }
            else
            {
                h_iSizeOfViewArea = new PointFloat(-1, -1);
            }
            CalcMarginEffects();
        }

        [Category("Chart")]
        [Description("Margins between control's edges and for example graph area borders in DIPs. If using ViewXY AxisLayout.AutoAdjustMargins must be disabled this to apply.")]
        public Thickness Margins
        {
            // Converts the stored device-pixel margins to DIPs, truncating. Example: with
            // DpiXFactor 1.25, a left margin of 100 pixels reads back as 80.
            get
            {
                // Convert device pixels to DIPs.
                float xR = DpiHelper.DpiXFactor;
                float yR = DpiHelper.DpiYFactor;
                return new Thickness((int)(m_iMarginLeft / xR), (int)(m_iMarginTop / yR), (int)(m_iMarginRight / xR), (int)(m_iMarginBottom / yR));
            }
            // DIPs are converted to pixels and truncated, then negative values are clamped to 0.
            // The round trip can lose a unit: with factor 1.25, setting 33 stores 41 pixels, which
            // reads back as 32.
            set
            {
                // Convert DIPs to device pixels.
                float xR = DpiHelper.DpiXFactor;
                float yR = DpiHelper.DpiYFactor;

                m_iMarginLeft = (int)(value.Left * xR);
                m_iMarginRight = (int)(value.Right * xR);
                m_iMarginTop = (int)(value.Top * yR);
                m_iMarginBottom = (int)(value.Bottom * yR);

                if (m_iMarginLeft < 0)
                    m_iMarginLeft = 0;
                if (m_iMarginRight < 0)
                    m_iMarginRight = 0;
                if (m_iMarginTop < 0)
                    m_iMarginTop = 0;
                if (m_iMarginBottom < 0)
                    m_iMarginBottom = 0;

                // Built from the clamped pixel values. HandleMarginsChanged copies it into
                // m_margins, and AssignNewTopMargin restores the integer margins from it.
                m_rectangleMargins = new RectangleRD(m_iMarginLeft, m_iMarginTop,
                    m_iMarginRight - m_iMarginLeft, m_iMarginBottom - m_iMarginTop);

                m_margins = new Thickness(m_iMarginLeft, m_iMarginTop, m_iMarginRight, m_iMarginBottom);
                // Only with a valid chart reference: the title position is reset and the chart's
                // minimum size is set to the margin sums converted back to DIPs.
                if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
                {
                    OwnerChart.ResetTitlePosition();
                    OwnerChart.MinHeight = (m_iMarginTop + m_iMarginBottom)/xR;
                    OwnerChart.MinWidth = (m_iMarginLeft + m_iMarginRight)/yR;
                }
                // Recomputes the layout from the new values and then raises a property change with
                // code 512.
                HandleMarginsChanged();
                OnPropertyChanged(this, this, 512, "");
            }
        }

        /// <summary>
        /// Restores the integer margins from m_rectangleMargins, then, for a visible legend box,
        /// applies the two values by position. newMarginVal goes to the left or right side and
        /// oldMarginVal to the top or bottom. Example: TopRight with 120 and 50 gives right 120 and
        /// top 50, with left and bottom unchanged.
        /// </summary>
        internal void AssignNewTopMargin(int newMarginVal, int oldMarginVal, LegendBoxBase lb)
        {

            m_iMarginLeft = (int)m_rectangleMargins.Left;
            m_iMarginTop = (int)m_rectangleMargins.Top;
            m_iMarginRight = (int)m_rectangleMargins.Right;
            m_iMarginBottom = (int)m_rectangleMargins.Bottom;

            if (lb.m_bVisible)
            {
                switch (lb.m_position)
                {
                    case LegendBoxPosition.TopLeft:
                        m_iMarginLeft = newMarginVal;
                        m_iMarginTop = oldMarginVal;
                        break;
                    case LegendBoxPosition.TopCenter:
                        m_iMarginTop = oldMarginVal;
                        break;
                    case LegendBoxPosition.TopRight:
                        m_iMarginRight = newMarginVal;
                        m_iMarginTop = oldMarginVal;
                        break;
                    case LegendBoxPosition.BottomLeft:
                        m_iMarginLeft = newMarginVal;
                        m_iMarginBottom = oldMarginVal;
                        break;
                    case LegendBoxPosition.BottomCenter:
                        m_iMarginBottom = oldMarginVal;
                        break;
                    case LegendBoxPosition.BottomRight:
                        m_iMarginRight = newMarginVal;
                        m_iMarginBottom = oldMarginVal;
                        break;
                    case LegendBoxPosition.LeftCenter:
                        m_iMarginLeft = newMarginVal;
                        break;
                    case LegendBoxPosition.RightCenter:

                        m_iMarginRight = newMarginVal;
                        break;

                    case LegendBoxPosition.GraphTopLeft:
                    case LegendBoxPosition.GraphTopCenter:
                    case LegendBoxPosition.GraphTopRight:

                        m_iMarginTop = oldMarginVal;
                        break;
                    case LegendBoxPosition.GraphBottomLeft:
                    case LegendBoxPosition.GraphBottomCenter:
                    case LegendBoxPosition.GraphBottomRight:
                        m_iMarginBottom = oldMarginVal;

                        break;
                    case LegendBoxPosition.GraphLeftMarginCenter:

                        m_iMarginLeft = newMarginVal;

                        break;
                    case LegendBoxPosition.GraphRightMarginCenter:

                        m_iMarginRight = newMarginVal;

                        break;
                }
            }
            // Unless m_bAutoSizeMargins is true, HandleMarginsChanged then replaces m_margins with
            // the m_rectangleMargins values. The legend adjustments therefore reach graphArea only
            // with auto sizing on; the integer fields keep them either way.
            m_margins = new Thickness(m_iMarginLeft, m_iMarginTop, m_iMarginRight, m_iMarginBottom);
            HandleMarginsChanged();
        }

        /// <summary>
        /// Each concrete view must supply its zoom padding.
        /// </summary>
        protected abstract Thickness GetZoomPadding();


        [Category("Chart")]
        [Description("Custom message per view. Displayed on graph top left corner.")]
        public string CustomMessage
        {
            // Returns the first stored message, or an empty string when none is stored.
            get
            {
               return   m_customMessages.Count > 0 ? m_customMessages[0] : "";
            }
            // Replaces all messages with the single new value, clears m_chartMessageAdded so the
            // message is added again, and refreshes the view.
            set
            {
                m_customMessages.Clear();
                m_customMessages.Add(value);
                m_chartMessageAdded = false;
                OnPropertyChanged(this, this, 0, "");
            }
        }
    }
}
