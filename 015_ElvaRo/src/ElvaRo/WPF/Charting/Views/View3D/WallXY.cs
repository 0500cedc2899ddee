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
    using ElvaRo.Common.InternalExtensions;

    /// <summary>
    /// Wall on the XY plane. It draws vertical lines from the chosen X axis and horizontal lines
    /// from the chosen Y axis, both at a fixed Z that the wall type sets.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XY plane wall.")]
    public class WallXY : WallBase
    {
        #region Construction

        /// <summary>
        /// Construction
        /// </summary>
        public WallXY(IChartNode owner, WallType type) : base(owner, type)
        {
            Construct();
        }

        /// <summary>
        /// Parameterless constructor used by CreateInstanceCore when WPF clones the Freezable. It
        /// has no owner, so CalcWallGrids needs m_Parent to be a View3D before it runs.
        /// </summary>
        public WallXY()
        {
            Construct();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Builds line end points in pairs, so element 2k and element 2k+1 are the two ends of one
        /// line. Dim1 holds the X (vertical) lines and Dim2 holds the Y (horizontal) lines. An
        /// output stays null when its axis is not chosen or has no major ticks.
        /// </summary>
        internal override void CalcWallGrids(out int[] aCatDimIndex1, out int[] aCatDimIndex2, out SharpDX.Vector3[] majorLineEndsDim1, out SharpDX.Vector3[] minorLineEndsDim1, out SharpDX.Vector3[] majorLineEndsDim2, out SharpDX.Vector3[] minorLineEndsDim2)
        {
            AxisX3D xa = null;
            AxisY3D ya = null;
            // This is an "as" cast, so view is null if the owner is not a View3D, and the axis
            // lookups below then throw.
            View3D view = m_Parent as View3D;

            // These stay null unless the matching axis block runs, so callers must handle null as
            // well as empty arrays.
            aCatDimIndex1 = null;
            aCatDimIndex2 = null;
            
            // A GridAxis value other than Primary or Secondary leaves xa null, and no X lines are
            // produced.
            if (m_xGridAxis == GridAxis.Primary)
            {
                xa = view.m_XAxisPrimary3D;
            }
            else if (m_xGridAxis == GridAxis.Secondary)
            {
                xa = view.m_XAxisSecondary3D;
            }

            if (m_yGridAxis == GridAxis.Primary)
            {
                ya = view.m_YAxisPrimary3D;
            }
            else if (m_yGridAxis == GridAxis.Secondary)
            {
                ya = view.m_YAxisSecondary3D;
            }

            SharpDX.Vector3[] verticalMajorLineEnds = null;
            SharpDX.Vector3[] verticalMinorLineEnds = null;
            SharpDX.Vector3[] horizontalMajorLineEnds = null;
            SharpDX.Vector3[] horizontalMinorLineEnds = null;

            // Walls other than Front and Back keep Z at 0, the middle of the box. For a depth of
            // 10, Front is at -5 and Back is at +5.
            float zPos = 0;

            if (m_wallType == WallType.Front)
            {
                zPos = (float)(-1.0F * view.m_dimensions.m_dDepth / 2.0f);
            }
            else if (m_wallType == WallType.Back)
            {
                zPos = (float)(view.m_dimensions.m_dDepth / 2.0f);
            }

            // The major ticks come from GetCustomTickValues or GetMajorTickValues, but the block
            // only runs when m_majorTickValues is set.
            if (xa != null && xa.m_majorTickValues != null)
            {
                double[] ticks = new double[0];

                if (xa.m_bCustomTicksEnabled)
                {
                    ticks = GetCustomTickValues(xa.m_listSortedCustomGrids);
                }
                else
                {
                    ticks = GetMajorTickValues(xa);
                }

                int count = ticks.Length;

                // Uses the full tick count, before out-of-range ticks are dropped, to decide
                // whether the fill colour alternation is switched for this dimension.
                this.m_bSwitchGridFillOnAxis1 = SwitchGridFillColor(xa, count, InternalEnums.WallGridStrip.Dim1);

                // Sized for every tick and trimmed after the loop. Two slots per tick hold the top
                // and bottom ends.
                verticalMajorLineEnds = new SharpDX.Vector3[count * 2];
                // Gets one slot per tick. Only UpdateCustomTickIndex fills it and advances
                // customTickIndex, so without custom ticks it is cut to length 0.
                aCatDimIndex1 = new int[count];
                int pos = 0;

                float xpos = 0.0f;
                float width = (float)view.m_dimensions.m_dWidth;
                // The box is centred on the origin, so a height of 8 gives lines running from y =
                // +4 to y = -4.
                float yhighpos = (float)(view.m_dimensions.m_dHeight / 2.0f);
                float ylowpos = -1.0f * yhighpos;
                int customTickIndex = 0;

                for (int i = 0; i < count; i++)
                {
                    double tick = ticks[i];

                    // Ticks outside [m_dMinimum, m_dMaximum] are skipped, so they use up no slot.
                    // The bounds are inclusive.
                    if (xa.m_dMinimum <= tick && tick <= xa.m_dMaximum)
                    {
                        // Maps the axis value to a world X across the full width. The result is
                        // expected to fall within ±width/2.
                        xpos = xa.ValueToCoordinate(tick, width);
                        verticalMajorLineEnds[pos++] = new SharpDX.Vector3(xpos, yhighpos, zPos);
                        verticalMajorLineEnds[pos++] = new SharpDX.Vector3(xpos, ylowpos, zPos);

                        if (xa.m_bCustomTicksEnabled)
                        {
                            UpdateCustomTickIndex(aCatDimIndex1, ref customTickIndex, tick, xa.m_listCustomAxisTicks);
                        }
                    }
                }

                // Resize array if tick values have not been valid
                if (verticalMajorLineEnds.Length >= pos)
                {
                    Array.Resize<SharpDX.Vector3>(ref verticalMajorLineEnds, pos);
                }

                // Trims to the number of custom indices actually recorded. With 5 ticks of which 3
                // are in range, the length becomes 3. Without custom ticks it becomes 0.
                if (aCatDimIndex1.Length != customTickIndex)
                {
                    Array.Resize<int>(ref aCatDimIndex1, customTickIndex);
                }

                // Minor lines are built only when major ticks exist too, because this sits inside
                // the major block. A null minor array leaves minorLineEndsDim1 null.
                if (xa.m_minorTickValues != null)
                {
                    int numMinorTicks = xa.m_minorTickValues.Length;

                    verticalMinorLineEnds = new SharpDX.Vector3[numMinorTicks * 2];
                    // pos is reused for the minor array, so it must be reset here. Leaving it
                    // unreset would make the writes start past the end of the array.
                    pos = 0;

                    for (int i = 0; i < numMinorTicks; i++)
                    {
                        double dMinorTick = xa.m_minorTickValues[i];

                        if (xa.m_dMinimum <= dMinorTick && dMinorTick <= xa.m_dMaximum)
                        {
                            xpos = xa.ValueToCoordinate(dMinorTick, width);
                            verticalMinorLineEnds[pos++] = new SharpDX.Vector3(xpos, yhighpos, zPos);
                            verticalMinorLineEnds[pos++] = new SharpDX.Vector3(xpos, ylowpos, zPos);
                        }
                    }

                    // Resize array if minor tick values have not been valid
                    if (verticalMinorLineEnds.Length >= pos)
                    {
                        Array.Resize<SharpDX.Vector3>(ref verticalMinorLineEnds, pos);
                    }
                }
            }

            // Mirrors the X block with Y ticks. Lines run horizontally from -width/2 to +width/2
            // at the mapped Y.
            if (ya != null && ya.m_majorTickValues != null)
            {
                double[] ticks = new double[0];

                if (ya.m_bCustomTicksEnabled)
                {
                    ticks = GetCustomTickValues(ya.m_listSortedCustomGrids);
                }
                else
                {
                    ticks = GetMajorTickValues(ya);
                }

                int count = ticks.Length;

                this.m_bSwitchGridFillOnAxis2 = SwitchGridFillColor(ya, count, InternalEnums.WallGridStrip.Dim2);

                horizontalMajorLineEnds = new SharpDX.Vector3[count * 2];
                aCatDimIndex2 = new int[count];
                int pos = 0;

                float ypos = 0.0f;
                float height = (float)view.m_dimensions.m_dHeight;
                // For a width of 6, horizontal lines span from x = -3 to x = +3.
                float xleftpos = -1.0f * (float)(view.m_dimensions.m_dWidth / 2.0f);
                float xrightpos = -xleftpos;
                int customTickIndex = 0;

                for (int i = 0; i < count; i++)
                {
                    double tick = ticks[i];

                    if (ya.m_dMinimum <= tick && tick <= ya.m_dMaximum)
                    {
                        // Maps the value across the full height. The result is expected to fall
                        // within ±height/2.
                        ypos = ya.ValueToCoordinate(tick, height);
                        horizontalMajorLineEnds[pos++] = new SharpDX.Vector3(xleftpos, ypos, zPos);
                        horizontalMajorLineEnds[pos++] = new SharpDX.Vector3(xrightpos, ypos, zPos);

                        if (ya.m_bCustomTicksEnabled)
                        {
                            UpdateCustomTickIndex(aCatDimIndex2, ref customTickIndex, tick, ya.m_listCustomAxisTicks);
                        }
                    }
                }

                // Resize array if tick values have not been valid
                if (horizontalMajorLineEnds.Length >= pos)
                {
                    Array.Resize<SharpDX.Vector3>(ref horizontalMajorLineEnds, pos);
                }

                if (aCatDimIndex2.Length != customTickIndex)
                {
                    Array.Resize<int>(ref aCatDimIndex2, customTickIndex);
                }

                // Minor Y lines reuse the horizontal span and zPos of the major lines.
                if (ya.m_minorTickValues != null)
                {
                    int numMinorTicks = ya.m_minorTickValues.Length;

                    horizontalMinorLineEnds = new SharpDX.Vector3[numMinorTicks * 2];
                    pos = 0;

                    for (int i = 0; i < numMinorTicks; i++)
                    {
                        double dMinorTick = ya.m_minorTickValues[i];

                        if (ya.m_dMinimum <= dMinorTick && dMinorTick <= ya.m_dMaximum)
                        {
                            ypos = ya.ValueToCoordinate(dMinorTick, height);
                            horizontalMinorLineEnds[pos++] = new SharpDX.Vector3(xleftpos, ypos, zPos);
                            horizontalMinorLineEnds[pos++] = new SharpDX.Vector3(xrightpos, ypos, zPos);
                        }
                    }


                    // Resize array if minor tick values have not been valid
                    if (horizontalMinorLineEnds.Length >= pos)
                    {
                        Array.Resize<SharpDX.Vector3>(ref horizontalMinorLineEnds, pos);
                    }
                }
            }

            // The order of the outputs is fixed: Dim1 is X (vertical) and Dim2 is Y (horizontal).
            // Callers match these to the Dim1 and Dim2 colours and strips.
            majorLineEndsDim1 = verticalMajorLineEnds;
            minorLineEndsDim1 = verticalMinorLineEnds;
            majorLineEndsDim2 = horizontalMajorLineEnds;
            minorLineEndsDim2 = horizontalMinorLineEnds;
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Called by WPF on each change. The equality check avoids a redraw when the cached field
        /// already matches, for example after a constructor has already set it.
        /// </summary>
        internal static void XGridAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXY pb = (WallXY)d;
            GridAxis val = (GridAxis)e.NewValue;

            if (pb.m_xGridAxis == val)
                return;

            pb.m_xGridAxis = val;
            // Marks the geometry as stale so the grid is rebuilt on the next draw. SetProperty
            // asks for that redraw.
            pb.m_bIsDrawDataDirty = true;
            pb.SetProperty(0);
        }

        internal static void YGridAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXY pb = (WallXY)d;
            GridAxis val = (GridAxis)e.NewValue;

            if (pb.m_yGridAxis == val)
                return;

            pb.m_yGridAxis = val;
            pb.m_bIsDrawDataDirty = true;
            pb.SetProperty(0);
        }

        internal static void GridStripsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXY pb = (WallXY)d;
            // Casts the public XY enum straight to the internal enum. This relies on the two enums
            // sharing the same underlying values.
            InternalEnums.WallGridStrip val = (InternalEnums.WallGridStrip)(WallGridStripXY)e.NewValue;

            if (pb.m_wallGridStrips == val)
                return;

            pb.m_wallGridStrips = val;
            pb.m_bIsDrawDataDirty = true;
            pb.SetProperty(0);
        }

        internal static void GridStripColorXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXY pb = (WallXY)d;
            // Converts to the renderer's colour type before comparing, so it is compared against
            // the stored ColorRD.
            ColorRD val = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(((Color)e.NewValue));

            if (pb.m_colorWallGridDim1 == val)
                return;

            pb.m_colorWallGridDim1 = val;
            pb.m_bIsDrawDataDirty = true;
            pb.SetProperty(0);
        }

        internal static void GridStripColorYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallXY pb = (WallXY)d;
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
                typeof(WallXY), new PropertyMetadata(GridAxis.Primary, XGridAxisChanged));
        #endregion

        #region YGridAxis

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

        public static readonly DependencyProperty YGridAxisProperty =
            DependencyProperty.Register("YGridAxis", typeof(GridAxis),
                typeof(WallXY), new PropertyMetadata(GridAxis.Primary, YGridAxisChanged));
        #endregion

        #region GridStrips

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

        public static readonly DependencyProperty GridStripsProperty =
            DependencyProperty.Register("GridStrips", typeof(WallGridStripXY),
                typeof(WallXY), new PropertyMetadata(WallGridStripXY.Both, GridStripsChanged));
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
                typeof(WallXY), new PropertyMetadata(DefaultColors.WallGridStrip1, GridStripColorXChanged));
        #endregion

        #region GridStripColorY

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

        public static readonly DependencyProperty GridStripColorYProperty =
            DependencyProperty.Register("GridStripColorY", typeof(Color),
                typeof(WallXY), new PropertyMetadata(DefaultColors.WallGridStrip2, GridStripColorYChanged));
        #endregion

        protected override Freezable CreateInstanceCore()
        {
            return new WallXY();
        }

        /// <summary>
        /// Mirrors XGridAxis. It is kept as a plain field because CalcWallGrids reads the fields,
        /// not the dependency property. Its default must match the property metadata default,
        /// Primary.
        /// </summary>
        internal GridAxis m_xGridAxis = GridAxis.Primary;
        internal GridAxis m_yGridAxis = GridAxis.Primary;
    }
}
