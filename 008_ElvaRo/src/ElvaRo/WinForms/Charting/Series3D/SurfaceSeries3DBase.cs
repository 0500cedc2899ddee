// SurfaceSeries3DBase: the base of SurfaceGridSeries3D, SurfaceMeshSeries3D and WaterfallSeries3D, with its settings fields and
// title/wireframe-offset creation.
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.View3D;
using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting.Series3D
{
    /// <summary>
    /// Base class of the 3D surface series: the hooks through which each surface type reports its
    /// settings (palette, wireframe, contour lines) and hands out its cells and points.
    /// </summary>
    [Serializable()]
    [Description("Base class of the 3D surface series.")]
    public abstract class SurfaceSeries3DBase : SeriesBase3D
    {
        internal SurfaceWireframeType3D m_wireframeType = SurfaceWireframeType3D.Wireframe;
        // Draw state that the chart reads under these names; the comments give the descriptive names.
        [NonSerialized] internal ElvaRo.RenderingEngine.DrawData nauoh; // m_ddSurface
        [NonSerialized] internal ElvaRo.RenderingDefinitions.ColorRD naupd; // m_colorContourLine
        [NonSerialized] internal object nauot; // m_vbStaticWireframe
        [NonSerialized] internal ElvaRo.RenderingEngine.DrawData nauoi; // m_ddWireframe
        [NonSerialized] internal ElvaRo.RenderingDefinitions.DrawDataType3D nauou; // m_staticWireframeDrawDataType
        [NonSerialized] internal ElvaRo.RenderingEngine.DrawData[] nauoj; // m_ddContourLines
        // The surface's cached draw data and static engine buffers that SurfaceGridSeries3D's column/row insert hands
        // to the engine.
        [NonSerialized] internal ElvaRo.RenderingEngine.DrawData m_ddSurfaceCache;
        [NonSerialized] internal object m_vbStaticSurface;
        [NonSerialized] internal object m_ibStaticSurface;
        [NonSerialized] internal ElvaRo.RenderingDefinitions.DrawDataType3D m_staticSurfaceDrawDataType;
        [NonSerialized] internal int m_iCacheSurfaceSizeX;
        [NonSerialized] internal int m_iCacheSurfaceSizeZ;
        // The marker mesh drawn where contour lines cross and its world matrices per contour line (LanneRen.SurfaceSeries3D reads them as
        // nauok/nauol), read by the chart's surface contour-label pass.
        [NonSerialized] internal object m_meshContourLineIntersectionPoint;
        // When the surface is drawn relative to the point-line series; View3D.SeriesAndWorldCoords's depth-order walk reads it.
        internal SurfaceRenderingOrder m_renderingOrder = SurfaceRenderingOrder.BeforePointLineSeries;
        [NonSerialized] internal SharpDX.Matrix[][] m_aWTMatricesForContourLineIntersectionPoints;
        private const int MaxSurfaceVerticesForGPU = 65536;
        // Grid size in columns (X) and rows (Z), read by the subclasses.
        internal int m_iSizeX;
        internal int m_iSizeZ;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">The View3D object that owns the series.</param>
        /// <param name="xAxis">The X axis to which to bind the series.</param>
        /// <param name="yAxis">The Y axis to which to bind the series.</param>
        /// <param name="zAxis">The Z axis to which to bind the series.</param>
        // Settings (the subclasses and the chart's surface passes read them).
        internal SeriesTitle3D m_title;
        internal LineStyle3D m_lineStyleWireframe;
        internal PointDoubleXYZ m_wireframeOffset;
        internal BitmapFill3D m_bitmapFill;
        internal SurfaceFillStyle m_fillStyle = SurfaceFillStyle.PalettedByY;
        internal bool m_bDrawWireframeThrough;
        internal bool m_bPrimarySurfaceSideLit = true;
        internal bool m_bSuppressLighting;
        internal bool m_bDisableZTest;
        internal bool b_attached = true; // the series counts as attached while its owner is a View3D, the test beside it
        internal double m_dColorSaturation = 80;
        internal double m_dContourLineWidth = 1;
        internal double m_dFadeAway;
        internal double m_dFastContourZoneRange = 5;
        [NonSerialized] internal ElvaRo.RenderingDefinitions.ColorRD m_toneColor = ElvaRo.RenderingDefinitions.ColorRD.Green;
        [NonSerialized] internal ElvaRo.RenderingDefinitions.ColorRD m_baseColor = ElvaRo.RenderingDefinitions.ColorRD.White;

        protected SurfaceSeries3DBase(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner, xAxis, yAxis, zAxis)
        {
            m_lineStyleWireframe = new LineStyle3D(this);
            CreatePalette();
            CreateTitle();
            CreateWireframeOffset();
        }

        /// <summary>
        /// Surface data, indexed [x column, z row].
        /// </summary>
        internal SurfacePoint[,] m_data;

        /// <summary>
        /// Clears the surface data.
        /// </summary>
        public override void Clear()
        {
            m_data = null;
            FreeDrawData();
        }

        // FreeDrawData (m_ddSurface = nauoh, m_ddWireframe = nauoi, m_bIsDrawDataDirty = natsc): the surface, cache and
        // wireframe draw data, the contour lines and the static buffers go.
        internal override void FreeDrawData()
        {
            if (nauoh != null) { nauoh.Dispose(); nauoh = null; }
            if (m_ddSurfaceCache != null) { m_ddSurfaceCache.Dispose(); m_ddSurfaceCache = null; }
            if (nauoi != null) { nauoi.Dispose(); nauoi = null; }
            FreeContourLineDrawData();
            DisposeStaticBuffers(true, true, true);
            natsc = true;
        }

        // DisposeStaticBuffers (m_vbStaticWireframe = nauot): releases the static vertex and index buffers that the engine
        // keeps for the surface.
        internal void DisposeStaticBuffers(bool surfaceVertices, bool surfaceIndices, bool wireframeVertices)
        {
            ElvaRo.RenderingEngine.IRenderingEngine rd = m_Chart != null ? m_Chart.m_rd : null;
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
            if (wireframeVertices && nauot != null)
            {
                if (rd != null) rd.DisposeVertexBuffer(ref nauot);
                nauot = null;
            }
        }

        // FreeContourLineDrawData (SurfaceGridSeries3D's contour-line setters call it): the contour-line draw data (nauoj =
        // m_ddContourLines) and the label matrices are freed.
        internal void FreeContourLineDrawData()
        {
            if (nauoj != null)
            {
                foreach (ElvaRo.RenderingEngine.DrawData dd in nauoj)
                    if (dd != null) dd.Dispose();
                nauoj = null;
            }
            m_aWTMatricesForContourLineIntersectionPoints = null;
        }

        // UpdatePaletteRange (called by View3D when the Y axis or the dimensions change): the palette steps
        // are re-scaled (ValueRangePalette.UpdateStepsActual = UpdateSortedScaledPalette), the contour-line
        // draw data is freed and the draw data is marked dirty.
        internal void UpdatePaletteRange()
        {
            if (m_palette != null)
                m_palette.UpdateStepsActual();
            if (nauoj != null)
            {
                foreach (ElvaRo.RenderingEngine.DrawData dd in nauoj)
                    if (dd != null) dd.Dispose();
                nauoj = null;
            }
            natsc = true;
        }

        /// <summary>
        /// Maps the waterfall's IntensityFillStyle onto the surface fill styles; Paletted colours by Y (GetSurfaceFillStyle;
        /// WaterfallSeries3D's fill callback calls it).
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
        /// True when a surface of this size fits one static vertex buffer, so the GPU can shade it (CheckSurfaceSizeForGPU).
        /// </summary>
        internal static bool CheckSurfaceSizeForGPU(int sizeX, int sizeZ)
        {
            return (long)sizeX * sizeZ <= MaxSurfaceVerticesForGPU;
        }

        // Settings that each surface type reports; a plain surface uses none of them.
        internal virtual bool hasSmoothEnabled() { return false; }
        internal virtual bool hasWireframeProperties() { return false; }
        internal virtual bool hasVertexPointColors() { return false; }
        internal virtual bool hasDotsMode() { return false; }
        internal virtual bool hasPalettedPropertiesEnabled() { return false; }
        internal virtual bool _isPaletteAutoScale() { return false; }
        internal virtual bool _isContourLinesInUse() { return false; }
        internal virtual bool _isContourLineByY() { return false; }
        internal virtual bool AreWireframesUsed() { return false; }
        internal virtual bool AreSourcePointsUsed() { return false; }
        internal virtual bool AreColorZonesUsed() { return false; }
        internal virtual bool IsPaletteUsed() { return false; }

        internal virtual string GetTitle() { return GetTitleText(); }

        internal virtual void _onRemoveSeries(ChartNode sender) { }
        // The surface rebuild (the chart's surface pass calls it when natsc is set or no fill exists yet; SurfaceGridSeries3D
        // overrides it to refresh X/Z first). Names: m_owner = m_Parent, UpdateAxesFromOwner = PullNodesViewInL,
        // m_bMinMaxCalculated = m_bDataMinMaxValid, SurfacePoints3DToCoordsW = View3D.dgneb, m_bitmapData = m_colorTexture,
        // IsSmoothShading = hasSmoothEnabled, IsWireframeSourcePointColoring = hasVertexPointColors, LineStyle3D m_color = m_iARGB.
        internal virtual void _generateOglZValues()
        {
            DisposeStaticBuffers(true, true, true);
            View3D view = m_Parent as View3D;
            if (m_Chart == null || view == null || m_data == null || m_data.GetLength(0) < 2 || m_data.GetLength(1) < 2)
                return;
            if (m_XAxis == null || m_YAxis == null || m_ZAxis == null)
                PullNodesViewInL();
            m_bDataMinMaxValid = false;

            int cols = m_data.GetLength(0);
            int rows = m_data.GetLength(1);
            m_iSizeX = cols;
            m_iSizeZ = rows;
            SharpDX.Vector3[][] coords = view.dgneb(m_data, this);
            int[] colors = new int[cols * rows];
            float[,] values = new float[cols, rows];
            for (int c = 0; c < cols; c++)
            {
                for (int r = 0; r < rows; r++)
                {
                    SurfacePoint p = m_data[c, r];
                    colors[r * cols + c] = p.Color.ToArgb();
                    values[c, r] = (float)p.Value;
                }
            }
            ElvaRo.RenderingDefinitions.IBitmapData image = m_bitmapFill != null ? m_bitmapFill.m_colorTexture : null;
            int alpha = m_bitmapFill != null ? m_bitmapFill.m_iImageAlpha : 255;
            bool flipH = m_bitmapFill != null && m_bitmapFill.m_bMirrorHorizontal;
            bool flipV = m_bitmapFill != null && m_bitmapFill.m_bMirrorVertical;
            bool useGpu = CheckSurfaceSizeForGPU(cols, rows);
            m_Chart.m_rd.MakeSurfaceSeriesDrawData3D(ref nauoh, ref m_ddSurfaceCache, (ElvaRo.RenderingEngine.RenderingEngineBase.SurfaceFillStyle)m_fillStyle,
                cols * rows, m_baseColor, image, alpha, flipH, flipV, cols, rows, ref coords, ref colors, null,
                (cols - 1) * (rows - 1) * 2, useGpu, ref m_iCacheSurfaceSizeX, ref m_iCacheSurfaceSizeZ, ref m_iSizeX, ref m_iSizeZ,
                m_bPrimarySurfaceSideLit, m_ZAxis.m_bReversed, m_bSuppressLighting, useGpu, hasSmoothEnabled(),
                ref m_vbStaticSurface, ref m_ibStaticSurface, ref m_staticSurfaceDrawDataType, values);

            if (m_wireframeType != SurfaceWireframeType3D.None)
            {
                SharpDX.Vector3 offset = new SharpDX.Vector3((float)m_wireframeOffset.m_dX, (float)m_wireframeOffset.m_dY, (float)m_wireframeOffset.m_dZ);
                m_Chart.m_rd.MakeSurfaceSeriesWireFrameDrawData3D(cols, rows, ref nauoi, ref coords, ref colors,
                    (ElvaRo.RenderingDefinitions.LineOptimization)m_lineStyleWireframe.m_enumLineOptimization, m_lineStyleWireframe.m_iARGB,
                    (float)m_lineStyleWireframe.m_dWidth, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyleWireframe.m_enumPattern,
                    m_lineStyleWireframe.m_iPatternScale, offset, hasVertexPointColors(),
                    m_wireframeType == SurfaceWireframeType3D.WireframePalettedByValue || m_wireframeType == SurfaceWireframeType3D.DotsPalettedByValue, values);
            }
            natsc = false;
        }
        internal virtual void UpdateStaticPosBuffersAll() { }
        // CreatePalette (the overrides, e.g. WaterfallSeries3D, set the new palette's type).
        protected virtual void CreatePalette()
        {
            if (m_palette != null)
                m_palette.Dispose();
            m_palette = new ValueRangePalette(this);
        }
        protected virtual void CreateTitle()
        {
            if (m_title != null)
                m_title.Dispose();
            m_title = new SeriesTitle3D(this);
        }

        protected virtual void CreateWireframeOffset()
        {
            if (m_wireframeOffset != null)
                m_wireframeOffset.Dispose();
            m_wireframeOffset = new PointDoubleXYZ(this, 0, 0, 0);
        }

        /// <summary>
        /// Creates a new data array of the given size.
        /// </summary>
        public virtual void CreateNewDataArray(int sizeX, int sizeZ)
        {
            m_data = new SurfacePoint[sizeX, sizeZ];
            FreeDrawData();
        }

        /// <summary>
        /// Corners and values of one surface cell; each surface type supplies its own.
        /// </summary>
        internal virtual void _getSingleSurfaceRectFunc(int indexX, int indexZ,
            out double x1, out double y1, out double z1,
            out double x2, out double y2, out double z2,
            out double x3, out double y3, out double z3,
            out double x4, out double y4, out double z4,
            out double val1, out double val2, out double val3, out double val4)
        {
            x1 = y1 = z1 = x2 = y2 = z2 = x3 = y3 = z3 = x4 = y4 = z4 = 0;
            val1 = val2 = val3 = val4 = 0;
        }

        /// <summary>
        /// Bottom and top coordinates and values of two neighbouring points; the waterfall supplies them.
        /// </summary>
        internal virtual void GetPointsData(int _iFirstPointIndex, int _iLastPointIndex,
            out double dXOut, out double dYOut, out double dZOut,
            out double dXTopOut, out double dYTopOut, out double dZTopOut,
            out double dXNextOut, out double dYNextOut, out double dZNextOut,
            out double dXNextTopOut, out double dYNextTopOut, out double dZNextTopOut,
            out double dValueOut, out double dValueTopOut, out double dValueNextOut, out double dValueNextTopOut)
        {
            dXOut = dYOut = dZOut = dXTopOut = dYTopOut = dZTopOut = 0;
            dXNextOut = dYNextOut = dZNextOut = dXNextTopOut = dYNextTopOut = dZNextTopOut = 0;
            dValueOut = dValueTopOut = dValueNextOut = dValueNextTopOut = 0;
        }
    }
}
