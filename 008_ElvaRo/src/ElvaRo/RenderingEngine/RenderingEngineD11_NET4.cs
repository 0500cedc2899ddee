/*
 * Pushes rectangle lists and render-state switches from the shared RenderingEngineBase interface
 * into Direct3D 11 through SharpDX. SetRect splits visible rects into static and linear-ramp
 * entries and records their counts. It then lets SetRect_ProcessDrawArray recompile the rect and
 * text shaders when a count exceeds what the current shaders were built for, and uploads each
 * array into a dynamic constant buffer at slot 7 or 8 of both the vertex and pixel stage.
 * SetRectParameters fills a separate 80-byte default-usage buffer with colors and rotation. The
 * SetState overloads edit the cached depth-stencil, rasterizer and blend descriptions: depth
 * changes rebuild the depth-stencil state and rebind targets at once, while rasterizer and most
 * blend changes only raise stateSwitchBatchDirty or blendState_RT1Dirty.
 */
using System;
using System.Globalization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine.Shaders;

using SharpDX;
using SharpDX.Mathematics.Interop;
using SharpDX.Direct3D;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D11;

using Buffer = SharpDX.Direct3D11.Buffer;

namespace ElvaRo.RenderingEngine
{
    internal partial class RenderingEngineD11_NET4 : RenderingEngineBase, IDirectXRenderingEngine
    {

        /// <summary>
        /// Rebuilds the per-rect shader data from rect. Order matters: the counts are stored before
        /// SetRect_ProcessDrawArray runs so it can compare them with the shaders' compiled sizes,
        /// and the buffers are filled only after any recompilation.
        /// </summary>
        public override void SetRect(RDLight3DList rect, Vector3 offset)
        {
            // A null or empty list clears the drawable set and zeroes both material counts; the
            // buffers, currentOffset and the last-count fields are not touched on this path.
            if (rect == null || rect.Count < 1)
            {
                drawableRects.Clear();
                materialParameters.rectCount = 0;
                materialParameters.linearRampRectCount = 0;
                return;
            }

            currentOffset = offset;
            SetRect_SetupVars();

            drawableRects.Clear();

            // Both arrays are sized for the case where every rect lands in one kind; they are
            // trimmed to the used count before upload.
            int capacity = rect.Count;
            VertexStatic[] staticRects = new VertexStatic[capacity];
            VertexLinearRamp[] linearRampRects = new VertexLinearRamp[capacity];
            int staticRecCount = 0;
            int linearRectCount = 0;

            foreach (TextRect r in rect)
            {
                // Hidden rects are skipped entirely: they reach neither array nor drawableRects.
                if (r.visible == false)
                    continue;

                RawColor4 color = ToRawColor4(r.fillColor);
                RawColor4 skyColor = ToRawColor4(r.skyColor);

                // Rects with no ramp become VertexStatic entries; every other ramp type is handled
                // as a linear ramp.
                if (r.rampType == RDRampType.None)
                {
                    Vector4 vu = new Vector4();
                    // uvRef is the unit direction from a reference point to the rect position: the
                    // caller's offset for absolute rects, the rect's own UVPlaneOffset otherwise.
                    // For example pos (3,4,0) with reference (0,0,0) gives (0.6,0.8,0,0); w is 0
                    // so it adds nothing to the length.
                    if (r.posAbsolute == true)
                    {
                        vu = new Vector4((float)(r.pos.X - offset.X), (float)(r.pos.Y - offset.Y), (float)(r.pos.Z - offset.Z), 0);
                    }
                    else
                    {
                        vu = new Vector4((float)(r.pos.X - r.UVPlaneOffset.X), (float)(r.pos.Y - r.UVPlaneOffset.Y), (float)(r.pos.Z - r.UVPlaneOffset.Z), 0);

                    }
                    vu.Normalize();

                    staticRects[staticRecCount] = new VertexStatic();

                    staticRects[staticRecCount].uvRef = vu;
                    staticRects[staticRecCount].color = color;
                    staticRects[staticRecCount].skyColor = skyColor;

                    staticRecCount++;
                }
                else
                {
                    linearRampRects[linearRectCount] = new VertexLinearRamp();

                    // An all-zero start falls back to (1,0,0); any non-zero start, such as
                    // (0,2,0), is copied unchanged.
                    if (r.startX == 0 && r.startY == 0 && r.startZ == 0)
                        linearRampRects[linearRectCount].linearRamp.X = 1;
                    else
                        linearRampRects[linearRectCount].linearRamp.X = (float)r.startX;

                    linearRampRects[linearRectCount].linearRamp.Y = (float)r.startY;
                    linearRampRects[linearRectCount].linearRamp.Z = (float)r.startZ;

                    linearRampRects[linearRectCount].startColor = color;

                    // CS_Pos takes the same reference point the static branch subtracts: the
                    // caller's offset for absolute rects, UVPlaneOffset otherwise.
                    if (r.posAbsolute == true)
                    {
                        linearRampRects[linearRectCount].CS_Pos.X = offset.X;
                        linearRampRects[linearRectCount].CS_Pos.Y = offset.Y;
                        linearRampRects[linearRectCount].CS_Pos.Z = offset.Z;
                    }
                    else
                    {
                        linearRampRects[linearRectCount].CS_Pos.X = (float)r.UVPlaneOffset.X;
                        linearRampRects[linearRectCount].CS_Pos.Y = (float)r.UVPlaneOffset.Y;
                        linearRampRects[linearRectCount].CS_Pos.Z = (float)r.UVPlaneOffset.Z;
                    }

                    // The ramp runs from fillColor as startColor to skyColor as endColor.
                    linearRampRects[linearRectCount].endColor = skyColor;

                    linearRectCount++;
                }

                // drawableRects keeps the visible rects of both kinds in input order, unlike the
                // two split arrays.
                drawableRects.Add(r);
            }

            // The _a fields are the requested sizes that SetRect_ProcessDrawArray compares with
            // the sizes the current shaders were compiled for.
            materialParameters.rectCount = staticRecCount;
            materialParameters.linearRampRectCount = linearRectCount;
            lastRectCount_a = staticRecCount;
            lastLinearRectCount_a = linearRectCount;

            // May release and rebuild every rect and text shader before the buffers below are
            // filled.
            SetRect_ProcessDrawArray();

            // With no visible static rect, nothing is uploaded or bound for slot 7 and the
            // existing buffer is kept.
            if (0 < staticRecCount)
            {
                // Trimming makes WriteRange write exactly staticRecCount elements. At 48 bytes
                // each, 3 rects need 144 bytes, already a multiple of 16, so the alignment call
                // leaves it unchanged.
                Array.Resize(ref staticRects, staticRecCount);
                int bufferSize = 48 * staticRecCount;
                SetRect_AlignBufferSize(ref bufferSize);

                // The buffer is recreated only when the required size changes; a same-size list
                // reuses it, and WriteDiscard below replaces its whole contents.
                if (staticRectBuffer == null || staticRectBuffer.Description.SizeInBytes != bufferSize)
                {
                    DisposeAndNull(ref staticRectBuffer);
                    staticRectBuffer = new Buffer(device, bufferSize,
                        ResourceUsage.Dynamic,
                        BindFlags.ConstantBuffer,
                        CpuAccessFlags.Write,
                        ResourceOptionFlags.None, bufferSize);
                }

                DataStream stream;
                // Map, write and unmap run under a lock on the context object so other code
                // locking dxm cannot interleave; the stream is disposed only after unmapping.
                lock (dxm)
                {
                    dxm.MapSubresource(staticRectBuffer, 0, MapMode.WriteDiscard, MapFlags.None, out stream);
                    stream.WriteRange(staticRects);
                    dxm.UnmapSubresource(staticRectBuffer, 0);
                }
                stream.Dispose();

                // The same buffer goes to slot 7 in both stages, so both shader stages see
                // identical static rect data.
                dxm.VertexShader.SetConstantBuffer(7, staticRectBuffer);
                dxm.PixelShader.SetConstantBuffer(7, staticRectBuffer);
            }

            // Same sequence for linear ramps at 64 bytes each, so 2 ramps give 128 bytes, uploaded
            // and bound at slot 8.
            if (0 < linearRectCount)
            {
                Array.Resize(ref linearRampRects, linearRectCount);
                int bufferSize = 64 * linearRectCount;
                SetRect_AlignBufferSize(ref bufferSize);

                if (linearRampRectBuffer == null || linearRampRectBuffer.Description.SizeInBytes != bufferSize)
                {
                    DisposeAndNull(ref linearRampRectBuffer);
                    linearRampRectBuffer = new Buffer(device, bufferSize,
                        ResourceUsage.Dynamic,
                        BindFlags.ConstantBuffer,
                        CpuAccessFlags.Write,
                        ResourceOptionFlags.None, bufferSize);
                }

                DataStream stream;
                lock (dxm)
                {
                    dxm.MapSubresource(linearRampRectBuffer, 0, MapMode.WriteDiscard, MapFlags.None, out stream);
                    stream.WriteRange(linearRampRects);
                    dxm.UnmapSubresource(linearRampRectBuffer, 0);
                }
                stream.Dispose();

                dxm.VertexShader.SetConstantBuffer(8, linearRampRectBuffer);
                dxm.PixelShader.SetConstantBuffer(8, linearRampRectBuffer);
            }
        }


        /// <summary>
        /// Recompiles the rect and text shaders with array sizes baked in as macros. It skips when
        /// the light, rect and ramp counts all fit within the sizes last compiled and
        /// shaderRecompParVarsChanged is set, so sizes only grow: compiled for 4 rects, a list of 2
        /// reuses them, while 5 forces a rebuild for 5.
        /// </summary>
        private void SetRect_ProcessDrawArray()
        {
            if (lastLightCount_a <= lastLightCount_b && lastRectCount_a <= lastRectCount_b && lastLinearRectCount_a <= lastLinearRectCount_b && shaderRecompParVarsChanged)
                return;

            // Once set, later calls can skip while counts fit; the _b fields now record the sizes
            // the new shaders are built for.
            shaderRecompParVarsChanged = true;
            lastLightCount_b = lastLightCount_a;
            lastRectCount_b = lastRectCount_a;
            lastLinearRectCount_b = lastLinearRectCount_a;

            // All previous bytecode and shader objects are released before new ones are built,
            // including the text shaders whose defines do not depend on the counts.
            DisposeAndNull(ref SetRect_CompileResult);
            DisposeAndNull(ref SetRectLinear_CompileResult);
            DisposeAndNull(ref SetRectText_CompileResult);
            DisposeAndNull(ref SetRect3DText_CompileResult);
            DisposeAndNull(ref SetRectText3DPremulti_CompileResult);

            DisposeAndNull(ref SetRect_vs);
            DisposeAndNull(ref SetRectLinear_vs);
            DisposeAndNull(ref SetRectText_vs);

            DisposeAndNull(ref SetRect_ps);
            DisposeAndNull(ref SetRectLinear_ps);
            DisposeAndNull(ref SetRectPremulti_ps);
            DisposeAndNull(ref SetRectText_ps);

            DisposeAndNull(ref SetRectText3D_ps[0]);
            DisposeAndNull(ref SetRectText3D_ps[1]);
            DisposeAndNull(ref SetRectText3D_ps[2]);

            // Macro values follow the int array order: light count, rect count, linear ramp count,
            // then lightMode.
            ShaderMacro[] shaderMacro = ShaderArrays.ShaderMacroValues(new int[] { lastLightCount_a, lastRectCount_a, lastLinearRectCount_a, lightMode });

            string code = ShaderArrays.vsLightingEligible;

            ShaderFlags shaderFlags = ShaderFlags.None;
            string targetVs = "vs_5_0";
            string targetPs = "ps_5_0";


            // All five compile results use the same source and macros; the three using the
            // Vert_Rect_Text entry with the pixel target back the rect, linear and premultiplied
            // pixel shaders below. These results stay in fields until the next rebuild.
            SetRect_CompileResult = Compiler_Compile(code, "Vert_Rect", targetVs, shaderFlags, false, shaderMacro, EffectFlags.None);
            SetRectText_CompileResult = Compiler_Compile(code, "Vert_Rect_Text", targetPs, shaderFlags, false, shaderMacro, EffectFlags.None);
            SetRectLinear_CompileResult = Compiler_Compile(code, "Vert_RectLinear", targetVs, shaderFlags, false, shaderMacro, EffectFlags.None);
            SetRect3DText_CompileResult = Compiler_Compile(code, "Vert_Rect_Text", targetPs, shaderFlags, false, shaderMacro, EffectFlags.None);
            SetRectText3DPremulti_CompileResult = Compiler_Compile(code, "Vert_Rect_Text", targetPs, shaderFlags, false, shaderMacro, EffectFlags.None);

            //Rects
            SetRect_vs = new SharpDX.Direct3D11.VertexShader(device, SetRect_CompileResult, null);
            SetRect_vs.DebugName = "Vert_Rect";

            SetRect_ps = new SharpDX.Direct3D11.PixelShader(device, SetRectText_CompileResult, null);
            SetRect_ps.DebugName = "Vert_Rect_Text";

            //Linears

            SetRectLinear_vs = new SharpDX.Direct3D11.VertexShader(device, SetRectLinear_CompileResult, null);
            SetRectLinear_vs.DebugName = "Vert_RectLinear";

            SetRectLinear_ps = new SharpDX.Direct3D11.PixelShader(device, SetRect3DText_CompileResult, null);
            SetRectLinear_ps.DebugName = "Vert_Rect_Text";

            SetRectPremulti_ps = new SharpDX.Direct3D11.PixelShader(device, SetRectText3DPremulti_CompileResult, null);
            SetRectPremulti_ps.DebugName = "Vert_Rect_Text";

            //Text

            code = LibraryShaderCode.shader2dText;
            // Text shaders use their own source and fixed defines, so the counts above do not
            // change them; they are rebuilt only because this method rebuilds every shader.
            shaderMacro = LibraryShaderCode.GetShaderMacros(LibraryShaderCode.shader2dTextDefines);

            //Compile Vertex Shader
            SetRectText_vS = Compiler_Compile(code, "Rect_Text_Vert", targetVs, shaderFlags, false, shaderMacro, EffectFlags.None);
            // The text vertex bytecode stays in SetRectText_vS, while each pixel shader's bytecode
            // below is released right after its shader object is created.
            SetRectText_vs = new SharpDX.Direct3D11.VertexShader(device, SetRectText_vS, null);
            SetRectText_vs.DebugName = "Rect_Text_Vert";

            SharpDX.D3DCompiler.CompilationResult compilationResult = null;

            //Compile Pixel Shader
            compilationResult = Compiler_Compile(code, "Rect_Text_Frag", targetPs, shaderFlags, false, shaderMacro, EffectFlags.None);
            SetRectText_ps = new SharpDX.Direct3D11.PixelShader(device, compilationResult, null);
            SetRectText_ps.DebugName = "Rect_Text_Frag";
            DisposeAndNull(ref compilationResult);

            compilationResult = Compiler_Compile(code, "Rect_Text3D_Frag_Normal", targetPs, shaderFlags, false, shaderMacro, EffectFlags.None);
            // SetRectText3D_ps holds three variants by index: 0 normal, 1 scaled, 2 premultiplied
            // alpha, matching the entry points compiled into them.
            SetRectText3D_ps[0] = new SharpDX.Direct3D11.PixelShader(device, compilationResult, null);
            SetRectText3D_ps[0].DebugName = "Rect_Text3D_Frag_Normal";
            DisposeAndNull(ref compilationResult);

            compilationResult = Compiler_Compile(code, "Rect_Text3D_Frag_Scaled", targetPs, shaderFlags, false, shaderMacro, EffectFlags.None);
            SetRectText3D_ps[1] = new SharpDX.Direct3D11.PixelShader(device, compilationResult, null);
            SetRectText3D_ps[1].DebugName = "Rect_Text3D_Frag_Scaled";
            DisposeAndNull(ref compilationResult);

            compilationResult = Compiler_Compile(code, "Rect_Text3D_PreMultiAlpha_Frag", targetPs, shaderFlags, false, shaderMacro, EffectFlags.None);
            SetRectText3D_ps[2] = new SharpDX.Direct3D11.PixelShader(device, compilationResult, null);
            SetRectText3D_ps[2].DebugName = "Rect_Text3D_PreMultiAlpha_Frag";
            DisposeAndNull(ref compilationResult);
        }

        /// <summary>
        /// Divides by 16 as a float and compares with the truncated quotient; any remainder rounds
        /// up. 100 gives 6.25, truncated to 6, so size becomes 112; 96 divides evenly and stays 96,
        /// and 0 stays 0.
        /// </summary>
        internal static void SetRect_AlignBufferSize(ref int size) //Makes sure the specified size is aligned to 16 bytes
        {
            float temp = size / (float)16;
            int temp2 = (int)temp;

            if (temp2 != temp)
                size = (temp2 + 1) * 16;

        }


        /// <summary>
        /// Stores the parameters, then either turns the rect parameter path off or writes them into
        /// rectParametersBuffer. The buffer is created once and is not bound here.
        /// </summary>
        public override void SetRectParameters(RenderingEngineBase.RectParameters rectParameters)
        {
            currentRectParameters = rectParameters;

            // When all four colors are Empty and rotation is 0, shaderRectParameters is cleared
            // and the buffer keeps its previous contents.
            if (rectParameters.borderColor == ColorRD.Empty && rectParameters.fillColor == ColorRD.Empty
                && rectParameters.skyColor == ColorRD.Empty && rectParameters.groundColor == ColorRD.Empty
                && rectParameters.rotation == 0)
            {
                shaderRectParameters = false;
                return;
            }

            shaderRectParameters = true;

            SetRect_constantBuffers rectParametersData;

            if (rectParametersBuffer == null)
            {
                int cbMaterialParametersSize = Utilities.SizeOf<SetRect_constantBuffers>();

                // The struct size is replaced by a fixed 80 bytes, five 16-byte rows, which the
                // alignment leaves unchanged.
                cbMaterialParametersSize = 80;
                SetRect_AlignBufferSize(ref cbMaterialParametersSize);

                // Default usage with no CPU access, so the buffer is written with
                // UpdateSubresource below rather than Map, and it keeps its first size for its
                // lifetime.
                rectParametersBuffer = new Buffer(device, cbMaterialParametersSize,
                    ResourceUsage.Default,
                    BindFlags.ConstantBuffer,
                    CpuAccessFlags.None,
                    ResourceOptionFlags.None, cbMaterialParametersSize);
            }

            rectParametersData = new SetRect_constantBuffers();

            rectParametersData.border_color = ToRawColor4(rectParameters.borderColor);
            rectParametersData.fill_color = ToRawColor4(rectParameters.fillColor);
            rectParametersData.sky_color = ToRawColor4(rectParameters.skyColor);
            rectParametersData.ground_color = ToRawColor4(rectParameters.groundColor);
            rectParametersData.rotation = rectParameters.rotation;

            dxm.UpdateSubresource(ref rectParametersData, rectParametersBuffer, 0);
        }

        public override void SetRemoteDesktopVendorId(int vendorId)
        {
            m_iRemoteDeskTopVendorId = vendorId;
        }

        /// <summary>
        /// Handles boolean states. Depth changes replace depthStencilState and rebind targets
        /// immediately, antialias and depth clip only edit rasterDesc and set
        /// stateSwitchBatchDirty, and blend toggles rebuild vu_BlendState_RT1 at once. Unlisted
        /// states are ignored.
        /// </summary>
        public override void SetState(SetStateParam state, bool arg)
        {
            if (state == SetStateParam.DEPTHSTENCIL)
            {
                // The current description is read before the old state is disposed, so its
                // settings carry over; depth writes are always forced on.
                DepthStencilStateDescription dssd = new DepthStencilStateDescription();
                if (depthStencilState != null)
                    dssd = depthStencilState.Description;

                dssd.DepthWriteMask = DepthWriteMask.All;

                DisposeAndNull(ref depthStencilState);

                if (arg == true) // STATE_ON
                {
                    // When on, stencil reference 1 is used, and the depth view is recreated
                    // through SetRenderTargetsAndStates if missing or disposed before it is bound
                    // with the render target view.
                    depthStencilState = CreateDepthStencilState(DepthStencilToggle.On, dssd);

                    dxm.OutputMerger.SetDepthStencilState(depthStencilState, 1);
                    if (currentDepthStencil == null || currentDepthStencil.IsDisposed)
                    {
                        SetRenderTargetsAndStates();
                    }
                    dxm.OutputMerger.SetRenderTargets(currentDepthStencil, currentRenderTargetView);
                }
                else if (arg == false) // STATE_OFF
                {
                    // When off, stencil reference 0 is used and only the render target is bound,
                    // so no depth view is attached.
                    depthStencilState = CreateDepthStencilState(DepthStencilToggle.Off, dssd);

                    dxm.OutputMerger.SetDepthStencilState(depthStencilState, 0);
                    dxm.OutputMerger.SetRenderTargets(currentRenderTargetView);
                }
                return;
            }

            if (state == SetStateParam.DEPTHCLIP || state == SetStateParam.DEPTH_FUNC)
            {
                // Starts from a blank description and copies only the comparison, stencil and face
                // settings of the current state, with depth writes forced on;
                // ApplyDepthStencilState then sets depth testing from arg.
                DepthStencilStateDescription dssd = new DepthStencilStateDescription();
                {
                    dssd.DepthWriteMask = DepthWriteMask.All;
                    if (depthStencilState != null)
                    {
                        DepthStencilStateDescription currentDssd = depthStencilState.Description;
                        dssd.BackFace = currentDssd.BackFace;
                        dssd.DepthComparison = currentDssd.DepthComparison;
                        dssd.FrontFace = currentDssd.FrontFace;
                        dssd.IsStencilEnabled = currentDssd.IsStencilEnabled;
                        dssd.StencilReadMask = currentDssd.StencilReadMask;
                        dssd.StencilWriteMask = currentDssd.StencilWriteMask;
                        DisposeAndNull(ref depthStencilState);
                    }
                }

                ApplyDepthStencilState(ref dssd, arg == true ? DepthTestOnOption.On : DepthTestOnOption.Off);

                if (arg == true)
                {
                    if (currentDepthStencil == null || currentDepthStencil.IsDisposed)
                    {
                        SetRenderTargetsAndStates();
                    }
                    dxm.OutputMerger.SetRenderTargets(currentDepthStencil, currentRenderTargetView);
                }
                else
                {
                    dxm.OutputMerger.SetRenderTargets(currentRenderTargetView);
                }

                // Depth clipping follows arg as well; the rasterizer change is only recorded
                // through stateSwitchBatchDirty.
                rasterDesc.IsDepthClipEnabled = arg;
                stateSwitchBatchDirty = true;

                return;
            }


            if (state == SetStateParam.ANTIALIAS)
            {
                // Line antialiasing and multisampling are exclusive: line AA needs arg with
                // antiAlias false, multisampling needs arg, antiAlias and a factor above 1 (&
                // binds before &&). With factor 4 and antiAlias true, arg true gives
                // multisampling; with factor 1 both stay false. m_AntiAliasState reads ANTIALIAS
                // whenever multisampling is off, even when arg is false.
                rasterDesc.IsAntialiasedLineEnabled = arg && !antiAlias;
                rasterDesc.IsMultisampleEnabled = (m_uiAntiAliasFactor > 1) & arg && antiAlias;

                m_AntiAliasState = rasterDesc.IsMultisampleEnabled ? AntiAliasState.MULTISAMPLEANTIALIAS : AntiAliasState.ANTIALIAS;
                stateSwitchBatchDirty = true;

                return;
            }

            // Changes blending on render target 0 only when the value differs, and then replaces
            // vu_BlendState_RT1 right away as well as flagging it.
            if (state == SetStateParam.BLEND)
            {
                blendDesc = EnsureBlendDescription(blendDesc);
                if (arg != blendDesc.RenderTarget[0].IsBlendEnabled)
                {
                    blendDesc.RenderTarget[0].IsBlendEnabled = arg;

                    if (vu_BlendState_RT1 != null)
                    {
                        vu_BlendState_RT1.Dispose();
                    }

                    vu_BlendState_RT1 = new BlendState(device, blendDesc);
                    blendState_RT1Dirty = true;
                }
                return;
            }

            // Same pattern as BLEND, toggling IndependentBlendEnable on the whole description.
            if (state == SetStateParam.ALPHABLEND)
            {
                blendDesc = EnsureBlendDescription(blendDesc);
                if (arg != blendDesc.IndependentBlendEnable)
                {
                    blendDesc.IndependentBlendEnable = arg;

                    if (vu_BlendState_RT1 != null)
                    {
                        vu_BlendState_RT1.Dispose();
                    }

                    vu_BlendState_RT1 = new BlendState(device, blendDesc);
                    blendState_RT1Dirty = true;
                }
                return;
            }

            // SUPERSAMPLE applies exactly the same rasterizer rules as ANTIALIAS.
            if (state == SetStateParam.SUPERSAMPLE)
            {
                rasterDesc.IsAntialiasedLineEnabled = arg && !antiAlias;
                rasterDesc.IsMultisampleEnabled = (m_uiAntiAliasFactor > 1) & arg && antiAlias;

                m_AntiAliasState = rasterDesc.IsMultisampleEnabled ? AntiAliasState.MULTISAMPLEANTIALIAS : AntiAliasState.ANTIALIAS;
                stateSwitchBatchDirty = true;

                return;
            }

            // Only stores the flag; no Direct3D state is changed here.
            if (state == SetStateParam.TEXTRECT_FIX)
            {
                useTextRectFix = arg;
                return;
            }
        }



        /// <summary>
        /// Integer blend setters: val is cast straight to the SharpDX BlendOption or
        /// BlendOperation, so callers pass Direct3D 11 enum values. Each change ORs into
        /// blendState_RT1Dirty instead of rebuilding the blend state, so an earlier pending change
        /// stays flagged even if a later call sets an equal value.
        /// </summary>
        public override void SetState(SetStateParam state, int val)
        {
            // The description is ensured on every call, even for states this overload does not
            // handle.
            blendDesc = EnsureBlendDescription(blendDesc);

            if (state == SetStateParam.BLENDFUNC_SRC)
            {
                BlendOption sb = (BlendOption)val;
                blendState_RT1Dirty |= ((int)blendDesc.RenderTarget[0].SourceBlend != (int)sb);
                blendDesc.RenderTarget[0].SourceBlend = sb;
                return;
            }
            if (state == SetStateParam.BLENDFUNC_DEST)
            {
                BlendOption bo = (BlendOption)val;
                blendState_RT1Dirty |= ((int)blendDesc.RenderTarget[0].DestinationBlend != (int)bo);
                blendDesc.RenderTarget[0].DestinationBlend = bo;
                return;
            }

            #region ALPHACHANNEL_BLEND
            // BLENDEQUATIONSEPARATE writes the color BlendOperation, while BLENDEQUATION below
            // writes AlphaBlendOperation.
            if (state == SetStateParam.BLENDEQUATIONSEPARATE)
            {
                BlendOperation bop = (BlendOperation)val;
                blendState_RT1Dirty |= ((int)blendDesc.RenderTarget[0].BlendOperation != (int)bop);
                blendDesc.RenderTarget[0].BlendOperation = bop;
                return;
            }
            if (state == SetStateParam.BLENDFUNCSEPARATE_SRC)
            {
                BlendOption sb = (BlendOption)val;
                blendState_RT1Dirty |= ((int)blendDesc.RenderTarget[0].SourceAlphaBlend != (int)sb);
                blendDesc.RenderTarget[0].SourceAlphaBlend = sb;
                return;
            }
            if (state == SetStateParam.BLENDFUNCSEPARATE_DEST)
            {
                BlendOption sb = (BlendOption)val;
                blendState_RT1Dirty |= ((int)blendDesc.RenderTarget[0].DestinationAlphaBlend != (int)sb);
                blendDesc.RenderTarget[0].DestinationAlphaBlend = sb;
                return;
            }
            if (state == SetStateParam.BLENDEQUATION)
            {
                BlendOperation bop = (BlendOperation)val;
                blendState_RT1Dirty |= ((int)blendDesc.RenderTarget[0].AlphaBlendOperation != (int)bop);
                blendDesc.RenderTarget[0].AlphaBlendOperation = bop;
                return;
            }
            // The blend constant is stored in blendFactor without touching the blend description
            // or the dirty flag.
            if (state == SetStateParam.BLENDCONST_ALPHA)
            {
                blendFactor = val;
                return;
            }
            #endregion
        }


        /// <summary>
        /// No float-valued state is handled; every call returns without effect.
        /// </summary>
        public override void SetState(SetStateParam state, float val)
        {
        }

        /// <summary>
        /// Generic setter for enum-like values, each converted with ToUInt32 under the invariant
        /// culture and then cast. A bool argument binds to the bool overload, since C# prefers a
        /// non-generic method on an otherwise equal match, so DEPTH_FUNC reaches here with non-bool
        /// values.
        /// </summary>
        public override void SetState<T>(SetStateParam state, T val)
        {
            if (state == SetStateParam.DEPTH_FUNC)
            {
                #region DEPTH_FUNC

                // Unlike the bool path, the face operations are copied field by field; with no
                // current state the stencil masks default to 0xff so no bits are masked off.
                DepthStencilStateDescription dssd = new DepthStencilStateDescription();
                dssd.DepthWriteMask = DepthWriteMask.All;

                DepthTestOnOption dtoo = (DepthTestOnOption)val.ToUInt32(CultureInfo.InvariantCulture);
                if (depthStencilState != null)
                {
                    DepthStencilStateDescription currentDssd = depthStencilState.Description;
                    dssd.BackFace.Comparison = currentDssd.BackFace.Comparison;
                    dssd.BackFace.DepthFailOperation = currentDssd.BackFace.DepthFailOperation;
                    dssd.BackFace.FailOperation = currentDssd.BackFace.FailOperation;
                    dssd.BackFace.PassOperation = currentDssd.BackFace.PassOperation;
                    dssd.DepthComparison = currentDssd.DepthComparison;
                    dssd.FrontFace.Comparison = currentDssd.FrontFace.Comparison;
                    dssd.FrontFace.DepthFailOperation = currentDssd.FrontFace.DepthFailOperation;
                    dssd.FrontFace.FailOperation = currentDssd.FrontFace.FailOperation;
                    dssd.FrontFace.PassOperation = currentDssd.FrontFace.PassOperation;
                    dssd.IsStencilEnabled = currentDssd.IsStencilEnabled;
                    dssd.StencilReadMask = currentDssd.StencilReadMask;
                    dssd.StencilWriteMask = currentDssd.StencilWriteMask;
                    DisposeAndNull(ref depthStencilState);
                }
                else
                {
                    dssd.StencilReadMask = 0xff;
                    dssd.StencilWriteMask = 0xff;
                }

                ApplyDepthStencilState(ref dssd, dtoo);

                // Only DepthTestOnOption.On binds the depth view and enables depth clipping; any
                // other value binds the render target alone.
                if (dtoo == DepthTestOnOption.On)
                {
                    if (currentDepthStencil == null || currentDepthStencil.IsDisposed)
                    {
                        SetRenderTargetsAndStates();
                    }
                    dxm.OutputMerger.SetRenderTargets(currentDepthStencil, currentRenderTargetView);
                }
                else
                {
                    dxm.OutputMerger.SetRenderTargets(currentRenderTargetView);
                }

                rasterDesc.IsDepthClipEnabled = (dtoo == DepthTestOnOption.On);
                stateSwitchBatchDirty = true;
                #endregion
                return;
            }

            if (state == SetStateParam.CULLING)
            {
                #region CULLING
                CullingOption cullMode = (CullingOption)val.ToUInt32(CultureInfo.InvariantCulture);
                CullMode cm;

                // Only front and back map to culling; any other value, including unknown ones,
                // means CullMode.None.
                switch (cullMode)
                {
                    case CullingOption.CULLMODE_FRONTFACE:
                        cm = CullMode.Front;
                        break;

                    case CullingOption.CULLMODE_BACKFACE:
                        cm = CullMode.Back;
                        break;

                    default:
                        cm = CullMode.None;
                        break;
                }

                // The rasterizer is marked dirty only on a real change, so repeating the current
                // mode changes nothing.
                if (rasterDesc.CullMode != cm)
                {
                    rasterDesc.CullMode = cm;
                    stateSwitchBatchDirty = true;

                    m_DebugInfo = "CULLING - " + rasterDesc.IsMultisampleEnabled;
                }
                #endregion
                return;
            }
            // The remaining blend cases mirror the int overload and follow the same dirty-flag
            // rule.
            if (state == SetStateParam.BLENDEQUATION)
            {
                #region BLENDEQUATION
                blendDesc = EnsureBlendDescription(blendDesc);
                BlendOperation bop = (BlendOperation)val.ToUInt32(CultureInfo.InvariantCulture);
                blendState_RT1Dirty |= ((int)blendDesc.RenderTarget[0].AlphaBlendOperation != (int)bop);
                blendDesc.RenderTarget[0].AlphaBlendOperation = bop;
                #endregion
                return;
            }
            if (state == SetStateParam.BLENDEQUATIONSEPARATE)
            {
                #region BLENDEQUATIONSEPARATE
                blendDesc = EnsureBlendDescription(blendDesc);
                BlendOperation bop = (BlendOperation)val.ToUInt32(CultureInfo.InvariantCulture);
                blendState_RT1Dirty |= ((int)blendDesc.RenderTarget[0].BlendOperation != (int)bop);
                blendDesc.RenderTarget[0].BlendOperation = bop;
                #endregion
                return;
            }
            if (state == SetStateParam.BLENDFUNCSEPARATE_SRC)
            {
                #region BLENDFUNCSEPARATE_SRC
                blendDesc = EnsureBlendDescription(blendDesc);
                BlendOption sb = (BlendOption)val.ToUInt32(CultureInfo.InvariantCulture);
                blendState_RT1Dirty |= ((int)blendDesc.RenderTarget[0].SourceAlphaBlend != (int)sb);
                blendDesc.RenderTarget[0].SourceAlphaBlend = sb;
                #endregion
                return;
            }
            if (state == SetStateParam.BLENDFUNCSEPARATE_DEST)
            {
                #region BLENDFUNCSEPARATE_DEST
                blendDesc = EnsureBlendDescription(blendDesc);
                BlendOption sb = (BlendOption)val.ToUInt32(CultureInfo.InvariantCulture);
                blendState_RT1Dirty |= ((int)blendDesc.RenderTarget[0].DestinationAlphaBlend != (int)sb);
                blendDesc.RenderTarget[0].DestinationAlphaBlend = sb;
                #endregion
                return;
            }
            if (state == SetStateParam.BLENDFUNC_SRC)
            {
                #region BLENDFUNC_SRC
                blendDesc = EnsureBlendDescription(blendDesc);
                BlendOption sb = (BlendOption)val.ToUInt32(CultureInfo.InvariantCulture);
                blendState_RT1Dirty |= ((int)blendDesc.RenderTarget[0].SourceBlend != (int)sb);
                blendDesc.RenderTarget[0].SourceBlend = sb;
                #endregion
                return;
            }
            if (state == SetStateParam.BLENDFUNC_DEST)
            {
                #region BLENDFUNC_DEST
                blendDesc = EnsureBlendDescription(blendDesc);
                BlendOption bo = (BlendOption)val.ToUInt32(CultureInfo.InvariantCulture);
                blendState_RT1Dirty |= ((int)blendDesc.RenderTarget[0].DestinationBlend != (int)bo);
                blendDesc.RenderTarget[0].DestinationBlend = bo;
                #endregion
                return;
            }
            if (state == SetStateParam.FILLMODE)
            {
                #region FILLMODE
                // The value is cast straight to the Direct3D 11 FillMode, where 2 is wireframe and
                // 3 is solid.
                FillMode fillMode = (FillMode)val.ToUInt32(CultureInfo.InvariantCulture);

                if (rasterDesc.FillMode != fillMode)
                {
                    rasterDesc.FillMode = fillMode;
                    stateSwitchBatchDirty = true;
                    m_DebugInfo = "CULLING - " + rasterDesc.IsMultisampleEnabled;
                }
                #endregion
            }
        }
    }
}
