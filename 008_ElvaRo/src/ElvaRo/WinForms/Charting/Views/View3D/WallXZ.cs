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
    /// XZ plane wall.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XZ plane wall.")]
    public class WallXZ : WallBase
    {
        #region --- Dependency properties ---

        /// <summary>
        /// The <see cref="DependencyProperty"/> for x grid axis selection.
        /// </summary>
        public static readonly DependencyProperty XGridAxisProperty =
            DependencyProperty.Register(
                "XGridAxis",
                typeof(GridAxis),
                typeof(WallXZ),
                new PropertyMetadata(
                    GridAxis.Primary,
                    new PropertyChangedCallback(GeneralDP_XGridAxis)
                    ));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for z grid axis selection.
        /// </summary>
        public static readonly DependencyProperty ZGridAxisProperty =
            DependencyProperty.Register(
                "ZGridAxis",
                typeof(GridAxis),
                typeof(WallXZ),
                new PropertyMetadata(
                    GridAxis.Primary,
                    new PropertyChangedCallback(GeneralDP_ZGridAxis)
                    ));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for grid strip color selection.
        /// </summary>
        public static readonly DependencyProperty GridStripsProperty =
            DependencyProperty.Register(
                "GridStrips",
                typeof(WallGridStripXZ),
                typeof(WallXZ),
                new PropertyMetadata(
                    WallGridStripXZ.Both,
                    new PropertyChangedCallback(GeneralDP_GridStrips)
                    ));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for x grid strip color.
        /// </summary>
        public static readonly DependencyProperty GridStripColorXProperty =
            DependencyProperty.Register(
                "GridStripColorX",
                typeof(Color),
                typeof(WallXZ),
                new PropertyMetadata(
                    DefaultColors.WallGridStrip1,
                    new PropertyChangedCallback(VisualDP_GridStripColorX)
                    ));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for z grid strip color.
        /// </summary>
        public static readonly DependencyProperty GridStripColorZProperty =
            DependencyProperty.Register(
                "GridStripColorZ",
                typeof(Color),
                typeof(WallXZ),
                new PropertyMetadata(
                    DefaultColors.WallGridStrip2,
                    new PropertyChangedCallback(VisualDP_GridStripColorZ)
                    ));

        #endregion

        #region --- Members ---

        /// <summary>
        /// Cached copy of XGridAxis, kept in step by GeneralDP_XGridAxis and read by
        /// CompileLineInformation.
        /// </summary>
        internal GridAxis m_xGridAxis = GridAxis.Primary;
        /// <summary>
        /// Cached copy of ZGridAxis, kept in step by GeneralDP_ZGridAxis.
        /// </summary>
        internal GridAxis m_zGridAxis = GridAxis.Primary;

        #endregion

        #region --- Constructors and Destructor ---

        /// <summary>
        /// XZ plane wall constructor.
        /// </summary>
        /// <param name="owner">Owner object.</param>
        /// <param name="type">Wall type.</param>
        public WallXZ(IChartNode owner, WallType type)
            : base(owner, type)
        {
            // Both constructors run Construct, so a clone made by CreateInstanceCore starts in the
            // same state.
            Construct();
        }

        /// <summary>
        /// Wall XZ class constructor.
        /// </summary>
        public WallXZ()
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

            if (xa != null && xa.m_aTickValuesMajor0 != null)
            {
                double[] ticks = (xa.m_bCustomTicksEnabled == true ? GetValsFromCustomTicksList(xa.m_listSortedCustomGrids) : GetValsFromCustomTicksList(xa));

                int count = ticks.Length;
                // The fill switch uses the unfiltered tick count, before out-of-range ticks are
                // dropped.
                this.m_bWallInvertedNormalsX = WallRecalculateGridLinePositions(xa, count, WallGridStrip.Dim1);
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
                        xpos = xa.AxisValueToCoord(tick, width);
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
                if (xa.nauxb != null)
                {
                    int numMinorTicks = xa.nauxb.Length;

                    hMinorLineEnds = new SharpDX.Vector3[numMinorTicks * 2];
                    // pos must be reset because the new minor array is filled from index 0.
                    pos = 0;

                    for (int i = 0; i < numMinorTicks; i++)
                    {
                        double dMinorTick = xa.nauxb[i];

                        if (xa.m_dMinimum <= dMinorTick && dMinorTick <= xa.m_dMaximum)
                        {
                            xpos = xa.AxisValueToCoord(dMinorTick, width);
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
            if (za != null && za.m_aTickValuesMajor0 != null)
            {
                double[] ticks = (za.m_bCustomTicksEnabled == true ? GetValsFromCustomTicksList(za.m_listSortedCustomGrids) : GetValsFromCustomTicksList(za));

                int count = ticks.Length;

                this.m_bWallInvertedNormalsY = WallRecalculateGridLinePositions(za, count, WallGridStrip.Dim2);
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
                        zpos = za.AxisValueToCoord(dMajorTick, depth);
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

                if (za.nauxb != null)
                {
                    int numMinorTicks = za.nauxb.Length;

                    dMinorLineEnds = new SharpDX.Vector3[numMinorTicks * 2];
                    pos = 0;

                    for (int i = 0; i < numMinorTicks; i++)
                    {
                        double dMinorTick = za.nauxb[i];

                        if (za.m_dMinimum <= dMinorTick && dMinorTick <= za.m_dMaximum)
                        {
                            zpos = za.AxisValueToCoord(dMinorTick, depth);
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
        /// Saves the selection and flags a grid rebuild. An unchanged value returns early without a
        /// re-render.
        /// </summary>
        internal static void GeneralDP_XGridAxis(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wallGrid = (WallXZ)d;

            GridAxis xsrc = (GridAxis)e.NewValue;

            if (wallGrid.m_xGridAxis == xsrc)
                return;

            wallGrid.m_xGridAxis = xsrc;

            // The flag must be set before UpdateRenderingCache so that the refresh rebuilds the
            // geometry.
            wallGrid.m_bRecalculateRequired = true;
            wallGrid.InvalidateChart(0, null);
        }

        internal static void GeneralDP_ZGridAxis(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wallGrid = (WallXZ)d;

            GridAxis zsrc = (GridAxis)e.NewValue;

            if (wallGrid.m_zGridAxis == zsrc)
                return;

            wallGrid.m_zGridAxis = zsrc;

            wallGrid.m_bRecalculateRequired = true;
            wallGrid.InvalidateChart(0, null);
        }

        internal static void GeneralDP_GridStrips(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wallGrid = (WallXZ)d;

            // WallGridStripXZ is cast to WallGridStrip, so both enums are expected to share
            // the same underlying values.
            WallGridStrip gridstrip = (WallGridStrip)(WallGridStripXZ)e.NewValue;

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
            var wallGrid = (WallXZ)d;

            // Compared in rendering form, so a color that maps to the same ColorRD causes no
            // redraw.
            ColorRD rd = ((Color)e.NewValue).ToColorRD();

            if (wallGrid.m_colorWallGridDim1 == rd)
                return;

            wallGrid.m_colorWallGridDim1 = rd;

            wallGrid.m_bRecalculateRequired = true;
            wallGrid.InvalidateChart(0, null);
        }

        /// <summary>
        /// Writes the secondary strip color used for the Z direction.
        /// </summary>
        internal static void VisualDP_GridStripColorZ(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wallGrid = (WallXZ)d;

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
        /// Gets or sets source axis for Z grid.
        /// <para/>This is a dependency property.
        /// </summary>
        [Description("Gets or sets source axis for Z grid. This is a dependency property.")]
        [DefaultValue(GridAxis.Primary)]
        public GridAxis ZGridAxis
        {
            get { return (GridAxis)base.GetValue(ZGridAxisProperty); }
            set { base.SetValue(ZGridAxisProperty, value); }
        }

        /// <summary>
        /// Gets or sets grid color strips.
        /// <para/>This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid color strips. This is a dependency property.")]
        [DefaultValue(WallGridStripXZ.Both)]
        public WallGridStripXZ GridStrips
        {
            get { return (WallGridStripXZ)base.GetValue(GridStripsProperty); }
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
        /// Gets or sets grid strip color for Z dimension.
        /// <para/>This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid strip color for Z dimension. This is a dependency property.")]
        public Color GridStripColorZ
        {
            get { return (Color)base.GetValue(GridStripColorZProperty); }
            set { base.SetValue(GridStripColorZProperty, value); }
        }

        #endregion

        #region --- Cloning ---


        #endregion
    }
}
