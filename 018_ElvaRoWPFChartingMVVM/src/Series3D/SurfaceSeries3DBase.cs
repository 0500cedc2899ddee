// SurfaceSeries3DBase: the base of SurfaceGridSeries3D, SurfaceMeshSeries3D and WaterfallSeries3D, with the members
// that they and the chart (LanneRen.View3DRendering's surface drawing, LightningChart.Bars3DAndPie/.Render, View3D, the legend box code) use.
using System;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
    /// <summary>
    /// Base class of the 3D surface series: the surface data, the fill, wireframe, lighting and
    /// contour settings they share, and the draw data that the chart draws them with.
    /// </summary>
    [Serializable()]
    [Description("Base class of the 3D surface series.")]
    public abstract class SurfaceSeries3DBase : SeriesBase3D
    {
        // Read by View3D.SwitchesAndLists GetAll3DSeriesCollectionCached: false, so surfaces are drawn before the point-line series.
        internal bool m_Interpolate;
        internal ColorRD m_colorContourLine = ColorRD.Black;

        /// <summary>
        /// Surface data dependency property: SurfaceGridSeries3D and SurfaceMeshSeries3D set it to the
        /// data array after changing the array in place.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DataProperty = System.Windows.DependencyProperty.Register("Data", typeof(SurfacePoint[,]), typeof(SurfaceSeries3DBase), new System.Windows.PropertyMetadata(null));

        // ContourPaletteProperty and OnContourPaletteChanged (InvalidateSurfaceRenderObjects rebuilds with the flag
        // RefreshTargets.InvalidateViews): the chart's theme code (LanneRen.ThemeColors) sets the surfaces' palette through it.
        /// <summary> Contour palette dependency property. </summary>
        public static readonly System.Windows.DependencyProperty ContourPaletteProperty = System.Windows.DependencyProperty.Register("ContourPalette", typeof(ValueRangePalette), typeof(SurfaceSeries3DBase), new System.Windows.PropertyMetadata(null, OnContourPaletteChanged));

        internal static void OnContourPaletteChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SurfaceSeries3DBase series = (SurfaceSeries3DBase)d;
            ValueRangePalette palette = (ValueRangePalette)e.NewValue;
            if (series.m_palette == palette)
                return;
            if (series.m_palette != null)
                series.m_palette.Dispose();
            series.m_palette = palette;
            if (palette != null)
                palette.SetSubNodeOwners(series);
            series.InvalidateSurfaceRenderObjects();
            series.InvalidateChart(RefreshTargets.InvalidateViews, null);
        }
        #region Fields

        /// <summary>
        /// Surface data, indexed [column (X), row (Z)]; m_iSizeX by m_iSizeZ.
        /// </summary>
        internal SurfacePoint[,] m_data;
        internal int m_iSizeX;
        internal int m_iSizeZ;
        internal SeriesTitle3D m_title; // the surface title (the chart reads m_worldOffset)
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
        internal bool m_bGridRangeChanged;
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
        /// <summary>Fill colour of the Toned fill style (no property sets it).</summary>
        [NonSerialized]
        internal ColorRD m_toneColor = ColorRD.Green;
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
                ChildPropertyChanged(this, this, 0, "");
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
            m_bIsDrawDataDirty = true;
        }

        /// <summary>
        /// Releases the draw data; it is built again (RebuildDrawData) before the next draw.
        /// </summary>
        internal override void FreeDrawData()
        {
            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbofg);
            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbofn);
            ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rbofh);
            rbofl = null;
            rbofm = null;
            m_bIsDrawDataDirty = true;
        }

        /// <summary>
        /// Rescales the palette to the Y axis and frees the contour line draw data (View3D calls it).
        /// </summary>
        internal void InvalidateSurfaceRenderObjects()
        {
            if (m_palette != null)
                m_palette.rblhk();
            FreeContourLineDrawData();
        }

        /// <summary>
        /// Frees the contour line draw data; the contour line width and type callbacks call it.
        /// </summary>
        internal void FreeContourLineDrawData()
        {
            if (rbofi != null)
            {
                foreach (ElvaRo.RenderingEngine.DrawData dd in rbofi)
                    if (dd != null) dd.Dispose();
                rbofi = null;
            }
            rbofk = null;
            m_bIsDrawDataDirty = true;
        }

        /// <summary>
        /// Drops the draw data so the chart builds it again.
        /// </summary>
        internal void ResetDrawingData()
        {
            FreeDrawData();
        }

        /// <summary>
        /// Builds the draw data; the subclass that draws itself from buffers overrides it.
        /// </summary>
        internal virtual void RebuildDrawData()
        {
            m_bIsDrawDataDirty = false;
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
