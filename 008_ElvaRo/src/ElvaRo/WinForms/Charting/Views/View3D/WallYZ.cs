// WallYZ: joined from 018_ElvaRoWPFChartingMVVM/src/Views/View3D/WallYZ.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using Color = System.Windows.Media.Color;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.TypeConverters;
using SharpDX;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using System;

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
            typeof(WallYZ), new PropertyMetadata(DefaultColors.GridStripColorY, OnGridStripColorYChanged));

        /// <summary>
        ///     Light weight property. 
        /// </summary>
        public static readonly DependencyProperty GridStripColorZProperty = DependencyProperty.Register(
            nameof(GridStripColorZ),
            typeof(Color),
            typeof(WallYZ), new PropertyMetadata(DefaultColors.GridStripColorZ, OnGridStripColorZChanged));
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
        internal override void GetGridCatDimIndex(out int[] longitudinalIndices, out int[] latitudinalIndices, out Vector3[] lines1, out Vector3[] lines2, out Vector3[] lines3, out Vector3[] lines4)
        {
            // Both index arrays stay null unless the matching axis exists and has major ticks, so
            // callers must handle null as well as empty arrays.
            longitudinalIndices = null;
            latitudinalIndices = null;

            // Owner is assumed to be a View3D; the wall reads its axes and dimensions directly.
            View3D view = m_Parent as View3D;

            AxisY3D axis1 = null;
            // Any GridAxis value other than Primary or Secondary leaves the axis null, and that
            // grid is then skipped.
            if (m_yGridAxis == GridAxis.Primary)
            {
                axis1 = view.m_YAxisPrimary3D;
            }
            else if (m_yGridAxis == GridAxis.Secondary)
            {
                axis1 = view.m_YAxisSecondary3D;
            }

            AxisZ3D axis2 = null;
            if (m_zGridAxis == GridAxis.Primary)
            {
                axis2 = view.m_ZAxisPrimary3D;
            }
            else if (m_zGridAxis == GridAxis.Secondary)
            {
                axis2 = view.m_ZAxisSecondary3D;
            }

            Vector3[] axisLinesY = null;
            Vector3[] customLinesY = null;
            Vector3[] axisLinesZ = null;
            Vector3[] customLinesZ = null;

            // The wall's x position follows its type: half the view width to the left or right of
            // centre. Any other wall type keeps x at 0.
            float x = 0;
            if (m_wallType == WallType.Left)
            {
                x = (float)-(view.m_dimensions.m_dWidth / 2);
            }
            else if (m_wallType == WallType.Right)
            {
                x = (float)(view.m_dimensions.m_dWidth / 2);
            }

            // The Y grid is skipped unless the axis has major ticks, leaving lines1, lines2 and
            // longitudinalIndices null.
            if (axis1 != null && axis1.m_majorTicks != null)
            {
                #region axis1
                // Custom tick mode draws at the sorted custom grid values; otherwise the axis
                // major grid values are used. The count sizes both the line buffer and the index
                // buffer as an upper bound.
                double[] gridValues = axis1.m_bCustomTicksEnabled ? GetSortedAxisValues(axis1.m_listSortedCustomGrids) : GetMajorGridValues(axis1);

                int count = gridValues.Length;
                m_gridsInfo1 = GetGridsInfo(axis1, count, WallGridStrip.Y);
                // Two endpoints per grid value, so the buffer holds count * 2 vectors; values
                // outside the axis range are skipped and the array is trimmed afterwards.
                axisLinesY = new Vector3[count * 2];

                longitudinalIndices = new int[count];

                int c = 0;
                float y1 = 0;
                // The Y axis spans the full view height, which is passed to CalculateValuePosition
                // as the length to map onto.
                float z1 = (float)view.m_dimensions.m_dHeight;
                // Each Y line runs across the whole depth, from -depth/2 to +depth/2; with a depth
                // of 100 the ends sit at z = -50 and z = 50.
                float z2 = -(float)(view.m_dimensions.m_dDepth / 2);
                float z3 = -z2;
                // K counts the entries written to longitudinalIndices; it only grows in custom
                // tick mode, so without custom ticks the index array ends up empty.
                int K = 0;
                for (int i = 0; i < count; i++)
                {
                    double gridValue = gridValues[i];
                    // Both range ends are inclusive, so a grid value equal to the axis minimum or
                    // maximum still gets a line.
                    if (axis1.m_dMinimum <= gridValue && gridValue <= axis1.m_dMaximum)
                    {
                        y1 = axis1.AxisValueToCoord(gridValue, z1);
                        axisLinesY[c++] = (new Vector3(x, y1, z2));
                        axisLinesY[c++] = (new Vector3(x, y1, z3));

                        if (axis1.m_bCustomTicksEnabled)
                        {
                            UpdateCustomTickIndex(longitudinalIndices, ref K, gridValue, axis1.m_listCustomAxisTicks);
                        }
                    }
                }
                // This always holds, because c never exceeds count * 2, so the buffer is always
                // trimmed to the lines actually written; an all out-of-range axis yields an empty
                // array, not null.
                if (axisLinesY.Length >= c)
                {
                    Array.Resize(ref axisLinesY, c);
                }
                // Trims the index array to the number of custom tick indices found.
                if (longitudinalIndices.Length != K)
                {
                    Array.Resize(ref longitudinalIndices, K);
                }

                // Minor lines are built only when the axis has minor values; otherwise lines2
                // stays null, unlike an empty major array.
                if (axis1.m_minorGridValues != null)
                {
                    int minorCount = axis1.m_minorGridValues.Length;
                    customLinesY = new Vector3[minorCount * 2];
                    c = 0;
                    for (int i = 0; i < minorCount; i++)
                    {
                        double gridValue = axis1.m_minorGridValues[i];
                        if (axis1.m_dMinimum <= gridValue && gridValue <= axis1.m_dMaximum)
                        {
                            y1 = axis1.AxisValueToCoord(gridValue, z1);
                            customLinesY[c++] = new Vector3(x, y1, z2);
                            customLinesY[c++] = new Vector3(x, y1, z3);
                        }
                    }

                    if (customLinesY.Length >= c)
                    {
                        Array.Resize(ref customLinesY, c);
                    }
                }
                #endregion
            }

            // The Z grid is skipped unless the axis has major ticks, leaving lines3, lines4 and
            // latitudinalIndices null.
            if (axis2 != null && axis2.m_majorTicks != null)
            {
                #region axis2
                double[] gridValues = axis2.m_bCustomTicksEnabled ? GetSortedAxisValues(axis2.m_listSortedCustomGrids) : GetMajorGridValues(axis2);

                int count = gridValues.Length;
                m_gridsInfo2 = GetGridsInfo(axis2, count, WallGridStrip.Z);
                axisLinesZ = new Vector3[count * 2];

                latitudinalIndices = new int[count];

                int c = 0;
                float z1 = 0;
                // The Z axis maps onto the full view depth, and each Z line spans the height from
                // +height/2 to -height/2. With a height of 80 the ends are y = 40 and y = -40.
                float y1 = (float)view.m_dimensions.m_dDepth;
                float y2 = (float)(view.m_dimensions.m_dHeight / 2);
                float y3 = -y2;
                // K counts latitudinal custom tick indices in the same way as on the Y side.
                int K = 0;
                for (int i = 0; i < count; i++)
                {
                    double gridValue = gridValues[i];
                    if (axis2.m_dMinimum <= gridValue && gridValue <= axis2.m_dMaximum)
                    {
                        z1 = axis2.AxisValueToCoord(gridValue, y1);
                        axisLinesZ[c++] = new Vector3(x, y2, z1);
                        axisLinesZ[c++] = new Vector3(x, y3, z1);

                        if (axis2.m_bCustomTicksEnabled)
                        {
                            UpdateCustomTickIndex(latitudinalIndices, ref K, gridValue, axis2.m_listCustomAxisTicks);
                        }
                    }
                }

                // Trims to the written endpoints, so the result always has an even length.
                if (axisLinesZ.Length >= c)
                {
                    Array.Resize(ref axisLinesZ, c);
                }
                if (latitudinalIndices.Length != K)
                {
                    Array.Resize(ref latitudinalIndices, K);
                }

                if (axis2.m_minorGridValues != null)
                {
                    int minorCount = axis2.m_minorGridValues.Length;
                    customLinesZ = new Vector3[minorCount * 2];
                    c = 0;
                    for (int i = 0; i < minorCount; i++)
                    {
                        double gridValue = axis2.m_minorGridValues[i];
                        if (axis2.m_dMinimum <= gridValue && gridValue <= axis2.m_dMaximum)
                        {
                            z1 = axis2.AxisValueToCoord(gridValue, y1);
                            customLinesZ[c++] = new Vector3(x, y2, z1);
                            customLinesZ[c++] = new Vector3(x, y3, z1);
                        }
                    }

                    if (customLinesZ.Length >= c)
                    {
                        Array.Resize(ref customLinesZ, c);
                    }
                }
                #endregion
            }

            lines1 = axisLinesY;
            lines2 = customLinesY;
            lines3 = axisLinesZ;
            lines4 = customLinesZ;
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
            wall.InvalidateChart(0u, null); // 016 InvalidateChart()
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
            wall.InvalidateChart(0u, null); // 016 InvalidateChart()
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
            wall.InvalidateChart(0u, null); // 016 InvalidateChart()
        }

        internal static void OnGridStripColorYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            // The comparison is made on the converted ColorRD, so a change is noticed only if it
            // alters the converted value.
            ColorRD argb = ((Color)e.NewValue).ToColorRD();
            if (wall.m_gridStripColor1 == argb)
            {
                return;
            }

            // Y strips use the first strip colour slot and Z strips use the second; this matches
            // m_gridsInfo1 for the Y axis and m_gridsInfo2 for the Z axis.
            wall.m_gridStripColor1 = argb;
            wall.m_bRecalculateRequired = true;
            wall.InvalidateChart(0u, null); // 016 InvalidateChart()
        }

        internal static void OnGridStripColorZChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            ColorRD argb = ((Color)e.NewValue).ToColorRD();
            if (wall.m_gridStripColor2 == argb)
            {
                return;
            }

            wall.m_gridStripColor2 = argb;
            wall.m_bRecalculateRequired = true;
            wall.InvalidateChart(0u, null); // 016 InvalidateChart()
        }

    }
}
