/*
 * Builds the vertex geometry for annotation shapes. Screen positions and sizes come from the
 * visible X range and sweep page. The box, ellipse and triangle builders then turn corner vectors,
 * or a size plus a transform, into a filled triangle list and, when m_bBorderVisible is set, a
 * closed border outline. Each builder writes the fill into ddFillStencil in m_ciStencilColor and
 * the border into ddBorder using m_lineStyleBorder, then passes the outline points to
 * MakeBorderFillRectangle. Only the box builder adds a callout notch that points at the target
 * coordinate, and the style predicates classify m_style and the fill settings.
 */
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using SharpDX;

namespace ElvaRo.WPF.BindableCharting.Annotations
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
    /// <summary>
    /// Annotation base class.
    /// </summary>
    public abstract partial class AnnotationBase : DraggableObject, IDDContainer
    {
        /// <summary>
        /// Derives the target point, the location point and the box size in screen coordinates for
        /// the given X axis range and sweep page. Here the fill size is simply set equal to the box
        /// size; since the method is virtual, overrides may set it differently.
        /// </summary>
        internal virtual void CalculateCoordinatesAndSizes(double xAxisMin, double xAxisMax, int sweepPageIndex, out PointFloat pnRenderTargetCoord, out PointFloat pnRenderLocationCoord, out SizeFloat renderSizeBox, out SizeFloat renderFillSize, bool useGDI = false)
        {
            pnRenderTargetCoord = GetTargetCoordinate(xAxisMin, xAxisMax, sweepPageIndex);
            pnRenderLocationCoord = GetLocationCoordinate(xAxisMin, xAxisMax, sweepPageIndex);
            renderSizeBox = GetSizeInScreenCoordinates(xAxisMin, xAxisMax, sweepPageIndex);
            
            renderFillSize = renderSizeBox;
        }

        internal bool IsAutosizedTriangle()
        {
            return IsAutoSized() && (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow);
        }

        /// <summary>
        /// Five styles count as arrow-styled; Callout is not among them, even though the box
        /// builder draws a notch for it.
        /// </summary>
        internal bool IsArrowStyled()
        {
            return m_style == AnnotationStyle.RectangleArrow ||
                m_style == AnnotationStyle.Arrow ||
                m_style == AnnotationStyle.RoundedRectangleArrow ||
                m_style == AnnotationStyle.EllipseArrow ||
                m_style == AnnotationStyle.TriangleArrow;
        }

        /// <summary>
        /// Arrow never counts as filled, whatever m_fill holds; every other style is filled unless
        /// its fill style is None.
        /// </summary>
        internal bool IsFilledStyle()
        {
            return m_style != AnnotationStyle.Arrow && m_fill.m_enumStyle != RectFillStyle.None;
        }

        /// <summary>
        /// Builds a rectangle from four corner vectors, where corners 0 and 3 are diagonal
        /// opposites and the sides run 0-1, 1-3, 3-2 and 2-0, for example 0=(0,0), 1=(100,0),
        /// 2=(0,50), 3=(100,50). For the Callout style it also cuts a triangular notch into one
        /// side, pointing at pnRenderTargetCoord. aCornerVectors must hold at least four entries.
        /// </summary>
        internal void MakeBoxAnnotationDrawData(PointFloat pnCenter, Vector2[] aCornerVectors, PointFloat pnRenderTargetCoord,
            ref DrawData ddFillStencil, ref DrawData ddBorder)
        {

            // Ends of the notch base on the chosen side; they keep their default values when no
            // side is hit.
            PointFloat pnArrow1Cross = new PointFloat();
            PointFloat pnArrow2Cross = new PointFloat();

                    // bArrowFound stops the search at the first side that is hit, so at most one
                    // of bArrow1 to bArrow4 is set. The vertex and border code below branches on
                    // which one it is.
                    bool bArrowFound = false;
                    bool bArrow1 = false;
                    bool bArrow2 = false;
                    bool bArrow3 = false;
                    bool bArrow4 = false;

                    // Sides are tested against the center and target in a fixed order: 0-1, 2-3,
                    // 0-2, then 1-3. If more than one side would match, the earlier one in this
                    // order wins.
                    if (m_style == AnnotationStyle.Callout)
                    {
                        //side 1
                        if (!bArrowFound)
                        {
                            PointFloat[] arrowPosition = new PointFloat[2] { new PointFloat(aCornerVectors[0].X, aCornerVectors[0].Y), new PointFloat(aCornerVectors[1].X, aCornerVectors[1].Y) };
                            if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnRenderTargetCoord, arrowPosition))
                            {
                                pnArrow1Cross = arrowPosition[0];
                                pnArrow2Cross = arrowPosition[1];
                                bArrowFound = true;
                                bArrow1 = true;
                            }
                        }

                        //side 2
                        if (!bArrowFound)
                        {
                            PointFloat[] arrowPosition2 = new PointFloat[2] { new PointFloat(aCornerVectors[2].X, aCornerVectors[2].Y), new PointFloat(aCornerVectors[3].X, aCornerVectors[3].Y) };
                            if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnRenderTargetCoord, arrowPosition2))
                            {
                                pnArrow1Cross = arrowPosition2[0];
                                pnArrow2Cross = arrowPosition2[1];
                                bArrowFound = true;
                                bArrow2 = true;
                            }
                        }

                        //side 3
                        if (!bArrowFound)
                        {
                            PointFloat[] arrowPosition3 = new PointFloat[2] { new PointFloat(aCornerVectors[0].X, aCornerVectors[0].Y), new PointFloat(aCornerVectors[2].X, aCornerVectors[2].Y) };
                            if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnRenderTargetCoord, arrowPosition3))
                            {
                                pnArrow1Cross = arrowPosition3[0];
                                pnArrow2Cross = arrowPosition3[1];
                                bArrowFound = true;
                                bArrow3 = true;
                            }
                        }

                        //side 4
                        if (!bArrowFound)
                        {
                            PointFloat[] arrowPosition4 = new PointFloat[2] { new PointFloat(aCornerVectors[1].X, aCornerVectors[1].Y), new PointFloat(aCornerVectors[3].X, aCornerVectors[3].Y) };
                            if (MathRoutines.IntersectsWithAnyLineSegment(pnCenter, pnRenderTargetCoord, arrowPosition4))
                            {
                                pnArrow1Cross = arrowPosition4[0];
                                pnArrow2Cross = arrowPosition4[1];
                                bArrowFound = true;
                                bArrow4 = true;
                            }
                        }

                        // Narrows the notch to half of the hit side. The side is split at its
                        // quarter, half and three-quarter points, and the half whose quarter point
                        // lies nearer the target becomes the notch base.
                        if (bArrow1 || bArrow2 || bArrow3 || bArrow4)
                        {
                            //make 'mouth'
                            PointFloat pn25 = ChartTools.SolvePointBetweenPoints(pnArrow1Cross.ToChartType(), pnArrow2Cross.ToChartType(), 0.25f).ToRenderingType();
                            PointFloat pn50 = ChartTools.SolvePointBetweenPoints(pnArrow1Cross.ToChartType(), pnArrow2Cross.ToChartType(), 0.5f).ToRenderingType();
                            PointFloat pn75 = ChartTools.SolvePointBetweenPoints(pnArrow1Cross.ToChartType(), pnArrow2Cross.ToChartType(), 0.75f).ToRenderingType();

                            //calc distances from target coord.
                            float f25 = (pnRenderTargetCoord.X - pn25.X) * (pnRenderTargetCoord.X - pn25.X) + (pnRenderTargetCoord.Y - pn25.Y) * (pnRenderTargetCoord.Y - pn25.Y);
                            float f75 = (pnRenderTargetCoord.X - pn75.X) * (pnRenderTargetCoord.X - pn75.X) + (pnRenderTargetCoord.Y - pn75.Y) * (pnRenderTargetCoord.Y - pn75.Y);

                            // Squared distances are compared, so no square root is needed.
                            // Example: side (0,0)-(100,0) with target (20,-30) gives f25 = 25+900
                            // = 925 and f75 = 3025+900 = 3925, so the base becomes (25,0)-(50,0).
                            // Equal distances pick the 50-75 half.
                            if (f25 < f75)
                            {
                                pnArrow1Cross = pn25;
                                pnArrow2Cross = pn50;
                            }
                            else
                            {
                                pnArrow1Cross = pn50;
                                pnArrow2Cross = pn75;
                            }

                        }
                    }

                    // Six vertices hold the rectangle's two triangles, and a found callout notch
                    // adds a third triangle, so the array is sized exactly for what is written
                    // below.
                    int iVertexCount = 6;
                    if (m_style == AnnotationStyle.Callout && bArrowFound)
                    {
                        iVertexCount += 3;
                    }

                    PointFloat[] aO = new PointFloat[iVertexCount];

                    // j is the write index. Each vertex sets X and then Y, with j++ on the Y
                    // assignment, so the increment must stay on the second line of each pair.
                    int j = 0;

                    //rectangle is created from two triangles
                    aO[j].X = aCornerVectors[0].X;
                    aO[j++].Y = aCornerVectors[0].Y;
                    aO[j].X = aCornerVectors[3].X;
                    aO[j++].Y = aCornerVectors[3].Y;
                    aO[j].X = aCornerVectors[2].X;
                    aO[j++].Y = aCornerVectors[2].Y;

                    // Second triangle (0,1,3); together with the first (0,3,2) it shares the 0-3
                    // diagonal and covers the whole box.
                    aO[j].X = aCornerVectors[0].X;
                    aO[j++].Y = aCornerVectors[0].Y;
                    aO[j].X = aCornerVectors[1].X;
                    aO[j++].Y = aCornerVectors[1].Y;
                    aO[j].X = aCornerVectors[3].X;
                    aO[j++].Y = aCornerVectors[3].Y;

                    // Notch triangle made of the two base ends and the target. Sides 2 and 3 list
                    // base, base, tip, while sides 1 and 4 list base, tip, base. Swapping two
                    // vertices reverses a triangle's winding, so keep each order as it is when
                    // editing.
                    if (bArrow2 || bArrow3)
                    {
                        aO[j].X = pnArrow1Cross.X;
                        aO[j++].Y = pnArrow1Cross.Y;
                        aO[j].X = pnArrow2Cross.X;
                        aO[j++].Y = pnArrow2Cross.Y;

                        aO[j].X = pnRenderTargetCoord.X;
                        aO[j++].Y = pnRenderTargetCoord.Y;
                    }
                    else if (bArrow1 | bArrow4)
                    {
                        aO[j].X = pnArrow1Cross.X;
                        aO[j++].Y = pnArrow1Cross.Y;
                        aO[j].X = pnRenderTargetCoord.X;
                        aO[j++].Y = pnRenderTargetCoord.Y;
                        aO[j].X = pnArrow2Cross.X;
                        aO[j++].Y = pnArrow2Cross.Y;
                    }

                    m_chart.m_rd.MakeTriangleListDrawData(ref ddFillStencil, aO, m_ciStencilColor);

                    // Make border, if available
                    if (m_bBorderVisible)
                    {
                        // The closed outline walks corners 0, 1, 3, 2 and back to 0, which is five
                        // points. A notch adds three points, inserted on the side it belongs to.
                        int iBorderVertexCount = 5;
                        if (m_style == AnnotationStyle.Callout && bArrowFound)
                        {
                            iBorderVertexCount += 3;
                        }

                        PointFloat[] borderCoordinates = new PointFloat[iBorderVertexCount];
                        j = 0;
                        borderCoordinates[j].X = aCornerVectors[0].X;
                        borderCoordinates[j++].Y = aCornerVectors[0].Y;
                        // Side 1 was taken from corner 0 to corner 1, the same direction the
                        // outline walks, so the base ends go in stored order around the tip.
                        if (bArrow1)
                        {
                            borderCoordinates[j].X = pnArrow1Cross.X; borderCoordinates[j++].Y = pnArrow1Cross.Y;
                            borderCoordinates[j].X = pnRenderTargetCoord.X; borderCoordinates[j++].Y = pnRenderTargetCoord.Y;
                            borderCoordinates[j].X = pnArrow2Cross.X; borderCoordinates[j++].Y = pnArrow2Cross.Y;
                        }

                        borderCoordinates[j].X = aCornerVectors[1].X;
                        borderCoordinates[j++].Y = aCornerVectors[1].Y;
                        // Side 4 was taken from corner 1 to corner 3, matching the walking
                        // direction, so the stored order is kept here too.
                        if (bArrow4)
                        {
                            borderCoordinates[j].X = pnArrow1Cross.X; borderCoordinates[j++].Y = pnArrow1Cross.Y;
                            borderCoordinates[j].X = pnRenderTargetCoord.X; borderCoordinates[j++].Y = pnRenderTargetCoord.Y;
                            borderCoordinates[j].X = pnArrow2Cross.X; borderCoordinates[j++].Y = pnArrow2Cross.Y;
                        }

                        borderCoordinates[j].X = aCornerVectors[3].X;
                        borderCoordinates[j++].Y = aCornerVectors[3].Y;
                        // Side 2 was taken from corner 2 to corner 3, but the outline walks from 3
                        // to 2. pnArrow2Cross, the base end nearer corner 3, therefore comes
                        // first.
                        if (bArrow2)
                        {
                            borderCoordinates[j].X = pnArrow2Cross.X; borderCoordinates[j++].Y = pnArrow2Cross.Y;
                            borderCoordinates[j].X = pnRenderTargetCoord.X; borderCoordinates[j++].Y = pnRenderTargetCoord.Y;
                            borderCoordinates[j].X = pnArrow1Cross.X; borderCoordinates[j++].Y = pnArrow1Cross.Y;
                        }

                        borderCoordinates[j].X = aCornerVectors[2].X;
                        borderCoordinates[j++].Y = aCornerVectors[2].Y;

                        // Side 3 was taken from corner 0 to corner 2, while the outline walks from
                        // 2 to 0, so the base ends are again visited in reverse.
                        if (bArrow3)
                        {
                            borderCoordinates[j].X = pnArrow2Cross.X; borderCoordinates[j++].Y = pnArrow2Cross.Y;
                            borderCoordinates[j].X = pnRenderTargetCoord.X; borderCoordinates[j++].Y = pnRenderTargetCoord.Y;
                            borderCoordinates[j].X = pnArrow1Cross.X; borderCoordinates[j++].Y = pnArrow1Cross.Y;
                        }

                        // Repeating corner 0 closes the outline.
                        borderCoordinates[j].X = aCornerVectors[0].X;
                        borderCoordinates[j++].Y = aCornerVectors[0].Y;

                        // Width, pattern, pattern scale, antialiasing, colour and joint mitering
                        // all come from m_lineStyleBorder, and the result is written into ddBorder
                        // in place.
                        m_chart.m_rd.MakeLineDrawData(
                            LineDrawDataType.Undefined,
                            ref ddBorder,
                            borderCoordinates,
                            false,
                            (float)m_lineStyleBorder.m_dWidth,
                            (LinePattern)m_lineStyleBorder.m_enumPattern,
                            m_lineStyleBorder.m_iPatternScale,
                            (LineAntialias)m_lineStyleBorder.m_enumAntiAliasing,
                            m_lineStyleBorder.m_color.ToArgb(),
                            m_lineStyleBorder.m_enumJointMitering,
                            true,
                            false);

                        MakeBorderFillRectangle(borderCoordinates);
                    }
        }

        /// <summary>
        /// Approximates an ellipse the size of renderSizeBox with a polygon and places it through
        /// mtxTransformations. The polygon is filled as a triangle fan around pnCenter and, if the
        /// border is visible, outlined with the same points.
        /// </summary>
        internal void MakeEllipseAnnotationDrawData(Matrix mtxTransformations, PointFloat pnCenter, Vector2[] aCornerVectors, PointFloat pnRenderTargetCoord, SizeFloat renderSizeBox,
            ref DrawData ddFillStencil, ref DrawData ddBorder)
        {

            //find optimal number of points
            double maxDiameter = renderSizeBox.Width;
            if (renderSizeBox.Height > maxDiameter)
            {
                maxDiameter = renderSizeBox.Height;
            }

            // The point count grows with the square root of the larger diameter, and for a
            // non-negative size it is always even and at least 4. For example, maxDiameter 50
            // gives 4 + 2*(int)sqrt(100) = 24 points.
            int number_of_points = 4 + 2 * (int)Math.Sqrt((2 * maxDiameter));

            // Starts from (0.5, 0) on a circle of radius 0.5 at the origin. The rotation for step
            // i+1 is built after step i has used the current one, so point 0 uses the identity and
            // point i sits at angle i*2π/n.
            Vector2 v2 = new Vector2(.5f, 0);
            Matrix mtRotate = Matrix.Identity;

            Vector2[] ellipseCoord = new Vector2[number_of_points];
            for (int i = 0; i < number_of_points; i++)
            {
                ellipseCoord[i] = Vector2.TransformCoordinate(v2, mtRotate);
                mtRotate = Matrix.RotationZ((i + 1) * 2 * (float)Math.PI / number_of_points);
            }

            // Scaling by width and height turns the radius-0.5 circle into an ellipse spanning
            // -w/2..w/2 by -h/2..h/2, and translating by half the size shifts it to 0..w by 0..h.
            Matrix mtResize = Matrix.Scaling(renderSizeBox.Width, renderSizeBox.Height, 1f);
            Matrix mtMove = Matrix.Translation(new Vector3(renderSizeBox.Width / 2f, renderSizeBox.Height / 2f, 0));

            // SharpDX transforms row vectors, so this product scales first, then translates, then
            // applies mtxTransformations. Reordering the factors would move or stretch the ellipse
            // differently.
            Matrix mtResult = mtResize * mtMove * mtxTransformations;
            Vector2[] v2Ellipse = new Vector2[ellipseCoord.Length];
            Vector2.TransformCoordinate(ellipseCoord, ref mtResult, v2Ellipse);

            // Despite its name, this is a vertex count: three vertices per triangle, one triangle
            // per polygon edge.
            int iTriangleCount = number_of_points * 3;
            PointFloat[] aO = new PointFloat[iTriangleCount];
            int j = 0;

            for (int i = 0; i < number_of_points; i++)
            {
                // The last edge wraps from the final point back to point 0, closing the fan.
                if (i >= number_of_points - 1)
                {
                    aO[j].X = v2Ellipse[i].X;
                    aO[j++].Y = v2Ellipse[i].Y;
                    aO[j].X = v2Ellipse[0].X;
                    aO[j++].Y = v2Ellipse[0].Y;
                    aO[j].X = pnCenter.X;
                    aO[j++].Y = pnCenter.Y;
                }
                else
                {
                    aO[j].X = v2Ellipse[i].X;
                    aO[j++].Y = v2Ellipse[i].Y;
                    aO[j].X = v2Ellipse[i + 1].X;
                    aO[j++].Y = v2Ellipse[i + 1].Y;
                    // Every triangle shares the caller's pnCenter rather than a point derived from
                    // v2Ellipse, so pnCenter has to lie inside the transformed polygon for the fan
                    // to cover it.
                    aO[j].X = pnCenter.X;
                    aO[j++].Y = pnCenter.Y;
                }
            }

            if (j != iTriangleCount)
                Array.Resize(ref aO, j);

            m_chart.m_rd.MakeTriangleListDrawData(ref ddFillStencil, aO, m_ciStencilColor);

            // Make border, if available
            if (m_bBorderVisible)
            {
                // n+1 points: every polygon point, then point 0 again to close the outline.
                PointFloat[] aOLine = new PointFloat[number_of_points + 1];
                int jLine = 0;
                for (int i = 0; i < number_of_points; i++)
                {
                    aOLine[jLine].X = v2Ellipse[i].X;
                    aOLine[jLine++].Y = v2Ellipse[i].Y;
                }

                aOLine[jLine].X = v2Ellipse[0].X;
                aOLine[jLine++].Y = v2Ellipse[0].Y;

                // The border uses the same m_lineStyleBorder settings as the box builder and is
                // written into ddBorder in place.
                m_chart.m_rd.MakeLineDrawData(
                    LineDrawDataType.Undefined,
                    ref ddBorder,
                    aOLine,
                    false,
                    (float)m_lineStyleBorder.m_dWidth,
                    (LinePattern)m_lineStyleBorder.m_enumPattern,
                    m_lineStyleBorder.m_iPatternScale,
                    (LineAntialias)m_lineStyleBorder.m_enumAntiAliasing,
                    m_lineStyleBorder.m_color.ToArgb(),
                    m_lineStyleBorder.m_enumJointMitering,
                    true,
                    false);

                MakeBorderFillRectangle(aOLine);
            }
        }

        /// <summary>
        /// Builds a triangle from corner 0, corner 1 and the midpoint of corners 2 and 3. For
        /// example, corners (0,0), (100,0), (0,40) and (100,40) give a third point of (50,40).
        /// </summary>
        internal void MakeTriangleAnnotationDrawData(Matrix mtxTransformations, PointFloat pnCenter, Vector2[] aCornerVectors, PointFloat pnRenderTargetCoord, SizeFloat renderSizeBox,
            ref DrawData ddFillStencil, ref DrawData ddBorder)
        {
            //we need three corners of the triangle. Two corners are left and right sides of the rectangle, and third is the half way of the bottom line of the rectangle
            //we ignore the top line of the rectangle

            //find three corner points
            PointFloat[] trianglePoints = new PointFloat[3];
            trianglePoints[0].X = aCornerVectors[0].X;
            trianglePoints[0].Y = aCornerVectors[0].Y;
            trianglePoints[1].X = aCornerVectors[1].X;
            trianglePoints[1].Y = aCornerVectors[1].Y;
            trianglePoints[2].X = (aCornerVectors[2].X + aCornerVectors[3].X) / 2;
            trianglePoints[2].Y = (aCornerVectors[2].Y + aCornerVectors[3].Y) / 2;

            PointFloat[] O = new PointFloat[3];
            O[0].X = trianglePoints[0].X;
            O[0].Y = trianglePoints[0].Y;
            O[1].X = trianglePoints[1].X;
            O[1].Y = trianglePoints[1].Y;
            O[2].X = trianglePoints[2].X;
            O[2].Y = trianglePoints[2].Y;

            //update vertices to geometry
            m_chart.m_rd.MakeTriangleDrawData(ref ddFillStencil, O, m_ciStencilColor, true);

            // Make border, if available
            if (m_bBorderVisible)
            {
                // Four points: the three triangle points plus the first point again to close the
                // outline.
                PointFloat[] aOLine = new PointFloat[4];
                int jLine = 0;
                for (int i = 0; i < 3; i++)
                {
                    aOLine[jLine].X = trianglePoints[i].X;
                    aOLine[jLine++].Y = trianglePoints[i].Y;
                }

                aOLine[jLine].X = trianglePoints[0].X;
                aOLine[jLine++].Y = trianglePoints[0].Y;

                // Unlike the box and ellipse builders, this overload returns the line draw data,
                // so ddBorder is replaced rather than filled through ref.
                ddBorder = m_chart.m_rd.MakeLineDrawData(aOLine, false, (float)m_lineStyleBorder.m_dWidth, (LinePattern)m_lineStyleBorder.m_enumPattern, m_lineStyleBorder.m_iPatternScale, (LineAntialias)m_lineStyleBorder.m_enumAntiAliasing, m_lineStyleBorder.m_color.ToArgb(), m_lineStyleBorder.m_enumJointMitering, true, false);

                // The closed triangle outline is passed on to MakeBorderFillRectangle, as in the
                // other builders.
                MakeBorderFillRectangle(aOLine);
            }
        }
    }
}
