/*
 * Holds the Direct3D 11 drawing paths of a partial rendering engine: drawing one draw-data object
 * into the stencil buffer, choosing geometry shaders for wide lines, keeping the per-render,
 * per-object and rounded-line constant buffers up to date, and drawing linked engine meshes in
 * fill and wireframe passes. Many fields named m_last* cache what is already bound on the device
 * context, so each step compares against them and sets a shader, layout or topology only when it
 * differs. Constant buffers are created lazily when null or disposed. DrawDataAsStencil changes
 * bound targets, stencil state, cull mode and shaders, then restores or switches them after its
 * draw.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using System.Diagnostics;
using System.Windows.Controls;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using ElvaRo.RenderingEngine;
using RenderTargetView11 = SharpDX.Direct3D11.RenderTargetView;
using ElvaRo.Charting;
using System.Runtime.InteropServices;

using Device11 = SharpDX.Direct3D11.Device;
using Buffer = SharpDX.Direct3D11.Buffer;
using FillMode = SharpDX.Direct3D11.FillMode;
using SamplerState = ElvaRo.RenderingDefinitions.SamplerState;

using UIElement = System.Windows.UIElement;
using System.Windows.Interop;
using RenderTarget = System.Windows.Controls.Image;


namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Debug RenderingEngine
    /// </summary>
    internal partial class RenderingEngine11 : RenderingEngineBase, ElvaRo.RenderingDefinitions.IDebugRE
    {
        /// <summary>
        /// Draws given data into a stencil as an object. Only parameters from DrawData structure are considered. 
        /// </summary>
        public override void DrawDataAsStencil(DrawData drawData)
        {
            // A null argument or one that is not a DrawData11 is ignored without drawing.
            if (drawData == null) return;
            DrawData11 dd = drawData as DrawData11;
            if (dd == null) return;

            // The stencil texture must match the back buffer's size, so it is rebuilt when missing
            // or when either dimension differs.
            if (m_stencilTexture == null || m_backBuffer.Description.Width != m_stencilTexture.Description.Width 
                || m_backBuffer.Description.Height != m_stencilTexture.Description.Height)
                CreateDepthStencilView();

            // Starts from a default description when no stencil state exists yet, otherwise copies
            // the current one; either way depth writes are forced to All before the DrawToStencil
            // state is built from it.
            DepthStencilStateDescription dsd = new DepthStencilStateDescription();
            if (m_stencilState != null)
                dsd = m_stencilState.Description;
            if (dsd.DepthWriteMask != DepthWriteMask.All)
            {
                dsd.DepthWriteMask = DepthWriteMask.All;
            }
            // The previous state object is disposed before its replacement is stored in the same
            // field.
            DisposeItem<DepthStencilState>(ref m_stencilState);
            m_stencilState = CreateStencilState(StencilUsage.DrawToStencil, dsd);
            
            // dd is passed by ref so the update can fill in the input layout and vector source
            // when the layout is missing or was disposed.
            if (dd.InputLayout == null || dd.InputLayout.IsDisposed)
                UpdateInputLayoutAndVectorSource(ref dd);

            if (m_bRasterizerStateChanged)
            {
                UpdateRasterizeState();
            }

            // Topology and layout are pushed to the input assembler only when they differ from the
            // cached last values.
            if (m_lastPrimitiveTopology != dd.PrimitiveTopology)
            {
                m_context.InputAssembler.PrimitiveTopology = dd.PrimitiveTopology;
                m_lastPrimitiveTopology = dd.PrimitiveTopology;
            }

            if (m_lastInputLayout != dd.InputLayout)
            {
                m_context.InputAssembler.InputLayout = dd.InputLayout;
                m_lastInputLayout = dd.InputLayout;
            }

            PixelShader psSav = null;
            int sid;

            //get pfLineOffset for the draw data
            PointFloat pfLineOffset = new PointFloat();
            // Only line lists and line strips get the engine's line offset; every other topology
            // keeps a zero offset.
            if(dd.PrimitiveTopology == PrimitiveTopology.LineList || dd.PrimitiveTopology == PrimitiveTopology.LineStrip)
                pfLineOffset = m_pfLineOffset;

            float alpha = 1.0f;
            // A non-negative TextureID selects the texture vertex shader and takes alpha from the
            // texture's TextureUV entry; otherwise the pass-through shader is used and alpha stays
            // 1. Both branches throw if the needed vertex shader was never created.
            if (0 <= dd.TextureID)
            {
                if (m_vertexShaderTexture2D == null)
                    throw new Exception("Rendering stencil without vertex shader. Invalid situation!");
                if (m_lastVertexShader != m_vertexShaderTexture2D)
                {
                    m_context.VertexShader.Set(m_vertexShaderTexture2D);
                    m_lastVertexShader = m_vertexShaderTexture2D;
                }

                sid = dd.TextureID;
                TextureUV tuv = m_TextureUVContainer.GetItem(sid) as TextureUV;
                alpha = tuv.m_alpha;

                // The current pixel shader is saved so it can be bound again after the stencil
                // draw.
                psSav = m_lastPixelShader;
            }
            else
            {
                if (m_vertexShaderPassThrough2D == null)
                    throw new Exception("Rendering stencil without vertex shader. Invalid situation!");
                if (m_lastVertexShader != m_vertexShaderPassThrough2D)
                {
                    m_context.VertexShader.Set(m_vertexShaderPassThrough2D);
                    m_lastVertexShader = m_vertexShaderPassThrough2D;
                }

                psSav = m_lastPixelShader;
            }
            // With no pixel shader bound and, below, only the depth-stencil view as target, the
            // draw writes depth and stencil data only.
            m_context.PixelShader.Set(null);
            m_lastPixelShader = null;

            // With zero vertices the method returns here, before the stencil state, render targets
            // and pixel shader are switched back below.
            UpdateVertexBuffer(ref dd, true);
            if (dd.VertexCount == 0)
                return;
            // A zero stride or no vector source after the update is treated as a broken DrawData11
            // and throws.
            if (dd.VertexStride == 0 || dd.CurrentVectorSource == DrawData11.VectorSource.None)
                throw new Exception("DrawData11 not initialized correctly.");
            DeliverVertexBuffer(dd, true);

            // The cull mode is saved and the rasterizer state rebuilt with culling off, so
            // triangles of either winding reach the stencil; the saved mode is put back after the
            // draw.
            CullMode initialCullMode = m_rsDesc.CullMode;
            if (m_rsDesc.CullMode != CullMode.None)
            {//cull mode for stencil rendering MUST be set to none!
                m_rsDesc.CullMode = CullMode.None;
                DisposeItem<RasterizerState>(ref m_rasterizerState);
                m_rasterizerState = new RasterizerState(m_device, m_rsDesc);
                m_context.Rasterizer.State = m_rasterizerState;
            }

            // Binds the stencil view alone as target and uses stencil reference value 1.
            m_context.OutputMerger.SetRenderTargets(m_stencilView);
            m_context.OutputMerger.SetDepthStencilState(m_stencilState, 1);

            //expand single line segments into 2D geometry allowing arbitrary line width
            bool setGS=false;
            // Geometry-shader line expansion is used only for LineListWithAdjacency, width above 1
            // and a non-empty V2CI. If the joint mode is neither Mitered nor Rounded, setGS stays
            // false and the per-object update forces the width back to 1.
            if (dd.PrimitiveTopology == PrimitiveTopology.LineListWithAdjacency && 1 < dd.LineWidth && dd.V2CI!=null && 0 < dd.V2CI.Length)
            {
                bool setGSLineSet = false;
                this.SetupGSForDrawData(dd, ref setGS, ref setGSLineSet);
                UpdateConstantBufferPerObject(alpha, pfLineOffset, setGS, dd.VertexCount, dd.LineWidth, true, 0);
            }
            else
            {
                // Otherwise any geometry shader left bound by an earlier draw is removed so it
                // cannot alter this geometry.
                if (m_lastGS != null)
                {
                    m_context.GeometryShader.Set(null);
                    m_lastGS = null;
                }
                UpdateConstantBufferPerObject(alpha, pfLineOffset, false, dd.VertexCount, 1.0f, true, 0);
            }

            // Index buffers are read as 32-bit unsigned indices and drawn with IndexCount; without
            // one, VertexCount vertices are drawn directly.
            if (dd.IndexBuffer != null)
            {
                m_context.InputAssembler.SetIndexBuffer(dd.IndexBuffer, SharpDX.DXGI.Format.R32_UInt, 0);
                m_context.DrawIndexed(dd.IndexCount, 0, 0);
            }
            else
                m_context.Draw(dd.VertexCount, 0);

            // The same description is used to build the UseStencil state, and the render view is
            // bound again next to the stencil view, so later draws go to the render view with the
            // UseStencil state and reference 1.
            dsd = m_stencilState.Description;
            DisposeItem<DepthStencilState>(ref m_stencilState);
            m_stencilState = CreateStencilState(StencilUsage.UseStencil, dsd);
            m_context.OutputMerger.SetDepthStencilState(m_stencilState, 1);
            m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);
            // Rebuilds the rasterizer state only when culling was changed above.
            if (m_rsDesc.CullMode != initialCullMode)
            {
                m_rsDesc.CullMode = initialCullMode;
                DisposeItem<RasterizerState>(ref m_rasterizerState);
                m_rasterizerState = new RasterizerState(m_device, m_rsDesc);
                m_context.Rasterizer.State = m_rasterizerState;
            }

            m_context.PixelShader.Set(psSav);
            m_lastPixelShader = psSav;
            // The geometry shader is unbound only when this draw bound one.
            if (setGS)
            {
                if (m_lastGS != null)
                {
                    m_context.GeometryShader.Set(null);
                    m_lastGS = null;
                }
            }
        }

        /// <summary>
        /// Chooses a geometry shader and the matching line vertex shader from the joint mode.
        /// Mitered uses the plain line-list shader; Rounded also refreshes the rounded-line
        /// constant buffer and picks the begin-rounded shader when m_bForceLineBeginJoint is set.
        /// For any other mode both flags stay false and no shader changes.
        /// </summary>
        void SetupGSForDrawData(DrawData11 dd, ref bool setGS, ref bool setGSLineSet)
        {
            if (dd.LineJointMitering == LineJointMitering.Mitered)
            {
                setGS = true;
                setGSLineSet = true;
                if (m_lastGS != m_geometryShaderLineList)
                {
                    m_context.GeometryShader.Set(m_geometryShaderLineList);
                    m_lastGS = m_geometryShaderLineList;
                }
                if (m_lastVertexShader != m_vertexShaderGSLine)
                {
                    m_context.VertexShader.Set(m_vertexShaderGSLine);
                    m_lastVertexShader = m_vertexShaderGSLine;
                }
            }
            else if (dd.LineJointMitering == LineJointMitering.Rounded)
            {
                setGS = true;
                setGSLineSet = true;

                if (0 < dd.LineWidth)
                {
                    // A new width rebuilds the circle table, and the rebuild binds slot 12 itself
                    // when a rounded or particle geometry shader exists; an unchanged width only
                    // rebinds the existing buffer to slot 12.
                    if (m_fLastRoundedLineLineWidth != dd.LineWidth)
                        UpdateConstantBufferRoundedLine(dd.LineWidth);
                    else
                        m_context.GeometryShader.SetConstantBuffer(12, m_constantBufferRoundedLine);
                }

                if (m_bForceLineBeginJoint)
                {
                    if (m_lastGS != m_geometryShaderLineListBeginRounded)
                    {
                        m_context.GeometryShader.Set(m_geometryShaderLineListBeginRounded);
                        m_lastGS = m_geometryShaderLineListBeginRounded;
                    }
                }
                else
                {
                    if (m_lastGS != m_geometryShaderLineListRounded)
                    {
                        m_context.GeometryShader.Set(m_geometryShaderLineListRounded);
                        m_lastGS = m_geometryShaderLineListRounded;
                    }
                }

                if (m_lastVertexShader != m_vertexShaderGSLine)
                {
                    m_context.VertexShader.Set(m_vertexShaderGSLine);
                    m_lastVertexShader = m_vertexShaderGSLine;
                }
            }
        }

        /// <summary>
        /// Sets per renderer parameters for shader pipeline.
        /// </summary>
        void UpdateConstantBufferPerRender()
        {
            // Creates the buffer on first use or after it was disposed.
            if (m_constantBufferPerRender == null || m_constantBufferPerRender.IsDisposed)
                CreateConstantBuffer();

            ConstantBufferPerRender cbpr = new ConstantBufferPerRender();
            cbpr.ViewProjection = m_viewAndProjectionMatrix;
            cbpr.EyePosition = m_eyePosition;
            // SharpDX matrices act on row vectors, so world times view-projection applies the
            // world transform first.
            cbpr.WVPMatrix = m_worldMatrix * m_viewAndProjectionMatrix;
            // Size holds reciprocal back buffer dimensions, e.g. 800 by 600 gives (0.00125, about
            // 0.001667).
            cbpr.Size = new Vector2(1.0f / m_iBackBufferW, 1.0f / m_iBackBufferH);

            m_context.UpdateSubresource(ref cbpr, m_constantBufferPerRender);

            // Slot 0 is shared by the vertex and pixel shaders; the geometry stage gets it only
            // when a particle or value geometry shader exists.
            m_context.VertexShader.SetConstantBuffer(0, m_constantBufferPerRender);
            m_context.PixelShader.SetConstantBuffer(0, m_constantBufferPerRender);
            if (null != m_geometryShaderParticle || null != m_geometryShaderValue)
                m_context.GeometryShader.SetConstantBuffer(0, m_constantBufferPerRender);
        }

        public override bool ZoomRectEnabled
        {
            set
            {
                m_ZoomRectEnabled = value;
            }
        }

        /// <summary>
        /// Width is forced to 1 unless the geometry shader is used, and half the width is stored,
        /// so width 3 becomes 1.5. The buffer is uploaded and bound to slot 1 only when some field
        /// differs from the last upload, so unchanged data relies on the earlier binding.
        /// </summary>
        void UpdateConstantBufferPerObject(float Alpha, PointFloat Offset, bool updateGS, int vertexCount, float lineWidth = 1.0f, bool specEnabled = true, int linePatternScale = 0)
        {
            if (m_constantBufferPerObject == null || m_constantBufferPerObject.IsDisposed) CreateConstantBufferPerObject();
            if (!updateGS)
                lineWidth = 1.0f;

            if (m_lastConstantBufferPerObjectData.alpha != Alpha
						|| m_lastConstantBufferPerObjectData.LineWidth != lineWidth / 2.0f
						|| m_lastConstantBufferPerObjectData.offsetX != Offset.X
						|| m_lastConstantBufferPerObjectData.offsetY != Offset.Y
						|| m_lastConstantBufferPerObjectData.SpecularEnabled != (specEnabled ? 1 : 0)
						|| m_lastConstantBufferPerObjectData.VertexCount != vertexCount
                        || m_lastConstantBufferPerObjectData.LinePatternScale != linePatternScale)
            {
                m_lastConstantBufferPerObjectData.alpha = Alpha;
                m_lastConstantBufferPerObjectData.LineWidth = lineWidth / 2.0f;
                m_lastConstantBufferPerObjectData.offsetX = Offset.X;
                m_lastConstantBufferPerObjectData.offsetY = Offset.Y;
                m_lastConstantBufferPerObjectData.SpecularEnabled = specEnabled ? 1 : 0;
                m_lastConstantBufferPerObjectData.VertexCount = vertexCount;
                m_lastConstantBufferPerObjectData.LinePatternScale = linePatternScale;

                m_context.UpdateSubresource(ref m_lastConstantBufferPerObjectData, m_constantBufferPerObject);
                m_context.PixelShader.SetConstantBuffer(1, m_constantBufferPerObject);
                m_context.VertexShader.SetConstantBuffer(1, m_constantBufferPerObject);
                if (updateGS)
                    m_context.GeometryShader.SetConstantBuffer(1, m_constantBufferPerObject);
            }
        }

        bool UpdateConstantBufferRoundedLine(float lineWidth, bool useConstantWidth=false)
        {
            // Returns false without work when the width matches the last build and the buffer
            // exists; true means the table was rebuilt and uploaded.
            if (m_fLastRoundedLineLineWidth == lineWidth && null!=m_constantBufferRoundedLine)
                return false;

            m_fLastRoundedLineLineWidth = lineWidth;

            float radius = lineWidth / 2;
            // Sector count grows with the square root of twice the width: width 8 gives sqrt(16) =
            // 4, so 4 + 8 = 12 sectors; width 200 gives 4 + 40 = 44, capped to 32.
            int circleSectorsCount = 4 + 2 * (int)Math.Sqrt(lineWidth + lineWidth);
            if (circleSectorsCount > 32)
                circleSectorsCount = 32;

            // Constant-width mode fixes the radius at 1, but the sector count is still taken from
            // the width.
            if (useConstantWidth)
                radius = 1;

            SharpDX.Vector2 vStart = new SharpDX.Vector2(1,0);
            Matrix mScale = Matrix.Scaling(radius, radius, 0);
            Matrix mRot = Matrix.Identity;
            Vector2[] vectors = new Vector2[circleSectorsCount];
            // Each entry is (1,0) rotated by i times 2π/n and scaled by the radius; the rotation
            // for the next entry is built at the end of each pass, so entry 0 is unrotated.
            for (int i = 0; i < circleSectorsCount; i++)
            {
                vectors[i] = vStart;
                vectors[i] = Vector2.TransformCoordinate(vectors[i], mRot * mScale);
                mRot = Matrix.RotationZ((i + 1) * 2 * (float)Math.PI / circleSectorsCount);
            }

            RoundedLine_buffer rlb = new RoundedLine_buffer();
            rlb.CircleSectorsVectors = vectors;
            rlb.CircleSectorsCount = circleSectorsCount;
            rlb.v3dummy = new Vector3(1, 2, 3);
            // Size is 8 bytes per vector plus a 4-byte int and a 12-byte Vector3, adjusted before
            // creation since Direct3D 11 constant buffers need a multiple of 16 bytes; 12 sectors
            // give 96 + 16 = 112.
            int cbSize = Utilities.SizeOf<Vector2>() * circleSectorsCount + Utilities.SizeOf<int>() + Utilities.SizeOf<Vector3>();
            IncSizeToMod16(ref cbSize);
            // The dynamic, CPU-writable buffer is recreated only when the required size changes.
            if (m_constantBufferRoundedLine==null || m_constantBufferRoundedLine.Description.SizeInBytes != cbSize)
            {
                DisposeItem<Buffer>(ref m_constantBufferRoundedLine);
                m_constantBufferRoundedLine = new Buffer(m_device, cbSize, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, cbSize);
            }

            DataStream ds;
            // Map, write and unmap run under a lock on the context. The int and Vector3 are
            // written first and fill the first 16 bytes, so the vectors start at byte 16.
            lock (m_context)
            {
                m_context.MapSubresource(m_constantBufferRoundedLine, 0, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out ds);

                ds.Write(rlb.CircleSectorsCount);
                ds.Write(rlb.v3dummy);
                ds.WriteRange(rlb.CircleSectorsVectors);

                m_context.UnmapSubresource(m_constantBufferRoundedLine, 0);
                if (null != m_geometryShaderParticle || null != m_geometryShaderLineListRounded || null != m_geometryShaderLineListBeginRounded)
                    m_context.GeometryShader.SetConstantBuffer(12, m_constantBufferRoundedLine);
            }
            // The stream returned by the map is disposed once the buffer is unmapped.
            ds.Dispose();

            return true;
        }

        void CreateConstantBuffer()
        {
            // Default usage with no CPU access means contents are written through
            // UpdateSubresource, as UpdateConstantBufferPerRender does.
            int cbSize = Utilities.SizeOf<ConstantBufferPerRender>();
            IncSizeToMod16(ref cbSize);
            DisposeItem<Buffer>(ref m_constantBufferPerRender);
            m_constantBufferPerRender = new Buffer(m_device, cbSize, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, cbSize);            
        }

        void CreateConstantBufferPerObject()
        {
            // Sized with Marshal.SizeOf of the structure that UpdateConstantBufferPerObject
            // uploads through UpdateSubresource.
            int cbSize = Marshal.SizeOf(typeof(ConstPerObjectData));
            IncSizeToMod16(ref cbSize);
            DisposeItem<Buffer>(ref m_constantBufferPerObject);
            m_constantBufferPerObject = new Buffer(m_device, cbSize, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, cbSize);
        }

        public override void DrawMesh(object mesh)
        {
            // An EngineMesh is drawn as both fill and wireframe from the same list, without
            // culling, with Gouraud shading and an empty highlight; any other object goes straight
            // to DrawWithDrawData.
            if (mesh is EngineMesh)
                DrawEngineMesh((mesh as EngineMesh), (mesh as EngineMesh) ,true, true, Cull.None, ElvaRo.RenderingDefinitions.ShadeMode.Gouraud, ColorRD.Empty);
            else
                DrawWithDrawData(mesh);
        }

        public override void DrawEngineMesh(EngineMesh meshFill, EngineMesh meshWireframe, bool drawFill, bool drawWireframe, Cull cull, ShadeMode shadeMode, ColorRD HighLightColor)
        {
            bool transparent = false;
            // OIT blending is active whenever the OIT factor is non-zero, and then each mesh draw
            // is wrapped between PrepareRenderWithBlendOIT and RestoreFromBlendOITRendering.
            bool useOIT = !(0 == m_bufferPerObject3D.OITFactor);

            //Fill
            if (drawFill)
            {
                // Specular lighting is on for every shade mode except Flat.
                SetRenderState(RenderState.SpecularEnable, shadeMode != ShadeMode.Flat);
                SetRenderState(RenderState.CullMode, cull);
                SetRenderState(RenderState.ZEnable, true);

                SetSamplerState(0, SamplerState.AddressU, TextureAddress.Wrap);
                SetSamplerState(0, SamplerState.AddressV, TextureAddress.Wrap);
                // The rasterizer state is rebuilt only when m_bRasterizerStateChanged is set,
                // after the render states above were applied.
                if (m_bRasterizerStateChanged)
                    UpdateRasterizeState();


                List<EngineMesh> transparentMeshes = new List<EngineMesh>();

                // Meshes form a singly linked list through Next, walked until null.
                for (EngineMesh m = meshFill; m != null; m = m.Next)
                {
                    DrawData11 dd = m.DrawData as DrawData11;
                    // A texture is created on first use and its ID kept in the draw data, so later
                    // calls skip creation while TextureID stays non-negative.
                    if (m.Material.texture != null && dd.TextureID < 0) //texture initialization
                        dd.TextureID = CreateTexture(m.Material.texture, 255);

                    // Meshes with transparent colors are held back and drawn after every opaque
                    // mesh in the list.
                    if (m.HasTransparentColors)// Render later.
                    {
                        transparent = true;
                        transparentMeshes.Add(m);
                    }
                    else
                    {
                        // The highlight color is written into the mesh's own material as emissive
                        // color, so it stays there until the next draw overwrites it.
                        m.Material.material.m_emissiveColor = HighLightColor;
                        SetMaterial(m.Material.material);
                        if (useOIT)
                            PrepareRenderWithBlendOIT(m_rectOIT, true);
                        DrawWithDrawData(m.DrawData);
                        if (useOIT)
                            RestoreFromBlendOITRendering();
                    }
                }

                foreach (EngineMesh m in transparentMeshes)
                {
                    m.Material.material.m_emissiveColor = HighLightColor;
                    SetMaterial(m.Material.material);

                    DrawData11 dd = m.DrawData as DrawData11;
                    SetTexture(0, dd.TextureID);

                    if (useOIT)
                        PrepareRenderWithBlendOIT(m_rectOIT, true);
                    DrawWithDrawData(m.DrawData);
                    if (useOIT)
                        RestoreFromBlendOITRendering();
                }

                // After the fill pass culling, texture slot 0, specular lighting and depth testing
                // are all switched off.
                SetRenderState(RenderState.CullMode, Cull.None);
                SetTexture(0, -1);
                SetRenderState(RenderState.SpecularEnable, false);
                SetRenderState(RenderState.ZEnable, false);
                if (m_bRasterizerStateChanged)
                    UpdateRasterizeState();
            };

            if (drawWireframe)
            {
                SetRenderState(RenderState.SpecularEnable, false);
                SetRenderState(RenderState.ZEnable, true);
                SetRenderState(RenderState.FillMode, FillMode.Wireframe);
                // Without a fill pass, or when any mesh was transparent, culling is off; depth
                // testing stays on unless transparency was found.
                if (!drawFill || transparent)
                {
                    SetRenderState(RenderState.CullMode, Cull.None);
                    SetRenderState(RenderState.ZEnable, !transparent);
                }
                else
                {
                    SetRenderState(RenderState.CullMode, cull);
                }
                if (m_bRasterizerStateChanged)
                    UpdateRasterizeState();

                EngineMesh m = meshWireframe;
                for (; m != null; m = m.Next)
                {
                    DrawData11 dd = m.DrawData as DrawData11;
                    m.Material.material.m_emissiveColor = HighLightColor;
                    SetMaterial(m.Material.material);

                    SetTexture(0, dd.TextureID);
                    if(useOIT)
                        PrepareRenderWithBlendOIT(m_rectOIT, true);
                    DrawWithDrawData(m.DrawData);
                    if (useOIT)
                        RestoreFromBlendOITRendering();
                }
                // Fill mode returns to solid and depth testing and specular lighting are turned
                // off once the wireframe pass ends.
                SetRenderState(RenderState.FillMode, FillMode.Solid);
                SetRenderState(RenderState.ZEnable, false);
                SetRenderState(RenderState.SpecularEnable, false);
                if (m_bRasterizerStateChanged)
                    UpdateRasterizeState();
            };
        }
    }
}
