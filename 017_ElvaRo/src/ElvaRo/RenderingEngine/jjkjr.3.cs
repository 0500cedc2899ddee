/*
 * Draws one jjkjn record on the Direct3D9 device held in mtqfk. mtqhz switches on the record's
 * mode value, then picks the first vertex array that has enough elements, in a fixed order, and
 * sets a matching vertex format and declaration before drawing. Data reaches the device as indexed
 * user primitives with 16-bit (mtqae) or 32-bit (mtqaf) indices, through the helper mtqii, or, for
 * the two line-transform modes, through the line object mtqfd using the matrix from mtqic. When
 * the record's mtqbd flag is set, the draw is wrapped in a closure and passed to mtqia, which
 * repeats it once per entry of mtqba with its own matrix. mtqib copies an array into a vertex
 * buffer, recreating the buffer whenever its byte size changes, and feeds the instanced point
 * path.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using SharpDX.DirectWrite;
using val = SharpDX.Direct3D9;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Mathematics.Interop;
using System.Security.Authentication;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace ElvaRo.RenderingEngine
{
	/// <summary>
	/// DirectX9 Rendering engine for LanneRen.
	/// </summary>
  internal partial class jjkjr : RenderingEngineBase
  {
    /// <summary>
    /// Within each mode, 16-bit indices in mtqae take precedence over 32-bit indices in mtqaf,
    /// which take precedence over non-indexed drawing. The first vertex array that passes its
    /// length check decides the format and declaration. updateBuffer reaches mtqii only on some
    /// non-indexed paths; other paths pass a fixed true or false. A record whose arrays match no
    /// branch of its mode draws nothing.
    /// </summary>
    void mtqhz(jjkjn drawData, bool updateBuffer = true)
    {
      // Without a device there is nothing to set state on, so the record is skipped rather than
      // failing on the first property access.
      if (mtqfk == null)
      {
        return;
      }
      switch (drawData.mtqam)
      {
        case jjkmv.mtqbv:
          if (drawData.mtqae != null)
          {
            // More than two vertices are required, the fewest that form a triangle; a shorter or
            // null array falls through to the next vertex array in the chain.
            if (drawData.mtqan != null && drawData.mtqan.Length > 2)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqen;
              // The primitive count is the index count divided by three with integer division, so
              // 10 indices give 3 and the remainder is dropped.
              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.TriangleStrip, 0, drawData.mtqan.Length, drawData.mtqae.Length / 3, drawData.mtqae, val.Format.Index16, drawData.mtqan);
            }
            else if (drawData.mtqap != null && 2 < drawData.mtqap.Length)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqeq;
              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.TriangleStrip, 0, drawData.mtqap.Length, drawData.mtqae.Length / 3, drawData.mtqae, val.Format.Index16, drawData.mtqap);
            }
          }
          else if (drawData.mtqaf != null)
          {
            if (drawData.mtqan != null && drawData.mtqan.Length > 2)
            {
              var posLen = drawData.mtqan.Length;
              var idxLen = drawData.mtqaf.Length;
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqen;

              // Wrapping the draw lets it run either once here or repeatedly inside mtqia, once
              // per instance position, with the same state already set.
              var call = new System.Action(() =>
              {
                mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.TriangleList, 0, drawData.mtqan.Length, drawData.mtqaf.Length / 3, drawData.mtqaf, val.Format.Index32, drawData.mtqan);
              });

              // mtqbd selects per-instance drawing; without it the closure runs once with whatever
              // transform is already in place.
              if (drawData.mtqbd)
              {
                mtqia(drawData, call);
              }
              else call();
            }
            else if (drawData.mtqap != null && 2 < drawData.mtqap.Length)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqeq;
              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.TriangleStrip, 0, drawData.mtqap.Length, drawData.mtqaf.Length / 3, drawData.mtqaf, val.Format.Index32, drawData.mtqap);
            }
            else if (drawData.mtqar != null && 2 < drawData.mtqar.Length)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqeo;
              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.TriangleStrip, 0, drawData.mtqar.Length, drawData.mtqaf.Length / 3, drawData.mtqaf, val.Format.Index32, drawData.mtqar);
            }
          }
          else
          {
            if (drawData.mtqan != null && drawData.mtqan.Length > 2)
            {
              // The current format and declaration are captured so they can be put back after
              // mtqii, leaving later draws with the state they had before this one.
              var curVertDecl = mtqfk.VertexDeclaration;
              var curVertFormat = mtqfk.VertexFormat;
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqen;

              this.mtqii<jjkke>(val.PrimitiveType.TriangleStrip, drawData.mtqan, updateBuffer);

              mtqfk.VertexFormat = curVertFormat;
              mtqfk.VertexDeclaration = curVertDecl;
            }
            else if (drawData.mtqao != null && drawData.mtqao.Length > 2)
            {
              var curVertDecl = mtqfk.VertexDeclaration;
              var curVertFormat = mtqfk.VertexFormat;
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqep;
              this.mtqii<jjkka>(val.PrimitiveType.TriangleStrip, drawData.mtqao, updateBuffer);

              mtqfk.VertexFormat = curVertFormat;
              mtqfk.VertexDeclaration = curVertDecl;
            }
            else if (drawData.mtqax != null && drawData.mtqax.Length != 0)
            {
              var curVertDecl = mtqfk.VertexDeclaration;
              var curVertFormat = mtqfk.VertexFormat;
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqev;

              // mudvy is called with 0 and mtqah before the closure is built, so its effect
              // applies to every instance when mtqbd sends the draw through mtqia.
              this.mudvy(0, drawData.mtqah);

              var call = new System.Action(() =>
              {
                mudwj(val.PrimitiveType.TriangleList, 0, 0, drawData.mtqax.Length, 0, drawData.mtqax.Length / 3, drawData.mqps1);
              });

              if (drawData.mtqbd)
              {
                mtqia(drawData, call);
              }
              else call();

              mtqfk.VertexFormat = curVertFormat;
              mtqfk.VertexDeclaration = curVertDecl;
            }
            else if (drawData.mtqaq != null && drawData.mtqaq.Length > 2)
            {
              // This branch does not capture and restore the previous format and declaration the
              // way the branches above do, so the textured state stays set after the draw.
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Texture1;
              mtqfk.VertexDeclaration = mtqes;

              // The textured array is sent with a fixed false here, whatever updateBuffer the
              // caller passed.
              this.mtqii<jjkkg>(val.PrimitiveType.TriangleStrip, drawData.mtqaq, false);
            }
          }
          break;
        // Follows the same index-width precedence as the mode above. Most branches here draw
        // triangle lists, and the non-indexed chain tests mtqax, mtqaq and then mtqao.
        case jjkmv.mtqbt:
          if (drawData.mtqae != null)
          {
            if (drawData.mtqan != null && drawData.mtqan.Length > 2)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqen;
              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.TriangleList, 0, drawData.mtqan.Length, drawData.mtqae.Length / 3, drawData.mtqae, val.Format.Index16, drawData.mtqan);
            }
            else if (drawData.mtqap != null && 2 < drawData.mtqap.Length)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqeq;
              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.TriangleList, 0, drawData.mtqap.Length, drawData.mtqae.Length / 3, drawData.mtqae, val.Format.Index16, drawData.mtqap);
            }
          }
          else if (drawData.mtqaf != null)
          {
            if (drawData.mtqan != null && drawData.mtqan.Length > 2)
            {
              var posLen = drawData.mtqan.Length;
              var idxLen = drawData.mtqaf.Length;

              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqen;

              var call = new System.Action(() =>
              {
                // posLen and idxLen are read once before the closure exists, so every repeat
                // inside mtqia uses the counts taken at that moment.
                mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.TriangleStrip, 0, posLen, idxLen / 3, drawData.mtqaf, val.Format.Index32, drawData.mtqan);
              });
              if (drawData.mtqbd)
              {
                mtqia(drawData, call);
              }
              else call();
            }
            else if (drawData.mtqap != null && 2 < drawData.mtqap.Length)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqeq;

              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.TriangleList, 0, drawData.mtqap.Length, drawData.mtqaf.Length / 3, drawData.mtqaf, val.Format.Index32, drawData.mtqap);
            }
            else if (drawData.mtqar != null && 2 < drawData.mtqar.Length)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqeo;

              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.TriangleList, 0, drawData.mtqar.Length, drawData.mtqaf.Length / 3, drawData.mtqaf, val.Format.Index32, drawData.mtqar);
            }
          }
          else
          {

            if (drawData.mtqan != null && drawData.mtqan.Length > 2)
            {
              var curVertDecl = mtqfk.VertexDeclaration;
              var curVertFormat = mtqfk.VertexFormat;
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse | val.VertexFormat.Texture1;

              mtqfk.VertexDeclaration = mtqeu;

              this.mtqii<jjkke>(val.PrimitiveType.TriangleList, drawData.mtqan, updateBuffer);

              mtqfk.VertexFormat = curVertFormat;
              mtqfk.VertexDeclaration = curVertDecl;
            }
            else if (drawData.mtqax != null && drawData.mtqax.Length != 0)
            {
              var curVertDecl = mtqfk.VertexDeclaration;
              var curVertFormat = mtqfk.VertexFormat;

              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse | val.VertexFormat.Texture1;

              mtqfk.VertexDeclaration = mtqev;

              this.mudvy(0, drawData.mtqah);

              var call = new System.Action(() =>
              {
                mudwj(val.PrimitiveType.TriangleStrip, 0, 0, drawData.mtqax.Length, 0, drawData.mtqax.Length / 3, drawData.mqps1);
              });

              if (drawData.mtqbd)
              {
                mtqia(drawData, call);
              }
              else call();

              mtqfk.VertexFormat = curVertFormat;
              mtqfk.VertexDeclaration = curVertDecl;
            }
            else if (drawData.mtqaq != null && drawData.mtqaq.Length > 2)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Texture1;
              mtqfk.VertexDeclaration = mtqes;

              this.mtqii<jjkkg>(val.PrimitiveType.TriangleList, drawData.mtqaq, false);
            }
            else if (drawData.mtqao != null && 2 < drawData.mtqao.Length)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqep;

              var call = new System.Action(() =>
              {
                // mudwh gets only a start of 0 and a count of mtqao.Length / 3, so 9 vertices give
                // a count of 3.
                mudwh(val.PrimitiveType.TriangleStrip, 0, drawData.mtqao.Length / 3);
              });

              if (drawData.mtqbd)
              {
                mtqia(drawData, call);
              }
              else call();
            }
          }
          break;
        case jjkmv.mtqbu: // Quads...
          // Only mtqar feeds this mode. Whichever index width is present, the data is drawn as a
          // triangle list, three indices per triangle.
          if (drawData.mtqae != null)
          {
            if (drawData.mtqar != null && drawData.mtqar.Length > 2)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqeo;
              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.TriangleList, 0, drawData.mtqar.Length, drawData.mtqae.Length / 3, drawData.mtqae, val.Format.Index16, drawData.mtqar);
            }
          }
          else if (drawData.mtqaf != null)
          {
            if (drawData.mtqar != null && drawData.mtqar.Length > 2)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqeo;
              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.TriangleList, 0, drawData.mtqar.Length, drawData.mtqaf.Length / 3, drawData.mtqaf, val.Format.Index32, drawData.mtqar);
            }
          }
          else
          {
            if (drawData.mtqar != null && drawData.mtqar.Length > 2)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Diffuse;
              mtqfk.VertexDeclaration = mtqeo;
              // Non-indexed quads pass a fixed true instead of updateBuffer.
              this.mtqii<jjkkf>(val.PrimitiveType.TriangleList, drawData.mtqar, true);
            }
          }
          break;
        case jjkmv.mtqbw: // Quad strip...
          // Has the same shape as the quad mode above, but uses the textured array mtqaq with
          // declaration mtqes.
          if (drawData.mtqae != null)
          {
            if (drawData.mtqaq != null && drawData.mtqaq.Length > 2)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Texture1;
              mtqfk.VertexDeclaration = mtqes;
              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.TriangleList, 0, drawData.mtqaq.Length, drawData.mtqae.Length / 3, drawData.mtqae, val.Format.Index16, drawData.mtqaq);
            }
          }
          else if (drawData.mtqaf != null)
          {
            if (drawData.mtqaq != null && drawData.mtqaq.Length > 2)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Texture1;
              mtqfk.VertexDeclaration = mtqes;
              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.TriangleList, 0, drawData.mtqaq.Length, drawData.mtqaf.Length / 3, drawData.mtqaf, val.Format.Index32, drawData.mtqaq);
            }
          }
          else
          {
            if (drawData.mtqaq != null && drawData.mtqaq.Length > 2)
            {
              mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Normal | val.VertexFormat.Texture1;
              mtqfk.VertexDeclaration = mtqes;
              this.mtqii<jjkkg>(val.PrimitiveType.TriangleList, drawData.mtqaq, true);
            }
          }
          break;
        case jjkmv.mtqbp: // Lines.
          // Lighting is turned off for the whole case and back on at its end, so every line
          // branch, including one that draws nothing, leaves lighting enabled.
          mtqfk.SetRenderState(val.RenderState.Lighting, false);
          if (drawData.mtqan != null && drawData.mtqan.Length > 2)
          {
            mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse | val.VertexFormat.Texture1;
            mtqfk.VertexDeclaration = mtqeu;
            this.mtqii<jjkke>(val.PrimitiveType.LineList, drawData.mtqan, updateBuffer);
          }
          else if (drawData.mtqae != null)
          {
            mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse;
            mtqfk.VertexDeclaration = mtqep;
            if (drawData.mtqao != null && drawData.mtqao.Length > 2)
            {
              // Line lists use two indices per segment, so the count is the index count halved: 8
              // indices give 4 lines.
              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.LineList, 0, drawData.mtqao.Length, drawData.mtqae.Length / 2, drawData.mtqae, val.Format.Index16, drawData.mtqao);
            }
          }
          else if (drawData.mtqaf != null)
          {
            mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse;
            mtqfk.VertexDeclaration = mtqep;
            if (drawData.mtqao != null && drawData.mtqao.Length > 2)
            {
              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.LineList, 0, drawData.mtqao.Length, drawData.mtqaf.Length / 2, drawData.mtqaf, val.Format.Index32, drawData.mtqao);
            }
          }
          else if (drawData.mtqao != null && drawData.mtqao.Length > 1)
          {
            mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse;
            mtqfk.VertexDeclaration = mtqep;

            var call = new System.Action(() =>
            {
              var cnt = drawData.mtqao.Length / 2;
              mudwh(val.PrimitiveType.LineList, 0, cnt);
            });
            if (drawData.mtqbd)
            {
              mtqia(drawData, call);
            }
            else call();
          }
          else if (drawData.mtqap != null && 1 < drawData.mtqap.Length)
          {
            mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse;
            mtqfk.VertexDeclaration = mtqeq;
            this.mtqii<jjkkb>(val.PrimitiveType.LineList, drawData.mtqap, updateBuffer);
          }
          mtqfk.SetRenderState(val.RenderState.Lighting, true);
          break;
        case jjkmv.mtqbq: // Line strips.
          // Format, declaration and lighting are set before the length check, so format and
          // declaration stay changed even when fewer than two vertices are present.
          mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse;
          mtqfk.VertexDeclaration = mtqep;
          mtqfk.SetRenderState(val.RenderState.Lighting, false);
          if (drawData.mtqao != null && drawData.mtqao.Length > 1)
          {
            this.mtqii<jjkka>(val.PrimitiveType.LineStrip, drawData.mtqao, true);
          }
          mtqfk.SetRenderState(val.RenderState.Lighting, true);
          break;
        case jjkmv.mtqbr: // Line strip transform.
          // mtqay holds endpoint pairs. Each loop step copies one pair into pPoints and draws it
          // as a separate transformed line, so pairs are never joined.
          if (drawData.mtqay != null)
          {
            int count = drawData.mtqay.Length;
            mtqfd.Width = drawData.mtqaa;
            // unchecked keeps the bit layout of mtqab when it does not fit in an int, instead of
            // raising an overflow in a checked build.
            mtqfd.Pattern = unchecked((int)drawData.mtqab);
            mtqfd.PatternScale = (float)drawData.mtrvl;
            // Antialiasing is on for every mtqac value except jjkmu.mudxg.
            mtqfd.Antialias = drawData.mtqac != jjkmu.mudxg;
            var color1f = drawData.mtqad;
            SharpDX.Vector3[] pPoints = new SharpDX.Vector3[2];
            mtqfd.Begin();
            // The colour is copied field by field into the BGRA struct that the line object's draw
            // call takes.
            RawColorBGRA dColor;
            dColor.A = color1f.A;
            dColor.B = color1f.B;
            dColor.G = color1f.G;
            dColor.R = color1f.R;
            // The matrix depends only on the camera product and the margins, so it is computed
            // once and shared by every pair.
            var im = mtqic();
            // Each step consumes two points: for 6 points, i takes 0, 2 and 4, giving three
            // segments.
            for (int i = 0; i < count; i += 2)
            {
              pPoints[0] = drawData.mtqay[i];
              pPoints[1] = drawData.mtqay[i + 1];
              mtqfd.DrawTransform<SharpDX.Vector3>(pPoints, im, dColor);
            }
            mtqfd.End();
          }
          break;
        // Draws the mtqap array with lighting off. The indexed paths need more than two vertices,
        // while the non-indexed path accepts two.
        case jjkmv.mtsjv:
          mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse;
          mtqfk.VertexDeclaration = mtqeq;
          mtqfk.SetRenderState(val.RenderState.Lighting, false);
          if (drawData.mtqae != null)
          {
            if (drawData.mtqap != null && drawData.mtqap.Length > 2)
            {
              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.LineList, 0, drawData.mtqap.Length, drawData.mtqae.Length / 2, drawData.mtqae, val.Format.Index16, drawData.mtqap);
            }
          }
          else if (drawData.mtqaf != null)
          {
            if (drawData.mtqap != null && drawData.mtqap.Length > 2)
            {
              mtqfk.DrawIndexedUserPrimitives(val.PrimitiveType.LineList, 0, drawData.mtqap.Length, drawData.mtqaf.Length / 2, drawData.mtqaf, val.Format.Index32, drawData.mtqap);
            }
          }
          else if (drawData.mtqap != null && drawData.mtqap.Length > 1)
          {
            this.mtqii<jjkkb>(val.PrimitiveType.LineList, drawData.mtqap, true);
          }
          mtqfk.SetRenderState(val.RenderState.Lighting, true);
          break;
        // Unlike the paired loop in the transform mode, the whole mtqay array goes to one
        // DrawTransform call between Begin and End, so its points are joined as one strip.
        case jjkmv.mtqbs:// LineInstanced
          if (drawData.mtqay != null && drawData.mtqay.Length > 1)
          {
            mtqfd.Width = drawData.mtqaa;
            mtqfd.Pattern = unchecked((int)drawData.mtqab);
            mtqfd.PatternScale = (float)drawData.mtrvl;
            mtqfd.Antialias = drawData.mtqac != jjkmu.mudxg;
            var col = drawData.mtqad;
            RawColorBGRA dColor;
            dColor.A = col.A;
            dColor.B = col.B;
            dColor.G = col.G;
            dColor.R = col.R;
            mtqfd.Begin();
            var im = mtqic();
            mtqfd.DrawTransform<SharpDX.Vector3>(drawData.mtqay, (RawMatrix)im, dColor);
            mtqfd.End();
          }
          break;
        case jjkmv.mtqbx: // Points.
          mtqfk.SetRenderState(val.RenderState.Lighting, false);
          // With mtqas present, points are drawn as instanced quads. Stream 0 repeats a
          // four-vertex shape mtqbh times, and stream 1 advances once per instance through mtqav.
          if (drawData.mtqas != null)
          {
            // mttrl and mttrm act as dirty flags. Each buffer is refilled through mtqib only while
            // its flag is set, and the flag is then cleared, so unchanged data is not uploaded
            // again.
            if (drawData.mttrl)
            {
              this.mtqib(ref drawData.mtqaw, drawData.mtqas);
              drawData.mttrl = false;
            }
            if (drawData.mttrm)
            {
              this.mtqib(ref drawData.mtqav, drawData.mtqao);
              drawData.mttrm = false;
            }
            // The index buffer is built on first use and kept on the record. Its four indices
            // describe one quad as a triangle strip, stored as 32-bit or 16-bit depending on
            // mtqgj, before mudyy turns the record into mtqat.
            if (drawData.mtqat == null)
            {
              if (mtqgj == osffd.mtqlp)
              {
                drawData.mtqaf = new uint[] { (uint)0, 1, 2, 3 };
              }
              else
              {
                drawData.mtqae = new ushort[] { 0, 1, 2, 3 };
              }

              drawData.mtqat = this.mudyy(drawData.mtqat, drawData, true) as jjkjl;
            }

            mtqfk.Indices = drawData.mtqat;

            mtqfk.SetStreamSourceFrequency(0, drawData.mtqbh, val.StreamSource.IndexedData);
            // The 12-byte and 16-byte strides are the per-vertex size read from stream 0 and the
            // per-instance size read from stream 1.
            mtqfk.SetStreamSource(0, drawData.mtqaw, 0, 12);

            mtqfk.SetStreamSourceFrequency(1, 1, val.StreamSource.InstanceData);
            mtqfk.SetStreamSource(1, drawData.mtqav, 0, 16);

            mtqfk.VertexDeclaration = mtqet;
            // Four vertices and two strip triangles form the single quad that the frequency
            // settings repeat for each instance.
            mtqfk.DrawIndexedPrimitive(val.PrimitiveType.TriangleStrip, 0, 0, 4, 0, 2);

            // Both frequencies are reset so that later non-instanced draws on streams 0 and 1 are
            // not repeated or stepped per instance.
            mtqfk.ResetStreamSourceFrequency(0);
            mtqfk.ResetStreamSourceFrequency(1);

          }
          else
          {
            // Without mtqas, the mtqao array is drawn as a plain, non-instanced point list.
            mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse;
            mtqfk.VertexDeclaration = mtqep;
            this.mtqii<jjkka>(val.PrimitiveType.PointList, drawData.mtqao, true);
          }
          mtqfk.SetRenderState(val.RenderState.Lighting, true);
          break;
        // Draws mtqap as a non-indexed point list with lighting off; no stream frequency is set on
        // this path.
        case jjkmv.mtsjw:// PointInstanced
          mtqfk.SetRenderState(val.RenderState.Lighting, false);
          mtqfk.VertexFormat = val.VertexFormat.Position | val.VertexFormat.Diffuse;
          mtqfk.VertexDeclaration = mtqeq;
          this.mtqii<jjkkb>(val.PrimitiveType.PointList, drawData.mtqap, true);
          mtqfk.SetRenderState(val.RenderState.Lighting, true);
          break;
      }
    }
    /// <summary>
    /// Scale comes from mtqbb, else from mtqaz with Z fixed at 1, else from the record's own
    /// factors alone. Each matrix is scale times translation times the camera product, so scaling
    /// happens about the local origin before the move: with mtqba[i] at (5,0,0) and scale 2, the
    /// local point (1,0,0) lands at (7,0,0).
    /// </summary>
    void mtqia(jjkjn drawData, System.Action draw)
    {
      // The camera product is taken once before the loop and shared by every instance.
      var projView = mtqcl * mtqcm;
      // mttty is saved here and written back after the loop, so whatever the calls inside the loop
      // do to it does not outlast this method.
      var __old = mttty;

      for (int i = 0; i < drawData.mtqba.Length; i++)
      {
        SharpDX.Matrix ttt;
        if (drawData.mtqbb != null)
        {
          // The record factors mtpyq, mtpyr and mtpys multiply the per-instance scale, so an
          // instance X of 2 with mtpyq of 3 gives 6 on that axis.
          ttt = SharpDX.Matrix.Scaling(drawData.mtqbb[i].X * drawData.mtpyq, drawData.mtqbb[i].Y * drawData.mtpyr, drawData.mtqbb[i].Z * drawData.mtpys);
        }
        else if (drawData.mtqaz != null)
        {
          ttt = SharpDX.Matrix.Scaling(drawData.mtqaz[i].X * drawData.mtpyq, drawData.mtqaz[i].Y * drawData.mtpyr, 1);
        }
        else
        {
          ttt = SharpDX.Matrix.Scaling(drawData.mtpyq, drawData.mtpyr, drawData.mtpys);
        }

        var r = ttt
          * SharpDX.Matrix.Translation(new SharpDX.Vector3(drawData.mtqba[i].X, drawData.mtqba[i].Y, drawData.mtqba[i].Z))
         * projView
         ;
        // The combined matrix goes to mudvr under the name returned by jjkxj.mudtt(1451), and
        // mudvs follows before each draw.
        mudvr(jjkxj.mudtt(1451), r);
        mudvs();
        // With mtqbc set, every vertex of the first non-null array among mtqan, mtqao and mtqax
        // gets this instance's mtpzj value before the draw. The values stay in the arrays
        // afterwards, so the last instance's value remains.
        if (drawData.mtqbc != null)
        {
          if (drawData.mtqan != null)
            for (int i1 = 0; i1 < drawData.mtqan.Length; i1++)
            {
              drawData.mtqan[i1].mtpzj = drawData.mtqbc[i];
            }
          else if (drawData.mtqao != null)
            for (int i1 = 0; i1 < drawData.mtqao.Length; i1++)
            {
              drawData.mtqao[i1].mtpzj = drawData.mtqbc[i];
            }
          else if (drawData.mtqax != null)
            for (int i1 = 0; i1 < drawData.mtqax.Length; i1++)
            {
              drawData.mtqax[i1].mtpzj = drawData.mtqbc[i];
            }
        }
        draw();
      }

      mttty = __old;
    }
    /// <summary>
    /// Null or empty data leaves the buffer as it is. buffer is passed by ref so the caller's field
    /// sees a replacement.
    /// </summary>
    void mtqib<T>(ref jjkjk buffer, T[] data) where T : struct
    {
      if (data == null || data.Length == 0) return;

      var needed = data.Length * Marshal.SizeOf(data[0]);
      // The needed size is the element count times the marshalled size of one element: 100
      // elements of 16 bytes need 1600 bytes, so a 1200-byte buffer is released through mtqit and
      // replaced.
      if (buffer != null && buffer.Description.SizeInBytes != needed)
      {
        mtqit(buffer);
        buffer = null;
      }


      if (buffer == null)
      {
        // A new buffer is write-only in the default pool, sized exactly to needed, so the next
        // call with the same byte size reuses it.
        buffer =
          new jjkjk(this, mtqfk, needed, val.Usage.WriteOnly, val.VertexFormat.Position | val.VertexFormat.Diffuse, val.Pool.Default);
        // The tag records the size, and mtqkb is given the new buffer right after creation.
        buffer.Tag = new jjkjy()
        {
          mtqrm = needed,
        };
        this.mtqkb(buffer);
      }

      // Discard replaces the whole contents without reading them back; Unlock runs inside the
      // using block, before the stream is disposed.
      using (var stream = buffer.Lock(0, needed, val.LockFlags.Discard))

      {
        stream.WriteRange(data);
        buffer.Unlock();
      }
    }

    /// <summary>
    /// Returns mtqcl * mtqcm unchanged when all four margins are zero. Otherwise the last row adds
    /// -2 * left / w to x and 2 * top / h to y after the camera transform.
    /// </summary>
    SharpDX.Matrix mtqic()
    {
      var projView = mtqcl * mtqcm;
      if (m_iMarginLeft != 0 || m_iMarginTop != 0 || m_iMarginRight != 0 || m_iMarginBottom != 0)
      {
        // w and h are the back-buffer size minus the margins. With a 1000-pixel width and
        // 100-pixel left and right margins, w is 800, and x moves by -2 * 100 / 800 = -0.25.
        float w = m_iBackBufferW - m_iMarginLeft - m_iMarginRight;
        float h = m_iBackBufferH - m_iMarginTop - m_iMarginBottom;

        projView *= new SharpDX.Matrix(
          1, 0, 0, 0,
          0, 1, 0, 0,
          0, 0, 1, 0,
          -2f * (float)(m_iMarginLeft) / w, 2f * (float)m_iMarginTop / h, 0, 1
          );

      }
      return projView;
    }
  }
}
