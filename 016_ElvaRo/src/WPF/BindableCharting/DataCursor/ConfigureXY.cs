/*
 * Holds the display settings for a data cursor's X and Y readouts on a chart node: label
 * visibility, axis line visibility, whether labels take the series color, and the label
 * background, foreground and border colors. Each setting is kept twice. One copy is a WPF
 * dependency property for binding; the other is an internal m_ field that other code can read
 * directly. A write to a dependency property goes through its static change callback, which copies
 * the new value into the field (converting Color to ColorRD) and calls InvalidateChart.
 * UpdateBindableProperties copies the other way, fields into properties, and runs after
 * construction and after deserialization so the two copies agree.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.DataCursor
{
    /// <summary>
    /// GeneralTypeConverter and the Description attributes serve design-time and property-grid
    /// display. [Serializable] makes the m_ fields the state that is persisted.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Result table showing information about the closest data value.")]
    public class ConfigureXY : ChartNode
    {
        /// <summary>
        /// Chains to the owner constructor with a null owner, so a node created without a parent
        /// still runs Construct and gets the same starting values.
        /// </summary>
        public ConfigureXY() : this(null)
        {
        }

        /// <summary>
        /// Registered with default Black, matching the value Construct writes into
        /// m_XAxisLabelBackground. The field's own initializer says White, but Construct overwrites
        /// it before anything reads it.
        /// </summary>
        public static readonly DependencyProperty XAxisLabelBackgroundProperty = RegisterDependencyProperty<Color, ConfigureXY>(
            nameof(XAxisLabelBackground), Colors.Black, XAxisLabelBackgroundChanged, null, null);

        /// <summary>
        /// Every color and bool callback in this class follows the same pattern: cast the sender,
        /// copy NewValue into the matching field, then call InvalidateChart so the next draw picks
        /// the value up.
        /// </summary>
        internal static void XAxisLabelBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var node = (ConfigureXY)d;
            // NewValue is unboxed as a WPF Color first; only then can the explicit conversion to
            // ColorRD apply. For example, setting Colors.Red stores the ColorRD equivalent of red
            // in the field.
            node.m_XAxisLabelBackground = (ElvaRo.RenderingDefinitions.ColorRD)(Color)e.NewValue;
            // Only the field is updated before this call, so rendering code must read
            // m_XAxisLabelBackground rather than the dependency property.
            node.InvalidateChart();
        }

        // XAxisLabelBackground
        [Description("XAxisLabelBackground Color. This is a dependency property.")]
        public Color XAxisLabelBackground { get => (Color)GetValue(XAxisLabelBackgroundProperty); set => SetValue(XAxisLabelBackgroundProperty, value); }

        /// <summary>
        /// Default Black, the same as the X label background and the value Construct assigns.
        /// </summary>
        public static readonly DependencyProperty YAxisLabelBackgroundProperty = RegisterDependencyProperty<Color, ConfigureXY>(
            nameof(YAxisLabelBackground), Colors.Black, YAxisLabelBackgroundChanged, null, null);

        internal static void YAxisLabelBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var node = (ConfigureXY)d;
            node.m_YAxisLabelBackground = (ElvaRo.RenderingDefinitions.ColorRD)(Color)e.NewValue;
            node.InvalidateChart();
        }

        // YAxisLabelBackground
        [Description("YAxisLabelBackground. This is a dependency property.")]
        public Color YAxisLabelBackground { get => (Color)GetValue(YAxisLabelBackgroundProperty); set => SetValue(YAxisLabelBackgroundProperty, value); }

        /// <summary>
        /// Default Yellow, which overrides the Black given by the field initializer once Construct
        /// runs.
        /// </summary>
        public static readonly DependencyProperty XAxisLabelForegroundProperty = RegisterDependencyProperty<Color, ConfigureXY>(
            nameof(XAxisLabelForeground), Colors.Yellow, XAxisLabelForegroundChanged, null, null);

        internal static void XAxisLabelForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var node = (ConfigureXY)d;
            node.m_XAxisLabelForeground = (ElvaRo.RenderingDefinitions.ColorRD)(Color)e.NewValue;
            node.InvalidateChart();
        }

        // XAxisLabelForeground
        [Description("XAxisLabelForeground. This is a dependency property.")]
        public Color XAxisLabelForeground { get => (Color)GetValue(XAxisLabelForegroundProperty); set => SetValue(XAxisLabelForegroundProperty, value); }

        /// <summary>
        /// Default Yellow, mirrored into m_YAxisLabelForeground by the callback below.
        /// </summary>
        public static readonly DependencyProperty YAxisLabelForegroundProperty = RegisterDependencyProperty<Color, ConfigureXY>(
            nameof(YAxisLabelForeground), Colors.Yellow, YAxisLabelForegroundChanged, null, null);

        internal static void YAxisLabelForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var node = (ConfigureXY)d;
            node.m_YAxisLabelForeground = (ElvaRo.RenderingDefinitions.ColorRD)(Color)e.NewValue;
            node.InvalidateChart();
        }

        // YAxisLabelForeground
        [Description("YAxisLabelForeground. This is a dependency property.")]
        public Color YAxisLabelForeground { get => (Color)GetValue(YAxisLabelForegroundProperty); set => SetValue(YAxisLabelForegroundProperty, value); }

        /// <summary>
        /// Default White, which agrees with both the field initializer and Construct.
        /// </summary>
        public static readonly DependencyProperty YAxisLabelBorderColorProperty = RegisterDependencyProperty<Color, ConfigureXY>(
            nameof(YAxisLabelBorderColor), Colors.White, YAxisLabelBorderColorChanged, null, null);

        internal static void YAxisLabelBorderColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var node = (ConfigureXY)d;
            node.m_YAxisLabelBorderColor = (ElvaRo.RenderingDefinitions.ColorRD)(Color)e.NewValue;
            node.InvalidateChart();
        }

        // YAxisLabelBorderColor
        [Description("YAxisLabelBorderColor. This is a dependency property.")]
        public Color YAxisLabelBorderColor { get => (Color)GetValue(YAxisLabelBorderColorProperty); set => SetValue(YAxisLabelBorderColorProperty, value); }

        /// <summary>
        /// Unlike the other wrappers, this property's setter uses SetCurrentValue instead of
        /// SetValue. Assigning through it therefore changes the effective value without replacing a
        /// binding or local value already set on the property.
        /// </summary>
        public static readonly DependencyProperty XAxisLabelBorderColorProperty = RegisterDependencyProperty<Color, ConfigureXY>(
            "XAxisLabelBorderColor", Colors.White, XAxisLabelBorderColorChanged, null, null);

        internal static void XAxisLabelBorderColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var node = (ConfigureXY)d;
            node.m_XAxisLabelBorderColor = (ElvaRo.RenderingDefinitions.ColorRD)(Color)e.NewValue;
            node.InvalidateChart();
        }

        // XAxisLabelBorderColor
        [Description("XAxisLabelBorderColor. This is a dependency property.")]
        public Color XAxisLabelBorderColor { get => (Color)GetValue(XAxisLabelBorderColorProperty); set => SetCurrentValue(XAxisLabelBorderColorProperty, value); }

        /// <summary>
        /// The bool settings all default to true, and the field initializers and Construct also set
        /// them true, so the two copies start out equal.
        /// </summary>
        public static readonly DependencyProperty XAxisLabelUseSeriesColorProperty = RegisterDependencyProperty<bool, ConfigureXY>(
            nameof(XAxisLabelUseSeriesColor), true, XAxisLabelUseSeriesColorChanged, null, null);

        internal static void XAxisLabelUseSeriesColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var node = (ConfigureXY)d;
            if (e.NewValue != e.OldValue)
            {
                // The cast is needed because NewValue arrives boxed as an object.
                node.m_bXAxisLabelUseSeriesColor = (bool)e.NewValue;
                node.InvalidateChart();
            }
        }

        // XAxisLabelUseSeriesColor
        [Description("XAxisLabelUseSeriesColor. This is a dependency property.")]
        public bool XAxisLabelUseSeriesColor { get => (bool)GetValue(XAxisLabelUseSeriesColorProperty); set => SetValue(XAxisLabelUseSeriesColorProperty, value); }

        public static readonly DependencyProperty YAxisLabelUseSeriesColorProperty = RegisterDependencyProperty<bool, ConfigureXY>(
            nameof(YAxisLabelUseSeriesColor), true, YAxisLabelUseSeriesColorChanged, null, null);

        internal static void YAxisLabelUseSeriesColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var node = (ConfigureXY)d;
            if (e.NewValue != e.OldValue)
            {
                node.m_bYAxisLabelUseSeriesColor = (bool)e.NewValue;
                node.InvalidateChart();
            }
        }

        // YAxisLabelUseSeriesColor
        [Description("YAxisLabelUseSeriesColor. This is a dependency property.")]
        public bool YAxisLabelUseSeriesColor { get => (bool)GetValue(YAxisLabelUseSeriesColorProperty); set => SetValue(YAxisLabelUseSeriesColorProperty, value); }

        /// <summary>
        /// Turns the X readout label on or off. The value reaches rendering through
        /// m_bXAxisLabelVisible.
        /// </summary>
        public static readonly DependencyProperty XAxisLabelVisibleProperty = RegisterDependencyProperty<bool, ConfigureXY>(
            nameof(XAxisLabelVisible), true, XAxisLabelVisibleChanged, null, null);

        internal static void XAxisLabelVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var node = (ConfigureXY)d;
            if (e.NewValue != e.OldValue)
            {
                node.m_bXAxisLabelVisible = (bool)e.NewValue;
                node.InvalidateChart();
            }
        }

        // XAxisLabelVisible
        [Description("XAxisLabelVisible. This is a dependency property.")]
        public bool XAxisLabelVisible { get => (bool)GetValue(XAxisLabelVisibleProperty); set => SetValue(XAxisLabelVisibleProperty, value); }

        public static readonly DependencyProperty YAxisLabelVisibleProperty = RegisterDependencyProperty<bool, ConfigureXY>(
            nameof(YAxisLabelVisible), true, YAxisLabelVisibleChanged, null, null);

        internal static void YAxisLabelVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var node = (ConfigureXY)d;
            if (e.NewValue != e.OldValue)
            {
                node.m_bYAxisLabelVisible = (bool)e.NewValue;
                node.InvalidateChart();
            }
        }

        // YAxisLabelVisible
        [Description("YAxisLabelVisible. This is a dependency property.")]
        public bool YAxisLabelVisible { get => (bool)GetValue(YAxisLabelVisibleProperty); set => SetValue(YAxisLabelVisibleProperty, value); }

        /// <summary>
        /// Controls the Y axis line separately from the Y label, so a label can be shown without
        /// its line and the other way round.
        /// </summary>
        public static readonly DependencyProperty YAxisLineVisibleProperty = RegisterDependencyProperty<bool, ConfigureXY>(
            nameof(YAxisLineVisible), true, YAxisLineVisibleChanged, null, null);

        internal static void YAxisLineVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var node = (ConfigureXY)d;
            if (e.NewValue != e.OldValue)
            {
                node.m_bYAxisLineVisible = (bool)e.NewValue;
                node.InvalidateChart();
            }
        }

        // YAxisLineVisible
        [Description("YAxisLineVisible. This is a dependency property.")]
        public bool YAxisLineVisible { get => (bool)GetValue(YAxisLineVisibleProperty); set => SetValue(YAxisLineVisibleProperty, value); }

        public static readonly DependencyProperty XAxisLineVisibleProperty = RegisterDependencyProperty<bool, ConfigureXY>(
            nameof(XAxisLineVisible), true, XAxisLineVisibleChanged, null, null);

        internal static void XAxisLineVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var node = (ConfigureXY)d;
            if (e.NewValue != e.OldValue)
            {
                node.m_bXAxisLineVisible = (bool)e.NewValue;
                node.InvalidateChart();
            }
        }

        // XAxisLineVisible
        [Description("XAxisLineVisible. This is a dependency property.")]
        public bool XAxisLineVisible { get => (bool)GetValue(XAxisLineVisibleProperty); set => SetValue(XAxisLineVisibleProperty, value); }

        /// <summary>
        /// Internal mirrors of the dependency properties. They are written by the change callbacks
        /// and by Construct, and pushed back into the properties by UpdateBindableProperties.
        /// </summary>
        internal bool m_bXAxisLabelVisible = true;
        internal bool m_bYAxisLabelVisible = true;
        internal bool m_bXAxisLineVisible = true;
        internal bool m_bYAxisLineVisible = true;

        internal bool m_bXAxisLabelUseSeriesColor = true;
        internal bool m_bYAxisLabelUseSeriesColor = true;

        /// <summary>
        /// These initial colors are replaced in Construct: the backgrounds become Black and the
        /// foregrounds Yellow. Only the border colors keep their initializer value of White.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.ColorRD m_XAxisLabelBackground = ElvaRo.RenderingDefinitions.ColorRD.White;
        internal ElvaRo.RenderingDefinitions.ColorRD m_XAxisLabelForeground = ElvaRo.RenderingDefinitions.ColorRD.Black;

        internal ElvaRo.RenderingDefinitions.ColorRD m_YAxisLabelBackground = ElvaRo.RenderingDefinitions.ColorRD.White;
        internal ElvaRo.RenderingDefinitions.ColorRD m_YAxisLabelForeground = ElvaRo.RenderingDefinitions.ColorRD.Black;

        internal ElvaRo.RenderingDefinitions.ColorRD m_XAxisLabelBorderColor = ElvaRo.RenderingDefinitions.ColorRD.White;
        internal ElvaRo.RenderingDefinitions.ColorRD m_YAxisLabelBorderColor = ElvaRo.RenderingDefinitions.ColorRD.White;

        /// <summary>
        /// The owner is handed to ChartNode; Construct then brings the fields into line with the
        /// dependency property defaults and publishes them.
        /// </summary>
        public ConfigureXY(IChartNode owner)
            : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Assigns every field explicitly to the same values as the registered defaults, then syncs
        /// them into the dependency properties. To change a default, update both the registration
        /// and this method.
        /// </summary>
        void Construct()
        {
            m_XAxisLabelBackground = ElvaRo.RenderingDefinitions.ColorRD.Black;
            m_YAxisLabelBackground = ElvaRo.RenderingDefinitions.ColorRD.Black;
            m_XAxisLabelForeground = ElvaRo.RenderingDefinitions.ColorRD.Yellow;
            m_YAxisLabelForeground = ElvaRo.RenderingDefinitions.ColorRD.Yellow;

            m_YAxisLabelBorderColor = ElvaRo.RenderingDefinitions.ColorRD.White;
            m_XAxisLabelBorderColor = ElvaRo.RenderingDefinitions.ColorRD.White;
            m_bXAxisLabelUseSeriesColor = true;
            m_bYAxisLabelUseSeriesColor = true;
            m_bXAxisLabelVisible = true;
            m_bYAxisLabelVisible = true;
            m_bYAxisLineVisible = true;
            m_bXAxisLineVisible = true;

            // Must come after the field assignments above, because it reads the fields to fill the
            // properties.
            UpdateBindableProperties();
        }

        /// <summary>
        /// Copies every m_ field into its dependency property. SetCurrentValue is used so any
        /// existing bindings stay attached. If a pushed value differs from the property's current
        /// one, the change callback runs and writes the same value back into the field.
        /// </summary>
        void UpdateBindableProperties()
        {
            SetCurrentValue(XAxisLabelVisibleProperty, m_bXAxisLabelVisible);
            SetCurrentValue(YAxisLabelVisibleProperty, m_bYAxisLabelVisible);
            SetCurrentValue(XAxisLineVisibleProperty, m_bXAxisLineVisible);
            SetCurrentValue(YAxisLineVisibleProperty, m_bYAxisLineVisible);
            SetCurrentValue(XAxisLabelUseSeriesColorProperty, m_bXAxisLabelUseSeriesColor);
            SetCurrentValue(YAxisLabelUseSeriesColorProperty, m_bYAxisLabelUseSeriesColor);

            // ToPlatColor turns a ColorRD back into a WPF Color. It is the reverse of the explicit
            // cast used in the change callbacks.
            SetCurrentValue(YAxisLabelBorderColorProperty, m_YAxisLabelBorderColor.ToPlatColor());
            SetCurrentValue(XAxisLabelBorderColorProperty, m_XAxisLabelBorderColor.ToPlatColor());

            SetCurrentValue(XAxisLabelBackgroundProperty, m_XAxisLabelBackground.ToPlatColor());
            SetCurrentValue(YAxisLabelBackgroundProperty, m_YAxisLabelBackground.ToPlatColor());
            SetCurrentValue(YAxisLabelForegroundProperty, m_YAxisLabelForeground.ToPlatColor());
            SetCurrentValue(XAxisLabelForegroundProperty, m_XAxisLabelForeground.ToPlatColor());
        }

        /// <summary>
        /// Takes a FreeDrawDataReason but releases nothing; this node holds no draw data of its
        /// own.
        /// </summary>
        internal void FreeDrawData(FreeDrawDataReason reason)
        {
        }

        /// <summary>
        /// Adds nothing to ChartNode's disposal; the override only forwards to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs after the serializer has restored the m_ fields. Dependency property values live
        /// outside those fields, so they must be rebuilt from them here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Without this call, bindings and property getters would report the registered
            // defaults instead of the restored settings.
            UpdateBindableProperties();
        }

        /// <summary>
        /// Returns an empty string, so this node shows no text wherever it is converted to a
        /// string.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
}
