/*
 * Builds flat triangle lists for markers drawn around a center point: a possibly rotated
 * rectangle, an elliptical ring, a filled ellipse, a plus-shaped cross with an optional border
 * band, a four-blade figure, a triangle outline and fill, and a four-point fill. The shown
 * builders write vertices three per triangle, each holding an absolute x (dvaep), y (dvaeq) and an
 * int color (dvaer), with center added to every local offset. Local offsets are scaled and then
 * rotated by -angle degrees with SharpDX matrices. color1 and color2 are combined into either
 * per-corner gradients or center-to-edge fans, chosen by fillStyle (gtarv.dskvv or default(gtarv))
 * and by gtars values. ceigj and ceign hand back their inner offsets without the center added, and
 * ceigp feeds its own corners into ceigo.
 */
using System;

using ElvaRo.RenderingDefinitions;

#region SharpDX
using SharpDX;
#endregion


#region WelveLio

namespace Arction.Wpf.SemibindableCharting.Rendering
{
    internal partial class gtaqm : ElvaRo.RenderingEngine.RenderingEngineBase, gtast
    {
        /// <summary>
        /// Rectangle builder. An unrotated marker with a side of exactly one unit gets a six-vertex
        /// strip built here. Any other marker gets its four corners scaled, rotated and handed to
        /// ceigh, which also sets vertexCount.
        /// </summary>
        private gtanh[] ceigi(PointFloat center, gtaoi shape, bool flag, float width, float height, float borderWidth, float angle, int color1, int color2, gtarv fillStyle, gtars gradientDirection, out int vertexCount)
        {
            // The strip shortcut needs angle to be exactly 0. Any rotation at all, even with a
            // one-unit side, falls through to the generic corner path.
            if (angle == 0)
            {
                // Float equality is exact, so 1.0001f does not match. Height is tested first, so a
                // 1x1 marker takes the horizontal-strip branch.
                if (height == 1.0f || width == 1.0f)
                {
                    //one pixel
                    vertexCount = 6;
                    // Two triangles: vertices 0,1,2 and 3,4,5, together covering one strip.
                    gtanh[] vertices = new gtanh[vertexCount];
                    if (height == 1.0f)
                    {
                        // The strip is centered on x but runs from center.Y down to center.Y + 1.
                        // Example: width 8, height 1, center (10,20) gives x from 6 to 14 and y
                        // from 20 to 21.
                        float halfWidth = width / 2;
                        vertices[0].dvaep = center.X - halfWidth;
                        vertices[0].dvaeq = center.Y;
                        vertices[1].dvaep = center.X + halfWidth;
                        vertices[1].dvaeq = center.Y;

                        vertices[2].dvaep = center.X - halfWidth;
                        vertices[2].dvaeq = center.Y + 1.0f;

                        vertices[3].dvaep = center.X + halfWidth;
                        vertices[3].dvaeq = center.Y;
                        vertices[4].dvaep = center.X + halfWidth;
                        vertices[4].dvaeq = center.Y + 1.0f;

                        vertices[5].dvaep = center.X - halfWidth;
                        vertices[5].dvaeq = center.Y + 1.0f;
                        // Only gtarv.dskvv can give a gradient. Every other fill style paints all
                        // six vertices with color1.
                        if (fillStyle == gtarv.dskvv)
                        {
                            switch (gradientDirection)
                            {
                                case gtars.bouho:
                                case gtars.bouhn:
                                case gtars.bouhj:
                                case gtars.bouhl:
                                // bouho, bouhn, bouhj, bouhl and any unlisted value paint the
                                // strip solid, because a horizontal strip can only vary along x.
                                default:
                                    {
                                        for (int i = 0; i < vertices.Length; i++)
                                        {
                                            vertices[i].dvaer = color1;
                                        }
                                        break;
                                    }
                                // bouhm puts color2 on the left end (center.X - halfWidth) and
                                // color1 on the right end.
                                case gtars.bouhm:
                                    {
                                        vertices[0].dvaer = color2;
                                        vertices[1].dvaer = color1;
                                        vertices[2].dvaer = color2;
                                        vertices[3].dvaer = color1;
                                        vertices[4].dvaer = color1;
                                        vertices[5].dvaer = color2;
                                        break;
                                    }
                                // bouhk and bouhp reverse bouhm: color1 on the left end and color2
                                // on the right.
                                case gtars.bouhk:
                                case gtars.bouhp:
                                    {
                                        vertices[0].dvaer = color1;
                                        vertices[1].dvaer = color2;
                                        vertices[2].dvaer = color1;
                                        vertices[3].dvaer = color2;
                                        vertices[4].dvaer = color2;
                                        vertices[5].dvaer = color1;
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < vertices.Length; i++)
                            {
                                vertices[i].dvaer = color1;
                            }
                        }

                    }
                    else
                    {
                        // Vertical strip: centered on y (halfHeight each way) and running from
                        // center.X to center.X + 1.
                        float halfHeight = height / 2;

                        vertices[0].dvaep = center.X;
                        vertices[0].dvaeq = center.Y - halfHeight;
                        vertices[1].dvaep = center.X + 1.0f;
                        vertices[1].dvaeq = center.Y - halfHeight;
                        vertices[2].dvaep = center.X;
                        vertices[2].dvaeq = center.Y + halfHeight;
                        vertices[3].dvaep = center.X + 1.0f;
                        vertices[3].dvaeq = center.Y - halfHeight;
                        vertices[4].dvaep = center.X + 1.0f;
                        vertices[4].dvaeq = center.Y + halfHeight;
                        vertices[5].dvaep = center.X;
                        vertices[5].dvaeq = center.Y + halfHeight;

                        if (fillStyle == gtarv.dskvv)
                        {
                            switch (gradientDirection)
                            {
                                case gtars.bouhp:
                                case gtars.bouhm:
                                case gtars.bouhk:
                                case gtars.bouhj:
                                // This strip can only vary along y, so only bouhl, bouhn and bouho
                                // differ here. All other values are solid color1.
                                default:
                                    {
                                        for (int i = 0; i < vertices.Length; i++)
                                        {
                                            vertices[i].dvaer = color1;
                                        }
                                        break;
                                    }
                                // bouhl puts color2 on the top row (center.Y - halfHeight) and
                                // color1 on the bottom row.
                                case gtars.bouhl:
                                    {
                                        vertices[0].dvaer = color2;
                                        vertices[1].dvaer = color2;
                                        vertices[2].dvaer = color1;
                                        vertices[3].dvaer = color2;
                                        vertices[4].dvaer = color1;
                                        vertices[5].dvaer = color1;
                                        break;
                                    }
                                // bouhn and bouho reverse bouhl: color1 on top and color2 on the
                                // bottom.
                                case gtars.bouhn:
                                case gtars.bouho:
                                    {
                                        vertices[0].dvaer = color1;
                                        vertices[1].dvaer = color1;
                                        vertices[2].dvaer = color2;
                                        vertices[3].dvaer = color1;
                                        vertices[4].dvaer = color2;
                                        vertices[5].dvaer = color2;
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < vertices.Length; i++)
                            {
                                vertices[i].dvaer = color1;
                            }
                        }
                    }
                    return vertices;
                }
            }

            // Generic path, used for any rotation or when neither side is exactly one unit.
            int cornerCount = 4;
            // The ±1 unit corners scaled by half sizes give the full box. Example: width 10,
            // height 4 gives corners (±5, ±2) before rotation. The zero z scale flattens the
            // result to 2D.
            SharpDX.Matrix scale = Matrix.Scaling(width / 2, height / 2, 0);
            // Degrees are turned into radians and negated. Example: angle 90 becomes -π/2.
            SharpDX.Matrix rotation = Matrix.RotationZ(-angle * 3.1415927f / 180);
            SharpDX.Vector2[] corners = new SharpDX.Vector2[cornerCount];
            // Corners are listed in perimeter order (1,-1), (1,1), (-1,1), (-1,-1), and ceigh
            // receives them in that order.
            corners[0].X = 1;
            corners[0].Y = -1;
            corners[1].X = 1;
            corners[1].Y = 1;
            corners[2].X = -1;
            corners[2].Y = 1;
            corners[3].X = -1;
            corners[3].Y = -1;
            for (int i = 0; i < cornerCount; i++)
            {

                // With SharpDX row vectors, scale * rotation stretches first and turns second. The
                // box therefore keeps its width and height along its own axes before it is
                // rotated.
                corners[i] = SharpDX.Vector2.TransformCoordinate(corners[i], scale * rotation);

            }
            // Corners are still offsets from center. ceigh receives center separately, and its
            // array and vertexCount are returned unchanged.
            return ceigh(center, color1, color2, fillStyle, gradientDirection, corners, out vertexCount);
        }

        /// <summary>
        /// Elliptical ring between an inner and an outer ellipse, all in one color, with six
        /// vertices per segment. The inner offsets (no center added) go out through innerPoints.
        /// There is no count out-parameter, so callers read the length of the returned array.
        /// </summary>
        private gtanh[] ceigj(PointFloat center, float innerWidth, float innerHeight, float outerWidth, float outerHeight, float angle, int color, out SharpDX.Vector2[] innerPoints)
        {
            // Segment count grows with the square root of the outer size, truncated. Example:
            // outer 20x30 gives sqrt(50) = 7.07, then 7, then 4 + 14 = 18 segments and 108
            // vertices. Sizes of 0 give 4 segments.
            int segmentCount = 4 + 2 * (int)Math.Sqrt(outerHeight + outerWidth);
            int vertexColor = color;
            gtanh[] vertices = null;
            SharpDX.Vector2 unit = new SharpDX.Vector2(1.0f, 0.0f);
            SharpDX.Matrix innerScale = Matrix.Scaling(innerWidth / 2, innerHeight / 2, 0);
            SharpDX.Matrix outerScale = Matrix.Scaling(outerWidth / 2, outerHeight / 2, 0);
            // step starts as identity, so the first point lies on the +x axis of each ellipse.
            SharpDX.Matrix step = Matrix.Identity;
            SharpDX.Matrix rotation = Matrix.RotationZ(-angle * 3.1415927f / 180);
            SharpDX.Vector2[] outer = new SharpDX.Vector2[segmentCount];
            SharpDX.Vector2[] inner = new SharpDX.Vector2[segmentCount];

            for (int i = 0; i < segmentCount; i++)
            {
                // step * scale * rotation turns the unit vector around the circle, stretches it
                // onto an axis-aligned ellipse, then applies the marker angle. Inner and outer
                // points therefore share the same spoke angles.
                inner[i] = SharpDX.Vector2.TransformCoordinate(unit, step * innerScale * rotation);
                outer[i] = SharpDX.Vector2.TransformCoordinate(unit, step * outerScale * rotation);


                // step is rebuilt as an absolute rotation by (i+1) * 2π / segmentCount instead of
                // being multiplied onto itself, so rounding does not build up around the ring.
                step = Matrix.RotationZ((i + 1) * 2 * 3.1415927f / segmentCount);
            }

            // The caller gets the same inner array the ring was built from, still relative to
            // center.
            innerPoints = inner;
            // Each segment is a quad between two spokes, split into two triangles of three
            // vertices.
            vertices = new gtanh[segmentCount * 3 * 2];
            int index = 0;
            for (int i = 0; i < segmentCount; i++)
            {
                int next = i + 1;
                // The last segment wraps to spoke 0 to close the ring.
                if (i == segmentCount - 1)
                {
                    next = 0;
                }
                // First triangle of the segment: inner[i], outer[i], inner[next].
                vertices[index].dvaep = center.X + inner[i].X;
                vertices[index].dvaeq = center.Y + inner[i].Y;
                vertices[index].dvaer = vertexColor;
                index++;
                vertices[index].dvaep = center.X + outer[i].X;
                vertices[index].dvaeq = center.Y + outer[i].Y;
                vertices[index].dvaer = vertexColor;
                index++;
                vertices[index].dvaep = center.X + inner[next].X;
                vertices[index].dvaeq = center.Y + inner[next].Y;
                vertices[index].dvaer = vertexColor;
                index++;


                // Second triangle: outer[i], outer[next], inner[next]. With the first triangle it
                // covers the band between spokes i and next.
                vertices[index].dvaep = center.X + outer[i].X;
                vertices[index].dvaeq = center.Y + outer[i].Y;
                vertices[index].dvaer = vertexColor;
                index++;
                vertices[index].dvaep = center.X + outer[next].X;
                vertices[index].dvaeq = center.Y + outer[next].Y;
                vertices[index].dvaer = vertexColor;
                index++;
                vertices[index].dvaep = center.X + inner[next].X;
                vertices[index].dvaeq = center.Y + inner[next].Y;
                vertices[index].dvaer = vertexColor;
                index++;



            }

            return vertices;
        }

        /// <summary>
        /// Filled ellipse drawn as a triangle fan from center, with segmentCount triangles and
        /// segmentCount * 3 vertices. Rim points come from inline sine and cosine series. The array
        /// is obtained from ceihz, which also sets fromPool for the caller.
        /// </summary>
        private gtanh[] ceigk(ElvaRo.RenderingDefinitions.PointFloat center, gtaoi shape, bool flag, float width, float height, float borderWidth, float angle, int color1, int color2, gtarv fillStyle, out int vertexCount, out bool fromPool)
        {
            // Same count rule as the ring, using width + height. Example: 10 + 6 = 16 gives sqrt
            // 4, so 12 segments and 36 vertices.
            int segmentCount = 4 + 2 * (int)Math.Sqrt(height + width);
            int innerColor = color1;
            int outerColor = color2;
            // default(gtarv) makes the rim the same color as the center, giving a solid fill. Any
            // other style, dskvv included, fades from color1 at the center to color2 at the rim.
            if (fillStyle == default(gtarv))
            {
                outerColor = innerColor;
            }
            int count = segmentCount * 3;
            vertexCount = count;
            // The buffer comes from ceihz with the exact count required. vertexCount is the number
            // of entries this method fills.
            gtanh[] vertices = ceihz(null, vertexCount, out fromPool);


            //centralni tocka za x, y
            float centerX = center.X;
            float centerY = center.Y;
            int index = 0;
            //point angle in radians
            float pi = 3.1415927f;
            // The rim walk starts at phase -π, where cos is -1 and sin is 0. The first rim point
            // is therefore (-width/2, 0), the left end of the ellipse.
            float startSin = 0f;
            float x = -1f * width / 2;
            float y = startSin * height / 2;

            // Only segmentCount - 1 triangles are made here. The last triangle is closed after the
            // loop by reusing stored rim points.
            for (int i = 0; i < segmentCount - 1; i++)
            {
                vertices[index].dvaep = centerX;
                vertices[index].dvaeq = centerY;
                vertices[index].dvaer = innerColor;
                index++;

                vertices[index].dvaep = center.X + x;
                vertices[index].dvaeq = center.Y + y;
                vertices[index].dvaer = outerColor;
                index++;

                // phase runs from -π + 2π/n upward and stays below π. Example: n = 4 gives phases
                // -π/2, 0 and π/2, which with the start point give the four axis ends.
                float phase = (i + 1) * 2 * pi / segmentCount - pi;

                // Sine series through the x^11 term. phase stays within (-π, π), so the truncation
                // error is below about 0.0005 there.
                float sinPhase = phase - (phase * phase * phase) / 6 + phase * phase * phase * phase * phase / 120 - phase * phase * phase * phase * phase * phase * phase / 5040 + phase * phase * phase * phase * phase * phase * phase * phase * phase / 362880 - phase * phase * phase * phase * phase * phase * phase * phase * phase * phase * phase / 39916800;
                // Cosine series through the x^10 term, scaled by half the width. Its truncation
                // error near |phase| = π is below about 0.002.
                x = (1 - phase * phase * 0.5f + phase * phase * phase * phase / 24 - phase * phase * phase * phase * phase * phase / 720 + phase * phase * phase * phase * phase * phase * phase * phase / 40320 - phase * phase * phase * phase * phase * phase * phase * phase * phase * phase / 3628800) * width / 2;
                y = sinPhase * height / 2;

                // The new rim point ends this triangle. x and y carry over as the second vertex of
                // the next triangle, so neighbouring triangles share an edge.
                vertices[index].dvaep = center.X + x;
                vertices[index].dvaeq = center.Y + y;
                vertices[index].dvaer = outerColor;
                index++;
            }

            // Closing triangle: center, the last rim point from the loop, and vertices[1], the
            // first rim point at (-width/2, 0).
            vertices[index].dvaep = center.X;
            vertices[index].dvaeq = center.Y;
            vertices[index].dvaer = innerColor;
            index++;

            // index now sits one past the closing center vertex, so index - 2 is the last rim
            // point the loop wrote. Example: n = 4 means the loop fills 0..8, the center goes to
            // 9, and index - 2 = 8.
            vertices[index].dvaep = vertices[index - 2].dvaep;
            vertices[index].dvaeq = vertices[index - 2].dvaeq;
            vertices[index].dvaer = outerColor;
            index++;

            // There is no increment after this write. The last vertex sits at segmentCount * 3 -
            // 1, which is 11 for n = 4.
            vertices[index].dvaep = vertices[1].dvaep;
            vertices[index].dvaeq = vertices[1].dvaeq;
            vertices[index].dvaer = outerColor;



            return vertices;


        }

        /// <summary>
        /// Plus-shaped cross. A twelve-point outline is rotated and filled as a twelve-triangle fan
        /// from center. When borderWidth &gt; 0, a band of 24 border-colored triangles is added
        /// around it. The buffer comes from ceihz, which also sets fromPool.
        /// </summary>
        private gtanh[] ceigl(ElvaRo.RenderingDefinitions.PointFloat center, float width, float height, float borderWidth, float angle, int color1, int color2, int borderColor, gtarv fillStyle, float thickness, out int vertexCount, out bool fromPool)
        {
            float halfThickness = thickness / 2;
            float halfThicknessY = halfThickness;
            float halfHeight = height / 2;
            float halfWidth = width / 2;
            int innerColor = color1;
            int outerColor = color2;
            // As in the ellipse builder, default(gtarv) gives a solid color1 fill. Other styles
            // fade from color1 at the center to color2 at the outline.
            if (fillStyle == default(gtarv))
            {
                outerColor = innerColor;
            }
            // A zero or negative borderWidth skips the border band and all of its geometry.
            bool hasBorder = borderWidth > 0;
            int lineColor = borderColor;
            float border = borderWidth;
            gtanh[] vertices = null;
            vertexCount = 0;
            int pointCount = 12;

            SharpDX.Vector2[] outline = new SharpDX.Vector2[pointCount];

            // Points 0, 3, 6 and 9 are the inner corners where the arms meet. 1-2, 4-5, 7-8 and
            // 10-11 are the arm ends. Example: thickness 4, width 20, height 20 gives (-2,-2),
            // (-2,-10), (2,-10), (2,-2), (10,-2), (10,2), (2,2), (2,10), (-2,10), (-2,2), (-10,2),
            // (-10,-2).
            outline[0].X = -(halfThickness);
            outline[0].Y = -(halfThicknessY);

            outline[1].X = -(halfThickness);
            outline[1].Y = (-halfHeight);

            outline[2].X = (halfThickness);
            outline[2].Y = (-halfHeight);

            outline[3].X = (halfThickness);
            outline[3].Y = (-halfThicknessY);

            outline[4].X = (halfWidth);
            outline[4].Y = (-halfThicknessY);

            outline[5].X = (halfWidth);
            outline[5].Y = (halfThicknessY);

            outline[6].X = (halfThickness);
            outline[6].Y = (halfThicknessY);

            outline[7].X = (halfThickness);
            outline[7].Y = (halfHeight);

            outline[8].X = (-halfThickness);
            outline[8].Y = (halfHeight);

            outline[9].X = (-halfThickness);
            outline[9].Y = (halfThicknessY);

            outline[10].X = (-halfWidth);
            outline[10].Y = (halfThicknessY);

            outline[11].X = (-halfWidth);
            outline[11].Y = (-halfThicknessY);

            // Only rotation is applied, because the sizes are already built into the outline
            // coordinates.
            SharpDX.Matrix rotation = Matrix.RotationZ(-angle * 3.1415927f / 180);
            for (int i = 0; i < pointCount; i++)
            {

                outline[i] = SharpDX.Vector2.TransformCoordinate(outline[i], rotation);

            }


            //OUTER BORDER 
            SharpDX.Vector2[] borderOutline = null;
            int borderPointCount = pointCount;
            if (hasBorder)
            {
                // The border outline pushes every coordinate out by the border width, widening the
                // arms and lengthening their ends alike. Example: border 1 turns (-2,-10) into
                // (-3,-11).
                float outerThickness = halfThickness + border;
                float outerHalfWidth = halfWidth + border;
                float outerHalfHeight = halfHeight + border;
                borderOutline = new SharpDX.Vector2[borderPointCount];

                borderOutline[0].X = -(outerThickness);
                borderOutline[0].Y = -(outerThickness);

                borderOutline[1].X = -(outerThickness);
                borderOutline[1].Y = (-outerHalfHeight);

                borderOutline[2].X = (outerThickness);
                borderOutline[2].Y = (-outerHalfHeight);

                borderOutline[3].X = (outerThickness);
                borderOutline[3].Y = (-outerThickness);

                borderOutline[4].X = (outerHalfWidth);
                borderOutline[4].Y = (-outerThickness);

                borderOutline[5].X = (outerHalfWidth);
                borderOutline[5].Y = (outerThickness);

                borderOutline[6].X = (outerThickness);
                borderOutline[6].Y = (outerThickness);

                borderOutline[7].X = (outerThickness);
                borderOutline[7].Y = (outerHalfHeight);

                borderOutline[8].X = (-outerThickness);
                borderOutline[8].Y = (outerHalfHeight);

                borderOutline[9].X = (-outerThickness);
                borderOutline[9].Y = (outerThickness);

                borderOutline[10].X = (-outerHalfWidth);
                borderOutline[10].Y = (outerThickness);

                borderOutline[11].X = (-outerHalfWidth);
                borderOutline[11].Y = (-outerThickness);

                for (int i = 0; i < borderPointCount; i++)
                {

                    borderOutline[i] = SharpDX.Vector2.TransformCoordinate(borderOutline[i], rotation);

                }
            }

            // There is one fill triangle per outline point, plus two border triangles per outline
            // edge when a border is drawn.
            int fillTriangleCount = pointCount;
            int borderTriangleCount = 0;
            if (hasBorder)
            {
                borderTriangleCount = borderPointCount * 2;
            }
            // Example: with a border, (12 + 24) * 3 = 108 vertices. Without one, 36.
            vertexCount = (fillTriangleCount + borderTriangleCount) * 3;

            vertices = ceihz(null, vertexCount, out fromPool);
            int index = 0;
            // Border vertices take the front of the array, and the fill fan takes the last 36
            // entries.
            if (hasBorder)
            {

                // Each row holds two triangles covering the quad between an outline edge and the
                // matching border edge. Twelve rows give the 72 vertices written below.
                SharpDX.Vector2[] borderTriangles = { borderOutline[1], borderOutline[2], outline[2], borderOutline[1], outline[2], outline[1],
                                       borderOutline[2], borderOutline[3], outline[2], outline[2], borderOutline[3], outline[3],
                                       borderOutline[3], borderOutline[4], outline[4], borderOutline[3], outline[4], outline[3],
                                       borderOutline[4], borderOutline[5], outline[4], outline[4], borderOutline[5], outline[5],
                                       outline[5], borderOutline[5], borderOutline[6], outline[6], outline[5], borderOutline[6],
                                       borderOutline[6], borderOutline[7], outline[7], outline[6], borderOutline[6], outline[7],
                                       outline[8], borderOutline[7], borderOutline[8], outline[8], outline[7], borderOutline[7],
                                       borderOutline[9], outline[8], borderOutline[8], outline[9], outline[8], borderOutline[9],
                                       outline[10], borderOutline[9], borderOutline[10], outline[10], outline[9], borderOutline[9],
                                       borderOutline[11], outline[10], borderOutline[10], borderOutline[11], outline[11], outline[10],
                                       borderOutline[11], borderOutline[0], outline[11], borderOutline[0], outline[0], outline[11],
                                       borderOutline[1], outline[1], borderOutline[0], outline[1], outline[0], borderOutline[0]};

                // 12 * 6 = 72 matches the table length.
                int borderVertexCount = borderPointCount * 6;
                for (int i = 0; i < borderVertexCount; i++)
                {
                    vertices[index].dvaep = center.X + borderTriangles[i].X;
                    vertices[index].dvaeq = center.Y + borderTriangles[i].Y;
                    vertices[index].dvaer = lineColor;
                    index++;
                }
            }

            // borderPointCount always equals pointCount (12), so the fan loop visits every outline
            // point whether or not a border exists.
            for (int i = 0; i < borderPointCount; i++)
            {

                // When thickness is below width and height, every outline point is visible from
                // the center, so a fan of center, outline[i], outline[i+1] covers the cross.
                vertices[index].dvaep = center.X;
                vertices[index].dvaeq = center.Y;
                vertices[index].dvaer = innerColor;
                index++;

                vertices[index].dvaep = center.X + outline[i].X;
                vertices[index].dvaeq = center.Y + outline[i].Y;
                vertices[index].dvaer = outerColor;
                index++;
                int next = i + 1;
                // The last outline edge wraps from point 11 back to point 0.
                if (i == pointCount - 1)
                {
                    next = 0;
                }
                vertices[index].dvaep = center.X + outline[next].X;
                vertices[index].dvaeq = center.Y + outline[next].Y;
                vertices[index].dvaer = outerColor;
                index++;
            }

            return vertices;
        }

        /// <summary>
        /// Four-blade figure. One template triangle with its tip at the center is copied at 0, 90,
        /// 180 and 270 degrees. Tips get color1 and base corners get color2. When borderWidth &gt;
        /// 0, a border-colored band of two triangles per blade is written first, wrapping each
        /// blade's outer edge.
        /// </summary>
        private gtanh[] ceigm(ElvaRo.RenderingDefinitions.PointFloat center, gtarw markerShape, bool flag, float width, float height, float borderWidth, int borderColor, float angle, int color1, int color2, gtarv fillStyle, out int vertexCount)
        {
            int innerColor = color1;
            int outerColor = color2;
            // default(gtarv) again collapses the gradient to solid color1.
            if (fillStyle == default(gtarv))
            {
                outerColor = innerColor;
            }
            int lineColor = borderColor;
            int triangleCount = 4;
            int cornerCount = 3;
            gtanh[] vertices = null;

            // The border growth is borderWidth as a fraction of half the height. Example:
            // borderWidth 2 with height 20 gives 0.2, so the border edge is scaled 1.2 times.
            float borderGrowth = borderWidth / height * 2;
            bool hasBorder = false;
            if (borderWidth > 0)
            {
                hasBorder = true;
            }

            SharpDX.Vector2[] template = new SharpDX.Vector2[cornerCount];
            // Template blade: tip at the origin, base from x = -0.35 to 0.35 at y = -1. After
            // scaling, the base lies half the height from center.
            template[0].X = 0;
            template[0].Y = 0;
            template[1].X = -0.35f;
            template[1].Y = -1;
            template[2].X = 0.35f;
            template[2].Y = -1;
            SharpDX.Matrix scale = Matrix.Scaling(width / 2, height / 2, 0);
            // step rotates the template to each blade's position before scaling. Blades at 90 and
            // 270 degrees therefore reach out width/2 along x, while the other two reach height/2.
            SharpDX.Matrix step = Matrix.Identity;
            SharpDX.Matrix rotation = Matrix.RotationZ(-angle * 3.1415927f / 180);
            SharpDX.Vector2[] points = new SharpDX.Vector2[triangleCount * cornerCount];
            // π/2 per blade for four blades.
            float stepAngle = 2 * 3.1415927f / triangleCount;
            for (int i = 0; i < triangleCount; i++)
            {
                points[i * cornerCount] = template[0];
                points[i * cornerCount + 1] = template[1];
                points[i * cornerCount + 2] = template[2];
                points[i * cornerCount] = SharpDX.Vector2.TransformCoordinate(points[i * cornerCount], step * scale * rotation);
                points[i * cornerCount + 1] = SharpDX.Vector2.TransformCoordinate(points[i * cornerCount + 1], step * scale * rotation);
                points[i * cornerCount + 2] = SharpDX.Vector2.TransformCoordinate(points[i * cornerCount + 2], step * scale * rotation);
                // step is rebuilt absolutely for the next blade, giving (i+1) * 90 degrees.
                step = Matrix.RotationZ((i + 1) * stepAngle);
            }

            SharpDX.Vector2[] borderPoints = null;
            if (hasBorder)
            {
                // Only the base corners (template 1 and 2) are grown. The band therefore lies past
                // each blade's outer edge and does not touch the tip.
                SharpDX.Matrix borderScale = Matrix.Scaling(width / 2 * (1 + borderGrowth), height / 2 * (1 + borderGrowth), 0);
                int borderCornerCount = cornerCount - 1;
                borderPoints = new SharpDX.Vector2[triangleCount * borderCornerCount];
                // step is reset so the border blades use the same four angles as the fill blades.
                step = Matrix.Identity;
                for (int i = 0; i < triangleCount; i++)
                {
                    borderPoints[i * borderCornerCount] = template[1];
                    borderPoints[i * borderCornerCount + 1] = template[2];
                    borderPoints[i * borderCornerCount] = SharpDX.Vector2.TransformCoordinate(borderPoints[i * borderCornerCount], step * borderScale * rotation);
                    borderPoints[i * borderCornerCount + 1] = SharpDX.Vector2.TransformCoordinate(borderPoints[i * borderCornerCount + 1], step * borderScale * rotation);
                    step = Matrix.RotationZ((i + 1) * stepAngle);
                }
            }


            // Example: 4 fill triangles give 12 vertices. With a border, 24 more make 36.
            int count = triangleCount * 3;
            if (hasBorder)
            {
                count += triangleCount * 2 * 3;
            }

            vertexCount = count;

            vertices = new gtanh[vertexCount];
            int index = 0;
            if (hasBorder)
            {
                index = 0;
                // pointIndex starts at each blade's first base corner (slot 1) and advances by 3.
                // borderIndex advances by 2 over the grown base corners.
                int pointIndex = 1;
                int borderIndex = 0;
                for (int i = 0; i < triangleCount; i++)
                {
                    // The two triangles (grown0, grown1, base1) and (grown0, base1, base0) cover
                    // the quad between the grown base edge and the blade's own base.
                    vertices[index].dvaep = center.X + borderPoints[borderIndex].X;
                    vertices[index].dvaeq = center.Y + borderPoints[borderIndex].Y;
                    vertices[index].dvaer = lineColor;
                    index++;

                    vertices[index].dvaep = center.X + borderPoints[borderIndex + 1].X;
                    vertices[index].dvaeq = center.Y + borderPoints[borderIndex + 1].Y;
                    vertices[index].dvaer = lineColor;
                    index++;

                    vertices[index].dvaep = center.X + points[pointIndex + 1].X;
                    vertices[index].dvaeq = center.Y + points[pointIndex + 1].Y;
                    vertices[index].dvaer = lineColor;
                    index++;

                    vertices[index].dvaep = center.X + borderPoints[borderIndex].X;
                    vertices[index].dvaeq = center.Y + borderPoints[borderIndex].Y;
                    vertices[index].dvaer = lineColor;
                    index++;

                    vertices[index].dvaep = center.X + points[pointIndex + 1].X;
                    vertices[index].dvaeq = center.Y + points[pointIndex + 1].Y;
                    vertices[index].dvaer = lineColor;
                    index++;
                    vertices[index].dvaep = center.X + points[pointIndex].X;
                    vertices[index].dvaeq = center.Y + points[pointIndex].Y;
                    vertices[index].dvaer = lineColor;
                    index++;

                    borderIndex += 2;
                    pointIndex += 3;
                }
            }


            // Fill blades follow any border vertices. Each is tip, base, base, with the center
            // color at the tip.
            for (int i = 0; i < triangleCount; i++)
            {
                vertices[index].dvaep = center.X + points[i * cornerCount].X;
                vertices[index].dvaeq = center.Y + points[i * cornerCount].Y;
                vertices[index].dvaer = innerColor;
                index++;

                vertices[index].dvaep = center.X + points[i * cornerCount + 1].X;
                vertices[index].dvaeq = center.Y + points[i * cornerCount + 1].Y;
                vertices[index].dvaer = outerColor;
                index++;

                vertices[index].dvaep = center.X + points[i * cornerCount + 2].X;
                vertices[index].dvaeq = center.Y + points[i * cornerCount + 2].Y;
                vertices[index].dvaer = outerColor;
                index++;

            }
            return vertices;
        }

        /// <summary>
        /// Triangle outline. Three corners are placed on rays from center, both at full size and
        /// shrunk by twice borderWidth. Each side's band is written as two triangles, 18 vertices,
        /// all in color. The inner corners, relative to center, go out through innerPoints.
        /// </summary>
        private gtanh[] ceign(ElvaRo.RenderingDefinitions.PointFloat center, gtarw markerShape, gtaoi shape, bool flag, float width, float height, float borderWidth, float angle, out SharpDX.Vector2[] innerPoints, int color)
        {
            int cornerCount = 3;
            int lineColor = color;
            SharpDX.Vector2 up = new SharpDX.Vector2(0, -1.0f);
            // The radius factor is 2/π. Example: width 10 gives an x scale of about 6.37 on the
            // unit direction.
            float radiusFactor = 2.0f / 3.1415927f;
            SharpDX.Matrix outerScale = Matrix.Scaling(width * radiusFactor, height * radiusFactor, 0);
            // Shrinking both sizes by 2 * borderWidth puts each inner corner on the same ray as
            // its outer corner, closer to center.
            SharpDX.Matrix innerScale = Matrix.Scaling((width - borderWidth * 2) * radiusFactor, (height - borderWidth * 2) * radiusFactor, 0);
            SharpDX.Matrix rotation = Matrix.RotationZ(-angle * 3.1415927f / 180);
            SharpDX.Vector2[] outer = new SharpDX.Vector2[cornerCount];
            SharpDX.Vector2[] inner = new SharpDX.Vector2[cornerCount];

            for (int i = 0; i < cornerCount; i++)
            {
                // Rotation by (i+1) * 120 degrees makes corner 2 a full turn, so before scaling it
                // lies on the (0,-1) direction itself.
                SharpDX.Matrix turn = Matrix.RotationZ((i + 1) * 2 * 3.1415927f / cornerCount);
                outer[i] = SharpDX.Vector2.TransformCoordinate(up, turn);
                outer[i] = SharpDX.Vector2.TransformCoordinate(outer[i], outerScale * rotation);
                inner[i] = SharpDX.Vector2.TransformCoordinate(up, turn);
                inner[i] = SharpDX.Vector2.TransformCoordinate(inner[i], innerScale * rotation);
            }
            innerPoints = inner;
            int index = 0;
            // 3 sides x 2 triangles x 3 vertices.
            gtanh[] vertices = new gtanh[3 * 3 * 2];
            // Side between corners 0 and 1: triangles (outer0, inner1, inner0) and (outer0,
            // outer1, inner1).
            vertices[index].dvaep = center.X + outer[0].X;
            vertices[index].dvaeq = center.Y + outer[0].Y;
            vertices[index++].dvaer = lineColor;

            vertices[index].dvaep = center.X + inner[1].X;
            vertices[index].dvaeq = center.Y + inner[1].Y;
            vertices[index++].dvaer = lineColor;

            vertices[index].dvaep = center.X + inner[0].X;
            vertices[index].dvaeq = center.Y + inner[0].Y;
            vertices[index++].dvaer = lineColor;

            vertices[index].dvaep = center.X + outer[0].X;
            vertices[index].dvaeq = center.Y + outer[0].Y;
            vertices[index++].dvaer = lineColor;

            vertices[index].dvaep = center.X + outer[1].X;
            vertices[index].dvaeq = center.Y + outer[1].Y;
            vertices[index++].dvaer = lineColor;

            vertices[index].dvaep = center.X + inner[1].X;
            vertices[index].dvaeq = center.Y + inner[1].Y;
            vertices[index++].dvaer = lineColor;

            // Side between corners 0 and 2: triangles (outer0, inner0, inner2) and (outer0,
            // inner2, outer2).
            vertices[index].dvaep = center.X + outer[0].X;
            vertices[index].dvaeq = center.Y + outer[0].Y;
            vertices[index++].dvaer = lineColor;

            vertices[index].dvaep = center.X + inner[0].X;
            vertices[index].dvaeq = center.Y + inner[0].Y;
            vertices[index++].dvaer = lineColor;

            vertices[index].dvaep = center.X + inner[2].X;
            vertices[index].dvaeq = center.Y + inner[2].Y;
            vertices[index++].dvaer = lineColor;

            vertices[index].dvaep = center.X + outer[0].X;
            vertices[index].dvaeq = center.Y + outer[0].Y;
            vertices[index++].dvaer = lineColor;

            vertices[index].dvaep = center.X + inner[2].X;
            vertices[index].dvaeq = center.Y + inner[2].Y;
            vertices[index++].dvaer = lineColor;

            vertices[index].dvaep = center.X + outer[2].X;
            vertices[index].dvaeq = center.Y + outer[2].Y;
            vertices[index++].dvaer = lineColor;

            // Side between corners 1 and 2: triangles (inner2, inner1, outer1) and (inner2,
            // outer1, outer2).
            vertices[index].dvaep = center.X + inner[2].X;
            vertices[index].dvaeq = center.Y + inner[2].Y;
            vertices[index++].dvaer = lineColor;

            vertices[index].dvaep = center.X + inner[1].X;
            vertices[index].dvaeq = center.Y + inner[1].Y;
            vertices[index++].dvaer = lineColor;

            vertices[index].dvaep = center.X + outer[1].X;
            vertices[index].dvaeq = center.Y + outer[1].Y;
            vertices[index++].dvaer = lineColor;

            vertices[index].dvaep = center.X + inner[2].X;
            vertices[index].dvaeq = center.Y + inner[2].Y;
            vertices[index++].dvaer = lineColor;

            vertices[index].dvaep = center.X + outer[1].X;
            vertices[index].dvaeq = center.Y + outer[1].Y;
            vertices[index++].dvaer = lineColor;

            vertices[index].dvaep = center.X + outer[2].X;
            vertices[index].dvaeq = center.Y + outer[2].Y;
            vertices[index++].dvaer = lineColor;
            return vertices;

        }

        /// <summary>
        /// Fills a triangle from three offsets relative to center. For gtarv.dskvv, default(gtarv),
        /// or equal colors it writes one triangle with per-corner colors. For any other style with
        /// distinct colors it writes a three-triangle fan with color1 at the center and color2 at
        /// the corners.
        /// </summary>
        private gtanh[] ceigo(ElvaRo.RenderingDefinitions.PointFloat center, gtarw markerShape, gtaoi shape, bool flag, float width, float height, float borderWidth, float angle, SharpDX.Vector2[] points, int color1, int color2, gtarv fillStyle, gtars gradientDirection, out int vertexCount)
        {

            int cornerCount = 3;
            gtanh[] vertices = null;
            int index = 0;


            if (fillStyle == gtarv.dskvv || fillStyle == default(gtarv) || color1 == color2)
            {
                int firstColor = color1;
                int secondColor = color2;
                // The gradient collapses to solid color1 for default(gtarv), or for dskvv with the
                // default gtars direction.
                if ((fillStyle == gtarv.dskvv && gradientDirection == default(gtars)) || fillStyle == default(gtarv))
                {
                    secondColor = firstColor;
                }
                // The default mapping gives corner 0 the first color and corners 1 and 2 the
                // second. bouhl swaps that, bouhm gives corner 2 alone the second color, and bouhk
                // or bouhp give corner 1 alone the second color. Any other direction keeps the
                // default.
                int colorA = firstColor;
                int colorB = secondColor;
                int colorC = secondColor;
                if (gradientDirection == gtars.bouhl)
                {
                    colorA = secondColor;
                    colorB = firstColor;
                    colorC = firstColor;
                }
                else if (gradientDirection == gtars.bouhm)
                {
                    colorA = firstColor;
                    colorB = firstColor;
                    colorC = secondColor;
                }
                else if (gradientDirection == gtars.bouhk || gradientDirection == gtars.bouhp)
                {
                    colorA = firstColor;
                    colorB = secondColor;
                    colorC = firstColor;
                }

                // Gradient mode writes exactly one triangle.
                vertexCount = 3;
                vertices = new gtanh[vertexCount];
                vertices[index].dvaep = center.X + points[0].X;
                vertices[index].dvaeq = center.Y + points[0].Y;
                vertices[index].dvaer = colorA;
                index++;

                vertices[index].dvaep = center.X + points[1].X;
                vertices[index].dvaeq = center.Y + points[1].Y;
                vertices[index].dvaer = colorB;
                index++;

                vertices[index].dvaep = center.X + points[2].X;
                vertices[index].dvaeq = center.Y + points[2].Y;
                vertices[index].dvaer = colorC;
                index++;
            }
            else
            {
                // Radial mode: each triangle is center, points[i], points[i+1], with the last
                // wrapping to points[0]. That gives 9 vertices.
                int centerColor = color1;
                int edgeColor = color2;

                vertexCount = cornerCount * 3;
                vertices = new gtanh[vertexCount];
                for (int i = 0; i < cornerCount; i++)
                {
                    vertices[index].dvaep = center.X;
                    vertices[index].dvaeq = center.Y;
                    vertices[index].dvaer = centerColor;
                    index++;

                    vertices[index].dvaep = center.X + points[i].X;
                    vertices[index].dvaeq = center.Y + points[i].Y;
                    vertices[index].dvaer = edgeColor;
                    index++;

                    int next = i + 1;
                    if (i == cornerCount - 1)
                    {
                        next = 0;
                    }

                    vertices[index].dvaep = center.X + points[next].X;
                    vertices[index].dvaeq = center.Y + points[next].Y;
                    vertices[index].dvaer = edgeColor;
                    index++;
                }
            }

            return vertices;
        }

        /// <summary>
        /// Places three corners exactly as ceign places its outer corners, using the 2/π factor and
        /// (i+1) * 120-degree turns, then passes them to ceigo for coloring and vertex output.
        /// </summary>
        private gtanh[] ceigp(ElvaRo.RenderingDefinitions.PointFloat center, gtarw markerShape, gtaoi shape, bool flag, float width, float height, float borderWidth, float angle, int color1, int color2, gtarv fillStyle, gtars gradientDirection, out int vertexCount)
        {
            int cornerCount = 3;
            SharpDX.Vector2 up = new SharpDX.Vector2(0, -1.0f);
            float radiusFactor = 2.0f / 3.1415927f;
            SharpDX.Matrix scale = Matrix.Scaling(width * radiusFactor, height * radiusFactor, 0);
            SharpDX.Matrix rotation = Matrix.RotationZ(-angle * 3.1415927f / 180);
            SharpDX.Vector2[] corners = new SharpDX.Vector2[cornerCount];
            for (int i = 0; i < cornerCount; i++)
            {
                SharpDX.Matrix turn = Matrix.RotationZ((i + 1) * 2 * 3.1415927f / cornerCount);
                corners[i] = SharpDX.Vector2.TransformCoordinate(up, turn);
                corners[i] = SharpDX.Vector2.TransformCoordinate(corners[i], scale * rotation);
            }


            // Corners are still offsets. ceigo adds center and sets vertexCount.
            return ceigo(center, markerShape, shape, flag, width, height, borderWidth, angle, corners, color1, color2, fillStyle, gradientDirection, out vertexCount);

        }


        /// <summary>
        /// Fills a four-point shape given as offsets from center. Gradient-style fills give two
        /// triangles (6 vertices). Other styles with distinct colors give a four-triangle fan from
        /// center (12 vertices). There is no count out-parameter, so callers read the array length.
        /// </summary>
        private gtanh[] ceigq(ElvaRo.RenderingDefinitions.PointFloat center, gtarw markerShape, gtaoi shape, bool flag, float width, float height, float borderWidth, float angle, SharpDX.Vector2[] points, int color1, int color2, gtarv fillStyle, gtars gradientDirection)
        {

            int firstColor = color1;
            int secondColor = color2;
            int cornerCount = 4;
            gtanh[] vertices = null;

            // The collapse to one color happens before the branch, so solid fills still take the
            // two-triangle path with identical colors.
            if ((fillStyle == gtarv.dskvv && gradientDirection == default(gtars)) || fillStyle == default(gtarv))
            {
                secondColor = firstColor;
            }

            // A style other than dskvv or default, with equal colors, also takes the two-triangle
            // path. There a gradient and a solid fill look the same.
            if (fillStyle == gtarv.dskvv || fillStyle == default(gtarv) || color1 == color2)
            {

                // Defaults: A and C get the first color, B and D the second. bouhn and bouho set
                // the same values explicitly, and any unlisted direction keeps them.
                int colorA = firstColor;
                int colorB = secondColor;
                int colorC = firstColor;
                int colorD = secondColor;

                if (gradientDirection == gtars.bouhn || gradientDirection == gtars.bouho)
                {
                    colorA = firstColor;
                    colorB = secondColor;
                    colorC = firstColor;
                    colorD = secondColor;
                }
                else if (gradientDirection == gtars.bouhl)
                {
                    colorA = secondColor;
                    colorB = firstColor;
                    colorC = secondColor;
                    colorD = firstColor;
                }
                else if (gradientDirection == gtars.bouhk || gradientDirection == gtars.bouhp)
                {
                    colorA = firstColor;
                    colorB = firstColor;
                    colorC = secondColor;
                    colorD = secondColor;
                }
                else if (gradientDirection == gtars.bouhm)
                {
                    colorA = secondColor;
                    colorB = secondColor;
                    colorC = firstColor;
                    colorD = firstColor;
                }


                // The quad is split along the diagonal from points[0] to points[2]: triangle (3,
                // 0, 2) and triangle (0, 1, 2).
                float firstX1 = points[3].X;
                float firstX2 = points[0].X;
                float firstX3 = points[2].X;
                float firstY1 = points[3].Y;
                float firstY2 = points[0].Y;
                float firstY3 = points[2].Y;

                float secondX1 = points[0].X;
                float secondX2 = points[1].X;
                float secondX3 = points[2].X;
                float secondY1 = points[0].Y;
                float secondY2 = points[1].Y;
                float secondY3 = points[2].Y;

                int triangleCount = 2;
                int cornersPerTriangle = 3;

                vertices = new gtanh[triangleCount * cornersPerTriangle];

                int index = 0;
                // Color slots by point: points[3] gets A, points[0] gets C, points[2] gets B and
                // points[1] gets D. The shared diagonal ends carry the same color in both
                // triangles, so the seam does not show a color jump.
                vertices[index].dvaep = center.X + firstX1;
                vertices[index].dvaeq = center.Y + firstY1;
                vertices[index++].dvaer = colorA;

                vertices[index].dvaep = center.X + firstX2;
                vertices[index].dvaeq = center.Y + firstY2;
                vertices[index++].dvaer = colorC;

                vertices[index].dvaep = center.X + firstX3;
                vertices[index].dvaeq = center.Y + firstY3;
                vertices[index++].dvaer = colorB;

                vertices[index].dvaep = center.X + secondX1;
                vertices[index].dvaeq = center.Y + secondY1;
                vertices[index++].dvaer = colorC;

                vertices[index].dvaep = center.X + secondX2;
                vertices[index].dvaeq = center.Y + secondY2;
                vertices[index++].dvaer = colorD;

                vertices[index].dvaep = center.X + secondX3;
                vertices[index].dvaeq = center.Y + secondY3;
                vertices[index++].dvaer = colorB;


            }
            else
            {
                // Radial mode uses color1 at the center and color2 at every corner, with the last
                // triangle wrapping from points[3] to points[0].
                int centerColor = color1;
                int edgeColor = color2;


                int count = cornerCount;
                vertices = new gtanh[3 * count];
                int index = 0;
                for (int i = 0; i < cornerCount; i++)
                {
                    vertices[index].dvaep = center.X;
                    vertices[index].dvaeq = center.Y;
                    vertices[index].dvaer = centerColor;
                    index++;

                    vertices[index].dvaep = center.X + points[i].X;
                    vertices[index].dvaeq = center.Y + points[i].Y;
                    vertices[index].dvaer = edgeColor;
                    index++;

                    int next = i + 1;
                    if (i == cornerCount - 1)
                    {
                        next = 0;
                    }

                    vertices[index].dvaep = center.X + points[next].X;
                    vertices[index].dvaeq = center.Y + points[next].Y;
                    vertices[index].dvaer = edgeColor;
                    index++;

                }
            }

            return vertices;

        }
    }
}

#endregion
