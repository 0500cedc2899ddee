/*
 * Draws text and prepares vertex and texture data for a Direct3D 9 renderer. Text takes one of two
 * routes. The DirectX route fetches a cached D3D9 font per SharedFont and draws through a sprite
 * whose transform carries rotation, DPI scaling and translation. The GDI route paints rotated text
 * into a reused GDI+ bitmap, copies its pixels into a texture through SetTextureBytes, and draws
 * that texture. Batch methods open the shared sprite once, set alpha blending, draw every item and
 * close the sprite. Other helpers pan vertex arrays, compute flat triangle normals in parallel,
 * capture the render target and scale texture alpha.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Drawing.Imaging;
using System.Drawing;
using System.ComponentModel;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting;
using ElvaRo;
using System.Threading.Tasks;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using Font = SharpDX.Direct3D9.Font;
using Matrix = SharpDX.Matrix;
using Vector2 = SharpDX.Vector2;
using Vector3 = SharpDX.Vector3;
using DataStream = SharpDX.DataStream;
using DataRectangle = SharpDX.DataRectangle;
using RenderState = SharpDX.Direct3D9.RenderState;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using BlendOperation = SharpDX.Direct3D9.BlendOperation;

namespace ElvaRo.RenderingEngine9
{
    partial class RenderingEngine9 : RenderingEngineBase
    {
        /// <summary>
        /// Produces a shifted copy of the vertex array and swaps the reference, leaving the old
        /// array unchanged for anyone still holding it. Only one array is panned:
        /// FastPrimitiveVertices wins when both are set. Example: vertex (10, 20) with panX 5 and
        /// panY -3 becomes (15, 17).
        /// </summary>
        public override void PanDrawData(DrawData dd, float panX, float panY)
        {
            DrawDataDirectX dDX = dd as DrawDataDirectX;

            if (dDX.FastPrimitiveVertices != null)
            {
                int nOfVertices = dDX.FastPrimitiveVertices.Length;
                FastColored2DVertexDirectX[] orig = dDX.FastPrimitiveVertices;
                // The new array receives X, Y and Color from each source vertex, with the pan
                // offsets added to the coordinates.
                FastColored2DVertexDirectX[] copy = new FastColored2DVertexDirectX[nOfVertices];
                for (int ni = 0; ni < nOfVertices; ni++)
                {
                    copy[ni].X = orig[ni].X + panX;
                    copy[ni].Y = orig[ni].Y + panY;
                    copy[ni].Color = orig[ni].Color;
                }
                dDX.FastPrimitiveVertices = copy;
            }
            else if (dDX.PrimitiveVertices != null)
            {
                int nOfVertices = dDX.PrimitiveVertices.Length;
                Colored2DVertexDirectX[] orig = dDX.PrimitiveVertices;
                Colored2DVertexDirectX[] copy = new Colored2DVertexDirectX[nOfVertices];
                for (int ni = 0; ni < nOfVertices; ni++)
                {
                    copy[ni].X = orig[ni].X + panX;
                    copy[ni].Y = orig[ni].Y + panY;
                    copy[ni].Color = orig[ni].Color;
                }
                dDX.PrimitiveVertices = copy;
            }
        }

        public override void SetForceRecreateDeviceOnResize(bool value)
        {
            m_bForceRecreateDeviceOnResize = value;
        }

        /// <summary>
        /// True only while an effect object exists and has not been disposed.
        /// </summary>
        public override bool CurrentEffectLoaded()
        {
            return ((m_currentEffect != null) && (!m_currentEffect.IsDisposed));
        }

        /// <summary>
        /// Emits two textured triangles (six vertices) per center point. The corner offsets are
        /// computed once from a unit square, scaled to half the width and height and rotated by
        /// -angle degrees, then reused for every center. With width 10, height 6 and angle 0 the
        /// corners are (5,-3), (5,3), (-5,3) and (-5,-3).
        /// </summary>
        private TransformedColoredTextured[] TriangulateTexturedRectList(PointFloat[] centerPoints,
            float width, float height, float borderWidth, float angle, int colorBitmapTint)
        {
            int dwColor = colorBitmapTint;

            TransformedColoredTextured[] rectList = null;
            {
                // A null centerPoints throws here. An empty array yields an empty vertex list.
                int nOfRects = centerPoints.Length;
                int nOfVerticesInRect = 4;

                Matrix scale = Matrix.Scaling(width / 2.0f, height / 2.0f, 0.0f);
                Matrix rotZ = Matrix.RotationZ(-angle * (float)Math.PI / 180);

                Vector2[] perimeterVertices = new Vector2[nOfVerticesInRect];

                perimeterVertices[0].X = 1.0f;
                perimeterVertices[0].Y = -1.0f;
                perimeterVertices[1].X = 1.0f;
                perimeterVertices[1].Y = 1.0f;
                perimeterVertices[2].X = -1.0f;
                perimeterVertices[2].Y = 1.0f;
                perimeterVertices[3].X = -1.0f;
                perimeterVertices[3].Y = -1.0f;

                for (int nVert = 0; nVert < nOfVerticesInRect; nVert++)
                {
                    // Under SharpDX's row-vector convention, scale * rotZ scales first and then
                    // rotates. A Z scale of 0 flattens the points.
                    perimeterVertices[nVert] = Vector2.TransformCoordinate(perimeterVertices[nVert], scale * rotZ);
                }


                // The int casts truncate toward zero, so each corner offset becomes a whole
                // number. For example 2.7 becomes 2 and -2.7 becomes -2. All rectangles share
                // these truncated offsets.
                float xerr1 = (int)perimeterVertices[3].X;
                float xerr2 = (int)perimeterVertices[0].X;
                float xerr3 = (int)perimeterVertices[2].X;
                float yerr1 = (int)perimeterVertices[3].Y;
                float yerr2 = (int)perimeterVertices[0].Y;
                float yerr3 = (int)perimeterVertices[2].Y;

                float xerr11 = (int)perimeterVertices[0].X;
                float xerr12 = (int)perimeterVertices[1].X;
                float xerr13 = (int)perimeterVertices[2].X;
                float yerr11 = (int)perimeterVertices[0].Y;
                float yerr12 = (int)perimeterVertices[1].Y;
                float yerr13 = (int)perimeterVertices[2].Y;

                //primitives count
                int nPrimitives = 2;

                // number of points in primitive
                int nPoints = 3;

                // Each rectangle needs 2 triangles of 3 vertices. For example, 4 centers give 24
                // vertices.
                rectList = new TransformedColoredTextured[centerPoints.Length * nPrimitives * nPoints];

                int il = 0;
                float tu0 = 0.0f;
                float tu1 = 1.0f;
                float tv0 = 0.0f;
                float tv1 = 1.0f;

                for (int iRect = 0; iRect < nOfRects; iRect++)
                {
                    // Half-pixel shifts are applied to each center before the corner offsets: +0.5
                    // on X and -0.5 on Y.
                    float pixelX = centerPoints[iRect].X + 0.5f;
                    float pixelY = centerPoints[iRect].Y - 0.5f;

                    // The first triangle uses corners 3, 0 and 2 with UVs (0,0), (1,0) and (0,1).
                    rectList[il++] = new TransformedColoredTextured
                    (pixelX + xerr1, pixelY + yerr1, 0.0f, 1.0f, dwColor, tu0, tv0);
                    rectList[il++] = new TransformedColoredTextured
                    (pixelX + xerr2, pixelY + yerr2, 0.0f, 1.0f, dwColor, tu1, tv0);
                    rectList[il++] = new TransformedColoredTextured
                    (pixelX + xerr3, pixelY + yerr3, 0.0f, 1.0f, dwColor, tu0, tv1);

                    // The second triangle uses corners 0, 1 and 2 with UVs (1,0), (1,1) and (0,1).
                    // It shares the 0–2 diagonal with the first, so together they cover the whole
                    // quad.
                    rectList[il++] = new TransformedColoredTextured
                    (pixelX + xerr11, pixelY + yerr11, 0.0f, 1.0f, dwColor, tu1, tv0);
                    rectList[il++] = new TransformedColoredTextured
                    (pixelX + xerr12, pixelY + yerr12, 0.0f, 1.0f, dwColor, tu1, tv1);
                    rectList[il++] = new TransformedColoredTextured
                    (pixelX + xerr13, pixelY + yerr13, 0.0f, 1.0f, dwColor, tu0, tv1);
                }
            }
            return rectList;
        }

        /// <summary>
        /// Returns no texture in this engine. preserveTexture is set to null, and the ref arguments
        /// are left as passed.
        /// </summary>
        public override TextureUVBase MakeIntensityPixelTexture(int sweepPageIndex, int iCols, int iRows,
            IntensityFillStyle fillStyle, bool columnFirst, int toneColor, 
            ref int[][] fastColorsData, ref int[,] colorData,
            ref float fPixelMapMinValue, ref float fPixelMapMaxValue,
            out TextureUVBase preserveTexture)
        {
            preserveTexture = null;
            return null;
        }

        public override PointFloat[] RemoveSubsequentDuplicatePoints(PointFloat[] points)
        {
            // Delegates to the shared base-class routine, so this engine keeps the same
            // duplicate-point rule as the others.
            return RenderingEngineBase.RemoveSubsequentDuplicatePointsInner(points);
        }

        /// <summary>
        /// Returns the D3D9 font cached for this SharedFont and creates it on first use. A null
        /// font throws EngineException before the cache is touched.
        /// </summary>
        private Font GetDXFont(SharedFont font)
        {
            if (font == null)
            {
                throw new EngineException(EngineMessageType.InvalidPropertySetting,
                    "Font is null", DateTime.Now, null);
            }
            Font dxFont = null;
            if (!m_fontBuffers.FontBuffers.ContainsKey(font))
            {
                dxFont = CreateDxFont(m_dxDevice, font);
                m_fontBuffers.FontBuffers.Add(font, dxFont);
            }
            else
            {
                dxFont = m_fontBuffers.FontBuffers[font];
            }

            // Covers two cases: a null stored by CreateDxFont while no device existed, and a
            // cached font disposed elsewhere. Either way a new font replaces the entry, so a later
            // call after a device becomes available succeeds.
            if ((dxFont == null) || dxFont.IsDisposed)
            {
                dxFont = CreateDxFont(m_dxDevice, font);
                m_fontBuffers.FontBuffers[font] = dxFont;
            }

            return dxFont;
        }

        /// <summary>
        /// Returns null when m_dxDevice is null. Otherwise the font height is converted with the
        /// DPI factor and cEMFactor96_72 and truncated to an int.
        /// </summary>
        private Font CreateDxFont(Device dxDevice, SharedFont font)
        {
            if (m_dxDevice == null)
                return null;
            // The SharedFont weight value is cast directly to the D3D9 FontWeight enum.
            FontWeight weight = (FontWeight)(font.Weight);
            FontQuality quality = FontQuality.ClearType;

            float fontHeightFromPointToDPI = font.Height * m_sizeDpiFactor.Height * cEMFactor96_72;

            // Low selects non-antialiased glyphs. Mid keeps the ClearType default, so Mid and High
            // both render as ClearType.
            switch (m_fontsQuality)
            {
                case FontsRenderingQuality.Low:
                    quality = FontQuality.NonAntialiased;
                    break;
                case FontsRenderingQuality.Mid:
                    break;
                case FontsRenderingQuality.High:
                    quality = FontQuality.ClearType;
                    break;
            }

            // The italic argument is true for any nonzero Style value. The width is 0 and the mip
            // level count is 0.
            Font dxFont = new Font(dxDevice, (int)fontHeightFromPointToDPI, 0, weight,
                0, (uint)font.Style != 0, FontCharacterSet.Default, FontPrecision.Default,
                quality, FontPitchAndFamily.Default, font.Family);
            return dxFont;
        } 

        /// <summary>
        /// Outside WPF the sprite is scaled by cEMFactor72_96 divided by the horizontal DPI factor.
        /// In WPF the scale is 1.
        /// </summary>
        private float GetDXTextRenderingScaling()
        {
            if (!m_bIsWPFControl)
            {
                return ((cEMFactor72_96) / m_sizeDpiFactor.Width);
            }
            else
            {
                return (1.0f);
            }
        }

        /// <summary>
        /// Draws unrotated text at a point by using a zero-size target rectangle with NoClip. The
        /// alignment flag therefore places the text relative to the point. Horizontal Near uses
        /// Right, so the text ends at the point, and Far uses Left, so it starts there. Vertical
        /// Near uses Bottom and Far uses Top.
        /// </summary>
        private void DrawStringDirectX(string text, PointFloat location, SharedFont font, ColorRD color,
            Alignment horizontalAlign, Alignment verticalAlign)
        {
            if (m_dxDevice == null)
                return;
            Font dxFont = GetDXFont(font);
            // Location is truncated to ints. Right and Bottom are then set equal to Left and Top,
            // giving zero width and height.
            RawRectangle rectTarget = new RawRectangle((int)location.X, (int)location.Y, 0, 0); 
            rectTarget.Right = rectTarget.Left;
            rectTarget.Bottom = rectTarget.Top;
            // The flags are distinct bits and each else-if chain adds at most one, so adding them
            // equals OR-ing them. An Alignment value outside the three listed adds no flag.
            int formatter = (int)FontDrawFlags.NoClip;
            if (horizontalAlign == Alignment.Near)
                formatter += (int)FontDrawFlags.Right;
            else if (horizontalAlign == Alignment.Center)
                formatter += (int)FontDrawFlags.Center;
            else if (horizontalAlign == Alignment.Far)
                formatter += (int)FontDrawFlags.Left;
            if (verticalAlign == Alignment.Near)
                formatter += (int)FontDrawFlags.Bottom;
            else if (verticalAlign == Alignment.Center)
                formatter += (int)FontDrawFlags.VerticalCenter;
            else if (verticalAlign == Alignment.Far)
                formatter += (int)FontDrawFlags.Top;

            // dxFont is null when no device was available at creation; nothing is drawn in that
            // case.
            if (dxFont != null)
            {
                RawColorBGRA colorx;
                colorx.A = color.A;
                colorx.B = color.B;
                colorx.G = color.G;
                colorx.R = color.R;

                
                float flSca = 1;
                // Outside WPF the sprite scales by flSca, so the target point is divided by flSca
                // first to land at the requested screen location. Example: with flSca 0.5 and x
                // 100, the rectangle starts at 200 and is scaled back to 100.
                if (!m_bIsWPFControl)
                {
                    flSca = GetDXTextRenderingScaling();
                    Matrix ta = Matrix.Scaling(flSca, flSca, 0);
                    rectTarget.Left = (int)(rectTarget.Left / flSca);
                    rectTarget.Top = (int)(rectTarget.Top / flSca);
                    rectTarget.Right = rectTarget.Left;
                    rectTarget.Bottom = rectTarget.Top;
                    m_spriteText.Transform = ta;
                }
                // Blending is set after Begin, so these values are in effect when DrawText queues
                // glyphs and Flush submits them.
                m_spriteText.Begin(SpriteFlags.AlphaBlend);

                SetAlphaBlend((int)BlendOperation.Add, (int)Blend.SourceAlpha, (int)Blend.InverseSourceAlpha);
                dxFont.DrawText(m_spriteText, text, rectTarget, (FontDrawFlags)formatter, colorx);

                m_spriteText.Flush();
                m_spriteText.End(); 
            }
        }

        /// <summary>
        /// Wraps a single unrotated string as a one-item GDI batch. The empty measured rectangle
        /// makes the batch measure the text itself, and the item is disposed once drawn.
        /// </summary>
        private void DrawStringGDI(string text, PointFloat location, SharedFont font, ColorRD color,
            Alignment horizontalAlign, Alignment verticalAlign)
        {
            RectangleRD rectFTextMeasured = new RectangleRD();

            BatchTextDrawItem batchTextDrawItem =
                new BatchTextDrawItem(null, null, text, location, font, color, horizontalAlign,
                    verticalAlign, 0.0, ref rectFTextMeasured);


            DrawRotatedStringBatchGDI(new List<BatchTextDrawItem> { batchTextDrawItem });

            batchTextDrawItem.Dispose();
            batchTextDrawItem = null;
        }

        /// <summary>
        /// For each item: rasterize the rotated text into a bitmap, upload the bitmap into its
        /// texture, then draw the texture so the chosen alignment point sits at the item location.
        /// The bitmap collection is created lazily from the current back-buffer size.
        /// </summary>
        private void DrawRotatedStringBatchGDI(List<BatchTextDrawItem> listItems)
        {
            if (m_dxDevice == null)
                return;
            if (listItems == null)
                return;
            if (listItems.Count == 0)
                return;

            if (m_textRenderingTextureCollection == null)
            {
                m_textRenderingTextureCollection = new TextRenderingTextureCollection(m_iBackBufferW, m_iBackBufferH, this);
            }

            foreach (BatchTextDrawItem itemBatch in listItems)
            {
                Brush brush = new SolidBrush(System.Drawing.Color.FromArgb(itemBatch.m_color.Color)); 

                // Measurement runs only when no size is cached on the item and the text is not
                // null. The result is stored on the item for later use.
                if (itemBatch.m_rectFTextMeasured == RectangleRD.Empty)
                {
                    if (itemBatch.m_strText != null)
                    {
                        itemBatch.m_rectFTextMeasured = MeasureString(itemBatch.m_strText, itemBatch.m_font);
                    }
                }
                float flTextWidth = itemBatch.m_rectFTextMeasured.Width;
                float flTextHeight = itemBatch.m_rectFTextMeasured.Height;

                // The angle in radians (degrees * pi/180) with its sign negated to match the
                // clockwise GDI+ rotation.
                float flAngleRad = (float)(0.017453292519943295d * (-itemBatch.m_dAngle));

                float flR1x, flR1y, flR2x, flR2y;
                // The code treats flR1x - flR2x and flR1y - flR2y as the extents of the rotated
                // text box, and uses the individual values as alignment offsets.
                RotateRect(flTextWidth, flTextHeight, flAngleRad, out flR1x, out flR2x, out flR1y, out flR2y);

                float alignOffsetX = 0.0f;
                float alignOffsetY = 0.0f;

                // Near shifts by -flR1x and Far by -flR2x. Center keeps 0, leaving the text center
                // at the location. The vertical axis follows the same rule.
                if (itemBatch.m_enumHorizontalAlign == Alignment.Near)
                {
                    alignOffsetX = -flR1x;
                }
                else if (itemBatch.m_enumHorizontalAlign == Alignment.Far)
                {
                    alignOffsetX = -flR2x;
                }
                if (itemBatch.m_enumVerticalAlign == Alignment.Near)
                {
                    alignOffsetY = -flR1y;
                }
                else if (itemBatch.m_enumVerticalAlign == Alignment.Far)
                {
                    alignOffsetY = -flR2y;
                }

                // Extents are rounded up. For example, 40.2 by 12.0 becomes a 41 by 12 pixel
                // request.
                int iMaxDimension = (int)Math.Ceiling((double)(flR1x - flR2x));
                int iMaxDimension2 = (int)Math.Ceiling((double)(flR1y - flR2y));

                // Bitmap and texture are treated as square: Size serves as both width and height
                // in LockBits, SetTextureBytes and DrawTexture.
                TextRenderingBitmapTextureInfo textRenderingTextureInfo = m_textRenderingTextureCollection.GetOptimalToSize(iMaxDimension, iMaxDimension2, m_sizeDpiFactor.Width);
                Graphics graphicsContext = textRenderingTextureInfo.GraphicsContext;
                
                // The bitmap is reused between items, so it is cleared to transparent to keep
                // earlier text from showing through.
                graphicsContext.Clear(System.Drawing.Color.Transparent); 

                // Integer division happens before the float conversion, so an extent of 41 gives a
                // center of 20, not 20.5.
                float x = (float)(iMaxDimension / 2);
                float y = (float)(iMaxDimension2 / 2);
                graphicsContext.SetClip(new System.Drawing.RectangleF(0, 0, iMaxDimension*2, iMaxDimension2*2));

                // The transform is saved here and restored after the upload. Without the restore,
                // each item's rotation and translation would pile onto the shared Graphics object.
                System.Drawing.Drawing2D.Matrix matrixBackup = graphicsContext.Transform;
                // GDI+ prepends RotateTransform by default, while the translation is appended.
                // Each glyph is therefore rotated about the origin and then moved to (x, y).
                graphicsContext.RotateTransform((float)-itemBatch.m_dAngle);
                graphicsContext.TranslateTransform(x, y, System.Drawing.Drawing2D.MatrixOrder.Append);
                graphicsContext.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias; 

                float fontSizeScaling = ((ScalingFactor(this.m_GDIMeasureOnly)));

                 // The rectangle is centered on the origin using the measured size. Only its width
                 // and height are multiplied by the font scaling factor.
                 RectangleF rectf = new System.Drawing.RectangleF(-flTextWidth / 2.0f,
                    -flTextHeight / 2.0f,
                     flTextWidth * fontSizeScaling, flTextHeight * fontSizeScaling);

                System.Drawing.Font font = itemBatch.m_font.ToPlatFont(ScalingFactorFont(graphicsContext));

                graphicsContext.DrawString(itemBatch.m_strText, font, brush, rectf); 

                // The full Size-by-Size area is locked as 32-bit ARGB for reading.
                System.Drawing.Imaging.BitmapData bmpData =
                    textRenderingTextureInfo.Bitmap.LockBits(
                        new System.Drawing.Rectangle(0, 0, textRenderingTextureInfo.Size, textRenderingTextureInfo.Size),
                        ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                TextureUV textRenderingTexture = m_TextureUVContainer.GetItem(textRenderingTextureInfo.Texture) as TextureUV;

                // Four bytes per pixel. For example, Size 64 gives 16384 bytes. The IntPtr
                // overload of SetTextureBytes adds row padding when the texture pitch is wider.
                uint size2 = (uint)(textRenderingTextureInfo.Size * textRenderingTextureInfo.Size * 4);
                SetTextureBytes(textRenderingTexture.m_texture, bmpData.Scan0, textRenderingTextureInfo.Size, textRenderingTextureInfo.Size, (int)size2); 
                textRenderingTextureInfo.Bitmap.UnlockBits(bmpData); 

                // Adding 0.5 before the int cast rounds non-negative positions to the nearest
                // pixel. Example: location 100, offset 0 and extent 41 give 100 - 20.5 + 0.5 = 80.
                DrawTexture(textRenderingTexture,
                (int)(itemBatch.m_pnLocation.X + alignOffsetX - iMaxDimension/2.0f+0.5f),
                (int)(itemBatch.m_pnLocation.Y + alignOffsetY - iMaxDimension2 / 2.0f + 0.5f), textRenderingTextureInfo.Size - 1, textRenderingTextureInfo.Size - 1);


                textRenderingTextureInfo.GraphicsContext.Transform = matrixBackup; 
            }
        }

        /// <summary>
        /// Routes one rotated string through the GDI batch as a center-aligned item carrying the
        /// given angle.
        /// </summary>
        private void DrawRotatedStringGDI(string text, PointFloat location, PointFloat anchor, SharedFont font,
            ColorRD color, double angle, ref RectangleRD rectTextMeasured)
        {
            BatchTextDrawItem batchTextDrawItem =
                new BatchTextDrawItem(null, null, text, location, font, color, Alignment.Center, Alignment.Center,
                    angle, ref rectTextMeasured);

            DrawRotatedStringBatchGDI(new List<BatchTextDrawItem> { batchTextDrawItem });

            batchTextDrawItem.Dispose();
        }


        /// <summary>
        /// Replaces the sprite when it is null or disposed, building the new one on the current
        /// device.
        /// </summary>
        private void CreateSpriteIfNull(ref Sprite sprite)
        {
            if ((sprite == null) || (sprite.IsDisposed))
            {
                sprite = new Sprite(m_dxDevice);
            }
        }

        /// <summary>
        /// Brackets every item with a single sprite Begin/End. Each call to
        /// DrawRotatedStringDirectX sets its own transform and resets it to identity afterwards.
        /// Items with null or empty text are skipped. The item's measured rectangle is passed by
        /// ref, so any measurement made is cached on the item.
        /// </summary>
        private void DrawRotatedStringBatchDirectX(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
        {
            if (m_dxDevice == null)
                return;
            if (listItems == null)
                return;

            if (listItems.Count == 0)
                return;

            CreateSpriteIfNull(ref m_spriteTextBatch);
            m_spriteTextBatch.Begin(SpriteFlags.AlphaBlend);
            SetAlphaBlend((int)BlendOperation.Add, (int)Blend.SourceAlpha, (int)Blend.InverseSourceAlpha);

            // Only turns stencil testing on; the state is left enabled after the batch ends.
            if (bRecreateStencilState)
            {
                m_dxDevice.SetRenderState(RenderState.StencilEnable, true);
            }

            foreach (BatchTextDrawItem itemBatch in listItems)
            {
                if (String.IsNullOrEmpty(itemBatch.m_strText))
                    continue;

                DrawRotatedStringDirectX(itemBatch.m_strText,
                    itemBatch.m_pnLocation, itemBatch.m_pnAnchor,
                    itemBatch.m_enumHorizontalAlign, itemBatch.m_enumVerticalAlign,
                    itemBatch.m_font, itemBatch.m_color,
                    itemBatch.m_dAngle,
                    ref itemBatch.m_rectFTextMeasured);
            }

            m_spriteTextBatch.End();
        }

        /// <summary>
        /// Same as the plain batch, except that each string is raised by a fifth of its measured
        /// height.
        /// </summary>
        private void DrawRotatedContourStringBatchDirectX(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
        {
            if (m_dxDevice == null)
                return;
            if (listItems == null)
                return;

            if (listItems.Count == 0)
                return;

            CreateSpriteIfNull(ref m_spriteTextBatch);
            m_spriteTextBatch.Begin(SpriteFlags.AlphaBlend);
            SetAlphaBlend((int)BlendOperation.Add, (int)Blend.SourceAlpha, (int)Blend.InverseSourceAlpha);


            if (bRecreateStencilState)
            {
                m_dxDevice.SetRenderState(RenderState.StencilEnable, true);
            }


            foreach (BatchTextDrawItem itemBatch in listItems)
            {
                if (String.IsNullOrEmpty(itemBatch.m_strText))
                    continue;

                // A local copy is passed, so measurements made during the draw are not stored back
                // on the item.
                RectangleRD rectTextMeasured = itemBatch.m_rectFTextMeasured;
                // Arguments are evaluated before the call, so the offset uses the height cached
                // before any measurement. An unmeasured item gets offset 0, while a height of 20
                // gives an offset of 4.
                DrawRotatedStringDirectX(itemBatch.m_strText,
                    itemBatch.m_pnLocation, itemBatch.m_pnAnchor,
                    itemBatch.m_enumHorizontalAlign, itemBatch.m_enumVerticalAlign,
                    itemBatch.m_font, itemBatch.m_color,
                    itemBatch.m_dAngle,
                    ref rectTextMeasured,
                    rectTextMeasured.Height * 0.2f);
            }

            m_spriteTextBatch.End();
        }

        /// <summary>
        /// Positions rotated text by rotating the measured box around its center and choosing
        /// alignment offsets from the rotated corners. It then sets the sprite transform to rotate,
        /// optionally scale, then translate, and draws at the anchor-based offset. The transform is
        /// reset to identity on exit.
        /// </summary>
        private void DrawRotatedStringDirectX(string text, PointFloat location, PointFloat anchor,
            Alignment horizontalAlign, Alignment verticalAlign, SharedFont font, ColorRD color,
            double angle, ref RectangleRD rectTextMeasured, float offset = 0)
        {
            if (String.IsNullOrEmpty(text))
                return;

            Font dxFont = GetDXFont(font);

            int useSimpleDrawing = 0;

            int formatter = (int)FontDrawFlags.NoClip;
            if (horizontalAlign == Alignment.Near)
                formatter += (int)FontDrawFlags.Right;
            else if (horizontalAlign == Alignment.Center)
                formatter += (int)FontDrawFlags.Center;
            else if (horizontalAlign == Alignment.Far)
                formatter += (int)FontDrawFlags.Left;
            if (verticalAlign == Alignment.Near)
                formatter += (int)FontDrawFlags.Bottom;
            else if (verticalAlign == Alignment.Center)
                formatter += (int)FontDrawFlags.VerticalCenter;
            else if (verticalAlign == Alignment.Far)
                formatter += (int)FontDrawFlags.Top;

            // Ensures the sprite exists even when called outside a batch, because the final
            // transform reset dereferences it.
            CreateSpriteIfNull(ref m_spriteTextBatch);

            if ((useSimpleDrawing > 0) && (angle == 0))
            {
                RawRectangle rectTarget = new RawRectangle((int)location.X, (int)location.Y, 0, 0);
                rectTarget.Right = rectTarget.Left;
                rectTarget.Bottom = rectTarget.Top;
                RawColorBGRA colorx;
                colorx.A = color.A;
                colorx.B = color.B;
                colorx.G = color.G;
                colorx.R = color.R;
                dxFont.DrawText(m_spriteTextBatch, text, rectTarget, (FontDrawFlags)formatter, colorx);
            }
            else
            {
                // An empty rectangle triggers measurement, and the size is written back through
                // the ref parameter.
                if (rectTextMeasured == RectangleRD.Empty)
                {
                    if (text != null)
                    {
                        rectTextMeasured = MeasureString(text, font);
                    }
                }
                float flTextWidth = rectTextMeasured.Width;
                float flTextHeight = rectTextMeasured.Height;

                Matrix matrix = Matrix.RotationZ(-(float)(0.017453292519943295d * angle));

                int pointsCount = 4;

                Vector2[] perimeterPoints = new Vector2[pointsCount]; 

                // 0 -- left-upper
                // 1 -- right-upper
                // 2 -- right-lower
                // 3 -- left-lower
                perimeterPoints[0].X = -flTextWidth / 2.0f;
                perimeterPoints[0].Y = -flTextHeight / 2.0f;
                perimeterPoints[1].X = flTextWidth / 2.0f;
                perimeterPoints[1].Y = -flTextHeight / 2.0f;
                perimeterPoints[2].X = flTextWidth / 2.0f;
                perimeterPoints[2].Y = flTextHeight / 2.0f;
                perimeterPoints[3].X = -flTextWidth / 2.0f;
                perimeterPoints[3].Y = flTextHeight / 2.0f; 

                // Each corner of the centered text box is rotated by -angle degrees around the
                // origin.
                for (int itPoints = 0; itPoints < pointsCount; itPoints++)
                {
                    perimeterPoints[itPoints] = Vector2.TransformCoordinate(perimeterPoints[itPoints], matrix); 
                }

                // These start at opposite extremes and swap roles. The variable named xMin ends up
                // holding the largest X, and xMax the smallest; the Y pair behaves the same way.
                // Example: a 40 by 10 box at angle 0 gives xMin 20, xMax -20, yMin 5 and yMax -5.
                float xMin = float.MinValue;
                float xMax = float.MaxValue;

                float yMin = float.MinValue;
                float yMax = float.MaxValue;

                for (int it = 0; it < pointsCount; it++)
                {
                    if (perimeterPoints[it].X > xMin)
                        xMin = perimeterPoints[it].X;

                    if (perimeterPoints[it].X < xMax)
                        xMax = perimeterPoints[it].X;

                    if (perimeterPoints[it].Y > yMin)
                        yMin = perimeterPoints[it].Y;

                    if (perimeterPoints[it].Y < yMax)
                        yMax = perimeterPoints[it].Y;
                }

                float alignOffsetX = 0.0f;
                float alignOffsetY = 0.0f;

                // Continuing the example, Near gives alignOffsetX -20 and Far gives +20. Center
                // leaves the rotated center at the location.
                if (horizontalAlign == Alignment.Near)
                {
                    alignOffsetX = -xMin;
                }
                else if (horizontalAlign == Alignment.Far)
                {
                    alignOffsetX = -xMax;
                }
                if (verticalAlign == Alignment.Near)
                {
                    alignOffsetY = -yMin;
                }
                else if (verticalAlign == Alignment.Far)
                {
                    alignOffsetY = -yMax;
                }

                // The target position plus alignment offset is truncated to whole pixels.
                Matrix movementMatrix = Matrix.Translation(
                    (int)(location.X + alignOffsetX), (int)(location.Y + alignOffsetY), 0.0f); 

                if (dxFont != null)
                {
                    // The anchor shifts the drawing origin by a fraction of the text size.
                    // Example: anchor (0.5, 0.5) on a 40 by 10 box gives (-20, -5).
                    int ofsx = RenderingEngineBase.RoundToInt(-anchor.X * flTextWidth);
                    int ofsy = RenderingEngineBase.RoundToInt(-anchor.Y * flTextHeight);
                    float actualTextWidth = rectTextMeasured.Width;
                    float actualTextHeight = rectTextMeasured.Height;

                    RawRectangle rectTarget = new RawRectangle(ofsx, ofsy, (int)actualTextWidth, (int)actualTextHeight);
                    RawColorBGRA colorx;
                    colorx.A = color.A;
                    colorx.B = color.B;
                    colorx.G = color.G;
                    colorx.R = color.R;
                    if (m_bIsWPFControl)
                    {
                        // With row vectors, the rotation applies first and the translation last,
                        // so the text turns about its own origin before moving into place.
                        m_spriteTextBatch.Transform = ((matrix * movementMatrix));
                    }
                    else
                    {
                        // Outside WPF the scale sits between rotation and translation. The
                        // rectangle origin is divided by flSca to compensate and collapsed to a
                        // zero-size point.
                        float flSca = GetDXTextRenderingScaling();
                        m_spriteTextBatch.Transform = ((matrix * Matrix.Scaling(flSca, flSca, 0) * movementMatrix));
                        rectTarget.Left = (int)(rectTarget.Left / flSca);
                        rectTarget.Top = (int)(rectTarget.Top / flSca);
                        rectTarget.Right = rectTarget.Left;
                        rectTarget.Bottom = rectTarget.Top;
                    }
                    // A positive offset moves the text up by that many whole pixels.
                    rectTarget.Top -= (int)offset;
                    rectTarget.Bottom -= (int)offset;
                    dxFont.DrawText(m_spriteTextBatch, text, rectTarget, FontDrawFlags.NoClip, colorx);
                }

            }

            //reset to default
            m_spriteTextBatch.Transform = (Matrix.Identity);
        }

        /// <summary>
        /// Copies 32-bit pixels from unmanaged memory into mip level 0. A null or disposed texture
        /// or a zero dimension returns silently. When the texture pitch exceeds 4 * width, rows are
        /// written one at a time with zero padding. Example: width 100 gives 400 bytes per row;
        /// with pitch 512, each row is followed by 112 padding bytes.
        /// </summary>
        private static void SetTextureBytes(Texture texture, IntPtr bytes, int width, int height, int sizeInBytes)
        {
            if ((texture == null) || texture.IsDisposed || (width == 0) || (height == 0))
                return;

            DataStream stream = null;
            DataRectangle dRect = texture.LockRectangle(0, LockFlags.None, out stream);
            if (stream != null)
            {
                int progress = 0;
                var linesize = 4 * width;
                var pitch = dRect.Pitch;

                if (linesize != pitch)
                {
                    int padsize = pitch - linesize;
                    byte[] padding = new byte[padsize];

                    for (int i = 0; i < height; i++)
                    {
                        stream.Write(bytes, progress, linesize);
                        stream.Write(padding, 0, padsize);
                        progress += linesize;
                    }
                }
                else
                {
                    stream.Write(bytes, 0, sizeInBytes);
                }
                stream.Dispose();
            }
            texture.UnlockRectangle(0); 
        }

        /// <summary>
        /// Reads back either the render target of the texture at the given index or, for a negative
        /// index, device render target 0, and wraps the result in BitmapDataD9. The surface
        /// obtained here is disposed before returning.
        /// </summary>
        private IBitmapData CaptureRenderTargetToImageFormat(ImageFileFormat format, int texture = -1)
        {
            Surface currRT = null;
            if (0 <= texture)
            {
                currRT = m_TextureUVContainer.GetItem(texture).GetRenderTargetSurface() as Surface;
            }
            else
            {
                currRT = m_dxDevice.GetRenderTarget(0);
            }

            IBitmapData bmp;
            // D3D9 GetRenderTargetData does not accept multisampled sources, so the copy into a
            // system-memory surface happens only when multisampling is off.
            if (m_pp.MultiSampleType == MultisampleType.None)
            {
                Surface sysmemsurf = Surface.CreateOffscreenPlain(m_dxDevice, currRT.Description.Width,
                    currRT.Description.Height, currRT.Description.Format, Pool.SystemMemory);

                m_dxDevice.GetRenderTargetData(currRT, sysmemsurf); 

                bmp = new BitmapDataD9(sysmemsurf);
                sysmemsurf.Dispose();
            }
            else
            {
                bmp = new BitmapDataD9(currRT);
            }
            currRT.Dispose();

            return bmp;
        }

        /// <summary>
        /// Byte-array version of the texture copy. When a palette is given, a row is width bytes
        /// (one byte per pixel); otherwise it is 4 * width bytes. Without padding, the whole array
        /// is written in one call.
        /// </summary>
        private static void SetTextureBytes(Texture texture, byte[] bytes, int width, int height, ColorRD[] palette = null)
        {
            if ((texture == null) || texture.IsDisposed || (bytes == null) || (width == 0) || (height == 0))
                return;

            DataStream stream = null;
            DataRectangle dRect = texture.LockRectangle(0, LockFlags.None, out stream);
            if (stream != null)
            {
                int progress = 0;
                var linesize = palette == null ? 4 * width : width;
                var pitch = dRect.Pitch;

                if (linesize != pitch)
                {
                    int padsize = pitch - linesize;
                    byte[] padding = new byte[padsize];

                    for (int i = 0; i < height; i++)
                    {
                        stream.Write(bytes, progress, linesize);
                        stream.Write(padding, 0, padsize);
                        progress += linesize;
                    }
                }
                else
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                stream.Dispose();
            }

            texture.UnlockRectangle(0); 
        }

        /// <summary>
        /// Takes the same lock as AddTextureToList, so additions and removals never interleave. A
        /// null list is tolerated here.
        /// </summary>
        private void RemoveTextureFromList(TextureUV texture)
        {
            lock (m_lockListDeviceTextures)
            {
                if (m_listDevicesTextures != null)
                    m_listDevicesTextures.Remove(texture);
            }
        }

        /// <summary>
        /// Each TextureUV added receives a delegate back to RemoveTextureFromList so it can take
        /// itself out of the list.
        /// </summary>
        private void AddTextureToList(TextureUVBase texture)
        {
            lock (m_lockListDeviceTextures)
            {
                m_listDevicesTextures.Add(texture);
                if (texture is TextureUV)
                {
                    (texture as TextureUV).m_dRemoveTexture = new TextureRemovalDelegate(RemoveTextureFromList);
                }
            }
        }

        /// <summary>
        /// Scales every fourth byte of mip level 0, starting at index 3, by alphaLevel / 255.
        /// Example: stored alpha 200 at level 128 gives 25600 / 255 = 100. Values of alphaLevel
        /// from 0 to 255 keep the result within a byte.
        /// </summary>
        private static void SetTextureAlpha(Texture texture, int alphaLevel)
        {
            if ((texture != null) && (!texture.IsDisposed))
            {
                DataStream stream = null;
                texture.LockRectangle(0, LockFlags.None, out stream);
                if (stream != null)
                {
                    int len = (int)(stream.Length);
                    byte[] data = new byte[(int)(stream.Length)];
                    stream.ReadRange<byte>(data, 0, len);

                    for (int i = 3; i < len; i += 4)
                    {
                        data[i] = (byte)((uint)(data[i] * alphaLevel) / 255);
                    }

                    stream.Position = 0;
                    stream.WriteRange<byte>(data);

                    stream.Dispose();
                }
                texture.UnlockRectangle(0);
            } 
        }

        /// <summary>
        /// Treats each run of three vertices as one triangle and gives all three the same unit
        /// normal. Vertices beyond the last full triple are not touched. Every parallel iteration
        /// writes only its own three vertices, so the iterations do not overlap.
        /// </summary>
        internal static void CalculateNormalsPositionNormalTextured(
            PositionNormalTextured[] vertices,
            bool oppositeDirection)
        {
            int triCount = vertices.Length / 3;
            float fDirection = oppositeDirection ? -1 : 1;

            Parallel.For(0, triCount, SM.DefaultParallelOptions, 
                iLoop =>
                {

                    Vector3 p1, p2, p3;
                    Vector3 v1, v2;
                    Vector3 normal;

                    var iONumber = iLoop * 3;

                    p1 = vertices[iONumber].Position;
                    p2 = vertices[iONumber + 1].Position;
                    p3 = vertices[iONumber + 2].Position;
                    v1.X = p2.X - p1.X;
                    v1.Y = p2.Y - p1.Y;
                    v1.Z = p2.Z - p1.Z;
                    v2.X = p3.X - p1.X;
                    v2.Y = p3.Y - p1.Y;
                    v2.Z = p3.Z - p1.Z;

                    // Cross product of (p2 - p1) and (p3 - p1). For p1 (0,0,0), p2 (1,0,0) and p3
                    // (0,1,0) this is (0,0,1).
                    normal.X = v1.Y * v2.Z - v1.Z * v2.Y;
                    normal.Y = v1.Z * v2.X - v1.X * v2.Z;
                    normal.Z = v1.X * v2.Y - v1.Y * v2.X;

                    float length = (float)(Math.Sqrt(normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z));
                    // A degenerate triangle has zero length, and its vertices receive the zero
                    // vector unnormalized. Otherwise the normal is normalized and negated, unless
                    // oppositeDirection is set. The example above gives (0,0,-1) by default and
                    // (0,0,1) with oppositeDirection.
                    if (length != 0)
                    {
                        float multiplier = -fDirection / (length);
                        normal.X *= multiplier;
                        normal.Y *= multiplier;
                        normal.Z *= multiplier;
                    }

                    vertices[iONumber + 2].Normal.X = vertices[iONumber + 1].Normal.X = vertices[iONumber].Normal.X = normal.X;
                    vertices[iONumber + 2].Normal.Y = vertices[iONumber + 1].Normal.Y = vertices[iONumber].Normal.Y = normal.Y;
                    vertices[iONumber + 2].Normal.Z = vertices[iONumber + 1].Normal.Z = vertices[iONumber].Normal.Z = normal.Z;


                });
        }

        /// <summary>
        /// Builds the patterned line vertices, then copies Position and Color of each one into a
        /// new PositionColored array stored on dd.
        /// </summary>
        private void MakePatternedHairLine3D(ref  DrawData3DDirectX dd, ref Vector3[] coordsW, int[] aIntColors,
    LinePattern linePattern, int patternScale, bool separateLines)
        {
            var varray = CreatePatterned3DHairLine(coordsW, null, separateLines,
                linePattern, patternScale, aIntColors);

            int nOfVertices = varray.Length;
            dd.PrimitiveVertices = new PositionColored[nOfVertices];

            for (int ni = 0; ni < nOfVertices; ni++)
            {
                dd.PrimitiveVertices[ni].Position = varray[ni].Position;
                dd.PrimitiveVertices[ni].Color = varray[ni].Color;
            }
        }

        /// <summary>
        /// This engine reports no rendered image.
        /// </summary>
        public override bool HasRenderedImage
        {
            get { return false; }
        }

        protected override void HeadlesStateChanged()
        {
        }
    }
}
