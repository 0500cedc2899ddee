// The region layer that Map.cs and the chart create and cast to.
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingDefinitions.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
    /// <summary>
    /// Map layer holding two bindable draw styles, one for region areas and one for their borders.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("RegionLayer.")]
    public class RegionLayer : MapLayer
    {
        /// <summary>
        /// These fields mirror the dependency property values. They start at Options, matching the
        /// metadata defaults, so the change guards compare against the real current value.
        /// </summary>
        internal Map.DrawStyle m_drawStyleRegion = Map.DrawStyle.Options;
        internal Map.DrawStyle m_lineDrawStyle = Map.DrawStyle.Options;

        public RegionLayer()
        {
            // Both constructors run Construct, so a layer made through either has the same setup.
            Construct();
        }

        public RegionLayer(Map owner)
            : base(owner)
        {
            Construct();
        }

        static public readonly DependencyProperty RegionDrawStyleProperty = DependencyProperty.Register("RegionDrawStyle", typeof(Map.DrawStyle), typeof(RegionLayer), new PropertyMetadata(Map.DrawStyle.Options, RegionDrawStyleChanged));
        static public readonly DependencyProperty BorderDrawStyleProperty = DependencyProperty.Register("BorderDrawStyle", typeof(Map.DrawStyle), typeof(RegionLayer), new PropertyMetadata(Map.DrawStyle.Options, BorderDrawStyleChanged));

        internal static void RegionDrawStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RegionLayer Layer = (RegionLayer)d;
            Map.DrawStyle NewValue = (Map.DrawStyle)e.NewValue;
            // Only a real change updates the field and invalidates the chart.
            if (Layer.m_drawStyleRegion == NewValue)
            {
                return;
            }
            Layer.m_drawStyleRegion = NewValue;
            // Same invalidation flag used when a region's fill or border style changes.
            Layer.InvalidateChart(16384u, null);
        }

        internal static void BorderDrawStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RegionLayer Layer = (RegionLayer)d;
            Map.DrawStyle NewValue = (Map.DrawStyle)e.NewValue;
            if (Layer.m_lineDrawStyle == NewValue)
            {
                return;
            }
            Layer.m_lineDrawStyle = NewValue;
            Layer.InvalidateChart(16384u, null);
        }


        [Description("Gets or sets region draw style. Determine which property is used to draw area if any. This is a dependency property.")]
        public Map.DrawStyle RegionDrawStyle
        {
            get
            {
                return (Map.DrawStyle)this.GetValue(RegionDrawStyleProperty);
            }
            set
            {
                this.SetValue(RegionDrawStyleProperty, value);
            }
        }

        [Description("Gets or sets Border draw style. Determine how border is drawn. This is a dependency property.")]
        public Map.DrawStyle BorderDrawStyle
        {
            get
            {
                return (Map.DrawStyle)this.GetValue(BorderDrawStyleProperty);
            }
            set
            {
                this.SetValue(BorderDrawStyleProperty, value);
            }
        }


        /// <summary>
        /// Freezable cloning needs a parameterless instance of the concrete type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new RegionLayer();
        }
    }
}
