/*
 * Sets up the Direct3D 11 frame and handles capture, vertex recoloring, stencil masking,
 * vertex-buffer binding and merging of several DrawData11 objects into one. Render targets are
 * tracked as integer ids in m_TextureUVContainer. A target gets an extra reference when it must
 * outlive a switch, and is disposed when a capture of the current target is finished with it.
 * Binding code compares against cached m_last* fields (vertex shader, pixel and geometry shader,
 * topology, input layout) and only calls the device on a change, so those fields must stay in step
 * with what is actually bound on m_context. Geometry edits mark vertex or index data dirty, so the
 * next upload refreshes the GPU buffers.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Debug = System.Diagnostics.Debug;
using Matrix = SharpDX.Matrix;
using Resource = SharpDX.Direct3D11.Resource;
using Vector2 = SharpDX.Vector2;
using Vector3 = SharpDX.Vector3;
namespace ElvaRo.RenderingEngine11
{
    partial class RenderingEngine11 : ElvaRo.RenderingEngine.RenderingEngineBase, IDebugRE
    {
        /// <summary>
        /// Picks the surface the coming frame draws into, in priority order: the aux texture when
        /// m_bUseAuxSurface is set, otherwise a fresh save texture when m_bUseSaveSurface is set,
        /// otherwise the back buffer. The back-buffer branch also restores any target that was
        /// replaced by an earlier save pass.
        /// </summary>
        public override void BeginRenderWPF(int width, int height)
        {
            m_iBackBufferW = width;
            m_iBackBufferH = height;

            if (m_bUseAuxSurface)
            {
                // The aux texture is thrown away and rebuilt on every call, even when the size has
                // not changed, so its contents never carry over from one frame to the next.
                DisposeItem<Texture2D>(ref m_auxBuffer);
                m_auxBuffer = CreateTextureAsRenderTarget(width, height);
                Texture2D tex = m_auxBuffer;
                tex.DebugName += "|Auxbuffer@BeginRenderWPF()@RenderEngine11.cs";
                m_auxBuffer.Tag = tex.DebugName;
                // The current render target id gets an extra reference before it is replaced, so
                // its texture stays alive while the aux buffer is bound.
                m_TextureUVContainer.AddRef(m_iRenderTarget, 1);
                SetRenderTarget(m_auxBuffer, false);
            }
            else if (m_bUseSaveSurface)
            {
                // If the old save surface is itself the current render target, its id is cleared
                // first, so the texture still in use is not handed to DisposeItem.
                if (m_iSaveSurfaceId == m_iRenderTarget)
                    m_iSaveSurfaceId = -1;
                m_TextureUVContainer.DisposeItem(ref m_iSaveSurfaceId);
                m_saveBuffer = CreateTextureAsRenderTarget(width, height);
                Texture2D tex = m_saveBuffer;
                tex.DebugName += "|Savebuffer@BeginRenderWPF()@RenderEngine11.cs";
                m_saveBuffer.Tag = tex.DebugName;

                TextureUV tuv = new TextureUV(this, m_saveBuffer, true);
                // Remembers which target was active so that the next back-buffer pass can switch
                // back to it. Here -1 means nothing is waiting to be restored.
                m_iRenderTargetBeforeSave = m_iRenderTarget;
                m_TextureUVContainer.AddRef(m_iRenderTarget, 1);
                SetRenderTarget(tuv);
            }            
            else// backBuffer
            {
                //Revert to previous m_iRenderTarget.
                if (m_iRenderTargetBeforeSave >= 0)
                {
                    // Restores the target that was replaced by the save surface and resets the
                    // marker, so the restore happens only once.
                    TextureUV irt = (TextureUV)m_TextureUVContainer.GetItem(m_iRenderTargetBeforeSave);
                    SetRenderTarget(irt);
                    m_iRenderTargetBeforeSave = -1;
                }


                // The back buffer is recreated only when the current one is not valid for the
                // requested size. The new TextureUV becomes the render target straight away.
                if (!IsRenderBufferValid(m_backBuffer, width, height))
                {
                    DisposeItem<Texture2D>(ref m_backBuffer);
                    TextureUV tuv = CreateBackBuffer(width, height);
                    UpdateTextureDebugName(tuv.m_texture, tuv.m_texture.DebugName += "|Backbuffer@BeginRenderWPF()@RenderEngine11.cs");
                    SetRenderTarget(tuv);
                    // The front-buffer change flag is cleared only once the front buffer is
                    // available again. Until then it stays set and is checked again on the next
                    // back-buffer pass.
                    if (m_bFrontBufferAvailableChanged)
                    {
                        if(m_bFrontBufferAvailable)
                            m_bFrontBufferAvailableChanged = false;
                    }
                }
            }
            // Reset on every path, so a size change is consumed by exactly one call.
            m_bSizeChanged = false;
        }
        /// <summary>
        /// Sets fRefDistance to the smallest squared distance from the camera to any vertex. The
        /// return value is that smallest squared distance, or NaN when there are no
        /// vertices or the data is not DrawData11.
        /// </summary>
        public override float CalculateWallDistance(RenderingEngine.DrawData dd, ref SharpDX.Vector3 camLocation, ref float fRefDistance)
        {
            DrawData11 dd11 = dd as DrawData11;
            if (dd11 != null)
            {
                float distance = float.NaN;

                Vector3Normal3ColorInt[] data = dd11.V3NCI;
                int len = data.Length;
                // Starts at MaxValue so the first vertex always replaces it. With an empty vertex
                // array the loop never runs, so fRefDistance stays MaxValue while the return value
                // is the NaN that distance started with.
                fRefDistance = float.MaxValue;
                for (int i = 0; i < len; i++)
                {
                    Vector3 pos;
                    pos.X = data[i].Position.X;
                    pos.Y = data[i].Position.Y;
                    pos.Z = data[i].Position.Z;
                    // Squared distances keep the same order as real distances and avoid a square
                    // root. Example: with the camera at the origin, vertices (1,2,2) and (0,1,0)
                    // give 9 and 1, so the result is 1.
                    distance = Vector3.DistanceSquared(camLocation, pos);
                    if (distance < fRefDistance)
                        fRefDistance = distance;
                }
                return len == 0 ? distance : fRefDistance;
            }
            else
                return float.NaN;            
        }

        /// <summary>
        /// Captures either the texture registered under the given id, or, when the id is negative,
        /// the current render target. In the second case that target's container entry is disposed
        /// after the bitmap is made, so the caller must not keep using it. Returns null when the id
        /// gives no live texture.
        /// </summary>
        public override IBitmapData CaptureRenderTargetToBitmap(int texture = -1)
        {
            TextureUV texSrc = null;
            int iDeleteRender_TargetAfter = -1;
            if (texture >= 0)
            {
                texSrc = (TextureUV)m_TextureUVContainer.GetItem(texture);
            }
            else
            {
                // Only this branch records an id to delete; a capture of an explicitly given
                // texture leaves that texture alone.
                iDeleteRender_TargetAfter = GetRenderTarget();
                texSrc = (TextureUV)m_TextureUVContainer.GetItem(iDeleteRender_TargetAfter);
            }
            if (texSrc != null && !texSrc.IsDisposed)
            {
                IBitmapData result = CaptureTexture2DToBitmap(texSrc, null);
                if (iDeleteRender_TargetAfter >= 0)
                    m_TextureUVContainer.DisposeItem(iDeleteRender_TargetAfter);
                return result;
            }
            else
                return null;
        }
        /// <summary>
        /// Captures the back buffer through the same helper as CaptureRenderTargetToBitmap, passing
        /// the antialias options on.
        /// </summary>
        public override IBitmapData CaptureToBitmap(BitmapAntialiasOptions antialiasOptions)
        {
            return CaptureTexture2DToBitmap(m_backBuffer, antialiasOptions);
        }

        /// <summary>
        /// Copies the back buffer into a tightly packed BGRA byte array, 4 bytes per pixel, row
        /// after row. When there is no back buffer or device context it returns null with width and
        /// height set to -1 and the format set to None.
        /// </summary>
        public override byte[] CaptureToByteArray(out int width, out int height, out PixelFormat format)
        {
            format = PixelFormat.None;
            width = -1; height = -1;
            if (m_backBuffer == null || m_context == null)
                return null;

            format = PixelFormat.BGRA;
            // The reported format is fixed at BGRA, so the returned bytes only match it while the
            // back buffer is B8G8R8A8_UNorm.
            Debug.Assert(m_formatBB == SharpDX.DXGI.Format.B8G8R8A8_UNorm, "backbuffer format is not of expected value, CaptureToByteArray might return false information");
            Texture2DDescription desc = m_backBuffer.Description;

            // The texture returned by GetCpuReadableNonMSTexture is what gets mapped for reading,
            // not m_backBuffer itself. It is unmapped and disposed at the end of this method.
            Texture2D stagingTexture = GetCpuReadableNonMSTexture(m_backBuffer);
            SharpDX.DataStream dataStream;
            DataBox mapSource = m_context.MapSubresource(stagingTexture, 0, 0, SharpDX.Direct3D11.MapMode.Read, SharpDX.Direct3D11.MapFlags.None, out dataStream);


            int textureW = desc.Width;
            int textureH = desc.Height;
            IntPtr sourcePtr = dataStream.DataPointer;
            int textureRowLength = textureW * 4;
            byte[] vals = new byte[textureRowLength * textureH];
            // The mapped rows can be wider than the pixel data. When RowPitch equals width*4, one
            // bulk copy is enough. Otherwise each row is copied on its own and the source pointer
            // skips the padding, for example 400 bytes copied and 512 skipped per row for a
            // 100-pixel-wide texture with a 512-byte pitch.
            if (textureRowLength == mapSource.RowPitch)
            {
                Marshal.Copy(sourcePtr, vals, 0, vals.Length);
            }
            else
            {
                int iDstOffset = 0;
                for (int y = 0; y < textureH; y++)
                {
                    Marshal.Copy(sourcePtr, vals, iDstOffset, textureRowLength);
                    //Skip some bytes if width of cpu discard and gpu based resource is not equal
                    sourcePtr += mapSource.RowPitch;
                    iDstOffset += textureRowLength;
                }
            }
            // Unmapping has to happen before the staging texture is disposed, because the data
            // stream points into the mapped memory.
            m_context.UnmapSubresource(stagingTexture, 0);
            dataStream.Dispose();
            stagingTexture.Dispose();
            width = textureW;
            height = textureH;
            return vals;
        }

        /// <summary>
        /// Overwrites the color of every V2CI vertex with colorHighlight and returns the color the
        /// first vertex had before, or 0 when there are no vertices or the data is not DrawData11.
        /// The vertex data is marked dirty here but not uploaded.
        /// </summary>
        public override int ChangeVerticeColors2D(RenderingEngine.DrawData drawData, int colorHighlight)
        {
            DrawData11 dd = drawData as DrawData11;
            if (dd == null)
                return 0;

            int firstColor = 0; // We return first color in list so that these can be restored in future when desired.

            if (dd.V2CI != null && dd.V2CI.Length > 0)
            {
                firstColor = dd.V2CI[0].Color;
                for (int i = 0; i < dd.V2CI.Length; i++)
                    dd.V2CI[i].Color = colorHighlight;
            }

            dd.MarkVertexDataDirty();

            return firstColor;
        }
        /// <summary>
        /// For a single DrawData11 this returns the first vertex's previous color. For an
        /// EngineMesh it walks the whole chain through Next and recolors every link, and it returns
        /// -1 both for chains and for unrecognized objects.
        /// </summary>
        public override int ChangeVerticeColors3D(object drawData3DDirectX, ElvaRo.RenderingDefinitions.ColorRD colorHighlight)
        {
            if (drawData3DDirectX is DrawData11)
            {
                DrawData11 drawData11 = drawData3DDirectX as DrawData11;
                return this.ChangeVerticeColors3D(ref colorHighlight, ref drawData11);
            }
            else if (drawData3DDirectX is ElvaRo.RenderingEngine.EngineMesh)
            {
                for (ElvaRo.RenderingEngine.EngineMesh mesh = drawData3DDirectX as ElvaRo.RenderingEngine.EngineMesh; mesh != null; mesh = mesh.Next)
                {
                    DrawData11 drawData11 = mesh.DrawData as DrawData11;
                    if (drawData11 == null)
                    {
                        // A mesh whose draw data is not DrawData11 yet gets it built by
                        // UpdateMeshDrawData before it is recolored.
                        this.UpdateMeshDrawData(mesh);
                        drawData11 = mesh.DrawData as DrawData11;
                    }
                    this.ChangeVerticeColors3D(ref colorHighlight, ref drawData11);
                }
            }
            return -1;
        }

        /// <summary>
        /// Recolors only one vertex set, chosen in the order V3NCI, then V3CI, then Hairline. It
        /// returns the color that was replaced, or 0 when none of the three has data. Unlike the 2D
        /// version, it pushes the change through UpdateVertexBuffer at once.
        /// </summary>
        private int ChangeVerticeColors3D(ref ElvaRo.RenderingDefinitions.ColorRD colorHighlight, ref DrawData11 dd)
        {
            int firstColor = 0;
            // The highlight is converted to packed ARGB once, and every vertex stores that
            // integer.
            int argbHighlight = colorHighlight.ToArgb();
            if (dd.V3NCI != null && dd.V3NCI.Length > 0)
            {
                firstColor = dd.V3NCI[0].Color;
                for (int i = 0; i < dd.V3NCI.Length; i++)
                    dd.V3NCI[i].Color = argbHighlight;
            }
            else if (dd.V3CI != null && dd.V3CI.Length > 0)
            {
                // V3CI is used only when V3NCI is missing or empty.
                firstColor = dd.V3CI[0].Color;
                for (int i = 0; i < dd.V3CI.Length; i++)
                    dd.V3CI[i].Color = argbHighlight;
            }
            else if (dd.Hairline != null && dd.Hairline.Length > 0)
            {
                // Hairline data keeps a single color for the whole object, so only that field is
                // swapped.
                firstColor = dd.HairlineColor;
                dd.HairlineColor = argbHighlight;
            }
            dd.MarkVertexDataDirty();
            UpdateVertexBuffer(ref dd, false);
            return firstColor;
        }

        /// <summary>
        /// Clears the color target to the given color. Depth and stencil are cleared too, but only
        /// when a depth-stencil view exists.
        /// </summary>
        public override void Clear(ElvaRo.RenderingDefinitions.ColorRD color, float depth = 1, int stencil = 0)
        {
            SharpDX.Color col = new SharpDX.Color();
            col.A = color.A;
            col.B = color.B;
            col.G = color.G;
            col.R = color.R;
            // The implicit conversion from the byte channels of SharpDX.Color gives the float
            // color that ClearRenderTargetView expects.
            SharpDX.Mathematics.Interop.RawColor4 c4 = col;
            m_context.ClearRenderTargetView(m_renderView, c4);
            if (m_stencilView != null)
            {
                m_context.ClearDepthStencilView(m_stencilView, SharpDX.Direct3D11.DepthStencilClearFlags.Depth | SharpDX.Direct3D11.DepthStencilClearFlags.Stencil, depth, (byte)stencil);
            }
        }

        /// <summary>
        /// Draws the given geometry only into the depth-stencil buffer, under the ClearFromStencil
        /// stencil state, with no color target and no pixel or geometry shader. Afterwards it
        /// switches to the UseStencil state, binds the color target again and restores the previous
        /// cull mode.
        /// </summary>
        public override void ClearDataFromStencil(RenderingEngine.DrawData drawData)
        {
            if (drawData == null)
                return;
            DrawData11 dd = drawData as DrawData11;
            // Data with no vertices, a zero stride or no vector source cannot be drawn, so nothing
            // is changed.
            if (dd == null || dd.VertexCount == 0 || dd.VertexStride == 0 || dd.CurrentVectorSource == DrawData11.VectorSource.None)
                // Exit if DrawData structure has invalid data.
                return;

            dd.AssertIfInvalid();
            // The stencil texture is rebuilt whenever it is missing or differs in size from the
            // back buffer, so the two always line up.
            if (m_stencilTexture == null || m_backBuffer.Description.Width != m_stencilTexture.Description.Width
                || m_backBuffer.Description.Height != m_stencilTexture.Description.Height)
                CreateDepthStencilView();

            SharpDX.Direct3D11.DepthStencilStateDescription desc;
            desc = new SharpDX.Direct3D11.DepthStencilStateDescription();
            // Starting from the current description keeps the existing depth and stencil settings;
            // only the depth write mask and the usage passed to CreateStencilState change.
            if (m_stencilState != null)
            {
                desc = m_stencilState.Description;
            }

            desc.DepthWriteMask = SharpDX.Direct3D11.DepthWriteMask.All;

            DisposeItem<SharpDX.Direct3D11.DepthStencilState>(ref m_stencilState);
            m_stencilState = CreateStencilState(StencilUsage.ClearFromStencil, desc);

            if (dd.InputLayout == null || dd.InputLayout.IsDisposed)
                UpdateInputLayoutAndVectorSource(ref dd);

            // Only line lists and line strips get the line offset; all other topologies get a zero
            // offset.
            PointFloat lineOffset = (dd.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.LineList || dd.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.LineStrip) ? m_pfLineOffset : new PointFloat();
            UpdateConstantBufferPerObject(1f, lineOffset, false, 0, 1f, true, 0);
            if (m_lastVertexShader != m_vertexShaderPassThrough2D)
            {
                m_context.VertexShader.Set(m_vertexShaderPassThrough2D);
                m_lastVertexShader = m_vertexShaderPassThrough2D;
            }
            // Culling is turned off so that triangles of either winding reach the stencil buffer.
            // The old mode is kept in cp and put back at the end.
            CullMode cp = m_rsDesc.CullMode;
            if(cp != CullMode.None)
            {
                m_rsDesc.CullMode = CullMode.None;
                DisposeItem<SharpDX.Direct3D11.RasterizerState>(ref m_rasterizerState);
                m_rasterizerState = new SharpDX.Direct3D11.RasterizerState(m_device, m_rsDesc);
            }
            // The vertex data is uploaded before it is bound, so the draw below uses the current
            // vertices.
            UpdateVertexBuffer(ref dd, true);
            DeliverVertexBuffer(dd);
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
            m_context.Rasterizer.State = m_rasterizerState;
            m_context.OutputMerger.SetDepthStencilState(m_stencilState, 1);
            // Binding an empty render-target array leaves only the depth-stencil view bound, so
            // this draw changes no visible pixels.
            m_context.OutputMerger.SetRenderTargets(m_stencilView, new SharpDX.Direct3D11.RenderTargetView[0]);
            // The pixel and geometry shaders are unbound, and their cache fields are reset so
            // later draws bind them again.
            if (m_lastPixelShader != null)
            {
                m_context.PixelShader.Set(null);
                m_lastPixelShader = null;
            }
            if (m_lastGS != null)
            {
                m_context.GeometryShader.Set(null);
                m_lastGS = null;
            }
            // Indexed data is drawn with 32-bit indices starting at 0. Data without indices draws
            // VertexCount vertices in order.
            if (dd.IndexBuffer != null)
            {
                m_context.InputAssembler.SetIndexBuffer(dd.IndexBuffer, SharpDX.DXGI.Format.R32_UInt, 0);
                m_context.DrawIndexed((int)dd.IndexCount, 0, 0);
            }
            else
            {
                m_context.Draw((int)dd.VertexCount, 0);
            }

            // Switches from ClearFromStencil to UseStencil with the same description and binds the
            // color target again, so later draws are masked by the stencil that was just written.
            desc = m_stencilState.Description;
            DisposeItem<SharpDX.Direct3D11.DepthStencilState>(ref m_stencilState);
            m_stencilState = CreateStencilState(StencilUsage.UseStencil, desc);
            m_context.OutputMerger.SetDepthStencilState(m_stencilState, 1);
            m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);

            if (cp != CullMode.None)
            {
                m_rsDesc.CullMode = cp;
                DisposeItem<SharpDX.Direct3D11.RasterizerState>(ref m_rasterizerState);
                m_rasterizerState = new SharpDX.Direct3D11.RasterizerState(m_device, m_rsDesc);
                m_context.Rasterizer.State = m_rasterizerState;
            }
        }
        /// <summary>
        /// Binds the vertex buffer, plus any instance buffers, to input slots starting at 0, and
        /// marks the vertex buffer as drawn. The locked path can bind up to five slots; the
        /// unlocked path binds at most two and uploads instance data only when it is dirty.
        /// </summary>
        private void DeliverVertexBuffer(DrawData11 dd, bool Lock = true)
        {
            if (Lock)
            {
                // Locks on m_context so that binding does not interleave with other code that
                // locks the same context.
                lock (m_context)
                {
                    if (dd.InstancePosBuffer != null)
                    {
                        // Slot count: 2 for vertices and instance positions, plus 2 for 3D
                        // instance color and size, plus 1 for a colors buffer. Example: colored 3D
                        // instancing gives 5 slots: vertex, position (12), colors (4), instance
                        // color (4), size (8 or 12).
                        int count = 2;//two buffers always
                        if (dd.Instance3DPos != null)
                        {
                            count += 2;//Two buffers, if 3D instanced rendering
                        }
                        ColoredDrawData11 cdd = dd as ColoredDrawData11;
                        if (cdd != null)
                            count++;
                        SharpDX.Direct3D11.Buffer[] dataBufs = new SharpDX.Direct3D11.Buffer[count];
                        int[] strides = new int[count];
                        int[] offsets = new int[count];
                        bool bInstanced3D = dd.Instance3DPos != null;
                        // On this path the instance buffer is refreshed on every call, whether or
                        // not its data is dirty.
                        UpdateInstanceBuffer(dd);
                        int i = 0;
                        dataBufs[i] = dd.VertexBuffer;
                        strides[i] = dd.VertexStride;
                        i++;
                        dataBufs[i] = dd.InstancePosBuffer;
                        // 3D instance positions take 12 bytes each (three floats), and 2D
                        // positions take 8 bytes.
                        if (bInstanced3D)
                            strides[i] = 12;
                        else
                            strides[i] = 8;
                        i++;
                        if (cdd != null)
                        {
                            dataBufs[i] = cdd.ColorsBuffer;
                            strides[i] = 4;
                            i++;
                        }
                        if (bInstanced3D)
                        {
                            dataBufs[i] = dd.InstanceColorBuffer;
                            strides[i] = 4;
                            i++;
                            // A 2D size buffer takes priority over the 3D one, and the stride is
                            // set to match the one chosen.
                            if (dd.Instance2DSizeBuffer != null)
                            {
                                dataBufs[i] = dd.Instance2DSizeBuffer;
                                strides[i] = 8;
                            }
                            else
                            {
                                dataBufs[i] = dd.Instance3DSizeBuffer;
                                strides[i] = 12;
                            }
                            i++;
                        }

                        // The offsets are still all zero from the array's default, so every buffer
                        // is read from its start.
                        m_context.InputAssembler.SetVertexBuffers(0, dataBufs, strides, offsets);
                    }
                    else
                    {
                        m_context.InputAssembler.SetVertexBuffers(0, new SharpDX.Direct3D11.VertexBufferBinding(dd.VertexBuffer, dd.VertexStride, 0));
                    }
                }
            }
            else
            {
                // The unlocked path binds only the vertex buffer and the position buffer, using
                // InstanceStride, whatever other instance buffers exist.
                if (dd.InstancePosBuffer != null)//is instanced
                {
                    if (dd.InstanceDataDirty)
                        UpdateInstanceBuffer(dd);
                    int[] strides = new int[2];
                    int[] offsets = new int[2];
                    strides[0] = dd.VertexStride;
                    strides[1] = (int)dd.InstanceStride;
                    offsets[0] = offsets[1] = 0;
                    SharpDX.Direct3D11.Buffer[] dataBufs = new SharpDX.Direct3D11.Buffer[2];
                    dataBufs[0] = dd.VertexBuffer;
                    dataBufs[1] = dd.InstancePosBuffer;

                    m_context.InputAssembler.SetVertexBuffers(0, dataBufs, strides, offsets);
                }
                else//Non-instanced rendering
                {
                    m_context.InputAssembler.SetVertexBuffers(0, new SharpDX.Direct3D11.VertexBufferBinding(dd.VertexBuffer, dd.VertexStride, 0));
                }
            }
            // Runs on both paths once the buffers are bound.
            if (dd != null && dd.VertexBuffer != null)
                dd.VertexBuffer.MarkDrawn();
        }

        /// <summary>
        /// Rebuilds the stencil texture when its size no longer matches the back buffer, then
        /// clears only the stencil part to the given value.
        /// </summary>
        public override void ClearStencil(ElvaRo.RenderingDefinitions.ColorRD color, int stencil = 0)
        {
            if (m_stencilTexture == null || m_backBuffer.Description.Width != m_stencilTexture.Description.Width
                || m_backBuffer.Description.Height != m_stencilTexture.Description.Height)
                CreateDepthStencilView();
            // Because only the Stencil flag is passed, the depth value 0 has no effect and the
            // depth contents stay as they are.
            m_context.ClearDepthStencilView(m_stencilView, SharpDX.Direct3D11.DepthStencilClearFlags.Stencil, 0, (byte)stencil);            
        }
        /// <summary>
        /// Merges a list into one DrawData11. The first non-empty DrawData11 becomes the result
        /// (itself, or a copy when disposeOldDDs is false), and the others are appended to it. When
        /// the inputs carry 2D instances, only the instance positions and colors are merged;
        /// otherwise the vertices, with indices shifted to match, are merged for the result's
        /// vertex format.
        /// </summary>
        public override RenderingEngine.DrawData CombineDrawData(List<RenderingEngine.DrawData> listData, bool isMiteredThickPolyLine = false, bool disposeOldDDs = true)
        {
            if (listData == null || listData.Count == 0)
                return null;
            else
            {
                DrawData11 newDD = null;
                // With one item there is nothing to merge. It is returned as it is when the list
                // gives up ownership, otherwise as a copy.
                if (listData.Count == 1)
                {
                    if (listData[0] == null)
                        return null;
                    newDD = listData[0] as DrawData11;
                    if (newDD == null)
                        throw new ArgumentException("Invalid object given for CombineDrawData. Not of DrawData11 type.");
                    if (disposeOldDDs)
                        listData.Clear();
                    else
                        newDD = newDD.Copy();
                    newDD.AssertIfInvalid();
                    return newDD;
                }
                // Holds every contributing item except the one chosen as the result.
                List<DrawData11> lstDD = new List<DrawData11>(listData.Count - 1);
                DrawData11 dd = null;
                int iTotalCount = 0, //Total vertice count.
                    iTotalIndexCount = 0, //Total index buffer count.
                    instanceCount = 0;
                for (int i = 0, iLen = listData.Count; i < iLen; ++i)
                {
                    dd = listData[i] as DrawData11;
                    if (dd == null)
                        continue;
                    // Any item with a line pattern scale makes the whole merge fail with null.
                    if (dd.LinePatternScale != 0)
                        return null;
                    dd.AssertIfInvalid();
                    // BufferLength is the item's vertex count. Empty items contribute nothing and
                    // are disposed when the list owns them.
                    int ddLen = dd.BufferLength;
                    if (ddLen != 0)
                    {
                        if (newDD == null)
                        {
                            if (disposeOldDDs)
                                newDD = dd;
                            else
                                newDD = dd.Copy();
                        }
                        else
                        {
                            lstDD.Add(dd);
                        }
                        iTotalCount += ddLen;
                        // For mitered thick polylines drawn without the geometry shader, 6 extra
                        // vertices are reserved for each non-empty item except the one at list
                        // position 0. They hold the joint triangles built further down.
                        if(!m_bGSLineRendering & isMiteredThickPolyLine)
                        {
                            if (i != 0)
                                iTotalCount += 6;
                        }
                        if (dd.Index != null)
                        {
                            iTotalIndexCount += dd.Index.Length;
                            if (!m_bGSLineRendering & isMiteredThickPolyLine)
                            {
                                if (i != 0)
                                    iTotalIndexCount += 6;
                            }
                            dd.IndexDataDirty = true;
                        }
                        // Summed over the contributing items and used to size the instance arrays
                        // on the instanced path.
                        instanceCount += dd.InstanceCount;
                    }
                    else if (disposeOldDDs)
                    {
                        dd.Dispose();
                    }
                }

                if (disposeOldDDs)
                {
                    listData.Clear();
                }
                listData = null;

                if (newDD == null)
                {
                    return null;
                }
                else if (instanceCount > 0 && newDD.Instance2DPos != null && newDD.Instance2DPos.Length > 0)
                {
                    // Instanced path: only the instance positions, and colors when present, are
                    // grown and appended; vertex arrays are not touched.
                    ColoredDrawData11 cdd = newDD as ColoredDrawData11;
                    if (newDD.Instance2DPos != null)
                        Array.Resize<PointFloat>(ref newDD.Instance2DPos, instanceCount);
                    if (cdd != null)
                        cdd.ResizeColors(instanceCount);
                    // Each item's instances are appended after the result's own. Example: 3 own
                    // instances plus items with 2 and 4 give offsets 3 and 5 and a total of 9.
                    int offset = newDD.InstanceCount;
                    foreach (DrawData11 dd_ in lstDD)
                    {
                        int instanceCount_New = dd_.InstanceCount;
                        if (instanceCount_New > 0)
                        {
                            Array.Copy(dd_.Instance2DPos, 0, newDD.Instance2DPos, offset, instanceCount_New);
                            ColoredDrawData11 cdd_New = dd_ as ColoredDrawData11;
                            if (cdd_New != null)
                                Array.Copy(cdd_New.Colors, 0, cdd.Colors, offset, instanceCount_New);
                            offset += instanceCount_New;
                        }
                        if (disposeOldDDs)
                            dd_.Dispose();
                    }
                    newDD.InstanceCount = instanceCount;
                    newDD.InstanceDataDirty = true;
                    newDD.AssertIfInvalid();
                    newDD.MarkVertexDataDirty();
                    lstDD.Clear();
                    return newDD;
                }
                // Vertex merge: the result's arrays are grown to the reserved totals, and each
                // other item is appended at a running vertex offset. Only the first array among
                // TV2, V2CI, V3NCI, V3NV and V3CI that the result has is merged, and that choice
                // also sets the stride.
                try
                {
                    int iVerticeCountInBufferOld;
                    int iIndexCountInBufferOld;
                    int iIndexBufferCount;
                    if (newDD.Index != null)
                        iIndexBufferCount = newDD.Index.Length;
                    else
                        iIndexBufferCount = 0;
                    if (newDD.TV2 != null)
                    {

                        // iVerticeCountInBufferOld is the running write position in the merged
                        // vertex array.
                        iVerticeCountInBufferOld = newDD.TV2.Length;
                        Array.Resize<TextureVector2>(ref newDD.TV2, iTotalCount);
                        if (newDD.Index != null)
                            Array.Resize<uint>(ref newDD.Index, iTotalIndexCount);

                        foreach (DrawData11 lstddTV2 in lstDD)
                        {
                            iIndexCountInBufferOld = lstddTV2.TV2.Length;
                            // iIndexCountInBufferOld holds the source item's vertex count here,
                            // and that count moves the write position on.
                            Array.Copy(lstddTV2.TV2, 0, newDD.TV2, iVerticeCountInBufferOld, iIndexCountInBufferOld);
                            CopyIndexBuffer(newDD, ref iIndexBufferCount, iVerticeCountInBufferOld, lstddTV2);
                            iVerticeCountInBufferOld += iIndexCountInBufferOld;
                        }

                        // TV2 vertices take 24 bytes each.
                        newDD.VertexCount = newDD.TV2.Length;
                        newDD.VertexStride = 24;
                        newDD.CurrentVectorSource = DrawData11.VectorSource.TV2;
                    }
                    else if (newDD.V2CI != null)
                    {
                        iVerticeCountInBufferOld = newDD.V2CI.Length;
                        Array.Resize<Vector2ColorInt>(ref newDD.V2CI, iTotalCount);
                        if (newDD.Index != null)
                            Array.Resize<uint>(ref newDD.Index, iTotalIndexCount);

                        foreach (DrawData11 lstddV2CI in lstDD)
                        {
                            // The joint fills the gap between the previous segment and the next
                            // one with two triangles. They use the last two accumulated vertices,
                            // a point halfway between them, and the first and third vertices of
                            // the next segment.
                            if (!m_bGSLineRendering)
                            {
                                if (isMiteredThickPolyLine)
                                {
                                    // The last and second-to-last accumulated vertices, with their
                                    // midpoint v1 taking the last vertex's color. For example,
                                    // (2,0) and (0,0) give v1 = (1,0).
                                    Vector2ColorInt temppi = newDD.V2CI[iVerticeCountInBufferOld - 1];
                                    Vector2ColorInt temppi2 = newDD.V2CI[iVerticeCountInBufferOld - 2];
                                    Vector2ColorInt v1 = new Vector2ColorInt()
                                    {
                                        X = (temppi.X + temppi2.X) * 0.5f,
                                        Y = (temppi.Y + temppi2.Y) * 0.5f,
                                        Color = temppi.Color
                                    };
                                    Vector2ColorInt v2 = lstddV2CI.V2CI[0];
                                    Vector2ColorInt v3 = lstddV2CI.V2CI[2];

                                    // update new drawdata11.
                                    newDD.V2CI[iVerticeCountInBufferOld + 0] = temppi2;
                                    // The first triangle is second-to-last, next first, midpoint;
                                    // the second is midpoint, next third, last.
                                    newDD.V2CI[iVerticeCountInBufferOld + 1] = v2;
                                    newDD.V2CI[iVerticeCountInBufferOld + 2] = v1;

                                    newDD.V2CI[iVerticeCountInBufferOld + 3] = v1;
                                    newDD.V2CI[iVerticeCountInBufferOld + 4] = v3;
                                    newDD.V2CI[iVerticeCountInBufferOld + 5] = temppi;
                                    if (newDD.Index != null)
                                    {
                                        //It should not happen that DrawData11.Index is not null when using Thick PolylineRendering.
                                        Debug.WriteLine("Index field of DrawData11 was found for Thick-polyline rendering. Check that following assignment is correct");
                                        newDD.Index[iIndexBufferCount + 0] = (uint)(iVerticeCountInBufferOld + 0);
                                        newDD.Index[iIndexBufferCount + 1] = (uint)(iVerticeCountInBufferOld + 1);
                                        newDD.Index[iIndexBufferCount + 2] = (uint)(iVerticeCountInBufferOld + 2);

                                        newDD.Index[iIndexBufferCount + 3] = (uint)(iVerticeCountInBufferOld + 3);
                                        newDD.Index[iIndexBufferCount + 4] = (uint)(iVerticeCountInBufferOld + 4);
                                        newDD.Index[iIndexBufferCount + 5] = (uint)(iVerticeCountInBufferOld + 5);
                                        iIndexBufferCount += 6;
                                    }
                                    // Moves past the 6 joint vertices that were reserved in the
                                    // counting loop.
                                    iVerticeCountInBufferOld += 6;
                                }
                            }
                            Vector2ColorInt[] v2ci = lstddV2CI.V2CI;

                            iIndexCountInBufferOld = v2ci.Length;
                            Array.Copy(v2ci, 0, newDD.V2CI, iVerticeCountInBufferOld, iIndexCountInBufferOld);
                            CopyIndexBuffer(newDD, ref iIndexBufferCount, iVerticeCountInBufferOld, lstddV2CI);
                            iVerticeCountInBufferOld += iIndexCountInBufferOld;
                        }
                        // V2CI vertices take 12 bytes each.
                        newDD.VertexCount = newDD.V2CI.Length;
                        newDD.VertexStride = 12;
                        newDD.CurrentVectorSource = DrawData11.VectorSource.V2CI;
                    }
                    else if (newDD.V3NCI != null)
                    {
                        iVerticeCountInBufferOld = newDD.V3NCI.Length;
                        Array.Resize<Vector3Normal3ColorInt>(ref newDD.V3NCI, iTotalCount);
                        if (newDD.Index != null)
                            Array.Resize<uint>(ref newDD.Index, iTotalIndexCount);

                        foreach (DrawData11 lstddV3NCI in lstDD)
                        {
                            Vector3Normal3ColorInt[] v3NCI = lstddV3NCI.V3NCI;

                            iIndexCountInBufferOld = v3NCI.Length;
                            Array.Copy(v3NCI, 0, newDD.V3NCI, iVerticeCountInBufferOld, iIndexCountInBufferOld);
                            CopyIndexBuffer(newDD, ref iIndexBufferCount, iVerticeCountInBufferOld, lstddV3NCI);
                            iVerticeCountInBufferOld += iIndexCountInBufferOld;
                        }

                        newDD.VertexCount = newDD.V3NCI.Length;
                        // V3NCI vertices take 28 bytes each.
                        newDD.VertexStride = 28;
                        newDD.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
                    }
                    else if (newDD.V3NV != null)
                    {
                        iVerticeCountInBufferOld = newDD.V3NV.Length;
                        Array.Resize<Vector3Normal3Value>(ref newDD.V3NV, iTotalCount);
                        if (newDD.Index != null)
                            Array.Resize<uint>(ref newDD.Index, iTotalIndexCount);

                        foreach (DrawData11 lstddV3NV in lstDD)
                        {
                            Vector3Normal3Value[] v3NV = lstddV3NV.V3NV;

                            iIndexCountInBufferOld = v3NV.Length;
                            Array.Copy(v3NV, 0, newDD.V3NV, iVerticeCountInBufferOld, iIndexCountInBufferOld);
                            CopyIndexBuffer(newDD, ref iIndexBufferCount, iVerticeCountInBufferOld, lstddV3NV);
                            iVerticeCountInBufferOld += iIndexCountInBufferOld;
                        }

                        newDD.VertexCount = newDD.V3NV.Length;
                        // V3NV vertices also take 28 bytes each.
                        newDD.VertexStride = 28;
                        newDD.CurrentVectorSource = DrawData11.VectorSource.V3NV;
                    }
                    else if (newDD.V3CI != null)
                    {
                        iVerticeCountInBufferOld = newDD.V3CI.Length;
                        Array.Resize<RenderingEngine.Vector3ColorInt>(ref newDD.V3CI, iTotalCount);
                        if (newDD.Index != null)
                            Array.Resize<uint>(ref newDD.Index, iTotalIndexCount);

                        foreach (DrawData11 lstddV3CI in lstDD)
                        {
                            RenderingEngine.Vector3ColorInt[] v3CI = lstddV3CI.V3CI;

                            iIndexCountInBufferOld = v3CI.Length;
                            Array.Copy(v3CI, 0, newDD.V3CI, iVerticeCountInBufferOld, iIndexCountInBufferOld);
                            CopyIndexBuffer(newDD, ref iIndexBufferCount, iVerticeCountInBufferOld, lstddV3CI);
                            iVerticeCountInBufferOld += iIndexCountInBufferOld;
                        }
                        newDD.VertexCount = newDD.V3CI.Length;
                        // V3CI vertices take 16 bytes each.
                        newDD.VertexStride = 16;
                        newDD.CurrentVectorSource = DrawData11.VectorSource.V3CI;
                    }
                    // IndexCount is taken from the resized array, so it includes any reserved
                    // joint indices.
                    if (newDD.Index != null)
                        newDD.IndexCount = newDD.Index.Length;
                }
                catch (Exception)
                {
                    throw;
                }
                // The merged-in items are disposed only when the caller handed over ownership; the
                // result itself is never in lstDD.
                if (disposeOldDDs)
                {
                    foreach (DrawData11 lstddNEW in lstDD)
                    {
                        if (lstddNEW != null)
                            lstddNEW.Dispose();
                    }
                    lstDD.Clear();
                }
                lstDD = null;
                // Marking vertices and indices dirty makes the next upload rebuild both GPU
                // buffers for the merged data.
                newDD.MarkVertexDataDirty();
                newDD.IndexDataDirty = true;
                newDD.AssertIfInvalid();
                return newDD;
            }
        }

        /// <summary>
        /// Appends the source's indices at dstIndex and shifts each one by the vertex offset at
        /// which the source's vertices were placed. Example: source indices 0,1,2 with 4 vertices
        /// already present become 4,5,6. If either side has no index array, nothing is copied and
        /// dstIndex stays the same.
        /// </summary>
        private static void CopyIndexBuffer(DrawData11 ddDst, ref int dstIndex, int iVerticeCount, DrawData11 ddSrc)
        {
            if (ddDst.Index != null && ddSrc.Index != null)
            {
                int lstddIndexLength = ddSrc.Index.Length;
                Array.Copy(ddSrc.Index, 0, ddDst.Index, dstIndex, lstddIndexLength);
                for (int i = dstIndex; i < dstIndex + lstddIndexLength; ++i)
                    ddDst.Index[i] += (uint)iVerticeCount;
                dstIndex += lstddIndexLength;
                ddDst.IndexDataDirty = true;
            }
        }

        /// <summary>
        /// Runs the first item through ShiftDataX and then merges everything through the
        /// list-taking overload, with disposeOldDDs true. A single item is returned after
        /// ShiftDataX alone, as DrawData11 or null. The caller's list ends up empty when there are
        /// several items.
        /// </summary>
        public override RenderingEngine.DrawData CombineDrawData(List<RenderingEngine.DrawData> listData, float oldShiftX, bool isMiteredThickPolyLine = true)
        {
            if (listData == null || listData.Count == 0 || listData[0] == null)
                return null;
            int iItemcount = listData.Count;
            if (iItemcount == 1)//If trying to combine one DrawData, we still need to check positioning is correct.
            {
                RenderingEngine.DrawData dd = ShiftDataX(listData, oldShiftX);
                return dd as DrawData11;
            }
            else
            {
                DrawData11 ddPre = listData[0] as DrawData11;


                // The first item is moved into a new list of its own for ShiftDataX. The returned
                // item is then appended to that list, followed by the remaining caller items.
                listData.RemoveAt(0);
                List<RenderingEngine.DrawData> listDataNew = new List<RenderingEngine.DrawData>(iItemcount);
                listDataNew.Add(ddPre);
                ddPre = ShiftDataX(listDataNew, oldShiftX) as DrawData11;
                listDataNew.Add(ddPre);
                listDataNew.AddRange(listData);
                listData.Clear();
                return CombineDrawData(listDataNew, isMiteredThickPolyLine, true);


            }
        }

        /// <summary>
        /// Clamps the x values at the start of the list toward limiter: values above it when Up is
        /// true, values below it otherwise. It stops at the first entry already inside the limit,
        /// so this relies on the out-of-range entries all being at the front.
        /// </summary>
        private void LimitDataX(System.Collections.IList list, float limiter, bool Up)
        {
            for (int i = 0; i < list.Count; i++)
            {
                IXValueContainer xrecord = (IXValueContainer)list[i];
                if (Up)
                {
                    if (xrecord.valueX > limiter)
                    {
                        xrecord.valueX = limiter;
                        // The entry is written back because, when the list holds value types, the
                        // indexer hands out a boxed copy and changing that copy alone would be
                        // lost.
                        list[i] = xrecord;
                        continue;
                    }
                }
                else
                {
                    if (xrecord.valueX < limiter)
                    {
                        xrecord.valueX = limiter;
                        list[i] = xrecord;
                        continue;
                    }
                }
                break;//Once we have reached a value within the limit, there wont be any more so we can just move out.
            }

        }

        public override void ComputeMeshNormals(object mesh)
        {
        }
        /// <summary>
        /// Arrays of DrawData11 are copied element by element through Copy, and a single DrawData11
        /// is copied the same way. EngineMesh chains go through CopyMesh. Any other object gives
        /// null.
        /// </summary>
        public override object CloneMesh(object mesh)
        {
            if (mesh is DrawData11[])
            {
                DrawData11[] dds = mesh as DrawData11[];
                DrawData11[] ddsNew = new DrawData11[dds.Length];
                for (int i = 0; i < dds.Length; i++)
                    ddsNew[i] = dds[i].Copy();
                return ddsNew;
            }
            else if (mesh is DrawData11)
                return (mesh as DrawData11).Copy();
            else if(mesh is RenderingEngine.EngineMesh)
            {
                return RenderingEngine.RenderingEngineBase.CopyMesh(mesh);
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// Forwards to the single-argument overload, passing only the source data.
        /// </summary>
        public override RenderingEngine.DrawData ConvertIndexedTriangleListToNonIndexedTriangleList(RenderingEngine.DrawData ddSrc, bool fastVertexFormat)
        {
            return this.ConvertIndexedTriangleListToNonIndexedTriangleList(ddSrc);
        }
    }
}
