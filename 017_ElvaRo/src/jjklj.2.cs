/*
 * Builds and converts vertex data for 3D drawing. A box, a sphere, a cylinder or cone with an
 * optional bottom-to-top color blend, and a ring-shaped surface are each generated as a fresh
 * jjklc. Each holds a TriangleList topology, per-vertex positions, normals and colors, and a uint
 * index array. mudxb turns indexed jjklc data into an unindexed copy. mudxc walks a chain of jjksp
 * nodes and replaces each node's jjklc with one built from a shared table of positions, normals,
 * colors and texture coordinates; mtthd and mttfz change a palette or colors and then call it.
 * Every builder sets the vertex array together with three fields that must agree with it: mtqzr
 * (which array is active), mtraq (its stride) and mtrao (its vertex count).
 */
using ElvaRo.RenderingEngine;
using System;

/// <summary>
/// RenderingEngine implements LightningChart rendering primitive creation. 
/// This includes shapes, 3D shapes, meshes etc.
/// </summary>
internal partial class jjklj : ElvaRo.RenderingEngine.RenderingEngineBase, jjknq
{
    /// <summary>
    /// Clones the PrimitiveBase object specified
    /// </summary>
    /// <param name="primitive">PrimitiveBase object</param>
    /// <returns>A copy of the specified PrimitiveBase object</returns>
    public override jjksk mudxb(jjksk primitive)
    {
        // Get the input data to be able to cast it down to our specific type jjklc
        jjklc vertData = primitive as jjklc;

        // Check if the input jjksk cast is possible on our type
        if (vertData == null)
        {
            // Only jjklc data can be cloned; a null primitive or any other jjksk type gives null
            // instead of an exception.
            return null;
        }

        // Create a new jjklc type to used as cloned return value
        jjklc retVertData = new jjklc(this);

        // Set the topology
        retVertData.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

        // Copy the content of the vertex data
        if (vertData.mtqzu != null)
        {
            // Triangles vertex data
            if (vertData.mtraf != null)
            {
                // Get number of vertices
                int nCount = vertData.mtraf.Length;

                // Copy the index for the vertex data
                retVertData.mtqzu = new jjkji[nCount];

                // Set the vertex format sie
                retVertData.mtraq = 36;
                // mtqzr names the array that is active, and mtraq (36 for this layout) and mtrao
                // are set with it. All three are set together in every branch.
                retVertData.mtqzr = jjklc.qmcfl.mtqzu;
                retVertData.mtrao = nCount;

                // Copy the vertex data by the specified indexes
                for (int i = 0; i < nCount; i++)
                {
                    // Expands the indexed data: entry i of mtraf names a source vertex, which is
                    // copied into slot i. Example: mtraf {0,1,2,2,1,3} over four source vertices
                    // gives six vertices, with source vertices 1 and 2 each appearing twice. An
                    // mtraf value outside the source array throws IndexOutOfRangeException.
                    retVertData.mtqzu[i] = vertData.mtqzu[vertData.mtraf[i]];
                }
            }
        }
        else if (vertData.mtqzy != null) // Vertex data
        {
            // This branch runs only when mtqzu is null. The branches exclude each other, so a
            // jjklc carrying several arrays is cloned from the first one found, in the order
            // mtqzu, mtqzy, mtqzz, mtraa.
            if (vertData.mtraf != null)
            {
                // Get number of vertices
                int nCount = vertData.mtraf.Length;

                // Set the vertex format sie
                retVertData.mtraq = 28;

                retVertData.mtqzr = jjklc.qmcfl.mtqzy;
                retVertData.mtrao = nCount;

                // Copy the index for the vertex data
                retVertData.mtqzy = new jjkjc[nCount];

                // Copy the vertex data by the specified indexes
                for (int i = 0; i < nCount; i++)
                {
                    retVertData.mtqzy[i] = vertData.mtqzy[vertData.mtraf[i]];
                }
            }
        }
        else if (vertData.mtqzz != null) // Vertex data
        {
            // The mtqzz layout also uses the 28 stride but keeps its own jjkjd element type and
            // layout tag.
            if (vertData.mtraf != null)
            {
                // Get number of vertices
                int nCount = vertData.mtraf.Length;

                // Set the vertex format sie
                retVertData.mtraq = 28;

                retVertData.mtqzr = jjklc.qmcfl.mtqzz;
                retVertData.mtrao = nCount;

                // Copy the index for the vertex data
                retVertData.mtqzz = new jjkjd[nCount];

                // Copy the vertex data by the specified indexes
                for (int i = 0; i < nCount; i++)
                {
                    retVertData.mtqzz[i] = vertData.mtqzz[vertData.mtraf[i]];
                }
            }
        }
        else if (vertData.mtraa != null) // Point data
        {
            // The point layout uses the 16 stride; it is the last kind checked.
            if (vertData.mtraf != null)
            {
                // Get number of vertices
                int nCount = vertData.mtraf.Length;

                // Set the vertex format sie
                retVertData.mtraq = 16;

                retVertData.mtqzr = jjklc.qmcfl.mtraa;
                retVertData.mtrao = nCount;

                // Copy the index for the vertex data
                retVertData.mtraa = new jjksj[nCount];

                // Copy the vertex data by the specified indexes
                for (int i = 0; i < nCount; i++)
                {
                    retVertData.mtraa[i] = vertData.mtraa[vertData.mtraf[i]];
                }
            }
        }

        // If the active array exists but mtraf is null, or no array is set, the clone returned has
        // only its topology assigned and no vertex array.
        return retVertData;
    }

    /// <summary>Creates a 3D rectangular prism primitive.</summary>
    /// <param name="width">Width of prism</param>
    /// <param name="height">Height of prism</param>
    /// <param name="depth">Depth of prism</param>
    /// <returns>Vertex data of the prism</returns>
    public override jjksk mudxd(float width, float height, float depth)
    {
        // Builds a box centred on the origin from 24 vertices, four per face. Corners are repeated
        // on each face they belong to, so each face carries its own flat normal.
        jjklc verticeData = new jjklc(this);

        // Set topology
        verticeData.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

        const int numQuads = 6;
        int vertexCountPerQuad = 4;
        // 6 faces × 4 corners = 24 vertices; the 36 indices below form two triangles per face.
        int totalVertices = numQuads * vertexCountPerQuad;
        var unformedVertices = new jjkjc[totalVertices];

        int i = 0;
        // The half extents make the box symmetric about the origin: width 2, height 4, depth 6 put
        // the corners at x = ±1, y = ±2, z = ±3.
        float halfWidth = width / 2;
        float halfHeight = height / 2;
        float halfDepth = depth / 2;

        {
            // The first face lies in the plane z = -halfDepth with normal -Z. On every face,
            // vertices 0 and 3 are opposite corners, so the index pattern 0-1-2, 2-1-3 splits the
            // quad along the 1–2 diagonal.
            unformedVertices[i].mtpzl = new SharpDX.Vector3(-halfWidth, -halfHeight, -halfDepth);
            // i advances only on the normal assignment, so each pair of statements fills one
            // vertex.
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, 0, -1);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(-halfWidth, halfHeight, -halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, 0, -1);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(halfWidth, -halfHeight, -halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, 0, -1);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(halfWidth, halfHeight, -halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, 0, -1);

            // Right
            unformedVertices[i].mtpzl = new SharpDX.Vector3(halfWidth, -halfHeight, -halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(1, 0, 0);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(halfWidth, halfHeight, -halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(1, 0, 0);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(halfWidth, -halfHeight, halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(1, 0, 0);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(halfWidth, halfHeight, halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(1, 0, 0);

            // Back
            unformedVertices[i].mtpzl = new SharpDX.Vector3(halfWidth, -halfHeight, halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, 0, 1);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(halfWidth, halfHeight, halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, 0, 1);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(-halfWidth, -halfHeight, halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, 0, 1);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(-halfWidth, halfHeight, halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, 0, 1);

            // Left
            unformedVertices[i].mtpzl = new SharpDX.Vector3(-halfWidth, -halfHeight, halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(-1, 0, 0);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(-halfWidth, halfHeight, halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(-1, 0, 0);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(-halfWidth, -halfHeight, -halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(-1, 0, 0);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(-halfWidth, halfHeight, -halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(-1, 0, 0);

            // Top
            unformedVertices[i].mtpzl = new SharpDX.Vector3(-halfWidth, halfHeight, -halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, 1, 0);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(-halfWidth, halfHeight, halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, 1, 0);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(halfWidth, halfHeight, -halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, 1, 0);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(halfWidth, halfHeight, halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, 1, 0);

            // Bottom
            unformedVertices[i].mtpzl = new SharpDX.Vector3(halfWidth, -halfHeight, -halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, -1, 0);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(halfWidth, -halfHeight, halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, -1, 0);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(-halfWidth, -halfHeight, -halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, -1, 0);
            unformedVertices[i].mtpzl = new SharpDX.Vector3(-halfWidth, -halfHeight, halfDepth);
            unformedVertices[i++].mtpzm = new SharpDX.Vector3(0, -1, 0);
        }

        // Every vertex gets the same packed white color; i is 24 here, the number of vertices
        // written.
        int v2 = ElvaRo.RenderingDefinitions.ColorRD.White.mtssf();
        for (int v = 0; v < i; v++)
        {
            unformedVertices[v].mtpzj = v2;
        }

        // Face f uses base index b = 4 × f, and the triangles (b, b+1, b+2) and (b+2, b+1, b+3)
        // cover its quad with the same winding on all six faces.
        uint[] indices = new uint[]
        {
            0,1,2,  2,1,3,
            4,5,6,  6,5,7,
            8,9,10, 10,9,11,
            12,13,14,   14,13,15,
            16,17,18,   18,17,19,
            20,21,22,   22,21,23,
        };
        // mtrae holds the 36 indices, while mtrao below counts vertices (24), not indices.
        verticeData.mtrae = indices;
        verticeData.mttrn = true;

        verticeData.mtrao = i;
        verticeData.mtraq = 28;
        verticeData.mtqzr = jjklc.qmcfl.mtqzy;
        verticeData.mtqzy = unformedVertices;

        return verticeData;
    }

    /// <summary>Create a sphere of the specified radius and number of segments</summary>
    /// <param name="radius">Radius of sphere</param>
    /// <param name="segmentsCount">Number of segments around the vertical axis</param>
    /// <param name="height">Number of stacks from top to bottom</param>
    /// <returns>Vertex data of the sphere</returns>
    public override jjksk mudxf(float radius, int segmentsCount, int height)
    {
        // Builds a sphere centred on the origin around the Y axis. It has a north pole vertex,
        // height - 1 rings of segmentsCount vertices each, and a south pole vertex. These are
        // joined by triangle fans at the poles and two-triangle quads between neighbouring rings.
        var vertData = new jjklc(this);

        // set topology
        vertData.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

        vertData.mtraq = 28;
        vertData.mtqzr = jjklc.qmcfl.mtqzy;

        float x;
        float y;
        float z;
        float currentY;
        double phiStep;
        double thetaStep;
        uint i = 0;
        int indexCount = 0;

        int v3 = ElvaRo.RenderingDefinitions.ColorRD.White.mtssf();
        // Allocates room for height + 1 rings, but only height - 1 are filled, and the array is
        // trimmed after the south pole is written. Example: height 4 and segmentsCount 8 allocate
        // 42 entries and use 26.
        var tmp = new jjkjc[2 + (height + 1) * segmentsCount];
        // Each pole fan uses 3 indices per segment (segmentsCount × 6 for both), and each of the
        // height - 2 bands between rings uses 6 per segment. For height 4 and segmentsCount 8 that
        // is 48 + 96 = 144.
        var idx = new uint[segmentsCount * 3 * 2 + (height - 2) * 6 * segmentsCount];
        // Index 0 is the north pole at (0, radius, 0); the top fan below refers to it by that
        // index.
        tmp[(int)i].mtpzl = new SharpDX.Vector3(0, radius, 0);
        tmp[(int)i].mtpzj = v3;
        tmp[(int)i++].mtpzm = new SharpDX.Vector3(0, 1, 0); // N

        // thetaStep spaces the rings evenly from the north pole (theta 0) to the south pole (theta
        // PI), and phiStep spaces the vertices evenly around each ring.
        thetaStep = Math.PI / height;
        phiStep = 2 * Math.PI / segmentsCount;

        // Compute vertices for each stack ring 
        float currentTheta;
        float currentPhi;
        // Ring j sits at theta = j × thetaStep, and j runs from 1 to height - 1 because the poles
        // at theta 0 and PI are single vertices.
        for (int j = 1; j < height; j++)
        {
            if (j == height)
            {
                currentTheta = (float)Math.PI;
            }
            else
            {
                currentTheta = (float)(j * thetaStep);
            }

            // y is the ring's height and currentY is the ring's radius in the XZ plane. With
            // radius 1 and theta PI/2, the ring is the equator: y = 0 and ring radius 1.
            y = (float)(radius * Math.Cos(currentTheta));
            currentY = (float)(Math.Sin(currentTheta) * radius);

            for (int k = 0; k < segmentsCount; k++)
            {
                if (k == segmentsCount)
                {
                    currentPhi = 0;
                }
                else
                {
                    currentPhi = (float)(k * phiStep);
                }

                // Vertex k sits at angle k × phiStep around Y. A vertex at k = segmentsCount would
                // coincide with vertex 0, so the ring is closed by index wrap-around instead.
                x = (float)(currentY * Math.Cos(currentPhi));
                z = (float)(currentY * Math.Sin(currentPhi));

                tmp[(int)i].mtpzl = new SharpDX.Vector3(x, y, z);
                tmp[(int)i].mtpzj = v3;
                // On a sphere centred at the origin, the normalized position is the outward
                // normal.
                tmp[(int)i++].mtpzm = SharpDX.Vector3.Normalize(new SharpDX.Vector3(x, y, z));
            }
        }

        // The south pole goes last, so its index is 1 + (height - 1) × segmentsCount.
        tmp[(int)i].mtpzl = new SharpDX.Vector3(0, -radius, 0);
        tmp[(int)i].mtpzj = v3;
        tmp[(int)i++].mtpzm = new SharpDX.Vector3(0, -1, 0); // S

        if (tmp.Length != (int)i)
        {
            // Trims tmp to the vertices actually written, so its length matches mtrao.
            Array.Resize(ref tmp, (int)i);
        }

        indexCount = 0;
        // The top fan uses triangle (0, j + 1, j) for first-ring vertex j (1-based). The last
        // triangle wraps to (0, 1, segmentsCount).
        for (uint j = 1; j <= segmentsCount; j++)
        {
            idx[indexCount++] = 0;
            if (j == segmentsCount)
            {
                idx[indexCount++] = 1;
            }
            else
            {
                idx[indexCount++] = (j + 1);
            }

            idx[indexCount++] = j;
        }

        uint i0 = 1;
        // Band j joins ring j, which starts at i0 + j × ring, to ring j + 1. Example with
        // segmentsCount 8: band 0 at k = 7 uses upper vertices 8 and 1 and lower vertices 16 and
        // 9.
        uint ring = (uint)(segmentsCount);
        for (uint j = 0; j < height - 2; j++)
        {
            for (uint k = 0; k < segmentsCount; k++)
            {
                uint nextK = 0;
                uint indx1 = i0 + (j + 1) * ring + k;
                uint indx2 = 0;
                // The last k wraps nextK and indx2 back to the first vertex of their rings, which
                // closes the band.
                if (k == segmentsCount - 1)
                {
                    nextK = i0 + j * ring;
                    indx2 = i0 + (j + 1) * ring;
                }
                else
                {
                    nextK = i0 + j * ring + k + 1;
                    indx2 = i0 + (j + 1) * ring + k + 1;
                }

                // Each quad gives two triangles, (upper k, upper k+1, lower k) and (lower k, upper
                // k+1, lower k+1), wound like the top fan.
                idx[indexCount++] = (i0 + j * ring + k);
                idx[indexCount++] = nextK;
                idx[indexCount++] = indx1;

                idx[indexCount++] = indx1;
                idx[indexCount++] = nextK;
                idx[indexCount++] = indx2;
            }
        }

        // lastIndex is the south pole and i1 is the first vertex of the last ring. Example with
        // segmentsCount 8 and height 4: i = 26, lastIndex = 25, i1 = 17, and the last ring is
        // 17..24.
        uint lastIndex = i - 1;
        uint i1 = (uint)(lastIndex - ring);
        for (uint j = 0; j < segmentsCount; j++)
        {

            // The bottom fan lists the pole and then ring vertices in increasing order, the
            // reverse direction of the top fan. Seen from outside, this gives both caps the same
            // winding as the bands.
            idx[indexCount++] = lastIndex;
            if (j == segmentsCount - 1)
            {
                idx[indexCount++] = (lastIndex - 1);
                idx[indexCount++] = i1;
            }
            else
            {
                idx[indexCount++] = (i1 + j);
                idx[indexCount++] = (i1 + j + 1);
            }
        }
        
        vertData.mtrae = idx;
        // mtqal receives the number of indices written; in the running example that is 144, the
        // full length of idx.
        vertData.mtqal = indexCount;
        vertData.mttrn = true;
        vertData.mtqzy = tmp;
        vertData.mtraq = 28;
        vertData.mtqzr = jjklc.qmcfl.mtqzy;
        // mtrao counts vertices, 26 in the example.
        vertData.mtrao = (int)i;
        return vertData;
    }

    /// <summary>Create a cylinder.</summary>
    /// <param name="bottomRadius">Cylinder bottom radius</param>
    /// <param name="topRadius">Cylinder top radius.</param>
    /// <param name="height">Cylinder height.</param>
    /// <param name="segments">Cylinder slices.</param>
    /// <param name="stacks">Number of stacks.</param>
    public override jjksk mudxg(float bottomRadius, float topRadius, float height, int segments, int stacks)
    {
        // Passes white for both end colors, so mtqhp yields a cylinder of a single color.
        int v = ElvaRo.RenderingDefinitions.ColorRD.White.mtssf();
        return mtqhp(bottomRadius, topRadius, height, segments, stacks, v, v);
    }

    /// <summary>Creates a cylinder whose side color changes from the bottom color to the top color.</summary>
    internal jjksk mtqhp(float bottomRadius, float topRadius, float height, int segments, int stacks, int topColor, int bottomColor)
    {
        // Builds a closed cylinder or cone frustum along Z from -height/2 to +height/2, one wedge
        // per segment. Each wedge is a bottom cap triangle, then stacks side quads of four
        // vertices, then a top cap triangle. No vertex is shared between wedges or stacks, so
        // every face keeps its own flat normal.
        var verticeData = new jjklc(this);
        // Set topology
        verticeData.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

        uint ind = 0;
        int idx = 0;
        float halfHeight = height / 2;
        // Per segment this uses 6 cap vertices plus 4 per stack, and 6 cap indices plus 6 per
        // stack. Example: segments 16 and stacks 2 give 224 vertices and 288 indices.
        var vertices = new jjkjc[6 * segments + segments * stacks * 4];
        var indices = new uint[6 * segments + segments * stacks * 6];
        double angle = 0;
        double da = 2 * Math.PI / segments; // in radians

        float heightStep = 0;

        for (int i = 0; i < segments; ++i)
        {
            // The last wedge starts at -da instead of the accumulated angle. Its far edge
            // therefore lands exactly on angle 0, where the first wedge starts, and the side
            // closes without rounding drift.
            if (i == segments - 1)
            {
                angle = -da;
            }

            float cosa = (float)Math.Cos(angle);
            float cosada = (float)Math.Cos(angle + da);
            float sina = (float)Math.Sin(angle);
            float sinada = (float)Math.Sin(angle + da);

            // bottom cap
            indices[idx++] = ind;
            // The bottom cap triangle is the centre, the rim point at angle + da, and the rim
            // point at angle. All three face -Z and use bottomColor.
            vertices[(int)ind].mtpzl = new SharpDX.Vector3(0, 0, -halfHeight);
            vertices[(int)ind].mtpzj = bottomColor;
            vertices[(int)ind++].mtpzm = new SharpDX.Vector3(0, 0, -1); // normal

            float x = cosada * bottomRadius;
            float y = sinada * bottomRadius;
            indices[idx++] = ind;
            vertices[(int)ind].mtpzl = new SharpDX.Vector3(x, y, -halfHeight);
            vertices[(int)ind].mtpzj = bottomColor;
            vertices[(int)ind++].mtpzm = new SharpDX.Vector3(0, 0, -1); // normal

            x = cosa * bottomRadius;
            y = sina * bottomRadius;
            indices[idx++] = ind;
            vertices[(int)ind].mtpzl = new SharpDX.Vector3(x, y, -halfHeight);
            vertices[(int)ind].mtpzj = bottomColor;
            vertices[(int)ind++].mtpzm = new SharpDX.Vector3(0, 0, -1); // normal

            // The radius changes linearly from bottomRadius to topRadius over the stacks: bottom
            // 2, top 1 and 4 stacks give steps of -0.25. stackHeightStep splits the height evenly.
            float stackRadiusStep = (topRadius - bottomRadius) / stacks;
            float stackRadius = bottomRadius;
            float stackHeightStep = height / stacks;
            float z = -halfHeight;
            float xa = cosada * bottomRadius;
            float ya = sinada * bottomRadius;
            // x2/y2 and xa/ya carry the upper edge of the previous stack, at angle and angle + da,
            // so each stack starts exactly where the one below ended. They start on the bottom
            // rim.
            float x2 = x;
            float y2 = y;
            float newZ = z + stackHeightStep;
            int c = bottomColor;
            int newC = topColor;
            for (int j = 0; j < stacks; ++j)
            {
                // The last stack takes its radius and z from the top values instead of the
                // accumulated ones, so its upper edge sits exactly at halfHeight and topRadius.
                if (j == stacks - 1)
                {
                    stackRadius = topRadius - stackRadiusStep;
                    z = halfHeight - stackHeightStep;
                    newZ = halfHeight;
                }
                else
                {
                    newZ = z + stackHeightStep;
                }

                // With several stacks, the lower ring of stack j gets the blend at fraction j /
                // (stacks - 1) and its upper ring (j + 1) / (stacks - 1), clamped to topColor from
                // 1 up. Example, stacks 3: stack 0 uses 0 and 0.5, stack 1 uses 0.5 and 1, stack 2
                // uses 1 and topColor. With one stack, c and newC stay bottomColor and topColor.
                if (1 < stacks)
                {
                    if (j == 0)
                    {
                        c = bottomColor;
                    }
                    else
                    {
                        heightStep = (float)j / (float)(stacks - 1);

                        c = mttwg(bottomColor, topColor, heightStep);
                    }

                    heightStep = (float)(j + 1) / (float)(stacks - 1);

                    if (1 <= heightStep)
                    {
                        newC = topColor;
                    }
                    else
                    {
                        newC = mttwg(bottomColor, topColor, heightStep);
                    }
                }

                // v0 is the lower edge at angle, reused from the previous stack's v2 position.
                x = x2;
                y = y2;

                indices[idx++] = ind;
                vertices[(int)ind].mtpzl = new SharpDX.Vector3(x, y, z);
                vertices[(int)ind++].mtpzj = c;

                // v1 is the lower edge at angle + da. The first stack computes it from stackRadius
                // (bottomRadius there); later stacks reuse the previous v3.
                if (j == 0)
                {
                    x = cosada * stackRadius;
                    y = sinada * stackRadius;
                }
                else
                {
                    x = xa;
                    y = ya;
                }

                indices[idx++] = ind;
                vertices[(int)ind].mtpzl = new SharpDX.Vector3(x, y, z);
                vertices[(int)ind++].mtpzj = c;

                // v2 is the upper edge at angle, at the next radius; it is also saved for the next
                // stack's v0.
                x2 = x = cosa * (stackRadius + stackRadiusStep);
                y2 = y = sina * (stackRadius + stackRadiusStep);
                indices[idx++] = ind;
                vertices[(int)ind].mtpzl = new SharpDX.Vector3(x, y, newZ);
                vertices[(int)ind++].mtpzj = newC;

                // The second triangle reuses v2 and v1 before v3 is added, so the triangles are
                // (v0, v1, v2) and (v2, v1, v3).
                indices[idx++] = ind - 1;
                indices[idx++] = ind - 2;

                // v3 is the upper edge at angle + da; it is saved for the next stack's v1.
                xa = x = cosada * (stackRadius + stackRadiusStep);
                ya = y = sinada * (stackRadius + stackRadiusStep);
                indices[idx++] = ind;
                vertices[(int)ind].mtpzl = new SharpDX.Vector3(x, y, newZ);
                vertices[(int)ind++].mtpzj = newC;

                // Compute & set the normal
                SharpDX.Vector3 normal = mtqih(ref vertices, (int)ind - 4);
                // mtqih derives a normal from the quad starting at v0. When that normal is zero,
                // the fallback crosses v2 - v3 with v1 - v3, taken from the three indices written
                // last.
                if (normal.X == 0 && normal.Y == 0 && normal.Z == 0)
                {
                    SharpDX.Vector3 a = new SharpDX.Vector3(vertices[(int)indices[idx - 3]].mtpzl.X - vertices[(int)indices[idx - 1]].mtpzl.X, vertices[(int)indices[idx - 3]].mtpzl.Y - vertices[(int)indices[idx - 1]].mtpzl.Y, vertices[(int)indices[idx - 3]].mtpzl.Z - vertices[(int)indices[idx - 1]].mtpzl.Z);
                    SharpDX.Vector3 b = new SharpDX.Vector3(vertices[(int)indices[idx - 2]].mtpzl.X - vertices[(int)indices[idx - 1]].mtpzl.X, vertices[(int)indices[idx - 2]].mtpzl.Y - vertices[(int)indices[idx - 1]].mtpzl.Y, vertices[(int)indices[idx - 2]].mtpzl.Z - vertices[(int)indices[idx - 1]].mtpzl.Z);

                    normal = SharpDX.Vector3.Normalize(SharpDX.Vector3.Cross(a, b));
                }

                // All four quad vertices share one normal, so the side is flat-shaded per stack
                // and segment.
                for (uint ix = ind - 4; ix < ind; ++ix)
                {
                    vertices[(int)ix].mtpzm = normal; // normal
                }

                stackRadius += stackRadiusStep;
                z += stackHeightStep;
            }

            // top cap
            x = cosada * topRadius;
            y = sinada * topRadius;
            // The top cap lists the rim point at angle + da before the centre, the opposite
            // winding of the bottom cap, which matches its +Z normal.
            indices[idx++] = ind;
            vertices[(int)ind].mtpzl = new SharpDX.Vector3(x, y, halfHeight);
            vertices[(int)ind].mtpzj = topColor;
            vertices[(int)ind++].mtpzm = new SharpDX.Vector3(0, 0, 1); // normal

            indices[idx++] = ind;
            vertices[(int)ind].mtpzl = new SharpDX.Vector3(0, 0, halfHeight);
            vertices[(int)ind].mtpzj = topColor;
            vertices[(int)ind++].mtpzm = new SharpDX.Vector3(0, 0, 1); // normal

            x = cosa * topRadius;
            y = sina * topRadius;
            indices[idx++] = ind;
            vertices[(int)ind].mtpzl = new SharpDX.Vector3(x, y, halfHeight);
            vertices[(int)ind].mtpzj = topColor;
            vertices[(int)ind++].mtpzm = new SharpDX.Vector3(0, 0, 1); // normal
            
            angle += da;
        }

        verticeData.mtrae = indices;
        verticeData.mttrn = true;
        // mtrao is the number of vertices written, which fills the vertices array exactly.
        verticeData.mtrao = (int)ind;
        verticeData.mtraq = 28;
        verticeData.mtqzr = jjklc.qmcfl.mtqzy;
        verticeData.mtqzy = vertices;
        return verticeData;
    }

    /// <summary>Create a ring surface composed of triangles around the Z axis.</summary>
    /// <param name="width">Inner size of the ring</param>
    /// <param name="height">Outer size of the ring</param>
    /// <param name="segmentWidth">Number of segments around the ring tube</param>
    /// <param name="segmentHeight">Number of segments around the ring axis</param>
    /// <returns>Vertex data of the ring surface</returns>
    public override jjksk mudxh(float width, float height, int segmentWidth, int segmentHeight)
    {
        float x = 0;
        float y = 0;
        int indexCount = 0;
        uint i = 0;
        float x1;
        float z1;
        float y1;
        float y2;

        // k runs one past segmentWidth, but k = 0 writes nothing, so each row still yields
        // segmentWidth quads.
        int segWidth = segmentWidth + 1;
        int segHeight = segmentHeight;
        // Both sizes are first scaled by 1.4. width becomes the distance from the Z axis to the
        // tube centre, and diameter, half the difference, is the tube radius. Example: width 1 and
        // height 2 give 1.4 and 0.7.
        width *= 1.4f;
        height *= 1.4f;
        float diameter = (height - width) / 2;

        var vertData = new jjklc(this);
        vertData.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

        // Both arrays are sized for 6 entries per quad. Indices use all 6, but vertices use only
        // 4, so only i entries of vertices are filled and mtrao is set from i. Example:
        // segmentWidth 8 and segmentHeight 12 give 96 quads, 576 indices and 384 of 576 vertex
        // slots used.
        var indices = new uint[6 * segmentWidth * segmentHeight];
        var vertices = new jjkjc[6 * segmentWidth * segmentHeight];

        int v = ElvaRo.RenderingDefinitions.ColorRD.White.mtssf();
        // x is the angle around the Z axis, stepped by incrementY, and y is the angle around the
        // tube, stepped by incrementX.
        float incrementY = 2 * (float)Math.PI / segmentHeight;
        float incrementX = 2 * (float)Math.PI / segmentWidth;
        for (int j = 0; j < segHeight; j++)
        {
            // The last row starts at -incrementY, so its far edge ends exactly at angle 0, where
            // the first row begins.
            if (j == segmentHeight - 1)
            {
                x = -incrementY;
            }
            else
            {
                x = j * incrementY;
            }

            for (int k = 0; k < segWidth; k++)
            {
                // The same wrap around the tube: this column ends exactly at angle 0.
                if (k == segmentWidth - 1)
                {
                    y = -incrementX;
                }
                else
                {
                    y = k * incrementX;
                }

                // The tube point at angle y is pushed out from the Z axis by width + diameter ×
                // cos y and lifted along Z by diameter × sin y.
                float xPos = (float)Math.Cos(x) * (width + diameter * (float)Math.Cos(y));
                float yPos = (float)Math.Sin(x) * (width + diameter * (float)Math.Cos(y));
                float zPos = (float)Math.Sin(y) * diameter;

                if (k != 0)
                {
                    // v0 sits at (x, y); i - 0 is simply the index of the vertex about to be
                    // written.
                    indices[indexCount++] = i - 0;

                    vertices[(int)i].mtpzl = new SharpDX.Vector3(xPos, yPos, zPos);
                    vertices[(int)i++].mtpzj = v;

                    // v1 sits at (x + incrementY, y), one step around the axis; y1, z1 and y2 hold
                    // its X, Y and Z.
                    y1 = (float)(Math.Cos(x + incrementY) * (width + diameter * (float)Math.Cos(y)));
                    z1 = (float)(Math.Sin(x + incrementY) * (width + diameter * (float)Math.Cos(y)));
                    y2 = (float)Math.Sin(y) * diameter;

                    indices[indexCount++] = i - 0;

                    vertices[(int)i].mtpzl = new SharpDX.Vector3(y1, z1, y2);
                    vertices[(int)i++].mtpzj = v;

                    // v2 sits at (x, y + incrementX), one step around the tube.
                    x1 = (float)Math.Cos(x) * (width + diameter * (float)Math.Cos(y + incrementX));
                    y1 = (float)Math.Sin(x) * (width + diameter * (float)Math.Cos(y + incrementX));
                    y2 = (float)Math.Sin(y + incrementX) * diameter;

                    indices[indexCount++] = i - 0;

                    vertices[(int)i].mtpzl = new SharpDX.Vector3(x1, y1, y2);
                    vertices[(int)i++].mtpzj = v;

                    // The normal of triangle v0, v1, v2 from mtqih is given to all four quad
                    // vertices.
                    SharpDX.Vector3 normal = mtqih(ref vertices, (int)i - 3);
                    vertices[(int)i - 3].mtpzm = normal;
                    vertices[(int)i - 2].mtpzm = normal;
                    vertices[(int)i - 1].mtpzm = normal;

                    // The second triangle is (v1, v3, v2): i - 2 names v1 before v3 is written and
                    // v2 after it.
                    indices[indexCount++] = i - 2;

                    // v3 sits at (x + incrementY, y + incrementX), the corner opposite v0.
                    xPos = (float)Math.Cos(x + incrementY) * (width + diameter * (float)Math.Cos(y + incrementX));
                    yPos = (float)Math.Sin(x + incrementY) * (width + diameter * (float)Math.Cos(y + incrementX));
                    zPos = (float)Math.Sin(y + incrementX) * diameter;

                    indices[indexCount++] = i - 0;

                    vertices[(int)i].mtpzl = new SharpDX.Vector3(xPos, yPos, zPos);
                    vertices[(int)i].mtpzj = v;
                    vertices[(int)i++].mtpzm = normal;

                    indices[indexCount++] = i - 2;
                }
            }
        }

        vertData.mtrae = indices;
        vertData.mttrn = true;
        vertData.mtrao = (int)i;
        vertData.mtraq = 28;
        vertData.mtqzr = jjklc.qmcfl.mtqzy;
        vertData.mtqzy = vertices;
        return vertData;
    }

    /// <summary>
    /// Creates image primitive data to be drawn into a rectangle
    /// </summary>
    /// <param name="imageBytes">imageSource's byte array in RGBA32 pixel format</param>
    /// <param name="imageWidth">imageSource's width</param>
    /// <param name="imageHeight">imageSource's height</param>
    /// <param name="rotateRadians">Angle in radians that the image is to be rotated</param>
    /// <returns>Image primitive data</returns>
    public override jjksz mudxi(byte[] imageBytes, int imageWidth, int imageHeight, int rotateRadians)
    {
        jjklh ImageData = new jjklh(this);
        // mudzx fills the new jjklh from the pixel bytes, size and rotation; this method only
        // allocates it and returns it.
        mudzx(ImageData, imageBytes, imageWidth, imageHeight, rotateRadians);
        return ImageData;
    }

    /// <summary>
    /// Creates triangle based data by creating enough triangle strips to contain all specified polygons.
    /// </summary>
    public override void mudxc(jjksp mesh3D)
    {
        // Rebuilds the jjklc of each node reached through mttsq, starting at mesh3D. The shared
        // tables in mesh and the doubleSided flag are read from mesh3D once and used for every
        // node.
        int vertexColor = ElvaRo.RenderingDefinitions.ColorRD.White.Color;
        jjksp current = mesh3D;
        jjkst mesh = mesh3D.mttsp;
        bool doubleSided = mesh3D.mtsfs;

        while (current != null)
        {
            // A node without a palette gets plain vertices. A node with one takes the else branch,
            // which builds vertices with texture coordinates and an mtqah built from the palette.
            if (current.mttsk.mttsg == null)
            {
                var primData = new jjklc(this);
                // No index array is built: vertices are expanded so that each three entries of
                // mttsl form one triangle, or for wire meshes each entry is one line vertex.
                primData.mtrae = null;
                primData.mttrn = true;

                // From here on, vertexColor stays -1 for later nodes too. A textured node reached
                // before any plain one still falls back to White.Color.
                vertexColor = -1;
                if (current.mttso == jjksm.mttsa)
                {
                    //triangle mesh
                    primData.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

                    // Each entry of mttsl gives one output vertex, and mttsl is read in groups of
                    // three.
                    int primCount = current.mttsl.Count;
                    var vertexArray = new jjkjc[primCount];
                    SharpDX.Vector3 prevNormal = new SharpDX.Vector3();

                    //construct triangle meshes
                    for (int i = 0; i < primCount; i += 3)
                    {
                        int ind0 = current.mttsl[i];

                        for (int j = 0; j < 3; j++)
                        {
                            var vertex = new jjkjc();
                            int vertexInd = i + j;
                            int ind = current.mttsl[vertexInd];

                            // The position comes from the shared table at the index named by
                            // mttsl.
                            vertex.mtpzl = new SharpDX.Vector3(mesh.mttsh[ind].X, mesh.mttsh[ind].Y, mesh.mttsh[ind].Z);

                            // Per-vertex colors, when present, are indexed by the same position
                            // index; otherwise vertexColor is used.
                            if (mesh.mttte != null)
                            {
                                vertex.mtpzj = mesh.mttte[ind];
                            }
                            else
                            {
                                vertex.mtpzj = vertexColor;
                            }

                            // Without a normal index list, the normal table is looked up by
                            // position index. An index beyond mttsi falls through to a computed
                            // face normal.
                            int normalInd = ind;
                            if (current.mttsm != null && vertexInd < current.mttsm.Count)
                            {
                                normalInd = current.mttsm[vertexInd];
                            }

                            if (mesh.mttsi != null && normalInd < mesh.mttsi.Length)
                            {
                                vertex.mtpzm = mesh.mttsi[normalInd];
                                if (!vertex.mtpzm.IsNormalized) vertex.mtpzm.Normalize();
                                prevNormal = vertex.mtpzm;
                            }
                            else
                            {
                                //normals were absent from data, calculate and set to all triangle members
                                if (j == 0)
                                {
                                    // The face normal comes from the triangle's three positions
                                    // and is computed once, at its first vertex. doubleSided swaps
                                    // the cross-product operands, which flips the normal. A
                                    // degenerate triangle gives a zero vector, and prevNormal is
                                    // used instead; it is zero for the first triangle.
                                    int ind1 = current.mttsl[i + 1];
                                    int ind2 = current.mttsl[i + 2];

                                    if (doubleSided)
                                    {
                                        vertex.mtpzm = SharpDX.Vector3.Cross(mesh.mttsh[ind0] - mesh.mttsh[ind1], mesh.mttsh[ind0] - mesh.mttsh[ind2]);
                                    }
                                    else
                                    {
                                        vertex.mtpzm = SharpDX.Vector3.Cross(mesh.mttsh[ind0] - mesh.mttsh[ind2], mesh.mttsh[ind0] - mesh.mttsh[ind1]);
                                    }
                                    vertex.mtpzm.Normalize();
                                    if (vertex.mtpzm.X == 0 && vertex.mtpzm.Y == 0 && vertex.mtpzm.Z == 0)
                                    {
                                        vertex.mtpzm = prevNormal;
                                    }
                                    prevNormal = vertex.mtpzm;
                                }
                                else
                                {
                                    // The second and third vertices take prevNormal. That is
                                    // usually the face normal computed at j = 0, or the table
                                    // normal of the previous vertex if it had one.
                                    vertex.mtpzm = prevNormal;
                                }
                            }
                            vertexArray[vertexInd] = vertex;
                        }
                    }

                    primData.mtqzy = vertexArray;

                    // mtrao counts expanded vertices, equal to mttsl.Count.
                    primData.mtrao = primData.mtqzy.Length;
                    primData.mtraq = 28;
                    primData.mtqzr = jjklc.qmcfl.mtqzy;
                }
                else if (current.mttso == jjksm.mttsb)
                {
                    //wire mesh
                    primData.mtran = SharpDX.Direct3D.PrimitiveTopology.LineList;

                    // For a wire mesh, each mttsl entry becomes one position-and-color vertex.
                    // LineList pairs them in order, so entries 0-1, 2-3 and so on are the
                    // segments.
                    var verts = new System.Collections.Generic.List<jjksi>();
                    for (int i = 0, ii = current.mttsl.Count; i < ii; i++)
                    {
                        var position = new jjksi();
                        position.mtpzl = mesh.mttsh[current.mttsl[i]];
                        position.mtpzj = vertexColor;
                        verts.Add(position);
                    }
                    primData.mtqzx = verts.ToArray();

                    primData.mtrao = primData.mtqzx.Length;
                    primData.mtraq = 16;
                    primData.mtqzr = jjklc.qmcfl.mtqzx;
                }
                // muect and mtqib run only after the arrays and layout fields are set. The node's
                // old mtrzl is disposed after the new data is built, then replaced.
                primData.muect();
                mtqib(ref primData, false);

                if (current.mtrzl != null)
                {
                    current.mtrzl.Dispose();
                }

                current.mtrzl = primData;
            }
            else
            {
                var primData = new jjklc(this);

                // In the textured path, mtqah is produced by mtqig from the palette with 255 as
                // its second argument. Vertices use the jjkji layout with stride 36.
                primData.mtqah = mtqig(current.mttsk.mttsg, 255);
                primData.mtrae = null;
                primData.mttrn = true;
                int primCount = current.mttsl.Count;

                if (current.mttso == jjksm.mttsa)
                {
                    primData.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;

                    var vertexList = new System.Collections.Generic.List<jjkji>();
                    SharpDX.Vector3 prevNormal = new SharpDX.Vector3();

                    for (int i = 0; i < primCount; i += 3)
                    {
                        int ind0 = current.mttsl[i];

                        for (int j = 0; j < 3; j++)
                        {
                            var vertex = new jjkji();
                            int vertexInd = i + j;
                            int ind = current.mttsl[vertexInd];

                            vertex.mtpzl = mesh.mttsh[ind];

                            // Texture coordinates are set only when mttsn has an entry for this
                            // vertex and that entry lies inside mttsj; otherwise mtpzv keeps its
                            // initial value.
                            if (current.mttsn != null)
                            {
                                if (vertexInd < current.mttsn.Count)
                                {
                                    int texture = current.mttsn[vertexInd];
                                    if ((texture < mesh.mttsj.Length))
                                        vertex.mtpzv = mesh.mttsj[texture];
                                }
                            }

                            if (mesh.mttte != null)
                            {
                                vertex.mtpzj = mesh.mttte[ind];
                            }
                            else
                            {
                                vertex.mtpzj = vertexColor;
                            }

                            // Unlike the plain path, normalInd starts at Int32.MaxValue, so the
                            // normal table is used only through an explicit mttsm entry. Without
                            // one, the face normal is computed.
                            int normalInd = Int32.MaxValue;
                            if (current.mttsm != null && vertexInd < current.mttsm.Count)
                            {
                                normalInd = current.mttsm[vertexInd];
                            }

                            if (mesh.mttsi != null && normalInd < mesh.mttsi.Length)
                            {
                                vertex.mtpzm = mesh.mttsi[normalInd];
                                if (!vertex.mtpzm.IsNormalized) vertex.mtpzm.Normalize();
                                prevNormal = vertex.mtpzm;
                            }
                            else
                            {
                                // normals were absent from data, calculate and set to all triangle members
                                if (j == 0)
                                {
                                    int ind1 = current.mttsl[i + 1];
                                    int ind2 = current.mttsl[i + 2];

                                    if (doubleSided)
                                    {
                                        vertex.mtpzm = SharpDX.Vector3.Cross(mesh.mttsh[ind0] - mesh.mttsh[ind1], mesh.mttsh[ind0] - mesh.mttsh[ind2]);
                                    }
                                    else
                                    {
                                        vertex.mtpzm = SharpDX.Vector3.Cross(mesh.mttsh[ind0] - mesh.mttsh[ind2], mesh.mttsh[ind0] - mesh.mttsh[ind1]);
                                    }
                                    vertex.mtpzm.Normalize();
                                    if (vertex.mtpzm.X == 0 && vertex.mtpzm.Y == 0 && vertex.mtpzm.Z == 0)
                                    {
                                        vertex.mtpzm = prevNormal;
                                    }
                                    prevNormal = vertex.mtpzm;
                                }
                                else
                                {
                                    vertex.mtpzm = prevNormal;
                                }
                            }
                            vertexList.Add(vertex);
                        }
                    }
                    primData.mtqzu = vertexList.ToArray();

                    primData.mtrao = primData.mtqzu.Length;
                    primData.mtraq = 36;
                    primData.mtqzr = jjklc.qmcfl.mtqzu;
                }
                else if (current.mttso == jjksm.mttsb)
                {
                    //wire mesh
                    primData.mtran = SharpDX.Direct3D.PrimitiveTopology.LineList;

                    // The textured wire path reads positions in sequence from the node's own
                    // mttsh, not through the shared table, and gives every vertex vertexColor.
                    var verts = new System.Collections.Generic.List<jjksi>();
                    for (int i = 0; i < primCount; i++)
                    {
                        var position = new jjksi();
                        position.mtpzl = current.mttsh[i];
                        position.mtpzj = vertexColor;
                        verts.Add(position);
                    }
                    primData.mtqzx = verts.ToArray();

                    primData.mtrao = primData.mtqzx.Length;
                    primData.mtraq = 16;
                    primData.mtqzr = jjklc.qmcfl.mtqzx;
                }
                primData.muect();
                mtqib(ref primData, false);

                if (current.mtrzl != null)
                {
                    current.mtrzl.Dispose();
                }

                current.mtrzl = primData;
            }

            // Moves to the next node; the loop ends at a null mttsq.
            current = current.mttsq;
        }
    }

    /// <summary>
    /// Transforms 3D vertex coodrinates from local space to screen space with selected matrix
    /// </summary>
    /// <param name="primitive">3D shape where the vertices are transformed from</param>
    /// <param name="matrix">Matrix that is applied on the vertices</param>
    /// <param name="x">Transformed X vertex coordinates</param>
    /// <param name="y">Transformed Y vertex coordinates</param>
    /// <param name="z">Transformed Z vertex coordinates</param>
    public override void mtthc(object primitive, SharpDX.Matrix matrix, out float[] x, out float[] y, out float[] z)
    {
        // A jjksp mesh is handed to the base class's mttwk. Anything else must be a jjklc array;
        // otherwise, or when that array is empty, all three outputs stay null.
        if (primitive is jjksp)
        {
            ElvaRo.RenderingEngine.RenderingEngineBase.mttwk(primitive as jjksp, matrix, out x, out y, out z);
            return;
        }
        jjklc[] VertexData = primitive as jjklc[];
        x = null;
        y = null;
        z = null;

        if (VertexData != null && VertexData.Length > 0)
        {
            int primitiveCount = 0;
            int vertexCount = 0;

            // The outputs are sized by the sum of mtrao over all entries.
            for (int i = 0; i < VertexData.Length; ++i)
            {
                primitiveCount += VertexData[i].mtrao;
            }

            x = new float[primitiveCount];
            y = new float[primitiveCount];
            z = new float[primitiveCount];

            for (int mesh = 0; mesh < VertexData.Length; ++mesh)
            {
                var vertexData = VertexData[mesh];

                // Only the first mtrao entries of mtqzy are transformed, with the position treated
                // as a point (w = 1). The result's W is not divided out, so x, y and z are the raw
                // transformed coordinates.
                if (vertexData.mtqzy != null && vertexData.mtqzy.Length > 0)
                {
                    for (int i = 0; i < vertexData.mtrao; ++i)
                    {
                        SharpDX.Vector4 p = SharpDX.Vector3.Transform(vertexData.mtqzy[i].mtpzl, matrix);

                        x[vertexCount] = p.X;
                        y[vertexCount] = p.Y;
                        z[vertexCount] = p.Z;
                        ++vertexCount;
                    }
                }
                else if (vertexData.mtqzu != null && vertexData.mtqzu.Length > 0)
                {
                    // The textured layout is transformed over its whole array length, with w set
                    // explicitly to 1. An entry holding neither layout adds nothing, and its share
                    // of the outputs stays zero.
                    for (int i = 0; i < vertexData.mtqzu.Length; ++i)
                    {
                        SharpDX.Vector4 p = SharpDX.Vector4.Transform(new SharpDX.Vector4(vertexData.mtqzu[i].mtpzl, 1), matrix);

                        x[vertexCount] = p.X;
                        y[vertexCount] = p.Y;
                        z[vertexCount] = p.Z;
                        ++vertexCount;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the paletter for a mesh
    /// </summary>
    /// <param name="mesh">Mesh</param>
    /// <param name="palette">Palette</param>
    public override void mtthd(jjksp mesh, jjknp palette)
    {
        // A null mesh is ignored.
        if (mesh != null)
        {
            jjksp current = mesh;
            // The palette is stored on the given node's mttsk. mudxc then rebuilds that node and
            // every node after it, and a non-null palette sends them down the textured path.
            current.mttsk.mttsg = palette;
            this.mudxc(current);
        }
    }

    /// <summary>
    /// Changes mesh colors (vertex based)
    /// </summary>
    /// <param name="mesh">Mesh</param>
    /// <param name="colors">Colors</param>
    public override void mttfz(jjksp mesh, int[] colors)
    {
        if (mesh != null)
        {
            jjksp current = mesh;
            // mttsz receives the new colors first; mudxc then regenerates the vertex data of the
            // node and its successors.
            current.mttsz(colors);
            this.mudxc(current);
        }
    }

    #region helper methods for cylinder creation

    /// <summary>
    /// Returns 0, 1, …, count - 1 as uint; a count of 0 gives an empty array.
    /// </summary>
    private uint[] CreateIndexSequence(int count)
    {
        var searchedIndexes = new uint[count];
        for (uint i = 0; i < count; i++)
        {
            searchedIndexes[i] = i;
        }

        return searchedIndexes;
    }

    /// <summary>
    /// Maps each vertex of searched, in order, to its position in source through FindIndex, whose
    /// search relies on source being sorted by position X.
    /// </summary>
    private uint[] FindIndexes(jjkjc[] searched, jjkjc[] source)
    {
        System.Collections.Generic.List<uint> returnValues = new System.Collections.Generic.List<uint>();
        foreach (jjkjc d in searched)
        {
            returnValues.Add(FindIndex(source, d));
        }

        return returnValues.ToArray();
    }

    /// <summary>
    /// A binary search on mtpzl.X, then a scan through the run of equal X values, with Equals
    /// deciding the full match. It returns 0 when no match is found or a probe raises
    /// IndexOutOfRangeException, so 0 cannot be told apart from a match at the first element.
    /// </summary>
    private uint FindIndex(jjkjc[] vertices, jjkjc vertex)
    {
        int index = 0;
        int highest = vertices.Length;
        try
        {
            while (index <= highest)
            {
                // Is this index found?
                int middle = GetMiddleIndex(index, highest);

                if (vertices[middle].mtpzl.X == vertex.mtpzl.X)
                {
                    if (vertices[middle].Equals(vertex))
                    {
                        return (uint)middle;   // This index was a match
                    }

                    // m is incorrect because there might be more than one item with this value. 
                    // Find the correct index by starting at middle and working down to index.
                    for (int i = middle - 1; vertices[middle].mtpzl.X == vertices[i].mtpzl.X && i >= index; --i)
                    {
                        if (vertices[i].Equals(vertex))
                        {
                            return (uint)i;
                        }
                    }

                    // the correct index could still be higher than the given index.
                    for (int i = middle + 1; vertices[middle].mtpzl.X == vertices[i].mtpzl.X && i <= highest; ++i)
                    {
                        if (vertices[i].Equals(vertex))
                        {
                            return (uint)i;
                        }
                    }

                    // No entry with this X matches
                    break;
                }
                else if (vertices[middle].mtpzl.X < vertex.mtpzl.X)
                {
                    // The target X is larger, so middle and everything below it are discarded.
                    index = middle + 1;
                }
                else
                {
                    // The target X is smaller, so middle and everything above it are discarded.
                    highest = middle - 1;
                }
            }
        }
        catch (IndexOutOfRangeException)
        {
            return 0;
        }

        return 0;
    }

    private int GetMiddleIndex(int low, int high)
    {
        // Computes low + (high - low) / 2 with a shift, avoiding the overflow that low + high
        // could cause. Example: low 4 and high 9 give 6.
        int half = (((high - low) >> 1) + low);
        return half;
    }
    #endregion
}
