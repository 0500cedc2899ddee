/*
 * Part of the Direct3D 9 rendering engine that turns chart geometry into vertex draw data and
 * handles device-level chores. MakeHighLowAreaStencilDrawData splits the band between a high and a
 * low series into triangles and sorts them into two separately colored draw-data sets.
 * MakeLineAndArrowTips builds a line with optional begin and end tips, moving a line endpoint
 * where an arrow triangle is placed. The remaining members recolor existing 2D or 3D vertex data
 * in place and pick and register the current render target, which the save-preparation calls
 * switch. They also probe Direct3D for hardware support, clear the stencil buffer, set up a
 * pixel-space projection and dispose draw data of several kinds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using Color = System.Drawing.Color;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;
using DeviceType = SharpDX.Direct3D9.DeviceType;


namespace ElvaRo.RenderingEngine9
{
    partial class RenderingEngine9 : RenderingEngineBase
    {
        #region MakeHighLowAreaStencilDrawData

        /// <summary>
        /// Fills the area between a high and a low series one column pair at a time. Each triangle
        /// goes to dd (fill color) or reversedDrawData (reverse fill color), depending on which
        /// series has the smaller truncated minimum Y at each end of the segment. Both ref outputs
        /// are disposed and replaced. With makeStencil set, both integer colors become white.
        /// </summary>
        public override void MakeHighLowAreaStencilDrawData(ref DrawData dd, DrawColumnForArea[] aCoords, float deceedCoordinate, float exceedCoordinate, bool xAxisReversed, bool makeStencil, ColorRD fillColor, ColorRD reverseFillColor, ref DrawData reversedDrawData)
        {
            // The reversed output is reset first, so it is a new empty object even when the method
            // returns early below.
            DrawData.Dispose(reversedDrawData);
            reversedDrawData = new DrawDataDirectX(this);

            // Returning here also keeps the list capacities below from being computed as (0-1)*2 =
            // -2, which the List<T> constructor rejects with an exception.
            if (aCoords.Length < 1)
            {
                DrawData.Dispose(dd);
                dd = new DrawDataDirectX(this);
                return;
            }

            // Capacity allows two triangles per segment; n columns give n-1 segments.
            List<DrawData> aNormalXLower = new List<DrawData>((aCoords.Length-1) * 2);
            List<DrawData> aReversedXLower = new List<DrawData>((aCoords.Length-1) * 2);

            // Scratch buffers reused for every segment. The six points describe two triangles
            // forming a quadrilateral; the three points describe one triangle.
            PointFloat[] aTempCornerPoints = new PointFloat[6];
            PointFloat[] aTempFillPoints = new PointFloat[3];
            PointFloat pCrossSection;
            PointFloat pf0, pf1, pf2, pf3;
            
            // Number of segments. Each iteration joins column i to column i+1, so a single column
            // produces no triangles and both outputs are built from empty lists.
            int iLen = aCoords.Length - 1;

            // Colors are converted to ARGB integers once, for the integer overload of
            // MakeTriangleDrawData.
            int iFillColor = fillColor.ToArgb();
            int iReverseFillColor = reverseFillColor.ToArgb();

            if (makeStencil)
            {
                iReverseFillColor = iFillColor = ColorRD.White.ToArgb();
            }

            for (int i = 0; i < iLen; i++)
            {
                // Suffix 1 is the first column of the segment and suffix 2 the second; prefix y1
                // holds the high series and y0 the low series.
                float y1min1 = aCoords[i].fHighMinY;
                float y1max1 = aCoords[i].fHighMaxY;
                float y0min1 = aCoords[i].fLowMinY;
                float y0max1 = aCoords[i].fLowMaxY;

                float y1min2 = aCoords[i + 1].fHighMinY;
                float y1max2 = aCoords[i + 1].fHighMaxY;
                float y0min2 = aCoords[i + 1].fLowMinY;
                float y0max2 = aCoords[i + 1].fLowMaxY;

                // With a reversed X axis the two columns' values are exchanged, so the 1 and 2
                // suffixes follow the swapped X order set up below.
                if (xAxisReversed)
                {
                    float f;

                    f = y1min1;
                    y1min1 = y1min2;
                    y1min2 = f;

                    f = y1max1;
                    y1max1 = y1max2;
                    y1max2 = f;

                    f = y0min1;
                    y0min1 = y0min2;
                    y0min2 = f;

                    f = y0max1;
                    y0max1 = y0max2;
                    y0max2 = f;
                }

                // minY and maxY become the smallest and largest of the four values at the first
                // column, and minY2 and maxY2 the same at the second, so each pair spans its
                // column's full vertical extent. Example: low 40..50 and high 10..20 give minY 10
                // and maxY 50.
                float minY = y0min1;
                float maxY = y0max1;
                float minY2 = y1min2;
                float maxY2 = y1max2;

                if (y0max1 < minY) minY = y0max1;
                if (y1min1 < minY) minY = y1min1;
                if (y1max1 < minY) minY = y1max1;

                if (maxY < y0min1) maxY = y0min1;
                if (maxY < y1min1) maxY = y1min1;
                if (maxY < y1max1) maxY = y1max1;

                if (maxY2 < y0min2) maxY2 = y0min2;
                if (maxY2 < y0max2) maxY2 = y0max2;
                if (maxY2 < y1min2) maxY2 = y1min2;

                if (minY2 > y0min2) minY2 = y0min2;
                if (minY2 > y0max2) minY2 = y0max2;
                if (minY2 > y1max2) minY2 = y1max2;
                

                float x1 = aCoords[i].iX;
                float x2 = aCoords[i + 1].iX;

                // Exchanging x1 and x2 with half-pixel offsets widens the segment by half a pixel
                // on each side. Example: iX values 20 and 10 give x1 = 9.5 and x2 = 20.5.
                if (xAxisReversed)
                {
                    float f;
                    f = x1;
                    x1 = x2 - 0.5f;
                    x2 = f + 0.5f;
                }

                // Columns with the same X would produce zero-width triangles; moving x2 by half a
                // pixel gives them some width.
                if (x2 == x1)
                {
                    x2 += 0.5f;
                }

                // Only the minima used in the comparisons are truncated toward zero, so values
                // within the same whole pixel compare equal (12.3 and 12.9 both become 12). The
                // extents computed above keep their fractions.
                y1min1 = (int)(y1min1);
                y0min1 = (int)(y0min1);
                y0min2 = (int)(y0min2);
                y1min2 = (int)(y1min2);

                // The high minimum is not greater than the low minimum at both ends. The whole
                // column-to-column quadrilateral, split into two triangles, goes to the fill-color
                // output.
                if (y1min1 <= y0min1 && y1min2 <= y0min2)
                {
                    aTempCornerPoints[0].X = x1;
                    aTempCornerPoints[0].Y = minY;

                    aTempCornerPoints[1].X = x1;
                    aTempCornerPoints[1].Y = maxY;

                    aTempCornerPoints[2].X = x2;
                    aTempCornerPoints[2].Y = maxY2;

                    aTempCornerPoints[3].X = x1;
                    aTempCornerPoints[3].Y = minY;

                    aTempCornerPoints[4].X = x2;
                    aTempCornerPoints[4].Y = maxY2;
                    aTempCornerPoints[5].X = x2;
                    aTempCornerPoints[5].Y = minY2;

                    DrawData dataToCombine = null;
                    MakeTriangleDrawData(ref dataToCombine,  aTempCornerPoints, iFillColor, false);
                    aNormalXLower.Add(dataToCombine);
                }
                else if (y0min1 < y1min1 && y0min2 < y1min2)
                {
                    // The low minimum is smaller at both ends: the same quadrilateral goes to the
                    // reverse-color output instead.
                    aTempCornerPoints[0].X = x1;
                    aTempCornerPoints[0].Y = minY;

                    aTempCornerPoints[1].X = x1;
                    aTempCornerPoints[1].Y = maxY;

                    aTempCornerPoints[2].X = x2;
                    aTempCornerPoints[2].Y = maxY2;

                    aTempCornerPoints[3].X = x1;
                    aTempCornerPoints[3].Y = minY;

                    aTempCornerPoints[4].X = x2;
                    aTempCornerPoints[4].Y = maxY2;
                    aTempCornerPoints[5].X = x2;
                    aTempCornerPoints[5].Y = minY2;

                    DrawData dataToCombine = null;
                    MakeTriangleDrawData(ref dataToCombine,  aTempCornerPoints, iReverseFillColor, false);
                    aReversedXLower.Add(dataToCombine);
                }
                else if (y1min1 < y0min1 && y0min2 < y1min2)
                {
                    // The high minimum is smaller at the first column and the low minimum at the
                    // second. The diagonals (x1,minY)-(x2,maxY2) and (x1,maxY)-(x2,minY2) are
                    // intersected. The triangle before the crossing takes the fill color and the
                    // triangle after it takes the reverse color.
                    pf0.X = x1;
                    pf0.Y = minY;

                    pf1.X = x1;
                    pf1.Y = maxY;
                    pf2.X = x2;
                    pf2.Y = minY2;
                    pf3.X = x2;
                    pf3.Y = maxY2;


                    // If the diagonals do not intersect, a point at x1 with the mean of the four
                    // extents is used as the crossing. Example: 10, 50, 30 and 40 give y = 32.5.
                    if (!LineIntersection(pf0, pf3, pf1, pf2, out pCrossSection))
                    {
                        float newy = (minY + maxY + minY2 + maxY2) / 4.0f;
                        pCrossSection = new PointFloat(x1, newy);
                    }

                    aTempFillPoints[0] = pf0;
                    aTempFillPoints[1] = pf1;
                    aTempFillPoints[2] = pCrossSection;


                    DrawData dataToCombine = null;
                    MakeTriangleDrawData(ref dataToCombine,  aTempFillPoints, iFillColor, false);
                    aNormalXLower.Add(dataToCombine);


                    aTempFillPoints[0] = pCrossSection;
                    aTempFillPoints[1] = pf3;
                    aTempFillPoints[2] = pf2;

                    dataToCombine = null;
                    MakeTriangleDrawData(ref dataToCombine,  aTempFillPoints, iReverseFillColor, false);
                    aReversedXLower.Add(dataToCombine);
                }
                else if (y1min1 == y0min1)
                {
                    // The truncated minima are equal at the first column. A single triangle joins
                    // the first column's minY to the second column's full extent, and its color is
                    // chosen by the comparison at the second column.
                    pf0.X = x1;
                    pf0.Y = minY;

                    pf2.X = x2;
                    pf2.Y = minY2;
                    pf3.X = x2;
                    pf3.Y = maxY2;


                    aTempFillPoints[0] = pf0;
                    aTempFillPoints[1] = pf3;
                    aTempFillPoints[2] = pf2;

                    if (y0min2 < y1min2)
                    {
                        DrawData dataToCombine = null;
                        MakeTriangleDrawData(ref dataToCombine,  aTempFillPoints, iReverseFillColor, false);
                        aReversedXLower.Add(dataToCombine);
                    }
                    else
                    {
                        DrawData dataToCombine = null;
                        MakeTriangleDrawData(ref dataToCombine,  aTempFillPoints, iFillColor, false);
                        aNormalXLower.Add(dataToCombine);
                    }

                }
                else if (y0min2 == y1min2)
                {
                    // The truncated minima are equal at the second column. A single triangle spans
                    // the first column's full extent and meets the second column at minY2, colored
                    // by the comparison at the first column.
                    pf0.X = x1;
                    pf0.Y = minY;

                    pf1.X = x1;
                    pf1.Y = maxY;

                    pf2.X = x2;
                    pf2.Y = minY2;

                    aTempFillPoints[0] = pf0;
                    aTempFillPoints[1] = pf1;
                    aTempFillPoints[2] = pf2;

                    if (y1min1 < y0min1)
                    {
                        DrawData dataToCombine = null;
                        MakeTriangleDrawData(ref dataToCombine,  aTempFillPoints, iFillColor, false);
                        aNormalXLower.Add(dataToCombine);
                    }
                    else
                    {


                        DrawData dataToCombine = null;
                        MakeTriangleDrawData(ref dataToCombine,  aTempFillPoints, iReverseFillColor, false);
                        aReversedXLower.Add(dataToCombine);
                    }
                }
                else
                {
                     
                    // Remaining order: the low minimum is smaller at the first column and the high
                    // minimum at the second. The crossing of the same two diagonals splits the
                    // segment into a reverse-colored triangle before it and a fill-colored
                    // triangle after it.
                    pf0.X = x1;
                    pf0.Y = minY;

                    pf1.X = x1;
                    pf1.Y = maxY;

                    pf2.X = x2;
                    pf2.Y = minY2;
                    pf3.X = x2;
                    pf3.Y = maxY2;

                    bool lineIntersecs = LineIntersection(pf0, pf3, pf1, pf2, out pCrossSection);


                    DrawData dataToCombine = null;

                    if (lineIntersecs)
                    {
                        aTempFillPoints[0] = pf0;
                        aTempFillPoints[1] = pf1;
                        aTempFillPoints[2] = pCrossSection;
                        MakeTriangleDrawData(ref dataToCombine,  aTempFillPoints, reverseFillColor, false);
                        aReversedXLower.Add(dataToCombine);


                        aTempFillPoints[0] = pCrossSection;
                        aTempFillPoints[1] = pf3;
                        aTempFillPoints[2] = pf2;
                        dataToCombine = null;
                        MakeTriangleDrawData(ref dataToCombine,  aTempFillPoints, fillColor, false);

                        aNormalXLower.Add(dataToCombine);
                    }
                    else
                    {
                        // Without an intersection, only the triangle at the first column is
                        // produced, in the reverse color.
                        aTempFillPoints[0] = pf0;
                        aTempFillPoints[1] = pf1;
                        aTempFillPoints[2] = pf2;

                        MakeTriangleDrawData(ref dataToCombine,  aTempFillPoints, reverseFillColor, false);
                        aReversedXLower.Add(dataToCombine);
                    }
                }
            }

            // The empty object created at entry is disposed before it is replaced by the combined
            // reverse-color triangles.
            DrawData.Dispose(reversedDrawData);
            reversedDrawData = CombineDrawData(aReversedXLower, false, true);

            // dd is disposed only now, after all triangles exist, and is replaced by the combined
            // fill-color triangles.
            DrawData.Dispose(dd);
            dd = CombineDrawData(aNormalXLower, false, true);
        }
        
        #endregion

        #region MakeLineAndArrowTips

        /// <summary>
        /// Builds the line and its two tips as separate draw data. Arrow and Caliper tips are
        /// triangles whose point lies on the endpoint. Circle and Square tips are shapes sized from
        /// three line widths, drawn at the endpoint. A tip ref is assigned only for these four
        /// styles, and for Arrow and Caliper only when SolvePointBetweenPoints succeeds; otherwise
        /// it keeps its incoming value.
        /// </summary>
        public override void MakeLineAndArrowTips(PointFloat[] coords, float width, LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering lineJointMitering, int lineColor, ArrowStyle beginArrowTip, ArrowStyle endArrowTip, float endArrowAspectRatio, ref DrawData ddLineDrawData, ref DrawData ddBeginArrowTip, ref DrawData ddEndArrowTip)
        {
            // do line and arrow tips separately

            if (coords == null || coords.Length < 2)
            {
                // With fewer than two points there is no direction for the tips, and none of the
                // three ref outputs is touched.
                return;
            }

            int iLen = coords.Length;

            // The line keeps the original endpoints unless a successful arrow computation replaces
            // them.
            PointFloat pNew0 = coords[0];
            PointFloat pNew1 = coords[iLen - 1];
            int arrowsColor;
            arrowsColor = lineColor;

            #region Begin Arrow tip

            if (beginArrowTip == ArrowStyle.Arrow || beginArrowTip == ArrowStyle.Caliper)
            {
                // The arrow side length is three line widths, and arrowWidth is the height of an
                // equilateral triangle with that side, L·√3/2. Example: width 2 gives L = 6 and
                // arrowWidth = √27 ≈ 5.196.
                float arrowLen = width * 3;
                float arrowWidth = (float)Math.Sqrt((arrowLen * arrowLen) - ((arrowLen / 2f) * (arrowLen / 2f)));

                PointFloat pTemp;
                // When a point is found, it replaces the line's first point and the triangle is
                // built. When none is found, no begin tip is created and the line keeps its start.
                if (SolvePointBetweenPoints(coords[0], coords[1], arrowWidth, out pTemp))
                {
                    pNew0 = pTemp; //new 2D point

                    FastColored2DVertexDirectX[] aNewCoords = new FastColored2DVertexDirectX[3];

                    aNewCoords[0].X = coords[0].X;
                    aNewCoords[0].Y = coords[0].Y;
                    aNewCoords[0].Color = arrowsColor;

                    // Angle from the first point toward the second, used to orient the triangle
                    // along the line.
                    float angleOfArrow = CalcAngleOfLineVectorFloat(coords[0].X, coords[0].Y, coords[1].X, coords[1].Y);


                    // Rotating by the angle less cfPI_Per2 and then translating to coords[0]
                    // carries the local triangle, which opens along +Y from the origin, onto the
                    // line at its start.
                    Matrix matrix = Matrix.RotationZ(angleOfArrow - cfPI_Per2) * Matrix.Translation(aNewCoords[0].X, aNewCoords[0].Y, 0);

                    // The local base corners lie arrowWidth from the tip and L/2 to either side,
                    // so both sides and the base measure L (√(L²/4 + 3L²/4) = L).
                    var a = new Vector2(arrowLen / 2f, arrowWidth);
                    a = Vector2.TransformCoordinate(a, matrix);

                    aNewCoords[1].X = a.X;
                    aNewCoords[1].Y = a.Y;
                    aNewCoords[1].Color = arrowsColor;


                    var b = new Vector2(-arrowLen / 2f, arrowWidth);
                    b = Vector2.TransformCoordinate(b, matrix);

                    aNewCoords[2].X = b.X;
                    aNewCoords[2].Y = b.Y;
                    aNewCoords[2].Color = arrowsColor;


                    // make drawdata based on the coords.
                    DrawDataDirectX arrow = new DrawDataDirectX(this);
                    arrow.Type = DrawDataType.TriangleListPrimitives;
                    // The fast vertex format is kept when the device supports it; otherwise the
                    // same three vertices are converted to the regular vertex format.
                    if (m_bFastVerticesSupported)
                    {
                        arrow.FastPrimitiveVertices = aNewCoords;
                    }
                    else
                    {
                        arrow.PrimitiveVertices = ConvertFastVerticesToVertices(aNewCoords);
                    }

                    // Caliper adds a rectangle one unit wide and arrowLen long at the tip, rotated
                    // by the negated arrow angle in degrees, and merges it with the triangle into
                    // one draw data.
                    if (beginArrowTip == ArrowStyle.Caliper)
                    {
                        // draw a line to along the arrow.
                        DrawData ddCaliper = null;
                        PointShapeData caliperData = new PointShapeData(Shape.Rectangle, 1f, arrowLen, lineColor, lineColor, lineColor, lineColor, 0, (float)RadiansAsDegrees(-angleOfArrow), 1f);
                        caliperData.gradientFillPoint = GradientFillPoint.Solid;
                        caliperData.gradientDirection = Direction.None;
                        MakeShapeListDrawData(ref ddCaliper, new PointFloat[] { coords[0] }, caliperData, false, false, null, PointColoringTarget.Off);
                        ddBeginArrowTip = CombineDrawData(new List<DrawData>() { arrow, ddCaliper }, 0f, false);
                    }
                    else
                    {
                        ddBeginArrowTip = arrow;
                    }
                }
            }
            else if (beginArrowTip == ArrowStyle.Circle)
            {
                // Circle tip: a solid circle three line widths across at the first point. The line
                // keeps its original start.
                var pointData = new PointShapeData(Shape.Circle, width * 3, width * 3,
                        lineColor, lineColor,
                        lineColor, lineColor,
                        0, 0, 1);
                pointData.gradientFillPoint = GradientFillPoint.Solid;
                pointData.gradientDirection = Direction.None;
                MakeShapeListDrawData(ref ddBeginArrowTip, new[] { coords[0] }, pointData, true, false, null, PointColoringTarget.Off);
            }
            else if (beginArrowTip == ArrowStyle.Square)
            {

                // Square tip: built the same way as the circle, with a rectangle shape.
                var pointData = new PointShapeData(Shape.Rectangle, width * 3, width * 3,
                     lineColor, lineColor,
                     lineColor, lineColor,
                     0, 0, 1);
                pointData.gradientFillPoint = GradientFillPoint.Solid;
                pointData.gradientDirection = Direction.None;
                MakeShapeListDrawData(ref ddBeginArrowTip, new[] { coords[0] }, pointData, true, false, null, PointColoringTarget.Off);
            }
            #endregion
            
            #region EndArrowTip

            if (endArrowTip == ArrowStyle.Arrow || endArrowTip == ArrowStyle.Caliper)
            {
                float arrowLen = width * 3;
                float arrowWidth = (float)Math.Sqrt((arrowLen * arrowLen) - ((arrowLen / 2f) * (arrowLen / 2f)));
                // The aspect ratio scales the arrow's depth up and its base down. Example: width 2
                // and ratio 2 give arrowWidth ≈ 10.39 and arrowLen 3. arrowWidth is scaled from
                // the unscaled length, before arrowLen is divided.
                arrowWidth *= endArrowAspectRatio;
                arrowLen /= endArrowAspectRatio;

                // solve imaginary point 
                PointFloat pTemp;
                // Same search as for the begin tip, but from the last point back toward the
                // second-to-last, using the scaled depth.
                if (SolvePointBetweenPoints(coords[iLen - 1], coords[iLen - 2], arrowWidth, out pTemp))
                {
                    pNew1 = pTemp;
                    // solve arrow corners, etc.
                    FastColored2DVertexDirectX[] aNewCoords = new FastColored2DVertexDirectX[3];

                    aNewCoords[0].X = coords[iLen - 1].X;
                    aNewCoords[0].Y = coords[iLen - 1].Y;
                    aNewCoords[0].Color = arrowsColor;

                    // The angle runs from the last point back along the line, so the triangle
                    // opens toward the line's inside just like the begin tip.
                    float angleOfArrow = CalcAngleOfLineVectorFloat(coords[iLen - 1].X, coords[iLen - 1].Y, coords[iLen - 2].X, coords[iLen - 2].Y);

                    Matrix matrix = Matrix.RotationZ(angleOfArrow - cfPI_Per2) * Matrix.Translation(aNewCoords[0].X, aNewCoords[0].Y, 0);

                    var a = new Vector2(arrowLen / 2f, arrowWidth);
                    a = Vector2.TransformCoordinate(a, matrix);

                    aNewCoords[1].X = a.X;
                    aNewCoords[1].Y = a.Y;
                    aNewCoords[1].Color = arrowsColor;

                   
                    var b = new Vector2(-arrowLen / 2f, arrowWidth);
                    b = Vector2.TransformCoordinate(b, matrix);

                    aNewCoords[2].X = b.X;
                    aNewCoords[2].Y = b.Y;
                    aNewCoords[2].Color = arrowsColor;


                    // make drawdata based on the coords.
                    DrawDataDirectX arrow = new DrawDataDirectX(this);
                    arrow.Type = DrawDataType.TriangleListPrimitives;
                    if (m_bFastVerticesSupported)
                    {
                        arrow.FastPrimitiveVertices = aNewCoords;
                    }
                    else
                    {
                        arrow.PrimitiveVertices = ConvertFastVerticesToVertices(aNewCoords);
                    }
                        
                    // The end caliper uses the scaled length and adds 180 degrees to the rotation
                    // used for the begin caliper.
                    if (endArrowTip == ArrowStyle.Caliper)
                    {
                        // draw a line to along the arrow.
                        PointShapeData caliperData = new PointShapeData(Shape.Rectangle, 1f, arrowLen, lineColor,
                                                                  lineColor, lineColor, lineColor, 0,
                                                                  (float) RadiansAsDegrees(-angleOfArrow) + 180, 1f);
                        caliperData.gradientFillPoint = GradientFillPoint.Solid;
                        caliperData.gradientDirection = Direction.None;
                        DrawData ddCaliper = null;
                        MakeShapeListDrawData(ref ddCaliper,
                            new PointFloat[] {coords[iLen - 1]},
                                               caliperData,
                                               false, false, null, PointColoringTarget.Off);
                        ddEndArrowTip = CombineDrawData(new List<DrawData>() {arrow, ddCaliper}, 0f, false);
                    }
                    else
                    {
                        ddEndArrowTip = arrow;
                    }
                }
            }
            else if (endArrowTip == ArrowStyle.Circle)
            {
                // End circle and square sizes are divided by the aspect ratio: width 2 and ratio 2
                // give 3. A ratio of 0 makes this float division yield infinity.
                float width2 = ((width * 3) / endArrowAspectRatio);
                var pointData = new PointShapeData(Shape.Circle, width2, width2,
                        lineColor, lineColor,
                        lineColor, lineColor,
                        0, 0, 1);
                pointData.gradientFillPoint = GradientFillPoint.Solid;
                pointData.gradientDirection = Direction.None;
                MakeShapeListDrawData(ref ddEndArrowTip, new[] { coords[iLen - 1] }, pointData, true, false, null, PointColoringTarget.Off);
            }
            else if (endArrowTip == ArrowStyle.Square)
            {
                float width2 = ((width * 3) / endArrowAspectRatio);
                var pointData = new PointShapeData(Shape.Rectangle, width2, width2,
                        lineColor, lineColor,
                        lineColor, lineColor,
                        0, 0, 1);
                pointData.gradientFillPoint = GradientFillPoint.Solid;
                pointData.gradientDirection = Direction.None;
                MakeShapeListDrawData(ref ddEndArrowTip, new[] { coords[iLen - 1] }, pointData, true, false, null, PointColoringTarget.Off);
            }
            #endregion

            // line
            PointFloat[] aStartEndPoints = new PointFloat[iLen];
            // The points are copied into a new array, so replacing the endpoints leaves the
            // caller's coords unchanged.
            Array.Copy(coords, 0, aStartEndPoints, 0, iLen);
            aStartEndPoints[0] = pNew0;
            aStartEndPoints[iLen - 1] = pNew1;

            // The line is built from the endpoints chosen above, which differ from coords only
            // where an arrow tip was created.
            ddLineDrawData = MakeLineDrawData(aStartEndPoints, false, width, linePattern, patternScale, aa, lineColor, lineJointMitering, false, false);
        }
        #endregion

        #region ChangeVerticeColors3D

        /// <summary>
        /// Recolors every vertex of 3D draw data, or of each mesh in an EngineMesh chain, to
        /// colorHighlight and returns the first vertex's former color. For a chain, the result
        /// comes from the last mesh that had vertices. It is 0 when no vertices were found and -1
        /// for any other object type.
        /// </summary>
        public override int ChangeVerticeColors3D(object drawData3DDirectX, ColorRD colorHighlight)
        {
            if (drawData3DDirectX is DrawData3DDirectX)
            {
                DrawData3DDirectX dd = drawData3DDirectX as DrawData3DDirectX;
                int iLastColor = 0;
                ChangeVerticeColors3D(ref colorHighlight, dd, ref iLastColor);
                return iLastColor;
            }

            if (drawData3DDirectX is EngineMesh)
            {
                EngineMesh mesh = drawData3DDirectX as EngineMesh;
        
                int iLastColor = 0;
                while (mesh != null)
                {
                    // A mesh without DirectX 3D draw data first has it built by
                    // UpdateMeshDrawData; if it is still missing, the helper does nothing for that
                    // mesh.
                    DrawData3DDirectX dd = mesh.DrawData as DrawData3DDirectX;
                    if (dd == null)
                    {
                        UpdateMeshDrawData(mesh);
                        dd = mesh.DrawData as DrawData3DDirectX;
                    }

                    ChangeVerticeColors3D(ref colorHighlight, dd, ref iLastColor);

                    // Following Next visits each mesh of the linked chain until the end is
                    // reached.
                    mesh = mesh.Next;
                }
                return iLastColor;
            }

            return -1;
        }

        /// <summary>
        /// Sets the line color and overwrites the color of every vertex in one array. Vertices with
        /// normals take precedence; plain vertices are used only when that array is null or empty.
        /// iPrevColor changes only when some vertices exist.
        /// </summary>
        private static void ChangeVerticeColors3D(ref ColorRD colorHighlight, DrawData3DDirectX dd, ref int iPrevColor)
        {
            int color = colorHighlight.ToArgb();
            if (dd != null)
            {
                dd.LineColor = Color.FromArgb(colorHighlight.ToArgb());
                if (dd.PrimitiveVerticesWithNormals != null && dd.PrimitiveVerticesWithNormals.Length > 0)
                {
                    iPrevColor = dd.PrimitiveVerticesWithNormals[0].Color;
                    // Parallel.For writes each index exactly once, using the ARGB value computed
                    // before the loop.
                    System.Threading.Tasks.Parallel.For(0, dd.PrimitiveVerticesWithNormals.Length, SM.DefaultParallelOptions, i => dd.PrimitiveVerticesWithNormals[i].Color = color);                    
                }
                else if (dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length > 0)
                {
                    iPrevColor = dd.PrimitiveVertices[0].Color;
                    System.Threading.Tasks.Parallel.For(0, dd.PrimitiveVertices.Length, SM.DefaultParallelOptions, i => dd.PrimitiveVertices[i].Color = color);
                }
            }
        }



        #endregion

        #region ChangeVerticeColors2D

        /// <summary>
        /// 2D counterpart of the recoloring: fast vertices take precedence over regular ones. It
        /// returns the first vertex's former color, or 0 for data that is not DrawDataDirectX or
        /// has no vertices.
        /// </summary>
        public override int ChangeVerticeColors2D(DrawData drawData, int color)
        {
            DrawDataDirectX dd = drawData as DrawDataDirectX;
            if (dd == null)
            {
                return 0;
            }

            int iPrevColor = 0;

            if (dd.FastPrimitiveVertices != null && dd.FastPrimitiveVertices.Length > 0)
            {
                iPrevColor = dd.FastPrimitiveVertices[0].Color;
                for (int i = 0; i < dd.FastPrimitiveVertices.Length; i++)
                {
                    dd.FastPrimitiveVertices[i].Color = color;
                }
            } else if (dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length > 0)
            {
                iPrevColor = dd.PrimitiveVertices[0].Color;
                for (int i = 0; i < dd.PrimitiveVertices.Length; i++)
                {
                    dd.PrimitiveVertices[i].Color = color;
                }
            }

            return iPrevColor;
        }

        #endregion

        #region GetRenderTarget

        /// <summary>
        /// Wraps the surface being rendered to in a TextureUV, registers it in m_TextureUVContainer
        /// and returns the id from AddItem. The save surface comes first, then the auxiliary
        /// surface, then the device's render target 0.
        /// </summary>
        public override int GetRenderTarget()
        {
            if (m_bUseSaveSurface)
            {
                return m_TextureUVContainer.AddItem(new TextureUV(m_surfaceSaveRenderTarget), true);
            }

            if (m_bUseAuxSurface)
            {
                return m_TextureUVContainer.AddItem(new TextureUV(m_surfaceAuxRenderTarget), true);
            }

            if (m_bIsWPFControl)
            {
                // In WPF mode, target 0 is cached in m_backBufferSurface when no live cached
                // surface exists. When one exists, execution continues to the general case below,
                // which asks the device again.
                if (m_backBufferSurface == null || m_backBufferSurface.IsDisposed)
                {
                    m_backBufferSurface = m_dxDevice.GetRenderTarget(0);
                    return m_TextureUVContainer.AddItem(new TextureUV(m_backBufferSurface), true);
                }
            }

            return m_TextureUVContainer.AddItem(new TextureUV(m_dxDevice.GetRenderTarget(0)), true);
        }
        #endregion
        #region PrepareRenderTargetSurfaceForSave

        /// <summary>
        /// Records whether the requested size differs from the stored back-buffer size before
        /// storing it. In WPF mode it makes GetRenderTarget return the save surface until
        /// EndRenderingForSave clears the flag.
        /// </summary>
        public override void PrepareRenderTargetSurfaceForSave(int width, int height)
        {
            m_bSizeChanged = (m_iBackBufferW != width || m_iBackBufferH != height);
            m_iBackBufferW = width;
            m_iBackBufferH = height;
            if (m_bIsWPFControl)
            {
                m_bUseSaveSurface = true;
            }
        }
        #endregion
        #region EndRenderingForSave
        /// <summary>
        /// Mirror of PrepareRenderTargetSurfaceForSave: it updates the size and the size-changed
        /// flag the same way and, in WPF mode, turns the save surface off again for
        /// GetRenderTarget.
        /// </summary>
        public override void EndRenderingForSave(int width, int height)
        {
            m_bSizeChanged = (m_iBackBufferW != width || m_iBackBufferH != height);
            m_iBackBufferW = width;
            m_iBackBufferH = height;
            if (m_bIsWPFControl)
            {
                m_bUseSaveSurface = false;
            }
        }
        #endregion

        #region IsUsingHardwareRendering, IsFpuPrecisionPreserved
        public override bool IsUsingHardwareRendering()
        {
            // True only for the hardware device type.
            return m_deviceType == DeviceType.Hardware;
        }

        public override bool IsFpuPrecisionPreserved()
        {
            return m_bFpuPrecisionPreserved;
        }

        public override bool StencilTestOnRenderTargetTextureNeedsDepthStencilSurface()
        {
            return m_bStencilTestOnRenderTargetTextureNeedsDepthStencilSurface;
        }
        #endregion 

        #region IsHardwareRenderingSupported

        /// <summary>
        /// Checks hardware support without a window: the zero handle skips monitor matching, so
        /// adapter 0 is tested with a temporary Direct3D object.
        /// </summary>
        public static bool IsHardwareRenderingSupported(bool WPF)
        {
            return IsHardwareRenderingSupported(new IntPtr(0), WPF);
        }

        /// <summary>
        /// For WPF, Direct3DEx is tried first, and the outcome is recorded on re when one is given.
        /// When that fails or WPF is false, plain Direct3D is tried. Returns null if both
        /// constructors throw.
        /// </summary>
        private static Direct3D CreateDirect3D(bool wpf, RenderingEngine9 re = null)
        {
            Direct3D direct3D = null;
            if (wpf)
            {
                try
                {
                    direct3D = new Direct3DEx();
                    if (re != null)
                    {
                        re.m_bDirect3DIsEx = true;
                    }
                }
                catch (Exception)
                {
                    // Direct3DEx is not available, anti-aliasing is not used.

                    if (re != null)
                    {
                        re.m_bDirect3DIsEx = false;                        
                        re.m_bIsAntiAliasSupported = false;
                    }
                }                
            }
            if (direct3D == null)
            {
                try
                {
                    direct3D = new Direct3D();
                }
                catch { }
            }

            return direct3D;
        }

        /// <summary>
        /// When no Direct3D object is passed in, one is created here and disposed before returning;
        /// a passed-in object is left to its owner. Returns false when Direct3D cannot be created
        /// at all.
        /// </summary>
        private static bool IsHardwareRenderingSupported(System.IntPtr handle,  bool WPF, Direct3D d3d = null)
        {
            bool bMeOwnd3D = false;
            if (d3d == null)
            {
                d3d = CreateDirect3D(WPF);
                bMeOwnd3D = true;
            }

            if (d3d == null)
            {
                return false;
            }

            // prevent exception problems.
            int Adapter = 0;
            try
            {
                // With a real window and more than one adapter, the adapter driving the window's
                // monitor is chosen. Adapter 0 is kept when no adapter matches or the lookup
                // throws.
                if (handle.ToInt64() != 0 && d3d.AdapterCount > 1)
                {
                    IntPtr monitorAdapter = RenderingEngineBase.MonitorFromWindow(handle, 2 /*MONITOR_DEFAULTTONEAREST*/);

                    for (int i = 0; i < d3d.AdapterCount; i++)
                    {
                        if (monitorAdapter == d3d.Adapters[i].Monitor)
                        {
                            Adapter = i;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // if control is Invisible this operation fails, but is not essential.
            }



            DisplayMode dm = d3d.GetAdapterDisplayMode(Adapter);
            // Asks whether a windowed hardware device is possible on that adapter with its current
            // display format and an A8R8G8B8 back buffer.
            bool rv = d3d.CheckDeviceType(Adapter, DeviceType.Hardware, dm.Format, Format.A8R8G8B8, true);

            if (bMeOwnd3D)
            {
                d3d.Dispose();
            }

            return rv;
        }

        #endregion

        #region clear stencil buffer

        /// <summary>
        /// Clears only the stencil buffer to the given value. The color and depth arguments are
        /// required by Clear, but ClearFlags.Stencil leaves color and depth untouched. Nothing
        /// happens while there is no device.
        /// </summary>
        public override void ClearStencil(ColorRD color, int stencil = 0)
        {
            if (m_dxDevice != null)
            {
                // The ColorRD components are copied one by one into SharpDX's BGRA color
                // structure.
                var c = new RawColorBGRA();
                c.A = color.A;
                c.B = color.B;
                c.G = color.G;
                c.R = color.R;
                m_dxDevice.Clear(ClearFlags.Stencil, c, 1.0f, stencil);
            }
        }

        #endregion

        #region SetRemoteDeskTopVendorId

        public override void SetRemoteDeskTopVendorId(int value)
        {
            m_iRemoteDeskTopVendorId = value;
        }
        #endregion
        #region Initialize

        public override void InitializeXYDraw()
        {
            // Orthographic projection from pixel coordinates: x runs 0 to the back-buffer width, y
            // runs 0 at the top to the height at the bottom, depth 0 to 1. It reads the stored
            // back-buffer size, so that size must be set before this call.
            m_viewAndProjectionMatrix = Matrix.OrthoOffCenterLH(
                0.0f,
                m_iBackBufferW,
                m_iBackBufferH,
                0.0f, 0, 1);

            CurrentEffectSet(null);
        }

        #endregion

        #region End

        public override void EndDraw()
        {
        }

        #endregion
        #region DisposeDD

        /// <summary>
        /// Disposes draw data by type: DirectX 2D draw data, 3D draw data or a Mesh. Lists are
        /// walked and each element is handled the same way, recursively for nested lists. Null and
        /// any other type are ignored.
        /// </summary>
        public static void DisposeDD(object data)
        {
            DrawDataDirectX ddDx = data as DrawDataDirectX;
            DrawData3DDirectX dd3DDx = data as DrawData3DDirectX;
            if (ddDx != null)
            {
                ddDx.Dispose();
                return;
            }

            if (dd3DDx != null)
            {
                dd3DDx.Dispose();
                return;
            }

            if (data is Mesh)
            {
                (data as Mesh).Dispose();
                return;
            }

            if (data is System.Collections.IList)
            {
                System.Collections.IList list = data as System.Collections.IList;
                foreach (object o in list)
                {
                    DisposeDD(o);
                }     
            }
        }
        #endregion

    }
}
