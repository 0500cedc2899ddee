/*
 * Draws one legend entry for an XY series into a legend box: an icon picked by the runtime type of
 * the series, a text caption, and an optional visibility check box. Icons are built as draw data
 * through m_rdGDI from the series' own style objects. Those styles are briefly changed (join mode,
 * line width, marker size, border width) and set back once the draw data exists, so the series
 * keeps its settings. Each draw is clipped to the legend content by swapping m_rdGDI's clip
 * rectangle and restoring it. Fill-based icons also swap m_viewXY.rblup for the clipped icon area
 * while RenderFill runs.
 */
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using Color = ElvaRo.RenderingDefinitions.ColorRD;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region NonPublic methods
        /// <summary>
        /// The type tests run in order and the first match wins. AreaSeries and HighLowSeries are
        /// kept out of the first branch, so they only get an icon from a later test they match.
        /// iIconY is the icon's vertical centre: line and marker icons are drawn on it, and box
        /// icons span iIconY - iIconHeight/2 to iIconY + iIconHeight/2. When m_bShowIcons is false
        /// every icon branch is skipped, but the caption and check box are still handled. The
        /// caption is not drawn here; it is appended to chartItems for the caller.
        /// </summary>
        private void RenderLegendItem(ElvaRo.WPF.Charting.Views.LegendBoxBase lgnBox,
            SeriesBaseXY series, string legendItemText, Color color,
            global::ElvaRo.RenderingDefinitions.SharedFont font,
            int iCheckBoxX, int iItemY, int iItemHeight,
            int iIconX, int iIconY, int iIconWidth, int iIconHeight,
            int iTextX, int iTextY, int iTextWidth,
            bool renderCheckBox, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> chartItems)
        {
            // Stroking legend item icon
            if (lgnBox.m_bShowIcons)
            {
                // Icon definition location will be in the middle of the item
                if (series is ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase && !(series is AreaSeries || series is HighLowSeries))
                {
                    // The type test above guarantees this cast succeeds, so pls is never null
                    // here.
                    var pls = series as ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase;

                    #region Line
                    // The line and the markers are separate draws, so a series can show either
                    // one, both, or neither.
                    if (pls.m_bLineVisible)
                    {
                        // The current join mode is saved so it can be written back once the legend
                        // line's draw data has been built.
                        var tempLineStyle = pls.m_lineStyle.m_dashStyle;

                        // Temporarily disable anti-aliasing BECAUSE there are problems with LineJoin and odd line width, when line is horizontal
                        pls.m_lineStyle.m_dashStyle = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;

                        // Allocate path template representing legend item line
                        var aLineLegendItemPath = m_rdGDI.MakeLegendIconLineDrawData(iIconWidth, new[]
                        {
                            new PointFloat(iIconX,                iIconY),
                            new PointFloat(iIconX + iIconWidth,    iIconY),
                        }.ToRenderingType(),
                            pls.m_lineStyle);

                        // Restoring before drawing is enough, because the mitered join is already
                        // built into aLineLegendItemPath. Without this restore, the series' own
                        // plotted line would keep the mitered join from then on.
                        pls.m_lineStyle.m_dashStyle = tempLineStyle;

                        // And render icon if valid
                        var legendValidationScaleRect = GetLegendContentRectangle(lgnBox, true);
                        // When the content rectangle has no width or no height, the icon is built
                        // but not drawn.
                        if (legendValidationScaleRect.Width > 0 && legendValidationScaleRect.Height > 0)
                        {
                            // The caller's clip rectangle is saved and put back after the draw.
                            // Later legend items and other drawing then see the same clip state as
                            // before this call.
                            var tempScale = m_rdGDI.GetClipRect();
                            m_rdGDI.SetClipRect(legendValidationScaleRect);
                            m_rdGDI.DrawWithDrawData(aLineLegendItemPath, true);
                            m_rdGDI.SetClipRect(tempScale);
                        }
                    }
                    #endregion Line


                    #region Points
                    if (pls.m_bPointsVisible)
                    {
                        var width = pls.m_pointStyle.m_dWidth;
                        var height = pls.m_pointStyle.m_dHeight;
                        var border = pls.m_pointStyle.m_dBorderWidth;
                        // The aspect ratio keeps the marker's shape while it is fitted into half
                        // the icon box. Example: a 10x5 marker has ratio 2, so with a 20x12 icon
                        // it becomes 10 wide and 6/2 = 3 high.
                        var ratio = (float)(width / height);
                        // Tall markers (ratio below 1) are fitted by height, and wide or square
                        // ones by width. In each case the larger side is at most half the matching
                        // icon side.
                        if (ratio < 1)
                        {
                            pls.m_pointStyle.m_dWidth = 0.5 * iIconWidth * ratio;
                            pls.m_pointStyle.m_dHeight = 0.5 * iIconHeight;
                        }
                        else
                        {
                            pls.m_pointStyle.m_dWidth = 0.5 * iIconWidth;
                            pls.m_pointStyle.m_dHeight = 0.5 * iIconHeight / ratio;
                        }
                        // Any positive border is drawn 2 px wide in the legend, whatever the
                        // series uses. A zero border stays zero.
                        if (0 < pls.m_pointStyle.m_dBorderWidth)
                        {
                            pls.m_pointStyle.m_dBorderWidth = 2;
                        }
                        // The marker normally sits on the icon's centre line. Flag shapes are
                        // shifted below by a quarter of the icon height, rotated by the marker
                        // angle.
                        var pointIconX = iIconX;
                        var pointIconY = iIconY;
                        // Make displacement for flag legenditem icon
                        if (pls.m_pointStyle.m_enumShape == Shape.Flag || pls.m_pointStyle.m_enumShape == Shape.FlagLightning)
                        {
                            // Example at an angle of 0 with iIconHeight 16: the vector (0,16) is
                            // not turned, the quarter is (0,4), pointIconX is unchanged and
                            // pointIconY moves down 4 px.
                            double m_dAngleRads = MathRoutines.DegreesAsRadians(pls.m_pointStyle.m_dAngle);
                            var vector = new SharpDX.Vector2(0, iIconHeight);
                            var value = SharpDX.Vector2.Transform(vector, SharpDX.Matrix.RotationZ((float)m_dAngleRads));
                            vector.X = value.X / 4;
                            vector.Y = value.Y / 4;
                            pointIconX -= (int)vector.X;
                            pointIconY += (int)vector.Y;
                        }
                        // Allocate path template representing legend item points
                        var aPointsLegendItemPath = m_rdGDI.MakeShapeListDrawData(new[]
                        {
                            new PointFloat(pointIconX + iIconWidth/2, pointIconY)
                        }.ToRenderingType(), ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(pls.m_pointStyle),
                            PointColoringTarget.Off, null);

                        // The draw data already holds the legend-sized marker, so the series'
                        // marker style can be restored before drawing.
                        pls.m_pointStyle.m_dWidth = width;
                        pls.m_pointStyle.m_dHeight = height;
                        pls.m_pointStyle.m_dBorderWidth = border;

                        // add padding for field
                        var legendValidationScaleRect = GetLegendContentRectangle(lgnBox, true);
                        if (legendValidationScaleRect.Width > 0 && legendValidationScaleRect.Height > 0)
                        {
                            var tempScale = m_rdGDI.GetClipRect();
                            m_rdGDI.SetClipRect(legendValidationScaleRect);
                            m_rdGDI.DrawWithDrawData(aPointsLegendItemPath, true);
                            m_rdGDI.SetClipRect(tempScale);
                        }

                        // The marker draw data is disposed after use; the null-conditional call
                        // allows for the factory returning null.
                        aPointsLegendItemPath?.Dispose();
                    }
                    #endregion Points
                }
                else if (series is BlockSeriesBase)
                {
                    // The type test guarantees the cast. The icon is skipped when the block series
                    // is not visible.
                    var block = series as BlockSeriesBase;
                    if (block.m_bVisible)
                    {
                        var style = new LineStyle(null);
                        style.Width = block.m_dLineWidth;
                        style.Pattern = LinePattern.Solid;
                        style.Color = (System.Windows.Media.Color)block.m_color;
                        style.AntiAliasing = LineAntialias.Normal;
                        style.m_dashStyle = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                        var icon = m_rdGDI.MakeLegendIconLineDrawData(iIconWidth, new[]
                        {
                            new PointFloat(iIconX,               iIconY),
                            new PointFloat(iIconX + iIconWidth,  iIconY),
                        }.ToRenderingType(),
                            style);
                        // Unlike the line and marker branches, this branch asks for the content
                        // rectangle with false.
                        var legendValidationScaleRect = GetLegendContentRectangle(lgnBox, false);
                        if (legendValidationScaleRect.Width > 0 && legendValidationScaleRect.Height > 0)
                        {
                            var tempScale = m_rdGDI.GetClipRect();
                            m_rdGDI.SetClipRect(legendValidationScaleRect);
                            m_rdGDI.DrawWithDrawData(icon, true);
                            m_rdGDI.SetClipRect(tempScale);
                        }
                        style.Dispose();
                        icon.Dispose();
                    }
                }
                else if (series is ElvaRo.WPF.Charting.SeriesXY.LineCollection)
                {
                    // LineCollection uses the same horizontal-line icon as the point-line branch,
                    // with its own line style.
                    var iLines = series as ElvaRo.WPF.Charting.SeriesXY.LineCollection;
                    var tempLineStyle = iLines.m_lineStyle.m_dashStyle;
                    // Temporarily disable anti-aliasing BECAUSE there are problems with LineJoin and odd line width, when line is horizontal
                    iLines.m_lineStyle.m_dashStyle = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;

                    // Allocate path template representing legend item line
                    var aLinesLegendItemPath = m_rdGDI.MakeLegendIconLineDrawData(iIconWidth, new[]
                    {
                        new PointFloat(iIconX,                iIconY),
                        new PointFloat(iIconX + iIconWidth,    iIconY),
                    }.ToRenderingType(),
                        iLines.m_lineStyle);

                    // And render icon if valid
                    var legendValidationScaleRect = GetLegendContentRectangle(lgnBox, true);
                    if (legendValidationScaleRect.Width > 0 && legendValidationScaleRect.Height > 0)
                    {
                        var tempScale = m_rdGDI.GetClipRect();
                        m_rdGDI.SetClipRect(legendValidationScaleRect);
                        m_rdGDI.DrawWithDrawData(aLinesLegendItemPath, true);
                        m_rdGDI.SetClipRect(tempScale);
                    }
                    // Here the join mode is restored after the draw instead of before it. Either
                    // way the series' style ends up as it was on entry.
                    iLines.m_lineStyle.m_dashStyle = tempLineStyle;
                }
                else if (series is ElvaRo.WPF.Charting.SeriesXY.ConstantLine)
                {
                    // ConstantLine also changes the line width for the icon, not only the join
                    // mode.
                    var iLines = series as ElvaRo.WPF.Charting.SeriesXY.ConstantLine;
                    var tempLineStyle = iLines.m_lineStyle.m_dashStyle;

                    // Temporarily disable anti-aliasing BECAUSE there are problems with LineJoin and odd line width, when line is horizontal
                    iLines.m_lineStyle.m_dashStyle = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                    float tempLineWidth = (float)iLines.m_lineStyle.m_dWidth;
                    // The icon line is a quarter of the icon height thick, using integer division.
                    // Example: iIconHeight 14 gives width 3, whatever width the constant line
                    // really has.
                    iLines.m_lineStyle.m_dWidth = iIconHeight / 4;
                    // Allocate path template representing legend item line
                    var cLinesLegendItemPath = m_rdGDI.MakeLegendIconLineDrawData(iIconWidth, new[]
                    {
                        new PointFloat(iIconX,                iIconY),
                        new PointFloat(iIconX + iIconWidth,    iIconY),
                    }.ToRenderingType(),
                        iLines.m_lineStyle);
                    // Both temporary values are restored as soon as the draw data exists, before
                    // the clip test and the draw.
                    iLines.m_lineStyle.m_dashStyle = tempLineStyle;
                    iLines.m_lineStyle.m_dWidth = tempLineWidth;
                    // And render icon if valid
                    var legendValidationScaleRect = GetLegendContentRectangle(lgnBox, true);
                    if (legendValidationScaleRect.Width > 0 && legendValidationScaleRect.Height > 0)
                    {
                        var tempScale = m_rdGDI.GetClipRect();
                        m_rdGDI.SetClipRect(legendValidationScaleRect);
                        m_rdGDI.DrawWithDrawData(cLinesLegendItemPath, true);
                        m_rdGDI.SetClipRect(tempScale);
                    }
                }
                else if (series is ElvaRo.WPF.Charting.SeriesXY.BarSeries)
                {
                    var iBar = series as ElvaRo.WPF.Charting.SeriesXY.BarSeries;
                    // The legend fill is made once from m_fill and cached on the series. Later
                    // calls reuse m_fillLegendIcon and do not read m_fill again.
                    if (iBar.m_fillLegendIcon == null)
                    {
                        iBar.m_fillLegendIcon = Fill.HandleFill(iBar.m_fill, true);
                        // Bitmap fills are set to stretch, so the whole bitmap fits the small icon
                        // box.
                        if (iBar.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            iBar.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    var tmparea = new RectangleRD(m_viewXY.rblup.Location.X, m_viewXY.rblup.Location.Y, m_viewXY.rblup.Width, m_viewXY.rblup.Height);
                    // The icon box is iIconWidth by iIconHeight, centred vertically on iIconY.
                    var area = new RectangleRD(iIconX, iIconY - iIconHeight / 2, iIconWidth, iIconHeight);
                    // ClipToLegendContent narrows area by ref. When it returns false, nothing of
                    // the icon is drawn and rblup is left untouched.
                    if (ClipToLegendContent(lgnBox, ref area, true))
                    {
                        // During RenderFill, rblup holds the clipped icon area, truncated to whole
                        // pixels.
                        m_viewXY.rblup = new RectangleRD((int)area.X, (int)area.Y, (int)area.Width, (int)area.Height);

                        // Fill
                        RenderFill(
                            new RectangleRD(iIconX + 3, iItemY, iIconWidth - 6, iItemHeight),
                            iBar.m_fillLegendIcon, true);

                        // Line Under Bar
                        if (m_viewXY.BarViewOptions.Orientation == BarsOrientation.Vertical)
                        {
                            // Vertical bars get a black baseline 2 px high along the bottom of the
                            // item, clipped with the true variant of the content rectangle.
                            var tempPath = m_rdGDI.GetClipRect();
                            var legendValidationScaleRect = GetLegendContentRectangle(lgnBox, true);
                            m_rdGDI.SetClipRect(legendValidationScaleRect);
                            m_rdGDI.DrawRect(
                                new RectangleRD(iIconX, iItemY + iItemHeight - 2, iIconWidth, 2),
                                Color.Black);
                            m_rdGDI.SetClipRect(tempPath);
                        }
                        else
                        {
                            var tempPath = m_rdGDI.GetClipRect();
                            var legendValidationScaleRect = GetLegendContentRectangle(lgnBox, false);
                            m_rdGDI.SetClipRect(legendValidationScaleRect);
                            m_rdGDI.DrawRect(
                                new RectangleRD(
                                    iIconX + 1,
                                    iItemY - (iIconWidth - iItemHeight) / 2,
                                    2,
                                    iIconWidth), Color.Black);
                            m_rdGDI.SetClipRect(tempPath);
                        }
                        // Restoring rblup keeps the temporary icon area from leaking into later
                        // rendering of the view.
                        m_viewXY.rblup = tmparea;
                    }
                }
                else if (series is ElvaRo.WPF.Charting.SeriesXY.Band)
                {
                    var iSetXY = series as ElvaRo.WPF.Charting.SeriesXY.Band;
                    // This uses the same lazy cache and bitmap stretch as the bar branch, applied
                    // to the band's fill.
                    if (iSetXY.m_fillLegendIcon == null)
                    {
                        iSetXY.m_fillLegendIcon = Fill.HandleFill(iSetXY.m_fill, true);
                        if (iSetXY.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            iSetXY.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    var area = new RectangleRD(iIconX, iIconY - iIconHeight / 2, iIconWidth, iIconHeight);

                    // Unlike the bar branch, rblup is saved only after the clip succeeds, since it
                    // is changed only inside this block.
                    if (ClipToLegendContent(lgnBox, ref area, true))
                    {
                        var tmparea = new RectangleRD(m_viewXY.rblup.Location.X, m_viewXY.rblup.Location.Y, m_viewXY.rblup.Width, m_viewXY.rblup.Height);
                        m_viewXY.rblup = new RectangleRD((int)area.X, (int)area.Y, (int)area.Width, (int)area.Height);
                        // Fill
                        RenderFill(
                            new RectangleRD(iIconX + 3, iItemY, iIconWidth - 6, iItemHeight),
                            iSetXY.m_fillLegendIcon, true);
                        m_viewXY.rblup = tmparea;
                    }
                }
                else if (series is ElvaRo.WPF.Charting.SeriesXY.StockSeries)
                {
                    var iStock = series as ElvaRo.WPF.Charting.SeriesXY.StockSeries;
                    // Up and down fills are cached separately. Each one is made at most once while
                    // its cache field stays non-null.
                    if (iStock.m_fillUpIcon == null)
                    {
                        iStock.m_fillUpIcon = Fill.HandleFill(iStock.m_fillUp, true);
                        if (iStock.m_fillUpIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            iStock.m_fillUpIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    if (iStock.m_fillDownIcon == null)
                    {
                        iStock.m_fillDownIcon = Fill.HandleFill(iStock.m_fillDown, true);
                        if (iStock.m_fillDownIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            iStock.m_fillDownIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    // The icon box is centred vertically on iIconY. If it clips away, neither
                    // stick nor fill is drawn.
                    var area = new RectangleRD(iIconX, iIconY - iIconHeight / 2, iIconWidth, iIconHeight);
                    if (ClipToLegendContent(lgnBox, ref area, true))
                    {
                        var tmparea = new RectangleRD(m_viewXY.rblup.Location.X, m_viewXY.rblup.Location.Y, m_viewXY.rblup.Width, m_viewXY.rblup.Height);
                        m_viewXY.rblup = new RectangleRD((int)area.X, (int)area.Y, (int)area.Width, (int)area.Height);
                        // Each fill box takes just under half the icon. Example: iIconWidth 20
                        // gives (20-2)/2 = 9 px.
                        int width = (iIconWidth - 2) / 2;
                        // OHLC style bars
                        if (iStock.m_style == StockStyle.CandleStick)
                        {
                            m_rdGDI.DrawRect(
                                new RectangleRD(iIconX + iIconWidth / 4 - iStock.m_iStickWidth / 2 - 1, iItemY - 2, iStock.m_iStickWidth, iIconHeight - 1),
                                iStock.m_colorStickUp);
                            RenderFill(
                                new RectangleRD(iIconX, iIconY - iIconHeight / 3 - 1, width, 3 * iIconHeight / 4),
                                iStock.m_fillUpIcon, true);
                            m_rdGDI.DrawRect(
                                new RectangleRD(iIconX + iIconWidth - iIconWidth / 4 - iStock.m_iStickWidth / 2 - 1, iItemY - 2, iStock.m_iStickWidth, iIconHeight - 1),
                                iStock.m_colorStickDown);
                            RenderFill(
                                new RectangleRD(iIconX + iIconWidth / 2, iIconY - iIconHeight / 3 - 1, width, 3 * iIconHeight / 4),
                                iStock.m_fillDownIcon, true);
                        }
                        // Candlestick style bars
                        else
                        {
                            // In the other style, each stick is a fixed 2 px rectangle and gets
                            // two short 2-px ticks drawn with a temporary LineStyle. That style's
                            // color is changed between the up and down sticks.
                            var cndlLineStyle = new LineStyle(null);
                            cndlLineStyle.m_color = iStock.m_colorStickUp;
                            cndlLineStyle.m_dWidth = 2;
                            // ln is the left edge of the up stick, 2 px left of the icon's first
                            // quarter point.
                            var ln = iIconX + iIconWidth / 4 - 2;
                            m_rdGDI.DrawRect(
                                new RectangleRD(ln, iItemY - 2, 2, iIconHeight - 1),
                                iStock.m_colorStickUp);

                            // The four points make one path: a left tick at ln-3..ln near the
                            // bottom (iItemY+iIconHeight-6), then a right tick at ln+1..ln+5 at
                            // iItemY+9.
                            var candlePath = m_rdGDI.MakeLineDrawData(
                                    new[] {
                                        new PointFloat(ln-3, iItemY+iIconHeight-6),
                                        new PointFloat(ln, iItemY+iIconHeight-6),
                                        new PointFloat(ln+1, iItemY+9),
                                        new PointFloat(ln+5, iItemY+9)
                                    }.ToRenderingType(), true, cndlLineStyle, false);
                            m_rdGDI.DrawWithDrawData(candlePath, true);

                            ln = iIconX + iIconWidth - iIconWidth / 4 - 2;
                            m_rdGDI.DrawRect(
                                new RectangleRD(ln, iItemY - 2, 2, iIconHeight - 1),
                                iStock.m_colorStickDown);

                            cndlLineStyle.m_color = iStock.m_colorStickDown;
                            candlePath = m_rdGDI.MakeLineDrawData(
                                    new[] {
                                        new PointFloat(ln-3, iItemY+3),
                                        new PointFloat(ln, iItemY+3),
                                        new PointFloat(ln+1, iItemY+iIconHeight-6),
                                        new PointFloat(ln+5, iItemY+iIconHeight-6)
                                    }.ToRenderingType(), true, cndlLineStyle, false);
                            m_rdGDI.DrawWithDrawData(candlePath, true);

                            // Only the temporary style is disposed here.
                            cndlLineStyle.Dispose();
                        }
                        // rblup is restored whichever style was drawn.
                        m_viewXY.rblup = tmparea;
                    }
                }
                else if (series is ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase)
                {
                    var iHighLow = series as ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase;
                    // The corner coordinates are shared by the fill, the lines and the markers.
                    // Example: iIconX 0, iIconWidth 20, iIconY 10, iIconHeight 16 give x1=0,
                    // x2=10, x3=20 and y1=2, y2=6, y3=10, y4=18, y5=14.
                    int x1, x2, x3, y1, y2, y3, y4;
                    x1 = iIconX;
                    x2 = x1 + iIconWidth / 2;
                    x3 = x1 + iIconWidth;
                    y1 = iIconY - iIconHeight / 2;
                    y2 = y1 + iIconHeight / 4;
                    y3 = y1 + iIconHeight / 2;
                    y4 = y1 + iIconHeight;
                    int y5 = y4 - iIconHeight / 4;
                    // The clip box is 2 px larger than the icon in each dimension, starting at the
                    // icon's top-left corner.
                    var area = new RectangleRD(x1, y1, iIconWidth + 2, iIconHeight + 2);
                    if (ClipToLegendContent(lgnBox, ref area, true))
                    {
                        var tmparea = new RectangleRD(m_viewXY.rblup.Location.X, m_viewXY.rblup.Location.Y, m_viewXY.rblup.Width, m_viewXY.rblup.Height);
                        m_viewXY.rblup = new RectangleRD((int)area.X, (int)area.Y, (int)area.Width, (int)area.Height);
                        // Each group of three points is one triangle, so twelve points fill four
                        // triangles.
                        var iconPts = new PointFloat[0];
                        // For HighLowSeries the lower edge climbs from (x1,y4) through (x2,y5) to
                        // (x3,y5), matching the low line drawn below. Other high-low types keep a
                        // flat lower edge at y4. Both share the upper edge (x1,y2), (x2,y1),
                        // (x3,y3).
                        if (series is ElvaRo.WPF.Charting.SeriesXY.HighLowSeries)
                        {
                            iconPts = new[]
                            {
                                new PointFloat(x1, y2),new PointFloat(x1, y4), new PointFloat(x2, y5),
                            
                                new PointFloat(x1, y2),new PointFloat(x2, y5), new PointFloat(x2, y1),
                                new PointFloat(x2, y5),new PointFloat(x3, y3), new PointFloat(x2, y1),
                                new PointFloat(x2, y5),new PointFloat(x3, y5), new PointFloat(x3, y3)
                            };
                        }
                        else
                        {
                            iconPts = new[]
                            {
                                new PointFloat(x1, y2),new PointFloat(x1, y4), new PointFloat(x2, y4),
                            
                                new PointFloat(x1, y2),new PointFloat(x2, y4), new PointFloat(x2, y1),
                                new PointFloat(x2, y4),new PointFloat(x3, y4), new PointFloat(x2, y1),

                                new PointFloat(x2, y1),new PointFloat(x3, y4), new PointFloat(x3, y3)
                            };
                        }
                        // All triangles are filled in one draw with the single color of the series
                        // fill.
                        var fill = m_rdGDI.MakeTriangleDrawData(
                            iconPts.ToRenderingType(),
                            iHighLow.m_fill.m_color, false);
                        m_rdGDI.DrawWithDrawData(fill, true);

                        // The low line is drawn only for HighLowSeries, along the same three
                        // lower-edge points as the fill.
                        if (iHighLow.m_bLineVisibleLow && series is ElvaRo.WPF.Charting.SeriesXY.HighLowSeries)
                        {
                            var tempLineStyle = iHighLow.m_lineStyleLow.m_dashStyle;
                            iHighLow.m_lineStyleLow.m_dashStyle = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered; // Disable antialiasing - seems to help preventing artifacts

                            var tempLineWidth = (float)iHighLow.m_lineStyleLow.m_dWidth;
                            // Line widths above 2 are capped at 2 for the icon. Example: a 5 px
                            // low line is drawn 2 px wide, and a 1 px line stays 1 px.
                            if (2 < tempLineWidth)
                            {
                                iHighLow.m_lineStyleLow.m_dWidth = 2;
                            }
                            var lLowPath = m_rdGDI.MakeLineDrawData(
                                    new[]{new PointFloat(x1,y4),new PointFloat(x2,y5),new PointFloat(x3,y5),
                         }.ToRenderingType(), false, iHighLow.m_lineStyleLow, false);


                            // Join mode and width are restored after the draw data is built and
                            // before the draw.
                            iHighLow.m_lineStyleLow.m_dashStyle = tempLineStyle;
                            iHighLow.m_lineStyleLow.m_dWidth = tempLineWidth;
                            m_rdGDI.DrawWithDrawData(lLowPath, true);
                        }
                        // The high line follows the upper edge of the fill: (x1,y2), (x2,y1),
                        // (x3,y3).
                        if (iHighLow.m_bLineVisible)
                        {
                            var tempLineStyle = iHighLow.m_lineStyle.m_dashStyle;
                            var tempLineWidth = (float)iHighLow.m_lineStyle.m_dWidth;
                            if (tempLineWidth > 2)
                            {
                                iHighLow.m_lineStyle.m_dWidth = 2;
                            }
                            iHighLow.m_lineStyle.m_dashStyle = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered; // Disable antialiasing - seems to help preventing artifacts

                            var lPath = m_rdGDI.MakeLineDrawData(
                                    new[]{new PointFloat(x1,y2),new PointFloat(x2,y1),new PointFloat(x3,y3),
                        }.ToRenderingType(), false, iHighLow.m_lineStyle, false);

                            iHighLow.m_lineStyle.m_dashStyle = tempLineStyle;
                            iHighLow.m_lineStyle.m_dWidth = tempLineWidth;
                            m_rdGDI.DrawWithDrawData(lPath, true);
                        }

                        // Markers are fitted into half of pointSpan, so their larger side is at
                        // most a quarter of the icon width. Example: iIconWidth 20 gives pointSpan
                        // 10 and markers up to 5 px.
                        float pointSpan = iIconWidth / 2f;
                        if (iHighLow.m_bPointsVisibleLow)
                        {
                            var width = iHighLow.m_pointStyleLow.m_dWidth;
                            var height = iHighLow.m_pointStyleLow.m_dHeight;
                            var border = iHighLow.m_pointStyleLow.m_dBorderWidth;
                            var ratio = (float)(width / height);
                            if (ratio < 1)
                            {
                                iHighLow.m_pointStyleLow.m_dWidth = 0.5 * pointSpan * ratio;
                                iHighLow.m_pointStyleLow.m_dHeight = 0.5 * pointSpan;
                            }
                            else
                            {
                                iHighLow.m_pointStyleLow.m_dWidth = 0.5 * pointSpan;
                                iHighLow.m_pointStyleLow.m_dHeight = 0.5 * pointSpan / ratio;
                            }
                            if (0 < border)
                            {
                                iHighLow.m_pointStyleLow.m_dBorderWidth = 2;
                            }
                            var pointIconX = iIconX;
                            var pointIconY = iIconY;
                            // Make displacement for flag legenditem icon
                            if (iHighLow.m_pointStyleLow.m_enumShape == Shape.Flag || iHighLow.m_pointStyleLow.m_enumShape == Shape.FlagLightning)
                            {
                                float m_dAngleRads = (float)MathRoutines.DegreesAsRadians(iHighLow.m_pointStyleLow.m_dAngle);
                                var vec = new SharpDX.Vector2(0, iIconHeight);
                                var value = SharpDX.Vector2.Transform(vec, SharpDX.Matrix.RotationZ(m_dAngleRads));
                                vec.X = value.X / 4;
                                vec.Y = value.Y / 4;
                                pointIconX -= (int)vec.X;
                                pointIconY += (int)vec.Y - 4;
                            }
                            // Allocate path template representing legend item points
                            var aPointsLegendItemPath = m_rdGDI.MakeShapeListDrawData(new[]
                            {
                                new PointFloat(pointIconX + iIconWidth/2, pointIconY+iIconHeight/2)
                            }.ToRenderingType(), ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(iHighLow.m_pointStyleLow),
                                PointColoringTarget.Off, null);

                            // Size and border are restored before the draw, because the draw data
                            // already holds the legend sizes.
                            iHighLow.m_pointStyleLow.m_dWidth = width;
                            iHighLow.m_pointStyleLow.m_dHeight = height;
                            iHighLow.m_pointStyleLow.m_dBorderWidth = border;
                            m_rdGDI.DrawWithDrawData(aPointsLegendItemPath, true);
                        }

                        // The high marker follows the same sizing rules as the low one.
                        if (iHighLow.m_bPointsVisibleHigh)
                        {
                            var width = iHighLow.m_pointStyleHigh.m_dWidth;
                            var height = iHighLow.m_pointStyleHigh.m_dHeight;
                            var border = iHighLow.m_pointStyleHigh.m_dBorderWidth;
                            var ratio = (float)(width / height);
                            if (ratio < 1)
                            {
                                iHighLow.m_pointStyleHigh.m_dWidth = 0.5 * pointSpan * ratio;
                                iHighLow.m_pointStyleHigh.m_dHeight = 0.5 * pointSpan;
                            }
                            else
                            {
                                iHighLow.m_pointStyleHigh.m_dWidth = 0.5 * pointSpan;
                                iHighLow.m_pointStyleHigh.m_dHeight = 0.5 * pointSpan / ratio;
                            }
                            if (0 < iHighLow.m_pointStyleHigh.m_dBorderWidth)
                            {
                                iHighLow.m_pointStyleHigh.m_dBorderWidth = 2;
                            }

                            var pointIconX = iIconX;
                            var pointIconY = iIconY;
                            // Make displacement for flag legenditem icon
                            if (iHighLow.m_pointStyleHigh.m_enumShape == Shape.Flag || iHighLow.m_pointStyleHigh.m_enumShape == Shape.FlagLightning)
                            {
                                float m_dAngleRads = (float)MathRoutines.DegreesAsRadians(iHighLow.m_pointStyleHigh.m_dAngle);
                                var vec = new SharpDX.Vector2(0, iIconHeight);
                                var value = SharpDX.Vector2.Transform(vec, SharpDX.Matrix.RotationZ(m_dAngleRads));
                                vec.X = value.X / 4;
                                vec.Y = value.Y / 4;
                                pointIconX -= (int)vec.X;
                                pointIconY += (int)vec.Y;
                            }
                            // Allocate path template representing legend item points
                            var aPointsLegendItemPath = m_rdGDI.MakeShapeListDrawData(new[]
                            {
                                new PointFloat(pointIconX + iIconWidth/2, pointIconY-iIconHeight/2)
                            }.ToRenderingType(), ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(iHighLow.m_pointStyleHigh),
                                PointColoringTarget.Off, null);

                            iHighLow.m_pointStyleHigh.m_dWidth = width;
                            iHighLow.m_pointStyleHigh.m_dHeight = height;
                            iHighLow.m_pointStyleHigh.m_dBorderWidth = border;
                            m_rdGDI.DrawWithDrawData(aPointsLegendItemPath, true);
                        }
                        // rblup is restored after the fill, the lines and both markers are drawn.
                        m_viewXY.rblup = tmparea;
                    }
                }
                else if (series is ElvaRo.WPF.Charting.SeriesXY.PolygonSeries)
                {
                    var iPolygon = series as ElvaRo.WPF.Charting.SeriesXY.PolygonSeries;
                    // The same corner grid as the high-low icon is used. Example: iIconX 0,
                    // iIconWidth 20, iIconY 10, iIconHeight 16 give x1=0, x2=10, x3=20 and y1=2,
                    // y2=6, y3=10, y4=18, y5=14.
                    int x1, x2, x3, y1, y2, y3, y4;
                    x1 = iIconX;
                    x2 = x1 + iIconWidth / 2;
                    x3 = x1 + iIconWidth;
                    y1 = iIconY - iIconHeight / 2;
                    y2 = y1 + iIconHeight / 4;
                    y3 = y1 + iIconHeight / 2;
                    y4 = y1 + iIconHeight;
                    int y5 = y4 - iIconHeight / 4;
                    var area = new RectangleRD(x1, y1, iIconWidth + 2, iIconHeight + 2);
                    if (ClipToLegendContent(lgnBox, ref area, true))
                    {
                        var tmparea = new RectangleRD(m_viewXY.rblup.Location.X, m_viewXY.rblup.Location.Y, m_viewXY.rblup.Width, m_viewXY.rblup.Height);
                        m_viewXY.rblup = new RectangleRD((int)area.X, (int)area.Y, (int)area.Width, (int)area.Height);
                        // Four triangles fill a shape whose lower edge is flat at y4 from x1 to
                        // x2, then rises to (x3,y5).
                        var vertices = new PointFloat[]{
                            new PointFloat(x1, y2), new PointFloat(x1, y4), new PointFloat(x2, y4),
                         
                            new PointFloat(x1, y2), new PointFloat(x2, y4), new PointFloat(x2, y1),

                            new PointFloat(x2, y4), new PointFloat(x3, y3), new PointFloat(x2, y1),
                            new PointFloat(x2, y4), new PointFloat(x3, y5), new PointFloat(x3, y3)
                        };
                        // The fill uses only the color of the polygon's fill.
                        var fill = m_rdGDI.MakeTriangleDrawData(
                            vertices.ToRenderingType(),
                            iPolygon.m_fill.m_color, false);
                        m_rdGDI.DrawWithDrawData(fill, true);
                        // The border is one closed path of seven points that starts and ends at
                        // (x1,y4) and traces the fill's outline.
                        if (iPolygon.m_bBorderVisible)
                        {
                            var tempLineStyle = iPolygon.m_lineStyle.m_dashStyle;
                            iPolygon.m_lineStyle.m_dashStyle = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered; // Disable antialiasing - seems to help preventing artifacts

                            var tempLineWidth = (float)iPolygon.m_lineStyle.m_dWidth;
                            // Border widths above 2 are capped at 2 for the icon, as with the
                            // high-low lines.
                            if (tempLineWidth > 2)
                            {
                                iPolygon.m_lineStyle.m_dWidth = 2;
                            }
                            var lBorderPath = m_rdGDI.MakeLineDrawData(
                                    new[]{new PointFloat(x1,y4),new PointFloat(x1,y2),new PointFloat(x2,y1),new PointFloat(x3,y3),new PointFloat(x3,y5),new PointFloat(x2,y4),
                        new PointFloat(x1,y4)
                         }.ToRenderingType(), false, iPolygon.m_lineStyle, false);

                            // The series' border style is restored before the draw, because the
                            // draw data already holds the temporary values.
                            iPolygon.m_lineStyle.m_dashStyle = tempLineStyle;
                            iPolygon.m_lineStyle.m_dWidth = tempLineWidth;
                            m_rdGDI.DrawWithDrawData(lBorderPath, true);
                        }
                        m_viewXY.rblup = tmparea;
                    }
                }
            }
            // If rbjzd clips the caption rectangle narrower than the measured text, TruncateTextToFit shortens
            // the text through ref to fit.
            var labelTextSize = rbjbe(legendItemText, font);
            var labelRect = new RectangleRD(iTextX, iTextY, labelTextSize.Width, labelTextSize.Height);
            // Caption clipping uses the false variant. When nothing remains after clipping, no
            // text item is queued.
            if (ClipToLegendContent(lgnBox, ref labelRect, false))
            {
                // Truncation runs only when clipping made the rectangle narrower than the measured
                // text. Otherwise the full text is kept.
                if (labelRect.Width < labelTextSize.Width)
                {
                    TruncateTextToFit(ref legendItemText, font, rbjbe, ref labelRect, iTextX);
                }
                var textBounds = RectangleRD.Empty;
                // The item is anchored at iTextX, with a vertical position of iTextY plus half of
                // the measured rectangle's Y, using Far horizontal and Center vertical alignment.
                // textBounds starts empty and is passed by ref to the constructor.
                var hotSpot = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(lgnBox, null, legendItemText,
                    new PointFloat(iTextX, iTextY + labelTextSize.Y / 2f).ToRenderingType(), font, color, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0,
                    ref textBounds);

                // The measured rectangle is taken again from the text as it is now, which after
                // truncation is the shortened text.
                hotSpot.m_rectFTextMeasured = rbjbe(legendItemText, font);
                // The text item goes into the caller's list. This method does not draw it.
                chartItems.Add(hotSpot);
            }

            // Check box showing the series visibility
            if (renderCheckBox)
            {
                // The check box is a square with sides of iItemHeight, at iCheckBoxX on the item's
                // top line.
                var checkBoxRect = new RectangleRD(iCheckBoxX, iItemY, iItemHeight, iItemHeight);
                if (ClipToLegendContent(lgnBox, ref checkBoxRect, true))
                {
                    var tempScale = m_rdGDI.GetClipRect();
                    m_rdGDI.SetClipRect(checkBoxRect);
                    // The check mark reflects series.m_bVisible, using the legend box's border
                    // width and colors.
                    m_rdGDI.DrawCheckBox(iCheckBoxX, iItemY, iItemHeight, lgnBox.m_iCheckBoxBorderWidth, series.m_bVisible, lgnBox.m_colorCheckBox, lgnBox.m_colorCheckMark);
                    m_rdGDI.SetClipRect(tempScale);
                    // The clipped box is stored on the series, truncated to whole pixels, so it
                    // matches what was drawn.
                    series.m_legendBoxObject.m_rectLegendCheckBox = new RectangleRD((int)checkBoxRect.X, (int)checkBoxRect.Y, (int)checkBoxRect.Width, (int)checkBoxRect.Height);
                }
                else
                {
                    // When the box is fully clipped, an empty rectangle is stored. When
                    // renderCheckBox is false, the stored rectangle is left as it was.
                    series.m_legendBoxObject.m_rectLegendCheckBox = RectangleRD.Empty;
                }
            }
        }
        #endregion NonPublic methods
    }
}
