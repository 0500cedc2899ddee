/*
 * Measures and draws text for a Direct3D 11 rendering engine, using DirectWrite text layouts,
 * Direct2D render targets and Direct3D textures. Measuring either estimates a size from character
 * and line counts or, when rbfwz is set, builds a temporary TextLayout and reads its metrics.
 * Every DrawString overload ends in DrawStringSB_Add, which picks a path from rbfyc: draw a cached
 * layout straight onto the main Direct2D target rbfwv, render the text into its own texture and
 * draw that as a textured quad, or build and draw a fresh layout on each call. Cached text lives
 * in Text_CacheNode entries in rbfxx, keyed by TextParameters, and both cached paths draw through
 * DrawStringSW_2DDraw; text formats and one solid brush are also reused across calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ElvaRo.Base.RenderingEngine.DrawingModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Direct3D11;
using SharpDX.DirectWrite;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using SharpDX.WIC;

namespace ElvaRo.WPF.Charting
{
    internal partial class d3d11RenderingEngine : RenderingEngineBase, ITextEngine
    {
        /// <summary>
        /// Determines the bounding rect of the given text in this engine metrics. Must be a device independent size. Use TextRenderer.MeasureText(.) instead when writing to the screen.
        ///</summary>
        /// <param name="text">Text for which to do the measuring</param>
        /// <param name="font">Font for which to do the measuring</param>
        /// <returns>Rectangle in device independent pixels.</returns>
        public override RectangleRD MeasureString(string text, FontProperties font)
        {
            // When rbfwz is false no DirectWrite object is used: each character counts as half the
            // font's pixel size wide, and each line counts as one pixel size tall plus half a
            // pixel between lines.
            if (!rbfwz)
            {
                // The separators are matched in array order at each position, so "\r\n" is taken
                // as one break before "\r" or "\n" could split it. StringSplitOptions.None keeps
                // empty lines, so a trailing newline adds a line. text must be non-null here,
                // because Split is called on it directly.
                string[] multiline = text.Split(new string[] { Environment.NewLine, "\r\n", "\n", "\r" }, StringSplitOptions.None);
                int maxCol = 0;
                foreach (String line in multiline)
                {
                    if (line.Length > maxCol)
                        maxCol = line.Length;
                }
                int numOfLines = multiline.Length;
                // Example: "ab\ncde" at SizePixels 12 gives 2 lines and 3 columns, so sizeY =
                // Math.Round(24 + 0.5) = 24 (Math.Round rounds halves to even) and sizeX =
                // Math.Round(3 * 12 * 0.5) = 18.
                int sizeY = (int)Math.Round(numOfLines * font.SizePixels + (numOfLines - 1) * 0.5f);
                int sizeX = (int)Math.Round(maxCol * font.SizePixels * 0.5f);

                return new RectangleRD(0, 0, sizeX, sizeY);
            }
            else /*Actual rendering method*/
            {
                // The layout is built with zero width and height. Its width and height are then
                // read, converted to pixels and rounded up, and the layout is disposed because it
                // exists only for this call.
                TextLayout textLayout = SW_multiLineText_create(text, font, 0f, 0f);
                if (textLayout != null)
                {
                    RectangleRD r;
                    r = new RectangleRD();
                    r.Height = TextLayoutHelper.GetLayoutHeight(textLayout, false);
                    r.Width  = TextLayoutHelper.GetLayoutWidth(textLayout, false);
                    // The flag passed to the unit conversion is true for horizontal values and
                    // false for vertical ones. Every conversion call in this file follows that
                    // pattern.
                    r.Height = (float)Math.Ceiling(SW_convertUnitToPixels(r.Height,      false));
                    r.Width  = (float)Math.Ceiling(SW_convertUnitToPixels(r.Width, true));
                    SW_Dispose(textLayout, true);
                    return r;
                }
                else
                {
                    // A layout that could not be created still yields a fixed 10 by 10 rectangle,
                    // so callers never get an empty size on this path.
                    return new RectangleRD(0, 0, 10, 10);
                }
            }
        }

        /// <summary>
        /// Gets the size of the given string in this scene.
        /// </summary>
        /// <param name="text">Text to measure</param>
        /// <param name="font">Font used to measure the text</param>
        /// <returns>Size of the given string. The rendered text will never be larger than these measurements. </returns>
        public override RectangleRD MeasureStringBounds(string text, FontProperties font)
        {
            // Null text measures as an empty rectangle before either path runs. This also keeps
            // the estimate path from calling Split on null.
            if (text == null)
                return new RectangleRD(0, 0, 0, 0);

            if (!rbfwz)
            {
                // StringSizeGetImmediate throws when rbfwz is set, so it is called only on this
                // branch.
                return StringSizeGetImmediate(text, font);
            }
            else
            {
                TextLayout textLayout = SW_multiLineText_create(text, font, 0f, 0f);
                if (textLayout != null)
                {                    
                    // Width and height are the layout sizes rounded up. Two units are added to the
                    // height before rounding, as padding below the text.
                    RectangleRD r = new RectangleRD(0, 0, (int)Math.Ceiling(TextLayoutHelper.GetLayoutWidth(textLayout, false)), (int)Math.Ceiling(TextLayoutHelper.GetLayoutHeight(textLayout, false) + 2));
                    // For text that starts with "<Scrollbar" or "<Slider", the size comes from the
                    // layout's own metrics, scaled by the X and Y components of rbfxc, instead of
                    // from the helper's layout size.
                    if (text.StartsWith("<Scrollbar") || text.StartsWith("<Slider"))
                    {  
                        r.Width  = TextLayoutHelper.ScaleToUnits(textLayout.Metrics.Width,  rbfxc.X);
                        r.Height = TextLayoutHelper.ScaleToUnits(textLayout.Metrics.Height, rbfxc.Y);
                    }

                    // Y does not hold a position here. It carries the overhang extent (bottom
                    // minus top) minus the layout height, rounded up, and is returned to the
                    // caller with the size.
                    r.Y = (float)Math.Ceiling(textLayout.OverhangMetrics.Bottom - textLayout.OverhangMetrics.Top - textLayout.Metrics.Height);

                    SW_Dispose(textLayout, true);
                    return r;
                }
                else
                {
                    return new RectangleRD(0, 0, 10, 10);
                }
            }
        }

        /// <summary>
        /// Draws the given string in this engine in the right location
        /// </summary>
        /// <param name="text">Text to draw</param>
        /// <param name="position">Position of the top-left corner of the text</param>
        /// <param name="font">Font specification</param>
        /// <param name="color">Color in RGBA</param>
        /// <param name="alignmentHorizontal">Alignment of the text horizontally.</param>
        /// <param name="alignmentVertical">Alignment of the text vertically.</param>
        public override void DrawString(string text, PointFloat position, FontProperties font, ColorRD color, StringAlignment alignmentHorizontal, StringAlignment alignmentVertical)
        {
            // With rbfyc at None no text is drawn at all. The TextParameters object is not even
            // built.
            if (rbfyc == DrawAA_Method.None)
                return;


            // Plain strings are drawn upright (Angle 0) with the engine-wide m_fontsQuality. The
            // alignments are passed on unchanged.
            DrawStringSB_Add(new TextParameters() { Angle = 0, Color = color, FontProperties = font, Text=text, m_horizontalAlignment = alignmentHorizontal, m_verticalAlignment = alignmentVertical, m_textquality = m_fontsQuality }, position);
        }

        public override void DrawString(string text, PointFloat midPoint, PointFloat rotationCenterPoint, FontProperties font, ColorRD color, double angle, ref RectangleRD rectangle)
        {
            if (rbfyc == DrawAA_Method.None)
                return;

            // The rotated overload always centres the text both ways on midPoint and passes the
            // angle through to the cached node's parameters.
            DrawStringSB_Add(new TextParameters() { Angle = angle, Color = color, FontProperties = font, Text = text, m_horizontalAlignment = StringAlignment.Center, m_verticalAlignment = StringAlignment.Center, m_textquality = m_fontsQuality }, midPoint);
        }

        /// <summary>
        /// Draws the string of the given drawing command.
        /// </summary>
        /// <param name="textDrawingCommand">Text drawing command to draw</param>
        public override void DrawString(ElvaRo.Base.RenderingEngine.DrawingModel.TextDrawingCommand textDrawingCommand)
        {

            if (rbfyc == DrawAA_Method.None)
                return;

            // A null command, or a command whose text is null or empty, is skipped silently.
            if (textDrawingCommand != null && !String.IsNullOrEmpty(textDrawingCommand.Text))
                DrawStringSB_Add(new TextParameters() { Angle = textDrawingCommand.m_dAngle, Color = textDrawingCommand.m_color, FontProperties = textDrawingCommand.font, Text = textDrawingCommand.Text, m_horizontalAlignment = textDrawingCommand.m_horizontalAlignment, m_verticalAlignment = textDrawingCommand.m_verticalAlignment, m_textquality=m_fontsQuality }, textDrawingCommand.midPoint);
        }


        public override void DrawString(List<ElvaRo.Base.RenderingEngine.DrawingModel.TextDrawingCommand> commandList, bool isScreenCoord = false)
        {
            // Commands go through the single-command overload in list order, so null and empty
            // entries are skipped there. commandList itself must be non-null.
            foreach (TextDrawingCommand cmd in commandList)
            {
                DrawString(cmd);
            }
        }

        /// <summary>
        /// Draws all the strings in the given list.
        /// </summary>
        /// <param name="commandList">List of all the strings to be drawn.</param>
        /// <param name="isScreenCoord">if the given coordinates are in screen or scene coordinates</param>
        public override void DrawStringImmediate(List<ElvaRo.Base.RenderingEngine.DrawingModel.TextDrawingCommand> commandList, bool isScreenCoord = false)
        {
            // This takes the same path as DrawString for a list: each command is still dispatched
            // by rbfyc through DrawStringSB_Add.
            foreach (TextDrawingCommand cmd in commandList)
            {
                DrawString(cmd);
            }
        }

        private void DrawStringSB_Add(TextParameters param, PointFloat position)
        {
            // Direct3D renders the text into a cached texture and draws it as a quad. Direct2D
            // draws the cached layout onto rbfwv. WindowsOnly builds, draws and disposes a layout
            // on every call. Any other value, None included, draws nothing.
            switch (rbfyc)
            {
                default:
                    return;
                case DrawAA_Method.Direct3D:
                    DrawString_OnTexture(param, position);
                    return;
                case DrawAA_Method.Direct2D:
                    DrawString_2DDraw(param, position);
                    return;
                case DrawAA_Method.None:
                    return;
                case DrawAA_Method.WindowsOnly:
                    // This layout is not cached, so it is disposed right after the draw. When
                    // creation returns null, the text is silently not drawn.
                    TextLayout textLayout = SW_multiLineText_create(param.Text, param.FontProperties, param.m_horizontalAlignment, param.m_verticalAlignment, 0f, 0f, true);
                    if (textLayout != null)
                    {
                        SW_2DDrawString(param.Text, textLayout, position, param.FontProperties, param.Color, param.Angle);
                        SW_Dispose(textLayout, true);
                    }                
                    return;
            }
        }

        private RectangleRD StringSizeGetImmediate(string text, FontProperties font)
        {

            // This estimate may only be used when rbfwz is false. MeasureStringBounds checks that
            // flag before calling here.
            if (rbfwz)
                throw new Exception("Error, cannot measure a string when GPU-only rendering is enabled");

            string[] multiline = text.Split(new string[] { Environment.NewLine, "\r\n", "\n", "\r" }, StringSplitOptions.None);
            int maxCol = 0;
            foreach (String line in multiline)
            {
                if (line.Length > maxCol)
                    maxCol = line.Length;
            }
            int numOfLines = multiline.Length;
            int sizeY = (int)Math.Round(numOfLines * font.SizePixels + (numOfLines - 1) * 0.5f);
            int sizeX = (int)Math.Round(maxCol * font.SizePixels * 0.5f);

            return new RectangleRD(0, 0, sizeX, sizeY);
        }

        /// <summary>
        /// Uses the GPU (2D draws) to draw a text.
        /// </summary>
        /// <param name="font">Font specification</param>
        /// <param name="textLayout">SharpDX.DirectWrite.TextLayout pointer to default direct2d text layout</param>
        /// <param name="position">Position of where to render the text</param>
        /// <param name="text">Text to draw</param>
        private void SW_2DDrawString(string text, TextLayout textLayout, PointFloat position, FontProperties font, ColorRD color, double rotationAngle)
        {
            // Until rbfxa is set there is no Direct2D target to draw on, so the call only writes a
            // console message and returns.
            if (!rbfxa)
            {

                Console.WriteLine("Cannot draw text layout, text engine not initialized");
                return;
            }

            TextFormat message_directWriteTextFormat = SW_getTextFormatFromCache(font);
            // The rectangle starts at the position with its fractional part dropped and takes its
            // size from the layout metrics, also truncated. Example: position (10.7, 5.2) with
            // metrics 40.9 x 12.3 gives (10, 5, 50, 17).
            RawRectangleF layoutRect = new RawRectangleF((int)position.X, (int)position.Y, (int)position.X + (int)textLayout.Metrics.Width, (int)position.Y + (int)textLayout.Metrics.Height);

            SharpDX.Direct2D1.SolidColorBrush ColorBrush = SW_getBrushFromColorCache(color);
            // The angle is negated before being passed to the clockwise helper, and the rotation
            // is about the text's position. The transform stays set on rbfwv after this call
            // returns.
            Matrix3x2 mat = rotateMatrixClockWise(-rotationAngle, new Vector2(position.X, position.Y));
            rbfwv.Transform = mat;

            // When rbfyg is set no BeginDraw/EndDraw pair is issued here, so a surrounding pair
            // must already be open on rbfwv for DrawText to be valid.
            if (!rbfyg)
                rbfwv.BeginDraw();
            // The text is drawn with the cached TextFormat from the font, not with textLayout. The
            // layout only supplies the rectangle's size.
            rbfwv.DrawText(text, message_directWriteTextFormat, layoutRect, ColorBrush);
            if (!rbfyg)
                rbfwv.EndDraw();

        }

        private void DrawString_OnTexture(TextParameters param, PointFloat position)
        {
            // The lookup marks the node as needing drawing. DrawStringSW_Declare then renders its
            // texture if needed and queues the quad at the position, and the flag is cleared
            // afterwards.
            Text_CacheNode textNode = cachedText_getOrCreateTempchedText(param);
            textNode.m_point = position;
            DrawStringSW_Declare(textNode);
            textNode.m_stringMustBeDrawn = false;
        }

        private Text_CacheNode cachedText_getOrCreateTempchedText(TextParameters param)
        {
       
            // The returned flag decides whether cachedText_discardLock runs before returning.
            // Every path through this method reaches that check.
            bool ConcurrentDictionaryConsistencyIsDestroyed = cachedText_hasLock(ref rbfxy, 10);
            Text_CacheNode cachedText = null;
            bool mustAddOrReplace = false;
            bool found = rbfxx.TryGetValue(param, out cachedText);
            if (found)
            {
                // The stored parameters are first updated from the incoming ones and then
                // compared. A node that still differs after that update is treated as a miss.
                cachedText.m_parameter.SEtup_cleanTextCache(param);
                cachedText.m_frameCountLastUsed = m_uiFrameCount;
                // On a mismatch the key is already in rbfxx. mustAddOrReplace records this so the
                // replacement node is not added a second time.
                if (!cachedText.m_parameter.SEtup_isEqual(param))
                {

                    mustAddOrReplace = true;
                    found = false;
                }
            }
            
            if (!found)
            {
                // Both a brand-new key and a mismatched one get a fresh layout and node, stamped
                // with the current frame count.
                TextLayout tl = SW_multiLineText_create(param, false);
                cachedText = new Text_CacheNode(param, tl, m_uiFrameCount, rbfxc);
                if (tl != null)
                {
                    if (mustAddOrReplace)
                    {
                        // A replacement for an existing key is returned without being stored in
                        // rbfxx and is marked m_requiresTexture. DrawStringSW_Declare then calls
                        // SW_validateCachedText after drawing it.
                        cachedText.m_requiresTexture = true;
                    }
                    else
                    {
                        rbfxx.Add(param, cachedText);
                    }
                }
                else
                {
                    /*The rendering code will not necessarily check for this, therefore request an update.*/
                    cachedText.m_requiresTexture = true;
                }
                // A node that reports a nonzero creation error is still returned and used. The
                // engine only raises a warning message event for it.
                if (cachedText.m_cachedTextEngineCreationError != 0)
                {
                    this.RaiseEngineMessageEvent(
                        MessageSeverity.Warning,
                        EngineMessageType.InvalidPropertySetting,
                        "Texture2DStringTextCache",
                        "Failed to create valid cache instance for rendering with error code:",
                        this,
                        this,
                        System.DateTime.Now);
                }
            }
            // Set on every path, including cache hits. The drawing callers reset it once the text
            // has been drawn.
            cachedText.m_stringMustBeDrawn = true;
            if (ConcurrentDictionaryConsistencyIsDestroyed)
            {
                cachedText_discardLock(ref rbfxy);
            }

            return cachedText;
        }

        private object cachedText_acquireImmediateContext(TextParameters[] param)
        {
            return null;
        }

        /// <summary>
        /// Gets the cached text instance of the given text and draws it with 2D drawing onto the main render target.
        /// </summary>
        /// <param name="textParameters">text parameters</param>
        /// <param name="position">position of text</param>
        private void DrawString_2DDraw(TextParameters textParameters, PointFloat position)
        {
            // The same initialisation guard as SW_2DDrawString: no Direct2D target, no drawing.
            if (!rbfxa)
            {

                Console.WriteLine("Cannot draw text layout, text engine not initialized");
                return;
            }

            Text_CacheNode cachedText = cachedText_getOrCreateTempchedText(textParameters);
            cachedText.m_point = position;

            var dest = rbfwv;

            // The antialias mode is set on rbfwv itself, so it stays in effect for later draws on
            // that target.
            dest.TextAntialiasMode = TextLayoutHelper.DefaultTextAntialiasMode(m_fontsQuality);
            // false selects the node's own offset instead of the texture border offset.
            // BeginDraw/EndDraw are issued only when rbfyg is not set.
            DrawStringSW_2DDraw(cachedText, dest, false, !rbfyg);
            cachedText.m_stringMustBeDrawn = false;
        }

        /// <summary>
        /// Renders the text of the given cached text instance into its own texture, creating the texture when needed.
        /// </summary>
        /// <param name="textNode">cached text instance</param>
        private void DrawStringSW_RenderTextToTexture(Text_CacheNode textNode)
        {
            // Marking the node as current first means DrawStringSW_Declare will not render it
            // again until something clears the flag. rbfye counts these renders.
            textNode.m_isLatestRenderingTextBuffer = true;
            rbfye++;
            // The texture is the text size rounded up plus 2 pixels, leaving a one-pixel border on
            // each side. Example: a 37.2 x 14.0 text gives 40 x 16. A8_UNorm stores coverage only;
            // the colour comes from the quad's vertices in SW_drawTexture.
            if (textNode.m_rPreferedNode == null)
            {
                Texture2DDescription txtImgDesc = rbfxv;
                txtImgDesc.Width  = (int)Math.Ceiling(textNode.textSize.Width) + 2;
                txtImgDesc.Height = (int)Math.Ceiling(textNode.textSize.Height) + 2;
                txtImgDesc.BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource;
                txtImgDesc.CpuAccessFlags = CpuAccessFlags.None;
                txtImgDesc.Usage = ResourceUsage.Default;
                txtImgDesc.Format = Format.A8_UNorm;
                // When either size is not positive, m_rPreferedNode stays null and SW_drawTexture
                // later returns without drawing.
                if (txtImgDesc.Width > 0 && txtImgDesc.Height > 0)
                {
                    textNode.textSize_pixelCount = new SizeInt(txtImgDesc.Width, txtImgDesc.Height);
                }
                else
                {
                    return;
                }
                // The texture is bound both as a render target, so Direct2D can draw into it, and
                // as a shader resource, so the quad can sample it. m_hasD3d11_render_target is
                // false here.
                Texture2D d3d11textTexture = new Texture2D(rbfoz, txtImgDesc);
                textNode.m_rPreferedNode = new Texture_provider(this, d3d11textTexture, false);
                textNode.m_rPreferedNode.m_d3D11ColorFormat = txtImgDesc.Format;
                textNode.m_hasD3d11_render_target = false;
                textNode.m_stringMustBeDrawn = true;
            }
            // With rbfxa set, the texture is wrapped as a DXGI surface and drawn into directly
            // through a temporary Direct2D target. Otherwise the text is drawn through WIC memory
            // and uploaded.
            if (rbfxa)
            {
                Surface surface = textNode.m_rPreferedNode.m_resourcePtr.QueryInterface<Surface>();
                // The pixel format on rbfwu is set to the texture's format before the target is
                // created from it, so the two always match.
                rbfwu.PixelFormat.Format = textNode.m_rPreferedNode.m_d3D11ColorFormat;
                RenderTarget textureRenderTarget = new RenderTarget(rbfws, surface, rbfwu);
                textureRenderTarget.Tag = StringTable.Get(81618);
                textureRenderTarget.DotsPerInch = rbfxb;
                // An m_fontsQuality of 0 gives aliased glyphs, and any other value gives
                // grayscale. An alpha-only target holds one coverage value per pixel.
                textureRenderTarget.TextAntialiasMode = m_fontsQuality == 0 ? TextAntialiasMode.Aliased : TextAntialiasMode.Grayscale;
                textureRenderTarget.AntialiasMode = AntialiasMode.PerPrimitive;
                DrawStringSW_2DDraw(textNode, textureRenderTarget, true, true);
                // The temporary target and the surface exist only for this render and are disposed
                // at once. The texture stays owned by the node.
                SafeDispose(ref textureRenderTarget);
                SafeDispose(ref surface);
                return;
            }
            DrawStringSW_RenderTextToTextureViaMemory(textNode);
        }

        private void DrawStringSW_2DDraw(Text_CacheNode textNode, RenderTarget dest, bool bDrawToDestRenderTarget, bool bBeginEndDraw)
        {
            // With no device, or a disposed one, nothing is drawn, and the node's last-used frame
            // is not updated either.
            if (rbfoz == null || rbfoz.IsDisposed)
            {
                return;
            }
            bool m_D2D1_DrawingToWriteablePixelView, m_D2D1_DrawingToWICTexture;
            // Identity with rbfwv is the only test: any other target is treated as a texture
            // target, which is cleared and has no scissor clip.
            if (dest == rbfwv)
            {/*Use the fields as local variables*/
                m_D2D1_DrawingToWriteablePixelView = true;
                m_D2D1_DrawingToWICTexture = false;
            }
            else
            {
                m_D2D1_DrawingToWriteablePixelView = false;
                m_D2D1_DrawingToWICTexture = true;
            }
            textNode.m_frameCountLastUsed = m_uiFrameCount;

            SharpDX.Direct2D1.SolidColorBrush ColorBrush = null;

            // A colour brush is needed only for colour targets. A8 targets draw coverage with
            // rbfxl below.
            if (dest.PixelFormat.Format != Format.A8_UNorm)
            {
                ColorBrush = SW_getBrushFromColorCache(textNode.m_parameter.Color);

            }

            var layout = textNode.m_TextLayout;
            // A node without a layout is revalidated and skipped before any BeginDraw, so no draw
            // pair is left open.
            if (layout == null)
            {
                SW_validateCachedText(ref textNode);
                return;
            }
            
            // On the main target the node's own offset places the text. On a texture, (1, 1) puts
            // it inside the one-pixel border that DrawStringSW_RenderTextToTexture added.
            Vector2 offset = new Vector2();
            if (!bDrawToDestRenderTarget)
                offset = textNode.getOffset();
            else
                offset += 1;


            // The node's rotation is applied first, then a translation to the centre of the text
            // in pixels. Example: offset (1, 1) and text size 38 x 14 translate by the pixel
            // values of (20, 8).
            var trDest = textNode.textRotationMatrix * Matrix3x2.Translation(
                SW_convertUnitToPixelsExact(offset.X + (float)textNode.textSize.Width / 2f, true),
                SW_convertUnitToPixelsExact(offset.Y + (float)textNode.textSize.Height / 2f, false));

            bool bDraw = true;
            if (m_D2D1_DrawingToWriteablePixelView)
            {
                // Identity is set while the clip is computed and pushed, so the clip rectangle is
                // in plain pixel space. The text transform is set afterwards.
                dest.Transform = Matrix3x2.Identity;
                RectangleRD textRect = SW_unitRectToPixelsCeilingInclusive(textNode.getTextBounds());

                // An empty scissor rectangle means no scissor, so the text bounds are intersected
                // only with a non-empty one.
                RectangleRD requiredRectPixelsCeilingInclusive = SW_unitRectToPixelsCeilingInclusive(GetScissorRect());

                if (!requiredRectPixelsCeilingInclusive.IsEmpty)
                {
                    textRect.Intersect(requiredRectPixelsCeilingInclusive);
                }

                // Fully clipped text skips both the draw and the BeginDraw/EndDraw pair, but the
                // transform below is still set on dest.
                if (textRect.IsEmpty)
                {
                    bDraw = false;//no point drawing, will be out of range
                    bBeginEndDraw = false;
                }
                else
                {
                    if (bBeginEndDraw)
                        dest.BeginDraw();
                    // This clip is popped after the colour draw below, before EndDraw.
                    dest.PushAxisAlignedClip(TextLayoutHelper.ToRawRectangle(textRect), AntialiasMode.Aliased); //text is pixel perfect, therefore Aliased should be used

                }
            }
            else
            {
                if (bBeginEndDraw)
                    dest.BeginDraw();
            }
            dest.Transform = trDest;

            if (bDraw)
            {

                if (m_D2D1_DrawingToWICTexture)
                {
                    // The texture is cleared with rbfxk first, so no pixels from earlier text
                    // survive a re-render.
                    dest.Clear(rbfxk);
                }

                if (dest.PixelFormat.Format == Format.A8_UNorm)
                { /*render without antialising*/
                    bool m_d2d1SolidColorBrush_reinstantiated = false;
                    // When rbfxl is null, a brush is created for this draw and disposed right
                    // after. An existing rbfxl is reused and left alone.
                    if (rbfxl == null)
                    {
                        rbfxl = new SharpDX.Direct2D1.SolidColorBrush(dest, new RawColor4(0, 0, 0, 255));
                        m_d2d1SolidColorBrush_reinstantiated = true;
                    }
                    // Only coverage reaches an A8 target, so the brush colour does not matter. The
                    // origin comes from rbfnv, and DrawTextOptions.None is used instead of NoSnap.
                    dest.DrawTextLayout(new RawVector2() { X = rbfnv.X, Y = rbfnv.Y }, layout, rbfxl, DrawTextOptions.None);
                    if (m_d2d1SolidColorBrush_reinstantiated)
                    {
                        SafeDispose(ref rbfxl);
                    }
                }
                else
                {
                    dest.DrawTextLayout(new RawVector2() { X = (float)0.0, Y = (float)0.0 }, layout, ColorBrush, DrawTextOptions.NoSnap);
                    if (m_D2D1_DrawingToWriteablePixelView)
                    {
                        dest.PopAxisAlignedClip();
                    }
                }
                if (bBeginEndDraw)
                {
                    // EndDraw reports nonzero tags when a draw in the batch failed. Those tags, a
                    // device-removed failure, or an already-disposed target all raise
                    // DeviceException carrying the device-removed reason code.
                    long tag1 = 0, tag2 = 0;
                    if (!dest.IsDisposed)
                        dest.EndDraw(out tag1, out tag2);
                    else
                        throw new DeviceException("", rbfoz.DeviceRemovedReason.Code, null);
                    if (rbfoz.DeviceRemovedReason.Failure || (tag1 != 0 || tag2 != 0))
                        throw new DeviceException("Rendering engine text rendering phase failed", rbfoz.DeviceRemovedReason.Code, null);
                }
            }
            else
            {
                if (bBeginEndDraw)
                {
                    dest.EndDraw();
                }
            }
        }
        /// <summary>
        /// Renders the text on a 3D texture via a temporary body of memory.
        /// Currently this method caches and handles only single text cached text instance per call
        /// </summary>
        /// <param name="textNode">cached text instance</param>
        private void DrawStringSW_RenderTextToTextureViaMemory(Text_CacheNode textNode)
        {
            /*can cache more text with trueColorText==false since only the alpha channel needs to be taken into account*/
            WicRenderTarget d2d1StringTextureRenderTarget;

            {
                // The pixel size was set by DrawStringSW_RenderTextToTexture, and the buffer holds
                // one alpha byte per pixel. Example: 40 x 16 gives 640 bytes.
                int texWidthInPixels = textNode.textSize_pixelCount.Width;
                int texHeightinPixels = textNode.textSize_pixelCount.Height;

                ImagingFactory wicImgFactory;
                SharpDX.WIC.Bitmap wicBmp;
                byte[] bytes;
                wicImgFactory = new ImagingFactory();
                bytes = new byte[(int)(texWidthInPixels * texHeightinPixels)];
                wicBmp = SharpDX.WIC.Bitmap.New<byte>(wicImgFactory, (int)texWidthInPixels, (int)texHeightinPixels, SharpDX.WIC.PixelFormat.Format8bppAlpha, bytes);

                var tempR2DRTprop = rbfwu;

                // The Direct2D target over the WIC bitmap uses A8_UNorm with premultiplied alpha,
                // matching the 8bpp alpha bitmap.
                tempR2DRTprop.PixelFormat = new SharpDX.Direct2D1.PixelFormat(Format.A8_UNorm, SharpDX.Direct2D1.AlphaMode.Premultiplied);
                d2d1StringTextureRenderTarget = new SharpDX.Direct2D1.WicRenderTarget(rbfws, wicBmp, tempR2DRTprop);

                d2d1StringTextureRenderTarget.TextAntialiasMode = m_fontsQuality == 0 ? TextAntialiasMode.Aliased : TextAntialiasMode.Grayscale;

                // Text is drawn into the WIC bitmap first, and then its pixels are read back into
                // bytes for upload.
                DrawStringSW_2DDraw(textNode, d2d1StringTextureRenderTarget, true, true);

                wicBmp.CopyPixels<byte>(bytes);//in this particular case (8-bit WIC and A8 D2D1 color spaces) all rows are already 32-bit aligned)


                Texture2D d3d11textTexture = textNode.m_rPreferedNode.m_resourcePtr;

                // On the first upload the texture is replaced by a CPU-writable dynamic A8 texture
                // of the same padded size. The previous texture is disposed before the new one is
                // stored on the node.
                if (!textNode.m_hasD3d11_render_target)
                {
                    Texture2DDescription txtImgDesc = rbfxv;
                    txtImgDesc.Width  = (int)Math.Ceiling(textNode.textSize.Width ) + 2;
                    txtImgDesc.Height = (int)Math.Ceiling(textNode.textSize.Height) +2;
                    txtImgDesc.CpuAccessFlags = CpuAccessFlags.Write;
                    txtImgDesc.BindFlags = BindFlags.ShaderResource;
                    txtImgDesc.Usage = ResourceUsage.Dynamic;
                    txtImgDesc.Format = Format.A8_UNorm;
                    textNode.textSize_pixelCount = new SizeInt((int)txtImgDesc.Width, (int)txtImgDesc.Height);

                    d3d11textTexture = new Texture2D(rbfoz, txtImgDesc);
                    if (textNode.m_rPreferedNode.m_resourcePtr != null)
                        SW_Dispose(textNode.m_rPreferedNode.m_resourcePtr, true);
                    textNode.m_rPreferedNode.m_resourcePtr = d3d11textTexture;
                    textNode.m_hasD3d11_render_target = true;
                }
                // The alpha bytes are copied into the node's texture through rbfnz, and then the
                // temporary WIC objects and the Direct2D target are disposed.
                FastExchangeImage8bppAlpha_unto_SRGBA<byte>(rbfnz, d3d11textTexture, bytes);
                bytes = new byte[0]{ };
                SafeDispose(ref d2d1StringTextureRenderTarget);
                SafeDispose(ref wicImgFactory);
                SafeDispose(ref wicBmp);

            }
        }
        internal void DrawStringSW_Declare(Text_CacheNode textNode)
        {
            // Nodes queued for timed deletion are neither rendered nor drawn.
            if (textNode.m_uiTimedObjectDeletionWasQueued)
                return;

            // rbfyf counts every declared draw, and rbfyd counts those that reused an already
            // rendered texture.
            ++rbfyf;

            if (!textNode.m_isLatestRenderingTextBuffer)
                DrawStringSW_RenderTextToTexture(textNode);
            else
            {
                ++rbfyd;
            }
            textNode.m_frameCountLastUsed = m_uiFrameCount;

            // The quad is placed at the offset rounded, minus the one-pixel border, and
            // far-aligned text moves one more pixel left. Example: offset (20.6, 7.4) with Far
            // alignment gives x = 21 - 2 = 19 and y = 7 - 1 = 6.
            Vector2 offset = textNode.getOffset();

            const int VertexCount = 4;
            // Vertex storage is created once per node as a four-vertex triangle strip, tagged with
            // the node's text. SW_drawTexture fills in the vertex data.
            if (textNode.m_simpleVertices == null)
            {
                textNode.m_simpleVertices = new simpleVertexStorage(this);

                textNode.m_simpleVertices.m_topologyType = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
                textNode.m_simpleVertices.m_VertexLayout = rbfsp;
                textNode.m_simpleVertices.m_supposedTotalVertexCount = VertexCount;
                textNode.m_simpleVertices.m_expectedVertexCount = 24;
                textNode.m_simpleVertices.m_uiIdentifier = textNode.m_parameter.Text;
            }
            SW_drawTexture(textNode.m_rPreferedNode, (int)(Math.Round(offset.X) - 1d + (textNode.m_parameter.m_horizontalAlignment == StringAlignment.Far ? -1 : 0)), (int)(Math.Round(offset.Y) - 1d), textNode.textSize_pixelCount.Width, textNode.textSize_pixelCount.Height, ref textNode.m_simpleVertices, textNode.m_parameter.Color, true);

            // Nodes flagged when they were created as replacements or without a layout are
            // revalidated after being drawn once.
            if (textNode.m_requiresTexture)
            {
                SW_validateCachedText(ref textNode);
            }
        }

        public static RectangleRD GetRotatedBounds(RectangleRD rectangle, float angle)
        {
            // The angle goes straight to Matrix3x2.Rotation, which takes radians, unlike
            // rotateMatrixClockWise, which takes degrees. Only width and height are used, so the
            // result is centred on the origin. Example: 10 x 4 rotated by π/2 gives (-2, -5, 4,
            // 10).
            Matrix3x2 matrix = Matrix3x2.Rotation(angle);
            Vector2[] array = GetRotatedCorners(ref matrix, rectangle.Width, rectangle.Height);
            return GetBoundingRectangle(ref array);
        }

        /// <summary>
        /// Create a center point aligned tranformation.
        /// </summary>
        /// <param name="angle">The rotation angle.</param>
        /// <returns>The created <see cref="Matrix3x2"/>.</returns>
        private static Matrix3x2 rotateMatrixClockWise(double angle)
        {
            // Rotates about (0.5, 0.5) rather than a caller-given anchor.
            return rotateMatrixClockWise(angle, new SharpDX.Vector2(0.5f, 0.5f));
        }

        public static Vector2[] GetRotatedCorners(ref Matrix3x2 matrix, float width, float height)
        {
            // The corners are centred on the origin, in the order top-left, top-right,
            // bottom-right, bottom-left, and are then transformed in place.
            Vector2[] array = new Vector2[4];
            array[0].X = (0f - width) / 2f;
            array[0].Y = (0f - height) / 2f;
            array[1].X = width / 2f;
            array[1].Y = (0f - height) / 2f;
            array[2].X = width / 2f;
            array[2].Y = height / 2f;
            array[3].X = (0f - width) / 2f;
            array[3].Y = height / 2f;
            for (int i = 0; i < 4; i++)
            {
                Matrix3x2.TransformPoint(ref matrix, ref array[i], out array[i]);
            }
            return array;
        }

        public static RectangleRD GetBoundingRectangle(ref Vector2[] corners)
        {
            // Any array that does not hold exactly four corners yields an empty rectangle.
            if (corners.Length != 4)
            {
                return RectangleRD.Empty;
            }
            // num and num2 track the largest and smallest X, and num3 and num4 the largest and
            // smallest Y. They start at the opposite float extremes so the first corner sets them.
            float num = float.MinValue;
            float num2 = float.MaxValue;
            float num3 = float.MinValue;
            float num4 = float.MaxValue;
            for (int i = 0; i < 4; i++)
            {
                if (corners[i].X > num)
                {
                    num = corners[i].X;
                }
                if (corners[i].X < num2)
                {
                    num2 = corners[i].X;
                }
                if (corners[i].Y > num3)
                {
                    num3 = corners[i].Y;
                }
                if (corners[i].Y < num4)
                {
                    num4 = corners[i].Y;
                }
            }
            // The rectangle starts at the minimum corner. Its width and height are the absolute
            // spans between the extremes.
            return new RectangleRD(num2, num4, System.Math.Abs(num2 - num), System.Math.Abs(num4 - num3));
        }

        /// <summary>
        /// Creates a clockwise rotation around anchor point of matrix and outputs it.
        /// </summary>
        /// <param name="angle">Angle in clock turn in degrees</param>
        /// <param name="anchor">rotation anchor point</param>
        private static Matrix3x2 rotateMatrixClockWise(double angle, SharpDX.Vector2 anchor)
        {
            // Convert degrees to radians
            double radians = angle * (Math.PI / 180);
            // Degrees are converted to radians (90 becomes π/2) and the rotation is built about
            // the anchor.
            Matrix3x2 trMatrix;
            Matrix3x2.Rotation((float)radians, anchor, out trMatrix);
            return trMatrix;
        }

        /// <summary>
        /// Returns a <code>TextFormat</code> instance matching the given properties.
        /// </summary>
        /// <param name="fontProperties">font properties</param>
        private TextFormat SW_getTextFormatFromCache(FontProperties fontProperties)
        {
            TextFormat tf = null;
            // The cache is guarded by a monitor on rbfxw with timeout rbfxq. A timeout throws
            // instead of building an uncached format.
            if (!Monitor.TryEnter(rbfxw, rbfxq))
            {
                throw new Exception("Setup fonts resource lock timeout error");
            }

            // On a hit the lock is released before the cached format is checked against the font.
            // A mismatch throws rather than returning a wrong format.
            if (rbfxw.TryGetValue(fontProperties, out tf))
            {
                Monitor.Exit(rbfxw);
                if (!TextLayoutHelper.MatchesFont(tf, fontProperties))
                {
                    throw new Exception("Setup fonts resource synchronization hash mismatched");
                }
            }
            else
            {
                // On a miss the format is built while the lock is held, and it is stored only if
                // it matches the font. A non-matching format is still returned, but it is built
                // again on the next call.
                tf = SW_createTextFormat(rbfwt, fontProperties);
                if (TextLayoutHelper.MatchesFont(tf, fontProperties))
                {
                    rbfxw.Add(fontProperties, tf);
                }
                Monitor.Exit(rbfxw);
            }
            return tf;
        }

        /// <summary>
        /// The alignment arguments are not applied. Every alignment shares the format cached for
        /// the font.
        /// </summary>
        private TextFormat SW_getTextFormatFromCache(FontProperties fontProperties /*not needed*/, StringAlignment ha = StringAlignment.Center, StringAlignment va = StringAlignment.Center)
        {
            //reuse object
            return SW_getTextFormatFromCache(fontProperties);
        }


        /// <summary>
        /// Creates and initializes a new SharpDX.DirectWrite.TextFormat instance based on the given FontProperties instance.
        /// </summary>
        /// <param name="dwrtfactory">SharpDX.DirectWrite.Factory instance</param>
        /// <param name="fontProperties">FontProperties instance</param>
        /// <returns>A new SharpDX.DirectWrite.TextFormat instance matching the requested size and font style.</returns>
        private static TextFormat SW_createTextFormat(SharpDX.DirectWrite.Factory dwrtfactory, FontProperties fontProperties)
        {
            // The size is FontSize scaled by 1.3333334 (9 becomes 12). NoWrap means lines break
            // only at explicit newlines in the text.
            return new TextFormat(

                dwrtfactory,
                fontProperties.FontName,
                null,
                fontProperties.FontWeight,
                fontProperties.FontStyle,
                SharpDX.DirectWrite.FontStretch.Normal,
                fontProperties.FontSize * 1.3333334f,
                "")
            {
                //converted to desired alignment later
                WordWrapping = WordWrapping.NoWrap
            };
        }

        [System.Runtime.TargetedPatchingOptOut("Testing")]
        private SharpDX.Direct2D1.SolidColorBrush SW_getBrushFromColorCache(int r, int g, int b)
        {
            // Forwards with 0xFF as the first colour byte, followed by r, g and b.
            return SW_getBrushFromColorCache(new ColorRD((byte)0xFF, (byte)r, (byte)g, (byte)b));
        }
        [System.Runtime.TargetedPatchingOptOut("Testing")]
        private SharpDX.Direct2D1.SolidColorBrush SW_getBrushFromColorCache(ColorRD color)
        {
            // All callers share one brush. Each request recolours it, so a returned brush must be
            // used before the next request.
            var brush = rbfyb;
            {
                if (rbfyb == null)
                {
                    // SW_createBrush yields null before initialisation, so rbfyb stays null and
                    // the next call tries again.
                    SW_createBrush(rbfwt, color, out brush);
                    rbfyb = brush;
                }
                else
                { /*cached brush, only its color is changed*/
                    brush.Color = ColorConversion.ToRawColor4(color);
                }
            }

            return brush;
        }

        private SharpDX.Direct2D1.SolidColorBrush SW_createBrush(int r, int g, int b, int a)
        {
            // Returns null until rbfxa is set. The brush is created on rbfwv.
            if (!rbfxa)
            {
                return null;
            }
            return new SharpDX.Direct2D1.SolidColorBrush(rbfwv, new RawColor4(r, g, b, a));
        }

        /// <summary>
        /// Creates a color brush
        /// </summary>
        /// <param name="directWriteFactory">SharpDX.DirectWrite.Factory instance use to setup this text engine</param>
        /// <param name="color">color</param>
        /// <param name="brush">output pointer to the created brush</param>
        /// <returns>TRUE on success, FALSE on failure</returns>
        private bool SW_createBrush(SharpDX.DirectWrite.Factory directWriteFactory, ColorRD color, out SharpDX.Direct2D1.SolidColorBrush brush)
        {
            // Before initialisation the brush is null and the result is false. Otherwise the brush
            // is bound to rbfwv.
            if (!rbfxa)
            {
                brush = null;
                return false;
            }
            brush = new SharpDX.Direct2D1.SolidColorBrush(rbfwv, ColorConversion.ToRawColor4(color));
            return brush != null && !brush.IsDisposed;
        }

        private void SW_drawTexture(TextureResource inputResource, int x, int y, int width, int height, ref simpleVertexStorage vertices, ColorRD color, bool checkBounds = true)
        {
            // The blend state is built on first use from rbfxt and then kept.
            if (rbfxu == null)
            {
                rbfxu = new BlendState(rbfoz, rbfxt);
            }

            int rgba = color.ToRgba();
            Texture_provider texture = inputResource as Texture_provider;
            // A resource that is not a Texture_provider, or that has no texture yet, is skipped
            // without drawing.
            if (texture == null || texture.m_resourcePtr == null || rbfoz == null)
            {
                return;
            }

            // rbfxs takes the texture's own format, so the A8 text textures are read as alpha.
            rbfxs.Format = texture.m_d3D11ColorFormat;

            int vertexCount = 4;
            // Missing storage, or storage whose vertex array is not exactly four long, is rebuilt,
            // so the indexed writes below stay in range.
            if (vertices == null)
            {
                vertices = new simpleVertexStorage(this);
                vertices.m_topologyType = SharpDX.Direct3D.PrimitiveTopology.TriangleStrip;
                vertices.m_VertexLayout = rbfsp;
                vertices.m_expectedVertexCount = 24;
                vertices.m_supposedTotalVertexCount = vertexCount;
                vertices.m_raw_vertices = new SimpleVertex[vertexCount];
            }
            else if (vertices.m_raw_vertices == null || vertices.m_raw_vertices.Length != vertexCount)
            {
                vertices.m_raw_vertices = new SimpleVertex[vertexCount];
            }


            float textureOffsetX = texture.m_uc_1;

            float textureOffsetY = texture.m_vc_1;
            float one_stepSizeX = 0;
            float one_stepSizeY = 0;

            // When a texture extent coordinate is not 1, sampling starts one step inside it.
            // Example: m_uc_1 = 0.5 and width 40 give 0.5 / 41 ≈ 0.0122. An extent of exactly 1
            // starts at 0.
            if (textureOffsetX != 1)
            {
                one_stepSizeX = textureOffsetX / (width + 1);
            }
            if (textureOffsetY != 1)
            {
                one_stepSizeY = textureOffsetY / (height + 1);
            }

            // Triangle strip order is 0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right,
            // forming two triangles. Every vertex carries the text colour.
            vertices.m_raw_vertices[0] = new SimpleVertex(x, y, 0f, 1f, rgba, one_stepSizeX, one_stepSizeY);
            vertices.m_raw_vertices[2] = new SimpleVertex(x, y + height, 0f, 1f, rgba, one_stepSizeX, textureOffsetY);
            vertices.m_raw_vertices[1] = new SimpleVertex(x + width, y, 0f, 1f, rgba, textureOffsetX, one_stepSizeY);
            vertices.m_raw_vertices[3] = new SimpleVertex(x + width, y + height, 0f, 1f, rgba, textureOffsetX, textureOffsetY);
            vertices.m_forceDirectUpload = true;
            vertices.m_textureResource = texture;
            // The texture is attached to the vertices before the draw, and the quad is then
            // uploaded directly.
            SetCachedImageResource(ref vertices, false);
            RectangleRD currentScissor = GetScissorRect();
            RectangleRD textSize = new RectangleRD(x, y, width, height);
            // An empty scissor means no limit. Otherwise the quad's clip is its own rectangle cut
            // to the scissor, and a quad wholly outside it is not drawn.
            if (!currentScissor.IsEmpty)
            {
                textSize = RectangleRD.Intersect(currentScissor, textSize);
            }
            if (!textSize.IsEmpty)
            {
                enableAxisAlignedClippingOnCurrentRenderTarget(textSize);/*cut all text outside the visible area of the clipping area*/
                draw(vertices);
            }
            // The clip is set back to the full scissor rectangle after the quad, so later drawing
            // is not limited to this text's area.
            if (checkBounds)
            {
                enableAxisAlignedClippingOnCurrentRenderTarget(currentScissor);/*cut all text outside the main area*/
            }
        }

        private void SW_setBrushColor(ColorRD color)
        {
        }
    }
}
