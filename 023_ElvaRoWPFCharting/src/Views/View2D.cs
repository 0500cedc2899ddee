/*
 * Serves as the abstract base for 2D chart views and owns the graph background fill, a GDI bitmap,
 * and the zoom and pan state with its rectangle resources. Construction builds a default linear
 * gradient background and then calls the abstract CreateZoomPanOptions. Leaving the
 * rectangle-zooming state, freeing draw data and disposal each release the zoom rectangles. Margin
 * helpers turn the view's pixel margins and the chart's client size into rectangles in pixels or
 * device-independent units.
 */
namespace ElvaRo.WPF.Charting.Views
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows;
    using UIColor = System.Windows.Media.Color;
    using ElvaRo.WPF.Charting.SeriesXY;
    using ElvaRo.WPF.Charting.Titles;
    using ElvaRo.WPF.Charting.Views.ViewXY;
    using ElvaRo.WPF.Charting.TypeConverters;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.TypeInterfaces;

    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    [Serializable, TypeConverter(typeof(GeneralTypeConverter)), Description("XY graph view. Allows super-fast data visualization in XY graph.")]
    public abstract class View2D : ViewBase
    {
        internal enum ZoomPanStates
        {
            Idle,
            Pressed,
            RectangleZooming,
            Panning,
            RightZooming,
            WheelZooming,
            UpdatesSuspended,
            Finished
        }
        public enum ObjectType
        {
            Axis,
            Series,
            LegendBox,
            Sectors
        }
        internal Fill m_fillGraph;
        private ZoomPanStates m_ZoomPanStateInternal;
        internal Bitmap m_bitmapForm;
        internal bool m_bResizing;
        internal bool m_bLastRenderGDI;
        [NonSerialized]
        internal RectangleRD m_clientRectZoomStart;
        [NonSerialized]
        internal RectangleRD m_clientRectZoomCurrent;
        [NonSerialized]
        internal ZoomPanRect m_ZoomRectAzoomPanNewOld;
        [NonSerialized]
        internal ZoomPanRect m_ZoomRectBzoomPan;

        /// <summary>
        /// Called from the base constructor, so an override runs before the derived constructor
        /// body; the derived field initializers have already run.
        /// </summary>
        protected abstract void CreateZoomPanOptions();

        internal ZoomPanStates m_ZoomPanState
        {
            get { return m_ZoomPanStateInternal; }
            set
            {
                // Acts only on a real change. Leaving RectangleZooming frees the zoom rectangles,
                // so they are not kept into the next state.
                if (m_ZoomPanStateInternal != value)
                {
                    if (m_ZoomPanStateInternal == ZoomPanStates.RectangleZooming) { FreeZoomDrawData(); }
                    m_ZoomPanStateInternal = value;
                }
            }
        }

        /// <summary>
        /// Default constructor. Set Owner and Container before using.
        /// </summary>
        public View2D() 
        {
            ViewConstructor();
        }
        /// <summary>
        /// Chart's constructor. Set Owner and Container before using.
        /// </summary>
        /// <param name="owner">Chart containing this viewXY</param>
        public View2D(LanneRen owner) : base(owner)
        {
            ViewConstructor();
        }
        private void ViewConstructor()
        {
            // The background is built before the zoom options, since both constructors route
            // through here.
            BuildGraphBackground();
            CreateZoomPanOptions();
        }
        private void BuildGraphBackground()
        {
            // Any existing fill is disposed before it is replaced.
            if (m_fillGraph != null) { m_fillGraph.Dispose(); }
            m_fillGraph = new Fill(this);
            // Each pair of UI and render color fields is passed by reference, so both are set by
            // one call.
            ChartTools.SetColor(ref m_fillGraph.m_colorUI, DefaultColors.Fill_View2D_Gradient1Color, ref m_fillGraph.m_color);
            ChartTools.SetColor(ref m_fillGraph.m_colorGradientUI, DefaultColors.Fill_View2D_Gradient2Color, ref m_fillGraph.m_colorGradient);
            m_fillGraph.m_enumGradientFillType = GradientFill.Linear;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_bitmapForm != null) { m_bitmapForm.Dispose(); }
                if (m_fillGraph != null) { m_fillGraph.Dispose(); }
                FreeZoomDrawData();
            }
            m_bitmapForm = null;
            m_fillGraph = null;
            base.Dispose(disposing);
        }
        internal override void ReallowChartUpdatesOnMouseUp()
        {
            // Only the suspended state returns to Idle; every other state is left unchanged.
            if (m_ZoomPanState == ZoomPanStates.UpdatesSuspended) { m_ZoomPanState = ZoomPanStates.Idle; }
        }
        protected void SetGraphBackground(Fill value)
        {
            // The same-instance check keeps the fill from being disposed while it is still
            // assigned. Null clears the background.
            if (value == m_fillGraph) { return; }
            if (m_fillGraph != null) { m_fillGraph.Dispose(); }
            m_fillGraph = value;
            // Re-parenting links the new fill to this view.
            if (m_fillGraph != null) { m_fillGraph.ChangeOwner(this); }
        }
        /// <summary>
        /// Gets a rectangle defining the area inside margins in DIPs. 
        /// </summary>
        [Description("Gets a rectangle defining the area inside margins in DIPs.")]
        public Rect GetMarginsRect(bool useDIP = true)
        {
            Rect r = new Rect();
            if (useDIP)
            {
                if (DevAlive(this.m_chart))
                {
                    // Example with a live device: a left margin of 60 px and an m_dXpixelSizeDIP
                    // of 1.5 give X = 40; a client width of 900 px with margins of 60 and 30 gives
                    // (900 - 90) / 1.5 = 540. Casts truncate, and negative sizes are clamped to 0.
                    r.X = (int)(m_iMarginLeft / m_chart.m_dXpixelSizeDIP);
                    r.Y = (int)(m_iMarginTop / m_chart.m_dYpixelSizeDIP);
                    r.Height = Math.Max((int)((m_chart.m_iClientRectHeightPixel - m_iMarginTop - m_iMarginBottom) / m_chart.m_dYpixelSizeDIP), 0);
                    r.Width = Math.Max((int)((m_chart.m_iClientRectWidthPixel - m_iMarginLeft - m_iMarginRight) / m_chart.m_dXpixelSizeDIP), 0);
                }
                else
                {
                    // Without a live chart, only the position is converted, using the global DPI
                    // factors; the size stays 0.
                    r = new Rect((int)(m_iMarginLeft / DpiHelper.DpiXFactor), (int)(m_iMarginTop / DpiHelper.DpiYFactor), 0, 0);
                }
            }
            else
            {
                // The pixel branch uses the raw margins; width and height are filled only when the
                // chart is alive.
                r.X = m_iMarginLeft;
                r.Y = m_iMarginTop;
                if (DevAlive(this.m_chart))
                {
                    r.Height = Math.Max(m_chart.m_iClientRectHeightPixel - m_iMarginTop - m_iMarginBottom, 0);
                    r.Width = Math.Max(m_chart.m_iClientRectWidthPixel - m_iMarginLeft - m_iMarginRight, 0);
                }
            }
            return r;
        }
        /// <summary>
        /// Same as the pixel branch of GetMarginsRect, but returns a RectangleRD for internal
        /// drawing.
        /// </summary>
        internal RectangleRD GetMarginsClientRect()
        {
            RectangleRD r = new RectangleRD();
            r.X = m_iMarginLeft;
            r.Y = m_iMarginTop;
            if (DevAlive(this.m_chart))
            {
                r.Height = Math.Max(m_chart.m_iClientRectHeightPixel - m_iMarginTop - m_iMarginBottom, 0);
                r.Width = Math.Max(m_chart.m_iClientRectWidthPixel - m_iMarginLeft - m_iMarginRight, 0);
            }
            return r;
        }
        internal override void FreeDrawData()
        {
            if (m_fillGraph != null) { m_fillGraph.FreeNativeResources(); }
            // Axis dynamic data is freed with a flag that is true only when the pending signaling
            // action is ForceFullRepaint.
            FreeAxesDrawRelatedDynamicData(m_type == SignalingActions.SignalingAction.ForceFullRepaint);
            FreeAxisDrawCaptionResources();
            FreeZoomDrawData();
            base.FreeDrawData();
        }
        /// <summary>
        /// Free viewport data resources used by drawAnything.
        /// </summary>
        protected virtual void FreeZoomDrawData()
        {
            // Each rectangle is disposed and then cleared, so the view keeps no reference to a
            // disposed object.
            global::ElvaRo.ResourceDisposeHelper.DisposeObj(m_ZoomRectAzoomPanNewOld);
            m_ZoomRectAzoomPanNewOld = null;
            global::ElvaRo.ResourceDisposeHelper.DisposeObj(m_ZoomRectBzoomPan);
            m_ZoomRectBzoomPan = null;
        }
        internal virtual void FreeBitmapGraphics()
        {
            if (m_bitmapForm != null)
            {
                m_bitmapForm.Dispose();
                m_bitmapForm = null;
            }
            // Set even when no bitmap existed.
            m_bResizing = true;
        }
        internal override bool ChangeOwner(IChartNodeInt newOwner)
        {
            bool ret = base.ChangeOwner(newOwner);
            // Results are ORed, so the method returns true if either the base or the fill reports
            // it.
            if (m_fillGraph != null) { ret |= m_fillGraph.ChangeOwner(this); }
            return ret;
        }
        internal virtual void ResetGraphBackground()
        {
            // Acts only when the fill holds a bitmap fill; otherwise nothing is reset.
            if (m_fillGraph != null && m_fillGraph.m_bitmapFill != null)
            {
                m_fillGraph.m_bitmapFill.Reset();
            }
        }
        /// <summary>
        /// Graph background
        /// </summary>
        [Category("Chart")]
        [Description("Graph background")]
        public Fill GraphBackground
        {
            get { return m_fillGraph; }
            set
            {
                SetGraphBackground(value);
                // Changed is raised even when the same fill is assigned again, although
                // SetGraphBackground then returns early.
                this.Changed(this, this, 0, "");
            }
        }
    }
}
