/*
 * Turns scene lights and materials into Direct3D 11 constant buffers, compiled shaders and
 * pipeline state for the rendering engine. SetLighting sorts the enabled lights into directional
 * and point arrays and stores their counts. It then calls CreateMaterialShaders, which recompiles
 * the material and volume shaders with those counts as macros when any count has grown. Finally it
 * uploads each array into a dynamic constant buffer bound to slot 7 or 8 of both the vertex and
 * pixel stages. SetMaterial writes material colours into a fixed 80-byte buffer, and the
 * SetRenderState overloads edit depth-stencil, rasterizer and blend descriptions, raising change
 * flags instead of always rebuilding state objects.
 */
using System;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Shaders11;
using ElvaRo.WPF.BindableCharting;
using SharpDX;
using SharpDX.Mathematics.Interop;
using SharpDX.Direct3D11;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using BlendOption = SharpDX.Direct3D11.BlendOption;
using BlendOperation = SharpDX.Direct3D11.BlendOperation;
using Light3DType = ElvaRo.RenderingDefinitions.LightType;

namespace ElvaRo.RenderingEngine11
{
  internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
  {
    public override void SetLighting(RDLight3DList lights, Vector3 cameraLocation)
    {
        // A null or empty list only zeroes the light counts in the per-object buffer. The GPU
        // light buffers, the compiled shaders and the stored m_iDirLightCount/m_iPointLightCount
        // are left as they were.
        if (lights == null || lights.Count < 1)
        {
          m_listLights.Clear();
          m_bufferPerObject3D.DirectionalLightCount = 0;
          m_bufferPerObject3D.PointLightCount = 0;
          return;
        }

        // The camera location is stored before UpdateConstantBufferPerRender runs, and it is used
        // again below for lights flagged m_bLocationFromCamera.
        m_eyePosition = cameraLocation;

        this.UpdateConstantBufferPerRender();

        m_listLights.Clear();

        int iCount = lights.Count;
        // Both arrays are sized for the worst case, where every light is of one kind. They are
        // trimmed to the number actually filled before upload.
        DirectionalLights3D_buffer[] ldl = new DirectionalLights3D_buffer[iCount];
        PointLights3D_buffer[] lpl = new PointLights3D_buffer[iCount];
        int iDirLight = 0;
        int iPointLight = 0;
        SharpDX.Mathematics.Interop.RawColor4 colorD;
        SharpDX.Mathematics.Interop.RawColor4 colorS;

        foreach (Light3D l3d in lights)
        {
          // Disabled lights are skipped entirely, so they count toward neither array nor
          // m_listLights.
          if (l3d.m_bEnabled)
          {
            colorD = RenderingEngineBase.RawColor4FromColor(l3d.m_diffuseColor);
            colorS = RenderingEngineBase.RawColor4FromColor(l3d.m_specularColor);

            if (l3d.m_type == Light3DType.Directional)
            {
              Vector4 dl = new Vector4();
              // The direction runs from the light's origin to its target, with w = 0. For example,
              // location (0,0,10) and target (0,0,0) give (0,0,-10), which normalizes to (0,0,-1).
              // When the light follows the camera, the camera position replaces the light's
              // location.
              if (l3d.m_bLocationFromCamera)
                dl = new Vector4((float)(l3d.m_target.X - cameraLocation.X),
                                 (float)(l3d.m_target.Y - cameraLocation.Y),
                                 (float)(l3d.m_target.Z - cameraLocation.Z), 0.0f);
              else
                dl = new Vector4((float)(l3d.m_target.X - l3d.m_location.X),
                                 (float)(l3d.m_target.Y - l3d.m_location.Y),
                                 (float)(l3d.m_target.Z - l3d.m_location.Z), 0.0f);
              dl.Normalize();
              ldl[iDirLight] = new DirectionalLights3D_buffer();
              ldl[iDirLight].DirectionalLightDirection = dl;
              ldl[iDirLight].DirectionalLightDiffuseColor = colorD;
              ldl[iDirLight].DirectionalLightSpecularColor = colorS;
              iDirLight++;
            }
            else
            {
              PointLights3D_buffer pl;
             
              pl = new PointLights3D_buffer();
              // If all three attenuation terms are zero, the constant term is set to 1 so the
              // shader never receives an all-zero attenuation. Otherwise the given terms are
              // copied unchanged.
              if (l3d.m_dAttn0 == 0 && l3d.m_dAttn1 == 0 && l3d.m_dAttn2 == 0)
                pl.PointLightAttn012.X = 1.0f;
              else
                pl.PointLightAttn012.X = (float)l3d.m_dAttn0;
              pl.PointLightAttn012.Y = (float)l3d.m_dAttn1;
              pl.PointLightAttn012.Z = (float)l3d.m_dAttn2;

             
              pl.PointLightDiffuseColor = colorD;

              // A camera-attached point light sits exactly at the camera position; its own
              // m_location is ignored.
              if (l3d.m_bLocationFromCamera)
              {
                pl.PointLightPosition.X = cameraLocation.X;
                pl.PointLightPosition.Y = cameraLocation.Y;
                pl.PointLightPosition.Z = cameraLocation.Z;
              }
              else
              {
                pl.PointLightPosition.X = (float)l3d.m_location.X;
                pl.PointLightPosition.Y = (float)l3d.m_location.Y;
                pl.PointLightPosition.Z = (float)l3d.m_location.Z;
              }
              pl.PointLightSpecularColor = colorS;

              lpl[iPointLight] = pl;

              iPointLight++;
            }
            // m_listLights ends up holding only the enabled lights, in input order, with both
            // kinds mixed.
            m_listLights.Add(l3d);
          }
        }



        // The counts go both into the per-object constant buffer and into the fields that
        // CreateMaterialShaders compares. They must be set before that call so recompilation sees
        // the new counts.
        m_bufferPerObject3D.DirectionalLightCount = iDirLight;
        m_bufferPerObject3D.PointLightCount = iPointLight;
        m_iDirLightCount = iDirLight;
        m_iPointLightCount = iPointLight;

        CreateMaterialShaders();
    
      {
        int size = 0;
        DataStream dsWriter;
        // Each kind is uploaded only when at least one light of that kind exists. Otherwise the
        // buffer previously bound to that slot stays bound.
        if (0 < iDirLight)
        {
          // Trimming makes WriteRange write exactly iDirLight elements. The 48-byte stride must
          // match the layout of DirectionalLights3D_buffer, and the total is rounded up to a
          // 16-byte multiple as constant buffers require.
          Array.Resize<DirectionalLights3D_buffer>(ref ldl, iDirLight);
          size = 48 * iDirLight;
          IncSizeToMod16(ref size);

          // The buffer is recreated only when the required byte size changes. The same light count
          // therefore reuses the existing dynamic buffer.
          if (m_bufferDirectionalLights == null || m_bufferDirectionalLights.Description.SizeInBytes != size)
          {
            RenderingEngineBase.DisposeItem<SharpDX.Direct3D11.Buffer>(ref m_bufferDirectionalLights);

            m_bufferDirectionalLights = new SharpDX.Direct3D11.Buffer(m_device, size,
              SharpDX.Direct3D11.ResourceUsage.Dynamic
              , SharpDX.Direct3D11.BindFlags.ConstantBuffer,
              SharpDX.Direct3D11.CpuAccessFlags.Write,
              SharpDX.Direct3D11.ResourceOptionFlags.None,
              size);
          }

          // The map, write and unmap sequence is locked on the device context. WriteDiscard hands
          // back fresh memory, so the previous contents need not be preserved.
          lock (m_context)
          {
            m_context.MapSubresource(m_bufferDirectionalLights, 0, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out dsWriter);
            dsWriter.WriteRange<DirectionalLights3D_buffer>(ldl);
            m_context.UnmapSubresource(m_bufferDirectionalLights, 0);
          }
          dsWriter.Dispose();
          // Directional lights are bound to constant buffer slot 7 for both the vertex and pixel
          // shaders.
          m_context.VertexShader.SetConstantBuffer(7, m_bufferDirectionalLights);
          m_context.PixelShader.SetConstantBuffer(7, m_bufferDirectionalLights);
        }
        if (0 < iPointLight)
        {
          // Same steps as for directional lights, with a 64-byte stride per point light and slot
          // 8.
          Array.Resize<PointLights3D_buffer>(ref lpl, iPointLight);
          size = 64 * iPointLight;
          IncSizeToMod16(ref size);

          if (m_bufferPointLights == null || m_bufferPointLights.Description.SizeInBytes != size)
          {
            RenderingEngineBase.DisposeItem<SharpDX.Direct3D11.Buffer>(ref m_bufferPointLights);

            m_bufferPointLights = new SharpDX.Direct3D11.Buffer(m_device, size,
              SharpDX.Direct3D11.ResourceUsage.Dynamic
              , SharpDX.Direct3D11.BindFlags.ConstantBuffer,
              SharpDX.Direct3D11.CpuAccessFlags.Write,
              SharpDX.Direct3D11.ResourceOptionFlags.None,
              size);
          }

          lock (m_context)
          {
            m_context.MapSubresource(m_bufferPointLights, 0, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out dsWriter);
            dsWriter.WriteRange<PointLights3D_buffer>(lpl);
            m_context.UnmapSubresource(m_bufferPointLights, 0);
          }
          dsWriter.Dispose();

          
          m_context.VertexShader.SetConstantBuffer(8, m_bufferPointLights);
          m_context.PixelShader.SetConstantBuffer(8, m_bufferPointLights);
        }
      }
    }


    private void CreateMaterialShaders()
    {
      // Shaders are recompiled only on the first call or when some count exceeds the value last
      // compiled for. Shrinking reuses larger shaders. For example, after compiling for 3
      // directional and 0 point lights, a request for 1 directional and 2 point lights recompiles,
      // because the point count grew, and records 1 and 2 as the new baseline.
      if (m_iContourStepCount <= m_iPrevCSC &&
          m_iDirLightCount <= m_iPrevDLC &&
          m_iPointLightCount <= m_iPrevPLC)
      {
        if (m_bMaterialShadersInitialized)
          return;
      }
      // The previous counts are recorded before compiling, so they always describe the shaders
      // that are about to be built.
      m_bMaterialShadersInitialized = true;

      m_iPrevCSC = m_iContourStepCount;
      m_iPrevDLC = m_iDirLightCount;
      m_iPrevPLC = m_iPointLightCount;
      
      // Every compiled result and shader object is released before rebuilding, including the
      // volume shaders, which are rebuilt in the same pass.
      RenderingEngineBase.DisposeItem<SharpDX.D3DCompiler.CompilationResult>(ref m_crVertexShader3D_VS_Material);
      RenderingEngineBase.DisposeItem<SharpDX.D3DCompiler.CompilationResult>(ref m_crVertexShader3D_VS_MaterialTex);


      RenderingEngineBase.DisposeItem<SharpDX.D3DCompiler.CompilationResult>(ref m_crPixelShader3D_PS_Material);
      RenderingEngineBase.DisposeItem<SharpDX.D3DCompiler.CompilationResult>(ref m_crPixelShader3D_PS_MaterialTex);

      RenderingEngineBase.DisposeItem<SharpDX.Direct3D11.VertexShader>(ref m_vertexShaderMaterial3D);
      RenderingEngineBase.DisposeItem<SharpDX.Direct3D11.VertexShader>(ref m_vertexShaderMaterial3DTex);
      RenderingEngineBase.DisposeItem<SharpDX.Direct3D11.VertexShader>(ref m_vertexShaderVolume);

      RenderingEngineBase.DisposeItem<SharpDX.Direct3D11.PixelShader>(ref m_pixelShaderMaterial3D);
      RenderingEngineBase.DisposeItem<SharpDX.Direct3D11.PixelShader>(ref m_pixelShaderMaterial3DTex);
      RenderingEngineBase.DisposeItem<SharpDX.Direct3D11.PixelShader>(ref m_pixelShaderVolumeFirstPass);
      RenderingEngineBase.DisposeItem<SharpDX.Direct3D11.PixelShader>(ref m_pixelShaderVolumeSecondPass[0]);
      RenderingEngineBase.DisposeItem<SharpDX.Direct3D11.PixelShader>(ref m_pixelShaderVolumeSecondPass[1]);
      RenderingEngineBase.DisposeItem<SharpDX.Direct3D11.PixelShader>(ref m_pixelShaderVolumeSecondPass[2]);


      // The contour step, directional light, point light and circle sector counts become
      // preprocessor macros for the basic effect. These are the values the per-object buffer
      // counts and the slot 7 and 8 array sizes relate to.
      ShaderMacro[] sm = ShaderEffectBasic.CreateShaderMacros(new int[] { m_iContourStepCount, m_iDirLightCount, m_iPointLightCount, m_iCircleSectorsCount});
      string s = ShaderEffectBasic.ShaderFileName;
      ShaderFlags sf = ShaderFlags.None;
      m_crVertexShader3D_VS_Material = GetShaderFromResource(s, "VSBasicMaterial", "vs_4_0", sf, false, sm);
      m_crPixelShader3D_PS_Material = GetShaderFromResource(s, "PSBasicMaterial", "ps_4_0", sf, false, sm);
      m_crVertexShader3D_VS_MaterialTex = GetShaderFromResource(s, "VSBasicMaterialTextured", "vs_4_0", sf, false, sm);
      m_crPixelShader3D_PS_MaterialTex = GetShaderFromResource(s, "PSBasicMaterialTextured", "ps_4_0", sf, false, sm);

      m_vertexShaderMaterial3D = new SharpDX.Direct3D11.VertexShader(m_device, m_crVertexShader3D_VS_Material);
      m_vertexShaderMaterial3D.DebugName = "VSBasicMaterial";

      m_pixelShaderMaterial3D = new SharpDX.Direct3D11.PixelShader(m_device, m_crPixelShader3D_PS_Material);
      m_pixelShaderMaterial3D.DebugName = "PSBasicMaterial";

      m_vertexShaderMaterial3DTex = new SharpDX.Direct3D11.VertexShader(m_device, m_crVertexShader3D_VS_MaterialTex);
      m_vertexShaderMaterial3DTex.DebugName = "VSBasicMaterialTextured";

      m_pixelShaderMaterial3DTex = new SharpDX.Direct3D11.PixelShader(m_device, m_crPixelShader3D_PS_MaterialTex);
      m_pixelShaderMaterial3DTex.DebugName = "PSBasicMaterialTextured";




      s = ShaderEffectVolume.ShaderFileName;
      // The volume shaders use their own default macro values and do not depend on the light
      // counts.
      sm = ShaderEffectVolume.CreateShaderMacros(ShaderEffectVolume.DefaultMacroValues);
      m_crVertexShader3D_VS_Volume = GetShaderFromResource(s, "VS_FirstPass", "vs_4_0", sf, false, sm);
      m_vertexShaderVolume = new SharpDX.Direct3D11.VertexShader(m_device, m_crVertexShader3D_VS_Volume);
      m_vertexShaderVolume.DebugName = "VS_FirstPass";


      // Each volume pixel shader's compiled bytecode is released right after its shader object is
      // created; only the shader objects are kept.
      SharpDX.D3DCompiler.CompilationResult cr = null;
      cr = GetShaderFromResource(s, "PS_FirstPass", "ps_4_0", sf, false, sm);
      m_pixelShaderVolumeFirstPass = new SharpDX.Direct3D11.PixelShader(m_device, cr);
      m_pixelShaderVolumeFirstPass.DebugName = "PS_FirstPass";
      RenderingEngineBase.DisposeItem<SharpDX.D3DCompiler.CompilationResult>(ref cr);
      cr = GetShaderFromResource(s, "PS_Accum", "ps_4_0", sf, false, sm);
      // Index 0, 1 and 2 of m_pixelShaderVolumeSecondPass hold the accumulation, iso-surface and
      // maximum-intensity pixel shaders, in that order.
      m_pixelShaderVolumeSecondPass[0] = new SharpDX.Direct3D11.PixelShader(m_device, cr);
      m_pixelShaderVolumeSecondPass[0].DebugName = "PS_Accum";
      RenderingEngineBase.DisposeItem<SharpDX.D3DCompiler.CompilationResult>(ref cr);
      cr = GetShaderFromResource(s, "PS_IsoSurface", "ps_4_0", sf, false, sm);
      m_pixelShaderVolumeSecondPass[1] = new SharpDX.Direct3D11.PixelShader(m_device, cr);
      m_pixelShaderVolumeSecondPass[1].DebugName = "PS_IsoSurface";
      RenderingEngineBase.DisposeItem<SharpDX.D3DCompiler.CompilationResult>(ref cr);
      cr = GetShaderFromResource(s, "PS_MaxI", "ps_4_0", sf, false, sm);
      m_pixelShaderVolumeSecondPass[2] = new SharpDX.Direct3D11.PixelShader(m_device, cr);
      m_pixelShaderVolumeSecondPass[2].DebugName = "PS_MaxI";
      RenderingEngineBase.DisposeItem<SharpDX.D3DCompiler.CompilationResult>(ref cr);      
    }


    /// <summary>
    /// Rounds size up to the next multiple of 16 and leaves exact multiples alone. For example, 20
    /// / 16 = 1.25 truncates to 1, so size becomes 32, while 144 / 16 = 9 leaves 144 unchanged and
    /// 0 stays 0.
    /// </summary>
    internal static void IncSizeToMod16(ref int size)
    {
      float fConvert = size / 16.0f;
      int iConvert = (int)fConvert;
      float fTruncated = iConvert;

      if (fTruncated != fConvert)
      {
        size = (iConvert + 1) * 16;
      }
    }



    public override void SetMaterial(ElvaRo.RenderingEngine.RenderingEngineBase.Material material)
    {
      // The material is remembered even when it turns out to be empty.
      m_materialLast = material;
      // A material with every colour empty and zero specular power switches material lighting off.
      // The material buffer is then left untouched.
      if (material.m_ambientColor == ColorRD.Empty &&
          material.m_diffuseColor == ColorRD.Empty &&
          material.m_emissiveColor == ColorRD.Empty &&
          material.m_specularColor == ColorRD.Empty &&
          material.m_fSpecularPower == 0)
      {
        m_bMaterialEnabled = false;
        return;
      }

      m_bMaterialEnabled = true;

      if (m_materialBuffer == null)
      {
        // The measured struct size is overridden by a fixed 80 bytes, already a multiple of 16.
        // The buffer is created once and reused for every later material.
        int iSize = SharpDX.Utilities.SizeOf<ShaderMaterial_buffer>();
        iSize = 80;

        RenderingEngine11.IncSizeToMod16(ref iSize);
        m_materialBuffer = new SharpDX.Direct3D11.Buffer(m_device, iSize, SharpDX.Direct3D11.ResourceUsage.Default,
          SharpDX.Direct3D11.BindFlags.ConstantBuffer, SharpDX.Direct3D11.CpuAccessFlags.None, SharpDX.Direct3D11.ResourceOptionFlags.None, iSize);

      }

      ShaderMaterial_buffer smb = new ShaderMaterial_buffer();
      smb.Ambient = RenderingEngineBase.RawColor4FromColor(material.m_ambientColor);
      smb.Diffuse = RenderingEngineBase.RawColor4FromColor(material.m_diffuseColor);
      smb.Emissive = RenderingEngineBase.RawColor4FromColor(material.m_emissiveColor);
      smb.Specular = RenderingEngineBase.RawColor4FromColor(material.m_specularColor);
      smb.Power = material.m_fSpecularPower;

      // The buffer uses default usage with no CPU access, so it is filled through
      // UpdateSubresource rather than by mapping.
      m_context.UpdateSubresource<ShaderMaterial_buffer>(ref smb, m_materialBuffer);
    }



    public override void SetRemoteDeskTopVendorId(int value)
    {
      m_iRemoteDeskTopVendorId = value;
    }

    public override void SetRenderState(RenderState state, bool value)
    {
      // Stencil toggling starts from the current depth-stencil description, when one exists, and
      // always forces full depth writes. It then replaces the state object.
      if (state == RenderState.StencilEnable)
      {
        SharpDX.Direct3D11.DepthStencilStateDescription dssd = new SharpDX.Direct3D11.DepthStencilStateDescription();
        if (m_stencilState != null)
        {
          dssd = m_stencilState.Description;
        }

        dssd.DepthWriteMask = DepthWriteMask.All;

        RenderingEngineBase.DisposeItem<SharpDX.Direct3D11.DepthStencilState>(ref m_stencilState);
        if (value)
        {
          m_stencilState = CreateStencilState(StencilUsage.UseStencil, dssd);

          // With stencil on, the stencil reference value is 1 and the depth-stencil view is bound,
          // created first if it is missing or disposed.
          m_context.OutputMerger.SetDepthStencilState(m_stencilState, 1);

          if (m_stencilView == null || m_stencilView.IsDisposed)
            CreateDepthStencilView();

          m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);
        }
        else
        {
          m_stencilState = CreateStencilState(StencilUsage.DoNotUseStencil, dssd);


          // With stencil off, the reference value is 0, and the depth view is bound only if depth
          // testing is enabled in the copied description.
          m_context.OutputMerger.SetDepthStencilState(m_stencilState, 0);

          if (dssd.IsDepthEnabled)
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
        // ZWriteEnable and ZEnable are handled identically. The stencil settings and depth
        // comparison are carried over from the current state, while IsDepthEnabled starts from the
        // description's default.
        SharpDX.Direct3D11.DepthStencilStateDescription dssd = new SharpDX.Direct3D11.DepthStencilStateDescription();
        dssd.DepthWriteMask = DepthWriteMask.All;
        if (m_stencilState != null)
        {
          SharpDX.Direct3D11.DepthStencilStateDescription temp = m_stencilState.Description;
          dssd.BackFace = temp.BackFace;
          dssd.DepthComparison = temp.DepthComparison;
          dssd.FrontFace = temp.FrontFace;
          dssd.IsStencilEnabled = temp.IsStencilEnabled;
          dssd.StencilReadMask = temp.StencilReadMask;
          dssd.StencilWriteMask = temp.StencilWriteMask;

          RenderingEngineBase.DisposeItem<SharpDX.Direct3D11.DepthStencilState>(ref m_stencilState);
        }
        // true requests a writable depth buffer and false requests none; the render targets bound
        // below match that choice.
        UpdateDepthStencilToOutputMerger(ref dssd, value ? ZBufferType.Write : ZBufferType.None);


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
        // Depth clipping follows the same flag. Only the rasterizer description is edited here,
        // and the change flag marks it for rebuilding.
        m_rsDesc.IsDepthClipEnabled = value;
        m_bRasterizerStateChanged = true;
      }
      else if (state == RenderState.MultisampleAntialias)
      {
        // m_bQLAA selects the antialiasing kind. For example, with factor 4 and m_bQLAA true,
        // enabling turns multisampling on and line antialiasing off, giving state Multisample.
        // With m_bQLAA false, line antialiasing goes on and the state stays Off.
        m_rsDesc.IsAntialiasedLineEnabled = value == true && !m_bQLAA ? true : false;
        m_rsDesc.IsMultisampleEnabled = m_uiAntiAliasFactor > 1 && value == true && m_bQLAA;
        m_AntiAliasState = (bool)m_rsDesc.IsMultisampleEnabled ? AntialiasState.Multisample : AntialiasState.Off;
        m_bRasterizerStateChanged = true;
      }
      else if (state == RenderState.AlphaBlendEnable)
      {
        m_blendStateDescription = CheckBlendState(m_blendStateDescription);
        // A new BlendState is created only when the enable flag actually changes, and the old one
        // is disposed first.
        if (m_blendStateDescription.RenderTarget[0].IsBlendEnabled != value)
        {
          m_blendStateDescription.RenderTarget[0].IsBlendEnabled = value;
          if (m_blendState != null) m_blendState.Dispose();
          m_blendState = new BlendState(m_device, m_blendStateDescription);
          m_bBlendStateChanged = true;
        }
      }
      else if (state == RenderState.SeparateAlphaBlendEnable)
      {
        
        m_blendStateDescription = CheckBlendState(m_blendStateDescription);
        // Same pattern for independent per-target blending.
        if (m_blendStateDescription.IndependentBlendEnable != value)
        {
          m_blendStateDescription.IndependentBlendEnable = value;
          if (m_blendState != null) m_blendState.Dispose();
          m_blendState = new BlendState(m_device, m_blendStateDescription);
          m_bBlendStateChanged = true;
        }
      }
      else if (state == RenderState.AntialiasedLineEnable)
      {
        // Handled exactly like MultisampleAntialias.
        m_rsDesc.IsAntialiasedLineEnabled = value == true && !m_bQLAA ? true : false;
        m_rsDesc.IsMultisampleEnabled = m_uiAntiAliasFactor > 1 && value == true && m_bQLAA;
        m_AntiAliasState = (bool)m_rsDesc.IsMultisampleEnabled ? AntialiasState.Multisample : AntialiasState.Off;
        m_bRasterizerStateChanged = true;
      }
      else if (state == RenderState.SpecularEnable)
      {
        m_bSpecularEnabled = value;
      }
      else if (state == RenderState.Lighting)
      {
      }
    }

    public override void SetRenderState(RenderState state, int value)
    {
      // Integer states edit only render target 0 of the blend description. The values are cast
      // straight to SharpDX blend enums, so callers must pass their numeric values.
      m_blendStateDescription = CheckBlendState(m_blendStateDescription);

      if (state == RenderState.SourceBlend)
      {
        BlendOption source = (BlendOption)value;

        {
          // The flag is OR-ed, so a change recorded earlier is never cleared by a later call that
          // sets an unchanged value. No BlendState object is created in this overload.
          m_bBlendStateChanged |= !(m_blendStateDescription.RenderTarget[0].SourceBlend == source);
          m_blendStateDescription.RenderTarget[0].SourceBlend = source;
        }
      }
      else if (state == RenderState.DestinationBlend)
      {
        BlendOption destination = (BlendOption)value;

        {
          m_bBlendStateChanged |= !(m_blendStateDescription.RenderTarget[0].DestinationBlend == destination);
          m_blendStateDescription.RenderTarget[0].DestinationBlend = destination;
        }
      }
      else if (state == RenderState.BlendOperation)
      {
        BlendOperation bop = (BlendOperation)value;

        {
          m_bBlendStateChanged |= !(m_blendStateDescription.RenderTarget[0].BlendOperation == bop);
          m_blendStateDescription.RenderTarget[0].BlendOperation = bop;
        }
      }
      else if (state == RenderState.SourceBlendAlpha)
      {
        BlendOption source = (BlendOption)value;

        {
          m_bBlendStateChanged |= !(m_blendStateDescription.RenderTarget[0].SourceAlphaBlend == source);
          m_blendStateDescription.RenderTarget[0].SourceAlphaBlend = source;
        }
      }
      else if (state == RenderState.DestinationBlendAlpha)
      {
        BlendOption destination = (BlendOption)value;

        {
          m_bBlendStateChanged |= !(m_blendStateDescription.RenderTarget[0].DestinationAlphaBlend == destination);
          m_blendStateDescription.RenderTarget[0].DestinationAlphaBlend = destination;
        }
      }
      else if (state == RenderState.BlendOperationAlpha)
      {
        BlendOperation bop = (BlendOperation)value;

        {
          m_bBlendStateChanged |= !(m_blendStateDescription.RenderTarget[0].AlphaBlendOperation == bop);
          m_blendStateDescription.RenderTarget[0].AlphaBlendOperation = bop;
        }
      }
      else if (state == RenderState.ClipPlaneEnable)
      {
        // The clip-plane value is stored as a mask as given.
        m_i3DClipPlaneMask = value;
      }
    }

    public override void SetRenderState(RenderState state, float value)
    {      
    }
  }

}
