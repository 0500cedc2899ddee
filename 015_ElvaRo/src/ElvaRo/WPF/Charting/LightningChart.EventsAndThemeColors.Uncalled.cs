// LightningChart: a member that nothing calls: moved verbatim from LightningChart.EventsAndThemeColors.cs
// (CreateEngineOptions). Private, no override/handler/event use; no file in 015/023 (nor XAML) calls it, and GraphWindowOptions,
// GraphWindowOptionsFactory and the chart's rbjay are declared in no part. Kept out of the build (exclude.txt); the README
// names it as an uncalled member on names no part declares.
using ElvaRo.RenderingDefinitions;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart
	{
		private GraphWindowOptions CreateEngineOptions()
		{
			// The engine options are derived from the render options, so those must exist first.
			if ((object)m_renderOptions == null)
			{
				throw new System.ArgumentException("Unexpected error. render options interface cannot be null.");
			}

			var engineOptions = GraphWindowOptionsFactory.rbhtt(m_renderOptions);
			engineOptions.rbgvn = rbjah;
			engineOptions.rbgvl = rbjay;
			engineOptions.rbgvm = new SizeFloat(DpiHelper.DpiXFactor, DpiHelper.DpiYFactor);
			engineOptions.rbgvk = IsDesignMode();
			return engineOptions;
		}
	}
}
