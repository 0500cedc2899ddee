/*
 * Polar area series that keeps its fill colour in two forms: a WPF Color that is serialized and a
 * ColorRD for rendering that is not. SetFillColor writes both so they stay in step. It is called
 * on construction, after deserialization and from the FillColor setter. Once the series is
 * disposed, rbriy takes it out of the polar view's list of area series.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media;
namespace ElvaRo.WPF.Charting.SeriesPolar
{
	[Serializable]
	[Description("Area series for polar chart.")]
	public class AreaSeriesPolar : SeriesBasePolar
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal global::ElvaRo.RenderingDefinitions.ColorRD rbobc;

		internal Color m_fillColorUI;
		[NonSerialized]
		internal ColorRD m_fillColor = ColorRD.FromArgb(120, ColorRD.SteelBlue);
		public AreaSeriesPolar()
		{
			Construct();
		}
		public AreaSeriesPolar(ViewPolar owner, AxisPolar axisPolar)
			: base(owner, axisPolar)
		{
			Construct();
		}
		protected override void Construct()
		{
			base.Construct();
			SetFillColor(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_fillColor));
		}
		private void SetFillColor(Color color)
		{
			m_fillColorUI = color;
			m_fillColor = m_fillColorUI.ToColorRD();
		}
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Only m_fillColorUI survives serialization, so the rendering colour is rebuilt from
			// it here.
			SetFillColor(m_fillColorUI);
		}
		internal override void rbriy(ChartNode node)
		{
			// Acts only once the series is disposed, and only when the parent chain down to the
			// view's list is present.
			if (IsDisposed && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_viewPolar.m_listAreaSeriesPolar != null)
			{
				m_Parent.Chart.m_viewPolar.m_listAreaSeriesPolar.Remove((AreaSeriesPolar)node);
			}
		}
		public override string ToString()
		{
			return "";
		}
		[Description("Area fill color.")]
		public Color FillColor
		{
			get
			{
				return m_fillColorUI;
			}
			set
			{
				SetFillColor(value);
				OnPropertyChanged(this, this, 48u, "");
			}
		}
	}
}
