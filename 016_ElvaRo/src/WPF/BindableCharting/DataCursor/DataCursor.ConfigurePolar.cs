/*
 * Holds the polar-chart settings of the data cursor: visibility, series-color use, line styles and
 * label colors for the angle and amplitude readouts. Each setting exists twice, as a WPF
 * dependency property for binding and as an internal field. The property's change callback copies
 * each new value into that field and then calls InvalidateChart. Construction first fills the
 * fields with defaults and then pushes them into the dependency properties through
 * UpdateBindableProperties, and deserialization repeats that push. Colors are WPF Color on the
 * property side and ColorRD on the field side, converted by ToPlatColor and ToColorRD. Dispose
 * releases whichever LineStyle objects the two line-style fields hold.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System.Xml.Schema;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting.DataCursor
{
    /// <summary>
    /// Data Cursor bindable configure polar object.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Result table showing information about the closest data value.")]
    public class ConfigurePolar : ChartNode
    {
        #region Bindable Data

        #region dependency properties

        /// <summary>
        /// Each registration passes the property name, a default and the static callback that
        /// copies new values into the matching m_ field. Construct pushes its own values into all
        /// of these through SetCurrentValue, so the values set in Construct are the ones an
        /// instance starts with.
        /// </summary>
        public static readonly DependencyProperty AngleLabelVisibleProperty = ChartNode.RegisterDependencyProperty<bool, ConfigurePolar>("AngleLabelVisible", true, AngleLabelVisibleChanged, null, null);
        public static readonly DependencyProperty AmplitudeLabelVisibleProperty = ChartNode.RegisterDependencyProperty<bool, ConfigurePolar>("AmplitudeLabelVisible", true, AmplitudeLabelVisibleChanged, null, null);
        public static readonly DependencyProperty AngleLineVisibleProperty = ChartNode.RegisterDependencyProperty<bool, ConfigurePolar>("AngleLineVisible", true, AngleLineVisibleChanged, null, null);
        public static readonly DependencyProperty AmplitudeLineVisibleProperty = ChartNode.RegisterDependencyProperty<bool, ConfigurePolar>("AmplitudeLineVisible", true, AmplitudeLineVisibleChanged, null, null);
        public static readonly DependencyProperty AngleLabelUseSeriesColorProperty = ChartNode.RegisterDependencyProperty<bool, ConfigurePolar>("AngleLabelUseSeriesColor", true, AngleLabelUseSeriesColorChanged, null, null);
        /// <summary>
        /// Registered with false, but Construct sets m_bAmplitudeLabelUseSeriesColor to true and
        /// pushes it, so a freshly constructed instance reads true here.
        /// </summary>
        public static readonly DependencyProperty AmplitudeLabelUseSeriesColorProperty = ChartNode.RegisterDependencyProperty<bool, ConfigurePolar>("AmplitudeLabelUseSeriesColor", false, AmplitudeLabelUseSeriesColorChanged, null, null);
        /// <summary>
        /// The LineStyle defaults are null. Each constructed instance receives its own new dotted
        /// LineStyle from Construct, so two instances do not start out sharing one style object.
        /// </summary>
        public static readonly DependencyProperty AmplitudeLineStyleProperty = ChartNode.RegisterDependencyProperty<LineStyle, ConfigurePolar>("AmplitudeLineStyle", null, AmplitudeLineStyleChanged, null, null);
        public static readonly DependencyProperty AngleLineStyleProperty = ChartNode.RegisterDependencyProperty<LineStyle, ConfigurePolar>("AngleLineStyle", null, AngleLineStyleChanged, null, null);
        /// <summary>
        /// These Color defaults match the ColorRD values that Construct assigns: black background,
        /// yellow foreground and white border for both labels.
        /// </summary>
        public static readonly DependencyProperty AmplitudeLabelBackgroundProperty = ChartNode.RegisterDependencyProperty<Color, ConfigurePolar>("AmplitudeLabelBackground", Colors.Black, AmplitudeLabelBackgroundChanged, null, null);
        public static readonly DependencyProperty AmplitudeLabelForegroundProperty = ChartNode.RegisterDependencyProperty<Color, ConfigurePolar>("AmplitudeLabelForeground", Colors.Yellow, AmplitudeLabelForegroundChanged, null, null);
        public static readonly DependencyProperty AngleLabelBackgroundProperty = ChartNode.RegisterDependencyProperty<Color, ConfigurePolar>("AngleLabelBackground", Colors.Black, AngleLabelBackgroundChanged, null, null);
        public static readonly DependencyProperty AngleLabelForegroundProperty = ChartNode.RegisterDependencyProperty<Color, ConfigurePolar>("AngleLabelForeground", Colors.Yellow, AngleLabelForegroundChanged, null, null);
        public static readonly DependencyProperty AngleLabelBorderColorProperty = ChartNode.RegisterDependencyProperty<Color, ConfigurePolar>("AngleLabelBorderColor", Colors.White, AngleBorderColorChanged, null, null);
        public static readonly DependencyProperty AmplitudeLabelBorderColorProperty = ChartNode.RegisterDependencyProperty<Color, ConfigurePolar>("AmplitudeLabelBorderColor", Colors.White, AmplitudeLabelBorderColorChanged, null, null);
        #endregion

        #region private values
        
        /// <summary>
        /// Like the other wrappers, this reads and writes only the dependency property. The field
        /// m_bAngleLabelVisible follows through AngleLabelVisibleChanged, so code reading the field
        /// sees the change only after WPF has run the callback.
        /// </summary>
        [Description("Angle label visible. This is a dependency property.")]
        public bool AngleLabelVisible
        {
            get { return (bool)GetValue(AngleLabelVisibleProperty); }
            set { SetValue(AngleLabelVisibleProperty, value); }
        }
        
        /// <summary>
        /// WPF calls this when the effective value of AngleLabelVisible changes. UpdateValue
        /// receives the field by reference, and the chart is invalidated only when it returns true.
        /// </summary>
        internal static void AngleLabelVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar owner = (ConfigurePolar)d;
            if (UpdateValue(ref owner.m_bAngleLabelVisible, (bool)e.NewValue))
            {
                owner.InvalidateChart();
            }
        }

        [Description("AmplitudeLabelVisible. This is a dependency property.")]
        public bool AmplitudeLabelVisible
        {
            get { return (bool)GetValue(AmplitudeLabelVisibleProperty); }
            set { SetValue(AmplitudeLabelVisibleProperty, value); }
        }
        
        /// <summary>
        /// Same pattern for the amplitude label: the field is passed by reference to UpdateValue,
        /// and a redraw is requested only on a true result.
        /// </summary>
        internal static void AmplitudeLabelVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar owner = (ConfigurePolar)d;
            if (UpdateValue(ref owner.m_bAmplitudeLabelVisible, (bool)e.NewValue))
            {
                owner.InvalidateChart();
            }
        }

        [Description("AngleLineVisible. This is a dependency property.")]
        public bool AngleLineVisible
        {
            get { return (bool)GetValue(AngleLineVisibleProperty); }
            set { SetValue(AngleLineVisibleProperty, value); }
        }
        
        /// <summary>
        /// Keeps m_bAngleLineVisible in step with AngleLineVisible and invalidates the chart only
        /// when UpdateValue returns true.
        /// </summary>
        internal static void AngleLineVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar owner = (ConfigurePolar)d;
            if (UpdateValue(ref owner.m_bAngleLineVisible, (bool)e.NewValue))
            {
                owner.InvalidateChart();
            }
        }

        [Description("AmplitudeLineVisible. This is a dependency property.")]
        public bool AmplitudeLineVisible
        {
            get { return (bool)GetValue(AmplitudeLineVisibleProperty); }
            set { SetValue(AmplitudeLineVisibleProperty, value); }
        }
        
        /// <summary>
        /// Keeps m_bAmplitudeLineVisible in step with AmplitudeLineVisible, with the same
        /// conditional redraw.
        /// </summary>
        internal static void AmplitudeLineVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar owner = (ConfigurePolar)d;
            if (UpdateValue(ref owner.m_bAmplitudeLineVisible, (bool)e.NewValue))
            {
                owner.InvalidateChart();
            }
        }

        [Description("AngleLabelUseSeriesColor. This is a dependency property.")]
        public bool AngleLabelUseSeriesColor
        {
            get { return (bool)GetValue(AngleLabelUseSeriesColorProperty); }
            set { SetValue(AngleLabelUseSeriesColorProperty, value); }
        }
        
        /// <summary>
        /// Keeps m_bAngleLabelUseSeriesColor in step with its dependency property, invalidating
        /// only on a true result from UpdateValue.
        /// </summary>
        internal static void AngleLabelUseSeriesColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar owner = (ConfigurePolar)d;
            if (UpdateValue(ref owner.m_bAngleLabelUseSeriesColor, (bool)e.NewValue))
            {
                owner.InvalidateChart();
            }
        }

        [Description("AmplitudeLabelUseSeriesColor. This is a dependency property.")]
        public bool AmplitudeLabelUseSeriesColor
        {
            get { return (bool)GetValue(AmplitudeLabelUseSeriesColorProperty); }
            // Unlike the other setters, this one uses SetCurrentValue, which changes the effective
            // value while leaving an existing binding or value source in place instead of
            // replacing it.
            set { SetCurrentValue(AmplitudeLabelUseSeriesColorProperty, value); }
        }
        
        /// <summary>
        /// Mirrors AmplitudeLabelUseSeriesColor into m_bAmplitudeLabelUseSeriesColor and redraws
        /// only when UpdateValue returns true.
        /// </summary>
        internal static void AmplitudeLabelUseSeriesColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar owner = (ConfigurePolar)d;
            if (UpdateValue(ref owner.m_bAmplitudeLabelUseSeriesColor, (bool)e.NewValue))
            {
                owner.InvalidateChart();
            }
        }

        [Description("AmplitudeLineStyle. This is a dependency property.")]
        public LineStyle AmplitudeLineStyle
        {
            get { return (LineStyle)GetValue(AmplitudeLineStyleProperty); }
            set { SetValue(AmplitudeLineStyleProperty, value); }
        }
        
        /// <summary>
        /// NewValue and OldValue are boxed as object, so != compares references. A different
        /// LineStyle instance with identical settings is still stored and triggers a redraw.
        /// Changes made inside the same LineStyle instance do not change the property value and so
        /// never reach this callback.
        /// </summary>
        internal static void AmplitudeLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar owner = (ConfigurePolar)d;
            if (e.NewValue != e.OldValue)
            {
                owner.m_AmplitudeLineStyle = (LineStyle)e.NewValue;
                owner.InvalidateChart();
            }
        }

        [Description("AmplitudeLineStyle. This is a dependency property.")]
        public LineStyle AngleLineStyle
        {
            get { return (LineStyle)GetValue(AngleLineStyleProperty); }
            set { SetValue(AngleLineStyleProperty, value); }
        }
        
        /// <summary>
        /// Same reference test and field update as AmplitudeLineStyleChanged, applied to the angle
        /// line and m_AngleLineStyle.
        /// </summary>
        internal static void AngleLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar owner = (ConfigurePolar)d;
            if (e.NewValue != e.OldValue)
            {
                owner.m_AngleLineStyle =(LineStyle)e.NewValue;
                owner.InvalidateChart();
            }
        }

        [Description("AmplitudeLabelBackground. This is a dependency property.")]
        public Color AmplitudeLabelBackground
        {
            get { return (Color)GetValue(AmplitudeLabelBackgroundProperty); }
            set { SetValue(AmplitudeLabelBackgroundProperty, value); }
        }
        
        /// <summary>
        /// The incoming WPF Color is converted to ColorRD before storing, because the field side
        /// holds rendering-definition colors. For example, setting Colors.Red stores
        /// Colors.Red.ToColorRD() in m_AmplitudeLabelBackground and then invalidates the chart.
        /// </summary>
        internal static void AmplitudeLabelBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            ConfigurePolar owner = (ConfigurePolar)d;
            Color value = (Color)e.NewValue;
            owner.m_AmplitudeLabelBackground = value.ToColorRD();
            owner.InvalidateChart();
        }

        [Description("AmplitudeLabelForeground. This is a dependency property.")]
        public Color AmplitudeLabelForeground
        {
            get { return (Color)GetValue(AmplitudeLabelForegroundProperty); }
            set { SetValue(AmplitudeLabelForegroundProperty, value); }
        }
        
        /// <summary>
        /// Converts the new foreground Color with ToColorRD into m_AmplitudeLabelForeground, then
        /// requests a redraw.
        /// </summary>
        internal static void AmplitudeLabelForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            ConfigurePolar owner = (ConfigurePolar)d;
            Color value = (Color)e.NewValue;
            owner.m_AmplitudeLabelForeground = value.ToColorRD();
            owner.InvalidateChart();
        }

        [Description("AngleLabelBackground. This is a dependency property.")]
        public Color AngleLabelBackground
        {
            get { return (Color)GetValue(AngleLabelBackgroundProperty); }
            set { SetValue(AngleLabelBackgroundProperty, value); }
        }
        
        internal static void AngleLabelBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            ConfigurePolar owner = (ConfigurePolar)d;
            // Uses the explicit (ColorRD) conversion rather than ToColorRD. The cast to Color must
            // come first because e.NewValue arrives boxed as object.
            owner.m_AngleLabelBackground = (ColorRD)(Color)e.NewValue;
            owner.InvalidateChart();
        }

        /// <summary>
        /// The CLR property is named AngleLabelForegroundVisible, yet it reads and writes
        /// AngleLabelForegroundProperty, the angle label's foreground Color.
        /// </summary>
        [Description("AngleLabelForeground. This is a dependency property.")]
        public Color AngleLabelForegroundVisible
        {
            get { return (Color)GetValue(AngleLabelForegroundProperty); }
            set { SetValue(AngleLabelForegroundProperty, value); }
        }
        
        /// <summary>
        /// Converts the new angle-label foreground Color with ToColorRD into m_AngleLabelForeground
        /// and invalidates the chart.
        /// </summary>
        internal static void AngleLabelForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
            {
                return;
            }
            ConfigurePolar owner = (ConfigurePolar)d;
            Color value = (Color)e.NewValue;
            owner.m_AngleLabelForeground = value.ToColorRD();
            owner.InvalidateChart();
        }

        [Description("AngleLabelBorderColor. This is a dependency property.")]
        public Color AngleLabelBorderColor
        {
            get { return (Color)GetValue(AngleLabelBorderColorProperty); }
            set { SetValue(AngleLabelBorderColorProperty, value); }
        }
        
        /// <summary>
        /// Registered for AngleLabelBorderColorProperty although its name leaves out "Label". It
        /// fills m_AngleLabelBorderColor.
        /// </summary>
        internal static void AngleBorderColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if(e.NewValue == e.OldValue)
            {
                return;
            }
            ConfigurePolar owner = (ConfigurePolar)d;
            Color value = (Color)e.NewValue;
            owner.m_AngleLabelBorderColor = value.ToColorRD();
            owner.InvalidateChart();
        }

        [Description("AmplitudeLabelBorderColor. This is a dependency property.")]
        public Color AmplitudeLabelBorderColor
        {
            get { return (Color)GetValue(AmplitudeLabelBorderColorProperty); }
            set { SetValue(AmplitudeLabelBorderColorProperty, value); }
        }

        /// <summary>
        /// There is no early return here, so every time WPF calls this callback the field is
        /// rewritten and the chart invalidated.
        /// </summary>
        internal static void AmplitudeLabelBorderColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConfigurePolar owner = (ConfigurePolar)d;
            Color value = (Color)e.NewValue;
            owner.m_AmplitudeLabelBorderColor = value.ToColorRD();
            owner.InvalidateChart();
        }
        #endregion

        #region Internal Fields

        /// <summary>
        /// Plain-field copies of the dependency property values, written by the change callbacks
        /// and by Construct. They are internal, so other code in the assembly can read them without
        /// calling GetValue.
        /// </summary>
        internal bool m_bAngleLabelVisible;
        internal bool m_bAmplitudeLabelVisible;
        internal bool m_bAngleLineVisible;
        internal bool m_bAmplitudeLineVisible;
        internal bool m_bAngleLabelUseSeriesColor;
        internal bool m_bAmplitudeLabelUseSeriesColor;
        /// <summary>
        /// Dispose disposes whatever LineStyle objects these fields hold at that time, including
        /// one assigned through the property.
        /// </summary>
        internal LineStyle m_AmplitudeLineStyle;
        internal LineStyle m_AngleLineStyle;
        /// <summary>
        /// Colors held in ColorRD form, converted from the dependency properties' Color values by
        /// the change callbacks.
        /// </summary>
        internal ColorRD m_AmplitudeLabelBackground;
        internal ColorRD m_AmplitudeLabelForeground;
        internal ColorRD m_AngleLabelBackground;
        internal ColorRD m_AngleLabelForeground;
        internal ColorRD m_AngleLabelBorderColor;
        internal ColorRD m_AmplitudeLabelBorderColor;

        #endregion

        #endregion
        #region Constructors

        /// <summary>
        /// Creates a node with no owner. All setup happens in the chained constructor.
        /// </summary>
        public ConfigurePolar()
            : this(null)
        { }

        /// <summary>
        /// Hands owner to ChartNode, then runs Construct so fields and dependency properties hold
        /// their defaults before the node is used.
        /// </summary>
        public ConfigurePolar(IChartNode owner)
            : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Fields are assigned before UpdateBindableProperties runs because that method reads them.
        /// The callbacks it triggers write equal values back into the same fields.
        /// </summary>
        private void Construct()
        {
            m_AmplitudeLabelBackground = ColorRD.Black;
            m_AngleLabelBackground = ColorRD.Black;
            m_AmplitudeLabelForeground = ColorRD.Yellow;
            m_AngleLabelForeground = ColorRD.Yellow;
            m_AmplitudeLabelBorderColor = ColorRD.White;
            m_AngleLabelBorderColor = ColorRD.White;
            // Each LineStyle is created with this node passed to its constructor and with a dotted
            // pattern.
            m_AmplitudeLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            m_AngleLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            m_bAngleLabelUseSeriesColor = true;
            m_bAmplitudeLabelUseSeriesColor = true;
            m_bAngleLabelVisible = true;
            m_bAmplitudeLabelVisible = true;
            m_bAmplitudeLineVisible = true;
            m_bAngleLineVisible = true;

            UpdateBindableProperties();
        }

        #endregion
        #region Internal Methods

        /// <summary>
        /// Copies every field into its dependency property with SetCurrentValue, converting ColorRD
        /// values with ToPlatColor. SetCurrentValue leaves existing bindings in place, so calling
        /// this again after deserialization does not detach them.
        /// </summary>
        private void UpdateBindableProperties()
        {
            SetCurrentValue(AmplitudeLabelBackgroundProperty, m_AmplitudeLabelBackground.ToPlatColor());
            SetCurrentValue(AngleLabelBackgroundProperty, m_AngleLabelBackground.ToPlatColor());
            SetCurrentValue(AmplitudeLabelForegroundProperty, m_AmplitudeLabelForeground.ToPlatColor());
            SetCurrentValue(AngleLabelForegroundProperty, m_AngleLabelForeground.ToPlatColor());
            SetCurrentValue(AmplitudeLabelBorderColorProperty, m_AmplitudeLabelBorderColor.ToPlatColor());
            SetCurrentValue(AngleLabelBorderColorProperty, m_AngleLabelBorderColor.ToPlatColor());
            // The LineStyle objects are passed as-is, so the dependency property and the field
            // refer to the same instance afterward.
            SetCurrentValue(AmplitudeLineStyleProperty, m_AmplitudeLineStyle);
            SetCurrentValue(AngleLineStyleProperty, m_AngleLineStyle);
            SetCurrentValue(AngleLabelUseSeriesColorProperty, m_bAngleLabelUseSeriesColor);
            SetCurrentValue(AmplitudeLabelUseSeriesColorProperty, m_bAmplitudeLabelUseSeriesColor);
            SetCurrentValue(AngleLabelVisibleProperty, m_bAngleLabelVisible);
            SetCurrentValue(AmplitudeLabelVisibleProperty, m_bAmplitudeLabelVisible);
            SetCurrentValue(AmplitudeLineVisibleProperty, m_bAmplitudeLineVisible);
            SetCurrentValue(AngleLineVisibleProperty, m_bAngleLineVisible);
        }

        #endregion
        #region Interface Implementations

        #region IDisposable Members

        internal void FreeDrawData(FreeDrawDataReason reason)
        {
            
        }

        /// <summary>
        /// The line styles are disposed only when disposing is true, but both fields are cleared in
        /// either case. base.Dispose runs last, after this node's own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_AmplitudeLineStyle != null)
                {
                    m_AmplitudeLineStyle.Dispose();
                }
                if (m_AngleLineStyle != null)
                {
                    m_AngleLineStyle.Dispose();
                }
            }
            m_AmplitudeLineStyle = null;
            m_AngleLineStyle = null;

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Runs once deserialization of this object completes. UpdateBindableProperties then copies
        /// the restored m_ field values out to the dependency properties, and the callbacks write
        /// them back into the same fields.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Synchronize dependency properties, because a ChartNode may be deserialized from memory.
            UpdateBindableProperties();
        }

        /// <summary>
        /// Returns an empty string for every instance, whatever its settings.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion
    
    }
}
