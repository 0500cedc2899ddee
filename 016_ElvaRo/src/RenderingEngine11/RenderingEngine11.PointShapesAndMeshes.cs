/*
 * Builds and draws Direct3D 11 geometry for the engine. It fills the constant buffers: a
 * per-render buffer, a per-object buffer and a table of circle sector vectors for rounded lines.
 * It draws chained engine meshes in a fill pass and a wireframe pass, rebuilds the vertex arrays
 * of point shapes into DrawData11 objects, and draws polylines and filled rectangles. Render-state
 * changes are batched through SetRenderState and applied by UpdateRasterizeState whenever
 * m_bRasterizerStateChanged is set. Work on the device context runs inside lock (m_context), and
 * cached "last" fields for input layout, topology and shaders let unchanged pipeline state be
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using D2D1 = SharpDX.Direct2D1;
using DWrite = SharpDX.DirectWrite;
using D3D = SharpDX.Direct3D11;
using Matrix = SharpDX.Matrix;
using Buffer = SharpDX.Direct3D11.Buffer;
using SamplerState = ElvaRo.RenderingDefinitions.SamplerState;
using FillMode = SharpDX.Direct3D11.FillMode;

namespace ElvaRo.RenderingEngine11
{
    partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region Methods

        /// <summary>
        /// Creates rounded line buffer.
        /// </summary>
        /// <param name="lineWidth">Width of the line.</param>
        bool UpdateConstantBufferRoundedLine(float lineWidth, bool useConstantWidth = false)
        {
            // Width is the only cache key: if it matches the last build and the buffer exists,
            // nothing is rebuilt or rebound, and false tells the caller the buffer is unchanged.
            if (m_fLastRoundedLineLineWidth == lineWidth && m_constantBufferRoundedLine != null)
            {
                return false;
            }
            m_fLastRoundedLineLineWidth = lineWidth;
            float radius = lineWidth / 2;
            // Sector count grows with the square root of twice the width. For lineWidth 8,
            // sqrt(16) = 4 gives 4 + 8 = 12 sectors; for width 0 it is 4. The count is always even
            // (4 plus twice an integer).
            int sectorCount = 4 + 2 * (int)Math.Sqrt(lineWidth + lineWidth);
            // Caps the table at 32 entries. Truncated sqrt(2w) must reach 15 to exceed 32, so
            // every width from 112.5 upward is clamped.
            if (sectorCount > 32)
            {
                sectorCount = 32;
            }
            // With constant width the vectors form a unit circle. The sector count is still
            // derived from lineWidth above.
            if (useConstantWidth)
            {
                radius = 1;
            }
            // Every sector vector starts as the unit x axis, so after scaling each one has length
            // radius (half the line width, or 1).
            Vector2 v = new Vector2(1, 0);
            Matrix scaling = Matrix.Scaling(radius);
            Matrix rotation = Matrix.Identity;
            Vector2[] vectors = new Vector2[sectorCount];

            //rotate the line and find out all the line end points
            for (int i = 0; i < sectorCount; i++)
            {
                vectors[i] = v;
                // The rotation is applied first and then the uniform scale. Because the scale is
                // uniform, swapping the order would give the same point.
                vectors[i] = Vector2.TransformCoordinate(vectors[i], rotation * scaling);
                // The rotation for the next vertex is built after the current one is written, so
                // vertex 0 uses the identity and vertex i sits at angle i*2*PI/sectorCount, evenly spaced
                // around a full circle.
                rotation = Matrix.RotationZ((i + 1) * 2 * (float)(Math.PI) / sectorCount);
            }
            RoundedLine_buffer data = new RoundedLine_buffer();
            data.CircleSectorsVectors = vectors;
            data.CircleSectorsCount = sectorCount;
            // The count (4 bytes) and this Vector3 (12 bytes) together fill the first 16 bytes.
            // The sector vectors therefore start at byte offset 16 in the mapped buffer.
            data.v3dummy = new Vector3(1, 2, 3);

            // Layout written below: a 4-byte sector count, a 12-byte Vector3, then 8 bytes per
            // Vector2 sector vector. For sectorCount = 8 that is 8*8 + 4 + 12 = 80 bytes, already a
            // multiple of 16.
            int size = 8 * sectorCount + 4 + 12;

            // Direct3D 11 constant buffers must be a multiple of 16 bytes in size. Here 8n + 16
            // with an even n is already such a multiple, for example 8*12 + 16 = 112.
            IncSizeToMod16(ref size);

            // A buffer's size is fixed at creation, so a different sector count means disposing
            // the old buffer and creating one of the new size. An equal size reuses the existing
            // buffer.
            if ((m_constantBufferRoundedLine == null) || (m_constantBufferRoundedLine.Description.SizeInBytes != size))
            {
                RenderingEngineBase.DisposeItem(ref m_constantBufferRoundedLine);
                // Dynamic usage with CPU write access is what permits the Map with WriteDiscard
                // below.
                m_constantBufferRoundedLine = new Buffer(m_device, size, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, size);
            }

            DataStream mappedSubresource;
            // The immediate context is not thread-safe, so mapping, writing and binding are
            // serialized on the context object.
            lock (m_context)
            {
                // WriteDiscard hands back fresh memory with undefined contents. Every field of the
                // layout must therefore be written before Unmap, and the three writes below do so
                // in layout order.
                m_context.MapSubresource(m_constantBufferRoundedLine, 0, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out mappedSubresource);
                mappedSubresource.Write(data.CircleSectorsCount);
                mappedSubresource.Write(data.v3dummy);
                mappedSubresource.WriteRange(data.CircleSectorsVectors);
                m_context.UnmapSubresource(m_constantBufferRoundedLine, 0);

                // The buffer is bound to geometry-shader slot 12 only when the particle geometry
                // shader exists. Otherwise it is filled but left unbound here.
                if (m_geometryShaderParticle != null)
                {
                    m_context.GeometryShader.SetConstantBuffer(12, m_constantBufferRoundedLine);
                }
            }
            // The DataStream is only disposed after UnmapSubresource has run inside the lock.
            mappedSubresource.Dispose();

            // True signals that the sector table was rebuilt, and possibly reallocated, on this
            // call.
            return true;
        }

        #region Init buffer

        /// <summary>
        /// to create a constant buffer to store the matrix since we pass the matrix to the vertex shader as a constant buffer
        /// </summary>
        void CreateConstantBuffer()
        {
            // The struct size is rounded up to the 16-byte multiple that constant buffers require.
            int ms = SharpDX.Utilities.SizeOf<ConstantBufferPerRender>();
            IncSizeToMod16(ref ms);

            // Any earlier per-render buffer is disposed first, so calling this again recreates the
            // buffer without leaking the old one.
            DisposeItem(ref m_constantBufferPerRender);
            // Default usage with no CPU access means the contents can only be written through
            // UpdateSubresource or GPU copies, not through Map.
            m_constantBufferPerRender = new Buffer(m_device, ms, ResourceUsage.Default, BindFlags.ConstantBuffer,
                CpuAccessFlags.None, ResourceOptionFlags.None, ms);
        }

        /// <summary>
        /// Creation of constant buffer per object
        /// </summary>
        void CreateConstantBufferPerObject()
        {
            // Same pattern as the per-render buffer, but the size comes from Marshal.SizeOf of
            // ConstPerObjectData, rounded up to a 16-byte multiple.
            int size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(ConstPerObjectData));
            IncSizeToMod16(ref size);

            DisposeItem(ref m_constantBufferPerObject);
            m_constantBufferPerObject = new Buffer(m_device, size, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, size);
        }

        #endregion Init buffer

        /// <summary>
        /// Engine meshes are drawn with both passes, no culling, Gouraud shading and an empty
        /// highlight color. Any other object is treated as draw data and drawn directly.
        /// </summary>
        public override void DrawMesh(object mesh)
        {
            if (mesh is EngineMesh)
            {
                // The same mesh chain serves as both the fill list and the wireframe list.
                DrawEngineMesh(mesh as EngineMesh, mesh as EngineMesh, true, true, Cull.None, ShadeMode.Gouraud, ColorRD.Empty);
            }
            else
            {
                DrawWithDrawData(mesh);
            }
        }

        /// <summary>
        /// Walks meshFill and meshWireframe as linked lists through Next. The fill pass draws
        /// opaque meshes first and defers transparent ones, the wireframe pass follows, and each
        /// pass restores depth, specular and cull settings afterwards.
        /// </summary>
        public override void DrawEngineMesh(EngineMesh meshFill, EngineMesh meshWireframe,
            bool drawFill, bool drawWireframe, Cull cull, ShadeMode shadeMode, ColorRD HighLightColor)
        {
            bool bHasTransparentParts = false;
            // A nonzero OIT factor on the per-object 3D buffer wraps every single draw in
            // PrepareRenderWithBlendOIT and RestoreFromBlendOITRendering.
            bool bOITRenderingNeeded = m_bufferPerObject3D.OITFactor != 0;
            #region fill

            if (drawFill)
            {
                // Specular lighting is enabled for every shade mode except Flat.
                SetRenderState(RenderState.SpecularEnable, !(shadeMode == ShadeMode.Flat));
                SetRenderState(RenderState.CullMode, cull);
                SetRenderState(RenderState.ZEnable, true);
                SetSamplerState(0, SamplerState.AddressU, TextureAddress.Wrap);
                SetSamplerState(0, SamplerState.AddressV, TextureAddress.Wrap);
                // The SetRenderState and SetSamplerState calls above only record changes. The
                // rasterizer state is rebuilt here, before any draw, when the flag shows a pending
                // change.
                if (m_bRasterizerStateChanged)
                {
                    UpdateRasterizeState();
                }
                // Meshes with transparent colors are collected and drawn after all opaque meshes
                // in the chain.
                List<EngineMesh> transparentMeshes = new List<EngineMesh>();
                for (EngineMesh mesh = meshFill; mesh != null; mesh = mesh.Next)
                {
                    DrawData11 dd = mesh.DrawData as DrawData11;
                    // A texture is created lazily the first time a textured mesh is drawn. Its ID
                    // is stored in the mesh's DrawData11, so later calls reuse it instead of
                    // creating it again.
                    if (mesh.Material.texture != null && dd.TextureID < 0)
                    {
                        dd.TextureID = CreateTexture(mesh.Material.texture, 255);
                    }
                    // Finding any transparent mesh also changes the wireframe pass, which then
                    // disables culling and depth testing.
                    if (mesh.HasTransparentColors)
                    {
                        //do it later, Mesh may be transparent
                        bHasTransparentParts = true;
                        transparentMeshes.Add(mesh);
                    }
                    else
                    {
                        // The highlight color is written into the mesh's own material as its
                        // emissive color. It stays there after the call and is overwritten on the
                        // next draw.
                        mesh.Material.material.m_emissiveColor = HighLightColor;
                        SetMaterial(mesh.Material.material);

                        if (bOITRenderingNeeded)
                        {
                            PrepareRenderWithBlendOIT(m_rectOIT, true);
                        }

                        this.DrawWithDrawData(mesh.DrawData);

                        if (bOITRenderingNeeded)
                        {
                            this.RestoreFromBlendOITRendering();
                        }
                    }
                }
                //Do transparent parts now

                foreach (EngineMesh mesh in transparentMeshes)
                {
                    // Transparent meshes bind their own texture ID to slot 0 before drawing. A
                    // negative ID is passed through unchanged.
                    mesh.Material.material.m_emissiveColor = HighLightColor;
                    SetMaterial(mesh.Material.material);
                    DrawData11 dd = mesh.DrawData as DrawData11;
                    SetTexture(0, dd.TextureID);
                    if (bOITRenderingNeeded)
                    {
                        PrepareRenderWithBlendOIT(m_rectOIT, true);
                    }
                    this.DrawWithDrawData(mesh.DrawData);
                    if (bOITRenderingNeeded)
                    {
                        this.RestoreFromBlendOITRendering();
                    }
                }

                // After the fill pass, culling, texture slot 0, specular and depth are reset so
                // later draws start from these defaults.
                SetRenderState(RenderState.CullMode, Cull.None);
                SetTexture(0, -1);
                SetRenderState(RenderState.SpecularEnable, false);
                SetRenderState(RenderState.ZEnable, false);
                if (m_bRasterizerStateChanged)
                {
                    UpdateRasterizeState();
                }
            }

            #endregion fill

            // Wireframe always draws with depth testing on unless transparent parts were found,
            // and always with specular off.
            if (drawWireframe) //draw wireframe
            {
                SetRenderState(RenderState.SpecularEnable, false);
                SetRenderState(RenderState.ZEnable, true);
                SetRenderState(RenderState.FillMode, FillMode.Wireframe);

                // bHasTransparentParts can only be set in the fill pass. With drawFill false this
                // branch therefore gives no culling with depth on, while transparent fill gives no
                // culling with depth off.
                if (!drawFill || bHasTransparentParts)
                {
                    SetRenderState(RenderState.CullMode, Cull.None);
                    SetRenderState(RenderState.ZEnable, !bHasTransparentParts);
                }
                else
                {
                    // When an opaque fill was drawn, the wireframe uses the same cull mode, so
                    // edges of culled faces are skipped as the faces were.
                    SetRenderState(RenderState.CullMode, cull);
                }
                if (m_bRasterizerStateChanged)
                {
                    UpdateRasterizeState();
                }

                EngineMesh mesh = meshWireframe;
                // Each mesh in the chain is textured with its own DrawData's TextureID.
                for (; mesh != null; mesh = mesh.Next)
                {
                    // Material and texture are set per mesh, exactly as in the fill pass, so each
                    // wireframe mesh carries its own highlight and texture.
                    DrawData11 dd = mesh.DrawData as DrawData11;
                    mesh.Material.material.m_emissiveColor = HighLightColor;
                    SetMaterial(mesh.Material.material);
                    SetTexture(0, dd.TextureID);

                    if (bOITRenderingNeeded)
                    {
                        PrepareRenderWithBlendOIT(m_rectOIT, true);
                    }
                    DrawWithDrawData(mesh.DrawData);
                    if (bOITRenderingNeeded)
                    {
                        this.RestoreFromBlendOITRendering();
                    }
                }
                // Solid fill, depth off and specular off are restored, and the pending rasterizer
                // change is applied immediately.
                SetRenderState(RenderState.FillMode, FillMode.Solid);
                SetRenderState(RenderState.ZEnable, false);
                SetRenderState(RenderState.SpecularEnable, false);
                if (m_bRasterizerStateChanged)
                {
                    UpdateRasterizeState();
                }
            }
        }

        /// <summary>
        /// Updates the provided drawData.
        /// Either directly or by creating a new DrawData object (freeing the provided one).
        /// </summary>
        public override void UpdatePointShapeDrawData(ref DrawData dd, int x, int y, PointShapeData pointShapeData)
        {
            // Fast path: when only the position changed, the existing vertices are shifted by the
            // difference between the new x, y and the stored position2D. No geometry is rebuilt.
            if (dd is DrawData11 && pointShapeData.OnlyPositionChanged)
            {
                this.ShiftDrawDataXY(dd as DrawData11, x - pointShapeData.position2D.X, y - pointShapeData.position2D.Y);
                return;
            }

            // All shape parameters are copied into locals; pointShapeData is not read again below.
            Shape shape = pointShapeData.shape;
            int textureID = pointShapeData.textureID;
            bool antialiasing = pointShapeData.antialiasing;
            float width = pointShapeData.width;
            float height = pointShapeData.height;
            int color1 = pointShapeData.color1;
            int color2 = pointShapeData.color2;
            int color3 = pointShapeData.color3;
            GradientFillPoint gradientFillPoint = pointShapeData.gradientFillPoint;
            Direction gradientDirection = pointShapeData.gradientDirection;
            float borderWidth = pointShapeData.borderWidth;
            int colorBorder = pointShapeData.colorBorder;
            float angle = pointShapeData.angle;
            int colorBitmapTint = pointShapeData.colorBitmapTint;
            float bodyThickness = pointShapeData.bodyThickness;

            // The texture UV entry is looked up once and handed to every triangulation call. An ID
            // without a matching TextureUV leaves uv null.
            TextureUV uv = m_TextureUVContainer.GetItem(textureID) as TextureUV;
            TextureVector2[] tv2s;
            DrawData11 dd11;

            // Bitmap shapes are built from textured vertices (TV2) with a 20-byte stride. All
            // other shapes use colored vertices (V2CI) with a 12-byte stride.
            if (shape == Shape.Bitmap)
            {
                // A negative texture ID means no bitmap can be shown. The caller's draw data is
                // disposed and the reference is set to null.
                if (textureID < 0) //invalid texture, pointShape can't be created
                {
                    ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref dd);

                    return;
                }
                tv2s = TriangulateTexturedRectList(new PointFloat(x, y), width, height, borderWidth, angle, colorBitmapTint);
                dd11 = dd as DrawData11;
                // The incoming DrawData11 is disposed and dropped, so a fresh one is built below
                // for every bitmap update.
                if (dd11 != null)
                {
                    dd11.Dispose();
                    dd11 = null;
                }
                // Each new DrawData11 takes one reference on the texture through AddRef. Disposing
                // a texture ID elsewhere goes through the same container.
                if (dd11 == null)
                {
                    dd11 = new DrawData11(this);
                    dd11.TextureID = textureID;
                    this.m_TextureUVContainer.AddRef(textureID, 1);
                }
                else if (dd11.TextureID != textureID)
                {
                    m_TextureUVContainer.DisposeItem(dd11.TextureID);
                    dd11.TextureID = textureID;
                    this.m_TextureUVContainer.AddRef(textureID, 1);
                }
                // Bitmap vertices go into TV2 and V2CI is cleared, so the vector source and vertex
                // count agree with the array that was filled.
                dd11.PrimitiveTopology = PrimitiveTopology.TriangleList;
                dd11.TV2 = tv2s;
                dd11.V2CI = null;
                dd11.VertexCount = tv2s.Length;
                dd11.VertexStride = 20;
                dd11.CurrentVectorSource = DrawData11.VectorSource.TV2;
                // Flags the new vertex array so the vertex buffer is rebuilt from TV2 before the
                // next draw.
                dd11.MarkVertexDataDirty();

                dd = dd11;

                return;

            }

            //common variables for drawDataUpdates
            Vector2ColorInt[] outputV2CI = null;
            float newWidth;
            float newHeight;
            // Border geometry is built on the outer size. For example, width 20 with border 3
            // gives an outer width of 26, while the inner fill keeps width 20.
            newWidth = width + 2 * borderWidth;
            newHeight = height + 2 * borderWidth;
            GradientFillPoint gradientCenter = gradientFillPoint;

            // The existing DrawData11, if any, is reused for every non-bitmap shape, and its V2CI
            // array is reused when the new vertex count matches.
            DrawData11 ddOld = dd as DrawData11;
            // Any texture the old draw data held is released, because these shapes use untextured
            // colored vertices.
            if (ddOld != null && ddOld.TextureID >= 0)
            {
                ddOld.DisposeTextures();
            }

            switch (shape)
            {
                case Shape.Circle:
                    {
                        // With a border, the sector ring is triangulated first. Its outer points
                        // are then passed to the fill so the fill's edge meets the ring's inner
                        // edge.
                        if (borderWidth > 0)
                        {
                            SharpDX.Vector2[] outerPoints;
                            PointFloatColored[] lineOuterVectors = TriangulateSector( //Start with border (from already created method).
                            new PointFloat(x, y), //center
                            uv,
                            antialiasing,
                            newWidth,
                            newHeight,
                            borderWidth,
                            angle,
                            out outerPoints,
                            colorBorder
                            );

                            // Three vertices are reserved per outer point for the fill triangles,
                            // which TriangulateCircleList writes into the front of the array. For
                            // 32 outer points the fill takes indices 0 to 95, and the border
                            // starts at 96.
                            int indexEnd = outerPoints.Length * 3; //New amount of vertices before adding shape

                            // The old array is reused only when its length equals fill plus border
                            // vertices exactly, since every element is overwritten below. Any
                            // other length gets a new array.
                            if (ddOld != null && ddOld.V2CI != null && ddOld.V2CI.Length == indexEnd + lineOuterVectors.Length)
                                outputV2CI = ddOld.V2CI;
                            else
                                outputV2CI = new Vector2ColorInt[indexEnd // Mesh content before shape creation
                                + lineOuterVectors.Length];

                            // outputV2CI is passed by ref, so the call writes the fill vertices
                            // into the array sized above.
                            TriangulateCircleList<Vector2ColorInt>(
                            new PointFloat(x, y), //center
                            uv,
                            antialiasing,
                            width,
                            height,
                            borderWidth,
                            angle,
                            outerPoints, //dependency
                            ref outputV2CI,
                            color1,
                            color2,
                            gradientCenter
                            );

                            // The border vertices are appended after the fill. Both are drawn in
                            // the same triangle list, with the fill first.
                            for (int i = 0; i < lineOuterVectors.Length; i++) //Finally adding border too
                            {
                                outputV2CI[indexEnd + i].X = lineOuterVectors[i].X;
                                outputV2CI[indexEnd + i].Y = lineOuterVectors[i].Y;
                                outputV2CI[indexEnd + i].Color = lineOuterVectors[i].Color;
                            }
                        }
                        else
                        {
                            outputV2CI = TriangulateCircleList(
                            new PointFloat(x, y), //center
                            uv,
                            antialiasing,
                            width,
                            height,
                            borderWidth,
                            angle,
                            color1,
                            color2,
                            gradientFillPoint
                            );
                        }
                    }
                    break;
                case Shape.Rectangle:
                    {
                        // Same two-part layout as the circle: the border is built on the outer
                        // size first, and its outer points then shape the inner fill.
                        if (borderWidth > 0)
                        {
                            SharpDX.Vector2[] outerPoints;
                            Vector2ColorInt[] lineOuterVectors = TriangulateRectBorderList(
                            new PointFloat(x, y), //center
                            shape,
                            uv,
                            antialiasing,
                            newWidth,
                            newHeight,
                            borderWidth,
                            angle,
                            out outerPoints,
                            colorBorder
                            );

                            Vector2ColorInt[] insideVectors = TriangulateRectListInner(
                            new PointFloat(x, y), //center
                            shape,
                            uv,
                            antialiasing,
                            width,
                            height,
                            borderWidth,
                            angle,
                            outerPoints,
                            color1,
                            color2,
                            gradientCenter,
                            gradientDirection
                            );
                            // Here the fill count comes from the inner array itself rather than
                            // from the number of outer points.
                            int indexEnd = insideVectors.Length; //New amount of vertices before adding shape

                            if (ddOld != null && ddOld.V2CI != null && ddOld.V2CI.Length == indexEnd + lineOuterVectors.Length)
                                outputV2CI = ddOld.V2CI;
                            else
                                outputV2CI = new Vector2ColorInt[indexEnd // Mesh content before shape creation
                                + lineOuterVectors.Length];

                            // Inner fill vertices are copied field by field into the front of the
                            // output array.
                            for (int i = 0; i < indexEnd; i++)
                            {
                                outputV2CI[i].X = insideVectors[i].X;
                                outputV2CI[i].Y = insideVectors[i].Y;
                                outputV2CI[i].Color = insideVectors[i].Color;
                            }

                            // The border vertices follow the fill, at indices indexEnd onward.
                            for (int i = 0; i < lineOuterVectors.Length; i++) //Finally adding border too
                            {
                                outputV2CI[indexEnd + i].X = lineOuterVectors[i].X;
                                outputV2CI[indexEnd + i].Y = lineOuterVectors[i].Y;
                                outputV2CI[indexEnd + i].Color = lineOuterVectors[i].Color;
                            }
                        }
                        else
                        {
                            outputV2CI = TriangulateRectList(
                            new PointFloat(x, y), //center
                            uv,
                            antialiasing,
                            width,
                            height,
                            borderWidth,
                            angle,
                            color1,
                            color2,
                            gradientFillPoint,
                            gradientDirection
                            );
                        }
                    }
                    break;
                case Shape.Triangle:
                    {
                        // Triangles use the same border-then-inner construction and copy order as
                        // rectangles.
                        if (borderWidth > 0)
                        {
                            SharpDX.Vector2[] outerPoints;
                            Vector2ColorInt[] lineOuterVectors = TriangulateTriangleList(
                            new PointFloat(x, y), //center
                            shape,
                            uv,
                            antialiasing,
                            newWidth,
                            newHeight,
                            borderWidth,
                            angle,
                            out outerPoints,
                            colorBorder
                            );

                            Vector2ColorInt[] insideVectors = TriangulateTriangleListInner(
                            new PointFloat(x, y), //center
                            shape,
                            uv,
                            antialiasing,
                            width,
                            height,
                            borderWidth,
                            angle,
                            outerPoints,
                            color1,
                            color2,
                            gradientCenter,
                            gradientDirection
                            );
                            int indexEnd = insideVectors.Length; //New amount of vertices before adding shape

                            if (ddOld != null && ddOld.V2CI != null && ddOld.V2CI.Length == indexEnd + lineOuterVectors.Length)
                                outputV2CI = ddOld.V2CI;
                            else
                                outputV2CI = new Vector2ColorInt[indexEnd // Mesh content before shape creation
                                + lineOuterVectors.Length];

                            for (int i = 0; i < indexEnd; i++)
                            {
                                outputV2CI[i].X = insideVectors[i].X;
                                outputV2CI[i].Y = insideVectors[i].Y;
                                outputV2CI[i].Color = insideVectors[i].Color;
                            }

                            for (int i = 0; i < lineOuterVectors.Length; i++) //Finally adding border too
                            {
                                outputV2CI[indexEnd + i].X = lineOuterVectors[i].X;
                                outputV2CI[indexEnd + i].Y = lineOuterVectors[i].Y;
                                outputV2CI[indexEnd + i].Color = lineOuterVectors[i].Color;
                            }
                        }
                        else
                        {
                            // Without a border, a single call produces the full vertex list
                            // directly.
                            outputV2CI = TriangulateTriangleList(
                            new PointFloat(x, y), //center
                            shape,
                            uv,
                            antialiasing,
                            width,
                            height,
                            borderWidth,
                            angle,
                            color1,
                            color2,
                            gradientFillPoint,
                            gradientDirection
                            );
                        }
                    }
                    break;
                case Shape.Cross:
                    {
                        // The cross is built as one colored list covering up to three body colors
                        // and a border color. It is then converted vertex by vertex into
                        // Vector2ColorInt.
                        PointFloatColored[] lineVectors = TriangulateCrossList(
                        new PointFloat(x, y), //center
                        width,
                        height,
                        angle,
                        borderWidth,
                        shape,
                        gradientFillPoint,
                        color1,
                        color2,
                        color3,
                        colorBorder,
                        bodyThickness

                        );

                        // An old array is reused only when its vertex count is equal; otherwise a
                        // new one is allocated.
                        int count = lineVectors.Length;
                        if (ddOld != null && ddOld.V2CI != null && ddOld.V2CI.Length == count)
                            outputV2CI = ddOld.V2CI;
                        else
                            outputV2CI = new Vector2ColorInt[count];

                        for (int i = 0; i < count; i++)
                        {
                            outputV2CI[i].X = lineVectors[i].X;
                            outputV2CI[i].Y = lineVectors[i].Y;
                            outputV2CI[i].Color = lineVectors[i].Color;
                        }
                    }
                    break;
                case Shape.CrossAim:
                    {
                        // The cross-aim returns Vector2ColorInt directly, so no conversion step is
                        // needed.
                        outputV2CI = TriangulateCrossAimList(
                        new PointFloat(x, y), //center
                        shape,
                        antialiasing,
                        width,
                        height,
                        borderWidth,
                        colorBorder,
                        angle,
                        color1,
                        color2,
                        gradientFillPoint
                        );
                    }
                    break;
                // Both flag variants share one builder, which receives the shape value.
                case Shape.Flag:
                case Shape.FlagLightning:
                    {
                        PointFloatColored[] lineVectors = TriangulateFlagList(
                        new PointFloat(x, y), //center
                        shape,
                        width,
                        height,
                        borderWidth,
                        angle,
                        color1,
                        color2,
                        color3,
                        colorBorder,
                        bodyThickness
                        );

                        if (ddOld != null && ddOld.V2CI != null && ddOld.V2CI.Length == lineVectors.Length)
                            outputV2CI = ddOld.V2CI;
                        else
                            outputV2CI = new Vector2ColorInt[lineVectors.Length];

                        for (int i = 0; i < lineVectors.Length; i++)
                        {
                            outputV2CI[i].X = lineVectors[i].X;
                            outputV2CI[i].Y = lineVectors[i].Y;
                            outputV2CI[i].Color = lineVectors[i].Color;
                        }
                    }
                    break;
                // The hollow cursor shapes produce their own vertex lists from color1 only, and
                // they are drawn as line lists further down.
                case Shape.HollowBasicActive:
                    outputV2CI = this.CreateBasicActiveCursor(new PointFloat(x, y),
                        shape, width, height, angle, color1);
                    break;
                case Shape.HollowBasic:
                    outputV2CI = this.CreateBasicCursor(new PointFloat(x, y),
                        shape, width, height, angle, color1);
                    break;
                case Shape.HollowTailedActive:
                    outputV2CI = this.CreateTailedActiveCursor(new PointFloat(x, y),
                        shape, width, height, angle, color1);
                    break;
                case Shape.HollowTailed:
                    outputV2CI = this.CreateTailedCursor(new PointFloat(x, y),
                        shape, width, height, angle, color1);
                    break;
                case Shape.HollowHarmonic:
                    outputV2CI = this.CreateHarmonicCursor(new PointFloat(x, y),
                        shape, width, height, angle, color1);
                    break;
                case Shape.HollowActiveSideband:
                    outputV2CI = this.CreateActiveSidebandCursor(new PointFloat(x, y),
                        shape, width, height, angle, color1);
                    break;
                case Shape.HollowSideband:
                    outputV2CI = this.CreateSidebandCursor(new PointFloat(x, y),
                        shape, width, height, angle, color1);
                    break;
            }

            // When no vertices were produced, for example for a shape without a case here, the
            // caller's draw data is left as it was. Its textures, however, may already have been
            // released above.
            if (outputV2CI != null && outputV2CI.Length != 0)
            {
                // A new DrawData11 is created only when the caller did not pass one that can be
                // reused.
                if (ddOld == null)
                {
                    ddOld = new DrawData11(this);
                }
                // Hollow cursor vertices pair up into separate line segments. Every other shape is
                // drawn as a triangle list.
                switch (shape)
                {
                    case Shape.HollowBasicActive:
                    case Shape.HollowBasic:
                    case Shape.HollowTailedActive:
                    case Shape.HollowTailed:
                    case Shape.HollowHarmonic:
                    case Shape.HollowActiveSideband:
                    case Shape.HollowSideband:
                        ddOld.PrimitiveTopology = PrimitiveTopology.LineList;
                        break;
                    default:
                        ddOld.PrimitiveTopology = PrimitiveTopology.TriangleList;
                        break;
                }
                // TV2 is cleared so the colored vertices are the only source. The 12-byte stride
                // matches two floats plus a color int.
                ddOld.TV2 = null;
                ddOld.V2CI = outputV2CI;
                ddOld.VertexCount = outputV2CI.Length;
                ddOld.VertexStride = 12;
                ddOld.CurrentVectorSource = DrawData11.VectorSource.V2CI;
                ddOld.MarkVertexDataDirty();
                // The call takes ddOld by ref and may replace it, so dd is assigned only
                // afterwards.
                this.UpdateInputLayoutAndVectorSource(ref ddOld);
                dd = ddOld;
            }
        }

        public override void DrawPolyLine(PointFloat[] polyLinePoints, float width, LinePattern linePattern,
            int patternScale, LineAntialias aa, int color, LineJointMitering jointMitering)
        {
            // Each input point becomes one vertex with the same color. The width, pattern,
            // antialias and mitering parameters do not enter the vertices built here.
            Vector2ColorInt[] lineVectors = new Vector2ColorInt[polyLinePoints.Length];
            {
                int count = polyLinePoints.Length;
                for (int i = 0; i < count; i++)
                {
                    lineVectors[i].X = polyLinePoints[i].X;
                    lineVectors[i].Y = polyLinePoints[i].Y;
                    lineVectors[i].Color = color;
                }
            }


            // A temporary DrawData11 is built on every call and disposed once the draw is done, so
            // nothing is cached between polylines.
            DrawData11 dd11 = new DrawData11(this);
            dd11.V2CI = lineVectors;
            dd11.VertexCount = lineVectors.Length;
            dd11.VertexStride = 12;
            dd11.CurrentVectorSource = DrawData11.VectorSource.V2CI;
            // A line strip joins consecutive points. N points give N - 1 segments.
            dd11.PrimitiveTopology = PrimitiveTopology.LineStrip;
            this.UpdateVertexBuffer(ref dd11, false);

            this.DrawWithDrawData(dd11);
            ElvaRo.RenderingEngine.DrawData.Dispose(dd11);
        }

        /// <summary>
        /// Draws a filled rectangle in one color with a four-vertex indexed triangle strip. The
        /// draw uses the pass-through 2D shaders and its own cached vertex and index buffers.
        /// </summary>
        public override void DrawRect(RectangleRD rectangle, ColorRD color)
        {
            // Before a device exists, the call does nothing.
            if (m_device == null)
            {
                return;
            }
            RectangleRD rectRD = new RectangleRD(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            int colorArgb = color.ToArgb();
            // The vertex order is top-left, top-right, bottom-left, bottom-right. As a triangle
            // strip this yields triangles (0,1,2) and (1,2,3), which together cover the rectangle.
            Vector2ColorInt[] vectors = new Vector2ColorInt[4];
            vectors[0] = new Vector2ColorInt(rectRD.X, rectRD.Y, colorArgb);
            vectors[1] = new Vector2ColorInt(rectRD.Right, rectRD.Y, colorArgb);
            vectors[2] = new Vector2ColorInt(rectRD.X, rectRD.Bottom, colorArgb);
            vectors[3] = new Vector2ColorInt(rectRD.Right, rectRD.Bottom, colorArgb);

            int nVertex = vectors.Length;
            int stride = 12; // VSPosColor
            int vertexSize = nVertex * stride;

            // The context lock also guards the shared DrawRect buffers and the "last state" cache
            // fields.
            lock (m_context)
            {
                // The vertex buffer is created once with room for 4 * 12 = 48 bytes. Later calls
                // overwrite it in place with UpdateSubresource, which works because Buffer.Create
                // uses default usage.
                if (m_bufferVertex_DrawRect == null || m_bufferVertex_DrawRect.IsDisposed)
                {
                    m_bufferVertex_DrawRect = SharpDX.Direct3D11.Buffer.Create<Vector2ColorInt>(m_device, BindFlags.VertexBuffer, vectors,
                        vertexSize
                        );
                }
                else
                {
                    m_context.UpdateSubresource(vectors, m_bufferVertex_DrawRect);
                }

                // Indices 0 to 3 never change, so the 16-byte index buffer is created once and
                // kept.
                int nIndex = 4;
                if (m_bufferIndex_DrawRect == null || m_bufferIndex_DrawRect.IsDisposed)
                {
                    uint[] indices = new uint[] { 0, 1, 2, 3 };
                    m_bufferIndex_DrawRect = SharpDX.Direct3D11.Buffer.Create<uint>(m_device, BindFlags.IndexBuffer, indices, nIndex * 4);
                }

                // The input layout and topology are set only when they differ from the cached
                // values. Other draw paths must keep these cache fields in step with the context.
                if (m_lastInputLayout != m_inputLayoutVSPosColor)
                {
                    m_lastInputLayout = m_inputLayoutVSPosColor;
                    m_context.InputAssembler.InputLayout = m_lastInputLayout;
                }
                if (m_lastPrimitiveTopology != PrimitiveTopology.TriangleStrip)
                {
                    m_context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                    m_lastPrimitiveTopology = PrimitiveTopology.TriangleStrip;
                }

                m_context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(m_bufferVertex_DrawRect, stride, 0));
                m_context.InputAssembler.SetIndexBuffer(m_bufferIndex_DrawRect, Format.R32_UInt, 0);

                // Per-object constants are uploaded before the draw, so the shaders read values
                // for this rectangle.
                UpdateConstantBufferPerObject(1, new PointFloat(0, 0), false, 4, 1, true);
                if (m_lastVertexShader != m_vertexShaderPassThrough2D)
                {
                    m_context.VertexShader.Set(m_vertexShaderPassThrough2D);
                    m_lastVertexShader = m_vertexShaderPassThrough2D;
                }
                if (m_lastPixelShader != m_pixelShaderPassThrough2D)
                {
                    m_context.PixelShader.Set(m_pixelShaderPassThrough2D);
                    m_lastPixelShader = m_pixelShaderPassThrough2D;
                }

                // Any bound geometry shader is removed, so the pass-through vertex shader feeds
                // the rasterizer directly.
                if (m_lastGS != null)
                {
                    m_context.GeometryShader.Set(null);
                    m_lastGS = null;
                }

                // Pending render-state changes are applied here, right before the draw.
                if (this.m_bRasterizerStateChanged)
                {
                    UpdateRasterizeState();
                }

                // Four indices form two triangles.
                m_context.DrawIndexed(nIndex, 0, 0);
                // The index buffer is unbound after the draw, so no index buffer stays bound for
                // the draws that follow.
                m_context.InputAssembler.SetIndexBuffer(null, Format.R32_UInt, 0);
            }
        }
        #endregion Methods
    }
}
