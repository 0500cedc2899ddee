/*
 * Draws the legend boxes of the XY view, and shortens text that does not fit its space.
 * DrawLegendBoxViewXY is the entry point: it returns early when no box is visible, applies
 * vertical alignment, then passes each box index in turn to DrawLegendBoxXY. For each box,
 * DrawLegendBoxXY builds a list of text lines and a matching list of the series or intensity
 * layers they describe. It then walks the box's grid of rows and columns to place them and
 * collects all their text into one batch, drawn clipped to the box's client area. All boxes share
 * the renderer m_rd and the view's inner plot rectangle, so the entry point restores that
 * rectangle and resets clipping at the end. FitTextInRectangle trims a string and adds an ellipsis
 * until it fits a given width.
 */
using System;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

using Microsoft.Win32;

using ElvaRo.WPF;
using ElvaRo.WPF.BindableCharting;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.SeriesXY;


namespace ElvaRo.WPF.BindableCharting {
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable 
	{
		#region Legend-Box

		/// <summary>
		/// Draws every legend box of the XY view in list order, with anti-aliasing turned off on
		/// the renderer. Drawing a box may change the view's inner plot rectangle, so it is saved
		/// first. If it differs afterwards, it is put back and the fill stencil rectangle is
		/// rebuilt from it, so later drawing uses the original plot area.
		/// </summary>
		internal void DrawLegendBoxViewXY() 
		{
			if( m_viewXY.m_listLegendBoxes == null || m_viewXY.m_listLegendBoxes.Count < 1 ) return;	// No legend-boxes.

			// Any of the legend-boxes are visible?
			bool legendBoxVisible = false;
			if( m_viewXY.m_listLegendBoxes != null ) 
			{
				// Stops at the first visible box. Hidden boxes are still passed to DrawLegendBoxXY
				// below, which returns early for them.
				foreach( LegendBoxXY legendBox in m_viewXY.m_listLegendBoxes ?? EmptyList<LegendBoxXY>.Value ) 
				{
					if( legendBox.m_bVisible ) {legendBoxVisible = true; break;}
				}
			}
			if( !legendBoxVisible ) return;

			// Backup current plot rectangle...
			RectangleRD rectangleInsideBackup = m_viewXY.m_drawRoundGraphRectInside;

			// Draw all legend-boxes...
			m_rd.EnableAntiAlias( false );

			// Vertical alignment for all LegendBoxXY's...
			ApplyLegendBoxXYVerticalAlignment();
			
			// Every index is visited, hidden boxes included, so each box's checkbox size is
			// refreshed even when the box is not drawn.
			for( int iLegendXYIndex = 0; iLegendXYIndex < m_viewXY.m_listLegendBoxes.Count; iLegendXYIndex++ ) DrawLegendBoxXY( iLegendXYIndex );

			// Restore original ChartInnerRectangle for ViewXY...
			if( rectangleInsideBackup != m_viewXY.m_drawRoundGraphRectInside ) 
			{
				m_viewXY.m_drawRoundGraphRectInside = rectangleInsideBackup;

				m_rd.MakeRectangle( this.m_viewXY.m_drawRoundGraphRectInside, 0, ColorRD.White, ColorRD.White, ref this.m_ddFillChartStencil );
			}

			// Leaves the renderer with an empty clip rectangle instead of whatever clipping the
			// last box set.
			m_rd.SetClipRect( RectangleRD.Empty );
		}

		/// <summary>
		/// Draws one legend box: first its frame, then its items, placed row by row or column by
		/// column. Two lists describe the items. listTextItems holds every line, category titles
		/// included. listTextItemObject holds only the series or layer behind each non-title line,
		/// so two separate counters walk them.
		/// </summary>
		private void DrawLegendBoxXY( int index ) 
		{
			LegendBoxXY legendBoxXY = m_viewXY.m_listLegendBoxes[index];

			// Scaled by the DPI coefficient before the visibility check, so hidden boxes also keep
			// a current size. For example, base 12 at coefficient 1.5 gives 18, with any fraction
			// truncated.
			legendBoxXY.m_iLegendBoxCheckBoxSize = (int)(legendBoxXY.m_iLegendBoxCheckBoxSizeBase * m_fDPIXCoeff);

			// Visibility...
			if( !legendBoxXY.m_bVisible ) return;

			// Calculate LegendBoxXY rectangle...
			CalculateLegendBoxLocation( legendBoxXY );

			// Top-left corner as worked out by CalculateLegendBoxLocation; width and height come
			// from the same rendering specs.
			int legendBoxX = legendBoxXY.m_renderingSpecs.iX;
			int legendBoxY = legendBoxXY.m_renderingSpecs.iY;

			// The stored offset shifts the calculated position only while the user has not dragged
			// the box.
			if( !legendBoxXY.m_bDraggedByUser && legendBoxXY.m_offset != null ) {legendBoxX += legendBoxXY.m_offset.X; legendBoxY += legendBoxXY.m_offset.Y;}

			// Inset used for placing items: border width plus the bounds margin from the rendering
			// specs.
			int iBounds = legendBoxXY.m_iBorderWidth + legendBoxXY.m_renderingSpecs.iBounds;

			// DrawBox...
			DrawLegendBoxFrame( legendBoxXY, legendBoxX, legendBoxY, legendBoxXY.m_renderingSpecs.iW, legendBoxXY.m_renderingSpecs.iH, iBounds, false );

			// DrawItems...
			if(	(
					legendBoxXY.m_renderingSpecs.listAllSeries != null && 
					legendBoxXY.m_renderingSpecs.listAllSeries.Count > 0
				) 
				||
				(
					legendBoxXY.m_renderingSpecs.listIntensityAndPersistentSeries != null &&
					legendBoxXY.m_renderingSpecs.listIntensityAndPersistentSeries.Count > 0
				)
				)
			{
				// Stays true unless some non-intensity series, shown in a legend box, is assigned
				// to this box's index. Only the column-by-column layout uses it; the row layout
				// passes isPersistentIntensityInLegendBoxXY in its place.
				bool onlyIntensitySeriesInLegendBoxXY = true;
				if( legendBoxXY.m_renderingSpecs.listAllSeries != null ) 
				{
					foreach( SeriesBaseXY seriesBase in legendBoxXY.m_renderingSpecs.listAllSeries ) 
					{
						if( seriesBase is IntensitySeriesBase ) continue;	// The case of mixed IntensitySeries and other types is not here considered as ‘only intensity’.
						if( !seriesBase.m_bShowInLegendBox ) continue;

						if( seriesBase.m_iLegendBoxIndex == index ) {onlyIntensitySeriesInLegendBoxXY = false; break;}
					}
				}

				// List of title-items to be shown in the LegendBoxXY.
				List<TextWithDimensions> listTextItems = new List<TextWithDimensions>();

				// List of series or layers corresponding to the text items.
				List<object> listTextItemObject = new List<object>();

				// Receives each series title from IsTitleShownInLegendBox.
				string titleText = "";

				// Populate listTextItems...
				if( legendBoxXY.m_enumCategorization == LegendBoxCategorization.SeriesType ) 
				{
					GetLegendBoxXYTextItemsForSeriesTypeCategorization( ref legendBoxXY.m_renderingSpecs, listTextItems, listTextItemObject, index );
				} 
				else if( legendBoxXY.m_enumCategorization == LegendBoxCategorization.YAxes ) 
				{
					// Counts Y axes in list order, so it matches the axis index each series stores
					// in m_iAssignYAxisIndex.
					int yAxisIndex = 0;
					if( m_viewXY.m_listYAxes != null ) 
					{
						foreach( AxisY axisY in m_viewXY.m_listYAxes ?? EmptyList<AxisY>.Value ) 
						{
							// Check if there are any series assigned to this Y-axis...
							foreach( SeriesBaseXY seriesBase in legendBoxXY.m_renderingSpecs.listAllSeries ) 
							{
								// An axis title becomes a category-title line (flag true) at most
								// once per axis. It is added only if at least one series of this
								// box, shown in the legend, uses this axis, and it gets no entry
								// in listTextItemObject.
								if( yAxisIndex == seriesBase.m_iAssignYAxisIndex && seriesBase.m_bShowInLegendBox && seriesBase.m_iLegendBoxIndex == index ) 
								{
									listTextItems.Add( new TextWithDimensions( axisY.m_title.m_strTitleText, RectangleRD.Empty, true ) );
									break;
								}
							}

							// Series...
							foreach( SeriesBaseXY seriesBase in m_viewXY.GetSeriesOfAxisY( axisY ) ) 
							{
								// Each series line under the axis adds both a text line and its
								// series, so the object list stays in step with the non-title
								// lines.
								if( seriesBase.IsTitleShownInLegendBox( out titleText ) && seriesBase.m_iLegendBoxIndex == index && seriesBase.m_iAssignYAxisIndex == yAxisIndex ) 
								{
									listTextItems.Add( new TextWithDimensions( titleText, RectangleRD.Empty, false ) );
									listTextItemObject.Add( seriesBase );
								}
							}

							yAxisIndex ++;
						}
					}

					// Persistent intensity layers...
					foreach( PersistentSeriesRenderingLayerBase renderingLayerBase in m_viewXY.m_listPersistentRenderingLayers ) 
					{
						// Only intensity layers that ask for text are listed. They come after all
						// axis groups and are not filtered by box index here.
						if( !(renderingLayerBase is PersistentSeriesRenderingIntensityLayer) ) continue;
						
						PersistentSeriesRenderingIntensityLayer intensityLayer = renderingLayerBase as PersistentSeriesRenderingIntensityLayer;

						if( !intensityLayer.m_bShowTextInLegendBox ) continue;

						listTextItems.Add( new TextWithDimensions( intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false ) );
						listTextItemObject.Add( renderingLayerBase );
					}
				} 
				else 
				{
					// Without Y-axis grouping, every series in the box's list whose title is shown
					// gets one line, and there are no category titles.
					foreach( SeriesBaseXY seriesBase in legendBoxXY.m_renderingSpecs.listAllSeries ) 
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

						listTextItems.Add( new TextWithDimensions( intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false ) );
						listTextItemObject.Add( renderingLayerBase );
					}
				}

				// Calculate position of each item...
				int iItemIndex = 0;
				int iCategoryTitles = 0;
				bool isNextLinePersistentIntensityLayer;
				bool isPersistentIntensityInLegendBoxXY = legendBoxXY.m_renderingSpecs.listIntensityAndPersistentSeries != null && legendBoxXY.m_renderingSpecs.listIntensityAndPersistentSeries.Count > 0;
				// The intensity colour scale is drawn only when the box holds intensity or
				// persistent series and its scale is set visible.
				bool drawColorScaleBox = isPersistentIntensityInLegendBoxXY && legendBoxXY.m_legendBoxIntensityScale.m_bVisible;

				// The horizontal row-span layout fills row by row. The other layout branch fills column by column, so
				// the item order on screen differs between them.
				if( legendBoxXY.m_layout == LegendBoxLayout.HorizontalRowSpan ) 
				{
					// Batch draw optimization: Collect all text items into one list to be drawn at once...
					int horizontalScrollBarValue = legendBoxXY.m_horizontalScrollBar != null ? (int)legendBoxXY.m_horizontalScrollBar.Value : 0;
					// Scroll bar positions are truncated to whole pixels, and count as zero when a
					// bar does not exist. Both shift the item positions.
					int verticalScrollBarValue = legendBoxXY.m_verticalScrollBar != null ? (int)legendBoxXY.m_verticalScrollBar.Value : 0;

					List<BatchTextDrawItem> listBatchItems = new List<BatchTextDrawItem>();

					// Row-major walk. For example, with 3 columns, item 4 lands in row 1, column
					// 1.
					for( int iRow = 0; iRow < legendBoxXY.m_renderingSpecs.iRowCount; iRow++ ) 
					{
						int iRowIndex = iRow;

						for( int iColumn = 0; iColumn < legendBoxXY.m_renderingSpecs.iColumnCount; iColumn++ ) 
						{
							int iColumnIndex = iColumn;

							// Anything to draw for the current item?
							if( iItemIndex >= listTextItems.Count ) break;
							// Together with the check above, this ends the row once either list
							// runs out. The outer loop keeps going, but each later row breaks at
							// once.
							if( iCategoryTitles >= listTextItemObject.Count ) break;

							if( listTextItems[iItemIndex].m_bCategoryTitle )
							{
								// Category title -> draw as text...
								AddCategoryText( legendBoxXY, legendBoxX, legendBoxY, iColumnIndex, iRowIndex, legendBoxXY.m_renderingSpecs.iColumnW, legendBoxXY.m_renderingSpecs.iRowH, horizontalScrollBarValue, verticalScrollBarValue, iBounds, legendBoxXY.m_renderingSpecs.fontCategory, legendBoxXY.m_colorCategory, listTextItems, iItemIndex, out isNextLinePersistentIntensityLayer, listBatchItems );
							}
							else 
							{
								// A non-title line always uses up one object.
								isNextLinePersistentIntensityLayer = true;

								object objectLegendBoxXY = listTextItemObject[iCategoryTitles];

								// Text colour falls back to the box's common title colour unless
								// per-series colours are turned on. Here both series and layers
								// can supply their own colour; the column layout takes it only
								// from series.
								ColorRD titleTextColor = legendBoxXY.m_colorSeriesTitle;
								if( legendBoxXY.m_bUseSeriesTitlesColors ) 
								{
									// Use series title color...
									if( objectLegendBoxXY is SeriesBaseXY ) {titleTextColor = (objectLegendBoxXY as SeriesBaseXY).GetTitleTextColor();}
									else if( objectLegendBoxXY is PersistentSeriesRenderingIntensityLayer ) {titleTextColor = (objectLegendBoxXY as PersistentSeriesRenderingIntensityLayer).m_titleItem.m_color;}
								}

								// Precalculate item positions and dimensions...
								PrecalculateHorizontalItemPositions(legendBoxXY, legendBoxX, legendBoxY, iBounds,
									horizontalScrollBarValue, verticalScrollBarValue,
									iRow, iColumn,
									legendBoxXY.m_renderingSpecs.iRowH, legendBoxXY.m_renderingSpecs.iColumnW, legendBoxXY.m_renderingSpecs.iItemTextH,
									drawColorScaleBox, isPersistentIntensityInLegendBoxXY,
									out int iItemColumn, out int iItemRow, out int itemX, out int itemY, out int titleText_X, out int textHeight, out int textHeightFont,
									out int iconWidth, ref legendBoxXY.m_renderingSpecs.pointTitleStartOffset);

								// Actual draw...
								if( objectLegendBoxXY is IntensityGridSeries || objectLegendBoxXY is IntensityMeshSeries ) 
								{
									// Grid and mesh intensity series are drawn as a filled palette
									// item, using their own visibility, contour width, tone colour
									// and fill style.
									IntensitySeriesBase intensitySeries = objectLegendBoxXY as IntensitySeriesBase;

									DrawLegendBoxFilledItemHorizontal( textHeightFont, iconWidth, itemX, itemY, intensitySeries, legendBoxXY.m_renderingSpecs.fontSeriesTitle, 
										intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.m_toneColor,
										IntensityMeshSeries.GetSurfaceMeshFillStyle( intensitySeries ).ToChartType(), intensitySeries.m_title, intensitySeries.m_palette,
										intensitySeries.m_strUnitsText, 4, legendBoxXY.m_renderingSpecs.iTitleRowMaxCount, ref legendBoxXY.m_renderingSpecs.pointTitleStartOffset,
										ref legendBoxXY.m_renderingSpecs.pointScaleBoxStartOffset, ref legendBoxXY.m_renderingSpecs.pointUnitTextStartOffset,
										listTextItems, listBatchItems,
										legendBoxXY );
								} 
								else if( objectLegendBoxXY is PersistentSeriesRenderingIntensityLayer ) 
								{
									PersistentSeriesRenderingIntensityLayer intensityLayer = objectLegendBoxXY as PersistentSeriesRenderingIntensityLayer;

									// Layers are passed as visible, with zero contour width, a
									// white tone and a fill paletted by Y, in place of the
									// series-specific values.
									DrawLegendBoxFilledItemHorizontal( textHeightFont, iconWidth, itemX, itemY, intensityLayer, legendBoxXY.m_renderingSpecs.fontSeriesTitle, 
										true, intensityLayer.m_bShowTextInLegendBox, 0, ColorRD.White,
										SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.m_borderedFilledTitle, intensityLayer.m_palette,
										intensityLayer.m_strUnitsText, 4, legendBoxXY.m_renderingSpecs.iTitleRowMaxCount, ref legendBoxXY.m_renderingSpecs.pointTitleStartOffset,
										ref legendBoxXY.m_renderingSpecs.pointScaleBoxStartOffset, ref legendBoxXY.m_renderingSpecs.pointUnitTextStartOffset,
										listTextItems, listBatchItems,
										legendBoxXY );
								} 
								else 
								{
									// Any other object is drawn as an ordinary series line, with
									// an icon and an optional checkbox.
									DrawLegendBoxSeriesItem( legendBoxXY, objectLegendBoxXY as SeriesBaseXY, listTextItems[iItemIndex].m_strText, titleTextColor,
										legendBoxXY.m_renderingSpecs.fontSeriesTitle,
										itemX, itemY, legendBoxXY.m_iLegendBoxCheckBoxSize, titleText_X, textHeight, legendBoxXY.m_iLegendBoxIconWidth, legendBoxXY.m_iLegendBoxIconHeight,
										iItemColumn, iItemRow, legendBoxXY.m_bShowCheckboxes, ref listBatchItems );
								}
							}

							// Every line advances iItemIndex; the object counter moves only as
							// described at its declaration.
							if( isNextLinePersistentIntensityLayer ) iCategoryTitles ++;

							iItemIndex ++;
						}
					}

					// Draw all batched text at once...
					RectangleRD listRectangle = CalculateLegendBoxClientAreaRectangle( legendBoxXY, false );
					// Text is drawn only into a non-empty client area. The previous clip rectangle
					// is restored afterwards, so later drawing is not confined to this box's list
					// area.
					if( listRectangle.Height > 0 && listRectangle.Width > 0 ) 
					{
						RectangleRD clipRectBackup = m_rd.GetClipRect();
						m_rd.SetClipRect( listRectangle );
						m_rd.DrawRotatedStringBatch( listBatchItems, false );
						m_rd.SetClipRect( clipRectBackup );
					}

					// Batch items are disposed even when nothing was drawn; the list is rebuilt on
					// every call.
					foreach( BatchTextDrawItem batchItem in listBatchItems ) batchItem.Dispose();
				} 
				else {
					// Batch draw optimization: Collect all text items into one list to be drawn at once...
					int horizontalScrollBarValue = legendBoxXY.m_horizontalScrollBar != null ? (int)legendBoxXY.m_horizontalScrollBar.Value : 0;
					int verticalScrollBarValue = legendBoxXY.m_verticalScrollBar != null ? (int)legendBoxXY.m_verticalScrollBar.Value : 0;
					
					List<BatchTextDrawItem> listBatchItems = new List<BatchTextDrawItem>();

					// Fill column by column...
					for( int iColumn = 0; iColumn < legendBoxXY.m_renderingSpecs.iColumnCount; iColumn++ ) 
					{
						int iColumnIndex = iColumn;

						// Column-major walk. For example, with 4 rows, item 5 lands in column 1,
						// row 1.
						for( int iRow = 0; iRow < legendBoxXY.m_renderingSpecs.iRowCount; iRow++ ) 
						{
							int iRowIndex = iRow;

							// Anything to draw for this item?
							if( iItemIndex >= listTextItems.Count ) break;
							// Same end-of-items checks as the row layout, here ending the current
							// column.
							if( iCategoryTitles >= listTextItemObject.Count ) break;

							if( listTextItems[iItemIndex].m_bCategoryTitle )
							{
								// Category title -> draw as text...
								AddCategoryText( legendBoxXY, legendBoxX, legendBoxY, iColumnIndex, iRowIndex, legendBoxXY.m_renderingSpecs.iColumnW, legendBoxXY.m_renderingSpecs.iRowH, horizontalScrollBarValue, verticalScrollBarValue, iBounds, legendBoxXY.m_renderingSpecs.fontCategory, legendBoxXY.m_colorCategory, listTextItems, iItemIndex, out isNextLinePersistentIntensityLayer, listBatchItems );
							}
							else 
							{
								object objectLegendBoxXY = listTextItemObject[iCategoryTitles];           
								isNextLinePersistentIntensityLayer = true;

								ColorRD titleTextColor = legendBoxXY.m_colorSeriesTitle;
								// Only series supply their own title colour in this layout; layers
								// keep the box's common colour.
								if( legendBoxXY.m_bUseSeriesTitlesColors && objectLegendBoxXY is SeriesBaseXY ) {titleTextColor = (objectLegendBoxXY as SeriesBaseXY).GetTitleTextColor();}

								// Precalculate item positions and dimensions...
								PrecalculateVerticalItemPositions(legendBoxXY, legendBoxX, legendBoxY, iBounds,
									horizontalScrollBarValue, verticalScrollBarValue,
									iRow, iColumn,
									legendBoxXY.m_renderingSpecs.iRowH, legendBoxXY.m_renderingSpecs.iColumnW, legendBoxXY.m_renderingSpecs.iItemTextH,
									drawColorScaleBox, onlyIntensitySeriesInLegendBoxXY,
									out int iItemRow, out int iItemColumn, out int itemX, out int itemY, out int titleText_X, out int textHeight, out int textHeightFont,
									out int iconWidth, ref legendBoxXY.m_renderingSpecs.pointTitleStartOffset);

								// Actual draw...
								if( objectLegendBoxXY is IntensityGridSeries || objectLegendBoxXY is IntensityMeshSeries ) 
								{
									IntensitySeriesBase intensitySeries = objectLegendBoxXY as IntensitySeriesBase;

									DrawLegendBoxFilledItemVertical(textHeightFont, iconWidth, intensitySeries, legendBoxXY.m_renderingSpecs.fontSeriesTitle, legendBoxXY.m_renderingSpecs.iTitleBoxMinHeight,
											false, itemX, itemY, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.m_toneColor,
											IntensityMeshSeries.GetSurfaceMeshFillStyle( intensitySeries ).ToChartType(), intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strUnitsText, 4,
											legendBoxXY.m_renderingSpecs.iTitleRowMaxCount, ref legendBoxXY.m_renderingSpecs.pointTitleStartOffset, ref legendBoxXY.m_renderingSpecs.pointScaleBoxStartOffset, ref legendBoxXY.m_renderingSpecs.pointUnitTextStartOffset,
											listTextItems, listBatchItems,
											legendBoxXY );
								} 
								else if( objectLegendBoxXY is PersistentSeriesRenderingIntensityLayer ) 
								{
									PersistentSeriesRenderingIntensityLayer intensityLayer = objectLegendBoxXY as PersistentSeriesRenderingIntensityLayer;

									DrawLegendBoxFilledItemVertical(textHeightFont, iconWidth, intensityLayer, legendBoxXY.m_renderingSpecs.fontSeriesTitle, legendBoxXY.m_renderingSpecs.iTitleBoxMinHeight,
										false, itemX, itemY, true, intensityLayer.m_bShowTextInLegendBox, 0, ColorRD.White,
										SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.m_borderedFilledTitle, intensityLayer.m_palette, intensityLayer.m_strUnitsText, 4,
										legendBoxXY.m_renderingSpecs.iTitleRowMaxCount, ref legendBoxXY.m_renderingSpecs.pointTitleStartOffset, ref legendBoxXY.m_renderingSpecs.pointScaleBoxStartOffset, ref legendBoxXY.m_renderingSpecs.pointUnitTextStartOffset,
										listTextItems, listBatchItems,
										legendBoxXY );
								} 
								else 
								{
									// Row and column are passed in the reverse order of the row
									// layout, matching the order in which
									// PrecalculateVerticalItemPositions returns them.
									DrawLegendBoxSeriesItem(
										legendBoxXY, objectLegendBoxXY as SeriesBaseXY, listTextItems[iItemIndex].m_strText, titleTextColor,
										legendBoxXY.m_renderingSpecs.fontSeriesTitle,
										itemX, itemY, legendBoxXY.m_iLegendBoxCheckBoxSize, titleText_X, textHeight, legendBoxXY.m_iLegendBoxIconWidth, legendBoxXY.m_iLegendBoxIconHeight,
										iItemRow, iItemColumn,
										legendBoxXY.m_bShowCheckboxes, ref listBatchItems );
								}
							}

							if( isNextLinePersistentIntensityLayer ) iCategoryTitles ++;

							iItemIndex ++;
						}
					}

					// Draw all batched text at once...
					RectangleRD listRectangle = CalculateLegendBoxClientAreaRectangle( legendBoxXY, false );
					// Same clipped batch draw and clip restore as the row layout.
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
		/// Shortens strText in place, so its measured width fits between textX and the right edge
		/// of textRectangle; the removed tail is replaced by an ellipsis. Null is left unchanged. A
		/// string of one character or less becomes just the ellipsis, without measuring.
		/// </summary>
		private void FitTextInRectangle( ref string strText, SharedFont font, delegateMeasureString measureString, ref RectangleRD textRectangle, int textX) {
			if( strText != null ) 
			{
				int iStringResizingIndex = strText.Length - 1;
				if( 0 < iStringResizingIndex ) 
				{
					string s = strText;
					RectangleRD sizeString = measureString( s, font );

					// Available width is textRectangle.X + Width - textX. Each pass drops one more
					// character. For "Voltage" (index 6), the first trial is "Volta…", then
					// "Volt…", and so on.
					while(textRectangle.Width + textRectangle.X - textX < sizeString.Width && 0 < iStringResizingIndex) 
					{
						iStringResizingIndex --;
						if(0 < iStringResizingIndex ) 
						{
							s = strText.Substring(0, iStringResizingIndex) + "…";
							sizeString = measureString( s, font );
						} else 
						{
							// Once no characters are left, the lone ellipsis is kept without
							// checking whether it fits.
							s = "…";
							break;
						}
					}
					// If the full text already fits, the loop never runs and s still holds the
					// original string.
					strText = s;
				} else {				
					strText = "…";	
				}
			}
		}

		#endregion
	}
}
