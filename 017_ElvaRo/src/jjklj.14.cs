/*
 * Part of a Direct3D 11 rendering engine that builds and tears down GPU resources. It holds three
 * helpers: one rebuilds the depth-stencil texture to match the size of mtrfh, one turns a stencil
 * mode and a base description into a depth-stencil state, and one copies the settings of the
 * sampler in mtren. A teardown routine releases the engine's resources through mttqz and
 * jjkli.mtrdm. It unbinds render targets and flushes the device context before it releases the
 * context, and it releases the context before the device mtrfd.
 */
using System;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Interop;
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D11;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.DXGI;
using SharpDX.Direct3D9;


internal partial class jjklj : RenderingEngineBase, jjknq
{
    /// <summary>
    /// Rebuilds the depth-stencil texture mtrjk with the width and height of mtrfh, stores that
    /// size in the back-buffer size fields, and uses mtrfe as the sample description so it matches
    /// the target it pairs with. The old mtrjk goes to mttqz before it is replaced. mtrjl also goes
    /// to mttqz here and is not recreated in this method, so something else must build it again
    /// after this call.
    /// </summary>
    private void mtrrm()
    {
        SharpDX.Direct3D11.Texture2DDescription texDesc;
        texDesc = default(SharpDX.Direct3D11.Texture2DDescription);

        m_iBackBufferW = mtrfh.Description.Width;
        m_iBackBufferH = mtrfh.Description.Height;
        texDesc.Width = m_iBackBufferW;
        texDesc.Height = m_iBackBufferH;

        texDesc.MipLevels = (int)1;
        texDesc.ArraySize = (int)1;
        // The format has 24 bits of depth and 8 bits of stencil, matching the byte-wide stencil
        // masks used in mtrrn.
        texDesc.Format = SharpDX.DXGI.Format.D24_UNorm_S8_UInt;
        texDesc.SampleDescription = mtrfe;
        texDesc.Usage = SharpDX.Direct3D11.ResourceUsage.Default;
        texDesc.BindFlags = SharpDX.Direct3D11.BindFlags.DepthStencil;
        texDesc.CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.None;
        texDesc.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None;

        mttqz(ref mtrjk);
        mtrjk = new SharpDX.Direct3D11.Texture2D(mtrfd, texDesc);

        mttqz(ref mtrjl);
    }
    /// <summary>
    /// Builds a depth-stencil state from a stencil mode xhamp and a base description xhamq, or
    /// returns null when mtred is null. From xhamq it takes only IsDepthEnabled, the two faces'
    /// DepthFailOperation and DepthComparison. Every other field comes from the mode. The caller
    /// owns the returned state.
    /// </summary>
    private SharpDX.Direct3D11.DepthStencilState mtrrn(lhkma xhamp, SharpDX.Direct3D11.DepthStencilStateDescription xhamq)
    {
        if (mtred == null)
        {
            return null;
        }
        SharpDX.Direct3D11.DepthStencilStateDescription desc = default(SharpDX.Direct3D11.DepthStencilStateDescription);
        // Depth writes are always on here, whatever xhamq asks for.
        desc.DepthWriteMask = SharpDX.Direct3D11.DepthWriteMask.All;
        desc.IsDepthEnabled = xhamq.IsDepthEnabled;

        // The zero default of StencilOperation is not one of the named operations, so it is read
        // as "not set" and replaced with Keep. The same applies to the back face below.
        if (xhamq.FrontFace.DepthFailOperation == default(SharpDX.Direct3D11.StencilOperation))
        {
            desc.FrontFace.DepthFailOperation = SharpDX.Direct3D11.StencilOperation.Keep;
        }
        else
        {
            desc.FrontFace.DepthFailOperation = xhamq.FrontFace.DepthFailOperation;
        }
        if (xhamq.BackFace.DepthFailOperation == default(SharpDX.Direct3D11.StencilOperation))
        {
            desc.BackFace.DepthFailOperation = SharpDX.Direct3D11.StencilOperation.Keep;
        }
        else
        {
            desc.BackFace.DepthFailOperation = xhamq.BackFace.DepthFailOperation;
        }
        // A zero comparison is read as "not set" and becomes LessEqual. An explicit value, such as
        // Greater, is passed through unchanged.
        if (xhamq.DepthComparison == default(SharpDX.Direct3D11.Comparison))
        {
            desc.DepthComparison = SharpDX.Direct3D11.Comparison.LessEqual;
        }
        else
        {
            desc.DepthComparison = xhamq.DepthComparison;
        }

        // The stencil test is on for every mode except mtrvr.
        desc.IsStencilEnabled = xhamp != lhkma.mtrvr;
        desc.StencilReadMask = byte.MaxValue;
        desc.StencilWriteMask = byte.MaxValue;

        // Without a matching mode, the stencil always passes and writes the reference value
        // (Replace). For mtrvp it always passes and writes zero. For mtrvq it passes only where
        // the stored value equals the reference and leaves it unchanged. In all three cases a
        // failed test keeps the stored value.
        SharpDX.Direct3D11.StencilOperation keep = SharpDX.Direct3D11.StencilOperation.Replace;
        SharpDX.Direct3D11.Comparison compareFunc = SharpDX.Direct3D11.Comparison.Always;

        if (xhamp == lhkma.mtrvp)
        {
            keep = SharpDX.Direct3D11.StencilOperation.Zero;
        }
        else
        {
            if (xhamp == lhkma.mtrvq)
            {
                keep = SharpDX.Direct3D11.StencilOperation.Keep;
                compareFunc = SharpDX.Direct3D11.Comparison.Equal;
            }
        }
        desc.FrontFace.FailOperation = desc.BackFace.FailOperation = SharpDX.Direct3D11.StencilOperation.Keep;
        desc.FrontFace.PassOperation = (desc.BackFace.PassOperation = keep);
        desc.FrontFace.Comparison = (desc.BackFace.Comparison = compareFunc);

        return new SharpDX.Direct3D11.DepthStencilState(mtrfd, desc);
    }
    /// <summary>
    /// Releases the engine's resources: items in mtrdx, jjkli-managed objects, states, shaders,
    /// buffers and views, then the context and the device. Fields are set to null or passed to
    /// mttqz, so later null checks in the engine see them as gone.
    /// </summary>
    private void mtrro()
    {
        mtrsp();
        mttqz(ref mtrny);
        // Each item in mtrdx is disposed, but the list itself is left in place. The fields that
        // follow are only set to null, not disposed.
        if (mtrdx != null && 0 < mtrdx.Count)
        {
            foreach (jjkkq item in mtrdx)
            {
                item.Dispose();
            }

            mtrjm = null;
            mtrjn = null;
            mtrjq = null;
            mtrjr = null;
            mtrjo = null;
            mtrjp = null;
            mtrjs = null;
            mtrjt = null;
        }
        // mtrei is passed back to mttfk only when it is zero or more, so a negative value means
        // there is nothing to return.
        if (mtrei >= 0)
        {
            mttfk.mttqz(ref mtrei);
        }
        mtreh = null;

        mtrmj = null;
        mtqct = null;
        mtrln = null;

        mttqz(ref mtrgc);
        jjkli.mtrdm(mtrmh);
        mtrmh = null;
        jjkli.mtrdm(mtrkp);
        mtrkp = null;
        jjkli.mtrdm(mtrkq);
        mtrkq = null;
        jjkli.mtrdm(mtrkr);
        mtrkr = null;
        jjkli.mtrdm(mtrks);
        mtrks = null;
        jjkli.mtrdm(mtrkt);
        mtrkt = null;

        mttqz(ref mtrmf);
        mttqz(ref mtrmg);

        mtrfb = default(jjkiv);
        mttqz(ref mtrmi);
        mttqz(ref mtrij);
        mttqz(ref mtril);
        mttqz(ref mtrim);
        mttqz(ref mtrin);
        mttqz(ref mtrio);
        mttqz(ref mtrip);
        mttqz(ref mtriq);
        mttqz(ref mtrik);
        mttqz(ref mtrht);
        mttqz(ref mtrig);
        mttqz(ref mtrih);
        mttqz(ref mtrhu);
        mttqz(ref mtrhv);
        mttqz(ref mtrhw);
        mttqz(ref mtrhx);
        mttqz(ref mtrii);
        mttqz(ref mtrhe);
        mttqz(ref mtrhf);
        mttqz(ref mtrhh);
        mttqz(ref mtrhi);
        mttqz(ref mtrhj);
        mttqz(ref mtrhq);
        mttqz(ref mtrhr);
        mttqz(ref mtrhs);
        mttqz(ref mtrhk);
        mttqz(ref mtrhn);
        mttqz(ref mtrho);
        mttqz(ref mtrhp);
        mttqz(ref mtrhm);
        mttqz(ref mtrhl);
        mttqz(ref mtrhg);
        mttqz(ref mtrgj);
        mttqz(ref mtrhy);
        mttqz(ref mtrhz);
        mttqz(ref mtrgi);
        mttqz(ref mtrgq);
        mttqz(ref mtrie);
        mttqz(ref mtrif);
        mttqz(ref mtrgr);
        mttqz(ref mtrgs);
        mttqz(ref mtrib);
        mttqz(ref mtrgk);
        mttqz(ref mtric);
        mttqz(ref mtrgl);
        mttqz(ref mtrid);
        mttqz(ref mtrgt);
        mttqz(ref mtqss);
        mttqz(ref mtrgo);
        mttqz(ref mtqst);
        mttqz(ref mtqtf);
        mttqz(ref mtqtg);
        mttqz(ref mtrgm);
        mttqz(ref mtrgn[0]);
        mttqz(ref mtrgn[1]);
        mttqz(ref mtrgn[2]);
        mttqz(ref mtqth);
        mttqz(ref mtqti);
        mttqz(ref mtqtj);
        mttqz(ref mtqtk);
        mttqz(ref mtrgp);
        mttqz(ref mtqtl);
        mttqz(ref mtqtn);
        mttqz(ref mtrgu);
        mttqz(ref mtrgw);
        mttqz(ref mtrgx);
        mttqz(ref mtrgy);
        mttqz(ref mtrgz);
        mttqz(ref mtrha);
        mttqz(ref mtrgv);
        mttqz(ref mtrhb);
        mttqz(ref mtrhc);
        mttqz(ref mtrir);
        mttqz(ref mtrhd);
        mttqz(ref mtqsq);
        mttqz(ref mtqsr);
        mttqz(ref mtqss);
        mttqz(ref mtqst);
        mttqz(ref mtqsu);
        mttqz(ref mtqsw);
        mttqz(ref mtqsv);
        mttqz(ref mtqsp);
        mttqz(ref mtqsx);
        mttqz(ref mtrgg);
        mttqz(ref mtrgh);
        mttqz(ref mtqsz);
        mttqz(ref mtqta);
        mttqz(ref mtqtb);
        mttqz(ref mtqte);
        mttqz(ref mtreo);
        mttqz(ref mtrep);
        mttqz(ref mtreq);
        mttqz(ref mtrer);
        mttqz(ref mtreu);
        mttqz(ref mtrev);
        mttqz(ref mtrew);
        mttqz(ref mtrex);
        mttqz(ref mtris);
        mttqz(ref mtrjf);
        mttqz(ref mtrjd);
        mttqz(ref mtrje);
        mttqz(ref mtrja);
        mttqz(ref mtrjb);
        mttqz(ref mtrjc);
        mttqz(ref mtriw);
        mttqz(ref mtrix);
        mttqz(ref mtriy);
        mttqz(ref mtriz);
        mttqz(ref mtriv);
        mttqz(ref mtrit);
        mttqz(ref mtriu);
        mttqz(ref mtrjg);
        mttqz(ref mtrjh);
        mttqz(ref mtrji);
        mttqz(ref mtrjj);
        // Unbinds the render target and depth views from the output stage before those views and
        // their textures are released below.
        if (mtred != null)
        {
            mtred.OutputMerger.SetRenderTargets((SharpDX.Direct3D11.DepthStencilView)null, (SharpDX.Direct3D11.RenderTargetView)null);
        }
        mttqz(ref mtree);
        mttqz(ref mtren);
        mttqz(ref mtquq);
        mttqz(ref mtrfh);
        mttqz(ref mtrfj);
        mttqz(ref mtrfi);
        mttqz(ref mtrlq);
        mttqz(ref mtrlt);
        mttqz(ref mtrlw);
        mttqz(ref mtrlr);
        mttqz(ref mtrlu);
        mttqz(ref mtrlx);
        mttqz(ref mtrls);
        mttqz(ref mtrlv);
        mttqz(ref mtrly);
        mttqz(ref mtref);
        mttqz(ref mtreg);
        mttqz(ref mtrfn);
        mttqz(ref mtrfl);
        mttqz(ref mtrfm);
        mttqz(ref mtrkx);
        mttqz(ref mtrfo);
        mttqz(ref mtrfp);
        mttqz(ref mtqgg);

        muegc();

        mtrlg = null;
        mtrln = null;
        mtrll = null;
        mtrlk = null;
        mtrlj = null;
        mttqz(ref mtrlo);
        mttqz(ref mtrlp);
        // Only the window handle value is cleared; no window call is made here.
        m_parentHandle = IntPtr.Zero;
        mttqz(ref mtres);
        mttqz(ref mtrjk);
        mttqz(ref mtrem);
        mttqz(ref mtrjl);
        mttqz(ref mtrdw);
        mttqz(ref mtrmm);
        mttqz(ref mtrft);
        mttqz(ref mtrkw);
        mttqz(ref mtrey);
        mttqz(ref mtrez);
        mttqz(ref mtrel);

        // ClearState drops every binding the pipeline holds, and Flush submits pending commands.
        // Both run before the context is released, and they are skipped if the context is already
        // disposed.
        if (mtred != null && !mtred.IsDisposed)
        {
            mtred.ClearState();
            mtred.Flush();
            mttqz(ref mtred);
        }

        // Releasing the device is tried a second time if the first attempt throws, and any error
        // from the retry is swallowed. mtrfd is then set to null whatever the outcome, so teardown
        // never throws from this step.
        try
        {
            mttqz(ref mtrfd);
        }
        catch (Exception)
        {
            try
            {
                mttqz(ref mtrfd);
            }
            catch
            {
            }
        }
        mtrfd = null;
    }
    /// <summary>
    /// Copies each setting of the current sampler mtren's description into xhamp. When mtren is
    /// null, xhamp is left exactly as the caller passed it.
    /// </summary>
    private void mtrrp(ref SharpDX.Direct3D11.SamplerStateDescription xhamp)
    {
        if (mtren != null)
        {
            SharpDX.Direct3D11.SamplerStateDescription description = mtren.Description;

            xhamp.AddressU = description.AddressU;
            xhamp.AddressV = description.AddressV;
            xhamp.AddressW = description.AddressW;

            xhamp.BorderColor = description.BorderColor;
            xhamp.ComparisonFunction = description.ComparisonFunction;
            xhamp.Filter = description.Filter;
            xhamp.MaximumAnisotropy = description.MaximumAnisotropy;
            xhamp.MaximumLod = description.MaximumLod;
            xhamp.MinimumLod = description.MinimumLod;
            xhamp.MipLodBias = description.MipLodBias;
        }
    }
}
