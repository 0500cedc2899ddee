/*
 * Draws the polygon series and line collections of the XY view that are assigned to one X axis,
 * and runs a pending map step. DrawPolygonSeries filters each polygon series by axis assignment,
 * draw phase, visibility and emptiness. It clips drawing to the series rectangle, recomputes point
 * data when needed, then fills and outlines the geometry for the render mode. Last, it builds a
 * title item that goes either to the auto label locator or to the m_viewXY.mtxxd list.
 * DrawPolygonSeriesTitle later draws such an item with its background, shadow copies and highlight
 * color, and DrawLineCollections strokes one geometry per visible collection. All methods share
 * the renderer m_rd, whose clip and antialias settings they change as they go.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LanneRen : global::System.Windows.Controls.ContentControl, global::System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, global::System.IDisposable
    {
        #region PolygonSeries axis methods

        /// <summary>
        /// Draw polygon series assigned to an axis X.
        /// </summary>
        void DrawPolygonSeries(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, global::jjkrn drawPhase, double minX, double maxX, int renderMode, ElvaRo.RenderingDefinitions.RectangleRD graphRect, bool partialUpdate)
        {
            // In the mtteg phase the title item list m_viewXY.mtxxd is emptied before any series
            // adds to it; the other phase appends to whatever that pass left there.
            if (drawPhase == global::jjkrn.mtteg)
                m_viewXY.mtxxd.Clear();

            // A null list counts as zero series, so the method returns before touching the clip or
            // antialias state of m_rd.
            var enumSeriesCount = m_viewXY.m_listPolygonSeries?.Count ?? 0;
            if (enumSeriesCount < 1)
                return;

            // The clip starts at the whole graph rectangle; the value read from mttem is handed
            // back to mtten after the loop.
            m_rd.mttdv(graphRect);
            var oldAntiAlias = m_rd.mttem();
            // Each series starts from this rectangle and may narrow it to its own Y axis segment.
            var baseRect = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.X, graphRect.Y, graphRect.Width, graphRect.Height);

            // Without an axis layout the Y axes count as Layered, and then no series is limited to
            // a stack segment.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

            m_rd.mtter<global::jjkly>(global::jjklw.mtsca, global::jjkly.mtrbe);
            // With m_bApplyZIndex the series are drawn in ascending mtweb order, so higher values
            // are drawn over lower ones; OrderBy is stable, so equal keys keep list order.
            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries enumSeries in
                     m_viewXY.m_bApplyZIndex ? m_viewXY.m_listPolygonSeries.OrderBy(ct => ct.mtweb) : (IEnumerable<ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries>)m_viewXY.m_listPolygonSeries)
            {
                // Seek series with valid assign x and y-axis indexes.
                if (enumSeries.mtrbu == 0 || enumSeries.m_iAssignXAxisIndex < 0 || enumSeries.m_iAssignYAxisIndex < 0)
                    continue;

                // If muant reports false for this view, muegn is called with it before the axis
                // assignments are checked.
                if (!enumSeries.muant(m_viewXY))
                    enumSeries.muegn(m_viewXY);

                // Check assigns.
                if (!m_viewXY.mtybr(enumSeries))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(83965), false);
                // A series that passed the index tests but fails either assignment check stops the
                // whole draw with a ChartException instead of being skipped.
                if (!m_viewXY.mtybs(enumSeries))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(83513), false);

                // Check series validness.
                if (enumSeries.mtwmv == null || enumSeries.mtwmw == null)
                    continue;

                // Each series is drawn in one phase only: those with m_bBehind in the mtteg phase,
                // all others in any other phase.
                if (drawPhase == global::jjkrn.mtteg)
                {
                    if (!enumSeries.m_bBehind)
                        continue;
                }
                else
                {
                    if (enumSeries.m_bBehind)
                        continue;
                }

                // Check visibility.
                if (!enumSeries.m_bVisible)
                {
                    // A hidden series still hands its title to the locator's mtxqz, as series
                    // without a polygon or a visible title do further down.
                    m_viewXY.m_autoLabelLocator.mtxqz(enumSeries.m_title);
                    continue;
                }

                // Check will be empty.
                bool willBeEmpty = false;
                // muaob may set willBeEmpty. Because the X axis test comes after the visibility
                // test, a hidden series on another X axis still reaches mtxqz in each call for
                // every axis.
                enumSeries.muaob(ref willBeEmpty);
                if (enumSeries.mtwmv != axisX || willBeEmpty)
                    continue;

                ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = enumSeries.mtwmw;
                var seriesRect = baseRect;
                float segmentTop, segmentHeight;
                // The segment is read for every series because the point update, clip geometry and
                // title clamping use it even when the rectangle is not narrowed.
                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                // Example: with baseRect at Y 0 and height 400 and a segment top 200 and height
                // 100, seriesRect becomes (Left, 200, Width, 100) before mtsnm adjusts it against
                // baseRect.
                if (enumSeries.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                {
                    seriesRect = new ElvaRo.RenderingDefinitions.RectangleRD(baseRect.Left, segmentTop, baseRect.Width, segmentHeight);
                    seriesRect.mtsnm(baseRect);
                }

                // Clip and antialias are set per series, so each series uses its own m_bAntialias.
                m_rd.mttdv(seriesRect);
                m_rd.mtten(enumSeries.m_bAntialias);

                // Determine highlight fill color before rendering.
                bool blinkHighlight = false;
                // A highlight needs mtuqx; without it the series counts as not highlighted here.
                // Blink uses the mtuqm color, counts up mtuqz and forces a point update, and other
                // modes use the series' mtzyb color.
                if (enumSeries.IsHighlighted() && mtuqx != null)
                {
                    if (enumSeries.m_mouseHighlight == Highlight.Blink)
                    {
                        enumSeries.mtups = true;
                        mtuqx.mtsnw = mtuqm;
                        mtuqz++;
                        blinkHighlight = true;
                    }
                    else
                    {
                        enumSeries.mtups = true;
                        mtuqx.mtsnw = enumSeries.mtzyb;
                    }
                }
                else
                {
                    enumSeries.mtups = false;
                }

                // Set point auto scaling.
                bool updatePoints = blinkHighlight || enumSeries.mtwly || enumSeries.mtwmv.m_enumScrollMode != ScrollMode.None ||
                    (renderMode == 0 && enumSeries.muamf.Count < 1) ||
                    (renderMode == 1 && enumSeries.muamg == null);
                // Points are recomputed for blink, for mtwly, for a scrolling X axis, or when the
                // cache for this render mode is missing (empty muamf in mode 0, null muamg in mode
                // 1). A partial update in mode 0 also forces it when axisX.mudcr is zero or more.
                if (!updatePoints && partialUpdate && renderMode == 0 && 0 <= axisX.mudcr)
                    updatePoints = true;
                // mtyqa gets the segment, the visible X range, the render mode and the series
                // rectangle.
                if (updatePoints)
                    enumSeries.mtyqa(segmentTop, segmentHeight, minX, maxX, renderMode, seriesRect);

                // Render polygon.
                if (enumSeries.muamn)
                {
                    // Render in current highlight mode.
                    var regionIndex = enumSeries.mtzzx();

                    // Opened here and closed by mttdk after the outline, so fill, highlight fill
                    // and outline are all drawn between the two calls.
                    m_rd.mttdh(mtuuc, 0);
                    // Read once and reused for the highlight fill, for resetting mtups after the
                    // fills, and nowhere after that.
                    var highlighted = enumSeries.IsHighlighted();

                    global::jjksk clipGeometry = null;

                    // Clip geometry is built only for series with clip areas; otherwise muanm is
                    // cleared.
                    if (enumSeries.m_aClipAreas != null)
                        clipGeometry = mtvoc(enumSeries, minX, maxX, segmentTop, segmentHeight);
                    else
                        enumSeries.muanm = null;

                    // Mode 0 reads the per-region lists at regionIndex, for example muamf[2],
                    // muamj[2] and muaml[2] for region 2, and uses only the first mtwzb entry of
                    // each.
                    if (renderMode == 0)
                    {
                        // A negative region index means no region is selected for this highlight
                        // mode, so nothing is filled, outlined or titled in point render mode.
                        if (0 <= regionIndex)
                        {
                            // The muamf and muamj geometries are passed to mttdg in that order,
                            // before the clip geometry is applied.
                            if (enumSeries.muamf != null && enumSeries.muamf.Count > 0)
                                if (enumSeries.muamf[regionIndex].mtwzb.Count > 0)
                                    m_rd.mttdg(enumSeries.muamf[regionIndex].mtwzb[0]);

                            if (enumSeries.muamj != null && enumSeries.muamj.Count > 0)
                                if (enumSeries.muamj[regionIndex].mtwzb.Count > 0)
                                    m_rd.mttdg(enumSeries.muamj[regionIndex].mtwzb[0]);

                            if (clipGeometry != null)
                                m_rd.mtteq(clipGeometry);

                            // The base fill is drawn first; when highlighted, the same bounds are
                            // filled again with mtuqx on top of it.
                            mtvpt(enumSeries.muaml[regionIndex], enumSeries.m_fill, false, seriesRect);
                            if (highlighted)
                                mtvpt(enumSeries.muaml[regionIndex], mtuqx, false, seriesRect);
                        }
                    }
                    else
                    {
                        // Mode 1 uses the single geometries muamg and muamk and the bounds muamm
                        // instead of per-region lists.
                        if (enumSeries.muamg != null)
                        {
                            // poly
                            m_rd.mttdg(enumSeries.muamg);
                            m_rd.mttdg(enumSeries.muamk);

                            if (clipGeometry != null)
                                m_rd.mtteq(clipGeometry);

                            mtvpt(enumSeries.muamm, enumSeries.m_fill, false, seriesRect);

                            // Highlight.
                            if (highlighted)
                                mtvpt(enumSeries.muamm, mtuqx, false, seriesRect);
                        }
                    }
                    // mttrk receives the clip geometry by reference in both modes, including when
                    // it is null.
                    global::jjksk.mttrk(ref clipGeometry);
                    // mtups is set again after the fills, so it ends as the highlight state read
                    // before them.
                    enumSeries.mtups = highlighted;


                    // The outline uses the first region stage of muamh in mode 0 or muami in mode
                    // 1; any other render mode, or a missing geometry, draws no outline.
                    global::jjksk outlineGeometry = null;
                    if (renderMode == 0 && 0 <= regionIndex && enumSeries.muamh != null && enumSeries.muamh.Count > 0 && enumSeries.muamh[regionIndex].mtwzb.Count > 0)
                    {
                        outlineGeometry = enumSeries.muamh[regionIndex].mtwzb[0];
                    }
                    else if (renderMode == 1 && enumSeries.muami != null)
                    {
                        outlineGeometry = enumSeries.muami;
                    }
                    
                    if (outlineGeometry != null)
                    {
                        // The outline's antialiasing follows the line style, not the series'
                        // m_bAntialias used for the fill.
                        m_rd.mtten(0 != (uint)enumSeries.m_lineStyle.m_enumAntiAliasing);
                        m_rd.mttde(outlineGeometry);
                    }
                    m_rd.mttdk();

                    // A title is placed only if it is visible and, in mode 0, a region is
                    // selected; otherwise the title goes to mtxqz.
                    if (enumSeries.muamn && enumSeries.m_title.m_bVisible && (renderMode == 1 || 0 <= regionIndex))
                    {
                        // Auto placement needs both the title's own flag and the locator's series
                        // title flag.
                        bool autoPlace = enumSeries.m_title.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;

                        ElvaRo.WPF.ChartingMVVM.Titles.PolygonSeriesTitle title = enumSeries.m_title;
                        var vertAlign = Alignment.Center;
                        var horizAlign = Alignment.Center;
                        var titlePosition = new ElvaRo.RenderingDefinitions.PointFloat(0, 0);

                        // With an outer border, edge-anchored positions move inward by the border
                        // width.
                        bool outerBorder = title.m_border.m_style == BorderType.Outer;
                        float borderWidth = (float)title.m_border.m_dWidth;

                        global::jjkol font = title.mtsaa;

                        // The title size is measured with mtuvd only while mtsnr is empty, then
                        // kept for later passes.
                        if (title.mtsnr == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
                            title.mtsnr = mtuvd(title.m_strTitleText, font);

                        float titleX = 0;
                        float titleY = 0;

                        // Mode 0 anchors the title to the selected region's bounds; mode 1 uses
                        // the whole polygon bounds muamm.
                        var polygonBounds = enumSeries.muamm;
                        if (renderMode == 0)
                            polygonBounds = enumSeries.muaml[regionIndex];

                        // Example: bounds Left 50, Width 100, outer border 2 gives Left 52 with
                        // Far, Right 148 with Near, Center 100. CenterOfGravity takes muamo.X, and
                        // any other value leaves titleX at 0.
                        if (enumSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Left)
                        {
                            titleX = polygonBounds.Left;
                            if (outerBorder)
                                titleX += borderWidth;
                            horizAlign = Alignment.Far;
                        }
                        else if (enumSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Right)
                        {
                            titleX = polygonBounds.Left + polygonBounds.Width;
                            if (outerBorder)
                                titleX -= borderWidth;
                            horizAlign = Alignment.Near;
                        }
                        else if (enumSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Center)
                        {
                            titleX = polygonBounds.Left + polygonBounds.Width / 2;
                            horizAlign = Alignment.Center;
                        }
                        else if (enumSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
                        {
                            titleX = enumSeries.muamo.X;
                            horizAlign = Alignment.Center;
                        }

                        // Top example: segmentTop 200, title height 20, polygon top 180 gives
                        // titleY 180, and since that is above the segment it moves to 200 + 10 =
                        // 210. This clamp tests m_bLimitYToStackSegment without checking the Y
                        // axes layout.
                        if (enumSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top)
                        {
                            titleY = polygonBounds.Top;
                            if (outerBorder)
                                titleY += borderWidth;

                            if (enumSeries.m_bLimitYToStackSegment && titleY < segmentTop)
                                titleY = segmentTop + title.mtsnr.Height / 2;

                            vertAlign = Alignment.Far;
                        }
                        else if (enumSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom)
                        {
                            titleY = polygonBounds.Top + polygonBounds.Height;
                            if (outerBorder)
                                titleY -= borderWidth;

                            // Bottom example: segment 200 to 300, title height 20, polygon bottom
                            // 320 moves titleY to 300 - 10 = 290.
                            if (enumSeries.m_bLimitYToStackSegment && segmentTop + segmentHeight < titleY)
                                titleY = segmentTop + segmentHeight - title.mtsnr.Height / 2;

                            vertAlign = Alignment.Near;
                        }
                        else if (enumSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center)
                        {
                            titleY = polygonBounds.Top + polygonBounds.Height / 2;
                            // Center example: segment 200 to 300 and title height 20 keep titleY
                            // within 210 to 290.
                            if (enumSeries.m_bLimitYToStackSegment)
                            {
                                var halfHeight = title.mtsnr.Height / 2;
                                if (titleY < segmentTop + halfHeight)
                                    titleY = segmentTop + halfHeight;
                                else if ((segmentTop + segmentHeight) - halfHeight < titleY)
                                    titleY = (segmentTop + segmentHeight) - halfHeight;
                            }

                            vertAlign = Alignment.Center;
                        }
                        else if (enumSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.CenterOfGravity)
                        {
                            titleY = enumSeries.muamo.Y;
                            vertAlign = Alignment.Center;
                        }

                        // Offset.
                        titleX += title.m_offset.m_iX;
                        // The offset is added after clamping, so it can move the title outside the
                        // segment.
                        titleY += title.m_offset.m_iY;

                        titlePosition = new ElvaRo.RenderingDefinitions.PointFloat(titleX, titleY);


                        // Align for title string drawing.
                        if (title.mtwmu)
                            titlePosition = mtvqv(title, ref vertAlign, ref horizAlign);

                        // The item gets the title's cached size by reference, with both alignments
                        // cast to jjkmq.
                        global::jjkoa titleItem = new global::jjkoa(enumSeries, title, title.m_strTitleText, new ElvaRo.RenderingDefinitions.PointFloat(titlePosition.X, titlePosition.Y), font, title.mtsnw, (global::jjkmq)horizAlign, (global::jjkmq)vertAlign, title.m_dAngle, ref title.mtsnr);

                        // The title rectangle is centered on the point from mtvij. Example: center
                        // (120.7, 45.3) and size 40 x 20 give (100.7, 35.3, 40, 20), which the int
                        // casts cut toward zero to (100, 35, 40, 20).
                        var titleCenter = mtvij(titleItem, mtuvd);
                        var titleRect = new ElvaRo.RenderingDefinitions.RectangleRD(titleCenter.X - (title.mtsnr.Width / 2), titleCenter.Y - (title.mtsnr.Height / 2), title.mtsnr.Width, title.mtsnr.Height);

                        title.mtznt = new ElvaRo.RenderingDefinitions.RectangleRD((float)(int)titleRect.Left, (float)(int)titleRect.Top, (float)(int)titleRect.Width, (float)(int)titleRect.Height);
                        // The same truncated rectangle is stored in both mtznt and mtznv before
                        // mtzny is called.
                        title.mtznv = title.mtznt;
                        title.mtzny();

                        // Auto-placed titles go to the locator wrapped in jjkvt; all others go to
                        // mtxxd, which the mtteg phase clears at its start.
                        if (autoPlace && !title.mtwmu)
                            m_viewXY.m_autoLabelLocator.mttqv(new global::jjkvt(titleItem));
                        else
                            m_viewXY.mtxxd.Add(titleItem);
                    }
                    else
                    {
                        m_viewXY.m_autoLabelLocator.mtxqz(enumSeries.m_title);
                    }

                } // Polygon.
                else
                {
                    m_viewXY.m_autoLabelLocator.mtxqz(enumSeries.m_title);
                }

            } // For each polygon series.

            // Only antialiasing is restored here; the clip is left at the last value set in the
            // loop.
            m_rd.mtten(oldAntiAlias);
        }

        void DrawPolygonSeriesTitle(ElvaRo.RenderingDefinitions.RectangleRD graphRect, global::jjkoa titleItem)
        {
            // A capacity of 9 holds the eight high-contrast shadow copies plus the title item
            // itself.
            System.Collections.Generic.List<global::jjkoa> items = new System.Collections.Generic.List<global::jjkoa>(9);

            // The series is used without a null check, so the item must come from a polygon
            // series, as DrawPolygonSeries builds it.
            ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries series = titleItem.mtsob as ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries;
            ElvaRo.RenderingDefinitions.PointFloat position = titleItem.mtsnv;
            ElvaRo.WPF.ChartingMVVM.Titles.PolygonSeriesTitle title = series.m_title;
            global::jjkmq vertAlign = titleItem.mtsny;
            global::jjkmq horizAlign = titleItem.mtsnx;
            // The background rectangle is the truncated one stored in mtznt when the title was
            // placed.
            ElvaRo.RenderingDefinitions.RectangleRD titleRect = title.mtznt;
            float x = position.X;
            float y = position.Y;

            // The saved clip is restored only in the stack segment case; otherwise the clip stays
            // at graphRect.
            ElvaRo.RenderingDefinitions.RectangleRD oldClipRect = m_rd.mttdu();

            // Title label background shape first.
            if (series.m_bLimitYToStackSegment)
            {
                ElvaRo.RenderingDefinitions.RectangleRD clipRect = new ElvaRo.RenderingDefinitions.RectangleRD();
                float top = m_viewXY.m_iMarginTop;
                // Fallback segment: with mturb 500, top margin 30 and bottom margin 20, the clip
                // spans 30 to 480; the Y axis segment replaces it when the series has one.
                float height = (float)mturb - top - m_viewXY.m_iMarginBottom;
                if (series.mtwmw != null)
                    series.mtwmw.GetGraphSegmentTopAndHeight(out top, out height);
                clipRect.X = graphRect.X;
                clipRect.Y = top;
                clipRect.Width = graphRect.Width;
                clipRect.Height = height;
                m_rd.mttdv(clipRect);
            }
            else
            {
                m_rd.mttdv(graphRect);
            }
            // The background shape is drawn before any text, turning about its center (0.5, 0.5)
            // with the title angle and border settings.
            mtvpu(titleRect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f),
                         title.m_fill, false, graphRect, title.m_dAngle,
                         title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.mtubx, title.m_border.mtuby, false);

            // Text.
            global::jjkol font = title.mtsaa;

            // Drop shadow adds one copy shifted by the shadow offset; high contrast adds eight
            // copies in mtxcl at each one-pixel neighbor position around the text.
            if (title.m_shadow.m_style == TextShadowStyle.DropShadow)
            {
                var sha = new ElvaRo.RenderingDefinitions.PointFloat(x + title.m_shadow.m_offset.m_iX, y + title.m_shadow.m_offset.m_iY);
                var shadowRect = new ElvaRo.RenderingDefinitions.RectangleRD();
                // All shadow items share one empty rectangle by reference instead of the title's
                // cached size.
                items.Add(new global::jjkoa(series, title, title.m_strTitleText, sha, font, title.m_shadow.mtsnw, horizAlign, vertAlign, title.m_dAngle, ref shadowRect));
            }
            else if (title.m_shadow.m_style == TextShadowStyle.HighContrast)
            {
                var shadowRect = new ElvaRo.RenderingDefinitions.RectangleRD();
                int[] dx = { 1, 1, 1, 0, -1, -1, -1, 0 };
                int[] dy = { -1, 0, 1, 1, 1, 0, -1, -1 };

                for (int j = 0; j < 8; j++)
                {
                    var sha = new ElvaRo.RenderingDefinitions.PointFloat(x + dx[j], y + dy[j]);
                    items.Add(new global::jjkoa(series, title, title.m_strTitleText, sha, font, title.m_shadow.mtxcl, horizAlign, vertAlign, title.m_dAngle, ref shadowRect));
                }
            }

            // When the view's mtxni.mtsbb is this title and it has a highlight mode, the item's
            // color comes from mtvpy, and the change stays on titleItem.
            if (m_viewXY.mtxni.mtsbb == title && title.m_mouseHighlight != Highlight.None)
                titleItem.mtsnw = mtvpy(title);

            // The title item is added after all shadow items in the list passed to mttdr.
            items.Add(titleItem);

            m_rd.mttdr(items, false);

            // This restore pairs with the clip set in the stack segment case above.
            if (series.m_bLimitYToStackSegment)
                m_rd.mttdv(oldClipRect);

            // Add auto label item for locator algorithm.
            m_viewXY.m_autoLabelLocator.mtxpw(items);
        }

        #endregion // PolygonSeries axis methods

        #region LineSeriesCollection axis methods

        /// <summary>
        /// Draw LineCollection structures assigned to an axis X.
        /// </summary>
        /// <param name="axisX">Axis X the collections are assigned to.</param>
        /// <param name="minX">Axis X minimum.</param>
        /// <param name="maxX">Axis X maximum.</param>
        /// <param name="renderMode">Render mode.</param>
        /// <param name="graphRect">Preset chart rectangle background fill rectangle.</param>
        /// <param name="behind">Draw the collections that are set behind.</param>
        /// <param name="partialUpdate">Partial view update.</param>
        void DrawLineCollections(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, double minX, double maxX, int renderMode, ElvaRo.RenderingDefinitions.RectangleRD graphRect, bool behind, bool partialUpdate)
        {
            // A null or empty collection list returns before anything is drawn.
            var enumSeriesCount = m_viewXY.m_listLineCollections?.Count ?? 0;
            if (enumSeriesCount < 1)
                return;

            // Declared once for all collections and reset before each muaob call.
            bool willBeEmpty = false;
            var baseRect = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.X, graphRect.Y, graphRect.Width, graphRect.Height);

            // Layered is assumed without an axis layout, and then no collection is narrowed to its
            // segment.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.LineCollection enumSeries in
                     m_viewXY.m_bApplyZIndex ? m_viewXY.m_listLineCollections.OrderBy(ct => ct.mtwec) : (IEnumerable<ElvaRo.WPF.ChartingMVVM.SeriesXY.LineCollection>)m_viewXY.m_listLineCollections)
            {
                // The draw phase comes from the behind parameter, and hidden collections are
                // skipped without any locator call, unlike polygon series.
                if (enumSeries == null || enumSeries.m_bBehind != behind || !enumSeries.m_bVisible)
                    continue;

                // muegn runs for every collection that passes the filters, and again below if
                // either axis is still unset.
                enumSeries.muegn(m_viewXY);

                // Seek series with valid assign x and y-axis indexes.
                if (enumSeries.m_iAssignXAxisIndex < 0 || enumSeries.m_iAssignYAxisIndex < 0)
                    continue;

                // Check assigns.
                if (!m_viewXY.mtybr(enumSeries))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(83557), false);
                // A failed assignment check throws and stops drawing the remaining collections.
                if (!m_viewXY.mtybs(enumSeries))
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(83640), false);

                // Check series validness.
                if (enumSeries.mtwmv == null || enumSeries.mtwmw == null)
                    enumSeries.muegn(m_viewXY);

                // willBeEmpty is reset for each collection, and only a collection that reports it
                // will be empty is skipped.
                if (enumSeries.mtwmv != axisX)
                    continue;

                ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = enumSeries.mtwmw;
                // A collection with no Y axis is skipped without error.
                if (axisY != null)
                {
                    // Check will be empty.
                    willBeEmpty = false;
                    enumSeries.muaob(ref willBeEmpty);
                    if (willBeEmpty)
                        continue;

                    var seriesRect = baseRect;
                    float segmentTop, segmentHeight;
                    axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                    // Narrowing to the segment works as for polygon series: only with Stacked or
                    // Segmented layout.
                    if (enumSeries.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                    {
                        seriesRect = new ElvaRo.RenderingDefinitions.RectangleRD(baseRect.Left, segmentTop, baseRect.Width, segmentHeight);
                        seriesRect.mtsnm(baseRect);
                    }

                    m_rd.mttdv(seriesRect);

                    // Mouse highlight.
                    if (enumSeries.IsHighlighted())
                    {
                        // Blink calls mtuov with the render mode and counts up mtuqz; any
                        // highlight mode sets mtups.
                        if (enumSeries.m_mouseHighlight == Highlight.Blink)
                        {
                            enumSeries.mtuov(renderMode, false);
                            mtuqz++;
                        }
                        enumSeries.mtups = true;
                    }
                    else
                    {
                        enumSeries.mtups = false;
                    }


                    // Set values, if necessary.
                    bool forceUpdate = false;
                    // A partial update in mode 0 forces recomputation when axisX.mudcr is zero or
                    // more.
                    if (partialUpdate && renderMode == 0 && 0 <= axisX.mudcr)
                        forceUpdate = true;

                    // && binds tighter than ||, so this reads (mode 0 and muaga) or forceUpdate;
                    // mode 1 recomputes only when muagb is set.
                    if (renderMode == 0 && enumSeries.muaga || forceUpdate)
                        enumSeries.mtyqa(minX, maxX, renderMode);

                    else if (renderMode == 1 && enumSeries.muagb)
                        enumSeries.mtyqa(minX, maxX, renderMode);

                    // Example: VisibleXMax 5 with minX 10 skips the collection. The Y test applies
                    // only to segment-limited collections, against the Y axis minimum and maximum.
                    bool outOfView = false;
                    if (enumSeries.m_stat.StatDataValid)
                        if (enumSeries.m_stat.VisibleXMax < minX ||
                            enumSeries.m_stat.VisibleXMin > maxX ||
                            (enumSeries.m_bLimitYToStackSegment && (enumSeries.m_stat.VisibleYMax < axisY.m_dMinimum ||
                                                                    enumSeries.m_stat.VisibleYMin > axisY.m_dMaximum)))
                            outOfView = true;

                    if (outOfView)
                        continue;


                    global::jjksk lineGeometry = null;
                    if (renderMode == 0 && enumSeries.muafu != null)
                    {
                        // Mode 0 takes the first region whose mtsnh accepts the X axis mudcy
                        // during a partial update, or simply the first region otherwise.
                        foreach (global::jjkuv cur in enumSeries.muafu)
                        {
                            // Do it if not clipped by view-area change.
                            if (!partialUpdate || cur.mtsnh(enumSeries.mtwmv.mudcy))
                            {
                                lineGeometry = cur.mtwzb[0]; // Use first region stage only.
                                break;
                            }
                        }
                    }
                    else if (renderMode == 1 && enumSeries.muafw != null)
                    {
                        lineGeometry = enumSeries.muafw;
                    }

                    if (lineGeometry != null)
                    {
                        // Line antialiasing follows the line style; it is not restored after the
                        // loop.
                        m_rd.mtten(0 != (uint)enumSeries.m_lineStyle.m_enumAntiAliasing);
                        if (enumSeries.m_aClipAreas != null)
                        {
                            // Render with clipper in current highlight mode.
                            // Clip to series visual rectangle.
                            m_rd.mttdh(mtuuc, 0);
                            m_rd.mttdg(mtuyl);
                            global::jjksk clipGeometry = mtvoc(enumSeries, minX, maxX, segmentTop, segmentHeight);
                            m_rd.mtteq(clipGeometry);
                            global::jjksk.mtsbk(clipGeometry);
                        }
                        else
                        {
                            enumSeries.muanm = null;
                        }

                        m_rd.mttde(lineGeometry);
                        // mttdk closes only the block opened in the clip area case.
                        if (enumSeries.m_aClipAreas != null)
                            m_rd.mttdk();

                    } // Line.

                }

            } // For each line series.

        }

        #endregion // LineSeriesCollection axis methods

        #region Maps methods
        /// <summary>
        /// Runs the map's pending step once for each time its mublo flag is set.
        /// </summary>
        private void UpdatePendingMap()
        {
            // With no view, mtuyc records that the pending work is still outstanding.
            if (m_viewXY == null)
            {
                mtuyc = true;
                return;
            }

            ElvaRo.WPF.ChartingMVVM.Maps.Map map = m_viewXY.m_map;
            if (map != null && map.mublo)
            {
                // The flag is cleared after mubns, so a later call does nothing until mublo is set
                // again.
                map.mubns();
                map.mublo = false;
            }
        }

        #endregion // Maps methods
    }
}
