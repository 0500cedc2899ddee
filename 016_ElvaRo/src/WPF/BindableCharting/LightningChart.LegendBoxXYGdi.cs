/*
 * Renders the XY view's legend boxes and rectangle fills with the GDI rendering engine.
 * DrawLegendBoxViewXYGDI runs one vertical alignment pass, then hands each box index to
 * DrawLegendBoxXYGDI. That method positions the box, draws its frame, builds a list of title texts
 * with their owning series, and walks the grid cells in row-major or column-major order. Text is
 * collected into one batch and drawn clipped to the box's client area. DrawBoxOfLegendBoxGDI
 * paints a box and its shadow through DrawRectFillGDI and DrawColoredFillGDI, temporarily
 * repurposing m_viewXY.m_drawRoundGraphRectInside as the fill clip area and restoring it
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.ComponentModel.Design;
using Microsoft.Win32;
using ElvaRo;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.SeriesXY;

namespace ElvaRo.WPF.BindableCharting
{
	public sealed partial class LightningChart : ContentControl, IChartNode, IChartNodeInt, IWeakEventListener, IDisposable
	{
		#region GDI
		/// <summary>
		/// Fills a rectangle with the fill's colour or gradient and no rotation. When limitToGraph
		/// is set, the fill is clipped to m_viewXY.m_drawRoundGraphRectInside and the previous clip
		/// is restored afterwards. It returns without drawing if there is no GDI renderer, no fill,
		/// or the fill style is None.
		/// </summary>
		private void DrawRectFillGDI(RectangleRD rect, Fill fill, bool limitToGraph)
		{
			if(m_rdGDI == null || fill == null || fill.m_enumStyle == RectFillStyle.None) return;

			// Holds the clip to restore; it is only read when limitToGraph is true, so the empty
			// default is never applied.
			RectangleRD rectClipOld = GDIRectFEmpty;
			if(limitToGraph)
			{
				rectClipOld = m_rdGDI.GetClipRect();
				// DrawBoxOfLegendBoxGDI rewrites this graph rectangle before calling here, so for
				// legend boxes the clip is the box-plus-shadow area rather than the plot area.
				m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
			}

			PointFloat anchor = new PointFloat(0.5f, 0.5f);
			DrawColoredFillGDI(rect, anchor, 0, fill, true);

			if(limitToGraph)
				m_rdGDI.SetClipRect(rectClipOld);
		}

		/// <summary>
		/// Builds GDI draw data for a filled rectangle whose gradient angle is the object angle
		/// plus the fill's gradient direction, then draws it. Anchor is a fractional point in the
		/// rectangle, where (0.5, 0.5) is the centre, and it shifts the drawn centre away from the
		/// rectangle's geometric centre.
		/// </summary>
		private void DrawColoredFillGDI(RectangleRD rect, PointFloat anchor, double objectAngle, Fill fill, bool bRectangle)
		{
			PointFloat pointRectCenter = new PointFloat(rect.X + rect.Width / 2.0f, rect.Y + rect.Height / 2.0f);
			float width = rect.Width;
			float height = rect.Height;

			// Pointoffset from the rectangle's center
			PointFloat pointFAnchorCenterOffset = anchor;
			// The anchor's distance from the centre is scaled by the size. Example: width 100,
			// height 40, anchor (0.25, 0.75) gives an offset of (25, 10) before rotation.
			PointFloat pointFFillOffset = new PointFloat(( 0.50f - anchor.X)*width, (anchor.Y - 0.50f)*height);
			PointFloat pointFTrueFillOffset = MathRoutines.Rotate(new PointFloat(pointFFillOffset.X, pointFFillOffset.Y), -MathRoutines.DegreesAsRadians(-objectAngle));
			// The rotated offset is truncated to whole pixels. Y is subtracted, so a positive
			// offset Y moves the centre up on screen.
			pointRectCenter.X += (int)pointFTrueFillOffset.X;
			pointRectCenter.Y -= (int)pointFTrueFillOffset.Y;

			// Fixed centre anchor passed to the general MakeRectangle overload; the shifted centre
			// already carries the anchor offset.
			PointFloat a = new PointFloat(0.5f, 0.5f);
			DrawDataGdi dataGdi = null;
			// C# % keeps the sign, so a direction of -30 stays -30 and 400 becomes 40.
			double dAngle = fill.m_dGradientDirection % 360.0;

			// Total rectangle rotation angle
			double dAnglePlusFill = (objectAngle % 360.0 + dAngle) % 360.0;

		    // For a rectangle, a right-angle rotation with a centred anchor uses the simple
		    // MakeRectangle overload; anything else goes through the centre, size and angle form.
		    // Example: angle 180 with anchor (0.5, 0.5) takes the first form, while angle 45 or
		    // anchor (0, 0.5) takes the second.
		    if(bRectangle)
			{
				// The angle test also passes negative multiples, because -90 % 90.0 is -0, which
				// equals 0.
				if(objectAngle % 90.0 == 0 && pointFAnchorCenterOffset.X == 0.5 && pointFAnchorCenterOffset.Y == 0.5)
					dataGdi = m_rdGDI.MakeRectangle(rect, 
						objectAngle, 
						fill.m_color, 
						fill.m_enumGradientFillType == GradientFill.Solid ? fill.m_color : fill.m_colorGradient, 
						dAnglePlusFill);
				else
					dataGdi = m_rdGDI.MakeRectangle(a.ToRenderingType(), pointRectCenter.ToRenderingType(), width, height, (float)objectAngle, fill.m_color, fill.m_enumGradientFillType == GradientFill.Solid ? fill.m_color : fill.m_colorGradient);
		    }
			else
				dataGdi = m_rdGDI.MakeRectangle(rect, 0, 
					fill.m_color, 
					fill.m_enumGradientFillType == GradientFill.Solid ? fill.m_color : fill.m_colorGradient, 
					dAnglePlusFill);

			m_rdGDI.DrawWithDrawData(dataGdi, true);
		}
			#endregion
				/// <summary>
				/// Draws every visible XY legend box in list order. It returns early when the list
				/// is null or empty, there is no GDI renderer, or no box is visible. The graph
				/// rectangle is snapshotted before alignment and per-box drawing and put back
				/// afterwards, so those steps cannot leave it changed.
				/// </summary>
				private void DrawLegendBoxViewXYGDI()
				{
					if(m_viewXY.m_listLegendBoxes == null || m_viewXY.m_listLegendBoxes.Count < 1 || m_rdGDI == null) return;

					// find out if any of the boxes is to be displayed
					bool bSomeIsVisible = false;
					if(m_viewXY.m_listLegendBoxes != null)
						foreach(LegendBoxXY i in m_viewXY.m_listLegendBoxes)
						{
							if(i.m_bVisible)
							{
								bSomeIsVisible = true;
								break;
							}
						}
					if(!bSomeIsVisible) return;

					RectangleRD rectOldGraph = new RectangleRD(
						m_viewXY.m_drawRoundGraphRectInside.X, 
						m_viewXY.m_drawRoundGraphRectInside.Y, 
						m_viewXY.m_drawRoundGraphRectInside.Width, 
						m_viewXY.m_drawRoundGraphRectInside.Height);

					// Alignment runs once for all boxes, before any box's location is calculated.
					ApplyLegendBoxXYVerticalAlignment();

					for(int iIndex = 0; iIndex < m_viewXY.m_listLegendBoxes.Count; iIndex++)
						DrawLegendBoxXYGDI(iIndex);

					m_viewXY.m_drawRoundGraphRectInside = rectOldGraph;
					// Per-box drawing leaves the clip set to the last box's border, so it is
					// cleared here for whatever draws next.
					m_rdGDI.SetClipRect(GDIRectFEmpty);
				}
				/// <summary>
				/// Draws one legend box: its location, its frame, then its cells. Title items are
				/// built according to the box's categorization. They are then laid out row by row
				/// for the Automatic and HorizontalRowSpan layouts, and column by column for every
				/// other layout. Hidden boxes are skipped.
				/// </summary>
				private void DrawLegendBoxXYGDI(int index)
				{
					LegendBoxXY lb = m_viewXY.m_listLegendBoxes[index];
					if(!lb.m_bVisible) return;

					// Fills lb.m_renderingSpecs with position, size, grid and font data that the
					// rest of this method reads.
					CalculateLegendBoxLocation(lb);

					int iBoxX = lb.m_renderingSpecs.iX;
					int iBoxY = lb.m_renderingSpecs.iY;
					// The stored offset is applied only while the box is not dragged by the user.
					// Example: iX 100 with offset (5, -3) draws at X 105 and Y lowered by 3.
					if(!lb.m_bDraggedByUser && lb.m_offset != null)
					{
						iBoxX += lb.m_offset.X;
						iBoxY += lb.m_offset.Y;
					}

					// Inset from the box edge to its first cell. Example: border 2 plus bounds 4
					// gives 6 pixels.
					int iBoundsTotal = lb.m_iBorderWidth + lb.m_renderingSpecs.iBounds;

					// The frame is drawn first so the item samples and text batch paint over it.
					DrawLegendBoxFrame(lb, 
						iBoxX, 
						iBoxY, 
						lb.m_renderingSpecs.iW, 
						lb.m_renderingSpecs.iH, 
						iBoundsTotal, 
						true);

					// Also -- Draw the legend box's inner texts(0)
					if(lb.m_renderingSpecs.listAllSeries != null && lb.m_renderingSpecs.listAllSeries.Count > 0 ||
						lb.m_renderingSpecs.listIntensityAndPersistentSeries != null && lb.m_renderingSpecs.listIntensityAndPersistentSeries.Count > 0)
					{
						// Starts true and turns false once any non-intensity series in the list is
						// shown in this box. Only the vertical layout reads it, as an argument to
						// PrecalculateVerticalItemPositions.
						bool bSomeIsVisible = true;
						if(lb.m_renderingSpecs.listAllSeries != null)
							foreach(SeriesBaseXY series in lb.m_renderingSpecs.listAllSeries)
							{
								// intensity series are drawn at another place
								if(series is IntensitySeriesBase) continue;
								if(series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
								{
									bSomeIsVisible = false;
									break;
								}
							}

						// Contains title texts && True if is category text, false if is a series' text
						List<TextWithDimensions> colTitleItems = new List<TextWithDimensions>();
						// Parallel to colTitleItems but without category titles. Each entry is a
						// series or persistent layer, so the two lists are indexed by separate
						// cursors below.
						List<object> colTitleItemsAssociatedSeries = new List<object>();

						string strTempTitle = "";

						#region Build up item list for 
						// SeriesType categorization is built by a helper, which receives the specs
						// by ref and the box index.
						if(lb.m_enumCategorization == LegendBoxCategorization.SeriesType)
						{
							GetLegendBoxXYTextItemsForSeriesTypeCategorization(ref lb.m_renderingSpecs, colTitleItems, colTitleItemsAssociatedSeries, index);
						}
						else if(lb.m_enumCategorization == LegendBoxCategorization.YAxes)
						{
							TextWithDimensions item;

							// Position of axisY in m_listYAxes, compared with each series'
							// m_iAssignYAxisIndex.
							int iAxisYIndex = 0;

							// Add items for YAxes + series
							if(m_viewXY.m_listYAxes != null)
							foreach(AxisY axisY in m_viewXY.m_listYAxes)
							{
								// Add axis only if theres any series using it
								foreach(SeriesBaseXY series in lb.m_renderingSpecs.listAllSeries)
								{
									// An axis gets at most one category title, and only when some
									// series in this box that is shown in the legend is assigned
									// to it. The break stops a second title for the same axis.
									if(iAxisYIndex == series.m_iAssignYAxisIndex && series.m_bShowInLegendBox && series.m_iLegendBoxIndex == index)
									{
										colTitleItems.Add(
											new TextWithDimensions(
											axisY.m_title.m_strTitleText,
											RectangleRD.Empty, 
											true));
										break;
									}
								}

								// Series lines under the axis need a shown title, this box's index
								// and this axis index. A series that passes adds both a text item
								// and its series entry.
								foreach(SeriesBaseXY series in m_viewXY.GetSeriesOfAxisY(axisY))
								{
									if(series.IsTitleShownInLegendBox(out strTempTitle) && 
										series.m_iLegendBoxIndex == index && 
										series.m_iAssignYAxisIndex == iAxisYIndex)
									{
										item = new TextWithDimensions(strTempTitle, RectangleRD.Empty, false);
										colTitleItems.Add(item);

										colTitleItemsAssociatedSeries.Add(series);
									}
								}

								iAxisYIndex++;
							}

							// Add cells for persistent mapper
							foreach(PersistentSeriesRenderingLayerBase i in m_viewXY.m_listPersistentRenderingLayers)
							{
								if(i is PersistentSeriesRenderingIntensityLayer)
								{
									PersistentSeriesRenderingIntensityLayer rendLayer = i as PersistentSeriesRenderingIntensityLayer;

									if(rendLayer.m_bShowTextInLegendBox)
									{
										colTitleItems.Add(new TextWithDimensions(rendLayer.m_titleItem.m_strTitleText, 
											RectangleRD.Empty, 
											false));

										colTitleItemsAssociatedSeries.Add(i);
									}
								}
							}
						}
						else // Categorization by necessity equals NONE
						{
							TextWithDimensions item;
							// Without categorization each series with a shown title becomes one
							// uncategorized item, in list order.
							foreach(SeriesBaseXY series in lb.m_renderingSpecs.listAllSeries)
							{
								if(series.IsTitleShownInLegendBox(out strTempTitle))
								{
									item = new TextWithDimensions(strTempTitle, RectangleRD.Empty, false);
									colTitleItems.Add(item);

									colTitleItemsAssociatedSeries.Add(series);
								}
							}

							// Add cells for persistent mapper
							foreach(PersistentSeriesRenderingLayerBase i in m_viewXY.m_listPersistentRenderingLayers)
							{
								if(i is PersistentSeriesRenderingIntensityLayer)
								{
									PersistentSeriesRenderingIntensityLayer rendLayer = i as PersistentSeriesRenderingIntensityLayer;

									if(rendLayer.m_bShowTextInLegendBox)
									{
										colTitleItems.Add(new TextWithDimensions(rendLayer.m_titleItem.m_strTitleText, 
											RectangleRD.Empty, 
											false));

										colTitleItemsAssociatedSeries.Add(i);
									}
								}
							}
						}
						#endregion

						// Advances once per cell visited, including category cells.
						int iCellCollectionTextIndex = 0; // Index in colTitleItems
						// Advances only for series cells, and for category cells that
						// AddCategoryText reports as using a series slot.
						int iCellCollectionSeriesIndex = 0;

						bool bIntensityAndColorsExist = lb.m_renderingSpecs.listIntensityAndPersistentSeries != null && lb.m_renderingSpecs.listIntensityAndPersistentSeries.Count > 0;
						// The intensity colour scale counts as drawn only when intensity or
						// persistent items exist and the scale is set visible.
						bool bIntensityColorScaleDrawn = bIntensityAndColorsExist && lb.m_legendBoxIntensityScale.m_bVisible;

						// ### Horizontal layout ### //////////////////
						if(lb.m_layout == LegendBoxLayout.Automatic || lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
						{
							// Scroll bar values are truncated to int and subtracted from cell
							// positions. A missing scroll bar means no scroll.
							int iScrollHorzBy = lb.m_horizontalScrollBar != null ? (int)lb.m_horizontalScrollBar.Value : 0;
							int iScrollVertBy = lb.m_verticalScrollBar != null ? (int)lb.m_verticalScrollBar.Value : 0;
							List<BatchTextDrawItem> colTextDrawItems = new List<BatchTextDrawItem>();
							// Row-major order. Example: 2 columns and 3 items fill (row 0, col 0),
							// (row 0, col 1), (row 1, col 0).
							for(int iRow = 0; iRow < lb.m_renderingSpecs.iRowCount; iRow++)
								for(int iColumn = 0; iColumn < lb.m_renderingSpecs.iColumnCount; iColumn++)
								{
									// The break leaves only the column loop. Each later row
									// repeats this check and breaks at once, so no further cells
									// are drawn.
									if(iCellCollectionTextIndex >= colTitleItems.Count || iCellCollectionSeriesIndex >= colTitleItemsAssociatedSeries.Count) break;

									// Category titles are centred in their cells by
									// AddCategoryText, which adds their text to the same batch.
									if(colTitleItems[iCellCollectionTextIndex].m_bCategoryTitle)
									{
										bool bSeriesIndexUsed;

										// Position the category text in the middle of empty cell(s)
										AddCategoryText(lb, iBoxX, iBoxY, iColumn, iRow, lb.m_renderingSpecs.iColumnW, lb.m_renderingSpecs.iRowH, iScrollHorzBy, iScrollVertBy, iBoundsTotal, lb.m_renderingSpecs.fontCategory, lb.m_colorCategory, colTitleItems, iCellCollectionTextIndex, out bSeriesIndexUsed, colTextDrawItems);

										if(bSeriesIndexUsed)
											iCellCollectionSeriesIndex++;
									}
									else
									{
										object assocSeries = colTitleItemsAssociatedSeries[iCellCollectionSeriesIndex];

										ColorRD colorTitle = lb.m_colorSeriesTitle;
										// With series title colours on, a series uses its own
										// title colour and a persistent layer uses its title item
										// colour. Otherwise the box's series title colour applies.
										if(lb.m_bUseSeriesTitlesColors)
										{
											if(assocSeries is SeriesBaseXY)
												colorTitle = (assocSeries as SeriesBaseXY).GetTitleTextColor();
											else if(assocSeries is PersistentSeriesRenderingIntensityLayer)
												colorTitle = (assocSeries as PersistentSeriesRenderingIntensityLayer).m_titleItem.m_color;
										}

										int iTextPositionX;
										int iTextPositionY;
										int iLineSampleEndX;
										int iLineSampleEndY;
										int iPaletteXPos;
										int iPaletteYPos;
										int iTextPositionPaletteX;
										int iTextPositionPaletteY;

										// Works out the text, line sample, palette and palette
										// text positions for this cell, and may update the title
										// start offset through ref.
										PrecalculateHorizontalItemPositions(
											lb, // affects the layout if positive or negative
											iBoxX, 
											iBoxY, 
											iBoundsTotal,
											iScrollHorzBy,
											iScrollVertBy,
											iRow, 
											iColumn, 
											lb.m_renderingSpecs.iRowH, // affects the layout if positive or negative
											lb.m_renderingSpecs.iColumnW, 
											lb.m_renderingSpecs.iItemTextH, 
											bIntensityColorScaleDrawn, 
											bIntensityAndColorsExist,
											out iTextPositionX, 
											out iTextPositionY, 
											out iLineSampleEndX, 
											out iLineSampleEndY, 
											out iPaletteXPos, 
											out iPaletteYPos, 
											out iTextPositionPaletteX, 
											out iTextPositionPaletteY,
											ref lb.m_renderingSpecs.pointTitleStartOffset);

										// If is an intensity grid series
										if(assocSeries is IntensityGridSeries || assocSeries is IntensityMeshSeries)
										{
											// Intensity grid and mesh series get a palette item
											// drawn from their own fill style, palette, value
											// format and units.
											IntensitySeriesBase s = assocSeries as IntensitySeriesBase;

											DrawLegendBoxFilledItemHorizontalGDI(
												iTextPositionPaletteX,
												iTextPositionPaletteY,
												iLineSampleEndX, iLineSampleEndY,
												s,
												lb.m_renderingSpecs.fontSeriesTitle,
												s.m_bVisible,
												s.m_bShowInLegendBox,
												s.m_contourLineStyle.m_dWidth,
												s.m_toneColor,
												IntensityMeshSeries.GetSurfaceMeshFillStyle(s).ToChartType(), 
												s.m_title,
												s.m_palette,
												s.m_strLegendBoxValuesFormat,
												s.m_strUnitsText,
												4,
												lb.m_renderingSpecs.iTitleRowMaxCount,
												ref lb.m_renderingSpecs.pointTitleStartOffset,
												ref lb.m_renderingSpecs.pointScaleBoxStartOffset,
												ref lb.m_renderingSpecs.pointUnitTextStartOffset,
												colTitleItems,
												colTextDrawItems,
												lb
												);
										}
										else if(assocSeries is PersistentSeriesRenderingIntensityLayer)
										{
											// Persistent layers are drawn as always visible, with
											// zero line width, a white tone colour and a
											// PalettedByY fill.
											PersistentSeriesRenderingIntensityLayer l = assocSeries as PersistentSeriesRenderingIntensityLayer;

											DrawLegendBoxFilledItemHorizontalGDI(
												iTextPositionPaletteX,
												iTextPositionPaletteY,
												iLineSampleEndX, iLineSampleEndY,
												l,
												lb.m_renderingSpecs.fontSeriesTitle,
												true, //bool bVisible,
												l.m_bShowTextInLegendBox,
												0,
												ColorRD.White,
												SurfaceFillStyle.PalettedByY, 
												l.m_titleItem.m_borderedFilledTitle,
												l.m_palette,
												l.m_strLegendBoxValuesFormat,
												l.m_strUnitsText,
												4,
												lb.m_renderingSpecs.iTitleRowMaxCount,
												ref lb.m_renderingSpecs.pointTitleStartOffset,
												ref lb.m_renderingSpecs.pointScaleBoxStartOffset,
												ref lb.m_renderingSpecs.pointUnitTextStartOffset,
												colTitleItems,
												colTextDrawItems,
												lb
												);
										}
										else
										{
											// Every other item gets a line or icon sample, an
											// optional checkbox and its title text. The text is
											// added to colTextDrawItems rather than drawn here.
											DrawLegendBoxSeriesItemGDI(
												lb,
												assocSeries as SeriesBaseXY,
												colTitleItems[iCellCollectionTextIndex].m_strText,
												colorTitle,
												lb.m_renderingSpecs.fontSeriesTitle,
												iLineSampleEndX,
												iLineSampleEndY,
												lb.m_iLegendBoxCheckBoxSize, // offset
												iPaletteXPos,
												iPaletteYPos,
												lb.m_iLegendBoxIconWidth,
												lb.m_iLegendBoxIconHeight,
												iTextPositionX,
												iTextPositionY,
												lb.m_bShowCheckboxes,
												ref colTextDrawItems);
										}

										// Increase the box series index only if something was drawn in this cell
										iCellCollectionSeriesIndex++;
									}

									iCellCollectionTextIndex++;
								}

							// All collected text is drawn in one batch clipped to the client area,
							// then the previous clip is restored. If the client area has no
							// positive width and height, the batch is not drawn.
							RectangleRD rectClipClientArea = CalculateLegendBoxClientAreaRectangle(lb, true);
							if(rectClipClientArea.Height > 0 && rectClipClientArea.Width > 0)
							{
								RectangleRD rectClipOld = m_rdGDI.GetClipRect();
								m_rdGDI.SetClipRect(rectClipClientArea);
								m_rdGDI.DrawRotatedStringBatch(colTextDrawItems);
								m_rdGDI.SetClipRect(rectClipOld);
							}

							// Draw items are disposed and cleared whether or not the batch was
							// drawn.
							ExtensionsClass.DisposeAllAndClear(colTextDrawItems);

							// Returning here keeps the column-major layout below from running for
							// these layouts.
							return;
						} // End of horizontal layout

						// ### Vertical layout ### //////////////

						int iScrollHorzByV = lb.m_horizontalScrollBar != null ? (int)lb.m_horizontalScrollBar.Value : 0;
						int iScrollVertByV = lb.m_verticalScrollBar != null ? (int)lb.m_verticalScrollBar.Value : 0;
						List<BatchTextDrawItem> colTextDrawItemsV = new List<BatchTextDrawItem>();

						// Column-major order. Example: 2 rows and 3 items fill (col 0, row 0),
						// (col 0, row 1), (col 1, row 0).
						for(int iColumn = 0; iColumn < lb.m_renderingSpecs.iColumnCount; iColumn++)
							for(int iRow = 0; iRow < lb.m_renderingSpecs.iRowCount; iRow++)
							{
								// As in the horizontal loop, this exits only the row loop, and
								// every later column breaks at once.
								if(iCellCollectionTextIndex >= colTitleItems.Count || iCellCollectionSeriesIndex >= colTitleItemsAssociatedSeries.Count) break;

								// A category title consumes no series, even when its text is empty.
								if(colTitleItems[iCellCollectionTextIndex].m_bCategoryTitle)
								{
									// A null category title is drawn as an empty string.
									string strToDraw = "";
									if(colTitleItems[iCellCollectionTextIndex].m_strText != null)
										strToDraw = colTitleItems[iCellCollectionTextIndex].m_strText ?? "";

									// Cell origin is box position plus inset plus whole cells,
									// minus scroll. Example: iBoxX 100, inset 6, column 1, width
									// 80, scroll 10 gives X 176.
									int iTextPositionX = iBoxX + iBoundsTotal + iColumn * lb.m_renderingSpecs.iColumnW - iScrollHorzByV;
									int iTextPositionY = iBoxY + iBoundsTotal + iRow * lb.m_renderingSpecs.iRowH - iScrollVertByV;

									RectangleRD rectTextMeasured = m_measureString(strToDraw, lb.m_renderingSpecs.fontCategory);
									RectangleRD rectAllocatedTextArea = new RectangleRD(iTextPositionX, iTextPositionY, rectTextMeasured.Width, rectTextMeasured.Height);

									// The check may adjust the allocated rectangle through ref,
									// and text outside the client area is not added. When the
									// adjusted width is narrower than the measured text,
									// FitTextInRectangle shortens the string to fit.
									if(CheckRectangleAgainstLegendBoxClientArea(lb, ref rectAllocatedTextArea, false))
									{
										if(rectAllocatedTextArea.Width < rectTextMeasured.Width)
										{
											FitTextInRectangle(ref strToDraw, lb.m_renderingSpecs.fontCategory, new delegateMeasureString(m_measureString.Invoke), ref rectAllocatedTextArea, iTextPositionX);
										}

										// Category text is aligned Far on both axes with no
										// rotation. The item is given the title item's
										// m_rectTextMeasured by ref.
										BatchTextDrawItem item = 
										                         new BatchTextDrawItem(lb,
										                                               null,
										                                               strToDraw,
										                                               (new PointFloat(iTextPositionX, iTextPositionY)).ToRenderingType(),
										                                               lb.m_renderingSpecs.fontCategory,
										                                               lb.m_colorCategory,
										                                               Alignment.Far.ToRenderingType(),
										                                               Alignment.Far.ToRenderingType(),
										                                               0,
										                                               ref colTitleItems[iCellCollectionTextIndex].m_rectTextMeasured);

										// Keeps the full measured size even when the string was
										// shortened to fit.
										item.m_rectFTextMeasured = rectTextMeasured;

										colTextDrawItemsV.Add(item);
									}
								}
								else
								{
									object assocSeries = colTitleItemsAssociatedSeries[iCellCollectionSeriesIndex];

									ColorRD colorTitle = lb.m_colorSeriesTitle;
									// Here only SeriesBaseXY items take their own title colour.
									// Persistent layers keep the box's series title colour.
									if(lb.m_bUseSeriesTitlesColors)
									{
										
										if(assocSeries is SeriesBaseXY)
											colorTitle = (assocSeries as SeriesBaseXY).GetTitleTextColor();

									}

									int iTextPositionX;
									int iTextPositionY;
									int iLineSampleEndX;
									int iLineSampleEndY;
									int iPaletteXPos;
									int iPaletteYPos;
									int iTextPositionPaletteX;
									int iTextPositionPaletteY;

									// Unlike the horizontal call, this receives bSomeIsVisible
									// where the horizontal layout passes bIntensityAndColorsExist.
									PrecalculateVerticalItemPositions(
										lb,
										iBoxX, 
										iBoxY, 
										iBoundsTotal,
										iScrollHorzByV,
										iScrollVertByV,
										iRow, 
										iColumn, 
										lb.m_renderingSpecs.iRowH, 
										lb.m_renderingSpecs.iColumnW, 
										lb.m_renderingSpecs.iItemTextH, 
										bIntensityColorScaleDrawn, 
										bSomeIsVisible,
										out iTextPositionX, 
										out iTextPositionY, 
										out iLineSampleEndX, 
										out iLineSampleEndY, 
										out iPaletteXPos, 
										out iPaletteYPos, 
										out iTextPositionPaletteX, 
										out iTextPositionPaletteY,
										ref lb.m_renderingSpecs.pointTitleStartOffset);

									// If is an intensity grid series
									if(assocSeries is IntensityGridSeries || assocSeries is IntensityMeshSeries)
									{
										// The vertical palette item also receives the minimum
										// title box height, and passes false where the horizontal
										// call has no such argument.
										IntensitySeriesBase s = assocSeries as IntensitySeriesBase;

										DrawLegendBoxFilledItemVerticalGDI(
											iTextPositionPaletteX,
											iTextPositionPaletteY,
											s,
											lb.m_renderingSpecs.fontSeriesTitle,
											lb.m_renderingSpecs.iTitleBoxMinHeight,
											false,
											iLineSampleEndX,
											iLineSampleEndY,
											s.m_bVisible,
											s.m_bShowInLegendBox,
											s.m_contourLineStyle.m_dWidth,
											s.m_toneColor,
											IntensityMeshSeries.GetSurfaceMeshFillStyle(s).ToChartType(),
											s.m_title,
											s.m_palette,

											s.m_strUnitsText,
											4,
											lb.m_renderingSpecs.iTitleRowMaxCount,
											ref lb.m_renderingSpecs.pointTitleStartOffset,
											ref lb.m_renderingSpecs.pointScaleBoxStartOffset,
											ref lb.m_renderingSpecs.pointUnitTextStartOffset,
											colTitleItems,
											colTextDrawItemsV,
											lb
											);
									}
									else if(assocSeries is PersistentSeriesRenderingIntensityLayer)
									{
										// As in the horizontal layout, persistent layers are
										// forced visible, with zero line width, white tone and
										// PalettedByY fill.
										PersistentSeriesRenderingIntensityLayer l = assocSeries as PersistentSeriesRenderingIntensityLayer;

										DrawLegendBoxFilledItemVerticalGDI(
											iTextPositionPaletteX,
											iTextPositionPaletteY,
											l,
											lb.m_renderingSpecs.fontSeriesTitle,
											lb.m_renderingSpecs.iTitleBoxMinHeight,
											false,
											iLineSampleEndX,
											iLineSampleEndY,
											true,
											l.m_bShowTextInLegendBox,
											0,
											ColorRD.White,
											SurfaceFillStyle.PalettedByY,
											l.m_titleItem.m_borderedFilledTitle,
											l.m_palette,

											l.m_strUnitsText,
											4,
											lb.m_renderingSpecs.iTitleRowMaxCount,
											ref lb.m_renderingSpecs.pointTitleStartOffset,
											ref lb.m_renderingSpecs.pointScaleBoxStartOffset,
											ref lb.m_renderingSpecs.pointUnitTextStartOffset,

											colTitleItems,
											colTextDrawItemsV,
											lb
											);
									}
									else
									{
										DrawLegendBoxSeriesItemGDI(
											lb,
											assocSeries as SeriesBaseXY,
											colTitleItems[iCellCollectionTextIndex].m_strText,
											colorTitle,
											lb.m_renderingSpecs.fontSeriesTitle,
											iLineSampleEndX,
											iLineSampleEndY,
											lb.m_iLegendBoxCheckBoxSize, // offset
											iPaletteXPos,
											iPaletteYPos,
											lb.m_iLegendBoxIconWidth,
											lb.m_iLegendBoxIconHeight,
											iTextPositionX,
											iTextPositionY,
											lb.m_bShowCheckboxes,
											ref colTextDrawItemsV);
									}

									// Increase the box series index only if something was drawn in this cell
									iCellCollectionSeriesIndex++;
								}

								iCellCollectionTextIndex++;
							}

						// Same batched and clipped text draw as the horizontal layout, followed by
						// disposal of the draw items.
						RectangleRD rectClipV = CalculateLegendBoxClientAreaRectangle(lb, true);
						if(rectClipV.Height > 0 && rectClipV.Width > 0)
						{
							RectangleRD rectClipOld = m_rdGDI.GetClipRect();
							m_rdGDI.SetClipRect(rectClipV);
							m_rdGDI.DrawRotatedStringBatch(colTextDrawItemsV);
							m_rdGDI.SetClipRect(rectClipOld);
						}

						ExtensionsClass.DisposeAllAndClear(colTextDrawItemsV);

					} // End of if valid x/y series
				} // End of DrawLegendBoxGDI

				/// <summary>
				/// Paints a legend box rectangle with an optional drop shadow, then sets the
				/// renderer clip to the box. borderRect receives the box rectangle without bounds
				/// and shadow. The graph rectangle is borrowed as the fill clip area and restored
				/// before returning.
				/// </summary>
				internal void DrawBoxOfLegendBoxGDI(int iX, int iY, int iW, int iH, int iBounds, ref RectangleRD borderRect, Shadow shadow, int borderWidth, ColorRD colorBorder, Fill fill)
				{
					// Snapshot truncated to whole pixels, so the restored rectangle loses any
					// fractional part.
					RectangleRD rectRememberGraph = new RectangleRD(
						(float)(int)m_viewXY.m_drawRoundGraphRectInside.X,
						(float)(int)m_viewXY.m_drawRoundGraphRectInside.Y,
						(float)(int)m_viewXY.m_drawRoundGraphRectInside.Width,
						(float)(int)m_viewXY.m_drawRoundGraphRectInside.Height);

					// Bounds are added on both sides. Example: iW 100 with bounds 6 gives 112.
					int iWidth = iW + iBounds*2;
					int iHeight = iH + iBounds*2;
					int iNewX = iX;
					int iNewY = iY;

					// Extend drawing rect to the area of the shadow, if it is bigger than the original rect
					if(shadow.m_bVisible)
					{
						// The clip area grows by the shadow offset and moves left or up for
						// negative offsets. Example: offset (4, -3) adds 4 to the width and 3 to
						// the height, and moves the top up by 3.
						iWidth += Math.Abs(shadow.m_offset.m_iX);
						iHeight += Math.Abs(shadow.m_offset.m_iY);
						if(shadow.m_offset.m_iX < 0)
							iNewX += shadow.m_offset.m_iX;
						if(shadow.m_offset.m_iY < 0)
							iNewY += shadow.m_offset.m_iY;
					}

					// -bounds causes problems, because the rect is drawn without bounds and user sees visibility of original LGB color
					// in the bounds area
					m_viewXY.m_drawRoundGraphRectInside = new RectangleRD(iNewX - iBounds, iNewY - iBounds, iWidth, iHeight);

					// The shadow is drawn before the box so the box covers it. limitToGraph is
					// true, so it is clipped to the temporary area set above.
					if(shadow.m_bVisible)
					{
						// The temporary solid fill carries only the shadow colour and is disposed
						// right after use.
						Fill newFill = new Fill(null);
						newFill.m_color = shadow.m_color;
						newFill.m_enumStyle = RectFillStyle.ColorOnly;
						newFill.m_enumGradientFillType = GradientFill.Solid;
						DrawRectFillGDI(
							new RectangleRD(
							iX + shadow.m_offset.m_iX, 
							iY + shadow.m_offset.m_iY,
							iW,
							iH),
							newFill, true);

						newFill.Dispose();
					}

					PointFloat rotationAnchor = new PointFloat(0.5f, 0.5f);

					RectangleRD rectangleInner = new RectangleRD(
						iX,
						iY,
						iW, iH);

					// The box is filled at its unextended size with an inner border of the given
					// width and colour, centred anchor and no rotation.
					DrawRectFillRotatedBorderedGDI(
						rectangleInner,
						rotationAnchor.ToRenderingType(),
						fill,
						true,
						RectangleRD.Empty,
						0.0,
						BorderType.Inner,
						borderWidth, colorBorder, colorBorder);

					m_viewXY.m_drawRoundGraphRectInside = rectRememberGraph;

					// Reinit clipping because of the +/- bounds
					borderRect = new RectangleRD(iX, iY, iW, iH);

					// The clip set here stays in effect after returning. DrawLegendBoxViewXYGDI
					// clears it once all boxes are drawn.
					m_rdGDI.SetClipRect(borderRect);
				}

	} // End of class
} // End of namespace
