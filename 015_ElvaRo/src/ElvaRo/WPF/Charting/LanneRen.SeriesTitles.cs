/*
 * Draws the titles of the visible, axis-attached XY series for each Y axis and keeps the view's
 * auto label locator in step with them. DrawSeriesTitles walks the series of every Y axis, picks
 * the title object for the series type, decides a placement (user positioned, auto, auto locked or
 * aligned), computes an anchor point and a pixel rectangle, and sorts drawable titles into three
 * lists by clipping rule. Auto-placed titles go to m_viewXY.m_autoLabelLocator as movable items.
 * Titles drawn here are registered with it as fixed titles and added to m_listGraphSurfaces. After
 * the loops, each list is drawn under its own clip rectangle and then disposed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Private

        /// <summary>
        /// Creates series titles.
        /// </summary>
        private void DrawSeriesTitles()
        {
            // The position, the alignments and titlePosition are declared once outside the loops.
            // A series whose branch does not assign them keeps the values left by the previous
            // series. Only the aligned branches and the user-positioned and auto-locked steps
            // further down overwrite them.
            float titleX = 0;
            float titleY = 0;
            Alignment alignVertical = Alignment.Center;
            Alignment alignHorizontal = Alignment.Center;
            PointFloat titlePosition = new PointFloat(0, 0);
            // The three lists differ only in clipping at draw time. outsideTitles are drawn under
            // the current clip, insideMarginTitles are clipped to m_viewXY.rblup, and each entry
            // of stackSegmentTitles is clipped to the graph segment of its own Y axis.
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> outsideTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> insideMarginTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> stackSegmentTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

            // targetTitles points at one of the three lists. It is reassigned only for the six
            // titled series types and for constant lines, so for other types it keeps the list
            // chosen for an earlier series.
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> targetTitles = outsideTitles;

            // Each pass re-adds every drawn, non-auto title to m_listGraphSurfaces near the end of
            // the loop. Disposing and clearing the list first stops entries from earlier draws
            // from piling up.
            this.m_viewXY.m_listGraphSurfaces.DisposeAllAndClear();

            // With no Y axis list nothing is queued, the three lists stay empty and none of the
            // draw calls at the end run.
            if (this.m_viewXY.m_listYAxes != null)
            {
                foreach (AxisY axisY in this.m_viewXY.m_listYAxes)
                {

                    // segmentTop and segmentHeight give the vertical span of this axis's graph
                    // segment. They feed the aligned Y positions, the value-to-coordinate
                    // conversions and the stack-segment clip rectangle.
                    IList<SeriesBaseXY> seriesOfAxis = this.m_viewXY.GetSeriesOfAxisY(axisY);
                    float segmentTop;
                    float segmentHeight;
                    axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                    foreach (SeriesBaseXY series in seriesOfAxis)
                    {
                        // title stays null for series types not matched below, which makes the
                        // later title != null test skip them. limitInsideMargins defaults to true,
                        // and polygon and band titles never change it.
                        BorderedFilledTitle title = null;

                        bool limitInsideMargins = true;

                        // A hidden series takes the else branch at the bottom, which only removes
                        // its title from the auto label locator.
                        if (series.m_bVisible)//check if series visible
                        {
                            //validate axisXIndex and axisYIndex
                            if (!series.CanHighlight(this.m_viewXY))//check if series needs to be attached 
                                series.SetNewParent(this.m_viewXY);

                            // A series that still has a negative X or Y axis index after the
                            // reattach attempt is left out entirely: no title, no locator update.
                            if (series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
                            { //series attached


                                //Validates the series. Throws exception if something is wrong (series has incorrect AxisX or AxisY).
                                if (!m_viewXY.AssignSeriesXAxis(series))//check io series AxisX
                                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(73812), false);

                                // The two assign calls must succeed before any axis conversion.
                                // The auto-locked and constant-line steps later read
                                // series.m_axisX and m_axisY.
                                if (!m_viewXY.AssignSeriesYAxis(series))//check io series AxisY
                                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tawgm.rbqwg(73768), false);

                                // isAreaTitle is set only for PolygonSeries and Band. Such titles
                                // keep their stored draw rectangle and are never filled or queued
                                // for text drawing in this method.
                                bool isAreaTitle = false;

                                // placement stays Undefined for types that match none of the
                                // branches below.
                                ElvaRo.WPF.Charting.TitlePlacement placement = ElvaRo.WPF.Charting.TitlePlacement.Undefined;

                                // These six types share one SeriesTitle path. The chain below
                                // reads m_title through each concrete type because the field is
                                // reached per type rather than through SeriesBaseXY.
                                if (series is PointLineSeriesBase       || 
                                    series is BarSeries                 || 
                                    series is StockSeries               || 
                                    series is IntensitySeriesBase       || 
                                    series is LineCollection            ||
                                    series is BlockSeriesBase)
                                {//something with a title

                                    SeriesTitle seriesTitle = null;

                                    if (series is PointLineSeriesBase)
                                    {
                                        seriesTitle = (series as PointLineSeriesBase).m_title;
                                    }
                                    else if (series is BarSeries)
                                    {
                                        seriesTitle = (series as BarSeries).m_title;
                                    }
                                    else if (series is StockSeries)
                                    {
                                        seriesTitle = (series as StockSeries).m_title;
                                    }
                                    else if (series is IntensitySeriesBase)
                                    {
                                        seriesTitle = (series as IntensitySeriesBase).m_title;
                                    }
                                    else if (series is LineCollection)
                                    {
                                        seriesTitle = (series as LineCollection).m_title;
                                    }
                                    else if (series is BlockSeriesBase)
                                    {
                                        seriesTitle = (series as BlockSeriesBase).m_title;
                                    }

                                    // Stack-segment limiting takes precedence over the title's own
                                    // margin flag. A series with m_bLimitYToStackSegment set goes
                                    // to stackSegmentTitles whatever m_bLimitInsideGraphMargins
                                    // says.
                                    if (series.m_bLimitYToStackSegment)
                                    {
                                        targetTitles = stackSegmentTitles;
                                    }
                                    else if (seriesTitle.m_bLimitInsideGraphMargins)
                                    {
                                        targetTitles = insideMarginTitles;
                                    }
                                    else
                                    {
                                        targetTitles = outsideTitles;//list for titles that can be outside of axis stack graph segments
                                    }

                                    // A hidden title is not drawn. When auto placement is enabled,
                                    // the series' points are still given to the locator so that
                                    // other auto-placed labels can take them into account.
                                    if (!seriesTitle.m_bVisible)//SeriesTitle not visible
                                    {
                                        if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                        {
                                            if (series is PointLineSeriesBase)
                                            {
                                                this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as PointLineSeriesBase);
                                            }
                                            else if (series is LineCollection)
                                            {
                                                this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as LineCollection);
                                            }
                                            else if (series is BlockSeriesBase)
                                            {
                                                this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as BlockSeriesBase);
                                            }
                                        }
                                        // continue skips the rest of this series, including the
                                        // measurement and locator steps below.
                                        continue;
                                    }
                                    else
                                    {//SeriesTitle visible
                                        title = seriesTitle;

                                        // Placement is chosen in a fixed order. A dragged title is
                                        // always UserPositioned. Otherwise it is Auto or
                                        // AutoLocked only when the locator's auto placement is
                                        // enabled and the title's own m_bAutoPlacement is set, and
                                        // Aligned in every other case. Example: locator enabled,
                                        // m_bAutoPlacement true, m_bLockAutoPosition false gives
                                        // Auto.
                                        limitInsideMargins = seriesTitle.m_bLimitInsideGraphMargins;//limit inside graph margins?
                                        //Determine placement to series that uses graph area
                                        if (seriesTitle.m_bDraggedByUser)
                                        {
                                            placement = ElvaRo.WPF.Charting.TitlePlacement.UserPositioned;
                                        }
                                        else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                        {
                                            if (seriesTitle.m_bAutoPlacement)
                                            {
                                                if (seriesTitle.m_bLockAutoPosition)
                                                {
                                                    placement = ElvaRo.WPF.Charting.TitlePlacement.AutoLocked;
                                                }
                                                else
                                                {
                                                    placement = ElvaRo.WPF.Charting.TitlePlacement.Auto;
                                                }
                                            }
                                            else
                                            {
                                                placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
                                            }
                                        }
                                        else
                                        {
                                            placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
                                        }


                                        // Only Aligned placement computes a position here.
                                        // UserPositioned and AutoLocked positions are set after
                                        // measurement, and Auto titles get no position in this
                                        // method.
                                        if (placement == ElvaRo.WPF.Charting.TitlePlacement.Aligned)
                                        {
                                            // With an outer border the anchor is pushed inward by
                                            // the border width so the border stays inside the
                                            // margins. Example: m_iMarginLeft 50, outer border
                                            // width 2 gives titleX = 50 + 1 + 2 = 53.
                                            bool outerBorder = seriesTitle.m_border.m_style == BorderType.Outer;
                                            float borderWidth = (float)seriesTitle.m_border.m_dWidth;

                                            limitInsideMargins = seriesTitle.m_bLimitInsideGraphMargins;//limit inside graph margins?

                                            titleX = titleY = 0;
                                            if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
                                            {
                                                titleX = (float)m_viewXY.m_iMarginLeft + 1;

                                                if (outerBorder)
                                                {//Round to outer border
                                                    titleX += borderWidth;
                                                }

                                                // Left alignment anchors at the left edge with
                                                // Alignment.Far, and right alignment anchors at the
                                                // right edge with Alignment.Near. The alignment
                                                // value is always the one on the opposite side of
                                                // the anchor edge.
                                                alignHorizontal = Alignment.Far;
                                            }
                                            else if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
                                            {
                                                // Midpoint of the span from the left margin to rbixd
                                                // minus the right margin. Example: m_iMarginLeft 60,
                                                // rbixd 800, m_iMarginRight 40 gives (60 + 800 - 40)
                                                // / 2 = 410.
                                                titleX = (m_viewXY.m_iMarginLeft + rbixd - m_viewXY.m_iMarginRight) / 2;
                                                alignHorizontal = Alignment.Center;
                                            }
                                            else
                                            {
                                                // Right-aligned anchor: one pixel inside the right
                                                // margin measured from rbixd, then moved left by the
                                                // border width for outer borders.
                                                titleX = rbixd - (float)m_viewXY.m_iMarginRight - 1;

                                                if (outerBorder)
                                                {//Round to outer border
                                                    titleX -= borderWidth;
                                                }

                                                alignHorizontal = Alignment.Near;
                                            }
                                            // Vertical alignment follows the same pattern within
                                            // this axis's segment. Top anchors at segmentTop with
                                            // Far, and Bottom anchors at segmentTop +
                                            // segmentHeight with Near, each shifted inward by an
                                            // outer border width.
                                            if (seriesTitle.m_enumVertAlign == AlignmentVertical.Top)
                                            {
                                                titleY = segmentTop;

                                                if (outerBorder)
                                                {//Round to outer border
                                                    titleY += borderWidth;
                                                }

                                                alignVertical = Alignment.Far;
                                            }
                                            else if (seriesTitle.m_enumVertAlign == AlignmentVertical.Center)
                                            {
                                                // For a PolygonSeries with centered horizontal
                                                // alignment, titleY is not changed here and keeps
                                                // the zero set above.
                                                if (!(series is PolygonSeries && seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center))
                                                {
                                                    // Equals segmentTop + segmentHeight / 2. Example:
                                                    // segmentTop 50, segmentHeight 300 gives (100 + 300)
                                                    // / 2 = 200.
                                                    titleY = (float)(2 * segmentTop + segmentHeight) / 2;
                                                }
                                                alignVertical = Alignment.Center;
                                            }
                                            else
                                            {
                                                titleY = segmentTop + segmentHeight;

                                                if (outerBorder)
                                                {//Round to outer border
                                                    titleY -= borderWidth;
                                                }

                                                alignVertical = Alignment.Near;
                                            }
                                            // The user offset in m_offset is added after alignment
                                            // and border adjustments, so it shifts the final
                                            // anchor by whole pixels in both directions.
                                            titleX += seriesTitle.m_offset.m_iX;
                                            titleY += seriesTitle.m_offset.m_iY;
                                            titlePosition = new PointFloat(titleX, titleY);
                                        }
                                    }
                                }
                                else if (series is PolygonSeries)
                                {
                                    // Polygon titles choose placement like the other types but
                                    // pick no target list and compute no aligned position. Being
                                    // area titles, they are neither drawn nor handed to the
                                    // locator below.
                                    isAreaTitle = true;
                                    placement = ElvaRo.WPF.Charting.TitlePlacement.Undefined;
                                    PolygonSeriesTitle polygonTitle = (series as PolygonSeries).m_title;
                                    if (!polygonTitle.m_bVisible)
                                    {
                                        continue;
                                    }

                                    title = polygonTitle;

                                    if (polygonTitle.m_bDraggedByUser)
                                    {
                                        placement = ElvaRo.WPF.Charting.TitlePlacement.UserPositioned;
                                    }
                                    else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (polygonTitle.m_bAutoPlacement)
                                        {
                                            if (polygonTitle.m_bLockAutoPosition)
                                            {
                                                placement = ElvaRo.WPF.Charting.TitlePlacement.AutoLocked;
                                            }
                                            else
                                            {
                                                placement = ElvaRo.WPF.Charting.TitlePlacement.Auto;
                                            }
                                        }
                                        else
                                        {
                                            placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
                                        }
                                    }
                                    else
                                    {
                                        placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
                                    }
                                }
                                else if (series is ConstantLine)
                                {//using alignment
                                    // Constant-line titles align horizontally like series titles,
                                    // but their vertical anchor follows the line's value instead
                                    // of the segment edges.
                                    ConstantLine constantLine = series as ConstantLine;
                                    SeriesTitle constantLineTitle = constantLine.m_title;
                                    if (!constantLineTitle.m_bVisible)
                                    {
                                        continue;
                                    }

                                    if (series.m_bLimitYToStackSegment)
                                    {
                                        targetTitles = stackSegmentTitles;
                                    }
                                    else if (constantLineTitle.m_bLimitInsideGraphMargins)
                                    {
                                        targetTitles = insideMarginTitles;
                                    }
                                    else
                                    {
                                        targetTitles = outsideTitles;//list for titles that can be outside of axis stack graph segments
                                    }

                                    title = constantLineTitle;
                                    limitInsideMargins = constantLineTitle.m_bLimitInsideGraphMargins;//limit inside graph margins?
                                    //Determine placement to series that uses graph area
                                    if (constantLineTitle.m_bDraggedByUser)
                                    {
                                        placement = ElvaRo.WPF.Charting.TitlePlacement.UserPositioned;
                                    }
                                    else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (constantLineTitle.m_bAutoPlacement)
                                        {
                                            if (constantLineTitle.m_bLockAutoPosition)
                                            {
                                                placement = ElvaRo.WPF.Charting.TitlePlacement.AutoLocked;
                                            }
                                            else
                                            {
                                                placement = ElvaRo.WPF.Charting.TitlePlacement.Auto;
                                            }
                                        }
                                        else
                                        {
                                            placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
                                        }
                                    }
                                    else
                                    {
                                        placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
                                    }


                                    if (placement == ElvaRo.WPF.Charting.TitlePlacement.Aligned)
                                    {
                                        // Horizontal anchor arithmetic matches the series-title
                                        // branch: left margin plus one, centered midpoint, or
                                        // rbixd minus right margin minus one, each adjusted by the
                                        // outer border width.
                                        if (constantLineTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
                                        {
                                            titleX = (float)m_viewXY.m_iMarginLeft + 1;

                                            if (constantLineTitle.m_border.m_style == BorderType.Outer)
                                            {
                                                titleX += (float)constantLineTitle.m_border.m_dWidth;
                                            }

                                            alignHorizontal = Alignment.Far;
                                        }
                                        else if (constantLineTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
                                        {
                                            titleX = (m_viewXY.m_iMarginLeft + rbixd - m_viewXY.m_iMarginRight) / 2;
                                            alignHorizontal = Alignment.Center;
                                        }
                                        else
                                        {
                                            titleX = rbixd - (float)m_viewXY.m_iMarginRight - 1;

                                            if (constantLineTitle.m_border.m_style == BorderType.Outer)
                                            {
                                                titleX -= (float)constantLineTitle.m_border.m_dWidth;
                                            }

                                            alignHorizontal = Alignment.Near;
                                        }

                                        // The line's value is converted to a Y coordinate inside
                                        // this segment and passed through MathRoutines.rblfn
                                        // before use as the vertical anchor.
                                        titleY = (float)MathRoutines.rblfn(constantLine.m_axisY.ValueToCoord(constantLine.m_dValue, segmentTop, segmentHeight));

                                        // Relative to the line, Top uses Alignment.Near and Bottom
                                        // uses Alignment.Far, the reverse of the segment-edge
                                        // case, because the anchor here is the line and not an
                                        // edge. An outer border moves the anchor down for Top and
                                        // up for Bottom.
                                        if (constantLineTitle.m_enumVertAlign == AlignmentVertical.Top)
                                        {
                                            alignVertical = Alignment.Near;

                                            if (constantLineTitle.m_border.m_style == BorderType.Outer)
                                            {
                                                titleY += (float)constantLineTitle.m_border.m_dWidth;
                                            }
                                        }
                                        else if (constantLineTitle.m_enumVertAlign == AlignmentVertical.Center)
                                        {
                                            alignVertical = Alignment.Center;
                                        }
                                        else
                                        {
                                            alignVertical = Alignment.Far;

                                            if (constantLineTitle.m_border.m_style == BorderType.Outer)
                                            {
                                                titleY -= (float)constantLineTitle.m_border.m_dWidth;
                                            }
                                        }

                                        // For stack-limited lines, a title whose anchor lies more
                                        // than half the text height outside the segment is
                                        // skipped. Example: segmentTop 100, segmentHeight 200,
                                        // measured height 20 gives halfHeight 10, so only titleY
                                        // from 90 to 310 is kept.
                                        if (constantLine.m_bLimitYToStackSegment)
                                        {
                                            global::ElvaRo.RenderingDefinitions.SharedFont constantLineFont = constantLineTitle.m_font;

                                            // The text is measured here, ahead of the shared
                                            // measurement step, because the cull test needs its
                                            // height. RectangleRD.Empty marks a title not yet
                                            // measured.
                                            if (constantLineTitle.m_rectTextMeasured == RectangleRD.Empty)
                                            {
                                                constantLineTitle.m_rectTextMeasured = rbjbe.Invoke(constantLineTitle.m_strTitleText, constantLineFont);
                                            }

                                            float halfHeight = constantLineTitle.m_rectTextMeasured.Height / 2f;

                                            if (titleY < segmentTop - halfHeight || segmentTop + segmentHeight + halfHeight < titleY)
                                            {
                                                continue;
                                            }
                                        }

                                        // The offset is applied after the cull, so a user offset
                                        // cannot bring a culled title back into the segment.
                                        titleX += constantLineTitle.m_offset.m_iX;
                                        titleY += constantLineTitle.m_offset.m_iY;
                                        titlePosition = new PointFloat(titleX, titleY);
                                    }
                                }
                                else if (series is Band)
                                {
                                    // Band titles are area titles like polygon titles. They use
                                    // the same placement order, and with no aligned position
                                    // computed they take no part in drawing here.
                                    isAreaTitle = true;
                                    SeriesTitle bandTitle = (series as Band).m_title;
                                    if (!bandTitle.m_bVisible)
                                    {
                                        continue;
                                    }

                                    title = bandTitle;

                                    //Determine placement to series that uses graph area
                                    if (bandTitle.m_bDraggedByUser)
                                    {
                                        placement = ElvaRo.WPF.Charting.TitlePlacement.UserPositioned;
                                    }
                                    else if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (bandTitle.m_bAutoPlacement)
                                        {
                                            if (bandTitle.m_bLockAutoPosition)
                                            {
                                                placement = ElvaRo.WPF.Charting.TitlePlacement.AutoLocked;
                                            }
                                            else
                                            {
                                                placement = ElvaRo.WPF.Charting.TitlePlacement.Auto;
                                            }
                                        }
                                        else
                                        {
                                            placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
                                        }
                                    }
                                    else
                                    {
                                        placement = ElvaRo.WPF.Charting.TitlePlacement.Aligned;
                                    }
                                }

                                // title is null only when the series type matched no branch. The
                                // visibility test repeats the checks made per branch.
                                if (title != null && title.m_bVisible)
                                {
                                    // A dragged title is taken out of the auto locator's movable
                                    // set. The series' points are re-added so auto-placed labels
                                    // still take the data into account.
                                    if (placement == ElvaRo.WPF.Charting.TitlePlacement.UserPositioned && this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement == true)
                                    {
                                        this.m_viewXY.m_autoLabelLocator.RemoveTitle(title);

                                        if (series is PointLineSeriesBase)
                                        {
                                            this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as PointLineSeriesBase);
                                        }
                                        else if (series is LineCollection)
                                        {
                                            this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as LineCollection);
                                        }
                                        else if (series is BlockSeriesBase)
                                        {
                                            this.m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as BlockSeriesBase);
                                        }
                                    }

                                    global::ElvaRo.RenderingDefinitions.SharedFont titleFont = title.m_font;

                                    // Measurement is cached in m_rectTextMeasured and repeated
                                    // only while it equals RectangleRD.Empty. That test is the
                                    // only thing that triggers remeasuring.
                                    if (title.m_rectTextMeasured == RectangleRD.Empty)
                                    {
                                        title.m_rectTextMeasured = rbjbe.Invoke(title.m_strTitleText, titleFont);
                                    }

                                    // A stored m_rectDrawDX, set on an earlier pass at the end of
                                    // this block, is copied back into m_rectDraw before the new
                                    // rectangle is computed.
                                    if (title.m_rectDrawDX != RectangleRD.Empty)
                                    {
                                        title.m_rectDraw = title.m_rectDrawDX;
                                    }

                                    // UserPositioned gets its point and both alignments from
                                    // GetPropagatedTitlePosition through the ref parameters.
                                    // Aligned titles keep the point computed above.
                                    if (placement == ElvaRo.WPF.Charting.TitlePlacement.UserPositioned)
                                    {
                                        titlePosition = GetPropagatedTitlePosition(title, ref alignVertical, ref alignHorizontal);
                                    }
                                    else if (placement == ElvaRo.WPF.Charting.TitlePlacement.AutoLocked)
                                    {//Get Location from series
                                        // AutoLocked converts the stored locked value position
                                        // through the series' axes to pixels, truncates both
                                        // coordinates to int and centers the text on that point.
                                        titlePosition.X = (int)series.m_axisX.ValueToCoordPx(title.m_pointLockedValuePosition.X, false, null);
                                        titlePosition.Y = (int)series.m_axisY.ValueToCoord(title.m_pointLockedValuePosition.Y, segmentTop, segmentHeight);
                                        alignHorizontal = Alignment.Center;
                                        alignVertical = Alignment.Center;
                                    }

                                    //Create drawing object for series title
                                    global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleObject = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, titlePosition.ToRenderingType(), titleFont, title.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)alignHorizontal, (global::ElvaRo.RenderingDefinitions.Alignment)alignVertical, title.m_dAngle, ref title.m_rectTextMeasured);
                                    // titleRect is the measured text size centered on the point
                                    // returned by rbjol. Example: center (400, 120) with measured
                                    // size 80 x 20 gives the rectangle (360, 110, 80, 20).
                                    PointFloat center = rbjol(titleObject, rbjbe).ToChartType();
                                    RectangleRD titleRect = new RectangleRD(center.X - title.m_rectTextMeasured.Width / 2f, center.Y - title.m_rectTextMeasured.Height / 2f, title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height);

                                    // Only non-area titles get a fresh m_rectDraw. Each component
                                    // is truncated toward zero, so 360.7 becomes 360. The same
                                    // value goes into m_rectDrawDX so the next pass can restore
                                    // it.
                                    if (!isAreaTitle)
                                    {
                                        title.m_rectDraw = new RectangleRD((float)(int)titleRect.Left, (float)(int)titleRect.Top, (float)(int)titleRect.Width, (float)(int)titleRect.Height);
                                        title.m_rectDrawDX = title.m_rectDraw;
                                    }

                                    // Auto titles and area titles are neither filled nor queued
                                    // here. Auto titles are handed to the locator below instead.
                                    if (!isAreaTitle && placement != ElvaRo.WPF.Charting.TitlePlacement.Auto)
                                    {
                                        m_rd.GetClipRect();
                                        // segmentClip spans the full width of m_viewXY.rblup and
                                        // only this axis's segment vertically.
                                        RectangleRD segmentClip = new RectangleRD(this.m_viewXY.rblup.X, segmentTop, this.m_viewXY.rblup.Width, segmentHeight);
                                        if (series.m_bLimitYToStackSegment)
                                        {
                                            // Stack-limited series always clip their background to
                                            // segmentClip with limiting forced on. Other titles
                                            // clip to m_viewXY.rblup only when limitInsideMargins
                                            // is set.
                                            FillShape(titleRect, new PointFloat(0.5f, 0.5f), title.m_fill, true, segmentClip, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2, false);
                                        }
                                        else
                                        {
                                            FillShape(titleRect, new PointFloat(0.5f, 0.5f), title.m_fill, limitInsideMargins, this.m_viewXY.rblup, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2, false);
                                        }

                                        // When the mouse is over this title and it has a highlight
                                        // mode, the text color is replaced with the value from
                                        // rbjwa before queuing.
                                        if(title == this.m_viewXY.mibMouseOn.Item && title.m_mouseHighlight != Highlight.None)
                                        {
                                            titleObject.m_color = rbjwa(title);
                                        }


                                        // Shadow items are added to the list before the title
                                        // item, so within a batch the shadows come first and the
                                        // text follows them.
                                        targetTitles.AddRange(title.m_shadow.MakeShadowBatchTextDrawItems(titleObject));
                                        targetTitles.Add(titleObject);
                                    }
                                    else
                                    {
                                        // Clearing titleObject keeps non-drawn titles out of the
                                        // fixed-title registration below.
                                        titleObject = null;
                                    }

                                    ElvaRo.WPF.Charting.Titles.AutoLabelItem autoPlacedItem = null;

                                    // titleBounds copies m_rectDraw, which for area titles is the
                                    // rectangle kept from earlier passes, and is passed by ref
                                    // when a new auto label item is built.
                                    RectangleRD titleBounds = new RectangleRD(
                                        title.m_rectDraw.X, title.m_rectDraw.Y, title.m_rectDraw.Width, title.m_rectDraw.Height);

                                    // The title is resolved again per concrete type to reach
                                    // m_autoLabelItem, which is stored on SeriesTitle.
                                    if (series is PointLineSeriesBase || series is BarSeries || series is StockSeries || series is IntensitySeriesBase || series is LineCollection || series is BlockSeriesBase)
                                    {
                                        SeriesTitle seriesTitle = null;

                                        if (series is PointLineSeriesBase)
                                        {
                                            seriesTitle = (series as PointLineSeriesBase).m_title;
                                        }
                                        else if (series is BarSeries)
                                        {
                                            seriesTitle = (series as BarSeries).m_title;
                                        }
                                        else if (series is StockSeries)
                                        {
                                            seriesTitle = (series as StockSeries).m_title;
                                        }
                                        else if (series is IntensitySeriesBase)
                                        {
                                            seriesTitle = (series as IntensitySeriesBase).m_title;
                                        }
                                        else if (series is LineCollection)
                                        {
                                            seriesTitle = (series as LineCollection).m_title;
                                        }
                                        else if (series is BlockSeriesBase)
                                        {
                                            seriesTitle = (series as BlockSeriesBase).m_title;
                                        }

                                        // An auto label item is created once per title and cached.
                                        // On later passes it is refreshed from the current color,
                                        // angle, font, text and owner, so property changes reach
                                        // the locator.
                                        if (placement == ElvaRo.WPF.Charting.TitlePlacement.Auto || placement == ElvaRo.WPF.Charting.TitlePlacement.AutoLocked)
                                        {
                                            if (seriesTitle.m_autoLabelItem == null)
                                            {
                                                seriesTitle.m_autoLabelItem = new ElvaRo.WPF.Charting.Titles.AutoLabelItem(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, seriesTitle, seriesTitle.m_strTitleText, new ElvaRo.RenderingDefinitions.PointFloat(), titleFont, seriesTitle.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, seriesTitle.m_dAngle, ref titleBounds));
                                            }
                                            else
                                            {
                                                seriesTitle.m_autoLabelItem.m_drawItem.m_color = seriesTitle.m_color;
                                                seriesTitle.m_autoLabelItem.m_drawItem.m_dAngle = seriesTitle.m_dAngle;
                                                seriesTitle.m_autoLabelItem.m_drawItem.m_font = titleFont;
                                                seriesTitle.m_autoLabelItem.m_drawItem.m_objectRelated = series;
                                                seriesTitle.m_autoLabelItem.m_drawItem.m_strText = seriesTitle.m_strTitleText;
                                                seriesTitle.m_autoLabelItem.m_drawItem.m_titleRelated = seriesTitle;

                                                // For unlocked titles the stored value-space
                                                // location is reset to NaN and the candidate
                                                // locations are dropped. Locked titles keep both.
                                                if (!seriesTitle.m_bLockAutoPosition)
                                                {
                                                    seriesTitle.m_autoLabelItem.m_locationFormAsValues = new PointDouble2D(double.NaN, double.NaN);
                                                    seriesTitle.m_autoLabelItem.m_aAvailableLocations = null;
                                                }
                                            }

                                            //add rendered item
                                            autoPlacedItem = seriesTitle.m_autoLabelItem;
                                        }
                                    }
                                    else if (series is ConstantLine)
                                    {


                                        // Constant-line titles follow the same create-or-refresh
                                        // rule for their cached auto label item.
                                        SeriesTitle constantLineTitle = (series as ConstantLine).m_title;

                                        if (placement == ElvaRo.WPF.Charting.TitlePlacement.Auto || placement == ElvaRo.WPF.Charting.TitlePlacement.AutoLocked)
                                        {
                                            if (constantLineTitle.m_autoLabelItem == null)
                                            {
                                                constantLineTitle.m_autoLabelItem = new ElvaRo.WPF.Charting.Titles.AutoLabelItem(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, constantLineTitle, constantLineTitle.m_strTitleText, new ElvaRo.RenderingDefinitions.PointFloat(), titleFont, constantLineTitle.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, constantLineTitle.m_dAngle, ref titleBounds));
                                            }
                                            else
                                            {
                                                constantLineTitle.m_autoLabelItem.m_drawItem.m_color = constantLineTitle.m_color;
                                                constantLineTitle.m_autoLabelItem.m_drawItem.m_dAngle = constantLineTitle.m_dAngle;
                                                constantLineTitle.m_autoLabelItem.m_drawItem.m_font = titleFont;
                                                constantLineTitle.m_autoLabelItem.m_drawItem.m_objectRelated = series;
                                                constantLineTitle.m_autoLabelItem.m_drawItem.m_strText = constantLineTitle.m_strTitleText;
                                                constantLineTitle.m_autoLabelItem.m_drawItem.m_titleRelated = constantLineTitle;

                                                if (!constantLineTitle.m_bLockAutoPosition)
                                                {
                                                    constantLineTitle.m_autoLabelItem.m_locationFormAsValues = new PointDouble2D(double.NaN, double.NaN);
                                                    constantLineTitle.m_autoLabelItem.m_aAvailableLocations = null;
                                                }
                                            }

                                            //add rendered item
                                            autoPlacedItem = constantLineTitle.m_autoLabelItem;
                                        }
                                    }

                                    // Only Auto items are added to the locator as movable.
                                    // AutoLocked titles take the else branch: their drawn item is
                                    // registered as a fixed title, and the refreshed cached item
                                    // is not added.
                                    if (placement == ElvaRo.WPF.Charting.TitlePlacement.Auto)
                                    {
                                        if (autoPlacedItem != null)
                                        {
                                            this.m_viewXY.m_autoLabelLocator.AddItem(autoPlacedItem);
                                        }
                                    }
                                    else if (titleObject != null)
                                    {
                                        // A drawn title is registered with the locator as fixed
                                        // and added to m_listGraphSurfaces, which was cleared at
                                        // the start of this method.
                                        this.m_viewXY.m_autoLabelLocator.AddNonMovableTitle(titleObject);
                                        this.m_viewXY.m_listGraphSurfaces.Add(titleObject);
                                    }
                                }
                            }
                        }
                        else
                        {//series not visible, but its title is still passed to the label locator
                            // The title is found per concrete type across all nine titled types,
                            // including the area and constant-line types.
                            BorderedFilledTitle hiddenTitle = null;
                            if (series is PointLineSeriesBase)
                            {
                                hiddenTitle = (series as PointLineSeriesBase).m_title;
                            }
                            else if (series is BarSeries)
                            {
                                hiddenTitle = (series as BarSeries).m_title;
                            }
                            else if (series is StockSeries)
                            {
                                hiddenTitle = (series as StockSeries).m_title;
                            }
                            else if (series is IntensitySeriesBase)
                            {
                                hiddenTitle = (series as IntensitySeriesBase).m_title;
                            }
                            else if (series is ConstantLine)
                            {
                                hiddenTitle = (series as ConstantLine).m_title;
                            }
                            else if (series is Band)
                            {
                                hiddenTitle = (series as Band).m_title;
                            }
                            else if (series is PolygonSeries)
                            {
                                hiddenTitle = (series as PolygonSeries).m_title;
                            }
                            else if (series is LineCollection)
                            {
                                hiddenTitle = (series as LineCollection).m_title;
                            }
                            else if (series is BlockSeriesBase)
                            {
                                hiddenTitle = (series as BlockSeriesBase).m_title;
                            }
                            // Types outside the chain leave hiddenTitle null, and nothing is
                            // removed from the locator for them.
                            if (hiddenTitle != null)
                            {
                                this.m_viewXY.m_autoLabelLocator.RemoveTitle(hiddenTitle);
                            }
                        }
                    }
                }
            }

            // Outside titles are drawn in one batch under whatever clip is current. Their items
            // are disposed afterwards.
            if (outsideTitles.Count > 0)
            {
                m_rd.DrawRotatedStringBatch(outsideTitles, false);
                outsideTitles.DisposeAllAndClear();
            }
            if (stackSegmentTitles.Count > 0)
            {
                // The current clip is saved because every stack-segment title changes it, and it
                // is restored once after the loop.
                RectangleRD previousClip = m_rd.GetClipRect();
                foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem renderObject in stackSegmentTitles)
                {
                    // The owning series is reached through the title's m_Parent. Items whose
                    // parent is not an XY series are not drawn.
                    SeriesBaseXY titleSeries = (renderObject.m_titleRelated as SeriesTitle).m_Parent as SeriesBaseXY;
                    if (titleSeries != null)
                    {
                        float top = this.m_viewXY.m_iMarginTop;
                        // Default clip span if the series has no Y axis: from the top margin to
                        // rbixc minus the bottom margin. Example: rbixc 600, m_iMarginTop 30,
                        // m_iMarginBottom 50 gives top 30, height 520.
                        float height = rbixc - top - this.m_viewXY.m_iMarginBottom;
                        if (titleSeries.m_axisY != null)
                        {
                            titleSeries.m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
                        }
                        // Each title is clipped to its own axis's segment across the width of
                        // m_viewXY.rblup and drawn on its own, since different items can belong to
                        // different segments.
                        m_rd.SetClipRect(new RectangleRD(this.m_viewXY.rblup.X, top, this.m_viewXY.rblup.Width, height));
                        m_rd.DrawRotatedString(renderObject);
                    }
                }
                m_rd.SetClipRect(previousClip);
                stackSegmentTitles.DisposeAllAndClear();
            }
            if (insideMarginTitles.Count > 0)
            {
                // Inside-margin titles share one clip, m_viewXY.rblup, so they are drawn as a
                // single batch between saving and restoring the previous clip.
                RectangleRD savedClip = m_rd.GetClipRect();
                m_rd.SetClipRect(this.m_viewXY.rblup);
                m_rd.DrawRotatedStringBatch(insideMarginTitles, false);
                m_rd.SetClipRect(savedClip);
                insideMarginTitles.DisposeAllAndClear();
            }
        }

        #endregion
    }
}
