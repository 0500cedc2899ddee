/*
 * Provides the shared layer of every chart view: margins and their change notification, the graph
 * rectangle they leave inside the control, and routing of pointer input to interactive objects.
 * Margins are held in device pixels, converted from DIPs by the Margins setter, turned into
 * MarginsRect by CalcMarginEffects and reported by ProcessMarginsChanged. HandleDeviceMove sends
 * each input event to a virtual hook that subclasses override. The legend-box and scroll-bar
 * helpers those hooks call record the object that took the input in
 * m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem. That record then decides
 * idling, freeing of draw data, the cursor and redraw requests. Other helpers reorder annotations
 * and group legend items.
 */
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.SeriesRound;
using System.ComponentModel;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.RenderingDefinitions;
using PolygonRD = ElvaRo.RenderingEngine.DrawData;
using static ElvaRo.WinForms.Charting.Views.View3D.View3D;



namespace ElvaRo.WinForms.Charting.Views
{
    /// <summary>
    /// View base class. Must be inherited by other classes.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("View base class.")]
    public abstract class ViewBase : ChartNode, IDDContainer
    {
        // Hooks that the subclasses override; the base does nothing.
        internal virtual void anglx() { }
        internal virtual void ResetUserInteraction() { }

        /// <summary>
        /// The delegate to use for handlers that receive the Margins changed event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the Margins changed event.")]
        public delegate void MarginsChangedEventHandler(object sender, MarginsChangedEventArgs e);

        protected abstract System.Windows.Forms.Padding GetZoomPadding(); 

        /// <summary>
        /// Empty in the base. HandleMarginsChanged calls it after dropping draw data and before
        /// recomputing the margin effects.
        /// </summary>
        internal virtual void RefreshLayout() { }

        /// <summary>
        /// Abstract: each concrete view drops its cached draw data here. The only call in this
        /// class, in HandleMarginsChanged, passes false and comes before RefreshLayout and
        /// CalcMarginEffects.
        /// </summary>
        internal abstract void InvalidateDrawData(bool bAll = false);
        
        // The series-title draw items (m_listSeriesTitles).
        [NonSerialized]
        internal List<BatchTextDrawItem> m_listSeriesTitles =
            new List<BatchTextDrawItem>(50);

        /// <summary>
        /// Backing delegate of MarginsChanged. It is marked NonSerialized, so subscriptions are not
        /// written with the view, and the field is null after deserialization until handlers
        /// subscribe again.
        /// </summary>
        [NonSerialized]
        private MarginsChangedEventHandler MarginsChangedEvent;

        /// <summary>
        /// Margins changed.
        /// </summary>
        [Category("Chart")]
        [Description("Margins changed.")]
        public event MarginsChangedEventHandler MarginsChanged
        {
            // Adds a handler without a lock. The loop builds the combined delegate from the value
            // it read and swaps it in only if the field still holds that value. If another thread
            // changed the field in between, CompareExchange returns the newer delegate and the
            // loop retries with it, so no concurrent subscription is lost.
            add
            {
                MarginsChangedEventHandler original;
                MarginsChangedEventHandler current = this.MarginsChangedEvent;
                do
                {
                    original = current;
                    MarginsChangedEventHandler combined = (MarginsChangedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<MarginsChangedEventHandler>(ref this.MarginsChangedEvent, combined, original);
                }
                while (current != (object)original);
            }
            // Mirrors add: Delegate.Remove runs on the snapshot, the result is swapped in by
            // CompareExchange, and the loop retries until no other thread changed the field in
            // between. Removing a handler that was never added leaves the invocation list
            // unchanged.
            remove
            {
                MarginsChangedEventHandler original;
                MarginsChangedEventHandler current = this.MarginsChangedEvent;
                do
                {
                    original = current;
                    MarginsChangedEventHandler combined = (MarginsChangedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<MarginsChangedEventHandler>(ref this.MarginsChangedEvent, combined, original);
                }
                while (current != (object)original);
            }
        }

        /// <summary>
        /// Compares the current pixel margins with the values seen at the last call and does
        /// nothing when all four match, so repeated calls fire the event once per real change.
        /// Example: left goes from 80 to 100 with the others unchanged. Subscribers get
        /// OldMarginLeft 80 and NewMarginLeft 100, and equal old and new values for the other three
        /// sides.
        /// </summary>
        internal void ProcessMarginsChanged()
        {
            if ((this.m_iOldMarginLeft != this.m_iMarginLeft) || (this.m_iOldMarginTop != this.m_iMarginTop) || (this.m_iOldMarginRight != this.m_iMarginRight) || (this.m_iOldMarginBottom != this.m_iMarginBottom))
            {
                // The old values are copied below even when nobody subscribes, so a handler added
                // later only sees changes made after it was added.
                if (this.MarginsChangedEvent != null)
                {
                    MarginsChangedEventArgs e = new MarginsChangedEventArgs();

                    e.NewMarginLeft = this.m_iMarginLeft;
                    e.OldMarginLeft = this.m_iOldMarginLeft;

                    e.NewMarginTop = this.m_iMarginTop;
                    e.OldMarginTop = this.m_iOldMarginTop;

                    e.NewMarginBottom = this.m_iMarginBottom;
                    e.OldMarginBottom = this.m_iOldMarginBottom;

                    e.NewMarginRight = this.m_iMarginRight;
                    e.OldMarginRight = this.m_iOldMarginRight;

                    this.MarginsChangedEvent(this, e);
                }

                this.m_iOldMarginLeft = this.m_iMarginLeft;
                this.m_iOldMarginTop = this.m_iMarginTop;
                this.m_iOldMarginRight = this.m_iMarginRight;
                this.m_iOldMarginBottom = this.m_iMarginBottom;

                // Scroll bars are reset only when a margin really changed, and only after the old
                // values have been updated.
                ProcessScrollBarInteractions();
            }
        }

        /// <summary>
        /// Calls Reset on every horizontal scroll bar of the owning chart, then on every vertical
        /// one. m_Chart is dereferenced without a check, so it must be set.
        /// </summary>
        internal void ProcessScrollBarInteractions()
        {
            foreach (HorizontalScrollBar hsb in this.m_Chart.HorizontalScrollBars)
            {
                hsb.Reset();
            }

            foreach (VerticalScrollBar vsb in this.m_Chart.VerticalScrollBars)
            {
                vsb.Reset();
            }
        }

        /// <summary>
        /// Internal entry point to the overridable CalcMarginEffects, for callers that need
        /// MarginsRect and its centre recomputed without changing the margins.
        /// </summary>
        internal void UpdateMarginEffects()
        {
            CalcMarginEffects();
        }

        /// <summary>
        /// Default margins shared by all views: left 80, top 30, right 30, bottom 60. Padding is a
        /// struct, so each view copies it into m_margins and the m_iMargin* fields, and changing
        /// one view never changes this default.
        /// </summary>
        internal static System.Windows.Forms.Padding cMargins = new System.Windows.Forms.Padding(80, 30, 30, 60);

        /// <summary>
        /// Holds the margins as last written by the Margins setter, HandleMarginsChanged or
        /// CalcAutoMargins. CalcMarginEffects reads this field, not the m_iMargin* fields.
        /// </summary>
        internal System.Windows.Forms.Padding m_margins = ViewBase.cMargins;

        /// <summary>
        /// Margins between control's edges and for example graph area borders in DIPs. If using ViewXY AxisLayout.AutoAdjustMargins must be disabled this to apply.
        /// </summary>
        [Category("Chart")]
        [Description("Margins between control's edges and for example graph area borders in DIPs. If using ViewXY AxisLayout.AutoAdjustMargins must be disabled this to apply.")]
        public System.Windows.Forms.Padding Margins
        {
            get
            {
                // Converts the stored device pixels back to DIPs by dividing by the DPI factor and
                // truncating. Example: m_iMarginLeft 120 with DpiXFactor 1.5 gives Left 80.
                float xDpiFactor = DpiHelper.DpiXFactor;
                float yDpiFactor = DpiHelper.DpiYFactor;
                return new System.Windows.Forms.Padding((int)(this.m_iMarginLeft / xDpiFactor), (int)(this.m_iMarginTop / yDpiFactor), (int)(this.m_iMarginRight / xDpiFactor), (int)(this.m_iMarginBottom / yDpiFactor));
            }
            set
            {
                // Scales DIPs to device pixels with the current DPI factors, truncating toward
                // zero: Left 80 at factor 1.25 becomes 100. Truncation in both directions can lose
                // a unit: 33 at factor 1.5 is stored as 49 and read back as 32. Negative results
                // are clamped to 0 below, so a negative side reads back as 0.
                float xDpiFactor = DpiHelper.DpiXFactor;
                float yDpiFactor = DpiHelper.DpiYFactor;
                this.m_iMarginLeft = (int)(value.Left * xDpiFactor);
                this.m_iMarginRight = (int)(value.Right * xDpiFactor);
                this.m_iMarginTop = (int)(value.Top * yDpiFactor);
                this.m_iMarginBottom = (int)(value.Bottom * yDpiFactor);
                if (this.m_iMarginLeft < 0)
                    this.m_iMarginLeft = 0;
                if (this.m_iMarginRight < 0)
                    this.m_iMarginRight = 0;
                if (this.m_iMarginTop < 0)
                    this.m_iMarginTop = 0;
                if (this.m_iMarginBottom < 0)
                    this.m_iMarginBottom = 0;

                // m_rectMargins and m_margins are rebuilt from the clamped pixel values.
                // HandleMarginsChanged later copies m_rectMargins back into m_margins when margins
                // are not auto-sized, so both must be written here first.
                this.m_rectMargins = new RectangleRD((float)this.m_iMarginLeft, (float)this.m_iMarginTop, (float)(this.m_iMarginRight - this.m_iMarginLeft), (float)(this.m_iMarginBottom - this.m_iMarginTop));
                this.m_margins = new System.Windows.Forms.Padding(this.m_iMarginLeft, this.m_iMarginTop, this.m_iMarginRight, this.m_iMarginBottom);

                // Runs only when the owning chart is valid. The chart's minimum size becomes the
                // sum of opposite margins, e.g. left 100 plus right 38 gives a minimum width of
                // 138 pixels. Without a valid chart the margins are still stored and
                // HandleMarginsChanged still runs.
                if (ChartExtensions.IsValid(this.m_Chart, false))
                {
                    this.m_Chart.ibigv();
                    this.m_Chart.MinimumSize = new System.Drawing.Size(this.m_iMarginLeft + this.m_iMarginRight, this.m_iMarginTop + this.m_iMarginBottom);
                }

                this.HandleMarginsChanged();

                // The change is reported last, after HandleMarginsChanged has dropped draw data
                // and recomputed the layout state from the new margins.
                this.ExecPropertyChanged(this, this, 512u, "");
            }
        }

        /// <summary>
        /// Custom message per view. Displayed on graph top left corner.
        /// </summary>
        [Category("Chart")]
        [Description("Custom message per view. Displayed on graph top left corner.")]
        public string CustomMessage
        {
            get
            {
                // Only the first stored message is exposed; an empty list reads as an empty
                // string.
                if (this.m_customMessages.Count > 0)
                    return this.m_customMessages[0];
                return "";
            }
            set
            {
                // Setting discards every message held in m_customMessages, not just the first. It
                // then stores the value (null included, since List accepts it) and clears
                // m_chartMessageAdded before notifying.
                this.m_customMessages.Clear();
                this.m_customMessages.Add(value);
                this.m_chartMessageAdded = false;
                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Handles necessary procedure when Margins-Property has changed.
        /// Clears the drawing data, refreshes the layout, updates m_margins unless margins are auto-sized
        /// and recalculates the margin effects.
        /// </summary>
        protected virtual void HandleMarginsChanged()
        {
            // Order matters. Draw data is dropped and the layout refreshed before margins are
            // copied, and CalcMarginEffects reads m_margins, so it must run last. With auto-sized
            // margins, CalcAutoMargins has already written m_margins, so the copy from
            // m_rectMargins is skipped to keep those values.
            InvalidateDrawData(false);
            RefreshLayout();
            if (!m_bAutoSizeMargins)
            {   
                this.m_margins = new System.Windows.Forms.Padding((int)this.m_rectMargins.Left, (int)this.m_rectMargins.Top, (int)this.m_rectMargins.Right, (int)this.m_rectMargins.Bottom);
            }
            this.CalcMarginEffects();
        }

        /// <summary>
        /// Margins in device pixels, the values that drawing and layout use. They start at the
        /// unscaled defaults, not DPI-adjusted ones, until the Margins setter runs.
        /// </summary>
        internal int m_iMarginLeft = cMargins.Left;
        internal int m_iMarginRight = cMargins.Right;
        internal int m_iMarginTop = cMargins.Top;
        internal int m_iMarginBottom = cMargins.Bottom;
        /// <summary>
        /// Values last reported by ProcessMarginsChanged. They start equal to the current margins,
        /// so nothing fires until a margin changes.
        /// </summary>
        internal int m_iOldMarginLeft = cMargins.Left, m_iOldMarginRight = cMargins.Right, m_iOldMarginTop = cMargins.Top, m_iOldMarginBottom = cMargins.Bottom;
        internal List<string> m_customMessages = new List<string>();

        /// <summary>
        /// Static counter shared by every view in the process. Each constructor takes its current
        /// value as m_iViewID and then increments it, so views get IDs 0, 1, 2 in construction
        /// order. The counter is never decremented, so IDs are not reused.
        /// </summary>
        private static int m_iViewItemsCount = 0;

        /// <summary>
        /// Size last passed to SetControlSize. It is (0,0) before the first call and (-1,-1) when
        /// that call found no owning chart. CalcMarginEffects measures MarginsRect from it.
        /// </summary>
        [NonSerialized]
        private ElvaRo.RenderingDefinitions.PointFloat m_ptControlSize = new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f);
        internal int m_iViewID = -1;
        internal string m_DebugString = "";
        /// <summary>
        /// Last pointer position seen by MoveOnSameCoordinate. It starts at (-1,-1), and
        /// StopUserInteraction sets both axes to int.MinValue, so the next real move cannot count
        /// as a repeat.
        /// </summary>
        internal PointInt m_pnLastMouseMove = new PointInt(-1, -1);
        internal PointInt m_pnPrevMouseMove = new PointInt(-1, -1);

        /// <summary>
        /// Holds HighlightedItem, the object that took the current input. It is recreated by
        /// InitInteraction and after deserialization, and HandleDeviceMove and the helpers below
        /// read and set it on every event.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveObjectInt m_mibMouseButtonDownMovedOrButtonClickedOverGraph = new UserInteractiveObjectInt();

        internal bool m_chartMessageAdded;

        /// <summary>
        /// When true, CalcAutoMargins computes the margins from the legend box and title, and
        /// HandleMarginsChanged leaves the m_margins that CalcAutoMargins wrote in place.
        /// </summary>
        internal bool m_bAutoSizeMargins = false;

        /// <summary>
        /// Optional frame around the margins. While it is null, DrawMarginEdge draws nothing. It is
        /// disposed with the view.
        /// </summary>
        internal ThinBorder m_tbMarginBorder = null;

        [NonSerialized]
        private PolygonRD m_marginBorderPolygon;

        /// <summary>
        /// Graph rectangle inside the margins. It and ptMarginsRectCenter are computed by
        /// CalcMarginEffects and reset to defaults after deserialization until that method runs
        /// again.
        /// </summary>
        [NonSerialized]
        internal RectangleRD MarginsRect;
        [NonSerialized]
        internal RectangleRD m_rectViewArea;
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat ptMarginsRectCenter;
        [NonSerialized]
        internal RectangleRD m_rectMargins;
        /// <summary>
        /// Bit flags: SetRenderingDirty ORs LayoutDirty in without clearing the other bits.
        /// </summary>
        [NonSerialized]
        internal RenderingStatus m_MibRenderStatus;
        [NonSerialized]
        internal DeviceState m_deviceState;

        internal PointInt m_pnMouseDownCoord;
        internal PointInt m_pnMouseClickedCoord;
        /// <summary>
        /// Number of consecutive MoveOnSameCoordinate calls that arrived at the stored position.
        /// Any different position resets it to 0.
        /// </summary>
        internal int m_iCountOfOnMouseMoveCoordOnSameLocation;

        /// <summary>
        /// Object that held HighlightedItem when HandleDeviceMove began. It is typed object because
        /// map items can be stored there as well as UserInteractiveObject instances.
        /// </summary>
        [NonSerialized]
        internal object m_mouseOverUserInteractiveObject_LastTime;
        /// <summary>
        /// Object that took the last button down, click or double click. When another object takes
        /// over, it is compared with the new HighlightedItem and set to idle.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveObject m_mouseOverUserInteractiveObject_Current;
        /// <summary>
        /// Copy of the current object, saved before each button down, click or double click is
        /// processed. StopUserInteraction idles it too.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveObject m_mouseOverUserInteractiveObject_Temp;

        /// <summary>
        /// Refreshed from PositionOverGraph at each HandleDeviceMove. The base PositionOverGraph
        /// always returns false, so this stays false unless a subclass overrides it.
        /// </summary>
        internal bool m_bUserInteractiveDeviceIsOverGraph;

        protected ViewBase()
        {
            // Both constructors take the next view ID and build the interaction state, so every
            // view starts with a fresh HighlightedItem holder and an empty series-title list.
            this.m_iViewID = m_iViewItemsCount++;
            InitInteraction();
        }

        /// <summary>
        /// Construct default ViewBase
        /// </summary>
        /// <param name="owner">Owner LanneRen</param>
        public ViewBase(LightningChart owner)
            : base(owner)
        {
            this.m_iViewID = m_iViewItemsCount++;
            InitInteraction();
        }

        /// <summary>
        /// Owned disposable members are disposed only on the disposing path. The references are
        /// cleared on both paths, so nothing held here outlives the view, and base.Dispose runs
        /// last, after this view's members are released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph != null)
                    this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.Dispose();
                if (this.m_listSeriesTitles != null)
                    ExtensionsClass.DisposeAllAndClear(this.m_listSeriesTitles);
                if (this.m_tbMarginBorder != null)
                    this.m_tbMarginBorder.Dispose();
                if (this.m_marginBorderPolygon != null)
                    this.m_marginBorderPolygon.Dispose();
            }

            this.m_tbMarginBorder = null;
            this.m_listSeriesTitles = null;
            this.m_mouseOverUserInteractiveObject_Current = null;
            this.m_mouseOverUserInteractiveObject_Temp = null;
            this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph = null;
            this.m_mouseOverUserInteractiveObject_LastTime = null;
            this.m_marginBorderPolygon = null;
            
            base.Dispose(disposing);
        }

        // DrawMarginEdge (the chart's draw passes call it): a one-pixel frame along the margins, in the border's colour, drawn
        // with anti-aliasing off. Names: m_chart.m_iClientSizeW/H -> lmtct/lmtcs, ThinBorderVisible -> anglw, m_Color -> anaba.
        internal void DrawMarginEdge()
        {
            // Each corner after the first appears twice in the point list, so consecutive pairs of
            // points describe the top, right, bottom and left edges in turn. The right and bottom
            // edges sit one pixel inside lmtct or lmtcs minus the margin: lmtct 800 with right
            // margin 30 puts the right edge at x 769.
            if (m_tbMarginBorder != null && m_tbMarginBorder.anglw())
            {
                // Anti-aliasing is switched off so the one-pixel frame is drawn without blending,
                // and switched back on afterwards. The line data is disposed right after drawing,
                // so it is built again on every call.
                m_Chart.m_rd.EnableAntiAlias(false);
                var drawLines = m_Chart.m_rd.MakeLineDrawData(new[] {
                new ElvaRo.RenderingDefinitions.PointFloat(m_iMarginLeft, m_iMarginTop),
                new ElvaRo.RenderingDefinitions.PointFloat(m_Chart.lmtct - m_iMarginRight - 1, m_iMarginTop),
                new ElvaRo.RenderingDefinitions.PointFloat(m_Chart.lmtct - m_iMarginRight - 1, m_iMarginTop),
                new ElvaRo.RenderingDefinitions.PointFloat(m_Chart.lmtct - m_iMarginRight - 1,
                               m_Chart.lmtcs - m_iMarginBottom - 1),
                new ElvaRo.RenderingDefinitions.PointFloat(m_Chart.lmtct - m_iMarginRight - 1,
                               m_Chart.lmtcs - m_iMarginBottom - 1),
                new ElvaRo.RenderingDefinitions.PointFloat(m_iMarginLeft, m_Chart.lmtcs - m_iMarginBottom - 1),
                new ElvaRo.RenderingDefinitions.PointFloat(m_iMarginLeft, m_Chart.lmtcs - m_iMarginBottom - 1),
                new ElvaRo.RenderingDefinitions.PointFloat(m_iMarginLeft, m_iMarginTop)
            }, true, 1.0f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None,
                    m_tbMarginBorder.anaba.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, false, false);
                m_Chart.m_rd.DrawWithDrawData(drawLines);
                drawLines.Dispose();
                m_Chart.m_rd.EnableAntiAlias(true);
            }
        }

        [OnDeserialized]
        private void OnViewDeserialized(StreamingContext context)
        {
            // Fields marked NonSerialized come back null or default after deserialization, so the
            // interaction holder, series-title list, control size and layout values are recreated
            // here. MarginsRect stays default until CalcMarginEffects runs again.
            this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph = new UserInteractiveObjectInt();
            this.m_listSeriesTitles = new List<BatchTextDrawItem>(50);
            this.m_ptControlSize = new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f);
            this.MarginsRect = default(RectangleRD);
            this.m_rectViewArea = default(RectangleRD);
            this.ptMarginsRectCenter = default(ElvaRo.RenderingDefinitions.PointFloat);
        }

        [OnDeserializing]
        internal void OnViewDeserializing(StreamingContext context)
        {
            // Runs before the field values are restored, so the interaction holder and title list
            // exist from the start of deserialization.
            InitInteraction();
        }

        /// <summary>
        /// Explicit interface member that forwards to the virtual FreeDrawData, so subclass
        /// overrides also run when the view is freed through IDDContainer.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            FreeDrawData();
        }

        /// <summary>
        /// Empty in the base. FreeDrawData calls it last, passing true when m_deviceState is
        /// DeviceState.Lost.
        /// </summary>
        internal virtual void FreeDeviceData(bool bDeviceLost)
        {
        }
         
        // FreeAllLegendBoxIconData, PendingFreeLegendBoxIconData: the legend icon data is only marked for freeing
        // here; the chart's render pass (LightningChart.XYAndMapRendering) frees it through PendingFreeLegendBoxIconData and
        // clears the flag.
        [NonSerialized] internal ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget m_enumFreeDrawDataTypeTarget;

        /// <summary>
        /// Free all library native icon data for contains of this object.
        /// </summary>
        internal virtual void FreeAllLegendBoxIconData()
        {
            // Bitwise OR keeps any other pending targets already set in the same field.
            m_enumFreeDrawDataTypeTarget |= ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon;
        }

        internal virtual void PendingFreeLegendBoxIconData()
        {
        }

        /// <summary>
        /// Clear all drawn data of each item in the view.
        /// </summary>
        internal virtual void FreeDrawData()
        {
            // Disposes and nulls the margin polygon, so a repeated call skips it. It then marks
            // the layout dirty and lets subclasses free device data, telling them whether the
            // device was lost.
            if (this.m_marginBorderPolygon != null)
            {
                this.m_marginBorderPolygon.Dispose();
                this.m_marginBorderPolygon = null;
            }
            SetRenderingDirty();
            FreeDeviceData(this.m_deviceState == DeviceState.Lost);
        }

        internal virtual void SetRenderingDirty()
        {
            this.m_MibRenderStatus |= RenderingStatus.LayoutDirty;
        }

        internal virtual void RefreshView()
        {
        }

        /// <summary>
        /// Disposes the previous holder and title entries before replacing them, so repeated calls
        /// (from the constructors and OnDeserializing) do not leave the old ones undisposed. The
        /// new title list starts with capacity 50, like the field initialiser.
        /// </summary>
        internal virtual void InitInteraction()
        {
            if (this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph != null)
                this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.Dispose();
            this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph = new UserInteractiveObjectInt();
            if (this.m_listSeriesTitles != null)
                ExtensionsClass.DisposeAllAndClear(this.m_listSeriesTitles);
            this.m_listSeriesTitles = new List<BatchTextDrawItem>(50);
        }

        internal virtual void SetControlSize(int width, int height)
        {
            // The size is kept only while the view has an owning chart; without one it becomes
            // (-1,-1). CalcMarginEffects runs in both cases but returns at once when the chart is
            // not valid.
            if (this.m_Chart != null)
            {
                this.m_ptControlSize = new ElvaRo.RenderingDefinitions.PointFloat(width, height);
            }
            else
            {
                this.m_ptControlSize = new ElvaRo.RenderingDefinitions.PointFloat(-1f, -1f);
            }
           
            CalcMarginEffects();
        }

        /// <summary>
        /// Checks if PositionOverGraph
        /// </summary>
        /// <param name="coord"></param>
        /// <returns></returns>
        protected virtual bool PositionOverGraph(CoordXY coord)
        {
            return false;
        }

        [Browsable(false)]
        public LightningChart OwnerChart
        {
            get
            {
                // Can be null. SetControlSize and the scroll-bar helpers check m_Chart before
                // using it.
                return m_Chart;
            }
        }

        internal ElvaRo.RenderingDefinitions.PointFloat ControlSize
        {
            [DebuggerStepThrough]
            get
            {
                return m_ptControlSize;
            }
        }

        protected virtual void CalcMarginEffects()
        {
            // Nothing is computed without a valid chart, so MarginsRect and its centre keep their
            // previous values.
            if (!ChartExtensions.IsValid(this.m_Chart, false)) return;
            
            // ViewXY also subtracts the padding of the chart's m_viewXY on every side. Example
            // without padding: a 800x600 control with margins left 80, top 30, right 30 and bottom
            // 60 gives MarginsRect at (80, 30), sized 690x510.
            if (this is ViewXY.ViewXY)
            {
                this.MarginsRect = new RectangleRD(this.m_margins.Left, this.m_margins.Top, ControlSize.X - m_margins.Right - this.m_margins.Left -
                    m_Chart.m_viewXY.m_iPaddingLeft - m_Chart.m_viewXY.m_iPaddingRight,
                    ControlSize.Y - m_margins.Bottom - this.m_margins.Top - m_Chart.m_viewXY.m_iPaddingBottom - m_Chart.m_viewXY.m_iPaddingTop);
            } 
            else
            {
                this.MarginsRect = new RectangleRD(this.m_margins.Left, this.m_margins.Top, ControlSize.X - m_margins.Right - this.m_margins.Left,
                    ControlSize.Y - m_margins.Bottom - this.m_margins.Top);
            }

            // The centre is half the size added to the top-left corner: (690/2 + 80, 510/2 + 30) =
            // (425, 285) for the example above.
            ptMarginsRectCenter = (ChartExtensions.SizeAsPoint(this.MarginsRect) / 2.0f) + ChartExtensions.TopLeft(this.MarginsRect);
        }

        internal virtual DataCursor.DataCursor FetchAssociatedDataCursor()
        {
            // Base views have no data cursor, so
            // IsAssociatedDataCursorVisible(FetchAssociatedDataCursor()) is false, and
            // HandleDeviceMove forces no update for one.
            return null;
        }

        internal virtual bool IsAssociatedDataCursorVisible(DataCursor.DataCursor dt)
        {
            // A cursor counts only when it exists, is visible and is not tracking in real time.
            return dt != null && dt.m_bVisible && !dt.m_bRealtimeTracking;
        }

        internal bool HandleMouseMovedOrButtonDownOnLegend(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LegendBoxBase legendBox, LegendBoxObject legendBoxObject, bool bIsOutsideGraphArea)
        {
            // Hit-tests the title, then the entry, then the icon, stopping at the first that
            // matches. After a title or entry hit, ProcessUserInteraction runs on the legend box
            // with IsOver, and the result is true whatever that call returns.
            bool bHandled = false;
            if (legendBoxObject.HandleMouseOverTitle(eventArguments, legendBox, this))
                bHandled = true;
            if (!bHandled && legendBoxObject.HandleMouseOver(eventArguments, legendBox, this))
                bHandled = true;

            // An icon hit while m_bMoveFromSeriesTitle is false returns true to stop the caller's
            // search but skips ProcessUserInteraction. With m_bMoveFromSeriesTitle true, an icon
            // hit changes nothing and false is returned.
            bool bFilteredHandling = bHandled;
            if (!bHandled && legendBoxObject.HandleMouseOverIcon(eventArguments, legendBox, this))
            {
                if (!legendBox.m_bMoveFromSeriesTitle)
                {
                    // We don't want to pass events from the texts
                    bFilteredHandling = true;
                    bHandled = false;
                }
            }

            if (bHandled)
            {
                if (legendBox.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver, true, bIsOutsideGraphArea, false))
                    return true;
            }

            return bFilteredHandling;
        }

        internal bool HandleMouseMovedOnLegendBox(int mouseX, int mouseY, LegendBoxBase legendBox, UserInteractiveObject handledObject, System.Collections.IEnumerator interiorObjects, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            // nvjhw and nvjhx are cleared on every call that has a legend box, before the
            // visibility checks, so their old values never survive a move that the box ignores.
            if (legendBox == null)
                return false;

            legendBox.nvjhw = null;
            legendBox.nvjhx = null;

            // Returns at once for a hidden or non-interactive box, or for the box the caller
            // already handled.
            if (!legendBox.m_bVisible || !legendBox.m_bUserInteraction || handledObject == legendBox)
                return false;

            bool bHighlightChanged = false;
            // Title pass: every item is visited. The first item whose title is under the pointer
            // is highlighted and all the others are unhighlighted, so at most one item of this box
            // ends the pass highlighted.
            if (legendBox.LegendBoxTitleStateUpdateEnabled())
            {
                bool bTitleFound = false;
                // lmtgx is saved, set to -1 while highlights change, and restored after the loop;
                // the loop contains no return, so the restore is reached.
                int iUpdateCounter = this.m_Chart.lmtgx;
                this.m_Chart.lmtgx = -1;
                legendBox.nvjii = false;

                while (interiorObjects.MoveNext())
                {
                    LegendBoxObject lbObject = (LegendBoxObject)interiorObjects.Current;
                    bool bWasHighlighted = false;
                    bool bIsHighlighted = false;
                    UserInteractiveObject item = lbObject.m_objSeries as UserInteractiveObject;
                    if (item != null)
                    {
                        bWasHighlighted = item.m_bOver;
                        IHighlightingItemInt highlightingItem = item as IHighlightingItemInt;
                        if (highlightingItem != null)
                        {
                            if (!bTitleFound && lbObject.HandleMouseMove(mouseX, mouseY, legendBox, this))
                            {
                                highlightingItem.SetHighlighted(true);
                                bHighlightChanged = true;
                                bTitleFound = true;
                                legendBox.m_currentlyHighlightedIcon = LegendBoxInteractionItem.Title;
                                legendBox.m_currentlyHighlightedItem = lbObject.m_objSeries;
                            }
                            else
                            {
                                highlightingItem.SetHighlighted(false);
                                if (bWasHighlighted != item.m_bOver)
                                    bHighlightChanged = true;
                            }
                            bIsHighlighted = item.m_bOver;
                        }
                    }

                    // InvokeSeriesTitleEvent fires only when an item's highlight actually flipped.
                    // Items that are not UserInteractiveObject keep both flags false and never
                    // fire it.
                    if (bWasHighlighted != bIsHighlighted)
                        legendBox.InvokeSeriesTitleEvent(bIsHighlighted, item);
                }

                this.m_Chart.lmtgx = iUpdateCounter;

                // A title hit captures the legend box as HighlightedItem only if nothing else
                // holds the capture. It also ends the move here, before the scroll bars or the box
                // itself are tried.
                if (bTitleFound)
                {
                    legendBox.m_eInteractionPrev = legendBox.m_eInteraction;
                    legendBox.nvjii = true;
                    if (this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
                        this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = legendBox;
                    return true;
                }
            }

            // An idle box that still has nvjii set unhighlights every item. This enumerates
            // interiorObjects a second time through Reset, so callers must pass an enumerator that
            // supports Reset.
            if (legendBox.nvjii && legendBox.m_eInteraction == UserInteractiveObject.InteractionState.Idle)
            {
                interiorObjects.Reset();
                while (interiorObjects.MoveNext())
                {
                    IHighlightingItemInt highlightingItem = ((LegendBoxObject)interiorObjects.Current).m_objSeries as IHighlightingItemInt;
                    if (highlightingItem != null)
                        highlightingItem.SetHighlighted(false);
                }
                legendBox.nvjii = false;
            }

            // Next come the box's scroll bars, then the box itself. When either takes the move, a
            // highlight change from the title pass sets m_bFireUserInteractiveEvent on the box. If
            // neither takes it, the result is whether any highlight changed.
            if (this.HandleDeviceMoveOnLegendBoxScrollBars(legendBox, eventArguments, bIsOutsideGraphArea))
            {
                if (bHighlightChanged)
                    legendBox.m_bFireUserInteractiveEvent = true;
                return true;
            }

            if (this.HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, legendBox))
            {
                if (bHighlightChanged)
                    legendBox.m_bFireUserInteractiveEvent = true;
                return true;
            }

            return bHighlightChanged;
        }

        /// <summary>
        /// Main interaction handling method for the view.
        /// </summary>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="eventType">eventType</param>
        /// <param name="chart">chart</param>
        /// <returns>True if event's been handled; otherwise false.</returns>
        internal virtual bool HandleDeviceMove(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Input is ignored while a valid chart's lmtfr differs from dgjsz.phltk. A null chart
            // also yields false, before any state changes.
            if (ChartExtensions.IsValid(this.m_Chart, false) && this.m_Chart.lmtfr != LightningChart.dgjsz.phltk)
                return false;

            bool bDevicehandled = false;
            if (this.m_Chart == null)
                return bDevicehandled;

            // Starts from the subclass's UpdateObjectsOnDeviceMovedAllowed. The branches below
            // raise or override this flag, and it finally decides whether ExecPropertyChanged is
            // called.
            bool bOnSeriesUpdate = this.UpdateObjectsOnDeviceMovedAllowed();

            // Snapshot of the previous capture, taken before the branches below overwrite
            // HighlightedItem. At the end it is compared with the new capture to find an object
            // that lost the pointer.
            this.m_mouseOverUserInteractiveObject_LastTime = this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem;

            UserInteractiveObject userInteractedMibBackup;
            UserInteractiveObject userInteractedMibNow;
            bool bRefreshAfterCursor;

            // Increment chart's update counter to block unnecessary rendering requests.
            lock (this.m_Chart.m_renderingStateLock)
            {
                // Every return after this increment comes after the matching decrement further
                // down, so the counter is balanced on each return path.
                this.m_Chart.lmtgx++;
            }

            // Remove reference to user interactive object if it is not being interacted anymore.
            if (this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem != null && eventType == UserInteractiveDeviceEventType.Moved)
            {
                // On a move, a captured object is released unless it is dragging, resizing,
                // rotating or in one of the selecting states, so those gestures keep receiving
                // moves after the pointer leaves the object. A held value that is not a
                // UserInteractiveObject is always released.
                UserInteractiveObject interacted = this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
                if (interacted != null)
                {
                    if (interacted.m_eInteraction != UserInteractiveObject.InteractionState.Drag &&
                        interacted.m_eInteraction != UserInteractiveObject.InteractionState.Resize &&
                        interacted.m_eInteraction != UserInteractiveObject.InteractionState.Rotate &&
                        interacted.m_eInteraction != UserInteractiveObject.InteractionState.Selecting &&
                        interacted.m_eInteraction != UserInteractiveObject.InteractionState.ContextMenuSelecting &&
                        interacted.m_eInteraction != UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting)
                    {
                        this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                    }
                }
                else
                {
                    this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                }
            }

            this.m_bUserInteractiveDeviceIsOverGraph = PositionOverGraph(eventArguments.Position);

            userInteractedMibBackup = this.m_mouseOverUserInteractiveObject_LastTime as UserInteractiveObject;
            userInteractedMibNow = null;
            bRefreshAfterCursor = true;

            // Move: the subclass hook runs first. If it captured an idle object,
            // m_mouseOverUserInteractiveObject_LastTime is cleared; userInteractedMibBackup was
            // copied earlier, so the cleanup at the end still sees the previous object.
            if (eventType == UserInteractiveDeviceEventType.Moved)
            {
                if (UserInteractiveDeviceMoved(eventArguments, eventType, chart))
                {
                    bDevicehandled = true;
                    if (this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is UserInteractiveObject)
                    {
                        UserInteractiveObject userInteractive = this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
                        if (userInteractive.m_eInteraction == UserInteractiveObject.InteractionState.Idle)
                        {
                            this.m_mouseOverUserInteractiveObject_LastTime = null;
                        }
                        // Handle cursor
                        userInteractive.SetProperCursor();

                        // An object that asks to fire its interaction event forces the redraw flag
                        // on.
                        if (userInteractive.m_bFireUserInteractiveEvent)
                            bOnSeriesUpdate = true;
                    }
                }

                if (this.m_Chart.m_chartType == ActiveView.ViewXY && this.m_Chart.m_viewXY.anabi == View2D.trkou.anabk)
                {
                    bOnSeriesUpdate |= this.m_Chart.m_viewXY.natqw;
                }

                // A visible, non-realtime data cursor always sets the redraw flag on a move, and
                // an XY view also records that the crosshair handled the pointer.
                if (this.IsAssociatedDataCursorVisible(this.FetchAssociatedDataCursor()))
                {
                    bOnSeriesUpdate = true;
                    ViewXY.ViewXY viewXY = this as ViewXY.ViewXY;
                    if (viewXY != null)
                    {
                        viewXY.m_bMouseHandledByCrosshair = true;
                    }
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonDown)
            {
                // Button down: the capture is cleared and the current object saved in Temp before
                // the hook runs. If the hook reports handling but captures nothing, the old
                // current object is idled, deselected if it is an annotation, and forgotten. If
                // the hook does not handle the event, the current object is just forgotten.
                this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                this.m_mouseOverUserInteractiveObject_Temp = this.m_mouseOverUserInteractiveObject_Current;

                if (DeviceButtonDown(eventArguments, eventType, chart))
                {
                    bDevicehandled = true;
                    if (this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
                    {
                        SetInteractiveObjectToIdle(this.m_mouseOverUserInteractiveObject_Current);
                        AnnotationBase currentAnnotation = this.m_mouseOverUserInteractiveObject_Current as AnnotationBase;
                        if (currentAnnotation != null)
                        {
                            currentAnnotation.m_bSelected = false;
                        }
                        this.m_mouseOverUserInteractiveObject_Current = null;
                        if (this.m_Chart.m_chartType == ActiveView.ViewXY)
                            bOnSeriesUpdate |= this.m_Chart.m_viewXY.anabi == View2D.trkou.anabl && this.m_Chart.m_viewXY.natqw;
                    }
                }
                else
                    this.m_mouseOverUserInteractiveObject_Current = null;
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                // Button up: after the hook, an XY view's anabi is reset to amwmd in every case.
                // Only when it held anabm does natqw replace the redraw flag and also set
                // bRefreshAfterCursor.
                this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;

                if (DeviceButtonUp(eventArguments, eventType, chart))
                {
                    bDevicehandled = true;
                }
                else
                {
                    this.m_mouseOverUserInteractiveObject_Current = null;
                }

                if (this.m_Chart.m_chartType == ActiveView.ViewXY)
                {
                    ViewXY.ViewXY viewXY = this.m_Chart.m_viewXY;
                    if (viewXY.anabi == View2D.trkou.anabm)
                    {
                        bOnSeriesUpdate = viewXY.natqw;
                        bRefreshAfterCursor = bOnSeriesUpdate;
                    }
                    viewXY.anabi = View2D.trkou.amwmd;
                }

                // OnDeviceButtonReleased runs for button up and single click, but not for double
                // click.
                this.OnDeviceButtonReleased();

                // Objects left idle after the release have their draw data freed: the newly
                // captured one and, if different, the one captured when this call began.
                if (this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is UserInteractiveObject)
                {
                    UserInteractiveObject userInteractive = this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
                    if (userInteractive.m_eInteraction == UserInteractiveObject.InteractionState.Idle)
                    {
                        DisposeUserInteractiveObject(userInteractive);
                    }
                }
                
                if (this.m_mouseOverUserInteractiveObject_LastTime != this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem && this.m_mouseOverUserInteractiveObject_LastTime is UserInteractiveObject)
                {
                    UserInteractiveObject userInteractiveSecond = this.m_mouseOverUserInteractiveObject_LastTime as UserInteractiveObject;
                    if (userInteractiveSecond.m_eInteraction == UserInteractiveObject.InteractionState.Idle)
                    {
                        DisposeUserInteractiveObject(userInteractiveSecond);
                    }
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
            {
                this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                this.m_mouseOverUserInteractiveObject_Temp = this.m_mouseOverUserInteractiveObject_Current;

                // Click: a successful hook makes the captured object the current one and stores
                // the event arguments in its m_tievent. A failed hook forgets the current object.
                if (DeviceButtonClicked(eventArguments, eventType, chart))
                {
                    // Make sure this is not the same obj as earlier
                    if ((object)this.m_mouseOverUserInteractiveObject_Current != this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem)
                    {
                        this.m_mouseOverUserInteractiveObject_Current = this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
                    }

                    if (this.m_mouseOverUserInteractiveObject_Current != null)
                    {
                        this.m_mouseOverUserInteractiveObject_Current.m_tievent = eventArguments;
                    }

                    bDevicehandled = true;
                }
                else
                {
                    this.m_mouseOverUserInteractiveObject_Current = null;
                }

                this.OnDeviceButtonReleased();
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
            {
                this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                this.m_mouseOverUserInteractiveObject_Temp = this.m_mouseOverUserInteractiveObject_Current;

                // Double click repeats the click handling, but it always overwrites the current
                // object with HighlightedItem, possibly null, and does not call
                // OnDeviceButtonReleased.
                if (DeviceButtonDoubleClicked(eventArguments, eventType, chart))
                {
                    this.m_mouseOverUserInteractiveObject_Current = this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
                    if (this.m_mouseOverUserInteractiveObject_Current != null)
                    {
                        this.m_mouseOverUserInteractiveObject_Current.m_tievent = eventArguments;
                    }

                    bDevicehandled = true;
                }
                else
                {
                    this.m_mouseOverUserInteractiveObject_Current = null;
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
            {
                // Wheel: a handled scroll always sets the redraw flag.
                this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                if (WheelScrolled(eventArguments, chart))
                {
                    bDevicehandled = true;
                    bOnSeriesUpdate = true;
                }
            }

            lock (this.m_Chart.m_renderingStateLock)
            {
                this.m_Chart.lmtgx--;
            }

            if (bDevicehandled)
            {
                // Legend title and checkbox actions take priority, and the method returns early
                // when one runs. On that path it notifies for any non-move event or when the
                // redraw flag is set, and calls IsItemActive on the legend box only for non-move
                // events. The final lmtfp check is not reached.
                if (this.HandleLegendBoxInnerInteraction(this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem, eventType, eventArguments))
                {
                    if (bOnSeriesUpdate || eventType != UserInteractiveDeviceEventType.Moved)
                        this.ExecPropertyChanged(this, this, 0u, "");

                    if (this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is LegendBoxBase)
                    {
                        LegendBoxBase legendBox = this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as LegendBoxBase;
                        if (eventType != UserInteractiveDeviceEventType.Moved)
                        {
                            legendBox.IsItemActive();
                        }
                    }
                    return true;
                }

                // When another UserInteractiveObject replaced the previous capture, the previous
                // object adds its fire-event flag to the redraw flag. If it was not idle, it is
                // idled with IdleOver recorded as its previous state. Its draw data is freed in
                // either case.
                userInteractedMibNow = this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
                if (userInteractedMibNow != null)
                {
                    if (userInteractedMibBackup != null && userInteractedMibBackup != userInteractedMibNow)
                    {
                        bOnSeriesUpdate |= userInteractedMibBackup.m_bFireUserInteractiveEvent;
                        if (userInteractedMibBackup.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            SetInteractiveObjectToIdle(userInteractedMibBackup);
                            userInteractedMibBackup.m_eInteractionPrev = UserInteractiveObject.InteractionState.IdleOver;
                        }
                        userInteractedMibBackup.IsItemActive();
                        DisposeUserInteractiveObject(userInteractedMibBackup);
                    }

                    if (!userInteractedMibNow.IsItemActive() && userInteractedMibNow is AnnotationBase)
                    {
                        AnnotationBase annotation = userInteractedMibNow as AnnotationBase;
                        if (annotation.m_eInteraction == UserInteractiveObject.InteractionState.Resize ||
                            annotation.m_eInteraction == UserInteractiveObject.InteractionState.Rotate)
                        {
                            if (eventType == UserInteractiveDeviceEventType.ButtonDown)
                            {
                                annotation.pabmg();
                            }
                        }
                    }

                    userInteractedMibNow.SetProperCursor();

                    bOnSeriesUpdate |= userInteractedMibNow.m_bFireUserInteractiveEvent;

                    // The current object's draw data is freed only when the redraw flag is set at
                    // this point; the later check on lmtcq and lmtgx can still clear that flag.
                    if (bOnSeriesUpdate)
                    {
                        DisposeUserInteractiveObject(userInteractedMibNow);
                    }
                }
                else if (this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is Maps.MapItem)
                {
                    // A map item sets the redraw flag only when the capture moved to a different
                    // item.
                    bOnSeriesUpdate |= this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem != this.m_mouseOverUserInteractiveObject_LastTime;
                }
                else
                {
                    // Handled with nothing capturable: the cursor is updated, and the redraw flag
                    // is forced on unless the button-up branch cleared bRefreshAfterCursor.
                    UpdateCursor(bDevicehandled, userInteractedMibNow);
                    bOnSeriesUpdate |= bRefreshAfterCursor;
                }
            }
            else if (userInteractedMibBackup != null)
            {
                // Nothing was handled, but an object held the pointer before, so it is released
                // and the redraw flag set. On a move it is idled unless it is dragging. On other
                // events it is idled unless it is an annotation, so annotations keep their state
                // on button events elsewhere.
                if (this.HandleLegendBoxInnerInteraction(userInteractedMibBackup, eventType, eventArguments))
                {
                    SetInteractiveObjectToIdle(userInteractedMibBackup);
                    userInteractedMibBackup.SetProperCursor();
                    this.ExecPropertyChanged(this, this, 0u, "");
                    return true;
                }

                bOnSeriesUpdate = true;
                if (eventType == UserInteractiveDeviceEventType.Moved && userInteractedMibBackup.m_eInteraction != UserInteractiveObject.InteractionState.Drag)
                {
                    SetInteractiveObjectToIdle(userInteractedMibBackup);
                }
                else if (!(userInteractedMibBackup is AnnotationBase) && eventType != UserInteractiveDeviceEventType.Moved)
                {
                    SetInteractiveObjectToIdle(userInteractedMibBackup);
                }

                if (userInteractedMibBackup.m_bFireUserInteractiveEvent)
                {
                    DisposeUserInteractiveObject(userInteractedMibBackup);
                }
                userInteractedMibBackup.IsItemActive();
                userInteractedMibBackup.SetProperCursor();
            }
            else
            {
                UpdateCursor(bDevicehandled, userInteractedMibNow);
            }

            // Final check: a set redraw flag survives only if lmtcq is 0 or lmtgx is not positive.
            // Example: lmtcq 1 with lmtgx 2 cancels it, while lmtcq 0 keeps it whatever lmtgx
            // holds. lmtfp forces the notification even when the flag is false.
            if (bOnSeriesUpdate && ChartExtensions.IsValid(this.m_Chart, false))
            {
                bOnSeriesUpdate = this.m_Chart.lmtcq == 0 || !(this.m_Chart.lmtgx > 0);
            }

            if (bOnSeriesUpdate || (ChartExtensions.IsValid(this.m_Chart, false) && this.m_Chart.lmtfp))
            {
                this.ExecPropertyChanged(this, this, 0u, "");
            }

            return bDevicehandled;
        }

        internal virtual void OnDeviceButtonReleased()
        {
        }

        internal bool HandleLegendBoxClick(UserInteractiveDeviceEventArgs eventArguments, LegendBoxBase args)
        {
            // True only for a release of the primary button over a legend checkbox while nvjhw is
            // set. A null legend box gives false.
            return (args != null && eventArguments.IsButtonReleased(UserInteractiveDeviceButton.Primary) && args.nvjhw != null
               && args.m_currentlyHighlightedIcon == LegendBoxInteractionItem.CheckBox);
        }

        private bool HandleLegendBoxInnerInteraction(object userObject, UserInteractiveDeviceEventType eventType, UserInteractiveDeviceEventArgs eventArguments)
        {
            // Title activity is checked first and wins: with nvjhx set, the title highlighted and
            // m_bMoveFromSeriesTitle false, xychq runs with the event type. Otherwise a primary
            // release over a checkbox with nvjhw set runs xychp. Anything else, including objects
            // that are not legend boxes, returns false.
            if (userObject is LegendBoxBase)
            {
                LegendBoxBase legendBox = userObject as LegendBoxBase;
                if (legendBox.nvjhx != null && legendBox.m_currentlyHighlightedIcon == LegendBoxInteractionItem.Title && !legendBox.m_bMoveFromSeriesTitle)
                {
                    legendBox.xychq(eventType);
                    return true;
                }
                if (eventArguments.IsButtonReleased(UserInteractiveDeviceButton.Primary) && legendBox.nvjhw != null
                    && legendBox.m_currentlyHighlightedIcon == LegendBoxInteractionItem.CheckBox)
                {
                    legendBox.xychp();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the mouse cursor according to the object under the mouse and the current interaction of the view.
        /// </summary>
        /// <param name="areArgumentsHandled"></param>
        /// <param name="currentMouseOverObject"></param>
        private void UpdateCursor(bool areArgumentsHandled, UserInteractiveObject currentMouseOverObject)
        {
            // Both operands are evaluated because & is used; the branch needs a handled event and
            // a non-null object under the pointer.
            if (currentMouseOverObject != null & areArgumentsHandled)
            {
                // While the current object is an XY series and the pointer is over an axis, the
                // cursor is DragDrop when that axis differs from the series' own axis of the same
                // direction, allows series drag-drop, is in the RectLine overlap state, and the
                // series allows dragging. Otherwise it is No while the series is dragging or
                // selecting, and Default in other cases.
                if (m_mouseOverUserInteractiveObject_Current is SeriesBaseXY)
                {
                    SeriesBaseXY seriesXY = m_mouseOverUserInteractiveObject_Current as SeriesBaseXY;

                    if (currentMouseOverObject is AxisY)
                    {
                        AxisY axisY = currentMouseOverObject as AxisY;
                        // Set the cursor to Drag & Drop if the axis under mouse cursor is not the same as the axis that
                        // the series belong to and the series can be dropped on it.
                        if (axisY != seriesXY.m_axisY && axisY.m_bAllowSeriesDragDrop && axisY.m_eOverlapState == AxisXYBase.OverlapState.RectLine && !seriesXY.m_bDisableDragging)
                        {
                            SetChartCursor(MouseCursors.DragDrop);
                            return;
                        }
                        if (m_mouseOverUserInteractiveObject_Current.m_eInteraction == UserInteractiveObject.InteractionState.Drag ||
                            m_mouseOverUserInteractiveObject_Current.m_eInteraction == UserInteractiveObject.InteractionState.Selecting)
                        {
                            SetChartCursor(MouseCursors.No);
                            return;
                        }
                        SetChartCursor(MouseCursors.Default);
                        return;
                    }

                    if (currentMouseOverObject is AxisX)
                    {
                        AxisX axisX = currentMouseOverObject as AxisX;
                        if (axisX != seriesXY.m_axisX && axisX.m_bAllowSeriesDragDrop && axisX.m_eOverlapState == AxisXYBase.OverlapState.RectLine && !seriesXY.m_bDisableDragging)
                        {
                            SetChartCursor(MouseCursors.DragDrop);
                            return;
                        }
                        if (m_mouseOverUserInteractiveObject_Current.m_eInteraction == UserInteractiveObject.InteractionState.Drag ||
                            m_mouseOverUserInteractiveObject_Current.m_eInteraction == UserInteractiveObject.InteractionState.Selecting)
                        {
                            SetChartCursor(MouseCursors.No);
                            return;
                        }
                        SetChartCursor(MouseCursors.Default);
                        return;
                    }

                    // Over any other object, the object chooses its own cursor.
                    currentMouseOverObject.SetProperCursor();
                    return;
                }

                currentMouseOverObject.SetProperCursor();
                return;
            }

            // Nothing was handled: a current object keeps its own cursor, unless it is idle, which
            // restores Default.
            if (m_mouseOverUserInteractiveObject_Current != null)
            {
                if (m_mouseOverUserInteractiveObject_Current.m_eInteraction == UserInteractiveObject.InteractionState.Idle)
                {
                    SetChartCursor(MouseCursors.Default);
                    return;
                }
                m_mouseOverUserInteractiveObject_Current.SetProperCursor();
                return;
            }

            // No object is involved, so the view type chooses the cursor. XY tries the zoom cursor
            // when anabi is anabk, or when zoom is on either button with nothing under the
            // pointer. It then tries the pan cursor when anabi is anabo and natrj is set, and
            // falls back to Default only with nothing under the pointer.
            if (this is ViewXY.ViewXY)
            {
                ViewXY.ViewXY viewXY = this as ViewXY.ViewXY;
                bool isZoomEnabled = viewXY.m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom || viewXY.m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom;

                bool bHandleCursor = false;
                var renderingSize = this.m_Chart.GetModifierKeys();
                if (viewXY.anabi == View2D.trkou.anabk || (isZoomEnabled && currentMouseOverObject == null))
                {
                    bHandleCursor = viewXY.ZoomingIntent(renderingSize);
                }

                if (!bHandleCursor && viewXY.anabi == View2D.trkou.anabo && viewXY.natrj)
                {
                    bHandleCursor = viewXY.PanningIntent(renderingSize);
                }

                if (!bHandleCursor && currentMouseOverObject == null)
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }
            else if (this is ViewRound.ViewRoundBase)
            {
                (this as ViewRound.ViewRoundBase).UpdateCursor(currentMouseOverObject);
            }
            // Check whether it is a 3D view
            else if (this is View3D.View3D)
            {
                // 3D view: Rotate while rotating. During an active device action it shows Pan for
                // any pan action, Cross when natxl has a zoom box style, and otherwise leaves the
                // cursor as it is. With no action it shows Default.
                View3D.View3D view3d = this as View3D.View3D;
                if (view3d.m_bRotationInProgress)
                {
                    SetChartCursor(MouseCursors.Rotate);
                    return;
                }

                if (view3d.m_userInteractiveDeviceAction != UserInteractiveDeviceButtonAction3D.None)
                {
                    if (view3d.m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.Pan
                        || view3d.m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY
                        || view3d.m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ
                        || view3d.m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
                    {
                        SetChartCursor(MouseCursors.Pan);
                    }
                    else if (view3d.natxl != ElvaRo.RenderingDefinitions.ZoomBoxStyle.None)
                    {
                        SetChartCursor(MouseCursors.Cross);
                    }
                    return;
                }

                SetChartCursor(MouseCursors.Default);
            }
            // .. or this is a 3D Pie view.
            else if (this is ViewPie3D.ViewPie3D)
            {
                // 3D pie: Rotate while rotating, Pan for any device action, otherwise Default.
                ViewPie3D.ViewPie3D view3dPie = this as ViewPie3D.ViewPie3D;

                if (view3dPie.m_bRotationInProgress)
                {
                    SetChartCursor(MouseCursors.Rotate);
                    return;
                }

                if (view3dPie.m_userInteractiveDeviceAction != UserInteractiveDeviceButtonAction3D.None)
                {
                    SetChartCursor(MouseCursors.Pan);
                    return;
                }

                SetChartCursor(MouseCursors.Default);
            }
            else
            {
                SetChartCursor(MouseCursors.Default);
            }
        }

        /// <summary>
        ///   Sets the chart's mouse cursor.
        /// </summary>
        /// <param name="cursor">Cursor to set.</param>
        internal virtual void SetChartCursor(System.Windows.Forms.Cursor cursor)
        {   
            // The cursor is assigned only if the chart is valid, the cursor differs, and
            // m_bAllowInternalMouseCursorChange is set; with that option off, this view never
            // changes the chart cursor.
            if (ChartExtensions.IsValid(this.m_Chart, false) && this.m_Chart.Cursor != cursor && this.m_Chart.m_chartOptions.m_bAllowInternalMouseCursorChange)
            {
                this.m_Chart.Cursor = cursor;
            }
        }

        internal virtual bool UpdateObjectsOnDeviceMovedAllowed()
        {
            // Base views report false, so in the base a plain move does not by itself set the
            // redraw flag.
            return false;
        }

        private static void DisposeUserInteractiveObject(UserInteractiveObject interactiveObject)
        {
            // Frees draw data chosen by type: XY and round series with FreeDrawData(false), axes
            // with FreeDrawData(). Any other type, annotations included, is left untouched.
            if (interactiveObject is SeriesBaseXY)
                (interactiveObject as SeriesBaseXY).FreeDrawData(false);
            else if (interactiveObject is SeriesBaseRound)
                (interactiveObject as ViewRound.RoundItemBase).FreeDrawData(false);
            else if (interactiveObject is AxisBase)
                (interactiveObject as AxisBase).FreeDrawData();
        }

        /// <summary>
        /// Handles device moved interactions for View.
        /// </summary>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="eventType">eventType</param>
        /// <param name="chart">chart</param>
        /// <returns>True if event's been handled; otherwise false.</returns>
        protected virtual bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            return false;
        }

        /// <summary>
        /// Checks whether mouse moved on same coordinate (can be used for HitTest etc.)
        /// </summary>
        /// <param name="iMouseX">Mouse X coordinate</param>
        /// <param name="iMouseY">Mouse Y coordinate</param>
        /// <returns>True if mouse cursor has not moved; otherwise false</returns>
        protected bool MoveOnSameCoordinate(int iMouseX, int iMouseY)
        {
            // Counts consecutive calls at the stored position. Moves to (10,10), (10,10), (10,10)
            // give counts 0, 1 and 2, so only the third returns true and applies lmtlv as the
            // cursor when it is set. A different position resets the count, and the position is
            // stored on every call.
            bool bMouseIsNotMoving = false;
            if (iMouseX == this.m_pnLastMouseMove.X && iMouseY == this.m_pnLastMouseMove.Y)
            {
                this.m_iCountOfOnMouseMoveCoordOnSameLocation++;
                if (this.m_iCountOfOnMouseMoveCoordOnSameLocation >= 2)
                {
                    if (this.m_Chart.lmtlv != null)
                        SetChartCursor(this.m_Chart.lmtlv);
                    bMouseIsNotMoving = true;
                }
            }
            else
                this.m_iCountOfOnMouseMoveCoordOnSameLocation = 0;
            this.m_pnLastMouseMove.X = iMouseX;
            this.m_pnLastMouseMove.Y = iMouseY;
            return bMouseIsNotMoving;
        }

        /// <summary>
        /// Handles ScrollBars on legend box on Device Move event.
        /// </summary>
        /// <param name="legendBox">LegendBox</param>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="bIsOutsideGraphArea">bIsOutsideGraphArea</param>
        /// <returns>True if event's been handled; otherwise false.</returns>
        protected bool HandleDeviceMoveOnLegendBoxScrollBars(LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea)
        {
            // The horizontal bar is tried first, then the vertical one, and the first that takes
            // the move wins. A bar whose scroll box is being dragged becomes the chart's
            // m_currentlyInteractingScrollBar.
            if (legendBox.m_horizontalScrollBar != null)
            {
                if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, legendBox.m_horizontalScrollBar))
                {
                    if (legendBox.m_horizontalScrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eScrollBoxScroll)
                        this.m_Chart.m_currentlyInteractingScrollBar = legendBox.m_horizontalScrollBar;
                    return true;
                }
            }

            if (legendBox.m_verticalScrollBar != null)
            {
                if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, legendBox.m_verticalScrollBar))
                {
                    if (legendBox.m_verticalScrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eScrollBoxScroll)
                        this.m_Chart.m_currentlyInteractingScrollBar = legendBox.m_verticalScrollBar;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Handles device move event on horizontal (top-side) ScrollBars.
        /// </summary>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="bIsOutsideGraphArea">bIsOutsideGraphArea</param>
        /// <param name="mibHandled">Already handled object</param>
        /// <returns>True if event's been handled; otherwise false.</returns>
        protected virtual bool HandleHorizontalScrollBarsDeviceMove(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled)
        {
            if (this.m_Chart != null && this.m_Chart.m_listHorizontalScrollBars != null)
            {
                int nCount = this.m_Chart.m_listHorizontalScrollBars.Count;
                IList<HorizontalScrollBar> listHorizontalScrollBars = this.m_Chart.m_listHorizontalScrollBars;
                // Walks from the last bar to the first, skipping the one the caller already
                // handled, and the first bar that takes the move ends the search. Example: with
                // bars [A, B, C] and mibHandled B, C is tried, then A.
                for (int i = nCount - 1; 0 <= i; i--)
                {
                    HorizontalScrollBar hscrollBar = listHorizontalScrollBars[i];

                    if (mibHandled == hscrollBar)
                        continue;

                    if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, hscrollBar))
                    {
                        if (hscrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eScrollBoxScroll)
                            this.m_Chart.m_currentlyInteractingScrollBar = hscrollBar;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Handles device move event on vertical (left-side) ScrollBars.
        /// </summary>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="bIsOutsideGraphArea">bIsOutsideGraphArea</param>
        /// <param name="mibHandled">mibHandled</param>
        /// <returns>True if event's been handled; otherwise false.</returns>
        protected virtual bool HandleVerticalScrollBarsDeviceMove(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled)
        {
            if (this.m_Chart != null && this.m_Chart.m_listVerticalScrollBars != null)
            {
                int nCount = this.m_Chart.m_listVerticalScrollBars.Count;
                IList<VerticalScrollBar> listVerticalScrollBars = this.m_Chart.m_listVerticalScrollBars;
                // Same reverse walk and skip as the horizontal version.
                for (int i = nCount - 1; i >= 0; i--)
                {
                    VerticalScrollBar vscrollBar = listVerticalScrollBars[i];

                    if (mibHandled == vscrollBar)
                        continue;

                    if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, vscrollBar))
                    {
                        if (vscrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eScrollBoxScroll)
                            this.m_Chart.m_currentlyInteractingScrollBar = vscrollBar;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Handles a device button down on a legend box.
        /// </summary>
        /// <param name="mouseX">Mouse X coordinate</param>
        /// <param name="mouseY">Mouse Y coordinate</param>
        /// <param name="legendBox">Currently relevant LegendBox</param>
        /// <param name="interiorObjects"> enumerator of all legend's objects</param>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="eventType">eventType</param>
        /// <param name="bIsOutsideGraphArea">bIsOutsideGraphArea</param>
        /// <returns>True if event's been handled; otherwise false.</returns>
        internal bool HandleMouseButtonDownOnLegend(int mouseX, int mouseY, LegendBoxBase legendBox, System.Collections.IEnumerator interiorObjects, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            // The over-me flag is cleared first and set again only when the pointer is inside
            // nvjhs, edges included. A box the pointer has left therefore ends up unflagged, even
            // when it is hidden or non-interactive.
            legendBox.MouseMvedOverMe(false);
            if (!legendBox.m_bVisible || !legendBox.m_bUserInteraction)
                return false;

            bool bHandled = false;
            if (mouseX >= legendBox.nvjhs.X && mouseX <= legendBox.nvjhs.Right &&
                mouseY >= legendBox.nvjhs.Y && mouseY <= legendBox.nvjhs.Bottom)
            {
                legendBox.MouseMvedOverMe(true);
                // Items are tried until one handles the event. If none does, the box's scroll bars
                // get the button down, then the box itself.
                while (!bHandled && interiorObjects.MoveNext())
                {
                    LegendBoxObject lbObject = (LegendBoxObject)interiorObjects.Current;
                    if (lbObject != null && HandleMouseMovedOrButtonDownOnLegend(eventArguments, eventType, legendBox, lbObject, bIsOutsideGraphArea))
                        bHandled = true;
                }
            }

            if (!bHandled)
                bHandled = HandleDeviceButtonDownOnLegendBoxScrollBars(legendBox, eventArguments, eventType, bIsOutsideGraphArea)
                    || HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, legendBox);

            // A handled result is also written to eventArguments.Handled; a false result leaves
            // that flag as the caller set it.
            if (bHandled)
                eventArguments.Handled = true;
            return bHandled;
        }

        internal bool HandleMouseButtonClickedOnLegend(int mouseX, int mouseY, LegendBoxBase legendBox, System.Collections.IEnumerator interiorObjects, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            legendBox.MouseMvedOverMe(false);
            if (!legendBox.m_bVisible || !legendBox.m_bUserInteraction)
                return false;

            bool bHandled = false;
            if (mouseX >= legendBox.nvjhs.X && mouseX <= legendBox.nvjhs.Right &&
                mouseY >= legendBox.nvjhs.Y && mouseY <= legendBox.nvjhs.Bottom)
            {
                legendBox.MouseMvedOverMe(true);
                while (!bHandled && interiorObjects.MoveNext())
                {
                    LegendBoxObject lbObject = (LegendBoxObject)interiorObjects.Current;
                    if (lbObject != null && this.HandleMouseMovedOrButtonDownOnLegend(eventArguments, eventType, legendBox, lbObject, bIsOutsideGraphArea))
                        bHandled = true;
                }
            }

            // Click: after the items come the scroll bars. Failing those, the box itself processes
            // the click and is captured when it leaves Idle.
            if (!bHandled)
                bHandled = this.HandleDeviceButtonClickedOnLegendBoxScrollBars(legendBox, eventArguments, eventType, bIsOutsideGraphArea);

            if (!bHandled)
            {
                legendBox.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);
                if (legendBox.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                {
                    this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = legendBox;
                    bHandled = true;
                }
            }

            if (bHandled)
                eventArguments.Handled = true;
            return bHandled;
        }

        internal bool HandleLegendMouseButtonUp(int mouseX, int mouseY, LegendBoxBase legendBox,
            System.Collections.IEnumerator interiorObjects, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea,
            ref bool mousedObjectFirst, ref bool exit)
        {
            legendBox.MouseMvedOverMe(false);
            if (!legendBox.m_bVisible || !legendBox.m_bUserInteraction)
                return false;

            bool bHandled = false;
            if (mouseX >= legendBox.nvjhs.X && mouseX <= legendBox.nvjhs.Right &&
                mouseY >= legendBox.nvjhs.Y && mouseY <= legendBox.nvjhs.Bottom)
            {
                legendBox.MouseMvedOverMe(true);
                while (!bHandled && interiorObjects.MoveNext())
                {
                    LegendBoxObject lbObject = (LegendBoxObject)interiorObjects.Current;
                    // A primary release over a checkbox toggles the visibility of the entry's
                    // item, when that item implements IVisible.
                    if (lbObject != null && this.HandleMouseMovedOrButtonDownOnLegend(eventArguments, eventType, legendBox, lbObject, bIsOutsideGraphArea))
                    {
                        if (this.HandleLegendBoxClick(eventArguments, legendBox))
                        {
                            IVisible itemAsVisible = lbObject.m_objSeries as IVisible;
                            if (itemAsVisible != null)
                            {
                                itemAsVisible.SetVisible(!itemAsVisible.IsVisible);
                            }
                        }
                        bHandled = true;
                    }
                }
            }

            // exit is passed by ref and may already be true on entry. In that case the scroll bars
            // still get the release, the box step is skipped, and the result is true.
            if (!bHandled)
            {
                HandleDeviceButtonUpOnLegendBoxScrollBars(legendBox, eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit);
                bHandled = exit;
            }

            if (!bHandled)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, legendBox);
                bHandled = exit;
            }

            if (bHandled)
                eventArguments.Handled = true;
            return bHandled;
        }

        /// <summary>
        /// Handles Button-down event.
        /// </summary>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="eventType">eventType</param>
        /// <param name="chart">chart</param>
        /// <returns>True if event's been handled; otherwise false.</returns>
        protected virtual bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            //  This is for mouse clicking feature
            this.m_pnMouseDownCoord = this.m_Chart.lmtfd.ToPointInt(gtaww.rcjfj);
            // The base version stores the pointer position in m_pnMouseDownCoord, clears the
            // capture and reports nothing handled.
            this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
            return false;
        }

        protected virtual bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            return false;
        }

        /// <summary>
        /// Handles device button up event on horizontal (top-side) ScrollBars.
        /// </summary>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="eventType">eventType</param>
        /// <param name="bIsOutsideGraphArea">bIsOutsideGraphArea</param>
        /// <param name="mousedObjectFirst">mousedObjectFirst</param>
        /// <param name="exit">exit</param>
        protected void HandleHorizontalScrollBarsDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool mousedObjectFirst, ref bool exit)
        {
            if (this.m_Chart != null && this.m_Chart.m_listHorizontalScrollBars != null)
            {
                int nCount = this.m_Chart.m_listHorizontalScrollBars.Count;
                IList<HorizontalScrollBar> listHorizontalScrollBars = this.m_Chart.m_listHorizontalScrollBars;
                // Every bar gets the release, with no early stop, so a bar whose scroll box was
                // dragged is released even when another bar also handled the release. Afterwards
                // no scroll bar counts as interacting.
                for (int i = nCount - 1; 0 <= i; i--)
                {
                    HorizontalScrollBar hscrollBar = listHorizontalScrollBars[i];

                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, hscrollBar);
                }

                this.m_Chart.m_currentlyInteractingScrollBar = null;
            }
        }

        /// <summary>
        /// Handles device button up event on legend box's ScrollBars
        /// </summary>
        /// <param name="legendBox">LegendBox</param>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="eventType">eventType</param>
        /// <param name="bIsOutsideGraphArea">bIsOutsideGraphArea</param>
        /// <param name="mousedObjectFirst">mousedObjectFirst</param>
        /// <param name="exit">exit</param>
        protected void HandleDeviceButtonUpOnLegendBoxScrollBars(LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool mousedObjectFirst, ref bool exit)
        {
            // Each existing legend bar gets the release, and m_currentlyInteractingScrollBar is
            // cleared after each one.
            if (legendBox.m_horizontalScrollBar != null)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, legendBox.m_horizontalScrollBar);
                this.m_Chart.m_currentlyInteractingScrollBar = null;
            }

            if (legendBox.m_verticalScrollBar != null)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, legendBox.m_verticalScrollBar);
                this.m_Chart.m_currentlyInteractingScrollBar = null;
            }
        }

        /// <summary>
        /// Handles device button up event on vertical (left-side) ScrollBars.
        /// </summary>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="eventType">eventType</param>
        /// <param name="bIsOutsideGraphArea">bIsOutsideGraphArea</param>
        /// <param name="mousedObjectFirst">mousedObjectFirst</param>
        /// <param name="exit">exit</param>
        protected void HandleVerticalScrollBarsDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool mousedObjectFirst, ref bool exit)
        {
            if (this.m_Chart != null && this.m_Chart.m_listVerticalScrollBars != null)
            {
                int nCount = this.m_Chart.m_listVerticalScrollBars.Count;
                IList<VerticalScrollBar> listVerticalScrollBars = this.m_Chart.m_listVerticalScrollBars;
                for (int i = nCount - 1; i >= 0; i--)
                {
                    VerticalScrollBar vscrollBar = listVerticalScrollBars[i];

                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref mousedObjectFirst, ref exit, vscrollBar);
                }

                this.m_Chart.m_currentlyInteractingScrollBar = null;
            }
        }

        protected virtual bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            //  This is for mouse clicking feature
            this.m_pnMouseClickedCoord = chart.lmtfd.ToPointInt(gtaww.rcjfj);

            // The base click stores the pointer position in m_pnMouseClickedCoord and reports
            // nothing handled. DeviceButtonDoubleClicked forwards here in the base, so double
            // clicks overwrite that position too.
            return false;
        }

        /// <summary>
        /// Handles device button click event on horizontal (top-side) ScrollBars.
        /// </summary>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="eventType">eventType</param>
        /// <param name="bIsOutsideGraphArea">bIsOutsideGraphArea</param>
        /// <returns>True if event's been handled; otherwise false.</returns>
        protected bool HandleHorizontalScrollBarsDeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (this.m_Chart != null && this.m_Chart.m_listHorizontalScrollBars != null)
            {
                int nCount = this.m_Chart.m_listHorizontalScrollBars.Count;
                IList<HorizontalScrollBar> listHorizontalScrollBars = this.m_Chart.m_listHorizontalScrollBars;
                for (int i = nCount - 1; 0 <= i; i--)
                {
                    HorizontalScrollBar hscrollBar = listHorizontalScrollBars[i];

                    // Only bars with user interaction get the click, and the first that leaves
                    // Idle is captured and returned. When none does,
                    // m_currentlyInteractingScrollBar is cleared.
                    if (hscrollBar.m_bUserInteraction)
                    {
                        hscrollBar.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);
                        if (hscrollBar.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = hscrollBar;
                            return true;
                        }
                    }
                }

                this.m_Chart.m_currentlyInteractingScrollBar = null;
            }

            return false;
        }

        protected bool HandleDeviceButtonClickedOnLegendBoxScrollBars(LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            bool bHandled = false;
            // The horizontal bar goes first: it is captured if it leaves Idle, and otherwise the
            // interacting bar is cleared. The vertical bar is tried only if the horizontal one did
            // not take the click, and for it the interacting bar is cleared when it has no user
            // interaction.
            if (legendBox.m_horizontalScrollBar != null && legendBox.m_horizontalScrollBar.m_bUserInteraction)
            {
                legendBox.m_horizontalScrollBar.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);
                if (legendBox.m_horizontalScrollBar.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                {
                    this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = legendBox.m_horizontalScrollBar;
                    bHandled = true;
                }
                else
                {
                    this.m_Chart.m_currentlyInteractingScrollBar = null;
                }
            }

            if (bHandled)
                return true;

            if (legendBox.m_verticalScrollBar != null)
            {
                if (legendBox.m_verticalScrollBar.m_bUserInteraction)
                {
                    legendBox.m_verticalScrollBar.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);
                    if (legendBox.m_verticalScrollBar.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                    {
                        this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = legendBox.m_verticalScrollBar;
                        bHandled = true;
                    }
                }
                else
                {
                    this.m_Chart.m_currentlyInteractingScrollBar = null;
                }
            }

            if (bHandled)
                return true;

            return false;
        }

        /// <summary>
        /// Handles device button click event on vertical (left-side) ScrollBars.
        /// </summary>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="eventType">eventType</param>
        /// <param name="bIsOutsideGraphArea">bIsOutsideGraphArea</param>
        /// <returns>True if event's been handled; otherwise false.</returns>
        protected bool HandleVerticalScrollBarsDeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (this.m_Chart != null && this.m_Chart.m_listVerticalScrollBars != null)
            {
                int nCount = this.m_Chart.m_listVerticalScrollBars.Count;
                IList<VerticalScrollBar> listVerticalScrollBars = this.m_Chart.m_listVerticalScrollBars;
                // Reverse walk as for the horizontal bars; capture and clearing follow the same
                // rules.
                for (int i = nCount - 1; 0 <= i; i--)
                {
                    VerticalScrollBar vscrollBar = listVerticalScrollBars[i];

                    if (vscrollBar.m_bUserInteraction)
                    {
                        vscrollBar.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);
                        if (vscrollBar.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = vscrollBar;
                            return true;
                        }
                    }
                }

                this.m_Chart.m_currentlyInteractingScrollBar = null;
            }

            return false;
        }

        protected virtual bool DeviceButtonDoubleClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Base views treat a double click as a single click.
            return DeviceButtonClicked(eventArguments, eventType, chart);
        }

        public virtual bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            // Base views do not use the wheel, so HandleDeviceMove leaves the handled and redraw
            // flags unchanged for it.
            return false;
        }

        /// <summary>
        /// Passes a device move to the item and captures it if it became interacted.
        /// </summary>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="bIsOutsideGraphArea">bIsOutsideGraphArea</param>
        /// <param name="item">item</param>
        /// <returns>True if event's been handled; otherwise false.</returns>
        protected virtual bool HandleDeviceMoveAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            // Items without user interaction never take a move.
            if (!item.m_bUserInteraction)
                return false;

            bool bHandled = false;
            // An XY annotation that is not limited to the graph margins is always treated as
            // inside the graph area.
            if (item is AnnotationXY && !(item as AnnotationXY).m_bLimitInsideGraphMargins)
            {
                bIsOutsideGraphArea = false;
            }

            // The item is always told the event is a move with unknown position status and decides
            // its own state. The state it ends in decides the result.
            item.ProcessUserInteraction(eventArguments, UserInteractiveDeviceEventType.Moved, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);

            // Any active or hover state counts as handled. The item is captured only if nothing
            // holds the capture, so the first handler wins.
            if (item.m_eInteraction == UserInteractiveObject.InteractionState.IdleOver ||
                item.m_eInteraction == UserInteractiveObject.InteractionState.Drag ||
                item.m_eInteraction == UserInteractiveObject.InteractionState.Resize ||
                item.m_eInteraction == UserInteractiveObject.InteractionState.Rotate ||
                item.m_eInteraction == UserInteractiveObject.InteractionState.Selecting ||
                item.m_eInteraction == UserInteractiveObject.InteractionState.ContextMenuSelecting ||
                item.m_eInteraction == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting ||
                item.m_eInteraction == UserInteractiveObject.InteractionState.Selected)
            {
                bHandled = true;
                if (this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
                    this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = item;
            }
            else if (item.m_eInteraction == UserInteractiveObject.InteractionState.IdleOver ||
                item.m_eInteraction == UserInteractiveObject.InteractionState.Release)
            {
                if (this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
                    this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = item;
                bHandled = true;
            }
            else if (item.m_eInteraction == UserInteractiveObject.InteractionState.Idle && this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == item)
            {
                if (item is AnnotationBase)
                {
                    if (!(item as AnnotationBase).m_bSelected)
                        this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                }
                else
                {
                    this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                }
            }

            return bHandled;
        }

        /// <summary>
        /// Passes a device button down to the item and captures it if it became interacted.
        /// </summary>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="bIsOutsideGraphArea">bIsOutsideGraphArea</param>
        /// <param name="item">item</param>
        /// <returns>True if event's been handled; otherwise false.</returns>
        protected virtual bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
        {
            if (!item.m_bUserInteraction)
                return false;

            if (item is AnnotationXY && !(item as AnnotationXY).m_bLimitInsideGraphMargins)
            {
                bIsOutsideGraphArea = false;
            }

            // The item always receives ButtonDown as the event type, with unknown position status.
            item.ProcessUserInteraction(eventArguments, UserInteractiveDeviceEventType.ButtonDown, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);

            if (item.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
            {
                // A non-idle item is captured when the capture is free, and always when it is a
                // legend box or a band whose border is under the pointer. The previous current
                // object is idled if it differs, and the item becomes current. A non-idle item
                // that loses to an existing capture returns false.
                if (this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null || item is LegendBoxBase || (item is Band && (item as Band).m_bIsOverBorder))
                {
                    this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = item;
                    if (this.m_mouseOverUserInteractiveObject_Current != item)
                        SetInteractiveObjectToIdle(this.m_mouseOverUserInteractiveObject_Current);
                    this.m_mouseOverUserInteractiveObject_Current = item;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Handles device button down event on legend box's ScrollBars
        /// </summary>
        /// <param name="legendBox">LegendBox</param>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="eventType">eventType</param>
        /// <param name="bIsOutsideGraphArea">bIsOutsideGraphArea</param>
        /// <returns>True if event's been handled; otherwise false.</returns>
        protected bool HandleDeviceButtonDownOnLegendBoxScrollBars(LegendBoxBase legendBox, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            // Horizontal bar first, then vertical. As for moves, a bar dragging its scroll box
            // becomes the interacting bar.
            if (legendBox.m_horizontalScrollBar != null)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, legendBox.m_horizontalScrollBar))
                {
                    if (legendBox.m_horizontalScrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eScrollBoxScroll)
                        this.m_Chart.m_currentlyInteractingScrollBar = legendBox.m_horizontalScrollBar;
                    return true;
                }
            }

            if (legendBox.m_verticalScrollBar != null)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, legendBox.m_verticalScrollBar))
                {
                    if (legendBox.m_verticalScrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eScrollBoxScroll)
                        this.m_Chart.m_currentlyInteractingScrollBar = legendBox.m_verticalScrollBar;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Handles device button down event on horizontal (top-side) ScrollBars.
        /// </summary>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="eventType">eventType</param>
        /// <param name="bIsOutsideGraphArea">bIsOutsideGraphArea</param>
        /// <returns>True if event's been handled; otherwise false.</returns>
        protected bool HandleHorizontalScrollBarsDeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (this.m_Chart != null && this.m_Chart.m_listHorizontalScrollBars != null)
            {
                int nCount = this.m_Chart.m_listHorizontalScrollBars.Count;
                IList<HorizontalScrollBar> listHorizontalScrollBars = this.m_Chart.m_listHorizontalScrollBars;
                // Reverse walk with no skip; the first bar that takes the button down wins.
                for (int i = nCount - 1; 0 <= i; i--)
                {
                    HorizontalScrollBar hscrollBar = listHorizontalScrollBars[i];
                    if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, hscrollBar))
                    {
                        if (hscrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eScrollBoxScroll)
                            this.m_Chart.m_currentlyInteractingScrollBar = hscrollBar;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Handles device button down event on vertical (left-side) ScrollBars.
        /// </summary>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="eventType">eventType</param>
        /// <param name="bIsOutsideGraphArea">bIsOutsideGraphArea</param>
        /// <returns>True if event's been handled; otherwise false.</returns>
        protected bool HandleVerticalScrollBarsDeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea)
        {
            if (this.m_Chart != null && this.m_Chart.m_listVerticalScrollBars != null)
            {
                int nCount = this.m_Chart.m_listVerticalScrollBars.Count;
                IList<VerticalScrollBar> listVerticalScrollBars = this.m_Chart.m_listVerticalScrollBars;
                for (int i = nCount - 1; i >= 0; i--)
                {
                    VerticalScrollBar vscrollBar = listVerticalScrollBars[i];
                    if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, vscrollBar))
                    {
                        if (vscrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eScrollBoxScroll)
                            this.m_Chart.m_currentlyInteractingScrollBar = vscrollBar;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Passes a device button up to the item.
        /// </summary>
        /// <param name="eventArguments">eventArguments</param>
        /// <param name="eventType">eventType</param>
        /// <param name="bIsOutsideGraphArea">bIsOutsideGraphArea</param>
        /// <param name="interactedObjectFirst">interactedObjectFirst</param>
        /// <param name="bExit">bExit</param>
        /// <param name="item">item</param>
        protected virtual void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, UserInteractiveObject item)
        {
            // Items without user interaction are skipped without touching either flag.
            if (item.m_bUserInteraction)
            {
                // bExit also becomes true when this item held the capture, even if it then does
                // not process the release.
                bExit = bExit | this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == item;
                if (item.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false))
                {
                    // Only the first item that processes the release keeps its state. With
                    // interactedObjectFirst true on entry, the first responder skips idling and
                    // clears the flag, and each later responder in the same pass is idled.
                    if (!interactedObjectFirst)
                        SetInteractiveObjectToIdle(item);
                    interactedObjectFirst = false;

                    bExit = true;
                    
                    // A responder is captured only if the capture is free.
                    if (this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
                        this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = item;
                }
            }
        }

        /// <summary>
        /// Sets interactive object's status to normal
        /// </summary>
        /// <param name="mib">UserInteractiveObject to set as normal.</param>
        protected static void SetInteractiveObjectToIdle(UserInteractiveObject mib)
        {
            // Null is ignored. The previous state is recorded only when the object was not already
            // idle, so idling twice keeps the real last state.
            if (mib == null)
                return;

            if (mib.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
            {
                mib.m_eInteractionPrev = mib.m_eInteraction;
                mib.m_eInteraction = UserInteractiveObject.InteractionState.Idle;
            }
            // The fire-event flag is set on every call, even for an object that was already idle.
            mib.m_bFireUserInteractiveEvent = true;

            // Type-specific reset: XY axes clear mouse action and overlap state, 3D axes drop drag
            // mode and hit part and set m_bNeedsRedraw, bands clear the border hit, and XY series
            // free their draw data.
            if (mib is AxisXYBase)
            {
                (mib as AxisXYBase).m_enumMouseActionState = AxisXYBase.AxisAction.Idle;
                (mib as AxisXYBase).m_eOverlapState = AxisXYBase.OverlapState.NotOver;
            }
            else if (mib is Axis3DBase)
            {
                (mib as Axis3DBase).m_dragMode = Axis3DBase.DragMode.None;
                (mib as Axis3DBase).m_hitPart = Axis3DBase.HitPart.None;
                (mib as Axis3DBase).m_bNeedsRedraw = true;
            }
            else if (mib is AnnotationBase)
            {
                (mib as AnnotationBase).m_bFireUserInteractiveEvent = true;
            }
            else if (mib is Band)
            {
                (mib as Band).m_bIsOverBorder = false;
            }
            else if (mib is SeriesBaseXY)
            {
                (mib as SeriesBaseXY).FreeDrawData(false);
            }
        }

        /// <summary>
        /// Stops currently interacting user interactive object (if any) and sets the remembered objects to idle.
        /// </summary>
        internal virtual void StopUserInteraction()
        {
            // The captured object is idled, asked IsItemActive, and released.
            if (this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph != null && this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is UserInteractiveObject)
            {
                UserInteractiveObject tmp = this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
                SetInteractiveObjectToIdle(tmp);
                tmp.IsItemActive();
                this.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
            }

            m_pnLastMouseMove = new PointInt(int.MinValue, int.MinValue);

            // All three remembered objects are idled before being forgotten.
            // SetInteractiveObjectToIdle ignores nulls, and a LastTime value that is not a
            // UserInteractiveObject arrives here as null.
            SetInteractiveObjectToIdle(this.m_mouseOverUserInteractiveObject_LastTime as UserInteractiveObject);
            SetInteractiveObjectToIdle(this.m_mouseOverUserInteractiveObject_Temp);
            SetInteractiveObjectToIdle(this.m_mouseOverUserInteractiveObject_Current);

            this.m_mouseOverUserInteractiveObject_LastTime = null;
            this.m_mouseOverUserInteractiveObject_Temp = null;
            this.m_mouseOverUserInteractiveObject_Current = null;
        }

        internal void RecalculateAnnotationsOrder(AnnotationBase newCrosshairTargetObject, string action, ViewBase views)
        {
            // Copies the view's annotation list, moves the target, and writes the result back. For
            // polar and 3D views m_listAnnotations must be non-null. XY and 3D pie views read a
            // null list as empty, and an empty list means the target is not found and nothing
            // changes.
            List<AnnotationBase> annotationList = null;
            if (views is ViewXY.ViewXY)
            {
                ViewXY.ViewXY viewXy = (views as ViewXY.ViewXY);
                int countAnnotations = (viewXy.m_listAnnotations != null) ? viewXy.m_listAnnotations.Count : 0;
                annotationList = new List<AnnotationBase>(countAnnotations);

                for (int i = 0; i < countAnnotations; i++)
                {
                    annotationList.Add(viewXy.m_listAnnotations[i]);
                }
            }
            else if (views is ViewPolar.ViewPolarBase)
            {
                ViewPolar.ViewPolarBase viewPolar = (views as ViewPolar.ViewPolarBase);
                int countAnnotations = viewPolar.m_listAnnotations.Count;
                annotationList = new List<AnnotationBase>(countAnnotations);

                for (int i = 0; i < countAnnotations; i++)
                {
                    annotationList.Add(viewPolar.m_listAnnotations[i]);
                }
            }
            else if (views is View3D.View3D)
            {
                View3D.View3D view3D = (views as View3D.View3D);
                int countAnnotations = view3D.m_listAnnotations.Count;
                annotationList = new List<AnnotationBase>(countAnnotations);

                for (int i = 0; i < countAnnotations; i++)
                {
                    annotationList.Add(view3D.m_listAnnotations[i]);
                }
            }
            else if (views is ViewPie3D.ViewPie3D)
            {
                ViewPie3D.ViewPie3D view3DPie = (views as ViewPie3D.ViewPie3D);
                int countAnnotations = (view3DPie.m_listAnnotations != null) ? view3DPie.m_listAnnotations.Count : 0;
                annotationList = new List<AnnotationBase>(countAnnotations);

                for (int i = 0; i < countAnnotations; i++)
                {
                    annotationList.Add(view3DPie.m_listAnnotations[i]);
                }
            }

            if (annotationList == null) return;

            // Unsupported view types and a target that is not in the list return without changes.
            int position = annotationList.IndexOf(newCrosshairTargetObject);
            if (position < 0) return;

            // action is compared with the enum member names. With [A, B, C, D] and target B:
            // BringToFront gives [A, C, D, B], MoveFront gives [A, C, B, D], and MoveBack and
            // SendToBack both give [B, A, C, D]. At an end of the list the matching moves change
            // nothing, and an unknown action writes the list back unchanged.
            if (action == OrderChangeAction.BringToFront.ToString())
            {
                annotationList.RemoveAt(position);
                annotationList.Add(newCrosshairTargetObject);
            }
            else if (action == OrderChangeAction.MoveBack.ToString())
            {
                if (position > 0)
                {
                    annotationList.RemoveAt(position);
                    annotationList.Insert(position - 1, newCrosshairTargetObject);
                }
            }
            else if (action == OrderChangeAction.MoveFront.ToString())
            {
                if (position < annotationList.Count - 1)
                {
                    annotationList.RemoveAt(position);
                    annotationList.Insert(position + 1, newCrosshairTargetObject);
                }
            }
            else if (action == OrderChangeAction.SendToBack.ToString())
            {
                if (position > 0)
                {
                    annotationList.RemoveAt(position);
                    annotationList.Insert(0, newCrosshairTargetObject);
                }
            }

            // The view's own list is cleared and refilled in the new order, each element cast to
            // that view's annotation type.
            if (views is ViewXY.ViewXY)
            {
                ViewXY.ViewXY viewXy = (views as ViewXY.ViewXY);
                if (viewXy.m_listAnnotations != null)
                {
                    viewXy.m_listAnnotations.Clear();
                }
                int added = annotationList.Count;
                for(int i = 0; i<added; i++)
                {
                    viewXy.m_listAnnotations.Add(annotationList[i] as AnnotationXY);
                }
            }
            else if (views is ViewPolar.ViewPolarBase)
            {
                ViewPolar.ViewPolarBase viewPolar = (views as ViewPolar.ViewPolarBase);
                viewPolar.m_listAnnotations.Clear();
                int added = annotationList.Count;
                for (int i = 0; i < added; i++)
                {
                    viewPolar.m_listAnnotations.Add(annotationList[i] as AnnotationPolar);
                }
            }
            else if (views is View3D.View3D)
            {
                View3D.View3D view3D = (views as View3D.View3D);
                view3D.m_listAnnotations.Clear();
                int added = annotationList.Count;
                for (int i = 0; i < added; i++)
                {
                    view3D.m_listAnnotations.Add(annotationList[i] as Annotation3D);
                }
            }
            else if (views is ViewPie3D.ViewPie3D)
            {
                ViewPie3D.ViewPie3D view3DPie = (views as ViewPie3D.ViewPie3D);
                if (view3DPie.m_listAnnotations != null)
                {
                    view3DPie.m_listAnnotations.Clear();
                }
                int added = annotationList.Count;
                for (int i = 0; i < added; i++)
                {
                    view3DPie.m_listAnnotations.Add(annotationList[i] as Annotation3DPie);
                }
            }
        }

        protected virtual void ItemListChanged(object sender, ListChangedEventArgs e)
        {
            // The sender is passed on as the changed object.
            this.ExecPropertyChanged(this, sender, 0u, "");
        }

        /// <summary>
        /// Calculates the margins from the legend box and title positions when margins are auto-sized.
        /// </summary>
        internal void CalcAutoMargins(ChartTitle title, LegendBoxBase legendBox, ref int marginLeft, ref int marginTop, ref int marginRight, ref int marginBottom)
        {
            // Without auto-sizing, the outputs are copied from m_rectMargins and the stored
            // margins are left alone.
            if (!m_bAutoSizeMargins)
            {
                marginLeft = (int)this.m_rectMargins.Left;
                marginTop = (int)this.m_rectMargins.Top;
                marginRight = (int)this.m_rectMargins.Right;
                marginBottom = (int)this.m_rectMargins.Bottom;
                return;
            }

            // Auto-sizing starts from zero on every side, so only the legend box and title
            // contribute. legendBox is read before its visibility check and must not be null.
            marginLeft = 0;
            marginTop = 0;
            marginRight = 0;
            marginBottom = 0;

            int legendWidth = legendBox.m_iWidth;
            int legendHeight = legendBox.m_iHeight;

            if (legendBox.m_bVisible)
            {
                // A visible legend box widens the side or sides it sits on: a corner widens both
                // its horizontal and vertical side, a centred position only one. Example: TopRight
                // with a 150x40 box gives right 150 and top 40.
                switch (legendBox.m_position)
                {
                    case LegendBoxPosition.TopLeft:
                        marginLeft = Math.Max(marginLeft, legendWidth);
                        marginTop = Math.Max(marginTop, legendHeight);
                        break;
                    case LegendBoxPosition.TopCenter:
                        marginTop = Math.Max(marginTop, legendHeight);
                        break;
                    case LegendBoxPosition.TopRight:
                        marginRight = Math.Max(marginRight, legendWidth);
                        marginTop = Math.Max(marginTop, legendHeight);
                        break;
                    case LegendBoxPosition.BottomLeft:
                        marginLeft = Math.Max(marginLeft, legendWidth);
                        marginBottom = Math.Max(marginBottom, legendHeight);
                        break;
                    case LegendBoxPosition.BottomCenter:
                        marginBottom = Math.Max(marginBottom, legendHeight);
                        break;
                    case LegendBoxPosition.BottomRight:
                        marginRight = Math.Max(marginRight, legendWidth);
                        marginBottom = Math.Max(marginBottom, legendHeight);
                        break;
                    case LegendBoxPosition.LeftCenter:
                        marginLeft = Math.Max(marginLeft, legendWidth);
                        break;
                    case LegendBoxPosition.RightCenter:
                        marginRight = Math.Max(marginRight, legendWidth);
                        break;
                    default:
                        break;
                }
            }

            if (title != null && title.m_bVisible)
            {
                // A visible title adds its height to the top when the legend is on the upper side
                // and the title's align value is 0 to 4. It adds to the bottom when the legend is
                // on the lower side and the value is 7 to 11. natzw height is used when positive,
                // otherwise the text rectangle height, so the box above plus natzw height 25 gives
                // top 65.
                if (legendBox.IsPositionUpperSideOfView() && 0 <= (int)title.m_enumAlign && (int)title.m_enumAlign <= 4)
                {
                    if (0f < title.natzw.Height)
                        marginTop += (int)title.natzw.Height;
                    else if (0f < title.m_rectText.Height)
                        marginTop += (int)title.m_rectText.Height;
                }
                else if (legendBox.IsPositionBottomSideOfView() && 7 <= (int)title.m_enumAlign && (int)title.m_enumAlign <= 11)
                {
                    if (0f < title.natzw.Height)
                        marginBottom += (int)title.natzw.Height;
                    else if (0f < title.m_rectText.Height)
                        marginBottom += (int)title.m_rectText.Height;
                }
            }

            // Results are stored as device pixels, with no DPI scaling or clamping.
            // HandleMarginsChanged then keeps this m_margins because auto-sizing is on.
            this.m_iMarginLeft = marginLeft;
            this.m_iMarginTop = marginTop;
            this.m_iMarginRight = marginRight;
            this.m_iMarginBottom = marginBottom;
            this.m_margins = new System.Windows.Forms.Padding(this.m_iMarginLeft, this.m_iMarginTop, this.m_iMarginRight, this.m_iMarginBottom);
            HandleMarginsChanged();
        }

        // wsnvz: the item groups of the view's legend box number legendBoxIndex (LanneRen.Series3DAndLegend DrawLegendBoxEntries draws them,
        // LegendBoxLayoutCalculator.MeasureLegendBox measures them; a group of Kind 0 has no category title). Each view hands its
        // lists in its legend's order: uncategorised, one untitled group of every shown item in LegendBoxOrderIndex order;
        // categorised, one titled group per list that has a shown item. The base view has no legend items.
        internal virtual List<LegendItemGroup> wsnvz(int legendBoxIndex) { return null; }

        /// <summary>
        /// Kind 0 puts every matching item from all lists into one untitled group, added only if it
        /// is non-empty. Any other kind makes one titled group per list, in argument order,
        /// skipping lists with no match. Null lists are skipped, and items must be non-null, shown
        /// and belong to legendBoxIndex. Each group is then ordered by LegendBoxOrderIndex.
        /// Example: with a non-zero kind, lists (x order 2, y order 1; "Lines") and (null; "Bars")
        /// give one group "Lines" holding y then x.
        /// </summary>
        internal static List<LegendItemGroup> MakeLegendItemGroups(int legendBoxIndex, gtaxf kind, params Tuple<IEnumerable<ILegendBoxItem>, string>[] lists)
        {
            List<LegendItemGroup> groups = new List<LegendItemGroup>();
            LegendItemGroup all = new LegendItemGroup();
            foreach (Tuple<IEnumerable<ILegendBoxItem>, string> list in lists)
            {
                if (list.Item1 == null)
                    continue;
                LegendItemGroup group = kind == 0 ? all : new LegendItemGroup() { Kind = kind, Title = list.Item2 };
                foreach (ILegendBoxItem item in list.Item1)
                {
                    if (item != null && item.IsShownInLegendBox && item.LegendBoxIndex == legendBoxIndex)
                        group.Items.Add(item);
                }
                if (kind != 0 && 0 < group.Items.Count)
                    groups.Add(group);
            }
            if (0 < all.Items.Count)
                groups.Add(all);
            foreach (LegendItemGroup group in groups)
                group.Items = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(group.Items, item => item.LegendBoxOrderIndex)); // stable
            return groups;
        }

        internal static Tuple<IEnumerable<ILegendBoxItem>, string> LegendList(IEnumerable<ILegendBoxItem> items, string title)
        {
            return Tuple.Create(items, title);
        }
    }
}
