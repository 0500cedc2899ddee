// Out of the build: LegendBox_RenderBox of LightningChart.Empty.cs, a repeat of the legend-box XY item
// that the chart calls as amxzv (LanneRen.LegendEntry); nothing calls this copy, and its body needs FontRD / LegendToolTip,
// declared nowhere. Moved here verbatim.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using Microsoft.Win32;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using System.Windows.Interop;
using System.Windows.Threading;
using LightningChart = ElvaRo.WPF.ChartingMVVM.LightningChart;
using System.Xml.Linq;
using System.Linq.Expressions;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Draws one legend entry. It draws an icon chosen by the series type, then queues the
        /// title, then draws the visibility check box. Several branches change the series' own
        /// style objects or m_viewXY.m_graphArea for a moment and set them back. Any new branch
        /// must also restore them, or the chart itself will render with the legend values.
        /// </summary>
        private void LegendBox_RenderBox(LegendBoxBase legendView, SeriesXY.SeriesBaseXY series,
            string sText, ColorRD txtColor, FontRD txtFont, int iIconColPos, int iIconRowY, int iIconSize,
            int iIconX, int iIconY, int iIconAreaWidth, int iIconH, int iColPos, int iRowPos, bool bIconEnabled, ref List<LegendToolTip> toolTipTexts)
        {
            // With icons off, the entry still gets its title and check box.
            if (legendView.m_bShowIcons)
            {
                // AreaSeries and HighLowSeries are left out so they fall through to the branches
                // below and do not get the plain line and point icon. A HighLowSeries must not be
                // caught here.
                if (series is PointLineSeriesBase && !(series is AreaSeries) && !(series is HighLowSeries))
                {
                    PointLineSeriesBase pls = series as PointLineSeriesBase;
                    if (pls.m_bLineVisible)
                    {
                        #region Draw Line.
                        // The series' own line style is changed in place. The effect is off only
                        // while the visual is built and is restored right after, so the chart
                        // keeps its setting.
                        LineEffect writeEffect = pls.m_lineStyle.m_enumEffect;
                        pls.m_lineStyle.m_enumEffect = LineEffect.Off;
                        VisualObject lineVisual = m_renderer.CreateLineVisual(iIconAreaWidth, new PointFloat[] { new PointFloat(iIconX, iIconY), new PointFloat(iIconX + iIconAreaWidth, iIconY) }, pls.m_lineStyle);

                        pls.m_lineStyle.m_enumEffect = writeEffect;

                        // Each icon renders with the renderer's clip set to the legend clip area,
                        // and the previous clip is restored afterwards. When that area has no
                        // width or height, rendering is skipped.
                        ElvaRo.RenderingDefinitions.RectangleRD oldPlotArea = GetLegendBoxContentRect(legendView, true);
                        if (oldPlotArea.Width > 0 && oldPlotArea.Height > 0)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD oldVA = m_renderer.GetClipRect();
                            m_renderer.SetClipRect(oldPlotArea);
                            m_renderer.RenderVisual(lineVisual, true);
                            m_renderer.SetClipRect(oldVA);
                        }
                        #endregion
                    }

                    if (pls.m_bPointsVisible)
                    {
                        #region Draw Points.
                        // Symbol size.
                        double dSymbolWidthOrg = pls.m_pointStyle.m_dWidth;
                        double dSymbolHeightOrg = pls.m_pointStyle.m_dHeight;
                        double dSymbolBorderWidth = pls.m_pointStyle.m_dBorderWidth;
                        // The ratio is width over height. The larger side is taken from the icon
                        // and the other side is scaled by the ratio. With iIconAreaWidth 30 and
                        // iIconH 16, a 10x20 symbol (ratio 0.5) becomes 7.5 wide and 8 high. A
                        // 20x10 symbol (ratio 2) becomes 15 wide and 4 high.
                        float fSymbolSizeRatio = (float)(dSymbolWidthOrg / dSymbolHeightOrg);
                        if (fSymbolSizeRatio < 1)
                        {
                            pls.m_pointStyle.m_dWidth = 0.5 * iIconAreaWidth * fSymbolSizeRatio;
                            pls.m_pointStyle.m_dHeight = 0.5 * iIconH;
                        }
                        else
                        {
                            pls.m_pointStyle.m_dWidth = 0.5 * iIconAreaWidth;
                            pls.m_pointStyle.m_dHeight = 0.5 * iIconH / fSymbolSizeRatio;
                        }
                        // Any nonzero border is drawn 2 px wide in the icon. A zero border stays
                        // zero.
                        if (0 < pls.m_pointStyle.m_dBorderWidth)
                            pls.m_pointStyle.m_dBorderWidth = 2;
                        // Symbol location, as icons are difficult to square, mend icon location with symbol.
                        int iIconXAdj = iIconX;
                        int iIconYAdj = iIconY;
                        // Flag shapes are moved by a quarter of the icon height, rotated by the
                        // flag angle, with int casts that truncate. At angle 0 with iIconH 16 the
                        // offset is (0, 4): 4 px down and none sideways.
                        if (pls.m_pointStyle.m_enumShape == Shape.Flag || pls.m_pointStyle.m_enumShape == Shape.FlagLightning)
                        {
                            float fAngle = (float)MathRoutines.DegreesAsRadians(pls.m_pointStyle.m_dAngle);
                            SharpDX.Vector2 v2Len = new SharpDX.Vector2(0.0f, iIconH);
                            SharpDX.Vector4 v2LenRot = SharpDX.Vector2.Transform(v2Len, SharpDX.Matrix.RotationZ(fAngle));
                            v2Len.X = v2LenRot.X / 4.0f;
                            v2Len.Y = v2LenRot.Y / 4.0f;
                            iIconXAdj -= (int)v2Len.X;
                            iIconYAdj += (int)v2Len.Y;
                        }
                        // The symbol is centred across the icon area. iIconAreaWidth / 2 is
                        // integer division.
                        VisualObject pointsVisual = m_renderer.CreatePointsVisual(new PointFloat[] { new PointFloat(iIconXAdj + iIconAreaWidth / 2, iIconYAdj) }, SymbolStyle.FromPointStyle(pls.m_pointStyle), PointColoringTarget.Off, null);
                        // All three point style fields must be put back right after building,
                        // before anything else reads the series' style.
                        pls.m_pointStyle.m_dWidth = dSymbolWidthOrg;
                        pls.m_pointStyle.m_dHeight = dSymbolHeightOrg;
                        pls.m_pointStyle.m_dBorderWidth = dSymbolBorderWidth;

                        ElvaRo.RenderingDefinitions.RectangleRD oldPlotArea = GetLegendBoxContentRect(legendView, true);
                        if (oldPlotArea.Width > 0 && oldPlotArea.Height > 0)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD oldVA = m_renderer.GetClipRect();
                            m_renderer.SetClipRect(oldPlotArea);
                            m_renderer.RenderVisual(pointsVisual, true);
                            m_renderer.SetClipRect(oldVA);
                        }

                        if (pointsVisual != null)
                            pointsVisual.Dispose();
                        #endregion
                    }
                }
                else if (series is BlockSeriesBase)
                {
                    #region Draw Line.
                    BlockSeriesBase ralrarex = series as BlockSeriesBase;
                    // Unlike the other kinds, a hidden block series draws no icon at all.
                    if (ralrarex.m_bVisible)
                    {
                        // A temporary style with no parent node is built from the series' width
                        // and colour. It is disposed together with the visual after rendering.
                        LineStyle oBlockLineStyle = new LineStyle((IChartNode)null);
                        oBlockLineStyle.Width = ralrarex.m_dLineWidth;
                        oBlockLineStyle.Pattern = LinePattern.Solid;
                        oBlockLineStyle.Color = (System.Windows.Media.Color)ralrarex.m_lineColor;
                        oBlockLineStyle.AntiAliasing = LineAntialias.Normal;
                        oBlockLineStyle.m_enumEffect = LineEffect.Off;

                        VisualObject blockLine = m_renderer.CreateLineVisual(iIconAreaWidth, new PointFloat[] { new PointFloat(iIconX, iIconY), new PointFloat(iIconX + iIconAreaWidth, iIconY) }, oBlockLineStyle);
                        ElvaRo.RenderingDefinitions.RectangleRD oldPlotArea = GetLegendBoxContentRect(legendView, false);
                        if (oldPlotArea.Width > 0 && oldPlotArea.Height > 0)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD oldVA = m_renderer.GetClipRect();
                            m_renderer.SetClipRect(oldPlotArea);
                            m_renderer.RenderVisual(blockLine, true);
                            m_renderer.SetClipRect(oldVA);
                        }
                        oBlockLineStyle.Dispose();
                        blockLine.Dispose();
                    }
                    #endregion
                }
                else if (series is LineCollection)
                {
                    #region Draw multiline.
                    LineCollection multiline = series as LineCollection;
                    LineEffect writeEffect = multiline.m_lineStyle.m_enumEffect;
                    multiline.m_lineStyle.m_enumEffect = LineEffect.Off;
                    VisualObject multiLine = m_renderer.CreateLineVisual(iIconAreaWidth, new PointFloat[] { new PointFloat(iIconX, iIconY), new PointFloat(iIconX + iIconAreaWidth, iIconY) }, multiline.m_lineStyle);
                    ElvaRo.RenderingDefinitions.RectangleRD oldPlotArea = GetLegendBoxContentRect(legendView, true);
                    if (oldPlotArea.Width > 0 && oldPlotArea.Height > 0)
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD oldVA = m_renderer.GetClipRect();
                        m_renderer.SetClipRect(oldPlotArea);
                        m_renderer.RenderVisual(multiLine, true);
                        m_renderer.SetClipRect(oldVA);
                    }
                    // Here the effect stays off through rendering and is restored only afterwards.
                    multiline.m_lineStyle.m_enumEffect = writeEffect;
                    #endregion
                }
                else if (series is ConstantLine)
                {
                    #region Draw Constant Line.
                    ConstantLine cLine = series as ConstantLine;
                    LineEffect writeEffect = cLine.m_lineStyle.m_enumEffect;
                    cLine.m_lineStyle.m_enumEffect = LineEffect.Off;
                    float lineWidthOrg = (float)cLine.m_lineStyle.m_dWidth;
                    // This is integer division. iIconH 16 gives a 4 px line, and any iIconH below
                    // 4 gives width 0. The series' width is restored once the visual is built.
                    cLine.m_lineStyle.m_dWidth = iIconH / 4;
                    VisualObject cLegendVis = m_renderer.CreateLineVisual(iIconAreaWidth, new PointFloat[] { new PointFloat(iIconX, iIconY), new PointFloat(iIconX + iIconAreaWidth, iIconY) }, cLine.m_lineStyle);
                    cLine.m_lineStyle.m_enumEffect = writeEffect;
                    cLine.m_lineStyle.m_dWidth = lineWidthOrg;
                    ElvaRo.RenderingDefinitions.RectangleRD oldPlotArea = GetLegendBoxContentRect(legendView, true);
                    if (oldPlotArea.Width > 0 && oldPlotArea.Height > 0)
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD oldVA = m_renderer.GetClipRect();
                        m_renderer.SetClipRect(oldPlotArea);
                        m_renderer.RenderVisual(cLegendVis, true);
                        m_renderer.SetClipRect(oldVA);
                    }
                    #endregion
                }
                else if (series is BarSeries)
                {
                    #region Draw Bar.
                    BarSeries bs = series as BarSeries;
                    // The legend fill is a copy cached on the series the first time it is needed.
                    // This method never refreshes it once set, so it is rebuilt only if
                    // m_fillLegendIcon is cleared elsewhere. Bitmap fills are stretched to fit the
                    // small icon.
                    if (bs.m_fillLegendIcon is null)
                    {
                        bs.m_fillLegendIcon = Fill.Clone(bs.m_fill, true);
                        if (bs.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                            bs.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }

                    // m_graphArea is replaced by the clipped icon box while the fill renders and
                    // is restored afterwards. Both the swap and the restore happen only when
                    // AltLegendBoxXY_CalcIntersectedRect returns true.
                    ElvaRo.RenderingDefinitions.RectangleRD areaOrg = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Location.X, m_viewXY.m_drawRoundGraphRectInside.Location.Y,
                        m_viewXY.m_drawRoundGraphRectInside.Width, m_viewXY.m_drawRoundGraphRectInside.Height);

                    // The box is centred on iIconY. With iIconY 20 and iIconH 16 it spans 12 to
                    // 28.
                    ElvaRo.RenderingDefinitions.RectangleRD barBox = new ElvaRo.RenderingDefinitions.RectangleRD(iIconX, iIconY - iIconH / 2, iIconAreaWidth, iIconH);
                    // AltLegendBoxXY_CalcIntersectedRect trims the box to the legend through ref. When it returns
                    // false, the icon is skipped.
                    if (AltLegendBoxXY_CalcIntersectedRect(legendView, ref barBox, true))
                    {
                        m_viewXY.m_drawRoundGraphRectInside = new ElvaRo.RenderingDefinitions.RectangleRD((int)barBox.X, (int)barBox.Y, (int)barBox.Width, (int)barBox.Height);
                        // The fill is inset 3 px on each side, so its width is iIconAreaWidth - 6.
                        RenderFill(new ElvaRo.RenderingDefinitions.RectangleRD(iIconX + 3, iIconRowY, iIconAreaWidth - 6, iIconSize), bs.m_fillLegendIcon, true);

                        if (m_viewXY.BarViewOptions.Orientation == BarsOrientation.Vertical)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD oldVA = m_renderer.GetClipRect();
                            ElvaRo.RenderingDefinitions.RectangleRD oldPlotArea = GetLegendBoxContentRect(legendView, true);
                            m_renderer.SetClipRect(oldPlotArea);
                            // Vertical bars get a 2 px black baseline along the bottom of the row.
                            m_renderer.FillRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(iIconX, iIconRowY + iIconSize - 2, iIconAreaWidth, 2), ElvaRo.RenderingDefinitions.ColorRD.Black);
                            m_renderer.SetClipRect(oldVA);
                        }
                        else
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD oldVA = m_renderer.GetClipRect();
                            ElvaRo.RenderingDefinitions.RectangleRD oldPlotArea = GetLegendBoxContentRect(legendView, false);
                            m_renderer.SetClipRect(oldPlotArea);
                            // Horizontal bars get a 2 px black baseline at the left,
                            // iIconAreaWidth long and centred on the row. With iIconAreaWidth 30,
                            // iIconSize 12 and iIconRowY 100 it spans 91 to 121, centred on 106.
                            m_renderer.FillRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(iIconX + 1, iIconRowY - (iIconAreaWidth - iIconSize) / 2, 2, iIconAreaWidth), ElvaRo.RenderingDefinitions.ColorRD.Black);
                            m_renderer.SetClipRect(oldVA);
                        }
                        // This is only reached when m_graphArea was swapped, so it is always put
                        // back here.
                        m_viewXY.m_drawRoundGraphRectInside = areaOrg;
                    }
                    #endregion
                }
                else if (series is Band)
                {
                    #region Draw Band.
                    Band bn = series as Band;
                    if (bn.m_fillLegendIcon is null)
                    {
                        bn.m_fillLegendIcon = Fill.Clone(bn.m_fill, true);
                        if (bn.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                            bn.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }

                    ElvaRo.RenderingDefinitions.RectangleRD barBox = new ElvaRo.RenderingDefinitions.RectangleRD(iIconX, iIconY - iIconH / 2, iIconAreaWidth, iIconH);
                    if (AltLegendBoxXY_CalcIntersectedRect(legendView, ref barBox, true))
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD areaOrg = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Location.X, m_viewXY.m_drawRoundGraphRectInside.Location.Y,
                            m_viewXY.m_drawRoundGraphRectInside.Width, m_viewXY.m_drawRoundGraphRectInside.Height);

                        m_viewXY.m_drawRoundGraphRectInside = new ElvaRo.RenderingDefinitions.RectangleRD((int)barBox.X, (int)barBox.Y, (int)barBox.Width, (int)barBox.Height);
                        RenderFill(new ElvaRo.RenderingDefinitions.RectangleRD(iIconX + 3, iIconRowY, iIconAreaWidth - 6, iIconSize), bn.m_fillLegendIcon, true);

                        m_viewXY.m_drawRoundGraphRectInside = areaOrg;
                    }
                    #endregion
                }
                else if (series is StockSeries)
                {
                    #region Draw Stock.
                    StockSeries ss = series as StockSeries;
                    // The up and down fills are cached separately, each created the first time it
                    // is needed.
                    if (ss.m_fillLegendIconUp is null)
                    {
                        ss.m_fillLegendIconUp = Fill.Clone(ss.m_fillUp, true);
                        if (ss.m_fillLegendIconUp.m_enumStyle == RectFillStyle.Bitmap)
                            ss.m_fillLegendIconUp.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }
                    if (ss.m_fillLegendIconDown is null)
                    {
                        ss.m_fillLegendIconDown = Fill.Clone(ss.m_fillDown, true);
                        if (ss.m_fillLegendIconDown.m_enumStyle == RectFillStyle.Bitmap)
                            ss.m_fillLegendIconDown.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    }

                    ElvaRo.RenderingDefinitions.RectangleRD barBox = new ElvaRo.RenderingDefinitions.RectangleRD(iIconX, iIconY - iIconH / 2, iIconAreaWidth, iIconH);
                    if (AltLegendBoxXY_CalcIntersectedRect(legendView, ref barBox, true))
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD areaOrg = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Location.X, m_viewXY.m_drawRoundGraphRectInside.Location.Y,
                            m_viewXY.m_drawRoundGraphRectInside.Width, m_viewXY.m_drawRoundGraphRectInside.Height);

                        m_viewXY.m_drawRoundGraphRectInside = new ElvaRo.RenderingDefinitions.RectangleRD((int)barBox.X, (int)barBox.Y, (int)barBox.Width, (int)barBox.Height);

                        // Two candles share the icon: up on the left half and down from the
                        // centre. With iIconAreaWidth 30 each is 14 wide, starting at iIconX and
                        // at iIconX + 15.
                        int barWidth = (iIconAreaWidth - 2) / 2;
                        if (ss.m_style == OHLCStyle.Bars)
                        {
                            // Sticks sit near the quarter points. With width 30 they are at iIconX
                            // + 7 and iIconX + 23, less half the stick width and 1.
                            m_renderer.FillRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(iIconX + iIconAreaWidth / 4 - ss.m_iStickWidth / 2 - 1, iIconRowY - 2,
                                ss.m_iStickWidth, iIconH - 1),
                                ss.m_stickColorUp);
                            RenderFill(new ElvaRo.RenderingDefinitions.RectangleRD(iIconX, iIconY - iIconH / 3 - 1, barWidth, 3 * iIconH / 4), ss.m_fillLegendIconUp, true);

                            m_renderer.FillRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(iIconX + iIconAreaWidth - iIconAreaWidth / 4 - ss.m_iStickWidth / 2 - 1,
                                iIconRowY - 2, ss.m_iStickWidth, iIconH - 1),
                                ss.m_stickColorDown);
                            RenderFill(new ElvaRo.RenderingDefinitions.RectangleRD(iIconX + iIconAreaWidth / 2, iIconY - iIconH / 3 - 1, barWidth, 3 * iIconH / 4), ss.m_fillLegendIconDown, true);
                        }
                        else
                        {
                            // Each side is drawn as a 2 px stick with two ticks. For icons taller
                            // than 15 px, the up side's left tick sits lower than its right tick,
                            // and the down side is the reverse. lineLegend has no parent node, is
                            // recoloured for the down side, and is disposed at the end.
                            LineStyle lineLegend = new LineStyle((IChartNode)null);
                            lineLegend.m_color = ss.m_stickColorUp;
                            lineLegend.m_dWidth = 2;
                            int xPos = iIconX + iIconAreaWidth / 4 - 2;
                            m_renderer.FillRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(xPos, iIconRowY - 2, 2, iIconH - 1), ss.m_stickColorUp);
                            VisualObject vis = m_renderer.CreatePolylineVisual(new PointFloat[] {
                                    new PointFloat(xPos - 3, iIconRowY + iIconH - 6),
                                    new PointFloat(xPos, iIconRowY + iIconH - 6),
                                    new PointFloat(xPos + 1, iIconRowY + 9),
                                    new PointFloat(xPos + 5, iIconRowY + 9)
                                }, true, lineLegend, false);
                            m_renderer.RenderVisual(vis, true);

                            xPos = iIconX + iIconAreaWidth - iIconAreaWidth / 4 - 2;
                            m_renderer.FillRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(xPos, iIconRowY - 2, 2, iIconH - 1), ss.m_stickColorDown);
                            lineLegend.m_color = ss.m_stickColorDown;
                            vis = m_renderer.CreatePolylineVisual(new PointFloat[] {
                                    new PointFloat(xPos - 3, iIconRowY + 3),
                                    new PointFloat(xPos, iIconRowY + 3),
                                    new PointFloat(xPos + 1, iIconRowY + iIconH - 6),
                                    new PointFloat(xPos + 5, iIconRowY + iIconH - 6)
                                }, true, lineLegend, false);
                            m_renderer.RenderVisual(vis, true);

                            lineLegend.Dispose();
                        }

                        m_viewXY.m_drawRoundGraphRectInside = areaOrg;
                    }
                    #endregion
                }
                else if (series is HighLowSeriesBase)
                {
                    #region Draw HighLow.
                    HighLowSeriesBase hs = series as HighLowSeriesBase;

                    // Go by the numbers here. With iIconX 10, iIconAreaWidth 30, iIconY 20 and
                    // iIconH 16, the values are: iconCenterX 10 (left edge), iconLeft 25 (middle),
                    // iconRight 40, iconCenterY 12 (top edge), iconTop 16, iconMid 20, iconBottom
                    // 28, iconLow 24.
                    int iconCenterX = iIconX;
                    int iconLeft = iconCenterX + iIconAreaWidth / 2;
                    int iconRight = iconCenterX + iIconAreaWidth;
                    int iconCenterY = iIconY - iIconH / 2;
                    int iconTop = iconCenterY + iIconH / 4;
                    int iconMid = iconCenterY + iIconH / 2;
                    int iconBottom = iconCenterY + iIconH;
                    int iconLow = iconBottom - iIconH / 4;

                    // The clip box is 2 px larger than the icon in both directions.
                    ElvaRo.RenderingDefinitions.RectangleRD boxRect = new ElvaRo.RenderingDefinitions.RectangleRD(iconCenterX, iconCenterY, iIconAreaWidth + 2, iIconH + 2);
                    if (AltLegendBoxXY_CalcIntersectedRect(legendView, ref boxRect, true))
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD areaOrg = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Location.X, m_viewXY.m_drawRoundGraphRectInside.Location.Y,
                            m_viewXY.m_drawRoundGraphRectInside.Width, m_viewXY.m_drawRoundGraphRectInside.Height);

                        m_viewXY.m_drawRoundGraphRectInside = new ElvaRo.RenderingDefinitions.RectangleRD((int)boxRect.X, (int)boxRect.Y, (int)boxRect.Width, (int)boxRect.Height);
                        PointFloat[] afVISPts = new PointFloat[] { };
                        // Each row of three vertices is one triangle. For HighLowSeries the lower
                        // edge runs through iconLow, so the fill meets the low line. The other
                        // kinds fill down to iconBottom.
                        if (series is HighLowSeries)
                        {
                            afVISPts = new PointFloat[] {
                                new PointFloat(iconCenterX, iconTop), new PointFloat(iconCenterX, iconBottom), new PointFloat(iconLeft, iconLow), // Low -- left close
                                new PointFloat(iconCenterX, iconTop), new PointFloat(iconLeft, iconLow), new PointFloat(iconLeft, iconCenterY), // Low -- left close --low
                                new PointFloat(iconLeft, iconLow), new PointFloat(iconRight, iconMid), new PointFloat(iconLeft, iconCenterY), // Low -- left close --low  -- right close
                                new PointFloat(iconLeft, iconLow), new PointFloat(iconRight, iconLow), new PointFloat(iconRight, iconMid) // Low -- left close --low  -- right close -- right open
                            };
                        }
                        else
                        {
                            afVISPts = new PointFloat[] {
                                new PointFloat(iconCenterX, iconTop), new PointFloat(iconCenterX, iconBottom), new PointFloat(iconLeft, iconBottom), // Low -- left close
                                new PointFloat(iconCenterX, iconTop), new PointFloat(iconLeft, iconBottom), new PointFloat(iconLeft, iconCenterY), // Low -- left close --low
                                new PointFloat(iconLeft, iconBottom), new PointFloat(iconRight, iconBottom), new PointFloat(iconLeft, iconCenterY), // Low -- left close --low  -- right close
                                new PointFloat(iconLeft, iconCenterY), new PointFloat(iconRight, iconBottom), new PointFloat(iconRight, iconMid) // Low -- left close --low  -- right close -- right open
                            };
                        }
                        VisualObject areaVisual = m_renderer.CreateTrianglesVisual(afVISPts, hs.m_fill.m_colorStart, false);
                        m_renderer.RenderVisual(areaVisual, true);

                        #region Line low.
                        // The low line is drawn only for HighLowSeries and traces the fill's lower
                        // edge. Its width is capped at 2 px and its effect is off while the visual
                        // is built. Both are restored before rendering.
                        if (hs.m_bLineVisibleLow && series is HighLowSeries)
                        {
                            LineEffect writeEffect = hs.m_lineStyleLow.m_enumEffect;
                            hs.m_lineStyleLow.m_enumEffect = LineEffect.Off; // No Bevel for Legend Lines.

                            float fLineWidth = (float)hs.m_lineStyleLow.m_dWidth;
                            if (2 < fLineWidth)
                                hs.m_lineStyleLow.m_dWidth = 2;
                            VisualObject lowLine = m_renderer.CreatePolylineVisual(new PointFloat[] {
                                new PointFloat(iconCenterX, iconBottom), new PointFloat(iconLeft, iconLow), new PointFloat(iconRight, iconLow)
                            }, false, hs.m_lineStyleLow, false);
                            hs.m_lineStyleLow.m_enumEffect = writeEffect;
                            hs.m_lineStyleLow.m_dWidth = fLineWidth;
                            m_renderer.RenderVisual(lowLine, true);
                        }
                        #endregion

                        #region Line.
                        // The high line traces the fill's upper edge and uses the same width cap
                        // and effect handling.
                        if (hs.m_bLineVisible)
                        {
                            LineEffect writeEffect = hs.m_lineStyle.m_enumEffect;

                            float fLineWidth = (float)hs.m_lineStyle.m_dWidth;
                            if (fLineWidth > 2)
                                hs.m_lineStyle.m_dWidth = 2;
                            hs.m_lineStyle.m_enumEffect = LineEffect.Off; // No Bevel for Legend Lines.
                            VisualObject highLine = m_renderer.CreatePolylineVisual(new PointFloat[] {
                                new PointFloat(iconCenterX, iconTop), new PointFloat(iconLeft, iconCenterY), new PointFloat(iconRight, iconMid)
                            }, false, hs.m_lineStyle, false);
                            hs.m_lineStyle.m_enumEffect = writeEffect;
                            hs.m_lineStyle.m_dWidth = fLineWidth;
                            m_renderer.RenderVisual(highLine, true);
                        }
                        #endregion
                        // In this branch symbols are sized from half the icon width, not from the
                        // icon height. With iIconAreaWidth 30 this is 15, so a wide symbol becomes
                        // 7.5 px wide.
                        float fIconMidWidth = (float)(iconRight - iconCenterX) / 2.0f;

                        #region Low Points.
                        // Symbol size.
                        if (hs.m_bPointsVisibleLow)
                        {
                            double dSymbolWidthOrg = hs.m_pointStyleLow.m_dWidth;
                            double dSymbolHeightOrg = hs.m_pointStyleLow.m_dHeight;
                            double dSymbolBorderWidth = hs.m_pointStyleLow.m_dBorderWidth;
                            float fSymbolSizeRatio = (float)(dSymbolWidthOrg / dSymbolHeightOrg);
                            if (fSymbolSizeRatio < 1)
                            {
                                hs.m_pointStyleLow.m_dWidth = 0.5 * fIconMidWidth * fSymbolSizeRatio;
                                hs.m_pointStyleLow.m_dHeight = 0.5 * fIconMidWidth;
                            }
                            else
                            {
                                hs.m_pointStyleLow.m_dWidth = 0.5 * fIconMidWidth;
                                hs.m_pointStyleLow.m_dHeight = 0.5 * fIconMidWidth / fSymbolSizeRatio;
                            }
                            if (0 < hs.m_pointStyleLow.m_dBorderWidth)
                                hs.m_pointStyleLow.m_dBorderWidth = 2;
                            // Symbol location, as icons are difficult to square, mend icon location with symbol.
                            int iIconXAdj = iIconX;
                            int iIconYAdj = iIconY;
                            if (hs.m_pointStyleLow.m_enumShape == Shape.Flag || hs.m_pointStyleLow.m_enumShape == Shape.FlagLightning)
                            {
                                float fAngle = (float)MathRoutines.DegreesAsRadians(hs.m_pointStyleLow.m_dAngle);
                                SharpDX.Vector2 v2Len = new SharpDX.Vector2(0.0f, iIconH);
                                SharpDX.Vector4 v2LenRot = SharpDX.Vector2.Transform(v2Len, SharpDX.Matrix.RotationZ(fAngle));
                                v2Len.X = v2LenRot.X / 4.0f;
                                v2Len.Y = v2LenRot.Y / 4.0f;
                                iIconXAdj -= (int)v2Len.X;
                                // Low flags are moved 4 px further up than high flags.
                                iIconYAdj += (int)v2Len.Y - 4;
                            }
                            // The low symbol sits at iIconY + iIconH / 2, which is the icon's
                            // bottom edge. The high symbol sits at the top edge.
                            VisualObject lowPoints = m_renderer.CreatePointsVisual(new PointFloat[] { new PointFloat(iIconXAdj + iIconAreaWidth / 2, iIconYAdj + iIconH / 2) }, SymbolStyle.FromPointStyle(hs.m_pointStyleLow), PointColoringTarget.Off, null);
                            hs.m_pointStyleLow.m_dWidth = dSymbolWidthOrg;
                            hs.m_pointStyleLow.m_dHeight = dSymbolHeightOrg;
                            hs.m_pointStyleLow.m_dBorderWidth = dSymbolBorderWidth;
                            m_renderer.RenderVisual(lowPoints, true);
                        }
                        #endregion

                        #region High Points
                        // Symbol size.
                        if (hs.m_bPointsVisibleHigh)
                        {
                            double dSymbolWidthOrg = hs.m_pointStyleHigh.m_dWidth;
                            double dSymbolHeightOrg = hs.m_pointStyleHigh.m_dHeight;
                            double dSymbolBorderWidth = hs.m_pointStyleHigh.m_dBorderWidth;
                            float fSymbolSizeRatio = (float)(dSymbolWidthOrg / dSymbolHeightOrg);
                            if (fSymbolSizeRatio < 1)
                            {
                                hs.m_pointStyleHigh.m_dWidth = 0.5 * fIconMidWidth * fSymbolSizeRatio;
                                hs.m_pointStyleHigh.m_dHeight = 0.5 * fIconMidWidth;
                            }
                            else
                            {
                                hs.m_pointStyleHigh.m_dWidth = 0.5 * fIconMidWidth;
                                hs.m_pointStyleHigh.m_dHeight = 0.5 * fIconMidWidth / fSymbolSizeRatio;
                            }
                            if (0 < hs.m_pointStyleHigh.m_dBorderWidth)
                                hs.m_pointStyleHigh.m_dBorderWidth = 2;
                            // Symbol location, as icons are difficult to square, mend icon location with symbol.
                            int iIconXAdj = iIconX;
                            int iIconYAdj = iIconY;
                            if (hs.m_pointStyleHigh.m_enumShape == Shape.Flag || hs.m_pointStyleHigh.m_enumShape == Shape.FlagLightning)
                            {
                                float fAngle = (float)MathRoutines.DegreesAsRadians(hs.m_pointStyleHigh.m_dAngle);
                                SharpDX.Vector2 v2Len = new SharpDX.Vector2(0.0f, iIconH);
                                SharpDX.Vector4 v2LenRot = SharpDX.Vector2.Transform(v2Len, SharpDX.Matrix.RotationZ(fAngle));
                                v2Len.X = v2LenRot.X / 4.0f;
                                v2Len.Y = v2LenRot.Y / 4.0f;
                                iIconXAdj -= (int)v2Len.X;
                                iIconYAdj += (int)v2Len.Y;
                            }
                            VisualObject highPoints = m_renderer.CreatePointsVisual(new PointFloat[] { new PointFloat(iIconXAdj + iIconAreaWidth / 2, iIconYAdj - iIconH / 2) }, SymbolStyle.FromPointStyle(hs.m_pointStyleHigh), PointColoringTarget.Off, null);
                            hs.m_pointStyleHigh.m_dWidth = dSymbolWidthOrg;
                            hs.m_pointStyleHigh.m_dHeight = dSymbolHeightOrg;
                            hs.m_pointStyleHigh.m_dBorderWidth = dSymbolBorderWidth;
                            m_renderer.RenderVisual(highPoints, true);
                        }
                        #endregion
                        m_viewXY.m_drawRoundGraphRectInside = areaOrg;
                    }
                    #endregion
                }
                else if (series is PolygonSeries)
                {
                    #region Draw Polygon.
                    PolygonSeries polygon = series as PolygonSeries;

                    int iconCenterX = iIconX;
                    int iconLeft = iconCenterX + iIconAreaWidth / 2;
                    int iconRight = iconCenterX + iIconAreaWidth;
                    int iconCenterY = iIconY - iIconH / 2;
                    int iconTop = iconCenterY + iIconH / 4;
                    int iconMid = iconCenterY + iIconH / 2;
                    int iconBottom = iconCenterY + iIconH;
                    int iconLow = iconBottom - iIconH / 4;

                    ElvaRo.RenderingDefinitions.RectangleRD boxRect = new ElvaRo.RenderingDefinitions.RectangleRD(iconCenterX, iconCenterY, iIconAreaWidth + 2, iIconH + 2);
                    if (AltLegendBoxXY_CalcIntersectedRect(legendView, ref boxRect, true))
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD areaOrg = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Location.X, m_viewXY.m_drawRoundGraphRectInside.Location.Y,
                            m_viewXY.m_drawRoundGraphRectInside.Width, m_viewXY.m_drawRoundGraphRectInside.Height);

                        m_viewXY.m_drawRoundGraphRectInside = new ElvaRo.RenderingDefinitions.RectangleRD((int)boxRect.X, (int)boxRect.Y, (int)boxRect.Width, (int)boxRect.Height);

                        // Four triangles fill the same outline that the border line traces below.
                        // The right edge ends at iconLow.
                        PointFloat[] afVISPts = new PointFloat[] {
                            new PointFloat(iconCenterX, iconTop), new PointFloat(iconCenterX, iconBottom), new PointFloat(iconLeft, iconBottom),
                            new PointFloat(iconCenterX, iconTop), new PointFloat(iconLeft, iconBottom), new PointFloat(iconLeft, iconCenterY),
                            new PointFloat(iconLeft, iconBottom), new PointFloat(iconRight, iconMid), new PointFloat(iconLeft, iconCenterY),
                            new PointFloat(iconLeft, iconBottom), new PointFloat(iconRight, iconLow), new PointFloat(iconRight, iconMid)
                        };

                        VisualObject areaVisual = m_renderer.CreateTrianglesVisual(afVISPts, polygon.m_fill.m_colorStart, false);
                        m_renderer.RenderVisual(areaVisual, true);

                        #region Border line.
                        if (polygon.m_bBorderVisible)
                        {
                            LineEffect writeEffect = polygon.m_lineStyle.m_enumEffect;
                            polygon.m_lineStyle.m_enumEffect = LineEffect.Off; // No Bevel for Legend Lines.

                            float fLineWidth = (float)polygon.m_lineStyle.m_dWidth;
                            if (fLineWidth > 2)
                                polygon.m_lineStyle.m_dWidth = 2;
                            // The last point repeats the first so the outline is closed.
                            var borderLine = m_renderer.CreatePolylineVisual(new PointFloat[] {
                            new PointFloat(iconCenterX, iconBottom), new PointFloat(iconCenterX, iconTop), new PointFloat(iconLeft, iconCenterY), new PointFloat(iconRight, iconMid), new PointFloat(iconRight, iconLow), new PointFloat(iconLeft, iconBottom), new PointFloat(iconCenterX, iconBottom)
                        }, false, polygon.m_lineStyle, false);
                            polygon.m_lineStyle.m_enumEffect = writeEffect;
                            polygon.m_lineStyle.m_dWidth = fLineWidth;
                            m_renderer.RenderVisual(borderLine, true);
                        }
                        #endregion

                        m_viewXY.m_drawRoundGraphRectInside = areaOrg;
                    }
                    #endregion
                }
            }
            #region Draw Series' Title.

            // Draw series, or custom, legend title.
            ElvaRo.RenderingDefinitions.RectangleRD arectSize = m_measureText.Invoke(sText, txtFont);
            ElvaRo.RenderingDefinitions.RectangleRD arectTxtBox = new ElvaRo.RenderingDefinitions.RectangleRD(iColPos, iRowPos, arectSize.Width, arectSize.Height);
            // When the title box is entirely outside the legend, no title is queued.
            if (AltLegendBoxXY_CalcIntersectedRect(legendView, ref arectTxtBox, false))
            {
                // Truncation happens only when clipping cut the width. A title cut only in height
                // is queued whole.
                if (arectTxtBox.Width < arectSize.Width)
                {
                    // If the title does not fit to view completely, shorten it to the visible area.
                    TruncateTextToFit(ref sText, txtFont, new MeasureTextHandler(m_measureText.Invoke), ref arectTxtBox, iColPos);
                }

                #region Draw Headers
                RectangleRD plotRect = RectangleRD.Empty;
                // The title is not rendered here. It is added to toolTipTexts at the entry's
                // column and row, and nothing in this method draws it. toolTipTexts must not be
                // null.
                LegendToolTip txtObj = new LegendToolTip(legendView, null, sText, new PointFloat(iColPos, iRowPos), txtFont, txtColor, TextAnchor.Near, TextAnchor.Near, 0, ref plotRect);
                // m_textRect is measured again from sText after any truncation, so it matches the
                // shortened text and not the full title.
                txtObj.m_textRect = m_measureText.Invoke(sText, txtFont);
                toolTipTexts.Add(txtObj);
                #endregion
            }
            #endregion
            // When bIconEnabled is false, m_recSeriesIconArea is left alone and keeps whatever an
            // earlier call stored there.
            if (bIconEnabled)
            {
                ElvaRo.RenderingDefinitions.RectangleRD vi = new ElvaRo.RenderingDefinitions.RectangleRD(iIconColPos, iIconRowY, iIconSize, iIconSize);
                if (AltLegendBoxXY_CalcIntersectedRect(legendView, ref vi, true))
                {
                    ElvaRo.RenderingDefinitions.RectangleRD oldVA = m_renderer.GetClipRect();
                    // Clipping to the trimmed box cuts a partly visible check box off at the
                    // legend edge. The previous clip is restored right after.
                    m_renderer.SetClipRect(vi);
                    m_renderer.DrawCheckBox(iIconColPos, iIconRowY, iIconSize, legendView.m_checkBoxColor, series.m_bVisible, legendView.m_checkBoxBorderColor, legendView.m_checkMarkColor);
                    m_renderer.SetClipRect(oldVA);
                    // The stored area is the clipped box, truncated to int. A check box cut off at
                    // the legend edge can therefore be clicked only over its visible part.
                    series.m_legendInfo.m_recSeriesIconArea = new ElvaRo.RenderingDefinitions.RectangleRD((int)vi.X, (int)vi.Y, (int)vi.Width, (int)vi.Height);
                }
                else
                {
                    // If the check box does not fit to view, it has no clickable area.
                    series.m_legendInfo.m_recSeriesIconArea = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                }
            }
        }

    }
}
