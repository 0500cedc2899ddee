using System.Collections;
using System.Collections.Generic;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Layout of an XY legend box. The constructor finds which series-type headings the box shows:
	/// each type with a series shown in this box.
	/// </summary>
	internal class LegendBoxXYRenderingSpecs : LegendBoxRenderingSpecsBase
	{
		internal IList<SeriesBaseXY> listAllSeries;
		internal List<object> listIntensityAndPersistentSeries;
		internal bool bShowFreeformPointLineSeriesCategory, bShowPointLineSeriesCategory, bShowSampleDataSeriesCategory,
			bShowSampleDataBlockSeriesCategory, bShowConstantLinesCategory, bShowBarSeriesCategory, bShowBandsCategory,
			bShowAreasCategory, bShowHighLowsCategory, bShowIntensityGridSeriesCategory, bShowIntensityMeshSeriesCategory,
			bShowPolygonSeriesCategory, bShowStockSeriesCategory, bShowLineCollectionCategory, bShowPersistenceLayerCategory,
			bShowImageLayerCategory;

		internal LegendBoxXYRenderingSpecs(LegendBoxXY legendBox, LightningChart.delegateMeasureString measureString, float dpiCoeff, int itemTextHeight)
			: base(legendBox, measureString, dpiCoeff, itemTextHeight)
		{
			fontCategory = legendBox.m_fontCategory;
			ViewXY view = legendBox.m_owner as ViewXY;
			if (view == null)
				return;
			int index = view.m_listLegendBoxes.IndexOf(legendBox);
			bShowFreeformPointLineSeriesCategory = AnyShown(view.m_listFreeformPointLineSeries, index);
			bShowPointLineSeriesCategory = AnyShown(view.m_listPointLineSeries, index);
			bShowSampleDataSeriesCategory = AnyShown(view.m_listSampleDataSeries, index);
			bShowSampleDataBlockSeriesCategory = AnyShown(view.m_listSampleDataBlockSeries, index);
			bShowConstantLinesCategory = AnyShown(view.m_listConstantLineSeries, index);
			bShowBarSeriesCategory = AnyShown(view.m_listBarSeries, index);
			bShowBandsCategory = AnyShown(view.m_listBands, index);
			bShowAreasCategory = AnyShown(view.m_listAreaSeries, index);
			bShowHighLowsCategory = AnyShown(view.m_listHighLowSeries, index);
			bShowIntensityGridSeriesCategory = AnyShown(view.m_listIntensityGridSeries, index);
			bShowIntensityMeshSeriesCategory = AnyShown(view.m_listIntensityMeshSeries, index);
			bShowPolygonSeriesCategory = AnyShown(view.m_listPolygonSeries, index);
			bShowStockSeriesCategory = AnyShown(view.m_listStockStickSeries, index);
			bShowLineCollectionCategory = AnyShown(view.m_listLineCollections, index);
			// Persistence layers and image layers are listed whatever the box index, as the item
			// list (LanneRen.LegendBoxXYItems) lists them.
			if (view.m_listPersistentRenderingLayers != null)
				foreach (PersistentSeriesRenderingLayerBase layer in view.m_listPersistentRenderingLayers)
					if (layer is PersistentSeriesRenderingIntensityLayer && ((PersistentSeriesRenderingIntensityLayer)layer).m_bShowTextInLegendBox)
						bShowPersistenceLayerCategory = true;
			if (view.m_listImageLayers != null)
				foreach (ImageLayer layer in view.m_listImageLayers)
					if (layer.m_bShowInLegendBox)
						bShowImageLayerCategory = true;
		}

		/// <summary>
		/// True when the list holds a series shown in the legend box of the given index.
		/// </summary>
		private static bool AnyShown(IEnumerable list, int index)
		{
			if (list == null)
				return false;
			foreach (SeriesBaseXY series in list)
				if (series != null && series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
					return true;
			return false;
		}
	}
}
