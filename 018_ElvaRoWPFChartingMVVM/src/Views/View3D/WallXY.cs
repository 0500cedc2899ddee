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
            ElvaRo.Common.InternalEnums.WallGridStrip gridstrip = (ElvaRo.Common.InternalEnums.WallGridStrip)(WallGridStripXY)e.NewValue;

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

            if (wallGrid.m_colorWallGridDim2 == rd)
                return;

            wallGrid.m_colorWallGridDim2 = rd;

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

        /// <summary>
        /// When implemented in a derived class, creates a 
        /// new instance of the <see cref="T:System.Windows.Freezable" /> derived class.
        /// </summary>
        /// <returns>
        /// A new instance of the <see cref="T:System.Windows.Freezable" /> derived class.
        /// </returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning relies on this parameterless instance. The owner and wall type are
            // not carried over here.
            return new WallXY();
        }

        #endregion
    }
}
