/*
 * Builds GDI+ draw data for rotated rectangle markers, colored points, legend line icons and
 * cursor symbols, and renders multi-series lines and per-series rectangles under a clip rectangle
 * and an optional stencil mask. UpdateMultiSeriesDrawData turns each series' samples into pixel
 * coordinates through one of the two UpdateRenderingDataArray overloads and stores one LineStrip
 * DrawDataGdi per series in m_aDD. RenderMultiSeriesDrawData later draws those entries one series
 * at a time. The cursor creators share one pattern: a common routine returns sector vectors and
 * visibility flags, and GetFastColored2DVertexFor offsets them from every center point.
 * Anti-aliasing, render-state and stencil-clear hooks are empty here; AntiAliasActive returns
 * false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using Color = System.Windows.Media.Color;
using Vector2 = SharpDX.Vector2;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.Charting;
using Cull = ElvaRo.RenderingDefinitions.Cull;
using Direction = ElvaRo.WPF.Charting.Direction;
using GradientFillPoint = ElvaRo.WPF.Charting.GradientFillPoint;
using LinePattern = ElvaRo.WPF.Charting.LinePattern;

namespace ElvaRo.RenderingEngines.Gdi
{
    /// <summary>
    /// A class containing methods to draw geometric primitives and text.
    /// </summary>
    internal partial class RenderDeviceGDIPlus : IDisposable
    {
        #region Constants

        private static uint[] m_aHexagonBodyIndex = { 0, 1, 2, 0, 3, 0, 4, 0, 5, 0, 6, 0, 1 };

        /// <summary>
        /// Reused when measuring strings
        /// </summary>
        [NonSerialized]
        private static RectangleF m_measureStringRectangle = new RectangleF(0, 0, 2000, 2000);
        #endregion Constants

        #region Public methods

        #region DrawData generation

        /// <summary>
        /// Produces a triangle list with one rotated rectangle per center point, colored from
        /// primaryColors by the same index, so primaryColors must have at least as many entries as
        /// centerPoints. The four corner offsets are half width and half height rotated by the
        /// negated angle. For example, width 10, height 4 and angle 0 give corners (5,-2), (5,2),
        /// (-5,2) and (-5,-2), and each is added to every center.
        /// </summary>
        internal DrawDataGdi MakeMultiColorRectListDrawData(PointFloat[] centerPoints, PointShapeStyle pointShapeStyle, int[] primaryColors)
        {
            PointFloat[] aRectPoints = null;
            ColorRD[] aColors = null;

            int iPointCount = centerPoints.Length;
            int iInitialRectPointCount = 4;

            DrawDataGdi ddGdi = new DrawDataGdi(DrawDataGdi.DDType.TriangleList);

            PointFloat[] aTempPoints = new PointFloat[iInitialRectPointCount];
            float fWidthHalf = (float)(pointShapeStyle.m_dWidth / 2.0);
            float fHeightHalf = (float)(pointShapeStyle.m_dHeight / 2.0);
            aTempPoints[0].X = fWidthHalf;
            aTempPoints[0].Y = -fHeightHalf;
            aTempPoints[1].X = fWidthHalf;
            aTempPoints[1].Y = fHeightHalf;
            aTempPoints[2].X = -fWidthHalf;
            aTempPoints[2].Y = fHeightHalf;
            aTempPoints[3].X = -fWidthHalf;
            aTempPoints[3].Y = -fHeightHalf;

            for (int iTempPoint = 0; iTempPoint < iInitialRectPointCount; iTempPoint++)
                aTempPoints[iTempPoint] = MathRoutines.Rotate(aTempPoints[iTempPoint], -pointShapeStyle.m_dAngle);

            // Linear or no gradient, or two equal colors, take the two-triangle path with 6
            // vertices per rectangle. Every other case takes the fan path below, which uses 4
            // triangles and 12 vertices per rectangle.
            if ((pointShapeStyle.m_enumGradientFill == GradientFillPoint.Linear || pointShapeStyle.m_enumGradientFill == GradientFillPoint.None)
                || pointShapeStyle.m_color1RD == pointShapeStyle.m_color2RD)
            {
                // The first triangle uses corners 3, 0 and 2, and the second uses corners 0, 1 and
                // 2. They share the diagonal from corner 0 to corner 2 and together cover the
                // rectangle. With the 10 by 4 example the triangles are (-5,-2),(5,-2),(-5,2) and
                // (5,-2),(5,2),(-5,2).
                float fXtL = aTempPoints[3].X;
                float fXLC = aTempPoints[0].X;
                float fXCR = aTempPoints[2].X;
                float fYT = aTempPoints[3].Y;
                float fYLC = aTempPoints[0].Y;
                float fYCR = aTempPoints[2].Y;

                float fLX = aTempPoints[0].X;
                float fLY = aTempPoints[0].Y;
                float fRX = aTempPoints[1].X;
                float fRY = aTempPoints[1].Y;
                float fCX = aTempPoints[2].X;
                float fCY = aTempPoints[2].Y;

                int iRepeatedPoints = 2;
                int iTrianglePoints = 3;

                // Two triangles of three vertices each per center, so three centers need 18
                // vertices and 18 colors.
                aRectPoints = new PointFloat[centerPoints.Length * iRepeatedPoints * iTrianglePoints];
                aColors = new ColorRD[aRectPoints.Length];
                int iRectPoint = 0;
                int iPointColor;
                int iColor2 = pointShapeStyle.m_color2RD.ToArgb();
                for (int iPoint = 0; iPoint < iPointCount; iPoint++)
                {
                    iPointColor = primaryColors[iPoint];
                    if ((pointShapeStyle.m_enumGradientFill == GradientFillPoint.Linear && pointShapeStyle.m_enumLinearGradientDirection == Direction.None) ||
                        pointShapeStyle.m_enumGradientFill == GradientFillPoint.Solid)
                        iColor2 = iPointColor;


                    int iColorTL = iPointColor;
                    int iColorTR = iColor2;
                    int iColorBL = iPointColor;
                    int iColorBR = iColor2;
                    if (pointShapeStyle.m_enumLinearGradientDirection == Direction.Down || pointShapeStyle.m_enumLinearGradientDirection == Direction.Vertical)
                    {
                        iColorTL = iPointColor;
                        iColorTR = iColor2;
                        iColorBL = iPointColor;
                        iColorBR = iColor2;
                    }
                    else if (pointShapeStyle.m_enumLinearGradientDirection == Direction.Up)
                    {
                        iColorTL = iColor2;
                        iColorTR = iPointColor;
                        iColorBL = iColor2;
                        iColorBR = iPointColor;
                    }
                    else if (pointShapeStyle.m_enumLinearGradientDirection == Direction.Right || pointShapeStyle.m_enumLinearGradientDirection == Direction.Horizontal)
                    {
                        iColorTL = iPointColor;
                        iColorTR = iPointColor;
                        iColorBL = iColor2;
                        iColorBR = iColor2;
                    }
                    else if (pointShapeStyle.m_enumLinearGradientDirection == Direction.Left)
                    {
                        iColorTL = iColor2;
                        iColorTR = iColor2;
                        iColorBL = iPointColor;
                        iColorBR = iPointColor;
                    }
                    // Vertices are written in a fixed order, so the triangle list stays valid only
                    // while iRectPoint advances by exactly six per center.
                    aRectPoints[iRectPoint].X = centerPoints[iPoint].X + fXtL;
                    aRectPoints[iRectPoint].Y = centerPoints[iPoint].Y + fYT;
                    iRectPoint++;
                    aRectPoints[iRectPoint].X = centerPoints[iPoint].X + fXLC;
                    aRectPoints[iRectPoint].Y = centerPoints[iPoint].Y + fYLC;
                    iRectPoint++;
                    aRectPoints[iRectPoint].X = centerPoints[iPoint].X + fXCR;
                    aRectPoints[iRectPoint].Y = centerPoints[iPoint].Y + fYCR;
                    iRectPoint++;

                    aRectPoints[iRectPoint].X = centerPoints[iPoint].X + fLX;
                    aRectPoints[iRectPoint].Y = centerPoints[iPoint].Y + fLY;
                    iRectPoint++;
                    aRectPoints[iRectPoint].X = centerPoints[iPoint].X + fRX;
                    aRectPoints[iRectPoint].Y = centerPoints[iPoint].Y + fRY;
                    iRectPoint++;
                    aRectPoints[iRectPoint].X = centerPoints[iPoint].X + fCX;
                    aRectPoints[iRectPoint].Y = centerPoints[iPoint].Y + fCY;
                    iRectPoint++;

                    // Walks back over the six vertices just written for this center and gives all
                    // of them the center's primary color.
                    for (int k = iRectPoint - iRepeatedPoints * iTrianglePoints; k < iRectPoint; k++)
                        aColors[k] = ColorRD.FromArgb(iPointColor);
                }
            }
            else
            {
                int iPointColor;
                int iColor2 = pointShapeStyle.m_color2RD.ToArgb();
                // use gradient fill where color2 has priority
                aRectPoints = new PointFloat[iPointCount * iInitialRectPointCount * 3]; // triangles => *3
                aColors = new ColorRD[aRectPoints.Length];
                for (int iRectPoint = 0, iPoint = 0; iPoint < iPointCount; iPoint++)
                {
                    iPointColor = primaryColors[iPoint];
                    // Triangle k joins the center, corner k and corner k+1, which covers the
                    // rectangle in four wedges.
                    for (int iRectVertex = 0; iRectVertex < iInitialRectPointCount; iRectVertex++)
                    {
                        aRectPoints[iRectPoint].X = centerPoints[iPoint].X;
                        aRectPoints[iRectPoint].Y = centerPoints[iPoint].Y;
                        iRectPoint++;

                        aRectPoints[iRectPoint].X = (centerPoints[iPoint].X + aTempPoints[iRectVertex].X);
                        aRectPoints[iRectPoint].Y = (centerPoints[iPoint].Y + aTempPoints[iRectVertex].Y);
                        iRectPoint++;

                        int iNextPointIndex = iRectVertex + 1;
                        // The last wedge wraps from corner 3 back to corner 0 to close the fan, so
                        // no index goes past the four corners.
                        if (iRectVertex == iInitialRectPointCount - 1) iNextPointIndex = 0;
                        aRectPoints[iRectPoint].X = (centerPoints[iPoint].X + aTempPoints[iNextPointIndex].X);
                        aRectPoints[iRectPoint].Y = (centerPoints[iPoint].Y + aTempPoints[iNextPointIndex].Y);
                        iRectPoint++;

                        // Colors the three vertices of the wedge just written with the point's
                        // primary color.
                        for (int k = iRectPoint - 3; k < iRectPoint; k++)
                            aColors[k] = ColorRD.FromArgb(iPointColor);
                    }
                }
            }
            // The points array and the colors array have the same length, so each vertex receives
            // its own color.
            ddGdi.AddPoints(aRectPoints, aColors);

            return ddGdi;
        }

        /// <summary>
        /// A null points array yields an empty PointsColored draw data rather than null, so callers
        /// can render the result without checking.
        /// </summary>
        internal DrawDataGdi MakePointDrawData(PointFloat[] points, ColorRD[] pointColors)
        {
            DrawDataGdi DrawDataGdi = new DrawDataGdi(DrawDataGdi.DDType.PointsColored);
            if (points != null)
            {
                DrawDataGdi.AddPoints(points, pointColors);
            }
            return DrawDataGdi;
        }

        /// <summary>
        /// Returns null when there are fewer than two points, because a line strip needs at least
        /// one segment. The pen width is fixed at 2 pixels.
        /// </summary>
        internal DrawDataGdi MakeLegendIconLineDrawData(int iconWidth, PointFloat[] points, LineStyle lineStyle)
        {
            if (points == null || points.Length < 2) return null;
            DrawDataGdi dd = new DrawDataGdi(DrawDataGdi.DDType.LineStrip);
            dd.m_pen = new Pen(lineStyle.m_color.ToWinFormsColor());
            dd.m_pen.Width = 2.0f;
            // Custom is the starting style, and the Solid case overrides it. The other patterns
            // keep Custom and set their own DashPattern.
            dd.m_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
            dd.m_pen.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
            dd.m_pen.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
            dd.m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
            int iDashLen = 0;
            switch (lineStyle.m_enumPattern)
            {
                case LinePattern.Solid:
                    dd.m_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
                case LinePattern.Dash:
                    // GDI+ dash pattern entries are multiples of the pen width, so the icon width
                    // is divided by the pen width to size the dashes in pixels. For iconWidth 30
                    // this gives round(30 / 3 / 2) = 5, which is 10-pixel dashes and 10-pixel gaps
                    // across the icon.
                    iDashLen = (int)Math.Round(iconWidth / 3.0 / dd.m_pen.Width);
                    dd.m_pen.DashPattern = new float[] { iDashLen, iDashLen };
                    break;
                case LinePattern.Dot:
                    // For iconWidth 30, round(30 / 5 / 2) = 3, so dots and gaps are each 6 pixels.
                    iDashLen = (int)Math.Round(iconWidth / 5.0 / dd.m_pen.Width);
                    dd.m_pen.DashPattern = new float[] { iDashLen, iDashLen };
                    break;
                case LinePattern.DashDot:
                    // For iconWidth 30, round(30 / 2.4 / 2) = 6 gives the pattern {6, 6, 1, 6}. In
                    // pixels that is a 12-pixel dash, a 12-pixel gap, a 2-pixel dot and another
                    // 12-pixel gap; 2 / width keeps the dot at 2 pixels whatever the pen width.
                    iDashLen = (int)Math.Round(iconWidth / 2.4 / dd.m_pen.Width);
                    dd.m_pen.DashPattern = new float[] { iDashLen, iDashLen, 2.0f / dd.m_pen.Width, iDashLen };
                    break;
                case LinePattern.SmallDot:
                    // For iconWidth 30, round(30 / 7 / 2) = 2, so dots and gaps are each 4 pixels,
                    // finer than the Dot pattern.
                    iDashLen = (int)Math.Round(iconWidth / 7.0 / dd.m_pen.Width);
                    dd.m_pen.DashPattern = new float[] { iDashLen, iDashLen };
                    break;
                default:
                    break;
            }
            if (points != null)
            {
                dd.AddPoints(points);
                return dd;
            }
            else return null;
        }

        #endregion DrawData generation

        #region Antialias

        /// <summary>
        /// GDI+ rendering here reports anti-aliasing as inactive, and EnableAntiAlias below ignores
        /// its argument.
        /// </summary>
        internal bool AntiAliasActive()
        {
            return false;
        }

        internal void EnableAntiAlias(bool enable)
        {
        }

        #endregion Antialias

        /// <summary>
        /// Keeps the caller's array references in fields; the arrays are not copied, so later
        /// changes the caller makes to them are seen here.
        /// </summary>
        internal void UpdateColorOffsetAndFactorConstantBuffers(ColorRD[] aColors, float[][] aaOffsetAndFactor)
        {
            m_aColors = aColors;
            m_aaOffsetAndFactor = aaOffsetAndFactor;
        }

        internal void SetupFloatArrayDrawDataRenderState()
        {
        }

        #region Stencil clearing
        internal void ClearStencil(ColorRD color)
        {

        }

        /// <summary>
        /// Adds the geometry of the given draw data to m_pathExclude. A null argument returns at
        /// once, and draw data that is not a DrawDataGdi reaches AddDrawDataToPath as null.
        /// </summary>
        internal void ClearDataFromStencil(DrawData dd)
        {
            if (dd == null) return;
            AddDrawDataToPath(m_pathExclude, dd as DrawDataGdi);
        }
        #endregion Stencil clearing

        internal void SetRenderState(RenderState cullMode, Cull counterClockwise)
        {            
        }

        #region MultiSeries rendering
        /// <summary>
        /// A negative seriesIndex renders every series from 0 to Color.Length - 1, and a
        /// non-negative one renders only that series. For example, -1 with three colors draws
        /// series 0, 1 and 2, while 1 draws only series 1. ClipRects and m_aDD must have an entry
        /// for every series drawn.
        /// </summary>
        internal void RenderMultiSeriesDrawData(DrawData drawData, MultiSeriesCommonProperties properties, bool isEMF, int seriesIndex)
        {
            DrawDataMultiSeriesGdi drawDataGdi = drawData as DrawDataMultiSeriesGdi;
            if (drawDataGdi == null) return;

            int iSeriesCount = properties.Color.Length;
            int iLoopStart = 0;
            int iLoopEnd = iSeriesCount - 1;
            if (0 <= seriesIndex)
            {
                iLoopStart = seriesIndex;
                iLoopEnd = iLoopStart;
            }
            for (int iSeries = iLoopStart; iSeries <= iLoopEnd; iSeries++)
            {
                // set scissor test or StencilClip
                RectangleRD rc = properties.ClipRects[iSeries];
                // For EMF output the clip rectangle is set before the stencil steps; for other
                // output it is set after them. Either way it is set exactly once per series.
                if (isEMF) this.SetClipRect(rc);

                // Do we need clipping?
                if (properties.ClipAreas != null && properties.ClipAreas[iSeries] != null)
                {
                    // Order matters: clear the stencil, mark the whole fill area, remove the
                    // series' clip area from it, then apply it. Applying the stencil before the
                    // exclusion would leave the clip area unmasked.
                    ClearStencil(properties.StencilClearColor);
                    // Draw "initial" chart area as stencil, but don't paint
                    DrawDataAsStencil(properties.Fill as DrawDataGdi);

                    // Derived class should use the "chart area"'s "m_ddClipAreaTransformed" (or "m_ddClipAreaOriginal") to draw the resulting stencil
                    ExcludeDrawDataFromStencil(properties.ClipAreas[iSeries] as DrawDataGdi);

                    ApplyStencil();
                }
                if (!isEMF)
                    SetClipRect(rc);

                // Draws the line strip that UpdateMultiSeriesDrawData stored for this series.
                DrawWithDrawData(drawDataGdi.m_aDD[iSeries], true);
            }
        }
        #endregion MultiSeries rendering

        // Render rectangles with DrawData that has quadlist points that are given using pixel coordinates.
        #region Render rectangles
        internal void RenderRectangles(List<double[,]> rectangles, List<ColorRD> colors, List<double[]> factorCoeff, List<RectType[]> rectTypes, List<RectangleRD> listClipRects, List<DrawData> listClipAreas, 
            ColorRD stencilClearColor, DrawData ddFill, ref DrawData m_ddLiteDigitalLineSeries, bool isEMF, int seriesIndex)
        {
            // For each series i, factorCoeff[i] holds nine values: X offset, X scale, X pixel
            // shift, Y offset, Y scale, Y pixel shift, start row, row count and fixed bar size.
            // Each rectangle row maps data to pixels as (value - offset) × scale + shift. The
            // seriesIndex selection works the same way as in RenderMultiSeriesDrawData.
            if (rectangles == null || rectangles.Count < 1) return;
            int seriesStart = 0;
            int seriesEnd = rectangles.Count - 1;
            if (0 <= seriesIndex)
            {
                seriesStart = seriesIndex;
                seriesEnd = seriesStart;
            }
            for (int i = seriesStart; i <= seriesEnd; i++)
            {
                // Set scissor rectangle to areaSegmentRectanglePixel after calculating all rectangles
                RectangleRD rc = listClipRects[i];

                double[,] rect = rectangles[i];
                int rowCount = rect.GetLength(0);
                ColorRD color = colors[i];
                // Example: offsetX 100, scaleX 2, offsetSegmentWidthX 50 and dataX1 110 give
                // pixelX1 = (110 - 100) × 2 + 50 = 70.
                double offsetX = factorCoeff[i][0];
                double scaleX = factorCoeff[i][1];
                double offsetSegmentWidthX = factorCoeff[i][2];
                double offsetY = factorCoeff[i][3];
                double scaleY = factorCoeff[i][4];
                double offsetSegmentOffsetY = factorCoeff[i][5];

                float fixedHeight = (float)factorCoeff[i][8];
                int index = (int)factorCoeff[i][6];
                int number = (int)factorCoeff[i][7];
                
                RectangleRD rect2 = default(RectangleRD);
                // Rows are read as a ring buffer that starts at row index. With rowCount 10, index
                // 8 and number 4 the rows are 8, 9, 0 and 1. The wrap below subtracts rowCount
                // only once, so index + number must stay below twice rowCount.
                for (int j = 0; j < number; j++)
                {
                    int modIndex = j + index;
                    if (rowCount <= modIndex) modIndex -= rowCount;
                    // get data
                    double dataX1 = rect[modIndex, 0];
                    double dataY1 = rect[modIndex, 1];
                    double dataX2 = rect[modIndex, 2];
                    double dataY2 = rect[modIndex, 3];
                    RectType rectType = rectTypes[i][modIndex];

                    float pixelX1;
                    float pixelX2;
                    float pixelY1;
                    float pixelY2;

                    // calculate positions
                    switch (rectType)
                    {
                        // Low rows draw a strip exactly fixedHeight pixels tall. It is anchored at
                        // dataY1 when scaleY is positive and at dataY2 when scaleY is zero or
                        // negative.
                        case RectType.Low:
                            pixelX1 = (float)((dataX1 - offsetX) * scaleX + offsetSegmentWidthX);
                            pixelX2 = (float)((dataX2 - offsetX) * scaleX + offsetSegmentWidthX);
                            if (0.0 < scaleY)
                            {
                                pixelY2 = (float)(offsetSegmentOffsetY + (dataY1 - offsetY) * scaleY);
                                pixelY1 = pixelY2 + fixedHeight;
                            }
                            else
                            {
                                pixelY1 = (float)(offsetSegmentOffsetY + (dataY2 - offsetY) * scaleY);
                                pixelY2 = pixelY1 - fixedHeight;
                            }
                            break;
                        // High rows mirror Low: the strip is anchored at dataY2 for a positive
                        // scaleY and at dataY1 otherwise, again fixedHeight pixels tall.
                        case RectType.High:
                            pixelX1 = (float)((dataX1 - offsetX) * scaleX + offsetSegmentWidthX);
                            pixelX2 = (float)((dataX2 - offsetX) * scaleX + offsetSegmentWidthX);
                            if (0.0 < scaleY)
                            {
                                pixelY1 = (float)(offsetSegmentOffsetY + (dataY2 - offsetY) * scaleY);
                                pixelY2 = pixelY1 - fixedHeight;
                            }
                            else
                            {
                                pixelY2 = (float)(offsetSegmentOffsetY + (dataY1 - offsetY) * scaleY);
                                pixelY1 = pixelY2 + fixedHeight;
                            }
                            break;
                        case RectType.LowHigh:
                        default:
                            pixelY1 = (float)(offsetSegmentOffsetY + (dataY1 - offsetY) * scaleY);
                            pixelY2 = (float)(offsetSegmentOffsetY + (dataY2 - offsetY) * scaleY);
                            // When one of the pixelX values is excactly on the border the rectangle does
                            // not render properly
                            pixelX1 = (float)((dataX1 - offsetX) * scaleX + offsetSegmentWidthX);
                            // A row whose two X values are equal would have no width, so it gets a
                            // strip fixedHeight wide centered on that X. For example, pixelX1 70
                            // and fixedHeight 4 give a strip from 68 to 72.
                            if (dataX1 == dataX2)
                            {
                                pixelX1 -= fixedHeight / 2.0f;
                                pixelX2 = pixelX1 + fixedHeight;
                            }
                            else
                            {
                                pixelX1 = (float)((dataX1 - offsetX) * scaleX + offsetSegmentWidthX);
                                pixelX2 = (float)((dataX2 - offsetX) * scaleX + offsetSegmentWidthX);
                            }
                            break;
                    }

                    // Width and height can come out negative here when the pixel coordinates are
                    // reversed, for example because of a negative scale.
                    rect2.X = pixelX1;
                    rect2.Y = pixelY1;
                    rect2.Width = pixelX2 - pixelX1;
                    rect2.Height = pixelY2 - pixelY1;

                    // Check if some of the lines is precisely a pixel width or height
                    if (rect2.Width <= 0)
                    {
                        rect2.X = rect2.Right;
                        if (pixelX1 == pixelX2)
                            rect2.Width = 1.0f;
                        else
                            rect2.Width = pixelX1 - pixelX2;
                    }

                    // Height is normalized the same way. pixelY1 30 and pixelY2 10 become a
                    // 20-pixel height starting at 10, and equal values become 1 pixel.
                    if (rect2.Height <= 0)
                    {
                        rect2.Y = rect2.Bottom;
                        if (pixelY1 == pixelY2)
                            rect2.Height = 1.0f;
                        else
                            rect2.Height = pixelY1 - pixelY2;
                    }


                    // Render
                    if (isEMF) SetClipRect(rc);

                    // The stencil is rebuilt for every rectangle rather than once per series, in
                    // the same clear, mark, exclude and apply order as the multi-series path.
                    if (listClipAreas[i] != null)
                    {
                        ClearStencil();

                        // Draw "initial" chart area as stencil, but don't paint
                        DrawDataAsStencil(ddFill as DrawDataGdi);

                        // Derived class should use the "chart area"'s "m_ddClipAreaTransformed" (or "m_ddClipAreaOriginal") to draw the resulting stencil
                        ExcludeDrawDataFromStencil(listClipAreas[i] as DrawDataGdi);

                        ApplyStencil();
                    }
                    if (!isEMF) SetClipRect(rc);

                    DrawRect(rect2, color);
                }
            }
        }
        #endregion Render rectangles

        #region Update MultiSeries
        /// <summary>
        /// Reuses the existing multi-series draw data when dd already has that type and only
        /// refreshes its data. Any other non-null draw data is disposed and replaced. Because dd is
        /// passed by ref, the caller ends up holding the new object.
        /// </summary>
        internal void UpdateMultiSeriesDrawData(ref DrawData dd, double[][,] aaData, float[][][] aaaBlockData, double[][][,] aaaBlockDataDouble, MultiSeriesCommonProperties properties, GDIMultiseriesProperties gdiRelatedProperties)
        {
            DrawDataMultiSeriesGdi drawGdi = dd as DrawDataMultiSeriesGdi;
            if (drawGdi == null)
            {
                if (dd != null) dd.Dispose();
                drawGdi = new DrawDataMultiSeriesGdi(aaData, aaaBlockData, aaaBlockDataDouble, properties);
                dd = drawGdi;
            }
            else drawGdi.SetData(aaData, aaaBlockData, aaaBlockDataDouble, properties);

            int iSeriesCount = properties.Color.Length;
            // The per-series line strips are rebuilt only when RequireRefresh is set. Otherwise
            // the entries already in m_aDD are kept as they are.
            if (properties.RequireRefresh)
            {
                float[] linewidth = new float[iSeriesCount];
                for (int i = 0; i < iSeriesCount; i++) linewidth[i] = (float)(properties.LineWidth[i]);

                for (int iSeries = 0; iSeries < iSeriesCount; iSeries++)
                {
                    DrawDataGdi ddGDI = new DrawDataGdi(DrawDataGdi.DDType.LineStrip);
                    // Sources are tried in a fixed order: float blocks first, then the two-column
                    // double array, then double blocks. A series with all three sources null gets
                    // no new entry in m_aDD.
                    if (aaaBlockData[iSeries] != null)
                    {
                        // The buffer is sized by PointCount, so the blocks read must together hold
                        // no more samples than that. Blocks are walked from AllStartIndex, and the
                        // walk wraps to block 0 at the end of the array.
                        ElvaRo.WPF.Charting.PointFloat[] samples = new ElvaRo.WPF.Charting.PointFloat[properties.PointCount[iSeries]];
                        int firstNaNIndex = 0;
                        int startIndex = properties.AllStartIndex[iSeries];
                        int countEnd = aaaBlockData[iSeries].GetLength(0);
                        int count = Tools.CalculateCountBetweenIndexes(startIndex, properties.NewEndIndex[iSeries], countEnd);
                        double firstSampleTimeStamp = m_chart.m_viewXY.m_listSampleDataBlockSeries[iSeries].m_dFirstSampleTimeStamp;
                        double samplingFrequency = m_chart.m_viewXY.m_listSampleDataBlockSeries[iSeries].m_dSamplingFrequency;
                        for (int ii = 0; ii < count; ii++)
                        {
                            // A null block at startIndex ends the walk early, and the array is
                            // trimmed below to the samples actually read.
                            if (aaaBlockData[iSeries][startIndex] != null)
                            {
                                for (int j = 0; j < aaaBlockData[iSeries][startIndex].Length; j++)
                                {
                                    // X comes from the running sample number rather than the block
                                    // position. For example, first timestamp 2.0, frequency 100
                                    // and sample number 50 give X = 2.0 + 50 / 100 = 2.5.
                                    samples[firstNaNIndex].X = (float)(firstSampleTimeStamp + firstNaNIndex / samplingFrequency);
                                    samples[firstNaNIndex].Y = aaaBlockData[iSeries][startIndex][j];
                                    firstNaNIndex++;
                                }
                            }
                            else
                            {
                                break;
                            }
                            startIndex++;
                            if (countEnd <= startIndex) startIndex = 0;
                        }
                        Array.Resize(ref samples, firstNaNIndex);
                        UpdateRenderingDataArray(properties, gdiRelatedProperties, drawGdi, iSeriesCount, iSeries, ddGDI, samples);
                    }
                    else if (aaData[iSeries] != null)
                    {
                        // Only half of RenderCount rows are read, using column 0 as X and column 1
                        // as Y. A RenderCount of 200 reads rows 0 to 99.
                        int cnt = properties.RenderCount[iSeries] / 2;

                        ElvaRo.WPF.Charting.PointDouble2D[] samples = new ElvaRo.WPF.Charting.PointDouble2D[cnt];
                        for (int i = 0; i < cnt; i++)
                        {
                            samples[i].X = aaData[iSeries][i, 0];
                            samples[i].Y = aaData[iSeries][i, 1];
                        }

                        UpdateRenderingDataArray(properties, gdiRelatedProperties, drawGdi, iSeriesCount, iSeries, ddGDI, samples);
                    } else if (aaaBlockDataDouble[iSeries] != null)
                    {
                        // Each block here is a two-column double array, so both X and Y come
                        // straight from the data, with no timestamp or frequency involved. Blocks
                        // wrap and stop on null the same way as the float path.
                        ElvaRo.WPF.Charting.PointDouble2D[] samples = new ElvaRo.WPF.Charting.PointDouble2D[properties.PointCount[iSeries]];
                        int firstNaNIndex = 0;
                        int startIndex = properties.AllStartIndex[iSeries];
                        int countEnd = aaaBlockDataDouble[iSeries].GetLength(0);
                        int count = Tools.CalculateCountBetweenIndexes(startIndex, properties.NewEndIndex[iSeries], countEnd);
                        for (int ii = 0; ii < count; ii++)
                        {
                            if (aaaBlockDataDouble[iSeries][startIndex] != null)
                            {
                                for (int j = 0; j < aaaBlockDataDouble[iSeries][startIndex].GetLength(0); j++)
                                {
                                    samples[firstNaNIndex].X = aaaBlockDataDouble[iSeries][startIndex][j, 0];
                                    samples[firstNaNIndex].Y = aaaBlockDataDouble[iSeries][startIndex][j, 1];
                                    firstNaNIndex++;
                                }
                            }
                            else
                            {
                                break;
                            }
                            startIndex++;
                            if (countEnd <= startIndex) startIndex = 0;
                        }
                        // The array is trimmed to the samples actually read, so a break on a null
                        // block does not leave zero points. The float path above is trimmed the same way.
                        Array.Resize(ref samples, firstNaNIndex);
                        UpdateRenderingDataArray(properties, gdiRelatedProperties, drawGdi, iSeriesCount, iSeries, ddGDI, samples);
                    }
                }
            }
        }

        /// <summary>
        /// Maps float samples to pixel coordinates inside the series' vertical segment using its X
        /// range and axes, and stores the result as this series' line strip in m_aDD.
        /// </summary>
        private void UpdateRenderingDataArray(MultiSeriesCommonProperties properties, GDIMultiseriesProperties gdiRelatedProperties, DrawDataMultiSeriesGdi ddGdi, int iSeriesCount, int iSeries, DrawDataGdi ddGDIFloat, ElvaRo.WPF.Charting.PointFloat[] aPointsSrc)
        {
            float fTop = gdiRelatedProperties.SegmentTop[iSeries];
            float fHeight = gdiRelatedProperties.SegmentHeight[iSeries];

            // Draw line to view
            PointFloat[] samples = m_chart.m_viewXY.ValuesToCoordsNonDPI(aPointsSrc,
                fTop,
                fHeight,
                gdiRelatedProperties.XAxisMin[iSeries],
                gdiRelatedProperties.XAxisMax[iSeries],
                gdiRelatedProperties.XAxis[iSeries],
                gdiRelatedProperties.YAxis[iSeries]);

            // Set colors
            ColorRD[] polyColors = new ColorRD[samples.Length];
            for (int i = 0; i < iSeriesCount && i < samples.Length; i++)
                polyColors[i] = properties.Color[iSeries];

            // With ClampToSegment, Y values are pinned between the segment top and top + height.
            // With fTop 100 and fHeight 50, a Y of 90 becomes 100 and a Y of 170 becomes 150.
            if (gdiRelatedProperties.LimitStyle[iSeries] == LimitYToSegment.ClampToSegment)
            {
                float fBottom = fTop + fHeight;
                for (int i = 0; i < samples.Length; i++)
                {
                    if (samples[i].Y < fTop) samples[i].Y = fTop;
                    else if (fBottom < samples[i].Y) samples[i].Y = fBottom;
                }
            }

            ddGDIFloat.AddPoints(samples);
            // The pen takes the series color as an ARGB value and the series line width, and uses
            // round joins at the vertices of the strip.
            ddGDIFloat.m_pen = new Pen(System.Drawing.Color.FromArgb(properties.Color[iSeries].Color), properties.LineWidth[iSeries]);
            ddGDIFloat.m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
            ddGdi.m_aDD[iSeries] = ddGDIFloat;
        }
        /// <summary>
        /// Does the same work as the float overload, but for double samples. The coordinate array
        /// is allocated with the source length and passed by ref, so the conversion call can fill
        /// it or replace it.
        /// </summary>
        private void UpdateRenderingDataArray(MultiSeriesCommonProperties properties, GDIMultiseriesProperties gdiRelatedProperties, DrawDataMultiSeriesGdi ddGdi, int iSeriesCount, int iSeries, DrawDataGdi ddGDIFloat, ElvaRo.WPF.Charting.PointDouble2D[] aPointsSrc)
        {
            float fTop = gdiRelatedProperties.SegmentTop[iSeries];
            float fHeight = gdiRelatedProperties.SegmentHeight[iSeries];
            PointFloat[] samples = new PointFloat[aPointsSrc.Length];
            m_chart.m_viewXY.rjsih(0, aPointsSrc, fTop, fHeight, gdiRelatedProperties.XAxisMin[iSeries], gdiRelatedProperties.XAxisMax[iSeries], gdiRelatedProperties.XAxis[iSeries], gdiRelatedProperties.YAxis[iSeries], ref samples);

            ColorRD[] polyColors = new ColorRD[samples.Length];
            for (int i = 0; i < iSeriesCount && i < samples.Length; i++)
                polyColors[i] = properties.Color[iSeries];

            // Applies the same segment clamp as the float overload: Y is kept between fTop and
            // fTop + fHeight.
            if (gdiRelatedProperties.LimitStyle[iSeries] == LimitYToSegment.ClampToSegment)
            {
                float fBottom = fTop + fHeight;
                for (int i = 0; i < samples.Length; i++)
                {
                    if (samples[i].Y < fTop) samples[i].Y = fTop;
                    else if (fBottom < samples[i].Y) samples[i].Y = fBottom;
                }
            }

            ddGDIFloat.AddPoints(samples);
            ddGDIFloat.m_pen = new Pen(System.Drawing.Color.FromArgb(properties.Color[iSeries].Color), properties.LineWidth[iSeries]);
            ddGDIFloat.m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
            ddGdi.m_aDD[iSeries] = ddGDIFloat;
        }

        #endregion Update MultiSeries

        #endregion Public methods

        #region CreateSidebandCursor, CreateHarmonicCursor, CreateBasicCursor, CreateTailedCursor, ...
        /// <summary>
        /// Every cursor creator follows the same steps. It sets the brush and pen from color1,
        /// marks the draw data as a line list, gets sector vectors and visibility flags for the
        /// style's width, height and angle, and then offsets the visible vectors from each center
        /// point.
        /// </summary>
        private static void CreateSidebandCursor(PointFloat[] aCenterCoords, MarkerSymbolData pointStyle, DrawDataGdi dd)
        {
            dd.m_brush = new System.Drawing.SolidBrush(pointStyle.m_color1.ToWinFormsColor());
            dd.m_pen = new Pen(pointStyle.m_color1.ToWinFormsColor());
            dd.m_ddType = DrawDataGdi.DDType.LineList;

            Vector2[] aSectorVectorVisible;
            bool[] isVisible;
            RenderingEngineBase.CreateSidebandCursorCommon(
                (float)pointStyle.m_dWidth,
                (float)pointStyle.m_dHeight,
                (float)pointStyle.m_dAngle,
                out aSectorVectorVisible,
                out isVisible);
            PointFloat[] aVertices = GetFastColored2DVertexFor(aCenterCoords, aSectorVectorVisible, isVisible);
            dd.AddPoints(aVertices);
        }

        private static void CreateActiveSidebandCursor(PointFloat[] aCenterCoords, MarkerSymbolData pointStyle, DrawDataGdi dd)
        {
            dd.m_brush = new System.Drawing.SolidBrush(pointStyle.m_color1.ToWinFormsColor());
            dd.m_pen = new Pen(pointStyle.m_color1.ToWinFormsColor());
            dd.m_ddType = DrawDataGdi.DDType.LineList;

            Vector2[] aSectorVector;
            bool[] isVisible;
            RenderingEngineBase.CreateActiveSidebandCursorCommon(
                (float)pointStyle.m_dWidth,
                (float)pointStyle.m_dHeight,
                (float)pointStyle.m_dAngle,
                out aSectorVector,
                out isVisible);
            PointFloat[] aVertices = GetFastColored2DVertexFor(aCenterCoords, aSectorVector, isVisible);
            dd.AddPoints(aVertices);
        }

        /// <summary>
        /// Unlike the other cursor creators this one is an instance method, but it builds its
        /// vertices the same way.
        /// </summary>
        private void CreateHarmonicCursor(PointFloat[] aCenterCoords, MarkerSymbolData pointStyle, DrawDataGdi dd)
        {
            dd.m_brush = new System.Drawing.SolidBrush(pointStyle.m_color1.ToWinFormsColor());
            dd.m_pen = new Pen(pointStyle.m_color1.ToWinFormsColor());
            dd.m_ddType = DrawDataGdi.DDType.LineList;

            Vector2[] aSectorVectorVisible;
            bool[] isVisible;
            RenderingEngineBase.CreateHarmonicCursorCommon((float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle, out aSectorVectorVisible, out isVisible);
            PointFloat[] aVertices = GetFastColored2DVertexFor(aCenterCoords, aSectorVectorVisible, isVisible);
            dd.AddPoints(aVertices.ToArray());
        }

        private static void CreateBasicCursor(PointFloat[] centerPoints, MarkerSymbolData pointStyle, DrawDataGdi dd)
        {
            dd.m_brush = new System.Drawing.SolidBrush(pointStyle.m_color1.ToWinFormsColor());
            dd.m_pen = new Pen(pointStyle.m_color1.ToWinFormsColor());
            dd.m_ddType = DrawDataGdi.DDType.LineList;

            Vector2[] aSectorVectorVisible;
            bool[] isVisible;
            RenderingEngineBase.CreateBasicCursorCommon(
                (float)pointStyle.m_dWidth,
                (float)pointStyle.m_dHeight,
                (float)pointStyle.m_dAngle,
                out aSectorVectorVisible,
                out isVisible);
            PointFloat[] aVertices = GetFastColored2DVertexFor(centerPoints, aSectorVectorVisible, isVisible);
            dd.AddPoints(aVertices);
        }

        private static void CreateTailedCursor(PointFloat[] aCenterCoords, MarkerSymbolData pointStyle, DrawDataGdi dd)
        {
            dd.m_brush = new System.Drawing.SolidBrush(pointStyle.m_color1.ToWinFormsColor());
            dd.m_pen = new Pen(pointStyle.m_color1.ToWinFormsColor());
            dd.m_ddType = DrawDataGdi.DDType.LineList;

            Vector2[] aSectorVectorVisible;
            bool[] isVisible;
            RenderingEngineBase.CreateTailedCursorCommon(
                (float)pointStyle.m_dWidth,
                (float)pointStyle.m_dHeight,
                (float)pointStyle.m_dAngle,
                out aSectorVectorVisible,
                out isVisible);
            PointFloat[] aVertices = GetFastColored2DVertexFor(aCenterCoords, aSectorVectorVisible, isVisible);
            dd.AddPoints(aVertices);
        }

        private static void CreateTailedActiveCursor(PointFloat[] aCenterCoords, MarkerSymbolData pointStyle, DrawDataGdi dd)
        {
            dd.m_brush = new System.Drawing.SolidBrush(pointStyle.m_color1.ToWinFormsColor());
            dd.m_pen = new Pen(pointStyle.m_color1.ToWinFormsColor());
            dd.m_ddType = DrawDataGdi.DDType.LineList;

            Vector2[] aSectorVectorVisible;
            bool[] isVisible;
            RenderingEngineBase.CreateTailedActiveCursorCommon((float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle, out aSectorVectorVisible, out isVisible);
            PointFloat[] aVertices = GetFastColored2DVertexFor(aCenterCoords, aSectorVectorVisible, isVisible);
            dd.AddPoints(aVertices);
        }

        private static void CreateBasicActiveCursor(PointFloat[] aCenterCoords, MarkerSymbolData pointStyle, DrawDataGdi dd)
        {
            dd.m_brush = new System.Drawing.SolidBrush(pointStyle.m_color1.ToWinFormsColor());
            dd.m_pen = new Pen(pointStyle.m_color1.ToWinFormsColor());
            dd.m_ddType = DrawDataGdi.DDType.LineList;

            Vector2[] aSectorVectorVisible;
            bool[] isVisible;
            RenderingEngineBase.CreateBasicActiveCursorCommon(
                (float)pointStyle.m_dWidth,
                (float)pointStyle.m_dHeight,
                (float)pointStyle.m_dAngle,
                out aSectorVectorVisible,
                out isVisible);
            PointFloat[] aVertices = GetFastColored2DVertexFor(aCenterCoords, aSectorVectorVisible, isVisible);
            dd.AddPoints(aVertices);
        }

        #endregion CreateSidebandCursor, CreateHarmonicCursor, CreateBasicCursor, CreateTailedCursor, ...

        #region Private methods

        /// <summary>
        /// For each center point, adds every visible sector vector to that center, keeping sector
        /// order, and then trims the result to the number of vertices written. For example, 2
        /// centers and 4 vectors with visibility [true, false, true, true] give 6 points. isVisible
        /// must be at least as long as aSectorVectors.
        /// </summary>
        private static PointFloat[] GetFastColored2DVertexFor(PointFloat[] centerPoints, Vector2[] aSectorVectors, bool[] isVisible)
        {
            int iPointCount = centerPoints.Length;
            int iSectorCount = aSectorVectors.Length;

            PointFloat[] result = new PointFloat[iPointCount * iSectorCount];

            int j = 0;
            for (int i = 0; i < iPointCount; i++)
            {
                for (int k = 0; k < iSectorCount; k++)
                {
                    if (isVisible[k])
                    {
                        float fX = (centerPoints[i].X + aSectorVectors[k].X);
                        float fY = (centerPoints[i].Y + aSectorVectors[k].Y);

                        result[j].X = fX;
                        result[j].Y = fY;

                        j++;
                    }
                }
            }
            Array.Resize(ref result, j);

            return result;
        }
        #endregion Private methods
    }
}
