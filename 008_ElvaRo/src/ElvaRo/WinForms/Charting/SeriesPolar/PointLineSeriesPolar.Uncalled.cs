// Uncalled members of PointLineSeriesPolar.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// ManipulateLineColorForColorStyle overrides an empty session hook (SeriesBasePolar) that nothing calls; it reads m_iLineColorArgb, declared nowhere.
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.RenderingDefinitions;
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;

namespace ElvaRo.WinForms.Charting.SeriesPolar
{
	public partial class PointLineSeriesPolar : SeriesBasePolar, ILegendBoxItem
    {
		internal override ColorRD ManipulateLineColorForColorStyle()
		{
			ColorRD result;
			// With the LineStyle colour style and a subscriber, the colour comes from the
			// handler's last output when CalcColor succeeds; otherwise the base rule applies.
			if (m_ColorStyle == PolarColorStyle.LineStyle && IsCustomLinePointColorsAndShapingSubscribedTo() && ChartTools.AssignColor(m_coordsAndColorSetByUser, m_colorsSetByUser, m_iLineColorArgb, out result))
			{
				return result;
			}
			return base.ManipulateLineColorForColorStyle();
		}

    }
}
