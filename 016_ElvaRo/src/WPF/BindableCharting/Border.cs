using System;
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting
{
    
    /// <summary>
    /// Border settings for a chart node: two colours, a style and a width. Each setter goes through
    /// a dependency property whose callback updates the matching field and calls amxoy only when
    /// the value really changed.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Border class.")]
    public class Border : ChartNode
    {
 
        /// <summary>
        /// WPF form of the primary colour. SetColor1 converts it into the ColorRD held in m_color1.
        /// </summary>
        internal Color m_color1UI = Colors.Gray;
        
        internal Color m_color2UI = Colors.Black;

        /// <summary>
        /// Ownerless constructor, used by CreateInstanceCore.
        /// </summary>
        public Border(): this(null)
        {
        }
        internal BorderType m_style = BorderType.Inner;
        internal double m_dWidth = 2.0;
        /// <summary>
        /// Not serialized. OnDeserialized rebuilds both ColorRD fields from the serialized WPF
        /// colours.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color1 = ColorRD.Gray;
        [NonSerialized]
        internal ColorRD m_color2 = ColorRD.Black;

        public Border(IChartNode owner): base(owner)
        {
            SyncColors();
        }
        private void SetColor1(Color color)
        {
            m_color1UI = color;
            m_color1 = ChartTools.CalcColor(m_color1UI);
        }
        private void SetColor2(Color color)
        {
            m_color2UI = color;
            m_color2 = ChartTools.CalcColor(m_color2UI);
        }
        /// <summary>
        /// Converts both UI colours, then pushes them into the dependency properties. The fields
        /// are set first, so the change callbacks find equal values and return without calling
        /// amxoy.
        /// </summary>
        private void SyncColors()
        {
            SetColor1(m_color1UI);
            SetColor2(m_color2UI);
            // SetCurrentValue changes the effective value without replacing a binding or local
            // value.
            SetCurrentValue(Color1Property, m_color1UI);
            SetCurrentValue(Color2Property, m_color2UI);
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            SyncColors();
        }
    
        public override string ToString()
        {
            return "";
        }
 
        public static readonly DependencyProperty Color1Property = DependencyProperty.Register(StringTable.Get(12992), typeof(Color), typeof(Border), new PropertyMetadata(Colors.Gray, OnColor1Changed));

        internal static void OnColor1Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var border = (Border)d;
            var value = (Color)e.NewValue;
            // Skips repeat values, including the ones SyncColors writes back.
            if (border.m_color1UI == value) { return; }
            border.SetColor1(value);
            border.InvalidateChart();
        }

        [Description("Gets or sets primary color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Gray")]
        public Color Color1
        {
            get { return (Color)GetValue(Color1Property); }
            set { SetValue(Color1Property, value); }
        }
        public static readonly DependencyProperty Color2Property = DependencyProperty.Register(StringTable.Get(13007), typeof(Color), typeof(Border), new PropertyMetadata(Colors.Black, OnColor2Changed));
        internal static void OnColor2Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var border = (Border)d;
            var value = (Color)e.NewValue;
            if (border.m_color2UI == value) { return; }
            border.SetColor2(value);
            border.InvalidateChart();
        }
        [Description("Gets or sets secondary color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Black")]
        public Color Color2
        {
            get { return (Color)GetValue(Color2Property); }
            set { SetValue(Color2Property, value); }
        }
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register(StringTable.Get(13046), typeof(BorderType), typeof(Border), new PropertyMetadata(BorderType.Inner, OnStyleChanged));
        internal static void OnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var border = (Border)d;
            var value = (BorderType)e.NewValue;
            if (border.m_style == value) { return; }
            border.m_style = value;
            border.InvalidateChart();
        }
        [Description("Gets or sets border style. This is a dependency property.")]
        [DefaultValue(BorderType.Inner)]
        public BorderType Style
        {
            get { return (BorderType)GetValue(StyleProperty); }
            set { SetValue(StyleProperty, value); }
        }
        public static readonly DependencyProperty WidthProperty =
            RegisterDependencyProperty<double, Border>(StringTable.Get(13052), 2, OnWidthChanged, CoerceWidth);

        internal static void OnWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var border = (Border)d;
            var value = (double)e.NewValue;
            if (border.m_dWidth == value) { return; }
            border.m_dWidth = value;
            border.InvalidateChart();
        }

        /// <summary>
        /// Clamps negative widths to zero, e.g. -3 becomes 0. NaN fails the comparison and passes
        /// through unchanged.
        /// </summary>
        internal static object CoerceWidth(DependencyObject d, object baseValue)
        {
            var width = (double)baseValue;
            if (width < 0)
            {
                width = 0;
            }
            return (double)width;
        }
        [Description("Gets or sets border width. This is a dependency property.")]
        [DefaultValue(typeof(double), "2")]
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        
        /// <summary>
        /// Creates new instance core. Support for dependency property handling.
        /// </summary>
        /// <returns>Border</returns>
        protected override Freezable CreateInstanceCore()
        {
            // The copy starts with no owner.
            return new Border();
        }
    }
}
