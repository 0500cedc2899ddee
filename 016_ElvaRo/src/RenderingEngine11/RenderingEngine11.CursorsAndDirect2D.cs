/*
 * Draws polar intensity data, builds colored vertices for cursors, and runs the
 * Direct2D/DirectWrite layer used for text and debug drawing in a Direct3D 11 engine. InitD2D
 * creates the factories and stores render target properties. AfterResizeD2D then binds a Direct2D
 * render target to the back buffer surface, and InitTextSystem sets up the timer, sampler, color
 * constant buffer, text pixel shader and blend description. Around a resize, PreResizeD2D releases
 * the render target and white brush and AfterResizeD2D rebuilds them, while DeInitD2D tears
 * everything down. The flags m_d2dInitOk and m_d2dUsable record whether setup has run and whether
 * the render target currently exists.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;

using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct2D1;
using SharpDX.Direct2D1.Effects;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DirectWrite;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;

using DototRGBColor = System.Windows.Media.Color;
using Ellipse = SharpDX.Direct2D1.Ellipse;
using GlyphRun = SharpDX.DirectWrite.GlyphRun;
using WinDrawing = System.Drawing;
using WinForms = System.Windows.Forms;
using PixelFormat = SharpDX.Direct2D1.PixelFormat;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using BlendOption = SharpDX.Direct3D11.BlendOption;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        /// <summary>
        /// Draws drawData as angular sectors around center, with the polar mapping set by
        /// startAngle/angleInc and minAmplitude/amplitudeInc. Shaders are bound only when they
        /// differ from the m_last* cache, which skips redundant Set calls. Any exception ends the
        /// call without drawing, and nothing is rethrown.
        /// </summary>
        public override void RenderIntensityPolarDrawData(ref DrawData drawData, PointFloat center, float startAngle, float angleInc, float minAmplitude, float amplitudeInc)
        {
            try
            {
                // A null result means drawData cannot be drawn by this engine, so the method
                // returns before touching device state.
                DrawData11 drawData11 = CheckDrawDataValidity(drawData);
                if (drawData11 == null)
                    return;

                // Culling is turned off, so triangles of either winding order are rasterised.
                SetRenderState(RenderState.CullMode, CullMode.None);
                if (!PrepareContextForRendering(drawData11))
                    return;

                // A geometry shader left bound by an earlier draw would sit in this pipeline, so
                // it is unbound and the cache is cleared to match.
                if (m_lastGS != null)
                {
                    m_context.GeometryShader.Set(null);
                    m_lastGS = null;
                }

                // The multi-sector vertex shader is bound here, and the cache field is updated so
                // the next call can skip the Set.
                if (m_lastVertexShader != m_vertexShaderMultiSector)
                {
                    m_context.VertexShader.Set(m_vertexShaderMultiSector);
                    m_lastVertexShader = m_vertexShaderMultiSector;
                }

                {
                    // The pass-through 2D pixel shader follows the same compare-then-set pattern
                    // against m_lastPixelShader.
                    if (m_lastPixelShader != m_pixelShaderPassThrough2D)
                    {
                        m_context.PixelShader.Set(m_pixelShaderPassThrough2D);
                        m_lastPixelShader = m_pixelShaderPassThrough2D;
                    }
                }

                // Vertex and index buffers are bound before the constants are written. bDataIs3D
                // is carried through to DrawDrawData at the end.
                if (!PrepareVertexAndIndexBuffersAndRenderDrawData(drawData11, out bool bDataIs3D))
                    return;

                // The four polar parameters are written into the cached per-object struct ahead of
                // the UpdateConstantBufferPerObject call, so they are in place when it runs with
                // the center point.
                m_lastConstantBufferPerObjectData.MinAngle = startAngle;
                m_lastConstantBufferPerObjectData.AngleInc = angleInc;
                m_lastConstantBufferPerObjectData.MinAmplitude = minAmplitude;
                m_lastConstantBufferPerObjectData.AmplitudeInc = amplitudeInc;

                UpdateConstantBufferPerObject(1, new PointFloat(center.X, center.Y), true, 0, 1, true);

                // paletteCount stays 0 when no effect is current, and that 0 is what goes into
                // ContourPaletteEntryCount.
                int paletteCount = 0;
                if (m_currentEffect != null)
                    m_currentEffect.GetVariableValue("MultiColorLinePaletteEntryCount", ref paletteCount);

                m_bufferPerObject3D.ContourPaletteEntryCount = paletteCount;

                // calculations would be an overkill here since we don't have 3D anyway,
                // so we always consider 2D when updating cb:s
                Update3DConstantBuffers(false);

                // The draw uses the shaders, buffers and constants prepared by all the steps
                // above, so it must stay last.
                DrawDrawData(drawData11, bDataIs3D);
            }
            catch (Exception e) {}
        }

        #region Cursors

        // Used by all basic cursors, which don't implement any special configuration.
        private Vector2ColorInt[] CreateBasicCursor(PointFloat centerPoint, Shape shape, float width, float height, float angle, int color1)
        {
            CreateBasicCursorCommon(width, height, angle, out Vector2[] aSectorVectors, out bool[] isVisible);
            return GetFastColored2DVertexFor(centerPoint, shape, aSectorVectors, isVisible, color1);
        }

        // Used by all tailed cursors, which don't implement any special tail configuration.
        private Vector2ColorInt[] CreateTailedCursor(PointFloat centerPoint, Shape shape, float width, float height, float angle, int color1)
        {
            CreateTailedCursorCommon(width, height, angle, out Vector2[] aSectorVectors, out bool[] vertvisblity);
            return GetFastColored2DVertexFor(centerPoint, shape, aSectorVectors, vertvisblity, color1);
        }

        // Used solely for the Tailed Active cursor
        private Vector2ColorInt[] CreateTailedActiveCursor(PointFloat centerPoint, Shape shape, float width, float height, float angle, int color1)
        {
            CreateTailedActiveCursorCommon(width, height, angle, out Vector2[] aSectorVectors, out bool[] vertvisblity);
            return GetFastColored2DVertexFor(centerPoint, shape, aSectorVectors, vertvisblity, color1);
        }

        /// <summary>
        /// Same pattern as the other cursor builders: the active variant's common routine fills
        /// sector vectors and visibility flags, and these are then placed around centerPoint.
        /// </summary>
        private Vector2ColorInt[] CreateBasicActiveCursor(PointFloat centerPoint, Shape shape, float width, float height, float angle, int color1)
        {
            CreateBasicActiveCursorCommon(width, height, angle, out Vector2[] aSectorVectors, out bool[] vertvisblity);
            return GetFastColored2DVertexFor(centerPoint, shape, aSectorVectors, vertvisblity, color1);
        }

        /// <summary>
        /// Builds the harmonic cursor from CreateHarmonicCursorCommon's vectors and visibility
        /// flags.
        /// </summary>
        private Vector2ColorInt[] CreateHarmonicCursor(PointFloat centerPoint, Shape pointShapeStyle, float width, float height, float angle, int color1)
        {
            CreateHarmonicCursorCommon(width, height, angle, out Vector2[] aSectorVectors, out bool[] vertvisblity);
            return GetFastColored2DVertexFor(centerPoint, pointShapeStyle, aSectorVectors, vertvisblity, color1);
        }

        /// <summary>
        /// Builds the active sideband cursor from CreateActiveSidebandCursorCommon's vectors and
        /// visibility flags.
        /// </summary>
        private Vector2ColorInt[] CreateActiveSidebandCursor(PointFloat centerPoint, Shape pointShapeStyle, float width, float height, float angle, int color1)
        {
            CreateActiveSidebandCursorCommon(width, height, angle, out Vector2[] aSectorVectors, out bool[] vertvisblity);
            return GetFastColored2DVertexFor(centerPoint, pointShapeStyle, aSectorVectors, vertvisblity, color1);
        }

        /// <summary>
        /// Builds the sideband cursor from CreateSidebandCursorCommon's vectors and visibility
        /// flags.
        /// </summary>
        private Vector2ColorInt[] CreateSidebandCursor(PointFloat centerPoint, Shape pointShapeStyle, float width, float height, float angle, int color1)
        {
            CreateSidebandCursorCommon(width, height, angle, out Vector2[] aSectorVectors, out bool[] vertvisblity);
            return GetFastColored2DVertexFor(centerPoint, pointShapeStyle, aSectorVectors, vertvisblity, color1);
        }

        // aSectorVectors and isVisible arrays must be the same length
        private static Vector2ColorInt[] GetFastColored2DVertexFor(PointFloat centerPoint, Shape shape,
            Vector2[] aSectorVectors, bool[] isVisible, int color1)
        {
            // One vertex is produced per sector vector, so the output length equals
            // aSectorVectors.Length. A zero-length input yields an empty array.
            int sectors = aSectorVectors.Length;
            int cLeft = color1;

            Vector2ColorInt[] vertices = new Vector2ColorInt[sectors];

            // i and indx advance together, so vertex i always comes from sector i.
            int i = 0;
            for (int indx = 0; indx < sectors; indx++)
            {
                // Each sector vector is an offset from the centre. For example, centre (10,20)
                // with vector (3,-4) gives the vertex (13,16).
                float x = centerPoint.X + aSectorVectors[indx].X;
                float y = centerPoint.Y + aSectorVectors[indx].Y;
                vertices[i].X = x;
                vertices[i].Y = y;
                // Hidden sectors keep their position but take TransparentColor, so the vertex
                // count and ordering stay fixed whatever the visibility.
                vertices[i].Color = isVisible[indx] ? cLeft : TransparentColor;
                i++;
            }

            return vertices;
        }
        #endregion
        #region Direct2D


        #region misc.

        /// <summary>
        /// Returns the DPI of the WPF window handle when GetDPI reports a non-zero X, and otherwise
        /// the Direct2D factory's desktop DPI. Before the factory exists it returns (0,0).
        /// </summary>
        public PointFloat D2DDesktopDpi
        {
            get
            {
                PointFloat pfDpi = new PointFloat();

                if (m_d2Factory != null)
                {
                    pfDpi = GetDPI(m_hWindowWPFHandle);
                    // An X of 0 from GetDPI is taken as no answer, and the factory's desktop DPI
                    // is used instead.
                    if (pfDpi.X == 0)
                        pfDpi = new PointFloat(m_d2Factory.DesktopDpi.Width, m_d2Factory.DesktopDpi.Height);

                    PointFloat rv = new PointFloat(pfDpi.X, pfDpi.Y);
                    return rv;
                }

                PointFloat pf = new PointFloat(0f, 0f);
                return pf;
            }
        }

        /// <summary>
        /// Recomputes the text DPI and its ratio to 96, then pushes the DPI to the render target
        /// once Direct2D is initialised and usable.
        /// </summary>
        private void UpdateD2dDpi()
        {
            if (m_d2Factory != null)
            {
                // Both axes use DpiXFactor. With a factor of 1.5 the text DPI is 144×144, and
                // m_sizeTextDpiFactor becomes (1.5,1.5). When not DPI-aware it stays at 96, giving
                // a factor of 1.
                m_sizeTextDPI = m_bDpiAware
                    ? new Size2F(DpiHelper.DpiXFactor * 96f, DpiHelper.DpiXFactor * 96f)
                    : new Size2F(96f, 96f);
                m_sizeTextDpiFactor = new PointFloat(m_sizeTextDPI.Width, m_sizeTextDPI.Height) / 96f;
            }

            // Runs only after InitD2D or AfterResizeD2D has completed. Cached text buffers are
            // cleared through CleanupTextBuffers(true) after the render target receives the new
            // DPI.
            if (m_d2dUsable && m_d2dInitOk)
            {
                // Without a factory the DPI is read from the window handle instead.
                // m_sizeTextDpiFactor is not recomputed on this path.
                if (m_d2Factory == null)
                    m_sizeTextDPI = GetDPI(m_hWindowWPFHandle).ToSize2F();

                if (m_d2dRenderTarget != null)
                    m_d2dRenderTarget.DotsPerInch = m_sizeTextDPI;

                CleanupTextBuffers(true);
            }
        }

        /// <summary>
        /// Sets up Direct2D and DirectWrite on top of the existing Direct3D device. It does nothing
        /// when m_bD2DEnabled is false, and it throws if the device is missing or Direct2D is
        /// already initialised.
        /// </summary>
        private void InitD2D()
        {
            if (!m_bD2DEnabled)
                return;

            if (m_device == null || m_d2dInitOk)
                throw new Exception("Initialization of D2D when the system is already initialized.");

            DebugLevel debugLevel = DebugLevel.None;

            // create factory.
            var factoryType = SM.LimitParallelism ? SharpDX.Direct2D1.FactoryType.SingleThreaded : SharpDX.Direct2D1.FactoryType.MultiThreaded;
            // When SM.LimitParallelism is set a single-threaded factory is created, and otherwise
            // a multithreaded one.
            m_d2Factory = new SharpDX.Direct2D1.Factory(
                factoryType,
                debugLevel);
            // UpdateD2dDpi must run after the factory exists so that m_sizeTextDPI is filled
            // before the properties copy it below.
            UpdateD2dDpi();

            // init direct write
            m_dwFactory = new SharpDX.DirectWrite.Factory(SharpDX.DirectWrite.FactoryType.Shared);
            // The properties are kept in a field so that AfterResizeD2D can reuse them for every
            // render target it recreates.
            m_d2Drtp = new RenderTargetProperties();
            m_d2Drtp.MinLevel         = SharpDX.Direct2D1.FeatureLevel.Level_DEFAULT;
            m_d2Drtp.Type             = RenderTargetType.Default;
            m_d2Drtp.Usage            = RenderTargetUsage.None;
            // Format.Unknown lets Direct2D take the pixel format of the surface it is bound to.
            // Premultiplied alpha is requested.
            m_d2Drtp.PixelFormat      = new PixelFormat(Format.Unknown, SharpDX.Direct2D1.AlphaMode.Premultiplied);
            m_d2Drtp.DpiX             = m_sizeTextDPI.Width;
            m_d2Drtp.DpiY             = m_sizeTextDPI.Height;
            

            // m_d2dInitOk must be true before AfterResizeD2D, which returns early otherwise.
            // m_bHasD2D1 starts true so that the first render target creation is attempted.
            m_d2dInitOk = true;
            m_bHasD2D1 = true;

           AfterResizeD2D();
            InitTextSystem();

            // The layer is marked usable only after the render target and text system are in
            // place.
            m_d2dUsable = true;
        }

        /// <summary>
        /// Falls back to 96×96 when no Direct2D factory has been created.
        /// </summary>
        private Size2F GetDesktopDpi()
        {
            if (m_d2Factory == null)
                return new Size2F(96f, 96f);

            return m_d2Factory.DesktopDpi;
        }

        /// <summary>
        /// First half of the resize pair: it marks Direct2D unusable and disposes the render target
        /// and the brush that depends on it. AfterResizeD2D rebuilds them.
        /// </summary>
        private void PreResizeD2D()
        {
            if (!m_bD2DEnabled)
                return;

            m_d2dUsable = false;

            DisposeItem(ref m_d2dRenderTarget);
            PreResizeText();

        }

        /// <summary>
        /// Second half of the resize pair: it binds a new Direct2D render target to the current
        /// back buffer. It needs m_d2dInitOk and a non-null back buffer, and throws when the back
        /// buffer is missing.
        /// </summary>
        private void AfterResizeD2D()
        {
            if (!m_bD2DEnabled)
                return;

            if (!m_d2dInitOk)
                return;

            if (m_backBuffer == null)
                throw new Exception("No backbuffer available, can not re-initialize D2D subsystem.");

            

            // The surface reference obtained here is released in the finally block whether or not
            // creation succeeds.
            var surface = m_backBuffer.QueryInterface<Surface>();

            try
            {

                // Once a creation attempt has set m_bHasD2D1 to false, later resizes skip render
                // target creation. The text system is still refreshed and the layer is still
                // marked usable.
                if (m_bHasD2D1)
                {
                    m_d2Drtp.PixelFormat.Format = Format.Unknown;
                    m_d2Drtp.DpiX = m_sizeTextDPI.Width;
                    m_d2Drtp.DpiY = m_sizeTextDPI.Height;

                    Exception exception;
                    // The index increments on every attempt and ends up in the render target's
                    // Tag. The out parameter overwrites m_bHasD2D1 with the outcome.
                    m_d2dRenderTarget = CreateD2DRenderTarget(
                        m_iCreateRenderTargetD2DIndex++,
                        m_d2Factory,
                        surface, 
                        m_d2Drtp, 
                        out m_bHasD2D1, 
                        out exception);
                    // On failure, any partly created target is disposed and a warning is emitted.
                    // A hardware device rethrows the exception, while other devices carry on with
                    // no render target.
                    if (exception != null)
                    {
                        DisposeItem(ref m_d2dRenderTarget);
                        EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.RequirementsNotMet,
                            SharedExtensions.ToString(EngineMessageType.TextureCreateError),
                            string.Format("D2D v1.1 is not installed. On Software mode LC will fall back to very slow fallback method of text rendering. This prevents the use of hardware mode. Please make sure the Platform Update is installed and D2D v 1.1 is available. Encountered exception {0}", exception),
                            this, this, DateTime.Now);

                        if (m_bHardwareDevice)
                        {
                            throw exception;
                        }
                    }
                    // Per-primitive antialiasing and ClearType text are applied only when a render
                    // target was actually created.
                    if (m_bHasD2D1 && m_d2dRenderTarget != null)
                    {
                        m_d2dRenderTarget.AntialiasMode           = AntialiasMode.PerPrimitive;
                        m_d2dRenderTarget.TextAntialiasMode       = SharpDX.Direct2D1.TextAntialiasMode.Cleartype;
                    }
                }
                // AfterResizeText checks for a null render target itself, so it runs on the
                // failure path as well.
                AfterResizeText();
            }
            finally
            {
                DisposeItem(ref surface);
            }
            m_d2dUsable = true;
        }

        /// <summary>
        /// Probes whether Direct2D can draw into a texture from this device. It uses a throwaway
        /// factory and a 200×200 shared BGRA texture, and every object is disposed in the finally
        /// block. It returns true only when creation succeeds with no exception and v1.1 is
        /// reported available.
        /// </summary>
        private static bool CheckD2DSupport(SharpDX.Direct3D11.Device device)
        {
            SharpDX.Direct2D1.Factory d2Factory = null;
            Surface surface = null;
            SharpDX.Direct3D11.Texture2D tex = null;
            RenderTarget rt = null;

            try
            {
                var facoryType = SM.LimitParallelism ? SharpDX.Direct2D1.FactoryType.SingleThreaded : SharpDX.Direct2D1.FactoryType.MultiThreaded;
                d2Factory = new SharpDX.Direct2D1.Factory(facoryType, DebugLevel.None);
                if (d2Factory == null)
                    return false;

                Texture2DDescription texDesc = new Texture2DDescription()
                {
                    ArraySize = 1,
                    BindFlags = SharpDX.Direct3D11.BindFlags.RenderTarget | SharpDX.Direct3D11.BindFlags.ShaderResource,
                    CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.None,
                    Format = Format.B8G8R8A8_UNorm,
                    Height = 200,
                    MipLevels = 1,
                    OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.Shared,
                    Usage = SharpDX.Direct3D11.ResourceUsage.Default,
                    Width = 200,
                    SampleDescription = new SampleDescription(1, 0),

                };         
                tex = new SharpDX.Direct3D11.Texture2D(device, texDesc);

                surface = tex.QueryInterface<Surface>();

                if (surface == null)
                    return false;


                RenderTargetProperties d2dRtp = new RenderTargetProperties()
                {
                    MinLevel = SharpDX.Direct2D1.FeatureLevel.Level_DEFAULT,
                    Type = RenderTargetType.Default,
                    Usage = RenderTargetUsage.None,
                    PixelFormat = new PixelFormat(Format.Unknown, SharpDX.Direct2D1.AlphaMode.Premultiplied),
                    DpiX = 96,
                    DpiY = 96,
                };

                bool d2dv11Available;
                Exception tmpException;
                // The index is -1, which gives the probe target the tag
                // "CreateD2DRenderTarget_-1".
                rt = CreateD2DRenderTarget(-1, d2Factory, surface, d2dRtp, out d2dv11Available, out tmpException);
                if (!d2dv11Available)
                    return false;

                if (rt == null)
                    return false;

                if (tex == null)
                    return false;

                if (tmpException != null)
                    return false;
            }
            catch (Exception e)
            {
                // Any exception during the probe, including one from texture creation, counts as
                // no support.
                return false;
            }
            finally
            {
                DisposeItem(ref d2Factory);
                DisposeItem(ref surface);
                DisposeItem(ref tex);
                DisposeItem(ref rt);
            }

            return true;
        }

        /// <summary>
        /// Wraps render target creation so that it never throws. On failure it returns null and
        /// hands the exception back through the out parameter, with D2Dv11Available saying whether
        /// the failure is tied to the v1.1 path.
        /// </summary>
        private static RenderTarget CreateD2DRenderTarget(int index, SharpDX.Direct2D1.Factory d2dFactory, Surface surface, RenderTargetProperties rtp, out bool D2Dv11Available, out Exception exception)
        {
            RenderTarget rt = null;
            D2Dv11Available = true;
            exception = null;

            try
            {
                rt = new RenderTarget(d2dFactory, surface, rtp);
                // The tag records the creation attempt. For example, index 3 gives
                // "CreateD2DRenderTarget_3".
                rt.Tag = "CreateD2DRenderTarget_" + index;
            }
            catch (SharpDXException sdx)
            {
                // Only a SharpDXException with this result code clears D2Dv11Available. Other
                // SharpDX failures leave it true while still reporting the exception.
                if (sdx.ResultCode.Code == unchecked((int)0x80004002))
                { D2Dv11Available = false; }//This descriptor not supported on D2D v1.0

                DisposeItem(ref rt);
                exception = sdx;
            }
            catch (Exception e)
            {
                // Any non-SharpDX failure is treated as v1.1 being unavailable.
                DisposeItem(ref rt);
                D2Dv11Available = false;
                exception = e;
                rt = null;
            }

            return rt;
        }

        /// <summary>
        /// Clears both flags first, then releases resources in dependency order: the render target
        /// and brush via PreResizeD2D, then the text system, then the DirectWrite and Direct2D
        /// factories.
        /// </summary>
        private void DeInitD2D()
        {
            if (!m_bD2DEnabled)
                return;

            m_d2dInitOk = false;
            m_d2dUsable = false;
            PreResizeD2D();
            DeInitTextSystem();
            DisposeItem(ref m_dwFactory);
            DisposeItem(ref m_d2Factory);
        }

        #endregion

        #region drawing

        /// <summary>
        /// Each debug draw opens and closes its own BeginDraw/EndDraw pair only when m_Open is
        /// false. Otherwise it draws into the batch that is already open. Pixel coordinates are
        /// converted to DIPs first.
        /// </summary>
        void IDebugRE.DrawDebugMark(PointFloat point, int color)
        {
            if (!m_Open)
            {
                m_d2dRenderTarget.BeginDraw();
            }
            using (var brush = new SharpDX.Direct2D1.SolidColorBrush(m_d2dRenderTarget, new Color4(color)))
            {
                // Draws a filled dot with a 2 DIP radius. The brush is created and disposed on
                // every call.
                m_d2dRenderTarget.FillEllipse(new Ellipse(new Vector2(ToTextDIP(point.X, true), ToTextDIP(point.Y, false)), 2f, 2f), brush);
            }
            if (!m_Open)
            {
                m_d2dRenderTarget.EndDraw();
            }
        }

        /// <summary>
        /// Draws a one-DIP-wide line between the two converted points.
        /// </summary>
        void IDebugRE.DrawDebugLine(PointFloat from, PointFloat to, int color)
        {
            Vector2 from2 = new Vector2(ToTextDIP(from.X, true), ToTextDIP(from.Y, false));
            Vector2 to2 = new Vector2(ToTextDIP(to.X, true), ToTextDIP(to.Y, false));
            if (!m_Open)
            {
                m_d2dRenderTarget.BeginDraw();
            }
            using (var brush = new SharpDX.Direct2D1.SolidColorBrush(m_d2dRenderTarget, new Color4(color)))
            {
                m_d2dRenderTarget.DrawLine(from2, to2, brush);
            }
            if (!m_Open)
            {
                m_d2dRenderTarget.EndDraw();
            }
        }

        /// <summary>
        /// LTC and RBC are used as the left-top and right-bottom corners, each converted to DIPs on
        /// its own axis.
        /// </summary>
        void IDebugRE.DrawDebugRectangle(PointFloat LTC, PointFloat RBC, int color)
        {
            RawRectangleF rect = new RawRectangleF
            {
                Left = ToTextDIP(LTC.X, true),
                Right = ToTextDIP(RBC.X, true),
                Top = ToTextDIP(LTC.Y, false),
                Bottom = ToTextDIP(RBC.Y, false)
            };
            if (!m_Open)
            {
                m_d2dRenderTarget.BeginDraw();
            }
            using (var brush = new SharpDX.Direct2D1.SolidColorBrush(m_d2dRenderTarget, new Color4(color)))
            {
                m_d2dRenderTarget.DrawRectangle(rect, brush);
            }
            if (!m_Open)
            {
                m_d2dRenderTarget.EndDraw();
            }
        }

        /// <summary>
        /// Draws an ellipse outline rotated by angle around its centre. width and height are full
        /// extents, so the radii are half of each, converted per axis.
        /// </summary>
        void IDebugRE.DrawDebugEllipse(PointFloat center, float width, float height, float angle, int color)
        {
            Vector2 center2 = new Vector2(ToTextDIP(center.X, true), ToTextDIP(center.Y, false));
            float radiusX = ToTextDIP(width / 2f, true);
            float radiusY = ToTextDIP(height / 2f, false);
            if (!m_Open)
            {
                m_d2dRenderTarget.BeginDraw();
            }
            // Matrix3x2.Rotation takes radians and pivots at center2. The transform is reset to
            // identity afterwards so that later drawing on this target is not rotated.
            m_d2dRenderTarget.Transform = Matrix3x2.Rotation(angle, center2);
            using (var brush = new SharpDX.Direct2D1.SolidColorBrush(m_d2dRenderTarget, new Color4(color)))
            {
                m_d2dRenderTarget.DrawEllipse(new Ellipse(center2, radiusX, radiusY), brush);
            }
            m_d2dRenderTarget.Transform = Matrix3x2.Identity;
            if (!m_Open)
            {
                m_d2dRenderTarget.EndDraw();
            }
        }

        /// <summary>
        /// Reading returns m_bD3DImageUsed, while assigning stores the value in m_bUseD3DImage.
        /// </summary>
        bool IDebugRE.UseD3DImage
        {
            get
            {
                return m_bD3DImageUsed;
            }
            set
            {
                m_bUseD3DImage = value;
            }
        }
        #endregion

        #endregion

    #region text


        /// <summary>
        /// Prepares the Direct3D side of text rendering. Device resources are disposed and
        /// recreated on every call, while the buffer descriptions are built only on the first call.
        /// </summary>
        private void InitTextSystem()
        {
            // The previous timer is stopped and unhooked before being replaced, so repeated
            // initialisation does not leave several timers firing the handler.
            if (m_CleanupTimer != null)
            {
                m_CleanupTimer.Stop();
                m_CleanupTimer.Tick -= CleanupTimer_tick;
            }

            // The timer runs on UpkeepDispatcher every 300 ms.
            m_CleanupTimer = new DispatcherTimer(DispatcherPriority.Normal, UpkeepDispatcher);
            m_CleanupTimer.Tick += CleanupTimer_tick;
            m_CleanupTimer.Interval = TimeSpan.FromMilliseconds(300);
            m_CleanupTimer.Start();

            // Border addressing with a transparent border and point filtering mean that samples
            // outside the texture read as fully transparent and texels are never blended with
            // their neighbours.
            SamplerStateDescription sampDesc = new SamplerStateDescription
            {
                AddressU = TextureAddressMode.Border,
                AddressV = TextureAddressMode.Border,
                AddressW = TextureAddressMode.Border,
                BorderColor = new RawColor4(0, 0, 0, 0),
                ComparisonFunction = Comparison.Never,
                Filter = SharpDX.Direct3D11.Filter.MinMagMipPoint,
                MaximumAnisotropy = 1,
                MaximumLod = 0,
                MinimumLod = 0,
                MipLodBias = 0
            };
            DisposeItem(ref m_TextBufferSampler);
            m_TextBufferSampler = new SharpDX.Direct3D11.SamplerState(m_device, sampDesc);

            // Four floats make 16 bytes, which meets the Direct3D 11 rule that constant buffer
            // sizes are multiples of 16. Dynamic usage with CPU write access lets the text color
            // be rewritten by mapping.
            int size = (Marshal.SizeOf(typeof(float))) * 4;
            DisposeItem(ref m_TextColorBuffer);
            m_TextColorBuffer = new SharpDX.Direct3D11.Buffer(m_device,
                size,
                SharpDX.Direct3D11.ResourceUsage.Dynamic,
                SharpDX.Direct3D11.BindFlags.ConstantBuffer,
                SharpDX.Direct3D11.CpuAccessFlags.Write,
                SharpDX.Direct3D11.ResourceOptionFlags.None, 0);

            // Compiles the PSTextColor entry point from the BasicShaders resource for shader model
            // 4.0. A compile error throws with the compiler message and result code.
            CompilationResult vsccTexturedResultRay = GetShaderFromResource("BasicShaders", "PSTextColor", "ps_4_0");
            if (vsccTexturedResultRay.HasErrors)
                throw new Exception("Failed to compile the shader PSTextColor: '" + vsccTexturedResultRay.Message + "'. Got code " + vsccTexturedResultRay.ResultCode + ".");
            // The old shader is disposed before replacement so that re-initialisation does not
            // leak it. The compilation result is released once its bytecode has been used.
            DisposeItem(ref m_pixelShaderText);
            m_pixelShaderText = new PixelShader(m_device, vsccTexturedResultRay.Bytecode, null);

            m_pixelShaderText.DebugName = "PSTextColor";
            DisposeItem(ref vsccTexturedResultRay);

            TextFontQualityChanged();



            // Runs only when m_BufferVertices is null, so these descriptions are built once and
            // reused. DeInitTextSystem does not reset them.
            if (m_BufferVertices == null)
            {// Initialize only once.

                // Buffered text rendering: vertices always text quad.
                m_BufferVertices = new TextureVector2[4];

                m_BufferTexViewDescription = new ShaderResourceViewDescription();
                m_BufferTexViewDescription.Buffer.ElementCount = 1;
                m_BufferTexViewDescription.Buffer.ElementOffset = 0;
                m_BufferTexViewDescription.Buffer.ElementWidth = 1;
                // The view reads the text texture as a single 8-bit alpha channel, one 2D mip
                // level.
                m_BufferTexViewDescription.Format = SharpDX.DXGI.Format.A8_UNorm;
                m_BufferTexViewDescription.Buffer.FirstElement = 0;
                m_BufferTexViewDescription.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;
                m_BufferTexViewDescription.Texture2D.MipLevels = 1;
                m_BufferTexViewDescription.Texture2D.MostDetailedMip = 0;


                m_BufferBlendDesc = new BlendStateDescription();
                m_BufferBlendDesc.AlphaToCoverageEnable = false;
                m_BufferBlendDesc.IndependentBlendEnable = true;
                m_BufferBlendDesc.RenderTarget[0].IsBlendEnabled = true;
                // Color is blended as src·srcAlpha + dst·(1−srcAlpha). For example, red 1 at alpha
                // 0.25 over red 0 gives 0.25.
                m_BufferBlendDesc.RenderTarget[0].SourceBlend = BlendOption.SourceAlpha;
                m_BufferBlendDesc.RenderTarget[0].DestinationBlend = BlendOption.InverseSourceAlpha;
                m_BufferBlendDesc.RenderTarget[0].BlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
                // Alpha takes the maximum of source and destination. For example, source alpha
                // 0.25 over destination alpha 0.8 stays at 0.8.
                m_BufferBlendDesc.RenderTarget[0].SourceAlphaBlend = BlendOption.One;
                m_BufferBlendDesc.RenderTarget[0].DestinationAlphaBlend = BlendOption.One;
                m_BufferBlendDesc.RenderTarget[0].AlphaBlendOperation = SharpDX.Direct3D11.BlendOperation.Maximum;

                m_BufferBlendDesc.RenderTarget[0].RenderTargetWriteMask = ColorWriteMaskFlags.All;

            }

        }

        private void CleanupTimer_tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Tears down everything InitTextSystem and the text path create. The timer field is set to
        /// null, so a later InitTextSystem builds a fresh one.
        /// </summary>
        private void DeInitTextSystem()
        {
            if (m_CleanupTimer != null)
            {
                m_CleanupTimer.Stop();
                m_CleanupTimer.Tick -= CleanupTimer_tick;
                m_CleanupTimer = null;
            }

            CleanupTextBuffers(true);

            // Dispose color brushes.
            DisposeItem(ref m_brushWhite);
            DisposeItem(ref m_TextBrush);

            CleanupFormats();
            DisposeItem(ref m_BufferBlendStateForText);
            DisposeItem(ref m_pixelShaderText);
            DisposeItem(ref m_TextBufferSampler);
            DisposeItem(ref m_TextColorBuffer);
        }

        /// <summary>
        /// The white brush is the only text resource tied to the render target, so it is the only
        /// one released across a resize.
        /// </summary>
        private void PreResizeText()
        {
            // Dispose render target dependent resources.
            DisposeItem(ref m_brushWhite);
        }

        /// <summary>
        /// Reapplies font antialiasing and DPI to a new render target and recreates the white
        /// brush. It throws if the brush still exists, so PreResizeText, or the initial null state,
        /// must come first.
        /// </summary>
        private void AfterResizeText()
        {
            if (m_d2dRenderTarget != null)
            {
                // Reapplies the antialias mode from m_fontsQuality, overriding the ClearType mode
                // that AfterResizeD2D just set.
                m_d2dRenderTarget.TextAntialiasMode = m_fontsQuality.ToTextAliasMode();
                m_d2dRenderTarget.DotsPerInch = m_sizeTextDPI;
            }

            if (m_brushWhite != null)
                throw new Exception("Object not null as expected.");

            m_brushWhite = CreateSolidColorBrush(255, 255, 255, 255);
        }


        # region Text D2D Units <--> Pixel Conversions
        /// <summary>
        /// These conversions scale between pixels and text DIPs using m_sizeTextDpiFactor, which
        /// UpdateD2dDpi keeps current. The Xdirection flag picks which axis of the factor is
        /// applied.
        /// </summary>
        private RectangleRD ToTextDip(RectangleRD src)
        {
            return src.ToDip(m_sizeTextDpiFactor);
        }

        private RectangleRD ToTextPix(RectangleRD src)
        {
            return src.ToPix(m_sizeTextDpiFactor);
        }

        private float ToTextPix(float src, bool Xdirection)
        {
            return src.ToPix(m_sizeTextDpiFactor, Xdirection);
        }

        private float ToTextDIP(float src, bool Xdirection)
        {
            return src.ToDIP(m_sizeTextDpiFactor, Xdirection);
        }
        #endregion 

        /// <summary>
        /// Tries to take the lock with a 1 ms timeout per attempt, making retryCount+1 attempts (6
        /// with the default). Exceptions from TryEnter are swallowed and the next attempt is made.
        /// It returns true as soon as the lock is held, so the caller must call
        /// ReleaseAccessToSpinLock only after a true result.
        /// </summary>
        private bool GetAccessWithSpinLock(ref SpinLock spinLock, int retryCount = 5)
        {
            bool bLockWasTaken = false;
            for (; 0 <= retryCount; retryCount--)
            {
                try
                {
                    spinLock.TryEnter(1, ref bLockWasTaken);
                    if (bLockWasTaken)
                        return bLockWasTaken;
                }
                catch { }
            }

            return bLockWasTaken;
        }

        /// <summary>
        /// SpinLock is a struct, so it must be passed by ref; releasing a copy would not release
        /// the caller's lock.
        /// </summary>
        private void ReleaseAccessToSpinLock(ref SpinLock spinLock)
        {
            spinLock.Exit();
        }
        #endregion
    }
}
