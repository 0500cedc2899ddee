using Color = System.Drawing.Color; // the WinForms UI colour, as WallXY/WallXZ (the DP defaults are DefaultColors' Drawing colours)
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.TypeConverters;
using SharpDX;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using System;

using WallGridStrip = ElvaRo.Common.InternalEnums.WallGridStrip; // the walls' strip choice

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// YZ plane wall.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("YZ plane wall.")]
    [Serializable()]
    public class WallYZ : WallBase
    {
        #region Dependency properties
        /// <summary>
        ///     Light weight property. 
        /// </summary>
        public static readonly DependencyProperty YGridAxisProperty = DependencyProperty.Register(
            nameof(YGridAxis),
            typeof(GridAxis),
            typeof(WallYZ), new PropertyMetadata(GridAxis.Primary, OnYGridAxisChanged));

        /// <summary>
        ///     Light weight property. 
        /// </summary>
        public static readonly DependencyProperty ZGridAxisProperty = DependencyProperty.Register(
            nameof(ZGridAxis),
            typeof(GridAxis),
            typeof(WallYZ), new PropertyMetadata(GridAxis.Primary, OnZGridAxisChanged));

        /// <summary>
        ///     Light weight property. 
        /// </summary>
        public static readonly DependencyProperty GridStripsProperty = DependencyProperty.Register(
            nameof(GridStrips),
            typeof(WallGridStripYZ),
            typeof(WallYZ), new PropertyMetadata(WallGridStripYZ.Both, OnGridStripsChanged));

        /// <summary>
        ///     Light weight property. 
        /// </summary>
        public static readonly DependencyProperty GridStripColorYProperty = DependencyProperty.Register(
            nameof(GridStripColorY),
            typeof(Color),
            typeof(WallYZ), new PropertyMetadata(DefaultColors.WallGridStrip1, OnGridStripColorYChanged));

        /// <summary>
        ///     Light weight property. 
        /// </summary>
        public static readonly DependencyProperty GridStripColorZProperty = DependencyProperty.Register(
            nameof(GridStripColorZ),
            typeof(Color),
            typeof(WallYZ), new PropertyMetadata(DefaultColors.WallGridStrip2, OnGridStripColorZChanged));
        #endregion

        #region Local properties
        /// <summary>
        ///     Gets or sets source axis for Y grid.
        /// </summary>
        [Description("Gets or sets source axis for Y grid. This is a dependency property.")]
        [DefaultValue(GridAxis.Primary)]
        public GridAxis YGridAxis
        {
            get => (GridAxis)GetValue(YGridAxisProperty);
            set => SetValue(YGridAxisProperty, value);
        }

        /// <summary>
        ///     Gets or sets source axis for Z grid.
        /// </summary>
        [Description("Gets or sets source axis for Z grid. This is a dependency property.")]
        [DefaultValue(GridAxis.Primary)]
        public GridAxis ZGridAxis
        {
            get => (GridAxis)GetValue(ZGridAxisProperty);
            set => SetValue(ZGridAxisProperty, value);
        }

        /// <summary>
        ///     Gets or sets grid color strips.
        /// </summary>
        [Description("Gets or sets grid color strips. This is a dependency property.")]
        [DefaultValue(WallGridStripYZ.Both)]
        public WallGridStripYZ GridStrips
        {
            get => (WallGridStripYZ)GetValue(GridStripsProperty);
            set => SetValue(GridStripsProperty, value);
        }

        /// <summary>
        ///     Gets or sets grid strip color for Y dimension.
        /// </summary>
        [Description("Gets or sets grid strip color for Y dimension. This is a dependency property.")]
        public Color GridStripColorY
        {
            get => (Color)GetValue(GridStripColorYProperty);
            set => SetValue(GridStripColorYProperty, value);
        }

        /// <summary>
        ///     Gets or sets grid strip color for Z dimension.
        /// </summary>
        [Description("Gets or sets grid strip color for Z dimension. This is a dependency property.")]
        public Color GridStripColorZ
        {
            get => (Color)GetValue(GridStripColorZProperty);
            set => SetValue(GridStripColorZProperty, value);
        }
        #endregion

        #region Local fields
        internal GridAxis m_yGridAxis = GridAxis.Primary;
        internal GridAxis m_zGridAxis = GridAxis.Primary;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates new instance of <see cref="WallYZ"/>
        /// </summary>
        /// <param name="owner">Owner chart</param>
        /// <param name="type">Wall type</param>
        public WallYZ(IChartNode owner, WallType type) : base(owner, type)
        {
            Construct();
        }

        /// <summary>
        /// Creates new instance of <see cref="WallYZ"/>
        /// </summary>
        public WallYZ() : base()
        {
            Construct();
        }
        #endregion

        #region Destructors
        /// <summary>
        /// Disposes the wall resources. 
        /// </summary>
        /// <param name="disposing">Dispose managed resources</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region Local methods

        /// <summary>
        /// Calculates wall grids.
        /// </summary>
        /// <param name="longitudinalIndices">Longitudinal indices</param>
        /// <param name="latitudinalIndices">Latitudinal indices</param>
        /// <param name="lines1">Lines (axis grid) (0)</param>
        /// <param name="lines2">Lines (custom grid) (0)</param>
        /// <param name="lines3">Lines (axis grid) (1)</param>
        /// <param name="lines4">Lines (custom grid) (1)</param>
        [Description("Calculate wall grids.")]
        // CalcWallGrids (WallBase.Resources_Rebuild calls it). Names: GetCustomTickValues/GetMajorTickValues =
        // GetValsFromCustomTicksList, SwitchGridFillColor = WallRecalculateGridLinePositions, m_bSwitchGridFillOnAxis1/2 =
        // m_bWallInvertedNormalsX/Y, ValueToCoordW = AxisValueToCoord.
        internal override void GetGridCatDimIndex(
            out int[]       aCatDimIndex1,
            out int[]       aCatDimIndex2,
            out SharpDX.Vector3[]   majorLineEndsDim1,
            out SharpDX.Vector3[]   minorLineEndsDim1,
            out SharpDX.Vector3[]   majorLineEndsDim2,
            out SharpDX.Vector3[]   minorLineEndsDim2)
        {
            #region Initialization

            // These stay null when an axis is missing or has no major ticks, so callers must
            // accept null outputs for each dimension.
            aCatDimIndex1 = null;
            aCatDimIndex2 = null;

            // Axis / dimension 1.
            AxisY3D axisDim1 = null;
            // Axis / dimension 2.
            AxisZ3D axisDim2 = null;

            // Chart 3D.
            View3D chart3D = m_Parent as View3D;

            // Primary Y axis.
            if (m_yGridAxis == GridAxis.Primary)
            {
                // The owner is cast with "as", so an owner that is not a View3D leaves chart3D
                // null.
                axisDim1 = chart3D.m_YAxisPrimary3D;
            }
            // Secondary Y axis.
            else if (m_yGridAxis == GridAxis.Secondary)
            {
                axisDim1 = chart3D.m_YAxisSecondary3D;
            }

            // Primary Z axis.
            if (m_zGridAxis == GridAxis.Primary)
            {
                axisDim2 = chart3D.m_ZAxisPrimary3D;
            }
            // Secondary Z axis.
            else if (m_zGridAxis == GridAxis.Secondary)
            {
                axisDim2 = chart3D.m_ZAxisSecondary3D;
            }

            // Output.
            SharpDX.Vector3[] majorLineEndsDim1_temp = null;
            SharpDX.Vector3[] minorLineEndsDim1_temp = null;
            SharpDX.Vector3[] majorLineEndsDim2_temp = null;
            SharpDX.Vector3[] minorLineEndsDim2_temp = null;

            float x = 0;

            if (m_wallType == WallType.Left)
            {
                // Only the Left and Right walls are positioned at the half width. Any other wall
                // type keeps x at 0. For example, a width of 20 puts the left wall at -10 and the
                // right wall at +10.
                x = (float)(-chart3D.m_dimensions.m_dWidth / 2);
            }
            else if (m_wallType == WallType.Right)
            {
                x = (float)(chart3D.m_dimensions.m_dWidth / 2);
            }

            #endregion


            #region Dimension 1

            // If the selected grid axis value is neither Primary nor Secondary, axisDim1 stays
            // null and this dimension produces no lines.
            if (axisDim1 != null)
            {
                // A null major tick array means that ticks have not been calculated for this axis.
                // In that case no dimension 1 output is produced, and the category indices and
                // line arrays stay null.
                if (axisDim1.m_aTickValuesMajor0 != null)
                {
                    // Major grid tick values (latestly calculated).
                    double[] tickValues;
                    // With custom ticks enabled, the sorted custom grid values replace the
                    // computed major ticks. The minor ticks are still read from the axis.
                    if (axisDim1.m_bCustomTicksEnabled)
                        tickValues = GetValsFromCustomTicksList(axisDim1.m_listSortedCustomGrids);
                    else
                        tickValues = GetValsFromCustomTicksList(axisDim1);

                    // Count.
                    int majorTickValueCount = tickValues.Length;

                    // Calculate and store grid strip color usage.
                    m_bWallInvertedNormalsX = WallRecalculateGridLinePositions(
                        axisDim1,
                        majorTickValueCount,
                        WallGridStrip.Dim1);

                    // Major lines.
                    majorLineEndsDim1_temp = new SharpDX.Vector3[majorTickValueCount * 2];
                    // This is sized for the worst case where every tick is in range. It is trimmed
                    // after the loop.
                    aCatDimIndex1 = new int[majorTickValueCount];

                    // Line coordinate counter.
                    int dim1Counter = 0;

                    // Line in world coordinates.
                    float w1 = 0;
                    // The height is passed to ValueToCoordW as the extent that axis values are
                    // mapped onto.
                    float w2 = (float)chart3D.m_dimensions.m_dHeight;
                    float y1 = (float)-chart3D.m_dimensions.m_dDepth / 2;
                    // The Y grid lines run across the full depth, centred on zero. For example, a
                    // depth of 10 gives ends at -5 and +5.
                    float y2 = -y1;

                    // For category usage.
                    int catDimIndex1Counter = 0;

                    // Go through major ticks.
                    for (int i = 0; i < majorTickValueCount; i++)
                    {
                        // Tick value.
                        double val = tickValues[i];

                        // Only draw the value inside axis range.
                        if (axisDim1.m_dMinimum <= val && val <= axisDim1.m_dMaximum)
                        {
                            // Value to world coordinate.
                            w1 = axisDim1.AxisValueToCoord(val, w2);
                            // Coordinates of line.
                            majorLineEndsDim1_temp[dim1Counter++] = new SharpDX.Vector3(x, w1, y1);
                            // Each in-range tick adds two points, one at each end of the wall's
                            // depth span, so the array always holds whole point pairs.
                            majorLineEndsDim1_temp[dim1Counter++] = new SharpDX.Vector3(x, w1, y2);

                            if (axisDim1.m_bCustomTicksEnabled)
                            {
                                UpdateCustomTickIndex(aCatDimIndex1, ref catDimIndex1Counter, val, axisDim1.m_listCustomAxisTicks);
                            }
                        }
                    }

                    // Resize if necessary.
                    if (majorLineEndsDim1_temp.Length > dim1Counter)
                        System.Array.Resize<SharpDX.Vector3>(ref majorLineEndsDim1_temp, dim1Counter);

                    // The category index array only holds entries for in-range ticks that
                    // UpdateCustomTickIndex recorded, so it is trimmed to that count. If custom
                    // ticks are off, the counter stays zero and the array ends up empty rather
                    // than null.
                    if (aCatDimIndex1.Length != catDimIndex1Counter)
                        System.Array.Resize<int>(ref aCatDimIndex1, catDimIndex1Counter);

                    // Minor lines.
                    if (axisDim1.nauxb != null)
                    {
                        // Minor ticks are filtered to the axis range in the same way as major
                        // ticks but do not record category indices.
                        int minorTickValueCount = axisDim1.nauxb.Length;

                        // Array for grid line ends.
                        minorLineEndsDim1_temp = new SharpDX.Vector3[minorTickValueCount * 2];

                        // Grid counter.
                        dim1Counter = 0;

                        // Go through minor ticks.
                        for (int i = 0; i < minorTickValueCount; i++)
                        {
                            // Tick value.
                            double val = axisDim1.nauxb[i];

                            // Only draw the value inside axis range.
                            if (axisDim1.m_dMinimum <= val && val <= axisDim1.m_dMaximum)
                            {
                                // Value to world coordinate.
                                w1 = axisDim1.AxisValueToCoord(val, w2);

                                // Coordinates of line.
                                minorLineEndsDim1_temp[dim1Counter++] = new SharpDX.Vector3(x, w1, y1);
                                // The minor lines use the same pairing and the same depth span as
                                // the major lines for dimension 1.
                                minorLineEndsDim1_temp[dim1Counter++] = new SharpDX.Vector3(x, w1, y2);
                            }
                        }
                        // Resize if necessary.
                        if (minorLineEndsDim1_temp.Length > dim1Counter)
                            System.Array.Resize<SharpDX.Vector3>(ref minorLineEndsDim1_temp, dim1Counter);
                    }
                }
            }

            #endregion


            #region Dimension 2

            if (axisDim2 != null)
            {
                // A null major tick array skips dimension 2 entirely, leaving its outputs null.
                if (axisDim2.m_aTickValuesMajor0 != null)
                {
                    // Major grid tick values (latestly calculated).
                    double[] tickValues;
                    if (axisDim2.m_bCustomTicksEnabled)
                        tickValues = GetValsFromCustomTicksList(axisDim2.m_listSortedCustomGrids);
                    else
                        tickValues = GetValsFromCustomTicksList(axisDim2);

                    // Count.
                    int majorTickValueCount = tickValues.Length;

                    // Calculate and store grid strip color usage.
                    m_bWallInvertedNormalsY = WallRecalculateGridLinePositions(
                        axisDim2,
                        majorTickValueCount,
                        WallGridStrip.Dim2);

                    // Major lines.
                    majorLineEndsDim2_temp = new SharpDX.Vector3[majorTickValueCount * 2];
                    // This is sized for the worst case where every major tick is in range. It is
                    // trimmed to the recorded custom tick count below.
                    aCatDimIndex2 = new int[majorTickValueCount];

                    // Line coordinate counter.
                    int dim2Counter = 0;

                    // Line in world coordinates.
                    float y = 0;
                    // The depth is passed as the extent that Z axis values are mapped onto. The
                    // lines then span the height, centred on zero.
                    float z1 = (float)chart3D.m_dimensions.m_dDepth;
                    float w1 = (float)chart3D.m_dimensions.m_dHeight / 2;
                    float w2 = -w1;

                    // For category usage.
                    int catDimIndex2Counter = 0;

                    // Go through major ticks.
                    for (int i = 0; i < majorTickValueCount; i++)
                    {
                        // Tick value.
                        double val = tickValues[i];

                        // Only draw the value inside axis range.
                        if (axisDim2.m_dMinimum <= val && val <= axisDim2.m_dMaximum)
                        {
                            // Value to world coordinate.
                            y = axisDim2.AxisValueToCoord(val, z1);

                            // Coordinates of line.
                            majorLineEndsDim2_temp[dim2Counter++] = new SharpDX.Vector3(x, w1, y);
                            // Each in-range Z tick gives a vertical line at that depth position,
                            // running between the two height bounds.
                            majorLineEndsDim2_temp[dim2Counter++] = new SharpDX.Vector3(x, w2, y);

                            if (axisDim2.m_bCustomTicksEnabled)
                            {
                                UpdateCustomTickIndex(aCatDimIndex2, ref catDimIndex2Counter, val, axisDim2.m_listCustomAxisTicks);
                            }
                        }
                    }

                    // Resize if necessary.
                    if (majorLineEndsDim2_temp.Length > dim2Counter)
                        System.Array.Resize<SharpDX.Vector3>(ref majorLineEndsDim2_temp, dim2Counter);

                    // As for dimension 1, this trims the category index array to the custom ticks
                    // actually recorded. With custom ticks disabled it becomes a zero-length
                    // array.
                    if (aCatDimIndex2.Length != catDimIndex2Counter)
                        System.Array.Resize<int>(ref aCatDimIndex2, catDimIndex2Counter);

                    // Minor lines.
                    if (axisDim2.nauxb != null)
                    {
                        int minorTickValueCount = axisDim2.nauxb.Length;

                        // Array for grid line ends.
                        minorLineEndsDim2_temp = new SharpDX.Vector3[minorTickValueCount * 2];

                        // Grid counter.
                        dim2Counter = 0;

                        // Go through minor ticks.
                        for (int i = 0; i < minorTickValueCount; i++)
                        {
                            // Tick value.
                            double val = axisDim2.nauxb[i];

                            // Only draw the value inside axis range.
                            if (axisDim2.m_dMinimum <= val && val <= axisDim2.m_dMaximum)
                            {
                                // Value to world coordinate.
                                y = axisDim2.AxisValueToCoord(val, z1);

                                // Coordinates of line.
                                minorLineEndsDim2_temp[dim2Counter++] = new SharpDX.Vector3(x, w1, y);
                                // The minor lines use the same vertical span as the major Z lines.
                                minorLineEndsDim2_temp[dim2Counter++] = new SharpDX.Vector3(x, w2, y);
                            }
                        }
                        // Resize if necessary.
                        if (minorLineEndsDim2_temp.Length > dim2Counter)
                            System.Array.Resize<SharpDX.Vector3>(ref minorLineEndsDim2_temp, dim2Counter);
                    }
                }
            }

            #endregion


            #region Output

            // The outputs are assigned only here, so every path leaves each out parameter set,
            // possibly to null.
            majorLineEndsDim1 = majorLineEndsDim1_temp;
            minorLineEndsDim1 = minorLineEndsDim1_temp;
            majorLineEndsDim2 = majorLineEndsDim2_temp;
            minorLineEndsDim2 = minorLineEndsDim2_temp;

            #endregion
        }
        #endregion

        /// <summary>
        /// String representation of wall.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        internal static void OnYGridAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            GridAxis newVal = (GridAxis)e.NewValue;
            // The cached field mirrors the property. Returning early on an unchanged value avoids
            // needless dirty marking and change notifications.
            if (wall.m_yGridAxis == newVal)
            {
                return;
            }

            wall.m_yGridAxis = newVal;
            // Marks the wall for recalculation before observers are notified, so a refresh
            // triggered by the notification sees the new grid axis.
            wall.m_bRecalculateRequired = true;
            wall.InvalidateChart(0u, null); // InvalidateChart()
        }

        internal static void OnZGridAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            GridAxis newVal = (GridAxis)e.NewValue;
            if (wall.m_zGridAxis == newVal)
            {
                return;
            }

            wall.m_zGridAxis = newVal;
            wall.m_bRecalculateRequired = true;
            wall.InvalidateChart(0u, null); // InvalidateChart()
        }

        internal static void OnGridStripsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            // The YZ-specific strip enum is cast through to the shared WallGridStrip stored by the
            // base class, so the two enums must keep matching underlying values.
            WallGridStrip newVal = (WallGridStrip)(WallGridStripYZ)e.NewValue;
            if (wall.m_wallGridStrips == newVal)
            {
                return;
            }

            wall.m_wallGridStrips = newVal;
            wall.m_bRecalculateRequired = true;
            wall.InvalidateChart(0u, null); // InvalidateChart()
        }

        internal static void OnGridStripColorYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            // The comparison is made on the converted ColorRD, so a change is noticed only if it
            // alters the converted value.
            ColorRD argb = ((Color)e.NewValue).ToColorRD();
            if (wall.m_colorWallGridDim1 == argb)
            {
                return;
            }

            // Y strips use the first strip colour slot and Z strips use the second; this matches
            // m_gridsInfo1 for the Y axis and m_gridsInfo2 for the Z axis.
            wall.m_colorWallGridDim1 = argb;
            wall.m_bRecalculateRequired = true;
            wall.InvalidateChart(0u, null); // InvalidateChart()
        }

        internal static void OnGridStripColorZChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            ColorRD argb = ((Color)e.NewValue).ToColorRD();
            if (wall.m_colorWallGridDim2 == argb)
            {
                return;
            }

            wall.m_colorWallGridDim2 = argb;
            wall.m_bRecalculateRequired = true;
            wall.InvalidateChart(0u, null); // InvalidateChart()
        }

    }
}
