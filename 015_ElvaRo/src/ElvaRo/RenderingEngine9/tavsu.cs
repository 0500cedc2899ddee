/*
 * Drives a Direct3D 9 device through SharpDX. It builds compiled shader effects for each effect
 * flag and caches them. Parameter, texture, technique and pass calls go to the active effect held
 * in rbeoc, and transform and material state is mirrored to both the fixed-function device and
 * that effect. A cached effect is rebuilt only when it is missing, disposed, built from different
 * parameters, or built for a smaller intensity resolution than requested. Resizing checks for a
 * lost device before resetting, records a failed reset in rbicr and returns its negation. The
 * stencil helpers draw an object into the stencil buffer and then switch the test to Equal, so
 * later draws are limited to where the object was or was not drawn.
 */
using System;
using System.Threading.Tasks;
using DXENGINE = SharpDX.Direct3D9;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.RenderingEngine9
{
	/// <summary>
	/// DirectX9 Rendering engine for LightningChart.
	/// </summary>
	internal partial class tavsu : RenderingEngineBase
	{
		/// <summary>
		/// Returns the cached effect for the first flag that matches, tested in this order:
		/// BasicEffect, BasicEffectPhong, BlurEffect, IntensityEffect2D, PersistentIntensityEffect,
		/// MultiColorLineEffect. A value with several flags set gets only the first match. Returns
		/// null when rbeou is false or no flag matches. The Tag string is set on every non-null
		/// result so callers can tell the effects apart.
		/// </summary>
		public override object rbqxy(ElvaRo.RenderingDefinitions.EffectFlags EffectType, params int[] Parameters)
		{
			// Stays null for the blur effect, so that effect is compiled with no macros.
			DXENGINE.Macro[] ShaderMacros = null;

			if (!rbeou)
			{
				return null;
			}

			// Basic effect.
			if ((EffectType & ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect) == ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect)
			{
				// Check if we need to build the effect.
				bool NeedToBuildEffect = false;

				// Rebuild when the effect is absent or disposed, or when rbetl reports that the
				// stored parameter set rbeni does not match the new Parameters. In the last case
				// the old effect is disposed and cleared first.
				if (rbenh == null)
					NeedToBuildEffect = true; // Effect not built

				else if (rbenh != null && rbenh.IsDisposed)
					NeedToBuildEffect = true; //Effect has been disposed of

				else if (!rbetl(rbeni, Parameters))
				{
					// Effect was built with different macros.
					rbenh.Dispose();
					rbenh = null;
					NeedToBuildEffect = true;
				}

				if (NeedToBuildEffect)
				{
					// Macros are derived from the caller's parameters by rbetm, and useWpf is true
					// when rbetl judges Parameters to match rbept.
					ShaderMacros = rbetm(Parameters);
					bool useWpf = rbetl(rbept, Parameters);

					// Build it.
					if (rbenh != null)
					{
						rbenh.Dispose();
					}
					// rbetk compiles the effect from the named setup resource with the macros and
					// writes extra results into rbeod and rbenj. The final argument names the
					// vertex shader entry used for this effect.
					rbenh = rbetk(@"/TechStock/DirectX_9/BasicEffectSetups.txt", out rbeod, ShaderMacros, out rbenj, useWpf, "VertexShader_BasicEffectPerspective_2");

					// The parameters are remembered for the comparison on the next call. When
					// useWpf holds, rbept is stored instead, so later calls are compared against
					// that set.
					rbeni = Parameters;
					if (useWpf)
					{
						rbeni = rbept;
					}
				}

				// Return it.
				if (rbenh != null)
				{
					rbenh.Tag = "BasicEffect";
				}
				return rbenh;
			}

			// Basic phong effect.
			if ((EffectType & ElvaRo.RenderingDefinitions.EffectFlags.BasicEffectPhong)
				== ElvaRo.RenderingDefinitions.EffectFlags.BasicEffectPhong)
			{
				// Check if we need to build the effect.
				bool NeedToBuildEffect = false;

				// Same rebuild rules as the basic effect, with rbeno as the stored parameter set
				// and rbepu as the alternative set.
				if (rbenm == null)
					NeedToBuildEffect = true; // Effect not built

				else if (rbenm != null && rbenm.IsDisposed)
					NeedToBuildEffect = true; //Effect has been disposed of

				else if (!rbetl(rbeno, Parameters))
				{
					// Effect was built with different macros.
					rbenm.Dispose();
					rbenm = null;
					NeedToBuildEffect = true;
				}

				if (NeedToBuildEffect)
				{
					ShaderMacros = rbetm(Parameters);
					bool useWpf = rbetl(rbepu, Parameters);
					// Build it.
					if (rbenm != null)
					{
						rbenm.Dispose();
					}
					rbenm = rbetk(@"/TechStock/DirectX_9/BasicEffectPhongSetups.txt", out rbeod, ShaderMacros, out rbenn, useWpf, "VertexShader_BasicEffectPerspectivePhong_2");
					// rbeno holds the parameters this effect was built with, or rbepu when useWpf
					// was chosen.
					rbeno = Parameters;
					if (useWpf)
					{
						rbeno = rbepu;
					}
				}
				// Return it.
				if (rbenm != null)
				{
					rbenm.Tag = "BasicEffectPhong";
				}
				return rbenm;
			}

			// Blur effect.
			if ((EffectType & ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect) == ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect)
			{
				bool NeedToBuildEffect = false;

				// The blur effect has no parameter comparison, so once built it is reused until it
				// is disposed. Its useWpf argument is always true.
				if (rbenk == null)
					NeedToBuildEffect = true; // Effect not built

				else if (rbenk != null && rbenk.IsDisposed)
					NeedToBuildEffect = true; //Effect has been disposed of

				if (NeedToBuildEffect)
				{
					// Build it.
					if (rbenk != null)
					{
						rbenk.Dispose();
					}
					rbenk = rbetk(@"/TechStock/DirectX_9/EffectSetups_BlurEffect.txt", out rbeod, ShaderMacros, out rbenl, true, "VertexShader");
				}

				// Return it.
				if (rbenk != null)
				{
					rbenk.Tag = "BlurEffectVectorOrPhong";
				}
				return rbenk;
			}

			// Intensity effect for 2D.
			if ((EffectType & ElvaRo.RenderingDefinitions.EffectFlags.IntensityEffect2D) == ElvaRo.RenderingDefinitions.EffectFlags.IntensityEffect2D)
			{
				// Parameters must hold at least one element here, otherwise indexing throws. The
				// first element is the requested intensity resolution.
				int IntensityResolution = Parameters[0];

				// Check if we need to build the effect.
				bool NeedToBuildEffect = false;

				// A cached effect is rebuilt only when its stored resolution rbenr is smaller than
				// the request. For example, cached 64 and requested 32 reuses the effect, while
				// requested 128 disposes and rebuilds it.
				if (rbenp == null)
					NeedToBuildEffect = true; // Effect not built

				else if (rbenp != null && rbenp.IsDisposed)
					NeedToBuildEffect = true; //Effect has been disposed of

				else if (rbenr < IntensityResolution)
				{
					// Effect must be rebuilt, since it has too small resolution.
					rbenp.Dispose();
					rbenp = null;
					NeedToBuildEffect = true;
				}

				if (NeedToBuildEffect)
				{
					ShaderMacros = new DXENGINE.Macro[2];
					ShaderMacros[0].Name = "cv_iContourCount";
					ShaderMacros[0].Definition = IntensityResolution.ToString();
					ShaderMacros[1].Name = "TEXT";
					// The register number is offset by 14 from the resolution. For example,
					// resolution 2 gives the text "register(s16".
					ShaderMacros[1].Definition = "register(s" + (14 + IntensityResolution).ToString();
					// When rbepv is at least the requested resolution, the effect is built in the
					// useWpf mode and rbenr records rbepv instead of the request. For example,
					// rbepv 256 and request 100 stores 256, so a later request of 200 reuses the
					// effect.
					bool useWpf = rbepv >= IntensityResolution;
					// Build it.
					if (rbenp != null)
					{
						rbenp.Dispose();
					}
					rbenp = rbetk(
						@"/TechStock/DirectX_9/EffectSetups_DynamicColorEffect_Intensity_2D.txt",
						out rbeod, ShaderMacros, out rbenq, useWpf, tawgm.rbqwg(9234));

					// store the maximum size.
					rbenr = IntensityResolution;
					if (useWpf)
						rbenr = rbepv;
				}

				// Return it.
				if (rbenp != null)
				{
					rbenp.Tag = "DynamicColorEffect_Intensity_2D";
				}

				return rbenp;
			}


			// Persistent 2D Intensity effect.
			if ((EffectType & ElvaRo.RenderingDefinitions.EffectFlags.PersistentIntensityEffect) == ElvaRo.RenderingDefinitions.EffectFlags.PersistentIntensityEffect)
			{
				// Persistent variant with the same rules as the 2D intensity effect, using rbenu
				// as the stored resolution and rbepw as the alternative capacity.
				int IntensityResolution = Parameters[0];

				// Check if we need to build the effect.
				bool NeedToBuildEffect = false;

				if (rbens == null)
					NeedToBuildEffect = true; // Effect not built

				else if (rbens != null && rbens.IsDisposed)
					NeedToBuildEffect = true; //Effect has been disposed of

				else if (rbenu < IntensityResolution)
				{
					// Effect must be rebuilt, since it has too small resolution.
					rbens.Dispose();
					rbens = null;
					NeedToBuildEffect = true;
				}

				if (NeedToBuildEffect)
				{
					ShaderMacros = new DXENGINE.Macro[2];
					ShaderMacros[0].Name = "cv_iContourCount";
					ShaderMacros[0].Definition = IntensityResolution.ToString();
					ShaderMacros[1].Name = "TEXT";
					// The register offset here is 7, so resolution 2 gives "register(s9".
					ShaderMacros[1].Definition = "register(s" + (7 + IntensityResolution).ToString();
					bool useWpf = rbepw >= IntensityResolution;

					// Build it.
					if (rbens != null)
					{
						rbens.Dispose();
					}
					rbens = rbetk(
						@"/TechStock/DirectX_9/EffectSetups_DynamicColorEffect_Intensity_2D_Row_Render.txt",
						out rbeod, ShaderMacros, out rbent, useWpf, tawgm.rbqwg(9186));

					// store the maximum size.
					rbenu = IntensityResolution;
					if (useWpf)
						rbenu = rbepw;
				}

				// Return it.
				if (rbens != null)
				{
					rbens.Tag = "DynamicColorEffect_Intensity_2D_Persistent";
				}
				return rbens;
			}

			// 2D Effect with MultipleColor.
			if ((EffectType & ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect) == ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect)
			{
				// Multi-line variant with the same resolution rules, using rbenx and rbepx. Its
				// register offset is 26, so resolution 2 gives "register(s28".
				int IntensityResolution = Parameters[0];

				// Check if we need to build the effect.
				bool NeedToBuildEffect = false;

				if (rbenv == null)
					NeedToBuildEffect = true; // Effect not built

				else if (rbenv != null && rbenv.IsDisposed)
					NeedToBuildEffect = true; //Effect has been disposed of

				else if (rbenx < IntensityResolution)
				{
					// Effect must be rebuilt, since it has too small resolution.
					rbenv.Dispose();
					rbenv = null;
					NeedToBuildEffect = true;
				}

				if (NeedToBuildEffect)
				{
					ShaderMacros = new DXENGINE.Macro[2];
					ShaderMacros[0].Name = "cv_iContourCount";
					ShaderMacros[0].Definition = IntensityResolution.ToString();
					ShaderMacros[1].Name = "TEXT";
					ShaderMacros[1].Definition = "register(s" + (26 + IntensityResolution).ToString();
					bool useWpf = rbepx >= IntensityResolution;

					// Build it.
					if (rbenv != null)
					{
						rbenv.Dispose();
					}
					rbenv = rbetk(
						@"/TechStock/DirectX_9/EffectSetups_DynamicColorEffect_Multiple_Line_2D.txt",
						out rbeod, ShaderMacros, out rbenw, useWpf, tawgm.rbqwg(8355));

					// store the maximum size.
					rbenx = IntensityResolution;
					if (useWpf)
						rbenx = rbepx;
				}

				// Return it.
				if (rbenv != null)
				{
					rbenv.Tag = "DynamicColorEffect_Multiple_Line_2D";
				}
				return rbenv;
			}

			// No match.
			return null;
		}


		// Begins effect.
		public override void rbqxz()
		{
			// This wrapper and the pass and technique wrappers below do nothing when no effect is
			// active in rbeoc.
			if (rbeoc != null)
				rbeoc.Begin();
		}

		// Ends effect.
		public override void rbqya()
		{
			if (rbeoc != null)
				rbeoc.End();
		}


		// Begins pass.
		public override void rbqyb(int PassToBegin)
		{
			if (rbeoc != null)
				rbeoc.BeginPass(PassToBegin);
		}

		// Ends pass.
		public override void rbqyc()
		{
			if (rbeoc != null)
				rbeoc.EndPass();
		}


		// Changes the effect technique.
		public override void rbqyd(string TechniqueName)
		{
			if (rbeoc != null)
			{
				// Looks up the technique handle by name on the active effect and makes it current.
				DXENGINE.EffectHandle ToTechnique = rbeoc.GetTechnique(TechniqueName);
				rbeoc.Technique = ToTechnique;
			}
		}

		public override void rbqye(string strParameter, SharpDX.Matrix param)
		{
			if (rbeoc != null)
			{
				rbeoc.SetValue<SharpDX.Matrix>(strParameter, param);
			}
			// These two names are cached even when no effect is active. rbqyg later combines them
			// when it pushes make2Dmatrix.
			if (strParameter == "make2Dmatrix")
			{
				rbics = param;
			}
			else if (strParameter == "matrixViewP")
			{
				rbemh = param;
			}
		}

		public override void rbqye(string strParameter, SharpDX.Vector3 param)
		{
			if (rbeoc != null)
			{
				rbeoc.SetValue<SharpDX.Vector3>(strParameter, param);
			}
		}

		public override void rbqye(string strParameter, float param)
		{
			if (rbeoc != null)
			{
				rbeoc.SetValue(strParameter, param);
			}
		}

		public override void rbqye(string strParameter, bool param)
		{
			// multipleColor is not forwarded as a boolean. It switches the two line-count
			// parameters between their remembered values rbeqm and rbeqn and zero.
			if (strParameter == "multipleColor")
			{
				if (param == true)
				{
					rbqye("maxMultipleLineCount", rbeqm);
					rbqye("maxMultipleLineCount_2", rbeqn);
				}
				else
				{
					// These calls go through the int overload, which also stores the zeros into
					// rbeqm and rbeqn. A later enable therefore sends zero until new counts are
					// set.
					rbqye("maxMultipleLineCount", 0);
					rbqye("maxMultipleLineCount_2", 0);
				}
				return;
			}
			if (rbeoc != null)
			{
				rbeoc.SetValue(strParameter, param);
			}
		}

		public override void rbqye(string strParameter, int param)
		{
			// The two line-count names are remembered before forwarding, so the multipleColor
			// switch can restore them.
			if (strParameter == "maxMultipleLineCount")
			{
				rbeqm = param;
			}

			else if (strParameter == "maxMultipleLineCount_2")
			{
				rbeqn = param;
			}

			if (rbeoc != null)
			{
				rbeoc.SetValue(strParameter, param);
			}
		}

		public override void rbqye(string strParameter, SharpDX.Color4 param)
		{
			if (rbeoc != null)
			{
				rbeoc.SetValue<SharpDX.Color4>(strParameter, param);
			}
		}

		public override void rbqye<T>(string strParameter, T param)
		{
			if (rbeoc != null)
			{
				rbeoc.SetValue<T>(strParameter, param);
			}
		}

		// Changes the texture of the effect.
		public override void rbeqw(string Parameter, int TextureID)
		{
			if (rbeoc != null)
			{
				// A negative id unbinds the texture parameter. Otherwise the texture is resolved
				// through rbhoj.rbhzr and its rbfbk texture is bound.
				if (TextureID < 0)
					rbeoc.SetTexture(Parameter, null);
				else
					rbeoc.SetTexture(Parameter, (rbhoj.rbhzr(TextureID) as tavtc).rbfbk);
			}
		}

		private void rbeqw(string strParameter, DXENGINE.Texture texture)
		{
			if (rbeoc != null)
			{
				rbeoc.SetTexture(strParameter, texture);
			}
		}

		// Commits changes.
		public override void rbqyf()
		{
			if (rbeoc != null)
				rbeoc.CommitChanges();
		}

		/// <summary>
		/// Sets multisample antialias state.
		/// </summary>
		/// <param name="Enable">Enables multisample antialias.</param>
		public override void rbhnn(bool Enable)
		{
			if (rbeph != null)
			{
				bool CurrentSetting = m_AntiAliasState == RenderingEngineBase.jjbmg.rbiho;
				// The device state is sent only when the requested value differs from the recorded
				// one or the state is still jjbmh. For example, if the state is rbiho and Enable
				// is true, no call is made. The state is recorded afterwards either way.
				if (Enable != CurrentSetting || m_AntiAliasState == RenderingEngineBase.jjbmg.jjbmh)
				{
					this.rbeph.SetRenderState(DXENGINE.RenderState.MultisampleAntialias, Enable);
				}

				m_AntiAliasState = Enable ? RenderingEngineBase.jjbmg.rbiho : RenderingEngineBase.jjbmg.jjbmj;
			}
		}


		/// <summary>
		/// Sets view matrix state.
		/// </summary>
		/// <param name="eState">Parameter that determines which matrix will be altered</param>
		/// <param name="matrix">Matrix which will be set.</param>
		public override void rbqyg(tavve eState, SharpDX.Matrix matrix)
		{
			// The tavve value converts to a Direct3D transform state, which is set on the
			// fixed-function device first.
			DXENGINE.TransformState eTransformState = eState;

			this.rbeph.SetTransform(eTransformState, matrix);

			// Store the matrix.
			switch (eTransformState)
			{
				case DXENGINE.TransformState.View:

					rbemi = matrix;
					rbemk = true;

					break;

				case DXENGINE.TransformState.Projection:

					rbemj = matrix;
					rbeml = true;

					break;


				case DXENGINE.TransformState.World:

					rbemh = matrix;
					rbemm = true;
					break;
			}

			// Check if we need to update particular effect.
			if (rbeoc != null && rbemk &&
				rbeml && rbemm)
			{
				// Only after all three matrices have been set at least once does the active effect
				// receive make2Dmatrix as world times the cached rbics, and matrixViewP as the
				// world matrix.
				rbeoc.SetValue<SharpDX.Matrix>("make2Dmatrix", rbemh * rbics);
				rbeoc.SetValue<SharpDX.Matrix>("matrixViewP", rbemh);
			}
		}


		/// <summary>
		/// Sets up data format.
		/// </summary>
		/// <param name="UseNormals">Sets flat shading if true, Gouraud shading otherwise.</param>
		public override void rbqyh(bool UseNormals)
		{
			rbeph.VertexFormat = DXENGINE.VertexFormat.Position | DXENGINE.VertexFormat.Normal | DXENGINE.VertexFormat.Diffuse;
			// In Direct3D 9, assigning a vertex declaration replaces the vertex format set just
			// before, so the device uses rbeok.
			rbeph.VertexDeclaration = rbeok;

			rbeph.SetRenderState<DXENGINE.Cull>(DXENGINE.RenderState.CullMode, DXENGINE.Cull.Counterclockwise);

			// True selects flat shading and false selects Gouraud, with counterclockwise culling
			// in both cases.
			if (UseNormals)
			{
				rbeph.SetRenderState<DXENGINE.ShadeMode>(DXENGINE.RenderState.ShadeMode, DXENGINE.ShadeMode.Flat);
			}
			else
			{
				rbeph.SetRenderState<DXENGINE.ShadeMode>(DXENGINE.RenderState.ShadeMode, DXENGINE.ShadeMode.Gouraud);
			}
		}

		/// <summary>
		/// Resets device to fit new width or height.
		/// </summary>
		/// <param name="iNewWidth">New width of the back buffer.</param>
		/// <param name="iNewHeight">New height of the back buffer.</param>
		/// <param name="blDiscardCurrent">True if current backbuffer should not be stored.</param>
		/// <returns></returns>
		public override bool rbqyi(int iNewWidth, int iNewHeight, bool blDiscardCurrent)
		{
			// rbene is released before any reset attempt, whether or not the reset goes ahead.
			if (rbene != null)
			{
				rbene.Dispose();
				rbene = null;
			}
			if (rbeph != null)
			{
				// Reset is skipped when a previous reset already failed (rbicr) or when discarding
				// on a reference device. Both cases call rbesx(true) instead.
				bool nonTest = blDiscardCurrent && rbemt == DXENGINE.DeviceType.Reference;
				if (!rbicr && !nonTest)
				{
					if (m_bIsWPFControl)
					{
						// When rbepi is set, the device is treated as DeviceEx and checked with
						// CheckDeviceState. Otherwise TestCooperativeLevel is used.
						if (rbepi)
						{
							if ((rbeph as DXENGINE.DeviceEx).CheckDeviceState(rbepf) ==
									DXENGINE.DeviceState.DeviceLost)
							{
								// rbicr is false inside this branch, so a lost device returns true
								// at once and leaves the sizes unchanged for a later attempt.
								return !rbicr;
							}
						}
						else
						{
							if (rbeph.TestCooperativeLevel() == DXENGINE.ResultCode.DeviceLost.Result)
							{
								return !rbicr;
							}
						}
					}
					else
					{
						if (rbeph.TestCooperativeLevel() == DXENGINE.ResultCode.DeviceLost.Result)
						{
							return !rbicr;
						}
					}
					// Update the size.
					m_iBackBufferW = iNewWidth;
					m_iBackBufferH = iNewHeight;
					rbeov.BackBufferWidth = iNewWidth;
					rbeov.BackBufferHeight = iNewHeight;

					// Separate routines run before and after Reset depending on m_bIsWPFControl,
					// and rbesz runs once the reset succeeds.
					if (m_bIsWPFControl)
					{
						rbesu();
					}
					else
					{
						rbest();
					}
					// Try to reset the device.
					try
					{
						rbeph.Reset(rbeov);
						if (m_bIsWPFControl)
						{
							rbesv();
						}
						else
						{
							rbetb();
						}
						rbesz();
					}
					catch (Exception)
					{
						// Save the state.
						rbicr = true;
						// A failed reset marks the device as failed, calls rbest and rbesx(true),
						// and makes the method return false.
						rbest();
						rbesx(true);
					}
				}
				else
				{
					rbesx(true);
				}
			}

			return !rbicr;
		}

		public override void rbqyj(ref uint puiAntiAliasFactor)
		{
			// rbesy computes the factor actually used from rbeow and the requested value, and also
			// writes rbeng. The chosen factor is returned to the caller through the ref parameter.
			puiAntiAliasFactor = rbesy(rbeow, puiAntiAliasFactor, out rbeng);
			m_uiAntiAliasFactor = puiAntiAliasFactor;
			rbesx(true);
		}

		public override void rbqyk(bool VSync)
		{
			// rbesx(true) runs after the setting is stored so the change takes effect.
			m_bVSync = VSync;
			rbesx(true);
		}

		public override void rblnf(tavvc quality)
		{
			// Fonts are rebuilt through rbequ once the new quality is stored.
			m_fontsQuality = quality;
			rbequ();
		}

		public override void rbqyl(int Stage, int TextureID)
		{
			if (rbeph != null)
			{
				// A negative id clears the stage. An id that does not resolve to a tavtc also
				// clears it.
				if (TextureID < 0)
				{
					rbeph.SetTexture(Stage, null);
					return;
				}
				tavtc texture = rbhoj.rbhzr(TextureID) as tavtc;
				if (texture != null)
				{
					// With an active effect, the texture is bound to a named effect parameter and
					// Stage is ignored. Without one, it goes to the device stage given.
					if (rbeoc != null)
					{
						rbeoc.SetTexture(tawgm.rbqwg(14968), texture.rbfbk);
						if (texture.rbiin != null)
						{
							// When rbiin is present, rberq prepares rbeqc, which is bound as a
							// second texture. It goes to a named effect parameter, or to device
							// stage 1 without an effect.
							rberq(texture);
							rbeoc.SetTexture(tawgm.rbqwg(14854), rbeqc);
							return;
						}
					}
					else
					{
						rbeph.SetTexture(Stage, texture.rbfbk);
						if (texture.rbiin != null)
						{
							rberq(texture);
							rbeph.SetTexture(1, rbeqc);
							return;
						}
					}
				}
				else
				{
					rbeph.SetTexture(Stage, null);
				}
			}
		}

		public override void rbmko(RenderingEngineBase.jjbmh info)
		{
			DXENGINE.Material material = default(DXENGINE.Material);
			// Byte channels are scaled to 0 to 1 by dividing by 255. For example, 128 becomes
			// about 0.502.
			material.Ambient = new SharpDX.Mathematics.Interop.RawColor4(info.rbgzq.R / 255f, info.rbgzq.G / 255f, info.rbgzq.B / 255f, info.rbgzq.A / 255f);
			material.Diffuse = new SharpDX.Mathematics.Interop.RawColor4(info.rbgzr.R / 255f, info.rbgzr.G / 255f, info.rbgzr.B / 255f, info.rbgzr.A / 255f);
			material.Emissive = new SharpDX.Mathematics.Interop.RawColor4(info.rbihq.R / 255f, info.rbihq.G / 255f, info.rbihq.B / 255f, info.rbihq.A / 255f);
			material.Specular = new SharpDX.Mathematics.Interop.RawColor4(info.rbgzs.R / 255f, info.rbgzs.G / 255f, info.rbgzs.B / 255f, info.rbgzs.A / 255f);
			material.Power = info.rbihr;

			this.rbeph.Material = material;

			// Diffuse, specular and power are also sent to the active effect so shader and
			// fixed-function lighting match.
			if (rbeoc != null)
			{
				rbeoc.SetValue<SharpDX.Mathematics.Interop.RawColor4>("LC_DiffuseColor", material.Diffuse);
				rbeoc.SetValue<SharpDX.Mathematics.Interop.RawColor4>("LC_SpecularColor", material.Specular);
				rbeoc.SetValue("LC_SpecularSharpness", material.Power);
			}

		}


		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Runs only when disposing. The active effect has its textures unbound, with any
				// exception ignored, and its technique cleared before Dispose.
				rbesw();

				if (rbeoc != null)
				{
					if (!rbeoc.IsDisposed)
					{
						// Avoid locked Direct3D9 Surface textures
						try
						{
							rbeoc.SetTexture("tex16", null);
							rbeoc.SetTexture("texIntensity", null);
						}
						catch { }

						// The technique is cleared while the native effect still exists.
						rbeoc.Technique = null;
						rbeoc.Dispose();
					}
				}
				if (rbepo != null)
				{
					rbepo.Dispose();
				}
			}

			// Every field is nulled after base disposal, whether or not disposing is true.
			base.Dispose(disposing);
			m_uiFrameCount = 0;
			rbeoc = null;
			rbepo = null;
			rbenb = null;
			rbenc = null;
			rbend = null;
			rbepa = null;
			rbene = null;
			rbemy = null;
			rbena = null;
			rbemr = null;
			rbeof = null;
			rbeog = null;
			rbeoh = null;
			rbeoi = null;
			rbeoj = null;
			rbeom = null;
			rbeon = null;
			rbeok = null;
			rbeol = null;
			rbeoo = null;
			rbeop = null;
			rbeoq = null;
			rbeor = null;
			rbeos = null;
			rbenh = null;
			rbenm = null;
			rbenk = null;
			rbenp = null;
			rbens = null;
			rbenv = null;
			rbeqa = null;
			rbepb = null;
			rbepc = null;
			rbemo = null;
			rbemp = null;
			rbemg = null;
		}

		/// <summary>
		/// Sets the scissor rectangle to use
		/// </summary>
		/// <param name="Rect"></param>
		public override void rbhmv(ElvaRo.RenderingDefinitions.RectangleRD Rect)
		{
			// Each value is rounded by adding 0.5 and truncating, and a negative origin is clamped
			// to 0. For example, X 10.4 and Width 2000 with a back buffer 1920 wide gives x 10 and
			// width 1910, so the right edge is 1920.
			int iXpos = (int)(Rect.X + 0.5f);
			if (iXpos < 0)
			{
				iXpos = 0;
			}
			int iYpos = (int)(Rect.Y + 0.5f);
			if (iYpos < 0)
			{
				iYpos = 0;
			}
			int iWidth = (int)(Rect.Width + 0.5f);
			if (iWidth + iXpos > this.m_iBackBufferW)
			{
				iWidth = this.m_iBackBufferW - iXpos;
			}
			int iHeight = (int)(Rect.Height + 0.5f);
			if (iHeight + iYpos > this.m_iBackBufferH)
			{
				iHeight = this.m_iBackBufferH - iYpos;
			}

			if (rbeph != null)
			{
				rbeph.ScissorRect = new SharpDX.Mathematics.Interop.RawRectangle(iXpos, iYpos, iXpos + iWidth, iYpos + iHeight);
				// The rectangle is always assigned, but the scissor test is turned off only when
				// both the width and the height are zero or less.
				if (Rect.Width <= 0 && Rect.Height <= 0)
				{
					rbeph.SetRenderState(DXENGINE.RenderState.ScissorTestEnable, false);
				}
				else
				{
					rbeph.SetRenderState(DXENGINE.RenderState.ScissorTestEnable, true);
				}
			}
		}

		public override ElvaRo.RenderingDefinitions.RectangleRD rbhmu()
		{
			// Rebuilds a rectangle from the device scissor edges, or returns Empty when there is
			// no device.
			if (rbeph != null)
			{
				SharpDX.Mathematics.Interop.RawRectangle Rec = rbeph.ScissorRect;

				return new ElvaRo.RenderingDefinitions.RectangleRD(Rec.Left, Rec.Top, Rec.Right - Rec.Left, Rec.Bottom - Rec.Top);
			}
			return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
		}

		/// <summary>
		/// Renders the object into the stencil buffer and sets the stencil test to its area.
		/// </summary>
		/// <param name="blObject"></param>
		public override void rbhmg(tawbn blObject)
		{
			if (blObject != null)
			{
				// Every pixel the object covers gets stencil value 1 (Always compare, Replace on
				// pass). Depth writes are off meanwhile so the mask does not alter depth.
				rbeph.SetRenderState(DXENGINE.RenderState.StencilEnable, true);
				rbeph.SetRenderState<DXENGINE.Compare>(DXENGINE.RenderState.StencilFunc, DXENGINE.Compare.Always);
				rbeph.SetRenderState(DXENGINE.RenderState.StencilRef, 1);
				rbeph.SetRenderState(DXENGINE.RenderState.StencilMask, -1);
				rbeph.SetRenderState(DXENGINE.RenderState.StencilWriteMask, -1);

				rbeph.SetRenderState<DXENGINE.StencilOperation>(DXENGINE.RenderState.StencilZFail, DXENGINE.StencilOperation.Keep);
				rbeph.SetRenderState<DXENGINE.StencilOperation>(DXENGINE.RenderState.StencilFail, DXENGINE.StencilOperation.Keep);
				rbeph.SetRenderState<DXENGINE.StencilOperation>(DXENGINE.RenderState.StencilPass, DXENGINE.StencilOperation.Replace);


				rbeph.SetRenderState(DXENGINE.RenderState.ZWriteEnable, false);

				// Render here.
				int orgSB = rbepy;
				int orgSD = rbepz;

				rbeta(1, 1, 2);

				rbeph.SetRenderState(DXENGINE.RenderState.SeparateAlphaBlendEnable, false);

				rbhme(blObject);
				rbeph.SetRenderState(DXENGINE.RenderState.ZWriteEnable, true);

				rbeta(1, orgSB, orgSD);



				// Later draws pass only where stencil equals 1, which limits them to the object's
				// area. A failing pixel has its stencil cleared to zero.
				rbeph.SetRenderState<DXENGINE.Compare>(DXENGINE.RenderState.StencilFunc, DXENGINE.Compare.Equal);
				rbeph.SetRenderState<DXENGINE.StencilOperation>(DXENGINE.RenderState.StencilZFail, DXENGINE.StencilOperation.Keep);
				rbeph.SetRenderState<DXENGINE.StencilOperation>(DXENGINE.RenderState.StencilFail, DXENGINE.StencilOperation.Zero);
				rbeph.SetRenderState<DXENGINE.StencilOperation>(DXENGINE.RenderState.StencilPass, DXENGINE.StencilOperation.Keep);
			}
		}

		/// <summary>
		/// Renders the object into the stencil buffer and sets the stencil test to its area.
		/// </summary>
		/// <param name="blObject"></param>
		public override void rbhnq(tawbn blObject)
		{
			if (blObject != null)
			{
				// Render the thing here
				rbeph.SetRenderState(DXENGINE.RenderState.StencilEnable, true);
				rbeph.SetRenderState<DXENGINE.Compare>(DXENGINE.RenderState.StencilFunc, DXENGINE.Compare.Always);
				rbeph.SetRenderState(DXENGINE.RenderState.StencilRef, 1);
				rbeph.SetRenderState(DXENGINE.RenderState.StencilMask, -1);
				rbeph.SetRenderState(DXENGINE.RenderState.StencilWriteMask, -1);


				// Unlike rbhmg, a covered pixel is set to zero. The fail and depth-fail operations
				// stay as they were before this call.
				rbeph.SetRenderState<DXENGINE.StencilOperation>(DXENGINE.RenderState.StencilPass, DXENGINE.StencilOperation.Zero);


				rbeph.SetRenderState(DXENGINE.RenderState.ZWriteEnable, false);

				// Render here.
				int orgSB = rbepy;
				int orgSD = rbepz;

				rbeta(1, 1, 2);
				rbeph.SetRenderState(DXENGINE.RenderState.SeparateAlphaBlendEnable, false);

				rbhme(blObject);
				rbeph.SetRenderState(DXENGINE.RenderState.ZWriteEnable, true);

				rbeta(1, orgSB, orgSD);


				// With the reference still 1 and an Equal test, later draws are excluded from the
				// object's area but pass elsewhere only where stencil already holds 1.
				rbeph.SetRenderState<DXENGINE.Compare>(DXENGINE.RenderState.StencilFunc, DXENGINE.Compare.Equal);
				rbeph.SetRenderState<DXENGINE.StencilOperation>(DXENGINE.RenderState.StencilZFail, DXENGINE.StencilOperation.Keep);
				rbeph.SetRenderState<DXENGINE.StencilOperation>(DXENGINE.RenderState.StencilFail, DXENGINE.StencilOperation.Zero);
				rbeph.SetRenderState<DXENGINE.StencilOperation>(DXENGINE.RenderState.StencilPass, DXENGINE.StencilOperation.Keep);
			}
		}

		/// <summary>
		/// Sets up data.
		/// </summary>
		/// <param name="Vertices"></param>
		/// <param name="color"></param>
		public override void rbqym(float[] Vertices, int[] color)
		{
			SharpDX.Mathematics.Interop.RawVector4[] Vertices2 = new SharpDX.Mathematics.Interop.RawVector4[Vertices.Length];
			//convert to proper format.
			for (int didx = 0; didx < Vertices.Length; ++didx)
			{
				Vertices2[didx].X = Vertices[didx];
			}
			SharpDX.Mathematics.Interop.RawColor4[] colors2 = new SharpDX.Mathematics.Interop.RawColor4[color.Length];
		}

		/// <summary>
		/// Turns off the stencil test.
		/// </summary>
		public override void rbhmk()
		{
			// Undoes the stencil limit set by rbhmg or rbhnq.
			rbeph.SetRenderState(DXENGINE.RenderState.StencilEnable, false);
		}

		/// <summary>
		/// Sets up data with information about the data given in vertices.
		/// </summary>
		/// <param name="Vertices">The rendering data</param>
		public override tawbn rbqyn(PointFloat[] Vertices, ColorRD[] color)
		{
			// Packs the vertices and colors into a xtxwd and creates the result with rbekj set to
			// tavss.rbelu. Null vertices return the result with no vertex data.
			xtxwd SD = new xtxwd();
			SD.rbevy = Vertices;
			SD.color = color;
			tavsr DD = new tavsr(this);
			DD.rbekj = tavss.rbelu;

			if (SD.rbevy != null)
			{
				int iNumVertices = SD.rbevy.Length;

				SD.rbevz = new tavsw[iNumVertices];

				// Fills one rbevz entry per vertex in parallel with SD.rbewa as the per-index
				// body. The array is then stored as it is when rbems is set, or converted through
				// rbetu otherwise.
				Parallel.For(0, iNumVertices, tavrp.rbegm, SD.rbewa);
				if (rbems)
				{
					DD.rbelf = SD.rbevz;
				}
				else
				{
					DD.rbekl = rbetu(SD.rbevz);
				}
			}
			return DD;

		}
	}
}
