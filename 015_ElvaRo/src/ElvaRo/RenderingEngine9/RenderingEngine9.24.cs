namespace ElvaRo.RenderingEngine9
{
	internal partial class RenderingEngine9 : ElvaRo.RenderingEngine.RenderingEngineBase
	{
		#region Private Methods

		void DestroyObjects()
		{
			if (m_listDeviceIndexBuffers != null)
			{
				lock (m_lockListDeviceIndexBuffers)
				{
					int iCount = m_listDeviceIndexBuffers.Count;
					for (int i = 0; i < iCount; i++)
					{
						if (m_listDeviceIndexBuffers[i] != null)
						if (!m_listDeviceIndexBuffers[i].IsDisposed)
						{
							m_listDeviceIndexBuffers[i].DisposeSkipList();
						}
					}
					m_listDeviceIndexBuffers.Clear();
				}
			}
			if (m_listDeviceVertexBuffers != null)
			{
				lock (m_lockListDeviceVertexBuffers)
				{
					int iCount = m_listDeviceVertexBuffers.Count;
					for (int i = 0; i < iCount; i++)
					{
						if (m_listDeviceVertexBuffers[i] != null)
						if (!m_listDeviceVertexBuffers[i].IsDisposed)
						{
							m_listDeviceVertexBuffers[i].DisposeSkipList();
						}
					}
					m_listDeviceVertexBuffers.Clear();
				}
			}
			if (m_dxLine != null)
				DisposeItem<SharpDX.Direct3D9.Line>(ref m_dxLine); 
			if (m_textRenderingTextureCollection != null)
			{
				m_textRenderingTextureCollection.Dispose();
				m_textRenderingTextureCollection = null;
			}
			if (m_spriteText != null)
				DisposeItem<SharpDX.Direct3D9.Sprite>(ref m_spriteText);
			if (m_spriteTextBatch != null)
				DisposeItem<SharpDX.Direct3D9.Sprite>(ref m_spriteTextBatch);
			if (m_fontBuffers != null)
			{
				m_fontBuffers.DisposeAll();
				m_fontBuffers.FontBuffers.Clear();
				m_fontBuffers = null;
			}
			if (m_vdColored2DVertex != null)
				DisposeItem<SharpDX.Direct3D9.VertexDeclaration>(ref m_vdColored2DVertex);
			if (m_vdFastColored2DVertex != null)
				DisposeItem<SharpDX.Direct3D9.VertexDeclaration>(ref m_vdFastColored2DVertex); 
			if (m_vdPalettedFastColored2DVertex != null)
				DisposeItem<SharpDX.Direct3D9.VertexDeclaration>(ref m_vdPalettedFastColored2DVertex); 
			if (m_vdFastNotColored2DVertexNotTransformed != null)
				DisposeItem<SharpDX.Direct3D9.VertexDeclaration>(ref m_vdFastNotColored2DVertexNotTransformed); 
			if (m_vdNotColored2DVertexNotTransformed != null)
				DisposeItem<SharpDX.Direct3D9.VertexDeclaration>(ref m_vdNotColored2DVertexNotTransformed); 
			if (m_vdPositionColored != null)
				DisposeItem<SharpDX.Direct3D9.VertexDeclaration>(ref m_vdPositionColored);
			if (m_vdPositionValue != null)
				DisposeItem<SharpDX.Direct3D9.VertexDeclaration>(ref m_vdPositionValue);
			if (m_vdPositionNormalColored != null)
				DisposeItem<SharpDX.Direct3D9.VertexDeclaration>(ref m_vdPositionNormalColored);
			if (m_vdPositionNormalValue != null)
				DisposeItem<SharpDX.Direct3D9.VertexDeclaration>(ref m_vdPositionNormalValue);
			if (m_vdTransformedColoredTextured != null)
				DisposeItem<SharpDX.Direct3D9.VertexDeclaration>(ref m_vdTransformedColoredTextured);
			if (m_vdPositionNormalTextured != null)
				DisposeItem<SharpDX.Direct3D9.VertexDeclaration>(ref m_vdPositionNormalTextured);
			if (m_vdInstanced3DRect != null)
				DisposeItem<SharpDX.Direct3D9.VertexDeclaration>(ref m_vdInstanced3DRect);
			if (m_vdPositionPosInsColor != null)
				DisposeItem<SharpDX.Direct3D9.VertexDeclaration>(ref m_vdPositionPosInsColor);
			if (m_vdPositionPosInsColorTex != null)
				DisposeItem<SharpDX.Direct3D9.VertexDeclaration>(ref m_vdPositionPosInsColorTex);
			if (m_basicEffect != null)
				DisposeItem<SharpDX.Direct3D9.Effect>(ref m_basicEffect); 
			if (m_basicEffectPhong != null)
				DisposeItem<SharpDX.Direct3D9.Effect>(ref m_basicEffectPhong); 
			if (m_blurEffect != null)
				DisposeItem<SharpDX.Direct3D9.Effect>(ref m_blurEffect);
			if (m_intensityEffect2D != null)
				DisposeItem<SharpDX.Direct3D9.Effect>(ref m_intensityEffect2D);
			if (m_persistentIntensityEffect != null)
				DisposeItem<SharpDX.Direct3D9.Effect>(ref m_persistentIntensityEffect);
			if (m_multiColorLineEffect != null)
				DisposeItem<SharpDX.Direct3D9.Effect>(ref m_multiColorLineEffect);
			DestroyResizeRelatedObjects();
			FreeTextures();
			if (m_listDevicesTextures != null && 0 < m_listDevicesTextures.Count)
			{
				lock (m_lockListDeviceTextures)
				{
					while (0 < m_listDevicesTextures.Count)
					{
						ElvaRo.RenderingEngine.TextureUVBase texture = m_listDevicesTextures[0];
						m_listDevicesTextures.RemoveAt(0);
						if (texture != null)
						if (!texture.IsDisposed)
						{
							texture.SetEngine(this);
							texture.Dispose();
						}
					}
					m_listDevicesTextures.Clear();
				}
			}
            DisposeItem<SharpDX.Direct3D9.Texture>(ref m_paletteTexture);
		}
		#region DestroyResizeRelatedObjects

		/// <summary>
		/// release objects that are related to size
		/// </summary>
		void DestroyResizeRelatedObjects()
		{
			if (m_bIsWPFControl)
			{
				//Release Backbuffers
				ReleaseBackBuffer(true);
                if (m_lastRenderStartSurface != null)
                if (!m_lastRenderStartSurface.IsDisposed)
                {
                    DisposeItem<SharpDX.Direct3D9.Surface>(ref m_lastRenderStartSurface);
                    if (m_lastRenderStartSurface != null)
                        m_lastRenderStartSurface.Dispose();
                }
            }
			else
			{
				//release auxiliary surface
				ReleaseAuxSurface();
				ReleaseBackBuffer(false);
			}
			//release save surface
			ReleaseSaveSurface();
		}

		/// <summary>
		/// Create objects that are bound to resize
		/// </summary>
		void CreateResizeRelatedObjects()
		{
			if (m_bUseAuxSurface)
				CreateAuxliaryRenderTargetSurface();
			else if (m_bUseSaveSurface)
				CreateSaveRenderTargetSurface();
		}

		#endregion

		void FreeResources()
		{
			if (m_bIsWPFControl)
			{
				if (m_imageNew != null)
				{
					m_imageNew.Source = null;
				}
			}
			DestroyObjects();
			if (m_basicEffectFxoStream != null)
			{
				m_basicEffectFxoStream.Dispose();
				m_basicEffectFxoStream = null;
			}
			if (m_blurEffectFxoStream != null)
			{
				m_blurEffectFxoStream.Dispose();
				m_blurEffectFxoStream = null;
			}
			if (m_basicEffectPhongFxoStream != null)
			{
				m_basicEffectPhongFxoStream.Dispose();
				m_basicEffectPhongFxoStream = null;
			}
			if (m_intensityEffect2DFxoStream != null)
			{
				m_intensityEffect2DFxoStream.Dispose();
				m_intensityEffect2DFxoStream = null;
			}
			if (m_persistentIntensityEffectFxoStream != null)
			{
				m_persistentIntensityEffectFxoStream.Dispose();
				m_persistentIntensityEffectFxoStream = null;
			}
			if (m_multiColorLineFxoStream != null)
			{
				m_multiColorLineFxoStream.Dispose();
				m_multiColorLineFxoStream = null;
			}
			//These can be recalculated for the application when needed.
			if (m_basicEffect != null)
			{
				m_basicEffect.Dispose();
				m_basicEffect = null;
			}
			if (m_blurEffect != null)
			{
				m_blurEffect.Dispose();
				m_blurEffect = null;
			}
			if (m_basicEffectPhong != null)
			{
				m_basicEffectPhong.Dispose();
				m_basicEffectPhong = null;
			}
			if (m_intensityEffect2D != null)
			{
				m_intensityEffect2D.Dispose();
				m_intensityEffect2D = null;
			}
			if (m_persistentIntensityEffect != null)
			{
				m_persistentIntensityEffect.Dispose();
				m_persistentIntensityEffect = null;
			}
			if (m_multiColorLineEffect != null)
			{
				m_multiColorLineEffect.Dispose();
				m_multiColorLineEffect = null;
			}
            if (m_currentEffect != null)
            {
                if (!m_currentEffect.IsDisposed)
                    m_currentEffect.Dispose();
                m_currentEffect = null;
            }

			DisposeItem<SharpDX.Direct3D9.VertexShader>(ref m_vsIntensityPolar);
			
			if (m_dxDevice != null)
			{
				m_dxDevice.Dispose();
				m_dxDevice = null;

				if (m_bIsWPFControl)
				{
					OnDeviceDestroyed(System.EventArgs.Empty);
				}
			}
			if (m_bIsWPFControl)
			{
				m_iPtrWnd = System.IntPtr.Zero;
				if (m_hWindowWPF != null)
				{
                    m_hWindowWPF.Dispose();
                    m_hWindowWPF = null;
				}
			}//wpf
			if (m_D3D != null)
			{
				m_D3D.Dispose();
				m_D3D = null;
			}

#if DEBUG
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			string s = SharpDX.Diagnostics.ObjectTracker.ReportActiveObjects();
			sb.Append(s);
#endif
		}

		#endregion // Private Methods
		
		#region Protected Methods

		void CreateGraphicsDevice(bool cloneEffects)
		{
			m_bDirectXDLLsInitialized = false;
			object parentControl = m_parentControlWPF;
			if (m_bIsWPFControl) 
			{
				if (m_parentControlWPF.ActualWidth < 1 || m_parentControlWPF.ActualHeight < 1)
				{
					System.Diagnostics.Debug.WriteLine(System.DateTime.Now.ToString() + " CreateGraphicsDevice failed, parentControl size too small");
					return;
				}
			}
            bool bWarp = m_rendererDeviceType == ElvaRo.RenderingDefinitions.RendererDeviceType.SoftwareOnlyD9;
			bool bDeviceCreated = false;
            ElvaRo.RenderingDefinitions.EngineInitSettings ini = new ElvaRo.RenderingDefinitions.EngineInitSettings() { 
				antiAliasFactor = m_uiAntiAliasFactor, 
				waitForVSync = m_bVSync, 
				forceDeviceCreateOnResize = m_bForceRecreateDeviceOnResize, 
				deviceType = m_deviceTypeRE,
				designMode = m_bDesignMode,
				wpfControl = m_bIsWPFControl,
			};

			if (bWarp == false)
			{
				try
				{
	                ini.deviceType = m_deviceTypeRE = ElvaRo.RenderingDefinitions.DeviceType.Hardware;
					bDeviceCreated = CreateGraphicsDeviceCommon(parentControl, ini, cloneEffects);
				}
				catch (System.Exception ex)
				{
					bDeviceCreated = false;
					EmitEngineMessage(ElvaRo.WPF.Charting.MessageSeverity.RecoverableError,
						ElvaRo.WPF.Charting.EngineMessageType.RenderDeviceCreateFailed, 
						"Failed to create Hardware device DX9", 
						ex.ToString(), this, this, System.DateTime.Now);
				}
			}
			else
			{
				try
				{
	                ini.deviceType = m_deviceTypeRE = ElvaRo.RenderingDefinitions.DeviceType.Software;
					bDeviceCreated = CreateGraphicsDeviceCommon(parentControl, ini, cloneEffects);
				}
				catch (ElvaRo.RenderingEngine.EngineException ex)
				{
                    System.Windows.Forms.MessageBox.Show(
						ElvaRo.WPF.Charting.SharedExtensions.ToString<ElvaRo.WPF.Charting.EngineMessageType>(ex.MessageType), 
						ex.ErrorDescription);
				}
			}
			System.Diagnostics.Debug.WriteLine(System.DateTime.Now.ToString() + " Graphics device created");
			
		}

		/// <summary>
		/// gets a compatible antiAliasFactor
		/// </summary>
		/// <param name="factor">Desired antiAliasFactor</param>
		/// <returns>A supported factor</returns>
		uint GetCompatibleAntiAliasFactor(SharpDX.Direct3D9.Direct3D d3d, uint factor, out int iAntiAliasLevelCount)
		{
			
			iAntiAliasLevelCount = 1; //init to hardware, not used if failed
			uint returnValue = 0;
			if (d3d != null)
			{
				const SharpDX.Direct3D9.Format defaultDepthStencilFormat = SharpDX.Direct3D9.Format.D16;
				const SharpDX.Direct3D9.Format defaultBackBufferFormat = SharpDX.Direct3D9.Format.A8R8G8B8;

				bool bFound = false;
				if (factor <= 1)
				{
					returnValue = 0; // normal
					bFound = true;
				}
				else
				{
					for (uint i = factor; 2 <= i; i--)
					{
						if (IsDeviceMultiSampleOK(defaultDepthStencilFormat, defaultBackBufferFormat, 
							(SharpDX.Direct3D9.MultisampleType)i, out iAntiAliasLevelCount, d3d))
						{
							returnValue = i;
							bFound = true;

							//Info text about multi samples
							if ((iAntiAliasLevelCount > 1))
							{
								EmitEngineMessage(ElvaRo.WPF.Charting.MessageSeverity.Information,
										ElvaRo.WPF.Charting.EngineMessageType.MultisamplingQualityLevels,
									  ElvaRo.WPF.Charting.SharedExtensions.ToString<ElvaRo.WPF.Charting.EngineMessageType>(ElvaRo.WPF.Charting.EngineMessageType.MultisamplingQualityLevels),
									  string.Format("Multisampling quality levels available: {0}", iAntiAliasLevelCount), this, null, System.DateTime.Now);
							}
							break;
						}

					}//of for
				}
				if (bFound)
				{
					return returnValue;

				}

				return 0;
			}

			return factor;
		}
		#endregion

		#region Public Methods
		#region Dispose methods

		/// <summary>
		/// Dispose a vertex buffer
		/// </summary>
		public override void DisposeVertexBuffer(ref object buffer)
		{
			VertexBufferExt bv = buffer as VertexBufferExt;
			if (bv != null)
			{
				lock (m_lockListDeviceVertexBuffers)
				{
					int index = m_listDeviceVertexBuffers.IndexOf(bv);
					if (index > -1)
					{
						m_listDeviceVertexBuffers.RemoveAt(index);
					}
					if (!bv.IsDisposed)
						bv.DisposeSkipList();
				}
				buffer = null;
			}
		}

		/// <summary>
		/// Dispose a index buffer
		/// </summary>
		public override void DisposeIndexBuffer(ref object buffer)
		{
			IndexBufferExt iv = buffer as IndexBufferExt;
			if (iv != null)
			{
				lock (m_lockListDeviceIndexBuffers)
				{
					int index = m_listDeviceIndexBuffers.IndexOf(iv);
					if (index > -1)
					{
						m_listDeviceIndexBuffers.RemoveAt(index);
					}
				}
				if (!iv.IsDisposed)
					iv.DisposeSkipList();
				buffer = null;
			}
		}

		public override void DisposeSurface(object surface)
		{
			SharpDX.Direct3D9.Surface surf = surface as SharpDX.Direct3D9.Surface;
			if (surf != null)
			{
				surf.Dispose();
			}
			else
			{
				TextureUV tc = surface as TextureUV;
				if (tc != null)
				{
					if (tc.m_texture != null && !tc.m_texture.IsDisposed)
					{
						tc.m_texture.Dispose();
						tc.m_texture = null;
					}
					if (tc.m_surface != null && !tc.m_surface.IsDisposed)
					{
						tc.m_surface.Dispose();
						tc.m_surface = null;
					}
				}
			}
		}
		#endregion
		public override ElvaRo.RenderingDefinitions.PointInt GetSurfaceSize(object surface = null)
		{
			ElvaRo.RenderingDefinitions.PointInt returnValue = new ElvaRo.RenderingDefinitions.PointInt();
			if (surface != null)
			{
				if (surface is int)
				{
					ElvaRo.RenderingEngine.TextureUVBase texBase = m_TextureUVContainer.GetItem((int)surface);
					returnValue.X = texBase.Width;
					returnValue.Y = texBase.Height;
				}
				else if (surface is SharpDX.Direct3D9.Surface)
				{
					SharpDX.Direct3D9.Surface surf = surface as SharpDX.Direct3D9.Surface;
					returnValue.X = surf.Description.Width;
					returnValue.Y = surf.Description.Height;
				}
				else if (surface is TextureUV)
				{
					TextureUV tuv = surface as TextureUV;
					if (tuv.m_surface != null)
					{
						returnValue.X = tuv.m_surface.Description.Width;
						returnValue.Y = tuv.m_surface.Description.Height;
					}
					else if (tuv.m_surfaceFromTexture != null)
					{
						returnValue.X = tuv.m_surfaceFromTexture.Description.Width;
						returnValue.Y = tuv.m_surfaceFromTexture.Description.Height;
					}
				}
			}
			return returnValue;
		}
		public override void SetPrimitiveVerticesPalettedByValue(bool v)
		{
			m_IsPrimitiveVerticesPalettedByValue = v;
		}

		void UpdateRenderStates()
		{
			m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.MultisampleAntialias, m_uiAntiAliasFactor > 1);
			m_AntiAliasState = m_uiAntiAliasFactor > 1 ?
				ElvaRo.RenderingEngine.RenderingEngineBase.AntialiasState.On :
				ElvaRo.RenderingEngine.RenderingEngineBase.AntialiasState.Off;
			SetAlphaBlend((int)SharpDX.Direct3D9.BlendOperation.Add,
						(int)SharpDX.Direct3D9.Blend.SourceAlpha,
						(int)SharpDX.Direct3D9.Blend.InverseSourceAlpha);
		}

		void SetAlphaBlend(int op, int sourceBlend, int destBlend)
		{
			m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.AlphaBlendEnable, true);
			m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.BlendOperation, op); //D3DBLENDOP_ADD
			m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.SourceBlend, sourceBlend);
            m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.DestinationBlend, destBlend);
            /*
			 * Must enable separate alpha blend, even if defined with SetGraphicsState..
			 */

			if (m_bSeparateAlphaBlendSupported)
			{
				m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.SeparateAlphaBlendEnable, true); //Enables separate alpha blending

                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.BlendOperationAlpha, (int)SharpDX.Direct3D9.BlendOperation.Add);
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.SourceBlendAlpha, (int)SharpDX.Direct3D9.Blend.InverseDestinationAlpha);
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.DestinationBlendAlpha, (int)SharpDX.Direct3D9.Blend.SourceAlphaSaturated);
			}
            else
            {
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.SeparateAlphaBlendEnable, false);
            }

			m_iSourceBlend = sourceBlend;
			m_iDestBlend = destBlend;
		}

		void RecreateObjects()
		{
			if (m_vdColored2DVertex != null)
			{
                m_vdColored2DVertex.Dispose();
                m_vdColored2DVertex = null;
            }

			m_vdColored2DVertex = new SharpDX.Direct3D9.VertexDeclaration(m_dxDevice, Colored2DVertexDirectX.VertexElements);
			if (m_vdFastColored2DVertex != null)
			{
                m_vdFastColored2DVertex.Dispose();
                m_vdFastColored2DVertex = null;
            }

			m_vdFastColored2DVertex = new SharpDX.Direct3D9.VertexDeclaration(m_dxDevice, FastColored2DVertexDirectX.VertexElements);
			if (m_vdPalettedFastColored2DVertex != null)
			{
                m_vdPalettedFastColored2DVertex.Dispose();
                m_vdPalettedFastColored2DVertex = null;
            }

            m_vdPalettedFastColored2DVertex = new SharpDX.Direct3D9.VertexDeclaration(m_dxDevice, FastPaletted2DVertexDirectX.VertexElements);
			if (m_vdFastNotColored2DVertexNotTransformed != null)
			{
                m_vdFastNotColored2DVertexNotTransformed.Dispose();
                m_vdFastNotColored2DVertexNotTransformed = null;
            }

            m_vdFastNotColored2DVertexNotTransformed = new SharpDX.Direct3D9.VertexDeclaration(m_dxDevice, FastNotColored2DVertex.VertexElements);
			if (m_vdNotColored2DVertexNotTransformed != null)
			{
                m_vdNotColored2DVertexNotTransformed.Dispose();
                m_vdNotColored2DVertexNotTransformed = null;
            }

            m_vdNotColored2DVertexNotTransformed = new SharpDX.Direct3D9.VertexDeclaration(m_dxDevice, NotColored2DVertexDirectX.VertexElements);
            if (m_vdPositionNormalColored != null)
			{
                m_vdPositionNormalColored.Dispose();
                m_vdPositionNormalColored = null;
            }

            m_vdPositionNormalColored = new SharpDX.Direct3D9.VertexDeclaration(m_dxDevice, PositionNormalColored.VertexElements);
			if (m_vdPositionNormalValue != null)
			{
                m_vdPositionNormalValue.Dispose();
                m_vdPositionNormalValue = null;
            }

            m_vdPositionNormalValue = new SharpDX.Direct3D9.VertexDeclaration(m_dxDevice, PositionNormalValue.VertexElements);
			if (m_vdPositionColored != null)
			{
                m_vdPositionColored.Dispose();
                m_vdPositionColored = null;
            }

            m_vdPositionColored = new SharpDX.Direct3D9.VertexDeclaration(m_dxDevice, PositionColored.VertexElements);
			if (m_vdPositionValue != null)
			{
                m_vdPositionValue.Dispose();
                m_vdPositionValue = null;
            }

            m_vdPositionValue = new SharpDX.Direct3D9.VertexDeclaration(m_dxDevice, PositionValue.VertexElements);

			if (m_vdTransformedColoredTextured != null)
			{
                m_vdTransformedColoredTextured.Dispose();
                m_vdTransformedColoredTextured = null;
            }

            m_vdTransformedColoredTextured = new SharpDX.Direct3D9.VertexDeclaration(m_dxDevice, TransformedColoredTextured.VertexElements);
			if (m_vdPositionNormalTextured != null)
			{
                m_vdPositionNormalTextured.Dispose();
                m_vdPositionNormalTextured = null;
            }

            m_vdPositionNormalTextured = new SharpDX.Direct3D9.VertexDeclaration(m_dxDevice, PositionNormalTextured.VertexElements);
			if (m_vdInstanced3DRect != null)
				m_vdInstanced3DRect.Dispose();
			m_vdInstanced3DRect = new SharpDX.Direct3D9.VertexDeclaration(m_dxDevice, PositionColored.InstancedVertexElements);

            //DirectX 9 does not support instancing, but it is possible to make an equivalent declaration.
            //https://msdn.microsoft.com/en-us/library/windows/desktop/ff471342(v=vs.85).aspx
            SharpDX.Direct3D9.VertexElement[] ve = {
                                new SharpDX.Direct3D9.VertexElement(
                                    0,  // Stream
                                    0,  // Offset
                                    SharpDX.Direct3D9.DeclarationType.Float3,  // Format
                                    SharpDX.Direct3D9.DeclarationMethod.Default, // Method
                                    SharpDX.Direct3D9.DeclarationUsage.Position, // Usage
                                    0), // UsageIndex

                                new SharpDX.Direct3D9.VertexElement(
                                    0,  // Stream
                                    12,  // Offset
                                    SharpDX.Direct3D9.DeclarationType.Float3,  // Format
                                    SharpDX.Direct3D9.DeclarationMethod.Default, // Method
                                    SharpDX.Direct3D9.DeclarationUsage.TextureCoordinate, // Usage
                                    1), // UsageIndex

                                new SharpDX.Direct3D9.VertexElement(
                                    0,  // Stream
                                    24,  // Offset
                                    SharpDX.Direct3D9.DeclarationType.Color,  // Format
                                    SharpDX.Direct3D9.DeclarationMethod.Default, // Method
                                    SharpDX.Direct3D9.DeclarationUsage.Color, // Usage
                                    0), // UsageIndex
                                SharpDX.Direct3D9.VertexElement.VertexDeclarationEnd//0xff,0,17,0, 0xff,0,0,0
                            };
			if (m_vdPositionPosInsColor != null)
				m_vdPositionPosInsColor.Dispose();
			m_vdPositionPosInsColor = new SharpDX.Direct3D9.VertexDeclaration(m_dxDevice, ve);
			if (m_vdPositionPosInsColorTex != null)
				m_vdPositionPosInsColorTex.Dispose();
			m_vdPositionPosInsColorTex = new SharpDX.Direct3D9.VertexDeclaration(m_dxDevice, PositionInstancedTexturedColored.VertexElements);
			m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
			if (m_dxLine != null)
				m_dxLine.Dispose();
			m_dxLine = new SharpDX.Direct3D9.Line(m_dxDevice);
			m_dxLine.Antialias = false;
			m_dxLine.Pattern = -1;//Solid line
			m_dxLine.PatternScale = 1.0f;
			m_dxLine.Width = 1.0f;

			//define text related resources
			if (m_fontBuffers != null)
			{
				m_fontBuffers.DisposeAll();
				m_fontBuffers.FontBuffers.Clear();
			}
			m_fontBuffers = new DirectXFontBuffers();
			if (m_spriteText != null)
				m_spriteText.Dispose();
			m_spriteText = new SharpDX.Direct3D9.Sprite(m_dxDevice);

			CreateResizeRelatedObjects();

			SharpDX.Direct3D9.ShaderFlags shaderFlags = 0;
			shaderFlags |= SharpDX.Direct3D9.ShaderFlags.EnableBackwardsCompatibility;
			if (m_basicEffectFxoStream != null)
			{
				m_basicEffectFxoStream.Position = 0;
				m_basicEffect = SharpDX.Direct3D9.Effect.FromStream(m_dxDevice, m_basicEffectFxoStream, shaderFlags);
			}
			if (m_basicEffectPhongFxoStream != null)
			{
				m_basicEffectPhongFxoStream.Position = 0;
				m_basicEffectPhong = SharpDX.Direct3D9.Effect.FromStream(m_dxDevice, m_basicEffectPhongFxoStream, shaderFlags);
			}
			if (m_blurEffectFxoStream != null)
			{
				m_blurEffectFxoStream.Position = 0;
				m_blurEffect = SharpDX.Direct3D9.Effect.FromStream(m_dxDevice, m_blurEffectFxoStream, shaderFlags);
			}
			if (m_intensityEffect2DFxoStream != null)
			{
				m_intensityEffect2DFxoStream.Position = 0;
				m_intensityEffect2D = SharpDX.Direct3D9.Effect.FromStream(m_dxDevice, m_intensityEffect2DFxoStream, shaderFlags);
			}
			if (m_persistentIntensityEffectFxoStream != null)
			{
				m_persistentIntensityEffectFxoStream.Position = 0;
				m_persistentIntensityEffect = SharpDX.Direct3D9.Effect.FromStream(m_dxDevice, m_persistentIntensityEffectFxoStream, shaderFlags);
			}
			if (m_multiColorLineFxoStream != null)
			{
				m_multiColorLineFxoStream.Position = 0;
				m_multiColorLineEffect = SharpDX.Direct3D9.Effect.FromStream(m_dxDevice, m_multiColorLineFxoStream, shaderFlags);
			}
		}

		/// <summary>
		/// release all back buffers
		/// </summary>
		/// <param name="zeroImage">1 = zero image, 0= dont zero (use faster update))</param>
		void ReleaseBackBuffer(bool zeroImage)
		{
			if (zeroImage)
			{
				if (m_d3dImageWPF != null)
				{
					m_d3dImageWPF.Lock();
					m_d3dImageWPF.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, System.IntPtr.Zero);
					m_d3dImageWPF.Unlock();
				}
			}
			if (m_backBufferSurface != null)
			{
				m_backBufferSurface.Dispose();
				m_backBufferSurface = null;
			}
			ReleaseAuxSurface();
		}

		void ReleaseAuxSurface()
		{
			if (m_surfaceAuxRenderTarget != null)
			{
				m_surfaceAuxRenderTarget.Dispose();
				m_surfaceAuxRenderTarget = null;
			}
			if (m_surfaceAuxDepthStencil != null)
			{
				m_surfaceAuxDepthStencil.Dispose();
				m_surfaceAuxDepthStencil = null;
			}
		}

		void ReleaseSaveSurface()
		{
			if (m_surfaceSaveRenderTarget != null)
			{
				m_surfaceSaveRenderTarget.Dispose();
				m_surfaceSaveRenderTarget = null;
			}
			if (m_surfaceSaveDepthStencil != null)
			{
				m_surfaceSaveDepthStencil.Dispose();
				m_surfaceSaveDepthStencil = null;
			}
		}

		/// <summary>
		/// Check multisample settings.
		/// </summary>
		/// <param name="depthFmt">Desired depth format of the rendertarget</param>
		bool IsDeviceMultiSampleOK(
			SharpDX.Direct3D9.Format depthFmt,
			SharpDX.Direct3D9.Format backBufferFmt,
			SharpDX.Direct3D9.MultisampleType multisampleType,
			out int qualityLevels,
			SharpDX.Direct3D9.Direct3D d3d
			)
		{
			//Determine the display adapter
			SharpDX.Direct3D9.AdapterInformation information = null;
			foreach (SharpDX.Direct3D9.AdapterInformation i in d3d.Adapters)
			{
				if (i.Adapter == 0)
				{
					information = i;
					break;
				}
			}

			SharpDX.Result result;
			qualityLevels = 1;

			//test back buffer
			if (d3d.CheckDeviceMultisampleType(information.Adapter,
				m_deviceType, backBufferFmt, true, multisampleType,
				out qualityLevels, out result))
			{
				//test depth buffer
				if (d3d.CheckDeviceMultisampleType(information.Adapter,
					m_deviceType, depthFmt, true, multisampleType,
					out qualityLevels, out result))
				{
					return true;
				}
			}
			return false;
		}

		#endregion // Public Methods
	}
}
