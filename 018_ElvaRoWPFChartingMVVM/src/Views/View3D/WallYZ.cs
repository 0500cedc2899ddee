/*
 * Implements a chart wall in the YZ plane with five dependency properties: the Y and Z grid source
 * axes, which grid strips to draw, and the two strip colors. Each property has a static change
 * callback that casts the sender to WallYZ and compares the new value with a mirrored internal
 * field. On a real change, the callback stores the value, sets m_bRecalculateRequired and
 * invalidates the chart. Colors are converted to ColorRD before the comparison, and the strip
 * choice is converted from WallGridStripYZ to WallGridStrip. CreateInstanceCore lets Freezable
 * make copies through the parameterless constructor.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using SharpDX;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.Common.InternalEnums;
using Color = System.Windows.Media.Color;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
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
            typeof(WallYZ), new PropertyMetadata(DefaultColors.WallGridStrip1, OnGridStripColorYChanged));

        /// <summary>
        ///     Light weight property. 
        /// </summary>
        public static readonly DependencyProperty GridStripColorZProperty = DependencyProperty.Register(
            nameof(GridStripColorZ),
            typeof(Color),
            typeof(WallYZ), new PropertyMetadata(DefaultColors.WallGridStrip2, OnGridStripColorZChanged));
        #endregion

        #region Local properties
        /// <summary>
        ///     Gets or sets source axis for Y grid.
        /// </summary>
        [Description("Gets or sets source axis for Y grid. This is a dependency property.")]
        [DefaultValue(GridAxis.Primary)]
        public GridAxis YGridAxis
        {
            // Unboxes the stored value, so it depends on the property being registered with
            // typeof(GridAxis).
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
            // Returns the WPF color. The callback keeps a ColorRD copy of it in
            // m_colorWallGridDim1.
            get => (Color)GetValue(GridStripColorYProperty);
            set => SetValue(GridStripColorYProperty, value);
        }

        /// <summary>
        ///     Gets or sets grid strip color for Z dimension.
        /// </summary>
        [Description("Gets or sets grid strip color for Z dimension. This is a dependency property.")]
        public Color GridStripColorZ
        {
            // Returns the WPF color. The callback keeps a ColorRD copy of it in
            // m_colorWallGridDim2.
            get => (Color)GetValue(GridStripColorZProperty);
            set => SetValue(GridStripColorZProperty, value);
        }
        #endregion

        #region Local fields
        /// <summary>
        /// These fields mirror YGridAxis and ZGridAxis. They start at Primary, the registered
        /// default, so field and property agree before anything is set; only the change callbacks
        /// write them after that.
        /// </summary>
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
            // Both constructors call Construct after the base constructor, so an owned wall and a
            // parameterless one finish setup the same way.
            Construct();
        }

        /// <summary>
        /// Creates new instance of <see cref="WallYZ"/>
        /// </summary>
        public WallYZ() : base()
        {
            // This is the path used by CreateInstanceCore, so copies are built here without an
            // owner argument.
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
            // The wall adds no disposal of its own and passes the disposing flag straight to the
            // base class.
            base.Dispose(disposing);
        }
        #endregion

        #region Local methods

        #endregion

        /// <summary>
        /// String representation of wall.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// The same guarded pattern is used by all five callbacks. If the new value already equals
        /// the mirrored field, the callback returns before setting the recalculation flag or
        /// invalidating the chart, so it forces no recalculation or redraw.
        /// </summary>
        internal static void OnYGridAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            GridAxis newVal = (GridAxis)e.NewValue;
            if (wall.m_yGridAxis == newVal)
            {
                return;
            }

            // The field is updated and the flag raised before InvalidateChart is called, so any
            // recalculation caused by that call sees the new axis.
            wall.m_yGridAxis = newVal;
            wall.m_bRecalculateRequired = true;
            wall.InvalidateChart(0, null);
        }

        internal static void OnZGridAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            GridAxis newVal = (GridAxis)e.NewValue;
            if (wall.m_zGridAxis == newVal)
            {
                return;
            }

            // Same as the Y callback but for the Z field. Changing one axis never touches the
            // other axis's mirror.
            wall.m_zGridAxis = newVal;
            wall.m_bRecalculateRequired = true;
            wall.InvalidateChart(0, null);
        }

        internal static void OnGridStripsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            // NewValue is boxed as WallGridStripYZ, the registered type, so it is unboxed as that
            // type first and then converted to the general WallGridStrip kept in m_wallGridStrips.
            // The enum conversion keeps the numeric value unchanged.
            WallGridStrip newVal = (WallGridStrip)(WallGridStripYZ)e.NewValue;
            if (wall.m_wallGridStrips == newVal)
            {
                return;
            }

            wall.m_wallGridStrips = newVal;
            wall.m_bRecalculateRequired = true;
            wall.InvalidateChart(0, null);
        }

        internal static void OnGridStripColorYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            // The color is converted to ColorRD before comparing, so the equality check runs in
            // the same format as the stored field. The Y color maps to dimension 1.
            ColorRD argb = ((Color)e.NewValue).ToColorRD();
            if (wall.m_colorWallGridDim1 == argb)
            {
                return;
            }

            wall.m_colorWallGridDim1 = argb;
            wall.m_bRecalculateRequired = true;
            wall.InvalidateChart(0, null);
        }

        internal static void OnGridStripColorZChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WallYZ wall = (WallYZ)d;
            // The Z color maps to dimension 2. Swapping Dim1 and Dim2 here would paint the Y
            // strips with the Z color.
            ColorRD argb = ((Color)e.NewValue).ToColorRD();
            if (wall.m_colorWallGridDim2 == argb)
            {
                return;
            }

            wall.m_colorWallGridDim2 = argb;
            wall.m_bRecalculateRequired = true;
            wall.InvalidateChart(0, null);
        }

        /// <summary>
        /// Freezable copying starts from the instance returned here. Returning the base type or a
        /// different class would make copies lose the YZ-specific properties.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new WallYZ();
        }
    }
}
