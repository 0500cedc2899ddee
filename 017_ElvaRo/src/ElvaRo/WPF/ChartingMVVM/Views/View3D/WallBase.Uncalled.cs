// Out of the build: first-commit members of WallBase.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingEngine;
using Color = System.Windows.Media.Color;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	public partial class WallBase
	{
			// Resources_Rebuild (first commit)
        internal void Resources_Rebuild()
        {
            try
            {
                // The bounding box is cleared first so that pointer hits miss while the wall is
                // hidden or when rebuilding fails.
                m_wallBoundingBox = default(BoundingBox);
                RenderAPIDriver.DisposeResource(m_drWallXMajorGrid);
                RenderAPIDriver.DisposeResource(m_drWallXMinorGrid);
                RenderAPIDriver.DisposeResource(m_drWallYMajorGrid);
                RenderAPIDriver.DisposeResource(m_drWallYMinorGrid);
                RenderAPIDriver.DisposeResource(m_drWallMesh);
                m_drWallXMajorGrid = null;
                m_drWallXMinorGrid = null;
                m_drWallYMajorGrid = null;
                m_drWallYMinorGrid = null;
                m_drWallMesh = null;

                // Every GPU resource is released before this exit, so an invisible wall holds none
                // and is redrawn only after a later rebuild.
                if (!m_bVisible || m_drawingLayers == null)
                {
                    return;
                }

                View3D viewInternal = m_owner as View3D;

                float width = (float)viewInternal.m_dimensions.m_dWidth;
                float height = (float)viewInternal.m_dimensions.m_dHeight;
                float depth = (float)viewInternal.m_dimensions.m_dDepth;

                float lengthX = 1;
                float lengthY = 1;
                float lengthZ = 1;

                if (m_bVisible)
                {
                    switch (m_wallType)
                    {
                        case WallType.Front:
                            lengthX = width;
                            lengthY = height;
                            lengthZ = (float)m_dThickness;

                            // Each wall sits just outside the chart volume: its centre is offset
                            // by half the chart size plus half its thickness; for depth 100 and
                            // thickness 2 the front wall centre is at Z = -51.
                            m_vOffset = new Vector3(0,0, -depth / 2 - lengthZ / 2);
                            break;
                        case WallType.Back:
                            lengthX = width;
                            lengthY = height;
                            lengthZ = (float)m_dThickness;

                            m_vOffset = new Vector3(0,0, depth / 2 + lengthZ / 2);
                            break;
                        case WallType.Left:
                            lengthX = (float)m_dThickness;
                            lengthY = height;
                            lengthZ = depth;

                            m_vOffset = new Vector3(-width / 2 - lengthX / 2, 0, 0);
                            break;
                        case WallType.Right:
                            lengthX = (float)m_dThickness;
                            lengthY = height;
                            lengthZ = depth;

                            m_vOffset = new Vector3(width / 2 + lengthX / 2, 0, 0);
                            break;
                        case WallType.Top:
                            lengthX = width;
                            lengthY = (float)m_dThickness;
                            lengthZ = depth;

                            m_vOffset = new Vector3(0, height / 2 + lengthY / 2, 0);
                            break;
                        case WallType.Bottom:
                            lengthX = width;
                            lengthY = (float)m_dThickness;
                            lengthZ = depth;

                            m_vOffset = new Vector3(0,-height / 2 - lengthY / 2, 0);
                            break;
                    }

                    //first dim
                    Vector3[] startPoints1;
                    //second dim
                    Vector3[] startPoints2;
                    //first dim
                    Vector3[] startMinorPoints1 = null;
                    //second dim
                    Vector3[] startMinorPoints2 = null;

                    int[] gridDim1CatIndex;
                    int[] gridDim2CatIndex;

                    // Recalculate X dir
                    if (m_wallType == WallType.Bottom || m_wallType == WallType.Top)
                    {
                        // The min/max names for the floor and ceiling are swapped with respect to
                        // axes: minX/maxX span Z and minZ/maxZ span X.
                        float minX = -lengthZ / 2;
                        float maxX = lengthZ / 2;
                        float minZ = -lengthX / 2;
                        float maxZ = lengthX / 2;

                        // The floor and ceiling grow by the thickness of each neighbouring wall
                        // that is shown, so the corners close; a wall hidden by auto-hide leaves
                        // no gap to fill.
                        if (viewInternal.m_wallFront != null && viewInternal.m_wallFront.m_bVisible && !viewInternal.m_wallFront.WallHideTest(viewInternal.m_camera.m_vLocation))
                        {
                            minX -= (float)viewInternal.m_wallFront.m_dThickness;
                        }
                        if (viewInternal.m_wallBack != null && viewInternal.m_wallBack.m_bVisible && !viewInternal.m_wallBack.WallHideTest(viewInternal.m_camera.m_vLocation))
                        {
                            maxX += (float)viewInternal.m_wallBack.m_dThickness;
                        }

                        lengthZ = maxX - minX;
                        // The centre moves to the middle of the grown span, so extending one side
                        // only shifts the box by half the added thickness.
                        m_vOffset.Z = (maxX + minX) / 2;

                        if (viewInternal.m_wallLeft != null && viewInternal.m_wallLeft.m_bVisible && !viewInternal.m_wallLeft.WallHideTest(viewInternal.m_camera.m_vLocation))
                        {
                            minZ -= (float)viewInternal.m_wallLeft.m_dThickness;
                        }
                        if (viewInternal.m_wallRight != null && viewInternal.m_wallRight.m_bVisible && !viewInternal.m_wallRight.WallHideTest(viewInternal.m_camera.m_vLocation))
                        {
                            maxZ += (float)viewInternal.m_wallRight.m_dThickness;
                        }

                        lengthX = maxZ - minZ;
                        m_vOffset.X = (maxZ + minZ) / 2;
                    }

                    //Recalculate Z direction
                    if (m_wallType == WallType.Front || m_wallType == WallType.Back)
                    {
                        float minX = -lengthX / 2;
                        float maxX = lengthX / 2;

                        if (viewInternal.m_wallLeft != null && viewInternal.m_wallLeft.m_bVisible && !viewInternal.m_wallLeft.WallHideTest(viewInternal.m_camera.m_vLocation))
                        {
                            minX -= (float)viewInternal.m_wallLeft.m_dThickness;
                        }
                        if (viewInternal.m_wallRight != null && viewInternal.m_wallRight.m_bVisible && !viewInternal.m_wallRight.WallHideTest(viewInternal.m_camera.m_vLocation))
                        {
                            maxX += (float)viewInternal.m_wallRight.m_dThickness;
                        }

                        lengthX = maxX - minX;
                        m_vOffset.X = (maxX + minX) / 2;
                    }

                    m_pnBoxSize = new PointDouble3D(lengthX, lengthY, lengthZ);

                    GetGridCatDimIndex(out gridDim1CatIndex, out gridDim2CatIndex,
                    out startPoints1, out startMinorPoints1,
                    out startPoints2, out startMinorPoints2);

                    // The mesh is built before the grid points are shifted, so the strip
                    // boundaries use the unshifted positions.
                    m_drWallMesh = CreateMesh(lengthX, lengthY, lengthZ,
                        m_vOffset, m_material.m_materialFace.Color1, startPoints1, startPoints2);

                    #region x grid

                    Axis3DBase xAxis = GetAxisX();

                    if (xAxis != null && xAxis.m_bVisible)
                    {
                        if (xAxis.m_majorGrid != null && xAxis.m_majorGrid.m_bVisible
                            && startPoints1 != null)
                        {
                            // Major grid lines are moved towards the camera by a larger amount
                            // than minor ones so they draw over the strips and over minor lines.
                            startPoints1 = viewInternal.ShiftTowardsCameraRemoveZFight(startPoints1,
                                m_cfMajorGridShiftTowardsCamera);

                            if (xAxis.m_bCustomTicksEnabled)
                            {
                                m_drWallXMajorGrid = m_drawingLayers.m_rd.CreateLinesClipped(GetGridCatDimPositions(xAxis,
                                    startPoints1, gridDim1CatIndex), true, 1, Driver_Options_Line.DOL_Line_SampleAlphaToCoverage,
                                    (Driver_LinePattern)xAxis.m_majorGrid.m_enumPattern,
                                    xAxis.m_majorGrid.m_iPatternScale,
                                    VertexColorCopyMode.VertexColorCopyMode_Color1, GetGridCatDimColors(xAxis),
                                    BufferUsageStratergy.BufferUsageStratergy_Dynamic);
                            }
                            else
                            {
                                m_drWallXMajorGrid = m_drawingLayers.m_rd.CreateLinesClipped(startPoints1, true, 1,
                                    Driver_Options_Line.DOL_Line_SampleAlphaToCoverage,
                                    (Driver_LinePattern)xAxis.m_majorGrid.m_enumPattern,
                                    xAxis.m_majorGrid.m_iPatternScale,
                                    VertexColorCopyMode.VertexColorCopyMode_Color1,
                                    xAxis.m_majorGrid.m_color,
                                    BufferUsageStratergy.BufferUsageStratergy_Dynamic);
                            }
                        }

                        // Minor grid lines are only drawn while the major grid of the same axis is
                        // visible.
                        if (xAxis.m_minorGrid != null && xAxis.m_minorGrid.m_bVisible
                            && xAxis.m_majorGrid != null && xAxis.m_majorGrid.m_bVisible
                            && startMinorPoints1 != null)
                        {
                            startMinorPoints1 = viewInternal.ShiftTowardsCameraRemoveZFight(startMinorPoints1,
                                m_cfMinorGridShiftTowardsCamera);

                            m_drWallXMinorGrid = m_drawingLayers.m_rd.CreateLinesClipped(startMinorPoints1, true, 1,
                                Driver_Options_Line.DOL_Line_SampleAlphaToCoverage,
                                (Driver_LinePattern)xAxis.m_minorGrid.m_enumPattern,
                                xAxis.m_minorGrid.m_iPatternScale,
                                VertexColorCopyMode.VertexColorCopyMode_Color1,
                                xAxis.m_minorGrid.m_color,
                                BufferUsageStratergy.BufferUsageStratergy_Dynamic);
                        }
                    }

                    #endregion

                    #region y grid

                    Axis3DBase yAxis = GetAxisY();

                    if (yAxis != null && yAxis.m_bVisible)
                    {
                        if (yAxis.m_majorGrid != null && yAxis.m_majorGrid.m_bVisible
                            && startPoints2 != null)
                        {
                            startPoints2 = viewInternal.ShiftTowardsCameraRemoveZFight(startPoints2,
                                m_cfMajorGridShiftTowardsCamera);

                            if (yAxis.m_bCustomTicksEnabled)
                            {
                                m_drWallYMajorGrid = m_drawingLayers.m_rd.CreateLinesClipped(GetGridCatDimPositions(yAxis,
                                    startPoints2, gridDim2CatIndex), true, 1, Driver_Options_Line.DOL_Line_SampleAlphaToCoverage,
                                    (Driver_LinePattern)yAxis.m_majorGrid.m_enumPattern,
                                    yAxis.m_majorGrid.m_iPatternScale,
                                    VertexColorCopyMode.VertexColorCopyMode_Color1,
                                    GetGridCatDimColors(yAxis), BufferUsageStratergy.BufferUsageStratergy_Dynamic);
                            }
                            else
                            {
                                m_drWallYMajorGrid = m_drawingLayers.m_rd.CreateLinesClipped(startPoints2, true, 1,
                                    Driver_Options_Line.DOL_Line_SampleAlphaToCoverage,
                                    (Driver_LinePattern)yAxis.m_majorGrid.m_enumPattern,
                                    yAxis.m_majorGrid.m_iPatternScale,
                                    VertexColorCopyMode.VertexColorCopyMode_Color1,
                                    yAxis.m_majorGrid.m_color,
                                    BufferUsageStratergy.BufferUsageStratergy_Dynamic);
                            }
                        }

                        if (yAxis.m_minorGrid != null && yAxis.m_minorGrid.m_bVisible
                            && yAxis.m_majorGrid != null && yAxis.m_majorGrid.m_bVisible
                            && startMinorPoints2 != null)
                        {
                            startMinorPoints2 = viewInternal.ShiftTowardsCameraRemoveZFight(startMinorPoints2,
                                m_cfMinorGridShiftTowardsCamera);

                            m_drWallYMinorGrid = m_drawingLayers.m_rd.CreateLinesClipped(startMinorPoints2, true, 1,
                                Driver_Options_Line.DOL_Line_SampleAlphaToCoverage,
                                (Driver_LinePattern)yAxis.m_minorGrid.m_enumPattern,
                                yAxis.m_minorGrid.m_iPatternScale,
                                VertexColorCopyMode.VertexColorCopyMode_Color1,
                                yAxis.m_minorGrid.m_color,
                                BufferUsageStratergy.BufferUsageStratergy_Dynamic);
                        }
                    }

                    #endregion
                }

                // The flag is cleared only after a full rebuild, so a failed rebuild is retried on
                // the next pass.
                m_bRecalculateRequired = false;
            }
            catch (Exception e)
            {
                // Any exception during rebuild is swallowed, which can leave only some grid
                // resources built.
                string message = e.Message;
            }
        }

}
}
