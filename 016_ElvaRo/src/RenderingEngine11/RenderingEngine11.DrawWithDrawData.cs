/*
 * Binds the Direct3D 11 pipeline for one draw call and then issues it. It converts and checks the
 * draw data, picks a texture, and selects a geometry shader from the primitive topology and line
 * settings. It then selects vertex and pixel shaders from whether a texture is present and which
 * vertex array is filled, and fills the per-object constant buffers. Finally it passes the data to
 * PrepareVertexAndIndexBuffersAndRenderDrawData and DrawDrawData. The m_last* fields cache what is
 * bound so the context is called only on change, so each Set must update its cache field in the
 * same step. A finally block unbinds texture state and clears the pending texture however the call
 * ends.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using SharpDX;
using SharpDX.Direct3D11;
using Color = SharpDX.Color;
using Device = SharpDX.Direct3D11.Device;
using Buffer = SharpDX.Direct3D11.Buffer;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine11;

namespace ElvaRo.RenderingEngine11
{
	partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
	{
		#region Draw

		/// <summary>
		/// Main method for drawing. Called for drawing each DrawData instance, 3d, 2d, 3d rectangle, and vector data.
		/// </summary>
		/// <param name="drawData">DrawData instances which includes texture and or vectors which are used for drawing</param>
		public override void DrawWithDrawData(DrawData drawData)
		{
			// A null result means the draw data cannot be drawn by this engine, and the method
			// returns before any pipeline state is changed.
			DrawData11 drawData11 = CheckDrawDataValidity(drawData);

			if(drawData11 == null)
				return;

			// A false return here also aborts before any shader, sampler or constant buffer is
			// touched.
			if(!PrepareContextForRendering(drawData11))
				return;

			TextureUV textureToRender = null;
			bool bTextureInUse = false;

			// A non-negative TextureID takes precedence over a texture left pending in
			// m_textureToRender. If the container item is not a TextureUV, the "as" cast yields
			// null but bTextureInUse is still true, so the untextured path runs and the finally
			// block still clears m_textureToRender.
			if(drawData11.TextureID >= 0)
			{
				textureToRender = m_TextureUVContainer.GetItem(drawData11.TextureID) as TextureUV;
				bTextureInUse = true;
			}
			else if(m_textureToRender != null)
			{
				textureToRender = m_textureToRender;
				bTextureInUse = true;
			}

			// Set only once the texture has passed the disposal check below; the finally block
			// relies on it to decide whether sampler slot 0 and texture slots 0 and 7 need
			// unbinding.
			bool bTextureMapUsed = false;

			try
			{
				// bGSUsed tells Update3DConstantBuffers and UpdateConstantBufferPerObject whether
				// a geometry shader is active, and it decides whether the geometry shader is
				// unbound near the end. geometryShader2DUsed stops the generic 2D branch from
				// replacing a vertex shader chosen for line expansion.
				bool bGSUsed = false;
				bool geometryShader2DUsed = false; //Using it for Mitered and LineListRounded drawing

				if(m_currentEffect != null)
				{
					// The particle geometry shader is used only when the effect reports
					// ParticleSize above zero and the current basic vertex shader has one of the
					// two particle debug names. For example, ParticleSize 2.5 with "VSParticle"
					// gives true, while 0, or a missing variable, leaves it false.
					float value = 0f;
					if(m_currentEffect.GetVariableValue("ParticleSize", ref value))
					{
						bGSUsed = value > 0f && m_vertexShaderBasicSolidColorWithNormals != null &&
							( m_vertexShaderBasicSolidColorWithNormals.DebugName == "VSParticle" || m_vertexShaderBasicSolidColorWithNormals.DebugName == "VSParticleValue" );
					}
				}
				
				// Stored as 1 or 0 for the shader constant buffer; these and the point sizes below
				// must be set before any Update3DConstantBuffers call further down uploads
				// m_bufferPerObject3D.
				m_bufferPerObject3D.EnableInstanceSize  = ( drawData11.HasInstanceSizeData ? 1 : 0 ); 
				m_bufferPerObject3D.EnableInstanceColor = ( drawData11.HasInstanceColorData ? 1 : 0 ); 

				m_bufferPerObject3D.PointWidth = drawData11.PointWidth;
				m_bufferPerObject3D.PointHeight = drawData11.PointHeight;
				m_bufferPerObject3D.PointDepth = drawData11.PointDepth;

				// With V2CI data, point lists switch the particle geometry shader on or off.
				// Adjacency line lists wider than 1 are handed to SetupGSForDrawData, which may
				// set both flags through its ref parameters.
				if ( drawData11.V2CI != null )
				{
					if ( drawData11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.PointList && m_currentEffect != null)
					{
						if ( bGSUsed )
						{
							// Comparing against m_lastGS skips a redundant GeometryShader.Set; the
							// cache must change in step with every Set, or later comparisons would
							// skip a needed bind.
							if ( m_lastGS != m_geometryShaderParticle )
							{
								m_context.GeometryShader.Set( m_geometryShaderParticle );
								m_lastGS = m_geometryShaderParticle;
							}
						}
						else if ( m_lastGS != null )
						{
							m_context.GeometryShader.Set( null );
							m_lastGS = null;
						}
					}
					else if ( drawData11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.LineListWithAdjacency && drawData11.LineWidth > 1f && drawData11.V2CI != null && drawData11.V2CI.Length > 0 )
					{
						SetupGSForDrawData( drawData11, ref bGSUsed, ref geometryShader2DUsed );
					}
				}
				else if(drawData11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.PointList && m_currentEffect != null)
				{
					if(bGSUsed)
					{
						if(m_lastGS != m_geometryShaderParticle)
						{
							m_context.GeometryShader.Set(m_geometryShaderParticle);
							m_lastGS = m_geometryShaderParticle;
						}
					}
					else if(m_lastGS != null)
					{
						m_context.GeometryShader.Set(null);
						m_lastGS = null;
					}
				}
				else if(drawData11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.LineListWithAdjacency && drawData11.LineWidth > 1f && drawData11.V2V != null && drawData11.V2V.Length > 0)
				{
					// Mitered joints use the value geometry shader together with the 2D value
					// pass-through vertex shader.
					if(drawData11.LineJointMitering == LineJointMitering.Mitered)
					{
						bGSUsed = true;
						geometryShader2DUsed = true;

						if(m_lastGS != m_geometryShaderValue)
						{
							m_context.GeometryShader.Set(m_geometryShaderValue);
							m_lastGS = m_geometryShaderValue;
						}

						if(m_lastVertexShader != m_vertexShaderPassThrough2DValue)
						{
							m_context.VertexShader.Set(m_vertexShaderPassThrough2DValue);
							m_lastVertexShader = m_vertexShaderPassThrough2DValue;
						}
					}
					else if(drawData11.LineJointMitering == LineJointMitering.Rounded)
					{
						// Rounded joints keep their roundness data in geometry shader constant
						// buffer slot 12. The buffer is rebuilt only when the width differs from
						// m_fLastRoundedLineLineWidth; otherwise the existing buffer is rebound.
						bGSUsed = true;
						geometryShader2DUsed = true;

						// Update also the needed roundness factor
						if(drawData11.LineWidth > 0f)
						{
							// If the line width has changed, update the constant buffer content
							if(m_fLastRoundedLineLineWidth != drawData11.LineWidth)
								UpdateConstantBufferRoundedLine(drawData11.LineWidth, false);
							else
								m_context.GeometryShader.SetConstantBuffer(12, m_constantBufferRoundedLine);
						}

						// m_bForceLineBeginJoint selects m_geometryShaderLineListBeginRounded in
						// place of m_geometryShaderLineListRounded. Each is bound only when it
						// differs from the cached shader.
						if(m_bForceLineBeginJoint)
						{
							if(m_lastGS != m_geometryShaderLineListBeginRounded)
							{
								m_context.GeometryShader.Set(m_geometryShaderLineListBeginRounded);
								m_lastGS = m_geometryShaderLineListBeginRounded;
							}
						}
						else if(m_lastGS != m_geometryShaderLineListRounded)
						{
							m_context.GeometryShader.Set(m_geometryShaderLineListRounded);
							m_lastGS = m_geometryShaderLineListRounded;
						}

						if(m_lastVertexShader != m_vertexShaderPassThrough2DValue)
						{
							m_context.VertexShader.Set(m_vertexShaderPassThrough2DValue);
							m_lastVertexShader = m_vertexShaderPassThrough2DValue;
						}
					}
				}

				// A disposed texture is treated like no texture, so the untextured shader
				// selection below runs instead.
				if(textureToRender != null && !IsTextureDisposed(textureToRender))
				{
					// Can't use texture if it was disposed gracefully
					bTextureMapUsed = true;
					bool bNeededShaders3D = false;
					// Whether the texture has a palette decides the 2D pixel shader, the view's
					// element width, the texture slot (7 or 0) and the palette constant buffer
					// contents.
					bool bTexturePaletted = textureToRender.Palette != null;

					// TV3 vertex data takes the 3D material texture shaders and an anisotropic
					// sampler. Instanced data with PointDepth 0 instead uses the instanced
					// flat-shape input layout and vertex shader.
					if(drawData11.CurrentVectorSource == DrawData11.VectorSource.TV3)
					{
						bNeededShaders3D = true;

						if(drawData11.InstanceCount > 0 && drawData11.PointDepth == 0f)
						{
							if(m_lastInputLayout != m_inputLayoutVSPosColorInstanced3DFor2DShapes)
							{
								m_context.InputAssembler.InputLayout = m_inputLayoutVSPosColorInstanced3DFor2DShapes;
								m_lastInputLayout = m_inputLayoutVSPosColorInstanced3DFor2DShapes;
							}

							// Diffuse is reset to opaque white and uploaded now. The upload at the
							// end of this branch sends it again, together with the palette count
							// and texture alpha.
							m_bufferPerObject3D.DiffuseColor = new SharpDX.Mathematics.Interop.RawColor4( 1f, 1f, 1f, 1f );
							Update3DConstantBuffers( bGSUsed );

							if(m_lastVertexShader != m_vertexShader3DFor2DShapesInstanced)
							{
								m_context.VertexShader.Set(m_vertexShader3DFor2DShapesInstanced);
								m_lastVertexShader = m_vertexShader3DFor2DShapesInstanced;
							}
						}
						else if(m_lastVertexShader != m_vertexShaderMaterial3DTex)
						{
							m_context.VertexShader.Set(m_vertexShaderMaterial3DTex);
							m_lastVertexShader = m_vertexShaderMaterial3DTex;
						}

						if(m_lastPixelShader != m_pixelShaderMaterial3DTex)
						{
							m_context.PixelShader.Set(m_pixelShaderMaterial3DTex);
							m_lastPixelShader = m_pixelShaderMaterial3DTex;
						}

						// Zero for an unpaletted texture; a 256-entry palette gives 256.
						m_bufferPerObject3D.ContourPaletteEntryCount = ( textureToRender.Palette != null ? textureToRender.Palette.Length : 0 );
						m_bufferPerObject3D.TextureAlpha = textureToRender.m_alpha;
						m_bufferPerObject3D.DiffuseColor = new SharpDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 1f);

						Update3DConstantBuffers(bGSUsed);

						// The material buffer goes to slot 10 of both the vertex and the pixel
						// stage only when materials are enabled.
						if(m_bMaterialEnabled)
						{
							m_context.VertexShader.SetConstantBuffer(10, m_materialBuffer);
							m_context.PixelShader.SetConstantBuffer(10, m_materialBuffer);
						}
					}
					else
					{
						// 2D textures choose the instanced or the plain texture vertex shader. The
						// texture input layout is switched only at the moment the plain shader is
						// newly bound, because that step sits inside its change check.
						if(drawData11.InstanceCount > 0)
						{
							if(m_lastVertexShader != m_vertexShaderTexture2DInstanced)
							{
								m_context.VertexShader.Set(m_vertexShaderTexture2DInstanced);
								m_lastVertexShader = m_vertexShaderTexture2DInstanced;
							}
						}
						else if(m_lastVertexShader != m_vertexShaderTexture2D)
						{
							m_context.VertexShader.Set(m_vertexShaderTexture2D);
							m_lastVertexShader = m_vertexShaderTexture2D;

							if(m_lastInputLayout != m_inputLayoutVSTexture)
							{
								m_context.InputAssembler.InputLayout = m_inputLayoutVSTexture;
								m_lastInputLayout = m_inputLayoutVSTexture;
							}
						}

						if(bTexturePaletted)
						{
							if(m_lastPixelShader != m_pixelShaderTexture2DPaletted)
							{
								m_context.PixelShader.Set(m_pixelShaderTexture2DPaletted);
								m_lastPixelShader = m_pixelShaderTexture2DPaletted;
							}
						}
						else
						{
							if(m_lastPixelShader != m_pixelShaderTexture2D)
							{
								m_context.PixelShader.Set(m_pixelShaderTexture2D);
								m_lastPixelShader = m_pixelShaderTexture2D;
							}
						}
					}

					// The previous view is released before a new one is built, so
					// m_textureShaderView only ever refers to the texture of the current draw.
					DisposeItem(ref m_textureShaderView);

					// Check format support before creating a new shader resource.
					m_device.CheckFormatSupport(textureToRender.m_texture.Description.Format);

					// The view exposes only the most detailed mip level, and its format is copied
					// from the texture description below.
					ShaderResourceViewDescription srvUIntDesc = new ShaderResourceViewDescription();
					srvUIntDesc.Buffer.ElementCount = 1;
					srvUIntDesc.Buffer.ElementOffset = 0;
					srvUIntDesc.Buffer.ElementWidth = bTexturePaletted ? 1 : 4;
					srvUIntDesc.Buffer.FirstElement = 0;

					Texture2D texture = textureToRender.m_texture;
					// A multisampled texture is converted first, and the converted texture is
					// written back into textureToRender.m_texture so later draws reuse it. Both
					// branches end with a Texture2D view dimension.
					if(texture.Description.SampleDescription.Count > 1)
					{
						// Convert multisampled texture to non-MS texture
						ConvertMultiSampleToNonMS( ref texture );
						srvUIntDesc.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;
						textureToRender.m_texture = texture;
					}
					else
					{
						srvUIntDesc.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;
					}

					srvUIntDesc.Format = texture.Description.Format;
					srvUIntDesc.Texture2D.MipLevels = 1;
					srvUIntDesc.Texture2D.MostDetailedMip = 0;

					m_textureShaderView = new ShaderResourceView(m_device, texture, srvUIntDesc);

					// Pixel shaders only. 0 = first texture, 7 = palette texture
					int textureSRVTarget = bTexturePaletted ? 7 : 0;

					// The view is bound only to the pixel stage; the finally block unbinds slots 0
					// and 7 after the draw.
					m_context.PixelShader.SetShaderResource(textureSRVTarget, m_textureShaderView);

					// Update sampler state if necessary
					// NOTE: Do not need to create new sampler for every draw call!
					if(m_sampler == null || m_sampler.IsDisposed || m_sampler.Description.Filter != ( bNeededShaders3D ? Filter.Anisotropic : Filter.MinMagMipLinear ))
					{
						CreateSampler(bNeededShaders3D);
					}

					// The sampler is bound to slot 0 only on change; the finally block resets
					// m_lastSamplerState to null so the next textured draw binds it again.
					if(m_lastSamplerState != m_sampler)
					{
						m_context.PixelShader.SetSampler(0, m_sampler);
						m_lastSamplerState = m_sampler;
					}

					// Use Constant Buffer for palette
					if(textureToRender.Palette != null)
					{
						// For paletted textures the palette is uploaded and the texture size goes
						// into the per-object data. Unpaletted textures write zero width and
						// height. Both cases upload to pixel shader constant buffer slot 1.
						UpdateContourPalette( textureToRender.Palette );

						m_lastConstantBufferPerObjectData.TextureWidth = textureToRender.Width;
						m_lastConstantBufferPerObjectData.TextureHeight = textureToRender.Height;

						m_context.UpdateSubresource(ref m_lastConstantBufferPerObjectData, m_constantBufferPerObject );
						m_context.PixelShader.SetConstantBuffer(1, m_constantBufferPerObject);
					}
					else
					{
						m_lastConstantBufferPerObjectData.TextureWidth = 0;
						m_lastConstantBufferPerObjectData.TextureHeight = 0;

						m_context.UpdateSubresource(ref m_lastConstantBufferPerObjectData, m_constantBufferPerObject );
						m_context.PixelShader.SetConstantBuffer(1, m_constantBufferPerObject);
					}

					// Update constant per object it also needed because of textureAlpha param
					UpdateConstantBufferPerObject( textureToRender.m_alpha, new PointFloat( 0.0f, 0.0f ), bGSUsed, drawData11.VertexCount, 1f, m_bSpecularEnabled );
				}
				else
				{
					// No texture
					if(drawData11.V3NCI != null && drawData11.V3NCI.Length > 0)
					{
						// Vertex Normal Color Instanced 3D
						if(drawData11.InstanceCount > 0)
						{
							// Instanced V3NCI: diffuse is white and emissive is zero before the
							// upload. With materials enabled, the material pixel shader and slot
							// 10 buffer are used; otherwise the 3D pass-through pixel shader.
							m_bufferPerObject3D.DiffuseColor = new SharpDX.Mathematics.Interop.RawColor4( 1f, 1f, 1f, 1f );
							m_bufferPerObject3D.EmissiveColor = new SharpDX.Mathematics.Interop.RawColor4(0f, 0f, 0f, 0f);
							Update3DConstantBuffers( bGSUsed );

							if(m_lastVertexShader != m_vertexShader3DInstancedPosNormalInsColorPosSize)
							{
								m_context.VertexShader.Set(m_vertexShader3DInstancedPosNormalInsColorPosSize);
								m_lastVertexShader = m_vertexShader3DInstancedPosNormalInsColorPosSize;
							}

							if(m_bMaterialEnabled)
							{
								if(m_lastPixelShader != m_pixelShaderMaterial3D)
								{
									m_context.PixelShader.Set(m_pixelShaderMaterial3D);
									m_lastPixelShader = m_pixelShaderMaterial3D;
								}

								m_context.VertexShader.SetConstantBuffer(10, m_materialBuffer);
								m_context.PixelShader.SetConstantBuffer(10, m_materialBuffer);
							}
							else if(m_lastPixelShader != m_pixelShaderPassThrough3D)
							{
								m_context.PixelShader.Set(m_pixelShaderPassThrough3D);
								m_lastPixelShader = m_pixelShaderPassThrough3D;
							}
						}
						else
						{
							// Non-instanced V3NCI: materials with specular off still use the basic
							// solid-colour vertex shader and pass-through pixel shader, but the
							// material buffer is bound either way. Only specular on switches to
							// the material shaders.
							Update3DConstantBuffers( bGSUsed );

							if(m_bMaterialEnabled)
							{
								if(!m_bSpecularEnabled)
								{
									if(m_lastVertexShader != m_vertexShaderBasicSolidColorWithNormals)
									{
										m_context.VertexShader.Set(m_vertexShaderBasicSolidColorWithNormals);
										m_lastVertexShader = m_vertexShaderBasicSolidColorWithNormals;
									}

									if(m_lastPixelShader != m_pixelShaderPassThrough3D)
									{
										m_context.PixelShader.Set(m_pixelShaderPassThrough3D);
										m_lastPixelShader = m_pixelShaderPassThrough3D;
									}
								}
								else
								{
									if(m_lastVertexShader != m_vertexShaderMaterial3D)
									{
										m_context.VertexShader.Set(m_vertexShaderMaterial3D);
										m_lastVertexShader = m_vertexShaderMaterial3D;
									}

									if(m_lastPixelShader != m_pixelShaderMaterial3D)
									{
										m_context.PixelShader.Set(m_pixelShaderMaterial3D);
										m_lastPixelShader = m_pixelShaderMaterial3D;
									}
								}

								m_context.VertexShader.SetConstantBuffer(10, m_materialBuffer);
								m_context.PixelShader.SetConstantBuffer(10, m_materialBuffer);
							}
							else
							{
								if(m_lastVertexShader != m_vertexShaderBasicSolidColorWithNormals)
								{
									m_context.VertexShader.Set(m_vertexShaderBasicSolidColorWithNormals);
									m_lastVertexShader = m_vertexShaderBasicSolidColorWithNormals;
								}

								if(m_lastPixelShader != m_pixelShaderPassThrough3D)
								{
									m_context.PixelShader.Set(m_pixelShaderPassThrough3D);
									m_lastPixelShader = m_pixelShaderPassThrough3D;
								}
							}
						}
					}
					else if(drawData11.V3NV != null && drawData11.V3NV.Length > 0)
					{
						// Vertex Normal Mesh 3D
						Update3DConstantBuffers( bGSUsed );

						if(m_bMaterialEnabled)
						{
							if(m_lastVertexShader != m_vertexShaderMaterial3D)
							{
								m_context.VertexShader.Set(m_vertexShaderMaterial3D);
								m_lastVertexShader = m_vertexShaderMaterial3D;
							}

							if(m_lastPixelShader != m_pixelShaderMaterial3D)
							{
								m_context.PixelShader.Set(m_pixelShaderMaterial3D);
								m_lastPixelShader = m_pixelShaderMaterial3D;
							}

							m_context.VertexShader.SetConstantBuffer(10, m_materialBuffer);
							m_context.PixelShader.SetConstantBuffer(10, m_materialBuffer);
						}
						else
						{
							if(m_lastVertexShader != m_vertexShaderBasicSolidColorWithNormals)
							{
								m_context.VertexShader.Set(m_vertexShaderBasicSolidColorWithNormals);
								m_lastVertexShader = m_vertexShaderBasicSolidColorWithNormals;
							}

							if(m_lastPixelShader != m_pixelShaderPassThrough3D)
							{
								m_context.PixelShader.Set(m_pixelShaderPassThrough3D);
								m_lastPixelShader = m_pixelShaderPassThrough3D;
							}
						}
					}
					else if(drawData11.V3V != null && drawData11.V3V.Length > 0)
					{
						// Here bGSUsed can only come from the particle check, so a true value
						// binds the value geometry shader in place of any particle shader bound
						// above.
						Update3DConstantBuffers( bGSUsed );

						if ( bGSUsed )
						{
							if ( m_lastGS != m_geometryShaderValue )
							{
								m_context.GeometryShader.Set( m_geometryShaderValue );
								m_lastGS = m_geometryShaderValue;
							}
						}
						else if ( m_lastGS != null )
						{
							m_context.GeometryShader.Set( null );
							m_lastGS = null;
						}

						if(m_lastVertexShader != m_vertexShaderBasicSolidColorWithNormals)
						{
							m_context.VertexShader.Set(m_vertexShaderBasicSolidColorWithNormals);
							m_lastVertexShader = m_vertexShaderBasicSolidColorWithNormals;
						}

						if(m_lastPixelShader != m_pixelShaderPassThrough3D)
						{
							m_context.PixelShader.Set(m_pixelShaderPassThrough3D);
							m_lastPixelShader = m_pixelShaderPassThrough3D;
						}
					}
					else if(drawData11.V3CI != null && drawData11.V3CI.Length > 0 && drawData11.Hairline == null)
					{
						// UseGSForRectangle expands points with m_geometryShader3DPointToRect2D.
						// Emissive comes from the last material's byte channels divided by 255, so
						// a channel of 128 gives about 0.502. It is zero when materials are off.
						if(drawData11.UseGSForRectangle)
						{
							if(m_lastGS != m_geometryShader3DPointToRect2D)
							{
								m_context.GeometryShader.Set(m_geometryShader3DPointToRect2D);
								m_lastGS = m_geometryShader3DPointToRect2D;
							}

							if(m_lastVertexShader != m_vertexShaderVSPosColor3DPasstrough)
							{
								m_context.VertexShader.Set(m_vertexShaderVSPosColor3DPasstrough);
								m_lastVertexShader = m_vertexShaderVSPosColor3DPasstrough;
							}

							if(m_lastPixelShader != m_pixelShaderClipAndColor3D)
							{
								m_context.PixelShader.Set(m_pixelShaderClipAndColor3D);
								m_lastPixelShader = m_pixelShaderClipAndColor3D;
							}

							if(m_bMaterialEnabled)
							{
								m_bufferPerObject3D.EmissiveColor = new SharpDX.Mathematics.Interop.RawColor4(
									m_materialLast.m_emissiveColor.R / 255f,
									m_materialLast.m_emissiveColor.G / 255f,
									m_materialLast.m_emissiveColor.B / 255f,
									m_materialLast.m_emissiveColor.A / 255f );
							}
							else
							{
								m_bufferPerObject3D.EmissiveColor = new SharpDX.Mathematics.Interop.RawColor4( 0f, 0f, 0f, 0f );
							}

							// Forcing bGSUsed makes the upload route the per-object buffers to the
							// geometry stage. It also keeps the shader from being cleared near the
							// end.
							bGSUsed = true; // need this to get constant buffers set correctly for GS
							Update3DConstantBuffers(bGSUsed);

							if(m_lastGS != null)
								m_context.GeometryShader.SetConstantBuffer(4, m_constantBufferPerObject3D);
						}
						else
						{
							// Instanced data picks the flat-shape layout and shader when
							// PointDepth is 0, and the position/normal instanced shader otherwise.
							// Non-instanced data uses the basic solid-colour shader only when a
							// geometry shader is active.
							Update3DConstantBuffers( bGSUsed );

							if(drawData11.InstanceCount > 0)
							{
								if(drawData11.PointDepth == 0f)
								{
									if(m_lastInputLayout != m_inputLayoutVSPosColorInstanced3DFor2DShapes)
									{
										m_context.InputAssembler.InputLayout = m_inputLayoutVSPosColorInstanced3DFor2DShapes;
										m_lastInputLayout = m_inputLayoutVSPosColorInstanced3DFor2DShapes;
									}

									if(m_lastVertexShader != m_vertexShader3DFor2DShapesInstanced)
									{
										m_context.VertexShader.Set(m_vertexShader3DFor2DShapesInstanced);
										m_lastVertexShader = m_vertexShader3DFor2DShapesInstanced;
									}
								}
								else if(m_lastVertexShader != m_vertexShader3DInstancedPosNormalInsColorPosSize)
								{
									m_context.VertexShader.Set(m_vertexShader3DInstancedPosNormalInsColorPosSize);
									m_lastVertexShader = m_vertexShader3DInstancedPosNormalInsColorPosSize;  
								}
							}
							else if ( bGSUsed )
							{
								if ( m_lastVertexShader != m_vertexShaderBasicSolidColorWithNormals )
								{
									m_context.VertexShader.Set( m_vertexShaderBasicSolidColorWithNormals );
									m_lastVertexShader = m_vertexShaderBasicSolidColorWithNormals;
								}
							}
							else if(m_lastVertexShader != m_vertexShaderPassThrough3DPosColor)
							{
								m_context.VertexShader.Set(m_vertexShaderPassThrough3DPosColor);
								m_lastVertexShader = m_vertexShaderPassThrough3DPosColor;
							}

							if(m_lastPixelShader != m_pixelShaderPassThrough3D)
							{
								m_context.PixelShader.Set(m_pixelShaderPassThrough3D);
								m_lastPixelShader = m_pixelShaderPassThrough3D;
							}
						}
					}
					else if(drawData11.Hairline != null && drawData11.Hairline.Length > 0)
					{
						// HairlineColor is a packed integer converted to RawColor4; alpha blending
						// is enabled for the hairline.
						m_bufferPerObject3D.DiffuseColor = RawColor4FromInt( drawData11.HairlineColor );

						SetRenderState( RenderState.AlphaBlendEnable, true );
						SetRenderState( RenderState.SeparateAlphaBlendEnable, true );

						Update3DConstantBuffers( bGSUsed );

						if(m_lastVertexShader != m_vertexShaderPassThrough3DHairline)
						{
							m_context.VertexShader.Set(m_vertexShaderPassThrough3DHairline);
							m_lastVertexShader = m_vertexShaderPassThrough3DHairline;
						}

						if(m_lastPixelShader != m_pixelShaderPassThrough3D)
						{
							m_context.PixelShader.Set(m_pixelShaderPassThrough3D);
							m_lastPixelShader = m_pixelShaderPassThrough3D;
						}

						// Diffuse is reset only after the upload, so the hairline colour reaches
						// the shader while later draws start from white.
						m_bufferPerObject3D.DiffuseColor = new SharpDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 1f);
					}
					else if(drawData11.InstanceCount > 0 && drawData11.CurrentVectorSource == DrawData11.VectorSource.TV3)
					{
						// Instanced TV3 data without a texture uses the flat-shape instanced
						// layout and the clip-and-colour pixel shader.
						Update3DConstantBuffers( bGSUsed );

						if(m_lastInputLayout != m_inputLayoutVSPosColorInstanced3DFor2DShapes)
						{
							m_context.InputAssembler.InputLayout = m_inputLayoutVSPosColorInstanced3DFor2DShapes;
							m_lastInputLayout = m_inputLayoutVSPosColorInstanced3DFor2DShapes;
						}

						if ( m_lastVertexShader != m_vertexShader3DFor2DShapesInstanced )
						{
							m_context.VertexShader.Set( m_vertexShader3DFor2DShapesInstanced );
							m_lastVertexShader = m_vertexShader3DFor2DShapesInstanced;
						}

						if ( m_lastPixelShader != m_pixelShaderClipAndColor3D )
						{
							m_context.PixelShader.Set( m_pixelShaderClipAndColor3D );
							m_lastPixelShader = m_pixelShaderClipAndColor3D;
						}
					}
					else if ( drawData11.InstanceCount > 0 && drawData11.CurrentVectorSource != DrawData11.VectorSource.TV2 && drawData11.CurrentVectorSource != DrawData11.VectorSource.V2CI && drawData11.CurrentVectorSource != DrawData11.VectorSource.V2V )
					{
						// Instanced data from any source except TV2, V2CI and V2V is drawn as 3D
						// instances.
						Update3DConstantBuffers( bGSUsed );

						if( m_lastVertexShader != m_vertexShader3DInstancedPosNormalInsColorPosSize )
						{
							m_context.VertexShader.Set( m_vertexShader3DInstancedPosNormalInsColorPosSize );
							m_lastVertexShader = m_vertexShader3DInstancedPosNormalInsColorPosSize;  
						}

						if ( m_lastPixelShader != m_pixelShaderClipAndColor3D )
						{
							m_context.PixelShader.Set( m_pixelShaderClipAndColor3D );
							m_lastPixelShader = m_pixelShaderClipAndColor3D;
						}
					}
					else
					{
						// V2V draws that reach this branch unbind any geometry shader, including
						// one chosen for line expansion above, and use the 2D value pass-through
						// shaders.
						if(drawData11.V2V != null)
						{
							if ( m_lastGS != null )
							{
								m_context.GeometryShader.Set( null );
								m_lastGS = null;
							}

							if(m_lastVertexShader != m_vertexShaderPassThrough2DValue)
							{
								m_context.VertexShader.Set(m_vertexShaderPassThrough2DValue);
								m_lastVertexShader = m_vertexShaderPassThrough2DValue;
							}

							if(m_lastPixelShader != m_pixelShaderPassThrough2D)
							{
								m_context.PixelShader.Set(m_pixelShaderPassThrough2D);
								m_lastPixelShader = m_pixelShaderPassThrough2D;
							}

							Update3DConstantBuffers( bGSUsed );
						}
						else
						{
							// When SetupGSForDrawData reported a 2D geometry shader, the vertex
							// shader it chose is kept, and only the pixel shader is set.
							if(!geometryShader2DUsed)
							{
								if(drawData11.InstanceCount > 0)
								{
									if(m_lastVertexShader != m_vertexShaderPassThrough2DInstanced)
									{
										m_context.VertexShader.Set(m_vertexShaderPassThrough2DInstanced);
										m_lastVertexShader = m_vertexShaderPassThrough2DInstanced;
									}
								}
								else if(m_lastVertexShader != m_vertexShaderPassThrough2D)
								{
									m_context.VertexShader.Set(m_vertexShaderPassThrough2D);
									m_lastVertexShader = m_vertexShaderPassThrough2D;
								}
							}

							if(m_lastPixelShader != m_pixelShaderPassThrough2D)
							{
								m_context.PixelShader.Set(m_pixelShaderPassThrough2D);
								m_lastPixelShader = m_pixelShaderPassThrough2D;
							}
						}
					}

					// Only LineStrip and LineList draws get m_pfLineOffset; every other topology
					// uses (0,0).
					PointFloat offset = 
						( drawData11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.LineStrip || drawData11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.LineList )
						? m_pfLineOffset
						: new PointFloat(0f, 0f);

					// Software rasterizer does not support line smoothing
					if(!m_bHardwareDevice && (bool)m_rasterizerState.Description.IsAntialiasedLineEnabled)
					{
						// On a software device with antialiased lines, the offset is dropped to
						// (0,0) whatever the topology.
						offset.X = 0f;
						offset.Y = 0f;
					}

					// Untextured draws pass alpha 1 and the draw's own line width; textured draws
					// pass the texture alpha and a width of 1 instead.
					UpdateConstantBufferPerObject( 
						1f, 
						offset,
						bGSUsed,
						drawData11.VertexCount,
						drawData11.LineWidth,
						m_bSpecularEnabled );
				}

				// Clear the GS if it's not needed
				if(!bGSUsed && m_lastGS != null)
				{
					// Resetting m_lastGS keeps the cache in step with the context, so the next
					// call's comparisons bind correctly.
					m_context.GeometryShader.Set(null);
					m_lastGS = null;
				}

				// When the count or stride is zero and any typed vertex array is present, the draw
				// stops. The finally block still unbinds the texture and clears the pending one.
				if(drawData11.VertexCount == 0 || drawData11.VertexStride == 0)
				{
					// Vertex data is empty or it is invalid
					if(drawData11.V2CI != null || drawData11.TV2 != null ||
						drawData11.V3NCI != null || drawData11.V3CI != null || drawData11.Hairline != null || drawData11.V3NV != null || drawData11.V3V != null)
					{
						// Drawing should not continue

						if(bTextureInUse)
						{
							textureToRender = null;
						}

						m_textureToRender = null;

						return;
					}
				}

				if(bTextureMapUsed)
				{
					// A texture combined with non-instanced V2CI, V3NCI, Hairline, V3NV or V3V
					// data is not drawn. The stored texture size is zeroed before returning.
					if((drawData11.InstanceCount == 0 && drawData11.V2CI != null) || 
						drawData11.V3NCI != null || drawData11.Hairline != null || drawData11.V3NV != null || drawData11.V3V != null)
					{
						if(bTextureInUse)
							textureToRender = null;

						m_textureToRender = null;
						m_lastConstantBufferPerObjectData.TextureWidth = 0;
						m_lastConstantBufferPerObjectData.TextureHeight = 0;
						return;
					}
				}

				bool bInstanced;

				// Builds or updates the vertex and index buffers and reports whether the draw is
				// instanced. A false return skips the draw entirely.
				if(!PrepareVertexAndIndexBuffersAndRenderDrawData(drawData11, out bInstanced))
				{
					return;
				}

				DrawDrawData(drawData11, bInstanced);
			}
			catch(Exception)
			{
				// drawData11 is non-null here because a null result returned earlier. The
				// exception is swallowed, and the vertex data is marked dirty and its buffer
				// discarded so the next call rebuilds them.
				drawData.MarkVertexDataDirty();
				drawData11.VertexBuffer.DisposeNullSafe();
				drawData11.VertexBuffer = null;

			}
			finally
			{
				// Unbinding after each textured draw keeps the texture, palette and sampler from
				// leaking into the next draw data.
				if(bTextureMapUsed)
				{
					// Following makes sure that the texture doesn't get saved to the following drawData
					m_context.VertexShader.SetShaderResource(0, null);

					// Disable the sampler
					m_context.PixelShader.SetSampler(0, null);
					m_lastSamplerState = null;

					// Disable the texture also to make sure that next texture can be loaded
					m_context.PixelShader.SetShaderResource(0, null);
					m_context.PixelShader.SetShaderResource(7, null);

					m_lastConstantBufferPerObjectData.TextureWidth = 0;
					m_lastConstantBufferPerObjectData.TextureHeight = 0;
				}

				// Make sure that the texture to render is set to null in the end.
				// It cannot be allowed to remain anywhere after this call.
				if(bTextureInUse)
				{
					// Runs on every exit path, including the early returns, so a pending texture
					// applies to one call only.
					textureToRender = null;
					m_textureToRender = null;
				}
			}

			// Reached only when the try block ends normally or through the catch. The early
			// returns inside the try skip this reset of texture alpha and diffuse colour.
			m_bufferPerObject3D.TextureAlpha = 1f;
			m_bufferPerObject3D.DiffuseColor = new SharpDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 1f);
		}

		#endregion // Draw
	}
}
