/*
 * Draws one series row of a chart legend box: an icon shaped like the series, its title text and,
 * optionally, a visibility check box. The icon branch is chosen by the runtime type of the series,
 * and most branches keep the built icon geometry cached on the series object so later frames only
 * redraw it. A cached icon is rebuilt when it is missing, or when the legend box is being dragged
 * or one of its scroll bars is not idle, because the icon coordinates are baked into the draw
 * data. Every drawing step saves the renderer clip rectangle (and anti-alias state where it
 * changes it), narrows it to the legend client area and restores it afterwards. Title text is not
 * drawn here: it is appended to the caller's batch list, and the visible title and check box
 * rectangles are stored on the series for later use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Xps;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using L = ElvaRo.WPF;
using M = ElvaRo.RenderingDefinitions;
using REs = ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Views.View3D;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Methods Private

        /// <summary>
        /// Icon geometry comes from the caller: the icon line runs horizontally at iconY from iconX
        /// to iconX + iconWidth, and filled icons span iconY - iconHeight / 2 to iconY + iconHeight
        /// / 2. The color parameter may be replaced by the highlight color before the text is
        /// queued. listBatchTexts receives at most one new item, and only when part of the title is
        /// inside the client area.
        /// </summary>
        private void DrawLegendBoxSeriesItem(LegendBoxBase legendBoxBase, SeriesBaseXY sb, string text, M.ColorRD color, M.SharedFont font, int checkBoxX, int checkBoxY, int checkBoxSize, int iconX, int iconY, int iconWidth, int iconHeight, int textX, int textY, bool drawCheckBox, ref List<M.BatchTextDrawItem> listBatchTexts)
        {
            // When icons are hidden, everything down to the text step is skipped, but the title
            // and check box are still handled below.
            if(legendBoxBase.m_bShowIcons)
            {
                // Becomes true if either scroll bar is in any state other than Idle; a null scroll
                // bar counts as idle. It forces cached icon draw data to be rebuilt while the
                // content is moving.
                bool bLegendBoxScrollActive = false;
                if(legendBoxBase.m_horizontalScrollBar != null)
                {
                    if(legendBoxBase.m_horizontalScrollBar.m_eState != ScrollBarBase.ScrollBarState.Idle)
                        bLegendBoxScrollActive = true;
                }
                if(legendBoxBase.m_verticalScrollBar != null)
                {
                    if(legendBoxBase.m_verticalScrollBar.m_eState != ScrollBarBase.ScrollBarState.Idle)
                        bLegendBoxScrollActive = true;
                }
                // Area and high-low series derive from PointLineSeriesBase but are excluded here,
                // so they fall through to later branches; HighLowSeries is picked up by the
                // HighLowSeriesBase branch.
                if(sb is PointLineSeriesBase && !(sb is AreaSeries) && !(sb is HighLowSeries))
                {
                    PointLineSeriesBase psb = sb as PointLineSeriesBase;
                    // Line and point parts of the icon are independent: a series with both visible
                    // gets a line with a marker on top, drawn in that order.
                    if(psb.m_bLineVisible)
                    {
                        // Rebuild condition shared by most branches: no cached data yet, the box
                        // is being dragged, or a scroll bar is active. Otherwise the previous draw
                        // data, built at the previous icon position, is reused as is.
                        if(psb.m_ddLegendIconLine == null || legendBoxBase.m_bDraggedByUser || bLegendBoxScrollActive)
                        {
                            // A two-point horizontal segment across the full icon width, e.g.
                            // iconX 10, iconY 40, iconWidth 20 gives (10,40) to (30,40).
                            M.PointFloat[] piaLegendIconLine = new M.PointFloat[2];
                            piaLegendIconLine[0] = new M.PointFloat(iconX, iconY);
                            piaLegendIconLine[1] = new M.PointFloat(iconX + iconWidth, iconY);
                            bool bScatterMode = false;
                            REs.DrawData.DisposeAndNull(ref psb.m_ddLegendIconLine);
                            // The series' own width, pattern, anti-aliasing and color are used,
                            // but joint mitering is forced to Mitered regardless of the series
                            // setting.
                            psb.m_ddLegendIconLine = m_rd.MakeLegendIconLineDrawData(iconWidth, piaLegendIconLine, bScatterMode, (float)psb.m_lineStyle.m_dWidth, (M.LinePattern)psb.m_lineStyle.m_enumPattern, (M.LineAntialias)psb.m_lineStyle.m_enumAntiAliasing, psb.m_lineStyle.m_color.ToArgb(), M.LineJointMitering.Mitered, true, false);
                        }
                        // The client rectangle is recomputed for each draw; a zero or negative
                        // width or height means there is no room, and drawing is skipped while the
                        // cached data is kept.
                        M.RectangleRD rectLegendBox2 = CalculateLegendBoxClientAreaRectangle(legendBoxBase, false);
                        if(rectLegendBox2.Width > 0 && rectLegendBox2.Height > 0)
                        {
                            // The previous clip is saved and put back so that drawing done by the
                            // caller after this method is not limited to the legend client area.
                            M.RectangleRD rectBak = m_rd.GetClipRect();
                            m_rd.SetClipRect(rectLegendBox2);
                            m_rd.DrawWithDrawData(psb.m_ddLegendIconLine);
                            m_rd.SetClipRect(rectBak);
                        }
                    }
                    // The marker is built from the series' point style, temporarily resized to fit
                    // the icon, and drawn at the icon's horizontal center.
                    if(psb.m_bPointsVisible)
                    {
                        // For bitmap points a texture handle below zero, or one the renderer
                        // reports as disposed, is recreated from the stored bitmap data before the
                        // marker draw data is built.
                        if(psb.m_pointStyle.m_enumShape == Shape.Bitmap)
                        {
                            //Update custom texture if texture has been lost.
                            if(psb.m_pointStyle.m_textureIcon < 0 || m_rd.IsTextureDisposed(psb.m_pointStyle.m_textureIcon))
                            {
                                psb.m_pointStyle.m_textureIcon = m_rd.CreateTexture(psb.m_pointStyle.m_bitmapData, psb.m_pointStyle.m_iBitmapAlphaLevel);
                            }
                        }
                        if(psb.m_ddLegendIconPoint == null || legendBoxBase.m_bDraggedByUser || bLegendBoxScrollActive)
                        {
                            // The original sizes are saved because the point style object is
                            // modified in place below and must be restored so the series' plot
                            // markers keep their real size.
                            float dOriginalWidth = (float)psb.m_pointStyle.m_dWidth;
                            float dOriginalHeight = (float)psb.m_pointStyle.m_dHeight;
                            float dOriginalBorderWidth = (float)psb.m_pointStyle.m_dBorderWidth;
                            // Float division, so a zero height yields infinity or NaN rather than
                            // an exception.
                            float dRatio = dOriginalWidth / dOriginalHeight;
                            // Fits the marker into half the icon box while keeping its aspect
                            // ratio. Example: point 10x20 (ratio 0.5) in a 20x10 icon gives width
                            // 0.5*20*0.5 = 5 and height 0.5*10 = 5; point 20x10 (ratio 2) gives
                            // width 10 and height 0.5*10/2 = 2.5.
                            if(dRatio < 1)
                            {
                                psb.m_pointStyle.m_dWidth = 0.5f * iconWidth * dRatio;
                                psb.m_pointStyle.m_dHeight = 0.5f * iconHeight;
                            }
                            else
                            {
                                psb.m_pointStyle.m_dWidth = 0.5f * iconWidth;
                                psb.m_pointStyle.m_dHeight = 0.5f * iconHeight / dRatio;
                            }
                            // Any nonzero border is drawn 2 pixels wide in the icon; a zero border
                            // stays zero.
                            if(0 < psb.m_pointStyle.m_dBorderWidth)
                            {
                                psb.m_pointStyle.m_dBorderWidth = 2;
                            }
                            // Marker anchor starts at the icon's left end on the line's y; flag
                            // shapes shift it below.
                            int x0 = iconX;
                            int y0 = iconY;
                            // Flag shapes are offset by a quarter of the icon height rotated by
                            // the flag angle, so the drawn flag stays roughly over the icon.
                            if(psb.m_pointStyle.m_enumShape == Shape.Flag || psb.m_pointStyle.m_enumShape == Shape.FlagLightning)
                            {
                                //transform the current pointer coordinates according to the arrow rotation angle
                                float dAngle = (float)MathRoutines.DegreesAsRadians(psb.m_pointStyle.m_dAngle);
                                // Example at angle 0 with iconHeight 16: the rotated vector stays
                                // (0,16), a quarter is (0,4), so x0 is unchanged and y0 moves down
                                // by 4.
                                SharpDX.Vector2 position = new SharpDX.Vector2(0, iconHeight);
                                SharpDX.Vector4 transformedPos = SharpDX.Vector2.Transform(position, SharpDX.Matrix.RotationZ(dAngle));
                                // The results are truncated to int when applied, so small
                                // fractions of a pixel are dropped.
                                position.X = transformedPos.X / 4;
                                position.Y = transformedPos.Y / 4;
                                x0 -= (int)position.X;
                                y0 += (int)position.Y;
                            }
                            if(psb.m_pointStyle.m_enumShape == Shape.Bitmap && psb.m_pointStyle.m_textureIcon < 0)
                            {
                                psb.m_pointStyle.m_textureIcon = m_rd.CreateTexture(psb.m_pointStyle.m_bitmapData, psb.m_pointStyle.m_iBitmapAlphaLevel);
                            }
                            // One-element point list, centered horizontally: for iconX 10 and
                            // iconWidth 20 the marker sits at x 20.
                            M.PointFloat[] legendIconPointArray = new M.PointFloat[1];
                            legendIconPointArray[0] = new M.PointFloat(x0+iconWidth/2, y0);
                            // The builder gets the existing cached draw data by ref and replaces
                            // its contents with the new marker geometry.
                            m_rd.MakeShapeListDrawData(ref psb.m_ddLegendIconPoint, legendIconPointArray, InternalExtensions.ToPointShapeData(psb.m_pointStyle), true, false, null, PointColoringTarget.Off);
                            // Restores the user's sizes and border width right after the icon data
                            // is built, so the in-place edits above never outlive this block.
                            psb.m_pointStyle.m_dWidth = dOriginalWidth;
                            psb.m_pointStyle.m_dHeight = dOriginalHeight;
                            psb.m_pointStyle.m_dBorderWidth = dOriginalBorderWidth;
                        }
                        // Same client-area check as for the line; markers are clipped to the
                        // legend box.
                        M.RectangleRD rectBox = CalculateLegendBoxClientAreaRectangle(legendBoxBase, false);
                        if(rectBox.Width > 0 && rectBox.Height > 0)
                        {
                            M.RectangleRD rectBak = m_rd.GetClipRect();
                            // Markers are always drawn with anti-aliasing on; the previous
                            // renderer setting is restored afterwards.
                            bool bAA = m_rd.AntiAliasActive();
                            m_rd.EnableAntiAlias(true);
                            m_rd.SetClipRect(rectBox);
                            m_rd.DrawWithDrawData(psb.m_ddLegendIconPoint);
                            m_rd.SetClipRect(rectBak);
                            m_rd.EnableAntiAlias(bAA);
                        }
                    }
                }
                else
                if(sb is BlockSeriesBase)
                {
                    // Block series show a plain solid line in the series color, with the series
                    // line width and Normal anti-aliasing, when the series is visible.
                    BlockSeriesBase psb = sb as BlockSeriesBase;
                    if(psb.m_bVisible)
                    {
                        // Same rebuild rule as the point-line icon: missing, dragged, or
                        // scrolling.
                        if(psb.m_ddLegendIconLine == null || legendBoxBase.m_bDraggedByUser || bLegendBoxScrollActive)
                        {
                            M.PointFloat[] piaLegendIconLine = new M.PointFloat[2];
                            piaLegendIconLine[0] = new M.PointFloat(iconX, iconY);
                            piaLegendIconLine[1] = new M.PointFloat(iconX + iconWidth, iconY);
                            bool bScatterMode = false;
                            REs.DrawData.DisposeAndNull(ref psb.m_ddLegendIconLine);
                            psb.m_ddLegendIconLine = m_rd.MakeLegendIconLineDrawData(iconWidth, piaLegendIconLine, bScatterMode, (float)psb.m_dLineWidth, M.LinePattern.Solid, M.LineAntialias.Normal, psb.m_color.ToArgb(), M.LineJointMitering.Mitered, true, false);
                        }
                        M.RectangleRD rectLegendBox2 = CalculateLegendBoxClientAreaRectangle(legendBoxBase, false);
                        if(rectLegendBox2.Width > 0 && rectLegendBox2.Height > 0)
                        {
                            M.RectangleRD rectBak = m_rd.GetClipRect();
                            m_rd.SetClipRect(rectLegendBox2);
                            m_rd.DrawWithDrawData(psb.m_ddLegendIconLine);
                            m_rd.SetClipRect(rectBak);
                        }
                    }
                }
                else
                if(sb is LineCollection)
                {
                    LineCollection lc = sb as LineCollection;
                    // Line collections are always drawn, without a visibility test, using their
                    // own cached icon field.
                    if(lc.m_ddLegendBoxIcon == null || legendBoxBase.m_bDraggedByUser || bLegendBoxScrollActive)
                    {
                        M.PointFloat[] piaLegendIconLine = new M.PointFloat[2];
                        piaLegendIconLine[0] = new M.PointFloat(iconX, iconY);
                        piaLegendIconLine[1] = new M.PointFloat(iconX + iconWidth, iconY);
                        bool bScatterMode = false;
                        // Mitering is switched to Mitered only for the icon build and then set
                        // back, so the collection's own rendering keeps its configured joints.
                        M.LineJointMitering eOldMitering = lc.m_lineStyle.m_enumJointMitering;
                        lc.m_lineStyle.m_enumJointMitering = M.LineJointMitering.Mitered; //Don't use incompatible settings in this menial routine..
                        // The old data is disposed and the field is immediately replaced by the
                        // new result.
                        REs.DrawData.Dispose(lc.m_ddLegendBoxIcon);
                        lc.m_ddLegendBoxIcon = m_rd.MakeLegendIconLineDrawData(iconWidth, piaLegendIconLine, bScatterMode, (float)lc.m_lineStyle.m_dWidth, (M.LinePattern)lc.m_lineStyle.m_enumPattern, (M.LineAntialias)lc.m_lineStyle.m_enumAntiAliasing, lc.m_lineStyle.m_color.ToArgb(), lc.m_lineStyle.m_enumJointMitering, true, false);
                        lc.m_lineStyle.m_enumJointMitering = eOldMitering;
                    }
                    M.RectangleRD rectLegendBox2 = CalculateLegendBoxClientAreaRectangle(legendBoxBase, false);
                    if(rectLegendBox2.Width > 0 && rectLegendBox2.Height > 0)
                    {
                        M.RectangleRD rectBak = m_rd.GetClipRect();
                        m_rd.SetClipRect(rectLegendBox2);
                        m_rd.DrawWithDrawData(lc.m_ddLegendBoxIcon);
                        m_rd.SetClipRect(rectBak);
                    }
                }
                else
                if(sb is ConstantLine)
                {
                    // Constant lines draw a thicker icon line whose width depends on the icon
                    // height rather than on the line's own width.
                    ConstantLine cl = sb as ConstantLine;
                    if(cl.m_ddLegendIconLine == null || legendBoxBase.m_bDraggedByUser || bLegendBoxScrollActive)
                    {
                        // Both the mitering and the width are changed in the style object and
                        // restored after the build, so the constant line itself is still drawn
                        // with its real settings.
                        M.LineJointMitering eOldMitering = cl.m_lineStyle.m_enumJointMitering;
                        float dOldLineWidth = (float)cl.m_lineStyle.m_dWidth;
                        // Integer division: iconHeight 10 gives width 2, iconHeight 16 gives 4.
                        cl.m_lineStyle.m_dWidth = iconHeight / 4;
                        cl.m_lineStyle.m_enumJointMitering = M.LineJointMitering.Mitered; //Don't use incompatible settings in this menial routine..
                        REs.DrawData.DisposeAndNull(ref cl.m_ddLegendIconLine);
                        M.PointFloat[] piaLegendIconLine = new M.PointFloat[2];
                        piaLegendIconLine[0] = new M.PointFloat(iconX, iconY);
                        piaLegendIconLine[1] = new M.PointFloat(iconX + iconWidth, iconY);
                        bool bScatterMode = false;
                        cl.m_ddLegendIconLine = m_rd.MakeLegendIconLineDrawData(iconWidth, piaLegendIconLine, bScatterMode, (float)cl.m_lineStyle.m_dWidth, (M.LinePattern)cl.m_lineStyle.m_enumPattern, (M.LineAntialias)cl.m_lineStyle.m_enumAntiAliasing, cl.m_lineStyle.m_color.ToArgb(), cl.m_lineStyle.m_enumJointMitering, true, false);
                        cl.m_lineStyle.m_enumJointMitering = eOldMitering;
                        cl.m_lineStyle.m_dWidth = dOldLineWidth;
                    }
                    M.RectangleRD rectLegendBox2 = CalculateLegendBoxClientAreaRectangle(legendBoxBase, false);
                    if(rectLegendBox2.Width > 0 && rectLegendBox2.Height > 0)
                    {
                        M.RectangleRD rectBak = m_rd.GetClipRect();
                        m_rd.SetClipRect(rectLegendBox2);
                        m_rd.DrawWithDrawData(cl.m_ddLegendIconLine);
                        m_rd.SetClipRect(rectBak);
                    }
                }
                else
                if(sb is BarSeries)
                {
                    BarSeries bs = sb as BarSeries;
                    // Bar icons keep a separate Fill copy that is rebuilt only when missing or
                    // while the box is dragged; scroll bar activity is not part of this test.
                    if(bs.m_fillLegendIcon == null || legendBoxBase.m_bDraggedByUser)
                    {
                        if(bs.m_fillLegendIcon != null) bs.m_fillLegendIcon.Dispose();
                        // A fresh Fill is created for the series, then its fields are copied from
                        // the series fill one by one; the bitmap fill is cloned so the icon can
                        // change its layout without touching the series.
                        bs.m_fillLegendIcon = new Fill(bs);
                        if(bs.m_fillLegendIcon.m_bitmapFill != null) bs.m_fillLegendIcon.m_bitmapFill.Dispose();
                        bs.m_fillLegendIcon.m_bitmapFill = BitmapFill.Clone(bs.m_fill.m_bitmapFill, true);
                        bs.m_fillLegendIcon.m_bitmapSmoothingFilter = bs.m_fill.m_bitmapSmoothingFilter;
                        bs.m_fillLegendIcon.m_color = bs.m_fill.m_color;
                        bs.m_fillLegendIcon.m_colorGradient = bs.m_fill.m_colorGradient;
                        bs.m_fillLegendIcon.m_dGradientDirection = bs.m_fill.m_dGradientDirection;
                        bs.m_fillLegendIcon.m_enumGradientFillType = bs.m_fill.m_enumGradientFillType;
                        bs.m_fillLegendIcon.m_enumStyle = bs.m_fill.m_enumStyle;
                        // A bitmap icon is stretched over the small icon rectangle instead of
                        // using the series' layout.
                        if(bs.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                            bs.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }
                    // Icon bounds centered vertically on iconY;
                    // CheckRectangleAgainstLegendBoxClientArea decides whether any of it is in the
                    // client area and, by ref, adjusts it for clipping.
                    M.RectangleRD rectClient = new M.RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    if(CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rectClient, false))
                    {
                        // The fill is inset 3 pixels on each side and uses the check box row for
                        // its height, clipped to the adjusted icon bounds.
                        DrawRectFill(new M.RectangleRD(iconX + 3, checkBoxY, iconWidth - 6, checkBoxSize), bs.m_fillLegendIcon, true, rectClient);
                        // A 2-pixel black baseline is added whose placement follows the bar
                        // orientation of the XY view.
                        if(m_viewXY.BarViewOptions.Orientation == BarsOrientation.Vertical)
                        {
                            M.RectangleRD rectClipBak = m_rd.GetClipRect();
                            M.RectangleRD rectClientArea = CalculateLegendBoxClientAreaRectangle(legendBoxBase, false);
                            m_rd.SetClipRect(rectClientArea);
                            // Vertical bars: a horizontal strip across the full icon width, 2
                            // pixels tall, at the bottom of the check box row.
                            m_rd.DrawRect(new M.RectangleRD(iconX, checkBoxY + checkBoxSize - 2, iconWidth, 2), M.ColorRD.Black);
                            m_rd.SetClipRect(rectClipBak);
                        }
                        else
                        {
                            M.RectangleRD rectClipBak = m_rd.GetClipRect();
                            M.RectangleRD rectClientArea = CalculateLegendBoxClientAreaRectangle(legendBoxBase, false);
                            m_rd.SetClipRect(rectClientArea);
                            // Horizontal bars: a 2-pixel vertical strip at the icon's left,
                            // iconWidth tall and centered on the check box; e.g. iconWidth 20 and
                            // checkBoxSize 12 start it 4 pixels above checkBoxY.
                            m_rd.DrawRect(new M.RectangleRD(iconX + 1, checkBoxY - (iconWidth - checkBoxSize) / 2, 2, iconWidth), M.ColorRD.Black);
                            m_rd.SetClipRect(rectClipBak);
                        }
                    }
                }
                else
                if(sb is Band)
                {
                    Band bs = sb as Band;
                    // Band icons copy the fill only once, when the cached copy is missing;
                    // dragging and scrolling do not rebuild it.
                    if(bs.m_fillLegendIcon == null)
                    {
                        // Fill.Clone is given true, and the clone is then changed only for its
                        // bitmap layout, leaving the band's own fill unchanged.
                        bs.m_fillLegendIcon = Fill.Clone(bs.m_fill, true);
                        if(bs.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                            bs.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }
                    M.RectangleRD rectClient = new M.RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    if(CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rectClient, false))
                    {
                        DrawRectFill(new M.RectangleRD(iconX + 3, checkBoxY, iconWidth - 6, checkBoxSize), bs.m_fillLegendIcon, true, rectClient);
                    }
                }
                else
                if(sb is StockSeries)
                {
                    StockSeries ss = sb as StockSeries;
                    // Up and down fills are cloned separately and lazily, each when its own cached
                    // copy is null.
                    if(ss.m_fillLegendIconUp == null)
                    {
                        ss.m_fillLegendIconUp = Fill.Clone(ss.m_fillUp, true);
                        if(ss.m_fillLegendIconUp.m_enumStyle == RectFillStyle.Bitmap)
                            ss.m_fillLegendIconUp.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }
                    if(ss.m_fillLegendIconDown == null)
                    {
                        ss.m_fillLegendIconDown = Fill.Clone(ss.m_fillDown, true);
                        if(ss.m_fillLegendIconDown.m_enumStyle == RectFillStyle.Bitmap)
                            ss.m_fillLegendIconDown.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }
                    // All stock icon parts are drawn only if the icon rectangle reaches the client
                    // area, and the fills are clipped to it.
                    M.RectangleRD rectClient = new M.RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    if(CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rectClient, false))
                    {
                        // Two bars side by side with a small gap: iconWidth 20 gives bars 9 pixels
                        // wide.
                        int iBarWidth = (iconWidth - 2) / 2;
                        // Candlestick styles draw two sticks with filled bodies; every other style
                        // draws two sticks with open and close ticks.
                        if(ss.m_style == StockStyle.CandleStick || ss.m_style == StockStyle.OptimizedCandleStick)
                        {
                            // The up stick sits at a quarter of the icon width, centered by the
                            // stick width; each stick is checked against the client area on its
                            // own before drawing.
                            M.RectangleRD rectStick1 = new M.RectangleRD(iconX + iconWidth / 4 - ss.m_iStickWidth / 2 - 1, checkBoxY - 2, ss.m_iStickWidth, iconHeight - 1);
                            if(CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rectStick1, false))
                            {
                                m_rd.DrawRect(rectStick1, ss.m_colorStickUp);
                            }
                            // The up body fills the left half, starting a third of the icon height
                            // above iconY and 3/4 of the icon height tall.
                            DrawRectFill(new M.RectangleRD(iconX, iconY - iconHeight / 3 - 1, iBarWidth, 3 * iconHeight / 4), ss.m_fillLegendIconUp, true, rectClient);

                            // The down stick is mirrored at three quarters of the icon width, and
                            // its body starts at the middle of the icon.
                            M.RectangleRD rectStick2 = new M.RectangleRD(iconX + iconWidth - iconWidth / 4 - ss.m_iStickWidth / 2 - 1, checkBoxY - 2, ss.m_iStickWidth, iconHeight - 1);
                            if(CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rectStick2, false))
                            {
                                m_rd.DrawRect(rectStick2, ss.m_colorStickDown);
                            }
                            DrawRectFill(new M.RectangleRD(iconX + iconWidth / 2, iconY - iconHeight / 3 - 1, iBarWidth, 3 * iconHeight / 4), ss.m_fillLegendIconDown, true, rectClient);
                        }
                        else
                        {
                            // Non-candle styles use a fixed 2-pixel stick width at a quarter of
                            // the icon width.
                            int x = iconX + iconWidth / 4 - 2;
                            //Stick 1
                            M.RectangleRD rectStick1 = new M.RectangleRD(x, checkBoxY - 2, 2, iconHeight - 1);
                            if(CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rectStick1, false))
                            {
                                m_rd.DrawRect(rectStick1, ss.m_colorStickUp);
                            }
                            // Up tick polyline: a left tick near the bottom and a right tick near
                            // the top of the stick, drawn in the up stick color with rounded
                            // joints.
                            REs.DrawData dd = m_rd.MakeLineDrawData(new M.PointFloat[] { new M.PointFloat(x - 3, checkBoxY + iconHeight - 6), new M.PointFloat(x, checkBoxY + iconHeight - 6), new M.PointFloat(x + 1, checkBoxY + 9), new M.PointFloat(x + 5, checkBoxY + 9) }, true, 2f, M.LinePattern.Solid, 1, M.LineAntialias.None, ss.m_colorStickUp.ToArgb(), M.LineJointMitering.Rounded, false, false);
                            M.RectangleRD rectClipBak = m_rd.GetClipRect();
                            m_rd.SetClipRect(rectClient);
                            m_rd.DrawWithDrawData(dd);
                            // This draw data is temporary and disposed right after drawing, unlike
                            // the cached icon data of other series types.
                            REs.DrawData.Dispose(dd);
                            m_rd.SetClipRect(rectClipBak);

                            // The second stick reuses x and rectStick1 for the right-hand position
                            // at three quarters of the icon width.
                            x = iconX + iconWidth - iconWidth / 4 - 2;
                            //Stick2
                            rectStick1 = new M.RectangleRD(x, checkBoxY - 2, 2, iconHeight - 1);
                            if(CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rectStick1, false))
                            {
                                m_rd.DrawRect(rectStick1, ss.m_colorStickDown);
                            }
                            // Down tick polyline: left tick near the top and right tick near the
                            // bottom, the reverse of the up stick.
                            dd = m_rd.MakeLineDrawData(new M.PointFloat[] { new M.PointFloat(x - 3, checkBoxY + 3), new M.PointFloat(x, checkBoxY + 3), new M.PointFloat(x + 1, checkBoxY + iconHeight - 6), new M.PointFloat(x + 5, checkBoxY + iconHeight - 6) }, true, 2f, M.LinePattern.Solid, 1, M.LineAntialias.None, ss.m_colorStickDown.ToArgb(), M.LineJointMitering.Rounded, false, false);
                            rectClipBak = m_rd.GetClipRect();
                            m_rd.SetClipRect(rectClient);
                            m_rd.DrawWithDrawData(dd);
                            REs.DrawData.Dispose(dd);
                            m_rd.SetClipRect(rectClipBak);
                        }
                    }
                }
                else
                if(sb is HighLowSeriesBase)
                {
                    // High-low and area series draw a gradient-filled shape of four triangles,
                    // optionally topped by high and low lines and point markers.
                    HighLowSeriesBase psb = sb as HighLowSeriesBase;
                    M.PointFloat[] HighLowArray = new M.PointFloat[3];
                    int iRounded;
                    int iRounded2;
                    // Three x positions (left, middle, right) and five y levels inside the icon
                    // box. Example: iconY 20, iconHeight 16 gives top 12, iY1 16, middle 20, iY2
                    // 24 and bottom iY3 28.
                    int iX0 = iconX;
                    int iX1 = iX0 + iconWidth / 2;
                    int iX2 = iX0 + iconWidth;
                    iRounded = iconY - iconHeight / 2;
                    int iY1 = iRounded + iconHeight / 4;
                    iRounded2 = iRounded + iconHeight / 2;
                    int iY3 = iRounded + iconHeight;
                    int iY2 = iY3 - iconHeight / 4;


                    // The clip rectangle is 2 pixels larger than the icon in each direction so
                    // line widths at the edges are not cut off; all of the following parts are
                    // drawn inside this clip.
                    M.RectangleRD rectClient = new M.RectangleRD(iX0, iRounded, iconWidth + 2, iconHeight + 2);
                    if(CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rectClient, false))
                    {
                        M.RectangleRD rectClipBak = m_rd.GetClipRect();
                        m_rd.SetClipRect(rectClient);

                        // Twelve vertices, read as four triangles. HighLowSeries draws the band
                        // between the upper polyline and a lower edge rising from the bottom-left
                        // to iY2; other types fill down to the flat bottom at iY3.
                        if(sb is HighLowSeries)
                            HighLowArray = new M.PointFloat[]{new M.PointFloat(iX0, iY1), new M.PointFloat(iX0, iY3), new M.PointFloat(iX1, iY2),
                                                            new M.PointFloat(iX0, iY1), new M.PointFloat(iX1, iY2), new M.PointFloat(iX1, iRounded),
                                                            new M.PointFloat(iX1, iY2), new M.PointFloat(iX2, iRounded2), new M.PointFloat(iX1, iRounded),
                                                            new M.PointFloat(iX1, iY2), new M.PointFloat(iX2, iY2), new M.PointFloat(iX2, iRounded2)};
                        else
                         HighLowArray = new M.PointFloat[]{new M.PointFloat(iX0, iY1), new M.PointFloat(iX0, iY3), new M.PointFloat(iX1, iY3),
                                                            new M.PointFloat(iX0, iY1), new M.PointFloat(iX1, iY3), new M.PointFloat(iX1, iRounded),
                                                            new M.PointFloat(iX1, iY3), new M.PointFloat(iX2, iY3), new M.PointFloat(iX1, iRounded),
                                                            new M.PointFloat(iX1, iRounded), new M.PointFloat(iX2, iY3), new M.PointFloat(iX2, iRounded2)};


                        // One vertex color per vertex, taken from the fill's gradient according to
                        // the vertex height.
                        int iLen = HighLowArray.Length;
                        M.ColorRD[] rdcLine = new M.ColorRD[iLen];
                        for(int i = 0; i < iLen; i++)
                        {
                            // Height as a percentage from the bottom: a vertex at iY3 gives 0 and
                            // one at the top level gives 100, so the gradient runs from the fill
                            // color at the bottom toward the gradient color at the top.
                            double dPercent = (100.0f * ((iY3 - HighLowArray[i].Y) / iconHeight));
                            rdcLine[i] = psb.m_fill.m_color.CalculateGradient(psb.m_fill.m_colorGradient, dPercent);
                        }


                        // Anti-aliasing is forced on for the whole shape, lines and markers, and
                        // the saved state is restored at the end of the branch together with the
                        // clip.
                        bool bAABak = m_rd.AntiAliasActive();
                        m_rd.EnableAntiAlias(true);
                        // The triangle data is built into a local and disposed after drawing, so
                        // it is recreated on every call.
                        REs.DrawData m_ddBase3D = null;
                        m_rd.MakeTriangleDrawData(ref m_ddBase3D, HighLowArray, rdcLine, false);
                        m_rd.DrawWithDrawData(m_ddBase3D);
                        REs.DrawData.Dispose(m_ddBase3D);

                        //Low curve
                        if(psb.m_bLineVisibleLow && sb is HighLowSeries)
                        {
                            // Only HighLowSeries gets the low line; it follows the lower edge of
                            // the filled shape from bottom-left through iY2 to the right edge.
                            if(psb.m_ddLegendIconLineLow == null || legendBoxBase.m_bDraggedByUser || bLegendBoxScrollActive)
                            {
                                M.LineJointMitering eOldMitering = psb.m_lineStyleLow.m_enumJointMitering;
                                psb.m_lineStyleLow.m_enumJointMitering = M.LineJointMitering.Mitered; //Don't use incompatible settings in this menial routine..
                                float dLineStyleWidth = (float)psb.m_lineStyleLow.m_dWidth;
                                // Line widths above 2 are capped at 2 for the icon only, then
                                // restored together with the mitering.
                                if(dLineStyleWidth > 2)
                                    psb.m_lineStyleLow.m_dWidth = 2;
                                REs.DrawData.Dispose(psb.m_ddLegendIconLineLow);
                                // Built as an open three-point polyline using the low line's
                                // pattern, pattern scale, anti-aliasing and color.
                                psb.m_ddLegendIconLineLow = m_rd.MakeLineDrawData(new M.PointFloat[]{new M.PointFloat(iX0, iY3), new M.PointFloat(iX1, iY2), new M.PointFloat(iX2, iY2)}, false, (float)psb.m_lineStyleLow.m_dWidth, (M.LinePattern)psb.m_lineStyleLow.m_enumPattern, psb.m_lineStyleLow.m_iPatternScale, (M.LineAntialias)psb.m_lineStyleLow.m_enumAntiAliasing, psb.m_lineStyleLow.m_color.ToArgb(), psb.m_lineStyleLow.m_enumJointMitering, true, false);
                                psb.m_lineStyleLow.m_enumJointMitering = eOldMitering;
                                psb.m_lineStyleLow.m_dWidth = dLineStyleWidth;
                            }
                            m_rd.DrawWithDrawData(psb.m_ddLegendIconLineLow);
                        }
                        // The high line follows the top edge: iY1 on the left, the top level in
                        // the middle, the middle level on the right.
                        if(psb.m_bLineVisible)
                        {
                            if(psb.m_ddLegendIconLine == null || legendBoxBase.m_bDraggedByUser || bLegendBoxScrollActive)
                            {
                                M.LineJointMitering eOldMitering = psb.m_lineStyle.m_enumJointMitering;
                                float dPointLineWidth = (float)psb.m_lineStyle.m_dWidth;
                                if(2 < dPointLineWidth)
                                    psb.m_lineStyle.m_dWidth = 2;
                                psb.m_lineStyle.m_enumJointMitering = M.LineJointMitering.Mitered; //Don't use incompatible settings in this menial routine..
                                REs.DrawData.Dispose(psb.m_ddLegendIconLine);
                                // Same open-polyline build as the low line, from the high line
                                // style.
                                psb.m_ddLegendIconLine = m_rd.MakeLineDrawData(new M.PointFloat[]{new M.PointFloat(iX0, iY1), new M.PointFloat(iX1, iRounded), new M.PointFloat(iX2, iRounded2)}, false, (float)psb.m_lineStyle.m_dWidth, (M.LinePattern)psb.m_lineStyle.m_enumPattern, psb.m_lineStyle.m_iPatternScale, (M.LineAntialias)psb.m_lineStyle.m_enumAntiAliasing, psb.m_lineStyle.m_color.ToArgb(), psb.m_lineStyle.m_enumJointMitering, true, false);
                                psb.m_lineStyle.m_enumJointMitering = eOldMitering;
                                psb.m_lineStyle.m_dWidth = dPointLineWidth;
                            }
                            m_rd.DrawWithDrawData(psb.m_ddLegendIconLine);
                        }


                        // Markers in this branch are sized from half the icon width instead of
                        // from the icon width and height.
                        float m_dBorderDrawDivider = iconWidth / 2f;

                        //Low points
                        if(psb.m_bPointsVisibleLow)
                        {
                            if(psb.m_pointStyleLow.m_enumShape == Shape.Bitmap)
                            {
                                //Update custom texture if texture has been lost.
                                if(psb.m_pointStyleLow.m_texture < 0 || m_rd.IsTextureDisposed(psb.m_pointStyleLow.m_texture))
                                {
                                    psb.m_pointStyleLow.m_texture = m_rd.CreateTexture(psb.m_pointStyleLow.m_bitmapData, psb.m_pointStyleLow.m_iBitmapAlphaLevel);
                                }
                            }
                            // Low markers keep their own cache field, m_ddLegendIconPointLow, and
                            // follow the usual rebuild rule.
                            if(psb.m_ddLegendIconPointLow == null || legendBoxBase.m_bDraggedByUser || bLegendBoxScrollActive)
                            {
                                float dOriginalWidth = (float)psb.m_pointStyleLow.m_dWidth;
                                float dOriginalHeight = (float)psb.m_pointStyleLow.m_dHeight;
                                float dOriginalBorderWidth = (float)psb.m_pointStyle.m_dBorderWidth;
                                float dRatio = dOriginalWidth / dOriginalHeight;
                                if(dRatio < 1)
                                {
                                    // With iconWidth 20 the divider is 10, so a square marker
                                    // becomes 5x5.
                                    psb.m_pointStyleLow.m_dWidth = 0.5f * m_dBorderDrawDivider * dRatio;
                                    psb.m_pointStyleLow.m_dHeight = 0.5f * m_dBorderDrawDivider;
                                }
                                else
                                {
                                    psb.m_pointStyleLow.m_dWidth = 0.5f * m_dBorderDrawDivider;
                                    psb.m_pointStyleLow.m_dHeight = 0.5f * m_dBorderDrawDivider / dRatio;
                                }
                                if(0 < psb.m_pointStyle.m_dBorderWidth)
                                {
                                    psb.m_pointStyle.m_dBorderWidth = 2;
                                }
                                int x0 = iconX;
                                int y0 = iconY;
                                if(psb.m_pointStyleLow.m_enumShape == Shape.Flag || psb.m_pointStyleLow.m_enumShape == Shape.FlagLightning)
                                {
                                    //transform the current pointer coordinates according to the arrow rotation angle
                                    float dAngle = (float)MathRoutines.DegreesAsRadians(psb.m_pointStyleLow.m_dAngle);
                                    SharpDX.Vector2 position = new SharpDX.Vector2(0, iconHeight);
                                    SharpDX.Vector4 transformedPos = SharpDX.Vector2.Transform(position, SharpDX.Matrix.RotationZ(dAngle));
                                    position.X = transformedPos.X / 4;
                                    position.Y = transformedPos.Y / 4;
                                    x0 -= (int)position.X;
                                    // Low flags are shifted 4 pixels further up than the other
                                    // flag offsets.
                                    y0 += (int)position.Y - 4;
                                }
                                if(psb.m_pointStyleLow.m_enumShape == Shape.Bitmap && psb.m_pointStyleLow.m_texture < 0)
                                {
                                    psb.m_pointStyleLow.m_texture = m_rd.CreateTexture(psb.m_pointStyleLow.m_bitmapData, psb.m_pointStyleLow.m_iBitmapAlphaLevel);
                                }
                                M.PointFloat[] legendIconPointArray = new M.PointFloat[1];
                                // The low marker is centered horizontally and placed half the icon
                                // height below iconY, at the bottom of the icon.
                                legendIconPointArray[0] = new M.PointFloat(x0 + iconWidth / 2, y0 + iconHeight / 2);
                                m_rd.MakeShapeListDrawData(ref psb.m_ddLegendIconPointLow, legendIconPointArray, InternalExtensions.ToPointShapeData(psb.m_pointStyleLow), true, false, null, PointColoringTarget.Off);
                                psb.m_pointStyleLow.m_dWidth = dOriginalWidth;
                                psb.m_pointStyleLow.m_dHeight = dOriginalHeight;
                                psb.m_pointStyle.m_dBorderWidth = dOriginalBorderWidth;
                            }
                            // Drawn inside the enlarged clip set at the start of this branch.
                            m_rd.DrawWithDrawData(psb.m_ddLegendIconPointLow);
                        }


                        //High points
                        if(psb.m_bPointsVisibleHigh)
                        {
                            if(psb.m_pointStyleHigh.m_enumShape == Shape.Bitmap)
                            {
                                //Update custom texture if texture has been lost.
                                if(psb.m_pointStyleHigh.m_texture < 0 || m_rd.IsTextureDisposed(psb.m_pointStyleHigh.m_texture))
                                {
                                    psb.m_pointStyleHigh.m_texture = m_rd.CreateTexture(psb.m_pointStyleHigh.m_bitmapData, psb.m_pointStyleHigh.m_iBitmapAlphaLevel);
                                }
                            }
                            // High markers are cached in m_ddLegendIconPoint and are sized and
                            // restored the same way as the low ones, using the high point style.
                            if(psb.m_ddLegendIconPoint == null || legendBoxBase.m_bDraggedByUser || bLegendBoxScrollActive)
                            {
                                float dOriginalWidth = (float)psb.m_pointStyleHigh.m_dWidth;
                                float dOriginalHeight = (float)psb.m_pointStyleHigh.m_dHeight;
                                float dOriginalBorderWidth = (float)psb.m_pointStyleHigh.m_dBorderWidth;
                                float dRatio = dOriginalWidth / dOriginalHeight;
                                if(dRatio < 1)
                                {
                                    psb.m_pointStyleHigh.m_dWidth = 0.5f * m_dBorderDrawDivider * dRatio;
                                    psb.m_pointStyleHigh.m_dHeight = 0.5f * m_dBorderDrawDivider;
                                }
                                else
                                {
                                    psb.m_pointStyleHigh.m_dWidth = 0.5f * m_dBorderDrawDivider;
                                    psb.m_pointStyleHigh.m_dHeight = 0.5f * m_dBorderDrawDivider / dRatio;
                                }
                                if(0 < psb.m_pointStyleHigh.m_dBorderWidth)
                                {
                                    psb.m_pointStyleHigh.m_dBorderWidth = 2;
                                }
                                int x0 = iconX;
                                int y0 = iconY;
                                if(psb.m_pointStyleHigh.m_enumShape == Shape.Flag || psb.m_pointStyleHigh.m_enumShape == Shape.FlagLightning)
                                {
                                    //transform the current pointer coordinates according to the arrow rotation angle
                                    float dAngle = (float)MathRoutines.DegreesAsRadians(psb.m_pointStyleHigh.m_dAngle);
                                    SharpDX.Vector2 position = new SharpDX.Vector2(0, iconHeight);
                                    SharpDX.Vector4 transformedPos = SharpDX.Vector2.Transform(position, SharpDX.Matrix.RotationZ(dAngle));
                                    position.X = transformedPos.X / 4;
                                    position.Y = transformedPos.Y / 4;
                                    x0 -= (int)position.X;
                                    y0 += (int)position.Y;
                                }
                                if(psb.m_pointStyleHigh.m_enumShape == Shape.Bitmap && psb.m_pointStyleHigh.m_texture < 0)
                                {
                                    psb.m_pointStyleHigh.m_texture = m_rd.CreateTexture(psb.m_pointStyleHigh.m_bitmapData, psb.m_pointStyleHigh.m_iBitmapAlphaLevel);
                                }
                                M.PointFloat[] legendIconPointArray = new M.PointFloat[1];
                                // The high marker is placed half the icon height above iconY, at
                                // the top of the icon.
                                legendIconPointArray[0] = new M.PointFloat(x0 + iconWidth / 2, y0 - iconHeight / 2);
                                m_rd.MakeShapeListDrawData(ref psb.m_ddLegendIconPoint, legendIconPointArray, InternalExtensions.ToPointShapeData(psb.m_pointStyleHigh), true, false, null, PointColoringTarget.Off);
                                psb.m_pointStyleHigh.m_dWidth = dOriginalWidth;
                                psb.m_pointStyleHigh.m_dHeight = dOriginalHeight;
                                psb.m_pointStyleHigh.m_dBorderWidth = dOriginalBorderWidth;
                            }
                            m_rd.DrawWithDrawData(psb.m_ddLegendIconPoint);
                        }
                        // Restores anti-aliasing and then the clip saved when the branch began.
                        m_rd.EnableAntiAlias(bAABak);
                        m_rd.SetClipRect(rectClipBak);
                    }
                }
                else
                if(sb is PolygonSeries)
                {
                    // Polygon icons use the same grid and four-triangle gradient fill as the
                    // high-low variant, with an optional outline.
                    PolygonSeries psb = sb as PolygonSeries;
                    M.PointFloat[] HighLowArray = new M.PointFloat[3];
                    int iRounded;
                    int iRounded2;
                    int iX0 = iconX;
                    int iX1 = iX0 + iconWidth / 2;
                    int iX2 = iX0 + iconWidth;
                    iRounded = iconY - iconHeight / 2;
                    int iY1 = iRounded + iconHeight / 4;
                    iRounded2 = iRounded + iconHeight / 2;
                    int iY3 = iRounded + iconHeight;
                    int iY2 = iY3 - iconHeight / 4;


                    // Enlarged clip, as in the high-low branch, so the outline is not cut at the
                    // edges.
                    M.RectangleRD rectClient = new M.RectangleRD(iX0, iRounded, iconWidth + 2, iconHeight + 2);
                    if(CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rectClient, false))
                    {
                        M.RectangleRD rectClipBak = m_rd.GetClipRect();
                        m_rd.SetClipRect(rectClient);
                        // Twelve vertices forming four triangles under the upper edge down to the
                        // bottom at iY3.
                        HighLowArray = new M.PointFloat[]{new M.PointFloat(iX0, iY1), new M.PointFloat(iX0, iY3), new M.PointFloat(iX1, iY3),
                                                            new M.PointFloat(iX0, iY1), new M.PointFloat(iX1, iY3), new M.PointFloat(iX1, iRounded),
                                                            new M.PointFloat(iX1, iY3), new M.PointFloat(iX2, iRounded2), new M.PointFloat(iX1, iRounded),
                                                            new M.PointFloat(iX1, iY3), new M.PointFloat(iX2, iY2), new M.PointFloat(iX2, iRounded2)};
                        int iLen = HighLowArray.Length;
                        M.ColorRD[] rdcLine = new M.ColorRD[iLen];
                        for(int i = 0; i < iLen; i++)
                        {
                            // Same bottom-to-top percentage as the high-low branch, using the
                            // polygon fill's colors.
                            double dPercent = (100.0f * ((iY3 - HighLowArray[i].Y) / iconHeight));
                            rdcLine[i] = psb.m_fill.m_color.CalculateGradient(psb.m_fill.m_colorGradient, dPercent);
                        }

                        bool bAABak = m_rd.AntiAliasActive();
                        m_rd.EnableAntiAlias(true);
                        REs.DrawData m_ddBase3D = null;
                        m_rd.MakeTriangleDrawData(ref m_ddBase3D, HighLowArray, rdcLine, false);
                        m_rd.DrawWithDrawData(m_ddBase3D);
                        REs.DrawData.Dispose(m_ddBase3D);

                        // The outline is cached on the series and rebuilt when missing or while
                        // dragging.
                        if(psb.m_bBorderVisible)
                        {
                            // Scroll bar activity is not part of this rebuild test.
                            if(psb.m_ddLegendBoxIconBorder == null || legendBoxBase.m_bDraggedByUser)
                            {
                                REs.DrawData.Dispose(psb.m_ddLegendBoxIconBorder);
                                M.LineJointMitering eOldMitering = psb.m_lineStyle.m_enumJointMitering;
                                psb.m_lineStyle.m_enumJointMitering = M.LineJointMitering.Mitered; //Don't use incompatible settings in this menial routine..
                                float dLineStyleWidth = (float)psb.m_lineStyle.m_dWidth;
                                if(dLineStyleWidth > 2)
                                    psb.m_lineStyle.m_dWidth = 2;
                                // Seven points tracing the shape's outline and returning to the
                                // first point, so the open polyline draws a closed border.
                                psb.m_ddLegendBoxIconBorder = m_rd.MakeLineDrawData(new M.PointFloat[] { new M.PointFloat(iX0, iY3), new M.PointFloat(iX0, iY1), new M.PointFloat(iX1, iRounded), new M.PointFloat(iX2, iRounded2), new M.PointFloat(iX2, iY2), new M.PointFloat(iX1, iY3), new M.PointFloat(iX0, iY3) }, false, (float)psb.m_lineStyle.m_dWidth, (M.LinePattern)psb.m_lineStyle.m_enumPattern, psb.m_lineStyle.m_iPatternScale, (M.LineAntialias)psb.m_lineStyle.m_enumAntiAliasing, psb.m_lineStyle.m_color.ToArgb(), psb.m_lineStyle.m_enumJointMitering, true, false);
                                psb.m_lineStyle.m_enumJointMitering = eOldMitering;
                                psb.m_lineStyle.m_dWidth = dLineStyleWidth;
                            }
                            // A zero anti-aliasing setting draws without calling EnableAntiAlias
                            // again; any other value enables it before drawing.
                            if(psb.m_lineStyle.m_enumAntiAliasing == 0)
                            {
                                m_rd.DrawWithDrawData(psb.m_ddLegendBoxIconBorder);
                            }
                            else
                            {
                                m_rd.EnableAntiAlias(true);
                                m_rd.DrawWithDrawData(psb.m_ddLegendBoxIconBorder);
                            }
                        }
                        // Restores the anti-alias state and clip saved before the fill.
                        m_rd.EnableAntiAlias(bAABak);
                        m_rd.SetClipRect(rectClipBak);
                    }
                }
                else
                if(sb is ImageLayer)
                {
                    // Image layers build their icon from vertex positions and colors supplied by
                    // the layer itself.
                    ImageLayer il = sb as ImageLayer;
                    if(il.m_ddLegendBoxIcon == null || legendBoxBase.m_bDraggedByUser)
                    {
                        M.PointFloat[] pointXYarray = null;
                        M.ColorRD[] colorarray = null;
                        // The layer fills both arrays for the given icon geometry; they are passed
                        // on to the triangle builder and then no longer kept.
                        il.CreateLegendBoxIconDrawData(iconX, iconY, iconWidth, iconHeight, out pointXYarray, out colorarray);
                        m_rd.MakeTriangleDrawData(ref il.m_ddLegendBoxIcon, pointXYarray, colorarray, false); 
                    }
                    // Enlarged by 2 pixels like the other shaped icons.
                    M.RectangleRD rectClient = new M.RectangleRD(iconX, iconY - iconHeight / 2, iconWidth + 2, iconHeight + 2);
                    if(CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rectClient, false))
                    {
                        M.RectangleRD rectClipBak = m_rd.GetClipRect();
                        m_rd.SetClipRect(rectClient);

                        // Anti-aliasing is forced on for the image icon and restored right after.
                        bool bAABak = m_rd.AntiAliasActive();
                        m_rd.EnableAntiAlias(true);

                        m_rd.DrawWithDrawData(il.m_ddLegendBoxIcon);

                        m_rd.EnableAntiAlias(bAABak);
                        m_rd.SetClipRect(rectClipBak);
                    }
                }
            }
            // Empty parent bounds passed by ref to the batch text item.
            M.RectangleRD rectParentBoundsNull = M.RectangleRD.Empty;
            // The highlight settings are read from the XY legend box type.
            LegendBoxXY lbXY = legendBoxBase as LegendBoxXY;
            // && binds tighter than ||, so the title is highlighted when the mouse is over it with
            // the option enabled, or whenever the series reports itself highlighted.
            if(sb.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && lbXY.m_bHighlightSeriesWhenMouseOverTitle || sb.IsHighlighted())
            {
                color = lbXY.m_colorHighlightSeriesTitle;
            }
            //Draw text
            M.RectangleRD rectTextBounds = m_measureString(text, font);
            // The layout starts at the full measured size at the text position; the client-area
            // check may shrink it.
            M.RectangleRD rectTextLayout = new M.RectangleRD(textX, textY, rectTextBounds.Width, rectTextBounds.Height);
            // Text is queued only when some of it falls inside the client area; otherwise the
            // stored title rectangle is cleared.
            if(CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rectTextLayout, false))
            {
                // A narrower layout means the title is cut by the legend edge, so the text is
                // shortened to fit before it is queued.
                if(rectTextLayout.Width < rectTextBounds.Width)
                {
                    //Cut the end of text with ellipsis "..."
                    FitTextInRectangle(ref text, font, m_measureString, ref rectTextLayout, textX);
                }
                // The text is added to the caller's list for batched drawing instead of being
                // drawn here, with Far alignment for both axes.
                listBatchTexts.Add(new M.BatchTextDrawItem(legendBoxBase, null, text, new M.PointFloat(textX, textY), font, color, M.Alignment.Far, M.Alignment.Far, 0, ref rectParentBoundsNull));
                // Stores the visible, possibly shortened title area on the series'
                // m_lbMouseObject, with all coordinates truncated to int.
                sb.m_lbMouseObject.m_rectLegendBoxTitleText = new M.RectangleRD((int)rectTextLayout.X, (int)rectTextLayout.Y, (int)rectTextLayout.Width, (int)rectTextLayout.Height);
            }
            else
            {
                // Empty is stored when the title is fully outside, so an older rectangle does not
                // remain.
                sb.m_lbMouseObject.m_rectLegendBoxTitleText = M.RectangleRD.Empty;
            }
            //Draw checkbox
            if(drawCheckBox)
            {
                // A square of checkBoxSize at the given position; nothing is done, and the stored
                // rectangle is left as is, when drawCheckBox is false.
                M.RectangleRD checkBoxRect = new M.RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
                if(CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref checkBoxRect, false))
                {
                    M.RectangleRD rectClipBak = m_rd.GetClipRect();
                    m_rd.SetClipRect(checkBoxRect);                
                    // The check mark reflects the series' m_bVisible flag, drawn with the legend
                    // box's border width and check colors, clipped to the visible part of the box.
                    m_rd.DrawCheckBox(checkBoxX, checkBoxY, checkBoxSize, legendBoxBase.m_iLegendBoxCheckBoxBorderWidth, sb.m_bVisible, legendBoxBase.m_colorCheckBox, legendBoxBase.m_colorCheckMark);
                    m_rd.SetClipRect(rectClipBak);                
                    // Records the visible part of the check box on the series, truncated to int
                    // coordinates.
                    sb.m_lbMouseObject.m_rectLegendCheckBox = new M.RectangleRD((int)checkBoxRect.X, (int)checkBoxRect.Y, (int)checkBoxRect.Width, (int)checkBoxRect.Height);
                }
                else
                {                
                    // Cleared when the check box is entirely outside the client area.
                    sb.m_lbMouseObject.m_rectLegendCheckBox = M.RectangleRD.Empty;
                }
            }
        }
    
        #endregion
    }
}
