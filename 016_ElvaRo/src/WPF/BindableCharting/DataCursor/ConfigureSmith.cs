/*
 * Holds the display settings for the real and imaginary labels and lines of a data cursor as WPF
 * dependency properties, and mirrors each one in an internal plain field. Each property's change
 * callback stores the new value in its field and calls InvalidateChart. For color properties the
 * callback first converts the Color to ColorRD. Construction runs the other way: Construct fills
 * the fields with defaults, then UpdateBindableProperties pushes them into the properties with
 * SetCurrentValue. The same push runs after deserialization, so the fields are the source the
 * properties are rebuilt from. Dispose releases the two LineStyle objects the node creates.
 */
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.BindableCharting.DataCursor
{
    /// <summary>
    /// Result table showing information about the closest data value.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Result table showing information about the closest data value.")]
    [Serializable]
    public class ConfigureSmith : ChartNode
    {
        /// <summary>
        /// Plain-field copies of the six boolean dependency properties below. Their change
        /// callbacks and Construct keep them in step, so other code in the assembly can read them
        /// without calling GetValue.
        /// </summary>
        internal bool m_bRealLabelVisible;
        internal bool m_bImgLabelVisible;
        internal bool m_bRealLineVisible;
        internal bool m_bImgLineVisible;
        internal bool m_bRealLabelUseSeriesColor;
        internal bool m_bImgLabelUseSeriesColor;
        #region Public properties


        #region RealLabelVisible
        /// <summary>
        /// Real label visible. This is a dependency property.
        /// </summary>
        [Description("Real label visible. This is a dependency property.")]
        public bool RealLabelVisible
        {
            get { return (bool)GetValue(RealLabelVisibleProperty); }
            set { SetValue(RealLabelVisibleProperty, value); }
        }
        /// <summary>
        /// Registered with default true, the same value Construct gives m_bRealLabelVisible, so the
        /// push in UpdateBindableProperties leaves the effective value at true.
        /// </summary>
        public static readonly DependencyProperty RealLabelVisibleProperty =
            RegisterDependencyProperty<bool, ConfigureSmith>(nameof(RealLabelVisible),
                                  true, RealLabelVisibleChanged);

        /// <summary>
        /// Runs after the effective value changes, whether through SetValue, SetCurrentValue or a
        /// binding. The field is passed by ref to UpdateValue together with the new value, and the
        /// chart is invalidated only when UpdateValue returns true. The other boolean callbacks
        /// follow the same pattern.
        /// </summary>
        internal static void RealLabelVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith self = (ConfigureSmith)d;
            if(UpdateValue(ref self.m_bRealLabelVisible, (bool)e.NewValue))
                self.InvalidateChart();
        }
        #endregion

        #region ImgLabelVisible
        /// <summary>
        /// ImgLabelVisible. This is a dependency property.
        /// </summary>
        [Description("ImgLabelVisible. This is a dependency property.")]
        public bool ImgLabelVisible
        {
            get { return (bool)GetValue(ImgLabelVisibleProperty); }
            set { SetValue(ImgLabelVisibleProperty, value); }
        }

        /// <summary>
        /// Default true, matching the value Construct assigns to m_bImgLabelVisible.
        /// </summary>
        public static readonly DependencyProperty ImgLabelVisibleProperty =
            RegisterDependencyProperty<bool, ConfigureSmith>(nameof(ImgLabelVisible),
                                 true, ImgLabelVisibleChanged);

        internal static void ImgLabelVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith self = (ConfigureSmith)d;
            if(UpdateValue(ref self.m_bImgLabelVisible, (bool)e.NewValue))
                self.InvalidateChart();
        }
        #endregion

        #region RealLineVisible
        /// <summary>
        /// RealLineVisible. This is a dependency property.
        /// </summary>
        [Description("RealLineVisible. This is a dependency property.")]
        public bool RealLineVisible
        {
            get { return (bool)GetValue(RealLineVisibleProperty); }
            set { SetValue(RealLineVisibleProperty, value); }
        }

        /// <summary>
        /// Default true, matching m_bRealLineVisible as set in Construct.
        /// </summary>
        public static readonly DependencyProperty RealLineVisibleProperty =
            RegisterDependencyProperty<bool, ConfigureSmith>(nameof(RealLineVisible),
                                 true, RealLineVisibleChanged);

        internal static void RealLineVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith self = (ConfigureSmith)d;
            if (UpdateValue(ref self.m_bRealLineVisible, (bool)e.NewValue))
                self.InvalidateChart();
        }
        #endregion

        #region ImgLineVisible
        /// <summary>
        /// ImgLineVisible. This is a dependency property.
        /// </summary>
        [Description("ImgLineVisible. This is a dependency property.")]
        public bool ImgLineVisible
        {
            get { return (bool)GetValue(ImgLineVisibleProperty); }
            set { SetValue(ImgLineVisibleProperty, value); }
        }

        /// <summary>
        /// Default true, matching m_bImgLineVisible as set in Construct.
        /// </summary>
        public static readonly DependencyProperty ImgLineVisibleProperty =
            RegisterDependencyProperty<bool, ConfigureSmith>(nameof(ImgLineVisible),
                                true, ImgLineVisibleChanged);

        internal static void ImgLineVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith self = (ConfigureSmith)d;
            if (UpdateValue(ref self.m_bImgLineVisible, (bool)e.NewValue))
                self.InvalidateChart();
        }
        #endregion

        #region RealLabelUseSeriesColor
        /// <summary>
        /// RealLabelUseSeriesColor. This is a dependency property.
        /// </summary>
        [Description("RealLabelUseSeriesColor. This is a dependency property.")]
        public bool RealLabelUseSeriesColor
        {
            get { return (bool)GetValue(RealLabelUseSeriesColorProperty); }
            set { SetValue(RealLabelUseSeriesColorProperty, value); }
        }
        /// <summary>
        /// Default true, matching m_bRealLabelUseSeriesColor as set in Construct.
        /// </summary>
        public static readonly DependencyProperty RealLabelUseSeriesColorProperty =
            RegisterDependencyProperty<bool, ConfigureSmith>(nameof(RealLabelUseSeriesColor),
                                 true, RealLabelUseSeriesColorChanged);

        internal static void RealLabelUseSeriesColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith self = (ConfigureSmith)d;
            if (UpdateValue(ref self.m_bRealLabelUseSeriesColor, (bool)e.NewValue))
                self.InvalidateChart();
        }
        #endregion

        #region ImgLabelUseSeriesColor
        /// <summary>
        /// ImgLabelUseSeriesColor. This is a dependency property.
        /// </summary>
        [Description("ImgLabelUseSeriesColor. This is a dependency property.")]
        public bool ImgLabelUseSeriesColor
        {
            get { return (bool)GetValue(ImgLabelUseSeriesColorProperty); }
            // This setter uses SetCurrentValue where the other setters use SetValue. Assigning
            // this property therefore changes its effective value but keeps a binding set on it,
            // while SetValue on the others replaces a local binding.
            set { SetCurrentValue(ImgLabelUseSeriesColorProperty, value); }
        }

        /// <summary>
        /// The registered default is false, but Construct sets m_bImgLabelUseSeriesColor to true
        /// and UpdateBindableProperties pushes it. A new instance therefore reads true, and this
        /// false-to-true change makes ImgLabelUseSeriesColorChanged run during construction.
        /// </summary>
        public static readonly DependencyProperty ImgLabelUseSeriesColorProperty =
            RegisterDependencyProperty<bool, ConfigureSmith>(nameof(ImgLabelUseSeriesColor),
                                 false, ImgLabelUseSeriesColorChanged);

        internal static void ImgLabelUseSeriesColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith self = (ConfigureSmith)d;
            if (UpdateValue(ref self.m_bImgLabelUseSeriesColor, (bool)e.NewValue))
                self.InvalidateChart();
        }
        #endregion

        #region ImgLineStyle
        /// <summary>
        /// ImgLineStyle. This is a dependency property.
        /// </summary>
        [Description("ImgLineStyle. This is a dependency property.")]
        public LineStyle ImgLineStyle
        {
            get { return (LineStyle)GetValue(ImgLineStyleProperty); }
            set { SetValue(ImgLineStyleProperty, value); }
        }
        /// <summary>
        /// The registered default is null. Construct replaces it with a dotted LineStyle owned by
        /// this node, so null shows only until the constructor's push has run.
        /// </summary>
        public static readonly DependencyProperty ImgLineStyleProperty =
            RegisterDependencyProperty<LineStyle, ConfigureSmith>(nameof(ImgLineStyle),
                                 null, ImgLineStyleChanged);

        internal LineStyle m_ImgLineStyle;
        internal static void ImgLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith self = (ConfigureSmith)d;
            // Old and new values are compared with the object != operator, that is, by reference.
            // Assigning another LineStyle instance always updates m_ImgLineStyle and redraws,
            // while edits made inside the current instance do not pass through this callback.
            if (e.NewValue != e.OldValue)
            {
                // During construction this receives the very instance Construct created, so the
                // field is reassigned to the object it already holds.
                self.m_ImgLineStyle = (LineStyle)e.NewValue;
                self.InvalidateChart();
            }
        }

        #endregion

        #region RealLineStyle
        /// <summary>
        /// RealLineStyle. This is a dependency property.
        /// </summary>
        [Description("ImgLineStyle. This is a dependency property.")]
        public LineStyle RealLineStyle
        {
            get { return (LineStyle)GetValue(RealLineStyleProperty); }
            set { SetValue(RealLineStyleProperty, value); }
        }
        /// <summary>
        /// Like ImgLineStyle, the null default is replaced during construction by a dotted
        /// LineStyle owned by this node.
        /// </summary>
        public static readonly DependencyProperty RealLineStyleProperty =
            RegisterDependencyProperty<LineStyle, ConfigureSmith>(nameof(RealLineStyle),
                                 null, RealLineStyleChanged);

        internal LineStyle m_RealLineStyle;
        internal static void RealLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith self = (ConfigureSmith)d;
            // Reference comparison, as in ImgLineStyleChanged: only a different LineStyle instance
            // updates m_RealLineStyle and invalidates the chart.
            if (e.NewValue != e.OldValue)
            {
                self.m_RealLineStyle = (LineStyle)e.NewValue;
                self.InvalidateChart();
            }
        }

        #endregion

        /// <summary>
        /// ColorRD form of ImgLabelBackground, the color type from ElvaRo.RenderingDefinitions. It
        /// is written by the change callback and by Construct.
        /// </summary>
        internal ColorRD m_ImgLabelBackground;
        #region ImgLabelBackground
        /// <summary>
        /// ImgLabelBackground. This is a dependency property.
        /// </summary>
        [Description("ImgLabelBackground. This is a dependency property.")]
        public System.Windows.Media.Color ImgLabelBackground
        {
            get { return (System.Windows.Media.Color)GetValue(ImgLabelBackgroundProperty); }
            set { SetValue(ImgLabelBackgroundProperty, value); }
        }
        /// <summary>
        /// Default Black, the same color Construct stores in m_ImgLabelBackground.
        /// </summary>
        public static readonly DependencyProperty ImgLabelBackgroundProperty =
            RegisterDependencyProperty<System.Windows.Media.Color, ConfigureSmith>(nameof(ImgLabelBackground),
                                 System.Windows.Media.Colors.Black, ImgLabelBackgroundChanged);

        internal static void ImgLabelBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // NewValue and OldValue are boxed Color values, so == here compares object references
            // rather than the color channels.
            if (e.NewValue == e.OldValue)
                return;

            ConfigureSmith self = (ConfigureSmith)d;
            // ToColorRD converts the WPF Color into the ColorRD kept in the field before the chart
            // is invalidated.
            self.m_ImgLabelBackground = ((System.Windows.Media.Color)e.NewValue).ToColorRD();
            self.InvalidateChart();
        }
        #endregion

        internal ColorRD m_ImgLabelForeground;
        #region ImgLabelForeground
        /// <summary>
        /// ImgLabelForeground. This is a dependency property.
        /// </summary>
        [Description("ImgLabelForeground. This is a dependency property.")]
        public System.Windows.Media.Color ImgLabelForeground
        {
            get { return (System.Windows.Media.Color)GetValue(ImgLabelForegroundProperty); }
            set { SetValue(ImgLabelForegroundProperty, value); }
        }
        /// <summary>
        /// Default Yellow, matching m_ImgLabelForeground as set in Construct.
        /// </summary>
        public static readonly DependencyProperty ImgLabelForegroundProperty =
            RegisterDependencyProperty<System.Windows.Media.Color, ConfigureSmith>(nameof(ImgLabelForeground),
                                System.Windows.Media.Colors.Yellow, ImgLabelForegroundChanged);

        internal static void ImgLabelForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            ConfigureSmith self = (ConfigureSmith)d;
            self.m_ImgLabelForeground = ((System.Windows.Media.Color)e.NewValue).ToColorRD();
            self.InvalidateChart();
        }
        #endregion

        internal ColorRD m_RealLabelBackground;
        #region RealLabelBackground
        /// <summary>
        /// RealLabelBackground. This is a dependency property.
        /// </summary>
        [Description("RealLabelBackground. This is a dependency property.")]
        public System.Windows.Media.Color RealLabelBackground
        {
            get { return (System.Windows.Media.Color)GetValue(RealLabelBackgroundProperty); }
            set { SetValue(RealLabelBackgroundProperty, value); }
        }
        /// <summary>
        /// Default Black, matching m_RealLabelBackground as set in Construct.
        /// </summary>
        public static readonly DependencyProperty RealLabelBackgroundProperty =
            RegisterDependencyProperty<System.Windows.Media.Color, ConfigureSmith>(nameof(RealLabelBackground),
                                 System.Windows.Media.Colors.Black, RealLabelBackgroundChanged);

        internal static void RealLabelBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            ConfigureSmith self = (ConfigureSmith)d;
            // Converts with an explicit (ColorRD) cast instead of ToColorRD, so it depends on a
            // conversion operator from Color to ColorRD.
            self.m_RealLabelBackground = (ColorRD)(System.Windows.Media.Color)e.NewValue;
            self.InvalidateChart();
        }
        #endregion

        internal ColorRD m_RealLabelForeground;
        #region RealLabelForeground
        /// <summary>
        /// RealLabelForeground. This is a dependency property.
        /// </summary>
        [Description("RealLabelForeground. This is a dependency property.")]
        public System.Windows.Media.Color RealLabelForegroundVisible
        {
            // The getter and setter use RealLabelForegroundProperty, which is registered under the
            // string RealLabelForeground rather than this CLR property's name.
            get { return (System.Windows.Media.Color)GetValue(RealLabelForegroundProperty); }
            set { SetValue(RealLabelForegroundProperty, value); }
        }
        /// <summary>
        /// Default Yellow, matching m_RealLabelForeground as set in Construct.
        /// </summary>
        public static readonly DependencyProperty RealLabelForegroundProperty =
            RegisterDependencyProperty<System.Windows.Media.Color, ConfigureSmith>("RealLabelForeground",
                                 System.Windows.Media.Colors.Yellow, RealLabelForegroundChanged);

        internal static void RealLabelForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            ConfigureSmith self = (ConfigureSmith)d;
            self.m_RealLabelForeground = ((System.Windows.Media.Color)e.NewValue).ToColorRD();
            self.InvalidateChart();
        }
        #endregion

        internal ColorRD m_RealLabelBorderColor;
        #region RealLabelBorderColor
        /// <summary>
        /// RealLabelBorderColor. This is a dependency property.
        /// </summary>
        [Description("RealLabelBorderColor. This is a dependency property.")]
        public System.Windows.Media.Color RealLabelBorderColor
        {
            get { return (System.Windows.Media.Color)GetValue(RealLabelBorderColorProperty); }
            set { SetValue(RealLabelBorderColorProperty, value); }
        }
        /// <summary>
        /// Default White, matching m_RealLabelBorderColor as set in Construct.
        /// </summary>
        public static readonly DependencyProperty RealLabelBorderColorProperty =
            RegisterDependencyProperty<System.Windows.Media.Color, ConfigureSmith>(nameof(RealLabelBorderColor),
                                 System.Windows.Media.Colors.White, RealLabelBorderColorChanged);

        internal static void RealLabelBorderColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            ConfigureSmith self = (ConfigureSmith)d;
            self.m_RealLabelBorderColor = ((System.Windows.Media.Color)e.NewValue).ToColorRD();
            self.InvalidateChart();
        }
        #endregion

        internal ColorRD m_ImgLabelBorderColor;
        #region ImgLabelBorderColor
        /// <summary>
        /// ImgLabelBorderColor. This is a dependency property.
        /// </summary>
        [Description("ImgLabelBorderColor. This is a dependency property.")]
        public System.Windows.Media.Color ImgLabelBorderColor
        {
            get { return (System.Windows.Media.Color)GetValue(ImgLabelBorderColorProperty); }
            set { SetValue(ImgLabelBorderColorProperty, value); }
        }
        /// <summary>
        /// Default White, matching m_ImgLabelBorderColor as set in Construct.
        /// </summary>
        public static readonly DependencyProperty ImgLabelBorderColorProperty =
            RegisterDependencyProperty<System.Windows.Media.Color, ConfigureSmith>(nameof(ImgLabelBorderColor),
                                 System.Windows.Media.Colors.White, ImgLabelBorderColorChanged);

        /// <summary>
        /// Unlike the other color callbacks there is no early return, so every notified change
        /// converts the color and invalidates the chart.
        /// </summary>
        internal static void ImgLabelBorderColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith self = (ConfigureSmith)d;
            self.m_ImgLabelBorderColor = ((System.Windows.Media.Color)e.NewValue).ToColorRD();
            self.InvalidateChart();
        }
        #endregion
        #endregion
        /// <summary>
        /// Passes a null owner to the main constructor.
        /// </summary>
        public ConfigureSmith() : this(null) { }
        /// <summary>
        /// Construct runs only after the ChartNode base constructor has taken the owner. It creates
        /// LineStyle objects owned by this node and triggers change callbacks that call
        /// InvalidateChart on it.
        /// </summary>
        public ConfigureSmith(IChartNode owner) : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Sets every backing field first and calls UpdateBindableProperties last. The properties
        /// then hold these values, and any callback fired during that push stores the pushed value
        /// back into its field.
        /// </summary>
        void Construct()
        {
            m_ImgLabelBackground = ColorRD.Black;
            m_RealLabelBackground = ColorRD.Black;
            m_ImgLabelForeground = ColorRD.Yellow;
            m_RealLabelForeground = ColorRD.Yellow;

            m_ImgLabelBorderColor = ColorRD.White;
            m_RealLabelBorderColor = ColorRD.White;

            // Both line styles are created with this node as owner and start with the dotted
            // pattern. These same objects, not copies, become the values of ImgLineStyle and
            // RealLineStyle.
            m_ImgLineStyle = new LineStyle(this);
            m_RealLineStyle = new LineStyle(this);

            m_ImgLineStyle.Pattern = LinePattern.Dot;
            m_RealLineStyle.Pattern = LinePattern.Dot;

            m_bRealLabelUseSeriesColor = true;
            m_bImgLabelUseSeriesColor = true;

            m_bRealLabelVisible = true;
            m_bImgLabelVisible = true;
            m_bImgLineVisible = true;
            m_bRealLineVisible = true;
            // Without this push the dependency properties would keep their registered defaults.
            // For ImgLabelUseSeriesColor that would leave false while the field holds true, and
            // the line styles would stay null.
            UpdateBindableProperties();
        }

        /// <summary>
        /// Set bindable property to created default or deserialized property.
        /// </summary>
        void UpdateBindableProperties()
        {
            // ToPlatColor converts each cached ColorRD back into the WPF Color type these
            // properties are registered with.
            SetCurrentValue(ImgLabelBackgroundProperty, m_ImgLabelBackground.ToPlatColor());
            SetCurrentValue(RealLabelBackgroundProperty, m_RealLabelBackground.ToPlatColor());
            SetCurrentValue(ImgLabelForegroundProperty, m_ImgLabelForeground.ToPlatColor());
            SetCurrentValue(RealLabelForegroundProperty, m_RealLabelForeground.ToPlatColor());
            SetCurrentValue(ImgLabelBorderColorProperty, m_ImgLabelBorderColor.ToPlatColor());
            SetCurrentValue(RealLabelBorderColorProperty, m_RealLabelBorderColor.ToPlatColor());

            // Stores the LineStyle references held in the fields, so the properties and fields
            // point at the same objects.
            SetCurrentValue(ImgLineStyleProperty, m_ImgLineStyle);
            SetCurrentValue(RealLineStyleProperty, m_RealLineStyle);
            SetCurrentValue(RealLabelUseSeriesColorProperty, m_bRealLabelUseSeriesColor);
            SetCurrentValue(ImgLabelUseSeriesColorProperty, m_bImgLabelUseSeriesColor);
            SetCurrentValue(RealLabelVisibleProperty, m_bRealLabelVisible);
            SetCurrentValue(ImgLabelVisibleProperty, m_bImgLabelVisible);
            SetCurrentValue(ImgLineVisibleProperty, m_bImgLineVisible);
            SetCurrentValue(RealLineVisibleProperty, m_bRealLineVisible);
        }

        internal void FreeDrawData(FreeDrawDataReason reason)
        {
        }

        /// <summary>
        /// The line styles are disposed only on the disposing path, but both references are cleared
        /// on either path before the base ChartNode cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null checks matter on a second call: the first call sets both fields to
                // null, so a repeated Dispose skips them.
                if (m_ImgLineStyle != null)
                    m_ImgLineStyle.Dispose();

                if (m_RealLineStyle != null)
                    m_RealLineStyle.Dispose();
            }

            m_ImgLineStyle = null;
            m_RealLineStyle = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// The OnDeserialized attribute makes the serializer call this after the object is
        /// restored. It pushes the deserialized m_ fields into the dependency properties, so
        /// GetValue and bindings show the stored settings rather than the registered defaults.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            UpdateBindableProperties();
        }

        /// <summary>
        /// Returns an empty string instead of the type name that object.ToString gives, so anything
        /// showing this node as text shows nothing.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
}
