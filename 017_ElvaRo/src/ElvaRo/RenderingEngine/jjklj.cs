/*
 * Builds vertex data for shapes, fills and strokes and draws it with Direct3D 11 through SharpDX.
 * mudxa turns a shape kind and its sizes into a jjklc vertex cache, and mudyr does the same for a
 * point list. mudxk walks linked lists of fill and stroke arguments, sets render states through
 * mtter, and sends each item through mttde. mttdg draws one jjklc: it sets topology, input layout,
 * vertex and geometry shaders and the constant buffers built by mtrov, mtrow and mtrou, then draws
 * and puts back the states it changed. Fields such as mtrlj, mtrll, mtrlk, mtrlf and mtrlg record
 * what is bound on the device context. Shaders and layouts are set only when these records differ,
 * so any code that binds a different shader must also update the matching field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;

using ElvaRo.RenderingDefinitions;


namespace ElvaRo.RenderingEngine
{
    internal partial class jjklj
    {
        public override void mttdg(jjksk data)
        {
            // Null input, or input that is not a jjklc, returns before any device state is
            // touched.
            if (data == null)
                return;

            jjklc lc = data as jjklc;
            if (lc == null)
                return;

            // mtrrl runs when mtrjk is missing or its width or height differs from mtrfh. Both
            // must have the same size before the draw goes ahead.
            if (mtrjk == null || mtrfh.Description.Width != mtrjk.Description.Width || mtrfh.Description.Height != mtrjk.Description.Height)
                mtrrl();

            // The depth-stencil description starts from the current mtrem if there is one,
            // otherwise from a default struct. Depth writes are then forced on. D3D11 state
            // objects cannot be changed after creation, so the old one is released and a new one
            // is built from the edited description.
            DepthStencilStateDescription stenDesc = new DepthStencilStateDescription();
            if (mtrem != null)
                stenDesc = mtrem.Description;

            if (stenDesc.DepthWriteMask != DepthWriteMask.All)
            {
                stenDesc.DepthWriteMask = DepthWriteMask.All;
            }
            RenderingEngineBase.mttqz(ref mtrem);
            mtrem = mtrrn(jjklj.lhkma.mtrvo, stenDesc);

            // The input layout is rebuilt by mtrqu when it is missing or disposed, so the
            // comparison below never binds a disposed layout.
            if (lc.mtqzs == null || lc.mtqzs.IsDisposed)
            {
                mtrqu(ref lc);
            }

            if (mtrge)
                mtrpe();

            // Topology and layout are set only on change. mtrlf and mtrlg mirror the
            // input-assembler bindings, which is why each is updated in the same step as the
            // device call.
            if (mtrlf != lc.mtran)
            {
                mtred.InputAssembler.PrimitiveTopology = lc.mtran;
                mtrlf = lc.mtran;
            }

            if (mtrlg != lc.mtqzs)
            {
                mtred.InputAssembler.InputLayout = lc.mtqzs;
                mtrlg = lc.mtqzs;
            }

            SharpDX.Direct3D11.PixelShader savedPS = null;
            PointFloat aaOffset;
            // Only line topologies get the anti-alias offset mtrdz. Triangles get (0,0). The
            // offset reaches the shaders through the per-draw buffer written by mtrov.
            if (lc.mtran == PrimitiveTopology.LineList || lc.mtran == PrimitiveTopology.LineStrip)
            {
                aaOffset = mtrdz;
            }
            else
            {
                aaOffset = new PointFloat(0, 0);
            }
            float strokeSize = 1;
            // A non-negative mtqah selects vertex shader mtqta, and the stroke size comes from the
            // jjklo entry that mttfk.mttqx returns for that index. A negative mtqah selects mtqsu
            // and keeps a stroke size of 1. Both branches throw if their shader was never loaded.
            if (0 <= lc.mtqah)
            {
                if (mtqta == null)
                {
                    throw new Exception("2D vertex shader not loaded");
                }
                if (mtrlj != mtqta)
                {
                    mtred.VertexShader.Set(mtqta);
                    mtrlj = mtqta;
                }

                // The entry stored under mtqah must be a jjklo, because the cast result is
                // dereferenced directly.
                strokeSize = (mttfk.mttqx(lc.mtqah) as jjklo).mtsar;
                savedPS = mtrlk;
            }
            else
            {
                if (mtqsu == null)
                {
                    throw new Exception("2D vertex shader not loaded");
                }
                if (mtrlj != mtqsu)
                {
                    mtred.VertexShader.Set(mtqsu);
                    mtrlj = mtqsu;
                }

                savedPS = mtrlk;
            }
            // Both branches keep the bound pixel shader in savedPS. It is unbound for this draw
            // and rebound after it, and mtrlk is kept in step both times.
            mtred.PixelShader.Set(null);
            mtrlk = null;

            mtqib(ref lc, true);

            // mtrao is the vertex count. Zero returns here, after the shader and depth changes
            // above.
            if (lc.mtrao == 0)
                return;

            // Once vertices exist, both the stride mtraq and the vertex format mtqzr must be
            // non-zero.
            if (lc.mtraq == 0 || lc.mtqzr == 0)
                throw new Exception("Invalid data 619");

            mtron(lc, true);

            // Culling is turned off so that triangles of either winding are drawn. The rasterizer
            // state is rebuilt from the shared description mtret. The same description is set back
            // and rebuilt after the draw, so mtret ends up as it was before.
            var savedCullMode = mtret.CullMode;
            if (savedCullMode != CullMode.None)
            {
                mtret.CullMode = CullMode.None;
                RenderingEngineBase.mttqz(ref mtres);
                mtres = new RasterizerState(mtrfd, mtret);
                mtred.Rasterizer.State = mtres;
            }

            // During the draw only mtrjl is bound on the output merger. Afterwards it is rebound
            // together with mtree.
            mtred.OutputMerger.SetRenderTargets(mtrjl);
            mtred.OutputMerger.SetDepthStencilState(mtrem, 1);

            bool gsEnabled = false;
            // The geometry-shader path needs line-list-with-adjacency topology, a width mtqaa
            // above 1 and a non-empty jjkje array. Only then does mtrot pick shaders and mtrov get
            // the real width. Every other draw unbinds any geometry shader and passes a width of
            // 1.
            if (lc.mtran == PrimitiveTopology.LineListWithAdjacency && 1.0f < lc.mtqaa && lc.mtqzv != null && 0 < lc.mtqzv.Length)
            {
                bool isDashEnabled = false;
                mtrot(lc, ref gsEnabled, ref isDashEnabled);
                mtrov(strokeSize, aaOffset, gsEnabled, lc.mtrao, lc.mtqaa, true, 0);
            }
            else
            {
                if (mtrll != null)
                {
                    mtred.GeometryShader.Set(null);
                    mtrll = null;
                }
                mtrov(strokeSize, aaOffset, false, lc.mtrao, 1, true, 0);
            }

            if (lc.mtrai != null)
            {
                mtred.InputAssembler.SetIndexBuffer(lc.mtrai, SharpDX.DXGI.Format.R32_UInt, 0);
                mtred.DrawIndexed(lc.mtqal, 0, 0);
            }
            else
                mtred.Draw(lc.mtrao, 0);

            // The depth-stencil state is rebuilt once more with the lhkma.mtrvq variant, keeping
            // the description used for the draw.
            var depthState = mtrem.Description;

            RenderingEngineBase.mttqz(ref mtrem);
            mtrem = mtrrn(lhkma.mtrvq, depthState);
            mtred.OutputMerger.SetDepthStencilState(mtrem, 1);

            mtred.OutputMerger.SetRenderTargets(mtrjl, mtree);

            if (savedCullMode != CullMode.None)
            {
                mtret.CullMode = savedCullMode;
                RenderingEngineBase.mttqz(ref mtres);
                mtres = new RasterizerState(mtrfd, mtret);
                mtred.Rasterizer.State = mtres;
            }

            mtred.PixelShader.Set(savedPS);
            mtrlk = savedPS;

            // The geometry shader is cleared only when mtrot enabled it on this call, so the next
            // draw does not run it by accident.
            if (gsEnabled && mtrll != null)
            {
                mtred.GeometryShader.Set(null);
                mtrll = null;
            }
        }

        /// <summary>
        /// Chooses geometry and vertex shaders from the dash mode mtras. mtskj uses mtrgw. Mode 0
        /// uses mtrgy or mtrgx depending on mtrlb, and first makes sure slot 12 holds the shape
        /// buffer for width mtqaa. Both branches switch to vertex shader mtqsq and set both out
        /// flags true. Any other mode changes nothing and leaves the flags as they were.
        /// </summary>
        private void mtrot(jjklc data, ref bool outGsEnabled, ref bool outDashedEnabled)
        {
            if (data.mtras == jjkna.mtskj)
            {
                outGsEnabled = true;
                outDashedEnabled = true;
                if (mtrll != mtrgw)
                {
                    mtred.GeometryShader.Set(mtrgw);
                    mtrll = mtrgw;
                }
                if (mtrlj != mtqsq)
                {
                    mtred.VertexShader.Set(mtqsq);
                    mtrlj = mtqsq;
                }
            }
            else if (data.mtras == 0)
            {
                outGsEnabled = true;
                outDashedEnabled = true;
                if (0.0f < data.mtqaa)
                {
                    // mtrle is the width the slot-12 buffer was last built for. When it matches,
                    // the existing mtrex is rebound instead of being rebuilt.
                    if (mtrle != data.mtqaa)
                        mtrow(data.mtqaa);
                    else
                        mtred.GeometryShader.SetConstantBuffer(12, mtrex);
                }

                if (mtrlb)
                {
                    if (mtrll != mtrgy)
                    {
                        mtred.GeometryShader.Set(mtrgy);
                        mtrll = mtrgy;
                    }
                }
                else
                {
                    if (mtrll != mtrgx)
                    {
                        mtred.GeometryShader.Set(mtrgx);
                        mtrll = mtrgx;
                    }
                }
                if (mtrlj != mtqsq)
                {
                    mtred.VertexShader.Set(mtqsq);
                    mtrlj = mtqsq;
                }
            }
        }

        /// <summary>
        /// Fills the jjkio constant buffer and binds it to slot 0 of the vertex and pixel shaders.
        /// It is also bound to the geometry stage when mtrgu or mtrgv exists. mtrox creates the
        /// buffer with Default usage and no CPU access, so its contents are replaced through
        /// UpdateSubresource rather than Map.
        /// </summary>
        private void mtrou()
        {
            if (mtreo == null || mtreo.IsDisposed)
            {
                mtrox();
            }

            jjkio cb = new jjkio();
            cb.mtpwn = mttty;
            cb.mtpwp = mttub;
            cb.mtpwo = mtrjw * mttty;
            // Holds the size of one back-buffer pixel in the 0..1 range. A 1920×1080 back buffer
            // gives (1/1920, 1/1080), about (0.000521, 0.000926).
            cb.mtpwr = new SharpDX.Vector2((float)(1.0f / m_iBackBufferW), (float)(1.0f / m_iBackBufferH));

            mtred.UpdateSubresource<jjkio>(ref cb, mtreo);
            mtred.VertexShader.SetConstantBuffer(0, mtreo);
            mtred.PixelShader.SetConstantBuffer(0, mtreo);
            if (mtrgu != null || mtrgv != null)
            {
                mtred.GeometryShader.SetConstantBuffer(0, mtreo);
            }
        }

        /// <summary>
        /// Write-only. The value is only stored in m_ZoomRectEnabled.
        /// </summary>
        public override bool ZoomRectEnabled { set { m_ZoomRectEnabled = value; } }

        /// <summary>
        /// Keeps the per-draw lhklx constant buffer in slot 1. mtrli is a CPU copy of what was last
        /// uploaded. Each field is compared exactly, and uploading and binding happen only when a
        /// value differs, so repeated draws with the same settings do no buffer work.
        /// </summary>
        private void mtrov(float borderWidth, PointFloat aaOffset, bool gsEnabled, int vertexCount, float thickness = 1.0f, bool fillScreen = true, int wantedColor = 0)
        {
            if (mtreu == null || mtreu.IsDisposed)
                mtroy();

            // Without a geometry shader the width is forced to 1. The buffer stores half the
            // width: a width of 3 is stored as 1.5, and the forced width of 1 is stored as 0.5.
            if (!gsEnabled)
                thickness = 1;
            if (mtrli.mtruy != borderWidth
                || (mtrli.mtqaa != (thickness / 2))
                || (mtrli.mtruz != aaOffset.X) || (mtrli.mtrva != aaOffset.Y)
                || (mtrli.mtrvj != (fillScreen ? 1 : 0)) || (mtrli.mtrao != vertexCount)
                || (mtrli.mtrvl != wantedColor))
            {
                mtrli.mtruy = borderWidth;
                mtrli.mtqaa = thickness / 2;
                mtrli.mtruz = aaOffset.X;
                mtrli.mtrva = aaOffset.Y;
                mtrli.mtrvj = fillScreen ? 1 : 0;
                mtrli.mtrao = vertexCount;
                mtrli.mtrvl = wantedColor;
                mtred.UpdateSubresource<lhklx>(ref mtrli, mtreu);

                mtred.PixelShader.SetConstantBuffer(1, mtreu);
                mtred.VertexShader.SetConstantBuffer(1, mtreu);
                // The geometry stage receives slot 1 only when the buffer changes during a draw
                // that uses a geometry shader.
                if (gsEnabled)
                {
                    mtred.GeometryShader.SetConstantBuffer(1, mtreu);
                }
            }
        }

        /// <summary>
        /// Builds a regular polygon of nSegments points around the origin, with radius dashWidth/2
        /// (or 1 when unitScale is set), and writes it to the dynamic buffer mtrex for
        /// geometry-shader slot 12. Returns false without doing anything when the width is
        /// unchanged and the buffer exists. mtrle records the requested width even when unitScale
        /// replaces the radius.
        /// </summary>
        private bool mtrow(float dashWidth, bool unitScale = false)
        {
            if (mtrle == dashWidth && mtrex != null)
                return false;
            mtrle = dashWidth;
            float f = dashWidth / 2;
            // The segment count grows with the square root of the width. Width 8 gives sqrt(16) =
            // 4, so 4 + 2·4 = 12 segments. Width 1 gives (int)sqrt(2) = 1, so 6 segments. The cap
            // of 32 applies once (int)sqrt(2·width) reaches 14, that is from width 98.
            int nSegments = 4 + 2 * (int)Math.Sqrt((2 * dashWidth));
            const int MAX_SEGMENT_COUNT = 32;
            if (nSegments > MAX_SEGMENT_COUNT)
                nSegments = MAX_SEGMENT_COUNT;
            if (unitScale)
                f = 1;
            Vector2 vecPoint = new Vector2(1.0F, 0.0F);
            Matrix scale = Matrix.Scaling(f, f, 0.0f);
            Matrix rot = Matrix.Identity;
            Vector2[] edgePoints = new Vector2[nSegments];
            // Point i is (1,0) rotated by i·2π/n and then scaled. The rotation for the next point
            // is computed at the end of each pass, so point 0 uses the identity. With 12 segments
            // and width 8, the points lie 30° apart on a circle of radius 4.
            for (int i = 0; i < nSegments; i++)
            {
                edgePoints[i] = vecPoint;
                edgePoints[i] = Vector2.TransformCoordinate(edgePoints[i], rot * scale);
                rot = Matrix.RotationZ((i + 1) * 2 * (float)Math.PI / nSegments);
            }
            jjkix dashCBuffer = new jjkix();
            dashCBuffer.mtpzi = edgePoints;
            dashCBuffer.mtpzg = nSegments;
            // Three fixed floats are stored after the point count and written right after it in
            // the mapped data.
            dashCBuffer.mtpzh = new SharpDX.Vector3(01f, 02, 03);
            // The byte size is 8 bytes per point plus the int count plus three floats. Twelve
            // segments give 96 + 4 + 12 = 112. mtrqi gets the size by reference, and the buffer is
            // recreated only when its size differs from the result.
            int size = sizeof(float) * 2 * nSegments + sizeof(int) + 3 * sizeof(float);
            mtrqi(ref size);
            if (mtrex == null || mtrex.Description.SizeInBytes != size)
            {
                RenderingEngineBase.mttqz(ref mtrex);
                mtrex = new SharpDX.Direct3D11.Buffer(mtrfd, size, ResourceUsage.Dynamic,
                BindFlags.ConstantBuffer, CpuAccessFlags.Write, ResourceOptionFlags.None, size);
            }

            {
                DataStream sr;

                // The context is locked while the buffer is mapped, written and unmapped.
                // WriteDiscard replaces all previous contents. The write order (count, three
                // floats, points) sets the layout the shader reads. Slot 12 is bound here only
                // when mtrgu exists; mtrot binds it otherwise.
                lock (mtred)
                {
                    mtred.MapSubresource(mtrex, 0, MapMode.WriteDiscard, MapFlags.None, out sr);
                    sr.Write<int>(dashCBuffer.mtpzg);
                    sr.Write<SharpDX.Vector3>(dashCBuffer.mtpzh);
                    sr.WriteRange<Vector2>(dashCBuffer.mtpzi);
                    mtred.UnmapSubresource(mtrex, 0);
                    if (mtrgu != null)
                        mtred.GeometryShader.SetConstantBuffer(12, mtrex);
                }
                sr.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Recreates the jjkio constant buffer with Default usage. Its size comes from
        /// Utilities.SizeOf and is passed through mtrqi, and the old buffer is released first.
        /// </summary>
        private void mtrox()
        {
            int size = Utilities.SizeOf<jjkio>();
            mtrqi(ref size);

            RenderingEngineBase.mttqz(ref mtreo);

            mtreo = new SharpDX.Direct3D11.Buffer(mtrfd, size, ResourceUsage.Default,
                BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, size);
        }

        /// <summary>
        /// Same pattern for the lhklx buffer used by mtrov, sized with Marshal.SizeOf and adjusted
        /// by mtrqi.
        /// </summary>
        private void mtroy()
        {
            int structSize = Marshal.SizeOf(typeof(lhklx));
            mtrqi(ref structSize);

            RenderingEngineBase.mttqz(ref mtreu);

            mtreu = new SharpDX.Direct3D11.Buffer(mtrfd, structSize, ResourceUsage.Default,
                BindFlags.ConstantBuffer, CpuAccessFlags.None, ResourceOptionFlags.None, structSize);
        }

        /// <summary>
        /// A jjksp is drawn as both its own fill and its own stroke, using blend mtrbe, fill mode
        /// mtsfq and an empty color. Anything else goes straight to mttde.
        /// </summary>
        public override void mtthf(object data)
        {
            if (data is jjksp)
            {
                mudxk(data as jjksp, data as jjksp, true, true, jjkly.mtrbe, jjklx.mtsfq, ColorRD.Empty);
            }
            else
                mttde(data);
        }

        /// <summary>
        /// Runs a fill pass and then a stroke pass over linked lists joined through mttsq. When
        /// mtrfb.mtpyz is non-zero, each item's draw is wrapped in muebq(mtrmr, true) and muebu.
        /// Before each item is drawn, color is written into its mttse and applied with mtyqq, so
        /// the arguments themselves are changed.
        /// </summary>
        public override void mudxk(jjksp fillArgs, jjksp strokeArgs, bool drawFill, bool drawStroke, jjkly blendMode, jjklx fillMode, ColorRD color)
        {
            bool mIsADriftTooFar = false;

            bool clipToRenderArea = !(mtrfb.mtpyz == 0f);

            if (drawFill)
            {
                // Fill states: mtsch is on unless the fill mode is mtsfp, the caller's blend mode
                // is used, mtsbs is on, and sampler slot 0 uses mode mtsfx for both axes.
                mtter(jjklw.mtsch, !(fillMode == jjklx.mtsfp));
                this.mtter<jjkly>(jjklw.mtsca, blendMode);
                mtter(jjklw.mtsbs, true);

                mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, jjkma.mtsfx);
                mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, jjkma.mtsfx);
                if (mtrge)
                    mtrpe();

                List<jjksp> fillRenderArgsList = new List<jjksp>();
                for (jjksp args = fillArgs; args != null; args = args.mttsq)
                {
                    var lc = args.mtrzl as jjklc;
                    // An item with an mttsg that has no index yet (negative mtqah) gets one from
                    // mtqig. The index is stored in the cache, so later calls reuse it.
                    if (args.mttsk.mttsg != null && lc.mtqah < 0)
                    {
                        lc.mtqah = mtqig(args.mttsk.mttsg, 255);
                    }
                    // Items flagged mttsr are put off until every other fill is drawn, and the
                    // flag is remembered for the stroke pass. Non-deferred items draw without
                    // changing slot 0. Deferred ones bind their own mtqah there first.
                    if (args.mttsr)
                    {
                        mIsADriftTooFar = true;
                        fillRenderArgsList.Add(args);
                    }
                    else
                    {
                        args.mttsk.mttse.mttyy = color;
                        mtyqq(args.mttsk.mttse);
                        if (clipToRenderArea)
                            muebq(mtrmr, true);
                        mttde(args.mtrzl);
                        if (clipToRenderArea)
                            muebu();
                    }
                }

                foreach (jjksp arg in fillRenderArgsList)
                {
                    arg.mttsk.mttse.mttyy = color;
                    mtyqq(arg.mttsk.mttse);
                    jjklc datami = (arg.mtrzl as jjklc);

                    mudvy(0, datami.mtqah);
                    if (clipToRenderArea)
                        muebq(mtrmr, true);
                    mttde(arg.mtrzl);
                    if (clipToRenderArea)
                        muebu();
                }

                // Resets blend to mtrbe, clears slot 0 with -1 and turns mtsch and mtsbs off, so
                // the stroke pass starts from known states.
                this.mtter<jjkly>(jjklw.mtsca, jjkly.mtrbe);
                mudvy(0, -1);
                mtter(jjklw.mtsch, false);
                mtter(jjklw.mtsbs, false);

                if (mtrge)
                    mtrpe();
            }


            if (drawStroke)
            {
                mtter(jjklw.mtsch, false);
                mtter(jjklw.mtsbs, true);

                // Strokes draw in wireframe. If no fill was drawn, or any fill was deferred, blend
                // returns to mtrbe and mtsbs is on only when nothing was deferred. Otherwise the
                // caller's blend mode stays and mtsbs stays on.
                this.mtter<SharpDX.Direct3D11.FillMode>(jjklw.mtsbt, SharpDX.Direct3D11.FillMode.Wireframe);
                if (!drawFill || mIsADriftTooFar)
                {
                    this.mtter<jjkly>(jjklw.mtsca, jjkly.mtrbe);
                    mtter(jjklw.mtsbs, !mIsADriftTooFar);
                }
                else
                    this.mtter<jjkly>(jjklw.mtsca, blendMode);

                if (mtrge)
                    mtrpe();


                jjksp args = strokeArgs;

                while (args != null)
                {
                    args.mttsk.mttse.mttyy = color;
                    mtyqq(args.mttsk.mttse);
                    // Each stroke binds its own mtqah to slot 0 before it is drawn.
                    mudvy(0, (args.mtrzl as jjklc).mtqah);
                    if (clipToRenderArea)
                        muebq(mtrmr, true);
                    mttde(args.mtrzl);
                    if (clipToRenderArea)
                        muebu();

                    args = args.mttsq;
                }

                // Solid fill and the two flags are set back after the last stroke.
                this.mtter<SharpDX.Direct3D11.FillMode>(jjklw.mtsbt, SharpDX.Direct3D11.FillMode.Solid);

                mtter(jjklw.mtsbs, false);
                mtter(jjklw.mtsch, false);

                if (mtrge)
                    mtrpe();
            }
        }


        /// <summary>
        /// Rebuilds the vertex cache in data for the shape kind args.mtsrh at position (x, y). A
        /// cached jjklc with mtssc set is only moved by the offset from mtsrv. For example, x = 110
        /// and mtsrv.X = 100 move it by 10.
        /// </summary>
        public override void mudxa(ref jjksk data, int x, int y, jjkok args)
        {
            if (data is jjklc && args.mtssc)
            {
                mtqhu(data as jjklc, x - args.mtsrv.X, y - args.mtsrv.Y);
                return;
            }
            jjkmt sh = args.mtsrh;
            int i3 = args.mtsri;
            bool z = args.mtsrj;
            float f1 = (float)args.mtqmj;
            float f2 = args.mtsrk;
            int i1 = args.mtsrl;
            int i2 = args.mtsrm;
            int i4 = args.mtsrn;
            jjkms rm = args.mtsro;
            jjkmp rp = args.mtsrp;
            float sr = args.mtsrq;
            int i5 = args.mtsrr;
            float sk = args.mtsrs;
            int si = args.mtsrt;
            float s3 = args.mtsru;


            // plInfo is looked up once from i3 and passed to the shape builders that need it.
            jjklo plInfo = mttfk.mttqx(i3) as jjklo;

            jjkjh[] bargs;

            // The mtsjr kind needs a valid index. A negative i3 releases data and leaves it
            // replaced through mttrk. Otherwise any old cache is disposed and a new one is always
            // made, registered through mttqw with i3. It holds jjkjh vertices of six floats (24
            // bytes each) drawn as a triangle list.
            if (sh == jjkmt.mtsjr)
            {
                if (i3 < 0)
                {
                    jjksk.mttrk(ref data);
                    return;
                }
                bargs = mtqkm(new PointFloat(x, y), f1, f2, sr, sk, si);
                jjklc outCastcCache = data as jjklc;
                if (outCastcCache != null)
                {
                    outCastcCache.Dispose();
                    outCastcCache = null;
                }
                if (outCastcCache == null)
                {
                    outCastcCache = new jjklc(this);
                    outCastcCache.mtqah = i3;
                    mttfk.mttqw(i3, 1);
                }

                outCastcCache.mtran = PrimitiveTopology.TriangleList;
                outCastcCache.mtqzt = bargs;
                outCastcCache.mtqzv = null;
                outCastcCache.mtrao = bargs.Length;
                outCastcCache.mtraq = sizeof(float) * 6;
                outCastcCache.mtqzr = jjklc.qmcfl.mtqzt;
                outCastcCache.muect();

                data = outCastcCache;
                return;
            }

            jjkje[] bargsi = null;
            // With sr > 0, helpers are built for the enlarged size. For example, f1 = 100 and sr =
            // 10 give an outer width of 120.
            float outerWidth = f1 + 2 * sr;
            float outerHeight = f2 + 2 * sr;
            jjkms rm2 = rm;
            jjklc outCastcCache2 = data as jjklc;
            // A cache that already has an index gets mttsw called before its vertices are
            // replaced.
            if (outCastcCache2 != null && 0 <= outCastcCache2.mtqah)
            {
                outCastcCache2.mttsw();
            }
            uint[] bargsx = null;
            switch (sh)
            {
                case jjkmt.mtshn:
                    {
                        // The main part has three vertices per edge point (16 edge points give 48
                        // vertices), and the helpers are copied in after it. The cache's old jjkje
                        // array is reused only when its length exactly equals main plus helper
                        // count; otherwise a new array is made.
                        if (sr > 0f)
                        {
                            Vector2[] edgePoints;
                            var tempHelperArray = mtqhj(new PointFloat(x, y), plInfo, z, outerWidth, outerHeight, sr, sk, out edgePoints, i5);
                            int kumus = edgePoints.Length * 3;
                            if (outCastcCache2 != null && outCastcCache2.mtqzv != null && outCastcCache2.mtqzv.Length == kumus + tempHelperArray.Length)
                                bargsi = outCastcCache2.mtqzv;
                            else
                                bargsi = new jjkje[(kumus + tempHelperArray.Length)];
                            // The generic mtqhk fills the main part straight into bargsi through
                            // ref, which is why the array is sized before the call.
                            RenderingEngineBase.mtqhk<jjkje>(new PointFloat(x, y), (jjksx)plInfo, z, f1, f2, sr, sk, edgePoints, ref bargsi, i1,
                                i2, rm2);

                            //Append helpers to this data. The rendering process will not draw helpers.
                            for (int ida = 0; ida < tempHelperArray.Length; ida++)
                            {
                                bargsi[kumus + ida].mtpzo = tempHelperArray[ida].mtpzo;
                                bargsi[kumus + ida].mtpzp = tempHelperArray[ida].mtpzp;
                                bargsi[kumus + ida].mtpzj = tempHelperArray[ida].mtpzj;
                            }
                        }
                        else
                        {
                            bargsi = mtqhk(new PointFloat(x, y), plInfo, z, f1, f2, sr, sk,
                                i1, i2, rm);
                        }


                        break;
                    }
                case jjkmt.mtsjl:
                    {
                        // Same layout as the case above, but the main vertices come back as their
                        // own array and are copied field by field to the front.
                        if (sr > 0f)
                        {
                            Vector2[] edgePoints;
                            var tempHelperArray = mtqhd(new PointFloat(x, y), sh, plInfo, z, outerWidth, outerHeight, sr, sk, out edgePoints, i5);
                            var mainData = mtqhh(new PointFloat(x, y), sh, (jjksx)plInfo, z, f1, f2, sr, sk, edgePoints, i1, i2, rm2, rp);
                            int pyuzda = mainData.Length;

                            if (outCastcCache2 != null && outCastcCache2.mtqzv != null && outCastcCache2.mtqzv.Length == pyuzda + tempHelperArray.Length)
                                bargsi = outCastcCache2.mtqzv;
                            else
                                bargsi = new jjkje[(pyuzda + tempHelperArray.Length)];

                            for (int ida = 0; ida < pyuzda; ida++)
                            {
                                bargsi[ida].mtpzo = mainData[ida].mtpzo;
                                bargsi[ida].mtpzp = mainData[ida].mtpzp;
                                bargsi[ida].mtpzj = mainData[ida].mtpzj;
                            }
                            //Append helpers to this data. The rendering process will not draw helpers.
                            for (int ida = 0; ida < tempHelperArray.Length; ida++)
                            {
                                bargsi[pyuzda + ida].mtpzo = tempHelperArray[ida].mtpzo;
                                bargsi[pyuzda + ida].mtpzp = tempHelperArray[ida].mtpzp;
                                bargsi[pyuzda + ida].mtpzj = tempHelperArray[ida].mtpzj;
                            }
                        }
                        else
                        {
                            bargsi = mtqhe(new PointFloat(x, y), plInfo, z, f1, f2, sr, sk, i1, i2, rm, rp);
                        }
                        break;
                    }
                case jjkmt.mtsjm:
                    {
                        if (sr > 0f)
                        {
                            Vector2[] edgePoints;

                            // Same two-part layout, using mtqhf for the helpers and mtqhg for the
                            // main vertices. Without a radius, the other mtqhf overload builds the
                            // whole shape.
                            var tempHelperArray = mtqhf(new PointFloat(x, y), sh, (jjksx)plInfo, z, outerWidth, outerHeight, sr, sk, out edgePoints, i5);
                            var mainData = mtqhg(new PointFloat(x, y), sh, plInfo, z, f1, f2, sr, sk, edgePoints, i1, i2, rm2, rp);
                            int pyuzda = mainData.Length;

                            if (outCastcCache2 != null && outCastcCache2.mtqzv != null && outCastcCache2.mtqzv.Length == pyuzda + tempHelperArray.Length)
                                bargsi = outCastcCache2.mtqzv;
                            else
                                bargsi = new jjkje[(pyuzda + tempHelperArray.Length)];

                            for (int ida = 0; ida < pyuzda; ida++)
                            {
                                bargsi[ida].mtpzo = mainData[ida].mtpzo;
                                bargsi[ida].mtpzp = mainData[ida].mtpzp;
                                bargsi[ida].mtpzj = mainData[ida].mtpzj;
                            }
                            //Append helpers to this data. The rendering process will not draw helpers.
                            for (int ida = 0; ida < tempHelperArray.Length; ida++)
                            {
                                bargsi[pyuzda + ida].mtpzo = tempHelperArray[ida].mtpzo;
                                bargsi[pyuzda + ida].mtpzp = tempHelperArray[ida].mtpzp;
                                bargsi[pyuzda + ida].mtpzj = tempHelperArray[ida].mtpzj;
                            }
                        }
                        else
                        {
                            bargsi = mtqhf(new PointFloat(x, y), sh, (jjksx)plInfo, z, f1, f2, sr, sk, i1, i2, rm, rp);
                        }
                        break;
                    }
                case jjkmt.mtsjp:
                    {
                        // All vertices come from mtqhl. The cached array is reused when its length
                        // matches.
                        var tempHelperArray = RenderingEngineBase.mtqhl(new PointFloat(x, y), f1, f2, sk, sr, sh, rm, i1, i2, i4, i5, s3);
                        int kumus = tempHelperArray.Length;

                        if (outCastcCache2 != null && outCastcCache2.mtqzv != null && outCastcCache2.mtqzv.Length == kumus)
                            bargsi = outCastcCache2.mtqzv;
                        else
                            bargsi = new jjkje[kumus];
                        for (int ida = 0; ida < kumus; ida++)
                        {
                            bargsi[ida].mtpzo = tempHelperArray[ida].mtpzo;
                            bargsi[ida].mtpzp = tempHelperArray[ida].mtpzp;
                            bargsi[ida].mtpzj = tempHelperArray[ida].mtpzj;
                        }
                    }
                    break;

                case jjkmt.mtsjq:
                    bargsi = mtqhi(new PointFloat(x, y), sh, z, f1, f2, sr, i5, sk, i1, i2, rm);
                    break;

                case jjkmt.mtsjn:

                // mtsjn and mtsjo share one builder, with the four int arguments passed as jjkls
                // values.
                case jjkmt.mtsjo:
                    {
                        var tempHelperArray = RenderingEngineBase.mttuv(new PointFloat(x, y), sh, f1, f2, sr, sk, (jjkls)i1, (jjkls)i2, (jjkls)i4, (jjkls)i5, s3);

                        if (outCastcCache2 != null && outCastcCache2.mtqzv != null && outCastcCache2.mtqzv.Length == tempHelperArray.Length)
                            bargsi = outCastcCache2.mtqzv;
                        else
                            bargsi = new jjkje[tempHelperArray.Length];
                        for (int ida = 0; ida < tempHelperArray.Length; ida++)
                        {
                            bargsi[ida].mtpzo = tempHelperArray[ida].mtpzo;
                            bargsi[ida].mtpzp = tempHelperArray[ida].mtpzp;
                            bargsi[ida].mtpzj = tempHelperArray[ida].mtpzj;
                        }
                    }
                    break;


                // These seven kinds each build from size, sk and i1, and are drawn as line lists
                // in the second switch.
                case jjkmt.mtsje:
                    bargsi = mtqli(new PointFloat(x, y), sh, f1, f2, sk, i1);
                    break;

                case jjkmt.mtsjf:
                    bargsi = mtqlf(new PointFloat(x, y), sh, f1, f2, sk, i1);
                    break;

                case jjkmt.mtsjj:
                    bargsi = mtqlh(new PointFloat(x, y), sh, f1, f2, sk, i1);
                    break;

                case jjkmt.mtsjk:
                    bargsi = mtqlg(new PointFloat(x, y), sh, f1, f2, sk, i1);
                    break;

                case jjkmt.mtsjg:
                    bargsi = mtqlj(new PointFloat(x, y), sh, f1, f2, sk, i1);
                    break;

                case jjkmt.mtsjh:
                    bargsi = mtqlk(new PointFloat(x, y), sh, f1, f2, sk, i1);
                    break;
                case jjkmt.mtsji:
                    bargsi = mtqll(new PointFloat(x, y), sh, f1, f2, sk, i1);
                    break;

                case jjkmt.mtsjs:
                    {
                        // This kind also returns indices in bargsx. Its int arguments are passed
                        // as ColorRD, and it is drawn as a triangle strip.
                        bargsi = mtqhc(new PointFloat(x, y), f1, f2, sk, (ColorRD)i1, (ColorRD)i2, sr, (ColorRD)i5, rm, rp, out bargsx);
                        break;
                    }
            }

            // Kinds not listed, and builders that return nothing, leave data as it was. A cache is
            // created only when there are vertices to store.
            if (bargsi != null && 0 < bargsi.Length)
            {
                if (outCastcCache2 == null)
                {
                    outCastcCache2 = new jjklc(this);
                }
                // Old indices and the old index buffer are dropped first. Only mtsjs attaches new
                // indices.
                outCastcCache2.mtrae = null;
                RenderingEngineBase.mttqz(ref outCastcCache2.mtrai);
                switch (sh)
                {
                    case jjkmt.mtsje:
                    case jjkmt.mtsjf:
                    case jjkmt.mtsjg:
                    case jjkmt.mtsjh:
                    case jjkmt.mtsji:
                    case jjkmt.mtsjj:
                    case jjkmt.mtsjk:
                        outCastcCache2.mtran = PrimitiveTopology.LineList;
                        break;

                    case jjkmt.mtsjs:
                        outCastcCache2.mtrae = bargsx;
                        outCastcCache2.mtran = PrimitiveTopology.TriangleStrip;
                        break;
                    default:
                        outCastcCache2.mtran = PrimitiveTopology.TriangleList; break;
                }

                // The cache is switched to three-float jjkje vertices and mtqzt is cleared, so
                // only one vertex array is kept. The layout is refreshed through mtrqu after
                // muect, before the cache is returned in data.
                outCastcCache2.mttrn = true;
                outCastcCache2.mtqzt = null;
                outCastcCache2.mtqzv = bargsi;
                outCastcCache2.mtrao = bargsi.Length;
                outCastcCache2.mtraq = sizeof(float) * 3;
                outCastcCache2.mtqzr = jjklc.qmcfl.mtqzv;
                outCastcCache2.muect();

                mtrqu(ref outCastcCache2);
                data = outCastcCache2;
            }
        }


        /// <summary>
        /// Turns the points into one line strip, with color in every vertex, and draws it right
        /// away. There is one vertex per point. The temporary cache goes to jjksk.mtsbk after the
        /// draw.
        /// </summary>
        public override void mudyr(PointFloat[] points, float lineWidth, jjkmw pattern,
            int patternLength, jjkmx capStyle, int color, jjkna dashMode)
        {
            jjkje[] barg = new jjkje[points.Length];
            {
                int pnNum = points.Length;
                for (int i = 0; i < pnNum; i++)
                {
                    barg[i].mtpzo = points[i].X;
                    barg[i].mtpzp = points[i].Y;
                    barg[i].mtpzj = color;
                }
            }

            jjklc data3 = new jjklc(this);

            data3.mtqzv = barg;

            data3.mtrao = barg.Length;
            data3.mtraq = sizeof(float) * 3;
            data3.mtqzr = jjklc.qmcfl.mtqzv;
            data3.mtran = PrimitiveTopology.LineStrip;
            // mtqib is called with false here, while mttdg calls it with true.
            mtqib(ref data3, false);

            mttde(data3);
            jjksk.mtsbk(data3);
        }
    }
}
