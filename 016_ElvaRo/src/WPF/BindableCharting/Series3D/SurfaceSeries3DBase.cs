// SurfaceSeries3DBase: the hooks that its subclasses (SurfaceGridSeries3D, SurfaceMeshSeries3D, WaterfallSeries3D)
// and the chart's surface drawing (DrawSurfaceSeries3D, the wireframe and contour-line passes, legend and palette
// code) use.
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using SharpDX;

namespace ElvaRo.WPF.BindableCharting.Series3D
{
    /// <summary>
    /// Base class of the 3D surface series: the surface data, fill, wireframe and contour-line
    /// settings that they share, and the draw data that the chart draws them with.
    /// </summary>
    [Serializable]
    [Description("Base class of the 3D surface series.")]
    public abstract class SurfaceSeries3DBase : SeriesBase3D
    {
        #region Dependency properties
        /// <summary> Surface data dependency property. </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(SurfacePointMatrix), typeof(SurfaceSeries3DBase), new PropertyMetadata(null, OnDataChanged));
        /// <summary> Contour palette dependency property. </summary>
        public static readonly DependencyProperty ContourPaletteProperty = DependencyProperty.Register("ContourPalette", typeof(ValueRangePalette), typeof(SurfaceSeries3DBase), new PropertyMetadata(null, OnContourPaletteChanged));
        #endregion

        #region Fields
        /// <summary> Surface data, indexed [column][row]. </summary>
        internal SurfacePointMatrix m_data;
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
        internal bool m_bPrimarySurfaceSideLit = true;
        internal bool m_bSuppressLighting;
        internal bool m_bDisableZTest;
        internal double m_dColorSaturation = 80;
        internal double m_dContourLineWidth = 1;
        /// <summary> Far-edge fade in percent for the chart's surface drawing (LightningChart.MeshAndBars3D); 0 = no fade. </summary>
        internal double m_dFadeAway;
        /// <summary> Whether View3D draws this surface before or after the point-line series (View3D.Components's series order); no setter, so the default. </summary>
        internal SurfaceRenderingOrder m_renderingOrder = SurfaceRenderingOrder.BeforePointLineSeries;
        internal double m_dFastContourZoneRange = 5;
        [NonSerialized] internal ColorRD m_colorContourLine = ColorRD.Black;
        [NonSerialized] internal ColorRD m_toneColor = ColorRD.Green;
        [NonSerialized] internal ColorRD m_baseColor = ColorRD.White;

        [NonSerialized] internal DrawData m_ddSurface;
        [NonSerialized] internal DrawData m_ddSurfaceCache;
        [NonSerialized] internal DrawData m_ddWireframe;
        [NonSerialized] internal DrawData[] m_ddContourLines;
        [NonSerialized] internal object m_vbStaticSurface;
        [NonSerialized] internal object m_ibStaticSurface;
        [NonSerialized] internal object m_vbStaticWireframe;
        [NonSerialized] internal DrawDataType3D m_staticSurfaceDrawDataType;
        [NonSerialized] internal DrawDataType3D m_staticWireframeDrawDataType;
        [NonSerialized] internal int m_iCacheSurfaceSizeX;
        [NonSerialized] internal int m_iCacheSurfaceSizeZ;
        /// <summary> Marker mesh drawn where contour lines cross; its world matrices per contour line. </summary>
        [NonSerialized] internal object m_meshContourLineIntersectionPoint;
        [NonSerialized] internal Matrix[][] m_aWTMatricesForContourLineIntersectionPoints;

        /// <summary> The largest vertex count that one static surface buffer takes (16-bit index space). </summary>
        private const int MaxSurfaceVerticesForGPU = 65536;
        #endregion

        #region Construction
        /// <summary> Constructor. </summary>
        protected SurfaceSeries3DBase(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner, xAxis, yAxis, zAxis)
        {
            m_data = new SurfacePointMatrix();
            m_lineStyleWireframe = new LineStyle3D(this);
            CreatePalette();
            CreateTitle();
            CreateWireframeOffset();
        }

        /// <summary> Creates the palette; subclasses set its defaults. </summary>
        protected virtual void CreatePalette()
        {
            if (m_palette != null)
                m_palette.Dispose();
            m_palette = new ValueRangePalette(this);
            SetCurrentValue(ContourPaletteProperty, m_palette);
        }

        /// <summary> Creates the title; subclasses set its text. </summary>
        protected virtual void CreateTitle()
        {
            if (m_title != null)
                m_title.Dispose();
            m_title = new SeriesTitle3D(this);
        }

        /// <summary> Creates the offset that lifts the wireframe off the surface. </summary>
        protected virtual void CreateWireframeOffset()
        {
            if (m_wireframeOffset != null)
                m_wireframeOffset.Dispose();
            m_wireframeOffset = new PointDoubleXYZ(this, 0, 0, 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeDrawData();
                if (m_palette != null) m_palette.Dispose();
                if (m_title != null) m_title.Dispose();
                if (m_lineStyleWireframe != null) m_lineStyleWireframe.Dispose();
                if (m_wireframeOffset != null) m_wireframeOffset.Dispose();
                if (m_bitmapFill != null) m_bitmapFill.Dispose();
            }
            m_palette = null;
            m_title = null;
            m_lineStyleWireframe = null;
            m_wireframeOffset = null;
            m_bitmapFill = null;
            base.Dispose(disposing);
        }
        #endregion

        #region Settings that each surface type reports
        internal virtual bool IsSmoothShading() { return false; }
        internal virtual bool IsRegularWireframeStyle() { return false; }
        internal virtual bool IsWireframeSourcePointColoring() { return false; }
        internal virtual bool IsDottedWireframeStyle() { return false; }
        internal virtual bool IsFastContourZoneLines() { return false; }
        internal virtual bool IsRegularContourLines() { return false; }
        internal virtual bool IsRegularContourLinesBasedOnY() { return false; }
        internal virtual bool IsPalettedContourLines() { return false; }

        /// <summary>
        /// Corners and values of one surface cell; each surface type reads its own data.
        /// </summary>
        internal abstract void GetValuesFromDataAs3DRectangle(int column, int row,
            out double bottomLeftX, out double bottomLeftY, out double bottomLeftZ,
            out double topLeftX, out double topLeftY, out double topLeftZ,
            out double bottomRightX, out double bottomRightY, out double bottomRightZ,
            out double topRightX, out double topRightY, out double topRightZ,
            out double bottomLeftValue, out double topLeftValue,
            out double topRightValue, out double bottomRightValue);
        #endregion

        #region Helpers the subclasses call
        /// <summary>
        /// Maps the waterfall's IntensityFillStyle onto the surface fill styles; Paletted colours by Y.
        /// </summary>
        internal static SurfaceFillStyle GetSurfaceFillStyle(IntensityFillStyle fill)
        {
            switch (fill)
            {
                case IntensityFillStyle.FromSurfacePoints: return SurfaceFillStyle.FromSurfacePoints;
                case IntensityFillStyle.Toned: return SurfaceFillStyle.Toned;
                case IntensityFillStyle.Paletted: return SurfaceFillStyle.PalettedByY;
                default: return SurfaceFillStyle.None;
            }
        }

        /// <summary>
        /// True when a surface of this size fits one static vertex buffer, so the GPU can shade it.
        /// </summary>
        internal static bool CheckSurfaceSizeForGPU(int sizeX, int sizeZ)
        {
            return (long)sizeX * sizeZ <= MaxSurfaceVerticesForGPU;
        }

        /// <summary>
        /// Takes the axes that the bindings name from the owning 3D view.
        /// </summary>
        internal void UpdateAxesFromOwner()
        {
            View3D view = m_owner as View3D;
            if (view != null)
                SetSubNodeOwners(view);
        }

        /// <summary>
        /// Releases the static vertex and index buffers that the engine keeps for the surface.
        /// </summary>
        internal void DisposeStaticBuffers(bool surfaceVertices, bool surfaceIndices, bool wireframeVertices)
        {
            IRenderingEngine rd = m_chart != null ? m_chart.m_rd : null;
            if (surfaceVertices && m_vbStaticSurface != null)
            {
                if (rd != null) rd.DisposeVertexBuffer(ref m_vbStaticSurface);
                m_vbStaticSurface = null;
            }
            if (surfaceIndices && m_ibStaticSurface != null)
            {
                if (rd != null) rd.DisposeIndexBuffer(ref m_ibStaticSurface);
                m_ibStaticSurface = null;
            }
            if (wireframeVertices && m_vbStaticWireframe != null)
            {
                if (rd != null) rd.DisposeVertexBuffer(ref m_vbStaticWireframe);
                m_vbStaticWireframe = null;
            }
        }

        internal void FreeContourLineDrawData()
        {
            if (m_ddContourLines != null)
            {
                foreach (DrawData dd in m_ddContourLines)
                    if (dd != null) dd.Dispose();
                m_ddContourLines = null;
            }
            m_aWTMatricesForContourLineIntersectionPoints = null;
        }

        /// <summary>
        /// The palette's steps are scaled through the Y axis, so they follow its range.
        /// </summary>
        internal void UpdatePaletteRange()
        {
            if (m_palette != null)
                m_palette.UpdateSortedScaledPalette();
            FreeContourLineDrawData();
            m_bIsDrawDataDirty = true;
        }
        #endregion

        #region Draw data
        /// <summary>
        /// Clears the surface data and frees the draw data built from it.
        /// </summary>
        public override void Clear()
        {
            m_data = new SurfacePointMatrix();
            m_iSizeX = 0;
            m_iSizeZ = 0;
            m_bMinMaxCalculated = false;
            SetCurrentValue(DataProperty, m_data);
            FreeDrawData();
            InvalidateChart(Chart3DDrawFlagsConstants.DEFAULT_FOR_SURFACE_SERIES, null);
        }

        internal override void FreeDrawData()
        {
            if (m_ddSurface != null) { m_ddSurface.Dispose(); m_ddSurface = null; }
            if (m_ddSurfaceCache != null) { m_ddSurfaceCache.Dispose(); m_ddSurfaceCache = null; }
            if (m_ddWireframe != null) { m_ddWireframe.Dispose(); m_ddWireframe = null; }
            FreeContourLineDrawData();
            DisposeStaticBuffers(true, true, true);
            m_bIsDrawDataDirty = true;
        }

        /// <summary>
        /// Builds the surface fill and the wireframe from the data, through the owning view's
        /// world coordinates.
        /// </summary>
        internal virtual void RebuildDrawData()
        {
            DisposeStaticBuffers(true, true, true);
            View3D view = m_owner as View3D;
            if (m_chart == null || view == null || m_data == null || m_data.Count < 2 || m_data[0].Count < 2)
                return;
            if (m_xAxis == null || m_yAxis == null || m_zAxis == null)
                UpdateAxesFromOwner();
            m_bMinMaxCalculated = false;

            int cols = m_data.Count;
            int rows = m_data[0].Count;
            m_iSizeX = cols;
            m_iSizeZ = rows;
            Vector3[][] coords = view.SurfacePoints3DToCoordsW(m_data, this);
            int[] colors = new int[cols * rows];
            float[,] values = new float[cols, rows];
            for (int c = 0; c < cols; c++)
            {
                for (int r = 0; r < rows; r++)
                {
                    SurfacePoint p = m_data[c][r];
                    colors[r * cols + c] = ExtensionsClass.ToArgb(p.Color);
                    values[c, r] = (float)p.Value;
                }
            }
            IBitmapData image = m_bitmapFill != null ? m_bitmapFill.m_bitmapData : null;
            int alpha = m_bitmapFill != null ? m_bitmapFill.m_iImageAlpha : 255;
            bool flipH = m_bitmapFill != null && m_bitmapFill.m_bMirrorHorizontal;
            bool flipV = m_bitmapFill != null && m_bitmapFill.m_bMirrorVertical;
            bool useGpu = CheckSurfaceSizeForGPU(cols, rows);
            m_chart.m_rd.MakeSurfaceSeriesDrawData3D(ref m_ddSurface, ref m_ddSurfaceCache, (RenderingEngineBase.SurfaceFillStyle)m_fillStyle,
                cols * rows, m_baseColor, image, alpha, flipH, flipV, cols, rows, ref coords, ref colors, null,
                (cols - 1) * (rows - 1) * 2, useGpu, ref m_iCacheSurfaceSizeX, ref m_iCacheSurfaceSizeZ, ref m_iSizeX, ref m_iSizeZ,
                m_bPrimarySurfaceSideLit, m_zAxis.m_bReversed, m_bSuppressLighting, useGpu, IsSmoothShading(),
                ref m_vbStaticSurface, ref m_ibStaticSurface, ref m_staticSurfaceDrawDataType, values);

            if (m_wireframeType != SurfaceWireframeType3D.None)
            {
                Vector3 offset = new Vector3((float)m_wireframeOffset.m_dX, (float)m_wireframeOffset.m_dY, (float)m_wireframeOffset.m_dZ);
                m_chart.m_rd.MakeSurfaceSeriesWireFrameDrawData3D(cols, rows, ref m_ddWireframe, ref coords, ref colors,
                    (ElvaRo.RenderingDefinitions.LineOptimization)m_lineStyleWireframe.m_enumLineOptimization, m_lineStyleWireframe.m_color.ToArgb(),
                    (float)m_lineStyleWireframe.m_dWidth, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyleWireframe.m_enumPattern,
                    m_lineStyleWireframe.m_iPatternScale, offset, IsWireframeSourcePointColoring(),
                    m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue || m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue, values);
            }
            m_bIsDrawDataDirty = false;
        }
        #endregion

        #region Change callbacks
        internal static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SurfaceSeries3DBase series = (SurfaceSeries3DBase)d;
            SurfacePointMatrix data = (SurfacePointMatrix)e.NewValue;
            if (series.m_data == data)
                return;
            series.m_data = data;
            series.m_bMinMaxCalculated = false;
            series.m_bIsDrawDataDirty = true;
            series.InvalidateChart(Chart3DDrawFlagsConstants.DEFAULT_FOR_SURFACE_SERIES, null);
        }

        internal static void OnContourPaletteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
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
            series.UpdatePaletteRange();
            series.InvalidateChart(RefreshEventType.DrawDataRebuilding, null);
        }
        #endregion

        #region Properties
        /// <summary> Surface data, indexed [column][row]. This is a dependency property. </summary>
        [Description("Surface data, indexed [column][row]. This is a dependency property.")]
        public SurfacePointMatrix Data
        {
            get { return (SurfacePointMatrix)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary> Palette of the fill, wireframe and contour lines. This is a dependency property. </summary>
        [Description("Palette of the fill, wireframe and contour lines. This is a dependency property.")]
        public ValueRangePalette ContourPalette
        {
            get { return (ValueRangePalette)GetValue(ContourPaletteProperty); }
            set { SetValue(ContourPaletteProperty, value); }
        }
        #endregion
    }
}
