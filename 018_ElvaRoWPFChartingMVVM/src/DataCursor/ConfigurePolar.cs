/*
 * Holds the display settings of a polar data cursor: visibility and dynamic-color flags for the
 * angle and amplitude labels and lines, two line styles, and label background, foreground and
 * border colors. Each setting is kept twice, in an internal field and in a WPF dependency
 * property. The property-changed callbacks copy a new property value into its field, converting
 * Color to ColorRD where needed, and then invalidate the chart. Construction and deserialization
 * go the other way: CommonInit or the restored fields supply the values, and
 * SetDependencyPropertyDefaultValues pushes them into the properties with SetCurrentValue. The two
 * line styles are created here with this node as owner and are disposed in Dispose.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.RenderingDefinitions;
using System.Runtime.Serialization;
using System.Text;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    #region PolarDataCursor

    /// <summary>
    /// Result table showing information about the closest data value.
    /// </summary>
    [Serializable, TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Result table showing information about the closest data value.")]
    public class ConfigurePolar : ChartNode
    {
        #region Fields (private)

        /// <summary>
        /// Internal copies of the boolean dependency properties below. Their callbacks keep these
        /// fields in step with the properties, and SetDependencyPropertyDefaultValues copies them
        /// back into the properties.
        /// </summary>
        internal bool m_bAngleLabelVisible;
        internal bool m_bAmplitudeLabelVisible;
        internal bool m_bAngleLineVisible;
        internal bool m_bAmplitudeLineVisible; 
        internal bool m_bAngleLabelDynamicColor;
        internal bool m_bAmplitudeLabelDynamicColor;

        /// <summary>
        /// Line styles created in CommonInit with this node as owner and released in Dispose. The
        /// line-style callbacks replace them with whatever object the matching property holds.
        /// </summary>
        internal LineStyle m_AmplitudeLineStyle;
        internal LineStyle m_AngleLineStyle;
        /// <summary>
        /// Colors are kept here as ColorRD, while the matching dependency properties hold
        /// System.Windows.Media.Color. Values are converted toward the properties with ToPlatColor,
        /// and back with ToColorRD or the ColorRD cast.
        /// </summary>
        internal ColorRD m_AmplitudeLabelBackground;
        internal ColorRD m_AmplitudeLabelForeground;
        internal ColorRD m_AngleLabelBackground;
        internal ColorRD m_AngleLabelForeground;
        internal ColorRD m_AngleBorderColor;
        internal ColorRD m_AmplitudeBorderColor;
       
        #endregion

        #region Constructor/Destructor        

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConfigurePolar()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConfigurePolar(IChartNode owner)
            : base(owner)
        {
            // The parameterless constructor chains here as well, so every instance, with or
            // without an owner, gets the same defaults.
            CommonInit();
        }
        
        #endregion

        #region CommonInit
        /// <summary>
        /// Assigns the field defaults first and only then calls SetDependencyPropertyDefaultValues,
        /// which reads these fields. Reversing the order would push the fields' unassigned values,
        /// such as null line styles, into the properties. The defaults match the registered
        /// property defaults: label backgrounds Black, foregrounds Yellow, borders White,
        /// AmplitudeLabelDynamicColor false, and all other flags true.
        /// </summary>
        private void CommonInit()
        {
            m_AmplitudeLabelBackground = ColorRD.Black;
            m_AngleLabelBackground = ColorRD.Black;
            m_AmplitudeLabelForeground = ColorRD.Yellow;
            m_AngleLabelForeground = ColorRD.Yellow;
            m_AmplitudeBorderColor = ColorRD.White; 
            m_AngleBorderColor = ColorRD.White;            
                      
            //-----styles       
            m_AmplitudeLineStyle = new LineStyle(this) {Pattern = LinePattern.Dot};            
            // Both lines start dotted. Each style is a separate object, so changing the pattern of
            // one does not change the other.
            m_AngleLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };            

            //----- logical properties            
            m_bAngleLabelDynamicColor = true;
            m_bAmplitudeLabelDynamicColor = false;
            m_bAngleLabelVisible = true;
            m_bAmplitudeLabelVisible = true;
            m_bAmplitudeLineVisible = true;
            m_bAngleLineVisible = true;

            SetDependencyPropertyDefaultValues();
        }

        /// <summary>
        /// Copies every field into its dependency property with SetCurrentValue, converting colors
        /// with ToPlatColor. Each assignment that changes a property fires its callback, which
        /// writes the same value back into the field. For the line styles the registered default is
        /// null, so setting the owned style counts as a change: its callback stores the same object
        /// and invalidates the chart. Called from CommonInit and from OnDeserialized.
        /// </summary>
        private void SetDependencyPropertyDefaultValues()
        {
            SetCurrentValue(AmplitudeLabelBackgroundProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_AmplitudeLabelBackground));          
            SetCurrentValue(AngleLabelBackgroundProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_AngleLabelBackground));          
            SetCurrentValue(AmplitudeLabelForegroundProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_AmplitudeLabelForeground));          
            SetCurrentValue(AngleLabelForegroundProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_AngleLabelForeground));          
            SetCurrentValue(AmplitudeBorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_AmplitudeBorderColor));          
            SetCurrentValue(AngleBorderColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_AngleBorderColor));

            //Style
            SetCurrentValue(AmplitudeLineStyleProperty, m_AmplitudeLineStyle);          
            SetCurrentValue(AngleLineStyleProperty, m_AngleLineStyle);
            
            //appearance
            SetCurrentValue(AngleLabelDynamicColorProperty, m_bAngleLabelDynamicColor);          
            SetCurrentValue(AmplitudeLabelDynamicColorProperty, m_bAmplitudeLabelDynamicColor);
            SetCurrentValue(AngleLabelVisibleProperty, m_bAngleLabelVisible);          
            SetCurrentValue(AmplitudeLabelVisibleProperty, m_bAmplitudeLabelVisible);          
            SetCurrentValue(AmplitudeLineVisibleProperty, m_bAmplitudeLineVisible);          
            SetCurrentValue(AngleLineVisibleProperty, m_bAngleLineVisible);
        }

        internal void SetAmplitudeLineColor(ColorRD color)
        {
        }

        #endregion

        #region Methods (protected / private)

        /// <summary>
        /// When disposing is true, releases both owned line styles. The fields are nulled whether
        /// disposing is true or false, and the base class is disposed afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_AmplitudeLineStyle != null)
                    m_AmplitudeLineStyle.Dispose();
                if (m_AngleLineStyle != null)
                    m_AngleLineStyle.Dispose();   
            }
            m_AmplitudeLineStyle = null;
            m_AngleLineStyle = null;

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// After deserialization, pushes the restored fields into the dependency properties so that
        /// the property getters agree with the restored settings.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(StreamingContext streamingContext)
        {
            SetDependencyPropertyDefaultValues();
        }

        // ToString:
        public override string ToString()
        {
            // Returns an empty string, so the node shows no text of its own wherever ToString is
            // used.
            return "";
        }

        #region DependencyProperties
        #region AngleLabelVisible

        /// <summary>
        /// Registers through RegisterDependencyProperty with the name read from StringTable, a
        /// default of true, and the callback that copies changes into m_bAngleLabelVisible. Every
        /// registration below has the same shape, with its own value type, default and callback.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AngleLabelVisibleProperty = RegisterDependencyProperty<bool, ConfigurePolar>(
            StringTable.GetString(34670) // "AngleLabelVisible"
            , true, new PropertyChangedCallback(OnAngleLabelVisibleCallBack));

        /// <summary>
        /// Angle label visible. This is a dependency property.
        /// </summary>
        /// <value></value>
        [Description("Angle label visible. This is a dependency property.")]
        public bool AngleLabelVisible
        {
            get { return (bool)GetValue(AngleLabelVisibleProperty); }
            set { SetValue(AngleLabelVisibleProperty, value); }
        }

        /// <summary>
        /// Runs after the property value changes. The new value is stored in the field through
        /// UpdateValue, and the chart is invalidated only when UpdateValue returns true.
        /// </summary>
        internal static void OnAngleLabelVisibleCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var x = (ConfigurePolar)d;
            if (UpdateValue(ref x.m_bAngleLabelVisible, (bool)e.NewValue))
                x.InvalidateChart();
        }
        #endregion
        #region AmplitudeLabelVisible

        /// <summary>
        /// Default true. Changes go to OnMagnitudeLabelVisibleCallBack, which updates
        /// m_bAmplitudeLabelVisible.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AmplitudeLabelVisibleProperty = RegisterDependencyProperty<bool, ConfigurePolar>(
            StringTable.GetString(34044) // "AmplitudeLabelVisible"
           , true, new PropertyChangedCallback(OnMagnitudeLabelVisibleCallBack));

        /// <summary>
        /// AmplitudeLabelVisible. This is a dependency property.
        /// </summary>
        /// <value></value>
        [Description("AmplitudeLabelVisible. This is a dependency property.")]
        public bool AmplitudeLabelVisible
        {
            get { return (bool)GetValue(AmplitudeLabelVisibleProperty); }
            set { SetValue(AmplitudeLabelVisibleProperty, value); }
        }

        /// <summary>
        /// Same pattern as OnAngleLabelVisibleCallBack, applied to the amplitude label flag.
        /// </summary>
        internal static void OnMagnitudeLabelVisibleCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var x = (ConfigurePolar)d;
            if (UpdateValue(ref x.m_bAmplitudeLabelVisible, (bool)e.NewValue))
                x.InvalidateChart();
        }
        #endregion
        #region AngleLineVisible

        public static readonly System.Windows.DependencyProperty AngleLineVisibleProperty = RegisterDependencyProperty<bool, ConfigurePolar>(
            StringTable.GetString(34026) // "AngleLineVisible"
            , true, new PropertyChangedCallback(OnAngleLineVisibleCallBack));

        /// <summary>
        /// AngleLineVisible. This is a dependency property.
        /// </summary>
        /// <value></value>
        [Description("AngleLineVisible. This is a dependency property.")]
        public bool AngleLineVisible
        {
            get { return (bool)GetValue(AngleLineVisibleProperty); }
            set { SetValue(AngleLineVisibleProperty, value); }
        }

        /// <summary>
        /// Stores the new angle-line flag through UpdateValue and redraws only when UpdateValue
        /// returns true.
        /// </summary>
        internal static void OnAngleLineVisibleCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var x = (ConfigurePolar)d;
            if (UpdateValue(ref x.m_bAngleLineVisible, (bool)e.NewValue))
                x.InvalidateChart();
        }
        #endregion
        #region AmplitudeLineVisible

        public static readonly System.Windows.DependencyProperty AmplitudeLineVisibleProperty = RegisterDependencyProperty<bool, ConfigurePolar>(
            StringTable.GetString(33803) // "AmplitudeLineVisible"
            , true, new PropertyChangedCallback(OnAmplitudeLineVisibleCallBack));

        /// <summary>
        /// AmplitudeLineVisible. This is a dependency property.
        /// </summary>
        /// <value></value>
        [Description("AmplitudeLineVisible. This is a dependency property.")]
        public bool AmplitudeLineVisible
        {
            get { return (bool)GetValue(AmplitudeLineVisibleProperty); }
            set { SetValue(AmplitudeLineVisibleProperty, value); }
        }

        /// <summary>
        /// Stores the new amplitude-line flag through UpdateValue and redraws only when UpdateValue
        /// returns true.
        /// </summary>
        internal static void OnAmplitudeLineVisibleCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var x = (ConfigurePolar)d;
            if (UpdateValue(ref x.m_bAmplitudeLineVisible, (bool)e.NewValue))
                x.InvalidateChart();
        }
        #endregion

        #region AngleLabelDynamicColor

        /// <summary>
        /// Default true, matching m_bAngleLabelDynamicColor as set in CommonInit.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AngleLabelDynamicColorProperty = RegisterDependencyProperty<bool, ConfigurePolar>(
            StringTable.GetString(33873) // "AngleLabelDynamicColor"
            , true, new PropertyChangedCallback(OnAngleLabelDynamicColorCallBack));

        /// <summary>
        /// AngleLabelDynamicColor. This is a dependency property.
        /// </summary>
        /// <value></value>
        [Description("AngleLabelDynamicColor. This is a dependency property.")]
        public bool AngleLabelDynamicColor
        {
            get { return (bool)GetValue(AngleLabelDynamicColorProperty); }
            set { SetValue(AngleLabelDynamicColorProperty, value); }
        }
        /// <summary>
        /// Same UpdateValue-then-invalidate pattern, for the angle label dynamic-color flag.
        /// </summary>
        internal static void OnAngleLabelDynamicColorCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var x = (ConfigurePolar)d;
            if (UpdateValue(ref x.m_bAngleLabelDynamicColor, (bool)e.NewValue))
                x.InvalidateChart();
        }
        #endregion
        #region AmplitudeLabelDynamicColor

        /// <summary>
        /// The only boolean property registered with a default of false, matching
        /// m_bAmplitudeLabelDynamicColor as set in CommonInit.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AmplitudeLabelDynamicColorProperty = RegisterDependencyProperty<bool, ConfigurePolar>(
            StringTable.GetString(33864) // "AmplitudeLabelDynamicColor"
           , false, new PropertyChangedCallback(OnMagnitudeLabelDynamicColorCallBack));

        /// <summary>
        /// AmplitudeLabelDynamicColor. This is a dependency property.
        /// </summary>
        /// <value></value>
        [Description("AmplitudeLabelDynamicColor. This is a dependency property.")]
        public bool AmplitudeLabelDynamicColor
        {
            get { return (bool)GetValue(AmplitudeLabelDynamicColorProperty); }
            // Uses SetCurrentValue, not SetValue as the other setters do. A write through this
            // setter therefore changes the effective value while keeping any existing binding or
            // other value source in place.
            set { SetCurrentValue(AmplitudeLabelDynamicColorProperty, value); }
        }
        /// <summary>
        /// Same UpdateValue-then-invalidate pattern, for the amplitude label dynamic-color flag.
        /// </summary>
        internal static void OnMagnitudeLabelDynamicColorCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var x = (ConfigurePolar)d;
            if (UpdateValue(ref x.m_bAmplitudeLabelDynamicColor, (bool)e.NewValue))
                x.InvalidateChart();
        }
        #endregion

        #region AmplitudeLineStyle

        /// <summary>
        /// Registered with a null default. The owned LineStyle from CommonInit replaces that
        /// default through SetDependencyPropertyDefaultValues.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AmplitudeLineStyleProperty = RegisterDependencyProperty<LineStyle, ConfigurePolar>(
            StringTable.GetString(33891) // "AmplitudeLineStyle"
            , null, new PropertyChangedCallback(OnAmplitudeLineStyleCallBack));

        /// <summary>
        /// AmplitudeLineStyle. This is a dependency property.
        /// </summary>
        /// <value></value>
        [Description("AmplitudeLineStyle. This is a dependency property.")]
        public LineStyle AmplitudeLineStyle
        {
            get { return (LineStyle)GetValue(AmplitudeLineStyleProperty); }
            set { SetValue(AmplitudeLineStyleProperty, value); }
        }

        /// <summary>
        /// Compares the old and new values as object references. When they differ, the field takes
        /// the new LineStyle object and the chart is invalidated.
        /// </summary>
        internal static void OnAmplitudeLineStyleCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var x = (ConfigurePolar)d;
            if (e.NewValue != e.OldValue)
            {
                x.m_AmplitudeLineStyle = (LineStyle)e.NewValue;
                x.InvalidateChart();
            }
        }
        #endregion
        #region AngleLineStyle

        public static readonly System.Windows.DependencyProperty AngleLineStyleProperty = RegisterDependencyProperty<LineStyle, ConfigurePolar>(
            StringTable.GetString(34206) // "AngleLineStyle"
            , null, new PropertyChangedCallback(OnAngleLineStyleCallBack));

        /// <summary>
        /// AngleLineStyle. This is a dependency property.
        /// </summary>
        /// <value></value>
        [Description("AmplitudeLineStyle. This is a dependency property.")]
        public LineStyle AngleLineStyle
        {
            get { return (LineStyle)GetValue(AngleLineStyleProperty); }
            set { SetValue(AngleLineStyleProperty, value); }
        }

        /// <summary>
        /// Same reference comparison as the amplitude line style. The field then refers to the
        /// object the property now holds.
        /// </summary>
        internal static void OnAngleLineStyleCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var x = (ConfigurePolar)d;
            if (e.NewValue != e.OldValue)
            {
                x.m_AngleLineStyle = (LineStyle)e.NewValue;
                x.InvalidateChart();
            }
        }
        #endregion
        #region AmplitudeLabelBackground

        /// <summary>
        /// Default Colors.Black, matching the ColorRD.Black that CommonInit assigns to
        /// m_AmplitudeLabelBackground.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AmplitudeLabelBackgroundProperty = RegisterDependencyProperty<System.Windows.Media.Color, ConfigurePolar>(
            StringTable.GetString(34228) // "AmplitudeLabelBackground"
            , System.Windows.Media.Colors.Black, new PropertyChangedCallback(OnAmplitudeLabelBackgroundCallBack));

        /// <summary>
        /// AmplitudeLabelBackground. This is a dependency property.
        /// </summary>
        /// <value></value>
        [Description("AmplitudeLabelBackground. This is a dependency property.")]
        public System.Windows.Media.Color AmplitudeLabelBackground
        {
            get { return (System.Windows.Media.Color)GetValue(AmplitudeLabelBackgroundProperty); }
            set { SetValue(AmplitudeLabelBackgroundProperty, value); }
        }

        /// <summary>
        /// Returns before converting when the old and new boxed values are the same object.
        /// Otherwise the Color is converted with ToColorRD, stored in the field, and the chart is
        /// invalidated.
        /// </summary>
        internal static void OnAmplitudeLabelBackgroundCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var x = (ConfigurePolar)d;
            var arg = (System.Windows.Media.Color)e.NewValue;
            x.m_AmplitudeLabelBackground = arg.ToColorRD();
            x.InvalidateChart();
        }
        #endregion
        #region AmplitudeLabelForeground

        /// <summary>
        /// Default Colors.Yellow, matching the ColorRD.Yellow that CommonInit assigns to
        /// m_AmplitudeLabelForeground.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AmplitudeLabelForegroundProperty = RegisterDependencyProperty<System.Windows.Media.Color, ConfigurePolar>(
            StringTable.GetString(34221) // "AmplitudeLabelForeground"
            , System.Windows.Media.Colors.Yellow, new PropertyChangedCallback(OnAmplitudeLabelForegroundCallBack));

        /// <summary>
        /// AmplitudeLabelForeground. This is a dependency property.
        /// </summary>
        /// <value></value>
        [Description("AmplitudeLabelForeground. This is a dependency property.")]
        public System.Windows.Media.Color AmplitudeLabelForeground
        {
            get { return (System.Windows.Media.Color)GetValue(AmplitudeLabelForegroundProperty); }
            set { SetValue(AmplitudeLabelForegroundProperty, value); }
        }

        /// <summary>
        /// Same early return, ToColorRD conversion and invalidation, applied to the amplitude label
        /// foreground.
        /// </summary>
        internal static void OnAmplitudeLabelForegroundCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var x = (ConfigurePolar)d;
            System.Windows.Media.Color arg = (System.Windows.Media.Color)e.NewValue;
            x.m_AmplitudeLabelForeground = arg.ToColorRD();
            x.InvalidateChart();
        }
        #endregion
        #region AngleLabelBackground

        /// <summary>
        /// Default Colors.Black, matching the ColorRD.Black that CommonInit assigns to
        /// m_AngleLabelBackground.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AngleLabelBackgroundProperty = RegisterDependencyProperty<System.Windows.Media.Color, ConfigurePolar>(
            StringTable.GetString(34246) // "AngleLabelBackground"
            , System.Windows.Media.Colors.Black, new PropertyChangedCallback(OnAngleLabelBackgroundCallBack));

        /// <summary>
        /// AngleLabelBackground. This is a dependency property.
        /// </summary>
        /// <value></value>
        [Description("AngleLabelBackground. This is a dependency property.")]
        public System.Windows.Media.Color AngleLabelBackground
        {
            get { return (System.Windows.Media.Color)GetValue(AngleLabelBackgroundProperty); }
            set { SetValue(AngleLabelBackgroundProperty, value); }
        }

        internal static void OnAngleLabelBackgroundCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var x = (ConfigurePolar)d;
            // Converts through ColorRD's explicit cast from Color rather than through ToColorRD.
            x.m_AngleLabelBackground = (ColorRD)((System.Windows.Media.Color)e.NewValue);
            x.InvalidateChart();
        }
        #endregion
        #region AngleLabelForeground

        /// <summary>
        /// Default Colors.Yellow, matching the ColorRD.Yellow that CommonInit assigns to
        /// m_AngleLabelForeground.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AngleLabelForegroundProperty = RegisterDependencyProperty<System.Windows.Media.Color, ConfigurePolar>(
            StringTable.GetString(34291) // "AngleLabelForeground"
            , System.Windows.Media.Colors.Yellow, new PropertyChangedCallback(OnAngleLabelForegroundCallBack));

        /// <summary>
        /// AngleLabelForeground. This is a dependency property.
        /// </summary>
        /// <value></value>
        [Description("AngleLabelForeground. This is a dependency property.")]
        public System.Windows.Media.Color AngleLabelForegroundVisible
        {
            get { return (System.Windows.Media.Color)GetValue(AngleLabelForegroundProperty); }
            set { SetValue(AngleLabelForegroundProperty, value); }
        }

        /// <summary>
        /// Same early return, ToColorRD conversion and invalidation, applied to the angle label
        /// foreground.
        /// </summary>
        internal static void OnAngleLabelForegroundCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var x = (ConfigurePolar)d;
            System.Windows.Media.Color arg = (System.Windows.Media.Color)e.NewValue;
            x.m_AngleLabelForeground = arg.ToColorRD();
            x.InvalidateChart();
        }
        #endregion
        #region AngleBorderColor

        /// <summary>
        /// Default Colors.White, matching the ColorRD.White that CommonInit assigns to
        /// m_AngleBorderColor.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AngleBorderColorProperty = RegisterDependencyProperty<System.Windows.Media.Color, ConfigurePolar>(
            StringTable.GetString(34120) // "AngleBorderColor"
            , System.Windows.Media.Colors.White, new PropertyChangedCallback(OnAngleBorderColorCallBack));

        /// <summary>
        /// AngleBorderColor. This is a dependency property.
        /// </summary>
        /// <value></value>
        [Description("AngleBorderColor. This is a dependency property.")]
        public System.Windows.Media.Color AngleBorderColor
        {
            get { return (System.Windows.Media.Color)GetValue(AngleBorderColorProperty); }
            set { SetValue(AngleBorderColorProperty, value); }
        }


        /// <summary>
        /// Same early return, ToColorRD conversion and invalidation, applied to the angle border
        /// color.
        /// </summary>
        internal static void OnAngleBorderColorCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var x = (ConfigurePolar)d;
            System.Windows.Media.Color arg = (System.Windows.Media.Color)e.NewValue;
            x.m_AngleBorderColor = arg.ToColorRD();
            x.InvalidateChart();
        }
        #endregion
        #region AmplitudeBorderColor

        /// <summary>
        /// Default Colors.White, matching the ColorRD.White that CommonInit assigns to
        /// m_AmplitudeBorderColor.
        /// </summary>
        public static readonly System.Windows.DependencyProperty AmplitudeBorderColorProperty = RegisterDependencyProperty<System.Windows.Media.Color, ConfigurePolar>(
            StringTable.GetString(34169) // "AmplitudeBorderColor"
            , System.Windows.Media.Colors.White, new PropertyChangedCallback(OnAmplitudeBorderColorCallBack));

        /// <summary>
        /// AmplitudeBorderColor. This is a dependency property.
        /// </summary>
        /// <value></value>
        [Description("AmplitudeBorderColor. This is a dependency property.")]
        public System.Windows.Media.Color AmplitudeBorderColor
        {
            get { return (System.Windows.Media.Color)GetValue(AmplitudeBorderColorProperty); }
            set { SetValue(AmplitudeBorderColorProperty, value); }
        }


        /// <summary>
        /// Has no early-return check. Each time it runs, it converts the new Color with ToColorRD,
        /// stores it and invalidates the chart.
        /// </summary>
        internal static void OnAmplitudeBorderColorCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var x = (ConfigurePolar)d;
            System.Windows.Media.Color arg = (System.Windows.Media.Color)e.NewValue;
            x.m_AmplitudeBorderColor = arg.ToColorRD();
            x.InvalidateChart();
        }
        #endregion
        #endregion

 
    }

    #endregion
}
