using System.Windows;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    using Axes;
    using Common;
    using RenderingDefinitions;
    using TypeConverters;
    using System;
    using System.ComponentModel;
    using System.Windows.Media;
    using SharpDX;
    using ElvaRo.Common.InternalExtensions;
    using Color = System.Windows.Media.Color;

    /// <summary>
    /// Wall on the XZ plane. It draws lines along Z from the chosen X axis and lines along X from
    /// the chosen Z axis, at a fixed Y that the wall type sets.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XZ plane wall.")]
    public class WallXZ : WallBase
    {
        #region Construction

        /// <summary>
        /// Construction
        /// </summary>
        public WallXZ(IChartNode owner, WallType type) : base(owner, type)
        {
            Construct();
        }

        /// <summary>
        /// Parameterless constructor used by CreateInstanceCore when WPF clones the Freezable. It
        /// has no owner, so m_Parent must be a View3D before grids are computed.
        /// </summary>
        public WallXZ()
        {
            Construct();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion
        
        /// <summary>
        /// Builds line end points in pairs, so elements 2k and 2k+1 form one line. Dim1 holds the
        /// X-tick lines that run along Z, and Dim2 holds the Z-tick lines that run along X. An
        /// output stays null when its axis is not chosen or has no major ticks.
        /// </summary>
        internal override void CalcWallGrids(out int[] aCatDimIndex1, out int[] aCatDimIndex2, out SharpDX.Vector3[] majorLineEndsDim1, out SharpDX.Vector3[] minorLineEndsDim1, out SharpDX.Vector3[] majorLineEndsDim2, out SharpDX.Vector3[] minorLineEndsDim2)
        {
            AxisX3D xa = null;
            AxisZ3D za = null;
            // This is an "as" cast, so a non-View3D owner gives null, and the axis lookups below
            // then throw.
            View3D view = m_Parent as View3D;

            aCatDimIndex1 = null;
            aCatDimIndex2 = null;
            
            if (m_xGridAxis == GridAxis.Primary)
            {
                xa = view.m_XAxisPrimary3D;
            }
            else if (m_xGridAxis == GridAxis.Secondary)
            {
                xa = view.m_XAxisSecondary3D;
            }

            if (m_zGridAxis == GridAxis.Primary)
            {
                za = view.m_ZAxisPrimary3D;
            }
            else if (m_zGridAxis == GridAxis.Secondary)
            {
                za = view.m_ZAxisSecondary3D;
            }

            SharpDX.Vector3[] hMajorLineEnds = null;
            SharpDX.Vector3[] hMinorLineEnds = null;
            SharpDX.Vector3[] dMajorLineEnds = null;
            SharpDX.Vector3[] dMinorLineEnds = null;

            // Walls other than Top and Bottom keep Y at 0. For a height of 8, Top is at +4 and
            // Bottom is at -4.
            float yPos = 0;

            if (m_wallType == WallType.Top)
            {
                yPos = (float)(view.m_dimensions.m_dHeight / 2.0f);
            }
            else if (m_wallType == WallType.Bottom)
            {
                yPos = (float)(-1.0F * view.m_dimensions.m_dHeight / 2.0f);
            }

            if (xa != null && xa.m_majorTickValues != null)
            {
                double[] ticks = (xa.m_bCustomTicksEnabled == true ? GetCustomTickValues(xa.m_listSortedCustomGrids) : GetMajorTickValues(xa));

                int count = ticks.Length;
                // The fill switch uses the unfiltered tick count, before out-of-range ticks are
                // dropped.
                this.m_bSwitchGridFillOnAxis1 = SwitchGridFillColor(xa, count, InternalEnums.WallGridStrip.Dim1);
                hMajorLineEnds = new SharpDX.Vector3[count * 2];
                // Filled only by UpdateCustomTickIndex, so without custom ticks it is trimmed to
                // length 0.
                aCatDimIndex1 = new int[count];
                int pos = 0;

                float xpos = 0.0f;
                float width = (float)view.m_dimensions.m_dWidth;
                // Despite the name, zhighpos is the negative end. For a depth of 10, the lines run
                // from z = -5 to z = +5.
                float zhighpos = (float)(-1.0f * view.m_dimensions.m_dDepth / 2.0f);
                float zlowpos = -1.0f * zhighpos;

                int tickIdx = 0;

                for (int i = 0; i < count; i++)
                {
                    double tick = ticks[i];

                    // Ticks outside the inclusive axis range take no slot in the output.
                    if (xa.m_dMinimum <= tick && tick <= xa.m_dMaximum)
                    {
                        xpos = xa.ValueToCoordinate(tick, width);
                        hMajorLineEnds[pos++] = new Vector3(xpos, yPos, zhighpos);
                        hMajorLineEnds[pos++] = new Vector3(xpos, yPos, zlowpos);

                        if (xa.m_bCustomTicksEnabled)
                        {
                            UpdateCustomTickIndex(aCatDimIndex1, ref tickIdx, tick, xa.m_listCustomAxisTicks);
                        }
                    }
                }

                // Resize array if tick values have not been valid
                if (hMajorLineEnds.Length > pos)
                {
                    Array.Resize<SharpDX.Vector3>(ref hMajorLineEnds, pos);
                }

                // Keeps only the custom indices actually recorded. For example, 4 ticks with 2 in
                // range give a length of 2.
                if (aCatDimIndex1.Length != tickIdx)
                {
                    Array.Resize<int>(ref aCatDimIndex1, tickIdx);
                }

                // Minor lines are built only inside the major block. A null minor array leaves
                // minorLineEndsDim1 null.
                if (xa.m_minorTickValues != null)
                {
                    int numMinorTicks = xa.m_minorTickValues.Length;

                    hMinorLineEnds = new SharpDX.Vector3[numMinorTicks * 2];
                    // pos must be reset because the new minor array is filled from index 0.
                    pos = 0;

                    for (int i = 0; i < numMinorTicks; i++)
                    {
                        double dMinorTick = xa.m_minorTickValues[i];

                        if (xa.m_dMinimum <= dMinorTick && dMinorTick <= xa.m_dMaximum)
                        {
                            xpos = xa.ValueToCoordinate(dMinorTick, width);
                            hMinorLineEnds[pos++] = new Vector3(xpos, yPos, zhighpos);
                            hMinorLineEnds[pos++] = new Vector3(xpos, yPos, zlowpos);
                        }
                    }

                    // Resize array if minor tick values have not been valid
                    if (hMinorLineEnds.Length >= pos)
                    {
                        Array.Resize<SharpDX.Vector3>(ref hMinorLineEnds, pos);
                    }
                }
            }

            // Mirrors the X block for Z ticks. Each line spans the full width at the mapped Z.
            if (za != null && za.m_majorTickValues != null)
            {
                double[] ticks = (za.m_bCustomTicksEnabled == true ? GetCustomTickValues(za.m_listSortedCustomGrids) : GetMajorTickValues(za));

                int count = ticks.Length;

                this.m_bSwitchGridFillOnAxis2 = SwitchGridFillColor(za, count, InternalEnums.WallGridStrip.Dim2);
                dMajorLineEnds = new SharpDX.Vector3[count * 2];
                aCatDimIndex2 = new int[count];
                int pos = 0;

                float zpos = 0.0f;
                float depth = (float)view.m_dimensions.m_dDepth;
                // For a width of 6, the lines run from x = -3 to x = +3.
                float xleftpos = -1.0f * (float)(view.m_dimensions.m_dWidth / 2.0f);
                float xrightpos = -xleftpos;
                int tickIdx = 0;

                for (int i = 0; i < count; i++)
                {
                    double dMajorTick = ticks[i];

                    if (za.m_dMinimum <= dMajorTick && dMajorTick <= za.m_dMaximum)
                    {
                        // Maps the value across the full depth. The result is expected to fall
                        // within ±depth/2.
                        zpos = za.ValueToCoordinate(dMajorTick, depth);
                        dMajorLineEnds[pos++] = new Vector3(xleftpos, yPos, zpos);
                        dMajorLineEnds[pos++] = new Vector3(xrightpos, yPos, zpos);

                        if (za.m_bCustomTicksEnabled)
                        {
                            UpdateCustomTickIndex(aCatDimIndex2, ref tickIdx, dMajorTick, za.m_listCustomAxisTicks);
                        }
                    }
                }

                // Resize array if tick values have not been valid
                if (dMajorLineEnds.Length >= pos)
                {
                    Array.Resize<SharpDX.Vector3>(ref dMajorLineEnds, pos);
                }

                if (aCatDimIndex2.Length != tickIdx)
                {
                    Array.Resize<int>(ref aCatDimIndex2, tickIdx);
                }

                if (za.m_minorTickValues != null)
                {
                    int numMinorTicks = za.m_minorTickValues.Length;

                    dMinorLineEnds = new SharpDX.Vector3[numMinorTicks * 2];
                    pos = 0;

                    for (int i = 0; i < numMinorTicks; i++)
                    {
                        double dMinorTick = za.m_minorTickValues[i];

                        if (za.m_dMinimum <= dMinorTick && dMinorTick <= za.m_dMaximum)
                        {
                            zpos = za.ValueToCoordinate(dMinorTick, depth);
                            dMinorLineEnds[pos++] = new Vector3(xleftpos, yPos, zpos);
                            dMinorLineEnds[pos++] = new Vector3(xrightpos, yPos, zpos);
                        }
                    }


                    // Resize array if minor tick values have not been valid
                    if (dMinorLineEnds.Length >= pos)
                    {
                        Array.Resize<SharpDX.Vector3>(ref dMinorLineEnds, pos);
                    }
                }
            }

            // The output order is fixed: Dim1 is X and Dim2 is Z. Callers pair these with the Dim1
            // and Dim2 colours and strips.
            majorLineEndsDim1 = hMajorLineEnds;
            minorLineEndsDim1 = hMinorLineEnds;
            majorLineEndsDim2 = dMajorLineEnds;
            minorLineEndsDim2 = dMinorLineEnds;
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// The equality check skips the redraw when the cached field already holds the new value.
        /// </summary>
        internal static void XGridAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXZ pb = (WallXZ)d;
            GridAxis val = (GridAxis)e.NewValue;

            if (pb.m_xGridAxis == val)
                return;

            pb.m_xGridAxis = val;
            pb.m_bIsDrawDataDirty = true;
            pb.SetProperty(0);
        }

        internal static void ZGridAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXZ pb = (WallXZ)d;
            GridAxis val = (GridAxis)e.NewValue;

            if (pb.m_zGridAxis == val)
                return;

            pb.m_zGridAxis = val;
            pb.m_bIsDrawDataDirty = true;
            pb.SetProperty(0);
        }

        internal static void GridStripsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXZ pb = (WallXZ)d;
            // Casts the public XZ enum to the internal enum. This relies on matching underlying
            // values.
            InternalEnums.WallGridStrip val = (InternalEnums.WallGridStrip)(WallGridStripXZ)e.NewValue;

            if (pb.m_wallGridStrips == val)
                return;

            pb.m_wallGridStrips = val;
            pb.m_bIsDrawDataDirty = true;
            pb.SetProperty(0);
        }

        internal static void GridStripColorXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXZ pb = (WallXZ)d;
            // Converts to ColorRD so it can be compared with the stored renderer colour.
            ColorRD val = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(((Color)e.NewValue));

            if (pb.m_colorWallGridDim1 == val)
                return;

            pb.m_colorWallGridDim1 = val;
            pb.m_bIsDrawDataDirty = true;
            pb.SetProperty(0);
        }

        internal static void GridStripColorZChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXZ pb = (WallXZ)d;
            ColorRD val = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(((Color)e.NewValue));

            if (pb.m_colorWallGridDim2 == val)
                return;

            pb.m_colorWallGridDim2 = val;
            pb.m_bIsDrawDataDirty = true;
            pb.SetProperty(0);
        }

        #region XGridAxis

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

        public static readonly DependencyProperty XGridAxisProperty =
            DependencyProperty.Register("XGridAxis", typeof(GridAxis),
                typeof(WallXZ), new PropertyMetadata(GridAxis.Primary, XGridAxisChanged));
        #endregion

        #region ZGridAxis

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

        public static readonly DependencyProperty ZGridAxisProperty =
            DependencyProperty.Register("ZGridAxis", typeof(GridAxis),
                typeof(WallXZ), new PropertyMetadata(GridAxis.Primary, ZGridAxisChanged));
        #endregion

        #region GridStrips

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

        public static readonly DependencyProperty GridStripsProperty =
            DependencyProperty.Register("GridStrips", typeof(WallGridStripXZ),
                typeof(WallXZ), new PropertyMetadata(WallGridStripXZ.Both, GridStripsChanged));
        #endregion

        #region GridStripColorX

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

        public static readonly DependencyProperty GridStripColorXProperty =
            DependencyProperty.Register("GridStripColorX", typeof(Color),
                typeof(WallXZ), new PropertyMetadata(DefaultColors.WallGridStrip1, GridStripColorXChanged));
        #endregion

        #region GridStripColorZ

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

        public static readonly DependencyProperty GridStripColorZProperty =
            DependencyProperty.Register("GridStripColorZ", typeof(Color),
                typeof(WallXZ), new PropertyMetadata(DefaultColors.WallGridStrip2, GridStripColorZChanged));
        #endregion

        protected override Freezable CreateInstanceCore()
        {
            return new WallXZ();
        }

        /// <summary>
        /// Read directly by CalcWallGrids. It must stay in step with the property metadata default,
        /// Primary.
        /// </summary>
        internal GridAxis m_xGridAxis = GridAxis.Primary;
        internal GridAxis m_zGridAxis = GridAxis.Primary;
    }
}
