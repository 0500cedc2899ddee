/*
 * Draws textures on a Direct3D 9 device and builds rectangle shapes that are drawn later. The
 * anchor-based mtteh turns an anchor, center, size and angle into screen-pixel vertices. It draws
 * them in one of four ways: a quad fitted to the image, a quad stretched over the size, a tiled
 * grid, or a quad whose texture coordinates mttei adjusts. The rectangle-based mtteh only trims a
 * tiled area to its bounds and forwards to the first. mudxp builds gradient fills with optional
 * borders as triangle lists in a jjkjo, and mudxo copies such a shape and moves it through mtqhu.
 */
using SharpDX;
using SharpDX.Direct3D9;
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

internal partial class jjkjr : RenderingEngineBase
{
    /// <summary>
    /// Draws texture textureIndex over an area of size.Width by size.Height, using color as every
    /// vertex's diffuse color. The point at fraction anchor of the area sits on center, and the
    /// area is rotated by angleDegrees about center. Returns false when textureIndex is negative or
    /// mtqfk is null, and also when the tiled case has no tiles; otherwise it returns true, even
    /// for a fill mode no case handles. Example: anchor (0.5,0.5), center (100,50) and size 40x20
    /// stretched give an unrotated quad from (80,40) to (120,60).
    /// </summary>
    public override bool mtteh(PointFloat anchor, PointFloat center, SizeFloat size, int textureIndex, jjkmz fillMode, int imageWidth, int imageHeight, ColorRD color, double angleDegrees, float inset)
    {
        bool drawn = false;
        if ((textureIndex >= 0) && (this.mtqfk != null))
        {
            drawn = true;
            // Alpha blending is switched on here and is left on after the call.
            this.mtqfk.SetRenderState(RenderState.AlphaBlendEnable, true);
            float width = size.Width;
            float height = size.Height;
            // 0.017453292519943295 is pi/180, so this converts degrees to radians. The sign is
            // flipped before the value reaches Matrix.RotationZ, so a positive angleDegrees turns
            // the other way from a positive RotationZ angle.
            float radians = -((float) (0.017453292519943295 * angleDegrees));

            // Position where the texture/brush is rotated
            Vector2 pivot = new Vector2(center.X, center.Y);
            // The result of the as-cast is used without a null check, so textureIndex must name an
            // entry that mttqx returns as a jjkjz.
            jjkjz texture = this.mttfk.mttqx(textureIndex) as jjkjz;
            this.mtqfk.SetTexture(0, texture.mtqro);
            // These are pre-transformed (RHW) positions with a diffuse color and one texture
            // coordinate pair, so the vertex positions below are back-buffer pixels with no world
            // or view transform.
            this.mtqfk.VertexFormat = VertexFormat.Texture1 | VertexFormat.Diffuse | VertexFormat.PositionRhw;
            jjkkn[] vertices = null;
            float tileWidth = imageWidth;
            float tileHeight = imageHeight;
            int primitiveCount = 0;
            // The color is packed once and written into every vertex's color field below.
            int argb = color.mtssf();
            // A negative inset is treated as zero. Inset only changes the geometry of the fitted
            // case.
            if (inset < 0f)
            {
                inset = 0f;
            }
            // Each case builds and draws its own vertices. The shared reset after the switch runs
            // for every case except the tiled early return.
            switch (fillMode)
            {
                // The image is drawn at its own size, capped by size: min(imageWidth, width) by
                // min(imageHeight, height), shrunk by inset on each side. When the area is smaller
                // than the image, the texture coordinates select the image's centered middle
                // instead of squeezing it.
                case jjkmz.mtsix:
                    {
                        float fitWidth = Math.Min(tileWidth, width);
                        float fitHeight = Math.Min(tileHeight, height);
                        Vector2[] corners = new Vector2[4];
                        // Corners go clockwise from top-left and are relative to the pivot. Inset
                        // moves each edge inward without changing the texture coordinates, so the
                        // chosen image part is scaled into the smaller quad. Example: anchor 0.5,
                        // fitWidth 100 and inset 2 give x from -48 to 48.
                        corners[0].X = (-anchor.X * fitWidth) + inset;
                        corners[0].Y = (-anchor.Y * fitHeight) + inset;
                        corners[1].X = ((1f - anchor.X) * fitWidth) - inset;
                        corners[1].Y = (-anchor.Y * fitHeight) + inset;
                        corners[2].X = ((1f - anchor.X) * fitWidth) - inset;
                        corners[2].Y = ((1f - anchor.Y) * fitHeight) - inset;
                        corners[3].X = (-anchor.X * fitWidth) + inset;
                        corners[3].Y = ((1f - anchor.Y) * fitHeight) - inset;
                        // Rotation comes first and translation second, so the corners turn about
                        // the pivot and are then moved onto it.
                        Matrix transform = Matrix.RotationZ(radians) * Matrix.Translation(pivot.X, pivot.Y, 0f);
                        Vector2.TransformCoordinate(corners, ref transform, corners);
                        float u0 = 0f;
                        float u1 = texture.mttzr;
                        float v0 = 0f;
                        float v1 = texture.mttzs;
                        // When mtqec is false and the right or bottom coordinate is not exactly 1,
                        // the left or top coordinate moves in by u1/(tileWidth+1). For example, u1
                        // 0.5 with an image 99 wide gives u0 0.005.
                        if (!this.mtqec)
                        {
                            if (u1 != 1f)
                            {
                                u0 = u1 / (tileWidth + 1f);
                            }
                            if (v1 != 1f)
                            {
                                v0 = v1 / (tileHeight + 1f);
                            }
                        }
                        // Cropping overrides the step above. u0 and u1 are placed symmetrically,
                        // so the visible strip is the middle width/tileWidth of the texture's used
                        // range. Example: mttzr 1, an image 200 wide and width 100 give u0 0.25
                        // and u1 0.75.
                        if (width < tileWidth)
                        {
                            u0 = (texture.mttzr * (tileWidth - width)) / (2f * tileWidth);
                            u1 = texture.mttzr - u0;
                        }
                        if (height < tileHeight)
                        {
                            v0 = (texture.mttzs * (tileHeight - height)) / (2f * tileHeight);
                            v1 = texture.mttzs - v0;
                        }
                        primitiveCount = 2;
                        vertices = new jjkkn[4];
                        // The half-pixel shift lines up texel centers with pixel centers for
                        // pre-transformed Direct3D 9 vertices. The strip order is top-left,
                        // top-right, bottom-left, bottom-right, so triangles 0-1-2 and 1-2-3 cover
                        // the quad.
                        vertices[0] = new jjkkn(corners[0].X - 0.5f, corners[0].Y - 0.5f, 0f, 1f, argb, u0, v0);
                        vertices[2] = new jjkkn(corners[3].X - 0.5f, corners[3].Y - 0.5f, 0f, 1f, argb, u0, v1);
                        vertices[1] = new jjkkn(corners[1].X - 0.5f, corners[1].Y - 0.5f, 0f, 1f, argb, u1, v0);
                        vertices[3] = new jjkkn(corners[2].X - 0.5f, corners[2].Y - 0.5f, 0f, 1f, argb, u1, v1);
                        this.mtqfk.DrawUserPrimitives(PrimitiveType.TriangleStrip, primitiveCount, vertices);
                        break;
                    }
                // The texture's whole used range is stretched over the full size, with no inset
                // and no half-pixel shift.
                case jjkmz.mtskf:
                    {
                        Vector2[] corners = new Vector2[4];
                        corners[0].X = -anchor.X * width;
                        corners[0].Y = -anchor.Y * height;
                        corners[1].X = (1f - anchor.X) * width;
                        corners[1].Y = -anchor.Y * height;
                        corners[2].X = (1f - anchor.X) * width;
                        corners[2].Y = (1f - anchor.Y) * height;
                        corners[3].X = -anchor.X * width;
                        corners[3].Y = (1f - anchor.Y) * height;
                        float u0 = 0f;
                        float v0 = 0f;
                        float u1 = texture.mttzr;
                        float v1 = texture.mttzs;
                        TextureAddress previousU = TextureAddress.Wrap;
                        TextureAddress previousV = TextureAddress.Wrap;
                        bool borderSet = false;
                        // The current address modes are read only when mtqfl is set. Otherwise the
                        // saved values stay Wrap, and Wrap is what the restore below writes.
                        if (this.mtqfl)
                        {
                            previousU = (TextureAddress) this.mtqfk.GetSamplerState(0, SamplerState.AddressU);
                            previousV = (TextureAddress) this.mtqfk.GetSamplerState(0, SamplerState.AddressV);
                        }
                        // This branch is taken only for an unrotated quad reaching more than one
                        // back-buffer size past the pivot on every side, tested on the
                        // pivot-relative corners before translation. Example: back buffer 800x600,
                        // anchor 0.5 and size 4000x3000 pass, since -2000 < -800, 2000 > 1600,
                        // -1500 < -600 and 1500 > 1200.
                        if ((((radians == 0f) && (corners[0].X < -base.m_iBackBufferW)) && ((base.m_iBackBufferW * 2) < corners[2].X)) && ((corners[0].Y < -base.m_iBackBufferH) && ((base.m_iBackBufferH * 2) < corners[2].Y)))
                        {
                            // The quad is replaced by the back buffer inside its margins, and the
                            // texture coordinates cover only the part of the image that lands
                            // there. Left and top are taken as if the quad were centered on
                            // center, and mttzr and mttzs are not used. Continuing with center
                            // (400,300) and zero margins: left -1600 and top -1200 give u from 0.4
                            // to 0.6 and v from 0.4 to 0.6.
                            float left = center.X - (width / 2f);
                            float top = center.Y - (height / 2f);
                            corners[0].X = base.m_iMarginLeft;
                            corners[0].Y = base.m_iMarginTop;
                            corners[1].X = base.m_iBackBufferW - base.m_iMarginRight;
                            corners[1].Y = base.m_iMarginTop;
                            corners[2].X = base.m_iBackBufferW - base.m_iMarginRight;
                            corners[2].Y = base.m_iBackBufferH - base.m_iMarginBottom;
                            corners[3].X = base.m_iMarginLeft;
                            corners[3].Y = base.m_iBackBufferH - base.m_iMarginBottom;
                            u0 = (base.m_iMarginLeft - left) / width;
                            v0 = (base.m_iMarginTop - top) / height;
                            u1 = u0 + ((base.m_iBackBufferW - (base.m_iMarginLeft + base.m_iMarginRight)) / width);
                            v1 = v0 + ((base.m_iBackBufferH - (base.m_iMarginTop + base.m_iMarginBottom)) / height);
                            // These corners are already screen positions and the angle is zero, so
                            // the transform that follows leaves them unchanged.
                            pivot = new Vector2(0f, 0f);
                            // Border addressing stops coordinates outside 0..1 from wrapping the
                            // image around; the device's border color is sampled there instead.
                            this.mtqfk.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Border);
                            this.mtqfk.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Border);
                            borderSet = true;
                        }
                        Matrix transform = Matrix.RotationZ(radians) * Matrix.Translation(pivot.X, pivot.Y, 0f);
                        Vector2.TransformCoordinate(corners, ref transform, corners);
                        primitiveCount = 2;
                        vertices = new jjkkn[4];
                        // This strip starts at bottom-left: bottom-left, top-left, bottom-right,
                        // top-right. Triangles 0-1-2 and 1-2-3 again cover the quad.
                        vertices[1] = new jjkkn(corners[0].X, corners[0].Y, 0f, 1f, argb, u0, v0);
                        vertices[0] = new jjkkn(corners[3].X, corners[3].Y, 0f, 1f, argb, u0, v1);
                        vertices[3] = new jjkkn(corners[1].X, corners[1].Y, 0f, 1f, argb, u1, v0);
                        vertices[2] = new jjkkn(corners[2].X, corners[2].Y, 0f, 1f, argb, u1, v1);
                        this.mtqfk.DrawUserPrimitives(PrimitiveType.TriangleStrip, primitiveCount, vertices);
                        // The address modes are restored only when this call changed them.
                        if (borderSet)
                        {
                            this.mtqfk.SetSamplerState(0, SamplerState.AddressU, previousU);
                            this.mtqfk.SetSamplerState(0, SamplerState.AddressV, previousV);
                        }
                        break;
                    }
                // The image is repeated at imageWidth by imageHeight across the size. A rotated
                // area becomes one triangle list of per-tile quads. An unrotated area is drawn
                // under a clip rectangle, either as one wrapped quad when mtqcy is set or as one
                // strip per tile.
                case jjkmz.mtskg:
                    {
                        int columns = 1;
                        // A non-positive image dimension leaves one column or row instead of
                        // dividing by it. Example: width 250 and imageWidth 100 give ceil(2.5) = 3
                        // columns.
                        if (imageWidth > 0)
                        {
                            columns = (int) Math.Ceiling((double) width / (double) imageWidth);
                        }
                        int rows = 1;
                        if (imageHeight > 0)
                        {
                            rows = (int) Math.Ceiling((double) height / (double) imageHeight);
                        }
                        primitiveCount = (rows * columns) * 2;
                        int tileCount = columns * rows;
                        // Math.Max keeps the array length non-negative when a negative size gives
                        // a negative column or row count.
                        Vector2[] tileCorners = new Vector2[4 * Math.Max(tileCount, 0)];
                        int cornerIndex = 0;
                        // With zero tiles, as with a zero width or height, the texture is unbound
                        // and false is returned at once. On this path the vertex declaration reset
                        // at the end is not reached.
                        if (primitiveCount < 1)
                        {
                            this.mtqfk.SetTexture(0, null);
                            return false;
                        }
                        // These are the left and top edges relative to the pivot, moved half a
                        // pixel right and down.
                        float startX = (-anchor.X * width) + 0.5f;
                        float startY = (-anchor.Y * height) + 0.5f;
                        TextureAddress previousU = TextureAddress.Wrap;
                        TextureAddress previousV = TextureAddress.Wrap;
                        if (this.mtqfl)
                        {
                            previousU = (TextureAddress) this.mtqfk.GetSamplerState(0, SamplerState.AddressU);
                            previousV = (TextureAddress) this.mtqfk.GetSamplerState(0, SamplerState.AddressV);
                        }
                        // Any non-zero angle, however small, takes the rotated path.
                        if (angleDegrees != 0.0)
                        {
                            // Each tile needs six triangle-list vertices: two primitives of three
                            // vertices each.
                            vertices = new jjkkn[primitiveCount * 3];
                            int vertexIndex = 0;
                            float u0 = 0f;
                            float u1 = texture.mttzr;
                            float v0 = 0f;
                            float v1 = texture.mttzs;
                            // This is the same left/top texture-coordinate adjustment as in the
                            // fitted case. u0 and v0 then stay fixed for every tile.
                            if (!this.mtqec)
                            {
                                if (u1 != 1f)
                                {
                                    u0 = u1 / (tileWidth + 1f);
                                }
                                if (v1 != 1f)
                                {
                                    v0 = v1 / (tileHeight + 1f);
                                }
                            }
                            // Tiles are visited column by column, top to bottom within each
                            // column. tileCorners and vertices are filled in that same order, so
                            // tile k's corners later land in tile k's six vertices.
                            for (int column = 0; column < columns; column++)
                            {
                                for (int row = 0; row < rows; row++)
                                {
                                    float left = startX + (tileWidth * column);
                                    float top = startY + (tileHeight * row);
                                    float right;
                                    float bottom;
                                    // The last column ends at the area's edge instead of after a
                                    // full tile, and its right texture coordinate shrinks in
                                    // proportion. Example: width 250 with tiles 100 wide makes the
                                    // last column 50 pixels wide, with u1 equal to mttzr * 0.5.
                                    if (column == (columns - 1))
                                    {
                                        right = startX + width;
                                        u1 = (texture.mttzr * (right - left)) / tileWidth;
                                    }
                                    else
                                    {
                                        right = left + tileWidth;
                                        u1 = texture.mttzr;
                                    }
                                    if (row == (rows - 1))
                                    {
                                        bottom = startY + height;
                                        v1 = (texture.mttzs * (bottom - top)) / tileHeight;
                                    }
                                    else
                                    {
                                        bottom = top + tileHeight;
                                        v1 = texture.mttzs;
                                    }
                                    // Corner coordinates are truncated to whole numbers before
                                    // rotation.
                                    tileCorners[cornerIndex].X = (int) left;
                                    tileCorners[cornerIndex++].Y = (int) top;
                                    tileCorners[cornerIndex].X = (int) right;
                                    tileCorners[cornerIndex++].Y = (int) top;
                                    tileCorners[cornerIndex].X = (int) right;
                                    tileCorners[cornerIndex++].Y = (int) bottom;
                                    tileCorners[cornerIndex].X = (int) left;
                                    tileCorners[cornerIndex++].Y = (int) bottom;
                                    // Positions are placeholders here and are overwritten once all
                                    // corners have been rotated in one call. Per tile the order is
                                    // top-left, top-right, bottom-left, bottom-left, top-right,
                                    // bottom-right, which matches corner indices 0, 1, 3, 3, 1, 2
                                    // below.
                                    vertices[vertexIndex++] = new jjkkn(-1f, -1f, 0f, 1f, argb, u0, v0);
                                    vertices[vertexIndex++] = new jjkkn(-1f, -1f, 0f, 1f, argb, u1, v0);
                                    vertices[vertexIndex++] = new jjkkn(-1f, -1f, 0f, 1f, argb, u0, v1);
                                    vertices[vertexIndex++] = new jjkkn(-1f, -1f, 0f, 1f, argb, u0, v1);
                                    vertices[vertexIndex++] = new jjkkn(-1f, -1f, 0f, 1f, argb, u1, v0);
                                    vertices[vertexIndex++] = new jjkkn(-1f, -1f, 0f, 1f, argb, u1, v1);
                                }
                            }
                            // All tile corners are rotated about the pivot together, so the tiles
                            // stay joined as one rotated grid.
                            Matrix transform = Matrix.RotationZ(radians) * Matrix.Translation(pivot.X, pivot.Y, 0f);
                            Vector2.TransformCoordinate(tileCorners, ref transform, tileCorners);
                            vertexIndex = 0;
                            for (int tile = 0; tile < tileCount; tile++)
                            {
                                vertices[vertexIndex].mtpzo = tileCorners[tile * 4].X;
                                vertices[vertexIndex++].mtpzp = tileCorners[tile * 4].Y;
                                vertices[vertexIndex].mtpzo = tileCorners[(tile * 4) + 1].X;
                                vertices[vertexIndex++].mtpzp = tileCorners[(tile * 4) + 1].Y;
                                vertices[vertexIndex].mtpzo = tileCorners[(tile * 4) + 3].X;
                                vertices[vertexIndex++].mtpzp = tileCorners[(tile * 4) + 3].Y;
                                vertices[vertexIndex].mtpzo = tileCorners[(tile * 4) + 3].X;
                                vertices[vertexIndex++].mtpzp = tileCorners[(tile * 4) + 3].Y;
                                vertices[vertexIndex].mtpzo = tileCorners[(tile * 4) + 1].X;
                                vertices[vertexIndex++].mtpzp = tileCorners[(tile * 4) + 1].Y;
                                vertices[vertexIndex].mtpzo = tileCorners[(tile * 4) + 2].X;
                                vertices[vertexIndex++].mtpzp = tileCorners[(tile * 4) + 2].Y;
                            }
                            // vertices.Length / 3 equals primitiveCount here.
                            this.mtqfk.DrawUserPrimitives(PrimitiveType.TriangleList, vertices.Length / 3, vertices);
                        }
                        else
                        {
                            // The clip in force now is kept so it can be handed back to mttdv
                            // after drawing.
                            RectangleRD previousClip = this.mttdu();
                            // The clip covers the area in screen pixels, starting one pixel left
                            // and up of the shifted origin, truncated to integers. Tiles drawn
                            // past the right or bottom edge are cut off by it.
                            RectangleRD clip = new RectangleRD((float) ((int) ((startX + center.X) - 1f)), (float) ((int) ((startY + center.Y) - 1f)), (float) ((int) size.Width), (float) ((int) size.Height));
                            // When a clip is already set, it is combined into the new one through
                            // mtsnm.
                            if (previousClip != RectangleRD.Empty)
                            {
                                clip.mtsnm(previousClip);
                            }
                            // An empty clip draws nothing, and the method still returns true.
                            if (clip != RectangleRD.Empty)
                            {
                                this.mttdv(clip);
                                // With mtqcy set, the whole grid is one quad whose texture
                                // coordinates run from 0 up to the column and row counts, and Wrap
                                // addressing repeats the image once per unit. Example: width 250
                                // with an image 100 wide gives a quad 299.5 pixels wide with u up
                                // to 3, which the clip trims to 250.
                                if (this.mtqcy)
                                {
                                    vertices = new jjkkn[6];
                                    for (int vertex = 0; vertex < 6; vertex++)
                                        vertices[vertex].mtqsc = 1f;
                                    float x0 = (int) (startX + center.X);
                                    float y0 = (int) (startY + center.Y);
                                    float x1 = (x0 + (columns * imageWidth)) - 0.5f;
                                    float y1 = (y0 + (rows * imageHeight)) - 0.5f;
                                    float uMax = columns;
                                    float vMax = rows;
                                    // An area smaller than one image ends the quad at the area's
                                    // edge and samples only that fraction of the image. For
                                    // example, width 40 of 100 gives uMax 0.4.
                                    if (size.Width < imageWidth)
                                    {
                                        uMax = ((float) size.Width) / ((float) imageWidth);
                                        x1 = x0 + ((float) size.Width);
                                    }
                                    if (size.Height < imageHeight)
                                    {
                                        vMax = ((float) size.Height) / ((float) imageHeight);
                                        y1 = y0 + ((float) size.Height);
                                    }
                                    // The two triangles are top-left, top-right, bottom-right and
                                    // top-left, bottom-right, bottom-left.
                                    vertices[0].mtpzo = x0;
                                    vertices[0].mtpzp = y0;
                                    vertices[0].mtqrw = 0f;
                                    vertices[0].mtqrx = 0f;
                                    vertices[0].mtpzj = argb;
                                    vertices[1].mtpzo = x1;
                                    vertices[1].mtpzp = y0;
                                    vertices[1].mtqrw = uMax;
                                    vertices[1].mtqrx = 0f;
                                    vertices[1].mtpzj = argb;
                                    vertices[2].mtpzo = x1;
                                    vertices[2].mtpzp = y1;
                                    vertices[2].mtqrw = uMax;
                                    vertices[2].mtqrx = vMax;
                                    vertices[2].mtpzj = argb;
                                    vertices[3].mtpzo = x0;
                                    vertices[3].mtpzp = y0;
                                    vertices[3].mtqrw = 0f;
                                    vertices[3].mtqrx = 0f;
                                    vertices[3].mtpzj = argb;
                                    vertices[4].mtpzo = x1;
                                    vertices[4].mtpzp = y1;
                                    vertices[4].mtqrw = uMax;
                                    vertices[4].mtqrx = vMax;
                                    vertices[4].mtpzj = argb;
                                    vertices[5].mtpzo = x0;
                                    vertices[5].mtpzp = y1;
                                    vertices[5].mtqrw = 0f;
                                    vertices[5].mtqrx = vMax;
                                    vertices[5].mtpzj = argb;
                                    // Wrap is set regardless of mtqfl, but the previous modes are
                                    // put back afterwards only when mtqfl is set.
                                    this.mtqfk.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Wrap);
                                    this.mtqfk.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Wrap);
                                    this.mtqfk.DrawUserPrimitives(PrimitiveType.TriangleList, vertices.Length / 3, vertices);
                                }
                                else
                                {
                                    // Without mtqcy, each tile is its own full-size two-triangle
                                    // strip, and the clip removes whatever passes the area's edge.
                                    float startLeft = ((int) (startX + center.X)) - 0.5f;
                                    float startTop = ((int) (startY + center.Y)) - 0.5f;
                                    vertices = new jjkkn[4];
                                    primitiveCount = 2;
                                    // The counts are recomputed from the same width and height.
                                    // With positive image sizes they equal the counts above.
                                    columns = (int) Math.Ceiling((double) width / (double) imageWidth);
                                    rows = (int) Math.Ceiling((double) height / (double) imageHeight);
                                    vertices = new jjkkn[4];
                                    // The same four vertices are reused for every tile. Only their
                                    // positions change between draws, so color, mtqsc and mtqrk
                                    // are set once.
                                    for (int vertex = 0; vertex < 4; vertex++)
                                    {
                                        vertices[vertex].mtpzj = argb;
                                        vertices[vertex].mtqsc = 1f;
                                        vertices[vertex].mtqrk = 0f;
                                    }
                                    float uMax = 1f;
                                    float vMax = 1f;
                                    // With mtqec set, the texture coordinate limits come from
                                    // RenderingEngineBase.mttut for this image size. Otherwise the
                                    // full 0..1 range is used.
                                    if (this.mtqec)
                                    {
                                        RenderingEngineBase.mttut(imageWidth, imageHeight, out uMax, out vMax);
                                    }
                                    vertices[0].mtqrw = 0f;
                                    vertices[0].mtqrx = 0f;
                                    vertices[1].mtqrw = uMax;
                                    vertices[1].mtqrx = 0f;
                                    vertices[2].mtqrw = 0f;
                                    vertices[2].mtqrx = vMax;
                                    vertices[3].mtqrw = uMax;
                                    vertices[3].mtqrx = vMax;
                                    // Each DrawUserPrimitives call draws one tile in the order
                                    // top-left, top-right, bottom-left, bottom-right. Example:
                                    // width 250 with an image 100 wide places tiles at startLeft,
                                    // +100 and +200. The third tile reaches +300, and the clip
                                    // ends near 250.
                                    float x = startLeft;
                                    for (int column = 0; column < columns; column++)
                                    {
                                        float nextX = x + imageWidth;
                                        vertices[0].mtpzo = x;
                                        vertices[1].mtpzo = nextX;
                                        vertices[2].mtpzo = x;
                                        vertices[3].mtpzo = nextX;
                                        float y = startTop;
                                        for (int row = 0; row < rows; row++)
                                        {
                                            float nextY = y + imageHeight;
                                            vertices[0].mtpzp = y;
                                            vertices[1].mtpzp = y;
                                            vertices[2].mtpzp = nextY;
                                            vertices[3].mtpzp = nextY;
                                            this.mtqfk.DrawUserPrimitives(PrimitiveType.TriangleStrip, primitiveCount, vertices);
                                            y += imageHeight;
                                        }
                                        x += imageWidth;
                                    }
                                }
                                // The clip saved before this branch is put back.
                                this.mttdv(previousClip);
                            }
                        }
                        if (this.mtqfl)
                        {
                            this.mtqfk.SetSamplerState(0, SamplerState.AddressU, previousU);
                            this.mtqfk.SetSamplerState(0, SamplerState.AddressV, previousV);
                        }
                        break;
                    }
                // This draws the same stretched quad, in the same strip order, as the stretch
                // case. Before drawing, mttei adjusts all four texture coordinates from the area
                // size and the texture's mttzt and mttzu values. There is no full-screen branch
                // and no sampler change here.
                case jjkmz.mtskh:
                    {
                        Vector2[] corners = new Vector2[4];
                        corners[0].X = -anchor.X * width;
                        corners[0].Y = -anchor.Y * height;
                        corners[1].X = (1f - anchor.X) * width;
                        corners[1].Y = -anchor.Y * height;
                        corners[2].X = (1f - anchor.X) * width;
                        corners[2].Y = (1f - anchor.Y) * height;
                        corners[3].X = -anchor.X * width;
                        corners[3].Y = (1f - anchor.Y) * height;
                        float u0 = 0f;
                        float v0 = 0f;
                        float u1 = texture.mttzr;
                        float v1 = texture.mttzs;
                        mttei(width, height, ref u0, ref v0, ref u1, ref v1, texture.mttzt, texture.mttzu);
                        Matrix transform = Matrix.RotationZ(radians) * Matrix.Translation(pivot.X, pivot.Y, 0f);
                        Vector2.TransformCoordinate(corners, ref transform, corners);
                        primitiveCount = 2;
                        vertices = new jjkkn[4];
                        vertices[1] = new jjkkn(corners[0].X, corners[0].Y, 0f, 1f, argb, u0, v0);
                        vertices[0] = new jjkkn(corners[3].X, corners[3].Y, 0f, 1f, argb, u0, v1);
                        vertices[3] = new jjkkn(corners[1].X, corners[1].Y, 0f, 1f, argb, u1, v0);
                        vertices[2] = new jjkkn(corners[2].X, corners[2].Y, 0f, 1f, argb, u1, v1);
                        this.mtqfk.DrawUserPrimitives(PrimitiveType.TriangleStrip, primitiveCount, vertices);
                        break;
                    }
            }
            // Setting VertexFormat above replaced the device's vertex declaration, so the engine's
            // mtqei declaration is put back for later draws, and the texture is unbound. A fill
            // mode matched by no case reaches this point without drawing.
            this.mtqfk.VertexDeclaration = this.mtqei;
            this.mtqfk.SetTexture(0, null);
        }
        return drawn;
    }

    /// <summary>
    /// Fills area with texture textureIndex, centered on area's middle with anchor 0.5, by
    /// forwarding to the anchor-based mtteh. In the tiled mode, an area reaching far past bounds is
    /// first trimmed by whole tiles. Fewer tiles are then generated, and the remaining ones keep
    /// their original grid positions.
    /// </summary>
    public override bool mtteh(RectangleRD bounds, RectangleRD area, int textureIndex, jjkmz fillMode, int imageWidth, int imageHeight, ColorRD color, double angleDegrees, float inset)
    {
        PointFloat anchor = new PointFloat(0.5f, 0.5f);
        PointFloat center = new PointFloat(area.X + (area.Width / 2f), area.Y + (area.Height / 2f));
        SizeFloat size = new SizeFloat(area.Width, area.Height);
        if (fillMode == jjkmz.mtskg)
        {
            // Trimming runs only when the area starts more than one tile left of or above zero, or
            // ends more than one tile past bounds' right or bottom edge.
            if ((((area.Left < -imageWidth) || (area.Top < -imageHeight)) || (bounds.Right < (area.Right - imageWidth))) || (bounds.Bottom < (area.Bottom - imageHeight)))
            {
                float left = area.Left;
                float top = area.Top;
                float right = area.Right;
                float bottom = area.Bottom;
                // The left edge moves right by a whole number of tiles, leaving less than one tile
                // before bounds.Left. Example: bounds.Left 0, area.Left -350 and image width 100
                // give 350/100 truncated to 3, so left becomes -50.
                if (left < (bounds.Left - imageWidth))
                {
                    left += imageWidth * ((int) ((bounds.Left - left) / ((float) imageWidth)));
                }
                if (top < (bounds.Top - imageHeight))
                {
                    top += imageHeight * ((int) ((bounds.Top - top) / ((float) imageHeight)));
                }
                // The right edge moves left by whole tiles. When right is already inside bounds,
                // the quotient lies between -1 and 0 and truncates to zero, so nothing moves.
                // Example: bounds.Right 800 and right 1150 remove 3 tiles, making right 850, while
                // right 750 gives -0.5, truncated to 0.
                if (bounds.Right < (right + imageWidth))
                {
                    right -= imageWidth * ((int) ((right - bounds.Right) / ((float) imageWidth)));
                }
                if (bounds.Bottom < (bottom + imageHeight))
                {
                    bottom -= imageHeight * ((int) ((bottom - bounds.Bottom) / ((float) imageHeight)));
                }
                // Center and size are rebuilt from the trimmed edges. With anchor 0.5, the first
                // tile still starts at the new left edge, which is a whole number of tiles from
                // the old one.
                center = new PointFloat(left + ((right - left) / 2f), top + ((bottom - top) / 2f));
                size = new SizeFloat(right - left, bottom - top);
            }
        }
        return this.mtteh(anchor, center, size, textureIndex, fillMode, imageWidth, imageHeight, color, angleDegrees, inset);
    }

    /// <summary>
    /// Returns a moved copy of a jjkjo shape. It returns null when shape is not a jjkjo or its
    /// mtqud(false) check fails. Otherwise it returns the object from mtrdr, shifted through mtqhu
    /// when either offset is non-zero.
    /// </summary>
    public override jjksk mudxo(jjksk shape, float offsetX, float offsetY)
    {
        if (!(shape is jjkjo source))
        {
            return null;
        }
        if (!source.mtqud(false))
        {
            return null;
        }
        jjkjo copy = (jjkjo) source.mtrdr();
        // Zero offsets skip the vertex loop entirely.
        if ((offsetX != 0f) || (offsetY != 0f))
        {
            this.mtqhu(copy, offsetX, offsetY);
        }
        return copy;
    }

    /// <summary>
    /// Adds the offsets to the mtpzo and mtpzp fields of exactly one vertex array: mtqbi if
    /// present, else mtqao, else mtqbn. A shape with none of these arrays is left as it is.
    /// </summary>
    private void mtqhu(jjkjo shape, float offsetX, float offsetY)
    {
        if (shape.mtqbi != null)
        {
            int count = shape.mtqbi.Length;
            for (int i = 0; i < count; i++)
            {
                shape.mtqbi[i].mtpzo += offsetX;
                shape.mtqbi[i].mtpzp += offsetY;
            }
        }
        else if (shape.mtqao != null)
        {
            int count = shape.mtqao.Length;
            for (int i = 0; i < count; i++)
            {
                shape.mtqao[i].mtpzo += offsetX;
                shape.mtqao[i].mtpzp += offsetY;
            }
        }
        else if (shape.mtqbn != null)
        {
            int count = shape.mtqbn.Length;
            for (int i = 0; i < count; i++)
            {
                shape.mtqbn[i].mtpzo += offsetX;
                shape.mtqbn[i].mtpzp += offsetY;
            }
        }
    }

    /// <summary>
    /// Builds one triangle-list shape with a filled quad for each rectangle of non-zero width and
    /// height. When borderWidth is positive, it adds a four-band border in borderColor drawn inside
    /// each rectangle. Fill colors come from color1 and color2 according to gradient. Returns null
    /// when no rectangle produced vertices, and rectangles must not be null.
    /// </summary>
    public override jjksk mudxp(RectangleRD[] rectangles, ColorRD color1, ColorRD color2, jjkmp gradient, float borderWidth, ColorRD borderColor)
    {
        const jjkjp shapeType = jjkjp.mtqbt;
        int rectCount = rectangles.Length;
        // Each rectangle needs six fill vertices, plus 24 for the border's four two-triangle
        // bands. For example, three rectangles with a border need 18 + 72 = 90.
        int vertexCount = (rectCount * 2) * 3;
        bool hasBorder = false;
        if (borderWidth > 0f)
        {
            hasBorder = true;
            vertexCount += ((rectCount * 4) * 2) * 3;
        }
        jjkjt[] vertices = new jjkjt[vertexCount];
        int argb1 = color1.mtssf();
        int argb2 = color2.mtssf();
        // mtrvr makes both colors equal, so the fill is solid color1.
        if (gradient == jjkmp.mtrvr)
        {
            argb2 = argb1;
        }
        // The defaults put color1 at the top and color2 at the bottom, and any gradient value not
        // tested below keeps them.
        int topLeft = argb1;
        int bottomLeft = argb2;
        int topRight = argb1;
        int bottomRight = argb2;
        // mtsiu and mtsiv repeat the default, and mtsit puts color2 on top. mtsis and mtsiw run
        // from color1 on the left to color2 on the right, and mtrvs is the reverse.
        if ((gradient == jjkmp.mtsiu) || (gradient == jjkmp.mtsiv))
        {
            topLeft = argb1;
            bottomLeft = argb2;
            topRight = argb1;
            bottomRight = argb2;
        }
        else if (gradient == jjkmp.mtsit)
        {
            topLeft = argb2;
            bottomLeft = argb1;
            topRight = argb2;
            bottomRight = argb1;
        }
        else if ((gradient == jjkmp.mtsis) || (gradient == jjkmp.mtsiw))
        {
            topLeft = argb1;
            bottomLeft = argb1;
            topRight = argb2;
            bottomRight = argb2;
        }
        else if (gradient == jjkmp.mtrvs)
        {
            topLeft = argb2;
            bottomLeft = argb2;
            topRight = argb1;
            bottomRight = argb1;
        }
        int vertexIndex = 0;
        int rectIndex = 0;
        while (rectIndex < rectCount)
        {
            RectangleRD rect = rectangles[rectIndex];
            // Rectangles with zero width or height add no vertices, which is why the array may be
            // trimmed after the loop. Negative sizes are not skipped.
            if ((rect.Width != 0f) && (rect.Height != 0f))
            {
                // The fill triangles are top-left, top-right, bottom-left, then top-right,
                // bottom-right, bottom-left, each vertex carrying its corner's gradient color.
                vertices[vertexIndex].mtpzo = rect.X;
                vertices[vertexIndex].mtpzp = rect.Y;
                vertices[vertexIndex].mtpzj = topLeft;
                vertexIndex++;
                vertices[vertexIndex].mtpzo = rect.X + rect.Width;
                vertices[vertexIndex].mtpzp = rect.Y;
                vertices[vertexIndex].mtpzj = topRight;
                vertexIndex++;
                vertices[vertexIndex].mtpzo = rect.X;
                vertices[vertexIndex].mtpzp = rect.Y + rect.Height;
                vertices[vertexIndex].mtpzj = bottomLeft;
                vertexIndex++;
                vertices[vertexIndex].mtpzo = rect.X + rect.Width;
                vertices[vertexIndex].mtpzp = rect.Y;
                vertices[vertexIndex].mtpzj = topRight;
                vertexIndex++;
                vertices[vertexIndex].mtpzo = rect.X + rect.Width;
                vertices[vertexIndex].mtpzp = rect.Y + rect.Height;
                vertices[vertexIndex].mtpzj = bottomRight;
                vertexIndex++;
                vertices[vertexIndex].mtpzo = rect.X;
                vertices[vertexIndex].mtpzp = rect.Y + rect.Height;
                vertices[vertexIndex].mtpzj = bottomLeft;
                vertexIndex++;
                if (hasBorder)
                {
                    int borderArgb = borderColor.mtssf();
                    // 0x18 is the 24 border vertices, which all get borderColor before their
                    // positions are written.
                    for (int k = 0; k < 0x18; k++)
                    {
                        vertices[vertexIndex + k].mtpzj = borderArgb;
                    }
                    // The top band spans the full width, from rect.Y down by borderWidth.
                    vertices[vertexIndex].mtpzo = rect.X;
                    vertices[vertexIndex].mtpzp = rect.Y;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X + rect.Width;
                    vertices[vertexIndex].mtpzp = rect.Y;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X;
                    vertices[vertexIndex].mtpzp = rect.Y + borderWidth;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X + rect.Width;
                    vertices[vertexIndex].mtpzp = rect.Y;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X + rect.Width;
                    vertices[vertexIndex].mtpzp = rect.Y + borderWidth;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X;
                    vertices[vertexIndex].mtpzp = rect.Y + borderWidth;
                    vertexIndex++;
                    // The bottom band spans the full width, covering the last borderWidth pixels
                    // above rect.Y + rect.Height.
                    vertices[vertexIndex].mtpzo = rect.X;
                    vertices[vertexIndex].mtpzp = (rect.Y + rect.Height) - borderWidth;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X + rect.Width;
                    vertices[vertexIndex].mtpzp = (rect.Y + rect.Height) - borderWidth;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X;
                    vertices[vertexIndex].mtpzp = rect.Y + rect.Height;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X + rect.Width;
                    vertices[vertexIndex].mtpzp = (rect.Y + rect.Height) - borderWidth;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X + rect.Width;
                    vertices[vertexIndex].mtpzp = rect.Y + rect.Height;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X;
                    vertices[vertexIndex].mtpzp = rect.Y + rect.Height;
                    vertexIndex++;
                    // The left band is borderWidth wide and lies only between the top and bottom
                    // bands, so the corners are not covered twice.
                    vertices[vertexIndex].mtpzo = rect.X;
                    vertices[vertexIndex].mtpzp = rect.Y + borderWidth;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X + borderWidth;
                    vertices[vertexIndex].mtpzp = rect.Y + borderWidth;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X;
                    vertices[vertexIndex].mtpzp = (rect.Y + rect.Height) - borderWidth;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X + borderWidth;
                    vertices[vertexIndex].mtpzp = rect.Y + borderWidth;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X + borderWidth;
                    vertices[vertexIndex].mtpzp = (rect.Y + rect.Height) - borderWidth;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X;
                    vertices[vertexIndex].mtpzp = (rect.Y + rect.Height) - borderWidth;
                    vertexIndex++;
                    // The right band mirrors the left band against the right edge.
                    vertices[vertexIndex].mtpzo = (rect.X + rect.Width) - borderWidth;
                    vertices[vertexIndex].mtpzp = rect.Y + borderWidth;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X + rect.Width;
                    vertices[vertexIndex].mtpzp = rect.Y + borderWidth;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = (rect.X + rect.Width) - borderWidth;
                    vertices[vertexIndex].mtpzp = (rect.Y + rect.Height) - borderWidth;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X + rect.Width;
                    vertices[vertexIndex].mtpzp = rect.Y + borderWidth;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = rect.X + rect.Width;
                    vertices[vertexIndex].mtpzp = (rect.Y + rect.Height) - borderWidth;
                    vertexIndex++;
                    vertices[vertexIndex].mtpzo = (rect.X + rect.Width) - borderWidth;
                    vertices[vertexIndex].mtpzp = (rect.Y + rect.Height) - borderWidth;
                    vertexIndex++;
                }
            }
            rectIndex++;
        }
        // The array is shrunk to the vertices actually written. When every rectangle was skipped,
        // null is returned instead of a shape.
        if (0 < vertexIndex)
        {
            if (vertices.Length != vertexIndex)
            {
                Array.Resize(ref vertices, vertexIndex);
            }
            jjkjo shape = new jjkjo(this)
            {
                mtqam = shapeType
            };
            // With mtqcv set, the vertex array is stored unchanged in mtqbi. Otherwise mtqjx's
            // conversion of it goes into mtqao. mtqhu checks mtqbi first and then mtqao, which
            // covers both choices.
            if (this.mtqcv)
            {
                shape.mtqbi = vertices;
            }
            else
            {
                shape.mtqao = this.mtqjx(vertices);
            }
            return shape;
        }
        return null;
    }
}
