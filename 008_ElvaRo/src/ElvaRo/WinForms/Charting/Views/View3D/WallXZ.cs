// WallXZ: joined from 018_ElvaRoWPFChartingMVVM/src/Views/View3D/WallXZ.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.TypeConverters;
using SharpDX;
using System.ComponentModel;
using System.Windows.Media;
using Color = System.Drawing.Color;
using System.Windows;
using System;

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
                    DefaultColors.GridStripColor,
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
                    DefaultColors.GridStripAltColor,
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

        /// <summary>
        /// Builds grid line vertex pairs on the horizontal wall: X grid lines run along depth and Z
        /// grid lines run along width, all at the wall's y height. Outputs stay null for an axis
        /// that is not found or has no grid data.
        /// </summary>
        internal override void GetGridCatDimIndex(out int[] primaryIndex, out int[] secondaryIndex, out Vector3[] primaryGrid, out Vector3[] primarySubGrid, out Vector3[] secondaryGrid, out Vector3[] secondarySubGrid)
        {
            primaryIndex = null;
            secondaryIndex = null;

            Axes.AxisX3D xAxis = null;
            Axes.AxisZ3D zAxis = null;

            // The owner must be a View3D; any other owner makes v3d null and the lookups below
            // throw.
            var v3d = m_Parent as View3D;

            // A selection that is neither Primary nor Secondary leaves the axis null, and that
            // grid is skipped.
            if (m_xGridAxis == GridAxis.Primary)
                xAxis = v3d.m_XAxisPrimary3D;
            else if (m_xGridAxis == GridAxis.Secondary)
                xAxis = v3d.m_XAxisSecondary3D;

            if (m_zGridAxis == GridAxis.Primary)
                zAxis = v3d.m_ZAxisPrimary3D;
            else if (m_zGridAxis == GridAxis.Secondary)
                zAxis = v3d.m_ZAxisSecondary3D;

            Vector3[] par_gl = null;
            Vector3[] par_gl_sub = null;
            Vector3[] par_gp = null;
            Vector3[] par_gp_sub = null;

            // Top sits at plus half the height and Bottom at minus half. Other wall types keep y
            // at 0. Example: height 80 gives 40 for Top and -40 for Bottom.
            float y = 0;

            if (m_wallType == WallType.Top)
                y = (float)(v3d.m_dimensions.m_dHeight / 2);
            else if (m_wallType == WallType.Bottom)
                y = (float)(-v3d.m_dimensions.m_dHeight / 2);

            if (xAxis != null && xAxis.m_gridLData != null)
            {
                double[] vlocations = xAxis.m_bCustomTicksEnabled ? GetWallGridLocationsFromCustomTicks(xAxis.m_listSortedCustomGrids) : GetWallGridDivisions(xAxis);
                
                int count = vlocations.Length;

                // The strip step uses the full location count, taken before the range filter.
                m_iGridStep = GetGridStripDivision(xAxis, count, GridStripSelection.Primary);

                // Sized for two vertices per location; trimmed after the loop.
                par_gl = new Vector3[(count * 2)];
                primaryIndex = new int[count];

                int pos = 0;
                float castx = 0;
                float width = (float)v3d.m_dimensions.m_dWidth;
                // X lines span from -depth/2 to +depth/2. Example: depth 100 gives z = -50 and z =
                // 50.
                float zpt = -(float)(v3d.m_dimensions.m_dDepth / 2);
                float znpt = -zpt;

                int customIdx = 0;

                for (int i = 0; i < count; i++)
                {
                    double loc = vlocations[i];

                    // Only locations inside [Minimum, Maximum], ends included, are drawn; skipped
                    // ones take no slot.
                    if (xAxis.m_dMinimum <= loc && loc <= xAxis.m_dMaximum)
                    {
                        castx = xAxis.AxisValueToCoord(loc, width);

                        par_gl[pos++] = new Vector3(castx, y, zpt);
                        par_gl[pos++] = new Vector3(castx, y, znpt);

                        // Custom tick indices follow the kept lines only, so primaryIndex lines up
                        // with the vertex pairs.
                        if (xAxis.m_bCustomTicksEnabled)
                            UpdateCustomTickIndex(primaryIndex, ref customIdx, loc, xAxis.m_listCustomAxisTicks);
                    }
                }

                // Trims to the vertices actually written. An all-out-of-range axis gives an empty
                // array rather than null.
                if (par_gl.Length > pos)
                    System.Array.Resize<Vector3>(ref par_gl, pos);

                // Stays empty unless custom ticks are enabled.
                if (primaryIndex.Length != customIdx)
                    System.Array.Resize<int>(ref primaryIndex, customIdx);

                // Minor lines use m_gridLSData with the same range filter and no custom tick
                // indexing.
                if (xAxis.m_gridLSData != null)
                {
                    int len = xAxis.m_gridLSData.Length;

                    par_gl_sub = new Vector3[len * 2];

                    pos = 0;

                    for (int i = 0; i < len; i++)
                    {
                        double loc = xAxis.m_gridLSData[i];

                        if (xAxis.m_dMinimum <= loc && loc <= xAxis.m_dMaximum)
                        {
                            castx = xAxis.AxisValueToCoord(loc, width);

                            par_gl_sub[pos++] = new Vector3(castx, y, zpt);
                            par_gl_sub[pos++] = new Vector3(castx, y, znpt);
                        }
                    }

                    if (par_gl_sub.Length >= pos)
                        System.Array.Resize<Vector3>(ref par_gl_sub, pos);
                }
            }

            // Same steps as the X block, but these lines run across the width at each Z location,
            // with positions mapped over the depth.
            if (zAxis != null && zAxis.m_gridLData != null)
            {
                double[] vlocations = zAxis.m_bCustomTicksEnabled ? GetWallGridLocationsFromCustomTicks(zAxis.m_listSortedCustomGrids) : GetWallGridDivisions(zAxis);

                int count = vlocations.Length;

                // The Z step is kept in m_jGridStep, apart from the X step in m_iGridStep.
                m_jGridStep = GetGridStripDivision(zAxis, count, GridStripSelection.Secondary);

                par_gp = new Vector3[(count * 2)];
                secondaryIndex = new int[count];

                int pos = 0;
                float caspt = 0;
                float depth = (float)v3d.m_dimensions.m_dDepth;
                // Z lines span from -width/2 to +width/2. Example: width 120 gives x = -60 and x =
                // 60.
                float xpt = -(float)(v3d.m_dimensions.m_dWidth / 2);
                float xnpt = -xpt;

                int customIdx = 0;

                for (int i = 0; i < count; i++)
                {
                    double loc = vlocations[i];

                    if (zAxis.m_dMinimum <= loc && loc <= zAxis.m_dMaximum)
                    {
                        caspt = zAxis.AxisValueToCoord(loc, depth);

                        par_gp[pos++] = new Vector3(xpt, y, caspt);
                        par_gp[pos++] = new Vector3(xnpt, y, caspt);

                        if (zAxis.m_bCustomTicksEnabled)
                            UpdateCustomTickIndex(secondaryIndex, ref customIdx, loc, zAxis.m_listCustomAxisTicks);
                    }
                }

                if (par_gp.Length >= pos)
                    System.Array.Resize<Vector3>(ref par_gp, pos);

                if (secondaryIndex.Length != customIdx)
                    System.Array.Resize<int>(ref secondaryIndex, customIdx);
                
                if (zAxis.m_gridLSData != null)
                {
                    int len = zAxis.m_gridLSData.Length;

                    par_gp_sub = new Vector3[len * 2];

                    pos = 0;

                    for (int i = 0; i < len; i++)
                    {
                        double loc = zAxis.m_gridLSData[i];

                        if (zAxis.m_dMinimum <= loc && loc <= zAxis.m_dMaximum)
                        {
                            caspt = zAxis.AxisValueToCoord(loc, depth);

                            par_gp_sub[pos++] = new Vector3(xpt, y, caspt);
                            par_gp_sub[pos++] = new Vector3(xnpt, y, caspt);
                        }
                    }

                    if (par_gp_sub.Length >= pos)
                        System.Array.Resize<Vector3>(ref par_gp_sub, pos);
                }
            }

            primaryGrid = par_gl;
            primarySubGrid = par_gl_sub;

            secondaryGrid = par_gp;
            secondarySubGrid = par_gp_sub;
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

            // WallGridStripXZ is cast to GridStripSelection, so both enums are expected to share
            // the same underlying values.
            GridStripSelection gridstrip = (GridStripSelection)(WallGridStripXZ)e.NewValue;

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

            if (wallGrid.m_primaryGridStripColorRD == rd)
                return;

            wallGrid.m_primaryGridStripColorRD = rd;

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

            if (wallGrid.m_secondaryGridStripColorRD == rd)
                return;

            wallGrid.m_secondaryGridStripColorRD = rd;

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
