/*
 * Defines a 3D surface series laid out as a regular grid: each point carries its own Y, while its
 * X and Z are spread evenly between configurable minimum and maximum values. Dependency properties
 * hold the styling and ranges, and each change callback copies the new value into a matching m_
 * field that the internal predicates and rendering paths read, then invalidates the chart.
 * SetRangesXZ and the range callbacks rewrite the X and Z of every point through RecalcXZValues.
 * The two scroll methods shift the grid by one column or row, write new Y values at the back, and
 * ask the rendering engine to update the existing draw data in place, leaving the X/Z rewrite to
 * RebuildDrawData.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.View3D;

namespace ElvaRo.WPF.BindableCharting.Series3D
{
    /// <summary>
    /// Surface grid series.
    /// </summary>
    [Serializable]
    [Description("Surface grid series.")]
    public class SurfaceGridSeries3D : SurfaceSeries3DBase
    {
        /// <summary>
        /// Surface grid insert back and scroll result listing.
        /// </summary>
        public enum SurfaceGridInsertResult
        {
            /// <summary>
            /// The scroll methods return this when every precondition passed and the redraw was
            /// requested.
            /// </summary>
            OK = 0,
            /// <summary>
            /// The scroll methods return this when there is no data grid, or when the owner is not
            /// a View3D or no chart is attached; in the second case the grid values have already
            /// been shifted.
            /// </summary>
            NoData = 1,
            /// <summary>
            /// The scroll methods return this when the contour line type is one of the per-line
            /// kinds accepted by IsRegularContourLines; the fast zone kinds do not block scrolling.
            /// </summary>
            ContourLinesInUse = 2,
            /// <summary>
            /// The scroll methods return this for any wireframe type other than None, including the
            /// dotted styles.
            /// </summary>
            WireframeInUse = 3
        }

        #region Fields

        /// <summary>
        /// Set by the scroll methods so that the next RebuildDrawData recomputes every point's X
        /// and Z from the ranges. While it is set, GetValuesFromDataAs3DRectangle computes corner
        /// X/Z from the ranges instead of reading the possibly stale stored values.
        /// </summary>
        [NonSerialized]
        internal bool m_bRecalcXZOnBuildDrawData;
        /// <summary>
        /// Backing values for the series ranges. The dependency property callbacks keep them equal
        /// to RangeMinX/RangeMaxX/RangeMinZ/RangeMaxZ, and the field initializers (0 and 100) match
        /// the registered property defaults.
        /// </summary>
        internal double m_dXMin;
        internal double m_dZMin;
        /// <summary>
        /// Reused output buffer for the new column or row converted to Y world coordinates; it is
        /// passed by ref so the axis conversion and the rendering engine can reuse or replace it
        /// between scroll calls.
        /// </summary>
        [NonSerialized]
        private float[] m_aCoordsWY;
        /// <summary>
        /// World Y coordinates of the whole grid, filled by the Y axis in InsertColumnBackAndScroll
        /// and passed by ref to the engine's surface update.
        /// </summary>
        [NonSerialized]
        private float[,] m_aSurfaceData;
        /// <summary>
        /// Mirrors ContourLineType; the Is...ContourLines predicates read this field rather than
        /// the dependency property.
        /// </summary>
        internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;
        internal double m_dXMax = 100.0;
        internal double m_dZMax = 100.0;
        /// <summary>
        /// Mirrors SmoothShading and is returned by IsSmoothShading; its initializer matches the
        /// registered default of true.
        /// </summary>
        internal bool m_bSmoothShading = true;

        #endregion Fields

        #region Public properties

        /// <summary>
        /// Surface side which is being lit.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets surface side which is being lit. This is a dependency property.")]
        public LightedSurfaceSide LightedSurface
        {
            get
            {
                return (LightedSurfaceSide) GetValue(LightedSurfaceProperty);
            }
            set
            {
                SetValue(LightedSurfaceProperty, value);
            }
        }

        /// <summary>
        /// Contour line thickness.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets contour line width. This is a dependency property.")]
        public double ContourLineWidth
        {
            get
            {
                return (double)GetValue(ContourLineWidthProperty);
            }
            set
            {
                SetValue(ContourLineWidthProperty, value);
            }
        }

        /// <summary>
        /// Type of the contour line visuals.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets contour line type. This is a dependency property.")]
        public ContourLineType3D ContourLineType
        {
            get
            {
                return (ContourLineType3D)GetValue(ContourLineTypeProperty);
            }
            set
            {
                SetValue(ContourLineTypeProperty, value);
            }
        }

        /// <summary>
        /// If enabled, draws wireframe through the carpet.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if draws wireframe through the filled surface. This is a dependency property.")]
        public bool DrawWireframeThrough
        {
            get
            {
                return (bool)GetValue(DrawWireframeThroughProperty);
            }
            set
            {
                SetValue(DrawWireframeThroughProperty, value);
            }
        }

        /// <summary>
        /// Surface fill.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets surface fill. This is a dependency property.")]
        public SurfaceFillStyle Fill
        {
            get
            {
                return (SurfaceFillStyle)GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }

        /// <summary>
        /// Surface bitmap fill overrides the 'Fill'.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets surface Bitmap fill style fill. This is a dependency property.")]
        public BitmapFill3D BitmapFill
        {
            get
            {
                return (BitmapFill3D)GetValue(BitmapFillProperty);
            }
            set
            {
                SetValue(BitmapFillProperty, value);
            }
        }

        /// <summary>
        /// X range max value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets maximum X range value. This is a dependency property.")]
        public double RangeMaxX
        {
            get
            {
                return (double)GetValue(RangeMaxXProperty);
            }
            set
            {
                SetValue(RangeMaxXProperty, value);
            }
        }

        /// <summary>
        /// X range min value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets minimum X range value. This is a dependency property.")]
        public double RangeMinX
        {
            get
            {
                return (double)GetValue(RangeMinXProperty);
            }
            set
            {
                SetValue(RangeMinXProperty, value);
            }
        }

        /// <summary>
        /// Z range max value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets maximum Z range value. This is a dependency property.")]
        public double RangeMaxZ
        {
            get
            {
                return (double)GetValue(RangeMaxZProperty);
            }
            set
            {
                SetValue(RangeMaxZProperty, value);
            }
        }

        /// <summary>
        /// Z range min value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets minimum Z range value. This is a dependency property.")]
        public double RangeMinZ
        {
            get
            {
                return (double)GetValue(RangeMinZProperty);
            }
            set
            {
                SetValue(RangeMinZProperty, value);
            }
        }

        /// <summary>
        /// Wireframe type.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets wireframe type. This is a dependency property.")]
        public SurfaceWireframeType3D WireframeType
        {
            get
            {
                return (SurfaceWireframeType3D)GetValue(WireframeTypeProperty);
            }
            set
            {
                SetValue(WireframeTypeProperty, value);
            }
        }

        /// <summary>
        /// Smooth shading.
        /// If not smooth, the surface is drawn with sharp triangles.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets smooth shading. If not smooth, the surface is drawn with sharp triangles. This is a dependency property.")]
        public bool SmoothShading
        {
            get { return (bool)GetValue(SmoothShadingProperty); }
            set { SetValue(SmoothShadingProperty, value); }
        }

        #endregion Public properties

        #region Plumbing

        /// <summary>
        /// Freezable cloning calls this to obtain a blank instance of the concrete type before the
        /// property values are copied onto it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new SurfaceGridSeries3D();
        }

        #endregion Plumbing

        #region Dependency properties

        /// <summary>
        /// Each registration pairs a default with a static change callback. The callback casts the
        /// sender to this type, returns early when the new value already equals the backing m_
        /// field, and otherwise stores it and triggers the refresh that property needs.
        /// </summary>
        public static readonly DependencyProperty LightedSurfaceProperty =
            DependencyProperty.Register("LightedSurface", typeof(LightedSurfaceSide), typeof(SurfaceGridSeries3D),
            new PropertyMetadata(LightedSurfaceSide.Top, LightedSurfaceChanged));

        public static readonly DependencyProperty ContourLineWidthProperty =
            DependencyProperty.Register("ContourLineWidth", typeof(double), typeof(SurfaceGridSeries3D),
            new PropertyMetadata(1.0, ContourLineWidthChanged));

        public static readonly DependencyProperty ContourLineTypeProperty =
            DependencyProperty.Register("ContourLineType", typeof(ContourLineType3D), typeof(SurfaceGridSeries3D),
            new PropertyMetadata(ContourLineType3D.FastColorZones, ContourLineTypeChanged));

        public static readonly DependencyProperty DrawWireframeThroughProperty =
            DependencyProperty.Register("DrawWireframeThrough", typeof(bool), typeof(SurfaceGridSeries3D),
            new PropertyMetadata(false, DrawWireframeThroughChanged));

        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(SurfaceFillStyle), typeof(SurfaceGridSeries3D),
            new PropertyMetadata(SurfaceFillStyle.PalettedByY, FillChanged));

        /// <summary>
        /// Defaults to null; Construct then pushes the base class's m_bitmapFill into this property
        /// so that the property and the field start out equal.
        /// </summary>
        public static readonly DependencyProperty BitmapFillProperty =
            DependencyProperty.Register("BitmapFill", typeof(BitmapFill3D), typeof(SurfaceGridSeries3D),
            new PropertyMetadata(null, BitmapFillChanged));

        /// <summary>
        /// Defaults of 0 to 100 on both X and Z match the m_dXMin/m_dXMax/m_dZMin/m_dZMax
        /// initializers, so an untouched series needs no resync.
        /// </summary>
        public static readonly DependencyProperty RangeMaxXProperty =
            DependencyProperty.Register("RangeMaxX", typeof(double), typeof(SurfaceGridSeries3D),
            new PropertyMetadata(100.0, RangeMaxXChanged));

        public static readonly DependencyProperty RangeMinXProperty =
            DependencyProperty.Register("RangeMinX", typeof(double), typeof(SurfaceGridSeries3D),
            new PropertyMetadata(0.0, RangeMinXChanged));

        public static readonly DependencyProperty RangeMaxZProperty =
            DependencyProperty.Register("RangeMaxZ", typeof(double), typeof(SurfaceGridSeries3D),
            new PropertyMetadata(100.0, RangeMaxZChanged));

        public static readonly DependencyProperty RangeMinZProperty =
            DependencyProperty.Register("RangeMinZ", typeof(double), typeof(SurfaceGridSeries3D),
            new PropertyMetadata(0.0, RangeMinZChanged));

        public static readonly DependencyProperty WireframeTypeProperty =
            DependencyProperty.Register("WireframeType", typeof(SurfaceWireframeType3D), typeof(SurfaceGridSeries3D),
            new PropertyMetadata(SurfaceWireframeType3D.Wireframe, WireframeTypeChanged));

        public static readonly DependencyProperty SmoothShadingProperty =
            DependencyProperty.Register("SmoothShading", typeof(bool), typeof(SurfaceGridSeries3D),
            new PropertyMetadata(true, SmoothShadingChanged));

        #endregion Dependency properties

        #region Construction and destruction

        /// <summary>
        /// Passes no owner view and binds all three axes to the primary axes; the owner is expected
        /// to be assigned later.
        /// </summary>
        public SurfaceGridSeries3D() : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
            Construct();
        }

        public SurfaceGridSeries3D(ElvaRo.WPF.BindableCharting.Views.View3D.View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) :
        base(owner, xAxis, yAxis, zAxis)
        {
            Construct();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// The title text is written to the field first and then pushed into the title's Text
        /// property, so that code reading either one sees "Surface grid".
        /// </summary>
        private void Construct()
        {
            m_title.m_strTitleText = "Surface grid";
            SetCurrentValue(BitmapFillProperty, m_bitmapFill);
            m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
        }

        #endregion Construction and destruction

        #region Source data setting

        /// <summary>
        /// Stores the fill and hands it this series as owner of its sub-nodes; a null value just
        /// clears the fill. The only caller is BitmapFillChanged.
        /// </summary>
        private void SetBitmapFill(BitmapFill3D value)
        {
            m_bitmapFill = value;
            if (m_bitmapFill != null)
            {
                m_bitmapFill.SetSubNodeOwners(this);
            }
        }

        /// <summary>
        /// Sets series X and Z maximum and minimum values.
        /// </summary>
        /// <param name="minX">Minimum X</param>
        /// <param name="maxX">Maximum X</param>
        /// <param name="minZ">Minimum Z</param>
        /// <param name="maxZ">Maximum Z</param>
        public void SetRangesXZ(double minX, double maxX, double minZ, double maxZ)
        {
            // Swaps reversed bounds so that a call such as (10, 0, 5, 5) stores X from 0 to 10; an
            // equal pair such as Z 5..5 is kept and collapses every row onto Z = 5.
            if (minX > maxX)
            {
                double dTemp = maxX;
                maxX = minX;
                minX = dTemp;
            }
            // The fields are written before SetCurrentValue below, so the range change callbacks
            // find equal values and return early. This avoids four separate RecalcXZValues passes;
            // the single explicit call after them rewrites the grid once.
            m_dXMin = minX;
            m_dXMax = maxX;
            if (minZ > maxZ)
            {
                double dTemp = maxZ;
                maxZ = minZ;
                minZ = dTemp;
            }
            m_dZMin = minZ;
            m_dZMax = maxZ;
            SetCurrentValue(RangeMinXProperty, m_dXMin);
            SetCurrentValue(RangeMaxXProperty, m_dXMax);
            SetCurrentValue(RangeMinZProperty, m_dZMin);
            SetCurrentValue(RangeMaxZProperty, m_dZMax);
            RecalcXZValues();
            // Marks the draw data dirty and notifies the chart with DrawDataRebuilding so the
            // surface geometry is rebuilt from the new X/Z values.
            m_bIsDrawDataDirty = true;
            ChildPropertyChanged(this, this, RefreshEventType.DrawDataRebuilding, "");
        }

        #endregion Source data setting

        #region Data scrolling

        /// <summary>
        /// Inserts a new data column at the back end of the surface grid series and scrolls the surface grid
        /// series in X direction.
        /// </summary>
        /// <param name="columnValuesY">The new column of values, Y-coordinates</param>
        /// <param name="newSeriesXMin">The new minimum X value of the series.</param>
        /// <param name="newSeriesXMax">The new maximum X value of the series.</param>
        /// <param name="newXAxisMin">The new minimum X value of the X axis.</param>
        /// <param name="newXAxisMax">The new maximum X value of the X axis.</param>
        /// <returns>The result of the call</returns>
        public SurfaceGridInsertResult InsertColumnBackAndScroll(double[] columnValuesY, double newSeriesXMin, double newSeriesXMax, double newXAxisMin, double newXAxisMax)
        {
            // Lighting attributes need both smooth shading and a grid size that
            // CheckSurfaceSizeForGPU accepts. The index buffer counts as already valid only when a
            // cached surface exists at the current grid size, a static index buffer exists, and
            // lighting attributes are on.
            bool bLightingAttributes = IsSmoothShading() && CheckSurfaceSizeForGPU(m_iSizeX, m_iSizeZ);
            bool bParamsVertexBuffer = bLightingAttributes;
            bool bParamsIndexBuffer = m_ddSurfaceCache != null && m_iCacheSurfaceSizeX == m_iSizeX && m_iCacheSurfaceSizeZ == m_iSizeZ && m_ibStaticSurface != null && bLightingAttributes;
            // Guards run in a fixed order: missing data, then any wireframe, then regular contour
            // lines. Each returns before anything is modified.
            if (m_data == null)
            {
                return SurfaceGridInsertResult.NoData;
            }
            if (m_wireframeType != SurfaceWireframeType3D.None)
            {
                return SurfaceGridInsertResult.WireframeInUse;
            }
            if (IsRegularContourLines())
            {
                return SurfaceGridInsertResult.ContourLinesInUse;
            }
            // Resolves the axes from the owner when any of them is missing, since the axis ranges
            // are written right below.
            if (m_xAxis == null || m_yAxis == null || m_zAxis == null)
            {
                UpdateAxesFromOwner();
            }
            // Update X axis range
            m_xAxis.m_dMinimum = newXAxisMin;
            m_xAxis.m_dMaximum = newXAxisMax;
            // Update series X range
            m_dXMin = newSeriesXMin;
            // The series range fields are set before SetCurrentValue, so RangeMinXChanged and
            // RangeMaxXChanged return early and skip RecalcXZValues; the X rewrite is deferred
            // through m_bRecalcXZOnBuildDrawData instead.
            m_dXMax = newSeriesXMax;
            SetCurrentValue(RangeMinXProperty, m_dXMin);
            SetCurrentValue(RangeMaxXProperty, m_dXMax);
            m_xAxis.FreeDrawData();
            int iColCount = m_iSizeX;
            int iRowCount = m_iSizeZ;
            // At most one value per row is used; for example, with 50 rows a 60-value column is
            // cut to 50. With 30 values, rows 30 to 49 of the last column keep the Y they already
            // had.
            int iNewCols = columnValuesY.Length;
            if (iRowCount < iNewCols)
                iNewCols = iRowCount;

            if (m_data != null)
            {
                // The grid is indexed as m_data[column][row]. For each row, columns 1..n-1 move
                // one step toward the front, so column 0 is dropped and the last column is left in
                // place until it is overwritten with the new Y.
                for (int i = 0; i < iRowCount; i++)
                {
                    // Scroll all values one column towards front
                    for (int j = 0; j < iColCount - 1; j++)
                    {
                        m_data[j][i] = m_data[j + 1][i];
                    }
                    // Insert the new column to the back, if enough new values given
                    if (i < iNewCols)
                    {
                        m_data[iColCount - 1][i].Y = columnValuesY[i];
                    }
                }
                // Only Y moves with the shift; X and Z are recalculated later from the new series
                // range when draw data is rebuilt.
                m_bRecalcXZOnBuildDrawData = true;
                SetCurrentValue(DataProperty, m_data);
            }
            // Scrolling the geometry needs the owner view's height for the world coordinate
            // conversion and the chart's rendering engine.
            View3D v = m_owner as View3D;
            if (v == null || m_chart == null)
            {
                return SurfaceGridInsertResult.NoData;
            }
            // Call for rendering engine to handle scrolling
            DrawData dd = null;
            if (m_ddSurface != null)
            {
                dd = m_ddSurface;
            }
            else if (m_ddSurfaceCache != null)
            {
                dd = m_ddSurfaceCache;
            }
            if (dd != null)
            {
                // Converts both the new column and the whole grid into Y world coordinates scaled
                // to the view height; the engine takes the converted arrays, not the raw values.
                m_yAxis.ValuesToCoordsW(columnValuesY, v.m_dimensions.m_dHeight, ref m_aCoordsWY);
                m_yAxis.ValuesToCoordsW(m_data, v.m_dimensions.m_dHeight, ref m_aSurfaceData);
                // The lit-side flag is inverted before it goes to the engine, and inverted again
                // for a reversed Z axis. For example, LightedSurface Top gives
                // m_bPrimarySurfaceSideLit true, which is passed as false, or as true when Z is
                // reversed.
                bool bPrimarySideLit = !m_bPrimarySurfaceSideLit;
                if (m_zAxis.m_bReversed)
                {
                    bPrimarySideLit = !bPrimarySideLit;
                }
                m_staticSurfaceDrawDataType = DrawDataType3D.TriangleListPrimitives;
                // The engine receives the current draw data, both surface slots, the static
                // buffers and the draw data type by ref, so it may replace any of them.
                m_chart.m_rd.UpdateSurfaceGridSeries3DDrawData(ref dd, ref m_ddSurface, ref m_ddSurfaceCache, ref m_vbStaticSurface,
                                             ref m_ibStaticSurface, ref m_aCoordsWY, ref m_staticSurfaceDrawDataType,
                                             ref m_aSurfaceData, m_iSizeX, m_iSizeZ, iNewCols, m_bSuppressLighting, bPrimarySideLit, bLightingAttributes, bParamsIndexBuffer);
                // Writes the possibly replaced draw data back into whichever slot is non-null
                // after the engine call, and into the cache otherwise.
                if (m_ddSurface != null)
                {
                    m_ddSurface = dd;
                }
                else
                {
                    m_ddSurfaceCache = dd;
                }
            }
            // The draw data was updated in place, so it is marked clean to keep DrawChart from
            // doing a full rebuild that would undo the incremental update.
            m_bIsDrawDataDirty = false;
            m_chart.DrawChart();
            return SurfaceGridInsertResult.OK;
        }

        /// <summary>
        /// Inserts a new data row at the back end of the surface grid series and scrolls the surface grid
        /// series in Z direction.
        /// </summary>
        /// <param name="rowValuesY">The new row of values, Y-coordinates</param>
        /// <param name="newSeriesZMin">The new minimum Z value of the series.</param>
        /// <param name="newSeriesZMax">The new maximum Z value of the series.</param>
        /// <param name="newZAxisMin">The new minimum Z value of the Z axis.</param>
        /// <param name="newZAxisMax">The new maximum Z value of the Z axis.</param>
        /// <returns>The result of the call</returns>
        public SurfaceGridInsertResult InsertRowBackAndScroll(double[] rowValuesY, double newSeriesZMin, double newSeriesZMax, double newZAxisMin, double newZAxisMax)
        {
            // Same lighting and index buffer checks as the column version; bParamsIndexBuffer
            // decides below whether the stored index buffer is rebuilt.
            bool bLightingAttributes = IsSmoothShading() && CheckSurfaceSizeForGPU(m_iSizeX, m_iSizeZ);
            bool bParamsVertexBuffer = bLightingAttributes;
            bool bParamsIndexBuffer = m_ddSurfaceCache != null && m_iCacheSurfaceSizeX == m_iSizeX && m_iCacheSurfaceSizeZ == m_iSizeZ && m_ibStaticSurface != null && bLightingAttributes;
            if (m_data == null)
            {
                return SurfaceGridInsertResult.NoData;
            }
            if (m_wireframeType != SurfaceWireframeType3D.None)
            {
                return SurfaceGridInsertResult.WireframeInUse;
            }
            if (IsRegularContourLines())
            {
                return SurfaceGridInsertResult.ContourLinesInUse;
            }
            if (m_xAxis == null || m_yAxis == null || m_zAxis == null)
            {
                UpdateAxesFromOwner();
            }
            // Update Z axis range
            m_zAxis.m_dMinimum = newZAxisMin;
            m_zAxis.m_dMaximum = newZAxisMax;
            // Update series Z range
            m_dZMin = newSeriesZMin;
            m_dZMax = newSeriesZMax;
            m_zAxis.SetCurrentValue(AxisBase.MinimumProperty, m_zAxis.m_dMinimum);
            m_zAxis.SetCurrentValue(AxisBase.MaximumProperty, m_zAxis.m_dMaximum);
            SetCurrentValue(RangeMinZProperty, m_dZMin);
            SetCurrentValue(RangeMaxZProperty, m_dZMax);
            m_zAxis.FreeDrawData();
            int iColCount = m_iSizeX;
            int iRowCount = m_iSizeZ;
            // At most one value per column is used; extra values are ignored, and columns past the
            // end of a short array keep the Y already in their last row.
            int iNewRows = rowValuesY.Length;
            if (iColCount < iNewRows)
                iNewRows = iColCount;

            if (m_data != null)
            {
                // For each column, rows 1..n-1 move one step toward the front, so row 0 is dropped
                // and the last row is overwritten with the new value.
                for (int i = 0; i < iColCount; i++)
                {
                    // Scroll all values one row towards front
                    for (int j = 0; j < iRowCount - 1; j++)
                    {
                        m_data[i][j] = m_data[i][j + 1];
                    }
                    // Insert the new row to the back, if enough new values given
                    if (i < iNewRows)
                    {
                        m_data[i][iRowCount - 1].Y = rowValuesY[i];
                    }
                }
                m_bRecalcXZOnBuildDrawData = true;
                // Clears the cached min/max flag because the Y values have changed.
                m_bMinMaxCalculated = false;
                SetCurrentValue(DataProperty, m_data);
            }
            View3D v = m_owner as View3D;
            // Also requires a rendering engine, because the engine is called directly below.
            if (v == null || m_chart == null || m_chart.m_rd == null)
            {
                return SurfaceGridInsertResult.NoData;
            }
            IRenderingEngine re = m_chart.m_rd;
            // Call for rendering engine to handle scrolling
            DrawData dd = null;
            if (m_ddSurface != null)
            {
                dd = m_ddSurface;
            }
            else if (m_ddSurfaceCache != null)
            {
                dd = m_ddSurfaceCache;
            }
            if (dd != null)
            {
                bool bPrimarySideLit = !m_bPrimarySurfaceSideLit;
                if (m_zAxis.m_bReversed)
                {
                    bPrimarySideLit = !bPrimarySideLit;
                }
                // The engine is called only when the draw data holds vertices with normals;
                // otherwise dd is just written back and the chart redrawn.
                if (re.DrawData3DContainsPrimitiveVerticesWithNormals(dd))
                {
                    m_yAxis.ValuesToCoordsW(rowValuesY, v.m_dimensions.m_dHeight, ref m_aCoordsWY);
                    if (re.IsDrawData3DIndexed(dd))
                    {
                        // Lighting data is requested when lighting attributes are on or when
                        // lighting is suppressed.
                        re.InsertRowBackAndScrollToSurfaceGrid3DIndexedDrawData(dd, iColCount, iRowCount, iNewRows, bLightingAttributes || m_bSuppressLighting, bPrimarySideLit, ref m_aCoordsWY);
                        if (m_ddSurface != null)
                        {
                            m_ddSurface = dd;
                        }
                        else if (m_ddSurfaceCache != null)
                        {
                            m_ddSurfaceCache = dd;
                        }
                        // With lighting attributes, the updated vertices (and the indices, unless
                        // bParamsIndexBuffer says the stored ones still fit) are copied into the
                        // static buffers. The matching draw data type is recorded, and the
                        // composite draw data is dropped, so the write-back below stores dd in the
                        // cache slot.
                        if (bLightingAttributes)
                        {
                            m_vbStaticSurface = m_chart.m_rd.StoreVertexBufferDataFrom3DVertices(m_vbStaticSurface, dd, false);
                            if (!bParamsIndexBuffer)
                            {
                                m_ibStaticSurface = m_chart.m_rd.StoreIndexBufferDataFromIndices(m_ibStaticSurface, dd, false);
                            }
                            if (re.Get3DDDType(dd) == DrawDataType3D.TexturedTriangleListPrimitives)
                            {
                                m_staticSurfaceDrawDataType = DrawDataType3D.TexturedTriangleListPrimitives;
                            }
                            else
                            {
                                m_staticSurfaceDrawDataType = DrawDataType3D.TriangleListPrimitives;
                            }
                            m_ddSurface = null; // Discards the composite draw data
                        }
                    }
                    else
                    {
                        // Triangle draw data needs the Y of the row next to the new back row.
                        // After the shift, row n-2 holds what used to be the last row; for
                        // example, with 10 rows iRowBase is 8.
                        int iRowBase = iRowCount - 2;
                        float[] aYValues = new float[iColCount];
                        for (int i = 0; i < iColCount; i++)
                        {
                            aYValues[i] = m_yAxis.ValueToCoordW(m_data[i][iRowBase].Y, v.m_dimensions.m_dHeight);
                        }
                        re.InsertRowBackAndScrollToSurfaceGrid3DTriangleDrawData(dd, iColCount, iRowCount, iNewRows, m_bSuppressLighting, bPrimarySideLit, iRowBase, aYValues, ref m_aCoordsWY);
                    }
                }
                // If the indexed lighting path cleared m_ddSurface, this branch stores dd as the
                // cache.
                if (m_ddSurface != null)
                {
                    m_ddSurface = dd;
                }
                else
                {
                    m_ddSurfaceCache = dd;
                }
            }
            // Marks the draw data clean after the in-place update, so DrawChart does not rebuild
            // it from scratch.
            m_bIsDrawDataDirty = false;
            m_chart.DrawChart();
            return SurfaceGridInsertResult.OK;
        }

        /// <summary>
        /// Scrolls the data in the array towards front by columns
        /// </summary>
        private void ScrollDataColumns(int iColCount, int iRowCount)
        {
            for (int i = 0; i < iColCount - 1; i++)
            {
                // Scroll all values one column towards front
                for (int j = 0; j < iRowCount; j++)
                {
                    m_data[i][j] = m_data[i + 1][j];
                }
            }
            SetCurrentValue(DataProperty, m_data);
        }

        /// <summary>
        /// Same column shift on a plain array given by the caller; the Data property is not
        /// updated.
        /// </summary>
        private void ScrollDataColumnsOrdinary(SurfacePoint[][] data, int iColCount, int iRowCount)
        {
            for (int i = 0; i < iColCount - 1; i++)
            {
                // Scroll all values one column towards front
                for (int j = 0; j < iRowCount; j++)
                {
                    data[i][j] = data[i + 1][j];
                }
            }
        }

        #endregion Data scrolling

        #region Internals

        internal override bool IsSmoothShading()
        {
            return m_bSmoothShading;
        }

        /// <summary>
        /// True for the four line wireframe kinds; the dotted kinds and None are excluded.
        /// </summary>
        internal override bool IsRegularWireframeStyle()
        {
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
        /// True when wireframe lines or dots take their color from each source point.
        /// </summary>
        internal override bool IsWireframeSourcePointColoring()
        {
            if (m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored ||
                m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored)
            {
                return true;
            }
            return false;
        }

        internal override bool IsDottedWireframeStyle()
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
        /// The fast zone kinds are the two ContourLineType3D values not accepted by
        /// IsRegularContourLines, which is why the scroll methods allow them.
        /// </summary>
        internal override bool IsFastContourZoneLines()
        {
            return m_contourLineType == ContourLineType3D.FastColorZones || m_contourLineType == ContourLineType3D.FastPalettedZones;
        }

        /// <summary>
        /// Per-line contour kinds, colored by Y or by value, with either a single color or a
        /// palette; any of these makes the scroll methods return ContourLinesInUse.
        /// </summary>
        internal override bool IsRegularContourLines()
        {
            return m_contourLineType == ContourLineType3D.ColorLineByY || m_contourLineType == ContourLineType3D.PalettedLineByY || m_contourLineType == ContourLineType3D.ColorLineByValue || m_contourLineType == ContourLineType3D.PalettedLineByValue;
        }

        internal override bool IsRegularContourLinesBasedOnY()
        {
            return m_contourLineType == ContourLineType3D.ColorLineByY || m_contourLineType == ContourLineType3D.PalettedLineByY;
        }

        /// <summary>
        /// Palette-based kinds across both families: the fast paletted zones and the two paletted
        /// line kinds.
        /// </summary>
        internal override bool IsPalettedContourLines()
        {
            return m_contourLineType == ContourLineType3D.FastPalettedZones || m_contourLineType == ContourLineType3D.PalettedLineByY || m_contourLineType == ContourLineType3D.PalettedLineByValue;
        }

        /// <summary>
        /// Applies the X/Z rewrite deferred by the scroll methods before the base class builds draw
        /// data, then clears the flag so later rebuilds skip it.
        /// </summary>
        internal override void RebuildDrawData()
        {
            if (m_bRecalcXZOnBuildDrawData)
            {
                RecalcXZValues();
            }
            m_bRecalcXZOnBuildDrawData = false;
            base.RebuildDrawData();
        }

        /// <summary>
        /// Spreads X by column and Z by row evenly across the ranges. For example, with X from 0 to
        /// 100 and 5 columns, the columns get X = 0, 25, 50, 75 and 100. A single column or row
        /// gets the minimum.
        /// </summary>
        internal void RecalcXZValues()
        {
            int iColCount = 0;
            int iRowCount = 0;
            // Sizes come from the first column. Empty or null data leaves both counts at zero, so
            // the loops are skipped but the min/max flag is still cleared and Data is still set.
            if (m_data != null && m_data.Count > 0)
            {
                iColCount = m_data.Count;
                iRowCount = m_data[0].Count;
            }
            m_bMinMaxCalculated = false;
            
            for (int i = 0; i < iRowCount; i++)
            {
                for (int j = 0; j < iColCount; j++)
                {
                    if (iColCount > 1)
                    {
                        m_data[j][i].X = m_dXMin + j * (m_dXMax - m_dXMin) / (iColCount - 1);
                    }
                    else
                    {
                        m_data[j][i].X = m_dXMin;
                    }
                    if (iRowCount > 1)
                    {
                        m_data[j][i].Z = m_dZMin + i * (m_dZMax - m_dZMin) / (iRowCount - 1);
                    }
                    else
                    {
                        m_data[j][i].Z = m_dZMin;
                    }
                }
            }
            SetCurrentValue(DataProperty, m_data);
        }

        /// <summary>
        /// X and Z bounds come from the series ranges, not the points, and Y is scanned over
        /// m_iSizeX by m_iSizeZ points. With zero sizes, min stays Double.MaxValue and max stays
        /// Double.MinValue. Null data returns false with both points zeroed.
        /// </summary>
        public override bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)
        {
            pMin = new PointDouble3D();
            pMax = new PointDouble3D();
            if (m_data != null)
            {
                pMin.X = m_dXMin;
                pMin.Z = m_dZMin;
                pMax.X = m_dXMax;
                pMax.Z = m_dZMax;
                double min = Double.MaxValue;
                double max = Double.MinValue;
                double Value = 0;
                for (int i = 0; i < m_iSizeX; i++)
                {
                    for (int j = 0; j < m_iSizeZ; j++)
                    {
                        Value = m_data[i][j].Y;
                        if (Value < min)
                        {
                            min = Value;
                        }
                        if (max < Value)
                        {
                            max = Value;
                        }
                    }
                }
                pMin.Y = min;
                pMax.Y = max;
                return true;
            }
            return false;
        }

        internal override string GetTitleText()
        {
            if (m_title == null)
            {
                return "";
            }
            return m_title.m_strTitleText;
        }

        /// <summary>
        /// Returns the four corners of the grid cell whose bottom-left corner is at (column, row).
        /// The other corners are (column, row+1), (column+1, row+1) and (column+1, row), so column
        /// and row must stay below the last index.
        /// </summary>
        internal override void GetValuesFromDataAs3DRectangle(Int32 column, Int32 row, 
            out Double bottomLeftX, out Double bottomLeftY, out Double bottomLeftZ, 
            out Double topLeftX, out Double topLeftY, out Double topLeftZ, 
            out Double bottomRightX, out Double bottomRightY, out Double bottomRightZ, 
            out Double topRightX, out Double topRightY, out Double topRightZ,
            out Double bottomLeftValue, out Double topLeftValue, 
            out Double topRightValue, out Double bottomRightValue)
        {
            SurfacePoint sp1, sp2, sp3, sp4;
            sp1 = m_data[column][row];
            sp2 = m_data[column][row + 1];
            sp3 = m_data[column + 1][row + 1];
            sp4 = m_data[column + 1][row];
            bottomLeftValue = sp1.Value;
            topLeftValue = sp2.Value;
            topRightValue = sp3.Value;
            bottomRightValue = sp4.Value;
            // After a scroll, the stored X/Z may not yet match the new ranges, so they are
            // computed the same way RecalcXZValues does. For example, X from 0 to 100 with 11
            // columns gives column 3 X = 30 and its right edge X = 40.
            if (m_bRecalcXZOnBuildDrawData)
            {
                double dX, dZ, dZ2, dX2;
                dX = m_dXMin + column * (m_dXMax - m_dXMin) / (m_iSizeX - 1);
                dZ = m_dZMin + row * (m_dZMax - m_dZMin) / (m_iSizeZ - 1);
                bottomLeftX = dX;
                bottomLeftY = (double)sp1.Y;
                bottomLeftZ = dZ;

                dZ2 = m_dZMin + (row + 1) * (m_dZMax - m_dZMin) / (m_iSizeZ - 1);
                topLeftX = dX;
                topLeftY = sp2.Y;
                topLeftZ = dZ2;

                dX2 = m_dXMin + (column + 1) * (m_dXMax - m_dXMin) / (m_iSizeX - 1);
                bottomRightX = dX2;
                bottomRightY = (double)sp4.Y;
                bottomRightZ = dZ;

                topRightX = dX2;
                topRightY = sp3.Y;
                topRightZ = dZ2;
            }
            else
            {
                bottomLeftX = sp1.X;
                bottomLeftY = sp1.Y;
                bottomLeftZ = sp1.Z;
                topLeftX = sp2.X;
                topLeftY = sp2.Y;
                topLeftZ = sp2.Z;
                bottomRightX = sp4.X;
                bottomRightY = sp4.Y;
                bottomRightZ = sp4.Z;
                topRightX = sp3.X;
                topRightY = sp3.Y;
                topRightZ = sp3.Z;
            }
        }

        /// <summary>
        /// Returns an empty string for every instance rather than the title text.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #endregion Internals

        #region Event handling

        internal static void LightedSurfaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D grid = (SurfaceGridSeries3D)d;
            // Only Top counts as the primary side; any other LightedSurfaceSide value sets the
            // flag false.
            bool bPrimarySideLit = (((LightedSurfaceSide)e.NewValue) == LightedSurfaceSide.Top);
            if (grid.m_bPrimarySurfaceSideLit == bPrimarySideLit)
            {
                return;
            }
            grid.m_bPrimarySurfaceSideLit = bPrimarySideLit;
            grid.InvalidateChart(RefreshEventType.DrawDataRebuilding);
        }

        internal static void ContourLineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D grid = (SurfaceGridSeries3D)d;
            double diameter = (double)e.NewValue;
            if (grid.m_dContourLineWidth == diameter)
            {
                return;
            }
            grid.m_dContourLineWidth = diameter;
            // Existing contour line visuals were built with the old width or type, so they are
            // freed before the chart is invalidated.
            grid.FreeContourLineDrawData();
            grid.InvalidateChart(RefreshEventType.DrawDataRebuilding);
        }

        internal static void ContourLineTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D grid = (SurfaceGridSeries3D)d;
            ContourLineType3D style = (ContourLineType3D)e.NewValue;
            if (grid.m_contourLineType == style)
            {
                return;
            }
            grid.m_contourLineType = style;
            grid.FreeContourLineDrawData();
            grid.InvalidateChart(RefreshEventType.RenderParametersChain);
        }

        internal static void DrawWireframeThroughChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D grid = (SurfaceGridSeries3D)d;
            bool wireThrough = (bool)e.NewValue;
            if (grid.m_bDrawWireframeThrough == wireThrough)
            {
                return;
            }
            grid.m_bDrawWireframeThrough = wireThrough;
            grid.InvalidateChart(RefreshEventType.DrawDataRebuilding);
        }

        internal static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D grid = (SurfaceGridSeries3D)d;
            SurfaceFillStyle style = (SurfaceFillStyle)e.NewValue;
            if (grid.m_fillStyle == style)
            {
                return;
            }
            grid.m_fillStyle = style;
            // A fill style or bitmap change only needs render parameters updated, not a geometry
            // rebuild.
            grid.InvalidateChart(RefreshEventType.RenderParameterSetting);
        }

        internal static void BitmapFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D grid = (SurfaceGridSeries3D)d;
            BitmapFill3D bitmapFill = (BitmapFill3D)e.NewValue;
            if (grid.m_bitmapFill == bitmapFill)
            {
                return;
            }
            grid.SetBitmapFill(bitmapFill);
            grid.InvalidateChart(RefreshEventType.RenderParameterSetting);
        }

        /// <summary>
        /// The range callbacks store one bound at a time and rewrite X/Z right away. Setting min
        /// and max separately therefore recalculates the grid twice, whereas SetRangesXZ does it
        /// once and swaps reversed bounds, which these callbacks do not.
        /// </summary>
        internal static void RangeMaxXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D grid = (SurfaceGridSeries3D)d;
            double rangeMaxX = (double)e.NewValue;
            if (grid.m_dXMax == rangeMaxX)
            {
                return;
            }
            grid.m_dXMax = rangeMaxX;
            grid.UpdateIfRangeChangedWPF();
        }

        internal static void RangeMinXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D grid = (SurfaceGridSeries3D)d;
            double rangeMinX = (double)e.NewValue;
            if (grid.m_dXMin == rangeMinX)
            {
                return;
            }
            grid.m_dXMin = rangeMinX;
            grid.UpdateIfRangeChangedWPF();
        }

        internal static void RangeMaxZChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D grid = (SurfaceGridSeries3D)d;
            double rangeMaxZ = (double)e.NewValue;
            if (grid.m_dZMax == rangeMaxZ)
            {
                return;
            }
            grid.m_dZMax = rangeMaxZ;
            grid.UpdateIfRangeChangedWPF();
        }

        internal static void RangeMinZChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D grid = (SurfaceGridSeries3D)d;
            double rangeMinZ = (double)e.NewValue;
            if (grid.m_dZMin == rangeMinZ)
            {
                return;
            }
            grid.m_dZMin = rangeMinZ;
            grid.UpdateIfRangeChangedWPF();
        }

        internal static void WireframeTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D grid = (SurfaceGridSeries3D)d;
            SurfaceWireframeType3D style = (SurfaceWireframeType3D)e.NewValue;
            if (grid.m_wireframeType == style)
            {
                return;
            }
            // The draw data is marked dirty as well, because switching wireframe style changes
            // what is built and not just how it is rendered.
            grid.m_wireframeType = style;
            grid.m_bIsDrawDataDirty = true;
            grid.InvalidateChart(RefreshEventType.RenderParametersChain);
        }

        internal static void SmoothShadingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D grid = (SurfaceGridSeries3D)d;
            bool smooth = (bool)e.NewValue;
            if (grid.m_bSmoothShading == smooth)
            {
                return;
            }
            grid.m_bSmoothShading = smooth;
            // Flags both a draw data rebuild and a render parameter chain update, since smoothness
            // affects the geometry and the lighting attributes.
            grid.InvalidateChart(RefreshEventType.DrawDataRebuilding | RefreshEventType.RenderParametersChain);
        }

        /// <summary>
        /// Does nothing without data; otherwise rewrites X/Z for the new range and requests a draw
        /// data rebuild.
        /// </summary>
        private void UpdateIfRangeChangedWPF()
        {
            if (m_data != null)
            {
                // Update also the coordinates of data points
                RecalcXZValues();
                m_bIsDrawDataDirty = true;
                InvalidateChart(RefreshEventType.DrawDataRebuilding);
            }
        }

        #endregion Event handling
    }
}
