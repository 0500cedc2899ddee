using System;
using System.Linq;
using ElvaRo.WPF.Charting;
using ElvaRo.RenderingDefinitions;

using SC = System.Collections.Concurrent;
using SD = System.Drawing;
using SDX = SharpDX;
using S3DLC = SharpDX_LanneRen;

using D3D = SharpDX.Direct3D;
using D3D11 = SharpDX.Direct3D11;
using D3DCompiler = SharpDX.D3DCompiler;
using SharpDX.Mathematics.Interop;
using D2D1 = SharpDX.Direct2D1;
using DW = SharpDX.DirectWrite;
using DXGI = SharpDX.DXGI;
using SharpDX;
using SharpDX_LanneRen;
using System.Windows.Interop;

using ElvaRo.WPF.Charting.Views._3D;
using ElvaRo.WPF.Charting.Views._2D;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region Intensity

        public override void RenderIntensityPolarDrawData(ref DrawData drawData, PointFloat center, float startAngle, float angleInc,
            float minAmplitude, float amplitudeInc)
        {                    
            try
            {
                DrawData11 dd = CheckDrawDataValidity(drawData);
                if (dd == null)
                    return;

                SetRenderState<D3D11.CullMode>(RenderState.CullMode, D3D11.CullMode.None);

                if (!PrepareContextForRendering(dd))
                    return;

                if(m_lastGS != null)
                {
                    m_context.GeometryShader.Set(null);
                    m_lastGS = null;
                }
                if (!ReferenceEquals(m_lastVertexShader, m_vertexShaderMultiSector))
                {
                    m_context.VertexShader.Set(m_vertexShaderMultiSector);
                    m_lastVertexShader = m_vertexShaderMultiSector;
                }
                if (!ReferenceEquals(m_lastPixelShader, m_pixelShaderPassThrough2D))
                {
                    m_context.PixelShader.Set(m_pixelShaderPassThrough2D);
                    m_lastPixelShader = m_pixelShaderPassThrough2D;
                }

                Boolean isBothSlotsEmpty;
                if (!PrepareVertexAndIndexBuffersAndRenderDrawData(dd, out isBothSlotsEmpty))
                {
                    //nothing to render.
                    return;
                }

                m_lastConstantBufferPerObjectData.MinAngle = startAngle;
                m_lastConstantBufferPerObjectData.AngleInc = angleInc;
                m_lastConstantBufferPerObjectData.MinAmplitude = minAmplitude;
                m_lastConstantBufferPerObjectData.AmplitudeInc = amplitudeInc;
                UpdateConstantBufferPerObject(
                    1.0f,
                    new PointFloat(center.X, center.Y),
                    true,
                    0,
                    1.0f,
                    true,
                    0);
                int c=0;
                if(m_currentEffect!=null)
                    m_currentEffect.GetVariableValue<int>("MultiColorLinePaletteEntryCount", ref c);

                m_bufferPerObject3D.ContourPaletteEntryCount=c;
                Update3DConstantBuffers(false);

                DrawDrawData(dd, isBothSlotsEmpty);
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region cursors
        private Vector2ColorInt[] CreateBasicCursor(PointFloat centerPoint, Shape shape, float width, float height, float angle, Int32 color1)
        {
            Vector2[] p;
            bool[] buffersVisible;
            CreateBasicCursorCommon(width, height, angle, out p, out buffersVisible);

            return GetFastColored2DVertexFor(centerPoint, shape, p, buffersVisible, color1);
        }

        private Vector2ColorInt[] CreateTailedCursor(PointFloat centerPoint, Shape shape, float width, float height, float angle, Int32 color1)
        {
            Vector2[] p;
            bool[] buffersVisible;
            CreateTailedCursorCommon(width,height,angle, out p, out buffersVisible);

            return GetFastColored2DVertexFor(centerPoint, shape, p, buffersVisible, color1);
        }
        private Vector2ColorInt[] CreateTailedActiveCursor(PointFloat centerPoint, Shape shape, float width, float height, float angle, Int32 color1)
        {
            Vector2[] p;
            bool[] buffersVisible;
            CreateTailedActiveCursorCommon(width,height,angle, out p, out buffersVisible);
            return GetFastColored2DVertexFor(centerPoint, shape, p, buffersVisible, color1);
        }

        private Vector2ColorInt[] CreateBasicActiveCursor(PointFloat centerPoint, Shape shape, float width, float height, float angle, Int32 color1)
        {
            Vector2[] p;
            bool[] buffersVisible;
            CreateBasicActiveCursorCommon(width, height, angle, out p, out buffersVisible);
            return GetFastColored2DVertexFor(centerPoint, shape, p, buffersVisible, color1);
        }
        private Vector2ColorInt[] CreateHarmonicCursor(PointFloat centerPoint, Shape pointShapeStyle, float width, float height, float angle, Int32 color1)
        {
            Vector2[] p;
            bool[] buffersVisible;
            CreateHarmonicCursorCommon(width, height, angle, out p, out buffersVisible);
            return GetFastColored2DVertexFor(centerPoint, pointShapeStyle, p, buffersVisible, color1);
        }
        private Vector2ColorInt[] CreateActiveSidebandCursor(PointFloat centerPoint, Shape pointShapeStyle, float width, float height, float angle, Int32 color1)
        {
            Vector2[] p;
            bool[] buffersVisible;
            CreateActiveSidebandCursorCommon(width, height, angle, out p, out buffersVisible);
            return GetFastColored2DVertexFor(centerPoint, pointShapeStyle, p, buffersVisible, color1);
        }
        
        private Vector2ColorInt[] CreateSidebandCursor(PointFloat centerPoint, Shape pointShapeStyle, float width, float height, float angle, Int32 color1)
        {
            Vector2[] p;
            bool[] buffersVisible;
            CreateSidebandCursorCommon(width, height, angle, out p, out buffersVisible);
            return GetFastColored2DVertexFor(centerPoint, pointShapeStyle, p, buffersVisible, color1);
        }
        private static Vector2ColorInt[] GetFastColored2DVertexFor(PointFloat centerPoint, Shape shape, SharpDX.Vector2[] aSectorVectors, bool[] isVisible, Int32 color1)
        {
            int vecCount = aSectorVectors.Length;
            int iColorTop = color1;
            Vector2ColorInt[] resultVector2 = new Vector2ColorInt[vecCount];
            int colorIndex = 0;
            for (Int32 i = 0; i < vecCount; i++)
            {
                float x = centerPoint.X + aSectorVectors[i].X;
                float y = centerPoint.Y + aSectorVectors[i].Y;

                resultVector2[colorIndex].X = x;
                resultVector2[colorIndex].Y = y;
                resultVector2[colorIndex].Color = isVisible[i] ? iColorTop : TransparentColor;
                colorIndex++;
            }
            return resultVector2;
        }
        #endregion cursors
        #region Text
        #region InitD2D()
        private void InitD2D()
        {
            if (m_bD2DEnabled == false)
                return;

            if (m_device == null || m_d2dInitOk)
            {
                throw new Exception("Initialization of D2D when the system is already initialized.");
            }

            //This loads d2d interface.
            D2D1.DebugLevel d2dDebugLevel = D2D1.DebugLevel.None;

#if DEBUG
            d2dDebugLevel = D2D1.DebugLevel.Information;
#endif

            m_d2Factory = new D2D1.Factory(SM.LimitParallelism?D2D1.FactoryType.SingleThreaded : D2D1.FactoryType.MultiThreaded, d2dDebugLevel);
            UpdateD2dDpi();

            m_dwFactory = new DW.Factory(DW.FactoryType.Shared);
            m_d2Drtp = new D2D1.RenderTargetProperties()
            {
                MinLevel = D2D1.FeatureLevel.Level_DEFAULT,
                Type = D2D1.RenderTargetType.Default,
                Usage = D2D1.RenderTargetUsage.None,
                PixelFormat = new D2D1.PixelFormat(DXGI.Format.Unknown, D2D1.AlphaMode.Premultiplied),
                DpiX = m_sizeTextDPI.Width,
                DpiY = m_sizeTextDPI.Height,
            };

            m_d2dInitOk = true;
            m_bHasD2D1 = true;

            AfterResizeD2D();
            InitTextSystem();

            m_d2dUsable = true;
        } 
        #endregion

        #region D2D / Text related methods

        private SDX.Size2F GetDesktopDpi()
        {
            if (m_d2Factory != null)
            {
                return m_d2Factory.DesktopDpi;
            }
            else
            {
                return new SDX.Size2F(96, 96);
            }
        }

        private void PreResizeD2D()
        {
            if (m_bD2DEnabled == false)
                return;
            m_d2dUsable = false;

            //release all d2d memory including the backbuffer pointer
            //NOTE: the D3D device is still valid afterwards
            DisposeItem(ref m_d2dRenderTarget);

            PreResizeText();
        }
        private void AfterResizeD2D()
        {
            if (m_bD2DEnabled == false)
                return;

            if (!m_d2dInitOk)
            {
                //No D2D initialization has been performed -> avoid unnecessarry Exception
            }
            else
            {

                if (m_backBuffer == null)
                {
                    throw new Exception("No backbuffer available, can not re-initialize D2D subsystem.");
                }

                DXGI.Surface surface = m_backBuffer.QueryInterface<DXGI.Surface>();
                try
                {
                    if (m_bHasD2D1)
                    {
                        m_d2Drtp.PixelFormat.Format = DXGI.Format.Unknown;
                        m_d2Drtp.DpiX = m_sizeTextDPI.Width;
                        m_d2Drtp.DpiY = m_sizeTextDPI.Height;

                        Exception exception;
                        m_d2dRenderTarget = CreateD2DRenderTarget(m_iCreateRenderTargetD2DIndex++, m_d2Factory, surface, m_d2Drtp, out m_bHasD2D1, out exception);
                        if (exception != null)
                        {
                            DisposeItem(ref m_d2dRenderTarget); //just in case it was partially initialized
                            EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.RequirementsNotMet, SharedExtensions.ToString(EngineMessageType.TextureCreateError), 
                                string.Format("D2D v1.1 is not installed. On Software mode LC will fall back to very slow fallback method of text rendering. This prevents the use of hardware mode. Please make sure the Platform Update is installed and D2D v 1.1 is available. Encountered exception {0}", exception), this, this, DateTime.Now);
                            if (m_bHardwareDevice)
                                throw exception;
                        }
                        if (m_bHasD2D1 && m_d2dRenderTarget != null)
                        {
                            m_d2dRenderTarget.AntialiasMode = D2D1.AntialiasMode.PerPrimitive;
                            m_d2dRenderTarget.TextAntialiasMode = D2D1.TextAntialiasMode.Cleartype;
                        }
                    }

                    AfterResizeText();
                }
                finally
                {
                    DisposeItem(ref surface);
                }

                m_d2dUsable = true;
            }
        } 

        private static bool CheckD2DSupport(D3D11.Device device)
        {
            D2D1.Factory d2dFactory = null;
            DXGI.Surface surface = null;
            D3D11.Texture2D texture = null;
            D2D1.RenderTarget rt = null;

            try
            {
                d2dFactory = new D2D1.Factory(SM.LimitParallelism?D2D1.FactoryType.SingleThreaded:D2D1.FactoryType.MultiThreaded, D2D1.DebugLevel.None);
                if (d2dFactory == null)
                    return false;
                D3D11.Texture2DDescription desc = new D3D11.Texture2DDescription()
                {
                    ArraySize = 1,
                    BindFlags = D3D11.BindFlags.RenderTarget | D3D11.BindFlags.ShaderResource,
                    CpuAccessFlags = D3D11.CpuAccessFlags.None,
                    Format = DXGI.Format.B8G8R8A8_UNorm,
                    Height = 200,
                    MipLevels = 1,
                    OptionFlags = D3D11.ResourceOptionFlags.Shared,
                    Usage = D3D11.ResourceUsage.Default,
                    Width = 200,
                    SampleDescription = new DXGI.SampleDescription(1, 0),
                };

                texture = new D3D11.Texture2D(device, desc);

                surface = texture.QueryInterface<DXGI.Surface>();
                if (surface == null)
                    return false;

                D2D1.RenderTargetProperties rtProperties = new D2D1.RenderTargetProperties()
                {
                    MinLevel = D2D1.FeatureLevel.Level_DEFAULT,
                    Type = D2D1.RenderTargetType.Default,
                    Usage = D2D1.RenderTargetUsage.None,
                    PixelFormat = new D2D1.PixelFormat(DXGI.Format.Unknown, D2D1.AlphaMode.Premultiplied),
                    DpiX = 96,
                    DpiY = 96,
                };

                Exception exception;
                bool D2Dv11Available;
                rt = CreateD2DRenderTarget(-1, d2dFactory, surface, rtProperties, out D2Dv11Available, out exception);
                if(!D2Dv11Available)
                    return false;
                if (rt == null)
                    return false;

                if (texture==null)
                    return false;

                if(exception!=null)
                    return false;


            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                DisposeItem(ref d2dFactory);
                DisposeItem(ref surface);
                DisposeItem(ref texture);
                DisposeItem(ref rt);
            }
            return true;
        }

        private static D2D1.RenderTarget CreateD2DRenderTarget(int index, D2D1.Factory d2dFactory, DXGI.Surface surface, D2D1.RenderTargetProperties rtp, out bool D2Dv11Available, out Exception exception)
        {
            D2D1.RenderTarget result = null;
            D2Dv11Available=true;
            exception = null;
            try
            {
                result = new D2D1.RenderTarget(d2dFactory, surface, rtp);
                result.Tag = "CreateD2DRenderTarget_" + index;
            }
            catch (SharpDX.SharpDXException ex)
            {
                if (ex.ResultCode.Code == unchecked((int)0x80004002)) //E_NOINTERFACE
                {
                    D2Dv11Available=false;
                }
                DisposeItem(ref result);
                exception = ex;
            }
            catch (Exception ex)
            {
                DisposeItem(ref result);
                D2Dv11Available=false;
                exception = ex;
                result = null;
            }
            return result;
        }

        private void DeInitD2D()
        {
            if (m_bD2DEnabled == false)
                return;

            m_d2dInitOk = false;
            m_d2dUsable = false;

            PreResizeD2D();

            DeInitTextSystem();


            DisposeItem(ref m_dwFactory);

            DisposeItem(ref m_d2Factory);
        }
        #endregion

        #region RenderingEngine conversions etc

        public PointFloat D2DDesktopDpi
        {
            get
            {
                if (m_d2Factory!=null)
                {
                    PointFloat p = GetDPI(m_hWindowWPFHandle);
                    if(p.X==0)
                        p = new PointFloat(m_d2Factory.DesktopDpi.Width, m_d2Factory.DesktopDpi.Height);
                    return new PointFloat(p.X, p.Y);
                }
                else
                {
                    return new PointFloat(0, 0);
                }
            }
        }

        private void UpdateD2dDpi()
        {
            if (m_d2Factory != null)
            {
                m_sizeTextDPI = this.m_bDpiAware ? new SDX.Size2F(DpiHelper.DpiXFactor * 96.0f, DpiHelper.DpiXFactor * 96.0f) : new SDX.Size2F(96.0f, 96.0f);
                m_sizeTextDpiFactor = new PointFloat(m_sizeTextDPI.Width, m_sizeTextDPI.Height)/96;
            }

            if (m_d2dUsable && m_d2dInitOk)
            {
                if (m_d2Factory == null)
                    m_sizeTextDPI = GetDPI(m_hWindowWPFHandle).ToSize2F();
                if (m_d2dRenderTarget != null)
                    m_d2dRenderTarget.DotsPerInch = m_sizeTextDPI;
                CleanupTextBuffers(true);
            }
        }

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

        #region IDebugRE interface members
        void IDebugRE.DrawDebugMark(PointFloat point, int color)
        {
            if(!m_Open)
                m_d2dRenderTarget.BeginDraw();
            using (var brush = new D2D1.SolidColorBrush(m_d2dRenderTarget, new SDX.Color4(color)))
                m_d2dRenderTarget.FillEllipse(new D2D1.Ellipse(new SDX.Vector2(ToTextDIP(point.X, true), ToTextDIP(point.Y, false)), 2, 2), brush);
            if(!m_Open)
                m_d2dRenderTarget.EndDraw();
        }

        void IDebugRE.DrawDebugLine(PointFloat from, PointFloat to, int color)
        {
            var p0 = new SDX.Vector2(ToTextDIP(from.X, true), ToTextDIP(from.Y, false));
            var p1 = new SDX.Vector2(ToTextDIP(to.X, true), ToTextDIP(to.Y, false));

            if(!m_Open)
                m_d2dRenderTarget.BeginDraw();
            using (var brush = new D2D1.SolidColorBrush(m_d2dRenderTarget, new SDX.Color4(color)))
                m_d2dRenderTarget.DrawLine(p0, p1, brush);
            if(!m_Open)
                m_d2dRenderTarget.EndDraw();
        }
        void IDebugRE.DrawDebugRectangle(PointFloat LTC, PointFloat RBC, int color)
        {
            var r = new RawRectangleF()
                {
                    Left = ToTextDIP(LTC.X, true),
                    Right = ToTextDIP(RBC.X, true),
                    Top = ToTextDIP(LTC.Y, false),
                    Bottom = ToTextDIP(RBC.Y, false)
                };
            if(!m_Open)
                m_d2dRenderTarget.BeginDraw();
            using (var brush = new D2D1.SolidColorBrush(m_d2dRenderTarget, new SDX.Color4(color)))
                m_d2dRenderTarget.DrawRectangle(r, brush);
            if(!m_Open)
                m_d2dRenderTarget.EndDraw();
        }
        void IDebugRE.DrawDebugEllipse(PointFloat center, float width, float height, float angle, int color)
        {
            var d = new SDX.Vector2(ToTextDIP(center.X, true), ToTextDIP(center.Y, false));
            float wD = ToTextDIP(width / 2, true);
            float hD = ToTextDIP(height / 2, false);

            if(!m_Open)
                m_d2dRenderTarget.BeginDraw();
            m_d2dRenderTarget.Transform = Matrix3x2.Rotation(angle, d);
            using (var brush = new D2D1.SolidColorBrush(m_d2dRenderTarget, new SDX.Color4(color)))
                m_d2dRenderTarget.DrawEllipse(new D2D1.Ellipse(d, wD, hD), brush);
            m_d2dRenderTarget.Transform = Matrix3x2.Identity;
            if(!m_Open)
                m_d2dRenderTarget.EndDraw();
        }

        bool IDebugRE.UseD3DImage
	    {
            get
            {
                return m_bD3DImageUsed;
            }
            set
            {
                m_bUseD3DImageUI = value;
            }
	    }

        #endregion //IDebugRE interface members

        #region Text subsystem

        #region TFBuffers & TFInitialization 
        private void InitTextSystem()
        {
            if (m_CleanupTimer != null)
            {
                m_CleanupTimer.Stop();
                m_CleanupTimer.Tick -= CleanupTimer_tick;
            }
            m_CleanupTimer = new System.Windows.Threading.DispatcherTimer(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    UpkeepDispatcher);
            m_CleanupTimer.Tick += CleanupTimer_tick;
            m_CleanupTimer.Interval = new TimeSpan(3000000);//TimeSpan 0.3 s
            m_CleanupTimer.Start();

            D3D11.SamplerStateDescription sampDesc = new D3D11.SamplerStateDescription()
            {
                AddressU = D3D11.TextureAddressMode.Border,
                AddressV = D3D11.TextureAddressMode.Border,
                AddressW = D3D11.TextureAddressMode.Border,
                BorderColor = new RawColor4(0, 0, 0, 0),
                ComparisonFunction = D3D11.Comparison.Never,
                Filter = D3D11.Filter.MinMagMipPoint,
                MaximumAnisotropy = 1,
                MaximumLod = 0,
                MinimumLod = 0,
                MipLodBias = 0,
            };
            sampDesc.BorderColor = new RawColor4(255, 0, 0, 255);

            if (m_TextBufferSampler != null)
                m_TextBufferSampler.Dispose();
            m_TextBufferSampler = new D3D11.SamplerState(m_device, sampDesc);


            int size = 16;

            if (m_TextColorBuffer != null)
                m_TextColorBuffer.Dispose();
            m_TextColorBuffer = new D3D11.Buffer
                (
                    m_device, 
                    size, 
                    D3D11.ResourceUsage.Dynamic, 
                    D3D11.BindFlags.ConstantBuffer, 
                    D3D11.CpuAccessFlags.Write, 
                    D3D11.ResourceOptionFlags.None, 
                    0
                );

            D3DCompiler.CompilationResult shaderByteCode = GetShaderFromResource("BasicShaders", "PSTextColor", "ps_4_0");
            if (shaderByteCode.HasErrors)
            {
                throw new Exception("Failed to compile the shader PSTextColor: '" + shaderByteCode.Message + "'. Got code " + shaderByteCode.ResultCode.ToString() + ".");
            }

            if (m_pixelShaderText != null)
                m_pixelShaderText.Dispose();
            m_pixelShaderText = new D3D11.PixelShader(m_device, shaderByteCode.Bytecode, null);
            m_pixelShaderText.DebugName = "PSTextColor";

            DisposeItem(ref shaderByteCode);

            TextFontQualityChanged();
            
            #region TF 
            if (m_BufferVertices == null)
            {
                m_BufferVertices = new TextureVector2[4];

                m_BufferTexViewDescription = new D3D11.ShaderResourceViewDescription();
                m_BufferTexViewDescription.Buffer.ElementCount = 1;
                m_BufferTexViewDescription.Buffer.ElementOffset = 0;
                m_BufferTexViewDescription.Buffer.ElementWidth = 1;
                m_BufferTexViewDescription.Format = DXGI.Format.A8_UNorm;
                m_BufferTexViewDescription.Buffer.FirstElement = 0;
                m_BufferTexViewDescription.Dimension = D3D.ShaderResourceViewDimension.Texture2D;
                m_BufferTexViewDescription.Texture2D.MipLevels = 1;
                m_BufferTexViewDescription.Texture2D.MostDetailedMip = 0;

                m_BufferBlendDesc = new D3D11.BlendStateDescription();
                m_BufferBlendDesc.AlphaToCoverageEnable = false;
                m_BufferBlendDesc.IndependentBlendEnable = true;
                m_BufferBlendDesc.RenderTarget[0].IsBlendEnabled = true;
                m_BufferBlendDesc.RenderTarget[0].SourceBlend = D3D11.BlendOption.SourceAlpha;
                m_BufferBlendDesc.RenderTarget[0].DestinationBlend = D3D11.BlendOption.InverseSourceAlpha;
                m_BufferBlendDesc.RenderTarget[0].BlendOperation = D3D11.BlendOperation.Add;
                m_BufferBlendDesc.RenderTarget[0].SourceAlphaBlend = D3D11.BlendOption.One;
                m_BufferBlendDesc.RenderTarget[0].DestinationAlphaBlend = D3D11.BlendOption.One;
                m_BufferBlendDesc.RenderTarget[0].AlphaBlendOperation = D3D11.BlendOperation.Maximum;
                m_BufferBlendDesc.RenderTarget[0].RenderTargetWriteMask = D3D11.ColorWriteMaskFlags.All;
            }
            #endregion

        }
        private void CleanupTimer_tick(object sender, EventArgs e)
        {
        }
        private void DeInitTextSystem()
        {
            if (m_CleanupTimer != null)
            {
                m_CleanupTimer.Stop();
                m_CleanupTimer.Tick -= CleanupTimer_tick;
                m_CleanupTimer = null;
            }

            CleanupTextBuffers(true);

            DisposeItem(ref m_brushWhite);

            DisposeItem(ref m_TextBrush);


            CleanupFormats();

            DisposeItem(ref m_BufferBlendStateForText);
            DisposeItem(ref m_pixelShaderText);
            DisposeItem(ref m_TextBufferSampler);
            DisposeItem(ref m_TextColorBuffer);
        }
        #endregion TFBuffers & TFInitialization 

        #region TMP
        private void PreResizeText()
        {
            DisposeItem(ref m_brushWhite);
        }
        private void AfterResizeText()
        {
            if (m_d2dRenderTarget != null)
            {
                m_d2dRenderTarget.TextAntialiasMode = m_fontsQuality.ToTextAliasMode();
                m_d2dRenderTarget.DotsPerInch = m_sizeTextDPI;
            }

            if (m_brushWhite != null)
            {
                throw new Exception("Object not null as expected.");
            }
            m_brushWhite = CreateSolidColorBrush(0xff, 0xff, 0xff, 255);
        }
        #endregion  </TMP
        #endregion
#endregion

        #region Spin lock access
        private bool GetAccessWithSpinLock(ref System.Threading.SpinLock spinLock, int retryCount = 5)
        {
            bool lockTaken = false;
            while (retryCount >= 0)
            {
                try
                {
                    spinLock.TryEnter(1, ref lockTaken);
                    if (lockTaken)
                        return lockTaken;
                }
                catch
                {
                }
                retryCount--;
            }
            return lockTaken;
        }

        private void ReleaseAccessToSpinLock(ref System.Threading.SpinLock spinLock)
        {
            spinLock.Exit();
        }
        #endregion
    }
}
