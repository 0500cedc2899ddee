using System;
using System.Drawing;
using System.Resources;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Runtime.Serialization;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.SeriesXY;	//to get description info.
using ElvaRo.WinForms.Charting.Titles;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

using LightningChart = ElvaRo.WinForms.Charting.LightningChart;

using System.Drawing.Imaging;
using ViewPolar = ElvaRo.WinForms.Charting.Views.ViewPolar;

namespace ElvaRo.WinForms.Charting.SeriesPolar
{
	#region AreaSeriesPolar
	/// <summary>
	/// Area series for polar chart.
	/// </summary>
	[Serializable, Description("Area series for polar chart.")]
	public class AreaSeriesPolar : SeriesBasePolar, ILegendBoxItem
	{
		// Draw state that the chart reads under these names; the comments give the descriptive names.
		[NonSerialized] internal ElvaRo.RenderingDefinitions.ColorRD naumd; // m_fillColor
		#region Fields

		/// <summary>
		/// Area fill color.
		/// </summary>
		internal Color m_fillColorUI;

		/// <summary>
		/// Not serialized, so the fill colour is rebuilt from m_fillColorUI in OnDeserialized.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_fillColorRD = ColorRD.FromArgb(120, ColorRD.SteelBlue);

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new instance of the AreaSeriesPolar class.
		/// </summary>
		public AreaSeriesPolar()
		{
			Construct();
		}
		/// <summary>
		/// Constructs a new instance of the AreaSeriesPolar class.
		/// </summary>
		public AreaSeriesPolar(ViewPolar.ViewPolar owner, AxisPolar axisPolar) : base(owner, axisPolar)
		{
			Construct();
		}

		protected override void Construct()
		{
			base.Construct();
			// The default rendering colour, SteelBlue at alpha 120, is turned back into a UI
			// colour so both fields start out the same.
			SetFillColor(ChartExtensions.ToColor(m_fillColorRD));
		}

		#endregion

		/// <summary>
		/// Area fill color.
		/// </summary>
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
				ExecPropertyChanged(this, this, Repaint.Series | Repaint.Data, "");
			}
		}

		/// <summary>
		/// OnDeserialized
		/// </summary>
		[OnDeserialized()]
		protected void OnDeserialized(StreamingContext context)
		{
			SetFillColor(m_fillColorUI);
		}

		/// <summary>
		/// Releases all resources used by this AreaSeriesPolar instance.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets m_fillColorUI and m_fillColorRD
		/// </summary>
		void SetFillColor(Color value)
		{
			m_fillColorUI = value;
			m_fillColorRD = ChartExtensions.ColorToRD(m_fillColorUI);
		}

		/// <summary>
		/// Removes the series from the owner view's area series list when it has been destroyed.
		/// </summary>
		internal override void ImplDispose(ChartNode refNode)
		{
			ViewPolar.ViewPolar view = this.m_Parent as ViewPolar.ViewPolar;
			// Removes the series from the view's area list only once it is marked destroyed. The
			// cast throws if refNode is not an AreaSeriesPolar.
			if (this.m_bIsDisposed && view != null && view.m_listAreaSeriesPolar != null)
				view.m_listAreaSeriesPolar.Remove((AreaSeriesPolar)refNode);
		}

		#region ILegendBoxItem Members

		void ILegendBoxItem.whdex(int x, int y, int width, int height, bool seriesTypeChanged, IRenderingEngine renderingEngine, LegendBoxBase lightningGauge)
		{
			if (m_legendAreaData == null || seriesTypeChanged)
			{
				// Builds the filled rectangle centred on (x + width/2, y) with the 0.5, 0.5
				// anchor, using the fill colour for both colour arguments.
				renderingEngine.MakeRectangle(new RenderingDefinitions.PointFloat(0.5f, 0.5f), new RenderingDefinitions.PointFloat(x + width / 2, y), width, height, 0, m_fillColorRD, m_fillColorRD, ref m_legendAreaData);
			}
			// render
			var rect = new RectangleRD(x, y - height / 2, width, height);
			if (LightningChart.ibiqq(lightningGauge, ref rect, false))
			{
				var prev = renderingEngine.GetClipRect();
				renderingEngine.SetClipRect(rect);
				renderingEngine.DrawWithDrawData(m_legendAreaData);

				renderingEngine.SetClipRect(prev);
			}
			// The area swatch is drawn first so the base line and marker are drawn on top of it.
			OnRenderLegendBox(x, y, width, height, seriesTypeChanged, renderingEngine, lightningGauge);
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Converts the value of this instance to a String representation.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		#endregion
	}
	#endregion
}
