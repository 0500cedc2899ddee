/*
 * Provides a 3D surface series whose points lie on an evenly spaced X–Z grid: X and Z are derived
 * from configurable min/max ranges, while Y comes from the data. UpdatePoints rewrites every
 * point's X and Z from those ranges. It runs after a new data array is created, after a range
 * change, and during Validate once a column or row has been inserted. The two insert-and-scroll
 * methods shift the data one step, write new Y values into the freed edge and move the axis range.
 * They then update the rendering engine's buffers directly rather than requesting a full geometry
 * upload. Style setters store a field and call Invalidate, and the predicate overrides translate
 * the wireframe and contour enums into rendering flags.
 */
using System;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Legends;
using ElvaRo.WPF.Charting.Describers;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ElvaRo.WPF.Charting.Series3D
{
    /// <summary>
    /// Surface grid series.
    /// </summary>
    [Serializable]
    [Description("Surface grid series.")]
    public class SurfaceGridSeries3D : SurfaceSeries3DBase
    {
        #region --- Public interface ---

        /// <summary>
        /// FastColorZones is a zone type, so IsUsingContourLines returns false by default and the
        /// insert-and-scroll methods are not rejected with ContourLinesInUse.
        /// </summary>
        internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;
        /// <summary>
        /// UpdatePoints spreads X coordinates evenly from m_dXMin to m_dXMax; the single-value
        /// setters store these as given, while SetRangesXZ puts them in order.
        /// </summary>
        internal double m_dXMax = 100, m_dXMin = 0;
        /// <summary>
        /// Z range, used like the X range but for the second index of m_data.
        /// </summary>
        internal double m_dZMax = 100, m_dZMin = 0;
        /// <summary>
        /// Returned by IsSmoothShadingSupportedForRendering, which also gates the GPU path in both
        /// insert methods.
        /// </summary>
        internal bool m_bSmoothShading = true;
        /// <summary>
        /// Scratch arrays of transformed heights, passed by ref to the Y axis transforms and the
        /// rendering engine, which may allocate or replace them; they are not serialized because
        /// they are rebuilt from m_data.
        /// </summary>
        [NonSerialized] private float[] m_dataHeightForDrawing;
        [NonSerialized] private float[,] m_dataValueForDrawing;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SurfaceGridSeries3D()
            : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
            SetDefaultStyles();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner view.</param>
        /// <param name="xAxis">Which X axis to use.</param>
        /// <param name="yAxis">Which Y axis to use.</param>
        /// <param name="zAxis">Which Z axis to use.</param>
        public SurfaceGridSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner, xAxis, yAxis, zAxis)
        {
            SetDefaultStyles();
        }

        /// <summary>
        /// Free resources.
        /// </summary>
        /// <param name="disposing">Not used. Set to true.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void SetDefaultStyles()
        {
            // An empty title makes GetTitleText return "" until a title text is set.
            m_title.m_strTitleText = "";
        }

        private void SetBitmapFill(BitmapFill3D fill)
        {
            // Registers this series as the fill's owner; a null fill is stored without that call.
            m_bitmapFill = fill;
            if (m_bitmapFill != null)
            {
                m_bitmapFill.SetOwner(this);
            }
        }

        /// <summary>
        /// Surface side which is being lit.
        /// </summary>
        [Description("Surface side which is being lit.")]
        public LightedSurfaceSide LightedSurface
        {
            get
            {
                // Two sides only: m_bLightFromTop true maps to Top, false to Bottom.
                return m_bLightFromTop ? LightedSurfaceSide.Top : LightedSurfaceSide.Bottom;
            }
            set
            {
                m_bLightFromTop = value == LightedSurfaceSide.Top;
                Invalidate(this, this, Invalid.O2, "");
            }
        }

        /// <summary>
        /// Contour line width.
        /// </summary>
        [Description("Contour line width.")]
        public double ContourLineWidth
        {
            get
            {
                return m_dContourLineWidth;
            }
            set
            {
                m_dContourLineWidth = value;
                // Contour settings also call SignalGridPointFormattingState before invalidating,
                // which the other style setters here don't.
                SignalGridPointFormattingState();
                Invalidate(this, this, Invalid.O1, "");
            }
        }

        /// <summary>
        /// Contour line type.
        /// </summary>
        [Description("Contour line type.")]
        public ContourLineType3D ContourLineType
        {
            get
            {
                return m_contourLineType;
            }
            set
            {
                m_contourLineType = value;
                SignalGridPointFormattingState();
                Invalidate(this, this, Invalid.O1, "");
            }
        }


        /// <summary>
        /// If set, draws wireframe through the filled surface.
        /// </summary>
        [Description("If set, draws wireframe through the filled surface.")]
        public bool DrawWireframeThrough
        {
            get
            {
                return m_bDrawWireframeThrough;
            }
            set
            {
                m_bDrawWireframeThrough = value;
                Invalidate(this, this, Invalid.O2, "");
            }
        }

        /// <summary>
        /// Surface fill.
        /// </summary>
        [Description("Surface fill.")]
        public SurfaceFillStyle Fill
        {
            get
            {
                return m_fillStyle;
            }
            set
            {
                m_fillStyle = value;
                Invalidate(this, this, Invalid.O0, "");
            }
        }

        /// <summary>
        /// Surface Bitmap fill style fill.
        /// </summary>
        [Description("Surface Bitmap fill style fill.")]
        public BitmapFill3D BitmapFill
        {
            get
            {
                return m_bitmapFill;
            }
            set
            {
                // The owner is set on the new fill before the redraw is requested.
                SetBitmapFill(value);
                Invalidate(this, this, Invalid.O0, "");
            }
        }

        /// <summary>
        /// Maximum X range value.
        /// </summary>
        [Description("Maximum X range value.")]
        public double RangeMaxX
        {
            get
            {
                return m_dXMax;
            }
            set
            {
                m_dXMax = value;
                // OnRangeChanged recomputes X coordinates only when a data array exists.
                OnRangeChanged();
            }
        }

        /// <summary>
        /// Minimum X range value.
        /// </summary>
        [Description("Minimum X range value.")]
        public double RangeMinX
        {
            get
            {
                return m_dXMin;
            }
            set
            {
                m_dXMin = value;
                OnRangeChanged();
            }
        }

        /// <summary>
        /// Maximum Z range value.
        /// </summary>
        [Description("Maximum Z range value.")]
        public double RangeMaxZ
        {
            get
            {
                return m_dZMax;
            }
            set
            {
                m_dZMax = value;
                OnRangeChanged();
            }
        } 
        
        /// <summary>
        /// Minimum Z range value.
        /// </summary>
        [Description("Minimum Z range value.")]
        public double RangeMinZ
        {
            get
            {
                return m_dZMin;
            }
            set
            {
                m_dZMin = value;
                OnRangeChanged();
            }
        }

        /// <summary>
        /// Set ranges for the grid surface X and Z coordinates.
        /// </summary>
        public void SetRangesXZ(double minX, double maxX, double minZ, double maxZ)
        {
            // Reversed bounds are swapped so that min ≤ max. For example, minX 10 and maxX 0 store
            // m_dXMin 0 and m_dXMax 10. The single-value setters do no such swap.
            if (minX > maxX)
            {
                double temp = maxX;
                maxX = minX;
                minX = temp;
            }
            m_dXMin = minX;
            m_dXMax = maxX;
            if (minZ > maxZ)
            {
                double temp = maxZ;
                maxZ = minZ;
                minZ = temp;
            }
            m_dZMin = minZ;
            m_dZMax = maxZ;
            // UpdatePoints loops zero times on a null m_data, so ranges can be set before the data
            // array exists.
            UpdatePoints();

            // Changed X/Z coordinates request a full geometry upload, unlike the insert methods,
            // which clear this flag.
            m_bMustUploadSeriesGeometryToGL = true;
            Invalidate(this, this, Invalid.O2, "");
        }

        /// <summary>
        /// Wireframe type.
        /// </summary>
        [Description("Wireframe type.")]
        public SurfaceWireframeType3D WireframeType
        {
            get
            {
                return m_wireframeType;
            }
            set
            {
                m_wireframeType = value;
                Invalidate(this, this, Invalid.O1, "");
            }
        }

        /// <summary>
        /// Surface smoothness: true to use Gouraud Lighting; false to use Flat Lighting
        /// </summary> 
        public bool SmoothShading
        {
            get
            {
                return m_bSmoothShading;
            }
            set
            {
                m_bSmoothShading = value;
                // Shading changes use a different invalidation level (O4) from the other style
                // setters.
                Invalidate(this, this, Invalid.O4, "");
            }
        }

        /// <summary>
        /// Result of surface grid column inserting and scrolling.
        /// </summary>
        public enum SurfaceGridInsertResult
        {
            /// <summary>
            /// Request processed OK.
            /// </summary>
            OK = 0,
            /// <summary>
            /// No data to be adjusted.
            /// </summary>
            NoData,
            /// <summary>
            /// Contour lines using chart are in use. Adding data repeatedly using this method together with contour lines will be too slow.
            /// </summary>
            ContourLinesInUse,
            /// <summary>
            /// Wireframe type using charts are in use. Adding data repeatedly using this method together with wireframe will be too slow.
            /// </summary>
            WireframeInUse,
        }

        /// <summary>
        /// Set when a column or row has been inserted; point coordinates are then recalculated on validation.
        /// </summary>
        [NonSerialized]
        internal bool m_bColumnOrRowInserted = false;

        /// <summary>
        /// Insert contour values to surface grid, scroll the surface to that direction and slide axis to the selected direction.
        /// Auto scroll axis should be off when using this method.
        /// </summary>
        /// <param name="columnValuesY">Back Y values of the scrolled away column to insert to the back to the empty spot. Array size must be equal or smaller than surface grid Z dimension.</param>
        /// <param name="newSeriesXMin">New min X value.</param>
        /// <param name="newSeriesXMax">New max X value.</param>
        /// <param name="newXAxisMin">New axis min X value.</param>
        /// <param name="newXAxisMax">New axis max X value.</param>
        /// <returns>Result of the method call.</returns>
        public SurfaceGridInsertResult InsertColumnBackAndScroll(double[] columnValuesY,
            double newSeriesXMin, double newSeriesXMax, double newXAxisMin, double newXAxisMax)
        {
            // The GPU path needs both smooth shading and a grid size accepted by
            // CheckSurfaceSizeForGPU; supportsIndices takes the same value.
            bool supportsContours = (IsSmoothShadingSupportedForRendering() && CheckSurfaceSizeForGPU(m_iSizeX, m_iSizeZ));
            bool supportsIndices = supportsContours;
            // canReuse is true only when the old-style buffer exists, was built for the current
            // m_iSizeX × m_iSizeZ, value data exists, and the GPU path applies; any resize makes
            // it false.
            bool canReuse = ((m_indicesOldStyleUseGeneratedBuffer != null && m_indicesSizeX == m_iSizeX && m_indicesSizeZ == m_iSizeZ && m_dataValuesForGLBuffer != null) && supportsContours);

            // Checks run in this order: no data, then any wireframe or dots type other than
            // SurfaceOnly, then line-type contours. Each returns before anything is changed.
            if(m_data == null)
            {
                return SurfaceGridInsertResult.NoData;
            }
            if(m_wireframeType != SurfaceWireframeType3D.SurfaceOnly)
            {
                return SurfaceGridInsertResult.WireframeInUse;
            }
            if(IsUsingContourLines())
            {
                return SurfaceGridInsertResult.ContourLinesInUse;
            }
            // Draw data for all three axes is used below (X range, Y transforms, Z reversal), so
            // the transformation is computed if any of them is missing.
            if(m_axisXDrawData == null || m_axisYDrawData == null || m_axisZDrawData == null)
            {
                CalcTransformation();
            }
            // The axis range and the series range move together, and FreeDrawData is called on the
            // X axis draw data only after its new limits are set.
            m_axisXDrawData.m_dMinimum = newXAxisMin;
            m_axisXDrawData.m_dMaximum = newXAxisMax;
            m_dXMin = newSeriesXMin;
            m_dXMax = newSeriesXMax;
            m_axisXDrawData.FreeDrawData();

            // The first index of m_data is X. So for a column scroll, every column moves one step
            // toward X index 0 and the last X column receives the new values.
            int scrollInDirectionITimes = m_iSizeX;
            int gridSizeZ = m_iSizeZ;
            // The new column is clamped to the Z size. With m_iSizeZ 4, an array of 6 uses only
            // its first 4 values. An array of 2 leaves Z indices 2 and 3 of the last column
            // holding values copied from the previous column.
            int refArraySizeZ = columnValuesY.Length;
            if(gridSizeZ < refArraySizeZ)
            {
                refArraySizeZ = gridSizeZ;
            }
            if(m_data != null)
            {
                // Each iteration owns one Z index i and writes only m_data[*, i], so parallel
                // iterations touch disjoint elements. Only Y of the last column is replaced; its X
                // and Z stay as copied from its neighbour until UpdatePoints runs.
                Parallel.For(0, gridSizeZ, (i) =>
                {
                    for (int j = 0; j < scrollInDirectionITimes - 1; j++)
                    {
                        m_data[j, i] = m_data[j + 1, i];
                    }
                    if (i < refArraySizeZ)
                        m_data[scrollInDirectionITimes - 1, i].Y = columnValuesY[i];
                });

                // Marks X/Z as stale. Validate then calls UpdatePoints, and until then
                // GetDataForColouringSurface computes X and Z from the ranges.
                m_bColumnOrRowInserted = true;
            }

            ElvaRo.WPF.Charting.Views.View3D.View3D view3d = m_viewParent as ElvaRo.WPF.Charting.Views.View3D.View3D;
            // Without a View3D parent or a legend, the renderer update is not attempted. The data
            // has already been shifted at this point, and NoData is returned.
            if (view3d == null || m_legend == null)
            {
                return SurfaceGridInsertResult.NoData;
            }

            // The GPU index buffer is preferred over the old-style generated buffer. If neither
            // exists, no buffer is touched and only SignalData follows.
            LogicBuffer buffer = null;
            if (m_indicesForGPUBuffer != null)
            {
                buffer = m_indicesForGPUBuffer;
            }
            else if (m_indicesOldStyleUseGeneratedBuffer != null)
            {
                buffer = m_indicesOldStyleUseGeneratedBuffer;
            }
            if (buffer != null)
            {
                // The new column heights and the whole shifted matrix are transformed with the
                // view height into the scratch arrays the engine receives.
                m_axisYDrawData.TransformYArray(columnValuesY,
                    view3d.m_dimensions.m_dHeight, ref m_dataHeightForDrawing);
                m_axisYDrawData.TransformYMatrix(m_data, view3d.m_dimensions.m_dHeight, ref m_dataValueForDrawing);

                // The Y orientation flips once for bottom lighting and again for a reversed Z
                // axis. For example, lit from the bottom with a reversed Z axis gives false.
                bool bReversedY = !m_bLightFromTop;
                if(m_axisZDrawData.m_bReversed)
                {
                    bReversedY = !bReversedY;
                }

                // The data style starts as DataStyle1; the engine receives it by ref and may
                // change it.
                m_dataUploaded = BufferDataStyle.DataStyle1;
                (m_legend.m_rd).CalcIndicesDataBuffer(ref buffer, ref m_indicesForGPUBuffer, ref m_indicesOldStyleUseGeneratedBuffer,
                    ref m_dataCoordinatesForGLBuffer, ref m_dataValuesForGLBuffer, ref m_dataHeightForDrawing,
                    ref m_dataUploaded, ref m_dataValueForDrawing,
                    scrollInDirectionITimes, gridSizeZ, refArraySizeZ,
                    m_bSuppressLighting, bReversedY, supportsIndices, canReuse);

                // Writes the possibly replaced buffer back into whichever of the two fields is
                // still non-null after the call.
                if(m_indicesForGPUBuffer != null)
                {
                    m_indicesForGPUBuffer = buffer;
                }
                else
                {
                    m_indicesOldStyleUseGeneratedBuffer = buffer;
                }
            }
            // The buffers were already updated here, so no full upload is requested; the legend is
            // signalled to show the new data.
            m_bMustUploadSeriesGeometryToGL = false;
            m_legend.SignalData();
            return SurfaceGridInsertResult.OK;
        }


        /// <summary>
        /// Insert values to surface grid row back, scroll the surface to that direction and slide axis to the selected direction.
        /// Auto scroll axis should be off when using this method.
        /// </summary>
        /// <param name="rowValuesY">Back Y values of the scrolled away row to insert to the back to the empty spot. Array size must be equal or smaller than surface grid X dimension.</param>
        /// <param name="newSeriesZMin">New min Z value.</param>
        /// <param name="newSeriesZMax">New max Z value.</param>
        /// <param name="newZAxisMin">New axis min Z value.</param>
        /// <param name="newZAxisMax">New axis max Z value.</param>
        /// <returns>Result of the method call.</returns>
        public SurfaceGridInsertResult InsertRowBackAndScroll(double[] rowValuesY,
            double newSeriesZMin, double newSeriesZMax, double newZAxisMin, double newZAxisMax)
        {
            // Same gating and reuse test as in InsertColumnBackAndScroll.
            bool supportsContours = (IsSmoothShadingSupportedForRendering() && CheckSurfaceSizeForGPU(m_iSizeX, m_iSizeZ));
            bool supportsIndices = supportsContours;
            bool canReuse = ((m_indicesOldStyleUseGeneratedBuffer != null && m_indicesSizeX == m_iSizeX && m_indicesSizeZ == m_iSizeZ && m_dataValuesForGLBuffer != null) && supportsContours);

            if(m_data == null)
            {
                return SurfaceGridInsertResult.NoData;
            }
            if(m_wireframeType != SurfaceWireframeType3D.SurfaceOnly)
            {
                return SurfaceGridInsertResult.WireframeInUse;
            }
            if(IsUsingContourLines())
            {
                return SurfaceGridInsertResult.ContourLinesInUse;
            }
            if(m_axisXDrawData == null || m_axisYDrawData == null || m_axisZDrawData == null)
            {
                CalcTransformation();
            }
            // A row scroll runs along Z, so the Z axis and series Z range are replaced, and the
            // row values are clamped to m_iSizeX.
            m_axisZDrawData.m_dMinimum = newZAxisMin;
            m_axisZDrawData.m_dMaximum = newZAxisMax;
            m_dZMin = newSeriesZMin;
            m_dZMax = newSeriesZMax;
            m_axisZDrawData.FreeDrawData();

            int gridSizeX = m_iSizeX;
            int scrollInDirectionJTimes = m_iSizeZ;
            int refArraySizeX = rowValuesY.Length;
            if(gridSizeX < refArraySizeX)
            {
                refArraySizeX = gridSizeX;
            }
            if(m_data != null)
            {
                // Each iteration owns one X index i. It shifts m_data[i, *] one step toward Z
                // index 0 and writes Y into the last Z row.
                Parallel.For(0, gridSizeX, (i) =>
                {
                    for (int j = 0; j < scrollInDirectionJTimes - 1; j++)
                    {
                        m_data[i, j] = m_data[i, j + 1];
                    }
                    if (i < refArraySizeX)
                        m_data[i, scrollInDirectionJTimes - 1].Y = rowValuesY[i];
                });

                m_bColumnOrRowInserted = true;
                // Y extremes have changed, so cached min/max values are marked stale.
                m_bMinMaxCalculated = false;
            }

            ElvaRo.WPF.Charting.Views.View3D.View3D view3d = m_viewParent as ElvaRo.WPF.Charting.Views.View3D.View3D;
            // The rendering engine itself must also exist, since it is called directly below.
            if (view3d == null || m_legend == null || m_legend.m_rd == null)
            {
                return SurfaceGridInsertResult.NoData;
            }
            
            ElvaRo.RenderingEngine.IRenderingEngine re = m_legend.m_rd;

            LogicBuffer buffer = null;
            if (m_indicesForGPUBuffer != null)
            {
                buffer = m_indicesForGPUBuffer;
            }
            else if (m_indicesOldStyleUseGeneratedBuffer != null)
            {
                buffer = m_indicesOldStyleUseGeneratedBuffer;
            }
            if (buffer != null)
            {
                bool bReversedY = !m_bLightFromTop;
                if(m_axisZDrawData.m_bReversed)
                {
                    bReversedY = !bReversedY;
                }

                // If the engine can't update this buffer's indices dynamically, nothing is
                // recomputed; the buffer is only written back at the end.
                if(re.IsDynamicIndicesBufferSupported(buffer))
                {
                    // On the full-row path, the new row's heights go to UpdateIndicesDynamicRow.
                    // Its lighting argument is true when the GPU path applies or lighting is
                    // suppressed.
                    m_axisYDrawData.TransformYArray(rowValuesY, view3d.m_dimensions.m_dHeight, ref m_dataHeightForDrawing);
                    if(re.IsDynamicIndicesRowBufferUpdateSupported(buffer))
                    {
                        re.UpdateIndicesDynamicRow(buffer, gridSizeX, scrollInDirectionJTimes,
                            refArraySizeX, (supportsIndices || m_bSuppressLighting), bReversedY, ref m_dataHeightForDrawing);
                        if(m_indicesForGPUBuffer != null)
                        {
                            m_indicesForGPUBuffer = buffer;
                        }
                        else if(m_indicesOldStyleUseGeneratedBuffer != null)
                        {
                            m_indicesOldStyleUseGeneratedBuffer = buffer;
                        }
                        // On the GPU path, coordinate data is recomputed from the updated buffer,
                        // and value data only when the existing values can't be reused.
                        // m_dataUploaded then follows the buffer's own data style.
                        if(supportsIndices)
                        {
                            m_dataCoordinatesForGLBuffer = re.Coordinates_CalcUpdateForSurface_YZ(m_dataCoordinatesForGLBuffer,
                                buffer,
                                false);
                            if(!canReuse)
                            {
                                m_dataValuesForGLBuffer = re.Coordinates_CalcUpdateForSurface_Value(m_dataValuesForGLBuffer,
                                    buffer,
                                    false);
                            }
                            if(re.GetBufferDataStyle(buffer) == BufferDataStyle.DataStyle2)
                            {
                                m_dataUploaded = BufferDataStyle.DataStyle2;
                            }
                            else
                            {
                                m_dataUploaded = BufferDataStyle.DataStyle1;
                            }
                            // Clearing the GPU field makes the write-back at the end store buffer
                            // in m_indicesOldStyleUseGeneratedBuffer.
                            m_indicesForGPUBuffer = null;
                        }
                    }
                    else
                    {
                        // The content-only path sends the row just before the new last row. For
                        // example, m_iSizeZ 10 gives rowIndex 8, with one transformed height per X
                        // index.
                        int rowIndex = scrollInDirectionJTimes - 2;
                        float[] rowContent = new float[gridSizeX];
                        for(int i = 0; i < gridSizeX; i++)
                        {
                            rowContent[i] = m_axisYDrawData.TransformYToValue(m_data[i, rowIndex].Y, view3d.m_dimensions.m_dHeight);
                        }
                        re.UpdateIndicesDynamicRowContent(buffer, gridSizeX, scrollInDirectionJTimes,
                            refArraySizeX, m_bSuppressLighting, bReversedY, rowIndex, rowContent, ref m_dataHeightForDrawing);
                    }
                }
                // The buffer returns to the GPU field if that field is still set, otherwise to the
                // old-style field.
                if(m_indicesForGPUBuffer != null)
                {
                    m_indicesForGPUBuffer = buffer;
                }
                else
                {
                    m_indicesOldStyleUseGeneratedBuffer = buffer;
                }
            }
            // As in the column method, no full upload is requested after the direct buffer update.
            m_bMustUploadSeriesGeometryToGL = false;
            m_legend.SignalData();
            return SurfaceGridInsertResult.OK;
        }
        #endregion

        #region --- Implementation ---
        /// <summary>
        /// Moves columns 1..XRange−1 down one X index over ZRange entries; the last column keeps a
        /// copy of its old content. For example, XRange 3 gives col0←col1, then col1←col2.
        /// </summary>
        private void ColShift(int XRange, int ZRange)
        {
            for (int z = 0; z < XRange - 1; z++)
            {
                for (int i = 0; i < ZRange; i++)
                {
                    m_data[z, i] = m_data[z + 1, i];
                }
            }
        }

        /// <summary>
        /// Same one-step shift on a jagged array: for q up to outerCount−2, Points[q] takes the
        /// entries of Points[q+1].
        /// </summary>
        private void ShiftPointsInReferenceArray(SurfacePoint[][] Points, int outerCount, int innerCount)
        {
            for (int q = 0; q < outerCount - 1; q++)
            {
                for (int p = 0; p < innerCount; p++)
                {
                    Points[q][p] = Points[q + 1][p];
                }
            }
        }

        internal override bool IsSmoothShadingSupportedForRendering()
        {
            return m_bSmoothShading;
        }

        internal override bool IsWireframeSupportedForRendering()
        {
            // True for the four wireframe types; dots types and SurfaceOnly return false.
            if (m_wireframeType == SurfaceWireframeType3D.Wireframe
                || m_wireframeType == SurfaceWireframeType3D.WireframePalettedByY
                || m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored
                || m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                return true;
            }
            return false;
        }

        internal override bool IsSourcePointsColoredLineNodeForRendering()
        {
            // Source-point colouring covers one wireframe type and one dots type.
            if (m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored
                || m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored)
            {
                return true;
            }
            return false;
        }

        internal override bool IsDotsForRendering()
        {
            // True for the four dots types.
            if (m_wireframeType == SurfaceWireframeType3D.Dots
                || m_wireframeType == SurfaceWireframeType3D.DotsPalettedByY
                || m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored
                || m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue)
            {
                return true;
            }
            return false;
        }

        internal override bool IsContourLinesColoredByZones()
        {
            // Zone types colour the surface in bands rather than drawing contour lines.
            return (m_contourLineType == ContourLineType3D.FastColorZones
                || m_contourLineType == ContourLineType3D.FastPalettedZones);
        }

        internal override bool IsUsingContourLines()
        {
            // Only the four line types count here. The zone types are excluded, so they don't
            // block the insert methods.
            return (m_contourLineType == ContourLineType3D.ColorLineByY
                || m_contourLineType == ContourLineType3D.PalettedLineByY
                || m_contourLineType == ContourLineType3D.ColorLineByValue
                || m_contourLineType == ContourLineType3D.PalettedLineByValue);
        }

        internal override bool IsLineRenderTypePolygonBased()
        {
            // Only the ByY line types are polygon based; the ByValue line types are not.
            return (m_contourLineType == ContourLineType3D.ColorLineByY
                || m_contourLineType == ContourLineType3D.PalettedLineByY);
        }

        internal override bool IsContourLinesColoredByPaletted()
        {
            // Paletted colouring covers one zone type and two line types.
            return (m_contourLineType == ContourLineType3D.FastPalettedZones
                || m_contourLineType == ContourLineType3D.PalettedLineByY
                || m_contourLineType == ContourLineType3D.PalettedLineByValue);
        }

        internal override void Validate()
        {
            // After an insert, X/Z are rewritten from the ranges before base validation. The flag
            // is then cleared because the stored coordinates match the ranges again.
            if (m_bColumnOrRowInserted)
            {
                UpdatePoints();
            }
            m_bColumnOrRowInserted = false;
            base.Validate();
        }

        internal void UpdatePoints()
        {
            // Sizes are taken from the array itself; a null array gives 0 so the loops are
            // skipped. Y is never written here.
            int iXsize = 0;
            int jZsize = 0;
            if (m_data != null)
            {
                iXsize = m_data.GetLength(0);
                jZsize = m_data.GetLength(1); 
            }
            m_bMinMaxCalculated = false;
            for (int j = 0; j < jZsize; j++)
            {
                for (int i = 0; i < iXsize; i++)
                {
                    if (iXsize > 1)
                    {
                        // Spacing is even. XMin 0, XMax 100 and 5 columns give X = 0, 25, 50, 75,
                        // 100. A single column gets XMin, which avoids dividing by zero.
                        m_data[i, j].X = m_dXMin + i * (m_dXMax - m_dXMin) / (iXsize - 1);
                    }
                    else
                    {
                        m_data[i, j].X = m_dXMin;
                    }
                    if (jZsize > 1)
                    {
                        m_data[i, j].Z = m_dZMin + j * (m_dZMax - m_dZMin) / (jZsize - 1);
                    }
                    else
                    {
                        m_data[i, j].Z = m_dZMin;
                    }
                }
            }
        }

        /// <summary>
        /// Create new data array. Current data is freed.
        /// </summary>
        /// <param name="sizeX">X axis surface mush point amount.</param>
        /// <param name="sizeZ">Z axis surface mush point amount.</param>
        public override void CreateNewDataArray(int sizeX, int sizeZ)
        {
            // The base creates the array, then X/Z are filled from the current ranges.
            base.CreateNewDataArray(sizeX, sizeZ);
            UpdatePoints();
        }

        /// <summary>
        /// Get minimum and maximum values of the series.
        /// </summary>
        /// <param name="pMin">Minimum XY values return variable.</param>
        /// <param name="pMax">Maximum XY values return variable.</param>
        /// <returns>True upon success.</returns>
        public override bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)
        {
            pMin = new PointDouble3D();
            pMax = new PointDouble3D();
            if (m_data != null)
            {
                // X and Z extremes are the configured ranges rather than scanned values; Y is
                // scanned over m_iSizeX × m_iSizeZ.
                pMin.X = m_dXMin;
                pMin.Z = m_dZMin;
                pMax.X = m_dXMax;
                pMax.Z = m_dZMax;
                // Any real point replaces these start values. A zero-size grid still returns true,
                // with min Y double.MaxValue and max Y double.MinValue.
                double dMinimum = double.MaxValue;
                double dMaximum = double.MinValue;
                double tempDouble = 0;
                for (int i = 0; i < m_iSizeX; i++)
                {
                    for (int j = 0; j < m_iSizeZ; j++)
                    {
                        tempDouble = m_data[i, j].Y;
                        if (tempDouble < dMinimum)
                            dMinimum = tempDouble;
                        if (dMaximum < tempDouble)
                            dMaximum = tempDouble;
                    }
                }
                pMin.Y = dMinimum;
                pMax.Y = dMaximum;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get title text.
        /// </summary>
        internal override string GetTitleText()
        {
            // A missing title object yields an empty string.
            if (m_title == null)
            {
                return "";
            }
            return m_title.m_strTitleText;
        }

        internal override void GetDataForColouringSurface(
            int iXindex, int iZindex,
            out double dX1, out double dY1, out double dZ1,
            out double dX2, out double dY2, out double dZ2,
            out double dX3, out double dY3, out double dZ3,
            out double dX4, out double dY4, out double dZ4,
            out double v1, out double v2, out double v3, out double v4)
        {
            // Reads one cell's corners, so iXindex and iZindex must be at most size−2. Outputs are
            // ordered 1=(i,j), 2=(i,j+1), 3=(i+1,j), 4=(i+1,j+1). The values v1..v4 follow p1..p4
            // instead, so v3 belongs to (i+1,j+1) and v4 to (i+1,j).
            SurfacePoint p1 = m_data[iXindex, iZindex];
            SurfacePoint p2 = m_data[iXindex, (iZindex + 1)];
            SurfacePoint p3 = m_data[(iXindex + 1), (iZindex + 1)];
            SurfacePoint p4 = m_data[(iXindex + 1), iZindex];

            v1 = p1.Value;
            v2 = p2.Value;
            v3 = p3.Value;
            v4 = p4.Value;

            // While the insert flag is set, stored X/Z of shifted points don't match the ranges,
            // so coordinates are computed. For example, XMin 0, XMax 100, m_iSizeX 5 and iXindex 1
            // give tx 25 and tx3 50.
            if (m_bColumnOrRowInserted)
            {
                double tx = m_dXMin + iXindex * (m_dXMax - m_dXMin) / (m_iSizeX - 1);
                double tz = m_dZMin + iZindex * (m_dZMax - m_dZMin) / (m_iSizeZ - 1);
                dX1 = tx;
                dY1 = p1.Y;
                dZ1 = tz;

                double tz2 = m_dZMin + (iZindex + 1) * (m_dZMax - m_dZMin) / (m_iSizeZ - 1);
                dX2 = tx;
                dY2 = p2.Y;
                dZ2 = tz2;

                double tx3 = m_dXMin + (iXindex + 1) * (m_dXMax - m_dXMin) / (m_iSizeX - 1);
                dX3 = tx3;
                dY3 = p4.Y;
                dZ3 = tz;

                dX4 = tx3;
                dY4 = p3.Y;
                dZ4 = tz2;
            }
            else
            {
                dX1 = p1.X;
                dY1 = p1.Y;
                dZ1 = p1.Z;
                dX2 = p2.X;
                dY2 = p2.Y;
                dZ2 = p2.Z;
                dX3 = p4.X;
                dY3 = p4.Y;
                dZ3 = p4.Z;
                dX4 = p3.X;
                dY4 = p3.Y;
                dZ4 = p3.Z;
            }
        }

        /// <summary>
        /// Return text string describing this series.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        private void OnRangeChanged()
        {
            // Without data, the ranges are only stored; CreateNewDataArray applies them later
            // through UpdatePoints.
            if (m_data != null)
            {
                UpdatePoints();
                m_bMustUploadSeriesGeometryToGL = true;
                Invalidate(this, this, Invalid.O2, "");
            }
        }
        #endregion
    }
}
