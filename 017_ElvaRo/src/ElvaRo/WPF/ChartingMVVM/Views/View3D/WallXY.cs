/*
 * Builds the line geometry for a 3D chart wall lying in the XY plane and keeps its grid settings
 * in step with WPF dependency properties. Each property-changed callback copies the new value into
 * a plain field, sets m_isUpdateRequired and calls Invalidate. Update reads those fields, picks
 * the primary or secondary X and Y axis from the owning View3D, and turns each axis's grid values
 * into vertex pairs. X grid lines run vertically across the wall's height and Y grid lines run
 * horizontally across its width, both at the Z depth chosen by the wall type. Strip lines come
 * from each axis's own strip values and go out in separate arrays.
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
    /// XY plane wall.
    /// </summary>
    [Serializable]
    [Description("XY plane wall.")]
    public class WallXY : WallBase
    {
        #region Fields
        /// <summary>
        /// Chooses which X axis of the owning view feeds the vertical grid lines; the change
        /// callback mirrors the value into m_xGridAxis.
        /// </summary>
        public static readonly DependencyProperty XGridAxisProperty
            = DependencyProperty.Register("XGridAxis", typeof(GridAxis), typeof(WallXY),
                new PropertyMetadata(GridAxis.Primary, XGridAxisPropertyChanged));

        /// <summary>
        /// Chooses which Y axis of the owning view feeds the horizontal grid lines; the change
        /// callback mirrors the value into m_yGridAxis.
        /// </summary>
        public static readonly DependencyProperty YGridAxisProperty
            = DependencyProperty.Register("YGridAxis", typeof(GridAxis), typeof(WallXY),
                new PropertyMetadata(GridAxis.Primary, YGridAxisPropertyChanged));

        /// <summary>
        /// Selects which dimensions draw color strips; the callback converts the value to the
        /// shared WallGridStrip type before storing it in the base field.
        /// </summary>
        public static readonly DependencyProperty GridStripsProperty
            = DependencyProperty.Register("GridStrips", typeof(WallGridStripXY), typeof(WallXY),
                new PropertyMetadata(WallGridStripXY.Both, GridStripsPropertyChanged));

        /// <summary>
        /// Changes are converted to ColorRD and cached in m_gridStripColorX, the form the rendering
        /// side reads.
        /// </summary>
        public static readonly DependencyProperty GridStripColorXProperty
            = DependencyProperty.Register("GridStripColorX", typeof(Color), typeof(WallXY),
                new PropertyMetadata(DefaultColors.gridStripColorX, GridStripColorXPropertyChanged));

        /// <summary>
        /// Changes are converted to ColorRD and cached in m_gridStripColorY.
        /// </summary>
        public static readonly DependencyProperty GridStripColorYProperty
            = DependencyProperty.Register("GridStripColorY", typeof(Color), typeof(WallXY),
                new PropertyMetadata(DefaultColors.gridStripColorY, GridStripColorYPropertyChanged));

        /// <summary>
        /// Field copies of the axis selections, read by Update without calling GetValue. They start
        /// at Primary to match the dependency property defaults, because WPF does not invoke the
        /// change callback for a default value.
        /// </summary>
        internal GridAxis m_xGridAxis = GridAxis.Primary;
        internal GridAxis m_yGridAxis = GridAxis.Primary;
        #endregion

        #region Constructors
        /// <summary>
        /// Attaches the wall to its owner node and wall type; Update later casts the owner to
        /// View3D to read its axes and dimensions.
        /// </summary>
        public WallXY(IChartNode owner, WallType type) : base(owner, type)
        {
            Construct();
        }

        /// <summary>
        /// Parameterless form, used by CreateInstanceCore when the Freezable is cloned.
        /// </summary>
        public WallXY() : base()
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
        /// Produces the vertex and index arrays for one wall. Each grid value inside its axis's
        /// minimum-to-maximum range becomes two consecutive vertices forming one segment, so a
        /// vertex array holds twice as many entries as drawn lines. The index arrays are filled
        /// only for axes with custom ticks and are trimmed to the count written, so without custom
        /// ticks they end up empty. An output stays null when its axis is not selected or has no 3D
        /// effect, or, for strips, when the axis has no strip values.
        /// </summary>
        internal override void Update(out int[] gridIndicesX, out int[] gridIndicesY, out Vector3[] vertexArrayGridX, out Vector3[] vertexArrayGridXStrip, out Vector3[] vertexArrayGridY, out Vector3[] vertexArrayGridYStrip)
        {
            // Out parameters must be assigned on every path; the index arrays stay null if the
            // matching axis section is skipped.
            gridIndicesX = gridIndicesY = null;
            AxisX3D X = null;
            AxisY3D Y = null;
            View3D v = m_owner as View3D;
            // A GridAxis value other than Primary or Secondary leaves X null, which skips the
            // whole X section below.
            if (m_xGridAxis == GridAxis.Primary)
            {
                X = v.m_XAxisPrimary3D;
            }
            else if (m_xGridAxis == GridAxis.Secondary)
            {
                X = v.m_XAxisSecondary3D;
            }
            if (m_yGridAxis == GridAxis.Primary)
            {
                Y = v.m_YAxisPrimary3D;
            }
            else if (m_yGridAxis == GridAxis.Secondary)
            {
                Y = v.m_YAxisSecondary3D;
            }

            Vector3[] gridX = null;
            Vector3[] gridXStrip = null;
            Vector3[] gridY = null;
            Vector3[] gridYStrip = null;

            float newZ = 0.0f;

            // Front sits at -depth/2 and Back at +depth/2; any other wall type keeps the plane at
            // Z = 0. For a depth of 100, Front gives Z = -50.
            if (m_wallType == WallType.Front)
            {
                newZ = (float)(-v.m_dimensions.m_dDepth / 2.0);
            }
            else if (m_wallType == WallType.Back)
            {
                newZ = (float)(v.m_dimensions.m_dDepth / 2.0);
            }

            //X grid lines
            if (X != null && X.m_3DAxisEffect != null)
            {
                // With custom ticks, grid values come from the sorted custom grid list; otherwise
                // they are generated from the axis.
                double[] gridValues = new double[0];
                if (X.m_bCustomTicksEnabled)
                {
                    gridValues = m_listSortedCustomGridValues(X.m_listSortedCustomGrids);
                }
                else
                {
                    gridValues = m_generateGridValues(X);
                }
                int gridCountX = gridValues.Length;

                // Records the X grid screen coordinates for the first strip dimension, using the
                // full value count before range filtering.
                m_gridWidthScreenCoordinates = m_calculateGridScreenCoordinates(X, gridCountX, WallGridStrip.First);

                // Sized for the case where every value is in range; the array is trimmed after the
                // loop.
                gridX = new Vector3[gridCountX * 2];
                gridIndicesX = new int[gridCountX];
                int vi = 0;
                float currentX = 0.0f;

                // The axis maps values across the full wall width, while each line spans from
                // +height/2 down to -height/2 around the centre.
                float actualWidthScreen = (float)v.m_dimensions.m_dWidth;
                float actualHeightScreen = (float)(v.m_dimensions.m_dHeight / 2.0);
                float actualNegativeHeightScreen = -(actualHeightScreen);
                int gridIndexCounter = 0;
                for (int i = 0; i < gridCountX; ++i)
                {
                    var line = gridValues[i];

                    // Values outside the axis range write no vertices and no tick index. For grid
                    // values 0, 5, 10 and 15 on a 0 to 10 axis, three lines pass and vi ends at 6.
                    if (X.m_dMinimum <= line && line <= X.m_dMaximum)
                    {
                        currentX = (float)X.GetPositionInDataView(line, actualWidthScreen);
                        gridX[vi++] = new Vector3(currentX, actualHeightScreen, newZ);
                        gridX[vi++] = new Vector3(currentX, actualNegativeHeightScreen, newZ);
                        if (X.m_bCustomTicksEnabled)
                        {
                            // Tick indices are recorded only for lines actually drawn, so
                            // gridIndexCounter can end below the value count.
                            UpdateCustomTickIndex(gridIndicesX, ref gridIndexCounter, line, X.m_listCustomAxisTicks);
                        }
                    }
                }
                // Resize array so that it includes correct amount of gridlines.
                if (gridX.Length >= vi)
                {
                    // Trims the unused slots; in the example above the 8-slot array shrinks to 6.
                    Array.Resize(ref gridX, vi);
                }
                if (gridIndicesX.Length != gridIndexCounter)
                {
                    // Shrinks the index array to the number of entries UpdateCustomTickIndex
                    // wrote.
                    Array.Resize(ref gridIndicesX, gridIndexCounter);
                }

                // Grid strip part.
                if (X.m_gridStripValues != null)
                {
                    // Strip lines use the same range filter and width mapping, but they go into
                    // their own array and add no tick indices.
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
                            gridXStrip[vi++] = new Vector3(currentX, actualHeightScreen, newZ);
                            gridXStrip[vi++] = new Vector3(currentX, actualNegativeHeightScreen, newZ);
                        }
                    }
                    // Resize array so that it includes correct amount of strip gridlines.
                    if (gridXStrip.Length >= vi)
                    {
                        Array.Resize(ref gridXStrip, vi);
                    }
                }
            }


            // Y grid lines
            if (Y != null && Y.m_3DAxisEffect != null)
            {
                double[] gridValues = new double[0];
                if (Y.m_bCustomTicksEnabled)
                {
                    // Grid values are chosen the same way as in the X section, here from the Y
                    // axis.
                    gridValues = m_listSortedCustomGridValues(Y.m_listSortedCustomGrids);
                }
                else
                {
                    gridValues = m_generateGridValues(Y);
                }
                int gridCountY = gridValues.Length;
                // Y screen coordinates are stored under the second strip dimension.
                m_gridHeightScreenCoordinates = m_calculateGridScreenCoordinates(Y, gridCountY, WallGridStrip.Second);

                gridY = new Vector3[gridCountY * 2];
                gridIndicesY = new int[gridCountY];
                int vi = 0;
                float currentY = 0.0f;

                // Y values map over the full wall height, and each line spans the width
                // symmetrically; a width of 200 gives endpoints at X = -100 and X = 100.
                float actualHeightScreen = (float)v.m_dimensions.m_dHeight;
                float actualLeftWidthScreen = - (float)(v.m_dimensions.m_dWidth / 2.0);
                float actualRightWidthScreen = - (actualLeftWidthScreen);
                int gridIndexCounter = 0;
                for (int i = 0; i < gridCountY; ++i)
                {
                    var line = gridValues[i];
                    if (Y.m_dMinimum <= line && line <= Y.m_dMaximum)
                    {
                        currentY = (float)Y.GetPositionInDataView(line, actualHeightScreen);
                        gridY[vi++] = new Vector3(actualLeftWidthScreen, currentY, newZ);
                        gridY[vi++] = new Vector3(actualRightWidthScreen, currentY, newZ);
                        if (Y.m_bCustomTicksEnabled)
                        {
                            UpdateCustomTickIndex(gridIndicesY, ref gridIndexCounter, line, Y.m_listCustomAxisTicks);
                        }
                    }
                }
                // Resize array so that it includes correct amount of gridlines.
                if (gridY.Length >= vi)
                {
                    Array.Resize(ref gridY, vi);
                }
                if (gridIndicesY.Length != gridIndexCounter)
                {
                    Array.Resize(ref gridIndicesY, gridIndexCounter);
                }

                // Grid strip part.
                if (Y.m_gridStripValues != null)
                {
                    // Horizontal strip lines, filtered by the Y axis range and placed exactly like
                    // the grid lines.
                    var gridStripLinesY = Y.m_gridStripValues;
                    int gridStripCountY = gridStripLinesY.Length;
                    gridYStrip = new Vector3[gridStripCountY * 2];
                    vi = 0;
                    for (int i = 0; i < gridStripCountY; ++i)
                    {
                        var line = gridStripLinesY[i];
                        if (Y.m_dMinimum <= line && line <= Y.m_dMaximum)
                        {
                            currentY = (float)Y.GetPositionInDataView(line, actualHeightScreen);
                            gridYStrip[vi++] = new Vector3(actualLeftWidthScreen, currentY, newZ);
                            gridYStrip[vi++] = new Vector3(actualRightWidthScreen, currentY, newZ);
                        }
                    }
                    // Resize array so that it includes correct amount of strip gridlines.
                    if (gridYStrip.Length >= vi)
                    {
                        Array.Resize(ref gridYStrip, vi);
                    }
                }
            }
            // Outputs come from locals initialised to null, so any skipped section comes out null.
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

        #region CLR properties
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
        /// Gets or sets source axis for Y grid.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets source axis for Y grid. This is a dependency property.")]
        public GridAxis YGridAxis
        {
            get { return (GridAxis)GetValue(YGridAxisProperty); }
            set { SetValue(YGridAxisProperty, value); }
        }

        /// <summary>
        /// Gets or sets grid color strips.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid color strips. This is a dependency property.")]
        public WallGridStripXY GridStrips
        {
            get { return (WallGridStripXY)GetValue(GridStripsProperty); }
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
        /// Gets or sets grid strip color for Y dimension.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid strip color for Y dimension. This is a dependency property.")]
        public Color GridStripColorY
        {
            get { return (Color)GetValue(GridStripColorYProperty); }
            set { SetValue(GridStripColorYProperty, value); }
        }

        #endregion
        #region DependencyProperty methods
        static void XGridAxisPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Returns early when the cached field already holds the new value; otherwise it stores
            // the value, sets m_isUpdateRequired and calls Invalidate.
            WallXY wallXY = (WallXY)d;
            GridAxis gridAxis = (GridAxis)e.NewValue;
            if (wallXY.m_xGridAxis == gridAxis)
                return;

            wallXY.m_xGridAxis = gridAxis;
            wallXY.m_isUpdateRequired = true;
            wallXY.Invalidate(0, null);
        }

        static void YGridAxisPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Same pattern as the X callback, applied to m_yGridAxis.
            WallXY wallXY = (WallXY)d;
            GridAxis gridAxis = (GridAxis)e.NewValue;
            if (wallXY.m_yGridAxis == gridAxis)
                return;

            wallXY.m_yGridAxis = gridAxis;
            wallXY.m_isUpdateRequired = true;
            wallXY.Invalidate(0, null);
        }

        static void GridStripsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXY wallXY = (WallXY)d;
            // The XY-specific enum is cast to WallGridStrip through its underlying value, so the
            // two enums need matching numeric values for this conversion to mean the same strips.
            WallGridStrip gridStrips = (WallGridStrip)(WallGridStripXY)e.NewValue;
            if (wallXY.m_wallGridStrips == gridStrips)
                return;

            wallXY.m_wallGridStrips = gridStrips;
            wallXY.m_isUpdateRequired = true;
            wallXY.Invalidate(0, null);
        }

        static void GridStripColorXPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXY wallXY = (WallXY)d;
            // Equality is checked after conversion, in the rendering color type, before anything
            // is stored.
            ColorRD value = ColorConversion.ToColorRD((Color)e.NewValue);
            if (wallXY.m_gridStripColorX == value)
                return;

            wallXY.m_gridStripColorX = value;
            wallXY.m_isUpdateRequired = true;
            wallXY.Invalidate(0, null);
        }

        static void GridStripColorYPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXY wallXY = (WallXY)d;
            // Same conversion and early exit as the X strip color, stored in m_gridStripColorY.
            ColorRD value = ColorConversion.ToColorRD((Color)e.NewValue);
            if (wallXY.m_gridStripColorY == value)
                return;

            wallXY.m_gridStripColorY = value;
            wallXY.m_isUpdateRequired = true;
            wallXY.Invalidate(0, null);
        }
        #endregion

        #region Freezable members
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a fresh instance of the concrete type; the parameterless
            // constructor supplies it.
            return new WallXY();
        }
        #endregion
    }
}
