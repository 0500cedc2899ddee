/*
 * Draws the titles of the XY chart's series and registers them with the automatic label locator,
 * one Y axis at a time. Each visible series with a visible title gets a placement mode: Moved,
 * Auto, AutoLocked or Aligned. Aligned titles get a position computed from the margins and the
 * axis segment, and AutoLocked titles from their stored data coordinates. Titles that are drawn
 * here are sorted into three lists: free, limited to the graph margins, or limited to their stack
 * segment. Each list is then drawn under its own clip, and its glyph lists are disposed unless
 * they were kept in nvjjn. Auto titles are not drawn here; their TitlePlacementMemory is handed to
 * the locator instead.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using RD = ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Runs once per pass over every Y axis and every series of that axis. It empties nvjjn
        /// first, so the glyph lists kept there only live until the next call.
        /// </summary>
        private void DrawSeriesTitlesXY()
        {
            // These locals are declared outside the loops, so position and both alignments carry
            // over from one series to the next. Only the branches that set them give a fresh
            // value.
            float titleX, titleY;
            Alignment verticalAlignment = Alignment.Center;
            Alignment horizontalAlignment = Alignment.Center;
            RD.PointFloat position = new RD.PointFloat(0f, 0f);
            // The three drawing groups, filled through targetList. targetList also carries over
            // between series, but only non-area titles are added to it, and every non-area branch
            // sets it before use.
            var freeTitles = new List<GlyphList>();
            var graphTitles = new List<GlyphList>();
            var segmentTitles = new List<GlyphList>();
            List<GlyphList> targetList = freeTitles;
            // Glyph lists that are handed on to nvjjn are recorded here so that
            // DisposeUnkeptAndClear skips them at the end.
            var keptGlyphs = new HashSet<GlyphList>();
            // Disposes and clears the glyph lists kept by the previous call before this pass adds
            // new ones at the bottom of the loop.
            m_viewXY.nvjjn.DisposeAllAndClear();
            if (m_viewXY.m_listYAxes != null)
            {
                foreach (var axisY in m_viewXY.m_listYAxes)
                {
                    IList<SeriesBaseXY> seriesOfAxis = m_viewXY.GetSeriesOfAxisY(axisY);
                    // One segment top and height per Y axis, shared by every series of that axis.
                    // Aligned titles are placed against it, and stack-limited titles are clipped
                    // to it.
                    axisY.GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);
                    foreach (SeriesBaseXY series in seriesOfAxis)
                    {
                        BorderedFilledTitle title = null;
                        bool limitInside = true;
                        if (series.m_bVisible)
                        {
                            // Calls ysrit on the view whenever fofpu reports false for this
                            // series.
                            if (!series.fofpu(m_viewXY))
                                series.ysrit(m_viewXY);
                            // Series with a negative X or Y axis index are skipped entirely. A
                            // non-negative index that fails rovpr or rovps throws a ChartException
                            // naming the offending field.
                            if (series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
                            {
                                if (!m_viewXY.rovpr(series))
                                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "m_iAssignXAxisIndex", false);
                                if (!m_viewXY.rovps(series))
                                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "m_iAssignYAxisIndex", false);
                                // areaTitle marks Polygon and Band titles. These are never drawn
                                // or stored in nvjjn here, and their bounds are not written back
                                // to nvjub and nvjue.
                                bool areaTitle = false;
                                TitlePlacementMode placement = TitlePlacementMode.None;
                                GlyphList glyphs;
                                // Handles the six series kinds that carry a SeriesTitle. The
                                // switch's null arm is unreachable after this type test.
                                if (series is PointLineSeriesBase or BarSeries or StockSeries or IntensitySeriesBase or LineCollection or BlockSeriesBase)
                                {
                                    SeriesTitle seriesTitle = series switch
                                    {
                                        PointLineSeriesBase pointLine => pointLine.m_title,
                                        BarSeries bar => bar.m_title,
                                        StockSeries stock => stock.m_title,
                                        IntensitySeriesBase intensity => intensity.m_title,
                                        LineCollection lines => lines.m_title,
                                        BlockSeriesBase blocks => blocks.m_title,
                                        _ => null
                                    };
                                    // A stack-segment limit on the series wins over the title's
                                    // own graph-margin limit when the drawing group is chosen.
                                    if (series.m_bLimitYToStackSegment)
                                        targetList = segmentTitles;
                                    else if (seriesTitle.m_bLimitInsideGraphMargins)
                                        targetList = graphTitles;
                                    else
                                        targetList = freeTitles;
                                    // An invisible title is skipped. If auto placement is enabled,
                                    // point-line, line-collection and block series are still
                                    // passed to the locator; bar, stock and intensity series are
                                    // not.
                                    if (!seriesTitle.m_bVisible)
                                    {
                                        if (!m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                            continue;
                                        if (series is PointLineSeriesBase)
                                            m_viewXY.m_autoLabelLocator.ontgf(series as PointLineSeriesBase);
                                        else if (series is LineCollection)
                                            m_viewXY.m_autoLabelLocator.ontgg(series as LineCollection);
                                        else if (series is BlockSeriesBase)
                                            m_viewXY.m_autoLabelLocator.ontgh(series as BlockSeriesBase);
                                        continue;
                                    }
                                    title = seriesTitle;
                                    limitInside = seriesTitle.m_bLimitInsideGraphMargins;
                                    // The placement is decided as follows. nvjfy gives Moved no
                                    // matter what. Otherwise, with auto placement enabled,
                                    // m_bAutoPlacement gives Auto, or AutoLocked when
                                    // m_bLockAutoPosition is set. Every other case is Aligned.
                                    if (seriesTitle.nvjfy)
                                        placement = TitlePlacementMode.Moved;
                                    else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (seriesTitle.m_bAutoPlacement)
                                            placement = seriesTitle.m_bLockAutoPosition ? TitlePlacementMode.AutoLocked : TitlePlacementMode.Auto;
                                        else
                                            placement = TitlePlacementMode.Aligned;
                                    }
                                    else
                                        placement = TitlePlacementMode.Aligned;
                                    // Only Aligned titles get a computed position here. Moved and
                                    // AutoLocked positions are set later, and Auto titles are not
                                    // positioned in this method.
                                    if (placement == TitlePlacementMode.Aligned)
                                    {
                                        // An Outer border widens the title, so its width is added
                                        // inward from the edge it is aligned to. This keeps the
                                        // border inside the margin.
                                        bool borderOutside = seriesTitle.m_border.m_style == BorderType.Outer;
                                        float borderWidth = (float)seriesTitle.m_border.m_dWidth;
                                        limitInside = seriesTitle.m_bLimitInsideGraphMargins;
                                        titleX = 0f;
                                        titleY = 0f;
                                        if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
                                        {
                                            // Left alignment anchors one pixel inside the left
                                            // margin, with Far alignment. For example, a 50 px
                                            // margin plus a 2 px outer border gives x = 53.
                                            titleX = m_viewXY.m_iMarginLeft + 1;
                                            if (borderOutside)
                                                titleX += borderWidth;
                                            horizontalAlignment = Alignment.Far;
                                        }
                                        else if (seriesTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
                                        {
                                            // Centre alignment takes the midpoint between the left
                                            // margin and the right edge less the right margin. For
                                            // example, with margin left 50, oapci 650 and margin
                                            // right 30, (50 + 650 - 30) / 2 = 335.
                                            titleX = (m_viewXY.m_iMarginLeft + oapci - m_viewXY.m_iMarginRight) / 2;
                                            horizontalAlignment = Alignment.Center;
                                        }
                                        else
                                        {
                                            // Right alignment anchors one pixel inside the right
                                            // margin, with Near alignment, and subtracts an outer
                                            // border width.
                                            titleX = oapci - m_viewXY.m_iMarginRight - 1;
                                            if (borderOutside)
                                                titleX -= borderWidth;
                                            horizontalAlignment = Alignment.Near;
                                        }
                                        // Top aligns to the top of this axis's segment with Far.
                                        // In the constant-line branch below, Top pairs with Near
                                        // instead.
                                        if (seriesTitle.m_enumVertAlign == AlignmentVertical.Top)
                                        {
                                            titleY = segmentTop;
                                            if (borderOutside)
                                                titleY += borderWidth;
                                            verticalAlignment = Alignment.Far;
                                        }
                                        else if (seriesTitle.m_enumVertAlign == AlignmentVertical.Center)
                                        {
                                            // For a PolygonSeries with centred horizontal
                                            // alignment, titleY keeps the 0 set above. Otherwise
                                            // it is the middle of the segment: top 100 and height
                                            // 200 give (100 + 100 + 200) / 2 = 200.
                                            if (!(series is PolygonSeries) || seriesTitle.m_enumHorizAlign != AlignmentHorizontal.Center)
                                                titleY = (segmentTop + segmentTop + segmentHeight) / 2f;
                                            verticalAlignment = Alignment.Center;
                                        }
                                        else
                                        {
                                            // Bottom alignment uses the lower edge of the segment,
                                            // minus an outer border width.
                                            titleY = segmentTop + segmentHeight;
                                            if (borderOutside)
                                                titleY -= borderWidth;
                                            verticalAlignment = Alignment.Near;
                                        }
                                        // The user offset is applied last, after the border and
                                        // alignment adjustments.
                                        titleX += seriesTitle.m_offset.m_iX;
                                        titleY += seriesTitle.m_offset.m_iY;
                                        position = new RD.PointFloat(titleX, titleY);
                                    }
                                }
                                else if (series is PolygonSeries polygonSeries)
                                {
                                    // Polygon titles take the same placement decision, but no
                                    // aligned position is computed and no drawing group is chosen,
                                    // because area titles are not drawn here.
                                    areaTitle = true;
                                    placement = TitlePlacementMode.None;
                                    PolygonSeriesTitle polygonTitle = polygonSeries.m_title;
                                    if (!polygonTitle.m_bVisible)
                                        continue;
                                    title = polygonTitle;
                                    if (polygonTitle.nvjfy)
                                        placement = TitlePlacementMode.Moved;
                                    else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (polygonTitle.m_bAutoPlacement)
                                            placement = polygonTitle.m_bLockAutoPosition ? TitlePlacementMode.AutoLocked : TitlePlacementMode.Auto;
                                        else
                                            placement = TitlePlacementMode.Aligned;
                                    }
                                    else
                                        placement = TitlePlacementMode.Aligned;
                                }
                                else if (series is ConstantLine constantLine)
                                {
                                    // Constant-line titles are placed horizontally like the other
                                    // series. Vertically, they follow the line's value instead of
                                    // the segment edges.
                                    SeriesTitle lineTitle = constantLine.m_title;
                                    if (!lineTitle.m_bVisible)
                                        continue;
                                    if (series.m_bLimitYToStackSegment)
                                        targetList = segmentTitles;
                                    else if (lineTitle.m_bLimitInsideGraphMargins)
                                        targetList = graphTitles;
                                    else
                                        targetList = freeTitles;
                                    title = lineTitle;
                                    limitInside = lineTitle.m_bLimitInsideGraphMargins;
                                    if (lineTitle.nvjfy)
                                        placement = TitlePlacementMode.Moved;
                                    else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (lineTitle.m_bAutoPlacement)
                                            placement = lineTitle.m_bLockAutoPosition ? TitlePlacementMode.AutoLocked : TitlePlacementMode.Auto;
                                        else
                                            placement = TitlePlacementMode.Aligned;
                                    }
                                    else
                                        placement = TitlePlacementMode.Aligned;
                                    if (placement == TitlePlacementMode.Aligned)
                                    {
                                        if (lineTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
                                        {
                                            titleX = m_viewXY.m_iMarginLeft + 1;
                                            if (lineTitle.m_border.m_style == BorderType.Outer)
                                                titleX += (float)lineTitle.m_border.m_dWidth;
                                            horizontalAlignment = Alignment.Far;
                                        }
                                        else if (lineTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
                                        {
                                            titleX = (m_viewXY.m_iMarginLeft + oapci - m_viewXY.m_iMarginRight) / 2;
                                            horizontalAlignment = Alignment.Center;
                                        }
                                        else
                                        {
                                            titleX = oapci - m_viewXY.m_iMarginRight - 1;
                                            if (lineTitle.m_border.m_style == BorderType.Outer)
                                                titleX -= (float)lineTitle.m_border.m_dWidth;
                                            horizontalAlignment = Alignment.Near;
                                        }
                                        // Maps the line's m_dValue through the series' nvjga
                                        // within the segment top and height, then rounds the
                                        // result to a whole pixel. Vertical alignment only picks
                                        // the anchor side and nudges by an outer border width.
                                        titleY = MathRoutines.RoundToInt(constantLine.nvjga.umqea(constantLine.m_dValue, segmentTop, segmentHeight));
                                        if (lineTitle.m_enumVertAlign == AlignmentVertical.Top)
                                        {
                                            verticalAlignment = Alignment.Near;
                                            if (lineTitle.m_border.m_style == BorderType.Outer)
                                                titleY += (float)lineTitle.m_border.m_dWidth;
                                        }
                                        else if (lineTitle.m_enumVertAlign == AlignmentVertical.Center)
                                            verticalAlignment = Alignment.Center;
                                        else
                                        {
                                            verticalAlignment = Alignment.Far;
                                            if (lineTitle.m_border.m_style == BorderType.Outer)
                                                titleY -= (float)lineTitle.m_border.m_dWidth;
                                        }
                                        // A stack-limited line whose title y lies more than half
                                        // the text height outside the segment is skipped. For
                                        // example, top 100, height 200 and text height 20 skip y <
                                        // 90 or y > 310.
                                        if (constantLine.m_bLimitYToStackSegment)
                                        {
                                            TextTypographicAttributes lineTypography = title.nvjet;
                                            // The text rectangle nvjtv is measured through the
                                            // oapfv delegate only when it is still Empty, so a
                                            // measured size is reused on later passes.
                                            if (title.nvjtv == RD.RectangleRD.Empty)
                                                title.nvjtv = oapfv.Invoke(title.m_strTitleText, lineTypography);
                                            float halfHeight = title.nvjtv.Height / 2f;
                                            if (titleY < segmentTop - halfHeight || segmentTop + segmentHeight + halfHeight < titleY)
                                                continue;
                                        }
                                        titleX += lineTitle.m_offset.m_iX;
                                        titleY += lineTitle.m_offset.m_iY;
                                        position = new RD.PointFloat(titleX, titleY);
                                    }
                                }
                                else if (series is Band band)
                                {
                                    // Band titles, like polygon titles, are area titles: they get
                                    // a placement mode but no position or drawing group.
                                    areaTitle = true;
                                    SeriesTitle bandTitle = band.m_title;
                                    if (!bandTitle.m_bVisible)
                                        continue;
                                    title = bandTitle;
                                    if (bandTitle.nvjfy)
                                        placement = TitlePlacementMode.Moved;
                                    else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (bandTitle.m_bAutoPlacement)
                                            placement = bandTitle.m_bLockAutoPosition ? TitlePlacementMode.AutoLocked : TitlePlacementMode.Auto;
                                        else
                                            placement = TitlePlacementMode.Aligned;
                                    }
                                    else
                                        placement = TitlePlacementMode.Aligned;
                                }
                                // Shared path for every title that passed the branches above. The
                                // m_bVisible check repeats for safety, as each branch already
                                // skipped invisible titles.
                                if (title != null && title.m_bVisible)
                                {
                                    // A Moved title, with auto placement on, is passed to the
                                    // locator's onthw. Its series is then passed on by kind, the
                                    // same way as for invisible titles.
                                    if (placement == TitlePlacementMode.Moved && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        m_viewXY.m_autoLabelLocator.onthw(title);
                                        if (series is PointLineSeriesBase)
                                            m_viewXY.m_autoLabelLocator.ontgf(series as PointLineSeriesBase);
                                        else if (series is LineCollection)
                                            m_viewXY.m_autoLabelLocator.ontgg(series as LineCollection);
                                        else if (series is BlockSeriesBase)
                                            m_viewXY.m_autoLabelLocator.ontgh(series as BlockSeriesBase);
                                    }
                                    TextTypographicAttributes typography = title.nvjet;
                                    if (title.nvjtv == RD.RectangleRD.Empty)
                                        title.nvjtv = oapfv.Invoke(title.m_strTitleText, typography);
                                    // A non-empty nvjue is copied into nvjub before drawing. nvjue
                                    // is set from the new bounds further down for non-area titles.
                                    if (title.nvjue != RD.RectangleRD.Empty)
                                        title.nvjub = title.nvjue;
                                    // For a Moved title, qbufi returns the position and may change
                                    // both alignments through ref.
                                    if (placement == TitlePlacementMode.Moved)
                                        position = qbufi(title, ref verticalAlignment, ref horizontalAlignment);
                                    else if (placement == TitlePlacementMode.AutoLocked)
                                    {
                                        // AutoLocked recomputes the point from the title's stored
                                        // data coordinates in nvjtu. The X value goes through
                                        // nvjfz, and the Y value through nvjga within the segment.
                                        // Both are truncated to whole pixels and centred.
                                        position.X = (int)series.nvjfz.ctlmj(title.nvjtu.fhpjt, false, null);
                                        position.Y = (int)series.nvjga.umqea(title.nvjtu.fhpju, segmentTop, segmentHeight);
                                        horizontalAlignment = Alignment.Center;
                                        verticalAlignment = Alignment.Center;
                                    }
                                    // nvjtv is passed by ref, so the GlyphList constructor can
                                    // update the stored text rectangle.
                                    glyphs = new GlyphList(series, title, title.m_strTitleText, new RD.PointFloat(position.X, position.Y), typography, title.nvjes,
                                        (GlyphAlignment)horizontalAlignment, (GlyphAlignment)verticalAlignment, title.m_dAngle, ref title.nvjtv);
                                    RD.PointFloat center = qbtxw(glyphs, oapfv);
                                    // The bounds are a rectangle of nvjtv's size, centred on the
                                    // point qbtxw returns for the glyph list.
                                    var bounds = new RD.RectangleRD(center.X - title.nvjtv.Width / 2f, center.Y - title.nvjtv.Height / 2f, title.nvjtv.Width, title.nvjtv.Height);
                                    if (!areaTitle)
                                    {
                                        // Non-area titles keep these bounds, truncated to whole
                                        // pixels, in both nvjub and nvjue. The next pass copies
                                        // nvjue back at the nvjue check above.
                                        title.nvjub = new RD.RectangleRD((int)bounds.Left, (int)bounds.Top, (int)bounds.Width, (int)bounds.Height);
                                        title.nvjue = title.nvjub;
                                    }
                                    // Only non-area titles that are not Auto are drawn. Every
                                    // other glyph list is dropped here, so nothing is added to
                                    // nvjjn for it.
                                    if (!areaTitle && placement != TitlePlacementMode.Auto)
                                    {
                                        m_rd.mcrjw();
                                        // The clip for a stack-limited title spans the graph width
                                        // from nvjlz and only this axis's segment vertically. Its
                                        // limit flag is forced to true.
                                        var segmentClip = new RD.RectangleRD(m_viewXY.nvjlz.X, segmentTop, m_viewXY.nvjlz.Width, segmentHeight);
                                        if (series.m_bLimitYToStackSegment)
                                            qbuej(bounds, new RD.PointFloat(0.5f, 0.5f), title.m_fill, true, segmentClip, title.m_dAngle, title.m_border.m_style,
                                                (float)title.m_border.m_dWidth, title.m_border.nvjel, title.m_border.nvjem, false);
                                        else
                                            qbuej(bounds, new RD.PointFloat(0.5f, 0.5f), title.m_fill, limitInside, m_viewXY.nvjlz, title.m_dAngle, title.m_border.m_style,
                                                (float)title.m_border.m_dWidth, title.m_border.nvjel, title.m_border.nvjem, false);
                                        // A title that equals nvjjj.njfqu and has a mouse
                                        // highlight style gets its glyph list's fppvs replaced by
                                        // the result of qbuen.
                                        if (ReferenceEquals(title, m_viewXY.nvjjj.njfqu) && title.m_mouseHighlight != EnumMouseStyle.None)
                                            glyphs.fppvs = qbuen(title);
                                        // The shadow glyph lists from ufraw go into the same group
                                        // just ahead of the title's own list.
                                        targetList.AddRange(title.m_shadow.ufraw(glyphs));
                                        targetList.Add(glyphs);
                                    }
                                    else
                                        glyphs = null;
                                    // memory stays null unless the title is Auto or AutoLocked on
                                    // a SeriesTitle-based series. Area titles never get one.
                                    TitlePlacementMemory memory = null;
                                    // The placement memory is built from nvjub, which holds this
                                    // pass's bounds for non-area titles.
                                    var memoryBounds = new RD.RectangleRD(title.nvjub.X, title.nvjub.Y, title.nvjub.Width, title.nvjub.Height);
                                    if (series is PointLineSeriesBase or BarSeries or StockSeries or IntensitySeriesBase or LineCollection or BlockSeriesBase)
                                    {
                                        SeriesTitle ownTitle = series switch
                                        {
                                            PointLineSeriesBase pointLine => pointLine.m_title,
                                            BarSeries bar => bar.m_title,
                                            StockSeries stock => stock.m_title,
                                            IntensitySeriesBase intensity => intensity.m_title,
                                            LineCollection lines => lines.m_title,
                                            BlockSeriesBase blocks => blocks.m_title,
                                            _ => null
                                        };
                                        // The first Auto or AutoLocked pass creates the
                                        // TitlePlacementMemory. Later passes refresh its glyph
                                        // list fields from the title's current text, angle,
                                        // typography and owner.
                                        if (placement == TitlePlacementMode.Auto || placement == TitlePlacementMode.AutoLocked)
                                        {
                                            if (ownTitle.nvjty == null)
                                                ownTitle.nvjty = new TitlePlacementMemory(new GlyphList(series, ownTitle, ownTitle.m_strTitleText, default(RD.PointFloat), typography,
                                                    ownTitle.nvjes, GlyphAlignment.Undefined, GlyphAlignment.Undefined, ownTitle.m_dAngle, ref memoryBounds));
                                            else
                                            {
                                                ownTitle.nvjty.fuaqs.fppvs = ownTitle.nvjes;
                                                ownTitle.nvjty.fuaqs.fppvv = ownTitle.m_dAngle;
                                                ownTitle.nvjty.fuaqs.fppvr = typography;
                                                ownTitle.nvjty.fuaqs.fppvx = series;
                                                ownTitle.nvjty.fuaqs.fppvp = ownTitle.m_strTitleText;
                                                ownTitle.nvjty.fuaqs.fppvy = ownTitle;
                                                // An unlocked title has its stored point reset to
                                                // NaN and fuaqx cleared on every pass. A locked
                                                // title keeps both.
                                                if (!ownTitle.m_bLockAutoPosition)
                                                {
                                                    ownTitle.nvjty.fuaqv = new PointDouble2D(double.NaN, double.NaN);
                                                    ownTitle.nvjty.fuaqx = null;
                                                }
                                            }
                                            memory = ownTitle.nvjty;
                                        }
                                    }
                                    else if (series is ConstantLine lineSeries)
                                    {
                                        SeriesTitle lineSeriesTitle = lineSeries.m_title;
                                        // Same memory handling for a constant line's title, since
                                        // ConstantLine is not one of the six kinds above.
                                        if (placement == TitlePlacementMode.Auto || placement == TitlePlacementMode.AutoLocked)
                                        {
                                            if (lineSeriesTitle.nvjty == null)
                                                lineSeriesTitle.nvjty = new TitlePlacementMemory(new GlyphList(series, lineSeriesTitle, lineSeriesTitle.m_strTitleText, default(RD.PointFloat), typography,
                                                    lineSeriesTitle.nvjes, GlyphAlignment.Undefined, GlyphAlignment.Undefined, lineSeriesTitle.m_dAngle, ref memoryBounds));
                                            else
                                            {
                                                lineSeriesTitle.nvjty.fuaqs.fppvs = lineSeriesTitle.nvjes;
                                                lineSeriesTitle.nvjty.fuaqs.fppvv = lineSeriesTitle.m_dAngle;
                                                lineSeriesTitle.nvjty.fuaqs.fppvr = typography;
                                                lineSeriesTitle.nvjty.fuaqs.fppvx = series;
                                                lineSeriesTitle.nvjty.fuaqs.fppvp = lineSeriesTitle.m_strTitleText;
                                                lineSeriesTitle.nvjty.fuaqs.fppvy = lineSeriesTitle;
                                                if (!lineSeriesTitle.m_bLockAutoPosition)
                                                {
                                                    lineSeriesTitle.nvjty.fuaqv = new PointDouble2D(double.NaN, double.NaN);
                                                    lineSeriesTitle.nvjty.fuaqx = null;
                                                }
                                            }
                                            memory = lineSeriesTitle.nvjty;
                                        }
                                    }
                                    // Auto titles reach the locator only as memory through ontgc.
                                    // Titles drawn here are passed as glyph lists through ontgd,
                                    // stored in nvjjn, and marked as kept.
                                    if (placement == TitlePlacementMode.Auto)
                                    {
                                        if (memory != null)
                                            m_viewXY.m_autoLabelLocator.ontgc(memory);
                                    }
                                    else if (glyphs != null)
                                    {
                                        m_viewXY.m_autoLabelLocator.ontgd(glyphs);
                                        m_viewXY.nvjjn.Add(glyphs);
                                        keptGlyphs.Add(glyphs);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A hidden series still hands its title to onthw, so the locator hears
                            // of titles whose series is not visible.
                            BorderedFilledTitle hiddenTitle = series switch
                            {
                                PointLineSeriesBase pointLine => pointLine.m_title,
                                BarSeries bar => bar.m_title,
                                StockSeries stock => stock.m_title,
                                IntensitySeriesBase intensity => intensity.m_title,
                                ConstantLine line => line.m_title,
                                Band bandSeries => bandSeries.m_title,
                                PolygonSeries polygon => polygon.m_title,
                                LineCollection lines => lines.m_title,
                                BlockSeriesBase blocks => blocks.m_title,
                                _ => null
                            };
                            if (hiddenTitle != null)
                                m_viewXY.m_autoLabelLocator.onthw(hiddenTitle);
                        }
                    }
                }
            }
            // Free titles are drawn first and unclipped, then stacked titles each within their own
            // segment, then graph titles within the graph area. Each group is disposed after it is
            // drawn, except the glyphs kept in nvjjn.
            if (freeTitles.Count > 0)
            {
                // Free titles are drawn as one batch with no clip change.
                m_rd.mcriv(freeTitles, false);
                DisposeUnkeptAndClear(freeTitles, keptGlyphs);
            }
            if (segmentTitles.Count > 0)
            {
                // The region returned by mcrjw is handed back to mcroc once all segment titles are
                // drawn. This restores the state that the per-title mcroc calls changed.
                RD.RectangleRD savedClip = m_rd.mcrjw();
                foreach (GlyphList glyph in segmentTitles)
                {
                    // The owner series is read from the glyph list's fppvy as a SeriesTitle. Glyph
                    // lists whose owner is not a SeriesBaseXY are not drawn, but are still
                    // disposed below.
                    if ((glyph.fppvy as SeriesTitle).nvjep is SeriesBaseXY ownerSeries)
                    {
                        // The default region spans from the top margin down to oapch less the
                        // bottom margin. For example, top 20, oapch 500 and bottom 40 give a
                        // height of 440. It is replaced by the owner's axis segment when nvjga is
                        // set.
                        float top = m_viewXY.m_iMarginTop;
                        float height = oapch - top - m_viewXY.m_iMarginBottom;
                        if (ownerSeries.nvjga != null)
                            ownerSeries.nvjga.GetGraphSegmentTopAndHeight(out top, out height);
                        m_rd.mcroc(new RD.RectangleRD(m_viewXY.nvjlz.X, top, m_viewXY.nvjlz.Width, height));
                        m_rd.mcriu(glyph);
                    }
                }
                m_rd.mcroc(savedClip);
                DisposeUnkeptAndClear(segmentTitles, keptGlyphs);
            }
            if (graphTitles.Count > 0)
            {
                // Graph titles are drawn in one batch inside nvjlz, and the region saved before is
                // restored afterwards.
                RD.RectangleRD savedClip = m_rd.mcrjw();
                m_rd.mcroc(m_viewXY.nvjlz);
                m_rd.mcriv(graphTitles, false);
                m_rd.mcroc(savedClip);
                DisposeUnkeptAndClear(graphTitles, keptGlyphs);
            }
        }

        /// <summary>
        /// Disposes every non-null item that is not in kept, then clears the list. Kept items stay
        /// alive in nvjjn until the next call empties it.
        /// </summary>
        private static void DisposeUnkeptAndClear(List<GlyphList> list, HashSet<GlyphList> kept)
        {
            foreach (GlyphList item in list)
            {
                if (item != null && !kept.Contains(item))
                    ((IDisposable)item).Dispose();
            }
            list.Clear();
        }
    }
}
