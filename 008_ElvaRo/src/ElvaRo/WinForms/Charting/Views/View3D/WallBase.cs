using Color = System.Drawing.Color; // the WinForms UI colour
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using SharpDX;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System;
using DriverResource = ElvaRo.RenderingEngine.DrawData;
using WallGridStrip = ElvaRo.Common.InternalEnums.WallGridStrip; // m_wallGridStrips

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// Wall base class.
    /// </summary>
    [Serializable]
    [Description("Wall base class.")]
    public class WallBase : UserInteractiveObject
    {

        [field: NonSerialized] internal DriverResource m_drWallMesh;
        [field: NonSerialized] internal DriverResource m_drWallXMajorGrid;
        [field: NonSerialized] internal DriverResource m_drWallXMinorGrid;
        [field: NonSerialized] internal DriverResource m_drWallYMajorGrid;
        [field: NonSerialized] internal DriverResource m_drWallYMinorGrid;
        [field: NonSerialized] internal Vector3 m_vOffset;
        internal PointDouble3D m_pnBoxSize;

        protected const float m_cfMajorGridShiftTowardsCamera = 0.5f;
        protected const float m_cfMinorGridShiftTowardsCamera = 0.25f;
        [field: NonSerialized] internal BoundingBox m_wallBoundingBox;
        [field: NonSerialized] internal bool m_bWallInvertedNormalsX = false;
        [field: NonSerialized] internal bool m_bWallInvertedNormalsY = false;
        [field: NonSerialized] private Ray m_userInteractionPointerRay;
        internal WallType m_wallType;
        internal Material3D m_material;
        internal bool m_bFullTransparent;
        internal Color m_colorWallGridDim1UI;
        internal Color m_colorWallGridDim2UI;
        // Float deletion constant
        [field: NonSerialized] internal float m_fDeletionConstant = float.MaxValue;
        // Recalculation flag
        [field: NonSerialized] internal bool m_bRecalculateRequired = true;
        // Storing wall normal vector
        [field: NonSerialized] internal Vector3 m_vWallNormal = new Vector3(0f, 1f, 0f);
        internal bool m_bAutoHide = true;
        internal double m_dThickness = 2d;
        internal WallGridStrip m_wallGridStrips = WallGridStrip.Both;
        [field: NonSerialized] internal ColorRD m_colorWallGridDim1 = ChartExtensions.ColorToRD(DefaultColors.WallGridStrip1); // DefaultColors.WallGridStrip1.ToColorRD()
        [field: NonSerialized] internal ColorRD m_colorWallGridDim2 = ChartExtensions.ColorToRD(DefaultColors.WallGridStrip2);

        public WallBase(IChartNode owner, WallType type)
            : base(owner)
        {
            m_wallType = type;
        }

        public WallBase()
        {
            m_fDeletionConstant = float.MaxValue;
        }

        protected virtual void Construct()
        {
            m_bFullTransparent = false;
            UpdateDefaultMaterial();
            m_bUserInteraction = false;
            // Updating wall grid strip color from color to wpf color because of serialization problem
            m_colorWallGridDim1UI = m_colorWallGridDim1.ToColor();
            m_colorWallGridDim2UI = m_colorWallGridDim2.ToColor();
            SetWallNormal();
        }
        // Setting normal vector
        private void SetWallNormal()
        {
            if (this.m_Parent != null)
            {
                // The normal is only set once the wall is attached to a chart; until then it keeps
                // the default up vector.
                m_vWallNormal = GetWallNormal(m_wallType);
            }
        }

        /// <summary>
        /// Updates <see cref="WallBase.m_material"/> with default <see cref="Material3D"/>.
        /// </summary>
        private void UpdateDefaultMaterial()
        {
            m_material = new Material3D(this);
            m_material.SetDiffuseColorSilent(DefaultColors.Walls); // SetDiffuseColorWithoutRefresh(DefaultColors.Walls)
            SetCurrentValue(WallBase.MaterialProperty, m_material);
        }

        protected override void Dispose(bool disposing)
        {
            // The material is disposed only on explicit disposal, yet the reference is cleared in
            // both cases.
            if (disposing && m_material != null)
            {
                m_material.Dispose();              
            }
            m_material = null;

            base.Dispose(disposing);
        }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // These fields are not serialized, so they are restored to their defaults here after
            // loading.
            m_fDeletionConstant = float.MaxValue;
            m_bRecalculateRequired = true;
            m_vWallNormal = new Vector3(0f, 1f, 0f);
            // The render colors are rebuilt from the WPF colors, which are the serialized copies.
            m_colorWallGridDim1 = m_colorWallGridDim1UI.ToColorRD();
            m_colorWallGridDim2 = m_colorWallGridDim2UI.ToColorRD();
            SetWallNormal();
        }

        /// <summary>
        /// Sets <see cref="WallBase.m_material"/> with <paramref name="m"/>.
        /// </summary>
        /// <param name="m"><see cref="WallBase.m_material"/> is set to this.</param>
        /// <remarks>
        /// <seealso cref="UpdateDefaultMaterial"/> is called if <paramref name="m"/> is null.
        /// </remarks>
        private void SetMaterial(Material3D m)
        {
            // A null material is replaced by a new default material, so m_material is never left
            // null after this call.
            m_material = m;
            if (m_material != null)
            {
                m_material.ChangeParentChartNode(this);
            }
            else
            {
                UpdateDefaultMaterial();
            }
        }

        /// <summary>
        /// Gets type of wall.
        /// </summary>
        public WallType GetWallType()
        {
            return m_wallType;
        }

        /// <summary>
        /// Releasing the resources forces a rebuild on the next render pass.
        /// </summary>
        internal void Resources_Dispose()
        {
            DriverResource.Dispose(m_drWallXMajorGrid);
            DriverResource.Dispose(m_drWallXMinorGrid);
            DriverResource.Dispose(m_drWallYMajorGrid);
            DriverResource.Dispose(m_drWallYMinorGrid);
            DriverResource.Dispose(m_drWallMesh);
            m_drWallXMajorGrid = null;
            m_drWallXMinorGrid = null;
            m_drWallYMajorGrid = null;
            m_drWallYMinorGrid = null;
            m_drWallMesh = null;
            m_bRecalculateRequired = true;
        }

        internal void Resources_Rebuild()
        {
            try
            {
                // The bounding box is cleared first so that pointer hits miss while the wall is
                // hidden or when rebuilding fails.
                m_wallBoundingBox = default(BoundingBox);
                DriverResource.Dispose(m_drWallXMajorGrid);
                DriverResource.Dispose(m_drWallXMinorGrid);
                DriverResource.Dispose(m_drWallYMajorGrid);
                DriverResource.Dispose(m_drWallYMinorGrid);
                DriverResource.Dispose(m_drWallMesh);
                m_drWallXMajorGrid = null;
                m_drWallXMinorGrid = null;
                m_drWallYMajorGrid = null;
                m_drWallYMinorGrid = null;
                m_drWallMesh = null;

                // Every GPU resource is released before this exit, so an invisible wall holds none
                // and is redrawn only after a later rebuild.
                if (!m_bVisible || m_Chart == null)
                {
                    return;
                }

                View3D viewInternal = m_Parent as View3D;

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
                        if (viewInternal.m_wallFront != null && viewInternal.m_wallFront.m_bVisible && !viewInternal.m_wallFront.WallHideTest(viewInternal.m_camera.relativeViewPos))
                        {
                            minX -= (float)viewInternal.m_wallFront.m_dThickness;
                        }
                        if (viewInternal.m_wallBack != null && viewInternal.m_wallBack.m_bVisible && !viewInternal.m_wallBack.WallHideTest(viewInternal.m_camera.relativeViewPos))
                        {
                            maxX += (float)viewInternal.m_wallBack.m_dThickness;
                        }

                        lengthZ = maxX - minX;
                        // The centre moves to the middle of the grown span, so extending one side
                        // only shifts the box by half the added thickness.
                        m_vOffset.Z = (maxX + minX) / 2;

                        if (viewInternal.m_wallLeft != null && viewInternal.m_wallLeft.m_bVisible && !viewInternal.m_wallLeft.WallHideTest(viewInternal.m_camera.relativeViewPos))
                        {
                            minZ -= (float)viewInternal.m_wallLeft.m_dThickness;
                        }
                        if (viewInternal.m_wallRight != null && viewInternal.m_wallRight.m_bVisible && !viewInternal.m_wallRight.WallHideTest(viewInternal.m_camera.relativeViewPos))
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

                        if (viewInternal.m_wallLeft != null && viewInternal.m_wallLeft.m_bVisible && !viewInternal.m_wallLeft.WallHideTest(viewInternal.m_camera.relativeViewPos))
                        {
                            minX -= (float)viewInternal.m_wallLeft.m_dThickness;
                        }
                        if (viewInternal.m_wallRight != null && viewInternal.m_wallRight.m_bVisible && !viewInternal.m_wallRight.WallHideTest(viewInternal.m_camera.relativeViewPos))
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
                        m_vOffset, m_material.m_3DMaterial.m_diffuseColor, startPoints1, startPoints2);

                    #region x grid

                    Axis3DBase xAxis = GetAxisX();

                    if (xAxis != null && xAxis.m_bVisible)
                    {
                        if (xAxis.m_majorGrid != null && xAxis.m_majorGrid.m_bVisible
                            && startPoints1 != null)
                        {
                            // Major grid lines are moved towards the camera by a larger amount
                            // than minor ones so they draw over the strips and over minor lines.
                            startPoints1 = viewInternal.MoveTowardsCamera(startPoints1,
                                m_cfMajorGridShiftTowardsCamera);

                            if (xAxis.m_bCustomTicksEnabled)
                            {
                                m_drWallXMajorGrid = m_Chart.m_rd.MakeLineDrawData3D(GetGridCatDimPositions(xAxis,
                                    startPoints1, gridDim1CatIndex), true, 1, ElvaRo.RenderingDefinitions.LineOptimization.Hairline,
                                    (ElvaRo.RenderingDefinitions.LinePattern)xAxis.m_majorGrid.m_enumPattern,
                                    xAxis.m_majorGrid.m_iPatternScale,
                                    ElvaRo.RenderingDefinitions.LineAntialias.Normal, GetGridCatDimColors(xAxis),
                                    ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
                            }
                            else
                            {
                                m_drWallXMajorGrid = m_Chart.m_rd.MakeLineDrawData3D(startPoints1, true, 1,
                                    ElvaRo.RenderingDefinitions.LineOptimization.Hairline,
                                    (ElvaRo.RenderingDefinitions.LinePattern)xAxis.m_majorGrid.m_enumPattern,
                                    xAxis.m_majorGrid.m_iPatternScale,
                                    ElvaRo.RenderingDefinitions.LineAntialias.Normal,
                                    xAxis.m_majorGrid.m_color,
                                    ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
                            }
                        }

                        // Minor grid lines are only drawn while the major grid of the same axis is
                        // visible.
                        if (xAxis.m_minorGrid != null && xAxis.m_minorGrid.m_bVisible
                            && xAxis.m_majorGrid != null && xAxis.m_majorGrid.m_bVisible
                            && startMinorPoints1 != null)
                        {
                            startMinorPoints1 = viewInternal.MoveTowardsCamera(startMinorPoints1,
                                m_cfMinorGridShiftTowardsCamera);

                            m_drWallXMinorGrid = m_Chart.m_rd.MakeLineDrawData3D(startMinorPoints1, true, 1,
                                ElvaRo.RenderingDefinitions.LineOptimization.Hairline,
                                (ElvaRo.RenderingDefinitions.LinePattern)xAxis.m_minorGrid.m_enumPattern,
                                xAxis.m_minorGrid.m_iPatternScale,
                                ElvaRo.RenderingDefinitions.LineAntialias.Normal,
                                xAxis.m_minorGrid.m_color,
                                ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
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
                            startPoints2 = viewInternal.MoveTowardsCamera(startPoints2,
                                m_cfMajorGridShiftTowardsCamera);

                            if (yAxis.m_bCustomTicksEnabled)
                            {
                                m_drWallYMajorGrid = m_Chart.m_rd.MakeLineDrawData3D(GetGridCatDimPositions(yAxis,
                                    startPoints2, gridDim2CatIndex), true, 1, ElvaRo.RenderingDefinitions.LineOptimization.Hairline,
                                    (ElvaRo.RenderingDefinitions.LinePattern)yAxis.m_majorGrid.m_enumPattern,
                                    yAxis.m_majorGrid.m_iPatternScale,
                                    ElvaRo.RenderingDefinitions.LineAntialias.Normal,
                                    GetGridCatDimColors(yAxis), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
                            }
                            else
                            {
                                m_drWallYMajorGrid = m_Chart.m_rd.MakeLineDrawData3D(startPoints2, true, 1,
                                    ElvaRo.RenderingDefinitions.LineOptimization.Hairline,
                                    (ElvaRo.RenderingDefinitions.LinePattern)yAxis.m_majorGrid.m_enumPattern,
                                    yAxis.m_majorGrid.m_iPatternScale,
                                    ElvaRo.RenderingDefinitions.LineAntialias.Normal,
                                    yAxis.m_majorGrid.m_color,
                                    ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
                            }
                        }

                        if (yAxis.m_minorGrid != null && yAxis.m_minorGrid.m_bVisible
                            && yAxis.m_majorGrid != null && yAxis.m_majorGrid.m_bVisible
                            && startMinorPoints2 != null)
                        {
                            startMinorPoints2 = viewInternal.MoveTowardsCamera(startMinorPoints2,
                                m_cfMinorGridShiftTowardsCamera);

                            m_drWallYMinorGrid = m_Chart.m_rd.MakeLineDrawData3D(startMinorPoints2, true, 1,
                                ElvaRo.RenderingDefinitions.LineOptimization.Hairline,
                                (ElvaRo.RenderingDefinitions.LinePattern)yAxis.m_minorGrid.m_enumPattern,
                                yAxis.m_minorGrid.m_iPatternScale,
                                ElvaRo.RenderingDefinitions.LineAntialias.Normal,
                                yAxis.m_minorGrid.m_color,
                                ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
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

        /// <summary>
        /// Updates bounding box of wall
        /// </summary>
        /// <typeparam name="T">Type of the point list.</typeparam>
        /// <param name="boundingBoxPoints">Reference to point list.</param>
        internal void UpdateWallBoundingBox<T>(ref T boundingBoxPoints)
            where T : IList<Vector3>
        {
            foreach (Vector3 v in m_wallBoundingBox.GetCorners()) 
            { 
                boundingBoxPoints.Add(v);
            }
        }

        /// <summary>
        /// Builds grid strip data, removes custom ticklabels that are not shown.
        /// </summary>
        /// <param name="axis">The axis when building the walls.</param>
        /// <param name="startPoints">The shifted grid strip startpoints.</param>
        /// <param name="catGridDimIndex">The indexes of the not removed ticklabels.</param>
        internal Vector3[] GetGridCatDimPositions(Axis3DBase axis, Vector3[] startPoints, int[] catGridDimIndex)
        {
            // Only custom tick grids are built here; any other axis gets an empty array.
            if (axis.m_bCustomTicksEnabled)
            {
                System.Collections.Generic.IList<CustomAxisTick> list = axis.m_listSortedCustomAxisTicks;

                if (list.Count != axis.m_listSortedCustomAxisTicks.Count)
                {
                    axis.UpdateSortedCustomAxisTickList(); // RecalculateCustomTicksVector
                    list = axis.m_listSortedCustomAxisTicks;
                }

                // An empty custom tick list yields no grid lines at all.
                if (list.Count < 1)
                {
                    return new Vector3[0];
                }

                int gridDimCount = catGridDimIndex.Length;
                // Two vertices per grid line, so the result shrinks to twice the number of ticks
                // kept.
                Vector3[] customAxisTicks = new Vector3[gridDimCount * 2];

                int count = 0;
                int countStartPoints = 0;

                for (int i = 0; i < gridDimCount; i++)
                {
                    // The index array maps each wall grid line to its position in the sorted
                    // custom tick list, so it must stay in step with that list.
                    int index = catGridDimIndex[i];

                    if (list[index].m_bVisible)
                    {
                        if (list[index].m_style == CustomTickStyle.TickAndGrid || list[index].m_style == CustomTickStyle.Grid)
                        {
                            double prev = list[index].m_dValue;

                            // Ticks outside the axis range produce no line and consume no start
                            // points.
                            if (axis.m_dMinimum <= prev && prev <= axis.m_dMaximum)
                            {
                                customAxisTicks[count++] = startPoints[countStartPoints];
                                countStartPoints++;

                                customAxisTicks[count++] = startPoints[countStartPoints];
                                countStartPoints++;
                            }
                        }
                        else
                        {
                            // Ticks that are visible but have no grid still consume two start
                            // points, keeping later lines matched to their points.
                            countStartPoints += 2;
                        }
                    }
                }

                if (count != gridDimCount * 2)
                {
                    Array.Resize(ref customAxisTicks, count);
                }

                return customAxisTicks;
            }

            return new Vector3[0];
        }

        /// <summary>
        /// Builds custom label grid strip color data.
        /// Removes colors for custom ticks that are not shown.
        /// </summary>
        /// <param name="axis">The axis when building the walls.</param>
        internal ColorRD[] GetGridCatDimColors(Axis3DBase axis)
        {           
            var list = axis.m_listSortedCustomGrids;
            int gridDimCount = list.Count;
            // Each kept tick contributes its color twice, once per line endpoint, in the same
            // order as the line positions.
            ColorRD[] customAxisTicks = new ColorRD[gridDimCount * 2];

            // Without custom ticks the array keeps its full length with default colors.
            if (axis.m_bCustomTicksEnabled)
            {
                int count = 0;
                for (int i = 0; i < gridDimCount; i++)
                {
                    if (list[i].m_bVisible)
                    {
                        double prev = list[i].m_dValue;
                        if (axis.m_dMinimum <= prev && prev <= axis.m_dMaximum)
                        {
                            customAxisTicks[count++] = list[i].natja; // CustomAxisTick m_color
                            customAxisTicks[count] = customAxisTicks[count - 1];
                            count++;
                        }
                    }
                }

                if (count != gridDimCount * 2)
                {
                    Array.Resize(ref customAxisTicks, count);
                }
            }

            return customAxisTicks;
        }

        /// <summary>
        /// Gets X-axis of wall.
        /// </summary>
        internal Axis3DBase GetAxisX()
        {
            View3D view = m_Parent as View3D;

            if (view == null)
            {
                return null;
            }

            if (this is WallXY)
            {
                WallXY wallXY = this as WallXY;
                if (wallXY.m_xGridAxis == GridAxis.Primary)
                {
                    return view.m_XAxisPrimary3D;
                }
                else if (wallXY.m_xGridAxis == GridAxis.Secondary)
                {
                    return view.m_XAxisSecondary3D;
                }
            }
            else if (this is WallXZ)
            {
                if (this is WallXZ)
                {
                    WallXZ wallXZ = this as WallXZ;

                    if (wallXZ.m_xGridAxis == GridAxis.Primary)
                    {
                        return view.m_XAxisPrimary3D;
                    }
                    else if (wallXZ.m_xGridAxis == GridAxis.Secondary)
                    {
                        return view.m_XAxisSecondary3D;
                    }
                }
            }
            else if (this is WallYZ)
            {
                WallYZ wallYZ = this as WallYZ;

                if (wallYZ.m_yGridAxis == GridAxis.Primary)
                {
                    return view.m_YAxisPrimary3D;
                }
                else if (wallYZ.m_yGridAxis == GridAxis.Secondary)
                {
                    return view.m_YAxisSecondary3D;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets Y-axis of wall.
        /// </summary>
        internal Axis3DBase GetAxisY()
        {
            View3D view = m_Parent as View3D;

            if (view == null)
            {
                return null;
            }

            if (this is WallXY)
            {
                WallXY wallXY = this as WallXY;
                if (wallXY.m_yGridAxis == GridAxis.Primary)
                {
                    return view.m_YAxisPrimary3D;
                }
                else if (wallXY.m_yGridAxis == GridAxis.Secondary)
                {
                    return view.m_YAxisSecondary3D;
                }
            }
            else if (this is WallXZ)
            {
                if (this is WallXZ)
                {
                    WallXZ wallXZ = this as WallXZ;

                    if (wallXZ.m_zGridAxis == GridAxis.Primary)
                    {
                        return view.m_ZAxisPrimary3D;
                    }
                    else if (wallXZ.m_zGridAxis == GridAxis.Secondary)
                    {
                        return view.m_ZAxisSecondary3D;
                    }
                }
            }
            else if (this is WallYZ)
            {
                WallYZ wallYZ = this as WallYZ;

                if (wallYZ.m_zGridAxis == GridAxis.Primary)
                {
                    return view.m_ZAxisPrimary3D;
                }
                else if (wallYZ.m_zGridAxis == GridAxis.Secondary)
                {
                    return view.m_ZAxisSecondary3D;
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a list of floats based on axis tick counts.
        /// </summary>
        /// <param name="startPoints">The axis grid to get a startpoint list.</param>
        /// <param name="axis">The axis grid to get the startpoints from.</param>
        private float[] GetWallCatDimPointsFromGrid(Vector3[] startPoints, Axis3DBase axis)
        {
            if (startPoints == null)
            {
                return null;
            }

            // Grid lines are stored as start/end pairs, so every second point gives one boundary;
            // an odd trailing point is dropped.
            int byTwo = startPoints.Length / 2;
            float[] vals = new float[byTwo];

            // Hard coded setup for wall dims.
            if (axis is AxisX3D)
            {
                // X values are reversed when the axis is reversed, while Y and Z are reversed when
                // the axis is not reversed, so boundaries come out in the order the faces expect.
                if (axis.m_bReversed)
                {
                    int count2 = 0;
                    for (int i = byTwo - 1; i >= 0; i--)
                    {
                        vals[count2++] = startPoints[i * 2].X;
                    }
                }
                else
                {
                    for (int i = 0; i < byTwo; i++)
                    {
                        vals[i] = startPoints[i * 2].X;
                    }
                }
            }
            else if (axis is AxisY3D)
            {
                if (axis.m_bReversed)
                {
                    for (int i = 0; i < byTwo; i++)
                    {
                        vals[i] = startPoints[i * 2].Y;
                    }
                }
                else
                {
                    int count2 = 0;
                    for (int i = byTwo - 1; i >= 0; i--)
                    {
                        vals[count2++] = startPoints[i * 2].Y;
                    }
                }
            }
            else if (axis is AxisZ3D)
            {
                if (axis.m_bReversed)
                {
                    for (int i = 0; i < byTwo; i++)
                    {
                        vals[i] = startPoints[i * 2].Z;
                    }
                }
                else
                {
                    int count2 = 0;
                    for (int i = byTwo - 1; i >= 0; i--)
                    {
                        vals[count2++] = startPoints[i * 2].Z;
                    }
                }
            }

            return vals;
        }

        /// <summary>
        /// Begin and end of one grid strip.
        /// </summary>
        private struct GridCatStrips
        {
            /// <summary>
            /// Begin data.
            /// </summary>
            [Description("Begin data.")]
            public float vBegin;
            /// <summary>
            /// End data.
            /// </summary>
            [Description("End data.")]
            public float vEnd;
        }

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
                    || m_wallGridStrips == WallGridStrip.Dim1)
                {
                    startPoints1Count = startPoints1.Length;
                }
            }

            if (startPoints2 != null)
            {
                if (m_wallGridStrips == WallGridStrip.Both
                    || m_wallGridStrips == WallGridStrip.Dim2)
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
            return m_Chart.m_rd.MakeWallDrawDataFromTriangleList(points, gridPoints); // MakeWallDrawData's engine call
        }

        /// <summary>
        /// Creates array of grid points for a wall mesh.
        /// </summary>
        /// <param name="grid1s">A list of startpoints in X.</param>
        /// <param name="grid2s">A list of startpoints in Z.</param>
        /// <param name="constant">The constant used when rotating grid mesh.</param>
        private PointFloat3DNormal[] CreateMesh(GridCatStrips[] grid1s, GridCatStrips[] grid2s, float constant,
            bool bCheckInvertedNormalsX,
            bool bCheckInvertedNormalsY)
        {
            int lCount = grid1s.Length;
            int wCount = grid2s.Length;

            int meshColor = m_material.m_3DMaterial.m_diffuseColor.ToArgb();
            int gridColor1 = m_colorWallGridDim1.ToArgb();
            int gridColor2 = m_colorWallGridDim2.ToArgb();
            // The blend of the two strip colors marks cells where strips of both dimensions
            // overlap.
            int gridColor1and2 = m_colorWallGridDim1.CalculateGradient(m_colorWallGridDim2, 50.0d).ToArgb(); // iCrossColor
            int determinedColor = 0;

            // Each cell is two triangles of three vertices, so a 3 by 4 strip grid needs 72
            // vertices.
            PointFloat3DNormal[] points = new PointFloat3DNormal[lCount * wCount * 6];
            int count = 0;

            // The start offset flips only when there is more than one strip, so a single strip
            // always takes the uninverted color.
            int startXInvert = (bCheckInvertedNormalsX && lCount > 1) ? 1 : 0;
            int startYInvert = (bCheckInvertedNormalsY && wCount > 1) ? 1 : 0;

            // The normal points along negative Z except on the front wall, so the strip face stays
            // lit from the inside of the box.
            float nxConst = -1f;
            if (m_wallType == WallType.Front)
            {
                nxConst = 1f;
            }

            for (int l = 0; l < lCount; l++)
            {
                for (int w = 0; w < wCount; w++)
                {
                    determinedColor = DetermineStripColor(
                        meshColor,
                        gridColor1,
                        gridColor2,
                        gridColor1and2,
                        startXInvert,
                        startYInvert,
                        l,
                        w);

                    Vector3 v1 = new Vector3(grid1s[l].vBegin, grid2s[w].vBegin, constant);
                    Vector3 v2 = new Vector3(grid1s[l].vEnd, grid2s[w].vBegin, constant);
                    Vector3 v3 = new Vector3(grid1s[l].vBegin, grid2s[w].vEnd, constant);
                    Vector3 v4 = new Vector3(grid1s[l].vEnd, grid2s[w].vEnd, constant);

                    points[count].X = v1.X;
                    points[count].Y = v1.Y;
                    points[count].Z = v1.Z;
                    points[count].NZ = nxConst;
                    points[count++].Color = determinedColor;

                    points[count].X = v2.X;
                    points[count].Y = v2.Y;
                    points[count].Z = v2.Z;
                    points[count].NZ = nxConst;
                    points[count++].Color = determinedColor;

                    points[count].X = v3.X;
                    points[count].Y = v3.Y;
                    points[count].Z = v3.Z;
                    points[count].NZ = nxConst;
                    points[count++].Color = determinedColor;

                    points[count].X = v2.X;
                    points[count].Y = v2.Y;
                    points[count].Z = v2.Z;
                    points[count].NZ = nxConst;
                    points[count++].Color = determinedColor;

                    points[count].X = v4.X;
                    points[count].Y = v4.Y;
                    points[count].Z = v4.Z;
                    points[count].NZ = nxConst;
                    points[count++].Color = determinedColor;

                    points[count].X = v3.X;
                    points[count].Y = v3.Y;
                    points[count].Z = v3.Z;
                    points[count].NZ = nxConst;
                    points[count++].Color = determinedColor;
                }
            }

            return points;
        }

        /// <summary>
        /// Creates array of grid points for a wall mesh.
        /// </summary>
        /// <param name="grid1s">A list of startpoints in Y.</param>
        /// <param name="grid2s">A list of startpoints in Z.</param>
        /// <param name="constant">The constant used when rotating grid mesh.</param>
        private PointFloat3DNormal[] CreateMesh2(GridCatStrips[] grid1s, GridCatStrips[] grid2s, float constant,
            bool bCheckInvertedNormalsX,
            bool bCheckInvertedNormalsY)
        {
            int lCount = grid1s.Length;
            int wCount = grid2s.Length;

            int meshColor = m_material.m_3DMaterial.m_diffuseColor.ToArgb();
            int gridColor1 = m_colorWallGridDim1.ToArgb();
            int gridColor2 = m_colorWallGridDim2.ToArgb();
            int gridColor1and2 = m_colorWallGridDim1.CalculateGradient(m_colorWallGridDim2, 50.0d).ToArgb(); // iCrossColor
            int determinedColor = 0;

            PointFloat3DNormal[] points = new PointFloat3DNormal[lCount * wCount * 6];
            int count = 0;

            int startXInvert = (bCheckInvertedNormalsX && lCount > 1) ? 1 : 0;
            int startYInvert = (bCheckInvertedNormalsY && wCount > 1) ? 1 : 0;

            Vector3 v1, v2, v3, v4;

            float nxConst = -1f;
            if (m_wallType == WallType.Left)
            {
                nxConst = 1f;
            }

            for (int l = 0; l < lCount; l++)
            {
                for (int w = 0; w < wCount; w++)
                {
                    determinedColor = DetermineStripColor(
                        meshColor,
                        gridColor1,
                        gridColor2,
                        gridColor1and2,
                        startXInvert,
                        startYInvert,
                        l,
                        w);

                    v1 = new Vector3(constant, grid1s[l].vBegin, grid2s[w].vBegin);
                    v2 = new Vector3(constant, grid1s[l].vEnd, grid2s[w].vBegin);
                    v3 = new Vector3(constant, grid1s[l].vBegin, grid2s[w].vEnd);
                    v4 = new Vector3(constant, grid1s[l].vEnd, grid2s[w].vEnd);

                    points[count].X = v1.X;
                    points[count].Y = v1.Y;
                    points[count].Z = v1.Z;
                    points[count].NX = nxConst;
                    points[count++].Color = determinedColor;

                    points[count].X = v2.X;
                    points[count].Y = v2.Y;
                    points[count].Z = v2.Z;
                    points[count].NX = nxConst;
                    points[count++].Color = determinedColor;

                    points[count].X = v3.X;
                    points[count].Y = v3.Y;
                    points[count].Z = v3.Z;
                    points[count].NX = nxConst;
                    points[count++].Color = determinedColor;

                    points[count].X = v2.X;
                    points[count].Y = v2.Y;
                    points[count].Z = v2.Z;
                    points[count].NX = nxConst;
                    points[count++].Color = determinedColor;

                    points[count].X = v4.X;
                    points[count].Y = v4.Y;
                    points[count].Z = v4.Z;
                    points[count].NX = nxConst;
                    points[count++].Color = determinedColor;

                    points[count].X = v3.X;
                    points[count].Y = v3.Y;
                    points[count].Z = v3.Z;
                    points[count].NX = nxConst;
                    points[count++].Color = determinedColor;
                }
            }

            return points;
        }

        /// <summary>
        /// Creates array of grid points for a wall mesh.
        /// </summary>
        /// <param name="grid1s">A list of startpoints in X.</param>
        /// <param name="grid2s">A list of startpoints in Z.</param>
        /// <param name="constant">The constant used when rotating grid mesh.</param>
        private PointFloat3DNormal[] CreateMesh3(GridCatStrips[] grid1s, GridCatStrips[] grid2s, float constant,
            bool bCheckInvertedNormalsX,
            bool bCheckInvertedNormalsY)
        {
            int lCount = grid1s.Length;
            int wCount = grid2s.Length;

            int meshColor = m_material.m_3DMaterial.m_diffuseColor.ToArgb();
            int gridColor1 = m_colorWallGridDim1.ToArgb();
            int gridColor2 = m_colorWallGridDim2.ToArgb();
            int gridColor1and2 = m_colorWallGridDim1.CalculateGradient(m_colorWallGridDim2, 50.0d).ToArgb(); // iCrossColor
            int determinedColor = 0;

            PointFloat3DNormal[] points = new PointFloat3DNormal[lCount * wCount * 6];
            int count = 0;

            int startXInvert = (bCheckInvertedNormalsX && lCount > 1) ? 1 : 0;
            int startYInvert = (bCheckInvertedNormalsY && wCount > 1) ? 1 : 0;

            Vector3 v1, v2, v3, v4;

            // The Y normal points up except on the top wall, where it points down towards the
            // chart contents.
            float nyConst = 1f;
            if (m_wallType == WallType.Top)
            {
                nyConst = -1f;
            }

            for (int l = 0; l < lCount; l++)
            {
                for (int w = 0; w < wCount; w++)
                {
                    determinedColor = DetermineStripColor(
                        meshColor,
                        gridColor1,
                        gridColor2,
                        gridColor1and2,
                        startXInvert,
                        startYInvert,
                        l,
                        w);

                    v1 = new Vector3(grid1s[l].vBegin, constant, grid2s[w].vBegin);
                    v2 = new Vector3(grid1s[l].vEnd, constant, grid2s[w].vBegin);
                    v3 = new Vector3(grid1s[l].vBegin, constant, grid2s[w].vEnd);
                    v4 = new Vector3(grid1s[l].vEnd, constant, grid2s[w].vEnd);

                    points[count].X = v1.X;
                    points[count].Y = v1.Y;
                    points[count].Z = v1.Z;
                    points[count].NY = nyConst;
                    points[count++].Color = determinedColor;

                    points[count].X = v2.X;
                    points[count].Y = v2.Y;
                    points[count].Z = v2.Z;
                    points[count].NY = nyConst;
                    points[count++].Color = determinedColor;

                    points[count].X = v3.X;
                    points[count].Y = v3.Y;
                    points[count].Z = v3.Z;
                    points[count].NY = nyConst;
                    points[count++].Color = determinedColor;

                    points[count].X = v2.X;
                    points[count].Y = v2.Y;
                    points[count].Z = v2.Z;
                    points[count].NY = nyConst;
                    points[count++].Color = determinedColor;

                    points[count].X = v4.X;
                    points[count].Y = v4.Y;
                    points[count].Z = v4.Z;
                    points[count].NY = nyConst;
                    points[count++].Color = determinedColor;

                    points[count].X = v3.X;
                    points[count].Y = v3.Y;
                    points[count].Z = v3.Z;
                    points[count].NY = nyConst;
                    points[count++].Color = determinedColor;
                }
            }

            return points;
        }

        /// <summary>
        /// This method determines the strip color of the section of face.
        /// </summary>
        /// <param name="meshColor">Mesh c color.</param>
        /// <param name="gridColor1">Grid c color1.</param>
        /// <param name="gridColor2">Grid c color2.</param>
        /// <param name="gridColor1and2">Grid c color1and2.</param>
        /// <param name="startXInvert">X inverted start or not. 1, 0.</param>
        /// <param name="startYInvert">Y inverted start or not. 1, 0.</param>
        /// <param name="l">l 0 -> LCount.</param>
        /// <param name="w">w 0 -> WCount.</param>
        private int DetermineStripColor(int meshColor, int gridColor1, int gridColor2, int gridColor1and2, int startXInvert, int startYInvert, int l, int w)
        {
            int determinedColor = 0;
            // The normal inversion flags shift the parity of the strip index by one in their
            // dimension, so the alternating pattern starts from the opposite strip when a face is
            // mirrored.
            if (m_bWallInvertedNormalsX && !m_bWallInvertedNormalsY)
            {
                if ((l + 1) % 2 != startXInvert && w % 2 != startYInvert)
                {
                    determinedColor = gridColor1and2;
                }
                else if ((l + 1) % 2 != startXInvert)
                {
                    determinedColor = gridColor1;
                }
                else if (w % 2 != startYInvert)
                {
                    determinedColor = gridColor2;
                }
                else
                {
                    determinedColor = meshColor;
                }
            }
            else if (!m_bWallInvertedNormalsX && m_bWallInvertedNormalsY)
            {
                if (l % 2 != startXInvert && (w + 1) % 2 != startYInvert)
                {
                    determinedColor = gridColor1and2;
                }
                else if (l % 2 != startXInvert)
                {
                    determinedColor = gridColor1;
                }
                else if ((w + 1) % 2 != startYInvert)
                {
                    determinedColor = gridColor2;
                }
                else
                {
                    determinedColor = meshColor;
                }
            }
            else if (m_bWallInvertedNormalsX && m_bWallInvertedNormalsY)
            {
                if ((l + 1) % 2 != startXInvert && (w + 1) % 2 != startYInvert)
                {
                    determinedColor = gridColor1and2;
                }
                else if ((l + 1) % 2 != startXInvert)
                {
                    determinedColor = gridColor1;
                }
                else if ((w + 1) % 2 != startYInvert)
                {
                    determinedColor = gridColor2;
                }
                else
                {
                    determinedColor = meshColor;
                }
            }
            else
            {
                // Without inversion, strip l gets color 1 when l % 2 differs from startXInvert,
                // and where both dimensions match it gets the 50 % blend; for example, with both
                // starts at 0, strip (1, 1) gets the blend, (1, 0) color 1, (0, 1) color 2 and (0,
                // 0) the mesh color.
                if (l % 2 != startXInvert && w % 2 != startYInvert)
                {
                    determinedColor = gridColor1and2;
                }
                else if (l % 2 != startXInvert)
                {
                    determinedColor = gridColor1;
                }
                else if (w % 2 != startYInvert)
                {
                    determinedColor = gridColor2;
                }
                else
                {
                    determinedColor = meshColor;
                }
            }
            return determinedColor;
        }

        /// <summary>
        /// Checks if walls could use different strip colors. This method
        /// will return false if boundary value is cut or its over min/max.
        /// </summary>
        /// <param name="axis">The axis to calculate.</param>
        internal bool WallRecalculateGridLinePositions(Axis3DBase axis, int count, WallGridStrip stripTypeGridDim2)
        {
            bool bRecalculateRequired = false;
            double position = 0;
            // A count below one leaves the axis flag untouched and returns its current value.
            if (count < 1) // Gridcount should be at least one at this point.
            {
                return axis.m_bSwitchGridFillOnAxisLast;
            }
            else if (count < 2)
            {
                // Only one grid strip can exist on wall. 
                // The m_bWallInvertedNormalsX/Y must be calculated using 
                // one tick/grid strip settings.
                position = axis.m_dLastGridFillGridRange;

                double first = 0;

                if (axis.m_bCustomTicksEnabled)
                {
                    // With custom ticks the single strip is placed from the first sorted custom
                    // tick, so the sorted list must hold at least one entry here.
                    first = axis.m_listSortedCustomAxisTicks[0].m_dValue;
                }
                else
                {
                    first = axis.m_aTickValuesMajor0[0];
                }

                // Worked example for a linear axis: with strip spacing 10, dMax is 20; a first
                // tick at 25 gives a = 5, which is folded to 15 because 10 < 15, and 2.5 < 15 then
                // reports that a recalculation is required.
                double dMax = (position * 2);
                double a = Math.Abs(first % dMax);

                if (position < (Math.Abs(dMax - (a))))
                {
                    a = Math.Abs(dMax - (a));
                }

                if (axis.m_scaleType == ScaleType.Linear)
                {
                    // A remainder within a tenth of a spacing of a full double period is treated
                    // as aligned, so rounding noise in tick values does not flip the strip colors.
                    if (Math.Abs(dMax - (a)) < position / 10.0d)
                    {
                        a = 0;
                    }

                    if ((position / 4.0d) < a)
                    {
                        bRecalculateRequired = true;
                    }
                }
                else
                {
                    // Logarithmic axes use a tolerance of half a spacing instead of a tenth, so
                    // only a clearly odd offset counts as misaligned.
                    if (Math.Abs(dMax - (a)) < position / 2.0d)
                    {
                        a = 0;
                    }

                    if ((position / 2.0d) < a)
                    {
                        bRecalculateRequired = true;
                    }
                }               

                axis.m_bSwitchGridFillOnAxisLast = bRecalculateRequired;
            
                return bRecalculateRequired;
            }
            else
            {
                // Strips are only checked when this wall alternates in the dimension passed as
                // stripTypeGridDim2 or in both; otherwise the result stays false and the position
                // stays zero.
                if (m_wallGridStrips == WallGridStrip.Both || m_wallGridStrips == stripTypeGridDim2)
                {
                    double[] vals = null;

                    if(axis.m_bCustomTicksEnabled)
                    {
                        vals = GetValsFromCustomTicksList(axis.m_listSortedCustomGrids);
                    }
                    else
                    {
                        vals = axis.m_aTickValuesMajor0;
                    }

                    bool bZero = false;
                    double sample = 0;

                    bool inverted = axis.m_bReversed; 
                    bool isXAxis = axis is AxisX3D;

                    if (axis.m_scaleType == ScaleType.Linear)
                    {
                        if (isXAxis)
                        {
                            if (inverted)
                            {
                                // The sample tick is taken from the end that starts the wall's
                                // strip sequence: the last value for a reversed X axis and the
                                // first value otherwise, while Y and Z axes use the opposite ends.
                                sample = vals[count - 1];
                                // A sample of exactly zero gives no remainder, so the neighbouring
                                // tick is used instead and bZero suppresses the recalculation
                                // result further down.
                                if (sample == 0)
                                {
                                    sample = vals[count - 2];
                                    bZero = true;
                                }
                            }
                            else
                            {
                                sample = vals[0];
                                if (sample == 0)
                                {
                                    sample = vals[1];
                                    bZero = true;
                                }
                            }
                        }
                        else // isYAxis like isZAxis
                        {
                            if (inverted)
                            {
                                sample = vals[0];
                                if (sample == 0)
                                {
                                    sample = vals[1];
                                    bZero = true;
                                }
                            }
                            else
                            {
                                sample = vals[count - 1];
                                if (sample == 0)
                                {
                                    sample = vals[count - 2];
                                    bZero = true;
                                }
                            }
                        }

                        // The spacing comes from the first two ticks, so vals must hold at least
                        // two entries, which the count of two or more here requires when count
                        // matches the array length.
                        position = vals[1] - vals[0];
                        double dMax = (position * 2);
                        double a = Math.Abs(sample % dMax);

                        if (position < (Math.Abs(dMax - (a))))
                        {
                            a = Math.Abs(dMax - (a));
                        }
                        if (Math.Abs(dMax - (a)) < position / 10.0d)
                        {
                            a = 0;
                        }

                        if ((position / 4.0d) < a)
                        {
                            // A zero sample only borrowed its neighbour's offset, so a
                            // misalignment found that way is ignored.
                            bRecalculateRequired = !bZero;
                        }

                    }
                    else // Logarithmic
                    {
                        double valSt = 0;
                        double valEnd = 0;
                                               
                        if (isXAxis)
                        {
                            if (inverted)
                            {
                                valSt = vals[count - 2];
                                valEnd = vals[count - 1];
                            }
                            else
                            {
                                valSt = vals[0];
                                valEnd = vals[1];
                            }
                        }
                        else // isYAxis like isZAxis
                        {
                            if (inverted)
                            {
                                valSt = vals[0];
                                valEnd = vals[1];
                            }
                            else
                            {
                                valSt = vals[count - 2];
                                valEnd = vals[count - 1];
                            }
                        }

                        // Logarithmic spacing is measured in exponents of the log base, so ticks
                        // must be positive; for base 10 with ticks 100 and 1000 the start is 2 and
                        // the spacing is 1.
                        double endValue = Math.Log(valEnd, axis.m_dLogBase);
                        double startValue = Math.Log(valSt, axis.m_dLogBase);

                        sample = startValue;
                        position = endValue - startValue;
                        double dMax = (position * 2);
                        double a = Math.Abs(sample % dMax);

                        if (position < (Math.Abs(dMax - (a))))
                        {
                            a = Math.Abs(dMax - (a));
                        }
                        if (Math.Abs(dMax - (a)) < position / 2.0d)
                        {
                            a = 0;
                        }

                        if ((position / 2.0d) < a)
                        {
                            bRecalculateRequired = true;
                        }                        
                    }
                }
            }
            // The axis flag is stored as the inverse of the returned value, so the axis is marked
            // for recalculation exactly when no strip shift is needed; the grid strip distance is
            // always overwritten with the spacing computed above.
            axis.m_bSwitchGridFillOnAxisLast = !bRecalculateRequired;
            axis.m_dLastGridFillGridRange = position;
            return bRecalculateRequired;
        }

        /// <summary>
        /// Tests whether the pointer is over this wall.
        /// </summary>
        internal bool InteractiveObjectStateChanged(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType type,
            Ray pickRay, ElvaRo.Common.InternalEnums.PositionOverStatus overStatus)
        {
            // The pick ray is stored here because IsPositionOver, called from the base test,
            // receives only screen coordinates.
            m_userInteractionPointerRay = pickRay;
            return base.ProcessUserInteraction(e, type, overStatus, true, false, false);
        }

        /// <summary>
        /// Does detection is point over Element or not.
        /// </summary>
        /// <param name="x">Mouse cursor position x</param>
        /// <param name="y">Mouse cursor position y</param>
        /// <param name="useDIP">True if the position is given in device independent pixels.</param>
        /// <returns>True if mouse cursor over Element, else false.</returns>
        /// <remarks>If Element(this) is invisible then
        /// Element does not change colors when Element is not mouse cursor over.
        /// <para>Detection does not ignore Channels in PointOver state.</para>
        /// </remarks>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (!(m_Parent is View3D) || m_Chart == null || m_Chart.m_rd == null)
            {
                return false;
            }

            float fDistance = 0;

            if (useDIP)
            {
                DipToPixels(ref x, ref y); // ConvertDIPsToPixels
            }

            return WallIsUserInteractionHit(x, y, m_userInteractionPointerRay, out fDistance);
        }

        /// <summary>
        /// Determines whether or not the point(x, y) hits this wall or not.
        /// </summary>
        /// <param name="bitmapX">Position x.</param>
        /// <param name="bitmapY">Position y.</param>
        /// <param name="userInteractionPointerRay">Pointer ray.</param>
        /// <param name="fQueueDistance">Distance from camera to this wall.</param>
        /// <returns>True if the point hits, else false.</returns>
        internal bool WallIsUserInteractionHit(int bitmapX, int bitmapY, Ray userInteractionPointerRay, out float fQueueDistance)
        {
            fQueueDistance = float.MaxValue;

            // A zero-size box means the wall was never built or was cleared on rebuild, so no hit
            // is reported.
            if ((m_wallBoundingBox.Maximum - m_wallBoundingBox.Minimum).LengthSquared() == 0)
            {
                return false;
            }
            Vector3 v3RayIntersectionPoint = new Vector3();
            bool bIntersects = userInteractionPointerRay.Intersects(ref m_wallBoundingBox, out v3RayIntersectionPoint);
            // The distance lets overlapping walls be ordered by nearness to the camera.
            fQueueDistance = Vector3.Distance(userInteractionPointerRay.Position, v3RayIntersectionPoint);
            return bIntersects;
        }

        /// <summary>
        /// Gets custom tick indexes and grid start points of both wall dimensions.
        /// </summary>
        internal virtual void GetGridCatDimIndex(out int[] gridDim1CatIndex, out int[] gridDim2CatIndex,
            out Vector3[] startMajorPoints1, out Vector3[] startMinorPoints1,
            out Vector3[] startMajorPoints2, out Vector3[] startMinorPoints2)
        {
            gridDim1CatIndex = null;
            gridDim2CatIndex = null;
            startMajorPoints1 = null;
            startMinorPoints1 = null;
            startMajorPoints2 = null;
            startMinorPoints2 = null;
        }

        /// <summary>
        /// Updates array of Indexes. This will tell which custom tick values are
        /// shown in this particular side/wall.
        /// </summary>
        /// <param name="aCatDimIndex">Array of indexes.</param>
        /// <param name="catIndex">Next index to write.</param>
        /// <param name="value">Custom tick value.</param>
        /// <param name="list">Custom ticks.</param>
        protected void UpdateCustomTickIndex(int[] aCatDimIndex, ref int catIndex, double value, CustomAxisTickList list)
        {
            // The index of the first visible tick with a matching value is written; duplicate
            // values are skipped, and writes stop once the array is full.
            for (int i = 0; i < list.Count; i++)
            {
                CustomAxisTick c = list[i];

                // Test that values are shown by looking first
                // visibility and that both axis has same custom index
                if (c.m_bVisible && c.m_dValue == value)
                {
                    // Indexes of what grids contains to custom grip values
                    if (catIndex < aCatDimIndex.Length)
                    {
                        aCatDimIndex[catIndex++] = i;

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Calculating whether wall is visible for user or the wall should be hidden.
        /// </summary>
        /// <param name="cameraPosition">Position of camera.</param>
        /// <returns>True if the wall should be hidden, else false.</returns>
        internal bool WallHideTest(Vector3 cameraPosition)
        {
            if (m_bAutoHide == false)
            {
                return false;
            }
            Vector3 v3 = new Vector3();
            Vector3 cameraNormal = m_vWallNormal;

            Vector3 v2CalibratedCameraNormal = new Vector3();

            bool hide = false;
            if (m_Parent != null)
            {
                View3D view = m_Parent as View3D;
                float width = (float)view.m_dimensions.m_dWidth;
                float height = (float)view.m_dimensions.m_dHeight;
                float depth = (float)view.m_dimensions.m_dDepth;

                // In perspective the wall is hidden when the camera lies on the outer side of the
                // wall's plane through the chart surface.
                if (view.Camera.m_eProjection == ProjectionType.Perspective)
                {
                    switch (m_wallType)
                    {
                        case WallType.Front:
                            v3 = new Vector3(0, 0, -depth / 2);
                            break;
                        case WallType.Back:
                            v3 = new Vector3(0, 0, depth / 2);
                            break;
                        case WallType.Left:
                            v3 = new Vector3(-width / 2, 0, 0);
                            break;
                        case WallType.Right:
                            v3 = new Vector3(width / 2, 0, 0);
                            break;
                        case WallType.Top:
                            v3 = new Vector3(0, height / 2, 0);
                            break;
                        case WallType.Bottom:
                            v3 = new Vector3(0, -height / 2, 0);
                            break;
                    }

                    v2CalibratedCameraNormal = cameraPosition - v3;
                }
                else if (view.Camera.m_eProjection == ProjectionType.Orthographic
                    || view.Camera.m_eProjection == ProjectionType.OrthographicLegacy)
                {
                    // In orthographic views the view direction is fixed, so the wall normal is
                    // moved into view space and compared with the view axis.
                    v2CalibratedCameraNormal = new Vector3(0, 0, -1);

                    cameraNormal = Vector3.TransformNormal(cameraNormal, view.m_camera.matView);
                }
                else
                {
                    // Projection types other than these are not supported and throw.
                    throw new ChartException(this, MessageType.MissingImplementation, null, true);
                }
                // A positive dot product means the wall faces away from the content towards the
                // camera and would block the view.
                hide = (Vector3.Dot(v2CalibratedCameraNormal, cameraNormal) > 0);
            }

            return hide;
        }

        /// <summary>
        /// Gets wall normal vector.
        /// </summary>
        /// <param name="w">Wall type, for example <see cref="WallType.Back"/>.</param>
        private static Vector3 GetWallNormal(WallType w)
        {
            switch (w)
            {
                case WallType.Front:
                    return new Vector3(0, 0, -1);
                case WallType.Back:
                    return new Vector3(0, 0, 1);
                case WallType.Left:
                    return new Vector3(-1, 0, 0);
                case WallType.Right:
                    return new Vector3(1, 0, 0);
                case WallType.Top:
                    return new Vector3(0, 1, 0);
                case WallType.Bottom:
                    return new Vector3(0, -1, 0);
                default:
                    throw new ArgumentException("Undefined wall type.");
            }
        }

        /// <summary>
        /// This method is called when material notifies change.
        /// </summary>
        /// <param name="sender">Unused parameter.</param>
        /// <param name="aSource">Source of the notification.</param>
        /// <param name="aData">Notification data.</param>
        /// <param name="aProgress">Notification text.</param>
        internal override void ExecPropertyChanged(object sender, object aSource, uint aData, string aProgress)
        {
            // Only notifications from the wall's own material trigger a geometry rebuild.
            if (aSource == m_material)
            {
                m_bRecalculateRequired = true;
            }

            base.ExecPropertyChanged(this, aSource, aData, aProgress);
        }

        /// <summary>
        /// Sets nodes parent.
        /// </summary>
        /// <param name="aParentNode">New parent node.</param>
        internal override bool ChangeParentChartNode(IChartNodeInt aParentNode)
        {
            bool handled = base.ChangeParentChartNode(aParentNode);
            // A parent change that was handled marks the wall for rebuild, and the material is
            // moved to the same node as the wall.
            this.m_bRecalculateRequired |= handled;
            if (m_material != null)
            {
                handled |= m_material.ChangeParentChartNode(this);
            }

            return handled;
        }

        /// <summary>
        /// Gets string representation of wall.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Gets an array of custom ticks.
        /// </summary>
        /// <param name="axis">The axis to get AxisTicks from.</param>
        internal double[] GetValsFromCustomTicksList(Axis3DBase axis)
        {
            List<double> list = new List<double>();

            // Duplicate tick values are dropped and the first occurrence order is kept.
            foreach (double v in axis.m_aTickValuesMajor0)
            {
                if (!list.Contains(v))
                {
                    list.Add(v);
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Gets an array of custom ticks.
        /// </summary>
        /// <param name="axis">The axis to get AxisTicks from.</param>
        internal double[] GetValsFromCustomTicksList(CustomAxisTickList axis)
        {
            List<double> list = new List<double>();

            foreach (var v in axis)
            {
                if (!list.Contains(v.m_dValue))
                {
                    list.Add(v.m_dValue);
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Gets X-axis grid strip 1 color as <see cref="Color"/>.
        /// </summary>
        /// <returns><see cref="Color"/></returns>
        public Color GetGridStripColor1()
        {
            return m_colorWallGridDim1.ToColor();
        }

        /// <summary>
        /// Gets X-axis grid strip 2 color as <see cref="Color"/>.
        /// </summary>
        /// <returns><see cref="Color"/></returns>
        public Color GetGridStripColor2()
        {
            return m_colorWallGridDim2.ToColor();
        }

        /// <summary>
        /// Sets X-axis grid strip color 1 as <see cref="Color"/> type.
        /// </summary>
        /// <param name="color"><see cref="WallBase.m_colorWallGridDim1"/> is set by converting <paramref name="color"/>
        /// notation to <see cref="ColorRD"/></param>
        public void SetGridStripColor1(Color color)
        {
            // Gets grid strip color from wpf color
            m_colorWallGridDim1UI = color;
            // Sets grid strip color from wpf color to color because of serialization problem
            m_colorWallGridDim1 = m_colorWallGridDim1UI.ToColorRD();

            if (this is WallXY)
            {
                 (this as WallXY).SetCurrentValue(WallXY.GridStripColorXProperty, color);
            }
            else if (this is WallXZ)
            {
                (this as WallXZ).SetCurrentValue(WallXZ.GridStripColorXProperty, color);
            }
            else if (this is WallYZ)
            {
                (this as WallYZ).SetCurrentValue(WallYZ.GridStripColorYProperty, color);
            }

            m_bRecalculateRequired = true;
            ExecPropertyChanged(this, this, 0, "");
        }

        /// <summary>
        /// Sets X-axis grid strip color 2 as <see cref="Color"/> type.
        /// </summary>
        /// <param name="color"><see cref="WallBase.m_colorWallGridDim2"/> is set by converting <paramref name="color"/>
        /// notation to <see cref="ColorRD"/></param>
        public void SetGridStripColor2(Color color)
        {
            // Gets grid strip color from wpf color
            m_colorWallGridDim2UI = color;
            // Sets grid strip color from wpf color to color because of serialization problem
            m_colorWallGridDim2 = m_colorWallGridDim2UI.ToColorRD();

            if (this is WallXY)
            {
                (this as WallXY).SetCurrentValue(WallXY.GridStripColorYProperty, color);
            }
            else if(this is WallXZ)
            {
                (this as WallXZ).SetCurrentValue(WallXZ.GridStripColorZProperty, color);
            }
            else if(this is WallYZ)
            {
                (this as WallYZ).SetCurrentValue(WallYZ.GridStripColorZProperty, color);
            }

            m_bRecalculateRequired = true;
            ExecPropertyChanged(this, this, 0, "");
        }

        internal static void OnFullTransparentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            WallBase c = (WallBase)sender;

            bool newValue = (bool)e.NewValue;

            // Check if the value gets changed.
            if (c.m_bFullTransparent == newValue)
            {
                return;
            }

            c.m_bFullTransparent = newValue;
            c.m_bRecalculateRequired = true;

            c.InvalidateChart(0, null);
        }

        internal static void OnVisibleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            WallBase c = (WallBase)sender;

            bool newValue = (bool)e.NewValue;

            // Check if the value gets changed.
            if (c.m_bVisible == newValue)
            {
                return;
            }

            // Visibility changes do not set the rebuild flag.
            c.m_bVisible = newValue;

            c.InvalidateChart(0, null);
        }

        internal static void OnAutoHideChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            WallBase c = (WallBase)sender;

            bool newValue = (bool)e.NewValue;

            // Check if the value gets changed.
            if (c.m_bAutoHide == newValue)
            {
                return;
            }

            c.m_bAutoHide = newValue;

            c.InvalidateChart(0, null);
        }

        internal static void OnThicknessChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            WallBase c = (WallBase)sender;

            double newValue = (double)e.NewValue;

            // Check if the value gets changed.
            if (c.m_dThickness == newValue)
            {
                return;
            }

            c.m_dThickness = newValue;
            c.m_bRecalculateRequired = true;

            c.InvalidateChart(0, null);
        }

        internal static void OnMaterialChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            WallBase c = (WallBase)sender;

            Material3D newValue = e.NewValue as Material3D;

            // Check if the value gets changed.
            if (c.m_material == newValue)
            {
                return;
            }

            c.SetMaterial(newValue);
            c.InvalidateChart(0, null);
        }

        /// <summary>    
        /// Coerce for Thickness property.    
        /// </summary>   
        internal static object OnCoerceThicknessChanged(DependencyObject sender, object value)
        {
            double thickness = (double)value;

            // Negative thickness is clamped to zero, which still keeps a flat wall.
            if (thickness < 0)
            {
                thickness = 0;
            }

            return thickness;
        }

        [Description("Gets or sets if the wall is FullTransparent or not. This is a dependency property.")]
        public bool FullTransparent
        {
            get { return (bool)GetValue(FullTransparentProperty); }
            set { SetValue(FullTransparentProperty, value); }
        }

        [Description("Gets or sets if the wall is visible or not. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        [Description("Gets or sets if hides the wall if it gets between the camera and chart contents. This is a dependency property.")]
        public bool AutoHide
        {
            get { return (bool)GetValue(AutoHideProperty); }
            set { SetValue(AutoHideProperty, value); }
        }

        [Description("Gets or sets thickness of the wall. This is a dependency property.")]
        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        [Description("Gets or sets wall material. This is a dependency property.")]
        public Material3D Material
        {
            get { return (Material3D)GetValue(MaterialProperty); }
            set { SetValue(MaterialProperty, value); }

        }

        /// <summary>
        /// Identifies the WallBase.Visible dependency property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(WallBase),
            new PropertyMetadata(true, OnVisibleChanged));

        /// <summary>
        /// Identifies the WallBase.FullTransparent dependency property.
        /// </summary>
        public static readonly DependencyProperty FullTransparentProperty =
            DependencyProperty.Register("FullTransparent", typeof(bool), typeof(WallBase),
            new PropertyMetadata(false, OnFullTransparentChanged));

        /// <summary>
        /// Identifies the WallBase.AutoHide dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoHideProperty =
            DependencyProperty.Register("AutoHide", typeof(bool), typeof(WallBase),
            new PropertyMetadata(true, OnAutoHideChanged));

        /// <summary>
        /// Identifies the WallBase.Thickness dependency property.
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty =
            ChartNode.RegisterDependencyProperty<double, WallBase>("Thickness", 2.0d,
            OnThicknessChanged,
            OnCoerceThicknessChanged,
            null);

        /// <summary>
        /// Identifies the WallBase.Material dependency property.
        /// </summary>
        public static readonly DependencyProperty MaterialProperty =
            DependencyProperty.Register("Material", typeof(Material3D), typeof(WallBase),
            new PropertyMetadata(null, OnMaterialChanged));

    }
}
