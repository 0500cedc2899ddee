using ElvaRo.WPF.BindableCharting.Views.ViewPie3D;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Layout of a 3D pie legend box; ViewPie3D.CalculateLegendBoxRenderingSpecs fills it.
	/// </summary>
	internal class LegendBoxPie3DRenderingSpecs : LegendBoxRenderingSpecsBase
	{
		internal LegendBoxPie3DRenderingSpecs(LegendBoxPie3D lbox, LightningChart.delegateMeasureString measureString, float dpiCoeff, int maxHeightOfSliceTitle)
			: base(lbox, measureString, dpiCoeff, maxHeightOfSliceTitle)
		{
		}
	}
}
