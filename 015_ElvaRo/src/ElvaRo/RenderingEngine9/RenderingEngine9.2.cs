/*
 * Implements the Direct3D 9 side of the rendering engine through SharpDX: effect loading, effect
 * parameter forwarding, device state, device reset and disposal. LoadEffect keeps one cached
 * effect per kind and reuses it until it is missing, disposed or sized for smaller tables than a
 * caller asks for. The CurrentEffect* methods forward calls to m_currentEffect and do nothing when
 * it is null. Several setters keep shadow state that other methods read back: light counts cached
 * by the int setter are restored when specular is switched on, and matrices stored by SetTransform
 * and the Matrix setter are combined into the effect's world-view-projection value. ResetDevice,
 * SetAntiAliasFactor and SetVSync go through device reset or recreation, and Dispose frees
 * resources before dropping its field references.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Text;


using SharpDX;
using SharpDX.Diagnostics;
using SharpDX.Mathematics;
using SharpDX.Mathematics.Interop;

using SharpDX.Direct3D9;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

using Device = SharpDX.Direct3D9.Device;
using Resource = SharpDX.Direct3D9.Resource;

namespace ElvaRo.RenderingEngine9
{
	/// <summary>
	/// DirectX9 RenderingEngine.
	/// </summary>
    unsafe internal partial class RenderingEngine9 : RenderingEngineBase
	{
		#region Overrides of RenderingEngineBase

        /// <summary>
        /// Returns the cached effect for the first flag that matches, tested in the order
        /// BasicEffect, BasicEffectPhong, BlurEffect, IntensityEffect2D, PersistentIntensityEffect,
        /// MultiColorLineEffect. If several flags are combined, only the first matching branch
        /// runs, because each branch returns. Returns null when shader model 3 is unavailable, when
        /// no flag matches, or when building the effect yields null. The three intensity and line
        /// branches read tableAllocCounts[0], so they need at least one element.
        /// </summary>
        public override object LoadEffect(EffectFlags flags, params int[] tableAllocCounts)
        {
            // Stays null unless a branch builds its own defines, so the blur effect is compiled
            // with no macros.
            SharpDX.Direct3D9.Macro[] macros = null;
            // No effect is built or returned without shader model 3 support, so callers must
            // handle a null result.
            if(m_bShaderModel3Supported == false)
                return null;

            if ((flags & EffectFlags.BasicEffect) == EffectFlags.BasicEffect)
            {
                // The cached basic effect is rebuilt when it is null, already disposed, or sized
                // for tables smaller than the request.
                bool
                recreateBasicEffect = false;

                if (m_basicEffect == null)
                    recreateBasicEffect = true;
                else if (m_basicEffect != null && m_basicEffect.IsDisposed) 
                    recreateBasicEffect = true;
                else 
                {
                    // The recorded counts are those stored at the last rebuild. If
                    // EnoughEffectAllocation reports that they do not cover the new request, the
                    // effect is disposed first so the rebuild starts from null.
                    if (!EnoughEffectAllocation(m_basicEffectTableAllocCounts, tableAllocCounts))
                    {
                        m_basicEffect.Dispose();
                        m_basicEffect = null;
                        recreateBasicEffect = true;
                    }                    
                }

                if (recreateBasicEffect)
                {
                    // For 'BasicEffect.fx'                    
                    macros = MakeBasicEffectMacros(tableAllocCounts);

                    // This checks whether the precompiled table sizes cover the request. The
                    // result goes to EffectFromResource together with the .fxo resource name.
                    bool enoughAlloc = EnoughEffectAllocation(PreCompShaderTableAllocsBasicEffect, tableAllocCounts);

                    if (m_basicEffect != null)
                        m_basicEffect.Dispose();

                    // Any compile error text is written to m_strEffectCompileErrors, which is
                    // shared by all branches, so it only describes the most recent build.
                    m_basicEffect = EffectFromResource(@"DirectX.Hlsl.BasicEffect.fx",
                        out m_strEffectCompileErrors, macros, out m_basicEffectFxoStream, enoughAlloc, @"DirectX.PrecompiledEffects.BasicEffect.fxo");

                    // Records what this effect can hold for the reuse check on later calls: the
                    // requested counts by default.
                    m_basicEffectTableAllocCounts = tableAllocCounts;

                    if (enoughAlloc)
                    {
                        // When the precompiled tables suffice, their larger sizes are recorded
                        // instead. Later requests up to those sizes then reuse this effect without
                        // a rebuild.
                        m_basicEffectTableAllocCounts = PreCompShaderTableAllocsBasicEffect;
                    }
                }

                // The tag is set on every call, whether or not the effect was rebuilt.
                if (m_basicEffect != null)
                    m_basicEffect.Tag = @"BasicEffect.fx";
                return m_basicEffect;
            }

            // Same rebuild and reuse rules as the basic effect, using the Phong resources and its
            // own recorded counts.
            if ((flags & EffectFlags.BasicEffectPhong) == EffectFlags.BasicEffectPhong)
            {
                bool
                    recreateBasicEffectPhong = false;

                if (m_basicEffectPhong == null)
                    recreateBasicEffectPhong = true;
                else if (m_basicEffectPhong != null && m_basicEffectPhong.IsDisposed) 
                    recreateBasicEffectPhong = true;
                else 
                {
                    // A cached Phong effect whose recorded counts do not cover the request is
                    // disposed and rebuilt.
                    if (!EnoughEffectAllocation(m_basicEffectPhongTableAllocCounts, tableAllocCounts))
                    {
                        m_basicEffectPhong.Dispose();
                        m_basicEffectPhong = null;
                        recreateBasicEffectPhong = true;
                    }
                }

                if (recreateBasicEffectPhong)
                {
                    // For 'BasicEffectPhong.fx'                    
                    macros = MakeBasicEffectMacros(tableAllocCounts);

                    // Compared against the Phong precompiled table sizes rather than the basic
                    // ones.
                    bool enoughAlloc = EnoughEffectAllocation(PreCompShaderTableAllocsBasicEffectPhong, tableAllocCounts);

                    if (m_basicEffectPhong != null)
                        m_basicEffectPhong.Dispose();

                    m_basicEffectPhong = EffectFromResource(@"DirectX.Hlsl.BasicEffectPhong.fx",
                        out m_strEffectCompileErrors, macros, out m_basicEffectPhongFxoStream, enoughAlloc, @"DirectX.PrecompiledEffects.BasicEffectPhong.fxo");

                    // The requested counts are recorded, then replaced by the precompiled sizes
                    // when those are enough.
                    m_basicEffectPhongTableAllocCounts = tableAllocCounts;

                    if (enoughAlloc)
                    {
                        m_basicEffectPhongTableAllocCounts = PreCompShaderTableAllocsBasicEffectPhong;
                    }
                }

                if (m_basicEffectPhong != null)
                    m_basicEffectPhong.Tag = @"BasicEffectPhong.fx";
                return m_basicEffectPhong;
            }

            // The blur effect has no size-dependent tables, so it is rebuilt only when missing or
            // disposed, and tableAllocCounts is ignored.
            if ((flags & EffectFlags.BlurEffect) == EffectFlags.BlurEffect)
            {
                bool
                recreateBlurEffect = false;

                if (m_blurEffect == null)
                    recreateBlurEffect = true;
                else if (m_blurEffect != null && m_blurEffect.IsDisposed)
                    recreateBlurEffect = true;

                if (recreateBlurEffect)
                {
                    // For 'BlurEffect.fx'

                    if (m_blurEffect != null)
                        m_blurEffect.Dispose();

                    // Always passes true as the enough-allocation flag, with the precompiled blur
                    // .fxo name.
                    m_blurEffect = EffectFromResource(@"DirectX.Hlsl.BlurEffect.fx",
                        out m_strEffectCompileErrors, macros, out m_blurEffectFxoStream,
                        true,
                        @"DirectX.PrecompiledEffects.BlurEffect.fxo");
                }

                if (m_blurEffect != null)
                    m_blurEffect.Tag = @"BlurEffect.fx";

                return m_blurEffect;
            }

            // Single-count variant: only tableAllocCounts[0] matters, and reuse is a plain numeric
            // comparison against the recorded count.
            if ((flags & EffectFlags.IntensityEffect2D) == EffectFlags.IntensityEffect2D)
            {
                int
                tableAllocCount = tableAllocCounts[0];

                bool
                    recreateIntensityEffect2D = false;

                if (m_intensityEffect2D == null)
                    recreateIntensityEffect2D = true;
                else if (m_intensityEffect2D != null && m_intensityEffect2D.IsDisposed) 
                    recreateIntensityEffect2D = true;
                else 
                {
                    // A request no larger than the recorded count reuses the effect. For example,
                    // recorded 32 and requested 16 reuses it; requested 40 forces a rebuild.
                    if (m_intensityEffectTableAllocCount < tableAllocCount)
                    {
                        m_intensityEffect2D.Dispose();
                        m_intensityEffect2D = null;
                        recreateIntensityEffect2D = true;
                    }
                }

                if (recreateIntensityEffect2D)
                {
                    // For 'IntensityEffect2D.fx'

                    macros = new SharpDX.Direct3D9.Macro[2];

                    // The table size is injected as a compile-time define, so changing it requires
                    // recompiling the effect.
                    macros[0].Name = "CONTOUR_ENTRY_COUNT";
                    macros[0].Definition = tableAllocCount.ToString();
                    macros[1].Name = "CONTOUR_ENTRY_COLOR_REG_START";
                    // The register name is built from the count. For example, a count of 16 gives
                    // "c" + (14 + 16) = "c30".
                    macros[1].Definition = "c" + (14 + tableAllocCount).ToString();

                    // Enough when the precompiled allocation is at least the requested count.
                    bool enoughAlloc = PreCompShaderAllocIntensity2DEffect >= tableAllocCount;

                    if (m_intensityEffect2D != null)
                        m_intensityEffect2D.Dispose();

                    m_intensityEffect2D = EffectFromResource(@"DirectX.Hlsl.IntensityEffect2D.fx",
                        out m_strEffectCompileErrors, macros, out m_intensityEffect2DFxoStream, enoughAlloc, @"DirectX.PrecompiledEffects.IntensityEffect2D.fxo");

                    // The requested count is recorded, or the larger precompiled allocation when
                    // that suffices, so later smaller or equal requests reuse the effect.
                    m_intensityEffectTableAllocCount = tableAllocCount;

                    if (enoughAlloc)
                    {
                        m_intensityEffectTableAllocCount = PreCompShaderAllocIntensity2DEffect;
                    }
                }

                if (m_intensityEffect2D != null)
                    m_intensityEffect2D.Tag = @"IntensityEffect2D.fx";
                return m_intensityEffect2D;
            }

            // Same scheme as IntensityEffect2D, with its own cached effect, recorded count and
            // precompiled allocation.
            if ((flags & EffectFlags.PersistentIntensityEffect) == EffectFlags.PersistentIntensityEffect)
            {
                int
                tableAllocCount = tableAllocCounts[0];

                bool
                recreatePersistentIntensityEffect = false;

                if (m_persistentIntensityEffect == null)
                    recreatePersistentIntensityEffect = true;
                else if (m_persistentIntensityEffect != null && m_persistentIntensityEffect.IsDisposed) 
                    recreatePersistentIntensityEffect = true;
                else 
                {
                    // Rebuilt only when the request exceeds the recorded count.
                    if (m_persistentIntensityEffectTableAllocCount < tableAllocCount)
                    {
                        m_persistentIntensityEffect.Dispose();
                        m_persistentIntensityEffect = null;
                        recreatePersistentIntensityEffect = true;
                    }
                }

                if (recreatePersistentIntensityEffect)
                {
                    // For 'PersistentIntensityEffect.fx'

                    macros = new SharpDX.Direct3D9.Macro[2];

                    macros[0].Name = "CONTOUR_ENTRY_COUNT";
                    macros[0].Definition = tableAllocCount.ToString();
                    macros[1].Name = "CONTOUR_ENTRY_COLOR_REG_START";
                    // Here the register offset is 7. For example, a count of 16 gives "c23".
                    macros[1].Definition = "c" + (7 + tableAllocCount).ToString();

                    // Enough when PreCompShaderAllocPersistentIntensityEffect is at least the
                    // requested count.
                    bool enoughAlloc = PreCompShaderAllocPersistentIntensityEffect >= tableAllocCount;

                    if (m_persistentIntensityEffect != null)
                        m_persistentIntensityEffect.Dispose();

                    m_persistentIntensityEffect = EffectFromResource(@"DirectX.Hlsl.PersistentIntensityEffect.fx",
                        out m_strEffectCompileErrors, macros, out m_persistentIntensityEffectFxoStream, enoughAlloc, 
                        @"DirectX.PrecompiledEffects.PersistentIntensityEffect.fxo");

                    // The requested count is recorded, then raised to the precompiled allocation
                    // when that is enough.
                    m_persistentIntensityEffectTableAllocCount = tableAllocCount;

                    if (enoughAlloc)
                    {
                        m_persistentIntensityEffectTableAllocCount = PreCompShaderAllocPersistentIntensityEffect;
                    }
                }

                if (m_persistentIntensityEffect != null)
                    m_persistentIntensityEffect.Tag = @"PersistentIntensityEffect.fx";
                return m_persistentIntensityEffect;
            }

			// Same scheme again, but the defines are named for palette entries rather than contour
			// entries.
			if ((flags & EffectFlags.MultiColorLineEffect) == EffectFlags.MultiColorLineEffect)
			{
                int
                tableAllocCount = tableAllocCounts[0];

                bool
                    recreateMultiColorLineEffect = false;

                if (m_multiColorLineEffect == null)
                    recreateMultiColorLineEffect = true;
                else if (m_multiColorLineEffect != null && m_multiColorLineEffect.IsDisposed) 
                    recreateMultiColorLineEffect = true;
                else 
                {
                    // Reused while the recorded count is at least the requested one.
                    if (m_multiColorLineEffectTableAllocCount < tableAllocCount)
                    {
                        m_multiColorLineEffect.Dispose();
                        m_multiColorLineEffect = null;
                        recreateMultiColorLineEffect = true;
                    }
                }

                if (recreateMultiColorLineEffect)
                {
                    // For 'MultiColorLineEffect.fx'

                    macros = new SharpDX.Direct3D9.Macro[2];

                    macros[0].Name = "PALETTE_ENTRY_COUNT";
                    macros[0].Definition = tableAllocCount.ToString();
                    macros[1].Name = "PALETTE_ENTRY_COLOR_REG_START";
                    // Register offset 26. For example, a count of 8 gives "c34".
                    macros[1].Definition = "c" + (26 + tableAllocCount).ToString();

                    // Compared against the line effect's own precompiled allocation.
                    bool enoughAlloc = PreCompShaderAllocMultiColorLineEffect >= tableAllocCount;

                    if (m_multiColorLineEffect != null)
                        m_multiColorLineEffect.Dispose();

                    m_multiColorLineEffect = EffectFromResource(@"DirectX.Hlsl.MultiColorLineEffect.fx",
                        out m_strEffectCompileErrors, macros, out m_multiColorLineFxoStream, enoughAlloc, 
                        @"DirectX.PrecompiledEffects.MultiColorLineEffect.fxo");

                    m_multiColorLineEffectTableAllocCount = tableAllocCount;

                    if (enoughAlloc)
                    {
                        // Records the precompiled allocation so that requests up to it reuse this
                        // effect.
                        m_multiColorLineEffectTableAllocCount = PreCompShaderAllocMultiColorLineEffect;
                    }
                }

                if (m_multiColorLineEffect != null)
                    m_multiColorLineEffect.Tag = @"MultiColorLineEffect.fx";
                return m_multiColorLineEffect;
			}
            // Reached only when none of the handled flags is set.
            return null;
        }

		/// <summary>
		/// Every CurrentEffect* forwarder checks m_currentEffect first, so calls made while no
		/// effect is current are silently ignored.
		/// </summary>
		public override void CurrentEffectBegin( )
		{
			if(m_currentEffect != null)
			{
#pragma warning disable 219
				// Begin returns the pass count, but it is discarded here, so callers must know how
				// many passes to drive.
				int totalpasses = m_currentEffect.Begin( );
#pragma warning restore 219
			}
		}
		public override void CurrentEffectEnd( )
		{
			if(m_currentEffect != null)
				m_currentEffect.End( );
		}
		/// <summary>
		/// Must be called between CurrentEffectBegin and CurrentEffectEnd, with a pass index the
		/// active technique has.
		/// </summary>
		public override void CurrentEffectBeginPass(int pass)
		{
			if(m_currentEffect != null)
				m_currentEffect.BeginPass( pass );
		}
		public override void CurrentEffectEndPass( )
		{
			if(m_currentEffect != null)
				m_currentEffect.EndPass( );
		}
		/// <summary>
		/// Looks up the technique handle by name and makes it the active technique of the current
		/// effect.
		/// </summary>
		public override void CurrentEffectSetTechnique(string technique)
		{
			if (m_currentEffect != null)
			{
				EffectHandle tec = m_currentEffect.GetTechnique(technique);
				m_currentEffect.Technique = tec;
			}
		}
		/// <summary>
		/// Besides forwarding the value, two names are also cached in fields. SetTransform later
		/// multiplies the cached world matrix by m_viewAndProjectionMatrix.
		/// </summary>
		public override void CurrentEffectSetValue(string valueDescription, Matrix value)
		{
			if(m_currentEffect != null)
				m_currentEffect.SetValue(valueDescription, value);

			// The value is cached even when no effect is current, so it is still available to
			// SetTransform later.
			if(valueDescription == "WorldViewProjection")
				m_viewAndProjectionMatrix = value;
			else if(valueDescription == "WorldProjection")
				m_worldTransformMatrice = value;
		}
		public override void CurrentEffectSetValue(string valueDescription, Vector3 value)
		{
			if(m_currentEffect != null)
				m_currentEffect.SetValue(valueDescription, value);
		}
		public override void CurrentEffectSetValue(string valueDescription, float value)
		{
			if(m_currentEffect != null)
				m_currentEffect.SetValue(valueDescription, value);
		}
		/// <summary>
		/// "SpecularEnabled" is not sent to the effect as a bool. It is turned into light-count
		/// values instead.
		/// </summary>
		public override void CurrentEffectSetValue(string valueDescription, bool value)
		{
            // Enabling re-sends the cached light counts through the int overload, which caches
            // them again unchanged.
            if (valueDescription == "SpecularEnabled")
            {
                if (value)
                {
                    CurrentEffectSetValue("DirectionalLightCount", m_iEnabledDirectionalLightCount);
                    CurrentEffectSetValue("PointLightCount", m_iEnabledPointLightCount);
                }
                else
                {
                    // Disabling sends zero counts straight to the effect and bypasses the int
                    // overload. The cached counts are therefore kept and can be restored when
                    // specular is turned back on.
                    if (m_currentEffect != null)
                    {
                        m_currentEffect.SetValue("DirectionalLightCount", 0);
                        m_currentEffect.SetValue("PointLightCount", 0);
                    }
                }
            }
            else
            {
                if (m_currentEffect != null)
                    m_currentEffect.SetValue(valueDescription, value);
            }
		}
		/// <summary>
		/// Caches the two light counts, even when no effect is current, so the bool
		/// "SpecularEnabled" path can restore them.
		/// </summary>
		public override void CurrentEffectSetValue(string valueDescription, int value)
		{
            switch (valueDescription)
            {
                case "DirectionalLightCount":
                    m_iEnabledDirectionalLightCount = value;
                    break;
                case "PointLightCount":
                    m_iEnabledPointLightCount = value;
                    break;
            }

            if (m_currentEffect != null)
                m_currentEffect.SetValue(valueDescription, value);
		}
		public override void CurrentEffectSetValue(string valueDescription, Color4 value)
		{
			if(m_currentEffect != null)
				m_currentEffect.SetValue(valueDescription, value);
		}
        public override void CurrentEffectSetValue<T>(string valueDescription, T value)
		{
			if(m_currentEffect != null)
				m_currentEffect.SetValue(valueDescription, value);
		}
		/// <summary>
		/// A negative index unbinds the texture. Otherwise the index is looked up in
		/// m_TextureUVContainer and its underlying texture is bound.
		/// </summary>
		public override void CurrentEffectSetTexture(string valueDescription, int texture)
		{
			if(m_currentEffect != null)
			{
				if(texture < 0)
					m_currentEffect.SetTexture(valueDescription, null as BaseTexture);
				else
					m_currentEffect.SetTexture(valueDescription, (m_TextureUVContainer.GetItem(texture) as TextureUV).m_texture as BaseTexture);
			}
		}
		/// <summary>
		/// Private overload used when a Direct3D texture object is already at hand, skipping the
		/// container lookup.
		/// </summary>
		private void CurrentEffectSetTexture(string valueDescription, Texture texture)
		{
			if(m_currentEffect != null)
			{
				m_currentEffect.SetTexture(valueDescription, texture);
			}
		}
		/// <summary>
		/// Pushes parameter changes made inside an active pass to the device.
		/// </summary>
		public override void CurrentEffectCommitChanges( )
		{
			if(m_currentEffect != null)
				m_currentEffect.CommitChanges( );
		}

        /// <summary>
        /// Skips the render-state call when the requested state is already set. The stored state is
        /// updated afterwards, but only while a device exists.
        /// </summary>
        public override void EnableAntiAlias(bool enable)
        {
            if (m_dxDevice != null)
            {
                // Check if state has to be changed
                bool currentState = m_AntiAliasState == AntialiasState.Enabled;
                // NotSet forces the first call to write the state, because the device's actual
                // value is not known yet.
                if ((enable != currentState) || m_AntiAliasState == AntialiasState.NotSet)
                {
                    m_dxDevice.SetRenderState(RenderState.MultisampleAntialias, enable);
                }
                m_AntiAliasState = enable ? AntialiasState.Enabled : AntialiasState.Disabled;
            }
        }

        /// <summary>
        /// Applies the matrix to the device and records which of world, view and projection have
        /// been set. Once all three flags are set, every later call also updates the effect's world
        /// matrices.
        /// </summary>
        public override void SetTransform(ElvaRo.RenderingDefinitions.TransformState transformstate, Matrix matrix)
        {
            // Converts the engine's transform enum to the Direct3D 9 enum before it is used for
            // both the device call and the switch.
            SharpDX.Direct3D9.TransformState state = transformstate;
            m_dxDevice.SetTransform(state, matrix);
			switch(state)
			{
				case SharpDX.Direct3D9.TransformState.World:
					m_worldTransformMatrice = matrix;
					m_bWTSet = true;
					break;
				case SharpDX.Direct3D9.TransformState.View:
					m_matrixView = matrix;
					m_bVMSet = true;
					break;
				case SharpDX.Direct3D9.TransformState.Projection:
					m_matrixProjection = matrix;
					m_bPMSet = true;
					break;
			}
			if(m_currentEffect != null)
			{
				// The product uses m_worldTransformMatrice and m_viewAndProjectionMatrix. The
				// latter is the value stored by the Matrix overload of CurrentEffectSetValue, not
				// a product of m_matrixView and m_matrixProjection.
				if(m_bVMSet && m_bPMSet && m_bWTSet)
				{
					m_currentEffect.SetValue("WorldViewProjection", m_worldTransformMatrice * m_viewAndProjectionMatrix);
					m_currentEffect.SetValue("WorldMatrix", m_worldTransformMatrice);
				}
			}
        }

        /// <summary>
        /// Sets up the device for lit, colored 3D geometry. Both a vertex format and the matching
        /// declaration are assigned.
        /// </summary>
        public override void PrepareFor3D(bool flatShading)
        {
            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionNormal | 
                SharpDX.Direct3D9.VertexFormat.Diffuse;
            m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;

            // Triangles wound counterclockwise on screen are culled, so visible 3D geometry must
            // be wound the other way.
            m_dxDevice.SetRenderState(RenderState.CullMode, SharpDX.Direct3D9.Cull.Counterclockwise);
            if (flatShading)
                m_dxDevice.SetRenderState(RenderState.ShadeMode, SharpDX.Direct3D9.ShadeMode.Flat);
            else
                m_dxDevice.SetRenderState(RenderState.ShadeMode, SharpDX.Direct3D9.ShadeMode.Gouraud);
        }

        /// <summary>
        /// Resizes the back buffer by resetting the existing device, or recreates the device when
        /// that is forced or required. Returns false when device recreation has been forced, so the
        /// caller can tell that a plain reset was not used.
        /// </summary>
        public override bool ResetDevice(int iWidth, int iHeight, bool isXP)
        {
			// The text-rendering texture collection is released before any reset or recreation.
			if(m_textRenderingTextureCollection != null)
			{
				m_textRenderingTextureCollection.Dispose();
				m_textRenderingTextureCollection = null;
			}

            if (m_dxDevice != null)
            {
                // On XP with a reference device, the reset path is skipped and the device is
                // always recreated.
                bool discardNonWPFWin7Driver = isXP && m_deviceType == DeviceType.Reference;

                // A lost device cannot be reset. In that case the method returns early, leaving
                // the back buffer size and the device unchanged.
                if (!m_bForceRecreateDeviceOnResize && !discardNonWPFWin7Driver)
                {
                    if (m_bIsWPFControl)
                    {
                        if (m_bDirect3DIsEx)
                        {
                            if ((int)(m_dxDevice as DeviceEx).CheckDeviceState(m_iPtrWnd) == -2005530520) // D3DERR_DEVICELOST, WinError.h
                                return !m_bForceRecreateDeviceOnResize;
                        }
                        else
                        {
                            if (m_dxDevice.TestCooperativeLevel() == SharpDX.Direct3D9.ResultCode.DeviceLost)
                                return !m_bForceRecreateDeviceOnResize;
                        }
                    }
                    else
                    {
                        if (m_dxDevice.TestCooperativeLevel() == SharpDX.Direct3D9.ResultCode.DeviceLost)
                            return !m_bForceRecreateDeviceOnResize;
                    }

                    // The new size goes into both the engine's fields and the presentation
                    // parameters used by Reset.
                    m_iBackBufferW = iWidth;
                    m_iBackBufferH = iHeight;

                    m_pp.BackBufferWidth = iWidth;
                    m_pp.BackBufferHeight = iHeight;

                    // WPF controls release only the resize-related objects. Other hosts release
                    // all device objects before Reset.
                    if (m_bIsWPFControl)
                        DestroyResizeRelatedObjects();
                    else
                        DestroyObjects();

                    var sbD3D9ObjectLog9 = new System.Text.StringBuilder();
                    string strD3D9ActiveObjectDump9 = ObjectTracker.ReportActiveObjects();
                    sbD3D9ObjectLog9.Append(strD3D9ActiveObjectDump9);

                    try
                    {
                        // Reset requires the objects released above to be gone. Afterwards the
                        // matching set is recreated and the render states are reapplied, because a
                        // reset device loses them.
                        m_dxDevice.Reset(m_pp);

                        if (m_bIsWPFControl)
                            CreateResizeRelatedObjects();
                        else
                            RecreateObjects();

                        UpdateRenderStates();
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.Print("{0} ResetDevice() device failed: {1}",
                            DateTime.Now.ToString(), ex.ToString());

                        // If reset or recreation fails, every later resize takes the recreate
                        // path, and this call returns false.
                        m_bForceRecreateDeviceOnResize = true;
                        DestroyObjects();

                        CreateGraphicsDevice(true);
                    }
                }
                else
                {
                    // Reached when recreation was already forced or the XP reference-device case
                    // applies.
                    CreateGraphicsDevice(true);
                }
            }
            else
            {
            }

            return !m_bForceRecreateDeviceOnResize;
        }

        /// <summary>
        /// Replaces factor with the nearest value the device reports as compatible, so the caller
        /// sees the factor actually used. The device is then recreated to apply it.
        /// </summary>
        public override void SetAntiAliasFactor(ref uint factor)
        {
            factor = GetCompatibleAntiAliasFactor(m_D3D, factor, out m_iAntiAliasLevelCount);
            // Only changes backup variable, real change is taken place on Reset
            m_uiAntiAliasFactor = factor;

            // The constant names the argument. Presentation settings such as multisampling take
            // effect only on a new or reset device.
            const bool DEVICE_RESET = true;
            CreateGraphicsDevice(DEVICE_RESET);
        }

        /// <summary>
        /// VSync is also a presentation setting, so the flag is stored and the device is recreated.
        /// </summary>
        public override void SetVSync(bool vSync)
        {
            m_bVSync = vSync;
            const bool DEVICE_RESET = true;
            CreateGraphicsDevice(DEVICE_RESET);
        }

        /// <summary>
        /// Stores the new quality and rebuilds text rendering so that text drawn afterwards uses
        /// it.
        /// </summary>
        public override void SetFontsQuality(FontsRenderingQuality quality)
        {
			FontsRenderingQuality
				oldQuality = m_fontsQuality;

            m_fontsQuality = quality;

			ResetTextRendering();
        }

        /// <summary>
        /// A negative index or an index with no TextureUV in the container unbinds the stage. When
        /// an effect is current, the texture goes to the effect's "BasicTexture" parameter instead
        /// of the device stage.
        /// </summary>
        public override void SetTexture(int stage, int texture)
        {
            if (m_dxDevice != null)
            {
                if (texture < 0)
                    m_dxDevice.SetTexture(stage, null as BaseTexture);
                else
                {
                    TextureUV theTexUV = m_TextureUVContainer.GetItem(texture) as TextureUV;
                    if (theTexUV != null)
                    {
                        if (m_currentEffect != null)
                        {
                            m_currentEffect.SetTexture("BasicTexture", theTexUV.m_texture as BaseTexture);

                            // Paletted textures also need the palette texture, which
                            // SetPaletteFromTexture fills from this texture before it is bound.
                            if (theTexUV.Palette != null)
                            {
                                SetPaletteFromTexture(theTexUV);

                                m_currentEffect.SetTexture("PaletteColorTexture", m_paletteTexture);
                            }
                        }
                        else
                        {
                            // Fixed-function path: the texture goes to the requested stage.
                            m_dxDevice.SetTexture(stage, theTexUV.m_texture);

                            if (theTexUV.Palette != null)
                            {
                                SetPaletteFromTexture(theTexUV);

                                // The palette is always bound to stage 1, whatever stage was
                                // passed in.
                                m_dxDevice.SetTexture(1, m_paletteTexture);
                            }
                        }
                    }
                    else
                        m_dxDevice.SetTexture(stage, null as BaseTexture);
                }
            }
        }

        /// <summary>
        /// Converts the engine material to a Direct3D 9 material, sets it on the device and mirrors
        /// three of its values into the current effect.
        /// </summary>
        public override void SetMaterial(Material material)
        {
            SharpDX.Direct3D9.Material
                mat9;

            mat9 = new SharpDX.Direct3D9.Material();
            // Byte channels (0..255) are scaled to floats (0..1). For example, a channel value of
            // 128 becomes about 0.502.
            mat9.Ambient = new SharpDX.Mathematics.Interop.RawColor4(material.m_ambientColor.R / 255.0F, material.m_ambientColor.G / 255.0F, material.m_ambientColor.B / 255.0F, material.m_ambientColor.A / 255.0F);
            mat9.Diffuse = new SharpDX.Mathematics.Interop.RawColor4(material.m_diffuseColor.R / 255.0F, material.m_diffuseColor.G / 255.0F, material.m_diffuseColor.B / 255.0F, material.m_diffuseColor.A / 255.0F);
            mat9.Emissive = new SharpDX.Mathematics.Interop.RawColor4(material.m_emissiveColor.R / 255.0F, material.m_emissiveColor.G / 255.0F, material.m_emissiveColor.B / 255.0F, material.m_emissiveColor.A / 255.0F);
            mat9.Specular = new SharpDX.Mathematics.Interop.RawColor4(material.m_specularColor.R / 255.0F, material.m_specularColor.G / 255.0F, material.m_specularColor.B / 255.0F, material.m_specularColor.A / 255.0F);
            mat9.Power = material.m_fSpecularPower;
            m_dxDevice.Material = mat9;

            // Ambient and emissive colors reach only the device material. The effect receives
            // diffuse, specular and power.
            if (m_currentEffect != null)
            {
                m_currentEffect.SetValue<SharpDX.Mathematics.Interop.RawColor4>("DiffuseColor", mat9.Diffuse);
                m_currentEffect.SetValue<SharpDX.Mathematics.Interop.RawColor4>("SpecularColor", mat9.Specular);
                m_currentEffect.SetValue("SpecularPower", mat9.Power);
            }
        }


        /// <summary>
        /// The managed cleanup runs only when Disposing is true. The field clearing after
        /// base.Dispose runs in both cases.
        /// </summary>
        protected override void Dispose(Boolean Disposing)
        {
            if (Disposing == true)
            {
                System.Diagnostics.Debug.Print("{0} Dispose DirectX 9",
                    DateTime.Now.ToString());

                // Dispose objects
                var sbD3D9ObjectLog1 = new System.Text.StringBuilder();
                string strD3D9ActiveObjectDump1 = ObjectTracker.ReportActiveObjects();
                sbD3D9ObjectLog1.Append(strD3D9ActiveObjectDump1);

                // Resources are freed before the current effect is torn down.
                FreeResources();

                if (m_currentEffect != null)
                {
                    if (!m_currentEffect.IsDisposed)
                    {
                        try
                        {
                            // Any exception while clearing these texture parameters is ignored, so
                            // disposal continues.
                            m_currentEffect.SetTexture("FirstTexture", null as BaseTexture);
                            m_currentEffect.SetTexture("SecondTexture", null as BaseTexture);
                        }
                        catch(Exception)
                        {
                        }
                        // The technique is cleared before the effect is disposed.
                        m_currentEffect.Technique = null;
                        // Disposed only if not already disposed, so an effect disposed elsewhere
                        // is not disposed twice here.
                        m_currentEffect.Dispose();
                    }
                }


                if (m_GDIMeasureOnly != null)
                {
                    m_GDIMeasureOnly.Dispose();
                }

                var sbD3D9ObjectLog2 = new System.Text.StringBuilder();
                string strD3D9ActiveObjectDump2 = ObjectTracker.ReportActiveObjects();
                sbD3D9ObjectLog2.Append(strD3D9ActiveObjectDump2);
                System.Diagnostics.Debug.Print(strD3D9ActiveObjectDump2);

                // Turns SharpDX object tracking off once the final active-object report has been
                // taken.
                Configuration.EnableObjectTracking = false;
            }

            base.Dispose(Disposing);

            // The frame count is reset and the references below are dropped so that nothing keeps
            // the released Direct3D objects reachable.
            m_uiFrameCount = 0;

            m_currentEffect = null;

            m_GDIMeasureOnly = null;
            m_listDevicesTextures = null;
            m_listDeviceIndexBuffers = null;
            m_listDeviceVertexBuffers = null;

            m_dxLine = null;

            m_textRenderingTextureCollection = null;

            m_spriteText = null;

            m_spriteTextBatch = null;
            m_fontBuffers = null;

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

            m_basicEffect = null;
            m_basicEffectPhong = null;
            m_blurEffect = null;

            m_intensityEffect2D = null;
            m_persistentIntensityEffect = null;
            m_multiColorLineEffect = null;

            m_backBufferSurface = null;
            m_surfaceAuxRenderTarget = null;
            m_surfaceAuxDepthStencil = null;

            m_parentControlWinForms = null;
            m_parentControlWPF = null;

            m_chart = null;
        }

        // Render Area operations (another 'layer' for 2D rendering)
        public override void SetClipRect(RectangleRD rect)
        {
            // Each coordinate is rounded half up by adding 0.5 and truncating. For example, 10.4
            // gives 10 and 10.5 gives 11.
            int
                // On this operation, we will also round the exact 'RectangleRD' coordinates
                iClipX = (int)(rect.X + 0.5f);
            // Negative origins are clamped to 0.
            if (iClipX < 0)
                iClipX = 0;

            int
                iClipY = (int)(rect.Y + 0.5f);
            if (iClipY < 0)
                iClipY = 0;

            int
                iClipW = (int)(rect.Width + 0.5f);
            // Extents are clipped to the back buffer. For example, with a width of 800, X = 700
            // and Width = 200 give a width of 100, so the rectangle spans 700..800.
            if ((iClipW + iClipX) > m_iBackBufferW)
                iClipW = m_iBackBufferW - iClipX;

            int
                iClipH = (int)(rect.Height + 0.5f);
            if ((iClipH + iClipY) > m_iBackBufferH)
                iClipH = m_iBackBufferH - iClipY;

            if (m_dxDevice != null)
            {
                m_dxDevice.ScissorRect = new RawRectangle(
                    iClipX, iClipY, iClipX + iClipW, iClipY + iClipH);

                // The scissor test is turned off only when both width and height are at most zero.
                // A rectangle with just one non-positive side keeps it on.
                if (rect.Width <= 0 && rect.Height <= 0)
                {
                    // If scissor rect. is 0x0, then we disable scissor test
                    m_dxDevice.SetRenderState(RenderState.ScissorTestEnable, false);
                }
                else
                {
                    m_dxDevice.SetRenderState(RenderState.ScissorTestEnable, true);
                }
            }
        }
        /// <summary>
        /// Converts the device's left/top/right/bottom scissor rectangle back to x/y/width/height.
        /// Returns RectangleRD.Empty when there is no device.
        /// </summary>
        public override RectangleRD GetClipRect()
        {
            if (m_dxDevice != null)
            {
                RawRectangle dxRect = m_dxDevice.ScissorRect;
                return new RectangleRD(dxRect.Left, dxRect.Top, dxRect.Right - dxRect.Left,
                    dxRect.Bottom - dxRect.Top);
            }
            return RectangleRD.Empty;
        }

        /// <summary>
        /// Draws dd into the stencil buffer as a mask, then leaves the stencil test comparing
        /// against it so that later draws appear only where the mask was written. A null dd changes
        /// nothing.
        /// </summary>
        public override void DrawDataAsStencil(DrawData dd)
        {
            if (dd != null)
            {
                // While drawing the mask, every pixel passes and Replace writes the reference
                // value 1. All stencil bits are read and written.
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.StencilEnable, true);
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.StencilFunc, SharpDX.Direct3D9.Compare.Always);
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.StencilRef, 1);
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.StencilMask, -1);
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.StencilWriteMask, -1);
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.StencilZFail, SharpDX.Direct3D9.StencilOperation.Keep);
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.StencilFail, SharpDX.Direct3D9.StencilOperation.Keep);
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.StencilPass, SharpDX.Direct3D9.StencilOperation.Replace);

                // Depth writes are turned off so the mask shape does not change the depth buffer.
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.ZWriteEnable, false);

                // No blending

                int
                    iOldSourceBlend = m_iSourceBlend,
                    iOldDestBlend = m_iDestBlend;

                // The current blend factors were saved just above, so they can be restored after
                // the mask is drawn.
                SetAlphaBlend(1, 1, 2);

                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.SeparateAlphaBlendEnable, false);

                DrawWithDrawData(dd);

                // RESTORE CONTEXT
                m_dxDevice.SetRenderState(
                    SharpDX.Direct3D9.RenderState.ZWriteEnable, true);

                // Depth writes are turned back on and the saved blend factors are reapplied.
                SetAlphaBlend(1, iOldSourceBlend, iOldDestBlend);

                // The stencil test stays enabled with the reference still 1. From here on, only
                // pixels whose stencil value equals 1 pass.
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.StencilFunc, SharpDX.Direct3D9.Compare.Equal);
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.StencilZFail, SharpDX.Direct3D9.StencilOperation.Keep);
                // Pixels that fail the stencil test have their stencil value set to zero. Passing
                // pixels leave it unchanged.
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.StencilFail, SharpDX.Direct3D9.StencilOperation.Zero);
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.StencilPass, SharpDX.Direct3D9.StencilOperation.Keep);
            }
        }
        #endregion
	}
}
