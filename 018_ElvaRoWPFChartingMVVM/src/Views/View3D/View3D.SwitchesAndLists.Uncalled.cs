// Out of the build: first-commit members of View3D.SwitchesAndLists.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using System.Windows.Markup;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	public partial class View3D
	{
        /// <summary>
        /// Forces surfaces to include transparency to render mode.
        /// </summary>
        internal void SurfacesIncludeTransparencyToRenderMode()
        {
            // SurfaceMesh.
            if (m_listSurfaceMeshSeries3D != null)
            {
                foreach (SurfaceMeshSeries3D surface in m_listSurfaceMeshSeries3D)
                {
                    // The flag is recomputed from each series' current transparency render mode,
                    // so it is set to false as well as true. Calling this repeatedly is harmless.
                    surface.PelletPhaseAlgorithmToBeAppliedWithTriangles =
                        surface.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
                }
            }

            // SurfaceGrid.
            if (m_listSurfaceGridSeries3D != null)
            {
                foreach (SurfaceGridSeries3D surface in m_listSurfaceGridSeries3D)
                {
                    surface.PelletPhaseAlgorithmToBeAppliedWithTriangles =
                        surface.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
                }
            }

            // Waterfall.
            if (m_listWaterfallSeries3D != null)
            {
                foreach (WaterfallSeries3D waterfall in m_listWaterfallSeries3D)
                {
                    waterfall.PelletPhaseAlgorithmToBeAppliedWithTriangles =
                        waterfall.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
                }
            }

            // PointLineSeries 3Ds.
            if (m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D pointLine in m_listPointLineSeries3D)
                {
                    pointLine.PelletPhaseAlgorithmToBeAppliedWithTriangles =
                        pointLine.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
                }
            }
        }
	
        /// <summary>
        /// Rerender VolumeModel.
        /// </summary>
        internal void OnVolumeModelRerender()
        {
                if (m_listVolumeModels != null)
                    foreach (VolumeModel volumeModel in m_listVolumeModels ?? Enumerable.Empty<VolumeModel>())
                    {
                        volumeModel.OnImageRerender();
                    }
        }
        /// <summary>
        /// Updates colors.
        /// </summary>
        internal override void UpdateColors()
        {
            foreach (SeriesBase3D series in GetAll3DSeries())
            {
                series.FreeDrawData();
            }
        }
}
}
