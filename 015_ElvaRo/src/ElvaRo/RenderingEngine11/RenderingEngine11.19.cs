/*
 * Applies Direct3D 11 pipeline settings for the engine: user clip planes, the scissor rectangle,
 * lights, the material, depth/stencil use, rasterizer antialiasing and blending. Most setters edit
 * shared description fields such as m_rsDesc and m_blendStateDescription and raise
 * m_bRasterizerStateChanged or m_bBlendStateChanged, leaving the state object to be rebuilt
 * elsewhere; the alpha-blend toggles and the depth/stencil cases build their state objects
 * immediately. SetLighting packs the enabled lights into two dynamic constant buffers bound at
 * slots 7 and 8. It then calls CreateMaterialShaders, which recompiles the material and volume
 * shaders when the light or contour counts grow past those the current shaders were built for.
 */
namespace ElvaRo.RenderingEngine11
{
    using global::ElvaRo.RenderingDefinitions;
    using global::ElvaRo.RenderingEngine;
    using global::ElvaRo.Shaders11;
    using global::ElvaRo.WPF.Charting;
    using global::SharpDX;
    using global::SharpDX.Direct3D;
    using global::SharpDX.Direct3D11;
    using global::SharpDX.D3DCompiler;
    using global::SharpDX.Mathematics.Interop;
    using global::System;
    using Buffer = global::SharpDX.Direct3D11.Buffer;

    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        /// <summary>
        /// Indices 0 to 5 select CP1 to CP6, and any other index is ignored without error. Only the
        /// CPU-side copy in m_bufferClipPlanes changes here; nothing in this method uploads it to
        /// the GPU.
        /// </summary>
        public override void SetClipPlane(int plane, RawVector4 planeNormal)
        {
            if (plane == 0)
                m_bufferClipPlanes.CP1 = planeNormal;
            else if (plane == 1)
                m_bufferClipPlanes.CP2 = planeNormal;
            else if (plane == 2)
                m_bufferClipPlanes.CP3 = planeNormal;
            else if (plane == 3)
                m_bufferClipPlanes.CP4 = planeNormal;
            else if (plane == 4)
                m_bufferClipPlanes.CP5 = planeNormal;
            else if (plane == 5)
                m_bufferClipPlanes.CP6 = planeNormal;
        }

        public override void SetClipRect(RectangleRD value)
        {
            // Repeating the same rectangle returns at once, so unchanged calls cost no rasterizer
            // or scissor work.
            if (m_lastClipRect == value)
                return;
            else
                m_lastClipRect = value;

            // Scissor testing is on exactly when the rectangle is non-empty, and the rasterizer
            // dirty flag is raised only when that on/off state actually flips.
            bool bRasterizerStateChanged = true;
            if (m_rsDesc.IsScissorEnabled == !value.IsEmpty)
                bRasterizerStateChanged= false;

            if (bRasterizerStateChanged)
            {
                m_rsDesc.IsScissorEnabled = !value.IsEmpty;
                m_bRasterizerStateChanged = true;
            }

            // The rectangle is passed as left, top, right, bottom, each truncated toward zero, so
            // Left 10.7 becomes 10. An empty rectangle is still sent, but the scissor test is
            // disabled for it.
            m_context.Rasterizer.SetScissorRectangle((int)value.Left, (int)value.Top, (int)(value.Right), (int)(value.Bottom));
        }

        public override void SetDepthStencilSurface(object surface)
        {
            // A null argument stays null, and an object that is not a Texture2D throws
            // InvalidCastException.
            m_stencilTexture = (Texture2D)surface;
        }

        public override void SetFontsQuality(FontsRenderingQuality quality)
        {
            m_fontsQuality = quality;
            // The field is assigned first so TextFontQualityChanged sees the new quality.
            TextFontQualityChanged();
        }

        public override void SetForceRecreateDeviceOnResize(bool value)
        {
            m_bForceRecreateDeviceOnResize = value;
        }

        public override void SetLighting(RDLight3DList lights, SharpDX.Vector3 cameraLocation)
        {
            // With no lights, both counts drop to zero. The eye position, the bound light buffers
            // and the compiled shaders are left as they were.
            if (lights == null || lights.Count < 1)
            {
                m_listLights.Clear();
                m_bufferPerObject3D.DirectionalLightCount = 0;
                m_bufferPerObject3D.PointLightCount = 0;                
            }
            else
            {
                // The camera location is stored before UpdateConstantBufferPerRender runs, so that
                // call uses the new value.
                m_eyePosition = cameraLocation;
                UpdateConstantBufferPerRender();
                m_listLights.Clear();
                int total = lights.Count;

                // Both arrays are sized for the full list because any mix of types is possible;
                // they are trimmed to the used length before upload.
                DirectionalLights3D_buffer[] bufferDirectionalLights = new DirectionalLights3D_buffer[total];
                PointLights3D_buffer[] bufferPointLights = new PointLights3D_buffer[total];
                int iDirLightCount = 0;
                int iPointLightCount = 0;

                foreach (Light3D light in lights)
                {
                    // Disabled lights are skipped entirely and are not added to m_listLights.
                    if (!light.m_bEnabled)
                        continue;

                    RawColor4 diffuse = RawColor4FromColor(light.m_diffuseColor);
                    RawColor4 specular = RawColor4FromColor(light.m_specularColor);

                    // Any type other than Directional is packed as a point light.
                    if (light.m_type == LightType.Directional)
                    {
                        Vector4 vect = new Vector4();
                        // The direction is target minus camera when the light follows the camera,
                        // otherwise target minus the light's own location, with w = 0. For
                        // example, target (0,0,0) and location (0,0,10) give (0,0,-10), which
                        // normalizes to (0,0,-1).
                        if (light.m_bLocationFromCamera)
                        {
                            vect = new Vector4(
                            (float)(light.m_target.X - cameraLocation.X),
                            (float)(light.m_target.Y - cameraLocation.Y),
                            (float)(light.m_target.Z - cameraLocation.Z), 0); 
                        }
                        else
                        {
                            vect = new Vector4(
                            (float)(light.m_target.X - light.m_location.X),
                            (float)(light.m_target.Y - light.m_location.Y),
                            (float)(light.m_target.Z - light.m_location.Z), 0);
                        }

                        vect.Normalize();
                        bufferDirectionalLights[iDirLightCount] = new DirectionalLights3D_buffer();
                        bufferDirectionalLights[iDirLightCount].DirectionalLightDirection = vect;
                        bufferDirectionalLights[iDirLightCount].DirectionalLightDiffuseColor = diffuse;
                        bufferDirectionalLights[iDirLightCount].DirectionalLightSpecularColor = specular;
                        iDirLightCount++;
                    }
                    else
                    {
                        bufferPointLights[iPointLightCount] = new PointLights3D_buffer();
                        // If all three attenuation factors are zero, the constant term is set to 1
                        // so the packed attenuation is never all zeros. Otherwise the constant
                        // term is passed through as given.
                        if (light.m_dAttn0 == 0 && light.m_dAttn1 == 0 && light.m_dAttn2 == 0)
                            bufferPointLights[iPointLightCount].PointLightAttn012.X = 1;
                        else
                            bufferPointLights[iPointLightCount].PointLightAttn012.X = (float)light.m_dAttn0;

                        bufferPointLights[iPointLightCount].PointLightAttn012.Y = (float)light.m_dAttn1;
                        bufferPointLights[iPointLightCount].PointLightAttn012.Z = (float)light.m_dAttn2;
                        bufferPointLights[iPointLightCount].PointLightDiffuseColor = diffuse;

                        // A camera-attached point light sits at the camera location; any stored
                        // light location is ignored.
                        if (light.m_bLocationFromCamera)
                        {
                            bufferPointLights[iPointLightCount].PointLightPosition.X = cameraLocation.X;
                            bufferPointLights[iPointLightCount].PointLightPosition.Y = cameraLocation.Y;
                            bufferPointLights[iPointLightCount].PointLightPosition.Z = cameraLocation.Z;
                        }
                        else
                        {
                            bufferPointLights[iPointLightCount].PointLightPosition.X = (float)light.m_location.X;
                            bufferPointLights[iPointLightCount].PointLightPosition.Y = (float)light.m_location.Y;
                            bufferPointLights[iPointLightCount].PointLightPosition.Z = (float)light.m_location.Z;
                        }
                        bufferPointLights[iPointLightCount].PointLightSpecularColor = specular;
                        iPointLightCount++;
                    }
                    // m_listLights ends up holding only the enabled lights, in input order.
                    m_listLights.Add(light);
                }

                // The counts go both into the per-object buffer, read by the shaders at draw time,
                // and into fields that CreateMaterialShaders compares against.
                m_bufferPerObject3D.DirectionalLightCount = iDirLightCount;
                m_bufferPerObject3D.PointLightCount = iPointLightCount;

                m_iDirLightCount = iDirLightCount;
                m_iPointLightCount = iPointLightCount;

                // This runs after the counts are stored so that the shader macros are built from
                // the new counts.
                CreateMaterialShaders();

                // The directional buffer is rebuilt only when at least one directional light
                // exists. With zero, slot 7 keeps whatever buffer was bound and the count of 0
                // tells the shaders to ignore it.
                if (0 < iDirLightCount)
                {
                    Array.Resize(ref bufferDirectionalLights, iDirLightCount);
                    // Each directional entry takes 48 bytes (direction plus two colours at 16
                    // bytes each). For example, 3 lights give 144 bytes, already a multiple of 16.
                    int iSize = 48 * iDirLightCount;

                    IncSizeToMod16(ref iSize);
                    // The GPU buffer is recreated only when the required size changes; otherwise
                    // the existing one is overwritten in place.
                    if (m_bufferDirectionalLights == null || m_bufferDirectionalLights.Description.SizeInBytes != iSize)
                    {
                        DisposeItem<Buffer>(ref m_bufferDirectionalLights);
                        // Dynamic usage with CPU write access is what allows the Map with
                        // WriteDiscard below.
                        m_bufferDirectionalLights = new Buffer(m_device, iSize, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, iSize);
                    }

                    DataStream stream;
                    // Map, write and unmap happen under a lock on the device context so no other
                    // thread using the same lock touches the context in between.
                    lock (m_context)
                    {
                        // WriteDiscard hands back fresh memory, so the whole array is written
                        // every time.
                        m_context.MapSubresource(m_bufferDirectionalLights, 0, MapMode.WriteDiscard, MapFlags.None, out stream);
                        stream.WriteRange<DirectionalLights3D_buffer>(bufferDirectionalLights);
                        m_context.UnmapSubresource(m_bufferDirectionalLights, 0);
                    }
                    stream.Dispose();
                   
                    // Slot 7 is bound for both the vertex and pixel stages because lighting can be
                    // evaluated in either.
                    m_context.VertexShader.SetConstantBuffer(7, m_bufferDirectionalLights);
                    m_context.PixelShader.SetConstantBuffer(7, m_bufferDirectionalLights);
                }
                if (0 < iPointLightCount)
                {
                    Array.Resize(ref bufferPointLights, iPointLightCount);
                    // Each point-light entry takes 64 bytes. For example, 2 lights give 128 bytes,
                    // already a multiple of 16.
                    int iSize = 64 * iPointLightCount;

                    IncSizeToMod16(ref iSize);
                    if (m_bufferPointLights == null || m_bufferPointLights.Description.SizeInBytes != iSize)
                    {
                        DisposeItem<Buffer>(ref m_bufferPointLights);
                        m_bufferPointLights = new Buffer(m_device, iSize, ResourceUsage.Dynamic, BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, iSize);
                    }

                    DataStream stream;
                    lock (m_context)
                    {
                        m_context.MapSubresource(m_bufferPointLights, 0, MapMode.WriteDiscard, MapFlags.None, out stream);
                        stream.WriteRange<PointLights3D_buffer>(bufferPointLights);
                        m_context.UnmapSubresource(m_bufferPointLights, 0);
                    }
                    stream.Dispose();
                    
                    // Point lights use slot 8 for both stages, next to the directional lights at
                    // slot 7.
                    m_context.VertexShader.SetConstantBuffer(8, m_bufferPointLights);
                    m_context.PixelShader.SetConstantBuffer(8, m_bufferPointLights);
                }
            }
        }

        /// <summary>
        /// Shaders are rebuilt only on first use or when a count exceeds the value last compiled
        /// for. Going from 4 lights to 2 keeps the shaders built for 4, because the actual counts
        /// are passed at runtime through the per-object buffer.
        /// </summary>
        private void CreateMaterialShaders()
        {
            if (m_iContourStepCount <= m_iPrevCSC && m_iDirLightCount <= m_iPrevDLC && m_iPointLightCount <= m_iPrevPLC && m_bMaterialShadersInitialized)
                return;

            // The compiled-for counts are recorded before compiling, so the next call compares
            // against them.
            m_bMaterialShadersInitialized = true;

            m_iPrevCSC = m_iContourStepCount;
            m_iPrevDLC = m_iDirLightCount;
            m_iPrevPLC = m_iPointLightCount;

            // Every existing shader and kept compilation result is released before new ones are
            // created, so old and new objects never both stay referenced.
            DisposeItem<global::SharpDX.D3DCompiler.CompilationResult>(ref m_crVertexShader3D_VS_Material);
            DisposeItem<global::SharpDX.D3DCompiler.CompilationResult>(ref m_crVertexShader3D_VS_MaterialTex);
            DisposeItem<global::SharpDX.D3DCompiler.CompilationResult>(ref m_crPixelShader3D_PS_Material);
            DisposeItem<global::SharpDX.D3DCompiler.CompilationResult>(ref m_crPixelShader3D_PS_MaterialTex);
            DisposeItem<VertexShader>(ref m_vertexShaderMaterial3D);
            DisposeItem<VertexShader>(ref m_vertexShaderMaterial3DTex);
            DisposeItem<VertexShader>(ref m_vertexShaderVolume);
            DisposeItem<PixelShader>(ref m_pixelShaderMaterial3D);
            DisposeItem<PixelShader>(ref m_pixelShaderMaterial3DTex);
            DisposeItem<PixelShader>(ref m_pixelShaderVolumeFirstPass);
            DisposeItem<PixelShader>(ref m_pixelShaderVolumeSecondPass[0]);
            DisposeItem<PixelShader>(ref m_pixelShaderVolumeSecondPass[1]);
            DisposeItem<PixelShader>(ref m_pixelShaderVolumeSecondPass[2]);

            // These counts are handed to ShaderEffectBasic.CreateShaderMacros in this order to
            // produce the preprocessor defines for the material shaders.
            int[] iDefValues = { m_iContourStepCount, m_iDirLightCount, m_iPointLightCount, m_iCircleSectorsCount };
            ShaderMacro[] macro;
            
            string strFileName = ShaderEffectBasic.ShaderFileName;
            ShaderFlags flags = ShaderFlags.None;
            macro = ShaderEffectBasic.CreateShaderMacros(iDefValues);

            // Shaders are compiled for shader model 4.0 profiles (vs_4_0, ps_4_0), with no
            // compiler flags.
            m_crVertexShader3D_VS_Material = GetShaderFromResource(strFileName, "VSBasicMaterial", "vs_4_0", flags, false, macro, EffectFlags.None);
            m_crPixelShader3D_PS_Material = GetShaderFromResource(strFileName, "PSBasicMaterial", "ps_4_0", flags, false, macro, EffectFlags.None);

            m_crVertexShader3D_VS_MaterialTex = GetShaderFromResource(strFileName, "VSBasicMaterialTextured", "vs_4_0", flags, false, macro, EffectFlags.None);
            m_crPixelShader3D_PS_MaterialTex = GetShaderFromResource(strFileName, "PSBasicMaterialTextured", "ps_4_0", flags, false, macro, EffectFlags.None);

            m_vertexShaderMaterial3D = new VertexShader(m_device, m_crVertexShader3D_VS_Material);
            m_vertexShaderMaterial3D.DebugName = "VSBasicMaterial";
            m_pixelShaderMaterial3D = new PixelShader(m_device, m_crPixelShader3D_PS_Material);
            m_pixelShaderMaterial3D.DebugName = "PSBasicMaterial";
            m_vertexShaderMaterial3DTex = new VertexShader(m_device, m_crVertexShader3D_VS_MaterialTex);
            m_vertexShaderMaterial3DTex.DebugName = "VSBasicMaterialTextured";
            m_pixelShaderMaterial3DTex = new PixelShader(m_device, m_crPixelShader3D_PS_MaterialTex);
            m_pixelShaderMaterial3DTex.DebugName = "PSBasicMaterialTextured";

            // The volume shaders use fixed default macro values, so they do not depend on the
            // light counts even though they are rebuilt here.
            strFileName = ShaderEffectVolume.ShaderFileName;
            macro = ShaderEffectVolume.CreateShaderMacros(ShaderEffectVolume.DefaultMacroValues);

            m_crVertexShader3D_VS_Volume = GetShaderFromResource(strFileName, "VS_FirstPass", "vs_4_0", flags, false, macro, EffectFlags.None);
            m_vertexShaderVolume = new VertexShader(m_device, m_crVertexShader3D_VS_Volume);
            m_vertexShaderVolume.DebugName = "VS_FirstPass";

            // Compilation results for the volume pixel shaders are only needed to create the
            // shader objects, so each one is disposed right after use.
            CompilationResult tempClass = null;

            tempClass = GetShaderFromResource(strFileName, "PS_FirstPass", "ps_4_0", flags, false, macro, EffectFlags.None);
            m_pixelShaderVolumeFirstPass = new PixelShader(m_device, tempClass);
            m_pixelShaderVolumeFirstPass.DebugName = "PS_FirstPass";

            DisposeItem<global::SharpDX.D3DCompiler.CompilationResult>(ref tempClass);
            tempClass = GetShaderFromResource(strFileName, "PS_Accum", "ps_4_0", flags, false, macro, EffectFlags.None);
            // The second-pass array is indexed 0 for accumulation, 1 for iso-surface and 2 for
            // maximum intensity; other code selecting a pass relies on these positions.
            m_pixelShaderVolumeSecondPass[0] = new PixelShader(m_device, tempClass);
            m_pixelShaderVolumeSecondPass[0].DebugName = "PS_Accum";

            DisposeItem<global::SharpDX.D3DCompiler.CompilationResult>(ref tempClass);
            tempClass = GetShaderFromResource(strFileName, "PS_IsoSurface", "ps_4_0", flags, false, macro, EffectFlags.None);
            m_pixelShaderVolumeSecondPass[1] = new PixelShader(m_device, tempClass);
            m_pixelShaderVolumeSecondPass[1].DebugName = "PS_IsoSurface";

            DisposeItem<global::SharpDX.D3DCompiler.CompilationResult>(ref tempClass);
            tempClass = GetShaderFromResource(strFileName, "PS_MaxI", "ps_4_0", flags, false, macro, EffectFlags.None);
            m_pixelShaderVolumeSecondPass[2] = new PixelShader(m_device, tempClass);
            m_pixelShaderVolumeSecondPass[2].DebugName = "PS_MaxI";

            DisposeItem<global::SharpDX.D3DCompiler.CompilationResult>(ref tempClass);
        }

        /// <summary>
        /// Rounds size up to the next multiple of 16, as Direct3D 11 requires for constant buffers.
        /// For example, 100 / 16 = 6.25 gives 7 * 16 = 112, while 80 / 16 = 5.0 leaves 80 unchanged
        /// and 0 stays 0.
        /// </summary>
        internal static void IncSizeToMod16(ref int size)
        {
            float div = (float)size / 16.0f;
            int div2 = (int)div;
            if (div != div2)
                size = (div2 + 1) * 16;
        }        

        public override void SetMaterial(Material material)
        {
            // The material is remembered even when it turns out to be disabled.
            m_materialLast = material;
            // A material whose four colours are all empty and whose specular power is zero
            // switches material shading off, and the GPU buffer is left untouched.
            if (material.m_ambientColor == ColorRD.Empty &&
                material.m_diffuseColor == ColorRD.Empty &&
                material.m_emissiveColor == ColorRD.Empty &&
                material.m_specularColor == ColorRD.Empty &&
                material.m_fSpecularPower == 0)
            {
                m_bMaterialEnabled = false;
            }
            else
            {
                m_bMaterialEnabled = true;

                // The material constant buffer is created once, on the first enabled material, and
                // then reused.
                if (m_materialBuffer == null)
                {
                    // The size actually used is the fixed 80 bytes assigned next, which is already
                    // a multiple of 16, so the rounding call leaves it unchanged.
                    int iSize = global::SharpDX.Utilities.SizeOf<ShaderMaterial_buffer>();
                    iSize = 80;
                    IncSizeToMod16(ref iSize);

                    // Default usage without CPU access means the buffer can only be filled through
                    // UpdateSubresource, not by mapping.
                    m_materialBuffer = new Buffer(m_device, iSize, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, iSize);
                }

                ShaderMaterial_buffer mBuffer = new ShaderMaterial_buffer();
                mBuffer.Ambient = RawColor4FromColor(material.m_ambientColor);
                mBuffer.Diffuse = RawColor4FromColor(material.m_diffuseColor);
                mBuffer.Emissive = RawColor4FromColor(material.m_emissiveColor);
                mBuffer.Specular = RawColor4FromColor(material.m_specularColor);
                mBuffer.Power = material.m_fSpecularPower;

                // The whole structure is copied into the buffer on every enabled call, even when
                // the material is unchanged.
                m_context.UpdateSubresource<ShaderMaterial_buffer>(ref mBuffer, m_materialBuffer, 0);
            }
        }

        public override void SetRemoteDeskTopVendorId(int value)
        {
            m_iRemoteDeskTopVendorId = value;
        }

        /// <summary>
        /// Each case edits its own part of the pipeline state; states not listed here are ignored.
        /// </summary>
        public override void SetRenderState(RenderState state, bool value)
        {
            if (state == RenderState.StencilEnable)
            {
                // With no current state, a default description is used; otherwise the current
                // settings are carried over before depth writes are forced on.
                DepthStencilStateDescription dstsD = new DepthStencilStateDescription();
                if (m_stencilState != null)
                    dstsD = m_stencilState.Description;

                dstsD.DepthWriteMask = DepthWriteMask.All;
                DisposeItem<DepthStencilState>(ref m_stencilState);
                if (value)
                {
                    // With stenciling on, the stencil reference value is 1. The depth/stencil view
                    // is created on demand if it is missing or disposed, then bound with the
                    // render target.
                    m_stencilState = CreateStencilState(RenderingEngine11.StencilUsage.UseStencil, dstsD);
                    m_context.OutputMerger.SetDepthStencilState(m_stencilState, 1);
                    if (m_stencilView == null || m_stencilView.IsDisposed)
                        CreateDepthStencilView();

                    m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);
                }
                else
                {
                    // With stenciling off, the reference value is 0, and the depth view stays
                    // bound only if depth testing is still enabled in the carried-over
                    // description.
                    m_stencilState = CreateStencilState(RenderingEngine11.StencilUsage.DoNotUseStencil, dstsD);
                    m_context.OutputMerger.SetDepthStencilState(m_stencilState, 0);
                    if (dstsD.IsDepthEnabled)
                    {
                        if (m_stencilView == null || m_stencilView.IsDisposed)
                            CreateDepthStencilView();

                        m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);
                    }
                    else
                        m_context.OutputMerger.SetRenderTargets(m_renderView);
                }
            }
            else if (state == RenderState.ZWriteEnable || state == RenderState.ZEnable)
            {
                // A fresh description starts with full depth writes, and the stencil settings and
                // depth comparison are copied from the current state so toggling depth does not
                // lose them.
                DepthStencilStateDescription dstsD = new DepthStencilStateDescription();
                dstsD.DepthWriteMask = DepthWriteMask.All;
                if (m_stencilState != null)
                {
                    DepthStencilStateDescription dstsD2 = m_stencilState.Description;
                    dstsD.BackFace = dstsD2.BackFace;
                    dstsD.DepthComparison = dstsD2.DepthComparison;
                    dstsD.FrontFace = dstsD2.FrontFace;
                    dstsD.IsStencilEnabled = dstsD2.IsStencilEnabled;
                    dstsD.StencilReadMask = dstsD2.StencilReadMask;
                    dstsD.StencilWriteMask = dstsD2.StencilWriteMask;
                    DisposeItem<DepthStencilState>(ref m_stencilState);
                }
                // The description is passed by reference together with the on/off choice; the
                // depth state itself is set in that helper.
                UpdateDepthStencilToOutputMerger(ref dstsD, value ? ZBufferType.UseZBuffer : ZBufferType.DoNotUseZBuffer);
                // Turning depth on binds the depth/stencil view, creating it if needed. Turning it
                // off binds only the render target.
                if (value)
                {
                    if (m_stencilView == null || m_stencilView.IsDisposed)
                        CreateDepthStencilView();
                    m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);
                }
                else
                {
                    m_context.OutputMerger.SetRenderTargets(m_renderView);
                }

                // Depth clipping follows the same flag, and the rasterizer state is marked for
                // rebuild.
                m_rsDesc.IsDepthClipEnabled = value;
                m_bRasterizerStateChanged = true;
            }
            else if (state == RenderState.MultisampleAntialias)
            {
                // Line smoothing and multisampling are exclusive, chosen by m_bQLAA. Without it,
                // line antialiasing follows value and multisampling is off. With it, multisampling
                // is on only when value is true and the factor exceeds 1, so factor 4 enables it
                // and factor 1 enables neither.
                m_rsDesc.IsAntialiasedLineEnabled = (value && !m_bQLAA);
                m_rsDesc.IsMultisampleEnabled = (m_uiAntiAliasFactor > 1 & value && m_bQLAA);
                // The recorded mode is MultiSampleAntialias only when multisampling ended up
                // enabled, and AntialiasedLine in every other case, including value false.
                m_AntiAliasState = (m_rsDesc.IsMultisampleEnabled ? AntialiasState.MultiSampleAntialias : AntialiasState.AntialiasedLine);

                m_bRasterizerStateChanged = true;
            }
            else if (state == RenderState.AlphaBlendEnable)
            {
                // CheckBlendState runs first so the description is usable before it is edited. The
                // blend state object is recreated at once, and only when the flag actually
                // changes.
                m_blendStateDescription = CheckBlendState(m_blendStateDescription);
                if (m_blendStateDescription.RenderTarget[0].IsBlendEnabled != value)
                {
                    m_blendStateDescription.RenderTarget[0].IsBlendEnabled = value;
                    if ((m_blendState != null)) m_blendState.Dispose();

                    m_blendState = new BlendState(m_device, m_blendStateDescription);
                    m_bBlendStateChanged = true;
                }
            }
            else if (state == RenderState.SeparateAlphaBlendEnable)
            {
                m_blendStateDescription = CheckBlendState(m_blendStateDescription);
                // Independent blending is handled like alpha blending: the state object is
                // recreated immediately, but only on a real change.
                if (m_blendStateDescription.IndependentBlendEnable != value)
                {
                    m_blendStateDescription.IndependentBlendEnable = value;
                    if ((m_blendState != null)) m_blendState.Dispose();

                    m_blendState = new BlendState(m_device, m_blendStateDescription);
                    m_bBlendStateChanged = true;
                }
            }
            else if (state == RenderState.AntialiasedLineEnable)
            {
                // Same rule as MultisampleAntialias: both states share one antialiasing decision.
                m_rsDesc.IsAntialiasedLineEnabled = (value && !m_bQLAA);
                m_rsDesc.IsMultisampleEnabled = (m_uiAntiAliasFactor > 1 & value && m_bQLAA);
                m_AntiAliasState = (m_rsDesc.IsMultisampleEnabled ? AntialiasState.MultiSampleAntialias : AntialiasState.AntialiasedLine);
                m_bRasterizerStateChanged = true;
            }
            else if (state == RenderState.SpecularEnable)
            {
                // Only the field is stored; no pipeline object changes here.
                m_bSpecularEnabled = value;
            }
        }

        /// <summary>
        /// The integer is cast straight to the SharpDX blend enums, so callers must pass those enum
        /// values. The flag is OR-ed, so an earlier pending change is not cleared by a later no-op.
        /// Only the description changes here; the blend state object is not rebuilt.
        /// </summary>
        public override void SetRenderState(RenderState state, int value)
        {
            m_blendStateDescription = CheckBlendState(m_blendStateDescription);
            switch (state)
            {
                case RenderState.BlendOperation:
                    BlendOperation blendOp = (BlendOperation)value;
                    m_bBlendStateChanged |= m_blendStateDescription.RenderTarget[0].BlendOperation != blendOp;
                    m_blendStateDescription.RenderTarget[0].BlendOperation = blendOp;
                    break;
                case RenderState.SourceBlend:
                    BlendOption so = (BlendOption)value;
                    m_bBlendStateChanged |= m_blendStateDescription.RenderTarget[0].SourceBlend != so;
                    m_blendStateDescription.RenderTarget[0].SourceBlend = so;
                    break;
                case RenderState.DestinationBlend:
                    BlendOption doo = (BlendOption)value;
                    m_bBlendStateChanged |= m_blendStateDescription.RenderTarget[0].DestinationBlend != doo;
                    m_blendStateDescription.RenderTarget[0].DestinationBlend = doo;
                    break;
                case RenderState.SourceBlendAlpha:
                    BlendOption sa = (BlendOption)value;
                    m_bBlendStateChanged |= m_blendStateDescription.RenderTarget[0].SourceAlphaBlend != sa;
                    m_blendStateDescription.RenderTarget[0].SourceAlphaBlend = sa;
                    break;
                case RenderState.DestinationBlendAlpha:
                    BlendOption da = (BlendOption)value; 
                    m_bBlendStateChanged |= m_blendStateDescription.RenderTarget[0].DestinationAlphaBlend != da; 
                    m_blendStateDescription.RenderTarget[0].DestinationAlphaBlend = da;
                    break;
                case RenderState.BlendOperationAlpha:
                    BlendOperation ba = (BlendOperation)value;
                    m_bBlendStateChanged |= m_blendStateDescription.RenderTarget[0].AlphaBlendOperation != ba;
                    m_blendStateDescription.RenderTarget[0].AlphaBlendOperation = ba;
                    break;
                // Ambient is accepted and ignored.
                case RenderState.Ambient:
                    break;
                // The value is stored as a bitmask of enabled clip planes.
                case RenderState.ClipPlaneEnable:
                    m_i3DClipPlaneMask = value;
                    break;
            }
        }

        /// <summary>
        /// Float-valued render states are accepted but have no effect.
        /// </summary>
        public override void SetRenderState(RenderState state, float value)
        {
        }
    }
}
