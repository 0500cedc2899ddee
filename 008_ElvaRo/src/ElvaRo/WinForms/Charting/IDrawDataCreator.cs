// IDrawDataCreator, implemented by RenderableChartNode (ChartNode.cs).
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Creates its draw data with the given rendering engine.
	/// </summary>
	internal interface IDrawDataCreator
	{
		void CreateDrawData(IRenderingEngine engine);
	}
}
