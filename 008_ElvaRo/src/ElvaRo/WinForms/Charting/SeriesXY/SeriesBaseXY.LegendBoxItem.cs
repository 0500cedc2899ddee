// The legend-box members of SeriesBaseXY that ILegendBoxItem names and that only some of its subclasses implement (the
// subclasses re-implement them explicitly). The base's own defaults (no palette, not paletted): an item without
// units, wireframe or icon of its own; its title is the series' own (GetTitle).
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
	abstract public partial class SeriesBaseXY
	{
		BorderedFilledTitle ILegendBoxItem.Title
		{
			// The series' own title (GetTitle = GetSeriesTitle, which the subclasses override; ConstantLine overrides it as
			// GetTitle).
			get { return GetTitle(); }
		}

		BorderedFilledTitle ILegendBoxItem.YAxisUnits
		{
			get { return null; }
		}

		string ILegendBoxItem.UnitsText
		{
			get { return string.Empty; }
		}

		ColorRD ILegendBoxItem.ToneColor
		{
			get { return ColorRD.Transparent; }
		}

		SurfaceFillStyle ILegendBoxItem.SurfaceFillStyle
		{
			get { return default(SurfaceFillStyle); }
		}

		double ILegendBoxItem.ContourLineWidth
		{
			get { return 0; }
		}

		ColorRD ILegendBoxItem.ContourLineColor
		{
			get { return ColorRD.Transparent; }
		}

		double ILegendBoxItem.WireframeLineWidth
		{
			get { return 0; }
		}

		ColorRD ILegendBoxItem.WireframeLineColor
		{
			get { return ColorRD.Transparent; }
		}

		LinePattern ILegendBoxItem.WireframeLinePattern
		{
			get { return LinePattern.Solid; }
		}

		SurfaceWireframeType3D ILegendBoxItem.WireframeType3D
		{
			get { return SurfaceWireframeType3D.None; }
		}

		void ILegendBoxItem.whdex(int x, int y, int width, int height, bool forceRecalculate, IRenderingEngine renderingEngine, LegendBoxBase legendBox)
		{
		}

		void ILegendBoxItem.whdey(int x, int y, int width, int height, gtawf graphics, LegendBoxBase legendBox)
		{
		}
	}
}
