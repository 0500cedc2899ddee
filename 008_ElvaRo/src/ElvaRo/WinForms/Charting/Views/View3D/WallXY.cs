using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.TypeConverters;
using SharpDX;
using System.ComponentModel;
using System.Windows.Media;
using Color = System.Drawing.Color;
using System.Windows;
using System;

using WallGridStrip = ElvaRo.Common.InternalEnums.WallGridStrip; // the walls' strip choice

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// XY plane wall.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XY plane wall.")]
    public class WallXY : WallBase
    {
        #region --- Dependency properties ---

        /// <summary>
        /// The <see cref="DependencyProperty"/> for x grid axis selection.
        /// </summary>
        public static readonly DependencyProperty XGridAxisProperty =
            DependencyProperty.Register(
                "XGridAxis",
                typeof(GridAxis),
                typeof(WallXY),
                new PropertyMetadata(
                    GridAxis.Primary,
                    new PropertyChangedCallback(GeneralDP_XGridAxis)
                    ));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for y grid axis selection.
        /// </summary>
        public static readonly DependencyProperty YGridAxisProperty =
            DependencyProperty.Register(
                "YGridAxis",
                typeof(GridAxis),
                typeof(WallXY),
                new PropertyMetadata(
                    GridAxis.Primary,
                    new PropertyChangedCallback(GeneralDP_YGridAxis)
                    ));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for grid strip color selection.
        /// </summary>
        public static readonly DependencyProperty GridStripsProperty =
            DependencyProperty.Register(
                "GridStrips",
                typeof(WallGridStripXY),
                typeof(WallXY),
                new PropertyMetadata(
                    WallGridStripXY.Both,
                    new PropertyChangedCallback(GeneralDP_GridStrips)
                    ));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for x grid strip color.
        /// </summary>
        public static readonly DependencyProperty GridStripColorXProperty =
            DependencyProperty.Register(
                "GridStripColorX",
                typeof(Color),
                typeof(WallXY),
                new PropertyMetadata(
                    DefaultColors.WallGridStrip1,
                    new PropertyChangedCallback(VisualDP_GridStripColorX)
                    ));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for y grid strip color.
        /// </summary>
        public static readonly DependencyProperty GridStripColorYProperty =
            DependencyProperty.Register(
                "GridStripColorY",
                typeof(Color),
                typeof(WallXY),
                new PropertyMetadata(
                    DefaultColors.WallGridStrip2,
                    new PropertyChangedCallback(VisualDP_GridStripColorY)
                    ));

        #endregion

        #region --- Members ---

        /// <summary>
        /// Cached copy of XGridAxis, kept in step by GeneralDP_XGridAxis so CompileLineInformation
        /// can read the selection without a dependency property lookup.
        /// </summary>
        internal GridAxis m_xGridAxis = GridAxis.Primary;
        /// <summary>
        /// Cached copy of YGridAxis, kept in step by GeneralDP_YGridAxis.
        /// </summary>
        internal GridAxis m_yGridAxis = GridAxis.Primary;

        #endregion

        #region --- Constructors and Destructor ---

        /// <summary>
        /// XY plane wall type constructor.
        /// </summary>
        /// <param name="owner">Owner object.</param>
        /// <param name="type">Wall type.</param>
        public WallXY(IChartNode owner, WallType type)
            : base(owner, type)
        {
            // Both constructors run the same Construct step, so a wall made by CreateInstanceCore
            // starts in the same state as one made with an owner.
            Construct();
        }

        /// <summary>
        /// Wall XY class constructor.
        /// </summary>
        public WallXY()
            : base()
        {
            Construct();
        }

        /// <summary>
        /// Actual destructor for this class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        #region --- Implementation ---

        // CalcWallGrids (WallBase.Resources_Rebuild calls it). Names: GetCustomTickValues/GetMajorTickValues =
        // GetValsFromCustomTicksList, SwitchGridFillColor = WallRecalculateGridLinePositions, m_bSwitchGridFillOnAxis1/2 =
        // m_bWallInvertedNormalsX/Y, ValueToCoordW = AxisValueToCoord.
        internal override void GetGridCatDimIndex(out int[] aCatDimIndex1, out int[] aCatDimIndex2, out SharpDX.Vector3[] majorLineEndsDim1, out SharpDX.Vector3[] minorLineEndsDim1, out SharpDX.Vector3[] majorLineEndsDim2, out SharpDX.Vector3[] minorLineEndsDim2)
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
            // only runs when m_aTickValuesMajor0 is set.
            if (xa != null && xa.m_aTickValuesMajor0 != null)
            {
                double[] ticks = new double[0];

                if (xa.m_bCustomTicksEnabled)
                {
                    ticks = GetValsFromCustomTicksList(xa.m_listSortedCustomGrids);
                }
                else
                {
                    ticks = GetValsFromCustomTicksList(xa);
                }

                int count = ticks.Length;

                // Uses the full tick count, before out-of-range ticks are dropped, to decide
                // whether the fill colour alternation is switched for this dimension.
                this.m_bWallInvertedNormalsX = WallRecalculateGridLinePositions(xa, count, WallGridStrip.Dim1);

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
                        xpos = xa.AxisValueToCoord(tick, width);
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
                if (xa.nauxb != null)
                {
                    int numMinorTicks = xa.nauxb.Length;

                    verticalMinorLineEnds = new SharpDX.Vector3[numMinorTicks * 2];
                    // pos is reused for the minor array, so it must be reset here. Leaving it
                    // unreset would make the writes start past the end of the array.
                    pos = 0;

                    for (int i = 0; i < numMinorTicks; i++)
                    {
                        double dMinorTick = xa.nauxb[i];

                        if (xa.m_dMinimum <= dMinorTick && dMinorTick <= xa.m_dMaximum)
                        {
                            xpos = xa.AxisValueToCoord(dMinorTick, width);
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
            if (ya != null && ya.m_aTickValuesMajor0 != null)
            {
                double[] ticks = new double[0];

                if (ya.m_bCustomTicksEnabled)
                {
                    ticks = GetValsFromCustomTicksList(ya.m_listSortedCustomGrids);
                }
                else
                {
                    ticks = GetValsFromCustomTicksList(ya);
                }

                int count = ticks.Length;

                this.m_bWallInvertedNormalsY = WallRecalculateGridLinePositions(ya, count, WallGridStrip.Dim2);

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
                        ypos = ya.AxisValueToCoord(tick, height);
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
                if (ya.nauxb != null)
                {
                    int numMinorTicks = ya.nauxb.Length;

                    horizontalMinorLineEnds = new SharpDX.Vector3[numMinorTicks * 2];
                    pos = 0;

                    for (int i = 0; i < numMinorTicks; i++)
                    {
                        double dMinorTick = ya.nauxb[i];

                        if (ya.m_dMinimum <= dMinorTick && dMinorTick <= ya.m_dMaximum)
                        {
                            ypos = ya.AxisValueToCoord(dMinorTick, height);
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

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public override string ToString()
        {
            // Returns an empty string, so the property grid shows no text for this object.
            return "";
        }

        #endregion

        #region ----- DependencyProperty CallbackMethodes -------

        #region --- General ---

        /// <summary>
        /// Saves the new selection and marks the grid for a rebuild. Setting the same value again
        /// returns early without a re-render.
        /// </summary>
        internal static void GeneralDP_XGridAxis(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wallGrid = (WallXY)d;

            GridAxis xsrc = (GridAxis)e.NewValue;

            if (wallGrid.m_xGridAxis == xsrc)
                return;

            wallGrid.m_xGridAxis = xsrc;

            // The flag has to be set before UpdateRenderingCache so that the refresh rebuilds the
            // grid geometry.
            wallGrid.m_bRecalculateRequired = true;
            wallGrid.InvalidateChart(0, null);
        }

        internal static void GeneralDP_YGridAxis(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wallGrid = (WallXY)d;

            GridAxis ysrc = (GridAxis)e.NewValue;

            if (wallGrid.m_yGridAxis == ysrc)
                return;

            wallGrid.m_yGridAxis = ysrc;

            wallGrid.m_bRecalculateRequired = true;
            wallGrid.InvalidateChart(0, null);
        }

        internal static void GeneralDP_GridStrips(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wallGrid = (WallXY)d;

            // WallGridStripXY is cast through to the shared WallGridStrip, so the two enums
            // are expected to share the same underlying values.
            WallGridStrip gridstrip = (WallGridStrip)(WallGridStripXY)e.NewValue;

            if (wallGrid.m_wallGridStrips == gridstrip)
                return;

            wallGrid.m_wallGridStrips = gridstrip;

            wallGrid.m_bRecalculateRequired = true;
            wallGrid.InvalidateChart(0, null);
        }

        #endregion

        #region --- Visual ---

        internal static void VisualDP_GridStripColorX(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wallGrid = (WallXY)d;

            // The color is compared and stored in its rendering form, so a change that maps to the
            // same ColorRD does not cause a redraw.
            ColorRD rd = ((Color)e.NewValue).ToColorRD();

            if (wallGrid.m_colorWallGridDim1 == rd)
                return;

            wallGrid.m_colorWallGridDim1 = rd;

            wallGrid.m_bRecalculateRequired = true;
            wallGrid.InvalidateChart(0, null);
        }

        /// <summary>
        /// Same as the X color, but writes the secondary strip color used for the Y direction.
        /// </summary>
        internal static void VisualDP_GridStripColorY(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wallGrid = (WallXY)d;

            ColorRD rd = ((Color)e.NewValue).ToColorRD();

            if (wallGrid.m_colorWallGridDim2 == rd)
                return;

            wallGrid.m_colorWallGridDim2 = rd;

            wallGrid.m_bRecalculateRequired = true;
            wallGrid.InvalidateChart(0, null);
        }

        #endregion

        #endregion

        #region --- General Properties ---

        /// <summary>
        /// Gets or sets source axis for X grid.
        /// <para/>This is a dependency property.
        /// </summary>
        [Description("Gets or sets source axis for X grid. This is a dependency property.")]
        [DefaultValue(GridAxis.Primary)]
        public GridAxis XGridAxis
        {
            get { return (GridAxis)base.GetValue(XGridAxisProperty); }
            set { base.SetValue(XGridAxisProperty, value); }
        }

        /// <summary>
        /// Gets or sets source axis for Y grid.
        /// <para/>This is a dependency property.
        /// </summary>
        [Description("Gets or sets source axis for Y grid. This is a dependency property.")]
        [DefaultValue(GridAxis.Primary)]
        public GridAxis YGridAxis
        {
            get { return (GridAxis)base.GetValue(YGridAxisProperty); }
            set { base.SetValue(YGridAxisProperty, value); }
        }

        /// <summary>
        /// Gets or sets grid color strips.
        /// <para/>This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid color strips. This is a dependency property.")]
        [DefaultValue(WallGridStripXY.Both)]
        public WallGridStripXY GridStrips
        {
            get { return (WallGridStripXY)base.GetValue(GridStripsProperty); }
            set { base.SetValue(GridStripsProperty, value); }
        }

        #endregion

        #region --- Visual Properties ---

        /// <summary>
        /// Gets or sets grid strip color for X dimension.
        /// <para/>This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid strip color for X dimension. This is a dependency property.")]
        public Color GridStripColorX
        {
            get { return (Color)base.GetValue(GridStripColorXProperty); }
            set { base.SetValue(GridStripColorXProperty, value); }
        }

        /// <summary>
        /// Gets or sets grid strip color for Y dimension.
        /// <para/>This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid strip color for Y dimension. This is a dependency property.")]
        public Color GridStripColorY
        {
            get { return (Color)base.GetValue(GridStripColorYProperty); }
            set { base.SetValue(GridStripColorYProperty, value); }
        }

        #endregion

        #region --- Cloning ---


        #endregion
    }
}
