/*
 * Describes a chart border through three WPF dependency properties (color, visibility and width),
 * each mirrored into an internal field that the rest of the type reads. When a property changes,
 * its static callback compares the new value with the mirror, updates the mirror and calls
 * SetModified(0u, null) on the node; an equal value returns early. The color is held twice: as a
 * WPF Color in m_ColorUI and as a ColorRD in m_ColorRD, with ChartTools.Convert keeping the two in
 * step. Only m_ColorUI is serialized, so m_ColorRD is rebuilt from it once deserialization
 * finishes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Views
{
    [Serializable, System.ComponentModel.Description("Border rendered around graph area.")]
    public class ThinBorder : ChartNode
    {
        #region Dependency property
        /// <summary>
        /// Gets or sets Border Color . This is a dependency property.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets Border Color . This is a dependency property.")]
        public System.Windows.Media.Color Color
        {
            get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        /// <summary>
        /// Holds the last color applied by the constructor or OnColorChanged; OnColorChanged
        /// compares against it to skip repeats, and deserialization rebuilds m_ColorRD from it.
        /// </summary>
        internal System.Windows.Media.Color m_ColorUI;
        /// <summary>
        /// Left out of serialization; the OnDeserialized method below regenerates it from
        /// m_ColorUI.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_ColorRD = ChartTools.Convert(DefaultColors.Chart_BorderColor);
        
        /// <summary>
        /// Gets or sets border Visible . This is a dependency property.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets border Visible . This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }
        /// <summary>
        /// Starts true to match the VisibleProperty default; the constructor then overwrites it
        /// with its Visible argument, which it also passes to the dependency property.
        /// </summary>
        internal bool m_Visible = true;
        
        /// <summary>
        /// Gets or sets Width values in Border. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Gets or sets Width values in Border. This is a dependency property.")]
        public int Width
        {
            get { return (int)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        /// <summary>
        /// Starts at 1, the same as the WidthProperty default, so the mirror agrees with the
        /// property before any change.
        /// </summary>
        internal int m_iWidth = 1;
        
        /// <summary>
        /// WPF calls these callbacks only when a value differs from the previous one; the extra
        /// equality checks in each callback also catch a mirror that was updated first.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(System.Windows.Media.Color), typeof(ThinBorder), new System.Windows.PropertyMetadata(DefaultColors.Chart_BorderColor, new System.Windows.PropertyChangedCallback(OnColorChanged)));
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(ThinBorder), new System.Windows.PropertyMetadata(true, new System.Windows.PropertyChangedCallback(OnVisibleChanged)));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(int), typeof(ThinBorder), new System.Windows.PropertyMetadata(1, new System.Windows.PropertyChangedCallback(OnWidthChanged)));
        #endregion Dependency Property
        #region set attributes
        internal static void OnColorChanged(DependencyObject r, DependencyPropertyChangedEventArgs e)
        {
            System.Windows.Media.Color color = (System.Windows.Media.Color)e.NewValue;
            ThinBorder attr = (ThinBorder)r;
            if (attr.m_ColorUI == color)
            {
                return;
            }
            // Writes the new color into m_ColorUI and its converted form into m_ColorRD, both by
            // reference.
            ChartTools.Convert(ref attr.m_ColorUI,color, ref attr.m_ColorRD);
            attr.SetModified(0u, null);
        }
        
        internal static void OnVisibleChanged(DependencyObject r, DependencyPropertyChangedEventArgs e)
        {
            bool newValue = (bool)e.NewValue;
            ThinBorder attr = (ThinBorder)r;
            if (attr.m_Visible == newValue)
            {
                return;
            }
            attr.m_Visible = newValue;
            attr.SetModified(0u, null);
        }

        internal static void OnWidthChanged(DependencyObject r, DependencyPropertyChangedEventArgs e)
        {
            int newValue = (int)e.NewValue;
            ThinBorder attr = (ThinBorder)r;
            if (attr.m_iWidth == newValue)
            {
                return;
            }
            attr.m_iWidth = newValue;
            attr.SetModified(0u, null);
        }
        #endregion set attributes

        /// <summary>
        /// Always false here; it is virtual, so a derived type can return a different answer.
        /// </summary>
        internal virtual bool HasFill()
        {
            return false;
        }

        internal virtual bool IsVisible()
        {
            return m_Visible;
        }

        public ThinBorder() : this((IChartNode)null, true)
        {
        }

        public ThinBorder(IChartNode Owner, bool Visible = true) : base(Owner)
        {
            // The mirror is set first, so when Visible is false the callback triggered by the next
            // line (true to false) finds m_Visible already false and returns without calling
            // SetModified.
            this.m_Visible = Visible;
            this.Visible = Visible;
            // Seeds both color fields with the default border color, which also matches the
            // ColorProperty default.
            ChartTools.Convert(ref this.m_ColorUI, DefaultColors.Chart_BorderColor, ref this.m_ColorRD);
        }

        [System.Runtime.Serialization.OnDeserialized]
        void Constructor(System.Runtime.Serialization.StreamingContext r)
        {
            // Converts the deserialized m_ColorUI into a new m_ColorRD, replacing the value
            // produced by the field initializer.
            this.m_ColorRD = ChartTools.Convert(this.m_ColorUI);
        }

        public override string ToString()
        {
            // Returns the fixed text "Border" regardless of color, width or visibility.
            return "Border";
        }
    }
}
