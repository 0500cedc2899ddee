// SurfaceSeries3DBase: the base of SurfaceGridSeries3D, SurfaceMeshSeries3D and WaterfallSeries3D, with the
// names that they and its callers (LanneRen.Surfaces3D's surface drawing, LightningChart.8/.Render, View3D, the legend
// box code) use.
using System;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.View3D;
using SharpDX;

namespace ElvaRo.WPF.Charting.Series3D
{
    /// <summary>
    /// Base class of the 3D surface series: the surface data, the fill, wireframe, lighting and
    /// contour settings they share, and the draw data that the chart draws them with.
    /// </summary>
    [Serializable()]
    [Description("Base class of the 3D surface series.")]
    public abstract class SurfaceSeries3DBase : SeriesBase3D
    {
        #region Fields

        /// <summary>
        /// Surface data, indexed [column (X), row (Z)]; m_iSizeX by m_iSizeZ.
        /// </summary>
        internal SurfacePoint[,] m_data;
        internal int m_iSizeX;
        internal int m_iSizeZ;
        internal SeriesTitle3D m_title;
        internal ValueRangePalette m_palette;
        internal LineStyle3D m_lineStyleWireframe;
        internal PointDoubleXYZ m_wireframeOffset;
        internal BitmapFill3D m_bitmapFill;
        internal SurfaceWireframeType3D m_wireframeType = SurfaceWireframeType3D.Wireframe;
        internal SurfaceFillStyle m_fillStyle = SurfaceFillStyle.PalettedByY;
        internal bool m_bDrawWireframeThrough;
        internal bool m_bSurfaceLightedFromTop = true;
        internal bool m_bSuppressLighting;
        internal bool m_bDisableZTest;
        internal bool m_bBackgroundMesh;
        internal double m_dColorSaturation = 80;
        internal double m_dContourLineWidth = 1;
        internal double m_dFastContourZoneRange = 5;
        internal double m_dFadeAway;
        internal int m_iLegendBoxPosition;

        #endregion

        #region Draw data (built by the subclasses, drawn by the chart)

        /// <summary>Surface mesh.</summary>
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData rbofg;
        /// <summary>Secondary surface mesh.</summary>
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData rbofn;
        /// <summary>Wireframe mesh.</summary>
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData rbofh;
        /// <summary>Cached static vertex buffers of the surface and of the wireframe.</summary>
        [NonSerialized]
        internal object rbofl;
        [NonSerialized]
        internal object rbofm;
        /// <summary>Type of the static surface draw data.</summary>
        [NonSerialized]
        internal DrawDataType3D rbofq;
        /// <summary>Fill colour handed to the mesh builder.</summary>
        [NonSerialized]
        internal ColorRD rbogb = ColorRD.White;
        /// <summary>Prebuilt static wireframe vertex buffer and its draw data type (the chart draws it when set).</summary>
        [NonSerialized]
        internal object rbofs;
        [NonSerialized]
        internal DrawDataType3D rboft;
        /// <summary>Contour line colour handed to the surface effect.</summary>
        [NonSerialized]
        internal ColorRD rbogc = ColorRD.Black;
        [NonSerialized]
        internal ColorRD rbnnx = ColorRD.Green;	// the tone colour (the chart's "SolidFillColor", LanneRen.Surfaces3D)
        /// <summary>Contour line meshes, the marker mesh drawn where contour lines cross and its world
        /// matrices per contour line; the chart draws them when set.</summary>
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData[] rbofi;
        [NonSerialized]
        internal object rbofj;
        [NonSerialized]
        internal Matrix[][] rbofk;
        /// <summary>Grid size the cached surface (rbofn) and its static index buffer (rbofm) were built for; the scrolling
        /// inserts reuse the index buffer only at this size.</summary>
        [NonSerialized]
        internal int m_iCacheSurfaceSizeX;
        [NonSerialized]
        internal int m_iCacheSurfaceSizeZ;

        /// <summary> The largest vertex count that one static surface buffer takes (16-bit index space). </summary>
        private const int MaxSurfaceVerticesForGPU = 65536;

        /// <summary>
        /// True when a surface of this size fits one static vertex buffer, so the GPU can shade it.
        /// </summary>
        internal static bool CheckSurfaceSizeForGPU(int sizeX, int sizeZ)
        {
            return (long)sizeX * sizeZ <= MaxSurfaceVerticesForGPU;
        }

        /// <summary>Maps the waterfall's IntensityFillStyle onto the surface fill styles; Paletted colours by Y.</summary>
        /// <summary>
        /// Refreshes the palette after the Y axis range changed and drops the contour lines built for the old range
        /// (rbofi and rbofk are the contour line meshes and their intersection matrices, rbmdm the rebuild flag);
        /// View3D.SeriesAndWorldCoords calls it by this name.
        /// </summary>
        internal void UpdateRangeYAxis()
        {
            if (m_palette != null)
                m_palette.rblhk();
            contourLineSetting_changed();
            rbmdm = true;
        }

        /// <summary>
        /// Drops the contour line meshes after a contour setting changed, so they are rebuilt.
        /// </summary>
        internal void contourLineSetting_changed()
        {
            if (rbofi != null)
            {
                foreach (ElvaRo.RenderingEngine.DrawData dd in rbofi)
                    if (dd != null) dd.Dispose();
                rbofi = null;
            }
            rbofk = null;
        }

        internal static SurfaceFillStyle rbogl(IntensityFillStyle fill)
        {
            switch (fill)
            {
                case IntensityFillStyle.FromSurfacePoints: return SurfaceFillStyle.FromSurfacePoints;
                case IntensityFillStyle.Toned: return SurfaceFillStyle.Toned;
                case IntensityFillStyle.Paletted: return SurfaceFillStyle.PalettedByY;
                default: return SurfaceFillStyle.None;
            }
        }

        /// <summary>The reverse mapping, for the waterfall's Fill getter.</summary>
        internal static IntensityFillStyle rbogl(SurfaceFillStyle fill)
        {
            switch (fill)
            {
                case SurfaceFillStyle.FromSurfacePoints: return IntensityFillStyle.FromSurfacePoints;
                case SurfaceFillStyle.Toned: return IntensityFillStyle.Toned;
                case SurfaceFillStyle.PalettedByY: return IntensityFillStyle.Paletted;
                default: return IntensityFillStyle.None;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">The View3D object that owns the series.</param>
        /// <param name="xAxis">The X axis to which to bind the series.</param>
        /// <param name="yAxis">The Y axis to which to bind the series.</param>
        /// <param name="zAxis">The Z axis to which to bind the series.</param>
        protected SurfaceSeries3DBase(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner, xAxis, yAxis, zAxis)
        {
            CreatePalette();
            CreateTitle();
            CreateWireframeOffset();
            m_lineStyleWireframe = new LineStyle3D(this);
        }

        /// <summary>
        /// Creates the value-range palette.
        /// </summary>
        protected virtual void CreatePalette()
        {
            if (m_palette != null)
            {
                m_palette.Dispose();
            }
            m_palette = new ValueRangePalette(this);
        }

        /// <summary>
        /// Creates the series title.
        /// </summary>
        protected virtual void CreateTitle()
        {
            if (m_title != null)
            {
                m_title.Dispose();
            }
            m_title = new SeriesTitle3D(this);
        }

        /// <summary>
        /// Creates the offset of the wireframe from the surface (none by default).
        /// </summary>
        protected virtual void CreateWireframeOffset()
        {
            m_wireframeOffset = new PointDoubleXYZ(this, 0, 0, 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_title != null)
                {
                    m_title.Dispose();
                }
                if (m_palette != null)
                {
                    m_palette.Dispose();
                }
                if (m_lineStyleWireframe != null)
                {
                    m_lineStyleWireframe.Dispose();
                }
                FreeDrawData();
            }
            m_data = null;
            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        /// <summary>
        /// A background mesh is drawn before the other surfaces.
        /// </summary>
        [Description("Draw the surface as a background mesh, before the other surfaces.")]
        [DefaultValue(false)]
        public bool BackgroundMesh
        {
            get { return m_bBackgroundMesh; }
            set
            {
                m_bBackgroundMesh = value;
                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// The axis whose range the surface's Y values lie on: the Y axis.
        /// </summary>
        [Browsable(false)]
        public Axis3DBase ValueAxis
        {
            get { return m_axisY; }
        }

        #endregion

        #region Data

        /// <summary>
        /// Clears the surface data.
        /// </summary>
        public override void Clear()
        {
            m_data = null;
            m_iSizeX = 0;
            m_iSizeZ = 0;
            FreeDrawData();
        }

        /// <summary>
        /// Creates a new data array of sizeX columns and sizeZ rows.
        /// </summary>
        public virtual void CreateNewDataArray(int sizeX, int sizeZ)
        {
            m_data = new SurfacePoint[sizeX, sizeZ];
            m_iSizeX = sizeX;
            m_iSizeZ = sizeZ;
            m_bMinMaxCalculated = false;
            FreeDrawData();
        }

        /// <summary>
        /// Spreads the X and Z of the data over the series' ranges and rebuilds the draw data.
        /// </summary>
        internal virtual void ApplyXZ()
        {
            m_bMinMaxCalculated = false;
            rbmdm = true;
        }

        /// <summary>
        /// Releases the draw data; it is built again (rbmkd) before the next draw.
        /// </summary>
        internal override void FreeDrawData()
        {
            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbofg);
            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbofn);
            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbofh);
            rbofl = null;
            rbofm = null;
            rbmdm = true;
        }

        /// <summary>
        /// Releases the static surface vertex/index buffers and the static wireframe vertex buffer;
        /// the engine frees them while the chart has one.
        /// </summary>
        internal void DisposeStaticBuffers(bool surfaceVertices, bool surfaceIndices, bool wireframeVertices)
        {
            ElvaRo.RenderingEngine.IRenderingEngine rd = m_Chart != null ? m_Chart.m_rd : null;
            if (surfaceVertices && rbofl != null)
            {
                if (rd != null) rd.DisposeVertexBuffer(ref rbofl);
                rbofl = null;
            }
            if (surfaceIndices && rbofm != null)
            {
                if (rd != null) rd.DisposeIndexBuffer(ref rbofm);
                rbofm = null;
            }
            if (wireframeVertices && rbofs != null)
            {
                if (rd != null) rd.DisposeVertexBuffer(ref rbofs);
                rbofs = null;
            }
        }

        /// <summary>
        /// Drops the draw data so the chart builds it again.
        /// </summary>
        internal void ResetDrawingData()
        {
            FreeDrawData();
        }

        /// <summary>
        /// Builds the surface fill (rbofg, with its cache rbofn and static buffers rbofl/rbofm/rbofq) and the
        /// wireframe (rbofh) from the data through the owning view's world coordinates; the chart calls it when
        /// rbmdm is set or the fill is missing (LanneRen.Surfaces3D). The waterfall builds its own.
        /// </summary>
        internal virtual void rbmkd()
        {
            DisposeStaticBuffers(true, true, true);
            View3D view = m_Parent as View3D;
            if (m_Chart == null || view == null || m_data == null || m_data.GetLength(0) < 2 || m_data.GetLength(1) < 2)
                return;
            if (m_axisX == null || m_axisY == null || m_axisZ == null)
                UpdateAxisReferences();
            // The grid spreads X and Z over its ranges first when they were left stale by a scroll.
            ApplyXZ();
            m_bMinMaxCalculated = false;

            int cols = m_data.GetLength(0);
            int rows = m_data.GetLength(1);
            m_iSizeX = cols;
            m_iSizeZ = rows;
            Vector3[][] coords = view.Convert2DSurfaceTo3DWorldCoords(m_data, this);
            int[] colors = new int[cols * rows];
            float[,] values = new float[cols, rows];
            for (int c = 0; c < cols; c++)
            {
                for (int r = 0; r < rows; r++)
                {
                    colors[r * cols + c] = ConversionExtensions.ToArgb(m_data[c, r].Color);
                    values[c, r] = (float)m_data[c, r].Value;
                }
            }
            IBitmapData image = m_bitmapFill != null ? m_bitmapFill.m_texture : null;
            int alpha = m_bitmapFill != null ? m_bitmapFill.m_iImageAlpha : 255;
            bool flipH = m_bitmapFill != null && m_bitmapFill.m_bMirrorHorizontal;
            bool flipV = m_bitmapFill != null && m_bitmapFill.m_bMirrorVertical;
            bool useGpu = CheckSurfaceSizeForGPU(cols, rows);
            m_Chart.m_rd.MakeSurfaceSeriesDrawData3D(ref rbofg, ref rbofn, (ElvaRo.RenderingEngine.RenderingEngineBase.SurfaceFillStyle)m_fillStyle,
                cols * rows, rbogb, image, alpha, flipH, flipV, cols, rows, ref coords, ref colors, null,
                (cols - 1) * (rows - 1) * 2, useGpu, ref m_iCacheSurfaceSizeX, ref m_iCacheSurfaceSizeZ, ref m_iSizeX, ref m_iSizeZ,
                m_bSurfaceLightedFromTop, m_axisZ.m_bReversed, m_bSuppressLighting, useGpu, needDataAdjustOnAxisChange(),
                ref rbofl, ref rbofm, ref rbofq, values);

            if (m_wireframeType != SurfaceWireframeType3D.None)
            {
                Vector3 offset = new Vector3((float)m_wireframeOffset.m_dX, (float)m_wireframeOffset.m_dY, (float)m_wireframeOffset.m_dZ);
                m_Chart.m_rd.MakeSurfaceSeriesWireFrameDrawData3D(cols, rows, ref rbofh, ref coords, ref colors,
                    (ElvaRo.RenderingDefinitions.LineOptimization)m_lineStyleWireframe.m_enumLineOptimization, m_lineStyleWireframe.m_color.ToArgb(),
                    (float)m_lineStyleWireframe.m_dWidth, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyleWireframe.m_enumPattern,
                    m_lineStyleWireframe.m_iPatternScale, offset, surepeHasWireframeDotSourcePointColored(),
                    m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue || m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue, values);
            }
            rbmdm = false;
        }

        #endregion

        #region Settings each surface type reports

        /// <summary>Data must be adjusted again when an axis changes (smooth shading).</summary>
        internal virtual bool needDataAdjustOnAxisChange() { return false; }
        /// <summary>A wireframe of lines is drawn.</summary>
        internal virtual bool surfaceHasWireframe() { return false; }
        /// <summary>The wireframe (lines or dots) takes the source points' colours.</summary>
        internal virtual bool surepeHasWireframeDotSourcePointColored() { return false; }
        /// <summary>A wireframe of dots is drawn.</summary>
        internal virtual bool surfaceHasWireframeDots() { return false; }
        /// <summary>Fast contour zones are drawn.</summary>
        internal virtual bool isContourLinesOn() { return false; }
        /// <summary>Contour lines (not fast zones) are drawn.</summary>
        internal virtual bool isContourLinesOnNonFast() { return false; }
        /// <summary>The contour lines follow Y (not Value).</summary>
        internal virtual bool isContourLinesNonFastColoredByY() { return false; }
        /// <summary>The contours take their colours from the palette.</summary>
        internal virtual bool usesPaletteForContourLinesNonFast() { return false; }

        /// <summary>
        /// Coordinates and values of the four corners of the cell at (column, row); each surface
        /// type supplies its own.
        /// </summary>
        internal virtual void findSurfacePointCoordinates(int column, int row,
            out double x, out double y, out double z,
            out double xDown, out double yDown, out double zDown,
            out double xRight, out double yRight, out double zRight,
            out double xDiagonal, out double yDiagonal, out double zDiagonal,
            out double valueLeft, out double valueDown, out double valueDiagonal, out double valueRight)
        {
            x = y = z = xDown = yDown = zDown = xRight = yRight = zRight = xDiagonal = yDiagonal = zDiagonal = 0;
            valueLeft = valueDown = valueDiagonal = valueRight = 0;
        }

        #endregion
    }
}
