/*
 * Border drawn around the graph area, with a flag for drawing it behind the series. The flag is
 * stored twice: in the m_RenderBehindSeries field, which anglv reports, and in the
 * RenderBehindSeries dependency property. A public property change runs the callback, which
 * updates the field and invalidates the chart. SetRenderBehindSeries updates the field first, so
 * the callback finds nothing changed and skips the invalidation.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Border rendered around graph area.")]
    public class ThinBorderXY : ThinBorder
    {
        // **** Chart update method ****

        internal bool m_RenderBehindSeries = false;
        /// <summary>
        /// Returns the field rather than the dependency property, so it gives the value last stored
        /// by the callback or by SetRenderBehindSeries.
        /// </summary>
        internal override bool anglv()
        {
            return m_RenderBehindSeries;
        }


        // **** Constructors ****

        /// <summary>
        /// ThinBorderXY
        /// </summary>
        public ThinBorderXY() : base()
        {
        }

        /// <summary>
        /// Passes the owner and true to the base constructor; the behind-series flag starts false.
        /// </summary>
        public ThinBorderXY(IChartNode Owner)
            : base(Owner, true)
        {
        }
        /// <summary>
        /// The field must be set before SetCurrentValue. The callback then sees anglv() equal to
        /// the new value and does not redraw. SetCurrentValue changes the effective value without
        /// replacing an existing binding or local value.
        /// </summary>
        internal void SetRenderBehindSeries(bool value)
        {
            m_RenderBehindSeries = value;
            SetCurrentValue(RenderBehindSeriesProperty, value);
        }

        // **** RenderBehindSeries ****

        /// <summary>
        /// Gets or sets  RenderBehindSeries Values ViewXY. This is a dependency property.
        /// </summary>
        [Category("Chart"), Description("Gets or sets  RenderBehindSeries Values ViewXY. This is a dependency property.")]
        public bool RenderBehindSeries
        {
            get { return (bool)GetValue(RenderBehindSeriesProperty); }
            set { SetValue(RenderBehindSeriesProperty, value); }
        }
        // Using a DependencyProperty as the backing store for RenderBehindSeries.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty RenderBehindSeriesProperty =
            DependencyProperty.Register(tastd.anfys(175), typeof(bool), typeof(ThinBorderXY), new PropertyMetadata(false, new PropertyChangedCallback(RenderBehindSeriesChangedCallback)));
        /// <summary>
        /// For example, setting RenderBehindSeries to true while the field is false stores true and
        /// calls InvalidateChart(0u, null).
        /// </summary>
        internal static void RenderBehindSeriesChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool newval = (bool)e.NewValue;
            ThinBorderXY obj = (ThinBorderXY)d;
            if (obj.anglv() != newval)
            {
                obj.m_RenderBehindSeries = newval;
                obj.InvalidateChart(0u, null);
            }
        }
    }
}
