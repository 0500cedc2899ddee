/*
 * Draws one legend entry for an XY series: a small icon chosen by the series type, its text, and
 * optionally its check box. The icon is drawn at once through m_renderer and clipped to the
 * legend. The text is not drawn here; a LegendTextRenderer is added to the caller's list instead.
 * To make icon-sized geometry, several branches change the series' own style fields, or the
 * chart's m_viewXY.m_rectangle, for a short time and then put them back. Renderer clipping is
 * saved before each clipped draw and restored after it, so later chart drawing is not affected.
 */
namespace ElvaRo.WinForms.Charting
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Windows.Forms;

    using ElvaRo.RenderingDefinitions;

    using Renderer;
    using WinForms.Charting.Views;
    using WinForms.Charting.Views.ViewXY;
    using WinForms.Charting.SeriesXY;

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt
    {
        #region private methods
        /// <summary>
        /// Draws the icon for one series at the given icon box. It then queues the legend text into
        /// renderers and, when bRender is true, draws the check box and stores its bounds on the
        /// series. Coordinates are in pixels. iIconY is the vertical centre of the icon, not its
        /// top: the icon rectangles below start at iIconY - iIconHeight / 2. The branches are
        /// tested in order and the first match wins, so the order of the type checks decides which
        /// icon a series gets.
        /// </summary>
        private void RenderLegendItem(
            ElvaRo.WinForms.Charting.Views.LegendBoxBase legend,
            SeriesBaseXY series,
            string sText,
            ElvaRo.RenderingDefinitions.ColorRD colorText,
            ElvaRo.RenderingDefinitions.FontRD font,
            int iCheckBoxX,
            int iCheckBoxY,
            int iCheckBoxSize,
            int iIconX,
            int iIconY,
            int iIconWidth,
            int iIconHeight,
            int iTextX,
            int iTextY,
            bool bRender,
            ref List<LegendTextRenderer> renderers)
        {
            // With icons switched off, no branch runs, and only the text and check box are
            // handled.
            if (legend.m_bShowIcons)
            {
                // AreaSeries and HighLowSeries are excluded here, so they never get the
                // line-and-point icon even if they derive from PointLineSeriesBase. A series that
                // matches none of the branches gets no icon.
                if (series is PointLineSeriesBase && !(series is AreaSeries) && !(series is HighLowSeries))
                {
                    // Legend icon rendering for PointLineSeries.
                    PointLineSeriesBase pls = (PointLineSeriesBase)series;

                    // The line and the points are separate steps, so a series with both visible
                    // gets a horizontal line with one point drawn over its middle.
                    if (pls.m_bLineVisible)
                    {
                        // Line.
                        LinePatternRD enumStylePrev = pls.m_lineStyle.m_pattern;
                        // The icon line is always solid, whatever dash pattern the series uses.
                        // The pattern is changed only for the CreateLineGroup call and is put back
                        // straight after it, before the group is rendered.
                        pls.m_lineStyle.m_pattern = LinePatternRD.Solid;
                        // The line spans the full icon width along the icon's centre line, from
                        // (iIconX, iIconY) to (iIconX + iIconWidth, iIconY).
                        RendererGroup group = m_renderer.CreateLineGroup(
                            iIconWidth,
                            new PointFloat[] {
                                new PointFloat(iIconX, iIconY),
                                new PointFloat(iIconX + iIconWidth, iIconY) },
                            pls.m_lineStyle);
                        // The series pattern must be restored here. Otherwise the series would
                        // stay solid in the chart itself after the legend was drawn.
                        pls.m_lineStyle.m_pattern = enumStylePrev;
                        // The legend clip rectangle can be empty, for example when the legend is
                        // scrolled or collapsed. In that case nothing is rendered, but the group
                        // is still disposed.
                        RectangleRD clipping = PrepareClipping(legend, true);
                        if (clipping.Width > 0 && clipping.Height > 0)
                        {
                            // The current clipping is saved so that the legend clip applies only
                            // to this one Render call.
                            RectangleRD renderingSettingsRestore = m_renderer.GetClipping();
                            m_renderer.SetClipping(clipping);
                            m_renderer.Render(group, true);
                            m_renderer.SetClipping(renderingSettingsRestore);
                        }
                        // The line group is disposed in both cases, whether it was rendered or
                        // not.
                        group.Dispose();
                    }
                    // The point is drawn after the line so that it sits on top of it.
                    if (pls.m_bPointsVisible)
                    {
                        // Points.
                        double fWidthPrev = pls.m_pointStyle.m_dWidth;
                        double fHeightPrev = pls.m_pointStyle.m_dHeight;
                        double fBorderWidthPrev = pls.m_pointStyle.m_dBorderWidth;

                        //keep icon a square even if chart points are rectangular
                        double fRatio = (float)(fWidthPrev / fHeightPrev);
                        // The point is scaled to half the icon size and keeps the series' aspect
                        // ratio. Example with a 20x16 icon: a 10x5 point has ratio 2, giving width
                        // 10 and height 0.5*16/2 = 4. A 4x8 point has ratio 0.5, giving width
                        // 0.5*20*0.5 = 5 and height 8.
                        if (fRatio < 1)
                        {
                            pls.m_pointStyle.m_dWidth = 0.5 * iIconWidth * fRatio;
                            pls.m_pointStyle.m_dHeight = 0.5 * iIconHeight;
                        }
                        else
                        {
                            pls.m_pointStyle.m_dWidth = 0.5 * iIconWidth;
                            pls.m_pointStyle.m_dHeight = 0.5 * iIconHeight / fRatio;
                        }

                        // A border width of zero or less is left unchanged, so points without a
                        // border still have none in the icon.
                        if (0 < pls.m_pointStyle.m_dBorderWidth)
                        {    //Border width is fixed to 2 for legend icon rendering
                            pls.m_pointStyle.m_dBorderWidth = 2;
                        }

                        // By default the point is centred on the icon at (iIconX + iIconWidth / 2,
                        // iIconY). Only flag shapes are moved.
                        var xCoord = iIconX;
                        var yCoord = iIconY;

                        // Flag shapes are shifted along their rotation angle by a quarter of the
                        // icon height. Example at angle 0 with iIconHeight 16: the vector (0,16)
                        // becomes (0,4), so x stays the same and y moves down by 4.
                        if (pls.m_pointStyle.m_enumShape == Shape.Flag || pls.m_pointStyle.m_enumShape == Shape.FlagLightning)
                        {
                            float angleInRadians = (float)MathRoutines.DegreesAsRadians(pls.m_pointStyle.m_dAngle);
                            SharpDX.Vector2 vector = new(0, iIconHeight);
                            // Vector2.Transform with a matrix returns a Vector4. Only its X and Y
                            // are used, and the rotation is about the Z axis.
                            SharpDX.Vector4 transformedVector = SharpDX.Vector2.Transform(vector, SharpDX.Matrix.RotationZ(angleInRadians));
                            // The int casts below truncate toward zero, so shifts smaller than one
                            // pixel are dropped.
                            vector.X = transformedVector.X / 4;
                            vector.Y = transformedVector.Y/ 4;
                            xCoord -= (int)vector.X;
                            yCoord += (int)vector.Y;
                        }

                        // The point is built from a copy of the temporarily resized style, with
                        // per-point coloring off and no extra coloring data.
                        RendererGroup pointsRenderer2D = m_renderer.CreatePoints(
                            new PointFloat[] {
                        new PointFloat(xCoord + iIconWidth / 2, yCoord)},
                            PointStyleRD.FromPointStyle(pls.m_pointStyle),
                            PointColoringTarget.Off,
                            null);
                        // Width, height and border are restored straight after CreatePoints. The
                        // chart's own points keep their real size.
                        pls.m_pointStyle.m_dWidth = fWidthPrev;
                        pls.m_pointStyle.m_dHeight = fHeightPrev;
                        pls.m_pointStyle.m_dBorderWidth = fBorderWidthPrev;

                        // The points get the same legend clip as the line, so a partly hidden
                        // entry is cut at the legend edge.
                        RectangleRD clipping = PrepareClipping(legend, true);
                        if (clipping.Width > 0 && clipping.Height > 0)
                        {
                            RectangleRD renderingSettingsRestore = m_renderer.GetClipping();
                            m_renderer.SetClipping(clipping);
                            m_renderer.Render(pointsRenderer2D, true);
                            m_renderer.SetClipping(renderingSettingsRestore);
                        }

                        // Disposal is guarded with a null check, so a null group from CreatePoints
                        // does not throw at this point.
                        if (pointsRenderer2D != null)
                        {
                            pointsRenderer2D.Dispose();
                        }
                    }
                }
                else if (series is BlockSeriesBase)
                {
                    // Legend icon rendering for blocks, digital series.
                    BlockSeriesBase bsb = (BlockSeriesBase)series;
                    // A hidden block or digital series gets no icon at all, unlike the point-line
                    // branch, which draws its icon whether or not the series is visible.
                    if (bsb.m_bVisible)
                    {
                        // A temporary LineStyle with no parent node is built from the series' line
                        // width and color. It is disposed below, after rendering.
                        LineStyle ls = new LineStyle((IChartNode)null);
                        ls.Width = bsb.m_dLineWidth;
                        ls.Pattern = LinePattern.Solid;
                        ls.Color = (System.Drawing.Color)bsb.m_lineColor;
                        ls.AntiAliasing = LineAntialias.Normal;
                        // The internal m_pattern is set to solid as well as the public Pattern
                        // property.
                        ls.m_pattern = LinePatternRD.Solid;

                        // The block icon is a horizontal line across the full icon width, the same
                        // shape as the point-line icon's line.
                        RendererGroup group = m_renderer.CreateLineGroup(
                          iIconWidth,
                          new PointFloat[] {
                            new PointFloat(iIconX, iIconY),
                            new PointFloat(iIconX + iIconWidth, iIconY) },
                            ls);

                        // Unlike the other line icons, this clip is prepared with false as its
                        // second argument.
                        RectangleRD clipping = PrepareClipping(legend, false);
                        if (clipping.Width > 0 && clipping.Height > 0)
                        {
                            RectangleRD renderingSettingsRestore = m_renderer.GetClipping();
                            m_renderer.SetClipping(clipping);
                            m_renderer.Render(group, true);
                            m_renderer.SetClipping(renderingSettingsRestore);
                        }

                        // The temporary style and the line group are both disposed once they have
                        // been rendered.
                        ls.Dispose();
                        group.Dispose();
                    }
                }
                else if (series is LineCollection)
                {
                    // Legend icon rendering for LineCollection.
                    LineCollection linCol = (LineCollection)series;

                    // As for point-line series, the collection's pattern is forced to solid for
                    // the icon. Here it is restored only after the group has been rendered.
                    LinePatternRD enumStylePrev = linCol.m_lineStyle.m_pattern;
                    linCol.m_lineStyle.m_pattern = LinePatternRD.Solid;
                    // Unlike the ConstantLine branch, the collection's own line width is used
                    // unchanged.
                    RendererGroup group = m_renderer.CreateLineGroup(
                      iIconWidth,
                      new PointFloat[] {
                        new PointFloat(iIconX, iIconY),
                        new PointFloat(iIconX + iIconWidth, iIconY) },
                        linCol.m_lineStyle);
                    // When the clip rectangle is empty, nothing is drawn, but the pattern is still
                    // restored below.
                    RectangleRD clipping = PrepareClipping(legend, true);
                    if (clipping.Width > 0 && clipping.Height > 0)
                    {
                        RectangleRD renderingSettingsRestore = m_renderer.GetClipping();
                        m_renderer.SetClipping(clipping);
                        m_renderer.Render(group, true);
                        m_renderer.SetClipping(renderingSettingsRestore);
                    }
                    // This must run on both paths. Otherwise the collection would stay solid in
                    // the chart.
                    linCol.m_lineStyle.m_pattern = enumStylePrev;
                }
                else if (series is ElvaRo.WinForms.Charting.SeriesXY.ConstantLine)
                {
                    // Legend icon rendering for ConstantLine.
                    ElvaRo.WinForms.Charting.SeriesXY.ConstantLine cline = (ElvaRo.WinForms.Charting.SeriesXY.ConstantLine)series;

                    // Both the pattern and the width are overridden so that the icon does not
                    // depend on how thick the constant line is in the chart.
                    LinePatternRD enumStylePrev = cline.m_lineStyle.m_pattern;
                    cline.m_lineStyle.m_pattern = LinePatternRD.Solid;
                    float fWidthPrev = (float)cline.m_lineStyle.m_dWidth;
                    // This is integer division, so the width is a whole number of pixels. An icon
                    // height of 16 or 18 both give a width of 4.
                    cline.m_lineStyle.m_dWidth = iIconHeight / 4;
                    RendererGroup group = m_renderer.CreateLineGroup(
                      iIconWidth,
                      new PointFloat[] {
                        new PointFloat(iIconX, iIconY),
                        new PointFloat(iIconX + iIconWidth, iIconY) },
                        cline.m_lineStyle);
                    // Pattern and width are restored before rendering, right after the group has
                    // been built from them.
                    cline.m_lineStyle.m_pattern = enumStylePrev;
                    cline.m_lineStyle.m_dWidth = fWidthPrev;
                    // When the legend clip is empty, nothing is drawn.
                    RectangleRD clipping = PrepareClipping(legend, true);
                    if (clipping.Width > 0 && clipping.Height > 0)
                    {
                        RectangleRD renderingSettingsRestore = m_renderer.GetClipping();
                        m_renderer.SetClipping(clipping);
                        m_renderer.Render(group, true);
                        m_renderer.SetClipping(renderingSettingsRestore);
                    }
                }
                else if (series is BarSeries)
                {
                    // Legend icon rendering for BarSeries.
                    BarSeries bars = (BarSeries)series;

                    // The icon fill is a copy of the bar fill, built only when it is still null
                    // and reused on later calls. Its bitmap layout can then be changed without
                    // touching the fill the bars themselves use.
                    if (bars.m_fillLegendIcon == null)
                    {
                        // The second argument of Fill.Copy is passed as true. The Band and
                        // StockSeries branches copy their fills the same way.
                        bars.m_fillLegendIcon = Fill.Copy(bars.m_fill, true);
                        if (bars.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            // In the icon copy, a bitmap fill is stretched to the small icon
                            // rectangle.
                            bars.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }

                    // The current view rectangle is saved before the clip test, because the
                    // rendering below temporarily replaces it.
                    RectangleRD viewRect = new RectangleRD(m_viewXY.m_rectangle.Location.X, m_viewXY.m_rectangle.Location.Y, m_viewXY.m_rectangle.Width, m_viewXY.m_rectangle.Height);
                    // The icon rectangle is centred on iIconY. Example: iIconY 20 with iIconHeight
                    // 16 gives a top of 12 and a bottom of 28.
                    RectangleRD icon = new RectangleRD(iIconX, iIconY - iIconHeight / 2, iIconWidth, iIconHeight);
                    // This overload takes the icon rectangle by reference, and its result decides
                    // whether anything is drawn. The possibly changed rectangle then becomes the
                    // view rectangle.
                    if (PrepareClipping(legend, ref icon, true))
                    {
                        // RenderRectangle runs while m_viewXY.m_rectangle holds the clipped icon
                        // bounds, truncated to whole pixels. The saved rectangle is put back
                        // afterwards.
                        m_viewXY.m_rectangle = new RectangleRD((int)icon.X, (int)icon.Y, (int)icon.Width, (int)icon.Height);
                        // The bar is inset by 3 px on each side and takes the check box's top and
                        // height. Example: an icon width of 20 gives a 14 px wide bar.
                        RenderRectangle(
                            new RectangleRD(iIconX + 3, iCheckBoxY, iIconWidth - 6, iCheckBoxSize),
                            bars.m_fillLegendIcon,
                            true);

                        // A 2 px black strip marks the bar's base. It runs along the bottom for
                        // vertical bars and down the left side for horizontal bars.
                        if (m_viewXY.BarViewOptions.Orientation == BarsOrientation.Vertical)
                        {
                            RectangleRD renderingSettingsRestore = m_renderer.GetClipping();
                            RectangleRD clipping = PrepareClipping(legend, true);
                            m_renderer.SetClipping(clipping);
                            // The strip covers the bottom 2 px of the check box row, across the
                            // full icon width.
                            m_renderer.RenderBox(new RectangleRD(iIconX, iCheckBoxY + iCheckBoxSize - 2, iIconWidth, 2), ColorRD.Black);
                            m_renderer.SetClipping(renderingSettingsRestore);
                        }
                        else
                        {
                            // The horizontal-bar strip uses the false clip variant, while the
                            // vertical strip uses true.
                            RectangleRD renderingSettingsRestore = m_renderer.GetClipping();
                            RectangleRD clipping = PrepareClipping(legend, false);
                            m_renderer.SetClipping(clipping);
                            // The strip is icon-width tall and centred on the check box. Example:
                            // iIconWidth 20 with iCheckBoxSize 12 starts 4 px above iCheckBoxY and
                            // spans 20 px.
                            m_renderer.RenderBox(new RectangleRD(iIconX + 1, iCheckBoxY - (iIconWidth - iCheckBoxSize) / 2, 2, iIconWidth), ColorRD.Black);
                            m_renderer.SetClipping(renderingSettingsRestore);
                        }
                        // The chart's view rectangle is restored here, before the method leaves
                        // this branch.
                        m_viewXY.m_rectangle = viewRect;
                    }
                }
                else if (series is Band)
                {
                    // Legend icon rendering for Band.
                    Band band = (Band)series;

                    // The band icon fill is cached and stretched in the same way as the bar icon
                    // fill above.
                    if (band.m_fillLegendIcon == null)
                    {
                        band.m_fillLegendIcon = Fill.Copy(band.m_fill, true);
                        if (band.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            band.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }

                    // Same centred icon rectangle as for bars, but with no base strip drawn
                    // afterwards.
                    RectangleRD icon = new RectangleRD(iIconX, iIconY - iIconHeight / 2, iIconWidth, iIconHeight);
                    if (PrepareClipping(legend, ref icon, true))
                    {
                        RectangleRD viewRect = new RectangleRD(m_viewXY.m_rectangle.Location.X, m_viewXY.m_rectangle.Location.Y, m_viewXY.m_rectangle.Width, m_viewXY.m_rectangle.Height);
                        // RenderRectangle again runs against the clipped icon bounds, with the
                        // view rectangle restored right after it.
                        m_viewXY.m_rectangle = new RectangleRD((int)icon.X, (int)icon.Y, (int)icon.Width, (int)icon.Height);
                        RenderRectangle(
                            new RectangleRD(iIconX + 3, iCheckBoxY, iIconWidth - 6, iCheckBoxSize),
                            band.m_fillLegendIcon,
                            true);
                        // Without this restore, the chart's plot area would keep the tiny icon
                        // rectangle.
                        m_viewXY.m_rectangle = viewRect;
                    }
                }
                else if (series is StockSeries)
                {
                    // Legend icon rendering for StockSeries.
                    StockSeries stockSeries = (StockSeries)series;

                    // The up brush and the down brush are each copied and stretched only when
                    // still null, and then reused.
                    if (stockSeries.m_brushUp == null)
                    {
                        stockSeries.m_brushUp = Fill.Copy(stockSeries.m_fillUp, true);
                        if (stockSeries.m_brushUp.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            stockSeries.m_brushUp.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    if (stockSeries.m_brushDown == null)
                    {
                        stockSeries.m_brushDown = Fill.Copy(stockSeries.m_fillDown, true);
                        if (stockSeries.m_brushDown.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            stockSeries.m_brushDown.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }

                    // Stock icons share the centred icon rectangle and the temporary swap of the
                    // view rectangle used by bars and bands.
                    RectangleRD icon = new RectangleRD(iIconX, iIconY - iIconHeight / 2, iIconWidth, iIconHeight);
                    if (PrepareClipping(legend, ref icon, true))
                    {
                        // The view rectangle is saved only once the clip test passes, and it is
                        // restored at the end of this block.
                        RectangleRD viewRect = new RectangleRD(m_viewXY.m_rectangle.Location.X, m_viewXY.m_rectangle.Location.Y, m_viewXY.m_rectangle.Width, m_viewXY.m_rectangle.Height);
                        m_viewXY.m_rectangle = new RectangleRD((int)icon.X, (int)icon.Y, (int)icon.Width, (int)icon.Height);
                        // This is half the icon width less 1 px. Example: a width of 20 gives 9,
                        // so the two bodies stay just apart.
                        int iIconHalfWidth = (iIconWidth - 2) / 2;
                        // Bar style draws two candles, up on the left and down on the right. The
                        // else branch draws two sticks with side ticks.
                        if (stockSeries.m_style == StockStyle.Bars)
                        {
                            // The up stick is centred on the left quarter of the icon. Example:
                            // width 20 with stick width 4 gives x = iIconX + 5 - 2 - 1 = iIconX +
                            // 2.
                            RectangleRD visual = new RectangleRD(
                              iIconX + iIconWidth / 4 - stockSeries.m_iStickWidth / 2 - 1,
                              iCheckBoxY - 2,
                              stockSeries.m_iStickWidth,
                              iIconHeight - 1);
                            m_renderer.RenderBox(visual, stockSeries.m_colorUp);
                            // The up body is half-width and three quarters of the icon height.
                            // Example: height 16 gives top iIconY - 6 and height 12.
                            RenderRectangle(
                              new RectangleRD(iIconX, iIconY - iIconHeight / 3 - 1, iIconHalfWidth, 3 * iIconHeight / 4),
                              stockSeries.m_brushUp,
                              true);

                            // The down stick is centred on the right quarter. Example: width 20
                            // with stick width 4 gives x = iIconX + 20 - 5 - 2 - 1 = iIconX + 12.
                            visual = new RectangleRD(
                              iIconX + iIconWidth - iIconWidth / 4 - stockSeries.m_iStickWidth / 2 - 1,
                              iCheckBoxY - 2,
                              stockSeries.m_iStickWidth,
                              iIconHeight - 1);
                            m_renderer.RenderBox(visual, stockSeries.m_colorDown);
                            // The down body starts at the icon's horizontal middle and has the
                            // same size as the up body.
                            RenderRectangle(
                              new RectangleRD(iIconX + iIconWidth / 2, iIconY - iIconHeight / 3 - 1, iIconHalfWidth, 3 * iIconHeight / 4),
                              stockSeries.m_brushDown,
                              true);
                        }
                        else
                        {
                            // A temporary 2 px line style with no parent is used for the ticks.
                            // Its color is switched from the up color to the down color between
                            // the two sticks.
                            LineStyle ls = new LineStyle((IChartNode)null);
                            ls.m_color = stockSeries.m_colorUp;
                            ls.m_dWidth = 2;

                            // The up stick sits 2 px left of the left quarter point.
                            int x0 = iIconX + iIconWidth / 4 - 2;
                            // vertical line up
                            {
                                RectangleRD visual = new RectangleRD(
                                x0,
                                iCheckBoxY - 2,
                                2,
                                iIconHeight - 1);
                                m_renderer.RenderBox(visual, stockSeries.m_colorUp);

                                // The first two points lie left of the stick near its bottom
                                // (iCheckBoxY + iIconHeight - 6) and the last two lie right of it
                                // near its top (iCheckBoxY + 9).
                                RendererGroup linesGroup = m_renderer.CreateLines(
                                    new PointFloat[] {
                                        new PointFloat(x0 - 3, iCheckBoxY + iIconHeight - 6),
                                        new PointFloat(x0, iCheckBoxY + iIconHeight - 6),
                                        new PointFloat(x0+1, iCheckBoxY + 9),
                                        new PointFloat(x0+5, iCheckBoxY + 9)
                                    },
                                    true,
                                    ls,
                                    false);
                                m_renderer.Render(linesGroup, true);
                            }

                            // The down stick sits 2 px left of the right quarter point.
                            x0 = iIconX + iIconWidth - iIconWidth / 4 - 2;
                            // vertical line down
                            {
                                RectangleRD visual = new RectangleRD(
                                x0,
                                iCheckBoxY - 2,
                                2,
                                iIconHeight - 1);
                                m_renderer.RenderBox(visual, stockSeries.m_colorDown);

                                // The color must be switched before CreateLines, or the down ticks
                                // would be drawn in the up color.
                                ls.m_color = stockSeries.m_colorDown;
                                RendererGroup linesGroup = m_renderer.CreateLines(
                                new PointFloat[] {
                                        new PointFloat(x0 - 3, iCheckBoxY + 3),
                                        new PointFloat(x0, iCheckBoxY + 3),
                                        new PointFloat(x0+1, iCheckBoxY + iIconHeight - 6),
                                        new PointFloat(x0+5, iCheckBoxY + iIconHeight - 6)
                                },
                                    true,
                                    ls,
                                    false);
                                m_renderer.Render(linesGroup, true);

                            }
                            // The temporary line style is disposed after both stick groups have
                            // been rendered.
                            ls.Dispose();
                        }
                        // The view rectangle is restored for both stock styles.
                        m_viewXY.m_rectangle = viewRect;
                    }
                }
                else if (series is HighLowSeriesBase)
                {
                    // The OpenClose variant also comes through here. It is told apart from
                    // HighLowSeries below, where the fill shape is chosen and the low line is
                    // drawn only for HighLowSeries.
                    HighLowSeriesBase series2 = (HighLowSeriesBase)series;
                    // Legend icon rendering for HighLowSeries.
                    int x0 = iIconX;
                    // Three columns: left, middle and right edge. Example: a width of 20 gives x0,
                    // x0 + 10 and x0 + 20.
                    int x1 = x0 + iIconWidth / 2;
                    int x2 = x0 + iIconWidth;

                    // Five rows from the icon top. Example: iIconY 10 with height 16 gives y0 2,
                    // y1 6, y2 10, y3 18 and y4 14.
                    int y0 = iIconY - iIconHeight / 2;
                    int y1 = y0 + iIconHeight / 4;
                    int y2 = y0 + iIconHeight / 2;
                    int y3 = y0 + iIconHeight;
                    int y4 = y3 - iIconHeight / 4;

                    // The clip rectangle is 2 px wider and taller than the icon, measured from its
                    // top-left corner.
                    RectangleRD icon = new RectangleRD(x0, y0, iIconWidth + 2, iIconHeight + 2);
                    if (PrepareClipping(legend, ref icon, true))
                    {
                        RectangleRD viewRect = new RectangleRD(m_viewXY.m_rectangle.Location.X, m_viewXY.m_rectangle.Location.Y, m_viewXY.m_rectangle.Width, m_viewXY.m_rectangle.Height);
                        m_viewXY.m_rectangle = new RectangleRD((int)icon.X, (int)icon.Y, (int)icon.Width, (int)icon.Height);

                        // Fill.
                        PointFloat[] pointsFill = new PointFloat[0];
                        // Each fill is twelve points, read as four triangles. HighLowSeries uses
                        // y4 along its lower edge. The other variant runs down to y3.
                        if (series2 is HighLowSeries)
                        {
                            // HighLowSeries.
                            pointsFill = new PointFloat[]  {
                new PointFloat(x0, y1),// left.
                new PointFloat(x0, y3),
                new PointFloat(x1, y4),
                new PointFloat(x0, y1),// low.
                new PointFloat(x1, y4),
                new PointFloat(x1, y0),
                new PointFloat(x1, y4),// right.
                new PointFloat(x2, y2),
                new PointFloat(x1, y0),
                new PointFloat(x1, y4),
                new PointFloat(x2, y4),
                new PointFloat(x2, y2)
              };
                        }
                        else
                        {
                            // OpenCloseSeries.
                            pointsFill = new PointFloat[] {
                new PointFloat(x0, y1),// left.
                new PointFloat(x0, y3),
                new PointFloat(x1, y3),
                new PointFloat(x0, y1),// low.
		            new PointFloat(x1, y3),
                new PointFloat(x1, y0),
                new PointFloat(x1, y3),// right.
		            new PointFloat(x2, y3),
                new PointFloat(x1, y0),
                new PointFloat(x1, y0),
		            new PointFloat(x2, y3),
                new PointFloat(x2, y2) };
                        }

                        // The triangles use only the series fill color, so gradient or bitmap
                        // fills are not copied to this icon.
                        RendererGroup g = m_renderer.CreateTriangles(pointsFill, series2.m_fill.m_color, false);
                        m_renderer.Render(g, true);
                        g.Dispose();

                        // Low line.
                        if (series2.m_bLineVisibleLow && series2 is HighLowSeries)
                        {
                            // The low line is made solid and limited to 2 px for the icon. Both
                            // values are restored before Render.
                            LinePatternRD enumStyleLowPrev = series2.m_lineStyleLow.m_pattern;
                            series2.m_lineStyleLow.m_pattern = LinePatternRD.Solid;
                            float fWidthLowPrev = (float)series2.m_lineStyleLow.m_dWidth;
                            // Widths of 2 or less are kept as they are. Only wider lines are
                            // reduced.
                            if (2 < fWidthLowPrev)
                            {
                                series2.m_lineStyleLow.m_dWidth = 2;
                            }
                            RendererGroup lowLine = m_renderer.CreateLines(
                              new PointFloat[] {
                                new PointFloat(x0, y3),
                                new PointFloat(x1, y4),
                                new PointFloat(x2, y4)
                              },
                              false,
                              series2.m_lineStyleLow,
                              false);
                            // The series keeps its real pattern and width in the chart, because
                            // they are put back right after CreateLines.
                            series2.m_lineStyleLow.m_pattern = enumStyleLowPrev;
                            series2.m_lineStyleLow.m_dWidth = fWidthLowPrev;
                            m_renderer.Render(lowLine, true);
                            lowLine.Dispose();
                        }

                        // High line.
                        if (series2.m_bLineVisible)
                        {
                            // The high line follows the top edge of the fill, (x0,y1) to (x1,y0)
                            // to (x2,y2), and is capped at 2 px like the low line.
                            LinePatternRD enumStylePrev = series2.m_lineStyle.m_pattern;
                            float fWidthPrev = (float)series2.m_lineStyle.m_dWidth;
                            if (fWidthPrev > 2)
                            {
                                series2.m_lineStyle.m_dWidth = 2;
                            }
                            series2.m_lineStyle.m_pattern = LinePatternRD.Solid;
                            // The false argument is passed to CreateLines for both the low and
                            // high lines, unlike the stock ticks.
                            RendererGroup line = m_renderer.CreateLines(
                              new PointFloat[] {
                                new PointFloat(x0, y1),
                                new PointFloat(x1, y0),
                                new PointFloat(x2, y2)
                              },
                              false,
                              series2.m_lineStyle,
                              false);
                            // Restored before rendering, in the same way as the low line.
                            series2.m_lineStyle.m_pattern = enumStylePrev;
                            series2.m_lineStyle.m_dWidth = fWidthPrev;
                            m_renderer.Render(line, true);
                            line.Dispose();
                        }

                        // Low point.
                        float fIconSize = iIconWidth / 2f;
                        // These points are sized from fIconSize, which is half the icon width.
                        // Example: width 20 gives fIconSize 10, so a square point becomes 5x5.
                        if (series2.m_bPointsVisibleLow)
                        {
                            double fWidthPrev = series2.m_pointStyleLow.m_dWidth;
                            double fHeightPrev = series2.m_pointStyleLow.m_dHeight;
                            double fBorderWidthPrev = series2.m_pointStyleLow.m_dBorderWidth;

                            //keep icon a square even if chart points are rectangular
                            double fRatio = (float)(fWidthPrev / fHeightPrev);
                            // Same aspect-ratio rule as the point-line icon, but against fIconSize
                            // in both directions. Example: a 10x5 point becomes 5 by 2.5.
                            if (fRatio < 1)
                            {
                                series2.m_pointStyleLow.m_dWidth = 0.5 * fIconSize * fRatio;
                                series2.m_pointStyleLow.m_dHeight = 0.5 * fIconSize;
                            }
                            else
                            {
                                series2.m_pointStyleLow.m_dWidth = 0.5 * fIconSize;
                                series2.m_pointStyleLow.m_dHeight = 0.5 * fIconSize / fRatio;
                            }

                            // This tests the saved border width rather than the live field, which
                            // gives the same result here because nothing has changed it yet.
                            if (0 < fBorderWidthPrev)
                            {    //Border width is fixed to 2 for legend icon rendering
                                series2.m_pointStyleLow.m_dBorderWidth = 2;
                            }

                            var xCoord = iIconX;
                            var yCoord = iIconY;

                            // The low flag gets the same rotated quarter-height shift as
                            // point-line flags, plus an extra 4 px upward.
                            if (series2.m_pointStyleLow.m_enumShape == Shape.Flag || series2.m_pointStyleLow.m_enumShape == Shape.FlagLightning)
                            {
                                float angleInRadians = (float)MathRoutines.DegreesAsRadians(series2.m_pointStyleLow.m_dAngle);
                                SharpDX.Vector2 vector = new(0, iIconHeight);
                                SharpDX.Vector4 transformedVector = SharpDX.Vector2.Transform(vector, SharpDX.Matrix.RotationZ(angleInRadians));
                                vector.X = transformedVector.X / 4;
                                vector.Y = transformedVector.Y / 4;
                                xCoord -= (int)vector.X;
                                // Example at angle 0 with height 16: y moves by 4 - 4 = 0.
                                yCoord += (int)vector.Y - 4;
                            }

                            // The low point sits half the icon height below iIconY, at the bottom
                            // edge of the icon.
                            RendererGroup pointsRenderer2D = m_renderer.CreatePoints(
                              new PointFloat[] {
                                new PointFloat(xCoord + iIconWidth / 2, yCoord + iIconHeight / 2)},
                                PointStyleRD.FromPointStyle(series2.m_pointStyleLow),
                                PointColoringTarget.Off,
                                null);
                            // The point style is restored before Render, as in the other point
                            // branches.
                            series2.m_pointStyleLow.m_dWidth = fWidthPrev;
                            series2.m_pointStyleLow.m_dHeight = fHeightPrev;
                            series2.m_pointStyleLow.m_dBorderWidth = fBorderWidthPrev;
                            m_renderer.Render(pointsRenderer2D, true);
                            pointsRenderer2D?.Dispose();
                        }

                        // High point.
                        if (series2.m_bPointsVisibleHigh)
                        {
                            // The high point repeats the low-point sizing, using its own style
                            // fields.
                            double fWidthPrev = series2.m_pointStyleHigh.m_dWidth;
                            double fHeightPrev = series2.m_pointStyleHigh.m_dHeight;
                            double fBorderWidthPrev = series2.m_pointStyleHigh.m_dBorderWidth;

                            //keep icon a square even if chart points are rectangular
                            double fRatio = (float)(fWidthPrev / fHeightPrev);
                            if (fRatio < 1)
                            {
                                series2.m_pointStyleHigh.m_dWidth = 0.5 * fIconSize * fRatio;
                                series2.m_pointStyleHigh.m_dHeight = 0.5 * fIconSize;
                            }
                            else
                            {
                                series2.m_pointStyleHigh.m_dWidth = 0.5 * fIconSize;
                                series2.m_pointStyleHigh.m_dHeight = 0.5 * fIconSize / fRatio;
                            }

                            if (0 < fBorderWidthPrev)
                            {    //Border width is fixed to 2 for legend icon rendering
                                series2.m_pointStyleHigh.m_dBorderWidth = 2;
                            }

                            var xCoord = iIconX;
                            var yCoord = iIconY;

                            // The high flag is shifted without the extra 4 px used for the low
                            // flag.
                            if (series2.m_pointStyleHigh.m_enumShape == Shape.Flag || series2.m_pointStyleHigh.m_enumShape == Shape.FlagLightning)
                            {
                                float angleInRadians = (float)MathRoutines.DegreesAsRadians(series2.m_pointStyleHigh.m_dAngle);
                                SharpDX.Vector2 vector = new(0, iIconHeight);
                                SharpDX.Vector4 transformedVector = SharpDX.Vector2.Transform(vector, SharpDX.Matrix.RotationZ(angleInRadians));
                                vector.X = transformedVector.X / 4;
                                vector.Y = transformedVector.Y / 4;
                                xCoord -= (int)vector.X;
                                yCoord += (int)vector.Y;
                            }

                            // The high point sits half the icon height above iIconY, at the top
                            // edge of the icon.
                            RendererGroup pointsRenderer2D = m_renderer.CreatePoints(
                              new PointFloat[] {
                                new PointFloat(xCoord + iIconWidth / 2, yCoord - iIconHeight / 2)},
                                PointStyleRD.FromPointStyle(series2.m_pointStyleHigh),
                                PointColoringTarget.Off,
                                null);
                            // Width, height and border of the high style are restored to their
                            // values in the chart.
                            series2.m_pointStyleHigh.m_dWidth = fWidthPrev;
                            series2.m_pointStyleHigh.m_dHeight = fHeightPrev;
                            series2.m_pointStyleHigh.m_dBorderWidth = fBorderWidthPrev;
                            m_renderer.Render(pointsRenderer2D, true);
                            pointsRenderer2D?.Dispose();
                        }
                        // The view rectangle is restored after all fill, line and point steps.
                        m_viewXY.m_rectangle = viewRect;
                    }
                }
                else if (series is PolygonSeries)
                {
                    // Legend icon rendering for PolygonSeries.
                    PolygonSeries serie3;
                    {
                        PolygonSeries tmp = (PolygonSeries)series;
                        serie3 = tmp;
                    }
                    // The polygon icon uses the same grid of columns and rows as the HighLow icon.
                    int x0 = iIconX ;
                    int x1 = x0 + iIconWidth / 2;
                    int x2 = x0 + iIconWidth;
                    int y0 = iIconY - iIconHeight / 2;
                    int y1 = y0 + iIconHeight / 4;
                    int y2 = y0 + iIconHeight / 2;
                    int y3 = y0 + iIconHeight;
                    int y4 = y3 - iIconHeight / 4;

                    // As for HighLow, the clip rectangle is 2 px larger than the icon.
                    RectangleRD icon = new RectangleRD(x0, y0, iIconWidth + 2, iIconHeight + 2);
                    if (PrepareClipping(legend, ref icon, true))
                    {
                        RectangleRD viewRect = new RectangleRD(m_viewXY.m_rectangle.Location.X, m_viewXY.m_rectangle.Location.Y, m_viewXY.m_rectangle.Width, m_viewXY.m_rectangle.Height);
                        m_viewXY.m_rectangle = new RectangleRD((int)icon.X, (int)icon.Y, (int)icon.Width, (int)icon.Height);

                        // Fill.
                        PointFloat[] pointsFill = new PointFloat[]  {
                                new PointFloat(x0, y1),// left.
                                new PointFloat(x0, y3),
                                new PointFloat(x1, y3),
                                new PointFloat(x0, y1),// low.
                                new PointFloat(x1, y3),
                                new PointFloat(x1, y0),
                                new PointFloat(x1, y3),// right.
                                new PointFloat(x2, y3),
                                new PointFloat(x1, y0),
                                new PointFloat(x1, y3),
                                new PointFloat(x2, y4),
                                new PointFloat(x2, y2)
                              };

                        // The four fill triangles use only the polygon's fill color.
                        RendererGroup polyFill = m_renderer.CreateTriangles(pointsFill, serie3.m_fill.m_color, false);
                        m_renderer.Render(polyFill, true);
                        polyFill.Dispose();

                        // Border line.
                        if (serie3.m_bBorderVisible)
                        {
                            // The border is made solid and capped at 2 px for the icon, then
                            // restored before Render.
                            LinePatternRD enumStylePrev = serie3.m_lineStyle.m_pattern;
                            serie3.m_lineStyle.m_pattern = LinePatternRD.Solid;
                            float fWidthPrev = (float)serie3.m_lineStyle.m_dWidth;
                            if (fWidthPrev > 2)
                            {
                                serie3.m_lineStyle.m_dWidth = 2;
                            }
                            // A closed outline of seven points that starts and ends at (x0, y3)
                            // and traces the outer edge of the fill.
                            RendererGroup border = m_renderer.CreateLines(
                              new PointFloat[] {
                                new PointFloat(x0, y3),
                                new PointFloat(x0, y1),
                                new PointFloat(x1, y0),
                                new PointFloat(x2, y2),
                                new PointFloat(x2, y4),
                                new PointFloat(x1, y3),
                                new PointFloat(x0 ,y3) },
                              false,
                              serie3.m_lineStyle,
                              false);
                            // Pattern and width are restored, so the chart's own polygon border is
                            // not changed.
                            serie3.m_lineStyle.m_pattern = enumStylePrev;
                            serie3.m_lineStyle.m_dWidth = fWidthPrev;
                            m_renderer.Render(border, true);
                            border.Dispose();
                        }
                        // The view rectangle is restored whether or not a border was drawn.
                        m_viewXY.m_rectangle = viewRect;
                    }
                }
            }

            // Text.

            // Text size.
            ElvaRo.RenderingDefinitions.RectangleRD sizeText = m_measureString(sText, font);

            // Text rectangle.
            ElvaRo.RenderingDefinitions.RectangleRD rectText = new ElvaRo.RenderingDefinitions.RectangleRD(
              iTextX,
              iTextY,
              sizeText.Width,
              sizeText.Height);

            // The text is measured, then clipped with the false variant. If nothing is left after
            // clipping, no text renderer is queued.
            if (PrepareClipping(legend, ref rectText, false))
            {
                //Shorten text, if not fit horizontally.
                if (rectText.Width < sizeText.Width)
                {
                    // When clipping has made the rectangle narrower than the measured text, this
                    // helper may shorten sText and change rectText.
                    ExtendRectangleIfNegativeX(ref sText, font, new LanneRen.MeasureStringDel2(m_measureString), ref rectText, iTextX);
                }

                // Store renderer for later rendering.
                ElvaRo.RenderingDefinitions.RectangleRD rectEmpty = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                // The text is anchored at the original iTextX, iTextY and not at the clipped
                // rectangle, with left alignment and zero rotation.
                LegendTextRenderer rend = new LegendTextRenderer(
                  legend,
                  null,
                  sText,
                  new ElvaRo.RenderingDefinitions.PointFloat((int)iTextX, (int)iTextY),
                  font,
                  colorText,
                  ElvaRo.RenderingDefinitions.TextAlignment.Left,
                  ElvaRo.RenderingDefinitions.TextAlignment.Left,
                  0,
                  ref rectEmpty);
                // The text is measured again, because sText may have been shortened above.
                rend.m_sizeText = m_measureString(sText, font);
                // The caller's list grows by one entry. The text is drawn later, when that list is
                // processed.
                renderers.Add(rend);
            }

            // Legend check box bounds.
            if (bRender)
            {
                // The check box is handled only when bRender is true, separately from the text,
                // which is queued either way.
                RectangleRD bounds = new RectangleRD(iCheckBoxX, iCheckBoxY, iCheckBoxSize, iCheckBoxSize);
                // The check box is drawn with the clip set to its own clipped bounds. The previous
                // clipping is restored afterwards.
                if (PrepareClipping(legend, ref bounds, true))
                {
                    // Render now.
                    RectangleRD rectBackup = m_renderer.GetClipping();
                    m_renderer.SetClipping(bounds);
                    // The series' visibility is passed on, along with the legend's check box
                    // color, whether check boxes are shown and whether they have a border.
                    m_renderer.RenderBoundsHelper(iCheckBoxX, iCheckBoxY, iCheckBoxSize, legend.m_checkBoxColor, series.m_bVisible, legend.m_bShowCheckBoxes, legend.m_bCheckBoxBorder);
                    m_renderer.SetClipping(rectBackup);
                    // The clipped bounds are stored on the series as whole pixels.
                    series.m_legendBoxTextRenderersBounds.m_rectangle = new ElvaRo.RenderingDefinitions.RectangleRD((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
                }
                else
                {
                    // A check box clipped away completely leaves empty bounds on the series,
                    // replacing any earlier value.
                    series.m_legendBoxTextRenderersBounds.m_rectangle = RectangleRD.Empty;
                }
            }
        }
        #endregion
    }
}
