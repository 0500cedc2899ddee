/*
 * Translates engine-neutral render-state, render-target and sampler calls into Direct3D 11 objects
 * through SharpDX. Each setter reads the current state or description, changes one setting, and
 * either rebuilds the immutable Direct3D object at once (depth-stencil and sampler states) or
 * edits a cached description and raises a change flag (rasterizer and blend). Render targets are
 * TextureUV wrappers registered in m_TextureUVContainer, and the bound view is rebuilt whenever
 * the back buffer texture changes. Depth changes rebind the output merger targets, so they
 * interact with whichever render view is current.
 */
using System;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.Mathematics.Interop;
using Buffer = SharpDX.Direct3D11.Buffer;
using BlendOperation = SharpDX.Direct3D11.BlendOperation;
using CullMode = SharpDX.Direct3D11.CullMode;
using FillMode = SharpDX.Direct3D11.FillMode;
using System.Globalization;
using BlendOption = SharpDX.Direct3D11.BlendOption;

namespace ElvaRo.RenderingEngine11
{
	internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region State machine

        /// <summary>
        /// Dispatches on the state and converts the generic value through ToUInt32 with the
        /// invariant culture, then casts it to the matching enum. States with no case here are
        /// ignored without error.
        /// </summary>
        public override void SetRenderState<T>(RenderState state, T value)
        {
            switch (state)
            {
                case RenderState.ZEnable:
                    // A new description starts from zeroed fields, so anything not copied or set
                    // below (such as IsDepthEnabled) is false until
                    // UpdateDepthStencilToOutputMerger decides it.
                    DepthStencilStateDescription description = new DepthStencilStateDescription();
                    description.DepthWriteMask = DepthWriteMask.All;
                    // The numeric value selects the depth mode. For example, passing
                    // ZBufferType.UseZBuffer as a boxed enum or its integer value gives the same
                    // result here.
                    ZBufferType zBufferType = (ZBufferType)value.ToUInt32(CultureInfo.InvariantCulture);
                    // Stencil and face settings and the depth comparison are carried over from the
                    // live state, so toggling depth does not lose stencil configuration set
                    // elsewhere. The depth write mask is not copied and stays at All.
                    if (m_stencilState != null)
                    {
                        DepthStencilStateDescription d = m_stencilState.Description;
                        description.BackFace.Comparison = d.BackFace.Comparison;
                        description.BackFace.DepthFailOperation = d.BackFace.DepthFailOperation;
                        description.BackFace.FailOperation = d.BackFace.FailOperation;
                        description.BackFace.PassOperation = d.BackFace.PassOperation;
                        description.DepthComparison = d.DepthComparison;
                        description.FrontFace.Comparison = d.FrontFace.Comparison;
                        description.FrontFace.DepthFailOperation = d.FrontFace.DepthFailOperation;
                        description.FrontFace.FailOperation = d.FrontFace.FailOperation;
                        description.FrontFace.PassOperation = d.FrontFace.PassOperation;
                        description.IsStencilEnabled = d.IsStencilEnabled;
                        description.StencilReadMask = d.StencilReadMask;
                        description.StencilWriteMask = d.StencilWriteMask ;
                        // The old state is released only after its description has been read,
                        // because Description is fetched from the live object.
                        DisposeItem(ref m_stencilState);
                    }
                    else
                    {
                        // With no previous state, the stencil masks default to all bits (0xFF), so
                        // stencil reads and writes cover every bit if stenciling is later enabled.
                        description.StencilReadMask = byte.MaxValue;
                        description.StencilWriteMask = byte.MaxValue;
                    }
                    // Applies the depth mode to the description and rebuilds and binds the
                    // depth-stencil state only if it differs from the current one.
                    UpdateDepthStencilToOutputMerger(ref description, zBufferType);
                    // With depth testing, the depth view must be bound next to the render view.
                    // The depth view is recreated if it was never made or has been disposed.
                    // Otherwise only the colour view is bound, which detaches any depth buffer.
                    if (zBufferType == ZBufferType.UseZBuffer)
                    {
                        if (m_stencilView == null || m_stencilView.IsDisposed)
                            CreateDepthStencilView();
                        m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);
                    }
                    else
                        m_context.OutputMerger.SetRenderTargets(m_renderView);
                    // Depth clipping follows the z-buffer mode, so it is off for every mode other
                    // than UseZBuffer.
                    m_rsDesc.IsDepthClipEnabled = zBufferType == ZBufferType.UseZBuffer;
                    // Only the cached rasterizer description and its flag change here. No
                    // rasterizer state object is created in this method.
                    m_bRasterizerStateChanged = true;
                    break;
                case RenderState.CullMode:
                    // The engine's winding rule names the triangles to cull. Clockwise culls front
                    // faces, Counterclockwise culls back faces, and any other value turns culling
                    // off.
                    Cull cull = (Cull)value.ToUInt32(CultureInfo.InvariantCulture);
                    CullMode cullMode;
                    if (cull == Cull.Clockwise)
                        cullMode = CullMode.Front;
                    else if (cull == Cull.Counterclockwise)
                        cullMode = CullMode.Back;
                    else
                        cullMode = CullMode.None;

                    // The flag is raised only on a real change, so repeating the same cull mode
                    // does not force a rasterizer rebuild.
                    if (m_rsDesc.CullMode != cullMode)
                    {
                        m_rsDesc.CullMode = cullMode;
                        m_bRasterizerStateChanged = true;
                        m_DebugInfo = "MultiSample = " + m_rsDesc.IsMultisampleEnabled.ToString();
                    }
                    break;
                // Each blend case follows the same pattern: normalise the cached blend
                // description, compare one field of render target 0, OR the result into the change
                // flag, then store the new value.
                case RenderState.BlendOperationAlpha:
                {
                    // CheckBlendState runs before the field is read, so the comparison and
                    // assignment work on the normalised description.
                    m_blendStateDescription = CheckBlendState(m_blendStateDescription);
                    BlendOperation alphaBlendOperation =
                        (BlendOperation)value.ToUInt32(CultureInfo.InvariantCulture);
                    // The OR keeps a pending change from an earlier call. Setting the same value
                    // again does not clear the flag.
                    m_bBlendStateChanged |=
                        !(m_blendStateDescription.RenderTarget[0]
                            .AlphaBlendOperation == alphaBlendOperation);
                    // Only render target 0 is edited. Other render-target slots in the description
                    // are left as they are.
                    m_blendStateDescription.RenderTarget[0].AlphaBlendOperation = alphaBlendOperation;
                }
                    break;
                // The colour blend operation. The value's number is cast straight to the Direct3D
                // 11 BlendOperation, so callers must use that enum's numbering.
                case RenderState.BlendOperation:
                {
                    m_blendStateDescription = CheckBlendState(m_blendStateDescription);
                    BlendOperation blendOperation =
                        (BlendOperation)value.ToUInt32(CultureInfo.InvariantCulture);
                    m_bBlendStateChanged |=
                        !(m_blendStateDescription.RenderTarget[0].BlendOperation == blendOperation);
                    m_blendStateDescription.RenderTarget[0].BlendOperation = blendOperation;
                }
                    break;
                // The source factor for the alpha channel, cast directly to BlendOption.
                case RenderState.SourceBlendAlpha:
                {
                    m_blendStateDescription = CheckBlendState(m_blendStateDescription);
                    BlendOption sourceAlphaBlend =
                        (BlendOption)value.ToUInt32(CultureInfo.InvariantCulture);
                    m_bBlendStateChanged |=
                        !(m_blendStateDescription.RenderTarget[0].SourceAlphaBlend == sourceAlphaBlend);
                    m_blendStateDescription.RenderTarget[0].SourceAlphaBlend = sourceAlphaBlend;
                }
                    break;
                // The source factor for the colour channels.
                case RenderState.SourceBlend:
                {
                    m_blendStateDescription = CheckBlendState(m_blendStateDescription);
                    BlendOption sourceBlend =
                        (BlendOption)value.ToUInt32(CultureInfo.InvariantCulture);
                    m_bBlendStateChanged |=
                        !(m_blendStateDescription.RenderTarget[0].SourceBlend == sourceBlend);
                    m_blendStateDescription.RenderTarget[0].SourceBlend = sourceBlend;
                }
                    break;
                // The destination factor for the alpha channel.
                case RenderState.DestinationBlendAlpha:
                {
                    m_blendStateDescription = CheckBlendState(m_blendStateDescription);
                    BlendOption destinationAlphaBlend =
                        (BlendOption)value.ToUInt32(CultureInfo.InvariantCulture);
                    m_bBlendStateChanged |=
                        !(m_blendStateDescription.RenderTarget[0]
                            .DestinationAlphaBlend == destinationAlphaBlend);
                    m_blendStateDescription.RenderTarget[0].DestinationAlphaBlend =
                        destinationAlphaBlend;
                }
                    break;
                // The destination factor for the colour channels.
                case RenderState.DestinationBlend:
                {
                    m_blendStateDescription = CheckBlendState(m_blendStateDescription);
                    BlendOption destinationBlend =
                        (BlendOption)value.ToUInt32(CultureInfo.InvariantCulture);
                    m_bBlendStateChanged |=
                        !(m_blendStateDescription.RenderTarget[0].DestinationBlend == destinationBlend);
                    m_blendStateDescription.RenderTarget[0].DestinationBlend = destinationBlend;
                }
                    break;

                case RenderState.FillMode:
                {
                    // The value's number is cast directly to the Direct3D 11 FillMode (solid or
                    // wireframe). As with culling, the rasterizer flag is raised only when the
                    // mode actually changes.
                    FillMode fillMode = (FillMode)value.ToUInt32(CultureInfo.InvariantCulture);
                    if (m_rsDesc.FillMode != fillMode)
                    {
                        m_rsDesc.FillMode = fillMode;
                        m_bRasterizerStateChanged = true;
                        m_DebugInfo = "MultiSample = " + m_rsDesc.IsMultisampleEnabled.ToString();
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// Finishes a depth-stencil description for the chosen z-buffer mode, then replaces and
        /// binds the device state only when the result differs from the live one.
        /// </summary>
        private void UpdateDepthStencilToOutputMerger(
            ref DepthStencilStateDescription description,
            ZBufferType zbt)
        {
            // UseZBuffer forces a full depth test with LessEqual and writes. NoZBufferWrite turns
            // depth testing off. Any other mode keeps whatever IsDepthEnabled the caller's
            // description already holds.
            if (zbt == ZBufferType.UseZBuffer)
            {
                description.DepthComparison = SharpDX.Direct3D11.Comparison.LessEqual;
                description.DepthWriteMask = DepthWriteMask.All;
                description.IsDepthEnabled = true;
            }
            else if (zbt == ZBufferType.NoZBufferWrite)
                description.IsDepthEnabled = false;
            // Comparing against the live description avoids creating a new Direct3D object when
            // nothing changed. A null state always counts as changed.
            if (m_stencilState == null ||!Equals(ref description, m_stencilState.Description))
            {
                DisposeItem(ref m_stencilState);
                // A state object is created only if depth or stencil testing is on. With both off,
                // no new object is created before the bind below.
                if (description.IsDepthEnabled || description.IsStencilEnabled)
                {
                    m_stencilState = new DepthStencilState(m_device, description);
                    // In z-buffer mode the state is bound with stencil reference 1, and the method
                    // returns early so the bind below does not run again with reference 0.
                    if (zbt == ZBufferType.UseZBuffer)
                    {
                        m_context.OutputMerger.SetDepthStencilState(m_stencilState, 1);
                        
                        return;
                    }
                }

                // Reached for the other modes, or when neither test is enabled. It binds the
                // current m_stencilState with stencil reference 0.
                m_context.OutputMerger.SetDepthStencilState(m_stencilState, 0);
            }
        }

        /// <summary>
        /// Compares two depth-stencil descriptions field by field. The first is passed by ref, so
        /// the struct is not copied for that argument.
        /// </summary>
        private bool Equals(
            ref DepthStencilStateDescription d1,
            DepthStencilStateDescription d2)
        {
            // Covers both face operation sets, the depth comparison, the write mask, both enable
            // flags and both stencil masks. Any single difference returns false.
            return d1.BackFace.Comparison == d2.BackFace.Comparison && d1.BackFace.DepthFailOperation == d2.BackFace.DepthFailOperation && (d1.BackFace.FailOperation == d2.BackFace.FailOperation && d1.BackFace.PassOperation == d2.BackFace.PassOperation) && (d1.DepthComparison == d2.DepthComparison && d1.DepthWriteMask == d2.DepthWriteMask) && (d1.FrontFace.Comparison == d2.FrontFace.Comparison && d1.FrontFace.DepthFailOperation == d2.FrontFace.DepthFailOperation && (d1.FrontFace.FailOperation == d2.FrontFace.FailOperation && d1.FrontFace.PassOperation == d2.FrontFace.PassOperation)) && (d1.IsDepthEnabled == d2.IsDepthEnabled && d1.IsStencilEnabled == d2.IsStencilEnabled) && (d1.StencilReadMask == d2.StencilReadMask && d1.StencilWriteMask == d2.StencilWriteMask);
        }

		/// <summary>
		/// Looks up a registered TextureUV by its container id and binds it as the render target.
		/// Ids that resolve to nothing, or to a wrapper with no texture, are ignored.
		/// </summary>
		public override void SetRenderTarget(int index, ref int texture, bool ReduceRefCount = false)
		{
			// The pattern match also handles a GetItem result that is not a TextureUV, treating it
			// like a missing entry.
			if (m_TextureUVContainer.GetItem(texture) is TextureUV textureUv && textureUv.m_texture != null)
			{
				SetRenderTarget(textureUv);
				if (ReduceRefCount)
				{
					// The copy is passed to DisposeItem, so anything DisposeItem writes through
					// its ref parameter lands in the copy and the caller's id is left unchanged.
					var temp = texture;
					this.m_TextureUVContainer.DisposeItem(ref temp);					
				}
			}
		}

		/// <summary>
		/// Binds a raw texture. If it is already the current target's texture, the existing wrapper
		/// is rebound, so no new TextureUV is made for the same texture.
		/// </summary>
		private void SetRenderTarget(
            Texture2D texture,
            bool disposeOld = true)
        {
            if (m_renderTarget != null && m_renderTarget.m_texture == texture)
            {
                SetRenderTarget(m_renderTarget);
                
            }
            else
            {
                // A texture that is not the current one gets a new wrapper, which SetRenderTarget
                // then registers in the container.
                TextureUV target = new TextureUV(this, texture, true);
                SetRenderTarget(target);
            }
        }

        /// <summary>
        /// Makes the wrapper the current target, keeps its container registration and the
        /// save-surface id in step, and rebuilds the render view when the underlying texture
        /// changes.
        /// </summary>
        private void SetRenderTarget(TextureUV textureUV)
        {
            // A null wrapper, or one without a texture, is silently ignored.
            if (textureUV != null && textureUV.HasTexture)
            {
                // Binding a disposed wrapper or texture is refused with an ArgumentException
                // before any state changes.
                if (textureUV.IsDisposed || textureUV.m_texture.IsDisposed)
                    throw new ArgumentException("Setting disposed item as render target.");
                // Reference comparison: only a different wrapper object replaces the registration.
                // Rebinding the same wrapper skips straight to the view checks.
                if (textureUV != m_renderTarget)
                {
                    m_renderTarget = textureUV;
                    // The previous target's container entry is released first. If the save surface
                    // pointed at it, that id is cleared so it never refers to a released slot.
                    if (m_iRenderTarget >= 0)
                    {
                        if (m_iSaveSurfaceId == m_iRenderTarget)
                            m_iSaveSurfaceId = -1;
                        m_TextureUVContainer.DisposeItem(ref m_iRenderTarget);
                    }
                    // The new target is registered, and the returned id becomes the current
                    // target's id.
                    m_iRenderTarget = m_TextureUVContainer.AddItem(m_renderTarget, false);
                    // When m_bUseSaveSurface is set, the save surface follows the new target.
                    // Otherwise it is set to -1, meaning none.
                    m_iSaveSurfaceId = (m_bUseSaveSurface ? m_iRenderTarget : -1);
                }
                // A change of texture invalidates the old render view, so the view is disposed
                // before the back buffer is switched and the size-changed flag is cleared.
                if (m_backBuffer == null || m_renderTarget.m_texture != m_backBuffer)
                {
                    DisposeItem(ref m_renderView);
                    BackBuffer = m_renderTarget.m_texture;
                    m_bSizeChanged = false;
                }
                // The view is recreated on demand, so it is also rebuilt if it was disposed
                // elsewhere.
                if (m_renderView == null || m_renderView.IsDisposed)
                    m_renderView = new RenderTargetView(m_device, m_backBuffer);

                // Only the colour view is bound here. Depth is bound again only by the ZEnable
                // path.
                m_context.OutputMerger.SetRenderTargets(m_renderView);
            }
        }

        /// <summary>
        /// Changes one address axis of the shared sampler. The value's number is cast directly to
        /// the Direct3D 11 TextureAddressMode.
        /// </summary>
        public override void SetSamplerState(
            int sampler,
            ElvaRo.RenderingDefinitions.SamplerState state,
            TextureAddress value)
        {
            SharpDX.Direct3D11.TextureAddressMode textureAddressMode = (SharpDX.Direct3D11.TextureAddressMode)value;
            if (state == ElvaRo.RenderingDefinitions.SamplerState.AddressU)
            {
                // The description starts zeroed and is filled from the live sampler when there is
                // one, so the other axes and the filter are kept.
                SamplerStateDescription description = new SamplerStateDescription();
                if (m_sampler != null)
                    UpdateSamplerStateFromSampler(ref description);
                // A new sampler is built only when the axis really changes. Otherwise the current
                // object stays as it is.
                if (description.AddressU != textureAddressMode)
                {
                    DisposeItem(ref m_sampler);
                    description.AddressU = textureAddressMode;
                    // Zero is not a valid Direct3D 11 address mode, so an axis never set, as in a
                    // fresh description, is filled with Clamp before the sampler is created.
                    if (description.AddressV == 0)
                        description.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    if (description.AddressW == 0)
                        description.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    // The sampler is immutable, so every change disposes the old object and
                    // creates a new one from the edited description.
                    m_sampler = new SharpDX.Direct3D11.SamplerState(m_device, description);
                }
            }
            else if (state == ElvaRo.RenderingDefinitions.SamplerState.AddressV)
            {
                SamplerStateDescription description = new SamplerStateDescription();
                if (m_sampler != null)
                    UpdateSamplerStateFromSampler(ref description);
                if (description.AddressV != textureAddressMode)
                {
                    DisposeItem(ref m_sampler);
                    description.AddressV = textureAddressMode;
                    if (description.AddressU == 0)
                        description.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    if (description.AddressW == 0)
                        description.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    m_sampler = new SharpDX.Direct3D11.SamplerState(m_device, description);
                }
            }
            else
            {
                // States other than the three address axes are ignored by this overload.
                if (state != ElvaRo.RenderingDefinitions.SamplerState.AddressW)
                    return;
                SamplerStateDescription description = new SamplerStateDescription();
                if (m_sampler != null)
                    UpdateSamplerStateFromSampler(ref description);
                if (description.AddressW != textureAddressMode)
                {
                    DisposeItem(ref m_sampler);
                    description.AddressW = textureAddressMode;
                    if (description.AddressU == 0)
                        description.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    if (description.AddressV == 0)
                        description.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    m_sampler = new SharpDX.Direct3D11.SamplerState(m_device, description);
                }
            }
        }

        /// <summary>
        /// Changes the min, mag or mip part of the shared sampler's single combined Direct3D 11
        /// filter. The helper for each part maps the current combined filter and the requested
        /// TextureFilter to a new combined value.
        /// </summary>
        public override void SetSamplerState(
            int sampler,
            ElvaRo.RenderingDefinitions.SamplerState state,
            TextureFilter value)
        {
            // A fresh zeroed description has Filter value 0, which is MinMagMipPoint in Direct3D
            // 11, so the first call starts from all-point filtering.
            if (state == ElvaRo.RenderingDefinitions.SamplerState.MinFilter)
            {
                SamplerStateDescription description = new SamplerStateDescription();
                if (m_sampler != null)
                    UpdateSamplerStateFromSampler(ref description);
                // GetMinFilter replaces only the minification part where its table allows it and
                // keeps the mag and mip parts.
                SharpDX.Direct3D11.Filter min = GetMinFilter(description, value);
                if (min != description.Filter)
                {
                    DisposeItem(ref m_sampler);
                    description.Filter = min;
                    // Zero address modes are filled with Clamp, as in the address overload,
                    // because a filter change may be the first thing that creates the sampler.
                    if (description.AddressU == 0)
                        description.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    if (description.AddressV == 0)
                        description.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    if (description.AddressW == 0)
                        description.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    m_sampler = new SharpDX.Direct3D11.SamplerState(m_device, description);
                }
            }
            else if (state == ElvaRo.RenderingDefinitions.SamplerState.MagFilter)
            {
                SamplerStateDescription description = new SamplerStateDescription();
                if (m_sampler != null)
                    UpdateSamplerStateFromSampler(ref description);
                SharpDX.Direct3D11.Filter max = GetMaxFilter(description, value);
                if (max != description.Filter)
                {
                    DisposeItem(ref m_sampler);
                    description.Filter = max;
                    if (description.AddressU == 0)
                        description.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    if (description.AddressV == 0)
                        description.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    if (description.AddressW == 0)
                        description.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    m_sampler = new SharpDX.Direct3D11.SamplerState(m_device, description);
                }
            }
            else
            {
                // Unlike the address overload, an unsupported state here throws rather than
                // returning quietly.
                if (state != ElvaRo.RenderingDefinitions.SamplerState.MipFilter)
                    throw new Exception("SetSamplerState(): state '" + state.ToString() +
                                        "' not supported");
                SamplerStateDescription description = new SamplerStateDescription();
                if (m_sampler != null)
                    UpdateSamplerStateFromSampler(ref description);
                SharpDX.Direct3D11.Filter mip = GetMipFilter(description, value);
                if (mip != description.Filter)
                {
                    DisposeItem(ref m_sampler);
                    description.Filter = mip;
                    if (description.AddressU == 0)
                        description.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    if (description.AddressV == 0)
                        description.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    if (description.AddressW == 0)
                        description.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;
                    m_sampler = new SharpDX.Direct3D11.SamplerState(m_device, description);
                }
            }
        }
        /// <summary>
        /// Looks up the new combined filter from the current filter and the requested min filter.
        /// Anisotropic always yields Anisotropic. A known current filter with any other unlisted
        /// value throws. A current filter not listed below falls through to MinMagMipPoint.
        /// </summary>
        private SharpDX.Direct3D11.Filter GetMinFilter(
            SamplerStateDescription description,
            TextureFilter value)
        {
            // For example, from MinLinearMagMipPoint, Point or None gives MinMagMipPoint and
            // Linear keeps MinLinearMagMipPoint.
            if (description.Filter == SharpDX.Direct3D11.Filter.MinLinearMagMipPoint)
            {
                if (value == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                if (value == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
                if (value == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinMagMipPoint;
                if (value == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinMagMipPoint;
                throw new Exception("GetMinFilter(): value '" + value.ToString() +
                                    "' not supported");
            }
            if (description.Filter == SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear)
            {
                if (value == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                if (value == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
                if (value == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinMagMipPoint;
                if (value == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinMagMipPoint;
                throw new Exception("GetMinFilter(): value '" + value.ToString() +
                                    "' not supported");
            }
            if (description.Filter == SharpDX.Direct3D11.Filter.MinMagLinearMipPoint)
            {
                if (value == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                if (value == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
                if (value == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
                if (value == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
                throw new Exception("GetMinFilter(): value '" + value.ToString() +
                                    "' not supported");
            }
            if (description.Filter == SharpDX.Direct3D11.Filter.MinMagMipLinear)
            {
                if (value == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                if (value == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinMagMipLinear;
                if (value == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
                if (value == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
                throw new Exception("GetMinFilter(): value '" + value.ToString() +
                                    "' not supported");
            }
            // From all-point filtering, Linear switches only the min part and gives
            // MinLinearMagMipPoint.
            if (description.Filter == SharpDX.Direct3D11.Filter.MinMagMipPoint)
            {
                if (value == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                if (value == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
                if (value == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinMagMipPoint;
                if (value == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinMagMipPoint;
                throw new Exception("GetMinFilter(): value '" + value.ToString() +
                                    "' not supported");
            }
            // With a point min and mag and a linear mip, Linear gives MinLinearMagPointMipLinear
            // and Point keeps the current filter.
            if (description.Filter == SharpDX.Direct3D11.Filter.MinMagPointMipLinear)
            {
                if (value == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                if (value == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
                if (value == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinMagMipPoint;
                if (value == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinMagPointMipLinear;
                throw new Exception("GetMinFilter(): value '" + value.ToString() +
                                    "' not supported");
            }
            if (description.Filter == SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint)
            {
                if (value == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                if (value == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
                if (value == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinMagMipPoint;
                if (value == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
                throw new Exception("GetMinFilter(): value '" + value.ToString() +
                                    "' not supported");
            }
            if (description.Filter == SharpDX.Direct3D11.Filter.MinPointMagMipLinear)
            {
                if (value == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                if (value == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinMagMipLinear;
                if (value == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
                if (value == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
                throw new Exception("GetMinFilter(): value '" + value.ToString() +
                                    "' not supported");
            }
            // Leaving anisotropic filtering, Linear gives full linear filtering and Point or None
            // gives a point min with a linear mag and mip.
            if (description.Filter == SharpDX.Direct3D11.Filter.Anisotropic)
            {
                if (value == TextureFilter.Anisotropic)
                    return SharpDX.Direct3D11.Filter.Anisotropic;
                if (value == TextureFilter.Linear)
                    return SharpDX.Direct3D11.Filter.MinMagMipLinear;
                if (value == TextureFilter.None)
                    return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
                if (value == TextureFilter.Point)
                    return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
                throw new Exception("GetMinFilter(): value '" + value.ToString() +
                                    "' not supported");
            }
            // Reached for any current filter not listed above, such as comparison filters,
            // whatever the requested value.
            return SharpDX.Direct3D11.Filter.MinMagMipPoint;
        }
        #endregion
	}
}
