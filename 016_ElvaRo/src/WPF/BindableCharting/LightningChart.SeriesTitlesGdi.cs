/*
 * Draws the titles of the XY series attached to each Y axis through the GDI renderer, and keeps
 * the view's auto-label locator in step with them. For each Y axis it reads that axis's graph
 * segment. For each visible series it picks a render state: dragged by user, locked or free
 * auto-label, or fixed location. It then computes an anchor point, draws the title's filled and
 * bordered box where the state allows, and queues the text into one of three lists. Titles of
 * hidden series are removed from the locator. The queued text is drawn last: one batch under the
 * current clip, segment-limited titles clipped one by one to their own Y segment, and
 * margin-limited titles clipped to the graph rectangle.
 */
using MouseOverEffect = ElvaRo.WPF.BindableCharting.Highlight; // HighlightingItemBase.m_mouseHighlight's type
using Microsoft.Win32;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.Common.InternalEnums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Security;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.TextFormatting;
using System.Windows.Resources;
using PointDouble2D = ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D;


namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        #region Non Public Members

        /// <summary>
        /// Besides drawing, it writes each processed title's m_rectDraw and cached auto-label item.
        /// It also registers movable items, non-movable titles, series points or removals with
        /// m_viewXY.m_autoLabelLocator.
        /// </summary>
        private void DrawSeriesTitlesGDI()
        {
            // Graph segment of the Y axis being walked, set once per axis and shared by every
            // series of that axis for positioning, clipping and value-to-pixel conversion.
            float _yTop = 0, _ySegHeight = 0;
            // The anchors and pnLocation are declared outside the loops, so a branch that does not
            // assign them leaves the previous title's values in place.
            // CalculateDraggedTitleLocationGDI can rewrite both anchors through ref.
            Alignment anchorY = Alignment.Center, anchorX = Alignment.Center;

            RenderingDefinitions.PointFloat pnLocation = new RenderingDefinitions.PointFloat();

            // Three text queues, told apart by the clipping used when they are drawn at the end:
            // list uses the current clip, markedInsideGraph the graph rectangle, and
            // segmentLimited each series' own Y segment.
            List<RenderingDefinitions.BatchTextDrawItem> list = new List<RenderingDefinitions.BatchTextDrawItem>();
            List<RenderingDefinitions.BatchTextDrawItem> markedInsideGraph = new List<RenderingDefinitions.BatchTextDrawItem>();
            List<RenderingDefinitions.BatchTextDrawItem> segmentLimited = new List<RenderingDefinitions.BatchTextDrawItem>();
            // Points at the queue chosen for the current series; only the branches that can queue
            // text reassign it.
            List<RenderingDefinitions.BatchTextDrawItem> targetList = list;

            {
                // With no Y axes no series is visited, all three queues stay empty and the final
                // drawing steps do nothing.
                if (m_viewXY.m_listYAxes != null)
                {
                    foreach (AxisY axisY in m_viewXY.m_listYAxes ?? EmptyList<AxisY>.Value)
                    {


                        // Series are gathered per Y axis so that each title can be placed and
                        // clipped against that axis's segment.
                        IList<ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY> serieses = m_viewXY.GetSeriesOfAxisY(axisY);

                        // The out values give the segment's top pixel and its height; e.g. top 40
                        // and height 200 mean the segment spans y 40 to 240.
                        axisY.GetGraphSegmentTopAndHeight(out _yTop, out _ySegHeight);

                        foreach (ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY series in serieses)
                        {
                            // Stays null for series types without a handled title, and then none
                            // of the shared title code below runs for this series.
                            Titles.BorderedFilledTitle title = null;

                            // Passed to the box drawing call. It stays true unless the Location
                            // branch of the six title types, or the constant line branch, copies
                            // the title's own margin limit into it.
                            bool limitToGraph = true;

                            if (series.m_bVisible)
                            {

                                #region should update subnodes or not
                                // Re-links owners when the series is not attached to this view or
                                // lacks its axes, before the axis checks read them.
                                if (!series.OwnerAndChartValidAndAxesNotNull(this.m_viewXY))
                                {
                                    series.SetSubNodeOwners(m_viewXY);
                                }
                                // The axis checks may correct the series' axis references. An axis
                                // that cannot be resolved aborts the whole pass with a
                                // ChartException, so none of the queued text gets drawn.
                                if (!this.m_viewXY.CheckAndUpdateSeriesXAxis(series))
                                {
                                    throw new ChartException(
                                        this, 
                                        MessageType.InvalidAxisIndexForSeries,
                                        "Invalid x-axis or index for series when trying to draw titles.",
                                        false
                                        );
                                }
                                if (!this.m_viewXY.CheckAndUpdateSeriesYAxis(series))
                                {
                                    throw new ChartException(
                                        this,
                                        MessageType.InvalidAxisIndexForSeries,
                                        "Invalid y-axis or index for series when trying to draw titles.",
                                        false
                                        );
                                }
                                #endregion

                                // isPolygon marks polygon and band titles. They get a computed
                                // rectangle and locator handling, but no box or text is drawn for
                                // them here.
                                bool isPolygon = false;
                                // DoNotRender is only the default; each handled branch below
                                // replaces it before the shared code reads it.
                                RenderTitleState renderTitleState = RenderTitleState.DoNotRender;

                                // These six types each carry a SeriesTitle, positioned against the
                                // axis segment; the cast chain below reads it per type.
                                if (series is PointLineSeriesBase
                                    || series is BarSeries
                                    || series is StockSeries
                                    || series is IntensitySeriesBase
                                    || series is LineCollection
                                    || series is BlockSeriesBase
                                    )
                                {
                                    ElvaRo.WPF.BindableCharting.Titles.SeriesTitle seriesTitle = null;

                                    if (series is PointLineSeriesBase)
                                    {
                                        seriesTitle = ((PointLineSeriesBase)series).m_title;
                                    }
                                    else if (series is BarSeries)
                                    {
                                        seriesTitle = ((BarSeries)series).m_title;
                                    }
                                    else if (series is StockSeries)
                                    {
                                        seriesTitle = ((StockSeries)series).m_title;
                                    }
                                    else if (series is IntensitySeriesBase)
                                    {
                                        seriesTitle = ((IntensitySeriesBase)series).m_title;
                                    }
                                    else if (series is LineCollection)
                                    {
                                        seriesTitle = ((LineCollection)series).m_title;
                                    }
                                    else if (series is BlockSeriesBase)
                                    {
                                        seriesTitle = ((BlockSeriesBase)series).m_title;
                                    }


                                    // Queue choice: the series' stack-segment limit takes priority
                                    // over the title's margin limit, so a series with both flags
                                    // set goes to segmentLimited.
                                    if (series.m_bLimitYToStackSegment)
                                    {
                                        targetList = segmentLimited;
                                    }
                                    else if (seriesTitle.m_bLimitInsideGraphMargins)
                                    {
                                        targetList = markedInsideGraph;
                                    }
                                    else
                                    {
                                        targetList = list;
                                    }

                                    // For a hidden title on a visible series with auto placement
                                    // on, the points of point-line, line-collection and block
                                    // series still go to the locator. The series is then skipped
                                    // without drawing.
                                    if (seriesTitle.m_bVisible == false)
                                    {
                                        if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                        {
                                            if (series is PointLineSeriesBase)
                                            {
                                                m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as PointLineSeriesBase);
                                            }
                                            else if (series is LineCollection)
                                            {
                                                m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as LineCollection);
                                            }
                                            else if (series is BlockSeriesBase)
                                            {
                                                m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as BlockSeriesBase);
                                            }
                                        }
                                        continue;
                                    }

                                    title = seriesTitle;

                                    // Render state: a user drag wins. Otherwise, when auto
                                    // placement is enabled both view-wide and on the title, the
                                    // lock flag picks locked or free. Every other case uses the
                                    // fixed Location.
                                    if (seriesTitle.m_bDraggedByUser)
                                    {
                                        renderTitleState = RenderTitleState.MovedByUser;
                                    }
                                    else
                                        if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (seriesTitle.m_bAutoPlacement)
                                        {
                                            if (seriesTitle.m_bLockAutoPosition)
                                            {
                                                renderTitleState = RenderTitleState.AutolabelLocked;
                                            }
                                            else
                                            {
                                                renderTitleState = RenderTitleState.AutolabelFree;
                                            }
                                        }
                                        else
                                        {
                                            renderTitleState = RenderTitleState.Location;
                                        }
                                    }
                                    else
                                    {
                                        renderTitleState = RenderTitleState.Location;
                                    }

                                    // Only the fixed-location state computes a position here; the
                                    // dragged and locked states get theirs in the shared code
                                    // below.
                                    if (renderTitleState == RenderTitleState.Location)
                                    {

                                     
                                        // With an outer border the anchor is pushed inward by the
                                        // border width at the left, right, top and bottom edges.
                                        bool titleOutside = seriesTitle.m_border.m_style == BorderType.Outer;

                                        float borderWidth = (float)seriesTitle.m_border.m_dWidth;

                                        limitToGraph = seriesTitle.m_bLimitInsideGraphMargins;

                                        float x = 0, y = 0;
                                        // Left: one pixel inside the left margin with the far
                                        // anchor; e.g. margin 50 with a 2-pixel outer border gives
                                        // x = 51 + 2 = 53.
                                        if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
                                        {
                                            x = (int)(m_viewXY.m_iMarginLeft + 1);
                                            if (titleOutside)
                                            {
                                                x += borderWidth;
                                            }
                                            anchorX = Alignment.Far;
                                        }
                                        else if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
                                        {
                                            // Center: midpoint between the margins, truncated to
                                            // int; e.g. left margin 50, client width 800 and right
                                            // margin 30 give (50 + 800 - 30) / 2 = 410.
                                            x = (int)((m_viewXY.m_iMarginLeft + m_iClientSizeW - m_viewXY.m_iMarginRight) / 2);
                                            anchorX = Alignment.Center;
                                        }
                                        else
                                        {
                                            // Right, meaning any other alignment: one pixel inside
                                            // the right margin with the near anchor. With the
                                            // numbers above that is 800 - 30 - 1 = 769, less the
                                            // width of an outer border.
                                            x = (int)(m_iClientSizeW - m_viewXY.m_iMarginRight - 1);
                                            if (titleOutside)
                                            {
                                                x -= borderWidth;
                                            }
                                            anchorX = Alignment.Near;
                                        }

                                        // Vertical placement uses this axis's segment, not the
                                        // whole graph. Top: y is the segment top plus any outer
                                        // border width, with the far anchor.
                                        if (seriesTitle.m_enumVertAlign == AlignmentVertical.Top)
                                        {
                                            y = _yTop;
                                            if (titleOutside)
                                            {
                                                y += borderWidth;
                                            }
                                            anchorY = Alignment.Far;
                                        }
                                        else if (seriesTitle.m_enumVertAlign == AlignmentVertical.Center)
                                        {
                                            if (!(series is PolygonSeries) || seriesTitle.m_enumHorizAlign != AlignmentHorizontal.Center)
                                            {
                                                // Segment midpoint; with top 40 and height 200 this
                                                // is (40 + 40 + 200) / 2 = 140.
                                                y = (_yTop + _yTop + _ySegHeight) / 2;
                                            }
                                            anchorY = Alignment.Center;
                                        }
                                        else
                                        {
                                            // Bottom: segment top plus height, 240 in the example,
                                            // less any outer border width, with the near anchor.
                                            y = _yTop + _ySegHeight;
                                            if (titleOutside)
                                            {
                                                y -= borderWidth;
                                            }
                                            anchorY = Alignment.Near;
                                        }

                                        // The title's offsets are added after alignment, so they
                                        // shift the title away from the aligned point.
                                        x += seriesTitle.m_offset.m_iX;
                                        y += seriesTitle.m_offset.m_iY;

                                        pnLocation = new RenderingDefinitions.PointFloat(x, y);
                                    }
                                }

                                else if (series is PolygonSeries)
                                {
                                    // Polygon titles only get a render state. No location is
                                    // computed here, and isPolygon keeps them from being drawn or
                                    // queued below.
                                    isPolygon = true;

                                    renderTitleState = RenderTitleState.DoNotRender;

                                    Titles.PolygonSeriesTitle polygonTitle = (series as PolygonSeries).m_title;

                                    if (polygonTitle.m_bVisible == false)
                                    {
                                        continue;
                                    }

                                    title = polygonTitle;

                                    // The same state rules as for the six title types: a drag
                                    // first, then the view-wide and per-title auto placement
                                    // flags, then the lock flag.
                                    if (polygonTitle.m_bDraggedByUser)
                                    {
                                        renderTitleState = RenderTitleState.MovedByUser;
                                    }
                                    else
                                        if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (polygonTitle.m_bAutoPlacement)
                                        {
                                            if (polygonTitle.m_bLockAutoPosition)
                                            {
                                                renderTitleState = RenderTitleState.AutolabelLocked;
                                            }
                                            else
                                            {
                                                renderTitleState = RenderTitleState.AutolabelFree;
                                            }
                                        }
                                        else
                                        {
                                            renderTitleState = RenderTitleState.Location;
                                        }
                                    }
                                    else
                                    {
                                        renderTitleState = RenderTitleState.Location;
                                    }
                                }
                                else if (series is ConstantLine)
                                {
                                    // A constant line's title sits on the line's Y value instead
                                    // of a segment edge; its horizontal placement matches the
                                    // other series titles.
                                    ConstantLine constantLine = series as ConstantLine;
                                    ElvaRo.WPF.BindableCharting.Titles.SeriesTitle seriesTitle = constantLine.m_title;


                                    if (seriesTitle.m_bVisible == false)
                                    {
                                        continue;
                                    }
                                    // Same queue choice as for the six title types.
                                    if (series.m_bLimitYToStackSegment)
                                    {
                                        targetList = segmentLimited;
                                    }
                                    else if (seriesTitle.m_bLimitInsideGraphMargins)
                                    {
                                        targetList = markedInsideGraph;
                                    }
                                    else
                                    {
                                        targetList = list;
                                    }

                                    title = seriesTitle;

                                    // Unlike the six types, the margin limit is copied here for
                                    // every render state, not only Location.
                                    limitToGraph = seriesTitle.m_bLimitInsideGraphMargins;

                                    if (seriesTitle.m_bDraggedByUser)
                                    {
                                        renderTitleState = RenderTitleState.MovedByUser;
                                    }
                                    else
                                        if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (seriesTitle.m_bAutoPlacement)
                                        {
                                            if (seriesTitle.m_bLockAutoPosition)
                                            {
                                                renderTitleState = RenderTitleState.AutolabelLocked;
                                            }
                                            else
                                            {
                                                renderTitleState = RenderTitleState.AutolabelFree;
                                            }
                                        }
                                        else
                                        {
                                            renderTitleState = RenderTitleState.Location;
                                        }
                                    }
                                    else
                                    {
                                        renderTitleState = RenderTitleState.Location;
                                    }

                                    if (renderTitleState == RenderTitleState.Location)
                                    {

                                        float x = 0, y = 0;

                                        if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
                                        {
                                            x = (int)(m_viewXY.m_iMarginLeft + 1);
                                            if (seriesTitle.m_border.m_style == BorderType.Outer)
                                            {
                                                x += (float)seriesTitle.m_border.m_dWidth;
                                            }
                                            anchorX = Alignment.Far;
                                        }
                                        else if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
                                        {
                                            x = (int)((m_viewXY.m_iMarginLeft + m_iClientSizeW - m_viewXY.m_iMarginRight) / 2);
                                            anchorX = Alignment.Center;
                                        }
                                        else
                                        {
                                            x = (int)(m_iClientSizeW - m_viewXY.m_iMarginRight - 1);
                                            if (seriesTitle.m_border.m_style == BorderType.Outer)
                                            {
                                                x -= (float)seriesTitle.m_border.m_dWidth;
                                            }
                                            anchorX = Alignment.Near;
                                        }

                                        {
                                            // The line's pixel Y comes from its value within this
                                            // segment, rounded to int. The anchors are the reverse
                                            // of the segment case: Top uses Near and Bottom uses
                                            // Far.
                                            y = MathRoutines.RoundToInt(constantLine.m_axisY.ValueToCoord(constantLine.m_dValue, _yTop, _ySegHeight));
                                            if (seriesTitle.m_enumVertAlign == AlignmentVertical.Top)
                                            {
                                                anchorY = Alignment.Near;
                                                if (seriesTitle.m_border.m_style == BorderType.Outer)
                                                {
                                                    y += (float)seriesTitle.m_border.m_dWidth; ;
                                                }
                                            }
                                            else if (seriesTitle.m_enumVertAlign == AlignmentVertical.Center)
                                            {
                                                anchorY = Alignment.Center;
                                            }
                                            else
                                            {
                                                anchorY = Alignment.Far;
                                                if (seriesTitle.m_border.m_style == BorderType.Outer)
                                                {
                                                    y -= (float)seriesTitle.m_border.m_dWidth;
                                                }
                                            }

                                            // For a stack-limited line, a title more than half a
                                            // text height outside the segment is skipped entirely.
                                            // E.g. top 40, height 200 and text height 14 allow y
                                            // from 33 to 247.
                                            if (constantLine.m_bLimitYToStackSegment)
                                            {
                                                SharedFont sharedFont = title.m_font;

                                                // Measures with the title's own font only when no
                                                // measurement is stored; the shared code later
                                                // measures again with a smaller font.
                                                if (title.m_rectTextMeasured == RenderingDefinitions.RectangleRD.Empty)
                                                {
                                                    title.m_rectTextMeasured = this.m_measureString(title.m_strTitleText, sharedFont);
                                                }

                                                float halfHeight = title.m_rectTextMeasured.Height / 2;

                                                if (y < _yTop - halfHeight || _yTop + _ySegHeight + halfHeight < y)
                                                {
                                                    continue;
                                                }
                                            }

                                            x += seriesTitle.m_offset.m_iX;
                                            y += seriesTitle.m_offset.m_iY;

                                            pnLocation = new RenderingDefinitions.PointFloat(x, y);
                                        }
                                    }
                                }

                                else if (series is Band)
                                {
                                    // Band titles are handled like polygon titles: they get a
                                    // render state only and are never drawn or queued here.
                                    isPolygon = true;
                                    
                                    ElvaRo.WPF.BindableCharting.Titles.SeriesTitle seriesTitle = ((series as Band).m_title);

                                    if (seriesTitle.m_bVisible == false)
                                    {
                                        continue;
                                    }

                                    title = seriesTitle;

                                    if(seriesTitle.m_bDraggedByUser)
                                    {
                                        renderTitleState = RenderTitleState.MovedByUser;
                                    }
                                    else
                                        if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (seriesTitle.m_bAutoPlacement)
                                        {
                                            if (seriesTitle.m_bLockAutoPosition)
                                            {
                                                renderTitleState = RenderTitleState.AutolabelLocked;
                                            }
                                            else
                                            {
                                                renderTitleState = RenderTitleState.AutolabelFree;
                                            }
                                        }
                                        else
                                        {
                                            renderTitleState = RenderTitleState.Location;
                                        }
                                    }
                                    else
                                    {
                                        renderTitleState = RenderTitleState.Location;
                                    }
                                }

                                // Shared processing for a title found by any branch above.
                                if (title != null)
                                {
                                    if (title.m_bVisible == true)
                                    {

                                        // When auto placement is on, a dragged title is withdrawn
                                        // from the locator, and the points of the three
                                        // point-bearing types are added again.
                                        if (renderTitleState == RenderTitleState.MovedByUser && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                        {
                                            m_viewXY.m_autoLabelLocator.RemoveTitle(title);
                                            if (series is PointLineSeriesBase)
                                            {
                                                m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as PointLineSeriesBase);
                                            }
                                            else if (series is LineCollection)
                                            {
                                                m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as LineCollection);
                                            }
                                            else if (series is BlockSeriesBase)
                                            {
                                                m_viewXY.m_autoLabelLocator.AddSeriesPoints(series as BlockSeriesBase);
                                            }
                                        }
                                        // Titles are measured and drawn at 90% of their font size;
                                        // e.g. size 10 becomes 9.
                                        SharedFont sharedFont = new SharedFont(title.m_font, title.m_font.Size * 0.9f);

                                        // The stored measurement is swapped for the 90% one while
                                        // the draw item and rectangle are built. It is restored
                                        // further down, so the stored value survives this pass.
                                        RectangleRD prevRect = title.m_rectTextMeasured;
                                        title.m_rectTextMeasured = m_measureString(title.m_strTitleText, sharedFont);


                                        if (renderTitleState == RenderTitleState.MovedByUser)
                                        {
                                            // A dragged title's location and both anchors come
                                            // from CalculateDraggedTitleLocationGDI.
                                            pnLocation = CalculateDraggedTitleLocationGDI(title, ref anchorY, ref anchorX).ToRenderingType();
                                        }
                                        else if (renderTitleState == RenderTitleState.AutolabelLocked)
                                        {
                                            // Locked auto-label: the stored data-space position is
                                            // converted to pixels on the series' own axes and
                                            // truncated to int, and the title is centered on it.
                                            pnLocation.X = (int)series.m_axisX.ValueToCoordNonDPI(title.m_pointLockedValuePosition.X, false, null);
                                            pnLocation.Y = (int)series.m_axisY.ValueToCoord(title.m_pointLockedValuePosition.Y, _yTop, _ySegHeight);
                                            anchorX = Alignment.Center;
                                            anchorY = Alignment.Center;
                                        }

                                        // Built for every state, including states that will not be
                                        // drawn, because its geometry is needed for m_rectDraw.
                                        ElvaRo.RenderingDefinitions.BatchTextDrawItem titleDrawItem = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, pnLocation, sharedFont, title.m_color, (ElvaRo.RenderingDefinitions.Alignment)anchorX, (ElvaRo.RenderingDefinitions.Alignment)anchorY, title.m_dAngle, ref title.m_rectTextMeasured);

                                        // The item keeps its own measurement, which is used when
                                        // segment-limited items are drawn one by one at the end.
                                        titleDrawItem.m_rectFTextMeasured = m_measureString(title.m_strTitleText, sharedFont);

                                        // Converts the anchored location into the center point of
                                        // the text.
                                        RenderingDefinitions.PointFloat dNewLocation = CalcCenterPointOfBatchTextDrawItem(titleDrawItem, m_measureString);

                                        // The measured text box is centered on that point; e.g.
                                        // center (410, 140) with text 60 by 14 gives left 380 and
                                        // top 133.
                                        RenderingDefinitions.RectangleRD drawRect = new RenderingDefinitions.RectangleRD(dNewLocation.X - title.m_rectTextMeasured.Width / 2, dNewLocation.Y - title.m_rectTextMeasured.Height / 2, title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height);
                                        // m_rectDraw keeps the same box with each coordinate
                                        // truncated to int, e.g. 380.6 becomes 380; the locator
                                        // rectangle below is copied from it.
                                        title.m_rectDraw = new RenderingDefinitions.RectangleRD((int)drawRect.Left, (int)drawRect.Top, (int)drawRect.Width, (int)drawRect.Height);

                                        RectangleRD rectClip;
                                        // Only non-polygon, non-band titles that are not free
                                        // auto-labels get a box and queued text here. The others
                                        // drop their draw item.
                                        if (!isPolygon && renderTitleState != RenderTitleState.AutolabelFree)
                                        {
                                            // For stack-limited series, the clip is narrowed to
                                            // the segment's rows while the box is drawn, keeping
                                            // the existing horizontal extent. The saved clip is
                                            // restored afterward.
                                            rectClip = m_rdGDI.GetClipRect();
                                            if (series.m_bLimitYToStackSegment == true)
                                            {
                                                m_rdGDI.SetClipRect(new RenderingDefinitions.RectangleRD(rectClip.X, _yTop, rectClip.Width, _ySegHeight));
                                            }

                                            // Draws the title box with its fill and border,
                                            // rotated by the title angle. limitToGraph and the
                                            // inner graph rectangle are passed along for its
                                            // bounds.
                                            DrawRectFillRotatedBorderedGDI(drawRect, new RenderingDefinitions.PointFloat(0.5f, 0.5f), title.m_fill, limitToGraph, m_viewXY.m_drawRoundGraphRectInside, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2);

                                            // While the mouse is over this title and it has a
                                            // highlight effect, the queued text takes the
                                            // highlight color.
                                            if (title == m_viewXY.m_mousedObject.Item && title.m_mouseHighlight != MouseOverEffect.None)
                                            {
                                                titleDrawItem.m_color = MouseTitleHighlightColor(title);
                                            }

                                            if (series.m_bLimitYToStackSegment == true)
                                            {
                                                m_rdGDI.SetClipRect(rectClip);
                                            }

                                            // Shadow items built from the title item are queued
                                            // ahead of it in the same queue, so they get the same
                                            // clipping.
                                            targetList.AddRange(title.m_shadow.MakeShadowBatchTextDrawItems(titleDrawItem));
                                            targetList.Add(titleDrawItem);
                                        }
                                        else
                                        {
                                            // A null item also keeps this title from being
                                            // registered as non-movable below.
                                            titleDrawItem = null;
                                        }
                                    
                                        // Restores the measurement saved before the 90% measure.
                                        title.m_rectTextMeasured = prevRect;
                                        {
                                            // Locator bookkeeping: auto-label titles get a cached
                                            // AutoLabelItem, and other drawn titles are registered
                                            // as non-movable.
                                            AutoLabelItem autoLabelItem = null;
                                            // The locator's rectangle is a copy of m_rectDraw; it
                                            // is passed by ref when a new item is created.
                                            RectangleRD titleMeasureRect = new RectangleRD(title.m_rectDraw.Location, title.m_rectDraw.Size);

                                            // The same six types as the first branch; their title
                                            // is read again to reach its auto-label item.
                                            if (series is PointLineSeriesBase
                                            || series is BarSeries
                                            || series is StockSeries
                                            || series is IntensitySeriesBase
                                            || series is LineCollection
                                            || series is BlockSeriesBase
                                            )
                                            {
                                                Titles.SeriesTitle seriesTitle = null;

                                                if (series is PointLineSeriesBase)
                                                {
                                                    seriesTitle = ((PointLineSeriesBase)series).m_title;
                                                }
                                                else if (series is BarSeries)
                                                {
                                                    seriesTitle = ((BarSeries)series).m_title;
                                                }
                                                else if (series is StockSeries)
                                                {
                                                    seriesTitle = ((StockSeries)series).m_title;
                                                }
                                                else if (series is IntensitySeriesBase)
                                                {
                                                    seriesTitle = ((IntensitySeriesBase)series).m_title;
                                                }
                                                else if (series is LineCollection)
                                                {
                                                    seriesTitle = ((LineCollection)series).m_title;
                                                }
                                                else if (series is BlockSeriesBase)
                                                {
                                                    seriesTitle = ((BlockSeriesBase)series).m_title;
                                                }

                                                // Only the two auto-label states keep an
                                                // AutoLabelItem; in other states autoLabelItem stays
                                                // null.
                                                if (renderTitleState == RenderTitleState.AutolabelFree || renderTitleState == RenderTitleState.AutolabelLocked)
                                                {
                                                    // The item is created once and cached on the title.
                                                    // Later passes refresh its text, font, color, angle
                                                    // and related objects in place.
                                                    if (seriesTitle.m_autoLabelItem == null)
                                                    {
                                                        seriesTitle.m_autoLabelItem = new AutoLabelItem(
                                                                 new RenderingDefinitions.BatchTextDrawItem(
                                                                  series, seriesTitle,
                                                                  seriesTitle.m_strTitleText,
                                                                  new RenderingDefinitions.PointFloat(),
                                                                  sharedFont,
                                                                  seriesTitle.m_color,
                                                                  RenderingDefinitions.Alignment.Center,
                                                                  RenderingDefinitions.Alignment.Center,
                                                                  seriesTitle.m_dAngle, ref titleMeasureRect)
                                                               );
                                                    }
                                                    else
                                                    {
                                                        seriesTitle.m_autoLabelItem.m_drawItem.m_color = seriesTitle.m_color;
                                                        seriesTitle.m_autoLabelItem.m_drawItem.m_dAngle = seriesTitle.m_dAngle;
                                                        seriesTitle.m_autoLabelItem.m_drawItem.m_font = sharedFont;
                                                        seriesTitle.m_autoLabelItem.m_drawItem.m_objectRelated = series;
                                                        seriesTitle.m_autoLabelItem.m_drawItem.m_strText = seriesTitle.m_strTitleText;
                                                        seriesTitle.m_autoLabelItem.m_drawItem.m_titleRelated = seriesTitle;

                                                        // Unless the position is locked, the stored
                                                        // value-space location is set to NaN and the
                                                        // candidate locations are cleared, so earlier
                                                        // placement results are not reused.
                                                        if (!seriesTitle.m_bLockAutoPosition)
                                                        {
                                                            seriesTitle.m_autoLabelItem.m_locationFormAsValues = new PointDouble2D(double.NaN, double.NaN, null);
                                                            seriesTitle.m_autoLabelItem.m_aAvailableLocations = null;
                                                        }
                                                    }

                                                    autoLabelItem = seriesTitle.m_autoLabelItem;
                                                }
                                            }
                                            else if (series is ConstantLine)
                                            {
                                                // Constant line titles get the same AutoLabelItem
                                                // handling as the six types above.
                                                Titles.SeriesTitle seriesTitle = (series as ConstantLine).m_title;

                                                if (renderTitleState == RenderTitleState.AutolabelFree || renderTitleState == RenderTitleState.AutolabelLocked)
                                                {
                                                    if (seriesTitle.m_autoLabelItem == null)
                                                    {
                                                        seriesTitle.m_autoLabelItem = new AutoLabelItem(
                                                                 new RenderingDefinitions.BatchTextDrawItem(
                                                                  series, seriesTitle,
                                                                  seriesTitle.m_strTitleText,
                                                                  new RenderingDefinitions.PointFloat(),
                                                                  sharedFont,
                                                                  seriesTitle.m_color,
                                                                  RenderingDefinitions.Alignment.Center,
                                                                  RenderingDefinitions.Alignment.Center,
                                                                  seriesTitle.m_dAngle, ref titleMeasureRect)
                                                               );
                                                    }
                                                    else
                                                    {
                                                        seriesTitle.m_autoLabelItem.m_drawItem.m_color = seriesTitle.m_color;
                                                        seriesTitle.m_autoLabelItem.m_drawItem.m_dAngle = seriesTitle.m_dAngle;
                                                        seriesTitle.m_autoLabelItem.m_drawItem.m_font = sharedFont;
                                                        seriesTitle.m_autoLabelItem.m_drawItem.m_objectRelated = series;
                                                        seriesTitle.m_autoLabelItem.m_drawItem.m_strText = seriesTitle.m_strTitleText;
                                                        seriesTitle.m_autoLabelItem.m_drawItem.m_titleRelated = seriesTitle;

                                                        if (!seriesTitle.m_bLockAutoPosition)
                                                        {
                                                            seriesTitle.m_autoLabelItem.m_locationFormAsValues = new PointDouble2D(double.NaN, double.NaN, null);
                                                            seriesTitle.m_autoLabelItem.m_aAvailableLocations = null;
                                                        }
                                                    }

                                                    autoLabelItem = seriesTitle.m_autoLabelItem;
                                                }
                                            }

                                            // Free auto-labels go to the locator as movable items,
                                            // and any other drawn title is added as non-movable.
                                            // Polygon, band and free titles hold a null draw item
                                            // here and are not added as non-movable.
                                            if (renderTitleState == RenderTitleState.AutolabelFree)
                                            {
                                                if (autoLabelItem != null)
                                                {
                                                    m_viewXY.m_autoLabelLocator.AddItem(autoLabelItem);
                                                }
                                            }
                                            else
                                            {
                                                if (titleDrawItem != null)
                                                {
                                                    m_viewXY.m_autoLabelLocator.AddNonMovableTitle(titleDrawItem);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Hidden series: its title, looked up over all nine handled types,
                                // is removed from the auto-label locator.
                                Titles.BorderedFilledTitle titleAdv = null;

                                if (series is PointLineSeriesBase)
                                {
                                    titleAdv = ((PointLineSeriesBase)series).m_title;
                                }
                                else if (series is BarSeries)
                                {
                                    titleAdv = ((BarSeries)series).m_title;
                                }
                                else if (series is StockSeries)
                                {
                                    titleAdv = ((StockSeries)series).m_title;
                                }
                                else if (series is IntensitySeriesBase)
                                {
                                    titleAdv = ((IntensitySeriesBase)series).m_title;
                                }
                                else if (series is ConstantLine)
                                {
                                    titleAdv = (series as ConstantLine).m_title;
                                }
                                else if (series is Band)
                                {
                                    titleAdv = (series as Band).m_title;
                                }
                                else if (series is PolygonSeries)
                                {
                                    titleAdv = (series as PolygonSeries).m_title;
                                }
                                else if (series is LineCollection)
                                {
                                    titleAdv = (series as LineCollection).m_title;
                                }
                                else if (series is BlockSeriesBase)
                                {
                                    titleAdv = (series as BlockSeriesBase).m_title;
                                }

                                if (titleAdv != null)
                                {
                                    m_viewXY.m_autoLabelLocator.RemoveTitle(titleAdv);
                                }
                            }
                        }
                    }
                }
            }

            // Titles without a clipping limit are drawn in one batch under the current clip.
            if (list.Count > 0)
            {
                m_rdGDI.DrawRotatedStringBatch(list);
            }

            // Segment-limited titles are drawn one at a time, each with its own clip: the inner
            // graph rectangle's horizontal extent and its series' Y segment.
            if (segmentLimited.Count > 0)
            {
                RenderingDefinitions.RectangleRD rectClip = m_rdGDI.GetClipRect();

                foreach (BatchTextDrawItem bti in segmentLimited)
                {
                    // Items whose related object is not an XY series are skipped and not drawn.
                    ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY concSeries = bti.m_objectRelated as ElvaRo.WPF.BindableCharting.SeriesXY.SeriesBaseXY;
                    if (concSeries != null)
                    {
                        // Fallback segment when the series has no Y axis is the area between the
                        // top and bottom margins; e.g. client height 600 with margins 40 and 50
                        // gives top 40 and height 510.
                        float yTop = m_viewXY.m_iMarginTop;
                        float ySegHeight = (m_iClientSizeH - yTop - m_viewXY.m_iMarginBottom);

                        if (concSeries.m_axisY != null)
                        {
                            concSeries.m_axisY.GetGraphSegmentTopAndHeight(out yTop, out ySegHeight);
                        }

                        m_rdGDI.SetClipRect(new RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.X, yTop, m_viewXY.m_drawRoundGraphRectInside.Width, ySegHeight));
                        // Uses the item's own measurement field, filled earlier with the 90% font
                        // measurement.
                        m_rdGDI.DrawRotatedString(bti.m_strText, bti.m_pnLocation, bti.m_pnAnchor, bti.m_font, bti.m_color, bti.m_dAngle, ref bti.m_rectFTextMeasured);
                    }
                }

                // The caller's clip is restored once, after all segment-limited items.
                m_rdGDI.SetClipRect(rectClip);
            }

            // Titles limited to the graph margins are drawn in one batch clipped to the graph
            // rectangle, and then the clip is restored.
            if (markedInsideGraph.Count > 0)
            {
                RenderingDefinitions.RectangleRD rectClip = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRect);

                m_rdGDI.DrawRotatedStringBatch(markedInsideGraph);

                m_rdGDI.SetClipRect(rectClip);
            }
        }

        #endregion
    }
}
