/*
 * Builds render data for annotation boxes. MakeRoundedAnnotationDrawData turns a rounded rectangle
 * of a given size into a triangle list for the fill and a closed polyline for the border; when the
 * style is RoundedCallout it cuts a pointed tip toward a target point, and it records the padded
 * border bounds through MakeBorderFillRectangle. RebuildDrawDataGDI frees the old data for one
 * location index, measures and positions the annotation, stores the per-location coordinates and
 * then calls BuildDrawDataGDI. BuildDrawDataGDI maps the box corners through anchor, angle and
 * position, creates arrow, shape, shadow and text data, widens the callout's fill size when the
 * target lies outside the box, and marks that location dirty.
 */
using System;

using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
	/// <summary>
	/// Annotation base class.
	/// </summary>
	public abstract partial class AnnotationBase : DraggableObject, IDDContainer
	{
        /// <summary>
        /// Works in the box's local space, from (0,0) to (size.Width, size.Height), and maps every
        /// point through transform, so center and target must already be in the transformed space.
        /// The fill goes into fillContainer. The border outline goes into borderContainer only when
        /// the border is visible; otherwise borderContainer is left as passed in.
        /// </summary>
        internal void MakeRoundedAnnotationDrawData(SharpDX.Matrix transform, PointFloat center, PointFloat target, SizeFloat size, ref global::ElvaRo.RenderingEngine.DrawData fillContainer, ref global::ElvaRo.RenderingEngine.DrawData borderContainer, ref global::ElvaRo.RenderingEngine.DrawData spareContainer)
        {
            // The corner radius is clamped so that two corners fit along each side. For example,
            // radius 20 with size 30 x 100 becomes 15, and a zero width gives radius 0.
            float radius = m_iCornerRoundRadius;
            if (size.Width < 2 * radius)
            {
                radius = size.Width / 2;
            }
            if (size.Height < 2 * radius)
            {
                radius = size.Height / 2;
            }
            // The segment count for the whole circle grows with the square root of the radius. For
            // radius 10, Math.Sqrt(20) truncates to 4, so 4 + 8 = 12, and the next line makes it
            // 12 + 4 - 0 = 16 (quarter = 4). For radius 18: sqrt 36 = 6, so 16, then 20.
            int segmentCount = 4 + 2 * ((int)Math.Sqrt(2 * radius));
            // Rounds up to a multiple of four so the circle splits into four equal quarter arcs. A
            // count that is already a multiple of four still gains 4.
            segmentCount = segmentCount + 4 - segmentCount % 4;
            // Small radii get a fixed count of 8, which gives two segments per corner.
            if (radius <= 4)
            {
                segmentCount = 8;
            }
            int quarter = segmentCount / 4;
            SharpDX.Vector2 radiusVector = new SharpDX.Vector2(radius, 0);
            SharpDX.Matrix rotation = SharpDX.Matrix.Identity;
            // Holds points 0..segmentCount of one full circle of the given radius around the
            // origin. The last point repeats the start angle, so consecutive quarters share their
            // end points.
            SharpDX.Vector2[] circle = new SharpDX.Vector2[segmentCount + 4];
            int index = 0;
            // Angle 0 is exact, and the 90-degree point is also set exactly after the loop. Only
            // the points in between come from RotationZ, so the quarter's ends carry no rounding
            // error.
            circle[0].X = radius;
            circle[0].Y = 0;
            for (int k = 1; k < quarter; k++)
            {
                rotation = SharpDX.Matrix.RotationZ(k * 2 * (float)Math.PI / segmentCount);
                index++;
                circle[index] = SharpDX.Vector2.TransformCoordinate(radiusVector, rotation);
            }
            index++;
            circle[index].X = 0;
            circle[index].Y = radius;
            index++;
            // Each corner arc has quarter + 1 points, because it includes both of its end points.
            int arcLength = quarter + 1;
            // Builds the other three quarters by mirroring the first. Slot quarter+k mirrors point
            // quarter-k across the Y axis, slot 2*quarter+k is point k turned half a circle, and
            // slot 3*quarter+k mirrors point quarter-k across the X axis. With quarter = 4, this
            // fills slots 5..16.
            for (int k = 1; k <= quarter; k++)
            {
                circle[index].X = -circle[quarter - k].X;
                circle[index].Y = circle[quarter - k].Y;
                circle[index + quarter].X = - circle[k].X;
                circle[index + quarter].Y = - circle[k].Y;
                circle[index + quarter * 2].X = circle[quarter - k].X;
                circle[index + quarter * 2].Y = -circle[quarter - k].Y;
                index++;
            }
            // With Y pointing down, angles 0 to 90 degrees run from (r,0) to (0,r), which is the
            // bottom-right corner. Each following quarter of the circle gives the next corner
            // going clockwise on screen: bottom-left, top-left, then top-right.
            SharpDX.Vector2[] bottomRightArc = new SharpDX.Vector2[arcLength];
            Array.Copy(circle, 0, bottomRightArc, 0, arcLength);
            SharpDX.Vector2[] bottomLeftArc = new SharpDX.Vector2[arcLength];
            Array.Copy(circle, quarter, bottomLeftArc, 0, arcLength);
            SharpDX.Vector2[] topLeftArc = new SharpDX.Vector2[arcLength];
            Array.Copy(circle, 2 * quarter, topLeftArc, 0, arcLength);
            SharpDX.Vector2[] topRightArc = new SharpDX.Vector2[arcLength];
            // The top-right arc takes its last point from circle[0] so it ends exactly at (r,0),
            // the same point where the bottom-right arc starts.
            Array.Copy(circle, 3 * quarter, topRightArc, 0, arcLength - 1);
            topRightArc[quarter] = circle[0];
            // Drops the fractional part of the translation (12.7 becomes 12, -3.4 becomes -3), so
            // every arc is shifted by whole units.
            transform.TranslationVector = new SharpDX.Vector3((float)(int)transform.TranslationVector.X, (float)(int)transform.TranslationVector.Y, transform.TranslationVector.Z);
            // SharpDX multiplies row vectors, so the local translation to the corner's center is
            // applied first and transform second. Each arc is transformed in place.
            SharpDX.Matrix cornerTransform = SharpDX.Matrix.Translation(radius, radius, 0) * transform;
            SharpDX.Vector2.TransformCoordinate(topLeftArc, ref cornerTransform, topLeftArc);
            cornerTransform = SharpDX.Matrix.Translation(radius, size.Height - radius, 0) * transform;
            SharpDX.Vector2.TransformCoordinate(bottomLeftArc, ref cornerTransform, bottomLeftArc);
            cornerTransform = SharpDX.Matrix.Translation(size.Width - radius, size.Height - radius, 0) * transform;
            SharpDX.Vector2.TransformCoordinate(bottomRightArc, ref cornerTransform, bottomRightArc);
            cornerTransform = SharpDX.Matrix.Translation(size.Width - radius, radius, 0) * transform;
            SharpDX.Vector2.TransformCoordinate(topRightArc, ref cornerTransform, topRightArc);
            // Before transform, the straight-edge end points are: left edge (0,r) to (0,H-r),
            // right edge (W,r) to (W,H-r), top edge (r,0) to (W-r,0), and bottom edge (r,H) to
            // (W-r,H). Each is taken from the arc end that touches that edge.
            SharpDX.Vector2 leftEdgeTop;
            leftEdgeTop.X = topLeftArc[0].X;
            leftEdgeTop.Y = topLeftArc[0].Y;
            SharpDX.Vector2 leftEdgeBottom;
            leftEdgeBottom.X = bottomLeftArc[quarter].X;
            leftEdgeBottom.Y = bottomLeftArc[quarter].Y;
            SharpDX.Vector2 rightEdgeTop;
            rightEdgeTop.X = topRightArc[quarter].X;
            rightEdgeTop.Y = topRightArc[quarter].Y;
            SharpDX.Vector2 rightEdgeBottom;
            rightEdgeBottom.X = bottomRightArc[0].X;
            rightEdgeBottom.Y = bottomRightArc[0].Y;
            // The four corner centers below are mapped through this translation-adjusted
            // transform. Each one is the apex of its corner's triangle fan.
            transform.M41 = MathRoutines.RoundToInt(transform.M41);
            transform.M42 = MathRoutines.RoundToInt(transform.M42);
            SharpDX.Vector2 topEdgeLeft;
            topEdgeLeft.X = topLeftArc[quarter].X;
            topEdgeLeft.Y = topLeftArc[quarter].Y;
            SharpDX.Vector2 topLeftCenter;
            topLeftCenter.X = radius;
            topLeftCenter.Y = radius;
            topLeftCenter = SharpDX.Vector2.TransformCoordinate(topLeftCenter, transform);
            SharpDX.Vector2 topEdgeRight;
            topEdgeRight.X = topRightArc[0].X;
            topEdgeRight.Y = topRightArc[0].Y;
            SharpDX.Vector2 topRightCenter;
            topRightCenter.X = size.Width - radius;
            topRightCenter.Y = radius;
            topRightCenter = SharpDX.Vector2.TransformCoordinate(topRightCenter, transform);
            SharpDX.Vector2 bottomLeftCenter;
            bottomLeftCenter.X = radius;
            bottomLeftCenter.Y = size.Height - radius;
            bottomLeftCenter = SharpDX.Vector2.TransformCoordinate(bottomLeftCenter, transform);
            SharpDX.Vector2 bottomEdgeLeft;
            bottomEdgeLeft.X = bottomLeftArc[0].X;
            bottomEdgeLeft.Y = bottomLeftArc[0].Y;
            SharpDX.Vector2 bottomRightCenter;
            bottomRightCenter.X = size.Width - radius;
            bottomRightCenter.Y = size.Height - radius;
            bottomRightCenter = SharpDX.Vector2.TransformCoordinate(bottomRightCenter, transform);
            SharpDX.Vector2 bottomEdgeRight;
            bottomEdgeRight.X = bottomRightArc[quarter].X;
            bottomEdgeRight.Y = bottomRightArc[quarter].Y;
            PointFloat tipBegin = new PointFloat();
            PointFloat tipEnd = new PointFloat();
            // At most one of these flags ends up true. They pick the edge or corner that gets the
            // callout tip, and they stay false for every other style.
            bool topEdge = false, bottomEdge = false, leftEdge = false, rightEdge = false, topLeftCorner = false, topRightCorner = false, bottomLeftCorner = false, bottomRightCorner = false;
            // The line from center to target is tested against the four straight edges first (top,
            // bottom, left, right), then against the corner arcs (top-left, bottom-left,
            // top-right, bottom-right). The first test that reports an intersection wins. For an
            // edge, tipBegin and tipEnd are the edge's end points; for a corner, they are the
            // arc's first and last points.
            if (m_style == AnnotationStyle.RoundedCallout)
            {
                bool found = false;
                if (!found)
                {
                    PointFloat[] segment = new PointFloat[2] { new PointFloat(topEdgeLeft.X, topEdgeLeft.Y), new PointFloat(topEdgeRight.X, topEdgeRight.Y) };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), segment.RDConv()))
                    {
                        tipBegin = segment[0];
                        tipEnd = segment[1];
                        found = true;
                        topEdge = true;
                    }
                }
                if (!found)
                {
                    PointFloat[] segment = new PointFloat[2] { new PointFloat(bottomEdgeLeft.X, bottomEdgeLeft.Y), new PointFloat(bottomEdgeRight.X, bottomEdgeRight.Y) };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), segment.RDConv()))
                    {
                        tipBegin = segment[0];
                        tipEnd = segment[1];
                        found = true;
                        bottomEdge = true;
                    }
                }
                if (!found)
                {
                    PointFloat[] segment = new PointFloat[2] { new PointFloat(leftEdgeTop.X, leftEdgeTop.Y), new PointFloat(leftEdgeBottom.X, leftEdgeBottom.Y) };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), segment.RDConv()))
                    {
                        tipBegin = segment[0];
                        tipEnd = segment[1];
                        found = true;
                        leftEdge = true;
                    }
                }
                if (!found)
                {
                    PointFloat[] segment = new PointFloat[2] { new PointFloat(rightEdgeTop.X, rightEdgeTop.Y), new PointFloat(rightEdgeBottom.X, rightEdgeBottom.Y) };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), segment.RDConv()))
                    {
                        tipBegin = segment[0];
                        tipEnd = segment[1];
                        found = true;
                        rightEdge = true;
                    }
                }
                if (!found)
                {
                    PointFloat[] arcPoints = Tools2D.ConvertVector2ToPointFloatArray(topLeftArc);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), arcPoints.RDConv()))
                    {
                        tipBegin = arcPoints[0];
                        tipEnd = arcPoints[arcLength - 1];
                        found = true;
                        topLeftCorner = true;
                    }
                }
                if (!found)
                {
                    PointFloat[] arcPoints = Tools2D.ConvertVector2ToPointFloatArray(bottomLeftArc);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), arcPoints.RDConv()))
                    {
                        tipBegin = arcPoints[0];
                        tipEnd = arcPoints[arcLength - 1];
                        found = true;
                        bottomLeftCorner = true;
                    }
                }
                if (!found)
                {
                    PointFloat[] arcPoints = Tools2D.ConvertVector2ToPointFloatArray(topRightArc);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), arcPoints.RDConv()))
                    {
                        tipBegin = arcPoints[0];
                        tipEnd = arcPoints[arcLength - 1];
                        found = true;
                        topRightCorner = true;
                    }
                }
                if (!found)
                {
                    PointFloat[] arcPoints = Tools2D.ConvertVector2ToPointFloatArray(bottomRightArc);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center.RDConv(), target.RDConv(), arcPoints.RDConv()))
                    {
                        tipBegin = arcPoints[0];
                        tipEnd = arcPoints[arcLength - 1];
                        found = true;
                        bottomRightCorner = true;
                    }
                }
            }
            // For an edge tip, the tip base is narrowed to half the edge: from the quarter point
            // to the midpoint, or from the midpoint to the three-quarter point, whichever outer
            // point is nearer the target. Comparing squared distances is enough for this and
            // avoids square roots.
            if (bottomEdge || leftEdge || topEdge || rightEdge)
            {
                PointFloat quarterPoint = ChartTools.SolvePointBetweenPointsSimple(tipBegin.RDConv(), tipEnd.RDConv(), 0.25f).RDConv();
                PointFloat halfPoint = ChartTools.SolvePointBetweenPointsSimple(tipBegin.RDConv(), tipEnd.RDConv(), 0.5f).RDConv();
                PointFloat threeQuarterPoint = ChartTools.SolvePointBetweenPointsSimple(tipBegin.RDConv(), tipEnd.RDConv(), 0.75f).RDConv();
                float length1 = (target.X - quarterPoint.X) * (target.X - quarterPoint.X) + (target.Y - quarterPoint.Y) * (target.Y - quarterPoint.Y);
                float length2 = (target.X - threeQuarterPoint.X) * (target.X - threeQuarterPoint.X) + (target.Y - threeQuarterPoint.Y) * (target.Y - threeQuarterPoint.Y);
                if (length1 < length2)
                {
                    tipBegin = quarterPoint;
                    tipEnd = halfPoint;
                }
                else
                {
                    tipBegin = halfPoint;
                    tipEnd = threeQuarterPoint;
                }
            }
            // The fill needs one triangle per arc segment, so four fans use segmentCount
            // triangles, plus six for the top band, bottom band and middle rectangle. For example,
            // segmentCount 16 gives 22 triangles. A corner tip replaces one fan of quarter
            // triangles with two triangles (3*16/4 + 8 = 20). An edge tip adds one triangle (23).
            int triangleCount = segmentCount + 6;
            if (bottomLeftCorner || bottomRightCorner || topLeftCorner || topRightCorner)
            {
                triangleCount = 3 * segmentCount / 4 + 2 + 6;
            }
            else if (bottomEdge || leftEdge || topEdge || rightEdge)
            {
                triangleCount = segmentCount + 6 + 1;
            }
            PointFloat[] fillVertices = null;
            // Each triangle is three consecutive vertices in this list, so the fill is a plain
            // triangle list.
            int vertexCapacity = triangleCount * 3;
            fillVertices = new PointFloat[vertexCapacity];
            int vertexCount = 0;
            // A corner with a tip is replaced by two triangles. The first spans the arc's chord to
            // the corner center, and the second runs from the chord to the target point. Without a
            // tip, the arc is filled as a fan of quarter triangles around the corner center.
            if (topLeftCorner)
            {
                fillVertices[vertexCount].X = tipBegin.X;
                fillVertices[vertexCount++].Y = tipBegin.Y;
                fillVertices[vertexCount].X = tipEnd.X;
                fillVertices[vertexCount++].Y = tipEnd.Y;
                fillVertices[vertexCount].X = topLeftCenter.X;
                fillVertices[vertexCount++].Y = topLeftCenter.Y;
                fillVertices[vertexCount].X = tipBegin.X;
                fillVertices[vertexCount++].Y = tipBegin.Y;
                fillVertices[vertexCount].X = target.X;
                fillVertices[vertexCount++].Y = target.Y;
                fillVertices[vertexCount].X = tipEnd.X;
                fillVertices[vertexCount++].Y = tipEnd.Y;
            }
            else
            {
                for (int k = 0; k < quarter; k++)
                {
                    fillVertices[vertexCount].X = topLeftArc[k].X;
                    fillVertices[vertexCount++].Y = topLeftArc[k].Y;
                    fillVertices[vertexCount].X = topLeftArc[k + 1].X;
                    fillVertices[vertexCount++].Y = topLeftArc[k + 1].Y;
                    fillVertices[vertexCount].X = topLeftCenter.X;
                    fillVertices[vertexCount++].Y = topLeftCenter.Y;
                }
            }
            if (bottomLeftCorner)
            {
                fillVertices[vertexCount].X = tipBegin.X;
                fillVertices[vertexCount++].Y = tipBegin.Y;
                fillVertices[vertexCount].X = tipEnd.X;
                fillVertices[vertexCount++].Y = tipEnd.Y;
                fillVertices[vertexCount].X = bottomLeftCenter.X;
                fillVertices[vertexCount++].Y = bottomLeftCenter.Y;
                fillVertices[vertexCount].X = tipBegin.X;
                fillVertices[vertexCount++].Y = tipBegin.Y;
                fillVertices[vertexCount].X = target.X;
                fillVertices[vertexCount++].Y = target.Y;
                fillVertices[vertexCount].X = tipEnd.X;
                fillVertices[vertexCount++].Y = tipEnd.Y;
            }
            else
            {
                for (int k = 0; k < quarter; k++)
                {
                    fillVertices[vertexCount].X = bottomLeftArc[k].X;
                    fillVertices[vertexCount++].Y = bottomLeftArc[k].Y;
                    fillVertices[vertexCount].X = bottomLeftArc[k + 1].X;
                    fillVertices[vertexCount++].Y = bottomLeftArc[k + 1].Y;
                    fillVertices[vertexCount].X = bottomLeftCenter.X;
                    fillVertices[vertexCount++].Y = bottomLeftCenter.Y;
                }
            }
            if (bottomRightCorner)
            {
                fillVertices[vertexCount].X = tipBegin.X;
                fillVertices[vertexCount++].Y = tipBegin.Y;
                fillVertices[vertexCount].X = tipEnd.X;
                fillVertices[vertexCount++].Y = tipEnd.Y;
                fillVertices[vertexCount].X = bottomRightCenter.X;
                fillVertices[vertexCount++].Y = bottomRightCenter.Y;
                fillVertices[vertexCount].X = tipBegin.X;
                fillVertices[vertexCount++].Y = tipBegin.Y;
                fillVertices[vertexCount].X = target.X;
                fillVertices[vertexCount++].Y = target.Y;
                fillVertices[vertexCount].X = tipEnd.X;
                fillVertices[vertexCount++].Y = tipEnd.Y;
            }
            else
            {
                for (int k = 0; k < quarter; k++)
                {
                    fillVertices[vertexCount].X = bottomRightArc[k].X;
                    fillVertices[vertexCount++].Y = bottomRightArc[k].Y;
                    fillVertices[vertexCount].X = bottomRightArc[k + 1].X;
                    fillVertices[vertexCount++].Y = bottomRightArc[k + 1].Y;
                    fillVertices[vertexCount].X = bottomRightCenter.X;
                    fillVertices[vertexCount++].Y = bottomRightCenter.Y;
                }
            }
            if (topRightCorner)
            {
                fillVertices[vertexCount].X = tipBegin.X;
                fillVertices[vertexCount++].Y = tipBegin.Y;
                fillVertices[vertexCount].X = tipEnd.X;
                fillVertices[vertexCount++].Y = tipEnd.Y;
                fillVertices[vertexCount].X = topRightCenter.X;
                fillVertices[vertexCount++].Y = topRightCenter.Y;
                fillVertices[vertexCount].X = tipBegin.X;
                fillVertices[vertexCount++].Y = tipBegin.Y;
                fillVertices[vertexCount].X = target.X;
                fillVertices[vertexCount++].Y = target.Y;
                fillVertices[vertexCount].X = tipEnd.X;
                fillVertices[vertexCount++].Y = tipEnd.Y;
            }
            else
            {
                for (int k = 0; k < quarter; k++)
                {
                    fillVertices[vertexCount].X = topRightArc[k].X;
                    fillVertices[vertexCount++].Y = topRightArc[k].Y;
                    fillVertices[vertexCount].X = topRightArc[k + 1].X;
                    fillVertices[vertexCount++].Y = topRightArc[k + 1].Y;
                    fillVertices[vertexCount].X = topRightCenter.X;
                    fillVertices[vertexCount++].Y = topRightCenter.Y;
                }
            }
            // Two triangles cover the band between the top edge and y = r, using (r,0), (W-r,0),
            // (W,r) and (0,r). The next two cover the band between y = H-r and the bottom edge,
            // and the last two cover the rectangle between y = r and y = H-r across the full
            // width.
            fillVertices[vertexCount].X = topEdgeLeft.X;
            fillVertices[vertexCount++].Y = topEdgeLeft.Y;
            fillVertices[vertexCount].X = topRightArc[quarter].X;
            fillVertices[vertexCount++].Y = topRightArc[quarter].Y;
            fillVertices[vertexCount].X = topLeftArc[0].X;
            fillVertices[vertexCount++].Y = topLeftArc[0].Y;
            fillVertices[vertexCount].X = topEdgeLeft.X;
            fillVertices[vertexCount++].Y = topEdgeLeft.Y;
            fillVertices[vertexCount].X = topEdgeRight.X;
            fillVertices[vertexCount++].Y = topEdgeRight.Y;
            fillVertices[vertexCount].X = topRightArc[quarter].X;
            fillVertices[vertexCount++].Y = topRightArc[quarter].Y;
            fillVertices[vertexCount].X = bottomLeftArc[quarter].X;
            fillVertices[vertexCount++].Y = bottomLeftArc[quarter].Y;
            fillVertices[vertexCount].X = bottomEdgeRight.X;
            fillVertices[vertexCount++].Y = bottomEdgeRight.Y;
            fillVertices[vertexCount].X = bottomEdgeLeft.X;
            fillVertices[vertexCount++].Y = bottomEdgeLeft.Y;
            fillVertices[vertexCount].X = bottomLeftArc[quarter].X;
            fillVertices[vertexCount++].Y = bottomLeftArc[quarter].Y;
            fillVertices[vertexCount].X = bottomRightArc[0].X;
            fillVertices[vertexCount++].Y = bottomRightArc[0].Y;
            fillVertices[vertexCount].X = bottomEdgeRight.X;
            fillVertices[vertexCount++].Y = bottomEdgeRight.Y;
            fillVertices[vertexCount].X = leftEdgeTop.X;
            fillVertices[vertexCount++].Y = leftEdgeTop.Y;
            fillVertices[vertexCount].X = rightEdgeBottom.X;
            fillVertices[vertexCount++].Y = rightEdgeBottom.Y;
            fillVertices[vertexCount].X = leftEdgeBottom.X;
            fillVertices[vertexCount++].Y = leftEdgeBottom.Y;
            fillVertices[vertexCount].X = leftEdgeTop.X;
            fillVertices[vertexCount++].Y = leftEdgeTop.Y;
            fillVertices[vertexCount].X = rightEdgeTop.X;
            fillVertices[vertexCount++].Y = rightEdgeTop.Y;
            fillVertices[vertexCount].X = rightEdgeBottom.X;
            fillVertices[vertexCount++].Y = rightEdgeBottom.Y;
            // For an edge tip, one extra triangle joins the narrowed tip base to the target. It
            // sits outside the box, so it adds to the shape rather than replacing any part of it.
            if (topEdge)
            {
                fillVertices[vertexCount].X = tipBegin.X;
                fillVertices[vertexCount++].Y = tipBegin.Y;
                fillVertices[vertexCount].X = target.X;
                fillVertices[vertexCount++].Y = target.Y;
                fillVertices[vertexCount].X = tipEnd.X;
                fillVertices[vertexCount++].Y = tipEnd.Y;
            }
            else if (leftEdge)
            {
                fillVertices[vertexCount].X = tipBegin.X;
                fillVertices[vertexCount++].Y = tipBegin.Y;
                fillVertices[vertexCount].X = tipEnd.X;
                fillVertices[vertexCount++].Y = tipEnd.Y;
                fillVertices[vertexCount].X = target.X;
                fillVertices[vertexCount++].Y = target.Y;
            }
            else if (bottomEdge)
            {
                fillVertices[vertexCount].X = tipBegin.X;
                fillVertices[vertexCount++].Y = tipBegin.Y;
                fillVertices[vertexCount].X = tipEnd.X;
                fillVertices[vertexCount++].Y = tipEnd.Y;
                fillVertices[vertexCount].X = target.X;
                fillVertices[vertexCount++].Y = target.Y;
            }
            else if (rightEdge)
            {
                fillVertices[vertexCount].X = tipBegin.X;
                fillVertices[vertexCount++].Y = tipBegin.Y;
                fillVertices[vertexCount].X = target.X;
                fillVertices[vertexCount++].Y = target.Y;
                fillVertices[vertexCount].X = tipEnd.X;
                fillVertices[vertexCount++].Y = tipEnd.Y;
            }
            // Trims the array when fewer vertices were written than triangleCount allowed for, so
            // MakeTriangleDrawData gets no stray zero vertices.
            if (vertexCount != vertexCapacity)
            {
                Array.Resize<PointFloat>(ref fillVertices, vertexCount);
            }
            m_chart.m_rd.MakeTriangleDrawData(ref fillContainer, fillVertices.RDConv(), m_iSelectionColor, true);
            // The outline has four arcs of quarter + 1 points plus one closing point, for example
            // 21 when quarter = 4. A corner tip swaps one arc for three tip points (19), and an
            // edge tip adds three points (24).
            int outlineLength = 8 + 4 * (quarter - 1) + 1;
            if (bottomLeftCorner || bottomRightCorner || topLeftCorner || topRightCorner)
            {
                outlineLength = 3 * (quarter + 1) + 3 + 1;
            }
            else if (bottomEdge || leftEdge || topEdge || rightEdge)
            {
                outlineLength = 4 * (quarter + 1) + 3 + 1;
            }
            PointFloat[] outline = new PointFloat[outlineLength];
            int outlineCount = 0;
            // The outline runs clockwise on screen: top-left arc, top edge, top-right arc, right
            // edge, bottom-right arc, bottom edge, bottom-left arc, left edge. Each arc already
            // runs in this direction, so consecutive points join without reversing.
            if (topLeftCorner)
            {
                outline[outlineCount].X = tipBegin.X;
                outline[outlineCount++].Y = tipBegin.Y;
                outline[outlineCount].X = target.X;
                outline[outlineCount++].Y = target.Y;
                outline[outlineCount].X = tipEnd.X;
                outline[outlineCount++].Y = tipEnd.Y;
            }
            else
            {
                for (int k = 0; k < arcLength; k++)
                {
                    outline[outlineCount].X = topLeftArc[k].X;
                    outline[outlineCount++].Y = topLeftArc[k].Y;
                }
            }
            if (topEdge)
            {
                outline[outlineCount].X = tipBegin.X;
                outline[outlineCount++].Y = tipBegin.Y;
                outline[outlineCount].X = target.X;
                outline[outlineCount++].Y = target.Y;
                outline[outlineCount].X = tipEnd.X;
                outline[outlineCount++].Y = tipEnd.Y;
            }
            if (topRightCorner)
            {
                outline[outlineCount].X = tipBegin.X;
                outline[outlineCount++].Y = tipBegin.Y;
                outline[outlineCount].X = target.X;
                outline[outlineCount++].Y = target.Y;
                outline[outlineCount].X = tipEnd.X;
                outline[outlineCount++].Y = tipEnd.Y;
            }
            else
            {
                for (int k = 0; k < arcLength; k++)
                {
                    outline[outlineCount].X = topRightArc[k].X;
                    outline[outlineCount++].Y = topRightArc[k].Y;
                }
            }
            if (rightEdge)
            {
                outline[outlineCount].X = tipBegin.X;
                outline[outlineCount++].Y = tipBegin.Y;
                outline[outlineCount].X = target.X;
                outline[outlineCount++].Y = target.Y;
                outline[outlineCount].X = tipEnd.X;
                outline[outlineCount++].Y = tipEnd.Y;
            }
            if (bottomRightCorner)
            {
                outline[outlineCount].X = tipBegin.X;
                outline[outlineCount++].Y = tipBegin.Y;
                outline[outlineCount].X = target.X;
                outline[outlineCount++].Y = target.Y;
                outline[outlineCount].X = tipEnd.X;
                outline[outlineCount++].Y = tipEnd.Y;
            }
            else
            {
                for (int k = 0; k < arcLength; k++)
                {
                    outline[outlineCount].X = bottomRightArc[k].X;
                    outline[outlineCount++].Y = bottomRightArc[k].Y;
                }
            }
            // The bottom and left edges are traversed against the direction their tip points were
            // taken in (left to right, top to bottom). Because of that, tipEnd comes before
            // tipBegin here.
            if (bottomEdge)
            {
                outline[outlineCount].X = tipEnd.X;
                outline[outlineCount++].Y = tipEnd.Y;
                outline[outlineCount].X = target.X;
                outline[outlineCount++].Y = target.Y;
                outline[outlineCount].X = tipBegin.X;
                outline[outlineCount++].Y = tipBegin.Y;
            }
            if (bottomLeftCorner)
            {
                outline[outlineCount].X = tipBegin.X;
                outline[outlineCount++].Y = tipBegin.Y;
                outline[outlineCount].X = target.X;
                outline[outlineCount++].Y = target.Y;
                outline[outlineCount].X = tipEnd.X;
                outline[outlineCount++].Y = tipEnd.Y;
            }
            else
            {
                for (int k = 0; k < arcLength; k++)
                {
                    outline[outlineCount].X = bottomLeftArc[k].X;
                    outline[outlineCount++].Y = bottomLeftArc[k].Y;
                }
            }
            if (leftEdge)
            {
                outline[outlineCount].X = tipEnd.X;
                outline[outlineCount++].Y = tipEnd.Y;
                outline[outlineCount].X = target.X;
                outline[outlineCount++].Y = target.Y;
                outline[outlineCount].X = tipBegin.X;
                outline[outlineCount++].Y = tipBegin.Y;
            }
            // Repeats the first point so the polyline closes on itself.
            outline[outlineCount].X = outline[0].X;
            outline[outlineCount++].Y = outline[0].Y;
            // Only a visible border produces line data and updates the layout bounds from the
            // outline.
            if (m_bBorderVisible)
            {
                borderContainer = m_chart.m_rd.MakeLineDrawData(outline.RDConv(), false, (float)m_lineStyleBorder.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(m_lineStyleBorder.m_enumPattern), m_lineStyleBorder.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyleBorder.m_enumAntiAliasing, m_lineStyleBorder.m_color.ToArgb(), m_lineStyleBorder.m_lineState, true, false, true);
                MakeBorderFillRectangle(outline);
            }
        }

        /// <summary>
        /// Scans the points for their axis-aligned bounding box and grows it by the border width on
        /// every side. The result is stored in m_layoutState. For example, x from 10 to 110 with
        /// width 2 gives left 8 and width 104.
        /// </summary>
        private void MakeBorderFillRectangle(PointFloat[] points)
        {
            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;
            int count = points.Length;
            for (int k = 0; k < count; k++)
            {
                if (points[k].X < minX)
                {
                    minX = points[k].X;
                }
                if (maxX < points[k].X)
                {
                    maxX = points[k].X;
                }
                if (points[k].Y < minY)
                {
                    minY = points[k].Y;
                }
                if (maxY < points[k].Y)
                {
                    maxY = points[k].Y;
                }
            }
            float width = (float)m_lineStyleBorder.m_dWidth;
            m_layoutState = new RectangleRD(minX - width, minY - width, maxX - minX + width * 2, maxY - minY + width * 2);
        }
        /// <summary>
        /// Returns without doing anything when there is no chart or no m_rd. It measures only when
        /// m_rdGDI exists, and BuildDrawDataGDI makes the same check again before it builds
        /// anything.
        /// </summary>
        internal void RebuildDrawDataGDI(double valueX, double valueY, int locationIndex)
        {
            if (m_chart == null || m_chart.m_rd == null)
            {
                return;
            }
            // The old draw data for this location is freed first, so the build below replaces it
            // rather than adding to it.
            FreeDrawDataSet(locationIndex, true);
            if (m_chart.m_rdGDI != null)
            {
                MeasureAnnotation(true);
            }
            // drawArrow and drawShape come from this call and decide whether BuildDrawDataGDI
            // creates the arrow line and the shape data.
            CalculateDrawArrowAndMainBoxFlags(out var drawArrow, out var drawShape, valueX, valueY, locationIndex);
            PointFloat pnLocation;
            PointFloat point = default(PointFloat);
            PointFloat axisPoint = default(PointFloat);
            PointDoubleXY savedLocation = new PointDoubleXY();
            // In axis-value mode, the box point is taken from the axes before muelr runs. m_pnLocationAsAxisValueForGDI is
            // saved at the same time.
            if (m_locationCoordSystem == CoordinateSystem.AxisValues && m_axisX != null && m_axisY != null)
            {
                axisPoint.X = m_axisX.mtyav(m_pnLocationAsAxisValueForGDI.X, valueX, valueY);
                axisPoint.Y = m_axisY.ValueToCoordNonDPI(m_pnLocationAsAxisValueForGDI.Y);
                savedLocation.X = m_pnLocationAsAxisValueForGDI.X;
                savedLocation.Y = m_pnLocationAsAxisValueForGDI.Y;
            }
            // pnLocation is the arrow target and point is the box position. They go to
            // BuildDrawDataGDI as targetPoint and boxPoint, and the next fields store them as
            // target and location coordinates.
            CalculateCoordinatesAndSizes(valueX, valueY, locationIndex, out pnLocation, out point, out var size, out var renderedSize, true);
            // muelr's box point is replaced by the axis point captured earlier, and m_pnLocationAsAxisValueForGDI is
            // restored. Whatever muelr did to them is undone, so the position stays fixed to the
            // axis values.
            if (m_locationCoordSystem == CoordinateSystem.AxisValues && m_axisX != null && m_axisY != null)
            {
                point = axisPoint;
                m_pnLocationAsAxisValueForGDI.X = savedLocation.X;
                m_pnLocationAsAxisValueForGDI.Y = savedLocation.Y;
            }
            // Location 0 and the other location keep separate fields. Every per-location value
            // written here is read back by BuildDrawDataGDI through the same index.
            if (locationIndex == 0)
            {
                m_pnRenderLocationCoord0.X = point.X;
                m_pnRenderLocationCoord0.Y = point.Y;
                m_pnRenderTargetCoord0.X = pnLocation.X;
                m_pnRenderTargetCoord0.Y = pnLocation.Y;
                m_renderFillSize0 = renderedSize;
            }
            else
            {                
                m_pnRenderLocationCoord1.X = point.X;
                m_pnRenderLocationCoord1.Y = point.Y;
                m_pnRenderTargetCoord1.X = pnLocation.X;
                m_pnRenderTargetCoord1.Y = pnLocation.Y;
                m_renderFillSize1 = renderedSize;
            }
            // Disposed only after its values have been copied back into
            // m_pnLocationAsAxisValueForGDI.
            savedLocation.Dispose();
            BuildDrawDataGDI(locationIndex, drawArrow, drawShape, pnLocation, point, size, renderedSize);
        }
        /// <summary>
        /// Can be called without RebuildDrawDataGDI, in which case boxPoint, size and renderedSize
        /// are taken as given. Cached viewport data is freed even when the method returns early
        /// because m_rdGDI is missing.
        /// </summary>
        internal void BuildDrawDataGDI(int locationIndex, bool drawArrow, bool drawShape, PointFloat targetPoint, PointFloat boxPoint, SizeFloat size, SizeFloat renderedSize)
        {
            FreeCachedViewportData(true);
            if (m_chart == null || m_chart.m_rdGDI == null)
            {
                return;
            }
            // m_pnRenderFillAnchor starts out as the configured anchor. Callouts may move it below so that it
            // stays at the same point when the rendered size grows.
            m_pnRenderFillAnchor.X = (float)m_pnAnchor.m_dX;
            m_pnRenderFillAnchor.Y = (float)m_pnAnchor.m_dY;
            if (locationIndex == 0)
            {
                m_pnRenderLocationCoord0 = boxPoint;
                m_renderSizeBox0 = size;
                // Only location 0 pushes its box size to SizeProperty. SetCurrentValue changes the
                // value without replacing a binding on the property.
                SetCurrentValue(SizeProperty, m_renderSizeBox0);
                m_renderFillSize0 = renderedSize;
            }
            else
            {
                m_pnRenderLocationCoord1 = boxPoint;
                m_renderSizeBox1 = size;
                m_renderFillSize1 = renderedSize;
            }
            if (drawArrow)
            {
                // A value of 0 means not yet computed. The square root of the end aspect ratio is
                // then computed once and kept for later calls.
                if (m_dArrowEndSqrtAspectRatio == 0.0)
                {
                    m_dArrowEndSqrtAspectRatio = (float)Math.Sqrt(m_dArrowEndAspectRatio);
                }
                // The arrow runs from the box position to the target. Its line and both tip shapes
                // are written to their fields through out parameters.
                m_chart.m_rdGDI.CreateArrowLine(new PointFloat[2]
                {
                    new PointFloat(boxPoint.X, boxPoint.Y),
                    new PointFloat(targetPoint.X, targetPoint.Y)
                }.RDConv(), m_lineStyleArrow, m_arrowStyleBegin, m_arrowStyleEnd, out m_ddGDIArrowLineDrawData, out m_ddGDIArrowBeginTip, out m_ddGDIArrowEndTip);
            }
            // The box corners in local space are (0,0), (W,0), (0,H) and (W,H). This order is not
            // a path around the box: index 1 with index 3 gives the right side, and index 0 with
            // index 1 gives the top side.
            SharpDX.Vector2 origin = default(SharpDX.Vector2);
            origin.X = 0f;
            origin.Y = 0f;
            SharpDX.Vector2 widthCorner = default(SharpDX.Vector2);
            widthCorner.X = size.Width;
            widthCorner.Y = 0f;
            SharpDX.Vector2 heightCorner = default(SharpDX.Vector2);
            heightCorner.X = 0f;
            heightCorner.Y = size.Height;
            SharpDX.Vector2 farCorner = default(SharpDX.Vector2);
            farCorner.X = size.Width;
            farCorner.Y = size.Height;
            SharpDX.Vector2 center = default(SharpDX.Vector2);
            center.X = (origin.X + widthCorner.X) / 2f;
            center.Y = (origin.Y + heightCorner.Y) / 2f;
            // The anchor is a fraction of the size, so it is translated to the origin before
            // rotating. This makes the rotation turn the box about its anchor. For anchor
            // (0.5,0.5) and size 100 x 40, the shift is (-50,-20), so the box center lands exactly
            // on boxPoint.
            SharpDX.Matrix anchorTranslation = SharpDX.Matrix.Translation((float)(-m_pnAnchor.m_dX * size.Width), (float)(-m_pnAnchor.m_dY * size.Height), 0f);
            SharpDX.Matrix rotation = SharpDX.Matrix.Identity;
            if (m_dAngle != 0.0)
            {
                // The angle in degrees is negated before it becomes a Z rotation.
                rotation = SharpDX.Matrix.RotationZ((float)(0.0 - MathRoutines.DegreesAsRadians(m_dAngle)));
            }
            SharpDX.Matrix translation = SharpDX.Matrix.Translation(boxPoint.X, boxPoint.Y, 0f);
            SharpDX.Matrix matrix = anchorTranslation * rotation * translation;
            SharpDX.Vector2[] corners = new SharpDX.Vector2[4]
            {
                origin,
                widthCorner,
                heightCorner,
                farCorner
            };
            PointFloat[] cornerPoints = new PointFloat[4];
            SharpDX.Vector2.TransformCoordinate(corners, ref matrix, corners);
            for (int k = 0; k < 4; k++)
            {
                cornerPoints[k].X = corners[k].X;
                cornerPoints[k].Y = corners[k].Y;
            }
            // The local center (W/2, H/2) goes through the same matrix and is kept per location.
            center = SharpDX.Vector2.TransformCoordinate(center, matrix);
            PointFloat centerPoint = new PointFloat(center.X, center.Y);
            if (locationIndex == 0)
            {
                m_pnRenderBoxCenter0 = centerPoint;
            }
            else
            {
                m_pnRenderBoxCenter1 = centerPoint;
            }
            if (drawShape)
            {               
                // Each style group builds its own fill stencil and border. A style outside these
                // groups leaves both fields as they were, including the null set by
                // FreeCachedViewportData, if that call sets it.
                if (m_style == AnnotationStyle.Rectangle || m_style == AnnotationStyle.RectangleArrow || m_style == AnnotationStyle.Callout)
                {
                    MakeBoxAnnotationDrawDataGDI(matrix, centerPoint, corners, out m_ddGDIFillStencil, out m_ddGDIBorder);
                }
                else if (m_style == AnnotationStyle.RoundedRectangle || m_style == AnnotationStyle.RoundedRectangleArrow || m_style == AnnotationStyle.RoundedCallout)
                {
                    MakeRoundedAnnotationDrawDataGDI(matrix, centerPoint, corners, out m_ddGDIFillStencil, out m_ddGDIBorder);
                }
                else if (m_style == AnnotationStyle.Ellipse || m_style == AnnotationStyle.EllipseArrow)
                {
                    MakeEllipseAnnotationDrawDataGDI(matrix, centerPoint, corners, out m_ddGDIFillStencil, out m_ddGDIBorder);
                }
                else if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                {
                    MakeTriangleAnnotationDrawDataGDI(matrix, centerPoint, corners, out m_ddGDIFillStencil, out m_ddGDIBorder);
                }
                // For callouts, the vector from the center to the target is projected onto the
                // vectors from the center to the right side's midpoint and to the top side's
                // midpoint. These vectors follow the box's rotation. Each ratio is then measured
                // in half-widths or half-heights, and a magnitude above 1 means the target lies
                // outside that side.
                if (m_style == AnnotationStyle.RoundedCallout || m_style == AnnotationStyle.Callout)
                {
                    SharpDX.Vector2 toTarget = default(SharpDX.Vector2);
                    toTarget.X = targetPoint.X - center.X;
                    toTarget.Y = targetPoint.Y - center.Y;
                    SharpDX.Vector2 sideMid = default(SharpDX.Vector2);
                    sideMid.X = (corners[3].X + corners[1].X) / 2f;
                    sideMid.Y = (corners[3].Y + corners[1].Y) / 2f;
                    SharpDX.Vector2 toSideMid = default(SharpDX.Vector2);
                    toSideMid.X = sideMid.X - center.X;
                    toSideMid.Y = sideMid.Y - center.Y;
                    float horizontalRatio = Tools2D.CalculateScalarVectorProjection(toTarget, toSideMid);
                    SharpDX.Vector2 horizontalProjection = default(SharpDX.Vector2);
                    horizontalProjection.X = horizontalRatio * toSideMid.X;
                    horizontalProjection.Y = horizontalRatio * toSideMid.Y;
                    SharpDX.Vector2 edgeMid = default(SharpDX.Vector2);
                    edgeMid.X = (corners[0].X + corners[1].X) / 2f;
                    edgeMid.Y = (corners[0].Y + corners[1].Y) / 2f;
                    SharpDX.Vector2 toEdgeMid = default(SharpDX.Vector2);
                    toEdgeMid.X = edgeMid.X - center.X;
                    toEdgeMid.Y = edgeMid.Y - center.Y;
                    float verticalRatio = Tools2D.CalculateScalarVectorProjection(toTarget, toEdgeMid);
                    SharpDX.Vector2 verticalProjection = default(SharpDX.Vector2);
                    verticalProjection.X = verticalRatio * toEdgeMid.X;
                    verticalProjection.Y = verticalRatio * toEdgeMid.Y;
                    float halfWidth = size.Width / 2f;
                    // A target past the right side widens the fill by the overshoot in
                    // half-widths. For example, width 100 and ratio 1.6 add 30. The anchor
                    // fraction is rescaled so its distance from the left edge stays fixed: anchor
                    // 0.5 becomes 50 / 130, about 0.385.
                    if (horizontalRatio > 1f)
                    {
                        renderedSize.Width += (horizontalRatio - 1f) * halfWidth;
                        if (renderedSize.Width != 0f)
                        {
                            m_pnRenderFillAnchor.X = (float)(m_pnAnchor.m_dX * size.Width / renderedSize.Width);
                        }
                    }
                    else if (horizontalRatio < -1f)
                    {
                        float overshoot = horizontalRatio * -1f;
                        renderedSize.Width += (overshoot - 1f) * halfWidth;
                        if (renderedSize.Width != 0f)
                        {
                            m_pnRenderFillAnchor.X = (float)(1.0 - (1.0 - m_pnAnchor.m_dX) * size.Width / renderedSize.Width);
                        }
                    }
                    float halfHeight = size.Height / 2f;
                    // A positive vertical ratio points toward the top side. The fill then grows
                    // upward, and the anchor keeps its distance from the bottom edge.
                    if (verticalRatio > 1f)
                    {
                        renderedSize.Height += (verticalRatio - 1f) * halfHeight;
                        if (renderedSize.Height != 0f)
                        {
                            m_pnRenderFillAnchor.Y = (float)(1.0 - (1.0 - m_pnAnchor.m_dY) * size.Height / renderedSize.Height);
                        }
                    }
                    else if (verticalRatio < -1f)
                    {
                        float overshoot = verticalRatio * -1f;
                        renderedSize.Height += (overshoot - 1f) * halfHeight;
                        if (renderedSize.Height != 0f)
                        {
                            m_pnRenderFillAnchor.Y = (float)(size.Height * m_pnAnchor.m_dY / renderedSize.Height);
                        }
                    }
                    // The widened fill size replaces the value stored earlier for this location.
                    if (locationIndex == 0)
                    {
                        m_renderFillSize0 = renderedSize;
                    }
                    else
                    {
                        m_renderFillSize1 = renderedSize;
                    }
                }
            }
            // The shadow is the fill stencil's triangle list moved by the shadow offset. It is
            // built only when the stencil has points. The `as` cast leaves
            // m_ddGDIShadowFillStencil null if the created container is not a RenderPrimitive.
            if (m_ddGDIFillStencil != null && m_ddGDIFillStencil.Points != null && m_ddGDIFillStencil.Points.Count > 0)
            {

                float offsetX = m_shadow.m_offset.m_iX;
                float offsetY = m_shadow.m_offset.m_iY;
                int count = m_ddGDIFillStencil.Points.Count;
                PointFloat[] shadowPoints = new PointFloat[count];
                if (0 < count)
                {
                    ElvaRo.RenderingDefinitions.PointFloat[] borderPoints = m_ddGDIFillStencil.Points.ToArray();
                    for (int k = 0; k < count; k++)
                    {
                        shadowPoints[k].X = borderPoints[k].X + offsetX;
                        shadowPoints[k].Y = borderPoints[k].Y + offsetY;
                    }
                }
                global::ElvaRo.RenderingEngine.DrawData shadowContainer = null;
                m_chart.m_rdGDI.CreateTriangles(ref shadowContainer, shadowPoints.RDConv(), ColorRD.FromArgb(m_iSelectionColor), false);
                m_ddGDIShadowFillStencil = shadowContainer as global::RenderPrimitive;               
            }
            // The text position comes from the unwidened box size, the anchor and the angle.
            // Callout widening therefore does not move the text.
            Tools2D.CalcLabelTextLocationForRotatedRect(size, boxPoint, new PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY), m_textStyle.m_enumHorizAlign, m_textStyle.m_enumVertAlign, m_dAngle, m_iAutoSizePadding, out var textLocation, out var textOrigin);
            if (locationIndex == 0)
            {
                m_pnTextLocation0 = textLocation;
                m_pnTextAnchor0 = textOrigin;
            }
            else
            {
                m_pnTextLocation1 = textLocation;
                m_pnTextAnchor1 = textOrigin;
            }
            // Marks this location's draw data as rebuilt, for code that reads m_aIsDrawDataDirty.
            m_aIsDrawDataDirty[locationIndex] = true;
        }
    }
}
