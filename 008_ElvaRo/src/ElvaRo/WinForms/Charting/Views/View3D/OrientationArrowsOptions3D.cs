using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media;
using Color = System.Drawing.Color; // the WinForms UI colour
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    [Description("3D Orientation Arrows options.")]
    public class OrientationArrowsOptions3D : ChartNode
    {

        #region DP

        /// <summary>
        /// x-axis orientation arrow color dependency property. Use this as a reference when binding data. Type is Color.
        /// </summary>
        public static readonly DependencyProperty ColorArrowXProperty = DependencyProperty.Register(
           "ColorArrowX",
           typeof(Color),
           typeof(OrientationArrowsOptions3D),
           new PropertyMetadata(
               System.Drawing.Color.Red,
               OnColorArrowX
               ));

        /// <summary>
        /// y-axis orientation arrow color dependency property. Use this as a reference when binding data. Type is Color.
        /// </summary>
        public static readonly DependencyProperty ColorArrowYProperty = DependencyProperty.Register(
           "ColorArrowY",
           typeof(Color),
           typeof(OrientationArrowsOptions3D),
           new PropertyMetadata(
               System.Drawing.Color.Green,
               OnColorArrowY
               ));

        /// <summary>
        /// z-axis orientation arrow color dependency property. Use this as a reference when binding data. Type is Color.
        /// </summary>
        public static readonly DependencyProperty ColorArrowZProperty = DependencyProperty.Register(
           "ColorArrowZ",
           typeof(Color),
           typeof(OrientationArrowsOptions3D),
           new PropertyMetadata(
               System.Drawing.Color.Blue,
               OnColorArrowZ
               ));

        /// <summary>
        /// Orientation arrow length dependency property. Use this as a reference when binding data. Type is double.
        /// </summary>
        public static readonly DependencyProperty ArrowLengthProperty = DependencyProperty.Register(
           "ArrowLength",
           typeof(double),
           typeof(OrientationArrowsOptions3D),
           new PropertyMetadata(
               100.0,
               OnArrowLength
               ));

        /// <summary>
        /// Orientation arrow width dependency property. Use this as a reference when binding data. Type is double.
        /// </summary>
        public static readonly DependencyProperty ArrowWidthProperty = DependencyProperty.Register(
           "ArrowWidth",
           typeof(double),
           typeof(OrientationArrowsOptions3D),
           new PropertyMetadata(
               2.0,
               OnArrowWidth
               ));
        /// <summary>
        /// Orientation Arrows visible dependency property. Use this as a reference when binding data. Type is bool.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            "Visible",
            typeof(bool),
            typeof(OrientationArrowsOptions3D),
            new PropertyMetadata(
                false,
                OnVisible
                ));

        #endregion

        #region Dependency properties

        /// <summary>
        /// Gets or sets x-axis orientation arrow color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets x-axis orientation arrow color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Red")]
        public Color ColorArrowX
        {
            get { return (Color)GetValue(ColorArrowXProperty); }
            set
            {
                SetValue(ColorArrowXProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets y-axis orientation arrow color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets y-axis orientation arrow color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Green")]
        public Color ColorArrowY
        {
            get { return (Color)GetValue(ColorArrowYProperty); }
            set
            {
                SetValue(ColorArrowYProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets z-axis orientation arrow color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets z-axis orientation arrow color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Blue")]
        public Color ColorArrowZ
        {
            get { return (Color)GetValue(ColorArrowZProperty); }
            set
            {
                SetValue(ColorArrowZProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets orientation arrow's length [px]. This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(double), "100")]
        [Description("Gets or sets orientation arrow's length [px]. This is a dependency property.")]
        public double ArrowLength
        {
            get { return (double)GetValue(ArrowLengthProperty); }
            set
            {
                SetValue(ArrowLengthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets orientation arrow's width [px]. This is a dependency property.
        /// </summary>
        [DefaultValue(typeof(double), "2")]
        [Description("Gets or sets orientation arrow's width [px]. This is a dependency property.")]
        public double ArrowWidth
        {
            get { return (double)GetValue(ArrowWidthProperty); }
            set
            {
                SetValue(ArrowWidthProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets if orientation arrows visible or not. This is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets if orientation arrows visible or not. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set
            {
                SetValue(VisibleProperty, value);
            }
        }

        #endregion dependency property

        #region private

        /// <summary>
        /// WPF-side color copies. They are serialized, and after deserialization the render colors
        /// are rebuilt from them, so the two sets must stay paired.
        /// </summary>
        internal Color m_colorArrowXUI;
        internal Color m_colorArrowYUI;
        internal Color m_colorArrowZUI;

        #region Private variables

        /// <summary>
        /// Render colors are not serialized; OnDeserialized derives them again from the UI colors.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorArrowX = ColorRD.Red;
        [NonSerialized]
        internal ColorRD m_colorArrowY = ColorRD.Green;
        [NonSerialized]
        internal ColorRD m_colorArrowZ = ColorRD.Blue;

        #endregion
        /// <summary>
        /// Length and width are in pixels, per the property descriptions. These initial values
        /// match the metadata defaults 100, 2 and false.
        /// </summary>
        internal double m_dArrowLength = 100;
        internal double m_dArrowWidth = 2;
        internal bool m_bArrowVisible = false;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates the options with a null owner. CreateInstanceCore also uses this constructor.
        /// </summary>
        public OrientationArrowsOptions3D() : this(null)
        {
        }
        /// <summary>
        /// The UI fields are assigned before SetCurrentValue. Each color callback therefore sees an
        /// equal value and returns, without converting colors or calling InvalidateParent, and the
        /// render colors keep their initializers.
        /// </summary>
        public OrientationArrowsOptions3D(IChartNode owner) : base(owner)
        {
            m_colorArrowXUI = ColorRD.Red.ToColor();
            m_colorArrowYUI = ColorRD.Green.ToColor();
            m_colorArrowZUI = ColorRD.Blue.ToColor();
            SetCurrentValue(ColorArrowXProperty, m_colorArrowXUI);
            SetCurrentValue(ColorArrowYProperty, m_colorArrowYUI);
            SetCurrentValue(ColorArrowZProperty, m_colorArrowZUI);
        }

        #endregion constructors

        #region Dispose
        /// <summary>
        /// Revert all events and bindings created
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        #region -- OnDeserialized --
        /// <summary>
        /// Deserialization override, called after standard
        /// deserialization by runtime.
        /// </summary>
        /// <param name="context">The serialization context.</param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Rebuilds the non-serialized render colors from the serialized WPF colors.
            this.m_colorArrowX = m_colorArrowXUI.ToColorRD();
            this.m_colorArrowY = m_colorArrowYUI.ToColorRD();
            this.m_colorArrowZ = m_colorArrowZUI.ToColorRD();
        }
        #endregion

        #region --- ToString() ---

        /// <summary>
        /// Information text about the item. Displayed e.g. in Edit ColorBand... Dialog form.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// The early-return check reads m_colorArrowXUI. That field is passed by ref together with
        /// the render color, so one call handles both copies.
        /// </summary>
        internal static void OnColorArrowX(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            OrientationArrowsOptions3D val = (OrientationArrowsOptions3D)o;
            Color newValue = (Color)e.NewValue;
            if (val.m_colorArrowXUI == newValue)
            {
                return;
            }

            ChartTools.AssignColorUI(ref val.m_colorArrowXUI, newValue, ref val.m_colorArrowX);
            val.InvalidateChart(0u);
        }
        /// <summary>
        /// Same pattern as the x-axis callback, for the y-axis color.
        /// </summary>
        internal static void OnColorArrowY(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            OrientationArrowsOptions3D val = (OrientationArrowsOptions3D)o;
            Color newValue = (Color)e.NewValue;
            if (val.m_colorArrowYUI == newValue)
            {
                return;
            }

            ChartTools.AssignColorUI(ref val.m_colorArrowYUI, newValue, ref val.m_colorArrowY);
            val.InvalidateChart(0u);
        }
        /// <summary>
        /// Same pattern as the x-axis callback, for the z-axis color.
        /// </summary>
        internal static void OnColorArrowZ(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            OrientationArrowsOptions3D val = (OrientationArrowsOptions3D)o;
            Color newValue = (Color)e.NewValue;
            if (val.m_colorArrowZUI == newValue)
            {
                return;
            }

            ChartTools.AssignColorUI(ref val.m_colorArrowZUI, newValue, ref val.m_colorArrowZ);
            val.InvalidateChart(0u);
        }
        /// <summary>
        /// Exact double comparison, so only an identical value is skipped. There is no range check,
        /// so zero or negative lengths reach the field.
        /// </summary>
        internal static void OnArrowLength(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            OrientationArrowsOptions3D val = (OrientationArrowsOptions3D)o;
            double newValue = (double)e.NewValue;

            if (val.m_dArrowLength == newValue)
            {
                return;
            }
            val.m_dArrowLength = newValue;
            val.InvalidateChart(0u);
        }
        /// <summary>
        /// As with the length, any width including zero or negative is stored.
        /// </summary>
        internal static void OnArrowWidth(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            OrientationArrowsOptions3D val = (OrientationArrowsOptions3D)o;
            double newValue = (double)e.NewValue;

            if (val.m_dArrowWidth == newValue)
            {
                return;
            }
            val.m_dArrowWidth = newValue;
            val.InvalidateChart(0u);
        }
        internal static void OnVisible(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            OrientationArrowsOptions3D val = (OrientationArrowsOptions3D)o;
            bool newValue = (bool)e.NewValue;
            if (val.m_bArrowVisible == newValue)
            {
                return;
            }
            val.m_bArrowVisible = newValue;
            val.InvalidateChart(0u);
        }

        #endregion callbacks

        #region clone



        #endregion clone
    }
}
