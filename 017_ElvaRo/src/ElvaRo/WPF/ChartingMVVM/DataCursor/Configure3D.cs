/*
 * Holds twelve display settings for a 3D chart: whether each X, Y and Z axis line and arrow is
 * drawn, whether each arrow uses its series color, and each arrow's background color. Each setting
 * exists twice, as a plain field and as a WPF dependency property, and the code keeps the two in
 * step in both directions. Change callbacks copy a new property value into its field and call
 * InvalidateChart. ApplyDependencyValues copies every field into its property. The constructor and
 * deserialization both run that field-to-property copy, so the getters agree with the fields after
 * either path.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    /// <summary>
    /// Serializable marks the m_ fields below for serialization; after loading, OnDeserialized
    /// rebuilds the dependency property values from them.
    /// </summary>
    [Serializable, Description("Result table showing information about the closest data value.")]
    public class Configure3D : ChartNode
    {
        #region -- private fields ---

        /// <summary>
        /// Field copies of the line and arrow visibility properties; the matching change callback
        /// overwrites each one whenever its property changes.
        /// </summary>
        internal Boolean m_bXAxisLineVisible = true;
        internal Boolean m_bYAxisLineVisible = true;
        internal Boolean m_bZAxisLineVisible = true;
        internal bool m_bXAxisArrowVisible = true;
        internal bool m_bYAxisArrowVisible = true;
        internal bool m_bZAxisArrowVisible = true;

        /// <summary>
        /// Mirrors of the three UseSeriesColor properties, kept in step by their change callbacks.
        /// </summary>
        internal bool m_bXAxisArrowUseSeriesColor = true;
        internal bool m_bYAxisArrowUseSeriesColor = true;
        internal bool m_bZAxisArrowUseSeriesColor = true;

        /// <summary>
        /// Held in the library's ColorRD type rather than WPF Color; ApplyDependencyValues converts
        /// them with ToPlatColor and the callbacks convert back with an explicit cast.
        /// </summary>
        internal ColorRD m_XAxisArrowBackground = ColorRD.White;
        internal ColorRD m_YAxisArrowBackground = ColorRD.White;
        internal ColorRD m_ZAxisArrowBackground = ColorRD.White;

        #endregion -- private fields ---

        /// <summary>
        /// Passes a null owner to the main constructor, so both constructors end up running Init.
        /// </summary>
        public Configure3D() : this(null) { }
        public Configure3D(IChartNode owner) : base(owner)
        {
            // Runs after the base constructor has received the owner, so the node is already
            // attached when the properties get their first values.
            Init();
        }

        #region --- Ctor and Init ---

        /// <summary>
        /// Resets every field to its start value and then publishes them, so a new node starts with
        /// all lines and arrows shown, series colors in use and white arrow backgrounds.
        /// </summary>
        private void Init()
        {
            m_XAxisArrowBackground = ColorRD.White;
            m_YAxisArrowBackground = ColorRD.White;
            m_ZAxisArrowBackground = ColorRD.White;
            m_bXAxisLineVisible = true;
            m_bYAxisLineVisible = true;
            m_bZAxisLineVisible = true;
            m_bXAxisArrowVisible = true;
            m_bYAxisArrowVisible = true;
            m_bZAxisArrowVisible = true;
            m_bXAxisArrowUseSeriesColor = true;
            m_bYAxisArrowUseSeriesColor = true;
            m_bZAxisArrowUseSeriesColor = true;

            // Must come after the assignments above, because it reads the fields to set the
            // properties.
            ApplyDependencyValues();
        }


        /// <summary>
        /// SetCurrentValue changes the effective value without replacing a binding, so later
        /// bindings or styles can still take over. A callback runs only when the effective value
        /// actually changes. For the Y and Z backgrounds the registered default is Colors.Black, so
        /// setting white here fires OnYAxisArrowBackgroundChanged and
        /// OnZAxisArrowBackgroundChanged, which write white back into the fields and call
        /// InvalidateChart. The X background default is already white and the booleans default to
        /// true, so their callbacks don't run.
        /// </summary>
        private void ApplyDependencyValues()
        {
            this.SetCurrentValue(XAxisLineVisibleProperty, m_bXAxisLineVisible);
            this.SetCurrentValue(YAxisLineVisibleProperty, m_bYAxisLineVisible);
            this.SetCurrentValue(ZAxisLineVisibleProperty, m_bZAxisLineVisible);
            this.SetCurrentValue(XAxisArrowVisibleProperty, m_bXAxisArrowVisible);
            this.SetCurrentValue(YAxisArrowVisibleProperty, m_bYAxisArrowVisible);
            this.SetCurrentValue(ZAxisArrowVisibleProperty, m_bZAxisArrowVisible);
            this.SetCurrentValue(XAxisArrowUseSeriesColorProperty, m_bXAxisArrowUseSeriesColor);
            this.SetCurrentValue(YAxisArrowUseSeriesColorProperty, m_bYAxisArrowUseSeriesColor);
            this.SetCurrentValue(ZAxisArrowUseSeriesColorProperty, m_bZAxisArrowUseSeriesColor);
            // ToPlatColor turns each ColorRD into the WPF Color type that the background
            // properties are registered with.
            this.SetCurrentValue(XAxisArrowBackgroundProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_XAxisArrowBackground));
            this.SetCurrentValue(YAxisArrowBackgroundProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_YAxisArrowBackground));
            this.SetCurrentValue(ZAxisArrowBackgroundProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_ZAxisArrowBackground));
        }

        #endregion -- Ctor and Init ---

        /// <summary>
        /// Passes straight to the base class; this type releases nothing extra.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs after the fields have been restored from a stream; copying them into the properties
        /// makes the getters, which read GetValue, report the loaded settings.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            ApplyDependencyValues();
        }

        #region --- Methods ---

        /// <summary>
        /// Returns an empty string, so anything that shows this node through ToString displays no
        /// text.
        /// </summary>
        public override String ToString()
        {
            return String.Empty;
        }

        #region --- XAxisArrowBackground ---

        /// <summary>
        /// Reads and writes go through the dependency property store; m_XAxisArrowBackground
        /// changes only through the callback below.
        /// </summary>
        [Description("XAxisArrowBackground Color. This is a dependency property.")]
        public Color XAxisArrowBackground
        {
            get { return (Color)this.GetValue(XAxisArrowBackgroundProperty); }
            set { this.SetValue(XAxisArrowBackgroundProperty, value); }
        }


        /// <summary>
        /// Change callback for XAxisArrowBackgroundProperty: it stores the new Color in the ColorRD
        /// field and then calls InvalidateChart with 0u and null.
        /// </summary>
        internal static void OnXAxisArrowBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            Configure3D vw = (Configure3D)d;
            // The boxed value is unboxed as Color first, and the cast to ColorRD then uses
            // ColorRD's explicit conversion from Color.
            vw.m_XAxisArrowBackground = (ColorRD)(Color)e.NewValue;
            vw.InvalidateChart(0u, null);
        }

        #endregion --- XAxisArrowBackground ---

        #region --- YAxisArrowBackground ---

        [Description("YAxisArrowBackground. This is a dependency property.")]
        public Color YAxisArrowBackground
        {
            get { return (Color)this.GetValue(YAxisArrowBackgroundProperty); }
            set { this.SetValue(YAxisArrowBackgroundProperty, value); }
        }


        /// <summary>
        /// Same pattern as the X background: it updates m_YAxisArrowBackground from the new Color,
        /// then calls InvalidateChart.
        /// </summary>
        internal static void OnYAxisArrowBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) 
                return;

            Configure3D vw = (Configure3D)d;
            vw.m_YAxisArrowBackground = (ColorRD)(Color)e.NewValue;
            vw.InvalidateChart(0u, null);
        }
        #endregion --- YAxisArrowBackground ---

        #region --- ZAxisArrowBackground ---

        [Description("ZAxisArrowBackground. This is a dependency property.")]
        public Color ZAxisArrowBackground
        {
            get { return (Color)this.GetValue(ZAxisArrowBackgroundProperty); }
            set { this.SetValue(ZAxisArrowBackgroundProperty, value); }
        }


        /// <summary>
        /// Same pattern for Z: the field takes the converted color and the chart is invalidated.
        /// </summary>
        internal static void OnZAxisArrowBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) 
                return;

            Configure3D vw = (Configure3D)d;
            vw.m_ZAxisArrowBackground = (ColorRD)(Color)e.NewValue;
            vw.InvalidateChart(0u, null);
        }
        #endregion --- ZAxisArrowBackground ---

        #region --- XAxisArrowUseSeriesColor ---

        /// <summary>
        /// SetValue stores a local value, unlike the SetCurrentValue calls in
        /// ApplyDependencyValues, so it replaces a one-way binding on this property.
        /// </summary>
        [Description("XAxisArrowUseSeriesColor. This is a dependency property.")]
        public bool XAxisArrowUseSeriesColor
        {
            get { return (bool)this.GetValue(XAxisArrowUseSeriesColorProperty); }
            set { this.SetValue(XAxisArrowUseSeriesColorProperty, value); }
        }


        /// <summary>
        /// Casts d to Configure3D, which throws InvalidCastException if the property is set on any
        /// other kind of DependencyObject; the field is written before InvalidateChart so the field
        /// already holds the new value when the chart is invalidated.
        /// </summary>
        internal static void OnXAxisArrowUseSeriesColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Configure3D vw = (Configure3D)d;
            if (e.NewValue != e.OldValue)
            {
                vw.m_bXAxisArrowUseSeriesColor = (bool)e.NewValue;
                vw.InvalidateChart(0u, null);
            }
        }

        #endregion --- XAxisArrowUseSeriesColor ---

        #region --- YAxisArrowUseSeriesColor ---

        [Description("YAxisArrowUseSeriesColor. This is a dependency property.")]
        public bool YAxisArrowUseSeriesColor
        {
            get { return (bool)this.GetValue(YAxisArrowUseSeriesColorProperty); }
            set { this.SetValue(YAxisArrowUseSeriesColorProperty, value); }
        }


        internal static void OnYAxisArrowUseSeriesColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Configure3D vw = (Configure3D)d;
            if (e.NewValue != e.OldValue)
            {
                vw.m_bYAxisArrowUseSeriesColor = (bool)e.NewValue;
                vw.InvalidateChart(0u, null);
            }
        }

        #endregion --- YAxisArrowUseSeriesColor ---

        #region --- ZAxisArrowUseSeriesColor ---

        [Description("ZAxisArrowUseSeriesColor. This is a dependency property.")]
        public bool ZAxisArrowUseSeriesColor
        {
            get { return (bool)this.GetValue(ZAxisArrowUseSeriesColorProperty); }
            set { this.SetValue(ZAxisArrowUseSeriesColorProperty, value); }
        }


        internal static void OnZAxisArrowUseSeriesColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Configure3D vw = (Configure3D)d;
            if (e.NewValue != e.OldValue)
            {
                vw.m_bZAxisArrowUseSeriesColor = (bool)e.NewValue;
                vw.InvalidateChart(0u, null);
            }
        }

        #endregion --- ZAxisArrowUseSeriesColor ---

        #region --- XAxisArrowVisible ---

        [Description("XAxisArrowVisible. This is a dependency property.")]
        public bool XAxisArrowVisible
        {
            get { return (bool)this.GetValue(XAxisArrowVisibleProperty); }
            set { this.SetValue(XAxisArrowVisibleProperty, value); }
        }


        /// <summary>
        /// Keeps m_bXAxisArrowVisible equal to the property, then invalidates the chart.
        /// </summary>
        internal static void OnXAxisArrowVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Configure3D vw = (Configure3D)d;
            if (e.NewValue != e.OldValue)
            {
                vw.m_bXAxisArrowVisible = (bool)e.NewValue;
                vw.InvalidateChart(0u, null);
            }
        }

        #endregion --- XAxisArrowVisible ---

        #region --- YAxisArrowVisible ---

        [Description("YAxisArrowVisible. This is a dependency property.")]
        public bool YAxisArrowVisible
        {
            get { return (bool)this.GetValue(YAxisArrowVisibleProperty); }
            set { this.SetValue(YAxisArrowVisibleProperty, value); }
        }


        internal static void OnYAxisArrowVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Configure3D vw = (Configure3D)d;
            if (e.NewValue != e.OldValue)
            {
                vw.m_bYAxisArrowVisible = (bool)e.NewValue;
                vw.InvalidateChart(0u, null);
            }
        }

        #endregion --- YAxisArrowVisible ---

        #region --- ZAxisArrowVisible ---

        [Description("ZAxisArrowVisible. This is a dependency property.")]
        public bool ZAxisArrowVisible
        {
            get { return (bool)this.GetValue(ZAxisArrowVisibleProperty); }
            set { this.SetValue(ZAxisArrowVisibleProperty, value); }
        }


        internal static void OnZAxisArrowVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Configure3D vw = (Configure3D)d;
            if (e.NewValue != e.OldValue)
            {
                vw.m_bZAxisArrowVisible = (bool)e.NewValue;
                vw.InvalidateChart(0u, null);
            }
        }

        #endregion --- ZAxisArrowVisible ---

        #region --- YAxisLineVisible ---

        [Description("YAxisLineVisible. This is a dependency property.")]
        public bool YAxisLineVisible
        {
            get { return (bool)this.GetValue(YAxisLineVisibleProperty); }
            set { this.SetValue(YAxisLineVisibleProperty, value); }
        }


        /// <summary>
        /// The Y line region sits before the X line region, but the callbacks are independent, so
        /// their order in the file has no effect.
        /// </summary>
        internal static void OnYAxisLineVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Configure3D vw = (Configure3D)d;
            if (e.NewValue != e.OldValue)
            {
                vw.m_bYAxisLineVisible = (bool)e.NewValue;
                vw.InvalidateChart(0u, null);
            }
        }

        #endregion --- YAxisLineVisible ---

        #region --- XAxisLineVisible ---

        [Description("XAxisLineVisible. This is a dependency property.")]
        public bool XAxisLineVisible
        {
            get { return (bool)this.GetValue(XAxisLineVisibleProperty); }
            set { this.SetValue(XAxisLineVisibleProperty, value); }
        }


        internal static void OnXAxisLineVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Configure3D vw = (Configure3D)d;
            if (e.NewValue != e.OldValue)
            {
                vw.m_bXAxisLineVisible = (bool)e.NewValue;
                vw.InvalidateChart(0u, null);
            }
        }

        #endregion --- XAxisLineVisible ---

        #region --- ZAxisLineVisible ---

        [Description("ZAxisLineVisible. This is a dependency property.")]
        public bool ZAxisLineVisible
        {
            get { return (bool)this.GetValue(ZAxisLineVisibleProperty); }
            set { this.SetValue(ZAxisLineVisibleProperty, value); }
        }


        /// <summary>
        /// The last of the twelve callbacks; like the others it writes the field first and then
        /// calls InvalidateChart.
        /// </summary>
        internal static void OnZAxisLineVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Configure3D vw = (Configure3D)d;
            if (e.NewValue != e.OldValue)
            {
                vw.m_bZAxisLineVisible = (bool)e.NewValue;
                vw.InvalidateChart(0u, null);
            }
        }

        #endregion --- ZAxisLineVisible ---

        #endregion --- Methods ---

        #region --- dependencies ---

        /// <summary>
        /// Each property name is fetched from StringTable by number. The X background defaults to
        /// White but the Y and Z backgrounds default to Black, and Init then sets all three to
        /// white as current values.
        /// </summary>
        public static readonly DependencyProperty XAxisArrowBackgroundProperty = ChartNode.RegisterDependencyProperty<Color, Configure3D>(StringTable.Get(80654), Colors.White, new PropertyChangedCallback(OnXAxisArrowBackgroundChanged), null, null);
        public static readonly DependencyProperty YAxisArrowBackgroundProperty = ChartNode.RegisterDependencyProperty<Color, Configure3D>(StringTable.Get(80756), Colors.Black, new PropertyChangedCallback(OnYAxisArrowBackgroundChanged), null, null);
        public static readonly DependencyProperty ZAxisArrowBackgroundProperty = ChartNode.RegisterDependencyProperty<Color, Configure3D>(StringTable.Get(80729), Colors.Black, new PropertyChangedCallback(OnZAxisArrowBackgroundChanged), null, null);
        /// <summary>
        /// All boolean properties default to true, which matches the field initializers, so the
        /// SetCurrentValue calls in Init raise no callbacks for them.
        /// </summary>
        public static readonly DependencyProperty XAxisArrowUseSeriesColorProperty = ChartNode.RegisterDependencyProperty<Boolean, Configure3D>(StringTable.Get(80814), true, new PropertyChangedCallback(OnXAxisArrowUseSeriesColorChanged), null, null);
        public static readonly DependencyProperty YAxisArrowUseSeriesColorProperty = ChartNode.RegisterDependencyProperty<Boolean, Configure3D>(StringTable.Get(80823), true, new PropertyChangedCallback(OnYAxisArrowUseSeriesColorChanged), null, null);
        public static readonly DependencyProperty ZAxisArrowUseSeriesColorProperty = ChartNode.RegisterDependencyProperty<Boolean, Configure3D>(StringTable.Get(80784), true, new PropertyChangedCallback(OnZAxisArrowUseSeriesColorChanged), null, null);
        public static readonly DependencyProperty XAxisArrowVisibleProperty = ChartNode.RegisterDependencyProperty<Boolean, Configure3D>(StringTable.Get(80889), true, new PropertyChangedCallback(OnXAxisArrowVisibleChanged), null, null);
        public static readonly DependencyProperty YAxisArrowVisibleProperty = ChartNode.RegisterDependencyProperty<Boolean, Configure3D>(StringTable.Get(80843), true, new PropertyChangedCallback(OnYAxisArrowVisibleChanged), null, null);
        public static readonly DependencyProperty ZAxisArrowVisibleProperty = ChartNode.RegisterDependencyProperty<Boolean, Configure3D>(StringTable.Get(80861), true, new PropertyChangedCallback(OnZAxisArrowVisibleChanged), null, null);
        /// <summary>
        /// As static readonly fields, these are assigned in textual order by the type initializer,
        /// before any instance constructor reads them in ApplyDependencyValues.
        /// </summary>
        public static readonly DependencyProperty YAxisLineVisibleProperty = ChartNode.RegisterDependencyProperty<Boolean, Configure3D>(StringTable.Get(80431), true, new PropertyChangedCallback(OnYAxisLineVisibleChanged), null, null);
        public static readonly DependencyProperty XAxisLineVisibleProperty = ChartNode.RegisterDependencyProperty<Boolean, Configure3D>(StringTable.Get(80432), true, new PropertyChangedCallback(OnXAxisLineVisibleChanged), null, null);
        public static readonly DependencyProperty ZAxisLineVisibleProperty = ChartNode.RegisterDependencyProperty<Boolean, Configure3D>(StringTable.Get(80385), true, new PropertyChangedCallback(OnZAxisLineVisibleChanged), null, null);
        #endregion --- dependencies ---
    }
}
