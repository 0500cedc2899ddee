// Out of the build: first-commit members of View3D.PropertyChanges.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.RenderingDefinitions;
using System.Linq;
using ElvaRo.WPF.ChartingMVVM.Titles;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	public partial class View3D
	{
		/// <summary>
		/// Works out every size and margin the 3D legend box needs for this view. The data is
		/// created first so that callers always get a usable object. If the chart is not a
		/// LanneRen, the data is returned with only its initial values and no series are measured.
		/// </summary>
		internal LegendBoxSizeData m_dLegendBox3DMarginSize5(float fDpiScale, LightningChart.RenderContext currencyCtrl)
		{
			LegendBoxSizeData legendBoxSizeData = new LegendBoxSizeData(this.m_legendBox3D, currencyCtrl, fDpiScale);
			LightningChart chart = this.m_chart5 as LightningChart;
			if (chart == null)
				return legendBoxSizeData;
			List<SeriesBase3D> listSeries3D = this.GetAll3DSeries();
			// Any non-surface series shown in the legend turns off bDrawLineAndBarColor. One such
			// series is enough, so the loop stops at the first match. The flag is read again by
			// the surface scale and series margin calculations below, so it must be settled before
			// them.
			foreach (SeriesBase3D series3D in listSeries3D)
			{
				if (!(series3D is SurfaceSeries3DBase) && series3D.m_bShowInLegendBox)
				{
					legendBoxSizeData.bDrawLineAndBarColor = false;
					break;
				}
			}
			LegendBox3D legendBoxMarginSizeMethodAbstract = this.m_legendBox3D;
			int iLargestLineWidth = 0;
			int iLargestLineHeight = 0;
			int iMarkingHeight = 0;
			int iMarkingHeight2 = 0;
			int legendBoxIdealRowCount = 0;
			int iLegendBoxLongestRow = 0;
			// The border is counted twice, once for each side of the scale. For example, a border
			// of 2 gives 4.
			int iScaleBorderWidth = this.m_legendBox3D.m_legendBoxSurfaceScale.m_iScaleBorderWidth * 2;
			bool bHasGradientPalette = false;
			{
				List<SurfaceSeries3DBase> allSurfaceSeries3D = this.GetAll3DSurfaceSeries();
				// Surface scales are shown only when at least one surface series exists and the
				// scale is visible. Everything in the surface branch below depends on this flag.
				legendBoxSizeData.bShowSurfaceScales = allSurfaceSeries3D.Count > 0 && legendBoxMarginSizeMethodAbstract.m_legendBoxSurfaceScale.m_bVisible;
				foreach (SurfaceSeries3DBase surfaceSeries3D in allSurfaceSeries3D)
				{
					// Surface series hidden from the legend, or without a mesh, add nothing to the
					// scale or title measurements.
					if (surfaceSeries3D.m_bShowInLegendBox && surfaceSeries3D.m_mesh != null)
					{
						BorderedFilledTitle seriesTitle = null;
						ValueRangePalette palette = null;
						// This stays empty when the mesh has no units, and the scale is then
						// measured without a unit label.
						string sScaleUnitString = "";
						if (surfaceSeries3D is WaterfallSeries3D)
						{
							WaterfallSeries3D waterfallSeries = surfaceSeries3D as WaterfallSeries3D;
							seriesTitle = waterfallSeries.m_title;
							palette = waterfallSeries.m_palette;
							if (waterfallSeries.m_mesh.m_units != null)
								sScaleUnitString = waterfallSeries.m_mesh.m_units.m_strTitleText;
						}
						else if (surfaceSeries3D is SurfaceGridSeries3D)
						{
							SurfaceGridSeries3D sfSeries = surfaceSeries3D as SurfaceGridSeries3D;
							seriesTitle = sfSeries.m_title;
							palette = sfSeries.m_palette;
							if (sfSeries.m_mesh.m_units != null)
								sScaleUnitString = sfSeries.m_mesh.m_units.m_strTitleText;
						}
						else if (surfaceSeries3D is SurfaceMeshSeries3D)
						{
							SurfaceMeshSeries3D sfSeries = surfaceSeries3D as SurfaceMeshSeries3D;
							seriesTitle = sfSeries.m_title;
							palette = sfSeries.m_palette;
							if (sfSeries.m_mesh.m_units != null)
								sScaleUnitString = sfSeries.m_mesh.m_units.m_strTitleText;
						}

						// The ref arguments are running maxima and totals across all surface
						// series. CalcSurfaceScaleMarginSize2 reads their final values after the
						// loop, so it must not be moved inside it.
						if (legendBoxSizeData.bShowSurfaceScales)
						{
							LegendBoxMarginCalculator.CalcSurfaceScaleMarginSize(legendBoxMarginSizeMethodAbstract, legendBoxMarginSizeMethodAbstract.m_legendBoxSurfaceScale, legendBoxSizeData.bDrawLineAndBarColor, legendBoxMarginSizeMethodAbstract.m_layout, 4, legendBoxSizeData.iTitleLeftMargin, legendBoxSizeData.iTitleTopMargin, legendBoxSizeData.iTitleRightMargin, iScaleBorderWidth, surfaceSeries3D, palette, seriesTitle, sScaleUnitString, currencyCtrl,
								ref legendBoxSizeData.iTitleMarginRight, ref legendBoxSizeData.iSeriesTitleMarginRight, ref legendBoxSizeData.iSeriesTitleMarginBottom, ref legendBoxSizeData.iSeriesTitleMarginLeft,
								ref iMarkingHeight2, ref iMarkingHeight, ref iLargestLineWidth, ref iLargestLineHeight, ref legendBoxIdealRowCount, ref iLegendBoxLongestRow,
								ref legendBoxSizeData.iUnitValueColumnSpan, ref legendBoxSizeData.iUnitValueRowSpan, ref legendBoxSizeData.iVerticalValueLinesInTitle);

							// Uses OR so that one gradient palette among the series is enough to
							// set the flag.
							bHasGradientPalette |= LegendBoxMarginCalculator.IsGradientPalette(palette);
						}
						else
						{
							// With scales hidden, only the number of title lines matters. The
							// largest line count over all series is kept. For example, "A\nB\nC"
							// gives 3.
							string[] sSeriesTitleRows = seriesTitle.m_strTitleText.Split('\n');
							if (legendBoxSizeData.iVerticalValueLinesInTitle < sSeriesTitleRows.Length)
								legendBoxSizeData.iVerticalValueLinesInTitle = sSeriesTitleRows.Length;
						}
					}
				}

				// Turns the values gathered per series into the final tick length, text distance
				// and text decrease. This runs once, after all surface series have been visited.
				if (legendBoxSizeData.bShowSurfaceScales)
				{
					LegendBoxMarginCalculator.CalcSurfaceScaleMarginSize2(legendBoxMarginSizeMethodAbstract, legendBoxMarginSizeMethodAbstract.m_legendBoxSurfaceScale, legendBoxSizeData.iTitleMarginRight, legendBoxSizeData.iSeriesTitleMarginRight, legendBoxSizeData.iSeriesTitleMarginBottom, legendBoxSizeData.iSeriesTitleMarginLeft,
						iMarkingHeight2, iMarkingHeight, iLargestLineWidth, iLargestLineHeight, legendBoxIdealRowCount, iLegendBoxLongestRow,
						legendBoxSizeData.iUnitValueColumnSpan, legendBoxSizeData.iUnitValueRowSpan, bHasGradientPalette, legendBoxSizeData.iTitleTopMargin, iScaleBorderWidth, currencyCtrl,
						ref legendBoxSizeData.fSubTicLineLength, ref legendBoxSizeData.fTextDistanceFromSubTicLine, ref legendBoxSizeData.fSurfaceScaleTextDecreasing);
				}

				// With no series at all, the row and column fields keep the values set when the
				// data was created, and only the final margins are computed.
				if (listSeries3D.Count > 0)
				{
					// The view coordinates and effective depths are refreshed only when
					// ViewCoordsUpToDate returns true.
					if (this.ViewCoordsUpToDate())
					{
						this.ViewCoordinatesToRDSix();
						this.GetEffectiveViewDepthsThree();
					}
					legendBoxSizeData.iColumnSpan = 1;
					// A column is at least as wide as the effective view width plus the text
					// margin on both sides, and at least as wide as the unit value row span.
					legendBoxSizeData.iMaxColumnWidth = Math.Max(legendBoxSizeData.iMaxColumnWidth, legendBoxSizeData.iEffectiveViewWidth + legendBoxSizeData.iTextRightMargin * 2);
					legendBoxSizeData.iMaxColumnWidth = Math.Max(legendBoxSizeData.iMaxColumnWidth, legendBoxSizeData.iUnitValueRowSpan);
					legendBoxSizeData.iMaxRowHeight = (int)legendBoxSizeData.iUnitValueColumnSpan;

					float fTempScaleWidth2 = legendBoxSizeData.iUnitValueColumnSpan;
					int iMaxTitleWidth = 0;
					int iMaxTitleWidthRows = 0;
					int iMaxTitleHeight = 0;
					int iMaxTitleHeightRows = 0;
					int iRowCount = 0;
					// In SeriesType mode each series type gets one category row, placed before its
					// entries. A type counts only if at least one of its series is shown, and the
					// break makes sure it is counted once.
					if (legendBoxMarginSizeMethodAbstract.m_enumCategorization == LegendBox3DCategorization.SeriesType)
					{
						// The point line and bar lists are checked for null here. The waterfall,
						// grid and mesh lists below are used without that check.
						if (this.m_listPointLineSeries3D != null)
						{
							foreach (PointLineSeries3D pointLineSeriesThree in this.m_listPointLineSeries3D)
							{
								if (pointLineSeriesThree.m_bShowInLegendBox)
								{
									Views.ViewBase.CalcSeriesRowCountAndLegendLen(currencyCtrl, legendBoxMarginSizeMethodAbstract.m_itemSeparatorPointLineSeriesCategory, legendBoxSizeData, ref legendBoxSizeData.bLineSeriesExists, ref iRowCount);
									break;
								}
							}
						}
						if (this.m_listBarSeries3D != null)
						{
							foreach (BarSeries3D barSeriesThree in this.m_listBarSeries3D)
							{
								if (barSeriesThree.m_bShowInLegendBox)
								{
									Views.ViewBase.CalcSeriesRowCountAndLegendLen(currencyCtrl, legendBoxMarginSizeMethodAbstract.m_itemSeparatorBarSeriesCategory, legendBoxSizeData, ref legendBoxSizeData.bBarSeriesExists, ref iRowCount);
									break;
								}
							}
						}
						foreach (WaterfallSeries3D waterfallSeriesThree in this.m_listWaterfallSeries3D)
						{
							if (waterfallSeriesThree.m_bShowInLegendBox)
							{
								Views.ViewBase.CalcSeriesRowCountAndLegendLen(currencyCtrl, legendBoxMarginSizeMethodAbstract.m_itemSeparatorWaterfallSeriesCategory, legendBoxSizeData, ref legendBoxSizeData.bWaterfallSeriesExists, ref iRowCount);
								break;
							}
						}
						foreach (SurfaceGridSeries3D surfaceGridSeriesThree in this.m_listSurfaceGridSeries3D)
						{
							if (surfaceGridSeriesThree.m_bShowInLegendBox)
							{
								Views.ViewBase.CalcSeriesRowCountAndLegendLen(currencyCtrl, legendBoxMarginSizeMethodAbstract.m_itemSeparatorSurfaceGridSeriesCategory, legendBoxSizeData, ref legendBoxSizeData.bGridSeriesExists, ref iRowCount);
								break;
							}
						}
						foreach (SurfaceMeshSeries3D surfaceMeshSeriesThree in this.m_listSurfaceMeshSeries3D)
						{
							if (surfaceMeshSeriesThree.m_bShowInLegendBox)
							{
								Views.ViewBase.CalcSeriesRowCountAndLegendLen(currencyCtrl, legendBoxMarginSizeMethodAbstract.m_itemSeparatorSurfaceMeshSeriesCategory, legendBoxSizeData, ref legendBoxSizeData.bMeshSeriesExists, ref iRowCount);
								break;
							}
						}
						if (0 < iMaxTitleHeightRows)
							iMaxTitleHeightRows += 8;
					}

					// Vertical and HorizontalRowSpan stack entries in rows. Every visible series
					// adds one row on top of any category rows counted above.
					if (legendBoxMarginSizeMethodAbstract.m_layout == LegendBoxLayout.Vertical
						|| legendBoxMarginSizeMethodAbstract.m_layout == LegendBoxLayout.HorizontalRowSpan)
					{
						foreach (SeriesBase3D series3D in listSeries3D)
						{
							SeriesTitle3DBase title = null;
							if (series3D is SurfaceSeries3DBase)
								title = (series3D as SurfaceSeries3DBase).m_title;
							else if (series3D is BarSeries3D)
								title = (series3D as BarSeries3D).m_title;
							else if (series3D is PointLineSeries3D)
								title = (series3D as PointLineSeries3D).m_title;
							if (series3D.m_bShowInLegendBox)
							{
								iRowCount++;
								RectangleRD bounds = ViewBase.CalculateLegendBoxSymbolBoundsUsingThree(currencyCtrl, legendBoxMarginSizeMethodAbstract, legendBoxSizeData, title.m_strTitleText);
								// The scale width is reset before each series, so fTempScaleWidth2
								// ends up holding the value from the last visible series only.
								fTempScaleWidth2 = (int)legendBoxSizeData.iUnitValueColumnSpan;
								LightningChart.CalcSeriesMarginSize(legendBoxMarginSizeMethodAbstract, currencyCtrl, legendBoxSizeData.bDrawLineAndBarColor, ref fTempScaleWidth2, ref iMaxTitleWidth, ref iMaxTitleHeight, ref iMaxTitleWidthRows, ref iLargestLineWidth, ref iLargestLineHeight, ref legendBoxIdealRowCount, ref iMarkingHeight, series3D, ref bounds);
							}
						}
						// The row height used later is the larger of that scale width and the
						// title height rows.
						legendBoxSizeData.iMaxRowHeight = Math.Max((int)fTempScaleWidth2, iMaxTitleHeightRows);
						legendBoxSizeData.iBoundingColumnCount = iRowCount;
						legendBoxSizeData.iColumnSpan = 1;
						// Only HorizontalRowSpan wraps. It does so when the total height would
						// exceed the texture height limit. For example, a row height of 100 with 7
						// rows gives 700. With a limit of 256, that gives a span of ceil(700/256)
						// = 3.
						if (legendBoxSizeData.iMaxRowHeight * iRowCount > chart.maxTextureHeight && legendBoxMarginSizeMethodAbstract.m_layout == LegendBoxLayout.HorizontalRowSpan)
						{
							legendBoxSizeData.iColumnSpan = (int)Math.Ceiling((float)legendBoxSizeData.iMaxRowHeight * iRowCount / chart.maxTextureHeight);
							// The span is capped at the row count, so no column is left empty.
							if (legendBoxSizeData.iColumnSpan > iRowCount)
								legendBoxSizeData.iColumnSpan = iRowCount;
							// Rows per column use floor. The loop below then widens the span until
							// span times rows covers every row. In the example, floor(7/3) = 2 and
							// 2*3 = 6 < 7, so the span grows to 4.
							legendBoxSizeData.iBoundingColumnCount = (int)Math.Floor((float)iRowCount / legendBoxSizeData.iColumnSpan);
							// This guard stops the loop from running when there are zero rows per
							// column, because the product could then never reach iRowCount.
							if (0 < legendBoxSizeData.iBoundingColumnCount)
							{
								while (legendBoxSizeData.iBoundingColumnCount * legendBoxSizeData.iColumnSpan < iRowCount)
									legendBoxSizeData.iColumnSpan++;
							}
						}
					}
					else
					{
						// In the other layouts entries run side by side, so the total width is
						// built up per visible series.
						int symbolMaxWidth = 0;
						foreach (SeriesBase3D series3D in listSeries3D)
						{
							SeriesTitle3DBase title = null;
							if (series3D is SurfaceSeries3DBase)
								title = (series3D as SurfaceSeries3DBase).m_title;
							else if (series3D is BarSeries3D)
								title = (series3D as BarSeries3D).m_title;
							else if (series3D is PointLineSeries3D)
								title = (series3D as PointLineSeries3D).m_title;

							if (series3D.m_bShowInLegendBox)
							{
								RectangleRD bounds = ViewBase.CalculateLegendBoxSymbolBoundsUsingThree(currencyCtrl, legendBoxMarginSizeMethodAbstract, legendBoxSizeData, title.m_strTitleText);
								fTempScaleWidth2 = (int)legendBoxSizeData.iUnitValueColumnSpan;
								// The same variable is passed twice here, so both ref outputs
								// write into legendBoxIdealRowCount.
								LightningChart.CalcSeriesMarginSize(legendBoxMarginSizeMethodAbstract, currencyCtrl, legendBoxSizeData.bDrawLineAndBarColor, ref fTempScaleWidth2, ref iMaxTitleWidth, ref iMaxTitleHeight, ref iMaxTitleWidthRows, ref iLargestLineWidth, ref iLargestLineHeight, ref legendBoxIdealRowCount, ref legendBoxIdealRowCount, series3D, ref bounds);

								// Each entry takes the wider of its title width and the column
								// width.
								if (iMaxTitleWidth < legendBoxSizeData.iMaxColumnWidth)
									symbolMaxWidth += legendBoxSizeData.iMaxColumnWidth;
								else
									symbolMaxWidth += iMaxTitleWidth;
							}
						}

						// In SeriesType mode each category header that is present adds one column
						// width.
						int iMaxColumnWidth = 0;
						if (legendBoxMarginSizeMethodAbstract.m_enumCategorization == LegendBox3DCategorization.SeriesType)
						{
							if (this.m_listPointLineSeries3D != null && 0 < this.m_listPointLineSeries3D.Count && legendBoxSizeData.bLineSeriesExists)
								iMaxColumnWidth += legendBoxSizeData.iMaxColumnWidth;
							if (this.m_listBarSeries3D != null && 0 < this.m_listBarSeries3D.Count && legendBoxSizeData.bBarSeriesExists)
								iMaxColumnWidth += legendBoxSizeData.iMaxColumnWidth;
							if (0 < this.m_listWaterfallSeries3D.Count && legendBoxSizeData.bWaterfallSeriesExists)
								iMaxColumnWidth += legendBoxSizeData.iMaxColumnWidth;
							if (0 < this.m_listSurfaceGridSeries3D.Count && legendBoxSizeData.bGridSeriesExists)
								iMaxColumnWidth += legendBoxSizeData.iMaxColumnWidth;
							if (0 < this.m_listSurfaceMeshSeries3D.Count && legendBoxSizeData.bMeshSeriesExists)
								iMaxColumnWidth += legendBoxSizeData.iMaxColumnWidth;
						}
						int fWidthUpdate = (int)iMaxColumnWidth + symbolMaxWidth;
						legendBoxSizeData.iMaxRowHeight = Math.Max((int)fTempScaleWidth2, iMaxTitleHeightRows);
						// The span is the total width divided by the column width, with the
						// fraction cut off. For example, 1000 / 300 gives 3.
						legendBoxSizeData.iColumnSpan = (int)((float)fWidthUpdate / legendBoxSizeData.iMaxColumnWidth);
						// Only VerticalColumnSpan wraps, and only past the texture width limit.
						if (fWidthUpdate > chart.maxTextureWidth && legendBoxMarginSizeMethodAbstract.m_layout == LegendBoxLayout.VerticalColumnSpan)
						{
							// For example, a width of 5000 with a limit of 2048 gives ceil = 3
							// bounding columns. With a column width of 200, the span is 5000/3/200
							// = 8.
							legendBoxSizeData.iBoundingColumnCount = (int)Math.Ceiling((float)fWidthUpdate / chart.maxTextureWidth);
							legendBoxSizeData.iColumnSpan = (int)((float)fWidthUpdate / legendBoxSizeData.iBoundingColumnCount / legendBoxSizeData.iMaxColumnWidth);
							if (0 < legendBoxSizeData.iColumnSpan)
							{
								// The right side uses integer division, 5000/200 = 25. Since 3*8 =
								// 24 < 25, the count grows to 4 so that every column fits. The
								// guard prevents a loop with no end when the span is 0.
								while (legendBoxSizeData.iBoundingColumnCount * legendBoxSizeData.iColumnSpan < fWidthUpdate / legendBoxSizeData.iMaxColumnWidth)
									legendBoxSizeData.iBoundingColumnCount++;
							}
						}
					}
				}
			}

			// The final margins come from the row, column and span values settled above. This runs
			// even when there are no series.
			LegendBoxMarginCalculator.CalcLegendBoxMarginSize2(this.m_chart5 as LightningChart, legendBoxMarginSizeMethodAbstract, legendBoxSizeData.iBoundingColumnCount, legendBoxSizeData.iMaxRowHeight, legendBoxSizeData.iColumnSpan, legendBoxSizeData.iMaxColumnWidth, out legendBoxSizeData.iLegendBoxLeftMargin, out legendBoxSizeData.iLegendBoxTopMargin, out legendBoxSizeData.iLegendBoxRightMargin, out legendBoxSizeData.iLegendBoxBottomMargin, legendBoxSizeData.iTextRightMargin);

			return legendBoxSizeData;
		}
	}
}
