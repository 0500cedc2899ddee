using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// Layout of an XY legend box for one frame, held in LegendBoxXY.m_layoutResult: the layout
	/// calculator fills it (position, size, rows and columns, title and scale positions, the series
	/// and intensity layers shown), the chart's legend drawing and the MVVM docking read it.
	/// </summary>
	internal struct LegendBoxXYLayoutResult
	{
		internal int m_iX;
		internal int m_iY;
		internal int Width;
		internal int Height;
		/// <summary> Space between the border and the items. </summary>
		internal int m_iTitlesMargin;
		internal int m_iRowCount;
		internal int m_iRowHeight;
		internal int m_iColumnCount;
		internal int m_iColumnWidth;
		internal int m_iTitleTextHeight;
		internal int m_iTitleLineCount;
		internal int m_iMinCategoryWidth;
		internal int m_iTitleSizeDim2;
		internal RectangleRD m_rectCaptionFreeformLines, m_rectCaptionPointLines, m_rectCaptionSampleData,
			m_rectCaptionSampleDataBlocks, m_rectCaptionConstantLines, m_rectCaptionBars, m_rectCaptionBands,
			m_rectCaptionAreas, m_rectCaptionHighLows, m_rectCaptionIntensityGrids, m_rectCaptionIntensityMeshes,
			m_rectCaptionPolygons, m_rectCaptionStock, m_rectCaptionLineCollections, m_rectCaptionPersistenceLayers;
		/// <summary>
		/// Category headers the chart's legend pass shows (LightningChart.LegendBoxXY): set where the calculator measures the
		/// category caption; each layout result starts empty.
		/// </summary>
		internal bool m_bUseFreeformPointLineSerieses { get { return !m_rectCaptionFreeformLines.IsEmpty; } }
		internal bool m_bUsePointLineSerieses { get { return !m_rectCaptionPointLines.IsEmpty; } }
		internal bool m_bUseSampleDataSerieses { get { return !m_rectCaptionSampleData.IsEmpty; } }
		internal bool m_bUseSampleDataBlockSerieses { get { return !m_rectCaptionSampleDataBlocks.IsEmpty; } }
		internal bool m_bUseConstantLineSerieses { get { return !m_rectCaptionConstantLines.IsEmpty; } }
		internal bool m_bUseBarSerieses { get { return !m_rectCaptionBars.IsEmpty; } }
		internal bool m_bUseBands { get { return !m_rectCaptionBands.IsEmpty; } }
		internal bool m_bUseAreaSerieses { get { return !m_rectCaptionAreas.IsEmpty; } }
		internal bool m_bUseHighLowSerieses { get { return !m_rectCaptionHighLows.IsEmpty; } }
		internal bool m_bUseIntensityGridSerieses { get { return !m_rectCaptionIntensityGrids.IsEmpty; } }
		internal bool m_bUseIntensityMeshSerieses { get { return !m_rectCaptionIntensityMeshes.IsEmpty; } }
		internal bool m_bUsePolygonSerieses { get { return !m_rectCaptionPolygons.IsEmpty; } }
		internal bool m_bUseStockStickSerieses { get { return !m_rectCaptionStock.IsEmpty; } }
		internal bool m_bUseLineCollections { get { return !m_rectCaptionLineCollections.IsEmpty; } }
		internal bool m_bUsePersistentLayers { get { return !m_rectCaptionPersistenceLayers.IsEmpty; } }
		internal SharedFont m_fontCategory;
		internal SharedFont m_fontSeriesTitle;
		internal PointInt m_ptTitlePos;
		internal PointInt m_ptScalePos;
		internal PointInt m_ptTextsPos;
		internal IList<SeriesBaseXY> m_listSeries;
		internal List<object> m_listIntensityLayers;

		/// <summary>
		/// A fresh layout for the box (the calculator builds one for every box, hidden or not, and sets the sizes and
		/// positions itself): the fonts and the item margin from the legend box (bounds = border + 5).
		/// </summary>
		internal LegendBoxXYLayoutResult(LegendBoxXY legendBox, LightningChart.TextMeasureHandler measureText, float scaleFactor)
			: this()
		{
			m_fontSeriesTitle = legendBox.m_fontSeriesTitle;
			m_fontCategory = legendBox.m_fontCategory;
			m_iTitlesMargin = legendBox.m_iBorderWidth + 5;
		}
	}
}
