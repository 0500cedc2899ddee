/*
 * Sets the state of a Direct3D 11 rendering engine through SharpDX: clip colours and curvature in
 * a constant buffer, depth-stencil, rasterizer, blend and sampler state, and the bound render
 * target. Most setters start from a description struct. Depth-stencil, blend on/off and sampler
 * changes rebuild their state object at once. Rasterizer changes and per-field blend changes only
 * edit the cached description and raise t_bRasterizerStateChanged or t_bBlendStateChanged. Every
 * depth-stencil path ends in setDSState, which compares the new description with the live state
 * through getDSState and creates a new object only when they differ. Render-target binding keeps
 * one resource-manager handle for the current MultiGPUResource_i and rebuilds the render target
 * view whenever the back buffer texture changes.
 */
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D11;
using System;
using System.Globalization;

namespace LightningChartAPI
{
    internal partial class LightningChart_DirectX11 : RenderingEngineBase, Interface_LightningChartAPI
    {
        /// <summary>
        /// Rounds the value up in place to the next multiple of 16, the size unit Direct3D 11
        /// requires for constant buffers. For example, 70 / 16 = 4.375 truncates to 4, so the value
        /// becomes 5 * 16 = 80. An exact multiple such as 80 gives 5.0, which equals its
        /// truncation, so it is left unchanged; 0 also stays 0.
        /// </summary>
        internal static void AlignToConstantSize(ref int a_valueToBeAligned)
        {
            float temp = (float)a_valueToBeAligned / 16f;
            int floatAsint = (int)temp;
            // A fractional part left after the division means the value is not yet a multiple of
            // 16.
            if (floatAsint != temp)     // then there will be padding need with int value
            {
                a_valueToBeAligned = (floatAsint + 1) * 16;
            }
        }
        /// <summary>
        /// Always keeps a reference to the engine-side buffer in cbuffer, then writes data to the
        /// GPU only when some clip setting is non-default. The GPU buffer is created on first need
        /// and reused afterwards. This method only uploads the data; it does not bind the buffer to
        /// any shader stage.
        /// </summary>
        public override void SetConstantBuffer(Interface_EngineConstantBuffer a_cbuffer)
        {
            cbuffer = a_cbuffer;

            // If all four clip colours are Empty and the curvature is exactly 0, there is nothing
            // to clip. The method records that in m_bClipRectTouched and returns before creating
            // or updating any GPU buffer.
            if (a_cbuffer.m_ClpTopCol == ColorRD.Empty
                && a_cbuffer.m_ClpBotCol == ColorRD.Empty
                && a_cbuffer.m_ClpLefCol == ColorRD.Empty
                && a_cbuffer.m_ClpRigCol == ColorRD.Empty
                && a_cbuffer.m_fCurvature == 0f)
            {
                m_bClipRectTouched = false;
                return;
            }
            else
            {
                m_bClipRectTouched = true;
            }

            // Created once per engine and then reused by later calls, so the size set here fixes
            // the layout for the buffer's lifetime.
            if (t_Constant == null)
            {
                int iStsize = SharpDX.Utilities.SizeOf<tEngineConstantBuffer>();
                // The size used is fixed at 80 bytes, replacing the value measured from the
                // struct. Because 80 is already a multiple of 16, the alignment call leaves it at
                // 80.
                iStsize = 80;
                AlignToConstantSize(ref iStsize);
                // Default usage with no CPU access means the buffer cannot be mapped; its contents
                // can only change through UpdateSubresource, as done below.
                t_Constant = new SharpDX.Direct3D11.Buffer(t_Device, iStsize, ResourceUsage.Default, BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, iStsize);
            }
            // Each colour passes through ProcessDrawingColor before upload, so the GPU receives
            // the engine's drawing form of the colour rather than the raw value. Curvature is
            // copied as is.
            tEngineConstantBuffer vs_constant = new tEngineConstantBuffer();
            vs_constant.m_ClpTopCol = ProcessDrawingColor(a_cbuffer.m_ClpTopCol);
            vs_constant.m_ClpBotCol = ProcessDrawingColor(a_cbuffer.m_ClpBotCol);
            vs_constant.m_ClpLefCol = ProcessDrawingColor(a_cbuffer.m_ClpLefCol);
            vs_constant.m_ClpRigCol = ProcessDrawingColor(a_cbuffer.m_ClpRigCol);
            vs_constant.m_fCurvature = a_cbuffer.m_fCurvature;
            t_Context.UpdateSubresource(ref vs_constant, t_Constant);
        }
        public override void SetRemoteDeskTopVendorId(int vendorId)
        {
            m_iRemoteDeskTopVendorId = vendorId;
        }

        /// <summary>
        /// Boolean render switches. Depth and stencil cases rebuild the depth-stencil state and
        /// rebind the render targets at once. Anti-alias and multisample cases only edit the
        /// rasterizer description and set t_bRasterizerStateChanged. Blend cases rebuild the
        /// BlendState object only when the value actually changes.
        /// </summary>
        public override void SetParameter(EnumRenderingParameters a_Parameter, bool a_bValue)
        {
            switch (a_Parameter)
            {
                case EnumRenderingParameters.DepthTest:
                    {
                    // Starts from the live state's description when one exists, so stencil
                    // settings survive the depth toggle; otherwise it starts from a zeroed
                    // description.
                    DepthStencilStateDescription Description = new DepthStencilStateDescription();
                    if (t_DepthStencil != null)
                    {
                        Description = t_DepthStencil.Description;
                    }

                    // Depth writes are forced on in both branches; enabling or disabling is left
                    // to the description returned by getDepthStencilState.
                    Description.DepthWriteMask = DepthWriteMask.All;
                        if (t_DepthStencil != null)
                        {
                            // The old state object is released before its replacement is built, so
                            // t_DepthStencil never holds a disposed object after this case.
                            t_DepthStencil.Dispose();
                            t_DepthStencil = null;
                        }

                        // When enabled, the stencil reference is 1 and a depth view must exist.
                        // SetDepthBuffer creates it lazily if it is missing or was disposed, and
                        // then both views are bound. When disabled, the stencil reference is 0 and
                        // only the colour target is bound.
                        if (a_bValue)
                        {
                            t_DepthStencil = getDepthStencilState(em_DepthStencilStates.Depth_TestEnabled, Description);
                            t_Context.OutputMerger.SetDepthStencilState(t_DepthStencil, 1);
                            if (t_pDsv == null || t_pDsv.IsDisposed)
                            {
                                SetDepthBuffer();
                            }
                            t_Context.OutputMerger.SetRenderTargets(t_pDsv, t_RenderTargetView);
                        }
                        else
                        {
                            t_DepthStencil = getDepthStencilState(em_DepthStencilStates.Depth_TestDisabled, Description);
                            t_Context.OutputMerger.SetDepthStencilState(t_DepthStencil, 0);
                            t_Context.OutputMerger.SetRenderTargets(t_RenderTargetView);
                        }
                        break;
                    }
                // Stencil and Scissor share this path. Only the face operations, depth comparison,
                // stencil enable and stencil masks are carried over from the live state. Depth
                // enable is decided anew by setDSState from a_bValue, and depth writes are reset
                // to All.
                case EnumRenderingParameters.Stencil:
                case EnumRenderingParameters.Scissor:
                    {
                        DepthStencilStateDescription Description = new DepthStencilStateDescription();
                        Description.DepthWriteMask = DepthWriteMask.All;
                        if (t_DepthStencil != null)
                        {
                            var DS = t_DepthStencil.Description;
                            Description.BackFace = DS.BackFace;
                            Description.DepthComparison = DS.DepthComparison;
                            Description.FrontFace = DS.FrontFace;
                            Description.IsStencilEnabled = DS.IsStencilEnabled;
                            Description.StencilReadMask = DS.StencilReadMask;
                            Description.StencilWriteMask = DS.StencilWriteMask;
                            // Disposing here leaves t_DepthStencil null, so setDSState's
                            // comparison is skipped and it always builds and binds a fresh state
                            // whenever depth or stencil ends up enabled.
                            t_DepthStencil.Dispose();
                            t_DepthStencil = null;
                        }
                        this.setDSState(ref Description, a_bValue ? tDepthTestEnabled.Yes : tDepthTestEnabled.No);
                        // Mirrors the depth toggle: the depth view is created if needed and bound
                        // only when enabled, and the colour target is bound alone otherwise.
                        if (a_bValue)
                        {
                            if (t_pDsv == null || t_pDsv.IsDisposed)
                            {
                                SetDepthBuffer();
                            }
                            t_Context.OutputMerger.SetRenderTargets(t_pDsv, t_RenderTargetView);
                        }
                        else
                        {
                            t_Context.OutputMerger.SetRenderTargets(t_RenderTargetView);
                        }
                        // Depth clipping follows the same flag. Only the description and the dirty
                        // flag change here; no rasterizer state object is created in this method.
                        t_RasterizerState.IsDepthClipEnabled = a_bValue;
                        t_bRasterizerStateChanged = true;
                        break;
                    }
                case EnumRenderingParameters.AntiAliasEnabled:
                    // Line anti-aliasing is used only when hardware anti-aliasing is off.
                    // Multisampling needs the flag, hardware anti-aliasing and a factor above 1.
                    // Example: factor 4 with hardware AA on gives lines off, multisample on and
                    // ResolvedToOn; factor 1 gives both off and ResolvedToOff.
                    t_RasterizerState.IsAntialiasedLineEnabled = a_bValue && !t_bHWAntiAlias;
                    t_RasterizerState.IsMultisampleEnabled = m_uiAntiAliasFactor > 1 && a_bValue && t_bHWAntiAlias;
                    m_AntiAliasState = t_RasterizerState.IsMultisampleEnabled ? em_AntiAliasState.ResolvedToOn
                        : em_AntiAliasState.ResolvedToOff;
                    t_bRasterizerStateChanged = true;
                    break;
                case EnumRenderingParameters.Blend:
                    {
                        // Takes the blend description through returnBlendState and compares only
                        // render target 0. The old BlendState is disposed and a new one is built
                        // only when the enable flag really changes, which also keeps
                        // t_bBlendStateChanged from being raised by repeated identical calls.
                        t_BlendState = returnBlendState(t_BlendState);
                        if (t_BlendState.RenderTarget[0].IsBlendEnabled != a_bValue)
                        {
                            t_BlendState.RenderTarget[0].IsBlendEnabled = a_bValue;
                            if (t_pBlendState != null)
                            {
                                t_pBlendState.Dispose();
                            }
                            t_pBlendState = new BlendState(t_Device, t_BlendState);
                            t_bBlendStateChanged = true;
                        }
                        break;
                    }
                // Same pattern as Blend, applied to the IndependentBlendEnable flag of the whole
                // description.
                case EnumRenderingParameters.IndependentBlend:
                    {
                        t_BlendState = returnBlendState(t_BlendState);
                        if (t_BlendState.IndependentBlendEnable != a_bValue)
                        {
                            t_BlendState.IndependentBlendEnable = a_bValue;
                            if (t_pBlendState != null)
                            {
                                t_pBlendState.Dispose();
                            }
                            t_pBlendState = new BlendState(t_Device, t_BlendState);
                            t_bBlendStateChanged = true;
                        }
                        break;
                    }
                // Handled exactly like AntiAliasEnabled, so both parameters resolve through the
                // same hardware and factor rules.
                case EnumRenderingParameters.Multisample:
                    t_RasterizerState.IsAntialiasedLineEnabled = a_bValue && !t_bHWAntiAlias;
                    t_RasterizerState.IsMultisampleEnabled = m_uiAntiAliasFactor > 1 && a_bValue && t_bHWAntiAlias;
                    m_AntiAliasState = t_RasterizerState.IsMultisampleEnabled ? em_AntiAliasState.ResolvedToOn
                        : em_AntiAliasState.ResolvedToOff;
                    t_bRasterizerStateChanged = true;
                    break;
                // Only stores the flag in t_bOD; no depth-stencil state is rebuilt by this case.
                case EnumRenderingParameters.DepthWriteMask:
                    t_bOD = a_bValue;
                break;
                // OverrideDepth and any unlisted parameter are accepted and ignored.
                case EnumRenderingParameters.OverrideDepth:
                break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Integer blend settings for render target 0. Each value is cast straight to the SharpDX
        /// enum, so callers must pass Direct3D 11 numeric values. Unlike the boolean overload, no
        /// BlendState object is created here; the description is edited and the change is recorded
        /// for later use.
        /// </summary>
        public override void SetParameter(EnumRenderingParameters a_Parameter, int a_iValue)
        {
            // Fetched before the switch, so even ClipTouched or an unknown parameter passes the
            // description through returnBlendState.
            t_BlendState = returnBlendState(t_BlendState);
            switch (a_Parameter)
            {
                case EnumRenderingParameters.SourceBlend:
                    {
                        BlendOption source = (BlendOption)a_iValue;
                        // OR-assignment keeps the dirty flag true once any call has changed a
                        // field; setting a field to its current value never clears it.
                        t_bBlendStateChanged |= !(t_BlendState.RenderTarget[0].SourceBlend == source);
                        t_BlendState.RenderTarget[0].SourceBlend = source;
                        break;
                    }
                case EnumRenderingParameters.DestinationBlend:
                    {
                        BlendOption dest = (BlendOption)a_iValue;
                        t_bBlendStateChanged |= !(t_BlendState.RenderTarget[0].DestinationBlend == dest);
                        t_BlendState.RenderTarget[0].DestinationBlend = dest;
                        break;
                    }
                case EnumRenderingParameters.BlendOp:
                    {
                        BlendOperation mOperation = (SharpDX.Direct3D11.BlendOperation)a_iValue;
                        t_bBlendStateChanged |= !(t_BlendState.RenderTarget[0].BlendOperation == mOperation);
                        t_BlendState.RenderTarget[0].BlendOperation = mOperation;
                        break;
                    }
                case EnumRenderingParameters.SourceBlendAlpha:
                    {
                        BlendOption source = (SharpDX.Direct3D11.BlendOption)a_iValue;
                        t_bBlendStateChanged |= !(t_BlendState.RenderTarget[0].SourceAlphaBlend == source);
                        t_BlendState.RenderTarget[0].SourceAlphaBlend = source;
                        break;
                    }
                case EnumRenderingParameters.DestinationBlendAlpha:
                    {
                        BlendOption dest = (BlendOption)a_iValue;
                        t_bBlendStateChanged |= !(t_BlendState.RenderTarget[0].DestinationAlphaBlend == dest);
                        t_BlendState.RenderTarget[0].DestinationAlphaBlend = dest;
                        break;
                    }
                case EnumRenderingParameters.BlendOpAlpha:
                    {
                        BlendOperation mOperation = (SharpDX.Direct3D11.BlendOperation)a_iValue;
                        t_bBlendStateChanged |= !(t_BlendState.RenderTarget[0].AlphaBlendOperation == mOperation);
                        t_BlendState.RenderTarget[0].AlphaBlendOperation = mOperation;
                        break;
                    }
                // Stores the clip mask only; unlike the other cases, it has nothing to do with
                // blending.
                case EnumRenderingParameters.ClipTouched:
                    t_ClipRectMask = a_iValue;
                    break;
            }
        }

        /// <summary>
        /// Float parameters are accepted and have no effect.
        /// </summary>
        public override void SetParameter(EnumRenderingParameters a_Parameter, float a_fValue)
        {

        }

        /// <summary>
        /// Generic form: each value is turned into a number with ToUInt32 under the invariant
        /// culture and then cast to the matching enum. It repeats the blend cases of the integer
        /// overload and adds the depth/scissor mode, fill mode and culling mode. Parameters it does
        /// not list are ignored.
        /// </summary>
        public override void SetParameter<TVal>(EnumRenderingParameters a_Parameter, TVal a_oValue)
        {
            switch (a_Parameter)
            {
                case EnumRenderingParameters.Scissor:
                    {
                        DepthStencilStateDescription Description = new DepthStencilStateDescription();
                        Description.DepthWriteMask = DepthWriteMask.All;
                        // The value is read as a tDepthTestEnabled, so values other than Yes and
                        // No reach setDSState, which then leaves depth enable and comparison as
                        // they came.
                        tDepthTestEnabled mstate = (tDepthTestEnabled)a_oValue.ToUInt32(CultureInfo.InvariantCulture);

                        #region [copy state]
                        // Copies the live state field by field, including each face's operations.
                        // DepthWriteMask and IsDepthEnabled are not copied, because write mask is
                        // forced to All above and depth enable is set by setDSState.
                        if (t_DepthStencil != null)
                        {
                            var DS = t_DepthStencil.Description;
                            Description.BackFace.Comparison = DS.BackFace.Comparison;
                            Description.BackFace.DepthFailOperation = DS.BackFace.DepthFailOperation;
                            Description.BackFace.FailOperation = DS.BackFace.FailOperation;
                            Description.BackFace.PassOperation = DS.BackFace.PassOperation;
                            Description.DepthComparison = DS.DepthComparison;
                            Description.FrontFace.Comparison = DS.FrontFace.Comparison;
                            Description.FrontFace.DepthFailOperation = DS.FrontFace.DepthFailOperation;
                            Description.FrontFace.FailOperation = DS.FrontFace.FailOperation;
                            Description.FrontFace.PassOperation = DS.FrontFace.PassOperation;
                            Description.IsStencilEnabled = DS.IsStencilEnabled;
                            Description.StencilReadMask = DS.StencilReadMask;
                            Description.StencilWriteMask = DS.StencilWriteMask;
                            t_DepthStencil.Dispose();
                            t_DepthStencil = null;
                        }
                        else
                        {
                            // With no live state, the stencil masks default to 255 so all stencil
                            // bits are read and written.
                            Description.StencilReadMask = 255;
                            Description.StencilWriteMask = 255;
                        }
                        #endregion

                        this.setDSState(ref Description, mstate);
                        // Only Yes counts as depth on, for both the bound depth view and the
                        // rasterizer's depth clipping; any other value binds the colour target
                        // alone.
                        if (mstate == tDepthTestEnabled.Yes)
                        {
                            if (t_pDsv == null || t_pDsv.IsDisposed)
                            {
                                SetDepthBuffer();
                            }
                            t_Context.OutputMerger.SetRenderTargets(t_pDsv, t_RenderTargetView);
                        }
                        else
                        {
                            t_Context.OutputMerger.SetRenderTargets(t_RenderTargetView);
                        }
                        t_RasterizerState.IsDepthClipEnabled = (mstate == tDepthTestEnabled.Yes);
                        t_bRasterizerStateChanged = true;
                        break;
                    }

                case EnumRenderingParameters.FillMode:
                    {
                        SharpDX.Direct3D11.FillMode mFillMode = (SharpDX.Direct3D11.FillMode)a_oValue.ToUInt32(CultureInfo.InvariantCulture);
                        // Compared before assigning, so an unchanged fill mode does not raise the
                        // rasterizer dirty flag.
                        if (t_RasterizerState.FillMode != mFillMode)
                        {
                            t_RasterizerState.FillMode = mFillMode;
                            t_bRasterizerStateChanged = true;
                            // m_DebugInfo records the current multisample setting each time the
                            // fill mode actually changes.
                            m_DebugInfo = "Anti Ali: " + t_RasterizerState.IsMultisampleEnabled.ToString();
                        }
                        break;
                    }

                case EnumRenderingParameters.CullingMode:
                    {
                        tCullingMode mOperation = (tCullingMode)a_oValue.ToUInt32(CultureInfo.InvariantCulture);
                        SharpDX.Direct3D11.CullMode mOperation2;
                        // Positive culls front faces, Inverse_Positive culls back faces, and every
                        // other value turns culling off.
                        if (mOperation == tCullingMode.Positive)
                        {
                            mOperation2 = SharpDX.Direct3D11.CullMode.Front;
                        }
                        else if (mOperation == tCullingMode.Inverse_Positive)
                        {
                            mOperation2 = SharpDX.Direct3D11.CullMode.Back;
                        }
                        else
                        {
                            mOperation2 = SharpDX.Direct3D11.CullMode.None;
                        }
                        if (t_RasterizerState.CullMode != mOperation2)
                        {
                            t_RasterizerState.CullMode = mOperation2;
                            t_bRasterizerStateChanged = true;
                            m_DebugInfo = "Anti Ali: " + t_RasterizerState.IsMultisampleEnabled.ToString();
                        }
                        break;
                    }

                case EnumRenderingParameters.BlendOpAlpha:
                    {
                        // These blend cases match the integer overload, except that each case
                        // fetches the description from returnBlendState itself.
                        t_BlendState = returnBlendState(t_BlendState);
                        BlendOperation mOperation = (SharpDX.Direct3D11.BlendOperation)a_oValue.ToUInt32(CultureInfo.InvariantCulture);
                        t_bBlendStateChanged |= !(t_BlendState.RenderTarget[0].AlphaBlendOperation == mOperation);
                        t_BlendState.RenderTarget[0].AlphaBlendOperation = mOperation;
                        break;
                    }

                case EnumRenderingParameters.BlendOp:
                    {
                        t_BlendState = returnBlendState(t_BlendState);
                        BlendOperation mOperation = (SharpDX.Direct3D11.BlendOperation)a_oValue.ToUInt32(CultureInfo.InvariantCulture);
                        t_bBlendStateChanged |= !(t_BlendState.RenderTarget[0].BlendOperation == mOperation);
                        t_BlendState.RenderTarget[0].BlendOperation = mOperation;
                        break;
                    }
                case EnumRenderingParameters.SourceBlend:
                    {
                        t_BlendState = returnBlendState(t_BlendState);
                        BlendOption source = (SharpDX.Direct3D11.BlendOption)a_oValue.ToUInt32(CultureInfo.InvariantCulture);
                        t_bBlendStateChanged |= !(t_BlendState.RenderTarget[0].SourceBlend == source);
                        t_BlendState.RenderTarget[0].SourceBlend = source;
                        break;
                    }
                case EnumRenderingParameters.DestinationBlend:
                    {
                        t_BlendState = returnBlendState(t_BlendState);
                        BlendOption dest = (BlendOption)a_oValue.ToUInt32(CultureInfo.InvariantCulture);
                        t_bBlendStateChanged |= !(t_BlendState.RenderTarget[0].DestinationBlend == dest);
                        t_BlendState.RenderTarget[0].DestinationBlend = dest;
                        break;
                    }
                case EnumRenderingParameters.SourceBlendAlpha:
                    {
                        t_BlendState = returnBlendState(t_BlendState);
                        BlendOption source = (SharpDX.Direct3D11.BlendOption)a_oValue.ToUInt32(CultureInfo.InvariantCulture);
                        t_bBlendStateChanged |= !(t_BlendState.RenderTarget[0].SourceAlphaBlend == source);
                        t_BlendState.RenderTarget[0].SourceAlphaBlend = source;
                        break;
                    }
                case EnumRenderingParameters.DestinationBlendAlpha:
                    {
                        t_BlendState = returnBlendState(t_BlendState);
                        BlendOption dest = (BlendOption)a_oValue.ToUInt32(CultureInfo.InvariantCulture);
                        t_bBlendStateChanged |= !(t_BlendState.RenderTarget[0].DestinationAlphaBlend == dest);
                        t_BlendState.RenderTarget[0].DestinationAlphaBlend = dest;
                        break;
                    }
            }
        }
        /// <summary>
        /// Applies the depth-test mode to the description, then rebuilds and binds the
        /// depth-stencil state only if the result differs from the live one. Yes sets LessEqual
        /// comparison, full depth writes and depth enabled. No only clears depth enable. Any other
        /// value keeps the description's depth fields as given. Callers depend on it to bind, so
        /// they dispose t_DepthStencil first when they need a guaranteed rebind.
        /// </summary>
        private void setDSState(ref DepthStencilStateDescription Description, tDepthTestEnabled a_mst)
        {
            if (a_mst == tDepthTestEnabled.Yes)
            {
                Description.DepthComparison = SharpDX.Direct3D11.Comparison.LessEqual;
                Description.DepthWriteMask = SharpDX.Direct3D11.DepthWriteMask.All;
                Description.IsDepthEnabled = true;
            }
            else if (a_mst == tDepthTestEnabled.No)
            {
                Description.IsDepthEnabled = false;
            }
            // When the live state matches field for field, it is kept and nothing is rebound.
            if (t_DepthStencil == null || !getDSState(ref Description, t_DepthStencil.Description))
            {
                if (t_DepthStencil != null)
                {
                    t_DepthStencil.Dispose();
                    t_DepthStencil = null;
                }
                // A state object is built only when depth or stencil is on. The stencil reference
                // is 1 for Yes and 0 otherwise.
                if (Description.IsDepthEnabled || Description.IsStencilEnabled)
                {
                    t_DepthStencil = new DepthStencilState(t_Device, Description);
                    if (a_mst == tDepthTestEnabled.Yes)
                    {
                        t_Context.OutputMerger.SetDepthStencilState(t_DepthStencil, 1);
                    }
                    else
                    {
                        t_Context.OutputMerger.SetDepthStencilState(t_DepthStencil, 0);
                    }
                }
                else
                {
                    // Neither depth nor stencil is on, and t_DepthStencil is null at this point,
                    // so null is bound. This returns the pipeline to Direct3D 11's default
                    // depth-stencil state.
                    t_Context.OutputMerger.SetDepthStencilState(t_DepthStencil, 0);
                }
            }
        }

        /// <summary>
        /// Returns true only when all 14 compared fields match: four per face, depth comparison,
        /// write mask, both enable flags and both stencil masks. Description is passed by ref but
        /// not modified.
        /// </summary>
        private bool getDSState(ref DepthStencilStateDescription Description, DepthStencilStateDescription DS)
        {
            bool bRet = false;
            bRet = Description.BackFace.Comparison == DS.BackFace.Comparison
                && Description.BackFace.DepthFailOperation == DS.BackFace.DepthFailOperation
                && Description.BackFace.FailOperation == DS.BackFace.FailOperation
                && Description.BackFace.PassOperation == DS.BackFace.PassOperation
                && Description.DepthComparison == DS.DepthComparison
                && Description.DepthWriteMask == DS.DepthWriteMask
                && Description.FrontFace.Comparison == DS.FrontFace.Comparison
                && Description.FrontFace.DepthFailOperation == DS.FrontFace.DepthFailOperation
                && Description.FrontFace.FailOperation == DS.FrontFace.FailOperation
                && Description.FrontFace.PassOperation == DS.FrontFace.PassOperation
                && Description.IsDepthEnabled == DS.IsDepthEnabled
                && Description.IsStencilEnabled == DS.IsStencilEnabled
                && Description.StencilReadMask == DS.StencilReadMask
                && Description.StencilWriteMask == DS.StencilWriteMask;
            return bRet;
        }

        /// <summary>
        /// Looks up the handle in the resource manager and binds it only if it is a
        /// MultiGPUResource_i holding a texture; any other handle is silently ignored.
        /// </summary>
        public override void SetRenderTarget(int index, ref int handle, bool preserveHandle = false)
        {
            if (t_ResourceManager.getResource(handle) is MultiGPUResource_i tRes && tRes.m_Resource != null)
            {
                SetRenderTarget(tRes);
                // Releases a copy of the handle, so releaseHandle's by-ref write cannot change the
                // caller's variable.
                if (preserveHandle)
                {
                    int hld = handle;
                    t_ResourceManager.releaseHandle(ref hld);
                }
            }
        }
        /// <summary>
        /// Wraps a raw texture for binding. If the current target already wraps this texture, the
        /// existing wrapper is rebound so its handle is kept. Otherwise a new wrapper is created
        /// around the texture.
        /// </summary>
        private void SetRenderTarget(SharpDX.Direct3D11.Texture2D a_pRenderTargetHandle, bool preserveHandle = true)
        {
            if (t_RenderTarget != null && t_RenderTarget.m_Resource == a_pRenderTargetHandle)
            {
                SetRenderTarget(t_RenderTarget);
                return;
            }
            MultiGPUResource_i t = new MultiGPUResource_i(this, a_pRenderTargetHandle, true);
            SetRenderTarget(t);
        }
        /// <summary>
        /// Binds a wrapped texture as the only colour target. Null or not-open wrappers are
        /// ignored. A wrapper whose device is lost or whose texture is disposed raises
        /// ArgumentException.
        /// </summary>
        private void SetRenderTarget(MultiGPUResource_i a_pRenderTargetHandle)
        {
            if (a_pRenderTargetHandle != null)
            {
                if (a_pRenderTargetHandle.bAOpen)
                {
                    if (a_pRenderTargetHandle.InLostDevice
                        || a_pRenderTargetHandle.m_Resource.IsDisposed)
                    {
                        throw new ArgumentException("No valid resource");
                    }
                    // Switching wrappers releases the handle held for the old target before taking
                    // a new one, so at most one handle is held for the current target.
                    if (a_pRenderTargetHandle != t_RenderTarget)
                    {
                        t_RenderTarget = a_pRenderTargetHandle;
                        if (t_iSetRenderTargetIndex >= 0)
                        {
                            // t_iRenderTargetIndex is reset when it still names the handle about
                            // to be released, so it never points to a freed handle.
                            if (t_iRenderTargetIndex == t_iSetRenderTargetIndex)
                            {
                                t_iRenderTargetIndex = -1;
                            }
                            t_ResourceManager.releaseHandle(ref t_iSetRenderTargetIndex);
                        }

                        t_iSetRenderTargetIndex = t_ResourceManager.getHandle(t_RenderTarget, false);
                        // The second index mirrors the new handle only while m_bUseSaveSurface is
                        // set; otherwise it stays -1.
                        t_iRenderTargetIndex = m_bUseSaveSurface ? t_iSetRenderTargetIndex : -1;
                    }

                    // A new texture invalidates the old view, so the view is disposed before
                    // BackBuffer is assigned, and m_bRenderTargetHasChanged is cleared.
                    if (t_BackBuffer == null || t_RenderTarget.m_Resource != t_BackBuffer)
                    {
                        SafeDispose(ref t_RenderTargetView);
                        BackBuffer = t_RenderTarget.m_Resource;
                        m_bRenderTargetHasChanged = false;
                    }

                    // The view is rebuilt from t_BackBuffer whenever it is missing or was
                    // disposed, including just after the swap above.
                    if (t_RenderTargetView == null || t_RenderTargetView.IsDisposed)
                    {
                        t_RenderTargetView = new SharpDX.Direct3D11.RenderTargetView(t_Device, t_BackBuffer);
                    }

                    // Binds the colour view with no depth-stencil view, so a depth buffer bound
                    // earlier is no longer bound after this call.
                    t_Context.OutputMerger.SetRenderTargets(t_RenderTargetView);
                }
            }
        }

        /// <summary>
        /// Changes one texture-address axis of the shared sampler. TextureAddress is cast directly
        /// to the Direct3D 11 mode. Other sampler states are ignored by this overload. A new
        /// sampler object replaces the old one only when the axis actually changes, and it is not
        /// bound here.
        /// </summary>
        public override void SetSamplerState(int index, ElvaRo.RenderingDefinitions.SamplerState a_eState, TextureAddress a_eValue)
        {
            SharpDX.Direct3D11.TextureAddressMode mode = (SharpDX.Direct3D11.TextureAddressMode)a_eValue;
            if (a_eState == ElvaRo.RenderingDefinitions.SamplerState.AddressU)
            {
                // Starts from a zeroed description and fills it from the live sampler if one
                // exists, so the filter and the other axes are kept.
                SamplerStateDescription Description = new SamplerStateDescription();

                #region "  copy description  "
                if (t_pSamplerState != null)
                {
                    getSamplerStateDescription(ref Description);
                }
                #endregion
                // An equal mode keeps the existing sampler object untouched.
                if (Description.AddressU != mode)
                {
                    SafeDispose(ref t_pSamplerState);
                    Description.AddressU = mode;
                    // Zero is not a valid Direct3D 11 address mode, so axes never set are
                    // defaulted to Clamp. Example: on a fresh engine, setting AddressU to Wrap
                    // gives U = Wrap, V = Clamp, W = Clamp.
                    if (Description.AddressV == 0)
                    {
                        Description.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    }
                    if (Description.AddressW == 0)
                    {
                        Description.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    }
                    t_pSamplerState = new SharpDX.Direct3D11.SamplerState(t_Device, Description);
                }
            }
            else if (a_eState == ElvaRo.RenderingDefinitions.SamplerState.AddressV)
            {
                // Same steps for the V axis: copy the live description, compare, and default the
                // unset U and W axes to Clamp.
                SamplerStateDescription Description = new SamplerStateDescription();

                #region "  copy description  "
                if (t_pSamplerState != null)
                {
                    getSamplerStateDescription(ref Description);
                }
                #endregion
                if (Description.AddressV != mode)
                {
                    SafeDispose(ref t_pSamplerState);
                    Description.AddressV = mode;
                    if (Description.AddressU == 0)
                    {
                        Description.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    }
                    if (Description.AddressW == 0)
                    {
                        Description.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    }
                    t_pSamplerState = new SharpDX.Direct3D11.SamplerState(t_Device, Description);
                }
            }
            else if (a_eState == ElvaRo.RenderingDefinitions.SamplerState.AddressW)
            {
                // Same steps for the W axis, defaulting U and V.
                SamplerStateDescription Description = new SamplerStateDescription();

                #region "  copy description  "
                if (t_pSamplerState != null)
                {
                    getSamplerStateDescription(ref Description);
                }
                #endregion
                if (Description.AddressW != mode)
                {
                    SafeDispose(ref t_pSamplerState);
                    Description.AddressW = mode;
                    if (Description.AddressU == 0)
                    {
                        Description.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    }
                    if (Description.AddressV == 0)
                    {
                        Description.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    }
                    t_pSamplerState = new SharpDX.Direct3D11.SamplerState(t_Device, Description);
                }
            }
        }

        /// <summary>
        /// Changes the min, mag or mip part of the sampler filter. The get*Filter helpers combine
        /// the requested part with the current description's filter. The sampler is rebuilt only
        /// when the combined filter differs. Any other sampler state throws.
        /// </summary>
        public override void SetSamplerState(int index, ElvaRo.RenderingDefinitions.SamplerState a_eState, ElvaRo.RenderingDefinitions.TextureFilter a_eValue)
        {
            if (a_eState == ElvaRo.RenderingDefinitions.SamplerState.MinFilter)
            {
                SamplerStateDescription Description = new SamplerStateDescription();
                #region "  copy description  "
                if (t_pSamplerState != null)
                {
                    getSamplerStateDescription(ref Description);
                }
                #endregion
                // On a fresh engine the description's filter is 0, so the helper combines the new
                // min filter with a zeroed filter value.
                SharpDX.Direct3D11.Filter filter = getMinFilter(Description, a_eValue);
                if (filter != Description.Filter)
                {
                    SafeDispose(ref t_pSamplerState);
                    Description.Filter = filter;
                    // The address axes get the same Clamp defaults as in the address overload,
                    // since a sampler built from a zeroed description would carry invalid address
                    // modes.
                    if (Description.AddressU == 0)
                    {
                        Description.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    }
                    if (Description.AddressV == 0)
                    {
                        Description.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    }
                    if (Description.AddressW == 0)
                    {
                        Description.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    }
                    t_pSamplerState = new SharpDX.Direct3D11.SamplerState(t_Device, Description);
                }
            }
            else if (a_eState == ElvaRo.RenderingDefinitions.SamplerState.MagFilter)
            {
                SamplerStateDescription Description = new SamplerStateDescription();

                #region "  copy description  "
                if (t_pSamplerState != null)
                {
                    getSamplerStateDescription(ref Description);
                }
                #endregion
                // Same rebuild rule for the magnification part of the filter.
                SharpDX.Direct3D11.Filter filter = getMagFilter(Description, a_eValue);
                if (filter != Description.Filter)
                {
                    SafeDispose(ref t_pSamplerState);
                    Description.Filter = filter;
                    if (Description.AddressU == 0)
                    {
                        Description.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    }
                    if (Description.AddressV == 0)
                    {
                        Description.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    }
                    if (Description.AddressW == 0)
                    {
                        Description.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    }
                    t_pSamplerState = new SharpDX.Direct3D11.SamplerState(t_Device, Description);
                }
            }
            else if (a_eState == ElvaRo.RenderingDefinitions.SamplerState.MipFilter)
            {
                SamplerStateDescription Description = new SamplerStateDescription();

                #region "  copy description  "
                if (t_pSamplerState != null)
                {
                    getSamplerStateDescription(ref Description);
                }
                #endregion
                // Same rebuild rule for the mip part of the filter.
                SharpDX.Direct3D11.Filter filter = getMipFilter(Description, a_eValue);
                if (filter != Description.Filter)
                {
                    SafeDispose(ref t_pSamplerState);
                    Description.Filter = filter;
                    if (Description.AddressU == 0)
                    {
                        Description.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    }
                    if (Description.AddressV == 0)
                    {
                        Description.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    }
                    if (Description.AddressW == 0)
                    {
                        Description.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    }
                    t_pSamplerState = new SharpDX.Direct3D11.SamplerState(t_Device, Description);
                }
            }
            else
            {
                // Address states passed to this filter overload end here rather than being
                // ignored.
                throw new Exception("Applying texture filter to unsupported sampler method " + a_eState.ToString() + " !");
            }
        }
    }
}
