// Out of the build: first-commit members of ViewXY.FreeAndDispose.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Threading;
using System.ComponentModel;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Maps;
using System.Windows;
using System.Windows.Markup;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System.ComponentModel;
using System.Windows;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY
	{
        internal void ModifyGDIZoomRectDataSize(ModifiedGDIZoomRectangleStatus status)
        {
            this.m_modifiedGDIZoomRectStatus = status;
            this.FreeDrawData();
            if (m_chart != null)
            {
                // Rendering sources are released only when the renderer is a RenderingEngineBase.
                // Released indices are set to -1 so they are not released twice.
                if (m_chart.m_rd is RenderingEngineBase renderingEngineBase && this.m_listPersistentSeriesRenderingLayers != null)
                {
                    foreach (PersistentSeriesRenderingLayerBase l in this.m_listPersistentSeriesRenderingLayers)
                    {
                        if (l.m_iGdiZoomPatternLineRenderingSourceIndex >= 0)
                        {
                            renderingEngineBase.ReleaseSourceIndex(l.m_iGdiZoomPatternLineRenderingSourceIndex);
                            l.m_iGdiZoomPatternLineRenderingSourceIndex = -1;
                        }
                        // A layer's main source is released only while the zoom rectangle is
                        // resized during a mouse drag. The GDI zoom pattern source is always
                        // released.
                        if (status == ModifiedGDIZoomRectangleStatus.ModifiedSizeWhileMouseDrag && l.m_iSourceIndex >= 0)
                        {
                            renderingEngineBase.ReleaseSourceIndex(l.m_iSourceIndex);
                            l.m_iSourceIndex = -1;
                        }
                    }
                }
            }
        }
	
        internal void ClearHighlights()
        {
            if (m_listXAxes != null)
            {
                foreach (AxisX axX in m_listXAxes)
                {
                    if (axX.m_triggering != null)
                    {
                        // Both highlight resources are released before the fields are set to null,
                        // so the next highlight creates new ones.
                        SafeRelease(axX.m_triggering.m_rectHighlightHooker);
                        SafeRelease(axX.m_triggering.m_lineHighlightHooker);
                        axX.m_triggering.m_rectHighlightHooker = null;
                        axX.m_triggering.m_lineHighlightHooker = null;
                    }
                }
            }
        }

        /// <summary>
        /// Frees the vertex collections of all series.
        /// </summary>
        internal override void FreeSeriesDrawData()
        {
            base.FreeSeriesDrawData();

            IList<SeriesBaseXY> seriesList = GetAll2DSeries();

            foreach (SeriesBaseXY serie in seriesList)
            {
                serie.FreeVertexCollection();
            }
        }
}
}
