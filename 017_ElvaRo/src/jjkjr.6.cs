/*
 * Manages a Direct3D 9 device for a chart renderer and turns point markers into vertex arrays.
 * mtqja creates the device through mtqgy. mtqjb and mtqji find the highest multisample level that
 * the default adapter supports. mtqje rebuilds the objects tied to the device mtqfk (vertex
 * declarations, line, sprite, font buffers and effects), and mtqiz disposes them together with the
 * device. Other members release buffers, textures and surfaces, report resource sizes and set
 * blend render states. mttdy picks a geometry builder by marker shape; for bordered shapes it
 * builds one template at the origin with placeholder colours, and mtqjl copies that template to
 * every point.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine9;
using ElvaRo.WPF.ChartingMVVM;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;

[Description("DirectX9 Rendering engine for LanneRen.")]
internal partial class jjkjr : RenderingEngineBase
{
    /// <summary>
    /// Tears down everything tied to the device. In WPF mode the control's image source is detached
    /// first, before the objects behind it are disposed. Every field is nulled after disposal, so
    /// calling this twice is harmless.
    /// </summary>
    private void mtqiz()
    {
        if (m_bIsWPFControl && mtqct != null)
        {
            mtqct.Source = null;
        }
        mtqiw();
        // mtqdm, mtqdo, mtqdq, mtqdt, mtqdw and mtqdz are the streams that mtqje loads effects
        // from. Once they are nulled here, mtqje skips those effects until the streams are set
        // again.
        if (mtqdm != null)
        {
            mtqdm.Dispose();
            mtqdm = null;
        }
        if (mtqdo != null)
        {
            mtqdo.Dispose();
            mtqdo = null;
        }
        if (mtqdq != null)
        {
            mtqdq.Dispose();
            mtqdq = null;
        }
        if (mtqdt != null)
        {
            mtqdt.Dispose();
            mtqdt = null;
        }
        if (mtqdw != null)
        {
            mtqdw.Dispose();
            mtqdw = null;
        }
        if (mtqdz != null)
        {
            mtqdz.Dispose();
            mtqdz = null;
        }
        // These are the effects created from the streams above. The pairs are mtqdm to mtqdk,
        // mtqdo to mtqdn, mtqdq to mtqdp, mtqdt to mtqds, mtqdw to mtqdv and mtqdz to mtqdy.
        if (mtqdk != null)
        {
            mtqdk.Dispose();
            mtqdk = null;
        }
        if (mtqdn != null)
        {
            mtqdn.Dispose();
            mtqdn = null;
        }
        if (mtqdp != null)
        {
            mtqdp.Dispose();
            mtqdp = null;
        }
        if (mtqds != null)
        {
            mtqds.Dispose();
            mtqds = null;
        }
        if (mtqdv != null)
        {
            mtqdv.Dispose();
            mtqdv = null;
        }
        if (mtqdy != null)
        {
            mtqdy.Dispose();
            mtqdy = null;
        }
        if (mtqef != null)
        {
            // mtqef is checked for IsDisposed because it may already have been disposed elsewhere;
            // the other fields are not checked.
            if (!mtqef.IsDisposed)
            {
                mtqef.Dispose();
            }
            mtqef = null;
        }
        mttqz(ref mtqgt);
        // mtqfk is the device itself, so it is released after the objects created on it. In WPF
        // mode, mudur is raised only when a device actually existed.
        if (mtqfk != null)
        {
            mtqfk.Dispose();
            mtqfk = null;
            if (m_bIsWPFControl)
            {
                mudur(EventArgs.Empty);
            }
        }
        if (m_bIsWPFControl)
        {
            mtqfi = IntPtr.Zero;
            if (mtqgg != null)
            {
                mtqgg.Dispose();
                mtqgg = null;
            }
        }
        if (mtqez != null)
        {
            mtqez.Dispose();
            mtqez = null;
        }
    }

    /// <summary>
    /// Creates the device for the host control. mtqda is cleared first and stays false if creation
    /// is skipped or fails.
    /// </summary>
    private void mtqja(bool reset)
    {
        mtqda = false;
        object control = mtqcs;
        if (m_bIsWPFControl)
        {
            // A WPF control narrower or shorter than one device-independent pixel gets no device.
            // An element that has not been laid out yet has an actual size of 0, so nothing is
            // created until layout gives it a size.
            if (mtqcs.ActualWidth < 1.0 || mtqcs.ActualHeight < 1.0)
            {
                return;
            }
        }
        // The device type chooses how errors are handled. For type mtsks only jjksl exceptions are
        // caught, and they are shown in a message box; any other exception reaches the caller. For
        // other types, any exception becomes a recoverable-error engine message that carries the
        // exception text.
        bool flag = m_rendererDeviceType == jjkne.mtsks;
        jjknr createParams = new jjknr
        {
            mtslw = m_uiAntiAliasFactor,
            mtslx = m_bVSync,
            mtsly = mtttx,
            mtslz = m_deviceTypeRE,
            mtsma = m_bDesignMode,
            mtsmb = m_bIsWPFControl
        };
        if (!flag)
        {
            try
            {
                // Both branches force m_deviceTypeRE to mtsgw before calling mtqgy.
                m_deviceTypeRE = (createParams.mtslz = jjkmd.mtsgw);
                mtqgy(control, createParams, reset);
            }
            catch (Exception ex)
            {
                mttun(MessageSeverity.RecoverableError, EngineMessageType.RenderDeviceCreateFailed, jjkxj.mudtt(2650),
                    ex.ToString(), this, this, DateTime.Now);
            }
        }
        else
        {
            try
            {
                m_deviceTypeRE = jjkmd.mtsgw;
                mtqgy(control, createParams, reset);
            }
            catch (jjksl ex2)
            {
                System.Windows.Forms.MessageBox.Show(jjkvg.mttqg(ex2.mttrv), ex2.mttrw);
            }
        }
    }

    /// <summary>
    /// Returns the highest multisample factor, at or below requestedFactor, that passes both checks
    /// in mtqji, or 0 for no multisampling. A null direct3D returns the request unchanged. Factors
    /// of 0 or 1 return 0.
    /// </summary>
    private uint mtqjb(Direct3D direct3D, uint requestedFactor, out int qualityLevels)
    {
        qualityLevels = 1;
        uint result = 0u;
        if (direct3D != null)
        {
            Format format = Format.D16;
            Format format2 = Format.A8R8G8B8;
            bool flag = false;
            if (requestedFactor <= 1u)
            {
                result = 0u;
                flag = true;
            }
            else
            {
                // Counts down one step at a time, so a request of 8 tries 8, 7, 6 and so on. If 8
                // fails and 7 passes, the result is 7. If every value down to 2 fails, the method
                // returns 0. The cast works because the MultisampleType values from two upward
                // equal their sample counts.
                for (uint num = requestedFactor; num >= 2u; num--)
                {
                    if (mtqji(format, format2, (MultisampleType)num, out qualityLevels, direct3D))
                    {
                        result = num;
                        flag = true;
                        // When the chosen level offers more than one quality level, an information
                        // message reports the count before stopping. For example, factor 4 with 3
                        // quality levels returns 4 and logs 3.
                        if (qualityLevels <= 1)
                        {
                            break;
                        }
                        mttun(MessageSeverity.Information, EngineMessageType.MultisamplingQualityLevels,
                            jjkvg.mttqg(EngineMessageType.MultisamplingQualityLevels),
                            string.Format(jjkxj.mudtt(3566), qualityLevels), this, null, DateTime.Now);
                        break;
                    }
                }
            }
            if (flag)
            {
                return result;
            }
            return 0u;
        }
        return requestedFactor;
    }

    /// <summary>
    /// Releases a jjkjk buffer. Under lock mtqfn it drops the buffer from the list mtqdg, if
    /// present, and calls mtpzz unless the buffer is already disposed. Only then is the caller's
    /// reference cleared. Items of any other type, including null, are left untouched.
    /// </summary>
    public override void mtqit(ref object item)
    {
        if (item is jjkjk buffer)
        {
            lock (mtqfn)
            {
                int num = mtqdg.IndexOf(buffer);
                if (0 <= num)
                {
                    mtqdg.RemoveAt(num);
                }
                if (!buffer.IsDisposed)
                {
                    buffer.mtpzz();
                }
            }
            item = null;
        }
    }

    /// <summary>
    /// Same pattern for jjkjl buffers, using list mtqdf and lock mtqfo. Here the lock covers only
    /// the list removal, and mtpzz runs after it is released.
    /// </summary>
    public override void mtqiu(ref object item)
    {
        if (item is jjkjl buffer)
        {
            lock (mtqfo)
            {
                int num = mtqdf.IndexOf(buffer);
                if (0 <= num)
                {
                    mtqdf.RemoveAt(num);
                }
            }
            if (!buffer.IsDisposed)
            {
                buffer.mtpzz();
            }
            item = null;
        }
    }

    /// <summary>
    /// Disposes a plain Surface directly. For a jjkjz it disposes and nulls mtqro and mtqrp,
    /// skipping either one if it is null or already disposed; mtqrq is not touched. Other resource
    /// types are ignored.
    /// </summary>
    public override void mueaj(object resource)
    {
        if (resource is Surface surface)
        {
            surface.Dispose();
            return;
        }
        if (resource is jjkjz texture)
        {
            if (texture.mtqro != null && !texture.mtqro.IsDisposed)
            {
                texture.mtqro.Dispose();
                texture.mtqro = null;
            }
            if (texture.mtqrp != null && !texture.mtqrp.IsDisposed)
            {
                texture.mtqrp.Dispose();
                texture.mtqrp = null;
            }
        }
    }

    /// <summary>
    /// Returns the pixel size of a resource. An int is taken as an id and looked up in mttfk. A
    /// Surface uses its description. A jjkjz uses mtqrp first, then mtqrq. Null, any other type, or
    /// a jjkjz with neither surface yields (0, 0).
    /// </summary>
    public override PointInt mueak(object resource = null)
    {
        PointInt result = default(PointInt);
        if (resource != null)
        {
            if (resource is int)
            {
                jjksx entry = mttfk.mttqx((int)resource);
                result.X = entry.mtrvu;
                result.Y = entry.mtrvv;
            }
            else if (resource is Surface surface)
            {
                result.X = surface.Description.Width;
                result.Y = surface.Description.Height;
            }
            else if (resource is jjkjz texture)
            {
                if (texture.mtqrp != null)
                {
                    result.X = texture.mtqrp.Description.Width;
                    result.Y = texture.mtqrp.Description.Height;
                }
                else if (texture.mtqrq != null)
                {
                    result.X = texture.mtqrq.Description.Width;
                    result.Y = texture.mtqrq.Description.Height;
                }
            }
        }
        return result;
    }

    public override void mueal(bool value)
    {
        m_IsPrimitiveVerticesPalettedByValue = value;
    }

    /// <summary>
    /// Multisample antialiasing is switched on only when the factor is above 1, since 0 and 1 both
    /// mean no multisampling. m_AntiAliasState records which case applied, and then the default
    /// blend setup is applied.
    /// </summary>
    private void mtqjc()
    {
        mtqfk.SetRenderState(RenderState.MultisampleAntialias, m_uiAntiAliasFactor > 1u);
        m_AntiAliasState = ((m_uiAntiAliasFactor > 1u) ? xwbyy.mtypj : xwbyy.mtypk);
        mtqjd(1, 5, 6);
    }

    /// <summary>
    /// Enables alpha blending with the given operation and factors and remembers the two factors in
    /// mtqgb and mtqgc. When mtqcz is set, alpha is blended separately from colour with fixed
    /// factors; otherwise separate alpha blending is turned off explicitly so an earlier setting
    /// does not remain.
    /// </summary>
    private void mtqjd(int blendOperation, int sourceBlend, int destinationBlend)
    {
        mtqfk.SetRenderState(RenderState.AlphaBlendEnable, true);
        mtqfk.SetRenderState(RenderState.BlendOperation, blendOperation);
        mtqfk.SetRenderState(RenderState.SourceBlend, sourceBlend);
        // The render state for the destination factor is not a constant; its id is read from mtqfs
        // and cast to RenderState.
        mtqfk.SetRenderState((RenderState)mtqfs, destinationBlend);
        if (mtqcz)
        {
            mtqfk.SetRenderState(RenderState.SeparateAlphaBlendEnable, true);
            mtqfk.SetRenderState(RenderState.BlendOperationAlpha, BlendOperation.Add);
            mtqfk.SetRenderState(RenderState.SourceBlendAlpha, Blend.InverseDestinationAlpha);
            mtqfk.SetRenderState(RenderState.DestinationBlendAlpha, Blend.SourceAlphaSaturated);
        }
        else
        {
            mtqfk.SetRenderState(RenderState.SeparateAlphaBlendEnable, false);
        }
        mtqgb = sourceBlend;
        mtqgc = destinationBlend;
    }

    /// <summary>
    /// Rebuilds the objects that belong to the device mtqfk, so it needs a live device. Each old
    /// object is disposed before its replacement is created. This applies to one vertex declaration
    /// per vertex type, the line drawer, the font buffers and the sprite. It then calls mtqiy and
    /// reloads the effects.
    /// </summary>
    private void mtqje()
    {
        if (mtqei != null)
        {
            mtqei.Dispose();
            mtqei = null;
        }
        mtqei = new VertexDeclaration(mtqfk, jjkjw.mtqrj);
        if (mtqej != null)
        {
            mtqej.Dispose();
            mtqej = null;
        }
        mtqej = new VertexDeclaration(mtqfk, jjkjt.mtqrj);
        if (mtqek != null)
        {
            mtqek.Dispose();
            mtqek = null;
        }
        mtqek = new VertexDeclaration(mtqfk, jjkju.mtqrj);
        if (mtqel != null)
        {
            mtqel.Dispose();
            mtqel = null;
        }
        mtqel = new VertexDeclaration(mtqfk, jjkjv.mtqrj);
        if (mtqem != null)
        {
            mtqem.Dispose();
            mtqem = null;
        }
        mtqem = new VertexDeclaration(mtqfk, jjkjx.mtqrj);
        if (mtqen != null)
        {
            mtqen.Dispose();
            mtqen = null;
        }
        mtqen = new VertexDeclaration(mtqfk, jjkke.mtqrj);
        if (mtqeo != null)
        {
            mtqeo.Dispose();
            mtqeo = null;
        }
        mtqeo = new VertexDeclaration(mtqfk, jjkkf.mtqrj);
        if (mtqep != null)
        {
            mtqep.Dispose();
            mtqep = null;
        }
        mtqep = new VertexDeclaration(mtqfk, jjkka.mtqrj);
        if (mtqeq != null)
        {
            mtqeq.Dispose();
            mtqeq = null;
        }
        mtqeq = new VertexDeclaration(mtqfk, jjkkb.mtqrj);
        if (mtqer != null)
        {
            mtqer.Dispose();
            mtqer = null;
        }
        mtqer = new VertexDeclaration(mtqfk, jjkkn.mtqrj);
        if (mtqes != null)
        {
            mtqes.Dispose();
            mtqes = null;
        }
        mtqes = new VertexDeclaration(mtqfk, jjkkg.mtqrj);
        if (mtqet != null)
        {
            mtqet.Dispose();
        }
        mtqet = new VertexDeclaration(mtqfk, jjkka.mtqrv);
        // Declaration for a 28-byte vertex with three parts. A float3 position sits at offset 0. A
        // float3 at offset 12 is bound to texture coordinate usage index 1, not 0. A packed colour
        // sits at offset 24.
        VertexElement[] elements = new VertexElement[]
        {
            new VertexElement(0,
                0,
                DeclarationType.Float3,
                DeclarationMethod.Default,
                DeclarationUsage.Position,
                0),
            new VertexElement(0,
                12,
                DeclarationType.Float3,
                DeclarationMethod.Default,
                DeclarationUsage.TextureCoordinate,
                1),
            new VertexElement(0,
                24,
                DeclarationType.Color,
                DeclarationMethod.Default,
                DeclarationUsage.Color,
                0),
            VertexElement.VertexDeclarationEnd
        };
        if (mtqeu != null)
        {
            mtqeu.Dispose();
        }
        mtqeu = new VertexDeclaration(mtqfk, elements);
        if (mtqev != null)
        {
            mtqev.Dispose();
        }
        mtqev = new VertexDeclaration(mtqfk, jjkkh.mtqrj);
        // The device starts with the mtqei declaration active.
        mtqfk.VertexDeclaration = mtqei;
        if (mtqfd != null)
        {
            mtqfd.Dispose();
        }
        mtqfd = new Line(mtqfk);
        mtqfd.Antialias = false;
        // A pattern of -1 has every bit set, so lines are solid one-pixel lines with antialiasing
        // off.
        mtqfd.Pattern = -1;
        mtqfd.PatternScale = 1f;
        mtqfd.Width = 1f;
        // The old font buffers are released through mtpzw and their collection is cleared before
        // being replaced.
        if (mtqcu != null)
        {
            mtqcu.mtpzw();
            mtqcu.mtpzx.Clear();
        }
        mtqcu = new DirectXFontBuffers();
        if (mtqdb != null)
        {
            mtqdb.Dispose();
        }
        mtqdb = new Sprite(mtqfk);
        mtqiy();
        ShaderFlags shaderFlags = ShaderFlags.None;
        shaderFlags |= ShaderFlags.EnableBackwardsCompatibility;
        // Each stream is rewound to position 0 before loading, because an earlier load leaves it
        // at the end and FromStream would then read nothing. An effect is created only when its
        // stream exists.
        if (mtqdm != null)
        {
            mtqdm.Position = 0L;
            mtqdk = Effect.FromStream(mtqfk, mtqdm, shaderFlags);
        }
        if (mtqdq != null)
        {
            mtqdq.Position = 0L;
            mtqdp = Effect.FromStream(mtqfk, mtqdq, shaderFlags);
        }
        if (mtqdo != null)
        {
            mtqdo.Position = 0L;
            mtqdn = Effect.FromStream(mtqfk, mtqdo, shaderFlags);
        }
        if (mtqdt != null)
        {
            mtqdt.Position = 0L;
            mtqds = Effect.FromStream(mtqfk, mtqdt, shaderFlags);
        }
        if (mtqdw != null)
        {
            mtqdw.Position = 0L;
            mtqdv = Effect.FromStream(mtqfk, mtqdw, shaderFlags);
        }
        if (mtqdz != null)
        {
            mtqdz.Position = 0L;
            mtqdy = Effect.FromStream(mtqfk, mtqdz, shaderFlags);
        }
    }

    /// <summary>
    /// Releases the back buffer and its surfaces. With releaseImage set, the D3DImage back buffer
    /// is set to IntPtr.Zero so WPF stops using the old surface; D3DImage requires this to happen
    /// between Lock and Unlock.
    /// </summary>
    private void mtqjf(bool releaseImage)
    {
        if (releaseImage && mttuc != null)
        {
            mttuc.Lock();
            mttuc.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
            mttuc.Unlock();
        }
        if (mtqgd != null)
        {
            mtqgd.Dispose();
            mtqgd = null;
        }
        mtqjg();
    }

    /// <summary>
    /// Disposes and nulls mtqfe and mtqff. The method is called from mtqjf and can also be called
    /// by itself.
    /// </summary>
    private void mtqjg()
    {
        if (mtqfe != null)
        {
            mtqfe.Dispose();
            mtqfe = null;
        }
        if (mtqff != null)
        {
            mtqff.Dispose();
            mtqff = null;
        }
    }

    /// <summary>
    /// Disposes and nulls mtqfg and mtqfh, the pair that mtqjf does not release.
    /// </summary>
    private void mtqjh()
    {
        if (mtqfg != null)
        {
            mtqfg.Dispose();
            mtqfg = null;
        }
        if (mtqfh != null)
        {
            mtqfh.Dispose();
            mtqfh = null;
        }
    }

    /// <summary>
    /// Looks for the adapter with ordinal 0 and asks whether that adapter, with device type mtqcw
    /// in windowed mode, supports the multisample type for the colour format and then for the depth
    /// format. Both checks must pass.
    /// </summary>
    private bool mtqji(Format depthFormat, Format colorFormat, MultisampleType multisampleType, out int qualityLevels,
        Direct3D direct3D)
    {
        AdapterInformation adapterInformation = null;
        foreach (AdapterInformation adapter in direct3D.Adapters)
        {
            if (adapter.Adapter == 0)
            {
                adapterInformation = adapter;
                break;
            }
        }
        qualityLevels = 1;
        // The && stops after a failed colour check. When both checks run, qualityLevels holds the
        // result of the depth check, because the second call overwrites it.
        if (direct3D.CheckDeviceMultisampleType(adapterInformation.Adapter, mtqcw, colorFormat, true, multisampleType,
                out qualityLevels, out var _) && direct3D.CheckDeviceMultisampleType(adapterInformation.Adapter, mtqcw,
                depthFormat, true, multisampleType, out qualityLevels, out var _))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fills data with vertex data for markers drawn at each point. An existing jjkjo is reused;
    /// otherwise a new one is created and written back through the ref. Null or empty points reset
    /// data through mttrk and return.
    /// </summary>
    public override void mttdy(ref jjksk data, PointFloat[] points, jjkok style, bool allowSimple, bool forceSimple,
        int[] pointColors = null, PointColoringTarget coloringTarget = PointColoringTarget.Off)
    {
        if (points == null || points.Length < 1)
        {
            jjksk.mttrk(ref data);
            return;
        }
        jjkmt shape = style.mtsrh;
        int textureId = style.mtsri;
        bool useTexture = style.mtsrj;
        float width = style.mtqmj;
        float height = style.mtsrk;
        float angle = style.mtsrs;
        float borderWidth = style.mtsrq;
        int color1Value = style.mtsrl;
        int color2Value = style.mtsrm;
        int color3Value = style.mtsrn;
        int detail = style.mtsrt;
        int borderColorValue = style.mtsrr;
        jjkms gradient = style.mtsro;
        jjkmp fillStyle = style.mtsrp;
        float shapeParameter = style.mtsru;
        bool flag = false;
        jjkls color1 = (jjkls)color1Value;
        jjkls color2 = (jjkls)color2Value;
        jjkls color3 = (jjkls)color3Value;
        jjkls borderColor = (jjkls)borderColorValue;
        // Per-point colours replace only the one colour named by coloringTarget. The other colours
        // keep the single style value, converted to jjkls.
        if (coloringTarget != PointColoringTarget.Off && pointColors != null && pointColors.Length != 0)
        {
            switch (coloringTarget)
            {
                case PointColoringTarget.Color1:
                    color1 = (jjkls)pointColors;
                    break;
                case PointColoringTarget.Color2:
                    color2 = (jjkls)pointColors;
                    break;
                case PointColoringTarget.Color3:
                    color3 = (jjkls)pointColors;
                    break;
                case PointColoringTarget.BorderColor:
                    borderColor = (jjkls)pointColors;
                    break;
            }
        }
        jjkjo renderData;
        if (data is jjkjo)
        {
            renderData = (data as jjkjo);
        }
        else
        {
            renderData = new jjkjo(this);
            data = renderData;
        }
        jjkjz texture = mttfk.mttqx(textureId) as jjkjz;
        // Shape mtsjr builds its geometry through mtqkm and uses drawing mode mtqbw. When the
        // texture id changes, the previous id is passed to mttqz and the new id to mttqw before
        // the texture is stored.
        if (shape == jjkmt.mtsjr)
        {
            renderData.mtqam = jjkjp.mtqbw;
            renderData.mtqbn = mtqkm(points, width, height, borderWidth, angle, detail);
            if (texture != null && texture.mtqro != null)
            {
                if (renderData.mtqah != textureId)
                {
                    mttfk.mttqz(renderData.mtqah);
                    renderData.mtqah = textureId;
                    texture.mttqh = textureId;
                    mttfk.mttqw(textureId, 1);
                }
                renderData.mtqag = texture;
            }
        }
        else
        {
            int num = points.Length;
            // The simple path writes one vertex per point: position plus color1[i]. It is taken
            // when there is no border, the size is at most 1 by 1 and simple drawing is allowed,
            // or whenever forceSimple is set.
            if ((borderWidth <= 0f && width <= 1f && height <= 1f && allowSimple) || forceSimple)
            {
                renderData.mtqam = jjkjp.mtqbx;
                jjkjt[] array = new jjkjt[num];
                for (int i = 0; i < num; i++)
                {
                    array[i].mtpzj = (uint)color1[i];
                    array[i].mtpzo = points[i].X;
                    array[i].mtpzp = points[i].Y;
                }
                // With mtqcv set, the raw vertex array is kept in mtqbi. Otherwise it is passed to
                // mtqjx and the result is stored in mtqao. The same choice is repeated for the
                // shaped path below.
                if (mtqcv)
                {
                    renderData.mtqbi = array;
                }
                else
                {
                    renderData.mtqao = mtqjx(array);
                }
            }
            else
            {
                jjkjt[] array2 = null;
                // The outer size includes the border on both sides. Width 6 with border 1 gives an
                // outer width of 8.
                float num2 = height + 2f * borderWidth;
                float num3 = width + 2f * borderWidth;
                renderData.mtqam = jjkjp.mtqbt;
                switch (shape)
                {
                    case jjkmt.mtsjl:
                        // Bordered shapes are built once for a single point at the origin.
                        // Placeholder colours are 0 for the border and 1 and 2 for the fill. mtqjl
                        // then copies the template to every point and swaps in the real colours.
                        if (borderWidth > 0f)
                        {
                            PointFloat[] array5 = new PointFloat[1];
                            Vector2[] outputVectors;
                            jjkjt[] array3 = mtqhd(array5, shape, texture, useTexture, num3, num2, borderWidth, angle,
                                out outputVectors, (jjkls)0);
                            jjkjt[] array4 = mtqhh(array5, (jjkls)1, (jjkls)2, gradient, fillStyle, outputVectors);
                            array2 = mtqjl(points, color1, color2, borderColor, array3, array4);
                        }
                        else
                        {
                            array2 = mtqhe(points, shape, texture, useTexture, width, height, borderWidth, angle,
                                color1, color2, gradient, fillStyle);
                        }
                        break;
                    case jjkmt.mtshn:
                        if (borderWidth > 0f)
                        {
                            PointFloat[] array7 = new PointFloat[1];
                            Vector2[] outputVectors2;
                            jjkjt[] array6 = mtqhj(array7, width, height, num3, num2, angle, (jjkls)0,
                                out outputVectors2);
                            jjkjt[] array8 = mtqhk(array7, shape, texture, useTexture, width, height, borderWidth,
                                angle, (jjkls)1, (jjkls)2, gradient);
                            array2 = mtqjl(points, color1, color2, borderColor, array6, array8);
                        }
                        else
                        {
                            array2 = mtqhk(points, shape, texture, useTexture, width, height, borderWidth, angle,
                                color1, color2, gradient);
                        }
                        break;
                    case jjkmt.mtsjp:
                        array2 = mtqhl(points, width, height, borderWidth, angle, color1, color2, borderColor,
                            gradient);
                        break;
                    case jjkmt.mtsjq:
                        array2 = mtqhi(points, shape, texture, useTexture, width, height, borderWidth, borderColor,
                            angle, color1, color2, gradient);
                        break;
                    case jjkmt.mtsjm:
                        if (borderWidth > 0f)
                        {
                            PointFloat[] array11 = new PointFloat[1];
                            Vector2[] outputVectors3;
                            jjkjt[] array9 = mtqhf(array11, shape, texture, useTexture, num3, num2, borderWidth, angle,
                                out outputVectors3, (jjkls)0);
                            jjkjt[] array10 = mtqhg(array11, shape, texture, useTexture, width, height, borderWidth,
                                angle, outputVectors3, (jjkls)1, (jjkls)2, gradient, fillStyle);
                            array2 = mtqjl(points, color1, color2, borderColor, array9, array10);
                        }
                        else
                        {
                            array2 = mtqhf(points, shape, texture, useTexture, width, height, borderWidth, angle,
                                color1, color2, gradient, fillStyle);
                        }
                        break;
                    // Shapes mtsjn and mtsjo get their geometry per point from the base class
                    // mttuv. Only position and colour are copied into the jjkjt vertices.
                    case jjkmt.mtsjn:
                    {
                        List<jjknv> list = new List<jjknv>();
                        for (int j = 0; j < points.Length; j++)
                        {
                            jjknv[] collection = ElvaRo.RenderingEngine.RenderingEngineBase.mttuv(
                                points[j], shape, width, height, borderWidth, angle, color1, color2, color3,
                                borderColor, shapeParameter);
                            list.AddRange(collection);
                        }
                        jjknv[] array13 = list.ToArray();
                        int num4 = array13.Length;
                        array2 = new jjkjt[num4];
                        for (int k = 0; k < num4; k++)
                        {
                            array2[k].mtpzo = array13[k].mtpzo;
                            array2[k].mtpzp = array13[k].mtpzp;
                            array2[k].mtpzj = array13[k].mtpzj;
                        }
                        break;
                    }
                    case jjkmt.mtsjo:
                    {
                        List<jjknv> list2 = new List<jjknv>();
                        for (int l = 0; l < points.Length; l++)
                        {
                            jjknv[] collection2 = ElvaRo.RenderingEngine.RenderingEngineBase.mttuv(
                                points[l], shape, width, height, borderWidth, angle, color1, color2, color3,
                                borderColor, shapeParameter);
                            list2.AddRange(collection2);
                        }
                        jjknv[] array14 = list2.ToArray();
                        int num5 = array14.Length;
                        array2 = new jjkjt[num5];
                        for (int m = 0; m < num5; m++)
                        {
                            array2[m].mtpzo = array14[m].mtpzo;
                            array2[m].mtpzp = array14[m].mtpzp;
                            array2[m].mtpzj = array14[m].mtpzj;
                        }
                        break;
                    }
                    // The shapes from mtsje to mtsjk receive only the single colour1Value and set
                    // flag. Any per-point colouring for them is applied afterwards through mtqjm.
                    case jjkmt.mtsje:
                        array2 = mtqli(points, shape, width, height, angle, color1Value);
                        flag = true;
                        break;
                    case jjkmt.mtsjf:
                        array2 = mtqlf(points, shape, width, height, angle, color1Value);
                        flag = true;
                        break;
                    case jjkmt.mtsjj:
                        array2 = mtqlh(points, shape, width, height, angle, color1Value);
                        flag = true;
                        break;
                    case jjkmt.mtsjk:
                        array2 = mtqlg(points, shape, width, height, angle, color1Value);
                        flag = true;
                        break;
                    case jjkmt.mtsjg:
                        array2 = mtqlj(points, shape, width, height, angle, color1Value);
                        flag = true;
                        break;
                    case jjkmt.mtsjh:
                        array2 = mtqlk(points, shape, width, height, angle, color1Value);
                        flag = true;
                        break;
                    case jjkmt.mtsji:
                        array2 = mtqll(points, shape, width, height, angle, color1Value);
                        flag = true;
                        break;
                    case jjkmt.mtsjs:
                        array2 = mtqjj(points, width, height, angle, color1, color2, borderWidth, borderColor,
                            gradient, fillStyle);
                        break;
                }
                // Per-point recolouring applies only to the flagged shapes and only when Color1 is
                // the target. The mtsbd > 0 check prevents mtqjm from dividing by a colour count
                // of zero.
                if (array2 != null && flag && coloringTarget == PointColoringTarget.Color1 && color1.mtsbd > 0)
                {
                    mtqjm(ref array2, num, color1);
                }
                if (mtqcv)
                {
                    renderData.mtqbi = array2;
                }
                else
                {
                    renderData.mtqao = mtqjx(array2);
                }
                // Flagged shapes use drawing mode mtqbp; every other shape, including one with no
                // case in the switch above, uses mtqbt. A shape with no case leaves array2 null,
                // and that null is stored or passed to mtqjx.
                switch (shape)
                {
                    case jjkmt.mtsje:
                    case jjkmt.mtsjf:
                    case jjkmt.mtsjg:
                    case jjkmt.mtsjh:
                    case jjkmt.mtsji:
                    case jjkmt.mtsjj:
                    case jjkmt.mtsjk:
                        renderData.mtqam = jjkjp.mtqbp;
                        break;
                    default:
                        renderData.mtqam = jjkjp.mtqbt;
                        break;
                }
            }
        }
        data = renderData;
    }

    /// <summary>
    /// Builds one outline at the origin through mtqhc, using placeholder colours 1 and 2 for the
    /// fill and 0 for the border. It turns the returned strip indices into a triangle list and
    /// copies it to every point. All geometry is in the fill array, so no separate border array is
    /// passed.
    /// </summary>
    private jjkjt[] mtqjj(PointFloat[] points, float width, float height, float angle, jjkls color1, jjkls color2,
        float borderWidth, jjkls borderColor, jjkms gradient, jjkmp fillStyle)
    {
        uint[] outputIndices;
        jjkjt[] array = mtqhc(new PointFloat(0f, 0f), width, height, angle, 1, 2, borderWidth, 0, gradient, fillStyle,
            out outputIndices);
        jjkjt[] triangles = mtqjk(array, outputIndices);
        return mtqjl(points, color1, color2, borderColor, null, triangles);
    }

    /// <summary>
    /// Expands an indexed triangle strip into a plain triangle list. Every three consecutive
    /// indices form one triangle. Triangles with a repeated index are degenerate and are skipped.
    /// At odd positions the first two vertices are swapped to keep the winding consistent. For
    /// example, indices [0, 1, 2, 3] give 0, 1, 2 and then 2, 1, 3.
    /// </summary>
    private jjkjt[] mtqjk(jjkjt[] vertices, uint[] indices)
    {
        // The capacity assumes every triangle survives. With fewer than two indices the capacity
        // would be negative, and the List constructor throws.
        List<jjkjt> list = new List<jjkjt>((indices.Length - 2) * 3);
        for (int i = 2; i < indices.Length; i++)
        {
            uint num = indices[i - 2];
            uint num2 = indices[i - 1];
            uint num3 = indices[i];
            if (num != num2 && num != num3 && num2 != num3)
            {
                if (i % 2 == 0)
                {
                    list.Add(new jjkjt(vertices[num].mtpzo, vertices[num].mtpzp, vertices[num].mtpzj));
                    list.Add(new jjkjt(vertices[num2].mtpzo, vertices[num2].mtpzp, vertices[num2].mtpzj));
                }
                else
                {
                    list.Add(new jjkjt(vertices[num2].mtpzo, vertices[num2].mtpzp, vertices[num2].mtpzj));
                    list.Add(new jjkjt(vertices[num].mtpzo, vertices[num].mtpzp, vertices[num].mtpzj));
                }
                list.Add(new jjkjt(vertices[num3].mtpzo, vertices[num3].mtpzp, vertices[num3].mtpzj));
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Repeats the templates once per point, first the border and then the fill, offsetting each
    /// vertex by the point's position. For example, 3 points with 6 border and 12 fill vertices
    /// give 54 vertices, and the second point's fill starts at index 24. fillVertices must not be
    /// null, while borderVertices may be.
    /// </summary>
    private jjkjt[] mtqjl(PointFloat[] points, jjkls color1, jjkls color2, jjkls borderColor, jjkjt[] borderVertices,
        jjkjt[] fillVertices)
    {
        jjkjt[] array = new jjkjt[points.Length * (((borderVertices != null) ? borderVertices.Length : 0) +
            fillVertices.Length)];
        int num = 0;
        for (int i = 0; i < points.Length; i++)
        {
            if (borderVertices != null)
            {
                borderVertices.CopyTo(array, num);
                for (int j = num; j < num + borderVertices.Length; j++)
                {
                    array[j].mtpzo += points[i].X;
                    array[j].mtpzp += points[i].Y;
                    array[j].mtpzj = borderColor[i];
                }
                num += borderVertices.Length;
            }
            fillVertices.CopyTo(array, num);
            for (int k = num; k < num + fillVertices.Length; k++)
            {
                array[k].mtpzo += points[i].X;
                array[k].mtpzp += points[i].Y;
                // In the fill, the colour field still holds a placeholder code. 0 becomes the
                // border colour, 1 becomes color1 and 2 becomes color2, each taken for this point.
                // Any other value is kept as it is.
                switch (array[k].mtpzj)
                {
                    case 0u:
                        array[k].mtpzj = borderColor[i];
                        break;
                    case 1u:
                        array[k].mtpzj = color1[i];
                        break;
                    case 2u:
                        array[k].mtpzj = color2[i];
                        break;
                }
            }
            num += fillVertices.Length;
        }
        return array;
    }

    /// <summary>
    /// Splits the vertex array into equal runs, one per colour, and recolours each run. For
    /// example, 40 vertices and 4 colours give runs of 10, so vertex 25 takes colour 2. Vertices
    /// whose colour equals mtqgw keep that colour.
    /// </summary>
    private void mtqjm(ref jjkjt[] vertices, int pointCount, jjkls colors)
    {
        int num = vertices.Length;
        int num2 = num / colors.mtsbd;
        for (int i = 0; i < num; i++)
        {
            if (vertices[i].mtpzj != mtqgw)
            {
                vertices[i].mtpzj = (uint)colors[i / num2];
            }
        }
    }
}
