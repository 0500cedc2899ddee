/*
 * Generates vertex arrays on the CPU for the 2D primitives of the Direct3D 11 renderer, and sets
 * up blend-related render state. Each geometry builder turns points or a centre, sizes, colours
 * and, for rotated shapes, an angle in degrees into a flat array. Consecutive triples in that
 * array each describe one triangle, with X written to rbejo, Y to rbejp and an int colour per
 * vertex; rbeuj instead emits tavsk vertices that also carry texture coordinates. Rectangles go
 * through rberb, which builds one-pixel axis-aligned strips itself and otherwise passes scaled,
 * rotated unit-square corners to rbere for solid, linear or centre-out fills. rbera and rberg also
 * return outlines relative to the centre through out parameters. rbesz derives anti-alias state
 * from m_uiAntiAliasFactor and then configures blending through rbeta.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using System.Drawing.Text;

namespace ElvaRo.RenderingEngine
{
    partial class RenderingEngineDX11
    {

 
        /// <summary>
        /// Widens a polyline into a ribbon of triangles lineWidth thick. With separateSegments
        /// false, the points form one connected strip: each segment becomes a two-triangle quad,
        /// and between neighbouring segments a six-vertex join fills the gaps at the shared point.
        /// With separateSegments true, points are taken in pairs (0-1, 2-3, ...) as independent
        /// segments with no joins, and an odd trailing point is ignored.
        /// </summary>
        private tavsh[] rbgbm(PointFloat[] points, bool separateSegments, float lineWidth, int lineColor, int[] pointColors)
        {
            int length = points.Length;
            // With fewer than two points there is no segment, and the method returns null rather
            // than an empty array, so callers must handle null.
            if (length < 2)
            {
                return null;
            }
            int defaultColor = lineColor;
            int segmentCount = length - 1;
            int vertexCount;
            if (separateSegments)
            {
                // Separate mode gives one quad per point pair; for example, 5 points give 5 / 2 *
                // 6 = 12 vertices, covering segments 0-1 and 2-3.
                vertexCount = length / 2 * 6;
            }
            else
            {
                // Joined mode gives 6 vertices per segment plus a 6-vertex join between each
                // neighbouring pair: 6s + 6(s - 1) = 12(s - 1) + 6. Example: 4 points give s = 3
                // and 2 * 12 + 6 = 30, that is 18 quad vertices plus 12 join vertices.
                vertexCount = (segmentCount - 1) * 2 * 6 + 6;
            }
            // Per-point colours are used only when they match the points one to one; a null or
            // wrong-length array is replaced wholesale by lineColor for every point, never applied
            // in part.
            if (pointColors == null || pointColors.Length != points.Length)
            {
                pointColors = new int[length];
                for (int i = 0; i < length; i++)
                {
                    pointColors[i] = defaultColor;
                }
            }
            tavsh[] vertices = new tavsh[vertexCount];
            // These locals carry state across iterations: the current segment's centre line and
            // edge corners, the next segment precomputed one step ahead, and six join vertices
            // waiting to be written.
            PointFloat start = default;
            PointFloat startLeft = default;
            PointFloat startRight = default;
            PointFloat end = default;
            PointFloat endLeft = default;
            PointFloat endRight = default;
            PointFloat nextStart = default;
            PointFloat nextStartLeft = default;
            PointFloat nextStartRight = default;
            PointFloat nextEnd = default;
            PointFloat nextEndLeft = default;
            PointFloat nextEndRight = default;
            PointFloat join1 = default;
            PointFloat join2 = default;
            PointFloat join3 = default;
            PointFloat join4 = default;
            PointFloat join5 = default;
            PointFloat join6 = default;
            float angle = 0f;
            float nextAngle = 0f;
            float halfWidth = lineWidth / 2f;
            bool isLastSegment = false;
            float offsetX;
            float offsetY;
            int vertexIndex = 0;
            // joinPending carries a join computed in one iteration into the next, so the join
            // triangles land in the buffer between the two quads they connect.
            bool joinPending = false;
            int startColor = 0;
            int endColor = 0;
            if (separateSegments)
            {
                isLastSegment = true;
            }
            int lastSegmentIndex = segmentCount - 1;
            for (int i = 0; i < segmentCount; i++)
            {
                bool computeSegment;
                if (separateSegments)
                {
                    isLastSegment = !isLastSegment;
                    computeSegment = true;
                }
                else
                {
                    // In joined mode only the first segment computes its corners here; later
                    // segments take the next* values computed one iteration earlier, so each
                    // segment's corners are computed once.
                    computeSegment = (i == 0);
                    isLastSegment = (i == lastSegmentIndex);
                }
                // The join is written before the current quad and uses endColor while it still
                // holds the shared point's colour from the previous segment, because the else
                // branch below has not yet advanced it.
                if (joinPending && !separateSegments)
                {
                    vertices[vertexIndex].rbejo = join1.X;
                    vertices[vertexIndex].rbejp = join1.Y;
                    vertices[vertexIndex].Color = endColor;
                    vertexIndex++;
                    vertices[vertexIndex].rbejo = join2.X;
                    vertices[vertexIndex].rbejp = join2.Y;
                    vertices[vertexIndex].Color = endColor;
                    vertexIndex++;
                    vertices[vertexIndex].rbejo = join3.X;
                    vertices[vertexIndex].rbejp = join3.Y;
                    vertices[vertexIndex].Color = endColor;
                    vertexIndex++;
                    vertices[vertexIndex].rbejo = join4.X;
                    vertices[vertexIndex].rbejp = join4.Y;
                    vertices[vertexIndex].Color = endColor;
                    vertexIndex++;
                    vertices[vertexIndex].rbejo = join5.X;
                    vertices[vertexIndex].rbejp = join5.Y;
                    vertices[vertexIndex].Color = endColor;
                    vertexIndex++;
                    vertices[vertexIndex].rbejo = join6.X;
                    vertices[vertexIndex].rbejp = join6.Y;
                    vertices[vertexIndex].Color = endColor;
                    vertexIndex++;
                    joinPending = false;
                }
                if (computeSegment)
                {
                    start = points[i];
                    end = points[i + 1];
                    startColor = pointColors[i];
                    endColor = pointColors[i + 1];
                    // A zero-length segment leaves angle unchanged, so its width offset reuses the
                    // previous direction (or 0 for the first segment) instead of calling Atan2(0,
                    // 0).
                    if (start.X != end.X || start.Y != end.Y)
                    {
                        float deltaX = end.X - start.X;
                        angle = (float)Math.Atan2(end.Y - start.Y, deltaX);
                    }
                    // Sin and cos come from Math.Sin/Cos. The
                    // offset is halfWidth * (sin a, -cos a), which is perpendicular to the
                    // direction (cos a, sin a). Example: a horizontal segment (a = 0) gives offset
                    // (0, -halfWidth), so the "left" edge sits halfWidth above in y.
                    offsetX = halfWidth * (float)Math.Sin(angle);
                    offsetY = (0f - halfWidth) * (float)Math.Cos(angle);
                    startLeft.X = start.X + offsetX;
                    startLeft.Y = start.Y + offsetY;
                    endLeft.X = end.X + offsetX;
                    endLeft.Y = end.Y + offsetY;
                    startRight.X = start.X - offsetX;
                    startRight.Y = start.Y - offsetY;
                    endRight.X = end.X - offsetX;
                    endRight.Y = end.Y - offsetY;
                }
                else
                {
                    // Takes over the segment precomputed last iteration; startColor receives the
                    // old endColor, the shared point's colour, before endColor moves on to
                    // points[i + 1].
                    angle = nextAngle;
                    start = nextStart;
                    end = nextEnd;
                    startLeft = nextStartLeft;
                    endLeft = nextEndLeft;
                    startRight = nextStartRight;
                    endRight = nextEndRight;
                    startColor = endColor;
                    endColor = pointColors[i + 1];
                }
                // The next segment is precomputed only while one follows; that guarantees points[i
                // + 2] exists.
                if (!isLastSegment && !separateSegments && i < segmentCount - 1)
                {
                    nextStart = end;
                    nextEnd = points[i + 2];
                    if (nextStart.X != nextEnd.X || nextStart.Y != nextEnd.Y)
                    {
                        float nextDeltaX = nextEnd.X - nextStart.X;
                        nextAngle = (float)Math.Atan2(nextEnd.Y - nextStart.Y, nextDeltaX);
                    }
                    offsetX = halfWidth * (float)Math.Sin(nextAngle);
                    offsetY = (0f - halfWidth) * (float)Math.Cos(nextAngle);
                    nextStartLeft.X = nextStart.X + offsetX;
                    nextStartLeft.Y = nextStart.Y + offsetY;
                    nextEndLeft.X = nextEnd.X + offsetX;
                    nextEndLeft.Y = nextEnd.Y + offsetY;
                    nextStartRight.X = nextStart.X - offsetX;
                    nextStartRight.Y = nextStart.Y - offsetY;
                    nextEndRight.X = nextEnd.X - offsetX;
                    nextEndRight.Y = nextEnd.Y - offsetY;
                    // The join is the triangles (endLeft, nextStartLeft, end) and (end,
                    // nextStartRight, endRight), one on each side of the shared point. This covers
                    // the gap on the outer side of a bend whichever way the line turns.
                    join1 = endLeft;
                    join2 = nextStartLeft;
                    join3 = end;
                    join4 = end;
                    join5 = nextStartRight;
                    join6 = endRight;
                    joinPending = true;
                }
                // The quad is split into (startLeft, endRight, startRight) and (startLeft,
                // endLeft, endRight). Start corners carry startColor and end corners endColor, so
                // the colour blends along the segment.
                vertices[vertexIndex].rbejo = startLeft.X;
                vertices[vertexIndex].rbejp = startLeft.Y;
                vertices[vertexIndex].Color = startColor;
                vertexIndex++;
                vertices[vertexIndex].rbejo = endRight.X;
                vertices[vertexIndex].rbejp = endRight.Y;
                vertices[vertexIndex].Color = endColor;
                vertexIndex++;
                vertices[vertexIndex].rbejo = startRight.X;
                vertices[vertexIndex].rbejp = startRight.Y;
                vertices[vertexIndex].Color = startColor;
                vertexIndex++;
                vertices[vertexIndex].rbejo = startLeft.X;
                vertices[vertexIndex].rbejp = startLeft.Y;
                vertices[vertexIndex].Color = startColor;
                vertexIndex++;
                vertices[vertexIndex].rbejo = endLeft.X;
                vertices[vertexIndex].rbejp = endLeft.Y;
                vertices[vertexIndex].Color = endColor;
                vertexIndex++;
                vertices[vertexIndex].rbejo = endRight.X;
                vertices[vertexIndex].rbejp = endRight.Y;
                vertices[vertexIndex].Color = endColor;
                vertexIndex++;
                if (separateSegments)
                {
                    // Together with the loop's own increment, this steps i by two, moving to the
                    // next point pair.
                    i++;
                }
            }
            // The written count equals the preallocated vertexCount in both modes (for example 30
            // for four joined points, 12 for five separate ones), so the returned length is
            // vertexCount.
            Array.Resize(ref vertices, vertexIndex);
            return vertices;
        }

        /// <summary>
        /// Sets the render state keyed by tavuz.rbgnm to whether m_uiAntiAliasFactor exceeds 1, and
        /// picks m_AntiAliasState from the same test, so factors 0 and 1 both count as off. It then
        /// applies blending with Add and the factors daoef.rbgeg and daoef.rbgeh through rbeta.
        /// </summary>
        private void rbesz()
        {
            rbhnr(tavuz.rbgnm, m_uiAntiAliasFactor > 1);
            m_AntiAliasState = ((m_uiAntiAliasFactor > 1) ? RenderingEngineBase.jjbmg.daobh : RenderingEngineBase.jjbmg.daobi);
            rbeta(BlendOperation.Add, daoef.rbgeg, daoef.rbgeh);
        }

        /// <summary>
        /// Writes eight render-state entries through rbhnr in a fixed order. The entry keyed
        /// tavuz.rbglu is switched on and the next three receive the caller's operation and source
        /// and destination factors. Then tavuz.rbgoz is switched on, and its three companions get
        /// fixed values (Add, daoef.rbgej, daoef.rbgem) whatever the arguments.
        /// </summary>
        private void rbeta(BlendOperation blendOperation, daoef sourceBlend, daoef destinationBlend)
        {
            rbhnr(tavuz.rbglu, true);
            rbhnr(tavuz.rbgnu, blendOperation);
            rbhnr(tavuz.rbgln, sourceBlend);
            rbhnr(tavuz.rbglo, destinationBlend);
            rbhnr(tavuz.rbgoz, true);
            rbhnr(tavuz.rbgpc, BlendOperation.Add);
            rbhnr(tavuz.rbgpa, daoef.rbgej);
            rbhnr(tavuz.rbgpb, daoef.rbgem);
        }

        /// <summary>
        /// Fills every field of RenderTarget[0] that is still at its enum's zero value: Add for
        /// both operations, SourceAlpha for the source factors, InverseSourceAlpha for the
        /// destination factors, and a full write mask, which together give standard alpha blending.
        /// Non-zero fields and other render targets stay as given. Because a zero
        /// ColorWriteMaskFlags means no channels, a description that asks for no colour writes
        /// comes back with All.
        /// </summary>
        private static BlendStateDescription rbgbn(BlendStateDescription description)
        {
            if (description.RenderTarget[0].BlendOperation == default(BlendOperation))
            {
                description.RenderTarget[0].BlendOperation = BlendOperation.Add;
            }
            if (description.RenderTarget[0].AlphaBlendOperation == default(BlendOperation))
            {
                description.RenderTarget[0].AlphaBlendOperation = BlendOperation.Add;
            }
            if (description.RenderTarget[0].DestinationAlphaBlend == default(BlendOption))
            {
                description.RenderTarget[0].DestinationAlphaBlend = BlendOption.InverseSourceAlpha;
            }
            if (description.RenderTarget[0].DestinationBlend == default(BlendOption))
            {
                description.RenderTarget[0].DestinationBlend = BlendOption.InverseSourceAlpha;
            }
            if (description.RenderTarget[0].RenderTargetWriteMask == default(ColorWriteMaskFlags))
            {
                description.RenderTarget[0].RenderTargetWriteMask = ColorWriteMaskFlags.All;
            }
            if (description.RenderTarget[0].SourceAlphaBlend == default(BlendOption))
            {
                description.RenderTarget[0].SourceAlphaBlend = BlendOption.SourceAlpha;
            }
            if (description.RenderTarget[0].SourceBlend == default(BlendOption))
            {
                description.RenderTarget[0].SourceBlend = BlendOption.SourceAlpha;
            }
            return description;
        }

        /// <summary>
        /// Builds a single-colour textured rectangle of six tavsk vertices at z 0, centred on
        /// center and turned by angle degrees. Its texture coordinates span the full 0..1 range in
        /// both directions.
        /// </summary>
        private tavsk[] rbeuj(PointFloat center, float width, float height, float depth, float angle, int fillColor)
        {
            int color = fillColor;
            int cornerCount = 4;
            // Scaling by half the extents maps the ±1 unit-square corners onto the rectangle, and
            // scaling * rotation scales first and then rotates under SharpDX's row-vector
            // convention. Example: width 4, height 2, angle 90 takes corner (1, -1) to (2, -1),
            // then rotating by -90 degrees gives (-1, -2).
            Matrix scaling = Matrix.Scaling(width / 2f, height / 2f, 0f);
            Matrix rotation = Matrix.RotationZ((0f - angle) * (float)Math.PI / 180f);
            Vector2[] corners = new Vector2[cornerCount];
            corners[0].X = 1f;
            corners[0].Y = -1f;
            corners[1].X = 1f;
            corners[1].Y = 1f;
            corners[2].X = -1f;
            corners[2].Y = 1f;
            corners[3].X = -1f;
            corners[3].Y = -1f;
            for (int i = 0; i < cornerCount; i++)
            {
                corners[i] = Vector2.TransformCoordinate(corners[i], scaling * rotation);
            }
            // The triangles (c3, c0, c2) and (c0, c1, c2) share the diagonal c0-c2. Texture
            // coordinates follow each corner's unrotated signs: x -1 gives u 0, x +1 gives u 1, y
            // -1 gives v 0 and y +1 gives v 1, so the image turns with the quad.
            float firstX = corners[3].X;
            float secondX = corners[0].X;
            float thirdX = corners[2].X;
            float firstY = corners[3].Y;
            float secondY = corners[0].Y;
            float thirdY = corners[2].Y;
            float fourthX = corners[0].X;
            float fifthX = corners[1].X;
            float sixthX = corners[2].X;
            float fourthY = corners[0].Y;
            float fifthY = corners[1].Y;
            float sixthY = corners[2].Y;
            int triangleCount = 2;
            int verticesPerTriangle = 3;
            tavsk[] vertices = new tavsk[triangleCount * verticesPerTriangle];
            int vertexIndex = 0;
            float textureLeft = 0f;
            float textureRight = 1f;
            float textureTop = 0f;
            float textureBottom = 1f;
            float centerX = center.X;
            float centerY = center.Y;
            float z = 0f;
            vertices[vertexIndex++] = new tavsk(centerX + firstX, centerY + firstY, z, 1f, color, textureLeft, textureTop);
            vertices[vertexIndex++] = new tavsk(centerX + secondX, centerY + secondY, z, 1f, color, textureRight, textureTop);
            vertices[vertexIndex++] = new tavsk(centerX + thirdX, centerY + thirdY, z, 1f, color, textureLeft, textureBottom);
            vertices[vertexIndex++] = new tavsk(centerX + fourthX, centerY + fourthY, z, 1f, color, textureRight, textureTop);
            vertices[vertexIndex++] = new tavsk(centerX + fifthX, centerY + fifthY, z, 1f, color, textureRight, textureBottom);
            vertices[vertexIndex++] = new tavsk(centerX + sixthX, centerY + sixthY, z, 1f, color, textureLeft, textureBottom);
            return vertices;
        }

        /// <summary>
        /// Builds a rectangular frame: the outer rectangle width x height, minus an inner one inset
        /// by borderWidth on every side, as 8 triangles, two per side. innerCorners receives the
        /// inner rectangle rotated like the frame but relative to center and not translated, the
        /// same form rbere takes for its corners.
        /// </summary>
        private tavsh[] rbera(PointFloat center, tavvw fillMode, tawca style, bool enabled, float width, float height, float borderWidth, float angle, out Vector2[] innerCorners, int color)
        {
            int vertexColor = color;
            tavsh[] vertices = null;
            int cornerCount = 4;
            innerCorners = new Vector2[cornerCount];
            Vector2[] outerCorners = new Vector2[cornerCount];
            outerCorners[0].X = width / 2f;
            outerCorners[0].Y = (0f - height) / 2f;
            outerCorners[1].X = width / 2f;
            outerCorners[1].Y = height / 2f;
            outerCorners[2].X = (0f - width) / 2f;
            outerCorners[2].Y = height / 2f;
            outerCorners[3].X = (0f - width) / 2f;
            outerCorners[3].Y = (0f - height) / 2f;
            // Example: width 10, height 6 and borderWidth 1 give outer corner 0 at (5, -3) and
            // inner corner 0 at (4, -2). A borderWidth above half the smaller side puts inner
            // corners past the opposite edge.
            innerCorners[0].X = (width - borderWidth * 2f) / 2f;
            innerCorners[0].Y = (0f - (height - borderWidth * 2f)) / 2f;
            innerCorners[1].X = (width - borderWidth * 2f) / 2f;
            innerCorners[1].Y = (height - borderWidth * 2f) / 2f;
            innerCorners[2].X = (0f - (width - borderWidth * 2f)) / 2f;
            innerCorners[2].Y = (height - borderWidth * 2f) / 2f;
            innerCorners[3].X = (0f - (width - borderWidth * 2f)) / 2f;
            innerCorners[3].Y = (0f - (height - borderWidth * 2f)) / 2f;
            // Rotation is skipped for any multiple of 360, including 0. It rotates by the negated
            // angle with the same x*cos - y*sin, x*sin + y*cos form as SharpDX's RotationZ, so the
            // frame turns like the other builders' shapes.
            if (angle % 360f != 0f)
            {
                float cos = (float)Math.Cos((0f - angle) * (float)Math.PI / 180f);
                float sin = (float)Math.Sin((0f - angle) * (float)Math.PI / 180f);
                for (int i = 0; i < cornerCount; i++)
                {
                    float x = outerCorners[i].X * cos - outerCorners[i].Y * sin;
                    float y = outerCorners[i].X * sin + outerCorners[i].Y * cos;
                    outerCorners[i].X = x;
                    outerCorners[i].Y = y;
                    x = innerCorners[i].X * cos - innerCorners[i].Y * sin;
                    y = innerCorners[i].X * sin + innerCorners[i].Y * cos;
                    innerCorners[i].X = x;
                    innerCorners[i].Y = y;
                }
            }
            Vector2[] allCorners = new Vector2[cornerCount * 2];
            for (int j = 0; j < 4; j++)
            {
                allCorners[j] = outerCorners[j];
            }
            for (int k = 0; k < 4; k++)
            {
                allCorners[k + 4] = innerCorners[k];
            }
            int outer0 = 0;
            int outer1 = 1;
            int outer2 = 2;
            int outer3 = 3;
            int inner0 = 4;
            int inner1 = 5;
            int inner2 = 6;
            int inner3 = 7;
            // In allCorners, indices 0-3 are outer corners and 4-7 inner. Each consecutive pair of
            // triangles covers one side strip: the +x side (corners 0/1), the -y side (3/0), the
            // -x side (3/2) and the +y side (2/1).
            int[] indices = new int[24]
            {
                inner0, outer1, inner1, inner0, outer0, outer1, outer3, inner0, inner3, outer3,
                outer0, inner0, outer3, inner3, inner2, outer3, inner2, outer2, inner2, inner1,
                outer1, inner2, outer1, outer2
            };
            int triangleCount = 8;
            int verticesPerTriangle = 3;
            vertices = new tavsh[triangleCount * verticesPerTriangle];
            int vertexIndex = 0;
            for (int l = 0; l < indices.Length; l++)
            {
                // Positions are translated by center only here; the innerCorners handed back stay
                // relative to the centre.
                vertices[vertexIndex].rbejp = center.Y + allCorners[indices[l]].Y;
                vertices[vertexIndex].rbejo = center.X + allCorners[indices[l]].X;
                vertices[vertexIndex].Color = vertexColor;
                vertexIndex++;
            }
            return vertices;
        }

        /// <summary>
        /// Fills a quad from four centre-relative corners in rberb's order (before rotation 0: +x
        /// -y, 1: +x +y, 2: -x +y, 3: -x -y); corners must hold at least four entries. Solid and
        /// linear-gradient fills produce a two-triangle quad with per-corner colours. Any other
        /// fill style with two different colours produces a four-triangle fan, 12 vertices, shading
        /// from color1 at the centre to color2 at the edges.
        /// </summary>
        private tavsh[] rbere(PointFloat center, int color1, int color2, tavvv fillStyle, tavvs gradientDirection, Vector2[] corners)
        {
            int color = color1;
            int secondColor = color2;
            int cornerCount = 4;
            tavsh[] vertices = null;
            // Since && binds tighter than ||, color2 is dropped (a solid color1 fill) when
            // fillStyle is the default, or when it is rbgsm with the default direction.
            if (fillStyle == tavvv.rbgsm && gradientDirection == default(tavvs) || fillStyle == default(tavvv))
            {
                secondColor = color;
            }
            // The quad path covers rbgsm, the default style and equal colours; every other style
            // with differing colours falls to the fan below.
            if (fillStyle == tavvv.rbgsm || fillStyle == default(tavvv) || color1 == color2)
            {
                // Starting assignment: corners 0 and 3 (the -y side) get the first colour and 1
                // and 2 get the second, a gradient along y. rbgsh, rbgsi and any direction not
                // tested below keep it.
                int cornerColor3 = color;
                int cornerColor2 = secondColor;
                int cornerColor0 = color;
                int cornerColor1 = secondColor;
                if (gradientDirection == tavvs.rbgsh || gradientDirection == tavvs.rbgsi)
                {
                    cornerColor3 = color;
                    cornerColor2 = secondColor;
                    cornerColor0 = color;
                    cornerColor1 = secondColor;
                }
                else if (gradientDirection == tavvs.rbgsg)
                {
                    // rbgsg swaps the y-wise gradient, putting the second colour on the -y side.
                    cornerColor3 = secondColor;
                    cornerColor2 = color;
                    cornerColor0 = secondColor;
                    cornerColor1 = color;
                }
                else if (gradientDirection == tavvs.rbgsf || gradientDirection == tavvs.rbgsj)
                {
                    // rbgsf and rbgsj give corners 2 and 3 (the -x side) the first colour and the
                    // +x side the second, a gradient along x; rbgfj below reverses it.
                    cornerColor3 = color;
                    cornerColor2 = color;
                    cornerColor0 = secondColor;
                    cornerColor1 = secondColor;
                }
                else if (gradientDirection == tavvs.rbgfj)
                {
                    cornerColor3 = secondColor;
                    cornerColor2 = secondColor;
                    cornerColor0 = color;
                    cornerColor1 = color;
                }
                // Uses the same diagonal split as rbeuj: triangles (3, 0, 2) and (0, 1, 2).
                float firstX = corners[3].X;
                float secondX = corners[0].X;
                float thirdX = corners[2].X;
                float firstY = corners[3].Y;
                float secondY = corners[0].Y;
                float thirdY = corners[2].Y;
                float fourthX = corners[0].X;
                float fifthX = corners[1].X;
                float sixthX = corners[2].X;
                float fourthY = corners[0].Y;
                float fifthY = corners[1].Y;
                float sixthY = corners[2].Y;
                int triangleCount = 2;
                int verticesPerTriangle = 3;
                vertices = new tavsh[triangleCount * verticesPerTriangle];
                int vertexIndex = 0;
                vertices[vertexIndex].rbejo = center.X + firstX;
                vertices[vertexIndex].rbejp = center.Y + firstY;
                vertices[vertexIndex].Color = cornerColor3;
                vertexIndex++;
                vertices[vertexIndex].rbejo = center.X + secondX;
                vertices[vertexIndex].rbejp = center.Y + secondY;
                vertices[vertexIndex].Color = cornerColor0;
                vertexIndex++;
                vertices[vertexIndex].rbejo = center.X + thirdX;
                vertices[vertexIndex].rbejp = center.Y + thirdY;
                vertices[vertexIndex].Color = cornerColor2;
                vertexIndex++;
                vertices[vertexIndex].rbejo = center.X + fourthX;
                vertices[vertexIndex].rbejp = center.Y + fourthY;
                vertices[vertexIndex].Color = cornerColor0;
                vertexIndex++;
                vertices[vertexIndex].rbejo = center.X + fifthX;
                vertices[vertexIndex].rbejp = center.Y + fifthY;
                vertices[vertexIndex].Color = cornerColor1;
                vertexIndex++;
                vertices[vertexIndex].rbejo = center.X + sixthX;
                vertices[vertexIndex].rbejp = center.Y + sixthY;
                vertices[vertexIndex].Color = cornerColor2;
                vertexIndex++;
            }
            else
            {
                // One triangle per edge: the centre vertex gets color1 and both edge ends color2,
                // so interpolation fades from the centre outward. The last edge wraps from corner
                // 3 back to 0.
                int centerColor = color1;
                int edgeColor = color2;
                vertices = new tavsh[cornerCount * 3];
                int vertexIndex = 0;
                for (int i = 0; i < cornerCount; i++)
                {
                    vertices[vertexIndex].rbejo = center.X;
                    vertices[vertexIndex].rbejp = center.Y;
                    vertices[vertexIndex].Color = centerColor;
                    vertexIndex++;
                    vertices[vertexIndex].rbejo = center.X + corners[i].X;
                    vertices[vertexIndex].rbejp = center.Y + corners[i].Y;
                    vertices[vertexIndex].Color = edgeColor;
                    vertexIndex++;
                    int nextCorner = i + 1;
                    if (i == cornerCount - 1)
                    {
                        nextCorner = 0;
                    }
                    vertices[vertexIndex].rbejo = center.X + corners[nextCorner].X;
                    vertices[vertexIndex].rbejp = center.Y + corners[nextCorner].Y;
                    vertices[vertexIndex].Color = edgeColor;
                    vertexIndex++;
                }
            }
            return vertices;
        }

        /// <summary>
        /// Builds a filled rectangle. A rectangle with angle exactly 0 and width or height exactly
        /// 1 gets a direct six-vertex strip; every other case builds scaled, rotated corners and
        /// hands them to rbere.
        /// </summary>
        private tavsh[] rberb(PointFloat center, tawca style, bool enabled, float width, float height, float depth, float angle, int color1, int color2, tavvv fillStyle, tavvs gradientDirection)
        {
            if (angle == 0f)
            {
                // These comparisons are exact. When both sides equal 1, the horizontal branch wins
                // because height is tested first.
                if (height == 1f || width == 1f)
                {
                    tavsh[] vertices = new tavsh[6];
                    if (height == 1f)
                    {
                        // The strip spans center.Y to center.Y + 1 rather than centring on
                        // center.Y. Example: center (10, 5) and width 8 give x 6..14 and y 5..6.
                        float halfWidth = width / 2f;
                        vertices[0].rbejo = center.X - halfWidth;
                        vertices[0].rbejp = center.Y;
                        vertices[1].rbejo = center.X + halfWidth;
                        vertices[1].rbejp = center.Y;
                        vertices[2].rbejo = center.X - halfWidth;
                        vertices[2].rbejp = center.Y + 1f;
                        vertices[3].rbejo = center.X + halfWidth;
                        vertices[3].rbejp = center.Y;
                        vertices[4].rbejo = center.X + halfWidth;
                        vertices[4].rbejp = center.Y + 1f;
                        vertices[5].rbejo = center.X - halfWidth;
                        vertices[5].rbejp = center.Y + 1f;
                        // Only gradients along the strip's length apply: rbgsf and rbgsj run
                        // color1 at the left to color2 at the right, and rbgfj runs the other way,
                        // matching rbere's x-wise mapping. Other directions, and any fill style
                        // other than rbgsm, give solid color1; in this path that includes styles
                        // which rbere would fill as a centre fan.
                        if (fillStyle == tavvv.rbgsm)
                        {
                            switch (gradientDirection)
                            {
                                case tavvs.rbgsf:
                                case tavvs.rbgsj:
                                    vertices[0].Color = color1;
                                    vertices[1].Color = color2;
                                    vertices[2].Color = color1;
                                    vertices[3].Color = color2;
                                    vertices[4].Color = color2;
                                    vertices[5].Color = color1;
                                    break;
                                case tavvs.rbgfj:
                                    vertices[0].Color = color2;
                                    vertices[1].Color = color1;
                                    vertices[2].Color = color2;
                                    vertices[3].Color = color1;
                                    vertices[4].Color = color1;
                                    vertices[5].Color = color2;
                                    break;
                                default:
                                    {
                                        for (int j = 0; j < vertices.Length; j++)
                                        {
                                            vertices[j].Color = color1;
                                        }

                                        break;
                                    }
                            }
                        }
                        else
                        {
                            for (int k = 0; k < vertices.Length; k++)
                            {
                                vertices[k].Color = color1;
                            }
                        }
                    }
                    else
                    {
                        // This is the vertical counterpart, spanning center.X to center.X + 1.
                        // rbgsg puts color2 at the smaller y and color1 at the larger, and rbgsh
                        // and rbgsi reverse that, matching rbere's y-wise mapping.
                        float halfHeight = height / 2f;
                        vertices[0].rbejo = center.X;
                        vertices[0].rbejp = center.Y - halfHeight;
                        vertices[1].rbejo = center.X + 1f;
                        vertices[1].rbejp = center.Y - halfHeight;
                        vertices[2].rbejo = center.X;
                        vertices[2].rbejp = center.Y + halfHeight;
                        vertices[3].rbejo = center.X + 1f;
                        vertices[3].rbejp = center.Y - halfHeight;
                        vertices[4].rbejo = center.X + 1f;
                        vertices[4].rbejp = center.Y + halfHeight;
                        vertices[5].rbejo = center.X;
                        vertices[5].rbejp = center.Y + halfHeight;
                        if (fillStyle == tavvv.rbgsm)
                        {
                            switch (gradientDirection)
                            {
                                case tavvs.rbgsg:
                                    vertices[0].Color = color2;
                                    vertices[1].Color = color2;
                                    vertices[2].Color = color1;
                                    vertices[3].Color = color2;
                                    vertices[4].Color = color1;
                                    vertices[5].Color = color1;
                                    break;
                                case tavvs.rbgsh:
                                case tavvs.rbgsi:
                                    vertices[0].Color = color1;
                                    vertices[1].Color = color1;
                                    vertices[2].Color = color2;
                                    vertices[3].Color = color1;
                                    vertices[4].Color = color2;
                                    vertices[5].Color = color2;
                                    break;
                                default:
                                    {
                                        for (int l = 0; l < vertices.Length; l++)
                                        {
                                            vertices[l].Color = color1;
                                        }

                                        break;
                                    }
                            }
                        }
                        else
                        {
                            for (int m = 0; m < vertices.Length; m++)
                            {
                                vertices[m].Color = color1;
                            }
                        }
                    }

                    return vertices;
                }
            }
            int cornerCount = 4;
            // Uses the same scale-then-rotate unit square as rbeuj, in the corner order rbere
            // expects.
            Matrix scaling = Matrix.Scaling(width / 2f, height / 2f, 0f);
            Matrix rotation = Matrix.RotationZ((0f - angle) * (float)Math.PI / 180f);
            Vector2[] corners = new Vector2[cornerCount];
            corners[0].X = 1f;
            corners[0].Y = -1f;
            corners[1].X = 1f;
            corners[1].Y = 1f;
            corners[2].X = -1f;
            corners[2].Y = 1f;
            corners[3].X = -1f;
            corners[3].Y = -1f;
            for (int n = 0; n < cornerCount; n++)
            {
                corners[n] = Vector2.TransformCoordinate(corners[n], scaling * rotation);
            }
            return rbere(center, color1, color2, fillStyle, gradientDirection, corners);
        }

        /// <summary>
        /// Builds a single-colour elliptical ring between an outer ellipse (outerWidth x
        /// outerHeight) and an inner one, turned by angle degrees. outerPoints receives the outer
        /// outline relative to center, untranslated.
        /// </summary>
        private tavsh[] rberg(PointFloat center, float outerWidth, float outerHeight, float innerWidth, float innerHeight, float angle, int fillColor, out Vector2[] outerPoints)
        {
            // The point count grows with the square root of the inner size. For example, inner 30
            // x 20 gives sqrt(50) = 7.07, truncated to 7, so 18 points. The count is always even
            // and at least 4 for non-negative sizes.
            int pointCount = 4 + 2 * (int)Math.Sqrt(innerHeight + innerWidth);
            int color = fillColor;
            tavsh[] vertices = null;
            Vector2 unitVector = new Vector2(1f, 0f);
            Matrix outerScaling = Matrix.Scaling(outerWidth / 2f, outerHeight / 2f, 0f);
            Matrix innerScaling = Matrix.Scaling(innerWidth / 2f, innerHeight / 2f, 0f);
            Matrix stepRotation = Matrix.Identity;
            Matrix rotation = Matrix.RotationZ((0f - angle) * (float)Math.PI / 180f);
            float pi = (float)Math.PI;
            Vector2[] innerPoints = new Vector2[pointCount];
            Vector2[] outer = new Vector2[pointCount];
            // For point i, stepRotation turns (1, 0) to i * 2π / n, the scaling stretches it to
            // (cos t * w/2, sin t * h/2) on the ellipse, and rotation applies the shape's angle.
            // stepRotation is updated only after use, so point 0 uses the identity. The inner and
            // outer ellipses share each parameter t, so their spokes line up.
            for (int i = 0; i < pointCount; i++)
            {
                outer[i] = Vector2.TransformCoordinate(unitVector, stepRotation * outerScaling * rotation);
                innerPoints[i] = Vector2.TransformCoordinate(unitVector, stepRotation * innerScaling * rotation);
                stepRotation = Matrix.RotationZ((float)(i + 1) * 2f * pi / (float)pointCount);
            }
            outerPoints = outer;
            vertices = new tavsh[pointCount * 3 * 2];
            int vertexIndex = 0;
            // Each step adds (outer j, inner j, outer next) and (inner j, inner next, outer next),
            // a quad between neighbouring spokes, and the last step wraps to point 0. That gives
            // 6n vertices in total.
            for (int j = 0; j < pointCount; j++)
            {
                int next = j + 1;
                if (j == pointCount - 1)
                {
                    next = 0;
                }
                vertices[vertexIndex].rbejo = center.X + outer[j].X;
                vertices[vertexIndex].rbejp = center.Y + outer[j].Y;
                vertices[vertexIndex].Color = color;
                vertexIndex++;
                vertices[vertexIndex].rbejo = center.X + innerPoints[j].X;
                vertices[vertexIndex].rbejp = center.Y + innerPoints[j].Y;
                vertices[vertexIndex].Color = color;
                vertexIndex++;
                vertices[vertexIndex].rbejo = center.X + outer[next].X;
                vertices[vertexIndex].rbejp = center.Y + outer[next].Y;
                vertices[vertexIndex].Color = color;
                vertexIndex++;
                vertices[vertexIndex].rbejo = center.X + innerPoints[j].X;
                vertices[vertexIndex].rbejp = center.Y + innerPoints[j].Y;
                vertices[vertexIndex].Color = color;
                vertexIndex++;
                vertices[vertexIndex].rbejo = center.X + innerPoints[next].X;
                vertices[vertexIndex].rbejp = center.Y + innerPoints[next].Y;
                vertices[vertexIndex].Color = color;
                vertexIndex++;
                vertices[vertexIndex].rbejo = center.X + outer[next].X;
                vertices[vertexIndex].rbejp = center.Y + outer[next].Y;
                vertices[vertexIndex].Color = color;
                vertexIndex++;
            }
            return vertices;
        }

        /// <summary>
        /// Builds a filled, axis-aligned ellipse of width x height as a triangle fan around center.
        /// The centre gets color1 and the rim color2, unless fillStyle is the default, which makes
        /// it solid color1. Rim positions come from polynomial series rather than Math.Sin and
        /// Math.Cos.
        /// </summary>
        private tavsh[] rberh(PointFloat center, tawca style, bool enabled, float width, float height, float depth, float angle, int color1, int color2, tavvv fillStyle)
        {
            // Uses the same count formula as rberg, applied to this ellipse's own size: width 20
            // and height 10 give sqrt(30) = 5.47, truncated to 5, so 14 rim points and 42
            // vertices.
            int pointCount = 4 + 2 * (int)Math.Sqrt(height + width);
            int centerColor = color1;
            int edgeColor = color2;
            if (fillStyle == default(tavvv))
            {
                edgeColor = centerColor;
            }
            tavsh[] vertices = new tavsh[pointCount * 3];
            int vertexIndex = 0;
            // The rim starts at (-width/2, 0), parameter -π. offsetX and offsetY carry the
            // previous rim point, so each triangle joins it to the newly computed one.
            float offsetX = 0f - width / 2f;
            float offsetY = 0f;
            for (int i = 0; i < pointCount - 1; i++)
            {
                vertices[vertexIndex].rbejo = center.X;
                vertices[vertexIndex].rbejp = center.Y;
                vertices[vertexIndex].Color = centerColor;
                vertexIndex++;
                vertices[vertexIndex].rbejo = center.X + offsetX;
                vertices[vertexIndex].rbejp = center.Y + offsetY;
                vertices[vertexIndex].Color = edgeColor;
                vertexIndex++;
                // The parameter for rim point i + 1 is (i + 1) * 2π / n - π, running from -π +
                // 2π/n to π - 2π/n. Subtracting π keeps it inside (-π, π), around the zero the
                // series below are expanded about.
                float pointAngle = (float)(i + 1) * 2f * (float)Math.PI / (float)pointCount - (float)Math.PI;
                // Sine uses Taylor terms up to x^11/11! and cosine up to x^10/10!. Their error
                // grows with |x| and is largest near ±π. At x = 0 they give sin 0 and cos 1,
                // placing that rim point at (width/2, 0) from the centre.
                float sine = pointAngle - pointAngle * pointAngle * pointAngle / 6f + pointAngle * pointAngle * pointAngle * pointAngle * pointAngle / 120f - pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle / 5040f + pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle / 362880f - pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle / 3.99168E+07f;
                offsetX = (1f - pointAngle * pointAngle * 0.5f + pointAngle * pointAngle * pointAngle * pointAngle / 24f - pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle / 720f + pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle / 40320f - pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle * pointAngle / 3628800f) * width / 2f;
                offsetY = sine * height / 2f;
                vertices[vertexIndex].rbejo = center.X + offsetX;
                vertices[vertexIndex].rbejp = center.Y + offsetY;
                vertices[vertexIndex].Color = edgeColor;
                vertexIndex++;
            }
            // The closing triangle joins the centre, the last rim point (copied from
            // vertices[vertexIndex - 2], the previous triangle's third vertex) and the first rim
            // point vertices[1]. It fills slots 3n - 3 to 3n - 1, so the 3n-element array is used
            // exactly, and vertexIndex needs no advance after the last write.
            vertices[vertexIndex].rbejo = center.X;
            vertices[vertexIndex].rbejp = center.Y;
            vertices[vertexIndex].Color = centerColor;
            vertexIndex++;
            vertices[vertexIndex].rbejo = vertices[vertexIndex - 2].rbejo;
            vertices[vertexIndex].rbejp = vertices[vertexIndex - 2].rbejp;
            vertices[vertexIndex].Color = edgeColor;
            vertexIndex++;
            vertices[vertexIndex].rbejo = vertices[1].rbejo;
            vertices[vertexIndex].rbejp = vertices[1].rbejp;
            vertices[vertexIndex].Color = edgeColor;
            return vertices;
        }

    }
}
