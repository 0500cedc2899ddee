/*
 * Draws one primitive command on the Direct3D9 device by switching on its drawing type and handing
 * its vertex and index arrays to the generic Points and IndexedPoints helpers; buffer-update
 * commands go to a separate update path instead. For each type, the first non-null vertex array
 * that meets the minimum count is drawn, a 16-bit index array is preferred over a 32-bit one, and
 * a non-indexed draw is the last choice. Line and line-strip draws switch antialiasing for the
 * call and then restore the previous state. When m_IsPrimitiveVerticesPalettedByValue is set,
 * several triangle paths swap in a custom vertex declaration for the draw and rebuild the standard
 * one afterwards, so the shared declaration fields again hold the default layout for later calls.
 */
using System;
using System.Drawing;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// DirectX9 Rendering engine for LightningChart.
    /// </summary>
    internal partial class Direct3D9 : RenderingEngineBase
    {
        /// <summary>
        /// Entry point for a single command. Only PrimitiveDrawCommand and PrimitiveUpdateCommand
        /// instances are handled, and any other implementation of the interface is ignored without
        /// error.
        /// </summary>
        public override void LcDrawDXPrimitive(IPrimitiveDrawCommand dxPrimDraw)
        {
            // mtqfk is the device that VertexDeclaration and SetTexture are used on below, so no
            // drawing is attempted until it exists.
            if (mtqfk == null)
                return;

            if (dxPrimDraw == null)
                return;

            #region Custom DxInit
            if (dxPrimDraw is PrimitiveDrawCommand)
            {
                // The type test above already guarantees this cast succeeds, so the null check
                // that follows only matters if that test is changed.
                PrimitiveDrawCommand pVO = dxPrimDraw as PrimitiveDrawCommand;
                if (pVO == null)
                    return;
                // Commands that report they cannot draw are skipped before any device state is
                // changed, so nothing has to be restored.
                if (!pVO.CanDraw(false))
                    return;
                // Any exception thrown while setting state or drawing is caught and discarded
                // below, so the caller always returns normally. If a throw happens after
                // antialiasing or a vertex declaration was swapped, the later restore step in that
                // case does not run.
                try
                {
                    PrimitiveDrawType type = pVO.DrawingType;
                    switch (type)
                    {
                        #region linesPrim:

                        case PrimitiveDrawType.Lines:
                            // The current antialiasing state is captured first so the per-command
                            // setting only lasts for this draw and the device is returned to it at
                            // the end of the case.
                            bool _isAntialiasedNow = m_AntiAliasState == AntiAliasingState.On;
                            SetAntialiasing(pVO.Antialiasing == AntialiasingMode.On);
                            // Sources are tried in a fixed order: the 3D vertices only when mtqcv
                            // is set, then PointVertices, then PointVertices4. Only the first
                            // qualifying array is drawn. A line list needs at least two vertices,
                            // so a one-element array is skipped just like a null one.
                            if (mtqcv && pVO.PointVertices3D != null && pVO.PointVertices3D.Length > 1)
                                Points<Vector4PositionVector4Color>(PrimitiveType.LineList, pVO.PointVertices3D, true);
                            else if (pVO.PointVertices != null && pVO.PointVertices.Length > 1)
                                Points<Vector4PositionDefault>(PrimitiveType.LineList, pVO.PointVertices, true);
                            else if (pVO.PointVertices4 != null && pVO.PointVertices4.Length > 1)
                                Points<Vector4PositionRawColorSizeUV>(PrimitiveType.LineList, pVO.PointVertices4, true);
                            // The restore runs whether or not any vertices were drawn, which keeps
                            // the device state unchanged for a command that had nothing to draw.
                            SetAntialiasing(_isAntialiasedNow);
                            break;

                        #endregion

                        #region linestripsPrim:

                        case PrimitiveDrawType.LineStrip:
                            bool _isAntialiasedNowL = m_AntiAliasState == AntiAliasingState.On;
                            SetAntialiasing(pVO.Antialiasing == AntialiasingMode.On);

                            // When mtqcv is set, only the 3D array is considered, and an empty or
                            // null 3D array draws nothing instead of falling back to
                            // PointVertices. PointVertices4 is never used for strips.
                            if (mtqcv)
                            {
                                if (pVO.PointVertices3D != null && pVO.PointVertices3D.Length > 1)
                                    Points<Vector4PositionVector4Color>(PrimitiveType.LineStrip, pVO.PointVertices3D, true);
                            }
                            else if (pVO.PointVertices != null && pVO.PointVertices.Length > 1)
                                Points<Vector4PositionDefault>(PrimitiveType.LineStrip, pVO.PointVertices, true);
                            SetAntialiasing(_isAntialiasedNowL);
                            break;

                        #endregion

                        #region pointsPrim:

                        case PrimitiveDrawType.Points:
                            // Points need only one vertex, so the threshold here is greater than
                            // zero instead of greater than one. Antialiasing is not changed for
                            // this case.
                            if (mtqcv && pVO.PointVertices3D != null && pVO.PointVertices3D.Length > 0)
                                Points<Vector4PositionVector4Color>(PrimitiveType.PointList, pVO.PointVertices3D, true);
                            else if (pVO.PointVertices != null && pVO.PointVertices.Length > 0)
                                Points<Vector4PositionDefault>(PrimitiveType.PointList, pVO.PointVertices, true);
                            else if (pVO.PointVertices4 != null && pVO.PointVertices4.Length > 0)
                                Points<Vector4PositionRawColorSizeUV>(PrimitiveType.PointList, pVO.PointVertices4, true);
                            break;

                        #endregion

                        #region _3DLines:

                        case PrimitiveDrawType._3DLines:

                            // A null point array skips the case. An array of zero or one point
                            // still runs Begin and End, but the loop body never executes because
                            // the loop bound is drawLen minus one.
                            if (pVO._3DLinePoints != null)
                            {
                                int drawLen = pVO._3DLinePoints.Length;
                                // Width, pattern, pattern scale and antialias are set on mtqfd
                                // before Begin, so every segment in this batch shares them. The
                                // antialias flag follows the current device state and not the
                                // command's own Antialiasing value.
                                mtqfd.Width = pVO.Lwidth;
                                mtqfd.Pattern = (int)pVO.Pattern;
                                mtqfd.PatternScale = (float)pVO.PatternScale;
                                mtqfd.Antialias = m_AntiAliasState == AntiAliasingState.On;
                                // The two-element array is allocated once and overwritten for
                                // every segment, so the loop does not allocate per segment.
                                RawVector2[] v3d = new RawVector2[2]; // Line sections...
                                // This base color is used for every segment unless ColorShades is
                                // present, in which case it is replaced per segment inside the
                                // loop.
                                ColorBGRA rc = new ColorBGRA(pVO.LineColor.ToArgb());

                                mtqfd.Begin();

                                // The step is 2 for independent segments and 1 for a connected,
                                // per-segment shaded run; either way the loop stops one point
                                // short so i + 1 stays in range.
                                int counter = 2;
                                if (pVO.ColorShades != null)
                                    counter = 1;

                                // Example with five points: with the step of 2, i takes 0 and 2,
                                // giving the segments 0-1 and 2-3, and point 4 is not drawn. With
                                // ColorShades present, i runs from 0 to 3, giving four joined
                                // segments colored ColorShades[0] through ColorShades[3].
                                for (int i = 0; i < drawLen - 1; i += counter)
                                {

                                    v3d[0] = pVO._3DLinePoints[i];
                                    v3d[1] = pVO._3DLinePoints[i + 1];
                                    // ColorShades is indexed by the segment's start point, so it
                                    // needs at least drawLen minus one entries when the step is 1.
                                    if (pVO.ColorShades != null)
                                        rc = pVO.ColorShades[i];
                                    mtqfd.Draw(v3d, rc);
                                }

                                // End closes the batch opened by Begin; every Draw call for this
                                // command sits between the two.
                                mtqfd.End();
                            }
                            break;

                        #endregion

                        #region _3DConnected:

                        case PrimitiveDrawType._3DConnected:

                            // Unlike _3DLines, the whole point array is passed in one Draw call as
                            // a single connected polyline, so at least two points are required and
                            // there are no per-segment colors.
                            if (pVO._3DLinePoints != null && pVO._3DLinePoints.Length > 1)
                            {
                                mtqfd.Width = pVO.Lwidth;
                                mtqfd.Pattern = (int)pVO.Pattern;
                                mtqfd.PatternScale = (float)pVO.PatternScale;
                                mtqfd.Antialias = m_AntiAliasState == AntiAliasingState.On;
                                // The color is built channel by channel from LineColor's A, B, G
                                // and R bytes, where _3DLines instead builds it from the packed
                                // ToArgb value.
                                RawColorBGRA rc;
                                rc = new RawColorBGRA();
                                rc.A = pVO.LineColor.A;
                                rc.B = pVO.LineColor.B;
                                rc.G = pVO.LineColor.G;
                                rc.R = pVO.LineColor.R;

                                mtqfd.Begin();
                                mtqfd.Draw(pVO._3DLinePoints, rc);
                                mtqfd.End();
                            }
                            break;

                        #endregion

                        #region trianglePrim:

                        case PrimitiveDrawType.Triangles:
                            // A triangle needs three vertices, so arrays shorter than three are
                            // skipped. The vertex sources are tried in the order 3D, then
                            // PointVertices, then PointVertices2D.
                            if (pVO.PointVertices3D != null && pVO.PointVertices3D.Length >= 3)
                            {
                                if (pVO.Indices16bit != null)
                                    IndexedPoints<Vector4PositionVector4Color, ushort>(PrimitiveType.TriangleList, pVO.PointVertices3D, pVO.Indices16bit);
                                else if (pVO.Indices32bit != null)
                                    IndexedPoints<Vector4PositionVector4Color, UInt32>(PrimitiveType.TriangleList, pVO.PointVertices3D, pVO.Indices32bit);
                                else
                                    Points<Vector4PositionVector4Color>(PrimitiveType.TriangleList, pVO.PointVertices3D, true);
                            }
                            else if (pVO.PointVertices != null && pVO.PointVertices.Length >= 3)
                            {
                                // In paletted mode the declaration in mtqei is rebuilt with a
                                // 12-byte transformed position, which is three 4-byte floats,
                                // followed by one float at offset 12 used as the color value. The
                                // old declaration is disposed first so it is not leaked when
                                // replaced.
                                if (m_IsPrimitiveVerticesPalettedByValue)
                                {
                                    if (mtqei != null)
                                        mtqei.Dispose();
                                    mtqei = new VertexDeclaration(mtqfk, new[]
                                    {
                                        new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
                                        new VertexElement(0, 12, DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.Color, 0),
                                        VertexElement.VertexDeclarationEnd
                                    });
                                }

                                if (pVO.Indices16bit != null)
                                    IndexedPoints<Vector4PositionDefault, ushort>(PrimitiveType.TriangleList, pVO.PointVertices, pVO.Indices16bit);
                                else if (pVO.Indices32bit != null)
                                    IndexedPoints<Vector4PositionDefault, UInt32>(PrimitiveType.TriangleList, pVO.PointVertices, pVO.Indices32bit);
                                else
                                    Points<Vector4PositionDefault>(PrimitiveType.TriangleList, pVO.PointVertices, true);

                                // After the draw, mtqei is disposed again and rebuilt from
                                // Vector4PositionDefault.VertexElements, so later users of the
                                // field see the default layout.
                                if (m_IsPrimitiveVerticesPalettedByValue)
                                {
                                    mtqei.Dispose();
                                    mtqei = new VertexDeclaration(mtqfk, Vector4PositionDefault.VertexElements);
                                }
                            }
                            else if (pVO.PointVertices2D != null && pVO.PointVertices2D.Length >= 3)
                            {
                                // 2D vertices use the same index precedence as the other paths:
                                // 16-bit, then 32-bit, then a non-indexed list.
                                if (pVO.Indices16bit != null)
                                    IndexedPoints<Vector2PositionValue, ushort>(PrimitiveType.TriangleList, pVO.PointVertices2D, pVO.Indices16bit);
                                else if (pVO.Indices32bit != null)
                                    IndexedPoints<Vector2PositionValue, UInt32>(PrimitiveType.TriangleList, pVO.PointVertices2D, pVO.Indices32bit);
                                else
                                    Points<Vector2PositionValue>(PrimitiveType.TriangleList, pVO.PointVertices2D, true);
                            }
                            break;

                        #endregion

                        #region trianglestripPrim:

                        // The same vertex-source order, three-vertex minimum and index precedence
                        // as the Triangles case, drawn as a strip.
                        case PrimitiveDrawType.TriangleStrip:
                            if (pVO.PointVertices3D != null && pVO.PointVertices3D.Length >= 3)
                            {
                                if (pVO.Indices16bit != null)
                                    IndexedPoints<Vector4PositionVector4Color, ushort>(PrimitiveType.TriangleStrip, pVO.PointVertices3D, pVO.Indices16bit);
                                else if (pVO.Indices32bit != null)
                                    IndexedPoints<Vector4PositionVector4Color, UInt32>(PrimitiveType.TriangleStrip, pVO.PointVertices3D, pVO.Indices32bit);
                                else
                                    Points<Vector4PositionVector4Color>(PrimitiveType.TriangleStrip, pVO.PointVertices3D, true);
                            }
                            else if (pVO.PointVertices != null && pVO.PointVertices.Length >= 3)
                            {
                                if (m_IsPrimitiveVerticesPalettedByValue)
                                {
                                    if (mtqei != null)
                                        mtqei.Dispose();
                                    mtqei = new VertexDeclaration(mtqfk, new[]
                                    {
                                        new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
                                        new VertexElement(0, 12, DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.Color, 0),
                                        VertexElement.VertexDeclarationEnd
                                    });
                                    // In this path the rebuilt declaration is also assigned to the
                                    // device before the draw.
                                    mtqfk.VertexDeclaration = mtqei;
                                }

                                if (pVO.Indices16bit != null)
                                    IndexedPoints<Vector4PositionDefault, ushort>(PrimitiveType.TriangleStrip, pVO.PointVertices, pVO.Indices16bit);
                                else if (pVO.Indices32bit != null)
                                    IndexedPoints<Vector4PositionDefault, UInt32>(PrimitiveType.TriangleStrip, pVO.PointVertices, pVO.Indices32bit);
                                else
                                    Points<Vector4PositionDefault>(PrimitiveType.TriangleStrip, pVO.PointVertices, true);

                                // mtqei is rebuilt with the default layout once the strip is
                                // drawn. The declaration assigned to the device above is not
                                // reassigned here.
                                if (m_IsPrimitiveVerticesPalettedByValue)
                                {
                                    mtqei.Dispose();
                                    mtqei = new VertexDeclaration(mtqfk, Vector4PositionDefault.VertexElements);
                                }
                            }
                            else if (pVO.PointVertices2D != null && pVO.PointVertices2D.Length >= 3)
                            {
                                if (pVO.Indices16bit != null)
                                    IndexedPoints<Vector2PositionValue, ushort>(PrimitiveType.TriangleStrip, pVO.PointVertices2D, pVO.Indices16bit);
                                else if (pVO.Indices32bit != null)
                                    IndexedPoints<Vector2PositionValue, UInt32>(PrimitiveType.TriangleStrip, pVO.PointVertices2D, pVO.Indices32bit);
                                else
                                    Points<Vector2PositionValue>(PrimitiveType.TriangleStrip, pVO.PointVertices2D, true);
                            }
                            break;

                        #endregion

                        #region quadPrim:

                        case PrimitiveDrawType.Quads:
                            // Quad data comes only from PointVertices4 and is drawn as a triangle
                            // list, so quads are expected to arrive already split into triangles,
                            // either directly or through an index array.
                            if (pVO.PointVertices4 != null && pVO.PointVertices4.Length >= 3)
                            {
                                // A texture that exists but has been disposed is treated the same
                                // as no texture, and the untextured branch is taken.
                                if (pVO.Texture != null && !pVO.Texture.Disposed)
                                {
                                    // The native texture is bound to stage 0 only for this draw,
                                    // and it is cleared again afterwards so later primitives are
                                    // not textured by it.
                                    mtqfk.SetTexture(0, (pVO.Texture as DXTexture).NativeTexture as BaseTexture);
                                    // Both branches set the same flag combination, since the OR
                                    // order does not change the value; only the texture binding
                                    // differs between them.
                                    mtqfk.VertexFormat = VertexFormat.Diffuse | VertexFormat.Texture1 | VertexFormat.PositionRhw;
                                    if (pVO.Indices16bit != null)
                                        IndexedPoints<Vector4PositionRawColorSizeUV, ushort>(PrimitiveType.TriangleList, pVO.PointVertices4, pVO.Indices16bit);
                                    else if (pVO.Indices32bit != null)
                                        IndexedPoints<Vector4PositionRawColorSizeUV, UInt32>(PrimitiveType.TriangleList, pVO.PointVertices4, pVO.Indices32bit);
                                    else
                                        Points<Vector4PositionRawColorSizeUV>(PrimitiveType.TriangleList, pVO.PointVertices4, true);
                                    // After the draw the device's declaration is set back to
                                    // mtqei, which replaces the one implied by the VertexFormat
                                    // assigned before the draw.
                                    mtqfk.VertexDeclaration = mtqei;
                                    mtqfk.SetTexture(0, null);
                                }
                                else
                                {
                                    mtqfk.VertexFormat = VertexFormat.PositionRhw | VertexFormat.Texture1 | VertexFormat.Diffuse;
                                    if (pVO.Indices16bit != null)
                                        IndexedPoints<Vector4PositionRawColorSizeUV, ushort>(PrimitiveType.TriangleList, pVO.PointVertices4, pVO.Indices16bit);
                                    else if (pVO.Indices32bit != null)
                                        IndexedPoints<Vector4PositionRawColorSizeUV, UInt32>(PrimitiveType.TriangleList, pVO.PointVertices4, pVO.Indices32bit);
                                    else
                                        Points<Vector4PositionRawColorSizeUV>(PrimitiveType.TriangleList, pVO.PointVertices4, true);
                                    mtqfk.VertexDeclaration = mtqei;
                                }
                            }
                            break;

                        #endregion

                        #region triangleStrip3DPrim:

                        // Despite the type name, both branches draw a triangle list. The 2D value
                        // vertices are tried before PointVerticesIndx3d.
                        case PrimitiveDrawType._3DQuadsStrip:
                            if (pVO.PointVertices2D != null && pVO.PointVertices2D.Length >= 3)
                            {
                                if (m_IsPrimitiveVerticesPalettedByValue)
                                {
                                    if (mtqek != null)
                                        mtqek.Dispose();

                                    // The paletted 2D layout is two floats of position at offset
                                    // 0, then one float at offset 8 (two 4-byte floats) declared
                                    // as point size. mtqek is disposed and replaced each time this
                                    // path runs.
                                    mtqek = new VertexDeclaration(mtqfk, new[]
                                    {
                                        new VertexElement(0,  0, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.Position, 0),
                                        new VertexElement(0,  8, DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.PointSize, 0),
                                        VertexElement.VertexDeclarationEnd
                                    });

                                    mtqfk.VertexFormat = Vector4PositionIndex.FVFFormat;
                                    mtqfk.VertexDeclaration = mtqek;
                                }

                                // Within this 2D branch, PointVerticesIndx3d is checked first and,
                                // when present, is drawn with the 32-bit indices regardless of the
                                // 16-bit array.
                                if (pVO.PointVerticesIndx3d != null)
                                    IndexedPoints<Vector4PositionIndex, UInt32>(PrimitiveType.TriangleList, pVO.PointVerticesIndx3d, pVO.Indices32bit);
                                else if (pVO.Indices16bit != null)
                                    IndexedPoints<Vector2PositionValue, ushort>(PrimitiveType.TriangleList, pVO.PointVertices2D, pVO.Indices16bit);
                                else if (pVO.Indices32bit != null)
                                    IndexedPoints<Vector2PositionValue, UInt32>(PrimitiveType.TriangleList, pVO.PointVertices2D, pVO.Indices32bit);
                                else
                                    Points<Vector2PositionValue>(PrimitiveType.TriangleList, pVO.PointVertices2D, true);

                                // mtqek is rebuilt from Vector2PositionValue.VertexElements after
                                // the draw, so the field again holds the standard 2D layout.
                                if (m_IsPrimitiveVerticesPalettedByValue)
                                {
                                    mtqek.Dispose();
                                    mtqek = new VertexDeclaration(mtqfk, Vector2PositionValue.VertexElements);
                                }
                            }
                            else if (pVO.PointVerticesIndx3d != null && pVO.PointVerticesIndx3d.Length >= 3)
                            {
                                if (m_IsPrimitiveVerticesPalettedByValue)
                                {
                                    // Unlike mtqei and mtqek, mtqem is created only the first time
                                    // it is needed and then reused on later calls without being
                                    // rebuilt.
                                    if (mtqem == null)
                                    {
                                        mtqem = new VertexDeclaration(mtqfk, new[]
                                        {
                                            new VertexElement(0,  0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
                                            VertexElement.VertexDeclarationEnd
                                        });
                                    }
                                    mtqfk.VertexDeclaration = mtqem;
                                }

                                // The indexed 3D vertices follow the usual precedence of 16-bit
                                // indices, then 32-bit, then a non-indexed triangle list.
                                if (pVO.Indices16bit != null)
                                    IndexedPoints<Vector4PositionIndex, ushort>(PrimitiveType.TriangleList, pVO.PointVerticesIndx3d, pVO.Indices16bit);
                                else if (pVO.Indices32bit != null)
                                    IndexedPoints<Vector4PositionIndex, UInt32>(PrimitiveType.TriangleList, pVO.PointVerticesIndx3d, pVO.Indices32bit);
                                else
                                    Points<Vector4PositionIndex>(PrimitiveType.TriangleList, pVO.PointVerticesIndx3d, true);

                            }
                            break;
                        #endregion
                    }
                }
                catch (Exception)
                {
                }
            }
            else if (dxPrimDraw is PrimitiveUpdateCommand)
            {
                // Update commands take the same entry point as draw commands but are forwarded
                // here instead of drawn.
                UpdateDXPrimitive(dxPrimDraw);
            }
              #endregion
        }

        /// <summary>
        /// Forwards an update command to UpdatePrimitiveBuffers. Calls without a device, or with a
        /// command that is not a PrimitiveUpdateCommand, return without doing anything.
        /// </summary>
        public override void UpdateDXPrimitive(IPrimitiveDrawCommand dxPrimDraw)
        {
            if (mtqfk == null)
                return;

            PrimitiveUpdateCommand pVO = dxPrimDraw as PrimitiveUpdateCommand;
            if (pVO == null)
                return;

            // The flag passed to UpdatePrimitiveBuffers is true exactly when the command carries
            // no Buffer and false otherwise, so the callee can tell the two cases apart.
            if (pVO.Buffer == null)
            {
                UpdatePrimitiveBuffers(pVO, true);
                return;
            }
            else
                UpdatePrimitiveBuffers(pVO, false);
        }
    }
}
