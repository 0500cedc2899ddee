/*
 * Private drawing routines of the chart control for round views, all working through the shared
 * renderer m_rd. One routine builds a legend entry for a round series or sector (icon, text and
 * check box), one draws round series titles and another annotations. mtvmx renders a whole Smith
 * view by calling the grid, axis and other passes in a fixed order, then mtvna and mtvnc draw the
 * Smith axis grid, title, units, axis line and scale nib. Cached geometry stored on series,
 * sectors and axes is rebuilt when missing or when forced. Text items are collected into lists and
 * drawn in batches with mttdr.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM;

/// <summary>
/// Chart control.
/// </summary>
public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
{
    #region Private functions

    /// <summary>
    /// Draws one legend entry and records the entry's text and check-box rectangles on the item for
    /// later hit tests. Text objects are not drawn here; they are appended to the caller's texts
    /// list.
    /// </summary>
    private void mtvmu(Views.LegendBoxBase legendBox, object item, string text, ColorRD textColor, global::jjkol font, int checkBoxX, int checkBoxY, int checkBoxSize, int iconX, int iconY, int iconWidth, int iconHeight, int textX, int textY, bool showCheckBox, ref List<global::jjkoa> texts)
    {
        Views.ViewRound.ViewRoundBase view = null;
        // Returns before drawing anything, and before setting any hit rectangles, when mtuqc is
        // not a ViewRoundBase.
        if (!(mtuqc is Views.ViewRound.ViewRoundBase))
        {
            return;
        }
        view = mtuqc as Views.ViewRound.ViewRoundBase;
        // Only the icon depends on this flag; the text and check box below are handled either way.
        if (view.m_legendBox.m_bShowIcons)
        {
            bool scrolling = false;
            // A nonzero mtwpx on either scroll bar sets scrolling, which forces each cached icon
            // below to be rebuilt on every call, because the cached objects are built at a fixed
            // icon position.
            if (legendBox.m_horizontalScrollBar != null && legendBox.m_horizontalScrollBar.mtwpx != 0)
            {
                scrolling = true;
            }
            if (legendBox.m_verticalScrollBar != null && legendBox.m_verticalScrollBar.mtwpx != 0)
            {
                scrolling = true;
            }
            if (item is SeriesRound.SeriesBaseRound)
            {
                SeriesRound.SeriesBaseRound series = item as SeriesRound.SeriesBaseRound;
                if (item is SeriesPolar.AreaSeriesPolar)
                {
                    // The non-short-circuit | gives the same result as ||; the cached area icon is
                    // rebuilt when it is missing, when mtwmu is set or while scrolling.
                    if ((series.muarq == null || view.m_legendBox.mtwmu) | scrolling)
                    {
                        // The anchor x is the icon centre, using integer division: iconX 10 and
                        // iconWidth 25 give 22.
                        m_rd.mttdq(new PointFloat(0.5f, 0.5f), new PointFloat(iconX + iconWidth / 2, iconY), iconWidth, iconHeight, 0f, (item as SeriesPolar.AreaSeriesPolar).muasc, (item as SeriesPolar.AreaSeriesPolar).muasc, ref series.muarq);
                    }
                    // Every icon rectangle is centred vertically on iconY: iconY 100 and
                    // iconHeight 14 give a top of 93.
                    RectangleRD areaRect = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    // Drawing happens only when mtvtb accepts the rectangle, which it receives by
                    // ref.
                    if (mtvtb(legendBox, ref areaRect, false))
                    {
                        // The value read before drawing is passed back to mttdv afterwards, so the
                        // rectangle set for this icon does not carry over to later items.
                        RectangleRD savedClip = m_rd.mttdu();
                        m_rd.mttdv(areaRect);
                        m_rd.mttde(series.muarq);
                        m_rd.mttdv(savedClip);
                    }
                }
                if (series.m_bLineVisible)
                {
                    if ((series.mtzrq == null || view.m_legendBox.mtwmu) | scrolling)
                    {
                        // The existing cached line is passed to jjksk.mttrk before being replaced
                        // by a new one.
                        global::jjksk.mttrk(ref series.mtzrq);
                        // The legend line is a horizontal segment from iconX to iconX + iconWidth
                        // at iconY, using the series' own width, pattern, anti-aliasing and
                        // colour.
                        series.mtzrq = m_rd.mttel(iconWidth, new PointFloat[] { new PointFloat(iconX, iconY), new PointFloat(iconX + iconWidth, iconY) }, false, (float)series.m_lineStyle.m_dWidth, global::jjkrh.mttmf(series.m_lineStyle.m_enumPattern), (global::jjkmx)series.m_lineStyle.m_enumAntiAliasing, series.m_lineStyle.mtsnw.mtssf(), global::jjkna.mtskj, true, false);
                    }
                    RectangleRD lineRect = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    if (mtvtb(legendBox, ref lineRect, false))
                    {
                        RectangleRD savedClip = m_rd.mttdu();
                        m_rd.mttdv(lineRect);
                        m_rd.mttde(series.mtzrq);
                        m_rd.mttdv(savedClip);
                    }
                }
                if (series.m_bPointsVisible)
                {
                    if (series.m_pointStyle.m_enumShape == Shape.Bitmap)
                    {
                        // A negative mtqro means no bitmap has been created yet; it is also
                        // recreated when mtrqc returns true for the stored value.
                        if (series.m_pointStyle.mtqro < 0 || m_rd.mtrqc(series.m_pointStyle.mtqro))
                        {
                            series.m_pointStyle.mtqro = m_rd.mtqig(series.m_pointStyle.mtubm, series.m_pointStyle.m_iBitmapAlphaLevel);
                        }
                    }
                    if ((series.muakd == null || view.m_legendBox.mtwmu) | scrolling)
                    {
                        // The series point style is shared with plot drawing, so its size is
                        // saved, shrunk for the icon and restored after the marker is built.
                        float pointWidth = (float)series.m_pointStyle.m_dWidth;
                        float pointHeight = (float)series.m_pointStyle.m_dHeight;
                        // Markers are two thirds of the icon size: a 24 by 15 icon gives a 16 by
                        // 10 marker.
                        series.m_pointStyle.m_dWidth = 2.0 * iconWidth / 3.0;
                        series.m_pointStyle.m_dHeight = 2.0 * iconHeight / 3.0;
                        m_rd.mttdy(ref series.muakd, new PointFloat[] { new PointFloat(iconX + iconWidth / 2, iconY) }, global::jjkrh.mttlf(series.m_pointStyle), !series.m_bUserInteraction, false, null, PointColoringTarget.Off);
                        series.m_pointStyle.m_dWidth = pointWidth;
                        series.m_pointStyle.m_dHeight = pointHeight;
                    }
                    RectangleRD pointRect = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    if (mtvtb(legendBox, ref pointRect, false))
                    {
                        RectangleRD savedClip = m_rd.mttdu();
                        m_rd.mttdv(pointRect);
                        // mtten is switched on only around the marker draw and switched off again
                        // right after.
                        m_rd.mtten(true);
                        m_rd.mttde(series.muakd);
                        m_rd.mtten(false);
                        m_rd.mttdv(savedClip);
                    }
                }
            }
            else if (item is SeriesPolar.Sector)
            {
                SeriesPolar.Sector sector = item as SeriesPolar.Sector;
                // Unlike the series branches, this uses short-circuit ||; the old icon fill is
                // disposed before a new one replaces it.
                if (sector.m_fillLegendIcon == null || view.m_legendBox.mtwmu || scrolling)
                {
                    if (sector.m_fillLegendIcon != null)
                    {
                        sector.m_fillLegendIcon.Dispose();
                    }
                    // The icon fill is made from the sector's fill with Fill.mtubs, so the
                    // sector's own fill is not changed.
                    sector.m_fillLegendIcon = Fill.mtubs(sector.m_fill, true);
                    if (sector.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                    {
                        // A bitmap fill is set to Stretch so the image covers the small icon.
                        sector.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }
                }
                RectangleRD sectorRect = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                if (mtvtb(legendBox, ref sectorRect, false))
                {
                    // The fill is inset by 3 pixels on each side: iconX 10 and width 20 give a
                    // fill from x 13 with width 14, while sectorRect is passed in as well.
                    mtvpt(new RectangleRD(iconX + 3, (int)sectorRect.Y, iconWidth - 6, iconHeight), sector.m_fillLegendIcon, true, sectorRect);
                }
            }
        }
        if (item is SeriesRound.SeriesBaseRound)
        {
            SeriesRound.SeriesBaseRound roundSeries = item as SeriesRound.SeriesBaseRound;
            // && binds tighter than ||, so the highlight colour is used when the item is hovered
            // with the legend option on, or whenever IsHighlighted() is true.
            if (roundSeries.mtwlw == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || roundSeries.IsHighlighted())
            {
                textColor = legendBox.mtxfr;
            }
        }
        else if (item is SeriesPolar.Sector)
        {
            SeriesPolar.Sector highlightSector = item as SeriesPolar.Sector;
            if (highlightSector.mtwlw == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || highlightSector.IsHighlighted())
            {
                textColor = legendBox.mtxfr;
            }
        }
        // The text is measured unclipped first; textRect is then clipped against the legend box by
        // mtvtb.
        RectangleRD textSize = mtuvd(text, font);
        RectangleRD textRect = new RectangleRD(textX, textY, textSize.Width, textSize.Height);
        if (mtvtb(legendBox, ref textRect, false))
        {
            // When clipping left less width than the text needs, mtvsz shortens the text to fit
            // textRect.
            if (textRect.Width < textSize.Width)
            {
                mtvsz(ref text, font, mtuvd, ref textRect, textX);
            }
            // The stored hit rectangle is shifted up by half the text height, and each coordinate
            // is truncated to an int.
            if (item is SeriesRound.SeriesBaseRound)
            {
                (item as SeriesRound.SeriesBaseRound).mtyio.mtxki = new RectangleRD((int)textRect.X, (int)textRect.Y - textSize.Height / 2f, (int)textRect.Width, (int)textRect.Height);
            }
            else if (item is SeriesPolar.Sector)
            {
                (item as SeriesPolar.Sector).mtyio.mtxki = new RectangleRD((int)textRect.X, (int)textRect.Y - textSize.Height / 2f, (int)textRect.Width, (int)textRect.Height);
            }
            // The text anchor is lowered by half of textSize.Y from textY.
            texts.Add(new global::jjkoa(legendBox, null, text, new PointFloat(textX, textY + textSize.Y / 2), font, textColor, global::jjkmq.mtrvx, global::jjkmq.mtsix, 0.0, ref textRect));
        }
        else if (item is SeriesRound.SeriesBaseRound)
        {
            (item as SeriesRound.SeriesBaseRound).mtyio.mtxki = RectangleRD.Empty;
        }
        else if (item is SeriesPolar.Sector)
        {
            (item as SeriesPolar.Sector).mtyio.mtxki = RectangleRD.Empty;
        }
        // The check-box hit rectangle is stored even when the box is clipped away and not drawn.
        if (showCheckBox)
        {
            // The check state comes from the item's m_bVisible; it stays false for any item that
            // is neither a round series nor a sector.
            bool visible = false;
            if (item is SeriesRound.SeriesBaseRound)
            {
                visible = (item as SeriesRound.SeriesBaseRound).m_bVisible;
                (item as SeriesRound.SeriesBaseRound).mtyio.mtxkh = new RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
            }
            else if (item is SeriesPolar.Sector)
            {
                visible = (item as SeriesPolar.Sector).m_bVisible;
                (item as SeriesPolar.Sector).mtyio.mtxkh = new RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
            }
            RectangleRD checkRect = new RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
            if (mtvtb(legendBox, ref checkRect, false))
            {
                RectangleRD savedClip = m_rd.mttdu();
                m_rd.mttdv(checkRect);
                // The check box uses the view's legend colours and check-mark style, with visible
                // as its state.
                m_rd.mttec(checkBoxX, checkBoxY, checkBoxSize, legendBox.mtxfy, visible, view.m_legendBox.mtxfs, view.m_legendBox.mtxft, view.m_legendBox.m_checkMarkStyle);
                m_rd.mttdv(savedClip);
            }
        }
    }

    /// <summary>
    /// Draws a round series title and its shadow texts, and records them in view.mtyjh.
    /// </summary>
    private void mtvmv(Axes.AxisRoundBase axis, Views.ViewRound.RoundItemBase item)
    {
        if (item.mtyip != item.mtyip)
        {
            return;
        }
        PointFloat position = item.mtyip;
        Titles.RoundSeriesTitle title = item.m_title;
        Views.ViewRound.ViewRoundBase view = axis.m_ViewBase;
        List<global::jjkoa> texts = new List<global::jjkoa>();
        // The title's text size is measured only while mtsnr is Empty and is reused on later
        // frames.
        if (title.mtsnr == RectangleRD.Empty)
        {
            title.mtsnr = mtuvd(title.m_strTitleText, title.mtsaa);
        }
        PointFloat textPosition = new PointFloat(position.X + title.m_pointOffset.m_iX, position.Y + title.m_pointOffset.m_iY);
        global::jjkmq alignHorizontal = global::jjkmq.mtsix;
        global::jjkmq alignVertical = global::jjkmq.mtsix;
        // When mtwmu is set, the axis computes the position and the offset-based position above is
        // ignored.
        if (title.mtwmu)
        {
            textPosition = axis.muelb(title);
        }
        global::jjkoa titleText = new global::jjkoa(title, title, title.m_strTitleText, textPosition, title.mtsaa, title.mtsnw, alignHorizontal, alignVertical, title.m_dAngle, ref title.mtsnr);
        // The highlight colour applies only when this title is the view's mtxni.mtsbb and its
        // highlight is not Off.
        if (view.mtxni.mtsbb == (object)title && title.m_mouseHighlight != Highlight.Off)
        {
            titleText.mtsnw = mtvpy(title);
        }
        // Shadow texts are added to the batch ahead of the title text.
        texts.AddRange(title.m_shadow.mtxcn(titleText));
        texts.Add(titleText);
        PointFloat center = mtvij(titleText, mtuvd);
        // The box is centred on the point returned by mtvij and sized by the measured text.
        RectangleRD titleRect = new RectangleRD(center.X - title.mtsnr.Width / 2, center.Y - title.mtsnr.Height / 2, title.mtsnr.Width, title.mtsnr.Height);
        title.mtznt = new RectangleRD((int)titleRect.Left, (int)titleRect.Top, (int)titleRect.Width, (int)titleRect.Height);
        title.mtzny();
        // The fill and border are drawn before the text batch at the end, so the text is drawn
        // after them.
        mtvpu(titleRect, new PointFloat(0.5f, 0.5f), title.m_fill, false, RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.mtubx, title.m_border.mtuby, false);
        view.mtyjh.AddRange(texts);
        m_rd.mttdr(texts, false);
    }

    /// <summary>
    /// Adds nothing for a hidden annotation; otherwise its texts go through mtvfa into the caller's
    /// list.
    /// </summary>
    private void mtvmw(Annotations.AnnotationBase annotation, ref List<global::jjkoa> texts)
    {
        if (!annotation.m_bVisible)
        {
            return;
        }
        if (annotation.mudmg[0])
        {
            // When the first mudmg flag is set, mtyqa is called with -1, -1 and 0 before drawing.
            annotation.mtyqa(-1.0, -1.0, 0);
        }
        // The clip is reset to Empty before the annotation is drawn.
        m_rd.mttdv(RectangleRD.Empty);
        mtvfa(annotation, texts);
    }

    /// <summary>
    /// Renders one frame of the Smith view; mudzp is called on the renderer even when there is no
    /// view.
    /// </summary>
    private void mtvmx()
    {
        m_rd.mudzp();
        if (m_viewSmith == null)
        {
            return;
        }
        m_viewSmith.muegn(this);
        m_viewSmith.mtyju();
        if (m_viewSmith.mtxng.HasFlag(global::jjkrt.mttnp))
        {
            m_viewSmith.muehg();
        }
        // Anti-aliasing is enabled only for an anti-alias level above 1.
        m_rd.mtten(m_renderOptions.m_uiAntiAliasLevel > 1u);
        if (m_viewSmith.mtzeg())
        {
            m_viewSmith.muehf();
        }
        // An exception inside the pass is reported as a DrawingOfImageFailed warning and not
        // rethrown, so the cleanup after the catch still runs.
        try
        {
            if (mtuuo)
            {
                // The clip covers the view size mtxoc from the origin when mtuuo is set.
                RectangleRD clipRect = new RectangleRD(0, 0, m_viewSmith.mtxoc.X, m_viewSmith.mtxoc.Y);
                m_rd.mttdv(clipRect);
            }
            mtvez();
            global::jjkul titleLayout = m_viewSmith.mtynz(mtuui, mtuvd);
            m_rd.muefu(m_viewSmith.m_iMarginLeft, m_viewSmith.m_iMarginTop, m_viewSmith.m_iMarginRight, m_viewSmith.m_iMarginBottom);
            mtvmz();
            // The plot area read here is passed back to mtyjz after the drawing passes, undoing
            // any change they made to it.
            RectangleRD plotArea = m_viewSmith.mtyjz();
            mtvms(m_viewSmith);
            // The grid is drawn in two passes around the other series passes; mtvna draws it only
            // in the pass that matches the axis GridVisibilityOrder.
            mtvna(true);
            mtvnd();
            mtvne();
            mtvna(false);
            mtvmr(m_viewSmith);
            mtvnc();
            mtvnf();
            m_viewSmith.mtyjz(plotArea);
            m_viewSmith.mtxnq(m_rd, false);
            mtvnh();
            mtvni(titleLayout);
            // The data cursor is drawn only when the renderer check muduv passes, the cursor
            // exists and is visible, and mtuxi is true.
            if (m_rd != null && m_rd.muduv() && m_viewSmith != null && m_viewSmith.m_dataCursor != null && m_viewSmith.m_dataCursor.m_bVisible && mtuxi == true)
            {
                PointFloat cursorPosition = new PointFloat((float)mtutn.X, (float)mtutn.Y);
                m_viewSmith.m_dataCursor.muegn(m_viewSmith);
                mtvjo(m_viewSmith.m_dataCursor, cursorPosition, false);
            }
            m_viewSmith.mtqyw();
        }
        catch (Exception ex)
        {
            mtucv(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, ex.ToString(), ex.StackTrace, false, ex);
        }
        // Anti-aliasing is turned off again after the frame, whether or not drawing failed.
        m_rd.mtten(false);
        m_viewSmith.mtxnn();
        mtvhd(m_viewSmith);
    }

    /// <summary>
    /// Draws red guide lines over the area left after margins: a centre cross and the four edges,
    /// then each item in ViewSmith.mtyjd.
    /// </summary>
    private void mtvmy()
    {
        Thickness margins = m_viewSmith.Margins;
        // With mtxoc.X 400, left margin 20 and right margin 30, the width is 350 and centerX
        // becomes 195.
        RectangleRD area = new RectangleRD((float)margins.Left, (float)margins.Top, (float)(m_viewSmith.mtxoc.X - margins.Right - margins.Left), (float)(m_viewSmith.mtxoc.Y - margins.Bottom - margins.Top));
        float centerX = area.Width / 2 + area.Left;
        float centerY = area.Height / 2 + area.Top;
        mtvnb(new PointFloat(centerX, area.Top), new PointFloat(centerX, area.Bottom), ColorRD.Red);
        mtvnb(new PointFloat(area.Left, centerY), new PointFloat(area.Right, centerY), ColorRD.Red);
        mtvnb(new PointFloat(area.Left, area.Top), new PointFloat(area.Left, area.Bottom), ColorRD.Red);
        mtvnb(new PointFloat(area.Left, area.Top), new PointFloat(area.Right, area.Top), ColorRD.Red);
        mtvnb(new PointFloat(area.Left, area.Bottom), new PointFloat(area.Right, area.Bottom), ColorRD.Red);
        mtvnb(new PointFloat(area.Right, area.Top), new PointFloat(area.Right, area.Bottom), ColorRD.Red);
        if (ViewSmith.mtyjd != null)
        {
            foreach (global::jjksk drawItem in ViewSmith.mtyjd)
            {
                m_rd.mttde(drawItem);
            }
        }
    }

    /// <summary>
    /// Copies the view's mtyiu into mtuyb.
    /// </summary>
    private void mtvmz()
    {
        mtuyb = m_viewSmith.mtyiu;
    }

    /// <summary>
    /// Draws the Smith axis grid and its line items in the pass whose behindSeries flag matches the
    /// axis GridVisibilityOrder.
    /// </summary>
    private void mtvna(bool behindSeries)
    {
        Axes.AxisSmith axis = m_viewSmith.Axis;
        if (!axis.m_bVisible)
        {
            return;
        }
        // draw is true when behindSeries is true and the order is BehindSeries, or when both are
        // false.
        bool draw = behindSeries == (axis.GridVisibilityOrder == GridVisibilityOrder.BehindSeries);
        // mucwl runs whenever mudby is set, before the pass check, so it can run in the pass that
        // does not draw.
        if (axis.mudby)
        {
            axis.mucwl();
        }
        if (!draw)
        {
            return;
        }
        m_rd.mtten(axis.m_bAntialiasing);
        if (axis.mudaw != null)
        {
            foreach (global::jjksk gridLine in axis.mudaw)
            {
                m_rd.mttde(gridLine);
            }
        }
        if (axis.mudax != null)
        {
            foreach (global::jjksk gridLine in axis.mudax)
            {
                m_rd.mttde(gridLine);
            }
        }
        m_rd.mttde(axis.mudau);
        m_rd.mttde(axis.mudav);
        if (axis.mucyf != null)
        {
            m_rd.mttde(axis.mucyf);
        }
        // The angular grid is drawn only when its options exist and are visible.
        if (axis.m_gridOptionsAngular != null && axis.m_gridOptionsAngular.m_bVisible && axis.mucyd != null)
        {
            m_rd.mttde(axis.mucyd);
        }
        if (axis.mucye != null)
        {
            m_rd.mttde(axis.mucye);
        }
        if (axis.mucyi != null)
        {
            // Grid label texts are drawn as one batch.
            m_rd.mttdr(axis.mucyi, false);
        }
    }

    /// <summary>
    /// Draws a single line segment in the given colour, used by the guide lines.
    /// </summary>
    internal void mtvnb(PointFloat start, PointFloat end, ColorRD color)
    {
        PointFloat[] points = new PointFloat[] { start, end };
        global::jjksk line = m_rd.mudwd(points, false, 5f, global::jjkmw.mtsiy, 1, global::jjkmx.mtpzm, color.mtssf(), global::jjkna.mtskj, false, false, true);
        m_rd.mttde(line);
        // The line object is temporary and disposed right after drawing.
        line.Dispose();
    }

    /// <summary>
    /// Draws the Smith axis title, units, axis line and, when mouse scaling is on, the scale nib.
    /// </summary>
    private void mtvnc()
    {
        Views.ViewSmith.ViewSmith view = m_viewSmith;
        Axes.AxisSmith axis = view.Axis;
        if (axis == null)
        {
            return;
        }
        if (!axis.Visible)
        {
            // For a hidden axis, muday is cleared before returning.
            axis.muday.Clear();
            return;
        }
        PointFloat center = view.mtykg;
        double radius = view.mtykh;
        // Both angles are zero, so the angle added to the title and units is 0 degrees and they
        // are drawn at their own m_dAngle.
        double startAngle = 0;
        double baseAngle = startAngle;
        axis?.muegn(view);
        view.mtyjg.Clear();
        List<global::jjkoa> texts = new List<global::jjkoa>();
        double angle = baseAngle + startAngle;
        if (axis.m_title != null && axis.m_title.m_bVisible)
        {
            // The title size is measured once and cached in mtsnr while it is Empty.
            if (axis.m_title.mtsnr == RectangleRD.Empty)
            {
                axis.m_title.mtsnr = mtuvd(axis.m_title.m_strTitleText, axis.m_title.mtsaa);
            }
            global::jjkoa titleText = mtvmt(view, axis, axis.m_title, center, radius, angle, 0.0, ref texts);
            view.mtyjg.AddRange(texts);
            PointFloat titleCenter = mtvij(titleText, mtuvd);
            RectangleRD titleRect = new RectangleRD(titleCenter.X - axis.m_title.mtsnr.Width / 2, titleCenter.Y - axis.m_title.mtsnr.Height / 2, axis.m_title.mtsnr.Width, axis.m_title.mtsnr.Height);
            axis.m_title.mtznt = new RectangleRD((int)titleRect.Left, (int)titleRect.Top, (int)titleRect.Width, (int)titleRect.Height);
            axis.m_title.mtzny();
            double titleAngle = axis.m_title.m_dAngle;
            titleAngle += MathRoutines.RadiansAsDegrees(angle);
            // The box is drawn centred at its middle and rotated by titleAngle, which is stored in
            // m_dDrawAngle for later use.
            mtvpu(titleRect, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty, titleAngle, axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.mtubx, axis.m_title.m_border.mtuby, false);
            axis.m_title.m_dDrawAngle = titleAngle;
        }
        if (axis.m_units != null && axis.m_units.m_bVisible)
        {
            if (axis.m_units.mtsnr == RectangleRD.Empty)
            {
                axis.m_units.mtsnr = mtuvd(axis.m_units.m_strTitleText, axis.m_units.mtsaa);
            }
            global::jjkoa unitsText = mtvmt(view, axis, axis.m_units, center, radius, angle, 0.0, ref texts);
            view.mtyjg.AddRange(texts);
            PointFloat unitsCenter = mtvij(unitsText, mtuvd);
            RectangleRD unitsRect = new RectangleRD(unitsCenter.X - axis.m_units.mtsnr.Width / 2, unitsCenter.Y - axis.m_units.mtsnr.Height / 2, axis.m_units.mtsnr.Width, axis.m_units.mtsnr.Height);
            axis.m_units.mtznt = new RectangleRD((int)unitsRect.Left, (int)unitsRect.Top, (int)unitsRect.Width, (int)unitsRect.Height);
            axis.m_units.mtzny();
            double unitsAngle = axis.m_units.m_dAngle + MathRoutines.RadiansAsDegrees(angle);
            mtvpu(unitsRect, new PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, RectangleRD.Empty, unitsAngle, axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.mtubx, axis.m_units.m_border.mtuby, false);
            axis.m_units.m_dDrawAngle = unitsAngle;
        }
        // muela runs when mucya is set, before the axis line is drawn.
        if (axis.mucya)
        {
            axis.muela();
        }
        m_rd.mtten(axis.m_bAntialiasing);
        if (axis.m_bDiamAxisLineVisible)
        {
            if (axis.mucyg != null)
            {
                m_rd.mttde(axis.mucyg);
            }
            PointFloat origin = new PointFloat(0.5f, 0.5f);
            PointFloat location = new PointFloat(axis.mucyj.X, axis.mucyj.Y);
            SizeFloat size = new SizeFloat(axis.mucyj.Width, axis.mucyj.Height);
            ColorRD color = axis.mucsd;
            // Interactive highlighting applies only when the axis allows user interaction and its
            // highlight is not Off.
            if (axis.m_bUserInteraction && axis.m_mouseHighlight != Highlight.Off)
            {
                // && binds tighter than ||: the highlight case is mtxcg equal to muczt, or a mucqy
                // mouse-over with mtxcg mucsc while mouse scaling is allowed.
                if (axis.mtxcg == Axes.AxisRoundBase.conas.muczt || axis.m_mouseOverState == Axes.AxisRoundBase.conat.mucqy && axis.mtxcg == Axes.AxisRoundBase.conas.mucsc && axis.m_bAllowMouseScaling)
                {
                    switch (axis.m_mouseHighlight)
                    {
                        case Highlight.Simple:
                            {
                                color = axis.mucsd.mtssg(ColorRD.White, 50);
                                break;
                            }
                        case Highlight.Blink:
                            {
                                // Each Blink draw increments mtuqz and mixes the colour with
                                // mtuqh.
                                mtuqz++;
                                color = axis.mucsd.mtssg(mtuqh, 50);
                                break;
                            }
                    }
                }
                else
                {
                    // For highlight values other than Simple and Blink in the case above, the
                    // colour stays mucsd unchanged; in all other cases it is mixed with Black at
                    // 50.
                    color = axis.mucsd.mtssg(ColorRD.Black, 50);
                }
            }
            else
            {
                color = axis.mucsd.mtssg(ColorRD.Black, 50);
            }
            // The axis line rectangle mucyj is drawn rotated by AmplitudeAxisRenderedAngle around
            // its centre.
            m_rd.mudyq(origin, location, size, color, color, global::jjkmp.mtrbe, axis.AmplitudeAxisRenderedAngle, global::jjknb.mtskl, 0.0f, axis.mucsd, axis.mucsd);
            if (axis.m_bAllowMouseScaling)
            {
                location = new PointFloat(axis.mucyl.Left, axis.mucyl.Top);
                origin = new PointFloat(0.5f, 0.5f);
                size = new SizeFloat(axis.mucyk.Size.Width, axis.mucyk.Size.Height);
                // The scale nib is mixed with White when it is hovered or active with user
                // interaction on, and with Black otherwise.
                if (axis.m_bUserInteraction && (axis.mtxcg == Axes.AxisRoundBase.conas.muczw || axis.m_mouseOverState == Axes.AxisRoundBase.conat.muczz && axis.mtxcg == Axes.AxisRoundBase.conas.mucsc))
                {
                    color = axis.m_scaleNib.mtsnw.mtssg(ColorRD.White, 50);
                }
                else
                {
                    color = axis.m_scaleNib.mtsnw.mtssg(ColorRD.Black, 50);
                }
                // The size taken from mucyl replaces the one set from mucyk, so mucyl gives both
                // the nib position and size.
                size = new SizeFloat(axis.mucyl.Size.Width, axis.mucyl.Size.Height);
                m_rd.mudyq(origin, location, size, color, color, global::jjkmp.mtrbe, axis.m_dAngleScaleNib, global::jjknb.mtskl, 1.0f, axis.m_scaleNib.mtsnw, axis.m_scaleNib.mtsnw);
            }
        }
        // The title and units texts are batched together and drawn only if there are any.
        if (0 < texts.Count)
        {
            m_rd.mttdr(texts, false);
        }
    }
    #endregion
}
