/*
 * Prepares per-frame shader constants and sampler state, queues geometry draws, presents frames on
 * a Direct3D 11 device, and moves each rendered frame into a WPF image. RenderForXAML uploads the
 * environment and surface constant buffers before drawing. DrawIndexed, DrawMaterial,
 * DrawMaterialWithContext and DrawPoints fill a RenderMaterial and hand it to QueueRenderJob.
 * PresentFrame ends a frame with presentation and per-frame bookkeeping. RenderXamlFrame then
 * chooses the finished texture, resolves multisampling, and either shares it with a D3DImage
 * through a Direct3D 9 surface after a GPU event query, or copies it through a CPU staging texture
 * into a WriteableBitmap.
 */
#define QA_CHECKS
using System;
using System.Windows;
using System.Windows.Interop;

using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.RenderingEngine
{
	internal partial class RenderingEngine : RenderingEngineBase, IRenderImage
	{
		#region XAML UI rendering support

		/// <summary>
		/// Updates the shader constant buffers of the frame.
		/// </summary>
		private void RenderForXAML(bool headless = false)
		{
			// Constants buffer creation.
			if((this.m_environmentFlags != 0) && (this.m_environmentBuffer == null))
			{
				// Both constant buffers are created once on first use and reused on later frames;
				// the environment buffer is only created once some environment flag is set.
				int iLen = SharpDX.Utilities.SizeOf<EnvironmentConstants>();
				// AlignBufferSize adjusts iLen in place before the buffer is created, because
				// Direct3D 11 requires constant buffer byte widths to be multiples of 16.
				AlignBufferSize(ref iLen);
				this.m_environmentBuffer = new SharpDX.Direct3D11.Buffer
				(
					this.m_device, iLen, SharpDX.Direct3D11.ResourceUsage.Default, SharpDX.Direct3D11.BindFlags.ConstantBuffer,
					SharpDX.Direct3D11.CpuAccessFlags.None, SharpDX.Direct3D11.ResourceOptionFlags.None, iLen
				);
			}

			// The surface buffer is needed on every frame, even with no environment flags, so it
			// is created whether or not the environment buffer exists.
			if(this.m_surfaceBuffer == null)
			{
				int iLen = SharpDX.Utilities.SizeOf<SurfaceConstants>();
				AlignBufferSize(ref iLen);
				this.m_surfaceBuffer = new SharpDX.Direct3D11.Buffer
				(
					this.m_device, iLen, SharpDX.Direct3D11.ResourceUsage.Default, SharpDX.Direct3D11.BindFlags.ConstantBuffer,
					SharpDX.Direct3D11.CpuAccessFlags.None, SharpDX.Direct3D11.ResourceOptionFlags.None, iLen
				);
			}

			if(this.m_environmentFlags != 0)
			{
				// Starts from a zeroed struct so that only slots whose flag bit is set carry data;
				// for flags = 5 (bits 1 and 4) only Slot0 and Slot2 are copied and the rest stay
				// zero.
				var environment = new EnvironmentConstants();

				if((this.m_environmentFlags & 1) != 0)
				{
					environment.Slot0 = this.m_environment.Slot0;
				}
				if((this.m_environmentFlags & 2) != 0)
				{
					environment.Slot1 = this.m_environment.Slot1;
				}
				if((this.m_environmentFlags & 4) != 0)
				{
					environment.Slot2 = this.m_environment.Slot2;
				}
				if((this.m_environmentFlags & 8) != 0)
				{
					environment.Slot3 = this.m_environment.Slot3;
				}
				if((this.m_environmentFlags & 0x10) != 0)
				{
					environment.Slot4 = this.m_environment.Slot4;
				}
				if((this.m_environmentFlags & 0x20) != 0)
				{
					environment.Slot5 = this.m_environment.Slot5;
				}

				// Now its time to calculate some of our needed variables.
				this.m_surfaceConstants.EnvironmentEnabled = 1;
				// Each scale is a component multiplied by that slot's W, read from m_environment
				// regardless of the flag bits; for Slot0.X = 2 and Slot0.W = 0.5, ScaleX becomes
				// 1.
				this.m_surfaceConstants.ScaleX = this.m_environment.Slot0.X * this.m_environment.Slot0.W;
				this.m_surfaceConstants.ScaleY = this.m_environment.Slot4.Y * this.m_environment.Slot4.W;
				this.m_surfaceConstants.ScaleZ = this.m_environment.Slot2.Z * this.m_environment.Slot2.W;

				// Update sub resource of 3D environment constant buffer via CPU.
				this.m_context.UpdateSubresource(ref environment, this.m_environmentBuffer, 0, 0, 0, null);

				// Pixel shader constant register 11 gets the environment buffer; the else branch
				// unbinds the same register so a previous frame's buffer is not left in use.
				this.m_context.PixelShader.SetConstantBuffer(11, this.m_environmentBuffer);
			}
			else
			{
				// The shader sees EnvironmentEnabled = 0 and the register is cleared, keeping the
				// flag and the binding consistent.
				this.m_surfaceConstants.EnvironmentEnabled = 0;
				this.m_context.PixelShader.SetConstantBuffer(11, (SharpDX.Direct3D11.Buffer) null);
			}

			// Fill buffer data.
			this.m_surfaceConstants.Transform = this.m_transform;
			// Theme colors are bytes and are scaled into the 0 to 1 float range the shader
			// expects; a component of 255 becomes 1.0 and 128 becomes about 0.502.
			if(this.m_bUseColorTheme)
			{
				this.m_surfaceConstants.PrimaryColor = new SharpDX.Mathematics.Interop.RawColor4(this.m_colorTheme.PrimaryColor.R / 255f, this.m_colorTheme.PrimaryColor.G / 255f, this.m_colorTheme.PrimaryColor.B / 255f, this.m_colorTheme.PrimaryColor.A / 255f);
				this.m_surfaceConstants.SecondaryColor = new SharpDX.Mathematics.Interop.RawColor4(this.m_colorTheme.SecondaryColor.R / 255f, this.m_colorTheme.SecondaryColor.G / 255f, this.m_colorTheme.SecondaryColor.B / 255f, this.m_colorTheme.SecondaryColor.A / 255f);
				this.m_surfaceConstants.BackgroundColor = new SharpDX.Mathematics.Interop.RawColor4(this.m_colorTheme.BackgroundColor.R / 255f, this.m_colorTheme.BackgroundColor.G / 255f, this.m_colorTheme.BackgroundColor.B / 255f, this.m_colorTheme.BackgroundColor.A / 255f);
			}
			else if(this.m_backgroundTexture == null)
			{
				// Without a theme or a background texture the background is opaque black; with a
				// texture the previously stored BackgroundColor is kept unchanged.
				this.m_surfaceConstants.BackgroundColor = new SharpDX.Mathematics.Interop.RawColor4(0.0f, 0.0f, 0.0f, 1.0f);
			}

			// Update sub resource of surface constant buffer via CPU.
			this.m_context.UpdateSubresource(ref this.m_surfaceConstants, this.m_surfaceBuffer, 0, 0, 0, null);

			// The surface buffer goes to register 4 of the vertex and pixel stages, and of the
			// geometry stage only when a geometry shader is active.
			this.m_context.VertexShader.SetConstantBuffer(4, this.m_surfaceBuffer);
			this.m_context.PixelShader.SetConstantBuffer(4, this.m_surfaceBuffer);

			if(this.m_geometryShader != null)
			{
				this.m_context.GeometryShader.SetConstantBuffer(4, this.m_surfaceBuffer);
			}
		}

		/// <summary>
		/// Constructs a new default sampler state for the next frame.
		/// </summary>
		private void ConstructSamplerState(bool useVideoMemoryOptimizedMipmapping)
		{
			// A zeroed description is the starting point; its address fields stay 0 unless
			// GetDefaultSamplerDescription fills them.
			var desc = new SharpDX.Direct3D11.SamplerStateDescription();

			// When a sampler already exists its default description is loaded and the old object
			// released before replacement; on the first call only point filtering is set.
			if(this.m_samplerState != null)
			{
				GetDefaultSamplerDescription(ref desc);
				SafeDispose(ref this.m_samplerState);
			}
			else
			{
				desc.Filter = SharpDX.Direct3D11.Filter.MinMagMipPoint;
			}

			// Specify desired texture addressing options.
			if(desc.AddressU == 0)
			{
				desc.AddressU = SharpDX.Direct3D11.TextureAddressMode.Clamp;
			}
			if(desc.AddressV == 0)
			{
				desc.AddressV = SharpDX.Direct3D11.TextureAddressMode.Clamp;
			}
			if(desc.AddressW == 0)
			{
				desc.AddressW = SharpDX.Direct3D11.TextureAddressMode.Clamp;
			}

            // Anisotropic filtering overrides whichever filter was chosen above.
            if (useVideoMemoryOptimizedMipmapping)
            {
                desc.Filter = SharpDX.Direct3D11.Filter.Anisotropic;
            }

			// Create and save sampler state.
			this.m_samplerState = new SharpDX.Direct3D11.SamplerState(this.m_device, desc);
		}

		#endregion

		#region Geometry Drawing

        public override bool DrawIndexed(object vertexData, object indexData, Int32 topology, Int32 stride)
        {
            // The index data must be a raw Direct3D buffer, while vertex data may be either a
            // GpuBuffer wrapper or a raw buffer; anything else leaves vertexBuffer null and the
            // call returns false.
            var vertexBuffer = vertexData as SharpDX.Direct3D11.Buffer;
            var indexBuffer = indexData as SharpDX.Direct3D11.Buffer;

            if (vertexData is GpuBuffer)
            {
                vertexBuffer = (vertexData as GpuBuffer).Buffer;
            }
            else if (vertexData is SharpDX.Direct3D11.Buffer)
            {
                vertexBuffer = vertexData as SharpDX.Direct3D11.Buffer;
            }

            // Null or disposed buffers are rejected before anything is queued.
            if(vertexBuffer != null && indexBuffer != null && !vertexBuffer.IsDisposed && !indexBuffer.IsDisposed)
            {
                // One persistent material is reused for every DrawIndexed call and refilled each
                // time.
                if(this.m_sharedMaterial == null)
                {
                    this.m_sharedMaterial = new RenderMaterial(this);
                    this.m_sharedMaterial.IsPersistent = true;
                }

                // Fill material
                this.m_sharedMaterial.VertexBuffer = (GpuBuffer) vertexBuffer;
                this.m_sharedMaterial.IndexBuffer = indexBuffer;
                this.m_sharedMaterial.VertexStride = stride;

                // Check active primitive topology.
                if(this.m_PrimitiveTopology != (SharpDX.Direct3D.PrimitiveTopology) topology)
                {
                    this.m_context.InputAssembler.PrimitiveTopology = (SharpDX.Direct3D.PrimitiveTopology) topology;
                    this.m_PrimitiveTopology = (SharpDX.Direct3D.PrimitiveTopology) topology;
                }

                // Choose input layout by vertex size.
                if(stride == 24)
                {
                    this.m_sharedMaterial.InputLayout = m_inputLayoutA;
                }
                else if(stride == 36)
                {
                    this.m_sharedMaterial.InputLayout = m_inputLayoutB;
                }
                else if(stride == 12)
                {
                    this.m_sharedMaterial.InputLayout = m_inputLayoutC;
                }
                else if(stride == 28)
                {
                    this.m_sharedMaterial.InputLayout = m_inputLayoutF;
                }

                // Update rendering material prerequired fields.
                this.m_sharedMaterial.IndexCount = this.m_sharedMaterial.IndexBuffer.Description.SizeInBytes / sizeof(int);
                // A vertex count of 0 is stored for this indexed path.
                this.m_sharedMaterial.VertexCount = 0;

                // Add rendering job.
                this.QueueRenderJob(this.m_sharedMaterial);

                // The shared material's buffer references are cleared after queueing so it holds
                // no buffers between calls.
                this.m_sharedMaterial.VertexBuffer = null;
                this.m_sharedMaterial.IndexBuffer = null;

                return true;
            }

            return false;
        }

#region Advanced Geometry Drawing

	/// <summary>
	/// Returns false without queueing when the material is not a RenderMaterial or lacks either
	/// buffer.
	/// </summary>
	public override bool DrawMaterial(RenderMaterialBase renderMaterial)
	{
		var material = renderMaterial as RenderMaterial;

		if(material != null && material.VertexBuffer != null && material.IndexBuffer != null)
		{
			// Set input layout.
			switch (material.LayoutType)
			{
                case RenderMaterial.VertexLayout.TypeA:
					material.InputLayout = m_inputLayoutA;
                    break;
                case RenderMaterial.VertexLayout.TypeB:
					material.InputLayout = m_inputLayoutB;
                    break;
                case RenderMaterial.VertexLayout.TypeC:
					material.InputLayout = m_inputLayoutC;
                    break;
                case RenderMaterial.VertexLayout.TypeD:
					material.InputLayout = m_inputLayoutD;
                    break;
                case RenderMaterial.VertexLayout.TypeE:
					material.InputLayout = m_inputLayoutE;
                    break;
                case RenderMaterial.VertexLayout.TypeF:
					material.InputLayout = m_inputLayoutF;
                    break;
                case RenderMaterial.VertexLayout.TypeG:
					material.InputLayout = m_inputLayoutG;
                    break;
                case RenderMaterial.VertexLayout.TypeH:
					material.InputLayout = m_inputLayoutH;
                    break;
                case RenderMaterial.VertexLayout.TypeI:
					material.InputLayout = m_inputLayoutI;
                    break;
                default:
					break;
            }

			// Update rendering material prerequired fields.
			material.IndexCount = material.IndexBuffer.Description.SizeInBytes / sizeof(int);
            // The vertex count is derived from the buffer size; a 3600-byte buffer with a 36-byte
            // stride gives 100 vertices, and a VertexStride of 0 throws DivideByZeroException.
            material.VertexCount = material.VertexBuffer.Description.SizeInBytes / material.VertexStride;

            this.QueueRenderJob(material);

            return true;
		}

		return false;
	}

	/// <summary>
	/// Only the material is used here: it is prepared by PrepareMaterial and queued, and the call
	/// returns false only when the material is not a RenderMaterial.
	/// </summary>
	public override bool DrawMaterialWithContext(object context, RenderMaterialBase renderMaterial, Int32 index)
	{
		var material = renderMaterial as RenderMaterial;

		if(material != null)
		{
            this.PrepareMaterial(ref material, false);

            this.QueueRenderJob(material);

            return true;
		}

		return false;
	}

	public override bool DrawPoints(object vertexData, PointVertexType vertexType)
    {
        // Only a raw Direct3D buffer is accepted; a null, non-buffer or disposed argument returns
        // false.
        var vertexBuffer = vertexData as SharpDX.Direct3D11.Buffer;

        if(vertexBuffer != null && !vertexBuffer.IsDisposed)
        {
            // Fill material
            var material = new RenderMaterial(this);

            material.VertexBuffer = (GpuBuffer) vertexBuffer;

            // Determine vertex strides.
            Int32 stride = 0;

            // Extended points use a 36-byte stride and every other vertex type 28 bytes; the same
            // stride then divides the buffer size into the vertex count.
            if(vertexType == PointVertexType.Extended)
            {
                stride = 36;
            }
            else
            {
                stride = 28;
            }
			material.VertexStride = stride;

            // Check active primitive topology.
            if(this.m_PrimitiveTopology != SharpDX.Direct3D.PrimitiveTopology.TriangleList)
            {
                this.m_context.InputAssembler.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
                this.m_PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            }

            // Check active input layout.
            if(this.m_activeInputLayout != m_inputLayoutA)
            {
                material.InputLayout = m_inputLayoutA;
                this.m_activeInputLayout = m_inputLayoutA;
            }

            // Update rendering material prerequired fields.
            material.VertexCount = material.VertexBuffer.Description.SizeInBytes / stride;

            this.QueueRenderJob(material);

            // This material is created per call, so after queueing its buffer reference is dropped
            // and it is handed back through RenderHelper.ReleaseMaterial.
            material.VertexBuffer = null;

            RenderHelper.ReleaseMaterial(material);

            return true;
        }

        return false;
    }
		#endregion

		#endregion

		#region Antialias Management

		/// <summary>
		/// Use hardware computed MSAA or line antialiasing.
		/// </summary>
		/// <param name="value">Antialias set active.</param>
		public override void SetAntiAliasing(bool value)
		{
			// Check state change.
			bool enabled = (this.m_AntiAliasState == AntiAliasMode.Enabled);
			// The Unknown state forces the first call to apply settings even when value matches
			// the current default.
			if((value != enabled) || (this.m_AntiAliasState == AntiAliasMode.Unknown))
			{
                // Only the rasterizer description is edited here; m_bAntiAliasChanged records that
                // the description changed.
                this.m_bAntiAliasChanged = true;

				// Modify active antialias state.
				this.m_AntiAliasState = (value == true ? AntiAliasMode.Enabled : AntiAliasMode.Disabled);

                // Update raster state.
                this.m_rasterizerDescription.IsAntialiasedLineEnabled = value && !this.m_bMultisampleAntiAlias;
                // Line antialiasing and MSAA exclude each other: with value = true, MSAA mode on
                // and a factor of 4, multisampling is enabled and line antialiasing is off; with a
                // factor of 1 both are off.
                this.m_rasterizerDescription.IsMultisampleEnabled = ((this.m_uiAntiAliasFactor > 1) & value && this.m_bMultisampleAntiAlias);
			}
		}

		public override void BeginScene()
		{

		}

		public override void EndScene()
		{

		}

        public override RenderResult PresentFrame(bool bIsRenderingThread, bool bIsConditionalStart = false)
		{
            // Copy the auxiliary or saved surface to the back buffer.
            if (!this.m_bIsWPFControl)
            {
                if (this.m_bUseAuxSurface)
                {
                    this.m_context.CopySubresourceRegion(this.m_auxSurfaceView.Resource, 0, null, this.m_backBufferView.Resource, 0, 0, 0, 0);
                }
                else if (this.m_bUseSaveSurface)
                {
                    this.m_context.CopySubresourceRegion(this.m_saveSurfaceView.Resource, 0, null, this.m_backBufferView.Resource, 0, 0, 0, 0);
                }
            }

			// Stays Ok unless a SharpDX exception is caught, and is converted to a RenderResult at
			// the end.
			SharpDX.Result pResult = SharpDX.Result.Ok;

			try
			{
                // The swap chain is presented only from a non-rendering thread, outside a
                // conditional start and when not headless; a sync interval of 1 waits for vertical
                // blank and 0 presents immediately.
                if (!bIsRenderingThread && !bIsConditionalStart && !this.m_bHeadless)
                {
                    if (this.m_swapChain != null)
                    {
                        if (this.m_bVSync)
                        {
                            this.m_swapChain.Present(1, SharpDX.DXGI.PresentFlags.None);
                        }
                        else
                        {
                            this.m_swapChain.Present(0, SharpDX.DXGI.PresentFlags.None);
                        }
                    }
                }
                else if (bIsRenderingThread && !this.m_bIsWPFControl)
                {
                    // On the rendering thread of a non-WPF host the queued commands are only
                    // flushed, not presented.
                    this.m_context.Flush();
                }

                // A removed device ends the call early: the state cache is reset and the monitor
                // frame closed, but the frame counter, text cleanup and dispose queue are not
                // advanced.
                if (this.m_device.DeviceRemovedReason.Failure)
                {
                    this.m_stateCache.Reset();
                    if (this.m_frameMonitor != null)
                    {
                        this.m_frameMonitor.EndFrame();
                    }
                    return ToRenderResult(this.m_device.DeviceRemovedReason);
                }
			}
			catch(SharpDX.SharpDXException internalException)
			{
				// A failed present is recorded in pResult and counted, and the per-frame
				// bookkeeping below still runs.
				pResult = internalException.ResultCode;

				this.m_lFrameCountFailed++;
			}

			// The frame monitor is started with the count before the increment below and closed at
			// the end of this method.
			if (this.m_frameMonitor != null)
				m_frameMonitor.BeginFrame(m_uiFrameCount);

			// Update frame counter.
			this.m_uiFrameCount++;

			// Update frame counter for 3D text information cleanup.
			this.m_lFrameCountForTextCleanup++;

			// Remove information of those 3dText objects that have not been drawn at all this long time
			if (this.m_uiTextCleanupInterval < this.m_lFrameCountForTextCleanup)
			{
				this.m_lFrameCountForTextCleanup = 0;
				this.Clean3DTextInfoListUp(false);	// Clean-up all objects that haven't been drawn lately
			}

            // Publishes the new frame number through FrameCounter.Current before pending disposals
            // are processed.
            FrameCounter.Current = this.m_uiFrameCount;

            m_disposeQueue.Process();

            this.m_stateCache.Reset();

            if (this.m_frameMonitor != null)
            {
                m_frameMonitor.EndFrame();
            }

            return ToRenderResult(pResult);
		}

        /// <summary>
        /// Success maps to Ok, DeviceRemoved to DeviceLost, and DeviceHung, InvalidCall or any
        /// other failure code to Failed.
        /// </summary>
        private static RenderResult ToRenderResult(SharpDX.Result result)
        {
            if (result.Success)
            {
                return RenderResult.Ok;
            }
            else if (result == SharpDX.DXGI.ResultCode.DeviceHung || result == SharpDX.DXGI.ResultCode.InvalidCall)
            {
                return RenderResult.Failed;
            }
            else if (result == SharpDX.DXGI.ResultCode.DeviceRemoved)
            {
                return RenderResult.DeviceLost;
            }
            else
            {
                return RenderResult.Failed;
            }
        }

        /// <summary>
        /// True once the CPU copy path has created a WriteableBitmap; the shared-surface path alone
        /// does not set it.
        /// </summary>
        public override bool HasRenderedImage
        {
            get { return this.m_writeableBitmap != null; }
        }

		/// <summary>
		/// Maps the swap chain format to the Direct3D 9 format used when opening the shared
		/// texture; both 8-bit RGBA orders map to A8R8G8B8, both 8-bit single-channel formats map
		/// to L8, and unlisted formats give Unknown.
		/// </summary>
		public SharpDX.Direct3D9.Format ToDirect3D9Format(SharpDX.DXGI.Format format)
		{
			switch (format)
			{
				case SharpDX.DXGI.Format.R10G10B10A2_UNorm:
					return SharpDX.Direct3D9.Format.A2B10G10R10;
				case SharpDX.DXGI.Format.B8G8R8A8_UNorm:
					return SharpDX.Direct3D9.Format.A8R8G8B8;
				case SharpDX.DXGI.Format.R16G16B16A16_Float:
					return SharpDX.Direct3D9.Format.A16B16G16R16F;
				case SharpDX.DXGI.Format.R32G32B32A32_Float:
					return SharpDX.Direct3D9.Format.A32B32G32R32F;
				case SharpDX.DXGI.Format.R16G16B16A16_UNorm:
					return SharpDX.Direct3D9.Format.A16B16G16R16;
				case SharpDX.DXGI.Format.R32G32_Float:
					return SharpDX.Direct3D9.Format.G32R32F;
				case SharpDX.DXGI.Format.R8G8B8A8_UNorm:
					return SharpDX.Direct3D9.Format.A8R8G8B8;
				case SharpDX.DXGI.Format.R16G16_UNorm:
					return SharpDX.Direct3D9.Format.G16R16;
				case SharpDX.DXGI.Format.R16G16_Float:
					return SharpDX.Direct3D9.Format.G16R16F;
				case SharpDX.DXGI.Format.R32_Float:
					return SharpDX.Direct3D9.Format.R32F;
				case SharpDX.DXGI.Format.R16_Float:
					return SharpDX.Direct3D9.Format.R16F;
				case SharpDX.DXGI.Format.A8_UNorm:
					return SharpDX.Direct3D9.Format.A8;
				case SharpDX.DXGI.Format.R8_UNorm:
					return SharpDX.Direct3D9.Format.L8;
				case SharpDX.DXGI.Format.R8_UInt:
					return SharpDX.Direct3D9.Format.L8;
				case SharpDX.DXGI.Format.BC1_UNorm:
					return SharpDX.Direct3D9.Format.Dxt1;
				case SharpDX.DXGI.Format.BC2_UNorm:
					return SharpDX.Direct3D9.Format.Dxt3;
				case SharpDX.DXGI.Format.BC3_UNorm:
					return SharpDX.Direct3D9.Format.Dxt5;
				default:
					return SharpDX.Direct3D9.Format.Unknown;
			}
		}

		/// Sets the shared surface as the back buffer of the target image.
		protected override void UpdateImageSource()
		{
			// The D3DImage must be locked while its back buffer and dirty region change; a missing
			// or disposed shared surface detaches the back buffer by passing a zero pointer.
			if(this.m_d3dImage != null)
			{
				this.m_d3dImage.Lock();

				if((this.m_sharedSurface != null) && !this.m_sharedSurface.IsDisposed)
				{
					this.m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, this.m_sharedSurface.NativePointer);
                    this.m_d3dImage.AddDirtyRect(this.m_dirtyRect);
				}
				else
				{
					this.m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, System.IntPtr.Zero);
				}

                this.m_d3dImage.Unlock();
			}

			// Call base class.
			base.UpdateImageSource();
		}

		/// <summary>
		/// Transfers the rendered frame to the XAML image.
		/// </summary>
		/// <param name="startTime"></param>
		/// <param name="frameTime"></param>
		/// <param name="backTime"></param>
		/// <returns></returns>
		public override double RenderXamlFrame(out double startTime, out double frameTime, out double backTime)
		{

			// Initialize output.
			startTime = 0.0;
			frameTime = 0.0;
			backTime = 0.0;

			// The stopwatch is restarted before each measured phase, so startTime, frameTime and
			// backTime each cover one phase of this call.
			this.m_stopwatch.Restart();

			// Has Environment state changed?
			var enableXAML = (this.m_bXamlEnabled != this.m_bXamlRequested);
			this.m_bXamlEnabled = this.m_bXamlRequested;

			// Invalidate XAML rendering environment.
			if(this.m_bXamlEnabled && (this.m_device == null))
			{
                // With XAML enabled but no device, the image is detached and 0 is returned without
                // rendering.
                if(this.m_d3dImage != null)
				{
                    this.m_d3dImage.Lock();
                    this.m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, System.IntPtr.Zero);
                    this.m_d3dImage.Unlock();
				}

				// Update output.
				backTime = this.m_stopwatch.ElapsedTicks / (10.0 * 1000.0);

				return 0.0;
			}

			// Resource used for capturing the scene.
			SharpDX.Direct3D11.Texture2D resolvedFrame = null;

			// The frame source follows the same precedence as PresentFrame: aux surface, then save
			// surface, then the back buffer.
			if(this.m_bUseAuxSurface)
			{
				resolvedFrame = this.m_auxSurfaceTexture;
			}
			else if(this.m_bUseSaveSurface)
			{
				resolvedFrame = this.m_saveSurfaceTexture;
			}
			else
			{
				resolvedFrame = this.m_backBufferTexture;
			}

            bool resizedChanged;

            if ((resolvedFrame != null) && !resolvedFrame.IsDisposed)
			{
				// Ensure that correct texture is available
				SharpDX.Direct3D11.Texture2DDescription descLimit = resolvedFrame.Description;

				if(this.m_resolvedTexture != null && !this.m_resolvedTexture.IsDisposed)
				{
                    // A size change of the source releases the old resolved texture and the shared
                    // surface built on it, so both are rebuilt at the new size.
                    if(this.m_resolvedTexture.Description.Width != descLimit.Width || this.m_resolvedTexture.Description.Height != descLimit.Height)
                    {
                        SafeDispose(ref this.m_resolvedTexture);
                        SafeDispose(ref this.m_sharedSurface);
                    }
                }

                // MSAA.
                if(1 < descLimit.SampleDescription.Count)
                {
                    // Multisampled frames are resolved into a shareable single-sample texture; a
                    // true result means a new texture was created, so the shared surface opened
                    // from the old one is released.
                    if(this.ResolveMultisample(resolvedFrame, ref this.m_resolvedTexture, true))
                    {
                        SafeDispose(ref this.m_sharedSurface);
                    }
                }
                else
                {
                    // A single-sample frame is used directly, so m_resolvedTexture then refers to
                    // the same texture object as the frame.
                    this.m_resolvedTexture = resolvedFrame;
                }

                startTime = this.m_stopwatch.ElapsedTicks / (10.0 * 1000.0);
            }
            {
                // This block is not tied to the check above; it runs on every call that reaches
                // it, whether or not a frame was resolved.
                this.m_stopwatch.Restart();

			    resolvedFrame = null;

                resizedChanged = false;

                if (this.m_resolvedTexture != null)
                {
                    SharpDX.Direct3D11.Query pQuery = null;

                    // Remote sessions, detected by the vendor id or a terminal server session,
                    // skip the GPU synchronisation path and fall through to the CPU copy.
                    bool singleFrameSchedulingBarrier = this.m_iVendorId == this.m_iRemoteDeskTopVendorId || System.Windows.Forms.SystemInformation.TerminalServerSession;

                    bool singleFrameSchedulingBarrierCreated = false;

                    // The event query is used only when XAML is enabled, shared surfaces are
                    // supported, GPU sync is on, the session is local and the engine is not
                    // headless.
                    if (this.m_bXamlEnabled && this.m_bSharedSurfaceSupported && this.m_bGpuSyncEnabled && !singleFrameSchedulingBarrier && !this.m_bHeadless)
                        singleFrameSchedulingBarrierCreated = GetSyncQuery(out pQuery);

                    if (singleFrameSchedulingBarrierCreated)
                    {
                        // Ending the event query places a marker after all submitted work; polling
                        // it tells when the GPU has finished the frame.
                        this.m_context.End(pQuery);

                        this.m_bCQWait = true;

                        var startTicks = Environment.TickCount;

                        bool bSynchronized = false;

                        // Polls until the query reports a nonzero value, yielding the thread
                        // between attempts; after m_iPresentTimeout milliseconds XAML is disabled,
                        // a message is raised and the loop exits.
                        while (this.m_bCQWait)
                        {
                            if (this.m_context.GetData<QueryData>(pQuery, out this.m_queryData))
                            {
                                this.m_bCQWait = this.m_queryData.Value == 0;
                            }

                            if (this.m_bCQWait)
                            {
                                System.Threading.Thread.Yield();
                            }

                            if ((Environment.TickCount - startTicks) > this.m_iPresentTimeout)
                            {
                                this.m_bXamlEnabled = false;
                                bSynchronized = false;

                                this.RaiseEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.ImagePresentationTimeout, "QA Timeout 1", "Image presentation timed out, there is no WPF surface update performed.", this, this, DateTime.Now);

                                break;
                            }

                            bSynchronized = true;
                        }

                        frameTime = this.m_stopwatch.ElapsedTicks / (10.0 * 1000.0);

                        this.m_stopwatch.Restart();

                        if (bSynchronized)
                        {
                            // Update dirty regions.
                            this.m_dirtyRect.Width = this.m_iBackBufferW;
                            this.m_dirtyRect.Height = this.m_iBackBufferH;

                            // Create shareable DX9 texture from 11 texture.
                            if (enableXAML || this.m_sharedSurface == null || this.m_sharedSurface.IsDisposed || (this.m_sharedSurface.Description.Width != m_iBackBufferW) || (this.m_sharedSurface.Description.Height != m_iBackBufferH))
                            {
                                if (this.m_sharedSurface != null)
                                {
                                    SafeDispose(ref this.m_sharedSurface);
                                }

                                // The format comes from the swap chain, not the resolved texture,
                                // and goes through ToDirect3D9Format.
                                var format = ToDirect3D9Format(this.m_swapChain.Description.ModeDescription.Format);

                                // The DXGI shared handle of the resolved texture is used to open
                                // the same memory as a Direct3D 9 render target texture.
                                var sharedResource = this.m_resolvedTexture.QueryInterface<SharpDX.DXGI.Resource>();
                                IntPtr sharedHandle = sharedResource.SharedHandle;

                                var texture = new SharpDX.Direct3D9.Texture(this.m_device9, m_iBackBufferW, m_iBackBufferH, 1, SharpDX.Direct3D9.Usage.RenderTarget, format, SharpDX.Direct3D9.Pool.Default, ref sharedHandle);

                                sharedResource.Dispose();

                                // Only surface level 0 is kept; the wrapper texture and DXGI
                                // resource are released once the surface has been obtained.
                                this.m_sharedSurface = texture.GetSurfaceLevel(0);

                                texture.Dispose();
                            }

                            this.m_d3dImage.Lock();

                            this.m_d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, this.m_sharedSurface.NativePointer);
                            this.m_d3dImage.AddDirtyRect(this.m_dirtyRect);

                            this.m_d3dImage.Unlock();

                            this.m_bSharedSurfaceActive = true;
                            // Setting resizedChanged skips the CPU copy path below because the
                            // image was already updated through the shared surface.
                            resizedChanged = true;
                        }
                    }

                    backTime = this.m_stopwatch.ElapsedTicks / (10.0 * 1000.0);
                    this.m_stopwatch.Restart();

                    // Update upon CPU.
                    if (!resizedChanged)
                    {
                        SharpDX.Direct3D11.Texture2DDescription descReq = this.m_resolvedTexture.Description;

                        // Create staging texture if needed.
                        if (this.m_stagingTexture == null || (this.m_stagingTexture.Description.Width != descReq.Width) || (this.m_stagingTexture.Description.Height != descReq.Height))
                        {
                            var stage = new SharpDX.Direct3D11.Texture2DDescription();

                            stage.ArraySize = descReq.ArraySize;
                            // Staging usage with CPU read access, one mip level and a single
                            // sample make the copy mappable for reading.
                            stage.CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.Read;
                            stage.BindFlags = SharpDX.Direct3D11.BindFlags.None;
                            stage.Format = descReq.Format;
                            stage.Height = descReq.Height;
                            stage.MipLevels = 1;
                            stage.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None;
                            stage.SampleDescription.Count = 1;
                            stage.SampleDescription.Quality = 0;
                            stage.Usage = SharpDX.Direct3D11.ResourceUsage.Staging;
                            stage.Width = descReq.Width;

                            if (this.m_stagingTexture != null)
                            {
                                SafeDispose(ref this.m_stagingTexture);
                            }

                            this.m_stagingTexture = new SharpDX.Direct3D11.Texture2D(this.m_device, stage);
                        }

                        // Copy and map the texture.
                        this.m_context.CopyResource(this.m_resolvedTexture, this.m_stagingTexture);
                        SharpDX.DataStream data = null;
                        // Mapping blocks until the GPU copy into the staging texture is complete
                        // and yields a pointer to the pixels with their row and slice pitch.
                        SharpDX.DataBox res = this.m_context.MapSubresource(this.m_stagingTexture, 0, 0, SharpDX.Direct3D11.MapMode.Read, SharpDX.Direct3D11.MapFlags.None, out data);

                        bool size_changed = false;

                        // The Image is created once with Stretch None, so pixels are shown at
                        // their size without scaling.
                        if (this.m_image == null)
                        {
                            this.m_image = new System.Windows.Controls.Image();
                            this.m_image.Tag = "Image";
                            this.m_image.Stretch = System.Windows.Media.Stretch.None;

                            size_changed = true;
                        }

                        if (this.m_stagingTexture != null)
                        {
                            int width = this.m_stagingTexture.Description.Width;
                            int height = this.m_stagingTexture.Description.Height;
                            // The bitmap is recreated on a size change or a pending DPI change; a
                            // DPI factor of 1.5 gives 144 DPI.
                            if (this.m_writeableBitmap == null || this.m_writeableBitmap.PixelWidth != width || this.m_writeableBitmap.PixelHeight != height || this.m_bDPIChanged)
                            {
                                this.m_writeableBitmap = new System.Windows.Media.Imaging.WriteableBitmap(width, height, this.m_sizeDpiFactor.Width * 96f, this.m_sizeDpiFactor.Height * 96f, System.Windows.Media.PixelFormats.Bgra32, null);

                                size_changed = true;
                                this.m_bDPIChanged = false;
                            }

                            Int32Rect rect = new Int32Rect(0, 0, width, height);

                            try
                            {
                                // RowPitch is used as the bitmap stride and SlicePitch as the
                                // buffer size, since mapped rows may be padded beyond width times
                                // four bytes.
                                this.m_writeableBitmap.WritePixels(rect, res.DataPointer, res.SlicePitch, res.RowPitch);
                            }
                            catch (Exception WPF_error)
                            {
                                // On a WPF failure the staging texture is unmapped and the stream
                                // disposed before returning, so the mapping does not outlive the
                                // call.
                                this.m_context.UnmapSubresource(this.m_stagingTexture, 0);
                                data.Dispose();

                                this.RaiseEngineMessage(MessageSeverity.Warning, EngineMessageType.ResourceHandlingError,
                                     "QA WritePixels Result Update Error",
                                     string.Format("WritePixels with WPF ended up with an exception. Updating the result to WPF failed due to this. Error {0})", WPF_error.ToString()).ToString(),
                                     this, this, DateTime.Now);

                                return startTime + frameTime + backTime + this.m_stopwatch.ElapsedTicks / (10.0 * 1000.0);
                            }

                            // The image source is reassigned only when the image or bitmap was
                            // replaced; otherwise writing into the existing bitmap is enough.
                            if (size_changed)
                            {
                                this.m_image.Source = this.m_writeableBitmap;
                            }
                        }

                        // An existing canvas is reused and cleared only when it does not already
                        // contain the image; any other host content is replaced by a new canvas
                        // holding it.
                        if (this.m_hostControl.Content is System.Windows.Controls.Canvas)
                        {
                            // set the canvas and add the image to the canvas
                            System.Windows.Controls.Canvas canvas = this.m_hostControl.Content as System.Windows.Controls.Canvas;

                            if (!canvas.Children.Contains(this.m_image))
                            {
                                canvas.Children.Clear();
                                canvas.Children.Add(this.m_image);
                                canvas.SnapsToDevicePixels = true;
                            }
                        }
                        else
                        {
                            // create canvas add the image there and set that into the UI.
                            System.Windows.Controls.Canvas canvas = new System.Windows.Controls.Canvas();
                            canvas.Children.Add(this.m_image);
                            canvas.SnapsToDevicePixels = true;
                            this.m_hostControl.Content = canvas;
                        }

                        this.m_image.Stretch = System.Windows.Media.Stretch.None;

                        // Release/Unmap pointers.
                        this.m_context.UnmapSubresource(this.m_stagingTexture, 0);

                        data.Dispose();
                        // The CPU path marks the shared surface inactive and clears the request,
                        // so the next call turns XAML off unless it is requested again.
                        this.m_bSharedSurfaceActive = false;
                        this.m_bXamlRequested = false;
                    }
                }
            }

            // Returns the sum of all measured phases, including the time since the last restart.
            return startTime + frameTime + backTime + this.m_stopwatch.ElapsedTicks / (10.0 * 1000.0);
		}

		private bool GetSyncQuery(out SharpDX.Direct3D11.Query query)
		{
			// Starts as true so an existing query, or one built without a shared device, reports
			// success.
			bool queryCreated = true;

			if(this.m_syncQuery == null)
			{
				// For a WPF control with shared surface support the shared device is created
				// first; if that fails no query is built and false is returned with a null query.
				if(this.m_bSharedSurfaceSupported && this.m_bIsWPFControl)
				{
					queryCreated = this.CreateSharedDevice();
				}

				if(queryCreated)
				{
					// WPF syncronization method.
					var queryDesc = new SharpDX.Direct3D11.QueryDescription();

					queryDesc.Flags = SharpDX.Direct3D11.QueryFlags.None;
					// An Event query has no result until the GPU reaches the point where it was
					// ended, which makes it usable as a completion marker.
					queryDesc.Type = SharpDX.Direct3D11.QueryType.Event;

					this.m_syncQuery = new SharpDX.Direct3D11.Query(this.m_device, queryDesc);
				}
			}

			query = this.m_syncQuery;

			return queryCreated;
		}

		private SharpDX.Direct3D11.Texture2D CreateReadbackCopy(SharpDX.Direct3D11.Texture2D resolvedFrame)
		{
			// Copies the whole frame to a CPU readable buffer without multisampling.

			// Create stage texture.
			var desc = resolvedFrame.Description;

			// The staging copy starts from the source description, keeping its size, format, mip
			// levels and array size, but takes a single sample and becomes CPU readable.
			var stage = desc;

			stage.SampleDescription.Count = 1;
			stage.SampleDescription.Quality = 0;

			stage.BindFlags = SharpDX.Direct3D11.BindFlags.None;
			stage.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None;
			stage.CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.Read;
			stage.Usage = SharpDX.Direct3D11.ResourceUsage.Staging;

			var output = new SharpDX.Direct3D11.Texture2D(this.m_device, stage);

			// MSAA.
			if(1 < desc.SampleDescription.Count)
			{
				// Create auxiliary buffer for multisampling result.
				SharpDX.Direct3D11.Texture2D sampleResolved = null;

				// A multisampled frame is resolved into a temporary non-shareable texture, copied
				// into the staging texture and then disposed; the caller owns the returned
				// texture.
				this.ResolveMultisample(resolvedFrame, ref sampleResolved, false);

				RenderHelper.FlushResource(sampleResolved, this.m_context);
				this.m_context.CopyResource(sampleResolved, output);

				sampleResolved.Dispose();
			}
			else
			{
				RenderHelper.FlushResource(resolvedFrame, this.m_context);
				this.m_context.CopyResource(resolvedFrame, output);
			}

			return output;
		}

		private bool ResolveMultisample(SharpDX.Direct3D11.Texture2D render, ref SharpDX.Direct3D11.Texture2D output, bool shareable = false)
		{
			// A null source releases any existing output and returns true.
			if(render == null)
			{
				// Release pointer.
				SafeDispose(ref output);

				return true;
			}

			bool result = false;

			// Get target sample count texture description.
			var descRender = render.Description;

			// Generate sample corrected texture if needed.
			if((output != null) && !output.IsDisposed)
			{
				// Output of a different size is released so that a matching texture is created
				// below.
				if((output.Description.Width != descRender.Width) || (output.Description.Height != descRender.Height))
				{
					SafeDispose(ref output);
				}
			}

            // Create 2D texture.
            if((output == null) || output.IsDisposed)
			{
				var descCorrect = descRender;

				descCorrect.CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.None;
				if(shareable)
				{
					// Shareable output is bound as shader resource and render target; otherwise it
					// keeps the source texture's bind flags.
					descCorrect.BindFlags = SharpDX.Direct3D11.BindFlags.ShaderResource | SharpDX.Direct3D11.BindFlags.RenderTarget;
				}
				descCorrect.MipLevels = 1;
				descCorrect.SampleDescription.Count = 1;
				descCorrect.SampleDescription.Quality = 0;
				descCorrect.Usage = SharpDX.Direct3D11.ResourceUsage.Default;

				// The Shared flag is added only for shareable output on a WPF control with shared
				// surface support, which is what allows RenderXamlFrame to take a DXGI shared
				// handle from it.
				if(this.m_bSharedSurfaceSupported && this.m_bIsWPFControl && shareable)
				{
					descCorrect.OptionFlags |= SharpDX.Direct3D11.ResourceOptionFlags.Shared;
				}
				output = new SharpDX.Direct3D11.Texture2D(this.m_device, descCorrect);
				result = true;
			}

            RenderHelper.FlushResource(render, this.m_context);

            // Resolve multisampling.
            this.m_context.ResolveSubresource(render, 0, output, 0, descRender.Format);

			return result;
		}
		#endregion

		#region Depth Only Antialiasing

		/// <summary>
		/// Resolves MSAA sampling of the texture and replaces it with the result.
		/// </summary>
		/// <param name="resolvedMultisampleFrame"></param>
		internal void ResolveMultisample(ref SharpDX.Direct3D11.Texture2D resolvedMultisampleFrame)
		{
			// Null or single-sample textures are left unchanged.
			if((resolvedMultisampleFrame == null) || (resolvedMultisampleFrame.Description.SampleDescription.Count < 2))
			{
				return;
			}

			SharpDX.Direct3D11.Texture2D sampleResolved = null;
			// The resolved copy replaces the caller's reference, and the multisampled texture
			// passed in is disposed.
			this.ResolveMultisample(resolvedMultisampleFrame, ref sampleResolved, false);

			// Release multisampled buffer.
			resolvedMultisampleFrame.Dispose();

			// Store result.
            resolvedMultisampleFrame = sampleResolved;
            sampleResolved = null;
		}

        #endregion
    }
}
