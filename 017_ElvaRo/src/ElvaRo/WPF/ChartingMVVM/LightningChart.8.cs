/*
 * Draws parts of the round and polar chart views: the polar legend box, the zoom selection
 * rectangles, the filled circular background shape, and rotated axis titles. DrawLegendBoxPolar
 * first builds two parallel lists: display rows (headers and titles) and the objects behind the
 * non-header rows. It then walks a grid of rows and columns, consuming both lists with separate
 * indexes, and gathers checkbox render items to draw afterwards under a scroll clip. DrawShape
 * clips its fill to a circle path only when the circle lies wholly inside a rectangle, and
 * DrawAxisTitle places a title along a radius, rotates it and queues its shadow items before the
 * title. All output goes through m_rd; the legend method opens a DirectX data-adding phase and
 * ends by clearing the clip rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.View2D;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Titles;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener
	{
		private void DrawLegendBoxPolar(CalculationHelperBasicPolar calculationHelper)
		{
			// Nothing is drawn without a renderer or a visible legend box; the data-adding phase
			// is not started in that case.
			if ((m_rd == null) || (m_viewPolar.m_legendBox == null) || (!m_viewPolar.m_legendBox.m_bVisible))
			{
				return;
			}
			// Opens the renderer's data-adding phase before any legend drawing; every path after
			// this point ends by clearing the clip rectangle.
			m_rd.BeginDirectxAddingData(false);

			LegendBoxPolar legendBox = m_viewPolar.m_legendBox as LegendBoxPolar;

			// The checkbox size is the base size scaled by mtuui and truncated to int, e.g. a base
			// of 12 with a factor of 1.5 gives 18.
			legendBox.m_iLegendBoxCheckBoxSize = (int)(legendBox.m_iLegendBoxCheckBoxSizeBase * mtuui);

			if (legendBox != null)
			{
				legendBox.UpdateCache(m_viewPolar);
			}

			// This fixed checkbox dimension of 5 is shared by the background, header and cell
			// rectangle calculations below.
			int iCheckBoxDimension = 5;

			// This list feeds the emptiness check below and the position-merged categorization,
			// but not the SeriesType or Axes branches.
			List<RoundItemBase> list = m_viewPolar.IncludedSeriesOfLegendBox();
			// The background is drawn even when no items follow.
			DrawLegendBoxBackground(legendBox, calculationHelper.m_positionInPixels, calculationHelper.m_positionInPixelsTRX, calculationHelper.m_positionInPixelsTRY, calculationHelper.m_iPlotDiameter, iCheckBoxDimension, false);

			// Items are laid out only if there is at least one included series or at least one
			// sector.
			if ((list.Count > 0) || ((m_viewPolar.m_listSectors != null) && (m_viewPolar.m_listSectors.Count > 0)))
			{
				// itemList holds every display row, headers included; items holds only the objects
				// of non-header rows, so items can be shorter than itemList and the two need
				// separate indexes.
				List<LegendBoxListItem> itemList = new List<LegendBoxListItem>();

				List<object> items = new List<object>();

				int i;
				int j;
				bool bPreDrawCheckerBox;
				bool bUseSeriesBackColorForCheckbox;
				// SeriesType groups rows by kind in a fixed order: area, point line, sector, then
				// intensity mesh. Each group can be preceded by a header row and is sorted
				// internally by legend position.
				if (legendBox.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
				{
					if (calculationHelper.m_bShowHeaderAreaSeries)
					{
						itemList.Add(new LegendBoxListItem(legendBox.m_strAreaSeriesHeader, RectangleRD.Empty, true));
					}

					// The area and point line lists are enumerated without a null check, so they
					// must be non-null here, unlike the sector and intensity lists below.
					foreach (AreaSeriesPolar areaSeries in m_viewPolar.m_listAreaSeriesPolar.Where(x => x.m_bShowInLegendBox).OrderBy(x => x.m_iLegendBoxItemPosition))
					{
						itemList.Add(new LegendBoxListItem(areaSeries.m_title.m_strTitleText, RectangleRD.Empty, false));

						items.Add(areaSeries);
					}

					if (calculationHelper.m_bShowHeaderLineSeries)
					{
						itemList.Add(new LegendBoxListItem(legendBox.m_strPointLineSeriesHeader, RectangleRD.Empty, true));
					}

					foreach (PointLineSeriesPolar pointLineSeries in m_viewPolar.m_listPolarLineSeries.Where(x => x.m_bShowInLegendBox).OrderBy(x => x.m_iLegendBoxItemPosition))
					{
						itemList.Add(new LegendBoxListItem(pointLineSeries.m_title.m_strTitleText, RectangleRD.Empty, false));

						items.Add(pointLineSeries);
					}

					if (calculationHelper.m_bShowHeaderSector)
					{
						itemList.Add(new LegendBoxListItem(legendBox.m_strSectorHeader, RectangleRD.Empty, true));
					}

					if (m_viewPolar.m_listSectors != null)
					{
						foreach (Sector sector in m_viewPolar.m_listSectors.Where(x => x.m_bShowInLegendBox).OrderBy(x => x.m_iLegendBoxItemPosition))
						{
							itemList.Add(new LegendBoxListItem(sector.m_title.m_strTitleText, RectangleRD.Empty, false));

							items.Add(sector);
						}
					}

					if (calculationHelper.m_bShowHeaderIntensityMesh)
					{
						itemList.Add(new LegendBoxListItem(legendBox.m_strIntensityMeshSeriesHeader, RectangleRD.Empty, true));
					}

					if (m_viewPolar.m_listIntensityGridSeries != null)
					{
						foreach (IntensityGridSeriesPolar series in m_viewPolar.m_listIntensityGridSeries.Where(x => x.m_bShowInLegendBox).OrderBy(x => x.m_iLegendBoxItemPosition))
						{
							itemList.Add(new LegendBoxListItem(series.m_title.m_strTitleText, RectangleRD.Empty, false));

							items.Add(series);
						}
					}
				}
				else if (legendBox.m_enumCategorization == PolarLegendBoxCategorization.Axes)
				{
					// Axes categorization emits one header row per axis, followed by that axis's
					// visible series. Every visible sector is then repeated under each axis.
					foreach (AxisPolar axis in m_viewPolar.m_listAxesPolar)
					{
						itemList.Add(new LegendBoxListItem(axis.m_title.m_strTitleText, RectangleRD.Empty, true));

						foreach (RoundItemBase series in m_viewPolar.SeriesAssociatedToAxisContinuous(axis).Where(x => x.m_bShowInLegendBox).OrderBy(x => x.m_iLegendBoxItemPosition))
						{
							itemList.Add(new LegendBoxListItem(series.m_title.m_strTitleText, RectangleRD.Empty, false));

							items.Add(series);
						}

						if (m_viewPolar.m_listSectors != null)
						{
							foreach (Sector sector in m_viewPolar.m_listSectors.Where(x => x.m_bShowInLegendBox).OrderBy(x => x.m_iLegendBoxItemPosition))
							{
								itemList.Add(new LegendBoxListItem(sector.m_title.m_strTitleText, RectangleRD.Empty, false));

								items.Add(sector);
							}
						}
					}
				}
				else
				{
					// Otherwise series and sectors are merged without headers and sorted by legend
					// position. OrderBy is stable, so on equal positions series stay ahead of
					// sectors because they come first in the concatenation.
					var series = list.Where(item => item.m_bShowInLegendBox).OrderBy(item => item.m_iLegendBoxItemPosition).Select(item => (Position: item.m_iLegendBoxItemPosition, Title: item.m_title.m_strTitleText, Item: (object)item));
					var sectors = (m_viewPolar != null) && (m_viewPolar.m_listSectors != null) ? m_viewPolar.m_listSectors.Where(item => item.m_bShowInLegendBox).Select(item => (Position: item.m_iLegendBoxItemPosition, Title: item.m_title.m_strTitleText, Item: (object)item)) : Enumerable.Empty<(int Position, string Title, object Item)>();

					var combined = series.Concat(sectors).OrderBy(x => x.Position).ToList();

					foreach (var item in combined)
					{
						itemList.Add(new LegendBoxListItem(item.Title, RectangleRD.Empty, false));
						items.Add(item.Item);
					}
				}

				// i advances only when a row consumed an object from items; j advances for every
				// row drawn.
				i = 0; // index to items
				j = 0; // index to itemList

				// This flag only nudges pixel positions below; it holds when mtuuo is set or GDI
				// rendering is triggered.
				bUseSeriesBackColorForCheckbox = (mtuuo || m_bTriggerGDIRender);

				// Horizontal layouts fill the grid row by row, left to right.
				if ((legendBox.m_layout == LegendBoxLayout.Horizontal) || (legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan))
				{
					// Scroll values are truncated to int and are zero when the scroll bar does not
					// exist.
					int iHorizontalScrollBarValue = (legendBox.m_horizontalScrollBar != null) ? (int)legendBox.m_horizontalScrollBar.Value : 0;
					int iVerticalScrollBarValue = (legendBox.m_verticalScrollBar != null) ? (int)legendBox.m_verticalScrollBar.Value : 0;

					List<TitleRenderItem> checkBoxItems = new List<TitleRenderItem>();
					// Draw row by row:
					for (int yDraw = 0; yDraw < calculationHelper.m_iTotalRows; yDraw++)
					{
						for (int xDraw = 0; xDraw < calculationHelper.m_iItemsInRows; xDraw++)
						{
							// The break leaves only the inner loop; each later row then breaks at
							// once, so running out of items ends drawing without error.
							if (j >= itemList.Count)
							{
								break;
							}

							// The header call sets bPreDrawCheckerBox through its out parameter,
							// which decides whether i advances past this row.
							if (itemList[j].m_bIsHeader)
							{
								DrawLegendBoxHeader(legendBox, calculationHelper.m_positionInPixels, calculationHelper.m_positionInPixelsTRX, xDraw, yDraw, calculationHelper.m_iCheckBoxLeftPosition, calculationHelper.m_iCheckBoxTopPosition, iHorizontalScrollBarValue, iVerticalScrollBarValue, iCheckBoxDimension, calculationHelper.m_fRightBound, legendBox.m_fTotalHeaderRowSize, itemList, j, out bPreDrawCheckerBox, checkBoxItems);
							}
							else
							{
								bPreDrawCheckerBox = true;

								ColorRD lineColor = legendBox.m_ItemContentColor;

								// Try to use series title color for checkmark border color
								object item = items[i];
								// roundItem is null for sectors, which are handled separately in
								// the colour choice.
								RoundItemBase roundItem = item as RoundItemBase;
								// With series title colours enabled, the checkbox border takes the
								// series or sector title colour; otherwise it keeps the legend's
								// item content colour.
								if (legendBox.m_bUseSeriesTitlesColors)
								{
									if (roundItem != null)
									{
										lineColor = roundItem.m_title.m_color;
									}
									else if (item is Sector sector)
									{
										lineColor = sector.m_title.m_color;
									}
								}

								bool useGradient = false;
								// A point line series gets a gradient entry when its colour style
								// is not Single and its palette has at least one step. An
								// intensity grid needs only a palette with steps. Everything else,
								// sectors included, uses the plain checkbox item.
								if (item is PointLineSeriesPolar pointLineSeriesPolar)
								{
									useGradient = (pointLineSeriesPolar.m_ColorStyle != PolarLineColorStyle.Single)
												  && (pointLineSeriesPolar.m_palette != null)
												  && (0 < pointLineSeriesPolar.m_palette.m_arrPaletteSteps.Count);
								}
								else if (item is IntensityGridSeriesPolar)
								{
									useGradient = (roundItem != null)
												  && (roundItem.m_palette != null)
												  && (0 < roundItem.m_palette.m_arrPaletteSteps.Count);
								}

								// Computes the pixel positions of the cell's rectangle, text,
								// checkbox and gradient from the grid cell (xDraw, yDraw), the
								// scroll offsets, the row height and whether headers exist.
								DrawRectangle_ForCalculatingLegendBoxListItemRectangles_Polar(legendBox, calculationHelper.m_positionInPixels, calculationHelper.m_positionInPixelsTRX, iCheckBoxDimension, iHorizontalScrollBarValue, iVerticalScrollBarValue, yDraw, xDraw, calculationHelper.m_iCheckBoxTopPosition, calculationHelper.m_iCheckBoxLeftPosition, calculationHelper.m_iRowHeight, calculationHelper.m_bHasHeaders, false, out int i32RectangleX, out int i32RectangleY, out int i32TextX, out int i32TextY, out int i32CheckerboxX, out int i32CheckerboxY, out int i32GradientX, out int i32GradientY, ref calculationHelper.m_txtlayoutValue);

								if (bUseSeriesBackColorForCheckbox)
								{
									// In this mode the item rectangle sits 2 pixels lower in
									// horizontal layouts.
									i32RectangleY += 2;
								}

								if (!useGradient)
								{
									DrawLegendBoxItem(m_viewPolar.m_legendBox, items[i], itemList[j].m_title, lineColor, calculationHelper.m_fontItems, i32TextX, i32TextY, legendBox.m_iLegendBoxCheckBoxSize, i32CheckerboxX, i32CheckerboxY, legendBox.m_checkBoxBorderColor, legendBox.m_checkBoxFillColor, i32RectangleX, i32RectangleY, legendBox.m_bShowCheckboxes, ref checkBoxItems);
								}
								else
								{
									// The gradient entry draws the palette instead of a checkbox,
									// with a fixed value of 4 and the PalettedByValue fill style,
									// and reuses the helper's shared text layouts by reference.
									DrawLegendBoxGradientItem(
										i32GradientX,
										i32GradientY,
										i32TextX,
										i32TextY,
										roundItem,
										calculationHelper.m_fontItems,
										roundItem.m_bVisible,
										roundItem.m_bShowInLegendBox,
										0.0,
										ColorRD.Transparent,
										SurfaceFillStyle.PalettedByValue,
										roundItem.m_title,
										roundItem.m_palette,
										roundItem.m_strUnitsText,
										4,
										calculationHelper.m_bShowPaletteBoundaries,
										ref calculationHelper.m_txtlayoutValue,
										ref calculationHelper.m_txtlayoutUnits,
										ref calculationHelper.m_txtlayoutNoValue,
										itemList, checkBoxItems,
										legendBox, true);
								}
							}

							// Skipping the increment for headers keeps items[i] aligned with the
							// next non-header row in itemList.
							if (bPreDrawCheckerBox)
							{
								i++;
							}
							j++;
						}
					}

					// Checkbox items gathered during the grid walk are drawn in one batch, clipped
					// to the scrollable area. The previous clip is restored afterwards, and
					// drawing is skipped when the clip rectangle has no area.
					RectangleRD scrollClipRect = GetScrollClipRect_Polar(legendBox, false);
					if ((scrollClipRect.Height > 0) && (scrollClipRect.Width > 0))
					{
						RectangleRD defaultClipRect = m_rd.GetClipRectangle();
						m_rd.SetClipRectangle(scrollClipRect);

						m_rd.DrawTitleItems(checkBoxItems, false);
						m_rd.SetClipRectangle(defaultClipRect);
					}
				}
				else if ((legendBox.m_layout == LegendBoxLayout.Vertical) || (legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan))
				{
					// Vertical layouts use the same item lists and indexes but fill column by
					// column, top to bottom.
					int iHorizontalScrollBarValue = (legendBox.m_horizontalScrollBar != null) ? (int)legendBox.m_horizontalScrollBar.Value : 0;
					int iVerticalScrollBarValue = (legendBox.m_verticalScrollBar != null) ? (int)legendBox.m_verticalScrollBar.Value : 0;

					List<TitleRenderItem> checkBoxItems = new List<TitleRenderItem>();

					// draw column by column:
					for (int xDraw = 0; xDraw < calculationHelper.m_iItemsInRows; xDraw++)
					{
						for (int yDraw = 0; yDraw < calculationHelper.m_iTotalRows; yDraw++)
						{
							if (j >= itemList.Count)
							{
								break;
							}
							// Reset before each row; both the header and item paths assign it
							// again.
							bPreDrawCheckerBox = false;

							if (itemList[j].m_bIsHeader)
							{
								DrawLegendBoxHeader(legendBox, calculationHelper.m_positionInPixels, calculationHelper.m_positionInPixelsTRX, xDraw, yDraw, calculationHelper.m_iCheckBoxLeftPosition, calculationHelper.m_iCheckBoxTopPosition, iHorizontalScrollBarValue, iVerticalScrollBarValue, iCheckBoxDimension, calculationHelper.m_fRightBound, legendBox.m_fTotalHeaderRowSize, itemList, j, out bPreDrawCheckerBox, checkBoxItems);
							}
							else
							{
								bPreDrawCheckerBox = true;

								ColorRD lineColor = legendBox.m_ItemContentColor;

								// Try to use series title color for checkmark border color
								object item = items[i];
								RoundItemBase roundItem = item as RoundItemBase;
								if (legendBox.m_bUseSeriesTitlesColors)
								{
									if (roundItem != null)
									{
										lineColor = roundItem.m_title.m_color;
									}
									else if (item is Sector sector)
									{
										lineColor = sector.m_title.m_color;
									}
								}

								bool useGradient = false;
								if (item is PointLineSeriesPolar pointLineSeriesPolar)
								{
									useGradient = (pointLineSeriesPolar.m_ColorStyle != PolarLineColorStyle.Single)
												  && (pointLineSeriesPolar.m_palette != null)
												  && (0 < pointLineSeriesPolar.m_palette.m_arrPaletteSteps.Count);
								}
								else if (item is IntensityGridSeriesPolar)
								{
									useGradient = (roundItem != null)
												  && (roundItem.m_palette != null)
												  && (0 < roundItem.m_palette.m_arrPaletteSteps.Count);
								}

								DrawRectangle_ForCalculatingLegendBoxListItemRectangles_PolarVertical(legendBox, calculationHelper.m_positionInPixels, calculationHelper.m_positionInPixelsTRX, iCheckBoxDimension, iHorizontalScrollBarValue, iVerticalScrollBarValue, yDraw, xDraw, calculationHelper.m_iCheckBoxTopPosition, calculationHelper.m_iCheckBoxLeftPosition, calculationHelper.m_iRowHeight, calculationHelper.m_bHasHeaders, calculationHelper.m_bColumnSpan, out int i32RectangleX, out int i32RectangleY, out int i32TextX, out int i32TextY, out int i32CheckerboxX, out int i32CheckerboxY, out int i32GradientX, out int i32GradientY, ref calculationHelper.m_txtlayoutValue);

								// In this mode the checkbox and text move up 1 pixel and the
								// rectangle moves down 1 pixel.
								if (bUseSeriesBackColorForCheckbox)
								{
									i32CheckerboxY -= 1;
									i32TextY -= 1;
									i32RectangleY += 1;
								}

								if (!useGradient)
								{
									DrawLegendBoxItem(m_viewPolar.m_legendBox, items[i], itemList[j].m_title, lineColor, calculationHelper.m_fontItems, i32TextX, i32TextY, legendBox.m_iLegendBoxCheckBoxSize, i32CheckerboxX, i32CheckerboxY, legendBox.m_checkBoxBorderColor, legendBox.m_checkBoxFillColor, i32RectangleX, i32RectangleY, legendBox.m_bShowCheckboxes, ref checkBoxItems);
								}
								else
								{
									// The vertical gradient entry also takes the helper's gradient
									// width.
									DrawLegendBoxGradientItemVertical(
										i32GradientX,
										i32GradientY,
										roundItem,
										calculationHelper.m_fontItems,
										calculationHelper.m_iGradientWidth,
										false,
										i32TextX,
										i32TextY,
										roundItem.m_bVisible,
										roundItem.m_bShowInLegendBox,
										0.0,
										ColorRD.Transparent,
										SurfaceFillStyle.PalettedByValue,
										roundItem.m_title,
										roundItem.m_palette,
										roundItem.m_strUnitsText,
										4,
										calculationHelper.m_bShowPaletteBoundaries,
										ref calculationHelper.m_txtlayoutValue,
										ref calculationHelper.m_txtlayoutUnits,
										ref calculationHelper.m_txtlayoutNoValue,
										itemList, checkBoxItems,
										legendBox);
								}
							}

							// Same index rule as the horizontal layout: i follows only the rows
							// that consumed an item.
							if (bPreDrawCheckerBox)
							{
								i++;
							}
							j++;
						}
					}

					RectangleRD scrollClipRect = GetScrollClipRect_Polar(legendBox, false);
					if ((scrollClipRect.Height > 0) && (scrollClipRect.Width > 0))
					{
						RectangleRD defaultClipRect = m_rd.GetClipRectangle();
						m_rd.SetClipRectangle(scrollClipRect);

						m_rd.DrawTitleItems(checkBoxItems, false);
						m_rd.SetClipRectangle(defaultClipRect);
					}
				}
			}
			// Clears any clip rectangle so that later drawing is not limited to the legend area.
			m_rd.SetClipRectangle(RectangleRD.Empty);
		}

		/// <summary>
		/// Draws only for the SelectionRect panning style. The zoom-in rectangle gets an optional
		/// fill and then its frame, provided a zoom rectangle exists.
		/// </summary>
		private void DrawZoomRectangles(ViewRoundBase viewRound)
		{
			if (viewRound.m_enumPanning == ZoomPanDragStyle.SelectionRect)
			{
				ZoomPanOptionsRound zoomPanOptionsRound = viewRound.GetZoomPanOptionsRound();
				if (viewRound.m_rectangleZoom != RectangleRD.Empty)
				{
					if (zoomPanOptionsRound.m_zoomRectFill.m_enumStyle != SurfaceFillStyle.NoFill)
					{
						DrawFill(viewRound.m_rectangleZoom, zoomPanOptionsRound.m_zoomRectFill, false, RectangleRD.Empty);
					}
					m_rd.DrawRectangle(viewRound.m_rectangleZoomFrame);
				}

				// The zoom-out rectangle is drawn only when a right-to-left drag action is
				// configured and the rectangle is set.
				if ((zoomPanOptionsRound.m_rightToLeftZoomAction != RightToLeftDragAction.Nothing) && (viewRound.m_rectangleZoomOut != RectangleRD.Empty))
				{
					if (zoomPanOptionsRound.m_zoomOutRectFill.m_enumStyle != SurfaceFillStyle.NoFill)
					{
						DrawFill(viewRound.m_rectangleZoomOut, zoomPanOptionsRound.m_zoomOutRectFill, false, RectangleRD.Empty);
					}
					// Both the zoom frame and the zoom-out frame are outlined here.
					m_rd.DrawRectangle(viewRound.m_rectangleZoomFrame);
					m_rd.DrawRectangle(viewRound.m_rectangleZoomOutFrame);
				}
			}
		}

		/// <summary>
		/// Returns without drawing when the view has no fill or its fill style is NoFill.
		/// </summary>
		private void DrawShape(ViewRoundBase viewRound)
		{
			if ((viewRound.m_fillGraph == null) || (viewRound.m_fillGraph.m_enumStyle == SurfaceFillStyle.NoFill))
			{
				return;
			}
			// calculate position in pixels
			PointFloat pointShapePosition = viewRound.ShapePositionInPixels;
			float fShapeDiameter = viewRound.ShapeDiameterInPixels;
			float fShapeRadius = fShapeDiameter / 2.0f;
			bool bRegionSet = false;

			PointFloat[] polygon = new PointFloat[] {
					new PointFloat(0, 0),
					new PointFloat(mturc, 0),
					new PointFloat(mturc, mturb),
					new PointFloat(0, mturb) };

			// The circle counts as entirely within when it does not cross the rectangle from (0,0)
			// to (mturc, mturb).
			bool bEntirelyWithin = !MathRoutines.IsCircleCrossingPolygon(polygon, pointShapePosition, fShapeRadius);

			if (bEntirelyWithin)
			{
				// A full 0 to 2π circle path is set only in the entirely-within case, so that the
				// square fill below is limited to the disc.
				SetCircleAsPath(new PointFloat(pointShapePosition.X, pointShapePosition.Y), fShapeRadius, 0, 2 * Math.PI);
				bRegionSet = true;
			}

			// The fill rectangle is the circle's bounding square, e.g. centre (100,80) with
			// diameter 60 gives (70,50,60,60).
			RectangleRD rectFill = new RectangleRD(pointShapePosition.X - fShapeRadius, pointShapePosition.Y - fShapeRadius, 
			                           fShapeDiameter, fShapeDiameter);

			// The graph area rectangle is passed as the last argument to DrawFill.
			DrawFill(rectFill, viewRound.m_fillGraph, false, viewRound.m_rectangleGraphArea);

			if (bRegionSet)
			{
				// The path is removed only if this method set it, leaving any other path state
				// untouched.
				m_rd.UnsetPath();
			}
		}

		/// <summary>
		/// Builds the title position on a horizontal ray from the centre and then rotates it by
		/// fAngleOfRadius. The text angle is kept in 0 to 360 and turned so it never reads upside
		/// down. The title and its shadow items are appended to listItems and the title is
		/// returned.
		/// </summary>
		private TitleRenderItem DrawAxisTitle(ViewRoundBase viewRound, AxisRoundBase axis, RoundAxisTitle roundScalePartTitle,
			PointFloat centerOfCircleView, double dPlotRadius,
			double fAngleOfRadius, double dRingGap, ref List<TitleRenderItem> listItems)
		{
			TitleRenderItem axisTitle = null;
			// calculate title position
			RenderTextAlignment enumVertAlign = RenderTextAlignment.Center;
			RenderTextAlignment enumHorAlign = RenderTextAlignment.Center;

			float fAxisTitlePositionX = centerOfCircleView.X;
			float fAxisTitlePositionY = centerOfCircleView.Y;

			// With iAxisHeight fixed at 0, vertical alignment shifts the title only by its
			// distance from the axis, and only for Top or Bottom.
			int iAxisHeight = 0;
			int iAxisRadiusFromCenter = 0;

			// adjust for axis length
			switch (roundScalePartTitle.m_enumVertAlign)
				{
				case AlignmentVertical.Top:
					fAxisTitlePositionY -= iAxisHeight + roundScalePartTitle.m_iDistanceFromAxis; break;
				case AlignmentVertical.Bottom:
					fAxisTitlePositionY += iAxisHeight + roundScalePartTitle.m_iDistanceFromAxis; break;
				}

			// adjust for radial offset
			int iAxisCenterRadialOffset = (int)(dRingGap * dPlotRadius / 200);
			int iRange = (int)((dPlotRadius / 2) - iAxisCenterRadialOffset);
			iAxisRadiusFromCenter = (roundScalePartTitle.m_iRadialOffsetPercentage * iRange / 100) + roundScalePartTitle.m_iRadialOffsetPixels;
			fAxisTitlePositionX += iAxisCenterRadialOffset + iAxisRadiusFromCenter;

			// now we have a horizontal axis, we can rotate around the center:
			double axisAngle = fAngleOfRadius;
			// rotate the axis position and text angle according to "fAngleOfRadius":
			PointFloat axisTextPosition = new PointFloat(fAxisTitlePositionX, fAxisTitlePositionY);
			// The point is rotated while the angle is still in radians, before the conversion to
			// degrees below.
			AxisRoundBase.RotatePoint(centerOfCircleView, ref axisTextPosition, axisAngle);

			axisAngle = MathRoutines.RadiansAsDegrees(axisAngle);
			// For a reversed axis the title's extra angle is subtracted instead of added,
			// mirroring the rotation direction.
			if (axis.m_bReversed)
			{
				axisAngle -= roundScalePartTitle.m_dAngle;
			}
			else
			{
				axisAngle += roundScalePartTitle.m_dAngle;
			}
			// Adding 1800 keeps the result non-negative for angles down to -1800 degrees, because
			// C# % keeps the sign of the dividend; e.g. -30 becomes 1770 % 360 = 330.
			axisAngle = (axisAngle + 1800) %360;
			// Angles strictly between 90 and 270 are turned by 180 so the text stays upright, e.g.
			// 120 becomes 300.
			if ((axisAngle > 90) && (axisAngle < 270))
			{
				axisAngle = (axisAngle + 180) %360;
			}
			// The rotated position is truncated to whole pixels.
			fAxisTitlePositionX = (int)axisTextPosition.X;
			fAxisTitlePositionY = (int)axisTextPosition.Y;

			PointFloat pointTitlePosition = new PointFloat(fAxisTitlePositionX, fAxisTitlePositionY);
			// A manually positioned title ignores the computed position and uses the axis's stored
			// label location.
			if (roundScalePartTitle.m_bManualPositionToggle)
			{
				pointTitlePosition = axis.GetLabelLocationInPixels(roundScalePartTitle);
			}

			axisTitle = new TitleRenderItem(roundScalePartTitle, roundScalePartTitle, roundScalePartTitle.m_strTitleText,
				pointTitlePosition,
				roundScalePartTitle.m_fontTitle, roundScalePartTitle.m_color,
				enumHorAlign, enumVertAlign,
				axisAngle, ref roundScalePartTitle.m_txtlayout);

			// The highlight colour applies only while the mouse is over this title and its
			// highlight mode is not NoHighlight.
			if ((viewRound.m_mouseState.m_mouseOverItem == roundScalePartTitle) && (roundScalePartTitle.m_mouseHighlight != SeriesMouseHighlight.NoHighlight))
			{
				axisTitle.m_color = ChangeColorForMouseHighlight(roundScalePartTitle);
			}

			// Shadow items are appended ahead of the title, so they precede it in listItems.
			listItems.AddRange(roundScalePartTitle.m_shadow.GetTitlesPolar(axisTitle));

			listItems.Add(axisTitle);
			return axisTitle;
		}
	}
}
