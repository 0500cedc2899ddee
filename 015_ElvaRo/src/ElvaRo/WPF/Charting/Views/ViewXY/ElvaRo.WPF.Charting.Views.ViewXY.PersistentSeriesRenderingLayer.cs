/*
 * Persistent layer that draws a whole list of series in one rblti pass and can be cleared to a
 * given color. MultiplyAlpha stores a non-negative factor and rebuilds the texture with
 * m_bAlphaMultiplyPending set. That path and the anti-aliasing path in rblti both move the current
 * texture handle into m_oldTexture, create a new texture through rbltg and dispose the old handle
 * afterwards.
 */
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.RenderingDefinitions;
using System.Collections.Generic;
using System;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    [Serializable]
    public class PersistentSeriesRenderingLayer : PersistentSeriesRenderingLayerBase
    {
        /// <summary>
        /// Holds the previous texture handle while a new one is built, and is -1 when none is held.
        /// DisposeWithoutRemoving releases it if it is still set.
        /// </summary>
        internal int m_oldTexture = -1;

        /// <summary>
        /// rbltg creates the layer texture at the current chart size and clears it right away.
        /// </summary>
        public PersistentSeriesRenderingLayer(ViewXY ownerView, AxisX xAxis)
            : base(ownerView, xAxis)
        {
            rbltg();
        }

        public PersistentSeriesRenderingLayer()
            : base()
        {
            // THIS CONSTRUCTOR IS NEEDED FOR DESERIALIZATION!!
        }

        /// <summary>
        /// Clears to transparent. Both overloads end in DoClear.
        /// </summary>
        public void Clear()
        {
            Clear(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.Transparent));
        }

        public void Clear(System.Windows.Media.Color color)
        {
            DoClear(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(color));
        }

        internal override void DisposeWithoutRemoving()
        {
            base.DisposeWithoutRemoving();

            if (0 <= m_oldTexture)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_oldTexture);
            }
        }

        /// <summary>
        /// Render series to this persistent layer.
        /// </summary>
        /// <param name="seriesList">Series to be rendered to the layer.</param>
        public PersistentRenderingResult RenderSeries(List<ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase> seriesList)
        {
            // Unlike the intensity layer, this passes the whole list to rblti in one call, so
            // Z-index ordering applies across the list and the chart is refreshed once.
            return base.rblti(seriesList);
        }

        public void MultiplyAlpha(double factor)
        {
            // Negative factors are clamped to 0.
            if (factor < 0) factor = 0;

            m_fAlphaFactor = (float)factor;

            // With no rendering device, the factor is stored but no texture work or refresh
            // happens.
            if (m_Chart != null && m_Chart.rbjac != LightningChart.DeviceState.DeviceAvailable)
            {
                return;
            }

            if (0 <= rbfbk && rbltd != null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(rbltd.m_Chart, false) && rbltd.m_Chart.m_rd != null)
            {
                // copy layer texture
                m_oldTexture = rbfbk;

                // Clearing rbfbk first keeps rbltg from disposing the handle now held in
                // m_oldTexture, so the old content still exists while the new texture is created
                // and cleared.
                rbfbk = -1;

                // multiply alpha
                m_bAlphaMultiplyPending = true;
                rbltg();

                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_oldTexture);
                // Once the old texture is gone, the factor returns to 1, so later passes draw
                // without scaling.
                m_fAlphaFactor = 1f;
            }


            rbltj();
        }
    }
}
