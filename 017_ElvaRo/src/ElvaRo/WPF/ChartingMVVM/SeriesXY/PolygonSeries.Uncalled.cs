// Out of the build: first-commit members of PolygonSeries.cs, kept verbatim. Uncalled (their names occur in no other line of 014-018/021-023), written on members declared nowhere.
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	public partial class PolygonSeries
	{
        /// <summary>
        /// Frees resources.
        /// </summary>
        internal void FreeLightningChartResource()
        {
            //- free previously assigned texture resources
            if (0 <= m_fill.m_bitmapFill.m_iResourceId)
            {
                m_colorSimpleHighlight.FreeTextureMdx(m_chart, ref m_fill.m_bitmapFill.m_iResourceId);
            }
        }
	
        /// <summary>
        /// Overridable virtual method for freeing GPU resources.
        /// </summary>
        internal override void FreeGPUResources()
        {
            base.FreeGPUResources();

            PrimitiveMdx.Free(ref m_legendBox_lineStrip);
            PrimitiveMdx.Free(ref m_legendBox_Polygon);
        }
}
}
