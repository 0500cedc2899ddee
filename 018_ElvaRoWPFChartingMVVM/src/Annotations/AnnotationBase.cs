/*
 * Builds the fill and border render primitives for annotation shapes: a rectangle that can carry a
 * callout wedge, a rounded rectangle that can carry one, an ellipse, and a triangle. Each method
 * returns its primitives through out parameters and leaves both null when amtbt or amtbt.amxhg is
 * missing. Fill geometry is a flat list of triangle vertices, three per triangle, passed to
 * amxhg.CreateTriangles with a colour made from anfsy. The border is a closed polyline passed to
 * CreateLine with m_lineStyleBorder, and it is built only when m_bBorderVisible is set. The
 * callout variants read the shared tip point anfsi, the style m_style and, for the rounded and
 * elliptic shapes, the box size anfsd.
 */
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using SharpDX;
using System;
using System.Windows;
using System.Xml.Serialization;
using LRD = ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    public abstract partial class AnnotationBase : DraggableObject, IDDContainer
    {
        /// <summary>
        /// Draws a rectangle whose corners are read as given from corners[0..3], in the 0-1 over
        /// 2-3 layout marked below. When m_style is Callout it also adds a wedge from one side to
        /// the tip anfsi. The fill is two triangles plus an optional wedge triangle. The border
        /// walks the corners in the order 0, 1, 3, 2 and back to 0, with the wedge spliced into the
        /// side it leaves from.
        /// </summary>
        private void anfuv(SharpDX.Matrix transform, ElvaRo.RenderingDefinitions.PointFloat center, SharpDX.Vector2[] corners, out RenderPrimitive fill, out RenderPrimitive border)
        {
            // The out parameters are set before the guard, so an early return still hands back two
            // nulls.
            fill = null;
            border = null;
            // At most one side flag ends up true, because each later side test runs only while
            // found is still false.
            ElvaRo.RenderingDefinitions.PointFloat calloutStart = new ElvaRo.RenderingDefinitions.PointFloat();
            ElvaRo.RenderingDefinitions.PointFloat calloutEnd = new ElvaRo.RenderingDefinitions.PointFloat();
            bool onTop = false;
            bool onBottom = false;
            bool onLeft = false;
            bool onRight = false;
            bool found = false;
            // With no amtbt or no amxhg there is nothing to create primitives with, so both
            // outputs stay null.
            if (amtbt == null || amtbt.amxhg == null)
            {
                return;
            }
            //0--1
            //|  |
            //2--3
            if (this.m_style == ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationStyle.Callout)
            {
                // anfsi is the callout tip. Every side test and the wedge triangle use it.
                ElvaRo.RenderingDefinitions.PointFloat target = this.anfsi;
                if (!found)
                {
                    // The sides are tried in the order top, bottom, left, right. The first side
                    // for which MathRoutines.amzag returns true wins, so if several sides would
                    // pass, top beats bottom, bottom beats left, and left beats right.
                    ElvaRo.RenderingDefinitions.PointFloat[] topEdge = new ElvaRo.RenderingDefinitions.PointFloat[] {
                        new ElvaRo.RenderingDefinitions.PointFloat(corners[0].X, corners[0].Y),
                        new ElvaRo.RenderingDefinitions.PointFloat(corners[1].X, corners[1].Y)
                    };
                    if (ElvaRo.WPF.ChartingMVVM.Annotations.MathRoutines.amzag(center, target, topEdge))
                    {
                        calloutStart = topEdge[0];
                        calloutEnd = topEdge[1];
                        found = true;
                        onTop = true;
                    }
                }
                if (!found)
                {
                    // The bottom side runs from corner 2 to corner 3. It is tested only if the top
                    // side failed.
                    ElvaRo.RenderingDefinitions.PointFloat[] bottomEdge = new ElvaRo.RenderingDefinitions.PointFloat[] {
                        new ElvaRo.RenderingDefinitions.PointFloat(corners[2].X, corners[2].Y),
                        new ElvaRo.RenderingDefinitions.PointFloat(corners[3].X, corners[3].Y)
                    };
                    if (ElvaRo.WPF.ChartingMVVM.Annotations.MathRoutines.amzag(center, target, bottomEdge))
                    {
                        calloutStart = bottomEdge[0];
                        calloutEnd = bottomEdge[1];
                        found = true;
                        onBottom = true;
                    }
                }
                if (!found)
                {
                    // The left side runs from corner 0 down to corner 2.
                    ElvaRo.RenderingDefinitions.PointFloat[] leftEdge = new ElvaRo.RenderingDefinitions.PointFloat[] {
                        new ElvaRo.RenderingDefinitions.PointFloat(corners[0].X, corners[0].Y),
                        new ElvaRo.RenderingDefinitions.PointFloat(corners[2].X, corners[2].Y)
                    };
                    if (ElvaRo.WPF.ChartingMVVM.Annotations.MathRoutines.amzag(center, target, leftEdge))
                    {
                        calloutStart = leftEdge[0];
                        calloutEnd = leftEdge[1];
                        found = true;
                        onLeft = true;
                    }
                }
                if (!found)
                {
                    // The right side runs from corner 1 down to corner 3. It is the last chance;
                    // if it fails, no wedge is drawn, even in Callout style.
                    ElvaRo.RenderingDefinitions.PointFloat[] rightEdge = new ElvaRo.RenderingDefinitions.PointFloat[] {
                        new ElvaRo.RenderingDefinitions.PointFloat(corners[1].X, corners[1].Y),
                        new ElvaRo.RenderingDefinitions.PointFloat(corners[3].X, corners[3].Y)
                    };
                    if (ElvaRo.WPF.ChartingMVVM.Annotations.MathRoutines.amzag(center, target, rightEdge))
                    {
                        calloutStart = rightEdge[0];
                        calloutEnd = rightEdge[1];
                        found = true;
                        onRight = true;
                    }
                }
                // Shrinks the wedge base to half the side: either the first quarter-to-half
                // segment or the half-to-three-quarter segment, whichever end lies nearer the tip.
                // For example, if amwsr gives (25,0), (50,0) and (75,0) and the tip is at (10,50),
                // the squared distances are 2725 and 6725, so the base becomes (25,0) to (50,0).
                if (onBottom | onLeft | onTop | onRight)
                {
                    ElvaRo.RenderingDefinitions.PointFloat quarter = ElvaRo.WPF.ChartingMVVM.Annotations.ChartTools.amwsr(calloutStart, calloutEnd, 0.25f);
                    ElvaRo.RenderingDefinitions.PointFloat half = ElvaRo.WPF.ChartingMVVM.Annotations.ChartTools.amwsr(calloutStart, calloutEnd, 0.5f);
                    ElvaRo.RenderingDefinitions.PointFloat threeQuarters = ElvaRo.WPF.ChartingMVVM.Annotations.ChartTools.amwsr(calloutStart, calloutEnd, 0.75f);
                    float quarterDistance = (anfsi.X - quarter.X) * (anfsi.X - quarter.X) + (anfsi.Y - quarter.Y) * (anfsi.Y - quarter.Y);
                    float threeQuartersDistance = (anfsi.X - threeQuarters.X) * (anfsi.X - threeQuarters.X) + (anfsi.Y - threeQuarters.Y) * (anfsi.Y - threeQuarters.Y);
                    // Squared distances are compared directly because the square root would not
                    // change the order. A tie falls to the else branch and picks the
                    // half-to-three-quarter segment.
                    if (quarterDistance < threeQuartersDistance)
                    {
                        calloutStart = quarter;
                        calloutEnd = half;
                    }
                    else
                    {
                        calloutStart = half;
                        calloutEnd = threeQuarters;
                    }
                }
            }
            // Six vertices make the two triangles 0-3-2 and 0-1-3 that cover the rectangle.
            int fillPointCount = 6; //base (4 square vertexes to 6 triangle vertexes)
            // Three vertices are reserved only when a side was found. The side flags that append
            // the wedge are set only in that case, so the array size and the writes stay equal.
            if (this.m_style == ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationStyle.Callout & found)
            {
                fillPointCount += 3;
            }
            ElvaRo.RenderingDefinitions.PointFloat[] fillPoints = new ElvaRo.RenderingDefinitions.PointFloat[fillPointCount];
            int fillIndex = 0;
            // First triangle: corners 0, 3, 2.
            fillPoints[fillIndex].X = corners[0].X;
            fillPoints[fillIndex++].Y = corners[0].Y;
            fillPoints[fillIndex].X = corners[3].X;
            fillPoints[fillIndex++].Y = corners[3].Y;
            fillPoints[fillIndex].X = corners[2].X;
            fillPoints[fillIndex++].Y = corners[2].Y;
            fillPoints[fillIndex].X = corners[0].X;
            fillPoints[fillIndex++].Y = corners[0].Y;
            // Second triangle: corners 0, 1, 3, sharing the 0-3 diagonal with the first.
            fillPoints[fillIndex].X = corners[1].X;
            fillPoints[fillIndex++].Y = corners[1].Y;
            fillPoints[fillIndex].X = corners[3].X;
            fillPoints[fillIndex++].Y = corners[3].Y;
            // Wedge triangle. Bottom and left use the order start, end, tip; top and right use
            // start, tip, end. When no side was found, neither branch runs and only the six
            // rectangle vertices are sent.
            if (onBottom | onLeft)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = anfsi.X;
                fillPoints[fillIndex++].Y = anfsi.Y;
            }
            else if (onTop | onRight)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = anfsi.X;
                fillPoints[fillIndex++].Y = anfsi.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            // primitive goes in as null by ref. The as cast leaves fill null if the object created
            // is not a RenderPrimitive.
            global::ElvaRo.RenderingEngine.DrawData primitive = null;
            amtbt.amxhg.CreateTriangles(ref primitive, fillPoints, LRD.ColorRD.FromArgb(anfsy), false);
            fill = primitive as RenderPrimitive;

            // When the border is hidden, border stays null and only the fill is returned.
            if (this.m_bBorderVisible)
            {
                // Five points are the four corners plus a repeat of corner 0, which closes the
                // loop. A wedge adds start, tip and end.
                int borderPointCount = 5;  //last is closing point (rectangle)
                if (this.m_style == ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationStyle.Callout & found)
                {
                    borderPointCount += 3;
                }
                ElvaRo.RenderingDefinitions.PointFloat[] borderPoints = new ElvaRo.RenderingDefinitions.PointFloat[borderPointCount];
                int borderIndex = 0;
                // The path runs 0, 1, 3, 2, 0. The wedge is inserted right after the corner where
                // the path enters the chosen side.
                borderPoints[borderIndex].X = corners[0].X;
                borderPoints[borderIndex++].Y = corners[0].Y;
                // The top side was stored from corner 0 to corner 1, the same way the path walks
                // it, so the order is start, tip, end.
                if (onTop)
                {
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                    borderPoints[borderIndex].X = anfsi.X;
                    borderPoints[borderIndex++].Y = anfsi.Y;
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                }
                borderPoints[borderIndex].X = corners[1].X;
                borderPoints[borderIndex++].Y = corners[1].Y;
                // The right side was stored from corner 1 to corner 3, matching the path, so the
                // order is again start, tip, end.
                if (onRight)
                {
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                    borderPoints[borderIndex].X = anfsi.X;
                    borderPoints[borderIndex++].Y = anfsi.Y;
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                }
                borderPoints[borderIndex].X = corners[3].X;
                borderPoints[borderIndex++].Y = corners[3].Y;
                // The bottom side was stored from corner 2 to 3, but the path goes from 3 to 2, so
                // the points are written end, tip, start.
                if (onBottom)
                {
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                    borderPoints[borderIndex].X = anfsi.X;
                    borderPoints[borderIndex++].Y = anfsi.Y;
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                }
                borderPoints[borderIndex].X = corners[2].X;
                borderPoints[borderIndex++].Y = corners[2].Y;
                // The left side was stored from corner 0 to 2, but the path climbs from 2 back to
                // 0, so the order is reversed here too.
                if (onLeft)
                {
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                    borderPoints[borderIndex].X = anfsi.X;
                    borderPoints[borderIndex++].Y = anfsi.Y;
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                }
                //closing point
                borderPoints[borderIndex].X = corners[0].X;
                borderPoints[borderIndex++].Y = corners[0].Y;
                // The first and last points are both corner 0, which closes the outline.
                border = amtbt.amxhg.CreateLine(borderPoints, false, m_lineStyleBorder, true);
            }
        }
        /// <summary>
        /// Draws a rounded rectangle. It is laid out in local box coordinates from (0,0) to
        /// (anfsd.Width, anfsd.Height) and mapped through transform. When m_style is
        /// RoundedCallout, it adds a wedge to the tip anfsi from either a straight edge or a whole
        /// corner arc. The fill is corner fans, two strips, a middle block and the optional wedge.
        /// The border walks the four arcs with the wedge spliced in.
        /// </summary>
        private void anfuw(SharpDX.Matrix transform, ElvaRo.RenderingDefinitions.PointFloat center, SharpDX.Vector2[] corners, out RenderPrimitive fill, out RenderPrimitive border)
        {
            fill = null;
            border = null;
            if (amtbt == null || amtbt.amxhg == null)
            {
                return;
            }
            // The radius is clamped so that two arcs fit across each dimension. For example, a
            // width of 30, a height of 10 and a radius of 8 give a radius of 5, because 10 < 16.
            float radius = this.m_iCornerRoundRadius;
            if (this.anfsd.Width < 2f * radius)
            {
                radius = this.anfsd.Width / 2f;
            }
            if (this.anfsd.Height < 2f * radius)
            {
                radius = this.anfsd.Height / 2f;
            }
            // The segment count grows with the square root of the radius and is then pushed up to
            // the next multiple of 4. For r=5: sqrt(10) truncates to 3, giving 4+6=10, and
            // 10+4-2=12, so 3 segments per corner. A count that is already a multiple of 4 still
            // gains 4: r=8 gives 12, which becomes 16. With r=0 the count is 8.
            int segmentCount = 4 + 2 * (int)Math.Sqrt(2 * radius);
            segmentCount = segmentCount + 4 - segmentCount % 4;
            int segmentsPerCorner = segmentCount / 4;
            // Builds a full circle of radius r around the origin. Point k sits at angle
            // k·2π/segmentCount. The rotation is updated after each use, so point 0 is (r,0).
            // SharpDX's row-vector RotationZ turns +x toward +y.
            Vector2 radiusVector = new Vector2(radius, 0);
            Matrix rotation = Matrix.Identity;
            Vector2[] circle = new Vector2[segmentCount];
            for (int segment = 0; segment < segmentCount; segment++)
            {
                circle[segment] = Vector2.TransformCoordinate(radiusVector, rotation);
                rotation = Matrix.RotationZ((segment + 1) * 2 * (float)Math.PI / segmentCount);
            }
            // Each arc holds one point more than its segment count, so neighbouring arcs share an
            // end point and leave no gap.
            int arcLength = segmentsPerCorner + 1;
            // Angles 0 to 90 degrees run from +x toward +y. With y growing downward this is the
            // bottom-right quarter.
            Vector2[] arcBottomRight = new Vector2[arcLength];
            Array.Copy(circle, 0, arcBottomRight, 0, arcLength);
            Vector2[] arcBottomLeft = new Vector2[arcLength];
            // Angles 90 to 180 degrees: the bottom-left quarter.
            Array.Copy(circle, segmentsPerCorner, arcBottomLeft, 0, arcLength);
            Vector2[] arcTopLeft = new Vector2[arcLength];
            // Angles 180 to 270 degrees: the top-left quarter.
            Array.Copy(circle, 2 * segmentsPerCorner, arcTopLeft, 0, arcLength);
            Vector2[] arcTopRight = new Vector2[arcLength];
            // Angles 270 to 360 degrees. Only segmentsPerCorner points can be copied, because
            // index 4·segmentsPerCorner lies past the end of circle. The closing point is taken
            // from circle[0], which is angle 0 again.
            Array.Copy(circle, 3 * segmentsPerCorner, arcTopRight, 0, arcLength - 1);
            arcTopRight[segmentsPerCorner] = circle[0];

            // These are the points where the straight edges meet the arcs, named side first
            // (leftTop is on the left edge near the top). The center* points are the four arc
            // centres, inset by r from each corner.
            Vector2 leftTop = new Vector2();
            leftTop.X = 0;
            leftTop.Y = radius;
            Vector2 leftBottom = new Vector2();
            leftBottom.X = 0;
            leftBottom.Y = this.anfsd.Height - radius;
            Vector2 rightTop = new Vector2();
            rightTop.X = this.anfsd.Width;
            rightTop.Y = radius;
            Vector2 rightBottom = new Vector2();
            rightBottom.X = this.anfsd.Width;
            rightBottom.Y = this.anfsd.Height - radius;
            Vector2 topLeft = new Vector2();
            topLeft.X = radius;
            topLeft.Y = 0;
            Vector2 centerTopLeft = new Vector2();
            centerTopLeft.X = radius;
            centerTopLeft.Y = radius;
            Vector2 topRight = new Vector2();
            topRight.X = this.anfsd.Width - radius;
            topRight.Y = 0;
            Vector2 centerTopRight = new Vector2();
            centerTopRight.X = this.anfsd.Width - radius;
            centerTopRight.Y = radius;
            Vector2 centerBottomLeft = new Vector2();
            centerBottomLeft.X = radius;
            centerBottomLeft.Y = this.anfsd.Height - radius;
            Vector2 bottomLeft = new Vector2();
            bottomLeft.X = radius;
            bottomLeft.Y = this.anfsd.Height;
            Vector2 centerBottomRight = new Vector2();
            centerBottomRight.X = this.anfsd.Width - radius;
            centerBottomRight.Y = this.anfsd.Height - radius;
            Vector2 bottomRight = new Vector2();
            bottomRight.X = this.anfsd.Width - radius;
            bottomRight.Y = this.anfsd.Height;

            // In SharpDX's row-vector product, the translation applies before transform. It moves
            // the origin-centred arc to its corner centre, for example (r,r) for the top-left.
            Matrix cornerTransform = Matrix.Translation(radius, radius, 0) * transform;
            // The input and output arrays are the same, so each arc is overwritten in place with
            // its output-space points.
            Vector2.TransformCoordinate(arcTopLeft, ref cornerTransform, arcTopLeft);
            cornerTransform = Matrix.Translation(radius, this.anfsd.Height - radius, 0) * transform;
            Vector2.TransformCoordinate(arcBottomLeft, ref cornerTransform, arcBottomLeft);
            cornerTransform = Matrix.Translation(this.anfsd.Width - radius, this.anfsd.Height - radius, 0) * transform;
            Vector2.TransformCoordinate(arcBottomRight, ref cornerTransform, arcBottomRight);
            cornerTransform = Matrix.Translation(this.anfsd.Width - radius, radius, 0) * transform;
            Vector2.TransformCoordinate(arcTopRight, ref cornerTransform, arcTopRight);

            // Moves the edge end points and arc centres into the same output space as the arcs, so
            // all later geometry is comparable with center and anfsi.
            leftTop = Vector2.TransformCoordinate(leftTop, transform);
            leftBottom = Vector2.TransformCoordinate(leftBottom, transform);
            rightTop = Vector2.TransformCoordinate(rightTop, transform);
            rightBottom = Vector2.TransformCoordinate(rightBottom, transform);
            topLeft = Vector2.TransformCoordinate(topLeft, transform);
            centerTopLeft = Vector2.TransformCoordinate(centerTopLeft, transform);
            topRight = Vector2.TransformCoordinate(topRight, transform);
            centerTopRight = Vector2.TransformCoordinate(centerTopRight, transform);
            centerBottomLeft = Vector2.TransformCoordinate(centerBottomLeft, transform);
            bottomLeft = Vector2.TransformCoordinate(bottomLeft, transform);
            centerBottomRight = Vector2.TransformCoordinate(centerBottomRight, transform);
            bottomRight = Vector2.TransformCoordinate(bottomRight, transform);

            // At most one of the eight flags becomes true: four straight edges and four corner
            // arcs.
            ElvaRo.RenderingDefinitions.PointFloat calloutStart = new ElvaRo.RenderingDefinitions.PointFloat();
            ElvaRo.RenderingDefinitions.PointFloat calloutEnd = new ElvaRo.RenderingDefinitions.PointFloat();
            bool onTop = false;
            bool onBottom = false;
            bool onLeft = false;
            bool onRight = false;
            bool onTopLeft = false;
            bool onTopRight = false;
            bool onBottomLeft = false;
            bool onBottomRight = false;
            // Outside RoundedCallout style, every flag stays false and the plain rounded shape is
            // drawn.
            if (this.m_style == ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationStyle.RoundedCallout)
            {
                bool found = false;
                ElvaRo.RenderingDefinitions.PointFloat target = this.anfsi;
                if (!found)
                {
                    // Only the straight part of each edge is tested, between the arcs. Straight
                    // edges go first in the order top, bottom, left, right, then the arcs in the
                    // order top-left, bottom-left, top-right, bottom-right. The first one that
                    // passes wins.
                    ElvaRo.RenderingDefinitions.PointFloat[] topEdge = new ElvaRo.RenderingDefinitions.PointFloat[] {
                        new ElvaRo.RenderingDefinitions.PointFloat(topLeft.X, topLeft.Y),
                        new ElvaRo.RenderingDefinitions.PointFloat(topRight.X, topRight.Y)
                    };
                    if (ElvaRo.WPF.ChartingMVVM.Annotations.MathRoutines.amzag(center, target, topEdge))
                    {
                        calloutStart = topEdge[0];
                        calloutEnd = topEdge[1];
                        found = true;
                        onTop = true;
                    }
                }

                if (!found)
                {
                    // The bottom straight part runs from bottomLeft to bottomRight, left to right.
                    ElvaRo.RenderingDefinitions.PointFloat[] bottomEdge = new ElvaRo.RenderingDefinitions.PointFloat[] {
                        new ElvaRo.RenderingDefinitions.PointFloat(bottomLeft.X, bottomLeft.Y),
                        new ElvaRo.RenderingDefinitions.PointFloat(bottomRight.X, bottomRight.Y)
                    };
                    if (ElvaRo.WPF.ChartingMVVM.Annotations.MathRoutines.amzag(center, target, bottomEdge))
                    {
                        calloutStart = bottomEdge[0];
                        calloutEnd = bottomEdge[1];
                        found = true;
                        onBottom = true;
                    }
                }
                if (!found)
                {
                    // The left straight part runs from leftTop down to leftBottom.
                    ElvaRo.RenderingDefinitions.PointFloat[] leftEdge = new ElvaRo.RenderingDefinitions.PointFloat[] {
                        new ElvaRo.RenderingDefinitions.PointFloat(leftTop.X, leftTop.Y),
                        new ElvaRo.RenderingDefinitions.PointFloat(leftBottom.X, leftBottom.Y)
                    };
                    if (ElvaRo.WPF.ChartingMVVM.Annotations.MathRoutines.amzag(center, target, leftEdge))
                    {
                        calloutStart = leftEdge[0];
                        calloutEnd = leftEdge[1];
                        found = true;
                        onLeft = true;
                    }
                }
                if (!found)
                {
                    // The right straight part runs from rightTop down to rightBottom.
                    ElvaRo.RenderingDefinitions.PointFloat[] rightEdge = new ElvaRo.RenderingDefinitions.PointFloat[] {
                        new ElvaRo.RenderingDefinitions.PointFloat(rightTop.X, rightTop.Y),
                        new ElvaRo.RenderingDefinitions.PointFloat(rightBottom.X, rightBottom.Y)
                    };
                    if (ElvaRo.WPF.ChartingMVVM.Annotations.MathRoutines.amzag(center, target, rightEdge))
                    {
                        calloutStart = rightEdge[0];
                        calloutEnd = rightEdge[1];
                        found = true;
                        onRight = true;
                    }
                }

                if (!found)
                {
                    // An arc is passed to amzag as the point list tasra.amzsc returns for it. On a
                    // match, the arc's first and last points become the wedge base, so the wedge
                    // replaces the whole corner.
                    ElvaRo.RenderingDefinitions.PointFloat[] topLeftArc = global::tasra.amzsc(arcTopLeft);
                    if (ElvaRo.WPF.ChartingMVVM.Annotations.MathRoutines.amzag(center, target, topLeftArc))
                    {
                        calloutStart = topLeftArc[0];
                        calloutEnd = topLeftArc[arcLength - 1];
                        found = true;
                        onTopLeft = true;
                    }
                }

                if (!found)
                {
                    // Bottom-left arc, tested only after the top-left arc failed.
                    ElvaRo.RenderingDefinitions.PointFloat[] bottomLeftArc = global::tasra.amzsc(arcBottomLeft);
                    if (ElvaRo.WPF.ChartingMVVM.Annotations.MathRoutines.amzag(center, target, bottomLeftArc))
                    {
                        calloutStart = bottomLeftArc[0];
                        calloutEnd = bottomLeftArc[arcLength - 1];
                        found = true;
                        onBottomLeft = true;
                    }
                }

                if (!found)
                {
                    // Top-right arc. Its last point is the one copied from circle[0].
                    ElvaRo.RenderingDefinitions.PointFloat[] topRightArc = global::tasra.amzsc(arcTopRight);
                    if (ElvaRo.WPF.ChartingMVVM.Annotations.MathRoutines.amzag(center, target, topRightArc))
                    {
                        calloutStart = topRightArc[0];
                        calloutEnd = topRightArc[arcLength - 1];
                        found = true;
                        onTopRight = true;
                    }
                }

                if (!found)
                {
                    // Bottom-right arc, the final candidate. If it fails, the shape is drawn
                    // without a wedge.
                    ElvaRo.RenderingDefinitions.PointFloat[] bottomRightArc = global::tasra.amzsc(arcBottomRight);
                    if (ElvaRo.WPF.ChartingMVVM.Annotations.MathRoutines.amzag(center, target, bottomRightArc))
                    {
                        calloutStart = bottomRightArc[0];
                        calloutEnd = bottomRightArc[arcLength - 1];
                        found = true;
                        onBottomRight = true;
                    }
                }
            }

            // As in the plain rectangle, a straight-edge base is halved toward the end nearer the
            // tip. Corner arcs skip this step and keep the full chord.
            if (onBottom | onLeft | onTop | onRight)
            {
                ElvaRo.RenderingDefinitions.PointFloat quarter = ElvaRo.WPF.ChartingMVVM.Annotations.ChartTools.amwsr(calloutStart, calloutEnd, 0.25f);
                ElvaRo.RenderingDefinitions.PointFloat half = ElvaRo.WPF.ChartingMVVM.Annotations.ChartTools.amwsr(calloutStart, calloutEnd, 0.5f);
                ElvaRo.RenderingDefinitions.PointFloat threeQuarters = ElvaRo.WPF.ChartingMVVM.Annotations.ChartTools.amwsr(calloutStart, calloutEnd, 0.75f);
                float quarterDistance = (anfsi.X - quarter.X) * (anfsi.X - quarter.X) + (anfsi.Y - quarter.Y) * (anfsi.Y - quarter.Y);
                float threeQuartersDistance = (anfsi.X - threeQuarters.X) * (anfsi.X - threeQuarters.X) + (anfsi.Y - threeQuarters.Y) * (anfsi.Y - threeQuarters.Y);
                if (quarterDistance < threeQuartersDistance)
                {
                    calloutStart = quarter;
                    calloutEnd = half;
                }
                else
                {
                    calloutStart = half;
                    calloutEnd = threeQuarters;
                }
            }

            // Triangle counts: with no wedge, 4·segmentsPerCorner fan triangles plus 4 strip
            // triangles plus 2 middle triangles. A corner wedge replaces one corner's fan with 2
            // triangles. An edge wedge adds 1. For 12 segments this gives 18, 17 and 19.
            int triangleCount = segmentCount + 6;
            if (onBottomLeft | onBottomRight | onTopLeft | onTopRight)
            {
                triangleCount = (segmentCount * 3 / 4) + 2 + 6;
            }
            else if (onBottom | onLeft | onTop | onRight)
            {
                triangleCount = segmentCount + 6 + 1;
            }

            ElvaRo.RenderingDefinitions.PointFloat[] fillPoints = null;
            // Three vertices per triangle, so 12 segments give 54, 51 or 57 points.
            int fillPointCount = triangleCount * 3; //3 - triangle
            fillPoints = new ElvaRo.RenderingDefinitions.PointFloat[fillPointCount];
            int fillIndex = 0;
            // Corners are filled in the order top-left, bottom-left, bottom-right, top-right. A
            // corner carrying the wedge gets the chord-to-centre triangle plus the wedge triangle
            // in place of its fan.
            if (onTopLeft)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = centerTopLeft.X;
                fillPoints[fillIndex++].Y = centerTopLeft.Y;

                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = anfsi.X;
                fillPoints[fillIndex++].Y = anfsi.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            else
            {
                // Fan triangle: two neighbouring arc points and the arc centre.
                for (int segment = 0; segment < segmentsPerCorner; segment++)
                {
                    fillPoints[fillIndex].X = arcTopLeft[segment].X;
                    fillPoints[fillIndex++].Y = arcTopLeft[segment].Y;
                    fillPoints[fillIndex].X = arcTopLeft[segment + 1].X;
                    fillPoints[fillIndex++].Y = arcTopLeft[segment + 1].Y;
                    fillPoints[fillIndex].X = centerTopLeft.X;
                    fillPoints[fillIndex++].Y = centerTopLeft.Y;
                }
            }
            // Bottom-left corner, following the same rule as the top-left.
            if (onBottomLeft)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = centerBottomLeft.X;
                fillPoints[fillIndex++].Y = centerBottomLeft.Y;

                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = anfsi.X;
                fillPoints[fillIndex++].Y = anfsi.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            else
            {
                for (int segment = 0; segment < segmentsPerCorner; segment++)
                {
                    fillPoints[fillIndex].X = arcBottomLeft[segment].X;
                    fillPoints[fillIndex++].Y = arcBottomLeft[segment].Y;
                    fillPoints[fillIndex].X = arcBottomLeft[segment + 1].X;
                    fillPoints[fillIndex++].Y = arcBottomLeft[segment + 1].Y;
                    fillPoints[fillIndex].X = centerBottomLeft.X;
                    fillPoints[fillIndex++].Y = centerBottomLeft.Y;
                }
            }
            // Bottom-right corner, following the same rule.
            if (onBottomRight)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = centerBottomRight.X;
                fillPoints[fillIndex++].Y = centerBottomRight.Y;

                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = anfsi.X;
                fillPoints[fillIndex++].Y = anfsi.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            else
            {
                for (int segment = 0; segment < segmentsPerCorner; segment++)
                {
                    fillPoints[fillIndex].X = arcBottomRight[segment].X;
                    fillPoints[fillIndex++].Y = arcBottomRight[segment].Y;
                    fillPoints[fillIndex].X = arcBottomRight[segment + 1].X;
                    fillPoints[fillIndex++].Y = arcBottomRight[segment + 1].Y;
                    fillPoints[fillIndex].X = centerBottomRight.X;
                    fillPoints[fillIndex++].Y = centerBottomRight.Y;
                }

            }
            // Top-right corner. Its fan ends on circle[0], so the last triangle reaches the
            // right-side tangent point.
            if (onTopRight)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = centerTopRight.X;
                fillPoints[fillIndex++].Y = centerTopRight.Y;

                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = anfsi.X;
                fillPoints[fillIndex++].Y = anfsi.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            else
            {
                for (int segment = 0; segment < segmentsPerCorner; segment++)
                {
                    fillPoints[fillIndex].X = arcTopRight[segment].X;
                    fillPoints[fillIndex++].Y = arcTopRight[segment].Y;
                    fillPoints[fillIndex].X = arcTopRight[segment + 1].X;
                    fillPoints[fillIndex++].Y = arcTopRight[segment + 1].Y;
                    fillPoints[fillIndex].X = centerTopRight.X;
                    fillPoints[fillIndex++].Y = centerTopRight.Y;
                }
            }

            //top and bottom strips
            fillPoints[fillIndex].X = topLeft.X;
            // The top strip fills the band between the top edge and the line through the two top
            // arc centres, from x=r to Width-r, with two triangles.
            fillPoints[fillIndex++].Y = topLeft.Y;
            fillPoints[fillIndex].X = centerTopRight.X;
            fillPoints[fillIndex++].Y = centerTopRight.Y;
            fillPoints[fillIndex].X = centerTopLeft.X;
            fillPoints[fillIndex++].Y = centerTopLeft.Y;

            fillPoints[fillIndex].X = topLeft.X;
            fillPoints[fillIndex++].Y = topLeft.Y;
            fillPoints[fillIndex].X = topRight.X;
            fillPoints[fillIndex++].Y = topRight.Y;
            fillPoints[fillIndex].X = centerTopRight.X;
            fillPoints[fillIndex++].Y = centerTopRight.Y;

            // The bottom strip fills the matching band between the lower arc centres and the
            // bottom edge.
            fillPoints[fillIndex].X = centerBottomLeft.X;
            fillPoints[fillIndex++].Y = centerBottomLeft.Y;
            fillPoints[fillIndex].X = bottomRight.X;
            fillPoints[fillIndex++].Y = bottomRight.Y;
            fillPoints[fillIndex].X = bottomLeft.X;
            fillPoints[fillIndex++].Y = bottomLeft.Y;

            fillPoints[fillIndex].X = centerBottomLeft.X;
            fillPoints[fillIndex++].Y = centerBottomLeft.Y;
            fillPoints[fillIndex].X = centerBottomRight.X;
            fillPoints[fillIndex++].Y = centerBottomRight.Y;
            fillPoints[fillIndex].X = bottomRight.X;
            fillPoints[fillIndex++].Y = bottomRight.Y;

            //middle block
            fillPoints[fillIndex].X = leftTop.X;
            // The middle block spans the full width from y=r to Height-r. Together with the strips
            // and fans it tiles the shape.
            fillPoints[fillIndex++].Y = leftTop.Y;
            fillPoints[fillIndex].X = rightBottom.X;
            fillPoints[fillIndex++].Y = rightBottom.Y;
            fillPoints[fillIndex].X = leftBottom.X;
            fillPoints[fillIndex++].Y = leftBottom.Y;

            fillPoints[fillIndex].X = leftTop.X;
            fillPoints[fillIndex++].Y = leftTop.Y;
            fillPoints[fillIndex].X = rightTop.X;
            fillPoints[fillIndex++].Y = rightTop.Y;
            fillPoints[fillIndex].X = rightBottom.X;
            fillPoints[fillIndex++].Y = rightBottom.Y;

            //edge callout
            if (onTop)
            {
                // Edge wedge triangle. Top and right use start, tip, end; left and bottom use
                // start, end, tip. It is the last triangle, matching the +1 in triangleCount.
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = anfsi.X;
                fillPoints[fillIndex++].Y = anfsi.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            else if (onLeft)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = anfsi.X;
                fillPoints[fillIndex++].Y = anfsi.Y;
            }
            else if (onBottom)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = anfsi.X;
                fillPoints[fillIndex++].Y = anfsi.Y;
            }
            else if (onRight)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = anfsi.X;
                fillPoints[fillIndex++].Y = anfsi.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }

            // Trims the array to the points actually written if that number differs from the
            // reserved count.
            if (fillIndex != fillPointCount) System.Array.Resize(ref fillPoints, fillIndex);
            global::ElvaRo.RenderingEngine.DrawData primitive = null;
            amtbt.amxhg.CreateTriangles(ref primitive, fillPoints, LRD.ColorRD.FromArgb(anfsy), false);
            fill = primitive as RenderPrimitive;

            if (this.m_bBorderVisible)
            {
                // Counts: four arcs of segmentsPerCorner+1 points plus the closing point. A corner
                // wedge swaps one arc for 3 points; an edge wedge adds 3. With 3 segments per
                // corner this gives 17, 16 and 20.
                int borderPointCount = 8 + 4 * (segmentsPerCorner - 1) + 1; //closing point (rounded)
                if (onBottomLeft | onBottomRight | onTopLeft | onTopRight)
                {
                    borderPointCount = 3 * (segmentsPerCorner + 1) + 3 + 1;
                }
                else if (onBottom | onLeft | onTop | onRight)
                {
                    borderPointCount = 4 * (segmentsPerCorner + 1) + 3 + 1;
                }
                ElvaRo.RenderingDefinitions.PointFloat[] borderPoints = new ElvaRo.RenderingDefinitions.PointFloat[borderPointCount];
                int borderIndex = 0;
                // The path runs top-left arc, top edge, top-right arc, right edge, bottom-right
                // arc, bottom edge, bottom-left arc, left edge. Straight edges come from joining
                // the end of one arc to the start of the next.
                if (onTopLeft)
                {
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                    borderPoints[borderIndex].X = anfsi.X;
                    borderPoints[borderIndex++].Y = anfsi.Y;
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                }
                else
                {
                    for (int point = 0; point < arcLength; point++)
                    {
                        borderPoints[borderIndex].X = arcTopLeft[point].X;
                        borderPoints[borderIndex++].Y = arcTopLeft[point].Y;
                    }
                }
                // The top straight part was stored left to right, the same way the path walks it,
                // so the order is start, tip, end.
                if (onTop)
                {
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                    borderPoints[borderIndex].X = anfsi.X;
                    borderPoints[borderIndex++].Y = anfsi.Y;
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                }
                // A corner wedge uses the arc's first and last points, which already follow the
                // path direction.
                if (onTopRight)
                {
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                    borderPoints[borderIndex].X = anfsi.X;
                    borderPoints[borderIndex++].Y = anfsi.Y;
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                }
                else
                {
                    for (int point = 0; point < arcLength; point++)
                    {
                        borderPoints[borderIndex].X = arcTopRight[point].X;
                        borderPoints[borderIndex++].Y = arcTopRight[point].Y;
                    }
                }
                // The right straight part was stored top to bottom, matching the path.
                if (onRight)
                {
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                    borderPoints[borderIndex].X = anfsi.X;
                    borderPoints[borderIndex++].Y = anfsi.Y;
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                }
                if (onBottomRight)
                {
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                    borderPoints[borderIndex].X = anfsi.X;
                    borderPoints[borderIndex++].Y = anfsi.Y;
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                }
                else
                {
                    for (int point = 0; point < arcLength; point++)
                    {
                        borderPoints[borderIndex].X = arcBottomRight[point].X;
                        borderPoints[borderIndex++].Y = arcBottomRight[point].Y;
                    }
                }
                // The bottom straight part was stored left to right, but the path runs right to
                // left, so the end point comes first.
                if (onBottom)
                {
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                    borderPoints[borderIndex].X = anfsi.X;
                    borderPoints[borderIndex++].Y = anfsi.Y;
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                }
                if (onBottomLeft)
                {
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                    borderPoints[borderIndex].X = anfsi.X;
                    borderPoints[borderIndex++].Y = anfsi.Y;
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                }
                else
                {
                    for (int point = 0; point < arcLength; point++)
                    {
                        borderPoints[borderIndex].X = arcBottomLeft[point].X;
                        borderPoints[borderIndex++].Y = arcBottomLeft[point].Y;
                    }
                }
                // The left straight part was stored top to bottom, but the path climbs, so the
                // order is reversed.
                if (onLeft)
                {
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                    borderPoints[borderIndex].X = anfsi.X;
                    borderPoints[borderIndex++].Y = anfsi.Y;
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                }
                //closing point
                borderPoints[borderIndex].X = borderPoints[0].X;
                // Closes the outline by repeating whatever point came first, either the top-left
                // arc's start or the top-left wedge start.
                borderPoints[borderIndex++].Y = borderPoints[0].Y;
                border = amtbt.amxhg.CreateLine(borderPoints, false, m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// Draws an ellipse filling the anfsd box, mapped through transform. It is a fan of
        /// triangles around center, and its border is the closed rim polygon.
        /// </summary>
        private void anfux(SharpDX.Matrix transform, ElvaRo.RenderingDefinitions.PointFloat center, SharpDX.Vector2[] corners, out RenderPrimitive fill, out RenderPrimitive border)
        {
            fill = null;
            border = null;
            if (amtbt == null || amtbt.amxhg == null)
            {
                return;
            }

            // The longer side of the box sets how finely the rim is divided.
            double maxExtent = anfsd.Width;
            if (anfsd.Height > maxExtent)
            {
                maxExtent = anfsd.Height;
            }
            // For example, width 50 and height 20 give sqrt(100)=10, so 24 segments. An empty box
            // still yields 4 segments.
            int segmentCount = 4 + 2 * (int)System.Math.Sqrt(2 * maxExtent);
            // A circle of radius 0.5 has diameter 1, so scaling by Width and Height gives an
            // ellipse with exactly those diameters.
            SharpDX.Vector2 radiusVector = new SharpDX.Vector2(0.5f, 0);
            SharpDX.Matrix rotation = SharpDX.Matrix.Identity;
            SharpDX.Vector2[] ellipse = new SharpDX.Vector2[segmentCount];
            for (int segment = 0; segment < segmentCount; segment++)
            {
                ellipse[segment] = SharpDX.Vector2.TransformCoordinate(radiusVector, rotation);
                rotation = SharpDX.Matrix.RotationZ((segment + 1) * 2 * (float)System.Math.PI / segmentCount);
            }
            SharpDX.Matrix scaling = SharpDX.Matrix.Scaling(anfsd.Width, anfsd.Height, 1);
            SharpDX.Matrix translation = SharpDX.Matrix.Translation(anfsd.Width / 2.0f, anfsd.Height / 2.0f, 0);
            // The row-vector order is scale first, then shift by half the size so the ellipse
            // spans (0,0) to (Width,Height), then transform.
            SharpDX.Matrix ellipseTransform = scaling * translation * transform;
            // Overwrites the rim points in place with their output-space positions.
            SharpDX.Vector2.TransformCoordinate(ellipse, ref ellipseTransform, ellipse);

            int fillPointCount = segmentCount * 3;
            ElvaRo.RenderingDefinitions.PointFloat[] fillPoints = new ElvaRo.RenderingDefinitions.PointFloat[fillPointCount];
            int fillIndex = 0;
            // Each triangle joins two neighbouring rim points to the passed center. The last
            // segment wraps to ellipse[0] to close the fan.
            for (int segment = 0; segment < segmentCount; segment++)
            {
                if (segment >= segmentCount - 1)
                {
                    fillPoints[fillIndex].X = ellipse[segment].X;
                    fillPoints[fillIndex++].Y = ellipse[segment].Y;
                    fillPoints[fillIndex].X = ellipse[0].X;
                    fillPoints[fillIndex++].Y = ellipse[0].Y;
                    fillPoints[fillIndex].X = center.X;
                    fillPoints[fillIndex++].Y = center.Y;
                }
                else
                {
                    fillPoints[fillIndex].X = ellipse[segment].X;
                    fillPoints[fillIndex++].Y = ellipse[segment].Y;
                    fillPoints[fillIndex].X = ellipse[segment + 1].X;
                    fillPoints[fillIndex++].Y = ellipse[segment + 1].Y;
                    fillPoints[fillIndex].X = center.X;
                    fillPoints[fillIndex++].Y = center.Y;
                }
            }
            // Trims the array to the points written if that number differs from the reserved
            // count.
            if (fillIndex != fillPointCount) System.Array.Resize(ref fillPoints, fillIndex);
            global::ElvaRo.RenderingEngine.DrawData primitive = null;
            amtbt.amxhg.CreateTriangles(ref primitive, fillPoints, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(anfsy), false);
            fill = primitive as RenderPrimitive;

            if (this.m_bBorderVisible)
            {
                // One point per segment plus ellipse[0] repeated to close the rim.
                ElvaRo.RenderingDefinitions.PointFloat[] borderPoints = new ElvaRo.RenderingDefinitions.PointFloat[segmentCount + 1];
                int borderIndex = 0;
                for (int point = 0; point < segmentCount; point++)
                {
                    borderPoints[borderIndex].X = ellipse[point].X;
                    borderPoints[borderIndex++].Y = ellipse[point].Y;
                }

                borderPoints[borderIndex].X = ellipse[0].X;
                borderPoints[borderIndex++].Y = ellipse[0].Y;
                border = amtbt.amxhg.CreateLine(borderPoints, false, m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// Draws a triangle from corners 0 and 1 and the midpoint of corners 2 and 3. With the 0-1
        /// over 2-3 layout, its apex sits halfway along the side opposite the 0-1 side.
        /// </summary>
        private void anfuy(SharpDX.Matrix transform, ElvaRo.RenderingDefinitions.PointFloat center, SharpDX.Vector2[] corners, out RenderPrimitive fill, out RenderPrimitive border)
        {
            fill = null;
            border = null;
            if (amtbt == null || amtbt.amxhg == null)
            {
                return;
            }

            ElvaRo.RenderingDefinitions.PointFloat[] triangle = new ElvaRo.RenderingDefinitions.PointFloat[3];
            triangle[0].X = corners[0].X;
            triangle[0].Y = corners[0].Y;
            triangle[1].X = corners[1].X;
            triangle[1].Y = corners[1].Y;
            // The apex is the average of corners 2 and 3. For example, (0,40) and (60,40) give
            // (30,40).
            triangle[2].X = (corners[2].X + corners[3].X) / 2.0f;
            triangle[2].Y = (corners[2].Y + corners[3].Y) / 2.0f;

            // A single triangle is the whole fill, so its three points are copied straight across.
            ElvaRo.RenderingDefinitions.PointFloat[] fillPoints = new ElvaRo.RenderingDefinitions.PointFloat[3];
            fillPoints[0].X = triangle[0].X;
            fillPoints[0].Y = triangle[0].Y;
            fillPoints[1].X = triangle[1].X;
            fillPoints[1].Y = triangle[1].Y;
            fillPoints[2].X = triangle[2].X;
            fillPoints[2].Y = triangle[2].Y;

            global::ElvaRo.RenderingEngine.DrawData primitive = null;
            amtbt.amxhg.CreateTriangles(ref primitive, fillPoints, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(anfsy), false);
            fill = primitive as RenderPrimitive;

            if (this.m_bBorderVisible)
            {
                // Three vertices plus a repeat of the first close the outline.
                ElvaRo.RenderingDefinitions.PointFloat[] borderPoints = new ElvaRo.RenderingDefinitions.PointFloat[4];
                int borderIndex = 0;
                for (int point = 0; point < 3; point++)
                {
                    borderPoints[borderIndex].X = triangle[point].X;
                    borderPoints[borderIndex++].Y = triangle[point].Y;
                }
                borderPoints[borderIndex].X = triangle[0].X;
                borderPoints[borderIndex++].Y = triangle[0].Y;
                border = amtbt.amxhg.CreateLine(borderPoints, false, m_lineStyleBorder, true);
            }
        }

    }
}
