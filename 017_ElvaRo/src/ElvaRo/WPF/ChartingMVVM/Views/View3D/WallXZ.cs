/*
 * Builds the line geometry for a 3D chart wall lying in the XZ plane, such as a top or bottom
 * face, and keeps its grid settings in step with WPF dependency properties. Property-changed
 * callbacks cache each new value in a field, set m_isUpdateRequired and call Invalidate. Update
 * then picks the primary or secondary X and Z axes from the owning View3D and emits vertex pairs
 * at the height chosen by the wall type. X grid lines run across the depth and Z grid lines run
 * across the width. The Z results travel through the Y-named outputs, fields and strip color
 * inherited from the base.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using SharpDX;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// XZ plane wall.
    /// </summary>
    [Serializable]
    [Description("XZ plane wall.")]
    public class WallXZ : WallBase
    {
        #region Fields

        /// <summary>
        /// Chooses which X axis of the owning view feeds the grid lines that run along the depth;
        /// it is mirrored into m_xGridAxis.
        /// </summary>
        public static readonly DependencyProperty XGridAxisProperty
            = DependencyProperty.Register("XGridAxis", typeof(GridAxis), typeof(WallXZ),
                new PropertyMetadata(GridAxis.Primary, XGridAxisPropertyChanged));

        /// <summary>
        /// Chooses which Z axis feeds the grid lines that run across the width; it is mirrored into
        /// m_zGridAxis.
        /// </summary>
        public static readonly DependencyProperty ZGridAxisProperty
            = DependencyProperty.Register("ZGridAxis", typeof(GridAxis), typeof(WallXZ),
                new PropertyMetadata(GridAxis.Primary, ZGridAxisPropertyChanged));

        /// <summary>
        /// Selects which dimensions draw color strips; the callback converts the value to the
        /// shared WallGridStrip type.
        /// </summary>
        public static readonly DependencyProperty GridStripsProperty
            = DependencyProperty.Register("GridStrips", typeof(WallGridStripXZ), typeof(WallXZ),
                new PropertyMetadata(WallGridStripXZ.Both, GridStripsPropertyChanged));

        /// <summary>
        /// Changes are converted to ColorRD and cached in m_gridStripColorX.
        /// </summary>
        public static readonly DependencyProperty GridStripColorXProperty
            = DependencyProperty.Register("GridStripColorX", typeof(Color), typeof(WallXZ),
                new PropertyMetadata(DefaultColors.gridStripColorX, GridStripColorXPropertyChanged));

        /// <summary>
        /// The Z strip color defaults to the Y strip default color and is cached in the base field
        /// m_gridStripColorY.
        /// </summary>
        public static readonly DependencyProperty GridStripColorZProperty
            = DependencyProperty.Register("GridStripColorZ", typeof(Color), typeof(WallXZ),
                new PropertyMetadata(DefaultColors.gridStripColorY, GridStripColorZPropertyChanged));
        
        /// <summary>
        /// Field copies of the axis selections, read directly by Update. They start at Primary to
        /// match the property defaults, since WPF does not call the change callback for a default
        /// value.
        /// </summary>
        internal GridAxis m_xGridAxis = GridAxis.Primary;
        internal GridAxis m_zGridAxis = GridAxis.Primary;
        #endregion

        #region Constructors
        /// <summary>
        /// Attaches the wall to its owner and wall type; Update casts the owner to View3D for axes
        /// and dimensions.
        /// </summary>
        public WallXZ(IChartNode owner, WallType type) : base(owner, type)
        {
            Construct();
        }

        /// <summary>
        /// Parameterless form, used by CreateInstanceCore during Freezable cloning.
        /// </summary>
        public WallXZ() : base()
        {
            Construct();
        }
        #endregion

        #region Methods
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion
        #region Protected methods

        /// <summary>
        /// Same output contract as the XY wall, with Z in the second slot. Each in-range grid value
        /// yields a two-vertex segment, index arrays are filled only under custom ticks, and a
        /// skipped axis leaves its outputs null. The Z axis result is returned through
        /// gridIndicesY, vertexArrayGridY and vertexArrayGridYStrip.
        /// </summary>
        internal override void Update(out int[] gridIndicesX, out int[] gridIndicesY, out Vector3[] vertexArrayGridX, out Vector3[] vertexArrayGridXStrip, out Vector3[] vertexArrayGridY, out Vector3[] vertexArrayGridYStrip)
        {
            gridIndicesX = gridIndicesY = null;
            AxisX3D X = null;
            // Holds the Z axis despite its name, so the second half of the method reads like the
            // XY wall's Y section.
            AxisZ3D Y = null;
            View3D v = m_owner as View3D;
            // A GridAxis value other than Primary or Secondary leaves the axis null and skips its
            // section.
            if (m_xGridAxis == GridAxis.Primary )
            {
                X = v.m_XAxisPrimary3D;
            }
            else if (m_xGridAxis == GridAxis.Secondary)
            {
                X = v.m_XAxisSecondary3D;
            }
            if (m_zGridAxis == GridAxis.Primary)
            {
                Y = v.m_ZAxisPrimary3D;
            }
            else if (m_zGridAxis == GridAxis.Secondary)
            {
                Y = v.m_ZAxisSecondary3D;
            }

            Vector3[] gridX = null;
            Vector3[] gridXStrip = null;
            Vector3[] gridY = null;
            Vector3[] gridYStrip = null;

            float newY = 0.0f;

            // Top sits at +height/2 and Bottom at -height/2; other wall types keep the plane at Y
            // = 0. For a height of 80, Bottom gives Y = -40.
            if (m_wallType == WallType.Top)
            {
                newY = (float)(v.m_dimensions.m_dHeight / 2.0);
            }
            else if (m_wallType == WallType.Bottom)
            {
                newY = (float)(-v.m_dimensions.m_dHeight / 2.0);
            }

            //X grid lines
            if (X != null && X.m_3DAxisEffect != null)
            {
                // Custom ticks supply sorted custom grid values; otherwise grid values are
                // generated from the axis.
                double[] gridValues = X.m_bCustomTicksEnabled ? m_listSortedCustomGridValues(X.m_listSortedCustomGrids) : m_generateGridValues(X);
                int gridCountX = gridValues.Length;
                // Records the X screen coordinates under the first strip dimension, using the
                // unfiltered value count.
                m_gridWidthScreenCoordinates = m_calculateGridScreenCoordinates(X, gridCountX, WallGridStrip.First);

                // Sized for every value being in range; trimmed after the loop.
                gridX = new Vector3[gridCountX * 2];
                gridIndicesX = new int[gridCountX];
                int vi = 0;
                float currentX = 0.0f;

                // X values map over the full width, and each line runs front to back from -depth/2
                // to +depth/2; a depth of 60 gives Z endpoints of -30 and 30.
                float actualWidthScreen = (float)v.m_dimensions.m_dWidth;
                float actualLenDepth = -(float)(v.m_dimensions.m_dDepth / 2.0);
                float actualPosiDepth = -(actualLenDepth);
                int gridIndexCounter = 0;
                for (int i = 0; i < gridCountX; ++i)
                {
                    var line = gridValues[i];
                    // Values outside the axis range add no vertices and no tick index, so vi
                    // counts two per drawn line.
                    if (X.m_dMinimum <= line && line <= X.m_dMaximum)
                    {
                        currentX = (float)X.GetPositionInDataView(line, actualWidthScreen);
                        gridX[vi++] = new Vector3(currentX, newY, actualLenDepth);
                        gridX[vi++] = new Vector3(currentX, newY, actualPosiDepth);
                        if (X.m_bCustomTicksEnabled)
                        {
                            // Records a custom tick index only for a line that is drawn.
                            UpdateCustomTickIndex(gridIndicesX, ref gridIndexCounter, line, X.m_listCustomAxisTicks);
                        }
                    }
                }
                // Resize array so that it includes correct amount of gridlines.
                if (gridX.Length > vi)
                {
                    // Trims unused slots; when every value was in range the lengths already match
                    // and no resize happens.
                    Array.Resize(ref gridX, vi);
                }
                if (gridIndicesX.Length != gridIndexCounter)
                {
                    // Shrinks the index array to what UpdateCustomTickIndex wrote, which is empty
                    // when custom ticks are off.
                    Array.Resize(ref gridIndicesX, gridIndexCounter);
                }

                // Grid strip part.
                if (X.m_gridStripValues != null)
                {
                    // Strip lines use the same filter and mapping in their own array and add no
                    // tick indices.
                    var gridStripLinesX = X.m_gridStripValues;
                    int gridStripCountX = gridStripLinesX.Length;
                    gridXStrip = new Vector3[gridStripCountX * 2];
                    vi = 0;
                    for (int i = 0; i < gridStripCountX; ++i)
                    {
                        var line = gridStripLinesX[i];
                        if (X.m_dMinimum <= line && line <= X.m_dMaximum)
                        {
                            currentX = (float)X.GetPositionInDataView(line, actualWidthScreen);
                            gridXStrip[vi++] = new Vector3(currentX, newY, actualLenDepth);
                            gridXStrip[vi++] = new Vector3(currentX, newY, actualPosiDepth);
                        }
                    }
                    // Resize array so that it includes correct amount of strip gridlines.
                    if (gridXStrip.Length >= vi)
                    {
                        Array.Resize(ref gridXStrip, vi);
                    }
                }
            }


            // Z grid lines
            if (Y != null && Y.m_3DAxisEffect != null)
            {
                // Z grid values are chosen the same way as the X grid values.
                double[] gridValues = Y.m_bCustomTicksEnabled ? m_listSortedCustomGridValues(Y.m_listSortedCustomGrids) : m_generateGridValues(Y);
                int gridCountY = gridValues.Length;
                // Z screen coordinates are stored in the height-named field under the second strip
                // dimension.
                m_gridHeightScreenCoordinates = m_calculateGridScreenCoordinates(Y, gridCountY, WallGridStrip.Second);

                gridY = new Vector3[gridCountY * 2];
                gridIndicesY = new int[gridCountY];
                int vi = 0;
                float currentY = 0.0f;

                // Z values map over the full depth into the vertex's Z component, and each line
                // spans the width from -width/2 to +width/2 at the wall's height.
                float actualDepthScreen = (float)v.m_dimensions.m_dDepth;
                float actualLeftWidthScreen = -(float)(v.m_dimensions.m_dWidth / 2.0);
                float actualRightWidthScreen = -(actualLeftWidthScreen);
                int gridIndexCounter = 0;
                for (int i = 0; i < gridCountY; ++i)
                {
                    var line = gridValues[i];
                    if (Y.m_dMinimum <= line && line <= Y.m_dMaximum)
                    {
                        currentY = (float)Y.GetPositionInDataView(line, actualDepthScreen);
                        gridY[vi++] = new Vector3(actualLeftWidthScreen, newY, currentY);
                        gridY[vi++] = new Vector3(actualRightWidthScreen, newY, currentY);
                        if (Y.m_bCustomTicksEnabled)
                        {
                            UpdateCustomTickIndex(gridIndicesY, ref gridIndexCounter, line, Y.m_listCustomAxisTicks);
                        }
                    }
                }
                // Resize array so that it includes correct amount of gridlines.
                if (gridY.Length >= vi)
                {
                    // Trims the unused vertex slots left by out-of-range Z values.
                    Array.Resize(ref gridY, vi);
                }
                if (gridIndicesY.Length != gridIndexCounter)
                {
                    // Shrinks the index array to the count written, which is empty without custom
                    // ticks.
                    Array.Resize(ref gridIndicesY, gridIndexCounter);
                }

                // Grid strip part.
                if (Y.m_gridStripValues != null)
                {
                    // Z strip lines follow the same range filter and placement as the Z grid
                    // lines.
                    var gridStripLinesY = Y.m_gridStripValues;
                    int gridStripCountY = gridStripLinesY.Length;
                    gridYStrip = new Vector3[gridStripCountY * 2];
                    vi = 0;
                    for (int i = 0; i < gridStripCountY; ++i)
                    {
                        var line = gridStripLinesY[i];
                        if (Y.m_dMinimum <= line && line <= Y.m_dMaximum)
                        {
                            currentY = (float)Y.GetPositionInDataView(line, actualDepthScreen);
                            gridYStrip[vi++] = new Vector3(actualLeftWidthScreen, newY, currentY);
                            gridYStrip[vi++] = new Vector3(actualRightWidthScreen, newY, currentY);
                        }
                    }
                    // Resize array so that it includes correct amount of strip gridlines.
                    if (gridYStrip.Length >= vi)
                    {
                        Array.Resize(ref gridYStrip, vi);
                    }
                }
            }
            // Outputs come from locals initialised to null, so skipped sections come out null.
            vertexArrayGridX = gridX;
            vertexArrayGridXStrip = gridXStrip;
            vertexArrayGridY = gridY;
            vertexArrayGridYStrip = gridYStrip;
        }
        #endregion
        #region Base members

        public override string ToString()
        {
            // Returns an empty string rather than the type name.
            return "";
        }
        #endregion

        #region CLR Properties
        /// <summary>
        /// Gets or sets source axis for X grid.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets source axis for X grid. This is a dependency property.")]
        public GridAxis XGridAxis
        {
            get { return (GridAxis)GetValue(XGridAxisProperty); }
            set { SetValue(XGridAxisProperty, value); }
        }

        /// <summary>
        /// Gets or sets source axis for Z grid.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets source axis for Z grid. This is a dependency property.")]
        public GridAxis ZGridAxis
        {
            get { return (GridAxis)GetValue(ZGridAxisProperty); }
            set { SetValue(ZGridAxisProperty, value); }
        }

        /// <summary>
        /// Gets or sets grid color strips.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid color strips. This is a dependency property.")]
        public WallGridStripXZ GridStrips
        {
            get { return (WallGridStripXZ)GetValue(GridStripsProperty); }
            set { SetValue(GridStripsProperty, value); }
        }

        /// <summary>
        /// Gets or sets grid strip color for X dimension.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid strip color for X dimension. This is a dependency property.")]
        public Color GridStripColorX
        {
            get { return (Color)GetValue(GridStripColorXProperty); }
            set { SetValue(GridStripColorXProperty, value); }
        }

        /// <summary>
        /// Gets or sets grid strip color for Z dimension.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid strip color for Z dimension. This is a dependency property.")]
        public Color GridStripColorZ
        {
            get { return (Color)GetValue(GridStripColorZProperty); }
            set { SetValue(GridStripColorZProperty, value); }
        }

        #endregion
        #region DependencyProperty methods

        static void XGridAxisPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Exits early when the cached value is unchanged; otherwise it stores the value, sets
            // m_isUpdateRequired and calls Invalidate.
            WallXZ wallXZ = (WallXZ)d;
            GridAxis gridAxis = (GridAxis)e.NewValue;
            if (wallXZ.m_xGridAxis == gridAxis)
                return;

            wallXZ.m_xGridAxis = gridAxis;
            wallXZ.m_isUpdateRequired = true;
            wallXZ.Invalidate(0, null);
        }

        static void ZGridAxisPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Same pattern as the X callback, applied to m_zGridAxis.
            WallXZ wallXZ = (WallXZ)d;
            GridAxis gridAxis = (GridAxis)e.NewValue;
            if (wallXZ.m_zGridAxis == gridAxis)
                return;

            wallXZ.m_zGridAxis = gridAxis;
            wallXZ.m_isUpdateRequired = true;
            wallXZ.Invalidate(0, null);
        }

        static void GridStripsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXZ wallXZ = (WallXZ)d;
            // The XZ-specific enum is cast to WallGridStrip through its underlying value, so the
            // numeric values of the two enums must line up for the cast to select the same strips.
            WallGridStrip gridStrips = (WallGridStrip)(WallGridStripXZ)e.NewValue;
            if (wallXZ.m_wallGridStrips == gridStrips)
                return;

            wallXZ.m_wallGridStrips = gridStrips;
            wallXZ.m_isUpdateRequired = true;
            wallXZ.Invalidate(0, null);
        }

        static void GridStripColorXPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXZ wallXZ = (WallXZ)d;
            // Equality is checked after conversion to ColorRD, before anything is stored.
            ColorRD value = ColorConversion.ToColorRD((Color)e.NewValue);
            if (wallXZ.m_gridStripColorX == value)
                return;

            wallXZ.m_gridStripColorX = value;
            wallXZ.m_isUpdateRequired = true;
            wallXZ.Invalidate(0, null);
        }

        static void GridStripColorZPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXZ wallXZ = (WallXZ)d;
            // The Z strip color is stored in m_gridStripColorY, the second strip dimension slot
            // shared with the base class.
            ColorRD value = ColorConversion.ToColorRD((Color)e.NewValue);
            if (wallXZ.m_gridStripColorY == value)
                return;

            wallXZ.m_gridStripColorY = value;
            wallXZ.m_isUpdateRequired = true;
            wallXZ.Invalidate(0, null);
        }
        #endregion

        #region Freezable members
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a fresh instance of the concrete type, created here with the
            // parameterless constructor.
            return new WallXZ();
        }
        #endregion
    }
}
