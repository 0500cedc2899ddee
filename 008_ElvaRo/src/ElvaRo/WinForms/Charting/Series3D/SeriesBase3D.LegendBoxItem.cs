// The legend-box members of SeriesBase3D that ILegendBoxItem names and that only some of its subclasses implement (the
// subclasses re-implement them explicitly). The base's own defaults (no palette, not paletted): an item without a title,
// units, wireframe or icon of its own.
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;

namespace ElvaRo.WinForms.Charting.Series3D
{
	public abstract partial class SeriesBase3D
	{
		BorderedFilledTitle ILegendBoxItem.Title
		{
			get { return null; }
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

		bool ILegendBoxItem.HasWireframeEnabled
		{
			get { return false; }
		}

		void ILegendBoxItem.whdex(int x, int y, int width, int height, bool forceRecalculate, IRenderingEngine renderingEngine, LegendBoxBase legendBox)
		{
		}

		void ILegendBoxItem.whdey(int x, int y, int width, int height, gtawf graphics, LegendBoxBase legendBox)
		{
		}
	}
}
