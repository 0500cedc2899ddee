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
        /// <summary>
        /// Releasing the resources forces a rebuild on the next render pass.
        /// </summary>
        internal void Resources_Dispose()
        {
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
            m_bRecalculateRequired = true;
        }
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

        // WallBase.cs fields and the 7-parameter CreateMesh on DriverResource (declared nowhere), read/called by no file.
        [field: NonSerialized] internal DriverResource m_drWallMesh;
        [field: NonSerialized] internal DriverResource m_drWallXMajorGrid;
        [field: NonSerialized] internal DriverResource m_drWallXMinorGrid;
        [field: NonSerialized] internal DriverResource m_drWallYMajorGrid;
        [field: NonSerialized] internal DriverResource m_drWallYMinorGrid;
        /// <summary>
        /// Creates the wall box mesh together with the grid strip mesh of the wall's inner face.
        /// </summary>
        /// <param name="lengthX">Box length in X.</param>
        /// <param name="lengthY">Box length in Y.</param>
        /// <param name="lengthZ">Box length in Z.</param>
        /// <param name="center">Box center.</param>
        /// <param name="color">Box color.</param>
        /// <param name="pointsGridX">Grid points of the first dimension.</param>
        /// <param name="pointsGridY">Grid points of the second dimension.</param>
        private DriverResource CreateMesh(float lengthX, float lengthY, float lengthZ,
            Vector3 center, ColorRD color, Vector3[] pointsGridX, Vector3[] pointsGridY)
        {
            // The flag for the wall's own type marks the face that is replaced by the strip mesh
            // instead of a plain solid face.
            bool bArrowBack = m_wallType == WallType.Back;
            bool bArrowFront = m_wallType == WallType.Front;
            bool bArrowRight = m_wallType == WallType.Right;
            bool bArrowLeft = m_wallType == WallType.Left;
            bool bArrowBottom = m_wallType == WallType.Bottom;
            bool bArrowTop = m_wallType == WallType.Top;

            Axis3DBase axis = GetAxisX();
            Axis3DBase axis2 = GetAxisY();

            int startPoints1Count = 0;
            int startPoints2Count = 0;
            float[] startPoints1 = GetWallCatDimPointsFromGrid(pointsGridX, axis);
            float[] startPoints2 = GetWallCatDimPointsFromGrid(pointsGridY, axis2);

            if (startPoints1 != null)
            {
                if (m_wallGridStrips == WallGridStrip.Both
                    || m_wallGridStrips == WallGridStrip.SwitchEveryDimOne)
                {
                    startPoints1Count = startPoints1.Length;
                }
            }

            if (startPoints2 != null)
            {
                if (m_wallGridStrips == WallGridStrip.Both
                    || m_wallGridStrips == WallGridStrip.SwitchEveryDimTwo)
                {
                    startPoints2Count = startPoints2.Length;
                }
            }
            // N strip boundaries split the face into N + 1 strips; a dimension that does not
            // alternate gets one strip covering the whole face.
            int count1 = startPoints1Count + 1;
            int count2 = startPoints2Count + 1;

            GridCatStrips[] grid1s = new GridCatStrips[count1];
            GridCatStrips[] grid2s = new GridCatStrips[count2];

            // Five solid faces of two triangles each; the sixth face is always the strip face, so
            // the array is exactly filled once per wall type.
            PointFloat3DNormal[] points = new PointFloat3DNormal[5 * (2 * 3)];

            PointFloat3DNormal[] gridPoints = null;

            // The corner names do not match their coordinates: rightBottom corners sit at minimum
            // X and maximum Y, so any new face has to be wound from these coordinates rather than
            // the names.
            Vector3 rightBottomBack = new Vector3(center.X - lengthX / 2, center.Y + lengthY / 2, center.Z - lengthZ / 2);
            Vector3 leftBottomBack = new Vector3(center.X + lengthX / 2, center.Y + lengthY / 2, center.Z - lengthZ / 2);
            Vector3 rightTopBack = new Vector3(center.X + lengthX / 2, center.Y - lengthY / 2, center.Z - lengthZ / 2);
            Vector3 leftTopBack = new Vector3(center.X - lengthX / 2, center.Y - lengthY / 2, center.Z - lengthZ / 2);
            Vector3 rightBottomFront = new Vector3(center.X - lengthX / 2, center.Y + lengthY / 2, center.Z + lengthZ / 2);
            Vector3 leftBottomFront = new Vector3(center.X + lengthX / 2, center.Y + lengthY / 2, center.Z + lengthZ / 2);
            Vector3 rightTopFront = new Vector3(center.X + lengthX / 2, center.Y - lengthY / 2, center.Z + lengthZ / 2);
            Vector3 leftTopFront = new Vector3(center.X - lengthX / 2, center.Y - lengthY / 2, center.Z + lengthZ / 2);

            Vector3 v1 = new Vector3();
            Vector3 v2 = new Vector3();
            Vector3 v3 = new Vector3();
            Vector3 v4 = new Vector3();

            // The bounding box spans the full box and is the only geometry that pointer hit tests
            // use.
            m_wallBoundingBox = new BoundingBox(new Vector3(center.X - lengthX / 2, center.Y - lengthY / 2, center.Z - lengthZ / 2),
                                                 new Vector3(center.X + lengthX / 2, center.Y + lengthY / 2, center.Z + lengthZ / 2));

            int count = 0;

            int color1 = color.ToArgb();

            // Back face
            if (!bArrowBack)
            {
                points[count].Color = color1;
                points[count].X = rightBottomBack.X;
                points[count].Y = rightBottomBack.Y;
                points[count++].Z = rightBottomBack.Z;

                points[count].Color = color1;
                points[count].X = leftBottomBack.X;
                points[count].Y = leftBottomBack.Y;
                points[count++].Z = leftBottomBack.Z;

                points[count].Color = color1;
                points[count].X = leftTopBack.X;
                points[count].Y = leftTopBack.Y;
                points[count++].Z = leftTopBack.Z;

                points[count].Color = color1;
                points[count].X = leftBottomBack.X;
                points[count].Y = leftBottomBack.Y;
                points[count++].Z = leftBottomBack.Z;

                points[count].Color = color1;
                points[count].X = rightTopBack.X;
                points[count].Y = rightTopBack.Y;
                points[count++].Z = rightTopBack.Z;

                points[count].Color = color1;
                points[count].X = leftTopBack.X;
                points[count].Y = leftTopBack.Y;
                points[count++].Z = leftTopBack.Z;
            }
            else
            {
                v1 = rightBottomBack;
                v2 = leftBottomBack;
                v3 = rightTopBack;
                v4 = leftTopBack;

                grid1s[0].vBegin = v1.X;
                // Without boundaries the first strip spans the face, and the last strip entry is
                // rewritten below with the same index, so the end value set here is overwritten
                // whenever count1 is one.
                grid1s[0].vEnd = (startPoints1Count > 0 ? startPoints1[0] : v2.X);
                for (int i = 1; i < count1 - 1; i++)
                {
                    grid1s[i].vBegin = startPoints1[i - 1];
                    grid1s[i].vEnd = startPoints1[i];
                }
                grid1s[count1 - 1].vBegin = (startPoints1Count > 0 ? startPoints1[startPoints1Count - 1] : v1.X);
                grid1s[count1 - 1].vEnd = v3.X;

                grid2s[0].vBegin = v1.Y;
                grid2s[0].vEnd = (startPoints2Count > 0 ? startPoints2[0] : v4.Y);
                for (int i = 1; i < count2 - 1; i++)
                {
                    grid2s[i].vBegin = startPoints2[i - 1];
                    grid2s[i].vEnd = startPoints2[i];
                }
                grid2s[count2 - 1].vBegin = (startPoints2Count > 0 ? startPoints2[startPoints2Count - 1] : v1.Y);
                grid2s[count2 - 1].vEnd = v4.Y;

                gridPoints = CreateMesh(grid1s, grid2s, v1.Z,
                    false,
                    false);
            }

            // Front face
            if (!bArrowFront)
            {
                points[count].Color = color1;
                points[count].X = leftBottomFront.X;
                points[count].Y = leftBottomFront.Y;
                points[count++].Z = leftBottomFront.Z;

                points[count].Color = color1;
                points[count].X = rightBottomFront.X;
                points[count].Y = rightBottomFront.Y;
                points[count++].Z = rightBottomFront.Z;

                points[count].Color = color1;
                points[count].X = rightTopFront.X;
                points[count].Y = rightTopFront.Y;
                points[count++].Z = rightTopFront.Z;

                points[count].Color = color1;
                points[count].X = rightBottomFront.X;
                points[count].Y = rightBottomFront.Y;
                points[count++].Z = rightBottomFront.Z;

                points[count].Color = color1;
                points[count].X = leftTopFront.X;
                points[count].Y = leftTopFront.Y;
                points[count++].Z = leftTopFront.Z;

                points[count].Color = color1;
                points[count].X = rightTopFront.X;
                points[count].Y = rightTopFront.Y;
                points[count++].Z = rightTopFront.Z;
            }
            else
            {
                v1 = leftTopFront;
                v2 = rightTopFront;
                v3 = leftBottomFront;
                v4 = rightBottomFront;

                grid1s[0].vBegin = v1.X;
                grid1s[0].vEnd = (startPoints1Count > 0 ? startPoints1[0] : v2.X);
                for (int i = 1; i < count1 - 1; i++)
                {
                    grid1s[i].vBegin = startPoints1[i - 1];
                    grid1s[i].vEnd = startPoints1[i];
                }
                grid1s[count1 - 1].vBegin = (startPoints1Count > 0 ? startPoints1[startPoints1Count - 1] : v1.X);
                grid1s[count1 - 1].vEnd = v3.X;

                // The front, right and top faces reverse the second dimension's boundaries so
                // strips are listed from the face's starting corner.
                float[] gridTemp2 = new float[startPoints2Count];
                int count2temp = 0;
                for (int i = startPoints2Count - 1; i >= 0; i--)
                {
                    gridTemp2[count2temp++] = startPoints2[i];
                }

                grid2s[0].vBegin = v1.Y;
                grid2s[0].vEnd = (startPoints2Count > 0 ? gridTemp2[0] : v4.Y);
                for (int i = 1; i < count2 - 1; i++)
                {
                    grid2s[i].vBegin = gridTemp2[i - 1];
                    grid2s[i].vEnd = gridTemp2[i];
                }
                grid2s[count2 - 1].vBegin = (startPoints2Count > 0 ? gridTemp2[startPoints2Count - 1] : v1.Y);
                grid2s[count2 - 1].vEnd = v4.Y;

                gridPoints = CreateMesh(grid1s, grid2s, v1.Z,
                    false,
                    true);
            }

            // Right face
            if (!bArrowRight)
            {
                points[count].Color = color1;
                points[count].X = rightBottomFront.X;
                points[count].Y = rightBottomFront.Y;
                points[count++].Z = rightBottomFront.Z;

                points[count].Color = color1;
                points[count].X = rightBottomBack.X;
                points[count].Y = rightBottomBack.Y;
                points[count++].Z = rightBottomBack.Z;

                points[count].Color = color1;
                points[count].X = leftTopFront.X;
                points[count].Y = leftTopFront.Y;
                points[count++].Z = leftTopFront.Z;

                points[count].Color = color1;
                points[count].X = rightBottomBack.X;
                points[count].Y = rightBottomBack.Y;
                points[count++].Z = rightBottomBack.Z;

                points[count].Color = color1;
                points[count].X = leftTopBack.X;
                points[count].Y = leftTopBack.Y;
                points[count++].Z = leftTopBack.Z;

                points[count].Color = color1;
                points[count].X = leftTopFront.X;
                points[count].Y = leftTopFront.Y;
                points[count++].Z = leftTopFront.Z;
            }
            else
            {
                v1 = rightBottomBack;
                v2 = rightBottomFront;
                v3 = leftTopFront;
                v4 = leftTopBack;

                grid1s[0].vBegin = v1.Y;
                grid1s[0].vEnd = (startPoints1Count > 0 ? startPoints1[0] : v2.Y);
                for (int i = 1; i < count1 - 1; i++)
                {
                    grid1s[i].vBegin = startPoints1[i - 1];
                    grid1s[i].vEnd = startPoints1[i];
                }
                grid1s[count1 - 1].vBegin = (startPoints1Count > 0 ? startPoints1[startPoints1Count - 1] : v1.Y);
                grid1s[count1 - 1].vEnd = v3.Y;

                float[] gridTemp2 = new float[startPoints2Count];
                int count2temp = 0;
                for (int i = startPoints2Count - 1; i >= 0; i--)
                {
                    gridTemp2[count2temp++] = startPoints2[i];
                }

                grid2s[0].vBegin = v1.Z;
                grid2s[0].vEnd = (startPoints2Count > 0 ? gridTemp2[0] : v2.Z);
                for (int i = 1; i < count2 - 1; i++)
                {
                    grid2s[i].vBegin = gridTemp2[i - 1];
                    grid2s[i].vEnd = gridTemp2[i];
                }
                grid2s[count2 - 1].vBegin = (startPoints2Count > 0 ? gridTemp2[startPoints2Count - 1] : v1.Z);
                grid2s[count2 - 1].vEnd = v2.Z;

                gridPoints = CreateMesh2(grid1s, grid2s, v1.X,
                    false,
                    true);
            }

            // Left face
            if (!bArrowLeft)
            {
                points[count].Color = color1;
                points[count].X = leftBottomBack.X;
                points[count].Y = leftBottomBack.Y;
                points[count++].Z = leftBottomBack.Z;

                points[count].Color = color1;
                points[count].X = leftBottomFront.X;
                points[count].Y = leftBottomFront.Y;
                points[count++].Z = leftBottomFront.Z;

                points[count].Color = color1;
                points[count].X = rightTopBack.X;
                points[count].Y = rightTopBack.Y;
                points[count++].Z = rightTopBack.Z;

                points[count].Color = color1;
                points[count].X = leftBottomFront.X;
                points[count].Y = leftBottomFront.Y;
                points[count++].Z = leftBottomFront.Z;

                points[count].Color = color1;
                points[count].X = rightTopFront.X;
                points[count].Y = rightTopFront.Y;
                points[count++].Z = rightTopFront.Z;

                points[count].Color = color1;
                points[count].X = rightTopBack.X;
                points[count].Y = rightTopBack.Y;
                points[count++].Z = rightTopBack.Z;
            }
            else
            {
                v1 = rightTopFront;
                v2 = rightTopBack;
                v3 = leftBottomBack;
                v4 = leftBottomFront;

                grid1s[0].vBegin = v4.Y;
                grid1s[0].vEnd = (startPoints1Count > 0 ? startPoints1[0] : v1.Y);
                for (int i = 1; i < count1 - 1; i++)
                {
                    grid1s[i].vBegin = startPoints1[i - 1];
                    grid1s[i].vEnd = startPoints1[i];
                }
                grid1s[count1 - 1].vBegin = (startPoints1Count > 0 ? startPoints1[startPoints1Count - 1] : v4.Y);
                grid1s[count1 - 1].vEnd = v1.Y;

                grid2s[0].vBegin = v1.Z;
                grid2s[0].vEnd = (startPoints2Count > 0 ? startPoints2[0] : v3.Z);
                for (int i = 1; i < count2 - 1; i++)
                {
                    grid2s[i].vBegin = startPoints2[i - 1];
                    grid2s[i].vEnd = startPoints2[i];
                }
                grid2s[count2 - 1].vBegin = (startPoints2Count > 0 ? startPoints2[startPoints2Count - 1] : v1.Z);
                grid2s[count2 - 1].vEnd = v3.Z;

                gridPoints = CreateMesh2(grid1s, grid2s, v1.X,
                    false,
                    false);
            }

            // Bottom face
            if (!bArrowBottom)
            {
                points[count].Color = color1;
                points[count].X = rightBottomFront.X;
                points[count].Y = rightBottomFront.Y;
                points[count++].Z = rightBottomFront.Z;

                points[count].Color = color1;
                points[count].X = leftBottomFront.X;
                points[count].Y = leftBottomFront.Y;
                points[count++].Z = leftBottomFront.Z;

                points[count].Color = color1;
                points[count].X = rightBottomBack.X;
                points[count].Y = rightBottomBack.Y;
                points[count++].Z = rightBottomBack.Z;

                points[count].Color = color1;
                points[count].X = leftBottomFront.X;
                points[count].Y = leftBottomFront.Y;
                points[count++].Z = leftBottomFront.Z;

                points[count].Color = color1;
                points[count].X = leftBottomBack.X;
                points[count].Y = leftBottomBack.Y;
                points[count++].Z = leftBottomBack.Z;

                points[count].Color = color1;
                points[count].X = rightBottomBack.X;
                points[count].Y = rightBottomBack.Y;
                points[count++].Z = rightBottomBack.Z;
            }
            else
            {
                v1 = rightBottomFront;
                v2 = leftBottomFront;
                v3 = leftBottomBack;
                v4 = rightBottomBack;

                grid1s[0].vBegin = v1.X;
                grid1s[0].vEnd = (startPoints1Count > 0 ? startPoints1[0] : v3.X);
                for (int i = 1; i < count1 - 1; i++)
                {
                    grid1s[i].vBegin = startPoints1[i - 1];
                    grid1s[i].vEnd = startPoints1[i];
                }
                grid1s[count1 - 1].vBegin = (startPoints1Count > 0 ? startPoints1[startPoints1Count - 1] : v1.X);
                grid1s[count1 - 1].vEnd = v3.X;

                grid2s[0].vBegin = v1.Z;
                grid2s[0].vEnd = (startPoints2Count > 0 ? startPoints2[0] : v4.Z);
                for (int i = 1; i < count2 - 1; i++)
                {
                    grid2s[i].vBegin = startPoints2[i - 1];
                    grid2s[i].vEnd = startPoints2[i];
                }
                grid2s[count2 - 1].vBegin = (startPoints2Count > 0 ? startPoints2[startPoints2Count - 1] : v1.Z);
                grid2s[count2 - 1].vEnd = v4.Z;

                gridPoints = CreateMesh3(grid1s, grid2s, v1.Y,
                    false,
                    false);
            }

            // Top face
            if (!bArrowTop)
            {
                points[count].Color = color1;
                points[count].X = leftTopBack.X;
                points[count].Y = leftTopBack.Y;
                points[count++].Z = leftTopBack.Z;

                points[count].Color = color1;
                points[count].X = rightTopBack.X;
                points[count].Y = rightTopBack.Y;
                points[count++].Z = rightTopBack.Z;

                points[count].Color = color1;
                points[count].X = leftTopFront.X;
                points[count].Y = leftTopFront.Y;
                points[count++].Z = leftTopFront.Z;

                points[count].Color = color1;
                points[count].X = rightTopBack.X;
                points[count].Y = rightTopBack.Y;
                points[count++].Z = rightTopBack.Z;

                points[count].Color = color1;
                points[count].X = rightTopFront.X;
                points[count].Y = rightTopFront.Y;
                points[count++].Z = rightTopFront.Z;

                points[count].Color = color1;
                points[count].X = leftTopFront.X;
                points[count].Y = leftTopFront.Y;
                points[count++].Z = leftTopFront.Z;
            }
            else
            {
                v1 = rightTopBack;
                v2 = leftTopBack;
                v3 = rightTopFront;
                v4 = leftTopFront;

                grid1s[0].vBegin = v2.X;
                grid1s[0].vEnd = (startPoints1Count > 0 ? startPoints1[0] : v1.X);
                for (int i = 1; i < count1 - 1; i++)
                {
                    grid1s[i].vBegin = startPoints1[i - 1];
                    grid1s[i].vEnd = startPoints1[i];
                }
                grid1s[count1 - 1].vBegin = (startPoints1Count > 0 ? startPoints1[startPoints1Count - 1] : v2.X);
                grid1s[count1 - 1].vEnd = v1.X;

                float[] gridTemp2 = new float[startPoints2Count];
                int count2temp = 0;
                for (int i = startPoints2Count - 1; i >= 0; i--)
                {
                    gridTemp2[count2temp++] = startPoints2[i];
                }

                grid2s[0].vBegin = v2.Z;
                grid2s[0].vEnd = (startPoints2Count > 0 ? gridTemp2[0] : v3.Z);
                for (int i = 1; i < count2 - 1; i++)
                {
                    grid2s[i].vBegin = gridTemp2[i - 1];
                    grid2s[i].vEnd = gridTemp2[i];
                }
                grid2s[count2 - 1].vBegin = (startPoints2Count > 0 ? gridTemp2[startPoints2Count - 1] : v2.Z);
                grid2s[count2 - 1].vEnd = v3.Z;

                gridPoints = CreateMesh3(grid1s, grid2s, v1.Y,
                    false,
                    true);
            }

            // Only one strip mesh is produced because exactly one of the six face flags can be
            // true for a wall.
            return m_drawingLayers.m_rd.CreateMesh(points, gridPoints);
        }
}
}
