using ElvaRo.WPF.BindableCharting.Views.ViewPolar;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Layout of a polar legend box; ViewPolar.CalculateLegendBoxRenderingSpecs fills it.
	/// </summary>
	internal class LegendBoxPolarRenderingSpecs : LegendBoxRenderingSpecsBase
	{
		internal LegendBoxPolarRenderingSpecs(LegendBoxPolar legendBox, LightningChart.delegateMeasureString measureString, float dpiCoeff, int itemTextHeight)
			: base(legendBox, measureString, dpiCoeff, itemTextHeight)
		{
			fontCategory = legendBox.m_fontCategory;
		}
	}
}
