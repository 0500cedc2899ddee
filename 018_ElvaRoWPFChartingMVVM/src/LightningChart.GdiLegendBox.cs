/*
 * Draws the XY view's legend boxes with the GDI renderer, and provides a helper that paints a
 * framed, optionally shadowed panel. DrawLegendBoxGDI positions and frames a box, then builds two
 * parallel lists: the texts to show, and, for every text that is not a category heading, the
 * series or intensity layer it stands for. It then walks the layout grid, pairing each cell with
 * the next text and, unless that text is a heading, the next source. Each cell goes to a scale,
 * entry or heading drawer that appends text to one batch. The batch is drawn once, clipped to the
 * box contents, and then disposed. amycy swaps the view's m_drawRoundGraphRectInside for a padded,
 * shadow-inclusive area while it draws, and leaves the GDI clip set to the panel.
 */
using ElvaRo.Common.InternalExtensions;
namespace ElvaRo.WPF.ChartingMVVM
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.SeriesXY;
    using ElvaRo.WPF.ChartingMVVM.Titles;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Represents a chart component.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IChartNode, IChartNodeInt, IWeakEventListener, IDisposable, IComponentConnector
    {
        /// <summary> 
        /// Renders the legend box.
        /// </summary>
        /// <param name="legendBoxIndex">The index of the legend box.</param>
        private void DrawLegendBoxGDI( int legendBoxIndex )
        {
            // The index picks the box, and the YAxes and regular-series checks also compare it
            // with each series' m_iLegendBoxIndex, so only series assigned to this box count
            // there.
            LegendBoxXY legendBoxXY = m_viewXY.m_listLegendBoxes[ legendBoxIndex ];
            // A hidden box draws nothing, not even its frame, and returns before
            // PositionLegendBoxInGraph runs.
            if ( !legendBoxXY.m_bVisible )
            {
                return;
            }

            // Positioning runs first because left and top are read from m_layoutResult right after
            // it.
            PositionLegendBoxInGraph( legendBoxXY );
            int left = legendBoxXY.m_layoutResult.m_iX;
            int top = legendBoxXY.m_layoutResult.m_iY;
            // The stored offset is applied only when amzco is false and an offset exists.
            // Otherwise the box stays at the position held in m_layoutResult.
            if ( !legendBoxXY.m_bDraggedByUser
                && legendBoxXY.m_offset != null )
            {
                // Example: a layout position of (200, 40) with an offset of (15, -10) draws the
                // box at (215, 30), and every cell coordinate below is derived from these shifted
                // values.
                left += legendBoxXY.m_offset.X;
                top += legendBoxXY.m_offset.Y;
            }

            // Example: a border width of 2 and a titles margin of 4 give an inset of 6, so the
            // first cell starts 6 pixels right of and below the box corner.
            int inset = legendBoxXY.m_iBorderWidth + legendBoxXY.m_layoutResult.m_iTitlesMargin;
            // The frame is drawn before the content check, so a box with no series and no
            // intensity layers still appears as an empty frame.
            MakeLegendBox( legendBoxXY, left, top, legendBoxXY.m_layoutResult.Width, legendBoxXY.m_layoutResult.Height, inset, true );
            if ( ( legendBoxXY.m_layoutResult.m_listSeries != null && legendBoxXY.m_layoutResult.m_listSeries.Count > 0 )
                || ( legendBoxXY.m_layoutResult.m_listIntensityLayers != null && legendBoxXY.m_layoutResult.m_listIntensityLayers.Count > 0 ) )
            {
                // Stays true when the series list is null or holds only intensity series or series
                // not shown in this box; only the column-first branch passes it on, to amxle.
                bool noRegularSeries = true;
                if ( legendBoxXY.m_layoutResult.m_listSeries != null )
                {
                    foreach ( SeriesBaseXY series in legendBoxXY.m_layoutResult.m_listSeries )
                    {
                        if ( !( series is IntensitySeriesBase ) )
                        {
                            if ( series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex )
                            {
                                noRegularSeries = false;
                                break;
                            }
                        }
                    }
                }

                // The two lists are parallel but not equal in length: category headings go into
                // items only, so the drawing loops keep a separate sourceIndex that skips
                // headings.
                List<TextWithDimensions> items = new List<TextWithDimensions>();
                List<object> itemSources = new List<object>();
                string title = "";
                if ( legendBoxXY.m_enumCategorization == LegendBoxCategorization.SeriesType )
                {
                    // SeriesType categorization hands both lists and the layout result (by ref) to
                    // AppendSeriesCategSortText.
                    AppendSeriesCategSortText( ref legendBoxXY.m_layoutResult, items, itemSources, legendBoxIndex );
                }
                else if ( legendBoxXY.m_enumCategorization == LegendBoxCategorization.YAxes )
                {
                    // axisIndex is the position of axisY in m_listYAxes and is compared with each
                    // series' m_iAssignYAxisIndex, so it is incremented once per axis even when
                    // that axis adds nothing.
                    int axisIndex = 0;
                    if ( m_viewXY.m_listYAxes != null )
                    {
                        IList<AxisY> yAxes = m_viewXY.m_listYAxes;
                        foreach ( AxisY axisY in yAxes ?? global::tasph<AxisY>.amsyy )
                        {
                            foreach ( SeriesBaseXY series in legendBoxXY.m_layoutResult.m_listSeries )
                            {
                                if ( axisIndex == series.m_iAssignYAxisIndex
                                    && series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex )
                                {
                                    // The break adds at most one heading per axis, and only when a
                                    // series assigned to that axis shows in this box; the true
                                    // flag marks it as a heading, and it gets no itemSources
                                    // entry.
                                    items.Add( new TextWithDimensions( axisY.m_title.m_strTitleText, RectangleRD.Empty, true ) );
                                    break;
                                }
                            }

                            // This second pass adds the entries under the heading; each needs
                            // IsTitleShownInLegendBox to return true plus a matching box and axis
                            // index, and its text comes out through the shared title variable.
                            foreach ( SeriesBaseXY axisSeries in m_viewXY.GetSeriesOfAxisY( axisY ) )
                            {
                                if ( axisSeries.IsTitleShownInLegendBox( out title )
                                    && axisSeries.m_iLegendBoxIndex == legendBoxIndex
                                    && axisSeries.m_iAssignYAxisIndex == axisIndex )
                                {
                                    items.Add( new TextWithDimensions( title, RectangleRD.Empty, false ) );
                                    itemSources.Add( axisSeries );
                                }
                            }

                            axisIndex++;
                        }
                    }

                    // Intensity layers follow all axes without a heading of their own; only layers
                    // with m_bShowTextInLegendBox are listed, each with the layer itself as its
                    // source.
                    foreach ( PersistentSeriesRenderingLayerBase layer in m_viewXY.m_listPersistentRenderingLayers )
                    {
                        if ( layer is PersistentSeriesRenderingIntensityLayer )
                        {
                            PersistentSeriesRenderingIntensityLayer intensityLayer = layer as PersistentSeriesRenderingIntensityLayer;
                            if ( intensityLayer.m_bShowTextInLegendBox )
                            {
                                items.Add( new TextWithDimensions( intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false ) );
                                itemSources.Add( layer );
                            }
                        }
                    }
                }
                else
                {
                    // Without categorization, each series whose IsTitleShownInLegendBox returns
                    // true becomes a plain entry in list order; no box or axis index is compared
                    // in this branch.
                    foreach ( SeriesBaseXY series in legendBoxXY.m_layoutResult.m_listSeries )
                    {
                        if ( series.IsTitleShownInLegendBox( out title ) )
                        {
                            items.Add( new TextWithDimensions(
                                title,
                                RectangleRD.Empty,
                                false
                            ) );
                            itemSources.Add( series );
                        }
                    }

                    foreach ( PersistentSeriesRenderingLayerBase layer in m_viewXY.m_listPersistentRenderingLayers )
                    {
                        if ( layer is PersistentSeriesRenderingIntensityLayer )
                        {
                            PersistentSeriesRenderingIntensityLayer intensityLayer = layer as PersistentSeriesRenderingIntensityLayer;
                            if ( intensityLayer.m_bShowTextInLegendBox )
                            {
                                items.Add( new TextWithDimensions( intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false ) );
                                itemSources.Add( layer );
                            }
                        }
                    }
                }

                // Worked pairing: items [Axis A heading, S1, S2] with sources [S1, S2]. The
                // heading takes a cell but no source, so S1 is drawn at itemIndex 1 with
                // sourceIndex 0.
                int itemIndex = 0;
                int sourceIndex = 0;
                // hasIntensitySeries only needs intensity layers in the layout result;
                // showIntensityScale also needs the box's intensity scale to be visible. Both go
                // to the cell layout helper.
                bool hasIntensitySeries = legendBoxXY.m_layoutResult.m_listIntensityLayers != null && legendBoxXY.m_layoutResult.m_listIntensityLayers.Count > 0;
                bool showIntensityScale = hasIntensitySeries && legendBoxXY.m_legendBoxIntensityScale.m_bVisible;
                // These two layouts fill the grid row by row (i rows outer, j columns inner);
                // every other layout uses the column-by-column branch below.
                if ( legendBoxXY.m_layout == LegendBoxLayout.Vertical
                    || legendBoxXY.m_layout == LegendBoxLayout.HorizontalRowSpan )
                {
                    // Scroll positions shift every cell back by the scrolled amount; a missing
                    // scroll bar means no shift, and values are truncated to whole pixels.
                    int horizontalOffsetValue = legendBoxXY.m_horizontalScrollBar != null ? ( int )legendBoxXY.m_horizontalScrollBar.Value : 0;
                    int verticalOffsetValue = legendBoxXY.m_verticalScrollBar != null ? ( int )legendBoxXY.m_verticalScrollBar.Value : 0;
                    // Text is not drawn per cell: the drawers append BatchTextDrawItem objects
                    // here for a single clipped DrawTexts call.
                    List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> renderItems = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                    for ( int i = 0; i < legendBoxXY.m_layoutResult.m_iRowCount; i++ )
                    {
                        for ( int j = 0; j < legendBoxXY.m_layoutResult.m_iColumnCount; j++ )
                        {
                            // The break only leaves the column loop, but every later row breaks at
                            // once too. Drawing stops when either list runs out, so a heading left
                            // after the last source is not drawn.
                            if ( itemIndex >= items.Count || sourceIndex >= itemSources.Count )
                            {
                                break;
                            }

                            bool advanceSource;
                            // Headings go to DrawLegendEntryText with the category font and color,
                            // and it reports through advanceSource whether sourceIndex should
                            // move.
                            if ( items[ itemIndex ].m_bCategoryTitle )
                            {
                                DrawLegendEntryText( legendBoxXY, left, top, j, i,
                                    legendBoxXY.m_layoutResult.m_iColumnWidth, legendBoxXY.m_layoutResult.m_iRowHeight, horizontalOffsetValue, verticalOffsetValue, inset, legendBoxXY.m_layoutResult.m_fontCategory,
                                    legendBoxXY.m_colorCategory, items, itemIndex, out advanceSource, renderItems );
                            }
                            else
                            {
                                advanceSource = true;
                                object source = itemSources[ sourceIndex ];
                                ColorRD baseColor = legendBoxXY.m_colorSeriesTitle;
                                // With series title colors on, a series uses GetTitleTextColor and
                                // a layer its title item's color; any other source keeps
                                // m_colorSeriesTitle.
                                if ( legendBoxXY.m_bUseSeriesTitlesColors )
                                {
                                    if (source is SeriesBaseXY sourceSeries)
                                    {
                                        baseColor = sourceSeries.GetTitleTextColor();
                                    }
                                    else if (source is PersistentSeriesRenderingIntensityLayer sourceLayer)
                                    {
                                        baseColor = sourceLayer.m_titleItem.m_color;
                                    }
                                }

                                // amxld receives row i, column j, the cell size, scroll offsets
                                // and inset, returns the checkbox, item, symbol and scale
                                // positions through out parameters, and gets m_ptTitlePos by ref.
                                amxld( legendBoxXY, left, top, inset, horizontalOffsetValue, verticalOffsetValue,
                                    i, j, legendBoxXY.m_layoutResult.m_iRowHeight, legendBoxXY.m_layoutResult.m_iColumnWidth, legendBoxXY.m_layoutResult.m_iTitleTextHeight,
                                    showIntensityScale, hasIntensitySeries,
                                    out var checkboxX, out var checkboxY, out var itemX, out var itemY, out var symbolX, out var symbolY, out var scaleX, out var scaleY, ref legendBoxXY.m_layoutResult.m_ptTitlePos );
                                // Grid and mesh series get a palette scale entry with value format
                                // and units, their fill style taken from
                                // IntensityMeshSeries.GetSurfaceMeshFillStyle.
                                if ( source is IntensityGridSeries || source is IntensityMeshSeries )
                                {
                                    IntensitySeriesBase intensitySeries = source as IntensitySeriesBase;
                                    DrawScaleLegendEntryRowSpanGDI( scaleX, scaleY, itemX, itemY, intensitySeries, legendBoxXY.m_layoutResult.m_fontSeriesTitle, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.m_toneColor, IntensityMeshSeries.GetSurfaceMeshFillStyle( intensitySeries ).ToChartType(), intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strLegendBoxValuesFormat, intensitySeries.m_strUnitsText, 4, legendBoxXY.m_layoutResult.m_iTitleLineCount, ref legendBoxXY.m_layoutResult.m_ptTitlePos, ref legendBoxXY.m_layoutResult.m_ptScalePos, ref legendBoxXY.m_layoutResult.m_ptTextsPos, items, renderItems, legendBoxXY );
                                }
                                else if ( source is PersistentSeriesRenderingIntensityLayer )
                                {
                                    PersistentSeriesRenderingIntensityLayer intensityLayer = source as PersistentSeriesRenderingIntensityLayer;
                                    // The layer passes fixed arguments where a series passes its
                                    // own visibility, contour width, tone color and fill style:
                                    // true, 0.0, White and PalettedByY.
                                    DrawScaleLegendEntryRowSpanGDI( scaleX, scaleY, itemX, itemY, intensityLayer, legendBoxXY.m_layoutResult.m_fontSeriesTitle, true, intensityLayer.m_bShowTextInLegendBox, 0.0, ColorRD.White, SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.m_titleInternal, intensityLayer.m_palette, intensityLayer.m_strLegendBoxValuesFormat, intensityLayer.m_strUnitsText, 4, legendBoxXY.m_layoutResult.m_iTitleLineCount, ref legendBoxXY.m_layoutResult.m_ptTitlePos, ref legendBoxXY.m_layoutResult.m_ptScalePos, ref legendBoxXY.m_layoutResult.m_ptTextsPos, items, renderItems, legendBoxXY );
                                }
                                else
                                {
                                    // Any other source is drawn as a regular entry with its symbol
                                    // and, when m_bShowCheckboxes is set, a checkbox.
                                    DrawLegendEntry( legendBoxXY, source as SeriesBaseXY, items[ itemIndex ].m_strText, baseColor,
                                        legendBoxXY.m_layoutResult.m_fontSeriesTitle, itemX, itemY, legendBoxXY.m_iLegendBoxCheckBoxSize, symbolX, symbolY,
                                        legendBoxXY.m_iIconSizeWidth, legendBoxXY.m_iIconSizeHeight, checkboxX, checkboxY, legendBoxXY.m_bShowCheckboxes, ref renderItems );
                                }
                            }

                            // Skipping this for headings keeps sourceIndex pointing at the source
                            // of the next non-heading item.
                            if ( advanceSource )
                            {
                                sourceIndex++;
                            }

                            itemIndex++;
                        }
                    }

                    // The batch is drawn only when the content rectangle has a positive area;
                    // either way the items are disposed below.
                    RectangleRD renderedRect = GetLegendBoxContentRect( legendBoxXY, true );
                    if ( renderedRect.Height > 0f && renderedRect.Width > 0f )
                    {
                        // The previous clip is restored afterwards so the clip to this box's
                        // contents does not carry over to whatever is drawn after it.
                        RectangleRD previousClip = m_rdGDI.GetClipRect();
                        m_rdGDI.SetClipRect( renderedRect );
                        m_rdGDI.DrawTexts( renderItems );
                        m_rdGDI.SetClipRect( previousClip );
                    }

                    // Disposal comes after drawing, so no entry of renderItems may be used past
                    // this point.
                    ExtensionsClass.DisposeAllAndClear<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>( renderItems );
                }
                else
                {
                    // Same scroll and batch setup as above, but k columns are outer and l rows
                    // inner, so items fill down each column before moving right.
                    int horizontalOffsetValue = legendBoxXY.m_horizontalScrollBar != null ? ( int )legendBoxXY.m_horizontalScrollBar.Value : 0;
                    int verticalOffsetValue = legendBoxXY.m_verticalScrollBar != null ? ( int )legendBoxXY.m_verticalScrollBar.Value : 0;
                    List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> renderItems = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                    for ( int k = 0; k < legendBoxXY.m_layoutResult.m_iColumnCount; k++ )
                    {
                        for ( int l = 0; l < legendBoxXY.m_layoutResult.m_iRowCount; l++ )
                        {
                            if ( itemIndex >= items.Count || sourceIndex >= itemSources.Count )
                            {
                                break;
                            }

                            bool advanceSource;
                            if ( items[ itemIndex ].m_bCategoryTitle )
                            {
                                //TITLE ITEM
                                advanceSource = false;
                                // Headings in this branch are measured, clipped and queued inline
                                // instead of through DrawLegendEntryText.
                                string itemText = "";
                                if ( items[ itemIndex ].m_strText != null )
                                {
                                    itemText = ( items[ itemIndex ].m_strText ?? "" );
                                }

                                // Example: left 100, inset 6, column 2 of width 80 and horizontal
                                // scroll 30 give textX = 100 + 6 + 160 - 30 = 236; textY follows
                                // the same pattern with row l.
                                int textX = left + inset + k * legendBoxXY.m_layoutResult.m_iColumnWidth - horizontalOffsetValue;
                                int textY = top + inset + l * legendBoxXY.m_layoutResult.m_iRowHeight - verticalOffsetValue;
                                // The rectangle amxcp returns for the text in the category font
                                // supplies the width and height of the bounds tested against the
                                // box.
                                RectangleRD textBounds = amxcp.Invoke( itemText, legendBoxXY.m_layoutResult.m_fontCategory );
                                RectangleRD clippedBounds = new RectangleRD( textX, textY, textBounds.Width, textBounds.Height );
                                // AltLegendBoxXY_CalcIntersectedRect trims clippedBounds by ref;
                                // when it returns false the heading is not queued, but it still
                                // uses up its cell and itemIndex.
                                if ( AltLegendBoxXY_CalcIntersectedRect( legendBoxXY, ref clippedBounds, false ) )
                                {
                                    //Shorten the text to fit into the boundaries
                                    if ( clippedBounds.Width < textBounds.Width )
                                    {
                                        // AppendCategIfTextLength runs only when the visible width
                                        // is below the measured width, and updates itemText by ref
                                        // from the clipped bounds and textX.
                                        AppendCategIfTextLength( ref itemText, legendBoxXY.m_layoutResult.m_fontCategory, amxcp.Invoke, ref clippedBounds, textX );
                                    }

                                    // Far alignment on both axes, no rotation; the item's own
                                    // m_rectTextMeasured is passed by ref.
                                    global::ElvaRo.RenderingDefinitions.BatchTextDrawItem textItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem( legendBoxXY, null,
                                        itemText,
                                        new PointFloat( textX, textY ).RDConv(),
                                        legendBoxXY.m_layoutResult.m_fontCategory,
                                        legendBoxXY.m_colorCategory,
                                        global::ElvaRo.RenderingDefinitions.Alignment.Far,
                                        global::ElvaRo.RenderingDefinitions.Alignment.Far,
                                        0.0,
                                        ref items[ itemIndex ].m_rectTextMeasured );
                                    // The full measured size is stored on the batch item, even
                                    // when the text was shortened.
                                    textItem.m_rectFTextMeasured = textBounds;
                                    renderItems.Add( textItem );
                                }
                            }
                            else
                            {
                                //LEGENDBOXITEM
                                object source = itemSources[ sourceIndex ];
                                advanceSource = true;
                                ColorRD baseColor = legendBoxXY.m_colorSeriesTitle;
                                // Unlike the row-first branch, only series get their own title
                                // color here; intensity layers keep m_colorSeriesTitle.
                                if ( legendBoxXY.m_bUseSeriesTitlesColors && source is SeriesBaseXY )
                                {
                                    baseColor = ( source as SeriesBaseXY ).GetTitleTextColor();
                                }

                                // amxle gets row l and column k, and receives noRegularSeries
                                // where the row-first branch passes hasIntensitySeries.
                                amxle( legendBoxXY, left, top, inset, horizontalOffsetValue, verticalOffsetValue,
                                    l, k, legendBoxXY.m_layoutResult.m_iRowHeight, legendBoxXY.m_layoutResult.m_iColumnWidth, legendBoxXY.m_layoutResult.m_iTitleTextHeight,
                                    showIntensityScale, noRegularSeries,
                                    out var checkboxX, out var checkboxY, out var itemX, out var itemY, out var symbolX, out var symbolY,
                                    out var scaleX, out var scaleY, ref legendBoxXY.m_layoutResult.m_ptTitlePos );
                                if ( source is IntensityGridSeries || source is IntensityMeshSeries )
                                {
                                    IntensitySeriesBase intensitySeries = source as IntensitySeriesBase;
                                    // Unlike the row-span call, this one also gets
                                    // m_iTitleSizeDim2 and false, but no value format string.
                                    DrawScaleLegendEntryGDI( scaleX, scaleY, intensitySeries, legendBoxXY.m_layoutResult.m_fontSeriesTitle, legendBoxXY.m_layoutResult.m_iTitleSizeDim2, false, itemX, itemY,
                                        intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.m_toneColor, IntensityMeshSeries.GetSurfaceMeshFillStyle( intensitySeries ).ToChartType(), intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strUnitsText, 4, legendBoxXY.m_layoutResult.m_iTitleLineCount, ref legendBoxXY.m_layoutResult.m_ptTitlePos, ref legendBoxXY.m_layoutResult.m_ptScalePos, ref legendBoxXY.m_layoutResult.m_ptTextsPos, items, renderItems, legendBoxXY );
                                }
                                else if ( source is PersistentSeriesRenderingIntensityLayer )
                                {
                                    PersistentSeriesRenderingIntensityLayer intensityLayer = source as PersistentSeriesRenderingIntensityLayer;
                                    DrawScaleLegendEntryGDI( scaleX, scaleY, intensityLayer, legendBoxXY.m_layoutResult.m_fontSeriesTitle, legendBoxXY.m_layoutResult.m_iTitleSizeDim2, false, itemX, itemY, true, intensityLayer.m_bShowTextInLegendBox, 0.0, ColorRD.White, SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.m_titleInternal, intensityLayer.m_palette, intensityLayer.m_strUnitsText, 4, legendBoxXY.m_layoutResult.m_iTitleLineCount, ref legendBoxXY.m_layoutResult.m_ptTitlePos, ref legendBoxXY.m_layoutResult.m_ptScalePos, ref legendBoxXY.m_layoutResult.m_ptTextsPos, items, renderItems, legendBoxXY );
                                }
                                else
                                {
                                    DrawLegendEntry( legendBoxXY, source as SeriesBaseXY, items[ itemIndex ].m_strText, baseColor,
                                        legendBoxXY.m_layoutResult.m_fontSeriesTitle, itemX, itemY, legendBoxXY.m_iLegendBoxCheckBoxSize, symbolX, symbolY,
                                        legendBoxXY.m_iIconSizeWidth, legendBoxXY.m_iIconSizeHeight, checkboxX, checkboxY, legendBoxXY.m_bShowCheckboxes, ref renderItems );
                                }
                            }

                            if ( advanceSource )
                            {
                                sourceIndex++;
                            }

                            itemIndex++;
                        }
                    }

                    RectangleRD renderedRect = GetLegendBoxContentRect( legendBoxXY, true );
                    if ( renderedRect.Height > 0f && renderedRect.Width > 0f )
                    {
                        RectangleRD previousClip = m_rdGDI.GetClipRect();
                        m_rdGDI.SetClipRect( renderedRect );
                        m_rdGDI.DrawTexts( renderItems );
                        m_rdGDI.SetClipRect( previousClip );
                    }

                    ExtensionsClass.DisposeAllAndClear<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>( renderItems );
                }
            }
        }

        /// <summary>
        /// Draws a framed panel with optional shadow.
        /// </summary>
        /// <param name="x">X-coordinate of the upper left corner.</param>
        /// <param name="y">Y-coordinate of the upper left corner.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="padding">Padding.</param>
        /// <param name="renderedRect">The rectangle to return.</param>
        /// <param name="shadow">The shadow.</param>
        /// <param name="borderWidth">The thickness of the outer border.</param>
        /// <param name="borderColor">The color of the outer border.</param>
        /// <param name="fill">The fill.</param>
        internal void amycy( int x, int y, int width, int height, int padding, ref RectangleRD renderedRect, Shadow shadow, int borderWidth, ColorRD borderColor, Fill fill )
        {
            // The view's rectangle is copied with each side truncated to an int, and this copy,
            // not the original value, is written back after drawing.
            RectangleRD savedArea = new RectangleRD( ( int )m_viewXY.m_drawRoundGraphRectInside.X, ( int )m_viewXY.m_drawRoundGraphRectInside.Y, ( int )m_viewXY.m_drawRoundGraphRectInside.Width, ( int )m_viewXY.m_drawRoundGraphRectInside.Height );
            // Example: x 10, y 20, width 100, height 50, padding 3 and a visible shadow offset of
            // (-4, 6) give iWidth = 106 + 4 = 110, iHeight = 56 + 6 = 62, left 6 and top 20.
            int iWidth = width + padding * 2;
            int iHeight = height + padding * 2;
            int left = x;
            int top = y;
            if ( shadow.m_bVisible )
            {
                iWidth += Math.Abs( shadow.m_offset.m_iX );
                iHeight += Math.Abs( shadow.m_offset.m_iY );
                // Only negative offsets move the corner; positive ones just add to the size, so
                // the area covers both the panel and its shadow.
                if ( shadow.m_offset.m_iX < 0 )
                {
                    left += shadow.m_offset.m_iX;
                }

                if ( shadow.m_offset.m_iY < 0 )
                {
                    top += shadow.m_offset.m_iY;
                }
            }

            // In the example this sets (3, 17, 110, 62), and it stays in place while both the
            // shadow and the panel are drawn.
            m_viewXY.m_drawRoundGraphRectInside = new RectangleRD( left - padding, top - padding, iWidth, iHeight );
            if ( shadow.m_bVisible )
            {
                // The shadow is a solid, color-only fill the size of the panel, moved by the
                // offset, (6, 26, 100, 50) in the example, and drawn first so the panel covers
                // where they overlap.
                Fill shadowFill = new Fill( null );
                shadowFill.m_color = shadow.m_color;
                shadowFill.m_enumStyle = RectFillStyle.ColorOnly;
                shadowFill.m_enumGradientFillType = GradientFill.Solid;
                FillRectangle(
                    new RectangleRD( x + shadow.m_offset.m_iX, y + shadow.m_offset.m_iY, width, height ),
                    shadowFill,
                    true
                );
                // The temporary fill is disposed as soon as the shadow is drawn.
                shadowFill.Dispose();
            }

            PointFloat styleScaling = new PointFloat( 0.5f, 0.5f );
            RectangleRD surface = new RectangleRD( x, y, width, height );
            // The panel itself uses the unpadded rectangle, the given fill and an inner border,
            // with borderColor passed for both border colors.
            DrawRectangle(
                surface, styleScaling, fill,
                useClip: true, RectangleRD.Empty,
                0.0, BorderType.Inner, borderWidth, borderColor, borderColor
            );
            // Restored after both draws so later drawing sees the view's own rectangle again.
            m_viewXY.m_drawRoundGraphRectInside = savedArea;
            // The returned rectangle excludes padding and shadow, and the GDI clip is left set to
            // it when the method returns.
            renderedRect = new RectangleRD( x, y, width, height );
            m_rdGDI.SetClipRect( renderedRect );
        }
    }
}
