/*
 * Provides a Direct3D9 rendering engine. It builds and caches shader effects compiled with macro
 * values, and forwards effect parameters, textures, transforms, materials, scissor and stencil
 * clipping to the current effect mtqef and the device mtqfk. It also resizes the back buffer,
 * resets the device and builds gradient meshes. Matrices, anti-alias state and two integer effect
 * parameters are cached in fields so later calls can reuse or restore them. For the effect
 * wrappers, Begin, then BeginPass, then parameter setting and CommitChanges, then EndPass and End
 * follow the usual Direct3D9 effect order; each wrapper does nothing when mtqef is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using ElvaRo.RenderingEngine.EngineDirectX;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using Device = SharpDX.Direct3D9.Device;
using ElvaRo.Utils;
using SharpDX.DXGI;
using System.Threading.Tasks;
using ElvaRo.Maps.DataAnalysis;
using ElvaRo.CommonTypes;
using LightningChart.TileLib;
using LightningChart;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
namespace CrossPlatformLibrary.SharpDX
{
    ///#XX=File
    ///@@<DirectX9 Rendering engine for LightningChart.
    [System.ComponentModel.Description("DirectX9 Rendering engine for LightningChart.")]
    internal partial class jjkjr : RenderingEngineBase
    {
        #region External objects (input)
        #endregion
        #region Library static methods
        #endregion
        #region Constructors and finalizer
        #endregion
        #region Public methods
        #region Effects
        ///#XX=Methods : 'Effects'
        ///@@<summary>Get shader instance by flags.</summary>
        ///@@<param name="eFlags">Shader effect flags.</param>
        ///@@<param name="macroValues">List of shader compiler macro definition integer values.</param>
        ///@@<returns>Effect class or NULL.</returns>
        public override object mudvl(EffectFlags eFlags, params int[] macroValues)
        {
            // The blur branch leaves macros null and compiles without macro definitions. The other
            // branches fill this array before calling mtqjn.
            SharpDX.Direct3D9.Macro[] macros = null;
            // While mtqex is false, no effect is built or returned, so callers get null for every
            // flag combination.
            if (!mtqex)
            {
                return null;
            }
            // Basic drawing effect.
            if ((eFlags & EffectFlags.BasicEffect) == EffectFlags.BasicEffect)
            {
                // The basic effect is rebuilt in three cases: no cached instance, a disposed
                // instance, or mtqjo returning false for the values mtqdl it was last built with
                // against the requested macroValues.
                bool bCreate = false;
                if (mtqdk == null)
                {
                    bCreate = true;
                }
                else if (mtqdk != null && mtqdk.IsDisposed)
                {
                    bCreate = true;
                }
                else if (this.mtqjo(mtqdl, macroValues) == false)
                {
                    // The stale effect is disposed before the reference is cleared, so its device
                    // resources are released rather than dropped.
                    mtqdk.Dispose();
                    mtqdk = null;
                    bCreate = true;
                }
                if (bCreate == true)
                {
                    // mtqjp turns the integer values into compiler macros. mtqjo against mtqfw
                    // decides the fallback flag that mtqjn receives.
                    macros = mtqjp(macroValues);
                    bool bFallBack = mtqjo(mtqfw, macroValues);
                    if (mtqdk != null)
                    {
                        mtqdk.Dispose();
                    }
                    // mtqjn compiles the effect and also fills mtqeg and mtqdm through out
                    // parameters. The shared mtqeg is overwritten by every branch that compiles.
                    mtqdk = mtqjn(jjkxj.mudtt(6519), out mtqeg, macros, out mtqdm, bFallBack, jjkxj.mudtt(6555));
                    // Stores the values the effect was built for, so the next call can compare
                    // against them. On fallback, mtqfw is stored instead, and later comparisons
                    // use mtqfw.
                    mtqdl = macroValues;
                    if (bFallBack == true)
                    {
                        mtqdl = mtqfw;
                    }
                }
                if (mtqdk != null)
                {
                    // Tag is assigned on every return, including when the cached instance is
                    // reused unchanged.
                    mtqdk.Tag = jjkxj.mudtt(6244);
                }
                return mtqdk;
            }
            // Basic drawing effect with phongs.
            if ((eFlags & EffectFlags.BasicEffectPhong) == EffectFlags.BasicEffectPhong)
            {
                // The phong effect follows the same cache rule as the basic effect, using its own
                // fields: mtqdp for the instance, mtqdr for the stored values, mtqfx for the
                // fallback values and mtqdq as the out target.
                bool bCreate = false;
                if (mtqdp == null)
                {
                    bCreate = true;
                }
                else if (mtqdp != null && mtqdp.IsDisposed)
                {
                    bCreate = true;
                }
                else if (this.mtqjo(mtqdr, macroValues) == false)
                {
                    // Disposes the mismatched phong effect before it is recreated with the new
                    // macro values.
                    mtqdp.Dispose();
                    mtqdp = null;
                    bCreate = true;
                }
                if (bCreate == true)
                {
                    // Builds the macros and the fallback flag for the phong effect, in the same
                    // way as the basic branch.
                    macros = mtqjp(macroValues);
                    bool bFallBack = mtqjo(mtqfx, macroValues);
                    if (mtqdp != null)
                    {
                        mtqdp.Dispose();
                    }
                    mtqdp = mtqjn(jjkxj.mudtt(6261), out mtqeg, macros, out mtqdq, bFallBack, jjkxj.mudtt(6230));
                    // As in the basic branch, the stored values become mtqfx when the fallback
                    // flag was set.
                    mtqdr = macroValues;
                    if (bFallBack == true)
                    {
                        mtqdr = mtqfx;
                    }
                }
                if (mtqdp != null)
                {
                    // The tag is refreshed on each call that returns the phong effect.
                    mtqdp.Tag = jjkxj.mudtt(6278);
                }
                return mtqdp;
            }
            // Blur effect.
            if ((eFlags & EffectFlags.BlurEffect) == EffectFlags.BlurEffect)
            {
                // The blur effect has no macro comparison. It is rebuilt only when missing or
                // disposed, and it is always compiled with the fallback flag true and null macros.
                bool bCreate = false;
                if (mtqdn == null)
                {
                    bCreate = true;
                }
                else if (mtqdn != null && mtqdn.IsDisposed)
                {
                    bCreate = true;
                }
                if (bCreate == true)
                {
                    if (mtqdn != null)
                    {
                        mtqdn.Dispose();
                    }
                    mtqdn = mtqjn(jjkxj.mudtt(6350), out mtqeg, macros, out mtqdo, true, jjkxj.mudtt(6953));
                }
                if (mtqdn != null)
                {
                    // The tag is set on every blur request, whether the effect was just built or
                    // reused.
                    mtqdn.Tag = jjkxj.mudtt(7014);
                }
                return mtqdn;
            }
            // Intensity effect, 2D-part.
            if ((eFlags & EffectFlags.IntensityEffect2D) == EffectFlags.IntensityEffect2D)
            {
                // macroValues[0] carries the point count, so at least one value is required here.
                // The effect is rebuilt only when its stored capacity mtqdu is smaller than the
                // request. Example: cached capacity 64 with a request for 32 reuses the effect,
                // while a request for 100 rebuilds it.
                int iPointCount = macroValues[0];
                bool bCreate = false;
                if (mtqds == null)
                {
                    bCreate = true;
                }
                else if (mtqds != null && mtqds.IsDisposed)
                {
                    bCreate = true;
                }
                else if (mtqdu < iPointCount)
                {
                    // Disposes the undersized 2D intensity effect before compiling one with a
                    // larger count.
                    mtqds.Dispose();
                    mtqds = null;
                    bCreate = true;
                }
                if (bCreate == true)
                {
                    // Two macros are defined. The first carries the point count. The second's
                    // definition is a prefix string followed by 14 plus the count; for a count of
                    // 10 the number appended is 24.
                    macros = new Macro[2];
                    macros[0].Name = jjkxj.mudtt(7028);
                    macros[0].Definition = iPointCount.ToString();
                    macros[1].Name = jjkxj.mudtt(6999).ToString();
                    macros[1].Definition = jjkxj.mudtt(6702) + (14 + iPointCount).ToString();
                    // The fallback flag is set when mtqfy already covers the requested count.
                    bool bFallBack = mtqfy >= iPointCount;
                    if (mtqds != null)
                    {
                        mtqds.Dispose();
                    }
                    mtqds = mtqjn(jjkxj.mudtt(6688), out mtqeg, macros, out mtqdt, bFallBack, jjkxj.mudtt(6658));
                    // Records the capacity the effect was compiled for. On fallback the recorded
                    // capacity is mtqfy, which is at least the requested count.
                    mtqdu = iPointCount;
                    if (bFallBack == true)
                    {
                        mtqdu = mtqfy;
                    }
                }
                if (mtqds != null)
                {
                    // The tag is set on every return of the 2D intensity effect.
                    mtqds.Tag = jjkxj.mudtt(6771);
                }
                return mtqds;
            }
            // Persistent intensity effect.
            if ((eFlags & EffectFlags.PersistentIntensityEffect) == EffectFlags.PersistentIntensityEffect)
            {
                // Uses the same capacity rule as the 2D intensity branch, with mtqdv, mtqdx and
                // mtqfz in place of mtqds, mtqdu and mtqfy.
                int iPointCount = macroValues[0];
                bool bCreate = false;
                if (mtqdv == null)
                {
                    bCreate = true;
                }
                else if (mtqdv != null && mtqdv.IsDisposed)
                {
                    bCreate = true;
                }
                else if (mtqdx < iPointCount)
                {
                    // Disposes the undersized persistent intensity effect so it can be recompiled.
                    mtqdv.Dispose();
                    mtqdv = null;
                    bCreate = true;
                }
                if (bCreate == true)
                {
                    // Here the second macro's number is 7 plus the point count; a count of 10
                    // gives 17.
                    macros = new Macro[2];
                    macros[0].Name = jjkxj.mudtt(7028);
                    macros[0].Definition = iPointCount.ToString();
                    macros[1].Name = jjkxj.mudtt(6999).ToString();
                    macros[1].Definition = jjkxj.mudtt(6702) + (7 + iPointCount).ToString();
                    // The fallback flag is set when mtqfz is at least the requested count.
                    bool bFallBack = mtqfz >= iPointCount;
                    if (mtqdv != null)
                    {
                        mtqdv.Dispose();
                    }
                    mtqdv = mtqjn(jjkxj.mudtt(6744), out mtqeg, macros, out mtqdw, bFallBack, jjkxj.mudtt(6834));
                    // On fallback the stored capacity becomes mtqfz, so later smaller requests
                    // reuse this effect.
                    mtqdx = iPointCount;
                    if (bFallBack == true)
                    {
                        mtqdx = mtqfz;
                    }
                }
                if (mtqdv != null)
                {
                    mtqdv.Tag = jjkxj.mudtt(7487);
                }
                return mtqdv;
            }
            // Multi color line effect.
            if ((eFlags & EffectFlags.MultiColorLineEffect) == EffectFlags.MultiColorLineEffect)
            {
                // Uses the same capacity rule for the multi color line effect, with mtqdy, mtqea
                // and mtqga.
                int iPointCount = macroValues[0];
                bool bCreate = false;
                if (mtqdy == null)
                {
                    bCreate = true;
                }
                else if (mtqdy != null && mtqdy.IsDisposed)
                {
                    bCreate = true;
                }
                else if (mtqea < iPointCount)
                {
                    // Disposes the undersized line effect before rebuilding it with the larger
                    // count.
                    mtqdy.Dispose();
                    mtqdy = null;
                    bCreate = true;
                }
                if (bCreate == true)
                {
                    // This branch uses different macro names, and its second macro's number is 26
                    // plus the point count; a count of 10 gives 36.
                    macros = new Macro[2];
                    macros[0].Name = jjkxj.mudtt(7452);
                    macros[0].Definition = iPointCount.ToString();
                    macros[1].Name = jjkxj.mudtt(7520).ToString();
                    macros[1].Definition = jjkxj.mudtt(6702) + (26 + iPointCount).ToString();
                    // The fallback flag is set when mtqga already covers the requested count.
                    bool bFallBack = mtqga >= iPointCount;
                    if (mtqdy != null)
                    {
                        mtqdy.Dispose();
                    }
                    mtqdy = mtqjn(jjkxj.mudtt(7502), out mtqeg, macros, out mtqdz, bFallBack, jjkxj.mudtt(7587));
                    // Stores the capacity that later requests are compared with; on fallback this
                    // is mtqga.
                    mtqea = iPointCount;
                    if (bFallBack == true)
                    {
                        mtqea = mtqga;
                    }
                }
                if (mtqdy != null)
                {
                    mtqdy.Tag = jjkxj.mudtt(7575);
                }
                return mtqdy;
            }
            // Flags are tested in a fixed order and the first match returns, so a value combining
            // several flags yields only the earliest-tested effect. No match returns null.
            return null;
        }
        ///#XX=Methods : 'Effects'
        #endregion
        #region Draw
        ///#XX=Methods : 'Draw'
        ///@@<summary>Start effect.</summary>
        public override void mudvm()
        {
            // Begins the current effect mtqef. The pass and parameter wrappers below also act on
            // mtqef.
            if (mtqef != null)
            {
                mtqef.Begin();
            }
        }
        ///@@<summary>End effect.</summary>
        public override void mudvn()
        {
            // Ends the current effect; this pairs with the Begin wrapper above.
            if (mtqef != null)
            {
                mtqef.End();
            }
        }
        ///@@<summary>Start effect pass.</summary>
        ///@@<param name="iPass">Effect pass index.</param>
        public override void mudvo(int iPass)
        {
            if (mtqef != null)
            {
                // The pass index is passed through to the effect without any range check here.
                mtqef.BeginPass(iPass);
            }
        }
        ///@@<summary>End effect pass.</summary>
        public override void mudvp()
        {
            if (mtqef != null)
            {
                // Ends the active pass; this must pair with a preceding BeginPass call.
                mtqef.EndPass();
            }
        }
        ///@@<summary>Change effect technique.</summary>
        ///@@<param name="sTechnique">Technique name.</param>
        public override void mudvq(string sTechnique)
        {
            if (mtqef != null)
            {
                // Resolves the technique handle by name, then makes it the active technique of the
                // current effect.
                EffectHandle et = mtqef.GetTechnique(sTechnique);
                mtqef.Technique = et;
            }
        }
        ///@@<summary>Set effect matrix values.</summary>
        ///@@<param name="sParameterName">Variable name to be changed.</param>
        ///@@<param name="value">New matrix value to be set on effect variable.</param>
        public override void mudvr(string sParameterName, Matrix value)
        {
            if (mtqef != null)
            {
                // Pushes the matrix to the effect when one exists.
                mtqef.SetValue<Matrix>(sParameterName, value);
            }
            // Two specific parameter names are also cached, in mttty and mtqck, even without an
            // effect. mudvt later combines mtqck with mttty.
            if (sParameterName == jjkxj.mudtt(7202))
            {
                mttty = value;
            }
            else if (sParameterName == jjkxj.mudtt(7279))
            {
                mtqck = value;
            }
        }
        ///@@<summary>Set effect vector value.</summary>
        ///@@<param name="sParameterName">Variable name to be changed.</param>
        ///@@<param name="value">New vector value to be set on effect variable.</param>
        public override void mudvr(string sParameterName, Vector3 value)
        {
            if (mtqef != null)
            {
                // The vector is forwarded only when an effect is bound; otherwise the call has no
                // effect.
                mtqef.SetValue<Vector3>(sParameterName, value);
            }
        }
        ///@@<summary>Set effect float value.</summary>
        ///@@<param name="sParameterName">Variable name to be changed.</param>
        ///@@<param name="value">New float value to be set on effect variable.</param>
        public override void mudvr(string sParameterName, float value)
        {
            if (mtqef != null)
            {
                // The float value is forwarded to the current effect by parameter name.
                mtqef.SetValue(sParameterName, value);
            }
        }
        ///@@<summary>Set effect bool value.</summary>
        ///@@<param name="sParameterName">Variable name to be changed.</param>
        ///@@<param name="value">New bool value to be set on effect variable.</param>
        public override void mudvr(string sParameterName, bool value)
        {
            // One specific bool name never reaches the effect. Instead it sets two integer
            // parameters through the int overload: to the cached mtqgp and mtqgq when true, or to
            // 0 when false. The early return skips the generic path.
            if (sParameterName == jjkxj.mudtt(7295))
            {
                if (value == true)
                {
                    this.mudvr(jjkxj.mudtt(7247), mtqgp);
                    this.mudvr(jjkxj.mudtt(7253), mtqgq);
                }
                else
                {
                    this.mudvr(jjkxj.mudtt(7247), 0);
                    this.mudvr(jjkxj.mudtt(7253), 0);
                }
                return;
            }
            if (mtqef != null)
            {
                // Any other bool parameter is forwarded to the effect directly.
                mtqef.SetValue(sParameterName, value);
            }
        }
        ///@@<summary>Set effect integer value.</summary>
        ///@@<param name="sParameterName">Variable name to be changed.</param>
        ///@@<param name="value">New integer value to be set on effect variable.</param>
        public override void mudvr(string sParameterName, int value)
        {
            // Two integer parameter names are remembered in mtqgp and mtqgq, so the bool switch
            // above can restore them after they were zeroed. The value is still forwarded to the
            // effect afterwards.
            if (sParameterName == jjkxj.mudtt(7333))
            {
                mtqgp = value;
            }
            else if (sParameterName == jjkxj.mudtt(7307))
            {
                mtqgq = value;
            }
            if (mtqef != null)
            {
                mtqef.SetValue(sParameterName, value);
            }
        }
        ///@@<summary>Set effect color value.</summary>
        ///@@<param name="sParameterName">Variable name to be changed.</param>
        ///@@<param name="value">New color value to be set on effect variable.</param>
        public override void mudvr(string sParameterName, Color4 value)
        {
            if (mtqef != null)
            {
                // The color is forwarded to the effect as a Color4 value.
                mtqef.SetValue<Color4>(sParameterName, value);
            }
        }
        ///@@<summary>Set effect fixed array value.</summary>
        ///@@<param name="sParameterName">Variable name to be changed.</param>
        ///@@<param name="value">New fixed array value to be set on effect variable.</param>
        public override void mudvr<T>(string sParameterName, T value)
        {
            if (mtqef != null)
            {
                // Forwards any value type to the effect through the generic SetValue call.
                mtqef.SetValue<T>(sParameterName, value);
            }
        }
        ///@@<summary>Set texture to effect.</summary>
        ///@@<param name="sSamplerName">Sampler name to be changed.</param>
        ///@@<param name="iTexture">ID of texture.</param>
        public override void mtqgz(string sSamplerName, int iTexture)
        {
            if (mtqef != null)
            {
                // A negative texture id unbinds the sampler. Otherwise the id is looked up through
                // mttfk.mttqx, cast to jjkjz, and its mtqro texture is bound.
                if (iTexture < 0)
                {
                    mtqef.SetTexture(sSamplerName, null);
                }
                else
                {
                    mtqef.SetTexture(sSamplerName, (mttfk.mttqx(iTexture) as jjkjz).mtqro);
                }
            }
        }
        ///@@<summary>Set texture to effect.</summary>
        ///@@<param name="sSamplerName">Sampler name to be changed.</param>
        ///@@<param name="texture">Texture to be set.</param>
        private void mtqgz(string sSamplerName, Texture texture)
        {
            if (mtqef != null)
            {
                // This private overload binds a texture object directly to a named effect sampler.
                mtqef.SetTexture(sSamplerName, texture);
            }
        }
        ///@@<summary>Commit changes to effect.</summary>
        public override void mudvs()
        {
            if (mtqef != null)
            {
                // CommitChanges pushes the parameter changes made inside an active pass to the
                // device.
                mtqef.CommitChanges();
            }
        }
        ///#XX=Methods : 'Draw'
        ///@@<summary>Turn anti aliasing on or off.</summary>
        ///@@<param name="bEnabled">Set to true to enable anti aliasing, false to disable.</param>
        public override void mtten(bool bEnabled)
        {
            if (mtqfk != null)
            {
                // The device call is made only when the requested state differs from the cached
                // m_AntiAliasState, or when the cache still holds its default value. This avoids
                // redundant render-state changes.
                if ((bEnabled != (m_AntiAliasState == xwbyy.mttyw)) || (m_AntiAliasState == default(xwbyy)))
                {
                    mtqfk.SetRenderState(RenderState.MultisampleAntialias, bEnabled);
                }
                // Caches the state so the next call can skip an unchanged setting.
                m_AntiAliasState = bEnabled == true ? xwbyy.mttyw : xwbyy.mttyx;
            }
        }
        ///#XX=Methods : 'Draw'
        ///@@<summary>Set transformation to device.</summary>
        ///@@<param name="ts">Transformation state.</param>
        ///@@<param name="matrix">Transformation matrix.</param>
        public override void mudvt(jjkmb ts, Matrix matrix)
        {
            // Converts ts to the Direct3D TransformState. The device transform is always set
            // before the matrix is cached.
            TransformState tarkasteltava = ts;
            mtqfk.SetTransform(tarkasteltava, matrix);

            // Store matrices there is no getters.
            switch (tarkasteltava)
            {
                //
                // We set view matrix in this state.
                //
                case TransformState.View:
                    // Caches the view matrix and marks it as set.
                    mtqcl = matrix;
                    mtqcn = true;
                    break;
                //
                // We set projection matrix in this state.
                //
                case TransformState.Projection:
                    // Caches the projection matrix and marks it as set.
                    mtqcm = matrix;
                    mtqco = true;
                    break;
                // 
                // We set world matrix in that state.
                //
                case TransformState.World:
                    // Caches the world matrix; mtqcp records that a world transform has been
                    // given.
                    mtqck = matrix;
                    mtqcp = true;
                    break;
                default:
                    break;
            }

            if (mtqef != null)
            {
                // The combined matrices reach the effect only after view, projection and world
                // have each been set at least once. The first is mtqck times mttty, the second is
                // mtqck alone.
                if (mtqcn == true && mtqco == true && mtqcp == true)
                {
                    mtqef.SetValue<Matrix>(jjkxj.mudtt(7323), mtqck * mttty);
                    mtqef.SetValue<Matrix>(jjkxj.mudtt(7407), mtqck);
                }
            }
        }
        ///@@<summary>Set proper vertex elements to device.</summary>
        ///@@<param name="bColorVertexFormat">Set to true if current layout is color.</param>
        public override void mudvu(bool bColorVertexFormat)
        {
            // The vertex format is fixed to position, normal and diffuse color. The declaration
            // mtqen is then assigned as well.
            mtqfk.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | VertexFormat.Normal |
                VertexFormat.Diffuse;
            mtqfk.VertexDeclaration = mtqen;
            // Counterclockwise culling is applied on every call, whichever layout is chosen.
            mtqfk.SetRenderState<SharpDX.Direct3D9.Cull>(RenderState.CullMode, SharpDX.Direct3D9.Cull.Counterclockwise);
            if (bColorVertexFormat == true)
            {
                // The color layout uses flat shading; the other layout uses Gouraud shading below.
                mtqfk.SetRenderState<ShadeMode>(RenderState.ShadeMode, SharpDX.Direct3D9.ShadeMode.Flat);
            }
            else
            {
                mtqfk.SetRenderState<ShadeMode>(RenderState.ShadeMode, SharpDX.Direct3D9.ShadeMode.Gouraud);
            }
        }
        ///@@<summary>Resize back buffer of device.</summary>
        ///@@<param name="iWidth">Back buffer width.</param>
        ///@@<param name="iHeight">Back buffer height.</param>
        public override bool mudvv(int iWidth, int iHeight, bool bForceDeviceLost)
        {
            // mtqdh is released on every call, even when there is no device.
            mtqdh?.Dispose();
            mtqdh = null;
            if (mtqfk != null)
            {
                // A forced device-lost is honoured only for the reference device type. For other
                // types, bForceDeviceLost has no effect here.
                bool bDeviceLost = bForceDeviceLost && mtqcw == SharpDX.Direct3D9.DeviceType.Reference;
                // Resizing is attempted only while the device is not already marked lost in mtttx.
                if (mtttx == false && bDeviceLost == false)
                {
                    if (m_bIsWPFControl == true) // WPF
                    {
                        if (mtqfl == true)
                        {
                            // The WPF path with mtqfl set treats mtqfk as DeviceEx and checks its
                            // state against mtqfi. If the device is lost, the method returns true,
                            // because mtttx is still false, and leaves the size unchanged.
                            if ((mtqfk as DeviceEx).CheckDeviceState(mtqfi) == SharpDX.Direct3D9.DeviceState.DeviceLost)
                            {
                                return !mtttx;
                            }
                        }
                        else
                        {
                            // The WPF path without mtqfl tests the cooperative level instead. A
                            // lost device again returns before any resize.
                            if (mtqfk.TestCooperativeLevel() == (SharpDX.Result)SharpDX.Direct3D9.ResultCode.DeviceLost)
                            {
                                return !mtttx;
                            }
                        }
                    }
                    else // Standalone
                    {
                        // The standalone path also skips the resize while the device reports lost.
                        if (mtqfk.TestCooperativeLevel() == (SharpDX.Result)SharpDX.Direct3D9.ResultCode.DeviceLost)
                        {
                            return !mtttx;
                        }
                    }
                    // The new size is stored both in the engine fields and in the presentation
                    // parameters mtqey, which Reset reads.
                    m_iBackBufferW = iWidth;
                    m_iBackBufferH = iHeight;
                    mtqey.BackBufferWidth = iWidth;
                    mtqey.BackBufferHeight = iHeight;
                    if (m_bIsWPFControl == true) // WPF
                    {
                        // Before Reset, the WPF path calls mtqix and the standalone path calls
                        // mtqiw.
                        mtqix();
                    }
                    else if (m_bIsWPFControl == false) // Standalone
                    {
                        mtqiw();
                    }
                    try
                    {
                        // After a successful Reset, the mode-specific restore runs (mtqiy or
                        // mtqje), followed by mtqjc.
                        mtqfk.Reset(mtqey);
                        if (m_bIsWPFControl == true) // WPF
                        {
                            mtqiy();
                        }
                        else if (m_bIsWPFControl == false) // Standalone
                        {
                            mtqje();
                        }
                        mtqjc();
                    }
                    catch (Exception)
                    {
                        // If Reset throws, the device is marked lost, mtqiw runs, and mtqja(true)
                        // is called, so the method reports the state left in mtttx.
                        mtttx = true;
                        mtqiw();
                        mtqja(true);
                    }
                }
                else
                {
                    // An already-lost or force-lost device goes straight to mtqja(true) instead of
                    // Reset.
                    mtqja(true);
                }
            }
            // true means the device is not marked lost after the steps above.
            return !mtttx;
        }
        ///@@<summary>Change anti-alias level.</summary>
        ///@@<param name="uiLevel">Anti-alias level. Reset to zero if higher anti-alias level than supported is set.</param>
        public override void mudvw(ref uint uiLevel)
        {
            // mtqjb decides the level actually applied and also fills mtqdj. The caller sees that
            // level through the ref parameter, and mtqja(true) applies it.
            uiLevel = mtqjb(mtqez, uiLevel, out mtqdj);
            m_uiAntiAliasFactor = uiLevel;
            mtqja(true);
        }
        ///@@<summary>Change vertical synchronization mode.</summary>
        ///@@<param name="bEnabled">Add V-Sync targeting to refresh rate or not.</param>
        public override void mudvx(bool bEnabled)
        {
            // The new VSync setting takes effect through mtqja(true).
            m_bVSync = bEnabled;
            mtqja(true);
        }
        ///@@<summary>Set font rendering quality type.</summary>
        ///@@<param name="eQuality">Font rendering quality type.</param>
        public override void mtxli(jjklz eQuality)
        {
            m_fontsQuality = eQuality;
            // mtqgx runs after the quality field is updated, so it sees the new value.
            mtqgx();
        }
        ///@@<summary>Set texture import setting to rendering engine.</summary>
        ///@@<param name="iTexture">ID of texture.</param>
        ///@@<param name="iSampler">Texture sampler ID.</param>
        public override void mudvy(int iSampler, int iTexture)
        {
            if (mtqfk != null)
            {
                // A negative id unbinds the given device sampler.
                if (iTexture < 0)
                {
                    mtqfk.SetTexture(iSampler, null);
                }
                else
                {
                    // The id is resolved through mttfk.mttqx. A result that is not a jjkjz unbinds
                    // the sampler below.
                    jjkjz m_p = mttfk.mttqx(iTexture) as jjkjz;
                    if (m_p != null)
                    {
                        if (mtqef != null)
                        {
                            // With an effect bound, the texture goes to a named effect sampler and
                            // the iSampler index is not used.
                            mtqef.SetTexture(jjkxj.mudtt(7987), m_p.mtqro);

                            #region Tile image generation
                            if (m_p.mttzv != null)
                            {
                                // When mttzv is present, mtqht prepares mtqgf, which is bound as a
                                // second texture.
                                this.mtqht(m_p);
                                mtqef.SetTexture(jjkxj.mudtt(8007), this.mtqgf);
                            }
                            #endregion
                        }
                        else
                        {
                            // Without an effect, the texture is bound to device sampler iSampler.
                            // The tile texture mtqgf is bound to sampler 1.
                            mtqfk.SetTexture(iSampler, m_p.mtqro);

                            #region Tile import
                            if (m_p.mttzv != null)
                            {
                                this.mtqht(m_p);
                                mtqfk.SetTexture(1 /* Sampler1 */, this.mtqgf);
                            }
                            #endregion
                        }
                    }
                    else
                    {
                        // An id that resolves to no jjkjz clears the sampler instead of leaving an
                        // old texture bound.
                        mtqfk.SetTexture(iSampler, null);
                    }
                }
            }
        }
        ///@@<summary>Set material to rendering engine.</summary>
        ///@@<param name="material">Material to be imported.</param>
        public override void mtyqq(xwbyz material)
        {
            SharpDX.Direct3D9.Material m_mat;
            m_mat = new SharpDX.Direct3D9.Material();
            // Byte channels from 0 to 255 are divided by 255 to get the 0 to 1 range; for example,
            // 128 becomes about 0.502.
            m_mat.Ambient = new RawColor4(material.mtsqk.R / 255.0f, material.mtsqk.G / 255.0f, material.mtsqk.B / 255.0f, material.mtsqk.A / 255.0f);
            m_mat.Diffuse = new RawColor4(material.mtsql.R / 255.0f, material.mtsql.G / 255.0f, material.mtsql.B / 255.0f, material.mtsql.A / 255.0f);
            m_mat.Emissive = new RawColor4(material.mttyy.R / 255.0f, material.mttyy.G / 255.0f, material.mttyy.B / 255.0f, material.mttyy.A / 255.0f);
            m_mat.Specular = new RawColor4(material.mtsqm.R / 255.0f, material.mtsqm.G / 255.0f, material.mtsqm.B / 255.0f, material.mtsqm.A / 255.0f);
            m_mat.Power = material.mttyz;
            // The fixed-function material is always set on the device, even when an effect is
            // bound.
            mtqfk.Material = m_mat;
            if (mtqef != null)
            {
                // Only diffuse, specular and power are copied to the effect. Ambient and emissive
                // reach only the device material.
                mtqef.SetValue<RawColor4>(jjkxj.mudtt(8107), m_mat.Diffuse);
                mtqef.SetValue<RawColor4>(jjkxj.mudtt(8155), m_mat.Specular);
                mtqef.SetValue<float>(jjkxj.mudtt(7721), m_mat.Power);
            }
        }
        ///#XX=Methods 'Disposing'
        ///@@<summary>Clean all resources that need disposing.</summary>
        ///@@<param name="disposing">True if managed classes should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                // mtqiz runs first, before the effect and mtqfr are disposed.
                this.mtqiz();
                // Effect.
                if (mtqef != null)
                {
                    if (mtqef.IsDisposed == false)
                    {
                        // Clearing the effect textures is wrapped in a try block with an empty
                        // catch, so a failure there does not stop the disposal.
                        try
                        {
                            mtqef.SetTexture(jjkxj.mudtt(7719), null);
                            mtqef.SetTexture(jjkxj.mudtt(7732), null);
                        }
                        catch
                        {
                        }
                        // The technique is cleared before the effect object is disposed.
                        mtqef.Technique = null;
                        mtqef.Dispose();
                    }
                }
                if (mtqfr != null)
                {
                    mtqfr.Dispose();
                }
            }
            // base.Dispose runs, and then all references are nulled and the frame count is reset,
            // whatever the value of disposing.
            base.Dispose(disposing);
            m_uiFrameCount = 0;
            mtqef = null;
            mtqfr = null;
            mtqde = null;
            mtqdf = null;
            mtqdg = null;
            mtqfd = null;
            mtqdh = null;
            mtqdb = null;
            mtqdd = null;
            mtqcu = null;
            mtqei = null;
            mtqej = null;
            mtqek = null;
            mtqel = null;
            mtqem = null;
            mtqep = null;
            mtqeq = null;
            mtqen = null;
            mtqeo = null;
            mtqer = null;
            mtqes = null;
            mtqet = null;
            mtqeu = null;
            mtqev = null;
            mtqdk = null;
            mtqdp = null;
            mtqdn = null;
            mtqds = null;
            mtqdv = null;
            mtqdy = null;
            mtqgd = null;
            mtqfe = null;
            mtqff = null;
            mtqcr = null;
            mtqcs = null;
            mtqcj = null;
        }
        ///#XX=Methods : 'Scissor rect'
        #endregion
        #region Scissor rect
        ///#XX=Methods : 'Scissor rect'
        ///@@<summary>Set scissor rectangle.</summary>
        ///@@<param name="scissorRect">Scissor rectangle.</param>
        public override void mttdv(RectangleRD scissorRect)
        {
            // Each coordinate is rounded by adding 0.5 and truncating. Negative X or Y becomes 0;
            // for example, 10.4 gives 10 and -3 gives -2, which is clamped to 0.
            int x = (int)(scissorRect.X + 0.5f);
            if (x < 0)
            {
                x = 0;
            }
            int y = (int)(scissorRect.Y + 0.5f);
            if (y < 0)
            {
                y = 0;
            }
            // Width and height are cut at the back buffer edge. Example: x = 100 and width = 800
            // with a 640-wide buffer gives w = 540.
            int w = (int)(scissorRect.Width + 0.5f);
            if (w + x > m_iBackBufferW)
            {
                w = m_iBackBufferW - x;
            }
            int h = (int)(scissorRect.Height + 0.5f);
            if (h + y > m_iBackBufferH)
            {
                h = m_iBackBufferH - y;
            }
            if (mtqfk != null)
            {
                // The rectangle is given as left, top, right and bottom edges.
                mtqfk.ScissorRect = new RawRectangle(x, y, x + w, y + h);
                // Scissor testing is turned off only when both width and height are zero or
                // negative. The rectangle is assigned either way.
                if (scissorRect.Width <= 0 && scissorRect.Height <= 0)
                {
                    mtqfk.SetRenderState(RenderState.ScissorTestEnable, false);
                }
                else
                {
                    mtqfk.SetRenderState(RenderState.ScissorTestEnable, true);
                }
            }
        }
        ///@@<summary>Get current scissor rectangle.</summary>
        ///@@<returns>Scissor rectangle.</returns>
        public override RectangleRD mttdu()
        {
            if (mtqfk != null)
            {
                // Converts the device's edges back into position and size.
                RawRectangle scissor = mtqfk.ScissorRect;
                return new RectangleRD(scissor.Left, scissor.Top, scissor.Right - scissor.Left, scissor.Bottom - scissor.Top);
            }
            // Without a device, an empty rectangle is returned.
            return RectangleRD.Empty;
        }
        #endregion
        #region Clipping
        ///#XX=Methods : 'Clipping'
        ///@@<summary>Start clipping area.</summary>
        ///@@<param name="clip">Clipping shape.</param>
        public override void mttdg(jjksk clip)
        {
            if (clip != null)
            {
                // The first phase draws the clip shape with an Always test and the Replace
                // operation, writing 1 into the stencil wherever the shape covers.
                mtqfk.SetRenderState(RenderState.StencilEnable, true);
                mtqfk.SetRenderState(RenderState.StencilFunc, SharpDX.Direct3D9.Compare.Always);
                mtqfk.SetRenderState(RenderState.StencilRef, 1);
                mtqfk.SetRenderState(RenderState.StencilMask, -1);
                mtqfk.SetRenderState(RenderState.StencilWriteMask, -1);
                mtqfk.SetRenderState(RenderState.StencilPass, SharpDX.Direct3D9.StencilOperation.Replace);
                mtqfk.SetRenderState(RenderState.StencilFail, SharpDX.Direct3D9.StencilOperation.Keep);
                mtqfk.SetRenderState(RenderState.StencilZFail, SharpDX.Direct3D9.StencilOperation.Keep);
                // Means we don't write our clip shape to depth buffer.
                mtqfk.SetRenderState(RenderState.ZWriteEnable, false);
                // The anti-alias values are read before mtqjd(1, 1, 2) changes the setup, so they
                // can be passed back afterwards.
                int iAntiAliasLevel = this.mtqgb;
                int iAntiAliasLevelType = this.mtqgc;
                mtqjd(1, 1, 2);
                mtqfk.SetRenderState(RenderState.SeparateAlphaBlendEnable, false);
                // The shape is drawn with depth writes off and separate alpha blending disabled,
                // so only the stencil records it.
                mttde(clip);
                mtqfk.SetRenderState(RenderState.ZWriteEnable, true);
                // Restores the saved anti-alias setup.
                mtqjd(1, iAntiAliasLevel, iAntiAliasLevelType);
                // From here on, drawing passes only where the stencil equals 1, meaning inside the
                // shape. Pixels that fail the test have their stencil set to zero.
                mtqfk.SetRenderState(RenderState.StencilFunc, SharpDX.Direct3D9.Compare.Equal);
                mtqfk.SetRenderState(RenderState.StencilPass, SharpDX.Direct3D9.StencilOperation.Keep);
                mtqfk.SetRenderState(RenderState.StencilFail, SharpDX.Direct3D9.StencilOperation.Zero);
                mtqfk.SetRenderState(RenderState.StencilZFail, SharpDX.Direct3D9.StencilOperation.Keep);
            }
        }
        ///@@<summary>End clipping area.</summary>
        ///@@<param name="clip">Clipping shape.</param>
        public override void mtteq(jjksk clip)
        {
            if (clip != null)
            {
                // The shape is drawn again, this time with the Zero operation, clearing the marks
                // that the start call wrote inside it.
                mtqfk.SetRenderState(RenderState.StencilEnable, true);
                mtqfk.SetRenderState(RenderState.StencilFunc, SharpDX.Direct3D9.Compare.Always);
                mtqfk.SetRenderState(RenderState.StencilRef, 1);
                mtqfk.SetRenderState(RenderState.StencilMask, -1);
                mtqfk.SetRenderState(RenderState.StencilWriteMask, -1);
                mtqfk.SetRenderState(RenderState.StencilPass, SharpDX.Direct3D9.StencilOperation.Zero);
                mtqfk.SetRenderState(RenderState.ZWriteEnable, false);
                int iAntiAliasLevel = this.mtqgb;
                int iAntiAliasLevelType = this.mtqgc;
                // Uses the same temporary anti-alias setup and restore as the start call.
                mtqjd(1, 1, 2);
                mtqfk.SetRenderState(RenderState.SeparateAlphaBlendEnable, false);
                mttde(clip);
                mtqfk.SetRenderState(RenderState.ZWriteEnable, true);
                mtqjd(1, iAntiAliasLevel, iAntiAliasLevelType);
                // Leaves the same Equal-to-1 stencil test active after the marks are cleared.
                mtqfk.SetRenderState(RenderState.StencilFunc, SharpDX.Direct3D9.Compare.Equal);
                mtqfk.SetRenderState(RenderState.StencilPass, SharpDX.Direct3D9.StencilOperation.Keep);
                mtqfk.SetRenderState(RenderState.StencilFail, SharpDX.Direct3D9.StencilOperation.Zero);
                mtqfk.SetRenderState(RenderState.StencilZFail, SharpDX.Direct3D9.StencilOperation.Keep);
            }
        }
        #endregion
        ///@@<summary>Set lights to current device.</summary>
        ///@@<param name="lights">List of lights to be set to device.</param>
        public override void mudvz(float[] lights, int[] lightsType)
        {
            RawVector4[] m_direction = new RawVector4[lights.Length];
            for (int i = 0; i < lights.Length; i++)
            {
                m_direction[i].X = lights[i];
            }

            RawColor4[] m_colors = new RawColor4[lightsType.Length];
        }
        ///@@<summary>Disable stencil test.</summary>
        public override void mttdk()
        {
            // Turns off the stencil test that the clipping calls enabled.
            mtqfk.SetRenderState(RenderState.StencilEnable, false);
        }
        ///@@<summary>Create Direct3D device vertex buffer from gradient list.</summary>
        ///@@<param name="gradient">List of gradient points.</param>
        ///@@<returns>Direct3D device specific mesh.</returns>
        public override jjksk mudwa(PointFloat[] gradient, ColorRD[] colors)
        {
            // osffj carries the gradient points, the colors and the output vertex array. Its mtqme
            // callback fills one output entry per point index.
            jjkjr.osffj mr = new jjkjr.osffj();
            mr.mtqmb = gradient;
            mr.mtqmc = colors;
            // The mesh is created with type mtqbx before its vertices are known.
            jjkjo mesh = new jjkjo(this) { mtqam = jjkjp.mtqbx };
            //
            // Create mesh.
            //
            if (mr.mtqmb != null)
            {
                var point_count = mr.mtqmb.Length;
                // One vertex slot is allocated per gradient point, so the parallel loop writes to
                // separate indices.
                mr.mtqmd = new jjkjt[point_count];
                // The loop runs mtqme for indices 0 to point_count - 1, using the options from
                // jjkim.mtpwk.
                System.Threading.Tasks.Parallel.For(0, point_count, jjkim.mtpwk,
                    mr.mtqme);
                //               
                // Set vertices.
                //
                if (mtqcv == true)
                {
                    // When mtqcv is true, the vertex array is kept on the mesh as is. Otherwise
                    // mtqjx converts it into mtqao.
                    mesh.mtqbi = mr.mtqmd;
                }
                else
                {
                    mesh.mtqao = mtqjx(mr.mtqmd);
                }
            }
            // A null gradient yields a mesh without vertices.
            return mesh;
        }
        #endregion
        #region Private methods
        #region Conversions and mapping
        #endregion
        #region Unmanaged resources
        #endregion
        #region Debug
        #endregion
        #endregion
    }
}
