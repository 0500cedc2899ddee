/*
 * Lays out and draws series titles for every Y axis of the XY view. For each visible series on an
 * axis, it finds the series title and picks a placement mode from the title flags and the view's
 * auto-placement switch. For fixed placement it computes an anchor point from the margins and the
 * axis segment; it then builds a jjkoa render-parameter object and sorts it into one of three
 * lists by clipping rule. Titles are also handed to m_viewXY.m_autoLabelLocator, and the rendered
 * parameters are kept in m_viewXY.mtxnm. Cached rectangles (mtsnr, mtznt, mtznv) and the mtzni
 * placement object stay on each title between calls. The lists are drawn and disposed at the end.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// WPF control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Methods (1) 

        /// <summary>
        /// Runs one title pass over the whole view. It reads m_viewXY's axes, series, margins and
        /// mtxxn, and the control width mturc and height mturb, and writes its output both to m_rd
        /// and to the auto-label locator.
        /// </summary>
        private void mtvpw()
        {
            // Working coordinates for fixed placement, reused for each series that reaches a
            // fixed-placement branch.
            float x, y;
            // The alignments, ptTitle and offsetShadow are declared once for the whole method and
            // are not reset between series, so each branch that uses them assigns the ones it
            // needs first.
            Alignment halign = Alignment.Center, valignRD = Alignment.Center;
            PointFloat ptTitle = new PointFloat(0.0f, 0.0f);
            PointFloat offsetShadow = new PointFloat(0.0f, 0.0f);
            // Three destination lists, one per clipping rule. list_ld is drawn with no clip
            // change, list_Ld is drawn clipped to m_viewXY.mtxxn, and list_normalYUpperStacking is
            // drawn clipped to each item's own axis segment.
            List<jjkoa> list_ld = new List<jjkoa>();
            List<jjkoa> list_Ld = new List<jjkoa>();
            List<jjkoa> list_normalYUpperStacking = new List<jjkoa>();
            // lst_dest points at whichever of the three lists the current series' title should go
            // to. It is reassigned only by the 2D-series and ConstantLine branches.
            List<jjkoa> lst_dest = list_ld;

            // Disposes and empties the list of rendered title parameters from the previous pass
            // before it is refilled near the end of the per-series loop.
            ExtensionsClass.DisposeAllAndClear(m_viewXY.mtxnm);

            // With no Y axes, nothing is placed or drawn, though mtxnm has already been emptied.
            if (m_viewXY.m_listYAxes != null)
            {
                // Series are visited per Y axis, so each title is placed inside the vertical
                // segment of the axis it is assigned to.
                foreach (AxisY y_axis in m_viewXY.m_listYAxes)
                {
                    // Get series list per y-axis
                    IList<SeriesBaseXY> seriesYList = m_viewXY.GetSeriesOfAxisY(y_axis);

                    // top and height describe this axis's graph segment in pixels. They are shared
                    // by every series on the axis and used for vertical alignment, the
                    // ConstantLine range test and the segment clip rectangle.
                    y_axis.GetGraphSegmentTopAndHeight(out float top, out float height);
                    foreach (SeriesBaseXY series in seriesYList)
                    {
                        // Reset for each series; title stays null for series types that match none
                        // of the branches below, which then skip the drawing block.
                        BorderedFilledTitle title = null;
                        bool limitToGraph = true;
                        // Invisible series go to the else branch at the end, where only their
                        // title is passed to the locator.
                        if (series.m_bVisible == true)
                        {
                            // When muant reports false for this view, muegn is called before any
                            // axis or title data of the series is read.
                            if (series.muant(m_viewXY) == false)
                                series.muegn(m_viewXY);

                            // A series with a negative X or Y axis index is skipped entirely.
                            // Indices that are non-negative but fail mtybr or mtybs raise
                            // ChartException with InvalidAxisIndexForSeries.
                            if (series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
                            {
                                if (m_viewXY.mtybr(series) == false)
                                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(83707), false);
                                if (m_viewXY.mtybs(series) == false)
                                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(84282), false);

                                // Polygon and Band titles set autoplacementSeriesTitle to true.
                                // Such titles are never drawn or added to mtxnm in this pass, and
                                // their mtznt rectangle is not rewritten.
                                bool autoplacementSeriesTitle = false;
                                // The mode starts as mttnb. Each recognised series type overwrites
                                // it, and only mttnc, mttnd, mttne and mttnf are acted on below.
                                jjkrq autoplacementType = jjkrq.mttnb;

                                // These six series types all carry a SeriesTitle in m_title and
                                // share one placement path.
                                if (series is PointLineSeriesBase || series is BarSeries || series is StockSeries ||
                                    series is IntensitySeriesBase || series is LineCollection || series is BlockSeriesBase)
                                {
                                    SeriesTitle title2D = null;
                                    if (series is PointLineSeriesBase)
                                        title2D = (series as PointLineSeriesBase).m_title;
                                    else if (series is BarSeries)
                                        title2D = (series as BarSeries).m_title;
                                    else if (series is StockSeries)
                                        title2D = (series as StockSeries).m_title;
                                    else if (series is IntensitySeriesBase)
                                        title2D = (series as IntensitySeriesBase).m_title;
                                    else if (series is LineCollection)
                                        title2D = (series as LineCollection).m_title;
                                    else if (series is BlockSeriesBase)
                                        title2D = (series as BlockSeriesBase).m_title;

                                    // The stacking flag wins over the margin flag. A series
                                    // limited to its stack segment goes to the per-segment list
                                    // even if its title is also limited inside the graph margins.
                                    if (series.m_bLimitYToStackSegment)
                                        lst_dest = list_normalYUpperStacking;
                                    else if (title2D.m_bLimitInsideGraphMargins)
                                        lst_dest = list_Ld;
                                    else
                                        lst_dest = list_ld;

                                    // A hidden title is never drawn. If series-title
                                    // auto-placement is on, the series itself is still registered
                                    // with mtxpx so the locator can take it into account, then the
                                    // series is skipped.
                                    if (title2D.m_bVisible == false)
                                    {   // No labels wanted (but may still be needed for auto-placement).
                                        if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement == false)
                                            continue;

                                        if (series is PointLineSeriesBase)
                                            this.m_viewXY.m_autoLabelLocator.mtxpx(series as PointLineSeriesBase);
                                        else if (series is LineCollection)
                                            this.m_viewXY.m_autoLabelLocator.mtxpx(series as LineCollection);
                                        else if (series is BlockSeriesBase)
                                            this.m_viewXY.m_autoLabelLocator.mtxpx(series as BlockSeriesBase);

                                        continue;
                                    }

                                    title = title2D;
                                    // limitToGraph is later passed to mtvpu as the clip switch for
                                    // titles that are not on a stacked segment.
                                    limitToGraph = title2D.m_bLimitInsideGraphMargins;

                                    // Mode decision: mtwmu true gives mttnc whatever the other
                                    // flags are. Otherwise, with view auto-placement on and the
                                    // title's own m_bAutoPlacement set, a locked position gives
                                    // mttne and an unlocked one mttnf. Every other combination
                                    // gives mttnd, the fixed placement computed next.
                                    if (title2D.mtwmu == true)
                                    {
                                        autoplacementType = jjkrq.mttnc;
                                    }
                                    else
                                    {
                                        if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement == true)
                                        {
                                            if (title2D.m_bAutoPlacement == true)
                                            {
                                                if (title2D.m_bLockAutoPosition == true)
                                                    autoplacementType = jjkrq.mttne;
                                                else
                                                    autoplacementType = jjkrq.mttnf;
                                            }
                                            else
                                            {
                                                autoplacementType = jjkrq.mttnd;
                                            }
                                        }
                                        else
                                        {
                                            autoplacementType = jjkrq.mttnd;
                                        }
                                    }

                                    // Fixed placement derives the anchor from alignment, margins
                                    // and the axis segment, and ptTitle is set only on this path
                                    // or the mttnc and mttne paths further down.
                                    if (autoplacementType == jjkrq.mttnd)
                                    {   // Fixed placement.
                                        // With an outer border, the anchor is moved inward by the
                                        // border width so the border stays inside the plot edge.
                                        bool borderStyle_Outside = (title2D.m_border.m_style == BorderType.Outer);
                                        float borderWidth = (float)title2D.m_border.m_dWidth;
                                        limitToGraph = title2D.m_bLimitInsideGraphMargins;

                                        #region fixed placement
                                        x = y = 0;
                                        // Horizontal alignment chooses the anchor edge and the
                                        // opposite text alignment: a left title anchors at the
                                        // left margin and uses Alignment.Far, and a right title
                                        // anchors at the right margin and uses Alignment.Near.
                                        if (title2D.m_enumHorizAlign == AlignmentHorizontal.Left)
                                        {
                                            // The +1 puts the anchor one pixel inside the left
                                            // margin.
                                            x = m_viewXY.m_iMarginLeft + 1;
                                            if (borderStyle_Outside)
                                                x += borderWidth;
                                            halign = Alignment.Far;
                                        }
                                        else if (title2D.m_enumHorizAlign == AlignmentHorizontal.Center)
                                        {
                                            // Midpoint between the left margin and the right plot
                                            // edge, for example margin left 60, mturc 860 and
                                            // margin right 40 give (60 + 860 − 40) / 2 = 440, the
                                            // centre of the 60…820 span.
                                            x = ((m_viewXY.m_iMarginLeft + mturc) - m_viewXY.m_iMarginRight) / 2;
                                            halign = Alignment.Center;
                                        }
                                        else
                                        {
                                            // One pixel inside the right plot edge, for example
                                            // 860 − 40 − 1 = 819, or 817 with a 2-pixel outer
                                            // border.
                                            x = mturc - m_viewXY.m_iMarginRight - 1;
                                            if (borderStyle_Outside)
                                                x -= borderWidth;
                                            halign = Alignment.Near;
                                        }

                                        // Vertical alignment uses this axis's segment and not the
                                        // full plot, so stacked axes each get their own title
                                        // band.
                                        if (title2D.m_enumVertAlign == AlignmentVertical.Top)
                                        {
                                            y = top;
                                            if (borderStyle_Outside)
                                                y += borderWidth;
                                            valignRD = Alignment.Far;
                                        }
                                        else if (title2D.m_enumVertAlign == AlignmentVertical.Center)
                                        {
                                            // When this condition is false, y keeps the 0 assigned
                                            // above. Otherwise it is the segment midpoint, for
                                            // example top 50 and height 200 give (50 + 50 + 200) /
                                            // 2 = 150.
                                            if (!(series is PolygonSeries) || title2D.m_enumHorizAlign != AlignmentHorizontal.Center)
                                                y = (top + top + height) / 2;

                                            valignRD = Alignment.Center;
                                        }
                                        else
                                        {
                                            // Bottom anchors at the segment's lower edge, top +
                                            // height, moved up by the border width for outer
                                            // borders.
                                            y = top + height;
                                            if (borderStyle_Outside)
                                                y -= borderWidth;
                                            valignRD = Alignment.Near;
                                        }

                                        // User offsets are applied after alignment, so they shift
                                        // the title relative to the aligned anchor.
                                        x += title2D.m_offset.m_iX;
                                        y += title2D.m_offset.m_iY;

                                        // The shadow position is the anchor plus the shadow offset
                                        // for drop shadows, and the anchor itself for
                                        // high-contrast shadows.
                                        if (title2D.m_shadow.m_style == TextShadowStyle.DropShadow)
                                            offsetShadow = new PointFloat(x + title2D.m_shadow.m_offset.m_iX, y + title2D.m_shadow.m_offset.m_iY);
                                        else if (title2D.m_shadow.m_style == TextShadowStyle.HighContrast)
                                            offsetShadow = new PointFloat(x, y);

                                        ptTitle = new PointFloat(x, y);
                                        #endregion
                                    }
                                }
                                else if (series is PolygonSeries ps)
                                {   // PolygonSeries
                                    // Polygon titles take no fixed position and no destination
                                    // list here. Only the mode is worked out, by the same rules as
                                    // for the 2D series titles above.
                                    autoplacementSeriesTitle = true;
                                    autoplacementType = jjkrq.mttnb;
                                    var psTitle = ps.m_title;
                                    // Hidden polygon titles are skipped with no locator
                                    // registration.
                                    if (psTitle.m_bVisible == false)
                                        continue;

                                    title = psTitle;
                                    if (psTitle.mtwmu == true)
                                    {
                                        autoplacementType = jjkrq.mttnc;
                                    }
                                    else
                                    {
                                        if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement == true)
                                        {
                                            if (psTitle.m_bAutoPlacement == true)
                                            {
                                                if (psTitle.m_bLockAutoPosition == true)
                                                    autoplacementType = jjkrq.mttne;
                                                else
                                                    autoplacementType = jjkrq.mttnf;
                                            }
                                            else
                                            {
                                                autoplacementType = jjkrq.mttnd;
                                            }
                                        }
                                        else
                                        {
                                            autoplacementType = jjkrq.mttnd;
                                        }
                                    }
                                }
                                else if (series is ConstantLine cl)
                                {   // ConstantLine
                                    // ConstantLine titles are placed against the line's own value
                                    // and not against the segment edges.
                                    var clTitle = cl.m_title;
                                    // Unlike 2D series titles, a hidden ConstantLine title is
                                    // skipped without registering anything with the locator.
                                    if (clTitle.m_bVisible == false)
                                        continue;

                                    // Same list choice as for 2D series: the stacking flag takes
                                    // priority over the inside-margins flag.
                                    if (series.m_bLimitYToStackSegment)
                                        lst_dest = list_normalYUpperStacking;
                                    else if (clTitle.m_bLimitInsideGraphMargins)
                                        lst_dest = list_Ld;
                                    else
                                        lst_dest = list_ld;

                                    title = clTitle;
                                    limitToGraph = clTitle.m_bLimitInsideGraphMargins;
                                    // Same mode decision as for 2D series titles: mtwmu gives
                                    // mttnc, auto-placement gives mttne or mttnf by the lock flag,
                                    // and everything else gives mttnd.
                                    if (clTitle.mtwmu == true)
                                    {
                                        autoplacementType = jjkrq.mttnc;
                                    }
                                    else
                                    {
                                        if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement == true)
                                        {
                                            if (clTitle.m_bAutoPlacement == true)
                                            {
                                                if (clTitle.m_bLockAutoPosition == true)
                                                    autoplacementType = jjkrq.mttne;
                                                else
                                                    autoplacementType = jjkrq.mttnf;
                                            }
                                            else
                                            {
                                                autoplacementType = jjkrq.mttnd;
                                            }
                                        }
                                        else
                                        {
                                            autoplacementType = jjkrq.mttnd;
                                        }
                                    }

                                    if (autoplacementType == jjkrq.mttnd)
                                    {   // Fixed placement
                                        #region fixed placement
                                        // Get horizontal alignment.
                                        if (clTitle.m_enumHorizAlign == AlignmentHorizontal.Left)
                                        {
                                            x = m_viewXY.m_iMarginLeft + 1;
                                            if (clTitle.m_border.m_style == BorderType.Outer)
                                                x += (float)clTitle.m_border.m_dWidth;          // Leave room for border.
                                            halign = Alignment.Far;
                                        }
                                        else if (clTitle.m_enumHorizAlign == AlignmentHorizontal.Center)
                                        {
                                            x = ((m_viewXY.m_iMarginLeft + mturc) - m_viewXY.m_iMarginRight) / 2;
                                            halign = Alignment.Center;
                                        }
                                        else    // Right
                                        {
                                            x = mturc - m_viewXY.m_iMarginRight - 1;
                                            if (clTitle.m_border.m_style == BorderType.Outer)
                                                x -= (float)clTitle.m_border.m_dWidth;      // Leave room for border.
                                            halign = Alignment.Near;
                                        }

                                        // Get vertical alignment.
                                        y = (float)MathRoutines.mtwlg(cl.mtwmw.mucxg(cl.m_dValue, top, height));
                                        // For a constant line, the text alignment is the reverse
                                        // of the 2D series case: Top uses Alignment.Near and
                                        // Bottom uses Alignment.Far.
                                        if (clTitle.m_enumVertAlign == AlignmentVertical.Top)
                                        {
                                            valignRD = Alignment.Near;
                                            if (clTitle.m_border.m_style == BorderType.Outer)
                                                y += (float)clTitle.m_border.m_dWidth;
                                        }
                                        else if (clTitle.m_enumVertAlign == AlignmentVertical.Center)
                                        {
                                            valignRD = Alignment.Center;
                                        }
                                        else    // Bottom
                                        {
                                            valignRD = Alignment.Far;
                                            if (clTitle.m_border.m_style == BorderType.Outer)
                                                y -= (float)clTitle.m_border.m_dWidth;
                                        }

                                        // For a line limited to its stack segment, the text size
                                        // is measured if it is not yet cached. The title is
                                        // skipped when the line lies more than half a text height
                                        // outside the segment, for example top 100, height 200 and
                                        // text height 20 allow y from 90 to 310, so y = 315 is
                                        // skipped.
                                        if (cl.m_bLimitYToStackSegment)
                                        {   // Skip rendering outside stack segment
                                            jjkol fnt_title = title.mtsaa;
                                            if (title.mtsnr == RectangleRD.Empty)
                                                title.mtsnr = this.mtuvd(title.m_strTitleText, fnt_title);

                                            float margins = title.mtsnr.Height / 2;
                                            if (y < top - margins || top + height + margins < y)
                                            {
                                                continue;
                                            }
                                        }

                                        // Offsets and shadow are applied after the range test, so
                                        // the test uses the line position without the user offset.
                                        x += clTitle.m_offset.m_iX;
                                        y += clTitle.m_offset.m_iY;

                                        if (clTitle.m_shadow.m_style == TextShadowStyle.DropShadow)
                                            offsetShadow = new PointFloat(x + clTitle.m_shadow.m_offset.m_iX, y + clTitle.m_shadow.m_offset.m_iY);
                                        else if (clTitle.m_shadow.m_style == TextShadowStyle.HighContrast)
                                            offsetShadow = new PointFloat(x, y);

                                        ptTitle = new PointFloat(x, y);
                                        #endregion
                                    }
                                }
                                else if (series is Band band)
                                {   // Band
                                    // Band titles, like polygon titles, only get a mode here; they
                                    // are never drawn in this pass.
                                    autoplacementSeriesTitle = true;
                                    var bandTitle = band.m_title;
                                    if (bandTitle.m_bVisible == false)
                                        continue;

                                    title = bandTitle;
                                    // Same mode decision as above: mtwmu gives mttnc, and
                                    // otherwise view and title auto-placement plus the lock flag
                                    // give mttne, mttnf or mttnd.
                                    if (bandTitle.mtwmu == true)
                                    {
                                        autoplacementType = jjkrq.mttnc;
                                    }
                                    else
                                    {
                                        if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement == true)
                                        {
                                            if (bandTitle.m_bAutoPlacement == true)
                                            {
                                                if (bandTitle.m_bLockAutoPosition == true)
                                                    autoplacementType = jjkrq.mttne;
                                                else
                                                    autoplacementType = jjkrq.mttnf;
                                            }
                                            else
                                            {
                                                autoplacementType = jjkrq.mttnd;
                                            }
                                        }
                                        else
                                        {
                                            autoplacementType = jjkrq.mttnd;
                                        }
                                    }
                                }

                                // Reached only by series that produced a visible title; skipped
                                // series have already left through continue.
                                if (title != null && title.m_bVisible == true)
                                {
                                    // For mttnc titles with view auto-placement on, the title is
                                    // handed to mtxqz and the owning 2D series to mtxpx before its
                                    // position is read back through mtvqv below.
                                    if (autoplacementType == jjkrq.mttnc && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        this.m_viewXY.m_autoLabelLocator.mtxqz(title);

                                        if (series is PointLineSeriesBase)
                                            this.m_viewXY.m_autoLabelLocator.mtxpx(series as PointLineSeriesBase);
                                        else if (series is LineCollection)
                                            this.m_viewXY.m_autoLabelLocator.mtxpx(series as LineCollection);
                                        else if (series is BlockSeriesBase)
                                            this.m_viewXY.m_autoLabelLocator.mtxpx(series as BlockSeriesBase);
                                    }

                                    // Text size (text rect.)
                                    jjkol fnt = title.mtsaa;
                                    // The measured text rectangle is cached in mtsnr and measured
                                    // with mtuvd only while it is still RectangleRD.Empty.
                                    if (title.mtsnr == RectangleRD.Empty)
                                        title.mtsnr = this.mtuvd(title.m_strTitleText, fnt);

                                    if (title.mtznv != RectangleRD.Empty)
                                        title.mtznt = title.mtznv;

                                    if (autoplacementType == jjkrq.mttnc)
                                    {
                                        // mtvqv returns the anchor and may change both alignments
                                        // through ref. The shadow is placed at the anchor plus the
                                        // shadow offset.
                                        ptTitle = this.mtvqv(title, ref valignRD, ref halign);
                                        offsetShadow = new PointFloat(ptTitle.X + title.m_shadow.m_offset.m_iX, ptTitle.Y + title.m_shadow.m_offset.m_iY);
                                    }
                                    else if (autoplacementType == jjkrq.mttne)
                                    {
                                        // Locked auto-position: the stored data point mtznc is
                                        // converted to pixels through the series' X and Y axes and
                                        // truncated to int, and the title is centred on it.
                                        ptTitle.X = (int)series.mtwmv.mtyav(title.mtznc.mtpzo, false, null);
                                        ptTitle.Y = (int)series.mtwmw.mucxg(title.mtznc.mtpzp, top, height);
                                        halign = Alignment.Center;
                                        valignRD = Alignment.Center;
                                    }

                                    // Rendering parameters and text box.
                                    var rdParamsTitle = new jjkoa(series, title, title.m_strTitleText, new PointFloat(ptTitle.X, ptTitle.Y), fnt,
                                        title.mtsnw, (jjkmq)halign, (jjkmq)valignRD, title.m_dAngle, ref title.mtsnr);
                                    // mtvij gets the render parameters and the mtuvd measuring
                                    // method. Its result is used as the centre of the text box,
                                    // for example a centre (300, 120) with text size 80×20 gives
                                    // the box (260, 110, 80, 20).
                                    var textAlign = this.mtvij(rdParamsTitle, mtuvd);
                                    var rd_TextRect = new RectangleRD(textAlign.X - title.mtsnr.Width / 2, textAlign.Y - title.mtsnr.Height / 2, title.mtsnr.Width, title.mtsnr.Height);

                                    if (autoplacementSeriesTitle == false)
                                    {
                                        title.mtznt = new RectangleRD((int)rd_TextRect.Left, (int)rd_TextRect.Top, (int)rd_TextRect.Width, (int)rd_TextRect.Height);
                                        title.mtzny();
                                        title.mtznv = title.mtznt;
                                    }

                                    // Only non-polygon, non-band titles that are not in unlocked
                                    // auto-placement (mttnf) are drawn here and queued in a
                                    // destination list; the others get a null rdParamsTitle.
                                    if (autoplacementSeriesTitle == false && autoplacementType != jjkrq.mttnf)
                                    {
                                        // The value returned by mttdu is not kept here.
                                        this.m_rd.mttdu();
                                        // bounds_n spans the plot area mtxxn horizontally but only
                                        // this axis segment vertically. A title on a stacked
                                        // segment is always clipped to it, while the others use
                                        // limitToGraph against the whole plot area.
                                        RectangleRD bounds_n = new RectangleRD(this.m_viewXY.mtxxn.X, top, this.m_viewXY.mtxxn.Width, height);
                                        if (series.m_bLimitYToStackSegment)
                                            this.mtvpu(rd_TextRect, new PointFloat(0.5f, 0.5f), title.m_fill, true, bounds_n, title.m_dAngle,
                                                title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.mtubx, title.m_border.mtuby, false);
                                        else
                                            this.mtvpu(rd_TextRect, new PointFloat(0.5f, 0.5f), title.m_fill, limitToGraph, this.m_viewXY.mtxxn, title.m_dAngle,
                                                title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.mtubx, title.m_border.mtuby, false);

                                        // Mouse hightlight
                                        if (title == m_viewXY.mtxni.mtsbb)
                                            if (title.m_mouseHighlight != MouseHighlight.None)
                                                rdParamsTitle.mtsnw = this.mtvpy(title);

                                        // Shadow parameters are added before the title itself, so
                                        // they come ahead of it in the list that is later drawn.
                                        lst_dest.AddRange(title.m_shadow.mtxcn(rdParamsTitle));
                                        lst_dest.Add(rdParamsTitle);
                                    }
                                    else
                                    {
                                        rdParamsTitle = null;
                                    }

                                    jjkvt autoplacementStruct = null; // Placement struct.
                                    RectangleRD rect_bounds = new RectangleRD(title.mtznt.X, title.mtznt.Y, title.mtznt.Width, title.mtznt.Height);

                                    if (series is PointLineSeriesBase || series is BarSeries || series is StockSeries ||
                                        series is IntensitySeriesBase || series is LineCollection || series is BlockSeriesBase)
                                    {
                                        SeriesTitle title2D = null;
                                        if (series is PointLineSeriesBase)
                                            title2D = (series as PointLineSeriesBase).m_title;
                                        else if (series is BarSeries)
                                            title2D = (series as BarSeries).m_title;
                                        else if (series is StockSeries)
                                            title2D = (series as StockSeries).m_title;
                                        else if (series is IntensitySeriesBase)
                                            title2D = (series as IntensitySeriesBase).m_title;
                                        else if (series is LineCollection)
                                            title2D = (series as LineCollection).m_title;
                                        else if (series is BlockSeriesBase)
                                            title2D = (series as BlockSeriesBase).m_title;

                                        // For auto-placed titles, a jjkvt placement object is kept
                                        // on the title in mtzni. It is created once with default
                                        // position and mtsix alignments, and on later passes its
                                        // parameters are refreshed in place from the current
                                        // title, font and series.
                                        if (autoplacementType == jjkrq.mttnf || autoplacementType == jjkrq.mttne)
                                        {
                                            if (title2D.mtzni == null)
                                                title2D.mtzni = new jjkvt(new jjkoa(series, title2D, title2D.m_strTitleText, default(PointFloat), fnt,
                                                    title2D.mtsnw, jjkmq.mtsix, jjkmq.mtsix, title2D.m_dAngle, ref rect_bounds));
                                            else
                                            {
                                                title2D.mtzni.mtzmf.mtsnw = title2D.mtsnw;
                                                title2D.mtzni.mtzmf.mtsnz = title2D.m_dAngle;
                                                title2D.mtzni.mtzmf.mtsaa = fnt;
                                                title2D.mtzni.mtzmf.mtsob = series;
                                                title2D.mtzni.mtzmf.mtsnq = title2D.m_strTitleText;
                                                title2D.mtzni.mtzmf.mtsoc = title2D;

                                                // When the position is not locked, the stored point
                                                // is reset to NaN and mtzmk cleared, so no result
                                                // from an earlier pass is carried over.
                                                if (title2D.m_bLockAutoPosition == false)
                                                {
                                                    title2D.mtzni.mtzmi = new PointDouble2D(double.NaN, double.NaN);
                                                    title2D.mtzni.mtzmk = null;
                                                }
                                            }
                                            autoplacementStruct = title2D.mtzni;
                                        }
                                    }
                                    else if (series is ConstantLine)
                                    {
                                        var title2D = (series as ConstantLine).m_title;
                                        // Same create-or-refresh handling of mtzni as for the 2D
                                        // series titles, for auto-placed ConstantLine titles.
                                        if (autoplacementType == jjkrq.mttnf || autoplacementType == jjkrq.mttne)
                                        {
                                            if (title2D.mtzni == null)
                                                title2D.mtzni = new jjkvt(new jjkoa(series, title2D, title2D.m_strTitleText, default(PointFloat), fnt,
                                                    title2D.mtsnw, jjkmq.mtsix, jjkmq.mtsix, title2D.m_dAngle, ref rect_bounds));
                                            else
                                            {
                                                title2D.mtzni.mtzmf.mtsnw = title2D.mtsnw;
                                                title2D.mtzni.mtzmf.mtsnz = title2D.m_dAngle;
                                                title2D.mtzni.mtzmf.mtsaa = fnt;
                                                title2D.mtzni.mtzmf.mtsob = series;
                                                title2D.mtzni.mtzmf.mtsnq = title2D.m_strTitleText;
                                                title2D.mtzni.mtzmf.mtsoc = title2D;

                                                if (title2D.m_bLockAutoPosition == false)
                                                {
                                                    title2D.mtzni.mtzmi = new PointDouble2D(double.NaN, double.NaN);
                                                    title2D.mtzni.mtzmk = null;
                                                }
                                            }
                                            autoplacementStruct = title2D.mtzni;
                                        }
                                    }

                                    if (autoplacementType == jjkrq.mttnf)
                                    {
                                        if (autoplacementStruct != null)
                                            this.m_viewXY.m_autoLabelLocator.mttqv(autoplacementStruct);
                                    }
                                    else if (rdParamsTitle != null)
                                    {
                                        this.m_viewXY.m_autoLabelLocator.mtxpw(rdParamsTitle);
                                        this.m_viewXY.mtxnm.Add(rdParamsTitle);
                                    }
                                }
                            }
                        }
                        else
                        {   // Series isn't visible, but may still have a visible title for auto-placement.
                            // The title of an invisible series is still passed to mtxqz when its
                            // type is recognised, whether or not the title itself is visible.
                            BorderedFilledTitle title2D = null;
                            if (series is PointLineSeriesBase)
                                title2D = (series as PointLineSeriesBase).m_title;
                            else if (series is BarSeries)
                                title2D = (series as BarSeries).m_title;
                            else if (series is StockSeries)
                                title2D = (series as StockSeries).m_title;
                            else if (series is IntensitySeriesBase)
                                title2D = (series as IntensitySeriesBase).m_title;

                            else if (series is ConstantLine)
                                title2D = (series as ConstantLine).m_title;
                            else if (series is Band)
                                title2D = (series as Band).m_title;

                            else if (series is PolygonSeries)
                                title2D = (series as PolygonSeries).m_title;
                            else if (series is LineCollection)
                                title2D = (series as LineCollection).m_title;
                            else if (series is BlockSeriesBase)
                                title2D = (series as BlockSeriesBase).m_title;

                            if (title2D != null)
                                this.m_viewXY.m_autoLabelLocator.mtxqz(title2D);
                        }
                    }
                }

                // Titles with no clip limit are drawn in one mttdr call without any mttdv change,
                // then disposed and cleared.
                if (list_ld.Count > 0)
                {
                    this.m_rd.mttdr(list_ld, false);
                    ExtensionsClass.DisposeAllAndClear(list_ld);
                }

                if (list_normalYUpperStacking.Count > 0)
                {
                    // The value returned by mttdu is saved and passed back to mttdv after the
                    // loop, so the per-title mttdv calls do not carry over into later drawing.
                    RectangleRD state = this.m_rd.mttdu();

                    // Draw title for each normalYUpperStacking.
                    foreach (jjkoa rd in list_normalYUpperStacking)
                    {
                        // The owning series is found through the title stored on the parameters.
                        // Items whose lookup gives no SeriesBaseXY are not drawn but are still
                        // disposed below.
                        var series = ((rd.mtsoc as SeriesTitle).mtucu as SeriesBaseXY);
                        if (series != null)
                        {
                            // The default segment is the whole plot between the top and bottom
                            // margins, for example mturb 600, top margin 20 and bottom margin 40
                            // give height 600 − 20 − 40 = 540. It is replaced by the series'
                            // Y-axis segment when that axis is set.
                            float top = m_viewXY.m_iMarginTop;
                            float height = (this.mturb - top - m_viewXY.m_iMarginBottom);
                            if (series.mtwmw != null)
                                series.mtwmw.GetGraphSegmentTopAndHeight(out top, out height);

                            // Each stacked title is drawn singly with mttdt after mttdv is given
                            // its own segment rectangle, since titles in this list can belong to
                            // different segments.
                            this.m_rd.mttdv(new RectangleRD(m_viewXY.mtxxn.X, top, m_viewXY.mtxxn.Width, height));
                            this.m_rd.mttdt(rd);
                        }
                    }
                    this.m_rd.mttdv(state);

                    ExtensionsClass.DisposeAllAndClear(list_normalYUpperStacking);
                }

                // Titles limited inside the graph margins are drawn together with mttdv set to the
                // plot area mtxxn, then the saved value is restored and the list disposed.
                if (list_Ld.Count > 0)
                {   // Render the Strings
                    RectangleRD state = this.m_rd.mttdu();

                    this.m_rd.mttdv(m_viewXY.mtxxn);
                    this.m_rd.mttdr(list_Ld, false);
                    this.m_rd.mttdv(state);

                    ExtensionsClass.DisposeAllAndClear(list_Ld);
                }

            } // End check m_listYAxes != null
        }
        #endregion Methods 
    }
}
