/*
 * Draws one XY legend box. The checkbox size is scaled, the box is positioned and its frame drawn,
 * and then two parallel lists are built: the display texts and the series or intensity layers
 * those texts stand for. Their order depends on the categorization, which is by series type, by Y
 * axis or flat. The entries are then laid out on the layout result's row and column grid, filled
 * either row-first or column-first. The entry drawing calls share one batch list of text items,
 * which is drawn once under a clip to the content rectangle and then disposed. Helpers build the
 * by-type list, shorten a text with "..." to fit a width, and clip a rectangle to a legend box
 * content area.
 */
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
		/// Renders the legend box at iLegendBoxIndex in m_viewXY.m_listLegendBoxes. It relies on
		/// PositionLegendBoxInGraph filling m_layoutResult (position, size, grid counts, fonts,
		/// series and layer lists) before any of those fields are read, so that call must stay
		/// ahead of everything that uses the layout.
		/// </summary>
		private void DrawLegendBoxXY(int iLegendBoxIndex)
		{
			// The index must be valid for m_listLegendBoxes; there is no range check, so an
			// out-of-range value throws from the list indexer.
			LegendBoxXY legendBoxXY = m_viewXY.m_listLegendBoxes[iLegendBoxIndex];

			// This runs before the visibility test, so the scaled checkbox size is refreshed even
			// for a hidden box. The product is truncated toward zero by the int cast: a base of 12
			// with a factor of 1.3 gives 15.6, stored as 15.
			legendBoxXY.m_iLegendBoxCheckBoxSize = (int)(legendBoxXY.m_iLegendBoxCheckBoxSizeBase * amxbu);

			// Visibility...
			if( !legendBoxXY.m_bVisible ) return;

			// Calculate LegendBoxXY rectangle...
			PositionLegendBoxInGraph( legendBoxXY );

			// Top-left corner as computed by PositionLegendBoxInGraph; all item positions below
			// are derived from these two values.
			int legendBoxX = legendBoxXY.m_layoutResult.m_iX;
			int legendBoxY = legendBoxXY.m_layoutResult.m_iY;

			// The offset is applied only while the box has not been dragged by the user. For
			// example, a layout X of 200 with an offset X of -15 draws the box at 185.
			if( !legendBoxXY.m_bDraggedByUser && legendBoxXY.m_offset != null ) {legendBoxX += legendBoxXY.m_offset.X; legendBoxY += legendBoxXY.m_offset.Y;}

			// Inset from the outer edge to the content, made of the border width plus the titles
			// margin; the same value is passed to MakeLegendBox and to the per-item position
			// calculation so frame and items agree.
			int iBounds = legendBoxXY.m_iBorderWidth + legendBoxXY.m_layoutResult.m_iTitlesMargin;

			// DrawBox...
			MakeLegendBox( legendBoxXY, legendBoxX, legendBoxY, legendBoxXY.m_layoutResult.Width, legendBoxXY.m_layoutResult.Height, iBounds, false );

			// DrawItems...
			if(	(
					legendBoxXY.m_layoutResult.m_listSeries != null && 
					legendBoxXY.m_layoutResult.m_listSeries.Count > 0
				) 
				||
				(
					legendBoxXY.m_layoutResult.m_listIntensityLayers != null &&
					legendBoxXY.m_layoutResult.m_listIntensityLayers.Count > 0
				)
				)
			{
				// Starts true and becomes false at the first non-intensity series that is shown in
				// the legend box and assigned to this box index. An empty or null series list
				// leaves it true. Only the column-first branch passes this flag on.
				bool onlyIntensitySeriesInLegendBoxXY = true;
				if( legendBoxXY.m_layoutResult.m_listSeries != null ) 
				{
					foreach( SeriesBaseXY seriesBase in legendBoxXY.m_layoutResult.m_listSeries ) 
					{
						// Intensity series are skipped here, so they never clear the flag on their
						// own.
						if( seriesBase is IntensitySeriesBase ) continue;	// The case of mixed IntensitySeries and other types is not here considered as ‘only intensity’.
						if( !seriesBase.m_bShowInLegendBox ) continue;

						if( seriesBase.m_iLegendBoxIndex == iLegendBoxIndex ) {onlyIntensitySeriesInLegendBoxXY = false; break;}
					}
				}

				// List of title-items to be shown in the LegendBoxXY.
				List<TextWithDimensions> listTextItems = new List<TextWithDimensions>();

				// List of series or layers corresponding to the text items.
				List<object> listTextItemObject = new List<object>();

				// Reused as the out target of IsTitleShownInLegendBox in every loop below, so its
				// value only matters right after each call.
				string titleText = "";

				// Populate listTextItems...
				if( legendBoxXY.m_enumCategorization == LegendBoxCategorization.SeriesType ) 
				{
					// Adds a category header for each series type flagged in the layout result,
					// followed by that type's matching series, in a fixed type order.
					AppendSeriesCategSortText( ref legendBoxXY.m_layoutResult, listTextItems, listTextItemObject, iLegendBoxIndex );
				} 
				else if( legendBoxXY.m_enumCategorization == LegendBoxCategorization.YAxes ) 
				{
					// Position of the current axis within m_listYAxes. It is compared with each
					// series' m_iAssignYAxisIndex, so it must advance exactly once per axis, at
					// the end of the loop body.
					int yAxisIndex = 0;
					if( m_viewXY.m_listYAxes != null ) 
					{
						// The outer null check already guards the list, so the fallback after ??
						// is only reached if the list becomes null between the two reads.
						foreach( AxisY axisY in m_viewXY.m_listYAxes ?? global::tasph<AxisY>.amsyy ) 
						{
							// Check if there are any series assigned to this Y-axis...
							foreach( SeriesBaseXY seriesBase in legendBoxXY.m_layoutResult.m_listSeries ) 
							{
								// Adds the axis title as a category header at most once per axis,
								// and only when at least one series in the layout result's list
								// qualifies. Headers get no entry in listTextItemObject.
								if( yAxisIndex == seriesBase.m_iAssignYAxisIndex && seriesBase.m_bShowInLegendBox && seriesBase.m_iLegendBoxIndex == iLegendBoxIndex ) 
								{
									listTextItems.Add( new TextWithDimensions( axisY.m_title.m_strTitleText, RectangleRD.Empty, true ) );
									break;
								}
							}

							// Series...
							foreach( SeriesBaseXY seriesBase in m_viewXY.GetSeriesOfAxisY( axisY ) ) 
							{
								// A series is listed under an axis only if its assigned Y axis
								// iLegendBoxIndex matches this axis position and it belongs to this legend
								// box.
								if( seriesBase.IsTitleShownInLegendBox( out titleText ) && seriesBase.m_iLegendBoxIndex == iLegendBoxIndex && seriesBase.m_iAssignYAxisIndex == yAxisIndex ) 
								{
									// Text and object are appended as a pair, which keeps this
									// non-header line aligned with its series in
									// listTextItemObject.
									listTextItems.Add( new TextWithDimensions( titleText, RectangleRD.Empty, false ) );
									listTextItemObject.Add( seriesBase );
								}
							}

							// Incremented even when an axis contributed nothing, so the counter
							// always equals the axis position in m_listYAxes.
							yAxisIndex ++;
						}
					}

					// Persistent intensity layers...
					foreach( PersistentSeriesRenderingLayerBase renderingLayerBase in m_viewXY.m_listPersistentRenderingLayers ) 
					{
						// Only intensity layers take part; other persistent layer types are
						// skipped. Under Y-axis categorization these layers appear after all axes,
						// with no header of their own.
						if( !(renderingLayerBase is PersistentSeriesRenderingIntensityLayer) ) continue;
						
						PersistentSeriesRenderingIntensityLayer intensityLayer = renderingLayerBase as PersistentSeriesRenderingIntensityLayer;

						// Layers are selected by their show-text flag alone; no legend box index
						// is compared here, so the same layers are listed in every box that
						// reaches this loop.
						if( !intensityLayer.m_bShowTextInLegendBox ) continue;

						// The layer's title item supplies the text, and the layer object itself is
						// stored so the draw loop can render its palette scale.
						listTextItems.Add( new TextWithDimensions( intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false ) );
						listTextItemObject.Add( renderingLayerBase );
					}
				} 
				else 
				{
					// Flat listing for any other categorization, with no headers. Series come from
					// the layout result's list, and IsTitleShownInLegendBox is the only filter
					// applied here.
					foreach( SeriesBaseXY seriesBase in legendBoxXY.m_layoutResult.m_listSeries ) 
					{
						if( !seriesBase.IsTitleShownInLegendBox( out titleText ) ) continue;

						listTextItems.Add( new TextWithDimensions( titleText, RectangleRD.Empty, false ) );
						listTextItemObject.Add( seriesBase );
					}

					// Persistent intensity layers...
					foreach( PersistentSeriesRenderingLayerBase renderingLayerBase in m_viewXY.m_listPersistentRenderingLayers ) 
					{
						if( !(renderingLayerBase is PersistentSeriesRenderingIntensityLayer) ) continue;
						
						PersistentSeriesRenderingIntensityLayer intensityLayer = renderingLayerBase as PersistentSeriesRenderingIntensityLayer;

						if( !intensityLayer.m_bShowTextInLegendBox ) continue;

						// Same layer rule as in the Y-axis branch, so intensity layers always
						// follow the series in this flat list.
						listTextItems.Add( new TextWithDimensions( intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false ) );
						listTextItemObject.Add( renderingLayerBase );
					}
				}

				// Calculate position of each item...
				int iItemIndex = 0;
				// Despite its name, this is the read index into listTextItemObject. It advances
				// only for lines that consumed an object, while iItemIndex advances for every text
				// line including headers.
				int iCategoryTitles = 0;
				bool isNextLinePersistentIntensityLayer;
				// True when the layout result reports at least one persistent intensity layer for
				// this box.
				bool isPersistentIntensityInLegendBoxXY = legendBoxXY.m_layoutResult.m_listIntensityLayers != null && legendBoxXY.m_layoutResult.m_listIntensityLayers.Count > 0;
				// The color scale box is drawn only when there are intensity layers and the box's
				// intensity scale is visible.
				bool drawColorScaleBox = isPersistentIntensityInLegendBoxXY && legendBoxXY.m_legendBoxIntensityScale.m_bVisible;

				// The horizontal row-span layout fills row by row. The other layout branch fills column by column, so
				// the item order on screen differs between them.
				if( legendBoxXY.m_layout == LegendBoxLayout.HorizontalRowSpan ) 
				{
					// Batch draw optimization: Collect all text items into one list to be drawn at once...
					int horizontalScrollBarValue = legendBoxXY.m_horizontalScrollBar != null ? (int)legendBoxXY.m_horizontalScrollBar.Value : 0;
					// Scroll offsets are truncated to int and are 0 when the corresponding scroll
					// bar does not exist. They shift item positions so that scrolled-out items
					// fall outside the clip.
					int verticalScrollBarValue = legendBoxXY.m_verticalScrollBar != null ? (int)legendBoxXY.m_verticalScrollBar.Value : 0;

					// Collects the text draw requests from every entry. The list owns these items
					// until the dispose loop after the batch draw.
					List<BatchTextDrawItem> listBatchItems = new List<BatchTextDrawItem>();

					// Row-major fill. With 3 items on a 2 by 2 grid, A goes to row 0 column 0, B
					// to row 0 column 1 and C to row 1 column 0; the column-first branch would put
					// B at row 1 column 0 instead.
					for( int iRow = 0; iRow < legendBoxXY.m_layoutResult.m_iRowCount; iRow++ ) 
					{
						int iRowIndex = iRow;

						for( int iColumn = 0; iColumn < legendBoxXY.m_layoutResult.m_iColumnCount; iColumn++ ) 
						{
							int iColumnIndex = iColumn;

							// Anything to draw for the current item?
							if( iItemIndex >= listTextItems.Count ) break;
							// Once every object is consumed, the loops stop even if text items
							// remain, so a header with no series after it at the end of the list
							// is not drawn.
							if( iCategoryTitles >= listTextItemObject.Count ) break;

							// Headers are drawn as plain text in the category font and color.
							// DrawLegendEntryText reports through its out flag whether the object
							// index should advance for this line.
							if( listTextItems[iItemIndex].m_bCategoryTitle )
							{
								// Category title -> draw as text...
								DrawLegendEntryText( legendBoxXY, legendBoxX, legendBoxY, iColumnIndex, iRowIndex, legendBoxXY.m_layoutResult.m_iColumnWidth, legendBoxXY.m_layoutResult.m_iRowHeight, horizontalScrollBarValue, verticalScrollBarValue, iBounds, legendBoxXY.m_layoutResult.m_fontCategory, legendBoxXY.m_colorCategory, listTextItems, iItemIndex, out isNextLinePersistentIntensityLayer, listBatchItems );
							}
							else 
							{
								// Non-header lines always consume one object, so the object index
								// must move on after this line.
								isNextLinePersistentIntensityLayer = true;

								// This object pairs with listTextItems[iItemIndex] only because
								// both lists were filled in the same order, with headers appended
								// to the text list alone.
								object objectLegendBoxXY = listTextItemObject[iCategoryTitles];

								// The default title color is used unless per-series title colors
								// are enabled. In this branch, intensity layers also supply their
								// own title color.
								ColorRD titleTextColor = legendBoxXY.m_colorSeriesTitle;
								if( legendBoxXY.m_bUseSeriesTitlesColors ) 
								{
									// Use series title color...
									if( objectLegendBoxXY is SeriesBaseXY ) {titleTextColor = (objectLegendBoxXY as SeriesBaseXY).GetTitleTextColor();}
									else if( objectLegendBoxXY is PersistentSeriesRenderingIntensityLayer ) {titleTextColor = (objectLegendBoxXY as PersistentSeriesRenderingIntensityLayer).m_titleItem.m_color;}
								}

								// Precalculate item positions and dimensions...
								amxld(legendBoxXY, legendBoxX, legendBoxY, iBounds,
									horizontalScrollBarValue, verticalScrollBarValue,
									iRow, iColumn,
									legendBoxXY.m_layoutResult.m_iRowHeight, legendBoxXY.m_layoutResult.m_iColumnWidth, legendBoxXY.m_layoutResult.m_iTitleTextHeight,
									drawColorScaleBox, isPersistentIntensityInLegendBoxXY,
									out int iItemColumn, out int iItemRow, out int itemX, out int itemY, out int titleText_X, out int textHeight, out int textHeightFont,
									out int iconWidth, ref legendBoxXY.m_layoutResult.m_ptTitlePos);

								// Actual draw...
								if( objectLegendBoxXY is IntensityGridSeries || objectLegendBoxXY is IntensityMeshSeries ) 
								{
									// Grid and mesh series share the intensity base type, which
									// carries the palette, units text and contour style used for
									// the scale entry.
									IntensitySeriesBase intensitySeries = objectLegendBoxXY as IntensitySeriesBase;

									// The 4 passed here and in the other scale calls is a fixed
									// argument value, identical in every scale entry call in this
									// method.
									DrawScaleLegendEntryRowSpan( textHeightFont, iconWidth, itemX, itemY, intensitySeries, legendBoxXY.m_layoutResult.m_fontSeriesTitle, 
										intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.m_toneColor,
										IntensityMeshSeries.GetSurfaceMeshFillStyle( intensitySeries ).ToChartType(), intensitySeries.m_title, intensitySeries.m_palette,
										intensitySeries.m_strUnitsText, 4, legendBoxXY.m_layoutResult.m_iTitleLineCount, ref legendBoxXY.m_layoutResult.m_ptTitlePos,
										ref legendBoxXY.m_layoutResult.m_ptScalePos, ref legendBoxXY.m_layoutResult.m_ptTextsPos,
										listTextItems, listBatchItems,
										legendBoxXY );
								} 
								else if( objectLegendBoxXY is PersistentSeriesRenderingIntensityLayer ) 
								{
									// The layer is drawn as a palette scale entry like an
									// intensity series.
									PersistentSeriesRenderingIntensityLayer intensityLayer = objectLegendBoxXY as PersistentSeriesRenderingIntensityLayer;

									// For layers the call always passes visible, zero contour
									// width, white tone color and PalettedByY fill, since those
									// settings are not taken from the layer object.
									DrawScaleLegendEntryRowSpan( textHeightFont, iconWidth, itemX, itemY, intensityLayer, legendBoxXY.m_layoutResult.m_fontSeriesTitle, 
										true, intensityLayer.m_bShowTextInLegendBox, 0, ColorRD.White,
										SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.m_titleInternal, intensityLayer.m_palette,
										intensityLayer.m_strUnitsText, 4, legendBoxXY.m_layoutResult.m_iTitleLineCount, ref legendBoxXY.m_layoutResult.m_ptTitlePos,
										ref legendBoxXY.m_layoutResult.m_ptScalePos, ref legendBoxXY.m_layoutResult.m_ptTextsPos,
										listTextItems, listBatchItems,
										legendBoxXY );
								} 
								else 
								{
									// All remaining objects are treated as SeriesBaseXY; the as
									// cast yields null for any other type. The call draws the
									// checkbox, icon and title and queues the title text into
									// listBatchItems.
									DrawLegendEntry( legendBoxXY, objectLegendBoxXY as SeriesBaseXY, listTextItems[iItemIndex].m_strText, titleTextColor,
										legendBoxXY.m_layoutResult.m_fontSeriesTitle,
										itemX, itemY, legendBoxXY.m_iLegendBoxCheckBoxSize, titleText_X, textHeight, legendBoxXY.m_iIconSizeWidth, legendBoxXY.m_iIconSizeHeight,
										iItemColumn, iItemRow, legendBoxXY.m_bShowCheckboxes, ref listBatchItems );
								}
							}

							// listTextItemObject holds one entry per series or layer line and none
							// for category titles, so this iLegendBoxIndex advances only when the current
							// line used an object. Otherwise the objects would shift against the
							// text items and later lines would draw the wrong series.
							if( isNextLinePersistentIntensityLayer ) iCategoryTitles ++;

							// Advanced for every line, header or not, so it always indexes the
							// text that belongs at the current grid cell.
							iItemIndex ++;
						}
					}

					// Draw all batched text at once...
					RectangleRD listRectangle = GetLegendBoxContentRect( legendBoxXY, false );
					// Batched text is drawn only when the content rectangle has positive size. The
					// items are disposed afterwards in either case.
					if( listRectangle.Height > 0 && listRectangle.Width > 0 ) 
					{
						// The previous clip is saved and restored afterwards, so drawing that
						// happens after this legend box is not limited to its content area.
						RectangleRD clipRectBackup = m_rd.GetClipRect();
						m_rd.SetClipRect( listRectangle );
						m_rd.DrawRotatedStringBatch( listBatchItems, false );
						m_rd.SetClipRect( clipRectBackup );
					}

					// Each batch item is disposed after the single batch draw, whether or not
					// anything was drawn.
					foreach( BatchTextDrawItem batchItem in listBatchItems ) batchItem.Dispose();
				} 
				else {
					// Batch draw optimization: Collect all text items into one list to be drawn at once...
					int horizontalScrollBarValue = legendBoxXY.m_horizontalScrollBar != null ? (int)legendBoxXY.m_horizontalScrollBar.Value : 0;
					// Same truncation and zero default as in the row-span branch.
					int verticalScrollBarValue = legendBoxXY.m_verticalScrollBar != null ? (int)legendBoxXY.m_verticalScrollBar.Value : 0;
					
					// Same ownership as in the row-span branch: the items are disposed after the
					// batch draw below.
					List<BatchTextDrawItem> listBatchItems = new List<BatchTextDrawItem>();

					// Fill column by column...
					for( int iColumn = 0; iColumn < legendBoxXY.m_layoutResult.m_iColumnCount; iColumn++ ) 
					{
						int iColumnIndex = iColumn;

						// Column-major fill: the row index runs fastest, so consecutive items go
						// down a column before moving to the next column.
						for( int iRow = 0; iRow < legendBoxXY.m_layoutResult.m_iRowCount; iRow++ ) 
						{
							int iRowIndex = iRow;

							// Anything to draw for this item?
							if( iItemIndex >= listTextItems.Count ) break;
							// As in the row-span branch, a break here leaves only the row loop,
							// and the remaining columns stop at once as well.
							if( iCategoryTitles >= listTextItemObject.Count ) break;

							if( listTextItems[iItemIndex].m_bCategoryTitle )
							{
								// Category title -> draw as text...
								DrawLegendEntryText( legendBoxXY, legendBoxX, legendBoxY, iColumnIndex, iRowIndex, legendBoxXY.m_layoutResult.m_iColumnWidth, legendBoxXY.m_layoutResult.m_iRowHeight, horizontalScrollBarValue, verticalScrollBarValue, iBounds, legendBoxXY.m_layoutResult.m_fontCategory, legendBoxXY.m_colorCategory, listTextItems, iItemIndex, out isNextLinePersistentIntensityLayer, listBatchItems );
							}
							else 
							{
								// The object is read before the flag is set. The pairing rule with
								// listTextItems is the same as in the row-span branch.
								object objectLegendBoxXY = listTextItemObject[iCategoryTitles];           
								isNextLinePersistentIntensityLayer = true;

								ColorRD titleTextColor = legendBoxXY.m_colorSeriesTitle;
								// Here only SeriesBaseXY objects take their own title color;
								// intensity layers keep m_colorSeriesTitle in this layout.
								if( legendBoxXY.m_bUseSeriesTitlesColors && objectLegendBoxXY is SeriesBaseXY ) {titleTextColor = (objectLegendBoxXY as SeriesBaseXY).GetTitleTextColor();}

								// Precalculate item positions and dimensions...
								amxle(legendBoxXY, legendBoxX, legendBoxY, iBounds,
									horizontalScrollBarValue, verticalScrollBarValue,
									iRow, iColumn,
									legendBoxXY.m_layoutResult.m_iRowHeight, legendBoxXY.m_layoutResult.m_iColumnWidth, legendBoxXY.m_layoutResult.m_iTitleTextHeight,
									drawColorScaleBox, onlyIntensitySeriesInLegendBoxXY,
									out int iItemRow, out int iItemColumn, out int itemX, out int itemY, out int titleText_X, out int textHeight, out int textHeightFont,
									out int iconWidth, ref legendBoxXY.m_layoutResult.m_ptTitlePos);

								// Actual draw...
								if( objectLegendBoxXY is IntensityGridSeries || objectLegendBoxXY is IntensityMeshSeries ) 
								{
									IntensitySeriesBase intensitySeries = objectLegendBoxXY as IntensitySeriesBase;

									// This call also receives the title size dimension from the
									// layout result and false for its flag argument, unlike the
									// row-span variant, which takes neither.
									DrawScaleLegendEntry(textHeightFont, iconWidth, intensitySeries, legendBoxXY.m_layoutResult.m_fontSeriesTitle, legendBoxXY.m_layoutResult.m_iTitleSizeDim2,
											false, itemX, itemY, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.m_toneColor,
											IntensityMeshSeries.GetSurfaceMeshFillStyle( intensitySeries ).ToChartType(), intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strUnitsText, 4,
											legendBoxXY.m_layoutResult.m_iTitleLineCount, ref legendBoxXY.m_layoutResult.m_ptTitlePos, ref legendBoxXY.m_layoutResult.m_ptScalePos, ref legendBoxXY.m_layoutResult.m_ptTextsPos,
											listTextItems, listBatchItems,
											legendBoxXY );
								} 
								else if( objectLegendBoxXY is PersistentSeriesRenderingIntensityLayer ) 
								{
									PersistentSeriesRenderingIntensityLayer intensityLayer = objectLegendBoxXY as PersistentSeriesRenderingIntensityLayer;

									// The layer is given the same fixed visible, zero-width, white
									// and PalettedByY values as in the row-span branch.
									DrawScaleLegendEntry(textHeightFont, iconWidth, intensityLayer, legendBoxXY.m_layoutResult.m_fontSeriesTitle, legendBoxXY.m_layoutResult.m_iTitleSizeDim2,
										false, itemX, itemY, true, intensityLayer.m_bShowTextInLegendBox, 0, ColorRD.White,
										SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.m_titleInternal, intensityLayer.m_palette, intensityLayer.m_strUnitsText, 4,
										legendBoxXY.m_layoutResult.m_iTitleLineCount, ref legendBoxXY.m_layoutResult.m_ptTitlePos, ref legendBoxXY.m_layoutResult.m_ptScalePos, ref legendBoxXY.m_layoutResult.m_ptTextsPos,
										listTextItems, listBatchItems,
										legendBoxXY );
								} 
								else 
								{
									// The column and row outputs are passed in the order returned
									// by amxle in this branch, the reverse of the row-span
									// branch's names.
									DrawLegendEntry(
										legendBoxXY, objectLegendBoxXY as SeriesBaseXY, listTextItems[iItemIndex].m_strText, titleTextColor,
										legendBoxXY.m_layoutResult.m_fontSeriesTitle,
										itemX, itemY, legendBoxXY.m_iLegendBoxCheckBoxSize, titleText_X, textHeight, legendBoxXY.m_iIconSizeWidth, legendBoxXY.m_iIconSizeHeight,
										iItemRow, iItemColumn,
										legendBoxXY.m_bShowCheckboxes, ref listBatchItems );
								}
							}

							// Same object-index rule as in the row-span branch, where it is
							// explained.
							if( isNextLinePersistentIntensityLayer ) iCategoryTitles ++;

							iItemIndex ++;
						}
					}

					// Draw all batched text at once...
					RectangleRD listRectangle = GetLegendBoxContentRect( legendBoxXY, false );
					// Same clip-and-restore batch draw as in the row-span branch.
					if( listRectangle.Height > 0 && listRectangle.Width > 0 ) 
					{
						RectangleRD clipRectBackup = m_rd.GetClipRect();
						m_rd.SetClipRect( listRectangle );
						m_rd.DrawRotatedStringBatch( listBatchItems, false );
						m_rd.SetClipRect( clipRectBackup );
					}

					foreach( BatchTextDrawItem batchItem in listBatchItems ) batchItem.Dispose();
				}
			}
		}

		/// <summary>
		/// Shortens text in place until its measured width fits the space left in seriesRect,
		/// replacing the cut tail with "...". A null text is left unchanged.
		/// </summary>
		private void AppendCategIfTextLength(ref string text, global::ElvaRo.RenderingDefinitions.SharedFont font, TextMeasureHandler measureText, ref RectangleRD seriesRect, int iTextGap)
		{
			if (text != null)
			{
				// i is the number of characters kept before the ellipsis. It starts at Length - 1,
				// so the first shortened attempt drops one character.
				int i = text.Length - 1;

				// A text of zero or one characters skips measuring and becomes "..." outright.
				if (i > 0)
				{
					string str = text;
					// The full text is measured first; if it already fits, the loop does not run
					// and text is unchanged.
					RectangleRD rectString = measureText(str, font); // size new text

					// shorten text until the whole text can be rendered into the rectangle
					while (seriesRect.Width + seriesRect.X - iTextGap < rectString.Width && i > 0)
					{
						i--;
						if (i > 0)
						{
							// append and measure
							str = text.Substring(0, i) + "...";
							rectString = measureText(str, font);
						}
						else
						{
							// When i reaches 0, only the ellipsis remains, without a final
							// measurement.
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
		/// Appends category headers and series entries type by type in a fixed order, from freeform
		/// point line through persistent layers. Each header depends only on the layout result's
		/// flag for that type, and each series must be shown in the legend and assigned to
		/// iLegendBoxIndex. Text and object lists grow in step, except for headers, which add text
		/// only. layoutPart is passed by ref but only read here.
		/// </summary>
		private void AppendSeriesCategSortText(ref LegendBoxXYLayoutResult layoutPart, List<TextWithDimensions> textLayoutInfos, List<object> listRenderedSeriesItem, int iLegendBoxIndex)
		{
			if (layoutPart.m_bUseFreeformPointLineSerieses)
			{
				// Header texts are fixed strings; they are marked as category titles so the draw
				// loop does not consume an object for them.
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
			// This list and a few others below are iterated without a null check, unlike their
			// neighbors, so they must exist when this method runs.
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
			// Persistent layers are read from m_listPersistentSeriesRenderingLayers, not
			// m_listPersistentRenderingLayers used in DrawLegendBoxXY. They are filtered only by
			// type and show-text flag, not by legend box index.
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
			// Content area of the legend box; bImplementViewportSpace is passed through to decide
			// which coordinate space it is returned in.
			RectangleRD waRect = GetLegendBoxContentRect(lb, bImplementViewportSpace);
			// Edges use inclusive right and bottom pixels, X + Width - 1. Example: with a content
			// area X=10 and Width=100 (pixels 10..109), a rectangle X=5 and Width=20 (5..24)
			// becomes X=10 and Width=15 (10..24).
			if (rdROrigIn.X < waRect.X)
			{
				// A rectangle whose last pixel is at or left of the area's first column counts as
				// having no intersection.
				if (rdROrigIn.X + rdROrigIn.Width - 1 <= waRect.X)
					return false;
				rdROrigIn.Width -= waRect.X - rdROrigIn.X;
				rdROrigIn.X = waRect.X;
			}
			// Example: a rectangle X=100 and Width=20 (100..119) against 10..109 becomes Width =
			// 10 + 100 - 100 = 10, covering 100..109.
			if (rdROrigIn.X + rdROrigIn.Width - 1 > waRect.X + waRect.Width - 1)
			{
				if (rdROrigIn.X >= waRect.X + waRect.Width - 1)
					return false;
				rdROrigIn.Width = waRect.X + waRect.Width - rdROrigIn.X;
			}
			// The vertical clip mirrors the horizontal one, using Y and Height with the same
			// inclusive edge rule.
			if (rdROrigIn.Y < waRect.Y)
			{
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

			// A final guard catches any zero or negative size left after clipping, including input
			// that already had no area.
			if (rdROrigIn.Height <= 0 || rdROrigIn.Width <= 0)
				return false;

			return true;
		}
	}
}
