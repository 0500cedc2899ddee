using System;
using System.ComponentModel;
using System.Windows;

using SharpDX;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting.Series3D
{
    /// <summary>
    /// Waterfall series. Shows multiple waterfall areas stacked Z direction. As a specialty, the strips can be freely bent, in X and Z directions.
    /// </summary>
    [System.Serializable]
    [Description("Waterfall series. Shows multiple waterfall areas stacked Z direction. As a specialty, the strips can be freely bent, in X and Z directions.")]
    public class WaterfallSeries3D : SurfaceSeries3DBase
    {
        #region Dependency properties
        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty LightedSurfaceProperty =
        DependencyProperty.Register("LightedSurface", typeof(LightedSide), typeof(WaterfallSeries3D),
        new PropertyMetadata(LightedSide.Front,
        new PropertyChangedCallback(LightedSurfaceChanged)));

        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty BaseLevelProperty =
        DependencyProperty.Register("BaseLevel", typeof(double), typeof(WaterfallSeries3D),
        new PropertyMetadata((double)0,
        new PropertyChangedCallback(BaseLevelChanged)));

        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty ContourLineTypeProperty =
        DependencyProperty.Register("ContourLineType", typeof(WaterfallContourLineType), typeof(WaterfallSeries3D),
        new PropertyMetadata(WaterfallContourLineType.FastColorZones,
        new PropertyChangedCallback(ContourLineTypeChanged)));

        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty WireframeTypeProperty =
        DependencyProperty.Register("WireframeType", typeof(WaterfallWireframeType), typeof(WaterfallSeries3D),
        new PropertyMetadata(WaterfallWireframeType.WireframePalettedByY,
        new PropertyChangedCallback(WireframeTypeChanged)));
        
        /// <summary>
        /// Dependency property
        /// </summary>
        public static readonly DependencyProperty FillProperty =
        DependencyProperty.Register("Fill", typeof(IntensityFillStyle), typeof(WaterfallSeries3D),
        new PropertyMetadata(IntensityFillStyle.Paletted,
        new PropertyChangedCallback(FillChanged)));
        #endregion

        #region Internal Fields
        /// <summary>
        /// These field defaults must equal the dependency property metadata defaults, because the
        /// change callbacks only fire on a change and would never set the fields for a value left
        /// at its default.
        /// </summary>
        internal double m_dBaseLevel = 0;
        internal WaterfallContourLineType m_contourLineStyle = WaterfallContourLineType.FastColorZones; //default
        internal WaterfallWireframeType m_wireframeStyle = WaterfallWireframeType.WireframePalettedByY; //default
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor of <see cref="WaterfallSeries3D"/>.Used in case this series is used as part of <see cref="ElvaRo.WPF.BindableCharting.Views.View3D.View3D"/>.
        /// </summary>
        public WaterfallSeries3D()
          : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
        }

        /// <summary>
        /// Constructor of <see cref="WaterfallSeries3D"/>.
        /// </summary>
        /// <param name="owner">Owner view</param>
        /// <param name="xAxis">XAxis to be used</param>
        /// <param name="yAxis">YAxis to be used</param>
        /// <param name="zAxis">ZAxis to be used</param>
        public WaterfallSeries3D(ElvaRo.WPF.BindableCharting.Views.View3D.View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
          : base(owner, xAxis, yAxis, zAxis)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Dispose all resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Method for creating initial general palette for <see cref="ValueRangePalette"/>. Used by internal structure.
        /// </summary>
        protected override void CreatePalette()
        {
            base.CreatePalette();

            // The field and the dependency property are kept in step. SetCurrentValue changes the
            // value without replacing an existing binding.
            m_palette.m_type = PaletteType.Gradient;
            m_palette.SetCurrentValue(ElvaRo.WPF.BindableCharting.ValueRangePalette.TypeProperty, m_palette.m_type);
        }

        /// <summary>
        /// Method for creating initial title. Used by internal structure.
        /// </summary>
        protected override void CreateTitle()
        {
            base.CreateTitle();

            // The default title text is written to both the field and the Text property, through
            // SetCurrentValue so any binding stays intact.
            m_title.m_strTitleText = "Waterfall";
            m_title.SetCurrentValue(ElvaRo.WPF.BindableCharting.Titles.TitleBase.TextProperty, m_title.m_strTitleText);
        }

        /// <summary>
        /// Method for creating initial wireframe offset. Used by internal structure.
        /// </summary>
        protected override void CreateWireframeOffset()
        {
            base.CreateWireframeOffset();

            // This is the default offset handed to the draw data builder as the wireframe offset
            // vector: zero in X and Y, -0.10 in Z.
            m_wireframeOffset.SetValues(0, 0, -0.10f);
        }

        /// <summary>
        /// Method for quering whether main style is something of the Wireframe styles
        /// </summary>
        /// <returns></returns>
        internal override bool IsRegularWireframeStyle()
        {
            // Only these four styles count as regular wireframe; every other style returns false.
            if( m_wireframeStyle == WaterfallWireframeType.Wireframe ||
                m_wireframeStyle == WaterfallWireframeType.WireframePalettedByY ||
                m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored ||
                m_wireframeStyle == WaterfallWireframeType.WireframePalettedByValue ) {

                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Method for quering whether main style is to color the wireframe based on source point colors
        /// </summary>
        /// <returns></returns>
        internal override bool IsWireframeSourcePointColoring()
        {
            if( m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored ) {
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// Method for determining whether contour lines are zone lines
        /// </summary>
        /// <returns></returns>
        internal override Boolean IsFastContourZoneLines()
        {
            // Both fast zone types count as zone lines, while only the paletted one is treated as
            // paletted below.
            return (m_contourLineStyle == WaterfallContourLineType.FastColorZones ||
                    m_contourLineStyle == WaterfallContourLineType.FastPalettedZones);
        }

        /// <summary>
        /// Method for determining whether contour lines are ordinary color or paletted color
        /// </summary>
        /// <returns></returns>
        internal override Boolean IsPalettedContourLines()
        {
            return ( m_contourLineStyle == WaterfallContourLineType.FastPalettedZones);
        }

        /// <summary>
        /// Method for rebuilding bare vertex and index buffers of the graphical content. Used by INTERNAL STRUCTURE.
        /// </summary>
        internal override void RebuildDrawData()
        {
            // Buffers are released before any early return, so a missing chart or empty data
            // leaves nothing stale to draw. Those early returns also leave m_bIsDrawDataDirty
            // unchanged.
            DisposeStaticBuffers(true, true, true);

            if (m_chart == null) {
                return;            
            }

            if (m_xAxis == null || m_yAxis == null || m_zAxis == null) {
                // Missing axes are resolved from the chart's view before coordinates are computed
                // from them.
                SetSubNodeOwners(m_chart.m_view3D);
            }
            
            // Row count is taken from column 0 only, so every column is expected to hold at least
            // as many points as the first one.
            if( m_data == null || m_data.Count == 0 || m_data[0].Count == 0) {
                return;
            }

            Int32 iColumns = 0;
            Int32 iRows = 0;

            iColumns = m_data.Count;
            iRows = m_data[0].Count;

            //We might have appended due to mouse events and auto-optimize
            //=>need recalculation. This is the sole place to get clean
            //totalMaxValue.
            m_bMinMaxCalculated = false;
            

            // One strip segment spans each pair of adjacent columns: 5 columns give 4 segments,
            // and a single column gives 0 and returns with nothing built.
            Int32 iSurfaceIndexBufferSize = (iColumns - 1) * 6; //two triangles
            Int32 iSurfaceCoordsSize = iColumns - 1;
            if (iSurfaceCoordsSize < 1) {
                return;            
            }

            ElvaRo.WPF.BindableCharting.Views.View3D.View3D v = m_owner as ElvaRo.WPF.BindableCharting.Views.View3D.View3D;

            //Calculate the point coordinates of the surface from data indexes,
            //subtracting viewport offset so it's already in device coordinates
            Vector3[][] vSurfaceCoords = v.SurfacePoints3DToCoordsW(m_data, this);

            // This mirrors the shape of m_data so it converts with the same column and row
            // indexing as the top surface.
            SurfacePointMatrix bottomData = new SurfacePointMatrix();

            for (Int32 i = 0; i < iColumns; i++ )
            {
                bottomData.Add(new SurfacePointCollection());

                for (Int32 iPoints = 0; iPoints < iRows; iPoints++) {
                    bottomData[i].Add(new SurfacePoint());
                }
            }

            ElvaRo.RenderingDefinitions.PointDouble3DColored[,] caller_pointer = new ElvaRo.RenderingDefinitions.PointDouble3DColored[iColumns, iRows];


            //build vertex buffer data
            for (Int32 iRow = 0; iRow < iRows; iRow++)
            {
                for (Int32 iColumn = 0; iColumn < iColumns; iColumn++)
                {
                    SurfacePoint col = m_data[iColumn][iRow];
                    
                    bottomData[iColumn][iRow].X = col.X;
                    // Only Y is replaced by the base level; keeping X and Z lets the lower edge
                    // follow the same bent path as the data.
                    bottomData[iColumn][iRow].Y = m_dBaseLevel;
                    bottomData[iColumn][iRow].Z = col.Z;

                    // This keeps the original Y and color per point, indexed [column, row], for
                    // the draw data builder.
                    caller_pointer[iColumn, iRow].X = col.X;
                    caller_pointer[iColumn, iRow].Y = col.Y;
                    caller_pointer[iColumn, iRow].Z = col.Z;
                    caller_pointer[iColumn, iRow].Color = ExtensionsClass.ToArgb(col.Color);
                }
            }

            Vector3[][] vBottomCoords = v.SurfacePoints3DToCoordsW(bottomData, this);

            Vector3 vWfOffsetColor = new Vector3((float)m_wireframeOffset.m_dX, (float)m_wireframeOffset.m_dY, (float)m_wireframeOffset.m_dZ);

            // The column-pair count is passed rather than the column count, and the surface and
            // wireframe buffers come back through the ref arguments.
            m_chart.m_rd.MakeWaterfallSeriesDrawData3D(
              ref m_ddSurface,
              ref m_ddSurfaceCache,
              ref m_ddWireframe,
              (ElvaRo.RenderingEngine.RenderingEngineBase.SurfaceFillStyle)m_fillStyle,
              (ElvaRo.RenderingDefinitions.WaterfallWireframeType)m_wireframeStyle,
              IsRegularWireframeStyle(),
              IsWireframeSourcePointColoring(),
              m_lineStyleWireframe.m_color.ToArgb(),
              (float)m_lineStyleWireframe.m_dWidth, 
              (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyleWireframe.m_enumPattern,
              m_lineStyleWireframe.m_iPatternScale,
              vWfOffsetColor,
              (ElvaRo.RenderingDefinitions.LineOptimization)m_lineStyleWireframe.m_enumLineOptimization,
              iSurfaceCoordsSize,
              iRows,
              ref vSurfaceCoords,
              ref vBottomCoords,
              ref caller_pointer,
              m_dBaseLevel,
              m_baseColor,
              m_bPrimarySurfaceSideLit,
              m_bSuppressLighting,

              ref m_vbStaticSurface,
              ref m_ibStaticSurface,
              ref m_staticSurfaceDrawDataType
              );

            //no more pending drawdata work

            m_bIsDrawDataDirty = false;

        }

        /// <summary>
        /// Method for retrieving the title text from this object. Used by INTERNAL STRUCTURE.
        /// </summary>
        /// <returns></returns>
        internal override string GetTitleText()
        {
            // Callers get an empty string rather than null when no title exists.
            if (m_title == null) {
                return "";
            }
            else {
                return m_title.m_strTitleText;
            }
        }

        /// <summary>
        /// Column must be below the column count minus one, because the next column is read as the
        /// right edge. For example, column 2 spans data columns 2 and 3.
        /// </summary>
        internal override void GetValuesFromDataAs3DRectangle(int column, int row, out double bottomLeftX, out double bottomLeftY, out double bottomLeftZ,
            out double topLeftX, out double topLeftY, out double topLeftZ, out double bottomRightX, out double bottomRightY, out double bottomRightZ,
            out double topRightX, out double topRightY, out double topRightZ, out double bottomLeftValue, out double topLeftValue, out double topRightValue,
            out double bottomRightValue)
        {
            double yLowValue = m_dBaseLevel;

            SurfacePoint curData = m_data[column][row];
            SurfacePoint nextColumnData = m_data[column + 1][row];

            bottomLeftX = curData.X;
            // The bottom edge lies at the base level, and each edge's top and bottom share that
            // column's value.
            bottomLeftY = yLowValue;
            bottomLeftZ = curData.Z;

            topLeftX = curData.X;
            topLeftY = curData.Y;
            topLeftZ = curData.Z;
            bottomLeftValue = topLeftValue = curData.Value;

            bottomRightX = nextColumnData.X;
            bottomRightY = yLowValue;
            bottomRightZ = nextColumnData.Z;

            topRightX = nextColumnData.X;
            topRightY = nextColumnData.Y;
            topRightZ = nextColumnData.Z;
            topRightValue = bottomRightValue = nextColumnData.Value;
        }

        /// <summary>
        /// Method for retrieving text string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }
        #endregion

        #region Dependency properties - Callbacks
        /// <summary>
        /// Callback method
        /// </summary>
        internal static void LightedSurfaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WaterfallSeries3D surface = (WaterfallSeries3D)d;

            // Any LightedSide other than Front counts as not lighting the primary side.
            bool value = ((LightedSide)e.NewValue == LightedSide.Front);
            // Unchanged values return early so that no redundant chart invalidation is raised.
            if (surface.m_bPrimarySurfaceSideLit == value) {
                return;
            }

            surface.m_bPrimarySurfaceSideLit = value;

            surface.InvalidateChart(32u, null);
        }

        /// <summary>
        /// Callback method
        /// </summary>
        internal static void BaseLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WaterfallSeries3D series = (WaterfallSeries3D)d;

            double newValue = (double)e.NewValue; ;

            // This is an exact double comparison. NaN never equals itself, so assigning NaN always
            // invalidates.
            if (series.m_dBaseLevel == newValue) {
                return;
            }

            series.m_dBaseLevel = newValue;

            series.InvalidateChart(32u, null);
        }

        /// <summary>
        /// Callback method
        /// </summary>
        internal static void ContourLineTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WaterfallSeries3D series = (WaterfallSeries3D)d;

            WaterfallContourLineType newValue = (WaterfallContourLineType)e.NewValue;

            if (series.m_contourLineStyle == newValue) {
                return;
            }

            series.m_contourLineStyle = newValue;

            series.InvalidateChart(64u, null);
        }

        /// <summary>
        /// Callback method
        /// </summary>
        internal static void WireframeTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WaterfallSeries3D series = (WaterfallSeries3D)d;

            WaterfallWireframeType newValue = (WaterfallWireframeType)e.NewValue;

            if (series.m_wireframeStyle == newValue) {
                return;
            }

            series.m_wireframeStyle = newValue;

            series.InvalidateChart(64u, null);
        }

        /// <summary>
        /// Callback method
        /// </summary>
        internal static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WaterfallSeries3D series = (WaterfallSeries3D)d;

            // The comparison is made after mapping to SurfaceFillStyle, so two fill values that
            // map to the same style cause no invalidation.
            SurfaceFillStyle newValue = GetSurfaceFillStyle((IntensityFillStyle)e.NewValue);

            if (series.m_fillStyle == newValue) {
                return;
            }

            series.m_fillStyle = newValue;

            // 96u is 32u combined with 64u, so a fill change raises both invalidation bits used by
            // the other callbacks.
            series.InvalidateChart(96u, null);
        }
        #endregion

        #region Dependency properties - Property accessors
        /// <summary>
        /// Gets or sets surface side which is being lit correctly. This is a dependency property.
        /// </summary>
        [Description("Gets or sets surface side which is being lit correctly. This is a dependency property.")]
        public LightedSide LightedSurface
        {
            get { return (LightedSide)GetValue(LightedSurfaceProperty); }
            set { SetValue(LightedSurfaceProperty, value); }
        }

        /// <summary>
        /// Gets or sets base level (Y value). This is a dependency property.
        /// </summary>
        [Description("Gets or sets base level (Y value). This is a dependency property.")]
        public double BaseLevel
        {
            get { return (double)GetValue(BaseLevelProperty); }
            set { SetValue(BaseLevelProperty, value); }
        }

        /// <summary>
        /// Gets or sets contour line type. This is a dependency property.
        /// </summary>
        [Description("Gets or sets contour line type. This is a dependency property.")]
        public WaterfallContourLineType ContourLineType
        {
            get { return (WaterfallContourLineType)GetValue(ContourLineTypeProperty); }
            set { SetValue(ContourLineTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets wireframe style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets wireframe style. This is a dependency property.")]
        public WaterfallWireframeType WireframeType
        {
            get { return (WaterfallWireframeType)GetValue(WireframeTypeProperty); }
            set { SetValue(WireframeTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets surface fill. This is a dependency property.
        /// </summary>
        [Description("Gets or sets surface fill. This is a dependency property.")]
        public IntensityFillStyle Fill
        {
            get { return (IntensityFillStyle)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }
        #endregion

        #region Internal dependency overrides

        /// <summary>
        /// Bindable collection item
        /// </summary>
        /// <returns></returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable needs this to create new instances when the series is cloned.
            return new WaterfallSeries3D();
        }
        #endregion
    }

    /// <summary>
    /// Collection of <see cref="WaterfallSeries3D"/> objects.
    /// </summary>
    public class WaterfallSeries3DCollection : ChildObjectCollection<WaterfallSeries3D>
    {
        /// <summary>
        /// Constructor of this collection.
        /// </summary>
        public WaterfallSeries3DCollection()
        {
        }
    }
}
