/*
 * A 3D surface series on a regular X-Z grid. Only the Y heights (and point values) come from the
 * data; CacheRanges computes every point's X and Z from the RangeMin/RangeMax bounds. Each
 * dependency property has a change callback that copies the new value into an m_ field, returns
 * early when nothing changed, and signals the base class through OnRenderingPropertyChanged.
 * InsertColumnBackAndScroll and InsertRowBackAndScroll shift the grid by one step and write new
 * heights into the freed edge. When a GPU buffer already exists, they patch it in place before
 * requesting a buffer update. The Is... queries classify the wireframe and contour enums for the
 * shared surface drawing code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
    /// <summary>
    /// Surface grid series. 
    /// </summary>
    [Serializable]
    [Description("Surface grid series.")]
    public class SurfaceGridSeries3D : SurfaceSeries3DBase
    {

        #region Dependency properties
        /// <summary>
        /// A dependency property that allows data binding.       
        /// </summary>
        public static readonly DependencyProperty LightedSurfaceProperty = DependencyProperty.Register("LightedSurface",
                                                                                typeof(LightedSurfaceSide),
                                                                                typeof(SurfaceGridSeries3D),
                                                                                new PropertyMetadata(LightedSurfaceSide.Top, LightedSurfaceChanged));

        /// <summary>
        /// A dependency property that allows data binding.       
        /// </summary>
        public static readonly DependencyProperty ContourLineWidthProperty = DependencyProperty.Register("ContourLineWidth",
                                                                                   typeof(double),
                                                                                   typeof(SurfaceGridSeries3D),
                                                                                   new PropertyMetadata(1.0, ContourLineWidthChanged));

        /// <summary>
        /// A dependency property that allows data binding.       
        /// </summary>
        public static readonly DependencyProperty ContourLineTypeProperty = DependencyProperty.Register("ContourLineType",
                                                                                   typeof(ContourLineType3D),
                                                                                   typeof(SurfaceGridSeries3D),
                                                                                   new PropertyMetadata(ContourLineType3D.FastColorZones, ContourLinePaletteChanged));

        /// <summary>
        /// A dependency property that allows data binding.       
        /// </summary>
        public static readonly DependencyProperty DrawWireframeThroughProperty = DependencyProperty.Register("DrawWireframeThrough",
                                                                                   typeof(bool),
                                                                                   typeof(SurfaceGridSeries3D),
                                                                                   new PropertyMetadata(false, DrawWireframeThroughChanged));

        /// <summary>
        /// A dependency property that allows data binding.       
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill",
                                                                                typeof(SurfaceFillStyle),
                                                                                typeof(SurfaceGridSeries3D),
                                                                                new PropertyMetadata(SurfaceFillStyle.PalettedByY, FillChanged));

        /// <summary>
        /// A dependency property that allows data binding.       
        /// </summary>
        public static readonly DependencyProperty BitmapFillProperty = DependencyProperty.Register("BitmapFill",
                                                                                typeof(BitmapFill3D),
                                                                                typeof(SurfaceGridSeries3D),
                                                                                new PropertyMetadata(null, BitmapFillChanged));

        /// <summary>
        /// A dependency property that allows data binding.       
        /// </summary>
        public static readonly DependencyProperty RangeMaxXProperty = DependencyProperty.Register("RangeMaxX",
                                                                                typeof(double),
                                                                                typeof(SurfaceGridSeries3D),
                                                                                new PropertyMetadata(100.0, RangeMaxXChanged));

        /// <summary>
        /// A dependency property that allows data binding.       
        /// </summary>
        public static readonly DependencyProperty RangeMinXProperty = DependencyProperty.Register("RangeMinX",
                                                                                typeof(double),
                                                                                typeof(SurfaceGridSeries3D),
                                                                                new PropertyMetadata(0.0, RangeMinXChanged));

        /// <summary>
        /// A dependency property that allows data binding.       
        /// </summary>
        public static readonly DependencyProperty RangeMaxZProperty = DependencyProperty.Register("RangeMaxZ",
                                                                                typeof(double),
                                                                                typeof(SurfaceGridSeries3D),
                                                                                new PropertyMetadata(100.0, RangeMaxZChanged));

        /// <summary>
        /// A dependency property that allows data binding.       
        /// </summary>
        public static readonly DependencyProperty RangeMinZProperty = DependencyProperty.Register("RangeMinZ",
                                                                                typeof(double),
                                                                                typeof(SurfaceGridSeries3D),
                                                                                new PropertyMetadata(0.0, RangeMinZChanged));

        /// <summary>
        /// A dependency property that allows data binding.       
        /// </summary>
        public static readonly DependencyProperty WireframeTypeProperty = DependencyProperty.Register("WireframeType",
                                                                                typeof(SurfaceWireframeType3D),
                                                                                typeof(SurfaceGridSeries3D),
                                                                                new PropertyMetadata(SurfaceWireframeType3D.Wireframe, WireframeTypeChanged));

        /// <summary>
        /// A dependency property that allows data binding.       
        /// </summary>
        public static readonly DependencyProperty SmoothShadingProperty = DependencyProperty.Register("SmoothShading",
                                                                                typeof(bool),
                                                                                typeof(SurfaceGridSeries3D),
                                                                                new PropertyMetadata(true, SmoothShadingChanged));
        #endregion
        
        #region Properties


        /// <summary>
        /// Gets or sets surface side which is being lit.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets surface side which is being lit. This is a dependency property.")]
        public LightedSurfaceSide LightedSurface
        {
            get { return (LightedSurfaceSide)GetValue(LightedSurfaceProperty); }
            // LightedSurfaceChanged stores true in m_bLightedSurfaceIsTop only for Top. That flag
            // decides the triangle winding used by both scroll-insert methods.
            set { SetValue(LightedSurfaceProperty, value); }
        }

        /// <summary>
        /// Gets or sets contour line width.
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
                // The callback copies the width to m_dContourLineWidth and informs the
                // point/line/contour code before requesting a redraw.
                SetValue(ContourLineWidthProperty, value); 
            }
        }

        /// <summary>
        /// Gets or sets contour line type.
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
                // The value is mirrored into m_contourLineType. Any of the four line types that
                // IsContourBetweenPointsGouraud accepts makes both insert methods return
                // ContourLinesInUse.
                SetValue(ContourLineTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if draws wireframe through the filled surface. 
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
                // Mirrored into m_bDrawWireframeThrough by DrawWireframeThroughChanged, which
                // redraws only when the value differs.
                SetValue(DrawWireframeThroughProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets surface fill.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets surface fill. This is a dependency property.")]
        public SurfaceFillStyle Fill
        {
            get { return (SurfaceFillStyle)GetValue(FillProperty); }
            // Mirrored into m_fillStyle by FillChanged.
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Gets or sets surface Bitmap fill style fill.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets surface Bitmap fill style fill. This is a dependency property.")]
        public BitmapFill3D BitmapFill
        {
            get { return (BitmapFill3D)GetValue(BitmapFillProperty); }
            // A non-null fill is registered with this series as its source through
            // OnBitmapFillChanged.
            set { SetValue(BitmapFillProperty, value); }
        }


        /// <summary>
        /// Gets or sets maximum X range value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets maximum X range value. This is a dependency property.")]
        public double RangeMaxX
        {
            // Changing it rewrites the X coordinates of every point through OnRangesChanged, but
            // only when data exists.
            get { return (double)GetValue(RangeMaxXProperty); }
            set { SetValue(RangeMaxXProperty, value); }
        }

        /// <summary>
        /// Gets or sets minimum X range value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets minimum X range value. This is a dependency property.")]
        public double RangeMinX
        {
            // No swap happens here, unlike SetRangesXZ. A minimum above the maximum gives
            // descending X coordinates.
            get { return (double)GetValue(RangeMinXProperty); }
            set { SetValue(RangeMinXProperty, value); }
        }

        /// <summary>
        /// Gets or sets maximum Z range value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets maximum Z range value. This is a dependency property.")]
        public double RangeMaxZ
        {
            // Changing it rewrites every point's Z coordinate through OnRangesChanged when data
            // exists.
            get { return (double)GetValue(RangeMaxZProperty); }
            set { SetValue(RangeMaxZProperty, value); }
        }

        /// <summary>
        /// Gets or sets minimum Z range value.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets minimum Z range value. This is a dependency property.")]
        public double RangeMinZ
        {
            // As with RangeMinX, a minimum above the maximum is kept as is and produces descending
            // Z coordinates.
            get { return (double)GetValue(RangeMinZProperty); }
            set { SetValue(RangeMinZProperty, value); }
        }

        /// <summary>
        /// Gets or sets wireframe type.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets wireframe type. This is a dependency property.")]
        public SurfaceWireframeType3D WireframeType
        {
            get { return (SurfaceWireframeType3D)GetValue(WireframeTypeProperty); }
            // Any value other than Surface makes both insert methods return WireframeInUse before
            // touching data.
            set { SetValue(WireframeTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets smooth shading.
        /// If not smooth, the surface is drawn with sharp triangles.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets smooth shading. If not smooth, the surface is drawn with sharp triangles. This is a dependency property.")]
        public bool SmoothShading
        {
            get { return (bool)GetValue(SmoothShadingProperty); }
            // IsLighted returns this flag, so turning it off also turns off the GPU path in both
            // insert methods.
            set { SetValue(SmoothShadingProperty, value); }
        }
        #endregion
        #region internals       
        /// <summary>
        /// Set after a scroll insert shifts the grid. It makes CalculateMinMaxValues rerun
        /// CacheRanges and makes GetBorderPoints compute corner X/Z from the ranges instead of
        /// stored coordinates.
        /// </summary>
        [NonSerialized]
        internal bool _rangesChanged = false;
        /// <summary>
        /// Mirror of RangeMinX/RangeMaxX used by CacheRanges and GetBorderPoints. Defaults equal
        /// the property defaults, so the first property read agrees with the field.
        /// </summary>
        internal double m_dXMin = 0.0;
        internal double m_dXMax = 100.0;

        /// <summary>
        /// Mirror of RangeMinZ/RangeMaxZ with the same defaults as the properties.
        /// </summary>
        internal double m_dZMin = 0.0;
        internal double m_dZMax = 100.0;

        /// <summary>
        /// Float buffer that receives the converted new column or row heights. It is passed by ref
        /// to the filling and insertion calls, so they can replace it, and it is kept between calls
        /// for reuse.
        /// </summary>
        [NonSerialized]
        private float[] _floatAxisValuesX = null;
        /// <summary>
        /// Float copy of the whole grid's heights, filled only by InsertColumnBackAndScroll and
        /// handed to the column insertion on the renderer.
        /// </summary>
        [NonSerialized]
        private float[,] _floatNewData = null;
        #endregion
        /// <summary>
        /// Mirror of ContourLineType read by all the IsContour... queries. The default equals the
        /// property default.
        /// </summary>
        internal ContourLineType3D m_contourLineType = ContourLineType3D.FastColorZones;
        /// <summary>
        /// Mirror of SmoothShading read by IsLighted.
        /// </summary>
        internal bool m_bSmoothShading = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SurfaceGridSeries3D()
            : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
            // The owner is null here, so the scroll-insert methods return NoData until the series
            // has a View3D owner.
            InitDefaults();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">View3D component which owns this series.</param>
        /// <param name="xAxis">X value axis.</param>
        /// <param name="yAxis">Y value axis.</param>
        /// <param name="zAxis">Z value axis.</param>
        public SurfaceGridSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner, xAxis, yAxis, zAxis)
        {
            InitDefaults();
        }
        /// <summary>
        /// Method frees unmanaged memory. Use Dispose method when you are finished using the series.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// SetCurrentValue pushes the base's m_bitmapFill into the property without replacing any
        /// binding. If that field is non-null, BitmapFillChanged sees an equal value and returns,
        /// so SetSourceSeries is not called from here.
        /// </summary>
        private void InitDefaults()
        {
            m_title.m_strTitleText = "Surface Grid Series";
            SetCurrentValue(BitmapFillProperty, m_bitmapFill);
            m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_title.m_strTitleText);
        }


        private void OnBitmapFillChanged(BitmapFill3D newValue)
        {
            // A null fill is stored without registration; a non-null one gets this series as its
            // source.
            m_bitmapFill = newValue;
            if (m_bitmapFill != null)
            {
                m_bitmapFill.SetSourceSeries(this);
            }
        }


        internal override void CustomizeRemove(ChartNode whoCalled)
        {
            // Every link in the owner → chart → view → list chain is checked before the removal.
            // An unassigned or detached series does nothing. The cast throws if whoCalled is not a
            // SurfaceGridSeries3D.
            if (m_isAssigned && m_owner != null && m_owner.Chart != null
               && m_owner.Chart.m_view3D.m_listSurfaceGridSeries3D != null)
            {
                m_owner.Chart.m_view3D.m_listSurfaceGridSeries3D.Remove((SurfaceGridSeries3D)whoCalled);
            }
        }

        /// <summary>
        /// A method that sets range along X and Z axes.
        /// </summary>
        /// <param name="minX"></param>
        /// <param name="maxX"></param>
        /// <param name="minZ"></param>
        /// <param name="maxZ"></param>
        public void SetRangesXZ(double minX, double maxX, double minZ, double maxZ)
        {
            // A reversed pair is swapped first. For example, (minX 10, maxX 0) becomes min 0, max
            // 10, so SetRangesXZ always produces ascending coordinates.
            if (minX > maxX)
            {
                double tmp = maxX;
                maxX = minX;
                minX = tmp;
            }
            m_dXMin = minX;
            m_dXMax = maxX;
            if (minZ > maxZ)
            {
                double tmp = maxZ;
                maxZ = minZ;
                minZ = tmp;
            }
            m_dZMin = minZ;
            m_dZMax = maxZ;

            // The fields are already set, so each range callback finds an equal value and returns.
            // CacheRanges then runs once below instead of once per property.
            SetCurrentValue(RangeMinXProperty, m_dXMin);
            SetCurrentValue(RangeMaxXProperty, m_dXMax);
            SetCurrentValue(RangeMinZProperty, m_dZMin);
            SetCurrentValue(RangeMaxZProperty, m_dZMax);
            CacheRanges();
            // Uses the same flag and change code as OnRangesChanged after the coordinates have
            // been recomputed.
            m_bLoaded = true;
            OnDestinationPropertyChanged(this, this, 32u, "");
        }


        /// <summary>
        /// Result of the scroll-insert methods. NoData is also returned when the series has no
        /// View3D owner or buffer recreator; in that case the data has already been shifted and the
        /// ranges changed.
        /// </summary>
        public enum SurfaceGridInsertResult
        {
            OK,
            NoData,
            ContourLinesInUse,
            WireframeInUse
        }

        /// <summary>
        /// Moves surface grid to left (X axis) and inserts column of data in the end from the back.
        /// </summary>
        /// <param name="columnValuesY">Column heights to be inserted.</param>
        /// <param name="newSeriesXMin">New X range minimum. This changes RangeMinX property.</param>
        /// <param name="newSeriesXMax">New X range maximum. This changes RangeMaxX property.</param>
        /// <param name="newXAxisMin">New X axis minimum.</param>
        /// <param name="newXAxisMax">New X axis maximum.</param>
        /// <returns></returns>
        public SurfaceGridInsertResult InsertColumnBackAndScroll(double[] columnValuesY, double newSeriesXMin, double newSeriesXMax, double newXAxisMin, double newXAxisMax)
        {
            // The GPU path needs smooth shading and a grid size the renderer accepts.
            // surfaceExists further requires an existing single GPU surface of the same dimensions
            // and an existing colour-bounds buffer.
            var canUseGPU               = IsLighted() && CheckSurfaceSizeForGPU(m_iSizeX, m_iSizeZ);
            var drawingOnGPU            = canUseGPU;            
            var surfaceExists           = (_mSurfaceGridDataGPU != null && m_dxSurfaceSizeX == m_iSizeX && m_dxSurfaceSizeZ == m_iSizeZ && _mGridDataCachedPalettedColorsBounds != null) && canUseGPU;

            // The three checks run before anything is modified, so an early return leaves data,
            // ranges and axes untouched.
            if (m_data == null)
            {
                return SurfaceGridInsertResult.NoData;
            }
            if (m_wireframeType != SurfaceWireframeType3D.Surface)
            {
                return SurfaceGridInsertResult.WireframeInUse;
            }
            if (IsContourBetweenPointsGouraud())
            {
                return SurfaceGridInsertResult.ContourLinesInUse;
            }

            if (_axisCache3DX == null || _axisCache3DY == null || _axisCache3DZ == null)
            {
                InitializeCaching();
            }

            // Only the cached axis limits change. Unlike InsertRowBackAndScroll, the axis
            // Minimum/Maximum properties are not set here.
            _axisCache3DX.m_dMinimum = newXAxisMin;
            _axisCache3DX.m_dMaximum = newXAxisMax;
            // The fields are set before the properties, so the range callbacks return early and
            // CacheRanges does not run. _rangesChanged set below defers the coordinate update.
            m_dXMin = newSeriesXMin;
            m_dXMax = newSeriesXMax;
            SetCurrentValue(RangeMinXProperty, m_dXMin);
            SetCurrentValue(RangeMaxXProperty, m_dXMax);

            //RangeMinX (and X axis) has changed since before, the below method must be called here.
            _axisCache3DX.FreeDrawData();

            int iSizeX = m_iSizeX;
            int iSizeZ = m_iSizeZ;
            // Copies at most one value per Z row. For example, with 50 rows and 60 values, only 50
            // are used. With 30 values, rows 30–49 of the last column keep their shifted,
            // unchanged heights.
            int iCopyCount = columnValuesY.Length;
            if (iSizeZ < iCopyCount)
            {
                iCopyCount = iSizeZ;
            }
            if (m_data != null)
            {
                // Each task owns one Z row and only moves points within that row, so the tasks
                // never write the same element. For sizeX 4 a row [a,b,c,d] becomes [b,c,d,d], and
                // the last point then gets the new Y.
                System.Threading.Tasks.Parallel.For(0, iSizeZ, iZ =>
                {
                    for (var iX = 0; iX < iSizeX - 1; iX++)
                    {
                        m_data[iX, iZ] = m_data[iX + 1, iZ];
                    }
                    if (iZ < iCopyCount)
                    {
                        m_data[iSizeX - 1, iZ].Y = columnValuesY[iZ];
                    }
                });
                // Flags the shifted points' X coordinates as stale, so later min/max and border
                // calculations rebuild them from the new ranges.
                _rangesChanged = true;
                SetCurrentValue(SurfaceGridSeries3D.DataProperty, m_data);
            }            
            var view3d = m_owner as View3D;
            if (view3d == null || _mBufferRecreator == null)
            {
                return SurfaceGridInsertResult.NoData;
            }
            // A multi-surface GPU buffer takes precedence over the single one. With neither
            // present, the grid is only updated on the CPU and redrawn through BufferUpdate2.
            var reusableData = _multiSurfaceGridDataGPU;
            if (_multiSurfaceGridDataGPU != null)
            {
                _multiSurfaceGridDataGPU = reusableData;
            }
            else if (_mSurfaceGridDataGPU != null)
            {
                reusableData = _mSurfaceGridDataGPU;
            }
            if (reusableData != null)
            {
                // The new column heights and the whole grid are converted through the Y axis
                // cache, scaled by the view height, into the two float buffers handed to the
                // renderer.
                _axisCache3DY.AxisForwardFilling(columnValuesY, view3d.m_dimensions.m_dHeight, ref _floatAxisValuesX);
                _axisCache3DY.AxisForwardFilling(m_data, view3d.m_dimensions.m_dHeight, ref _floatNewData);


                // The winding starts reversed when the bottom side is lit and flips again for a
                // reversed Z axis. Bottom-lit with a reversed Z axis therefore gives normal
                // winding.
                var reverseTriangleWinding = !m_bLightedSurfaceIsTop;
                if (_axisCache3DZ.m_bReversed)
                {
                    reverseTriangleWinding = !reverseTriangleWinding;
                }
                // The palette update type starts as DataUpdateNoPalette. It is passed by ref, so
                // the renderer can change it.
                _palettedToUpdate = PaletteUpdateType.DataUpdateNoPalette;
                // All GPU buffers and colour caches are passed by ref, so the renderer may free or
                // replace any of them. The result is stored back into whichever slot was in use.
                _mBufferRecreator.m_rd.InsertAxisDataSurfaceGridColumns(ref reusableData, ref _multiSurfaceGridDataGPU, ref _mSurfaceGridDataGPU, ref _mGridDataCachedPalettedColors, ref _mGridDataCachedPalettedColorsBounds, ref _floatAxisValuesX, ref _palettedToUpdate, ref _floatNewData, iSizeX, iSizeZ, iCopyCount, m_bSuppressLighting, reverseTriangleWinding, drawingOnGPU, surfaceExists);     
                if (_multiSurfaceGridDataGPU != null)
                { 
                    _multiSurfaceGridDataGPU = reusableData; 
                }
                else
                { 
                    _mSurfaceGridDataGPU = reusableData; 
                }
            }
            // Clears m_bLoaded, the opposite of what range and wireframe changes set, and then
            // asks the buffer recreator to update.
            m_bLoaded = false;
            _mBufferRecreator.BufferUpdate2();
            return SurfaceGridInsertResult.OK;
        }

        /// <summary>
        /// Moves surface grid to left (Z axis) and inserts a row of data in the end from the back.
        /// </summary>
        /// <param name="rowValuesY">Row heights to be inserted.</param>
        /// <param name="newSeriesZMin">New Z range minimum. This changes RangeMinZ property.</param>
        /// <param name="newSeriesZMax">New Z range maximum. This changes RangeMaxZ property.</param>
        /// <param name="newZAxisMin">New axis minimum. This changes Z axis Minimum property.</param>
        /// <param name="newZAxisMax">New axis maximum. This changes Z axis Maximum property.</param>
        /// <returns></returns>
        public SurfaceGridInsertResult InsertRowBackAndScroll(double[] rowValuesY, double newSeriesZMin, double newSeriesZMax, double newZAxisMin, double newZAxisMax)
        {
            // Same GPU eligibility and existing-surface test as in InsertColumnBackAndScroll.
            var canUseGPU = IsLighted() && CheckSurfaceSizeForGPU(m_iSizeX, m_iSizeZ);
            var drawingOnGPU = canUseGPU;            
            var surfaceExists = (_mSurfaceGridDataGPU != null && m_dxSurfaceSizeX == m_iSizeX && m_dxSurfaceSizeZ == m_iSizeZ && _mGridDataCachedPalettedColorsBounds != null) && canUseGPU;

            // Same rejection order as the column version: no data, then a wireframe type other
            // than Surface, then line-style contours.
            if (m_data == null)
            {
                return SurfaceGridInsertResult.NoData;
            }
            if (m_wireframeType != SurfaceWireframeType3D.Surface)
            {
                return SurfaceGridInsertResult.WireframeInUse;
            }
            if (IsContourBetweenPointsGouraud())
            {
                return SurfaceGridInsertResult.ContourLinesInUse;
            }
            if (_axisCache3DX == null || _axisCache3DY == null || _axisCache3DZ == null)
            {
                InitializeCaching();
            }


            // Unlike the column version, the Z axis Minimum and Maximum properties are also
            // updated, not only their cached fields.
            _axisCache3DZ.m_dMinimum = newZAxisMin;
            _axisCache3DZ.m_dMaximum = newZAxisMax;
            m_dZMin = newSeriesZMin;
            m_dZMax = newSeriesZMax;
            _axisCache3DZ.SetCurrentValue(AxisBase.MinimumProperty, _axisCache3DZ.m_dMinimum);
            _axisCache3DZ.SetCurrentValue(AxisBase.MaximumProperty, _axisCache3DZ.m_dMaximum);
            // The range fields already equal these values, so the Z range callbacks return early
            // and CacheRanges is not called here.
            SetCurrentValue(RangeMinZProperty, m_dZMin);
            SetCurrentValue(RangeMaxZProperty, m_dZMax);

            //RangeMinZ (and Z axis) has changed since before, the below method must be called here.
            _axisCache3DZ.FreeDrawData();


            int iSizeX = m_iSizeX;
            int iSizeZ = m_iSizeZ;
            // At most one value per X column is used. Columns past the supplied count keep the
            // height shifted into the last row.
            int iCopyCount = rowValuesY.Length;
            if (iSizeX < iCopyCount)
            {
                iCopyCount = iSizeX;
            }
            if (m_data != null)
            {
                // Each task owns one X column and shifts it toward Z index 0, so no two tasks
                // touch the same element. The last row then receives the new heights.
                System.Threading.Tasks.Parallel.For(0, iSizeX, iX =>
                {
                    for (var iZ = 0; iZ < iSizeZ - 1; iZ++)
                    {
                        m_data[iX, iZ] = m_data[iX, iZ + 1];
                    }
                    if (iX < iCopyCount)
                    {
                        m_data[iX, iSizeZ - 1].Y = rowValuesY[iX];
                    }
                });
                _rangesChanged = true;
                // Also clears m_bMinMaxCalculated, which the column version leaves to
                // CalculateMinMaxValues.
                m_bMinMaxCalculated = false;
                SetCurrentValue(SurfaceGridSeries3D.DataProperty, m_data);
            }

            var renderer = m_owner as View3D;
            // Besides an owner and a recreator, this path also needs the recreator's rendering
            // engine.
            if (renderer == null || _mBufferRecreator == null || _mBufferRecreator.m_rd == null)
            {
                return SurfaceGridInsertResult.NoData;
            }
            var renderingEngine = _mBufferRecreator.m_rd;

            // Check: is there data on GPU on first place?
            var reusableData = _multiSurfaceGridDataGPU;
            if (_multiSurfaceGridDataGPU != null)
            {
                _multiSurfaceGridDataGPU = reusableData;
            }
            else if (_mSurfaceGridDataGPU != null)
            { 
                reusableData = _mSurfaceGridDataGPU; 
            }
            if (reusableData != null)
            {
                var reverseTriangleWinding = !m_bLightedSurfaceIsTop;
                if (_axisCache3DZ.m_bReversed)
                {
                    reverseTriangleWinding = !reverseTriangleWinding;
                }
                // When the engine does not support row data for this buffer, no GPU patching
                // happens. The buffer is only stored back and the redraw requested.
                if (renderingEngine.isSurfaceRowDataSupported(reusableData))
                {
                    _axisCache3DY.AxisForwardFilling(rowValuesY, renderer.m_dimensions.m_dHeight, ref _floatAxisValuesX);
                    // One path lets the engine shift the GPU surface and append the row. The other
                    // rewrites a single existing row in place.
                    if (renderingEngine.isSurfaceRowDataInsertionSupported(reusableData))
                    {
                        // Lighting is suppressed on this call when m_bSuppressLighting is set or
                        // when the GPU path is usable.
                        renderingEngine.insertSurfaceRowDataToFloatSurfaceGPU(reusableData, iSizeX, iSizeZ, iCopyCount, m_bSuppressLighting || canUseGPU, reverseTriangleWinding, ref _floatAxisValuesX);

                        if (_multiSurfaceGridDataGPU != null)
                        { 
                            _multiSurfaceGridDataGPU = reusableData; 
                        }
                        else if (_mSurfaceGridDataGPU != null)
                        {
                            _mSurfaceGridDataGPU = reusableData; 
                        }

                        // On the GPU path, the cached paletted colours are freed, and the colour
                        // bounds are freed unless a matching surface already existed. The palette
                        // update type is then taken from the engine. Clearing the multi slot makes
                        // the store below put the buffer in _mSurfaceGridDataGPU.
                        if (drawingOnGPU)
                        {
                            _mGridDataCachedPalettedColors = _mBufferRecreator.m_rd.freeDirectXBuffer(_mGridDataCachedPalettedColors, reusableData, false);
                            if (!surfaceExists)
                            {
                                _mGridDataCachedPalettedColorsBounds = _mBufferRecreator.m_rd.freeSurfaceGridColorBuffer(_mGridDataCachedPalettedColorsBounds, reusableData, false);
                            }
                            if (renderingEngine.getPaletteUpdateType(reusableData) == PaletteUpdateType.DataUpdatePalette)
                            {
                                _palettedToUpdate = PaletteUpdateType.DataUpdatePalette;
                            }
                            else
                            {
                                _palettedToUpdate = PaletteUpdateType.DataUpdateNoPalette;
                            }
                            _multiSurfaceGridDataGPU = null;
                        }
                    }
                    else
                    {
                        // Row iSizeZ − 2 holds, after the shift, what used to be the last row. For
                        // example, with 5 rows that is index 3. Its heights are converted to
                        // relative floats for the in-place update.
                        int dataIndex = iSizeZ - 2;
                        float[] heightValues = new float[iSizeX];
                        for (int i = 0; i < iSizeX; i++)
                        {
                            heightValues[i] = _axisCache3DY.AxisAbsoluteToRelativeFloat(m_data[i, dataIndex].Y, renderer.m_dimensions.m_dHeight);
                        }

                        renderingEngine.updateSurfaceRowDataToFloatSurfaceGPU(reusableData, iSizeX, iSizeZ, iCopyCount, m_bSuppressLighting, reverseTriangleWinding, dataIndex, heightValues, ref _floatAxisValuesX);
                    }
                }
                // The buffer goes back into the multi slot if that is still set, otherwise into
                // the single slot.
                if (_multiSurfaceGridDataGPU != null)
                {
                    _multiSurfaceGridDataGPU = reusableData;
                }
                else
                {
                    _mSurfaceGridDataGPU = reusableData;
                }
            }
            m_bLoaded = false;
            _mBufferRecreator.BufferUpdate2();


            return SurfaceGridInsertResult.OK;
        }

        #region virtual series methods
        #region customize properties
        /// <summary>
        /// Lighting depends only on SmoothShading, which also gates the GPU path of both insert
        /// methods.
        /// </summary>
        internal override bool IsLighted()
        {
            return m_bSmoothShading;
        }

        /// <summary>
        /// Only the four line-based wireframe types count. Surface and the dot types return false.
        /// </summary>
        internal override bool IsWireFrame()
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
        /// Source-point colouring applies to both the line and the dot variants.
        /// </summary>
        internal override bool IsWireSourceColored()
        {
            if (m_wireframeType == SurfaceWireframeType3D.WireframeSourcePointColored ||
                m_wireframeType == SurfaceWireframeType3D.DotsSourcePointColored)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the four dot types select point mode.
        /// </summary>
        internal override bool IsPointMode()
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
        /// The two Fast zone types are the only contour types that do not block scroll inserts.
        /// </summary>
        internal override bool IsContourLines()
        {
            return (m_contourLineType == ContourLineType3D.FastColorZones ||
                    m_contourLineType == ContourLineType3D.FastPalettedZones);
        }

        /// <summary>
        /// These four line types make both insert methods return ContourLinesInUse.
        /// </summary>
        internal override bool IsContourBetweenPointsGouraud()
        {
            return (m_contourLineType == ContourLineType3D.ColorLineByY ||
                    m_contourLineType == ContourLineType3D.PalettedLineByY ||
                    m_contourLineType == ContourLineType3D.ColorLineByValue ||
                    m_contourLineType == ContourLineType3D.PalettedLineByValue);
        }

        /// <summary>
        /// This is the subset of the line types that are coloured or paletted by Y.
        /// </summary>
        internal override bool IsContourOneOnGouraud()
        {
            return (m_contourLineType == ContourLineType3D.ColorLineByY ||
                    m_contourLineType == ContourLineType3D.PalettedLineByY);
        }

        /// <summary>
        /// True for the paletted zone type and both paletted line types.
        /// </summary>
        internal override bool IsContourPaletted()
        {
            return (m_contourLineType == ContourLineType3D.FastPalettedZones ||
                    m_contourLineType == ContourLineType3D.PalettedLineByY ||
                    m_contourLineType == ContourLineType3D.PalettedLineByValue);
        }

        /// <summary>
        /// The flag is cleared before the base runs. GetBorderPoints then reads stored coordinates,
        /// which CacheRanges has just rewritten.
        /// </summary>
        internal override void CalculateMinMaxValues()
        {
            if (_rangesChanged)
            {
                CacheRanges();
            }
            _rangesChanged = false;
            base.CalculateMinMaxValues();
        }

        /// <summary>
        /// Places points evenly between the range bounds. For example, XMin 0, XMax 100 and 5
        /// columns give X = 0, 25, 50, 75, 100. A single column or row gets the minimum. Null data
        /// skips the loops, but the min/max flag is still cleared and the data still republished.
        /// </summary>
        internal void CacheRanges()
        {
            int iSizeX = 0;
            int iSizeZ = 0;
            if (m_data != null)
            {
                iSizeX = m_data.GetLength(0);
                iSizeZ = m_data.GetLength(1);
            }
            m_bMinMaxCalculated = false;

            for (int iZ = 0; iZ < iSizeZ; iZ++)
            {
                for (int iX = 0; iX < iSizeX; iX++)
                {
                    if (iSizeX > 1)
                    {
                        m_data[iX, iZ].X = m_dXMin + (iX) * (m_dXMax - m_dXMin) / (iSizeX - 1);
                    }
                    else
                    {
                        m_data[iX, iZ].X = m_dXMin;
                    }

                    if (iSizeZ > 1)
                    {
                        m_data[iX, iZ].Z = m_dZMin + (iZ) * (m_dZMax - m_dZMin) / (iSizeZ - 1);
                    }
                    else
                    {
                        m_data[iX, iZ].Z = m_dZMin;
                    }
                }
            }
            SetCurrentValue(SurfaceGridSeries3D.DataProperty, m_data);
        }
        #endregion
        #region customize data
        public override void CreateNewDataArray(int sizeX, int sizeZ)
        {
            base.CreateNewDataArray(sizeX, sizeZ);
            // A freshly allocated grid gets its X and Z coordinates from the current ranges
            // straight away.
            CacheRanges();
        }

        /// <summary>
        /// X and Z extents come from the range fields, not the points. Only Y is scanned, using
        /// m_iSizeX/m_iSizeZ rather than the array's lengths. With zero sizes, Y stays at
        /// MaxValue/MinValue and the method still returns true. It returns false only when there is
        /// no data array.
        /// </summary>
        public override bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)
        {
            pMin = new PointDouble3D();
            pMax = new PointDouble3D();
            if (m_data != null)
            {
                // X - axis min max values
                pMin.X = m_dXMin;
                pMin.Z = m_dZMin;
                pMax.X = m_dXMax;
                pMax.Z = m_dZMax;

                double dMin = Double.MaxValue;
                double dMax = Double.MinValue;
                double dValue = 0.0;
                for (int iX = 0; iX < m_iSizeX; iX++)
                {
                    for (int iZ = 0; iZ < m_iSizeZ; iZ++)
                    {
                        dValue = m_data[iX, iZ].Y;
                        if (dValue < dMin) dMin = dValue;
                        if (dMax < dValue) dMax = dValue;
                    }
                }
                pMin.Y = dMin;
                pMax.Y = dMax;
                return true;
            }
            return false;
        }
        #endregion
        #region suppliers
        internal override string GetLegendBoxText()
        {
            // A missing title gives an empty legend text rather than null.
            if (m_title == null)
            {
                return "";
            }
            return m_title.m_strTitleText;
        }

        /// <summary>
        /// Returns the four corners of cell (iX, iZ) and their values, so iX must be below sizeX −
        /// 1 and iZ below sizeZ − 1. The ptTR outputs come from point (iX+1, iZ) and the ptBR
        /// outputs from (iX+1, iZ+1) in both branches.
        /// </summary>
        internal override void GetBorderPoints(int iX, int iZ, out double ptBLX, out double ptBLY, out double ptBLZ, out double ptTLX, out double ptTLY, out double ptTLZ,
                                               out double ptTRX, out double ptTRY, out double ptTRZ, out double ptBRX, out double ptBRY, out double ptBRZ,
                                               out double dBLV, out double dTLV, out double dTRV, out double dBRV)
        {
            SurfacePoint bl = m_data[iX, iZ];
            SurfacePoint tl = m_data[iX, iZ + 1];
            SurfacePoint tr = m_data[iX + 1, iZ + 1];
            SurfacePoint br = m_data[iX + 1, iZ];

            dBLV = bl.Value;
            dTLV = tl.Value;
            dTRV = tr.Value;
            dBRV = br.Value;


            if (_rangesChanged)
            {
                // After a scroll, corner X/Z are computed from the ranges rather than the shifted
                // points. For example, XMin 0, XMax 100, 5 columns and iX 2 give ptX 50 and xx 75.
                double ptX = m_dXMin + (iX) * (m_dXMax - m_dXMin) / (m_iSizeX - 1);
                double ptZ = m_dZMin + (iZ) * (m_dZMax - m_dZMin) / (m_iSizeZ - 1);
                ptBLX = ptX;
                ptBLY = bl.Y;
                ptBLZ = ptZ;

                double zz = m_dZMin + (iZ + 1) * (m_dZMax - m_dZMin) / (m_iSizeZ - 1);
                ptTLX = ptX;
                ptTLY = tl.Y;
                ptTLZ = zz;

                double xx = m_dXMin + (iX + 1) * (m_dXMax - m_dXMin) / (m_iSizeX - 1);
                ptTRX = xx;
                ptTRY = br.Y;
                ptTRZ = ptZ;

                ptBRX = xx;
                ptBRY = tr.Y;
                ptBRZ = zz;
            }
            else
            {
                // Without pending range changes, the coordinates stored by CacheRanges are used
                // directly.
                ptBLX = bl.X;
                ptBLY = bl.Y;
                ptBLZ = bl.Z;
                ptTLX = tl.X;
                ptTLY = tl.Y;
                ptTLZ = tl.Z;
                ptTRX = br.X;
                ptTRY = br.Y;
                ptTRZ = br.Z;
                ptBRX = tr.X;
                ptBRY = tr.Y;
                ptBRZ = tr.Z;
            }
        }
        #endregion
        #endregion

        public override string ToString()
        {
            // Returns an empty string rather than the type name.
            return "";
        }

        #region Clone series
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a fresh instance of the concrete type, and the new instance
            // also goes through InitDefaults.
            return new SurfaceGridSeries3D();
        }
        #endregion

        #region Dependency properties callbacks
        /// <summary>
        /// The callbacks below share one shape: cast the owner, compare with the mirrored field,
        /// return when equal, store it, and notify the base.
        /// </summary>
        internal static void LightedSurfaceChanged(System.Windows.DependencyObject d,
                                                   System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D surf = (SurfaceGridSeries3D)d;
            // Only Top maps to true; any other side maps to false.
            var newValue = ((LightedSurfaceSide)e.NewValue == LightedSurfaceSide.Top);
            if (surf.m_bLightedSurfaceIsTop == newValue)
            {
                return;
            }
            surf.m_bLightedSurfaceIsTop = newValue;
            surf.OnRenderingPropertyChanged(32u, null);
        }
        internal static void ContourLineWidthChanged(System.Windows.DependencyObject d,
                                                     System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D surf = (SurfaceGridSeries3D)d;
            double lineWidth = (double)e.NewValue;
            if (surf.m_dContourLineWidth == lineWidth)
            {
                return;
            }

            surf.m_dContourLineWidth = lineWidth;
            // The contour code is informed before the rendering change is signalled.
            surf.InformPointLineContourLineChanged();
            surf.OnRenderingPropertyChanged(32u, null);
        }

        internal static void ContourLinePaletteChanged(System.Windows.DependencyObject d,
                                                       System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D surf = (SurfaceGridSeries3D)d;
            ContourLineType3D countourLineType = (ContourLineType3D)e.NewValue;

            if (surf.m_contourLineType == countourLineType)
            {
                return;
            }

            surf.m_contourLineType = countourLineType;

            surf.InformPointLineContourLineChanged();
            // Uses change code 64u, the same as WireframeTypeChanged, rather than the 32u of the
            // line width.
            surf.OnRenderingPropertyChanged(64u, null);
        }


        internal static void DrawWireframeThroughChanged(System.Windows.DependencyObject d,
                                                         System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D surf = (SurfaceGridSeries3D)d;
            bool isDrawn = (bool)e.NewValue;
            if (surf.m_bDrawWireframeThrough == isDrawn)
            {
                return;
            }
            surf.m_bDrawWireframeThrough = isDrawn;
            surf.OnRenderingPropertyChanged(32u, null);
        }

        internal static void FillChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D surf = (SurfaceGridSeries3D)d;
            var newValue = ((SurfaceFillStyle)e.NewValue);
            if (surf.m_fillStyle == newValue)
            {
                return;
            }
            surf.m_fillStyle = newValue;
            // Fill changes pass change code 0u, like bitmap fill changes.
            surf.OnRenderingPropertyChanged(0u, null);
        }

        internal static void BitmapFillChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D surf = (SurfaceGridSeries3D)d;
            var newValue = ((BitmapFill3D)e.NewValue);
            // An equal fill ends here, so OnBitmapFillChanged and its source registration are
            // skipped.
            if (surf.m_bitmapFill == newValue)
            {
                return;
            }
            surf.OnBitmapFillChanged(newValue);
            surf.OnRenderingPropertyChanged(0u, null);
        }


        /// <summary>
        /// Each range callback updates one bound only, with no swap. For example, RangeMinX 100,
        /// RangeMaxX 0 and 3 columns give X = 100, 50, 0.
        /// </summary>
        internal static void RangeMaxXChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D surf = (SurfaceGridSeries3D)d;
            var newValue = ((double)e.NewValue);

            if (surf.m_dXMax == newValue)
            {
                return;
            }
            surf.m_dXMax = newValue;
            surf.OnRangesChanged();
        }

        internal static void RangeMinXChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D surf = (SurfaceGridSeries3D)d;
            var newValue = ((double)e.NewValue);
            if (surf.m_dXMin == newValue)
            {
                return;
            }
            surf.m_dXMin = newValue;
            surf.OnRangesChanged();
        }

        internal static void RangeMaxZChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D surf = (SurfaceGridSeries3D)d;
            var newValue = ((double)e.NewValue);

            if (surf.m_dZMax == newValue)
            {
                return;
            }
            surf.m_dZMax = newValue;
            surf.OnRangesChanged();

        }

        internal static void RangeMinZChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D surf = (SurfaceGridSeries3D)d;
            var newValue = ((double)e.NewValue);
            if (surf.m_dZMin == newValue)
            {
                return;
            }
            surf.m_dZMin = newValue;
            surf.OnRangesChanged();
        }

        internal static void WireframeTypeChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D surf = (SurfaceGridSeries3D)d;
            var newValue = ((SurfaceWireframeType3D)e.NewValue);
            if (surf.m_wireframeType == newValue)
            {
                return;
            }
            surf.m_wireframeType = newValue;
            // Sets m_bLoaded, as range changes do, before signalling the change.
            surf.m_bLoaded = true;
            surf.OnRenderingPropertyChanged(64u, null);

        }

        internal static void SmoothShadingChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SurfaceGridSeries3D surf = (SurfaceGridSeries3D)d;
            var newValue = (bool)e.NewValue;
            if (surf.m_bSmoothShading == newValue)
            {
                return;
            }
            surf.m_bSmoothShading = newValue;
            // Uses its own change code of 96u, different from the 32u and 64u used by the other
            // callbacks.
            surf.OnRenderingPropertyChanged(96u, null);
        }
        /// <summary>
        /// Without data, only the mirrored field changes and nothing is redrawn. CreateNewDataArray
        /// applies the ranges later through CacheRanges.
        /// </summary>
        private void OnRangesChanged()
        {
            if (m_data != null)
            {
                CacheRanges();
                m_bLoaded = true;
                OnRenderingPropertyChanged(32u, null);
            }
        }
        #endregion
    }
}
