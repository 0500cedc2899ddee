#region Using directives

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.TypeConverters;

using SC = SharpDX;

using InternalExtensions = ElvaRo.Common.InternalExtensions.InternalExtensions;
using InternalEnums = ElvaRo.Common.InternalEnums;
using RenderingDefinitions = ElvaRo.RenderingDefinitions;

#endregion


namespace ElvaRo.WPF.Charting.Views.View3D
{
    /// <summary>
    /// YZ plane wall.
    /// </summary>
    [Serializable, TypeConverter(typeof(GeneralTypeConverter)), Description("YZ plane wall.")]
    public class WallYZ : WallBase
    {
        #region Dependency properties

        /// <summary>
        /// Identifies the <see cref="YGridAxis"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty YGridAxisProperty =
            DependencyProperty.Register(
            "YGridAxis",
            typeof(GridAxis),
            typeof(WallYZ),
            new PropertyMetadata(
                GridAxis.Primary,
                new PropertyChangedCallback(YGridAxisChanged)));

        /// <summary>
        /// Identifies the <see cref="ZGridAxis"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZGridAxisProperty =
            DependencyProperty.Register(
            "ZGridAxis",
            typeof(GridAxis),
            typeof(WallYZ),
            new PropertyMetadata(
                GridAxis.Primary,
                new PropertyChangedCallback(ZGridAxisChanged)));

        /// <summary>
        /// Identifies the <see cref="GridStrips"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GridStripsProperty =
            DependencyProperty.Register(
            "GridStrips",
            typeof(WallGridStripYZ),
            typeof(WallYZ),
            new PropertyMetadata(
                WallGridStripYZ.Both,
                new PropertyChangedCallback(GridStripsChanged)));

        /// <summary>
        /// Identifies the <see cref="GridStripColorY"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GridStripColorYProperty =
            DependencyProperty.Register(
            "GridStripColorY",
            typeof(Color),
            typeof(WallYZ),
            new PropertyMetadata(
                DefaultColors.WallGridStrip1,
                new PropertyChangedCallback(GridStripColorYChanged)));

        /// <summary>
        /// Identifies the <see cref="GridStripColorZ"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GridStripColorZProperty =
            DependencyProperty.Register(
            "GridStripColorZ",
            typeof(Color),
            typeof(WallYZ),
            new PropertyMetadata(
                DefaultColors.WallGridStrip2,
                new PropertyChangedCallback(GridStripColorZChanged)));

        #endregion


        #region Fields

        /// <summary>
        /// These fields start with the same value as the dependency property defaults, so they
        /// match before any change callback runs.
        /// </summary>
        internal GridAxis m_yGridAxis = GridAxis.Primary;
        internal GridAxis m_zGridAxis = GridAxis.Primary;

        #endregion


        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="type"></param>
        public WallYZ(
            IChartNode   owner,
            WallType    type)
            : base(owner, type)
        {
            Construct();
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public WallYZ()
        {
            Construct();
        }

        #endregion


        #region Methods

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        #region CalcWallGrids

        /// <summary>
        /// Calculate wall grids.
        /// </summary>
        [Description("Calculate wall grids.")]
        internal override void CalcWallGrids(
            out int[]       aCatDimIndex1,
            out int[]       aCatDimIndex2,
            out SC.Vector3[]   majorLineEndsDim1,
            out SC.Vector3[]   minorLineEndsDim1,
            out SC.Vector3[]   majorLineEndsDim2,
            out SC.Vector3[]   minorLineEndsDim2)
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
            SC.Vector3[] majorLineEndsDim1_temp = null;
            SC.Vector3[] minorLineEndsDim1_temp = null;
            SC.Vector3[] majorLineEndsDim2_temp = null;
            SC.Vector3[] minorLineEndsDim2_temp = null;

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
                if (axisDim1.m_majorTickValues != null)
                {
                    // Major grid tick values (latestly calculated).
                    double[] tickValues;
                    // With custom ticks enabled, the sorted custom grid values replace the
                    // computed major ticks. The minor ticks are still read from the axis.
                    if (axisDim1.m_bCustomTicksEnabled)
                        tickValues = GetCustomTickValues(axisDim1.m_listSortedCustomGrids);
                    else
                        tickValues = GetMajorTickValues(axisDim1);

                    // Count.
                    int majorTickValueCount = tickValues.Length;

                    // Calculate and store grid strip color usage.
                    m_bSwitchGridFillOnAxis1 = SwitchGridFillColor(
                        axisDim1,
                        majorTickValueCount,
                        InternalEnums.WallGridStrip.Dim1);

                    // Major lines.
                    majorLineEndsDim1_temp = new SC.Vector3[majorTickValueCount * 2];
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
                            w1 = axisDim1.ValueToCoordinate(val, w2);
                            // Coordinates of line.
                            majorLineEndsDim1_temp[dim1Counter++] = new SC.Vector3(x, w1, y1);
                            // Each in-range tick adds two points, one at each end of the wall's
                            // depth span, so the array always holds whole point pairs.
                            majorLineEndsDim1_temp[dim1Counter++] = new SC.Vector3(x, w1, y2);

                            if (axisDim1.m_bCustomTicksEnabled)
                            {
                                UpdateCustomTickIndex(aCatDimIndex1, ref catDimIndex1Counter, val, axisDim1.m_listCustomAxisTicks);
                            }
                        }
                    }

                    // Resize if necessary.
                    if (majorLineEndsDim1_temp.Length > dim1Counter)
                        System.Array.Resize<SC.Vector3>(ref majorLineEndsDim1_temp, dim1Counter);

                    // The category index array only holds entries for in-range ticks that
                    // UpdateCustomTickIndex recorded, so it is trimmed to that count. If custom
                    // ticks are off, the counter stays zero and the array ends up empty rather
                    // than null.
                    if (aCatDimIndex1.Length != catDimIndex1Counter)
                        System.Array.Resize<int>(ref aCatDimIndex1, catDimIndex1Counter);

                    // Minor lines.
                    if (axisDim1.m_minorTickValues != null)
                    {
                        // Minor ticks are filtered to the axis range in the same way as major
                        // ticks but do not record category indices.
                        int minorTickValueCount = axisDim1.m_minorTickValues.Length;

                        // Array for grid line ends.
                        minorLineEndsDim1_temp = new SC.Vector3[minorTickValueCount * 2];

                        // Grid counter.
                        dim1Counter = 0;

                        // Go through minor ticks.
                        for (int i = 0; i < minorTickValueCount; i++)
                        {
                            // Tick value.
                            double val = axisDim1.m_minorTickValues[i];

                            // Only draw the value inside axis range.
                            if (axisDim1.m_dMinimum <= val && val <= axisDim1.m_dMaximum)
                            {
                                // Value to world coordinate.
                                w1 = axisDim1.ValueToCoordinate(val, w2);

                                // Coordinates of line.
                                minorLineEndsDim1_temp[dim1Counter++] = new SC.Vector3(x, w1, y1);
                                // The minor lines use the same pairing and the same depth span as
                                // the major lines for dimension 1.
                                minorLineEndsDim1_temp[dim1Counter++] = new SC.Vector3(x, w1, y2);
                            }
                        }
                        // Resize if necessary.
                        if (minorLineEndsDim1_temp.Length > dim1Counter)
                            System.Array.Resize<SC.Vector3>(ref minorLineEndsDim1_temp, dim1Counter);
                    }
                }
            }

            #endregion


            #region Dimension 2

            if (axisDim2 != null)
            {
                // A null major tick array skips dimension 2 entirely, leaving its outputs null.
                if (axisDim2.m_majorTickValues != null)
                {
                    // Major grid tick values (latestly calculated).
                    double[] tickValues;
                    if (axisDim2.m_bCustomTicksEnabled)
                        tickValues = GetCustomTickValues(axisDim2.m_listSortedCustomGrids);
                    else
                        tickValues = GetMajorTickValues(axisDim2);

                    // Count.
                    int majorTickValueCount = tickValues.Length;

                    // Calculate and store grid strip color usage.
                    m_bSwitchGridFillOnAxis2 = SwitchGridFillColor(
                        axisDim2,
                        majorTickValueCount,
                        InternalEnums.WallGridStrip.Dim2);

                    // Major lines.
                    majorLineEndsDim2_temp = new SC.Vector3[majorTickValueCount * 2];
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
                            y = axisDim2.ValueToCoordinate(val, z1);

                            // Coordinates of line.
                            majorLineEndsDim2_temp[dim2Counter++] = new SC.Vector3(x, w1, y);
                            // Each in-range Z tick gives a vertical line at that depth position,
                            // running between the two height bounds.
                            majorLineEndsDim2_temp[dim2Counter++] = new SC.Vector3(x, w2, y);

                            if (axisDim2.m_bCustomTicksEnabled)
                            {
                                UpdateCustomTickIndex(aCatDimIndex2, ref catDimIndex2Counter, val, axisDim2.m_listCustomAxisTicks);
                            }
                        }
                    }

                    // Resize if necessary.
                    if (majorLineEndsDim2_temp.Length > dim2Counter)
                        System.Array.Resize<SC.Vector3>(ref majorLineEndsDim2_temp, dim2Counter);

                    // As for dimension 1, this trims the category index array to the custom ticks
                    // actually recorded. With custom ticks disabled it becomes a zero-length
                    // array.
                    if (aCatDimIndex2.Length != catDimIndex2Counter)
                        System.Array.Resize<int>(ref aCatDimIndex2, catDimIndex2Counter);

                    // Minor lines.
                    if (axisDim2.m_minorTickValues != null)
                    {
                        int minorTickValueCount = axisDim2.m_minorTickValues.Length;

                        // Array for grid line ends.
                        minorLineEndsDim2_temp = new SC.Vector3[minorTickValueCount * 2];

                        // Grid counter.
                        dim2Counter = 0;

                        // Go through minor ticks.
                        for (int i = 0; i < minorTickValueCount; i++)
                        {
                            // Tick value.
                            double val = axisDim2.m_minorTickValues[i];

                            // Only draw the value inside axis range.
                            if (axisDim2.m_dMinimum <= val && val <= axisDim2.m_dMaximum)
                            {
                                // Value to world coordinate.
                                y = axisDim2.ValueToCoordinate(val, z1);

                                // Coordinates of line.
                                minorLineEndsDim2_temp[dim2Counter++] = new SC.Vector3(x, w1, y);
                                // The minor lines use the same vertical span as the major Z lines.
                                minorLineEndsDim2_temp[dim2Counter++] = new SC.Vector3(x, w2, y);
                            }
                        }
                        // Resize if necessary.
                        if (minorLineEndsDim2_temp.Length > dim2Counter)
                            System.Array.Resize<SC.Vector3>(ref minorLineEndsDim2_temp, dim2Counter);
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

        public override string ToString()
        {
            return "";
        }

        #endregion


        #region Dependency properties

        /// <summary>
        /// Gets or sets source axis for Y grid. This is a dependency property.
        /// </summary>
        [Description("Gets or sets source axis for Y grid. This is a dependency property.")]
        public GridAxis YGridAxis
        {
            get { return (GridAxis)GetValue(YGridAxisProperty); }
            set { SetValue(YGridAxisProperty, value); }
        }
        internal static void YGridAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ chart = (WallYZ)d;
            GridAxis val = (GridAxis)e.NewValue;

            // The callback returns early when the cached field already matches, which avoids
            // marking the draw data dirty again and redrawing.
            if (chart.m_yGridAxis == val)
                return;

            // This field mirrors the dependency property so that CalcWallGrids can read it without
            // calling GetValue.
            chart.m_yGridAxis = val;

            // Update and draw.
            chart.m_bIsDrawDataDirty = true;
            // The draw data is flagged dirty before invalidating, so the next draw recalculates
            // the grids with the new axis.
            chart.SetProperty(0);
        }

        /// <summary>
        /// Gets or sets source axis for Z grid. This is a dependency property.
        /// </summary>
        [Description("Gets or sets source axis for Z grid. This is a dependency property.")]
        public GridAxis ZGridAxis
        {
            get { return (GridAxis)GetValue(ZGridAxisProperty); }
            set { SetValue(ZGridAxisProperty, value); }
        }
        internal static void ZGridAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ chart = (WallYZ)d;
            GridAxis val = (GridAxis)e.NewValue;

            // The callback returns early when the value is unchanged, so no redraw is triggered.
            if (chart.m_zGridAxis == val)
                return;

            chart.m_zGridAxis = val;

            // Update and draw.
            chart.m_bIsDrawDataDirty = true;
            chart.SetProperty(0);
        }

        /// <summary>
        /// Gets or sets grid color strips. This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid color strips. This is a dependency property.")]
        public WallGridStripYZ GridStrips
        {
            get { return (WallGridStripYZ)GetValue(GridStripsProperty); }
            set { SetValue(GridStripsProperty, value); }
        }
        internal static void GridStripsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ chart = (WallYZ)d;
            // The public YZ strip enum is cast through to the internal strip enum, so both enums
            // must keep the same underlying values.
            InternalEnums.WallGridStrip val = (InternalEnums.WallGridStrip)(WallGridStripYZ)e.NewValue;

            if (chart.m_wallGridStrips == val)
                return;

            chart.m_wallGridStrips = val;

            // Update and draw.
            chart.m_bIsDrawDataDirty = true;
            chart.SetProperty(0);
        }

        /// <summary>
        /// Gets or sets grid strip color for Y dimension. This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid strip color for Y dimension. This is a dependency property.")]
        public Color GridStripColorY
        {
            get { return (Color)GetValue(GridStripColorYProperty); }
            set { SetValue(GridStripColorYProperty, value); }
        }
        internal static void GridStripColorYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ chart = (WallYZ)d;
            // The colour is converted before comparing, so equality is checked on the rendering
            // colour type stored in the field.
            RenderingDefinitions.ColorRD val = InternalExtensions.ToColorRD((Color)e.NewValue);

            if (chart.m_colorWallGridDim1 == val)
                return;

            chart.m_colorWallGridDim1 = val;

            // Update and draw.
            chart.m_bIsDrawDataDirty = true;
            chart.SetProperty(0);
        }

        /// <summary>
        /// Gets or sets grid strip color for Z dimension. This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid strip color for Z dimension. This is a dependency property.")]
        public Color GridStripColorZ
        {
            get { return (Color)GetValue(GridStripColorZProperty); }
            set { SetValue(GridStripColorZProperty, value); }
        }
        internal static void GridStripColorZChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ chart = (WallYZ)d;
            RenderingDefinitions.ColorRD val = InternalExtensions.ToColorRD((Color)e.NewValue);

            // An unchanged converted colour skips the redraw.
            if (chart.m_colorWallGridDim2 == val)
                return;

            chart.m_colorWallGridDim2 = val;

            // Update and draw.
            chart.m_bIsDrawDataDirty = true;
            chart.SetProperty(0);
        }

        #endregion


        #region Freezable members

        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a new instance. This one is created without an owner or wall
            // type.
            return new WallYZ();
        }

        #endregion

        #endregion
    }
}
