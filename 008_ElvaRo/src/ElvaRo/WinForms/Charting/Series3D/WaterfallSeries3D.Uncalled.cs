// Uncalled members of WaterfallSeries3D.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// they are a rewrite on engine members declared nowhere (UpdateGSSH4StaticPosBuffersWaterfallSeries3D, PointDouble3DColored, RenderWireframeType, MeshLineOptimization). The README lists this file.
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting;
using SharpDX;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Series3D
{
    public class WaterfallSeries3D : SurfaceSeries3DBase
    {
        /// <summary>
        /// Updates static pos buffers of all waterfall series.
        /// </summary>
        internal override void UpdateStaticPosBuffersAll()
        {
            DisposeStaticBuffers(true, true, true);

            if (m_Chart == null) return;
            if (m_d3DGraphics == null || m_d3DGraphicsWireFrame == null || m_d3DGraphicsWireFrame_NotTransformed == null)
                InitializeDataAll(m_Chart.m_view3D);
            if (m_data == null || m_data.GetLength(0) == 0 || m_data.GetLength(1) == 0)
                return;

            // number of rows
            int iNumberOfMeshesZ = 0;
            // number of columns
            int iNumberOfMeshesX = 0;

            iNumberOfMeshesZ = m_data.GetLength(0);
            iNumberOfMeshesX = m_data.GetLength(1);
            m_bDataMinMaxValid = false;

            int iNumberOfStrips = iNumberOfMeshesZ - 1;

            if (iNumberOfStrips < 1)
                return;

            View3D chart = m_viewTemplateParent as View3D;

            // original meshes: positions
            Vector3[][] _positionsOrg = chart.dgneb(m_data, this);
            // baseLevel meshes: positions (contours drawn under series)
            SurfacePoint[,] _positionsBase = new SurfacePoint[iNumberOfMeshesZ, iNumberOfMeshesX];
            // colored meshes: corners, colors
            PointDouble3DColored[,] _posColor = new PointDouble3DColored[iNumberOfMeshesZ, iNumberOfMeshesX];

            for (int k = 0; k < iNumberOfMeshesX; k++)
            {
                for (int j = 0; j < iNumberOfMeshesZ; j++)
                {
                    SurfacePoint src = m_data[j, k];

                    // drop to base
                    _positionsBase[j, k].X = src.X;
                    _positionsBase[j, k].Y = m_dBaseLevel;
                    _positionsBase[j, k].Z = src.Z;

                    _posColor[j, k].X = src.X;
                    _posColor[j, k].Y = src.Y;
                    _posColor[j, k].Z = src.Z;
                    _posColor[j, k].Color = src.Color.ToABGR();
                }
            }

            Vector3[][] _positionsBL = chart.dgneb(_positionsBase, this);

            Vector3 v3WireframeOffset = new Vector3((float)m_wireframeOffset.m_dX, (float)m_wireframeOffset.m_dY, (float)m_wireframeOffset.m_dZ);
            // generate all buffers + VB indexing
            m_Chart.m_rd.UpdateGSSH4StaticPosBuffersWaterfallSeries3D(
                ref m_staticSurfaceBuffer, ref m_staticWireframeBuffer, ref m_staticBaseBuffer,
                (RenderingEngineBase.FillStyle)m_fillStyle, (RenderWireframeType)m_wireframeStyle,
                AreWireframesUsed(), AreSourcePointsUsed(), m_lineStyleWireframe.m_colorFill.ToABGR(),
                (float)m_lineStyleWireframe.m_dWidth, (RenderLinePattern)m_lineStyleWireframe.m_enumPattern, m_lineStyleWireframe.m_iPatternScale,
                v3WireframeOffset, (MeshLineOptimization)m_lineStyleWireframe.m_enumLineOptimization,
                iNumberOfStrips, iNumberOfMeshesX, ref _positionsOrg, ref _positionsBL, ref _posColor,
                m_dBaseLevel, m_shadingMode, m_LightedSurface, m_bSuppressLighting, ref m_mfSurfaceColorLookup, ref m_mfMaxLookupVal, ref m_mfMinLookupVal);

            m_bIsDirty = false;
        }

    }
}
