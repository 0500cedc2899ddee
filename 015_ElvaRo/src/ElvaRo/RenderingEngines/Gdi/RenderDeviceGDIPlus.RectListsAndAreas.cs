/*
 * Turns chart geometry into GDI+ draw data and measures text for layout. Rectangle lists become
 * pairs of corner points, and the fill between two sets of column values becomes triangles in two
 * lists, one per fill colour. The low and high edges of those columns become polylines, and a
 * check box is built from triangles and drawn at once. Every triangle-based builder goes through
 * MakeTriangleDrawData, which gives a TriangleList with a solid brush and no pen. The two
 * measuring methods share m_graphics and m_graphicsSVG, using the first when it is set, then the
 * second.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.Licensing;
using System.Drawing.Text;
using ElvaRo.Common.InternalExtensions;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using Direction = ElvaRo.RenderingDefinitions.Direction;
using GradientFillPoint = ElvaRo.RenderingDefinitions.GradientFillPoint;

namespace ElvaRo.RenderingEngines.Gdi
{
    internal partial class RenderDeviceGDIPlus : IDisposable
    {
        #region private GDI+ specific routines


        #endregion

        /// <summary>
        /// This sets the colors of the vertices for the point shapes, between each center point colors have been scaled with center point colors, ie. no this should not be used for nonindexed lists
        /// Does not support indexed drawing with static colors
        /// </summary>
        /// <param name="dd"></param>
        /// <param name="centerPointCount"></param>
        /// <param name="aiColor1"></param>
        private void SetColorsWitStaticStride(ref DrawDataGdi dd, int centerPointCount, ArgbColorArray aiColor1)
        {
            // Some shortcuts on colors (scaled points):
            // Stride: the next colors are single handled in it
            int stride = dd.m_points.Count;
            // Block size: one strided color moves "blockSize" points (e.g.: pointsCount=40 stride=10 -> blocksize=4 -> block that size: (0 0 0 0) (1 1 1 1) (2 2 2 2) ...
            int blockSize = centerPointCount;
            // Spreads the colours evenly over the points already in dd: with 40 points and
            // centerPointCount 10, colorMoveStep is 4, so points 0-3 take aiColor1[0], points 4-7
            // take aiColor1[1], and so on. The point count must be at least centerPointCount, or
            // colorMoveStep is 0 and the integer division below throws DivideByZeroException.
            int colorMoveStep = stride / blockSize;
            List<ColorRD> colors = new List<ColorRD>(stride);

            for (int i = 0; i < stride; i++)
                colors.Add(ColorRD.FromArgb(aiColor1[i / colorMoveStep]));
            // The new list replaces any earlier colours, giving exactly one colour per point, in
            // the same order as dd.m_points.
            dd.m_colors = colors;
        }

        #region exported overridables

        /// <summary>
        /// creates DrawData object for drawing rectangle lists. Fills and gradients.
        /// </summary>
        /// <param name="rectangles">Rectangles, where to draw</param>
        /// <param name="color">Rect color</param>
        /// <param name="colorGradient">Gradient color</param>
        /// <param name="gradientDirection">All directions have only one relevant direction parameter: either magnitude or vector. Either way, alh direction values are coded and calculated same on all platforms. WPF may use vector from origo, Java may use two points, Symbian may use a vector, but for all, the value "Direction" in this method means the same, always.</param>
        /// <param name="borderWidth">Border of the rectangles</param>
        /// <param name="borderColor">Border color</param>
        /// <returns>System dependent drawing commands</returns>
        internal DrawDataGdi MakeRectListDrawData(RectangleRD[] rectangles, ColorRD color, ColorRD colorGradient, Direction gradientDirection, float borderWidth, ColorRD borderColor)
        {
            // Each rectangle is stored as just two points, top-left then bottom-right, so the
            // point list holds two entries per rectangle in input order. The fill uses one solid
            // brush made from color.
            DrawDataGdi dd = new DrawDataGdi(DrawDataGdi.DDType.RectList);
            dd.m_brush = new SolidBrush(color.ToWinFormsColor());

            int count = rectangles.Length;
            for (int i = 0; i < count; i++)
            {
                RectangleRD rd = rectangles[i];
                PointFloat[] aPoints = new PointFloat[] {
                    new PointFloat(rd.Left, rd.Top),
                    new PointFloat(rd.Right, rd.Bottom),
                
                };
                dd.AddPoints(aPoints);
            }
            return dd;
        }
        /// <summary>
        /// Special method for creating stencil mask and area fill together.
        /// </summary>
        internal List<DrawDataGdi> MakeHighLowAreaStencilDrawData(DrawColumnForArea[] aCoords, float deceedCoordinate, float exceedCoordinate, bool xAxisReversed, bool makeStencil, ColorRD fillColor, ColorRD reverseFillColor, out List<DrawDataGdi> reversedDrawData)
        {

            // The out list is created first, so callers get a non-null reversedDrawData even when
            // the method returns null for an empty aCoords.
            reversedDrawData = new List<DrawDataGdi>();

            if (aCoords.Length < 1)
                return null;

            // One segment is built for each neighbouring pair of columns, and a segment adds at
            // most two triangles to either list, so (n-1)*2 is the most either list can hold. With
            // a single column the loop never runs and both lists stay empty.
            List<DrawDataGdi> fillTriangles = new List<DrawDataGdi>((aCoords.Length - 1) * 2);
            List<DrawDataGdi> reverseFillTriangles = new List<DrawDataGdi>((aCoords.Length - 1) * 2);
            //min and max for each section: the mesh is made with triangles, two min&max points and two rect x-cordinates
            PointFloat[] triangle1 = new PointFloat[6];
            PointFloat[] triangle2 = new PointFloat[3];
            PointFloat inter;
            PointFloat ip1, ip2, ip3, ip4;
            int aCoordsLen = aCoords.Length - 1;

            // In stencil mode both lists are drawn white, whatever colours the caller passed, so
            // either one can serve as a mask.
            if (makeStencil)
                fillColor = reverseFillColor = ColorRD.White;
            for (int idx = 0; idx < aCoordsLen; idx++)
            {
                // The prevLow/nextLow locals read the fHigh fields and the prevHigh/nextHigh
                // locals read the fLow fields; every test and bound below uses these swapped
                // names.
                float prevLowMinY = aCoords[idx + 0].fHighMinY;
                float prevLowMaxY = aCoords[idx + 0].fHighMaxY;
                float prevHighMinY = aCoords[idx + 0].fLowMinY;
                float prevHighMaxY = aCoords[idx + 0].fLowMaxY;
                float nextLowMinY = aCoords[idx + 1].fHighMinY;
                float nextLowMaxY = aCoords[idx + 1].fHighMaxY;
                float nextHighMinY = aCoords[idx + 1].fLowMinY;
                float nextHighMaxY = aCoords[idx + 1].fLowMaxY;

                // On a reversed axis the two columns trade values, so the left edge of the segment
                // (prev) comes from idx+1 and the right edge (next) from idx.
                if (xAxisReversed)
                {
                    float temp = prevLowMinY;
                    prevLowMinY = nextLowMinY;
                    nextLowMinY = temp;
                    temp = prevLowMaxY;
                    prevLowMaxY = nextLowMaxY;
                    nextLowMaxY = temp;
                    temp = prevHighMinY;
                    prevHighMinY = nextHighMinY;
                    nextHighMinY = temp;
                    temp = prevHighMaxY;
                    prevHighMaxY = nextHighMaxY;
                    nextHighMaxY = temp;
                }

                //low=high area and high=low area

                //min and max for each section: NOTE, the mesh is made with triangles, two min&max points and two rect x-cordinates
                //these are the edges of the quad box. The diamond shape is done by cutting too tall rects to half, with lines
                float min, prevHigh, nextHigh, max;
                // min and prevHigh become the smallest and largest of the four left-column values,
                // and nextHigh and max the smallest and largest of the four right-column values.
                // For example, left values 5, 8, 3 and 7 give min 3 and prevHigh 8. These four Y
                // values are the corners of the quad for the segment.
                min = prevHighMinY;
                prevHigh = prevHighMaxY;
                nextHigh = nextLowMinY;
                max = nextLowMaxY;

                if (prevHigh < min)
                    min = prevHigh;
                if (prevLowMinY < min)
                    min = prevLowMinY;
                if (prevLowMaxY < min)
                    min = prevLowMaxY;

                if (prevHigh < prevHighMinY)
                    prevHigh = prevHighMinY;
                if (prevHigh < prevLowMinY)
                    prevHigh = prevLowMinY;
                if (prevHigh < prevLowMaxY)
                    prevHigh = prevLowMaxY;

                if (nextHighMaxY < nextHigh)
                    nextHigh = nextHighMaxY;
                if (nextHighMinY < nextHigh)
                    nextHigh = nextHighMinY;
                if (nextLowMaxY < nextHigh)
                    nextHigh = nextLowMaxY;

                if (max < nextHighMaxY)
                    max = nextHighMaxY;
                if (max < nextHighMinY)
                    max = nextHighMinY;
                if (max < nextLowMinY)
                    max = nextLowMinY;


                // The X positions come from iX as given; only the reversed case changes them
                // below.
                float xLeft = aCoords[idx].iX;
                float xRight = aCoords[idx + 1].iX;
                // The two X values are swapped and each widened by half a pixel: iX 20 at idx and
                // 10 at idx+1 give xLeft 9.5 and xRight 20.5.
                if (xAxisReversed)
                {
                    float temp = xLeft;
                    xLeft = xRight - 0.5f;
                    xRight = temp + 0.5f;
                }
                // Two columns at the same X would give zero-width triangles, so the right edge is
                // pushed 0.5 further out.
                if (xRight == xLeft)
                    xRight += 0.5f;

                // Only the four MinY values used in the branch tests are cut to whole pixels, so
                // sub-pixel differences do not change the case chosen. min, prevHigh, nextHigh and
                // max were computed before this and keep their fractions.
                prevLowMinY = (int)prevLowMinY;
                prevHighMinY = (int)prevHighMinY;
                nextHighMinY = (int)nextHighMinY;
                nextLowMinY = (int)nextLowMinY;

                if (prevLowMinY <= prevHighMinY && nextLowMinY <= nextHighMinY)
                {
                    //normal: prev=bottom, next=top

                    triangle1[0] = new PointFloat(xLeft, min);
                    // The quad is split along its diagonal into (left min, left prevHigh, right
                    // max) and (left min, right max, right nextHigh). The whole quad goes into one
                    // list.
                    triangle1[1] = new PointFloat(xLeft, prevHigh);
                    triangle1[2] = new PointFloat(xRight, max);
                    triangle1[3] = new PointFloat(xLeft, min);
                    triangle1[4] = new PointFloat(xRight, max);
                    triangle1[5] = new PointFloat(xRight, nextHigh);

                    fillTriangles.Add(MakeTriangleDrawData(triangle1, fillColor, false));
                }
                else if (prevHighMinY < prevLowMinY && nextHighMinY < nextLowMinY)
                {
                    //normal: prev=top, next=bottom
                    triangle1[0] = new PointFloat(xLeft, min);
                    // Same two-triangle quad as the first case, but into the reverse list with
                    // reverseFillColor.
                    triangle1[1] = new PointFloat(xLeft, prevHigh);
                    triangle1[2] = new PointFloat(xRight, max);
                    triangle1[3] = new PointFloat(xLeft, min);
                    triangle1[4] = new PointFloat(xRight, max);
                    triangle1[5] = new PointFloat(xRight, nextHigh);

                    reverseFillTriangles.Add(MakeTriangleDrawData(triangle1, reverseFillColor, false));
                }
                else if (prevLowMinY < prevHighMinY && nextHighMinY < nextLowMinY)
                {
                    //mixed
                    ip1 = new PointFloat(xLeft, min);
                    // Here the order of the two values changes between the columns, so the quad is
                    // cut where the line from (xLeft,min) to (xRight,max) meets the line from
                    // (xLeft,prevHigh) to (xRight,nextHigh). The left part goes to fill and the
                    // right part to reverse.
                    ip2 = new PointFloat(xLeft, prevHigh);
                    ip3 = new PointFloat(xRight, nextHigh);
                    ip4 = new PointFloat(xRight, max);
                    bool cuts = MathRoutines.LineIntersection(ip1, ip4, ip2, ip3, out inter);
                    if (!cuts)
                    {
                        // When LineIntersection returns false, the cut point falls back to xLeft
                        // at the mean of the four corner Ys. For example, 0, 10, 20 and 30 give
                        // 15.
                        float yinter = (min + prevHigh + nextHigh + max) / 4;
                        inter = new PointFloat(xLeft, yinter);
                    }


                    triangle2[0] = ip1;
                    triangle2[1] = ip2;
                    triangle2[2] = inter;
                    fillTriangles.Add(MakeTriangleDrawData(triangle2, fillColor, false));
                    triangle2[0] = inter;
                    triangle2[1] = ip4;
                    triangle2[2] = ip3;
                    reverseFillTriangles.Add(MakeTriangleDrawData(triangle2, reverseFillColor, false));
                }
                else if (prevLowMinY == prevHighMinY)
                {
                    //reversed or then not
                    ip1.X = xLeft;
                    // The values tie at the left column, so only the right-edge triangle (left
                    // min, right max, right nextHigh) is made. The right column's order decides
                    // which list it goes to.
                    ip1.Y = min;
                    ip3.X = xRight;
                    ip3.Y = nextHigh;
                    ip4.X = xRight;
                    ip4.Y = max;
                    triangle2[0] = ip1;
                    triangle2[1] = ip4;
                    triangle2[2] = ip3;
                    if (nextHighMinY < nextLowMinY)
                    {
                        reverseFillTriangles.Add(MakeTriangleDrawData(triangle2, reverseFillColor, false));
                    }
                    else
                    {
                        fillTriangles.Add(MakeTriangleDrawData(triangle2, fillColor, false));
                    }
                }
                else if (nextHighMinY == nextLowMinY)
                {
                    //reversed or then not
                    ip1.X = xLeft;
                    // The values tie at the right column, so only the left-edge triangle (left
                    // min, left prevHigh, right nextHigh) is made. The left column's order picks
                    // the list.
                    ip1.Y = min;
                    ip2.X = xLeft;
                    ip2.Y = prevHigh;
                    ip3.X = xRight;
                    ip3.Y = nextHigh;
                    triangle2[0] = ip1;
                    triangle2[1] = ip2;
                    triangle2[2] = ip3;
                    if (prevLowMinY < prevHighMinY)
                    {
                        fillTriangles.Add(MakeTriangleDrawData(triangle2, fillColor, false));
                    }
                    else
                    {
                        reverseFillTriangles.Add(MakeTriangleDrawData(triangle2, reverseFillColor, false));
                    }
                }
                //tall fill on both sides and the change in v-shaped
                else
                {
                    // The remaining case is the crossing opposite to the mixed case above:
                    // prevHighMinY < prevLowMinY at the left and nextLowMinY < nextHighMinY at the
                    // right. The same two lines are intersected, but the left part goes to reverse
                    // and the right part to fill.
                    ip1 = new PointFloat(xLeft, min);
                    ip2 = new PointFloat(xLeft, prevHigh);
                    ip3 = new PointFloat(xRight, nextHigh);
                    ip4 = new PointFloat(xRight, max);
                    bool parallel = MathRoutines.LineIntersection(ip1, ip4, ip2, ip3, out inter);
                    if (parallel)
                    {
                        triangle2[0] = ip1;
                        triangle2[1] = ip2;
                        triangle2[2] = inter;
                        reverseFillTriangles.Add(MakeTriangleDrawData(triangle2, reverseFillColor, false));
                        triangle2[0] = inter;
                        triangle2[1] = ip4;
                        triangle2[2] = ip3;
                        fillTriangles.Add(MakeTriangleDrawData(triangle2, fillColor, false));
                    }
                    else
                    {
                        // When the call returns false, a single triangle over the left edge is
                        // added to the reverse list, and the right side gets no triangle.
                        triangle2[0] = ip1;
                        triangle2[1] = ip2;
                        triangle2[2] = ip3;
                        reverseFillTriangles.Add(MakeTriangleDrawData(triangle2, reverseFillColor, false));
                    }
                }
            }

            // The reverse triangles are handed out through reversedDrawData; when there are none,
            // the out list stays empty rather than null.
            if (0 < reverseFillTriangles.Count)
                reversedDrawData = reverseFillTriangles;
            else
                reversedDrawData.Clear();

            return fillTriangles;
        }

        /// <summary>
        /// Just build the PointF array for triangle drawing. Fixed to the side we support: clockwise (is this true angle?) drawing for main coordinate system.
        /// </summary>
        /// <param name="dd"></param>
        /// <param name="pf">Triangle corners, three</param>
        /// <param name="color">Triangle color</param>
        /// <param name="clockwise"></param>
        internal void MakeTriangleDrawData(ref DrawData dd, PointFloat[] pf, ColorRD color, bool clockwise)
        {

            // Wraps the given points in a TriangleList with a solid brush and no pen. The points
            // are taken three at a time as triangles, so DrawCheckBox's 24 points make 8
            // triangles.
            DrawDataGdi rd = new DrawDataGdi(DrawDataGdi.DDType.TriangleList);
            rd.m_brush = new SolidBrush(color.ToWinFormsColor());
            rd.m_pen = null;
            rd.AddPoints(pf);
            dd = rd;

        }
        /// <summary>
        /// Convenience overload for the ref version above. The cast always succeeds, because that
        /// version always assigns a DrawDataGdi.
        /// </summary>
        internal DrawDataGdi MakeTriangleDrawData(PointFloat[] pf, ColorRD color, bool clockwise)
        {
            DrawData dd = null;
            this.MakeTriangleDrawData(ref dd, pf, color, clockwise);
            return dd as DrawDataGdi;
        }

        internal List<DrawDataGdi> MakeLineDrawData(DrawColumnForArea[] aCoords, bool drawMin, bool drawMax, LineStyle lineStyleLow, LineStyle lineStyleHigh)
        {
            // Returns null when neither edge is asked for, or when no requested edge has a
            // non-null style with positive width. Otherwise the result always has two entries:
            // index 0 for the low edge and index 1 for the high edge, with null standing in for an
            // edge that is skipped.
            if (!drawMin && !drawMax)
                return null;

            // A column adds at most four points to a line (first, min, max, last), which matches
            // this capacity.
            int count = aCoords.Length * 2;
            List<PointFloat> lineDataLow = null;
            List<PointFloat> lineDataHigh = null;
            if (drawMin && (lineStyleLow != null) && 0 < lineStyleLow.m_dWidth)
                lineDataLow = new List<PointFloat>(count * 2);
            if (drawMax && (lineStyleHigh != null) && 0 < lineStyleHigh.m_dWidth)
                lineDataHigh = new List<PointFloat>(count * 2);

            if (lineDataLow == null && lineDataHigh == null)
                return null;
            for (int i = 0; i < aCoords.Length; i++)
            {
                float x = aCoords[i].iX;
                if (lineDataLow != null)
                {
                    lineDataLow.Add(new PointFloat(x, aCoords[i].fFirstLowY));
                    // Each column becomes a vertical run at its X. It starts at the first Y,
                    // visits min and max only when they are at least 2 apart, and ends at the last
                    // Y if that differs from the first. For example, first 10, min 8, max 15 and
                    // last 12 give (x,10), (x,8), (x,15), (x,12).
                    if (2 <= aCoords[i].fLowMaxY - aCoords[i].fLowMinY)
                    {
                        lineDataLow.Add(new PointFloat(x, aCoords[i].fLowMinY));
                        lineDataLow.Add(new PointFloat(x, aCoords[i].fLowMaxY));
                    }
                    if (!(aCoords[i].fLastLowY == aCoords[i].fFirstLowY))
                        lineDataLow.Add(new PointFloat(x, aCoords[i].fLastLowY));
                }
                if (lineDataHigh != null)
                {
                    lineDataHigh.Add(new PointFloat(x, aCoords[i].fFirstHighY));
                    if (2 <= aCoords[i].fHighMaxY - aCoords[i].fHighMinY)
                    {
                        lineDataHigh.Add(new PointFloat(x, aCoords[i].fHighMinY));
                        // The high line's maximum is drawn one unit further down than fHighMaxY,
                        // while the low line uses fLowMaxY as it is.
                        lineDataHigh.Add(new PointFloat(x, aCoords[i].fHighMaxY + 1));
                    }
                    if (!(aCoords[i].fLastHighY == aCoords[i].fFirstHighY))
                        lineDataHigh.Add(new PointFloat(x, aCoords[i].fLastHighY));
                }
            }
            List<DrawDataGdi> dd = new List<DrawDataGdi>();
            if (lineDataLow != null)
                dd.Add(MakeLineDrawData(lineDataLow.ToArray(), false, lineStyleLow, true));
            else
                dd.Add(null);
            if (lineDataHigh != null)
                dd.Add(MakeLineDrawData(lineDataHigh.ToArray(), false, lineStyleHigh, true));
            else
                dd.Add(null);

            return dd;
        }

        /// <summary>
        /// Draws checkbox with checkmark. Called from CheckBoxControl, so does not really matter how eventually called...
        /// </summary>
        internal void DrawCheckBox(int x, int y, int size, int borderWidth, bool isChecked, ColorRD colorCheckBox, ColorRD colorCheckMark)
        {
            // The frame is four bands of two triangles each, 24 points in all, and the mark is
            // four triangles, 12 points. Both are drawn at once through DrawWithDrawData, and the
            // inside of the box is left unpainted.
            int aPointsCountBox = 6 * 4;
            int aPointsCountCheckMark = 12;

            float xf = x;
            float yf = y;
            float sizef = size;
            float borderWidthf = borderWidth;

            PointFloat[] aPoints = new PointFloat[aPointsCountBox];
            int i = 0;

            int cb = colorCheckBox.ToArgb();
            int cm = colorCheckMark.ToArgb();

            // top edge
            aPoints[i].X = xf; aPoints[i++].Y = yf;
            // The top and bottom bands span the full width, borderWidth tall. With size 16 and
            // border 2 they cover y..y+2 and y+14..y+16.
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf; aPoints[i++].Y = yf;
            // bottom edge
            aPoints[i].X = xf; aPoints[i++].Y = yf + sizef - borderWidthf;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + sizef;
            aPoints[i].X = xf; aPoints[i++].Y = yf + sizef;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + sizef - borderWidthf;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + sizef;
            aPoints[i].X = xf; aPoints[i++].Y = yf + sizef - borderWidthf;
            // left edge
            aPoints[i].X = xf; aPoints[i++].Y = yf + borderWidthf;
            // The left and right bands are borderWidth wide and fill only between the top and
            // bottom bands, from y+borderWidth to y+size-borderWidth, so the corners are not
            // painted twice.
            aPoints[i].X = xf + borderWidthf; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf; aPoints[i++].Y = yf + sizef - borderWidthf;
            aPoints[i].X = xf + borderWidthf; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf + borderWidthf; aPoints[i++].Y = yf + sizef - borderWidthf;
            aPoints[i].X = xf; aPoints[i++].Y = yf + sizef - borderWidthf;
            // right edge
            aPoints[i].X = xf + sizef - borderWidthf; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf + sizef - borderWidthf; aPoints[i++].Y = yf + sizef - borderWidthf;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + borderWidthf;
            aPoints[i].X = xf + sizef; aPoints[i++].Y = yf + sizef - borderWidthf;
            aPoints[i].X = xf + sizef - borderWidthf; aPoints[i++].Y = yf + sizef - borderWidthf;

            DrawWithDrawData(MakeTriangleDrawData(aPoints, colorCheckBox, true), true);

            if (isChecked)
            {
                aPoints = new PointFloat[aPointsCountCheckMark];
                i = 0;
                // The first two triangles form the short left stroke of the mark. All corners are
                // fractions of size measured from (x,y), so the mark scales with the box.
                aPoints[i].X = xf + sizef * 0.15f; aPoints[i++].Y = yf + sizef * 0.25f;
                aPoints[i].X = xf + sizef * 0.45f; aPoints[i++].Y = yf + sizef * 0.55f;
                aPoints[i].X = xf + sizef * 0.45f; aPoints[i++].Y = yf + sizef * 0.85f;
                aPoints[i].X = xf + sizef * 0.15f; aPoints[i++].Y = yf + sizef * 0.25f;
                aPoints[i].X = xf + sizef * 0.45f; aPoints[i++].Y = yf + sizef * 0.85f;
                aPoints[i].X = xf + sizef * 0.15f; aPoints[i++].Y = yf + sizef * 0.55f;
                aPoints[i].X = xf + sizef * 0.45f; aPoints[i++].Y = yf + sizef * 0.55f;
                // The last two triangles form the long stroke, rising from the bottom of the short
                // stroke at (0.45,0.85) to the upper right at (0.85,0.1).
                aPoints[i].X = xf + sizef * 0.85f; aPoints[i++].Y = yf + sizef * 0.1f;
                aPoints[i].X = xf + sizef * 0.45f; aPoints[i++].Y = yf + sizef * 0.85f;
                aPoints[i].X = xf + sizef * 0.45f; aPoints[i++].Y = yf + sizef * 0.85f;
                aPoints[i].X = xf + sizef * 0.85f; aPoints[i++].Y = yf + sizef * 0.1f;
                aPoints[i].X = xf + sizef * 0.85f; aPoints[i++].Y = yf + sizef * 0.4f;

                DrawWithDrawData(MakeTriangleDrawData(aPoints, colorCheckMark, true), true);
            }

        }

        /// <summary>
        /// Despite its name, this returns both the width and the height of str, in a rectangle at
        /// the origin. If neither graphics object is set, it returns a default RectangleRD.
        /// </summary>
        internal RectangleRD MeasureStringHeight(string str, SharedFont font)
        {
            // The GDI+ font built from the SharedFont is disposed when measuring is done, on every
            // return path.
            using (Font gdif = font.ToSystemDrawingFont())
            {
                if (m_graphics != null){
                    System.Drawing.SizeF size2 = m_graphics.MeasureString(str, gdif);
                    return new RectangleRD(0, 0, size2.Width, size2.Height);
                }
                if (m_graphicsSVG != null)
                {
                    System.Drawing.SizeF size3 = m_graphicsSVG.MeasureString(str, gdif, new System.Drawing.PointF(0, 0), null);
                    return new RectangleRD(0, 0, size3.Width, size3.Height);
                }
                return new RectangleRD();
            }
        }

        /// <summary>
        /// Returns an empty RectangleRD for a null or empty string, and throws when neither
        /// graphics object is set. The font is first passed through ToRDSharedFont before being
        /// turned into a GDI+ font.
        /// </summary>
        internal RectangleRD MeasureString(string str, SharedFont font)
        {
            RectangleRD rr = new RectangleRD();
            if (str == null || str.Length <= 0)
                return rr;
            SharedFont scaledFont = font.ToRDSharedFont();
            using (Font sf = scaledFont.ToSystemDrawingFont())
            using (StringFormat fs = (StringFormat)StringFormat.GenericTypographic.Clone())
            {
                // The copy of the typographic format is set up so that the range measurement
                // neither trims nor clips the text.
                fs.Trimming = StringTrimming.None;
                fs.FormatFlags = StringFormatFlags.NoClip;

                //search for string lines
                int stringLines = 1;

                // Counts the newlines to get the line count: "a\nb\nc" finds '\n' at 1 and 3,
                // giving 3 lines.
                for (int i = str.IndexOf('\n'); 0 < i; i = str.IndexOf('\n', i + 1))
                {
                    stringLines++;
                }
                if (m_graphics != null)
                {
                    GraphicsUnit pageUnit = m_graphics.PageUnit;
                    // The page unit is switched to pixels just for these measurements and restored
                    // afterwards, so other drawing on m_graphics keeps its unit.
                    m_graphics.PageUnit = GraphicsUnit.Pixel;

                    float width = m_graphics.MeasureString(str, sf).Width;
                    CharacterRange c = new CharacterRange(0, str.Length);
                    fs.SetMeasurableCharacterRanges(new CharacterRange[] { c });
                    // The width comes from MeasureString, while the height comes from the bounds
                    // of one character range that covers the whole string, laid out in
                    // m_measureStringRectangle.
                    Region[] regArray = m_graphics.MeasureCharacterRanges(str, sf, m_measureStringRectangle, fs);
                    RectangleF bounds = regArray[0].GetBounds(m_graphics);
                    rr = new RectangleRD(0f, 0f, width, bounds.Height);
                    if (stringLines == 1)
                    {
                        // For one line, the measured height is replaced by one built from font
                        // metrics, each part cut to an integer and then padded by 2. For example,
                        // size 12, em height 2048, cell ascent 1854 and cell descent 434 give 10+2
                        // and 2+2, so the height is 16.
                        int emHeight = sf.FontFamily.GetEmHeight(sf.Style);
                        float size = sf.Size;
                        int cellAscent = sf.FontFamily.GetCellAscent(sf.Style);
                        int cellDescent = sf.FontFamily.GetCellDescent(sf.Style);
                        int lineAscent = ((int)((size * cellAscent) / ((float)emHeight))) + 2;
                        int lineDescent = ((int)((size * cellDescent) / ((float)emHeight))) + 2;
                        rr = new RectangleRD(0, 0, rr.Width, lineAscent + lineDescent);
                    }
                    else
                    {
                        // For several lines, the measured range height is kept but reduced by 4.
                        rr.Height -= 4;
                    }
                    m_graphics.PageUnit = pageUnit;
                }
                else if (m_graphicsSVG != null)
                {
                    // The SVG path uses the same metric formula but without the +2 padding, and
                    // multiplies it by the line count for multi-line text.
                    int emHeight = sf.FontFamily.GetEmHeight(sf.Style);
                    float size = sf.Size;
                    int cellAscent = sf.FontFamily.GetCellAscent(sf.Style);
                    int cellDescent = sf.FontFamily.GetCellDescent(sf.Style);
                    int lineAscent = (int)((size * cellAscent) / ((float)emHeight));
                    int lineDescent = (int)((size * cellDescent) / ((float)emHeight));

                    var bounds = m_graphicsSVG.MeasureString(str, sf, new System.Drawing.PointF(0, 0), null);
                    if (stringLines == 1)
                    {
                        rr = new RectangleRD(0, 0, bounds.Width, lineAscent + lineDescent);
                    }
                    else
                    {
                        rr = new RectangleRD(0, 0, bounds.Width, stringLines * (lineAscent + lineDescent));
                    }
                    // Both dimensions from the SVG path are scaled by 0.75, so a 100 x 20
                    // measurement is returned as 75 x 15.
                    rr.Width *= 0.75f;
                    rr.Height *= 0.75f;
                }
                else
                {
                    throw new Exception("GDI::MeasureStringAsSizeF() failed: no graphics device");
                }
            }
            return rr;

        }

        #endregion //exported overridable
    }
}
