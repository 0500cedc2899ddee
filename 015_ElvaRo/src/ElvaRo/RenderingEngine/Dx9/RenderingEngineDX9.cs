/*
 * Implements drawing for a Direct3D9 device held in rbeph: clearing, scene begin and end,
 * presenting, text measuring and drawing, texture and render-target creation, and drawing
 * checkmarks and rectangles. A frame runs InitForRendering (choose the target, BeginScene), then
 * the draw calls, then Present, which copies any offscreen surface to the back buffer, ends the
 * scene and presents. Present turns Direct3D result codes into EngineCode values. Text goes
 * through GDI when m_fontsQuality is Superior and through Direct3D fonts and sprites otherwise.
 * Textures are registered with RenderProviderAgent and later found by the index it returns.
 * m_bIsWPFControl changes the target handling and the texture pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Windows;
using System.Windows.Threading;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Charts;
using ElvaRo.WPF.Charting.Axes;

using System.Drawing.Imaging;
using System.Drawing;
using SharpDX.Direct3D9;
using SharpDX;
using System.Windows.Interop;

namespace ElvaRo.RenderingEngine.DX9
{
    partial class RenderingEngineDX9 : RenderingEngineBase
    {
        /// <summary>
        /// Does nothing when rbeph is null. Otherwise it clears the color target, depth buffer and
        /// stencil buffer in one device call.
        /// </summary>
        public override void Clear(ColorRD color, float zValue = 1.0f, int stencilValue = 0)
        {
            if (rbeph != null)
            {
                // Each channel is copied by name, so the BGRA layout of the SharpDX struct does
                // not have to match ColorRD's field order.
                SharpDX.Mathematics.Interop.RawColorBGRA ddcolor = new SharpDX.Mathematics.Interop.RawColorBGRA();
                ddcolor.A = color.A;
                ddcolor.B = color.B;
                ddcolor.G = color.G;
                ddcolor.R = color.R;

                // The depth default of 1.0 and the stencil default of 0 apply unless the caller
                // passes other values.
                rbeph.Clear(SharpDX.Direct3D9.ClearFlags.Target | SharpDX.Direct3D9.ClearFlags.ZBuffer | SharpDX.Direct3D9.ClearFlags.Stencil, ddcolor, zValue, stencilValue);
            }
        }
        /// <summary>
        /// Prepares one frame: resets three flags, binds the target for the current mode and begins
        /// the scene. A SharpDXException anywhere in this sequence is reported as a warning and not
        /// rethrown, so the caller carries on even though no scene was begun.
        /// </summary>
        public override void InitForRendering(bool bReCreateThreadedRendering)
        {
            // These flags are cleared before the target setup, so they start false for the frame
            // even when BeginScene later fails.
            rbemm = false;
            rbemk = false;
            rbeml = false;

            try
            {
                // When threaded rendering is being recreated, the aux surface pair is checked
                // before the save surface pair. Each pair rebinds both color target 0 and the
                // depth-stencil surface.
                if (bReCreateThreadedRendering && this.m_bUseAuxSurface)
                {
                    this.rbeph.SetRenderTarget(0, rbepb);
                    this.rbeph.DepthStencilSurface = rbepc;
                }
                else if (bReCreateThreadedRendering && this.m_bUseSaveSurface)
                {
                    this.rbeph.SetRenderTarget(0, rbepd);
                    this.rbeph.DepthStencilSurface = rbepe;
                }
                else if (m_bIsWPFControl == true)
                {
                    // The WPF branch runs only when neither recreated-surface branch matched. The
                    // reference to target 0 from the previous frame is disposed before a new one
                    // is fetched, so only one is held at a time; Present also disposes it after
                    // presenting.
                    if (this.rbeqf != null && this.rbeqf.IsDisposed == false)
                    {
                        this.rbeqf.Dispose();
                    }
                    // The current target 0 is fetched and set again, so rbeqf holds a reference
                    // that Present can release.
                    rbeqf = rbeph.GetRenderTarget(0);
                    this.rbeph.SetRenderTarget(0, rbeqf);
                }

                // Reached on every path, including when no branch above changed the target.
                this.rbeph.BeginScene();
            }
            catch (SharpDX.SharpDXException)
            {
                // The exception is converted into an engine message with severity Warning; the
                // resource string supplies the text.
                this.Message(WPF.Charting.MessageSeverity.Warning, WPF.Charting.EngineMessageType.RenderInvalidCall, EnumHelper.GetDescription<WPF.Charting.EngineMessageType>(WPF.Charting.EngineMessageType.RenderInvalidCall), StringTable.GetResourceString(32566), this, this, DateTime.Now);
            }
        }

        /// <summary>
        /// Ends the scene without presenting; does nothing when rbeph is null.
        /// </summary>
        public override void RenderEnd()
        {
            if (this.rbeph != null)
            {
                this.rbeph.EndScene();
            }
        }
        /// <summary>
        /// Finishes a frame and reports the outcome as an EngineCode. With no device it returns
        /// Unknown. Failures of EndScene and Present are caught and their result codes are mapped.
        /// An InvalidPointer error from the rest of the sequence gives
        /// MultiThreadingExclusvivityCollision. Any other exception is resolved through
        /// CheckDeviceState.
        /// </summary>
        public override EngineCode Present(bool bMultiThreaded, bool avoidPresent = false)
        {
            if (this.rbeph != null)
            {
                if (m_bIsWPFControl == false)
                {
                    // Outside WPF the frame is drawn into an offscreen surface, and here it is
                    // copied onto back buffer 0. The aux surface takes priority over the save
                    // surface. TextureFilter.None copies without filtering. The back buffer
                    // reference is disposed right after the copy because GetBackBuffer returns a
                    // new reference each time.
                    if (m_bUseAuxSurface)
                    {
                        Surface backbufferSurface = rbeph.GetBackBuffer(0, 0);
                        this.rbeph.StretchRectangle(rbepb, backbufferSurface, TextureFilter.None);
                        backbufferSurface.Dispose();
                    }
                    else if (m_bUseSaveSurface)
                    {
                        Surface backbufferSurface = rbeph.GetBackBuffer(0, 0);
                        this.rbeph.StretchRectangle(rbepd, backbufferSurface, TextureFilter.None);
                        backbufferSurface.Dispose();
                    }
                }
                // Starts as Success, so an EndScene that returns without throwing falls through to
                // the Present stage.
                SharpDX.Result result = SharpDX.Direct3D9.ResultCode.Success;
                try
                {
                    this.rbeph.EndScene();
                }
                catch (SharpDXException eEndScene)
                {
                    result = eEndScene.ResultCode;
                }
                // Incremented on every call that gets here, including frames whose EndScene
                // failed.
                m_uiFrameCount++;

                // An EndScene failure returns at once and Present is never attempted.
                // DeviceNotReset maps to DeviceNeedsReset, DeviceLost maps to DeviceIsLost, and
                // any other failure maps to Failed.
                if (result == SharpDX.Direct3D9.ResultCode.DeviceNotReset)
                {
                    return EngineCode.DeviceNeedsReset;
                }
                else if (result == SharpDX.Direct3D9.ResultCode.DeviceLost)
                {
                    return EngineCode.DeviceIsLost;
                }
                else if (result != SharpDX.Direct3D9.ResultCode.Success)
                {
                    return EngineCode.Failed;
                }

                try
                {
                    result = SharpDX.Direct3D9.ResultCode.Success;
                    try
                    {
                        // In multithreaded mode, or when avoidPresent is set, Present is skipped.
                        // The disposal and mapping below still run, so such calls return Ok.
                        if (bMultiThreaded == false && avoidPresent == false)
                        {
                            this.rbeph.Present();
                        }
                    }
                    catch (SharpDXException ePresent)
                    {
                        result = ePresent.ResultCode;
                    }

                    // Releases the target 0 reference taken in InitForRendering's WPF branch. This
                    // runs whether Present succeeded, failed or was skipped.
                    if (this.m_bIsWPFControl && this.rbeqf != null && this.rbeqf.IsDisposed == false)
                    {
                        this.rbeqf.Dispose();
                    }

                    // Present adds two codes that EndScene is not checked for: PresentOccluded and
                    // PresentModeChanged.
                    if (result == SharpDX.Direct3D9.ResultCode.DeviceNotReset)
                    {
                        return EngineCode.DeviceNeedsReset;
                    }
                    else if (result == SharpDX.Direct3D9.ResultCode.DeviceLost)
                    {
                        return EngineCode.DeviceIsLost;
                    }
                    else if (result == SharpDX.Direct3D9.ResultCode.PresentOccluded)
                    {
                        return EngineCode.PresentOccluded;
                    }
                    else if (result == SharpDX.Direct3D9.ResultCode.PresentModeChanged)
                    {
                        return EngineCode.PresentModeChanged;
                    }
                    else if (result != SharpDX.Direct3D9.ResultCode.Success)
                    {
                        return EngineCode.Failed;
                    }

                    return EngineCode.Ok;
                }
                catch (Exception ePresentOther)
                {
                    // Present's own SharpDXException is caught above, so this catches exceptions
                    // from the surrounding steps. An InvalidPointer result code is reported as a
                    // multithreading collision without querying the device.
                    if (ePresentOther is SharpDXException && (ePresentOther as SharpDXException).ResultCode == SharpDX.Result.InvalidPointer)
                    {
                        return EngineCode.MultiThreadingExclusvivityCollision;
                    }
                    // The device state returned by CheckDeviceState picks the code. A lost device
                    // also posts a warning message. Any other failed state shows a message box
                    // with the result text and its numeric code, then falls through to Unknown.
                    result = CheckDeviceState();
                    if (result == SharpDX.Direct3D9.ResultCode.DeviceNotReset)
                    {
                        return EngineCode.DeviceNeedsReset;
                    }
                    else if (result == SharpDX.Direct3D9.ResultCode.DeviceLost)
                    {
                        this.Message(WPF.Charting.MessageSeverity.Warning, WPF.Charting.EngineMessageType.RenderDeviceIsLost, EnumHelper.GetDescription<WPF.Charting.EngineMessageType>(WPF.Charting.EngineMessageType.RenderDeviceIsLost), StringTable.GetResourceString(32442), this, this, DateTime.Now);
                        return EngineCode.DeviceIsLost;
                    }
                    else if (result.Failure == true)
                    {
                        System.Windows.Forms.MessageBox.Show(StringTable.GetResourceString(32346) + result.ToString() + StringTable.GetResourceString(32333) + result.Code.ToString());
                    }
                }
            }
            // Reached when rbeph is null, or after the message-box path above.
            return EngineCode.Unknown;
        }
        /// <summary>
        /// Returns a Result built from -1. Because that code is negative, its Failure flag is set.
        /// </summary>
        public override SharpDX.Result CheckDeviceState()
        {
            return new SharpDX.Result(-1);
        }
        /// <summary>
        /// Returns Empty for a null device, font or text, or for an empty string. In Superior mode
        /// the helper's size is returned unchanged. In other modes only the height is scaled by
        /// 0.7, so a measured height of 20 becomes 14 while the width is kept.
        /// </summary>
        public override RectangleRD MeasureString(string text, Font2RD font)
        {
            if (rbeph == null || font == null || text == null || text.Length == 0)
            {
                return RectangleRD.Empty;
            }

            RectangleRD rectTar = MeasureStringHelper(text, font);
            if (m_fontsQuality == FontsQuality.Superior)
            {
                return rectTar;
            }
            else
            {
                rectTar.Height *= 0.7f;
                return rectTar;
            }
        }

        /// <summary>
        /// Returns the constant 1, so MeasureStringHelper's GDI path leaves measured sizes
        /// unscaled.
        /// </summary>
        private float CalcFontScaleFactorWidth(Graphics g)
        {
            return 1.0f;
        }
        /// <summary>
        /// Scales the GDI font size by 96 over the horizontal DPI, times the Width part of
        /// m_sizeDpiFactor. For example, DpiX 120 and a factor of 1 give 96 / 120 = 0.8.
        /// </summary>
        private float CalcFontScaleFactorHeight(Graphics g)
        {
            return (96) / (float)g.DpiX * m_sizeDpiFactor.Width;
        }

        /// <summary>
        /// Returns Empty on the same inputs as MeasureString. In Superior mode it measures with a
        /// GDI Graphics for the parent window, using a System.Drawing font scaled for DPI. In other
        /// modes it measures with the Direct3D font from CalcFont through the sprite rbemy, then
        /// scales the size by CalcFontScale.
        /// </summary>
        public override RectangleRD MeasureStringHelper(string text, Font2RD font)
        {
            if (rbeph == null || font == null || text == null || text.Length == 0)
            {
                return RectangleRD.Empty;
            }
            if (this.m_fontsQuality == FontsQuality.Superior)
            {
                // The Graphics is created from m_parentHandle on first use and cached in rbepo for
                // later calls.
                if (rbepo == null)
                {
                    rbepo = System.Drawing.Graphics.FromHwnd(m_parentHandle);
                }

                float scale = CalcFontScaleFactorWidth(rbepo);
                System.Drawing.Font drSysFont = SysFontHelper.CalcSysDrawingFont(font, CalcFontScaleFactorHeight(rbepo));
                SizeF size = rbepo.MeasureString(text, drSysFont);
                // Each dimension gets one pixel added and is then truncated. A width of 37.4 gives
                // 38, and a width of exactly 37.0 also gives 38.
                return new RectangleRD(0, 0, (int)(size.Width * scale + 1), (int)(size.Height * scale + 1));
            }
            else
            {
                float fontScale = CalcFontScale();

                SharpDX.Direct3D9.Font ddFont = CalcFont(font);
                SharpDX.Mathematics.Interop.RawRectangle rectTar = new SharpDX.Mathematics.Interop.RawRectangle();
                if (ddFont != null)
                {
                    // The sprite transform is set to the font scale before Begin, and Begin and
                    // End bracket the measurement.
                    rbemy.Transform = SharpDX.Matrix.Scaling(fontScale, fontScale, 0.0f);
                    rbemy.Begin(SpriteFlags.AlphaBlend);
                    rectTar = ddFont.MeasureText(rbemy, text, FontDrawFlags.NoClip);
                    rbemy.End();
                }

                // When CalcFont returns null, the rectangle stays all zeros and the result is
                // empty. Only the width and height are multiplied by fontScale; Left and Top are
                // kept. For example, a measured width of 50 at fontScale 1.25 gives 62.5.
                return new RectangleRD(rectTar.Left, rectTar.Top, ((rectTar.Right - rectTar.Left) * fontScale), ((rectTar.Bottom - rectTar.Top) * fontScale));
            }
        }
        /// <summary>
        /// Superior mode draws through GDI and returns; every other mode uses the Direct3D text
        /// path.
        /// </summary>
        public override void DrawText(string text, PointFloat at, Font2RD font, ColorRD color, Alignment alignmentHorizontal, Alignment alignmentVertical)
        {
            if (this.m_fontsQuality == FontsQuality.Superior)
            {
                this.DrawTextGDI(text, at, font, color, alignmentHorizontal, alignmentVertical);
                return;
            }

            DrawTextD3d(text, at, font, color, alignmentHorizontal, alignmentVertical);
        }

        /// <summary>
        /// Measures the text on demand and caches the result in BoundsPre, so later draws of the
        /// same object skip measuring. It then rotates a width-by-height box centered on the origin
        /// and uses the box's rotated extents to move the origin for the requested alignment.
        /// </summary>
        public override void DrawText(TransformedText text)
        {
            if (text.BoundsPre == RectangleRD.Empty && text.Text != null)
            {
                text.BoundsPre = MeasureStringHelper(text.Text, text.Font);
            }

            float width = text.BoundsPre.Width;
            float height = text.BoundsPre.Height;

            // The angle is given in degrees. It is converted to radians and negated before
            // building the Z rotation.
            SharpDX.Matrix m0 = SharpDX.Matrix.RotationZ(-(float)(Math.PI / 180.0 * text.m_dAngle));

            SharpDX.Vector2[] locations = new SharpDX.Vector2[4];
            locations[0].X = -width / 2;
            locations[0].Y = -height / 2;
            locations[1].X = width / 2;
            locations[1].Y = -height / 2;
            locations[2].X = width / 2;
            locations[2].Y = height / 2;
            locations[3].X = -width / 2;
            locations[3].Y = height / 2;

            for (int i = 0; i < 4; i++)
            {
                locations[i] = SharpDX.Vector2.TransformCoordinate(locations[i], m0);
            }

            // Starting at the opposite extremes lets the first corner replace all four values.
            float maxX = float.MinValue;
            float minX = float.MaxValue;
            float maxY = float.MinValue;
            float minY = float.MaxValue;

            for (int i = 0; i < 4; i++)
            {
                if (locations[i].X > maxX)
                {
                    maxX = locations[i].X;
                }
                if (locations[i].X < minX)
                {
                    minX = locations[i].X;
                }
                if (locations[i].Y > maxY)
                {
                    maxY = locations[i].Y;
                }
                if (locations[i].Y < minY)
                {
                    minY = locations[i].Y;
                }
            }

            float x = 0;
            float y = 0;
            // Near moves the origin back by the rotated box's maximum and Far by its minimum;
            // Center and any other value leave it in place. For example, width 100, height 20 and
            // angle 0 give x extents of ±50, so Near gives x = -50 and Far gives x = +50. At 90
            // degrees the x extents become ±10, so Near gives x = -10.
            if (text.AlignmentHorizontal == Alignment.Near)
            {
                x = -maxX;
            }
            else if (text.AlignmentHorizontal == Alignment.Far)
            {
                x = -minX;
            }
            if (text.AlignmentVertical == Alignment.Near)
            {
                y = -maxY;
            }
            else if (text.AlignmentVertical == Alignment.Far)
            {
                y = -minY;
            }

            PointFloat org = text.Origin;
            org.X += x;
            org.Y += y;

            // BoundsPre is passed by ref so the drawing overload can update the cached bounds.
            DrawText(text.Text, org, text.RotationCenter, text.Font, text.m_color, text.m_dAngle, ref text.BoundsPre);
        }

        /// <summary>
        /// Superior mode draws through GDI. Otherwise one text is drawn through the sprite rbena,
        /// prepared by SetupSpriteForD3DText. Custom alignment is passed because callers such as
        /// the TransformedText overload have already applied the alignment to at.
        /// </summary>
        public override void DrawText(string text, ElvaRo.RenderingDefinitions.PointFloat at, ElvaRo.RenderingDefinitions.PointFloat rotationCenter, Font2RD font, ColorRD color, double angle, ref RectangleRD bounds)
        {
            if (this.m_fontsQuality == FontsQuality.Superior)
            {
                this.DrawTextGDI(text, at, rotationCenter, font, color, angle, ref bounds);
                return;
            }

            SetupSpriteForD3DText(ref rbena);
            rbena.Begin(SpriteFlags.None);
            DrawTextD3dHelper(text, at, rotationCenter, Alignment.Custom, Alignment.Custom, font, color, angle, ref bounds, 0f);
            rbena.End();
            // The sprite transform is reset so a rotation set for this text does not carry into
            // later uses of rbena.
            rbena.Transform = SharpDX.Matrix.Identity;
        }

        /// <summary>
        /// Builds a 4-byte-per-pixel image from a mask of booleans and registers it through
        /// AddPixels, returning its index or -1. Set pixels get the color and clear pixels stay all
        /// zero. Width and height come from the truncated rectangle size. ClearTextures(false) runs
        /// before the texture is created.
        /// </summary>
        public override int AddCheckmarkTexture(bool[] checkmarkPixels, ColorRD color, RectangleRD rect)
        {
            if (checkmarkPixels == null)
            {
                return -1;
            }

            int width = (int)rect.Width;
            int height = (int)rect.Height;

            ClearTextures(false);
            int total = checkmarkPixels.Length;
            byte[] pixels = new byte[total * 4];
            // The channel bytes are read before PreMultiply runs, so the bytes written below are
            // the color's values as passed in.
            byte a = color.A, r = color.R, g = color.G, b = color.B;
            color.PreMultiply();
            for (int i = 0; i < total; ++i)
            {
                if (checkmarkPixels[i])
                {
                    // Pixel i occupies bytes 4i to 4i+3, so pixel 3 fills bytes 12 to 15.
                    int pixelIndex = 4 * i;
                    //B,G,R,A order
                    pixels[pixelIndex] = b; pixels[pixelIndex + 1] = g; pixels[pixelIndex + 2] = r; pixels[pixelIndex + 3] = a;
                }
            }

            return AddPixels(pixels, width, height);
        }

        /// <summary>
        /// Copies tightly packed 4-byte rows into level 0 of a registered texture. It returns
        /// without writing when the index has no live Direct3D texture, when pixels is null, or
        /// when either dimension is zero.
        /// </summary>
        public override void ModifyTexturePixels(int index, byte[] pixels, int rectWidth, int rectHeight)
        {
            TextureInfo info = RenderProviderAgent.GetTexture(index) as TextureInfo;
            if (info == null || info.Disposed || info.pDDTexture == null)
            {
                return;
            }
            if (pixels == null || rectWidth == 0 || rectHeight == 0)
            {
                return;
            }

            info.RenderProviderIndex = index;
            SharpDX.Direct3D9.Texture ds = info.pDDTexture;
            if (ds == null)
            {
                return;
            }

            DataStream g;
            // Every successful lock is followed by the UnlockRectangle at the end, whether or not
            // a stream was returned.
            DataRectangle lr = ds.LockRectangle(0, LockFlags.None, out g);
            if (g != null)
            {
                int rectSize = 4 * rectWidth;
                int idx = 0;

                int lockRowSize = lr.Pitch;
                // When the locked row pitch differs from 4 × width, each row is written and then
                // padded with zeros up to the pitch. For example, width 10 gives 40-byte rows, and
                // a pitch of 64 adds 24 zero bytes per row. When they match, the whole array is
                // written in one call.
                if (rectSize != lockRowSize)
                {
                    int toFill = lockRowSize - rectSize;
                    byte[] empties = new byte[toFill];
                    for (int i = 0; i < rectHeight; ++i)
                    {
                        g.Write(pixels, idx, rectSize);
                        g.Write(empties, 0, toFill);
                        idx += rectSize;
                    }
                }
                else
                {
                    g.Write(pixels, 0, pixels.Length);
                }
                g.Dispose();
            }
            ds.UnlockRectangle(0);
        }
        /// <summary>
        /// A null color array selects the 4-byte A8R8G8B8 path of the private overload.
        /// </summary>
        public override int AddPixels(byte[] pixels, int width, int height)
        {
            return AddPixels(pixels, width, height, null);
        }
        /// <summary>
        /// Creates a texture from raw pixels, fills it and registers it, returning the new index.
        /// It returns -1 for a null device, a non-positive size or a creation error. When pixelArr
        /// is supplied, each pixel is one byte and the format is L8; otherwise each pixel is 4
        /// bytes in A8R8G8B8.
        /// </summary>
        private int AddPixels(byte[] pixels, int width, int height, ElvaRo.RenderingDefinitions.ColorRD[] pixelArr)
        {
            if (rbeph == null || width <= 0 || height <= 0)
            {
                return -1;
            }
            TextureInfo info = null;
            try
            {
                float scaleX = 1, scaleY = 1;
                // When rbenz is set, the size is padded up to powers of two. The image sits in the
                // top-left corner and the rest stays zero. ScaleCoord records the used fraction:
                // 100×30 pads to 128×32, giving scale factors 0.78125 and 0.9375. Sizes that are
                // already powers of two, such as 64, are left unchanged.
                if (rbenz)
                {
                    int newWidth = (int)Math.Pow(2, (int)Math.Ceiling((Math.Log((double)width, 2))));
                    int newHeight = (int)Math.Pow(2, (int)Math.Ceiling((Math.Log((double)height, 2))));
                    if (newWidth != width || newHeight != height)
                    {
                        int byteInPixel = pixelArr == null ? 4 : 1;
                        byte[] realPixels = new byte[byteInPixel * newWidth * newHeight];

                        int realPixelIndex = 0;
                        int idx = 0;
                        unsafe
                        {

                            fixed (byte* realPixelsPtr = realPixels)
                            {
                                fixed (byte* rectBoundsPtr = pixels)
                                {

                                    // Source rows are width pixels apart and destination rows are
                                    // newWidth pixels apart. A 4-byte pixel is moved as one int
                                    // through the pinned pointers.
                                    for (int xx = 0; xx < width; ++xx)
                                    {
                                        for (int yy = 0; yy < height; ++yy)
                                        {
                                            idx = byteInPixel * (yy * width + xx);
                                            realPixelIndex = byteInPixel * (yy * newWidth + xx);
                                            if (byteInPixel == 4)
                                                *((int*)(realPixelsPtr + realPixelIndex)) = *((int*)(rectBoundsPtr + idx));
                                            else
                                                realPixelsPtr[realPixelIndex] = rectBoundsPtr[idx];
                                        }
                                    }
                                }
                            }
                        }

                        scaleX = (float)width / (float)newWidth;
                        scaleY = (float)height / (float)newHeight;

                        width = newWidth;
                        height = newHeight;

                        pixels = realPixels;
                    }
                }

                var format = pixelArr == null ? Format.A8R8G8B8 : Format.L8;

                // A WPF control gets a dynamic texture in the default pool. Otherwise the texture
                // uses the managed pool with no usage flags. A level count of 0 asks Direct3D9 for
                // a full mip chain.
                if (this.m_bIsWPFControl == true)
                {
                
                    info = new TextureInfo(new Texture(rbeph, width, height, 0, Usage.Dynamic, format, Pool.Default));
                }
                else
                {
                    info = new TextureInfo(new Texture(rbeph, width, height, 0, Usage.None, format, Pool.Managed));
                }

                info.m_pRenderProvider = this;
                // The texture is registered before its pixels are written by the overload that
                // takes the texture itself. The scale factors are stored after the write.
                RegisterTexture(info, pixelArr);
                ModifyTexturePixels(info.pDDTexture, pixels, width, height, pixelArr);
                info.ScaleCoordX = scaleX;
                info.ScaleCoordY = scaleY;
            }
            catch (SharpDXException ex)
            {
                this.Message(WPF.Charting.MessageSeverity.Warning, WPF.Charting.EngineMessageType.TextureCreateError, EnumHelper.GetDescription<WPF.Charting.EngineMessageType>(WPF.Charting.EngineMessageType.TextureCreateError), StringTable.GetResourceString(32354) + ex.ToString(), this, null, DateTime.Now);
                return -1;
            }
            // Every created texture is passed to PointerLostTexture before it is added to
            // RenderProviderAgent.
            if (info != null)
            {
                PointerLostTexture(info);
            }
            return RenderProviderAgent.Add(info, true);
        }

        #region 3d models
        /// <summary>
        /// Returns the unit normal of the triangle at index, index+1 and index+2, as the cross
        /// product of the two edges from the first vertex. For example, (0,0,0), (1,0,0) and
        /// (0,1,0) give (0,0,1). The caller must ensure index+2 is within the array.
        /// </summary>
        private SharpDX.Vector3 GetNormal(ref VerticesInGroups[] vertexArray, int index)
        {
            Vector3 v0 = vertexArray[index].Vertex;
            Vector3 v1 = new Vector3(vertexArray[index + 1].Vertex.X - v0.X,
                vertexArray[index + 1].Vertex.Y - v0.Y,
                vertexArray[index + 1].Vertex.Z - v0.Z);

            Vector3 v2 = new Vector3(vertexArray[index + 2].Vertex.X - v0.X,
                vertexArray[index + 2].Vertex.Y - v0.Y,
                vertexArray[index + 2].Vertex.Z - v0.Z);

            return Vector3.Normalize(Vector3.Cross(v1, v2));

        }
        #endregion

        #region AA
        /// <summary>
        /// Creates a non-lockable A8R8G8B8 render-target surface rather than a texture. Its
        /// multisample type comes from m_uiAntiAliasFactor and its quality from rbeov. Unlike
        /// RenderToTexture this has no catch, so a creation failure reaches the caller.
        /// </summary>
        public override int CreateCanvasTexture(int width, int height)
        {
            TextureInfo info = new TextureInfo();
            SharpDX.Direct3D9.MultisampleType multiSampleType = CalcMultiSampleType(m_uiAntiAliasFactor);
            int multiSampleQuality = rbeov.MultiSampleQuality;

            info.pDDSurface = SharpDX.Direct3D9.Surface.CreateRenderTarget(rbeph, width, height, Format.A8R8G8B8, multiSampleType, multiSampleQuality, false);
            return RenderProviderAgent.Add(info, true);
        }
        /// <summary>
        /// Creates a single-level render-target texture in the default pool and stores its size in
        /// RTWidth and RTHeight. It returns -1 for a null device, a width or height below 1, or a
        /// creation failure.
        /// </summary>
        public override int RenderToTexture(int width, int height)
        {
            if (rbeph == null || width < 1 || height < 1)
            {
                return -1;
            }

            TextureInfo info;
            try
            {
                info = new TextureInfo(new SharpDX.Direct3D9.Texture(rbeph, width, height, 1, Usage.RenderTarget, Format.A8R8G8B8, Pool.Default));
                info.m_pRenderProvider = this;
                info.RTWidth = width;
                info.RTHeight = height;
            }
            catch (SharpDXException)
            {
                this.Message(WPF.Charting.MessageSeverity.Warning, WPF.Charting.EngineMessageType.TextureCreateError, EnumHelper.GetDescription<WPF.Charting.EngineMessageType>(WPF.Charting.EngineMessageType.TextureCreateError), StringTable.GetResourceString(32222), this, null, DateTime.Now);
                return -1;
            }
            if (info != null)
            {
                PointerLostTexture(info);
            }
            return RenderProviderAgent.Add(info, true);
        }      
        /// <summary>
        /// Binds a registered entry as render target index. A plain surface is used first;
        /// otherwise level 0 of the texture is used. That level's surface is cached in pSurface and
        /// fetched again only when missing or disposed. With removeTexture set, the entry is
        /// removed and the caller's idx becomes -1 even if the lookup failed. The removal happens
        /// after binding, so the device keeps that target bound.
        /// </summary>
        public override void SetRenderTarget(int index, ref int idx, bool removeTexture = false)
        {
            TextureInfo ti = RenderProviderAgent.GetTexture(idx) as TextureInfo;
            if (ti != null && rbeph != null)
            {
                ti.UpadteSurface();
                if (ti.pDDSurface != null)
                {
                    this.rbeph.SetRenderTarget(index, ti.pDDSurface);
                }
                else if (ti.pDDTexture != null)
                {
                    if(ti.pSurface == null||ti.pSurface.IsDisposed)
                        ti.pSurface = ti.pDDTexture.GetSurfaceLevel(0);
                    if (ti.pSurface != null)
                    {
                        this.rbeph.SetRenderTarget(index, ti.pSurface);
                    }
                }
            }
            if (removeTexture)
            {
                RenderProviderAgent.RemoveTexture(idx);
                idx = -1;
            }


        }
        /// <summary>
        /// Each call returns a new Lazy. GetStencilBitsForDX runs only when that Lazy's Value is
        /// first read.
        /// </summary>
        public override System.Lazy<uint> GetStencilBits()
        {
            return new Lazy<uint>(() =>  GetStencilBitsForDX());
        }
        #endregion

        /// <summary>
        /// Returns null when there is no device.
        /// </summary>
        public override object GetDepthRenderTarget()
        {
            if (rbeph != null)
            {
                return rbeph.DepthStencilSurface;
            }
            return null;
        }

        /// <summary>
        /// Any object that is not a Direct3D9 Surface, including null, is assigned to the device as
        /// null.
        /// </summary>
        public override void SetDepthRenderTarget(object surface)
        {
            SharpDX.Direct3D9.Surface ddSurface = surface as SharpDX.Direct3D9.Surface;
            if (rbeph != null)
            {
                rbeph.DepthStencilSurface = ddSurface;
            }
        }

        /// <summary>
        /// Does nothing for a null or empty list. Superior mode draws through GDI, where
        /// boundsValid is not used. The Direct3D path swallows any exception, so a failing call
        /// draws nothing further and reports nothing.
        /// </summary>
        public override void DrawTransformedTexts(List<TransformedText> textList, bool boundsValid = false)
        {
            if (textList == null || textList.Count < 1)
            {
                return;
            }

            if (this.m_fontsQuality == FontsQuality.Superior)
            {
                DrawtransformedTextsGDI(textList);
                return;
            }
            try
            {
                DrawTransformedTextsD3D(textList, boundsValid);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Follows the same rules as DrawTransformedTexts but uses the batched Direct3D drawer.
        /// </summary>
        public override void DrawTransformedTextsAsBatches(List<TransformedText> textList, bool boundsValid = false)
        {
            if (textList == null || textList.Count < 1)
            {
                return;
            }

            if (this.m_fontsQuality == FontsQuality.Superior)
            {
                DrawtransformedTextsGDI(textList);
                return;
            }
            try
            {
                DrawTransformedTextsInBatchD3D(textList, boundsValid);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Builds screen-space triangles for a checkbox and draws them as one triangle list. There
        /// are 24 background vertices (8 triangles) and, when checked, 12 mark vertices (4
        /// triangles) in the check color. Both colors are premultiplied first.
        /// </summary>
        public override void DrawCheckmark(int x, int y, int width, int height, bool isChecked, ColorRD checkBackColor, ColorRD checkColor, CheckmarkStyle checkmarkStyle)
        {
            if (rbeph == null)
                return;
            int count = 8 * 3;
            if (isChecked)
            {
                count += 4 * 3;
            }

            float xx = (float)x;
            float yy = (float)y;
            float ww = (float)width;
            float hh = (float)height;

            VerticesNonTextured[] g_pTriangleVerticesNonTextured = new VerticesNonTextured[count];

            int pos = 0;

            int bgCharColor = checkBackColor.PreMultiply();
            int secondCharColor = checkColor.PreMultiply();

            for (int i = 0; i < 24; ++i)
            {
                g_pTriangleVerticesNonTextured[pos + i].Color = bgCharColor;
            }

            // The first two triangles cover the full box. The next six are placed with offsets
            // mixing ww and hh. For example, ww = 20 and hh = 4 give a full-width band from yy +
            // 16 to yy + 20, and side strips from xx to xx + 4 and xx + 16 to xx + 20, both
            // running from yy + 4 to yy + 16.
            g_pTriangleVerticesNonTextured[pos].X = xx;
            g_pTriangleVerticesNonTextured[pos++].Y = yy;
            g_pTriangleVerticesNonTextured[pos].X = xx + ww;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + hh;
            g_pTriangleVerticesNonTextured[pos].X = xx;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + hh;

            g_pTriangleVerticesNonTextured[pos].X = xx + ww;
            g_pTriangleVerticesNonTextured[pos++].Y = yy;
            g_pTriangleVerticesNonTextured[pos].X = xx + ww;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + hh;
            g_pTriangleVerticesNonTextured[pos].X = xx;
            g_pTriangleVerticesNonTextured[pos++].Y = yy;

            g_pTriangleVerticesNonTextured[pos].X = xx;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + ww - hh;
            g_pTriangleVerticesNonTextured[pos].X = xx + ww;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + ww;
            g_pTriangleVerticesNonTextured[pos].X = xx;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + ww;

            g_pTriangleVerticesNonTextured[pos].X = xx + ww;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + ww - hh;
            g_pTriangleVerticesNonTextured[pos].X = xx + ww;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + ww;
            g_pTriangleVerticesNonTextured[pos].X = xx;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + ww - hh;

            g_pTriangleVerticesNonTextured[pos].X = xx;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + hh;
            g_pTriangleVerticesNonTextured[pos].X = xx + hh;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + hh;
            g_pTriangleVerticesNonTextured[pos].X = xx;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + ww - hh;

            g_pTriangleVerticesNonTextured[pos].X = xx + hh;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + hh;
            g_pTriangleVerticesNonTextured[pos].X = xx + hh;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + ww - hh;
            g_pTriangleVerticesNonTextured[pos].X = xx;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + ww - hh;

            g_pTriangleVerticesNonTextured[pos].X = xx + ww - hh;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + hh;
            g_pTriangleVerticesNonTextured[pos].X = xx + ww;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + hh;
            g_pTriangleVerticesNonTextured[pos].X = xx + ww - hh;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + ww - hh;

            g_pTriangleVerticesNonTextured[pos].X = xx + ww;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + hh;
            g_pTriangleVerticesNonTextured[pos].X = xx + ww;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + ww - hh;
            g_pTriangleVerticesNonTextured[pos].X = xx + ww - hh;
            g_pTriangleVerticesNonTextured[pos++].Y = yy + ww - hh;

            // Mark coordinates are fractions of ww on both axes, so the mark scales with the box
            // width. For any style other than the three below, the 12 mark vertices keep their
            // default zero X and Y.
            if (isChecked)
            {
                for (int i = 0; i < 12; ++i)
                {
                    g_pTriangleVerticesNonTextured[pos + i].Color = secondCharColor;
                }

                if (checkmarkStyle == CheckmarkStyle.Thin)
                {
                    // Thin and ThickMark each draw a short stroke and a long stroke as two
                    // triangles apiece. With ww = 20, the Thin stroke starts at (xx + 3, yy + 7).
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.15f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.35f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.45f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.65f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.45f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.85f;

                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.15f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.35f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.45f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.85f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.15f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.55f;

                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.45f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.65f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.85f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.2f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.45f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.85f;

                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.45f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.85f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.85f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.2f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.85f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.4f;
                }
                else if (checkmarkStyle == CheckmarkStyle.ThickMark)
                {
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.15f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.25f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.45f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.55f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.45f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.85f;

                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.15f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.25f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.45f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.85f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.15f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.55f;

                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.45f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.55f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.85f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.1f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.45f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.85f;

                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.45f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.85f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.85f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.1f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.85f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.4f;
                }
                else if (checkmarkStyle == CheckmarkStyle.XMark)
                {
                    // XMark draws two diagonal bars, each as a quad of two triangles, running
                    // between points near opposite corners of the box.
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.093f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.207f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.207f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.093f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.907f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.793f;

                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.093f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.207f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.907f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.793f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.793f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.907f;

                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.207f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.907f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.093f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.793f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.793f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.093f;

                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.207f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.907f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.793f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.093f;
                    g_pTriangleVerticesNonTextured[pos].X = xx + ww * 0.907f;
                    g_pTriangleVerticesNonTextured[pos++].Y = yy + ww * 0.207f;
                }
            }

            // rbems selects between drawing the VerticesNonTextured array directly and converting
            // it first with CalculateVerticesInGroups.
            if (rbems)
                DrawTransformedNonTextured<VerticesNonTextured>(PrimitiveType.TriangleList, g_pTriangleVerticesNonTextured, true);
            else
                #region D3D9_FFP
                DrawTransformedNonTextured(PrimitiveType.TriangleList, CalculateVerticesInGroups(g_pTriangleVerticesNonTextured), true);
            #endregion
        }
        /// <summary>
        /// Draws a filled rectangle in a premultiplied color as a four-vertex triangle strip. The
        /// array indices follow strip order (top-left, top-right, bottom-left, bottom-right),
        /// giving triangles 0-1-2 and 1-2-3, even though the assignments are written in a different
        /// order.
        /// </summary>
        public override void DrawNonTexturedRectangle(RectangleRD rectangle, ColorRD color)
        {
            if (rbeph == null)
                return;
            RectangleRD rect = new RectangleRD(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            int col = color.PreMultiply();
            VerticesNonTextured[] g_pRectangleVerticesNonTextured = new VerticesNonTextured[4];

            g_pRectangleVerticesNonTextured[0] = new VerticesNonTextured(rect.X, rect.Y, col);
            g_pRectangleVerticesNonTextured[2] = new VerticesNonTextured(rect.X, rect.Bottom, col);
            g_pRectangleVerticesNonTextured[1] = new VerticesNonTextured(rect.Right, rect.Y, col);
            g_pRectangleVerticesNonTextured[3] = new VerticesNonTextured(rect.Right, rect.Bottom, col);

            // The same rbems switch as in DrawCheckmark chooses the vertex path.
            if (rbems)
                DrawTransformedNonTextured<VerticesNonTextured>(PrimitiveType.TriangleStrip, g_pRectangleVerticesNonTextured, true);
            else
            #region D3D9_FFP
                DrawTransformedNonTextured(PrimitiveType.TriangleStrip, CalculateVerticesInGroups(g_pRectangleVerticesNonTextured), true);
            #endregion
        }
    }
}
