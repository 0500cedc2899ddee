/*
 * Sets up and drives a Direct3D 11 renderer through SharpDX on top of RenderingEngineBase, with
 * the device context held in rbfnz. The constructor fills in defaults, then blocks until a helper
 * thread signals it has finished its start-up work. rbqxp builds the back buffer and auxiliary
 * surfaces that readback (rbrbn, rbrbo, rbrbm) and drawing read from. Draw helpers such as rbhnq
 * and rbfyj compare against cached bound state (rbfvb, rbfvc, rbfvf, rbfvg, rbfvh) before touching
 * the context, so those caches must be kept in step with every set or reset. rbers merges
 * geometries by concatenating vertex, index or point arrays, with rbert rebasing indices. Dispose
 * shuts down the dispatcher and the tracked weak references before releasing fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using ElvaRo.WPF.Charting;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;


using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using SharpDX.DXGI;

internal partial class tavum : RenderingEngineBase, tavwt
{

    #region Construct
    public tavum()
    {
        // setup base class
        this.rbfnt = new List<tavtt>();
        // Used as the draw offset in rbhnq when the geometry is a line list or line strip; other
        // topologies get a zero offset.
        this.rbfnv = new PointFloat(0.5f, 0.5f);
        // The value -1 marks a slot index as unset; rbqxp tests rbfof with 0 <= and resets rbfog
        // and rbfof back to -1.
        this.rbfoe = -1;
        this.rbfof = -1;
        this.rbfog = -1;
        this.rbfow = 0x15;
        this.rbfpa = new SampleDescription(0, 0);
        this.rbfpn = IntPtr.Zero;
        this.rbfpr = GPUPreference.PreferHighPerformanceGraphics;
        this.rbfpw = true;
        this.rbepg = true;
        this.rbfpz = true;
        this.rbfqa = true;
        // Holds three pixel shader slots.
        this.rbfqj = new PixelShader[3];
        this.rbfts = Matrix.Identity;
        this.rbftu = 0x15;
        this.rbftv = 1;
        this.rbftw = 1;
        this.rbftx = 0x20;
        this.rbfty = -1;
        this.rbftz = -1;
        this.rbfua = -1;
        this.rbenf = new RDLight3DList();
        this.rbfue = -1;
        this.rbfug = true;
        // The two spin locks differ: this one is created without thread owner tracking, while
        // rbfxy below turns tracking on.
        this.rbfuq = new SpinLock(false);
        this.rbfur = new tawai();
        this.rbfuv = true;
        this.rbfuw = true;
        this.rbfva = -1F;
        // Starts as a rectangle with width and height of -1.
        this.rbfvd = new RectangleRD(0, 0, -1, -1);
        this.rbfvv = true;
        this.rbfwg = new System.Diagnostics.Stopwatch();
        this.rbfwk = IntPtr.Zero;
        this.rbfwy = this.rbfwx;
        this.rbfwz = true;
        this.rbfxb = new Size2F(96f, 96f);
        this.rbfxc = new PointFloat(1f, 1f);
        this.rbfxe = true;
        this.rbfxf = true;
        this.rbfxw = new Dictionary<tavxo, SharpDX.DirectWrite.TextFormat>();
        this.rbfxx = new Dictionary<tavuq, tavuo>(new tavup());
        this.rbfxy = new SpinLock(true);
        this.rbfxz = 30;
        this.rbfyc = daoen.rbfla;
        // The daoeo helper gets a back reference to this engine and an unsignalled event that its
        // thread sets.
        var lockDevice = new daoeo();
        lockDevice.rbewe = this;
        // The blacklist is created before the helper thread is started, so it already exists
        // whenever that thread runs.
        this.m_listBlacklistedAdapters = new List<jjbmb>();
        lockDevice.rbgft = new ManualResetEvent(false);
        // IsBackground means this thread does not keep the process alive on its own.
        Thread th = new Thread(lockDevice.rbgfu) { IsBackground = true };
        th.Start();

        // Waits at most 20000 ms (20 seconds) for rbgfu to set the event; if the wait times out,
        // construction fails with "9808" and the event is not disposed.
        if (!lockDevice.rbgft.WaitOne(20000))
        {
            throw new Exception("9808");
        }
        lockDevice.rbgft.Dispose();

        this.rbfus = null;

        // rbfud goes up once per constructed instance; Dispose lowers it once, guarded by rbfgd.
        this.rbfud++;
        this.m_uiAntiAliasFactor = 32;

        // Post-increment: rbfue takes the current value of rbfuc before rbfuc goes up. For
        // example, if rbfuc is 3, rbfue becomes 3 and rbfuc becomes 4.
        this.rbfue = this.rbfuc++;

    }
    #endregion

    /// <summary>
    /// Shuts down the worker dispatcher, runs rbgbj, disposes all live tracked objects, then drops
    /// references. The rbfud counter is decremented only on the first call because rbfgd is set
    /// last.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // rbfge is set before any teardown step runs.
        this.rbfge = true;
        if (disposing)
        {
            if (this.rbfuz != null)
            {
                // The shutdown request is asynchronous at Render priority. The loop below polls
                // every 10 ms until HasShutdownFinished is true or rbfxq milliseconds have passed.
                this.rbfuz.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Render);
                int start = System.Environment.TickCount;
                while (!this.rbfuz.HasShutdownFinished)
                {
                    System.Threading.Thread.Sleep(10);
                    // Timeout check on TickCount. For example, with start 1000 and rbfxq 500, the
                    // loop logs a WorkerThreadShutdownFailure warning and stops waiting once
                    // TickCount passes 1500.
                    if (start + this.rbfxq < System.Environment.TickCount)
                    {
                        this.rbidh(MessageSeverity.Warning, EngineMessageType.WorkerThreadShutdownFailure, "9772", "9755", this, this, DateTime.Now);
                        break;
                    }
                }
                this.rbfuz = null;
            }
            this.rbgbj();
            if (this.rbfny != null)
            {
                // Each entry takes two passes of the loop. On the first pass a live target gets
                // rbiad, then Dispose, and its Target is cleared. On the next pass the reference
                // is no longer alive, so RemoveLast drops it.
                lock (this.rbfny)
                {
                    while (this.rbfny.Last != null)
                    {
                        WeakReference reference = this.rbfny.Last.Value;
                        if (reference.IsAlive && reference.Target != null)
                        {
                            (reference.Target as tawbn).rbiad();
                            (reference.Target as tavuf).Dispose();
                            reference.Target = null;
                        }
                        else rbfny.RemoveLast();
                    }
                    // Clear runs after the loop, so the list is left empty.
                    rbfny.Clear();
                }
            }
        }
        // unwrap resources
        this.rbfus = null;
        this.rbfpt = null;
        this.rbfuz = null;
        this.rbfpn = IntPtr.Zero;

        this.rbfqi = null;
        this.rbftc = null;
        this.rbfns = null;
        this.rbfqk = null;
        this.rbfns = null;
        this.rbfqk = null;

        this.rbfoa = null;
        this.rbfpb = default(SharpDX.DXGI.Format);
        this.m_uiFrameCount = 0;
        this.m_lFrameCountFailed = 0;

        this.rbfny = null;

        // The count is decremented only while rbfgd is still false. rbfgd is set after
        // base.Dispose, so a second Dispose call does not decrement rbfud again.
        if (!this.rbfgd)
            this.rbfud--;
        this.rbfur = null;
        this.rbfqb = null;

        this.rbfwk = IntPtr.Zero;

        base.Dispose(disposing);
        this.rbfgd = true;
    }

    /// <summary>
    /// Runs rbgao with the current back buffer size and then rbfyp. If a geometry shader is cached
    /// as bound, it unbinds it and clears rbfvh so the cache matches the context.
    /// </summary>
    public override void rbrcc()
    {
        rbgao(m_iBackBufferW, m_iBackBufferH);
        rbfyp();
        if (this.rbfvh != null)
        {
            this.rbfnz.GeometryShader.Set(null);
            this.rbfvh = null;
        }
    }

    private bool rbfyh(SharpDX.Direct3D11.Texture2D texture, int width, int height)
    {
        // True only for an existing, undisposed texture whose size matches exactly. rbqxp uses
        // this to skip recreating rbfpd when the size is unchanged.
        return texture != null && (!texture.IsDisposed) && texture.Description.Width == width && texture.Description.Height == height;
    }


    /// <summary>
    /// With Conditional("DEBUG"), calls to either overload are dropped entirely from non-DEBUG
    /// builds; both bodies are empty.
    /// </summary>
    [Conditional("DEBUG")]
    private void rbfyi(SharpDX.Direct3D11.Texture2D texture, string name)
    {
    }

    [Conditional("DEBUG")]
    private void rbfyi(tavur texture, string name)
    {
    }

    /// <summary>
    /// Stores the new size, then takes exactly one of three paths: the aux surface, the save
    /// surface, or the plain target in rbfpd. Afterwards rbepg is cleared; it starts as true in the
    /// constructor.
    /// </summary>
    public override void rbqxp(int w, int h)
    {
        this.m_iBackBufferW = w;
        this.m_iBackBufferH = h;

        // luo/uudelleenluo tekstuuri
        if (this.m_bUseAuxSurface)
        {
            // The old aux texture is released through rbhzt before rbgan builds a replacement at
            // the new size.
            RenderingEngineBase.rbhzt<SharpDX.Direct3D11.Texture2D>(ref this.rbfpf);
            this.rbfpf = this.rbgan(w, h);
            this.rbhoj.rbhzq(this.rbfoe, 1);
            rbgaf(this.rbfpf, false);
        }
        else if (this.m_bUseSaveSurface)
        {
            // When rbfog points at the same slot as rbfoe, it is reset to -1 first, so the rbhzt
            // call below receives -1 instead of the rbfoe slot.
            if (this.rbfog == this.rbfoe)
            {
                this.rbfog = -1;
            }
            this.rbhoj.rbhzt(ref this.rbfog);
            this.rbfpe = this.rbgan(w, h);
            tavur surface = new tavur(this, this.rbfpe, true);
            // rbfof records the slot of the save surface. The plain path later uses it to fetch
            // that surface and reset it to -1.
            this.rbfof = this.rbfoe;
            this.rbhoj.rbhzq(this.rbfoe, 1);
            rbgaf(surface);
        }
        else
        {
            // vapauta mahdollinen saveSurface
            if (0 <= this.rbfof)
            {
                tavur saveSurface = (tavur)this.rbhoj.rbhzr(this.rbfof);
                rbgaf(saveSurface);
                this.rbfof = -1;
            }
            // The target is rebuilt only when rbfpd is missing, disposed or a different size. A
            // pending front-buffer-available change is then acknowledged by clearing its flag.
            if (!rbfyh(this.rbfpd, w, h))
            {
                RenderingEngineBase.rbhzt<SharpDX.Direct3D11.Texture2D>(ref this.rbfpd);
                tavur target = rbgam(w, h);
                rbgaf(target);
                if (this.m_bFrontBufferAvailableChanged && this.m_bFrontBufferAvailable)
                {
                    this.m_bFrontBufferAvailableChanged = false;
                }
            }
        }
        this.rbepg = false;
    }

    public override float rbqzm(tawbn item, ref Vector3 point, ref float minDistance)
    {
        // Non-tavuf items return NaN and leave minDistance unchanged.
        tavuf geometry = item as tavuf;
        if (geometry != null)
        {
            float distance = float.NaN;
            tavsf[] vertices = geometry.rbfju;
            int count = vertices.Length;
            minDistance = float.MaxValue;
            for (int i = 0; i < count; i++)
            {
                SharpDX.Vector3 position;
                position.X = vertices[i].rbejm.X;
                position.Y = vertices[i].rbejm.Y;
                position.Z = vertices[i].rbejm.Z;

                // Squared distances avoid a square root, so minDistance is in squared units. For
                // example, vertices at distance 1 and 2 from point give 1 and 4, and minDistance
                // ends at 1.
                distance = SharpDX.Vector3.DistanceSquared(point, position);
                if (distance < minDistance)
                    minDistance = distance;
            }
            return distance;
        }
        return float.NaN;
    }

    /// <summary>
    /// A non-negative index reads that slot directly. Otherwise rbrbv supplies a temporary slot,
    /// which goes back through rbhzt after rbgbs has produced the bitmap.
    /// </summary>
    public override tavws rbrbo(int index = -1)
    {
        tavws bitmap = null;

        tavur texture = null;

        int tempIndex = -1;
        if (0 <= index)
        {
            texture = (tavur)rbhoj.rbhzr(index);
        }
        else
        {
            tempIndex = this.rbrbv();
            texture = (tavur)rbhoj.rbhzr(tempIndex);
        }

        // Returns null when the slot holds no texture or when its rbfhb flag is set.
        if (texture != null && !texture.rbfhb)
        {
            bitmap = rbgbs(texture, null);
            if (0 <= tempIndex)
            {
                rbhoj.rbhzt(tempIndex);
            }
        }
        return bitmap;
    }

    public override tavws rbrbm(BitmapAntialiasOptions options)
    {
        return rbgbs(this.rbfpd, options);
    }

    /// <summary>
    /// Copies the pixels of rbfpd into a tightly packed BGRA array. When either the texture or the
    /// context is missing, it returns null with w and h at -1 and format None.
    /// </summary>
    public override byte[] rbrbn(out int w, out int h, out PixelFormat format)
    {
        format = PixelFormat.None;
        w = h = -1;

        if (this.rbfpd == null || rbfnz == null)
        {
            return null;
        }

        format = PixelFormat.BGRA;

        var description = this.rbfpd.Description;

        // rbfzk yields a separate texture that is mapped for reading here and disposed after the
        // copy.
        var resolveTexture = rbfzk(this.rbfpd);

        DataStream stream;
        DataBox box = rbfnz.MapSubresource(resolveTexture, 0, 0, MapMode.Read, MapFlags.None, out stream);
        int width = description.Width;
        var height = description.Height;

        System.IntPtr from = stream.DataPointer;
        // Four bytes per BGRA pixel, so the shift by 2 multiplies by 4. For example, width 100
        // gives rowSize 400.
        int rowSize = width << 2;

        byte[] cache = new byte[rowSize * height];
        // The mapped row pitch can be wider than the pixel data. In that case rows are copied one
        // by one and the source skips the padding. For example, with rowSize 400 and RowPitch 512,
        // each row copies 400 bytes and advances the source by 512.
        if (rowSize != box.RowPitch)
        {
            int toi = 0;
            for (int y = 0; y < height; ++y)
            {
                System.Runtime.InteropServices.Marshal.Copy(from, cache, toi, rowSize);
                from += box.RowPitch;
                toi += rowSize;
            }
        }
        else
        {
            System.Runtime.InteropServices.Marshal.Copy(from, cache, 0, cache.Length);
        }

        // The unmap comes after all copies, because the pointer in stream is only read while the
        // subresource is mapped.
        this.rbfnz.UnmapSubresource(resolveTexture, 0);
        stream.Dispose();
        resolveTexture.Dispose();

        w = width;
        h = height;

        return cache;
    }

    /// <summary>
    /// Sets every rbfjr vertex to color and returns the first vertex's old color. It returns 0 when
    /// the item is not a tavuf or has no rbfjr vertices; rbrfh runs even in that empty case.
    /// </summary>
    public override int rbrbu(tawbn item, int color)
    {
        tavuf geometry = item as tavuf;
        if (geometry == null)
            return 0;

        int previous = 0;
        if (geometry.rbfjr != null && geometry.rbfjr.Length != 0)
        {
            previous = geometry.rbfjr[0].Color;
            for (int i = 0; i < geometry.rbfjr.Length; i++)
            {
                geometry.rbfjr[i].Color = color;
            }
        }
        geometry.rbrfh();
        return previous;
    }


    /// <summary>
    /// A tavuf is recoloured directly, and the private overload's previous color is returned. A
    /// tawbs is walked along its rbibk chain, and every node is recoloured. Chains and any other
    /// type return -1.
    /// </summary>
    public override int rbesi(object item, ColorRD color)
    {
        if (item is tavuf)
        {
            tavuf geometry = item as tavuf;
            return this.rbesi(ref color, ref geometry);
        }
        if (item is tawbs)
        {
            for (tawbs node = item as tawbs; node != null; node = node.rbibk)
            {
                tavuf geometry = node.rbgjc as tavuf;
                if (geometry == null)
                {
                    // Nodes whose rbgjc is not yet a tavuf are passed to rbqzp, then rbgjc is read
                    // again.
                    rbqzp(node);
                    geometry = node.rbgjc as tavuf;
                }
                this.rbesi(ref color, ref geometry);
            }
        }
        return -1;
    }

    /// <summary>
    /// Converts color once through rbhbh, then recolours the first non-empty array in this order:
    /// rbfju, rbfjt, and finally rbfjx. For rbfjx, a single rbfkc value holds the color instead of
    /// a value per vertex. Afterwards rbrfh and rbery run, and the old color is returned (0 if no
    /// array matched).
    /// </summary>
    private int rbesi(ref ColorRD color, ref tavuf geometry)
    {
        int previous = 0;
        int value = color.rbhbh();
        if (geometry.rbfju != null && geometry.rbfju.Length != 0)
        {
            previous = geometry.rbfju[0].Color;
            for (int i = 0; i < geometry.rbfju.Length; i++)
            {
                geometry.rbfju[i].Color = value;
            }
        }
        else if (geometry.rbfjt != null && geometry.rbfjt.Length != 0)
        {
            previous = geometry.rbfjt[0].Color;
            for (int i = 0; i < geometry.rbfjt.Length; i++)
            {
                geometry.rbfjt[i].Color = value;
            }
        }
        else if (geometry.rbfjx != null && geometry.rbfjx.Length != 0)
        {
            previous = geometry.rbfkc;
            geometry.rbfkc = value;
        }
        geometry.rbrfh();
        rbery(ref geometry, false);
        return previous;
    }

    public override void rbhak(ColorRD color, float depth = 1, int stencil = 0)
    {
        // Byte channels are scaled to 0..1. For example, A 255 becomes 1.0 and R 128 becomes about
        // 0.502.
        var clearColor = new SharpDX.Mathematics.Interop.RawColor4();
        clearColor.A = color.A / 255f;
        clearColor.B = color.B / 255f;
        clearColor.G = color.G / 255f;
        clearColor.R = color.R / 255f;
        this.rbfnz.ClearRenderTargetView(this.rbfoa, clearColor);
        // Depth and stencil are cleared only when the depth-stencil view rbfth exists.
        if (this.rbfth != null)
        {
            this.rbfnz.ClearDepthStencilView(this.rbfth, DepthStencilClearFlags.Depth | SharpDX.Direct3D11.DepthStencilClearFlags.Stencil, depth, (byte)stencil);
        }
    }

    /// <summary>
    /// Draws the geometry into depth and stencil only. It binds rbfth with no render target views
    /// and unbinds the pixel shader, so no color is written. Depth state, render targets and cull
    /// mode are restored at the end.
    /// </summary>
    public override void rbhnq(tawbn item)
    {
        if (item == null)
            return;
        tavuf geometry = item as tavuf;
        // Skips empty geometry: no vertices (rbfkk 0), zero stride (rbfkm 0), or kind rbfki.
        if (geometry == null || geometry.rbfkk == 0 || geometry.rbfkm == 0 || geometry.rbfjn == tavuf.ppejf.rbfki)
            return;
        // The depth-stencil texture rbftg is rebuilt by rbgbg whenever it is missing or its size
        // no longer matches rbfpd.
        if (this.rbftg == null || this.rbfpd.Description.Width != this.rbftg.Description.Width || this.rbfpd.Description.Height != this.rbftg.Description.Height)
        {
            this.rbgbg();
        }
        SharpDX.Direct3D11.DepthStencilStateDescription depthDescription;
        depthDescription = new DepthStencilStateDescription();
        if (this.rbfoi != null)
        {
            depthDescription = this.rbfoi.Description;
        }
        // Starts from a copy of the current depth state description with depth writes forced on.
        // After the draw, the state is rebuilt through rbgbi with daoej.rbgfh instead of
        // daoej.rbgfg.
        depthDescription.DepthWriteMask = DepthWriteMask.All;
        RenderingEngineBase.rbhzt<SharpDX.Direct3D11.DepthStencilState>(ref this.rbfoi);
        this.rbfoi = this.rbgbi(daoej.rbgfg, depthDescription);
        if (geometry.rbfjo == null || geometry.rbfjo.IsDisposed)
        {
            rbgap(ref geometry);
        }
        PointFloat offset;
        if (geometry.rbfkj == PrimitiveTopology.LineList || geometry.rbfkj == PrimitiveTopology.LineStrip)
        {
            offset = this.rbfnv;
        }
        else
        {
            offset = default(PointFloat);
        }
        this.rbfyq(1F, offset, false, 0, 1F, true, 0);
        if (this.rbfvf != this.rbfcq)
        {
            this.rbfnz.VertexShader.Set(this.rbfcq);
            this.rbfvf = this.rbfcq;
        }
        // Culling is switched off for this draw only when it is on. The original mode kept in
        // cullMode is put back in a new RasterizerState at the end.
        SharpDX.Direct3D11.CullMode cullMode = this.rbfop.CullMode;
        if (cullMode != SharpDX.Direct3D11.CullMode.None)
        {
            this.rbfop.CullMode = SharpDX.Direct3D11.CullMode.None;
            RenderingEngineBase.rbhzt<SharpDX.Direct3D11.RasterizerState>(ref this.rbfoo);
            this.rbfoo = new SharpDX.Direct3D11.RasterizerState(this.rbfoz, this.rbfop);
        }
        this.rbery(ref geometry, true);
        this.rbfyj(geometry, true);
        // Topology and input layout are set only when they differ from the cached values, and the
        // caches are updated to match.
        if (this.rbfvb != geometry.rbfkj)
        {
            this.rbfnz.InputAssembler.PrimitiveTopology = geometry.rbfkj;
            this.rbfvb = geometry.rbfkj;
        }
        if (this.rbfvc != geometry.rbfjo)
        {
            this.rbfnz.InputAssembler.InputLayout = geometry.rbfjo;
            this.rbfvc = geometry.rbfjo;
        }
        this.rbfnz.Rasterizer.State = this.rbfoo;
        this.rbfnz.OutputMerger.SetDepthStencilState(this.rbfoi, 1);
        this.rbfnz.OutputMerger.SetRenderTargets(this.rbfth, new SharpDX.Direct3D11.RenderTargetView[0]);
        if (this.rbfvg != null)
        {
            this.rbfnz.PixelShader.Set(null);
            this.rbfvg = null;
        }
        if (this.rbfvh != null)
        {
            this.rbfnz.GeometryShader.Set(null);
            this.rbfvh = null;
        }
        // With an index buffer, DrawIndexed uses rbeki 32-bit indices; otherwise Draw uses rbfkk
        // vertices.
        if (geometry.rbfke != null)
        {
            this.rbfnz.InputAssembler.SetIndexBuffer(geometry.rbfke, SharpDX.DXGI.Format.R32_UInt, 0);
            this.rbfnz.DrawIndexed(geometry.rbeki, 0, 0);
        }
        else
        {
            this.rbfnz.Draw(geometry.rbfkk, 0);
        }
        depthDescription = this.rbfoi.Description;
        RenderingEngineBase.rbhzt<SharpDX.Direct3D11.DepthStencilState>(ref this.rbfoi);
        this.rbfoi = this.rbgbi(daoej.rbgfh, depthDescription);
        this.rbfnz.OutputMerger.SetDepthStencilState(this.rbfoi, 1);
        // Rebinds the color target rbfoa together with rbfth after the depth-only pass.
        this.rbfnz.OutputMerger.SetRenderTargets(this.rbfth, this.rbfoa);
        if (cullMode != SharpDX.Direct3D11.CullMode.None)
        {
            this.rbfop.CullMode = cullMode;
            RenderingEngineBase.rbhzt<SharpDX.Direct3D11.RasterizerState>(ref this.rbfoo);
            this.rbfoo = new SharpDX.Direct3D11.RasterizerState(this.rbfoz, this.rbfop);
            this.rbfnz.Rasterizer.State = this.rbfoo;
        }
    }

    /// <summary>
    /// Binds the geometry's vertex buffers from slot 0 upward, then calls rbfis on rbfho. The
    /// locked path holds the context lock and always runs rbgar. The unlocked path runs rbgar only
    /// when rbiag is set, and binds at most two buffers.
    /// </summary>
    private void rbfyj(tavuf geometry, bool locked = true)
    {
        if (locked)
        {
            lock (this.rbfnz)
            {
                if (geometry.rbfkf != null)
                {
                    // Slot count: 2, plus 2 when rbekx is set, plus 1 for a tavug. For example, a
                    // tavug with rbekx binds 5 buffers: rbfho, rbfkf, rbflc, rbfkg, and then rbfkh
                    // or rbfki.
                    int bufferCount = 2;
                    bool hasExtra = geometry.rbekx != null;
                    if (hasExtra)
                    {
                        bufferCount += 2;
                    }
                    tavug extended = geometry as tavug;
                    if (extended != null)
                    {
                        bufferCount += 1;
                    }

                    rbgar(geometry);

                    SharpDX.Direct3D11.Buffer[] buffers = new SharpDX.Direct3D11.Buffer[bufferCount];
                    int[] strides = new int[bufferCount];
                    // Offsets stay at the int array default of 0 for every slot.
                    int[] offsets = new int[bufferCount];

                    int index = 0;
                    buffers[index] = (SharpDX.Direct3D11.Buffer)geometry.rbfho;
                    strides[index] = geometry.rbfkm;
                    index++;
                    buffers[index] = geometry.rbfkf;
                    // rbfkf's stride is 12 when rbekx is present and 8 otherwise.
                    if (hasExtra)
                    {
                        strides[index] = 12;
                    }
                    else
                    {
                        strides[index] = 8;
                    }
                    index++;
                    if (extended != null)
                    {
                        buffers[index] = extended.rbflc;
                        strides[index] = 4;
                        index++;
                    }
                    if (hasExtra)
                    {
                        buffers[index] = geometry.rbfkg;
                        strides[index] = 4;
                        index++;
                        // The last slot uses rbfkh with stride 8 when it exists; otherwise rbfki
                        // with stride 12.
                        if (geometry.rbfkh != null)
                        {
                            buffers[index] = geometry.rbfkh;
                            strides[index] = 8;
                        }
                        else
                        {
                            buffers[index] = geometry.rbfki;
                            strides[index] = 12;
                        }
                        index++;
                    }

                    this.rbfnz.InputAssembler.SetVertexBuffers(0, buffers, strides, offsets);
                }
                else
                {
                    this.rbfnz.InputAssembler.SetVertexBuffers(0, new SharpDX.Direct3D11.VertexBufferBinding((SharpDX.Direct3D11.Buffer)geometry.rbfho, geometry.rbfkm, 0));
                }
            }
        }
        else
        {
            if (geometry.rbfkf != null)
            {
                if (geometry.rbiag)
                {
                    rbgar(geometry);
                }
                int[] strides = new int[2];
                int[] offsets = new int[2];

                strides[0] = geometry.rbfkm;
                // In this path the second stride comes from rbfkn instead of the fixed 8 or 12
                // used above.
                strides[1] = geometry.rbfkn;
                offsets[0] = 0;
                offsets[1] = 0;
                SharpDX.Direct3D11.Buffer[] buffers = new SharpDX.Direct3D11.Buffer[2];
                buffers[0] = (SharpDX.Direct3D11.Buffer)geometry.rbfho;
                buffers[1] = geometry.rbfkf;

                this.rbfnz.InputAssembler.SetVertexBuffers(0, buffers, strides, offsets);
            }
            else
            {
                this.rbfnz.InputAssembler.SetVertexBuffers(0, new SharpDX.Direct3D11.VertexBufferBinding((SharpDX.Direct3D11.Buffer)geometry.rbfho, geometry.rbfkm, 0));
            }
        }
        if (geometry != null && geometry.rbfho != null)
        {
            geometry.rbfho.rbfis();
        }
    }

    /// <summary>
    /// Rebuilds rbftg if its size is out of step with rbfpd, then clears only the stencil to the
    /// given value; depth is left as it is.
    /// </summary>
    public override void rbhmh(ColorRD color, int stencil = 0)
    {
        if (this.rbftg == null || this.rbfpd.Description.Width != this.rbftg.Description.Width || this.rbfpd.Description.Height != this.rbftg.Description.Height)
        {
            this.rbgbg();
        }

        this.rbfnz.ClearDepthStencilView(this.rbfth, SharpDX.Direct3D11.DepthStencilClearFlags.Stencil, 0, (byte)stencil);
    }

    /// <summary>
    /// Merges geometries into one tavuf. With consume set, the inputs are taken over, disposed and
    /// removed from the list; otherwise the first one is cloned through rbfnn. Any geometry with a
    /// nonzero rbgfc ends the merge with null.
    /// </summary>
    public override tawbn rbers(List<tawbn> items, bool bridge = false, bool consume = true)
    {
        if (items == null || items.Count == 0)
        {
            return null;
        }
        tavuf merged = null;

        // A single item is returned as is when consume is set, after the list is cleared, or as an
        // rbfnn clone otherwise. A non-tavuf single item throws "9528".
        if (items.Count == 1)
        {
            if (items[0] == null)
                return null;

            merged = items[0] as tavuf;
            if (merged == null)
                throw new ArgumentException("9528");

            if (consume)
            {
                items.Clear();
            }
            else
            {
                merged = merged.rbfnn();
            }
            return merged;
        }

        List<tavuf> others = new List<tavuf>(items.Count - 1);
        tavuf current = null;
        int vertexTotal = 0;
        int indexTotal = 0;
        int pointTotal = 0;
        for (int i = 0, cc = items.Count; i < cc; i++)
        {
            current = items[i] as tavuf;
            if (current != null)
            {
                if (current.rbgfc != 0) return null;
                // Geometries with zero rbfkx are skipped, and disposed when consume is set. The
                // first geometry with content becomes merged.
                if (current.rbfkx == 0)
                {
                    if (consume)
                    {
                        current.Dispose();
                    }
                    continue;
                }

                if (merged == null)
                {
                    if (consume)
                    {
                        merged = current;
                    }
                    else
                    {
                        merged = current.rbfnn();
                    }
                }
                else
                {
                    others.Add(current);
                }
                vertexTotal += current.rbfkx;
                // Bridging (bridge set and rbfuw false) reserves 6 extra vertices and 6 extra
                // indices for every item after position 0. For example, three items of 4 vertices
                // give 12 + 6 + 6 = 24.
                if (!this.rbfuw & bridge)
                {
                    if (i != 0)
                    {
                        vertexTotal += 6;
                    }
                }
                if (current.rbfka != null)
                {
                    indexTotal += current.rbfka.Length;
                    if (!this.rbfuw & bridge)
                    {
                        if (i != 0)
                        {
                            indexTotal += 6;
                        }
                    }
                    current.rbiah = true;
                }
                pointTotal += current.rbfkl;
            }
        }
        if (consume)
        {
            items.Clear();
        }
        items = null;
        if (merged == null)
        {
            return null;
        }

        // Point path: used when some point count exists and merged already holds rbfjy points.
        // Each other geometry's points are appended at a running offset, along with rbflh for
        // tavug instances.
        if (0 < pointTotal && merged.rbfjy != null && 0 < merged.rbfjy.Length)
        {
            tavug mergedExtended = merged as tavug;

            if (merged.rbfjy != null)
                Array.Resize(ref merged.rbfjy, (int)pointTotal);
            if (mergedExtended != null)
            {
                mergedExtended.rbflg((int)pointTotal);
            }
            int pointOffset = merged.rbfkl;
            for (int loopc = others.Count, t = 0; t < loopc; ++t)
            {
                tavuf other = others[t];
                int count = other.rbfkl;
                if (0 < count)
                {
                    Array.Copy(other.rbfjy, 0, merged.rbfjy, pointOffset, (int)count);
                    tavug otherExtended = other as tavug;
                    if (otherExtended != null)
                    {
                        Array.Copy(otherExtended.rbflh, 0, mergedExtended.rbflh, pointOffset, (int)count);
                    }
                    pointOffset += (int)count;
                }
                if (consume)
                {
                    other.Dispose();
                }
            }
            merged.rbfkl = pointTotal;
            // rbiag marks the merged geometry so the unlocked rbfyj path calls rbgar before
            // binding.
            merged.rbiag = true;

            merged.rbrfh();
            others.Clear();
            return merged;

        }
        else
        {
            // Vertex path: the first non-null array of merged decides the layout, checked in order
            // rbfjp (stride 24), rbfjr (12), rbfju (28), rbfjv (28), rbfjt (16). Each branch grows
            // the arrays to the totals, appends the others' vertices, and lets rbert append
            // rebased indices.
            try
            {
                int count = 0;
                int offset = 0;
                int indexOffset = 0;

                if (merged.rbfka != null)
                {
                    indexOffset = merged.rbfka.Length;
                }

                if (merged.rbfjp != null)
                {
                    offset = merged.rbfjp.Length;
                    Array.Resize(ref merged.rbfjp, (int)vertexTotal);
                    if (merged.rbfka != null)
                        Array.Resize(ref merged.rbfka, (int)indexTotal);
                    foreach (tavuf other in others)
                    {
                        count = other.rbfjp.Length;
                        Array.Copy(other.rbfjp, 0, merged.rbfjp, offset, (int)count);
                        rbert(merged, ref indexOffset, offset, other);
                        offset += count;
                    }

                    merged.rbfkk = merged.rbfjp.Length;
                    merged.rbfkm = 24;
                    merged.rbfjn = tavuf.ppejf.rbfjp;
                }
                else if (merged.rbfjr != null)
                {
                    offset = merged.rbfjr.Length;
                    Array.Resize(ref merged.rbfjr, (int)vertexTotal);
                    if (merged.rbfka != null)
                        Array.Resize(ref merged.rbfka, (int)indexTotal);
                    foreach (tavuf other in others)
                    {
                        if (!this.rbfuw)
                        {
                            if (bridge)
                            {
                                //Creating triangles to cover the fading region of colors


                                tavsh last;
                                tavsh beforeLast;
                                tavsh right;
                                {
                                    last = merged.rbfjr[offset - 1];
                                    beforeLast = merged.rbfjr[offset - 2];
                                }

                                //middle
                                tavsh middle;
                                middle = new tavsh();
                                middle.rbejo = (last.rbejo + beforeLast.rbejo) * 0.5f;
                                middle.rbejp = (last.rbejp + beforeLast.rbejp) * 0.5f;
                                middle.Color = last.Color;

                                //right
                                right = other.rbfjr[0]; // current left-up
                                tavsh rightBottom;
                                rightBottom = other.rbfjr[2]; // current right-bottom

                                merged.rbfjr[offset] = beforeLast;
                                merged.rbfjr[offset + 1] = right;
                                merged.rbfjr[offset + 2] = middle;

                                merged.rbfjr[offset + 3] = middle;
                                merged.rbfjr[offset + 4] = rightBottom;
                                merged.rbfjr[offset + 5] = last;

                                if (merged.rbfka != null)
                                {
                                    merged.rbfka[indexOffset] = (uint)offset;
                                    merged.rbfka[indexOffset + 1] = (uint)offset + 1;
                                    merged.rbfka[indexOffset + 2] = (uint)offset + 2;

                                    merged.rbfka[indexOffset + 3] = (uint)offset + 3;
                                    merged.rbfka[indexOffset + 4] = (uint)offset + 4;
                                    merged.rbfka[indexOffset + 5] = (uint)offset + 5;
                                    indexOffset += 6;
                                }

                                // The bridge indices point straight at the new vertices. For
                                // example, with offset 4, vertices and indices 4..9 are written,
                                // and the other geometry's copy starts at vertex 10.
                                offset += 6;
                            }
                        }

                        count = other.rbfjr.Length;
                        Array.Copy(other.rbfjr, 0, merged.rbfjr, offset, (int)count);
                        rbert(merged, ref indexOffset, offset, other);
                        offset += count;

                    }
                    merged.rbfkk = merged.rbfjr.Length;
                    merged.rbfkm = 12;
                    merged.rbfjn = tavuf.ppejf.rbfjr;
                }
                else if (merged.rbfju != null)
                {
                    offset = merged.rbfju.Length;
                    Array.Resize(ref merged.rbfju, (int)vertexTotal);
                    if (merged.rbfka != null)
                        Array.Resize(ref merged.rbfka, (int)indexTotal);
                    foreach (tavuf other in others)
                    {
                        count = other.rbfju.Length;
                        Array.Copy(other.rbfju, 0, merged.rbfju, offset, (int)count);
                        rbert(merged, ref indexOffset, offset, other);
                        offset += count;

                    }
                    merged.rbfkk = merged.rbfju.Length;
                    merged.rbfkm = 28;
                    merged.rbfjn = tavuf.ppejf.rbfju;
                }
                else if (merged.rbfjv != null)
                {
                    offset = merged.rbfjv.Length;
                    Array.Resize(ref merged.rbfjv, (int)vertexTotal);
                    if (merged.rbfka != null)
                        Array.Resize(ref merged.rbfka, (int)indexTotal);
                    foreach (tavuf other in others)
                    {
                        count = other.rbfjv.Length;
                        Array.Copy(other.rbfjv, 0, merged.rbfjv, offset, (int)count);
                        rbert(merged, ref indexOffset, offset, other);
                        offset += count;

                    }
                    merged.rbfkk = merged.rbfjv.Length;
                    merged.rbfkm = 28;
                    merged.rbfjn = tavuf.ppejf.rbfjv;
                }
                else if (merged.rbfjt != null)
                {
                    offset = merged.rbfjt.Length;
                    Array.Resize(ref merged.rbfjt, (int)vertexTotal);
                    if (merged.rbfka != null)
                        Array.Resize(ref merged.rbfka, (int)indexTotal);
                    foreach (tavuf other in others)
                    {
                        count = other.rbfjt.Length;
                        Array.Copy(other.rbfjt, 0, merged.rbfjt, offset, (int)count);
                        rbert(merged, ref indexOffset, offset, other);
                        offset += count;

                    }
                    merged.rbfkk = merged.rbfjt.Length;
                    merged.rbfkm = 16;
                    merged.rbfjn = tavuf.ppejf.rbfjt;
                }

                // rbeki is set to the final index count and is used by DrawIndexed in rbhnq.
                if (merged.rbfka != null)
                {
                    merged.rbeki = merged.rbfka.Length;
                }
            }
            catch (Exception)
            {
            }
            if (consume)
            {
                foreach (tavuf other in others)
                {
                    if (other != null)
                        other.Dispose();
                }
                others.Clear();
            }
            others = null;
            merged.rbrfh();
            merged.rbiah = true;
            return merged;
        }
    }

    /// <summary>
    /// Appends source's indices at indexOffset, shifted by vertexOffset, and advances indexOffset.
    /// For example, indices 0,1,2 with vertexOffset 10 and indexOffset 6 fill target slots 6..8
    /// with 10,11,12, leaving indexOffset at 9. Nothing happens unless both index arrays exist.
    /// </summary>
    private static void rbert(tavuf target, ref int indexOffset, int vertexOffset, tavuf source)
    {
        if (target.rbfka != null && source.rbfka != null)
        {
            int len = source.rbfka.Length;
            Array.Copy(source.rbfka, 0, target.rbfka, indexOffset, len);

            for (int i = indexOffset; i < indexOffset + len; ++i)
            {
                target.rbfka[i] += (uint)vertexOffset;
            }
            indexOffset += len;
            target.rbiah = true;
        }
    }

    /// <summary>
    /// A single item goes to rbrao with w. Otherwise the first item is taken out, rbrao runs on a
    /// list holding it, and its result is appended. The remaining items are then added, items is
    /// cleared, and combined is passed to the list merge overload.
    /// </summary>
    public override tawbn rbers(List<tawbn> items, float w, bool consume = true)
    {
        if (items == null || items.Count == 0 || items[0] == null)
        {
            return null;
        }
        int len = items.Count;
        if (len == 1)
            return rbrao(items, w) as tavuf;

        tavuf first = items[0] as tavuf;
        items.RemoveAt(0);

        List<tawbn> combined = new List<tawbn>(len);
        combined.Add(first);
        first = rbrao(combined, w) as tavuf;
        combined.Add(first);
        combined.AddRange(items);
        items.Clear();

        return rbers(combined, consume);
    }
    /// <summary>
    /// Walks items from the start, setting rbrny to w while it is above w (lower) or below w (not
    /// lower), and stops at the first item that needs no change. For example, with lower, w 5 and
    /// values 7,6,3,8, the result is 5,5,3,8.
    /// </summary>
    private void rbfyk(System.Collections.IList items, float w, bool lower)
    {
        for (int j = 0; j < items.Count; ++j)
        {
            tavsd item = ((tavsd)items[j]);
            if (lower && item.rbrny > w)
            {
                item.rbrny = w;
                items[j] = item;
            }
            else if (!lower && item.rbrny < w)
            {
                item.rbrny = w;
                items[j] = item;
            }
            else break;
        }
    }

    public override void rbqzw(object item)
    {
    }

    /// <summary>
    /// Copies through rbfnn: element by element for a tavuf array, directly for one tavuf, and
    /// through rbifd for a tawbs. Any other input gives null.
    /// </summary>
    public override object rbhqa(object source)
    {
        if (source is tavuf[])
        {
            tavuf[] geometries = source as tavuf[];
            tavuf[] copies = new tavuf[geometries.Length];
            for (int i = 0; i < geometries.Length; ++i)
                copies[i] = geometries[i].rbfnn();
            return copies;
        }
        else if (source is tavuf)
        {
            return (source as tavuf).rbfnn();
        }
        else if (source is tawbs)
        {
            return rbifd(source);
        }
        return null;
    }

    /// <summary>
    /// The consume flag is not passed on; the call goes to the one-parameter rbqzo.
    /// </summary>
    public override tawbn rbqzo(tawbn item, bool consume)
    {
        return rbqzo(item);
    }


}
