// WallXY: joined from 018_ElvaRoWPFChartingMVVM/src/Views/View3D/WallXY.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
                    DefaultColors.GridStripColor,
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
                    DefaultColors.GridStripAltColor,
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

        /// <summary>
        /// Builds the wall's grid line vertex pairs: X grid lines run vertically across the full
        /// height, Y grid lines run horizontally across the full width, all on the wall's z plane.
        /// Outputs stay null for an axis that is not found or has no grid data.
        /// </summary>
        internal override void GetGridCatDimIndex(out int[] primaryIndex, out int[] secondaryIndex, out Vector3[] primaryGrid, out Vector3[] primarySubGrid, out Vector3[] secondaryGrid, out Vector3[] secondarySubGrid)
        {
            // The index arrays stay null unless the matching axis block runs.
            primaryIndex = null;
            secondaryIndex = null;

            Axes.AxisX3D xAxis = null;
            Axes.AxisY3D yAxis = null;

            // The owner is expected to be a View3D; any other owner makes v3d null and the axis
            // lookups below throw.
            var v3d = m_Parent as View3D;

            // A GridAxis value other than Primary or Secondary leaves xAxis null, so no X grid is
            // built.
            if (m_xGridAxis == GridAxis.Primary)
                xAxis = v3d.m_XAxisPrimary3D;
            else if (m_xGridAxis == GridAxis.Secondary)
                xAxis = v3d.m_XAxisSecondary3D;

            if (m_yGridAxis == GridAxis.Primary)
                yAxis = v3d.m_YAxisPrimary3D;
            else if (m_yGridAxis == GridAxis.Secondary)
                yAxis = v3d.m_YAxisSecondary3D;

            Vector3[] par_gl = null;
            Vector3[] par_gl_sub = null;
            Vector3[] par_gp = null;
            Vector3[] par_gp_sub = null;

            // Front sits at minus half the depth and Back at plus half. Any other wall type keeps
            // z at 0. Example: depth 100 gives z = -50 for Front and 50 for Back.
            float z = 0;

            if (m_wallType == WallType.Front)
                z = (float)(-v3d.m_dimensions.m_dDepth / 2);
            else if (m_wallType == WallType.Back)
                z = (float)(v3d.m_dimensions.m_dDepth / 2);

            // m_gridLData only gates this block; the positions come from custom ticks or
            // GetWallGridDivisions instead.
            if (xAxis != null && xAxis.m_gridLData != null)
            {
                double[] vlocations = new double[0];

                if (xAxis.m_bCustomTicksEnabled)
                    vlocations = GetWallGridLocationsFromCustomTicks(xAxis.m_listSortedCustomGrids);
                else
                    vlocations = GetWallGridDivisions(xAxis);

                // The strip step is worked out from the full location count, before locations
                // outside the axis range are dropped.
                int count = vlocations.Length;

                m_iGridStep = GetGridStripDivision(xAxis, count, GridStripSelection.Primary);

                // Sized for the worst case of two vertices per location; trimmed to the used
                // length after the loop.
                par_gl = new Vector3[(count * 2)];
                primaryIndex = new int[count];

                int pos = 0;
                float castx = 0;
                float width = (float)v3d.m_dimensions.m_dWidth;
                // Lines span from +height/2 to -height/2. Example: height 80 gives endpoints at y
                // = 40 and y = -40.
                float ypt = (float)(v3d.m_dimensions.m_dHeight / 2);
                float ynpt = -ypt;

                int customIdx = 0;

                for (int i = 0; i < count; i++)
                {
                    double loc = vlocations[i];

                    // Only locations inside [Minimum, Maximum], ends included, get a line; the
                    // rest are skipped without taking a slot.
                    if (xAxis.m_dMinimum <= loc && loc <= xAxis.m_dMaximum)
                    {
                        castx = xAxis.AxisValueToCoord(loc, width);

                        par_gl[pos++] = new Vector3(castx, ypt, z);
                        par_gl[pos++] = new Vector3(castx, ynpt, z);

                        // Custom tick indices are recorded only for kept locations, so
                        // primaryIndex lines up with the kept line pairs rather than with
                        // vlocations.
                        if (xAxis.m_bCustomTicksEnabled)
                            UpdateCustomTickIndex(primaryIndex, ref customIdx, loc, xAxis.m_listCustomAxisTicks);
                    }
                }

                // Trims the buffer to the vertices actually written. When every location is out of
                // range, this gives an empty array rather than null.
                if (par_gl.Length >= pos)
                    System.Array.Resize<Vector3>(ref par_gl, pos);

                // Without custom ticks customIdx stays 0, so primaryIndex ends up empty.
                if (primaryIndex.Length != customIdx)
                    System.Array.Resize<int>(ref primaryIndex, customIdx);

                // Minor grid lines use the axis's own m_gridLSData positions and the same range
                // filter, with no custom tick handling.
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

                            par_gl_sub[pos++] = new Vector3(castx, ypt, z);
                            par_gl_sub[pos++] = new Vector3(castx, ynpt, z);
                        }
                    }

                    if (par_gl_sub.Length >= pos)
                        System.Array.Resize<Vector3>(ref par_gl_sub, pos);
                }
            }

            // Same steps as the X block, but these lines run horizontally across the width at each
            // Y location.
            if (yAxis != null && yAxis.m_gridLData != null)
            {
                double[] vlocations = new double[0];

                if (yAxis.m_bCustomTicksEnabled)
                    vlocations = GetWallGridLocationsFromCustomTicks(yAxis.m_listSortedCustomGrids);
                else
                    vlocations = GetWallGridDivisions(yAxis);

                int count = vlocations.Length;

                // The Y step is kept in m_jGridStep, separate from the X step in m_iGridStep.
                m_jGridStep = GetGridStripDivision(yAxis, count, GridStripSelection.Secondary);

                par_gp = new Vector3[(count * 2)];
                secondaryIndex = new int[count];

                int pos = 0;
                float caspt = 0;
                float height = (float)v3d.m_dimensions.m_dHeight;
                // Lines span from -width/2 to +width/2. Example: width 120 gives x = -60 and x =
                // 60.
                float xpt = -(float)(v3d.m_dimensions.m_dWidth / 2);
                float xnpt = -xpt;

                int customIdx = 0;

                for (int i = 0; i < count; i++)
                {
                    double loc = vlocations[i];

                    if (yAxis.m_dMinimum <= loc && loc <= yAxis.m_dMaximum)
                    {
                        caspt = yAxis.AxisValueToCoord(loc, height);

                        par_gp[pos++] = new Vector3(xpt, caspt, z);
                        par_gp[pos++] = new Vector3(xnpt, caspt, z);

                        if (yAxis.m_bCustomTicksEnabled)
                            UpdateCustomTickIndex(secondaryIndex, ref customIdx, loc, yAxis.m_listCustomAxisTicks);
                    }
                }

                if (par_gp.Length >= pos)
                    System.Array.Resize<Vector3>(ref par_gp, pos);

                // As with X, this is empty unless custom ticks are enabled.
                if (secondaryIndex.Length != customIdx)
                    System.Array.Resize<int>(ref secondaryIndex, customIdx);

                if (yAxis.m_gridLSData != null)
                {
                    int len = yAxis.m_gridLSData.Length;

                    par_gp_sub = new Vector3[len * 2];

                    pos = 0;

                    for (int i = 0; i < len; i++)
                    {
                        double loc = yAxis.m_gridLSData[i];

                        if (yAxis.m_dMinimum <= loc && loc <= yAxis.m_dMaximum)
                        {
                            caspt = yAxis.AxisValueToCoord(loc, height);

                            par_gp_sub[pos++] = new Vector3(xpt, caspt, z);
                            par_gp_sub[pos++] = new Vector3(xnpt, caspt, z);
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

            // WallGridStripXY is cast through to the shared GridStripSelection, so the two enums
            // are expected to share the same underlying values.
            GridStripSelection gridstrip = (GridStripSelection)(WallGridStripXY)e.NewValue;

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

            if (wallGrid.m_primaryGridStripColorRD == rd)
                return;

            wallGrid.m_primaryGridStripColorRD = rd;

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
