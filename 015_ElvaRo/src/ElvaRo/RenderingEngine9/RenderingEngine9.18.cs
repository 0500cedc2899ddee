using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using SharpDX.Multimedia;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using SharpDX;
using SharpDXExtensions;
using System.Threading;
using System.Drawing;
using ResultCode = SharpDX.Direct3D9.ResultCode;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// DirectX9 base implementation class for LanneRen.
    /// </summary>
    internal partial class RenderingEngine9 : RenderingEngineBase
    {
        private void UpdateVertexBuffer<T>(ref VertexBufferExt vb, T[] data) where T : struct
        {
            if (data != null && data.Length > 0)
            {
                var size = data.Length * Marshal.SizeOf(data[0]);
                if (vb != null && vb.Description.SizeInBytes != size)
                {
                    DisposeVertexBuffer(vb);
                    vb = null;
                }

                if (vb == null)
                {
                    vb = new VertexBufferExt(this, this.m_dxDevice, size,
                        SharpDX.Direct3D9.Usage.WriteOnly,
                        VertexFormat.Position | VertexFormat.Diffuse, Pool.Default);
                    var tag = new BufferExtInfo();
                    tag.SizeInBytes = size;
                    vb.Tag = tag;
                    AddVertexBufferToList(vb);
                }

                using (var stream = vb.Lock(0, size, LockFlags.Discard))
                {
                    stream.WriteRange(data);
                    vb.Unlock();
                }
            }
        }

        Matrix GetTransformMatrixForViewport()
        {
            Matrix m = m_matrixView * m_matrixProjection;
            if (m_iMarginLeft != 0 || m_iMarginTop != 0 || m_iMarginRight != 0 || m_iMarginBottom != 0)
            {
                float w = (float)m_iBackBufferW - m_iMarginLeft - m_iMarginRight;
                float h = (float)m_iBackBufferH - m_iMarginTop - m_iMarginBottom;
                m *= new Matrix(1.0f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1.0f, 0f, 
                    -2.0f * m_iMarginLeft / w, 2.0f * m_iMarginTop / h, 0f, 1f);
            }
            return m;
        }

        void SlicingDrawIndexedUserPrimitives<T, U>(PrimitiveType primitiveType, T[] vertices,
                                          U[] indices) where T : struct where U: struct
        {
            if (vertices == null || vertices.Length == 0 || indices == null || indices.Length == 0)
            {
                return;
            }

            var vertexByteSize = 0;
            if (!m_IsPrimitiveVerticesPalettedByValue)
            {
                if (vertices[0] is Colored2DVertexDirectX)
                {
                    m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
                    vertexByteSize = PreCompBasicEffectContourSteps;
                }
                else if (vertices[0] is PositionColored)
                {
                    m_dxDevice.VertexDeclaration = m_vdPositionColored;
                    vertexByteSize = 16;

                }
                else if (vertices[0] is PositionValue)
                {
                    m_dxDevice.VertexDeclaration = m_vdPositionValue;
                    vertexByteSize = 16;
                }
                else if (vertices[0] is FastNotColored2DVertex)
                {
                    m_dxDevice.VertexDeclaration = m_vdFastNotColored2DVertexNotTransformed;
                    vertexByteSize = 8;
                }
                else if (vertices[0] is NotColored2DVertexDirectX)
                {

                    m_dxDevice.VertexDeclaration = m_vdNotColored2DVertexNotTransformed;
                    vertexByteSize = 16;
                }
                else if (vertices[0] is PositionNormalColored)
                {
                    m_dxDevice.VertexDeclaration = m_vdPositionNormalColored;
                    vertexByteSize = 28;
                }
                else if (vertices[0] is PositionNormalValue)
                {
                    m_dxDevice.VertexDeclaration = m_vdPositionNormalValue;
                    vertexByteSize = PositionNormalValue.StrideSize;
                }
                else if (vertices[0] is TransformedColoredTextured)
                {
                    m_dxDevice.VertexDeclaration = m_vdTransformedColoredTextured;
                    vertexByteSize = TransformedColoredTextured.StrideSize;
                }
                else if (vertices[0] is FastPaletted2DVertexDirectX)
                {
                    m_dxDevice.VertexDeclaration = m_vdPalettedFastColored2DVertex;
                    vertexByteSize = 12;
                }
                else if (vertices[0] is NotColored2DVertexDirectX)
                {
                    m_dxDevice.VertexDeclaration = m_vdNotColored2DVertexNotTransformed;
                    vertexByteSize = 16;
                }
                else if (m_bFastVerticesSupported)
                {
                    m_dxDevice.VertexDeclaration = m_vdFastColored2DVertex;
                }
                else
                {
                    EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.FastVertexFormatIsNotSupported,
                            SharedExtensions.ToString(EngineMessageType.FastVertexFormatIsNotSupported), "Can't draw with vertices",
                            this, this, DateTime.Now);
                    return;
                }
            }

            Format indexFormat = Format.Index16;
            if (indices[0] is uint)
            {
                indexFormat = Format.Index32;
            }

            if (primitiveType == PrimitiveType.TriangleList)
            {
                var vNum = vertices.Length;
                var iNum = indices.Length;
                var primitiveSize = 3; // triangle
                if (iNum > m_iMaxVertexBufferPrimitiveCount)
                {
                    var index = 0;
                    var chunkSize = 0;
                    while (index < iNum)
                    {
                        chunkSize = iNum - index;
                        if (chunkSize > m_iMaxVertexBufferPrimitiveCount)
                        {
                            chunkSize = m_iMaxVertexBufferPrimitiveCount;
                        }

                        chunkSize -= chunkSize % primitiveSize;
                        m_dxDevice.DrawIndexedUserPrimitives(primitiveType, index, 0, 0, vNum, chunkSize / primitiveSize, indices, indexFormat, vertices);
                        index += chunkSize;
                    }
                }
                else
                {
                    m_dxDevice.DrawIndexedUserPrimitives(primitiveType, 0, vNum, indices.Length / primitiveSize, indices, indexFormat, vertices);
                }

            }
            else if (primitiveType == PrimitiveType.TriangleStrip)
            {
                var vNum = vertices.Length;
                var primitiveSize = 3; //triangle
                if (vNum > m_iMaxVertexBufferPrimitiveCount)
                {
                    var index = 0;
                    var chunkSize = 0;
                    while (index < vNum)
                    {
                        chunkSize = vNum - index;
                        if (chunkSize > m_iMaxVertexBufferPrimitiveCount)
                        {
                            chunkSize = m_iMaxVertexBufferPrimitiveCount;
                        }

                        chunkSize -= chunkSize % primitiveSize;
                        m_dxDevice.DrawIndexedUserPrimitives(primitiveType, index, chunkSize, chunkSize - 2, indices, indexFormat, vertices);
                        index += chunkSize;
                    }
                }
                else
                {
                    m_dxDevice.DrawIndexedUserPrimitives(primitiveType, 0, vNum, indices.Length - 2, indices, indexFormat, vertices);
                }
            }
        }

        #region IRenderingEngine implementation
        /// <summary>
        /// Recreates presentation parameters and device using default parameters.
        /// </summary>
        /// <param name="iWidth">Drawing area width.</param>
        /// <param name="iHeight">Drawing area height.</param>
        /// <param name="isXP">Indicates that the graphics hardware must be XP compatible.</param>
        public override void RecreateGraphicsDevice(int iWidth, int iHeight, bool isXP)
        {
            ResetDevice(iWidth, iHeight, isXP);
        }

        /// <summary>
        /// Clears the back buffer.
        /// </summary>
        /// <param name="color">Color to use for clearing.</param>
        /// <param name="depth">Z-value to use for clearing.</param>
        /// <param name="stencil">Stencil value to use for clearing.</param>
        public override void Clear(ColorRD color, float depth = 1f, int stencil = 0)
        {
            if (m_dxDevice != null)
            {
                RawColorBGRA c;
                c.A = color.A;
                c.B = color.B;
                c.G = color.G;
                c.R = color.R;
                m_dxDevice.Clear( ClearFlags.Target | ClearFlags.ZBuffer | ClearFlags.Stencil, c, depth, stencil);
            }
        }

        /// <summary>
        /// Starts the drawing frame.
        /// </summary>
        /// <param name="allowRenderTargetChanging">This parameter is meaningful for implementations that have two
        /// level frame starting i.e. DirectX and OpenGL.</param>
        public override void StartDrawingFrame(bool allowRenderTargetChanging)
        {
            m_bWTSet = false;
            m_bVMSet = false;
            m_bPMSet = false;

            try
            {                                
                if (allowRenderTargetChanging && m_bUseAuxSurface)
                {
                    m_dxDevice.SetRenderTarget(0, m_surfaceAuxRenderTarget);
                    m_dxDevice.DepthStencilSurface = m_surfaceAuxDepthStencil;
                }
                else if (allowRenderTargetChanging && m_bUseSaveSurface)
                {
                    m_dxDevice.SetRenderTarget(0, m_surfaceSaveRenderTarget);
                    m_dxDevice.DepthStencilSurface = m_surfaceSaveDepthStencil;
                }
                else if (m_bIsWPFControl)
                {
                    if (m_lastRenderStartSurface != null && !m_lastRenderStartSurface.IsDisposed) m_lastRenderStartSurface.Dispose();
                    m_lastRenderStartSurface = m_dxDevice.GetRenderTarget(0);
                    m_dxDevice.SetRenderTarget(0, m_lastRenderStartSurface);
                }
                    m_dxDevice.BeginScene();

            }
            catch (SharpDXException)
            {
                EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.RenderInvalidCall, SharedExtensions.ToString(EngineMessageType.RenderInvalidCall), "BeginScene call failed.\nAre you drawing from a thread without synchronizing it with main program thread?\nUse Invoke or BeginInvoke method.", this, this, DateTime.Now);
            }
        }

        public override void EndScene()
        {
            if (m_dxDevice != null)
                m_dxDevice.EndScene();
        }

        /// <summary>
        /// Ends the drawing frame.
        /// </summary>
        /// <param name="skipPresent">If true, indicates that Present method should not be called. This is
        /// useful only with an internal two level drawing i.e. DirectX.</param>
        public override EnumEndDrawingFrameResult EndDrawingFrame(bool skipPresent, bool errorState = false)
        {
            if (m_dxDevice != null)
            {
                if (!m_bIsWPFControl)
                {
                    if (m_bUseAuxSurface)
                    {
                        var surface = m_dxDevice.GetBackBuffer(0, 0);
                        m_dxDevice.StretchRectangle(m_surfaceAuxRenderTarget, surface, TextureFilter.None);
                        surface.Dispose();
                    }
                    else if (m_bUseSaveSurface)
                    {
                        var surface = m_dxDevice.GetBackBuffer(0, 0);
                        m_dxDevice.StretchRectangle(m_surfaceSaveRenderTarget, surface, TextureFilter.None);
                        surface.Dispose();
                    }                   
                }               

                // Note that DirectX only allows one begin-end block at a time even
                // if it's on a different render target. Hence Present and EndScene
                // are separated.
                var EndSceneResultCode = (Result)ResultCode.Success;
                try
                {
                    m_dxDevice.EndScene();
                }
                catch (SharpDXException dxex)
                {
                    #if DEBUG
                    Debug.Print("{0} EndDrawingFrame(bool) failed: {1}, resultCode: {2}", DateTime.Now.ToString(), dxex.ToString(), dxex.ResultCode.ToString());
                    #endif
                    EndSceneResultCode = (Result)dxex.ResultCode;
                }

                ++m_uiFrameCount;

                if (EndSceneResultCode == (Result)ResultCode.DeviceNotReset)
                {
                    return EnumEndDrawingFrameResult.DeviceNotReset;
                }

                if (EndSceneResultCode == (Result)ResultCode.DeviceLost)
                {
                    return EnumEndDrawingFrameResult.DeviceLost;
                }

                if (EndSceneResultCode != (Result)ResultCode.Success)
                {
                    return EnumEndDrawingFrameResult.OtherError;
                }

                try
                {
                    var PresentResultCode = (Result)ResultCode.Success;
                    try
                    {                                                
                        if (!skipPresent && !errorState)
                            m_dxDevice.Present();
                    }
                    catch (SharpDXException dxex) 
                    {
                        Debug.Print("{0} EndDrawingFrame(bool) failed: {1}, resultCode:{2}", DateTime.Now.ToString(), dxex.ToString(), dxex.ResultCode.ToString());
                        PresentResultCode = (Result)dxex.ResultCode;
                    }
                    if (m_bIsWPFControl)
                    {
                        if (m_lastRenderStartSurface != null && !m_lastRenderStartSurface.IsDisposed) m_lastRenderStartSurface.Dispose();
                    }


                    if (PresentResultCode == (Result)ResultCode.DeviceNotReset)
                    {
                        return EnumEndDrawingFrameResult.DeviceNotReset;
                    }

                    if (PresentResultCode == (Result)ResultCode.DeviceLost)
                    {
                        return EnumEndDrawingFrameResult.DeviceLost;
                    }

                    if (PresentResultCode == (Result)ResultCode.PresentOccluded)
                    {
                        return EnumEndDrawingFrameResult.WindowOccluded;
                    }

                    if (PresentResultCode == (Result)ResultCode.PresentModeChanged)
                    {
                        return EnumEndDrawingFrameResult.PresentModeChanged;
                    }

                    if (PresentResultCode != (Result)ResultCode.Success)
                    {
                        return EnumEndDrawingFrameResult.OtherError;
                    }

                    return EnumEndDrawingFrameResult.OK;
                }
                catch (Exception ex)
                {
                    Debug.Print("{0} EndDrawingFrame(bool) failed: {1}", DateTime.Now.ToString(), ex.ToString());

                    if (ex is SharpDXException)
                    {
                        SharpDXException se = ex as SharpDXException;
                        if (se.ResultCode == Result.InvalidPointer)
                        {
                            return EnumEndDrawingFrameResult.InvalidWindowHandle;
                        }
                    }

                    Result dxr = GetDeviceState();

                    if (dxr == (Result)ResultCode.DeviceNotReset)
                    {
                        return EnumEndDrawingFrameResult.DeviceNotReset;
                    }

                    if (dxr == (Result)ResultCode.DeviceLost)
                    {
                        EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.RenderDeviceIsLost, SharedExtensions.ToString(EngineMessageType.RenderDeviceIsLost), "Unable to present DirectX scene", this, this, DateTime.Now);

                        return EnumEndDrawingFrameResult.DeviceLost;
                    }

                    if (dxr.Failure)
                        System.Windows.Forms.MessageBox.Show("DX error :" + dxr.ToString() + ", code" + dxr.Code.ToString());
                }
            }
            return EnumEndDrawingFrameResult.NoDevice;
        }

        /// <summary>
        /// Returns device state or -1 if unknown.
        /// </summary>
        public override Result GetDeviceState()
        {
            Result res = new Result(-1);
            return res;
        }
        
        /// <summary>
        /// Measures string size taking into account font quality. Placement of text does not
        /// matter.
        /// </summary>
        /// <param name="text">Text content to be measured.</param>
        /// <param name="font">Font used to measure text.</param>
        /// <returns>Text size</returns>
        public override RectangleRD MeasureStringTight(string text, SharedFont font)
        {
            if (m_dxDevice == null || font == null || text == null || text.Length == 0)
            {
                return RectangleRD.Empty;
            }

            var rect = MeasureString(text, font);
            if (m_fontsQuality == FontsRenderingQuality.High)
            {
                return rect; // GDI reports correct sizes.
            }

            // for DirectX tune up height to appear to be same height as with GDI
            rect.Height = rect.Height*0.7f;
            return rect; 
        }

        private float ScalingFactor(Graphics graphics)
        {
            return 1.0f;
        }
        private float ScalingFactorFont(Graphics graphics)
        {
            return (96f / graphics.DpiX) * m_sizeDpiFactor.Width;
        }

        /// <summary>
        /// Measures string size taking into account font quality.
        /// </summary>
        /// <param name="text">Text content to be measured.</param>
        /// <param name="font">Font used to measure text.</param>
        /// <returns></returns>
        public override RectangleRD MeasureString(string text, SharedFont font)
        {
            if (m_dxDevice == null || font == null || text == null || text.Length == 0)
            {
                return RectangleRD.Empty;
            }
            if (m_fontsQuality == FontsRenderingQuality.High)
            {
                if (m_GDIMeasureOnly == null)
                {
                    
                    m_GDIMeasureOnly = Graphics.FromHwnd(m_parentHandle);
                }
                var scale = ScalingFactor(m_GDIMeasureOnly);
                var font2 = Extensions.ToPlatFont(font, ScalingFactorFont(m_GDIMeasureOnly));

                var size = m_GDIMeasureOnly.MeasureString(text, font2);
                return new RectangleRD(0.0f, 0.0f, (float)(int)((size.Width) * scale + 1), (float)(int)((size.Height) * scale + 1));
            }
            else
            {
                var sizeScaling = GetDXTextRenderingScaling();

                SharpDX.Direct3D9.Font dxfont = GetDXFont(font);
                RawRectangle rr = new RawRectangle();

                if (dxfont != null)
                {
                    m_spriteText.Transform = Matrix.Scaling(sizeScaling, sizeScaling, 0);
                    m_spriteText.Begin(SpriteFlags.AlphaBlend);
                    rr = dxfont.MeasureText(m_spriteText, text, FontDrawFlags.NoClip);
                    m_spriteText.End();
                }
                var rRect = new RectangleRD(rr.Left, rr.Top, (rr.Right-rr.Left)* sizeScaling, (rr.Bottom - rr.Top) * sizeScaling);
                return rRect;
            }
        }
  
        public override void DrawString(string text, PointFloat location, SharedFont font, ColorRD color, Alignment horizontalAlign, Alignment verticalAlign)
        {
            if (m_fontsQuality == FontsRenderingQuality.High)
            {
                DrawStringGDI(text, location, font, color, horizontalAlign, verticalAlign);
            }
            else
            {
                DrawStringDirectX(text, location, font, color, horizontalAlign, verticalAlign);
            }
        }

        /// <summary>
        /// Draws rotated and aligned text
        /// </summary>
        public override void DrawRotatedString(BatchTextDrawItem btdi)
        {
            // MEASURE THE TEXT
            if (btdi.m_rectFTextMeasured == RectangleRD.Empty && btdi.m_strText != null)
            {
                btdi.m_rectFTextMeasured = MeasureString(btdi.m_strText, btdi.m_font);
            }
            // Align
            float w = btdi.m_rectFTextMeasured.Width;
            float h = btdi.m_rectFTextMeasured.Height;
            // rotate from horizontal 0 degrees to vertical 90 degrees will be counterclockwise
            float angle = -(float)(Math.PI / 180.0 * btdi.m_dAngle); 

            Matrix m = Matrix.RotationZ(angle); 

            var coords = new[]
                {
                    new Vector2() { X = -w / 2, Y = -h/2 }, // BL
                    new Vector2() { X = w / 2, Y = -h / 2 }, // BR
                    new Vector2() { X = w / 2, Y = h / 2 },  // TR
                    new Vector2() { X = -w / 2, Y = h / 2 }, // TL
                };

            for (var i = 0; i < coords.Length; i++)
            {
                coords[i] = Vector2.TransformCoordinate(coords[i], m);
            }
            float minx, maxx, miny, maxy;

            // REARRANGE THE BOTTOM LEFT CORNER
            maxx = float.MinValue;
            minx = float.MaxValue;
            maxy = float.MinValue;
            miny = float.MaxValue;
            for (var i = 0; i < coords.Length; i++)
            {
                if (coords[i].X > maxx) maxx = coords[i].X;
                if (coords[i].X < minx) minx = coords[i].X;
                if (coords[i].Y > maxy) maxy = coords[i].Y;
                if (coords[i].Y < miny) miny = coords[i].Y;
            }

            float adjustX = 0, adjustY = 0;
            if (btdi.m_enumHorizontalAlign == Alignment.Near)
                adjustX = -maxx;
            else if (btdi.m_enumHorizontalAlign == Alignment.Far)
                adjustX = -minx;
            if (btdi.m_enumVerticalAlign == Alignment.Near)
                adjustY = -maxy;
            else if (btdi.m_enumVerticalAlign == Alignment.Far)
                adjustY = -miny;

            // ADJUST ACCORDING TO THE ALIGNMENT
            var loc = btdi.m_pnLocation;
            loc.X += adjustX;
            loc.Y += adjustY;
            DrawRotatedString(btdi.m_strText, loc, btdi.m_pnAnchor, btdi.m_font, btdi.m_color, btdi.m_dAngle, ref btdi.m_rectFTextMeasured);
        }

        /// <summary>
        /// Draws rotated string at location using angle.
        /// </summary>
        public override void DrawRotatedString(string text, PointFloat location, PointFloat anchor, SharedFont font, ColorRD color, double angle, ref RectangleRD rectTextMeasured)
        {
            if( m_fontsQuality == FontsRenderingQuality.High)
            {
                DrawRotatedStringGDI(text, location, anchor, font, color, angle, ref rectTextMeasured);
            }
            else
            {
                CreateSpriteIfNull(ref m_spriteTextBatch);
                m_spriteTextBatch.Begin(SpriteFlags.None);
                DrawRotatedStringDirectX(text, location, anchor, Alignment.Center, Alignment.Center, font, color, angle, ref rectTextMeasured, 0);
                m_spriteTextBatch.End();
                m_spriteTextBatch.Transform = Matrix.Identity;
            }
        }

        /// <summary>
        /// Creates texture on background based on palette.
        /// </summary>
        /// <param name="pixels">Array of bools that indicates that the pixel implemented by an array item should be shown with
        /// color specified by <paramref name="color"/>.</param>
        /// <param name="color">Color of the palette element.</param>
        /// <param name="targetRectangle">Size of the texture in pixels.</param>
        /// <returns></returns>
        public override int CreateTexture(bool[] pixels, ColorRD color, RectangleRD targetRectangle)
        {
            if (pixels == null)
                return -1;

            int width = (int)(targetRectangle.Width);
            int height = (int)(targetRectangle.Height);

            EnableAntiAlias(false);

            int max_j = pixels.Length;
            byte[] byts = new byte[max_j * 4];

            byte a = color.A;
            byte r = color.R;
            byte g = color.G;
            byte b = color.B;
            int col = color.ToArgb();
            
            int j;
            for (int i = 0; i < max_j; i++)
            {
                if (pixels[i])
                {
                    j = i * 4;
                    byts[j] = b;
                    byts[j+1] = g;
                    byts[j+2] = r;
                    byts[j+3] = a;
                }
            }

            int texID = CreateTexture(byts, width, height);

            return texID;
        }

        public override void SetTextureBytes(int textureID, byte[] bytes, int width, int height)
        {

            TextureUV tex;
            tex = m_TextureUVContainer.GetItem(textureID) as TextureUV;
            if (tex == null || tex.IsDisposed || tex.m_texture == null) return;
            if (bytes == null || width == 0 || height == 0) return;

            tex.ID = textureID;

            SharpDX.Direct3D9.Texture textureGPU = tex.m_texture;
            
            // Lock the GPU RAM to set the bits of texture
            if (textureGPU == null) return;
            SharpDX.DataStream ds = null;

                SharpDX.DataRectangle datarectGPU = textureGPU.LockRectangle(0, LockFlags.None, out ds);
                if (ds != null)
                {
                    int si = 0;
                    int pixelrowarrlen = width * 4; // 4 bytes per pixel
                    int gpurowarrlen = datarectGPU.Pitch;

                    if (pixelrowarrlen != gpurowarrlen)
                    {
                        int endfill = gpurowarrlen - pixelrowarrlen;
                        byte[] filler = new byte[endfill];
                        for (int r = 0; r < height; r++)
                        {
                            ds.Write(bytes, si, pixelrowarrlen);
                            ds.Write(filler, 0, endfill);
                            si += pixelrowarrlen;
                        }
                    }
                    else
                        ds.Write(bytes, 0, bytes.Length);
                    ds.Dispose();
                }
            
            // Unlock the GPU RAM, so the new texture data is available
            textureGPU.UnlockRectangle(0);
            
        }
        /// <summary>
        /// Creates texture from byte array.
        /// </summary>
        /// <param name="bytes">Image data with bytes per pixel being 4.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <returns></returns>
        public override int CreateTexture(byte[] bytes, int width, int height)
        {
            return CreateTexture(bytes, width, height, null);
        }


        unsafe int CreateTexture(byte[] bytes, int width, int height, ColorRD[] palette)
        {
            if (m_dxDevice == null || width <= 0 || height <= 0) return -1;

            TextureUV tex;
            try
            {
                float fU = 1;
                float fV = 1;
                if (m_bRequirePowerOf2TextureSize)
                {
                    var widthOferHalf = (int) Math.Pow(2, (int) Math.Ceiling(Math.Log(width, 2)));
                    var heightOverHalf = (int) Math.Pow(2, (int) Math.Ceiling(Math.Log(height, 2)));

                    if (widthOferHalf != width || heightOverHalf != height)
                    {
                        var byteCount = palette == null ? 4 : 1;
                        var resizedBytes = new byte[ byteCount*widthOferHalf* heightOverHalf];

                       
                        int x, y, toIndex, fromIndex;
                        fixed (byte* toP = resizedBytes, fromP = bytes)
                            for (x = 0; x < width; x++)
                            {
                                for (y = 0; y < height; y++)
                                {
                                    fromIndex = byteCount*(y*width + x);
                                    toIndex = byteCount*(y*widthOferHalf + x);
                                    if (byteCount == 4)
                                        *(int*) (toP + toIndex) = *(int*) (fromP + fromIndex);
                                    else
                                        toP[toIndex] = fromP[fromIndex];
                                }
                            }
                        fU = (float)width / widthOferHalf;
                        fV = (float)height / heightOverHalf;

                        width = widthOferHalf;
                        height = heightOverHalf;
                        bytes = resizedBytes;
                    }
                }

                var format = palette == null ? Format.A8R8G8B8 : Format.L8;

                if (m_bIsWPFControl)
                    tex = new TextureUV(new SharpDX.Direct3D9.Texture(m_dxDevice, width, height, 0,
                        SharpDX.Direct3D9.Usage.Dynamic, format, Pool.Default));
                else
                    tex = new TextureUV(new SharpDX.Direct3D9.Texture(m_dxDevice, width, height, 0,
                        SharpDX.Direct3D9.Usage.None, format,
                        Pool.Managed));


                tex.m_renderDevice = this;
                UpdatePalette(tex, palette);
            
                SetTextureBytes(tex.m_texture, bytes, width, height, palette);
                tex.m_fU = fU;
                tex.m_fV = fV;
            }
            catch (SharpDXException dxex)
            {
                #if DEBUG
                Debug.Print("{0} CreateTexture(byte[], int, int) failed: {1}", DateTime.Now.ToString(), dxex.ToString());
                #endif
                EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.TextureCreateError, SharedExtensions.ToString(EngineMessageType.TextureCreateError),
                            "Unable to create texture. Invalid image data or parameter?" + dxex.ToString(), this, null, DateTime.Now);
                return -1;
            }
            if (tex != null)
            {
                AddTextureToList(tex);
            }
            return m_TextureUVContainer.AddItem(tex, true);
        }


        Vector3 GetNormal(ref PositionNormalColored[] aVertex, int index)
        {
            var aV = aVertex[index].Position;
            var V1 = new Vector3(aVertex[index + 1].Position.X - aV.X, 
                aVertex[index + 1].Position.Y - aV.Y, aVertex[index + 1].Position.Z - aV.Z);
            var V2 = new Vector3(aVertex[index + 2].Position.X - aV.X, 
                aVertex[index + 2].Position.Y - aV.Y, aVertex[index + 2].Position.Z - aV.Z);
            return Vector3.Normalize(Vector3.Cross(V1, V2));
        }

        public override int CreateNewRenderTarget(int width, int height)
        {
            TextureUV tex = new TextureUV();
            MultisampleType msType = AntiAliasFactorToMultiSampleType(m_uiAntiAliasFactor);
            int msQuality = m_pp.MultiSampleQuality;

            // In DX9 this needs to be Format.A8R8G8B8 for the alpha to operate properly.
            tex.m_surface = SharpDX.Direct3D9.Surface.CreateRenderTarget(
                m_dxDevice, width, height, Format.A8R8G8B8, msType, msQuality, false);
            return m_TextureUVContainer.AddItem(tex, true);
        }

        public override int CreateRenderTargetTexture(int width, int height)
        {
            if (m_dxDevice == null || width < 1 || height < 1) return -1;

            TextureUV tex;
            try
            {
                tex =
                    new TextureUV(new SharpDX.Direct3D9.Texture(m_dxDevice, width, height, 1,
                        SharpDX.Direct3D9.Usage.RenderTarget, Format.A8R8G8B8, Pool.Default));
                tex.m_renderDevice = this;
                tex.m_iWidth = width;
                tex.m_iHeight = height;
            }
            catch (SharpDXException dxex)
            {
#if DEBUG
                Debug.Print("{0} CreateTexture(int, int) failed: {1}", DateTime.Now.ToString(), dxex.ToString());
#endif
                EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.TextureCreateError, SharedExtensions.ToString(EngineMessageType.TextureCreateError),
                            "Unable to create texture. Invalid image data or parameter?", this, null, DateTime.Now);
                return -1;
            }

            if (tex != null) AddTextureToList(tex);

            return m_TextureUVContainer.AddItem(tex, true);
        }
  

        public override void SetRenderTarget(int index, ref int texture, bool ReduceRefCount = false)
        {

            TextureUV tex = m_TextureUVContainer.GetItem(texture) as TextureUV;
            if (tex != null && m_dxDevice != null)
            {
                tex.UpdateFromObject();

                if (tex.m_surface != null)
                {
                    m_dxDevice.SetRenderTarget(index, tex.m_surface);
                }
                else if (tex.m_texture != null)
                {
                    if(tex.m_surfaceFromTexture == null || tex.m_surfaceFromTexture.IsDisposed)
                        tex.m_surfaceFromTexture = tex.m_texture.GetSurfaceLevel(0);
                    if (tex.m_surfaceFromTexture != null)
                    {
                        m_dxDevice.SetRenderTarget(index, tex.m_surfaceFromTexture);                       
                    }
                }

            }
            if (ReduceRefCount)
            {
                m_TextureUVContainer.DisposeItem(texture);
                texture = -1;
            }
        }


        /// <summary>
        /// Attempts to find and return max value for anti-alias level.
        /// </summary>
        /// <returns></returns>
        public override Lazy<uint> MaxAntiAliasLevel()
        {
            return new Lazy<uint>(() =>
            {
                int mq;
                uint maxMultisample = Math.Max(m_uiAntiAliasFactor, 1u);
                while (IsDeviceMultiSampleOK(Format.D16, Format.A8R8G8B8, (MultisampleType)(maxMultisample *= 2), out mq, m_D3D)) ;
                maxMultisample /= 2;
                return maxMultisample; //D3DMULTISAMPLE_n_SAMPLES (where n is a number from 2 to 16)
            });
        }

        #endregion
    }
}
