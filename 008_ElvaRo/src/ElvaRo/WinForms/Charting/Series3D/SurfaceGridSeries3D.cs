/*
 * Holds a regular X–Z grid of Y values for a 3D surface and can scroll it in place by one column
 * or row at a time. X and Z are not free per point. They come from the series ranges, and
 * _updateXZValues spreads them evenly over the grid. The two scroll methods shift m_data, write
 * the new Y values into the freed column or row, and update the cached draw data in place. If draw
 * data is cached, they pass it through the chart's rendering engine and write it back to whichever
 * cache slot it came from. The m_ogZValues flag links the scroll methods to the later geometry
 * pass. It tells _generateOglZValues and _getSingleSurfaceRectFunc to rebuild X and Z from the
 * ranges, because shifting whole points also moved their old X and Z.
 */
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Views.View3D;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Series3D
{
    /// <summary>
    /// Surface grid series.
    /// </summary>
    [Serializable()]
    [Description("Surface grid series.")]
    public class SurfaceGridSeries3D : SurfaceSeries3DBase, ILegendBoxItem
    {
        ///<summary>Insert result value.</summary>
        public enum SurfaceGridInsertResult
        {
            ///<summary>OK.</summary>
            OK,
            ///<summary>NoData.</summary>
            NoData,
            ///<summary>ContourLinesInUse.</summary>
            ContourLinesInUse,
            ///<summary>WireframeInUse.</summary>
            WireframeInUse,
        }

        /// <summary>
        /// Set to true by both scroll methods after shifting, because the shift copies whole
        /// points, so each column or row then carries its neighbour's X or Z. _generateOglZValues
        /// clears it after refreshing X and Z. While it is true, _getSingleSurfaceRectFunc computes
        /// X and Z from the ranges instead of reading them from the points.
        /// </summary>
        [NonSerialized]
        internal bool m_ogZValues = false;

        /// <summary>
        /// Screen-coordinate buffer for the newly inserted column or row. It is passed by ref to
        /// the rendering engine and kept between calls. It is not serialized, so it starts null
        /// after deserialization and is filled again by AxisValuesToCoords.
        /// </summary>
        [NonSerialized]
        private float[] m_columnPointsTransformed;

        /// <summary>
        /// Screen coordinates of the whole grid's Y values, filled only by
        /// InsertColumnBackAndScroll and handed to the engine by ref. It is not serialized.
        /// </summary>
        [NonSerialized]
        private float[,] m_gridPointsTransformed;

        /// <summary>
        /// The default FastColorZones counts as palette auto-scale but not as contour lines, so the
        /// scroll methods are not blocked by the ContourLinesInUse check by default.
        /// </summary>
        internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;
        /// <summary>
        /// The X range defaults to 0..100, and _updateXZValues spreads it evenly over the grid
        /// columns.
        /// </summary>
        internal double m_dXMin;
        internal double m_dXMax = 100;
		/// <summary>
		/// The Z range defaults to 0..100, spread over the grid rows the same way as X.
		/// </summary>
		internal double m_dZMin;
		internal double m_dZMax = 100;

        /// <summary>
        /// Read by hasSmoothEnabled, which decides whether the scroll methods take the GPU smooth
        /// path.
        /// </summary>
        internal bool m_bSmoothShading = true;



        /// <summary>
        /// Constructor.
        /// </summary>
        public SurfaceGridSeries3D()
            : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
            // Init writes into m_title, so it must run after the base constructor has set up the
            // title object.
            Init();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">The View3D object that owns the series.</param>
        /// <param name="xAxis">The X axis to which to bind the series.</param>
        /// <param name="yAxis">The Y axis to which to bind the series.</param>
        /// <param name="zAxis">The Z axis to which to bind the series.</param>
        public SurfaceGridSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner, xAxis, yAxis, zAxis)
        {
            // Same title setup as the parameterless constructor; the owner and axis bindings are
            // handled by the base constructor.
            Init();
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="disposing">Whether is disposing or not.</param>
        protected override void Dispose(bool disposing)
        {
            // Holds no resources of its own and only forwards to the base disposal.
            base.Dispose(disposing);
        }


        void Init()
        {
            // Gives the series its localized default name, which GetTitleText returns until the
            // title text is changed.
            m_title.m_strTitleText = Localization.Strings.ov_StandardSurfaceGridSeriesName;
        }


        /// <summary>
        /// Stores the fill and reparents it to this series so its changes are tied to this chart
        /// node. A null value just clears the fill.
        /// </summary>
        private void _setBitmapFill(BitmapFill3D value)
        {
            m_bitmapFill = value;

            if (m_bitmapFill != null)
            {
                m_bitmapFill.ChangeParentChartNode(this);
            }
        }




        /// <summary>
        /// When overridden in a derived class, implements the handling of events for removing this series.
        /// </summary>
        internal override void _onRemoveSeries(ChartNode sender)
        {
            // The sender is cast to SurfaceGridSeries3D, so it must be this series type. Nothing
            // is removed unless the series is attached and its parent is a View3D.
            View3D view = m_Parent as View3D;

            if (b_attached && view != null)
            {
                if (view.m_listSurfaceGridSeries3D != null)
                    view.m_listSurfaceGridSeries3D.Remove((SurfaceGridSeries3D)sender);
            }
        }


        /// <summary>
        /// Sets the XZ axis ranges.
        /// </summary>
        /// <param name="minX">Lowest X value.</param>
        /// <param name="maxX">Highest X value.</param>
        /// <param name="minZ">Lowest Z value.</param>
        /// <param name="maxZ">Highest Z value.</param>
        public void SetRangesXZ(double minX, double maxX, double minZ, double maxZ)
        {
            // Accepts the bounds in either order, for example (100, 0) becomes 0..100. The
            // single-bound Range properties do not swap like this.
            if (minX > maxX)
            {
                double t = maxX;
                maxX = minX;
                minX = t;
            }

            m_dXMin = minX;
            m_dXMax = maxX;


            if (minZ > maxZ)
            {
                double t = maxZ;
                maxZ = minZ;
                minZ = t;
            }

            m_dZMin = minZ;
            m_dZMax = maxZ;


            // Spreads the new ranges over the existing points at once, so GetMinMaxValues and the
            // next render see them.
            _updateXZValues();

            // Marks the series with natsc and sends a data-change notification so the draw data is
            // rebuilt.
            natsc = true;
            ExecPropertyChanged(this, this, 12 + 20/*data, XZ, inv value*/, "");
        }


        /// <summary>
        /// Performance-oriented method that inserts X-column Z-row into the series, moving all the data back.
        /// Adjusts the X axis range.
        /// </summary>
        public SurfaceGridInsertResult InsertColumnBackAndScroll(double[] columnValuesY, double newSeriesXMin, double newSeriesXMax, double newXAxisMin, double newXAxisMax)
        {
            // Computed before the early returns. It is true only when smooth shading is on and
            // CheckSurfaceSizeForGPU accepts the current grid size.
            bool smoothOnGpu = hasSmoothEnabled() && CheckSurfaceSizeForGPU(m_iSizeX, m_iSizeZ);
            // Reusing the GPU data requires a cached surface built for exactly this grid size, an
            // existing index buffer and the smooth GPU path.
            bool reuseGpuData = m_ddSurfaceCache != null && m_iCacheSurfaceSizeX == m_iSizeX &&
                                m_iCacheSurfaceSizeZ == m_iSizeZ && m_ibStaticSurface != null && smoothOnGpu;

            if (m_data == null)
                return SurfaceGridInsertResult.NoData;


            // Any wireframe or dots mode blocks the in-place scroll, and the call returns without
            // touching the data.
            if (m_wireframeType != SurfaceWireframeType3D.None)
                return SurfaceGridInsertResult.WireframeInUse;

            if (_isContourLinesInUse())
                return SurfaceGridInsertResult.ContourLinesInUse;


            // Calls PullNodesViewInL when any axis is unbound. The lines below then use m_XAxis
            // directly.
            if (m_XAxis == null || m_YAxis == null || m_ZAxis == null)
                PullNodesViewInL();

            // Both the axis range and the series X range move, so the scrolled grid stays aligned
            // with the visible axis window.
            m_XAxis.m_dMinimum = newXAxisMin;
            m_XAxis.m_dMaximum = newXAxisMax;
            m_dXMin = newSeriesXMin;
            m_dXMax = newSeriesXMax;

            // Drops the axis draw data so the axis is redrawn with its new minimum and maximum.
            m_XAxis.FreeDrawData();

            var sizeX = this.m_iSizeX;
            var sizeZ = this.m_iSizeZ;
            var valuesLen = columnValuesY.Length;

            // Only as many values as there are Z rows are written. For example, 10 values with
            // sizeZ 8 writes 8. With fewer values, the remaining rows of the last column keep
            // their previous Y.
            if (sizeZ < valuesLen)
                valuesLen = sizeZ;


            if (this.m_data != null)
            {
                // Each iteration shifts only its own Z row back by one X index, so no two
                // iterations write the same element. Column 0 is lost and the last column is left
                // to be overwritten.
                Parallel.For(0, sizeZ, (arrayIdxZ) =>
                {
                    for (int arrayIdxX = 0; arrayIdxX < sizeX - 1; arrayIdxX++)
                    {
                        this.m_data[arrayIdxX, arrayIdxZ] = this.m_data[arrayIdxX + 1, arrayIdxZ];
                    }

                    if (arrayIdxZ < valuesLen)
                    {
                        // Only Y is written. X and Z of that element remain whatever was stored
                        // there before.
                        this.m_data[sizeX - 1, arrayIdxZ].Y = columnValuesY[arrayIdxZ];
                    }
                }
                );

                m_ogZValues = true;
            }

            View3D view = m_Parent as View3D;

            // The grid has already been shifted at this point, so a missing view or chart still
            // leaves the new data in m_data.
            if (view == null || this.m_Chart == null)
                return SurfaceGridInsertResult.NoData;


            // nauoh is preferred when present, otherwise m_ddSurfaceCache is used. If both are
            // null, no engine update happens and only the dirty mark below applies.
            ElvaRo.RenderingEngine.DrawData newProcessing = null;

            if (this.nauoh != null)
                newProcessing = this.nauoh;
            else if (this.m_ddSurfaceCache != null)
                newProcessing = this.m_ddSurfaceCache;


            if (newProcessing != null)
            {
                // Converts both the new column and the full grid to screen coordinates using the
                // view height, as the engine takes pixel positions rather than axis values.
                m_YAxis.AxisValuesToCoords(columnValuesY, view.m_dimensions.m_dHeight, ref m_columnPointsTransformed);
                m_YAxis.AxisValuesToCoords(this.m_data, view.m_dimensions.m_dHeight, ref m_gridPointsTransformed);

                // The normals flip when the bottom side is lit and flip again on a reversed Z
                // axis. So bottom-lit with a reversed Z axis ends up not reversed.
                bool normalsReversed = !this.m_bPrimarySurfaceSideLit;

                if (this.m_ZAxis.m_bReversed)
                    normalsReversed = !normalsReversed;

                // will be calculated if is needed in the engine
                m_staticSurfaceDrawDataType = DrawDataType3D.TriangleListPrimitives;

                // Every cache slot and buffer is passed by ref, so the engine may replace or clear
                // any of them, including nauoh.
                this.m_Chart.m_rd.UpdateSurfaceGridSeries3DDrawData(ref newProcessing, ref this.nauoh,
                                                                    ref this.m_ddSurfaceCache, ref this.m_vbStaticSurface,
                                                                    ref this.m_ibStaticSurface, ref this.m_columnPointsTransformed,
                                                                    ref this.m_staticSurfaceDrawDataType, ref this.m_gridPointsTransformed,
                                                                    sizeX, sizeZ, valuesLen,
                                                                    m_bSuppressLighting, normalsReversed, smoothOnGpu, reuseGpuData);

                // The result goes back to nauoh if that slot is still set after the engine call,
                // otherwise to m_ddSurfaceCache.
                if (this.nauoh != null)
                    this.nauoh = newProcessing;
                else
                    this.m_ddSurfaceCache = newProcessing;
            }

            // Marked dirty so the cached values are rebuilt from the shifted grid on the next repaint.
            natsc = true;
            m_Chart.CheckNonActivatedHandling();

            // OK is returned whether or not cached draw data existed to update.
            return SurfaceGridInsertResult.OK;
        }


        /// <summary>
        /// Performance-oriented method that inserts X-column Z-row into the series, moving all the data back.
        /// Inserts a complete new row of data back ("Y back") that is looping the series in X and Z axises.
        /// Adjusts the Z axis range.
        /// </summary>
        public SurfaceGridInsertResult InsertRowBackAndScroll(double[] rowValuesY, double newSeriesZMin, double newSeriesZMax, double newZAxisMin, double newZAxisMax)
        {
            // Same GPU eligibility test as the column version, taken before any early return.
            bool smoothOnGpu = hasSmoothEnabled() && CheckSurfaceSizeForGPU(m_iSizeX, m_iSizeZ);
            bool reuseGpuData = m_ddSurfaceCache != null && m_iCacheSurfaceSizeX == m_iSizeX &&
                                m_iCacheSurfaceSizeZ == m_iSizeZ && m_ibStaticSurface != null && smoothOnGpu;

            // Returns before any change for missing data, an active wireframe or dots mode, or
            // contour lines in use, in that order.
            if (m_data == null)
                return SurfaceGridInsertResult.NoData;


            if (m_wireframeType != SurfaceWireframeType3D.None)
                return SurfaceGridInsertResult.WireframeInUse;

            if (_isContourLinesInUse())
                return SurfaceGridInsertResult.ContourLinesInUse;


            if (m_XAxis == null ||
                m_YAxis == null ||
                m_ZAxis == null)
                PullNodesViewInL();

            // The Z axis and the series Z range move together so the scrolled rows stay aligned
            // with the axis window.
            m_ZAxis.m_dMinimum = newZAxisMin;
            m_ZAxis.m_dMaximum = newZAxisMax;
            m_dZMin = newSeriesZMin;
            m_dZMax = newSeriesZMax;

            // Forces the Z axis to rebuild its drawing for the new range.
            m_ZAxis.FreeDrawData();

            var sizeX = this.m_iSizeX;
            var sizeZ = this.m_iSizeZ;
            var valuesLen = rowValuesY.Length;

            // At most sizeX values are written into the new last row.
            if (sizeX < valuesLen)
                valuesLen = sizeX;


            if (this.m_data != null)
            {
                // Each iteration shifts one X column back by one Z index, so the writes never
                // overlap. Row 0 is dropped.
                Parallel.For(0, sizeX, (arrayIdxX) =>
                {
                    for (int arrayIdxZ = 0; arrayIdxZ < sizeZ - 1; arrayIdxZ++)
                    {
                        this.m_data[arrayIdxX, arrayIdxZ] = this.m_data[arrayIdxX, arrayIdxZ + 1];
                    }

                    if (arrayIdxX < valuesLen)
                    {
                        // Only Y is set in the last row, and columns past valuesLen keep their old
                        // Y.
                        this.m_data[arrayIdxX, sizeZ - 1].Y = rowValuesY[arrayIdxX];
                    }
                }
                );

                // Besides flagging X and Z for regeneration, this invalidates the cached data
                // min/max, since Y values have changed.
                m_ogZValues = true;
                m_bDataMinMaxValid = false;
            }

            View3D view = m_Parent as View3D;

            // Unlike the column version, this also needs the rendering engine and returns NoData
            // without it, after the data has already shifted.
            if (view == null || this.m_Chart == null || this.m_Chart.m_rd == null)
                return SurfaceGridInsertResult.NoData;


            IRenderingEngine rend = this.m_Chart.m_rd;

            ElvaRo.RenderingEngine.DrawData newProcessing = null;

            // Picks the cached draw data the same way as the column version, preferring nauoh.
            if (this.nauoh != null)
                newProcessing = this.nauoh;
            else if (this.m_ddSurfaceCache != null)
                newProcessing = this.m_ddSurfaceCache;


            if (newProcessing != null)
            {
                // Normal orientation follows the same double-flip rule as in
                // InsertColumnBackAndScroll.
                bool normalsReversed = !this.m_bPrimarySurfaceSideLit;

                if (this.m_ZAxis.m_bReversed)
                    normalsReversed = !normalsReversed;


                // The cached draw data is only patched when it holds vertices with normals.
                // Otherwise it is written back unchanged.
                if (rend.DrawData3DContainsPrimitiveVerticesWithNormals(newProcessing))
                {
                    // Only the new row is converted to screen coordinates here. The indexed path
                    // needs nothing else from the grid.
                    this.m_YAxis.AxisValuesToCoords(rowValuesY, view.m_dimensions.m_dHeight, ref m_columnPointsTransformed);

                    if (rend.IsDrawData3DIndexed(newProcessing))
                    {
                        // Passes smoothOnGpu or m_bSuppressLighting as one combined flag.
                        rend.InsertRowBackAndScrollToSurfaceGrid3DIndexedDrawData(newProcessing, sizeX, sizeZ, valuesLen,
                                                    smoothOnGpu || m_bSuppressLighting, normalsReversed, ref this.m_columnPointsTransformed);

                        // Writes the patched data back before the GPU upload, into whichever slot
                        // it came from.
                        if (this.nauoh != null)
                            this.nauoh = newProcessing;
                        else if (this.m_ddSurfaceCache != null)
                            this.m_ddSurfaceCache = newProcessing;

                        if (smoothOnGpu)
                        {
                            // With the GPU smooth path, the vertex buffer is always refreshed from
                            // the patched draw data.
                            this.m_vbStaticSurface = this.m_Chart.m_rd.
                                StoreVertexBufferDataFrom3DVertices(this.m_vbStaticSurface, newProcessing, false);

                            // The index buffer is rebuilt only when reuse is not possible.
                            // reuseGpuData already requires the grid size to match the cache and
                            // an index buffer to exist.
                            if (!reuseGpuData)
                            {
                                // Stores a new index buffer built from the patched draw data's
                                // indices.
                                this.m_ibStaticSurface = this.m_Chart.m_rd.
                                    StoreIndexBufferDataFromIndices(this.m_ibStaticSurface, newProcessing, false);
                            }

                            // Keeps the static surface type in step with the draw data, so
                            // textured surfaces stay textured after the upload.
                            if (rend.Get3DDDType(newProcessing) == DrawDataType3D.TexturedTriangleListPrimitives)
                                m_staticSurfaceDrawDataType = DrawDataType3D.TexturedTriangleListPrimitives;
                            else
                                m_staticSurfaceDrawDataType = DrawDataType3D.TriangleListPrimitives;

                            // After GPU conversion the converted smooth slot is cleared, so the
                            // write-back below targets m_ddSurfaceCache.
                            this.nauoh = null;
                        }
                    }
                    else
                    {
                        // we do not have a perfect case of all released but at least only one line
                        // is modified

                        int oneLayerZIndex = sizeZ - 2;
                        // oneLayerZIndex is sizeZ - 2, the row that was last before the shift. For
                        // example, with sizeZ 50 it is row 48. Its Y values are converted to
                        // screen coordinates for the triangle patch, which needs at least two
                        // rows.
                        float[] columnPointsTransformed = new float[sizeX];


                        // Converts one value per X column using the view height, with the same
                        // axis scaling as the new row.
                        for (var ix = 0; ix < sizeX; ix++)
                        {
                            columnPointsTransformed[ix] =
                                this.m_YAxis.AxisValueToCoord(this.m_data[ix, oneLayerZIndex].Y, view.m_dimensions.m_dHeight);
                        }


                        // Passes the neighbouring row's coordinates together with the new row's
                        // buffer, so the triangles joining the two rows can be rebuilt.
                        rend.InsertRowBackAndScrollToSurfaceGrid3DTriangleDrawData(newProcessing, sizeX, sizeZ, valuesLen,
                            m_bSuppressLighting, normalsReversed,
                            oneLayerZIndex, columnPointsTransformed, ref this.m_columnPointsTransformed);
                    }
                }

                // The final write-back targets m_ddSurfaceCache when nauoh was cleared on the GPU
                // path above.
                if (this.nauoh != null)
                    this.nauoh = newProcessing;
                else
                    this.m_ddSurfaceCache = newProcessing;
            }

            // Marks the series with natsc whether or not draw data was patched, then hands off to
            // the chart.
            natsc = true;
            m_Chart.CheckNonActivatedHandling();

            return SurfaceGridInsertResult.OK;
        }




        /// <summary>
        /// Shifts every column back by one X index in a single thread. The last column keeps its
        /// values, so the caller must overwrite it.
        /// </summary>
        void _driveLine(int lenX, int lenZ)
        {
            for (int arrayIdxX = 0; arrayIdxX < lenX - 1; arrayIdxX++)
            {
                for (int arrayIdxZ = 0; arrayIdxZ < lenZ; arrayIdxZ++)
                {
                    this.m_data[arrayIdxX, arrayIdxZ] = this.m_data[arrayIdxX + 1, arrayIdxZ];
                }
            }
        }

        /// <summary>
        /// Does the same back shift as _driveLine, but on a jagged array passed in rather than on
        /// m_data.
        /// </summary>
        void _driveLine2D(SurfacePoint[][] data2D, int lenX, int lenZ)
        {
            for (int arrayIdxX = 0; arrayIdxX < lenX - 1; arrayIdxX++)
            {
                for (int arrayIdxZ = 0; arrayIdxZ < lenZ; arrayIdxZ++)
                {
                    data2D[arrayIdxX][arrayIdxZ] = data2D[arrayIdxX + 1][arrayIdxZ];
                }
            }
        }


        /// <summary>
        /// Smooth shading is enabled by the SmoothShading property alone.
        /// </summary>
        internal override bool hasSmoothEnabled()
        {
            return this.m_bSmoothShading;
        }

        /// <summary>
        /// True only for the four wireframe variants. Dots modes and None return false.
        /// </summary>
        internal override bool hasWireframeProperties()
        {
            return m_wireframeType == SurfaceWireframeType3D.Wireframe ||
                   m_wireframeType == SurfaceWireframeType3D.WireframePalettedByY ||
                   m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored ||
                   m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue;
        }

        /// <summary>
        /// Covers both wireframe and dots modes that color each vertex from its source point.
        /// </summary>
        internal override bool hasVertexPointColors()
        {
            return m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored ||
                   m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored;
        }

        /// <summary>
        /// True only for the four dots variants.
        /// </summary>
        internal override bool hasDotsMode()
        {
            return m_wireframeType == SurfaceWireframeType3D.Dots ||
                   m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY ||
                   m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored ||
                   m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue;
        }

        /// <summary>
        /// Only the two fast zone types scale the palette automatically. All line-based types and
        /// None return false.
        /// </summary>
        internal override bool _isPaletteAutoScale()
        {
            return m_contourLineType == ContourLineType3D.FastColorZones ||
                   m_contourLineType == ContourLineType3D.FastPalettedZones;
        }

        /// <summary>
        /// The four line types, by Y or by value, count as contour lines. These block both scroll
        /// methods.
        /// </summary>
        internal override bool _isContourLinesInUse()
        {
            return m_contourLineType == ContourLineType3D.ColorLineByY ||
                    m_contourLineType == ContourLineType3D.PalettedLineByY ||
                    m_contourLineType == ContourLineType3D.ColorLineByValue ||
                    m_contourLineType == ContourLineType3D.PalettedLineByValue;
        }

        /// <summary>
        /// A subset of the contour line types whose lines follow Y rather than the point Value.
        /// </summary>
        internal override bool _isContourLineByY()
        {
            return m_contourLineType == ContourLineType3D.ColorLineByY ||
                    m_contourLineType == ContourLineType3D.PalettedLineByY;
        }

        /// <summary>
        /// True for every type that uses the palette, both the zone and line forms.
        /// </summary>
        internal override bool hasPalettedPropertiesEnabled()
        {
            return m_contourLineType == ContourLineType3D.FastPalettedZones ||
                   m_contourLineType == ContourLineType3D.PalettedLineByY ||
                   m_contourLineType == ContourLineType3D.PalettedLineByValue;
        }


        /// <summary>
        /// X and Z are regenerated only once after any number of scrolls, then the flag is cleared
        /// before the base class builds the geometry.
        /// </summary>
        internal override void _generateOglZValues()
        {
            if (m_ogZValues)
                _updateXZValues();

            m_ogZValues = false;

            base._generateOglZValues();
        }



        /// <summary>
        /// Spreads the X and Z ranges evenly over the grid indices. For example, m_dXMin 0, m_dXMax
        /// 100 and 5 columns give X values 0, 25, 50, 75 and 100. A single column or row gets the
        /// minimum only, which avoids dividing by zero. An empty or null grid leaves the loops with
        /// nothing to do.
        /// </summary>
        internal void _updateXZValues()
        {
			var sizeX = 0;
			var sizeZ = 0;
			if (m_data != null)
			{
				sizeX = m_data.GetLength(0);
				sizeZ = m_data.GetLength(1);
			}

			// X and Z are about to change, so any cached data min/max is invalidated.
			m_bDataMinMaxValid = false;

            for (var arrayIdxZ = 0; arrayIdxZ < sizeZ; arrayIdxZ++)
            {
                for (var arrayIdxX = 0; arrayIdxX < sizeX; arrayIdxX++)
                {
                    if (sizeX > 1)
                    {
                        m_data[arrayIdxX, arrayIdxZ].X = m_dXMin + arrayIdxX * (m_dXMax - m_dXMin) / (sizeX - 1);
                    }
                    else
                    {
                        m_data[arrayIdxX, arrayIdxZ].X = m_dXMin;
                    }

                    if (sizeZ > 1)
                    {
                        m_data[arrayIdxX, arrayIdxZ].Z = m_dZMin + arrayIdxZ * (m_dZMax - m_dZMin) / (sizeZ - 1);
                    }
                    else
                    {
                        m_data[arrayIdxX, arrayIdxZ].Z = m_dZMin;
                    }
                }
            }
        }


        /// <summary>
        /// Clears the series data, creating new grid point array using the given size.
        /// Resets also all possible scrolled axis values and nullifies the color palette coloring.
        /// </summary>
        /// <param name="sizeX">The length of the series in the values X axis.</param>
        /// <param name="sizeZ">The length of the series in the values Z axis.</param>
        public override void CreateNewDataArray(int sizeX, int sizeZ)
        {
            // The base call allocates the grid. X and Z are then filled from the current ranges,
            // so range values set before any data existed take effect here.
            base.CreateNewDataArray(sizeX, sizeZ);

            _updateXZValues();
        }





        /// <summary>
        /// Gets the minimum and maximum values.
        /// </summary>
        /// <param name="pMin">Minimum value out parameter.</param>
        /// <param name="pMax">Maximum value out parameter.</param>
        /// <returns>Whether the values could be received.</returns>
        public override bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)
        {
            // On a null grid both points stay default and false is returned.
            pMin = new PointDouble3D();
            pMax = new PointDouble3D();

            if (m_data != null)
            {
                // X and Z limits come straight from the series ranges, not from the points. Only Y
                // is scanned.
                pMin.X = m_dXMin;
                pMin.Z = m_dZMin;

                pMax.X = m_dXMax;
                pMax.Z = m_dZMax;

                double minY = double.MaxValue;
                double maxY = double.MinValue;
                double valueY = 0;

                // If the grid has zero columns or rows, minY stays double.MaxValue and maxY stays
                // double.MinValue, yet true is still returned.
                for (int indexX = 0; indexX < m_iSizeX; indexX++)
                {
                    for (int indexY = 0; indexY < m_iSizeZ; indexY++)
                    {
                        valueY = this.m_data[indexX, indexY].Y;

                        if (valueY < minY)
                            minY = valueY;

                        if (maxY < valueY)
                            maxY = valueY;
                    }
                }

                pMin.Y = minY;
                pMax.Y = maxY;


                return true;
            }

            return false;
        }




        /// <summary>
        /// Gets the series title text.
        /// </summary>
        /// <returns>Title text.</returns>
        public override string GetTitleText()
        {
            // Returns an empty string instead of failing when no title object exists.
            if (m_title == null)
                return String.Empty;

            return m_title.m_strTitleText;
        }







        /// <summary>
        /// Returns one grid cell's four corners and their Values. The caller must keep indexX below
        /// sizeX - 1 and indexZ below sizeZ - 1. The corners come in the order (x,z), (x,z+1),
        /// (x+1,z) and (x+1,z+1), so outputs 3 and 4 are taken from pt4 and pt3.
        /// </summary>
        internal override void _getSingleSurfaceRectFunc(int indexX, int indexZ,
                                                            out double x1, out double y1, out double z1,
                                                            out double x2, out double y2, out double z2,
                                                            out double x3, out double y3, out double z3,
                                                            out double x4, out double y4, out double z4,
                                                            out double val1, out double val2, out double val3, out double val4)
        {
            var pt1 = this.m_data[indexX, indexZ];
            var pt2 = this.m_data[indexX, indexZ + 1];
            var pt3 = this.m_data[indexX + 1, indexZ + 1];
            var pt4 = this.m_data[indexX + 1, indexZ];


            // The Values follow the same corner order as the positions, not the pt numbering.
            val1 = pt1.Value;
            val2 = pt2.Value;
            val3 = pt4.Value;
            val4 = pt3.Value;



            // After a scroll, X and Z are computed from the ranges instead of read from the
            // shifted points. For example, with range 0..100, 5 columns and indexX 1, the X values
            // are 25 and 50.
            if (m_ogZValues)
            {
                double valueX, valueZ, valueZZ;

                // Divides by size - 1, so this path needs at least two columns and two rows.
                valueX = m_dXMin + indexX * (m_dXMax - m_dXMin) / (this.m_iSizeX - 1);
                valueZ = m_dZMin + indexZ * (m_dZMax - m_dZMin) / (this.m_iSizeZ - 1);

                x1 = valueX;
                y1 = pt1.Y;
                z1 = valueZ;



                valueZZ = m_dZMin + (indexZ + 1) * (m_dZMax - m_dZMin) / (this.m_iSizeZ - 1);

                x2 = valueX;
                y2 = pt2.Y;
                z2 = valueZZ;



                valueX = m_dXMin + (indexX + 1) * (m_dXMax - m_dXMin) / (this.m_iSizeX - 1);

                x3 = valueX;
                y3 = pt4.Y;
                z3 = valueZ;



                x4 = valueX;
                y4 = pt3.Y;
                z4 = valueZZ;
            }
            else
            {
                // When no scroll is pending, the positions stored in the points are used as they
                // are.
                x1 = pt1.X;
                y1 = pt1.Y;
                z1 = pt1.Z;

                x2 = pt2.X;
                y2 = pt2.Y;
                z2 = pt2.Z;

                x3 = pt4.X;
                y3 = pt4.Y;
                z3 = pt4.Z;

                x4 = pt3.X;
                y4 = pt3.Y;
                z4 = pt3.Z;
            }
        }





        #region ILegendBoxItem

        /// <summary>
        /// Reports width 0 to the legend when the contour type is None, so no line is shown there.
        /// Otherwise it reports the set width.
        /// </summary>
        double ILegendBoxItem.ContourLineWidth
        {
            get
            {
                if (m_contourLineType == ContourLineType3D.None)
                    return 0.0;

                return m_dContourLineWidth;
            }
        }


        #endregion


        #region Overrides

        /// <summary>
        /// Converts the value of the object to a string type.
        /// </summary>
        /// <returns>Returns an empty string.</returns>
        public override string ToString()
        {
            return "";
        }





        #endregion




        #region Properties

        /// <summary>Surface side which is being lit.</summary>
        [Description("Surface side which is being lit.")]
        public LightedSurfaceSide LightedSurface
        {
            get
            {
                // The getter maps the stored flag back to Bottom or Top.
                if (!m_bPrimarySurfaceSideLit)
                    return LightedSurfaceSide.Bottom;

                return LightedSurfaceSide.Top;
            }
            set
            {
                // Only Top sets the primary side as lit. Any other value means the bottom side is
                // lit.
                m_bPrimarySurfaceSideLit = value == LightedSurfaceSide.Top;

                ExecPropertyChanged(this, this, 12 + 20/*data, XZ, inv value*/, "");
            }
        }



        /// <summary>Contour line width.</summary>
        [Description("Contour line width.")]
        public double ContourLineWidth
        {
            get
            {
                return m_dContourLineWidth;
            }
            set
            {
                // Drops the contour line draw data so it is rebuilt with the new width.
                m_dContourLineWidth = value;

                FreeContourLineDrawData();
                ExecPropertyChanged(this, this, 64, "");
            }
        }


        /// <summary>Contour line type.</summary>
        [Description("Contour line type.")]
        public ContourLineType3D ContourLineType
        {
            get
            {
                return m_contourLineType;
            }
            set
            {
                // Contour line draw data is freed, because switching type can change which lines
                // exist at all.
                m_contourLineType = value;

                FreeContourLineDrawData();
                ExecPropertyChanged(this, this, 64, "");
            }
        }





        /// <summary>If set, draws wireframe through the filled surface.</summary>
        [Description("If set, draws wireframe through the filled surface.")]
        public bool DrawWireframeThrough
        {
            get
            {
                return m_bDrawWireframeThrough;
            }
            set
            {
                // Raises a data-change notification with the same flag sum as the other data
                // setters.
                m_bDrawWireframeThrough = value;

                ExecPropertyChanged(this, this, 12 + 20/*data, XZ, inv value*/, "");
            }
        }


        /// <summary>Surface fill.</summary>
        [Description("Surface fill.")]
        public SurfaceFillStyle Fill
        {
            get
            {
                return m_fillStyle;
            }
            set
            {
                // A fill change needs no geometry rebuild, so flag 0 is sent.
                m_fillStyle = value;

                ExecPropertyChanged(this, this, 0, "");
            }
        }


        /// <summary>Surface Bitmap fill style fill.</summary>
        [Description("Surface Bitmap fill style fill.")]
        public BitmapFill3D BitmapFill
        {
            get
            {
                return m_bitmapFill;
            }
            set
            {
                // Routed through _setBitmapFill so the new fill is reparented to this series.
                _setBitmapFill(value);

                ExecPropertyChanged(this, this, 0, "");
            }
        }


        /// <summary>Maximum X range value.</summary>
        [Description("Maximum X range value.")]
        public double RangeMaxX
        {
            get
            {
                return m_dXMax;
            }
            set
            {
                // Sets one bound without swapping. So a minimum above the maximum makes X descend.
                // For example, min 100 and max 0 over 3 columns give 100, 50 and 0.
                m_dXMax = value;

                _setXZrange();
            }
        }


        /// <summary>Minimum X range value.</summary>
        [Description("Minimum X range value.")]
        public double RangeMinX
        {
            get
            {
                return m_dXMin;
            }
            set
            {
                // The same no-swap rule applies here. Use SetRangesXZ to get ordered bounds.
                m_dXMin = value;

                _setXZrange();
            }
        }


        /// <summary>Maximum Z range value.</summary>
        [Description("Maximum Z range value.")]
        public double RangeMaxZ
        {
            get
            {
                return m_dZMax;
            }
            set
            {
                // Changes only the upper Z bound, then reapplies the ranges to the grid.
                m_dZMax = value;

                _setXZrange();
            }
        }


        /// <summary>Minimum Z range value.</summary>
        [Description("Minimum Z range value.")]
        public double RangeMinZ
        {
            get
            {
                return m_dZMin;
            }
            set
            {
                // Changes only the lower Z bound. The points are updated at once when data exists.
                m_dZMin = value;

                _setXZrange();
            }
        }


        /// <summary>Wireframe type.</summary>
        [Description("Wireframe type.")]
        public SurfaceWireframeType3D WireframeType
        {
            get
            {
                return m_wireframeType;
            }
            set
            {
                // Switching to any wireframe or dots type makes both scroll methods return
                // WireframeInUse.
                m_wireframeType = value;

                ExecPropertyChanged(this, this, 64, "");
            }
        }



        /// <summary>Smooth shading to surface data model based visualization.</summary>
        public bool SmoothShading
        {
            get
            {
                return m_bSmoothShading;
            }
            set
            {
                // This also changes whether the scroll methods take the GPU smooth path on their
                // next call.
                m_bSmoothShading = value;

                ExecPropertyChanged(this, this, 32 + 64, "");
            }
        }






        /// <summary>
        /// Without data, the new range is only stored and is applied later when CreateNewDataArray
        /// calls _updateXZValues.
        /// </summary>
        void _setXZrange()
        {
            // With data, the points are recomputed, the series is marked with natsc and a
            // data-change notification is raised.
            if (m_data != null)
            {
                _updateXZValues();

                natsc = true;
                ExecPropertyChanged(this, this, 12 + 20/*data, XZ, inv value*/, "");
            }
        }




        #endregion
    }
}
