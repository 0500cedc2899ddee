using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;

using d2d2 = SharpDX.Direct2D1;
using d3d11 = SharpDX.Direct3D11;
using dwrite = SharpDX.DirectWrite;
using dxgi = SharpDX.DXGI;
using mat = SharpDX.Mathematics.Interop;
using sdx = SharpDX;
using wic = SharpDX.WIC;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Forms;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Main rendering engine class using Direct3D 11 API
    /// </summary>
    /// 

    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region internals
        private void CleanupTextBuffers(bool DisposeAll = false)
        {
            if (m_TextBuffers == null) { return; }
            // If the spin lock cannot be taken, cleanup is skipped this time and the expired
            // buffers stay until a later call.
            if (GetAccessWithSpinLock(ref this.m_TextBuffersLock, 5))
            {
                var buffers = m_TextBuffers.GetEnumerator();
                List<TextSettings> cleanup = new List<TextSettings>();
                while (buffers.MoveNext())
                {
                    if (buffers.Current.Value.IsInUse == false)
                    {
                        if (DisposeAll == false)
                        {
                            // Unused buffers are kept until they have gone unused for more than
                            // m_TextCacheLifetime frames. For example, with a lifetime of 60, a
                            // buffer last used at frame 100 is first removed at frame 161.
                            if ((m_uiFrameCount - buffers.Current.Value.LastUseFrame) <= m_TextCacheLifetime)
                            {
                                continue;
                            }
                        }
                        // Buffers still in use are never removed, even when DisposeAll is set.
                        cleanup.Add(buffers.Current.Key);
                    }
                }
                buffers.Dispose();

                // Removal happens after enumeration has finished, because changing the dictionary
                // while enumerating it would invalidate the enumerator.
                foreach (TextSettings key in cleanup)
                {
                    TextBuffer buf;
                    if (m_TextBuffers.TryGetValue(key, out buf))
                    {
                        m_TextBuffers.Remove(key);
                        DisposeTextBuffer(ref buf);
                    }
                }
                cleanup.Clear();

                ReleaseAccessToSpinLock(ref this.m_TextBuffersLock);
            }
        }

        private static void DisposeTextBuffer(ref TextBuffer buf)
        {
            if (buf.Texture != null)
            {
                buf.Texture.Dispose();
                // A second Dispose is attempted if the first one leaves the texture reporting that
                // it is not disposed.
                if (buf.Texture.IsDisposed == false)
                {
                    buf.Texture.Dispose();
                }
                buf.Texture = null;
            }
            if (buf.DrawData != null)
            {
                buf.DrawData.Dispose();
                buf.DrawData = null;
            }
            buf.Layout.Dispose();
            buf.Layout = null;
            // Because buf is passed by ref, only the caller's variable is cleared. Any dictionary
            // entry still referencing the buffer is unaffected.
            buf = null;
        }

        private void CleanupFormats()
        {
            // The lock is taken with a timeout, and failing to get it is treated as a deadlock and
            // thrown instead of blocking rendering.
            if (System.Threading.Monitor.TryEnter(m_TextFormats, c_DMT) == false)
            {
                throw (new System.Exception("Deadlock in TextFormats handling!"));
            }
            try
            {
                var formats = this.m_TextFormats.GetEnumerator();
                while (formats.MoveNext())
                {
                    formats.Current.Value.Dispose();
                }
                this.m_TextFormats.Clear();
            }
            finally
            {
                System.Threading.Monitor.Exit(m_TextFormats);
            }
        }

        private void TextFontQualityChanged()
        {
            if (!m_bD2DEnabled)
            {
                // Without D2D every text draw becomes a no-op, and measuring falls back to the
                // character-count estimate.
                m_TextEngine = TextEngine.None;
                return;
            }

            if (m_fontsQuality == FontsRenderingQuality.High)
            {
                // High quality needs D2D1 layout rendering. Without it, the quality setting itself
                // is lowered to Mid so that later checks agree with the buffered engine.
                if (!m_bHasD2D1)
                {
                    m_fontsQuality = FontsRenderingQuality.Mid;
                    m_TextEngine = TextEngine.Buffer;
                }
                else
                {
                    m_TextEngine = TextEngine.Layout;
                }
            }
            else
            {
                m_TextEngine = TextEngine.Buffer;
            }
        }

        /// <summary>
        /// Get DirectWrite layout type with SharedFont
        /// </summary>
        /// <param name="text">string to build block from</param>
        /// <param name="font">Shared font to use</param>
        /// <param name="fMaxWidth">maximum width for text area</param>
        /// <param name="fMaxHeight">maximum height for text</param>
        /// <returns>A text layout object</returns>
        public dwrite.TextLayout GetLayout(string text,
                                    SharedFont font,
                                    float fMaxWidth = 0, float fMaxHeight = 0)
        {
            return GetLayout(text, font, Alignment.Center, Alignment.Center, fMaxWidth, fMaxHeight);
        }

        internal dwrite.TextLayout GetLayout(TextSettings Settings, bool Search = true)
        {
            return GetLayout(Settings.Text, Settings.Font, Alignment.Near, Alignment.Near, 0, 0, Search);
        }

        /// <summary>
        /// Get DirectWrite layout type with SharedFont
        /// </summary>
        /// <param name="text">string to build block from</param>
        /// <param name="font">Shared font to use</param>
        /// <param name="hLayout">Horizontal layout</param>
        /// <param name="vLayout">Vertical layout</param>
        /// <param name="fMaxWidth">maximum width for text area</param>
        /// <param name="fMaxHeight">maximum height for text</param>
        /// <param name="search"> Search a buffer</param>
        /// <returns>A text layout object</returns>
        /// 
        public dwrite.TextLayout GetLayout(string text,
                                    SharedFont font,
                                    Alignment hLayout, Alignment vLayout,
                                    float fMaxWidth = 0, float fMaxHeight = 0, bool search = true)
        {
            if (search)
            {
                TextBuffer Buffer = GetTextBuffer(new TextSettings()
                {
                    Text = text,
                    AlignHPos = RenderingDefinitions.Alignment.Center,
                    AlignVPos = RenderingDefinitions.Alignment.Center,
                    Angle = 0,
                    Color = RenderingDefinitions.ColorRD.Azure,
                    Font = font,
                    FontQuality = m_fontsQuality,
                });
                // A cached buffer keeps its layout. The extra native reference lets the caller
                // release its copy without destroying the cached layout; a one-off layout passes to the caller.
                if (!Buffer.RemoveAfterUse) { Marshal.AddRef(Buffer.Layout.NativePointer); }
                // The buffer is only borrowed for its layout, so it is marked free at once and
                // becomes eligible for cleanup again.
                Buffer.IsInUse = false;
                return Buffer.Layout;
            }
            else
            {
                dwrite.TextRange trange = new dwrite.TextRange(0, text.Length);
                dwrite.TextFormat tf = GetTextFormat(font, hLayout, vLayout);
                dwrite.TextLayout targetLayout = new dwrite.TextLayout(m_dwFactory, text,
                                                     tf,
                                                     fMaxWidth, fMaxHeight);

                if (font.Underline)
                    targetLayout.SetUnderline(true, trange);
                if (font.Strikeout)
                    targetLayout.SetStrikethrough(true, trange);

                return targetLayout;
            }
        }

        #region MeasureString
        /// <summary>
        /// Measures a string that would be drawn by the specified font.
        /// NOTE: This function is relatively slow, so caching size calculations is recommended.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <returns></returns>
        public override RectangleRD MeasureStringTight(String text, SharedFont font)
        {
            //don't use layouts and use a fixed width font
            if (!m_bD2DEnabled)
            {
                // This inner check can never be true inside the !m_bD2DEnabled branch.
                if (m_bD2DEnabled)
                {
                    throw (new System.Exception("Using fallback text measurement with D2D available!"));
                }
                // Separators are tried in order, so the combined newline sequences come before the
                // lone \r and \n. Empty lines are kept so that they still add height.
                string[] lines = text.Split(new string[] { System.Environment.NewLine, "\n\r", "\r", "\n" }, StringSplitOptions.None);
                int l = lines.Length;
                int longest = 0;
                foreach (var line in lines)
                {
                    if (line.Length > longest)
                    {
                        longest = line.Length;
                    }
                }
                // The estimate uses half a pixel between lines and a glyph width of half the font
                // height. For example, 3 lines at height 12 give 3*12 + 2*0.5 = 37, and a
                // 10-character longest line gives a width of 60.
                int height = (int)Math.Round((l * font.Height + (l - 1) * (.5f)));
                int width = (int)Math.Round(longest * font.Height * (.5f));

                return (new RectangleRD(0, 0, width, height));
            }
            else
            {
                // Return size depends on the rendertarget's dpi, hence the scaling should also be taken into account

                dwrite.TextLayout Layout = GetLayout(text, font, 0, 0);
                if (Layout != null)
                {
                    RectangleRD RetRect = new RectangleRD();
                    RetRect.Height = Layout.GetVisibleHeight();
                    RetRect.Width = Layout.GetVisibleWidth();
                    // Visible sizes are in DIPs. They are converted to text pixels, and each axis
                    // is rounded up separately.
                    RetRect.Height = (float)Math.Ceiling(ToTextPix(RetRect.Height, false));
                    RetRect.Width = (float)Math.Ceiling(ToTextPix(RetRect.Width, true));
                    ReleaseReference(Layout, true);
                    return (RetRect);
                }
                // A null layout produces a fixed 10 x 10 placeholder size.
                return (new RectangleRD(0, 0, 10, 10));
            }
        }

        /// <summary>
        /// Measures a string that would be drawn by the specified font.
        /// NOTE: This function is relatively slow, so caching size calculations is recommended.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <returns></returns>
        public override RectangleRD MeasureString(String text, SharedFont font)
        {
            if (!m_bD2DEnabled)
                return MeasureStringFallback(text, font);

            // Return size depends on the rendertarget's dpi, hence the scaling should also be taken into account

            dwrite.TextLayout Layout = GetLayout(text, font, 0, 0);
            if (Layout != null)
            {
                RectangleRD RetRect = new RectangleRD(0, 0,
                    (int)Math.Ceiling(Layout.GetVisibleWidth()),
                    (int)Math.Ceiling(Layout.GetVisibleHeight() + 2)
                    );
                ReleaseReference(Layout, true);
                return (RetRect);
            }
            else
            {
                return (new RectangleRD(0, 0, 10, 10));
            }
        }
        #endregion MeasureString

        #region DrawString various
        /// <summary>
        /// Draws a string of text at the specified location with the specified font and color.
        /// </summary>
        /// <param name="text">String to draw</param>
        /// <param name="location">Location</param>
        /// <param name="font">Font to use</param>
        /// <param name="color">Selected color to use</param>
        /// <param name="horizontalAlign">Horizontal alignment</param>
        /// <param name="verticalAlign">Vertical alignment</param>
        public override void DrawString(String text, PointFloat location,
            SharedFont font, ColorRD color,
            Alignment horizontalAlign, Alignment verticalAlign)
        {
            if (m_TextEngine == TextEngine.None) { return; }
            DrawTextSettings(new TextSettings()
            {
                Angle = 0,
                Color = color,
                Font = font,
                Text = text,
                AlignHPos = horizontalAlign,
                AlignVPos = verticalAlign,
                FontQuality = m_fontsQuality
            },
                location
                );
        }

        /// <summary>
        /// Draws a string of text at the specified location with the specified font and color.
        /// </summary>
        /// <param name="text">String to draw</param>
        /// <param name="location">Location</param>
        /// <param name="anchor">Anchor point (not used)</param>
        /// <param name="font">Font to use</param>
        /// <param name="color">Selected color to use</param>
        /// <param name="angle">Angle in degrees</param>
        /// <param name="rectTextMeasured">Rectangle enclosing the text</param>
        public override void DrawRotatedString(String text, PointFloat location, PointFloat anchor,
            SharedFont font, ColorRD color, double angle, ref RectangleRD rectTextMeasured)
        {
            if (m_TextEngine == TextEngine.None) { return; }
            DrawTextSettings(new TextSettings()
            {
                Angle = angle,
                Color = color,
                Font = font,
                Text = text,
                AlignHPos = RenderingDefinitions.Alignment.Center,
                AlignVPos = RenderingDefinitions.Alignment.Center,
                FontQuality = m_fontsQuality
            },
                            location
                            );
        }

        public override void DrawRotatedString(BatchTextDrawItem btdi)
        {
            if (m_TextEngine == TextEngine.None) { return; }
            if (btdi == null || String.IsNullOrEmpty(btdi.m_strText))
            {
                return;
            }
            DrawTextSettings(new TextSettings()
            {
                Angle = btdi.m_dAngle,
                Color = btdi.m_color,
                Font = btdi.m_font,
                Text = btdi.m_strText,
                AlignHPos = btdi.m_enumHorizontalAlign,
                AlignVPos = btdi.m_enumVerticalAlign,
                FontQuality = m_fontsQuality
            },
                                btdi.m_pnLocation
                                );
        }

        public override void DrawRotatedStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
        {
            foreach (BatchTextDrawItem btdi in listItems)
            {
                DrawRotatedString(btdi);
            }
        }

        public override void DrawRotatedContourStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
        {
            foreach (BatchTextDrawItem btdi in listItems)
            {
                DrawRotatedString(btdi);
            }
        }

        private void DrawTextSettings(TextSettings textSettings, PointFloat location)
        {
            switch (m_TextEngine)
            {
                case TextEngine.Buffer:
                    DrawTextBuffer(textSettings, location);
                    break;

                case TextEngine.Layout:
                    DrawTextLayout(textSettings, location);
                    break;

                case TextEngine.Direct:
                    dwrite.TextLayout targetLayout = GetLayout(textSettings.Text, textSettings.Font, textSettings.AlignHPos, textSettings.AlignVPos);
                    if (targetLayout != null)
                    {
                        DrawTextDirect(textSettings.Text, targetLayout, location, textSettings.Font, textSettings.Color, textSettings.Angle);
                        ReleaseReference(targetLayout, true);
                    }
                    break;

                case TextEngine.None:
                default:
                    break;
            }
        }
        #endregion DrawString various

        private RectangleRD MeasureStringFallback(String text, SharedFont font)
        {
            if (m_bD2DEnabled)
            {
                throw (new System.Exception("Using fallback text measurement with D2D available!"));
            }
            String[] lines = text.Split(new string[] { System.Environment.NewLine, "\n\r", "\r", "\n" }, StringSplitOptions.None);
            int l = lines.Length;
            int longest = 0;
            foreach (var line in lines)
            {
                if (line.Length > longest)
                {
                    longest = line.Length;
                }
            }
            int height = (int)Math.Round((l * font.Height + (l - 1) * (.5f)));
            int width = (int)Math.Round(longest * font.Height * (.5f));

            return (new RectangleRD(0, 0, width, height));
        }

        private void DrawTextDirect(String text,
            dwrite.TextLayout layout,
            PointFloat location,
            SharedFont font,
            ColorRD color,
            double angle)
        {
            if (!m_bHasD2D1)
            {
                Console.WriteLine("Tried to use layout text rendering without DX11 D2D support.");
                return;
            }
            dwrite.TextFormat tf = GetTextFormat(font);
            // The rect runs from the location by the layout's width and height, truncated to whole
            // numbers.
            mat.RawRectangleF layoutRect = new mat.RawRectangleF((int)location.X,
                                                (int)location.Y,
                                                (int)(location.X + layout.Metrics.Width),
                                                (int)(location.Y + layout.Metrics.Height));
            d2d2.SolidColorBrush brush = GetSolidColorBrush(color);
            // The rotation is negated and pivots about the draw location.
            sdx.Matrix3x2 rot = GetRotMatrix(-angle, new sdx.Vector2(location.X, location.Y));
            m_d2dRenderTarget.Transform = rot;

            // D2D already open (in rendering state) so skip this
            if (!m_Open)
            {
                m_d2dRenderTarget.BeginDraw();
            }

            m_d2dRenderTarget.DrawText(text,
                                   tf,
                                   layoutRect,
                                   brush
                                   );

            // D2D already open (in rendering state) so skip this
            if (!m_Open)
            {
                m_d2dRenderTarget.EndDraw();
            }
        }

        private void DrawTextBuffer(TextSettings Settings, PointFloat Position)
        {
            TextBuffer buf = GetTextBuffer(Settings);
            buf.Position = Position;
            DrawTextBuffer(buf);
            // The buffer is marked free after drawing. A one-off buffer has already been disposed
            // by this point.
            buf.IsInUse = false;
        }

        private TextBuffer GetTextBuffer(TextSettings settings)
        {
            bool AccessHeldWhenEntered = GetAccessWithSpinLock(ref m_TextBuffersLock, 10);
            TextBuffer buf = null;
            bool OtherBuffer = false;
            // A TextSettings key can match an existing buffer even when it differs in settings
            // that affect rendering. InitChangeableSettings and RenderingEquals separate updatable
            // fields such as position and colour from those that need a new layout.
            bool getbuffer = m_TextBuffers.TryGetValue(settings, out buf);

            if (getbuffer)
            {
                // Use the new settings with changeable settings
                buf.Settings.InitChangeableSettings(settings);
                buf.LastUseFrame = m_uiFrameCount;

                // If the new settings differ from the existing buffer settings return the buffer in Other mode
                if (buf.Settings.RenderingEquals(settings) == false)
                {
                    // When a key matches but the rendering differs, a one-off buffer is built and
                    // the cached buffer under that key is left unchanged.
                    OtherBuffer = true;
                    getbuffer = false;
                }
            }

            if (!getbuffer)
            {
                // If not found from existing buffers
                dwrite.TextLayout layout = GetLayout(settings, false); // Search = false; is important
                buf = new TextBuffer(settings, layout, m_uiFrameCount, m_sizeTextDpiFactor);
                if (layout != null)   // Bad layout does not throw error because layout might be legally null
                {
                    if (buf == null)
                    {
                        ReleaseReference(layout, true);
                        throw (new System.Exception("Generated empty buffer"));
                    }
                    if (OtherBuffer)
                    {
                        //this is needed when rendering different sizes of the same font
                        //but allowing this results in slight flickering
                        buf.RemoveAfterUse = true; // But do not  add into dictionary
                    }
                    else
                    {
                        m_TextBuffers.Add(settings, buf);
                    }
                }
                else
                {
                    // With a null layout the buffer is never cached. RenderBuffer disposes it when
                    // it finds no layout.
                    buf.RemoveAfterUse = true;
                }
                if (buf.ErrorState != TextBufferError.OK)
                {
                    EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.InvalidPropertySetting,
                    "Bad rendering output produced",
                    "Requested text settings were invalid and the text might not have been rendered correctly",
                    this, this, DateTime.Now);
                }
            }

            buf.IsInUse = true;
            // The lock is released only if this call took it, so a caller that already holds it
            // keeps it.
            if (AccessHeldWhenEntered)
            {
                ReleaseAccessToSpinLock(ref m_TextBuffersLock);
            }
            return (buf);
        }

        private object GetTextBuffers(TextSettings[] arraySettings)
        {
            return null;
        }


        private void DrawTextLayout(TextSettings Settings, PointFloat Position)
        {
            if (!m_bHasD2D1)
            {
                Console.WriteLine("Tried to use layout text rendering without DX11 D2D support.");
                return;
            }

            TextBuffer buf = GetTextBuffer(Settings);
            buf.Position = Position;
            d2d2.RenderTarget rt = m_d2dRenderTarget;
            rt.TextAntialiasMode = m_fontsQuality.ToTextAliasMode();
            // The main target is drawn without rendering to the origin, and the drawing is opened
            // and closed only when no frame is already open.
            RenderBuffer(buf, rt, false, !m_Open);
            buf.IsInUse = false;
            if (buf.RemoveAfterUse && buf.Layout != null)
            {
                DisposeTextBuffer(ref buf);
            }
        }

        /// <summary>
        /// Uses default render target to draw text buffer
        /// </summary>
        /// <param name="buffer"></param>
        private void RenderBuffer(TextBuffer buffer)
        {
            buffer.Rendered = true;
            CacheMiss++;
            if (buffer.Texture == null)
            {
                // Make new texture on buffer
                d3d11.Texture2DDescription desc = m_D2DBufferDescTemplate;
                // The texture is sized to the rotated bounding box plus 2 pixels, a 1-pixel margin
                // on each side. For example, a 37.2 x 14.6 rotated rect gives a 40 x 17 texture.
                desc.Width = (int)(Math.Ceiling(buffer.RotatedRect.Width)) + 2;
                desc.Height = (int)(Math.Ceiling(buffer.RotatedRect.Height)) + 2;

                desc.BindFlags = d3d11.BindFlags.RenderTarget | d3d11.BindFlags.ShaderResource;
                desc.CpuAccessFlags = 0;
                desc.Usage = d3d11.ResourceUsage.Default;

                // Set the format and size of output which is the also the size of the render target. 
                desc.Format = dxgi.Format.A8_UNorm;

                // A zero or negative size leaves no texture and Rendered already set, so later
                // draws skip rendering into it.
                if (desc.Width > 0 && desc.Height > 0)
                {
                    buffer.TextureSize = new SizeInt(desc.Width, desc.Height);
                }
                else
                {
                    return;
                }

                d3d11.Texture2D textureOut = new d3d11.Texture2D(m_device, desc);

                // Override the format 
                buffer.Texture = new TextureUV(this, textureOut, false);
                buffer.Texture.m_format = desc.Format;
                buffer.TextureCpuWritable = false;
                // A newly created texture marks the buffer as in use until the caller releases it.
                buffer.IsInUse = true;
            }

            if (m_bHasD2D1)
            {
                //The target render texture is stored on DX texture
                //We thus build temporary RenderTarget to operate on that surface.

                // Surface into which we draw the string
                dxgi.Surface outputSurface = buffer.Texture.m_texture.QueryInterface<dxgi.Surface>();

                // Override the format and generate new render target
                m_d2Drtp.PixelFormat.Format = buffer.Texture.m_format;
                d2d2.RenderTarget renderTargetOut = new d2d2.RenderTarget(m_d2Factory, outputSurface, m_d2Drtp);
                renderTargetOut.Tag = "RenderBuffer/Create new";
                renderTargetOut.DotsPerInch = m_sizeTextDPI;
                renderTargetOut.TextAntialiasMode = m_fontsQuality == FontsRenderingQuality.Low ? d2d2.TextAntialiasMode.Aliased : d2d2.TextAntialiasMode.Grayscale;
                renderTargetOut.AntialiasMode = d2d2.AntialiasMode.PerPrimitive;

                RenderBuffer(buffer, renderTargetOut, true, true);

                // The temporary target and surface are disposed for each render. Only the texture
                // stays in the buffer.
                DisposeItem(ref renderTargetOut);
                DisposeItem(ref outputSurface);
            }
            else
            {
                //Without D2D support, we draw fonts using wic bitmap
                RenderBufferToTexture(buffer);
            }
        }

        /// <summary>
        /// Uses given render target to draw text buffer
        /// </summary>
        /// <param name="buffer">Buffer to draw</param>
        /// <param name="renderTarget">Render target to draw on</param>
        /// <param name="renderToOrigo">If to move align to origo</param>
        /// <param name="openTargetDrawing">If to open and close the renderTarget drawing mode</param>
        private void RenderBuffer(TextBuffer buffer, d2d2.RenderTarget renderTarget, bool renderToOrigo, bool openTargetDrawing)
        {
            if (m_device == null || m_device.IsDisposed) { return; }

            //Rendertarget is the main rendertarget and therefore not transparent or needs clipping
            bool bMainRendertarget;
            bool notMain;
            if (renderTarget == m_d2dRenderTarget)
            {
                bMainRendertarget = true;
                notMain = false;
            }
            else
            {
                bMainRendertarget = false;
                notMain = true;
            }

            buffer.LastUseFrame = m_uiFrameCount;

            // Create texture brush used
            d2d2.SolidColorBrush whiteBrush = null;
            if (renderTarget.PixelFormat.Format != dxgi.Format.A8_UNorm)
            {
                whiteBrush = GetSolidColorBrush(buffer.Settings.Color);
            }
            dwrite.TextLayout layout = buffer.Layout;
            if (layout == null)
            {
                DisposeTextBuffer(ref buffer);
                return;
            }

            sdx.Vector2 delta = new sdx.Vector2();

            if (!renderToOrigo)
            {
                delta = buffer.GetAlignedPosition();
            }
            else
            {
                // When rendering into the buffer's own texture, the 1-pixel offset places the text
                // inside the margin added to the texture size.
                delta = delta + 1;
            }

            // The rotation in TransMatrix is applied first and then translated to the centre of
            // the rotated rect, converted to DIPs with separate horizontal and vertical factors.
            sdx.Matrix3x2 totalMatrix = buffer.TransMatrix * sdx.Matrix3x2.Translation(
                    ToTextDIP(delta.X + (float)(buffer.RotatedRect.Width / 2f), true),
                    ToTextDIP(delta.Y + (float)(buffer.RotatedRect.Height / 2f), false)
                                                                                       );
            bool skipOpen = false;

            //Clipping is done using different matrix, identity.
            //setting world transofmr isn't need 
            if (bMainRendertarget)
            {
                // Clip rects are given in untransformed target space, so the transform is reset to
                // identity before pushing the clip and only set to totalMatrix afterwards.
                renderTarget.Transform = sdx.Matrix3x2.Identity;

                RectangleRD buffered = ToTextDip(buffer.GetAlignedRect());
                RectangleRD transformed = ToTextDip(GetClipRect());

                //if clipping rect is set, clip to intersect
                if (transformed.IsEmpty == false)
                {
                    // An empty clip rect means no clipping is set, so the text bounds are used as
                    // they are.
                    buffered.Intersect(transformed);
                }

                //nothing to draw if the bounding box is empty
                if (buffered.IsEmpty)
                {
                    // When the clipped area is empty, nothing is drawn. BeginDraw is not called,
                    // and because openTargetDrawing is cleared, EndDraw is not called either.
                    skipOpen = true;
                    openTargetDrawing = false;
                }
                else
                {
                    //do the drawing in clipped rect

                    //begin drawing between clip/endclip
                    if (openTargetDrawing)
                    {
                        renderTarget.BeginDraw();
                    }

                    renderTarget.PushAxisAlignedClip(buffered.ToRawRectF(), d2d2.AntialiasMode.Aliased);
                    skipOpen = false;
                }
            }
            else
            {
                if (openTargetDrawing)
                {
                    renderTarget.BeginDraw();
                }
            }
            renderTarget.Transform = totalMatrix;
            if (skipOpen == false)
            {
                if (notMain)
                {
                    // Offscreen targets are cleared to transparent so that glyphs left from an
                    // earlier render of this texture do not show through.
                    renderTarget.Clear(c_ColorTransparent);
                }

                if (renderTarget.PixelFormat.Format == dxgi.Format.A8_UNorm)
                {
                    bool created = false;
                    if (m_brushWhite == null)
                    {
                        // On an alpha-only target only the brush alpha matters. The brush is made
                        // on this target and disposed right after, because it is only valid for
                        // the target that created it.
                        m_brushWhite = new d2d2.SolidColorBrush(renderTarget, new mat.RawColor4(0f, 0f, 0f, 255f));
                        created = true;
                    }
                    renderTarget.DrawTextLayout(new mat.RawVector2() { Y = m_pfLineOffset.Y, X = m_pfLineOffset.X },
                                                                    layout, m_brushWhite);
                    if (created)
                    {
                        DisposeItem(ref m_brushWhite);
                    }
                }
                else
                {
                    renderTarget.DrawTextLayout(new mat.RawVector2(), layout, whiteBrush, d2d2.DrawTextOptions.NoSnap);

                    if (bMainRendertarget)
                    {
                        // The clip is popped only on the non-A8 path. A clip pushed on the main
                        // target therefore stays in place if that target is A8.
                        renderTarget.PopAxisAlignedClip();
                    }
                }
                if (openTargetDrawing)
                {
                    long tag1 = 0, tag2 = 0;

                    if (renderTarget.IsDisposed == false)
                    {
                        renderTarget.EndDraw(out tag1, out tag2);
                    }
                    else
                    {
                        throw new RenderEngineException("Text rendering failed (renderTarget is disposed), D3D device became invalid or EndDraw returned failure code",
                            m_device.DeviceRemovedReason.Code);
                    }

                    // EndDraw reports failure through its two tags. Any nonzero tag or a removed
                    // device is raised as a RenderEngineException that carries the removal reason.
                    if (m_device.DeviceRemovedReason.Failure || (tag1 != 0) || (tag2 != 0))
                    {
                        throw new RenderEngineException("Text rendering failed, D3D device became invalid or EndDraw returned failure code",
                            m_device.DeviceRemovedReason.Code);
                    }
                }
            }
            else
            {
                if (openTargetDrawing)
                {
                    renderTarget.EndDraw();
                }
            }
        }

        /// <summary>
        /// Does not use D2D interface. Computes all the gdi+ stuff manually and uploads the computed texture to GPU.
        /// Currently used as a backup solution for Direct2D fail on Windows XP.
        /// </summary>
        /// <param name="buffer"></param>
        private void RenderBufferToTexture(TextBuffer buffer)
        {
            int Width = buffer.TextureSize.Width;
            int Height = buffer.TextureSize.Height;

            wic.ImagingFactory wicFactory = new wic.ImagingFactory();

            //NOTE: 8 bppAlphaLuma is the native format of WIC
            byte[] textBitmap = new byte[Width * Height];
            // The WIC bitmap is 8bpp alpha, one byte per pixel, so the byte array is exactly
            // Width*Height.
            wic.Bitmap bmpBuffer = wic.Bitmap.New(wicFactory, Width, Height, wic.PixelFormat.Format8bppAlpha, textBitmap);
            d2d2.RenderTargetProperties rtpCopy = m_d2Drtp;

            //NOTE: 8 bppAlphaLuma is the native format of WIC
            rtpCopy.PixelFormat = new d2d2.PixelFormat(dxgi.Format.A8_UNorm, d2d2.AlphaMode.Premultiplied);
            d2d2.WicRenderTarget wrt = new d2d2.WicRenderTarget(m_d2Factory, bmpBuffer, rtpCopy);

            wrt.TextAntialiasMode = m_fontsQuality == FontsRenderingQuality.Low ? d2d2.TextAntialiasMode.Aliased : d2d2.TextAntialiasMode.Grayscale;

            RenderBuffer(buffer, wrt, true, true);

            //transfer the bitmap to d3d
            bmpBuffer.CopyPixels(textBitmap);

            d3d11.Texture2D textureOut = buffer.Texture.m_texture;
            // A render-target texture cannot be written from the CPU, so the first fallback render
            // replaces it with a dynamic, CPU-writable texture of the same size.
            if (buffer.TextureCpuWritable == false)
            {
                d3d11.Texture2DDescription desc = m_D2DBufferDescTemplate;
                desc.Width = (int)(Math.Ceiling(buffer.RotatedRect.Width)) + 2;
                desc.Height = (int)(Math.Ceiling(buffer.RotatedRect.Height)) + 2;

                // To be able to write to subresource, it must have been initialized with d3d11.CpuAccessFlags.Write)
                // It is used as shader resource, not as render target output.
                desc.CpuAccessFlags = d3d11.CpuAccessFlags.Write;
                desc.BindFlags = d3d11.BindFlags.ShaderResource;
                desc.Usage = d3d11.ResourceUsage.Dynamic;

                // Set the format and size of output which is the also the size of the render target. 
                desc.Format = dxgi.Format.A8_UNorm;
                buffer.TextureSize = new SizeInt(desc.Width, desc.Height);

                textureOut = new d3d11.Texture2D(m_device, desc);
                if (buffer.Texture.m_texture != null)
                {
                    ReleaseReference(buffer.Texture.m_texture, true);
                }
                buffer.Texture.m_texture = textureOut;

                buffer.TextureCpuWritable = true;

            }
            // The rendered pixels are copied into the texture on every fallback render, including
            // when the texture is reused.
            UpdateCpuWritableResource(m_context, textureOut, textBitmap);

            textBitmap = new byte[0]; //force GC

            DisposeItem(ref wrt);
            DisposeItem(ref wicFactory);
            DisposeItem(ref bmpBuffer);

        }

        internal void DrawTextBuffer(TextBuffer buffer)
        {
            // Empty buffers are skipped before the cache counters are updated, so they do not
            // count as hits or misses.
            if (buffer.Empty) { return; }
            CacheTotal++;
            if (buffer.Rendered == false)
            {
                RenderBuffer(buffer);
            }
            else
            {
                CacheHit++;
            }

            buffer.LastUseFrame = m_uiFrameCount;

            // Render the same buffer to multiple points
            sdx.Vector2 alignedPos = buffer.GetAlignedPosition();
            if (buffer.DrawData == null)
            {
                buffer.DrawData = new DrawData11(this);
                buffer.DrawData.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
                buffer.DrawData.InputLayout = m_inputLayoutVSTexture;
                // Each buffer is drawn as a four-vertex triangle strip, so the quad needs no index
                // buffer.
                buffer.DrawData.VertexCount = 4;
                buffer.DrawData.VertexStride = 20;
                buffer.DrawData.Name = buffer.Settings.Text;
            }
            // The quad starts one pixel up and left of the aligned position to cover the 1-pixel
            // margin baked into the texture; Near horizontal alignment shifts one more pixel left.
            DrawTextBuffer(buffer.Texture,
                    (int)(Math.Round(alignedPos.X) - 1 +
                    (buffer.Settings.AlignHPos == Alignment.Near ? -1 : 0)),
                    (int)(Math.Round(alignedPos.Y) - 1),
                    buffer.TextureSize.Width,
                    buffer.TextureSize.Height,
                    ref buffer.DrawData,
                    buffer.Settings.Color,
                    true);

            if (buffer.RemoveAfterUse)
            {
                // A one-off buffer is disposed here, after its single draw.
                DisposeTextBuffer(ref buffer);
            }
        }


        #endregion internals

        #region task helpers

        public static RectangleRD CalcRotatedRect(RectangleRD Rect, float AngleR)
        {
            sdx.Matrix3x2 mat = sdx.Matrix3x2.Rotation(AngleR);

            sdx.Vector2[] vecs = CalcRotatedCorners(ref mat, Rect.Width, Rect.Height);
            return CalcRectFromCorners(ref vecs);
        }

        public static sdx.Vector2[] CalcRotatedCorners(ref sdx.Matrix3x2 RotationMatrix,
                                                       float Width, float Height)
        {
            sdx.Vector2[] Corners = new sdx.Vector2[4];
            //Create vectorsource
            Corners[0].X = -Width / 2;
            Corners[0].Y = -Height / 2;
            Corners[1].X = Width / 2;
            Corners[1].Y = -Height / 2;
            Corners[2].X = Width / 2;
            Corners[2].Y = Height / 2;
            Corners[3].X = -Width / 2;
            Corners[3].Y = Height / 2;

            for (int i = 0; i < 4; i++)
            {
                sdx.Matrix3x2.TransformPoint(ref RotationMatrix, ref Corners[i], out Corners[i]);
            }
            return Corners;
        }

        public static RectangleRD CalcRectFromCorners(ref sdx.Vector2[] vecs)
        {
            // Anything other than exactly four corners gives an empty rect.
            if (vecs.Length != 4) { return RectangleRD.Empty; }
            float locMaxX = Single.MinValue;
            float locMinX = Single.MaxValue;
            float locMaxY = Single.MinValue;
            float locMinY = Single.MaxValue;

            for (int i = 0; i < 4; i++)
            {
                if (vecs[i].X > locMaxX)
                {
                    locMaxX = vecs[i].X;
                }
                if (vecs[i].X < locMinX)
                {
                    locMinX = vecs[i].X;
                }

                if (vecs[i].Y > locMaxY)
                {
                    locMaxY = vecs[i].Y;
                }
                if (vecs[i].Y < locMinY)
                {
                    locMinY = vecs[i].Y;
                }
            }
            // This is the axis-aligned bounds of the rotated box. For a 10 x 4 box at 90 degrees,
            // the result is 4 wide by 10 high, placed at (-2, -5).
            return new RectangleRD(locMinX, locMinY, Math.Abs(locMinX - locMaxX), Math.Abs(locMinY - locMaxY));
        }

        private static sdx.Matrix3x2 GetRotMatrix(double angleDeg)
        {
            return GetRotMatrix(angleDeg, new sdx.Vector2(0.5f, 0.5f));
        }

        private static sdx.Matrix3x2 GetRotMatrix(double angleDeg, sdx.Vector2 Center)
        {
            sdx.Matrix3x2 mat;
            // The angle is converted from degrees to radians, and rotation happens about Center.
            sdx.Matrix3x2.Rotation((float)(angleDeg * (Math.PI / 180.0)), Center, out mat);
            return (mat);
        }

        #endregion task helpers

        /// <summary>
        /// Get a cached DirectWrite text format for the font, creating it when not found
        /// </summary>
        /// <param name="font">Shared font to use</param>
        /// <returns>A text format object</returns>
        private dwrite.TextFormat GetTextFormat(SharedFont font)
        {
            dwrite.TextFormat format = null;
            if (System.Threading.Monitor.TryEnter(m_TextFormats, c_DMT) == false)
            {
                throw (new System.Exception("Deadlock in TextFormats handling!"));
            }
            if (m_TextFormats.TryGetValue(font, out format))
            {
                // On a hit the lock is released before the check. A cached format whose font does
                // not match the key is treated as a key collision and thrown.
                System.Threading.Monitor.Exit(m_TextFormats);
                if (format.IsFontEqual(font) == false)
                {
                    throw (new System.Exception("Key collision on text format search!"));
                }
            }
            else
            {
                format = CreateTextFormat(m_dwFactory, font);
                // A new format is cached only if its font matches. Otherwise it is returned
                // uncached, and a new one is created on each call.
                if (format.IsFontEqual(font))
                {
                    m_TextFormats.Add(font, format);
                }
                System.Threading.Monitor.Exit(m_TextFormats);
            }
            return (format);
        }
    } // RenderingEngine11
} // ElvaRo.RenderingEngine11
