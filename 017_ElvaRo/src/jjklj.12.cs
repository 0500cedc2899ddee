/*
 * Turns chart geometry into Direct3D 11 draw data and manages the GPU buffers and textures behind
 * it. mudzu expands a grid of outer and inner vertex rings into a triangle list of six vertices
 * per cell, and can add a wireframe built either as styled per-cell polylines or as one line set.
 * mudxe fills a surface and its edge lines from arrays produced by one of three mesh generators.
 * Both pass their draw objects to mtqib, which uploads through mtrkw unless the object already has
 * a buffer and is not flagged for update. The lower helpers pick a draw routine from the first
 * non-empty vertex array, create or rewrite dynamic buffers by mapping with discard, fill a
 * two-row lookup texture, and stream chunked floats into a vertex buffer that grows on demand.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

internal partial class jjklj : RenderingEngineBase, jjknq
{
    /// <summary>
    /// Requires points, outerVertices and innerVertices to have columnCount + 1 entries along the
    /// first index and rowCount along the second, because each cell reads column and column + 1.
    /// surfaceData is reused when it is already a jjklc. surfaceCopy ends up pointing at the same
    /// object, not at a duplicate.
    /// </summary>
    public override void mudzu(ref jjksk surfaceData, ref jjksk surfaceCopy, ref jjksk wireframeData, xwbyv fillColorMode, jjkng wireframeColorSource, bool createWireframe, bool wireframeUsesDataColors, int wireframeColor, float lineWidth, jjkmw linePattern, int patternScale, SharpDX.Vector3 wireframeOffset, jjkmy lineStyle, int columnCount, int rowCount, ref SharpDX.Vector3[][] innerVertices, ref SharpDX.Vector3[][] outerVertices, ref PointDouble3DColored[,] points, double baseLevel, ColorRD fillColor, bool invertNormals, bool skipNormals, ref object userState1, ref object userState2, ref jjkmv renderState)
    {
        // Slots per row are sized for the columnCount cells written. For example, columnCount 3
        // gives 18 slots per row, and rowCount 2 gives count 36.
        int data_Section_Point_count = columnCount * 6;
        int count = rowCount * data_Section_Point_count;
        jjklc surface = null;
        if (surfaceData is jjklc)
        {
            surface = surfaceData as jjklc;
        }
        else
        {
            surface = new jjklc(this)
            {
                mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList
            };
            surfaceData = surface;
        }
        // The vertex array is replaced only when the slot count changes. Otherwise the old array
        // is overwritten in place, which works because the loop below writes every slot.
        if (surface.mtqzy == null || count != surface.mtqzy.Length)
        {
            surface.mtqzy = new jjkjc[count];
            surface.mtrao = count;
            surfaceData = surface;
        }
        // The same value is set for surfaces in mudxe; the LineList edges there use 16 with the
        // jjksi array.
        surface.mtraq = 28;
        surface.mtqzr = jjklc.qmcfl.mtqzy;
        surfaceCopy = surfaceData;
        int index = 0;
        PointDouble3DColored startPoint;
        PointDouble3DColored endPoint;
        SharpDX.Vector3 startInner = default(SharpDX.Vector3);
        SharpDX.Vector3 endInner = default(SharpDX.Vector3);
        SharpDX.Vector3 startOuter = default(SharpDX.Vector3);
        SharpDX.Vector3 endOuter = default(SharpDX.Vector3);
        int fillColorValue = fillColor.mtssf();
        int startColor = 0;
        int endColor = 0;
        // The fill colour comes from each point only in mode mtsid. In every other mode the single
        // fillColor value is used for all vertices.
        bool useDataColors = fillColorMode == xwbyv.mtsid;
        bool storeDataColors = wireframeColorSource == jjkng.mtshz;
        // Entries stay 0 unless storeDataColors is set. The wireframe code below reads them when
        // wireframeUsesDataColors is true.
        int[] dataColors = new int[count];
        int startDataColor = 0;
        int endDataColor = 0;
        for (int row = 0; row < rowCount; row++)
        {
            for (int column = 0; column < columnCount; column++)
            {
                // The first cell of a row reads its start edge from the input arrays. Later cells
                // take the previous cell's end edge, so each shared edge is read only once per
                // row.
                if (column == 0)
                {
                    startPoint = points[column, row];
                    startOuter = outerVertices[column][row];
                    startInner = innerVertices[column][row];
                    startDataColor = startPoint.Color;
                    if (useDataColors)
                    {
                        startColor = startDataColor;
                    }
                    else
                    {
                        startColor = fillColorValue;
                    }
                }
                else
                {
                    startInner = endInner;
                    startOuter = endOuter;
                    startDataColor = endDataColor;
                    if (useDataColors)
                    {
                        startColor = endColor;
                    }
                    else
                    {
                        startColor = fillColorValue;
                    }
                }
                // The end edge of this cell becomes the start edge of the next cell through the
                // else branch above.
                endPoint = points[column + 1, row];
                endOuter = outerVertices[column + 1][row];
                endInner = innerVertices[column + 1][row];
                endDataColor = endPoint.Color;
                if (useDataColors)
                {
                    endColor = endDataColor;
                }
                else
                {
                    endColor = fillColorValue;
                }
                // Each cell writes six consecutive slots forming two triangles: (startOuter,
                // startInner, endOuter) and (endOuter, startInner, endInner). For example, with
                // columnCount 3, row 1 column 2 writes slots 30 to 35.
                surface.mtqzy[index].mtpzj = startColor;
                if (storeDataColors)
                {
                    dataColors[index] = startDataColor;
                }
                // The post-increment moves index to the next slot only after the colour, the
                // optional data colour and the position have all been stored for the current slot.
                surface.mtqzy[index++].mtpzl = startOuter;
                surface.mtqzy[index].mtpzj = startColor;
                if (storeDataColors)
                {
                    dataColors[index] = startDataColor;
                }
                surface.mtqzy[index++].mtpzl = startInner;
                surface.mtqzy[index].mtpzj = endColor;
                if (storeDataColors)
                {
                    dataColors[index] = endDataColor;
                }
                surface.mtqzy[index++].mtpzl = endOuter;
                surface.mtqzy[index].mtpzj = endColor;
                if (storeDataColors)
                {
                    dataColors[index] = endDataColor;
                }
                surface.mtqzy[index++].mtpzl = endOuter;
                surface.mtqzy[index].mtpzj = startColor;
                if (storeDataColors)
                {
                    dataColors[index] = startDataColor;
                }
                surface.mtqzy[index++].mtpzl = startInner;
                surface.mtqzy[index].mtpzj = endColor;
                if (storeDataColors)
                {
                    dataColors[index] = endDataColor;
                }
                surface.mtqzy[index++].mtpzl = endInner;
            }
        }
        // Normals are computed over the finished vertex array. The last argument tells mtrry
        // whether the vertices should be read as a triangle list.
        if (!skipNormals)
        {
            bool invert = invertNormals;
            mtrry(surface.mtqzy, invert, surface.mtran == SharpDX.Direct3D.PrimitiveTopology.TriangleList);
        }
        if (createWireframe)
        {
            // The previous wireframe object is passed to jjksk.mtsbk before wireframeData is
            // replaced at the end of this block.
            jjksk.mtsbk(wireframeData);
            jjklc wireframe = null;
            bool useColors = wireframeUsesDataColors;
            int lineColor = wireframeColor;
            // A non-default line style builds one polyline per cell and merges them afterwards.
            // The default style builds a single vertex array in one pass.
            if (lineStyle != default(jjkmy))
            {
                index = 0;
                List<jjksk> segments = new List<jjksk>();
                SharpDX.Vector3[] polyline = null;
                for (int row = 0; row < rowCount; row++)
                {
                    // k steps through a row's slots in groups of six, so each k is a cell's first
                    // vertex. For example, with columnCount 3, row 1 gives k = 18, 24 and 30.
                    for (int k = row * data_Section_Point_count; k < row * data_Section_Point_count + data_Section_Point_count; k += 6)
                    {
                        SharpDX.Vector3 vertex0 = surface.mtqzy[k].mtpzl;
                        SharpDX.Vector3 vertex1 = surface.mtqzy[k + 1].mtpzl;
                        SharpDX.Vector3 vertex2 = surface.mtqzy[k + 2].mtpzl;
                        SharpDX.Vector3 vertex3 = surface.mtqzy[k + 3].mtpzl;
                        SharpDX.Vector3 vertex4 = surface.mtqzy[k + 4].mtpzl;
                        SharpDX.Vector3 vertex5 = surface.mtqzy[k + 5].mtpzl;
                        index = 0;
                        // Only a row's first cell adds its start edge (vertex0 to vertex1, outer
                        // to inner), giving 8 points. Later cells share that edge with their left
                        // neighbour, so they get 6 points.
                        if (k == row * data_Section_Point_count)
                        {
                            polyline = new SharpDX.Vector3[8];
                            polyline[index++] = vertex0;
                            polyline[index++] = vertex1;
                        }
                        else
                        {
                            polyline = new SharpDX.Vector3[6];
                        }
                        // The points are laid out as pairs, one edge each: outer start to outer
                        // end (vertex0, vertex2), inner start to inner end (vertex4, vertex5), and
                        // inner end to outer end (vertex5, vertex3).
                        polyline[index++] = vertex0;
                        polyline[index++] = vertex2;
                        polyline[index++] = vertex4;
                        polyline[index++] = vertex5;
                        polyline[index++] = vertex5;
                        polyline[index++] = vertex3;
                        for (int l = 0; l < polyline.Length; l++)
                        {
                            polyline[l] = polyline[l] + wireframeOffset;
                        }
                        ColorRD[] polylineColors = new ColorRD[polyline.Length];
                        // colorOffsets maps each polyline point back to the cell slot it was taken
                        // from. For example, point 2 of a 6-point polyline is vertex4, so its
                        // colour is dataColors[k + 4].
                        int[] colorOffsets = (polyline.Length == 8) ? new int[] { 0, 1, 0, 2, 4, 5, 5, 3 } : new int[] { 0, 2, 4, 5, 5, 3 };
                        for (int l = 0; l < polyline.Length; l++)
                        {
                            polylineColors[l] = useColors ? (ColorRD)dataColors[k + colorOffsets[l]] : (ColorRD)lineColor;
                        }
                        jjksk segment = mudwk(polyline, true, lineWidth, lineStyle, linePattern, patternScale, jjkmx.mtrbe, polylineColors, jjkna.mtskj);
                        segments.Add(segment);
                    }
                }
                // The per-cell segments are merged into one draw object, and the result is cast to
                // jjklc.
                wireframe = (mtqhv(segments, false, true) as jjklc);
            }
            else
            {
                // Sizes the arrays from the slot count. For example, columnCount 3 gives 18 slots
                // per row and a sectionSize of 55. With rowCount 2 that is a vertexCount of 110,
                // and both arrays get 220 entries.
                int sectionSize = data_Section_Point_count * 3 + 1;
                int vertexCount = rowCount * sectionSize;
                SharpDX.Vector3[] lineVertices = new SharpDX.Vector3[vertexCount * 2];
                ColorRD[] lineColors = new ColorRD[vertexCount * 2];
                index = 0;
                // Despite its name, this holds the fixed wireframeColor. It is used whenever
                // per-vertex colours are off.
                ColorRD dataColor = (ColorRD)lineColor;
                for (int row = 0; row < rowCount; row++)
                {
                    for (int k = row * data_Section_Point_count; k < row * data_Section_Point_count + data_Section_Point_count; k += 6)
                    {
                        SharpDX.Vector3 vertex0 = surface.mtqzy[k].mtpzl;
                        SharpDX.Vector3 vertex1 = surface.mtqzy[k + 1].mtpzl;
                        SharpDX.Vector3 vertex2 = surface.mtqzy[k + 2].mtpzl;
                        SharpDX.Vector3 vertex3 = surface.mtqzy[k + 3].mtpzl;
                        SharpDX.Vector3 vertex4 = surface.mtqzy[k + 4].mtpzl;
                        SharpDX.Vector3 vertex5 = surface.mtqzy[k + 5].mtpzl;
                        // Writes the same edge pairs, in the same order, as the polyline branch
                        // above. Positions are shifted by wireframeOffset one component at a time.
                        if (k == row * data_Section_Point_count)
                        {
                            lineVertices[index].X = vertex0.X + wireframeOffset.X;
                            lineVertices[index].Y = vertex0.Y + wireframeOffset.Y;
                            lineVertices[index].Z = vertex0.Z + wireframeOffset.Z;
                            if (useColors)
                            {
                                lineColors[index] = (ColorRD)dataColors[k];
                            }
                            else
                            {
                                lineColors[index] = dataColor;
                            }
                            index++;
                            lineVertices[index].X = vertex1.X + wireframeOffset.X;
                            lineVertices[index].Y = vertex1.Y + wireframeOffset.Y;
                            lineVertices[index].Z = vertex1.Z + wireframeOffset.Z;
                            if (useColors)
                            {
                                lineColors[index] = (ColorRD)dataColors[k + 1];
                            }
                            else
                            {
                                lineColors[index] = dataColor;
                            }
                            index++;
                        }
                        lineVertices[index].X = vertex0.X + wireframeOffset.X;
                        lineVertices[index].Y = vertex0.Y + wireframeOffset.Y;
                        lineVertices[index].Z = vertex0.Z + wireframeOffset.Z;
                        if (useColors)
                        {
                            lineColors[index] = (ColorRD)dataColors[k];
                        }
                        else
                        {
                            lineColors[index] = dataColor;
                        }
                        index++;
                        lineVertices[index].X = vertex2.X + wireframeOffset.X;
                        lineVertices[index].Y = vertex2.Y + wireframeOffset.Y;
                        lineVertices[index].Z = vertex2.Z + wireframeOffset.Z;
                        if (useColors)
                        {
                            lineColors[index] = (ColorRD)dataColors[k + 2];
                        }
                        else
                        {
                            lineColors[index] = dataColor;
                        }
                        index++;
                        lineVertices[index].X = vertex4.X + wireframeOffset.X;
                        lineVertices[index].Y = vertex4.Y + wireframeOffset.Y;
                        lineVertices[index].Z = vertex4.Z + wireframeOffset.Z;
                        if (useColors)
                        {
                            lineColors[index] = (ColorRD)dataColors[k + 4];
                        }
                        else
                        {
                            lineColors[index] = dataColor;
                        }
                        index++;
                        lineVertices[index].X = vertex5.X + wireframeOffset.X;
                        lineVertices[index].Y = vertex5.Y + wireframeOffset.Y;
                        lineVertices[index].Z = vertex5.Z + wireframeOffset.Z;
                        if (useColors)
                        {
                            lineColors[index] = (ColorRD)dataColors[k + 5];
                        }
                        else
                        {
                            lineColors[index] = dataColor;
                        }
                        index++;
                        lineVertices[index].X = vertex5.X + wireframeOffset.X;
                        lineVertices[index].Y = vertex5.Y + wireframeOffset.Y;
                        lineVertices[index].Z = vertex5.Z + wireframeOffset.Z;
                        if (useColors)
                        {
                            lineColors[index] = (ColorRD)dataColors[k + 5];
                        }
                        else
                        {
                            lineColors[index] = dataColor;
                        }
                        index++;
                        lineVertices[index].X = vertex3.X + wireframeOffset.X;
                        lineVertices[index].Y = vertex3.Y + wireframeOffset.Y;
                        lineVertices[index].Z = vertex3.Z + wireframeOffset.Z;
                        if (useColors)
                        {
                            lineColors[index] = (ColorRD)dataColors[k + 3];
                        }
                        else
                        {
                            lineColors[index] = dataColor;
                        }
                        index++;
                    }
                }
                // The whole line set is built in a single call with line style jjkmy.mtrab.
                wireframe = (mudwk(lineVertices, true, lineWidth, jjkmy.mtrab, linePattern, patternScale, jjkmx.mtrbe, lineColors, jjkna.mtskj) as jjklc);
            }
            // mtrao is taken from whichever vertex array the wireframe object holds, checked in
            // this order. If none is set, mtrao is left unchanged.
            if (wireframe.mtqzy != null)
            {
                wireframe.mtrao = wireframe.mtqzy.Length;
            }
            else if (wireframe.mtqzx != null)
            {
                wireframe.mtrao = wireframe.mtqzx.Length;
            }
            else if (wireframe.mtrab != null)
            {
                wireframe.mtrao = wireframe.mtrab.Length;
            }
            wireframeData = wireframe;
        }
    }
    /// <summary>
    /// shapeKind must be the default, mtskz or mtsla. For any other value positions stays null and
    /// the method throws at positions.Length. Existing draw objects are reset with muect and
    /// reused; otherwise new ones are created and written back through the ref parameters.
    /// </summary>
    public override void mudxe(ref jjksk surfaceData, ref jjksk edgeData, jjkni mesh, bool closed, SharpDX.Vector3 position, SharpDX.Vector3 size, int fillColor, jjkmw linePattern, int patternScale, jjkmx lineMode, int lineColor, jjknh shapeKind)
    {
        jjklc surface = null;
        if (surfaceData is jjklc)
        {
            surface = (surfaceData as jjklc);
            surface.muect();
        }
        else
        {
            surface = new jjklc(this);
            surface.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            surface.mtraq = 28;
            surface.mtqzr = jjklc.qmcfl.mtqzy;
            surfaceData = surface;
        }
        jjklc edges = null;
        if (edgeData is jjklc)
        {
            edges = (edgeData as jjklc);
            edges.muect();
            // The edge object's mtrai buffer goes through mttqz, the same call mtrqx uses before
            // recreating a buffer.
            mttqz<SharpDX.Direct3D11.Buffer>(ref edges.mtrai);
        }
        else
        {
            edges = new jjklc(this);
            // Edges are drawn as a LineList of jjksi vertices and use a stride value of 16, where
            // surfaces use 28.
            edges.mtran = SharpDX.Direct3D.PrimitiveTopology.LineList;
            edges.mtraq = 16;
            edges.mtqzr = jjklc.qmcfl.mtqzx;
            edgeData = edges;
        }
        SharpDX.Vector3[] positions = null;
        SharpDX.Vector3[] normals = null;
        uint[] indices = null;
        SharpDX.Vector3[] edgePositions = null;
        uint[] edgeIndices = null;
        if (shapeKind == default(jjknh))
        {
            mttvh(mesh, closed, position, size, out positions, out normals, out indices, out edgePositions, out edgeIndices);
        }
        else if (shapeKind == jjknh.mtskz)
        {
            mttvi(mesh, closed, position, size, out positions, out normals, out indices, out edgePositions, out edgeIndices);
        }
        else if (shapeKind == jjknh.mtsla)
        {
            mttvj(mesh, closed, position, size, out positions, out normals, out indices, out edgePositions, out edgeIndices);
        }
        // normals must be at least as long as positions, since both are indexed by the same i.
        int count = positions.Length;
        if (surface.mtqzy == null || surface.mtqzy.Length != count)
        {
            surface.mtqzy = new jjkjc[count];
        }
        for (int i = 0; i < count; i++)
        {
            surface.mtqzy[i].mtpzl = positions[i];
            surface.mtqzy[i].mtpzm = normals[i];
            surface.mtqzy[i].mtpzj = fillColor;
        }
        surface.mtrae = indices;
        surface.mtrao = count;
        // The surface is uploaded by mtqib and then passed to mtrrk. The edges follow the same
        // order at the end of the method.
        mtqib(ref surface, false);
        mtrrk(ref surface);
        // count is taken before mttuu replaces edgePositions. Both edges.mtrao and the copy loop
        // below rely on the array returned by mttuu having that same length.
        count = edgePositions.Length;
        edgePositions = mttuu(mttub, edgePositions, 0.5f);
        edges.mtrae = edgeIndices;
        edges.mtrao = count;
        // Any pattern other than mtsiy is handed to mtrsb, which receives the positions, indices
        // and colour by reference. With mtsiy each edge vertex is copied directly with the single
        // lineColor.
        if (linePattern != jjkmw.mtsiy)
        {
            mtrsb(ref edges, ref edgePositions, ref edgeIndices, lineColor, linePattern, patternScale, true);
        }
        else
        {
            if (edges.mtqzx == null || edges.mtqzx.Length != count)
            {
                edges.mtqzx = new jjksi[count];
            }
            for (int j = 0; j < count; j++)
            {
                edges.mtqzx[j].mtpzl = edgePositions[j];
                edges.mtqzx[j].mtpzj = lineColor;
            }
        }
        mtqib(ref edges, false);
        mtrrk(ref edges);
    }
    /// <summary>
    /// Builds a space-separated list of labels, one for each set FormatSupport flag, in a fixed
    /// order of checks.
    /// </summary>
    private string mtrqq(SharpDX.Direct3D11.FormatSupport formatSupport)
    {
        string text = "";
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.BackBufferCast) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_shader_load ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.Blendable) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_shader_sample_comparison ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.Buffer) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_buffer ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.CastWithinBitLayout) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_mip_autogen ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.CpuLockable) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_cpu_lockable ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.DepthStencil) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_display_scanout ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.Display) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_shader_sample_comparison ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.InputAssemblyIndexBuffer) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_render_target ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.InputAssemblyVertexBuffer) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_blendable ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.Mip) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_depth_stencil ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.MipAutogen) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_texture3d ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.MultisampleLoad) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_texture2d ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.MultisampleRendertarget) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_texture1d ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.MultisampleResolve) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_shader_gather ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.RenderTarget) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_shader_load ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.ShaderGather) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_shader_sample_mono_text ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.ShaderGatherComparison) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_shader_sample ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.ShaderLoad) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_ib ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.ShaderSample) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "d3d11_format_support_vb ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.ShaderSampleComparison) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "multisample_8 ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.ShaderSampleMonoText) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "multisample_4 ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.StreamOutputBuffer) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "resolve_resource ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.Texture1D) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "depth_stencil_load ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.Texture2D) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "render_target_multisampling ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.Texture3D) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "multisample_2 ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.TextureCube) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "shader_merge_logic_operation ";
        }
        if ((formatSupport & SharpDX.Direct3D11.FormatSupport.TypedUnorderedAccessView) != SharpDX.Direct3D11.FormatSupport.None)
        {
            text += "shader_output_merger_blending ";
        }
        // Returns an empty string when no checked flag is set. Otherwise it removes the trailing
        // space, so two matching flags give "a b".
        if (text.Length == 0)
        {
            return text;
        }
        return text.Substring(0, text.Length - 1);
    }
    /// <summary>
    /// WPF-hosted and headless renderers draw into a texture created by mtrqs. Otherwise the target
    /// is swap-chain back buffer 0.
    /// </summary>
    private jjklo mtrqr(int width, int height)
    {
        SharpDX.Direct3D11.Texture2D texture2D = null;
        if (m_bIsWPFControl || m_bHeadless)
        {
            texture2D = mtrqs(width, height);
        }
        else
        {
            texture2D = mtrel.GetBackBuffer<SharpDX.Direct3D11.Texture2D>(0);
        }
        return new jjklo(this, texture2D, false);
    }
    /// <summary>
    /// RenderTarget together with ShaderResource lets the texture be drawn into and later sampled.
    /// It is created shareable only when mtrfu is set, and format and multisampling come from mtrff
    /// and mtrfe.
    /// </summary>
    private SharpDX.Direct3D11.Texture2D mtrqs(int width, int height)
    {
        return new SharpDX.Direct3D11.Texture2D(mtrfd, new SharpDX.Direct3D11.Texture2DDescription
        {
            ArraySize = 1,
            BindFlags = SharpDX.Direct3D11.BindFlags.RenderTarget | SharpDX.Direct3D11.BindFlags.ShaderResource,
            CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.None,
            Format = mtrff,
            MipLevels = 1,
            OptionFlags = (mtrfu ? SharpDX.Direct3D11.ResourceOptionFlags.Shared : SharpDX.Direct3D11.ResourceOptionFlags.None),
            SampleDescription = mtrfe,
            Usage = SharpDX.Direct3D11.ResourceUsage.Default,
            Width = width,
            Height = height
        });
    }
    /// <summary>
    /// Builds a left-handed orthographic projection that maps x from 0 to width, y from 0 at the
    /// top to height at the bottom, and depth from 0 to 1. It is transposed before storing, and
    /// mtrox runs when mtreo is missing or disposed.
    /// </summary>
    private void mtrqt(float width, float height)
    {
        mttty = SharpDX.Matrix.OrthoOffCenterLH(0f, width, height, 0f, 0f, 1f);
        mttty = SharpDX.Matrix.Transpose(mttty);
        if (mtreo == null || mtreo.IsDisposed)
        {
            mtrox();
        }
    }
    /// <summary>
    /// Chooses the draw routine mtqzs and the data kind mtqzr from the first non-empty array, in
    /// this order: mtqzt, mtqzv, mtqzw, mtqzx, mtqzy, mtqzz, mtraa, mtqzu, mtrab. When every array
    /// is null or empty, both fields keep their previous values.
    /// </summary>
    private void mtrqu(ref jjklc drawData)
    {
        if (drawData == null)
        {
            return;
        }
        if (drawData.mtqzt != null && drawData.mtqzt.Length != 0)
        {
            drawData.mtqzr = jjklc.qmcfl.mtqzt;
            // For mtqzt data, a non-zero mtrvl takes priority over a positive mtrap; with neither,
            // mtrit is used.
            if (drawData.mtrvl != 0)
            {
                drawData.mtqzs = mtrjj;
                return;
            }
            if (0 < drawData.mtrap)
            {
                drawData.mtqzs = mtriu;
                return;
            }
            drawData.mtqzs = mtrit;
            return;
        }
        else if (drawData.mtqzv != null && drawData.mtqzv.Length != 0)
        {
            drawData.mtqzr = jjklc.qmcfl.mtqzv;
            if (drawData.mtrac != null)
            {
                drawData.mtqzs = mtrix;
                return;
            }
            drawData.mtqzs = mtriw;
            return;
        }
        else if (drawData.mtqzw != null && drawData.mtqzw.Length != 0)
        {
            drawData.mtqzr = jjklc.qmcfl.mtqzw;
            drawData.mtqzs = mtriv;
            return;
        }
        else if (drawData.mtqzx != null && drawData.mtqzx.Length != 0)
        {
            drawData.mtqzr = jjklc.qmcfl.mtqzx;
            // Line data with an mtqba array gets mtriz instead of mtrjd. Triangle data below
            // follows the same rule with mtriy and mtrja.
            if (drawData.mtqba != null)
            {
                drawData.mtqzs = mtriz;
                return;
            }
            drawData.mtqzs = mtrjd;
            return;
        }
        else if (drawData.mtqzy != null && drawData.mtqzy.Length != 0)
        {
            if (drawData.mtqba != null)
            {
                drawData.mtqzs = mtriy;
            }
            else
            {
                drawData.mtqzs = mtrja;
            }
            drawData.mtqzr = jjklc.qmcfl.mtqzy;
            return;
        }
        else if (drawData.mtqzz != null && drawData.mtqzz.Length != 0)
        {
            drawData.mtqzs = mtrjb;
            drawData.mtqzr = jjklc.qmcfl.mtqzz;
            return;
        }
        else if (drawData.mtraa != null && drawData.mtraa.Length != 0)
        {
            drawData.mtqzs = mtrjc;
            drawData.mtqzr = jjklc.qmcfl.mtraa;
            return;
        }
        else if (drawData.mtqzu != null && drawData.mtqzu.Length != 0)
        {
            drawData.mtqzs = mtrje;
            drawData.mtqzr = jjklc.qmcfl.mtqzu;
            return;
        }
        else if (drawData.mtrab != null && drawData.mtrab.Length != 0)
        {
            drawData.mtqzs = mtrjf;
            drawData.mtqzr = jjklc.qmcfl.mtrab;
        }
    }
    private void mtrqv(int index, jjklc drawData)
    {
    }
    /// <summary>
    /// Upload is skipped when the object already has a buffer, mttrl is false and force is not set.
    /// mtraw runs before the upload through mtrkw, and nothing is uploaded when mtrkw is null.
    /// </summary>
    private void mtqib(ref jjklc drawData, bool force = false)
    {
        if (drawData == null)
        {
            return;
        }
        if (!drawData.mttrl && !force && drawData.mtqxs != null)
        {
            return;
        }
        try
        {
            drawData.mtraw();
            if (mtrkw == null)
            {
                return;
            }
            mtrkw.mtqib(drawData, force);
        }
        catch (SharpDX.SharpDXException ex)
        {
            // On a SharpDX failure the device context mtred is flushed, when present, before the
            // exception is rethrown.
            if (mtred != null)
            {
                mtred.Flush();
            }
            throw ex;
        }
        catch (Exception ex2)
        {
            throw ex2;
        }
    }
    /// <summary>
    /// Writes each optional per-vertex array into its own GPU buffer through mtrqx and then clears
    /// mttrm. Arrays that are null or empty leave their buffers unchanged.
    /// </summary>
    private void mtrqw(jjklc drawData)
    {
        if (drawData is jjkld)
        {
            jjkld indexedData = drawData as jjkld;
            // For jjkld objects with mtrbm set, the mtrbl integers go into mtrbg and mtrbj is
            // called afterwards.
            if (indexedData.mtrbm)
            {
                mtrqx<int>(ref indexedData.mtrbg, indexedData.mtrbl);
                indexedData.mtrbj();
            }
        }
        // mtraj is filled from mtrac (PointFloat) when present, else from mtqba (Vector3), so the
        // two never share the buffer in one call.
        if (drawData.mtrac != null)
        {
            mtrqx<PointFloat>(ref drawData.mtraj, drawData.mtrac);
        }
        else if (drawData.mtqba != null)
        {
            mtrqx<SharpDX.Vector3>(ref drawData.mtraj, drawData.mtqba);
        }
        mtrqx<int>(ref drawData.mtrak, drawData.mtqbc);
        mtrqx<SharpDX.Vector2>(ref drawData.mtral, drawData.mtqaz);
        mtrqx<SharpDX.Vector3>(ref drawData.mtram, drawData.mtqbb);
        drawData.mttrm = false;
    }
    /// <summary>
    /// Creates or rewrites a dynamic, CPU-writable vertex buffer sized to the array. Null or empty
    /// data leaves buffer untouched.
    /// </summary>
    private void mtrqx<T>(ref SharpDX.Direct3D11.Buffer buffer, T[] data) where T : struct
    {
        if (data == null || data.Length == 0)
        {
            return;
        }
        // The byte size is the marshalled size of one element times the length. For example, 100
        // Vector3 values give 12 × 100 = 1200 bytes.
        int sizeInBytes = Marshal.SizeOf(data[0]) * data.Length;
        // A size mismatch releases the old buffer and creates a new one already holding the data.
        // An exact match rewrites the contents through UpdateCpuWritableBuffer.
        if (buffer == null || buffer.Description.SizeInBytes != sizeInBytes)
        {
            if (buffer != null)
            {
                mttqz<SharpDX.Direct3D11.Buffer>(ref buffer);
            }
            buffer = SharpDX.Direct3D11.Buffer.Create<T>(mtrfd, SharpDX.Direct3D11.BindFlags.VertexBuffer, data, sizeInBytes, SharpDX.Direct3D11.ResourceUsage.Dynamic, SharpDX.Direct3D11.CpuAccessFlags.Write, SharpDX.Direct3D11.ResourceOptionFlags.None, 0);
            return;
        }
        UpdateCpuWritableBuffer<T>(buffer, data);
    }
    /// <summary>
    /// Releases a graphics resource, and disposes it only when dispose is requested. A Device is
    /// never disposed here.
    /// </summary>
    internal static void mtrqy(object resource, bool dispose = false)
    {
        if (resource != null)
        {
            IDisposable disposable = resource as IDisposable;
            dispose = (dispose && !(resource is SharpDX.Direct3D11.Device) && disposable != null);
            // Only Texture2D, DXGI Surface and other ComObject resources yield a native pointer.
            // Any other object is disposed when allowed and skipped otherwise.
            IntPtr nativePointer = IntPtr.Zero;
            if (resource is SharpDX.Direct3D11.Texture2D)
            {
                nativePointer = (resource as SharpDX.Direct3D11.Texture2D).NativePointer;
            }
            else if (resource is SharpDX.DXGI.Surface)
            {
                nativePointer = (resource as SharpDX.DXGI.Surface).NativePointer;
            }
            else if (resource is SharpDX.ComObject)
            {
                nativePointer = (resource as SharpDX.ComObject).NativePointer;
            }
            else
            {
                if (!dispose)
                {
                    return;
                }
                disposable.Dispose();
                return;
            }
            int refCount = 1;
            if (dispose)
            {
                if (nativePointer != IntPtr.Zero)
                {
                    // AddRef followed by Release returns the reference count as it stood before
                    // this pair. For example, a count of 3 gives AddRef 4 and Release 3.
                    refCount = Marshal.AddRef(nativePointer);
                    refCount = Marshal.Release(nativePointer);
                }
                // With dispose set and a count of 1 or less, the object is disposed. Otherwise,
                // including when dispose is false, one native reference is released, so a count of
                // 3 drops to 2.
                if (refCount <= 1)
                {
                    disposable.Dispose();
                    return;
                }
            }
            if (nativePointer != IntPtr.Zero)
            {
                Marshal.Release(nativePointer);
            }
        }
    }
    /// <summary>
    /// A disposed or null buffer is ignored. The array must fit the buffer; mtrqx makes the sizes
    /// match before calling this.
    /// </summary>
    internal void UpdateCpuWritableBuffer<T>(SharpDX.Direct3D11.Buffer DestBuffer, T[] InArray) where T : struct
    {
        if (DestBuffer == null || DestBuffer.IsDisposed)
        {
            return;
        }
        SharpDX.DataStream stream;
        // Locking mtred keeps this map, write and unmap from interleaving with other users of the
        // same context. WriteDiscard hands back fresh memory, so data the GPU may still be reading
        // is not overwritten.
        lock (mtred)
        {
            mtred.MapSubresource(DestBuffer, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out stream);
            stream.WriteRange(InArray);
            mtred.UnmapSubresource(DestBuffer, 0);
        }
        stream.Dispose();
    }
    /// <summary>
    /// Fills a two-row float4 texture. Row 0 holds every value array packed back to back as plain
    /// floats, and row 1 holds one colour per entry. values must have no more rows than colors, and
    /// its total float count must fit in 4 × the texture width.
    /// </summary>
    public override unsafe void muebk(ColorRD[] colors, float[][] values)
    {
        int count = colors.Length;
        // The texture is recreated only when it is missing or narrower than colors.Length, never
        // shrunk. On recreation the view mtrlp is released so it is rebuilt below.
        if (mtrlo == null || mtrlo.Description.Width < count)
        {
            SharpDX.Direct3D11.Texture2DDescription description = new SharpDX.Direct3D11.Texture2DDescription
            {
                ArraySize = 1,
                BindFlags = SharpDX.Direct3D11.BindFlags.ShaderResource,
                CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.Write,
                Format = SharpDX.DXGI.Format.R32G32B32A32_Float,
                MipLevels = 1,
                OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None,
                SampleDescription = new SharpDX.DXGI.SampleDescription(1, 0),
                Usage = SharpDX.Direct3D11.ResourceUsage.Dynamic,
                Width = count,
                Height = 2
            };
            if (mtrlo != null)
            {
                mtrlo.Dispose();
            }
            mtrlo = new SharpDX.Direct3D11.Texture2D(mtrfd, description);
            mttqz<SharpDX.Direct3D11.ShaderResourceView>(ref mtrlp);
        }
        SharpDX.DataBox dataBox = mtred.MapSubresource(mtrlo, 0, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);
        float* valuePtr = (float*)dataBox.DataPointer.ToPointer();
        // Row 1 starts one RowPitch after the mapped start, because rows can be padded beyond
        // width × 16 bytes.
        SharpDX.Mathematics.Interop.RawColor4* colorPtr = (SharpDX.Mathematics.Interop.RawColor4*)(dataBox.DataPointer.ToInt64() + dataBox.RowPitch);
        for (int i = 0; i < values.GetLength(0); i++)
        {
            for (int j = 0; j < values[i].Length; j++)
            {
                valuePtr[j] = values[i][j];
            }
            // Values are packed without padding. For example, three arrays of 4 floats fill 12
            // floats, exactly the 3 texels of row 0 for a width of 3.
            valuePtr += values[i].Length;
            *(colorPtr++) = jjkop.mtsua(colors[i]);
        }
        mtred.UnmapSubresource(mtrlo, 0);
        // The view is built once per texture and kept across calls until the texture is recreated.
        if (mtrlp == null)
        {
            SharpDX.Direct3D11.ShaderResourceViewDescription viewDescription = default(SharpDX.Direct3D11.ShaderResourceViewDescription);
            viewDescription.Buffer.ElementCount = 1;
            viewDescription.Buffer.ElementOffset = 0;
            viewDescription.Buffer.ElementWidth = 16;
            viewDescription.Dimension = SharpDX.Direct3D.ShaderResourceViewDimension.Texture2D;
            viewDescription.Format = mtrlo.Description.Format;
            viewDescription.Texture2D.MipLevels = 1;
            viewDescription.Texture2D.MostDetailedMip = 0;
            mtrlp = new SharpDX.Direct3D11.ShaderResourceView(mtrfd, mtrlo, viewDescription);
        }
    }
    /// <summary>
    /// Streams a ring of float chunks into a vertex buffer and returns true when the buffer was
    /// rewritten from the start. Sizes are counted in floats, with a stride of 4 bytes each.
    /// </summary>
    internal unsafe bool UpdateCpuWritableBuffer(jjkle drawData)
    {
        bool discarded = false;
        // When mtrby is set, writing restarts at offset 0 instead of appending after mtrbn.
        if (drawData.mtrby)
        {
            drawData.mtrbn = 0;
        }
        int required = drawData.mtrbu;
        int stride = 4;
        if (drawData.mtqxs == null || drawData.mtrbo < required)
        {
            // Leaves room for 1000 floats beyond the requirement, so small increases avoid
            // reallocation. For example, a required 5000 gives a capacity of 6000 and 24000 bytes.
            int capacity = required + 1000;
            int sizeInBytes = stride * capacity;
            jjkkz bufferDescription = new jjkkz
            {
                mtqxu = SharpDX.Direct3D11.BindFlags.VertexBuffer,
                mtqxv = SharpDX.Direct3D11.CpuAccessFlags.Write,
                mtqxx = SharpDX.Direct3D11.ResourceOptionFlags.None,
                mtqxw = SharpDX.Direct3D11.ResourceUsage.Dynamic
            };
            if (drawData.mtqxs != null)
            {
                drawData.mtqxs.Dispose();
            }
            drawData.mtqxs = mtrkw.mtqws(bufferDescription, sizeInBytes, stride, false);
            drawData.mtrbo = capacity;
            // A new buffer starts empty, so mtrby forces the full rewrite below.
            drawData.mtrby = true;
        }
        // A rewrite starts from chunk mtrbp, calls mtrca, marks data as pending in mtrbx and
        // resets the write offset.
        if (drawData.mtrby)
        {
            drawData.mtrbq = drawData.mtrbp;
            drawData.mtrca();
            drawData.mtrbx = true;
            drawData.mtrbn = 0;
            discarded = true;
        }
        // Writing happens only when chunks exist and data is pending. Both flags are cleared
        // first, so the next call appends unless something sets them again.
        if (drawData.mtrbt != null && drawData.mtrbx)
        {
            drawData.mtrby = false;
            drawData.mtrbx = false;
            // WriteDiscard is used for a full rewrite. Otherwise WriteNoOverwrite appends behind
            // data the GPU may still be using.
            SharpDX.Direct3D11.MapMode mapMode = (discarded ? SharpDX.Direct3D11.MapMode.WriteDiscard : SharpDX.Direct3D11.MapMode.WriteNoOverwrite);
            SharpDX.DataBox dataBox;
            lock (mtred)
            {
                dataBox = mtred.MapSubresource(drawData.mtqxs.mtqzc, 0, mapMode, SharpDX.Direct3D11.MapFlags.None);
            }
            // The byte offset is mtrbn × 4. For example, 250 floats already written give 1000
            // bytes.
            long offset = drawData.mtrbn * stride;
            int chunkIndex = drawData.mtrbq;
            int chunkCount = drawData.mtrbv;
            float* ptr = (float*)new IntPtr(dataBox.DataPointer.ToInt64() + offset).ToPointer();
            // Copies mtrbs chunks starting at mtrbq, wrapping the chunk index to 0 on reaching
            // mtrbv. A null chunk writes nothing and adds nothing to mtrbn.
            for (int i = 0; i < drawData.mtrbs; i++)
            {
                float[] chunk = drawData.mtrbt[chunkIndex];
                if (chunk == null)
                {
                    continue;
                }
                // Copies in groups of four and then the leftover floats. For example, a length of
                // 10 gives two groups of four and a remainder of 2.
                int remainder = chunk.Length & 3;
                int aligned = chunk.Length - remainder;
                int position = 0;
                for (; position < aligned; position += 4)
                {
                    *ptr = chunk[position];
                    ptr[1] = chunk[position + 1];
                    ptr[2] = chunk[position + 2];
                    ptr[3] = chunk[position + 3];
                    ptr += 4;
                }
                for (int j = 0; j < remainder; j++)
                {
                    *(ptr++) = chunk[position++];
                }
                drawData.mtrbn += chunk.Length;
                chunkIndex++;
                if (chunkCount <= chunkIndex)
                {
                    chunkIndex = 0;
                }
            }
            // Only the map and the unmap hold the lock; the copy between them runs without it.
            lock (mtred)
            {
                mtred.UnmapSubresource(drawData.mtqxs.mtqzc, 0);
            }
        }
        return discarded;
    }
}
