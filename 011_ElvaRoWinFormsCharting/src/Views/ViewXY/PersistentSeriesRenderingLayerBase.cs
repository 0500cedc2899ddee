/*
 * Base class for layers that draw series into an off-screen texture that persists across frames. A
 * layer registers itself in the owner view's lane list on construction and removes itself on
 * dispose. RenderSingleSeries does its work only for the software rendering engine. It may
 * recreate the texture first, then draws the series that share the layer's x-axis between the
 * owner's Begin and EndPersistentLayerRendering calls and refreshes. Flags for a pending clear,
 * alpha multiply or recreation control when the texture is rebuilt; texture and pixel buffer
 * handles use -1 for none.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// Persistent rendering layer base class.
    /// </summary> 
    [Serializable]
    public class PersistentSeriesRenderingLayerBase : ChartNode
    {
        [NonSerialized]
        internal ViewXY m_ownerView;

        [NonSerialized] 
        internal AxisX m_xAxis;

        [NonSerialized] 
        internal RenderStates m_savedRenderStates;

        /// <summary>
        /// Size of the current texture, taken from the owner's render target when the texture is
        /// created.
        /// </summary>
        internal int m_iWidth;
        internal int m_iHeight;

        internal bool m_bClearPending = false;
        internal bool m_bAlphaMultiplyPending = false;
        internal bool m_bTextureRecreatingCloneFromOldTexture = false;
        /// <summary>
        /// Reset to false each time ClearTextureUsingInternalBitmap creates a texture.
        /// </summary>
        internal bool m_bTexturePresentedOnBackbufferAtLeastOnce = false;
        internal bool m_bAntiAliasing = false;

        /// <summary>
        /// NonSerialized fields load with default values, so the handles would read 0 and pass the
        /// 0 &lt;= checks; they are set to -1 here instead.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_iTexture = -1;
            m_cTextureBGColor = ElvaRo.RenderingDefinitions.ColorRD.Transparent;
            m_iPixelBufferIndex = -1;
        }

        [NonSerialized]
        internal int m_iTexture = -1;
        [NonSerialized] 
		internal ElvaRo.RenderingDefinitions.ColorRD m_cTextureBGColor = ElvaRo.RenderingDefinitions.ColorRD.Transparent;

        internal float m_fAlphaFactor = 1.0f;
        [NonSerialized] 
        internal int m_iPixelBufferIndex = -1;

        public PersistentSeriesRenderingLayerBase()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PersistentSeriesRenderingLayerBase(ViewXY ownerView, AxisX xAxis) :
            base(ownerView)
        {
            // With a null owner view, the layer is not registered and the x-axis is not stored.
            if (ownerView != null)
            {
                m_ownerView = ownerView;
                m_ownerView.m_laneVector.Add(this);
                m_xAxis = xAxis;
            }
        }//ctor


        /// <summary>
        /// Graphics resources are released and the layer is unregistered only when disposing; the
        /// handles and references are reset in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeGfxStuffInternalIO();
                if (m_ownerView != null && m_ownerView.m_laneVector!=null)
                {
                    m_ownerView.m_laneVector.Remove(this);
                }
            }
            m_xAxis = null;
            m_iPixelBufferIndex = -1;
            m_savedRenderStates = null;
            m_ownerView = null;
            m_iTexture = -1;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies the color by rendering an empty series list while a clear is pending. If that
        /// call does not return Ok, the owner is refreshed instead.
        /// </summary>
        internal virtual void SetTextureBackgroundColor(ElvaRo.RenderingDefinitions.ColorRD color)
        {
            m_cTextureBGColor = color;
            m_bClearPending = true;
            if (RenderSingleSeries(new List<PointLineSeriesBase>()) != PersistentRenderingResult.Ok)
            {
                Refresh();
            }
        }//SetTextureBackgroundColor

        /// <summary>
        /// Destroys the current texture and, when the owner is usable, creates a new one the size
        /// of the owner's render target. The background color is then applied again.
        /// </summary>
        internal void ClearTextureUsingInternalBitmap()
        {
            if (0 <= m_iTexture)
            {
                Tools.DestroyTexture(m_owner, ref m_iTexture);
            }
            if (Tools.IsOk(m_owner, false))
            {
                m_iWidth = m_owner.RenderTargetWidth;
                m_iHeight = m_owner.RenderTargetHeight;
                ElvaRo.RenderingEngine.IRenderingEngine rd = GetRenderingEngine();
                if (rd != null)
                {
                    m_iTexture = rd.GetTexture(m_iWidth, m_iHeight);
                    m_bTexturePresentedOnBackbufferAtLeastOnce = false;
                }
            }
            SetTextureBackgroundColor(m_cTextureBGColor);
        }

        /// <summary>
        /// Caches the render states of the current texture. This requires a texture and a usable
        /// owner with a rendering engine.
        /// </summary>
        internal void RetrieveTextureInfoFromICLChart()
        {
            if (0 <= m_iTexture && Tools.IsOk(m_owner, false) && m_owner.m_rd != null)
            {
                m_savedRenderStates = m_owner.m_rd.GetTextureRenderStates(m_iTexture);
            }
        }//RetrieveTextureInfoFromICLChart

        /// <summary>
        /// Renders one series.
        /// </summary>
        /// <param name="series"></param>
        /// <returns></returns>
        public PersistentRenderingResult RenderSeries(PointLineSeriesBase series)
        {
            return RenderSingleSeries(new List<PointLineSeriesBase>() { series });
        }

        /// <summary>
        /// Returns Ok without drawing unless the owner uses the software engine.
        /// </summary>
        internal PersistentRenderingResult RenderSingleSeries(List<PointLineSeriesBase> seriesList)
        {
            if (m_owner != null && (m_owner.m_renderingEngine != LanneRen.RenderingEngine.Software))
            {
                return PersistentRenderingResult.Ok;
            }
            PersistentRenderingResult result = PersistentRenderingResult.Ok;
            try
            {
                if (m_ownerView != null && m_ownerView.m_ownerChartPanel != null)
                {
                    if (this is PersistentSeriesRenderingLayer)
                    {
                        PersistentSeriesRenderingLayer layer = (PersistentSeriesRenderingLayer)this;
                        // The texture is recreated only after it has been presented at least once,
                        // and only when no clear, alpha multiply or recreation is pending.
                        if (!(m_bAlphaMultiplyPending || (m_bTexturePresentedOnBackbufferAtLeastOnce == false) || m_bTextureRecreatingCloneFromOldTexture || m_bClearPending))
                        {
                            if (m_ownerView.m_owner.m_rd != null && 0 <= m_iTexture)
                            {
                                if (!m_ownerView.m_owner.m_rd.IsBeginSceneDefined() &&
                                    m_ownerView.m_owner.m_rd.IsTextureRenderingEnabled() &&
                                    m_ownerView.m_owner.m_rd.GetMaxTextureSize() != 0)
                                {
                                    layer.m_oldTexture = m_iTexture;
                                    m_iTexture = -1;
                                    // Setting this flag first stops the nested RenderSingleSeries
                                    // call, reached through ClearTextureUsingInternalBitmap and
                                    // SetTextureBackgroundColor, from entering this branch again.
                                    m_bTextureRecreatingCloneFromOldTexture = true;
                                    ClearTextureUsingInternalBitmap();
                                    Tools.DestroyTexture(m_owner, ref layer.m_oldTexture);
                                }
                            }
                        }
                    }
                    m_ownerView.m_owner.BeginPersistentLayerRendering(this);

                    List<PointLineSeriesBase> seriesListTemp = new List<PointLineSeriesBase>();
                    foreach (PointLineSeriesBase currentSeries in seriesList)
                    {
                        // Series on another x-axis are skipped and the result is marked
                        // InvalidXAxis. That result is returned once rendering
                        // finishes.
                        if (currentSeries.m_xAxis == m_xAxis)
                        {
                            seriesListTemp.Add(currentSeries);
                        }
                        else
                        {
                            result = PersistentRenderingResult.InvalidXAxis;
                        }
                        // A fully transparent line color is replaced with white on the series
                        // itself, so the change stays in place after this call.
                        if (currentSeries.m_lineStyle.m_c.A == 0)
                        {
                            currentSeries.m_lineStyle.m_c = ElvaRo.RenderingDefinitions.ColorRD.White;
                        }
                    }
                    m_ownerView.m_owner.RenderSeriesToPersistentLayer(seriesListTemp, m_xAxis);
                    m_ownerView.m_owner.EndPersistentLayerRendering(this);
                    Refresh();
                    return result;
                }
                // No owner view or chart panel gives InvalidOwnerView; any exception thrown in the
                // block gives the same result.
                result = PersistentRenderingResult.InvalidOwnerView;
                return result;
            }
            catch (Exception)
            {
            }
            return PersistentRenderingResult.InvalidOwnerView;
        }//RenderSeries

        internal void Refresh()
        {
            if(Tools.IsOk(m_owner, false))
            {
                m_owner.Refresh();
            }
        }

        /// <summary>
        /// Shared cleanup for the texture, the pixel buffer and the saved render states; a handle
        /// of -1 is skipped.
        /// </summary>
        internal virtual void DisposeGfxStuffInternalIO()
        {
            if (0 <= m_iTexture)
            {
                Tools.DestroyTexture(m_owner, ref m_iTexture);
            }
            if (0 <= m_iPixelBufferIndex)
            {
                Tools.DestroyTexture(m_owner, ref m_iPixelBufferIndex);
            }
            m_savedRenderStates = null;
        }//DisposeGfxStuffInternalIO

        /// <summary>
        /// Always returns false, whatever the base reports.
        /// </summary>
        internal override bool SetParent(IChartNodeInt parent)
        {
            base.SetParent(parent);
            return false;
        }

        /// <summary>
        /// Empty, so ValueModified calls on a layer are not passed on.
        /// </summary>
        internal override void ValueModified(object targetObject, object sourceObject, uint modificationType, string propertyModified)
        {
        }

        /// <summary>
        /// Anti-aliasing. Works also if the GPU doesn't support anti-aliasing in hardware.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Description("Anti-aliasing. Works also if the GPU doesn't support anti-aliasing in hardware.")]
        public bool AntiAliasing
        {
            get { return m_bAntiAliasing; }
            set
            {
                // Asks the owner chart to redefine its realtime render state when the owner is
                // usable. No change notification is raised.
                m_bAntiAliasing = value;
                if (m_ownerView != null && Tools.IsOk(m_ownerView.m_owner, false))
                {
                    m_ownerView.m_owner.ReDefineRealtimeRenderState();
                }
            }
        }

    }//class PersistentSeriesRenderingLayerBase
}
