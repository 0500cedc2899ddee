/*
 * Lays out and renders the titles of the chart's XY series. It goes through each Y axis and its
 * series, and reads that axis's graph segment for vertical placement. For each series it picks a
 * placement mode: dragged by the user, automatic (free or locked), or a fixed location from
 * alignment and offset. It then computes an anchor point and a bounding rectangle, draws the title
 * background, and sorts the text into one of three batches. After the loop it draws those batches:
 * unclipped, clipped per stack segment, and clipped to the graph rectangle. Along the way it keeps
 * the view's auto label locator in step by adding, removing or pinning titles and series points.
 */
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;

using RenderTitleState = ElvaRo.Common.InternalEnums.RenderTitleState;
namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Places the titles of the visible XY series and renders them, clipped to the graph or to the series' stack segment.
        /// </summary>
        private void DrawSeriesTitles()
        {
            // These working values are declared outside both loops, so a position or alignment set
            // for one series carries over to the next unless a later branch assigns it again.
            float posX, posY;
            Alignment vertAlign = Alignment.Center;
            Alignment horizAlign = Alignment.Center;
            RenderingDefinitions.PointFloat position = new RenderingDefinitions.PointFloat(0f, 0f);
            // Each title text goes into one of three batches, each drawn after the loop under a
            // different clip. This one is drawn with whatever clip is active at the end.
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> unclippedTexts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            // Batch drawn clipped to the view's m_drawRoundGraphRect, for titles asked to stay
            // inside the graph margins.
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> marginTexts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            // Batch drawn one item at a time, each clipped to the stack segment of the owning
            // series' Y axis.
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> segmentTexts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            // Points at the batch the current series' text will join; a branch below reassigns it
            // before any text is added.
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> targetTexts = unclippedTexts;

            // With no Y axis list, no titles are placed, but the batches are still checked and
            // come out empty.
            if (m_viewXY.m_listYAxes != null)
            {
                foreach (AxisY axisY in m_viewXY.m_listYAxes)
                {
                    // Series are handled per Y axis so that each one uses the segment of the axis
                    // it belongs to.
                    IList<SeriesBaseXY> seriesOfAxis = m_viewXY.GetSeriesOfAxisY(axisY);
                    float segmentTop, segmentHeight;
                    // segmentTop and segmentHeight give the vertical band of this axis in the
                    // graph. They feed the Top/Center/Bottom anchors, the constant line's Y
                    // coordinate and the locked auto-label Y coordinate.
                    axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                    foreach (SeriesBaseXY series in seriesOfAxis)
                    {
                        BorderedFilledTitle title = null;
                        // Starts true and is overwritten only on the fixed-location paths. It is
                        // passed to DrawRectangle to say whether the title background should be
                        // limited to the graph margins.
                        bool limitInsideMargins = true;

                        if (series.m_bVisible)
                        {
                            // If muant returns false for this view, the series' sub-node owners
                            // are set to the view before the axis checks use them.
                            if (!series.muant(m_viewXY))
                            {
                                series.SetSubNodeOwners(m_viewXY);
                            }
                            // Both axis checks must pass before any coordinate is computed. A
                            // failure stops the whole pass with a ChartException, so titles of
                            // later series are not drawn either.
                            if (!m_viewXY.CheckAndUpdateSeriesXAxis(series))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(75531), false);
                            }
                            if (!m_viewXY.CheckAndUpdateSeriesYAxis(series))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(75594), false);
                            }

                            // Set to true for polygon and band titles. Such titles get a draw
                            // rectangle and a locator update here, but their background and text
                            // are never drawn by this method.
                            bool independentPlacement = false;
                            // Stays DoNotRender unless one of the series branches below picks a
                            // mode. Series types outside these branches keep a null title and are
                            // skipped at the render step.
                            RenderTitleState placement = RenderTitleState.DoNotRender;
                            global::ElvaRo.RenderingDefinitions.SharedFont font;
                            RenderingDefinitions.RectangleRD savedRect;
                            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleText;
                            RenderingDefinitions.PointFloat center;
                            RenderingDefinitions.RectangleRD bounds;

                            // These six series kinds share a SeriesTitle field named m_title, so
                            // they share one placement path. The ifs below only select the cast
                            // needed to reach that field.
                            if (series is PointLineSeriesBase || series is BarSeries || series is SeriesXY.StockSeries || series is IntensitySeriesBase || series is LineCollection || series is BlockSeriesBase)
                            {
                                SeriesTitle seriesTitle = null;
                                if (series is PointLineSeriesBase)
                                {
                                    seriesTitle = ((PointLineSeriesBase)series).m_title;
                                }
                                else if (series is BarSeries)
                                {
                                    seriesTitle = ((BarSeries)series).m_title;
                                }
                                else if (series is SeriesXY.StockSeries)
                                {
                                    seriesTitle = ((SeriesXY.StockSeries)series).m_title;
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

                                // Choosing the batch: the series' stack-segment limit wins over
                                // the title's margin limit, and with neither the text goes to the
                                // unclipped batch.
                                if (series.m_bLimitYToStackSegment)
                                {
                                    targetTexts = segmentTexts;
                                }
                                else if (seriesTitle.m_bLimitInsideGraphMargins)
                                {
                                    targetTexts = marginTexts;
                                }
                                else
                                {
                                    targetTexts = unclippedTexts;
                                }

                                // A hidden title is not drawn. When auto placement is on, the
                                // series' points are still handed to the locator for point-line,
                                // line-collection and block series.
                                if (!seriesTitle.m_bVisible)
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
                                    // Skips the rest of this series, so a hidden title neither
                                    // gets a draw rectangle nor reaches the locator as a title.
                                    continue;
                                }

                                title = seriesTitle;
                                // Mode priority: a user drag wins, then auto placement (it needs
                                // both the locator flag and the title's own flag), and otherwise
                                // the fixed Location mode.
                                if (seriesTitle.m_bDraggedByUser)
                                {
                                    placement = RenderTitleState.MovedByUser;
                                }
                                else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                {
                                    if (seriesTitle.m_bAutoPlacement)
                                    {
                                        // Locked keeps the auto position stored as values and
                                        // draws it like a fixed title. Free leaves the position to
                                        // the locator.
                                        placement = seriesTitle.m_bLockAutoPosition ? RenderTitleState.AutolabelLocked : RenderTitleState.AutolabelFree;
                                    }
                                    else
                                    {
                                        placement = RenderTitleState.Location;
                                    }
                                }
                                else
                                {
                                    placement = RenderTitleState.Location;
                                }

                                // A fixed position is computed only in Location mode. MovedByUser
                                // and AutolabelLocked get their position later, after the text is
                                // measured.
                                if (placement == RenderTitleState.Location)
                                {
                                    // With an outer border, the anchor is pulled inward by the
                                    // border width so the border stays on the graph side of the
                                    // edge.
                                    bool outerBorder = seriesTitle.m_border.m_style == BorderType.Outer;
                                    float borderWidth = (float)seriesTitle.m_border.m_dWidth;
                                    // Only this path and the constant line path take the margin
                                    // limit from the title; the others leave it true.
                                    limitInsideMargins = seriesTitle.m_bLimitInsideGraphMargins;
                                    posX = 0f;
                                    posY = 0f;

                                    if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
                                    {
                                        // Left edge plus one pixel, moved right by the border
                                        // width for outer borders. The horizontal anchor is then
                                        // set to Far.
                                        posX = m_viewXY.m_iMarginLeft + 1;
                                        if (outerBorder)
                                        {
                                            posX += borderWidth;
                                        }
                                        horizAlign = Alignment.Far;
                                    }
                                    else if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
                                    {
                                        // Midpoint of the area between the margins. For example,
                                        // margin left 50, client width 800 and margin right 30
                                        // give (50 + 800 - 30) / 2 = 410.
                                        posX = (m_viewXY.m_iMarginLeft + m_iClientSizeW - m_viewXY.m_iMarginRight) / 2;
                                        horizAlign = Alignment.Center;
                                    }
                                    else
                                    {
                                        // Mirrors the Left case: one pixel inside the right
                                        // margin, moved left by the border width for outer
                                        // borders, with the anchor set to Near.
                                        posX = m_iClientSizeW - m_viewXY.m_iMarginRight - 1;
                                        if (outerBorder)
                                        {
                                            posX -= borderWidth;
                                        }
                                        horizAlign = Alignment.Near;
                                    }

                                    // The vertical anchor uses the Y axis segment, not the whole
                                    // graph, so each stacked segment carries its own titles.
                                    if (seriesTitle.m_enumVertAlign == AlignmentVertical.Top)
                                    {
                                        posY = segmentTop;
                                        if (outerBorder)
                                        {
                                            posY += borderWidth;
                                        }
                                        vertAlign = Alignment.Far;
                                    }
                                    else if (seriesTitle.m_enumVertAlign == AlignmentVertical.Center)
                                    {
                                        // The midpoint is assigned unless the series is a
                                        // PolygonSeries with center horizontal alignment; in that
                                        // case posY keeps the 0 it got above.
                                        if (!(series is PolygonSeries) || seriesTitle.m_enumHorizAlign != AlignmentHorizontal.Center)
                                        {
                                            // Segment midpoint. For example, top 100 and height
                                            // 200 give (100 + 100 + 200) / 2 = 200.
                                            posY = (segmentTop + segmentTop + segmentHeight) / 2f;
                                        }
                                        vertAlign = Alignment.Center;
                                    }
                                    else
                                    {
                                        // Bottom edge of the segment, moved up by the border width
                                        // for outer borders.
                                        posY = segmentTop + segmentHeight;
                                        if (outerBorder)
                                        {
                                            posY -= borderWidth;
                                        }
                                        vertAlign = Alignment.Near;
                                    }

                                    // The title's user offset is added last, after alignment and
                                    // border adjustments, in both directions.
                                    posX += seriesTitle.m_offset.m_iX;
                                    posY += seriesTitle.m_offset.m_iY;
                                    position = new RenderingDefinitions.PointFloat(posX, posY);
                                }
                            }
                            else if (series is PolygonSeries)
                            {
                                // Polygon titles take no fixed position here. The placement mode
                                // is still chosen because it decides how the locator is updated
                                // below.
                                independentPlacement = true;
                                placement = RenderTitleState.DoNotRender;
                                PolygonSeriesTitle polygonTitle = ((PolygonSeries)series).m_title;
                                // A hidden polygon title skips everything for this series,
                                // including the auto label locator.
                                if (!polygonTitle.m_bVisible)
                                {
                                    continue;
                                }

                                title = polygonTitle;
                                if (polygonTitle.m_bDraggedByUser)
                                {
                                    placement = RenderTitleState.MovedByUser;
                                }
                                else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                {
                                    if (polygonTitle.m_bAutoPlacement)
                                    {
                                        placement = polygonTitle.m_bLockAutoPosition ? RenderTitleState.AutolabelLocked : RenderTitleState.AutolabelFree;
                                    }
                                    else
                                    {
                                        placement = RenderTitleState.Location;
                                    }
                                }
                                else
                                {
                                    placement = RenderTitleState.Location;
                                }
                            }
                            else if (series is ConstantLine)
                            {
                                // A constant line places its title vertically at the line's value,
                                // not at the segment edges, so it has its own path.
                                ConstantLine constantLine = (ConstantLine)series;
                                SeriesTitle lineTitle = constantLine.m_title;
                                // Unlike the six-type path, a hidden constant line title does not
                                // add points to the locator; the series is just skipped.
                                if (!lineTitle.m_bVisible)
                                {
                                    continue;
                                }

                                // Same batch rule as above: the stack-segment limit first, then
                                // the title's margin limit, otherwise unclipped.
                                if (series.m_bLimitYToStackSegment)
                                {
                                    targetTexts = segmentTexts;
                                }
                                else if (lineTitle.m_bLimitInsideGraphMargins)
                                {
                                    targetTexts = marginTexts;
                                }
                                else
                                {
                                    targetTexts = unclippedTexts;
                                }

                                title = lineTitle;
                                // Recorded here, before the mode is chosen, so DrawRectangle gets
                                // the title's margin setting in every placement mode.
                                limitInsideMargins = lineTitle.m_bLimitInsideGraphMargins;
                                if (lineTitle.m_bDraggedByUser)
                                {
                                    placement = RenderTitleState.MovedByUser;
                                }
                                else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                {
                                    if (lineTitle.m_bAutoPlacement)
                                    {
                                        placement = lineTitle.m_bLockAutoPosition ? RenderTitleState.AutolabelLocked : RenderTitleState.AutolabelFree;
                                    }
                                    else
                                    {
                                        placement = RenderTitleState.Location;
                                    }
                                }
                                else
                                {
                                    placement = RenderTitleState.Location;
                                }

                                if (placement == RenderTitleState.Location)
                                {
                                    bool outerBorder = lineTitle.m_border.m_style == BorderType.Outer;
                                    float borderWidth = (float)lineTitle.m_border.m_dWidth;

                                    // Horizontal anchoring matches the six-type path: left/right
                                    // one pixel inside the margins with outer-border adjustment,
                                    // or the midpoint between the margins.
                                    if (lineTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
                                    {
                                        posX = m_viewXY.m_iMarginLeft + 1;
                                        if (outerBorder)
                                        {
                                            posX += borderWidth;
                                        }
                                        horizAlign = Alignment.Far;
                                    }
                                    else if (lineTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
                                    {
                                        posX = (m_viewXY.m_iMarginLeft + m_iClientSizeW - m_viewXY.m_iMarginRight) / 2;
                                        horizAlign = Alignment.Center;
                                    }
                                    else
                                    {
                                        posX = m_iClientSizeW - m_viewXY.m_iMarginRight - 1;
                                        if (outerBorder)
                                        {
                                            posX -= borderWidth;
                                        }
                                        horizAlign = Alignment.Near;
                                    }

                                    // Maps the line's value to a pixel coordinate within this axis
                                    // segment and rounds it to a whole pixel. Vertical alignment
                                    // then only shifts the anchor around that line.
                                    posY = MathRoutines.RoundToInt(constantLine.m_axisY.ValueToCoordInternal(constantLine.m_dValue, segmentTop, segmentHeight));
                                    // The anchor assignment here is the reverse of the six-type
                                    // path: Top gives Near and Bottom gives Far, with posY moved
                                    // down or up by the border width for outer borders.
                                    if (lineTitle.m_enumVertAlign == AlignmentVertical.Top)
                                    {
                                        vertAlign = Alignment.Near;
                                        if (outerBorder)
                                        {
                                            posY += borderWidth;
                                        }
                                    }
                                    else if (lineTitle.m_enumVertAlign == AlignmentVertical.Center)
                                    {
                                        vertAlign = Alignment.Center;
                                    }
                                    else
                                    {
                                        vertAlign = Alignment.Far;
                                        if (outerBorder)
                                        {
                                            posY -= borderWidth;
                                        }
                                    }

                                    // When limited to its stack segment, a title whose line lies
                                    // well outside the segment is skipped. It is not drawn and not
                                    // given to the locator.
                                    if (constantLine.m_bLimitYToStackSegment)
                                    {
                                        global::ElvaRo.RenderingDefinitions.SharedFont titleFont = title.m_font;
                                        // An empty measured rectangle means the text has not been
                                        // measured yet, so it is measured now with the title's own
                                        // font and stored on the title.
                                        if (title.m_rectTextMeasured == RenderingDefinitions.RectangleRD.Empty)
                                        {
                                            title.m_rectTextMeasured = amxcp(title.m_strTitleText, titleFont);
                                        }
                                        float halfHeight = title.m_rectTextMeasured.Height / 2f;
                                        // Tolerance of half the text height on each side. For
                                        // example, segment top 100, height 200 and half height 8
                                        // keep posY only in 92 to 308.
                                        if (posY < segmentTop - halfHeight || segmentTop + segmentHeight + halfHeight < posY)
                                        {
                                            continue;
                                        }
                                    }

                                    // Offsets are applied after the segment check, so the check
                                    // uses the position before the offset.
                                    posX += lineTitle.m_offset.m_iX;
                                    posY += lineTitle.m_offset.m_iY;
                                    position = new RenderingDefinitions.PointFloat(posX, posY);
                                }
                            }
                            else if (series is Band)
                            {
                                // Band titles, like polygon titles, are never drawn here. Only
                                // their mode and draw rectangle are computed.
                                independentPlacement = true;
                                SeriesTitle bandTitle = ((Band)series).m_title;
                                if (!bandTitle.m_bVisible)
                                {
                                    continue;
                                }

                                title = bandTitle;
                                if (bandTitle.m_bDraggedByUser)
                                {
                                    placement = RenderTitleState.MovedByUser;
                                }
                                else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                {
                                    if (bandTitle.m_bAutoPlacement)
                                    {
                                        placement = bandTitle.m_bLockAutoPosition ? RenderTitleState.AutolabelLocked : RenderTitleState.AutolabelFree;
                                    }
                                    else
                                    {
                                        placement = RenderTitleState.Location;
                                    }
                                }
                                else
                                {
                                    placement = RenderTitleState.Location;
                                }
                            }

                            // Reached only when a title was found and is visible. Any series type
                            // not handled above keeps title null and is skipped.
                            if (title != null && title.m_bVisible)
                            {
                                // When the user has dragged a title, it is removed from the
                                // locator. For point-line, line-collection and block series the
                                // series' points are added to the locator instead.
                                if (placement == RenderTitleState.MovedByUser && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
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

                                // The title is rendered at nine tenths of its configured font
                                // size. For example, a 10 pt font becomes 9 pt.
                                font = new global::ElvaRo.RenderingDefinitions.SharedFont(title.m_font, title.m_font.Size * 0.9f);
                                // The stored measurement is saved and replaced by one taken with
                                // the reduced font, because the code below reads
                                // m_rectTextMeasured. It is restored after drawing.
                                savedRect = title.m_rectTextMeasured;
                                title.m_rectTextMeasured = amxcp(title.m_strTitleText, font);

                                if (placement == RenderTitleState.MovedByUser)
                                {
                                    // A dragged title gets its position, and possibly new
                                    // alignments, from CalculateTitlePosition. The alignments are
                                    // passed by ref.
                                    position = CalculateTitlePosition(title, ref vertAlign, ref horizAlign).ToRenderingType();
                                }
                                else if (placement == RenderTitleState.AutolabelLocked)
                                {
                                    // A locked auto label converts its stored value-space point
                                    // back to pixels. X goes through the X axis via mtyav and Y
                                    // through the Y axis segment; both are truncated to whole
                                    // pixels, and the text is centred on that point.
                                    position.X = (int)series.m_axisX.mtyav(title.m_pointLockedValuePosition.X, false, null);
                                    position.Y = (int)series.m_axisY.ValueToCoordInternal(title.m_pointLockedValuePosition.Y, segmentTop, segmentHeight);
                                    horizAlign = Alignment.Center;
                                    vertAlign = Alignment.Center;
                                }

                                // The chart's alignment values are cast to the rendering layer's
                                // Alignment type. The measured rectangle is passed by ref.
                                titleText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, position, font, title.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)horizAlign, (global::ElvaRo.RenderingDefinitions.Alignment)vertAlign, title.m_dAngle, ref title.m_rectTextMeasured);
                                // The draw item's float measurement is filled with a fresh amxcp
                                // result for the reduced font. The segment-clipped batch reads
                                // this field when it draws each text.
                                titleText.m_rectFTextMeasured = amxcp(title.m_strTitleText, font);
                                // GetLabelPosition turns the draw item's anchor and alignment into
                                // the label centre. The bounds are built around that centre.
                                center = GetLabelPosition(titleText, amxcp);
                                // Rectangle of the measured text size centred on the label. For
                                // example, centre (200, 100) and size 60×20 give left 170, top 90.
                                bounds = new RenderingDefinitions.RectangleRD(center.X - title.m_rectTextMeasured.Width / 2f, center.Y - title.m_rectTextMeasured.Height / 2f, title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height);
                                // The integer copy of the bounds is stored on the title. It is
                                // used below as the rectangle handed to the auto label item.
                                title.m_rectDraw = new RenderingDefinitions.RectangleRD((int)bounds.Left, (int)bounds.Top, (int)bounds.Width, (int)bounds.Height);

                                // Background and text are drawn here only for fixed, dragged and
                                // locked titles of non-independent series. Free auto labels are
                                // left to the locator; polygon and band titles are not drawn.
                                if (!independentPlacement && placement != RenderTitleState.AutolabelFree)
                                {
                                    RenderingDefinitions.RectangleRD clip = m_rdGDI.GetClipRect();
                                    // For segment-limited series the clip is narrowed to the
                                    // segment for the background rectangle only, and the previous
                                    // clip is put back right after.
                                    if (series.m_bLimitYToStackSegment)
                                    {
                                        m_rdGDI.SetClipRect(new RenderingDefinitions.RectangleRD(clip.X, segmentTop, clip.Width, segmentHeight));
                                    }
                                    // Draws the title's fill and border around the bounds. It
                                    // takes the margin-limit flag, the inside graph rectangle, the
                                    // title angle and the border style, width and two colours.
                                    DrawRectangle(bounds, new PointFloat(0.5f, 0.5f), title.m_fill, limitInsideMargins, m_viewXY.m_drawRoundGraphRectInside, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2);
                                    // If the mouse is over this title and highlighting is enabled,
                                    // only the text colour changes. The background has already
                                    // been drawn with normal colours.
                                    if (ReferenceEquals(title, m_viewXY.m_mousedObject.Item) && title.m_mouseHighlight != Highlight.None)
                                    {
                                        titleText.m_color = GetHighlightColor(title);
                                    }
                                    if (series.m_bLimitYToStackSegment)
                                    {
                                        m_rdGDI.SetClipRect(clip);
                                    }
                                    // Shadow texts are added to the batch before the title text,
                                    // so they come before it in draw order.
                                    targetTexts.AddRange(title.m_shadow.CreateShadowTexts(titleText));
                                    targetTexts.Add(titleText);
                                }
                                else
                                {
                                    // Nulling the draw item means this title will not be
                                    // registered with the locator as a non-movable title.
                                    titleText = null;
                                }

                                // Restores the measurement saved before the reduced-font
                                // measurement, so the title keeps its original value after this
                                // pass.
                                title.m_rectTextMeasured = savedRect;

                                AutoLabelItem autoLabel = null;
                                // The auto label item is created with the integer draw rectangle
                                // computed above.
                                RenderingDefinitions.RectangleRD titleRect = new RenderingDefinitions.RectangleRD(title.m_rectDraw.Location, title.m_rectDraw.Size);
                                // The same six series kinds as the placement path carry an auto
                                // label item on their SeriesTitle. This repeats the cast chain to
                                // reach it.
                                if (series is PointLineSeriesBase || series is BarSeries || series is SeriesXY.StockSeries || series is IntensitySeriesBase || series is LineCollection || series is BlockSeriesBase)
                                {
                                    SeriesTitle ownTitle = null;
                                    if (series is PointLineSeriesBase)
                                    {
                                        ownTitle = ((PointLineSeriesBase)series).m_title;
                                    }
                                    else if (series is BarSeries)
                                    {
                                        ownTitle = ((BarSeries)series).m_title;
                                    }
                                    else if (series is SeriesXY.StockSeries)
                                    {
                                        ownTitle = ((SeriesXY.StockSeries)series).m_title;
                                    }
                                    else if (series is IntensitySeriesBase)
                                    {
                                        ownTitle = ((IntensitySeriesBase)series).m_title;
                                    }
                                    else if (series is LineCollection)
                                    {
                                        ownTitle = ((LineCollection)series).m_title;
                                    }
                                    else if (series is BlockSeriesBase)
                                    {
                                        ownTitle = ((BlockSeriesBase)series).m_title;
                                    }

                                    // An auto label item is only needed in the two auto placement
                                    // modes. Otherwise autoLabel stays null.
                                    if (placement == RenderTitleState.AutolabelFree || placement == RenderTitleState.AutolabelLocked)
                                    {
                                        // The item is created once per title and reused on later
                                        // passes. On reuse, its draw properties are refreshed from
                                        // the title's current colour, angle, reduced font, text
                                        // and owner.
                                        if (ownTitle.m_autoLabelItem == null)
                                        {
                                            ownTitle.m_autoLabelItem = new AutoLabelItem(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, ownTitle, ownTitle.m_strTitleText, default(RenderingDefinitions.PointFloat), font, ownTitle.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, ownTitle.m_dAngle, ref titleRect));
                                        }
                                        else
                                        {
                                            ownTitle.m_autoLabelItem.m_drawItem.m_color = ownTitle.m_color;
                                            ownTitle.m_autoLabelItem.m_drawItem.m_dAngle = ownTitle.m_dAngle;
                                            ownTitle.m_autoLabelItem.m_drawItem.m_font = font;
                                            ownTitle.m_autoLabelItem.m_drawItem.m_objectRelated = series;
                                            ownTitle.m_autoLabelItem.m_drawItem.m_strText = ownTitle.m_strTitleText;
                                            ownTitle.m_autoLabelItem.m_drawItem.m_titleRelated = ownTitle;
                                            // For an unlocked title, the stored value-space
                                            // location is reset to NaN and the candidate location
                                            // list is cleared. A locked title keeps both, so its
                                            // position stays where it was.
                                            if (!ownTitle.m_bLockAutoPosition)
                                            {
                                                ownTitle.m_autoLabelItem.m_locationFormAsValues = new PointDouble2D(double.NaN, double.NaN);
                                                ownTitle.m_autoLabelItem.m_aAvailableLocations = null;
                                            }
                                        }
                                        autoLabel = ownTitle.m_autoLabelItem;
                                    }
                                }
                                else if (series is ConstantLine)
                                {
                                    // Constant line titles keep their own auto label item in the
                                    // same way. Polygon and band titles get none, so autoLabel
                                    // stays null for them.
                                    SeriesTitle lineTitle = ((ConstantLine)series).m_title;
                                    if (placement == RenderTitleState.AutolabelFree || placement == RenderTitleState.AutolabelLocked)
                                    {
                                        if (lineTitle.m_autoLabelItem == null)
                                        {
                                            lineTitle.m_autoLabelItem = new AutoLabelItem(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, lineTitle, lineTitle.m_strTitleText, default(RenderingDefinitions.PointFloat), font, lineTitle.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, lineTitle.m_dAngle, ref titleRect));
                                        }
                                        else
                                        {
                                            lineTitle.m_autoLabelItem.m_drawItem.m_color = lineTitle.m_color;
                                            lineTitle.m_autoLabelItem.m_drawItem.m_dAngle = lineTitle.m_dAngle;
                                            lineTitle.m_autoLabelItem.m_drawItem.m_font = font;
                                            lineTitle.m_autoLabelItem.m_drawItem.m_objectRelated = series;
                                            lineTitle.m_autoLabelItem.m_drawItem.m_strText = lineTitle.m_strTitleText;
                                            lineTitle.m_autoLabelItem.m_drawItem.m_titleRelated = lineTitle;
                                            if (!lineTitle.m_bLockAutoPosition)
                                            {
                                                lineTitle.m_autoLabelItem.m_locationFormAsValues = new PointDouble2D(double.NaN, double.NaN);
                                                lineTitle.m_autoLabelItem.m_aAvailableLocations = null;
                                            }
                                        }
                                        autoLabel = lineTitle.m_autoLabelItem;
                                    }
                                }

                                // Free auto labels are handed to the locator as movable items.
                                // Drawn titles (fixed, dragged or locked) are registered as
                                // non-movable.
                                if (placement == RenderTitleState.AutolabelFree)
                                {
                                    if (autoLabel != null)
                                    {
                                        m_viewXY.m_autoLabelLocator.AddItem(autoLabel);
                                    }
                                }
                                else if (titleText != null)
                                {
                                    m_viewXY.m_autoLabelLocator.AddNonMovableTitle(titleText);
                                }
                            }
                        }
                        else
                        {
                            // For a hidden series the title of any of the nine known types is
                            // looked up only so it can be removed from the locator.
                            BorderedFilledTitle hiddenTitle = null;
                            if (series is PointLineSeriesBase)
                            {
                                hiddenTitle = ((PointLineSeriesBase)series).m_title;
                            }
                            else if (series is BarSeries)
                            {
                                hiddenTitle = ((BarSeries)series).m_title;
                            }
                            else if (series is SeriesXY.StockSeries)
                            {
                                hiddenTitle = ((SeriesXY.StockSeries)series).m_title;
                            }
                            else if (series is IntensitySeriesBase)
                            {
                                hiddenTitle = ((IntensitySeriesBase)series).m_title;
                            }
                            else if (series is ConstantLine)
                            {
                                hiddenTitle = ((ConstantLine)series).m_title;
                            }
                            else if (series is Band)
                            {
                                hiddenTitle = ((Band)series).m_title;
                            }
                            else if (series is PolygonSeries)
                            {
                                hiddenTitle = ((PolygonSeries)series).m_title;
                            }
                            else if (series is LineCollection)
                            {
                                hiddenTitle = ((LineCollection)series).m_title;
                            }
                            else if (series is BlockSeriesBase)
                            {
                                hiddenTitle = ((BlockSeriesBase)series).m_title;
                            }

                            // Types outside these nine leave hiddenTitle null, and the locator is
                            // left unchanged.
                            if (hiddenTitle != null)
                            {
                                m_viewXY.m_autoLabelLocator.RemoveTitle(hiddenTitle);
                            }
                        }
                    }
                }
            }

            // Draw order is unclipped batch first, then segment-clipped, then margin-clipped, so
            // later batches are drawn over earlier ones.
            if (unclippedTexts.Count > 0)
            {
                m_rdGDI.DrawTexts(unclippedTexts);
            }

            if (segmentTexts.Count > 0)
            {
                // The clip in effect before the segment texts is saved and restored after the
                // loop, because each text below sets its own clip.
                RenderingDefinitions.RectangleRD savedClip = m_rdGDI.GetClipRect();
                foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem text in segmentTexts)
                {
                    // Texts whose related object is not an XY series are skipped in this batch.
                    SeriesBaseXY owner = text.m_objectRelated as SeriesBaseXY;
                    if (owner != null)
                    {
                        // The default band is the graph area between the top and bottom margins.
                        // It is replaced by the owner's Y axis segment whenever the series has a Y
                        // axis.
                        float top = m_viewXY.m_iMarginTop;
                        float height = m_iClientSizeH - top - m_viewXY.m_iMarginBottom;
                        if (owner.m_axisY != null)
                        {
                            owner.m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
                        }
                        // The clip uses the inside graph rectangle horizontally and the segment
                        // band vertically. For example, a segment with top 120 and height 150
                        // clips the text to Y from 120 to 270.
                        m_rdGDI.SetClipRect(new RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.X, top, m_viewXY.m_drawRoundGraphRectInside.Width, height));
                        // Each text is drawn on its own rather than as a batch, because every text
                        // can need a different clip.
                        m_rdGDI.DrawText(text.m_strText, text.m_pnLocation, text.m_pnAnchor, text.m_font, text.m_color, text.m_dAngle, ref text.m_rectFTextMeasured);
                    }
                }
                m_rdGDI.SetClipRect(savedClip);
            }

            if (marginTexts.Count > 0)
            {
                RenderingDefinitions.RectangleRD savedClip = m_rdGDI.GetClipRect();
                // Margin-limited texts are drawn as one batch inside the view's
                // m_drawRoundGraphRect, and then the previous clip is restored.
                m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRect);
                m_rdGDI.DrawTexts(marginTexts);
                m_rdGDI.SetClipRect(savedClip);
            }
        }
    }
}
