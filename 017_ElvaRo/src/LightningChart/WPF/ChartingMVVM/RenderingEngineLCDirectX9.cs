/*
 * Implements the drawing side of a Direct3D9 chart rendering engine built on SharpDX. Polygon and
 * line draw lists arrive as DrawPolygon chains whose UserObject holds a RenderingEngineLineInfo.
 * For each link, its state change is applied, its cached transparency value is passed to
 * SetTextureColorAdd, and opaque links are drawn at once while transparent ones are queued and
 * drawn afterwards. Surface-grid rendering uses the same two-pass order, can then redraw a second
 * chain as wireframe, and finally restores the render states on mtqfk that later calls share.
 * Images come from m_ImageCache and are drawn as two-triangle strips, either through an effect
 * with a one-row color texture or through pretransformed fixed-function vertices.
 */
using System.Collections.Generic;
using System.Drawing;
using LightningChart.DirectX;
using LightningChart.DirectXInitNET;
using ElvaRo.DirectX.Charts.XYCharts;
using ElvaRo.DirectX.Charts.DirectXCharts.XYCharts;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;

using ElvaRo.RenderingDefinitions;

using ElvaRo.RenderingEngine;

namespace LightningChart.WPF.ChartingMVVM
{
    /// <summary>
    /// DirectX9 Rendering engine for LightningChart.
    /// </summary>
    internal partial class RenderingEngineLCDirectX9 : RenderingEngineBase
    {
        #region Rendering engine interface implementation

        #region Drawing

        /// <summary>
        /// Accepts either the head of a DrawPolygon chain or a single RenderingEngineLineInfo; any
        /// other object, like null, draws nothing.
        /// </summary>
        public override void DrawDrawList(object drawList)
        {
            if (drawList == null) return;
            if (drawList is DrawPolygon)
            {
                // Links whose first line-strip vertex or state color has alpha below 255 are
                // collected here and drawn only after every opaque link, so they blend over
                // geometry already on screen.
                List<DrawPolygon> TransparentPolygons = new List<DrawPolygon>();
                DrawPolygon dp = drawList as DrawPolygon;
                mtqfk.SetRenderState(RenderState.NormalizeNormals, true);

                while (dp != null)
                {
                    ApplyStateChange(dp.DrawState.StateChange);
                    RenderingEngineLineInfo lines2 = dp.UserObject as RenderingEngineLineInfo;
                    // A negative mCountLinePoints marks a transparency value not yet converted;
                    // the first pass stores the ColorToInt result there, so later passes reuse the
                    // cached integer instead of converting again.
                    if (dp.DrawState.mTransparency != null && lines2.mCountLinePoints < 0)
                        lines2.mCountLinePoints = ColorToInt(dp.DrawState.mTransparency, 255);


                    // The cached value is passed for stage 0 before drawing; it stays negative
                    // when no transparency was ever set.
                    this.SetTextureColorAdd(0, lines2.mCountLinePoints);

                    bool bTransparent = false;

                    // Alpha is the top byte of the packed ARGB color: for 0x80FF0000, shifting
                    // right by 24 gives 0x80 = 128, which is below 255, so the link is deferred.
                    if (lines2?.mLineStrip != null && lines2.mLineStrip.Length > 0)
                        if (((uint)lines2.mLineStrip[0].color >> 24) < 255u
                            || dp.DrawState.StateChange.mColor.A < 255)
                        {
                            bTransparent = true;
                            TransparentPolygons.Add(dp);
                        }

                    if (!bTransparent)
                        DrawLines(dp.UserObject);

                    // Walks the chain through MemberNext until it reaches null.
                    dp = dp.MemberNext;
                }

                // Each deferred link gets its own state reapplied, because the opaque pass has
                // changed it since, and is drawn with DrawPolygons rather than DrawLines.
                foreach (DrawPolygon polygon in TransparentPolygons)
                {
                    ApplyStateChange(polygon.DrawState.StateChange);
                    RenderingEngineLineInfo lines3 = polygon.UserObject as RenderingEngineLineInfo;

                    this.SetTextureColorAdd(0, lines3.mCountLinePoints);
                    DrawPolygons(polygon.UserObject);
                }
                //Reset flags
                mtqfk.SetRenderState(RenderState.NormalizeNormals, false);
                // Restores normal normalization and the -1 add value so later draws do not inherit
                // this list's settings.
                this.SetTextureColorAdd(0, -1);
                return;
            }
            // A bare line info is drawn with no transparency sorting, only wrapped in normal
            // normalization.
            var poly2 = drawList as RenderingEngineLineInfo;
            if (poly2 != null)
            {
                mtqfk.SetRenderState(RenderState.NormalizeNormals, true);
                DrawLines(poly2);
                mtqfk.SetRenderState(RenderState.NormalizeNormals, false);
            }
        }


        /// <summary>
        /// Draws a surface grid in up to two stages: filled polygons from the pPolygon chain when
        /// bPolygon is set, then the pLines chain as wireframe when bLines is set; both stages draw
        /// with baseColor.
        /// </summary>
        public override void RenderSurfaceGridXYmeshZ(DrawPolygon pPolygon, DrawPolygon pLines, bool bPolygon, bool bLines,
            Graphics3DShare.PolyMode polyMode, IXYZLineModifierLibrary xyzModifier, ColorRD baseColor)
        {
            bool drawTransparent = false;
            this.mtqfk.SetRenderState(RenderState.NormalizeNormals, true);
            this.SetState(GlobalState.WIREFRAMEOPAQUE, true);
            if (bPolygon)
            {
                // HighLowPrimary fills with flat, unshaded color; every other modifier uses
                // Gouraud shading with shade colors and class lines.
                if (xyzModifier == IXYZLineModifierLibrary.HighLowPrimary)
                {
                    this.SetState(GlobalState.USECLASSLINE, false);
                    this.SetState(GlobalState.SHADEMODE, ShadeMode.Flat);
                    this.SetState(GlobalState.SHADECOLOR, false);
                }
                else
                {
                    this.SetState(GlobalState.USECLASSLINE, true);
                    this.SetState(GlobalState.SHADEMODE, ShadeMode.Gouraud);
                    this.SetState(GlobalState.SHADECOLOR, true);
                }

                List<DrawPolygon> TransparentPolygons = new List<DrawPolygon>();
                DrawPolygon dp = pPolygon;
                this.SetState(GlobalState.POLYCOLOR, polyMode);
                while (dp != null)
                {
                    RenderingEngineLineInfo lines2 = dp.UserObject as RenderingEngineLineInfo;

                    if (dp.DrawState.mTransparency != null && lines2.mCountLinePoints < 0)
                        lines2.mCountLinePoints = ColorToInt(dp.DrawState.mTransparency, 255);

                    // Here the transparent pass is chosen by the polygon's own IsTransparent flag,
                    // not by inspecting vertex alpha as in DrawDrawList.
                    if (dp.IsTransparent)
                    {
                        drawTransparent = true;
                        TransparentPolygons.Add(dp);
                    }
                    else
                    {
                        // baseColor is written into the polygon's state change, so it stays on the
                        // polygon after this call returns.
                        dp.DrawState.StateChange.color = baseColor;
                        ApplyStateChange(dp.DrawState.StateChange);
                        this.SetTextureColorAdd(0, lines2.mCountLinePoints);

                        //for some reason the aux state must be configured
                        //after the state is applied
                        if (this.mtqef != null)
                        {
                            // Aux states are set up only when mtqef is present and only after
                            // ApplyStateChange; the matching Post calls after drawing undo them.
                            this.AuxStateEnable();
                            this.AuxStateConfigure();
                            this.AuxStateDisable(0);
                        }
                        DrawLines(dp.UserObject);
                        if (this.mtqef != null)
                        {
                            this.AuxStateConfigurePost();
                            this.AuxStateEnablePost();
                        }
                    }
                    dp = dp.MemberNext;
                }


                // Transparent polygons are drawn after all opaque ones, using the same state and
                // aux sequence.
                foreach (DrawPolygon polygon in TransparentPolygons)
                {
                    polygon.DrawState.StateChange.color = baseColor;
                    ApplyStateChange(polygon.DrawState.StateChange);

                    RenderingEngineLineInfo lines3 = polygon.UserObject as RenderingEngineLineInfo;

                    this.SetTextureColorAdd(0, lines3.mCountLinePoints);

                    //for some reason the aux state must be configured
                    //after the state is applied
                    if (this.mtqef != null)
                    {
                        this.AuxStateEnable();
                        this.AuxStateConfigure();
                        this.AuxStateDisable(0);
                    }
                    DrawLines(lines3);

                    if (this.mtqef != null)
                    {
                        this.AuxStateConfigurePost();
                        this.AuxStateEnablePost();
                    }
                }
                this.SetTextureColorAdd(0, -1);
            }

            if (bLines)
            {
                this.mtqfk.SetRenderState<FillMode>(RenderState.FillMode, FillMode.Wireframe);
                // Lines take vertex colors when no filled surface lies under them or when part of
                // it was transparent, and WIREFRAMEOPAQUE is then turned off in the transparent
                // case; over a fully opaque surface they keep polyMode.
                if (!bPolygon || drawTransparent)
                {
                    this.SetState(GlobalState.POLYCOLOR, Graphics3DShare.PolyMode.ModeVertexColor);
                    this.SetState(GlobalState.WIREFRAMEOPAQUE, !drawTransparent);
                }
                else
                {
                    this.SetState(GlobalState.POLYCOLOR, polyMode);
                }

                this.SetState(GlobalState.SHADECOLOR, false);

                DrawPolygon dp = pLines;
                while (dp != null)
                {
                    RenderingEngineLineInfo lines = dp.UserObject as RenderingEngineLineInfo;
                    dp.DrawState.StateChange.color = baseColor;

                    ApplyStateChange(dp.DrawState.StateChange);
                    this.SetTextureColorAdd(0, lines.mCountLinePoints);
                    DrawLines(dp.UserObject);
                    dp = dp.MemberNext;
                }
            }

            //Reset states
            this.SetState<Cull>(GlobalState.POLYCOLOR, Cull.None);
            // The states set above persist into later draw calls, so shade mode, fill mode,
            // wireframe opacity and shade color are returned to their defaults here.
            this.mtqfk.SetRenderState<ShadeMode>(RenderState.ShadeMode, ShadeMode.Gouraud);
            this.mtqfk.SetRenderState<FillMode>(RenderState.FillMode, FillMode.Solid);
            this.SetState(GlobalState.WIREFRAMEOPAQUE, false);
            this.SetState(GlobalState.SHADECOLOR, true);
        }

        #endregion

        #region Image drawing

        /// <summary>
        /// Draws image with specified dimensions.
        /// </summary>
        /// <param name="imageId">Image reference index stored in image cache.</param>
        /// <param name="x">Left coordinate of image.</param>
        /// <param name="y">BOTTOM coordinate of image.</param>
        /// <param name="width">Width of image.</param>
        /// <param name="height">Height of image.</param>
        public override void DrawImage(int imageId, int x, int y, int width, int height)
        {
            // A missing id, or a cached object that is not an LCImage, yields null, which the
            // private overload ignores.
            LCImage image = m_ImageCache.GetObject(imageId) as LCImage;
            DrawImage(image, x, y, width, height);
        }


        private void DrawImage(LCImage image, int x, int y, int width, int height)
        {
            if (image == null || image.Texture == null || this.mtqfk == null) return;
            
            // The factors give the end texture coordinates; when a factor is not 1, the start
            // coordinate becomes factor/(size+1). For FactorX 0.5 and width 99 that is 0.5/100 =
            // 0.005, so u runs from 0.005 to 0.5; with factor 1, u runs from 0 to 1.
            float scaleX = image.FactorX;
            float scaleY = image.FactorY;
            
            float normalizedWidth = 0f;
            float normalizedHeight = 0f;
            
            if(scaleX != 1f)
                normalizedWidth = scaleX / (width + 1);

            if (scaleY != 1f)
                normalizedHeight = scaleY / (height+1);
            
            // A negative size turns into a mirrored draw: for x 100 and width -40, the quad spans
            // 60 to 100 and the start and end u coordinates are swapped.
            if (width < 0)
            {
                width = -width;
                x -= width;
                SwapHelper.Swap<float>(ref normalizedWidth, ref scaleX);
            }
            if (height < 0)
            {
                height = -height;
                y -= height;
                SwapHelper.Swap<float>(ref normalizedHeight, ref scaleY);
            }


            // Images carrying BitmapColors go through the effect path, which samples the shared
            // one-row color texture together with the image texture.
            if (image.BitmapColors != null)
            {
                UploadCustomTexture(image);
                SetEffectTexture(StringTable.Get(100), this.mtqgf);
                SetEffectTexture(StringTable.Get(78), image.Texture);
                this.AuxStateEnable();
                this.AuxStateDisable(0);

                // The array holds (x,y), (x+width,y), (x,y+height), (x+width,y+height) in that
                // order, which is the order a two-triangle strip needs to cover the rectangle.
                var vertices = new BTCVertex[4];
                vertices[0] = new BTCVertex(x, y, 0, normalizedWidth, normalizedHeight);
                vertices[2] = new BTCVertex(x, y+ height, 0, normalizedWidth, scaleY);
                vertices[1] = new BTCVertex(x + width, y, 0, scaleX, normalizedHeight);
                vertices[3] = new BTCVertex(x + width, y + height, 0, scaleX, scaleY);
                this.mtqfk.VertexFormat = VertexFormat.Position | VertexFormat.Texture1;
                
                this.mtqfk.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, vertices);
                this.AuxStateConfigurePost();
            }

            else
            {
                // In the fixed-function path, pretransformed screen-space vertices carry a white
                // diffuse color, and the texture is unbound afterwards so later draws are not
                // textured.
                this.mtqfk.SetTexture(0, image.Texture);
                Vertex2[] vertex2 = new Vertex2[4];
                int color = ColorRD.White.ToArgb();
                vertex2[0] = new Vertex2(x, y, 0f, 1f, color, normalizedWidth, normalizedHeight);
                vertex2[2] = new Vertex2(x, y + height, 0f, 1f, color, normalizedWidth, scaleY);
                vertex2[1] = new Vertex2(x + width, y, 0f, 1f, color, scaleX, normalizedHeight);
                vertex2[3] = new Vertex2(x + width, y + height, 0f, 1f, color, scaleX, scaleY);
                this.mtqfk.VertexFormat = VertexFormat.PositionRhw | VertexFormat.Diffuse | VertexFormat.Texture1;
                
                this.mtqfk.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, vertex2);
                this.mtqfk.SetTexture(0, null);
            }
        }

        /// <summary>
        /// Uploads the bitmap colors of the image into the custom texture.
        /// </summary>
        /// <param name="image"></param>
        private void UploadCustomTexture(LCImage image)
        {
            // The texture is length texels wide and one texel high, one texel per color; it is
            // rebuilt only when it is missing or when the color count differs from mtqge.
            int length = image.BitmapColors.Length;
            if (this.mtqgf == null || this.mtqge != length)
            {
                ElvaRo.RenderingEngine.RenderingEngineBase.DisposeResource<Texture>(ref this.mtqgf);
                this.mtqge = length;
                
                // A WPF control gets a dynamic texture in the default pool; otherwise a
                // managed-pool texture is used.
                if (this.m_bIsWPFControl)
                    this.mtqgf = new Texture(this.mtqfk, length, 1, 0, Usage.Dynamic, Format.A8R8G8B8, Pool.Default);
                else
                    this.mtqgf = new Texture(this.mtqfk, length, 1, 0, Usage.None, Format.A8R8G8B8, Pool.Managed);
             }

            // Each color fills four bytes: for 3 colors the buffer is 12 bytes, and color i starts
            // at offset 4*i.
            byte[] bytes = new byte[length * 4];
            for (int i = 0; i < length; i++)
            {
                var code = image.BitmapColors[i];
                ColorRD clr = ColorRD.FromArgb(code);
                clr.ToByteArray(bytes, i * 4);
            }

            this.UploadTexture(this.mtqgf, bytes, length, 1, null);
        }

        /// <summary>
        /// Draws the whole texture with 0..1 coordinates, swapped per axis to flip it. With
        /// flipHorizontal, left becomes 1 and right becomes 0, so the left edge samples the image's
        /// right side. Width and height are used as given, with no negative-size handling.
        /// </summary>
        public override void DrawImage(int imageId, int x, int y, int width, int height, bool flipHorizontal, bool flipVertical)
        {
            LCImage image = m_ImageCache.GetObject(imageId) as LCImage;
            if (image == null || image.Texture == null || this.mtqfk == null) return;

            this.mtqfk.SetTexture(0, image.Texture);
            int color = ColorRD.White.ToArgb();
            int primitiveCount = 2;
            Vertex2[] vertex2 = new Vertex2[4];

            float left = 0f;
            float right = 1f;
            float top = 0f;
            float bottom = 1f;

            if (flipHorizontal)
            {
                float temp = right;
                right = left;
                left = temp;
            }
            if (flipVertical)
            {
                float temp = top;
                top = bottom;
                bottom = temp;
            }

            vertex2[0] = new Vertex2(x, y, 0f, 1f, color, left, top);
            vertex2[2] = new Vertex2(x, y + height, 0f, 1f, color, left, bottom);
            vertex2[1] = new Vertex2(x + width, y, 0f, 1f, color, right, top);
            vertex2[3] = new Vertex2(x + width, y + height, 0f, 1f, color, right, bottom);
            this.mtqfk.VertexFormat = VertexFormat.PositionRhw | VertexFormat.Diffuse | VertexFormat.Texture1;

            this.mtqfk.DrawUserPrimitives(PrimitiveType.TriangleStrip, primitiveCount, vertex2);
            this.mtqfk.SetTexture(0, null);
        }
        
        /// <summary>
        /// Copies the destRect region of the image's level-0 surface into a new aux surface;
        /// returns false when the image is missing or its surface size is not srcWidth by
        /// srcHeight.
        /// </summary>
        public override bool UpdateImageIntoSurface(int imageId, int srcX, int srcY, int srcWidth, int srcHeight, ref RectangleRD destRect)
        {
            LCImage image = m_ImageCache.GetObject(imageId) as LCImage;
            if (image == null)
                return false;
            image.CreateSurfaceLevel();
            Surface pSurface = image.Surface;
            if (pSurface == null)
            {
                // When no surface exists yet, level 0 of the texture is fetched and kept in
                // SurfaceLevel.
                pSurface = image.SurfaceLevel = image.Texture.GetSurfaceLevel(0);
            }
            SurfaceDescription description = pSurface.Description;
            if (description.Width != srcWidth || description.Height != srcHeight)
            {
                return false;
            }
            int imageId2 = this.AddAuxSurface();
            Surface pSurface2 = (this.m_ImageCache.GetObject(imageId2) as LCImage).Surface;
            // Rectangle edges are truncated to integers, so a Left of 10.7 becomes 10; the same
            // rectangle is used on both surfaces, giving an unscaled copy with no filtering.
            RawRectangle rect = new RawRectangle((int) destRect.Left, (int) destRect.Top, (int) destRect.Right, (int) destRect.Bottom);
            this.mtqfk.StretchRectangle(pSurface, new RawRectangle?(rect), pSurface2, new RawRectangle?(rect), TextureFilter.None);
            // Unless aux or save surfaces are in use, the aux image is removed from the cache
            // right after the copy; a negative id was never added and is skipped.
            if (!this.m_bUseAuxSurface && !this.m_bUseSaveSurface && 0 <= imageId2)
            {
                this.m_ImageCache.DeleteObject(imageId2);
            }
            return true;
        }

#endregion

#region Rendering

        /// <summary>
        /// Draws nothing; both the clear description and bForce are ignored.
        /// </summary>
        public override void ClearScreen(DrawClear drawClear, bool bForce)
        {

        }

        #endregion

#endregion
    }
}
