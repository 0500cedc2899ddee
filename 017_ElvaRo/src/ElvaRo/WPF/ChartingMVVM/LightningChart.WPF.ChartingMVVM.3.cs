/*
 * Draws one legend entry for an XY series in the order icon, text, checkbox, and appends the
 * entry's text to a caller-supplied list rather than drawing it here. The icon branch is chosen by
 * the series' runtime type: line-like series get a horizontal line and a point marker, bar, band
 * and stock series get filled boxes, and high-low and polygon series get a small filled shape with
 * outlines. To reuse the series' own styles at icon size, the method changes their width, height,
 * border or pattern fields and m_viewXY.mtxxn for a moment, then puts the saved values back. The
 * checkbox step records the checkbox rectangle on the series, or RectangleRD.Empty when mtvtb
 * rejects it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using WinFormsApplication = System.Windows.Forms.Application;
using System.Windows.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region ********** private methods

        /// <summary>
        /// Works on one entry: icon geometry comes from iconX, iconY (the icon's vertical centre
        /// line), iconWidth and iconHeight; the checkbox and fill boxes use entryTop and boxSize;
        /// text starts at textX, textY. The else-if chain picks the first matching type, so a
        /// series of none of the listed types gets no icon but still gets its text entry and
        /// checkbox. Nothing is drawn for the icon when legendBox.m_bShowIcons is false.
        /// </summary>
        private void mtvwt(WPF.ChartingMVVM.Views.LegendBoxBase legendBox, WPF.ChartingMVVM.SeriesXY.SeriesBaseXY series, string text, ColorRD textColor, jjkol font, int checkBoxX, int entryTop, int boxSize, int iconX, int iconY, int iconWidth, int iconHeight,
        int textX, int textY, int entryWidth, bool showCheckBox, ref List<jjkoa> entries)
        {
            //
            // icons
            if (legendBox.m_bShowIcons)
            {
                // AreaSeries and HighLowSeries are kept out of this branch so they are tested
                // against the later branches instead.
                if (series is WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase
                    && !(series is WPF.ChartingMVVM.SeriesXY.AreaSeries)
                    && !(series is WPF.ChartingMVVM.SeriesXY.HighLowSeries))
                {
                    WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase pointLineSeries = (series as WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase);
                    //
                    // line
                    if (pointLineSeries.m_bLineVisible)
                    {
                        jjkna oldPattern = pointLineSeries.m_lineStyle.mtwja;
                        pointLineSeries.m_lineStyle.mtwja = jjkna.mtskj;
                        // Both points share iconY, so the line is horizontal and runs the full
                        // icon width, from iconX to iconX+iconWidth.
                        jjkqy lineShape = mtuzw.mttel(iconWidth, new PointFloat[]{
                            new PointFloat(iconX, iconY),
                            new PointFloat(iconX+iconWidth, iconY)},
                            pointLineSeries.m_lineStyle);
                        pointLineSeries.m_lineStyle.mtwja = oldPattern;
                        // When the rectangle from mtvtc has zero width or height, the shape is
                        // built but never drawn.
                        RectangleRD clip = mtvtc(legendBox, true);
                        if (clip.Width > 0 && clip.Height > 0)
                        {
                            // The value saved here goes back to mtuzw.mttdv once this one shape is
                            // drawn, so the clip set for the icon does not carry over to later
                            // drawing.
                            RectangleRD oldClip = mtuzw.mttdu();
                            mtuzw.mttdv(clip);
                            mtuzw.mttde(lineShape, true);
                            mtuzw.mttdv(oldClip);
                        }
                    }
                    //
                    // points
                    if (pointLineSeries.m_bPointsVisible)
                    {
                        double d_w = pointLineSeries.m_pointStyle.m_dWidth;
                        double d_h = pointLineSeries.m_pointStyle.m_dHeight;
                        double d_bw = pointLineSeries.m_pointStyle.m_dBorderWidth;
                        // Worked example with width 10 and height 20: step is 0.5, which is below
                        // 1, so the marker becomes 0.25*iconWidth wide and 0.5*iconHeight high.
                        // With iconWidth 20 and iconHeight 12 that gives 5 by 6. A height of 0
                        // makes step infinite (or NaN when the width is 0 too), and both of those
                        // take the else branch.
                        float step = (float)(d_w / d_h);
                        if (step < 1)
                        {
                            pointLineSeries.m_pointStyle.m_dWidth = 0.5 * iconWidth * step;
                            pointLineSeries.m_pointStyle.m_dHeight = 0.5 * iconHeight;
                        }
                        else
                        {
                            pointLineSeries.m_pointStyle.m_dWidth = 0.5 * iconWidth;
                            pointLineSeries.m_pointStyle.m_dHeight = 0.5 * iconHeight / step;
                        }
                        // Any nonzero border is drawn at 2.0 in the icon. A border width of 0
                        // stays 0, so borderless markers stay borderless.
                        if (0 < pointLineSeries.m_pointStyle.m_dBorderWidth)
                        {
                            pointLineSeries.m_pointStyle.m_dBorderWidth = 2.0;
                        }
                        // Flag shapes are shifted by a quarter of a vector of length iconHeight,
                        // rotated by the style angle. At angle 0 the rotated vector is (0,
                        // iconHeight), so xh is unchanged and yh moves down by iconHeight/4, which
                        // is 3 pixels for an icon 12 high.
                        int xh = iconX, yh = iconY;
                        jjkqy pointShape;
                        if (pointLineSeries.m_pointStyle.m_enumShape == Shape.Flag || pointLineSeries.m_pointStyle.m_enumShape == Shape.FlagLightning)
                        {
                            float angle = (float)MathRoutines.DegreesAsRadians(pointLineSeries.m_pointStyle.m_dAngle);
                            SharpDX.Vector2 vt = new SharpDX.Vector2(0, iconHeight);
                            // SharpDX's Vector2.Transform with a matrix returns a Vector4; only
                            // its X and Y are used.
                            SharpDX.Vector4 vt_rot = SharpDX.Vector2.Transform(vt, SharpDX.Matrix.RotationZ(angle));
                            vt.X = vt_rot.X / 4;
                            vt.Y = vt_rot.Y / 4;
                            xh -= (int)vt.X;
                            yh += (int)vt.Y;
                        }
                        // The marker is centred horizontally at xh + iconWidth/2, using integer
                        // division, on the icon's centre line unless the flag shift moved it. It
                        // is built while the temporary size is still in the style.
                        pointShape = mtuzw.mttdy(new PointFloat[] { new PointFloat(xh + iconWidth / 2, yh) }, jjkrh.mttlk(pointLineSeries.m_pointStyle), PointColoringTarget.Off, null);
                        pointLineSeries.m_pointStyle.m_dWidth = d_w;
                        pointLineSeries.m_pointStyle.m_dHeight = d_h;
                        pointLineSeries.m_pointStyle.m_dBorderWidth = d_bw;
                        RectangleRD clip = mtvtc(legendBox, true);
                        if (clip.Width > 0 && clip.Height > 0)
                        {
                            RectangleRD oldClip = mtuzw.mttdu();
                            mtuzw.mttdv(clip);
                            mtuzw.mttde(pointShape, true);
                            mtuzw.mttdv(oldClip);
                        }
                        // Only this point shape is disposed here; the line shape above is handed
                        // to mttde without a dispose in this method.
                        if (pointShape != null) pointShape.Dispose();
                    }
                }
                else if (series is WPF.ChartingMVVM.SeriesXY.BlockSeriesBase)
                {
                    WPF.ChartingMVVM.SeriesXY.BlockSeriesBase blockSeries = (series as WPF.ChartingMVVM.SeriesXY.BlockSeriesBase);
                    // A block series gets a legend line only while the series itself is visible.
                    if (blockSeries.m_bVisible)
                    {
                        LineStyle lineStyle = new LineStyle(null);
                        lineStyle.Width = blockSeries.m_dLineWidth;
                        lineStyle.Pattern = LinePattern.Solid;
                        lineStyle.Color = (Color)blockSeries.mtsnw;
                        lineStyle.AntiAliasing = LineAntialias.Normal;
                        lineStyle.mtwja = jjkna.mtskj;
                        jjkqy lines = mtuzw.mttel(iconWidth, new PointFloat[] {
                        new PointFloat(iconX, iconY),
                        new PointFloat(iconX+iconWidth, iconY)}, lineStyle);
                        // The block-series line is clipped with mtvtc called with false, whereas
                        // the other line icons pass true.
                        RectangleRD clip = mtvtc(legendBox, false);
                        if (clip.Width > 0 && clip.Height > 0)
                        {
                            RectangleRD oldClip = mtuzw.mttdu();
                            mtuzw.mttdv(clip);
                            mtuzw.mttde(lines, true);
                            mtuzw.mttdv(oldClip);
                        }
                        lineStyle.Dispose();
                        lines.Dispose();
                    }
                }
                else if (series is WPF.ChartingMVVM.SeriesXY.LineCollection)
                {
                    WPF.ChartingMVVM.SeriesXY.LineCollection lineCollection = series as WPF.ChartingMVVM.SeriesXY.LineCollection;
                    jjkna oldPattern = (lineCollection.m_lineStyle.mtwja);
                    lineCollection.m_lineStyle.mtwja = jjkna.mtskj;
                    jjkqy lines = mtuzw.mttel(iconWidth, new PointFloat[] {
                    new PointFloat(iconX, iconY),
                    new PointFloat(iconX+iconWidth, iconY)}, lineCollection.m_lineStyle);
                    RectangleRD clip = mtvtc(legendBox, true);
                    if (clip.Width > 0 && clip.Height > 0)
                    {
                        RectangleRD oldClip = mtuzw.mttdu();
                        mtuzw.mttdv(clip);
                        mtuzw.mttde(lines, true);
                        mtuzw.mttdv(oldClip);
                    }
                    lineCollection.m_lineStyle.mtwja = oldPattern;
                }
                else if (series is WPF.ChartingMVVM.SeriesXY.ConstantLine)
                {
                    WPF.ChartingMVVM.SeriesXY.ConstantLine constantLine = (series as WPF.ChartingMVVM.SeriesXY.ConstantLine);
                    jjkna oldPattern = (constantLine.m_lineStyle.mtwja);
                    constantLine.m_lineStyle.mtwja = jjkna.mtskj;
                    float oldwidth = (float)constantLine.m_lineStyle.m_dWidth;
                    constantLine.m_lineStyle.m_dWidth = iconHeight / 4;
                    jjkqy lineShape = mtuzw.mttel(iconWidth, new PointFloat[]{
                            new PointFloat(iconX, iconY),
                            new PointFloat(iconX+iconWidth, iconY)}, constantLine.m_lineStyle);
                    constantLine.m_lineStyle.mtwja = oldPattern;
                    constantLine.m_lineStyle.m_dWidth = oldwidth;
                    RectangleRD clip = mtvtc(legendBox, true);
                    if (clip.Width > 0 && clip.Height > 0)
                    {
                        RectangleRD oldClip = mtuzw.mttdu();
                        mtuzw.mttdv(clip);
                        mtuzw.mttde(lineShape, true);
                        mtuzw.mttdv(oldClip);
                    }
                }
                else if (series is WPF.ChartingMVVM.SeriesXY.BarSeries)
                {
                    WPF.ChartingMVVM.SeriesXY.BarSeries barSeries = (series as WPF.ChartingMVVM.SeriesXY.BarSeries);
                    // The legend fill is built from m_fill on first use and cached on the series,
                    // so later legend passes reuse it. Bitmap fills are switched to Stretch so the
                    // bitmap covers the whole small box.
                    if (barSeries.m_fillLegendIcon == null)
                    {
                        barSeries.m_fillLegendIcon = Fill.mtubs(barSeries.m_fill, true);
                        if (barSeries.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                            barSeries.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }
                    RectangleRD oldViewport = new RectangleRD(this.m_viewXY.mtxxn.Location.X, this.m_viewXY.mtxxn.Location.Y, this.m_viewXY.mtxxn.Width, this.m_viewXY.mtxxn.Height);
                    RectangleRD iconRect = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    // mtvtb takes iconRect by ref and may change it; the rectangle it leaves is
                    // what becomes the temporary viewport. When it returns false, nothing of the
                    // bar icon is drawn.
                    if (mtvtb(legendBox, ref iconRect, true))
                    {
                        this.m_viewXY.mtxxn = new RectangleRD((int)iconRect.X, (int)iconRect.Y, (int)iconRect.Width, (int)iconRect.Height);
                        // The fill box is inset 3 pixels on each side of the icon and is boxSize
                        // high, starting at entryTop, so it lines up with the checkbox row.
                        mtvvw(new RectangleRD(iconX + 3, entryTop, iconWidth - 6, boxSize), barSeries.m_fillLegendIcon, true);
                        // A 2-pixel black strip marks the bar's base. For vertical bars it runs
                        // along the bottom of the box, from entryTop+boxSize-2 across the full
                        // icon width.
                        if (this.m_viewXY.BarViewOptions.Orientation == BarsOrientation.Vertical)
                        {
                            RectangleRD oldClip = mtuzw.mttdu();
                            RectangleRD clip = mtvtc(legendBox, true);
                            mtuzw.mttdv(clip);
                            mtuzw.mttdw(new RectangleRD(iconX, entryTop + boxSize - 2, iconWidth, 2), RenderingDefinitions.ColorRD.Black);
                            mtuzw.mttdv(oldClip);
                        }
                        else
                        {
                            RectangleRD oldClip = mtuzw.mttdu();
                            RectangleRD clip = mtvtc(legendBox, false);
                            mtuzw.mttdv(clip);
                            // For horizontal bars the strip stands upright at the left edge,
                            // iconWidth long and centred on the box. With iconWidth 20 and boxSize
                            // 12 it starts 4 pixels above entryTop and ends 4 pixels below the
                            // box, so its middle is entryTop+6.
                            mtuzw.mttdw(new RectangleRD(iconX + 1, entryTop - (iconWidth - boxSize) / 2, 2, iconWidth), RenderingDefinitions.ColorRD.Black);
                            mtuzw.mttdv(oldClip);
                        }
                        this.m_viewXY.mtxxn = oldViewport;
                    }
                }
                else if (series is WPF.ChartingMVVM.SeriesXY.Band)
                {
                    WPF.ChartingMVVM.SeriesXY.Band band = (series as WPF.ChartingMVVM.SeriesXY.Band);
                    // The band's legend fill is cached in the same way as the bar's: built once
                    // from m_fill, with bitmap fills stretched.
                    if (band.m_fillLegendIcon == null)
                    {
                        band.m_fillLegendIcon = Fill.mtubs(band.m_fill, true);
                        if (band.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                            band.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }
                    RectangleRD iconRect = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    if (mtvtb(legendBox, ref iconRect, true))
                    {
                        RectangleRD oldViewport = new RectangleRD(this.m_viewXY.mtxxn.Location.X, this.m_viewXY.mtxxn.Location.Y, this.m_viewXY.mtxxn.Width, this.m_viewXY.mtxxn.Height);
                        this.m_viewXY.mtxxn = new RectangleRD((int)iconRect.X, (int)iconRect.Y, (int)iconRect.Width, (int)iconRect.Height);
                        mtvvw(new RectangleRD(iconX + 3, entryTop, iconWidth - 6, boxSize), band.m_fillLegendIcon, true);
                        this.m_viewXY.mtxxn = oldViewport;
                    }
                }
                else if (series is WPF.ChartingMVVM.SeriesXY.StockSeries)
                {
                    WPF.ChartingMVVM.SeriesXY.StockSeries stockSeries = (series as WPF.ChartingMVVM.SeriesXY.StockSeries);
                    // Separate cached fills are kept for the up and down colours, in muape from
                    // m_fillUp and in muapf from m_fillDown, and each is built on its own first
                    // use.
                    if (stockSeries.muape == null)
                    {
                        stockSeries.muape = Fill.mtubs(stockSeries.m_fillUp, true);
                        if (stockSeries.muape.m_enumStyle == RectFillStyle.Bitmap)
                            stockSeries.muape.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }
                    if (stockSeries.muapf == null)
                    {
                        stockSeries.muapf = Fill.mtubs(stockSeries.m_fillDown, true);
                        if (stockSeries.muapf.m_enumStyle == RectFillStyle.Bitmap)
                            stockSeries.muapf.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }
                    RectangleRD iconRect = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    if (mtvtb(legendBox, ref iconRect, true))
                    {
                        RectangleRD oldViewport = new RectangleRD(this.m_viewXY.mtxxn.Location.X, this.m_viewXY.mtxxn.Location.Y, this.m_viewXY.mtxxn.Width, this.m_viewXY.mtxxn.Height);
                        this.m_viewXY.mtxxn = new RectangleRD((int)iconRect.X, (int)iconRect.Y, (int)iconRect.Width, (int)iconRect.Height);
                        // Each of the two candle bodies is half of iconWidth-2, using integer
                        // division. With iconWidth 20, w is 18 and w2 is 9, so the left body
                        // covers iconX to iconX+9 and the right body starts at iconX+10.
                        int w = iconWidth - 2;
                        int w2 = w / 2;
                        if (stockSeries.m_style == SeriesXY.StockSeries.StockStyles.Standard)
                        {
                            // The standard style draws two sticks, m_iStickWidth wide and centred
                            // about a quarter and three quarters of the way across. Each is
                            // painted before its body so the body covers the stick's middle. The
                            // first stick uses muapa and the second uses muapb.
                            mtuzw.mttdw(new RectangleRD(iconX + iconWidth / 4 - (stockSeries.m_iStickWidth) / 2 - 1, entryTop - 2, stockSeries.m_iStickWidth, iconHeight - 1), stockSeries.muapa);
                            mtvvw(new RectangleRD(iconX, iconY - iconHeight / 3 - 1, w2, 3 * iconHeight / 4), stockSeries.muape, true);
                            mtuzw.mttdw(new RectangleRD(iconX + iconWidth - iconWidth / 4 - (stockSeries.m_iStickWidth) / 2 - 1, entryTop - 2, stockSeries.m_iStickWidth, iconHeight - 1), stockSeries.muapb);
                            mtvvw(new RectangleRD(iconX + iconWidth / 2, iconY - iconHeight / 3 - 1, w2, 3 * iconHeight / 4), stockSeries.muapf, true);
                        }
                        else
                        {
                            // The other style draws 2-pixel sticks plus a polyline through four
                            // points: the first has a tick 3 pixels to its left low in the icon
                            // and one to its right near the top, and the second has the reverse.
                            LineStyle stickStyle = new LineStyle(null);
                            stickStyle.mtsnw = stockSeries.muapa;
                            stickStyle.m_dWidth = 2;
                            int x;
                            x = iconX + iconWidth / 4 - 2;
                            mtuzw.mttdw(new RectangleRD(x, entryTop - 2, 2, iconHeight - 1), stockSeries.muapa);
                            jjkqy stickLine = mtuzw.mttdo(new PointFloat[] { new PointFloat(x - 3, entryTop + iconHeight - 6), new PointFloat(x, entryTop + iconHeight - 6), new PointFloat(x + 1, entryTop + 9), new PointFloat(x + 5, entryTop + 9) }, true, stickStyle, false);
                            mtuzw.mttde(stickLine, true);
                            x = iconX + iconWidth - iconWidth / 4 - 2;
                            mtuzw.mttdw(new RectangleRD(x, entryTop - 2, 2, iconHeight - 1), stockSeries.muapb);
                            // The colour is switched to muapb before the second polyline is built;
                            // otherwise the second stick's ticks would take the first colour.
                            stickStyle.mtsnw = stockSeries.muapb;
                            stickLine = mtuzw.mttdo(new PointFloat[] { new PointFloat(x - 3, entryTop + 3), new PointFloat(x, entryTop + 3), new PointFloat(x + 1, entryTop + iconHeight - 6), new PointFloat(x + 5, entryTop + iconHeight - 6) }, true, stickStyle, false);
                            mtuzw.mttde(stickLine, true);
                            stickStyle.Dispose();
                        }
                        // The viewport is put back here, after both styles, so neither leaves the
                        // icon rectangle as the chart's viewport.
                        this.m_viewXY.mtxxn = oldViewport;
                    }
                }
                else if (series is WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase)
                {
                    WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase highLowSeries = (series as WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase);
                    // These grid coordinates are shared by the fill and the outlines. With iconX
                    // 0, iconY 10, iconWidth 20 and iconHeight 12 they are x0=0, x1=10, x2=20 and
                    // y0=4, y1=7, y2=10, y2_2=13, y3=16; y0 is the top, y3 the bottom and y2_2
                    // three quarters of the way down.
                    int x0 = iconX;
                    int x1 = x0 + iconWidth / 2;
                    int x2 = x0 + iconWidth;
                    int y0 = iconY - iconHeight / 2;
                    int y1 = y0 + iconHeight / 4;
                    int y2 = y0 + iconHeight / 2;
                    int y3 = y0 + iconHeight;
                    int y2_2 = y3 - iconHeight / 4;
                    // The accepted rectangle is 2 pixels wider and higher than the icon, which
                    // leaves room for the outlines drawn on its right and bottom edges.
                    RectangleRD iconRect = new RectangleRD(x0, y0, iconWidth + 2, iconHeight + 2);
                    if (mtvtb(legendBox, ref iconRect, true))
                    {
                        RectangleRD oldViewport = new RectangleRD(this.m_viewXY.mtxxn.Location.X, this.m_viewXY.mtxxn.Location.Y, this.m_viewXY.mtxxn.Width, this.m_viewXY.mtxxn.Height);
                        this.m_viewXY.mtxxn = new RectangleRD((int)iconRect.X, (int)iconRect.Y, (int)iconRect.Width, (int)iconRect.Height);
                        PointFloat[] pf = new PointFloat[0];
                        // For HighLowSeries the lower edge of the twelve-point fill rises to y2_2
                        // from the middle to the right. Other HighLowSeriesBase types keep the
                        // lower edge at y3, the bottom of the icon.
                        if (series is WPF.ChartingMVVM.SeriesXY.HighLowSeries)
                        {
                            pf = new PointFloat[]{
                            new PointFloat(x0, y1), new PointFloat(x0, y3), new PointFloat(x1, y2_2),
                            new PointFloat(x0, y1), new PointFloat(x1, (float)y2_2), new PointFloat(x1, (float)y0),
                            new PointFloat(x1, y2_2), new PointFloat(x2, (float)y2), new PointFloat(x1, (float)y0),
                            new PointFloat(x1, (float)y2_2), new PointFloat(x2, (float)y2_2), new PointFloat(x2, (float)y2)
                            };
                        }
                        else
                        {
                            pf = new PointFloat[]{
                            new PointFloat(x0, y1), new PointFloat(x0, y3), new PointFloat(x1, y3),
                            new PointFloat(x0, y1), new PointFloat(x1, (float)y3), new PointFloat(x1, (float)y0),
                            new PointFloat(x1, y3), new PointFloat(x2, (float)y3), new PointFloat(x1, (float)y0),
                            new PointFloat(x1, (float)y0), new PointFloat(x2, (float)y3), new PointFloat(x2, (float)y2)
                            };
                        }
                        // The fill takes the single colour m_fill.mtsnw and is drawn before the
                        // outlines, so the outlines sit on top of it.
                        mtuzw.mttde(mtuzw.mtteb(pf, highLowSeries.m_fill.mtsnw, false), true);
                        // The low outline follows the raised lower edge, from (x0,y3) to (x1,y2_2)
                        // to (x2,y2_2), so it is drawn only for HighLowSeries, where the fill has
                        // that edge.
                        if (highLowSeries.m_bLineVisibleLow && series is WPF.ChartingMVVM.SeriesXY.HighLowSeries)
                        {
                            var oldLPattern = highLowSeries.m_lineStyleLow.mtwja;
                            highLowSeries.m_lineStyleLow.mtwja = jjkna.mtskj;
                            float w = (float)highLowSeries.m_lineStyleLow.m_dWidth;
                            PointFloat[] pf3 = new PointFloat[]{
                            new PointFloat(x0, y3), new PointFloat(x1, (float)y2_2), new PointFloat(x2, (float)y2_2)
                            };
                            // The outline width is capped at 2 only while the shape is built;
                            // widths of 2 or less pass through unchanged. Both the width and the
                            // pattern are restored before drawing.
                            if (2 < w)
                            {
                                highLowSeries.m_lineStyleLow.m_dWidth = 2;
                            }
                            jjkqy lineShape = mtuzw.mttdo(pf3, false, highLowSeries.m_lineStyleLow, false);
                            highLowSeries.m_lineStyleLow.mtwja = oldLPattern;
                            highLowSeries.m_lineStyleLow.m_dWidth = w;
                            mtuzw.mttde(lineShape, true);
                        }
                        if (highLowSeries.m_bLineVisible)
                        {
                            var oldLPattern = highLowSeries.m_lineStyle.mtwja;
                            float w = (float)highLowSeries.m_lineStyle.m_dWidth;
                            if (w > 2)
                            {
                                highLowSeries.m_lineStyle.m_dWidth = 2;
                            }
                            highLowSeries.m_lineStyle.mtwja = jjkna.mtskj;
                            // The high outline follows the fill's upper edge through (x0,y1),
                            // (x1,y0) and (x2,y2), which is the same in both fill variants.
                            PointFloat[] pf2 = new PointFloat[]{
                            new PointFloat(x0, y1), new PointFloat(x1, y0), new PointFloat(x2, y2)
                            };
                            jjkqy lineShape = mtuzw.mttdo(pf2, false, highLowSeries.m_lineStyle, false);
                            highLowSeries.m_lineStyle.mtwja = oldLPattern;
                            highLowSeries.m_lineStyle.m_dWidth = w;
                            mtuzw.mttde(lineShape, true);
                        }
                        // radius is half the icon width as a float, so the markers below get at
                        // most 0.5*radius, a quarter of iconWidth. With iconWidth 20 and a square
                        // style that gives 5 by 5.
                        float radius = iconWidth / 2f;
                        if (highLowSeries.m_bPointsVisibleLow)
                        {
                            double d_w = highLowSeries.m_pointStyleLow.m_dWidth;
                            double d_h = highLowSeries.m_pointStyleLow.m_dHeight;
                            double d_bw = highLowSeries.m_pointStyleLow.m_dBorderWidth;
                            // The same aspect-preserving scaling as for line-series markers is
                            // used, but against radius rather than the icon's width and height.
                            // The original size and border are restored once the shape is built.
                            float step = (float)(d_w / d_h);
                            if (step < 1)
                            {
                                highLowSeries.m_pointStyleLow.m_dWidth = 0.5 * radius * step;
                                highLowSeries.m_pointStyleLow.m_dHeight = 0.5 * radius;
                            }
                            else
                            {
                                highLowSeries.m_pointStyleLow.m_dWidth = 0.5 * radius;
                                highLowSeries.m_pointStyleLow.m_dHeight = 0.5 * radius / step;
                            }
                            if (0 < highLowSeries.m_pointStyleLow.m_dBorderWidth)
                            {
                                highLowSeries.m_pointStyleLow.m_dBorderWidth = 2.0;
                            }
                            int xh = iconX, yh = iconY;
                            jjkqy pointShape;
                            if (highLowSeries.m_pointStyleLow.m_enumShape == Shape.Flag || highLowSeries.m_pointStyleLow.m_enumShape == Shape.FlagLightning)
                            {
                                float angle = (float)MathRoutines.DegreesAsRadians(highLowSeries.m_pointStyleLow.m_dAngle);
                                SharpDX.Vector2 vt = new SharpDX.Vector2(0, iconHeight);
                                SharpDX.Vector4 vt_rot = SharpDX.Vector2.Transform(vt, SharpDX.Matrix.RotationZ(angle));
                                vt.X = vt_rot.X / 4;
                                vt.Y = vt_rot.Y / 4;
                                xh -= (int)vt.X;
                                yh += (int)vt.Y - 4;
                            }
                            // The low marker sits at yh + iconHeight/2, which is the bottom edge
                            // y3 when there is no flag shift.
                            pointShape = mtuzw.mttdy(new PointFloat[] { new PointFloat(xh + iconWidth / 2, yh + iconHeight / 2) }, jjkrh.mttlk(highLowSeries.m_pointStyleLow), PointColoringTarget.Off, null);
                            highLowSeries.m_pointStyleLow.m_dWidth = d_w;
                            highLowSeries.m_pointStyleLow.m_dHeight = d_h;
                            highLowSeries.m_pointStyleLow.m_dBorderWidth = d_bw;
                            mtuzw.mttde(pointShape, true);
                        }
                        if (highLowSeries.m_bPointsVisibleHigh)
                        {
                            double d_w = highLowSeries.m_pointStyleHigh.m_dWidth;
                            double d_h = highLowSeries.m_pointStyleHigh.m_dHeight;
                            double d_bw = highLowSeries.m_pointStyleHigh.m_dBorderWidth;
                            float step = (float)(d_w / d_h);
                            if (step < 1)
                            {
                                highLowSeries.m_pointStyleHigh.m_dWidth = 0.5 * radius * step;
                                highLowSeries.m_pointStyleHigh.m_dHeight = 0.5 * radius;
                            }
                            else
                            {
                                highLowSeries.m_pointStyleHigh.m_dWidth = 0.5 * radius;
                                highLowSeries.m_pointStyleHigh.m_dHeight = 0.5 * radius / step;
                            }
                            if (0 < highLowSeries.m_pointStyleHigh.m_dBorderWidth)
                            {
                                highLowSeries.m_pointStyleHigh.m_dBorderWidth = 2.0;
                            }
                            int xh = iconX, yh = iconY;
                            jjkqy pointShape;
                            if (highLowSeries.m_pointStyleHigh.m_enumShape == Shape.Flag || highLowSeries.m_pointStyleHigh.m_enumShape == Shape.FlagLightning)
                            {
                                float angle = (float)MathRoutines.DegreesAsRadians(highLowSeries.m_pointStyleHigh.m_dAngle);
                                SharpDX.Vector2 vt = new SharpDX.Vector2(0, iconHeight);
                                SharpDX.Vector4 vt_rot = SharpDX.Vector2.Transform(vt, SharpDX.Matrix.RotationZ(angle));
                                vt.X = vt_rot.X / 4;
                                vt.Y = vt_rot.Y / 4;
                                xh -= (int)vt.X;
                                yh += (int)vt.Y;
                            }
                            // The high marker sits at yh - iconHeight/2, which is the top edge y0
                            // when there is no flag shift.
                            pointShape = mtuzw.mttdy(new PointFloat[] { new PointFloat(xh + iconWidth / 2, yh - iconHeight / 2) }, jjkrh.mttlk(highLowSeries.m_pointStyleHigh), PointColoringTarget.Off, null);
                            highLowSeries.m_pointStyleHigh.m_dWidth = d_w;
                            highLowSeries.m_pointStyleHigh.m_dHeight = d_h;
                            highLowSeries.m_pointStyleHigh.m_dBorderWidth = d_bw;
                            mtuzw.mttde(pointShape, true);
                        }
                        // Both markers and both outlines are drawn inside the temporary viewport,
                        // so it is restored only after the last of them.
                        this.m_viewXY.mtxxn = oldViewport;
                    }
                }
                else if (series is WPF.ChartingMVVM.SeriesXY.PolygonSeries)
                {
                    WPF.ChartingMVVM.SeriesXY.PolygonSeries polygonSeries = (series as WPF.ChartingMVVM.SeriesXY.PolygonSeries);
                    // The polygon icon uses the same grid as the high-low icon, and its
                    // twelve-point fill also reaches the bottom y3 under the middle, with the
                    // right side going down only to y2_2.
                    int x0 = iconX;
                    int x1 = x0 + iconWidth / 2;
                    int x2 = x0 + iconWidth;
                    int y0 = iconY - iconHeight / 2;
                    int y1 = y0 + iconHeight / 4;
                    int y2 = y0 + iconHeight / 2;
                    int y3 = y0 + iconHeight;
                    int y2_2 = y3 - iconHeight / 4;
                    RectangleRD iconRect = new RectangleRD(x0, y0, iconWidth + 2, iconHeight + 2);
                    if (mtvtb(legendBox, ref iconRect, true))
                    {
                        RectangleRD oldViewport = new RectangleRD(this.m_viewXY.mtxxn.Location.X, this.m_viewXY.mtxxn.Location.Y, this.m_viewXY.mtxxn.Width, this.m_viewXY.mtxxn.Height);
                        this.m_viewXY.mtxxn = new RectangleRD((int)iconRect.X, (int)iconRect.Y, (int)iconRect.Width, (int)iconRect.Height);
                        PointFloat[] pf = new PointFloat[] {
                        new PointFloat(x0, y1), new PointFloat(x0, y3), new PointFloat(x1, y3),
                        new PointFloat(x0, y1), new PointFloat(x1, y3), new PointFloat(x1, y0),
                        new PointFloat(x1, y3), new PointFloat(x2, y2), new PointFloat(x1, y0),
                        new PointFloat(x1, y3), new PointFloat(x2, y2_2), new PointFloat(x2, y2)
                        };
                        int pf_length = pf.Length;
                        ColorRD[] c = new ColorRD[pf_length];
                        for (int ic = 0; ic < pf_length; ic++)
                        {
                            double shade_num = 100 * ((y3 - pf[ic].Y) / iconHeight);
                            c[ic] = polygonSeries.m_fill.mtsnw.mtssg(polygonSeries.m_fill.mtuot, shade_num);
                        }
                        // The fill is drawn in the single colour m_fill.mtsnw.
                        mtuzw.mttde(mtuzw.mtteb(pf, polygonSeries.m_fill.mtsnw, false), true);
                        if (polygonSeries.m_bBorderVisible)
                        {
                            var oldLPattern = polygonSeries.m_lineStyle.mtwja;
                            polygonSeries.m_lineStyle.mtwja = jjkna.mtskj;
                            // The border is a closed path: it starts and ends at (x0,y3) and goes
                            // around the fill through the top point (x1,y0) and the right side.
                            PointFloat[] pf_ = new PointFloat[] {
                            new PointFloat(x0, y3), new PointFloat(x0, y1), new PointFloat(x1, y0),
                            new PointFloat(x2, y2), new PointFloat(x2, y2_2), new PointFloat(x1, y3),
                            new PointFloat(x0, y3)
                            };
                            // The border width is capped at 2 for the icon and restored, together
                            // with the pattern, once the shape is built.
                            float w = (float)polygonSeries.m_lineStyle.m_dWidth;
                            if (w > 2)
                            {
                                polygonSeries.m_lineStyle.m_dWidth = 2;
                            }
                            jjkqy lineShape = mtuzw.mttdo(pf_, false, polygonSeries.m_lineStyle, false);
                            polygonSeries.m_lineStyle.mtwja = oldLPattern;
                            polygonSeries.m_lineStyle.m_dWidth = w;
                            mtuzw.mttde(lineShape, true);
                        }
                        // The viewport is restored inside the if, matching where it was changed.
                        this.m_viewXY.mtxxn = oldViewport;
                    }
                }
            }
            //
            // text
            RectangleRD textSize = mtuvd.Invoke(text, font);
            RectangleRD textRect = new RectangleRD(textX, textY, textSize.Width, textSize.Height);
            // The text is added only when mtvtb accepts its rectangle. The rectangle is passed by
            // ref, so mtvtb may change it.
            if (mtvtb(legendBox, ref textRect, false))
            {
                // When the accepted rectangle is narrower than the measured text, mtvsz gets the
                // text by ref and may replace it, using the same measuring delegate and the
                // narrowed rectangle.
                if (textRect.Width < textSize.Width)
                {
                    mtvsz(ref text, font, new wjugf(mtuvd.Invoke), ref textRect, textX);
                }
                RectangleRD entryClip = RectangleRD.Empty;
                // The text position is moved down from textY by half of the Y value of the
                // measured rectangle.
                PointFloat textPosition = new PointFloat(textX, textY + textSize.Y / 2);
                // The entry is created with an empty clip passed by ref and joins entries for the
                // caller, so the text is not drawn by this method.
                jjkoa legendEntry = new jjkoa(legendBox, null, text, textPosition, font, textColor, jjkmq.mtrvx, jjkmq.mtsix, 0.0, ref entryClip);
                // The entry's mtsoa is set by measuring the text again, because mtvsz may have
                // changed it.
                legendEntry.mtsoa = mtuvd.Invoke(text, font);
                entries.Add(legendEntry);
            }
            //
            // checkbox
            if (showCheckBox)
            {
                // The checkbox is a boxSize square at checkBoxX and entryTop. It is drawn with the
                // series' m_bVisible state and the legend box's checkbox settings.
                RectangleRD checkBoxRect = new RectangleRD(checkBoxX, entryTop, boxSize, boxSize);
                if (mtvtb(legendBox, ref checkBoxRect, true))
                {
                    // The checkbox rectangle is set through mttdv while it is drawn, so the box
                    // cannot paint outside it. The saved value is then put back.
                    RectangleRD oldClip = mtuzw.mttdu();
                    mtuzw.mttdv(checkBoxRect);
                    mtuzw.mttec(checkBoxX, entryTop, boxSize, legendBox.mtxfy, series.m_bVisible, legendBox.mtxfs, legendBox.mtxft);
                    mtuzw.mttdv(oldClip);
                    // The rectangle accepted by mtvtb is stored on the series. When the box is
                    // rejected, RectangleRD.Empty is stored instead, so no earlier rectangle is
                    // left behind.
                    series.mtyio.mtxkh = new RectangleRD((int)checkBoxRect.X, (int)checkBoxRect.Y, (int)checkBoxRect.Width, (int)checkBoxRect.Height);
                }
                else
                    series.mtyio.mtxkh = RectangleRD.Empty;
            }
        }

        #endregion
    }
}
