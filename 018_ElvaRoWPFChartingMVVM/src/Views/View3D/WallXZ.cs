using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using SharpDX;

using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.RenderingDefinitions;
using Color = System.Windows.Media.Color;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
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
            ElvaRo.Common.InternalEnums.WallGridStrip gridstrip = (ElvaRo.Common.InternalEnums.WallGridStrip)(WallGridStripXZ)e.NewValue;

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

            if (wallGrid.m_colorWallGridDim2 == rd)
                return;

            wallGrid.m_colorWallGridDim2 = rd;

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

        /// <summary>
        /// When implemented in a derived class, creates a 
        /// new instance of the <see cref="T:System.Windows.Freezable" /> derived class.
        /// </summary>
        /// <returns>
        /// A new instance of the <see cref="T:System.Windows.Freezable" /> derived class.
        /// </returns>
        protected override Freezable CreateInstanceCore()
        {
            // Parameterless instance for Freezable cloning. The owner and wall type are not set
            // here.
            return new WallXZ();
        }

        #endregion
    }
}
