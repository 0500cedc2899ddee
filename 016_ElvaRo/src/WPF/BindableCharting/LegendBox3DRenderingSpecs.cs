using ElvaRo.WPF.BindableCharting.Views.View3D;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Layout of a 3D legend box: which series-type headings and surface scales it shows.
	/// </summary>
	internal class LegendBox3DRenderingSpecs : LegendBoxRenderingSpecsBase
	{
		internal bool bShowSurfaceScales, bHasOnlySurfaceSeries, bShowPointLineSeriesCategory, bShowBarSeriesCategory,
			bShowSurfaceGridSeriesCategory, bShowSurfaceMeshSeriesCategory, bShowWaterfallSeriesCategory;

		internal LegendBox3DRenderingSpecs(LegendBox3D legendBox, LightningChart.delegateMeasureString measureString, float dpiCoeff, int itemTextHeight)
			: base(legendBox, measureString, dpiCoeff, itemTextHeight)
		{
			fontCategory = legendBox.m_fontCategory;
		}
	}
}
