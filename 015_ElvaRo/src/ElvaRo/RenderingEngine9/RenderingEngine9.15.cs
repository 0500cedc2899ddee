/*
 * Builds and merges DirectX draw data for the rendering engine. MakeMultiColorRectListDrawData
 * turns a list of rectangle centres into one triangle list, coloured per rectangle from
 * primaryColors, and stores it as fast or plain vertices depending on m_bFastVerticesSupported.
 * The public CombineDrawData overloads concatenate several pieces into the first valid one. They
 * grow its vertex arrays, or its 3D primitive and index arrays, once, copy the rest in list order,
 * and retry the resize once after a garbage collection when memory runs out. The shift overload
 * first moves the first piece along X through ShiftDataX, then passes everything to the merging
 * overload with disposal on. The private 3D overload merges meshes and uses CopyIndexBuffer to
 * rebase each appended index block onto its new vertex offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO.Compression;
using System.Diagnostics;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Wpf;
using SharpDX.Mathematics;
using SharpDX.Mathematics.Interop;
using SharpDX.Direct2D1;
using DWrite = SharpDX.DirectWrite;
using D2D1 = SharpDX.Direct2D1;
using D3DCompiler = SharpDX.D3DCompiler;
using Common = SharpDX.Mathematics.Interop;
using System.Runtime.Serialization.Json;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Metafile;
using ElvaRo.RenderingEngine.R3D;
using ElvaRo.RenderingEngine.SeriesDataStructures.Serializables;
using MessageSeverity = ElvaRo.WPF.Charting.MessageSeverity;
using EngineMessageType = ElvaRo.WPF.Charting.EngineMessageType;
using SharedExtensions = ElvaRo.WPF.Charting.SharedExtensions;

namespace ElvaRo.RenderingEngine9
{
    partial class RenderingEngine9 : RenderingEngineBase
    {
        /// <summary>
        /// Produces one TriangleListPrimitives draw data for all rectangles in centerPoints, each
        /// width by height and rotated by angle degrees. Rectangle w is coloured from
        /// primaryColors[w], so primaryColors needs at least centerPoints.Length entries. An empty
        /// centerPoints yields an empty vertex array. gradientFill, linearGradientDirection, color1
        /// and color2 choose between the fan layout and the two-triangle layout, and color2 is the
        /// gradient's second colour.
        /// </summary>
        public override ElvaRo.RenderingEngine.DrawData MakeMultiColorRectListDrawData(ElvaRo.RenderingDefinitions.PointFloat[] centerPoints, float width, float height, float borderWidth, float angle, ElvaRo.RenderingDefinitions.Shape shape, ElvaRo.RenderingDefinitions.GradientFillPoint gradientFill, ElvaRo.RenderingDefinitions.Direction linearGradientDirection, ElvaRo.RenderingDefinitions.ColorRD color1, ElvaRo.RenderingDefinitions.ColorRD color2, ElvaRo.RenderingDefinitions.ColorRD color3, ElvaRo.RenderingDefinitions.ColorRD colorBorder, int[] primaryColors)
        {
            // Filled by exactly one of the two branches below.
            FastColored2DVertexDirectX[] vertices = null;
            // One rectangle per centre point; iMaxPointCount is the corner count of each
            // rectangle.
            int iRectCount = centerPoints.Length;
            int iMaxPointCount = 4;
            // Half extents, because the unit corners below span -1..+1; for width 10 and height 4
            // a corner becomes (±5, ±2) before rotation. The Z scale of 0 has no effect on 2D
            // corners.
            SharpDX.Matrix scale = SharpDX.Matrix.Scaling(width / 2, height / 2, 0);
            // The angle is negated and converted to radians, so 90 degrees becomes a rotation of
            // -PI/2 about Z.
            SharpDX.Matrix rotate = SharpDX.Matrix.RotationZ(-angle * (float)Math.PI / 180.0f);
            SharpDX.Vector2[] pointsOrigo;
            // Corner offsets relative to a centre, computed once and reused for every rectangle
            // because all rectangles share size and angle.
            pointsOrigo = new SharpDX.Vector2[iMaxPointCount];
            {
                // Corners run (+1,-1), (+1,+1), (-1,+1), (-1,-1), so consecutive entries are
                // neighbours; both the fan and the two-triangle split below rely on that order.
                pointsOrigo[0].X = +1;
                pointsOrigo[0].Y = -1;
                pointsOrigo[1].X = +1;
                pointsOrigo[1].Y = +1;
                pointsOrigo[2].X = -1;
                pointsOrigo[2].Y = +1;
                pointsOrigo[3].X = -1;
                pointsOrigo[3].Y = -1;
            }
            for (int n = 0; n < iMaxPointCount; n++)
            {
                // With SharpDX's row-vector convention, scale * rotate scales first and then
                // rotates; for width 10, height 4 and angle 90, corner (+1,-1) becomes (5,-2) and
                // then (-2,-5).
                pointsOrigo[n] = SharpDX.Vector2.TransformCoordinate(pointsOrigo[n], scale * rotate);
            }

            // Any fill other than Linear or Solid, when color1 and color2 differ, is drawn as a
            // fan of four triangles per rectangle. The centre takes the rectangle's primary colour
            // and the corners take color2, so the colour blends from centre to edge. Every other
            // case uses the two-triangle layout in the else branch.
            if ((gradientFill == GradientFillPoint.Linear || gradientFill == GradientFillPoint.Solid) == false && color1 != color2)
            {
                // Four triangles of three vertices per rectangle; 2 rectangles need 2 * 4 * 3 = 24
                // vertices.
                vertices = new FastColored2DVertexDirectX[iRectCount * iMaxPointCount * 3];
                int iVIndex = 0;
                // Converted once outside the loop because every corner vertex in this branch uses
                // it.
                int color2_ARGB = color2.ToArgb();
                for (int w = 0; w < iRectCount; w++)
                {
                    // Indexed by rectangle, so a primaryColors array shorter than centerPoints
                    // throws IndexOutOfRangeException.
                    int primaryColorCurrent = primaryColors[(int)w];
                    // Each pass emits one triangle: centre, corner n and corner n+1.
                    for (int iPointSelection = 0; iPointSelection < iMaxPointCount; iPointSelection++)
                    {
                        //center
                        vertices[iVIndex].X = centerPoints[w].X;
                        vertices[iVIndex].Y = centerPoints[w].Y;
                        vertices[iVIndex].Color = primaryColorCurrent;
                        iVIndex++;
                        //point n
                        vertices[iVIndex].X = centerPoints[w].X + pointsOrigo[iPointSelection].X;
                        vertices[iVIndex].Y = centerPoints[w].Y + pointsOrigo[iPointSelection].Y;
                        vertices[iVIndex].Color = color2_ARGB;
                        iVIndex++;
                        //point n+1
                        int i1 = iPointSelection + 1;
                        // Wraps the last corner back to corner 0 so the fourth triangle closes the
                        // fan; for n = 3 the triangle uses corners 3 and 0.
                        if (iPointSelection == iMaxPointCount - 1) i1 = 0;
                        vertices[iVIndex].X = centerPoints[w].X + pointsOrigo[i1].X;
                        vertices[iVIndex].Y = centerPoints[w].Y + pointsOrigo[i1].Y;
                        vertices[iVIndex].Color = color2_ARGB;
                        iVIndex++;
                    }
                }
            }
            else
            {

                // Corner offsets for the triangles (3,0,2) and (0,1,2), which share the diagonal
                // from corner 0 to corner 2 and together cover the rectangle.
                float x11, x12, x21, x22, x31, x32;
                float y11, y12, y21, y22, y31, y32;
                x31 = pointsOrigo[3].X; x11 = pointsOrigo[0].X; x21 = pointsOrigo[2].X;
                y31 = pointsOrigo[3].Y; y11 = pointsOrigo[0].Y; y21 = pointsOrigo[2].Y;
                x12 = pointsOrigo[0].X; x22 = pointsOrigo[1].X; x32 = pointsOrigo[2].X;
                y12 = pointsOrigo[0].Y; y22 = pointsOrigo[1].Y; y32 = pointsOrigo[2].Y;
                int iPointCountInRect = 2;
                int iVErticesInTriangle = 3;
                // Two triangles of three vertices per rectangle; 5 rectangles need 30 vertices.
                vertices = new FastColored2DVertexDirectX[centerPoints.Length * iPointCountInRect * iVErticesInTriangle];
                int iVIndex = 0;
                int primaryColorCurrent;
                int color2_ARGB = color2.ToArgb();

                for (int w = 0; w < iRectCount; w++)
                {
                    primaryColorCurrent = primaryColors[(int)w];
                    // A Solid fill, or a Linear gradient with Direction.None, sets the second
                    // colour to the rectangle's primary colour, so the rectangle is one flat
                    // colour. The condition does not depend on w, so color2_ARGB is either
                    // replaced for every rectangle or for none.
                    if ((gradientFill == GradientFillPoint.Linear && linearGradientDirection == Direction.None) || gradientFill == GradientFillPoint.Solid)
                    {
                        color2_ARGB = primaryColorCurrent;
                    }

                    // Colour for each unrotated corner: i11 at (-1,-1), i21 at (+1,-1), i12 at
                    // (-1,+1) and i22 at (+1,+1). These defaults also cover Direction.None and any
                    // unlisted direction, and they match Down.
                    int i11 = primaryColorCurrent;
                    int i12 = color2_ARGB;
                    int i21 = primaryColorCurrent;
                    int i22 = color2_ARGB;

                    // Down and Vertical put the primary colour on the -Y edge and color2 on the +Y
                    // edge, and Up swaps them. Right and Horizontal put the primary colour on the
                    // -X edge and color2 on the +X edge, and Left swaps them.
                    if (linearGradientDirection == Direction.Down || linearGradientDirection == Direction.Vertical)
                    {
                        i11 = primaryColorCurrent;
                        i12 = color2_ARGB;

                        i21 = primaryColorCurrent;
                        i22 = color2_ARGB;
                    }
                    else if (linearGradientDirection == Direction.Up)
                    {
                        i11 = color2_ARGB;
                        i12 = primaryColorCurrent;

                        i21 = color2_ARGB;
                        i22 = primaryColorCurrent;
                    }
                    else if (linearGradientDirection == Direction.Right || linearGradientDirection == Direction.Horizontal)
                    {
                        i11 = primaryColorCurrent;
                        i12 = primaryColorCurrent;

                        i21 = color2_ARGB;
                        i22 = color2_ARGB;
                    }
                    else if (linearGradientDirection == Direction.Left)
                    {
                        i11 = color2_ARGB;
                        i12 = color2_ARGB;

                        i21 = primaryColorCurrent;
                        i22 = primaryColorCurrent;
                    }

                    // First triangle: corners 3, 0 and 2.
                    vertices[iVIndex].X = centerPoints[w].X + x31;
                    vertices[iVIndex].Y = centerPoints[w].Y + y31;
                    vertices[iVIndex].Color = i11;
                    iVIndex++;
                    vertices[iVIndex].X = centerPoints[w].X + x11;
                    vertices[iVIndex].Y = centerPoints[w].Y + y11;
                    vertices[iVIndex].Color = i21;
                    iVIndex++;
                    vertices[iVIndex].X = centerPoints[w].X + x21;
                    vertices[iVIndex].Y = centerPoints[w].Y + y21;
                    vertices[iVIndex].Color = i12;
                    iVIndex++;
                    // Second triangle: corners 0, 1 and 2. Corners 0 and 2 repeat with the same
                    // colours they had in the first triangle, so colours blend across the shared
                    // diagonal without a seam.
                    vertices[iVIndex].X = centerPoints[w].X + x12;
                    vertices[iVIndex].Y = centerPoints[w].Y + y12;
                    vertices[iVIndex].Color = i21;
                    iVIndex++;
                    //point 1
                    vertices[iVIndex].X = centerPoints[w].X + x22;
                    vertices[iVIndex].Y = centerPoints[w].Y + y22;
                    vertices[iVIndex].Color = i22;
                    iVIndex++;
                    vertices[iVIndex].X = centerPoints[w].X + x32;
                    vertices[iVIndex].Y = centerPoints[w].Y + y32;
                    vertices[iVIndex].Color = i12;
                    iVIndex++;
                }
            }

            // Packages the vertices as a triangle list. Without fast-vertex support they are
            // converted to the plain vertex format; otherwise the array is stored as is.
            DrawDataDirectX dd4 = new DrawDataDirectX(this);
            dd4.Type = DrawDataType.TriangleListPrimitives;
            if (m_bFastVerticesSupported == false)
            {
                dd4.PrimitiveVertices = ConvertFastVerticesToVertices(vertices);
            }
            else
            {
                dd4.FastPrimitiveVertices = vertices;
            }
            return dd4;
        }

        /// <summary>
        /// Merges the pieces in listData into the first valid one and returns it, or returns null
        /// when nothing is valid or memory runs out. With disposeOldDDs, the caller's list is
        /// emptied, the first valid piece is grown in place, and every other kept piece is
        /// disposed. Without it, the first piece is copied and no piece is disposed.
        /// </summary>
        public override ElvaRo.RenderingEngine.DrawData CombineDrawData(List<ElvaRo.RenderingEngine.DrawData> listData, bool isMiteredThickPolyLine = false, bool disposeOldDDs = true)
        {
            if (listData.Count == 0) return null;

            // A single entry is returned as is when disposeOldDDs is set, or as a copy otherwise;
            // a null single entry gives null.
            if (listData.Count == 1)
            {
                if (listData[0] == null) return null;

                ElvaRo.RenderingEngine.DrawData dd1 = listData[0] as ElvaRo.RenderingEngine.DrawData;
                if (dd1 == null) throw new ArgumentException("Invalid object given for CombineDrawData. Not of DrawData type.");
                // With disposeOldDDs the list is cleared, so the returned object is no longer held
                // in the caller's list.
                if (disposeOldDDs) listData.Clear(); else dd1 = dd1.Copy();
                return dd1;
            }

            ElvaRo.RenderingEngine.DrawData dd2 = null;
            List<ElvaRo.RenderingEngine.DrawData> listCopy;
            listCopy = new List<ElvaRo.RenderingEngine.DrawData>();
            // The first non-null piece that passes IsValid(false) becomes the merge target. Later
            // valid pieces are queued in listCopy in list order, and invalid pieces are simply
            // skipped.
            foreach (object dd in listData)
            {
                if (dd != null)
                {
                    ElvaRo.RenderingEngine.DrawData dd3 = dd as ElvaRo.RenderingEngine.DrawData;
                    if (dd3 != null)
                    {
                        if (dd3.IsValid(false))
                        {
                            if (dd2 == null)
                            {
                                // Without disposeOldDDs the target is a copy, so growing its
                                // arrays leaves the caller's piece untouched; the queued pieces
                                // are only read.
                                if (disposeOldDDs) dd2 = dd3;
                                else dd2 = dd3.Copy();
                            }
                            else listCopy.Add(dd3);
                        }
                    }
                }
            }
            if (disposeOldDDs) listData.Clear();

            // No valid piece gives null, and a single valid piece is returned without any
            // resizing.
            if (dd2 == null) { return null; }
            else if (listCopy.Count == 0) return dd2;

            // In the 2D branch every queued piece is read as DrawDataDirectX and merged according
            // to the target's Type. For a Type not listed in the switch, the target is returned
            // unchanged.
            if (dd2 is DrawDataDirectX)
            {
                DrawDataType eType = ((DrawDataDirectX)dd2).Type;
                DrawDataDirectX ddd1 = (DrawDataDirectX)dd2;
                try
                {
                    switch (eType)
                    {
                        case DrawDataType.LineListPrimitives:
                        case DrawDataType.LineStripPrimitives:
                        case DrawDataType.TriangleListPrimitives:
                        // For coloured vertex types, the array selected by
                        // m_bFastVerticesSupported is summed over all pieces to size the target,
                        // and only that array is read from each piece.
                        case DrawDataType.Dots:
                            // iCountOld starts at the target's own vertex count and grows into the
                            // total size. iCountNew is the write offset, starting right after the
                            // target's vertices. With 6 target vertices and pieces of 3 and 4, the
                            // array grows to 13 and the pieces land at 6 and 9.
                            int iCountOld = ddd1.VerticeCount;
                            int iCountNew = iCountOld;

                            foreach (DrawDataDirectX d in listCopy)
                            {
                                if (d != null)
                                {
                                    if (m_bFastVerticesSupported == true)
                                    {
                                        // A piece whose selected array is null adds nothing to the
                                        // total.
                                        if (d.FastPrimitiveVertices != null) iCountOld += d.FastPrimitiveVertices.Length;
                                    }
                                    else
                                    {
                                        if (d.PrimitiveVertices != null) iCountOld += d.PrimitiveVertices.Length;
                                    }
                                }
                            }

                            try
                            {
                                // Array.Resize keeps the existing vertices at the front and
                                // allocates a new array when the field is null.
                                if (m_bFastVerticesSupported == true) Array.Resize<FastColored2DVertexDirectX>(ref ddd1.FastPrimitiveVertices, iCountOld);
                                else Array.Resize<Colored2DVertexDirectX>(ref ddd1.PrimitiveVertices, iCountOld);
                            }
                            catch (OutOfMemoryException ex)
                            {
                                // On OutOfMemoryException the resize is tried once more after a
                                // full collection.
                                Debug.Print(@"{0} CombineDrawData(List<DrawData>) failed: {1}", DateTime.Now.ToString(), ex.ToString());
                                // Perform some garbage collection and try again.
                                GC.Collect();
                                try
                                {
                                    if (m_bFastVerticesSupported == true) Array.Resize<FastColored2DVertexDirectX>(ref ddd1.FastPrimitiveVertices, iCountOld);
                                    else Array.Resize<Colored2DVertexDirectX>(ref ddd1.PrimitiveVertices, iCountOld);
                                }
                                catch (OutOfMemoryException ex2)
                                {
                                    Debug.Print(@"{0} CombineDrawData(List<DrawData>) failed: {1}", DateTime.Now.ToString(), ex2.ToString());
                                    // A second failure reports a recoverable memory error,
                                    // disposes the target and, with disposeOldDDs, the queued
                                    // pieces, then returns null. The finally block then finds
                                    // listCopy already empty.
                                    this.EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, SharedExtensions.ToString<EngineMessageType>(EngineMessageType.MemoryAllocationError),
                                        "Unable to combine vertex draw data.", this, ddd1, DateTime.Now);
                                    // Without disposeOldDDs the target is a copy, so disposing it
                                    // leaves the caller's pieces intact.
                                    ddd1.Dispose();
                                    if (disposeOldDDs) listCopy.DisposeAllAndClear();
                                    return null;
                                }
                            }
                            foreach (DrawDataDirectX d in listCopy)
                            {
                                if (d != null)
                                {
                                    // Skips the target itself if the same object appears again in
                                    // the list, so it is never copied into its own array.
                                    if (d != ddd1)
                                    {
                                        if (m_bFastVerticesSupported == true)
                                        {
                                            if (d.FastPrimitiveVertices != null)
                                            {
                                                int iDataCount = d.FastPrimitiveVertices.Length;
                                                // Appends this piece's vertices at the running
                                                // offset and advances the offset by their count.
                                                Array.Copy(d.FastPrimitiveVertices, 0, ddd1.FastPrimitiveVertices, iCountNew, iDataCount);
                                                iCountNew += iDataCount;
                                            }
                                        }
                                        else
                                        {
                                            if (d.PrimitiveVertices != null)
                                            {
                                                int iDataCount = d.PrimitiveVertices.Length;
                                                Array.Copy(d.PrimitiveVertices, 0, ddd1.PrimitiveVertices, iCountNew, iDataCount);
                                                iCountNew += iDataCount;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        // DirectX line pieces merge their RawVector2 point arrays the same way.
                        // The offset starts at the target's VerticeCount and grows by each piece's
                        // DxLineVertices length, with the same retry-once resize.
                        case DrawDataType.LinesDxLine:
                        case DrawDataType.LineStripDxLine:
                            {
                                int iCountOld2 = ddd1.VerticeCount;
                                int iCountNew2 = iCountOld2;

                                foreach (DrawDataDirectX d in listCopy)
                                {
                                    if (d != null && d.DxLineVertices != null) iCountOld2 += d.DxLineVertices.Length;
                                }
                                try
                                {
                                    Array.Resize<Common.RawVector2>(ref ddd1.DxLineVertices, iCountOld2);
                                }
                                catch (OutOfMemoryException ex)
                                {
                                    Debug.Print(@"{0} CombineDrawData(List<DrawData>) failed: {1}", DateTime.Now.ToString(), ex.ToString());
                                    // Perform some garbage collection and try again.
                                    GC.Collect();
                                    try
                                    {
                                        Array.Resize<Common.RawVector2>(ref ddd1.DxLineVertices, iCountOld2);
                                    }
                                    catch (OutOfMemoryException ex2)
                                    {
                                        Debug.Print(@"{0} CombineDrawData(List<DrawData>) failed: {1}", DateTime.Now.ToString(), ex2.ToString());
                                        this.EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, SharedExtensions.ToString<EngineMessageType>(EngineMessageType.MemoryAllocationError),
                                            "Unable to combine DirectX line draw data.", this, ddd1, DateTime.Now);
                                        ddd1.Dispose();
                                        if (disposeOldDDs) listCopy.DisposeAllAndClear();
                                        return null;
                                    }
                                }
                                foreach (DrawDataDirectX d in listCopy)
                                {
                                    if (d != null && d.DxLineVertices != null)
                                    {
                                        int iDataCount = d.DxLineVertices.Length;
                                        Array.Copy(d.DxLineVertices, 0, ddd1.DxLineVertices, iCountNew2, iDataCount);
                                        iCountNew2 += iDataCount;
                                    }
                                }
                            }
                            break;
                        // Textured triangle pieces merge their TransformedColoredTextured arrays,
                        // again sized once and copied in list order.
                        case DrawDataType.TexturedTriangleListPrimitives:
                            int iCountOld3 = ddd1.VerticeCount;
                            int iCountNew3 = iCountOld3;

                            foreach (DrawDataDirectX d in listCopy)
                            {
                                if (d != null && d.TextureVertices != null) iCountOld3 += d.TextureVertices.Length;
                            }
                            try
                            {
                                Array.Resize<TransformedColoredTextured>(ref ddd1.TextureVertices, iCountOld3);
                            }
                            catch (OutOfMemoryException ex)
                            {
                                Debug.Print(@"{0} CombineDrawData(List<DrawData>) failed: {1}", DateTime.Now.ToString(), ex.ToString());
                                // Perform some garbage collection and try again.
                                GC.Collect();
                                try
                                {
                                    Array.Resize<TransformedColoredTextured>(ref ddd1.TextureVertices, iCountOld3);
                                }
                                catch (OutOfMemoryException ex2)
                                {
                                    Debug.Print(@"{0} CombineDrawData(List<DrawData>) failed: {1}", DateTime.Now.ToString(), ex2.ToString());
                                    this.EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, SharedExtensions.ToString<EngineMessageType>(EngineMessageType.MemoryAllocationError),
                                        "Unable to combine vertex draw data.", this, ddd1, DateTime.Now);
                                    ddd1.Dispose();
                                    if (disposeOldDDs) listCopy.DisposeAllAndClear();
                                    return null;
                                }
                            }
                            foreach (DrawDataDirectX d in listCopy)
                            {
                                if (d != null && d.TextureVertices != null)
                                {
                                    int iDataCount = d.TextureVertices.Length;
                                    Array.Copy(d.TextureVertices, 0, ddd1.TextureVertices, iCountNew3, iDataCount);
                                    iCountNew3 += iDataCount;
                                }
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Out of memory exception occured!
                    ddd1.Dispose();
                    // Any other exception disposes the target and makes the method return null.
                    // This includes an InvalidCastException raised when a queued piece of another
                    // DrawData type hits the typed foreach.
                    ddd1 = null;
                }
                finally
                {
                    // Runs on success and on failure alike. With disposeOldDDs every queued piece
                    // is disposed, because its data either now lives in the target or the merge
                    // has failed.
                    if (disposeOldDDs)
                    {
                        foreach (DrawDataDirectX ddx in listCopy)
                        {
                            if (ddx != null) ddx.Dispose();
                        }
                        listCopy.Clear();
                    }
                    listCopy = null;
                }
                return ddd1;
            }
            else if (dd2 is DrawData3DDirectX)
            {
                // In the 3D branch, primitive and index counts of all pieces are summed, the
                // target is grown once by ResizeByType, and each piece is appended at the running
                // primitive and index offsets.
                DrawData3DDirectX ddd1 = (DrawData3DDirectX)dd2;
                try
                {
                    int iTotalPrimitiveCount = ddd1.PrimitiveCount;
                    int iTotalIndexCount = ddd1.IndexCount;
                    int iNewPrimitiveCount = iTotalPrimitiveCount;
                    int iNewIndexCount = iTotalIndexCount;
                    foreach (DrawData3DDirectX ddx in listCopy)
                    {
                        if (ddx != null)
                        {
                            // Null entries are left out of the totals here and out of the
                            // appending below.
                            iTotalPrimitiveCount += ddx.PrimitiveCount;
                            iTotalIndexCount += ddx.IndexCount;
                        }
                    }
                    // The primitive type passed to the resize comes from the first queued piece,
                    // not from the target.
                    Type tp = ((DrawData3DDirectX)listCopy[0]).GetPrimitiveType();
                    try
                    {
                        ddd1.ResizeByType(tp, iTotalPrimitiveCount, iTotalIndexCount);
                    }
                    catch (OutOfMemoryException ex)
                    {
                        Debug.Print(@"{0} CombineDrawData(List<DrawData>) failed: {1}", DateTime.Now.ToString(), ex.ToString());
                        // Perform some garbage collection and try again.
                        GC.Collect();
                        try
                        {
                            ddd1.ResizeByType(tp, iTotalPrimitiveCount, iTotalIndexCount);
                        }
                        catch (OutOfMemoryException ex2)
                        {
                            Debug.Print(@"{0} CombineDrawData(List<DrawData>) failed: {1}", DateTime.Now.ToString(), ex2.ToString());
                            this.EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, SharedExtensions.ToString<EngineMessageType>(EngineMessageType.MemoryAllocationError),
                                "Unable to combine vertex draw data.", this, ddd1, DateTime.Now);
                            ddd1.Dispose();
                            // A second failure reports the error, disposes the target and returns
                            // null.
                            if (disposeOldDDs) listCopy.Clear();
                            return null;
                        }
                    }
                    foreach (DrawData3DDirectX d in listCopy)
                    {
                        // Pieces with no primitives are skipped, so they neither call Append nor
                        // move the offsets.
                        if (d != null && 0 < d.PrimitiveCount)
                        {
                            // The offsets passed mark where this piece's data starts; with a
                            // target of 10 primitives and 30 indices, the next piece is appended
                            // at 10 and 30.
                            ddd1.Append(d, iNewPrimitiveCount, iNewIndexCount);
                            iNewPrimitiveCount += d.PrimitiveCount;
                            iNewIndexCount += d.IndexCount;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Out of memory exception occured!
                    ddd1.Dispose();
                    ddd1 = null;
                }
                finally
                {
                    if (disposeOldDDs)
                    {
                        foreach (DrawData3DDirectX ddx in listCopy)
                        {
                            if (ddx != null) ddx.Dispose();
                        }
                        listCopy.Clear();
                    }
                    listCopy = null;
                }
                return ddd1;
            }
            // A first valid piece of any other DrawData type gives null.
            return null;
        }

        /// <summary>
        /// Combines series data components (parts whiwh needs to be drawn) into single vertex set.
        /// </summary>
        private ElvaRo.RenderingEngine.DrawData CombineDrawData(List<DrawData3DDirectX> listData)
        {
            // Returns null for an empty list or a null first entry; a single entry is taken out of
            // the list and returned.
            if (listData.Count == 0) return null;
            if (listData[0] == null) return null;
            if (listData.Count == 1)
            {
                DrawData3DDirectX dd1 = listData[0] as DrawData3DDirectX;
                listData.Clear();
                return dd1;
            }

            List<DrawData3DDirectX> listCopy = new List<DrawData3DDirectX>();
            // References are kept in listCopy before listData is emptied, because the merge below
            // reads only from listCopy.
            foreach (object ddx in listData) listCopy.Add(ddx as DrawData3DDirectX);
            // Observe: it has not been DisposeAllAndClear()ed!!!
            for (int i = 1; i < listData.Count; i++) ElvaRo.RenderingEngine.DrawData.Dispose(listData[i]);
            listData.Clear();
            listData = null;

            // The first entry becomes the result and is grown in place; the others are appended
            // after it.
            DrawData3DDirectX ddResult = listCopy[0];
            int iCount = listCopy.Count;
            int indexCount = 0;

            // Only triangle-list and line-list meshes are merged; for any other Type the first
            // entry is returned as it is.
            if (ddResult.Type == DrawDataType3D.TriangleListPrimitives || ddResult.Type == DrawDataType3D.LineListPrimitives)
            {
                // iArrayLen and indexCount total the vertices and indices of every entry, the
                // first included, and become the new array sizes. 16-bit indices are counted when
                // present, otherwise 32-bit ones.
                int iArrayLen = 0;
                for (int i = 0; i < iCount; i++)
                {
                    DrawData3DDirectX ddx = listCopy[i];

                    if (ddx != null)
                    {
                        if (ddx.PrimitiveVerticesWithNormals != null) iArrayLen += ddx.PrimitiveVerticesWithNormals.Length;
                        if (ddx.Indices16 != null) indexCount += ddx.Indices16.Length;
                        else if (ddx.Indices32 != null) indexCount += ddx.Indices32.Length;
                    }
                }
                int iPrimitiveCountTotal = 0;
                int iIndexCountTotal = 0;
                try
                {
                    // Before the resize, the first entry's own vertex count and index count are
                    // saved as the write offsets for the appended data.
                    iPrimitiveCountTotal = ddResult.PrimitiveVerticesWithNormals.Length;
                    if (ddResult.Indices16 != null) iIndexCountTotal = ddResult.Indices16.Length;
                    else if (ddResult.Indices32 != null) iIndexCountTotal = ddResult.Indices32.Length;
                    Array.Resize<PositionNormalColored>(ref ddResult.PrimitiveVerticesWithNormals, iArrayLen);
                    // Only the index array the result already has is grown; a result with neither
                    // index array stays without one.
                    if (ddResult.Indices16 != null) Array.Resize<ushort>(ref ddResult.Indices16, indexCount);
                    else if (ddResult.Indices32 != null) Array.Resize<uint>(ref ddResult.Indices32, indexCount);
                }
                catch (OutOfMemoryException ex)
                {
                    // On OutOfMemoryException the resize is retried once after a full collection.
                    Debug.Print(@"{0} CombineDrawData(List<DrawData>) failed: {1}", DateTime.Now.ToString(), ex.ToString());
                    // Perform some garbage collection and try again.
                    GC.Collect();
                    try
                    {
                        Array.Resize<PositionNormalColored>(ref ddResult.PrimitiveVerticesWithNormals, iArrayLen);
                        if (ddResult.Indices16 != null) Array.Resize<ushort>(ref ddResult.Indices16, indexCount);
                        else if (ddResult.Indices32 != null) Array.Resize<uint>(ref ddResult.Indices32, indexCount);
                    }
                    catch (OutOfMemoryException ex2)
                    {
                        Debug.Print(@"{0} CombineDrawData(List<DrawData>) failed: {1}", DateTime.Now.ToString(), ex2.ToString());
                        this.EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.MemoryAllocationError, SharedExtensions.ToString<EngineMessageType>(EngineMessageType.MemoryAllocationError),
                            "Unable to combine vertex draw data.", this, ddResult, DateTime.Now);
                        // A second failure reports a recoverable memory error and returns null.
                        return null;
                    }
                }
                // Appends entries 1..n-1 in order: vertices at the current vertex offset, then
                // their indices rebased by that offset, then the offset moves on. If the first
                // entry has 4 vertices and 6 indices and the second has 3 vertices with indices
                // 0,1,2, the second's vertices land at 4..6 and its indices become 4,5,6 at
                // positions 6..8.
                for (int i = 1; i < iCount; i++)
                {
                    DrawData3DDirectX ddx = listCopy[i];
                    if (ddx != null)
                    {
                        if (ddx.PrimitiveVerticesWithNormals != null)
                        {
                            int iDataCount = ddx.PrimitiveVerticesWithNormals.Length;
                            Array.Copy(ddx.PrimitiveVerticesWithNormals, 0, ddResult.PrimitiveVerticesWithNormals, iPrimitiveCountTotal, iDataCount);
                            // Must run before iPrimitiveCountTotal is advanced, because the rebase
                            // adds the offset where this entry's vertices start.
                            CopyIndexBuffer(ddResult, ref iIndexCountTotal, iPrimitiveCountTotal, ddx);
                            iPrimitiveCountTotal += iDataCount;
                        }
                    }
                }
            }
            return ddResult;
        }

        /// <summary>
        /// Copies ddSrc's indices into ddDst at dstIndex, adds iVerticeCount to each so they point
        /// at the source vertices' new positions, and advances dstIndex past the block. Nothing is
        /// copied unless both sides hold 16-bit indices or both hold 32-bit indices. In the default
        /// unchecked context, a rebased 16-bit index above 65535 wraps around.
        /// </summary>
        private static void CopyIndexBuffer(DrawData3DDirectX ddDst, ref int dstIndex, int iVerticeCount, DrawData3DDirectX ddSrc)
        {
            if (ddDst.Indices16 != null && ddSrc.Indices16 != null)
            {
                int len = ddSrc.Indices16.Length;
                Array.Copy(ddSrc.Indices16, 0, ddDst.Indices16, dstIndex, len);
                for (int i = dstIndex; i < dstIndex + len; i++)
                    ddDst.Indices16[i] += (ushort)iVerticeCount;
                dstIndex += len;
            }
            else if (ddDst.Indices32 != null && ddSrc.Indices32 != null)
            {
                int len = ddSrc.Indices32.Length;
                Array.Copy(ddSrc.Indices32, 0, ddDst.Indices32, dstIndex, len);
                for (int i = dstIndex; i < dstIndex + len; i++)
                    ddDst.Indices32[i] += (uint)iVerticeCount;
                dstIndex += len;
            }   
        }

        /// <summary>
        /// Increments the texture's reference count count times; a null texture, or a count of zero
        /// or less, does nothing.
        /// </summary>
        internal static void AddReferenceToTexture(TextureUV tuv, int count = 1)
        {
            if (tuv != null)
            {
                for (int i = 0; i < count; i++)
                    tuv.AddRefCount();
            }
        }
        /// <summary>
        /// Decrements the texture's reference count count times, with the same handling of null and
        /// non-positive counts.
        /// </summary>
        private static void RemoveReferenceFromTexture(TextureUV tuv, int count = 1)
        {
            if (tuv != null)
            {
                for (int i = 0; i < count; i++)
                    tuv.DecRefCount();
            }
        }

        /// <summary>
        /// Shifts the first valid piece along X by oldShiftX and merges the remaining valid pieces
        /// after it, unshifted, with disposal on. Pieces failing IsValid(false) are disposed, and
        /// elements that are not DrawDataDirectX are ignored. listData is emptied whenever at least
        /// one valid piece is found.
        /// </summary>
        public override ElvaRo.RenderingEngine.DrawData CombineDrawData(List<ElvaRo.RenderingEngine.DrawData> listData, float oldShiftX, bool isMiteredThickPolyLine = false)
        {
            // A null or empty list, or a null first element, gives null at once.
            if (!(listData != null && listData.Count != 0) || listData[0] == null) return null;

            // Skip empty ones.
            List<DrawDataDirectX> listCopy = new List<DrawDataDirectX>();
            foreach (object d in listData)
            {
                DrawDataDirectX dd3 = d as DrawDataDirectX;
                if (dd3 != null)
                {
                    if (dd3.IsValid(false))
                    {
                        listCopy.Add(dd3);
                    }
                    else
                    {
                        dd3.Dispose();
                    }
                }
            }
            // When no piece is valid, null is returned and listData is not cleared on this path.
            if (listCopy.Count == 0 || listCopy[0] == null) return null;

            int iCount = listCopy.Count;
            // For one valid piece, only that piece goes to ShiftDataX; invalid pieces were already
            // disposed above.
            if (iCount == 1)
            {
                listData.Clear();
                ElvaRo.RenderingEngine.DrawData dd = ShiftDataX(new List<ElvaRo.RenderingEngine.DrawData> { listCopy[0] }, oldShiftX);
                return dd;
            }

            // CombineDrawData() will dispose() listData.
            listData.Clear();
            listData = null;
            DrawDataDirectX ddResult = listCopy[0];

            // ShiftDataX empties the list it receives and returns the shifted first piece. That is
            // why listCopy2 is refilled afterwards with the result, followed by the other valid
            // pieces.
            List<ElvaRo.RenderingEngine.DrawData> listCopy2 = new List<ElvaRo.RenderingEngine.DrawData>(iCount);
            listCopy2.Add(ddResult);
            // If ShiftDataX returns null, that null leads the list and the merge starts from the
            // next valid piece instead.
            ddResult = ShiftDataX(listCopy2, oldShiftX) as DrawDataDirectX;
            listCopy.RemoveAt(0);
            listCopy2.Add(ddResult);
            listCopy2.AddRange(listCopy);
            listCopy.Clear();
            listCopy = null;
            // Merges with disposeOldDDs set, so the pieces after the first are disposed once their
            // data has been copied.
            return CombineDrawData(listCopy2, isMiteredThickPolyLine, true);
        }
        /// <summary>
        /// Keeps only the first piece of listData, disposing every other one and emptying the list,
        /// then adds oldShiftX to the X of each of its vertices. A first piece with no vertices, or
        /// one failing IsValid(false), is disposed and null is returned.
        /// </summary>
        public override ElvaRo.RenderingEngine.DrawData ShiftDataX(List<ElvaRo.RenderingEngine.DrawData> listData, float oldShiftX)
        {
            if (listData == null || listData.Count == 0) return null;
            // A first piece with fewer than one vertex is disposed and the list emptied before
            // returning null.
            if ((listData[0] as DrawDataDirectX).VerticeCount < 1) { (listData[0] as DrawDataDirectX).Dispose(); listData.Clear(); return null; }
            DrawDataDirectX dd = (listData[0] as DrawDataDirectX);

            // Every piece after the first is disposed rather than merged.
            for (int p = 1; p < listData.Count; p++)
                (listData[p] as DrawDataDirectX).Dispose();
            listData.Clear();

            // A zero shift skips the vertex pass and only checks validity.
            if (oldShiftX == 0.0f)
            {
                if (dd.IsValid(false)) return dd;
                else
                {
                    dd.Dispose();
                    return null;
                }
            }
            else if (dd != null)
            {
                if (dd.IsValid(false) == false)
                {
                    dd.Dispose();
                    return null;
                }

                // The array to shift is chosen by Type, and for coloured vertex types also by
                // m_bFastVerticesSupported. For example, a vertex at X = 10 with oldShiftX = 2.5
                // ends at 12.5. Types not listed are returned unshifted.
                if (dd.Type == DrawDataType.LineListPrimitives || dd.Type == DrawDataType.LineStripPrimitives
                    || dd.Type == DrawDataType.TriangleListPrimitives || dd.Type == DrawDataType.Dots)
                {
                    if (m_bFastVerticesSupported == true)
                    {
                        if (dd.FastPrimitiveVertices != null)
                        {
                            int iLen = dd.FastPrimitiveVertices.Length;
                            for (int i1 = 0; i1 < iLen; i1++) dd.FastPrimitiveVertices[i1].X += oldShiftX; // Add new
                        }
                    }
                    else
                    {
                        if (dd.PrimitiveVertices != null)
                        {
                            int iLen = dd.PrimitiveVertices.Length;
                            for (int i1 = 0; i1 < iLen; i1++) dd.PrimitiveVertices[i1].X += oldShiftX; // Add new
                        }
                    }
                }
                else if (dd.Type == DrawDataType.LinesDxLine || dd.Type == DrawDataType.LineStripDxLine)
                {
                    if (dd.DxLineVertices != null)
                    {
                        int iLen = dd.DxLineVertices.Length;
                        for (int i1 = 0; i1 < iLen; i1++) dd.DxLineVertices[i1].X += oldShiftX; // Add new
                    }
                }
                else if (dd.Type == DrawDataType.TexturedTriangleListPrimitives)
                {
                    // Textured vertices are shifted in the same way.
                    if (dd.TextureVertices != null)
                    {
                        int iLen = dd.TextureVertices.Length;
                        for (int i1 = 0; i1 < iLen; i1++) dd.TextureVertices[i1].X += oldShiftX;
                    }
                }
                return dd;
            }
            return null;
        }

    }
}
