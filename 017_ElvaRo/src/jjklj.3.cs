/*
 * Draws rectangles on a Direct3D 11 device through SharpDX in three ways: a solid axis-aligned
 * quad drawn straight on the device context, a border ring around a rotated rectangle, and a
 * rotated rectangle filled with one color or a two-color gradient, with an optional border. The
 * solid quad binds its own cached vertex and index buffers, layout and shaders under a lock on the
 * context. The two rotated paths share one piece of corner math: corners measured from an anchor,
 * an inset or outset copy for the border, then one rotate-then-translate matrix. They build
 * triangle-list vertex arrays of 12-byte vertices (two float coordinates and an int color), pass a
 * batch to mtqib and then to mttde. At angles that are not a multiple of 90 degrees they call
 * mtten(true) before the draw and afterwards call mtten with the saved anti-alias state.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Utils;

using SharpDX;

using Matrix = SharpDX.Matrix;
using PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology;

internal partial class jjklj : RenderingEngineBase, jjknq
{
    /// <summary>
    /// Fills an axis-aligned rectangle with one color as a four-vertex triangle strip. Nothing is
    /// drawn while mtrfd is null. The vertex and index buffers are created on first use and then
    /// reused, so later calls only rewrite the four vertices.
    /// </summary>
    public override void mttdw(RectangleRD rectangle, ColorRD color)
    {
        if (mtrfd == null)
        {
            return;
        }

        RectangleRD rectangleF = new RectangleRD(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);

        // mtssf gives the int color value that is stored in every vertex of the quad.
        int colorValue = color.mtssf();

        // The vertices run top-left, top-right, bottom-left, bottom-right. This zigzag is what a
        // triangle strip needs: triangles (0,1,2) and (1,2,3) together cover the quad. Listing the
        // vertices in order around the rectangle would leave part of the quad uncovered.
        jjkje[] vertexArray = new jjkje[] {
            new jjkje((float) rectangleF.X, (float) rectangleF.Y, colorValue),
            new jjkje((float) rectangleF.Right, (float) rectangleF.Y, colorValue),
            new jjkje((float) rectangleF.X, (float) rectangleF.Bottom, colorValue),
            new jjkje((float) rectangleF.Right, (float) rectangleF.Bottom, colorValue)
        };
        int length = vertexArray.Length;
        // This is the stride of one vertex: two floats of position plus an int color, 12 bytes.
        // Four vertices give a 48-byte buffer.
        int vertexSize = 12;
        int byteWidth = length * vertexSize;

        // All buffer writes and pipeline bindings happen under a lock on the device context.
        // Callers that lock on the same object cannot interleave their own bindings with this
        // draw.
        lock (mtred)
        {
            // The buffer is created sized for exactly four vertices. Later calls overwrite it in
            // place with UpdateSubresource, which relies on the vertex count never changing. A
            // disposed buffer is rebuilt the same way as a missing one.
            if (mtrmf == null || mtrmf.IsDisposed)
            {
                mtrmf = SharpDX.Direct3D11.Buffer.Create(mtrfd, SharpDX.Direct3D11.BindFlags.VertexBuffer, vertexArray, byteWidth, SharpDX.Direct3D11.ResourceUsage.Default, SharpDX.Direct3D11.CpuAccessFlags.None, SharpDX.Direct3D11.ResourceOptionFlags.None, 0);
            }
            else
            {
                mtred.UpdateSubresource(vertexArray, mtrmf);
            }

            int vertexCount = 4;

            // The index buffer holds the fixed sequence 0,1,2,3: four 32-bit indices, 16 bytes. It
            // never changes, so it is only built when missing or disposed.
            if (mtrmg == null || mtrmg.IsDisposed)
            {
                uint[] indices = new uint[]
                {
                    0, 1, 2, 3
                };

                mtrmg = SharpDX.Direct3D11.Buffer.Create(mtrfd, SharpDX.Direct3D11.BindFlags.IndexBuffer, indices, vertexCount * 4, SharpDX.Direct3D11.ResourceUsage.Default, SharpDX.Direct3D11.CpuAccessFlags.None, SharpDX.Direct3D11.ResourceOptionFlags.None, 0);
            }

            // mtrlg, mtrlf, mtrlj, mtrlk and mtrll remember what was last bound to the context, so
            // redundant state calls can be skipped. They must stay in step with the real context
            // state. Code that binds something else without updating them would make these checks
            // skip a bind that is needed.
            if (mtrlg != mtriw)
            {
                mtrlg = mtriw;
                mtred.InputAssembler.InputLayout = mtrlg;
            }

            if (mtrlf != PrimitiveTopology.TriangleStrip)
            {
                mtred.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                mtrlf = PrimitiveTopology.TriangleStrip;
            }

            // Binds the vertex buffer at slot 0 with the 12-byte stride, and the index buffer as
            // R32_UInt to match the uint array above.
            mtred.InputAssembler.SetVertexBuffers(0, new SharpDX.Direct3D11.VertexBufferBinding(mtrmf, vertexSize, 0));
            mtred.InputAssembler.SetIndexBuffer(mtrmg, SharpDX.DXGI.Format.R32_UInt, 0);

            mtrov(1.0f, default(PointFloat), false, 4, 1.0f, true, 0);

            if (mtrlj != mtqsu)
            {
                mtred.VertexShader.Set(mtqsu);
                mtrlj = mtqsu;
            }

            if (mtrlk != mtqth)
            {
                mtred.PixelShader.Set(mtqth);
                mtrlk = mtqth;
            }

            // Unbinds any geometry shader, so the vertices go straight from the vertex shader to
            // the pixel shader.
            if (mtrll != null)
            {
                mtred.GeometryShader.Set(null);
                mtrll = null;
            }

            if (mtrge == true)
            {
                mtrpe();
            }

            // Draws the four indices, which form the two strip triangles.
            mtred.DrawIndexed(vertexCount, 0, 0);

            // Unbinds the index buffer so later draws on the shared context do not pick it up. The
            // cached mtrmg buffer itself is kept for the next call.
            mtred.InputAssembler.SetIndexBuffer(null, SharpDX.DXGI.Format.R32_UInt, 0);
        }
    }

    /// <summary>
    /// Draws only the border ring of a rectangle rotated by angle degrees, shading each side
    /// between borderColor1 and borderColor2. The return value is always RectangleRD.Empty. If the
    /// border type yields no ring, or the border width is zero or less, no vertices are built and
    /// nothing is drawn.
    /// </summary>
    public override RectangleRD mttdx(RectangleRD rectangle, PointFloat anchor, double angle, jjknb borderType, float borderWidth, ColorRD borderColor1, ColorRD borderColor2)
    {
        RectangleRD returnValue = RectangleRD.Empty;

        if (mtrfd == null)
        {
            return returnValue;
        }

        float width = rectangle.Width;
        float height = rectangle.Height;

        // The rectangle's center is the translation target, and the anchor point of the corner set
        // below is what lands on it. Example: a 10x10 rectangle at (0,0) with anchor (0.5,0.5) has
        // center (5,5), and its corners span (0,0) to (10,10) once translated.
        PointFloat center = new PointFloat(rectangle.X + width / 2.0f, rectangle.Y + height / 2.0f);
        // Converts degrees to radians (the constant is pi/180) and negates the result, so a
        // positive angle turns the corners against the positive RotationZ direction.
        float angleRadians = -((float)((0.017453292519943295 * angle)));
        Vector2 translation = new Vector2(center.X, center.Y);
        int vertexCount = 4;
        Vector2[] corners = new Vector2[vertexCount];
        // Corners are measured from the anchor as fractions of the size, in the order top-left,
        // top-right, bottom-right, bottom-left before rotation. When the anchor is exactly
        // (0.5,0.5) both branches give the same values; for example, a width of 10 gives X values
        // of -5 and 5 either way.
        if ((((anchor.X != 0.5f) || (anchor.Y != 0.5f)) || ((angle % 90.0) != 0.0)))
        {
            corners[0].X = -anchor.X * width;
            corners[0].Y = -anchor.Y * height;
            corners[1].X = (1.0f - anchor.X) * width;
            corners[1].Y = -anchor.Y * height;
            corners[2].X = (1.0f - anchor.X) * width;
            corners[2].Y = (1.0f - anchor.Y) * height;
            corners[3].X = -anchor.X * width;
            corners[3].Y = (1.0f - anchor.Y) * height;
        }
        else
        {
            corners[0].X = -width / 2.0f;
            corners[0].Y = -height / 2.0f;
            corners[1].X = width / 2.0f;
            corners[1].Y = -height / 2.0f;
            corners[2].X = width / 2.0f;
            corners[2].Y = height / 2.0f;
            corners[3].X = -width / 2.0f;
            corners[3].Y = height / 2.0f;
        }

        Vector2[] outerCorners = null;
        Vector2[] innerCorners = null;
        // For mtskk, a copy of the corners is inset by borderWidth, which keeps the ring inside
        // the rectangle. For mtskl, the copy is offset outward instead. Each corner moves by
        // borderWidth on both axes, so a 10x10 square with width 2 gets a 6x6 inner square or a
        // 14x14 outer square. The offsets are applied before rotation, so the ring turns with the
        // rectangle.
        if ((borderType == jjknb.mtskk && borderWidth > 0.0f))
        {
            innerCorners = new Vector2[vertexCount];
            innerCorners[0].X = corners[0].X + borderWidth;
            innerCorners[0].Y = corners[0].Y + borderWidth;
            innerCorners[1].X = corners[1].X - borderWidth;
            innerCorners[1].Y = corners[1].Y + borderWidth;
            innerCorners[2].X = corners[2].X - borderWidth;
            innerCorners[2].Y = corners[2].Y - borderWidth;
            innerCorners[3].X = corners[3].X + borderWidth;
            innerCorners[3].Y = corners[3].Y - borderWidth;
        }
        else if ((borderType == jjknb.mtskl && borderWidth > 0.0f))
        {
            outerCorners = new Vector2[vertexCount];
            outerCorners[0].X = corners[0].X - borderWidth;
            outerCorners[0].Y = corners[0].Y - borderWidth;
            outerCorners[1].X = corners[1].X + borderWidth;
            outerCorners[1].Y = corners[1].Y - borderWidth;
            outerCorners[2].X = corners[2].X + borderWidth;
            outerCorners[2].Y = corners[2].Y + borderWidth;
            outerCorners[3].X = corners[3].X - borderWidth;
            outerCorners[3].Y = corners[3].Y + borderWidth;
        }

        // SharpDX multiplies row vectors, so each point is rotated about the local origin (the
        // anchor) first and translated second. Every array is transformed in place with the same
        // matrix, which keeps the two edges of the ring aligned.
        Matrix matrix = Matrix.RotationZ(angleRadians) * Matrix.Translation(translation.X, translation.Y, 0f);
        Vector2.TransformCoordinate(corners, ref matrix, corners);

        if (outerCorners != null)
        {
            Vector2.TransformCoordinate(outerCorners, ref matrix, outerCorners);
        }

        if (innerCorners != null)
        {
            Vector2.TransformCoordinate(innerCorners, ref matrix, innerCorners);
        }

        // A border ring is eight triangles, two per side. At most one of the outer and inner
        // arrays exists, so the vertex array holds either 24 vertices or none.
        int trianglesPerBorder = 8 * 1;
        int triangleCount = 0;
        if (outerCorners != null)
        {
            triangleCount += trianglesPerBorder;
        }

        if (innerCorners != null)
        {
            triangleCount += trianglesPerBorder;
        }

        jjkje[] vertexArray = new jjkje[(triangleCount) * 3];
        int index = 0;

        Vector2[] fillEdge = null;
        Vector2[] borderEdge = null;

        // fillEdge is the inner boundary of the ring and borderEdge the outer one. For an inner
        // border the original corners are the outside; for an outer border they are the inside.
        // The mtskl branch needs no width test: outerCorners is null when the width is not
        // positive, which leaves borderEdge null as well.
        if ((borderType == jjknb.mtskk && borderWidth > 0.0f))
        {
            fillEdge = innerCorners;
            borderEdge = corners;
        }
        else if (borderType == jjknb.mtskl)
        {
            fillEdge = corners;
            borderEdge = outerCorners;
        }
        else
        {
            fillEdge = corners;
        }

        // Each side is a quad between the two edges, split into two triangles. The top and left
        // sides put borderColor1 on the outer edge and borderColor2 on the inner edge; the right
        // and bottom sides reverse this. A corner vertex shared by neighbouring sides therefore
        // carries a different color in each of them.
        if (borderEdge != null)
        {
            int color1 = borderColor1.mtssf();
            int color2 = borderColor2.mtssf();

            vertexArray[index].mtpzj = color1;
            vertexArray[index].mtpzo = borderEdge[0].X;
            vertexArray[index++].mtpzp = borderEdge[0].Y;

            vertexArray[index].mtpzj = color2;
            vertexArray[index].mtpzo = fillEdge[1].X;
            vertexArray[index++].mtpzp = fillEdge[1].Y;

            vertexArray[index].mtpzj = color2;
            vertexArray[index].mtpzo = fillEdge[0].X;
            vertexArray[index++].mtpzp = fillEdge[0].Y;

            vertexArray[index].mtpzj = color1;
            vertexArray[index].mtpzo = borderEdge[0].X;
            vertexArray[index++].mtpzp = borderEdge[0].Y;

            vertexArray[index].mtpzj = color1;
            vertexArray[index].mtpzo = borderEdge[1].X;
            vertexArray[index++].mtpzp = borderEdge[1].Y;

            vertexArray[index].mtpzj = color2;
            vertexArray[index].mtpzo = fillEdge[1].X;
            vertexArray[index++].mtpzp = fillEdge[1].Y;

            vertexArray[index].mtpzj = color1;
            vertexArray[index].mtpzo = fillEdge[1].X;
            vertexArray[index++].mtpzp = fillEdge[1].Y;

            vertexArray[index].mtpzj = color2;
            vertexArray[index].mtpzo = borderEdge[1].X;
            vertexArray[index++].mtpzp = borderEdge[1].Y;

            vertexArray[index].mtpzj = color1;
            vertexArray[index].mtpzo = fillEdge[2].X;
            vertexArray[index++].mtpzp = fillEdge[2].Y;

            vertexArray[index].mtpzj = color2;
            vertexArray[index].mtpzo = borderEdge[1].X;
            vertexArray[index++].mtpzp = borderEdge[1].Y;

            vertexArray[index].mtpzj = color2;
            vertexArray[index].mtpzo = borderEdge[2].X;
            vertexArray[index++].mtpzp = borderEdge[2].Y;

            vertexArray[index].mtpzj = color1;
            vertexArray[index].mtpzo = fillEdge[2].X;
            vertexArray[index++].mtpzp = fillEdge[2].Y;

            vertexArray[index].mtpzj = color2;
            vertexArray[index].mtpzo = borderEdge[2].X;
            vertexArray[index++].mtpzp = borderEdge[2].Y;

            vertexArray[index].mtpzj = color1;
            vertexArray[index].mtpzo = fillEdge[3].X;
            vertexArray[index++].mtpzp = fillEdge[3].Y;

            vertexArray[index].mtpzj = color1;
            vertexArray[index].mtpzo = fillEdge[2].X;
            vertexArray[index++].mtpzp = fillEdge[2].Y;

            vertexArray[index].mtpzj = color2;
            vertexArray[index].mtpzo = borderEdge[2].X;
            vertexArray[index++].mtpzp = borderEdge[2].Y;

            vertexArray[index].mtpzj = color2;
            vertexArray[index].mtpzo = borderEdge[3].X;
            vertexArray[index++].mtpzp = borderEdge[3].Y;

            vertexArray[index].mtpzj = color1;
            vertexArray[index].mtpzo = fillEdge[3].X;
            vertexArray[index++].mtpzp = fillEdge[3].Y;

            vertexArray[index].mtpzj = color1;
            vertexArray[index].mtpzo = borderEdge[0].X;
            vertexArray[index++].mtpzp = borderEdge[0].Y;

            vertexArray[index].mtpzj = color2;
            vertexArray[index].mtpzo = fillEdge[0].X;
            vertexArray[index++].mtpzp = fillEdge[0].Y;

            vertexArray[index].mtpzj = color1;
            vertexArray[index].mtpzo = borderEdge[3].X;
            vertexArray[index++].mtpzp = borderEdge[3].Y;

            vertexArray[index].mtpzj = color2;
            vertexArray[index].mtpzo = fillEdge[0].X;
            vertexArray[index++].mtpzp = fillEdge[0].Y;

            vertexArray[index].mtpzj = color2;
            vertexArray[index].mtpzo = fillEdge[3].X;
            vertexArray[index++].mtpzp = fillEdge[3].Y;

            vertexArray[index].mtpzj = color1;
            vertexArray[index].mtpzo = borderEdge[3].X;
            vertexArray[index++].mtpzp = borderEdge[3].Y;
        }

        // With no ring built, the method returns before touching anti-aliasing or the batch.
        if (vertexArray.Length == 0)
        {
            return returnValue;
        }

        // Records whether the anti-alias state is mttyw, so the same value can be passed back to
        // mtten after the draw.
        bool antialias = (m_AntiAliasState == RenderingEngineBase.xwbyy.mttyw);

        // Only angles off a multiple of 90 give slanted edges, so only those call mtten(true). At
        // 180 or -90 the remainder is zero and the current setting is left as it is.
        if (((angle % 90.0) != 0.0))
        {
            mtten(true);
        }

        // mtrmh is a single batch reused across calls. The first call creates it with a triangle
        // list, a 12-byte stride and this vertex array. Later calls swap in the new array and its
        // length, run muect, and pass the batch to mtqib again.
        if (mtrmh == null)
        {
            mtrmh = new jjklc(this);
            mtrmh.mtran = PrimitiveTopology.TriangleList;
            mtrmh.mtqzv = vertexArray;
            mtrmh.mtrao = vertexArray.Length;
            mtrmh.mtraq = 12;
            mtrmh.mtqzr = jjklc.qmcfl.mtqzv;
            mtqib(ref mtrmh, false);
        }
        else
        {
            mtrmh.mtqzv = vertexArray;
            mtrmh.mtrao = vertexArray.Length;
            mtrmh.muect();
            mtqib(ref mtrmh, false);
        }

        // Hands the batch to mttde. mtten is called back with the saved state only if it was
        // changed above.
        mttde((jjksk)mtrmh);

        if (((angle % 90.0) != 0.0))
        {
            mtten(antialias);
        }

        return returnValue;
    }

    /// <summary>
    /// Fills a rectangle of the given size whose anchor point sits at location, rotated by angle
    /// degrees, with a solid color or a two-color gradient, plus an optional border ring. It
    /// returns the axis-aligned bounds of the filled area after rotation, which exclude any outer
    /// border. It returns RectangleRD.Empty only when mtrfd is null.
    /// </summary>
    public override RectangleRD mudyq(PointFloat anchor, PointFloat location, SizeFloat size, ColorRD color1, ColorRD color2, jjkmp gradient, double angle, jjknb borderType, float borderWidth, ColorRD borderColor1, ColorRD borderColor2)
    {
        RectangleRD returnValue = RectangleRD.Empty;

        if (mtrfd == null)
        {
            return returnValue;
        }

        float width = size.Width;
        float height = size.Height;
        float angleRadians = -(float)(0.017453292519943295 * angle);
        // Unlike mttdx, this method places the anchor at location rather than at a rectangle
        // center, and it always uses the anchor-relative corners.
        Vector2 translation = new Vector2(location.X, location.Y);
        int vertexCount = 4;
        Vector2[] corners = new Vector2[vertexCount];
        corners[0].X = -anchor.X * width;
        corners[0].Y = -anchor.Y * height;
        corners[1].X = (1.0f - anchor.X) * width;
        corners[1].Y = -anchor.Y * height;
        corners[2].X = (1.0f - anchor.X) * width;
        corners[2].Y = (1.0f - anchor.Y) * height;
        corners[3].X = -anchor.X * width;
        corners[3].Y = (1.0f - anchor.Y) * height;

        Vector2[] outerCorners = null;
        Vector2[] innerCorners = null;

        if ((borderType == jjknb.mtskk && borderWidth > 0.0f))
        {
            innerCorners = new Vector2[vertexCount];
            innerCorners[0].X = corners[0].X + borderWidth;
            innerCorners[0].Y = corners[0].Y + borderWidth;
            innerCorners[1].X = corners[1].X - borderWidth;
            innerCorners[1].Y = corners[1].Y + borderWidth;
            innerCorners[2].X = corners[2].X - borderWidth;
            innerCorners[2].Y = corners[2].Y - borderWidth;
            innerCorners[3].X = corners[3].X + borderWidth;
            innerCorners[3].Y = corners[3].Y - borderWidth;
        }
        else if ((borderType == jjknb.mtskl && borderWidth > 0.0f))
        {
            outerCorners = new Vector2[vertexCount];
            outerCorners[0].X = corners[0].X - borderWidth;
            outerCorners[0].Y = corners[0].Y - borderWidth;
            outerCorners[1].X = corners[1].X + borderWidth;
            outerCorners[1].Y = corners[1].Y - borderWidth;
            outerCorners[2].X = corners[2].X + borderWidth;
            outerCorners[2].Y = corners[2].Y + borderWidth;
            outerCorners[3].X = corners[3].X - borderWidth;
            outerCorners[3].Y = corners[3].Y + borderWidth;
        }

        Matrix matrix = Matrix.RotationZ(angleRadians) * Matrix.Translation(translation.X, translation.Y, 0f);
        Vector2.TransformCoordinate(corners, ref matrix, corners);

        if (outerCorners != null)
        {
            Vector2.TransformCoordinate(outerCorners, ref matrix, outerCorners);
        }

        if (innerCorners != null)
        {
            Vector2.TransformCoordinate(innerCorners, ref matrix, innerCorners);
        }

        // Two fill triangles plus eight per border ring. With at most one ring, the array holds 6
        // or 30 vertices.
        int triangleCount = 2;
        if (outerCorners != null)
        {
            triangleCount += 8;
        }

        if (innerCorners != null)
        {
            triangleCount += 8;
        }

        jjkje[] vertexArray = new jjkje[(triangleCount) * 3];
        int firstColor = color1.mtssf();
        int secondColor = color2.mtssf();

        // For the default gradient value both colors become color1, so the fill is solid whatever
        // corner mapping is chosen below.
        if (gradient == default(jjkmp))
        {
            secondColor = firstColor;
        }

        // The starting mapping puts color1 at the top corners and color2 at the bottom corners.
        // Gradient values not matched below keep this mapping.
        int topLeftColor = firstColor;
        int bottomLeftColor = secondColor;
        int topRightColor = firstColor;
        int bottomRightColor = secondColor;

        // mtsiu and mtsiv put color1 on top and color2 at the bottom, and mtsit reverses that.
        // mtsis and mtsiw put color1 on the left and color2 on the right, and mtrvs reverses that.
        // Top, bottom, left and right refer to the corner order before rotation.
        if ((gradient == jjkmp.mtsiu || gradient == jjkmp.mtsiv))
        {
            topLeftColor = firstColor;
            bottomLeftColor = secondColor;
            topRightColor = firstColor;
            bottomRightColor = secondColor;
        }
        else if (gradient == jjkmp.mtsit)
        {
            topLeftColor = secondColor;
            bottomLeftColor = firstColor;
            topRightColor = secondColor;
            bottomRightColor = firstColor;
        }
        else if (gradient == jjkmp.mtsis || gradient == jjkmp.mtsiw)
        {
            topLeftColor = firstColor;
            bottomLeftColor = firstColor;
            topRightColor = secondColor;
            bottomRightColor = secondColor;
        }
        else if (gradient == jjkmp.mtrvs)
        {
            topLeftColor = secondColor;
            bottomLeftColor = secondColor;
            topRightColor = firstColor;
            bottomRightColor = firstColor;
        }

        int index = 0;

        Vector2[] fillEdge = null;
        Vector2[] borderEdge = null;

        // With an inner border the fill shrinks to the inset corners, so fill plus ring keeps the
        // given size. With an outer border the fill keeps the full size and the ring extends
        // outward.
        if ((borderType == jjknb.mtskk && borderWidth > 0.0f))
        {
            fillEdge = innerCorners;
            borderEdge = corners;
        }
        else if (borderType == jjknb.mtskl)
        {
            fillEdge = corners;
            borderEdge = outerCorners;
        }
        else
        {
            fillEdge = corners;
        }

        // The bounds come from the fill corners after rotation. Example: size 100x50, anchor
        // (0.5,0.5), location (200,100). At angle 0 the result is (150,75,100,50). At angle 90 the
        // corners swap axes and the result is (175,50,50,100).
        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float minY = float.MaxValue;
        float maxY = float.MinValue;
        for (int i = 0; i < vertexCount; i++)
        {
            if ((fillEdge[i].X < minX))
            {
                minX = fillEdge[i].X;
            }

            if ((fillEdge[i].X > maxX))
            {
                maxX = fillEdge[i].X;
            }

            if ((fillEdge[i].Y < minY))
            {
                minY = fillEdge[i].Y;
            }

            if ((fillEdge[i].Y > maxY))
            {
                maxY = fillEdge[i].Y;
            }
        }

        returnValue = new RectangleRD(minX, minY, maxX - minX, maxY - minY);

        // The fill is the triangles (0,1,2) and (2,3,0) over the fill corners, and each vertex
        // carries its corner's color.
        vertexArray[index].mtpzj = topLeftColor;
        vertexArray[index].mtpzo = fillEdge[0].X;
        vertexArray[index++].mtpzp = fillEdge[0].Y;

        vertexArray[index].mtpzj = topRightColor;
        vertexArray[index].mtpzo = fillEdge[1].X;
        vertexArray[index++].mtpzp = fillEdge[1].Y;

        vertexArray[index].mtpzj = bottomRightColor;
        vertexArray[index].mtpzo = fillEdge[2].X;
        vertexArray[index++].mtpzp = fillEdge[2].Y;

        vertexArray[index].mtpzj = bottomRightColor;
        vertexArray[index].mtpzo = fillEdge[2].X;
        vertexArray[index++].mtpzp = fillEdge[2].Y;

        vertexArray[index].mtpzj = bottomLeftColor;
        vertexArray[index].mtpzo = fillEdge[3].X;
        vertexArray[index++].mtpzp = fillEdge[3].Y;

        vertexArray[index].mtpzj = topLeftColor;
        vertexArray[index].mtpzo = fillEdge[0].X;
        vertexArray[index++].mtpzp = fillEdge[0].Y;

        // The border ring uses the same 24-vertex order and per-side coloring as mttdx, written
        // after the six fill vertices.
        if (borderEdge != null)
        {
            int borderColorValue1 = borderColor1.mtssf();
            int borderColorValue2 = borderColor2.mtssf();

            vertexArray[index].mtpzj = borderColorValue1;
            vertexArray[index].mtpzo = borderEdge[0].X;
            vertexArray[index++].mtpzp = borderEdge[0].Y;

            vertexArray[index].mtpzj = borderColorValue2;
            vertexArray[index].mtpzo = fillEdge[1].X;
            vertexArray[index++].mtpzp = fillEdge[1].Y;

            vertexArray[index].mtpzj = borderColorValue2;
            vertexArray[index].mtpzo = fillEdge[0].X;
            vertexArray[index++].mtpzp = fillEdge[0].Y;

            vertexArray[index].mtpzj = borderColorValue1;
            vertexArray[index].mtpzo = borderEdge[0].X;
            vertexArray[index++].mtpzp = borderEdge[0].Y;

            vertexArray[index].mtpzj = borderColorValue1;
            vertexArray[index].mtpzo = borderEdge[1].X;
            vertexArray[index++].mtpzp = borderEdge[1].Y;

            vertexArray[index].mtpzj = borderColorValue2;
            vertexArray[index].mtpzo = fillEdge[1].X;
            vertexArray[index++].mtpzp = fillEdge[1].Y;

            vertexArray[index].mtpzj = borderColorValue1;
            vertexArray[index].mtpzo = fillEdge[1].X;
            vertexArray[index++].mtpzp = fillEdge[1].Y;

            vertexArray[index].mtpzj = borderColorValue2;
            vertexArray[index].mtpzo = borderEdge[1].X;
            vertexArray[index++].mtpzp = borderEdge[1].Y;

            vertexArray[index].mtpzj = borderColorValue1;
            vertexArray[index].mtpzo = fillEdge[2].X;
            vertexArray[index++].mtpzp = fillEdge[2].Y;

            vertexArray[index].mtpzj = borderColorValue2;
            vertexArray[index].mtpzo = borderEdge[1].X;
            vertexArray[index++].mtpzp = borderEdge[1].Y;

            vertexArray[index].mtpzj = borderColorValue2;
            vertexArray[index].mtpzo = borderEdge[2].X;
            vertexArray[index++].mtpzp = borderEdge[2].Y;

            vertexArray[index].mtpzj = borderColorValue1;
            vertexArray[index].mtpzo = fillEdge[2].X;
            vertexArray[index++].mtpzp = fillEdge[2].Y;

            vertexArray[index].mtpzj = borderColorValue2;
            vertexArray[index].mtpzo = borderEdge[2].X;
            vertexArray[index++].mtpzp = borderEdge[2].Y;

            vertexArray[index].mtpzj = borderColorValue1;
            vertexArray[index].mtpzo = fillEdge[3].X;
            vertexArray[index++].mtpzp = fillEdge[3].Y;

            vertexArray[index].mtpzj = borderColorValue1;
            vertexArray[index].mtpzo = fillEdge[2].X;
            vertexArray[index++].mtpzp = fillEdge[2].Y;

            vertexArray[index].mtpzj = borderColorValue2;
            vertexArray[index].mtpzo = borderEdge[2].X;
            vertexArray[index++].mtpzp = borderEdge[2].Y;

            vertexArray[index].mtpzj = borderColorValue2;
            vertexArray[index].mtpzo = borderEdge[3].X;
            vertexArray[index++].mtpzp = borderEdge[3].Y;

            vertexArray[index].mtpzj = borderColorValue1;
            vertexArray[index].mtpzo = fillEdge[3].X;
            vertexArray[index++].mtpzp = fillEdge[3].Y;

            vertexArray[index].mtpzj = borderColorValue1;
            vertexArray[index].mtpzo = borderEdge[0].X;
            vertexArray[index++].mtpzp = borderEdge[0].Y;

            vertexArray[index].mtpzj = borderColorValue2;
            vertexArray[index].mtpzo = fillEdge[0].X;
            vertexArray[index++].mtpzp = fillEdge[0].Y;

            vertexArray[index].mtpzj = borderColorValue1;
            vertexArray[index].mtpzo = borderEdge[3].X;
            vertexArray[index++].mtpzp = borderEdge[3].Y;

            vertexArray[index].mtpzj = borderColorValue2;
            vertexArray[index].mtpzo = fillEdge[0].X;
            vertexArray[index++].mtpzp = fillEdge[0].Y;

            vertexArray[index].mtpzj = borderColorValue2;
            vertexArray[index].mtpzo = fillEdge[3].X;
            vertexArray[index++].mtpzp = fillEdge[3].Y;

            vertexArray[index].mtpzj = borderColorValue1;
            vertexArray[index].mtpzo = borderEdge[3].X;
            vertexArray[index++].mtpzp = borderEdge[3].Y;
        }

        bool antialias = (m_AntiAliasState == RenderingEngineBase.xwbyy.mttyw);

        // For angles off a multiple of 90, mtten(true) is called before the draw and mtten with
        // the saved state afterwards.
        if (((angle % 90.0) != 0.0))
        {
            mtten(true);
        }

        // Every call builds a fresh batch, passes it to mtqib and mttde, and then hands it to
        // jjksk.mtsbk. The mtrmh batch that mttdx reuses is left untouched.
        jjklc batch = new jjklc(this);
        batch.mtran = PrimitiveTopology.TriangleList;
        batch.mtqzv = vertexArray;
        batch.mtrao = vertexArray.Length;
        batch.mtraq = 12;
        batch.mtqzr = jjklc.qmcfl.mtqzv;
        mtqib(ref batch, false);
        mttde((jjksk)batch);
        jjksk.mtsbk(batch);

        if (((angle % 90.0) != 0.0))
        {
            mtten(antialias);
        }
        return returnValue;
    }
}
