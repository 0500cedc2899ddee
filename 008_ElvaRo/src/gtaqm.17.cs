/*
 * Draws onto a Direct2D render target: points, lines, rectangles and rotated ellipses, plus
 * measuring and drawing text. It also keeps a cache of text layouts that can be rendered into
 * alpha-only textures. Text requests from xwzdf, xwzda, xwzdb and xwzdc are packed into gtaqq keys
 * and routed by ceijj according to the mode fcwmf that ceije picks: draw nothing, go through the
 * cache (ceijn, ceijm, ceijq), or draw directly through ceijr. The cache fcwma is guarded by the
 * spin lock fcwmb, stamped with the frame count on each use, and pruned by ceijb once entries sit
 * idle longer than fcwmc frames. Each draw call opens and closes its own BeginDraw/EndDraw only
 * when fcwmj is false, so a caller that already opened a draw on fcwky can batch many calls. ceiiu
 * builds the GPU objects and the text mode, ceiiy prepares fcwky and fcwlo, and ceiiw tears
 * everything down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text.Json;

internal partial class gtaqm : ElvaRo.RenderingEngine.RenderingEngineBase, gtast
{
    /// <summary>
    /// Fills a disc of radius 2 centred on the point. Each coordinate passes through ceiit, with
    /// true for X and false for Y. The int colour goes through SharpDX Color4, and the brush is
    /// disposed as soon as the fill returns.
    /// </summary>
    void gtast.dxxig(ElvaRo.RenderingDefinitions.PointFloat dxsxw, int dxsxx)
    {
        // When fcwmj is true, an outer caller has already opened the draw on fcwky and will close
        // it itself, so the begin/end pair is skipped here.
        if (this.fcwmj == false) fcwky.BeginDraw();

        using (var qsobr = new SharpDX.Direct2D1.SolidColorBrush(fcwky, new SharpDX.Color4(dxsxx)))
        fcwky.FillEllipse(new SharpDX.Direct2D1.Ellipse(new SharpDX.Vector2(ceiit(dxsxw.X, true), ceiit(dxsxw.Y, false)), 2, 2),
                         (SharpDX.Direct2D1.Brush) qsobr
                         );


        if (this.fcwmj == false) fcwky.EndDraw();
    }

    /// <summary>
    /// Draws a line between the two converted points, using Direct2D's default stroke width.
    /// </summary>
    void gtast.dxxih(ElvaRo.RenderingDefinitions.PointFloat dxsxw, ElvaRo.RenderingDefinitions.PointFloat dxsxx, int dxsxy)
    {
        SharpDX.Vector2 jmdtg = new SharpDX.Vector2(ceiit(dxsxw.X, true), ceiit(dxsxw.Y, false));
        SharpDX.Vector2 jmdth = new SharpDX.Vector2(ceiit(dxsxx.X, true), ceiit(dxsxx.Y, false));

        if (this.fcwmj == false) fcwky.BeginDraw();

        using (var qsobr = new SharpDX.Direct2D1.SolidColorBrush(fcwky, new SharpDX.Color4(dxsxy)))
        fcwky.DrawLine(jmdtg, jmdth, (SharpDX.Direct2D1.Brush) qsobr);

        if (this.fcwmj == false) fcwky.EndDraw();
    }

    /// <summary>
    /// Outlines the rectangle spanned by the two points: Left and Top come from the first point,
    /// Right and Bottom from the second, so the caller decides the corner order.
    /// </summary>
    void gtast.dxxii(ElvaRo.RenderingDefinitions.PointFloat dxsxw, ElvaRo.RenderingDefinitions.PointFloat dxsxx, int dxsxy)
    {
        SharpDX.Mathematics.Interop.RawRectangleF kwwaw = new SharpDX.Mathematics.Interop.RawRectangleF() { Left = ceiit(dxsxw.X, true), Right = ceiit(dxsxx.X, true), Top = ceiit(dxsxw.Y, false), Bottom = ceiit(dxsxx.Y, false) };

        if (this.fcwmj == false) fcwky.BeginDraw();

        using (var qsobr = new SharpDX.Direct2D1.SolidColorBrush(fcwky, new SharpDX.Color4(dxsxy)))
        fcwky.DrawRectangle(kwwaw, (SharpDX.Direct2D1.Brush)qsobr);

        if (this.fcwmj == false) fcwky.EndDraw();
    }

    /// <summary>
    /// Outlines an ellipse centred on the point. Width and height are halved into radii before
    /// conversion, so 40 by 20 gives radii ceiit(20, true) and ceiit(10, false). The ellipse is
    /// rotated by dxsxz about its centre through fcwky.Transform.
    /// </summary>
    void gtast.dxxij(ElvaRo.RenderingDefinitions.PointFloat dxsxw, float dxsxx, float dxsxy, float dxsxz, int dxsya)
    {
        SharpDX.Vector2 jmdtg = new SharpDX.Vector2(ceiit(dxsxw.X, true), ceiit(dxsxw.Y, false));
        float kwwax = ceiit(dxsxx / 2.0F, true);
        float kwway = ceiit(dxsxy / 2.0F, false);

        if (this.fcwmj == false) fcwky.BeginDraw();
        fcwky.Transform = SharpDX.Matrix3x2.Rotation(dxsxz, jmdtg);
        using (var qsobr = new SharpDX.Direct2D1.SolidColorBrush(fcwky, new SharpDX.Color4(dxsya)))
        fcwky.DrawEllipse(new SharpDX.Direct2D1.Ellipse(jmdtg, kwwax, kwway), (SharpDX.Direct2D1.Brush) qsobr);
        // Resetting to identity keeps later drawing on the shared target from inheriting the
        // rotation.
        fcwky.Transform = SharpDX.Matrix3x2.Identity;
        if (this.fcwmj == false) fcwky.EndDraw();
    }

    /// <summary>
    /// Reads always return false; a written value is stored in fcwli and is not what the getter
    /// reports.
    /// </summary>
    bool gtast.wrqbu
    {
        get
        {
            return false;
        }
        set
        {
            fcwli = value;
        }
    }

    /// <summary>
    /// Replaces the timer, sampler, constant buffer and pixel shader, then chooses the text mode.
    /// Each old object is disposed before its replacement, so ceiiu can be called again without
    /// leaving the previous instances alive.
    /// </summary>
    private void ceiiu()
    {
        if (fcwmd != null)
        {
            fcwmd.Stop();
            // The handler is detached from the old timer so only the new timer drives ceiiv.
            fcwmd.Tick -= ceiiv;
        }
        fcwmd = new DispatcherTimer(DispatcherPriority.Normal, sbnyt);
        fcwmd.Tick += ceiiv;
        // 3,000,000 ticks of 100 ns each is a 0.3 second interval.
        fcwmd.Interval = new TimeSpan(3000000L);
        fcwmd.Start();

        // Point sampling with border addressing returns transparent black outside the texture, and
        // MaximumLod 0 keeps sampling on the top mip level.
        SharpDX.Direct3D11.SamplerStateDescription xojaa = new SharpDX.Direct3D11.SamplerStateDescription
        {
            AddressU = SharpDX.Direct3D11.TextureAddressMode.Border,
            AddressV = SharpDX.Direct3D11.TextureAddressMode.Border,
            AddressW = SharpDX.Direct3D11.TextureAddressMode.Border,
            BorderColor = new SharpDX.Mathematics.Interop.RawColor4(0, 0, 0, 0),
            ComparisonFunction = SharpDX.Direct3D11.Comparison.Never,
            Filter = SharpDX.Direct3D11.Filter.MinMagMipPoint,
            MaximumAnisotropy = 1,
            MaximumLod = 0,
            MinimumLod = 0,
            MipLodBias = 0
        };

        // dispose previous instance of state if necessary
        if (fcwlq != null)
        {
            fcwlq.Dispose();
        }
        fcwlq = new SharpDX.Direct3D11.SamplerState(fcwbx, xojaa);

        // Direct3D 11 constant buffers must be sized in multiples of 16 bytes; 16 is the smallest
        // allowed.
        int xoaji = 16;

        // dispose the previous instance, if necessary
        if (fcwlr != null)
        {
            fcwlr.Dispose();
        }
        fcwlr = new SharpDX.Direct3D11.Buffer(fcwbx, xoaji,
                                             SharpDX.Direct3D11.ResourceUsage.Dynamic,
                                             SharpDX.Direct3D11.BindFlags.ConstantBuffer,
                                             SharpDX.Direct3D11.CpuAccessFlags.Write,
                                             SharpDX.Direct3D11.ResourceOptionFlags.None,
                                             0);
        // next, we compile and create our text shader
        var jaczt = ceici(gtbbp.ljpln(64599), gtbbp.ljpln(64576), gtbbp.ljpln(65441));
        // A failed compile throws with the compiler message and result code before fcwlp is
        // disposed, so the previous shader is kept.
        if (jaczt.HasErrors)
        {
            throw new Exception(gtbbp.ljpln(65448) + jaczt.Message + gtbbp.ljpln(65524) + jaczt.ResultCode.ToString() + gtbbp.ljpln(65505));
        }

        // dispose the previous instance if necessary
        if (fcwlp != null)
        {
            fcwlp.Dispose();
        }
        fcwlp = new SharpDX.Direct3D11.PixelShader(fcwbx, jaczt.Bytecode, null);
        fcwlp.DebugName = gtbbp.ljpln(64576);
        // The compile result is released once its bytecode has been handed to the PixelShader.
        hnqcv(ref jaczt);

        // The text mode is re-chosen on every call, so changes to fcwlc, fcwld or the font quality
        // take effect on the next ceiiu.
        ceije();

        // These descriptions are built only on the first call; later calls keep the existing ones.
        if (fcwlu == null)
        {
            // we create a backing resource structure for texture lookup
            // in HLSL, and a definition of our pixel blend state
            fcwlu = new gtank[4];
            fcwlv = new SharpDX.Direct3D11.ShaderResourceViewDescription();
            fcwlv.Buffer.ElementCount = 1;
            fcwlv.Buffer.ElementOffset = 0;
            fcwlv.Buffer.ElementWidth = 1;
            // A8_UNorm matches the alpha-only textures that ceijq creates for cached text.
            fcwlv.Format = SharpDX.DXGI.Format.A8_UNorm;
            fcwlv.Buffer.FirstElement = 0;
            fcwlv.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;
            fcwlv.Texture2D.MipLevels = 1;
            fcwlv.Texture2D.MostDetailedMip = 0;

            fcwlw = new SharpDX.Direct3D11.BlendStateDescription();
            fcwlw.AlphaToCoverageEnable = false;
            fcwlw.IndependentBlendEnable = true;
            fcwlw.RenderTarget[0].IsBlendEnabled = true;
            // Colour is blended source-over using source alpha, while the alpha channel keeps the
            // larger of the source and destination alpha.
            fcwlw.RenderTarget[0].SourceBlend = SharpDX.Direct3D11.BlendOption.SourceAlpha;
            fcwlw.RenderTarget[0].DestinationBlend = SharpDX.Direct3D11.BlendOption.InverseSourceAlpha;
            fcwlw.RenderTarget[0].BlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
            fcwlw.RenderTarget[0].SourceAlphaBlend = SharpDX.Direct3D11.BlendOption.One;
            fcwlw.RenderTarget[0].DestinationAlphaBlend = SharpDX.Direct3D11.BlendOption.One;
            fcwlw.RenderTarget[0].AlphaBlendOperation = SharpDX.Direct3D11.BlendOperation.Maximum;
            fcwlw.RenderTarget[0].RenderTargetWriteMask = SharpDX.Direct3D11.ColorWriteMaskFlags.All;
        }
    }

    private void ceiiv(object dxsxw, EventArgs dxsxx) { }

    /// <summary>
    /// Tears down in order: stop the timer, force-evict every idle cache node, release fcwlo and
    /// fcwme, clear fcwlz, then release the shader, sampler and constant buffer.
    /// </summary>
    private void ceiiw()
    {
        if (fcwmd != null)
        {
            fcwmd.Stop();
            fcwmd.Tick -= ceiiv;
            // Clearing fcwmd lets a later ceiiu build a fresh timer without touching this one.
            fcwmd = null;
        }

        // and then dispose of everything else
        ceijb(true);

        // dispose of all the rendering brushes
        hnqcv(ref fcwlo);
        hnqcv(ref fcwme);

        ceijd();

        // dispose of hlsl/style items
        hnqcv(ref fcwlx);
        hnqcv(ref fcwlp);
        hnqcv(ref fcwlq);
        hnqcv(ref fcwlr);
    }

    /// <summary>
    /// Releasing fcwlo must happen before ceiiy runs again, because ceiiy throws while fcwlo is
    /// still set.
    /// </summary>
    private void ceiix()
    {
        hnqcv(ref fcwlo);
    }

    /// <summary>
    /// Applies the font antialias mode and the DPI fcwle to fcwky when it exists, then creates
    /// fcwlo from ceike(255, 255, 255, 255).
    /// </summary>
    private void ceiiy()
    {
        if (fcwky != null)
        {
            // nomeamente: switch on of antialising OF FONTS
            //ver TextAntialiasMode ============================================================
            // https://docs.microsoft.com/en-us/dotnet/api/sharpdx.direct2d1.rendertarget.textantialiasmode?view=sharpdx-dotnet-4.2.0
            fcwky.TextAntialiasMode = gtaql.dhdal(base.m_fontsQuality);
            fcwky.DotsPerInch = fcwle;
        }

        if (fcwlo != null)
        {
            throw new Exception(gtbbp.ljpln(65511));
        }
        
        
        
        fcwlo = ceike(255, 255, 255, 255);
    }

    /// <summary>
    /// Tries the spin lock with a 1 ms timeout per attempt, making dxsxx + 1 attempts (6 by
    /// default, counting 5 down to 0). An exception from TryEnter is swallowed and counts as a
    /// failed attempt. Returns true only if the lock was taken, and only then may the caller use
    /// ceija.
    /// </summary>
    private bool ceiiz(ref System.Threading.SpinLock dxsxw, int dxsxx = 5)
    {
        bool xolcb = false;

        for (; 0 <= dxsxx; dxsxx--)
        {
            try
            {
                dxsxw.TryEnter(1, ref xolcb);

                if (xolcb == true)
                    return xolcb;
            }
            catch
            {
                // pass
            }
        }
        return xolcb;
    }

    /// <summary>
    /// Must only follow a ceiiz call that returned true.
    /// </summary>
    private void ceija(ref System.Threading.SpinLock dxsxw)
    {
        dxsxw.Exit();
    }

    /// <summary>
    /// Evicts cache nodes whose stucv is false. With dxsxw false, a node survives while it was used
    /// within fcwmc frames: at frame 100 with fcwmc 10, a node last used at 95 stays (5 ≤ 10) and
    /// one last used at 85 goes (15 &gt; 10). With true, every idle node goes. If the lock cannot
    /// be taken, nothing is evicted on this call.
    /// </summary>
    private void ceijb(bool dxsxw = false)
    {
        if (fcwma == null) return;

        if (ceiiz(ref fcwmb))
        {
            var qsoshbw = fcwma.GetEnumerator();
            // Keys are collected first and removed only after enumeration ends, so fcwma is not
            // modified while it is being enumerated.
            List<gtaqq> xoanh = new List<gtaqq>();

            while (qsoshbw.MoveNext())
            {
                if (qsoshbw.Current.Value.stucv == false)
                {
                    if (dxsxw == false)
                    {
                        if (base.m_uiFrameCount - qsoshbw.Current.Value.stucl <= fcwmc) continue;
                    }
                    xoanh.Add(qsoshbw.Current.Key);
                }
            }
            qsoshbw.Dispose();

            foreach (gtaqq kwwa in xoanh)
            {
                gtaqo qsoalbw;
                if (fcwma.TryGetValue(kwwa, out qsoalbw))
                {
                    fcwma.Remove(kwwa);
                    ceijc(ref qsoalbw);
                }
            }

            xoanh.Clear();
            ceija(ref fcwmb);
        }
        
      
    }

    /// <summary>
    /// Disposes the node's texture wrapper, stuct and text layout, then nulls those fields and the
    /// caller's reference. stucj is used without a null check, and ceijn adds a node to fcwma only
    /// when its layout was built.
    /// </summary>
    private static void ceijc(ref gtaqo dxsxw)
    {
        if (dxsxw.stuci != null)
        {
            dxsxw.stuci.Dispose();

            if (dxsxw.stuci.qegby == false)
            {
                dxsxw.stuci.Dispose();
            }
            dxsxw.stuci = null;
        }
        if (dxsxw.stuct != null)
        {
            dxsxw.stuct.Dispose();
            dxsxw.stuct = null;
        }
        dxsxw.stucj.Dispose();
        dxsxw.stucj = null;
        dxsxw = null;
    }

    /// <summary>
    /// Waits up to fcwlt for the monitor on fcwlz and throws if it is not obtained. Otherwise it
    /// disposes every value, empties the collection, and releases the monitor in finally even if a
    /// Dispose throws.
    /// </summary>
    private void ceijd()
    {
        if (!Monitor.TryEnter(fcwlz, fcwlt))
        {
            throw new Exception(gtbbp.ljpln(65472));
        }

        try
        {
            var qsoshbw = fcwlz.GetEnumerator();
            while (qsoshbw.MoveNext())
            {
                qsoshbw.Current.Value.Dispose();
            }
            fcwlz.Clear();

        }
        finally
        {
            Monitor.Exit(fcwlz);
        }
    }
    /// <summary>
    /// Picks fcwmf. Without fcwlc, nothing is drawn. With quality qtrwt, the DirectWrite path is
    /// used when fcwld is true; otherwise the quality is lowered to qtrws and the sprite cache is
    /// used. Any other quality uses the sprite cache.
    /// </summary>
    private void ceije()
    {
        if (fcwlc == false)
        {
            // escolhe a forma como os textos devem ser renderizados
            fcwmf = eavee.rsbfl; // desenha: Nada
            return;
        }

        
        if (base.m_fontsQuality == gtarc.qtrwt)
        {
            if (fcwld == false)
            {
                // This also changes the quality copied into later gtaqq keys and the antialias
                // mode that ceiiy and ceijp derive from m_fontsQuality.
                base.m_fontsQuality = gtarc.qtrws;
                fcwmf = eavee.rsbfk; // SpriteCache
                return;
            }

            fcwmf = eavee.rsbfi; // desenha: DirectWriteEnhanced
            return;
        }

        fcwmf = eavee.rsbfk; // SpriteCache
    }

    /// <summary>
    /// Layout with both alignments dsjjm and the given maximum width and height, taken from the
    /// cache unless dsxz... is overridden; caching is on by default.
    /// </summary>
    public SharpDX.DirectWrite.TextLayout ceijf(string dxsxw, gtato dxsxx, float dxsxy = 0, float dxsxz = 0)
    {
        return ceijh(dxsxw, dxsxx, gtart.dsjjm, gtart.dsjjm, dxsxy, dxsxz);
    }

    /// <summary>
    /// Layout for an existing key, with alignments dsjjl and zero size. ceijn passes false to get a
    /// fresh, uncached layout.
    /// </summary>
    internal SharpDX.DirectWrite.TextLayout ceijg(gtaqq dxsxw, bool dxsxx = true)
    {
        return ceijh(dxsxw.ivxeg, dxsxw.ivxef, gtart.dsjjl, gtart.dsjjl, 0, 0, dxsxx);
    }

    /// <summary>
    /// On the cached path, the alignments, size and the key's colour and angle are not used. The
    /// lookup key is always dsjjm alignment, angle 0, colour Azure and the current quality, so
    /// every measurement of the same text and font shares one cache entry.
    /// </summary>
    public SharpDX.DirectWrite.TextLayout ceijh(string dxsxw, gtato dxsxx, gtart dxsxy, gtart dxsxz, float dxsya = 0, float dxsyb = 0, bool dxsyc = true)
    {
        if (dxsyc)
        {
            gtaqo qsodj = ceijn(new gtaqq()
            {
                ivxeg = dxsxw,
                ykihm = gtart.dsjjm,
                ykihn = gtart.dsjjm,
                ivxej = 0,
                ivxeh = ElvaRo.RenderingDefinitions.ColorRD.Azure,
                ivxef = dxsxx,
                ykihl = m_fontsQuality
            });
            // AddRef gives the caller its own COM reference, so when the caller releases the
            // returned layout (as xwzho does through ceiek), the cached node's layout stays alive.
            System.Runtime.InteropServices.Marshal.AddRef(qsodj.stucj.NativePointer);

            // ceijn marked the node in use; clearing stucv here makes it idle again, so ceijb may
            // later evict it.
            qsodj.stucv = false;
            return qsodj.stucj;
        }

        // The range covers the whole string, so underline and strikethrough apply to every
        // character.
        var xoapc = new SharpDX.DirectWrite.TextRange(0, dxsxw.Length);
        var xoasc = ceika(dxsxx, dxsxy, dxsxz);

        var xoaam = new SharpDX.DirectWrite.TextLayout(fcwkw, dxsxw, xoasc, dxsya, dxsyb);
        if (dxsxx.hhwhv)
        {
            xoaam.SetUnderline(true, xoapc);
        }
        if (dxsxx.hhwhw)
        {
            xoaam.SetStrikethrough(true, xoapc);
        }
        if ((dxsxx.hhwhy == 0f) || (dxsxx.hhwhz == 0f))
        {
            ceiji(dxsxx, xoasc);
        }

        return xoaam;
    }

    /// <summary>
    /// Fills in ascent, descent and line height on the font object when either of the first two is
    /// still zero. Design-unit metrics are scaled by the size hhwhs: with size 12, ascent 1854,
    /// descent 434, line gap 67 and 2048 units per em, hhwhy ≈ 10.86, hhwhz ≈ 2.54 and hhwia ≈
    /// 13.80. If the family is not found, the values stay zero and are retried on the next uncached
    /// layout.
    /// </summary>
    private void ceiji(gtato dxsxw, SharpDX.DirectWrite.TextFormat dxsxx)
    {
        if ((dxsxw.hhwhy == 0f) || (dxsxw.hhwhz == 0f))
        {
            if (dxsxx.FontCollection.FindFamilyName(dxsxw.hhwhr, out int xoaom))
            {
                // The font is resolved through a second TextFormat sized hhwhs × fcwlm, with
                // weight and style taken from hhwhu and hhwht and converted by asgdz and asgdy for
                // the lookup.
                SharpDX.DirectWrite.Font xoacq = new SharpDX.DirectWrite.TextFormat(fcwkw, dxsxw.hhwhr, null, dxsxw.hhwhu, dxsxw.hhwht, SharpDX.DirectWrite.FontStretch.Normal, dxsxw.hhwhs * fcwlm, "").FontCollection.GetFontFamily(xoaom).GetFirstMatchingFont(gtatt.asgdz(dxsxw.hhwhu), SharpDX.DirectWrite.FontStretch.Normal, gtatt.asgdy(dxsxw.hhwht));

                dxsxw.hhwhy = (dxsxw.hhwhs * xoacq.Metrics.Ascent) / ((float)xoacq.Metrics.DesignUnitsPerEm);
                dxsxw.hhwhz = (dxsxw.hhwhs * xoacq.Metrics.Descent) / ((float)xoacq.Metrics.DesignUnitsPerEm);
                dxsxw.hhwia = dxsxw.hhwhy + dxsxw.hhwhz + (((dxsxw.hhwhs * xoacq.Metrics.LineGap) / ((float)xoacq.Metrics.DesignUnitsPerEm)));
            }
        }
    }

    /// <summary>
    /// Null text gives an empty rectangle. Without fcwlc, the size is estimated: the text is split
    /// on the newline and three other separators, width is the longest line × hhwhx × 0.5, and
    /// height is lines × hhwhx + (lines − 1) × 0.5. For example, two lines with the longest three
    /// characters at hhwhx 10 give width 15 and height Math.Round(20.5) = 20, because Math.Round
    /// rounds halves to even.
    /// </summary>
    public override ElvaRo.RenderingDefinitions.RectangleRD xwzho(string dxsxw, gtato dxsxx)
    {
        if (dxsxw == null)
        {
            return new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, 0, 0);
        }

        // no DX text layer? hack to compute rough height using current average height

        if (fcwlc == false)
        {
            if (fcwlc)
            {
                throw new Exception(gtbbp.ljpln(65306));
            }

            // else, old hack was to guesstimate
            string[] xoakc = dxsxw.Split(new string[] { Environment.NewLine, gtbbp.ljpln(65172), gtbbp.ljpln(65153), gtbbp.ljpln(65159) }, StringSplitOptions.None);

            int xoaas;
            int xoaab = 0;

            foreach (string xoaac in xoakc)
            {
                xoaas = xoaac.Length;

                if (xoaas > xoaab)
                {
                    xoaab = xoaas;
                }
            }

            // remind ourselves, there is no DWL, so that this is only an approximation,
            // it would be annoying to have to create a text layout just to have it
            // tell us how high it was, given that it is suppossed to be a lot
            // cheaper than that to just provide a rough approximation, we 
            // dont need the metrics in that case
            // we already know the number of lines (1st dimension from the split)

            int xoauz = xoakc.Length;
            int xoabc = (int)Math.Round(((double)(xoauz * dxsxx.hhwhx) + ((xoauz - 1) * 0.5f)));
            int xoabd = (int)Math.Round(((double)(xoaab * dxsxx.hhwhx * 0.5f)));

            // ergo:
            return new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, xoabd, xoabc);
        }
        // create a full text layout, we just need the metrics
        // we pass no initial x/y
        SharpDX.DirectWrite.TextLayout xoaly = ceijf(dxsxw, dxsxx, 0, 0);

        // The size is the ceiling of the dhdao width and of the dhdan height plus 2.
        if (xoaly != null)
        {
            ElvaRo.RenderingDefinitions.RectangleRD xoajg = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, (float)Math.Ceiling(gtaql.dhdao(xoaly)), (float)Math.Ceiling(gtaql.dhdan(xoaly) + 2));

            // Text starting with either of two prefixes is sized instead from the layout's own
            // metrics, passed through dhdau with the fcwlf scale.
            if (dxsxw.StartsWith(gtbbp.ljpln(65271)) || dxsxw.StartsWith(gtbbp.ljpln(65269)))
            {
                xoajg.Width = gtaql.dhdau(xoaly.Metrics.Width, fcwlf.X);
                xoajg.Height = gtaql.dhdau(xoaly.Metrics.Height, fcwlf.Y);
            }

            // dispose this temporary layout
            ceiek(xoaly);
            return xoajg;
        }

        // A null layout yields a fixed 10 by 10 rectangle.
        return new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, 10, 10);
    }

    /// <summary>
    /// Works like xwzho, but always sizes from dhdau-scaled layout metrics and reports the left and
    /// top overhang, scaled by fcwlf, as X and Y. Without fcwlc it falls back to ceijk's estimate.
    /// </summary>
    public override ElvaRo.RenderingDefinitions.RectangleRD xwzhp(string dxsxw, gtato dxsxx)
    {
        if (dxsxw == null)
        {
            return new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, 0, 0);
        }

        if (fcwlc == false)
        {
            return ceijk(dxsxw, dxsxx);
        }

        SharpDX.DirectWrite.TextLayout xoaly = ceijf(dxsxw, dxsxx, 0, 0);
        if (xoaly != null)
        {
            ElvaRo.RenderingDefinitions.RectangleRD xoajg = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, (float)Math.Ceiling(gtaql.dhdao(xoaly)), (float)Math.Ceiling(gtaql.dhdan(xoaly) + 2));

            xoajg.Width = gtaql.dhdau(xoaly.Metrics.Width, fcwlf.X);
            xoajg.Height = gtaql.dhdau(xoaly.Metrics.Height, fcwlf.Y);

            xoajg.X = xoaly.OverhangMetrics.Left * fcwlf.X;
            xoajg.Y = xoaly.OverhangMetrics.Top * fcwlf.Y;
            ceiek(xoaly);

            return xoajg;
        }

        return new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, 10, 10);
    }

    /// <summary>
    /// Draws unrotated text at a point with the given alignments; in mode rsbfl it returns before
    /// building a key.
    /// </summary>
    public override void xwzdf(string dxsxw, ElvaRo.RenderingDefinitions.PointFloat dxsxx, gtato dxsxy, ElvaRo.RenderingDefinitions.ColorRD dxsxz, gtart dxsya, gtart dxsyb)
    {
        if (fcwmf == eavee.rsbfl) return;

        ceijj(new gtaqq()
        {
            ivxej = 0,
            ivxeh = dxsxz,
            ivxef = dxsxy,
            ivxeg = dxsxw,
            ykihm = dxsya,
            ykihn = dxsyb,
            ykihl = m_fontsQuality,
            ivxee = false
        }, dxsxx);
    }

    /// <summary>
    /// Draws rotated text: dxsyb becomes the angle in the key, both alignments are fixed at dsjjm,
    /// and the text is placed at dxsxx.
    /// </summary>
    public override void xwzda(string dxsxw, ElvaRo.RenderingDefinitions.PointFloat dxsxx, ElvaRo.RenderingDefinitions.PointFloat dxsxy, gtato dxsxz, ElvaRo.RenderingDefinitions.ColorRD dxsya, double dxsyb, ref ElvaRo.RenderingDefinitions.RectangleRD dxsyc)
    {
        if (fcwmf == eavee.rsbfl) return;

        ceijj(new gtaqq()
        {
            ivxej = dxsyb,
            ivxeh = dxsya,
            ivxef = dxsxz,
            ivxeg = dxsxw,
            ykihm = gtart.dsjjm,
            ykihn = gtart.dsjjm,
            ykihl = m_fontsQuality,
            ivxee = false
        }, dxsxx);
    }

    /// <summary>
    /// Draws one gtatd item; a null item or empty text returns before a key is built.
    /// </summary>
    public override void xwzda(gtatd dxsxw)
    {
        if (fcwmf == eavee.rsbfl) return;

        if (dxsxw == null || dxsxw.osouu == null || dxsxw.osouu.Length == 0)
            return;

        ceijj(new gtaqq()
        {
            ivxej = dxsxw.osova,
            ivxeh = dxsxw.osoux,
            ivxef = dxsxw.osouw,
            ivxeg = dxsxw.osouu,
            ykihm = dxsxw.osouy,
            ykihn = dxsxw.osouz,
            ykihl = m_fontsQuality,
            ivxee = dxsxw.osovg
        }, dxsxw.osouv);
    }

    /// <summary>
    /// Draws each item in list order through xwzda(gtatd); the list itself must not be null.
    /// </summary>
    public override void xwzdb(List<gtatd> dxsxw, bool dxsxx = false)
    {
        foreach (gtatd qsoshbw in dxsxw)
        {
            this.xwzda(qsoshbw);
        }
    }

    /// <summary>
    /// Behaves the same as xwzdb: each item is drawn in order through xwzda(gtatd).
    /// </summary>
    public override void xwzdc(List<gtatd> dxsxw, bool dxsxx = false)
    {
        foreach (gtatd qsoshbw in dxsxw)
        {
            this.xwzda(qsoshbw);
        }
    }

    /// <summary>
    /// Routes a key by fcwmf: rsbfk goes through the sprite cache, rsbfi through ceijp, and rsbfj
    /// builds a layout, draws it and releases it on every call. rsbfl and any other value draw
    /// nothing.
    /// </summary>
    private void ceijj(gtaqq dxsxw, ElvaRo.RenderingDefinitions.PointFloat dxsxx)
    {
        switch (fcwmf)
        {
            case eavee.rsbfl:
                {
                    return;
                }

            case eavee.rsbfk:
                {
                    ceijm(dxsxw, dxsxx);
                    return;
                }
            case eavee.rsbfi:
                {
                    ceijp(dxsxw, dxsxx);
                    return;
                }
            case eavee.rsbfj:
                {
                    // The default cached flag makes this a cache lookup carrying an extra COM
                    // reference, which ceiek drops after drawing.
                    var xoaly = ceijh(dxsxw.ivxeg, dxsxw.ivxef, dxsxw.ykihm, dxsxw.ykihn);
                    if (xoaly != null)
                    {
                        ceijl(dxsxw.ivxeg, xoaly, dxsxx, dxsxw.ivxef, dxsxw.ivxeh, dxsxw.ivxej);
                        ceiek(xoaly);
                    }
                    return;
                }
            default:
                {
                    return;
                }
        }
    }






    ////////////////////////////////////////////////////////////////////////////////////////////////////
    // BEGIN OF DEFAULT DEPICTION ROUTINES ///////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////////////////////////////////////////////////
    // required to emulate measurement semantics
    // measures, and estimates using old heuristic
    private ElvaRo.RenderingDefinitions.RectangleRD ceijk(string dxsxw, gtato dxsxx)
    {
        // Uses the same estimate as xwzho's fallback; for example, three lines of at most 4
        // characters at hhwhx 8 give height round(24 + 1) = 25 and width round(16) = 16.
        if (fcwlc) throw new Exception(gtbbp.ljpln(65275));

        // else, old hack was to guesstimate
        string[] xoakc = dxsxw.Split(new string[] { Environment.NewLine, gtbbp.ljpln(33243), gtbbp.ljpln(33246), gtbbp.ljpln(33244) }, StringSplitOptions.None);

        int xoaas;
        int xoaab = 0;

        foreach (string xoaac in xoakc)
        {
            xoaas = xoaac.Length;

            if (xoaas > xoaab)
            {
                xoaab = xoaas;
            }
        }

        // remind ourselves, there is no DWL, so that this is only an approximation,
        // it would be annoying to have to create a text layout just to have it
        // tell us how high it was, given that it is suppossed to be a lot
        // cheaper than that to just provide a rough approximation, we 
        // dont need the metrics in that case
        // we already know the number of lines (1st dimension from the split)

        int xoauz = xoakc.Length;
        int xoabc = (int)Math.Round((double)(xoauz * dxsxx.hhwhx) + ((xoauz - 1) * 0.5f));
        int xoabd = (int)Math.Round((double)(xoaab * dxsxx.hhwhx * 0.5f));

        // ergo:
        return new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, xoabd, xoabc);
    }
    // depicts the layout object
    private void ceijl(string dxsxw, SharpDX.DirectWrite.TextLayout dxsxx, ElvaRo.RenderingDefinitions.PointFloat dxsxy, gtato dxsxz, ElvaRo.RenderingDefinitions.ColorRD dxsya, double dxsyb)
    {
        // Drawing requires fcwld; without it, only a console message is written.
        if (fcwld == false)
        {
            System.Console.WriteLine(gtbbp.ljpln(32951));
            return;
        }

        var xojbe = ceijz(dxsxz);
        // The layout box starts at the point truncated to whole pixels and extends by the layout's
        // measured width and height.
        var qsojw = new SharpDX.Mathematics.Interop.RawRectangleF
        {
            Left = (int)dxsxy.X,
            Top = (int)dxsxy.Y,
            Right = (int)(dxsxy.X + dxsxx.Metrics.Width),
            Bottom = (int)(dxsxy.Y + dxsxx.Metrics.Height)
        };

        var xoalb = ceikd(dxsya);
        // The angle is negated and the rotation is centred on the draw point, so the text turns
        // about its anchor. The transform is set before BeginDraw and reset to identity before
        // EndDraw.
        var qsojx = ceijy(-dxsyb, new SharpDX.Vector2(dxsxy.X, dxsxy.Y));
        fcwky.Transform = qsojx;

        if (this.fcwmj == false) fcwky.BeginDraw();
        fcwky.DrawText(dxsxw, xojbe, qsojw, xoalb, SharpDX.Direct2D1.DrawTextOptions.None);
        fcwky.Transform = SharpDX.Matrix3x2.Identity;
        if (this.fcwmj == false) fcwky.EndDraw();
    }
    ////////////////////////////////////////////////////////////////////////////////////////////////////
    // END OF DEFAULT DEPICTION ROUTINES /////////////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////////////////////////////////////////////////





    ////////////////////////////////////////////////////////////////////////////////////////////////////
    // BEGIN OF SPRITECACHE DEPICTION ROUTINES ///////////////////////////////////////////////////////
    ////////////////////////////////////////////////////////////////////////////////////////////////////
    // cached text depicter
    // looks up the cache, queues for realization and depicts (or not)
    private void ceijm(gtaqq dxsxw, ElvaRo.RenderingDefinitions.PointFloat dxsxx)
    {
        // Sprite-cache path: fetch or create the node, store the draw position in stuch, and let
        // ceijt realize and draw it. Setting stucv to false afterwards marks the node idle, so
        // ceijb may evict it.
        gtaqo xoarb = ceijn(dxsxw);
        xoarb.stuch = dxsxx;

        // realize and activate this spirtenode
        ceijt(xoarb);

        xoarb.stucv = false;
    }
    /// <summary>
    /// Takes the lock with 11 attempts but carries on even if none succeeds, releasing only when it
    /// was taken. A found node gets qsoan called and its last-used frame stucl updated. If qsoal
    /// then rejects the key, a replacement node is built. A new node wraps an uncached layout from
    /// ceijg(key, false).
    /// </summary>
    private gtaqo ceijn(gtaqq dxsxw)
    {
        bool xolcb = ceiiz(ref fcwmb, 10);

        gtaqo xoaly = null;
        bool isDead = false;

        // lock writing on the dictionary
        bool xojad = fcwma.TryGetValue(dxsxw, out xoaly);

        if (xojad)
        {
            xoaly.stucg.qsoan(dxsxw);

            xoaly.stucl = m_uiFrameCount;

            // force re-requesting of the node, since it has been disabled for an invalid state
            if (!xoaly.stucg.qsoal(dxsxw))
            {
                isDead = true;
                xojad = false;
            }

        } // this basically means dxsxw is not in dictionary

        if (!xojad)
        {
            SharpDX.DirectWrite.TextLayout xoaam = ceijg(dxsxw, false);
            xoaly = new gtaqo(dxsxw, xoaam, m_uiFrameCount, fcwlf);
            if (xoaam != null)
            {
                if (xoaly == null)
                {
                    ceiek(xoaam);
                    throw new Exception(gtbbp.ljpln(33008));
                }
                // A replacement for a rejected node is not added, because the old entry still
                // holds that key, and stucf marks it instead. The same flag marks nodes whose
                // layout could not be built, so fcwma only ever receives nodes that have a layout.
                if (isDead)
                {
                    xoaly.stucf = true;
                }
                else
                {
                    fcwma.Add(dxsxw, xoaly);
                }
            }
            else
            {
                xoaly.stucf = true;
            }

            // Send warnings for unsupported scaling factors
            if (xoaly.stucn != gtarl.qsoli.qsolm)
            {
                hnqcr(ElvaRo.WinForms.Charting.MessageSeverity.Warning, ElvaRo.WinForms.Charting.EngineMessageType.InvalidPropertySetting, gtbbp.ljpln(32978), gtbbp.ljpln(32972), this, this, DateTime.Now);
            }
        }
        // set render mode to true --> sure it was already true, but not guaranteed
        xoaly.stucv = true;

        if (xolcb)
        {
            ceija(ref fcwmb);
        }

        return xoaly;
    }

    private object ceijo(gtaqq[] dxsxw)
    {
        return null;
    }

    /// <summary>
    /// DirectWrite path: requires fcwld. It fetches the node, stores the position, and applies the
    /// antialias mode to fcwky. ceijr then draws, opening and closing the draw only when fcwmj is
    /// false.
    /// </summary>
    private void ceijp(gtaqq dxsxw, ElvaRo.RenderingDefinitions.PointFloat dxsxx)
    {
        if (fcwld == false)
        {
            System.Console.WriteLine(gtbbp.ljpln(32869));
            return;
        }

        // retrieve or create glyph run
        gtaqo xoaly = ceijn(dxsxw);
        xoaly.stuch = dxsxx;

        SharpDX.Direct2D1.RenderTarget xoarc = fcwky;
        // nomeamente: switch on of antialising OF FONTS
        //ver TextAntialiasMode ============================================================
        // https://docs.microsoft.com/en-us/dotnet/api/sharpdx.direct2d1.rendertarget.textantialiasmode?view=sharpdx-dotnet-4.2.0
        xoarc.TextAntialiasMode = gtaql.dhdal(base.m_fontsQuality);

        ceijr(xoaly, xoarc, false, this.fcwmj == false);

        // we are off
        xoaly.stucv = false;
    }

    /// <summary>
    /// Renders a node into its own texture. It sets stuck, counts the call in fcwmh, and creates
    /// the texture once per node. The texture size is the ceiling of mkjum plus 2 pixels in each
    /// direction, so 40.3 by 12.5 gives 43 by 15.
    /// </summary>
    private void ceijq(gtaqo dxsxw)
    {
        dxsxw.stuck = true;
        fcwmh++;

        // create the render target on demand, whenever the cache needs it
        if (dxsxw.stuci == null)
        {
            // Texture2DDescription is a struct, so the edits below change only this copy and not
            // fcwly.
            SharpDX.Direct3D11.Texture2DDescription joha = fcwly;

            joha.Width = (int)Math.Ceiling(dxsxw.mkjum.Width) + 2;
            joha.Height = (int)Math.Ceiling(dxsxw.mkjum.Height) + 2;

            joha.BindFlags = SharpDX.Direct3D11.BindFlags.RenderTarget | SharpDX.Direct3D11.BindFlags.ShaderResource;
            joha.CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.None;
            joha.Usage = SharpDX.Direct3D11.ResourceUsage.Default;
            joha.Format = SharpDX.DXGI.Format.A8_UNorm;

            // A non-positive size returns before any texture exists; stuck and fcwmh have already
            // been updated by then.
            if (joha.Width > 0 && joha.Height > 0)
            {
                dxsxw.stucu = new ElvaRo.RenderingDefinitions.SizeInt(joha.Width, joha.Height);
            }
            else
            {
                // some error condition exists --> can't allow a zero sized render target
                return;
            }

            // create
            SharpDX.Direct3D11.Texture2D xojcs = new SharpDX.Direct3D11.Texture2D(fcwbx, joha);
            dxsxw.stuci = new gtaqr(this, xojcs, false);

            dxsxw.stuci.krvew = joha.Format;

            dxsxw.stucw = false;
            dxsxw.stucv = true;
        }

        if (fcwld == true)
        {
            SharpDX.DXGI.Surface xojqx = dxsxw.stuci.krveq.QueryInterface<SharpDX.DXGI.Surface>();

            // bind texture to render target and use for depiction
            fcwkx.PixelFormat.Format = dxsxw.stuci.krvew;

            SharpDX.Direct2D1.RenderTarget xojps = new SharpDX.Direct2D1.RenderTarget(fcwkv, xojqx, fcwkx);
            xojps.Tag = gtbbp.ljpln(33702);
            xojps.DotsPerInch = fcwle;
            // Uses aliased text when the quality is the enum default and grayscale antialiasing
            // otherwise.
            xojps.TextAntialiasMode = m_fontsQuality == default(gtarc) ? SharpDX.Direct2D1.TextAntialiasMode.Aliased : SharpDX.Direct2D1.TextAntialiasMode.Grayscale;
            xojps.AntialiasMode = SharpDX.Direct2D1.AntialiasMode.PerPrimitive;

            // ceijr draws into the texture and opens and closes the draw itself. The temporary
            // Direct2D target and DXGI surface are released right after, while the texture stays
            // in stuci.
            ceijr(dxsxw, xojps, true, true);
            hnqcv(ref xojps);
            hnqcv(ref xojqx);
        }
        else
        {
            // Without fcwld, the node is handed to ceijs instead.
            ceijs(dxsxw);
        }

    }
}
