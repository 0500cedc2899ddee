/*
 * Persistent layer that keeps rendered series in a texture between frames; it can be cleared to a
 * color or faded by an alpha factor. The constructor creates the texture. MultiplyAlpha swaps the
 * current texture out, recreates it while the alpha multiply is pending, releases the old texture
 * and refreshes the chart.
 */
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
        /// <summary>
        /// Holds the previous texture while a new one is created from it; -1 when there is none.
        /// </summary>
        internal int m_oldTexture = -1;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PersistentSeriesRenderingLayer(ViewXY ownerView, AxisX xAxis)
            : base(ownerView, xAxis)
        {
            RecreateTexture();
        }



        /// <summary>
        /// Clears layer.
        /// </summary>
        public void Clear()
        {
            // Clears the layer to fully transparent.
            Clear(ChartExtensions.ToColor(ElvaRo.RenderingDefinitions.ColorRD.Transparent));
        }

        /// <summary>
        /// Clears layer.
        /// </summary>
        /// <param name="color"></param>
        public void Clear(System.Drawing.Color color)
        {
            ClearLayer(ChartExtensions.ColorToRD(color));
        }


        internal override void DisposeAllResources()
        {
            base.DisposeAllResources();
            if (0 <= m_oldTexture)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_oldTexture);
            }
        }//DisposeGfxStuffInternalIO

        /// <summary>
        /// Renders one series.
        /// </summary>
        /// <param name="seriesList"></param>
        /// <returns></returns>
        public PersistentRenderingResult RenderSeries(List<PointLineSeriesBase> seriesList)
        {
            return RenderSeries(seriesList);
        }



        /// <summary>
        /// Multiply alpha.
        /// </summary>
        public void MultiplyAlpha(double factor)
        {
            // Negative factors are clamped to 0; for example -0.5 becomes 0.
            if (factor < 0)
            {
                factor = 0;
            }
            m_fAlphaFactor = (float)factor;
            // While the rendering device is unavailable the factor is just stored.
            if (m_Chart != null && (m_Chart.lmtfr != LightningChart.dgjsz.phltk))
            {
                return;
            }

            if (0 <= m_texture && m_ownerView_lightningChart != null && ChartExtensions.IsValid(m_ownerView_lightningChart.m_Chart, false) && m_ownerView_lightningChart.m_Chart.m_rd != null)
            {
                // The old texture is kept until RecreateTexture has run and is then released. The
                // factor is reset to 1 after use.
                m_oldTexture = m_texture;
                m_texture = -1;
                m_bAlphaMultiplyPending = true;

                RecreateTexture();
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_oldTexture);
                m_fAlphaFactor = 1.0f;
            }

            // Runs whether or not a texture was recreated.
            RefreshChart();
        }//MultiplyAlpha

    }//class PersistentSeriesRenderingLayer
}
