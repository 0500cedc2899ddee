// ILegendBoxItem: joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/ILegendBoxItem.cs (the 015_ElvaRo flavour's copy); 017 and 018 hold none.
// Adapted to this flavour: namespace ElvaRo.WPF.ChartingMVVM.
// ILegendBoxItem: declared nowhere in 015 and 023; the 008 flavour's interface of the same name, cut to
// the members that this flavour's implementer (SeriesXY/BlockSeriesBase.cs) holds.
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;

namespace ElvaRo.WPF.ChartingMVVM
{
	internal interface ILegendBoxItem
	{
		BorderedFilledTitle Title { get; }
		void whdex(int x, int y, int width, int height, bool forceRecalculate, IRenderingEngine renderingEngine, LegendBoxBase legendBox);
		void whdey(int x, int y, int width, int height, RenderDeviceGDIPlus graphics, LegendBoxBase legendBox);
	}
}
