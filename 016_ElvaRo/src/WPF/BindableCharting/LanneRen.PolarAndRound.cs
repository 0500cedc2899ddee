/*
 * Draws the polar-view parts of the chart control and the pieces shared by round views: axis event
 * markers, annotations, the legend box, zoom rectangles, the round background fill and rotated
 * axis title text. The marker, annotation and legend methods read items from m_viewPolar and draw
 * through the renderer in m_rd. Text is not drawn item by item: each routine gathers
 * BatchTextDrawItem objects into a list and sends the whole list in one DrawRotatedStringBatch
 * call after the shapes. The legend box builds a flat list of text rows plus a parallel list of
 * the series or sector objects behind them, then lays the rows out in a grid of cells. Stencil and
 * clip state changed on m_rd is put back before the routines return, except the legend box, which
 * leaves the clip rectangle empty and anti-aliasing off.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Windows.Controls;
using System.Windows;
using ElvaRo.WPF.BindableCharting.SeriesPolar;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewRound;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF;
using ElvaRo.Common;
using ElvaRo.WPF.BindableCharting.Extensions;
using ElvaRo.WPF.BindableCharting.EventMarkers;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using MouseHighlight = ElvaRo.WPF.BindableCharting.Highlight; // another name of the item highlight enum
using static ElvaRo.WPF.BindableCharting.Views.View2D; // nested ZoomPanState2D


namespace ElvaRo.WPF.BindableCharting
{   
    public sealed partial class LightningChart : ContentControl, IWeakEventListener
    {
        #region Polar drawing
        /// <summary>
        /// Returns at once when there is no axis list. For each polar axis it scans every event
        /// marker of the polar view and draws the visible markers bound to that axis, so the cost
        /// is axes times markers, and a marker whose axis is not in the list is never drawn.
        /// </summary>
        private void DrawPolarChartAxisEventMarkers()
        {
            if (m_viewPolar.m_listAxesPolar == null) return;
            // One list for the whole call, so all marker text goes out in a single batch after
            // every marker symbol has been drawn.
            List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> batchTextDrawList = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            
            for (int iAxisPolarIndex = 0; iAxisPolarIndex < m_viewPolar.m_listAxesPolar.Count; iAxisPolarIndex++)
            {
                AxisPolar axis = m_viewPolar.m_listAxesPolar[iAxisPolarIndex];
                    foreach (PolarEventMarker marker in m_viewPolar.m_listEventMarkers)
                    {
                        // Owners are set on every marker on each axis pass, before its axis and
                        // visibility fields are read below.
                        if (marker != null)
                            marker.SetSubNodeOwners(m_viewPolar);
                        if (marker.m_axisPolar == axis && marker.m_bVisible)
                        {
                            // Each marker fills its own list, which is then appended, so the text
                            // of one marker stays together in the shared batch.
                            List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> lineBatchTexts = new List<BatchTextDrawItem>();
                            DrawPolarChartAxisEventMarker(marker, lineBatchTexts);
                            batchTextDrawList.AddRange(lineBatchTexts);
                        }
                    }
            }

            // The render call is skipped when no visible marker produced text.
            if (batchTextDrawList.Count > 0)
                m_rd.DrawRotatedStringBatch(batchTextDrawList, false);
            // Items are disposed after the batch call whether or not it ran, so the list must not
            // be used again afterwards.
            foreach (ElvaRo.RenderingDefinitions.BatchTextDrawItem item in batchTextDrawList)
            {
                item.Dispose();
            }
        }

        /// <summary>
        /// Turns the marker's angle and amplitude into screen coordinates through its axis, adds
        /// the marker's offset, decides whether it falls in a clipped region, and if not draws it
        /// and stores the symbol's top-left corner as whole numbers. Markers with no axis are
        /// ignored.
        /// </summary>
        private void DrawPolarChartAxisEventMarker(PolarEventMarker marker, List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listBatchTexts)
        {
            AxisPolar axis = marker.m_axisPolar;
            if (axis != null)
            {
                PointFloat gridPoint;
                double dFoo1, dFoo2;
                // The two conversion values are fetched once and used both for ValueToCoord and
                // for the Center clipping thresholds further down, where dFoo2 divides the grid
                // radius.
                axis.GetValueToCoordConversionValues(out dFoo1, out dFoo2);
                // The marker angle is converted with RadToDeg before being handed to ValueToCoord.
                axis.ValueToCoord(marker.m_dAngle.RadToDeg(), marker.m_dAmplitude, dFoo1, dFoo2, out gridPoint.X, out gridPoint.Y, false);
                // The offset is added after conversion, so it moves the marker in screen units,
                // not in angle or amplitude.
                ElvaRo.RenderingDefinitions.PointFloat markerPoint = gridPoint.ToRenderingType() + marker.m_offset.ToPF();
                #region Clipping
                bool clip = false;

                if (marker.ClipInsideGraph)
                {
                    // The shifted point is mapped back with CoordsToUCValue and its SqSum compared
                    // with 1; read as x squared plus y squared, a point at (0.8, 0.7) gives 1.13
                    // and is clipped as lying outside the graph circle.
                    if (axis.m_ViewBase.CoordsToUCValue(markerPoint, false).ToPF().SqSum() > 1) clip = true;
                }
                // Four separate tests, any one of which sets clip: InnerCircle hides amplitudes
                // below the minimum (normal axis) or above the maximum (reversed axis); Center
                // hides amplitudes past a threshold built from half the grid diameter. Example for
                // Center with grid diameter 400, dFoo2 = -4 and maximum 100: 400 / 2 / 4 + 100 =
                // 150, so amplitudes below 150 are clipped. The reversed case uses +dFoo2 and the
                // minimum the same way.
                if (!clip && !(marker.m_CenterClipping == CenterClipping.InnerCircle && (!axis.m_bAmplitudeReversed) && marker.m_dAmplitude < axis.m_dMinAmplitude))
                { if (!(marker.m_CenterClipping == CenterClipping.InnerCircle && (axis.m_bAmplitudeReversed) && marker.m_dAmplitude > axis.m_dMaxAmplitude))
                    {   if (!(marker.m_CenterClipping == CenterClipping.Center && (!axis.m_bAmplitudeReversed) && marker.m_dAmplitude < axis.m_dGridDiameterMax / 2d / -dFoo2 + axis.m_dMaxAmplitude))
                        {    if (!(marker.m_CenterClipping == CenterClipping.Center && (axis.m_bAmplitudeReversed) && marker.m_dAmplitude > axis.m_dGridDiameterMax / 2d / dFoo2 + axis.m_dMinAmplitude))
                            {                                
                                // Reached only when the graph-circle test and all four amplitude
                                // tests let the marker through.
                                clip = false;
                            }
                            else clip = true;
                        }
                        else clip = true;
                    }
                    else clip = true;
                }
                else clip = true;

                #endregion
                // When clipped, both drawing and the coordinate update are skipped, so
                // m_iNonBindXCoordinate and m_iNonBindYCoordinate keep their earlier values.
                if (!clip)
                {                    
                    // Marker text is appended to the caller's list through the ref argument and
                    // drawn later in the batch.
                    DrawEventMarker<PointShapeStyle>(markerPoint.X, markerPoint.Y, marker, 0, ref listBatchTexts, false, true, null);
                    // The symbol rectangle is read after DrawEventMarker has drawn it; the int
                    // casts truncate the fractional part.
                    marker.m_iNonBindXCoordinate = (int)marker.m_rectSymbolPage0.X;
                    marker.m_iNonBindYCoordinate = (int)marker.m_rectSymbolPage0.Y;
                    
                }                
            }
        }


        /// <summary>
        /// Draws the annotations of the polar view that are visible and bound to a polar axis,
        /// collecting their text in one list that is drawn in a single batch at the end. Returns at
        /// once when there is no annotation list.
        /// </summary>
        private void DrawAnnotationsPolar()
        {
            if (m_viewPolar.m_listAnnotations == null) return;
            List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listBatchTexts = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            foreach (AnnotationBase annotation in m_viewPolar.m_listAnnotations)
            {
                if (annotation != null)
                {
                    // Owners are set on each annotation before its visibility and axis are tested,
                    // hidden ones included.
                    annotation.SetSubNodeOwners(m_viewPolar); 
                }
                if (annotation.m_bVisible && annotation.m_axisPolar != null)
                {

                    // The annotation is handed to DrawAnnotationRound, which appends its text
                    // items to the shared list.
                    DrawAnnotationRound(annotation, ref listBatchTexts);

                }
            }
            // Unlike the marker routine, the batch is sent even when the list is empty and its
            // items are not disposed here.
            m_rd.DrawRotatedStringBatch(listBatchTexts, false);
        }
        #endregion


        #region Legend boxes for polar charts

        /// <summary>
        /// Draws the polar legend box from precomputed layout specs: frame first, then a list of
        /// text rows built according to the categorization setting, then those rows placed in a
        /// grid of cells, with text clipped to the box's client area. Returns early when there is
        /// no renderer or legend box, or the box is hidden.
        /// </summary>
        private void DrawLegendBoxViewPolar(LegendBoxPolarRenderingSpecs specs)
        {
            if (m_rd == null || m_viewPolar.m_legendBox == null || !m_viewPolar.m_legendBox.m_bVisible) return;
            // Anti-aliasing is switched off for the legend drawing and is not turned back on in
            // this method.
            m_rd.EnableAntiAlias(false);

            LegendBoxPolar legendBox = m_viewPolar.m_legendBox as LegendBoxPolar;
            // The checkbox size is rescaled from its base value on every call; e.g. base 12 with a
            // DPI coefficient of 1.5 gives 18, and the int cast truncates fractions.
            legendBox.m_iLegendBoxCheckBoxSize = (int)(legendBox.m_iLegendBoxCheckBoxSizeBase * m_fDPIXCoeff);
            if (legendBox != null) legendBox.SetSubNodeOwners(m_viewPolar);
			// The same right margin goes to the frame, the category text and the item position
			// routines so that they line up.
			const int iItemRowRightMargin = 5;
            List<RoundItemBase> listPolarSeries = m_viewPolar.GetAllPolarSeries();
            // The frame is drawn even when there are no series or sectors to list.
            DrawLegendBoxFrame(legendBox, specs.iX, specs.iY, specs.iW, specs.iH, iItemRowRightMargin, false);

            // Rows are built only when there is at least one polar series or one sector.
            if (listPolarSeries.Count > 0 || (m_viewPolar.m_listSectors != null && m_viewPolar.m_listSectors.Count > 0))
            {
                // legendItems holds every row, category titles included (marked by
                // m_bCategoryTitle); legendItemObjects holds only the series or sector behind each
                // non-title row, in the same order.
                List<TextWithDimensions> legendItems = new List<TextWithDimensions>();
                List<object> legendItemObjects = new List<object>();

                #region Build LegendBoxPolar items list

                // SeriesType groups rows under area, line, sector and intensity headings; each
                // heading appears when its specs flag is set, and then only items with
                // m_bShowInLegendBox set are listed under it.
                if (legendBox.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
                {
                    if (specs.bShowAreaSeriesCategory) legendItems.Add(new TextWithDimensions(legendBox.m_strAreaSeriesCategoryTitle, RectangleRD.Empty, true));
                    foreach (AreaSeriesPolar series in m_viewPolar.m_listAreaSeriesPolar)
                    {
                        if (!series.m_bShowInLegendBox) continue;
                        legendItems.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                        legendItemObjects.Add(series);
                    }

                    if (specs.bShowLineSeriesCategory) legendItems.Add(new TextWithDimensions(legendBox.m_strLineSeriesCategoryTitle, RectangleRD.Empty, true));
                    foreach (PointLineSeriesPolar series in m_viewPolar.m_listPolarLineSeries)
                    {
                        if (!series.m_bShowInLegendBox) continue;
                        legendItems.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                        legendItemObjects.Add(series);
                    }

                    if (specs.bShowSectorsCategory) legendItems.Add(new TextWithDimensions(legendBox.m_strSectorsCategoryTitle, RectangleRD.Empty, true));
                    if (m_viewPolar.m_listSectors != null)
                    {
                        // The cast lets ?? supply an empty sequence; the surrounding null check
                        // already covers the null case.
                        foreach (Sector sector in (IEnumerable<Sector>)m_viewPolar.m_listSectors ?? EmptyList<Sector>.Value)
                        {
                            if (!sector.m_bShowInLegendBox) continue;
                            legendItems.Add(new TextWithDimensions(sector.m_title.m_strTitleText, RectangleRD.Empty, false));
                            legendItemObjects.Add(sector);
                        }
                    }

                    if (specs.bShowIntensitySeriesCategory) legendItems.Add(new TextWithDimensions(legendBox.m_strIntensitySeriesCategoryTitle, RectangleRD.Empty, true));
					if (m_viewPolar.m_listIntensityGridSeries != null)
					{
						foreach (IntensityGridSeriesPolar series in m_viewPolar.m_listIntensityGridSeries)
						{
							if (!series.m_bShowInLegendBox) continue;
							legendItems.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
							legendItemObjects.Add(series);
						}
					}
                }
                else if (legendBox.m_enumCategorization == PolarLegendBoxCategorization.Axes)
                {
                    // Axes categorization emits each axis title as a heading row, then that axis's
                    // series that are marked for the legend box, then the sectors whose
                    // m_axisPolar is that axis.
                    foreach (AxisPolar axis in m_viewPolar.m_listAxesPolar)
                    {
                        legendItems.Add(new TextWithDimensions(axis.m_title.m_strTitleText, RectangleRD.Empty, true));
                        foreach (RoundItemBase series in m_viewPolar.GetSeriesOfAxis(axis))
                        {
                            if (!series.m_bShowInLegendBox) continue;
                            legendItems.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                            legendItemObjects.Add(series);
                        }
                        if (m_viewPolar.m_listSectors != null)
                        {
                            foreach (Sector sector in (IEnumerable<Sector>)m_viewPolar.m_listSectors ?? EmptyList<Sector>.Value)
                            {
                                // Sectors here are chosen by axis alone; their m_bShowInLegendBox
                                // flag is not read in this branch.
                                if (sector.m_axisPolar != axis) continue;
                                legendItems.Add(new TextWithDimensions(sector.m_title.m_strTitleText, RectangleRD.Empty, false));
                                legendItemObjects.Add(sector);
                            }
                        }
                    }
                }
                else
                {
                    // Any other categorization gives a flat list with no headings: all polar
                    // series marked for the legend, then all sectors marked for it.
                    foreach (RoundItemBase series in listPolarSeries)
                    {
                        if (!series.m_bShowInLegendBox) continue;
                        legendItems.Add(new TextWithDimensions(series.m_title.m_strTitleText, RectangleRD.Empty, false));
                        legendItemObjects.Add(series);
                    }
                    if (m_viewPolar.m_listSectors != null)
                    {
                        foreach (Sector sector in (IEnumerable<Sector>)m_viewPolar.m_listSectors ?? EmptyList<Sector>.Value)
                        {
                            if (!sector.m_bShowInLegendBox) continue;
                            legendItems.Add(new TextWithDimensions(sector.m_title.m_strTitleText, RectangleRD.Empty, false));
                            legendItemObjects.Add(sector);
                        }
                    }
                }
                #endregion


                #region Draw LegendBoxPolar items
                // iLegendItemIndex moves forward on every cell; iLegendItemObjectIndex moves only
                // when the cell reports bDrew, which keeps it pointing at the object of the next
                // non-title row.
                int iLegendItemObjectIndex = 0, iLegendItemIndex = 0;
                bool bDrew;
                // Horizontal layouts fill row by row; with two columns and rows A, B, C, the first
                // row gets A and B and the second gets C.
                if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Scrollbar positions become pixel offsets for the cells, truncated to int,
                    // and 0 when a scrollbar does not exist.
                    int iXOffset = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
                    int iYOffset = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;
                    List<BatchTextDrawItem> legendBoxBatchList = new List<BatchTextDrawItem>();
                    for (int row = 0; row < specs.iRowCount; row++)
                    {
                        for (int column = 0; column < specs.iColumnCount; column++)
                        {
                            // The break leaves only the column loop; every later row then breaks
                            // at once, so no cell is drawn past the last row.
                            if (iLegendItemIndex >= legendItems.Count) break;
                            if (legendItems[iLegendItemIndex].m_bCategoryTitle)
                            {
                                // For heading rows bDrew comes from AddCategoryText, which also
                                // adds the heading text to the batch list.
                                AddCategoryText(legendBox, specs.iX, specs.iY, column, row, specs.iColumnW, specs.iRowH, iXOffset, iYOffset, iItemRowRightMargin,
                                                specs.fontCategory, legendBox.m_colorCategory, legendItems, iLegendItemIndex, out bDrew, legendBoxBatchList);
                            }
                            else
                            {
                                // A series or sector cell always counts as drawn, so the object
                                // index advances past it.
                                bDrew = true;
                                ColorRD colorSeriesTitle = legendBox.m_colorSeriesTitle;
                                object item = legendItemObjects[iLegendItemObjectIndex];
                                RoundItemBase rSeries = item as RoundItemBase;
                                // With series title colours on, the colour comes from the series
                                // title or the sector title; any other item keeps the legend box's
                                // default colour.
                                if (legendBox.m_bUseSeriesTitlesColors)
                                {
                                    if (rSeries != null)
                                        colorSeriesTitle = rSeries.m_title.m_color;
                                    else if (item is Sector)
                                        colorSeriesTitle = (item as Sector).m_title.m_color;
                                }
                                bool expandItem = false;

                                // A point-line series whose colour style is not LineStyle and
                                // whose palette has legend steps, or an intensity grid series with
                                // such a palette, is drawn as an expanded item with a palette
                                // scale instead of a single checkbox row.
                                if (item is PointLineSeriesPolar)
                                {
                                    expandItem = (item as PointLineSeriesPolar).m_ColorStyle != PolarColorStyle.LineStyle && (item as PointLineSeriesPolar).m_palette != null && 0 < (item as PointLineSeriesPolar).m_palette.m_listSortedPaletteStepsForLegendBox.Count;
                                }
                                else if (item is IntensityGridSeriesPolar)
                                {
                                    expandItem = rSeries != null && rSeries.m_palette != null && 0 < rSeries.m_palette.m_listSortedPaletteStepsForLegendBox.Count;
                                }

                                int iDrawItemX, iDrawItemY, iHorzItemW, iHorzItemH, iDrawBoxX, iDrawBoxY, iVerItemW, iVerItemH;
                                // Computes the cell's text, checkbox and item positions plus both
                                // horizontal and vertical item sizes; specs.pointTitleStartOffset
                                // is passed by ref and may change from one cell to the next.
                                PrecalculateHorizontalItemPositions(legendBox, specs.iX, specs.iY, iItemRowRightMargin, iXOffset, iYOffset, row, column, specs.iRowH, specs.iColumnW, specs.iItemTextH, specs.bDrawPaletteScale, 
                                                                    false, out iDrawItemX, out iDrawItemY, out iHorzItemW, out iHorzItemH, out iDrawBoxX, out iDrawBoxY, out iVerItemW, out iVerItemH, ref specs.pointTitleStartOffset);
                                if (expandItem)
                                {

                                    // Drawn as a palette-by-value fill with a transparent base
                                    // colour; the title, scale box and unit text offsets in specs
                                    // are threaded through by ref for the following cells.
                                    DrawLegendBoxFilledItemHorizontal(iVerItemW, iVerItemH, iHorzItemW, iHorzItemH, rSeries, specs.fontSeriesTitle, rSeries.m_bVisible,
                                        rSeries.m_bShowInLegendBox, 0d, ColorRD.Transparent, SurfaceFillStyle.PalettedByValue, rSeries.m_title, rSeries.m_palette, rSeries.m_strUnitsText,
                                        4, specs.iTitleRowMaxCount, ref specs.pointTitleStartOffset, ref specs.pointScaleBoxStartOffset, ref specs.pointUnitTextStartOffset,
                                        legendItems, legendBoxBatchList, legendBox);
                                    
                                }
                                else
                                {
                                    // Standard row: checkbox, icon and title text, with the text
                                    // appended to the legend batch list.
                                    DrawLegendBoxRoundSeriesItem(m_viewPolar.m_legendBox, legendItemObjects[iLegendItemObjectIndex], legendItems[iLegendItemIndex].m_strText,
                                                         colorSeriesTitle, specs.fontSeriesTitle, iHorzItemW, iHorzItemH, legendBox.m_iLegendBoxCheckBoxSize,
                                                         iDrawBoxX, iDrawBoxY, legendBox.m_iLegendBoxIconWidth, legendBox.m_iLegendBoxIconHeight,
                                                         iDrawItemX, iDrawItemY, legendBox.m_bShowCheckboxes, ref legendBoxBatchList);
                                }
                            }
                            if (bDrew) iLegendItemObjectIndex++;
                            iLegendItemIndex++;
                        }
                    }

                    // Text is drawn only after all cells are placed, clipped to the legend client
                    // area so that scrolled rows outside it do not show; the previous clip
                    // rectangle is saved and restored around the call. When the client area has no
                    // width or height, the batched text is not drawn at all.
                    var clippingRectangle = CalculateLegendBoxClientAreaRectangle(legendBox, false);
                    if (clippingRectangle.Height > 0 && clippingRectangle.Width > 0)
                    {
                        var rdClipBuffer = m_rd.GetClipRect();        
                        m_rd.SetClipRect(clippingRectangle);
                        m_rd.DrawRotatedStringBatch(legendBoxBatchList, false);
                        m_rd.SetClipRect(rdClipBuffer);
                    }
                }
                else if (legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {

                    int iXOffset = legendBox.m_horizontalScrollBar != null ? (int)legendBox.m_horizontalScrollBar.Value : 0;
                    int iYOffset = legendBox.m_verticalScrollBar != null ? (int)legendBox.m_verticalScrollBar.Value : 0;
                    List<BatchTextDrawItem> legendBoxBatchList = new List<BatchTextDrawItem>();
                    // Vertical layouts fill column by column; with three rows and items A to D,
                    // the first column gets A, B, C and the second gets D.
                    for (int column = 0; column < specs.iColumnCount; column++)
                    {
                        for (int row = 0; row < specs.iRowCount; row++)
                        {
                            if (iLegendItemIndex >= legendItems.Count) break;
                            // bDrew is cleared for each cell here; in the horizontal branch every
                            // path assigns it before use.
                            bDrew = false;
                            if (legendItems[iLegendItemIndex].m_bCategoryTitle)
                            {

                                AddCategoryText(legendBox, specs.iX, specs.iY, column, row, specs.iColumnW, specs.iRowH, iXOffset, iYOffset, iItemRowRightMargin,
                                                specs.fontCategory, legendBox.m_colorCategory, legendItems, iLegendItemIndex, out bDrew, legendBoxBatchList);
                            }
                            else
                            {
                                bDrew = true;
                                ColorRD colorSeriesTitle = legendBox.m_colorSeriesTitle;
                                object item = legendItemObjects[iLegendItemObjectIndex];
                                RoundItemBase rSeries = item as RoundItemBase;
                                if (legendBox.m_bUseSeriesTitlesColors)
                                {
                                    if (rSeries != null)
                                        colorSeriesTitle = rSeries.m_title.m_color;
                                    else if (item is Sector)
                                        colorSeriesTitle = (item as Sector).m_title.m_color;
                                }
                                bool expandItem = false;

                                if (item is PointLineSeriesPolar)
                                {
                                    expandItem = (item as PointLineSeriesPolar).m_ColorStyle != PolarColorStyle.LineStyle && (item as PointLineSeriesPolar).m_palette != null && 0 < (item as PointLineSeriesPolar).m_palette.m_listSortedPaletteStepsForLegendBox.Count;
                                }
                                else if (item is IntensityGridSeriesPolar)
                                {
                                    expandItem = rSeries != null && rSeries.m_palette != null && 0 < rSeries.m_palette.m_listSortedPaletteStepsForLegendBox.Count;
                                }

                                int iDrawItemX;
                                int iDrawItemY;
                                int iHorzItemW;
                                int iHorzItemH;
                                int iDrawBoxX;
                                int iDrawBoxY;
                                int iVerItemW;
                                int iVerItemH;

                                // The vertical variant also takes bHasOnlyPaletteSeries when
                                // working out positions and sizes.
                                PrecalculateVerticalItemPositions(legendBox, specs.iX, specs.iY, iItemRowRightMargin, iXOffset, iYOffset, row, column, specs.iRowH, specs.iColumnW, specs.iItemTextH, specs.bDrawPaletteScale, specs.bHasOnlyPaletteSeries,
                                                                  out iDrawItemX, out iDrawItemY, out iHorzItemW, out iHorzItemH, out iDrawBoxX, out iDrawBoxY, out iVerItemW, out iVerItemH, ref specs.pointTitleStartOffset);

                                if (expandItem)
                                {

                                    // Vertical expanded items get the minimum title box width from
                                    // specs; the other arguments match the horizontal call.
                                    DrawLegendBoxFilledItemVertical(iVerItemW, iVerItemH, rSeries, specs.fontSeriesTitle, specs.iTitleBoxMinWidth, false, iHorzItemW,
                                                                    iHorzItemH, rSeries.m_bVisible,
                                                                    rSeries.m_bShowInLegendBox, 0d, ColorRD.Transparent, SurfaceFillStyle.PalettedByValue,
                                                                    rSeries.m_title, rSeries.m_palette, rSeries.m_strUnitsText, 4, specs.iTitleRowMaxCount,
                                                                    ref specs.pointTitleStartOffset, ref specs.pointScaleBoxStartOffset, ref specs.pointUnitTextStartOffset,
                                                                    legendItems, legendBoxBatchList, legendBox);


                                }
                                else
                                {
                                    DrawLegendBoxRoundSeriesItem(m_viewPolar.m_legendBox, legendItemObjects[iLegendItemObjectIndex], legendItems[iLegendItemIndex].m_strText,
                                                         colorSeriesTitle, specs.fontSeriesTitle, iHorzItemW, iHorzItemH, legendBox.m_iLegendBoxCheckBoxSize,
                                                         iDrawBoxX, iDrawBoxY, legendBox.m_iLegendBoxIconWidth, legendBox.m_iLegendBoxIconHeight,
                                                         iDrawItemX, iDrawItemY, legendBox.m_bShowCheckboxes, ref legendBoxBatchList);

                                }
                            }
                            if (bDrew) iLegendItemObjectIndex++;
                            iLegendItemIndex++;
                        }
                    }
                    // Same clipping and restore sequence as in the horizontal branch.
                    var clippingRectangle = CalculateLegendBoxClientAreaRectangle(legendBox, false);
                    if (clippingRectangle.Height > 0 && clippingRectangle.Width > 0)
                    {
                        var rdClipBuffer = m_rd.GetClipRect();
                        m_rd.SetClipRect(clippingRectangle);                        
                        m_rd.DrawRotatedStringBatch(legendBoxBatchList, false);
                        m_rd.SetClipRect(rdClipBuffer);                            
                    }
                }
                #endregion
            }
            // The clip rectangle is cleared to empty at the end whichever layout ran, and also
            // when no rows were built.
            m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
        }
        #endregion
        #region Round view interaction


        /// <summary>
        /// Draws zoom feedback only while the view is in the Zooming state: the zoom rectangle's
        /// fill and outline when it is set, and, when right-to-left zoom is not Off and a zoom-out
        /// rectangle is set, that rectangle's fill plus outline and cross. Both can be drawn in the
        /// same call.
        /// </summary>
        private void DrawRoundZoomElements(ViewRoundBase view)
        {
            if (view.ZoomPanState == ZoomPanState2D.Zooming)
            {
                ZoomPanOptionsRound options = view.GetZoomPanOptions();
                if (view.m_rectZoom != RectangleRD.Empty)
                {
                    // Fill goes first so the outline drawn from the draw data stays on top of it.
                    if (options.m_zoomRectFill.m_enumStyle != RectFillStyle.None) DrawRectFill(view.m_rectZoom, options.m_zoomRectFill, false, RectangleRD.Empty);
                    m_rd.DrawWithDrawData(view.m_ddZoomRect);
                }

                if (options.m_rightToLeftZoomAction != RightToLeftZoomActionRound.Off && view.m_rectZoomOut != RectangleRD.Empty)
                {
                    if (options.m_zoomOutRectFill.m_enumStyle != RectFillStyle.None) DrawRectFill(view.m_rectZoomOut, options.m_zoomOutRectFill, false, RectangleRD.Empty);
                    m_rd.DrawWithDrawData(view.m_ddZoomRect);
                    m_rd.DrawWithDrawData(view.m_ddZoomRectCross);
                }
            }
        }

        #endregion


        #region Round view drawing

        /// <summary>
        /// Fills the round graph area: the fill is drawn over the square that bounds the circle,
        /// and a stencil trims it to the circle only when part of the client area lies outside the
        /// circle. Nothing is drawn when there is no fill or its style is None.
        /// </summary>
        private void DrawRoundBackground(ViewRoundBase view)
        {
            if (view.m_fillGraph == null || view.m_fillGraph.m_enumStyle == RectFillStyle.None) return;
            PointFloat drawingCenter = view.DrawingCenter.ToChartType();
            float diameter = view.Diameter;            
            // Checks the four client corners against the circle; with a 200 x 100 client, centre
            // (100, 50) and diameter 400, the farthest corner is about 112 from the centre, inside
            // radius 200, so no stencil is needed because the whole visible area is inside the
            // circle.
            bool needStencil = !MathRoutines.PointsInsideCircle((new PointFloat[]{new PointFloat(0, 0), new PointFloat(m_iClientSizeW, 0), new PointFloat(m_iClientSizeW, m_iClientSizeH), new PointFloat(0, m_iClientSizeH)}).ToRenderingType(),
                drawingCenter.ToRenderingType(), diameter / 2);

            if (needStencil)
            {
                // The stencil covers the full turn from 0 to 2 pi around the drawing centre.
                EnableRoundBGStencil(new PointFloat(drawingCenter.X, drawingCenter.Y), diameter / 2, 0, 2 * Math.PI);
            }

            // The square has the circle's diameter as its side and shares its centre, so it just
            // encloses the circle.
            RectangleRD rect = new RectangleRD(drawingCenter.X - diameter / 2, drawingCenter.Y - diameter / 2, diameter, diameter);
            DrawRectFill(rect, view.m_fillGraph, false, view.m_rectfMarginArea);

            if (needStencil)
            {
                // The stencil is disabled only when it was enabled, so drawing that follows is not
                // trimmed to the circle.
                m_rd.DisableStencil();
            }
        }

        /// <summary>
        /// Builds the text item for a round axis title: starts at the centre, shifts vertically by
        /// alignment and outward along the axis by the inner radius plus a radial offset, rotates
        /// that point by the axis angle, and sets a text angle that is kept upright. Shadow items
        /// are added to the batch ahead of the returned item.
        /// </summary>
        private ElvaRo.RenderingDefinitions.BatchTextDrawItem AddRoundAxisTitleTextToTextBatch(ViewRoundBase view, AxisRoundBase axis, RoundAxisTitle title,  PointFloat center, double diameter, double axisAngle, double innerRadiusPercentage, ref List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> batchList)
        {
            ElvaRo.RenderingDefinitions.Alignment horzDrawAlign = ElvaRo.RenderingDefinitions.Alignment.Center;
            ElvaRo.RenderingDefinitions.Alignment vertDrawAlign = ElvaRo.RenderingDefinitions.Alignment.Center;
            float fPosX = center.X, fPosY = center.Y;

            // iVertOffset stays 0, so the vertical shift is the title's distance from the axis
            // alone: up for Top, down for Bottom, none for Center.
            int iVertOffset = 0;
            int iHorzOffset = 0;
            switch (title.m_enumVertAlign)
            {
                case AlignmentVertical.Top:
                    {
                        fPosY -= iVertOffset + title.m_iDistanceFromAxis;
                        break;
                    }
                case AlignmentVertical.Bottom:
                    {
                        fPosY += iVertOffset + title.m_iDistanceFromAxis;
                        break;
                    }
            }
            // Example: diameter 400 and inner radius 25 percent give 400 * 25 / 200 = 50; axis
            // radius 200 - 50 = 150; a 40 percent radial offset plus 10 pixels gives 60 + 10 = 70,
            // so the point sits 120 to the right of the centre before rotation.
            int iInnerRadius = (int)((innerRadiusPercentage * diameter) / (2 * 100));
            int iAxisRadius = (int)((diameter) / 2 - iInnerRadius);
            iHorzOffset = (int)(title.m_iRadialOffsetPercentage * iAxisRadius) / 100 + title.m_iRadialOffsetPixels;
            fPosX += iInnerRadius + iHorzOffset;
            double dRadAngle = axisAngle;
            PointFloat pointPos = new PointFloat(fPosX, fPosY);
            // The point is laid out along +X first and then rotated about the centre by the axis
            // angle in radians.
            AxisRoundBase.RotateAround(center, ref pointPos, dRadAngle);
            dRadAngle = MathRoutines.RadiansAsDegrees(dRadAngle);

            // The title's own angle is added in degrees, or subtracted when the axis is reversed.
            if (axis.m_bReversed) dRadAngle -= title.m_dAngle;
            else dRadAngle += title.m_dAngle;
            // Adding 1800, five full turns, keeps the remainder non-negative for angles above
            // -1800; e.g. -30 becomes 1770 % 360 = 330.
            dRadAngle = (dRadAngle + 1800) % 360;
            // Angles strictly between 90 and 270 are turned half a circle so the text is not
            // upside down; 120 becomes 300, while 90 and 270 are kept.
            if (dRadAngle > 90 && dRadAngle < 270) dRadAngle = (dRadAngle + 180) % 360;
            // The rotated position is truncated to whole pixels.
            fPosX = (int)pointPos.X;
            fPosY = (int)pointPos.Y;
            PointFloat drawPosition = new PointFloat(fPosX, fPosY);
            // A title dragged by the user takes its stored position from the axis but keeps the
            // angle computed above.
            if (title.m_bDraggedByUser)
            {
                drawPosition = axis.CalculateDraggedTitlePositionRound(title).ToChartType();
            }
            // Centre alignment on both axes makes the position the middle of the text; the
            // measured text rectangle is written back into the title through the ref argument.
            ElvaRo.RenderingDefinitions.BatchTextDrawItem item = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(title,
                title, //source object
                title.m_strTitleText, //text
                drawPosition.ToRenderingType(), //position                
                title.m_font, //font
                title.m_color, //color
                vertDrawAlign, horzDrawAlign, dRadAngle, ref title.m_rectTextMeasured);
           
            // The highlight colour is set before the shadow items are made from this item.
            if (view.m_mousedObject.Item == title && title.m_mouseHighlight != MouseHighlight.None) item.m_color = MouseTitleHighlightColor(title);

            // Shadow items go into the list ahead of the main item, so they come earlier in the
            // batch.
            batchList.AddRange(title.m_shadow.MakeShadowBatchTextDrawItems(item));
            batchList.Add(item);
            return item;
        }

        #endregion

    }
}
