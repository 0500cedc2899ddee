using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// Persistent layer for high speed visualization through persistent layer.                                
    /// </summary>
    [Serializable]
    public class PersistentSeriesRenderingLayer : PersistentSeriesRenderingLayerBase
    {
        #region Attributes
        #region Fields

        /// <summary>
        /// Holds the previous texture only while a replacement is being created. It is -1
        /// otherwise.
        /// </summary>
        internal int m_oldTexture = -1;
        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs new instance of the layer. Parameter ownerView is inserted into 
        /// internal ViewXY control. X axis instance needed for detecting which series are 
        /// rendered over this layer. Only series using such X axis, are rendered into this layer. Operation of this layer is described in the manual.
        /// </summary>
        /// <param name="ownerView">Owner view. This is the ViewXY where the layer is inserted into internal list of layers.</param>
        /// <param name="xAxis">X axis settings, series using this similar X axis are painted on this persistent layer.</param>
        public PersistentSeriesRenderingLayer(ViewXY ownerView, AxisX xAxis)
            : base(ownerView, xAxis)
        {
            // The texture is sized to the chart's client size at construction.
            CreateClearedTexture();
        }
        /// <summary>
        /// Works as dummy constructor only for serialization.This layer cannot be instancied without parameters!
        /// </summary>        
        public PersistentSeriesRenderingLayer()
        {
        }
        #endregion

        #region Properties

        #endregion

        #region methods
        /// <summary>
        /// Sets the layer texture completely blank.
        /// </summary>
        public void Clear()
        {
            Clear(ColorRD.Transparent.ToPlatColor());
        }

        /// <summary>
        /// Sets the layer texture as solid color.
        /// </summary>
        /// <param name="color"></param>
        public void Clear(Color color)
        {
            DoClear(color.ToColorRD());
        }
        internal override void DisposeWithoutRemoving()
        {
            base.DisposeWithoutRemoving();

            if (0 <= m_oldTexture)
            {
                m_chart.DisposeTexture(ref m_oldTexture);
            }
        }
        /// <summary>
        /// Renders the series list over this layer.
        /// </summary>
        /// <param name="seriesList">List of series to be painted (batch) over the persistent layer</param>       
        /// <returns>PersistentRenderingResult</returns>
        public PersistentRenderingResult RenderSeries(List<PointLineSeriesBase> seriesList)
        {
            return RenderSeriesList(seriesList);
        }
        /// <summary>
        /// Allows increasing and decreasing the history accumulation with a persistent layer
        /// </summary>
        /// <param name="factor"></param>
        public void MultiplyAlpha(double factor)
        {
            // Negative factors are clamped to zero. There is no upper clamp.
            if (factor < 0.0)
                factor = 0.0;
            m_fAlphaFactor = (float)factor;

            // With no available device the factor is kept, but no texture work or redraw happens.
            if (m_chart != null && m_chart.m_deviceState != LightningChart.DeviceState.DeviceAvailable)
            {
                return;
            }

            if (0 <= m_texture && m_ownerView != null && m_ownerView.m_chart.IsValidRef() && m_ownerView.m_chart.m_rd != null)
            {
                // The old handle is moved out of m_texture first, so CreateClearedTexture does not
                // dispose it. It stays alive until the new texture has been created with the alpha
                // multiply pending, and is released after that.
                m_oldTexture = m_texture;
                m_texture = -1;
                m_bAlphaMultiplyPending = true;
                CreateClearedTexture();

                m_chart.DisposeTexture(ref m_oldTexture);
                // The factor applies to a single recreation and is reset to 1 afterwards.
                m_fAlphaFactor = 1.0f;
            }
            UpdateView();
        }
        #endregion
    }
}
