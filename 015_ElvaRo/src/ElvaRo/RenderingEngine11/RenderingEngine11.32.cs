/*
 * Turns strings into measured and drawn text for a Direct3D 11 renderer, using DirectWrite layouts
 * and Direct2D drawing, with a character-count estimate when Direct2D is disabled. Drawing
 * requests become TextSettings and go to one of three engines chosen by TextFontQualityChanged.
 * The Buffer engine caches one TextBuffer per setting, renders its layout once into an alpha-only
 * texture and then draws that texture as a quad. The Layout and Direct engines draw straight onto
 * the shared Direct2D target. The buffer dictionary is guarded by a spin lock and the format cache
 * by a monitor, and the frame counter drives expiry of unused buffers.
 */
using System;
using System.Collections.Generic;
using SharpDX;
using SharpDX.Mathematics.Interop;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using SharpDX.DXGI;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo;
using SharpDX.WIC;
namespace ElvaRo.RenderingEngine11
{
      internal partial class RenderingEngine11 : RenderingEngine.RenderingEngineBase, ElvaRo.RenderingDefinitions.IDebugRE
    {
        #region Text Render support e.g. Direct2D & DirectWrite

        #region Text rendering

        /// <summary>
        /// Evicts cached buffers that are not in use and have gone unused for more than
        /// m_TextCacheLifetime frames, or every idle buffer when DisposeAll is set. For example,
        /// with frame count 1000, LastUseFrame 900 and a lifetime of 60, the gap of 100 exceeds 60
        /// and the buffer is removed. A buffer with IsInUse set is kept even under DisposeAll.
        /// </summary>
        private void CleanupTextBuffers(bool DisposeAll = false)
        {
            if (m_TextBuffers == null) return;
            // If the spin lock cannot be taken within its limit, nothing is evicted on this call.
            if (GetAccessWithSpinLock(ref m_TextBuffersLock, 5))
            {
                Dictionary<TextSettings, TextBuffer>.Enumerator e = m_TextBuffers.GetEnumerator();
                // Keys are collected first and removed afterwards, because removing from a
                // Dictionary while enumerating it invalidates the enumerator.
                List<TextSettings> removable = new List<TextSettings>();

                while (e.MoveNext())
                {
                    if (!e.Current.Value.IsInUse)
                    {
                        if (DisposeAll || m_uiFrameCount - e.Current.Value.LastUseFrame > m_TextCacheLifetime)
                        {
                            removable.Add(e.Current.Key);
                        }
                    }
                }
                e.Dispose();

                foreach (TextSettings item in removable)
                {
                    TextBuffer buf;
                    // TryGetValue fetches the buffer so it can be disposed after its entry leaves
                    // the dictionary.
                    if (m_TextBuffers.TryGetValue(item, out buf))
                    {
                        m_TextBuffers.Remove(item);
                        DisposeTextBuffer(ref buf);
                    }
                }
                removable.Clear();
                ReleaseAccessToSpinLock(ref m_TextBuffersLock);
            }
        }

        /// <summary>
        /// Disposes TextBuffer and set its object reference to null.
        /// </summary>
        private static void DisposeTextBuffer(ref TextBuffer buf)
        {
            // The texture, draw data and layout are released in that order. Passing buf by ref
            // lets the final null assignment clear the caller's variable as well.
            if (buf.Texture != null)
            {
                buf.Texture.Dispose();
                if (!buf.Texture.IsDisposed) buf.Texture.Dispose();
                buf.Texture = null;
            }
            if (buf.DrawData != null)
            {
                buf.DrawData.Dispose();
                buf.DrawData = null;
            }
            buf.Layout.Dispose();
            buf.Layout = null;
            buf = null;
        }

        /// <summary>
        /// Disposes every cached TextFormat and empties the cache. Throws if the monitor on
        /// m_TextFormats cannot be taken within c_DMT, so a stalled holder fails loudly instead of
        /// blocking forever.
        /// </summary>
        private void CleanupFormats()
        {
            if (!System.Threading.Monitor.TryEnter(m_TextFormats, c_DMT))
            {
                throw new Exception("Deadlock in TextFormats handling!");
            }
            try
            {
                IEnumerator<TextFormat> e = m_TextFormats.Values.GetEnumerator();
                while (e.MoveNext())
                {
                    e.Current.Dispose();
                }
                // Clearing after disposal keeps disposed formats from being handed out again.
                m_TextFormats.Clear();
            }
            finally
            {
                System.Threading.Monitor.Exit(m_TextFormats);
            }
        }




        /// <summary>
        /// Chooses the text engine from the quality setting and the available Direct2D features.
        /// Without Direct2D, text is not drawn at all. High quality uses the Layout engine only
        /// when Direct2D 1 is present, and otherwise drops the quality to Mid and uses the Buffer
        /// engine. Every other quality uses Buffer. This method never selects the Direct engine.
        /// </summary>
        private void TextFontQualityChanged()
        {
            if (!m_bD2DEnabled)
            {
                m_TextEngine = TextEngine.None;
                return;
            }

            if (m_fontsQuality == FontsRenderingQuality.High)
            {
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

        // Summary:
        //     Creates text for rendering
        //
        // Returns:
        //     The layout object. NOTE! That's a reference to cached data and NOT a new object!
        public SharpDX.DirectWrite.TextLayout GetLayout(string text, SharedFont font, float fMaxWidth = 0, float fMaxHeight = 0)
        {
            // Lays out text centred both ways and searches the buffer cache, so the caller
            // receives a layout that carries an extra reference.
            return GetLayout(text, font, ElvaRo.RenderingDefinitions.Alignment.Center
                    , ElvaRo.RenderingDefinitions.Alignment.Center, fMaxWidth, fMaxHeight, true);
        }

        /// <summary>
        /// Builds a fresh uncached layout when Search is false, with Near alignment and no width or
        /// height bound. GetTextBuffer uses this to create a new buffer's layout.
        /// </summary>
        internal SharpDX.DirectWrite.TextLayout GetLayout(TextSettings Settings, bool Search = true)
        {
            return GetLayout(Settings.Text,
                    Settings.Font,
                    ElvaRo.RenderingDefinitions.Alignment.Near,
                    ElvaRo.RenderingDefinitions.Alignment.Near,
                    0,
                    0,
                    Search);
        }

        // Summary:
        //     Creates text for rendering
        //
        // Parameters:
        //   fMaxWidth :
        //     0 if there is no need to restrict, otherwise something like drawingAreaBruttoSize.X
        //
        //   fMaxHeight :
        //     0 if there is no need to restrict, otherwise something like drawingAreaBruttoSize.Y
        //
        // Returns:
        //     The layout object. NOTE! If search == true -> That's a reference to cached
        //     data and NOT a new object!
        public SharpDX.DirectWrite.TextLayout GetLayout(string text, SharedFont font, Alignment hLayout, Alignment vLayout, float fMaxWidth = 0, float fMaxHeight = 0, bool search = true)
        {
            // On the cached path, the alignment and size arguments are not used. The lookup key
            // always has Center alignment, zero angle and a fixed colour, so one cached layout
            // serves every call with the same text, font and quality.
            if (search)
            {
                TextBuffer buf = GetTextBuffer(new TextSettings()
                {
                    Text = text,
                    AlignHPos = ElvaRo.RenderingDefinitions.Alignment.Center,
                    AlignVPos = ElvaRo.RenderingDefinitions.Alignment.Center,
                    Angle = 0,
                    Color = ElvaRo.RenderingDefinitions.ColorRD.Azure,
                    Font = font,
                    FontQuality = m_fontsQuality
                });

                // An extra COM reference is added because the layout stays owned by the cache; the
                // caller must release it, as the measuring and direct drawing paths do with
                // ReleaseReference. A one-off layout is not cached and passes to the caller.
                if (!buf.RemoveAfterUse)
                    System.Runtime.InteropServices.Marshal.AddRef(buf.Layout.NativePointer);
                // GetTextBuffer marks the buffer as in use, and the flag is cleared at once
                // because only the layout leaves this method.
                buf.IsInUse = false;
                return buf.Layout;
            }
            else
            {
                // The range covers the whole string, so underline and strikeout apply to every
                // character.
                SharpDX.DirectWrite.TextRange range = new SharpDX.DirectWrite.TextRange(0, text.Length);
                SharpDX.DirectWrite.TextLayout result;
                SharpDX.DirectWrite.TextFormat tf = GetTextFormat(font, hLayout, vLayout);

                // Format can be cached since it contains no state-altering methods 
                // except base.Dispose()
                result = new TextLayout(m_dwFactory, text, tf, fMaxWidth, fMaxHeight);

                if (font.Underline) result.SetUnderline(true, range);
                if (font.Strikeout) result.SetStrikethrough(true, range);
                return result;
            }
        }


        /// <summary>
        /// Returns the size of the visible ink of the text in pixels, with a character-count
        /// estimate when Direct2D is off.
        /// </summary>
        public override ElvaRo.RenderingDefinitions.RectangleRD MeasureStringTight(string text, ElvaRo.RenderingDefinitions.SharedFont font)
        {
            if (!m_bD2DEnabled)
            {
                // Environment.NewLine comes first in the separator list, so it is matched as one
                // break before its single characters are.
                string[] Rows = text.Split(new string[] { Environment.NewLine, "\n\r", "\r", "\n" }, StringSplitOptions.None);
                int MaxRowLength = 0;
                foreach (string str in Rows)
                {
                    if (str.Length > MaxRowLength)
                        MaxRowLength = str.Length;
                }
                int RowCount = Rows.Length;
                // Each row is one font height tall, plus half a pixel per gap between rows, and
                // each character is taken as half the font height wide. For example, "ab\ncde" at
                // height 10 gives 2 rows with at most 3 characters. Height is Math.Round(20.5),
                // which is 20 under round-half-to-even, and width is Math.Round(15), which is 15.
                int FontHPix = (int)Math.Round(RowCount * font.Height + (RowCount - 1) * 0.5f);
                int FontWPix = (int)Math.Round(MaxRowLength * font.Height * 0.5f);
                return new RectangleRD(0, 0, FontWPix, FontHPix);
            }
            else
            {
                SharpDX.DirectWrite.TextLayout Token = GetLayout(text, font);
                if (Token != null)
                {
                    RectangleRD TextRect = new RectangleRD();
                    TextRect.Height = Token.GetVisibleHeight(false);
                    TextRect.Width = Token.GetVisibleWidth(false);

                    // The visible sizes are converted from layout units to pixels per axis and
                    // rounded up, so the rectangle never clips the ink.
                    TextRect.Height = (int)Math.Ceiling(ToTextPix(TextRect.Height, false));
                    TextRect.Width = (int)Math.Ceiling(ToTextPix(TextRect.Width, true));

                    // Releases the extra reference that the cached GetLayout added. Without this,
                    // the cached layout would never be freed.
                    ReleaseReference(Token, true);
                    return TextRect;
                }
                else
                    return new RectangleRD(0, 0, 10, 10);

            }
        }
        /// <summary>
        /// Same as MeasureStringTight, except that the layout sizes are used without ToTextPix
        /// conversion and 2 is added to the height before rounding up.
        /// </summary>
        public override ElvaRo.RenderingDefinitions.RectangleRD MeasureString(string text, ElvaRo.RenderingDefinitions.SharedFont font)
        {
            if (!m_bD2DEnabled)
            {
                return MeasureStringFallback(text, font);
            }
            else
            {
                SharpDX.DirectWrite.TextLayout Token = GetLayout(text, font);
                if (Token != null)
                {
                    // Adding 2 before Math.Ceiling means a visible height of 13.2 becomes 16.
                    RectangleRD TextRect = new RectangleRD(0, 0,
                        (int)Math.Ceiling(Token.GetVisibleWidth(false)),
                        (int)Math.Ceiling(Token.GetVisibleHeight(false) + 2));

                    ReleaseReference(Token, true);
                    return TextRect;
                }
                else
                    return new RectangleRD(0, 0, 10, 10);

            }
        }

        public override void DrawString(string text, PointFloat location, SharedFont font, ColorRD color, Alignment horizontalAlign, Alignment verticalAlign)
        {
            // No text is drawn when Direct2D text is unavailable.
            if (m_TextEngine == TextEngine.None) return;
            DrawTextSettings(new TextSettings
            {
                Angle = 0,
                Color = color,
                Font = font,
                Text = text,
                AlignHPos = horizontalAlign,
                AlignVPos = verticalAlign,
                FontQuality = m_fontsQuality
            }, location);
        }

        /// <summary>
        /// The text is always centred on location, and the angle is carried into the settings so
        /// the chosen engine rotates it.
        /// </summary>
        public override void DrawRotatedString(string text, PointFloat location, PointFloat anchor, SharedFont font, ColorRD color, double angle, ref RectangleRD rectTextMeasured)
        {
            if (m_TextEngine == TextEngine.None) return;
            DrawTextSettings(new TextSettings
            {
                Angle = angle,
                Color = color,
                Font = font,
                Text = text,
                AlignHPos = Alignment.Center,
                AlignVPos = Alignment.Center,
                FontQuality = m_fontsQuality
            }, location);
        }

        public override void DrawRotatedString(BatchTextDrawItem btdi)
        {
            if (m_TextEngine == TextEngine.None) return;
            // A null item or empty text is skipped silently, so batches can contain placeholders.
            if (btdi == null || string.IsNullOrEmpty(btdi.m_strText)) return;
            DrawTextSettings(new TextSettings
            {
                Angle = btdi.m_dAngle,
                Color = btdi.m_color,
                Font = btdi.m_font,
                Text = btdi.m_strText,
                AlignHPos = btdi.m_enumHorizontalAlign,
                AlignVPos = btdi.m_enumVerticalAlign,
                FontQuality = m_fontsQuality
            }, btdi.m_pnLocation);
        }

        /// <summary>
        /// Items are drawn one at a time in list order, so later items paint over earlier ones.
        /// </summary>
        public override void DrawRotatedStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
        {
            foreach (BatchTextDrawItem btdi in listItems)
            {
                DrawRotatedString(btdi);
            }
        }


        /// <summary>
        /// Contour batches go through the same per-item path as plain batches.
        /// </summary>
        public override void DrawRotatedContourStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
        {
            foreach (BatchTextDrawItem btdi in listItems)
            {
                DrawRotatedString(btdi);
            }
        }

        /// <summary>
        /// Sends the settings to the engine chosen in TextFontQualityChanged. Buffer and Layout go
        /// through the buffer cache, and Direct draws a cached layout immediately.
        /// </summary>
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
                    
                    // The cached path returns a layout with an extra reference, which
                    // ReleaseReference drops once drawing has finished.
                    SharpDX.DirectWrite.TextLayout Layout = GetLayout(textSettings.Text, textSettings.Font,
                        textSettings.AlignHPos, textSettings.AlignVPos, 0, 0, true);
                    if (Layout != null)
                    {
                        DrawTextDirect(textSettings.Text, Layout, location, textSettings.Font, textSettings.Color, textSettings.Angle);
                        ReleaseReference(Layout, true);
                    }
                    break;
                case TextEngine.None:

                    break;
            }
        }


        #endregion
        #region Fallback and DirectText draw
        /// <summary>
        /// Estimates the text size from its row and character count when Direct2D text rendering is not available.
        /// </summary>
        private RectangleRD MeasureStringFallback(string text, SharedFont font)
        {
            // Only valid while Direct2D is disabled. It uses the same estimate as
            // MeasureStringTight, and a call with Direct2D enabled is treated as a usage error.
            if (m_bD2DEnabled) throw new Exception("Using fallback text measurement with D2D available!");
            string[] Rows = text.Split(new string[] { Environment.NewLine, "\n\r", "\r", "\n" }, StringSplitOptions.None);
            int MaxRowLength = 0;
            foreach (string str in Rows)
            {
                if (str.Length > MaxRowLength)
                    MaxRowLength = str.Length;
            }
            int RowCount = Rows.Length;
            int FontHPix = (int)Math.Round(RowCount * font.Height + (RowCount - 1) * 0.5f);
            int FontWPix = (int)Math.Round(MaxRowLength * font.Height * 0.5f);
            return new RectangleRD(0, 0, FontWPix, FontHPix);
        }

        /// <summary>
        /// Draws the string straight onto the shared Direct2D target, rotated about location by the
        /// negated angle in degrees. It needs Direct2D 1 support and otherwise only logs a message.
        /// </summary>
        private void DrawTextDirect(string text, SharpDX.DirectWrite.TextLayout layout, PointFloat location, SharedFont font, ColorRD color, double angle)
        {
            if (!m_bHasD2D1)
            {
                Console.WriteLine("Tried to use layout text rendering without DX11 D2D support.");
                return;
            }

            SharpDX.DirectWrite.TextFormat format = GetTextFormat(font);
            // Right and Bottom add the layout's width and height as offsets from location.
            RawRectangleF TextBox = new RawRectangleF()
            {
                Left = (int)location.X,
                Top = (int)location.Y,
                Right = (int)(location.X + layout.Metrics.Width),
                Bottom = (int)(location.Y + layout.Metrics.Height)
            };

            // The brush comes from GetSolidColorBrush for the requested colour.
            SharpDX.Direct2D1.SolidColorBrush brush = GetSolidColorBrush(color);

            // Negating the angle flips the rotation direction of the caller's angle. The transform
            // is left on the target after the call.
            Matrix3x2 TransMatrix = GetRotMatrix(-angle, new Vector2(location.X, location.Y));
            m_d2dRenderTarget.Transform = TransMatrix;
            // BeginDraw and EndDraw are called here only when no drawing session is already open
            // (m_Open false). Nesting BeginDraw inside an open session is not allowed by Direct2D.
            if (!m_Open) m_d2dRenderTarget.BeginDraw();

            m_d2dRenderTarget.DrawText(text,
                format,
                TextBox,
                brush);

            if (!m_Open) m_d2dRenderTarget.EndDraw();
        }
        #endregion
        #region TextBuffer Engine
        /// <summary>
        /// Looks up or creates the cached buffer, draws it at Position, and then clears the in-use
        /// flag that GetTextBuffer set, so eviction can reclaim the buffer later.
        /// </summary>
        private void DrawTextBuffer(TextSettings Settings, PointFloat Position)
        {
            TextBuffer Buf = GetTextBuffer(Settings);
            Buf.Position = Position;
            DrawTextBuffer(Buf);
            Buf.IsInUse = false;
        }

        /// <summary>
        /// Returns a buffer for the settings, either from the cache or newly built, with IsInUse
        /// set. The caller must clear that flag after drawing.
        /// </summary>
        private TextBuffer GetTextBuffer(TextSettings settings)
        {
            // If the spin lock is not taken within its limit, the lookup still proceeds, and the
            // lock is released at the end only if it was actually taken.
            bool MonitorTaken = GetAccessWithSpinLock(ref m_TextBuffersLock, 10);

            TextBuffer buf = null;
            bool RemovablePrevious = false;
            bool Found;

            Found = m_TextBuffers.TryGetValue(settings, out buf);

            if (Found)
            {
                // The request is applied to the cached entry with InitChangeableSettings before
                // RenderingEquals compares them. An entry whose rendering still differs is left in
                // the cache, and a one-off buffer is built instead.
                buf.Settings.InitChangeableSettings(settings);
                buf.LastUseFrame = m_uiFrameCount;
                if (!buf.Settings.RenderingEquals(settings))
                {
                    RemovablePrevious = true;
                    Found = false;
                }
            }

            if (!Found)
            {
                // The layout is built uncached (search false), so this does not call back into
                // GetTextBuffer.
                SharpDX.DirectWrite.TextLayout layout = GetLayout(settings, false);
                buf = new TextBuffer(settings, layout, m_uiFrameCount, m_sizeTextDpiFactor);

                if(layout != null)
                {
                    //If generation of the Buffer failed -> Dispose it
                    if (buf == null)
                    {
                        ReleaseReference(layout, true);
                        throw new Exception("Generated empty buffer");
                    }
                    // The key is already present, and Dictionary.Add would throw on a duplicate,
                    // so the replacement is marked to be disposed after its single use.
                    if (RemovablePrevious)
                        buf.RemoveAfterUse = true;
                    else
                    {
                        m_TextBuffers.Add(settings, buf);
                    }
                }
                else
                {
                    // A buffer without a layout is never cached and is discarded after use.
                    buf.RemoveAfterUse = true;
                }


                // A buffer built with an error state is still returned, and only a warning message
                // is emitted.
                if (buf.ErrorState != TextBufferState.None)
                {
                    EmitEngineMessage(ElvaRo.WPF.Charting.MessageSeverity.Warning, 
                        ElvaRo.WPF.Charting.EngineMessageType.InvalidPropertySetting,
                        "Bad rendering output produced", 
                        "Requested text settings were invalid and the text might not have been rendered correctly",
                        this, this, DateTime.Now);
                }
            }
            // Set under the lock so CleanupTextBuffers cannot evict the buffer while the caller is
            // drawing it.
            buf.IsInUse = true;

            if (MonitorTaken) ReleaseAccessToSpinLock(ref m_TextBuffersLock);
            return buf;
        }

        

        private object GetTextBuffers(TextSettings[] arraySettings)
        {
            return null;
        }

        /// <summary>
        /// Draws a buffer's layout directly onto the shared Direct2D target at its aligned
        /// position, without an intermediate texture. It needs Direct2D 1.
        /// </summary>
        private void DrawTextLayout(TextSettings Settings, PointFloat Position)
        {
            if (!m_bHasD2D1)
            {
                Console.WriteLine("Tried to use layout text rendering without DX11 D2D support.");
                return;
            }
            TextBuffer Buf = GetTextBuffer(Settings);
            Buf.Position = Position;
            var Engine = m_d2dRenderTarget;
            // Antialiasing follows the current quality setting through ToTextAliasMode.
            Engine.TextAntialiasMode = m_fontsQuality.ToTextAliasMode();
            // renderToOrigo is false, so the buffer's aligned position is used. The session is
            // opened and closed here only if none is already open.
            RenderBuffer(Buf, Engine, false, !m_Open);
            Buf.IsInUse = false;
            // One-off buffers are disposed right after drawing because no cache entry will ever
            // release them.
            if (Buf.RemoveAfterUse && Buf.Layout != null)
                DisposeTextBuffer(ref Buf);
        }
        #endregion
        #region Render

        /// <summary>
        /// Renders the buffer's text once into its own alpha-only texture. It creates the texture
        /// on first use, then draws through a Direct2D target on the texture's surface, or through
        /// the WIC fallback when Direct2D 1 is unavailable. Each call counts as a cache miss.
        /// </summary>
        private void RenderBuffer(TextBuffer buffer)
        {
            buffer.Rendered = true;
            CacheMiss++;
            if (buffer.Texture == null)
            {
                Texture2DDescription TexDesc = m_D2DBufferDescTemplate;

                // Two pixels are added to each side length to leave a one-pixel border around the
                // rotated text. For example, a rotated width of 37.2 gives 38 + 2 = 40. The later
                // offsets of +1 when rendering and -1 when drawing depend on this border.
                TexDesc.Width = (int)Math.Ceiling(buffer.RotatedRect.Width) + 2;
                TexDesc.Height = (int)Math.Ceiling(buffer.RotatedRect.Height) + 2;
                TexDesc.BindFlags = SharpDX.Direct3D11.BindFlags.ShaderResource | SharpDX.Direct3D11.BindFlags.RenderTarget;
                TexDesc.CpuAccessFlags = CpuAccessFlags.None;
                TexDesc.Usage = ResourceUsage.Default;
                // A8_UNorm stores only coverage, so the colour is applied when the texture is
                // drawn and not stored in the texture.
                TexDesc.Format = Format.A8_UNorm;

                if (TexDesc.Width > 0 && TexDesc.Height > 0)
                    buffer.TextureSize = new SizeInt(TexDesc.Width, TexDesc.Height);
                else return;

                SharpDX.Direct3D11.Texture2D RenderTexture = new SharpDX.Direct3D11.Texture2D(m_device, TexDesc);
                UpdateTextureDebugName(RenderTexture, "\"" + buffer.Settings.Text + "\"");
                buffer.Texture = new TextureUV(this, RenderTexture,false);
                buffer.Texture.m_format = TexDesc.Format;
                buffer.TextureCpuWritable = false;
                buffer.IsInUse = true;
            }

            if (m_bHasD2D1)
            {


                // The Direct2D target wraps the texture's DXGI surface, which makes Direct2D draw
                // straight into the texture. The pixel format of the properties is changed to
                // match the texture's format.
                Surface RTSurface = buffer.Texture.m_texture.QueryInterface<Surface>();
                m_d2Drtp.PixelFormat.Format = buffer.Texture.m_format;


                RenderTarget RenderTarget = new RenderTarget(m_d2Factory, RTSurface, m_d2Drtp);
                RenderTarget.Tag = "RenderBuffer/Create new";

                RenderTarget.DotsPerInch = m_sizeTextDPI;
                RenderTarget.TextAntialiasMode = m_fontsQuality == FontsRenderingQuality.Min ?
                                TextAntialiasMode.Aliased : TextAntialiasMode.Grayscale;

                RenderTarget.AntialiasMode = AntialiasMode.PerPrimitive;

                // Renders at the origin and opens its own drawing session, because this target
                // belongs to this call alone.
                RenderBuffer(buffer, RenderTarget, true, true);

                // The temporary target and surface are released once drawing is finished. The
                // texture itself stays with the buffer.
                DisposeItem<SharpDX.Direct2D1.RenderTarget>(ref RenderTarget);
                DisposeItem<SharpDX.DXGI.Surface>(ref RTSurface);
            }
            else
            {
                // Without Direct2D 1, the text is rasterised through WIC on the CPU and uploaded.
                RenderBufferToTexture(buffer);
            }
        }

        /// <summary>
        /// Draws the text layout of the buffer to the given render target.
        /// </summary>
        private void RenderBuffer(TextBuffer buffer, RenderTarget renderTarget, bool renderToOrigo, bool openTargetDrawing)
        {
            // Draws one buffer's layout onto renderTarget. For the shared target it draws at the
            // aligned position, clipped to the current clip rectangle. For a private texture
            // target it draws at the origin plus the one-pixel border. When openTargetDrawing is
            // set, it also opens and closes the drawing session and checks the result.
            if (m_device == null || m_device.IsDisposed) return;
            bool SharedRenderTarget, OwnRenderTarget;

            if (renderTarget == m_d2dRenderTarget)
            {
                SharedRenderTarget = true;
                OwnRenderTarget = false;
            }
            else
            {
                SharedRenderTarget = false;
                OwnRenderTarget = true;
            }

            buffer.LastUseFrame = m_uiFrameCount;

            SharpDX.Direct2D1.SolidColorBrush brush = null;
            // Alpha-only targets cannot use a coloured brush, so a brush is fetched only for
            // colour targets.
            if (renderTarget.PixelFormat.Format != SharpDX.DXGI.Format.A8_UNorm)
                brush = GetSolidColorBrush(buffer.Settings.Color);

            SharpDX.DirectWrite.TextLayout layout = buffer.Layout;
            if (layout == null)
            {
                // A buffer without a layout cannot be drawn, so it is released here. Only this
                // method's own reference is cleared.
                DisposeTextBuffer(ref buffer);
                return;
            }

            Vector2 Position = new Vector2();
            if (!renderToOrigo)
            {
                Position = buffer.GetAlignedPosition();
            }
            else
            {
                // Adding 1 to both components skips the one-pixel border that was reserved when
                // the texture was sized.
                Position += (int)(1);
            }


            // The buffer's own transform is applied first, then a move to the centre of the
            // rotated rectangle in text DIPs. For example, at the origin with a 38 by 12
            // rectangle, the centre is at pixel (20, 7) before conversion.
            Matrix3x2 FinalTransformation = buffer.TransMatrix
                * Matrix3x2.Translation(ToTextDIP(Position.X + buffer.RotatedRect.Width / 2, true), ToTextDIP(Position.Y + buffer.RotatedRect.Height / 2, false));

            bool bDraw = true;

            if (SharedRenderTarget)
            {
                // The clip rectangle is computed in untransformed DIPs, so the transform is reset
                // before the clip is pushed.
                renderTarget.Transform = Matrix3x2.Identity;
                RectangleRD ClipRect = ToTextDip(buffer.GetAlignedRect());
                RectangleRD TempClipRect = ToTextDip(GetClipRect());

                // An empty clip rectangle means no clipping is active, so only the text's own
                // rectangle limits drawing.
                if (!TempClipRect.IsEmpty)
                {
                    ClipRect.Intersect(TempClipRect);
                }

                if (ClipRect.IsEmpty)
                {
                    bDraw = false;
                    // Text that lies fully outside the clip is skipped. No session is opened for
                    // it, so none is closed either.
                    openTargetDrawing = false;
                }
                else
                {
                    if (openTargetDrawing) renderTarget.BeginDraw();
                    renderTarget.PushAxisAlignedClip(ClipRect.ToRawRectF(), AntialiasMode.Aliased);
                }

            }
            else
            {
                if (openTargetDrawing) renderTarget.BeginDraw();
            }

            renderTarget.Transform = FinalTransformation;

            if (bDraw)
            {
                // A private texture is cleared to transparent so that nothing from an earlier
                // render shows through.
                if (OwnRenderTarget) renderTarget.Clear(c_ColorTransparent);
                if (renderTarget.PixelFormat.Format == SharpDX.DXGI.Format.A8_UNorm)
                {
                    bool Disposable = false;
                    // If no alpha brush exists yet, one is created for this target and disposed
                    // right after drawing, because a Direct2D brush belongs to the target that
                    // created it.
                    if (m_brushWhite == null)
                    {
                        m_brushWhite = new SolidColorBrush(renderTarget, new RawColor4(0, 0, 0, 255));
                        Disposable = true;
                    }

                    renderTarget.DrawTextLayout(new RawVector2 { X = m_pfLineOffset.X, Y = m_pfLineOffset.Y }, layout, m_brushWhite, DrawTextOptions.None);
                    if (Disposable)
                    {
                        DisposeItem<SharpDX.Direct2D1.SolidColorBrush>(ref m_brushWhite);
                    }
                }
                else
                {
                    // NoSnap keeps the text at the fractional position given by the transform
                    // instead of snapping it to pixels.
                    renderTarget.DrawTextLayout(new RawVector2(), layout, brush, DrawTextOptions.NoSnap);
                    if (SharedRenderTarget) renderTarget.PopAxisAlignedClip();
                }

                if (openTargetDrawing)
                {
                    long t1 = 0, t2 = 0;
                    // EndDraw reports two tags. Any non-zero tag, or a removed device, raises
                    // RenderEngineException instead of leaving a texture that was only partly
                    // drawn.
                    if (!renderTarget.IsDisposed) renderTarget.EndDraw(out t1, out t2);
                    else throw new RenderEngineException("Text rendering failed (renderTarget is disposed), D3D device became invalid or EndDraw returned failure code", m_device.DeviceRemovedReason.Code);
                    if (m_device.DeviceRemovedReason.Failure || t1 != 0 || t2 != 0)
                    {
                        throw new RenderEngineException("Text rendering failed, D3D device became invalid or EndDraw returned failure code", m_device.DeviceRemovedReason.Code);
                    }
                }
            }
            else
            {
                if (openTargetDrawing) renderTarget.EndDraw();
            }


        }

        /// <summary>
        /// Rasterises the buffer through a WIC 8-bit alpha bitmap and uploads the bytes into a
        /// CPU-writable texture. This is the path used when Direct2D 1 cannot draw into Direct3D
        /// textures.
        /// </summary>
        private void RenderBufferToTexture(TextBuffer buffer)
        {
            int RenderWidth = buffer.TextureSize.Width;
            int RenderHeight = buffer.TextureSize.Height;

            ImagingFactory WicFactory = new ImagingFactory();

     
            #region Draw to bitmap using Direct2D

            // One byte per pixel, sized from TextureSize, which RenderBuffer set from the padded
            // rotated rectangle.
            byte[] renderData = new byte[RenderWidth * RenderHeight];

            SharpDX.WIC.Bitmap RenderBitmap = SharpDX.WIC.Bitmap.New(WicFactory, RenderWidth, RenderHeight , SharpDX.WIC.PixelFormat.Format8bppAlpha, renderData, 0);

            RenderTargetProperties t = m_d2Drtp;
            t.PixelFormat = new SharpDX.Direct2D1.PixelFormat(Format.A8_UNorm, SharpDX.Direct2D1.AlphaMode.Premultiplied);

            WicRenderTarget RenderTarget = new WicRenderTarget(m_d2Factory, RenderBitmap, t);
            RenderTarget.TextAntialiasMode = m_fontsQuality == FontsRenderingQuality.Min ? TextAntialiasMode.Aliased : TextAntialiasMode.Grayscale;

            // The text is drawn into the bitmap, and CopyPixels then fills renderData with its
            // coverage bytes.
            RenderBuffer(buffer, RenderTarget, true, true);
            RenderBitmap.CopyPixels<byte>(renderData);

            #endregion

            #region Upload Bitmap data to dynamic Texture2D

            SharpDX.Direct3D11.Texture2D RenderTexture = buffer.Texture.m_texture;

            // The default-usage texture from RenderBuffer cannot be written by the CPU, so on the
            // first upload it is replaced by a dynamic, write-enabled texture of the same padded
            // size. Later uploads reuse that texture.
            if (!buffer.TextureCpuWritable)
            {
                //Prepare texture
                Texture2DDescription TexDesc = m_D2DBufferDescTemplate;
                TexDesc.Width = (int)Math.Ceiling(buffer.RotatedRect.Width) + 2;
                TexDesc.Height = (int)Math.Ceiling(buffer.RotatedRect.Height) + 2;
                TexDesc.CpuAccessFlags = CpuAccessFlags.Write;
                TexDesc.BindFlags = BindFlags.ShaderResource;
                TexDesc.Usage = ResourceUsage.Dynamic;
                TexDesc.Format = Format.A8_UNorm;
                buffer.TextureSize = new SizeInt(TexDesc.Width, TexDesc.Height);

                RenderTexture = new SharpDX.Direct3D11.Texture2D(m_device, TexDesc);
                RenderTexture.DebugName = "\"" + buffer.Settings.Text + "\"";
                RenderTexture.Tag = RenderTexture.DebugName;
                if (buffer.Texture.m_texture != null)
                {
                    // The replaced texture's reference is released before the buffer is pointed at
                    // the new one.
                    ReleaseReference(buffer.Texture.m_texture, true);
                }
                buffer.Texture.m_texture = RenderTexture;
                buffer.TextureCpuWritable = true;
            }

            UpdateCpuWritableResource(m_context, RenderTexture, renderData);
            renderData = new byte[0];

            #endregion
            DisposeItem<SharpDX.Direct2D1.WicRenderTarget>(ref RenderTarget);
            DisposeItem<SharpDX.WIC.ImagingFactory>(ref WicFactory);
            DisposeItem<SharpDX.WIC.Bitmap>(ref RenderBitmap);
        }

        /// <summary>
        /// Draws a cached buffer as a textured quad. The text is rendered into the texture on the
        /// first draw only, and later draws count as cache hits, so CacheHit divided by CacheTotal
        /// gives the hit rate.
        /// </summary>
        internal void DrawTextBuffer(TextBuffer buffer)
        {
            if (buffer.Empty) return;
            CacheTotal++;
            if (!buffer.Rendered)
            {
                RenderBuffer(buffer);
            }
            else
            {
                CacheHit++;
            }
            buffer.LastUseFrame = m_uiFrameCount;
            Vector2 Position = buffer.GetAlignedPosition();

            if (buffer.DrawData == null)
            {
                // Draw data is created once per buffer: a four-vertex triangle strip, which forms
                // one quad, with a 24-byte vertex stride.
                buffer.DrawData = new DrawData11(this);
                buffer.DrawData.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                buffer.DrawData.InputLayout = m_inputLayoutVSTexture;
                buffer.DrawData.VertexCount = 4;
                buffer.DrawData.VertexStride = 24;
                buffer.DrawData.Name = buffer.Settings.Text;
            }

            // One pixel is subtracted to undo the texture border, and Near horizontal alignment
            // shifts one more pixel left. For example, (100.4, 50.6) with Near becomes x = 100 - 1
            // - 1 = 98 and y = 51 - 1 = 50.
            DrawTextBuffer(buffer.Texture,
                (int)(Math.Round(Position.X) - 1 + (buffer.Settings.AlignHPos == Alignment.Near ? -1 : 0))
                , (int)(Math.Round(Position.Y) - 1), buffer.TextureSize.Width, buffer.TextureSize.Height,
                ref buffer.DrawData, buffer.Settings.Color, true);

            // One-off buffers are disposed after their only draw.
            if (buffer.RemoveAfterUse)
            {
                DisposeTextBuffer(ref buffer);
            }
        }
        #endregion
        #region Rotation rect math utils
        /// <summary>
        /// Returns the axis-aligned bounding box of a rectangle rotated by AngleR radians about its
        /// centre. Only the width and height are used, so the box is centred on the origin. For
        /// example, a 10 by 4 rectangle at a quarter turn gives (-2, -5, 4, 10).
        /// </summary>
        public static RectangleRD CalcRotatedRect(RectangleRD Rect, float AngleR)
        {
            Matrix3x2 RotMat = Matrix3x2.Rotation(AngleR);
            Vector2[] Corners = CalcRotatedCorners(ref RotMat, Rect.Width, Rect.Height);
            RectangleRD RotatedOutput = CalcRectFromCorners(ref Corners);
            return RotatedOutput;
        }

        /// <summary>
        /// Can be used to left-top to center rotations.
        /// As in e.g rotating a string from its alignment point to its carret origo
        /// </summary>
        public static Vector2[] CalcRotatedCorners(ref Matrix3x2 RotationMatrix, float Width, float Height)
        {
            // The corners are laid out around the origin in the order top-left, top-right,
            // bottom-right, bottom-left, so the rotation turns them about the rectangle's centre.
            Vector2[] Vecs = new Vector2[4];
            Vecs[0].X = -Width / 2;
            Vecs[0].Y = -Height / 2;
            Vecs[1].X = Width / 2;
            Vecs[1].Y = -Height / 2;

            Vecs[2].X = Width / 2;
            Vecs[2].Y = Height / 2;
            Vecs[3].X = -Width / 2;
            Vecs[3].Y = Height / 2;

            for (int i = 0; i < 4; i++)
            {
                // Each corner is transformed in place, overwriting the array element.
                Matrix3x2.TransformPoint(ref RotationMatrix, ref Vecs[i], out Vecs[i]);
            }
            return Vecs;
        }

        /// <summary>
        /// Builds the smallest axis-aligned rectangle that contains the four points. Any other
        /// number of points gives RectangleRD.Empty.
        /// </summary>
        public static RectangleRD CalcRectFromCorners(ref Vector2[] vecs)
        {
            if (vecs.Length != 4) return RectangleRD.Empty;
            // The minimum and maximum trackers start at opposite extremes, so the first point sets
            // all four bounds.
            float xM = float.MinValue, xm = float.MaxValue,
                yM = float.MinValue, ym = float.MaxValue;

            for (int i = 0; i < 4; i++)
            {
                if (vecs[i].X > xM)
                    xM = vecs[i].X;
                if (vecs[i].X < xm)
                    xm = vecs[i].X;

                if (vecs[i].Y > yM)
                    yM = vecs[i].Y;
                if (vecs[i].Y < ym)
                    ym = vecs[i].Y;
            }
            RectangleRD resRect = new RectangleRD(xm, ym, Math.Abs(xm - xM), Math.Abs(ym - yM));
            return resRect;
        }

        /// <summary>
        /// Rotates about (0.5, 0.5) instead of the origin.
        /// </summary>
        private static Matrix3x2 GetRotMatrix(double angleDeg)
        {
            return GetRotMatrix(angleDeg, new Vector2(.5f, .5f));
        }
        private static Matrix3x2 GetRotMatrix(double angleDeg, Vector2 Center)
        {
            Matrix3x2 res;
            // Converts degrees to radians with π/180. For example, 90 degrees becomes about
            // 1.5708.
            Matrix3x2.Rotation((float)(angleDeg * 0.017453292519943295), Center, out res);
            return res;
        }
        #endregion

        #endregion
    }
}
