/*
 * Draws a polar data view through Direct3D 11 and runs a Direct2D/DirectWrite layer on the
 * swap-chain back buffer. rbrel binds shaders and buffers, writes angle and amplitude values into
 * rbfve, then draws, while the rbev* helpers turn offset tables into colored vertices. For the 2D
 * layer, rbgce creates the factories, calls rbgch to build the render target from the back-buffer
 * surface, then calls rbgcp to build the timer, sampler, constant buffer and pixel shader. rbgck
 * tears all of this down through rbgcg and rbgcr. The flags rbfww (factories created), rbfwy
 * (layer ready) and rbfxa (render target allowed) are shared across these methods, and text
 * layouts are cached in rbfxx and evicted by frame age under the rbfxy spin lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using SharpDX;
using SharpDX.Mathematics.Interop;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.D3DCompiler;
using SharpDX.DXGI;

namespace ElvaRo.RenderingEngine
{
    internal partial class RenderingEngine_DX11 : RenderingEngineBase, tavwt
    {
        /// <summary>
        /// Each step that yields null or false ends the call without drawing, and any exception is
        /// caught and dropped, so a failed draw never reaches the caller.
        /// </summary>
        public override void rbrel(
            ref tawbn dataView,
            PointFloat center,
            float minAngle,
            float angleInc,
            float minAmplitude,
            float amplitudeInc)
        {
            try
            {
                // rbfzb returns null when there is nothing to draw for this view, and the method
                // then stops before any state is changed.
                var vbo = rbfzb(dataView);
                if (vbo == null) return;

                // Culling is passed as None together with tavuz.rbglp before the buffer check in
                // rbfza runs.
                rbhnr(tavuz.rbglp, CullMode.None);

                if (!rbfza(vbo)) return;

                // Set geometry shader to null if necessary
                if (rbfvh != null)
                {
                    rbfnz.GeometryShader.Set(null);
                    rbfvh = null;
                }

                // rbfvf and rbfvg hold the shaders currently bound, so Set is called only on a
                // change; if these fields ever drift from the device context, a stale shader would
                // stay bound.
                if (rbfvf != rbfqf)
                {
                    rbfnz.VertexShader.Set(rbfqf);
                    rbfvf = rbfqf;
                }

                if (rbfvg != rbfdd)
                {
                    rbfnz.PixelShader.Set(rbfdd);
                    rbfvg = rbfdd;
                }

                // The second buffer is fetched after the shaders are already bound, so a failure
                // here leaves them bound.
                if (!rbfzc(vbo, out var vbo2)) return;

                // The four values are stored in rbfve before rbfyq, rbfzf and rbfzd run, so those
                // later calls see this draw's parameters.
                rbfve.MinAngle = minAngle;
                rbfve.AngleInc = angleInc;
                rbfve.MinAmplitude = minAmplitude;
                rbfve.AmplitudeInc = amplitudeInc;

                rbfyq(
                    1.0f,
                    new PointFloat(center.X, center.Y),
                    true,
                    0,
                    1.0f,
                    true,
                    0);

                int amount = 0;
                // amount starts at 0 and stays 0 when rbeoc is null, and that value is still
                // stored in rbfox.rbeja.
                rbeoc?.rbfds(tawgm.rbqwg(74720), ref amount);
                rbfox.rbeja = amount;

                rbfzf(false);

                // The draw call comes last, using both buffers obtained above.
                rbfzd(vbo, vbo2);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// rbevc through rbevi share one pattern: an rbie* routine fills local offsets and contact
        /// flags from rmin, rinc and radius, and rbevj then places them at center. The only
        /// difference between these methods is which rbie* routine is called; here it is rbiep.
        /// </summary>
        private tavsh[] rbevc(
            PointFloat center,
            tavvw indexies,
            float rmin,
            float rinc,
            float radius,
            int color)
        {
            rbiep(rmin, rinc, radius, out var localranglein, out var localrContact);
            return rbevj(center, indexies, localranglein, localrContact, color);
        }

        /// <summary>
        /// Same as rbevc, but the offsets and flags come from rbier.
        /// </summary>
        private tavsh[] rbevd(
            PointFloat center,
            tavvw indexies,
            float rmin,
            float rinc,
            float radius,
            int color)
        {
            rbier(rmin, rinc, radius, out var localranglein, out var localrContact);
            return rbevj(center, indexies, localranglein, localrContact, color);
        }

        /// <summary>
        /// Same as rbevc, with rbies supplying the offsets and flags.
        /// </summary>
        private tavsh[] rbeve(
            PointFloat center,
            tavvw indexies,
            float rmin,
            float rinc,
            float radius,
            int color)
        {
            rbies(rmin, rinc, radius, out var localranglein, out var localrContact);
            return rbevj(center, indexies, localranglein, localrContact, color);
        }

        /// <summary>
        /// Same as rbevc, with rbieq supplying the offsets and flags.
        /// </summary>
        private tavsh[] rbevf(
            PointFloat center,
            tavvw indexies,
            float rmin,
            float rinc,
            float radius,
            int color)
        {
            rbieq(rmin, rinc, radius, out var localranglein, out var localrContact);
            return rbevj(center, indexies, localranglein, localrContact, color);
        }

        /// <summary>
        /// Same as rbevc, with rbiet supplying the offsets and flags.
        /// </summary>
        private tavsh[] rbevg(
            PointFloat center,
            tavvw indexies,
            float rmin,
            float rinc,
            float radius,
            int color)
        {
            rbiet(rmin, rinc, radius, out var localranglein, out var localrContact);
            return rbevj(center, indexies, localranglein, localrContact, color);
        }

        /// <summary>
        /// Same as rbevc, with rbiev supplying the offsets and flags.
        /// </summary>
        private tavsh[] rbevh(
            PointFloat center,
            tavvw indexies,
            float rmin,
            float rinc,
            float radius,
            int color)
        {
            rbiev(rmin, rinc, radius, out var localranglein, out var localrContact);
            return rbevj(center, indexies, localranglein, localrContact, color);
        }

        /// <summary>
        /// Same as rbevc, with rbieu supplying the offsets and flags.
        /// </summary>
        private tavsh[] rbevi(
            PointFloat center,
            tavvw indexies,
            float rmin,
            float rinc,
            float radius,
            int color)
        {
            rbieu(rmin, rinc, radius, out var localranglein, out var localrContact);
            return rbevj(center, indexies, localranglein, localrContact, color);
        }

        /// <summary>
        /// Builds one vertex per offset by adding the offset to center. For example, center (10,
        /// 20) with offset (3, -4) gives a vertex at (13, 16). The vertex takes color when its
        /// matching contact flag is true and rbeqt otherwise, so localrContact must be at least as
        /// long as localranglein.
        /// </summary>
        private static tavsh[] rbevj(
            PointFloat center,
            tavvw indexies,
            Vector2[] localranglein,
            bool[] localrContact,
            int color)
        {
            int length = localranglein.Length;
            int cm = color;
            tavsh[] var = new tavsh[length];
            // vinsert always equals i, so the output array has exactly one entry per offset, and
            // an empty offset array gives an empty result.
            int vinsert = 0;

            for (int i = 0; i < length; i++)
            {
                float x = center.X + localranglein[i].X;
                float y = center.Y + localranglein[i].Y;
                var[vinsert].rbejo = x;
                var[vinsert].rbejp = y;
                var[vinsert].Color = localrContact[i] ? cm : rbeqt;
                vinsert++;
            }
            return var;
        }

        #region DX2D related methods

        /// <summary>
        /// Does nothing unless rbfwz is set, and throws if there is no rbfoz device or the
        /// factories already exist. The order matters: rbgcl needs rbfws, the DPI it sets feeds
        /// DpiX and DpiY below, and rbgch needs rbfww and rbfxa to be true.
        /// </summary>
        private void rbgce()
        {
            if (!rbfwz) return;

            if (rbfoz == null || rbfww)
                throw new Exception(tawgm.rbqwg(74624));

            // DebugLevel 0 is DebugLevel.None, so the factory is created without Direct2D debug
            // output.
            SharpDX.Direct2D1.DebugLevel dlevel = 0;

            // tavrp.rbegl chooses between a single-threaded and a multithreaded factory; rbgci
            // makes the same choice.
            rbfws = new SharpDX.Direct2D1.Factory(
                tavrp.rbegl
                    ? SharpDX.Direct2D1.FactoryType.SingleThreaded
                    : SharpDX.Direct2D1.FactoryType.MultiThreaded,
                dlevel
            );

            // rbgcl computes rbfxb and rbfxc only when rbfws is non-null, which is why it runs
            // right after the factory is assigned.
            rbgcl();

            rbfwt = new SharpDX.DirectWrite.Factory(SharpDX.DirectWrite.FactoryType.Shared);

            // Format Unknown tells Direct2D to take the pixel format of the DXGI surface it is
            // later bound to.
            rbfwu = new SharpDX.Direct2D1.RenderTargetProperties
            {
                MinLevel = SharpDX.Direct2D1.FeatureLevel.Level_Default,
                Type = SharpDX.Direct2D1.RenderTargetType.Default,
                Usage = SharpDX.Direct2D1.RenderTargetUsage.None,
                PixelFormat = new SharpDX.Direct2D1.PixelFormat(
                    SharpDX.DXGI.Format.Unknown,
                    SharpDX.Direct2D1.AlphaMode.Premultiplied
                ),
                DpiX = rbfxb.Width,
                DpiY = rbfxb.Height
            };

            // rbfxa starts as true so that the first rbgch call tries to create a render target.
            rbfww = true;
            rbfxa = true;

            rbgch();
            rbgcp();

            rbfwy = true;
        }

        /// <summary>
        /// Falls back to 96 by 96 DPI when no Direct2D factory exists yet.
        /// </summary>
        private SharpDX.Size2F rbgcf()
        {
            return rbfws == null
                ? new SharpDX.Size2F(96f, 96f)
                : rbfws.DesktopDpi;
        }

        /// <summary>
        /// Clears the ready flag, then releases the render target and the white brush that rbgct
        /// creates.
        /// </summary>
        private void rbgcg()
        {
            if (!rbfwz) return;
            rbfwy = false;
            rbhzt(ref rbfwv);
            rbgcs();
        }

        /// <summary>
        /// Requires rbfwz, the factories (rbfww) and a back buffer rbfpd, and throws if rbfpd is
        /// null. A new target is built only while rbfxa is true, and rbfxa is then overwritten by
        /// rbgcj's result. Once rbgcj reports false, later calls skip creation and only rerun
        /// rbgct.
        /// </summary>
        private void rbgch()
        {
            if (!rbfwz) return;
            if (!rbfww) return;
            if (rbfpd == null)
                throw new Exception(tawgm.rbqwg(74566));

            using (var backSurface = rbfpd.QueryInterface<SharpDX.DXGI.Surface>())
            {
                if (rbfxa)
                {
                    // The format and DPI are reapplied before each creation, so a DPI change made
                    // by rbgcl is picked up.
                    rbfwu.PixelFormat.Format = SharpDX.DXGI.Format.Unknown;
                    rbfwu.DpiX = rbfxb.Width;
                    rbfwu.DpiY = rbfxb.Height;

                    // rbfxd++ gives each created target a distinct index, which rbgcj appends to
                    // its Tag.
                    rbfwv = rbgcj(rbfxd++, rbfws, backSurface, rbfwu, out rbfxa, out var createException);
                    // On failure the partial target is dropped and a warning is raised; the
                    // exception is rethrown only when rbfpq is set.
                    if (createException != null)
                    {
                        rbfwv?.Dispose();
                        rbfwv = null;

                        rbidh(
                            MessageSeverity.Warning,
                            EngineMessageType.RequirementsNotMet,
                            tawej.rbhza(EngineMessageType.TextureCreateError),
                            string.Format(tawgm.rbqwg(74500), createException),
                            this,
                            this,
                            DateTime.Now
                        );

                        if (rbfpq) throw createException;
                    }

                    // Antialiasing is set only when a target exists and creation left rbfxa true.
                    if (rbfxa && rbfwv != null)
                    {
                        rbfwv.AntialiasMode = SharpDX.Direct2D1.AntialiasMode.PerPrimitive;
                        rbfwv.TextAntialiasMode = SharpDX.Direct2D1.TextAntialiasMode.Cleartype;
                    }
                }

                // rbgct runs whether or not a target was created, and it throws if the white brush
                // rbfxl still exists.
                rbgct();
            }

            rbfwy = true;
        }

        /// <summary>
        /// Tests whether Direct2D can render onto a 200 by 200 shared BGRA texture on the given
        /// device. It returns true only when every object is created and rbgcj reports both
        /// usability and no exception. The finally block releases all four temporaries whatever the
        /// outcome.
        /// </summary>
        private static bool rbgci(SharpDX.Direct3D11.Device device)
        {
            SharpDX.Direct2D1.Factory factory2D = null;
            Surface buffer = null;
            Texture2D textureFixedSize = null;
            SharpDX.Direct2D1.RenderTarget textureRenderView = null;

            try
            {
                factory2D = new SharpDX.Direct2D1.Factory(
                    tavrp.rbegl
                        ? SharpDX.Direct2D1.FactoryType.SingleThreaded
                        : SharpDX.Direct2D1.FactoryType.MultiThreaded
                );
                if (factory2D == null) return false;

                Texture2DDescription cfg = new Texture2DDescription
                {
                    ArraySize = 1,
                    BindFlags = SharpDX.Direct3D11.BindFlags.ShaderResource | SharpDX.Direct3D11.BindFlags.RenderTarget,
                    CpuAccessFlags = 0,
                    Format = SharpDX.DXGI.Format.B8G8R8A8_UNorm,
                    Height = 200,
                    MipLevels = 1,
                    OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.Shared,
                    Usage = ResourceUsage.Default,
                    Width = 200,
                    SampleDescription = new SharpDX.DXGI.SampleDescription(1, 0)
                };

                textureFixedSize = new SharpDX.Direct3D11.Texture2D(device, cfg);

                buffer = textureFixedSize.QueryInterface<SharpDX.DXGI.Surface>();
                if (buffer == null) return false;

                SharpDX.Direct2D1.RenderTargetProperties rtProp = new SharpDX.Direct2D1.RenderTargetProperties
                {
                    MinLevel = SharpDX.Direct2D1.FeatureLevel.Level_Default,
                    Type = SharpDX.Direct2D1.RenderTargetType.Default,
                    Usage = SharpDX.Direct2D1.RenderTargetUsage.None,
                    PixelFormat = new SharpDX.Direct2D1.PixelFormat(
                        SharpDX.DXGI.Format.Unknown,
                        SharpDX.Direct2D1.AlphaMode.Premultiplied
                    ),
                    DpiX = 96,
                    DpiY = 96
                };

                var useRenderTarget = false;
                var createException = (Exception)null;
                // Index -1 marks this test target in its Tag, separate from the counter rbgch
                // uses.
                textureRenderView = rbgcj(-1, factory2D, buffer, rtProp, out useRenderTarget, out createException);
                if (!useRenderTarget) return false;

                if (textureRenderView == null) return false;

                if (textureFixedSize == null) return false;

                if (createException != null) return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                rbhzt(ref factory2D);
                rbhzt(ref buffer);
                rbhzt(ref textureFixedSize);
                rbhzt(ref textureRenderView);
            }

            return true;
        }

        /// <summary>
        /// Wraps the render-target constructor so that it never throws and reports failure through
        /// the out parameters instead. useDefaultTarget turns false for the one result code checked
        /// below or for any non-SharpDX exception. Any other SharpDX failure leaves it true with
        /// createException set, and the returned target is null whenever the constructor threw.
        /// </summary>
        private static SharpDX.Direct2D1.RenderTarget rbgcj(
            int index,
            SharpDX.Direct2D1.Factory factory2D,
            Surface buffer,
            SharpDX.Direct2D1.RenderTargetProperties rtProp,
            out bool useDefaultTarget,
            out Exception createException)
        {
            SharpDX.Direct2D1.RenderTarget renderTarget = null;
            useDefaultTarget = true;
            createException = null;

            try
            {
                renderTarget = new SharpDX.Direct2D1.RenderTarget(factory2D, buffer, rtProp);
                renderTarget.Tag = tawgm.rbqwg(74267) + index;
            }
            catch (SharpDX.SharpDXException exc)
            {
                if (exc.ResultCode.Code == unchecked((int)0x80004002))
                    useDefaultTarget = false;

                rbhzt(ref renderTarget);
                createException = exc;
            }
            catch (Exception e)
            {
                rbhzt(ref renderTarget);
                useDefaultTarget = false;
                createException = e;
                renderTarget = null;
            }
            return renderTarget;
        }

        /// <summary>
        /// Teardown mirrors rbgce: the flags are cleared first, then the target and brush go
        /// through rbgcg, then the timer, shaders and caches through rbgcr, and the factories are
        /// released last.
        /// </summary>
        private void rbgck()
        {
            if (!rbfwz) return;
            rbfww = false;
            rbfwy = false;

            rbgcg();
            rbgcr();

            rbhzt(ref rbfwt);
            rbhzt(ref rbfws);
        }

        #endregion

        /// <summary>
        /// Uses rbiea(rbfpn) and falls back to the factory's desktop DPI when that gives an X of 0;
        /// it returns (0, 0) when no Direct2D factory exists.
        /// </summary>
        public PointFloat rbgeb
        {
            get
            {
                if (rbfws != null)
                {
                    var dpi = rbiea(rbfpn);
                    if (dpi.X == 0)
                        dpi = new PointFloat(rbfws.DesktopDpi.Width, rbfws.DesktopDpi.Height);
                    return new PointFloat(dpi.X, dpi.Y);
                }
                return new PointFloat(0, 0);
            }
        }

        #region Direct2D and related methods

        /// <summary>
        /// With a factory, rbfxb becomes 96 times DpiXFactor on both axes when DPI-aware, and 96
        /// otherwise; rbfxc is that value divided by 96. For example, DpiXFactor 1.5 gives rbfxb
        /// 144 by 144 and rbfxc (1.5, 1.5).
        /// </summary>
        private void rbgcl()
        {
            if (rbfws != null)
            {
                rbfxb = m_bDpiAware
                    ? new SharpDX.Size2F(DpiHelper.DpiXFactor * 96f, DpiHelper.DpiXFactor * 96f)
                    : new SharpDX.Size2F(96f, 96f);
                rbfxc = new PointFloat(rbfxb.Width, rbfxb.Height) / 96f;
            }

            // When the layer is live, the new DPI is pushed to the render target, and the text
            // cache is flushed with forceClear.
            if (rbfwy && rbfww)
            {
                // Without a factory, the DPI comes from rbiea(rbfpn) through tawbt.rbibw instead.
                if (rbfws == null)
                    rbfxb = tawbt.rbibw(rbiea(rbfpn));

                if (rbfwv != null)
                    rbfwv.DotsPerInch = rbfxb;

                rbgcw(true);
            }
        }

        /// <summary>
        /// rbgcm and rbgcn pass rectangles, and rbgcn and rbgco pass single values, through tavul
        /// along with the rbfxc scale.
        /// </summary>
        private RectangleRD rbgcm(RectangleRD rect)
        {
            return tavul.rbfnc(rect, rbfxc);
        }

        private RectangleRD rbgcn(RectangleRD rect)
        {
            return tavul.rbfnd(rect, rbfxc);
        }

        private float rbgcn(float val, bool x2)
        {
            return tavul.rbfnd(val, rbfxc, x2);
        }

        /// <summary>
        /// The 2D drawing methods pass true for X coordinates and false for Y, so x2 selects the
        /// axis of rbfxc.
        /// </summary>
        private float rbgco(float val, bool x2)
        {
            return tavul.rbfne(val, rbfxc, x2);
        }

        #endregion

        #region 2D base rendering section

        /// <summary>
        /// Fills a dot of radius 2 at the converted point. BeginDraw and EndDraw wrap the call only
        /// when rbfyg is false, so inside an open batch the caller owns that pair. A brush is
        /// created and disposed on each call.
        /// </summary>
        void tavwt.rbrfo(
            PointFloat point,
            int color)
        {
            if (!rbfyg)
                rbfwv.BeginDraw();

            float finx = rbgco(point.X, true);
            float finy = rbgco(point.Y, false);

            var dot = new SharpDX.Direct2D1.Ellipse(new SharpDX.Vector2(finx, finy), 2f, 2f);
            using (var br = new SharpDX.Direct2D1.SolidColorBrush(rbfwv, new SharpDX.Color4(color)))
            {
                rbfwv.FillEllipse(dot, br);
            }

            if (!rbfyg) rbfwv.EndDraw();
        }

        /// <summary>
        /// Draws a line between the two converted endpoints, with the same BeginDraw and EndDraw
        /// rule as rbrfo.
        /// </summary>
        void tavwt.rbrfq(
            PointFloat start,
            PointFloat end,
            int color)
        {
            SharpDX.Vector2 point1 = new SharpDX.Vector2(
                rbgco(start.X, true),
                rbgco(start.Y, false)
            );
            SharpDX.Vector2 point2 = new SharpDX.Vector2(
                rbgco(end.X, true),
                rbgco(end.Y, false)
            );

            if (!rbfyg) rbfwv.BeginDraw();

            using (var br = new SharpDX.Direct2D1.SolidColorBrush(rbfwv, new SharpDX.Color4(color)))
            {
                rbfwv.DrawLine(point1, point2, br);
            }

            if (!rbfyg) rbfwv.EndDraw();
        }

        /// <summary>
        /// Outlines the rectangle after converting each edge on its own axis.
        /// </summary>
        void tavwt.rbrfs(
            PointFloat topLeft,
            PointFloat bottomRight,
            int color)
        {
            SharpDX.Mathematics.Interop.RawRectangleF rectangle =
                new SharpDX.Mathematics.Interop.RawRectangleF
                {
                    Left = rbgco(topLeft.X, true),
                    Right = rbgco(bottomRight.X, true),
                    Top = rbgco(topLeft.Y, false),
                    Bottom = rbgco(bottomRight.Y, false)
                };

            if (!rbfyg) rbfwv.BeginDraw();

            using (var br = new SharpDX.Direct2D1.SolidColorBrush(rbfwv, new SharpDX.Color4(color)))
            {
                rbfwv.DrawRectangle(rectangle, br);
            }

            if (!rbfyg) rbfwv.EndDraw();
        }

        /// <summary>
        /// a and b are full axis lengths, halved into radii before scaling, so a = 10 gives a
        /// radius of 5 before conversion. Matrix3x2.Rotation takes alpha in radians and rotates
        /// about center.
        /// </summary>
        void tavwt.rbrfu(
            PointFloat c,
            float a,
            float b,
            float alpha,
            int color)
        {
            SharpDX.Vector2 center = new SharpDX.Vector2(
                rbgco(c.X, true),
                rbgco(c.Y, false)
            );
            float aa = rbgco(a / 2f, true);
            float ba = rbgco(b / 2f, false);
            if (!rbfyg) rbfwv.BeginDraw();

            rbfwv.Transform = SharpDX.Matrix3x2.Rotation(alpha, center);
            var dot = new SharpDX.Direct2D1.Ellipse(center, aa, ba);
            using (var br = new SharpDX.Direct2D1.SolidColorBrush(rbfwv, new SharpDX.Color4(color)))
            {
                rbfwv.DrawEllipse(dot, br);
            }
            // The transform is reset so that later draws on the shared target are not rotated.
            rbfwv.Transform = SharpDX.Matrix3x2.Identity;

            if (!rbfyg) rbfwv.EndDraw();
        }

        /// <summary>
        /// Reading returns rbfpo, while writing stores into rbfxf; these are separate fields.
        /// </summary>
        bool tavwt.rbrog
        {
            get => rbfpo;
            set => rbfxf = value;
        }

        /// <summary>
        /// Replaces the 300 ms dispatcher timer on rbgea, unhooking the old one first. It then
        /// recreates the sampler, constant buffer and pixel shader, disposing each previous
        /// instance. Compile errors throw with the compiler message and result code, and rbgcz then
        /// chooses rbfyc.
        /// </summary>
        private void rbgcp()
        {
            if (rbfya != null)
            {
                rbfya.Stop();
                rbfya.Tick -= new EventHandler(rbgcq);
            }
            rbfya = new DispatcherTimer(DispatcherPriority.Normal, rbgea);
            rbfya.Tick += new EventHandler(rbgcq);
            rbfya.Interval = new TimeSpan(0, 0, 0, 0, 300);
            rbfya.Start();

            // Point filtering with border addressing returns transparent black outside the texture
            // instead of wrapping.
            SharpDX.Direct3D11.SamplerStateDescription dp =
                new SharpDX.Direct3D11.SamplerStateDescription
                {
                    AddressU = TextureAddressMode.Border,
                    AddressV = TextureAddressMode.Border,
                    AddressW = TextureAddressMode.Border,
                    BorderColor = new SharpDX.Mathematics.Interop.RawColor4(0, 0, 0, 0),
                    ComparisonFunction = SharpDX.Direct3D11.Comparison.Never,
                    Filter = Filter.MinMagMipPoint,
                    MaximumAnisotropy = 1,
                    MaximumLod = 0,
                    MinimumLod = 0,
                    MipLodBias = 0
                };

            rbfxn?.Dispose();
            rbfxn = new SharpDX.Direct3D11.SamplerState(rbfoz, dp);

            // Direct3D 11 constant buffer sizes must be a multiple of 16 bytes, and 16 is the
            // smallest allowed.
            int cbElementSize = 16;

            rbfxo?.Dispose();
            rbfxo = new SharpDX.Direct3D11.Buffer(
                rbfoz,
                cbElementSize,
                SharpDX.Direct3D11.ResourceUsage.Dynamic,
                SharpDX.Direct3D11.BindFlags.ConstantBuffer,
                SharpDX.Direct3D11.CpuAccessFlags.Write,
                SharpDX.Direct3D11.ResourceOptionFlags.None,
                0
            );

            CompilationResult code = rbfzr(
                tawgm.rbqwg(74290),
                tawgm.rbqwg(74279),
                tawgm.rbqwg(74283)
            );
            if (code.HasErrors)
            {
                throw new Exception(
                    tawgm.rbqwg(74141)
                    + code.Message
                    + tawgm.rbqwg(74092)
                    + code.ResultCode.ToString()
                    + tawgm.rbqwg(74001)
                );
            }

            rbfxm?.Dispose();
            rbfxm = new SharpDX.Direct3D11.PixelShader(rbfoz, code.Bytecode);
            rbfxm.DebugName = tawgm.rbqwg(74279);

            // The compiled bytecode is released once the shader object has been built from it.
            rbhzt(ref code);
            rbgcz();

            // These descriptions are filled only on the first call, because rbfxr stays non-null
            // afterwards.
            if (rbfxr == null)
            {
                rbfxr = new tavsk[4];

                rbfxs = default(SharpDX.Direct3D11.ShaderResourceViewDescription);
                rbfxs.Buffer.ElementCount = 1;
                rbfxs.Buffer.ElementOffset = 0;
                rbfxs.Buffer.ElementWidth = 1;
                // The view description uses a single-channel A8 format for a 2D texture with one
                // mip level.
                rbfxs.Format = Format.A8_UNorm;
                rbfxs.Buffer.FirstElement = 0;
                rbfxs.Dimension = ShaderResourceViewDimension.Texture2D;

                rbfxs.Texture2D.MipLevels = 1;
                rbfxs.Texture2D.MostDetailedMip = 0;

                rbfxt = default(SharpDX.Direct3D11.BlendStateDescription);
                rbfxt.AlphaToCoverageEnable = false;
                rbfxt.IndependentBlendEnable = true;
                // Color uses source-alpha over inverse-source-alpha blending, and the alpha
                // channel keeps the larger of the source and destination values.
                rbfxt.RenderTarget[0].IsBlendEnabled = true;
                rbfxt.RenderTarget[0].SourceBlend = SharpDX.Direct3D11.BlendOption.SourceAlpha;
                rbfxt.RenderTarget[0].DestinationBlend = SharpDX.Direct3D11.BlendOption.InverseSourceAlpha;
                rbfxt.RenderTarget[0].BlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
                rbfxt.RenderTarget[0].SourceAlphaBlend = SharpDX.Direct3D11.BlendOption.One;
                rbfxt.RenderTarget[0].DestinationAlphaBlend = SharpDX.Direct3D11.BlendOption.One;
                rbfxt.RenderTarget[0].AlphaBlendOperation = SharpDX.Direct3D11.BlendOperation.Maximum;
                rbfxt.RenderTarget[0].RenderTargetWriteMask =
                    SharpDX.Direct3D11.ColorWriteMaskFlags.All;
            }
        }

        private void rbgcq(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Stops and drops the timer, force-clears every text layout not marked rbgje, empties
        /// rbfxw through rbgcy, and then releases the brushes, rbfxu, the pixel shader, the sampler
        /// and the constant buffer.
        /// </summary>
        private void rbgcr()
        {
            if (rbfya != null)
            {
                rbfya.Stop();
                rbfya.Tick -= new EventHandler(rbgcq);
                rbfya = null;
            }

            rbgcw(true);

            rbhzt(ref rbfxl);
            rbhzt(ref rbfyb);
            rbgcy();
            rbhzt(ref rbfxu);
            rbhzt(ref rbfxm);
            rbhzt(ref rbfxn);
            rbhzt(ref rbfxo);
        }

        /// <summary>
        /// Releases only the white brush, so rbgct can create it again.
        /// </summary>
        private void rbgcs()
        {
            rbhzt(ref rbfxl);
        }

        /// <summary>
        /// Applies the font antialias mode and DPI to the target. rbfxl must already be null or
        /// this throws, so rbgcs or rbgcg has to run before it is called again.
        /// </summary>
        private void rbgct()
        {
            if (rbfwv != null)
            {
                rbfwv.TextAntialiasMode =
                    tavul.rbfmt(m_fontsQuality);
                rbfwv.DotsPerInch = rbfxb;
            }
            if (rbfxl != null)
                throw new Exception(tawgm.rbqwg(74003));
            rbfxl = rbgdr(255, 255, 255, 255);
        }

        /// <summary>
        /// Makes up to numRetryTimes + 1 attempts, each waiting 1 ms, so the default of 5 gives six
        /// tries. Exceptions from TryEnter are dropped, and the result tells whether the lock is
        /// held.
        /// </summary>
        private bool rbgcu(ref SpinLock spinlock, int numRetryTimes = 5)
        {
            bool taken = false;
            for (; numRetryTimes >= 0; numRetryTimes--)
            {
                try
                {
                    spinlock.TryEnter(1, ref taken);
                    if (taken) return taken;
                }
                catch
                {
                }
            }
            return taken;
        }

        /// <summary>
        /// Call this only after rbgcu returned true for the same lock.
        /// </summary>
        private void rbgcv(ref SpinLock spinlock)
        {
            spinlock.Exit();
        }

        /// <summary>
        /// Evicts cached text layouts from rbfxx. Entries with rbgje set are never removed. Without
        /// forceClear, an entry survives while its age is within rbfxz frames: at frame 1000, with
        /// rbgiu 990 and rbfxz 20, the age of 10 keeps it. If the lock cannot be taken, nothing is
        /// evicted this time.
        /// </summary>
        private void rbgcw(bool forceClear = false)
        {
            if (rbfxx == null) return;

            if (!rbgcu(ref rbfxy, 5)) return;

            var enumerator = rbfxx.GetEnumerator();
            // Keys are collected first because removing from the dictionary during enumeration
            // would invalidate the enumerator.
            var keys = new List<tavuq>();

            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Value.rbgje == true)
                    continue;

                if (!forceClear)
                {
                    if ((m_uiFrameCount - enumerator.Current.Value.rbgiu) <= rbfxz)
                        continue;
                }
                keys.Add(enumerator.Current.Key);
            }
            enumerator.Dispose();

            foreach (var k in keys)
            {
                if (rbfxx.TryGetValue(k, out var fend))
                {
                    rbfxx.Remove(k);
                    rbgcx(ref fend);
                }
            }
            keys.Clear();

            rbgcv(ref rbfxy);
        }

        /// <summary>
        /// Disposes each resource held by the entry and nulls its fields, then nulls the caller's
        /// variable through ref.
        /// </summary>
        private static void rbgcx(ref tavuo entry)
        {
            if (entry.rbekd != null)
            {
                entry.rbekd.Dispose();
                if (!entry.rbekd.rbfhb)
                {
                    entry.rbekd.Dispose();
                }
                entry.rbekd = null;
            }
            if (entry.rbgjc != null)
            {
                entry.rbgjc.Dispose();
                entry.rbgjc = null;
            }
            entry.rbgfp.Dispose();
            entry.rbgfp = null;
            entry = null;
        }

        /// <summary>
        /// Waits up to rbfxq for the monitor on rbfxw and throws if it is not obtained. It disposes
        /// every value, clears the dictionary, and always releases the monitor.
        /// </summary>
        private void rbgcy()
        {
            if (!Monitor.TryEnter(rbfxw, rbfxq))
                throw new Exception(tawgm.rbqwg(74032));

            try
            {
                var enumerator = rbfxw.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    enumerator.Current.Value.Dispose();
                }
                rbfxw.Clear();
            }
            finally
            {
                Monitor.Exit(rbfxw);
            }
        }

        /// <summary>
        /// Chooses rbfyc. It is rbfla when rbfwz is off, and rbgfp for quality rbgpk when rbfxa
        /// holds. When rbfxa is false, rbgpk is downgraded to rbgpj and rbfyc becomes rbfiy; any
        /// other quality gives rbfiy.
        /// </summary>
        private void rbgcz()
        {
            if (!rbfwz)
            {
                rbfyc = daoen.rbfla;
                return;
            }
            else
            {
                if (m_fontsQuality == tavvc.rbgpk)
                {
                    if (!rbfxa)
                    {
                        m_fontsQuality = tavvc.rbgpj;
                        rbfyc = daoen.rbfiy;
                        return;
                    }

                    rbfyc = daoen.rbgfp;
                    return;
                }
                else
                {
                    rbfyc = daoen.rbfiy;
                    return;
                }
            }
        }

        /// <summary>
        /// Uses rbgsk for both style and weight, and takes the cached path when no bounds are
        /// given.
        /// </summary>
        public SharpDX.DirectWrite.TextLayout rbgda(string text, tavxo font, float maxWidth = 0f, float maxHeight = 0f)
        {
            return rbgda(
                text,
                font,
                tavvt.rbgsk,
                tavvt.rbgsk,
                maxWidth,
                maxHeight
            );
        }

        /// <summary>
        /// Rebuilds a layout from a cache key's text and font, with rbgfn style and weight and no
        /// bounds.
        /// </summary>
        internal SharpDX.DirectWrite.TextLayout rbgda(tavuq key, bool cache = true)
        {
            return rbgda(
                key.rbgkf,
                key.rbgke,
                tavvt.rbgfn,
                tavvt.rbgfn,
                0f,
                0f,
                cache
            );
        }

        /// <summary>
        /// The cached path runs only when cache is true and both bounds are 0; any bound forces a
        /// new layout. A cached lookup uses a key with angle 0, Azure color and the current font
        /// quality. A new layout has underline and strikethrough applied over the whole text from
        /// the font's flags.
        /// </summary>
        public SharpDX.DirectWrite.TextLayout rbgda(
            string text,
            tavxo font,
            tavvt fontStyle,
            tavvt fontWeight,
            float maxWidth = 0f,
            float maxHeight = 0f,
            bool cache = true)
        {
            if (cache && maxWidth == 0f && maxHeight == 0f)
            {
                var localth = rbgdf(new tavuq
                {
                    rbgkf = text,
                    rbgjy = fontStyle,
                    rbgjz = fontWeight,
                    Angle = 0,
                    Color = ColorRD.Azure,
                    rbgke = font,
                    rbgjx = m_fontsQuality
                });
                // The extra native reference lets the caller dispose the returned layout while the
                // cache entry keeps its own reference.
                System.Runtime.InteropServices.Marshal.AddRef(localth.rbgfp.NativePointer);
                localth.rbgje = false;
                return localth.rbgfp;
            }
            else
            {
                // The range covers the whole text, so an empty string gives a zero-length range.
                var range = new global::SharpDX.DirectWrite.TextRange(0, text.Length);
                var format = rbgdo(font, fontStyle, fontWeight);
                var output = new global::SharpDX.DirectWrite.TextLayout(rbfwt,
                  text, format, maxWidth, maxHeight);
                if (font.rbhbu)
                    output.SetUnderline(true, range);
                if (font.rbhbv)
                    output.SetStrikethrough(true, range);
                return output;
            }
        }

        #endregion
    }
}
