/*
 * Part of a rendering engine built on SharpDX that runs Direct3D 11 through the device `mtrfd` and
 * its context `mtred`, and can also create a Direct3D 9Ex device for the WPF host. The code
 * presents the swap chain `mtrel` and bakes a matrix into a geometry's vertex arrays before
 * handing them to the buffer helpers. It also reports the engine's state: the device, the scissor
 * rectangle, texture sizes and a filled-in capability record. The DXGI factory `mtrft` is shared.
 * `mudvh` creates it when it is absent, and `mtrps` releases it and replaces it. Integer texture
 * handles are resolved through `mttfk`.
 */
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Interop;
using SharpDX;
using SharpDX.Mathematics.Interop;
using SharpDX.DXGI;
using SharpDX.Direct3D11;
using SharpDX.Direct3D9;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using Utility;
using System.Windows.Media;
using jjknq = ElvaRo.RenderingEngine.jjknq;

internal partial class jjklj : RenderingEngineBase, jjknq
{
    /// <summary>
    /// Returns true at once when a live 9Ex device already exists. Otherwise it builds one on the
    /// output under the WPF window that hosts `mtrfx`. On every failure path it reports a warning
    /// through `mttun` and returns false, and the `finally` block releases whatever was partly
    /// created.
    /// </summary>
    private bool mtrpr()
    {
        bool success = true;
        if (mtrfo != null && !mtrfo.IsDisposed)
        {
            return success;
        }
        success = false;
        // Without the adapter `mtrmm` there are no outputs to search, so the method returns false
        // and creates nothing.
        if (mtrmm != null)
        {
            try
            {
                mtrfo = null;
                if (mtrfp == null || mtrfp.IsDisposed)
                {
                    mtrfp = new SharpDX.Direct3D9.Direct3DEx();
                }
                // The device presents into a windowed 1x1 back buffer bound to `mtqgg`'s handle,
                // so its own swap chain costs almost nothing.
                SharpDX.Direct3D9.PresentParameters presentParams = new SharpDX.Direct3D9.PresentParameters();
                presentParams.Windowed = true;
                presentParams.SwapEffect = SharpDX.Direct3D9.SwapEffect.Discard;
                presentParams.DeviceWindowHandle = mtqgg.Handle;
                presentParams.PresentationInterval = SharpDX.Direct3D9.PresentInterval.Default;
                presentParams.BackBufferWidth = 1;
                presentParams.BackBufferHeight = 1;
                SharpDX.Direct3D9.CreateFlags createFlags = (SharpDX.Direct3D9.CreateFlags.HardwareVertexProcessing | SharpDX.Direct3D9.CreateFlags.FpuPreserve);
                // The Multithreaded flag is added only when `jjkim.mtpwj` is false. FpuPreserve
                // stops Direct3D 9 from switching the FPU to single precision.
                if (!jjkim.mtpwj)
                {
                    createFlags |= SharpDX.Direct3D9.CreateFlags.Multithreaded;
                }
                var window = System.Windows.Window.GetWindow(mtrfx);
                // A control that is not yet in a window has no screen to match, so creation fails
                // here. `success` is still false, so `finally` releases `mtrfp`.
                if (window == null)
                {
                    mttun(MessageSeverity.Warning, EngineMessageType.D3DImageInitFailed, jjkxj.mudtt(2751), jjkxj.mudtt(2714), this, this, System.DateTime.Now);
                    return false;
                }
                var interopHelper = new System.Windows.Interop.WindowInteropHelper(window);
                var screen = System.Windows.Forms.Screen.FromHandle(interopHelper.Handle);
                System.Drawing.Point screenTopLeft = screen.Bounds.Location;
                System.Drawing.Point screenBottomRight = screenTopLeft + screen.Bounds.Size;

                SharpDX.DXGI.Output[] outputs = mtrmm.Outputs;
                if (outputs.Length == 0)
                {
                    mttun(MessageSeverity.Warning, EngineMessageType.D3DImageInitFailed, jjkxj.mudtt(2751), jjkxj.mudtt(3451), this, this, System.DateTime.Now);
                    return false;
                }
                // The first output whose left edge lies inside the window's screen is chosen. For
                // example, a screen spanning X 1920 to 3840 matches an output with Left 1920 but
                // not one with Left 0. If nothing matches, no device is made and `success` stays
                // false.
                for (int outputIndex = 0; outputIndex < outputs.Length; outputIndex++)
                {
                    int outputLeft = ((RawRectangle)outputs[outputIndex].Description.DesktopBounds).Left;
                    if (screenTopLeft.X <= outputLeft && outputLeft < screenBottomRight.X)
                    {
                        mtrfo = new SharpDX.Direct3D9.DeviceEx(mtrfp, outputIndex, SharpDX.Direct3D9.DeviceType.Hardware, IntPtr.Zero, createFlags, presentParams);
                        success = (mtrfo != null);
                        break;
                    }
                }
                // The Outputs array holds COM references, so each one is disposed once the search
                // is over.
                foreach (SharpDX.DXGI.Output output in outputs)
                {
                    output.Dispose();
                }
                mttun(MessageSeverity.Information, EngineMessageType.OK, jjkxj.mudtt(3382), jjkxj.mudtt(3359), this, this, System.DateTime.Now);
            }
            catch
            {
                // Any exception from device creation lands here. The `finally` block still runs
                // afterwards and releases both objects.
                mttun(MessageSeverity.Warning, EngineMessageType.D3DImageInitFailed, jjkxj.mudtt(2751), jjkxj.mudtt(3546), this, this, System.DateTime.Now);
                return false;
            }
            finally
            {
                // Releases the Direct3DEx object as well as the device, so the next call starts
                // from nothing.
                if (!success)
                {
                    if (mtrfp != null)
                    {
                        mttqz<SharpDX.Direct3D9.Direct3DEx>(ref mtrfp);
                    }
                    if (mtrfo != null)
                    {
                        mttqz<SharpDX.Direct3D9.DeviceEx>(ref mtrfo);
                    }
                }
            }
        }
        return success;
    }
    /// <summary>
    /// Presents the swap chain unless the engine is headless, which has no swap chain to show.
    /// </summary>
    public override void mudyf()
    {
        if (m_bHeadless)
        {
            return;
        }
        // A sync interval of 1 waits for one vertical blank, while 0 presents straight away and
        // may tear.
        if (m_bVSync)
        {
            mtrel.Present(1, SharpDX.DXGI.PresentFlags.None);
        }
        else
        {
            mtrel.Present(0, SharpDX.DXGI.PresentFlags.None);
        }
    }
    /// <summary>
    /// Transforms a geometry's vertices in place by `matrix` and re-uploads them. Only the first
    /// non-empty array of `mtqzy` and `mtqzz` is processed.
    /// </summary>
    public override void mttgc(jjksk item, ref SharpDX.Matrix matrix)
    {
        if (item is jjklc)
        {
            jjklc geometry = item as jjklc;
            if (geometry.mtqzy != null && geometry.mtqzy.Length > 0)
            {
                for (int i = 0; i < geometry.mtqzy.Length; i++)
                {
                    // TransformCoordinate applies translation and divides by w, as positions need.
                    SharpDX.Vector3.TransformCoordinate(ref geometry.mtqzy[i].mtpzl, ref matrix, out geometry.mtqzy[i].mtpzl);
                }
                // Geometry that has the index array `mtrae` goes through `mtqkh` together with its
                // indices. Otherwise the vertices alone go to `mtrry`.
                if (geometry.mtrae != null && geometry.mtrae.Length > 0)
                {
                    mtqkh<jjkjc>(geometry.mtqzy, geometry.mtrae, true);
                }
                else
                {
                    mtrry<jjkjc>(geometry.mtqzy, true, true);
                }
            }
            else if (geometry.mtqzz != null && geometry.mtqzz.Length > 0)
            {
                for (int i = 0; i < geometry.mtqzz.Length; i++)
                {
                    // TransformNormal uses only the 3x3 part of the matrix, so any translation in
                    // it is dropped for this array.
                    SharpDX.Vector3.TransformNormal(ref geometry.mtqzz[i].mtpzl, ref matrix, out geometry.mtqzz[i].mtpzl);
                }
                if (geometry.mtrae != null && geometry.mtrae.Length > 0)
                {
                    mtqkh<jjkjd>(geometry.mtqzz, geometry.mtrae, true);
                }
                else
                {
                    mtrry<jjkjd>(geometry.mtqzz, true, true);
                }
            }
            // These run for every `jjklc`, even when neither array held vertices.
            geometry.muect();
            geometry.mttrn = true;
        }
    }
    /// <summary>
    /// Maps the geometry kind `mtqzr` to a `jjkmv` value. `mtqbt` is returned for null input, for
    /// input that is not a `jjklc`, and for unknown kinds.
    /// </summary>
    public override jjkmv mttgd(object item)
    {
        jjklc geometry = item as jjklc;
        if (geometry != null)
        {
            switch (geometry.mtqzr)
            {
                case jjklc.qmcfl.mtqzu:
                    return jjkmv.mtqbw;
                case jjklc.qmcfl.mtqzx:
                case jjklc.qmcfl.mtqzy:
                case jjklc.qmcfl.mtrbf:
                    return jjkmv.mtqbt;
                case jjklc.qmcfl.mtqzz:
                case jjklc.qmcfl.mtraa:
                    return jjkmv.mtqbu;
                case jjklc.qmcfl.mtrab:
                    // For this kind the primitive topology decides the result: LineList gives
                    // `mtqbp` and any other topology gives `mtqbq`.
                    if (geometry.mtran == SharpDX.Direct3D.PrimitiveTopology.LineList)
                    {
                        return jjkmv.mtqbp;
                    }
                    else
                    {
                        return jjkmv.mtqbq;
                    }
                default:
                    // Signals a breakpoint to the debugger so that an unhandled kind is noticed,
                    // then falls back to `mtqbt`.
                    System.Diagnostics.Debugger.Break();
                    return jjkmv.mtqbt;
            }
        }
        return jjkmv.mtqbt;
    }
    /// <summary>
    /// Returns the first scissor rectangle as x, y, width, height. An empty rectangle is returned
    /// when there is no context, scissoring is off or no rectangle is set.
    /// </summary>
    public override RectangleRD mttdu()
    {
        if (mtred == null)
        {
            return new RectangleRD();
        }
        if (mtret.IsScissorEnabled)
        {
            var scissorRects = mtred.Rasterizer.GetScissorRectangles<SharpDX.Mathematics.Interop.RawRectangle>();
            if (scissorRects != null && scissorRects.Length != 0)
            {
                var rect = scissorRects[0];
                // For example, Left 10, Top 20, Right 110, Bottom 70 gives (10, 20, 100, 50).
                return new RectangleRD(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
            }
        }
        return new RectangleRD();
    }
    public override Lazy<uint> mudym()
    {
        // `mtrtz` is not called until `Value` is first read. Each call returns a new Lazy, so
        // every instance evaluates it separately.
        return new Lazy<uint>(() => mtrtz());
    }
    public override object mudyn()
    {
        return mtrjk;
    }
    public override object mudvi()
    {
        return mtrfd;
    }
    /// <summary>
    /// Returns 0 only when the device exists and reports no removal. A missing device counts as
    /// failure and gives -1.
    /// </summary>
    public override SharpDX.Result mudyh()
    {
        if (mtrfd != null)
        {
            if (mtrfd.DeviceRemovedReason.Success)
            {
                return new SharpDX.Result(0);
            }
        }
        return new SharpDX.Result(-1);
    }
    public override int muduu()
    {
        return 11;
    }
    /// <summary>
    /// Returns a representative value taken from element 0 of the first non-empty vertex array,
    /// checked in a fixed order. The first two arrays give `mtpzo`, the others give the X
    /// coordinate. Otherwise it returns false with the value set to float.MinValue.
    /// </summary>
    public override bool muebc(jjksk item, out float value)
    {
        value = float.MinValue;
        jjklc geometry = item as jjklc;
        if (geometry != null)
        {
            if (geometry.mtqzt != null && geometry.mtqzt.Length != 0)
            {
                value = geometry.mtqzt[0].mtpzo;
                return true;
            }
            else if (geometry.mtqzv != null && geometry.mtqzv.Length != 0)
            {
                value = geometry.mtqzv[0].mtpzo;
                return true;
            }
            else if (geometry.mtqzw != null && geometry.mtqzw.Length != 0)
            {
                value = geometry.mtqzw[0].mtpzl.X;
                return true;
            }
            else if (geometry.mtqzx != null && geometry.mtqzx.Length != 0)
            {
                value = geometry.mtqzx[0].mtpzl.X;
                return true;
            }
            else if (geometry.mtqzy != null && geometry.mtqzy.Length != 0)
            {
                value = geometry.mtqzy[0].mtpzl.X;
                return true;
            }
            else if (geometry.mtqzz != null && geometry.mtqzz.Length != 0)
            {
                value = geometry.mtqzz[0].mtpzl.X;
                return true;
            }
            else if (geometry.mtraa != null && geometry.mtraa.Length != 0)
            {
                value = geometry.mtraa[0].mtpzl.X;
                return true;
            }
            else if (geometry.mtrab != null && geometry.mtrab.Length != 0)
            {
                value = geometry.mtrab[0].X;
                return true;
            }
        }
        return false;
    }
    public override bool mudzc()
    {
        return mtrfd != null;
    }
    /// <summary>
    /// Builds the capability record. Most flags are fixed, and the rest come from the device, the
    /// context and fields cached on the engine.
    /// </summary>
    public override jjkoe mudvh()
    {
        jjkoe info = new jjkoe();
        info.mtsps = true;
        // This flag is true only when both the device and the immediate context exist.
        info.mtspo = (mtrfd != null && mtred != null);
        info.mtqzd = mtrfz;
        info.mtspq = false;
        info.mtspr = true;
        info.mtspv = mtspv();
        info.mtspu = true;
        info.mtspp = mtrfu;
        info.mtspt = true;
        info.mtspz = mudzv();
        info.mtspy = mudzv();
        info.mtspx = true;
        info.mtspw = m_iVendorId;
        // With no device the feature level is cast from 0.
        info.mtsqa = (DXFeatureLevel)(mtrfd != null ? (int)mtrfd.FeatureLevel : 0);
        info.mtsqb = mtrne;
        info.mtsqc = mtrfs;
        info.mtsqd = mtrfw;
        if (mtrfd != null && info.mtsqa != (DXFeatureLevel)mtrfd.FeatureLevel)
        {
            info.mtsqa = DXFeatureLevel.Unknown;
        }
        // Appends a prefix string and the description for each DXGI adapter. If enumeration
        // throws, the text already appended stays and a fallback string is added after it.
        try
        {
            if (mtrft == null)
            {
                mtrft = new SharpDX.DXGI.Factory1();
            }
            int adapterCount = mtrft.GetAdapterCount();
            for (int adapterIndex = 0; adapterIndex < adapterCount; adapterIndex++)
            {
                using (SharpDX.DXGI.Adapter adapter = mtrft.GetAdapter(adapterIndex))
                {
                    info.mtsqe += jjkxj.mudtt(3235) + adapter.Description.Description;
                }
            }
        }
        catch
        {
            info.mtsqe += jjkxj.mudtt(3209);
        }
        return info;
    }
    /// <summary>
    /// Returns -1 when `mtreh` is missing, when its `mtqxf` flag is set, or when the index `mtrei`
    /// is negative. Otherwise it passes the index and 1 to `mttfk.mttqw` before returning it.
    /// </summary>
    public override int mudzi()
    {
        if (( (mtreh == null || mtreh.mtqxf) || mtrei < 0))
        {
            return -1;
        }
        mttfk.mttqw(mtrei, 1);
        return mtrei;
    }
    /// <summary>
    /// Both arguments are ignored and the result is always 0.
    /// </summary>
    public override int muduz(int index, ElvaRo.RenderingDefinitions.SamplerState samplerState)
    {
        return 0;
    }
    /// <summary>
    /// `texture` must be a boxed int handle, because the cast throws for any other type. The
    /// resolved object gives its size when it is a Texture2D or a `jjklo`. Anything else gives (0,
    /// 0).
    /// </summary>
    public override PointInt mueak(object texture)
    {
        texture = mttfk.mttqx((int)texture);
        if (texture is SharpDX.Direct3D11.Texture2D)
        {
            SharpDX.Direct3D11.Texture2D texture2D = texture as SharpDX.Direct3D11.Texture2D;
            return new PointInt(texture2D.Description.Width, texture2D.Description.Height);
        }
        else if (texture is jjklo)
        {
            jjklo renderTarget = texture as jjklo;
            return new PointInt(renderTarget.mttzt, renderTarget.mttzu);
        }
        return new PointInt(0, 0);
    }
    public override int mtspv()
    {
        return int.MaxValue;
    }
    /// <summary>
    /// Releases the current factory through `mttqz` before creating the new one, so two factories
    /// never stay live together.
    /// </summary>
    private void mtrps()
    {
        //recreate factory
        if (mtrft != null)
        {
            mttqz<Factory>(ref mtrft);
        }
        mtrft = new SharpDX.DXGI.Factory1();
    }
}
