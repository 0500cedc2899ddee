/*
 * Turns 2D shape descriptions into Direct3D 11 vertex data and draws primitives, as part of the
 * RenderingEngine11 partial class. UpdatePointShapeDrawData picks a tessellator for each shape and
 * stores the vertex array, topology and optional index array in a DrawData11, reusing the old
 * object and its vertex array where sizes match. DrawPolyLine and DrawRotatedBorder build
 * colored-vertex arrays and pass them through UpdateVertexBuffer and DrawWithDrawData. DrawRect
 * instead binds its own cached vertex and index buffers and shaders on m_context while holding a
 * lock. It keeps the m_last* cache fields in step with what it binds, so later draws can skip
 * redundant state changes.
 */
using System;
using System.IO;

using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using SharpDX.DXGI;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;
using DXColor = SharpDX.Mathematics.Interop.RawColor4;
using DXColorBGRA = SharpDX.Mathematics.Interop.RawColorBGRA;
using PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology;
using Map = SharpDX.Direct3D11.MapMode;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, ElvaRo.RenderingDefinitions.IDebugRE
    {
        /// <summary>
        /// Rebuilds or moves the draw data for one point shape and returns the result through dd,
        /// which may be replaced, reused or set to null. Bitmaps get a textured quad list, and the
        /// other shapes get colored vertices whose layout and topology depend on the shape.
        /// </summary>
        public override void UpdatePointShapeDrawData(ref DrawData dd, int x, int y, PointShapeData pointShapeData)
        {
            // Fast path: when only the position moved and the old draw data is a DrawData11, its
            // vertices are offset in place and not re-tessellated. For example, a stored position
            // of (100,50) and a new (x,y) of (110,45) shift every vertex by (10,-5).
            if ((object)dd is DrawData11 && pointShapeData.OnlyPositionChanged)
            {
                ShiftDrawDataXY((object)dd as DrawData11, x - pointShapeData.position2D.X, y - pointShapeData.position2D.Y);
            }
            else
            {
                Shape shape = pointShapeData.shape;
                int textureID = pointShapeData.textureID;
                bool antialias = pointShapeData.antialiasing;
                float width = pointShapeData.width;
                float height = pointShapeData.height;
                int color = pointShapeData.color1;
                int color2 = pointShapeData.color2;
                int colorBitmapBackground = pointShapeData.color3;
                GradientFillPoint gradientFillPoint = pointShapeData.gradientFillPoint;
                Direction gradientDirection = pointShapeData.gradientDirection;
                float borderWidth = pointShapeData.borderWidth;
                int colorBorder = pointShapeData.colorBorder;
                float angle = pointShapeData.angle;
                int colorBitmapTint = pointShapeData.colorBitmapTint;
                float bodyThickness = pointShapeData.bodyThickness;

                // The texture coordinates are looked up once here and handed to the circle,
                // rectangle and triangle tessellators below.
                TextureUV textureUV = m_TextureUVContainer.GetItem(textureID) as TextureUV;

                if (shape == Shape.Bitmap)
                {
                    // A negative texture ID means there is no bitmap to show, so the draw data is
                    // released and dd comes back null.
                    if (textureID < 0)
                    {
                        DrawData.DisposeAndNull(ref dd);
                    }
                    else
                    {
                        // Builds the textured triangle list for the rotated bitmap rectangle,
                        // including its border width and tint.
                        TextureVector2[] TV2
                            = TriangulateTexturedRectList(new PointFloat(x, y), width, height, borderWidth, angle, colorBitmapTint);

                        DrawData11 drawData11 = dd as DrawData11;
                        if (drawData11 != null)
                        {
                            // The old draw data is disposed and dropped here, so the block below
                            // always builds a new DrawData11.
                            drawData11.Dispose(); // Done to make sure that VertexID, if any exists, gets disposed and "returned".
                            drawData11 = null;
                        }

                        // A fresh DrawData11 records the texture ID and takes a reference on it in
                        // the texture container, to go with the ID it holds.
                        if (drawData11 == null)
                        {
                            drawData11 = new DrawData11(this);

                            drawData11.TextureID = textureID; // TextureID!

                            m_TextureUVContainer.AddRef(textureID);
                        }
                        else if (drawData11.TextureID != textureID)
                        {
                            m_TextureUVContainer.DisposeItem(drawData11.TextureID);

                            drawData11.TextureID = textureID; // TextureID!

                            m_TextureUVContainer.AddRef(textureID);
                        }

                        // The bitmap's vertex list is drawn as separate triangles.
                        drawData11.PrimitiveTopology = PrimitiveTopology.TriangleList;

                        drawData11.TV2 = TV2;
                        // The colored-vertex array is cleared so that only the textured array
                        // remains as the vertex source.
                        drawData11.V2CI = null;
                        drawData11.VertexCount = TV2.Length;

                        // The stride must match the TextureVector2 layout, because the vertex
                        // buffer is read with this step size.
                        drawData11.VertexStride = Utilities.SizeOf<TextureVector2>();

                        drawData11.CurrentVectorSource = DrawData11.VectorSource.TV2;

                        // Flags the vertex data so that the GPU buffer is refilled from TV2 before
                        // the next draw.
                        drawData11.MarkVertexDataDirty();

                        dd = drawData11;
                    }
                }
                else
                {
                    Vector2ColorInt[] V2CI = null;

                    // The border sits outside the body, so the outer size grows by the border on
                    // both sides. For example, a width of 20 with a border of 3 gives a totalWidth
                    // of 26.
                    float totalWidth = width + 2 * borderWidth, totalHeight = height + 2 * borderWidth;
                    GradientFillPoint gradientFillPoint2 = gradientFillPoint;

                    int colorBorder2 = colorBorder;

                    // Try to reuse vertex buffer for this pre-existing drawData11 object.
                    DrawData11 drawData11 = dd as DrawData11;
                    // An existing object is kept so that its vertex array can be reused. Any
                    // texture it held is released, because colored shapes draw without one.
                    if (drawData11 != null)
                    {
                        if (0 <= drawData11.TextureID)
                            drawData11.DisposeTextures(); // TextureID-->-1!
                    }

                    uint[] index = null;

                    switch (shape)
                    {
                        case Shape.Circle:
                            if (borderWidth > 0)
                            {
                                // 1) Triangulate outSector
                                Vector2[] circumVertices;
                                PointFloatColored[] outSector
                                    = TriangulateSector(new PointFloat(x, y), textureUV as TextureUV, antialias, totalWidth, totalHeight, borderWidth, angle,
                                    out circumVertices,
                                    colorBorder);
                                // 2) Triangulate innerCircle
                                int mCnt = circumVertices.Length;
                                // The inner circle takes three vertices per circumference point,
                                // one triangle each. For example, 32 circumference points fill
                                // slots 0 to 95, and the border ring starts at slot 96.
                                int m_0 = mCnt * 3;

                                // The old vertex array is reused only when its length equals the
                                // new total, which avoids a new allocation when the shape's size
                                // class is unchanged.
                                if (drawData11 != null && drawData11.V2CI != null && drawData11.V2CI.Length == m_0 + outSector.Length)
                                    V2CI = drawData11.V2CI;
                                else
                                    V2CI = new Vector2ColorInt[m_0 + outSector.Length];

                                // The inner circle is built from the same circumference points
                                // that the border used, so the two meet without gaps. It fills the
                                // front of V2CI.
                                TriangulateCircleList(new PointFloat(x, y), textureUV, antialias,
                                       width, height,
                                       borderWidth, angle,
                                       circumVertices,
                                       ref V2CI,
                                       color, color2,
                                       gradientFillPoint2);

                                // The border ring is copied in after the inner circle's triangles,
                                // from offset m_0 onward.
                                for (int ii = 0; ii < outSector.Length; ii++)
                                {
                                    V2CI[m_0 + ii].X = outSector[ii].X;
                                    V2CI[m_0 + ii].Y = outSector[ii].Y;
                                    V2CI[m_0 + ii].Color = outSector[ii].Color;
                                }
                            }
                            else
                            {
                                V2CI = TriangulateCircleList(new PointFloat(x, y), textureUV, antialias,
                                       width, height,
                                       borderWidth, angle,
                                       color, color2, gradientFillPoint);
                            }
                            break;

                        case Shape.Rectangle:
                            if (borderWidth > 0)
                            {
                                // 1) Triangulate outer Rectangle Border
                                Vector2[] circumVertices;

                                // The outer border is built first because its circumference
                                // vertices are needed to build the inner body in the same vertex
                                // order.
                                Vector2ColorInt[] outer_V2CI
                                        = TriangulateRectBorderList(new PointFloat(x, y), shape,
                                        textureUV as TextureUV,
                                        antialias,
                                        totalWidth, totalHeight, borderWidth,
                                        angle, out circumVertices,
                                        colorBorder);
                                // 2) Triangulate Inner Rectangle, in same order as outer border
                                Vector2ColorInt[] inner_V2CI
                                    = TriangulateRectListInner(new PointFloat(x, y),
                                    shape, textureUV, antialias,
                                    width, height,
                                    borderWidth, angle, circumVertices,
                                    color, color2,
                                    gradientFillPoint2, gradientDirection);

                                // In the combined array, the inner body occupies slots 0 to len1-1
                                // and the border follows, so the border is drawn after the body.
                                int len1 = inner_V2CI.Length;

                                // The previous array is reused only when it has exactly the
                                // combined length.
                                if (drawData11 != null && drawData11.V2CI != null && drawData11.V2CI.Length == len1 + outer_V2CI.Length)
                                    V2CI = drawData11.V2CI;
                                else
                                    V2CI = new Vector2ColorInt[len1 + outer_V2CI.Length];

                                // The inner body is copied to the front of the array.
                                for (int i = 0; i < len1; i++)
                                {
                                    V2CI[i].X = inner_V2CI[i].X;
                                    V2CI[i].Y = inner_V2CI[i].Y;
                                    V2CI[i].Color = inner_V2CI[i].Color;
                                }

                                // The border vertices are appended after the inner body.
                                for (int i = 0; i < outer_V2CI.Length; i++)
                                {
                                    V2CI[len1 + i].X = outer_V2CI[i].X;
                                    V2CI[len1 + i].Y = outer_V2CI[i].Y;
                                    V2CI[len1 + i].Color = outer_V2CI[i].Color;
                                }
                            }
                            else
                                V2CI = TriangulateRectList(new PointFloat(x, y),
                                       textureUV,
                                       antialias, width, height,
                                       borderWidth, angle, color, color2,
                                       gradientFillPoint, gradientDirection);
                            break;

                        case Shape.Triangle:
                            if (borderWidth > 0)
                            {
                                // 1) Triangulate outer Triangle Border
                                Vector2[] circumVertices;

                                // Same scheme as the rectangle: the outer border is built first,
                                // and its circumference vertices shape the inner triangle.
                                Vector2ColorInt[] outer_V2CI
                                        = TriangulateTriangleList(new PointFloat(x, y), shape,
                                        textureUV,
                                        antialias,
                                        totalWidth, totalHeight, borderWidth,
                                        angle, out circumVertices,
                                        colorBorder);
                                // 2) Triangulate Inner Triangle, in same order as outer border
                                Vector2ColorInt[] inner_V2CI
                                    = TriangulateTriangleListInner(new PointFloat(x, y),
                                    shape, textureUV, antialias,
                                    width, height,
                                    borderWidth, angle, circumVertices,
                                    color, color2,
                                    gradientFillPoint2, gradientDirection);

                                // Inner triangles come first and border triangles follow, in the
                                // same combined layout as the rectangle.
                                int len1 = inner_V2CI.Length;

                                if (drawData11 != null && drawData11.V2CI != null && drawData11.V2CI.Length == len1 + outer_V2CI.Length)
                                    V2CI = drawData11.V2CI;
                                else
                                    V2CI = new Vector2ColorInt[len1 + outer_V2CI.Length];

                                for (int i = 0; i < len1; i++)
                                {
                                    V2CI[i].X = inner_V2CI[i].X;
                                    V2CI[i].Y = inner_V2CI[i].Y;
                                    V2CI[i].Color = inner_V2CI[i].Color;
                                }

                                for (int i = 0; i < outer_V2CI.Length; i++)
                                {
                                    V2CI[len1 + i].X = outer_V2CI[i].X;
                                    V2CI[len1 + i].Y = outer_V2CI[i].Y;
                                    V2CI[len1 + i].Color = outer_V2CI[i].Color;
                                }
                            }
                            else
                                V2CI = TriangulateTriangleList(new PointFloat(x, y),
                                       shape,
                                       textureUV,
                                       antialias, width, height,
                                       borderWidth, angle, color, color2,
                                       gradientFillPoint, gradientDirection);
                            break;

                        case Shape.Cross:
                            // The cross tessellator returns PointFloatColored points that are
                            // copied into the engine's vertex type below.
                            PointFloatColored[] outSector
                                = TriangulateCrossList(new PointFloat(x, y),
                                width, height,
                                angle, borderWidth,
                                shape,
                                gradientFillPoint, color, color2, colorBitmapBackground, colorBorder, bodyThickness);
                            int m1 = outSector.Length;
                            // The old array is reused only when its length matches the new vertex
                            // count.
                            if (drawData11 != null && drawData11.V2CI != null && drawData11.V2CI.Length == m1)
                                V2CI = drawData11.V2CI;
                            else
                                V2CI = new Vector2ColorInt[m1];

                            for (int i = 0; i < m1; i++)
                            {
                                V2CI[i].X = outSector[i].X;
                                V2CI[i].Y = outSector[i].Y;
                                V2CI[i].Color = outSector[i].Color;
                            }
                            break;
                        case Shape.CrossAim:
                            // The cross-aim tessellator returns engine vertices directly, so no
                            // copy is needed.
                            V2CI = TriangulateCrossAimList(new PointFloat(x, y),
                                shape, antialias, width, height,
                                borderWidth, colorBorder,
                                angle, color, color2, gradientFillPoint);
                            break;
                        case Shape.Flag:
                        case Shape.FlagLightning:
                            // Both flag variants share one tessellator, which receives the shape
                            // to tell them apart.
                            PointFloatColored[] level_V2CI
                                = TriangulateFlagList(new PointFloat(x, y),
                                shape,
                                width, height,
                                borderWidth,
                                angle,
                                color, color2, colorBitmapBackground, colorBorder, bodyThickness);

                            if (drawData11 != null && drawData11.V2CI != null && drawData11.V2CI.Length == level_V2CI.Length)
                                V2CI = drawData11.V2CI;
                            else
                                V2CI = new Vector2ColorInt[level_V2CI.Length];

                            for (int i = 0; i < level_V2CI.Length; i++)
                            {
                                V2CI[i].X = level_V2CI[i].X;
                                V2CI[i].Y = level_V2CI[i].Y;
                                V2CI[i].Color = level_V2CI[i].Color;
                            }
                            break;
                        case Shape.HollowBasicActive:
                            // Each hollow cursor shape returns line-segment vertex pairs, which
                            // are drawn as a line list further down.
                            V2CI = CreateBasicActiveCursor(new PointFloat(x, y), shape,
                                width, height, angle, color);
                            break;
                        case Shape.HollowBasic:
                            V2CI = CreateBasicCursor(new PointFloat(x, y), shape, width, height,
                                angle, color);
                            break;
                        case Shape.HollowTailedActive:
                            V2CI = CreateTailedActiveCursor(new PointFloat(x, y), shape,
                                width, height, angle, color);
                            break;
                        case Shape.HollowTailed:
                            V2CI = CreateTailedCursor(new PointFloat(x, y), shape,
                                width, height, angle, color);
                            break;
                        case Shape.HollowHarmonic:
                            V2CI = CreateHarmonicCursor(new PointFloat(x, y), shape,
                                width, height, angle, color);
                            break;
                        case Shape.HollowActiveSideband:
                            V2CI = CreateActiveSidebandCursor(new PointFloat(x, y), shape,
                                width, height, angle, color);
                            break;
                        case Shape.HollowSideband:
                            V2CI = CreateSidebandCursor(new PointFloat(x, y), shape,
                                width, height, angle, color);
                            break;
                        case Shape.Hexagon:
                            // The hexagon also returns an index array through index, and that
                            // array is attached to the draw data below.
                            V2CI = CreateHexagon(new PointFloat(x, y), width, height, angle,
                                 color, color2, borderWidth, colorBorder,
                                 gradientFillPoint, gradientDirection, out index);
                            break;
                    }

                    // A shape without a case here, or a tessellator that returns no vertices,
                    // leaves dd as it was.
                    if (V2CI == null || V2CI.Length == 0) return;

                    // A new DrawData11 is created only when there was no reusable one.
                    if (drawData11 == null) drawData11 = new DrawData11(this);

                    // Any index array and index buffer left from an earlier shape, such as a
                    // hexagon, are cleared so that they cannot be applied to these vertices.
                    drawData11.Index = null;

                    DisposeItem(ref drawData11.IndexBuffer);

                    // The topology must match how each tessellator laid out its vertices: pairs
                    // for lines, strip order with indices for the hexagon, and independent
                    // triangles for the rest.
                    switch (shape)
                    {
                        case Shape.HollowHarmonic:
                        case Shape.HollowSideband:
                        case Shape.HollowBasicActive:
                        case Shape.HollowBasic:
                        case Shape.HollowTailedActive:
                        case Shape.HollowTailed:
                        case Shape.HollowActiveSideband:
                            drawData11.PrimitiveTopology = PrimitiveTopology.LineList;
                            break;
                        case Shape.Hexagon:
                            drawData11.Index = index;
                            drawData11.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                            break;
                        default:
                            drawData11.PrimitiveTopology = PrimitiveTopology.TriangleList;
                            break;
                    }

                    // Marks the index data as changed, so it is rebuilt from Index, or left absent
                    // when Index is null.
                    drawData11.IndexDataDirty = true;

                    // The textured array is cleared so that V2CI is the only vertex source, with a
                    // stride that matches Vector2ColorInt.
                    drawData11.TV2 = null;
                    drawData11.V2CI = V2CI;

                    drawData11.VertexCount = V2CI.Length;
                    drawData11.VertexStride = Utilities.SizeOf<Vector2ColorInt>();

                    drawData11.CurrentVectorSource = DrawData11.VectorSource.V2CI;

                    drawData11.MarkVertexDataDirty();
                    // The input layout is reselected to match the colored-vertex source now in
                    // use.
                    UpdateInputLayoutAndVectorSource(ref drawData11);

                    dd = drawData11;
                }
            }
        }

        /// <summary>
        /// Draws the points as one connected line in a single color, building a temporary
        /// DrawData11 and disposing it after the draw.
        /// </summary>
        public override void DrawPolyLine(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale,
            LineAntialias aa, int color, LineJointMitering jointMitering)
        {
            // Each point becomes one vertex with the same packed color.
            Vector2ColorInt[] V2CI = new Vector2ColorInt[polyLinePoints.Length];

            int pointLen = polyLinePoints.Length;

            for (int i = 0; i < pointLen; i++)
            {
                V2CI[i].X = polyLinePoints[i].X;
                V2CI[i].Y = polyLinePoints[i].Y;
                V2CI[i].Color = color;
            }
            DrawData11 dd = new DrawData11(this);
            dd.V2CI = V2CI;
            dd.VertexCount = V2CI.Length;
            dd.VertexStride = Utilities.SizeOf<Vector2ColorInt>();
            dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
            // A line strip joins consecutive vertices, so n points give n-1 segments. For example,
            // 4 points draw 3 segments.
            dd.PrimitiveTopology = PrimitiveTopology.LineStrip;

            // The vertex buffer is created from V2CI before the draw.
            UpdateVertexBuffer(ref dd, false);

            DrawWithDrawData(dd);

            // The draw data exists only for this call, so it is disposed right after drawing.
            DrawData.Dispose(dd);
        }

        /// <summary>
        /// Fills an axis-aligned rectangle with one color, using two triangles from a four-vertex
        /// strip and cached GPU buffers.
        /// </summary>
        public override void DrawRect(RectangleRD rectangle, ColorRD color)
        {
            // Without a device, no GPU resources can be created, so nothing is drawn.
            if (m_device == null) return;

            // Copy rect
            RectangleRD rect = new RectangleRD(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            // The color is packed to a single ARGB integer, the color format that Vector2ColorInt
            // stores.
            int colorInt = color.ToArgb();

            // The TL, TR, BL, BR order lets the strip indices 0,1,2,3 form the triangles (0,1,2)
            // and (2,1,3), which cover the whole rectangle.
            Vector2ColorInt[] vertices = new Vector2ColorInt[]
                {
                    new Vector2ColorInt(rect.X, rect.Y, colorInt),		// TL
					new Vector2ColorInt(rect.Right, rect.Y, colorInt),	// TR
					new Vector2ColorInt(rect.X, rect.Bottom, colorInt),	// BL
					new Vector2ColorInt(rect.Right, rect.Bottom, colorInt),	// BR
                };

            int vertexCount = vertices.Length;
            // The stride is used both for the buffer size and for the vertex buffer binding below.
            // Here it is 4 vertices × 12 bytes = 48 bytes.
            int vertexStride = Utilities.SizeOf<Vector2ColorInt>(); // 12 bytes
            int vertexBufferSize = vertexCount * vertexStride;

            // The lock serializes this sequence of context state changes and the draw on the
            // shared device context.
            lock (m_context)
            {
                // Create/Update vertex buffer, declared in input assembler section of m_context (DeviceContext).

                if (m_bufferVertex_DrawRect == null || m_bufferVertex_DrawRect.IsDisposed)
                {
                    // The buffer is created once, sized for exactly four vertices. Later calls
                    // overwrite it, because the vertex count never changes.
                    m_bufferVertex_DrawRect = Buffer.Create(m_device, BindFlags.VertexBuffer, vertices, vertexBufferSize);
                }
                else
                {
                    // UpdateSubresource replaces the whole buffer contents with this call's four
                    // vertices.
                    m_context.UpdateSubresource(vertices, m_bufferVertex_DrawRect);
                }

                // Four indices make up one strip of two triangles.
                int indexCount = 4;

                // Create Index buffer, declared in input assembler section of m_context.
                // No update ever needed, it always contains uint[0,1,2,3].
                if (m_bufferIndex_DrawRect == null || m_bufferIndex_DrawRect.IsDisposed)
                {
                    // The indices are fixed, so this buffer is built only when missing or
                    // disposed.
                    uint[] index = { 0, 1, 2, 3 };
                    int indexBufferSize = indexCount * sizeof(uint);

                    m_bufferIndex_DrawRect = Buffer.Create(m_device, BindFlags.IndexBuffer, index, indexBufferSize);
                }

                // Update input assembler

                if (m_lastInputLayout != m_inputLayoutVSPosColor)
                {
                    // m_lastInputLayout records what is bound, so the context is only touched when
                    // the layout actually changes.
                    m_lastInputLayout = m_inputLayoutVSPosColor;
                    m_context.InputAssembler.InputLayout = m_lastInputLayout;
                }

                // The primitive topology is set only when the cached value differs, and the cache
                // is updated with it.
                if (m_lastPrimitiveTopology != PrimitiveTopology.TriangleStrip)
                {
                    m_context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                    m_lastPrimitiveTopology = PrimitiveTopology.TriangleStrip;
                }

                // The vertex buffer is bound to slot 0 with the Vector2ColorInt stride and no
                // offset.
                m_context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(m_bufferVertex_DrawRect, vertexStride, 0));

                // The indices are 32-bit unsigned, so the format must be R32_UInt to match the
                // uint array.
                m_context.InputAssembler.SetIndexBuffer(m_bufferIndex_DrawRect, Format.R32_UInt, 0);

                // Fills the per-object constant buffer that the shaders read for this draw.
                UpdateConstantBufferPerObject(1.0f, default(PointFloat), false, indexCount, 1.0f, true, 0);

                // Update vertex/pixel shader object

                if (m_lastVertexShader != m_vertexShaderPassThrough2D)
                {
                    // The 2D pass-through shaders are bound only when they differ from the cached
                    // ones.
                    m_context.VertexShader.Set(m_vertexShaderPassThrough2D);
                    m_lastVertexShader = m_vertexShaderPassThrough2D;
                }
                if (m_lastPixelShader != m_pixelShaderPassThrough2D)
                {
                    m_context.PixelShader.Set(m_pixelShaderPassThrough2D);
                    m_lastPixelShader = m_pixelShaderPassThrough2D;
                }

                // If GeometryShader active, remove it.

                if (m_lastGS != null)
                {
                    // A geometry shader left bound by an earlier draw would alter this primitive,
                    // so it is unbound and the cache is cleared.
                    m_context.GeometryShader.Set(null);
                    m_lastGS = null;
                }

                // Pending rasterizer changes are applied before the draw so that they take effect
                // for it.
                if (m_bRasterizerStateChanged)
                    UpdateRasterizeState();

                // Everything is ready, draw the primitive!

                m_context.DrawIndexed(indexCount, 0, 0);

                // Cleanup context
                m_context.InputAssembler.SetIndexBuffer(null, Format.R32_UInt, 0);
            }
        }

        /// <summary>
        /// Draws a gradient border ring around a rectangle rotated by angle degrees about its
        /// center, inside or outside the edge depending on borderStyle, and returns
        /// RectangleRD.Empty.
        /// </summary>
        public override RectangleRD DrawRotatedBorder(RectangleRD rect, PointFloat anchor, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop)
        {
            // This empty rectangle is the only value returned, on every path.
            RectangleRD resultRect = RectangleRD.Empty;

            if (m_device == null) return resultRect;

            float width = rect.Width;
            float height = rect.Height;

            // The rectangle's center is used as the translation point for the rotated corners.
            PointFloat corePosition = new PointFloat(rect.X + width / 2,
                rect.Y + height / 2);

            // Degrees are converted to radians with the sign flipped. For example, 30 degrees
            // becomes about -0.5236 radians.
            float angleRadians = -(float)(Math.PI / 180.0 * angle);

            Vector2 corePos = new Vector2(corePosition.X, corePosition.Y);

            int vertexCount = 4;

            Vector2[] vectors = new Vector2[vertexCount];

            // Corner offsets are taken relative to the anchor, given as a fraction of the size.
            // For example, with anchor (0,0) and a 100×40 rectangle, the corners are (0,0),
            // (100,0), (100,40) and (0,40), and that anchor point then lands on the rectangle's
            // center.
            if (anchor.X != 0.5f || anchor.Y != 0.5f || angle % 90 != 0)
            {
                vectors[0].X = -anchor.X * width;
                vectors[0].Y = -anchor.Y * height;
                vectors[1].X = (1 - anchor.X) * width;
                vectors[1].Y = -anchor.Y * height;
                vectors[2].X = (1 - anchor.X) * width;
                vectors[2].Y = (1 - anchor.Y) * height;
                vectors[3].X = -anchor.X * width;
                vectors[3].Y = (1 - anchor.Y) * height;
            }
            else
            {
                // For a centered anchor and a right angle, the corners are placed symmetrically
                // around the origin, in the order TL, TR, BR, BL.
                vectors[0].X = -width / 2;
                vectors[0].Y = -height / 2;
                vectors[1].X = width / 2;
                vectors[1].Y = -height / 2;
                vectors[2].X = width / 2;
                vectors[2].Y = height / 2;
                vectors[3].X = -width / 2;
                vectors[3].Y = height / 2;
            }

            // For bigger borders outer area is mostly out of rect bounds, which could affect rotation 
            Vector2[] vectors3 = null;
            Vector2[] vectors4 = null;
            // An inner border insets each corner by borderW toward the middle, so the ring lies
            // inside the rectangle's edge.
            if (borderStyle == BorderType.Inner && borderW > 0)
            { //Inner 
                vectors4 = new Vector2[vertexCount];
                vectors4[0].X = vectors[0].X + borderW;
                vectors4[0].Y = vectors[0].Y + borderW;

                vectors4[1].X = vectors[1].X - borderW;
                vectors4[1].Y = vectors[1].Y + borderW;

                vectors4[2].X = vectors[2].X - borderW;
                vectors4[2].Y = vectors[2].Y - borderW;

                vectors4[3].X = vectors[3].X + borderW;
                vectors4[3].Y = vectors[3].Y - borderW;
            }
            else if (borderStyle == BorderType.Outer && borderW > 0)
            {
                // An outer border pushes each corner out by borderW, so the ring lies outside the
                // rectangle's edge.
                vectors3 = new Vector2[vertexCount];
                vectors3[0].X = vectors[0].X - borderW;
                vectors3[0].Y = vectors[0].Y - borderW;

                vectors3[1].X = vectors[1].X + borderW;
                vectors3[1].Y = vectors[1].Y - borderW;

                vectors3[2].X = vectors[2].X + borderW;
                vectors3[2].Y = vectors[2].Y + borderW;

                vectors3[3].X = vectors[3].X - borderW;
                vectors3[3].Y = vectors[3].Y + borderW;
            }


            // Build the rotation and translation matrix
            SharpDX.Matrix matrix = SharpDX.Matrix.RotationZ(angleRadians) * SharpDX.Matrix.Translation(corePos.X, corePos.Y, 0);

            // Transform the points with the matrix
            Vector2.TransformCoordinate(vectors, ref matrix, vectors);
            // The border rings get the same rotation and translation as the base corners, so all
            // of them stay aligned.
            if (vectors3 != null) Vector2.TransformCoordinate(vectors3, ref matrix, vectors3);
            if (vectors4 != null) Vector2.TransformCoordinate(vectors4, ref matrix, vectors4);

            // Only one ring can exist, because the two branches above exclude each other. It needs
            // 8 triangles, two per side.
            int borderVertexCount = 0;

            if (vectors3 != null) borderVertexCount += 8;
            if (vectors4 != null) borderVertexCount += 8;

            // Each triangle has 3 vertices, so one ring gives 8 × 3 = 24 vertices, and no ring
            // gives an empty array.
            int v2ciCount = borderVertexCount * 3;

            Vector2ColorInt[] V2CI = new Vector2ColorInt[v2ciCount];

            Vector2[] allocateVectors1 = null;
            Vector2[] allocateVectors2 = null;
            int ii = 0;


            // allocateVectors1 is the inner edge of the ring and allocateVectors2 is its outer
            // edge. For an inner border these are the inset corners and the rectangle itself.
            if (borderStyle == BorderType.Inner && borderW > 0)
            {
                allocateVectors1 = vectors4;
                allocateVectors2 = vectors;
            }
            else if (borderStyle == BorderType.Outer)
            {
                // For an outer border, the rectangle is the inner edge and the outset corners form
                // the outer edge.
                allocateVectors1 = vectors;
                allocateVectors2 = vectors3;
            }
            else  // No border
            {
                // With no border, there is no outer edge, so the ring-building block below is
                // skipped.
                allocateVectors1 = vectors;
            }

            // The ring is emitted one side at a time as two triangles per side: top, right,
            // bottom, left.
            if (allocateVectors2 != null)
            {
                // Both gradient end colors are packed to ARGB integers to match the vertex format.
                int colorBorderStartInt = colorBorderStart.ToArgb(); // to color
                int colorBorderStopInt = colorBorderStop.ToArgb();

                // Top side: outer vertices take the start color and inner vertices take the stop
                // color.
                V2CI[ii].Color = colorBorderStartInt;
                V2CI[ii].X = allocateVectors2[0].X;
                V2CI[ii++].Y = allocateVectors2[0].Y;

                V2CI[ii].Color = colorBorderStopInt;
                V2CI[ii].X = allocateVectors1[1].X;
                V2CI[ii++].Y = allocateVectors1[1].Y;

                V2CI[ii].Color = colorBorderStopInt;
                V2CI[ii].X = allocateVectors1[0].X;
                V2CI[ii++].Y = allocateVectors1[0].Y;

                V2CI[ii].Color = colorBorderStartInt;
                V2CI[ii].X = allocateVectors2[0].X;
                V2CI[ii++].Y = allocateVectors2[0].Y;

                V2CI[ii].Color = colorBorderStartInt;
                V2CI[ii].X = allocateVectors2[1].X;
                V2CI[ii++].Y = allocateVectors2[1].Y;

                V2CI[ii].Color = colorBorderStopInt;
                V2CI[ii].X = allocateVectors1[1].X;
                V2CI[ii++].Y = allocateVectors1[1].Y;

                // Right side: the colors are reversed, with inner vertices at the start color and
                // outer vertices at the stop color.
                V2CI[ii].Color = colorBorderStartInt;
                V2CI[ii].X = allocateVectors1[1].X;
                V2CI[ii++].Y = allocateVectors1[1].Y;

                V2CI[ii].Color = colorBorderStopInt;
                V2CI[ii].X = allocateVectors2[1].X;
                V2CI[ii++].Y = allocateVectors2[1].Y;

                V2CI[ii].Color = colorBorderStartInt;
                V2CI[ii].X = allocateVectors1[2].X;
                V2CI[ii++].Y = allocateVectors1[2].Y;

                V2CI[ii].Color = colorBorderStopInt;
                V2CI[ii].X = allocateVectors2[1].X;
                V2CI[ii++].Y = allocateVectors2[1].Y;

                V2CI[ii].Color = colorBorderStopInt;
                V2CI[ii].X = allocateVectors2[2].X;
                V2CI[ii++].Y = allocateVectors2[2].Y;

                V2CI[ii].Color = colorBorderStartInt;
                V2CI[ii].X = allocateVectors1[2].X;
                V2CI[ii++].Y = allocateVectors1[2].Y;

                // Bottom side: like the right side, inner vertices take the start color and outer
                // vertices take the stop color.
                V2CI[ii].Color = colorBorderStopInt;
                V2CI[ii].X = allocateVectors2[2].X;
                V2CI[ii++].Y = allocateVectors2[2].Y;

                V2CI[ii].Color = colorBorderStartInt;
                V2CI[ii].X = allocateVectors1[3].X;
                V2CI[ii++].Y = allocateVectors1[3].Y;

                V2CI[ii].Color = colorBorderStartInt;
                V2CI[ii].X = allocateVectors1[2].X;
                V2CI[ii++].Y = allocateVectors1[2].Y;

                V2CI[ii].Color = colorBorderStopInt;
                V2CI[ii].X = allocateVectors2[2].X;
                V2CI[ii++].Y = allocateVectors2[2].Y;

                V2CI[ii].Color = colorBorderStopInt;
                V2CI[ii].X = allocateVectors2[3].X;
                V2CI[ii++].Y = allocateVectors2[3].Y;

                V2CI[ii].Color = colorBorderStartInt;
                V2CI[ii].X = allocateVectors1[3].X;
                V2CI[ii++].Y = allocateVectors1[3].Y;

                // Left side: like the top side, outer vertices take the start color and inner
                // vertices take the stop color.
                V2CI[ii].Color = colorBorderStartInt;
                V2CI[ii].X = allocateVectors2[0].X;
                V2CI[ii++].Y = allocateVectors2[0].Y;

                V2CI[ii].Color = colorBorderStopInt;
                V2CI[ii].X = allocateVectors1[0].X;
                V2CI[ii++].Y = allocateVectors1[0].Y;

                V2CI[ii].Color = colorBorderStartInt;
                V2CI[ii].X = allocateVectors2[3].X;
                V2CI[ii++].Y = allocateVectors2[3].Y;

                V2CI[ii].Color = colorBorderStopInt;
                V2CI[ii].X = allocateVectors1[0].X;
                V2CI[ii++].Y = allocateVectors1[0].Y;

                V2CI[ii].Color = colorBorderStopInt;
                V2CI[ii].X = allocateVectors1[3].X;
                V2CI[ii++].Y = allocateVectors1[3].Y;

                V2CI[ii].Color = colorBorderStartInt;
                V2CI[ii].X = allocateVectors2[3].X;
                V2CI[ii++].Y = allocateVectors2[3].Y;
            }

            // When no ring was built, nothing is drawn and the method returns before any
            // antialiasing change.
            if (V2CI.Length == 0) return resultRect;

            // Handling  AA
            bool oldAAState = (0 == m_AntiAliasState.CompareTo(AntialiasState.Enabled));

            // Antialiasing is switched on only for angles that are not multiples of 90 degrees.
            // For example, 45 turns it on, while 180 and -90 do not.
            if (angle % 90 != 0) EnableAntiAlias(true);

            // One DrawData11 is kept across calls: it is set up fully the first time, and later
            // calls only swap in the new vertices and count.
            if (m_drawDataDrawRotatedBorder == null)
            {
                m_drawDataDrawRotatedBorder = new DrawData11(this);
                m_drawDataDrawRotatedBorder.PrimitiveTopology = PrimitiveTopology.TriangleList;
                m_drawDataDrawRotatedBorder.V2CI = V2CI;
                m_drawDataDrawRotatedBorder.VertexCount = V2CI.Length;
                m_drawDataDrawRotatedBorder.VertexStride = Utilities.SizeOf<Vector2ColorInt>();
                m_drawDataDrawRotatedBorder.CurrentVectorSource = DrawData11.VectorSource.V2CI;

                UpdateVertexBuffer(ref m_drawDataDrawRotatedBorder, false);
            }
            else
            {
                // The new vertex array is swapped in and flagged dirty so that UpdateVertexBuffer
                // uploads it.
                m_drawDataDrawRotatedBorder.V2CI = V2CI;
                m_drawDataDrawRotatedBorder.VertexCount = V2CI.Length;
                m_drawDataDrawRotatedBorder.MarkVertexDataDirty();

                UpdateVertexBuffer(ref m_drawDataDrawRotatedBorder, false);
            }

            // Draws the ring triangles with whatever vertex data the cached draw data now holds.
            DrawWithDrawData(m_drawDataDrawRotatedBorder);

            // The same angle test as above restores the earlier antialiasing state only when this
            // call changed it.
            if (angle % 90.0 != 0.0) EnableAntiAlias(oldAAState);

            return resultRect;
        }
    }
}
