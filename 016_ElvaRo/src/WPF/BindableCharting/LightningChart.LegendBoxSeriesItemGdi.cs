/*
 * Draws one legend-box entry for an XY series through the GDI renderer: an icon picked by series
 * type, a label queued for batched text drawing, and an optional visibility checkbox whose hit
 * rectangle is stored on the series. To size the icons, most branches briefly change the series'
 * own style fields (joint mitering, line width, marker size, border width) and put the saved
 * values back after the draw data is built. Most fill branches also swap
 * m_viewXY.m_drawRoundGraphRectInside to the icon rectangle and restore it after drawing. Clipped
 * draws save the renderer's clip rectangle and restore it afterwards, so drawing done after this
 * method keeps the earlier clip. The label is not drawn here; it is appended to listBatchTexts for
 * later drawing.
 */
using System;
using System.Collections.Generic;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views;

namespace ElvaRo.WPF.BindableCharting
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Shapes;
    using System.Windows.Interop;
    using System.ComponentModel.Design.Serialization;
    using ElvaRo.WPF.BindableCharting.Views;

    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// iconY is the icon's vertical center, because the fill and triangle branches build their
        /// rectangles from iconY - iconHeight / 2. The checkbox and label are handled even when
        /// icons are hidden; only the icon block depends on m_bShowIcons.
        /// </summary>
        private void DrawLegendBoxSeriesItemGDI(LegendBoxBase legendBoxBase, SeriesBaseXY sb, string text, ColorRD color, SharedFont font, int checkBoxX, int checkBoxY, int checkBoxSize, int iconX, int iconY, int iconWidth, int iconHeight, int textX, int textY, bool drawCheckBox, ref List<BatchTextDrawItem> listBatchTexts)
        {
            // The whole type dispatch below is skipped when the legend box hides icons, leaving
            // only the label and checkbox.
            if (legendBoxBase.m_bShowIcons)
            {
                // Branch order matters: AreaSeries and HighLowSeries are excluded here so they are
                // not drawn as plain lines, and they reach a later branch instead; HighLowSeries
                // is caught by the HighLowSeriesBase branch.
                if (sb is PointLineSeriesBase &&
                    !(sb is AreaSeries) &&
                    !(sb is HighLowSeries))
                {
                    PointLineSeriesBase pls = sb as PointLineSeriesBase;
                    // Line and points are independent: a series with both visible gets a line icon
                    // with a marker drawn over its middle.
                    if (pls.m_bLineVisible)
                    {
                        // The current mitering is saved so the icon can be built with Mitered
                        // joints; it is put back right after the draw data exists, leaving the
                        // series' plotted line unchanged.
                        LineJointMitering lim = pls.m_lineStyle.m_enumJointMitering;
                        pls.m_lineStyle.m_enumJointMitering = LineJointMitering.Mitered;
                        // The icon line is a two-point horizontal segment from iconX to iconX +
                        // iconWidth at height iconY, drawn with the series' own line style.
                        DrawDataGdi ddGDI = m_rdGDI.MakeLegendIconLineDrawData(iconWidth, (new PointFloat[] { new PointFloat(iconX, iconY), new PointFloat(iconX + iconWidth, iconY) }).ToRenderingType(), pls.m_lineStyle);
                        pls.m_lineStyle.m_enumJointMitering = lim;
                        
                        // The legend client area is used as the clip so icons scrolled partly out
                        // of the box are cut at its edge; if that area has no width or height,
                        // nothing is drawn.
                        RectangleRD rrdLegendArea = CalculateLegendBoxClientAreaRectangle(legendBoxBase, true);
                        if (0 < rrdLegendArea.Width && 0 < rrdLegendArea.Height)
                        {
                            // The previous clip is captured first and restored after the draw, so
                            // the temporary legend clip does not affect anything drawn later.
                            RectangleRD rClip = m_rdGDI.GetClipRect();
                            m_rdGDI.SetClipRect(rrdLegendArea);
                            m_rdGDI.DrawWithDrawData(ddGDI, true);
                            m_rdGDI.SetClipRect(rClip);
                        }
                    }
                    if (pls.m_bPointsVisible)
                    {
                        double dWidth = pls.m_pointStyle.m_dWidth;
                        double dHeight = pls.m_pointStyle.m_dHeight;
                        double dBorderWidth = pls.m_pointStyle.m_dBorderWidth;
                        // The marker keeps its aspect ratio within half the icon size. Example: a
                        // 10 x 5 marker in a 30 x 16 icon gives ratio 2, so width 15 and height 4.
                        // A 5 x 10 marker gives ratio 0.5, so width 7.5 and height 8.
                        float fRatio = (float)(dWidth / dHeight);
                        if (fRatio < 1) { pls.m_pointStyle.m_dWidth = 0.5 * iconWidth * fRatio; pls.m_pointStyle.m_dHeight = 0.5 * iconHeight; }
                        else { pls.m_pointStyle.m_dWidth = 0.5 * iconWidth; pls.m_pointStyle.m_dHeight = 0.5 * iconHeight / fRatio; }
                        // Any nonzero border is shown as exactly 2 pixels in the icon, while a
                        // zero border stays zero.
                        if (0 < pls.m_pointStyle.m_dBorderWidth) { pls.m_pointStyle.m_dBorderWidth = 2; }

                        // Flag shapes hang from their anchor point, so their center is moved by a
                        // quarter of the icon height rotated by the marker angle. At angle 0 the
                        // vector (0, iconHeight) stays unrotated, so a 16-pixel icon moves the
                        // center down by 4 and leaves X unchanged. The int casts truncate toward
                        // zero.
                        int iCenterX = iconX, iCenterY = iconY;
                        if (pls.m_pointStyle.m_enumShape == Shape.Flag ||
                            pls.m_pointStyle.m_enumShape == Shape.FlagLightning)
                        {
                            float fD = (float)MathRoutines.DegreesAsRadians(pls.m_pointStyle.m_dAngle);
                            SharpDX.Vector2 vMove = new SharpDX.Vector2(0, iconHeight);
                            SharpDX.Vector4 v4Move = SharpDX.Vector2.Transform(vMove, SharpDX.Matrix.RotationZ(fD));
                            vMove.X = v4Move.X / 4; vMove.Y = v4Move.Y / 4;
                            iCenterX -= (int)vMove.X;
                            iCenterY += (int)vMove.Y;
                        }

                        // The marker is centered horizontally in the icon at iCenterX + iconWidth
                        // / 2. Its symbol data is taken from the style while the icon-sized values
                        // are still in place.
                        DrawDataGdi ddGDI = m_rdGDI.MakeShapeListDrawData((new PointFloat[]{new PointFloat(iCenterX + iconWidth / 2, iCenterY)}).ToRenderingType(),
                                                                            pls.m_pointStyle.ToMarkerSymbolData(),
                                                                            PointColoringTarget.Off,
                                                                            null);

                        // The original marker size and border are restored before drawing; the
                        // draw data built above already holds the icon-sized values.
                        pls.m_pointStyle.m_dWidth = dWidth;
                        pls.m_pointStyle.m_dHeight = dHeight;
                        pls.m_pointStyle.m_dBorderWidth = dBorderWidth;

                        RectangleRD rrdLegendArea = CalculateLegendBoxClientAreaRectangle(legendBoxBase, true);
                        if (0 < rrdLegendArea.Width && 0 < rrdLegendArea.Height)
                        {
                            RectangleRD rClip = m_rdGDI.GetClipRect();
                            m_rdGDI.SetClipRect(rrdLegendArea);
                            m_rdGDI.DrawWithDrawData(ddGDI, true);
                            m_rdGDI.SetClipRect(rClip);
                        }
                        // The marker draw data is disposed after the draw; the line draw data in
                        // the branch above is not kept either.
                        if (ddGDI != null) { ddGDI.Dispose(); }
                    }
                }
                else if (sb is BlockSeriesBase)
                {
                    BlockSeriesBase block = sb as BlockSeriesBase;
                    if (block.m_bVisible)
                    {
                        // Block series have no line style of their own, so a temporary solid,
                        // mitered style is built from the block's line width and color and
                        // disposed together with its draw data after drawing.
                        LineStyle ls = new LineStyle(null);
                        ls.Width = block.m_dLineWidth;
                        ls.Pattern = LinePattern.Solid;
                        ls.Color = (System.Windows.Media.Color)block.m_color;
                        ls.AntiAliasing = LineAntialias.Normal;
                        ls.m_enumJointMitering = LineJointMitering.Mitered;
                        DrawDataGdi ddGDI = m_rdGDI.MakeLegendIconLineDrawData(iconWidth, (new PointFloat[] { new PointFloat(iconX, iconY), new PointFloat(iconX + iconWidth, iconY) }).ToRenderingType(), ls);
                       
                        // This branch computes its clip area with the false flag, unlike the
                        // point-line branch.
                        RectangleRD rrdLegendArea = CalculateLegendBoxClientAreaRectangle(legendBoxBase, false);
                        if (0 < rrdLegendArea.Width && 0 < rrdLegendArea.Height)
                        {
                            RectangleRD rClip = m_rdGDI.GetClipRect();
                            m_rdGDI.SetClipRect(rrdLegendArea);
                            m_rdGDI.DrawWithDrawData(ddGDI, true);
                            m_rdGDI.SetClipRect(rClip);
                        }
                        ls.Dispose();
                        ddGDI.Dispose();
                    }
                }
                else if (sb is LineCollection)
                {
                    LineCollection lc = sb as LineCollection;
                    LineJointMitering lim = lc.m_lineStyle.m_enumJointMitering;
                    lc.m_lineStyle.m_enumJointMitering = LineJointMitering.Mitered;
                    DrawDataGdi ddGDI = m_rdGDI.MakeLegendIconLineDrawData(iconWidth, (new PointFloat[] { new PointFloat(iconX, iconY), new PointFloat(iconX + iconWidth, iconY) }).ToRenderingType(), lc.m_lineStyle);
                    

                    RectangleRD rrdLegendArea = CalculateLegendBoxClientAreaRectangle(legendBoxBase, true);
                    if (0 < rrdLegendArea.Width && 0 < rrdLegendArea.Height)
                    {
                        RectangleRD rClip = m_rdGDI.GetClipRect();
                        m_rdGDI.SetClipRect(rrdLegendArea);
                        m_rdGDI.DrawWithDrawData(ddGDI, true);
                        m_rdGDI.SetClipRect(rClip);
                    }
                    lc.m_lineStyle.m_enumJointMitering = lim;
                }
                else if (sb is ConstantLine)
                {
                    ConstantLine cl = sb as ConstantLine;
                    LineJointMitering lim = cl.m_lineStyle.m_enumJointMitering;
                    cl.m_lineStyle.m_enumJointMitering = LineJointMitering.Mitered;
                    float fWidth = (float)cl.m_lineStyle.m_dWidth;
                    cl.m_lineStyle.m_dWidth = iconHeight / 4;
                    DrawDataGdi ddGDI = m_rdGDI.MakeLegendIconLineDrawData(iconWidth, (new PointFloat[] { new PointFloat(iconX, iconY), new PointFloat(iconX + iconWidth, iconY) }).ToRenderingType(), cl.m_lineStyle);
                    cl.m_lineStyle.m_enumJointMitering = lim;
                    cl.m_lineStyle.m_dWidth = fWidth;
                    

                    RectangleRD rrdLegendArea = CalculateLegendBoxClientAreaRectangle(legendBoxBase, true);
                    if (0 < rrdLegendArea.Width && 0 < rrdLegendArea.Height)
                    {
                        RectangleRD rClip = m_rdGDI.GetClipRect();
                        m_rdGDI.SetClipRect(rrdLegendArea);
                        m_rdGDI.DrawWithDrawData(ddGDI, true);
                        m_rdGDI.SetClipRect(rClip);
                    }
                }
                else if (sb is BarSeries)
                {
                    BarSeries bs = sb as BarSeries;
                    // A legend-only copy of the bar fill is created once, while the field is null,
                    // and cached on the series, so later calls reuse it.
                    if (bs.m_fillLegendIcon == null)
                    {
                        bs.m_fillLegendIcon = Fill.Clone(bs.m_fill, true);
                        // Bitmap fills are switched to Stretch on the copy only, so the bitmap
                        // fits the small icon rectangle without changing the fill used for the
                        // plotted bars.
                        if (bs.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            bs.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    RectangleRD rrdGraphInside;
                    RectangleRD rrd;
                    // The current graph rectangle is captured before the visibility check, so it
                    // can be restored after the icon fill is drawn against a substituted
                    // rectangle.
                    rrdGraphInside = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Location.X,
                                                        m_viewXY.m_drawRoundGraphRectInside.Location.Y,
                                                        m_viewXY.m_drawRoundGraphRectInside.Width,
                                                        m_viewXY.m_drawRoundGraphRectInside.Height);
                    // The rectangle is centered vertically on iconY. It is passed by ref, so the
                    // check may adjust it; the adjusted result is what becomes the temporary graph
                    // rectangle.
                    rrd = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    if (CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rrd, true))
                    {
                        // Each coordinate is truncated to a whole pixel with (float)(int), for
                        // example 12.7 becomes 12. DrawRectFillGDI is then called while this icon
                        // rectangle stands in for the graph rectangle.
                        m_viewXY.m_drawRoundGraphRectInside = new RectangleRD((float)(int)rrd.X,
                                                                         (float)(int)rrd.Y,
                                                                         (float)(int)rrd.Width,
                                                                         (float)(int)rrd.Height);
                        // The fill is inset 3 pixels on each side and uses the checkbox row's top
                        // and height. Example: iconX 40 and iconWidth 30 give x 43 and width 24.
                        DrawRectFillGDI(new RectangleRD(iconX + 3, checkBoxY, iconWidth - 6, checkBoxSize), bs.m_fillLegendIcon, true);
                        // Vertical bars get a 2-pixel black baseline along the bottom of the
                        // checkbox row. Horizontal bars get a 2-pixel black stem on the left,
                        // iconWidth tall and centered on the row: with iconWidth 30 and
                        // checkBoxSize 14 it starts 8 pixels above checkBoxY.
                        if (m_viewXY.BarViewOptions.Orientation == BarsOrientation.Vertical)
                        {
                            RectangleRD rrdClip = m_rdGDI.GetClipRect();
                            RectangleRD rrdHorizontalScrollBar = CalculateLegendBoxClientAreaRectangle(legendBoxBase, true);
                            m_rdGDI.SetClipRect(rrdHorizontalScrollBar);
                            m_rdGDI.DrawRect(new RectangleRD(iconX, (checkBoxY + checkBoxSize) - 2, iconWidth, 2), ColorRD.Black);
                            m_rdGDI.SetClipRect(rrdClip);
                        }
                        else
                        {
                            RectangleRD rrdClip = m_rdGDI.GetClipRect();
                            RectangleRD rrdVerticalScrollBar = CalculateLegendBoxClientAreaRectangle(legendBoxBase, false);
                            m_rdGDI.SetClipRect(rrdVerticalScrollBar);
                            m_rdGDI.DrawRect(new RectangleRD(iconX + 1, checkBoxY - (iconWidth - checkBoxSize) / 2, 2, iconWidth), ColorRD.Black);
                            m_rdGDI.SetClipRect(rrdClip);
                        }

                        // The saved graph rectangle is put back so later plot drawing does not use
                        // the icon rectangle.
                        m_viewXY.m_drawRoundGraphRectInside = rrdGraphInside;
                    }
                }
                else if (sb is Band)
                {
                    Band b = sb as Band;
                    // Bands cache a legend-only copy of their fill in the same way as bars, with
                    // bitmap fills stretched on the copy only.
                    if (b.m_fillLegendIcon == null)
                    {
                        b.m_fillLegendIcon = Fill.Clone(b.m_fill, true);
                        if (b.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            b.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    RectangleRD rrdGraphInside;
                    RectangleRD rrd;
                    rrd = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    if (CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rrd, true))
                    {
                        // Unlike the bar branch, the graph rectangle is saved only after the check
                        // passes, which is the only path that changes it.
                        rrdGraphInside = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Location.X,
                                                            m_viewXY.m_drawRoundGraphRectInside.Location.Y,
                                                            m_viewXY.m_drawRoundGraphRectInside.Width,
                                                            m_viewXY.m_drawRoundGraphRectInside.Height);
                        m_viewXY.m_drawRoundGraphRectInside = new RectangleRD((float)(int)rrd.X,
                                                                         (float)(int)rrd.Y,
                                                                         (float)(int)rrd.Width,
                                                                         (float)(int)rrd.Height);

                        DrawRectFillGDI(new RectangleRD(iconX + 3, checkBoxY, iconWidth - 6, checkBoxSize), b.m_fillLegendIcon, true);

                        m_viewXY.m_drawRoundGraphRectInside = rrdGraphInside;
                    }
                }
                else if (sb is StockSeries)
                {
                    StockSeries ds = sb as StockSeries;
                    // Stock series keep separate cached legend fills for rising and falling
                    // candles, each cloned from its own fill the first time it is needed.
                    if (ds.m_fillLegendIconUp == null)
                    {
                        ds.m_fillLegendIconUp = Fill.Clone(ds.m_fillUp, true);
                        if (ds.m_fillLegendIconUp.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            ds.m_fillLegendIconUp.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    if (ds.m_fillLegendIconDown == null)
                    {
                        ds.m_fillLegendIconDown = Fill.Clone(ds.m_fillDown, true);
                        if (ds.m_fillLegendIconDown.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            ds.m_fillLegendIconDown.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    RectangleRD rrdGraphInside;
                    RectangleRD rrd;
                    rrd = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    if (this.CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rrd, true))
                    {
                        rrdGraphInside = new RectangleRD(this.m_viewXY.m_drawRoundGraphRectInside.Location.X,
                                                            this.m_viewXY.m_drawRoundGraphRectInside.Location.Y,
                                                            this.m_viewXY.m_drawRoundGraphRectInside.Width,
                                                            this.m_viewXY.m_drawRoundGraphRectInside.Height);
                        m_viewXY.m_drawRoundGraphRectInside = new RectangleRD(
                            (float)(int)rrd.X,
                            (float)(int)rrd.Y,
                            (float)(int)rrd.Width,
                            (float)(int)rrd.Height);

                        // Each candle body gets just under half the icon width, for example (30 -
                        // 2) / 2 = 14.
                        int iHalfWidth = (iconWidth - 2) / 2;

                        // The candlestick icon shows a rising candle on the left quarter and a
                        // falling one on the right quarter. Each stick is centered on its quarter:
                        // with iconWidth 30 and stick width 3, the left stick starts at iconX + 7
                        // - 1 - 1 = iconX + 5.
                        if (ds.m_style == StockStyle.CandleStick)
                        {
                            this.m_rdGDI.DrawRect(new RectangleRD(
                                iconX + iconWidth / 4 - ds.m_iStickWidth / 2 - 1,
                                checkBoxY - 2,
                                ds.m_iStickWidth,
                                iconHeight - 1),
                                ds.m_colorStickUp);
                            // The bodies start a third of the icon height above iconY and span
                            // three quarters of it; with iconHeight 16 that is iconY - 6 down to
                            // 12 pixels tall. The up body fills the left half and the down body
                            // starts at iconX + iconWidth / 2.
                            DrawRectFillGDI(new RectangleRD(
                                iconX,
                                iconY - iconHeight / 3 - 1,
                                iHalfWidth,
                                (iconHeight * 3) / 4),
                                ds.m_fillLegendIconUp, true);
                            this.m_rdGDI.DrawRect(new RectangleRD(
                                iconX + iconWidth - iconWidth / 4 - ds.m_iStickWidth / 2 - 1,
                                checkBoxY - 2,
                                ds.m_iStickWidth,
                                iconHeight - 1),
                                ds.m_colorStickDown);
                            this.DrawRectFillGDI(new RectangleRD(
                                iconX + iconWidth / 2,
                                iconY - iconHeight / 3 - 1,
                                iHalfWidth,
                                (iconHeight * 3) / 4),
                                ds.m_fillLegendIconDown, true);
                        }
                        else
                        {
                            // In the non-candlestick style each side is a 2-pixel stick plus a
                            // four-point polyline that draws an open tick on the left and a close
                            // tick on the right, using a temporary 2-pixel line style.
                            LineStyle ls = new LineStyle(null);
                            ls.m_color = ds.m_colorStickUp;
                            ls.m_dWidth = 2;
                            int iX = iconX + iconWidth / 4 - 2;
                            this.m_rdGDI.DrawRect(new RectangleRD(
                                    iX,
                                    checkBoxY - 2,
                                    2,
                                    iconHeight - 1),
                                    ds.m_colorStickUp);
                            // On the rising side the left tick sits low (checkBoxY + iconHeight -
                            // 6) and the right tick high (checkBoxY + 9), so close is above open.
                            DrawDataGdi ddGDI = m_rdGDI.MakeLineDrawData((new PointFloat[]
                                { new PointFloat(iX - 3, checkBoxY + iconHeight - 6),
                                new PointFloat(iX, checkBoxY + iconHeight - 6),
                                new PointFloat(iX + 1, checkBoxY + 9),
                                new PointFloat(iX + 5, checkBoxY + 9)}).ToRenderingType(),
                                true, ls, false);
                            this.m_rdGDI.DrawWithDrawData(ddGDI, true);

                            iX = iconX + iconWidth - iconWidth / 4 - 2;
                            this.m_rdGDI.DrawRect(new RectangleRD(
                                    iX,
                                    checkBoxY - 2,
                                    2,
                                    iconHeight - 1),
                                    ds.m_colorStickDown);

                            // The same line style is recolored for the falling side, whose ticks
                            // are mirrored: open high at checkBoxY + 3 and close low, near the
                            // bottom.
                            ls.m_color = ds.m_colorStickDown;
                            ddGDI = m_rdGDI.MakeLineDrawData((new PointFloat[]
                                { new PointFloat(iX - 3, checkBoxY + 3),
                                new PointFloat(iX, checkBoxY + 3),
                                new PointFloat(iX + 1, checkBoxY + iconHeight - 6),
                                new PointFloat(iX + 5, checkBoxY + iconHeight - 6)}).ToRenderingType(),
                                true, ls, false);
                            this.m_rdGDI.DrawWithDrawData(ddGDI, true);
                            ls.Dispose();
                        }
                        m_viewXY.m_drawRoundGraphRectInside = rrdGraphInside;
                    }
                }
                else if (sb is HighLowSeriesBase)
                {
                    HighLowSeriesBase hl = sb as HighLowSeriesBase;
                    // A 3 x 5 grid of icon coordinates. Example: with iconY 20 and iconHeight 16,
                    // the Y values are iY0 12, iY1a 16, iY1 20, iY1b 24 and iY2 28, and the X
                    // values are the left edge, the middle and the right edge.
                    int iX0 = iconX, iX1 = iX0 + iconWidth / 2, iX2 = iX0 + iconWidth;
                    int iY0 = iconY - iconHeight / 2, iY1a = iY0 + iconHeight / 4, iY1 = iY0 + iconHeight / 2, iY2 = iY0 + iconHeight, iY1b = iY2 - iconHeight / 4;

                    RectangleRD rrd;
                    // The checked rectangle is 2 pixels larger than the icon in each direction, so
                    // lines drawn on the icon's right and bottom edges are not cut off.
                    rrd = new RectangleRD(iX0, iY0, iconWidth + 2, iconHeight + 2);
                    if (this.CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rrd, true))
                    {
                        RectangleRD rrdGraphInside = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Location.X,
                                                     m_viewXY.m_drawRoundGraphRectInside.Location.Y,
                                                     m_viewXY.m_drawRoundGraphRectInside.Width,
                                                     m_viewXY.m_drawRoundGraphRectInside.Height);
                        m_viewXY.m_drawRoundGraphRectInside = new RectangleRD(
                            (float)(int)rrd.X,
                            (float)(int)rrd.Y,
                            (float)(int)rrd.Width,
                            (float)(int)rrd.Height);

                        // Each group of three points is one triangle, four triangles in all. For
                        // HighLowSeries they fill the band between the high polyline (iY1a, iY0,
                        // iY1) and the low polyline (iY2, iY1b, iY1b); for other high-low series
                        // the lower edge is the icon bottom iY2, giving an area under the high
                        // line.
                        PointFloat[] triangles = new PointFloat[0];
                        if (sb is HighLowSeries)
                        {
                            triangles = new PointFloat[]
                                    { new PointFloat(iX0, iY1a), new PointFloat(iX0, iY2), new PointFloat(iX1, iY1b),
                                      new PointFloat(iX0, iY1a), new PointFloat(iX1, iY1b), new PointFloat(iX1, iY0), 
                                      new PointFloat(iX1, iY1b), new PointFloat(iX2, iY1), new PointFloat(iX1, iY0), 
                                      new PointFloat(iX1, iY1b), new PointFloat(iX2, iY1b), new PointFloat(iX2, iY1) 
                                    };
                        }
                        else
                        {
                            triangles = new PointFloat[]
                                    { new PointFloat(iX0, iY1a), new PointFloat(iX0, iY2), new PointFloat(iX1, iY2),
                                      new PointFloat(iX0, iY1a), new PointFloat(iX1, iY2), new PointFloat(iX1, iY0), 
                                      new PointFloat(iX1, iY2), new PointFloat(iX2, iY2), new PointFloat(iX1, iY0), 
                                      new PointFloat(iX1, iY0), new PointFloat(iX2, iY2), new PointFloat(iX2, iY1) 
                                    };
                        }
                        // The area is filled with the single fill color only, without any
                        // gradient.
                        DrawDataGdi ddGDI = m_rdGDI.MakeTriangleDrawData(triangles.ToRenderingType(), hl.m_fill.m_color, false);
                        m_rdGDI.DrawWithDrawData(ddGDI, true);

                        // The low line is drawn only for HighLowSeries, along the band's lower
                        // edge. Its width is capped at 2 for the icon and restored, along with
                        // mitering, before drawing.
                        if (hl.m_bLineVisibleLow)
                        {
                            if (sb is HighLowSeries)
                            {
                                LineJointMitering lim = hl.m_lineStyleLow.m_enumJointMitering;
                                hl.m_lineStyleLow.m_enumJointMitering = LineJointMitering.Mitered;
                                float fWidth = (float)hl.m_lineStyleLow.m_dWidth;
                                if (2 < fWidth) { hl.m_lineStyleLow.m_dWidth = 2; }
                                DrawDataGdi ddGDI2 = m_rdGDI.MakeLineDrawData((new PointFloat[]
                                        { new PointFloat(iX0, iY2), new PointFloat(iX1, iY1b), new PointFloat(iX2, iY1b)}).ToRenderingType(),
                                        false, hl.m_lineStyleLow, false);
                                hl.m_lineStyleLow.m_enumJointMitering = lim;
                                hl.m_lineStyleLow.m_dWidth = fWidth;
                                m_rdGDI.DrawWithDrawData(ddGDI2, true);
                            }
                        }
                        // The high line follows the top of the filled shape, with the same
                        // temporary width cap and mitering, both restored before drawing.
                        if (hl.m_bLineVisible)
                        {
                            LineJointMitering lim = hl.m_lineStyle.m_enumJointMitering;
                            float fWidth = (float)hl.m_lineStyle.m_dWidth;
                            if (2 < fWidth) { hl.m_lineStyle.m_dWidth = 2; }
                            hl.m_lineStyle.m_enumJointMitering = LineJointMitering.Mitered;

                            DrawDataGdi ddGDI2 = m_rdGDI.MakeLineDrawData((new PointFloat[]
                                        { new PointFloat(iX0, iY1a), new PointFloat(iX1, iY0), new PointFloat(iX2, iY1)}).ToRenderingType(),
                                        false, hl.m_lineStyle, false);
                            hl.m_lineStyle.m_enumJointMitering = lim;
                            hl.m_lineStyle.m_dWidth = fWidth;
                            m_rdGDI.DrawWithDrawData(ddGDI2, true);
                        }
                        // High-low markers are sized from half the icon width rather than the full
                        // icon; with iconWidth 30, fCenter is 15 and the larger marker side
                        // becomes 7.5.
                        float fCenter = ((float)iconWidth) / 2;
                        if (hl.m_bPointsVisibleLow)
                        {
                            double dWidth = hl.m_pointStyleLow.m_dWidth;
                            double dHeight = hl.m_pointStyleLow.m_dHeight;
                            double dBorderWidth = hl.m_pointStyleLow.m_dBorderWidth;
                            float fRatio = (float)(dWidth / dHeight);
                            if (fRatio < 1)
                            {
                                hl.m_pointStyleLow.m_dWidth = 0.5 * fCenter * fRatio;
                                hl.m_pointStyleLow.m_dHeight = 0.5 * fCenter;
                            }
                            else
                            {
                                hl.m_pointStyleLow.m_dWidth = 0.5 * fCenter;
                                hl.m_pointStyleLow.m_dHeight = 0.5 * fCenter / fRatio;
                            }
                            if (0 < dBorderWidth) { hl.m_pointStyleLow.m_dBorderWidth = 2; }
                            // The low marker sits at the icon's horizontal middle on the bottom
                            // edge (iconY + iconHeight / 2, which equals iY2). Flag shapes are
                            // shifted by the rotated quarter-height offset and then raised another
                            // 4 pixels.
                            int iCenterX0 = iconX, iCenterY0 = iconY;
                            if (hl.m_pointStyleLow.m_enumShape == Shape.Flag ||
                                hl.m_pointStyleLow.m_enumShape == Shape.FlagLightning)
                            {
                                float fD = (float)MathRoutines.DegreesAsRadians(hl.m_pointStyleLow.m_dAngle);
                                SharpDX.Vector2 vMove = new SharpDX.Vector2(0, iconHeight);
                                SharpDX.Vector4 v4Move = SharpDX.Vector2.Transform(vMove, SharpDX.Matrix.RotationZ(fD));
                                vMove.X = v4Move.X / 4; vMove.Y = v4Move.Y / 4;
                                iCenterX0 -= (int)vMove.X;
                                iCenterY0 += (int)vMove.Y - 4;
                            }
                            DrawDataGdi ddGDI2 = m_rdGDI.MakeShapeListDrawData((new PointFloat[]{new PointFloat(iCenterX0 + iconWidth / 2, iCenterY0 + iconHeight / 2)}).ToRenderingType(),
                                                                     hl.m_pointStyleLow.ToMarkerSymbolData(),
                                                                     PointColoringTarget.Off,
                                                                     null);
                            // The original low-marker size and border are restored before drawing,
                            // since the draw data already holds the scaled copy.
                            hl.m_pointStyleLow.m_dWidth = dWidth;
                            hl.m_pointStyleLow.m_dHeight = dHeight;
                            hl.m_pointStyleLow.m_dBorderWidth = dBorderWidth;
                            m_rdGDI.DrawWithDrawData(ddGDI2, true);
                        }
                        if (hl.m_bPointsVisibleHigh)
                        {
                            double dWidth = hl.m_pointStyleHigh.m_dWidth;
                            double dHeight = hl.m_pointStyleHigh.m_dHeight;
                            double dBorderWidth = hl.m_pointStyleHigh.m_dBorderWidth;
                            float fRatio = (float)(dWidth / dHeight);
                            if (fRatio < 1)
                            {
                                hl.m_pointStyleHigh.m_dWidth = 0.5 * fCenter * fRatio;
                                hl.m_pointStyleHigh.m_dHeight = 0.5 * fCenter;
                            }
                            else
                            {
                                hl.m_pointStyleHigh.m_dWidth = 0.5 * fCenter;
                                hl.m_pointStyleHigh.m_dHeight = 0.5 * fCenter / fRatio;
                            }
                            if (0 < dBorderWidth) { hl.m_pointStyleHigh.m_dBorderWidth = 2; }
                            // The high marker mirrors the low one, placed at the top edge (iconY -
                            // iconHeight / 2, which equals iY0), and its flag offset has no extra
                            // 4-pixel lift.
                            int iCenterX1 = iconX, iCenterY1 = iconY;
                            if (hl.m_pointStyleHigh.m_enumShape == Shape.Flag ||
                                hl.m_pointStyleHigh.m_enumShape == Shape.FlagLightning)
                            {
                                float fD = (float)MathRoutines.DegreesAsRadians(hl.m_pointStyleHigh.m_dAngle);
                                SharpDX.Vector2 vMove = new SharpDX.Vector2(0, iconHeight);
                                SharpDX.Vector4 v4Move = SharpDX.Vector2.Transform(vMove, SharpDX.Matrix.RotationZ(fD));
                                vMove.X = v4Move.X / 4; vMove.Y = v4Move.Y / 4;
                                iCenterX1 -= (int)vMove.X;
                                iCenterY1 += (int)vMove.Y;
                            }
                            DrawDataGdi ddGDI2 = m_rdGDI.MakeShapeListDrawData((new PointFloat[]{new PointFloat(iCenterX1 + iconWidth / 2, iCenterY1 - iconHeight / 2)}).ToRenderingType(),
                                                                     hl.m_pointStyleHigh.ToMarkerSymbolData(),
                                                                     PointColoringTarget.Off,
                                                                     null);
                            hl.m_pointStyleHigh.m_dWidth = dWidth;
                            hl.m_pointStyleHigh.m_dHeight = dHeight;
                            hl.m_pointStyleHigh.m_dBorderWidth = dBorderWidth;
                            m_rdGDI.DrawWithDrawData(ddGDI2, true);
                        }
                        m_viewXY.m_drawRoundGraphRectInside = rrdGraphInside;
                    }
                }
                else if (sb is PolygonSeries)
                {
                    PolygonSeries ps = sb as PolygonSeries;
                    // Polygon icons use the same grid as high-low icons and the same 2-pixel
                    // margin in the checked rectangle.
                    int iX0 = iconX, iX1 = iX0 + iconWidth / 2, iX2 = iX0 + iconWidth;
                    int iY0 = iconY - iconHeight / 2, iY1a = iY0 + iconHeight / 4, iY1 = iY0 + iconHeight / 2, iY2 = iY0 + iconHeight, iY1b = iY2 - iconHeight / 4;
                    
                    RectangleRD rrd;
                    rrd = new RectangleRD(iX0, iY0, iconWidth + 2, iconHeight + 2);
                    if (this.CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rrd, true))
                    {
                        RectangleRD rrdGraphInside = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Location.X,
                                                     m_viewXY.m_drawRoundGraphRectInside.Location.Y,
                                                     m_viewXY.m_drawRoundGraphRectInside.Width,
                                                     m_viewXY.m_drawRoundGraphRectInside.Height);
                        m_viewXY.m_drawRoundGraphRectInside = new RectangleRD(
                            (float)(int)rrd.X,
                            (float)(int)rrd.Y,
                            (float)(int)rrd.Width,
                            (float)(int)rrd.Height);
                       
                        // The four triangles tile a six-sided shape whose corners are the same
                        // ones traced by the border polyline below: bottom-left, left quarter, top
                        // middle, right middle, right three-quarter, bottom middle.
                        PointFloat[] triangles = new PointFloat[]
                                { new PointFloat(iX0, iY1a), new PointFloat(iX0, iY2), new PointFloat(iX1, iY2),
                                  new PointFloat(iX0, iY1a), new PointFloat(iX1, iY2), new PointFloat(iX1, iY0), 
                                  new PointFloat(iX1, iY2), new PointFloat(iX2, iY1), new PointFloat(iX1, iY0), 
                                  new PointFloat(iX1, iY2), new PointFloat(iX2, iY1b), new PointFloat(iX2, iY1) 
                                };
                        int iNumberOfPoints = triangles.Length;
                        ColorRD[] colors = new ColorRD[iNumberOfPoints];
                        for (int i = iNumberOfPoints - 1; 0 <= i; --i)
                        {
                            double dPercentage = 0;
                            dPercentage = 100 * ((iY2 - triangles[i].Y) / iconHeight);
                            colors[i] = ps.m_fill.m_color.CalculateGradient(ps.m_fill.m_colorGradient, dPercentage);
                        }
                        // Only the base fill color is passed to the triangle draw.
                        DrawDataGdi ddGDI = m_rdGDI.MakeTriangleDrawData(triangles.ToRenderingType(), ps.m_fill.m_color, false);
                        m_rdGDI.DrawWithDrawData(ddGDI, true);

                        // The border is a closed polyline that starts and ends at the bottom-left
                        // corner. Its width is capped at 2 for the icon and restored, with
                        // mitering, before drawing.
                        if (ps.m_bBorderVisible)
                        {
                            LineJointMitering lim = ps.m_lineStyle.m_enumJointMitering;
                            ps.m_lineStyle.m_enumJointMitering = LineJointMitering.Mitered;
                            float fWidth = (float)ps.m_lineStyle.m_dWidth;
                            if (2 < fWidth) { ps.m_lineStyle.m_dWidth = 2; }
                            DrawDataGdi ddGDI2 = m_rdGDI.MakeLineDrawData((new PointFloat[]
                                    { new PointFloat(iX0, iY2), new PointFloat(iX0, iY1a), new PointFloat(iX1, iY0), new PointFloat(iX2, iY1), new PointFloat(iX2, iY1b), new PointFloat(iX1, iY2), new PointFloat(iX0, iY2)}).ToRenderingType(),
                                    false, ps.m_lineStyle, false);
                            ps.m_lineStyle.m_enumJointMitering = lim;
                            ps.m_lineStyle.m_dWidth = fWidth;
                            m_rdGDI.DrawWithDrawData(ddGDI2, true);
                        }
                        m_viewXY.m_drawRoundGraphRectInside = rrdGraphInside;
                    }
                }
            }
            // The label is measured at full length first, so the clip check can show whether it
            // fits in the visible client area.
            RectangleRD rrdTextArea = m_measureString(text, font);
            RectangleRD rrdText = new RectangleRD(textX, textY, rrdTextArea.Width, rrdTextArea.Height);
            if (this.CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rrdText, false))
            {
                // A clipped rectangle narrower than the measured text means the label would be cut
                // off, so FitTextInRectangle rewrites text through its ref parameter to fit
                // rrdText.
                if (rrdText.Width < rrdTextArea.Width)
                {
                    FitTextInRectangle(ref text, font, new delegateMeasureString(m_measureString), ref rrdText, textX);
                }
                RectangleRD rrdClip_not = RectangleRD.Empty;
                // The item is queued with Far alignment on both axes, anchored at (textX, textY),
                // and with an empty clip rectangle held in a local because the constructor takes
                // it by ref.
                BatchTextDrawItem tdi = new BatchTextDrawItem(legendBoxBase, null, text, (new PointFloat(textX, textY)).ToRenderingType(), font, color, Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0, ref rrdClip_not);
                // The text is measured again because FitTextInRectangle may have shortened it; the
                // stored size must match the string actually queued.
                tdi.m_rectFTextMeasured = m_measureString(text, font);
                listBatchTexts.Add(tdi);
            }
            if (drawCheckBox)
            {
                // draw CheckBox

                RectangleRD rrdCheck = new RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
                // The checkbox is drawn only if its rectangle passes the client-area check, and it
                // is clipped to the rectangle that check leaves, so a partly scrolled checkbox is
                // cut at the box edge.
                if (this.CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref rrdCheck, true))
                {
                    RectangleRD rClip = m_rdGDI.GetClipRect();
                    m_rdGDI.SetClipRect(rrdCheck);
                    // The check mark follows sb.m_bVisible, so the checkbox shows whether the
                    // series is currently visible.
                    m_rdGDI.DrawCheckBox(checkBoxX, checkBoxY, checkBoxSize, legendBoxBase.m_iLegendBoxCheckBoxBorderWidth, sb.m_bVisible, legendBoxBase.m_colorCheckBox, legendBoxBase.m_colorCheckMark);
                    m_rdGDI.SetClipRect(rClip);
                    // The drawn rectangle, truncated to whole pixels, is stored on the series'
                    // mouse object as the checkbox hit area.
                    sb.m_lbMouseObject.m_rectLegendCheckBox = new RectangleRD((float)(int)rrdCheck.X, (float)(int)rrdCheck.Y, (float)(int)rrdCheck.Width, (float)(int)rrdCheck.Height);
                }
                else
                {
                    // When the checkbox is out of view, its stored rectangle is cleared so a
                    // rectangle from an earlier draw is not kept. When drawCheckBox is false, the
                    // stored value is left untouched.
                    sb.m_lbMouseObject.m_rectLegendCheckBox = RectangleRD.Empty;
                }
            }
        }
    }
}
