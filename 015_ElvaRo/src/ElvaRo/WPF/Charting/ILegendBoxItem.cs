// ILegendBoxItem: the legend box item members that SeriesXY/BlockSeriesBase.cs implements.
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views;

namespace ElvaRo.WPF.Charting
{
	internal interface ILegendBoxItem
	{
		BorderedFilledTitle Title { get; }
		void whdex(int x, int y, int width, int height, bool forceRecalculate, IRenderingEngine renderingEngine, LegendBoxBase legendBox);
		void whdey(int x, int y, int width, int height, RenderDeviceGDIPlus graphics, LegendBoxBase legendBox);
	}
}
