// Out of the build: first-commit method bodies of LightningChart.LegendBoxXY.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// UpdateLegendBoxXY (first commit)
		/// <summary>
		/// Draws one legend box of the XY view: background and border, then one cell per entry,
		/// then the collected intensity titles. Invisible boxes draw nothing.
		/// </summary>
		private void UpdateLegendBoxXY(int iLegendBoxIndex)
		{
			var lb = m_viewXY.m_listLegendBoxes[iLegendBoxIndex];
			if (!lb.m_bVisible)
				return;

			// Measurements must be refreshed first, because every position and size below is read
			// from m_internalOldLayoutPart.
			amxla(lb);

			int iX = lb.m_internalOldLayoutPart.iX;
			int iY = lb.m_internalOldLayoutPart.iY;
			// The user offset only shifts boxes placed outside the plot area.
			if (!lb.m_bShowInPlotArea && lb.m_offset != null)
			{
				iX += lb.m_offset.X;
				iY += lb.m_offset.Y;
			}

			// The drawn border is the box's own width plus the width added by the layout pass.
			int iBorderWidth = lb.m_iBorderWidth + lb.m_internalOldLayoutPart.iBorderWidth;
			UpdateBackgroundAndBorder(lb, iX, iY,
				lb.m_internalOldLayoutPart.iWidth, lb.m_internalOldLayoutPart.iHeight, iBorderWidth, false);

			// render series titels
			if ((lb.m_internalOldLayoutPart.seriesRenderingTitlesList != null && lb.m_internalOldLayoutPart.seriesRenderingTitlesList.Count > 0) ||
				(lb.m_internalOldLayoutPart.intensityStripsRenderingList != null && lb.m_internalOldLayoutPart.intensityStripsRenderingList.Count > 0))
			{
				// Stays true only when no non-intensity series is shown in this box. Only the
				// vertical layout uses it; the horizontal layout passes bHasIntensity in its
				// place.
				bool bDrawEmptySpace = true;

				if (lb.m_internalOldLayoutPart.seriesRenderingTitlesList != null)
				{
					foreach (var serie in lb.m_internalOldLayoutPart.seriesRenderingTitlesList)
					{
						if (!(serie is IntensitySeriesBase))
						{
							if (serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
							{
								bDrawEmptySpace = false;
								break;
							}
						}
					}
				}

				// dummy list to store empty lines to create space for intensity
				List<TextWithDimensions> listTextLayoutInfoDummy = new List<TextWithDimensions>();
				// Two parallel lists. listTextLayoutInfoDummy holds every entry, including
				// category headers (bIsCategory). listRenderedSeriesItem holds only the drawable
				// items, so the two indexes drift apart after each header.
				List<object> listRenderedSeriesItem = new List<object>();

				String str = "";

				if (lb.m_enumCategorization == LegendBoxCategorization.SeriesType)
				{
					AppendSeriesCategSortText(ref lb.m_internalOldLayoutPart, listTextLayoutInfoDummy, listRenderedSeriesItem, iLegendBoxIndex);
				}
				else if (lb.m_enumCategorization == LegendBoxCategorization.YAxes)
				{
					// i is the position of the axis in m_listYAxes and must match
					// m_iAssignYAxisIndex. A header is added only if at least one series of this
					// box is assigned to that axis.
					int i = 0;
					if (m_viewXY.m_listYAxes != null)
					{
						foreach (var yAxis in m_viewXY.m_listYAxes)
						{
							foreach (var serie in lb.m_internalOldLayoutPart.seriesRenderingTitlesList)
							{
								if (i == serie.m_iAssignYAxisIndex && serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
								{
									listTextLayoutInfoDummy.Add(new TextWithDimensions(yAxis.m_title.m_strTitleText, RectangleRD.Empty, true));
									break;
								}
							}

							foreach (var ser in m_viewXY.GetSeriesOfAxisY(yAxis))
							{
								String s;
								// A series is listed only when GetTitle returns true, and only
								// under the axis it is assigned to.
								if (ser.GetTitle(out s) && ser.m_iLegendBoxIndex == iLegendBoxIndex && ser.m_iAssignYAxisIndex == i)
								{
									listTextLayoutInfoDummy.Add(new TextWithDimensions(s, RectangleRD.Empty, false));
									listRenderedSeriesItem.Add(ser);
								}
							}
							i++;
						}
					} // PersistenceLayers
					// Persistent intensity layers are appended after all axes, even when
					// m_listYAxes is null. Only m_bShowTextInLegendBox selects them.
					foreach (var r in m_viewXY.m_listPersistentSeriesRenderingLayers)
					{
						if (r is PersistentSeriesRenderingIntensityLayer)
						{
							PersistentSeriesRenderingIntensityLayer l = r as PersistentSeriesRenderingIntensityLayer;
							if (l.m_bShowTextInLegendBox)
							{
								listTextLayoutInfoDummy.Add(new TextWithDimensions(l.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
								listRenderedSeriesItem.Add(r);
							}
						}
					}
				}
				else // LegendBoxCategorization.None
				{
					// Without categorization, there are no headers, so both lists stay
					// index-aligned.
					foreach (var serie in lb.m_internalOldLayoutPart.seriesRenderingTitlesList)
					{
						if (serie.GetTitle(out str))
						{
							listTextLayoutInfoDummy.Add(new TextWithDimensions(str, RectangleRD.Empty, false));
							listRenderedSeriesItem.Add(serie);
						}
					}

					foreach (var r in m_viewXY.m_listPersistentSeriesRenderingLayers)
					{
						if (r is PersistentSeriesRenderingIntensityLayer)
						{
							PersistentSeriesRenderingIntensityLayer l = r as PersistentSeriesRenderingIntensityLayer;
							if (l.m_bShowTextInLegendBox)
							{
								listTextLayoutInfoDummy.Add(new TextWithDimensions(l.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
								listRenderedSeriesItem.Add(r);
							}
						}
					}
				}

				// iCounterTextInfo advances every cell; iCounterSerie advances only when
				// bDrawElement is true.
				int iCounterTextInfo = 0;
				int iCounterSerie = 0;
				bool bHasIntensity = (lb.m_internalOldLayoutPart.intensityStripsRenderingList != null && lb.m_internalOldLayoutPart.intensityStripsRenderingList.Count > 0);
				bool bDrawIntensityScaleSpace = bHasIntensity && lb.m_legendBoxIntensityScale.m_bVisible;
				// Horizontal layouts fill row by row; the vertical branch below fills column by
				// column.
				if (lb.m_layout == LegendBoxLayout.Horizontal
					|| lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					int iHScrollValue = lb.m_horizontalScrollBar != null ? (int)lb.m_horizontalScrollBar.Value : 0;
					int iVScrollValue = lb.m_verticalScrollBar != null ? (int)lb.m_verticalScrollBar.Value : 0;
					List<TitleItem> qlistTitelItem = new List<TitleItem>();
					for (int r = 0; r < lb.m_internalOldLayoutPart.iCountRows; r++)
					{
						for (int c = 0; c < lb.m_internalOldLayoutPart.iCountColumns; c++)
						{
							bool bDrawElement;

							// break leaves only the inner loop. Each later outer pass breaks again
							// at once, so no cell is drawn once either list is exhausted.
							if (iCounterTextInfo >= listTextLayoutInfoDummy.Count || iCounterSerie >= listRenderedSeriesItem.Count)
								break;

							if (listTextLayoutInfoDummy[iCounterTextInfo].m_bCategoryTitle)
							{
								DrawPredefinedAppearanceCategoryTitels(lb, iX, iY, c, r, lb.m_internalOldLayoutPart.iColumnWidth,
									lb.m_internalOldLayoutPart.iRowHeight, iHScrollValue, iVScrollValue, iBorderWidth,
									lb.m_internalOldLayoutPart.iOuterMargin, lb.m_listRenderRectangles,
									listTextLayoutInfoDummy, iCounterTextInfo, out bDrawElement, qlistTitelItem);
							}
							else
							{
								bDrawElement = true;
								object ob = listRenderedSeriesItem[iCounterSerie];
								ColorRD cFont = lb.m_colorItemFont;
								if (lb.m_bUseSeriesTitlesColors)
								{
									// In this layout, a persistent layer's title font colour is
									// used too; the vertical branch does not do this.
									if (ob is SeriesBaseXY)
										cFont = (ob as SeriesBaseXY).GetSeriesColor();
									else if (ob is PersistentSeriesRenderingIntensityLayer)
										cFont = (ob as PersistentSeriesRenderingIntensityLayer).m_titleItem.m_colorFont;
								}

								int iCellX, iCellY, iGapTop, iGapBottom, iTextX, iTextY, iGapLeft, iGapRight;
								// rectSeries is passed by ref and updated per cell, so the next
								// cell starts from the previous result.
								AltGetTextGapPoints(lb, iX, iY, iBorderWidth, iHScrollValue, iVScrollValue, r, c, lb.m_internalOldLayoutPart.iRowHeight, lb.m_internalOldLayoutPart.iColumnWidth, lb.m_internalOldLayoutPart.innerMargin, bDrawIntensityScaleSpace,
									bHasIntensity, out iCellX, out iCellY, out iGapTop, out iGapBottom, out iTextX, out iTextY, out iGapLeft, out iGapRight, ref lb.m_internalOldLayoutPart.rectSeries);

								// intensitymesh and intensitygrid
								if (ob is IntensityGridSeries || ob is IntensityMeshSeries)
								{
									IntensitySeriesBase intensitySerie = ob as IntensitySeriesBase;
									DrawIntensitySerieStripLabels(iGapLeft, iGapRight, iGapTop, iGapBottom, intensitySerie,
										lb.m_internalOldLayoutPart.palSwatch, intensitySerie.m_bVisible, intensitySerie.m_bShowInLegendBox,
										intensitySerie.m_contourLineStyle.m_dWidth, intensitySerie.m_contourLineColor,
										IntensityMeshSeries.GetSerieLineThickness(intensitySerie), intensitySerie.m_title, intensitySerie.m_palette,
										intensitySerie.m_strUnitsText, 4, lb.m_internalOldLayoutPart.rectSwatch, ref lb.m_internalOldLayoutPart.rectSeries,
										ref lb.m_internalOldLayoutPart.rectUnits, ref lb.m_internalOldLayoutPart.rectText, listTextLayoutInfoDummy, qlistTitelItem, lb);
								}
								else if (ob is PersistentSeriesRenderingIntensityLayer)
								{
									PersistentSeriesRenderingIntensityLayer persistentIntensityStrip = ob as PersistentSeriesRenderingIntensityLayer;
									DrawIntensitySerieStripLabels(iGapLeft, iGapRight, iGapTop, iGapBottom, persistentIntensityStrip,
										lb.m_internalOldLayoutPart.palSwatch, true, persistentIntensityStrip.m_bShowTextInLegendBox,
										0, ColorRD.White, SurfaceFillStyle.PalettedByY, persistentIntensityStrip.m_titleItem.m_colorBitmapImageTint,
										persistentIntensityStrip.m_palette, persistentIntensityStrip.m_strUnitsText, 4, lb.m_internalOldLayoutPart.rectSwatch, ref lb.m_internalOldLayoutPart.rectSeries,
										ref lb.m_internalOldLayoutPart.rectUnits, ref lb.m_internalOldLayoutPart.rectText, listTextLayoutInfoDummy, qlistTitelItem, lb);
								}
								else
								{
									amxzv(lb, ob as SeriesBaseXY, listTextLayoutInfoDummy[iCounterTextInfo].m_strText, cFont,
										lb.m_internalOldLayoutPart.palSwatch, iGapTop, iGapBottom, lb.m_itemFont, iTextX, iTextY,
										lb.m_iSwatchWidth, lb.m_iSwatchHeight, iCellX, iCellY, lb.m_bShowCheckboxes, ref qlistTitelItem);
								}
							}
							// A category cell may report bDrawElement false. In that case the
							// series index stays put while the text index moves on.
							if (bDrawElement)
								iCounterSerie++;
							iCounterTextInfo++;
						}
					}

					// intensity title
					RectangleRD rdIntensityTitleRect = GetLegendBoxContentRect(lb, false);
					// Intensity titles gathered during the cell loop are drawn only into a
					// non-empty work area. The previous viewport is restored afterwards so later
					// drawing is not clipped to the legend box.
					if (rdIntensityTitleRect.Height > 0 && rdIntensityTitleRect.Width > 0)
					{
						RectangleRD rdVp = m_rd.GetClipRect();
						m_rd.SetViewPort(rdIntensityTitleRect);
						m_rd.DrawTextItems(qlistTitelItem, false);
						m_rd.SetViewPort(rdVp);
					}

					// The title items are created anew on every call and are disposed once drawn.
					foreach (TitleItem t in qlistTitelItem)
					{
						t.Dispose();
					}
				}
				else
				{
					int iHScrollValue = lb.m_horizontalScrollBar != null ? (int)lb.m_horizontalScrollBar.Value : 0;
					int iVScrollValue = lb.m_verticalScrollBar != null ? (int)lb.m_verticalScrollBar.Value : 0;

					// fill titleitemlist to draw intensity title additionally
					List<TitleItem> qlistTitelItem = new List<TitleItem>();

					for (int c = 0; c < lb.m_internalOldLayoutPart.iCountColumns; c++)
					{
						for (int r = 0; r < lb.m_internalOldLayoutPart.iCountRows; r++)
						{
							bool bDrawElement;

							if (iCounterTextInfo >= listTextLayoutInfoDummy.Count || iCounterSerie >= listRenderedSeriesItem.Count)
								break;

							if (listTextLayoutInfoDummy[iCounterTextInfo].m_bCategoryTitle)
							{
								DrawPredefinedAppearanceCategoryTitels(lb, iX, iY, c, r, lb.m_internalOldLayoutPart.iColumnWidth,
									lb.m_internalOldLayoutPart.iRowHeight, iHScrollValue, iVScrollValue, iBorderWidth,
									lb.m_internalOldLayoutPart.iOuterMargin, lb.m_listRenderRectangles,
									listTextLayoutInfoDummy, iCounterTextInfo, out bDrawElement, qlistTitelItem);
							}
							else
							{
								object ob = listRenderedSeriesItem[iCounterSerie];
								bDrawElement = true;
								ColorRD cFont = lb.m_colorItemFont;
								// Only SeriesBaseXY items take their own colour here. Persistent
								// layers keep m_colorItemFont.
								if (lb.m_bUseSeriesTitlesColors && ob is SeriesBaseXY)
									cFont = (ob as SeriesBaseXY).GetSeriesColor();

								int iCellX, iCellY, iGapTop, iGapBottom, iTextX, iTextY, iGapLeft, iGapRight;
								// The vertical gap calculation takes bDrawEmptySpace, not
								// bHasIntensity.
								AltGetTextGapPointsVertical(lb, iX, iY, iBorderWidth, iHScrollValue, iVScrollValue, r, c, lb.m_internalOldLayoutPart.iRowHeight, lb.m_internalOldLayoutPart.iColumnWidth, lb.m_internalOldLayoutPart.innerMargin, bDrawIntensityScaleSpace,
									bDrawEmptySpace, out iCellX, out iCellY, out iGapTop, out iGapBottom, out iTextX, out iTextY, out iGapLeft, out iGapRight, ref lb.m_internalOldLayoutPart.rectSeries);

								// intensitymesh and intensitygrid
								if (ob is IntensityGridSeries || ob is IntensityMeshSeries)
								{
									IntensitySeriesBase intensitySerie = ob as IntensitySeriesBase;
									DrawIntensitySerieStripLabelsVertical(iGapLeft, iGapRight, intensitySerie,
										lb.m_internalOldLayoutPart.palSwatch, lb.m_internalOldLayoutPart.intensityScaleLayout, false, iGapTop, iGapBottom,
										intensitySerie.m_bVisible, intensitySerie.m_bShowInLegendBox,
										intensitySerie.m_contourLineStyle.m_dWidth, intensitySerie.m_contourLineColor,
										IntensityMeshSeries.GetSerieLineThickness(intensitySerie), intensitySerie.m_title, intensitySerie.m_palette,
										intensitySerie.m_strUnitsText, 4, lb.m_internalOldLayoutPart.rectSwatch, ref lb.m_internalOldLayoutPart.rectSeries,
										ref lb.m_internalOldLayoutPart.rectUnits, ref lb.m_internalOldLayoutPart.rectText, listTextLayoutInfoDummy, qlistTitelItem, lb);
								}
								else if (ob is PersistentSeriesRenderingIntensityLayer)
								{
									PersistentSeriesRenderingIntensityLayer persistentIntensityStrip = ob as PersistentSeriesRenderingIntensityLayer;
									DrawIntensitySerieStripLabelsVertical(iGapLeft, iGapRight, persistentIntensityStrip,
										lb.m_internalOldLayoutPart.palSwatch, lb.m_internalOldLayoutPart.intensityScaleLayout, false, iGapTop, iGapBottom,
										true, persistentIntensityStrip.m_bShowTextInLegendBox,
										0, ColorRD.White, SurfaceFillStyle.PalettedByY, persistentIntensityStrip.m_titleItem.m_colorBitmapImageTint,
										persistentIntensityStrip.m_palette, persistentIntensityStrip.m_strUnitsText, 4, lb.m_internalOldLayoutPart.rectSwatch, ref lb.m_internalOldLayoutPart.rectSeries,
										ref lb.m_internalOldLayoutPart.rectUnits, ref lb.m_internalOldLayoutPart.rectText, listTextLayoutInfoDummy, qlistTitelItem, lb);
								}
								else
								{
									amxzv(lb, ob as SeriesBaseXY, listTextLayoutInfoDummy[iCounterTextInfo].m_strText, cFont,
										lb.m_internalOldLayoutPart.palSwatch, iGapTop, iGapBottom, lb.m_itemFont, iTextX, iTextY,
										lb.m_iSwatchWidth, lb.m_iSwatchHeight, iCellX, iCellY, lb.m_bShowCheckboxes, ref qlistTitelItem);
								}
							}
							if (bDrawElement)
								iCounterSerie++;
							iCounterTextInfo++;
						}
					}

					// intensity title
					RectangleRD rdIntensityTitleRect = GetLegendBoxContentRect(lb, false);
					if (rdIntensityTitleRect.Height > 0 && rdIntensityTitleRect.Width > 0)
					{
						RectangleRD rdVp = m_rd.GetClipRect();
						m_rd.SetViewPort(rdIntensityTitleRect);
						m_rd.DrawTextItems(qlistTitelItem, false);
						m_rd.SetViewPort(rdVp);
					}

					// The title items are built per call and disposed after drawing.
					foreach (TitleItem t in qlistTitelItem)
					{
						t.Dispose();
					}
				}
			}
		}
}
}
