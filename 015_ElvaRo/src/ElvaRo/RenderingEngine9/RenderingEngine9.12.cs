/*
 * Draws a texture into a screen-space quad on a Direct3D9 device through SharpDX, with an anchor,
 * a rotation in degrees and one of four fill layouts, and also builds and shifts vertex-based draw
 * data for lists of filled rectangles. The rectangle-based DrawRotatedTexturedRect turns a target
 * rectangle into a center point and a size. For tiling it first trims whole tiles that lie far
 * outside the visible rectangle, then calls the anchor-based overload, which does all device work.
 * That overload changes alpha blending, texture stage 0, the vertex format and sometimes the
 * sampler addressing and clip rectangle; at its normal end it resets the vertex declaration and
 * unbinds the texture. ShiftDrawData2D copies draw data and moves the copy's vertices, and
 * MakeRectListDrawData produces triangle-list draw data in either the fast or the plain vertex
 * format. The DEBUG symbol defined here keeps Debug.Assert calls in this file active in every
 * build.
 */
#define DEBUG

using System;

using SharpDX;
using SharpDX.Direct3D9;

using System.Windows.Forms;
using System.Diagnostics;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine9;
using System.Xml.Serialization;

namespace ElvaRo.RenderingEngine9
{
    internal partial class RenderingEngine9 : RenderingEngineBase
    {
        #region DrawRotatedTexturedRect()

        /// <summary>
        /// Anchor is the fraction of the size that lands on location, so (0.5, 0.5) centers the
        /// quad on location and (0, 0) puts its top-left corner there; rotation is about that
        /// point. Returns false when no drawing is attempted: a negative texture id, no device, or
        /// a Tile layout whose counts come out below one. Otherwise it returns true, even for a
        /// layout value that matches no case.
        /// </summary>
        public override bool DrawRotatedTexturedRect(
          PointFloat anchor,
          PointFloat location,
          SizeFloat size,
          int textureID,
          BitmapFillLayout layout,
          int srcImageWidth,
          int srcImageHeight,
          ColorRD bitmapTintColor,
          double angle,
          float borderInset)
        {
            bool isRendered = false;

            // Bail out before any device state is touched, so nothing needs restoring on this
            // path.
            if (textureID < 0 || m_dxDevice == null)
            {
                return isRendered;
            }
            else
            {
                isRendered = true;
            }

            // Blending lets the tint's alpha and the texture's alpha show through; this state is
            // left enabled after the call.
            m_dxDevice.SetRenderState(RenderState.AlphaBlendEnable, true);

            var width = size.Width;
            var height = size.Height;
            // Degrees become negated radians for Matrix.RotationZ; for example, angle 90 gives
            // about -1.5708 and angle 0 gives exactly 0, which the Stretch case tests for.
            var radius = -(float)(Math.PI / 180.0 * angle);
            var v1 = new SharpDX.Vector2(location.X, location.Y);

            // m_fU and m_fV from this entry serve below as the right and bottom limits of the
            // texture coordinate range; m_texture is bound to stage 0.
            TextureUV texture = m_TextureUVContainer.GetItem(textureID) as TextureUV;
            m_dxDevice.SetTexture(0, texture.m_texture);
            // Xyzrhw marks the vertices as already transformed, so X and Y are pixel positions and
            // rhw is 1; every rotation and translation therefore happens on the CPU through the
            // SharpDX matrix before the draw.
            m_dxDevice.VertexFormat = SharpDX.Direct3D9.VertexFormat.Xyzrhw | SharpDX.Direct3D9.VertexFormat.Diffuse | SharpDX.Direct3D9.VertexFormat.Texture1;

            TransformedColoredTextured[] verts = null;
            float textureWidth = (float)srcImageWidth;
            float textureHeight = (float)srcImageHeight;
            int numVertices = 0;
            int tintColor = bitmapTintColor.ToArgb();

            // A negative inset is treated as none; only the Center layout reads borderInset.
            if (borderInset < 0.0f)
                borderInset = 0.0f;

            switch (layout)
            {
                // Center draws the image at its own pixel size, capped by the target size, so it
                // is cropped but never scaled. For example, a 100x50 image in an 80x80 target
                // gives w = 80 and h = 50.
                case BitmapFillLayout.Center:
                    {
                        float w = Math.Min(textureWidth, width);
                        float h = Math.Min(textureHeight, height);

                        int vertexCount = 4;
                        SharpDX.Vector2[] xf = new SharpDX.Vector2[vertexCount];

                        // prepare the transform
                        xf[0].X = -anchor.X * w + borderInset;
                        // Corners are built around the anchor in the order top-left, top-right,
                        // bottom-right, bottom-left, each pulled inward by the inset. With anchor
                        // 0.5, w 80 and inset 2, X runs from -38 to 38.
                        xf[0].Y = -anchor.Y * h + borderInset;
                        xf[1].X = (1f - anchor.X) * w - borderInset;
                        xf[1].Y = -anchor.Y * h + borderInset;
                        xf[2].X = (1f - anchor.X) * w - borderInset;
                        xf[2].Y = (1f - anchor.Y) * h - borderInset;
                        xf[3].X = -anchor.X * w + borderInset;
                        xf[3].Y = (1f - anchor.Y) * h - borderInset;

                        // SharpDX multiplies row vectors, so this matrix rotates each corner about
                        // the origin (the anchor point) first and then moves it to location.
                        SharpDX.Matrix mat = SharpDX.Matrix.RotationZ(radius) * SharpDX.Matrix.Translation(v1.X, v1.Y, 0.0f);
                        SharpDX.Vector2.TransformCoordinate(xf, ref mat, xf); // Center the rectangle.

                        float tw1 = 0.0f;
                        float tw2 = texture.m_fU;
                        float th1 = 0.0f;
                        float th2 = texture.m_fV;
                        // Without the power-of-two requirement, the start coordinate is moved in
                        // by m_fU/(srcImageWidth+1) unless the range already ends at 1. For
                        // example, m_fU 0.8 and width 99 gives tw1 = 0.008.
                        if (!m_bRequirePowerOf2TextureSize)
                        {
                            // Add half a pixel on both sides to have a smooth edge.
                            // These are immediately clipped if not needed.
                            if (tw2 != 1.0f)
                                tw1 = tw2 / (srcImageWidth + 1.0f);
                            if (th2 != 1.0f)
                                th1 = th2 / (srcImageHeight + 1.0f);
                        }

                        // Clip.
                        if (width < textureWidth)
                        {
                            // When the target is narrower than the image, an equal share is cut
                            // from both sides. With m_fU 1, image 100 and width 80, tw1 = 20/200 =
                            // 0.1 and tw2 = 0.9, so the middle 80 pixels show. This overwrites the
                            // start value set above.
                            tw1 = texture.m_fU * (textureWidth - width) / (2.0f * textureWidth);
                            tw2 = texture.m_fU - tw1;
                        }
                        if (height < textureHeight)
                        {
                            th1 = texture.m_fV * (textureHeight - height) / (2.0f * textureHeight);
                            th2 = texture.m_fV - th1;
                        }

                        // numVertices holds the primitive count that DrawUserPrimitives takes: two
                        // triangles from four strip vertices.
                        numVertices = 2;
                        verts = new TransformedColoredTextured[4];
                        // The strip order is top-left, top-right, bottom-left, bottom-right, which
                        // yields two triangles covering the quad. Subtracting 0.5 aligns pixel
                        // centers with texel centers, as Direct3D9 screen-space drawing needs for
                        // unblurred output.
                        verts[0] = new TransformedColoredTextured(xf[0].X - 0.5f, xf[0].Y - 0.5f, 0.0f, 1.0f, tintColor, tw1, th1);
                        verts[2] = new TransformedColoredTextured(xf[3].X - 0.5f, xf[3].Y - 0.5f, 0.0f, 1.0f, tintColor, tw1, th2);
                        verts[1] = new TransformedColoredTextured(xf[1].X - 0.5f, xf[1].Y - 0.5f, 0.0f, 1.0f, tintColor, tw2, th1);
                        verts[3] = new TransformedColoredTextured(xf[2].X - 0.5f, xf[2].Y - 0.5f, 0.0f, 1.0f, tintColor, tw2, th2);

                        m_dxDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, numVertices, verts);
                    }
                    break;

                // Stretch maps the whole 0..m_fU by 0..m_fV range onto the full target size,
                // without inset.
                case BitmapFillLayout.Stretch:
                    {
                        int vertexCount = 4;
                        SharpDX.Vector2[] xf = new SharpDX.Vector2[vertexCount];

                        // prepare the transform using anchor.
                        xf[0].X = -anchor.X * width;
                        xf[0].Y = -anchor.Y * height;
                        xf[1].X = (1f - anchor.X) * width;
                        xf[1].Y = -anchor.Y * height;
                        xf[2].X = (1f - anchor.X) * width;
                        xf[2].Y = (1f - anchor.Y) * height;
                        xf[3].X = -anchor.X * width;
                        xf[3].Y = (1f - anchor.Y) * height;

                        float tw1 = 0.0f;
                        float th1 = 0.0f;
                        float tw2 = texture.m_fU;
                        float th2 = texture.m_fV;
                        TextureAddress texAddrU = TextureAddress.Wrap;
                        TextureAddress texAddrV = TextureAddress.Wrap;
                        bool changeTextureAddr = false;
                        // The current addressing modes are read back only on the Ex device;
                        // otherwise Wrap is what gets restored after a Clamp override.
                        if (m_bDirect3DIsEx)
                        {
                            texAddrU = (TextureAddress)m_dxDevice.GetSamplerState(0, SamplerState.AddressU);
                            texAddrV = (TextureAddress)m_dxDevice.GetSamplerState(0, SamplerState.AddressV);
                        }
                        // Use what we know about our backbuffer size to make the transformation for us
                        // when the control is just drawn normally (not on the emf).
                        if (radius == 0.0f &&
                            xf[0].X < -m_iBackBufferW && m_iBackBufferW * 2 < xf[2].X &&
                            xf[0].Y < -m_iBackBufferH && m_iBackBufferH * 2 < xf[2].Y)
                        {
                            // Reached only when the quad is unrotated and reaches past the back
                            // buffer by more than its width and height on every side. The quad is
                            // then replaced by the back buffer area inside the margins, and
                            // texture coordinates are cut to match, assuming a centered anchor.
                            // For example, back buffer 800 wide, no margins, width 4000,
                            // location.X 400: backBufferLeft is -1600, tw1 = 0.4 and tw2 = 0.6.
                            // These values are fractions of the whole image and are not scaled by
                            // m_fU.
                            float backBufferLeft = location.X - width / 2.0f;
                            float backBufferTop = location.Y - height / 2.0f;

                            xf[0].X = m_iMarginLeft;
                            xf[0].Y = m_iMarginTop;
                            xf[1].X = m_iBackBufferW - m_iMarginRight;
                            xf[1].Y = m_iMarginTop;
                            xf[2].X = m_iBackBufferW - m_iMarginRight;
                            xf[2].Y = m_iBackBufferH - m_iMarginBottom;
                            xf[3].X = m_iMarginLeft;
                            xf[3].Y = m_iBackBufferH - m_iMarginBottom;

                            tw1 = (m_iMarginLeft - backBufferLeft) / width;
                            th1 = (m_iMarginTop - backBufferTop) / height;
                            tw2 = tw1 + (m_iBackBufferW - (m_iMarginLeft + m_iMarginRight)) / width;
                            th2 = th1 + (m_iBackBufferH - (m_iMarginTop + m_iMarginBottom)) / height;

                            // Center the rectangle.
                            v1 = new SharpDX.Vector2(0, 0);

                            // Clamp stops the cropped edges from sampling wrapped texels from the
                            // opposite side of the image; the flag arranges the restore after
                            // drawing.
                            m_dxDevice.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Clamp);
                            m_dxDevice.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Clamp);
                            changeTextureAddr = true;
                        }

                        SharpDX.Matrix mat = SharpDX.Matrix.RotationZ(radius) * SharpDX.Matrix.Translation(v1.X, v1.Y, 0.0f);
                        SharpDX.Vector2.TransformCoordinate(xf, ref mat, xf); // Center the rectangle.

                        numVertices = 2;
                        verts = new TransformedColoredTextured[4];
                        // This strip starts at the bottom-left corner (bottom-left, top-left,
                        // bottom-right, top-right) and has no half-pixel offset, unlike the Center
                        // case.
                        verts[1] = new TransformedColoredTextured(xf[0].X, xf[0].Y, 0.0f, 1.0f, tintColor, tw1, th1);
                        verts[0] = new TransformedColoredTextured(xf[3].X, xf[3].Y, 0.0f, 1.0f, tintColor, tw1, th2);
                        verts[3] = new TransformedColoredTextured(xf[1].X, xf[1].Y, 0.0f, 1.0f, tintColor, tw2, th1);
                        verts[2] = new TransformedColoredTextured(xf[2].X, xf[2].Y, 0.0f, 1.0f, tintColor, tw2, th2);

                        m_dxDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, numVertices, verts);

                        // Put back the addressing modes read earlier, or Wrap when they could not
                        // be read.
                        if (changeTextureAddr)
                        {
                            m_dxDevice.SetSamplerState(0, SamplerState.AddressU, texAddrU);
                            m_dxDevice.SetSamplerState(0, SamplerState.AddressV, texAddrV);
                        }
                    }
                    break;

                // Tile repeats the image at its own pixel size across the target. The counts round
                // up, so a width of 250 with a 100-pixel image gives three columns, the last one
                // partial. A non-positive source size leaves the count at 1.
                case BitmapFillLayout.Tile:
                    {
                        int hCount = 1;
                        if (srcImageWidth > 0)
                            hCount = (int)Math.Ceiling(width / ((double)srcImageWidth));
                        int vCount = 1;
                        if (srcImageHeight > 0)
                            vCount = (int)Math.Ceiling(height / ((double)srcImageHeight));
                        // Two triangles per tile, used as the size of the rotated triangle list
                        // and as the check for an empty target.
                        int prims = vCount * hCount * 2;
                        int nTileCount = hCount * vCount;
                        // Four corners per tile are stored for one batched transform; Math.Max
                        // keeps the array length from going negative when the counts are negative.
                        SharpDX.Vector2[] xf = new SharpDX.Vector2[4 * Math.Max(nTileCount, 0)];
                        int nTiles = 0;

                        // A zero or negative width or height makes a count zero or below, so
                        // nothing is drawn. The texture is unbound, and the method returns false
                        // at once.
                        if (prims < 1)
                        {
                            m_dxDevice.SetTexture(0, null);
                            return false;
                        }

                        // Top-left of the tiled area relative to the anchor, nudged by half a
                        // pixel.
                        float left = -anchor.X * width + 0.5f;
                        float top = -anchor.Y * height + 0.5f;

                        TextureAddress texAddrU = TextureAddress.Wrap;
                        TextureAddress texAddrV = TextureAddress.Wrap;
                        if (m_bDirect3DIsEx)
                        {
                            texAddrU = (TextureAddress)m_dxDevice.GetSamplerState(0, SamplerState.AddressU);
                            texAddrV = (TextureAddress)m_dxDevice.GetSamplerState(0, SamplerState.AddressV);
                        }

                        // The rotated path builds every tile in anchor-relative space, transforms
                        // all corners with one call, and draws a single triangle list. The
                        // unrotated path below uses the clip rectangle instead.
                        if (angle != 0)
                        {
                            verts = new TransformedColoredTextured[prims * 3];
                            int nVertex = 0;
                            float x1, y1, x2, y2, x3, y3, x4, y4;
                            float tw1 = 0.0f;
                            float tw2 = texture.m_fU;
                            float th1 = 0.0f;
                            float th2 = texture.m_fV;
                            // Same start-coordinate inset as in the Center layout.
                            if (!m_bRequirePowerOf2TextureSize)
                            {
                                // Add half a pixel on both sides to have a smooth edge.
                                // These are immediately clipped if not needed.
                                if (tw2 != 1.0f)
                                    tw1 = tw2 / (srcImageWidth + 1.0f);
                                if (th2 != 1.0f)
                                    th1 = th2 / (srcImageHeight + 1.0f);
                            }
                            // Columns run in the outer loop and rows in the inner. Only the last
                            // column and row are cut to the target edge, with the texture end
                            // scaled to match. For example, left -124.5, width 250, tile 100: the
                            // last column spans 75.5 to 125.5, so tw2 = m_fU * 0.5.
                            for (int j = 0; j < hCount; ++j)
                            {
                                for (int i = 0; i < vCount; ++i)
                                {
                                    x1 = left + textureWidth * j;
                                    y1 = top + textureHeight * i;
                                    if (j == hCount - 1)
                                    {
                                        x2 = left + width;
                                        tw2 = texture.m_fU * (x2 - x1) / textureWidth;
                                    }
                                    else
                                    {
                                        x2 = x1 + textureWidth;
                                        tw2 = texture.m_fU;
                                    }
                                    if (i == vCount - 1)
                                    {
                                        y2 = top + height;
                                        th2 = texture.m_fV * (y2 - y1) / textureHeight;
                                    }
                                    else
                                    {
                                        y2 = y1 + textureHeight;
                                        th2 = texture.m_fV;
                                    }

                                    y3 = y1;
                                    x3 = x1;
                                    x4 = x2;
                                    y4 = y2;
                                    // Corners are truncated to whole pixels before rotation and
                                    // stored as top-left, top-right, bottom-right, bottom-left;
                                    // x3, y3, x4 and y4 are only copies of x1, y1, x2 and y2.
                                    xf[nTiles].X = (int)x1;
                                    xf[nTiles++].Y = (int)y1;
                                    xf[nTiles].X = (int)x2;
                                    xf[nTiles++].Y = (int)y3;
                                    xf[nTiles].X = (int)x4;
                                    xf[nTiles++].Y = (int)y4;
                                    xf[nTiles].X = (int)x3;
                                    xf[nTiles++].Y = (int)y2;
                                    // Positions are placeholders (-1, -1) and only the texture
                                    // coordinates matter here. The two triangles are (top-left,
                                    // top-right, bottom-left) and (bottom-left, top-right,
                                    // bottom-right), which is the order the copy loop below uses
                                    // for the positions.
                                    verts[nVertex++] = new TransformedColoredTextured(-1, -1, 0f, 1f, tintColor, tw1, th1);
                                    verts[nVertex++] = new TransformedColoredTextured(-1, -1, 0f, 1f, tintColor, tw2, th1);
                                    verts[nVertex++] = new TransformedColoredTextured(-1, -1, 0f, 1f, tintColor, tw1, th2);
                                    verts[nVertex++] = new TransformedColoredTextured(-1, -1, 0f, 1f, tintColor, tw1, th2);
                                    verts[nVertex++] = new TransformedColoredTextured(-1, -1, 0f, 1f, tintColor, tw2, th1);
                                    verts[nVertex++] = new TransformedColoredTextured(-1, -1, 0f, 1f, tintColor, tw2, th2);
                                }
                            }

                            // In this layout v1 is still location, so each tile is rotated about
                            // the anchor and moved with the whole tiled block.
                            SharpDX.Matrix mat = SharpDX.Matrix.RotationZ(radius) * SharpDX.Matrix.Translation(v1.X, v1.Y, 0.0f);
                            SharpDX.Vector2.TransformCoordinate(xf, ref mat, xf); // Center the rectangle.
                            nVertex = 0;
                            // Transformed corners are written into the existing vertices in corner
                            // order 0, 1, 3, 3, 1, 2, which leaves the texture coordinates
                            // assigned above untouched.
                            for (int i = 0; i < nTileCount; ++i)
                            {
                                verts[nVertex].X = xf[i * 4].X;
                                verts[nVertex++].Y = xf[i * 4].Y;
                                verts[nVertex].X = xf[i * 4 + 1].X;
                                verts[nVertex++].Y = xf[i * 4 + 1].Y;
                                verts[nVertex].X = xf[i * 4 + 3].X;
                                verts[nVertex++].Y = xf[i * 4 + 3].Y;

                                verts[nVertex].X = xf[i * 4 + 3].X;
                                verts[nVertex++].Y = xf[i * 4 + 3].Y;
                                verts[nVertex].X = xf[i * 4 + 1].X;
                                verts[nVertex++].Y = xf[i * 4 + 1].Y;
                                verts[nVertex].X = xf[i * 4 + 2].X;
                                verts[nVertex++].Y = xf[i * 4 + 2].Y;
                            }

                            // verts holds three vertices per triangle, so this count equals prims.
                            m_dxDevice.DrawUserPrimitives(PrimitiveType.TriangleList, verts.Length / 3, verts);
                        }
                        else
                        {
                            // The unrotated path limits drawing to the target area with the clip
                            // rectangle, so partial tiles are cut by clipping instead of by
                            // texture coordinates. The previous clip is restored after drawing.
                            RectangleRD rectClipOrig = GetClipRect();
                            // The clip starts one pixel up and left of the truncated tiled origin,
                            // with a size equal to the truncated target size.
                            RectangleRD rectClip = new RectangleRD((float)((int)(left + location.X - 1)), (float)((int)(top + location.Y - 1)), (float)((int)(size.Width)), (float)((int)(size.Height)));

                            // An existing clip narrows the target clip; an empty previous clip
                            // leaves it as is.
                            if (rectClipOrig != RectangleRD.Empty)
                                rectClip.Intersect(rectClipOrig);
                            // Nothing is drawn when the target does not overlap the current clip.
                            if (rectClip != RectangleRD.Empty)
                            {
                                SetClipRect(rectClip);
                                // When the device wraps textures in this mode, one quad spanning
                                // whole tiles is drawn with texture coordinates up to the tile
                                // counts, and Wrap addressing repeats the image. For example,
                                // width 250 and image 100 give tw = 3 and a quad 299.5 wide that
                                // the clip cuts back to 250.
                                if (m_bSupportTextureWrappingWhenTiled)
                                {
                                    verts = new TransformedColoredTextured[6];
                                    for (int i = 0; i < 6; ++i)
                                        verts[i].Rhw = 1;
                                    float x1 = (int)(left + location.X);
                                    float y1 = (int)(top + location.Y);
                                    float x2 = x1 + hCount * srcImageWidth - 0.5f;
                                    float y2 = y1 + vCount * srcImageHeight - 0.5f;
                                    float tw = hCount;
                                    float th = vCount;

                                    // For a target smaller than one image, the quad shrinks to the
                                    // exact size and the coordinate range shrinks with it, so
                                    // width 60 with a 100-pixel image gives tw = 0.6 and no
                                    // repetition.
                                    if (size.Width < srcImageWidth)
                                    {
                                        tw = size.Width / (float)srcImageWidth;
                                        x2 = x1 + size.Width;
                                    }

                                    if (size.Height < srcImageHeight)
                                    {
                                        th = size.Height / (float)srcImageHeight;
                                        y2 = y1 + size.Height;
                                    }

                                    // Two triangles with corners (top-left, top-right,
                                    // bottom-right) and (top-left, bottom-right, bottom-left); rhw
                                    // was set to 1 above and Z stays at its default of 0.
                                    verts[0].X = x1;
                                    verts[0].Y = y1;
                                    verts[0].Tu = 0;
                                    verts[0].Tv = 0;
                                    verts[0].Color = tintColor;
                                    verts[1].X = x2;
                                    verts[1].Y = y1;
                                    verts[1].Tu = tw;
                                    verts[1].Tv = 0;
                                    verts[1].Color = tintColor;
                                    verts[2].X = x2;
                                    verts[2].Y = y2;
                                    verts[2].Tu = tw;
                                    verts[2].Tv = th;
                                    verts[2].Color = tintColor;
                                    verts[3].X = x1;
                                    verts[3].Y = y1;
                                    verts[3].Tu = 0;
                                    verts[3].Tv = 0;
                                    verts[3].Color = tintColor;
                                    verts[4].X = x2;
                                    verts[4].Y = y2;
                                    verts[4].Tu = tw;
                                    verts[4].Tv = th;
                                    verts[4].Color = tintColor;
                                    verts[5].X = x1;
                                    verts[5].Y = y2;
                                    verts[5].Tu = 0;
                                    verts[5].Tv = th;
                                    verts[5].Color = tintColor;

                                    // Wrap must be active for coordinates above 1 to repeat; the
                                    // saved modes are put back below only on the Ex device.
                                    m_dxDevice.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Wrap);
                                    m_dxDevice.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Wrap);

                                    m_dxDevice.DrawUserPrimitives(PrimitiveType.TriangleList, verts.Length / 3, verts);
                                }
                                else
                                {
                                    // Fallback without wrap support: one full-size image quad per
                                    // tile, each drawn separately and cut by the clip rectangle,
                                    // offset by half a pixel.
                                    float x1 = (int)(left + location.X) - 0.5f;
                                    float y1 = (int)(top + location.Y) - 0.5f;
                                    verts = new TransformedColoredTextured[4];
                                    prims = 2;

                                    hCount = (int)Math.Ceiling(width / ((double)srcImageWidth));
                                    vCount = (int)Math.Ceiling(height / ((double)srcImageHeight));

                                    verts = new TransformedColoredTextured[4];

                                    for (int i = 0; i < 4; ++i)
                                    {
                                        verts[i].Color = tintColor;
                                        verts[i].Rhw = 1;
                                        verts[i].Z = 0f;
                                    }

                                    // Without the power-of-two requirement the image fills the
                                    // whole 0..1 range. Otherwise TextureCoordinateMaxForNonPow2
                                    // supplies the limits for the image inside its padded texture.
                                    float maxU = 1.0f;
                                    float maxV = 1.0f;
                                    if (m_bRequirePowerOf2TextureSize)
                                        TextureCoordinateMaxForNonPow2(srcImageWidth, srcImageHeight, out maxU, out maxV);

                                    // Strip order is top-left, top-right, bottom-left,
                                    // bottom-right. Texture coordinates stay fixed for every tile,
                                    // so only positions change in the loops.
                                    verts[0].Tu = 0;
                                    verts[0].Tv = 0;
                                    verts[1].Tu = maxU;
                                    verts[1].Tv = 0;
                                    verts[2].Tu = 0;
                                    verts[2].Tv = maxV;
                                    verts[3].Tu = maxU;
                                    verts[3].Tv = maxV;

                                    float left2 = x1;
                                    // Each tile is its own DrawUserPrimitives call that reuses the
                                    // four-vertex array; for example, a 3x2 grid issues six draws.
                                    for (int j = 0; j < hCount; ++j)
                                    {
                                        float right = left2 + srcImageWidth;
                                        verts[0].X = left2;
                                        verts[1].X = right;
                                        verts[2].X = left2;
                                        verts[3].X = right;

                                        float top2 = y1;
                                        for (int i = 0; i < vCount; ++i)
                                        {
                                            float bottom = top2 + srcImageHeight;

                                            verts[0].Y = top2;
                                            verts[1].Y = top2;
                                            verts[2].Y = bottom;
                                            verts[3].Y = bottom;

                                            m_dxDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, prims, verts);
                                            top2 += srcImageHeight;
                                        }

                                        left2 += srcImageWidth;
                                    }
                                }

                                // Restore the clip rectangle that was active before tiling.
                                SetClipRect(rectClipOrig);
                            }
                        }

                        // Put back the addressing modes read at the start of this layout; they
                        // were only read on the Ex device.
                        if (m_bDirect3DIsEx)
                        {
                            m_dxDevice.SetSamplerState(0, SamplerState.AddressU, texAddrU);
                            m_dxDevice.SetSamplerState(0, SamplerState.AddressV, texAddrV);
                        }
                    }
                    break;

                // Fit uses the same anchor-relative corners as Stretch. Its texture range comes
                // from UpdateTextureCoordinatesForFit, given the target size and the texture
                // entry's own m_iWidth and m_iHeight rather than srcImageWidth and srcImageHeight.
                case BitmapFillLayout.Fit:
                    {
                        int vertexCount = 4;
                        SharpDX.Vector2[] xf = new SharpDX.Vector2[vertexCount];

                        // prepare the transform using anchor.
                        xf[0].X = -anchor.X * width;
                        xf[0].Y = -anchor.Y * height;
                        xf[1].X = (1f - anchor.X) * width;
                        xf[1].Y = -anchor.Y * height;
                        xf[2].X = (1f - anchor.X) * width;
                        xf[2].Y = (1f - anchor.Y) * height;
                        xf[3].X = -anchor.X * width;
                        xf[3].Y = (1f - anchor.Y) * height;

                        float tw1 = 0.0f;
                        float th1 = 0.0f;
                        float tw2 = texture.m_fU;
                        float th2 = texture.m_fV;
                        UpdateTextureCoordinatesForFit(width, height, ref tw1, ref th1, ref tw2, ref th2, texture.m_iWidth, texture.m_iHeight);

                        SharpDX.Matrix mat = SharpDX.Matrix.RotationZ(radius) * SharpDX.Matrix.Translation(v1.X, v1.Y, 0.0f);
                        SharpDX.Vector2.TransformCoordinate(xf, ref mat, xf); // Center the rectangle.

                        numVertices = 2;
                        verts = new TransformedColoredTextured[4];
                        // Same bottom-left-first strip order as Stretch, without the half-pixel
                        // offset.
                        verts[1] = new TransformedColoredTextured(xf[0].X, xf[0].Y, 0.0f, 1.0f, tintColor, tw1, th1);
                        verts[0] = new TransformedColoredTextured(xf[3].X, xf[3].Y, 0.0f, 1.0f, tintColor, tw1, th2);
                        verts[3] = new TransformedColoredTextured(xf[1].X, xf[1].Y, 0.0f, 1.0f, tintColor, tw2, th1);
                        verts[2] = new TransformedColoredTextured(xf[2].X, xf[2].Y, 0.0f, 1.0f, tintColor, tw2, th2);

                        m_dxDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, numVertices, verts);
                    }
                    break;
            }

            // Each layout that ends here resets the vertex declaration, which replaces the
            // fixed-function format set above, and unbinds the texture so later colored drawing
            // does not sample it.
            m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
            m_dxDevice.SetTexture(0, null);
            return isRendered;
        }

        /// <summary>
        /// Draws into a rectangle by centering the quad on rectTarget with a (0.5, 0.5) anchor, so
        /// any rotation turns about the rectangle's center.
        /// </summary>
        public override bool DrawRotatedTexturedRect(
          RectangleRD rectVisible,
          RectangleRD rectTarget,
          int texture,
          BitmapFillLayout layout,
          int srcImageWidth,
          int srcImageHeight,
          ColorRD bitmapTintColor,
          double angle,
          float borderInset)
        {
            PointFloat anchor = new PointFloat(0.5f, 0.5f);
            PointFloat location = new PointFloat(rectTarget.X + rectTarget.Width / 2.0f, rectTarget.Y + rectTarget.Height / 2.0f);
            SizeFloat size = new SizeFloat(rectTarget.Width, rectTarget.Height);

            // For tiling, a target that reaches past the visible area by more than one image is
            // cut to fewer tiles before drawing, so far-off tiles are never generated.
            if (layout == BitmapFillLayout.Tile &&
                (rectTarget.Left < -srcImageWidth ||
                 rectTarget.Top < -srcImageHeight ||
                 rectVisible.Right < rectTarget.Right - srcImageWidth ||
                 rectVisible.Bottom < rectTarget.Bottom - srcImageHeight))
            {
                float left = rectTarget.Left;
                float top = rectTarget.Top;
                float right = rectTarget.Right;
                float bottom = rectTarget.Bottom;

                if (left < rectVisible.Left - srcImageWidth)
                {
                    // The left edge moves right only by whole image widths, so the tile pattern
                    // keeps its phase. For example, left -1050, visible left 0 and image 100 give
                    // (0 + 1050) / 100 = 10.5, truncated to 10, so left becomes -50.
                    left += srcImageWidth * (int)((rectVisible.Left - left) / srcImageWidth);
                }
                if (top < rectVisible.Top - srcImageHeight)
                {
                    top += srcImageHeight * (int)((rectVisible.Top - top) / srcImageHeight);
                }
                if (rectVisible.Right < right + srcImageWidth)
                {
                    // The right edge moves in by whole image widths past the visible right. For
                    // example, right 2000, visible right 800 and image 100 give 12 widths, so
                    // right becomes 800. When right is within one width of the visible edge, the
                    // truncated quotient is 0 and nothing changes.
                    right -= srcImageWidth * (int)((right - rectVisible.Right) / srcImageWidth);
                }
                if (rectVisible.Bottom < bottom + srcImageHeight)
                {
                    bottom -= srcImageHeight * (int)((bottom - rectVisible.Bottom) / srcImageHeight);
                }

                // Center and size are rebuilt from the trimmed edges; with the centered anchor,
                // tiling then begins at the trimmed left and top edges.
                location = new PointFloat(left + (right - left) / 2.0f, top + (bottom - top) / 2.0f);
                size = new SizeFloat(right - left, bottom - top);
            }

            return DrawRotatedTexturedRect(anchor, location, size, texture, layout, srcImageWidth, srcImageHeight, bitmapTintColor, angle, borderInset);
        }
        #endregion

        #region ShiftDrawDataXY()

        /// <summary>
        /// Returns a moved version of the given draw data, built from dd2.Copy() so that the object
        /// passed in is not shifted. Returns null for null, wrong-typed or invalid input.
        /// </summary>
        public override DrawData ShiftDrawData2D(DrawData dd, float shiftX, float shiftY)
        {
            DrawDataDirectX dd2 = dd as DrawDataDirectX;
            if (dd2 == null)
            {
                // The assert fires only for a non-null object of another type; null input simply
                // yields null.
                Debug.Assert(dd == null, "Given DD was not of proper type.");
                return null;
            }
            dd2.AssertIfInvalid();
            if (!dd2.IsValid(false))
                return null;

            DrawDataDirectX dd2Copy = (DrawDataDirectX)dd2.Copy();

            // A zero shift skips the vertex loop but still returns the copy.
            if (shiftX != 0 || shiftY != 0)
            {
                ShiftDrawDataXY(dd2Copy, shiftX, shiftY);
            }

            return dd2Copy;
        }

        /// <summary>
        /// Only one vertex array is moved: fast primitive vertices if present, else primitive
        /// vertices, else texture vertices.
        /// </summary>
        private void ShiftDrawDataXY(DrawDataDirectX dd, float shiftX, float shiftY)
        {
            if (dd.FastPrimitiveVertices != null)
            {
                int nVertices = dd.FastPrimitiveVertices.Length;
                for (int i = 0; i < nVertices; ++i)
                {
                    dd.FastPrimitiveVertices[i].X += shiftX;
                    dd.FastPrimitiveVertices[i].Y += shiftY;
                }
            }
            else if (dd.PrimitiveVertices != null)
            {
                int nVertices = dd.PrimitiveVertices.Length;
                for (int i = 0; i < nVertices; ++i)
                {
                    dd.PrimitiveVertices[i].X += shiftX;
                    dd.PrimitiveVertices[i].Y += shiftY;
                }
            }
            else if (dd.TextureVertices != null)
            {
                int numVertices = dd.TextureVertices.Length;
                for (int i = 0; i < numVertices; ++i)
                {
                    dd.TextureVertices[i].X += shiftX;
                    dd.TextureVertices[i].Y += shiftY;
                }
            }
        }
        #endregion

        #region MakeRectListDrawData

        /// <summary>
        /// Builds one triangle list holding two triangles per non-empty rectangle, plus four border
        /// strips of two triangles each when borderWidth is positive. The border is drawn inside
        /// the rectangle's edges, after the fill.
        /// </summary>
        public override DrawData MakeRectListDrawData(
          RectangleRD[] rectangles,
          ColorRD color,
          ColorRD colorGradient,
          Direction gradientDirection,
          float borderWidth,
          ColorRD borderColor)
        {
            DrawDataType drawType = DrawDataType.TriangleListPrimitives;
            FastColored2DVertexDirectX[] fverts = null;

            int rect_count = rectangles.Length;
            // Worst-case vertex count, reduced later if rectangles are skipped; for example, 3
            // rectangles with a border need 3*6 + 3*24 = 90.
            int vert_count = rect_count * 2 * 3;
            bool bBorder = false;
            if (borderWidth > 0)
            {
                bBorder = true;
                vert_count += rect_count * 4 * 2 * 3;
            }

            fverts = new FastColored2DVertexDirectX[vert_count];

            // Create rects:
            int color1 = color.ToArgb();
            int color2 = colorGradient.ToArgb();
            // Direction.None makes the fill a single solid color.
            if (gradientDirection == Direction.None)
                color2 = color1;
            int cN1, cN2, cN3, cN4;

            // cN1 to cN4 are the top-left, top-right, bottom-left and bottom-right colors. The
            // default, Down and Vertical all blend color1 at the top into color2 at the bottom,
            // and Up reverses that.
            cN1 = color1;
            cN4 = color2;
            cN2 = color1;
            cN3 = color2;

            if (gradientDirection == Direction.Down || gradientDirection == Direction.Vertical)
            {
                cN1 = color1;
                cN4 = color2;
                cN2 = color1;
                cN3 = color2;
            }
            else if (gradientDirection == Direction.Up)
            {
                cN1 = color2;
                cN4 = color1;
                cN2 = color2;
                cN3 = color1;
            }
            else if (gradientDirection == Direction.Right || gradientDirection == Direction.Horizontal)
            {
                // Right and Horizontal put color1 on the left edge and color2 on the right; Left
                // below swaps them.
                cN1 = color1;
                cN4 = color2;
                cN2 = color2;
                cN3 = color1;
            }
            else if (gradientDirection == Direction.Left)
            {
                cN1 = color2;
                cN4 = color1;
                cN2 = color1;
                cN3 = color2;
            }

            int n = 0;

            for (int i = 0; i < rect_count; ++i)
            {
                RectangleRD rect = rectangles[i];
                // Zero-width or zero-height rectangles get no vertices, so n can end below the
                // array size. Negative sizes are still drawn.
                if (rect.Width == 0 || rect.Height == 0)
                    continue;
                float x = rect.X;
                float y = rect.Y;
                float nRight = rect.X + rect.Width;
                float nBottom = rect.Y + rect.Height;

                // tri 1
                fverts[n].X = x;
                // First triangle: top-left, top-right, bottom-left; the second below is top-right,
                // bottom-right, bottom-left, so together they cover the rectangle.
                fverts[n].Y = y;
                fverts[n].Color = cN1;
                ++n;
                fverts[n].X = nRight;
                fverts[n].Y = y;
                fverts[n].Color = cN2;
                ++n;
                fverts[n].X = x;
                fverts[n].Y = nBottom;
                fverts[n].Color = cN3;
                ++n;

                // tri 2
                fverts[n].X = nRight;
                fverts[n].Y = y;
                fverts[n].Color = cN2;
                ++n;
                fverts[n].X = nRight;
                fverts[n].Y = nBottom;
                fverts[n].Color = cN4;
                ++n;
                fverts[n].X = x;
                fverts[n].Y = nBottom;
                fverts[n].Color = cN3;
                ++n;

                if (bBorder)
                {
                    // Change border color
                    int nColor = borderColor.ToArgb();
                    // All 24 border vertices are given the border color before their positions are
                    // written, replacing the gradient for the strips only.
                    for (int j = 0; j < 6 * 4; ++j)
                        fverts[n + j].Color = nColor;
                    // Top strip: full width, borderWidth tall, starting at the rectangle's top
                    // edge.
                    fverts[n].X = x;
                    fverts[n].Y = y;
                    ++n;
                    fverts[n].X = x + rect.Width;
                    fverts[n].Y = y;
                    ++n;
                    fverts[n].X = x;
                    fverts[n].Y = y + borderWidth;
                    ++n;
                    fverts[n].X = x + rect.Width;
                    fverts[n].Y = y;
                    ++n;
                    fverts[n].X = x + rect.Width;
                    fverts[n].Y = y + borderWidth;
                    ++n;
                    fverts[n].X = x;
                    fverts[n].Y = y + borderWidth;
                    ++n;

                    // Bottom strip: full width, the last borderWidth rows of the rectangle.
                    fverts[n].X = x;
                    fverts[n].Y = y + rect.Height - borderWidth;
                    ++n;
                    fverts[n].X = x + rect.Width;
                    fverts[n].Y = y + rect.Height - borderWidth;
                    ++n;
                    fverts[n].X = x;
                    fverts[n].Y = y + rect.Height;
                    ++n;
                    fverts[n].X = x + rect.Width;
                    fverts[n].Y = y + rect.Height - borderWidth;
                    ++n;
                    fverts[n].X = x + rect.Width;
                    fverts[n].Y = y + rect.Height;
                    ++n;
                    fverts[n].X = x;
                    fverts[n].Y = y + rect.Height;
                    ++n;

                    // Left strip: borderWidth wide, spanning only between the top and bottom
                    // strips so the corners are not covered twice.
                    fverts[n].X = x;
                    fverts[n].Y = y + borderWidth;
                    ++n;
                    fverts[n].X = x + borderWidth;
                    fverts[n].Y = y + borderWidth;
                    ++n;
                    fverts[n].X = x;
                    fverts[n].Y = y + rect.Height - borderWidth;
                    ++n;
                    fverts[n].X = x + borderWidth;
                    fverts[n].Y = y + borderWidth;
                    ++n;
                    fverts[n].X = x + borderWidth;
                    fverts[n].Y = y + rect.Height - borderWidth;
                    ++n;
                    fverts[n].X = x;
                    fverts[n].Y = y + rect.Height - borderWidth;
                    ++n;

                    // Right strip: the last borderWidth columns, between the top and bottom
                    // strips.
                    fverts[n].X = x + rect.Width - borderWidth;
                    fverts[n].Y = y + borderWidth;
                    ++n;
                    fverts[n].X = x + rect.Width;
                    fverts[n].Y = y + borderWidth;
                    ++n;
                    fverts[n].X = x + rect.Width - borderWidth;
                    fverts[n].Y = y + rect.Height - borderWidth;
                    ++n;
                    fverts[n].X = x + rect.Width;
                    fverts[n].Y = y + borderWidth;
                    ++n;
                    fverts[n].X = x + rect.Width;
                    fverts[n].Y = y + rect.Height - borderWidth;
                    ++n;
                    fverts[n].X = x + rect.Width - borderWidth;
                    fverts[n].Y = y + rect.Height - borderWidth;
                    ++n;
                }
            }

            // n counts the vertices actually written. The array is trimmed to that length, and
            // null is returned when every rectangle was skipped or none was given.
            if (0 < n)
            {
                if (fverts.Length != n)
                    Array.Resize(ref fverts, n);
                DrawDataDirectX dd = new DrawDataDirectX(this);
                dd.Type = drawType;
                // The fast vertex array is stored as is when the device supports it; otherwise it
                // is converted to the plain vertex format.
                if (m_bFastVerticesSupported)
                    dd.FastPrimitiveVertices = fverts;
                else
                    dd.PrimitiveVertices = ConvertFastVerticesToVertices(fverts);
                return dd;
            }
            else
                return null;
        }
        #endregion
    }
}
