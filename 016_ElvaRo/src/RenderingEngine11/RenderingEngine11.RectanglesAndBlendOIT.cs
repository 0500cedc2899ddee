/*
 * Draws batches of rectangles with Direct3D 11 and switches the engine into and out of a
 * three-target transparency pass. RenderRectangles maps each series from data to screen units and
 * writes two triangles per rectangle into a dynamic vertex buffer. It then applies the series'
 * clip rectangle and optional stencil mask and draws. PrepareRenderWithBlendOIT with OIT enabled
 * saves the current blend description, (re)creates three offscreen targets sized to the given
 * rectangle, programs a separate blend per target and binds them. RestoreFromBlendOITRendering
 * brings back that saved description and the main targets, so the two calls are meant to run as a
 * pair. Order3DTriangles re-sorts one vertex container against the camera position and flags the
 * data for re-upload.
 */
using SharpDX;
using SharpDX.Direct3D11;
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using SharpDX.Direct3D;
using System.Drawing;
using Device11 = SharpDX.Direct3D11.Device;
using DeviceContext11 = SharpDX.Direct3D11.DeviceContext;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine11;
using RawVector2 = SharpDX.Vector2;
using RawBool = SharpDX.Mathematics.Interop.RawBool;
using BlendOption = SharpDX.Direct3D11.BlendOption;
using BlendOperation = SharpDX.Direct3D11.BlendOperation;


namespace ElvaRo.RenderingEngine11
{
	internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
	{
		[NonSerialized]
		internal DeviceContext11 m_context;

		[NonSerialized]
		internal RenderTargetView m_renderView;

		[NonSerialized]
		internal SharpDX.Direct3D11.SamplerState m_sampler;

		[NonSerialized]
		internal ConstantBufferPer3DObject_buffer m_bufferPerObject3D;

		[NonSerialized]
		internal Device11 m_device;

		/// <summary>
		/// Together with m_bIsWPFControl, this selects whether CreateTexture asks for shared
		/// textures.
		/// </summary>
		internal bool m_bHardwareDevice;

		/// <summary>
		/// Working blend description that the OIT methods edit in place; m_bBlendStateChanged is
		/// raised after each edit.
		/// </summary>
		[NonSerialized]
		private BlendStateDescription m_blendStateDescription;

		[NonSerialized]
		internal SharpDX.Direct3D11.PixelShader m_pixelShaderPassThrough2D;

		[NonSerialized]
		private DepthStencilView m_stencilView;

		private BufferHandler m_Buffers;

		/// <summary>
		/// Cache of the bound pixel shader, compared before each Set call so unchanged shaders are
		/// not rebound.
		/// </summary>
		[NonSerialized]
		internal PixelShader m_lastPixelShader;

		/// <summary>
		/// Cache of the sampler bound in pixel shader slot 0; PrepareRenderWithBlendOIT sets it and
		/// RestoreFromBlendOITRendering resets it to null.
		/// </summary>
		[NonSerialized]
		private SharpDX.Direct3D11.SamplerState m_lastSamplerState;

		// OIT 3D rendering resource
		[NonSerialized]
		private Texture2D m_t2AccumTexture;
		/// <summary>
		/// Single-channel R8_UNorm target, cleared to 1 and only ever scaled down by its blend.
		/// </summary>
		[NonSerialized]
		private Texture2D m_t2RevealageTexture;
		/// <summary>
		/// R16_Float target whose blend keeps the largest value written per pixel.
		/// </summary>
		[NonSerialized]
		private Texture2D m_t2DepthTexture;
		[NonSerialized]
		private RenderTargetView m_rtvAccum;
		[NonSerialized]
		private RenderTargetView m_rtvRevealage;
		[NonSerialized]
		private RenderTargetView m_rtvDepth;
		[NonSerialized]
		private ShaderResourceView m_viewForAccumTexture;
		[NonSerialized]
		private ShaderResourceView m_viewForRevealageTexture;
		[NonSerialized]
		private ShaderResourceView m_viewForDepthTexture;
		/// <summary>
		/// Snapshot taken only when OIT is enabled; a restore without such a prepare copies back
		/// whatever snapshot was stored last.
		/// </summary>
		[NonSerialized]
		private BlendStateDescription m_blendStateDescBeforeOIT;
		/// <summary>
		/// Stores the rectangle passed to PrepareRenderWithBlendOIT on every call, including when
		/// OIT is disabled.
		/// </summary>
		RectangleRD m_rectOIT;

		/// <summary>
		/// All lists are indexed by series. factorCoeff[ri] holds the x map in [0..2], the y map in
		/// [3..5], then the first index, the count and the thickness. Screen x = (x - f11) * f12 +
		/// f13, so x = 10 with 0, 2, 5 gives 25.
		/// </summary>
		public override void RenderRectangles(List<double[,]> rectangles, List<ColorRD> colors, List<double[]> factorCoeff, List<RectType[]> rectTypes, List<RectangleRD> clipRects, List<DrawData> clipAreas, ColorRD stencilClearColor, DrawData ddFill, ref DrawData drawData, int seriesIndex)
		{
			// With no series, the method returns before drawData is inspected or replaced.
			if (rectangles == null || rectangles.Count < 1)
			{
				return;
			}
			// An existing DrawDataSimple is reused; any other DrawData is disposed and replaced,
			// and the caller sees the new object through the ref.
			DrawDataSimple dd = drawData as DrawDataSimple;
			if (dd == null)
			{
				if (drawData != null)
					drawData.Dispose();
				dd = new DrawDataSimple(this);
				drawData = dd;
			}

			int from = 0, to = rectangles.Count - 1;
			// A non-negative seriesIndex restricts drawing to that single series, and a negative
			// one draws every series.
			if (0 <= seriesIndex)
			{
				from = to = seriesIndex;
			}
			for (int ri = from; ri <= to; ri++)
			{

				double[,] rects = rectangles[ri];

				int total = rects.GetLength(0);

				ColorRD color = colors[ri];

				double factor11 = factorCoeff[ri][0];
				double factor12 = factorCoeff[ri][1];
				double factor13 = factorCoeff[ri][2];
				double factor21 = factorCoeff[ri][3];
				double factor22 = factorCoeff[ri][4];
				double factor23 = factorCoeff[ri][5];
				float halfWidth = (float)factorCoeff[ri][8];


				// Each vertex is 12 bytes: x and y as floats followed by a 32-bit colour. Six
				// non-indexed vertices make one rectangle.
				int stride = 3 * 4;
				int verticesPerRect = 6;
				int required = total * verticesPerRect;

				// Resize if necessary.
				if (dd.VertexBuffer == null || dd.VertexBuffer.AvailableSize < required * stride)
				{
					if (dd.VertexBuffer != null)
					{
						dd.VertexBuffer.Dispose();
					}
					BufferSettings settings = new BufferSettings
					{
						Binding = BindFlags.VertexBuffer,
						CpuAccess = CpuAccessFlags.Write,
						ResourceOptions = ResourceOptionFlags.None,
						ResourceUsage = ResourceUsage.Dynamic
					};
					dd.VertexBuffer = m_Buffers.GetFreeBuffer(settings, required * stride, stride, false);
					dd.m_bRefreshRequired = true;
				}

				DataBox box;
				// The shared context is locked around map and unmap. WriteDiscard returns fresh
				// memory, so every vertex drawn below must be written on this call.
				lock (m_context)
				{
					box = m_context.MapSubresource(dd.VertexBuffer.Buffer, 0,
						MapMode.WriteDiscard, MapFlags.None);
				}


				// The rectangles to draw form a window that wraps once around the end of the
				// array. With total 10, first 8 and count 4, the indices are 8, 9, 0, 1. An index
				// of 2 * total or more would not be wrapped back.
				int firstToUse = (int)factorCoeff[ri][6];
				int realToUse = (int)factorCoeff[ri][7];
				unsafe
				{
					float* pointerf = (float*)box.DataPointer.ToPointer();
					{
						int* pointeri = (int*)pointerf;
						for (int i = 0; i < realToUse; i++)
						{
							int index = i + firstToUse;
							if (index >= total)
							{
								index -= total;
							}
							double x1 = rects[index, 0];
							double y1 = rects[index, 1];
							double x2 = rects[index, 2];
							double y2 = rects[index, 3];
							RectType rectType = rectTypes[ri][index];

							float yL = 0;
							float yH = 0;
							float xL = 0;
							float xH = 0;

							// Low and High fix one edge from y1 or y2 and make the bar halfWidth
							// tall. The sign of factor22 tells whether screen y runs with or
							// against data y, which flips the edge used. LowHigh spans y1 to y2.
							switch (rectType)
							{
								case RectType.Low:
									xL = (float)((x1 - factor11) * factor12 + factor13);
									xH = (float)((x2 - factor11) * factor12 + factor13);

									if (0 < factor22)
									{
										yL = (float)(factor23 + (y1 - factor21) * factor22);
										yH = yL + halfWidth;
									}
									else
									{
										yH = (float)(factor23 + (y2 - factor21) * factor22);
										yL = yH - halfWidth;
									}

									break;
								case RectType.High:
									xL = (float)((x1 - factor11) * factor12 + factor13);
									xH = (float)((x2 - factor11) * factor12 + factor13);

									if (0 < factor22)
									{
										yH = (float)(factor23 + (y2 - factor21) * factor22);
										yL = yH - halfWidth;
									}
									else
									{
										yL = (float)(factor23 + (y1 - factor21) * factor22);
										yH = yL + halfWidth;
									}

									break;
								case RectType.LowHigh:
								default:
									yL = (float)(factor23 + (y1 - factor21) * factor22);
									yH = (float)(factor23 + (y2 - factor21) * factor22);

									xL = (float)((x1 - factor11) * factor12 + factor13);

									// A zero-width rectangle becomes a bar of width halfWidth
									// centred on x. For example, x mapped to 50 with halfWidth 4
									// gives 48 to 52.
									if (x1 == x2)
									{
										xL -= halfWidth / 2;
										xH = xL + halfWidth;
									}
									else
									{
										xL = (float)((x1 - factor11) * factor12 + factor13);
										xH = (float)((x2 - factor11) * factor12 + factor13);
									}

									break;
							}
							//first triangle
							*pointerf++ = xL;
							*pointerf++ = yH;
							// The float pointer is reinterpreted so the colour int lands right
							// after x and y. It is then cast back, so the next vertex starts 12
							// bytes on. The two triangles share the diagonal from (xL,yL) to
							// (xH,yH) and together cover the rectangle.
							pointeri = (int*)pointerf;
							*pointeri++ = color.Color;
							pointerf = (float*)pointeri;

							*pointerf++ = xL;
							*pointerf++ = yL;
							pointeri = (int*)pointerf;
							*pointeri++ = color.Color;
							pointerf = (float*)pointeri;

							*pointerf++ = xH;
							*pointerf++ = yH;
							pointeri = (int*)pointerf;
							*pointeri++ = color.Color;
							pointerf = (float*)pointeri;

							//second triangle
							*pointerf++ = xH;
							*pointerf++ = yH;
							pointeri = (int*)pointerf;
							*pointeri++ = color.Color;
							pointerf = (float*)pointeri;

							*pointerf++ = xL;
							*pointerf++ = yL;
							pointeri = (int*)pointerf;
							*pointeri++ = color.Color;
							pointerf = (float*)pointeri;

							*pointerf++ = xH;
							*pointerf++ = yL;
							pointeri = (int*)pointerf;
							*pointeri++ = color.Color;
							pointerf = (float*)pointeri;
						}
						// The buffer has to be unmapped before it can be bound and drawn.
						lock (m_context)
						{
							m_context.UnmapSubresource(dd.VertexBuffer.Buffer, 0);
						}

						{
							// The clip rectangle may flag a rasterizer change, which is applied
							// before the draw.
							SetClipRect(clipRects[ri]);
							if (m_bRasterizerStateChanged)
							{
								UpdateRasterizeState();
							}
						}
							
						//stencil
						bool useStencil = false;
						// The stencil is cleared, filled from ddFill, and then the clip area's
						// shape is removed from it. The clip area object is disposed afterwards,
						// so the caller's list entry must not be used again.
						if (clipAreas[ri] != null)
						{
							useStencil = true;
							DrawData11 dd11 = clipAreas[ri] as DrawData11;

							ClearStencil(stencilClearColor, 0);

							DrawDataAsStencil(ddFill);
							ClearDataFromStencil(dd11);
							dd11.Dispose();

							// The stencil steps can change the pixel shader, so the pass-through
							// shader is rebound through the cache.
							if (m_lastPixelShader != m_pixelShaderPassThrough2D)
							{
								m_lastPixelShader = m_pixelShaderPassThrough2D;
								m_context.PixelShader.Set(m_lastPixelShader);
							}
						}

						m_context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(dd.VertexBuffer.Buffer, stride, 0));
						// Vertices were written from offset 0, so drawing starts at vertex 0 and
						// covers only the realToUse rectangles written.
						m_context.Draw(realToUse * verticesPerRect, 0);

						// The stencil is turned off after each series, so a following series
						// without a clip area is drawn unmasked.
						if (useStencil)
						{
							DisableStencil();
						}
					}
				}
			}
		}

		/// <summary>
		/// Non-DrawData11 input is ignored. Only the first non-null container, checked in the order
		/// V3CI, V3NCI, V3NV, V3V, TV3, is sorted. The index array is passed by ref and may be
		/// reordered as well.
		/// </summary>
		public override void Order3DTriangles(DrawData dd, SharpDX.Vector3 cameraLocation)
		{
			DrawData11 dd11 = dd as DrawData11;
			if (dd11 == null)
			{
				return;
			}
			if(dd11.V3CI != null)
			{
				Order3DTrianglesInContainer_orig(ref dd11.V3CI, ref dd11.Index, cameraLocation);
			}
			else if(dd11.V3NCI != null)
			{
				Order3DTrianglesInContainer_orig(ref dd11.V3NCI, ref dd11.Index, cameraLocation);
			}
			else if (dd11.V3NV != null)
			{
				Order3DTrianglesInContainer_orig(ref dd11.V3NV, ref dd11.Index, cameraLocation);
			}
			else if (dd11.V3V != null)
			{
				Order3DTrianglesInContainer_orig(ref dd11.V3V, ref dd11.Index, cameraLocation);
			}
			else if (dd11.TV3 != null)
			{
				Order3DTrianglesInContainer_orig(ref dd11.TV3, ref dd11.Index, cameraLocation);
			}

			// With no index array the vertices themselves were reordered, so the vertex data is
			// marked dirty; otherwise only the index data is.
			if (dd11.Index == null)
			{
				dd11.MarkVertexDataDirty();
			}
			else
			{
				dd11.IndexDataDirty = true;
			}
		}

		/// <summary>
		/// Creates a single-mip, non-multisampled texture that can be both a render target and a
		/// shader input, which the OIT pass needs for all three of its targets.
		/// </summary>
		private Texture2D CreateTexture(int width, int height, SharpDX.DXGI.Format format)
		{
			return new Texture2D(m_device, new Texture2DDescription()
			{
				ArraySize = 1,
				BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource,
				CpuAccessFlags = CpuAccessFlags.None,
				Format = format,
				MipLevels = 1,
				// According to SDXK docs, need to use share option if we need to share D3D11 resource to D2D1.
				// However create texture DESC and then openshared manager do not work
				// Reference: https://docs.microsoft.com/zh-tw/windows/win32/api/dxgi/nf-dxgi-idxgiresource-getsharedhandle
				// Create texture with DESC & shared resource option then get share handle & OpenSharedResource works
				OptionFlags = (m_bHardwareDevice && m_bIsWPFControl) ? ResourceOptionFlags.Shared : ResourceOptionFlags.None,
				SampleDescription = new SharpDX.DXGI.SampleDescription(1, 0),
				Usage = ResourceUsage.Default,
				Width = width,
				Height = height
			});
		}

		/// <summary>
		/// OITFactor is written to the per-object constant buffer first. When OIT is disabled, only
		/// the main targets are rebound: the blend description is not touched and no snapshot is
		/// taken.
		/// </summary>
		public override void PrepareRenderWithBlendOIT(RectangleRD rect, bool enableOIT)
		{
			m_bufferPerObject3D.OITFactor = enableOIT ? 1 : 0;
			m_rectOIT = rect;
			if (!enableOIT)
			{
				m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);
				return;
			}
			m_blendStateDescBeforeOIT = m_blendStateDescription;
			// Resize textures
			if (m_t2AccumTexture == null || m_t2AccumTexture.Description.Width != rect.Width || m_t2AccumTexture.Description.Height != rect.Height)
			{
				if (m_t2AccumTexture != null)
                {
					m_t2AccumTexture.Dispose();
				}
				m_t2AccumTexture = CreateTexture((int)rect.Width, (int)rect.Height, SharpDX.DXGI.Format.R16G16B16A16_Float);
				if (m_rtvAccum != null)
                {
					m_rtvAccum.Dispose();
                }

				m_rtvAccum = new RenderTargetView(m_device, m_t2AccumTexture);
				if (m_viewForAccumTexture != null)
                {
					m_viewForAccumTexture.Dispose();
                }
				// One description is reused for all three shader resource views, with the format
				// changed before each new view is created.
				var viewDesc = new ShaderResourceViewDescription
				{
					Buffer = new ShaderResourceViewDescription.BufferResource
					{
						ElementCount = 1,
						ElementOffset = 0,
						ElementWidth = 16
					},
					Dimension = ShaderResourceViewDimension.Texture2D,
					Format = m_t2AccumTexture.Description.Format,
					Texture2D = new ShaderResourceViewDescription.Texture2DResource
					{
						MipLevels = 1,
						MostDetailedMip = 0,
					}
				};
				m_viewForAccumTexture = new ShaderResourceView(m_device, m_t2AccumTexture, viewDesc);

				if (m_t2RevealageTexture != null)
                {
					m_t2RevealageTexture.Dispose();
                }
				m_t2RevealageTexture = CreateTexture((int)rect.Width, (int)rect.Height, SharpDX.DXGI.Format.R8_UNorm);
				if (m_rtvRevealage != null)
                {
					m_rtvRevealage.Dispose();
                }
				m_rtvRevealage = new RenderTargetView(m_device, m_t2RevealageTexture);
				if (m_viewForRevealageTexture != null)
                {
					m_viewForRevealageTexture.Dispose();
                }
				viewDesc.Buffer.ElementWidth = 4;
				viewDesc.Format = m_t2RevealageTexture.Description.Format;
				viewDesc.Texture2D.MipLevels = 1;
				viewDesc.Texture2D.MostDetailedMip = 0;
				m_viewForRevealageTexture = new ShaderResourceView(m_device, m_t2RevealageTexture, viewDesc);

				if (m_t2DepthTexture != null)
                {
					m_t2DepthTexture.Dispose();
                }
				m_t2DepthTexture = CreateTexture((int)rect.Width, (int)rect.Height, SharpDX.DXGI.Format.R16_Float);
				if (m_rtvDepth != null)
                {
					m_rtvDepth.Dispose();
                }

				m_rtvDepth = new RenderTargetView(m_device, m_t2DepthTexture);
				if (m_viewForDepthTexture != null)
                {
					m_viewForDepthTexture.Dispose();
                }
				viewDesc.Buffer.ElementWidth = 4;
				viewDesc.Format = m_t2DepthTexture.Description.Format;
				viewDesc.Texture2D.MipLevels = 1;
				viewDesc.Texture2D.MostDetailedMip = 0;
				m_viewForDepthTexture = new ShaderResourceView(m_device, m_t2DepthTexture, viewDesc);
			}
			// Clear values follow each blend rule: sums start at 0, the revealage product starts
			// at 1, and the maximum starts at 0. Clearing happens only while m_bOITInit is true,
			// and later calls blend onto the existing contents.
			if (m_bOITInit)
			{
				m_context.ClearRenderTargetView(m_rtvAccum, new SharpDX.Mathematics.Interop.RawColor4(0, 0, 0, 0));
				m_context.ClearRenderTargetView(m_rtvRevealage, new SharpDX.Mathematics.Interop.RawColor4(1, 1, 1, 1));
				m_context.ClearRenderTargetView(m_rtvDepth, new SharpDX.Mathematics.Interop.RawColor4(0, 0, 0, 0));
				m_bOITInit = false;
			}

			// enable depth test & disable depth write except 1 false
			SetRenderState(RenderState.ZWriteEnable, false);
			// Depth testing stays on while depth writes are off, so transparent fragments are
			// tested but never block one another.
			SetRenderState(RenderState.ZEnable, true);
			// Set AddressU as Wrap
			this.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, TextureAddress.Wrap);
			this.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, TextureAddress.Wrap);
			// Turn on independ alpha blending
			m_blendStateDescription = CheckBlendState(m_blendStateDescription);
			// Independent blending lets each of the three targets below use its own blend rule.
			m_blendStateDescription.IndependentBlendEnable = new RawBool(true);
			// RenderTarget[0] as accumulate rt.
			{
				// Target 0 adds source to destination for both colour and alpha, giving a plain
				// running sum.
				m_blendStateDescription.RenderTarget[0].IsBlendEnabled = new RawBool(true);
				m_blendStateDescription.RenderTarget[0].AlphaBlendOperation = BlendOperation.Add;
				m_blendStateDescription.RenderTarget[0].BlendOperation = BlendOperation.Add;
				m_blendStateDescription.RenderTarget[0].SourceAlphaBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[0].SourceBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[0].DestinationAlphaBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[0].DestinationBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[0].RenderTargetWriteMask = ColorWriteMaskFlags.All;
			}

			// RenderTarget[1] as revealage rt.
			{
				// Target 1 drops the source term and scales the destination by (1 - source). For
				// example, starting from 1, two fragments of 0.5 leave 0.5 and then 0.25.
				m_blendStateDescription.RenderTarget[1].IsBlendEnabled = new RawBool(true);
				m_blendStateDescription.RenderTarget[1].AlphaBlendOperation = BlendOperation.Add;
				m_blendStateDescription.RenderTarget[1].BlendOperation = BlendOperation.Add;
				m_blendStateDescription.RenderTarget[1].SourceAlphaBlend = BlendOption.Zero;
				m_blendStateDescription.RenderTarget[1].SourceBlend = BlendOption.Zero;
				m_blendStateDescription.RenderTarget[1].DestinationAlphaBlend = BlendOption.InverseSourceAlpha;
				m_blendStateDescription.RenderTarget[1].DestinationBlend = BlendOption.InverseSourceColor;
				m_blendStateDescription.RenderTarget[1].RenderTargetWriteMask = ColorWriteMaskFlags.All;
			}
			// RenderTarget[2] as depth rt.
			{
				// Target 2 keeps the maximum of the source and destination values.
				m_blendStateDescription.RenderTarget[2].IsBlendEnabled = new RawBool(true);
				m_blendStateDescription.RenderTarget[2].AlphaBlendOperation = BlendOperation.Maximum;
				m_blendStateDescription.RenderTarget[2].BlendOperation = BlendOperation.Maximum;
				m_blendStateDescription.RenderTarget[2].SourceAlphaBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[2].SourceBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[2].DestinationAlphaBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[2].DestinationBlend = BlendOption.One;
				m_blendStateDescription.RenderTarget[2].RenderTargetWriteMask = ColorWriteMaskFlags.All;
			}

			m_bBlendStateChanged = true;

			// Set RenderTarget view & Unbind shader resource
			m_context.PixelShader.SetShaderResource(4, null);
			m_context.PixelShader.SetShaderResource(5, null);
			m_context.PixelShader.SetShaderResource(6, null);
			// A missing or disposed sampler is recreated before it is bound to slot 0 through the
			// cache.
			if (m_sampler == null || m_sampler.IsDisposed)
			{
				CreateSampler(false);
			}
			if (m_lastSamplerState != m_sampler)
			{
				m_context.PixelShader.SetSampler(0, m_sampler);
				m_lastSamplerState = m_sampler;
			}
			// Targets are bound in the order that matches RenderTarget[0..2] above, with no
			// depth-stencil view.
			m_context.OutputMerger.SetRenderTargets(null, new[] { m_rtvAccum, m_rtvRevealage, m_rtvDepth });
		}

		public override void RestoreFromBlendOITRendering()
		{
			// This undoes PrepareRenderWithBlendOIT. Blending on targets 1 and 2 is turned off,
			// and with independent blending off, target 0's settings apply to the whole output.
			m_bufferPerObject3D.OITFactor = 0;
			// Restore matched render target view
			m_blendStateDescription = m_blendStateDescBeforeOIT;
			m_blendStateDescription.RenderTarget[1].IsBlendEnabled = new RawBool(false);
			m_blendStateDescription.RenderTarget[2].IsBlendEnabled = new RawBool(false);
			m_bBlendStateChanged = true;

			m_blendStateDescription.IndependentBlendEnable = new RawBool(false);
			m_blendStateDescription.RenderTarget[0].IsBlendEnabled = new RawBool(true);
			// Source One with destination InverseSourceAlpha is premultiplied-alpha "over"
			// compositing, applied to both colour and alpha.
			this.SetRenderState(RenderState.BlendOperation, BlendOperation.Add);
			this.SetRenderState(RenderState.BlendOperationAlpha, BlendOperation.Add);
			this.SetRenderState(RenderState.SourceBlendAlpha, BlendOption.One);
			this.SetRenderState(RenderState.SourceBlend, BlendOption.One);
			this.SetRenderState(RenderState.DestinationBlendAlpha, BlendOption.InverseSourceAlpha);
			this.SetRenderState(RenderState.DestinationBlend, BlendOption.InverseSourceAlpha);

			// Restore Depth test & write
			SetRenderState(RenderState.ZEnable, true);
			// Depth writes are switched back on, which the OIT pass had turned off.
			SetRenderState(RenderState.ZWriteEnable, true);

			// The sampler bound for the OIT pass is unbound and the cache cleared, so a later
			// prepare binds it again.
			if (m_lastSamplerState != null)
			{
				m_context.PixelShader.SetSampler(0, null);
				m_lastSamplerState = null;
			}
			// The main render view is bound again with the depth-stencil view, as in the non-OIT path.
			m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);
		}
	}
}
