/*
 * Draws linked chains of 3D primitives and screen-space texture quads through the Direct3D9 device
 * held in rbeph. rbqzx walks two chains of tawbs nodes through rbibk: first a fill pass, then a
 * wireframe pass. Before each rbrap call it changes render state through rbhnr, and at the end it
 * resets the state it touched. The rberp overloads and rbhnh look up a texture by handle through
 * rbhoj.rbhzr and draw it as two-triangle quads, mostly with pretransformed (PositionRhw) vertices
 * placed in pixels. rbqzz copies a region of a texture surface into an auxiliary surface.
 */
using ElvaRo.PublicHelpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace ElvaRo.RenderingEngine
{
  /// <summary>DirectX9 Rendering engine for LightningChart.</summary>
  internal partial class tavsu : RenderingEngineBase
  {
    #region Public members
    /// <summary>
    /// When avwyj is true, the fill chain starting at avwyh is drawn. When avwyk is true, the
    /// wireframe chain starting at avwyi is drawn. If avwym equals tavva.rbgpd, fill nodes use flat
    /// shading with rbglw and rbgmu off; any other value selects Gouraud with both on. The colour
    /// avwyn is written into every drawn node's rbiay before it is passed to rbmko.
    /// </summary>
    public override void rbqzx(tawbs avwyh, tawbs avwyi, bool avwyj, bool avwyk, tavvb avwyl, tavva avwym, ElvaRo.RenderingDefinitions.ColorRD avwyn)
    {
      // Set when any fill node has rbibl set; the wireframe pass reads it to pick its rbglp and
      // rbglh settings.
      bool bExist3D = false;
      // Makes the device renormalize normals for lighting, which keeps shading correct when the
      // world transform scales geometry.
      rbeph.SetRenderState(SharpDX.Direct3D9.RenderState.NormalizeNormals, true);
      // rbglh is switched on for both passes and switched off again at the end of the method.
      this.rbhnr(tavuz.rbglh, true);

      if (avwyj)
      {
        if (avwym == tavva.rbgpd)
        {
          this.rbhnr(tavuz.rbglw, false);
          this.rbhnr(tavuz.rbglj, SharpDX.Direct3D9.ShadeMode.Flat);
          this.rbhnr(tavuz.rbgmu, false);
        }
        else
        {
          this.rbhnr(tavuz.rbglw, true);
          this.rbhnr(tavuz.rbglj, SharpDX.Direct3D9.ShadeMode.Gouraud);
          this.rbhnr(tavuz.rbgmu, true);
        }
        List<tawbs> list3DFillLines = new List<tawbs>();

        tawbs pdl = avwyh;

        // avwyl goes into rbglp once, before the loop, so it applies to every fill node.
        this.rbhnr(tavuz.rbglp, avwyl);

        while (pdl != null)
        {
          var fillStyle = pdl.rbgjc as tavsq;

          // A negative rbeke is computed from rbiba through rbesd(…, 255) and written back to the
          // shared style object, so the lookup only repeats while the value stays negative.
          if (pdl.rbibe.rbiba != null && fillStyle.rbeke < 0)
          {
            fillStyle.rbeke=rbesd(pdl.rbibe.rbiba, 255);
          }
          // Nodes with rbibl false are drawn at once, in chain order. Nodes with rbibl true are
          // collected and drawn after all the others.
          if (!pdl.rbibl)
          {
            pdl.rbibe.rbiay.rbihq = avwyn;
            rbmko(pdl.rbibe.rbiay);

            // Slot 0 gets this node's rbeke before drawing; after the fill pass it is reset to -1.
            rbqyl(0, fillStyle.rbeke);
            // When rbeoc exists, rbqyf, rbqxz and rbqyb(0) are called before rbrap, and rbqyc and
            // rbqya after it. The two groups stay paired around each single draw.
            if (rbeoc != null)
            {
              rbqyf();
              rbqxz();

              rbqyb((int)0);
            }
            rbrap(pdl.rbgjc);
            if (rbeoc != null)
            {
              rbqyc();
              rbqya();
            }
          }
          else
          {
            bExist3D = true;
            list3DFillLines.Add(pdl);
          }
          // A null rbibk ends the chain.
          pdl = pdl.rbibk;
        }
        // Deferred nodes run through the same per-node steps in the order they were found, so they
        // are always drawn after every other fill node.
        foreach (var l in list3DFillLines)
        {
          l.rbibe.rbiay.rbihq = avwyn;

          rbmko(l.rbibe.rbiay);

          var fillStyle = l.rbgjc as tavsq;
          rbqyl(0, fillStyle.rbeke);
          if (rbeoc != null)
          {
            rbqyf();
            rbqxz();

            rbqyb((int)0);
          }
          rbrap(fillStyle);
          if (rbeoc != null)
          {
            rbqyc();
            rbqya();
          }
        }
        // Resets slot 0 with -1 once every fill node, deferred ones included, has been drawn.
        rbqyl(0, -1);
      }
      if (avwyk)
      {
        // Wireframe fill mode stays on until the solid fill mode is restored at the end of the
        // method.
        rbeph.SetRenderState(SharpDX.Direct3D9.RenderState.FillMode, SharpDX.Direct3D9.FillMode.Wireframe);

        // If the fill pass did not run, or it drew deferred nodes, rbglp is forced to tavvb.rbfla
        // and rbglh becomes !bExist3D. Otherwise the wireframe reuses avwyl. Example: avwyj true
        // with one deferred node gives rbfla with rbglh false; avwyj false gives rbfla with rbglh
        // true.
        if (!avwyj || bExist3D) 
        {
          this.rbhnr(tavuz.rbglp, tavvb.rbfla);
          this.rbhnr(tavuz.rbglh, !bExist3D);
        }
        else 
        {
          this.rbhnr(tavuz.rbglp, avwyl);
        }
        // rbgmu is off for all wireframe nodes.
        this.rbhnr(tavuz.rbgmu, false);

        // The wireframe chain is separate from the fill chain. It has no deferral and no rbeoc
        // bracketing; each node only sets slot 0 and draws.
        tawbs pdl = avwyi;
        // Each item of the chain passes its own rbeke.
        while (pdl != null)
        {
            pdl.rbibe.rbiay.rbihq = avwyn;

            rbmko(pdl.rbibe.rbiay);

            rbqyl(0, (pdl.rbgjc as tavsq).rbeke);
            rbrap(pdl.rbgjc);
          
          pdl = pdl.rbibk;
        }
      }
      // These defaults are restored whichever passes ran: no culling, Gouraud shading, solid fill,
      // rbglh off and rbgmu on.
      this.rbhnr(tavuz.rbglp, SharpDX.Direct3D9.Cull.None);
      rbeph.SetRenderState(SharpDX.Direct3D9.RenderState.ShadeMode, SharpDX.Direct3D9.ShadeMode.Gouraud);
      rbeph.SetRenderState(SharpDX.Direct3D9.RenderState.FillMode, SharpDX.Direct3D9.FillMode.Solid);
      this.rbhnr(tavuz.rbglh, false);
      this.rbhnr(tavuz.rbgmu, true);
   }

    /// <summary>
    /// If the handle does not resolve to a tavtc, rcu is null and the private overload returns
    /// without drawing.
    /// </summary>
    public override void rberp(int avwyh, int avwyi, int avwyj, int avwyk, int avwyl)
    {
      tavtc rcu = rbhoj.rbhzr(avwyh) as tavtc;
      rberp(rcu, avwyi, avwyj, avwyk, avwyl);
    }
    /// <summary>Draws a texture surface and uses tiling if width or height are greater than 0.</summary>
    private void rberp(tavtc avwyh, int avwyi, int avwyj, int avwyk, int avwyl)
    {
      // Nothing is drawn without a texture object, its rbfbk texture, or a device.
      if (avwyh == null || avwyh.rbfbk == null || rbeph == null)
        return;

      // rbiij and rbiik give the texture coordinate used at the right and bottom edges. When
      // either is not exactly 1, the opposite edge is inset by max/(size+1). Example: rbiij 0.5
      // and avwyk 99 give u from 0.005 to 0.5.
      float texRadiusX = avwyh.rbiij;
      float texRadiusY = avwyh.rbiik;
      float texTileSizeIncX = 0f;
      float texTileSizeIncY = 0f;

      if (texRadiusX != 1f) texTileSizeIncX = texRadiusX / (avwyk + 1);
      if (texRadiusY != 1f) texTileSizeIncY = texRadiusY / (avwyl + 1);

      // A negative width becomes a positive width starting that many pixels further left, so it
      // covers the same area. Example: x 100 and width -40 become x 60 and width 40. Both u values
      // are then passed by reference to tawcb.rbiiq.
      if (avwyk < 0)
      {
        avwyk = -avwyk;
        avwyi -= avwyk;
        tawcb.rbiiq(ref texTileSizeIncX, ref texRadiusX);
      }
      if (avwyl < 0)
      {
        avwyl = -avwyl;
        avwyj -= avwyl;
        tawcb.rbiiq(ref texTileSizeIncY, ref texRadiusY);
      }
      ElvaRo.RenderingEngine.tavtn[] ttvtVertices;
      // When the texture carries a colour array in rbiin, rberq uploads it to rbeqc. That texture
      // and rbfbk are bound through rbeqw, and the draw sits between rbqyf/rbqyb(0) and rbqyc.
      // This branch uses plain Position vertices instead of pretransformed ones.
      if (avwyh.rbiin != null)
      {
        rberq(avwyh);
        rbeqw(tawgm.rbqwg(13634), rbeqc);
        rbeqw(tawgm.rbqwg(13586), avwyh.rbfbk);
        rbqyf();
        rbqyb((int)0);
        // The array is filled in the order 0 top-left, 1 top-right, 2 bottom-left, 3 bottom-right,
        // so the triangle strip forms exactly two triangles that cover the rectangle.
        ttvtVertices = new ElvaRo.RenderingEngine.tavtn[4];
        ttvtVertices[0] = new ElvaRo.RenderingEngine.tavtn((float)avwyi, (float)avwyj, 0.0f, texTileSizeIncX, texTileSizeIncY);
        ttvtVertices[2] = new ElvaRo.RenderingEngine.tavtn((float)avwyi, (float)(avwyj + avwyl), 0.0f, texTileSizeIncX, texRadiusY);
        ttvtVertices[1] = new ElvaRo.RenderingEngine.tavtn((float)(avwyi + avwyk), (float)avwyj, 0.0f, texRadiusX, texTileSizeIncY);
        ttvtVertices[3] = new ElvaRo.RenderingEngine.tavtn((float)(avwyi + avwyk), (float)(avwyj + avwyl), 0.0f, texRadiusX, texRadiusY);

        rbeph.VertexFormat = SharpDX.Direct3D9.VertexFormat.Position | SharpDX.Direct3D9.VertexFormat.Texture1;
        rbeph.DrawUserPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, 2, ttvtVertices);
        rbqyc();
      }
      else
      {
        // Without a colour array the texture is bound to stage 0 directly. RHW 1 and z 0 place the
        // vertices in screen pixels, and the diffuse colour is white.
        rbeph.SetTexture(0, avwyh.rbfbk);
        ElvaRo.RenderingEngine.tavtq[] ttvQuads = new ElvaRo.RenderingEngine.tavtq[4];
        int n = ElvaRo.RenderingDefinitions.ColorRD.White.rbhbh();
        ttvQuads[0] = new tavtq((float)avwyi, (float)avwyj, .0f, 1f, n, texTileSizeIncX, texTileSizeIncY);
        ttvQuads[2] = new tavtq((float)avwyi, (float)(avwyj + avwyl), .0f, 1f, n, texTileSizeIncX, texRadiusY);
        ttvQuads[1] = new tavtq((float)(avwyi + avwyk), (float)avwyj, .0f, 1f, n, texRadiusX, texTileSizeIncY);
        ttvQuads[3] = new tavtq((float)(avwyi + avwyk), (float)(avwyj + avwyl), .0f, 1f, n, texRadiusX, texRadiusY);

        rbeph.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionRhw | SharpDX.Direct3D9.VertexFormat.Diffuse | SharpDX.Direct3D9.VertexFormat.Texture1;
        rbeph.DrawUserPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, 2, ttvQuads);
        // Unbinds stage 0 so later draws do not sample this texture.
        rbeph.SetTexture(0, null);
      }
    }

    /// <summary>
    /// Keeps rbeqc as an n×1 A8R8G8B8 texture holding the colour array, where rbeqb caches n. The
    /// texture is recreated only when it is missing or the array length changed. For a WPF control
    /// it is a Dynamic texture in the Default pool; otherwise it is in the Managed pool.
    /// </summary>
    private void rberq(tavtc avwyh)
    {
      int n = avwyh.rbiin.Length;
      if (rbeqc == null || rbeqb != n)
      {
        // The old texture is handed to rbhzt by reference before the new one is assigned.
        rbhzt(ref rbeqc);
        rbeqb = n;
        if (m_bIsWPFControl)
          rbeqc = new SharpDX.Direct3D9.Texture(rbeph, n, 1, 0, SharpDX.Direct3D9.Usage.Dynamic, SharpDX.Direct3D9.Format.A8R8G8B8, SharpDX.Direct3D9.Pool.Default);
        else
          rbeqc = new SharpDX.Direct3D9.Texture(rbeph, n, 1, 0, SharpDX.Direct3D9.Usage.None, SharpDX.Direct3D9.Format.A8R8G8B8, SharpDX.Direct3D9.Pool.Managed);
      }
      // Four bytes per colour. Example: n 256 gives a 1024-byte buffer, and colour i is written at
      // offset i*4 by rbhbf.
      byte[] bytes = new byte[n * 4];
      for (int i = 0; i < n; i++)
      {
        int color = avwyh.rbiin[i];
        ElvaRo.RenderingDefinitions.ColorRD.FromArgb(color).rbhbf(bytes, i * 4);
      }
      rbeuv(rbeqc, bytes, n, 1, null);
    }
    /// <summary>
    /// Draws the whole texture once. avwym mirrors it horizontally and avwyn mirrors it vertically
    /// by swapping the 0 and 1 texture coordinates. Example: with avwym true, the left vertices get
    /// u 1 and the right ones get u 0.
    /// </summary>
    public override void rberp(int avwyh, int avwyi, int avwyj, int avwyk, int avwyl, bool avwym, bool avwyn)
    {
      tavtc rcu = rbhoj.rbhzr(avwyh) as tavtc;
      if (rcu == null || rcu.rbfbk == null || rbeph == null)
        return;

      rbeph.SetTexture(0, rcu.rbfbk);

      int n = ElvaRo.RenderingDefinitions.ColorRD.White.rbhbh();   // Fully white. No screen control coloring effect.
      // Two triangles of the strip make one quad.
      int primitives = 2;
      ElvaRo.RenderingEngine.tavtq[] ttvQuads = new ElvaRo.RenderingEngine.tavtq[4];

      float texR = 0f;
      float texRU = 1f;
      float texD = 0f;
      float texDD = 1f;
      if (avwym)
      {
        // Move horizontal coordinates.
        float tempSwap= texRU;
        texRU = texR;
        texR = tempSwap;
      }
      if (avwyn)
      {
        // Move vertical coordinates.
        float tempSwap= texDD;
        texDD = texD;
        texD = tempSwap;
      }
      ttvQuads[0] = new tavtq((float)avwyi, (float)avwyj, .0f, 1f, n, texR, texD);
      ttvQuads[2] = new tavtq((float)avwyi, (float)(avwyj + avwyl), .0f, 1f, n, texR, texDD);
      ttvQuads[1] = new tavtq((float)(avwyi + avwyk), (float)avwyj, .0f, 1f, n, texRU, texD);
      ttvQuads[3] = new tavtq((float)(avwyi + avwyk), (float)(avwyj + avwyl), .0f, 1f, n, texRU, texDD);

      rbeph.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionRhw | SharpDX.Direct3D9.VertexFormat.Diffuse | SharpDX.Direct3D9.VertexFormat.Texture1;
      rbeph.DrawUserPrimitives (SharpDX.Direct3D9.PrimitiveType.TriangleStrip, primitives, ttvQuads);
      rbeph.SetTexture(0, null);
    }

    public override void rbqzy(tawcc avwyh, bool avwyi)
    {
    }
    /// <summary>
    /// Copies the rectangle avwym from the texture's top surface into an auxiliary surface at the
    /// same position. The copy happens only when the surface is exactly avwyk×avwyl pixels. The
    /// method returns false for an unknown handle or a size mismatch.
    /// </summary>
    public override bool rbqzz(int avwyh, int avwyi, int avwyj, int avwyk, int avwyl, ref ElvaRo.RenderingDefinitions.RectangleRD avwym)
    {
      tavtc texture = rbhoj.rbhzr(avwyh) as tavtc;

      if (texture == null)
        return false;

      // rbrep is called on the texture before its surface is read.
      texture.rbrep();

      SharpDX.Direct3D9.Surface surf = texture.rbfbl;
      // If rbfbl is null, level 0 of rbfbk is fetched and also stored in rbfbm.
      if (surf == null)
        surf = texture.rbfbm = texture.rbfbk.GetSurfaceLevel(0);

      SharpDX.Direct3D9.SurfaceDescription desc = surf.Description;
      if (desc.Width == avwyk && desc.Height == avwyl)
      {
        // The same rectangle is the source and the destination, so the pixels keep their
        // coordinates. With no scaling, no filtering is needed.
        int auxSurface = rbrbv();

        SharpDX.Direct3D9.Surface auxSurf = (rbhoj.rbhzr(auxSurface) as tavtc).rbfbl;
        SharpDX.Mathematics.Interop.RawRectangle r = new SharpDX.Mathematics.Interop.RawRectangle((int)avwym.Left, (int)avwym.Top, (int)avwym.Right, (int)avwym.Bottom);

        rbeph.StretchRectangle(surf, r, auxSurf, r, SharpDX.Direct3D9.TextureFilter.None);

        // The auxiliary handle is released only when neither the aux-surface mode nor the
        // save-surface mode is on and the handle is non-negative.
        if (!m_bUseAuxSurface && !m_bUseSaveSurface && 0 <= auxSurface)
          rbhoj.rbhzt(auxSurface);

        return true;
      }
      return false;
    }

    /// <summary>
    /// Draws texture avwyk with anchor avwyh (a fraction of the size), position avwyi, size avwyj,
    /// placement mode avwyl, tile size avwym×avwyn, tint avwyo, rotation avwyp in degrees and
    /// margin avwyq. It returns false for a negative handle, a missing device, or a tiled draw with
    /// no primitives. Alpha blending is switched on and left on.
    /// </summary>
    public override bool rbhnh(ElvaRo.RenderingDefinitions.PointFloat avwyh, ElvaRo.RenderingDefinitions.PointFloat avwyi, ElvaRo.RenderingDefinitions.SizeFloat avwyj, int avwyk, tavwc avwyl, int avwym, int avwyn, ElvaRo.RenderingDefinitions.ColorRD avwyo, double avwyp, float avwyq)
    {
      bool bReturn = false;
      if (avwyk < 0 || rbeph == null)
        return bReturn;

      bReturn = true;

      rbeph.SetRenderState(SharpDX.Direct3D9.RenderState.AlphaBlendEnable, true);

      float fW=avwyj.Width;
      float fH=avwyj.Height;
      // Degrees become negated radians. Example: 90 becomes -π/2 for RotationZ.
      float fRotator = -(float)(Math.PI / 180.0 * avwyp);
      SharpDX.Vector2 imageCenter=new SharpDX.Vector2(avwyi.X, avwyi.Y);
      tavtc texture = rbhoj.rbhzr(avwyk) as tavtc;

      rbeph.SetTexture(0, texture.rbfbk);

      rbeph.VertexFormat = SharpDX.Direct3D9.VertexFormat.PositionRhw | SharpDX.Direct3D9.VertexFormat.Diffuse | SharpDX.Direct3D9.VertexFormat.Texture1;
      tavtq[] ttvQuads = null;
      float texTileSizeX = avwym;
      float texTileSizeY = avwyn;
      int primitives = 0;
      int n = avwyo.rbhbh();   // Coloring for texture. Should be always white for best results.

      // A negative margin is treated as zero.
      if (avwyq < 0f) avwyq = 0f;
      switch (avwyl)
      {
        // Draws one image no larger than one tile, with each edge moved inward by the margin.
        case tavwc.rbgsk:
        {
          // Output size, never larger than texture, use texture raw size if larger.
          float outputH = Math.Min(texTileSizeX, fW);
          float outputV = Math.Min(texTileSizeY, fH);

          // Notice: Calculate centering + margin-based shrinking of size.
          SharpDX.Vector2[] v = new SharpDX.Vector2[4];
          // First, image is drawn with edges centered on origalign. No rotation at first, applied later.
          v[0].X = -avwyh.X * outputH + avwyq;
          v[0].Y = -avwyh.Y * outputV + avwyq;
          v[1].X = (1 - avwyh.X) * outputH - avwyq;
          v[1].Y = -avwyh.Y * outputV + avwyq;
          v[2].X = (1 - avwyh.X) * outputH - avwyq;
          v[2].Y = (1 - avwyh.Y) * outputV - avwyq;
          v[3].X = -avwyh.X * outputH + avwyq;
          v[3].Y = (1 - avwyh.Y) * outputV - avwyq;
          // Translate, then rotate the image center
          SharpDX.Matrix rotationMatrix = SharpDX.Matrix.RotationZ(fRotator) *
            SharpDX.Matrix.Translation(imageCenter.X, imageCenter.Y, 0);
          SharpDX.Vector2.TransformCoordinate(v, ref rotationMatrix, v);     // Apply rotation to all corners of image.

          float minU = 0f;
          float maxU = texture.rbiij;
          float minV = 0f;
          float maxV = texture.rbiik;
          // Without rbenz, the near texture edges are inset by max/(tile+1), as in rberp.
          if (!rbenz)
          {
            if (maxU != 1f)
              minU = maxU / (avwym + 1f);
            if (maxV != 1f)
              minV = maxV / (avwyn + 1f);
          }
          // When the area is narrower than the tile, the texture is cropped evenly on both sides.
          // Example: rbiij 1, tile 200 and fW 100 give u from 0.25 to 0.75. This replaces any
          // inset computed above.
          if (fW < texTileSizeX) 
          {
            minU = (texture.rbiij * (texTileSizeX - fW) / (2f * texTileSizeX));
            maxU = texture.rbiij - minU;
          }
          if (fH < texTileSizeY)
          {
            minV = (texture.rbiik * (texTileSizeY - fH) / (2f * texTileSizeY));
            maxV = texture.rbiik - minV;
          }
          primitives = 2;
          ttvQuads = new tavtq[4];
          // The half-pixel shift lines texel centres up with pixel centres under Direct3D9
          // rasterization rules.
          ttvQuads[0] = new tavtq(v[0].X - 0.5f, v[0].Y - 0.5f, 0f, 1f, n, minU, minV);
          ttvQuads[2] = new tavtq(v[3].X - 0.5f, v[3].Y - 0.5f, 0f, 1f, n, minU, maxV);
          ttvQuads[1] = new tavtq(v[1].X - 0.5f, v[1].Y - 0.5f, 0f, 1f, n, maxU, minV);
          ttvQuads[3] = new tavtq(v[2].X - 0.5f, v[2].Y - 0.5f, 0f, 1f, n, maxU, maxV);
          rbeph.DrawUserPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, primitives, ttvQuads);
          break;
        }
        // Draws one quad of the full requested size, anchored and rotated, across the full texture
        // range.
        case tavwc.rbgtq:
          SharpDX.Vector2[] fwBitmap = new SharpDX.Vector2[4];
          fwBitmap[0].X = -avwyh.X * fW;
          fwBitmap[0].Y = -avwyh.Y * fH;
          fwBitmap[1].X = (1 - avwyh.X) * fW;
          fwBitmap[1].Y = -avwyh.Y * fH;
          fwBitmap[2].X = (1 - avwyh.X) * fW;
          fwBitmap[2].Y = (1 - avwyh.Y) * fH;
          fwBitmap[3].X = -avwyh.X * fW;
          fwBitmap[3].Y = (1 - avwyh.Y) * fH;
          float minUfw = 0f;
          float minVfw = 0f;
          float maxUfw = texture.rbiij;
          float maxVfw = texture.rbiik;
          var textureU0 = SharpDX.Direct3D9.TextureAddress.Wrap;
          var textureV0 = SharpDX.Direct3D9.TextureAddress.Wrap;
          bool bStretchBitmap = false;
          if (rbepi)
          {
            // Remember current texture addressing.
            textureU0 = (SharpDX.Direct3D9.TextureAddress)rbeph.GetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressU);
            textureV0 = (SharpDX.Direct3D9.TextureAddress)rbeph.GetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressV);
          }
          // When there is no rotation and the quad extends a whole back-buffer size past every
          // side, it is replaced by the area inside the margins. Example: with an 800-wide buffer,
          // this needs left < -800 and right > 1600. Only the visible part is sampled.
          if (fRotator == 0f &&
            fwBitmap[0].X < -m_iBackBufferW && m_iBackBufferW * 2 < fwBitmap[2].X &&
            fwBitmap[0].Y < -m_iBackBufferH && m_iBackBufferH * 2 < fwBitmap[2].Y)
          {
            float oldCenterX=avwyi.X - fW / 2f;
            float oldCenterY=avwyi.Y - fH / 2f;

            // Bitmap covers the whole view, draw only the area inside the margins.
            fwBitmap[0].X = m_iMarginLeft;
            fwBitmap[0].Y = m_iMarginTop;
            fwBitmap[1].X = m_iBackBufferW - m_iMarginRight;
            fwBitmap[1].Y = m_iMarginTop;
            fwBitmap[2].X = m_iBackBufferW - m_iMarginRight;
            fwBitmap[2].Y = m_iBackBufferH - m_iMarginBottom;
            fwBitmap[3].X = m_iMarginLeft;
            fwBitmap[3].Y = m_iBackBufferH - m_iMarginBottom;

            // Example: left margin 50, oldCenterX -1000 and fW 4000 give minU (50 + 1000) / 4000 =
            // 0.2625.
            minUfw = (m_iMarginLeft - oldCenterX) / fW;
            minVfw = (m_iMarginTop - oldCenterY) / fH;
            maxUfw = minUfw + (m_iBackBufferW - (m_iMarginLeft + m_iMarginRight)) / fW;
            maxVfw = minVfw + (m_iBackBufferH - (m_iMarginTop + m_iMarginBottom))/fH;

            // The corners are already absolute screen positions, so the translation is cancelled.
            imageCenter = new SharpDX.Vector2(0, 0);

            // Use border addressing for the screen filling quad.
            rbeph.SetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressU, SharpDX.Direct3D9.TextureAddress.Border);
            rbeph.SetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressV, SharpDX.Direct3D9.TextureAddress.Border);
            bStretchBitmap = true;
          }
          SharpDX.Matrix rotationMatrix2 = SharpDX.Matrix.RotationZ(fRotator) *
            SharpDX.Matrix.Translation(imageCenter.X, imageCenter.Y, 0);
          SharpDX.Vector2.TransformCoordinate(fwBitmap, ref rotationMatrix2, fwBitmap);     // Apply rotation to all corners of image.

          primitives = 2;
          ttvQuads = new tavtq[4];
          // The order bottom-left, top-left, bottom-right, top-right still forms a valid
          // two-triangle strip.
          ttvQuads[0] = new tavtq(fwBitmap[3].X, fwBitmap[3].Y, 0f, 1f, n, minUfw, maxVfw);
          ttvQuads[1] = new tavtq(fwBitmap[0].X, fwBitmap[0].Y, 0f, 1f, n, minUfw, minVfw);
          ttvQuads[2] = new tavtq(fwBitmap[2].X, fwBitmap[2].Y, 0f, 1f, n, maxUfw, maxVfw);
          ttvQuads[3] = new tavtq(fwBitmap[1].X, fwBitmap[1].Y, 0f, 1f, n, maxUfw, minVfw);
          rbeph.DrawUserPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, primitives, ttvQuads);

          // Addressing is restored only when the border addressing was set. The values come from
          // the device when rbepi is set; otherwise they are Wrap.
          if (bStretchBitmap)
          {
            // Restore texture addressing.
            rbeph.SetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressU, textureU0);
            rbeph.SetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressV, textureV0);
          }
          break;
        // Repeats the tile over the area. Example: fW 250 with tile width 100 gives 3 columns. A
        // tile size of 0 or less leaves one column or row.
        case tavwc.rbgtr:
          // Repeat the texture horizontally and vertically as needed.
          int columns=1;
          if (avwym> 0)
            columns = (int)Math.Ceiling((double)fW / (double)avwym);
          int rows=1;
          if (avwyn > 0)
            rows = (int)Math.Ceiling((double)fH / (double)avwyn);
          primitives= rows * columns * 2;
          int quadMax = columns * rows;
          SharpDX.Vector2[] pTranslatedVertices=new SharpDX.Vector2[quadMax*4];
          int idxV = 0;
          // A zero or negative area gives no primitives, so the texture is unbound and false is
          // returned.
          if (primitives < 1)
          {
            rbeph.SetTexture(0, null);

            return false;
          }
          // Top-left of the image relative to the anchor, plus half a pixel.
          float centerX = -avwyh.X * fW + 0.5f;
          float centerY = -avwyh.Y * fH + 0.5f;
          var textureU=SharpDX.Direct3D9.TextureAddress.Wrap;
          var textureV=SharpDX.Direct3D9.TextureAddress.Wrap;
          if (rbepi)
          {
            // Remember current texture addressing.
            textureU = (SharpDX.Direct3D9.TextureAddress)rbeph.GetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressU);
            textureV = (SharpDX.Direct3D9.TextureAddress)rbeph.GetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressV);
          }
          // With rotation, every tile becomes two triangles that are rotated together. The last
          // column and row are shortened, and their far coordinate scales with the covered
          // fraction. Example: a last tile 50 of 100 pixels wide gets maxU 0.5 × rbiij.
          if (avwyp != 0d)
          {
            // With rotation, everything is drawn using triangles instead of quads.
            // Generate triangles for rotation.
            ttvQuads = new tavtq[primitives * 3];
            int idxTexQuad = 0;

            float tileTexCoordAddX;
            float tileTexCoordWid;
            float tileTexCoordAddY;
            float tileTexCoordHit;

            float minU = 0f;
            float maxU = texture.rbiij;
            float minV = 0f;
            float maxV = texture.rbiik;
            if (!rbenz)
            {
              if (maxU != 1f)
                minU = maxU / (avwym + 1f);
              if (maxV != 1f)
                minV = maxV / (avwyn + 1f);
            }

            // Bitmap is modeled as an image of tiles.
            for (int x = 0; x < columns; x++)
            {
              // Calculate tile location. Usually all tiles are same size except the ones on bitmap limit.
              // Tile locations start from origin and size is based on requested tiling size.
              for (int y = 0; y < rows; y++)
              {
                float tileSizeTop = centerX + texTileSizeX * x;
                float tileSizeTopTemp = centerY + texTileSizeY * y;
                float tileSizeBottom;
                if (x == columns - 1)
                {
                  tileSizeBottom = centerX + fW;
                  maxU = texture.rbiij * (tileSizeBottom - tileSizeTop) / texTileSizeX;
                  tileTexCoordAddX = minU;
                  tileTexCoordWid = maxU;
                }
                else
                {
                  tileSizeBottom = tileSizeTop + texTileSizeX;
                  maxU = texture.rbiij;
                  tileTexCoordAddX = minU;
                  tileTexCoordWid = maxU;
                }
                float tileSizeBottomTemp;
                if (y == rows - 1)
                {
                  tileSizeBottomTemp = centerY + fH;
                  maxV = texture.rbiik * (tileSizeBottomTemp - tileSizeTopTemp) / texTileSizeY;
                  tileTexCoordAddY = minV;
                  tileTexCoordHit = maxV;
                }
                else
                {
                  tileSizeBottomTemp = tileSizeTopTemp + texTileSizeY;
                  maxV = texture.rbiik;
                  tileTexCoordAddY = minV;
                  tileTexCoordHit = maxV;
                }

                float minBottom = tileSizeTopTemp;
                float minLeft = tileSizeTop;
                float wid = tileSizeBottom;
                float hit = tileSizeBottomTemp;

                // Tile corners are truncated to whole pixels before rotation.
                pTranslatedVertices[idxV].X = (int)tileSizeTop;
                pTranslatedVertices[idxV++].Y = (int)tileSizeTopTemp;
                pTranslatedVertices[idxV].X = (int)wid;
                pTranslatedVertices[idxV++].Y = (int)minBottom;
                pTranslatedVertices[idxV].X = (int)wid;
                pTranslatedVertices[idxV++].Y = (int)hit;
                pTranslatedVertices[idxV].X = (int)minLeft;
                pTranslatedVertices[idxV++].Y = (int)tileSizeBottomTemp;

                // Triangles are placed to previously calculated vertexes.
                ttvQuads[idxTexQuad++] = new tavtq(-1f, -1f, 0f, 1f, n, tileTexCoordAddX, tileTexCoordAddY);
                ttvQuads[idxTexQuad++] = new tavtq(-1f, -1f, 0f, 1f, n, tileTexCoordWid, tileTexCoordAddY);
                ttvQuads[idxTexQuad++] = new tavtq(-1f, -1f, 0f, 1f, n, tileTexCoordAddX, tileTexCoordHit);
                ttvQuads[idxTexQuad++] = new tavtq(-1f, -1f, 0f, 1f, n, tileTexCoordAddX, tileTexCoordHit);
                ttvQuads[idxTexQuad++] = new tavtq(-1f, -1f, 0f, 1f, n, tileTexCoordWid, tileTexCoordAddY);
                ttvQuads[idxTexQuad++] = new tavtq(-1f, -1f, 0f, 1f, n, tileTexCoordWid, tileTexCoordHit);
              }
            }
            // Rotate around the image center.
            SharpDX.Matrix rotationMatrix3 = SharpDX.Matrix.RotationZ(fRotator) *
              SharpDX.Matrix.Translation(imageCenter.X, imageCenter.Y, 0);
            SharpDX.Vector2.TransformCoordinate(pTranslatedVertices, ref rotationMatrix3, pTranslatedVertices);     // Apply rotation to all corners of tiles!

            idxTexQuad = 0;
            // Copies the rotated corners into the list in that same 0, 1, 3, 3, 1, 2 order, so
            // positions match the texture coordinates set above.
            for (int iQuad = 0; iQuad < quadMax; iQuad++)
            {
              ttvQuads[idxTexQuad].rbejo = pTranslatedVertices[iQuad * 4].X;
              ttvQuads[idxTexQuad++].rbejp = pTranslatedVertices[iQuad * 4].Y;
              ttvQuads[idxTexQuad].rbejo = pTranslatedVertices[iQuad * 4 + 1].X;
              ttvQuads[idxTexQuad++].rbejp = pTranslatedVertices[iQuad * 4 + 1].Y;
              ttvQuads[idxTexQuad].rbejo = pTranslatedVertices[iQuad * 4 + 3].X;
              ttvQuads[idxTexQuad++].rbejp = pTranslatedVertices[iQuad * 4 + 3].Y;

              ttvQuads[idxTexQuad].rbejo = pTranslatedVertices[iQuad * 4 + 3].X;
              ttvQuads[idxTexQuad++].rbejp = pTranslatedVertices[iQuad * 4 + 3].Y;
              ttvQuads[idxTexQuad].rbejo = pTranslatedVertices[iQuad * 4 + 1].X;
              ttvQuads[idxTexQuad++].rbejp = pTranslatedVertices[iQuad * 4 + 1].Y;
              ttvQuads[idxTexQuad].rbejo = pTranslatedVertices[iQuad * 4 + 2].X;
              ttvQuads[idxTexQuad++].rbejp = pTranslatedVertices[iQuad * 4 + 2].Y;
            }
            rbeph.DrawUserPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleList, ttvQuads.Length / 3, ttvQuads);
          }
          else
          {
            // Without rotation, drawing is clipped to the image rectangle, which starts one pixel
            // up and left of the anchored position. The rectangle is intersected with the current
            // clip rectangle if one is set, and the current one is restored afterwards.
            float centerLeft = (int)(centerX + avwyi.X);
            float centerTop = (int)(centerY + avwyi.Y);
            ElvaRo.RenderingDefinitions.RectangleRD rectOrig = rbhmu();
            ElvaRo.RenderingDefinitions.RectangleRD vwpr = new RenderingDefinitions.RectangleRD((int)(centerX + avwyi.X - 1), (int)(centerY + avwyi.Y - 1), (int)avwyj.Width, (int)avwyj.Height);
            if (rectOrig != RenderingDefinitions.RectangleRD.Empty)
              vwpr.rbgwu(rectOrig);

            // If the clip rectangle is empty, nothing is drawn.
            if (vwpr != RenderingDefinitions.RectangleRD.Empty)
            {
              rbhmv(vwpr);

              // With rbemv, the whole area is one quad whose texture coordinates run up to columns
              // and rows, and Wrap addressing repeats the tile. Example: 3 columns give u from 0
              // to 3. An area narrower than one tile stops at the covered fraction.
              if (rbemv)
              {
                // With wrapping, this intelligent redundancy-limiting algorithm is not necessary.
                ttvQuads = new tavtq[6];
                var centerLeftInvalid = centerLeft + columns * texTileSizeX - 0.5f;
                var centerTopInvalid = centerTop + rows * texTileSizeY - 0.5f;

                float maxUCoord = columns;
                float maxVCoord = rows;
                if (avwyj.Width < texTileSizeX)
                {
                  maxUCoord = avwyj.Width / texTileSizeX;
                  centerLeftInvalid = centerLeft + avwyj.Width;
                }
                if (avwyj.Height < texTileSizeY)
                {
                  maxVCoord = avwyj.Height / texTileSizeY;
                  centerTopInvalid= centerTop + avwyj.Height;
                }
                ttvQuads[0].rbejo = centerLeft;
                ttvQuads[0].rbejp = centerTop;
                ttvQuads[0].rbfbs = 0f;
                ttvQuads[0].rbfbt = 0f;
                ttvQuads[0].Color = n;
                ttvQuads[1].rbejo = centerLeftInvalid;
                ttvQuads[1].rbejp = centerTop;
                ttvQuads[1].rbfbs = maxUCoord;
                ttvQuads[1].rbfbt = 0f;
                ttvQuads[1].Color = n;
                ttvQuads[2].rbejo = centerLeftInvalid;
                ttvQuads[2].rbejp = centerTopInvalid;
                ttvQuads[2].rbfbs = maxUCoord;
                ttvQuads[2].rbfbt = maxVCoord;
                ttvQuads[2].Color = n;
                ttvQuads[3].rbejo = centerLeft;
                ttvQuads[3].rbejp = centerTop;
                ttvQuads[3].rbfbs = 0f;
                ttvQuads[3].rbfbt = 0f;
                ttvQuads[3].Color = n;
                ttvQuads[4].rbejo = centerLeftInvalid;
                ttvQuads[4].rbejp = centerTopInvalid;
                ttvQuads[4].rbfbs = maxUCoord;
                ttvQuads[4].rbfbt = maxVCoord;
                ttvQuads[4].Color = n;
                ttvQuads[5].rbejo = centerLeft;
                ttvQuads[5].rbejp = centerTopInvalid;
                ttvQuads[5].rbfbs = 0f;
                ttvQuads[5].rbfbt = maxVCoord;
                ttvQuads[5].Color = n;

                rbeph.SetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressU, SharpDX.Direct3D9.TextureAddress.Wrap);
                rbeph.SetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressV, SharpDX.Direct3D9.TextureAddress.Wrap);
                rbeph.DrawUserPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleList, ttvQuads.Length / 3, ttvQuads);
              }
              else
              {
                // Bitmap is modeled as an image of tiles, each drawn as its own quad.
                float centerLeft2 = (int)(centerX + avwyi.X) - 0.5f;
                float centerTop2 = (int)(centerY + avwyi.Y) - 0.5f;

                ttvQuads = new tavtq[4];
                primitives = 2;
                columns = (int)Math.Ceiling((double)fW / (double)avwym);
                rows = (int)Math.Ceiling((double)fH / (double)avwyn);
                ttvQuads = new tavtq[4];
                for (int i = 0; i < 4; i++)
                {
                  ttvQuads[i].Color = n;
                  ttvQuads[i].rbfby = 1.0f;
                  ttvQuads[i].rbfbg = 0.0f;
                }

                // Prepare relative constants for tile stretching, based on full screen filling. 
                float texTileAddX=1f;
                float texTileAddY=1f;
                // When rbenz is set, rbidn supplies the texture extent of each tile; otherwise
                // every tile samples 0 to 1.
                if (rbenz)
                {
                  // Transform relative executed texture stretching by provided X and Y direction filled screen.
                  rbidn(avwym, avwyn, out texTileAddX, out texTileAddY);
                }
                ttvQuads[0].rbfbs = 0f;
                ttvQuads[0].rbfbt = 0f;
                ttvQuads[1].rbfbs = texTileAddX;
                ttvQuads[1].rbfbt = 0f;
                ttvQuads[2].rbfbs = 0f;
                ttvQuads[2].rbfbt = texTileAddY;
                ttvQuads[3].rbfbs = texTileAddX;
                ttvQuads[3].rbfbt = texTileAddY;
                float originColumnLeft = centerLeft2;
                // Columns advance by avwym pixels and rows by avwyn. Example: tile 100 from -0.5
                // puts columns at -0.5, 99.5, 199.5.
                for (int u = 0; u < columns; u++)
                {
                  float originColumnRight = originColumnLeft + avwym;
                  ttvQuads[0].rbejo = originColumnLeft;
                  ttvQuads[1].rbejo = originColumnRight;
                  ttvQuads[2].rbejo = originColumnLeft;
                  ttvQuads[3].rbejo = originColumnRight;
                  float originRowTop = centerTop2;
                  for (int v = 0; v < rows; v++)
                  {
                    float originRowBottom = originRowTop + avwyn;
                    ttvQuads[0].rbejp = originRowTop;
                    ttvQuads[1].rbejp = originRowTop;
                    ttvQuads[2].rbejp = originRowBottom;
                    ttvQuads[3].rbejp = originRowBottom;
                    rbeph.DrawUserPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, primitives, ttvQuads);
                    originRowTop += avwyn;
                  }
                  originColumnLeft += avwym;
                }
              }
              rbhmv(rectOrig);
            }
          }
          // Addressing is restored to the saved values only when rbepi was set at the start.
          if (rbepi)
          {
            // Restore texture addressing.
            rbeph.SetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressU, textureU);
            rbeph.SetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressV, textureV);
          }
          break;
        // Stretches the image over its full size. rbhni adjusts the texture range from the size
        // and from rbiil and rbiim.
        case tavwc.rbgts:
          float outputXfw = fW;
          float outputYfw = fH;
          SharpDX.Vector2[] v3 = new SharpDX.Vector2[4];
          v3[0].X = -avwyh.X * outputXfw;
          v3[0].Y = -avwyh.Y * outputYfw;
          v3[1].X = (1 - avwyh.X) * outputXfw;
          v3[1].Y = -avwyh.Y * outputYfw;
          v3[2].X = (1 - avwyh.X) * outputXfw;
          v3[2].Y = (1 - avwyh.Y) * outputYfw;
          v3[3].X = -avwyh.X * outputXfw;
          v3[3].Y = (1 - avwyh.Y) * outputYfw;
          float minU3 = 0f;
          float minV3 = 0f;
          float maxU3 = texture.rbiij;
          float maxV3 = texture.rbiik;
          ElvaRo.RenderingEngine.RenderingEngineBase.rbhni(fW, fH, ref minU3, ref minV3, ref maxU3, ref maxV3, texture.rbiil, texture.rbiim);
          var textureU4 = SharpDX.Direct3D9.TextureAddress.Wrap;
          var textureV4 = SharpDX.Direct3D9.TextureAddress.Wrap;
          int bStretchBitmap1 = 0;
          if (rbepi)
          {
            // Remember current texture addressing.
            textureU4 = (SharpDX.Direct3D9.TextureAddress)rbeph.GetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressU);
            textureV4 = (SharpDX.Direct3D9.TextureAddress)rbeph.GetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressV);
          }
          SharpDX.Matrix rotationMatrix4 = SharpDX.Matrix.RotationZ(fRotator) *
            SharpDX.Matrix.Translation(imageCenter.X, imageCenter.Y, 0);
          SharpDX.Vector2.TransformCoordinate(v3, ref rotationMatrix4, v3);     // Apply rotation to all corners of image.
          primitives = 2;
          ttvQuads = new tavtq[4];
          ttvQuads[0] = new tavtq(v3[3].X, v3[3].Y, 0f, 1f, n, minU3, maxV3);
          ttvQuads[1] = new tavtq(v3[0].X, v3[0].Y, 0f, 1f, n, minU3, minV3);
          ttvQuads[2] = new tavtq(v3[2].X, v3[2].Y, 0f, 1f, n, maxU3, maxV3);
          ttvQuads[3] = new tavtq(v3[1].X, v3[1].Y, 0f, 1f, n, maxU3, minV3);
          rbeph.DrawUserPrimitives(SharpDX.Direct3D9.PrimitiveType.TriangleStrip, primitives, ttvQuads);
          if (bStretchBitmap1==1)
          {
            // Restore texture addressing.
            rbeph.SetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressU, textureU4);
            rbeph.SetSamplerState(0, SharpDX.Direct3D9.SamplerState.AddressV, textureV4);
          }
          break;
      }
      // Setting VertexFormat replaces the vertex declaration, so rbeof is put back and stage 0 is
      // unbound.
      rbeph.VertexDeclaration = rbeof;
      rbeph.SetTexture(0, null);
      return bReturn;
    }

    #endregion

  }
}
