using System;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// Persistent rendering layer.
    /// </summary>
    [Serializable]
    public class PersistentSeriesRenderingLayer : PersistentSeriesRenderingLayerBase
    {
        internal int m_oldTexture = -1;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PersistentSeriesRenderingLayer(ViewXY ownerView, AxisX xAxis)
            : base(ownerView, xAxis)
        {
            // The texture is created at once, at the current render-target size.
            ClearTextureUsingInternalBitmap();
        }



        /// <summary>
        /// Clears layer.
        /// </summary>
        public void Clear()
        {
            // Clearing sets the background colour, which schedules a clear on the next render
            // pass.
            Clear(Tools.FromRenderColor(ElvaRo.RenderingDefinitions.ColorRD.Transparent));
        }

        /// <summary>
        /// Clears layer.
        /// </summary>
        /// <param name="color"></param>
        public void Clear(System.Drawing.Color color)
        {
            SetTextureBackgroundColor(Tools.ToRenderColor(color));
        }


        internal override void DisposeAllResources()
        {
            base.DisposeAllResources();
            if (0 <= m_oldTexture)
            {
                Tools.DestroyTexture(m_owner, ref m_oldTexture);
            }
        }//DisposeGfxStuffInternalIO

        /// <summary>
        /// Renders one series.
        /// </summary>
        /// <param name="seriesList"></param>
        /// <returns></returns>
        public PersistentRenderingResult RenderSeries(List<PointLineSeriesBase> seriesList)
        {
            return RenderSingleSeries(seriesList);
        }



        /// <summary>
        /// Multiply alpha.
        /// </summary>
        public void MultiplyAlpha(double factor)
        {
            // A negative factor is treated as 0.
            if (factor < 0)
            {
                factor = 0;
            }
            m_fAlphaFactor = (float)factor;
            // Only the software engine goes further; for other engines the factor is just stored.
            if (m_Chart != null && (m_owner.m_renderingEngine != LightningChart.RenderingEngine.Software))
            {
                return;
            }

            if (0 <= m_texture && m_ownerView != null && Tools.IsOk(m_ownerView.m_owner, false) && m_ownerView.m_owner.m_rd != null)
            {
                // The old texture is handed over as a source and m_iTexture is set to -1. A new
                // texture is created and the old one destroyed, and the pending flag tells the
                // rendering pass to apply the alpha.
                m_oldTexture = m_texture;
                m_texture = -1;
                m_bAlphaMultiplyPending = true;

                ClearTextureUsingInternalBitmap();
                Tools.DestroyTexture(m_owner, ref m_oldTexture);
                // After a rebuild the factor goes back to 1 so it is not applied twice. Without a
                // texture it stays stored for later.
                m_fAlphaFactor = 1.0f;
            }

            Refresh();
        }//MultiplyAlpha

    }//class PersistentSeriesRenderingLayer
}
