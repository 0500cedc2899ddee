/*
 * Adds a rendering step to a settings-aware chart node. The explicit lnfcc.wgokw hands the engine
 * straight to the abstract Render, which each subclass supplies.
 */
using ElvaRo.RenderingEngine;
using System.Runtime.CompilerServices;

namespace ElvaRo.WPF.Charting
{
	internal abstract class RenderableUiSettingsNode : UiSettingsChartNode, lnfcc
	{
		internal RenderableUiSettingsNode()
			: this(null, null)
		{
		}

		internal RenderableUiSettingsNode(IChartNode parent, IUiSettings uiSettings)
			: base(parent, uiSettings)
		{
		}

		void lnfcc.wgokw(IRenderingEngine renderingEngine)
		{
			Render(renderingEngine);
		}

		internal abstract void Render(IRenderingEngine renderingEngine);
	}
}
