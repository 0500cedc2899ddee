/*
 * Builds DrawData11 geometry for the Direct3D 11 renderer. It expands indexed triangle lists into
 * flat ones, generates white box, sphere, cylinder/cone and torus meshes, creates volume data, and
 * turns chains of EngineMesh objects into vertex arrays. Every builder fills one vertex array,
 * names it in CurrentVectorSource and sets VertexStride to that vertex type's byte size, and the
 * three must agree. Generated shapes set IndexDataDirty so their index list is picked up. Mesh
 * conversion instead produces non-indexed lists with a null Index and marks vertex data dirty
 * before UpdateVertexBuffer. Mesh rebuilding walks the Next chain and disposes each mesh's old
 * DrawData once its replacement exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

using Matrix = SharpDX.Matrix;
using Color = System.Drawing.Color;
using DXB = SharpDX.D3DCompiler.ShaderBytecode;

using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.RenderingEngine11
{
    partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {

        #region CreateDrawData
        /// <summary>
        /// Produces a non-indexed copy of an indexed DrawData11: output vertex i is the source
        /// vertex at OriginalIndex[i], so shared corners are duplicated. For example, OriginalIndex
        /// {0,1,2,2,1,3} over 4 vertices yields 6 vertices. Only the first non-null array is used,
        /// checked in the order TV3, V3NCI, V3NV, V3V, and the result sets no Index. Any input that
        /// is not a DrawData11 gives null.
        /// </summary>
        public override DrawData ConvertIndexedTriangleListToNonIndexedTriangleList(DrawData source)
        {
            DrawData11 sourceD11 = source as DrawData11;
            if (sourceD11 == null)
                return null;

            DrawData11 d11 = new DrawData11(this);
            d11.PrimitiveTopology = PrimitiveTopology.TriangleList;

            // If the chosen array has no OriginalIndex, the result carries only the topology and
            // no vertices; later arrays are not tried.
            if (sourceD11.TV3 != null)
            {
                #region TV3
                if (sourceD11.OriginalIndex != null)
                {
                    int size = (int)sourceD11.OriginalIndex.Length;
                    d11.TV3 = new TextureVector3[size];
                    // Byte size of one TextureVector3 vertex; in every branch the stride has to
                    // match the type named in CurrentVectorSource.
                    d11.VertexStride = 36;
                    d11.CurrentVectorSource = DrawData11.VectorSource.TV3;
                    d11.VertexCount = size;
                    for (int i = 0; i < size; i++)
                    {
                        d11.TV3[i] = sourceD11.TV3[(int)sourceD11.OriginalIndex[i]];
                    }
                }
                #endregion
            }
            else if (sourceD11.V3NCI != null)
            {
                #region V3NCI
                if (sourceD11.OriginalIndex != null)
                {
                    int size = (int)sourceD11.OriginalIndex.Length;
                    d11.VertexStride = 28;
                    d11.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
                    d11.VertexCount = size;
                    d11.V3NCI = new Vector3Normal3ColorInt[size];
                    for (int i = 0; i < size; i++)
                    {
                        d11.V3NCI[i] = sourceD11.V3NCI[(int)sourceD11.OriginalIndex[i]];
                    }

                }
                #endregion
            }
            else if (sourceD11.V3NV != null)
            {
                #region V3NV
                if (sourceD11.OriginalIndex != null)
                {
                    int size = (int)sourceD11.OriginalIndex.Length;
                    d11.VertexStride = 28;
                    d11.CurrentVectorSource = DrawData11.VectorSource.V3NV;
                    d11.VertexCount = size;
                    d11.V3NV = new Vector3Normal3Value[size];
                    for (int i = 0; i < size; i++)
                    {
                        d11.V3NV[i] = sourceD11.V3NV[(int)sourceD11.OriginalIndex[i]];
                    }
                }
                #endregion
            }
            else if (sourceD11.V3V != null)
            {
                #region V3V
                if (sourceD11.OriginalIndex != null)
                {
                    int size = (int)sourceD11.OriginalIndex.Length;
                    d11.VertexStride = 16;
                    d11.CurrentVectorSource = DrawData11.VectorSource.V3V;
                    d11.VertexCount = size;
                    d11.V3V = new Vector3Value[size];
                    for (int i = 0; i < size; i++)
                    {
                        d11.V3V[i] = sourceD11.V3V[(int)sourceD11.OriginalIndex[i]];
                    }
                }
                #endregion
            }

            return d11;
        }


        /// <summary>
        /// Builds a box centered on the origin, spanning ±width/2 on X, ±height/2 on Y and ±depth/2
        /// on Z. Each of the six faces gets its own four vertices so it can carry its own flat
        /// normal, giving 24 vertices drawn through 36 indices.
        /// </summary>
        public override DrawData CreateBox(float width, float height, float depth)
        {
            DrawData11 d11 = new DrawData11(this);
            d11.PrimitiveTopology = PrimitiveTopology.TriangleList;

            int iData = 0;
            float halfWidth = width / 2;
            float halfHeight = height / 2;
            float halfDepth = depth / 2;

            Vector3Normal3ColorInt[] data = new Vector3Normal3ColorInt[4 * 6];

            // Faces are written in the order -Z, +X, +Z, -X, +Y, -Y. Within each face the corners
            // are ordered so that corners 1 and 2 lie on the diagonal shared by the face's two
            // triangles; on the -Z face that diagonal runs from (-w,h) to (w,-h).
            data[iData].Position = new Vector3(-halfWidth, -halfHeight, -halfDepth); data[iData++].Normal = new Vector3(0f, 0f, -1f);
            data[iData].Position = new Vector3(-halfWidth, halfHeight, -halfDepth); data[iData++].Normal = new Vector3(0f, 0f, -1f);
            data[iData].Position = new Vector3(halfWidth, -halfHeight, -halfDepth); data[iData++].Normal = new Vector3(0f, 0f, -1f);
            data[iData].Position = new Vector3(halfWidth, halfHeight, -halfDepth); data[iData++].Normal = new Vector3(0f, 0f, -1f);

            data[iData].Position = new Vector3(halfWidth, -halfHeight, -halfDepth); data[iData++].Normal = new Vector3(1f, 0f, 0f);
            data[iData].Position = new Vector3(halfWidth, halfHeight, -halfDepth); data[iData++].Normal = new Vector3(1f, 0f, 0f);
            data[iData].Position = new Vector3(halfWidth, -halfHeight, halfDepth); data[iData++].Normal = new Vector3(1f, 0f, 0f);
            data[iData].Position = new Vector3(halfWidth, halfHeight, halfDepth); data[iData++].Normal = new Vector3(1f, 0f, 0f);

            data[iData].Position = new Vector3(halfWidth, -halfHeight, halfDepth); data[iData++].Normal = new Vector3(0f, 0f, 1f);
            data[iData].Position = new Vector3(halfWidth, halfHeight, halfDepth); data[iData++].Normal = new Vector3(0f, 0f, 1f);
            data[iData].Position = new Vector3(-halfWidth, -halfHeight, halfDepth); data[iData++].Normal = new Vector3(0f, 0f, 1f);
            data[iData].Position = new Vector3(-halfWidth, halfHeight, halfDepth); data[iData++].Normal = new Vector3(0f, 0f, 1f);

            data[iData].Position = new Vector3(-halfWidth, -halfHeight, halfDepth); data[iData++].Normal = new Vector3(-1f, 0f, 0f);
            data[iData].Position = new Vector3(-halfWidth, halfHeight, halfDepth); data[iData++].Normal = new Vector3(-1f, 0f, 0f);
            data[iData].Position = new Vector3(-halfWidth, -halfHeight, -halfDepth); data[iData++].Normal = new Vector3(-1f, 0f, 0f);
            data[iData].Position = new Vector3(-halfWidth, halfHeight, -halfDepth); data[iData++].Normal = new Vector3(-1f, 0f, 0f);

            data[iData].Position = new Vector3(-halfWidth, halfHeight, -halfDepth); data[iData++].Normal = new Vector3(0f, 1f, 0f);
            data[iData].Position = new Vector3(-halfWidth, halfHeight, halfDepth); data[iData++].Normal = new Vector3(0f, 1f, 0f);
            data[iData].Position = new Vector3(halfWidth, halfHeight, -halfDepth); data[iData++].Normal = new Vector3(0f, 1f, 0f);
            data[iData].Position = new Vector3(halfWidth, halfHeight, halfDepth); data[iData++].Normal = new Vector3(0f, 1f, 0f);

            data[iData].Position = new Vector3(halfWidth, -halfHeight, -halfDepth); data[iData++].Normal = new Vector3(0f, -1f, 0f);
            data[iData].Position = new Vector3(halfWidth, -halfHeight, halfDepth); data[iData++].Normal = new Vector3(0f, -1f, 0f);
            data[iData].Position = new Vector3(-halfWidth, -halfHeight, -halfDepth); data[iData++].Normal = new Vector3(0f, -1f, 0f);
            data[iData].Position = new Vector3(-halfWidth, -halfHeight, halfDepth); data[iData++].Normal = new Vector3(0f, -1f, 0f);

            // All 24 vertices get the same white color; only positions and normals differ per
            // face.
            int color = ColorRD.White.ToArgb();
            for (int i = 0; i < iData; i++)
                data[i].Color = color;
            // Each row is one face: triangles (0,1,2) and (2,1,3) offset by the face's first
            // vertex 4k. For example, the +X face (k=1) uses 4,5,6 and 6,5,7.
            uint[] indexs = new UInt32[]{0,  1,  2,  2,  1,  3,
			0 + 4,  1 + 4,  2 + 4,  2 + 4,  1 + 4,  3 + 4,
			0 + 8,  1 + 8,  2 + 8,  2 + 8,  1 + 8,  3 + 8,
			0 + 12, 1 + 12, 2 + 12, 2 + 12, 1 + 12, 3 + 12,
			0 + 16, 1 + 16, 2 + 16, 2 + 16, 1 + 16, 3 + 16,
			0 + 20, 1 + 20, 2 + 20, 2 + 20, 1 + 20, 3 + 20};
            d11.Index = indexs;
            d11.IndexDataDirty = true;
            d11.VertexCount = iData;
            d11.VertexStride = 28;
            d11.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            d11.V3NCI = data;

            return d11;
        }

        /// <summary>
        /// Create a sphere with the given parameters.
        /// </summary>
        /// <param name="radius">The radius of the sphere</param>
        /// <param name="slices">The number of slices of the sphere</param>
        /// <param name="stacks">The number of stacks of the sphere</param>
        public override DrawData CreateSphere(float radius, int slices, int stacks)
        {
            DrawData11 d11 = new DrawData11(this);
            d11.PrimitiveTopology = PrimitiveTopology.TriangleList;
            d11.VertexStride = 28;
            d11.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            uint i_d = 0;

            float y, z;
            float f1; 
            float f2; 
            float r = 0;
            float f3;


            int color = ColorRD.White.ToArgb();

            // The array is sized for stacks+1 rings, but only the top pole, stacks-1 rings of
            // slices vertices and the bottom pole are written; Array.Resize below trims it. With
            // slices=4 and stacks=3, 18 slots are allocated and 1+2*4+1 = 10 are used.
            Vector3Normal3ColorInt[] data = new Vector3Normal3ColorInt[2 + (stacks + 1) * slices];
            // Index count is slices triangles for each polar cap (slices*3*2) plus two triangles
            // per quad for the stacks-2 bands between rings. With slices=4 and stacks=3 that is 24
            // + 24 = 48, so stacks is expected to be at least 2.
            uint indexListSize = (uint)(slices * 3 * 2 + (stacks - 2) * 6 * slices);
            uint[] indexs = new uint[indexListSize];

            // Vertex 0 is the top pole at +radius on Y. The rings follow from top to bottom, and
            // the bottom pole is written last.
            data[i_d].Position = new Vector3(0f, radius, 0f);
            data[i_d].Color = color;
            data[i_d++].Normal = new Vector3(0f, 1f, 0f);

            // stackgap is the polar-angle step measured from the top pole, and slicegap is the
            // angle step around the Y axis.
            double stackgap = Math.PI / stacks;
            double slicegap = 2 * Math.PI / slices;
            for (int i = 1; i < stacks; ++i)
            {
                if (i == stacks) f3 = (float)Math.PI;
                else f3 = (float)(i * stackgap);

                // For polar angle f3, r is the ring's height on Y (radius*cos f3) and f2 its
                // radius in the XZ plane (radius*sin f3). With stacks=4, ring 2 sits at f3 = π/2,
                // at height 0 with the full radius.
                r = (float)(radius * Math.Cos(f3));
                f2 = (float)(Math.Sin(f3) * radius);

                for (int j = 0; j < slices; ++j)
                {

                    if (j == slices) f1 = 0;
                    else f1 = (float)(j * slicegap);
                    // y holds the X coordinate, so the vertex is (y, r, z). Because the sphere is
                    // centered on the origin, its normalized position serves as its normal.
                    y = (float)(f2 * Math.Cos(f1));
                    z = (float)(f2 * Math.Sin(f1));

                    data[i_d].Position = new Vector3(y, r, z);
                    data[i_d].Color = color;
                    data[i_d++].Normal = Vector3.Normalize(new Vector3(y, r, z));
                }
            }
            data[i_d].Position = new Vector3(0f, -radius, 0f);
            data[i_d].Color = color;
            data[i_d++].Normal = new Vector3(0f, -1f, 0f);
            if (data.Length != i_d)
                Array.Resize(ref data, (int)i_d);

            int indexCount = 0;
            // Top cap: one triangle (0, i+1, i) per slice joins the pole to adjacent vertices of
            // the first ring (vertices 1..slices), and the last slice wraps to vertex 1. With
            // slices=4 this gives (0,2,1), (0,3,2), (0,4,3), (0,1,4).
            for (UInt32 i = 1; i <= slices; ++i)
            {
                indexs[indexCount++] = 0;
                if (i == slices) 
                    indexs[indexCount++] = 1; 
                else 
                    indexs[indexCount++] = i + 1;
                indexs[indexCount++] = i;
            }
            // Ring i starts at vertex firstIndex + i*firstInd, that is 1 + i*slices, because
            // vertex 0 is the pole.
            UInt32 firstIndex = 1, firstInd = (UInt32)slices;
            for (UInt32 i = 0; i < stacks - 2; ++i)
            {
                for (UInt32 j = 0; j < slices; ++j)
                {
                    // For the quad at (i, j), with a = ring i slice j: v1 is ring i slice j+1, v2
                    // is ring i+1 slice j, and v3 is ring i+1 slice j+1. On the last slice, v1 and
                    // v3 wrap back to the start of their rings.
                    UInt32 v1 = 0, v2 = firstIndex + (i + 1) * firstInd + j;
                    UInt32 v3 = 0;
                    if (j == slices - 1)
                    {
                        v1 = firstIndex + i * firstInd;
                        v3 = firstIndex + (i + 1) * firstInd;
                    }
                    else
                    {
                        v1 = firstIndex + i * firstInd + j + 1;
                        v3 = firstIndex + (i + 1) * firstInd + j + 1;
                    }
                    // The quad is split into triangles (a, v1, v2) and (v2, v1, v3), which share
                    // the v1–v2 diagonal.
                    indexs[indexCount++] = firstIndex + i * firstInd + j;
                    indexs[indexCount++] = v1;
                    indexs[indexCount++] = v2;

                    indexs[indexCount++] = v2;
                    indexs[indexCount++] = v1;
                    indexs[indexCount++] = v3;
                }
            }
            // Bottom cap: bottom is the pole's index and firstIndex now points to the start of the
            // last ring (bottom - slices). With slices=4 and stacks=3, the pole is 9 and the last
            // ring is 5..8, giving (9,5,6), (9,6,7), (9,7,8) and the wrap (9,8,5).
            int bottom = (int)i_d - 1;
            firstIndex = (UInt32)(bottom - firstInd);
            for (UInt32 i = 0; i < slices; ++i)
            {
                indexs[indexCount++] = (UInt32)bottom;
                if (i == slices - 1)
                {
                    indexs[indexCount++] = (UInt32)bottom - 1;
                    indexs[indexCount++] = (UInt32)firstIndex;
                }
                else
                {
                    indexs[indexCount++] = firstIndex + i;
                    indexs[indexCount++] = firstIndex + i + 1;
                }
            }
            d11.Index = indexs;
            // IndexCount records how many indices were written; for stacks of at least 2 it equals
            // indexListSize.
            d11.IndexCount = indexCount;
            d11.IndexDataDirty = true;
            d11.V3NCI = data;
            d11.VertexStride = 28;
            d11.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            d11.VertexCount = (int)i_d;

            return d11;
        }

        /// <summary>
        /// Colors the whole cylinder white by passing the same color for both ends.
        /// </summary>
        public override DrawData CreateCylinder(float radius1, float radius2, float length, int slices, int stacks)
        {
            int color = ColorRD.White.ToArgb(); 
            return CreateCylinder(radius1, radius2, length, slices, stacks, color, color);
        }

        /// <summary>
        /// Creates a mesh for cylinder or cone with given parameters.
        /// </summary>
        /// <param name="radius1">The radius of the bottom circle.</param>
        /// <param name="radius2">The radius of the top circle.</param>
        /// <param name="length">The lenght of the cylinder.</param>
        /// <param name="slices">The number of slices of the cylinder.</param>
        /// <param name="stacks">The number of stacks of the cylinder.</param>
        /// <returns>Returns the successfully created mesh.</returns>
        internal DrawData CreateCylinder(float radius1, float radius2, float length, int slices, int stacks, int color1, int color2)
        {
            DrawData11 d11 = new DrawData11(this);
            d11.PrimitiveTopology = PrimitiveTopology.TriangleList;
            #region Variables        

            uint vertexes = 0;

            // keep track of index array position
            int index = 0;
            float halfLength = length / 2;

            // Each slice gets 3 vertices for the bottom cap, 4 per stack and 3 for the top cap,
            // with no vertex shared between slices. That makes 4*stacks+6 vertices and 6*stacks+6
            // indices per slice; with slices=8 and stacks=2 that is 112 vertices and 144 indices.
            Vector3Normal3ColorInt[] data = new Vector3Normal3ColorInt[(slices * 3 * 2) + (slices * stacks * 2 * 2)];
            UInt32[] indexs = new UInt32[(slices * 3 * 2) + (slices * stacks * 2 * 3)];


            // f2 is the start angle of the current slice and is advanced by slicegap at the end of
            // each pass. The shape's axis is Z, running from -halfLength (radius1, color2) to
            // +halfLength (radius2, color1).
            double f2 = 0;
            double slicegap = (2 * Math.PI) / slices;
            float ratio = 0f;
            for (int j = 0; j < slices; ++j)
            {
                // The last slice starts at -slicegap so it ends at angle 0, reusing the exact
                // cos/sin values of the first slice's start rather than the accumulated f2. With
                // slices=4 the starts are 0, π/2, π and then -π/2, which covers the last quarter.
                if (j == slices - 1)
                    f2 = -slicegap;

                // x0,y0 is the unit-circle point at the slice start and x1,y1 the point at its
                // end; each ring scales them by its own radius.
                float x0 = (float)(Math.Cos(f2));
                float x1 = (float)(Math.Cos(f2 + slicegap));
                float y0 = (float)(Math.Sin(f2));
                float y1 = (float)(Math.Sin(f2 + slicegap));

                #region Bottom
                // Bottom cap triangle is (center, end point, start point) with a -Z normal,
                // colored color2.
                indexs[index++] = vertexes;
                data[vertexes].Position = new Vector3(0, 0, -halfLength);
                data[vertexes].Color = color2;
                data[vertexes++].Normal = new Vector3(0, 0, -1);

                float vx2 = x1 * radius1;
                float vy2 = y1 * radius1;
                indexs[index++] = vertexes;
                data[vertexes].Position = new Vector3(vx2, vy2, -halfLength);
                data[vertexes].Color = color2;
                data[vertexes++].Normal = new Vector3(0, 0, -1);

                float vx0 = x0 * radius1;
                float vy0 = y0 * radius1;
                indexs[index++] = vertexes;
                data[vertexes].Position = new Vector3(vx0, vy0, -halfLength);
                data[vertexes].Color = color2;
                data[vertexes++].Normal = new Vector3(0, 0, -1);
                #endregion

                #region Stacks

                // Per-stack radius and height steps. For example, a cone with radius1=2, radius2=0
                // and stacks=4 shrinks by 0.5 per stack while rising length/4 per stack.
                float radDiff = (radius2 - radius1) / stacks;
                float curRad = radius1;

                float lenDiff = length / stacks;
                float lastVz = -halfLength;
                float lastVx0 = vx0;
                float lastVy0 = vy0;
                float lastVx2 = vx2;
                float lastVy2 = vy2;
                float curLen = lastVz + lenDiff;
                int lowerColor = color2;
                int upperColor = color1;
                // Each stack emits a quad A (start, lower), B (end, lower), C (start, upper), D
                // (end, upper) as triangles (A,B,C) and (C,B,D). The lower edge reuses the
                // positions saved in lastVx0/lastVy0 and lastVx2/lastVy2 from the previous stack's
                // upper edge, so adjacent stacks meet exactly.
                for (int i = 0; i < stacks; i++)
                {
                    // The final stack is pinned to radius2 and halfLength instead of the
                    // accumulated curRad and lastVz, so float drift cannot open a gap against the
                    // top cap.
                    if (i == stacks - 1)
                    {
                        curRad = radius2 - radDiff;
                        lastVz = halfLength - lenDiff;
                        curLen = halfLength;
                    }
                    else
                        curLen = lastVz + lenDiff;
                    // With more than one stack, colors blend from color2 to color1 through
                    // ColorLerp by stack index over stacks-1 steps. With stacks=3 the (lower,
                    // upper) ratios are (0, 0.5), (0.5, 1) and (1, 1.5), and any upper ratio of 1
                    // or more uses color1 directly. A single stack keeps the initial color2/color1
                    // pair.
                    if (1 < stacks)
                    {
                        if (i == 0)
                            lowerColor = color2;
                        else
                        {
                            ratio = i / (float)(stacks - 1);
                            lowerColor = ColorLerp(color2, color1, ratio);
                        }
                        ratio = (i + 1) / (float)(stacks - 1);
                        if (1 <= ratio)
                            upperColor = color1;
                        else
                            upperColor = ColorLerp(color2, color1, ratio);
                    }

                    vx2 = lastVx0;
                    vy2 = lastVy0;
                    // Vertex A, at the slice start on the lower ring.
                    indexs[index++] = vertexes;
                    data[vertexes].Position = new Vector3(vx2, vy2, lastVz);
                    data[vertexes++].Color = lowerColor;

                    // The first stack takes B from the bottom ring at curRad; later stacks take it
                    // from the upper-end position saved by the previous stack.
                    if (i == 0)
                    {
                        vx0 = x1 * curRad;
                        vy0 = y1 * curRad;
                    }
                    else
                    {
                        vx0 = lastVx2;
                        vy0 = lastVy2;
                    }

                    indexs[index++] = vertexes;
                    data[vertexes].Position = new Vector3(vx0, vy0, lastVz);
                    data[vertexes++].Color = lowerColor;

                    // C, the slice-start point on the upper ring, is also saved as the next
                    // stack's A.
                    vx2 = lastVx0 = x0 * (curRad + radDiff);
                    vy2 = lastVy0 = y0 * (curRad + radDiff);
                    indexs[index++] = vertexes;
                    data[vertexes].Position = new Vector3(vx2, vy2, curLen);
                    data[vertexes++].Color = upperColor;

                    // C and B are repeated as indices so the second triangle (C, B, D) reuses them
                    // without adding vertices.
                    indexs[index++] = (vertexes) - 1;
                    indexs[index++] = (vertexes) - 2;

                    vx0 = lastVx2 = x1 * (curRad + radDiff);
                    vy0 = lastVy2 = y1 * (curRad + radDiff);
                    indexs[index++] = vertexes;
                    data[vertexes].Position = new Vector3(vx0, vy0, curLen);
                    data[vertexes++].Color = upperColor;

                    // One flat normal per quad comes from GetNormal, given the index of A. If that
                    // is the zero vector, the normal is rebuilt from the second triangle as
                    // cross(C - D, B - D). When radius1 is 0, A and B coincide at the apex, but C,
                    // B and D still span a triangle.
                    Vector3 normal = GetNormal(ref data, (int)vertexes - 4);
                    if (normal.X == 0 && normal.Y == 0 && normal.Z == 0)
                    {
                        Vector3 v = new Vector3((data[indexs[index - 3]].Position.X - data[indexs[index - 1]].Position.X), (data[indexs[index - 3]].Position.Y - data[indexs[index - 1]].Position.Y), (data[indexs[index - 3]].Position.Z - data[indexs[index - 1]].Position.Z));
                        Vector3 w = new Vector3((data[indexs[index - 2]].Position.X - data[indexs[index - 1]].Position.X), (data[indexs[index - 2]].Position.Y - data[indexs[index - 1]].Position.Y), (data[indexs[index - 2]].Position.Z - data[indexs[index - 1]].Position.Z));
                        normal = Vector3.Normalize(Vector3.Cross(v, w));
                    }
                    // All four quad vertices share the normal, so the side is flat-shaded per
                    // quad.
                    for (uint tempVertex = vertexes - 4; tempVertex < vertexes; tempVertex++)
                        data[tempVertex].Normal = normal;

                    curRad += radDiff;
                    lastVz += lenDiff;
                }
                #endregion

                #region Top

                // Top cap triangle is (end point, center, start point) with a +Z normal, colored
                // color1; its winding is the reverse of the bottom cap's because it faces the
                // other way.
                vx2 = x1 * radius2;
                vy2 = y1 * radius2;
                indexs[index++] = vertexes;
                data[vertexes].Position = new Vector3(vx2, vy2, halfLength);
                data[vertexes].Color = color1;
                data[vertexes++].Normal = new Vector3(0, 0, 1);

                indexs[index++] = vertexes;
                data[vertexes].Position = new Vector3(0, 0, halfLength);
                data[vertexes].Color = color1;
                data[vertexes++].Normal = new Vector3(0, 0, 1);

                vx0 = x0 * radius2;
                vy0 = y0 * radius2;
                indexs[index++] = vertexes;
                data[vertexes].Position = new Vector3(vx0, vy0, halfLength);
                data[vertexes].Color = color1;
                data[vertexes++].Normal = new Vector3(0, 0, 1);
                #endregion

                f2 += slicegap;
            }
            d11.Index = indexs;
            d11.IndexDataDirty = true;
            // Every allocated slot is written, so VertexCount equals the array length,
            // slices*(6+4*stacks).
            d11.VertexCount = (int)vertexes;
            d11.VertexStride = 28;
            d11.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            d11.V3NCI = data;

            return d11;
            #endregion
        }

        /// <summary>
        /// Creates a mesh for torus with given parameters.
        /// </summary>
        /// <param name="innerRadius">The radius of the inner circle.</param>
        /// <param name="outerRadius">The radius of the outer circle.</param>
        /// <param name="sides">The number of sides in each ring.</param>
        /// <param name="rings">The number of rings forming the torus.</param>
        /// <returns>Returns a successfully created torus or null if the mesh couldn't be created.</returns>
        public override DrawData CreateTorus(float innerRadius, float outerRadius, int sides, int rings)
        {
            float phi = 0f, theta = 0f; // Angles to locate vertexes
            int index = 0;
            uint vertexes = 0;
            float x, y, z, xNext, yNext, zNext; // Coordinates of each vertex
            // The side loop runs i = 0..sides, one step more than sides, because i = 0 is skipped
            // below. The remaining indices 1..sides still cover the whole tube circle (see the
            // theta choice).
            int sidesRings = sides + 1;
            int ringsSides = rings;

            // Both radii are scaled by 1.4 before use. For example, inner=1 and outer=2 become 1.4
            // and 2.8, giving a tube radius of 0.7, so the surface spans 0.7 to 2.1 from the Z
            // axis.
            innerRadius *= 1.4F;
            outerRadius *= 1.4F;
            // Radius of the tube
            float innerTubeRadius = (outerRadius - innerRadius) / 2;
            int ii = 0;

            DrawData11 d11 = new DrawData11(this);
            d11.PrimitiveTopology = PrimitiveTopology.TriangleList;           

            // Each ring/side step writes 4 vertices and 6 indices. So 4*sides*rings of the
            // 6*sides*rings vertex slots are used and VertexCount is taken from the count written,
            // while the index array is filled exactly.
            Vector3Normal3ColorInt[] data = new Vector3Normal3ColorInt[(6 * sides * rings)];
            UInt32[] indexs = new UInt32[(6 * sides * rings)];
            int color = ColorRD.White.ToArgb();

            ii = sidesRings * ringsSides;


            // dphi steps around the torus's main circle about Z, and dtheta steps around the
            // tube's cross-section.
            float dphi = 2 * (float)Math.PI / ringsSides;
            float dtheta = 2 * (float)Math.PI / sides;
            for (int j = 0; j < ringsSides; j++)
            {
                // The last ring starts at -dphi so it ends at angle 0, closing the ring seam on
                // the same values as the first ring.
                if (j == rings - 1)
                    phi = -dphi;
                else
                    phi = dphi * j;

                for (int i = 0; i < sidesRings; i++)
                {
                    // For sides=4 with step d = π/2: i = 1 and 2 cover [d, 2d] and [2d, 3d], i = 3
                    // is moved to [-d, 0], and i = 4 lands on [4d, 5d], which is the same as [0,
                    // d]. So each of the four segments appears once.
                    if (i == sides - 1)
                        theta = -dtheta;
                    else
                        theta = dtheta * i;

                    // Trigonometric identities used (R = inner radius; r = tube radius)
                    // x = cos(phi) * (R + r*cos(theta))
                    // y = sin(phi) * (R + r*cos(theta))
                    // z = sin(theta) * r
                    x = (float)Math.Cos(phi) * (innerRadius + innerTubeRadius * (float)Math.Cos(theta));
                    y = (float)Math.Sin(phi) * (innerRadius + innerTubeRadius * (float)Math.Cos(theta));
                    z = (float)Math.Sin(theta) * innerTubeRadius;

                    // Each quad has corners P (phi, theta), Q (phi+dphi, theta), R (phi,
                    // theta+dtheta) and S (phi+dphi, theta+dtheta), drawn as triangles (P, Q, R)
                    // and (Q, S, R).
                    if (i != 0)
                    {
                        #region Setting of the first triangle

                        indexs[index++] = (vertexes);
                        data[vertexes].Position = new Vector3(x, y, z);
                        data[vertexes++].Color = color;

                        xNext = (float)(Math.Cos(phi + dphi) * (innerRadius + innerTubeRadius * (float)Math.Cos(theta)));
                        yNext = (float)(Math.Sin(phi + dphi) * (innerRadius + innerTubeRadius * (float)Math.Cos(theta)));
                        zNext = (float)Math.Sin(theta) * innerTubeRadius;

                        indexs[index++] = (vertexes);
                        data[vertexes].Position = new Vector3(xNext, yNext, zNext);
                        data[vertexes++].Color = color;

                        xNext = (float)Math.Cos(phi) * (innerRadius + innerTubeRadius * (float)Math.Cos(theta + dtheta));
                        yNext = (float)Math.Sin(phi) * (innerRadius + innerTubeRadius * (float)Math.Cos(theta + dtheta));
                        zNext = (float)Math.Sin(theta + dtheta) * innerTubeRadius;

                        indexs[index++] = (vertexes);
                        data[vertexes].Position = new Vector3(xNext, yNext, zNext);
                        data[vertexes++].Color = color;

                        // GetNormal is given P's index, and its result is shared by all four
                        // corners, so the torus is flat-shaded per quad.
                        Vector3 surfaceNormal = GetNormal(ref data, (int)vertexes - 3);
                        data[vertexes - 3].Normal = surfaceNormal;
                        data[vertexes - 2].Normal = surfaceNormal;
                        data[vertexes - 1].Normal = surfaceNormal;

                        // Reuses Q as the first corner of the second triangle.
                        indexs[index++] = (vertexes) - 2;
                        #endregion

                        #region Setting of the second triangle

                        xNext = (float)Math.Cos(phi + dphi) * (innerRadius + innerTubeRadius * (float)Math.Cos(theta + dtheta));
                        yNext = (float)Math.Sin(phi + dphi) * (innerRadius + innerTubeRadius * (float)Math.Cos(theta + dtheta));
                        zNext = (float)Math.Sin(theta + dtheta) * innerTubeRadius;

                        indexs[index++] = (vertexes);
                        data[vertexes].Position = new Vector3(xNext, yNext, zNext);
                        data[vertexes].Color = color;
                        data[vertexes++].Normal = surfaceNormal;

                        // After S is added, vertexes - 2 is R, which closes triangle (Q, S, R).
                        indexs[index++] = (vertexes) - 2;

                        #endregion
                    }
                }
            }
            d11.Index = indexs;
            d11.IndexDataDirty = true;
            d11.VertexCount = (int)vertexes;
            d11.VertexStride = 28;
            d11.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            d11.V3NCI = data;

            return d11;
        }
        #endregion CreateDrawData

        /// <summary>
        /// Creates an empty VolumeData11 and passes it with the raw bytes and dimensions to
        /// UpdateVolume, which fills it.
        /// </summary>
        public override VolumeData CreateVolume(byte[] bytes, int width, int height, int AmountOfSlices)
        {
            VolumeData11 vd = new VolumeData11(this);
            UpdateVolume(vd, bytes, width, height, AmountOfSlices);
            return vd;
        }

        #region Mesh
        /// <summary>
        /// Rebuilds DrawData for every mesh in the chain starting at rootMesh, following Next.
        /// Positions, colors and normals come from the root's ObjectFileData, and the winding flag
        /// comes from the root's Clockwise, for every mesh in the chain. Untextured meshes produce
        /// V3NCI triangles or V3CI lines; textured ones create their texture and produce TV3
        /// triangles or V3CI lines.
        /// </summary>
        public override void UpdateMeshDrawData(EngineMesh rootMesh)
        {
            // c is shared across loop iterations. Textured meshes use its current value, which is
            // ColorRD.White.Color until an untextured mesh earlier in the chain sets it to -1.
            int c = ColorRD.White.Color;
            EngineMesh mesh = rootMesh;
            ObjectFileDataBase objectData = rootMesh.ObjectFileData;
            bool invert = rootMesh.Clockwise;
            while (mesh != null)
            {
                if (mesh.Material.texture == null)
                {

                    DrawData11 actualData = new DrawData11(this);
                    // Index stays null because the output is non-indexed: there is one vertex per
                    // entry of VerticeIndex, so shared corners are duplicated.
                    actualData.Index = null;
                    actualData.IndexDataDirty = true;

                    // -1 is the color used when ObjectFileData has no VerticeColors, and for every
                    // line vertex.
                    c = -1;
                    if (mesh.MeshType == MeshType.Face)
                    {
                        actualData.PrimitiveTopology = PrimitiveTopology.TriangleList;
                        int verticeCount = mesh.VerticeIndex.Count;
                        Vector3Normal3ColorInt[] vertices = new Vector3Normal3ColorInt[verticeCount];
                        Vector3 lastNormal = new Vector3();
                        // VerticeIndex is read in groups of three, one triangle per group, so its
                        // count must be a multiple of 3. The group's first entry i1 is kept for
                        // the face-normal fallback.
                        for (int indexArray = 0; indexArray < verticeCount; indexArray += 3)
                        {
                            int i1 = mesh.VerticeIndex[indexArray];
                            for (int plus = 0; plus < 3; plus++)
                            {
                                Vector3Normal3ColorInt tempVertex = new Vector3Normal3ColorInt();

                                int normalIndexArray = indexArray + plus;
                                int vertexIndex = mesh.VerticeIndex[normalIndexArray];
                                tempVertex.Position = new Vector3(objectData.Vertices[vertexIndex].X, objectData.Vertices[vertexIndex].Y, objectData.Vertices[vertexIndex].Z);
                                if (objectData.VerticeColors != null) tempVertex.Color = objectData.VerticeColors[vertexIndex];
                                else tempVertex.Color = c;
                                // The normal index defaults to the vertex index and is replaced by
                                // NormalIndex when that list covers this position. An out-of-range
                                // normal index falls through to the computed face normal.
                                int normalIndex = vertexIndex;
                                if (mesh.NormalIndex != null && normalIndexArray < mesh.NormalIndex.Count)
                                    normalIndex = mesh.NormalIndex[normalIndexArray];
                                if (objectData.Normals != null && normalIndex < objectData.Normals.Length)
                                {
                                    tempVertex.Normal = objectData.Normals[normalIndex];
                                    if (!tempVertex.Normal.IsNormalized)
                                        tempVertex.Normal.Normalize();
                                    lastNormal = tempVertex.Normal;
                                }
                                else if (plus == 0)
                                {
                                    int i2 = mesh.VerticeIndex[indexArray + 1];
                                    int i3 = mesh.VerticeIndex[indexArray + 2];
                                    if (invert)
                                        tempVertex.Normal = Vector3.Cross(objectData.Vertices[i1] - objectData.Vertices[i2], objectData.Vertices[i1] - objectData.Vertices[i3]);
                                    else tempVertex.Normal = Vector3.Cross(objectData.Vertices[i1] - objectData.Vertices[i3], objectData.Vertices[i1] - objectData.Vertices[i2]);
                                    tempVertex.Normal.Normalize();
                                    // A degenerate triangle gives the zero vector, so the previous
                                    // triangle's normal is used instead; for the first triangle
                                    // that is still zero.
                                    if (tempVertex.Normal.X == 0 && tempVertex.Normal.Y == 0 && tempVertex.Normal.Z == 0)
                                        tempVertex.Normal = lastNormal;
                                    lastNormal = tempVertex.Normal;
                                }
                                else
                                    tempVertex.Normal = lastNormal;
                                vertices[normalIndexArray] = tempVertex;
                            }
                        }
                        actualData.V3NCI = vertices;
                        actualData.VertexCount = actualData.V3NCI.Length;
                        actualData.VertexStride = 28;
                        actualData.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
                    }
                    else if (mesh.MeshType == MeshType.Line)
                    {
                        // Each VerticeIndex entry becomes one vertex of a line list, so
                        // consecutive pairs form segments. Line vertices have no normals and all
                        // take color c.
                        actualData.PrimitiveTopology = PrimitiveTopology.LineList;
                        List<Vector3ColorInt> vertexes = new List<Vector3ColorInt>();
                        for (int verticeCount = mesh.VerticeIndex.Count, indexArray = 0; indexArray < verticeCount; indexArray++)
                        {
                            Vector3ColorInt tempVertex = new Vector3ColorInt();
                            tempVertex.Position = objectData.Vertices[mesh.VerticeIndex[indexArray]];
                            tempVertex.Color = c;
                            vertexes.Add(tempVertex);
                        }
                        actualData.V3CI = vertexes.ToArray();
                        actualData.VertexCount = actualData.V3CI.Length;
                        actualData.VertexStride = 16;
                        actualData.CurrentVectorSource = DrawData11.VectorSource.V3CI;
                    }
                    // Vertex arrays are marked dirty before UpdateVertexBuffer runs, and the old
                    // DrawData is disposed only after its replacement has been built.
                    actualData.MarkVertexDataDirty();
                    UpdateVertexBuffer(ref actualData, false);
                    if (mesh.DrawData != null)
                        mesh.DrawData.Dispose();
                    mesh.DrawData = actualData;

                }
                else
                {
                    DrawData11 actualData = new DrawData11(this);
                    // Every rebuild creates the texture again from mesh.Material.texture and
                    // stores its ID on the new DrawData.
                    actualData.TextureID = CreateTexture(mesh.Material.texture, 255);
                    actualData.Index = null;
                    actualData.IndexDataDirty = true;

                    int verticeCount = mesh.VerticeIndex.Count;
                    if (mesh.MeshType == MeshType.Face)
                    {
                        actualData.PrimitiveTopology = PrimitiveTopology.TriangleList;

                     
                        List<TextureVector3> vertices = new List<TextureVector3>();
                        Vector3 lastNormal = new Vector3();
                        for (int indexArray = 0; indexArray < verticeCount; indexArray += 3)
                        {
                            int i1 = mesh.VerticeIndex[indexArray];
                            for (int plus = 0; plus < 3; plus++)
                            {
                                TextureVector3 tempVertex = new TextureVector3();

                                int normalIndexArray = indexArray + plus;
                                int vertexIndex = mesh.VerticeIndex[normalIndexArray];
                                tempVertex.Position = objectData.Vertices[vertexIndex];
                                int tuIndex;
                                // Texture coordinates come from TUIndex at this corner's position
                                // when present and in range; otherwise Tuv keeps its default
                                // value.
                                if (mesh.TUIndex != null && normalIndexArray < mesh.TUIndex.Count)
                                {
                                    tuIndex = mesh.TUIndex[normalIndexArray];
                                    if (tuIndex < objectData.TU.Length)
                                        tempVertex.Tuv = objectData.TU[tuIndex];
                                }

                                if (objectData.VerticeColors != null) tempVertex.Color = objectData.VerticeColors[vertexIndex];
                                else tempVertex.Color = c;
                                // Unlike the untextured path, the normal index defaults to
                                // int.MaxValue. So without a NormalIndex entry the stored normals
                                // are never used and the face normal is computed.
                                int normalIndex = int.MaxValue;
                                if (mesh.NormalIndex != null && normalIndexArray < mesh.NormalIndex.Count)
                                    normalIndex = mesh.NormalIndex[normalIndexArray];
                                if (objectData.Normals != null && normalIndex < objectData.Normals.Length)
                                {
                                    tempVertex.Normal = objectData.Normals[normalIndex];
                                    if (!tempVertex.Normal.IsNormalized)
                                        tempVertex.Normal.Normalize();
                                    lastNormal = tempVertex.Normal;
                                }
                                else if (plus == 0)
                                {
                                    int i2 = mesh.VerticeIndex[indexArray + 1];
                                    int i3 = mesh.VerticeIndex[indexArray + 2];
                                    if (invert)
                                        tempVertex.Normal = Vector3.Cross(objectData.Vertices[i1] - objectData.Vertices[i2], objectData.Vertices[i1] - objectData.Vertices[i3]);
                                    else tempVertex.Normal = Vector3.Cross(objectData.Vertices[i1] - objectData.Vertices[i3], objectData.Vertices[i1] - objectData.Vertices[i2]);
                                    tempVertex.Normal.Normalize();
                                    if (tempVertex.Normal.X == 0 && tempVertex.Normal.Y == 0 && tempVertex.Normal.Z == 0)
                                        tempVertex.Normal = lastNormal;
                                    lastNormal = tempVertex.Normal;
                                }
                                else
                                    tempVertex.Normal = lastNormal;
                                vertices.Add(tempVertex);
                            }
                        }
                        actualData.TV3 = vertices.ToArray();
                        actualData.VertexCount = actualData.TV3.Length;
                        actualData.VertexStride = 36;
                        actualData.CurrentVectorSource = DrawData11.VectorSource.TV3;
                    }
                    else if (mesh.MeshType == MeshType.Line)
                    {
                        actualData.PrimitiveTopology = PrimitiveTopology.LineList;
                        List<Vector3ColorInt> vertexes = new List<Vector3ColorInt>();
                        // Here positions are read from mesh.Vertices by position rather than
                        // through objectData and VerticeIndex; VerticeIndex.Count only sets how
                        // many are read.
                        for (int indexArray = 0; indexArray < verticeCount; indexArray++)
                        {
                            Vector3ColorInt tempVertex = new Vector3ColorInt();
                            tempVertex.Position = mesh.Vertices[indexArray];
                            tempVertex.Color = c;
                            vertexes.Add(tempVertex);
                        }
                        actualData.V3CI = vertexes.ToArray();
                        actualData.VertexCount = actualData.V3CI.Length;
                        actualData.VertexStride = 16;
                        actualData.CurrentVectorSource = DrawData11.VectorSource.V3CI;
                    }
                    actualData.MarkVertexDataDirty();
                    UpdateVertexBuffer(ref actualData, false);
                    if (mesh.DrawData != null)
                        mesh.DrawData.Dispose();
                    mesh.DrawData = actualData;
                }
                mesh = mesh.Next;
            }
        }

        /// <summary>
        /// Collects world-space points into three parallel coordinate arrays. An EngineMesh is
        /// handled by GetEngineMeshPoints. An array of DrawData11 is flattened here, transforming
        /// each position by wMatrix, and any other object yields three nulls.
        /// </summary>
        public override void GetMeshPoints(object mesh, Matrix wMatrix, out float[] aX, out float[] aY, out float[] aZ)
        {
            if (mesh is EngineMesh)
            {
                GetEngineMeshPoints(mesh as EngineMesh, wMatrix, out aX, out aY, out aZ);
            }
            else
            {
                DrawData11[] drawDatas = mesh as DrawData11[];
                aX = null;
                aY = null;
                aZ = null;
                if (drawDatas != null && drawDatas.Length > 0)
                {
                    // The arrays are sized from the sum of VertexCount. V3NCI data is read up to
                    // VertexCount and TV3 data up to its array length, while draw data with
                    // neither array adds no points, leaving zeros at the end.
                    int pointCount = 0;
                    for (int i = 0; i < drawDatas.Length; i++)
                        pointCount += drawDatas[i].VertexCount;

                    aX = new float[pointCount];
                    aY = new float[pointCount];
                    aZ = new float[pointCount];
                    int dataCounter = 0;
                    for (int i = 0; i < drawDatas.Length; i++)
                    {
                        DrawData11 dd = drawDatas[i];
                        if (dd.V3NCI != null && dd.V3NCI.Length > 0)
                        {
                            for (int j = 0; j < dd.VertexCount; j++)
                            {
                                // Vector3.Transform treats the position as a point with w = 1,
                                // which matches the explicit Vector4 path used for TV3 below.
                                Vector4 p = Vector3.Transform(dd.V3NCI[j].Position, wMatrix);

                                aX[dataCounter] = p.X;
                                aY[dataCounter] = p.Y;
                                aZ[dataCounter] = p.Z;
                                dataCounter++;
                            }
                        }
                        else if (dd.TV3 != null && dd.TV3.Length > 0)
                        {
                            for (int j = 0; j < dd.TV3.Length; j++)
                            {
                                Vector4 p = Vector4.Transform(new Vector4(dd.TV3[j].Position, 1), wMatrix);
                                aX[dataCounter] = p.X;
                                aY[dataCounter] = p.Y;
                                aZ[dataCounter] = p.Z;
                                dataCounter++;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets the bitmap as the root mesh's texture, then rebuilds draw data for the whole chain;
        /// other meshes keep their own materials. A null mesh does nothing.
        /// </summary>
        public override void UpdateMeshBitmap(EngineMesh mesh, IBitmapData bitmap)
        {
            if (mesh != null)
            {
                EngineMesh rootMesh = mesh;
                rootMesh.Material.texture = bitmap;
                UpdateMeshDrawData(rootMesh);
            }
        }
        /// <summary>
        /// Applies the colors through the root's UpdateColors, then rebuilds draw data for the
        /// whole chain. A null mesh does nothing.
        /// </summary>
        public override void UpdateMeshColors(EngineMesh mesh, Int32[] colors)
        {
            if (mesh != null)
            {
                EngineMesh rootMesh = mesh;
                rootMesh.UpdateColors(colors);
                UpdateMeshDrawData(rootMesh);
            }
        }
        #endregion
    }//RenderingEngine
}//Namespace
