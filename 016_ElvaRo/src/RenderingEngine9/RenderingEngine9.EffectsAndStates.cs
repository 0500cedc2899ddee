using System;
using System.ComponentModel;
using System.Drawing;
using SharpDX;
using SharpDX.Direct3D9;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using RenderState = SharpDX.Direct3D9.RenderState;
using Cull = SharpDX.Direct3D9.Cull;
using ShadeMode = SharpDX.Direct3D9.ShadeMode;
using DeviceType = SharpDX.Direct3D9.DeviceType;
namespace ElvaRo.RenderingEngine9
{
	internal partial class RenderingEngine9 : RenderingEngineBase
	{

		#region FX FILES



		/// <summary>
		/// Basic FX-file compilation.
		/// In order to handle different grouping of items in the shader,
		/// the shader code templates are edited according to the flags
		/// set in the first parameter. The "tableAllocCounts" array
		/// further "compiles" the shader according to table allocations.
		/// "tableAllocCounts" must be at least as long as the table
		/// allocation array related to the selected flags, otherwise
		/// some hlsl macros will be unhandled and result in error.
		/// </summary>
		/// <param name="flags">Bit flags indicating which shader to compile and how to compile it.</param>
		/// <param name="tableAllocCounts">Arrays of list len dependent table allocations. Reference counts must be respected and
		/// buffer sizes must have enough space left for new objects. The names of the macros
		/// vary from shader to shader. Each successful CardTable allocation
		/// should be followed by an increment in the appropriate variable.</param>
		/// <returns>Compiled shader or null on failure.</returns>
		public override object LoadEffect(EffectFlags flags, params int[] tableAllocCounts)
		{
			// Do not even try to load shaders if they has not been proven
			// to be compiled at least on Shader Model 3.0 Level
			if (m_bShaderModel3Supported == false)
				return null;

			Macro[] macros = null;

			// Flags are tested in this order and the first match returns, so when several flags
			// are set only the earliest branch is used.
			if((flags & EffectFlags.BasicEffect) == EffectFlags.BasicEffect)
			{
				// Does not recompile unless an allocation has been added
				bool reCompile= false;

				if (m_basicEffect == null)
					reCompile= true;
				else if (m_basicEffect != null && m_basicEffect.IsDisposed)
					reCompile= true;
				else if (!EnoughEffectAllocation(m_basicEffectTableAllocCounts, tableAllocCounts))
				{
					m_basicEffect.Dispose();
					m_basicEffect= null;
					reCompile= true;
				}

				if (reCompile)
				{
					macros = MakeBasicEffectMacros(tableAllocCounts);

					// True when the request fits the precompiled shader's allocation;
					// EffectFromResource is then handed the precompiled resource as well as the
					// source.
					bool allocEnough = EnoughEffectAllocation(PreCompShaderTableAllocsBasicEffect, tableAllocCounts);
					if (m_basicEffect != null)
						m_basicEffect.Dispose();

					m_basicEffect = EffectFromResource("DirectX.Hlsl.BasicEffect.fx",
													out m_strEffectCompileErrors,
													macros,
													out m_basicEffectFxoStream,
													allocEnough,
													"DirectX.PrecompiledEffects.BasicEffect.fxo");

					// Records the allocation the effect was compiled for, so later calls recompile
					// only when a caller asks for more than this.
					m_basicEffectTableAllocCounts = tableAllocCounts;
					// When the request fits the precompiled shader, that larger allocation is
					// recorded instead, so requests up to its size reuse the effect without
					// recompiling.
					if (allocEnough)
						m_basicEffectTableAllocCounts = PreCompShaderTableAllocsBasicEffect;
				}

				// The tag names the source file of the returned effect; it is set even when no
				// recompile happened.
				if (m_basicEffect != null)
					m_basicEffect.Tag = "BasicEffect.fx";

				return m_basicEffect;
			}

			if((flags & EffectFlags.BasicEffectPhong) == EffectFlags.BasicEffectPhong)
			{
				// Phong lighting model
				// Does not recompile unless an allocation has been added
				bool reCompile= false;

				if (m_basicEffectPhong == null)
					reCompile= true;
				else if (m_basicEffectPhong != null && m_basicEffectPhong.IsDisposed)
					reCompile= true;
				else if (!EnoughEffectAllocation(m_basicEffectPhongTableAllocCounts, tableAllocCounts))
				{
					m_basicEffectPhong.Dispose();
					m_basicEffectPhong= null;
					reCompile= true;
				}

				if (reCompile)
				{
					macros = MakeBasicEffectMacros(tableAllocCounts);

					bool allocEnough = EnoughEffectAllocation(PreCompShaderTableAllocsBasicEffectPhong, tableAllocCounts);
					if (m_basicEffectPhong != null)
						m_basicEffectPhong.Dispose();
					
					m_basicEffectPhong = EffectFromResource("DirectX.Hlsl.BasicEffectPhong.fx",
													out m_strEffectCompileErrors,
													macros,
													out m_basicEffectPhongFxoStream,
													allocEnough,
													"DirectX.PrecompiledEffects.BasicEffectPhong.fxo");

					m_basicEffectPhongTableAllocCounts = tableAllocCounts;
					if (allocEnough)
						m_basicEffectPhongTableAllocCounts = PreCompShaderTableAllocsBasicEffectPhong;
				}

				if (m_basicEffectPhong != null)
					m_basicEffectPhong.Tag = "BasicEffectPhong.fx";

				return m_basicEffectPhong;
			}

			if((flags & EffectFlags.BlurEffect) == EffectFlags.BlurEffect)
			{
				bool reCompile= false;

				if (m_blurEffect == null)
					reCompile= true;
				else if (m_blurEffect != null && m_blurEffect.IsDisposed)
					reCompile= true;

				if (reCompile)
				{
					if (m_blurEffect != null)
						m_blurEffect.Dispose();

					// The blur effect takes no table counts; macros is still null at this point
					// and the precompiled resource is always allowed.
					m_blurEffect = EffectFromResource("DirectX.Hlsl.BlurEffect.fx",
													out m_strEffectCompileErrors,
													macros,
													out m_blurEffectFxoStream,
													true,
													"DirectX.PrecompiledEffects.BlurEffect.fxo");
				}

				if (m_blurEffect != null)
					m_blurEffect.Tag = "BlurEffect.fx";

				return m_blurEffect;
			}

			if((flags & EffectFlags.IntensityEffect2D) == EffectFlags.IntensityEffect2D)
			{
				// Only the first element is read here, so callers must pass at least one count or
				// this throws.
				int count = tableAllocCounts[0];
				bool reCompile= false;

				if (m_intensityEffect2D == null)
					reCompile= true;
				else if (m_intensityEffect2D != null && m_intensityEffect2D.IsDisposed)
					reCompile= true;
				else if (m_intensityEffectTableAllocCount < count)
				{
					m_intensityEffect2D.Dispose();
					m_intensityEffect2D= null;
					reCompile= true;
				}

				if (reCompile)
				{
					macros = new Macro[2];
					macros[0].Name = "CONTOUR_ENTRY_COUNT";
					macros[0].Definition = count.ToString();
					macros[1].Name = "CONTOUR_ENTRY_COLOR_REG_START";
					// The colour table's constant registers start right after the 14 fixed
					// constants and the count entries, so with count 4 the colours begin at c18;
					// changing the shader's fixed constants means changing this offset.
					macros[1].Definition = "c" + (14 + count).ToString();	// 14 constants to shader

					bool allocEnough = (PreCompShaderAllocIntensity2DEffect >= count);
					if (m_intensityEffect2D != null)
						m_intensityEffect2D.Dispose();

					m_intensityEffect2D = EffectFromResource("DirectX.Hlsl.IntensityEffect2D.fx",
															out m_strEffectCompileErrors,
															macros,
															out m_intensityEffect2DFxoStream,
															allocEnough,
															"DirectX.PrecompiledEffects.IntensityEffect2D.fxo");
					m_intensityEffectTableAllocCount = count;
					if (allocEnough)
						m_intensityEffectTableAllocCount = PreCompShaderAllocIntensity2DEffect;
				}

				if (m_intensityEffect2D != null)
					m_intensityEffect2D.Tag = "IntensityEffect2D.fx";

				return m_intensityEffect2D;
			}

			if((flags & EffectFlags.PersistentIntensityEffect) == EffectFlags.PersistentIntensityEffect)
			{
				int count = tableAllocCounts[0];
				bool reCompile= false;

				if (m_persistentIntensityEffect == null)
					reCompile= true;
				else if (m_persistentIntensityEffect != null && m_persistentIntensityEffect.IsDisposed)
					reCompile= true;
				else if (m_persistentIntensityEffectTableAllocCount < count)
				{
					m_persistentIntensityEffect.Dispose();
					m_persistentIntensityEffect= null;
					reCompile= true;
				}

				if (reCompile)
				{
					macros = new Macro[2];
					macros[0].Name = "CONTOUR_ENTRY_COUNT";
					macros[0].Definition = count.ToString();
					macros[1].Name = "CONTOUR_ENTRY_COLOR_REG_START";
					// This shader has 7 fixed constants before the table, so with count 4 the
					// colours begin at c11.
					macros[1].Definition = "c" + (7 + count).ToString();

					bool allocEnough = (PreCompShaderAllocPersistentIntensityEffect >= count);
					if (m_persistentIntensityEffect != null)
						m_persistentIntensityEffect.Dispose();

					m_persistentIntensityEffect = EffectFromResource("DirectX.Hlsl.PersistentIntensityEffect.fx",
					                                                 out m_strEffectCompileErrors,
					                                                 macros,
					                                                 out m_persistentIntensityEffectFxoStream,
					                                                 allocEnough,
					                                                 "DirectX.PrecompiledEffects.PersistentIntensityEffect.fxo");
					m_persistentIntensityEffectTableAllocCount = count;
					if (allocEnough)
						m_persistentIntensityEffectTableAllocCount = PreCompShaderAllocPersistentIntensityEffect;
				}

				if (m_persistentIntensityEffect != null)
					m_persistentIntensityEffect.Tag = "PersistentIntensityEffect.fx";

				return m_persistentIntensityEffect;
			}

			if((flags & EffectFlags.MultiColorLineEffect) == EffectFlags.MultiColorLineEffect)
			{
				int count = tableAllocCounts[0];
				bool reCompile= false;

				if (m_multiColorLineEffect == null)
					reCompile= true;
				else if (m_multiColorLineEffect != null && m_multiColorLineEffect.IsDisposed)
					reCompile= true;
				else if (m_multiColorLineEffectTableAllocCount < count)
				{
					m_multiColorLineEffect.Dispose();
					m_multiColorLineEffect= null;
					reCompile= true;
				}

				if (reCompile)
				{
					macros = new Macro[2];
					macros[0].Name = "PALETTE_ENTRY_COUNT";
					macros[0].Definition = count.ToString();
					macros[1].Name = "PALETTE_ENTRY_COLOR_REG_START";
					// This shader has 26 fixed constants before the palette, so with count 8 the
					// colours begin at c34.
					macros[1].Definition = "c" + (26 + count).ToString();

					bool allocEnough = (PreCompShaderAllocMultiColorLineEffect >= count);
					if (m_multiColorLineEffect != null)
						m_multiColorLineEffect.Dispose();

					m_multiColorLineEffect = EffectFromResource("DirectX.Hlsl.MultiColorLineEffect.fx",
					                                                 out m_strEffectCompileErrors,
					                                                 macros,
					                                                 out m_multiColorLineFxoStream,
					                                                 allocEnough,
					                                                 "DirectX.PrecompiledEffects.MultiColorLineEffect.fxo");
					m_multiColorLineEffectTableAllocCount = count;
					if (allocEnough)
						m_multiColorLineEffectTableAllocCount = PreCompShaderAllocMultiColorLineEffect;
				}

				if (m_multiColorLineEffect != null)
					m_multiColorLineEffect.Tag = "MultiColorLineEffect.fx";

				return m_multiColorLineEffect;
			}

			return null;
		}


		#endregion



		#region FX FILE STUFF
		/// <summary>
		/// Begin effect.
		/// </summary>
		public override void CurrentEffectBegin()
		{
			if(m_currentEffect != null)
				m_currentEffect.Begin();
		}

		/// <summary>
		/// End effect.
		/// </summary>
		public override void CurrentEffectEnd()
		{
			if(m_currentEffect != null)
				m_currentEffect.End();
		}

		/// <summary>
		/// Begin pass.
		/// </summary>
		/// <param name="pass">Pass.</param>
		public override void CurrentEffectBeginPass(int pass)
		{
			if(m_currentEffect != null)
				m_currentEffect.BeginPass(pass);
		}

		/// <summary>
		/// End pass.
		/// </summary>
		public override void CurrentEffectEndPass()
		{
			if(m_currentEffect != null)
				m_currentEffect.EndPass();
		}

		/// <summary>
		/// Set technique of effect.
		/// </summary>
		/// <param name="technique">Technique to set.</param>
		public override void CurrentEffectSetTechnique(string technique)
		{
			if(m_currentEffect != null)
			{
				EffectHandle techniqueHandle = m_currentEffect.GetTechnique(technique);
				m_currentEffect.Technique = techniqueHandle;
			}
		}

		/// <summary>
		/// Set value to effect.
		/// </summary>
		/// <param name="valueDescription">Value to set.</param>
		/// <param name="value">Value.</param>
		public override void CurrentEffectSetValue(string valueDescription, Matrix value)
		{
			if(m_currentEffect != null)
				m_currentEffect.SetValue<Matrix>(valueDescription, value);
			// Only these two names are mirrored into fields; SetTransform combines the stored
			// fields, so a matrix set under any other name is not reused there.
			if (valueDescription == "WorldViewProjection")
				m_viewAndProjectionMatrix = value;
			else if(valueDescription == "WorldProjection")
				m_worldTransformMatrice = value;
		}

		/// <summary>
		/// Set value to effect.
		/// </summary>
		/// <param name="valueDescription">Value to set.</param>
		/// <param name="value">Value.</param>
		public override void CurrentEffectSetValue(string valueDescription, Vector3 value)
		{
			if(m_currentEffect != null)
				m_currentEffect.SetValue<Vector3>(valueDescription, value);
		}

		/// <summary>
		/// Set value to effect.
		/// </summary>
		/// <param name="valueDescription">Value to set.</param>
		/// <param name="value">Value.</param>
		public override void CurrentEffectSetValue(string valueDescription, float value)
		{
			if(m_currentEffect != null)
				m_currentEffect.SetValue(valueDescription, value);
		}

		/// <summary>
		/// Set value to effect.
		/// </summary>
		/// <param name="valueDescription">Value to set.</param>
		/// <param name="value">Value.</param>
		public override void CurrentEffectSetValue(string valueDescription, bool value)
		{
			// SpecularEnabled is not passed to the effect as a bool; it is emulated by zeroing or
			// restoring the light counts.
			if (valueDescription == "SpecularEnabled")
			{
				if (value)
				{
					// Enable counts previously set
					CurrentEffectSetValue("DirectionalLightCount", m_iEnabledDirectionalLightCount);
					CurrentEffectSetValue("PointLightCount", m_iEnabledPointLightCount);
				}
				else
				{
					// Disable counts
					if(m_currentEffect != null)
					{
						m_currentEffect.SetValue("DirectionalLightCount", 0);
						m_currentEffect.SetValue("PointLightCount", 0);
					}

				}
			}
			else
			{
				if(m_currentEffect != null)
					m_currentEffect.SetValue(valueDescription, value);
			}
		}

		/// <summary>
		/// Set value to effect.
		/// </summary>
		/// <param name="valueDescription">Value to set.</param>
		/// <param name="value">Value.</param>
		public override void CurrentEffectSetValue(string valueDescription, int value)
		{
			// Record light counts before setting
			switch (valueDescription)
			{
				// The counts are stored even when no effect is current, so they can be restored by
				// the SpecularEnabled handling.
				case "DirectionalLightCount":
					m_iEnabledDirectionalLightCount = value;
					break;
				case "PointLightCount":
					m_iEnabledPointLightCount = value;
					break;
			}
			if(m_currentEffect != null)
				m_currentEffect.SetValue(valueDescription, value);

		}

		/// <summary>
		/// Set value to effect.
		/// </summary>
		/// <param name="valueDescription">Value to set.</param>
		/// <param name="value">Value.</param>
		public override void CurrentEffectSetValue(string valueDescription, Color4 value)
		{
			if(m_currentEffect != null)
				m_currentEffect.SetValue<Color4>(valueDescription, value);
		}

		/// <summary>
		/// Set value to effect.
		/// </summary>
		/// <param name="valueDescription">Value to set.</param>
		/// <param name="value">Value.</param>
		public override void CurrentEffectSetValue<T>(string valueDescription, T value)
		{
			if(m_currentEffect != null)
				m_currentEffect.SetValue<T>(valueDescription, value);
		}

		/// <summary>
		/// Set texture to effect.
		/// </summary>
		/// <param name="valueDescription">Texture variable desription in effect.</param>
		/// <param name="texture">Texture to set.</param>
		public override void CurrentEffectSetTexture(string valueDescription, int texture)
		{
			if(m_currentEffect != null)
			{
				// A negative texture index unbinds the texture variable.
				if(texture < 0)
					m_currentEffect.SetTexture(valueDescription, null);
				else
					m_currentEffect.SetTexture(valueDescription, (m_TextureUVContainer.GetItem(texture) as TextureUV).m_texture);
			}
		}

		private void CurrentEffectSetTexture(string valueDescription, Texture texture)
		{
			if(m_currentEffect != null)
			{
				m_currentEffect.SetTexture(valueDescription, texture);
			}
		}

		/// <summary>
		/// Commits changes made to the current effect.
		/// </summary>
		public override void CurrentEffectCommitChanges()
		{
			if(m_currentEffect != null)
				m_currentEffect.CommitChanges();
		}

		#endregion

		#region Anti-Aliasing
		public override void EnableAntiAlias(bool enable)
		{
			if(m_dxDevice != null)
			{
				bool enabled = m_AntiAliasState == AntialiasState.Enabled;

				// The render state is only touched when the setting changes, or once at first use
				// while the state is still unknown.
				if(enable != enabled || m_AntiAliasState == AntialiasState.Uninitialized)
					m_dxDevice.SetRenderState(RenderState.MultisampleAntialias, enable);

				m_AntiAliasState = enable ? AntialiasState.Enabled : AntialiasState.Disabled;
			}
		}
		#endregion anti-aliasing

		#region Transformation

		/// <summary>
		/// Sets the transform matrix.
		/// </summary>
		/// <param name="transformstate">See also <see cref="SharpDX.Direct3D9.TransformState"/>.</param>
		/// <param name="matrix">Transformation matrix.</param>
		public override void SetTransform(ElvaRo.RenderingDefinitions.TransformState transformstate, Matrix matrix)
		{
			// TransformState.Texture1 / TransformState.Texture.7 are texture-related, so they are not handled here
			SharpDX.Direct3D9.TransformState ts = (SharpDX.Direct3D9.TransformState)transformstate;

			// The fixed-function device transform is always set; the effect variables below are
			// only updated once view, projection and world have all been set.
			m_dxDevice.SetTransform(ts, matrix);

			switch(ts)
			{
				case SharpDX.Direct3D9.TransformState.View:
					m_matrixView = matrix;
					m_bVMSet = true;
					break;
				case SharpDX.Direct3D9.TransformState.Projection:
					m_matrixProjection = matrix;
					m_bPMSet = true;
					break;
				case SharpDX.Direct3D9.TransformState.World:
					m_worldTransformMatrice = matrix;
					// transformation is now saved also for effect usage
					m_bWTSet = true;
					break;
			}
			
			if(m_currentEffect != null && m_bVMSet && m_bPMSet && m_bWTSet)
			{
				// The world matrix is multiplied by the matrix stored under WorldViewProjection,
				// not by the view and projection set here.
				m_currentEffect.SetValue<Matrix>("WorldViewProjection", m_worldTransformMatrice*m_viewAndProjectionMatrix);
				m_currentEffect.SetValue<Matrix>("WorldMatrix", m_worldTransformMatrice);
			}

		}

		public override void PrepareFor3D(bool flatShading)
		{
			m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
			m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;
			m_dxDevice.SetRenderState<Cull>(RenderState.CullMode, Cull.Counterclockwise); // The back side of the polygon will be culled, you can only see front side.

			if (flatShading) /* Don't interpolate color components across triangles */
				m_dxDevice.SetRenderState<ShadeMode>(RenderState.ShadeMode, ShadeMode.Flat);
			else /* Interpolate color components across triangles */
				m_dxDevice.SetRenderState<ShadeMode>(RenderState.ShadeMode, ShadeMode.Gouraud);


		}

		#endregion

		#region Methods

		/// <summary>
		/// Resets device.
		/// </summary>
		/// <param name="iWidth">Width of back buffer.</param>
		/// <param name="iHeight">Height of back buffer.</param>
		/// <param name="isXP">RD Initialization has found Windows XP is used as operating system.</param>
		public override bool ResetDevice(int iWidth, int iHeight, bool isXP)
		{
			if (m_textRenderingTextureCollection != null)
			{
				m_textRenderingTextureCollection.Dispose();
				m_textRenderingTextureCollection = null;
			}
			if (m_dxDevice != null)
			{
				// Reference devices on Windows XP are always recreated rather than reset.
				bool isXPSoftwareProcessing = isXP && m_deviceType == DeviceType.Reference;
				if (m_bForceRecreateDeviceOnResize == false && isXPSoftwareProcessing == false)
				{
					if (m_bIsWPFControl == true)
					{
						if (m_bDirect3DIsEx)
						{
							// While the device is lost no reset is tried; the return value reports
							// whether a full recreate is pending.
							if ((m_dxDevice as DeviceEx).CheckDeviceState(m_iPtrWnd) == DeviceState.DeviceLost)
								return !m_bForceRecreateDeviceOnResize;
						}
						else if (m_dxDevice.TestCooperativeLevel() == (SharpDX.Result)SharpDX.Direct3D9.ResultCode.DeviceLost)
							return !m_bForceRecreateDeviceOnResize;
					}
					else
					{
						if (m_dxDevice.TestCooperativeLevel() == (SharpDX.Result)SharpDX.Direct3D9.ResultCode.DeviceLost)
							return !m_bForceRecreateDeviceOnResize;
					}

				
					m_iBackBufferW = iWidth;
					m_iBackBufferH = iHeight;
					m_pp.BackBufferWidth = iWidth;
					m_pp.BackBufferHeight = iHeight;

					// WPF controls only release size-dependent objects; other hosts release and
					// rebuild all device objects around the reset.
					if(m_bIsWPFControl)
						DestroyResizeRelatedObjects();
					else
						DestroyObjects();

					try
					{
						// The reset must follow the release of objects above, since the device
						// cannot be reset while they are still held.
						m_dxDevice.Reset(m_pp);

						if(m_bIsWPFControl)
							CreateResizeRelatedObjects();
						else
							RecreateObjects();

						UpdateRenderStates();
					}
					catch(Exception)
					{
						// After a failed reset every later resize recreates the whole device
						// instead of trying to reset it.
						m_bForceRecreateDeviceOnResize = true;
						DestroyObjects();
						CreateGraphicsDevice(true);
					}
				}
				else
					CreateGraphicsDevice(true);
			}
			// Returns false once the engine has fallen back to recreating the device on resize.
			return !m_bForceRecreateDeviceOnResize;
		}

		/// <summary>
		/// Set antialias factor.
		/// </summary>
		/// <param name="factor">Factor.</param>
		public override void SetAntiAliasFactor(ref uint factor)
		{
			// The requested factor is replaced by one the adapter supports, and the caller sees
			// that value through the ref parameter.
			factor = GetCompatibleAntiAliasFactor(m_D3D, factor, out m_iAntiAliasLevelCount);
			m_uiAntiAliasFactor = factor;
			// Antialiasing and VSync are device creation settings, so changing either recreates
			// the device.
			CreateGraphicsDevice(true);
		}

		/// <summary>
		/// Set VSync.
		/// </summary>
		/// <param name="vSync">VSync.</param>
		public override void SetVSync(bool vSync)
		{
			m_bVSync = vSync;
			CreateGraphicsDevice(true);
		}

		/// <summary>
		/// Set fonts quality.
		/// </summary>
		/// <param name="quality">Quality.</param>
		public override void SetFontsQuality(FontsRenderingQuality quality)
		{
			m_fontsQuality = quality;
			ResetTextRendering();
		}

		public override void SetTexture(int stage, int texture)
		{
			if(m_dxDevice != null)
			{
				if(texture < 0)
					m_dxDevice.SetTexture(stage, null);
				else
				{
					TextureUV tex = m_TextureUVContainer.GetItem(texture) as TextureUV;
					if(tex != null)
					{
						// new effect usage
						if(m_currentEffect != null)
						{
							// With an effect current the texture goes to the effect variables and
							// the stage argument is not used.
							m_currentEffect.SetTexture("BasicTexture", tex.m_texture);
							if(tex.Palette != null)
							{
								SetPaletteFromTexture(tex);
								m_currentEffect.SetTexture("PaletteColorTexture", m_paletteTexture);
							}
						}
						else
						{
							m_dxDevice.SetTexture(stage, tex.m_texture);
							if(tex.Palette != null)
							{
								SetPaletteFromTexture(tex);
								// Without an effect the palette is always bound to stage 1,
								// whatever stage the main texture uses.
								m_dxDevice.SetTexture(1, m_paletteTexture);
							}
						}
					}
					else
						m_dxDevice.SetTexture(stage, null);
				}
			}
		}

		/// <summary>
		/// Set default material.
		/// </summary>
		/// <param name="material">Material.</param>
		public override void SetMaterial(Material material)
		{
			SharpDX.Direct3D9.Material mtrl;
			mtrl = new SharpDX.Direct3D9.Material();
			// Material colours are bytes from 0 to 255 and are scaled to 0..1, so 128 becomes
			// about 0.502.
			mtrl.Ambient = new Color4((float)material.m_ambientColor.R/255.0f,
									  (float)material.m_ambientColor.G/255.0f,
									  (float)material.m_ambientColor.B/255.0f,
									  (float)material.m_ambientColor.A/255.0f);
			mtrl.Diffuse = new Color4((float)material.m_diffuseColor.R/255.0f,
									  (float)material.m_diffuseColor.G/255.0f,
									  (float)material.m_diffuseColor.B/255.0f,
									  (float)material.m_diffuseColor.A/255.0f);
			mtrl.Emissive = new Color4((float)material.m_emissiveColor.R/255.0f,
									  (float)material.m_emissiveColor.G/255.0f,
									  (float)material.m_emissiveColor.B/255.0f,
									  (float)material.m_emissiveColor.A/255.0f);
			mtrl.Specular = new Color4((float)material.m_specularColor.R/255.0f,
									  (float)material.m_specularColor.G/255.0f,
									  (float)material.m_specularColor.B/255.0f,
									  (float)material.m_specularColor.A/255.0f);
			mtrl.Power = material.m_fSpecularPower;

			m_dxDevice.Material = mtrl;

			// Set material also to effect
			if(m_currentEffect != null)
			{
				m_currentEffect.SetValue<SharpDX.Mathematics.Interop.RawColor4>("DiffuseColor", mtrl.Diffuse);
				m_currentEffect.SetValue<SharpDX.Mathematics.Interop.RawColor4>("SpecularColor", mtrl.Specular);
				m_currentEffect.SetValue("SpecularPower", mtrl.Power);

			}
		}
		#endregion

		#region Dispose

		protected override void  Dispose(bool Disposing)
		{

			if(Disposing)
			{
				// Resources are freed before the effect is released.
				FreeResources();
				
				if(m_currentEffect != null)
				{
					if(m_currentEffect.IsDisposed == false)
					{
						// Unbinding textures can fail on a half-released device; such errors are
						// ignored so that disposal continues.
						try
						{
							m_currentEffect.SetTexture("FirstTexture", null);
							m_currentEffect.SetTexture("SecondTexture", null);
						}
						catch
						{
						}
						m_currentEffect.Technique = null;
						m_currentEffect.Dispose();
					}
				}

				if(m_GDIMeasureOnly != null)
					m_GDIMeasureOnly.Dispose();
			}

			// The fields below are cleared whether or not disposing, so the object cannot be used
			// after this call.
			base.Dispose(Disposing);

			
			// cleaning up...
			m_uiFrameCount = 0;
			m_currentEffect = null;

			//FONTS
			m_GDIMeasureOnly = null;

			//DEVICE-SPECIFIC OBJECTS
			m_listDevicesTextures = null;
			m_listDeviceIndexBuffers = null;
			m_listDeviceVertexBuffers = null;

			//DRAWING OBJECTS
			m_dxLine = null;

			//TEXT RENDERING
			m_textRenderingTextureCollection = null;

			//SPRITE OBJECTS
			m_spriteText = null;
			m_spriteTextBatch = null;

			//EFFECT
			m_fontBuffers = null;

			//VERTEX DECLARATIONS
			m_vdColored2DVertex = null;
			m_vdFastColored2DVertex = null;
			m_vdPalettedFastColored2DVertex = null;
			m_vdFastNotColored2DVertexNotTransformed = null;
			m_vdNotColored2DVertexNotTransformed = null;
			m_vdPositionColored = null;
			m_vdPositionValue = null;
			m_vdPositionNormalColored = null;
			m_vdPositionNormalValue = null;
			m_vdTransformedColoredTextured = null;
			m_vdPositionNormalTextured = null;
			m_vdInstanced3DRect = null;
			m_vdPositionPosInsColor = null;
			m_vdPositionPosInsColorTex = null;

			// EFFECT OBJECTS
			m_basicEffect = null;
			m_basicEffectPhong = null;
			m_blurEffect = null;
			m_intensityEffect2D = null;
			m_persistentIntensityEffect = null;
			m_multiColorLineEffect = null;

			//SURFACES
			m_backBufferSurface = null;
			m_surfaceAuxRenderTarget = null;
			m_surfaceAuxDepthStencil = null;

			//PARENT CONTROL
			m_parentControlWinForms = null;
			m_parentControlWPF = null;

			//CHART

			m_chart = null;
		}

		#endregion Dispose

		#region Clipping

		/// <summary>
		/// Set clipping rectangle for stage.
		/// </summary>
		/// <param name="rect">Rectangle.</param>
		public override void SetClipRect(RectangleRD rect)
		{
			// Adding 0.5 before truncation rounds to the nearest pixel for positive values;
			// negative origins are clamped to 0.
			int x = (int)(rect.X + 0.5f);
			if(x < 0)
				x = 0;
			int y = (int)(rect.Y + 0.5f);
			if(y < 0)
				y = 0;

			// width
			int width = (int)(rect.Width + 0.5f);
			// height
			int height = (int)(rect.Height + 0.5f);

			// The width and height are cut so that the rectangle ends at the back buffer edge.
			if(width + x > m_iBackBufferW)
				width = m_iBackBufferW - x;
			if(height + y > m_iBackBufferH)
				height = m_iBackBufferH - y;

			if (m_dxDevice != null)
			{
				m_dxDevice.ScissorRect = new SharpDX.Mathematics.Interop.RawRectangle
				{
					Left = x,
					Right = x + width,
					Bottom = y + height,
					Top = y
				};

                // Scissoring is switched off only when both width and height are zero or less; a
                // rectangle with just one of them zero or less still clips.
                if (rect.Width <= 0 && rect.Height <= 0)
                    m_dxDevice.SetRenderState(RenderState.ScissorTestEnable, false); // no scissor/clipping with w and h <= 0
                else
                    m_dxDevice.SetRenderState(RenderState.ScissorTestEnable, true);  // with scissor/clipping and w and h > 0
			}
		}

		/// <summary>
		/// Get clipping rectangle.
		/// </summary>
		/// <returns>Current clipping rectangle.</returns>
		public override RectangleRD GetClipRect()
		{
			if (m_dxDevice != null)
			{
				var scissorRect = m_dxDevice.ScissorRect;
				return new RectangleRD(
					scissorRect.Left,
					scissorRect.Top,
					(scissorRect.Right - scissorRect.Left),
					(scissorRect.Bottom - scissorRect.Top));
			}
			// Without a device an empty rectangle is returned.
			return RectangleRD.Empty;
		}
		#endregion clipping

		#region Invert
		public override void DrawDataAsStencil(DrawData dd)
		{
			if( dd != null)
			{
				//Use stencil buffer
				m_dxDevice.SetRenderState(RenderState.StencilEnable, true);    // 52 

				//stencil comparison function
				m_dxDevice.SetRenderState(RenderState.StencilFunc, SharpDX.Direct3D9.Compare.Always);  // 56

				// Specifies reference value to place in stencil buffer 
				m_dxDevice.SetRenderState(RenderState.StencilRef, 1);  // D3DRS_STENCILREF     = 57,

				//  Specifies mask that allows any or all of the bits of an stencil buffer entry.
				m_dxDevice.SetRenderState(RenderState.StencilMask, -1);  // D3DRS_STENCILMASK    = 58,

				// specifies which bits of an entry are affected by stencil buffer write operations.
				m_dxDevice.SetRenderState(RenderState.StencilWriteMask, -1);  // D3DRS_STENCILWRITEMASK = 59,

				// 54 stencilFailOperation to if stencilTest fails
				m_dxDevice.SetRenderState(RenderState.StencilFail, SharpDX.Direct3D9.StencilOperation.Keep);  

				// 53 stencilZFailOperation to if stencilTest passes and depthTest fails
				m_dxDevice.SetRenderState(RenderState.StencilZFail, SharpDX.Direct3D9.StencilOperation.Keep);

				// 55 stencilPassOperation to if both tests pass
				m_dxDevice.SetRenderState(RenderState.StencilPass, SharpDX.Direct3D9.StencilOperation.Replace);

				// Disable depth writing.
				m_dxDevice.SetRenderState(RenderState.ZWriteEnable, false);

				// Save blend function states
				int iSourceBlend = m_iSourceBlend;
				// The current blend factors are kept so they can be put back after the stencil
				// pass.
				int iDestinationBlend = m_iDestBlend;

				// Switching blending OFF essentially - changed blend factors should ensure faster operation.
				SetAlphaBlend(1, 1, 2);

				// Disable separate alpha blending.
				m_dxDevice.SetRenderState(RenderState.SeparateAlphaBlendEnable, false);

				// Data can now be drawn either to be match visible with color mask
				// or later matched against hidden color mask.
				DrawWithDrawData(dd);

				// Re-enable depth writing.
				m_dxDevice.SetRenderState(RenderState.ZWriteEnable, true);

				// Restore blend function states.
				SetAlphaBlend(1, iSourceBlend, iDestinationBlend);

				// Draw where stencil equals the reference value.
				m_dxDevice.SetRenderState(RenderState.StencilFunc, Compare.Equal);

				//stencilFailOperation to if stencilTest fails
				m_dxDevice.SetRenderState(RenderState.StencilFail, StencilOperation.Keep);

				//stencilZFailOperation to if stencilTest passes and depthTest fails
				m_dxDevice.SetRenderState(RenderState.StencilZFail, StencilOperation.Zero);

				//stencilPassOperation to if both tests pass
				m_dxDevice.SetRenderState(RenderState.StencilPass, StencilOperation.Keep);
			}
		}
		#endregion
	} // public class RenderingEngine9 : RenderingEngineBase
} // namespace ElvaRo.RenderingEngine9
