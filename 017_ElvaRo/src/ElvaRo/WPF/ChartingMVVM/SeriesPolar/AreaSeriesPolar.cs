/*
 * Polar area series that adds a fill color to SeriesBasePolar. The color lives in three places:
 * the FillColor dependency property, the serialized WPF Color m_fillColorUI, and the
 * non-serialized rendering color fillColor. SetFillColor keeps the two fields equal, the property
 * callback routes changes through it and asks for a redraw, and deserialization rebuilds the
 * rendering color from the WPF one.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using DObj = System.Windows.DependencyObject;
namespace ElvaRo.WPF.ChartingMVVM.SeriesPolar
{
    /// <summary>
    /// Area series for polar chart
    /// </summary>
    [Serializable()]
    [Description("Area series for polar chart.")]
    public class AreaSeriesPolar : SeriesBasePolar
    {
        internal ColorRD m_fillColor = ColorRD.FromArgb(120, ColorRD.SteelBlue);
        /// <summary>
        /// Serialized WPF copy of the fill color; OnDeserialized rebuilds fillColor from it, and
        /// the property callback compares against it to skip unchanged values.
        /// </summary>
        internal Color m_fillColorUI;
        /// <summary>
        /// Rendering copy, not serialized; its initializer supplies the default that Construct
        /// pushes into FillColor.
        /// </summary>
        [NonSerialized]
        internal RenderingDefinitions.ColorRD fillColor = ColorRD.FromArgb(120, ElvaRo.RenderingDefinitions.ColorRD.SteelBlue);

        #region Constructors
        public AreaSeriesPolar()
            : base()
        {
            Construct();
        }
        public AreaSeriesPolar(ViewPolar owner, AxisPolar axisPolar)
            : base(owner, axisPolar)
        {
            Construct();
        }
        #endregion
        #region construction
        /// <summary>
        /// Base defaults go first, then the default fillColor becomes a WPF color written with
        /// SetCurrentValue; since m_fillColorUI already holds it, FillColorPropertyChanged returns
        /// before InvalidateChart.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
            SetFillColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(fillColor));
            SetCurrentValue(FillColorProperty, m_fillColorUI);
        }
        private void SetFillColor(Color color)
        {
            m_fillColorUI = color;
            fillColor = m_fillColorUI.ToColorRD();
        }
        #endregion

        #region Methods (public)
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region Methods (by framework)

        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            SetFillColor(m_fillColorUI);
        }

        /// <summary>
        /// Acts only when this series is disposed and the owner chart's polar view has an
        /// area-series list; senderAxis must be an AreaSeriesPolar for the cast to succeed.
        /// </summary>
        internal override void muegk(ChartNode senderAxis)
        {
            if (IsDisposed && m_owner != null && m_owner.Chart != null && m_owner.Chart.m_viewPolar.m_listAreaSeriesPolar != null)
                m_owner.Chart.m_viewPolar.m_listAreaSeriesPolar.Remove((AreaSeriesPolar)senderAxis);
        }
        #endregion

        #region Methods (public, virtual override)
        public override string ToString()
        {
            return "";
        }
        #endregion

        #region DependencyProperties

        /// <summary>
		/// Gets or sets area fill color. This is a dependency property.
		/// </summary>
		[Description("Gets or sets area fill color. This is a dependency property.")]
		public Color FillColor
		{
			get { return (Color)GetValue(FillColorProperty); }
			set { SetValue(FillColorProperty, value); }
		}
		
		/// <summary>
		/// Identifies FillColor dependency property.
		/// </summary>
		public static readonly System.Windows.DependencyProperty FillColorProperty = System.Windows.DependencyProperty.Register("FillColor", typeof(Color), typeof(AreaSeriesPolar), 
			new System.Windows.PropertyMetadata(Color.FromArgb(120, System.Windows.Media.Colors.SteelBlue.R, System.Windows.Media.Colors.SteelBlue.G, 
                                                                                            System.Windows.Media.Colors.SteelBlue.B), FillColorPropertyChanged));
		#region DependencyProperties methods


        /// <summary>
        /// Example: setting opaque red stores it in both fields and calls InvalidateChart(48u,
        /// null); setting the same red again returns at the comparison.
        /// </summary>
        internal static void FillColorPropertyChanged(DObj d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AreaSeriesPolar source = (AreaSeriesPolar)d;
            Color color = (Color)e.NewValue;
            if (source.m_fillColorUI == color)
                return;
            source.SetFillColor(color);
            source.InvalidateChart(48u, null);
        }

		#endregion
		#endregion

        /// <summary>
        /// WPF Freezable cloning starts from this default-constructed instance, so Construct's
        /// defaults exist before property values are copied in.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new AreaSeriesPolar();
        }
    }
}
