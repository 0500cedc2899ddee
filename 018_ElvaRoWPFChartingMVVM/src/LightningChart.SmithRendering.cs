/*
 * Draws the Smith view's series, axis labels, event markers, annotations and legend box through
 * the renderer m_rd, reading all of its state from m_viewSmith. Each method first sets the
 * sub-node owners of the items it draws. Where it can, it gathers text into lists of DrawTextArgs
 * and sends them to m_rd in one batch. Series highlighting changes a series' line color only while
 * that series is drawn. The previous pass's highlight state is carried in each series'
 * m_bOverlayOverlap. The legend box places its entries into a grid of rows and columns supplied by
 * a LegendBoxLayoutContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Converters;


using System.Windows.Threading;
using System.Linq;

using System.Collections.Generic;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.SeriesSmith;
using ElvaRo.WPF.ChartingMVVM.Annotations;

using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System.Windows.Input;

using Mouse = System.Windows.Input.Mouse;
using Point = System.Windows.Point;
using DrawTextArgs = ElvaRo.RenderingDefinitions.BatchTextDrawItem;
using LegendBoxEntryRect = ElvaRo.RenderingDefinitions.TextWithDimensions;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region renderSmith

        /// <summary>
        /// For each visible series on the view's axis, this applies any highlight color and sets up
        /// stencil clipping to the graph area. It then draws the buffered lines and points with the
        /// series' anti-aliasing setting and draws the title at the last point. Finally it restores
        /// the color and the stencil state. Series that are hidden or bound to another axis are
        /// skipped, so their m_bOverlayOverlap keeps its old value.
        /// </summary>
        private void renderSmithSeries()
        {
            // prevSeries is non-null only when the object under the mouse is a round series. Here
            // it is used only to force updateValue(0) on every series drawn in this pass.
            SeriesBaseRound prevSeries = null;
            if (m_viewSmith.m_mousedObject.Item is SeriesBaseRound)
            {
                prevSeries = (SeriesBaseRound)m_viewSmith.m_mousedObject.Item;
            }

            AxisSmith theAxis = m_viewSmith.Axis;
            // With the axis hidden, its real-part labels are emptied, so renderSmithAxis draws
            // none of them; the imaginary-part labels are not touched here.
            if (theAxis.Visible == false)
                theAxis.m_listRealLabels.Clear();
            foreach (SeriesBaseSmith sr in m_viewSmith.m_listSmithLineSeries)
            {
                if (sr.m_bVisible && sr.m_axisSmith == theAxis)
                {
                    if (sr != null)
                        sr.SetSubNodeOwners(m_viewSmith);

                    // This records whether the series is highlighted in this pass and is stored
                    // into sr.m_bOverlayOverlap at the end. A series that was highlighted in the
                    // previous pass therefore still gets updateValue(0) once in the first pass
                    // after its highlight ends.
                    bool bOverlayOverlap = false;
                    // This value is read only when bHighlighted is true, and by then it has been
                    // overwritten with the series' line color.
                    ColorRD origColorHighlight = ColorRD.Violet;
                    bool bHighlighted = sr.IsHighlighted();
                    if (bHighlighted)
                    {
                        bOverlayOverlap = true;
                        origColorHighlight = sr.m_lineStyle.m_color;
                        ColorRD colorHighlight;
                        if (sr.m_mouseHighlight == Highlight.Blink) //for Blink
                        {
                            // Each blinking series that is highlighted adds one to the active
                            // effect count in every pass that draws it.
                            this.m_iActiveEffectCount++;
                            sr.m_bLastTranslation = true;
                            colorHighlight = this.m_colorBlinkGradient;
                        }
                        else
                        {
                            sr.m_bLastTranslation = true;
                            colorHighlight = DefaultColors.SimpleHighlightGradient.ToColorRD();
                        }
                        // The highlight color is an even 50 mix of the series' own line color and
                        // the highlight color. Blink mixes with m_colorBlinkGradient, and any other mode mixes
                        // with the default highlight color. The original color is kept in
                        // origColorHighlight and put back after the lines and title are drawn.
                        sr.m_lineStyle.m_color = origColorHighlight.CalculateGradient(colorHighlight, 50d);
                    }
                    else
                        sr.m_bLastTranslation = false;


                    // The single | evaluates both sides, and neither side has side effects.
                    // updateValue(0) runs if the series was highlighted last pass, a round series
                    // is under the mouse, or the series is highlighted now.
                    if ((sr.m_bOverlayOverlap || prevSeries != null) | bHighlighted)
                        sr.updateValue(0);

                    if (sr.ClipInsideGraph)
                    {
                        var rect = ViewSmith.mtyjy(theAxis, true, false);
                        m_rd.ClearStencil(this.m_colorStencilClear, 0);
                        m_rd.DrawDataAsStencil(rect);
                    }


                    // Anti-aliasing is on only for LineAntialias.Normal. It is switched off again
                    // after the buffers are drawn so that the title and later rendering are not
                    // affected.
                    m_rd.EnableAntiAlias(sr.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal); //antialiasing filter

                    if (sr.m_pxBufferLines != null)
                        m_rd.DrawWithDrawData(sr.m_pxBufferLines);
                    if (sr.m_pxBufferPoints != null)
                        m_rd.DrawWithDrawData(sr.m_pxBufferPoints);


                    m_rd.EnableAntiAlias(false);

                    if (sr.m_title.m_bVisible)
                    {
                        if (sr.m_title != null)
                            sr.m_title.SetSubNodeOwners(sr);

                        // The title is drawn before the line color is restored and while the
                        // stencil is still active.
                        DrawSeriesTitleAtLastPoint(theAxis, sr);
                    }


                    // Restore original line color
                    if (bHighlighted)
                    {
                        sr.m_lineStyle.m_color = origColorHighlight;
                    }


                    if (sr.ClipInsideGraph)
                        m_rd.DisableStencil();

                    // This is written for every series drawn, so the next pass can compare against
                    // this pass's highlight state.
                    sr.m_bOverlayOverlap = bOverlayOverlap;
                }
            }
        }

        /// <summary>
        /// Draws the batched real-part labels and then the imaginary-part labels, both without
        /// anti-aliasing. A null list is skipped.
        /// </summary>
        private void renderSmithAxis()
        {
            if (m_viewSmith.Axis.m_listRealLabels != null)
            {
                m_rd.DrawRotatedStringBatch(m_viewSmith.Axis.m_listRealLabels, false); //without anti_aliasing
            }
            if (m_viewSmith.Axis.m_listImgLabels != null)
            {
                m_rd.DrawRotatedStringBatch(m_viewSmith.Axis.m_listImgLabels, false); //without anti_aliasing
            }
        }


        /// <summary>
        /// Collects the text of every visible event marker into one list and draws it in a single
        /// batch, and only if any text was produced.
        /// </summary>
        private void renderSmithEventMarkers()
        {
            List<DrawTextArgs> arrayTexts = new List<DrawTextArgs>();
            PointFloat prPointMarkerOffset = new PointFloat(0.5f, 0.5f);


            // When m_viewSmith.mtyki is true, mueho is called before any marker is drawn.
            if (m_viewSmith.mtyki == true)
            {
                m_viewSmith.mueho();
            }


            foreach (RoundEventMarkerBase evtMarker in m_viewSmith.m_listEventMarkers)
            {
                if (evtMarker != null)
                    evtMarker.SetSubNodeOwners(m_viewSmith);
                if (evtMarker.m_bVisible)
                {
                    // Each marker fills its own list, which is then appended to the shared batch.
                    List<DrawTextArgs> obj = new List<DrawTextArgs>();

                    renderSmithEventMarker(evtMarker as SmithEventMarker, obj, prPointMarkerOffset);
                    arrayTexts.AddRange(obj);
                }
            }
            if (arrayTexts.Count > 0)
                m_rd.DrawRotatedStringBatch(arrayTexts, false);
        }


        /// <summary>
        /// A marker's pixel position is its stored position plus its offset. With ClipInsideGraph
        /// set, the position is converted back to chart values and skipped when the squared sum
        /// exceeds 1. For example, (0.6, 0.8) gives 1.0 and is drawn, while (0.8, 0.8) gives 1.28
        /// and is skipped. Disposed markers are skipped before any of this.
        /// </summary>
        private void renderSmithEventMarker(SmithEventMarker evt,
            List<DrawTextArgs> arrayTexts, PointFloat prPointMarkerOffset)
        {
            if (evt.IsDisposed == true)
                return;


            PointFloat location_in_graph_pixels = (evt.m_pPos.ToRenderingType() + ElvaRo.Common.InternalExtensions.InternalExtensions.ToPF(evt.m_offset)).ToChartType();
            if (evt.ClipInsideGraph && ElvaRo.Common.InternalExtensions.InternalExtensions.SqSum(ViewSmith.CoordsToUCValue(location_in_graph_pixels.ToRenderingType(),
                                                                                   false).ToPointFloat_Internal()) > 1.0)
                return;


            RenderEventMarker<PointShapeStyle>(location_in_graph_pixels.X, location_in_graph_pixels.Y, evt, 0,
                                                   ref arrayTexts, false, true, null);
            // The symbol rectangle's top-left corner, as set by RenderEventMarker, is stored as
            // integers; the casts truncate toward zero.
            evt.m_iX = (int)evt.m_rectSymbolPage0.X;
            evt.m_iY = (int)evt.m_rectSymbolPage0.Y;
        }

        /// <summary>
        /// Draws only visible annotations that have m_axisPolar set, gathering their text into one
        /// batch that is drawn after the loop, even when the batch is empty. A null annotation list
        /// means nothing is drawn.
        /// </summary>
        private void renderSmithAnnotations()
        {
            if (m_viewSmith.m_listAnnotations == null)
                return;

            List<DrawTextArgs> arrayTexts = new List<DrawTextArgs>();
            foreach (AnnotationBase annotation in m_viewSmith.m_listAnnotations)
            {
                if (annotation != null)
                    annotation.SetSubNodeOwners(m_viewSmith);
                if (annotation.Visible && annotation.m_axisPolar != null)
                    DrawRoundViewAnnotation(annotation, ref arrayTexts);
            }
            m_rd.DrawRotatedStringBatch(arrayTexts, false);
        }

        /// <summary>
        /// Returns early when there is no renderer or legend box, or the box is hidden. Otherwise
        /// it draws the box frame and builds one entry per series whose m_bShowInLegendBox is set.
        /// It then fills the grid row by row for horizontal layouts or column by column for
        /// vertical ones, and draws the entry text clipped to the box's content area.
        /// </summary>
        private void renderSmithLegendBox(LegendBoxLayoutContext context)
        {
            if (m_rd == null) return;
            if (m_viewSmith.m_legendBox == null) return;
            if (!(m_viewSmith.m_legendBox.m_bVisible)) return;

            m_rd.EnableAntiAlias(false);
            LegendBoxRound lb = m_viewSmith.m_legendBox;
            if (lb != null)
                lb.SetSubNodeOwners(m_viewSmith);
            MakeLegendBox(lb, context.m_position, context.m_size, context.m_borderStyle, context.m_borderWidth, context.m_dpiScale, false);

            // nCurrentSeries indexes listEntrySeries while iLegendEntryIndex indexes listEntries.
            // The first advances only when bTitlesRendered is true, and the second advances for
            // every cell filled.
            int nCurrentSeries = 0;

            List<LegendBoxEntryRect> listEntries = new List<LegendBoxEntryRect>();
            List<object> listEntrySeries = new List<object>();
            int iLegendEntryIndex = 0;
            bool bTitlesRendered;
            ColorRD cTextColor;

            List<SeriesBaseRound> listSeriesLocal = m_viewSmith.GetAllSeries().ConvertAll(item => (SeriesBaseRound)item);
            if (listSeriesLocal.Count > 0)
            {
                PointInt intPnt;

                foreach (SeriesBaseRound srs in listSeriesLocal)
                {
                    // A disposed series ends the whole method at this point, before any entry is
                    // drawn and before the clip rectangle is reset at the end.
                    if (srs.IsDisposed)
                        return;
                    if (srs.m_bShowInLegendBox)
                    {
                        listEntries.Add(new LegendBoxEntryRect(srs.m_title.m_strTitleText, RectangleRD.Empty, false));
                        listEntrySeries.Add(srs);
                    }
                }
                // intPnt is passed by reference to the layout helper for every cell, so its value
                // carries from one cell to the next.
                intPnt = new PointInt(0, 0);

                #region "Horizontal"
                if (lb.m_layout == LegendBoxLayout.Horizontal || lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // Scroll offsets are truncated to int, and each is 0 when its scroll bar is
                    // absent.
                    int hScrollBarValue = lb.m_horizontalScrollBar != null ? (int)lb.m_horizontalScrollBar.Value : 0;
                    int vScrollBarValue = lb.m_verticalScrollBar != null ? (int)lb.m_verticalScrollBar.Value : 0;

                    List<DrawTextArgs> arrayLegendItems = new List<DrawTextArgs>();

                    // Render legend entries
                    for (int iRow = 0; iRow < context.m_nRowCount; iRow++)
                    {
                        for (int iCol = 0; iCol < context.m_nColumnCount; iCol++)
                        {
                            // The break leaves only the column loop, and each later row then
                            // breaks at once. For example, with 5 entries in a 3 by 3 grid, row 0
                            // holds entries 0 to 2, row 1 holds entries 3 and 4, and row 2 draws
                            // nothing.
                            if (iLegendEntryIndex >= listEntries.Count)
                                break;

                            // For an entry flagged as a category title, DrawLegendEntryText
                            // decides through bTitlesRendered whether the series index moves on.
                            if (listEntries[iLegendEntryIndex].m_bCategoryTitle)
                            {
                                DrawLegendEntryText(lb, context.m_position, context.m_size, iCol, iRow,
                                    context.m_nCellWidth, context.m_nCellHeight, hScrollBarValue, vScrollBarValue,
                                    context.m_dpiScale, context.m_textStyle, lb.m_colorCategory,
                                    listEntries, iLegendEntryIndex, out bTitlesRendered, arrayLegendItems);
                            }
                            else
                            {
                                bTitlesRendered = true;
                                cTextColor = lb.m_colorSeriesTitle;


                                // The series' own title color replaces the legend's series-title
                                // color only when the flag is set and the entry's object is a
                                // SeriesBaseRound.
                                if (lb.m_bUseSeriesTitlesColors)
                                {
                                    SeriesBaseRound srs = listEntrySeries[nCurrentSeries] as SeriesBaseRound;
                                    if (srs != null)
                                    {
                                        cTextColor = srs.m_title.m_color;
                                    }

                                }

                                int rectLocationXInPixelCoordinates,
                                    rectLocationYInPixelCoordinates,
                                    rectLocationX,
                                    rectLocationY,
                                    markLocationX,
                                    markLocationY,
                                    fsizeX,
                                    fsizeY;

                                // amxld receives the row, column, cell size, mark size and scroll
                                // offsets, and fills the location outputs that
                                // DrawRoundLegendEntry consumes next. fsizeX and fsizeY are not
                                // read here.
                                amxld(lb, context.m_position, context.m_size, context.m_dpiScale,
                                    hScrollBarValue, vScrollBarValue, iRow, iCol,
                                    context.m_nCellHeight, context.m_nCellWidth, context.m_nMarkSize, false, false,
                                    out rectLocationXInPixelCoordinates,
                                    out rectLocationYInPixelCoordinates, out rectLocationX,
                                    out rectLocationY, out markLocationX, out markLocationY, out fsizeX,
                                    out fsizeY, ref intPnt);
                                DrawRoundLegendEntry(m_viewSmith.m_legendBox, listEntrySeries[nCurrentSeries],
                                    listEntries[iLegendEntryIndex].m_strText, cTextColor, context.m_textStyle,
                                    rectLocationX, rectLocationY, lb.m_iLegendBoxCheckBoxSize, markLocationX, markLocationY,
                                    lb.m_iIconSizeWidth, lb.m_iIconSizeHeight, rectLocationXInPixelCoordinates,
                                    rectLocationYInPixelCoordinates, lb.m_bShowCheckboxes, ref arrayLegendItems);
                            }
                            if (bTitlesRendered)
                                nCurrentSeries++;
                            iLegendEntryIndex++;
                        }
                    }




                    // The legend text is clipped to the content rectangle, and the previous clip
                    // is saved and restored. When that rectangle has no area, none of the gathered
                    // legend text is drawn.
                    RectangleRD rdRectangleLegent = GetLegendBoxContentRect(lb, false);
                    if (rdRectangleLegent.Height > 0 && rdRectangleLegent.Width > 0)
                    {
                        RectangleRD rd = m_rd.GetClipRect();
                        m_rd.SetClipRect(rdRectangleLegent);
                        m_rd.DrawRotatedStringBatch(arrayLegendItems, false);
                        m_rd.SetClipRect(rd);
                    }

                }
                #endregion
                #region "Vertical"
                else if (lb.m_layout == LegendBoxLayout.Vertical || lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    int hScrollBarValue = lb.m_horizontalScrollBar != null ? (int)lb.m_horizontalScrollBar.Value : 0;
                    int vScrollBarValue = lb.m_verticalScrollBar != null ? (int)lb.m_verticalScrollBar.Value : 0;


                    List<DrawTextArgs> arrayLegendItems = new List<DrawTextArgs>();

                    // Render legend entries
                    for (int iCol = 0; iCol < context.m_nColumnCount; iCol++)
                    {
                        // In vertical layouts the row loop is the inner one, so entries fill down
                        // each column first. For example, with 3 rows, entries 0 to 2 go in column
                        // 0 and entry 3 starts column 1.
                        for (int iRow = 0; iRow < context.m_nRowCount; iRow++)
                        {
                            // As in the horizontal case, this break leaves only the row loop, and
                            // later columns break at once.
                            if (iLegendEntryIndex >= listEntries.Count)
                                break;

                            if (listEntries[iLegendEntryIndex].m_bCategoryTitle)
                            {
                                DrawLegendEntryText(lb, context.m_position, context.m_size, iCol, iRow,
                                    context.m_nCellWidth, context.m_nCellHeight, hScrollBarValue, vScrollBarValue,
                                    context.m_dpiScale, context.m_textStyle, lb.m_colorCategory,
                                    listEntries, iLegendEntryIndex, out bTitlesRendered, arrayLegendItems);
                            }
                            else
                            {
                                bTitlesRendered = true;
                                cTextColor = lb.m_colorSeriesTitle;


                                if (lb.m_bUseSeriesTitlesColors)
                                {
                                    SeriesBaseRound srs = listEntrySeries[nCurrentSeries] as SeriesBaseRound;
                                    if (srs != null)
                                    {
                                        cTextColor = srs.m_title.m_color;
                                    }

                                }

                                int rectLocationXInPixelCoordinates,
                                    rectLocationYInPixelCoordinates,
                                    rectLocationX,
                                    rectLocationY,
                                    markLocationX,
                                    markLocationY,
                                    fsizeX,
                                    fsizeY;

                                // amxle plays the same part for vertical layouts that amxld plays
                                // for horizontal ones, taking the same inputs and filling the same
                                // outputs.
                                amxle(lb, context.m_position, context.m_size, context.m_dpiScale,
                                    hScrollBarValue, vScrollBarValue, iRow, iCol,
                                    context.m_nCellHeight, context.m_nCellWidth, context.m_nMarkSize, false, false,
                                    out rectLocationXInPixelCoordinates,
                                    out rectLocationYInPixelCoordinates, out rectLocationX,
                                    out rectLocationY, out markLocationX, out markLocationY, out fsizeX,
                                    out fsizeY, ref intPnt);

                                DrawRoundLegendEntry(m_viewSmith.m_legendBox, listEntrySeries[nCurrentSeries],
                                    listEntries[iLegendEntryIndex].m_strText, cTextColor, context.m_textStyle,
                                    rectLocationX, rectLocationY, lb.m_iLegendBoxCheckBoxSize, markLocationX, markLocationY,
                                    lb.m_iIconSizeWidth, lb.m_iIconSizeHeight, rectLocationXInPixelCoordinates,
                                    rectLocationYInPixelCoordinates, lb.m_bShowCheckboxes, ref arrayLegendItems);
                            }
                            if (bTitlesRendered)
                                nCurrentSeries++;
                            iLegendEntryIndex++;

                        }
                    }


                    RectangleRD rdRectangleLegent = GetLegendBoxContentRect(lb, false);
                    if (rdRectangleLegent.Height > 0 && rdRectangleLegent.Width > 0)
                    {
                        RectangleRD rd = m_rd.GetClipRect();
                        m_rd.SetClipRect(rdRectangleLegent);
                        m_rd.DrawRotatedStringBatch(arrayLegendItems, false);
                        m_rd.SetClipRect(rd);
                    }
                }
                #endregion
            }

            // The clip rectangle is reset after the legend box is drawn. This line is also reached
            // when there are no series, or when the layout is neither horizontal nor vertical.
            m_rd.SetClipRect(RectangleRD.Empty);
        }
        #endregion
    }
}
