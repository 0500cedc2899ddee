using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// Represents rendering layer for persisted series data rendering.
	/// </summary>
	[Serializable]
    public class PersistentSeriesRenderingLayer : PersistentSeriesRenderingLayerBase
    {
        /// <summary>
        /// Old texture index. After reseting graphics device, we are able to create texture pair for alpha multiplying.
        /// </summary>
        internal int m_oldTexture = -1;

        /// <summary>
		/// Initializes new instance of PersistentSeriesRenderingLayer class
		/// </summary>
		/// <param name="xAxis">Bounded X axis</param>
		/// <param name="ownerView">ViewXY that instance of PersistentSeriesRenderingLayer is assigned to.</param>
        public PersistentSeriesRenderingLayer(ViewXY ownerView, AxisX xAxis)
			: base(ownerView, xAxis)
        {
			// Creates the offscreen texture straight away. _CreateLowLevelData ends by queueing a
			// clear with the current clear colour.
			_CreateLowLevelData();
        }

		#region Public methods
		/// <summary>
		/// Clears rendered area with transparent color.
		/// </summary>
		public void Clear()
		{
			// Clearing is deferred: it sets m_bClearPending and runs an empty render pass.
			Clear(ColorRD.Transparent.ToPlatColor());
		}
		/// <summary>
		/// Clears rendered area with specified color.
		/// </summary>
		/// <param name="color"></param>
		public void Clear(System.Windows.Media.Color color)
		{
			UpdateRenderInfoWithClearcolor(ElvaRo.RenderingDefinitions.MediaColorExtensions.ToColorRD(color));
		}

		internal override void HandleDeviceClosing()
		{
            base.HandleDeviceClosing();
            // Also releases m_oldTexture, if one is still held.
            if (0 <= m_oldTexture)
            {
                m_chart.DisposeTexture(ref m_oldTexture);
            }
        }

		/// <summary>
		/// Renders series and/or ends existing rendering row if maximum size over persisted.
		/// </summary>
		/// <param name="seriesList">The list of series to be rendered</param>
		/// <returns>PersistentRenderingResult</returns>
		public PersistentRenderingResult RenderSeries(List<PointLineSeriesBase> seriesList)
        {
            return RenderSeries_Internal(seriesList);

        }

        /// <summary>
        /// Multiplies image alpha for all content rendered (and cleared) this far and in future.
        /// </summary>
        /// <param name="factor">The factor</param>
        public void MultiplyAlpha(double factor)
        {
            if (factor < 0)
            {
                factor = 0;
            }


            m_fAlphaFactor = (float)factor;
            if (null != m_chart && m_chart.m_deviceState != LightningChart.DeviceState.DeviceAvailable)
            {
                return;
            }

            if (0 <= m_iOffscreenTexture && !(null == m_ownerViewXY) && m_ownerViewXY.m_chart.IsValidRef(false) && null != m_ownerViewXY.m_chart.m_rd)
			{
                // m_iOffscreenTexture is set to -1 before _CreateLowLevelData, so that call
                // creates a new texture instead of releasing the old one. The old one is released
                // only afterwards, and the factor returns to 1 for later calls.
                m_oldTexture = m_iOffscreenTexture;
				m_iOffscreenTexture = -1;
                m_bAlphaMultiplyPending = true;
                _CreateLowLevelData();
                m_chart.DisposeTexture(ref m_oldTexture);
                m_fAlphaFactor = 1;

			}
			RequestRendering();


        }

		#endregion

	}
}
