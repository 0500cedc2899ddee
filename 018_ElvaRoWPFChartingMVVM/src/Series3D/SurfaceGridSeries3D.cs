using System;
using System.Threading.Tasks;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;

namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
	/// <summary>
	/// Surface grid series.
	/// </summary>
    [Serializable]
    [System.ComponentModel.Description("Surface grid series.")]
    public class SurfaceGridSeries3D : SurfaceSeries3DBase
	{
        #region fields

        /// <summary>
        /// Set when scrolling shifts whole points, so the X or Z stored in m_data is stale until
        /// CalcRange runs. It is not serialized, so a deserialized series starts with it cleared.
        /// </summary>
        [NonSerialized]
        internal bool m_bRangeChanged = false;

        internal double m_dXMin = 0;
        internal double m_dZMin = 0;

        /// <summary>
        /// Mirror of ContourLineTypeProperty. Its default must match the property's default because
        /// the change callback only fires when the value differs.
        /// </summary>
        internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;

        /// <summary>
        /// Defaults match the RangeMaxX/RangeMaxZ property defaults, so the guarded callbacks stay
        /// consistent.
        /// </summary>
        internal double m_dXMax = 100;
        internal double m_dZMax = 100;

        /// <summary>
        /// Mirror of SmoothShadingProperty. It decides whether lighting is available in
        /// needDataAdjustOnAxisChange.
        /// </summary>
        internal bool m_bSmoothShading = true;          

        /// <summary>
        /// Scratch buffer reused between scroll calls and filled by ref from the axis conversion.
        /// It is not serialized.
        /// </summary>
        [NonSerialized]
        private float[] m_floatColumnValuesToRenderY = null;

        /// <summary>
        /// Whole-grid buffer converted for the renderer. It is reused between column inserts.
        /// </summary>
        [NonSerialized]
        private float[,] m_floatDataToRenderY = null;

        #endregion

        #region constructors
		/// <summary>
		/// The parameterless constructor is also used by CreateInstanceCore when the Freezable is
		/// cloned.
		/// </summary>
		public SurfaceGridSeries3D() : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
		{
            Create();
		}


        public SurfaceGridSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner, xAxis, yAxis, zAxis)
        {
            Create();
        }
        #endregion constructors

        #region methods

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region private methods

        /// <summary>
        /// Pushes the field values into the dependency properties so that reading a property
        /// returns the same object or text the series already uses.
        /// </summary>
        private void Create()
        {
            m_title.m_strTitleText = "SurfaceGridSeries3D";
            this.SetCurrentValue(BitmapFillProperty, m_bitmapFill);                     
            m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_title.m_strTitleText);
        }
                    
        /// <summary>
        /// The fill keeps a back reference to this series. A null value just detaches the fill.
        /// </summary>
        private void ReplaceBitmapFill(BitmapFill3D value)
        {
            m_bitmapFill = value;
            if (m_bitmapFill != null)
            {
                m_bitmapFill.SetSubNodeOwners(this);
            }
        }

        /// <summary>
        /// Without data only the range fields change. X and Z are applied later, when CalcRange
        /// runs from CreateNewDataArray.
        /// </summary>
        private void OnRangeChanged()
        {
            if (m_data != null)
            {
                CalcRange();
                m_bIsDrawDataDirty = true;
                InvalidateChart(RefreshTargets.InvalidateViews, null);
            }
        }
        #endregion

        #region public methods

        /// <summary>
        /// Reversed bounds are swapped, so min &lt;= max on both axes. For example (10, 0, ...)
        /// becomes X 0..10.
        /// </summary>
        public void SetRangesXZ(double minX, double maxX, double minZ, double maxZ)
        {
            //Set ranges, also don't allow negative range.
            if(minX> maxX)
            {
                double swap = maxX;
                maxX = minX;
                minX = swap;
            }
            // The fields are written before SetCurrentValue. The property callbacks then see equal
            // values and return early, so CalcRange and the refresh run only once below.
            m_dXMin = minX;
            m_dXMax = maxX;

            if (minZ > maxZ)
            {
                double swap = maxZ;
                maxZ = minZ;
                minZ = swap;
            }
            m_dZMin = minZ;
            m_dZMax = maxZ;

            SetCurrentValue(RangeMinXProperty,m_dXMin);
            SetCurrentValue(RangeMaxXProperty, m_dXMax);
            SetCurrentValue(RangeMinZProperty, m_dZMin);
            SetCurrentValue(RangeMaxZProperty, m_dZMax);

            // Calculate X and Z for surface
            CalcRange();
            m_bIsDrawDataDirty = true;
            ChildPropertyChanged(this, this, RefreshTargets.InvalidateViews, "");
        }


        /// <summary>
        /// Insert new column of data - when new column is added, it will be ignored
        /// and new Y values that are given will be applied.
        /// This kind of series has all columns connected with lines.
        /// You can scroll the data basically by modifying the latest column. 
        /// If you pass too small or large arrays, only the values that fit the grid are applied.
        /// </summary>
        /// <param name="columnValuesY">New column data, this would be a single column that you insert at the back of the grid.</param>
        public SurfaceGridInsertResult InsertColumnBackAndScroll(double[] columnValuesY, double newSeriesXMin, double newSeriesXMax, double newXAxisMin, double newXAxisMax)
        {
            // The lighting flags are computed from the current grid size before any early return.
            bool isLightingAvailable = needDataAdjustOnAxisChange() && CheckSurfaceSizeForGPU(m_iSizeX, m_iSizeZ);
            bool suppressOwnLighting = isLightingAvailable;
            // The lit mesh can only be updated in place if it was built for exactly this grid size
            // and lighting data exists.
            bool directUpdate = rbofn != null && m_iCacheSurfaceSizeX == m_iSizeX && m_iCacheSurfaceSizeZ == m_iSizeZ && rbofm != null && isLightingAvailable;

            if (m_data == null)
                return SurfaceGridInsertResult.NoData;
            // Scrolling is only supported for the plain Wireframe type. Every other type returns
            // here before any data or axis is touched.
            if (m_wireframeType != SurfaceWireframeType3D.Wireframe)
                return SurfaceGridInsertResult.WireframeInUse;
            if (isContourLinesOnNonFast())
                return SurfaceGridInsertResult.ContourLinesInUse;

            //Ensure axes exist
            if (m_axisX == null || m_axisY == null || m_axisZ == null)
                UpdateAxis();

            // Before scrolling, store x range min/max to right axis
            m_axisX.m_dMinimum = newXAxisMin;
            // The axis fields are set directly. FreeDrawData below forces the axis to rebuild its
            // drawing with the new range.
            m_axisX.m_dMaximum = newXAxisMax;
            m_dXMin = newSeriesXMin;
            m_dXMax = newSeriesXMax;
            SetCurrentValue(RangeMinXProperty,m_dXMin);
            SetCurrentValue(RangeMaxXProperty,m_dXMax);
            m_axisX.FreeDrawData();

            // Prepare scroll data...
            int sizeX = m_iSizeX;
            int sizeZ = m_iSizeZ;
            // Only min(array length, sizeZ) values are applied. Extra values are ignored.
            int maxZarrayLen = columnValuesY.Length;
            if (sizeZ < maxZarrayLen) maxZarrayLen = sizeZ;
            // Each parallel task owns one z index and touches only m_data[*, z], so the tasks
            // never write to the same cell.
            if (m_data != null)
            {

                // Scroll using parallel to cut time.
                System.Threading.Tasks.Parallel.For(0, sizeZ, (int z) => 
                {
                        // Move all rows/columns one step towards small End
                        for (int i = 0; i < sizeX - 1; i++)
                        {
                            // The whole point moves, including its X and Z, so X now lags one step
                            // behind the range. m_bRangeChanged makes CalcRange fix this later.
                            m_data[i, z] = m_data[i + 1, z];
                        }

                        // Add new data to the end of the array
                        if (z < maxZarrayLen)
                        {
                            // If the array is shorter than the column, the remaining cells of the
                            // last column keep the Y values they held before the shift, because
                            // index sizeX-1 is never overwritten by the loop.
                            m_data[sizeX - 1, z].Y = columnValuesY[z];
                        }
                }
                );
                // Inform that new X need to be calculated.
                m_bRangeChanged = true;
                // The same array instance is set again so that bindings are notified that its
                // contents changed.
                SetCurrentValue(DataProperty,m_data);
            }

            // At this point m_data has already scrolled even if this returns NoData. The renderer
            // only catches up on a later rebuild.
            View3D view3D = m_owner as View3D;
            if (view3D == null || m_chart == null)
                return SurfaceGridInsertResult.NoData;

            // Update data to renderer - also update draw data...
            DrawData mesh = null;
            // The unlit mesh takes precedence if both meshes exist.
            if (rbofg != null)
                mesh = rbofg;
            else
                if (rbofn != null)
                    mesh = rbofn;
            if (mesh != null)
            {
                m_axisY.AxisValuesToCoords(columnValuesY, view3D.m_dimensions.m_dHeight, ref m_floatColumnValuesToRenderY);
                // Both the new column and the full grid are converted to render heights, because
                // the engine may rebuild rather than append.
                m_axisY.AxisValuesToCoords(m_data, view3D.m_dimensions.m_dHeight, ref m_floatDataToRenderY);

                // By default the winding is reversed when the bottom side is lit. A reversed Z
                // axis mirrors the geometry, so it flips the winding back again.
                bool reverseWinding = !m_bSurfaceLightedFromTop;
                if (m_axisZ.m_bReversed)
                    reverseWinding = !reverseWinding;
                
                rbofq = DrawDataType3D.TriangleListPrimitives;
                m_chart.m_rd.UpdateSurfaceGridSeries3DDrawData(ref mesh, ref rbofg, ref rbofn, ref rbofl, ref rbofm, ref m_floatColumnValuesToRenderY, ref rbofq, ref m_floatDataToRenderY, sizeX, sizeZ, maxZarrayLen, this.m_bSuppressLighting, reverseWinding, suppressOwnLighting, directUpdate);

                // The engine may replace the mesh, so the result is stored back into whichever
                // field it came from.
                if (rbofg != null) rbofg = mesh; else rbofn = mesh;
            }
            // The mesh was updated in place, so a full bitmap recreation is not requested.
            m_bIsDrawDataDirty = false;
            m_chart._MessageCountDeploymentKeyUpdate();
            return SurfaceGridInsertResult.OK;
        }


        /// <summary>
        /// Insert new row of data - when new row is added, it will be ignored
        /// and new Y values that are given will be applied.
        /// This kind of series has all rows connected with lines.
        /// You can scroll the data basically by modifying the latest row. 
        /// If you pass too small or large arrays, only the values that fit the grid are applied.
        /// </summary>
        /// <param name="rowValuesY">New row data, this would be a single row that you insert at the back of the grid.</param>
        public SurfaceGridInsertResult InsertRowBackAndScroll(double[] rowValuesY, double newSeriesZMin, double newSeriesZMax, double newZAxisMin, double newZAxisMax)
        {
            bool isLightingAvailable = needDataAdjustOnAxisChange() && CheckSurfaceSizeForGPU(m_iSizeX, m_iSizeZ);
            bool suppressOwnLighting = isLightingAvailable;
            // Same in-place condition as for columns: the lit mesh size must equal the grid size,
            // lighting data must exist, and lighting must be available.
            bool directUpdate = rbofn != null && m_iCacheSurfaceSizeX == m_iSizeX && m_iCacheSurfaceSizeZ == m_iSizeZ && rbofm != null && isLightingAvailable;
            
            if (m_data == null)
                return SurfaceGridInsertResult.NoData;
            if (m_wireframeType != SurfaceWireframeType3D.Wireframe)
                return SurfaceGridInsertResult.WireframeInUse;
            if (isContourLinesOnNonFast())
                return SurfaceGridInsertResult.ContourLinesInUse; // Does not work with contour lines

            //Ensure axes exist
            if (m_axisX == null || m_axisY == null || m_axisZ == null)
                UpdateAxis();

            // Before scrolling, store z range min/max to right axis
            m_axisZ.m_dMinimum = newZAxisMin;
            // Unlike the column path, the axis dependency properties are also updated here.
            m_axisZ.m_dMaximum = newZAxisMax;
            m_dZMin = newSeriesZMin;
            m_dZMax = newSeriesZMax;
            m_axisZ.SetCurrentValue(AxisBase.MinimumProperty,m_axisZ.m_dMinimum);
            m_axisZ.SetCurrentValue(AxisBase.MaximumProperty, m_axisZ.m_dMaximum);            
            SetCurrentValue(RangeMinZProperty, m_dZMin);
            SetCurrentValue(RangeMaxZProperty, m_dZMax);
            m_axisZ.FreeDrawData();


            // Prepare scroll data...
            int sizeX = m_iSizeX;
            int sizeZ = m_iSizeZ;
            // Only min(array length, sizeX) values are applied to the new last row.
            int maxZarrayLen = rowValuesY.Length;
            if (sizeX < maxZarrayLen) maxZarrayLen = sizeX;
            // Each parallel task owns one x index, so the row shift has no write overlap between
            // tasks.
            if (m_data != null)
            {

                // Scroll using parallel to cut time.
                System.Threading.Tasks.Parallel.For(0, sizeX, (int x) => 
                {
                        // Move all rows/columns one step towards small End
                        for (int z = 0; z < sizeZ - 1; z++)
                        {
                            m_data[x, z] = m_data[x, z + 1];
                        }

                        // Add new data to the end of the array
                        if (x < maxZarrayLen)
                        {
                            // Values beyond the array length keep the Y of the previous last row.
                            m_data[x, sizeZ - 1].Y = rowValuesY[x];
                        }
                }
                );
                // Inform that new X need to be calculated.
                m_bRangeChanged = true;
                // The Y range changed, so the cached min/max must be recomputed.
                m_bMinMaxCalculated = false;
                SetCurrentValue(DataProperty, m_data);
            }

            View3D view3D = m_owner as View3D;
            // As with columns, m_data has already scrolled when this returns NoData.
            if (view3D == null || m_chart == null || m_chart.m_rd == null)
                return SurfaceGridInsertResult.NoData;

            // Update data to renderer - also update draw data...
            IRenderingEngine rdEngine = m_chart.m_rd;
            DrawData mesh = null;
            if (rbofg != null)
                mesh = rbofg;
            else
                if (rbofn != null)
                    mesh = rbofn;
            if (mesh != null)
            {

                bool reverseWinding = !m_bSurfaceLightedFromTop;
                if (m_axisZ.m_bReversed)
                    reverseWinding = !reverseWinding;

                // If the engine cannot update this mesh, nothing is written to the GPU. The
                // assignment at the end still runs.
                if (rdEngine.DrawData3DContainsPrimitiveVerticesWithNormals(mesh))
                {
                    // Write new data to GPU array
                    m_axisY.AxisValuesToCoords(rowValuesY, view3D.m_dimensions.m_dHeight, ref m_floatColumnValuesToRenderY);

                    if (rdEngine.IsDrawData3DIndexed(mesh))
                    {
                        // So, we could use this kind of update...
                        rdEngine.InsertRowBackAndScrollToSurfaceGrid3DIndexedDrawData(mesh, sizeX, sizeZ, maxZarrayLen, suppressOwnLighting || m_bSuppressLighting, reverseWinding, ref m_floatColumnValuesToRenderY);

                        if (rbofg != null)
                            rbofg = mesh;
                        else
                            if (rbofn != null)
                                rbofn = mesh;

                        // With the engine doing the lighting, old normals are cleared. Lighting
                        // data is kept only when it can be updated directly.
                        if (suppressOwnLighting)
                        {
                            // Clear old lighting data
                            rbofl = m_chart.m_rd.StoreVertexBufferDataFrom3DVertices(rbofl, mesh, false);
                            
                            if(!directUpdate)
                                rbofm = m_chart.m_rd.StoreIndexBufferDataFromIndices(rbofm, mesh, false);
                            if (rdEngine.Get3DDDType(mesh) == DrawDataType3D.TexturedTriangleListPrimitives)
                                rbofq = DrawDataType3D.TexturedTriangleListPrimitives;
                            else
                                rbofq = DrawDataType3D.TriangleListPrimitives;

                            // The unlit mesh reference is dropped here, so the assignment below
                            // stores the mesh as m_litSurfaceMesh.
                            rbofg = null;
                        }
                    }
                    else
                    {
                        // Otherwise the previous row must be passed along with the new one
                        int sizeXm2 = sizeZ - 2;
                        // The previous row is converted to render heights so that the engine can
                        // restitch the edge between the old row and the new one.
                        float[] tempfloatColumnValuesToRenderY = new float[sizeX];
                        for (int i = 0; i < sizeX; i++)
                            tempfloatColumnValuesToRenderY[i] = m_axisY.AxisValueToCoord(m_data[i, sizeXm2].Y, view3D.m_dimensions.m_dHeight);
                        rdEngine.InsertRowBackAndScrollToSurfaceGrid3DTriangleDrawData(mesh, sizeX, sizeZ, maxZarrayLen, m_bSuppressLighting, reverseWinding, sizeXm2, tempfloatColumnValuesToRenderY, ref m_floatColumnValuesToRenderY);
                    }
                }
                // The possibly replaced mesh is written back into the field that is still set.
                if (rbofg != null) rbofg = mesh; else rbofn = mesh;
            }

            // The mesh was updated in place, so no bitmap rebuild is requested.
            m_bIsDrawDataDirty = false;
            m_chart._MessageCountDeploymentKeyUpdate();
            return SurfaceGridInsertResult.OK;
        }



        /// <summary>
        /// Moves all data of the jagged array one step towards the small end along the first index.
        /// </summary>
        /// <param name="data">Data to scroll.</param>
        /// <param name="sizeX">Size of the inner arrays.</param>
        /// <param name="sizeZ">Amount of inner arrays.</param>
        private void InternalInsertColumnBackAndScroll(SurfacePoint[][] data, int sizeX, int sizeZ)
        {
            // Move all rows/columns one step towards small End
            for (int z = 0; z < sizeX - 1; z++)
            {
                for (int x = 0; x < sizeZ; x++)
                {
                
                    data[z][x] = data[z + 1][x];
                }
            }
        }


        /// <summary>
        /// Gets info if lighting is available, that is, if smooth shading is used.
        /// </summary>
        /// <returns>true if smooth shading is on.</returns>
        internal override bool needDataAdjustOnAxisChange()
        {
            return m_bSmoothShading;
        }

        /// <summary>
        /// Gets info is GL line should be rendered.
        /// </summary>
        /// <returns>true if white mesh lines should be rendered.</returns>
        internal override bool surfaceHasWireframe()
        {
            // Any of these four types makes GL lines render.
            if (m_wireframeType == SurfaceWireframeType3D.Wireframe ||
                m_wireframeType == SurfaceWireframeType3D.WireframePalettedByY ||
                m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored ||
                m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Gets value indicating that GL lines with color of source point should be rendered.
        /// </summary>
        /// <returns>true if current wireframe type is SurfaceWireframeType3D.WireframeSourcePointColored or DotsSourcePointColored.</returns>
        internal override bool surepeHasWireframeDotSourcePointColored()
        {
            // True for both the wireframe and dot variants that are colored by source point.
            if (m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored ||
                m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Gets value indicating that GL points should be rendered.
        /// </summary>
        /// <returns>true if current wireframe type is one of the dot types.</returns>
        internal override bool surfaceHasWireframeDots()
        {
            if (m_wireframeType == SurfaceWireframeType3D.Dots ||
                m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY ||
                m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored ||
                m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Gets info is mesh lines should be rendered.
        /// </summary>
        /// <returns>true if mesh lines should be rendered.</returns>
        internal override bool isContourLinesOn()
        {
            // The fast zone types use the extended wireframe path instead of contour lines.
            return m_contourLineType == ContourLineType3D.FastColorZones ||
                m_contourLineType == ContourLineType3D.FastPalettedZones;
        }


        /// <summary>
        /// Gets info indicating will mesh lines (not extended) be rendered.
        /// </summary>
        /// <returns>true if contour lines shoyld be rendered.</returns>
        internal override bool isContourLinesOnNonFast()
        {
            // Any active contour line type makes row or column scrolling return ContourLinesInUse.
            return m_contourLineType == ContourLineType3D.ColorLineByY ||
                m_contourLineType == ContourLineType3D.PalettedLineByY ||
                 m_contourLineType == ContourLineType3D.ColorLineByValue ||
                m_contourLineType == ContourLineType3D.PalettedLineByValue;
        }
        /// <summary>
        /// Gets info indicating if additional/detailed contour lines should be rendered.
        /// </summary>
        /// <returns>true if additional contour lines should be rendered.</returns>
        internal override bool isContourLinesNonFastColoredByY()
        {
            return m_contourLineType == ContourLineType3D.ColorLineByY ||
                m_contourLineType == ContourLineType3D.PalettedLineByY;
        }
        /// <summary>
        /// Gets info if surface contours should be colored by available local palette.
        /// </summary>
        /// <returns>true if palette is avaialble</returns>
        internal override bool usesPaletteForContourLinesNonFast()
        {
            return m_contourLineType == ContourLineType3D.FastPalettedZones ||
                m_contourLineType == ContourLineType3D.PalettedLineByY ||
                m_contourLineType == ContourLineType3D.PalettedLineByValue;
        }


        /// <summary>
        /// If range of data is modified, this will recalculate the X-values to match the range!
        /// </summary>
        internal override void RebuildDrawData()
        {
            // Recalculating here covers scrolls, which shift X/Z along with Y, before the base
            // class builds rendering data.
            if (m_bRangeChanged)
            {
                CalcRange();
            }

            // Cleared after CalcRange so that findSurfacePointCoordinates switches back to the stored
            // coordinates.
            m_bRangeChanged = false;
            base.RebuildDrawData();
        }


        /// <summary>
        /// Calculates the range for grid.
        /// </summary>
        internal void CalcRange()
        {
            int sizeX = 0, sizeY = 0;
            if (m_data != null)
            {
                sizeX = m_data.GetLength(0);
                sizeY = m_data.GetLength(1);
            }
            // Coordinates change, so cached min/max values are invalidated.
            m_bMinMaxCalculated = false;
            for (int r = 0; r < sizeY; r++)
            {
                for (int c = 0; c < sizeX; c++)
                {
                    // Grid positions are spread evenly with both ends included. For example, min
                    // 0, max 100 and 5 columns give 0, 25, 50, 75, 100. A single column or row
                    // sits at the minimum, which avoids dividing by zero.
                    if (sizeX > 1)
                        m_data[c, r].X = m_dXMin + c * (m_dXMax - m_dXMin) / (sizeX - 1);
                    else
                        m_data[c, r].X = m_dXMin;

                    if (sizeY > 1)
                        m_data[c, r].Z = m_dZMin + r * (m_dZMax - m_dZMin) / (sizeY - 1);
                    else
                        m_data[c, r].Z = m_dZMin;
                }
            }
            SetCurrentValue(DataProperty, m_data);
        }

        /// <summary>
        /// Sets specified amount of columns and rows to the series.
        /// </summary>
        /// <param name="sizeX">amount of columns.</param>
        /// <param name="sizeZ">amount of rows.</param>
        public override void CreateNewDataArray(int sizeX, int sizeZ)
        {
            // The new array has no coordinates yet, so they are derived from the current range.
            base.CreateNewDataArray(sizeX, sizeZ);
            // Calculate X and Z for surface
            CalcRange();
        }

        /// <summary>
        /// Retrieves minimum and maximum values of the series.
        /// </summary>
        /// <param name="pMin">Minumum point to be retrieved.</param>
        /// <param name="pMax">Maximum point to be retrieved.</param>
        /// <returns>True if values were retrieved succeefully, false if not.</returns>
        public override bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)
        {
            pMin = new PointDouble3D();
            pMax = new PointDouble3D();

            if (m_data != null)
            {
                // X and Z min and max just comes from range
                pMin.X = m_dXMin;
                pMin.Z = m_dZMin;
                pMax.X = m_dXMax;
                pMax.Z = m_dZMax;
                // If either size is zero the loops never run, and true is still returned with Y
                // min = MaxValue and Y max = MinValue.
                double smallest = double.MaxValue;
                double largest = double.MinValue;
                // Find Y min and max
                double yValue = 0;
                // The loop uses m_iSizeX and m_iSizeZ rather than the array lengths, so the two
                // must agree.
                for (int x = 0; x < m_iSizeX; x++)
                {
                    for (int z = 0; z < m_iSizeZ; z++)
                    {
                        yValue = m_data[x, z].Y;
                        if (yValue < smallest)
                            smallest = yValue;
                        if (largest < yValue)
                            largest = yValue;
                    }
                }


                pMin.Y = smallest;
                pMax.Y = largest;
                return true;
            }

            return false;
        }

        internal override string GetDescriptionText()
        {
            return m_title == null ? "" : m_title.m_strTitleText;
        }

        /// <summary>
        /// Gets 4 data points and 2 triangles in order to be able to draw one surface cell in complete detail.
        /// Derived classes should implement this always when they extend surface to deliver other outside functionality info correctly.
        /// </summary>
        /// <param name="column">column index.</param>
        /// <param name="row">row index.</param>
        /// <param name="x1">output X for 1st point.</param>
        /// <param name="y1">output Y for 1st point.</param>
        /// <param name="z1">output Z for 1st point.</param>
        /// <param name="x2">output X for 2nd point.</param>
        /// <param name="y2">output Y for 2nd point.</param>
        /// <param name="z2">output Z for 2nd point.</param>
        /// <param name="x3">output X for 3rd point.</param>
        /// <param name="y3">output Y for 3rd point.</param>
        /// <param name="z3">output Z for 3rd point.</param>
        /// <param name="x4">output X for 4th point.</param>
        /// <param name="y4">output Y for 4th point.</param>
        /// <param name="z4">output Z for 4th point.</param>
        /// <param name="value1">output Value for 1st point</param>
        /// <param name="value2">output Value for 2nd point</param>
        /// <param name="value3">output Value for 3rd point</param>
        /// <param name="value4">output Value for 4th point</param>
        internal override void findSurfacePointCoordinates(int column,
                                          int row,
                                          out double x1,
                                          out double y1,
                                          out double z1,
                                          out double x2,
                                          out double y2,
                                          out double z2,
                                          out double x3,
                                          out double y3,
                                          out double z3,
                                          out double x4,
                                          out double y4,
                                          out double z4,
                                          out double value1,
                                          out double value2,
                                          out double value3,
                                          out double value4)
        {
            // The cell spans column..column+1 and row..row+1, so column must be below sizeX-1 and
            // row below sizeZ-1.
            SurfacePoint p1 = m_data[column, row];
            SurfacePoint p2 = m_data[column, row + 1];
            SurfacePoint p3 = m_data[column + 1, row + 1];
            SurfacePoint p4 = m_data[column + 1, row];

            value1 = p1.Value;
            value2 = p2.Value;
            value3 = p3.Value;
            value4 = p4.Value;

            // After a scroll the stored X/Z are shifted one step, so positions are rebuilt from
            // the range with the same formula as CalcRange. This requires both sizes to be greater
            // than 1.
            if (m_bRangeChanged)
            {
                // pre-calculate X and Z range, because rendering data not yet updated
                double xValue1 = m_dXMin + column * (m_dXMax - m_dXMin) / (m_iSizeX - 1);
                double zValue1 = m_dZMin + row * (m_dZMax - m_dZMin) / (m_iSizeZ - 1);
                x1 = xValue1;
                y1 = p1.Y;
                z1 = zValue1;
                double zValue2 = m_dZMin + (row + 1) * (m_dZMax - m_dZMin) / (m_iSizeZ - 1);
                x2 = xValue1;
                y2 = p2.Y;
                z2 = zValue2;
                double xValue4 = m_dXMin + (column + 1) * (m_dXMax - m_dXMin) / (m_iSizeX - 1);
                x4 = xValue4;
                y4 = p4.Y;
                z4 = zValue1;
                x3 = xValue4;
                y3 = p3.Y;
                z3 = zValue2;
            }
            else
            {
                // use pre-calculated X and Z
                x1 = p1.X;
                y1 = p1.Y;
                z1 = p1.Z;
                x2 = p2.X;
                y2 = p2.Y;
                z2 = p2.Z;
                x4 = p4.X;
                y4 = p4.Y;
                z4 = p4.Z;
                x3 = p3.X;
                y3 = p3.Y;
                z3 = p3.Z;
            }
        }

        public override string ToString()
        {
            return "";
        }

        #endregion

        #endregion


        #region Series properties

        #region LightedSurface

        /// <summary>
        /// Gets or sets surface side which is being lit. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets surface side which is being lit. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(LightedSurfaceSide.Top)]
        public LightedSurfaceSide LightedSurface
        {
            get { return (LightedSurfaceSide)GetValue(LightedSurfaceProperty); }
            set { SetValue(LightedSurfaceProperty, value); }
        }
        public static readonly DependencyProperty LightedSurfaceProperty = DependencyProperty.Register(
            "LightedSurface",
            typeof(LightedSurfaceSide),
            typeof(SurfaceGridSeries3D),
            new PropertyMetadata(LightedSurfaceSide.Top, new PropertyChangedCallback(OnLightedSurfacePropertyChanged)));

        private static void OnLightedSurfacePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D instance = (SurfaceGridSeries3D)sender;
            bool newValue = ((LightedSurfaceSide)e.NewValue == LightedSurfaceSide.Top);
            // The guard skips a redundant refresh. It also lets direct field writes suppress the
            // callback's work.
            if (instance.m_bSurfaceLightedFromTop == newValue)
            {
                return;
            }
            instance.m_bSurfaceLightedFromTop = newValue;
            instance.InvalidateChart(RefreshTargets.InvalidateViews, null);
        }
        #endregion LightedSurface

        #region ContourLineWidth

        /// <summary>
        /// Gets or sets contour line width. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets contour line width. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute((double)1)]
        public double ContourLineWidth
        {
            get { return (double)GetValue(ContourLineWidthProperty); }
            set { SetValue(ContourLineWidthProperty, value); }
        }
        public static readonly DependencyProperty ContourLineWidthProperty = DependencyProperty.Register(
            "ContourLineWidth",
            typeof(double),
            typeof(SurfaceGridSeries3D),
            new PropertyMetadata((double)1, new PropertyChangedCallback(OnContourLineWidthPropertyChanged)));

        private static void OnContourLineWidthPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D instance = (SurfaceGridSeries3D)sender;
            double newValue = (double)e.NewValue;
            if (instance.m_dContourLineWidth == newValue)
            {
                return;
            }
            instance.m_dContourLineWidth = newValue;
            // Width changes affect bitmap-filled contour rendering, so that bitmap is invalidated.
            instance.FreeContourLineDrawData();
            instance.InvalidateChart(RefreshTargets.InvalidateViews, null);
        }
        #endregion ContourLineWidth

        #region ContourLineType

        /// <summary>
        /// Gets or sets contour line type. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets contour line type. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(ContourLineType3D.FastColorZones)]
        public ContourLineType3D ContourLineType
        {
            get { return (ContourLineType3D)GetValue(ContourLineTypeProperty); }
            set { SetValue(ContourLineTypeProperty, value); }
        }
        public static readonly DependencyProperty ContourLineTypeProperty = DependencyProperty.Register(
            "ContourLineType",
            typeof(ContourLineType3D),
            typeof(SurfaceGridSeries3D),
            new PropertyMetadata(ContourLineType3D.FastColorZones, new PropertyChangedCallback(OnContourLineTypePropertyChanged)));

        private static void OnContourLineTypePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D instance = (SurfaceGridSeries3D)sender;
            ContourLineType3D newValue = (ContourLineType3D)e.NewValue;
            if (instance.m_contourLineType == newValue)
            {
                return;
            }
            instance.m_contourLineType = newValue;
            instance.FreeContourLineDrawData();
            // The contour type changes which geometry is built, so the data is rebuilt, not just
            // redrawn.
            instance.InvalidateChart(RefreshTargets.RebuildData, null);
        }
        #endregion ContourLineType

        #region DrawWireframeThrough

        /// <summary>
        /// Gets or sets if draws wireframe through the filled surface. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets if draws wireframe through the filled surface. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DrawWireframeThrough
        {
            get { return (bool)GetValue(DrawWireframeThroughProperty); }
            set { SetValue(DrawWireframeThroughProperty, value); }
        }
        public static readonly DependencyProperty DrawWireframeThroughProperty = DependencyProperty.Register(
            "DrawWireframeThrough",
            typeof(bool),
            typeof(SurfaceGridSeries3D),
            new PropertyMetadata(false, new PropertyChangedCallback(OnDrawWireframeThroughPropertyChanged)));

        private static void OnDrawWireframeThroughPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D instance = (SurfaceGridSeries3D)sender;
            bool newValue = (bool)e.NewValue;
            if (instance.m_bDrawWireframeThrough == newValue)
            {
                return;
            }
            instance.m_bDrawWireframeThrough = newValue;
            instance.InvalidateChart(RefreshTargets.InvalidateViews, null);
        }
        #endregion DrawWireframeThrough

        #region Fill

        /// <summary>
        /// Gets or sets surface fill. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets surface fill. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(typeof(SurfaceFillStyle), "PalettedByY")]
        public SurfaceFillStyle Fill
        {
            get { return (SurfaceFillStyle)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            "Fill",
            typeof(SurfaceFillStyle),
            typeof(SurfaceGridSeries3D),
            new PropertyMetadata(SurfaceFillStyle.PalettedByY, new PropertyChangedCallback(OnFillPropertyChanged)));

        private static void OnFillPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D instance = (SurfaceGridSeries3D)sender;
            SurfaceFillStyle newValue = (SurfaceFillStyle)e.NewValue;
            if (instance.m_fillStyle == newValue)
            {
                return;
            }
            instance.m_fillStyle = newValue;
            // Only the field changes here. No view refresh is requested.
            instance.InvalidateChart(RefreshTargets.None, null);
        }

        #endregion region

        #region BitmapFill

        /// <summary>
        /// Gets or sets surface Bitmap fill style fill. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets surface Bitmap fill style fill. This is a dependency property.")]
        public BitmapFill3D BitmapFill
        {
            get { return (BitmapFill3D)GetValue(BitmapFillProperty); }
            set { SetValue(BitmapFillProperty, value); }
        }
        public static readonly DependencyProperty BitmapFillProperty = DependencyProperty.Register(
            "BitmapFill",
            typeof(BitmapFill3D),
            typeof(SurfaceGridSeries3D),
            new PropertyMetadata(null, new PropertyChangedCallback(OnBitmapFillPropertyChanged)));

        private static void OnBitmapFillPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D instance = (SurfaceGridSeries3D)sender;
            BitmapFill3D newValue = (BitmapFill3D)e.NewValue;
            if (instance.m_bitmapFill == newValue)
            {
                return;
            }
            // ReplaceBitmapFill attaches the new fill to this series.
            instance.ReplaceBitmapFill(newValue);
            instance.InvalidateChart(RefreshTargets.None, null);
        }
        #endregion BitmapFill

        #region Range

        #region MaxX

        /// <summary>
        /// Gets or sets maximum X range value. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets maximum X range value. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(typeof(double), "100")]
        public double RangeMaxX
        {
            get { return (double)GetValue(RangeMaxXProperty); }
            set { SetValue(RangeMaxXProperty, value); }
        }
        public static readonly DependencyProperty RangeMaxXProperty =
            DependencyProperty.Register("RangeMaxX",
                                        typeof(double),
                                        typeof(SurfaceGridSeries3D),
                                        new PropertyMetadata((double)100, OnRangeMaxXPropertyChanged));

        private static void OnRangeMaxXPropertyChanged(DependencyObject d,
                                                       DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D sgs = (SurfaceGridSeries3D)d;
            double newValue = (double)e.NewValue;
            // Equal values return early. This is how SetRangesXZ and the scroll methods avoid a
            // second CalcRange after they have written the fields.
            if (sgs.m_dXMax == newValue)
            {
                return;
            }
            sgs.m_dXMax = newValue;
            sgs.OnRangeChanged();
        }
        #endregion

        #region MinX

        /// <summary>
        /// Gets or sets minimum X range value. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets minimum X range value. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute((double)0)]
        public double RangeMinX
        {
            get { return (double)GetValue(RangeMinXProperty); }
            set { SetValue(RangeMinXProperty, value); }
        }
        public static readonly DependencyProperty RangeMinXProperty =
            DependencyProperty.Register("RangeMinX",
                                        typeof(double),
                                        typeof(SurfaceGridSeries3D),
                                        new PropertyMetadata((double)0, OnRangeMinXPropertyChanged));

        private static void OnRangeMinXPropertyChanged(DependencyObject d,
                                                       DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D sgs = (SurfaceGridSeries3D)d;
            double newValue = (double)e.NewValue;
            if (sgs.m_dXMin == newValue)
            {
                return;
            }
            sgs.m_dXMin = newValue;
            sgs.OnRangeChanged();
        }
        #endregion

        #region MaxZ

        /// <summary>
        /// Gets or sets maximum Z range value. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets maximum Z range value. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(typeof(double), "100")]
        public double RangeMaxZ
        {
            get { return (double)GetValue(RangeMaxZProperty); }
            set { SetValue(RangeMaxZProperty, value); }
        }
        public static readonly DependencyProperty RangeMaxZProperty =
            DependencyProperty.Register("RangeMaxZ",
                                        typeof(double),
                                        typeof(SurfaceGridSeries3D),
                                        new PropertyMetadata((double)100, OnRangeMaxZPropertyChanged));

        private static void OnRangeMaxZPropertyChanged(DependencyObject d,
                                                       DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D sgs = (SurfaceGridSeries3D)d;
            double newValue = (double)e.NewValue;
            if (sgs.m_dZMax == newValue)
            {
                return;
            }
            sgs.m_dZMax = newValue;
            sgs.OnRangeChanged();
        }
        #endregion

        #region MinZ

        /// <summary>
        /// Gets or sets minimum Z range value. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets minimum Z range value. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute((double)0)]
        public double RangeMinZ
        {
            get { return (double)GetValue(RangeMinZProperty); }
            set { SetValue(RangeMinZProperty, value); }
        }
        public static readonly DependencyProperty RangeMinZProperty =
            DependencyProperty.Register("RangeMinZ",
                                        typeof(double),
                                        typeof(SurfaceGridSeries3D),
                                        new PropertyMetadata((double)0, OnRangeMinZPropertyChanged));

        private static void OnRangeMinZPropertyChanged(DependencyObject d,
                                                       DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D sgs = (SurfaceGridSeries3D)d;
            double newValue = (double)e.NewValue;
            if (sgs.m_dZMin == newValue)
            {
                return;
            }
            sgs.m_dZMin = newValue;
            sgs.OnRangeChanged();
        }
        #endregion
        #endregion Range

        #region WireframeType

        /// <summary>
        /// Gets or sets wireframe type. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets wireframe type. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(SurfaceWireframeType3D.Wireframe)]
        public SurfaceWireframeType3D WireframeType
        {
            get { return (SurfaceWireframeType3D)GetValue(WireframeTypeProperty); }
            set { SetValue(WireframeTypeProperty, value); }
        }
        public static readonly DependencyProperty WireframeTypeProperty =
            DependencyProperty.Register("WireframeType",
                                        typeof(SurfaceWireframeType3D),
                                        typeof(SurfaceGridSeries3D),
                                        new PropertyMetadata(SurfaceWireframeType3D.Wireframe, OnWireframeTypePropertyChanged));

        private static void OnWireframeTypePropertyChanged(DependencyObject d,
                                                       DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D sgs = (SurfaceGridSeries3D)d;
            SurfaceWireframeType3D newValue = (SurfaceWireframeType3D)e.NewValue;
            if (sgs.m_wireframeType == newValue)
            {
                return;
            }
            sgs.m_wireframeType = newValue;
            // Switching to a type other than Wireframe also disables scrolling, which is only
            // allowed for Wireframe.
            sgs.m_bIsDrawDataDirty = true;
            sgs.InvalidateChart(RefreshTargets.RebuildData, null);
        }
        #endregion WireframeType

        #region SmoothShading

        /// <summary>
        /// Gets or sets smooth shading. If not smooth, the surface is drawn with sharp triangles. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets smooth shading. If not smooth, the surface is drawn with sharp triangles. This is a dependency property.")]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool SmoothShading
        {
            get { return (bool)GetValue(SmoothShadingProperty); }
            set { SetValue(SmoothShadingProperty, value); }
        }
        public static readonly DependencyProperty SmoothShadingProperty =
            DependencyProperty.Register("SmoothShading",
                                        typeof(bool),
                                        typeof(SurfaceGridSeries3D),
                                        new PropertyMetadata(true, OnSmoothShadingPropertyChanged));

        private static void OnSmoothShadingPropertyChanged(DependencyObject d,
                                                       DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D sgs = (SurfaceGridSeries3D)d;
            bool newValue = (bool)e.NewValue;
            if (sgs.m_bSmoothShading == newValue)
            {
                return;
            }
            sgs.m_bSmoothShading = newValue;
            // Smooth shading toggles lighting availability, so the mesh is rebuilt as well as the
            // views redrawn.
            sgs.InvalidateChart(RefreshTargets.RebuildData|RefreshTargets.InvalidateViews, null);
        }
        #endregion SmoothShading        
        #endregion Series properties   
        #region Freezable

        protected override Freezable CreateInstanceCore()
        {
            return new SurfaceGridSeries3D();
        }

        #endregion

        /// <summary>
        /// Result of inserting a row or column to the grid.
        /// </summary>
        public enum SurfaceGridInsertResult
        {
            /// <summary>
            /// The numeric values are explicit so that callers comparing against them stay stable.
            /// </summary>
            OK = 0,
            NoData = 1,
            ContourLinesInUse = 2,
            WireframeInUse = 3,
        }

    }

}
