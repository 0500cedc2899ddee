/*
 * Builds and switches Direct3D 11 pipeline objects for the engine: it recompiles the shader set
 * when the constant-buffer layout grows, uploads material constants, turns RenderParam requests
 * into depth-stencil, rasterizer, blend and sampler states, and changes the active render target.
 * Depth-stencil states and render targets are bound at once through the device context's output
 * merger. Rasterizer changes and most blend changes only edit the stored descriptions
 * (m_D3DRasterizerStateDesc, m_BlendStateDescription) and raise m_bRecreateRasterizerState or
 * m_bBlendStateUpdated; nothing here creates those states from the edited descriptions. The active
 * render target is tracked both as m_ActiveRenderTargetItem and as an entry in m_SurfaceCollection
 * whose id is replaced on each switch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Globalization;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.D3DCompiler;
using Device = SharpDX.Direct3D11.Device;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using System.Runtime.ConstrainedExecution;
namespace ElvaRo.RenderingEngines
{
    internal partial class DxDirect3D11RenderingEngine : RenderingEngineBase, IDxDirect3DRenderingEngine
    {
        
        //Recompiles the shaders when the constant buffer layout grows
        private void UpdateMaterial()
        {
            // Recompiles only when the current size, use count or shadow levels exceed the
            // recorded ones, or when the reset flag is still false (as on the first call).
            // Example: recorded size 64, new size 96 goes on to compile and records 96; a later
            // call with 80 returns here. Once past this check, all three recorded values are
            // overwritten with the current ones, so a value that shrank while another grew is
            // recorded at its smaller size.
            if (m_ConstBuff_Size <= m_ColorAndImprintBuff_LastSize && m_ConstBuff_Use <= m_ColorAndImprintBuff_LastUse && m_Font_Shadow_Levels <= m_ColorAndImprintBuff_Last_FSL && m_bColorAndImprintBuff_ResetBuffer)
            {
                return;
            }
            else
            {
                m_bColorAndImprintBuff_ResetBuffer = true;
                m_ColorAndImprintBuff_LastSize = m_ConstBuff_Size;
                m_ColorAndImprintBuff_LastUse = m_ConstBuff_Use;
                m_ColorAndImprintBuff_Last_FSL = m_Font_Shadow_Levels;
            }
            // Every shader object and stored bytecode of the first group is disposed before it is
            // replaced; m_ExecScanion_PS must hold at least three slots.
            RemoveAndDispose<CompilationResult>(ref bcMasterVS);
            RemoveAndDispose<CompilationResult>(ref bcMasterVSBlackAndWh);
            RemoveAndDispose<CompilationResult>(ref bcSwapVS);
            RemoveAndDispose<CompilationResult>(ref bcSwapVSBlackAndWh);

            RemoveAndDispose(ref m_master_VS);
            RemoveAndDispose(ref m_master_VS_back);
            RemoveAndDispose(ref m_master_PS);
            RemoveAndDispose(ref m_master_PS_back);
            RemoveAndDispose(ref m_Exec_VS);
            RemoveAndDispose(ref m_Serie_PS);
            RemoveAndDispose(ref m_ExecScanion_PS[0]);
            RemoveAndDispose(ref m_ExecScanion_PS[1]);
            RemoveAndDispose(ref m_ExecScanion_PS[2]);

            // The macros carry the buffer sizes into the shader source;
            // m_ColorAndImprintBuff_Last_FSL_S2 is passed as well but is not updated by this
            // method.
            ShaderMacro[] Shader_Macros = RenderingEngine_Shaders.Shader_Macro_List(m_ConstBuff_Size, m_ConstBuff_Use, m_Font_Shadow_Levels, m_ColorAndImprintBuff_Last_FSL_S2);
            string stDefaultShaderCode = RenderingEngine_Shaders.cstDefaultShader;
            ShaderFlags shaderFlags = ShaderFlags.None;

            // The Swap entries are compiled with the pixel-shader profile and back m_master_PS and
            // m_master_PS_back below, while the Master entries use the vertex profile. These four
            // bytecode results stay in fields until the next recompile disposes them.
            bcMasterVS = CompileShader(stDefaultShaderCode, 
                RenderingEngine_Shaders.cstMasterVSSourceKeyName, RenderingEngine_Shaders.cstVS, shaderFlags, false, Shader_Macros, EffectFlags.None);
            bcSwapVS = CompileShader(stDefaultShaderCode, 
                RenderingEngine_Shaders.cstSwapVSSourceKeyName, RenderingEngine_Shaders.cstPS, shaderFlags, false, Shader_Macros, EffectFlags.None);
            bcMasterVSBlackAndWh = CompileShader(stDefaultShaderCode, 
                RenderingEngine_Shaders.cstMasterVSBlackAndWhiteSourceKeyName, RenderingEngine_Shaders.cstVS, shaderFlags, false, Shader_Macros, EffectFlags.None);
            bcSwapVSBlackAndWh = CompileShader(stDefaultShaderCode, 
                RenderingEngine_Shaders.cstSwapVSBlackAndWhiteSourceKeyName, RenderingEngine_Shaders.cstPS, shaderFlags, false, Shader_Macros, EffectFlags.None);

            m_master_VS = new VertexShader(m_Device, bcMasterVS);
            m_master_VS.DebugName = RenderingEngine_Shaders.cstMasterVSSourceKeyName;

            m_master_PS = new PixelShader(m_Device, bcSwapVS);
            m_master_PS.DebugName = RenderingEngine_Shaders.cstSwapVSSourceKeyName;

            m_master_VS_back = new VertexShader(m_Device, bcMasterVSBlackAndWh);
            m_master_VS_back.DebugName = RenderingEngine_Shaders.cstMasterVSBlackAndWhiteSourceKeyName;

            m_master_PS_back = new PixelShader(m_Device, bcSwapVSBlackAndWh);
            m_master_PS_back.DebugName = RenderingEngine_Shaders.cstSwapVSBlackAndWhiteSourceKeyName;

            // The second group is built from the shadow shader source with its default macro
            // values, so none of its inputs depend on the constant-buffer sizes checked above; it
            // is still rebuilt on every recompile.
            string cstDefaultShader = RenderingEngine_Shadow_Shaders.Default_Shadow_Shader_Code;
            Shader_Macros = RenderingEngine_Shadow_Shaders.Shader_Macro_List(RenderingEngine_Shadow_Shaders.Default_Macro_Values);

            bcSwapVS_back = CompileShader(cstDefaultShader, RenderingEngine_Shaders.cstExecVSSourceKeyName, RenderingEngine_Shaders.cstVS, shaderFlags, false, Shader_Macros, EffectFlags.None);
            m_Exec_VS = new VertexShader(m_Device, bcSwapVS_back);
            m_Exec_VS.DebugName = RenderingEngine_Shaders.cstExecVSSourceKeyName;

            // One local bytecode result is reused for the four remaining pixel shaders and
            // disposed right after each shader object is created, because Direct3D 11 copies the
            // bytecode when the shader is created.
            SharpDX.D3DCompiler.CompilationResult bcPixelShader = null;

            bcPixelShader = CompileShader(cstDefaultShader, RenderingEngine_Shaders.cstSeriePSSourceKeyName, 
                RenderingEngine_Shaders.cstPS, shaderFlags, false, Shader_Macros, EffectFlags.None);
            m_Serie_PS = new PixelShader(m_Device, bcPixelShader);
            m_Serie_PS.DebugName = RenderingEngine_Shaders.cstSeriePSSourceKeyName;
            RemoveAndDispose<CompilationResult>(ref bcPixelShader);

            bcPixelShader = CompileShader(cstDefaultShader, RenderingEngine_Shaders.cstExecPS_ScanionSourceKeyName, 
                RenderingEngine_Shaders.cstPS, shaderFlags, false, Shader_Macros, EffectFlags.None);
            m_ExecScanion_PS[0] = new PixelShader(m_Device, bcPixelShader);
            m_ExecScanion_PS[0].DebugName = RenderingEngine_Shaders.cstExecPS_ScanionSourceKeyName;
            RemoveAndDispose<CompilationResult>(ref bcPixelShader);

            bcPixelShader = CompileShader(cstDefaultShader, RenderingEngine_Triangulation_Shaders.PS_1_ShadowSourceKeyName,
                RenderingEngine_Shaders.cstPS, shaderFlags, false, Shader_Macros, EffectFlags.None);
            m_ExecScanion_PS[1] = new PixelShader(m_Device, bcPixelShader);
            m_ExecScanion_PS[1].DebugName = RenderingEngine_Triangulation_Shaders.PS_1_ShadowSourceKeyName; 
            RemoveAndDispose<CompilationResult>(ref bcPixelShader);

            bcPixelShader = CompileShader(cstDefaultShader, RenderingEngine_Triangulation_Shaders.PS_2_ShadowSourceKeyName, 
                RenderingEngine_Shaders.cstPS, shaderFlags, false, Shader_Macros, EffectFlags.None);
            m_ExecScanion_PS[2] = new PixelShader(m_Device, bcPixelShader);
            m_ExecScanion_PS[2].DebugName = RenderingEngine_Triangulation_Shaders.PS_2_ShadowSourceKeyName; 
            RemoveAndDispose<CompilationResult>(ref bcPixelShader);
        }

        /// <summary>
        /// Rounds iSize up to the next multiple of 16, the granularity Direct3D 11 requires for
        /// constant-buffer sizes. Example: 84 / 16 = 5.25, truncated to 5, not equal, so iSize
        /// becomes 6 * 16 = 96; 80 / 16 = 5.0 matches and 80 is left as it is.
        /// </summary>
        internal static void SetBufSize(ref int iSize)
        {
            float fSize = ((float)iSize) / 16f;
            int iSize_int_Equivalent = (int)fSize;

            if (iSize_int_Equivalent != fSize)
            {
                iSize = (iSize_int_Equivalent + 1) * 16;
            }
        }

        public override void SetMaterial(RenderingEngineBase.MaterialParameters beParam)
        {
            m_Material = beParam;
            // A material whose four colours are all empty and whose power is zero turns
            // m_bAliasing off and returns without uploading, so the constant buffer keeps whatever
            // it held before; m_Material is still replaced first.
            if (beParam.m_AmbientColor == ColorRD.Empty && beParam.m_DiffuseColor == ColorRD.Empty && beParam.m_Specular == ColorRD.Empty && beParam.m_EmissiveColor == ColorRD.Empty && beParam.m_Power == 0)
            {
                m_bAliasing = false;
                return;
            }
            m_bAliasing = true;

            //Create resource if not yet
            PS_MaterialAndImprint bufvalues;
            if(m_cbMaterial == null)
            {
                // The computed struct size is overwritten with 80, which SetBufSize leaves
                // unchanged because 80 is 5 * 16; the same value is also passed as the structure
                // stride.
                int iMaterialSize = SharpDX.Utilities.SizeOf<PS_MaterialAndImprint>();
                iMaterialSize = 80;
                SetBufSize(ref iMaterialSize);
                // The buffer is created only once, with default usage and no CPU access, so later
                // updates must go through UpdateSubresource rather than Map.
                m_cbMaterial = new SharpDX.Direct3D11.Buffer(
                    m_Device,
                    iMaterialSize,
                    ResourceUsage.Default,
                    BindFlags.ConstantBuffer,
                    CpuAccessFlags.None,
                    ResourceOptionFlags.None,
                    iMaterialSize);
            }

            //Process variables
            bufvalues = new PS_MaterialAndImprint();
            // Each colour is converted to a Vector4 to match the packed layout of
            // PS_MaterialAndImprint before the whole struct is copied into m_cbMaterial; binding
            // the buffer to a shader stage is not done here.
            bufvalues.AmbientColor = ColorToVector4(beParam.m_AmbientColor);
            bufvalues.DiffuseColor = ColorToVector4(beParam.m_DiffuseColor);
            bufvalues.Specular = ColorToVector4(beParam.m_Specular);
            bufvalues.EmissiveColor = ColorToVector4(beParam.m_EmissiveColor);
            bufvalues.Power = beParam.m_Power;
            m_D3DDeviceContext.UpdateSubresource(ref bufvalues, m_cbMaterial, 0);
        }

        public override void SetRenderingEngineProcessorInfo(int iVendorId)
        {
            // Only stores the vendor id; nothing in this method acts on it.
            m_iRemoteDeskTopVendorId = iVendorId;
        }

        public override void SetRenderParameter(RenderParam e_rendereParam, bool bEnabled)
        {
            // DepthTesting starts from the current state's description when one exists, forces
            // depth writes on, and replaces the state. Stencil reference 1 is used when enabling
            // and 0 when disabling. Enabling creates the depth view on demand if it is missing or
            // disposed and binds it with the colour view; disabling binds only the colour view,
            // detaching the depth buffer.
            if (e_rendereParam == RenderParam.DepthTesting)
            {
                DepthStencilStateDescription depthStencilDesc = new DepthStencilStateDescription();
                if (m_DepthStencilState != null)
                {
                    depthStencilDesc = m_DepthStencilState.Description;
                }
                
                depthStencilDesc.DepthWriteMask = DepthWriteMask.All;
                RemoveAndDispose<DepthStencilState>(ref m_DepthStencilState);
                if (bEnabled)
                {
                    m_DepthStencilState = CreateDepthStencilState(DepthStencilMode.Enabled, depthStencilDesc);
                    m_D3DDeviceContext.OutputMerger.SetDepthStencilState(m_DepthStencilState, 1);
                    if (m_renderViewDsv == null || m_renderViewDsv.IsDisposed)
                        CreateRenderTarget();
                    m_D3DDeviceContext.OutputMerger.SetRenderTargets(m_renderViewDsv, m_renderView);
                }
                else
                {
                    m_DepthStencilState = CreateDepthStencilState(DepthStencilMode.Disabled, depthStencilDesc);
                    m_D3DDeviceContext.OutputMerger.SetDepthStencilState(m_DepthStencilState, 0);
                    m_D3DDeviceContext.OutputMerger.SetRenderTargets(m_renderView);
                }
               
            }
            else if (e_rendereParam == RenderParam.DepthTest || 
                     e_rendereParam == RenderParam.DepthTest_Extra
                     )
            {
                // Copies the face operations, comparison and stencil settings from the current
                // state but not IsDepthEnabled, which SetDepthState decides. Disposing the current
                // state here leaves m_DepthStencilState null, so SetDepthState always builds and
                // binds a new state on this path.
                DepthStencilStateDescription depthStencilDesc = new DepthStencilStateDescription();

                depthStencilDesc.DepthWriteMask = DepthWriteMask.All;   // important!

                if (m_DepthStencilState != null)
                {
                    var current = m_DepthStencilState.Description;
                    depthStencilDesc.BackFace = current.BackFace;
                    depthStencilDesc.DepthComparison = current.DepthComparison;
                    depthStencilDesc.FrontFace = current.FrontFace;
                    depthStencilDesc.IsStencilEnabled = current.IsStencilEnabled;
                    depthStencilDesc.StencilReadMask = current.StencilReadMask;
                    depthStencilDesc.StencilWriteMask = current.StencilWriteMask;

                    RemoveAndDispose<DepthStencilState>(ref m_DepthStencilState);
                }

                // true casts to DepthState value 1 and false to 0; SetDepthState treats 0 as no
                // depth functions.
                SetDepthState(ref depthStencilDesc, (DepthState)(bEnabled ? 1 : 0));
                if (bEnabled)
                {
                    if (m_renderViewDsv == null || m_renderViewDsv.IsDisposed)
                        CreateRenderTarget();
                    m_D3DDeviceContext.OutputMerger.SetRenderTargets(m_renderViewDsv, m_renderView);
                }
                else
                {
                    m_D3DDeviceContext.OutputMerger.SetRenderTargets(m_renderView);
                }

                // Depth clipping follows the flag, but the rasterizer change is only recorded for
                // a later rebuild.
                m_D3DRasterizerStateDesc.IsDepthClipEnabled = bEnabled;
                m_bRecreateRasterizerState = true;
            }
            else if (e_rendereParam == RenderParam.AntiAliasing)
            {
                // Line antialiasing and multisampling exclude each other: line mode needs
                // m_bAliasedMode false, multisampling needs it true plus a factor above 1.
                // Example: enabled, aliased mode, factor 4 gives multisample; enabled, not aliased
                // gives line; disabled gives both off and the Line state.
                m_D3DRasterizerStateDesc.IsAntialiasedLineEnabled = bEnabled && m_bAliasedMode == false;  
                m_D3DRasterizerStateDesc.IsMultisampleEnabled = m_uiAntiAliasFactor > (1) && bEnabled && m_bAliasedMode;
                m_AntiAliasState = m_D3DRasterizerStateDesc.IsMultisampleEnabled ? AntiAliasMode.Multisample : AntiAliasMode.Line;
                m_bRecreateRasterizerState = true;
            }
            else if (e_rendereParam == RenderParam.ColorBlending)
            {
                // The blend state is disposed and rebuilt only when the enable flag actually
                // changes, and m_bBlendStateUpdated records that it was replaced.
                m_BlendStateDescription = CloneBlendStateDescription(m_BlendStateDescription);
                if (m_BlendStateDescription.RenderTarget[0].IsBlendEnabled != bEnabled)
                {
                    m_BlendStateDescription.RenderTarget[0].IsBlendEnabled = bEnabled;
                    RemoveAndDispose<BlendState>(ref m_BlendState);
                    m_BlendState = new BlendState(m_Device, m_BlendStateDescription);
                    m_bBlendStateUpdated = true;
                }
            }
            else if (e_rendereParam == RenderParam.IndependentColorBlending)
            {
                m_BlendStateDescription = CloneBlendStateDescription(m_BlendStateDescription);
                if (m_BlendStateDescription.IndependentBlendEnable != bEnabled)
                {
                    m_BlendStateDescription.IndependentBlendEnable = bEnabled;
                    RemoveAndDispose<BlendState>(ref m_BlendState);
                    m_BlendState = new BlendState(m_Device, m_BlendStateDescription);
                    m_bBlendStateUpdated = true;
                }
            }
            else if (e_rendereParam == RenderParam.AntiAliasing_ApplyToSwapChain)
            {
                // Same rules as the AntiAliasing branch above; the two parameters set identical
                // rasterizer fields.
                m_D3DRasterizerStateDesc.IsAntialiasedLineEnabled = bEnabled && m_bAliasedMode == false;
                m_D3DRasterizerStateDesc.IsMultisampleEnabled = m_uiAntiAliasFactor > (1) && bEnabled && m_bAliasedMode;
                m_AntiAliasState = m_D3DRasterizerStateDesc.IsMultisampleEnabled ? AntiAliasMode.Multisample : AntiAliasMode.Line;
                m_bRecreateRasterizerState = true;
            }
            else if (e_rendereParam == RenderParam.DebugFunctionality)
            {
                // DebugFunctionality only stores the flag in m_bAntiAliasing_Full.
                m_bAntiAliasing_Full = bEnabled;
            }
        }

        /// <summary>
        /// The integer is cast straight to the SharpDX blend enums, so callers pass Direct3D 11
        /// numeric values. The blend description is cloned for every parameter, SamplerFilter
        /// included. Changes only edit the description; the flag is ORed so a pending change is not
        /// cleared by a later call that sets an unchanged value. Unlisted parameters are ignored.
        /// </summary>
        public override void SetRenderParameter(RenderParam e_rendereParam, int value)
        {
            m_BlendStateDescription = CloneBlendStateDescription(m_BlendStateDescription);
            if (e_rendereParam == RenderParam.BlendSource)
            {
                SharpDX.Direct3D11.BlendOption blend = (SharpDX.Direct3D11.BlendOption)value;
                m_bBlendStateUpdated |= m_BlendStateDescription.RenderTarget[0].SourceBlend != blend;
                m_BlendStateDescription.RenderTarget[0].SourceBlend = blend;
            }
            else if (e_rendereParam == RenderParam.BlendDestination)
            {
                SharpDX.Direct3D11.BlendOption blend = (SharpDX.Direct3D11.BlendOption)value;
                m_bBlendStateUpdated |= m_BlendStateDescription.RenderTarget[0].DestinationBlend != blend;
                m_BlendStateDescription.RenderTarget[0].DestinationBlend = blend;
            }
            else if (e_rendereParam == RenderParam.BlendOperation)
            {
                SharpDX.Direct3D11.BlendOperation blend = (SharpDX.Direct3D11.BlendOperation)value;
                m_bBlendStateUpdated |= m_BlendStateDescription.RenderTarget[0].BlendOperation != blend;
                m_BlendStateDescription.RenderTarget[0].BlendOperation = blend;
            }
            else if (e_rendereParam == RenderParam.BlendSourceAlpha)
            {
                SharpDX.Direct3D11.BlendOption blend = (SharpDX.Direct3D11.BlendOption)value;
                m_bBlendStateUpdated |= m_BlendStateDescription.RenderTarget[0].SourceAlphaBlend != blend;
                m_BlendStateDescription.RenderTarget[0].SourceAlphaBlend = blend;
            }
            else if (e_rendereParam == RenderParam.BlendDestinationAlpha)
            {
                SharpDX.Direct3D11.BlendOption blend = (SharpDX.Direct3D11.BlendOption)value;
                m_bBlendStateUpdated |= m_BlendStateDescription.RenderTarget[0].DestinationAlphaBlend != blend;
                m_BlendStateDescription.RenderTarget[0].DestinationAlphaBlend = blend;
            }
            else if (e_rendereParam == RenderParam.BlendOperationAlpha)
            {
                SharpDX.Direct3D11.BlendOperation blend = (SharpDX.Direct3D11.BlendOperation)value;
                m_bBlendStateUpdated |= m_BlendStateDescription.RenderTarget[0].AlphaBlendOperation != blend;
                m_BlendStateDescription.RenderTarget[0].AlphaBlendOperation = blend;
            }
            else if (e_rendereParam == RenderParam.SamplerFilter)
            {
                // The filter is stored as a raw integer and not applied to any sampler here.
                m_iSamplerFilter = value;
            }
        }

        /// <summary>
        /// Every float parameter is ignored.
        /// </summary>
        public override void SetRenderParameter(RenderParam e_rendereParam, float value)
        {
        }

        /// <summary>
        /// Each branch converts the value with ToUInt32 using the invariant culture, so a negative
        /// integer value throws OverflowException instead of mapping to an enum.
        /// </summary>
        public override void SetRenderParameter<T>(RenderParam e_rendereParam, T value)
        {
            if (e_rendereParam == RenderParam.DepthTest_Extra)
            {
                DepthStencilStateDescription depthStencilDesc = new DepthStencilStateDescription();
                depthStencilDesc.DepthWriteMask = DepthWriteMask.All;   // important!
                // Unlike the bool overload, this path takes the DepthState value directly and
                // copies each face operation field by field; depth writes are always forced on.
                DepthState value_extra_operation = (DepthState)(int)value.ToUInt32(CultureInfo.InvariantCulture);
                if (m_DepthStencilState != null)
                {
                    var current = m_DepthStencilState.Description;

                    depthStencilDesc.BackFace.Comparison = current.BackFace.Comparison;
                    depthStencilDesc.BackFace.DepthFailOperation = current.BackFace.DepthFailOperation;
                    depthStencilDesc.BackFace.FailOperation = current.BackFace.FailOperation;
                    depthStencilDesc.BackFace.PassOperation = current.BackFace.PassOperation;
                    depthStencilDesc.DepthComparison = current.DepthComparison;

                    depthStencilDesc.FrontFace.Comparison = current.FrontFace.Comparison;
                    depthStencilDesc.FrontFace.DepthFailOperation = current.FrontFace.DepthFailOperation;
                    depthStencilDesc.FrontFace.FailOperation = current.FrontFace.FailOperation;
                    depthStencilDesc.FrontFace.PassOperation = current.FrontFace.PassOperation;

                    depthStencilDesc.IsStencilEnabled = current.IsStencilEnabled;
                    depthStencilDesc.StencilReadMask = current.StencilReadMask;
                    depthStencilDesc.StencilWriteMask = current.StencilWriteMask;
                    RemoveAndDispose<DepthStencilState>(ref m_DepthStencilState);
                }
                else
                {
                    // A freshly made description has zero stencil masks, so full masks of 255 are
                    // set when no earlier state exists to copy from.
                    depthStencilDesc.StencilReadMask = 255;// default 255
                    depthStencilDesc.StencilWriteMask = 255;// default 255
                }
                
                SetDepthState(ref depthStencilDesc, value_extra_operation);
                // Only DepthState.DepthTest attaches the depth view; every other value binds just
                // the colour view, and depth clipping follows the same test.
                if (value_extra_operation == DepthState.DepthTest)
                {
                    if (m_renderViewDsv == null || m_renderViewDsv.IsDisposed)
                        CreateRenderTarget();
                    m_D3DDeviceContext.OutputMerger.SetRenderTargets(m_renderViewDsv, m_renderView);
                }
                else
                {
                    m_D3DDeviceContext.OutputMerger.SetRenderTargets(m_renderView);
                }

                m_D3DRasterizerStateDesc.IsDepthClipEnabled = (value_extra_operation == DepthState.DepthTest);
                m_bRecreateRasterizerState = true;
            }
            else if (e_rendereParam == RenderParam.CullingMode)
            {
                // Clockwise maps to culling front faces and CounterClockwise to culling back
                // faces; any other value disables culling.
                SharpDX.Direct3D11.CullMode culling = SharpDX.Direct3D11.CullMode.None;
                CullingType culling_type = (CullingType)(int)value.ToUInt32(CultureInfo.InvariantCulture);
                if (culling_type == CullingType.Clockwise)
                {
                    culling = SharpDX.Direct3D11.CullMode.Front;
                }
                else if (culling_type == CullingType.CounterClockwise)
                {
                    culling = SharpDX.Direct3D11.CullMode.Back;
                }
                else
                {
                    culling = SharpDX.Direct3D11.CullMode.None;
                }
                // The rasterizer is flagged for recreation only when the cull mode differs from
                // the stored one, and m_DebugInfo records the multisample flag at the time of the
                // change.
                if (m_D3DRasterizerStateDesc.CullMode != culling)
                {
                    m_D3DRasterizerStateDesc.CullMode = culling;
                    m_bRecreateRasterizerState = true;
                    m_DebugInfo = "CullModeChange->MS:" + m_D3DRasterizerStateDesc.IsMultisampleEnabled;
                }
                
            }
            else if (e_rendereParam == RenderParam.BlendOperationAlpha)
            {
                // The blend branches repeat the integer overload, except that the description is
                // cloned only inside the branch that edits it.
                m_BlendStateDescription = CloneBlendStateDescription(m_BlendStateDescription);
                SharpDX.Direct3D11.BlendOperation blend = (SharpDX.Direct3D11.BlendOperation)(value.ToUInt32(CultureInfo.InvariantCulture));
                m_bBlendStateUpdated |= m_BlendStateDescription.RenderTarget[0].AlphaBlendOperation != blend;
                m_BlendStateDescription.RenderTarget[0].AlphaBlendOperation = blend;
            }
            else if (e_rendereParam == RenderParam.BlendOperation)
            {
                m_BlendStateDescription = CloneBlendStateDescription(m_BlendStateDescription);
                SharpDX.Direct3D11.BlendOperation blend = (SharpDX.Direct3D11.BlendOperation)(value.ToUInt32(CultureInfo.InvariantCulture));
                m_bBlendStateUpdated |= m_BlendStateDescription.RenderTarget[0].BlendOperation != blend;
                m_BlendStateDescription.RenderTarget[0].BlendOperation = blend;
            }
            else if (e_rendereParam == RenderParam.BlendSourceAlpha)
            {
                m_BlendStateDescription = CloneBlendStateDescription(m_BlendStateDescription);
                SharpDX.Direct3D11.BlendOption blend = (SharpDX.Direct3D11.BlendOption)(value.ToUInt32(CultureInfo.InvariantCulture));
                m_bBlendStateUpdated |= m_BlendStateDescription.RenderTarget[0].SourceAlphaBlend != blend;
                m_BlendStateDescription.RenderTarget[0].SourceAlphaBlend = blend;
            }
            else if (e_rendereParam == RenderParam.BlendSource)
            {
                m_BlendStateDescription = CloneBlendStateDescription(m_BlendStateDescription);
                SharpDX.Direct3D11.BlendOption blend = (SharpDX.Direct3D11.BlendOption)(value.ToUInt32(CultureInfo.InvariantCulture));
                m_bBlendStateUpdated |= m_BlendStateDescription.RenderTarget[0].SourceBlend   !=  blend;
                m_BlendStateDescription.RenderTarget[0].SourceBlend = blend;
            }
            else if (e_rendereParam == RenderParam.BlendDestinationAlpha)
            {
                m_BlendStateDescription = CloneBlendStateDescription(m_BlendStateDescription);
                SharpDX.Direct3D11.BlendOption blend = (SharpDX.Direct3D11.BlendOption)(value.ToUInt32(CultureInfo.InvariantCulture));
                m_bBlendStateUpdated |= m_BlendStateDescription.RenderTarget[0].DestinationAlphaBlend != blend;
                m_BlendStateDescription.RenderTarget[0].DestinationAlphaBlend = blend;
            }
            else if (e_rendereParam == RenderParam.BlendDestination)
            {
                m_BlendStateDescription = CloneBlendStateDescription(m_BlendStateDescription);
                SharpDX.Direct3D11.BlendOption blend = (SharpDX.Direct3D11.BlendOption)(value.ToUInt32(CultureInfo.InvariantCulture));
                m_bBlendStateUpdated |= m_BlendStateDescription.RenderTarget[0].DestinationBlend != blend;
                m_BlendStateDescription.RenderTarget[0].DestinationBlend = blend;
            }
            else if (e_rendereParam == RenderParam.FillMode)
            {
                // A fill-mode change also flags the rasterizer and writes the same m_DebugInfo
                // text as a cull change.
                SharpDX.Direct3D11.FillMode fillmode = (SharpDX.Direct3D11.FillMode)(value.ToUInt32(CultureInfo.InvariantCulture));
                if (m_D3DRasterizerStateDesc.FillMode != fillmode)
                {
                    m_D3DRasterizerStateDesc.FillMode = fillmode;
                    m_bRecreateRasterizerState = true;
                    m_DebugInfo = "CullModeChange->MS:" + m_D3DRasterizerStateDesc.IsMultisampleEnabled;
                }
                
            }
        }

        /// <summary>
        /// DepthState.DepthTest enables depth with LessEqual comparison and full writes; value 0
        /// only disables depth; any other value leaves the description as the caller built it. A
        /// new state is created only when none exists or the description differs from the current
        /// one. If neither depth nor stencil is enabled, m_DepthStencilState stays null and the
        /// context receives null with reference 0; DepthTest binds with reference 1.
        /// </summary>
        private void SetDepthState(ref DepthStencilStateDescription depthStencilDesc, DepthState value_extra_operation)
        {
            if (value_extra_operation == DepthState.DepthTest)
            {
                depthStencilDesc.DepthComparison = Comparison.LessEqual;
                 
                depthStencilDesc.DepthWriteMask = DepthWriteMask.All;
                depthStencilDesc.IsDepthEnabled = true;
            }
            else if ((int)value_extra_operation == 0)
            {
                // no depth functions
                depthStencilDesc.IsDepthEnabled = false;
            }

            if (m_DepthStencilState == null ||
                    (!DepthStencilEqual(ref depthStencilDesc, m_DepthStencilState.Description))
                   )
            {
                RemoveAndDispose<DepthStencilState>(ref m_DepthStencilState);
                if (depthStencilDesc.IsDepthEnabled || depthStencilDesc.IsStencilEnabled)
                {
                    m_DepthStencilState = new DepthStencilState(m_Device, depthStencilDesc);

                    if (value_extra_operation == DepthState.DepthTest)
                    {
                        m_D3DDeviceContext.OutputMerger.SetDepthStencilState(m_DepthStencilState, 1);
                        return;
                    }
                }
                m_D3DDeviceContext.OutputMerger.SetDepthStencilState(m_DepthStencilState, 0);
            }
        }
        
        /// <summary>
        /// Compares every field of the two descriptions one by one so SetDepthState can skip
        /// recreating an identical state object; the first argument is passed by ref to avoid
        /// copying the struct.
        /// </summary>
        private bool DepthStencilEqual(ref DepthStencilStateDescription m_D3DDepthStencilStateDesc, DepthStencilStateDescription m_D3DDepthStencilStateDescComparer)
        {
            return (m_D3DDepthStencilStateDesc.BackFace.Comparison == m_D3DDepthStencilStateDescComparer.BackFace.Comparison &&
                        m_D3DDepthStencilStateDesc.BackFace.DepthFailOperation == m_D3DDepthStencilStateDescComparer.BackFace.DepthFailOperation &&
                        m_D3DDepthStencilStateDesc.BackFace.FailOperation == m_D3DDepthStencilStateDescComparer.BackFace.FailOperation &&
                        m_D3DDepthStencilStateDesc.BackFace.PassOperation == m_D3DDepthStencilStateDescComparer.BackFace.PassOperation &&
                        m_D3DDepthStencilStateDesc.DepthComparison == m_D3DDepthStencilStateDescComparer.DepthComparison &&
                        m_D3DDepthStencilStateDesc.DepthWriteMask == m_D3DDepthStencilStateDescComparer.DepthWriteMask &&
                        m_D3DDepthStencilStateDesc.FrontFace.Comparison == m_D3DDepthStencilStateDescComparer.FrontFace.Comparison &&
                        m_D3DDepthStencilStateDesc.FrontFace.DepthFailOperation == m_D3DDepthStencilStateDescComparer.FrontFace.DepthFailOperation &&
                        m_D3DDepthStencilStateDesc.FrontFace.FailOperation == m_D3DDepthStencilStateDescComparer.FrontFace.FailOperation &&
                        m_D3DDepthStencilStateDesc.FrontFace.PassOperation == m_D3DDepthStencilStateDescComparer.FrontFace.PassOperation &&
                        m_D3DDepthStencilStateDesc.IsDepthEnabled == m_D3DDepthStencilStateDescComparer.IsDepthEnabled &&
                        m_D3DDepthStencilStateDesc.IsStencilEnabled == m_D3DDepthStencilStateDescComparer.IsStencilEnabled &&
                        m_D3DDepthStencilStateDesc.StencilReadMask == m_D3DDepthStencilStateDescComparer.StencilReadMask &&
                        m_D3DDepthStencilStateDesc.StencilWriteMask == m_D3DDepthStencilStateDescComparer.StencilWriteMask);
        }

        
        /// <summary>
        /// Looks up hSurface in the surface collection and, if it is a render-target item with a
        /// texture, makes it the active target. With bMSAA the entry is then removed through a
        /// local copy of the index, so the caller's hSurface is left unchanged by Remove.
        /// </summary>
        public override void GetSurfaceData(int id, ref int hSurface, bool bMSAA = false)
        {
            RenderTargetItem newElem = m_SurfaceCollection.GetItem(hSurface) as RenderTargetItem;
            if (newElem != null && newElem.Texture != null)
            {
                SetRenderTarget(newElem);
                if (bMSAA)
                {
                    int index = hSurface;
                    m_SurfaceCollection.Remove(ref index);
                }
            }
        }
       
        /// <summary>
        /// Reuses the active item when it already wraps the same texture; otherwise the texture is
        /// wrapped in a new RenderTargetItem before switching.
        /// </summary>
        private void SetRenderTarget(Texture2D m_Surface, bool bKeepResource = true)
        {
            if (m_ActiveRenderTargetItem != null && m_ActiveRenderTargetItem.Texture == m_Surface)
            {
                SetRenderTarget(m_ActiveRenderTargetItem);
            }
            else
            {
                RenderTargetItem runtimedata = new RenderTargetItem(this, m_Surface, true);

                SetRenderTarget(runtimedata);
            }
        }

        /// <summary>
        /// A null or invalid item is ignored silently, while a released item or disposed texture
        /// throws ArgumentException with a localized message.
        /// </summary>
        private void SetRenderTarget(RenderTargetItem runtimedata)
        {
            if (runtimedata != null && runtimedata.IsValid)
            {
                if (runtimedata.IsReleased || runtimedata.Texture.IsDisposed)
                {
                    throw new ArgumentException(StringResources.Get(1427));
                }
                // On a switch, the previous active entry is removed from the collection before the
                // new one is added, and the save-surface id is cleared if it pointed at the
                // removed entry. It is then set to the new id only when m_bUseSaveSurface is on,
                // otherwise -1.
                if (runtimedata != m_ActiveRenderTargetItem)
                {
                    m_ActiveRenderTargetItem = runtimedata;

                    if (m_iActiveRenderTargetID >= 0)
                    {
                        if (m_iActiveRenderTargetID_SaveSurface == m_iActiveRenderTargetID)
                            m_iActiveRenderTargetID_SaveSurface = -1;

                        m_SurfaceCollection.Remove(ref m_iActiveRenderTargetID);
                    }
                    m_iActiveRenderTargetID = m_SurfaceCollection.AddPrepare(m_ActiveRenderTargetItem, false);
                    m_iActiveRenderTargetID_SaveSurface = m_bUseSaveSurface ? m_iActiveRenderTargetID : -1;
                }
                // The colour view is rebuilt for the active texture unless that texture is the
                // multisampled surface; in that case the existing view is kept. Only the colour
                // view is bound afterwards, so any depth view is detached by a target switch.
                if (m_renderTargetsurface_MSAA == null || m_ActiveRenderTargetItem.Texture != m_renderTargetsurface_MSAA)
                {
                    RemoveAndDispose(ref m_renderView);
                    m_renderTargetsurface = m_ActiveRenderTargetItem.Texture;
                    m_bMSAA_Enabled = false;
                }

                if (m_renderView == null || m_renderView.IsDisposed)
                    m_renderView = new RenderTargetView(m_Device, m_ActiveRenderTargetItem.Texture);
                m_D3DDeviceContext.OutputMerger.SetRenderTargets(m_renderView);
            }
        }

        /// <summary>
        /// Each address axis is handled the same way: read the current sampler description if a
        /// sampler exists, and replace the sampler only when that axis changes.
        /// </summary>
        public override void SetSamplerState(int id, ElvaRo.RenderingDefinitions.SamplerState samplerstate_state, TextureAddressRD filterType)
        {
            // The engine's address type converts implicitly to the SharpDX address mode used for
            // the comparison.
            SharpDX.Direct3D11.TextureAddressMode textureadd = filterType;
            if (samplerstate_state == ElvaRo.RenderingDefinitions.SamplerState.AddressU)
            {
                SharpDX.Direct3D11.SamplerStateDescription desc = new SamplerStateDescription();
                if (m_SamplerState != null)
                {
                    GetSamplerStateDescription(ref desc); 
                }
                if (desc.AddressU != textureadd)
                {
                    RemoveAndDispose<SharpDX.Direct3D11.SamplerState>(ref m_SamplerState);
                    desc.AddressU = textureadd;
                    
                    // default(TextureAddressMode) is 0, which is not a valid Direct3D 11 address
                    // mode, so axes left unset in a fresh description are filled with Clamp.
                    if (desc.AddressV == default(TextureAddressMode))
                        desc.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;

                    if (desc.AddressW == default(TextureAddressMode))
                        desc.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;

                    m_SamplerState = new SharpDX.Direct3D11.SamplerState(m_Device, desc);
                }
            }
            else if (samplerstate_state == ElvaRo.RenderingDefinitions.SamplerState.AddressV)
            {
                // With no existing sampler the description is fresh, so its axis is 0 and always
                // differs from the requested mode, which forces a sampler to be created.
                SharpDX.Direct3D11.SamplerStateDescription desc = new SamplerStateDescription();
                if (m_SamplerState != null)
                {
                    GetSamplerStateDescription(ref desc);
                }
                if (desc.AddressV != textureadd)
                {                    
                    RemoveAndDispose<SharpDX.Direct3D11.SamplerState>(ref m_SamplerState);

                    desc.AddressV = filterType;
                    if (desc.AddressU == default(TextureAddressMode))
                        desc.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;

                    if (desc.AddressW == default(TextureAddressMode))
                        desc.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;

                    m_SamplerState = new SharpDX.Direct3D11.SamplerState(m_Device, desc);
                }
            }
            else if (samplerstate_state == ElvaRo.RenderingDefinitions.SamplerState.AddressW)
            {
                // The new sampler is only stored in m_SamplerState; binding it to a shader stage
                // is not done in this method.
                SharpDX.Direct3D11.SamplerStateDescription desc = new SamplerStateDescription();
                if (m_SamplerState != null)
                {
                    GetSamplerStateDescription(ref desc);
                }
                if (desc.AddressW != textureadd)
                {
                    RemoveAndDispose<SharpDX.Direct3D11.SamplerState>(ref m_SamplerState);

                    desc.AddressW = filterType;

                    if (desc.AddressU == default(TextureAddressMode))
                        desc.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;

                    if (desc.AddressV == default(TextureAddressMode))
                        desc.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;

                    m_SamplerState = new SharpDX.Direct3D11.SamplerState(m_Device, desc);
                }
            }
        }
    }
}
