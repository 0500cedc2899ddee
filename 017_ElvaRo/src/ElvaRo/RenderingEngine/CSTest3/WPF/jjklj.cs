/*
 * Manages Direct3D 11 pipeline state for a rendering engine. It compiles shader sets on demand,
 * uploads a constant buffer of colour settings, and binds the current render target. It also keeps
 * depth-stencil, blend, rasterizer and sampler descriptions in fields (mtrem, mtrgb, mtret, mtren)
 * that the setter overloads rebuild when a value really changes. Depth-stencil and sampler objects
 * are recreated at once; blend and rasterizer edits also raise the flags mtrgd and mtrge. The
 * render-target overloads of mtrqk track the current target, its handle and its view; the depth
 * setters rebind that view with or without the depth view mtrjl.
 */
namespace ElvaRo.RenderingEngine.CSTest3.WPF
{
    using global::System;
    using global::System.Globalization;
    using global::SharpDX;
    using global::SharpDX.D3DCompiler;
    using global::SharpDX.Direct3D;
    using global::SharpDX.Direct3D11;
    using global::SharpDX.DXGI;
    using global::SharpDX.Mathematics.Interop;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;
    using ElvaRo.RenderingEngine.CSTest3.WPF;

    internal partial class jjklj : RenderingEngineBase, jjknq
    {
        /// <summary>
        /// Recompiles the shader set only when needed, releasing every earlier compilation result
        /// and shader before building new ones from the two shader sources and the current counts.
        /// </summary>
        private void mtrqh()
        {
            // Shaders compiled for larger counts are reused. With cached values 4, 2, 1 and mtrkf
            // set, current values 3, 2, 1 return at once, while 5, 2, 1 force a rebuild. Only the
            // first three counts are compared; mtrkb feeds the macros but does not by itself
            // trigger a rebuild.
            if (mtrjy <= mtrkc && mtrjz <= mtrkd && mtrka <= mtrke && mtrkf)
            {
                return;
            }

            // Because the cache is written only here, the cached counts are exactly the values the
            // current shaders were built with.
            mtrkf = true;
            mtrkc = mtrjy;
            mtrkd = mtrjz;
            mtrke = mtrka;
            mttqz(ref mtrhn);
            mttqz(ref mtrho);
            mttqz(ref mtrhv);
            mttqz(ref mtrhw);
            mttqz(ref mtqss);
            mttqz(ref mtqst);
            mttqz(ref mtrgo);
            mttqz(ref mtqtf);
            mttqz(ref mtqtg);
            mttqz(ref mtrgm);
            mttqz(ref mtrgn[0]);
            mttqz(ref mtrgn[1]);
            mttqz(ref mtrgn[2]);
            // The macro set is derived from all four counts, so both vertex/pixel pairs compiled
            // from this source share the same defines.
            ShaderMacro[] array = jjkkr.mtqut(new int[] { mtrjy, mtrjz, mtrka, mtrkb });
            string text = jjkkr.mtquu;
            ShaderFlags shaderFlags = ShaderFlags.None;
            // These four compilation results stay in fields after the shader objects are created,
            // and they are released at the top of the next rebuild.
            mtrhn = mtrpw(text, jjkxj.mudtt(37513), jjkxj.mudtt(37609), shaderFlags, false, array, EffectFlags.None);
            mtrhv = mtrpw(text, jjkxj.mudtt(37600), jjkxj.mudtt(38489), shaderFlags, false, array, EffectFlags.None);
            mtrho = mtrpw(text, jjkxj.mudtt(38584), jjkxj.mudtt(37609), shaderFlags, false, array, EffectFlags.None);
            mtrhw = mtrpw(text, jjkxj.mudtt(38557), jjkxj.mudtt(38489), shaderFlags, false, array, EffectFlags.None);
            mtqss = new VertexShader(mtrfd, (byte[])mtrhn);
            mtqss.DebugName = jjkxj.mudtt(37513);
            mtqtf = new PixelShader(mtrfd, (byte[])mtrhv);
            mtqtf.DebugName = jjkxj.mudtt(37600);
            mtqst = new VertexShader(mtrfd, (byte[])mtrho);
            mtqst.DebugName = jjkxj.mudtt(38584);
            mtqtg = new PixelShader(mtrfd, (byte[])mtrhw);
            mtqtg.DebugName = jjkxj.mudtt(38557);
            // The second source uses its own fixed macro set, so its shaders do not depend on the
            // counts; they are rebuilt only because the whole set is rebuilt together.
            text = jjkkw.mtquu;
            array = jjkkw.mtqut(jjkkw.mtquv);
            mtrhp = mtrpw(text, jjkxj.mudtt(39225), jjkxj.mudtt(37609), shaderFlags, false, array, EffectFlags.None);
            mtrgo = new VertexShader(mtrfd, (byte[])mtrhp);
            mtrgo.DebugName = jjkxj.mudtt(39225);
            // For the remaining pixel shaders, one temporary result is reused: each is released as
            // soon as its shader object exists, and only the vertex-shader result mtrhp is kept in
            // a field.
            CompilationResult val = null;
            val = mtrpw(text, jjkxj.mudtt(39169), jjkxj.mudtt(38489), shaderFlags, false, array, EffectFlags.None);
            mtrgm = new PixelShader(mtrfd, (byte[])val);
            mtrgm.DebugName = jjkxj.mudtt(39169);
            mttqz(ref val);
            val = mtrpw(text, jjkxj.mudtt(39239), jjkxj.mudtt(38489), shaderFlags, false, array, EffectFlags.None);
            mtrgn[0] = new PixelShader(mtrfd, (byte[])val);
            mtrgn[0].DebugName = jjkxj.mudtt(39239);
            mttqz(ref val);
            val = mtrpw(text, jjkxj.mudtt(39248), jjkxj.mudtt(38489), shaderFlags, false, array, EffectFlags.None);
            mtrgn[1] = new PixelShader(mtrfd, (byte[])val);
            mtrgn[1].DebugName = jjkxj.mudtt(39248);
            mttqz(ref val);
            val = mtrpw(text, jjkxj.mudtt(39342), jjkxj.mudtt(38489), shaderFlags, false, array, EffectFlags.None);
            mtrgn[2] = new PixelShader(mtrfd, (byte[])val);
            mtrgn[2].DebugName = jjkxj.mudtt(39342);
            mttqz(ref val);
        }

        /// <summary>
        /// Rounds size up to the next multiple of 16, as Direct3D 11 constant buffer sizes require.
        /// For example, 80 gives 5.0 and stays 80, while 81 gives 5.0625 and becomes 6 * 16 = 96; 0
        /// stays 0.
        /// </summary>
        internal static void mtrqi(ref int size)
        {
            float num = (float)size / 16f;
            int num2 = (int)num;
            if ((float)num2 != num)
            {
                size = (num2 + 1) * 16;
            }
        }

        /// <summary>
        /// Stores the settings and, unless every value is empty, uploads four converted colours and
        /// one float to a constant buffer that is created on first use.
        /// </summary>
        public override void mtyqq(RenderingEngineBase.xwbyz settings)
        {
            mtrkm = settings;
            // When all four colours are empty and the float is zero, mtrkj is cleared and the
            // buffer is left untouched, so an earlier upload stays in it.
            if (settings.mtsqk == ColorRD.Empty && settings.mtsql == ColorRD.Empty && settings.mttyy == ColorRD.Empty && settings.mtsqm == ColorRD.Empty && settings.mttyz == 0f)
            {
                mtrkj = false;
                return;
            }

            mtrkj = true;
            // The buffer is created only once and reused for every later upload.
            if (mtrer == null)
            {
                int num = global::SharpDX.Utilities.SizeOf<jjkit>();
                // The fixed size of 80 bytes overrides the measured struct size; it is already a
                // multiple of 16, so mtrqi leaves it unchanged.
                num = 80;
                mtrqi(ref num);
                // Default usage with no CPU access means the contents can only be written through
                // UpdateSubresource, as done below.
                mtrer = new global::SharpDX.Direct3D11.Buffer(mtrfd, num, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, num);
            }

            jjkit constants = default(jjkit);
            constants.mtpxq = mttvt(settings.mtsqk);
            constants.mtpxr = mttvt(settings.mtsql);
            constants.mtpxs = mttvt(settings.mttyy);
            constants.mtpxt = mttvt(settings.mtsqm);
            constants.mtpxu = settings.mttyz;
            mtred.UpdateSubresource(ref constants, (global::SharpDX.Direct3D11.Resource)mtrer, 0, 0, 0, (ResourceRegion?)null);
        }

        public override void mudzo(int vendorId)
        {
            m_iRemoteDeskTopVendorId = vendorId;
        }

        /// <summary>
        /// Switches a boolean pipeline state. Depth-stencil changes are applied to the device at
        /// once, blend-enable changes rebuild the blend state, and rasterizer changes edit mtret
        /// and set mtrge; states not listed are ignored.
        /// </summary>
        public override void mtter(jjklw state, bool enabled)
        {
            // Rebuilds the depth-stencil state from the current description with full depth
            // writes, choosing the mtrrn variant and stencil reference (1 when enabled, 0 when
            // disabled).
            if (state == jjklw.mtsco)
            {
                DepthStencilStateDescription val = default(DepthStencilStateDescription);
                if (mtrem != null)
                {
                    val = mtrem.Description;
                }

                val.DepthWriteMask = DepthWriteMask.All;
                mttqz(ref mtrem);
                if (enabled)
                {
                    mtrem = mtrrn(lhkma.mtrvq, val);
                    mtred.OutputMerger.SetDepthStencilState(mtrem, 1);
                    // mtrrl recreates the depth view when it is missing or disposed, so mtrjl is
                    // valid before it is bound.
                    if (mtrjl == null || ((DisposeBase)mtrjl).IsDisposed)
                    {
                        mtrrl();
                    }

                    mtred.OutputMerger.SetRenderTargets(mtrjl, mtree);
                }
                else
                {
                    mtrem = mtrrn(lhkma.mtrvr, val);
                    mtred.OutputMerger.SetDepthStencilState(mtrem, 0);
                    // This test reads the description copied before the state was replaced, so the
                    // depth view stays bound only if depth testing was on before the call.
                    if (val.IsDepthEnabled)
                    {
                        if (mtrjl == null || ((DisposeBase)mtrjl).IsDisposed)
                        {
                            mtrrl();
                        }

                        mtred.OutputMerger.SetRenderTargets(mtrjl, mtree);
                    }
                    else
                    {
                        mtred.OutputMerger.SetRenderTargets(mtree);
                    }
                }

                return;
            }

            // Builds a fresh description that keeps the stencil and comparison settings but not
            // IsDepthEnabled, which mtrqj sets from the chosen depth mode.
            if (state == jjklw.mtsbv || state == jjklw.mtsbs)
            {
                DepthStencilStateDescription val2 = default(DepthStencilStateDescription);
                val2.DepthWriteMask = DepthWriteMask.All;
                if (mtrem != null)
                {
                    DepthStencilStateDescription description = mtrem.Description;
                    val2.BackFace = description.BackFace;
                    val2.DepthComparison = description.DepthComparison;
                    val2.FrontFace = description.FrontFace;
                    val2.IsStencilEnabled = description.IsStencilEnabled;
                    val2.StencilReadMask = description.StencilReadMask;
                    val2.StencilWriteMask = description.StencilWriteMask;
                    // Releasing the old state here leaves mtrem null, so mtrqj skips its
                    // comparison and always creates and binds a new state when depth or stencil is
                    // on.
                    mttqz(ref mtrem);
                }

                mtrqj(ref val2, enabled ? jjkmg.mtshj : jjkmg.mtshk);
                if (enabled)
                {
                    if (mtrjl == null || ((DisposeBase)mtrjl).IsDisposed)
                    {
                        mtrrl();
                    }

                    mtred.OutputMerger.SetRenderTargets(mtrjl, mtree);
                }
                else
                {
                    mtred.OutputMerger.SetRenderTargets(mtree);
                }

                // Depth clipping follows the depth mode, and mtrge marks the rasterizer
                // description as changed.
                mtret.IsDepthClipEnabled = enabled;
                mtrge = true;
                return;
            }

            // Exactly one antialiasing path can be on, picked by mtrdy. For example, with a factor
            // of 4 and mtrdy true, enabling gives multisampling and mode mtqar; with a factor of
            // 1, both are off and the mode is mtqas.
            if (state == jjklw.mtsdy)
            {
                mtret.IsAntialiasedLineEnabled = enabled && !mtrdy;
                mtret.IsMultisampleEnabled = m_uiAntiAliasFactor > 1 && enabled && mtrdy;
                m_AntiAliasState = (((bool)mtret.IsMultisampleEnabled) ? RenderingEngineBase.xwbyy.mtqar : RenderingEngineBase.xwbyy.mtqas);
                mtrge = true;
                return;
            }

            // mtrrs supplies the blend description before editing. The blend state is recreated
            // only when the flag actually changes, and the old state is disposed first.
            if (state == jjklw.mtscf)
            {
                mtrgb = mtrrs(mtrgb);
                if ((bool)mtrgb.RenderTarget[0].IsBlendEnabled != enabled)
                {
                    mtrgb.RenderTarget[0].IsBlendEnabled = enabled;
                    if (mtrgc != null)
                    {
                        mtrgc.Dispose();
                    }

                    mtrgc = new global::SharpDX.Direct3D11.BlendState(mtrfd, mtrgb);
                    mtrgd = true;
                }
            }
            else if (state == jjklw.mtsfl)
            {
                mtrgb = mtrrs(mtrgb);
                if (mtrgb.IndependentBlendEnable != enabled)
                {
                    mtrgb.IndependentBlendEnable = enabled;
                    if (mtrgc != null)
                    {
                        mtrgc.Dispose();
                    }

                    mtrgc = new global::SharpDX.Direct3D11.BlendState(mtrfd, mtrgb);
                    mtrgd = true;
                }
            }
            else
            {
                // Same antialiasing rule as the mtsdy branch above.
                if (state == jjklw.mtsel)
                {
                    mtret.IsAntialiasedLineEnabled = enabled && !mtrdy;
                    mtret.IsMultisampleEnabled = m_uiAntiAliasFactor > 1 && enabled && mtrdy;
                    m_AntiAliasState = (((bool)mtret.IsMultisampleEnabled) ? RenderingEngineBase.xwbyy.mtqar : RenderingEngineBase.xwbyy.mtqas);
                    mtrge = true;
                    return;
                }

                if (state == jjklw.mtsch)
                {
                    mtrkk = enabled;
                }
            }
        }

        /// <summary>
        /// Sets a render-target-0 blend factor or operation by casting the integer to the SharpDX
        /// enum. mtrgd is only ever raised here, so changes accumulate across calls until something
        /// else clears it.
        /// </summary>
        public override void mtter(jjklw state, int value)
        {
            // The blend description is refreshed through mtrrs for every state, including mtsdq
            // and states not handled.
            mtrgb = mtrrs(mtrgb);
            switch (state)
            {
                case jjklw.mtsby:
                    {
                        BlendOption val3 = (BlendOption)value;
                        mtrgd |= mtrgb.RenderTarget[0].SourceBlend != val3;
                        mtrgb.RenderTarget[0].SourceBlend = val3;
                        break;
                    }

                case jjklw.mtsbz:
                    {
                        BlendOption val2 = (BlendOption)value;
                        mtrgd |= mtrgb.RenderTarget[0].DestinationBlend != val2;
                        mtrgb.RenderTarget[0].DestinationBlend = val2;
                        break;
                    }

                case jjklw.mtseg:
                    {
                        BlendOperation val4 = (BlendOperation)value;
                        mtrgd |= mtrgb.RenderTarget[0].BlendOperation != val4;
                        mtrgb.RenderTarget[0].BlendOperation = val4;
                        break;
                    }

                case jjklw.mtsfm:
                    {
                        BlendOption sourceAlphaBlend = (BlendOption)value;
                        mtrgd |= mtrgb.RenderTarget[0].SourceAlphaBlend != sourceAlphaBlend;
                        mtrgb.RenderTarget[0].SourceAlphaBlend = sourceAlphaBlend;
                        break;
                    }

                case jjklw.mtsfn:
                    {
                        BlendOption destinationAlphaBlend = (BlendOption)value;
                        mtrgd |= mtrgb.RenderTarget[0].DestinationAlphaBlend != destinationAlphaBlend;
                        mtrgb.RenderTarget[0].DestinationAlphaBlend = destinationAlphaBlend;
                        break;
                    }

                case jjklw.mtsfo:
                    {
                        BlendOperation alphaBlendOperation = (BlendOperation)value;
                        mtrgd |= mtrgb.RenderTarget[0].AlphaBlendOperation != alphaBlendOperation;
                        mtrgb.RenderTarget[0].AlphaBlendOperation = alphaBlendOperation;
                        break;
                    }

                // mtsdq is stored as a plain value with no blend change.
                case jjklw.mtsdq:
                    mtrkl = value;
                    break;
            }
        }

        public override void mtter(jjklw state, float value)
        {
        }

        /// <summary>
        /// Generic variant: each value is converted with ToUInt32 under the invariant culture and
        /// then cast to the matching enum. The depth, cull and fill cases also edit the bound state
        /// or mtret directly.
        /// </summary>
        public override void mtter<T>(jjklw state, T value)
        {
            switch (state)
            {
                case jjklw.mtsbs:
                    {
                        DepthStencilStateDescription val2 = default(DepthStencilStateDescription);
                        val2.DepthWriteMask = DepthWriteMask.All;
                        jjkmg depthMode = (jjkmg)value.ToUInt32(CultureInfo.InvariantCulture);
                        // Copies the stencil face operations, comparisons and masks from the
                        // current state, leaving the depth fields to mtrqj.
                        if (mtrem != null)
                        {
                            DepthStencilStateDescription description = mtrem.Description;
                            val2.BackFace.Comparison = description.BackFace.Comparison;
                            val2.BackFace.DepthFailOperation = description.BackFace.DepthFailOperation;
                            val2.BackFace.FailOperation = description.BackFace.FailOperation;
                            val2.BackFace.PassOperation = description.BackFace.PassOperation;
                            val2.DepthComparison = description.DepthComparison;
                            val2.FrontFace.Comparison = description.FrontFace.Comparison;
                            val2.FrontFace.DepthFailOperation = description.FrontFace.DepthFailOperation;
                            val2.FrontFace.FailOperation = description.FrontFace.FailOperation;
                            val2.FrontFace.PassOperation = description.FrontFace.PassOperation;
                            val2.IsStencilEnabled = description.IsStencilEnabled;
                            val2.StencilReadMask = description.StencilReadMask;
                            val2.StencilWriteMask = description.StencilWriteMask;
                            mttqz(ref mtrem);
                        }
                        else
                        {
                            // With no existing state, the stencil masks default to all bits (255).
                            val2.StencilReadMask = byte.MaxValue;
                            val2.StencilWriteMask = byte.MaxValue;
                        }

                        mtrqj(ref val2, depthMode);
                        // Only mode mtshj attaches the depth view; every other mode binds the
                        // colour view alone and turns depth clipping off.
                        if (depthMode == jjkmg.mtshj)
                        {
                            if (mtrjl == null || ((DisposeBase)mtrjl).IsDisposed)
                            {
                                mtrrl();
                            }

                            mtred.OutputMerger.SetRenderTargets(mtrjl, mtree);
                        }
                        else
                        {
                            mtred.OutputMerger.SetRenderTargets(mtree);
                        }

                        mtret.IsDepthClipEnabled = depthMode == jjkmg.mtshj;
                        mtrge = true;
                        break;
                    }

                case jjklw.mtsca:
                    {
                        jjkly cullSetting = (jjkly)value.ToUInt32(CultureInfo.InvariantCulture);
                        // Maps mtsfs to Front and mtsft to Back; any other setting disables
                        // culling.
                        CullMode cullMode = (cullSetting != jjkly.mtsfs) ? ((cullSetting == jjkly.mtsft) ? CullMode.Back : CullMode.None) : CullMode.Front;
                        if (mtret.CullMode != cullMode)
                        {
                            mtret.CullMode = cullMode;
                            mtrge = true;
                            // The debug text records the multisample flag after each cull or fill
                            // change.
                            base.m_DebugInfo = jjkxj.mudtt(38950) + mtret.IsMultisampleEnabled;
                        }

                        break;
                    }

                case jjklw.mtsby:
                    {
                        mtrgb = mtrrs(mtrgb);
                        BlendOption sourceBlend = (BlendOption)value.ToUInt32(CultureInfo.InvariantCulture);
                        mtrgd |= mtrgb.RenderTarget[0].SourceBlend != sourceBlend;
                        mtrgb.RenderTarget[0].SourceBlend = sourceBlend;
                        break;
                    }

                case jjklw.mtsbz:
                    {
                        mtrgb = mtrrs(mtrgb);
                        BlendOption destinationBlend = (BlendOption)value.ToUInt32(CultureInfo.InvariantCulture);
                        mtrgd |= mtrgb.RenderTarget[0].DestinationBlend != destinationBlend;
                        mtrgb.RenderTarget[0].DestinationBlend = destinationBlend;
                        break;
                    }

                case jjklw.mtseg:
                    {
                        mtrgb = mtrrs(mtrgb);
                        BlendOperation blendOperation = (BlendOperation)value.ToUInt32(CultureInfo.InvariantCulture);
                        mtrgd |= mtrgb.RenderTarget[0].BlendOperation != blendOperation;
                        mtrgb.RenderTarget[0].BlendOperation = blendOperation;
                        break;
                    }

                case jjklw.mtsfm:
                    {
                        mtrgb = mtrrs(mtrgb);
                        BlendOption sourceAlphaBlend = (BlendOption)value.ToUInt32(CultureInfo.InvariantCulture);
                        mtrgd |= mtrgb.RenderTarget[0].SourceAlphaBlend != sourceAlphaBlend;
                        mtrgb.RenderTarget[0].SourceAlphaBlend = sourceAlphaBlend;
                        break;
                    }

                case jjklw.mtsfn:
                    {
                        mtrgb = mtrrs(mtrgb);
                        BlendOption destinationAlphaBlend = (BlendOption)value.ToUInt32(CultureInfo.InvariantCulture);
                        mtrgd |= mtrgb.RenderTarget[0].DestinationAlphaBlend != destinationAlphaBlend;
                        mtrgb.RenderTarget[0].DestinationAlphaBlend = destinationAlphaBlend;
                        break;
                    }

                case jjklw.mtsfo:
                    {
                        mtrgb = mtrrs(mtrgb);
                        BlendOperation alphaBlendOperation = (BlendOperation)value.ToUInt32(CultureInfo.InvariantCulture);
                        mtrgd |= mtrgb.RenderTarget[0].AlphaBlendOperation != alphaBlendOperation;
                        mtrgb.RenderTarget[0].AlphaBlendOperation = alphaBlendOperation;
                        break;
                    }

                case jjklw.mtsbt:
                    {
                        FillMode fillMode = (FillMode)value.ToUInt32(CultureInfo.InvariantCulture);
                        if (mtret.FillMode != fillMode)
                        {
                            mtret.FillMode = fillMode;
                            mtrge = true;
                            base.m_DebugInfo = jjkxj.mudtt(38950) + mtret.IsMultisampleEnabled;
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Applies a depth mode to the description and replaces the bound depth-stencil state only
        /// if the result differs from the current one. mtshj enables LessEqual testing with full
        /// writes, mtshk disables depth, and any other mode leaves the depth fields as given.
        /// </summary>
        private void mtrqj(ref DepthStencilStateDescription description, jjkmg depthMode)
        {
            if (depthMode == jjkmg.mtshj)
            {
                description.DepthComparison = Comparison.LessEqual;
                description.DepthWriteMask = DepthWriteMask.All;
                description.IsDepthEnabled = true;
            }
            else if (depthMode == jjkmg.mtshk)
            {
                description.IsDepthEnabled = false;
            }

            // If the description matches the current state, nothing is rebound and the existing
            // state stays in use.
            if (mtrem == null || !mtpzu(ref description, mtrem.Description))
            {
                mttqz(ref mtrem);
                // A state object is created only when depth or stencil is on; otherwise mtrem
                // stays null after the release.
                if ((bool)description.IsDepthEnabled || (bool)description.IsStencilEnabled)
                {
                    mtrem = new DepthStencilState(mtrfd, description);
                    if (depthMode == jjkmg.mtshj)
                    {
                        mtred.OutputMerger.SetDepthStencilState(mtrem, 1);
                        return;
                    }
                }

                // Binds with reference 0, which includes binding a null mtrem when neither depth
                // nor stencil is enabled.
                mtred.OutputMerger.SetDepthStencilState(mtrem, 0);
            }
        }

        /// <summary>
        /// Compares each field of the two descriptions one by one; first is passed by reference but
        /// is not modified.
        /// </summary>
        private bool mtpzu(ref DepthStencilStateDescription first, DepthStencilStateDescription second)
        {
            return first.BackFace.Comparison == second.BackFace.Comparison && first.BackFace.DepthFailOperation == second.BackFace.DepthFailOperation && first.BackFace.FailOperation == second.BackFace.FailOperation && first.BackFace.PassOperation == second.BackFace.PassOperation && first.DepthComparison == second.DepthComparison && first.DepthWriteMask == second.DepthWriteMask && first.FrontFace.Comparison == second.FrontFace.Comparison && first.FrontFace.DepthFailOperation == second.FrontFace.DepthFailOperation && first.FrontFace.FailOperation == second.FrontFace.FailOperation && first.FrontFace.PassOperation == second.FrontFace.PassOperation && first.IsDepthEnabled == second.IsDepthEnabled && first.IsStencilEnabled == second.IsStencilEnabled && first.StencilReadMask == second.StencilReadMask && first.StencilWriteMask == second.StencilWriteMask;
        }

        /// <summary>
        /// Makes the render target found under handle current, if the lookup yields a jjklo with a
        /// texture; otherwise nothing happens. With release set, the handle is also freed
        /// afterwards.
        /// </summary>
        public override void mtrqk(int index, ref int handle, bool release = false)
        {
            if (mttfk.mttqx(handle) is jjklo renderTarget && renderTarget.mtqro != null)
            {
                mtrqk(renderTarget);
                if (release)
                {
                    // A copy of the handle is released, and its reset value is written back to the
                    // caller's variable.
                    int handleCopy = handle;
                    mttfk.mttqz(ref handleCopy);
                    handle = handleCopy;
                }
            }
        }

        /// <summary>
        /// Reuses the current target when it already wraps this texture; otherwise wraps the
        /// texture in a new jjklo before binding.
        /// </summary>
        private void mtrqk(Texture2D texture, bool owned = true)
        {
            if (mtreh != null && mtreh.mtqro == texture)
            {
                mtrqk(mtreh);
                return;
            }

            jjklo renderTarget = new jjklo(this, texture, true);
            mtrqk(renderTarget);
        }

        /// <summary>
        /// Binds a target as the sole render target. It switches the tracked handle when the target
        /// changes and rebuilds the view when its texture differs; targets that are null or lack
        /// mtsaw are ignored.
        /// </summary>
        private void mtrqk(jjklo target)
        {
            if (target != null && target.mtsaw)
            {
                // A target marked mtqxf or whose texture is disposed cannot be bound.
                if (target.mtqxf || ((DisposeBase)target.mtqro).IsDisposed)
                {
                    throw new ArgumentException(jjkxj.mudtt(39108));
                }

                if (target != mtreh)
                {
                    mtreh = target;
                    // The previous target's handle is released, and mtrek is cleared first if it
                    // refers to that same handle.
                    if (mtrei >= 0)
                    {
                        if (mtrek == mtrei)
                        {
                            mtrek = -1;
                        }

                        mttfk.mttqz(ref mtrei);
                    }

                    mtrei = mttfk.mttqv(mtreh, false);
                    // mtrek mirrors the new handle only when m_bUseSaveSurface is set; otherwise
                    // it is -1.
                    mtrek = (m_bUseSaveSurface ? mtrei : (-1));
                }

                // A texture change invalidates the existing view, which is released so that the
                // next step builds one over mtrfh.
                if (mtrfh == null || mtreh.mtqro != mtrfh)
                {
                    mttqz(ref mtree);
                    mtrud = mtreh.mtqro;
                    mtqfj = false;
                }

                if (mtree == null || ((DisposeBase)mtree).IsDisposed)
                {
                    mtree = new RenderTargetView(mtrfd, (global::SharpDX.Direct3D11.Resource)mtrfh);
                }

                // Only the colour view is bound here; the depth setters add mtrjl when depth is
                // enabled.
                mtred.OutputMerger.SetRenderTargets(mtree);
            }
        }

        /// <summary>
        /// Changes one texture address axis of the shared sampler state, recreating it only when
        /// that axis differs; sampler states other than the three address axes are ignored.
        /// </summary>
        public override void mudvb(int sampler, RenderingDefinitions.SamplerState samplerState, jjkma addressMode)
        {
            // addressMode is converted implicitly to the SharpDX address mode.
            TextureAddressMode val = addressMode;
            if (samplerState == RenderingDefinitions.SamplerState.AddressU)
            {
                SamplerStateDescription val4 = default(SamplerStateDescription);
                if (mtren != null)
                {
                    // mtrrp fills the description from the current sampler; without one, the
                    // description keeps its all-default fields.
                    mtrrp(ref val4);
                }

                if (val4.AddressU != val)
                {
                    mttqz(ref mtren);
                    val4.AddressU = val;
                    // A zero axis is not a valid address mode, since Direct3D 11 modes start at
                    // Wrap = 1, so the other unset axes default to Clamp before the sampler is
                    // created.
                    if (val4.AddressV == 0)
                    {
                        val4.AddressV = TextureAddressMode.Clamp;
                    }

                    if (val4.AddressW == 0)
                    {
                        val4.AddressW = TextureAddressMode.Clamp;
                    }

                    mtren = new global::SharpDX.Direct3D11.SamplerState(mtrfd, val4);
                }
            }
            else if (samplerState == RenderingDefinitions.SamplerState.AddressV)
            {
                SamplerStateDescription val2 = default(SamplerStateDescription);
                if (mtren != null)
                {
                    mtrrp(ref val2);
                }

                // Same rebuild as for AddressU, with the V axis changed and the other two axes
                // defaulting to Clamp.
                if (val2.AddressV != val)
                {
                    mttqz(ref mtren);
                    val2.AddressV = addressMode;
                    if (val2.AddressU == 0)
                    {
                        val2.AddressU = TextureAddressMode.Clamp;
                    }

                    if (val2.AddressW == 0)
                    {
                        val2.AddressW = TextureAddressMode.Clamp;
                    }

                    mtren = new global::SharpDX.Direct3D11.SamplerState(mtrfd, val2);
                }
            }
            else if (samplerState == RenderingDefinitions.SamplerState.AddressW)
            {
                SamplerStateDescription val3 = default(SamplerStateDescription);
                if (mtren != null)
                {
                    mtrrp(ref val3);
                }

                // Same rebuild for the W axis, with U and V defaulting to Clamp when unset.
                if (val3.AddressW != val)
                {
                    mttqz(ref mtren);
                    val3.AddressW = addressMode;
                    if (val3.AddressU == 0)
                    {
                        val3.AddressU = TextureAddressMode.Clamp;
                    }

                    if (val3.AddressV == 0)
                    {
                        val3.AddressV = TextureAddressMode.Clamp;
                    }

                    mtren = new global::SharpDX.Direct3D11.SamplerState(mtrfd, val3);
                }
            }
        }
    }

}
