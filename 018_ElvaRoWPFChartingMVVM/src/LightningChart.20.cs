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
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IWeakEventListener, IChartNode, IChartNodeInt
	{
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

		/// <summary>
		/// Shortens text with a trailing "..." until it fits within seriesRect.X + seriesRect.Width
		/// - iTextGap. Null text is left unchanged. Text that already fits is returned unchanged.
		/// </summary>
		private void AppendCategIfTextLength(ref string text, FontRD font, MeasureTextDelegate measureText, ref RectangleRD seriesRect, int iTextGap)
		{
			if (text != null)
			{
				// For text of length 0 or 1, i is at most 0, and the text becomes "..." without
				// measuring.
				int i = text.Length - 1;

				if (i > 0)
				{
					string str = text;
					RectangleRD rectString = measureText(str, font); // size new text

					// shorten text until the whole text can be rendered into the rectangle
					while (seriesRect.Width + seriesRect.X - iTextGap < rectString.Width && i > 0)
					{
						// Example: for "Temperature" (11 chars), i starts at 10, and the first
						// candidate is Substring(0, 9) + "..." = "Temperatu...". Each further pass
						// drops one more character.
						i--;
						if (i > 0)
						{
							// append and measure
							str = text.Substring(0, i) + "...";
							rectString = measureText(str, font);
						}
						else
						{
							// Once no characters are left, "..." is used even if it does not fit.
							str = "...";
							break;
						}
					}
					text = str;
				}
				else
					text = "...";
			}
		}

		/// <summary>
		/// Builds the SeriesType categorization in a fixed type order. A header is added whenever
		/// its layoutPart flag is set, whether or not any series of that type passes the filter for
		/// this box.
		/// </summary>
		private void AppendSeriesCategSortText(ref LayoutPartCalculationData layoutPart, List<TextWithDimensions> textLayoutInfos, List<object> listRenderedSeriesItem, int iLegendBoxIndex)
		{
			if (layoutPart.m_bUseFreeformPointLineSerieses)
			{
				// Header texts are fixed labels, not series titles.
				textLayoutInfos.Add(new TextWithDimensions("FreeformPointLine", RectangleRD.Empty, true));
			}
			if (m_viewXY.m_listFreeformPointLineSeries != null)
			{
				foreach (var serie in m_viewXY.m_listFreeformPointLineSeries)
				{
					if (serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						textLayoutInfos.Add(new TextWithDimensions(serie.m_title.m_strTitleText, RectangleRD.Empty, false));
						listRenderedSeriesItem.Add(serie);
					}
				}
			}
			if (layoutPart.m_bUsePointLineSerieses)
			{
				textLayoutInfos.Add(new TextWithDimensions("PointLine", RectangleRD.Empty, true));
			}
			// This list, and those for ConstantLine, Area, HighLow, IntensityMesh and the
			// persistent layers, are enumerated without a null check, so they must exist.
			foreach (var serie in m_viewXY.m_listPointLineSeries)
			{
				if (serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
				{
					textLayoutInfos.Add(new TextWithDimensions(serie.m_title.m_strTitleText, RectangleRD.Empty, false));
					listRenderedSeriesItem.Add(serie);
				}
			}
			if (layoutPart.m_bUseSampleDataSerieses)
			{
				textLayoutInfos.Add(new TextWithDimensions("SampleData", RectangleRD.Empty, true));
			}
			if (m_viewXY.m_listSampleDataSeries != null)
			{
				foreach (var serie in m_viewXY.m_listSampleDataSeries)
				{
					if (serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						textLayoutInfos.Add(new TextWithDimensions(serie.m_title.m_strTitleText, RectangleRD.Empty, false));
						listRenderedSeriesItem.Add(serie);
					}
				}
			}
			if (layoutPart.m_bUseSampleDataBlockSerieses)
			{
				textLayoutInfos.Add(new TextWithDimensions("SampleDataBlockSeries", RectangleRD.Empty, true));
			}
			if (m_viewXY.m_listSampleDataBlockSeries != null)
			{
				foreach (var serie in m_viewXY.m_listSampleDataBlockSeries)
				{
					if (serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						textLayoutInfos.Add(new TextWithDimensions(serie.m_title.m_strTitleText, RectangleRD.Empty, false));
						listRenderedSeriesItem.Add(serie);
					}
				}
			}
			if (layoutPart.m_bUseConstantLineSerieses)
			{
				textLayoutInfos.Add(new TextWithDimensions("ConstantLine", RectangleRD.Empty, true));
			}
			foreach (var serie in m_viewXY.m_listConstantLineSeries)
			{
				if (serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
				{
					textLayoutInfos.Add(new TextWithDimensions(serie.m_title.m_strTitleText, RectangleRD.Empty, false));
					listRenderedSeriesItem.Add(serie);
				}
			}
			if (layoutPart.m_bUseBarSerieses)
			{
				textLayoutInfos.Add(new TextWithDimensions("Bar", RectangleRD.Empty, true));
			}
			if (m_viewXY.m_listBarSeries != null)
			{
				foreach (var serie in m_viewXY.m_listBarSeries)
				{
					if (serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						textLayoutInfos.Add(new TextWithDimensions(serie.m_title.m_strTitleText, RectangleRD.Empty, false));
						listRenderedSeriesItem.Add(serie);
					}
				}
			}
			if (layoutPart.m_bUseBands)
			{
				textLayoutInfos.Add(new TextWithDimensions("Band", RectangleRD.Empty, true));
			}
			if (m_viewXY.m_listBands != null)
			{
				foreach (var serie in m_viewXY.m_listBands)
				{
					if (serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						textLayoutInfos.Add(new TextWithDimensions(serie.m_title.m_strTitleText, RectangleRD.Empty, false));
						listRenderedSeriesItem.Add(serie);
					}
				}
			}
			if (layoutPart.m_bUseAreaSerieses)
			{
				textLayoutInfos.Add(new TextWithDimensions("Area", RectangleRD.Empty, true));
			}
			foreach (var serie in m_viewXY.m_listAreaSeries)
			{
				if (serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
				{
					textLayoutInfos.Add(new TextWithDimensions(serie.m_title.m_strTitleText, RectangleRD.Empty, false));
					listRenderedSeriesItem.Add(serie);
				}
			}
			if (layoutPart.m_bUseHighLowSerieses)
			{
				textLayoutInfos.Add(new TextWithDimensions("HighLow", RectangleRD.Empty, true));
			}
			foreach (var serie in m_viewXY.m_listHighLowSeries)
			{
				if (serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
				{
					textLayoutInfos.Add(new TextWithDimensions(serie.m_title.m_strTitleText, RectangleRD.Empty, false));
					listRenderedSeriesItem.Add(serie);
				}
			}
			if (layoutPart.m_bUseIntensityGridSerieses)
			{
				textLayoutInfos.Add(new TextWithDimensions("IntensityGrid", RectangleRD.Empty, true));
			}
			if (m_viewXY.m_listIntensityGridSeries != null)
			{
				foreach (var serie in m_viewXY.m_listIntensityGridSeries)
				{
					if (serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						textLayoutInfos.Add(new TextWithDimensions(serie.m_title.m_strTitleText, RectangleRD.Empty, false));
						listRenderedSeriesItem.Add(serie);
					}
				}
			}
			if (layoutPart.m_bUseIntensityMeshSerieses)
			{
				textLayoutInfos.Add(new TextWithDimensions("IntensityMesh", RectangleRD.Empty, true));
			}
			foreach (var serie in m_viewXY.m_listIntensityMeshSeries)
			{
				if (serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
				{
					textLayoutInfos.Add(new TextWithDimensions(serie.m_title.m_strTitleText, RectangleRD.Empty, false));
					listRenderedSeriesItem.Add(serie);
				}
			}
			if (layoutPart.m_bUsePolygonSerieses)
			{
				textLayoutInfos.Add(new TextWithDimensions("Polygon", RectangleRD.Empty, true));
			}
			if (m_viewXY.m_listPolygonSeries != null)
			{
				foreach (var serie in m_viewXY.m_listPolygonSeries)
				{
					if (serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						textLayoutInfos.Add(new TextWithDimensions(serie.m_title.m_strTitleText, RectangleRD.Empty, false));
						listRenderedSeriesItem.Add(serie);
					}
				}
			}
			if (layoutPart.m_bUseStockStickSerieses)
			{
				textLayoutInfos.Add(new TextWithDimensions("OHLC", RectangleRD.Empty, true));
			}
			if (m_viewXY.m_listStockStickSeries != null)
			{
				foreach (var serie in m_viewXY.m_listStockStickSeries)
				{
					if (serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						textLayoutInfos.Add(new TextWithDimensions(serie.m_title.m_strTitleText, RectangleRD.Empty, false));
						listRenderedSeriesItem.Add(serie);
					}
				}
			}
			if (layoutPart.m_bUseLineCollections)
			{
				textLayoutInfos.Add(new TextWithDimensions("LineCollection", RectangleRD.Empty, true));
			}
			if (m_viewXY.m_listLineCollections != null)
			{
				foreach (var serie in m_viewXY.m_listLineCollections)
				{
					if (serie.m_bShowInLegendBox && serie.m_iLegendBoxIndex == iLegendBoxIndex)
					{
						textLayoutInfos.Add(new TextWithDimensions(serie.m_title.m_strTitleText, RectangleRD.Empty, false));
						listRenderedSeriesItem.Add(serie);
					}
				}
			}
			if (layoutPart.m_bUsePersistentLayers)
			{
				textLayoutInfos.Add(new TextWithDimensions("Persistent", RectangleRD.Empty, true));
			}
			// Persistent layers are selected only by m_bShowTextInLegendBox; there is no legend
			// box index test.
			foreach (var r in m_viewXY.m_listPersistentSeriesRenderingLayers)
			{
				if (r is PersistentSeriesRenderingIntensityLayer)
				{
					PersistentSeriesRenderingIntensityLayer l = r as PersistentSeriesRenderingIntensityLayer;
					if (l.m_bShowTextInLegendBox)
					{
						textLayoutInfos.Add(new TextWithDimensions(l.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
						listRenderedSeriesItem.Add(r);
					}
				}
			}
		}

		// returns false if no intersection of rectangle and wa exists => rectangle is completely out of bounds of the wa
		private static bool AltLegendBoxXY_CalcIntersectedRect(LegendBoxBase lb, ref RectangleRD rdROrigIn, bool bImplementViewportSpace = false)
		{
			// Clips rdROrigIn in place to the work area, using inclusive edges (last pixel = X +
			// Width - 1). When false is returned, rdROrigIn may already be partly changed.
			RectangleRD waRect = GetLegendBoxContentRect(lb, bImplementViewportSpace);
			if (rdROrigIn.X < waRect.X)
			{
				// A rect whose last pixel lies on waRect.X or further left counts as outside.
				if (rdROrigIn.X + rdROrigIn.Width - 1 <= waRect.X)
					return false;
				// Example: waRect X=10, Width=100 (pixels 10..109); rect X=5, Width=20 (5..24)
				// becomes X=10, Width=15.
				rdROrigIn.Width -= waRect.X - rdROrigIn.X;
				rdROrigIn.X = waRect.X;
			}
			if (rdROrigIn.X + rdROrigIn.Width - 1 > waRect.X + waRect.Width - 1)
			{
				// A rect starting on or after the work area's last pixel counts as outside.
				if (rdROrigIn.X >= waRect.X + waRect.Width - 1)
					return false;
				// Example: waRect X=10, Width=100; rect X=100, Width=20 becomes Width = 10 + 100 -
				// 100 = 10, ending at pixel 109.
				rdROrigIn.Width = waRect.X + waRect.Width - rdROrigIn.X;
			}
			if (rdROrigIn.Y < waRect.Y)
			{
				// The same rules apply vertically, as for X above.
				if (rdROrigIn.Y + rdROrigIn.Height - 1 <= waRect.Y)
					return false;
				rdROrigIn.Height -= waRect.Y - rdROrigIn.Y;
				rdROrigIn.Y = waRect.Y;
			}
			if (rdROrigIn.Y + rdROrigIn.Height - 1 > waRect.Y + waRect.Height - 1)
			{
				if (rdROrigIn.Y >= waRect.Y + waRect.Height - 1)
					return false;
				rdROrigIn.Height = waRect.Y + waRect.Height - rdROrigIn.Y;
			}

			// A zero or negative size left after clipping means there is nothing to draw.
			if (rdROrigIn.Height <= 0 || rdROrigIn.Width <= 0)
				return false;

			return true;
		}
	}
}
