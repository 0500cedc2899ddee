/*
 * Holds the display settings for two matching sets of cursor elements, named Real and Img:
 * visibility of labels and lines, dynamic-colour flags, line styles, and label background,
 * foreground and border colours. Each setting is stored twice, as a WPF dependency property for
 * binding and as an internal field, with colours kept as ColorRD in the fields and as WPF Color in
 * the properties. Every property change callback copies the new value into its field, converting
 * colours with ToColorRD or a cast, and then calls InvalidateChart(0, null) to request a redraw.
 * The constructor sets the field defaults and then InitFormattings pushes them into the
 * properties; the same push runs again after deserialization. Dispose releases the two line styles
 * the node currently holds.
 */
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    /// <summary>
    /// Result table showing information about the closest data value.
    /// </summary>
    [DescriptionAttribute("Result table showing information about the closest data value.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    public class ConfigureSmith : ChartNode
    {

        #region Member variables and Initialize

        /// <summary>
        /// Internal mirrors of the dependency properties declared below. Each change callback
        /// writes the new value here, so code that reads these fields sees the latest property
        /// value without calling GetValue.
        /// </summary>
        internal bool m_bRealLabelVisible;
        internal bool m_bImgLabelVisible;
        internal bool m_bRealLineVisible;
        internal bool m_bImgLineVisible;
        internal bool m_bRealLabelDynamicColor;
        internal bool m_bImgLabelDynamicColor;
        /// <summary>
        /// This node owns the line styles. Dispose disposes whichever instances these fields hold
        /// at that moment, including instances assigned later through ImgLineStyle or
        /// RealLineStyle.
        /// </summary>
        internal LineStyle m_ImgLineStyle;
        internal LineStyle m_RealLineStyle;
        /// <summary>
        /// Colours are kept here as ColorRD, while the public properties use WPF Color. The change
        /// callbacks convert Color to ColorRD, and InitFormattings converts ColorRD back to Color
        /// with ToPlatColor.
        /// </summary>
        internal RenderingDefinitions.ColorRD m_ImgLabelBackground;
        internal RenderingDefinitions.ColorRD m_ImgLabelForeground;
        internal RenderingDefinitions.ColorRD m_RealLabelBackground;
        internal RenderingDefinitions.ColorRD m_RealLabelForeground;
        internal RenderingDefinitions.ColorRD m_RealBorderColor;
        internal RenderingDefinitions.ColorRD m_ImgBorderColor;

        /// <summary>
        /// Create default configuration.
        /// </summary>
        public ConfigureSmith()
            : this(null)
        {
        }
        /// <summary>
        /// Passes the owner, or null from the parameterless constructor, to ChartNode, and then
        /// sets the defaults. Initialize must run after the base constructor because it creates
        /// line styles and calls SetCurrentValue on this object.
        /// </summary>
        public ConfigureSmith(IChartNode owner)
            : base(owner)
        {
            Initialize();

        }

        /// <summary>
        /// Sets every field default first and only then copies the fields into the dependency
        /// properties. The defaults are black backgrounds, yellow foregrounds, white borders,
        /// dotted lines, visible labels and lines, and dynamic colour off.
        /// </summary>
        private void Initialize() 
        {
            this.m_ImgLabelBackground = ElvaRo.RenderingDefinitions.ColorRD.Black;
            this.m_RealLabelBackground = ElvaRo.RenderingDefinitions.ColorRD.Black;
            this.m_ImgLabelForeground = ElvaRo.RenderingDefinitions.ColorRD.Yellow;
            this.m_RealLabelForeground = ElvaRo.RenderingDefinitions.ColorRD.Yellow;
            this.m_ImgBorderColor = ElvaRo.RenderingDefinitions.ColorRD.White;
            this.m_RealBorderColor = ElvaRo.RenderingDefinitions.ColorRD.White;
            // Each line style is created with this node as its owner and a dotted pattern, so the
            // Real and Img lines start as two separate instances.
            this.m_ImgLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            this.m_RealLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            this.m_bRealLabelDynamicColor = false;
            this.m_bImgLabelDynamicColor = false;

            this.m_bRealLabelVisible = true;
            this.m_bImgLabelVisible = true;
            this.m_bImgLineVisible = true;
            this.m_bRealLineVisible = true;
  
            // Must come after the field assignments above, because it reads the fields and makes
            // their values the current values of the dependency properties.
            InitFormattings();
        }

        /// <summary>
        /// SetCurrentValue changes the effective value without replacing a local value or binding.
        /// Where a field default differs from the registered default, the field wins:
        /// RealLabelDynamicColor is registered as true but ends up false here. The line style
        /// properties are registered with null, so setting the new instance raises their change
        /// callback, which stores the same instance back in the field and invalidates the chart.
        /// </summary>
        private void InitFormattings()
        {
            // ToPlatColor turns each stored ColorRD into the WPF Color that the property type
            // requires. A field holding ColorRD.Black therefore becomes the current
            // ImgLabelBackground value.
            SetCurrentValue(ImgLabelBackgroundProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_ImgLabelBackground));
            SetCurrentValue(RealLabelBackgroundProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_RealLabelBackground));

            SetCurrentValue(ImgLabelForegroundProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_ImgLabelForeground));
            SetCurrentValue(RealLabelForegroundProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_RealLabelForeground));

            SetCurrentValue(ImgBorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_ImgBorderColor));
            SetCurrentValue(RealBorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_RealBorderColor));

            // The property receives the same LineStyle object held in the field, so the field and
            // the property refer to one shared instance.
            SetCurrentValue(ImgLineStyleProperty, this.m_ImgLineStyle);
            SetCurrentValue(RealLineStyleProperty, this.m_RealLineStyle);

            SetCurrentValue(RealLabelDynamicColorProperty, this.m_bRealLabelDynamicColor);
            SetCurrentValue(ImgLabelDynamicColorProperty, this.m_bImgLabelDynamicColor);

            SetCurrentValue(RealLabelVisibleProperty, this.m_bRealLabelVisible);
            SetCurrentValue(ImgLabelVisibleProperty, this.m_bImgLabelVisible);
            SetCurrentValue(ImgLineVisibleProperty, this.m_bImgLineVisible);
            SetCurrentValue(RealLineVisibleProperty, this.m_bRealLineVisible);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// With disposing true, both line styles are disposed if present. The null checks allow a
        /// second call, which finds the fields already cleared and disposes nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_ImgLineStyle != null)
                {
                    this.m_ImgLineStyle.Dispose();
                }
                if (this.m_RealLineStyle != null)
                {
                    this.m_RealLineStyle.Dispose();
                }
            }
            // The fields are cleared whether or not disposing is true, so afterwards the node
            // holds no line style references through its fields. The dependency property values
            // are not cleared here.
            this.m_ImgLineStyle = null;
            this.m_RealLineStyle = null;

            // The base class is disposed last, after this class has released its own line styles.
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Runs after deserialization. It copies the field values into the dependency properties,
        /// so the getters, which read GetValue, return the values held in the fields rather than
        /// the registered defaults.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserializedMethod(StreamingContext context)
        {
            InitFormattings();
        }

        /// <summary>
        /// Always returns an empty string, so anything that shows this node through ToString
        /// displays no text.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Real label visible.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Real label visible. This is a dependency property.")]
        public bool RealLabelVisible
        {
            get
            {
                return (bool)GetValue(RealLabelVisibleProperty);
            }
            set
            {
                // SetValue sets a local value, which replaces any one-way binding on the property.
                // The change callback then brings the field up to date.
                SetValue(RealLabelVisibleProperty, value);
            }
        }
        /// <summary>
        /// WPF calls this when the effective value changes. It casts the sender to ConfigureSmith,
        /// passes the field by reference to UpdateValue with the new bool, and requests a redraw
        /// only when UpdateValue returns true.
        /// </summary>
        internal static void OnRealLabelVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (ConfigureSmith)d;

            if (ChartNode.UpdateValue<bool>(ref c.m_bRealLabelVisible, (bool)e.NewValue))
                c.InvalidateChart(0, null);

        }
        /// <summary>
        /// Registered with default true, the same value Initialize gives the field.
        /// </summary>
        public static readonly DependencyProperty RealLabelVisibleProperty = DependencyProperty.Register("RealLabelVisible", typeof(bool), typeof(ConfigureSmith), new PropertyMetadata(true, OnRealLabelVisiblePropertyChanged, null));

        /// <summary>
        /// ImgLabelVisible.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("ImgLabelVisible. This is a dependency property.")]
        public bool ImgLabelVisible
        {
            get
            {
                return (bool)GetValue(ImgLabelVisibleProperty);
            }
            set
            {
                SetValue(ImgLabelVisibleProperty, value);
            }
        }
        /// <summary>
        /// Same pattern as the Real label callback, applied to the Img label visibility field.
        /// </summary>
        internal static void OnImgLabelVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (ConfigureSmith)d;

            if (ChartNode.UpdateValue<bool>(ref c.m_bImgLabelVisible, (bool)e.NewValue))
                c.InvalidateChart(0, null);

        }
        /// <summary>
        /// Registered with default true, matching m_bImgLabelVisible after Initialize.
        /// </summary>
        public static readonly DependencyProperty ImgLabelVisibleProperty = DependencyProperty.Register("ImgLabelVisible", typeof(bool), typeof(ConfigureSmith), new PropertyMetadata(true, OnImgLabelVisiblePropertyChanged, null));

        /// <summary>
        /// RealLineVisible.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("RealLineVisible. This is a dependency property.")]
        public bool RealLineVisible
        {
            get
            {
                return (bool)GetValue(RealLineVisibleProperty);
            }
            set
            {
                SetValue(RealLineVisibleProperty, value);
            }
        }
        /// <summary>
        /// Stores the new visibility of the Real line in its field and invalidates the chart when
        /// UpdateValue returns true.
        /// </summary>
        internal static void OnRealLineVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (ConfigureSmith)d;

            if (ChartNode.UpdateValue<bool>(ref c.m_bRealLineVisible, (bool)e.NewValue))
                c.InvalidateChart(0, null);

        }
        /// <summary>
        /// Registered with default true, matching m_bRealLineVisible after Initialize.
        /// </summary>
        public static readonly DependencyProperty RealLineVisibleProperty = DependencyProperty.Register("RealLineVisible", typeof(bool), typeof(ConfigureSmith), new PropertyMetadata(true, OnRealLineVisiblePropertyChanged, null));

        /// <summary>
        /// ImgLineVisible.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("ImgLineVisible. This is a dependency property.")]
        public bool ImgLineVisible
        {
            get
            {
                return (bool)GetValue(ImgLineVisibleProperty);
            }
            set
            {
                SetValue(ImgLineVisibleProperty, value);
            }
        }
        /// <summary>
        /// Stores the new visibility of the Img line in its field and invalidates the chart when
        /// UpdateValue returns true.
        /// </summary>
        internal static void OnImgLineVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (ConfigureSmith)d;

            if (ChartNode.UpdateValue<bool>(ref c.m_bImgLineVisible, (bool)e.NewValue))
                c.InvalidateChart(0, null);

        }
        public static readonly DependencyProperty ImgLineVisibleProperty = DependencyProperty.Register("ImgLineVisible", typeof(bool), typeof(ConfigureSmith), new PropertyMetadata(true, OnImgLineVisiblePropertyChanged, null));

        /// <summary>
        /// RealLabelDynamicColor.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("RealLabelDynamicColor. This is a dependency property.")]
        public bool RealLabelDynamicColor
        {
            get
            {
                return (bool)GetValue(RealLabelDynamicColorProperty);
            }
            set
            {
                SetValue(RealLabelDynamicColorProperty, value);
            }
        }
        /// <summary>
        /// Stores the Real label dynamic-colour flag in its field and invalidates the chart when
        /// UpdateValue returns true.
        /// </summary>
        internal static void OnRealLabelDynamicColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (ConfigureSmith)d;

            if (ChartNode.UpdateValue<bool>(ref c.m_bRealLabelDynamicColor, (bool)e.NewValue))
                c.InvalidateChart(0, null);

        }
        /// <summary>
        /// The registered default is true, but the field starts false and InitFormattings makes
        /// false the current value, so each constructed instance reports false.
        /// </summary>
        public static readonly DependencyProperty RealLabelDynamicColorProperty = DependencyProperty.Register("RealLabelDynamicColor", typeof(bool), typeof(ConfigureSmith), new PropertyMetadata(true, OnRealLabelDynamicColorPropertyChanged, null));

        /// <summary>
        /// ImgLabelDynamicColor.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("ImgLabelDynamicColor. This is a dependency property.")]
        public bool ImgLabelDynamicColor
        {
            get
            {
                return (bool)GetValue(ImgLabelDynamicColorProperty);
            }
            set
            {
                // This setter uses SetCurrentValue instead of SetValue, so an assignment changes
                // the effective value but leaves an existing binding or local value in place.
                SetCurrentValue(ImgLabelDynamicColorProperty, value);
            }
        }
        internal static void OnImgLabelDynamicColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (ConfigureSmith)d;

            if (ChartNode.UpdateValue<bool>(ref c.m_bImgLabelDynamicColor, (bool)e.NewValue))
                c.InvalidateChart(0, null);

        }
        /// <summary>
        /// Registered with default false, the same value Initialize gives m_bImgLabelDynamicColor.
        /// </summary>
        public static readonly DependencyProperty ImgLabelDynamicColorProperty = DependencyProperty.Register("ImgLabelDynamicColor", typeof(bool), typeof(ConfigureSmith), new PropertyMetadata(false, OnImgLabelDynamicColorPropertyChanged, null));

        /// <summary>
        /// ImgLineStyle.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("ImgLineStyle. This is a dependency property.")]
        public LineStyle ImgLineStyle
        {
            get
            {
                return (LineStyle)GetValue(ImgLineStyleProperty);
            }
            set
            {
                SetValue(ImgLineStyleProperty, value);
            }
        }
        /// <summary>
        /// Compares the old and new values as object references. A different LineStyle instance
        /// replaces the field and triggers a redraw. Changes made inside the same instance do not
        /// pass through this callback. Assigning null also replaces the field, after which Dispose
        /// has nothing to dispose for this line.
        /// </summary>
        internal static void OnImgLineStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            var c = (ConfigureSmith)d;
            if (e.NewValue != e.OldValue)
            {
                c.m_ImgLineStyle = (LineStyle)e.NewValue;
                c.InvalidateChart(0, null);
            }
        }
        /// <summary>
        /// Registered with a null default. Each instance gets its own dotted LineStyle from
        /// InitFormattings.
        /// </summary>
        public static readonly DependencyProperty ImgLineStyleProperty = DependencyProperty.Register("ImgLineStyle", typeof(LineStyle), typeof(ConfigureSmith), new PropertyMetadata(null, OnImgLineStylePropertyChanged, null));

        /// <summary>
        /// RealLineStyle.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("ImgLineStyle. This is a dependency property.")]
        public LineStyle RealLineStyle
        {
            get
            {
                return (LineStyle)GetValue(RealLineStyleProperty);
            }
            set
            {
                SetValue(RealLineStyleProperty, value);
            }
        }
        /// <summary>
        /// Same reference check as the Img line style callback: a new instance, or null, becomes
        /// the field value and the chart is invalidated.
        /// </summary>
        internal static void OnRealLineStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (ConfigureSmith)d;
            if (e.NewValue != e.OldValue)
            {
                c.m_RealLineStyle = (LineStyle)e.NewValue;
                c.InvalidateChart(0, null);
            }

        }
        public static readonly DependencyProperty RealLineStyleProperty = DependencyProperty.Register("RealLineStyle", typeof(LineStyle), typeof(ConfigureSmith), new PropertyMetadata(null, OnRealLineStylePropertyChanged, null));

        /// <summary>
        /// ImgLabelBackground.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("ImgLabelBackground. This is a dependency property.")]
        public Color ImgLabelBackground
        {
            get
            {
                return (Color)GetValue(ImgLabelBackgroundProperty);
            }
            set
            {
                SetValue(ImgLabelBackgroundProperty, value);
            }
        }
        /// <summary>
        /// Returns early when the event's old and new values compare equal. Otherwise it converts
        /// the new WPF Color with ToColorRD into the field and requests a redraw.
        /// </summary>
        internal static void OnImgLabelBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            if (e.NewValue == e.OldValue) 
                return;

            var c = (ConfigureSmith)d;
            var n = (Color)e.NewValue;

            c.m_ImgLabelBackground = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(n);

            c.InvalidateChart(0, null);
        }
        /// <summary>
        /// Registered with default Colors.Black, matching the ColorRD.Black field default.
        /// </summary>
        public static readonly DependencyProperty ImgLabelBackgroundProperty = DependencyProperty.Register("ImgLabelBackground", typeof(Color), typeof(ConfigureSmith), new PropertyMetadata(Colors.Black, OnImgLabelBackgroundPropertyChanged, null));

        /// <summary>
        /// ImgLabelForeground.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("ImgLabelForeground. This is a dependency property.")]
        public Color ImgLabelForeground
        {
            get
            {
                return (Color)GetValue(ImgLabelForegroundProperty);
            }
            set
            {
                SetValue(ImgLabelForegroundProperty, value);
            }
        }
        /// <summary>
        /// Converts the new foreground Color to ColorRD for the Img label field and invalidates the
        /// chart.
        /// </summary>
        internal static void OnImgLabelForegroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            if (e.NewValue == e.OldValue)
                return;

            var c = (ConfigureSmith)d;
            var n = (Color)e.NewValue;

            c.m_ImgLabelForeground = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(n);

            c.InvalidateChart(0, null);
        }
        /// <summary>
        /// Registered with default Colors.Yellow, matching the ColorRD.Yellow field default.
        /// </summary>
        public static readonly DependencyProperty ImgLabelForegroundProperty = DependencyProperty.Register("ImgLabelForeground", typeof(Color), typeof(ConfigureSmith), new PropertyMetadata(Colors.Yellow, OnImgLabelForegroundPropertyChanged, null));

        /// <summary>
        /// RealLabelBackground.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("RealLabelBackground. This is a dependency property.")]
        public Color RealLabelBackground
        {
            get
            {
                return (Color)GetValue(RealLabelBackgroundProperty);
            }
            set
            {
                SetValue(RealLabelBackgroundProperty, value);
            }
        }
        internal static void OnRealLabelBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            if (e.NewValue == e.OldValue)
                return;

            var c = (ConfigureSmith)d;
            var n = (Color)e.NewValue;

            // This conversion uses an explicit cast from Color to ColorRD rather than the
            // ToColorRD helper that the other colour callbacks call.
            c.m_RealLabelBackground = (RenderingDefinitions.ColorRD)n;

            c.InvalidateChart(0, null);
        }
        public static readonly DependencyProperty RealLabelBackgroundProperty = DependencyProperty.Register("RealLabelBackground", typeof(Color), typeof(ConfigureSmith), new PropertyMetadata(Colors.Black, OnRealLabelBackgroundPropertyChanged, null));

        /// <summary>
        /// RealLabelForeground.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("RealLabelForeground. This is a dependency property.")]
        public Color RealLabelForegroundVisible
        {
            // The public property named RealLabelForegroundVisible reads and writes
            // RealLabelForegroundProperty, whose registered name is RealLabelForeground. Bindings
            // by property name and code that uses the CLR property therefore use different names
            // for the same value.
            get
            {
                return (Color)GetValue(RealLabelForegroundProperty);
            }
            set
            {
                SetValue(RealLabelForegroundProperty, value);
            }
        }
        /// <summary>
        /// Converts the new Real label foreground Color to ColorRD for the field and requests a
        /// redraw.
        /// </summary>
        internal static void OnRealLabelForegroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            if (e.NewValue == e.OldValue)
                return;

            var c = (ConfigureSmith)d;
            var n = (Color)e.NewValue;

            c.m_RealLabelForeground = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(n);

            c.InvalidateChart(0, null);
        }
        /// <summary>
        /// Registered with default Colors.Yellow, matching the ColorRD.Yellow field default.
        /// </summary>
        public static readonly DependencyProperty RealLabelForegroundProperty = DependencyProperty.Register("RealLabelForeground", typeof(Color), typeof(ConfigureSmith), new PropertyMetadata(Colors.Yellow, OnRealLabelForegroundPropertyChanged, null));

        /// <summary>
        /// RealBorderColor.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("RealBorderColor. This is a dependency property.")]
        public Color RealBorderColor
        {
            get
            {
                return (Color)GetValue(RealBorderColorProperty);
            }
            set
            {
                SetValue(RealBorderColorProperty, value);
            }
        }
        /// <summary>
        /// Converts the new Real border Color to ColorRD, stores it in the field and invalidates
        /// the chart.
        /// </summary>
        internal static void OnRealBorderColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            if (e.NewValue == e.OldValue)
                return;

            var c = (ConfigureSmith)d;
            var n = (Color)e.NewValue;

            c.m_RealBorderColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(n);

            c.InvalidateChart(0, null);
        }
        /// <summary>
        /// Registered with default Colors.White, matching the ColorRD.White field default.
        /// </summary>
        public static readonly DependencyProperty RealBorderColorProperty = DependencyProperty.Register("RealBorderColor", typeof(Color), typeof(ConfigureSmith), new PropertyMetadata(Colors.White, OnRealBorderColorPropertyChanged, null));

        /// <summary>
        /// ImgBorderColor.
        /// This is a dependency property.
        /// </summary>
        [DescriptionAttribute("ImgBorderColor. This is a dependency property.")]
        public Color ImgBorderColor
        {
            get
            {
                return (Color)GetValue(ImgBorderColorProperty);
            }
            set
            {
                SetValue(ImgBorderColorProperty, value);
            }
        }
        /// <summary>
        /// This callback has no equality check. Every call converts the new Color, overwrites
        /// m_ImgBorderColor and invalidates the chart.
        /// </summary>
        internal static void OnImgBorderColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (ConfigureSmith)d;
            var n = (Color)e.NewValue;

            c.m_ImgBorderColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(n);

            c.InvalidateChart(0, null);
        }
        /// <summary>
        /// Registered with default Colors.White, matching the ColorRD.White field default.
        /// </summary>
        public static readonly DependencyProperty ImgBorderColorProperty = DependencyProperty.Register("ImgBorderColor", typeof(Color), typeof(ConfigureSmith), new PropertyMetadata(Colors.White, OnImgBorderColorPropertyChanged, null));

    }
}
