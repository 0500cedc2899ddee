/*
 * Builds the GDI fill and border geometry for four annotation shapes: a box with an optional
 * callout tail, a rounded rectangle with an optional rounded-callout tail, an ellipse, and a
 * triangle. Each method returns a triangle-list fill primitive and, when m_bBorderVisible is set,
 * a closed border polyline, both created through m_chart.m_rdGDI. The fill colour comes from
 * m_iSelectionColor and the border style from m_lineStyleBorder. Tail geometry is found by testing
 * the segment from center to m_pnRenderTargetCoord0 against the shape's edges and then splicing
 * three extra points into both the fill and the border. The box and triangle builders use corners
 * as given, while the rounded and ellipse builders lay points out in an unrotated box of size
 * m_renderSizeBox0 and then apply transform.
 */
using System;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Annotation base class.
    /// </summary>
    public abstract partial class AnnotationBase : DraggableObject, IDDContainer
    {
        #region Methods

        /// <summary>
        /// Creates Callout Annotation 3D element in local XYZ space.
        /// </summary>
        private void MakeBoxAnnotationDrawDataGDI(Matrix transform, PointFloat center, Vector2[] corners, out global::RenderPrimitive fillElement, out global::RenderPrimitive borderElement)
        {
            // Both outputs start as null, so a caller gets null for both when the chart or its GDI
            // renderer is absent. borderElement also stays null whenever the border is hidden.
            fillElement = null;
            borderElement = null;
            PointFloat tipStart = new PointFloat();
            PointFloat tipEnd = new PointFloat();
            // At most one of these four flags ends up true, because each later search step runs
            // only while edgeFound is still false. The fill and border builders below read the
            // flags to decide where the tail points go and in what order.
            bool hitEdge01 = false;
            bool hitEdge23 = false;
            bool hitEdge02 = false;
            bool hitEdge13 = false;
            bool edgeFound = false;
            // This early return happens before corners is read, so a missing chart never touches
            // the corner array.
            if (this.m_chart == null || this.m_chart.m_rdGDI == null)
            {
                return;
            }
            if (this.m_style == AnnotationStyle.Callout)
            {
                // The center-to-target segment is tested against edges 0-1, 2-3, 0-2 and 1-3, in
                // that order, and the first crossing wins. A target lying exactly beyond a corner
                // can touch two edges; the earlier-tested edge then takes the tail. A target
                // inside the box crosses no edge, so no tail is drawn.
                PointFloat target = m_pnRenderTargetCoord0;
                if (edgeFound == false)
                {
                    // edge[0] is always the lower-numbered corner, so tipStart and tipEnd keep
                    // that direction. The border code below depends on this when it decides
                    // whether to insert the tail forward or reversed.
                    PointFloat[] edge = new PointFloat[2] { new PointFloat(corners[0].X, corners[0].Y), new PointFloat(corners[1].X, corners[1].Y) };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), edge.RDConv()))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        edgeFound = true;
                        hitEdge01 = true;
                    }
                }
                if (edgeFound == false)
                {
                    PointFloat[] edge = new PointFloat[2] { new PointFloat(corners[2].X, corners[2].Y), new PointFloat(corners[3].X, corners[3].Y) };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), edge.RDConv()))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        edgeFound = true;
                        hitEdge23 = true;
                    }
                }
                if (edgeFound == false)
                {
                    PointFloat[] edge = new PointFloat[2] { new PointFloat(corners[0].X, corners[0].Y), new PointFloat(corners[2].X, corners[2].Y) };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), edge.RDConv()))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        edgeFound = true;
                        hitEdge02 = true;
                    }
                }
                if (edgeFound == false)
                {
                    PointFloat[] edge = new PointFloat[2] { new PointFloat(corners[1].X, corners[1].Y), new PointFloat(corners[3].X, corners[3].Y) };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), edge.RDConv()))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        edgeFound = true;
                        hitEdge13 = true;
                    }
                }
                // The tail base is narrowed to a quarter of the chosen edge. It takes the
                // quarter-to-half or the half-to-three-quarters stretch, whichever has its outer
                // point nearer the target m_pnRenderTargetCoord0. For an edge 100 units long, the base is 25 units
                // wide and starts at 25 or at 50.
                if (hitEdge23 || hitEdge02 || hitEdge01 || hitEdge13)
                {
                    // Worked case: take tipStart (0,0), tipEnd (100,0) and the target at (90,50).
                    // Suppose quarter is (25,0) and threeQuarters is (75,0). The squared distances
                    // are 65²+50² = 6725 and 15²+50² = 2725. The first is not smaller, so the else
                    // branch picks half to threeQuarters.
                    PointFloat quarter = ChartTools.SolvePointBetweenPointsSimple(tipStart.RDConv(), tipEnd.RDConv(), 0.25f).RDConv();
                    PointFloat half = ChartTools.SolvePointBetweenPointsSimple(tipStart.RDConv(), tipEnd.RDConv(), 0.5f).RDConv();
                    PointFloat threeQuarters = ChartTools.SolvePointBetweenPointsSimple(tipStart.RDConv(), tipEnd.RDConv(), 0.75f).RDConv();
                    // Squared distances are compared without a square root, which keeps the same
                    // ordering. On an exact tie the else branch wins and the tail uses the
                    // half-to-three-quarters stretch.
                    float quarterDistance = (this.m_pnRenderTargetCoord0.X - quarter.X) * (this.m_pnRenderTargetCoord0.X - quarter.X) + (this.m_pnRenderTargetCoord0.Y - quarter.Y) * (this.m_pnRenderTargetCoord0.Y - quarter.Y);
                    float threeQuartersDistance = (this.m_pnRenderTargetCoord0.X - threeQuarters.X) * (this.m_pnRenderTargetCoord0.X - threeQuarters.X) + (this.m_pnRenderTargetCoord0.Y - threeQuarters.Y) * (this.m_pnRenderTargetCoord0.Y - threeQuarters.Y);
                    if (quarterDistance < threeQuartersDistance)
                    {
                        tipStart = quarter;
                        tipEnd = half;
                    }
                    else
                    {
                        tipStart = half;
                        tipEnd = threeQuarters;
                    }
                }
            }
            //
            int fillPointCount = 6;
            if (this.m_style == AnnotationStyle.Callout && edgeFound == true)
            {
                fillPointCount += 3;
            }
            //
            PointFloat[] fillPoints = new PointFloat[fillPointCount];
            int index = 0;
            // fillPoints is a flat triangle list: every three consecutive points form one
            // triangle, and index advances once per point on the Y write.
            fillPoints[index].X = corners[0].X;
            fillPoints[index++].Y = corners[0].Y;
            fillPoints[index].X = corners[3].X;
            fillPoints[index++].Y = corners[3].Y;
            fillPoints[index].X = corners[2].X;
            fillPoints[index++].Y = corners[2].Y;
            fillPoints[index].X = corners[0].X;
            fillPoints[index++].Y = corners[0].Y;
            fillPoints[index].X = corners[1].X;
            fillPoints[index++].Y = corners[1].Y;
            fillPoints[index].X = corners[3].X;
            fillPoints[index++].Y = corners[3].Y;
            // Only one of these two branches runs. The tail triangle for edges 2-3 and 0-2 lists
            // the target last, while for edges 0-1 and 1-3 the target sits between the two base
            // points.
            if (hitEdge23 || hitEdge02)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = m_pnRenderTargetCoord0.X;
                fillPoints[index++].Y = m_pnRenderTargetCoord0.Y;
            }
            else if (hitEdge01 || hitEdge13)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = m_pnRenderTargetCoord0.X;
                fillPoints[index++].Y = m_pnRenderTargetCoord0.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            global::ElvaRo.RenderingEngine.DrawData fill = null;
            // CreateTriangles fills the fill reference. The as cast turns it into a
            // RenderPrimitive, and fillElement is null if the returned DrawData is not one.
            this.m_chart.m_rdGDI.CreateTriangles(ref fill, fillPoints.RDConv(), ColorRD.FromArgb(m_iSelectionColor), false);
            fillElement = fill as global::RenderPrimitive;
            if (this.m_bBorderVisible == true)
            {
                // Five points are the four corners plus a repeat of corner 0 to close the loop. A
                // tail adds three points, which are spliced in between the two corners of the hit
                // edge.
                int borderPointCount = 5;
                if (this.m_style == AnnotationStyle.Callout && edgeFound == true)
                {
                    borderPointCount += 3;
                }
                PointFloat[] borderPoints = new PointFloat[borderPointCount];
                int borderIndex = 0;
                // The outline is walked as 0→1→3→2→0. A tail point triple is inserted right after
                // the first corner of the hit edge in that walking order.
                borderPoints[borderIndex].X = corners[0].X;
                borderPoints[borderIndex++].Y = corners[0].Y;
                if (hitEdge01)
                {
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                    borderPoints[borderIndex].X = m_pnRenderTargetCoord0.X;
                    borderPoints[borderIndex++].Y = m_pnRenderTargetCoord0.Y;
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                }
                borderPoints[borderIndex].X = corners[1].X;
                borderPoints[borderIndex++].Y = corners[1].Y;
                if (hitEdge13)
                {
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                    borderPoints[borderIndex].X = m_pnRenderTargetCoord0.X;
                    borderPoints[borderIndex++].Y = m_pnRenderTargetCoord0.Y;
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                }
                borderPoints[borderIndex].X = corners[3].X;
                borderPoints[borderIndex++].Y = corners[3].Y;
                // Edge 2-3 is walked from corner 3 to corner 2, but its edge[0] was corner 2. So
                // tipEnd, the end nearer corner 3, must come first. Edge 0-2 gets the same
                // reversal because it is walked from 2 to 0.
                if (hitEdge23)
                {
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                    borderPoints[borderIndex].X = m_pnRenderTargetCoord0.X;
                    borderPoints[borderIndex++].Y = m_pnRenderTargetCoord0.Y;
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                }
                borderPoints[borderIndex].X = corners[2].X;
                borderPoints[borderIndex++].Y = corners[2].Y;
                if (hitEdge02)
                {
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                    borderPoints[borderIndex].X = m_pnRenderTargetCoord0.X;
                    borderPoints[borderIndex++].Y = m_pnRenderTargetCoord0.Y;
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                }
                borderPoints[borderIndex].X = corners[0].X;
                borderPoints[borderIndex++].Y = corners[0].Y;
                // The finished closed polyline becomes the border primitive, drawn with
                // m_lineStyleBorder.
                borderElement = this.m_chart.m_rdGDI.CreateLine(borderPoints.RDConv(), false, this.m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// Creates Rounded Rectangle Annotation 3D element in local XYZ space.
        /// </summary>
        private void MakeRoundedAnnotationDrawDataGDI(Matrix transform, PointFloat center, Vector2[] corners, out global::RenderPrimitive fillElement, out global::RenderPrimitive borderElement)
        {
            // Both outputs stay null on the early return below, and borderElement also stays null
            // when the border is hidden.
            fillElement = null;
            borderElement = null;
            if (this.m_chart == null || this.m_chart.m_rdGDI == null)
            {
                return;
            }
            // The corner radius is capped at half of each box side, so opposite arcs can meet but
            // never overlap. Example: a radius of 10 on a 15×40 box becomes 7.5, because the width
            // 15 is less than 20, and the height check then leaves it alone.
            float radius = m_iCornerRoundRadius;
            if (m_renderSizeBox0.Width < 2 * radius)
            {
                radius = m_renderSizeBox0.Width / 2;
            }
            if (m_renderSizeBox0.Height < 2 * radius)
            {
                radius = m_renderSizeBox0.Height / 2;
            }
            // The segment count grows with the square root of the diameter. Example: radius 10
            // gives sqrt(20) = 4.47, truncated to 4, so 4 + 8 = 12. Radius 7.5 gives sqrt(15)
            // truncated to 3, so 4 + 6 = 10.
            int segmentCount = 4 + 2 * (int)(Math.Sqrt(2 * radius));
            // This rounds up to the next multiple of 4, and it always adds between 1 and 4. So 12
            // becomes 16, not 12, and 10 becomes 12. The result splits evenly into four corners;
            // segmentsPerCorner is 4 for 16 segments.
            segmentCount = segmentCount + 4 - (segmentCount) % 4;
            int segmentsPerCorner = segmentCount / 4;
            Vector2 radiusVector = new Vector2(radius, 0);
            Matrix rotation = Matrix.Identity;
            Vector2[] circlePoints = new Vector2[segmentCount];
            // Point i lies at angle i·2π/segmentCount on a circle of the given radius around the
            // origin. The rotation for the next point is built after the current point is stored,
            // so point 0 uses the identity and sits at (radius, 0).
            for (int pointIndex = 0; pointIndex < segmentCount; pointIndex++)
            {
                circlePoints[pointIndex] = Vector2.TransformCoordinate(radiusVector, rotation);
                rotation = Matrix.RotationZ((pointIndex + 1) * 2f * MathUtil.Pi / segmentCount);
            }
            //
            int arcPointCount = segmentsPerCorner + 1;
            // Each arc copies segmentsPerCorner+1 points, so neighbouring arcs share an endpoint.
            // With y growing toward the bottom of the box, the first quarter runs from +x toward
            // +y, which is the bottom-right corner relative to its centre. The later quarters
            // follow as bottom-left, top-left and top-right.
            Vector2[] arcBottomRight = new Vector2[arcPointCount];
            Array.Copy(circlePoints, 0, arcBottomRight, 0, arcPointCount);
            Vector2[] arcBottomLeft = new Vector2[arcPointCount];
            Array.Copy(circlePoints, segmentsPerCorner, arcBottomLeft, 0, arcPointCount);
            Vector2[] arcTopLeft = new Vector2[arcPointCount];
            Array.Copy(circlePoints, 2 * segmentsPerCorner, arcTopLeft, 0, arcPointCount);
            Vector2[] arcTopRight = new Vector2[arcPointCount]; // last is redundant, done for consistency
            // The top-right arc would need index 4·segmentsPerCorner, which equals segmentCount
            // and is past the end of circlePoints. So only segmentsPerCorner points are copied,
            // and the last point wraps back to circlePoints[0].
            Array.Copy(circlePoints, 3 * segmentsPerCorner, arcTopRight, 0, arcPointCount - 1);
            arcTopRight[segmentsPerCorner] = circlePoints[0];
            //
            Vector2 leftEdgeTop, leftEdgeBottom, rightEdgeTop, rightEdgeBottom;
            Vector2 topEdgeLeft, topLeftCenter, topEdgeRight, topRightCenter;
            Vector2 bottomLeftCenter, bottomEdgeLeft, bottomRightCenter, bottomEdgeRight;
            // The straight edges and the arc centres are laid out in the unrotated box, from 0 to
            // m_renderSizeBox0.Width and from 0 to m_renderSizeBox0.Height, before transform is applied.
            leftEdgeTop.X = 0; leftEdgeTop.Y = radius;
            leftEdgeBottom.X = 0; leftEdgeBottom.Y = m_renderSizeBox0.Height - radius;
            rightEdgeTop.X = m_renderSizeBox0.Width; rightEdgeTop.Y = radius;
            rightEdgeBottom.X = m_renderSizeBox0.Width; rightEdgeBottom.Y = m_renderSizeBox0.Height - radius;
            topEdgeLeft.X = radius; topEdgeLeft.Y = 0;
            // Each *Center point is an arc centre, inset by radius from both neighbouring sides.
            // The *Edge points mark where an arc meets a straight side.
            topLeftCenter.X = radius; topLeftCenter.Y = radius;
            topEdgeRight.X = m_renderSizeBox0.Width - radius; topEdgeRight.Y = 0;
            topRightCenter.X = m_renderSizeBox0.Width - radius; topRightCenter.Y = radius;
            bottomLeftCenter.X = radius; bottomLeftCenter.Y = m_renderSizeBox0.Height - radius;
            bottomEdgeLeft.X = radius; bottomEdgeLeft.Y = m_renderSizeBox0.Height;
            bottomRightCenter.X = m_renderSizeBox0.Width - radius; bottomRightCenter.Y = m_renderSizeBox0.Height - radius;
            bottomEdgeRight.X = m_renderSizeBox0.Width - radius; bottomEdgeRight.Y = m_renderSizeBox0.Height;
            //
            Matrix cornerTransform = Matrix.Translation(radius, radius, 0);
            cornerTransform *= transform;
            Vector2.TransformCoordinate(arcTopLeft, ref cornerTransform, arcTopLeft);
            //
            cornerTransform = Matrix.Translation(radius, m_renderSizeBox0.Height - radius, 0);
            cornerTransform *= transform;
            Vector2.TransformCoordinate(arcBottomLeft, ref cornerTransform, arcBottomLeft);
            //
            cornerTransform = Matrix.Translation(m_renderSizeBox0.Width - radius, m_renderSizeBox0.Height - radius, 0);
            cornerTransform *= transform;
            Vector2.TransformCoordinate(arcBottomRight, ref cornerTransform, arcBottomRight);
            //
            cornerTransform = Matrix.Translation(m_renderSizeBox0.Width - radius, radius, 0);
            cornerTransform *= transform;
            Vector2.TransformCoordinate(arcTopRight, ref cornerTransform, arcTopRight);
            //
            leftEdgeTop = Vector2.TransformCoordinate(leftEdgeTop, transform);
            leftEdgeBottom = Vector2.TransformCoordinate(leftEdgeBottom, transform);
            rightEdgeTop = Vector2.TransformCoordinate(rightEdgeTop, transform);
            rightEdgeBottom = Vector2.TransformCoordinate(rightEdgeBottom, transform);
            topEdgeLeft = Vector2.TransformCoordinate(topEdgeLeft, transform);
            topLeftCenter = Vector2.TransformCoordinate(topLeftCenter, transform);
            topEdgeRight = Vector2.TransformCoordinate(topEdgeRight, transform);
            topRightCenter = Vector2.TransformCoordinate(topRightCenter, transform);
            bottomLeftCenter = Vector2.TransformCoordinate(bottomLeftCenter, transform);
            bottomEdgeLeft = Vector2.TransformCoordinate(bottomEdgeLeft, transform);
            bottomRightCenter = Vector2.TransformCoordinate(bottomRightCenter, transform);
            bottomEdgeRight = Vector2.TransformCoordinate(bottomEdgeRight, transform);
            //
            PointFloat tipStart = new PointFloat();
            PointFloat tipEnd = new PointFloat();
            // These eight flags mark which straight side or corner arc carries the tail. At most
            // one is set, because every search step after the first hit is skipped by found.
            bool hitTop = false;
            bool hitBottom = false;
            bool hitLeft = false;
            bool hitRight = false;
            bool hitTopLeft = false;
            bool hitTopRight = false;
            bool hitBottomLeft = false;
            bool hitBottomRight = false;
            //
            if (this.m_style == AnnotationStyle.RoundedCallout)
            {
                bool found = false;
                PointFloat target = m_pnRenderTargetCoord0;
                //
                if (found == false)
                {
                    // The top and bottom sides are built left to right, and the left and right
                    // sides top to bottom. The border code reverses the bottom and left tails to
                    // match its walking direction.
                    PointFloat[] edge = new PointFloat[2] { new PointFloat(topEdgeLeft.X, topEdgeLeft.Y), new PointFloat(topEdgeRight.X, topEdgeRight.Y) };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), edge.RDConv()))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        found = true;
                        hitTop = true;
                    }
                }
                if (found == false)
                {
                    PointFloat[] edge = new PointFloat[2] { new PointFloat(bottomEdgeLeft.X, bottomEdgeLeft.Y), new PointFloat(bottomEdgeRight.X, bottomEdgeRight.Y) };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), edge.RDConv()))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        found = true;
                        hitBottom = true;
                    }
                }
                if (found == false)
                {
                    PointFloat[] edge = new PointFloat[2] { new PointFloat(leftEdgeTop.X, leftEdgeTop.Y), new PointFloat(leftEdgeBottom.X, leftEdgeBottom.Y) };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), edge.RDConv()))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        found = true;
                        hitLeft = true;
                    }
                }
                if (found == false)
                {
                    PointFloat[] edge = new PointFloat[2] { new PointFloat(rightEdgeTop.X, rightEdgeTop.Y), new PointFloat(rightEdgeBottom.X, rightEdgeBottom.Y) };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), edge.RDConv()))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        found = true;
                        hitRight = true;
                    }
                }
                if (found == false)
                {
                    // An arc is passed to the intersection test as its full point run, not as a
                    // single chord.
                    PointFloat[] arc = Tools2D.ConvertVector2ToPointFloatArray(arcTopLeft);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), arc.RDConv()))
                    {
                        // A corner hit uses the whole arc, from its first point to its last, as
                        // the tail base. This span is not narrowed like a straight-side hit.
                        tipStart = arc[0];
                        tipEnd = arc[arcPointCount - 1];
                        found = true;
                        hitTopLeft = true;
                    }
                }
                if (found == false)
                {
                    PointFloat[] arc = Tools2D.ConvertVector2ToPointFloatArray(arcBottomLeft);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), arc.RDConv()))
                    {
                        tipStart = arc[0];
                        tipEnd = arc[arcPointCount - 1];
                        found = true;
                        hitBottomLeft = true;
                    }
                }
                if (found == false)
                {
                    PointFloat[] arc = Tools2D.ConvertVector2ToPointFloatArray(arcTopRight);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), arc.RDConv()))
                    {
                        tipStart = arc[0];
                        tipEnd = arc[arcPointCount - 1];
                        found = true;
                        hitTopRight = true;
                    }
                }
                if (found == false)
                {
                    PointFloat[] arc = Tools2D.ConvertVector2ToPointFloatArray(arcBottomRight);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), arc.RDConv()))
                    {
                        tipStart = arc[0];
                        tipEnd = arc[arcPointCount - 1];
                        found = true;
                        hitBottomRight = true;
                    }
                }
            }
            //
            if (hitBottom || hitLeft || hitTop || hitRight)
            {
                PointFloat quarter = ChartTools.SolvePointBetweenPointsSimple(tipStart.RDConv(), tipEnd.RDConv(), 0.25f).RDConv();
                PointFloat half = ChartTools.SolvePointBetweenPointsSimple(tipStart.RDConv(), tipEnd.RDConv(), 0.5f).RDConv();
                PointFloat threeQuarters = ChartTools.SolvePointBetweenPointsSimple(tipStart.RDConv(), tipEnd.RDConv(), 0.75f).RDConv();
                float quarterDistance = (this.m_pnRenderTargetCoord0.X - quarter.X) * (this.m_pnRenderTargetCoord0.X - quarter.X) + (this.m_pnRenderTargetCoord0.Y - quarter.Y) * (this.m_pnRenderTargetCoord0.Y - quarter.Y);
                float threeQuartersDistance = (this.m_pnRenderTargetCoord0.X - threeQuarters.X) * (this.m_pnRenderTargetCoord0.X - threeQuarters.X) + (this.m_pnRenderTargetCoord0.Y - threeQuarters.Y) * (this.m_pnRenderTargetCoord0.Y - threeQuarters.Y);
                if (quarterDistance < threeQuartersDistance)
                {
                    tipStart = quarter;
                    tipEnd = half;
                }
                else
                {
                    tipStart = half;
                    tipEnd = threeQuarters;
                }
            }
            //
            int triangleCount = segmentCount + 6;
            if (hitBottomLeft || hitBottomRight || hitTopLeft || hitTopRight)
            {
                triangleCount = segmentCount * 3 / 4 + 2 + 6;
            }
            else if (hitBottom || hitLeft || hitTop || hitRight)
            {
                triangleCount = segmentCount + 6 + 1;
            }
            //
            PointFloat[] fillPoints = null;
            // Three points per triangle, because the triangle list has no shared vertices.
            int fillCapacity = triangleCount * 3;
            fillPoints = new PointFloat[fillCapacity];
            //
            int index = 0;
            // For a hit corner the arc is replaced by its chord. One triangle joins the chord to
            // the corner centre, and a second triangle runs out from the chord to the target as
            // the tail.
            if (hitTopLeft)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = topLeftCenter.X;
                fillPoints[index++].Y = topLeftCenter.Y;
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = m_pnRenderTargetCoord0.X;
                fillPoints[index++].Y = m_pnRenderTargetCoord0.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            else
            {
                // An unhit corner is filled as a fan of segmentsPerCorner triangles, each joining
                // two neighbouring arc points to the corner centre.
                for (int segment = 0; segment < segmentsPerCorner; segment++)
                {
                    fillPoints[index].X = arcTopLeft[segment].X;
                    fillPoints[index++].Y = arcTopLeft[segment].Y;
                    fillPoints[index].X = arcTopLeft[segment + 1].X;
                    fillPoints[index++].Y = arcTopLeft[segment + 1].Y;
                    fillPoints[index].X = topLeftCenter.X;
                    fillPoints[index++].Y = topLeftCenter.Y;
                }
            }
            if (hitBottomLeft)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = bottomLeftCenter.X;
                fillPoints[index++].Y = bottomLeftCenter.Y;
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = m_pnRenderTargetCoord0.X;
                fillPoints[index++].Y = m_pnRenderTargetCoord0.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            else
            {
                for (int segment = 0; segment < segmentsPerCorner; segment++)
                {
                    fillPoints[index].X = arcBottomLeft[segment].X;
                    fillPoints[index++].Y = arcBottomLeft[segment].Y;
                    fillPoints[index].X = arcBottomLeft[segment + 1].X;
                    fillPoints[index++].Y = arcBottomLeft[segment + 1].Y;
                    fillPoints[index].X = bottomLeftCenter.X;
                    fillPoints[index++].Y = bottomLeftCenter.Y;
                }
            }
            if (hitBottomRight)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = bottomRightCenter.X;
                fillPoints[index++].Y = bottomRightCenter.Y;
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = m_pnRenderTargetCoord0.X;
                fillPoints[index++].Y = m_pnRenderTargetCoord0.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            else
            {
                for (int segment = 0; segment < segmentsPerCorner; segment++)
                {
                    fillPoints[index].X = arcBottomRight[segment].X;
                    fillPoints[index++].Y = arcBottomRight[segment].Y;
                    fillPoints[index].X = arcBottomRight[segment + 1].X;
                    fillPoints[index++].Y = arcBottomRight[segment + 1].Y;
                    fillPoints[index].X = bottomRightCenter.X;
                    fillPoints[index++].Y = bottomRightCenter.Y;
                }
            }
            if (hitTopRight)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = topRightCenter.X;
                fillPoints[index++].Y = topRightCenter.Y;
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = m_pnRenderTargetCoord0.X;
                fillPoints[index++].Y = m_pnRenderTargetCoord0.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            else
            {
                for (int segment = 0; segment < segmentsPerCorner; segment++)
                {
                    fillPoints[index].X = arcTopRight[segment].X;
                    fillPoints[index++].Y = arcTopRight[segment].Y;
                    fillPoints[index].X = arcTopRight[segment + 1].X;
                    fillPoints[index++].Y = arcTopRight[segment + 1].Y;
                    fillPoints[index].X = topRightCenter.X;
                    fillPoints[index++].Y = topRightCenter.Y;
                }
            }

            // These two triangles fill the top strip between the two upper arc centres, from the
            // top side down to a depth of radius.
            fillPoints[index].X = topEdgeLeft.X;
            fillPoints[index++].Y = topEdgeLeft.Y;
            fillPoints[index].X = topRightCenter.X;
            fillPoints[index++].Y = topRightCenter.Y;
            fillPoints[index].X = topLeftCenter.X;
            fillPoints[index++].Y = topLeftCenter.Y;

            fillPoints[index].X = topEdgeLeft.X;
            fillPoints[index++].Y = topEdgeLeft.Y;
            fillPoints[index].X = topEdgeRight.X;
            fillPoints[index++].Y = topEdgeRight.Y;
            fillPoints[index].X = topRightCenter.X;
            fillPoints[index++].Y = topRightCenter.Y;

            // These two triangles fill the bottom strip between the two lower arc centres, from
            // the lower arc centres down to the bottom side.
            fillPoints[index].X = bottomLeftCenter.X;
            fillPoints[index++].Y = bottomLeftCenter.Y;
            fillPoints[index].X = bottomEdgeRight.X;
            fillPoints[index++].Y = bottomEdgeRight.Y;
            fillPoints[index].X = bottomEdgeLeft.X;
            fillPoints[index++].Y = bottomEdgeLeft.Y;

            fillPoints[index].X = bottomLeftCenter.X;
            fillPoints[index++].Y = bottomLeftCenter.Y;
            fillPoints[index].X = bottomRightCenter.X;
            fillPoints[index++].Y = bottomRightCenter.Y;
            fillPoints[index].X = bottomEdgeRight.X;
            fillPoints[index++].Y = bottomEdgeRight.Y;

            // These two triangles fill the full-width middle band from leftEdgeTop down to
            // leftEdgeBottom. Together with the strips and corner fans, they cover the whole
            // rounded rectangle.
            fillPoints[index].X = leftEdgeTop.X;
            fillPoints[index++].Y = leftEdgeTop.Y;
            fillPoints[index].X = rightEdgeBottom.X;
            fillPoints[index++].Y = rightEdgeBottom.Y;
            fillPoints[index].X = leftEdgeBottom.X;
            fillPoints[index++].Y = leftEdgeBottom.Y;

            fillPoints[index].X = leftEdgeTop.X;
            fillPoints[index++].Y = leftEdgeTop.Y;
            fillPoints[index].X = rightEdgeTop.X;
            fillPoints[index++].Y = rightEdgeTop.Y;
            fillPoints[index].X = rightEdgeBottom.X;
            fillPoints[index++].Y = rightEdgeBottom.Y;

            // A straight-side hit appends one tail triangle. The top and right sides list the
            // target between the base points, while the left and bottom sides list it last.
            if (hitTop)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = m_pnRenderTargetCoord0.X;
                fillPoints[index++].Y = m_pnRenderTargetCoord0.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            else if (hitLeft)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = m_pnRenderTargetCoord0.X;
                fillPoints[index++].Y = m_pnRenderTargetCoord0.Y;
            }
            else if (hitBottom)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = m_pnRenderTargetCoord0.X;
                fillPoints[index++].Y = m_pnRenderTargetCoord0.Y;
            }
            else if (hitRight)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = m_pnRenderTargetCoord0.X;
                fillPoints[index++].Y = m_pnRenderTargetCoord0.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            // Array.Resize drops any unused entries at the end of the array whenever fewer points
            // were written than were reserved.
            if (index != fillCapacity)
            {
                Array.Resize(ref fillPoints, index);
            }
            //
            global::ElvaRo.RenderingEngine.DrawData fill = null;
            // The fill triangles are handed to the GDI renderer with the m_iSelectionColor colour.
            // fillElement is null if the result is not a RenderPrimitive.
            this.m_chart.m_rdGDI.CreateTriangles(ref fill, fillPoints.RDConv(), ColorRD.FromArgb(m_iSelectionColor), false);
            fillElement = fill as global::RenderPrimitive;
            // 
            if (this.m_bBorderVisible == true)
            {
                // By default the border holds four arcs of segmentsPerCorner+1 points each, plus
                // one closing point. A corner hit replaces one arc with three tail points, and a
                // side hit adds three tail points. Example with segmentsPerCorner = 4: 21, 19 and
                // 24 points.
                int borderPointCount = 8 + 4 * (segmentsPerCorner - 1) + 1;
                if (hitBottomLeft || hitBottomRight || hitTopLeft || hitTopRight)
                {
                    borderPointCount = 3 * (segmentsPerCorner + 1) + 3 + 1;
                }
                else if (hitBottom || hitLeft || hitTop || hitRight)
                {
                    borderPointCount = 4 * (segmentsPerCorner + 1) + 3 + 1;
                }
                //
                PointFloat[] borderPoints = new PointFloat[borderPointCount];
                int borderIndex = 0;
                // In the box layout the walk goes top-left arc (left to top), top side, top-right
                // arc, right side, bottom-right arc, bottom side, bottom-left arc, and left side.
                // It then returns to the starting point.
                if (hitTopLeft)
                {
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                    borderPoints[borderIndex].X = m_pnRenderTargetCoord0.X;
                    borderPoints[borderIndex++].Y = m_pnRenderTargetCoord0.Y;
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                }
                else
                {
                    // All arcPointCount points of an unhit arc are written, so the shared
                    // endpoints join the outline without gaps.
                    for (int arcIndex = 0; arcIndex < arcPointCount; arcIndex++)
                    {
                        borderPoints[borderIndex].X = arcTopLeft[arcIndex].X;
                        borderPoints[borderIndex++].Y = arcTopLeft[arcIndex].Y;
                    }
                }
                if (hitTop)
                {
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                    borderPoints[borderIndex].X = m_pnRenderTargetCoord0.X;
                    borderPoints[borderIndex++].Y = m_pnRenderTargetCoord0.Y;
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                }
                if (hitTopRight)
                {
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                    borderPoints[borderIndex].X = m_pnRenderTargetCoord0.X;
                    borderPoints[borderIndex++].Y = m_pnRenderTargetCoord0.Y;
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                }
                else
                {
                    for (int arcIndex = 0; arcIndex < arcPointCount; arcIndex++)
                    {
                        borderPoints[borderIndex].X = arcTopRight[arcIndex].X;
                        borderPoints[borderIndex++].Y = arcTopRight[arcIndex].Y;
                    }
                }
                if (hitRight)
                {
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                    borderPoints[borderIndex].X = m_pnRenderTargetCoord0.X;
                    borderPoints[borderIndex++].Y = m_pnRenderTargetCoord0.Y;
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                }
                if (hitBottomRight)
                {
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                    borderPoints[borderIndex].X = m_pnRenderTargetCoord0.X;
                    borderPoints[borderIndex++].Y = m_pnRenderTargetCoord0.Y;
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                }
                else
                {
                    for (int arcIndex = 0; arcIndex < arcPointCount; arcIndex++)
                    {
                        borderPoints[borderIndex].X = arcBottomRight[arcIndex].X;
                        borderPoints[borderIndex++].Y = arcBottomRight[arcIndex].Y;
                    }
                }
                // The bottom side is walked right to left but its points were built left to right,
                // so tipEnd goes first. The left side further down gets the same reversal.
                if (hitBottom)
                {
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                    borderPoints[borderIndex].X = m_pnRenderTargetCoord0.X;
                    borderPoints[borderIndex++].Y = m_pnRenderTargetCoord0.Y;
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                }
                if (hitBottomLeft)
                {
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                    borderPoints[borderIndex].X = m_pnRenderTargetCoord0.X;
                    borderPoints[borderIndex++].Y = m_pnRenderTargetCoord0.Y;
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                }
                else
                {
                    for (int arcIndex = 0; arcIndex < arcPointCount; arcIndex++)
                    {
                        borderPoints[borderIndex].X = arcBottomLeft[arcIndex].X;
                        borderPoints[borderIndex++].Y = arcBottomLeft[arcIndex].Y;
                    }
                }
                if (hitLeft)
                {
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                    borderPoints[borderIndex].X = m_pnRenderTargetCoord0.X;
                    borderPoints[borderIndex++].Y = m_pnRenderTargetCoord0.Y;
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                }
                // The loop is closed by repeating borderPoints[0]. That point is either the first
                // top-left arc point or, for a top-left hit, tipStart.
                borderPoints[borderIndex].X = borderPoints[0].X;
                borderPoints[borderIndex++].Y = borderPoints[0].Y;
                // The closed outline becomes the border primitive, drawn with m_lineStyleBorder.
                borderElement = this.m_chart.m_rdGDI.CreateLine(borderPoints.RDConv(), false, this.m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// Creates Ellipse Annotation 3D element in local XYZ space.
        /// </summary>
        private void MakeEllipseAnnotationDrawDataGDI(Matrix transform, PointFloat center, Vector2[] corners, out global::RenderPrimitive fillElement, out global::RenderPrimitive borderElement)
        {
            // Both outputs stay null when the chart or its GDI renderer is absent.
            fillElement = null;
            borderElement = null;
            if (this.m_chart == null || this.m_chart.m_rdGDI == null)
            {
                return;
            }
            // The segment count follows the longer side and, unlike the rounded shape, is not
            // rounded to a multiple of 4. Example: a 100×50 box gives sqrt(200) = 14.1, truncated
            // to 14, so 4 + 28 = 32 segments.
            double largestSide = m_renderSizeBox0.Width;
            if (m_renderSizeBox0.Height > largestSide)
            {
                largestSide = m_renderSizeBox0.Height;
            }
            int segmentCount = 4 + 2 * (int)(Math.Sqrt(2 * largestSide));
            // The points start on a circle of radius 0.5, which has a diameter of 1, so scaling by
            // the box size gives the full width and height.
            Vector2 radiusVector = new Vector2(0.5f, 0);
            Matrix rotation = Matrix.Identity;
            Vector2[] ellipsePoints = new Vector2[segmentCount];
            for (int pointIndex = 0; pointIndex < segmentCount; pointIndex++)
            {
                ellipsePoints[pointIndex] = Vector2.TransformCoordinate(radiusVector, rotation);
                rotation = Matrix.RotationZ((pointIndex + 1) * 2f * MathUtil.Pi / segmentCount);
            }

            // The order is scale, then translate, then transform. The unit circle becomes a W×H
            // ellipse centred at (W/2, H/2), which makes it inscribed in the unrotated box before
            // transform places it.
            Matrix scaling = Matrix.Scaling(m_renderSizeBox0.Width, m_renderSizeBox0.Height, 1);
            Matrix translation = Matrix.Translation(m_renderSizeBox0.Width / 2, m_renderSizeBox0.Height / 2, 0);
            Matrix ellipseTransform = scaling * translation * transform;
            Vector2.TransformCoordinate(ellipsePoints, ref ellipseTransform, ellipsePoints);

            int fillCapacity = segmentCount * 3;
            PointFloat[] fillPoints = new PointFloat[fillCapacity];
            int index = 0;
            // The fill is a fan of segmentCount triangles around the center argument as passed in,
            // not a centre taken from ellipsePoints. The last segment wraps to point 0 to close
            // the ring.
            for (int segment = 0; segment < segmentCount; segment++)
            {
                if (segment >= segmentCount - 1)
                {
                    fillPoints[index].X = ellipsePoints[segment].X; fillPoints[index++].Y = ellipsePoints[segment].Y;
                    fillPoints[index].X = ellipsePoints[0].X; fillPoints[index++].Y = ellipsePoints[0].Y;
                    fillPoints[index].X = center.X; fillPoints[index++].Y = center.Y;
                }
                else
                {
                    fillPoints[index].X = ellipsePoints[segment].X; fillPoints[index++].Y = ellipsePoints[segment].Y;
                    fillPoints[index].X = ellipsePoints[segment + 1].X; fillPoints[index++].Y = ellipsePoints[segment + 1].Y;
                    fillPoints[index].X = center.X; fillPoints[index++].Y = center.Y;
                }
            }
            if (index != fillCapacity)
            {
                Array.Resize(ref fillPoints, index);
            }
            //
            global::ElvaRo.RenderingEngine.DrawData fill = null;
            this.m_chart.m_rdGDI.CreateTriangles(ref fill, fillPoints.RDConv(), ColorRD.FromArgb(m_iSelectionColor), false);
            fillElement = fill as global::RenderPrimitive;
            // 
            if (this.m_bBorderVisible == true)
            {
                // The border is a closed polyline of segmentCount+1 points: every ellipse point,
                // then point 0 again.
                PointFloat[] borderPoints = new PointFloat[segmentCount + 1];
                int borderIndex = 0;
                for (int segment = 0; segment < segmentCount; segment++)
                {
                    borderPoints[borderIndex].X = ellipsePoints[segment].X;
                    borderPoints[borderIndex++].Y = ellipsePoints[segment].Y;
                }
                borderPoints[borderIndex].X = ellipsePoints[0].X;
                borderPoints[borderIndex++].Y = ellipsePoints[0].Y;
                borderElement = this.m_chart.m_rdGDI.CreateLine(borderPoints.RDConv(), false, this.m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// Creates Pointer Annotation 3D element in local XYZ space.
        /// </summary>
        private void MakeTriangleAnnotationDrawDataGDI(Matrix transform, PointFloat center, Vector2[] corners, out global::RenderPrimitive fillElement, out global::RenderPrimitive borderElement)
        {
            // Both outputs stay null when the chart or its GDI renderer is absent.
            fillElement = null;
            borderElement = null;
            if (this.m_chart == null || this.m_chart.m_rdGDI == null)
            {
                return;
            }
            // The triangle uses corners 0 and 1 as its base and the midpoint of corners 2 and 3 as
            // its apex. Example: corners (0,0), (10,0), (0,6) and (10,6) give an apex at (5,6).
            PointFloat[] trianglePoints = new PointFloat[3];
            trianglePoints[0].X = corners[0].X;
            trianglePoints[0].Y = corners[0].Y;
            trianglePoints[1].X = corners[1].X;
            trianglePoints[1].Y = corners[1].Y;
            trianglePoints[2].X = (corners[2].X + corners[3].X) / 2;
            trianglePoints[2].Y = (corners[2].Y + corners[3].Y) / 2;
            //
            PointFloat[] fillPoints = new PointFloat[3];
            fillPoints[0].X = trianglePoints[0].X;
            fillPoints[0].Y = trianglePoints[0].Y;
            fillPoints[1].X = trianglePoints[1].X;
            fillPoints[1].Y = trianglePoints[1].Y;
            fillPoints[2].X = trianglePoints[2].X;
            fillPoints[2].Y = trianglePoints[2].Y;
            global::ElvaRo.RenderingEngine.DrawData fill = null;
            this.m_chart.m_rdGDI.CreateTriangles(ref fill, fillPoints.RDConv(), ColorRD.FromArgb(m_iSelectionColor), false);
            fillElement = fill as global::RenderPrimitive;
            //
            if (this.m_bBorderVisible == true)
            {
                // The border is four points: the three vertices, then the first vertex again to
                // close the outline.
                PointFloat[] borderPoints = new PointFloat[4];
                int borderIndex = 0;
                for (int pointIndex = 0; pointIndex < 3; pointIndex++)
                {
                    borderPoints[borderIndex].X = trianglePoints[pointIndex].X;
                    borderPoints[borderIndex++].Y = trianglePoints[pointIndex].Y;
                }
                borderPoints[borderIndex].X = trianglePoints[0].X;
                borderPoints[borderIndex++].Y = trianglePoints[0].Y;
                borderElement = this.m_chart.m_rdGDI.CreateLine(borderPoints.RDConv(), false, this.m_lineStyleBorder, true);
            }
        }
        #endregion
    }
}
