/*
 * Turns mesh definitions into vertex buffers, reads transformed vertex positions back out, creates
 * textures, passes effect and shader parameters on, and trims vertex arrays by depth. xwzbe walks
 * the chain of mesh parts linked through sclna. Every part reads vertices from the shared data of
 * the head mesh (sclmy). The part's texture decides whether it gets an untextured or a textured
 * buffer. Each new buffer is filled, finalized with nsotu, registered with ceieh and stored in the
 * part's sclmz, replacing and disposing the previous one. xwzbg and xwzbf change the mesh and then
 * rebuild through xwzbe. The texture overloads all end in CreateTexture, which registers the
 * texture in fcvvv and returns its index. The effect methods share the current effect fcvxz, which
 * xwzbx or xwzbw must set first; until then parameter calls do nothing.
 */
using System;
using System.Collections.Generic;

internal partial class gtaqm : ElvaRo.RenderingEngine.RenderingEngineBase, gtast
{
    /// <summary>
    /// Creates and fills the buffers for surface mesh.
    /// </summary>
    /// <param name="mesh">Definition of mesh.</param>
    public override void xwzbe(gtaoa mesh)
    {
        // Declared outside the part loop. Once an untextured part sets it to -1, every later
        // textured part in the same chain uses -1 as its fallback colour instead of this value.
        int color = ElvaRo.RenderingDefinitions.ColorRD.White.Color;
        gtaoa part = mesh;
        // One vertex store for the whole chain: index lists in every part point into these arrays,
        // so each part's indices must be valid for the head mesh's data.
        gtaoe vertexData = mesh.sclmy;
        // Chooses the order of operands in the face-normal cross products below. Swapping the
        // operands flips the sign of the normal, so this flag decides which side of a triangle
        // counts as the front.
        bool positiveZInOrder = mesh.sclnb;

        // Each part gets its own buffer. The loop ends at the first null link.
        for (; part != null; part = part.sclna)
        {
            // A part is textured only when its sclmt carries a texture object. Otherwise it gets a
            // colour-only buffer.
            if (part.sclmt.iljyi == null)
            {
                // NO TEXTURE
                gtaqf buffer = new gtaqf(this);

                buffer.apfmv = null;
                buffer.wscah = true;

                color = -1; // White

                // DEFINE TRIANGLES
                if (part.sclmx == gtanx.mjqvs)
                {
                    // No index buffer is used. Every index becomes its own vertex, so corners
                    // shared by several triangles are duplicated. For example, 6 indices
                    // describing 2 triangles give 6 vertices.
                    buffer.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

                    int indexCount = part.sclmu.Count;
                    gtamz[] vertices = new gtamz[indexCount];
                    SharpDX.Vector3 previousNormal;
                    previousNormal = default(SharpDX.Vector3);
                    // Steps one triangle at a time. Corners j+1 and j+2 are read directly, so the
                    // index count must be a multiple of three.
                    for (int j = 0; j < indexCount; j += 3)
                    {
                        // Kept for the face-normal fallback, which needs all three corner
                        // positions of the triangle.
                        int first = part.sclmu[j];
                        // For 3 vertex of 1 triangle
                        for (int corner = 0; corner < 3; corner++)
                        {
                            gtamz vertex;
                            vertex = default(gtamz);

                            int position = j + corner;

                            int index = part.sclmu[position]; // Vertex index

                            vertex.npjhv = new SharpDX.Vector3(
                                vertexData.roapo[index].X,
                                vertexData.roapo[index].Y,
                                vertexData.roapo[index].Z);
                            // Per-vertex colours are looked up with the same vertex index as the
                            // position. Without a colour array, every vertex gets the constant
                            // colour.
                            if (vertexData.roapv != null)
                                vertex.npjhx = vertexData.roapv[index];
                            else
                                vertex.npjhx = color;

                            // When no per-corner normal index is present, the vertex index itself
                            // is tried as a normal index. The textured path starts from
                            // int.MaxValue instead, so there a missing per-corner index always
                            // leads to the computed face normal.
                            int normalIndex = index;
                            if ((part.sclmv != null) &&
                                (position < part.sclmv.Count))
                                normalIndex = part.sclmv[position];

                            // A stored normal is used only if it exists and its index is in range.
                            // It is normalized only when it is not already unit length.
                            if ((vertexData.roapp != null) &&
                                (normalIndex < vertexData.roapp.Length))
                            {
                                vertex.npjhw = vertexData.roapp[normalIndex];
                                if (!vertex.npjhw.IsNormalized)
                                    vertex.npjhw.Normalize();

                                // Remembered so that later corners, or degenerate triangles, can
                                // reuse it.
                                previousNormal = vertex.npjhw;
                            }
                            else if (corner == 0)
                            {
                                // No usable stored normal at the first corner, so a flat face
                                // normal is computed once per triangle. Corners 1 and 2 without
                                // stored normals then reuse it through previousNormal.
                                int second = part.sclmu[
                                    (j + 1)],
                                    third = part.sclmu[
                                    (j + 2)];

                                // Worked example: first=(0,0,0), second=(1,0,0), third=(0,1,0).
                                // Then first−second=(−1,0,0) and first−third=(0,−1,0), and their
                                // cross product is (0,0,1). With the flag off the operands swap
                                // and the result is (0,0,−1).
                                if (positiveZInOrder)
                                    vertex.npjhw = SharpDX.Vector3.Cross(
                                        vertexData.roapo[first] - vertexData.roapo[second],
                                        vertexData.roapo[first] - vertexData.roapo[third]);
                                else
                                    vertex.npjhw = SharpDX.Vector3.Cross(
                                        vertexData.roapo[first] - vertexData.roapo[third],
                                        vertexData.roapo[first] - vertexData.roapo[second]);
                                vertex.npjhw.Normalize();

                                // A zero result comes from a degenerate triangle, with repeated or
                                // collinear corners. Such a triangle inherits the last normal. For
                                // the first triangle of a part that is the default zero vector,
                                // because previousNormal is declared anew for each part.
                                if ((vertex.npjhw.X == 0) &&
                                    (vertex.npjhw.Y == 0) &&
                                    (vertex.npjhw.Z == 0))
                                {
                                    vertex.npjhw = previousNormal;
                                }

                                previousNormal = vertex.npjhw;
                            }
                            else
                                vertex.npjhw = previousNormal;

                            // Written at the same position as its index, so the vertex order
                            // follows the index list exactly.
                            vertices[position] = vertex;

                        }

                    }
                    // Array, vertex count, per-vertex byte size (apflp) and vertex kind (apfmj)
                    // are set together. nsotu relies on them matching.
                    buffer.apfmp = vertices;
                    buffer.apflo = buffer.apfmp.Length;
                    // 28 is the total size of the three fields filled above: a 12-byte position, a
                    // 12-byte normal and a 4-byte colour.
                    buffer.apflp = 28;
                    buffer.apfmj = gtaqf.okowx.yffdr;
                }
                else if (part.sclmx == gtanx.mjqvt)
                {
                    // Every two consecutive indices form one segment. Line vertices carry only a
                    // position and the constant colour; no normals and no per-vertex colours.
                    buffer.apflr = SharpDX.Direct3D.PrimitiveTopology.LineList;

                    List<gtant> lineVertices = new List<gtant>();

                    int count = part.sclmu.Count;
                    for (int j = 0; j < count; j++)
                    {
                        gtant lineVertex;
                        lineVertex = default(gtant);
                        lineVertex.ebhwd = vertexData.roapo[part.sclmu[j]];
                        lineVertex.ebhwe = color;
                        lineVertices.Add(lineVertex);
                    }
                    buffer.apfmo = lineVertices.ToArray();
                    buffer.apflo = buffer.apfmo.Length;
                    buffer.apflp = 16;
                    buffer.apfmj = gtaqf.okowx.yffdq;
                }

                // Runs after the arrays and sizes are set. If the part's kind is neither triangles
                // nor lines, the buffer still gets finalized and registered, with no vertex array.
                buffer.nsotu();
                this.ceieh(buffer, false);

                // Remove previous one
                if (part.sclmz != null)
                    part.sclmz.Dispose();
                part.sclmz = buffer;
            }
            else
            {
                // USE TEXTURE
                gtaqf texturedBuffer = new gtaqf(this);
                // A new texture is created from the part's texture object on every rebuild, at
                // full alpha 255. apfkh receives the returned index, which is -1 if creation
                // failed.
                texturedBuffer.apfkh = this.xwzbp(part.sclmt.iljyi, 255);
                texturedBuffer.apfmv = null;
                texturedBuffer.wscah = true;

                int indexCount = part.sclmu.Count;
                if (part.sclmx == gtanx.mjqvs)
                {
                    texturedBuffer.apflr = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

                    List<gtanl> texturedVertices = new List<gtanl>();
                    
                    SharpDX.Vector3 previousNormal;
                    previousNormal = default(SharpDX.Vector3);

                    for (int j = 0; j < indexCount; j += 3)
                    {
                        int first = part.sclmu[j]; // Vertex index
                        for (int corner = 0; corner < 3; corner++)
                        {
                            gtanl vertex;
                            vertex = default(gtanl);
                            int position = j + corner;
                            int index = part.sclmu[position]; // Vertex index
                            vertex.vqtel = vertexData.roapo[index];
                            // A texture coordinate is set only when the part has a per-corner
                            // texture index that is in range. Otherwise the vertex keeps its
                            // default coordinate.
                            if (part.sclmw != null &&
                                position < part.sclmw.Count)
                            {
                                int textureIndex = part.sclmw[position];
                                if (textureIndex < vertexData.roapq.Length)
                                    vertex.vqteo = vertexData.roapq[textureIndex];
                            }
                            if (vertexData.roapv != null)
                                vertex.vqten = vertexData.roapv[index];
                            else
                                vertex.vqten = color;

                            // int.MaxValue means "no index". It can never pass the length test
                            // below, so the face normal is computed unless sclmv supplies an
                            // index.
                            int normalIndex = int.MaxValue;
                            if (part.sclmv != null &&
                                position < part.sclmv.Count)
                                normalIndex = part.sclmv[position]; // Normal index

                            if ((vertexData.roapp != null) &&
                                (normalIndex < vertexData.roapp.Length))
                            {
                                vertex.vqtem = vertexData.roapp[normalIndex];
                                if (!vertex.vqtem.IsNormalized)
                                    vertex.vqtem.Normalize();

                                previousNormal = vertex.vqtem;
                            }
                            else if (corner == 0)
                            {
                                int second = part.sclmu[
                                    (j + 1)],
                                    third = part.sclmu[
                                    (j + 2)];

                                // Same operand order and sign rules as in the untextured path. For
                                // a triangle (0,0,0),(1,0,0),(0,1,0) the result is (0,0,1) when
                                // the flag is set.
                                if (positiveZInOrder)
                                    vertex.vqtem = SharpDX.Vector3.Cross(
                                        vertexData.roapo[first] - vertexData.roapo[second],
                                        vertexData.roapo[first] - vertexData.roapo[third]);
                                else
                                    vertex.vqtem = SharpDX.Vector3.Cross(
                                        vertexData.roapo[first] - vertexData.roapo[third],
                                        vertexData.roapo[first] - vertexData.roapo[second]);
                                vertex.vqtem.Normalize();

                                if ((vertex.vqtem.X == 0) &&
                                    (vertex.vqtem.Y == 0) &&
                                    (vertex.vqtem.Z == 0))
                                {
                                    vertex.vqtem = previousNormal;
                                }
                                previousNormal = vertex.vqtem;
                            }
                            else
                                vertex.vqtem = previousNormal;

                            texturedVertices.Add(vertex);
                        }
                    }

                    // Vertex count, byte size 36 and kind yffdn are set together here, as in the
                    // untextured case.
                    texturedBuffer.apfml = texturedVertices.ToArray();
                    texturedBuffer.apflo = texturedBuffer.apfml.Length;
                    texturedBuffer.apflp = 36;
                    texturedBuffer.apfmj = gtaqf.okowx.yffdn;

                }
                else if (part.sclmx == gtanx.mjqvt)
                {
                    texturedBuffer.apflr = SharpDX.Direct3D.PrimitiveTopology.LineList;

                    List<gtant> lineVertices = new List<gtant>();

                    // For textured line parts, positions come from part.sclmq by list position j,
                    // not through the vertex index list and the shared vertex data.
                    for (int j = 0; j < indexCount; j++)
                    {
                        gtant lineVertex;
                        lineVertex = default(gtant);
                        lineVertex.ebhwd = part.sclmq[j];
                        lineVertex.ebhwe = color;
                        lineVertices.Add(lineVertex);
                    }

                    texturedBuffer.apfmo = lineVertices.ToArray();
                    texturedBuffer.apflo = texturedBuffer.apfmo.Length;
                    texturedBuffer.apflp = 16;
                    texturedBuffer.apfmj = gtaqf.okowx.yffdq;
                }

                // Same finalize, register and replace order as in the untextured branch.
                texturedBuffer.nsotu();
                this.ceieh(texturedBuffer, false);

                // Remove buffers in case there was some
                // defined before.
                if (part.sclmz != null)
                    part.sclmz.Dispose();
                part.sclmz = texturedBuffer;
            }
        }
    }

    /// <summary>
    /// Transforms mesh vertices with the given matrix.
    /// </summary>
    /// <param name="meshes">Mesh definition or array of buffers.</param>
    /// <param name="transform">Coordinate space mapping.</param>
    /// <param name="xValues">Transformed X coordinates.</param>
    /// <param name="yValues">Transformed Y coordinates.</param>
    /// <param name="zValues">Transformed Z coordinates.</param>
    public override void
        xwzbd(object meshes,
        SharpDX.Matrix transform,
        out float[] xValues,
        out float[] yValues,
        out float[] zValues)
    {
        // Single definition asked
        if (meshes is gtaoa)
        {
            // A single mesh definition is handled by the base class helper. That is the only route
            // for this input type.
            ElvaRo.RenderingEngine.RenderingEngineBase.hnqfa(meshes as gtaoa,
                transform, out xValues, out yValues, out zValues);
            return;
        }

        // Any input that is neither a mesh definition nor a buffer array leaves all three outputs
        // null.
        gtaqf[] buffers = meshes as gtaqf[];
        xValues = null;
        yValues = null;
        zValues = null;

        // Null or empty input also returns null arrays, not empty arrays. Callers must check for
        // null.
        if (buffers == null ||
            buffers.Length == 0)
            return;

        // How many vertexes in total?
        int totalCount = 0;
        // Sizes come from apflo, the vertex count set when each buffer was built. Line-only
        // buffers are counted here but not copied below, so their slots stay zero at the end of
        // the arrays.
        for (int i = 0; i < buffers.Length; i++)
            totalCount += buffers[i].apflo;

        xValues = new float[totalCount];
        yValues = new float[totalCount];
        zValues = new float[totalCount];

        int target = 0;

        // Go through all definitions
        for (int bufferIndex = 0; bufferIndex < buffers.Length; bufferIndex++)
        {
            gtaqf buffer = buffers[bufferIndex];

            // Untextured triangle vertices (apfmp) are read up to apflo. Textured ones (apfml) are
            // read up to their array length. A buffer with neither array adds nothing.
            if (buffer.apfmp != null &&
                buffer.apfmp.Length > 0)
            {
                for (int i = 0; i < buffer.apflo; i++)
                {
                    // The point is transformed with w=1 and the resulting W is discarded, with no
                    // perspective divide. Example: a translation by (1,2,3) maps (0,0,0) to x=1,
                    // y=2, z=3.
                    SharpDX.Vector4 transformed =
                        SharpDX.Vector3.Transform(
                        buffer.apfmp[i].npjhv, transform);
                    xValues[target] = transformed.X;
                    yValues[target] = transformed.Y;
                    zValues[target] = transformed.Z;
                    target++;
                }
                continue;
            }
            else if (buffer.apfml != null &&
                buffer.apfml.Length > 0)
            {
                for (int i = 0; i < buffer.apfml.Length; i++)
                {
                    // Builds the w=1 vector explicitly, which gives the same result as the Vector3
                    // overload used above.
                    SharpDX.Vector4 transformed =
                        SharpDX.Vector4.Transform(
                        new SharpDX.Vector4(buffer.apfml[i].vqtel, 1f),
                        transform);
                    xValues[target] = transformed.X;
                    yValues[target] = transformed.Y;
                    zValues[target] = transformed.Z;
                    target++;
                }
                continue;
            }
        }
    }

    /// <summary>
    /// Creates surface mesh using texture.
    /// </summary>
    /// <param name="mesh">Mesh definition.</param>
    /// <param name="texture">Texture.</param>
    public override void
        xwzbg(gtaoa mesh,
        gtass texture)
    {
        // A null mesh is ignored. Otherwise only the head part's sclmt is given the texture, then
        // every part's buffer is rebuilt.
        if (mesh != null)
        {
            gtaoa definition = mesh;

            definition.sclmt.iljyi = texture;
            this.xwzbe(definition);
        }
    }

    /// <summary>
    /// Maps texture coordinates to the surface.
    /// </summary>
    /// <param name="mesh">Mesh definition.</param>
    /// <param name="mapping">Texture coordinate data.</param>
    public override void
        xwzbf(gtaoa mesh,
        int[] mapping)
    {
        if (mesh != null)
        {
            gtaoa definition = mesh;

            // The mapping is applied to the head definition first, then the head's sclnc is copied
            // to every part in the chain before the rebuild, so all parts share it.
            definition.uugxl(mapping);
            for (gtaoa part = definition; part != null; part = part.sclna)
                part.sclnc = definition.sclnc;

            this.xwzbe(definition);
        }
    }

    /// <summary>
    /// Generates array of natural numbers starting from 0.
    /// </summary>
    private uint[] CreateSequentialIndices(int count)
    {
        // Example: count 4 gives {0,1,2,3}. A count of 0 gives an empty array, and a negative
        // count makes array creation throw OverflowException.
        uint[] indices = new uint[count];
        for (uint i = 0; i < count; i++)
            indices[i] = i;

        return indices;
    }

    /// <summary>
    /// Searches matching indexes from sorted vertex array.
    /// </summary>
    private uint[] FindVertexIndices(gtamz[] vertices, gtamz[] sortedVertices)
    {
        // One result per input vertex, in input order. Each one is a separate binary search, and
        // vertices with no match get 0.
        List<uint> indices = new List<uint>();

        foreach (gtamz vertex in vertices)
            indices.Add(this.FindVertexIndex(sortedVertices, vertex));

        return indices.ToArray();
    }

    /// <summary>
    /// Search matching index from sorted vertex array.
    /// </summary>
    private uint FindVertexIndex(gtamz[] sortedVertices, gtamz vertex)
    {
        // Binary search keyed on position X only, so sortedVertices must be sorted ascending by X.
        // An empty array gives high=-1, the loop is skipped, and 0 is returned.
        int low = 0,
            high = sortedVertices.Length - 1;

        // A miss, an out-of-range access and a match at index 0 all return 0, so callers cannot
        // tell them apart.
        try
        {
            while (low <= high)
            {
                // Find middle value from the sorted part of list
                int middle = this.MiddleIndex(low, high);

                // Several vertices can share an X value. Once X matches, the whole run with that X
                // is scanned with Equals. Example: X values [1,2,2,2,5], target at index 3:
                // middle=2 fails Equals; scanning back, index 1 fails and index 0 (X=1) stops the
                // scan; scanning forward, index 3 matches, so 3 is returned.
                if (sortedVertices[middle].npjhv.X == vertex.npjhv.X)
                {
                    // Found value is the same, check the rest

                    // We find it, return corresponding index
                    if (sortedVertices[middle].Equals(vertex))
                        return (uint) middle;

                    // If not, go backwards
                    for (int i = (middle - 1);
                        i >= low &&
                        sortedVertices[middle].npjhv.X ==
                        sortedVertices[i].npjhv.X;
                        i--)
                    {
                        if (sortedVertices[i].Equals(vertex))
                            return (uint) i;
                    }

                    // If not, go forwards
                    for (int i = (middle + 1);
                        i <= high &&
                        sortedVertices[middle].npjhv.X ==
                        sortedVertices[i].npjhv.X;
                        i++)
                    {
                        if (sortedVertices[i].Equals(vertex))
                            return (uint) i;
                    }

                    // No entry with this X matches
                    break;
                }
                // Look next from the right part of sorted list
                else if (sortedVertices[middle].npjhv.X < vertex.npjhv.X)
                    low = middle + 1;
                // Look next from the left part of sorted list
                else
                    high = middle - 1;
            }
        }
        catch (IndexOutOfRangeException)
        {
            // Error
            return 0;
        }

        // Data is not in array?
        return 0;
    }

    /// <summary>
    /// Calculates middle value between two indexes.
    /// </summary>
    private int MiddleIndex(int low, int high)
    {
        // Adding half the distance to low keeps low+high from overflowing int. Example: low=4,
        // high=9 gives 5/2+4=6.
        return (high - low) / 2 + low;
    }

    /// <summary>
    /// Calculates the normalized normal of the triangle starting at the given index.
    /// </summary>
    private SharpDX.Vector3 CalculateTriangleNormal(ref gtamz[] vertices, int start)
    {
        // Edges run from the start corner to the next two, so start+2 must be inside the array.
        // The array is passed by ref but never reassigned.
        SharpDX.Vector3 origin = vertices[start].npjhv,
            firstEdge = new SharpDX.Vector3(
            vertices[(start + 1)].npjhv.X - origin.X,
            vertices[(start + 1)].npjhv.Y - origin.Y,
            vertices[(start + 1)].npjhv.Z - origin.Z),
            secondEdge = new SharpDX.Vector3(
            vertices[(start + 2)].npjhv.X - origin.X,
            vertices[(start + 2)].npjhv.Y - origin.Y,
            vertices[(start + 2)].npjhv.Z - origin.Z);

        // Example: corners (0,0,0),(1,0,0),(0,1,0) give (0,0,1). This matches the flag-set face
        // normal in xwzbe, because the cross product of both negated edges equals that of the
        // edges.
        return SharpDX.Vector3.Normalize(
            SharpDX.Vector3.Cross(firstEdge, secondEdge));
    }

    /// <summary>
    /// Defines a channel texture.
    /// </summary>
    /// <param name="channels">Channels on Y-axis.</param>
    /// <param name="capacity">Capacity of channel, for instance samples on X-axis.</param>
    /// <returns>Buffer index.</returns>
    public override int
        xwzbh(
        int channels,
        int capacity
        )
    {
        // Forwards to xwzbi unchanged.
        return this.xwzbi(channels, capacity);
    }

    /// <summary>
    /// Creates channel texture.
    /// </summary>
    /// <param name="channels">Channels on Y-axis.</param>
    /// <param name="capacity">Capacity of channel.</param>
    /// <returns>Buffer index.</returns>
    public override int
        xwzbi(
        int channels,
        int capacity)
    {
        // ceiec builds the texture from the two counts. It is wrapped in a buffer and registered,
        // and the registry index is returned.
        SharpDX.Direct3D11.Texture2D texture = this.ceiec(channels, capacity);

        // Texture to buffer
        gtaqr buffer = new gtaqr(this,
            texture,
            false);

        // Store buffer and return index
        return fcvvv.dujuv(buffer,
            true);
    }

    /// <summary>
    /// Creates texture from pixel flags and a colour.
    /// </summary>
    /// <param name="filled">Does pixel have colour?</param>
    /// <param name="color">Pixel colour.</param>
    /// <param name="area">Size of texture.</param>
    /// <returns>Buffer index, or -1.</returns>
    public override int
        xwzbp(
        bool[] filled,
        ElvaRo.RenderingDefinitions.ColorRD color,
        ElvaRo.RenderingDefinitions.RectangleRD area)
    {
        // Null flags give -1 without reporting anything.
        if (filled == null)
            return -1;

        // Size is truncated from the rectangle. The pixel count comes from the flag array's
        // length, so the flags are expected to fill width × height.
        int width = (int) area.Width,
            height = (int) area.Height;

        int pixelCount = filled.Length;

        byte[] pixels = new byte[pixelCount * 4];
        // The channels are copied before ivhfw is called on the colour, so the texture uses the
        // values as passed in.
        byte alpha = color.A,
            red = color.R,
            green = color.G,
            blue = color.B;

        color.ivhfw();

        // Fill memory space of texture with data
        for (int pixel = 0; pixel < pixelCount; pixel++)
            if (filled[pixel])
            {
                // Put colour in texture
                int offset = pixel * 4;
                pixels[offset] = blue;
                pixels[(offset + 1)] = green;
                pixels[(offset + 2)] = red;
                pixels[(offset + 3)] = alpha;
            }

        return this.xwzbp(pixels, width, height);
    }

    /// <summary>
    /// Creates texture from bytes.
    /// </summary>
    /// <param name="data">Texture data.</param>
    /// <param name="width">Texture width.</param>
    /// <param name="height">Texture height.</param>
    /// <returns>Buffer index, or -1.</returns>
    public override int
        xwzbp(byte[] data,
        int width,
        int height)
    {
        // Full alpha and no colour table.
        return this.CreateTexture(data,
            width,
            height,
            255,
            null);
    }

    /// <summary>
    /// Creates texture.
    /// </summary>
    /// <param name="data">Texture data.</param>
    /// <param name="width">Texture width.</param>
    /// <param name="height">Texture height.</param>
    /// <param name="alpha">Alpha value, 0 to 255.</param>
    /// <param name="colors">Optional color data.</param>
    /// <returns>Buffer index, or -1.</returns>
    private int CreateTexture(
        byte[] data,
        int width,
        int height,
        int alpha,
        ElvaRo.RenderingDefinitions.ColorRD[] colors = null)
    {
        // Example: if xwzhq returns 4096, a width of 5000 fails. So does a missing device (fcwbx)
        // or a non-positive size. Each of these is reported as a warning and gives -1.
        int maxSize = this.xwzhq();

        // Terminate early if there is no device or texture size is invalid
        if (fcwbx == null ||
            width <= 0 ||
            height <= 0 ||
            maxSize < width ||
            maxSize < height)
        {
            this.hnqcr(ElvaRo.WinForms.Charting.MessageSeverity.Warning, ElvaRo.WinForms.Charting.EngineMessageType.TextureCreateError, gtazj.ekhtl(ElvaRo.WinForms.Charting.EngineMessageType.TextureCreateError), gtbbp.ljpln(23441), this, null, System.DateTime.Now);
            return -1;
        }

        // Texture Create
        gtaqr texture = null; // Buffer
        try
        {
            SharpDX.Direct3D11.Texture2DDescription description;
            description = new SharpDX.Direct3D11.Texture2DDescription();

            description.ArraySize = 1;
            description.BindFlags = SharpDX.Direct3D11.BindFlags.ShaderResource;
            description.CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.Write;
            description.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None;
            description.MipLevels = 1;
            // Default format fcwbz, or a single 8-bit channel format when a colour table is
            // supplied. In that case hnqfi is given the table below.
            description.Format = (colors == null ? fcwbz
                : SharpDX.DXGI.Format.R8_UNorm);
            description.SampleDescription.Count = 1;
            description.SampleDescription.Quality = 0;
            // Dynamic usage goes with the CPU write access set above, so the pixel data can be
            // written into the resource after creation, here through ceidv.
            description.Usage = SharpDX.Direct3D11.ResourceUsage.Dynamic;
            description.Width = width;
            description.Height = height;

            SharpDX.Direct3D11.Texture2D resource = new SharpDX.Direct3D11.Texture2D(fcwbx, description);

            texture = new gtaqr(this,
                resource,
                false);

            this.hnqfi(texture, colors);

            texture.krveo = this;

            this.ceidv(texture, data);

            texture.krvej = texture.krvek = 1f;
            // Alpha is scaled to 0..1. For example, 128 gives about 0.502 and 255 gives 1.
            texture.krvev = alpha / 255f;
        }
        catch (SharpDX.SharpDXException ex)
        {
            // Only SharpDX exceptions are caught and reported, with the exception text added. Any
            // other exception propagates to the caller.
            this.hnqcr(ElvaRo.WinForms.Charting.MessageSeverity.Warning, ElvaRo.WinForms.Charting.EngineMessageType.TextureCreateError, gtazj.ekhtl(ElvaRo.WinForms.Charting.EngineMessageType.TextureCreateError), gtbbp.ljpln(
                    23503) +
                ex.ToString(), this, null, System.DateTime.Now);
            return -1;
        }

        // Store buffer and return index
        return fcvvv.dujuv(texture,
            true);
    }

    /// <summary>
    /// Creates texture from an image source.
    /// </summary>
    /// <param name="source">Image source.</param>
    /// <param name="alpha">Alpha value, 0 to 255.</param>
    /// <returns>Buffer index, or -1.</returns>
    public override int
        xwzbp(
        gtass source,
        int alpha)
    {
        if (source != null)
        {
            // Width and height are truncated to whole pixels. The pixel bytes and the optional
            // colour table both come from the source. A null source gives -1.
            ElvaRo.RenderingDefinitions.SizeFloat size = source.ldlhg();
            return this.CreateTexture(source.ldlhe(true),
                (int) size.Width,
                (int) size.Height,
                alpha,
                source.ldlhh());
        }
        return -1;
    }

    /// <summary>
    /// Calls the current effect and increases the nesting depth.
    /// </summary>
    public override void xwzbq()
    {
        // Must be paired with xwzbt. The nesting counter changes even when no effect is set.
        if (fcvxz != null)
            fcvxz.btnic();

        fcwhs++;
    }

    /// <summary>
    /// Passes the value to the current effect.
    /// </summary>
    /// <param name="value">Value for the effect.</param>
    public override void
        xwzbr(int value)
    {
        if (fcvxz != null)
            fcvxz.btnia(value);
    }

    /// <summary>
    /// Calls the current effect.
    /// </summary>
    public override void xwzbs()
    {
        if (fcvxz != null)
            fcvxz.xvyqz();
    }

    /// <summary>
    /// Calls the current effect and decreases the nesting depth.
    /// </summary>
    public override void xwzbt()
    {
        // Undoes the increment made in xwzbq.
        if (fcvxz != null)
            fcvxz.xvyrb();

        fcwhs--;
    }

    /// <summary>
    /// Calls the current effect.
    /// </summary>
    public override void xwzbu()
    {
        if (fcvxz != null)
            fcvxz.btnib();
    }

    /// <summary>
    /// Returns whether the current effect is set and its flag is on.
    /// </summary>
    public override bool xwzbv()
    {
        // False whenever no effect is set, whatever the flag.
        return (fcvxz != null &&
            fcvxz.sdiuw);
    }

    /// <summary>
    /// Defines effect to be used.
    /// </summary>
    /// <param name="effect">Effect.</param>
    public override void xwzbx(object effect)
    {
        // A direct cast: a non-null object of another type throws InvalidCastException, while null
        // clears the current effect.
        fcvxz = (gtapr) effect;
    }

    /// <summary>
    /// Selects current effect to be used.
    /// </summary>
    /// <param name="effectName">Effect name.</param>
    public override void xwzbw(string effectName)
    {
        // The name is stored even when it selects no effect. In that case fcvxz stays unchanged.
        fcwkd = effectName;

        // The mode in fcwhr decides which two names are recognized. Each name maps to one fixed
        // effect instance.
        if (fcwhr == ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect)
        {
            if (fcwkd == gtbbp.ljpln(23381))
            {
                // When switching to a different instance, each item in the old effect's wtwyw is
                // handed to the new one through btnhd. Reselecting the active effect copies
                // nothing.
                if (fcvxz != fcwhj)
                {
                    if (fcvxz != null)
                        foreach (object item in fcvxz.wtwyw)
                            fcwhj.btnhd(item);
                }
                fcvxz = fcwhj;
            }
            else if (fcwkd == gtbbp.ljpln(23222))
            {
                if (fcvxz != fcwhk)
                {
                    if (fcvxz != null)
                        foreach (object item in fcvxz.wtwyw)
                            fcwhk.btnhd(item);
                }
                fcvxz = fcwhk;
            }
        }
        else if (fcwhr == ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect)
        {
            if (fcwkd == gtbbp.ljpln(23294))
            {
                if (fcvxz != fcwhn)
                {
                    if (fcvxz != null)
                        foreach (object item in fcvxz.wtwyw)
                            fcwhn.btnhd(item);
                }
                fcvxz = fcwhn;
            }
            else if (fcwkd == gtbbp.ljpln(23143))
            {
                if (fcvxz != fcwho)
                {
                    if (fcvxz != null)
                        foreach (object item in fcvxz.wtwyw)
                            fcwho.btnhd(item);
                }
                fcvxz = fcwho;
            }
        }
        else if (fcwhr == ElvaRo.RenderingDefinitions.EffectFlags.PersistentIntensityEffect)
        {
            if (fcwkd == gtbbp.ljpln(23135))
            {
                if (fcvxz != fcwhp)
                {
                    if (fcvxz != null)
                        foreach (object item in fcvxz.wtwyw)
                            fcwhp.btnhd(item);
                }
                fcvxz = fcwhp;
            }
            else if (fcwkd == gtbbp.ljpln(23989))
            {
                if (fcvxz != fcwhq)
                {
                    if (fcvxz != null)
                        foreach (object item in fcvxz.wtwyw)
                            fcwhq.btnhd(item);
                }
                fcvxz = fcwhq;
            }
        }


    }

    /// <summary>
    /// Sets texture parameter.
    /// </summary>
    /// <param name="name">Parameter.</param>
    /// <param name="textureIndex">Texture buffer index.</param>
    public override void
        xwzby(string name,
        int textureIndex)
    {
        // The index is resolved in the registry. An entry that is not a texture buffer is passed
        // as null.
        if (fcvxz != null)
            fcvxz.btnhc<gtaqr>(name, (fcvvv.dujux(textureIndex) as gtaqr));
    }

    /// <summary>
    /// Sets shader parameter.
    /// </summary>
    /// <param name="name">Parameter.</param>
    /// <param name="value">Value.</param>
    public override void
        xwzcf(string name,
        SharpDX.Matrix value)
    {
        if (fcvxz != null)
            fcvxz.btnhc<SharpDX.Matrix>(name, value);
    }

    /// <summary>
    /// Sets shader parameter.
    /// </summary>
    /// <param name="name">Parameter.</param>
    /// <param name="value">Value.</param>
    public override void
        xwzcf(string name,
        SharpDX.Vector3 value)
    {
        if (fcvxz != null)
            fcvxz.btnhc<SharpDX.Vector3>(name, value);
    }

    /// <summary>
    /// Sets shader parameter.
    /// </summary>
    /// <param name="name">Parameter.</param>
    /// <param name="value">Value.</param>
    public override void
        xwzcf(string name,
        bool value)
    {
        if (fcvxz != null)
            fcvxz.btnhc<bool>(name, value);
    }

    /// <summary>
    /// Sets shader parameter.
    /// </summary>
    /// <param name="name">Parameter.</param>
    /// <param name="value">Value.</param>
    public override void
        xwzcf(string name,
        int value)
    {
        if (fcvxz != null)
        {
            // The first two recognized names forward only non-negative values. The third switches
            // to fcwhp, carrying items over, whatever the mode in fcwhr. Any other name is set as
            // a plain int parameter.
            if (gtbbp.ljpln(23926) == name)
            {
                if (0 <= value)
                    fcvxz.btnhv(value);
            }
            else if (gtbbp.ljpln(23731) == name)
            {
                if (0 <= value)
                    fcvxz.btnhw(value);
            }
            else if (gtbbp.ljpln(23582) == name)
            {
                if (fcvxz != fcwhp)
                {
                    if (fcvxz != null)
                        foreach (object item in fcvxz.wtwyw)
                            fcwhp.btnhd(item);
                }
                fcvxz = fcwhp;

                fcvxz.btnhv(value);
            }
            else
                fcvxz.btnhc<int>(name, value);
        }
    }

    /// <summary>
    /// Sets shader parameter.
    /// </summary>
    /// <param name="name">Parameter.</param>
    /// <param name="value">Value.</param>
    public override void
        xwzcf(string name,
        float value)
    {
        if (fcvxz != null)
            fcvxz.btnhc<float>(name, value);
    }

    /// <summary>
    /// Sets shader parameter.
    /// </summary>
    /// <param name="name">Parameter.</param>
    /// <param name="value">Value.</param>
    public override void
        xwzcf(string name,
        SharpDX.Color4 value)
    {
        // Converted to the interop colour with the same component order: red, green, blue, alpha.
        if (fcvxz != null)
            fcvxz.btnhc<SharpDX.Mathematics.Interop.RawColor4>(name,
                new SharpDX.Mathematics.Interop.RawColor4(
                value.Red,
                value.Green,
                value.Blue,
                value.Alpha));
    }

    /// <summary>
    /// Sets shader parameter.
    /// </summary>
    /// <param name="name">Parameter.</param>
    /// <param name="value">Value.</param>
    public override void xwzcf<T>(string name,
        T value)
    {
        if (fcvxz != null)
            fcvxz.btnhc<T>(name,
                value);
    }

    /// <summary>
    /// Cuts the vertex array from the front
    /// depending on the received z value
    /// and updates the buffers.
    /// </summary>
    /// <param name="buffer">The vertex buffer definition</param>
    /// <param name="z">Z to compare with</param>
    /// <param name="cutHigher">Selects which of the two cut functions is used.</param>
    private void CutVertices(gtaqe buffer, float z,
        bool cutHigher)
    {
        // Only the first non-null vertex array in this fixed order is cut. Each branch repeats the
        // same steps for its own vertex type.
        if (buffer.apflt != null)
        {
            eavdy<ElvaRo.RenderingDefinitions.PointFloat> cut = null;
            // The two cut functions return how many leading vertices to drop for the given z. The
            // flag only picks which of the two is used.
            if (cutHigher)
                cut = this.hnqfo<ElvaRo.RenderingDefinitions.PointFloat>;
            else
                cut = this.hnqfp<ElvaRo.RenderingDefinitions.PointFloat>;
            // Cut vertex array
            int cutCount = cut(buffer.apflt, z);

            // Line lists are made of vertex pairs, so an odd count is lowered by one to keep
            // segments whole. For example, a count of 5 becomes 4.
            if (buffer.apflr == SharpDX.Direct3D.PrimitiveTopology.LineList &&
                cutCount % 2 != 0)
                cutCount--;

            // If something to cut
            if (0 < cutCount)
            {
                // Example: 10 vertices with a cut of 4 keep 6, copied starting at source index 4.
                int newLength = buffer.apflt.Length - cutCount; // Length of new array

                // Just copy if not completely cut
                if (0 < newLength)
                {
                    // Copy array
                    ElvaRo.RenderingDefinitions.PointFloat[] previous = buffer.apflt;
                    buffer.apflt = new ElvaRo.RenderingDefinitions.PointFloat[newLength];
                    Array.Copy(previous,
                        cutCount,
                        buffer.apflt,
                        0, newLength);
                }
                // Completely cut - clear array
                else
                {
                    // Only this branch handles a full cut. It clears the array and disposes the
                    // buffer. The other branches end up with a zero-length array instead.
                    buffer.apflt = null;
                    buffer.Dispose();
                }
            }
        }
        else if (buffer.apflw != null)
        {
            eavdy<gtanc> cut = null;
            if (cutHigher)
                cut = this.hnqfo<gtanc>;
            else
                cut = this.hnqfp<gtanc>;

            // Cut vertex array
            int cutCount = cut(buffer.apflw, z);

            if (buffer.apflr == SharpDX.Direct3D.PrimitiveTopology.LineList &&
                cutCount % 2 != 0)
                cutCount--;

            // If something to cut
            if (0 < cutCount)
            {
                // Length of new array
                int newLength = buffer.apflw.Length - cutCount;

                // Example: 8 vertices with a cut of 2 leave a new array of 6 vertices, starting
                // from the old index 2.
                gtanc[] previous = buffer.apflw;
                buffer.apflw = new gtanc[newLength];
                // Copy array
                Array.Copy(previous, cutCount, buffer.apflw, 0, newLength);
            }
        }
        else if (buffer.apflx != null)
        {
            eavdy<gtand> cut = null;
            if (cutHigher)
                cut = this.hnqfo<gtand>;
            else
                cut = this.hnqfp<gtand>;

            // Cut vertex array
            int cutCount = cut(buffer.apflx, z);

            if (buffer.apflr == SharpDX.Direct3D.PrimitiveTopology.LineList &&
                cutCount % 2 != 0)
                cutCount--;

            // If something to cut
            if (0 < cutCount)
            {
                // Length of new array
                int newLength = buffer.apflx.Length - cutCount;

                gtand[] previous = buffer.apflx;
                buffer.apflx = new gtand[newLength];
                // Copy array
                Array.Copy(previous, cutCount, buffer.apflx, 0, newLength);
            }
        }
        else if (buffer.apfly != null)
        {
            eavdy<gtane> cut = null;
            if (cutHigher)
                cut = this.hnqfo<gtane>;
            else
                cut = this.hnqfp<gtane>;

            // Cut vertex array
            int cutCount = cut(buffer.apfly, z);

            if (buffer.apflr == SharpDX.Direct3D.PrimitiveTopology.LineList &&
                cutCount % 2 != 0)
                cutCount--;

            // If something to cut
            if (0 < cutCount)
            {
                // Length of new array
                int newLength = buffer.apfly.Length - cutCount;

                gtane[] previous = buffer.apfly;
                buffer.apfly = new gtane[newLength];
                // Copy array
                Array.Copy(previous, cutCount, buffer.apfly, 0, newLength);
            }
        }
        else if (buffer.apflz != null)
        {
            eavdy<gtanf> cut = null;
            if (cutHigher)
                cut = this.hnqfo<gtanf>;
            else
                cut = this.hnqfp<gtanf>;

            // Cut vertex array
            int cutCount = cut(buffer.apflz, z);

            if (buffer.apflr == SharpDX.Direct3D.PrimitiveTopology.LineList &&
                cutCount % 2 != 0)
                cutCount--;

            // If something to cut
            if (0 < cutCount)
            {
                // Length of new array
                int newLength = buffer.apflz.Length - cutCount;

                gtanf[] previous = buffer.apflz;
                buffer.apflz = new gtanf[newLength];
                // Copy array
                Array.Copy(previous, cutCount, buffer.apflz, 0, newLength);
            }
        }
        else if (buffer.apfma != null)
        {
            eavdy<gtang> cut = null;
            if (cutHigher)
                cut = this.hnqfo<gtang>;
            else
                cut = this.hnqfp<gtang>;

            // Cut vertex array
            int cutCount = cut(buffer.apfma, z);

            if (buffer.apflr == SharpDX.Direct3D.PrimitiveTopology.LineList &&
                cutCount % 2 != 0)
                cutCount--;

            // If something to cut
            if (0 < cutCount)
            {
                // Length of new array
                int newLength = buffer.apfma.Length - cutCount;

                gtang[] previous = buffer.apfma;
                buffer.apfma = new gtang[newLength];
                // Copy array
                Array.Copy(previous, cutCount, buffer.apfma, 0, newLength);
            }
        }

        // Update the values in the buffers
        buffer.nuofp();
        buffer.nsotu();
    }
}
