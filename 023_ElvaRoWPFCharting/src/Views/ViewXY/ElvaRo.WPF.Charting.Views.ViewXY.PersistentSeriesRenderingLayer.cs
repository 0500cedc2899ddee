using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// Persistent rendering layer allows user to store persistent images to chart's back buffer.
    /// Typically used for trails and frequency spectrograms that use color encoding to depict value information.
    /// </summary>
    [Serializable()]
    public class PersistentSeriesRenderingLayer : PersistentSeriesRenderingLayerBase
    {
        /// <summary>
        /// -1 means no backup texture. It holds the previous texture only while its content is
        /// being moved to a new one.
        /// </summary>
        internal int m_oldTexture = -1;

        public PersistentSeriesRenderingLayer(ViewXY ownerView, AxisX xAxis)
            : base(ownerView, xAxis)
                {
            // Allocates a texture the size of the data area when the chart is online and clears it
            // to the layer colour.
            CreateRenderingDataClip();
        }

        public PersistentSeriesRenderingLayer()
        {
        }

        /// <summary>
        /// Clear all points in this layer.
        /// Base color will be used, transparent by default.
        /// </summary>
        public void Clear()
        {
            // Transparent is the default clear colour, so only the rendered series remain visible
            // over the chart.
            Clear(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.Transparent));
        }

        /// <summary>
        /// Clear all points in this layer to specified base color.
        /// </summary>
        /// <param name="color">Base color of new clear texture.</param>
        public void Clear(Color color)
        {
            this.DoClear(color.ToColorRD());
        }

        internal override void Removed()
        {
            base.Removed();
            if (0 <= m_oldTexture)
            {
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_oldTexture);
            }
        }

        /// <summary>
        /// Render series to this persistent layer.
        /// </summary>
        /// <param name="seriesList">List of series that will be rendered.</param>
        public PersistentRenderingResult RenderSeries(List<PointLineSeriesBase> seriesList)
        {
            return this.RenderSeriesList(seriesList);
        }


        /// <summary>
        /// Renders alpha fade-away effect based on the factor.<br/>
        /// Does not normally need to be called each frame.<br/>
        /// Use this method when:
        /// - using instable FPS, where data length stored in persistent layer is not stable<br/>
        /// - using RenderModeXConstraint.AdjustWidthTo, where data length stored in persistent layer is not stable<br/>
        /// - changing something in chart, while doing live recording (data rate is unstable)<br/>
        /// In such cases, it may be beneficial to call this method once per N times when updating your charts.
        /// </summary>
        /// <param name="factor">Alpha factor of stored contents.</param>
        public void MultiplyAlpha(double factor)
        {
            // Negative factors are clamped to 0, which makes the stored content fully transparent.
            if (factor < 0.0) factor = 0.0;
            this.m_fAlphaFactor = (float)factor;
            // Texture work only happens when the chart uses GDIPlus; otherwise only the factor is
            // stored.
            if (this.m_Chart != null && this.m_Chart.m_useGDI != LightningChart.WelveLio.GDIPlus) return;
            if (0 <= this.m_oldDataClipRect 
                && this.m_ownerView != null
                && global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_ownerView.m_Chart, false)
                && m_ownerView.m_Chart.m_rd != null)
            {
                // Backup old rendering texture.
                this.m_oldTexture = this.m_oldDataClipRect;
                // The texture handle moves to m_oldTexture so the next CreateRenderingDataClip
                // cannot release it before its content has been copied with the alpha factor
                // applied.
                this.m_oldDataClipRect = -1;
                this.m_bAlphaMultiplyPending = true;

                // Create new rendering texture.
                CreateRenderingDataClip();

                // Remove texture reference count by 1.
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref this.m_oldTexture);

                // Texture value has been already multiplied, so rest of the existing texture value multiplications are skipped (set to 1)
                m_fAlphaFactor = 1f;
            }
            // Requests a redraw whether or not the texture was swapped.
            NotifyActiveViewDataChange();
        }

    }
}
