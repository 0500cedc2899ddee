/*
 * Renders the geometry held in a tavsq on the Direct3D 9 device rbeph. The primitive type comes
 * from its rbekj kind, the index width from whichever of the 16-bit rbekb or 32-bit rbekc index
 * arrays is set, and the vertex format and declaration from whichever vertex array is filled.
 * DrawPrimitivePrimary is the dispatcher; when a buffer's rbela flag is set, some branches wrap
 * their draw call in a closure that DrawInstanced replays once per instance with its own transform
 * and color. The rbelu kind instead uses hardware instancing and keeps its GPU vertex buffers
 * current through UpdateDimension, while rbelo and rbelp hand segments to the line object rbepa
 * with the margin-adjusted matrix from MatrixProjectionModelview.
 * DrawIndexedPrimitivesInstancedOrNot picks a declaration from the element type of its vertex
 * array and splits large triangle batches.
 */
using System;
using System.Runtime.InteropServices;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using PrimitiveType = SharpDX.Direct3D9.PrimitiveType;
using VertexDeclaration = SharpDX.Direct3D9.VertexDeclaration;
using VertexFormat = SharpDX.Direct3D9.VertexFormat;

internal partial class tavsu : ElvaRo.RenderingEngine.RenderingEngineBase
{
    /// <summary>
    /// Draws one tavsq according to its rbekj kind. Inside a branch the first vertex array that
    /// passes its test is drawn, so the order of the if tests is the priority order. A branch whose
    /// tests all fail draws nothing; it may still have toggled lighting, and in rbeln and LineValue
    /// it has already changed the format and declaration. isLightingEnabled is forwarded only to
    /// some rbesf calls: the others pass a fixed true or false, and the indexed device calls ignore
    /// it.
    /// </summary>
    private void DrawPrimitivePrimary(tavsq vertexBuffers, bool isLightingEnabled = true)
    {
        if (rbeph == null)
        {
            return;
        }

        switch (vertexBuffers.rbekj)
        {
            case tavvy.rbels:
            {
                // The 16-bit index array rbekb takes precedence over the 32-bit rbekc; only when
                // both are null are the vertices drawn unindexed through rbesf.
                if (vertexBuffers.rbekb != null)
                {
                    // A strip needs at least three vertices for its first triangle, hence the
                    // Length > 2 tests used throughout.
                    if ((vertexBuffers.rbekk != null) && (vertexBuffers.rbekk.Length > 2))
                    {
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
                        rbeph.VertexDeclaration = rbeok;
                        // A triangle strip of n indices yields n - 2 triangles, so 10 indices in
                        // rbekb draw 8 triangles; the vertex count passed is the whole rbekk
                        // array.
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.TriangleStrip, 0, vertexBuffers.rbekk.Length, vertexBuffers.rbekb.Length - 2, vertexBuffers.rbekb, Format.Index16, vertexBuffers.rbekk);
                        break;
                    }
                    if ((vertexBuffers.rbekm != null) && (2 < vertexBuffers.rbekm.Length))
                    {
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.TriangleStrip, 0, vertexBuffers.rbekm.Length, vertexBuffers.rbekb.Length - 2, vertexBuffers.rbekb, Format.Index16, vertexBuffers.rbekm);
                        break;
                    }
                }
                else if (vertexBuffers.rbekc != null)
                {
                    if ((vertexBuffers.rbekk != null) && (vertexBuffers.rbekk.Length > 2))
                    {
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
                        rbeph.VertexDeclaration = rbeok;
                        // Wrapping the call in a closure lets DrawInstanced set each instance's
                        // transform and color and then repeat the same draw. The non-instanced
                        // path invokes it once.
                        Action drawVertices = () => rbeph.DrawIndexedUserPrimitives(PrimitiveType.TriangleStrip, 0, vertexBuffers.rbekk.Length, vertexBuffers.rbekc.Length - 2, vertexBuffers.rbekc, Format.Index32, vertexBuffers.rbekk);

                        if (vertexBuffers.rbela)
                        {
                            DrawInstanced(vertexBuffers, drawVertices);
                        }
                        else
                        {
                            drawVertices();
                        }
                        break;
                    }
                    if ((vertexBuffers.rbekm != null) && (2 < vertexBuffers.rbekm.Length))
                    {
                        // Position and diffuse only, without normals, to match the rbekm vertices
                        // and the rbeon declaration.
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
                        rbeph.VertexDeclaration = rbeon;
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.TriangleStrip, 0, vertexBuffers.rbekm.Length, vertexBuffers.rbekc.Length - 2, vertexBuffers.rbekc, Format.Index32, vertexBuffers.rbekm);
                        break;
                    }
                    if ((vertexBuffers.rbeko != null) && (2 < vertexBuffers.rbeko.Length))
                    {
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
                        rbeph.VertexDeclaration = rbeol;
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.TriangleStrip, 0, vertexBuffers.rbeko.Length, vertexBuffers.rbekc.Length - 2, vertexBuffers.rbekc, Format.Index32, vertexBuffers.rbeko);
                        break;
                    }
                }
                else
                {
                    if ((vertexBuffers.rbekk != null) && (vertexBuffers.rbekk.Length > 2))
                    {
                        // The unindexed draws save the current format and declaration and put them
                        // back afterwards, so later draws are not left with rbeok.
                        VertexDeclaration oldDeclaration = rbeph.VertexDeclaration;
                        VertexFormat oldFormat = rbeph.VertexFormat;
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
                        rbeph.VertexDeclaration = rbeok;
                        // rbesf receives the primitive type and the vertex array and performs the
                        // unindexed draw, forwarding the caller's lighting choice.
                        rbesf(PrimitiveType.TriangleStrip, vertexBuffers.rbekk, isLightingEnabled);
                        rbeph.VertexFormat = oldFormat;
                        rbeph.VertexDeclaration = oldDeclaration;
                        break;
                    }
                    if ((vertexBuffers.rbekl != null) && (vertexBuffers.rbekl.Length > 2))
                    {
                        VertexDeclaration oldDeclaration2 = rbeph.VertexDeclaration;
                        VertexFormat oldFormat2 = rbeph.VertexFormat;
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
                        rbeph.VertexDeclaration = rbeom;
                        rbesf(PrimitiveType.TriangleStrip, vertexBuffers.rbekl, isLightingEnabled);
                        rbeph.VertexFormat = oldFormat2;
                        rbeph.VertexDeclaration = oldDeclaration2;
                        break;
                    }
                    // rbeku only has to be non-empty because its length is used just for the
                    // primitive count. DrawPrimitives reads vertices from the device's stream
                    // source, not from this array, and the call below is handed rbeke.
                    if ((vertexBuffers.rbeku != null) && (vertexBuffers.rbeku.Length != 0))
                    {
                        VertexDeclaration oldDeclaration = rbeph.VertexDeclaration;
                        VertexFormat oldFormat = rbeph.VertexFormat;
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
                        rbeph.VertexDeclaration = rbeos;
                        rbqyl(0, vertexBuffers.rbeke);

                        // The primitive count is the rbeku length divided by three, so 12 entries
                        // give 4 primitives; integer division drops a remainder of one or two
                        // entries.
                        Action drawVertices = () => rbeph.DrawPrimitives(PrimitiveType.TriangleStrip, 0, vertexBuffers.rbeku.Length / 3);
                        if (vertexBuffers.rbela)
                        {
                            DrawInstanced(vertexBuffers, drawVertices);
                        }
                        else
                        {
                            drawVertices();
                        }

                        rbeph.VertexFormat = oldFormat;
                        rbeph.VertexDeclaration = oldDeclaration;
                        break;
                    }
                    // Textured vertices with normals; lighting is passed as false here regardless
                    // of isLightingEnabled.
                    if ((vertexBuffers.rbekn != null) && (vertexBuffers.rbekn.Length > 2))
                    {
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Texture1;
                        rbeph.VertexDeclaration = rbeop;

                        rbesf(PrimitiveType.TriangleStrip, vertexBuffers.rbekn, false);
                        break;
                    }
                }
                break;
            }
            case tavvy.rbelq:
            {
                if (vertexBuffers.rbekb != null)
                {
                    if ((vertexBuffers.rbekk != null) && (vertexBuffers.rbekk.Length > 2))
                    {
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
                        rbeph.VertexDeclaration = rbeok;
                        // A triangle list uses three indices per triangle, so 9 indices draw 3
                        // triangles and 10 indices still draw 3, with the extra index ignored.
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.TriangleList, 0, vertexBuffers.rbekk.Length, vertexBuffers.rbekb.Length / 3, vertexBuffers.rbekb, Format.Index16, vertexBuffers.rbekk);
                        break;
                    }
                    if ((vertexBuffers.rbekm != null) && (2 < vertexBuffers.rbekm.Length))
                    {
                        // Here rbekm is drawn as a line list, two indices per segment, so 8
                        // indices give 4 segments.
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.LineList, 0, vertexBuffers.rbekm.Length, vertexBuffers.rbekb.Length / 2, vertexBuffers.rbekb, Format.Index16, vertexBuffers.rbekm);
                        break;
                    }
                }
                else if (vertexBuffers.rbekc != null)
                {
                    if ((vertexBuffers.rbekk != null) && (vertexBuffers.rbekk.Length > 2))
                    {
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
                        rbeph.VertexDeclaration = rbeok;
                        Action drawVertices = () => rbeph.DrawIndexedUserPrimitives(PrimitiveType.TriangleList, 0, vertexBuffers.rbekk.Length, vertexBuffers.rbekc.Length / 3, vertexBuffers.rbekc, Format.Index32, vertexBuffers.rbekk);

                        if (vertexBuffers.rbela)
                        {
                            DrawInstanced(vertexBuffers, drawVertices);
                        }
                        else
                        {
                            drawVertices();
                        }
                        break;
                    }
                    if ((vertexBuffers.rbekm != null) && (2 < vertexBuffers.rbekm.Length))
                    {
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
                        rbeph.VertexDeclaration = rbeon;
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.TriangleList, 0, vertexBuffers.rbekm.Length, vertexBuffers.rbekc.Length / 3, vertexBuffers.rbekc, Format.Index32, vertexBuffers.rbekm);
                        break;
                    }
                    if ((vertexBuffers.rbeko != null) && (2 < vertexBuffers.rbeko.Length))
                    {
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
                        rbeph.VertexDeclaration = rbeol;
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.TriangleList, 0, vertexBuffers.rbeko.Length, vertexBuffers.rbekc.Length / 3, vertexBuffers.rbekc, Format.Index32, vertexBuffers.rbeko);
                        break;
                    }
                }
                else
                {
                    if ((vertexBuffers.rbekk != null) && (vertexBuffers.rbekk.Length > 2))
                    {
                        VertexDeclaration oldDeclaration1 = rbeph.VertexDeclaration;
                        VertexFormat oldFormat1 = rbeph.VertexFormat;
                        // The unindexed list form of rbekk uses a textured position-and-diffuse
                        // format with the rbeor declaration, unlike the strip form above. It
                        // restores the previous format and declaration afterwards.
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse | VertexFormat.Texture1;
                        rbeph.VertexDeclaration = rbeor;
                        rbesf(PrimitiveType.TriangleList, vertexBuffers.rbekk, isLightingEnabled);
                        rbeph.VertexFormat = oldFormat1;
                        rbeph.VertexDeclaration = oldDeclaration1;
                        break;
                    }
                    if ((vertexBuffers.rbeku != null) && (vertexBuffers.rbeku.Length != 0))
                    {
                        VertexDeclaration oldDeclaration = rbeph.VertexDeclaration;
                        VertexFormat oldFormat = rbeph.VertexFormat;
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse | VertexFormat.Texture1;
                        rbeph.VertexDeclaration = rbeos;
                        rbqyl(0, vertexBuffers.rbeke);

                        Action drawVertices = () => rbeph.DrawPrimitives(PrimitiveType.TriangleList, 0, vertexBuffers.rbeku.Length / 3);
                        if (vertexBuffers.rbela)
                        {
                            DrawInstanced(vertexBuffers, drawVertices);
                        }
                        else
                        {
                            drawVertices();
                        }

                        rbeph.VertexFormat = oldFormat;
                        rbeph.VertexDeclaration = oldDeclaration;
                        break;
                    }
                    if ((vertexBuffers.rbekn != null) && (vertexBuffers.rbekn.Length > 2))
                    {
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Texture1;
                        rbeph.VertexDeclaration = rbeop;

                        rbesf(PrimitiveType.TriangleList, vertexBuffers.rbekn, false);
                        break;
                    }
                    // Last fallback of the list kind: the rbekl vertices are drawn through rbesf,
                    // optionally once per instance.
                    if ((vertexBuffers.rbekl != null) && (2 < vertexBuffers.rbekl.Length))
                    {
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
                        rbeph.VertexDeclaration = rbeom;

                        Action drawVertices = () => rbesf(PrimitiveType.TriangleList, vertexBuffers.rbekl, isLightingEnabled);
                        if (vertexBuffers.rbela)
                        {
                            DrawInstanced(vertexBuffers, drawVertices);
                        }
                        else
                        {
                            drawVertices();
                        }
                        break;
                    }
                }
                break;
            }
            // Lit triangle lists from rbeko only; whichever index array is chosen, rbeko must hold
            // at least three vertices.
            case tavvy.rbelr:
            {
                if (vertexBuffers.rbekb != null)
                {
                    if ((vertexBuffers.rbeko != null) && (vertexBuffers.rbeko.Length > 2))
                    {
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
                        rbeph.VertexDeclaration = rbeol;
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.TriangleList, 0, vertexBuffers.rbeko.Length, vertexBuffers.rbekb.Length / 3, vertexBuffers.rbekb, Format.Index16, vertexBuffers.rbeko);
                        break;
                    }
                }
                else if (vertexBuffers.rbekc != null)
                {
                    if ((vertexBuffers.rbeko != null) && (vertexBuffers.rbeko.Length > 2))
                    {
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
                        rbeph.VertexDeclaration = rbeol;
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.TriangleList, 0, vertexBuffers.rbeko.Length, vertexBuffers.rbekc.Length / 3, vertexBuffers.rbekc, Format.Index32, vertexBuffers.rbeko);
                        break;
                    }
                }
                else if ((vertexBuffers.rbeko != null) && (vertexBuffers.rbeko.Length > 2))
                {
                    rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Diffuse;
                    rbeph.VertexDeclaration = rbeol;
                    // The unindexed rbelr path always asks rbesf for lighting, whatever
                    // isLightingEnabled says.
                    rbesf(PrimitiveType.TriangleList, vertexBuffers.rbeko, true);
                    break;
                }
                break;
            }
            // Textured triangle lists from rbekn, following the same order as the other kinds:
            // 16-bit indices, then 32-bit, then unindexed.
            case tavvy.rbelt:
            {
                if (vertexBuffers.rbekb != null)
                {
                    if ((vertexBuffers.rbekn != null) && (vertexBuffers.rbekn.Length > 2))
                    {
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Texture1;
                        rbeph.VertexDeclaration = rbeop;
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.TriangleList, 0, vertexBuffers.rbekn.Length, vertexBuffers.rbekb.Length / 3, vertexBuffers.rbekb, Format.Index16, vertexBuffers.rbekn);
                        break;
                    }
                }
                else if (vertexBuffers.rbekc != null)
                {
                    if ((vertexBuffers.rbekn != null) && (vertexBuffers.rbekn.Length > 2))
                    {
                        rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Texture1;
                        rbeph.VertexDeclaration = rbeop;
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.TriangleList, 0, vertexBuffers.rbekn.Length, vertexBuffers.rbekc.Length / 3, vertexBuffers.rbekc, Format.Index32, vertexBuffers.rbekn);
                        break;
                    }
                }
                else if ((vertexBuffers.rbekn != null) && (vertexBuffers.rbekn.Length > 2))
                {
                    rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Normal | VertexFormat.Texture1;
                    rbeph.VertexDeclaration = rbeop;
                    rbesf(PrimitiveType.TriangleList, vertexBuffers.rbekn, true);
                    break;
                }
                break;
            }
            case tavvy.rbelm:
            {
                // Turn off lighting while we're drawing.
                rbeph.SetRenderState(RenderState.Lighting, false);
                // rbekk is tested before any index array. When it holds three or more vertices,
                // the index arrays are ignored and rbekk is drawn unindexed as lines with the
                // rbeor declaration.
                if ((vertexBuffers.rbekk != null) && (vertexBuffers.rbekk.Length > 2))
                {
                    rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse | VertexFormat.Texture1;
                    rbeph.VertexDeclaration = rbeor;
                    rbesf(PrimitiveType.LineList, vertexBuffers.rbekk, isLightingEnabled);
                }
                else if (vertexBuffers.rbekb != null)
                {
                    rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
                    rbeph.VertexDeclaration = rbeom;
                    if ((vertexBuffers.rbekl != null) && (vertexBuffers.rbekl.Length > 2))
                    {
                        // Line lists take two indices per segment, so rbekb.Length / 2 segments
                        // are drawn; 6 indices give 3 lines.
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.LineList, 0, vertexBuffers.rbekl.Length, vertexBuffers.rbekb.Length / 2, vertexBuffers.rbekb, Format.Index16, vertexBuffers.rbekl);
                    }
                }
                else if (vertexBuffers.rbekc != null)
                {
                    rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
                    rbeph.VertexDeclaration = rbeom;
                    if ((vertexBuffers.rbekl != null) && (vertexBuffers.rbekl.Length > 2))
                    {
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.LineList, 0, vertexBuffers.rbekl.Length, vertexBuffers.rbekc.Length / 2, vertexBuffers.rbekc, Format.Index32, vertexBuffers.rbekl);
                    }
                }
                else if ((vertexBuffers.rbekl != null) && (vertexBuffers.rbekl.Length > 1))
                {
                    // The unindexed fallbacks accept two vertices, the minimum for one line,
                    // instead of the three required on the indexed paths.
                    rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
                    rbeph.VertexDeclaration = rbeom;

                    // Only this rbekl line path can be repeated per instance; the rbekm path below
                    // always draws once.
                    Action drawVertices = () => rbesf(PrimitiveType.LineList, vertexBuffers.rbekl, isLightingEnabled);
                    if (vertexBuffers.rbela)
                    {
                        DrawInstanced(vertexBuffers, drawVertices);
                    }
                    else
                    {
                        drawVertices();
                    }
                }
                else if ((vertexBuffers.rbekm != null) && (1 < vertexBuffers.rbekm.Length))
                {
                    rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
                    rbeph.VertexDeclaration = rbeon;
                    rbesf(PrimitiveType.LineList, vertexBuffers.rbekm, isLightingEnabled);
                }
                // Leave everything how it was found....
                rbeph.SetRenderState(RenderState.Lighting, true);
                break;
            }
            case tavvy.rbeln:
            {
                // The format and declaration are set before the length test, so they stay changed
                // even when there are too few points to draw.
                rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
                rbeph.VertexDeclaration = rbeom;
                // Turn off lighting while we're drawing.
                rbeph.SetRenderState(RenderState.Lighting, false);
                if ((vertexBuffers.rbekl != null) && (1 < vertexBuffers.rbekl.Length))
                {
                    // A line strip connects consecutive points, so n points give n - 1 segments;
                    // two points are the minimum.
                    rbesf(PrimitiveType.LineStrip, vertexBuffers.rbekl, true);
                }
                // Leave everything how it was found....
                rbeph.SetRenderState(RenderState.Lighting, true);
                break;
            }
            case tavvy.rbelo:
            {
                // rbelo draws through the line object rbepa rather than the device vertex
                // pipeline, using the Vector3 positions in rbekv.
                if (vertexBuffers.rbekv != null)
                {
                    int vertexCount = vertexBuffers.rbekv.Length;
                    // Width, pattern, pattern scale and antialiasing are copied onto rbepa before
                    // Begin, so every segment of this buffer shares them.
                    rbepa.Width = vertexBuffers.rbejy;
                    rbepa.Pattern = (int)vertexBuffers.rbejz;
                    rbepa.PatternScale = (float)vertexBuffers.rbgfc;
                    rbepa.Antialias = vertexBuffers.rbeka;
                    Vector3[] segment = new Vector3[2];

                    rbepa.Begin();

                    // The buffer's color is copied channel by channel into the BGRA struct that
                    // DrawTransform takes.
                    RawColorBGRA colorBGRA;
                    colorBGRA.A = vertexBuffers.LineColor.A;
                    colorBGRA.B = vertexBuffers.LineColor.B;
                    colorBGRA.G = vertexBuffers.LineColor.G;
                    colorBGRA.R = vertexBuffers.LineColor.R;
                    Matrix m = MatrixProjectionModelview();
                    // rbekv is read as independent pairs at i and i + 1, so six points draw three
                    // separate segments rather than a connected line.
                    for (int i = 0; i < vertexCount; i += 2)
                    {
                        segment[0] = vertexBuffers.rbekv[i];
                        segment[1] = vertexBuffers.rbekv[i + 1];
                        rbepa.DrawTransform(segment, m, colorBGRA);
                    }

                    rbepa.End();
                    break;
                }
                break;
            }
            // LineValue sets position-and-diffuse vertices with rbeon before any test, then draws
            // rbekm as a line list using whichever index array is present.
            case tavvy.LineValue:
            {
                rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
                rbeph.VertexDeclaration = rbeon;
                // Turn off lighting while we're drawing.
                rbeph.SetRenderState(RenderState.Lighting, false);
                if (vertexBuffers.rbekb != null)
                {
                    if ((vertexBuffers.rbekm != null) && (vertexBuffers.rbekm.Length > 2))
                    {
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.LineList, 0, vertexBuffers.rbekm.Length, vertexBuffers.rbekb.Length / 2, vertexBuffers.rbekb, Format.Index16, vertexBuffers.rbekm);
                    }
                }
                else if (vertexBuffers.rbekc != null)
                {
                    if ((vertexBuffers.rbekm != null) && (vertexBuffers.rbekm.Length > 2))
                    {
                        rbeph.DrawIndexedUserPrimitives(PrimitiveType.LineList, 0, vertexBuffers.rbekm.Length, vertexBuffers.rbekc.Length / 2, vertexBuffers.rbekc, Format.Index32, vertexBuffers.rbekm);
                    }
                }
                else if ((vertexBuffers.rbekm != null) && (vertexBuffers.rbekm.Length > 1))
                {
                    rbesf(PrimitiveType.LineList, vertexBuffers.rbekm, true);
                }
                // Leave everything how it was found....
                rbeph.SetRenderState(RenderState.Lighting, true);
                break;
            }
            case tavvy.rbelp:
            {
                if ((vertexBuffers.rbekv != null) && (1 < vertexBuffers.rbekv.Length))
                {
                    rbepa.Width = vertexBuffers.rbejy;
                    rbepa.Pattern = (int)vertexBuffers.rbejz;
                    rbepa.PatternScale = (float)vertexBuffers.rbgfc;
                    rbepa.Antialias = vertexBuffers.rbeka;

                    RawColorBGRA colorBGRA;
                    colorBGRA.A = vertexBuffers.LineColor.A;
                    colorBGRA.B = vertexBuffers.LineColor.B;
                    colorBGRA.G = vertexBuffers.LineColor.G;
                    colorBGRA.R = vertexBuffers.LineColor.R;

                    rbepa.Begin();
                    Matrix m = MatrixProjectionModelview();
                    // Unlike rbelo, the whole rbekv array goes to rbepa in one call, so the points
                    // are joined into a single connected polyline.
                    rbepa.DrawTransform(vertexBuffers.rbekv, m, colorBGRA);
                    rbepa.End();
                    break;
                }
                break;
            }
            case tavvy.rbelu:
            {
                // Turn off lighting while we're drawing.
                rbeph.SetRenderState(RenderState.Lighting, false);

                // Hardware-instanced path: when rbekp is set, one four-vertex quad is drawn rbele
                // times with per-instance data from a second stream. Otherwise the rbekl vertices
                // are drawn as a plain point list.
                if (vertexBuffers.rbekp != null)
                {
                    if (vertexBuffers.rbiaf)
                    {
                        // The rbiaf and rbiag flags mark the CPU arrays as changed. Each upload
                        // clears its flag, so unchanged data is not copied to the GPU again on the
                        // next call.
                        UpdateDimension<Vector3>(ref vertexBuffers.rbekt, vertexBuffers.rbekp);
                        vertexBuffers.rbiaf = false;
                    }
                    if (vertexBuffers.rbiag)
                    {
                        // rbekl feeds the per-instance stream rbeks, one tavtd element per
                        // instance.
                        UpdateDimension<tavtd>(ref vertexBuffers.rbeks, vertexBuffers.rbekl);
                        vertexBuffers.rbiag = false;
                    }
                    // The index buffer rbekq is built once and kept. The index array 0 to 3 names
                    // the quad's four strip vertices.
                    if (vertexBuffers.rbekq == null)
                    {
                        if (rbeqg == tavsu.xtxvx.rbevm)
                        {
                            // The index width follows rbeqg: 32-bit indices when it equals
                            // xtxvx.rbevm, 16-bit otherwise. The chosen array is stored on the
                            // buffer itself.
                            vertexBuffers.rbekc = new uint[] { 0, 1, 2, 3 };
                        }
                        else
                        {
                            vertexBuffers.rbekb = new ushort[] { 0, 1, 2, 3 };
                        }
                        // rbrbl builds the index buffer from the array just stored. Its result is
                        // kept only if it is a tavso; otherwise rbekq stays null and this block
                        // runs again on the next call.
                        vertexBuffers.rbekq = rbrbl(vertexBuffers.rbekq, vertexBuffers, true) as tavso;
                    }

                    rbeph.Indices = vertexBuffers.rbekq;
                    // Stream 0 carries the quad's positions and is repeated rbele times; its
                    // 12-byte stride matches one Vector3.
                    rbeph.SetStreamSourceFrequency(0, vertexBuffers.rbele, StreamSource.IndexedData);
                    rbeph.SetStreamSource(0, vertexBuffers.rbekt, 0, 12);

                    // Stream 1 advances once per instance with 16-byte elements, so instance k
                    // reads the k-th element of rbeks.
                    rbeph.SetStreamSourceFrequency(1, 1, StreamSource.InstanceData);
                    rbeph.SetStreamSource(1, vertexBuffers.rbeks, 0, 16);

                    rbeph.VertexDeclaration = rbeoq;
                    // Four vertices and two triangles make one quad as a strip; the stream
                    // frequencies turn this single call into rbele quads.
                    rbeph.DrawIndexedPrimitive(PrimitiveType.TriangleStrip, 0, 0, 4, 0, 2);

                    // Both frequencies are reset so that later non-instanced draws on these
                    // streams are not repeated.
                    rbeph.ResetStreamSourceFrequency(0);
                    rbeph.ResetStreamSourceFrequency(1);
                }
                else
                {
                    rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
                    rbeph.VertexDeclaration = rbeom;
                    // Without rbekp, the same colored vertices are drawn as single points.
                    rbesf(PrimitiveType.PointList, vertexBuffers.rbekl, true);
                }
                rbeph.SetRenderState(RenderState.Lighting, true);
                break;
            }
            case tavvy.DotsValue:
            {
                // Turn off lighting while we're drawing.
                rbeph.SetRenderState(RenderState.Lighting, false);
                rbeph.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse;
                rbeph.VertexDeclaration = rbeon;

                // DotsValue draws rbekm as points with no length test in this method.
                rbesf(PrimitiveType.PointList, vertexBuffers.rbekm, true);

                // Leave everything how it was found....
                rbeph.SetRenderState(RenderState.Lighting, true);
                break;
            }
            default:
            {
                break;
            }
        }
    }

    /// <summary>
    /// Replays drawMethod once for each entry of rbekx, whose X, Y and Z give each instance's
    /// translation. Before each replay it builds a scale-then-translate matrix, combines it with
    /// rbemi * rbemj, passes it to rbqye, calls rbqyf, and may recolor the vertex array. rbeky,
    /// rbekw and rbekz are indexed by the same i, so when present they need at least as many
    /// entries as rbekx.
    /// </summary>
    private void DrawInstanced(tavsq buffer, Action drawMethod)
    {
        // The product rbemi * rbemj is the same for every instance, so it is formed once outside
        // the loop.
        Matrix viewProjection = rbemi * rbemj;
        // rbics is saved here and put back after the loop.
        Matrix oldWorld = rbics;
        for (int i = 0; i < buffer.rbekx.Length; i++)
        {
            Matrix scaling;
            // Scale priority is the per-instance 3D scale in rbeky, then the per-instance 2D scale
            // in rbekw with Z fixed at 1, then the buffer-wide factors alone. Per-instance factors
            // are multiplied by rbeis, rbeit and rbeiu. For example, rbeky[i] = (2, 1, 1) with all
            // three factors at 0.5 scales by (1, 0.5, 0.5).
            if (buffer.rbeky != null)
            {
                scaling = Matrix.Scaling(buffer.rbeky[i].X * buffer.rbeis, buffer.rbeky[i].Y * buffer.rbeit, buffer.rbeky[i].Z * buffer.rbeiu);
            }
            else if (buffer.rbekw != null)
            {
                scaling = Matrix.Scaling(buffer.rbekw[i].X * buffer.rbeis, buffer.rbekw[i].Y * buffer.rbeit, 1f);
            }
            else
            {
                scaling = Matrix.Scaling(buffer.rbeis, buffer.rbeit, buffer.rbeiu);
            }

            // With SharpDX row vectors, scaling * translation scales the mesh about its own origin
            // and then moves it to rbekx[i]. The reverse order would also scale the offset.
            Matrix offsetMatrix = scaling * Matrix.Translation(new Vector3(buffer.rbekx[i].X, buffer.rbekx[i].Y, buffer.rbekx[i].Z));
            // The combined matrix is passed to rbqye together with the value from
            // tawgm.rbqwg(32693), and rbqyf is then called before drawing.
            rbqye(tawgm.rbqwg(32693), offsetMatrix * viewProjection);
            rbqyf();

            // Color rbekz[i] is written into every vertex of the first non-null array among rbekk,
            // rbekl and rbeku. These are the buffer's own arrays, so after the loop they keep the
            // last instance's color.
            if (buffer.rbekz != null)
            {
                if (buffer.rbekk != null)
                {
                    for (int j = 0; j < buffer.rbekk.Length; j++)
                    {
                        buffer.rbekk[j].Color = buffer.rbekz[i];
                    }
                }
                else if (buffer.rbekl != null)
                {
                    for (int j = 0; j < buffer.rbekl.Length; j++)
                    {
                        buffer.rbekl[j].Color = buffer.rbekz[i];
                    }
                }
                else if (buffer.rbeku != null)
                {
                    for (int j = 0; j < buffer.rbeku.Length; j++)
                    {
                        buffer.rbeku[j].Color = buffer.rbekz[i];
                    }
                }
            }

            drawMethod();
        }
        // Puts back the rbics value saved before the loop, whatever the per-instance calls did to
        // it.
        rbics = oldWorld;
    }

    /// <summary>
    /// Copies data into a GPU vertex buffer held by reference, recreating the buffer only when the
    /// byte size changes. Null or empty data returns at once and leaves the existing buffer and its
    /// contents untouched.
    /// </summary>
    private void UpdateDimension<T>(ref tavsn buffer, T[] data) where T : struct
    {
        if (data == null || data.Length == 0)
        {
            return;
        }
        // The byte size is the element count times the marshalled size of one element: 100 Vector3
        // values at 12 bytes each need 1200 bytes.
        int sizeInBytes = data.Length * Marshal.SizeOf<T>(data[0]);
        // A buffer of a different size is released through rbesq and dropped, so the array can
        // grow or shrink between calls.
        if (buffer != null && buffer.Description.SizeInBytes != sizeInBytes)
        {
            rbesq(buffer);
            buffer = null;
        }
        if (buffer == null)
        {
            // The new buffer is write-only in the default pool and is declared with a
            // position-and-diffuse format whatever T is. Its tag records the size in rbfbi, and
            // the buffer is passed to rbety after creation.
            buffer = new tavsn(this, rbeph, sizeInBytes, Usage.WriteOnly, VertexFormat.Position | VertexFormat.Diffuse, Pool.Default);
            tavtb tag = new tavtb();
            tag.rbfbi = sizeInBytes;
            buffer.Tag = tag;
            rbety(buffer);
        }
        // Discard tells the driver the old contents are no longer needed, and the full array is
        // rewritten on every call.
        using (DataStream stream = buffer.Lock(0, sizeInBytes, LockFlags.Discard))
        {
            stream.WriteRange<T>(data);
            buffer.Unlock();
        }
    }

    /// <summary>
    /// Returns rbemi * rbemj, with a clip-space shift added when any margin is nonzero.
    /// </summary>
    private Matrix MatrixProjectionModelview()
    {
        Matrix matrix = rbemi * rbemj;
        // With all four margins at zero, the plain product is returned unchanged.
        if (m_iMarginLeft != 0 || m_iMarginTop != 0 || m_iMarginRight != 0 || m_iMarginBottom != 0)
        {
            // Width and height are the back buffer size minus the margins on both sides.
            float width = m_iBackBufferW - m_iMarginLeft - m_iMarginRight;
            float height = m_iBackBufferH - m_iMarginTop - m_iMarginBottom;
            // The fourth row adds -2 * left / width to x and 2 * top / height to y, scaled by w,
            // so after the perspective divide points move by those amounts in normalized device
            // units. With a 1000-pixel back buffer, a left margin of 100 and no right margin,
            // width is 900 and x shifts by -200 / 900, about -0.22.
            matrix *= new Matrix(1f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 1f, 0f, -2f * m_iMarginLeft / width, 2f * m_iMarginTop / height, 0f, 1f);
        }
        return matrix;
    }

    /// <summary>
    /// Draws caller-supplied vertex and index arrays as user primitives. Unless
    /// m_IsPrimitiveVerticesPalettedByValue is set, the declaration comes from the runtime type of
    /// the first vertex; the index format always comes from the type of the first index. Only
    /// triangle lists and strips are drawn, and other primitive types return after the declaration
    /// step.
    /// </summary>
    private void DrawIndexedPrimitivesInstancedOrNot<a, b>(PrimitiveType primitiveType, a[] vertices, b[] indices) where a : struct where b : struct
    {
        // Null or empty input returns before any state changes.
        if (vertices == null || vertices.Length == 0 || indices == null || indices.Length == 0)
        {
            return;
        }
        // Traditional values.
        if (!m_IsPrimitiveVerticesPalettedByValue)
        {
            // Pattern matching on the boxed first element maps each known vertex struct to its
            // prebuilt declaration.
            switch (vertices[0])
            {
                case tavsz _:
                    rbeph.VertexDeclaration = rbeof;
                    break;
                case tavtd _:
                    rbeph.VertexDeclaration = rbeom;
                    break;
                case tavte _:
                    rbeph.VertexDeclaration = rbeon;
                    break;
                case tavsy _:
                    rbeph.VertexDeclaration = rbeoi;
                    break;
                case tavta _:
                    rbeph.VertexDeclaration = rbeoj;
                    break;
                case tavth _:
                    rbeph.VertexDeclaration = rbeok;
                    break;
                case tavti _:
                    rbeph.VertexDeclaration = rbeol;
                    break;
                case tavtq _:
                    rbeph.VertexDeclaration = rbeoo;
                    break;
                case tavsx _:
                    rbeph.VertexDeclaration = rbeoh;
                    break;

                default:
                    // For an unrecognised vertex type with rbems false, a
                    // FastVertexFormatIsNotSupported warning goes through rbidh and nothing is
                    // drawn. With rbems true, the rbeog declaration is used instead.
                    if (!rbems)
                    {
                        rbidh(ElvaRo.WPF.Charting.MessageSeverity.Warning, ElvaRo.WPF.Charting.EngineMessageType.FastVertexFormatIsNotSupported, tawej.rbhza<ElvaRo.WPF.Charting.EngineMessageType>(ElvaRo.WPF.Charting.EngineMessageType.FastVertexFormatIsNotSupported), tawgm.rbqwg(32620), this, this, DateTime.Now);
                        return;
                    }
                    rbeph.VertexDeclaration = rbeog;

                    break;
            }
        }

        var d3dFormat = Format.Index16;
        // Only uint indices select the 32-bit format; every other index type is passed as 16-bit.
        if (indices[0] is uint)
        {
            d3dFormat = Format.Index32;
        }
        // Triangle lists with more than rbeoz vertices are drawn in chunks of at most rbeoz
        // vertices each.
        if (primitiveType == PrimitiveType.TriangleList)
        {
            var vertLen = vertices.Length;
            var vertsOfOperation = 3;

            if (vertLen > rbeoz)
            {
                int taken = 0, leftToTake = 0;
                while (taken < vertLen)
                {
                    leftToTake = vertLen - taken;
                    // Each chunk is capped at rbeoz and trimmed to a multiple of three. With 2500
                    // vertices and a limit of 1000, the chunks are 999, 999 and 501 vertices; the
                    // last single vertex trims to 0 and ends the loop undrawn.
                    if (leftToTake > rbeoz)
                    {
                        leftToTake = rbeoz;
                    }
                    leftToTake -= leftToTake % vertsOfOperation;
                    // Stops the loop when fewer than three vertices remain, since taken would
                    // otherwise never advance.
                    if (leftToTake == 0)
                    {
                        break;
                    }
                    // Each chunk passes taken as the minimum vertex index, leftToTake as the
                    // vertex count and one triangle per three vertices. The full index array is
                    // passed every time.
                    rbeph.DrawIndexedUserPrimitives(primitiveType, taken, leftToTake, (int)(leftToTake / vertsOfOperation), indices, d3dFormat, vertices);
                    taken += leftToTake;
                }
            }
            else
            {
                // At or below the limit, the primitive count comes from the index count: 12
                // indices make 4 triangles.
                rbeph.DrawIndexedUserPrimitives(primitiveType, 0, vertLen, (int)(indices.Length / vertsOfOperation), indices, d3dFormat, vertices);
            }
        }
        else if (primitiveType == PrimitiveType.TriangleStrip)
        {
            // Large strips are chunked the same way as lists, also counting three vertices per
            // primitive.
            var vertLen = vertices.Length;
            var vertsOfOperation = 3;

            if (vertLen > rbeoz)
            {
                int taken = 0, leftToTake = 0;
                while (taken < vertLen)
                {
                    leftToTake = vertLen - taken;
                    if (leftToTake > rbeoz)
                    {
                        leftToTake = rbeoz;
                    }
                    leftToTake -= leftToTake % vertsOfOperation;
                    if (leftToTake == 0)
                    {
                        break;
                    }
                    rbeph.DrawIndexedUserPrimitives(primitiveType, taken, leftToTake, (int)(leftToTake / vertsOfOperation), indices, d3dFormat, vertices);
                    taken += leftToTake;
                }
            }
            else
            {
                // An unchunked strip of n indices draws n - 2 triangles, written as n - 3 + 1, so
                // 6 indices give 4 triangles.
                rbeph.DrawIndexedUserPrimitives(primitiveType, 0, vertLen, (int)(indices.Length - vertsOfOperation + 1), indices, d3dFormat, vertices);
            }
        }
    }

    /// <summary>
    /// Passes x, y and flag unchanged to rbqyi.
    /// </summary>
    public override void rbraq(int x, int y, bool flag)
    {
        rbqyi(x, y, flag);
    }
}
