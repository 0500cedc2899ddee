/*
 * Translates the engine's abstract render-state, sampler and render-target requests into Direct3D
 * 11 state objects through SharpDX, keeping cached descriptions and rebuilding a state object only
 * when a compared value differs. Depth and stencil changes build a new DepthStencilState at once
 * and bind it, together with the matching render target and depth views, to the output merger.
 * Cull, fill and blend changes only edit the cached m_rsDesc and m_blendStateDescription and raise
 * m_bRasterizerStateChanged or m_bBlendStateChanged; the state objects for these are not built
 * here. Render targets are registered in m_TextureUVContainer, replacing the previous entry, and
 * the render target view is rebuilt whenever the target texture is not the cached back buffer.
 * Sampler calls rebuild m_sampler from its current description plus the one changed field.
 */
#define DEBUG_VERIFY_RENDERTARGET_VALIDITY
namespace ElvaRo.RenderingEngine11
{
	using System;
	using ElvaRo.RenderingDefinitions;
	using ElvaRo.RenderingEngine;
	using RDef = ElvaRo.RenderingDefinitions;
	using SDX = SharpDX;
	using SDD = SharpDX.Direct3D11;

	internal partial class RenderingEngine11: RenderingEngine.RenderingEngineBase, RDef.IDebugRE
	{
		/// <summary>
		/// Every handled case converts value with ToUInt32 under the invariant culture and casts
		/// the number to an engine or Direct3D enum, so the caller's numbers must match that enum.
		/// States with no case here, such as ShadeMode, return without any effect.
		/// </summary>
		public override void SetRenderState<T>(RDef.RenderState state, T value)
		{
			switch(state)
			{
				case RenderState.ZEnable:
				{	// implemented only for 2D, to fix old 3D blur effect asap - setting 'Zbuffered' needed there
					// Starts from a zeroed description, so IsDepthEnabled is false unless
					// UpdateDepthStencilToOutputMerger enables it. The write mask is forced to All
					// because it is not copied from the previous state.
					SDD.DepthStencilStateDescription description = new SharpDX.Direct3D11.DepthStencilStateDescription();
					description.DepthWriteMask = SDD.DepthWriteMask.All;
					ZBufferType zbt = (ZBufferType)value.ToUInt32(System.Globalization.CultureInfo.InvariantCulture);
					// With a previous state, its stencil settings and depth comparison are carried
					// over so that only the depth part changes. IsDepthEnabled is not copied, so
					// depth stays off unless zbt is UseZBuffer.
					if(m_stencilState != null)
					{
						// Keep the previous stencil values as is.
						SDD.DepthStencilStateDescription prev = m_stencilState.Description;
						description.BackFace.Comparison			 = prev.BackFace.Comparison;
						description.BackFace.DepthFailOperation	 = prev.BackFace.DepthFailOperation;
						description.BackFace.FailOperation		 = prev.BackFace.FailOperation;
						description.BackFace.PassOperation		 = prev.BackFace.PassOperation;
						description.DepthComparison				 = prev.DepthComparison;
						description.FrontFace.Comparison		 = prev.FrontFace.Comparison;
						description.FrontFace.DepthFailOperation = prev.FrontFace.DepthFailOperation;
						description.FrontFace.FailOperation		 = prev.FrontFace.FailOperation;
						description.FrontFace.PassOperation		 = prev.FrontFace.PassOperation;
						description.IsStencilEnabled			 = prev.IsStencilEnabled;
						description.StencilReadMask				 = prev.StencilReadMask;
						description.StencilWriteMask			 = prev.StencilWriteMask;
						DisposeItem(ref m_stencilState);
					}
					else
					{	// Initial defaults for other states required by 3D.
						// On the first call there is no state to copy, so both stencil masks start
						// at 255, meaning every stencil bit is read and written.
						description.StencilReadMask				 = 255;
						description.StencilWriteMask			 = 255;
					}
					// This must come after the stencil fields are filled in, because it compares
					// the whole description with the current state to decide whether to rebuild.
					UpdateDepthStencilToOutputMerger(ref description, zbt);
					// With the z-buffer on, the depth view is bound together with the render view.
					// Otherwise only the render view is bound, which removes any depth view from
					// the output merger.
					if(zbt == ZBufferType.UseZBuffer)
					{	// This will create depth stencil view with default setup, only first time.
                        if (m_stencilView == null || m_stencilView.IsDisposed) CreateDepthStencilView(); // Also creates another depth stencil view if the old has been disposed
						m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);
					}
					else m_context.OutputMerger.SetRenderTargets(m_renderView);
					// Depth clipping follows z-buffer use. The rasterizer flag is raised even when
					// the value did not change.
					m_rsDesc.IsDepthClipEnabled = zbt == ZBufferType.UseZBuffer;
					m_bRasterizerStateChanged = true;
					break;
				}
				case RenderState.CullMode:
				{
					Cull cull = (Cull)value.ToUInt32(System.Globalization.CultureInfo.InvariantCulture);
					// Clockwise maps to culling front faces, Counterclockwise to culling back
					// faces, and any other Cull value to no culling. For example, a value of
					// Cull.Counterclockwise yields SDD.CullMode.Back.
					SDD.CullMode mode = cull == Cull.Clockwise ? SDD.CullMode.Front : cull == Cull.Counterclockwise ? SDD.CullMode.Back : SDD.CullMode.None;
					// Careful, Cull is value type, cannot work with null.
					if(m_rsDesc.CullMode != mode)
					{
						m_rsDesc.CullMode = mode;
						m_bRasterizerStateChanged = true;
						// Records the current multisample setting in m_DebugInfo whenever the
						// rasterizer description changes.
						m_DebugInfo = "MultiSample = " + m_rsDesc.IsMultisampleEnabled.ToString();
					}
					break;
				}
				case RenderState.BlendOperationAlpha:
				{
					// Each blend case passes the cached description through CheckBlendState before
					// editing it, and only render target slot 0 is modified. The |= keeps the flag
					// raised from earlier changes: setting the same operation twice leaves the
					// flag as it was instead of clearing it.
					m_blendStateDescription = CheckBlendState(m_blendStateDescription);
					SDD.BlendOperation newvalue = (SDD.BlendOperation)value.ToUInt32(System.Globalization.CultureInfo.InvariantCulture);
					m_bBlendStateChanged |= m_blendStateDescription.RenderTarget[0].AlphaBlendOperation != newvalue;
					m_blendStateDescription.RenderTarget[0].AlphaBlendOperation = newvalue;
					break;
				}
				case RenderState.BlendOperation:
				{
					// Same pattern as the alpha case, but for the colour blend operation of slot
					// 0.
					m_blendStateDescription = CheckBlendState(m_blendStateDescription);
					SDD.BlendOperation newvalue = (SDD.BlendOperation)value.ToUInt32(System.Globalization.CultureInfo.InvariantCulture);
					m_bBlendStateChanged |= m_blendStateDescription.RenderTarget[0].BlendOperation != newvalue;
					m_blendStateDescription.RenderTarget[0].BlendOperation = newvalue;
					break;
				}
				case RenderState.SourceBlendAlpha:
				{
					m_blendStateDescription = CheckBlendState(m_blendStateDescription);
					// The number is cast directly to SDD.BlendOption, so it must use Direct3D 11
					// blend numbering.
					SDD.BlendOption newvalue = (SDD.BlendOption)value.ToUInt32(System.Globalization.CultureInfo.InvariantCulture);
					m_bBlendStateChanged |= m_blendStateDescription.RenderTarget[0].SourceAlphaBlend != newvalue;
					m_blendStateDescription.RenderTarget[0].SourceAlphaBlend = newvalue;
					break;
				}
				case RenderState.SourceBlend:
				{
					m_blendStateDescription = CheckBlendState(m_blendStateDescription);
					// Colour source factor for slot 0. Only a real change raises the blend flag.
					SDD.BlendOption newvalue = (SDD.BlendOption)value.ToUInt32(System.Globalization.CultureInfo.InvariantCulture);
					m_bBlendStateChanged |= m_blendStateDescription.RenderTarget[0].SourceBlend != newvalue;
					m_blendStateDescription.RenderTarget[0].SourceBlend = newvalue;
					break;
				}
				case RenderState.DestinationBlendAlpha:
				{
					m_blendStateDescription = CheckBlendState(m_blendStateDescription);
					// Alpha destination factor for slot 0, handled like the other blend factors.
					SDD.BlendOption newvalue = (SDD.BlendOption)value.ToUInt32(System.Globalization.CultureInfo.InvariantCulture);
					m_bBlendStateChanged |= m_blendStateDescription.RenderTarget[0].DestinationAlphaBlend != newvalue;
					m_blendStateDescription.RenderTarget[0].DestinationAlphaBlend = newvalue;
					break;
				}
				case RenderState.DestinationBlend:
				{
					m_blendStateDescription = CheckBlendState(m_blendStateDescription);
					// Colour destination factor for slot 0.
					SDD.BlendOption newvalue = (SDD.BlendOption)value.ToUInt32(System.Globalization.CultureInfo.InvariantCulture);
					m_bBlendStateChanged |= m_blendStateDescription.RenderTarget[0].DestinationBlend != newvalue;
					m_blendStateDescription.RenderTarget[0].DestinationBlend = newvalue;
					break;
				}
				case RenderState.ShadeMode:
				{
                    // Realtime 3D is not using this. For outer usage this corresponds to GL_FRONT_AND_BACK vs GL_FRONT
					break;
				}
				case RenderState.FillMode:
				{
					// Cast directly to the Direct3D 11 fill mode, where 2 is Wireframe and 3 is
					// Solid. The rasterizer flag is raised only when the mode really changes.
					SDD.FillMode mode = (SDD.FillMode)value.ToUInt32(System.Globalization.CultureInfo.InvariantCulture);
					if(m_rsDesc.FillMode != mode)
					{
						m_rsDesc.FillMode = mode;
						m_bRasterizerStateChanged = true;
						m_DebugInfo = "MultiSample = " + m_rsDesc.IsMultisampleEnabled.ToString();
					}
					break;
				}
			}
		}
		/// <summary>
		/// Fills in the depth part of the description for zbt, then builds and binds a new
		/// DepthStencilState only when the result differs from the current one. UseZBuffer turns on
		/// depth testing with LessEqual and full depth writes; DontUseZBuffer only turns testing
		/// off; any other value leaves the depth fields as given.
		/// </summary>
		private void UpdateDepthStencilToOutputMerger(ref SDD.DepthStencilStateDescription description, ZBufferType zbt)
		{	// zbt parameter was required as clear on screen state is cached and may get overridden by external code.
			if(zbt == ZBufferType.UseZBuffer)
			{
				description.DepthComparison = SDD.Comparison.LessEqual;
				description.DepthWriteMask = SDD.DepthWriteMask.All;
				description.IsDepthEnabled = true;
			}
			else if(zbt == ZBufferType.DontUseZBuffer)
			{
				description.IsDepthEnabled = false;
			}
			// If the description equals the current state, nothing is rebuilt or rebound, so
			// repeated calls with the same setting cost one field comparison.
			bool create = m_stencilState == null || !Equals(ref description, m_stencilState.Description);
			if(create)
			{
				DisposeItem(ref m_stencilState);
				// A state object is created only when depth or stencil testing is enabled. When
				// both are off, no new state is made, and the bind below uses whatever
				// m_stencilState holds after the disposal.
				if(description.IsDepthEnabled || description.IsStencilEnabled)
				{
					m_stencilState = new SDD.DepthStencilState(m_device, description);
					if(zbt == ZBufferType.UseZBuffer)
					{
						// The z-buffered path binds with stencil reference 1 and returns early,
						// skipping the bind with reference 0 below.
						m_context.OutputMerger.SetDepthStencilState(m_stencilState, 1);
						return;
					}
				}
				// Reached when the description changed but z-buffering was not requested, or depth
				// and stencil are both off. It binds with stencil reference 0.
				m_context.OutputMerger.SetDepthStencilState(m_stencilState, 0);
			}
		}
		/// <summary>
		/// Compares two depth stencil state descriptions.
		/// </summary>
		/// <param name= "d1">New description.</param>
		/// <param name= "d2">Old description.</param>
		/// <returns>true: old and new are 'Equal'.</returns>
		private bool Equals(ref SDD.DepthStencilStateDescription d1, SDD.DepthStencilStateDescription d2)
		{
			// Each field that SetRenderState copies or sets is compared one by one, and the result
			// is true only if every group matches. d1 is passed by ref so the large struct is not
			// copied.
			bool back			= d1.BackFace.Comparison == d2.BackFace.Comparison
								&& d1.BackFace.DepthFailOperation == d2.BackFace.DepthFailOperation
								&& d1.BackFace.FailOperation == d2.BackFace.FailOperation
								&& d1.BackFace.PassOperation == d2.BackFace.PassOperation;
			bool general1		= d1.DepthComparison == d2.DepthComparison
								&& d1.DepthWriteMask == d2.DepthWriteMask;
			bool front			= d1.FrontFace.Comparison == d2.FrontFace.Comparison
								&& d1.FrontFace.DepthFailOperation == d2.FrontFace.DepthFailOperation
								&& d1.FrontFace.FailOperation == d2.FrontFace.FailOperation
								&& d1.FrontFace.PassOperation == d2.FrontFace.PassOperation;
			bool general2		= d1.IsDepthEnabled == d2.IsDepthEnabled && d1.IsStencilEnabled == d2.IsStencilEnabled
								&& d1.StencilReadMask == d2.StencilReadMask && d1.StencilWriteMask == d2.StencilWriteMask;
			return back && general1 && front && general2;
		}
		/// <summary>
		/// Looks up the engine texture id. If the id does not give a TextureUV holding a texture,
		/// the call does nothing.
		/// </summary>
		public override void SetRenderTarget(int index, ref int texture, bool ReduceRefCount = false)
		{
			TextureUV textureUV = m_TextureUVContainer.GetItem(texture) as TextureUV;
			if(textureUV != null && textureUV.m_texture != null)
			{
				SetRenderTarget(textureUV);
                if (ReduceRefCount)
                {
                    // DisposeItem takes its id by ref, so a local copy is passed and the caller's
                    // texture id is left untouched by the release.
                    int textureId = texture;
                    m_TextureUVContainer.DisposeItem(ref textureId);
                }
                
            }
		}
		/// <summary>
		/// A texture that is already the current target's texture reuses m_renderTarget. Any other
		/// texture is wrapped in a new TextureUV, so that the container always holds a wrapper for
		/// the active target.
		/// </summary>
		private void SetRenderTarget(SDD.Texture2D texture, bool disposeOld = true)
		{
			// Only valid case (in types we have) is: Texture is back buffer.
			// But because we clipped, BB is now replaced with other texture 99% of the time.
			// Only time BB is used is when drawing content to clipping texture.
			// To fix this: the CURRENT clip content must already be in clipping texture and
			// the results MUST be saved to texture in clipping texture! DO NOT combinate
			// the results to BB or we get previous problem.
			if(m_renderTarget != null && m_renderTarget.m_texture == texture)
			{	// This was never expected to work with 'clip' support. It will still work for standard non-clipped from ChartRenderer only.
				SetRenderTarget(m_renderTarget);
			}
			else
			{
				TextureUV textureUV = new TextureUV(this, texture, true);
				// The tag joins the texture's debug name, a call counter that grows on each wrap,
				// and the call arguments, so each wrapper created here can be told apart when
				// debugging.
				textureUV.DebugTag = textureUV.m_texture.DebugName + "|(from Texture2D)|" + m_iSetRenderTargetIndex++ + "@SetRenderTarget(" + texture + ", " + disposeOld + ")@RenderingEngine11.cs";
				SetRenderTarget(textureUV);
			}
		}
		/// <summary>
		/// Does nothing for null or texture-less input, and throws ArgumentException if the wrapper
		/// or its texture is already disposed. The validity check runs before the switch, so the
		/// check applies to the outgoing state.
		/// </summary>
		private void SetRenderTarget(TextureUV textureUV)
		{
			if(textureUV != null && textureUV.HasTexture)
			{
				if(textureUV.IsDisposed || textureUV.m_texture.IsDisposed) throw new ArgumentException("Setting disposed item as render target.");
				// This will check and dispose the renderview if validity condition is not met.
				CheckRenderTargetValidity();
				// The container slot of the previous target is released before the new target is
				// added, so each switch keeps one registered render target.
				if(textureUV != m_renderTarget) {
					m_renderTarget = textureUV;
					if(m_iRenderTarget >= 0)
					{
						// The save-surface id is cleared when it points at the slot being
						// released, so it never refers to a freed id. It is then set to the new
						// slot only when m_bUseSaveSurface is set.
						if (m_iSaveSurfaceId == m_iRenderTarget) m_iSaveSurfaceId = -1;   // trying to fix the 'save surface' problem
						m_TextureUVContainer.DisposeItem(ref m_iRenderTarget);
					}
					m_iRenderTarget = m_TextureUVContainer.AddItem(m_renderTarget, false);
					m_iSaveSurfaceId = m_bUseSaveSurface ? m_iRenderTarget : -1; 
				}
				// When the target texture is not the cached back buffer, the old view is disposed
				// and the back buffer is reassigned. The view below is then rebuilt for the new
				// texture, and the size-change flag is cleared.
				if(m_backBuffer == null || !(m_renderTarget.m_texture == m_backBuffer))
				{	// We do not need to check any other condition. If we're here, we need to update render target view.
					DisposeItem(ref m_renderView);
					BackBuffer = m_renderTarget.m_texture;
					m_bSizeChanged = false;
				}
				if(m_renderView == null || m_renderView.IsDisposed)
				{
					// The view is made from m_backBuffer, not directly from the target's texture,
					// so it relies on the assignment above to keep both the same.
					m_renderView = new SharpDX.Direct3D11.RenderTargetView(m_device, m_backBuffer);
				}
				// Only the render view is bound here, so a depth view bound earlier by ZEnable is
				// no longer attached after switching targets.
				m_context.OutputMerger.SetRenderTargets(m_renderView);
			}
		}
		public override void SetSamplerState(int sampler, RDef.SamplerState state, RDef.TextureAddress value)
		{
			// The engine address value is cast directly, so its numbers must match Direct3D 11
			// address modes. Other sampler states passed to this overload are ignored without
			// error.
			SDD.TextureAddressMode mode = (SDD.TextureAddressMode)value;
			if(state == RDef.SamplerState.AddressU)
			{
				// With no sampler yet, prev stays all-zero. In that case zero address fields are
				// not a valid Direct3D 11 mode and are replaced with Clamp below.
				SDD.SamplerStateDescription prev = default(SDD.SamplerStateDescription);
				if(m_sampler != null) UpdateSamplerStateFromSampler(ref prev);
				if(prev.AddressU != mode)
				{
					DisposeItem(ref m_sampler);
					prev.AddressU = mode;
					// Example: on the first AddressU call with Wrap, the result is U=Wrap,
					// V=Clamp, W=Clamp. The filter stays at zero, which is MinMagMipPoint.
					if(prev.AddressV == 0) prev.AddressV = SDD.TextureAddressMode.Clamp;
					if(prev.AddressW == 0) prev.AddressW = SDD.TextureAddressMode.Clamp;
					m_sampler = new SharpDX.Direct3D11.SamplerState(m_device, prev);
				}
			}
			else if(state == RDef.SamplerState.AddressV)
			{
				SDD.SamplerStateDescription prev = default(SDD.SamplerStateDescription);
				// Same rebuild as AddressU, but only when the V mode differs. U and W fall back to
				// Clamp if unset.
				if(m_sampler != null) UpdateSamplerStateFromSampler(ref prev);
				if(prev.AddressV != mode)
				{
					DisposeItem(ref m_sampler);
					prev.AddressV = (SDD.TextureAddressMode)value;
					if(prev.AddressU == 0) prev.AddressU = SDD.TextureAddressMode.Clamp;
					if(prev.AddressW == 0) prev.AddressW = SDD.TextureAddressMode.Clamp;
					m_sampler = new SharpDX.Direct3D11.SamplerState(m_device, prev);
				}
			}
			else if(state == RDef.SamplerState.AddressW)
			{
				SDD.SamplerStateDescription prev = default(SDD.SamplerStateDescription);
				// Same rebuild for the W coordinate, with U and V falling back to Clamp if unset.
				if(m_sampler != null) UpdateSamplerStateFromSampler(ref prev);
				if(prev.AddressW != mode)
				{
					DisposeItem(ref m_sampler);
					prev.AddressW = (SDD.TextureAddressMode)value;
					if(prev.AddressU == 0) prev.AddressU = SDD.TextureAddressMode.Clamp;
					if(prev.AddressV == 0) prev.AddressV = SDD.TextureAddressMode.Clamp;
					m_sampler = new SharpDX.Direct3D11.SamplerState(m_device, prev);
				}
			}
		}
		public override void SetSamplerState(int sampler, RDef.SamplerState state, RDef.TextureFilter value)
		{
			// Each filter kind works out a combined filter from the current one and rebuilds the
			// sampler only if the result differs. Zero address modes are defaulted to Clamp so a
			// new description is always valid.
			if(state == RDef.SamplerState.MinFilter)
			{
				SDD.SamplerStateDescription prev = default(SDD.SamplerStateDescription);
				if(m_sampler != null) UpdateSamplerStateFromSampler(ref prev);
				SDD.Filter newf = GetMinFilter(prev, value);
				if(newf != prev.Filter)
				{
					DisposeItem(ref m_sampler);
					prev.Filter = newf;
					if(prev.AddressU == 0) prev.AddressU = SDD.TextureAddressMode.Clamp;
					if(prev.AddressV == 0) prev.AddressV = SDD.TextureAddressMode.Clamp;
					if(prev.AddressW == 0) prev.AddressW = SDD.TextureAddressMode.Clamp;
					m_sampler = new SharpDX.Direct3D11.SamplerState(m_device, prev);
				}
			}
			else if(state == RDef.SamplerState.MagFilter)
			{
				SDD.SamplerStateDescription prev = default(SDD.SamplerStateDescription);
				if(m_sampler != null) UpdateSamplerStateFromSampler(ref prev);
				// The magnification variant delegates to GetMaxFilter and follows the same rebuild
				// steps.
				SDD.Filter newf = GetMaxFilter(prev, value);
				if(newf != prev.Filter)
				{
					DisposeItem(ref m_sampler);
					prev.Filter = newf;
					if(prev.AddressU == 0) prev.AddressU = SDD.TextureAddressMode.Clamp;
					if(prev.AddressV == 0) prev.AddressV = SDD.TextureAddressMode.Clamp;
					if(prev.AddressW == 0) prev.AddressW = SDD.TextureAddressMode.Clamp;
					m_sampler = new SharpDX.Direct3D11.SamplerState(m_device, prev);
				}
			}
			else if(state == RDef.SamplerState.MipFilter)
			{
				SDD.SamplerStateDescription prev = default(SDD.SamplerStateDescription);
				if(m_sampler != null) UpdateSamplerStateFromSampler(ref prev);
				SDD.Filter newf = GetMipFilter(prev, value);
				if(newf != prev.Filter)
				{
					DisposeItem(ref m_sampler);
					prev.Filter = newf;
					if(prev.AddressU == 0) prev.AddressU = SDD.TextureAddressMode.Clamp;
					if(prev.AddressV == 0) prev.AddressV = SDD.TextureAddressMode.Clamp;
					if(prev.AddressW == 0) prev.AddressW = SDD.TextureAddressMode.Clamp;
					m_sampler = new SharpDX.Direct3D11.SamplerState(m_device, prev);
				}
			}
			else throw new System.Exception("SetSamplerState(): state '" + state.ToString() + "' not supported");
		}
		/// <summary>
		/// Chooses a new combined filter from the current filter and the requested minification
		/// filter. Anisotropic always wins, and None is treated the same as Point. Example:
		/// MinPointMagLinearMipPoint with Linear gives MinMagLinearMipPoint. A value other than the
		/// four handled ones throws.
		/// </summary>
		private SharpDX.Direct3D11.Filter GetMinFilter(SharpDX.Direct3D11.SamplerStateDescription description, TextureFilter value)
		{
			// Current filter with linear minification and point magnification and mip.
			if(description.Filter == SharpDX.Direct3D11.Filter.MinLinearMagMipPoint)
			{
				if(value == TextureFilter.Anisotropic) return SharpDX.Direct3D11.Filter.Anisotropic;
				if(value == TextureFilter.Linear) return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
				if(value == TextureFilter.None) return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				if(value == TextureFilter.Point) return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				throw new System.Exception("GetMinFilter(): value '" + value.ToString() + "' not supported");
			}
			if(description.Filter == SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear)
			{
				if(value == TextureFilter.Anisotropic) return SharpDX.Direct3D11.Filter.Anisotropic;
				if(value == TextureFilter.Linear) return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
				if(value == TextureFilter.None) return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				if(value == TextureFilter.Point) return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				throw new System.Exception("GetMinFilter(): value '" + value.ToString() + "' not supported");
			}
			if(description.Filter == SharpDX.Direct3D11.Filter.MinMagLinearMipPoint)
			{
				if(value == TextureFilter.Anisotropic) return SharpDX.Direct3D11.Filter.Anisotropic;
				if(value == TextureFilter.Linear) return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
				if(value == TextureFilter.None) return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
				if(value == TextureFilter.Point) return SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint;
				throw new System.Exception("GetMinFilter(): value '" + value.ToString() + "' not supported");
			}
			if(description.Filter == SharpDX.Direct3D11.Filter.MinMagMipLinear)
			{
				if(value == TextureFilter.Anisotropic) return SharpDX.Direct3D11.Filter.Anisotropic;
				if(value == TextureFilter.Linear) return SharpDX.Direct3D11.Filter.MinMagMipLinear;
				if(value == TextureFilter.None) return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
				if(value == TextureFilter.Point) return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
				throw new System.Exception("GetMinFilter(): value '" + value.ToString() + "' not supported");
			}
			if(description.Filter == SharpDX.Direct3D11.Filter.MinMagMipPoint)
			{
				if(value == TextureFilter.Anisotropic) return SharpDX.Direct3D11.Filter.Anisotropic;
				if(value == TextureFilter.Linear) return SharpDX.Direct3D11.Filter.MinLinearMagMipPoint;
				if(value == TextureFilter.None) return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				if(value == TextureFilter.Point) return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				throw new System.Exception("GetMinFilter(): value '" + value.ToString() + "' not supported");
			}
			if(description.Filter == SharpDX.Direct3D11.Filter.MinMagPointMipLinear)
			{
				if(value == TextureFilter.Anisotropic) return SharpDX.Direct3D11.Filter.Anisotropic;
				if(value == TextureFilter.Linear) return SharpDX.Direct3D11.Filter.MinLinearMagPointMipLinear;
				if(value == TextureFilter.None) return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				if(value == TextureFilter.Point) return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				throw new System.Exception("GetMinFilter(): value '" + value.ToString() + "' not supported");
			}
			if(description.Filter == SharpDX.Direct3D11.Filter.MinPointMagLinearMipPoint)
			{
				if(value == TextureFilter.Anisotropic) return SharpDX.Direct3D11.Filter.Anisotropic;
				if(value == TextureFilter.Linear) return SharpDX.Direct3D11.Filter.MinMagLinearMipPoint;
				if(value == TextureFilter.None) return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				if(value == TextureFilter.Point) return SharpDX.Direct3D11.Filter.MinMagMipPoint;
				throw new System.Exception("GetMinFilter(): value '" + value.ToString() + "' not supported");
			}
			if(description.Filter == SharpDX.Direct3D11.Filter.MinPointMagMipLinear)
			{
				if(value == TextureFilter.Anisotropic) return SharpDX.Direct3D11.Filter.Anisotropic;
				if(value == TextureFilter.Linear) return SharpDX.Direct3D11.Filter.MinMagMipLinear;
				if(value == TextureFilter.None) return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
				if(value == TextureFilter.Point) return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
				throw new System.Exception("GetMinFilter(): value '" + value.ToString() + "' not supported");
			}
			// From Anisotropic, Linear gives fully linear filtering and Point or None gives point
			// minification with linear magnification and mip.
			if(description.Filter == SharpDX.Direct3D11.Filter.Anisotropic)
			{
				if(value == TextureFilter.Anisotropic) return SharpDX.Direct3D11.Filter.Anisotropic;
				if(value == TextureFilter.Linear) return SharpDX.Direct3D11.Filter.MinMagMipLinear;
				if(value == TextureFilter.None) return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
				if(value == TextureFilter.Point) return SharpDX.Direct3D11.Filter.MinPointMagMipLinear;
				throw new System.Exception("GetMinFilter(): value '" + value.ToString() + "' not supported");
			}
			// Reached when the current filter is none of the listed ones; the result is
			// MinMagMipPoint whatever value was asked for.
			return SharpDX.Direct3D11.Filter.MinMagMipPoint;
		}
    }
}
