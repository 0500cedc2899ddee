/*
 * Holds the style of axis division ticks as WPF dependency properties on a chart node: line
 * length, visibility, alignment and color. Each value is mirrored in an internal field. Each
 * change callback copies the new value into its field and asks the chart to recalculate world
 * coordinates, but returns early if the field already holds that value. The color is kept twice,
 * as a WPF Color and as a ColorRD built from it. Only the WPF form is serialized, so the ColorRD
 * is rebuilt after deserialization.
 */
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.BindableCharting.Axes
{
    /// <summary>
    /// Axis tick style class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof (GeneralTypeConverter))]
    [Description("Axis tick style class.")]
    public class AxisTickStyle : ChartNode
    {
        #region dependency properties
        /// <summary>
        /// Gets or sets line length. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line length. This is a dependency property.")]
        public int LineLength
        {
            get { return (int) GetValue(LineLengthProperty); }
            set { SetValue(LineLengthProperty, value); }
        }
        /// <summary>
        /// Default 5. ValidateLineLength rejects negative values, and CoerceLineLength clamps them
        /// to zero.
        /// </summary>
        public static readonly DependencyProperty LineLengthProperty = RegisterDependencyProperty<int, AxisTickStyle>(
            "LineLength", 5,
            new PropertyChangedCallback(LineLengthChanged),
            new CoerceValueDelegate(CoerceLineLength),
            new ValidateValueCallback(ValidateLineLength)
            );

        /// <summary>
        /// Gets or sets division ticks visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets division ticks visibility. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool) GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof (bool),
            typeof (AxisTickStyle),
            new PropertyMetadata(true, new PropertyChangedCallback(VisibleChanged)));


        /// <summary>
        /// Gets or sets alignment. This is a dependency property.
        /// </summary>
        [Description("Gets or sets alignment. This is a dependency property.")]
        public Alignment Alignment
        {
            get { return (Alignment) GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }
        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register("Alignment",
            typeof (Alignment), typeof (AxisTickStyle),
            new PropertyMetadata(Alignment.Near, new PropertyChangedCallback(AlignmentChanged)));


        /// <summary>
        /// Gets or sets line color. This is a dependency property.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Description("Gets or sets line color. This is a dependency property.")]
        public Color Color
        {
            get { return (Color) GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof (Color),
            typeof (AxisTickStyle),
            new PropertyMetadata(Colors.White, new PropertyChangedCallback(ColorChanged)));
        #endregion

        #region private properties
        /// <summary>
        /// The internal fields mirror the dependency property values; each one changes only through
        /// its change callback, Construct or SetColor.
        /// </summary>
        [NonSerialized] internal AxisBase m_axis;
        internal Color m_colorUI;
        /// <summary>
        /// Not serialized; OnDeserialized rebuilds it from m_colorUI.
        /// </summary>
        [NonSerialized] internal ColorRD m_color = ColorRD.White;
        internal int m_iLineLength = 5;
        internal bool m_bVisible = true;
        internal Alignment m_enumAlignment = Alignment.Near;
        #endregion

        #region main constructors
        /// <summary>
        /// Chains to the owner constructor with a null owner, so Construct runs here too.
        /// </summary>
        public AxisTickStyle() : this(null)
        {
        }

        public AxisTickStyle(IChartNode owner)
            : base(owner)
        {
            Construct();
        }
        #endregion

        #region main override methods
        /// <summary>
        /// Drops the axis reference before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            m_axis = null;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Sets the fields first and then pushes them into the properties with SetCurrentValue,
        /// which leaves any binding in place. When the change callbacks fire, they find values
        /// equal to the fields and return without invalidating the chart. Visible is not reset
        /// here.
        /// </summary>
        protected virtual void Construct()
        {
            m_iLineLength = 5;
            m_enumAlignment = Alignment.Near;
            SetColor(ColorRD.White.ToPlatColor());

            SetCurrentValue(LineLengthProperty, m_iLineLength);
            SetCurrentValue(AlignmentProperty, m_enumAlignment);
            SetCurrentValue(ColorProperty, m_colorUI);
        }

        /// <summary>
        /// Sets both color representations together so that m_colorUI and m_color stay consistent.
        /// </summary>
        private void SetColor(Color color)
        {
            m_colorUI = color;
            m_color = m_colorUI.ToColorRD();
        }
        #endregion

        #region deserialzation callback
        /// <summary>
        /// Needed because m_color is not serialized.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            SetColor(m_colorUI);
        }
        #endregion

        #region string converters
        /// <summary>
        /// Returns an empty string, so this node shows no text where ToString is used.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion

        #region event methods
        /// <summary>
        /// Uses the same pattern as the three callbacks below: cast, skip if unchanged, mirror,
        /// then invalidate with WorldCoordinatesChanged.
        /// </summary>
        internal static void LineLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisTickStyle axisTickStyle = (AxisTickStyle) d;
            int value = (int) e.NewValue;
            if (axisTickStyle.m_iLineLength == value)
            {
                return;
            }
            axisTickStyle.m_iLineLength = value;
            axisTickStyle.InvalidateChart(UpdateFlags.WorldCoordinatesChanged);
        }
        internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisTickStyle axisTickStyle = (AxisTickStyle) d;
            bool value = (bool) e.NewValue;
            if (axisTickStyle.m_bVisible == value)
            {
                return;
            }
            axisTickStyle.m_bVisible = value;
            axisTickStyle.InvalidateChart(UpdateFlags.WorldCoordinatesChanged);
        }
        internal static void AlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisTickStyle axisTickStyle = (AxisTickStyle) d;
            Alignment value = (Alignment) e.NewValue;
            if (axisTickStyle.m_enumAlignment == value)
            {
                return;
            }
            axisTickStyle.m_enumAlignment = value;
            axisTickStyle.InvalidateChart(UpdateFlags.WorldCoordinatesChanged);
        }
        /// <summary>
        /// Compares against m_colorUI and goes through SetColor, so the ColorRD copy is refreshed
        /// too.
        /// </summary>
        internal static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisTickStyle axisTickStyle = (AxisTickStyle) d;
            Color value = (Color) e.NewValue;
            if (axisTickStyle.m_colorUI == value)
            {
                return;
            }
            axisTickStyle.SetColor(value);
            axisTickStyle.InvalidateChart(UpdateFlags.WorldCoordinatesChanged);
        }
        #endregion

        #region dependency property callbacks
        /// <summary>
        /// For example, -3 returns false and 0 returns true.
        /// </summary>
        private static bool ValidateLineLength(object lineLength)
        {
            int value = (int) lineLength;
            return 0 <= value;
        }
        /// <summary>
        /// For example, -3 becomes 0 and 7 stays 7.
        /// </summary>
        internal static object CoerceLineLength(DependencyObject d, object value)
        {
            var axisTickStyle = (AxisTickStyle) d;
            int val = (int) value;
            if (val < 0)
            {
                val = 0;
            }
            return val;
        }
        #endregion

        /// <summary>
        /// Freezable cloning creates the empty instance through this method before copying values
        /// into it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new AxisTickStyle();
        }
        /// <summary>
        /// Copies the axis reference itself, so the clone and the source point to the same axis
        /// object.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            m_axis = (sourceFreezable as AxisTickStyle).m_axis;
        }
    }
}
