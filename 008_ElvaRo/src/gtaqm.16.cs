/*
 * Turns shapes into flat vertex arrays laid out as triangle lists, and sets the blend state used
 * to draw them. A polyline is widened into one quad per segment, made of two triangles. In strip
 * mode a pair of wedge triangles also fills the gap at each interior joint. One routine tags each
 * vertex with a per-segment float. The other gives each vertex a per-point colour and reports how
 * many vertices it wrote. Rotated rectangles become a textured quad, a border frame, or a gradient
 * fill. The frame passes its rotated inner corners out in the four-corner order the fill reads.
 * Blend settings go through xwzim, and one helper completes a Direct3D 11 blend description.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.PCL;
using ElvaRo.RenderingEngine;
using System;
using SharpDX.D3DCompiler;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;

internal partial class gtaqm : ElvaRo.RenderingEngine.RenderingEngineBase,
    gtast
{
    /// <summary>
    /// Widens a polyline into triangles whose vertices carry a position in fjwej and values[seg] in
    /// fjwek. The values array must hold at least one entry per segment drawn. In strip mode every
    /// point links to the next. In list mode points pair up as (0,1), (2,3) and so on, with no
    /// joints between pairs.
    /// </summary>
    private gtani[] ceiga(ElvaRo.RenderingDefinitions.PointFloat[] points, bool isLineList, float width, float[] values)
    {
        int count = points.Length;
        // Fewer than two points give no segment, so the result is null rather than an empty array.
        if (count < 2)
            return null;

        int lineSegments = count - 1;
        int bufSize;

        // Each segment needs 6 vertices for its quad. Strip mode adds 6 joint vertices per
        // interior point. For example, 4 points give 3 segments and (3-1)*12+6 = 30 vertices:
        // three quads and two joints.
        if (isLineList)
        {
            bufSize = lineSegments * 6;
        }
        else
            bufSize = (lineSegments - 1) * 12 + 6;

        gtani[] arr = new gtani[bufSize];

        PointFloat p0 = new PointFloat();
        PointFloat p1 = new PointFloat();
        PointFloat p0a = new PointFloat();
        PointFloat p1a = new PointFloat();
        PointFloat p0b = new PointFloat();
        PointFloat p1b = new PointFloat();

        PointFloat p0c = new PointFloat();
        PointFloat p1c = new PointFloat();
        PointFloat p0a2 = new PointFloat();
        PointFloat p1a2 = new PointFloat();
        PointFloat p0b2 = new PointFloat();
        PointFloat p1b2 = new PointFloat();

        PointFloat joint0 = new PointFloat();
        PointFloat joint1 = new PointFloat();
        PointFloat joint2 = new PointFloat();
        PointFloat joint3 = new PointFloat();
        PointFloat joint4 = new PointFloat();
        PointFloat joint5 = new PointFloat();

        float angle = 0.0f;
        float aPrev = 0.0f;
        float whalf = width / 2.0f;
        // When even is false, the next segment's geometry and the joint are prepared ahead. In
        // strip mode only the last segment has even set, because no segment follows it.
        bool even = false;
        if (isLineList)
            even = true;

        int lastSegment = lineSegments - 1;

         
        int arrayI = 0;
        // Joint triangles are built while the current segment is handled, but written at the start
        // of the next pass. This gives the buffer order quad, joint, next quad.
        bool finalQuad = false;

        for (int seg = 0; seg < lineSegments; seg++)
        {
            bool needToCalcAngle;
            if (!isLineList)
            {
                // In strip mode only the first segment computes its own offsets. Each later
                // segment reuses the p0c/p1c/...2 values that the previous pass computed ahead, so
                // every segment's offsets are computed exactly once.
                needToCalcAngle = seg == 0;
                even = seg == lastSegment;
            }
            else
            {
                even = !even;
                needToCalcAngle = true;
            }

            // Writes the two joint triangles saved last pass: (p1a, p0a2, p1) on the a side and
            // (p1, p0b2, p1b) on the b side. Both use the value of the segment now starting.
            if (finalQuad && !isLineList)
            {
                arr[arrayI].fjwej.X = joint0.X;
                arr[arrayI].fjwej.Y = joint0.Y;
                arr[arrayI].fjwek = values[seg];
                ++arrayI;

                arr[arrayI].fjwej.X = joint1.X;
                arr[arrayI].fjwej.Y = joint1.Y;
                arr[arrayI].fjwek = values[seg];
                ++arrayI;

                arr[arrayI].fjwej.X = joint2.X;
                arr[arrayI].fjwej.Y = joint2.Y;
                arr[arrayI].fjwek = values[seg];
                ++arrayI;

                arr[arrayI].fjwej.X = joint3.X;
                arr[arrayI].fjwej.Y = joint3.Y;
                arr[arrayI].fjwek = values[seg];
                ++arrayI;

                arr[arrayI].fjwej.X = joint4.X;
                arr[arrayI].fjwej.Y = joint4.Y;
                arr[arrayI].fjwek = values[seg];
                ++arrayI;

                arr[arrayI].fjwej.X = joint5.X;
                arr[arrayI].fjwej.Y = joint5.Y;
                arr[arrayI].fjwek = values[seg];
                ++arrayI;

                finalQuad = false;
            }

            if (needToCalcAngle)
            {
                p0 = points[seg];
                p1 = points[seg + 1];
                // When a segment has zero length, Atan2 is skipped and the previous angle is kept
                // (0 for the first segment). A repeated point therefore still gives a quad of full
                // width, though with no length.
                if ((p0.X != p1.X) || (p0.Y != p1.Y))
                {
                    float dx = (p1.X - p0.X);
                    angle = (float)Math.Atan2(p1.Y - p0.Y, dx);
                }
                // Sine and cosine of the angle, so the offset is whalf * (sin a, -cos a),
                // perpendicular to the direction (cos a, sin a). At a = 0: offsetX = 0 and dy =
                // -whalf, so a horizontal segment is widened vertically. The offset length is
                // whalf for every direction, steep or leftward segments included.
                float offsetX = (whalf * (float)Math.Sin(angle));
                float dy = -(whalf * (float)Math.Cos(angle));
                // The a corners sit on one side of the centre line and the b corners on the other,
                // each whalf away. The width across the quad is therefore exactly width.
                p0a.X = p0.X + offsetX;
                p0a.Y = p0.Y + dy;
                p1a.X = p1.X + offsetX;
                p1a.Y = p1.Y + dy;
                p0b.X = p0.X - offsetX;
                p0b.Y = p0.Y - dy;
                p1b.X = p1.X - offsetX;
                p1b.Y = p1.Y - dy;
            }
            else
            {
                // The lookahead from the previous pass already holds this segment's endpoints,
                // angle and offset corners.
                angle = aPrev;
                p0 = p0c;
                p1 = p1c;
                p0a = p0a2;
                p1a = p1a2;
                p0b = p0b2;
                p1b = p1b2;
            }

            if (!even)
            {
                // This guard keeps points[seg + 2] inside the array. The next segment's direction
                // is found here so that the joint at p1 can join this segment's end corners to the
                // next segment's start corners.
                if (seg < lineSegments - 1)
                {
                    p0c = p1;
                    p1c = points[seg + 2];
                    if ((p0c.X != p1c.X) || (p0c.Y != p1c.Y))
                    {
                        float dx = (p1c.X - p0c.X);
                        aPrev = (float)Math.Atan2(p1c.Y - p0c.Y, dx);
                    }

                    float offsetX = (whalf * (float)Math.Sin(aPrev));
                    float dy = -(whalf * (float)Math.Cos(aPrev));

                    p0a2.X = p0c.X + offsetX;
                    p0a2.Y = p0c.Y + dy;
                    p1a2.X = p1c.X + offsetX;
                    p1a2.Y = p1c.Y + dy;
                    p0b2.X = p0c.X - offsetX;
                    p0b2.Y = p0c.Y - dy;
                    p1b2.X = p1c.X - offsetX;
                    p1b2.Y = p1c.Y - dy;

                    // Each joint triangle fans from the shared point p1 to one end corner of this
                    // segment and one start corner of the next. This fills the wedge that opens on
                    // the outer side of a bend.
                    joint0 = p1a;
                    joint1 = p0a2;
                    joint2 = p1;
                    joint3 = p1;
                    joint4 = p0b2;
                    joint5 = p1b;

                    finalQuad = true;

                }
            }

            // The quad is written as triangles (p0a, p1b, p0b) and (p0a, p1a, p1b), which share
            // the diagonal p0a–p1b.
            arr[arrayI].fjwej.X = p0a.X;
            arr[arrayI].fjwej.Y = p0a.Y;
            arr[arrayI].fjwek = values[seg];
            ++arrayI;

            arr[arrayI].fjwej.X = p1b.X;
            arr[arrayI].fjwej.Y = p1b.Y;
            arr[arrayI].fjwek = values[seg];
            ++arrayI;

            arr[arrayI].fjwej.X = p0b.X;
            arr[arrayI].fjwej.Y = p0b.Y;
            arr[arrayI].fjwek = values[seg];
            ++arrayI;

            arr[arrayI].fjwej.X = p0a.X;
            arr[arrayI].fjwej.Y = p0a.Y;
            arr[arrayI].fjwek = values[seg];
            ++arrayI;

            arr[arrayI].fjwej.X = p1a.X;
            arr[arrayI].fjwej.Y = p1a.Y;
            arr[arrayI].fjwek = values[seg];
            ++arrayI;

            arr[arrayI].fjwej.X = p1b.X;
            arr[arrayI].fjwej.Y = p1b.Y;
            arr[arrayI].fjwek = values[seg];
            ++arrayI;

            // Together with the loop's own increment, this steps seg by two in list mode, so each
            // pair of points is one separate segment.
            if (isLineList)
                seg++;

        }
        return arr;
    }

    /// <summary>
    /// Builds the same widened polyline as ceiga, but with coloured vertices. It writes X to dvaep,
    /// Y to dvaeq and an int colour to dvaer. The used length goes back in vertexCount, and the
    /// array and bufferCreated come from ceihz.
    /// </summary>
    private gtanh[] ceigb(ElvaRo.RenderingDefinitions.PointFloat[] points, bool isLineList, float width, int color, int[] colors, out int vertexCount, out bool bufferCreated)
    {
            bufferCreated = false;
            vertexCount = 0;
            int count = points.Length;
            if (count < 2)
            {
                return null;
            }

            int someColor = color;
            // If the colour array is missing or its length does not match the points, every point
            // gets the single colour, so the line draws in one solid colour.
            if (colors == null || colors.Length != points.Length)
            {
                colors = new int[count];
                for (int i = 0; i < count; i++)
                {
                    colors[i] = someColor;
                }
            }

            int lineSegments = count - 1;
            int bufSize;
            if (!isLineList)
            {
                bufSize = (lineSegments - 1) * 12 + 6;
            }
            else
            {
                // List mode counts whole pairs only. For example, 5 points give 5/2 = 2 pairs and
                // 12 vertices. The leftover fifth point is never drawn, because seg steps by two
                // and stops at lineSegments.
                bufSize = (count) / 2 * 6;
            }

            // The array is sized by bufSize. vertexCount, not the array length, tells how much of
            // it this method filled.
            gtanh[] arr = ceihz(null, bufSize, out bufferCreated);

            PointFloat p0 = new PointFloat();
            PointFloat p1 = new PointFloat();
            PointFloat p0a = new PointFloat();
            PointFloat p1a = new PointFloat();
            PointFloat p0b = new PointFloat();
            PointFloat p1b = new PointFloat();

            PointFloat p0c = new PointFloat();
            PointFloat p1c = new PointFloat();
            PointFloat p0a2 = new PointFloat();
            PointFloat p1a2 = new PointFloat();
            PointFloat p0b2 = new PointFloat();
            PointFloat p1b2 = new PointFloat();

            PointFloat joint0 = new PointFloat();
            PointFloat joint1 = new PointFloat();
            PointFloat joint2 = new PointFloat();
            PointFloat joint3 = new PointFloat();
            PointFloat joint4 = new PointFloat();
            PointFloat joint5 = new PointFloat();

            float angle = 0.0f;
            float aPrev = 0.0f;
            float whalf = width / 2.0f;
            bool even = false;
            if (isLineList)
                even = true;

            int lastSegment = lineSegments - 1;

            int arrayI = 0;

            bool finalQuad = false;
            int colorP0 = 0;
            int colorP1 = 0;

            for (int seg = 0; seg < lineSegments; seg++)
            {
                bool needToCalcAngle;
                if (!isLineList)
                {
                    needToCalcAngle = seg == 0;
                    even = seg == lastSegment;
                }
                else
                {
                    even = !even;
                    needToCalcAngle = true;
                }

                if (finalQuad && !isLineList)
                {
                    arr[arrayI].dvaep = joint0.X;
                    arr[arrayI].dvaeq = joint0.Y;
                    // Joint vertices use colorP1, which at this point still holds the colour of
                    // the shared point. A joint therefore takes the colour of the vertex it fans
                    // around.
                    arr[arrayI].dvaer = colorP1;
                    ++arrayI;

                    arr[arrayI].dvaep = joint1.X;
                    arr[arrayI].dvaeq = joint1.Y;
                    arr[arrayI].dvaer = colorP1;
                    ++arrayI;

                    arr[arrayI].dvaep = joint2.X;
                    arr[arrayI].dvaeq = joint2.Y;
                    arr[arrayI].dvaer = colorP1;
                    ++arrayI;

                    arr[arrayI].dvaep = joint3.X;
                    arr[arrayI].dvaeq = joint3.Y;
                    arr[arrayI].dvaer = colorP1;
                    ++arrayI;

                    arr[arrayI].dvaep = joint4.X;
                    arr[arrayI].dvaeq = joint4.Y;
                    arr[arrayI].dvaer = colorP1;
                    ++arrayI;

                    arr[arrayI].dvaep = joint5.X;
                    arr[arrayI].dvaeq = joint5.Y;
                    arr[arrayI].dvaer = colorP1;
                    ++arrayI;

                    finalQuad = false;
                }

                if (needToCalcAngle)
                {
                    p0 = points[seg];
                    p1 = points[seg + 1];
                    // The start corners take the first point's colour and the end corners take the
                    // second's. Each quad then blends between its two endpoint colours.
                    colorP0 = colors[seg];
                    colorP1 = colors[seg + 1];
                    if ((p0.X != p1.X) || (p0.Y != p1.Y))
                    {
                        float dx = (p1.X - p0.X);
                        angle = (float)Math.Atan2(p1.Y - p0.Y, dx);
                    }
                    float offsetX = (whalf * (float)Math.Sin(angle));
                    float dy = -(whalf * (float)Math.Cos(angle));
                    p0a.X = p0.X + offsetX;
                    p0a.Y = p0.Y + dy;
                    p1a.X = p1.X + offsetX;
                    p1a.Y = p1.Y + dy;
                    p0b.X = p0.X - offsetX;
                    p0b.Y = p0.Y - dy;
                    p1b.X = p1.X - offsetX;
                    p1b.Y = p1.Y - dy;
                }
                else
                {
                    angle = aPrev;
                    p0 = p0c;
                    p1 = p1c;
                    p0a = p0a2;
                    p1a = p1a2;
                    p0b = p0b2;
                    p1b = p1b2;
                    // Moving to the next strip segment, the old end colour becomes the new start
                    // colour, so colours stay continuous across a joint.
                    colorP0 = colorP1;
                    colorP1 = colors[seg + 1];
                }

                // The lookahead and joint are skipped in list mode, so separate pairs never get
                // joint triangles.
                if (!even && !isLineList)
                {
                    if (seg < lineSegments - 1)
                    {
                        p0c = p1;
                        p1c = points[seg + 2];
                        if ((p0c.X != p1c.X) || (p0c.Y != p1c.Y))
                        {
                            float dx = (p1c.X - p0c.X);
                            aPrev = (float)Math.Atan2(p1c.Y - p0c.Y, dx);
                        }

                        float offsetX = (whalf * (float)Math.Sin(aPrev));
                        float dy = -(whalf * (float)Math.Cos(aPrev));

                        p0a2.X = p0c.X + offsetX;
                        p0a2.Y = p0c.Y + dy;
                        p1a2.X = p1c.X + offsetX;
                        p1a2.Y = p1c.Y + dy;
                        p0b2.X = p0c.X - offsetX;
                        p0b2.Y = p0c.Y - dy;
                        p1b2.X = p1c.X - offsetX;
                        p1b2.Y = p1c.Y - dy;

                        joint0 = p1a;
                        joint1 = p0a2;
                        joint2 = p1;
                        joint3 = p1;
                        joint4 = p0b2;
                        joint5 = p1b;

                        finalQuad = true;
                    }
                }

                // The p0 corners get colorP0 and the p1 corners get colorP1. For example, colours
                // red then blue give a quad that fades from red to blue along the segment.
                arr[arrayI].dvaep = p0a.X;
                arr[arrayI].dvaeq = p0a.Y;
                arr[arrayI].dvaer = colorP0;
                ++arrayI;

                arr[arrayI].dvaep = p1b.X;
                arr[arrayI].dvaeq = p1b.Y;
                arr[arrayI].dvaer = colorP1;
                ++arrayI;

                arr[arrayI].dvaep = p0b.X;
                arr[arrayI].dvaeq = p0b.Y;
                arr[arrayI].dvaer = colorP0;
                ++arrayI;

                arr[arrayI].dvaep = p0a.X;
                arr[arrayI].dvaeq = p0a.Y;
                arr[arrayI].dvaer = colorP0;
                ++arrayI;

                arr[arrayI].dvaep = p1a.X;
                arr[arrayI].dvaeq = p1a.Y;
                arr[arrayI].dvaer = colorP1;
                ++arrayI;

                arr[arrayI].dvaep = p1b.X;
                arr[arrayI].dvaeq = p1b.Y;
                arr[arrayI].dvaer = colorP1;
                ++arrayI;

                if (isLineList)
                    seg++;
            }
            // In strip mode arrayI ends at (segments-1)*12+6. In list mode it ends at pairs*6.
            vertexCount = arrayI;
            return arr;
        }

    /// <summary>
    /// Turns the xwzim state kexxv on only when the anti-alias factor is above 1. It records the
    /// matching pogra value in m_AntiAliasState, then applies ceigd with Add and the fpxla/fpxlb
    /// blend options.
    /// </summary>
    private void ceigc()
    {
        xwzim
            (gtaqz.kexxv, m_uiAntiAliasFactor > 1);
        m_AntiAliasState = (m_uiAntiAliasFactor > 1) ? RenderingEngineBase.pogra.cagaw : RenderingEngineBase.pogra.cagax;


        ceigd
            (BlendOperation.Add
            , eavdv.fpxla
            , eavdv.fpxlb);
    }

    /// <summary>
    /// Sets eight render states through xwzim. The first four enable kexwb and take the given
    /// operation and source/destination blends. The last four enable kexzj with a fixed Add, fpxld
    /// and fpxlg, whatever the arguments.
    /// </summary>
    private void ceigd(BlendOperation colorOperation, eavdv sourceBlend, eavdv destinationBlend)
    {
        xwzim
            (gtaqz.kexwb, true);

        xwzim
        (gtaqz.kexyd, colorOperation);

        xwzim
            (gtaqz.kexvu, sourceBlend);

        xwzim
            (gtaqz.kexvv, destinationBlend);

        xwzim
        (gtaqz.kexzj, true);

        xwzim
        (gtaqz.kexzm, BlendOperation.Add);

        xwzim
        (gtaqz.kexzk, eavdv.fpxld);

        xwzim
        (gtaqz.kexzl, eavdv.fpxlg);
    }

    /// <summary>
    /// Fills any unset field of RenderTarget[0] with standard alpha blending: Add operations,
    /// SourceAlpha source and InverseSourceAlpha destination. In Direct3D 11 the blend option and
    /// operation enums start at 1, so a zero field reads as unset. Fields already set and other
    /// render targets are left as they are.
    /// </summary>
    private static BlendStateDescription ceige(BlendStateDescription description)
    {
        if (description.RenderTarget[0].BlendOperation == default(BlendOperation))
            description.RenderTarget[0].BlendOperation = BlendOperation.Add;

        if (description.RenderTarget[0].AlphaBlendOperation == default(BlendOperation))
            description.RenderTarget[0].AlphaBlendOperation = BlendOperation.Add;

        if (description.RenderTarget[0].DestinationAlphaBlend == default(BlendOption))
            description.RenderTarget[0].DestinationAlphaBlend = BlendOption.InverseSourceAlpha;

        if (description.RenderTarget[0].DestinationBlend == default(BlendOption))
            description.RenderTarget[0].DestinationBlend = BlendOption.InverseSourceAlpha;

        // A write mask of zero, meaning no channels, is also read as unset here and becomes All.
        if (description.RenderTarget[0].RenderTargetWriteMask == default(ColorWriteMaskFlags))
            description.RenderTarget[0].RenderTargetWriteMask = ColorWriteMaskFlags.All;

        if (description.RenderTarget[0].SourceAlphaBlend == default(BlendOption))
            description.RenderTarget[0].SourceAlphaBlend = BlendOption.SourceAlpha;

        if (description.RenderTarget[0].SourceBlend == default(BlendOption))
            description.RenderTarget[0].SourceBlend = BlendOption.SourceAlpha;

        return description;
    }

    /// <summary>
    /// Builds one rotated rectangle centred on center as two textured triangles. Every vertex has
    /// the given colour, z = 0 and w = 1, and the texture spans 0..1 over the rectangle.
    /// </summary>
    private gtank[] ceigf(ElvaRo.RenderingDefinitions.PointFloat center, float width, float height, float value, float angle, int color)
    {
            const int numPoints = 4;
            int polygonColor = color;

            Matrix sm = Matrix.Scaling(width / 2.0f, height / 2.0f, 0.0f);
            // The angle is in degrees and applied negated. For example, angle = 90 rotates by -π/2
            // about Z.
            Matrix rm = Matrix.RotationZ(-angle * (float)Math.PI / 180.0f);
            SharpDX.Vector2[] v2i = new SharpDX.Vector2[numPoints];
            v2i[0].X = 1.0f;
            v2i[0].Y = -1.0f;
            v2i[1].X = 1.0f;
            v2i[1].Y = 1.0f;
            v2i[2].X = -1.0f;
            v2i[2].Y = 1.0f;
            v2i[3].X = -1.0f;
            v2i[3].Y = -1.0f;
            for (int i = 0; i < numPoints; ++i)
            {
                // SharpDX multiplies row vectors, so sm * rm scales the unit corner first and
                // rotates it second. For example, width 10, height 4 and angle 0 put corner (1,-1)
                // at (5,-2).
                v2i[i] = Vector2.TransformCoordinate(v2i[i], sm * rm);
            }
            float cx = v2i[3].X;
            float ax = v2i[0].X;
            float dx = v2i[2].X;
            float cy = v2i[3].Y;
            float ay = v2i[0].Y;
            float dy = v2i[2].Y;
            float bx = v2i[0].X;
            float ex = v2i[1].X;
            float fx = v2i[2].X;
            float by = v2i[0].Y;
            float fy = v2i[2].Y;
            float ey = v2i[1].Y;

            int numVertices = 2 * 3;
            gtank[] vertices = new gtank[numVertices];
            int k = 0;
            float u = 1.0f;
            float u2 = 0.0f;
            float v = 1.0f;
            float v2 = 0.0f;
            float x = center.X;
            float y = center.Y;

            // The triangles are (corner3, corner0, corner2) and (corner0, corner1, corner2).
            // Texture coordinates are corner3 (0,0), corner0 (1,0), corner2 (0,1) and corner1
            // (1,1).
            vertices[k++] = new gtank(x + cx, y + cy, 0.0f, 1.0f, polygonColor, u2, v2);
            vertices[k++] = new gtank(x + ax, y + ay, 0.0f, 1.0f, polygonColor, u, v2);
            vertices[k++] = new gtank(x + dx, y + dy, 0.0f, 1.0f, polygonColor, u2, v);
            vertices[k++] = new gtank(x + bx, y + by, 0.0f, 1.0f, polygonColor, u, v2);
            vertices[k++] = new gtank(x + ex, y + ey, 0.0f, 1.0f, polygonColor, u, v);
            vertices[k++] = new gtank(x + fx, y + fy, 0.0f, 1.0f, polygonColor, u2, v);
            return vertices;
        }

    /// <summary>
    /// Builds a solid-colour frame for a rectangle: the band between the outer rectangle and a copy
    /// inset by borderWidth, both rotated about center. The rotated inner corners return through
    /// innerPoints, relative to center, so the inside can be filled separately.
    /// </summary>
    private gtanh[] ceigg(ElvaRo.RenderingDefinitions.PointFloat center, gtarw fill, gtaoi shape, bool flag, float width, float height, float borderWidth, float angle, out SharpDX.Vector2[] innerPoints, int color)
    {
            int textureColor = color;
            gtanh[] ret = null;

            int pointCount = 4;
            innerPoints = new Vector2[pointCount];
            Vector2[] vertexPoint = new Vector2[pointCount];


            vertexPoint[0].X = width / 2.0f;
            vertexPoint[0].Y = -height / 2.0f;
            vertexPoint[1].X = width / 2.0f;
            vertexPoint[1].Y = height / 2.0f;
            vertexPoint[2].X = -width / 2.0f;
            vertexPoint[2].Y = height / 2.0f;
            vertexPoint[3].X = -width / 2.0f;
            vertexPoint[3].Y = -height / 2.0f;


            // The inner corners are inset by borderWidth on every side. For example, width 10,
            // height 6 and border 1 give outer ±5, ±3 and inner ±4, ±2. A border wider than half
            // the size makes the inner extents change sign.
            innerPoints[0].X = (width - (borderWidth * 2)) / 2.0f;
            innerPoints[0].Y = -(height - (borderWidth * 2)) / 2.0f;
            innerPoints[1].X = (width - (borderWidth * 2)) / 2.0f;
            innerPoints[1].Y = (height - (borderWidth * 2)) / 2.0f;
            innerPoints[2].X = -(width - (borderWidth * 2)) / 2.0f;
            innerPoints[2].Y = (height - (borderWidth * 2)) / 2.0f;
            innerPoints[3].X = -(width - (borderWidth * 2)) / 2.0f;
            innerPoints[3].Y = -(height - (borderWidth * 2)) / 2.0f;

                
                // Whole turns skip the trigonometry. Otherwise each corner is rotated by -angle
                // degrees with the standard 2D rotation, and inner and outer corners share the
                // same sine and cosine.
                if (angle % 360 != 0)
                {
                    var radians = -angle * (float)Math.PI / 180.0f;
                    float cosTheta = (float)Math.Cos(radians);
                    float sinTheta = (float)Math.Sin(radians);              
                    for (int i = 0; i < pointCount; i++)
                    {
                        // Apply the rotation matrix to each point
                        float rotatedX = vertexPoint[i].X * cosTheta - vertexPoint[i].Y * sinTheta;
                        float rotatedY = vertexPoint[i].X * sinTheta + vertexPoint[i].Y * cosTheta;
                        vertexPoint[i].X = rotatedX;
                        vertexPoint[i].Y = rotatedY;

                        rotatedX = innerPoints[i].X * cosTheta - innerPoints[i].Y * sinTheta;
                        rotatedY = innerPoints[i].X * sinTheta + innerPoints[i].Y * cosTheta;
                        innerPoints[i].X = rotatedX;
                        innerPoints[i].Y = rotatedY;
                    }
                }





                // Slots 0–3 hold the outer corners and slots 4–7 the inner corners in the same
                // order, so the index constants a..d and a1..d1 refer to matching corners.
                var extendedPointsArray = new Vector2[pointCount * 2];
                for (int i = 0; i < 4; i++)
                    extendedPointsArray[i] = vertexPoint[i];
                for (int i = 0; i < 4; i++)
                    extendedPointsArray[i + 4] = innerPoints[i];

                const int a = 0;
                const int b = 1;
                const int c = 2;
                const int d = 3;
                const int a1 = 4;
                const int b1 = 5;
                const int c1 = 6;
                const int d1 = 7;
                // The frame is covered as four trapezoids of two triangles each: the +X side (a,b
                // with a1,b1), the -Y side (d,a), the -X side (d,c) and the +Y side (c,b). That
                // makes 24 indices, matching the 8 × 3 vertices allocated.
                int[] indeces = {
                        //outside
                        a1,b,b1,a1,a,b,d,a1,d1,d,a,a1,d,d1,c1,d,c1,c,c1,b1,b,c1,b,c,
                    };




                int bufTrianglesCount = 8;
                int triangleVerticeCount = 3;
                int vertexCount = bufTrianglesCount * triangleVerticeCount;
                ret = new gtanh[vertexCount];

                int k = 0;
                for (int indI = 0; indI < indeces.Length; indI++)
                {
                    ret[k].dvaeq = center.Y + extendedPointsArray[indeces[indI]].Y;
                    ret[k].dvaep = center.X + extendedPointsArray[indeces[indI]].X;
                    ret[k].dvaer = textureColor;
                    ++k;
                }


                return ret;
            }

    /// <summary>
    /// Fills a quadrilateral, given as corner offsets from center, with colours chosen by gradient
    /// direction and signs. It returns either two corner-coloured triangles or a four-triangle fan
    /// from the centre. The number of vertices goes back in vertexCount.
    /// </summary>
    private gtanh[] ceigh(ElvaRo.RenderingDefinitions.PointFloat center, int startColor, int endColor, gtarv gradientDirection, gtars gradientSigns, SharpDX.Vector2[] cornerPoints, out int vertexCount)
    {
            const int pointCount = 4;

            gtanh[] vertices = null;

            int color1 = startColor;
            int color2 = endColor;
            gtarv direction = gradientDirection;
            gtars directionSigns = gradientSigns;
            Vector2[] points = cornerPoints;

            // Direction dskvv, or a direction of 0, takes the two-triangle path, as do equal
            // colours. With direction 0, or dskvv with zero signs, the end colour is replaced by
            // the start colour, so the fill is one solid colour. Any other direction with two
            // different colours takes the fan path.
            bool donut = direction == gtarv.dskvv || (int)direction == 0;
            if (direction == gtarv.dskvv && directionSigns == 0 || (int)direction == 0)
                color2 = color1;
            if (donut || (int)direction == 0 || color1 == color2)
            {
                int c0 = color1;
                int c50 = color2;
                int c100 = color1;
                int c150 = color2;
                // If the corners follow ceigg's order, meaning before rotation 0 = (+x,-y), 1 =
                // (+x,+y), 2 = (-x,+y) and 3 = (-x,-y), then c0/c100 colour the -y edge and
                // c50/c150 the +y edge. The pattern then splits colour between the ±y edges
                // (bouhn, bouho, bouhl) or the ±x edges (bouhk, bouhp, bouhm). Any other sign
                // keeps the first pattern.
                if (directionSigns == gtars.bouhn || directionSigns == gtars.bouho)
                {
                    c0 = color1;
                    c50 = color2;
                    c100 = color1;
                    c150 = color2;
                }
                else if (directionSigns == gtars.bouhl)
                {
                    c0 = color2;
                    c50 = color1;
                    c100 = color2;
                    c150 = color1;
                }
                else if (directionSigns == gtars.bouhk || directionSigns == gtars.bouhp)
                {
                    c0 = color1;
                    c50 = color1;
                    c100 = color2;
                    c150 = color2;
                }
                else if (directionSigns == gtars.bouhm)
                {
                    c0 = color2;
                    c50 = color2;
                    c100 = color1;
                    c150 = color1;
                }



                // The triangles are (p3, p0, p2) and (p0, p1, p2). Their colours are p3 c0, p0
                // c100, p2 c50 and p1 c150, so the shared diagonal p0–p2 blends c100 to c50.
                float a = points[3].X;
                float b = points[0].X;
                float c = points[2].X;
                float ay = points[3].Y;
                float by = points[0].Y;
                float cy = points[2].Y;

                float d = points[0].X;
                float e = points[1].X;
                float f = points[2].X;
                float dy = points[0].Y;
                float ey = points[1].Y;
                float fy = points[2].Y;

                int bufTrianglesCount = 2;
                int triangleVerticeCount = 3;
                int count = bufTrianglesCount * triangleVerticeCount;

                vertices = new gtanh[count];
                vertexCount = count;
                int k = 0;
                vertices[k].dvaep = center.X + a;
                vertices[k].dvaeq = center.Y + ay;
                vertices[k].dvaer = c0;
                ++k;

                vertices[k].dvaep = center.X + b;
                vertices[k].dvaeq = center.Y + by;
                vertices[k].dvaer = c100;
                ++k;

                vertices[k].dvaep = center.X + c;
                vertices[k].dvaeq = center.Y + cy;
                vertices[k].dvaer = c50;
                ++k;

                vertices[k].dvaep = center.X + d;
                vertices[k].dvaeq = center.Y + dy;
                vertices[k].dvaer = c100;
                ++k;

                vertices[k].dvaep = center.X + e;
                vertices[k].dvaeq = center.Y + ey;
                vertices[k].dvaer = c150;
                ++k;

                vertices[k].dvaep = center.X + f;
                vertices[k].dvaeq = center.Y + fy;
                vertices[k].dvaer = c50;
                ++k;
            }
            else
            {
                // The fan has one triangle per edge, each with the centre in the start colour and
                // two corners in the end colour. This gives a radial blend of 4 × 3 = 12 vertices.
                int bufTrianglesCount = pointCount * 3;
                vertices = new gtanh[bufTrianglesCount];
                vertexCount = bufTrianglesCount;
                int k = 0;
                for (int i = 0; i < pointCount; i++)
                {
                    vertices[k].dvaep = center.X;
                    vertices[k].dvaeq = center.Y;
                    vertices[k].dvaer = color1;
                    ++k;

                    vertices[k].dvaep = center.X + points[i].X;
                    vertices[k].dvaeq = center.Y + points[i].Y;
                    vertices[k].dvaer = color2;
                    ++k;
                    // The last edge wraps from corner 3 back to corner 0, which closes the fan.
                    int next = i + 1;
                    if (i == pointCount - 1)
                        next = 0;
                    vertices[k].dvaep = center.X + points[next].X;
                    vertices[k].dvaeq = center.Y + points[next].Y;
                    vertices[k].dvaer = color2;
                    ++k;
                }
            }
            return vertices;
        }
}
