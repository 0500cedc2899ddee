/*
 * Keeps series drawing across frames by rendering point-line series into an off-screen
 * render-target texture owned by a ViewXY, and also defines the view's render options. A layer
 * adds itself to its owner view's natre list when constructed and removes itself on dispose.
 * RecreateTexture sizes and creates the texture, then ClearLayer sets a pending clear and runs
 * RenderSeries with no series so the chart redraws. RenderSeries keeps only series on the layer's
 * X axis, can order them by Z index, and passes them to the chart after
 * BeginPersistentLayerRendering and before ibixo. Texture handles use -1 for none, and the pending
 * flags decide when the texture is rebuilt before drawing.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    [Serializable]
    public class PersistentSeriesRenderingLayerBase : ChartNode,ILegendBoxItem
    {
        /// <summary>
        /// Owner view and X axis are set only by the two-argument constructor with a non-null view;
        /// they are not serialized, so both are null after deserialization.
        /// </summary>
        [NonSerialized]
        internal ViewXY m_ownerView_lightningChart;
        [NonSerialized]
        internal AxisX m_xAxis_lightningChart;
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.IBitmapData m_memCanvas; // the layer read back as a bitmap (m_lastLayerAsBitmap)

        /// <summary>
        /// Texture size in pixels, taken from m_Chart.lmtct and m_Chart.lmtcs in RecreateTexture
        /// when the chart is valid.
        /// </summary>
        internal int m_iWidth;
        internal int m_iHeight;

        /// <summary>
        /// Set by ClearLayer; RenderSeries attempts the anti-aliasing texture rebuild only while
        /// this and m_bAlphaMultiplyPending are both false.
        /// </summary>
        internal bool m_bClearPending;
        internal bool m_bAlphaMultiplyPending;

        /// <summary>
        /// Field initializers do not run when an object is deserialized, so the non-serialized
        /// handles are reset here to -1 and the clear color to transparent; left at zero, checks
        /// such as 0 &lt;= m_texture would treat them as live textures.
        /// </summary>
        [OnDeserialized]
        void LightningChart_OnDeserialized(StreamingContext context)
        {
            m_texture = -1;
            m_sClearColor = ColorRD.Transparent;
            natpx = -1;
            m_lastCachingFrameNumberPlus1 = -1;
        }

        /// <summary>
        /// Render-target handle from the rendering engine; a negative value means none, and each
        /// disposal site checks 0 &lt;= m_texture first.
        /// </summary>
        [NonSerialized]
        internal int m_texture = -1;
        [NonSerialized]
        internal ColorRD m_sClearColor = ColorRD.Transparent;

        internal float m_fAlphaFactor = 1.0f;
        [NonSerialized]
        internal int natpx = -1; // back buffer kept while drawing into the layer (m_backBufferSurface)

        /// <summary>
        /// Set just before RenderSeries rebuilds the texture for anti-aliasing; RecreateTexture
        /// ends in ClearLayer, which calls RenderSeries again, and this flag keeps that nested call
        /// from starting another rebuild.
        /// </summary>
        internal bool m_bTextureRecreatingCloneFromOldTexture;
        internal bool m_bTexturePresentedOnBackbufferAtLeastOnce;

        internal bool m_bAntiAliasing;

        /// <summary>
        /// DisposeAllResources passes this to DisposeTexture when it is 0 or more, so it is handled
        /// like a texture handle; -1 means nothing to release.
        /// </summary>
        [NonSerialized]
        internal int m_lastCachingFrameNumberPlus1 = -1;

        public PersistentSeriesRenderingLayerBase() : base()
        {
        }
        /// <summary>
        /// Registration happens only for a non-null view; with a null view the axis also stays
        /// null, so ILegendBoxItem.IsValid reports false.
        /// </summary>
        public PersistentSeriesRenderingLayerBase(ViewXY ownerView, AxisX xAxis) : base(ownerView)
        {
            if(ownerView != null)
            {
                m_ownerView_lightningChart = ownerView;
                m_ownerView_lightningChart.natre.Add(this);

                m_xAxis_lightningChart = xAxis;
            }
        }

        /// <summary>
        /// Textures, the canvas and the natre entry are released only when disposing is true;
        /// references and handle fields are cleared in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                DisposeAllResources();
                if(m_ownerView_lightningChart != null && m_ownerView_lightningChart.natre != null)
                    m_ownerView_lightningChart.natre.Remove(this);
            }
            m_xAxis_lightningChart = null;

            m_lastCachingFrameNumberPlus1 = -1;

            m_memCanvas = null;
            m_ownerView_lightningChart = null;

            m_texture = -1;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Clearing goes through the normal render path: with the flag and color stored,
        /// RenderSeries runs on an empty list, so no series are drawn but ibixo and the refresh
        /// still happen. Any other result, such as InvalidOwnerView for a layer without owner,
        /// falls back to a plain refresh.
        /// </summary>
        internal virtual void ClearLayer(ColorRD sClearColor)
        {
            m_sClearColor = sClearColor;

            m_bClearPending = true;
            if(RenderSeries(new List<PointLineSeriesBase>()) != PersistentRenderingResult.Ok)
                RefreshChart();
        }

        /// <summary>
        /// Always ends in ClearLayer, even when the chart is invalid or no rendering engine exists,
        /// so a new texture starts from a clear with m_sClearColor.
        /// </summary>
        internal void RecreateTexture()
        {
            // The old texture is released before the new one is created, so only one target exists
            // at a time.
            if(0 <= m_texture)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_texture);
            }
            if(m_Chart.IsValid(false))
            {			
                m_iWidth = m_Chart.lmtct;
                m_iHeight = m_Chart.lmtcs;

                IRenderingEngine re = GetRenderingEngine();
                if(re != null)
                {
                    m_texture = re.CreateRenderTargetTexture(m_iWidth, m_iHeight);
                    // Resetting this makes RenderSeries skip the anti-aliasing rebuild for the new
                    // target.
                    m_bTexturePresentedOnBackbufferAtLeastOnce = false;
                }
            }

            ClearLayer(m_sClearColor);
        }
        /// <summary>
        /// Copies the render target into a bitmap only when a texture exists and the chart and its
        /// device are usable; otherwise m_memCanvas keeps its previous value.
        /// </summary>
        internal void ReadTextureToMemCanvas()
        {
            if ( 0 <= m_texture && m_Chart.IsValid(false) && m_Chart.m_rd != null)
                m_memCanvas = m_Chart.m_rd.CaptureRenderTargetToBitmap(m_texture);
        }

        /// <summary>
        /// Wraps the single series in a list and uses the list overload.
        /// </summary>
        public PersistentRenderingResult RenderSeries(PointLineSeriesBase series)
        {
            return RenderSeries(new List<PointLineSeriesBase>() { series });
        }
        /// <summary>
        /// Render data points from several point-line series to the off-screen buffer.
        /// </summary>
        /// <param name="seriesCollection"></param>
        /// <returns>Returns Ok without drawing when the rendering device is not available.</returns>
        internal PersistentRenderingResult RenderSeries(List<PointLineSeriesBase> seriesCollection)
        {
            // A null m_Chart does not return here; it falls through to the owner-view check below.
            if ( m_Chart != null && m_Chart.lmtfr != LightningChart.dgjsz.phltk)
                return PersistentRenderingResult.Ok;

            var result = PersistentRenderingResult.Ok;
            try {
                if (m_ownerView_lightningChart != null && m_ownerView_lightningChart.m_Chart != null)
                {
                    // Only a PersistentSeriesRenderingLayer gets this rebuild: when nothing is
                    // pending, the texture has been presented at least once, and the device
                    // supports anti-aliasing with a non-zero factor but cannot reuse an
                    // anti-aliased texture as a render target, the handle is parked in
                    // m_oldTexture and a new texture is created.
                    if(this is PersistentSeriesRenderingLayer)
                    {
                        var layer = (PersistentSeriesRenderingLayer)this;
                        if ( !m_bAlphaMultiplyPending && m_bTexturePresentedOnBackbufferAtLeastOnce && !m_bTextureRecreatingCloneFromOldTexture && !m_bClearPending )
                        {
                            if (null != m_ownerView_lightningChart.m_Chart.m_rd && 0 <= m_texture)
                            {
                                if (!m_ownerView_lightningChart.m_Chart.m_rd.ReusingAATextureAsRenderTargetSupported() && m_ownerView_lightningChart.m_Chart.m_rd.IsAntiAliasSupported() && 0 != m_ownerView_lightningChart.m_Chart.m_rd.AntiAliasFactor())
                                {
                                    layer.m_oldTexture = m_texture;
                                    m_texture = -1;

                                    m_bTextureRecreatingCloneFromOldTexture = true;
                                    // Re-enters RenderSeries through ClearLayer;
                                    // m_bTextureRecreatingCloneFromOldTexture keeps that inner
                                    // call out of this block.
                                    RecreateTexture();
                                    // The old handle is disposed only after the new target exists.
                                    ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref layer.m_oldTexture);
                                }
                            }
                        }
                    }

                    m_ownerView_lightningChart.m_Chart.BeginPersistentLayerRendering(this);

                    var seriesList = new List<PointLineSeriesBase>();
                    // With m_bApplyZIndex on, series are sorted by m_iZIndex; OrderBy is stable,
                    // so series A, B, C with Z indexes 2, 1, 1 draw as B, C, A.
                    foreach (var series in (m_Chart.m_viewXY.m_bApplyZIndex ? seriesCollection.OrderBy(s => s.m_iZIndex).ToList() : seriesCollection))
                    {
                        // A series on another X axis is skipped without stopping the loop; the
                        // rest still draw and the call returns InvalidXAxis.
                        if (series.m_axisX == m_xAxis_lightningChart)
                        {
                            seriesList.Add(series);
                        }
                        else
                            result = PersistentRenderingResult.InvalidXAxis;


                        //if color is transparent sets to white
                        if (0 == series.m_lineStyle.natja.A)
                        {
                            // This also runs for skipped series and changes the series' own line
                            // style.
                            series.m_lineStyle.natja = ColorRD.White;
                        }
                    }
                    // ibixp runs only when at least one series matched the axis; ibixo and the
                    // refresh run even for an empty list, which ClearLayer relies on.
                    if(0< seriesList.Count)
                        m_ownerView_lightningChart.m_Chart.ibixp(seriesList, m_xAxis_lightningChart);

                    m_ownerView_lightningChart.m_Chart.ibixo(this);
             
                    RefreshChart();
                }
                else
                    result = PersistentRenderingResult.InvalidOwnerView;

                return result;
            } catch (Exception)
            {
            }
            // Any exception thrown above ends here and is reported as InvalidOwnerView, the same
            // code used when no owner view or chart exists.
            return PersistentRenderingResult.InvalidOwnerView;
        }
        /// <summary>
        /// Does nothing while the chart is invalid.
        /// </summary>
        internal void RefreshChart()
        {
            if (m_Chart.IsValid(false))
                m_Chart.CheckNonActivatedHandling();
        }
        /// <summary>
        /// Releases the texture and the handle in m_lastCachingFrameNumberPlus1, each only when 0
        /// or more, then drops the captured bitmap; being virtual, a subclass can extend it.
        /// </summary>
        internal virtual void DisposeAllResources()
        {
            if(0 <= m_texture)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_texture);	
            }
            if (0 <= m_lastCachingFrameNumberPlus1)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_lastCachingFrameNumberPlus1);
            }

            m_memCanvas = null;
        }

        /// <summary>
        /// Valid as a legend item only while an X axis is set, though the layer reports itself as
        /// not shown and not visible.
        /// </summary>
        bool ILegendBoxItem.IsValid
        {get { return m_xAxis_lightningChart != null; }}

        bool ILegendBoxItem.IsShownInLegendBox
        {get {return false;}}
        bool ILegendBoxItem.IsVisible
        {get { return false;}}
        bool ILegendBoxItem.RenderWithScale
        {get {return false;}}
        bool ILegendBoxItem.IsHighlighted
        {get { return false;}}
        int ILegendBoxItem.LegendBoxIndex
        {get { return 0;}}
        int ILegendBoxItem.LegendBoxOrderIndex
        {get { return 0;}}
        BorderedFilledTitle ILegendBoxItem.Title
        {get {return null;}}
        BorderedFilledTitle ILegendBoxItem.YAxisUnits
        {get {return null;}}
        ValueRangePalette ILegendBoxItem.Palette
        {get {return null;}}
        bool ILegendBoxItem.IsPaletted
        {get { return false;}}
        ColorRD ILegendBoxItem.ContourLineColor
        {get {throw new NotImplementedException();}}
        ColorRD ILegendBoxItem.ToneColor
        {get {throw new NotImplementedException();}}
        double ILegendBoxItem.ContourLineWidth
        {get {throw new NotImplementedException();}}
        SurfaceFillStyle ILegendBoxItem.SurfaceFillStyle
        {get {throw new NotImplementedException();}}
        string ILegendBoxItem.UnitsText
        {get {throw new NotImplementedException();}}
        UserInteractiveObject.InteractionState ILegendBoxItem.InteractionState
        {get { return UserInteractiveObject.InteractionState.Idle; }}
        bool ILegendBoxItem.HasWireframeEnabled
        {get { return false; }}
        SurfaceWireframeType3D ILegendBoxItem.WireframeType3D
        { get { throw new NotImplementedException(); } }
        double ILegendBoxItem.WireframeLineWidth
        { get { throw new NotImplementedException(); } }
        ColorRD ILegendBoxItem.WireframeLineColor
        { get { throw new NotImplementedException(); } }
        LinePattern ILegendBoxItem.WireframeLinePattern
        { get { throw new NotImplementedException(); } }

        void ILegendBoxItem.whdev(RectangleRD rc) { }
        void ILegendBoxItem.whdeu(RectangleRD rc) { }
        void ILegendBoxItem.whdew(RectangleRD rc) { }

        void ILegendBoxItem.whdex(int columns, int column, int row, int rows, bool legendBoxScaleStyleOn, IRenderingEngine re, LegendBoxBase legendBox) { }

        void ILegendBoxItem.whdey(int columns, int column, int row, int rows, gtawf font, LegendBoxBase legendBox)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The base result is ignored and false is always returned.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt component)
        {
            base.ChangeParentChartNode(component);

            return false;
        }

        /// <summary>
        /// Empty, so layer property changes raise no notification here; the AntiAliasing setter
        /// calls CheckNonActivatedHandling directly instead.
        /// </summary>
        internal override void ExecPropertyChanged(object sender, object parent, uint id, string parameter)
        {
        }

        /// <summary>Anti-aliasing. Works also if the GPU doesn't support anti-aliasing in hardware.</summary>
        [Description("Anti-aliasing. Works also if the GPU doesn't support anti-aliasing in hardware.")]
        public bool AntiAliasing
        {
            get { return m_bAntiAliasing; }
            // The flag is stored even without an owner view; a redraw is requested only when the
            // owner's chart is valid.
            set
            {
                m_bAntiAliasing = value;
                if(m_ownerView_lightningChart != null && m_ownerView_lightningChart.m_Chart.IsValid(false))
                    m_ownerView_lightningChart.m_Chart.CheckNonActivatedHandling();
            }
        }
    }

    /// <summary>
    /// Each public setter stores the value and then calls ExecPropertyChanged without comparing to
    /// the old value, so assigning the same value still notifies.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("View rendering options.")]
    public class RenderOptionsViewXY : ChartNode
    {
        internal bool m_bGDIRendering;
        internal bool m_bGDILineSeriesCompression = true;
        internal EnhancedAntiAliasing m_enhancedAA = EnhancedAntiAliasing.Off;

        public RenderOptionsViewXY()
            : base()
        {
        }

        public RenderOptionsViewXY(IChartNode owner)
            : base(owner)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns empty text, so the expandable property-grid entry shows no summary beside its
        /// name.
        /// </summary>
        public override string ToString()
        {
            return ""; 
        }

        [Description("Compress GDI line series data.")]
        public bool GDILineSeriesCompression
        {
            get { return m_bGDILineSeriesCompression; }
            set
            {
                m_bGDILineSeriesCompression = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Line series enhanced anti-aliasing.")]
        public EnhancedAntiAliasing LineSeriesEnhancedAntiAliasing
        {
            get { return m_enhancedAA; }
            set
            {
                m_enhancedAA = value;
                ExecPropertyChanged(this, this, 0, "");
            }
        }

    } 
}
