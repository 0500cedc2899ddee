/*
 * Builds geometry objects for a Direct3D-based rendering engine. It generates cube, sphere,
 * cylinder or cone, and ring meshes with positions, normals and colours, expands an indexed shape
 * into a plain vertex list, and converts a chain of tawbs meshes into triangle or line lists.
 * Every builder fills one vertex array on a new tavuf and sets three things that must agree with
 * it: the vertex count in rbfkk, the per-type value in rbfkm (36, 28 or 16) and the tavuf.ppejf
 * tag in rbfjn. rbqzp walks the rbibk chain and swaps each shape's rbgjc geometry for a new one,
 * and the texture and value setters call it again after changing the mesh. The remaining helpers
 * flatten transformed vertices into x, y and z arrays, build counting index arrays, and look up
 * vertices in an array sorted by X.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX;
using SharpDX.Direct3D;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.RenderingEngine
{
    internal partial class RenderingEngineDirectX : RenderingEngineBase, tavwt
    {
        // Expand an indexed shape into a plain vertex list.
        public override tawbn rbqzo(tawbn source)
        {
            // Any source that is not a tavuf, including null, produces null rather than an empty
            // shape.
            tavuf sourceShape = source as tavuf;
            if (sourceShape == null)
            {
                return null;
            }
            // The result is always a triangle list, whatever topology the source had, and no index
            // array is assigned to it.
            tavuf shape = new tavuf(this);
            shape.rbfkj = PrimitiveTopology.TriangleList;

            // Only the first non-null array, checked in the order rbfjq, rbfju, rbfjv, rbfjw, is
            // expanded. If that array exists but the index list rbfkb is null, the returned shape
            // has no vertex array and its counts are left at their defaults.
            if (sourceShape.rbfjq != null)
            {
                if (sourceShape.rbfkb != null)
                {
                    // Each index becomes one output vertex, so vertices that several triangles
                    // share are duplicated. For example, rbfkb {0,1,2,2,1,3} yields six entries
                    // that copy source vertices 0, 1, 2, 2, 1 and 3.
                    var ii = sourceShape.rbfkb.Length;
                    shape.rbfjq = new tavsl[ii];
                    shape.rbfkm = 32 + 4;
                    shape.rbfjn = tavuf.ppejf.rbfjq;
                    shape.rbfkk = ii;

                    for (int i = 0; i < ii; i++)
                    {
                        // An index at or beyond the source array's length throws
                        // IndexOutOfRangeException here; nothing catches it in this method.
                        shape.rbfjq[i] = sourceShape.rbfjq[sourceShape.rbfkb[i]];
                    }
                }
            }
            else if (sourceShape.rbfju != null)
            {
                if (sourceShape.rbfkb != null)
                {
                    var ii = sourceShape.rbfkb.Length;
                    // The tavsf and tavsg branches both use 28, the same value the primitive
                    // builders below pair with tavsf.
                    shape.rbfkm = 24 + 4;
                    shape.rbfjn = tavuf.ppejf.rbfju;
                    shape.rbfkk = ii;
                    shape.rbfju = new tavsf[ii];

                    for (int i = 0; i < ii; i++)
                    {
                        shape.rbfju[i] = sourceShape.rbfju[sourceShape.rbfkb[i]];
                    }
                }
            }
            else if (sourceShape.rbfjv != null)
            {
                if (sourceShape.rbfkb != null)
                {
                    var ii = sourceShape.rbfkb.Length;
                    shape.rbfkm = 24 + 4;
                    shape.rbfjn = tavuf.ppejf.rbfjv;
                    shape.rbfkk = ii;
                    shape.rbfjv = new tavsg[ii];

                    for (int i = 0; i < ii; i++)
                    {
                        shape.rbfjv[i] = sourceShape.rbfjv[sourceShape.rbfkb[i]];
                    }
                }
            }
            else if (sourceShape.rbfjw != null)
            {
                if (sourceShape.rbfkb != null)
                {
                    var ii = sourceShape.rbfkb.Length;
                    // tawbm vertices pair with 16, the same value the line-list branches give
                    // tawbl vertices.
                    shape.rbfkm = 16;
                    shape.rbfjn = tavuf.ppejf.rbfjw;
                    shape.rbfkk = ii;
                    shape.rbfjw = new tawbm[ii];

                    for (int i = 0; i < ii; i++)
                    {
                        shape.rbfjw[i] = sourceShape.rbfjw[sourceShape.rbfkb[i]];
                    }
                }
            }

            // When no branch applies, the caller still receives a new, empty triangle-list shape,
            // not null.
            return shape;
        }

        // Create Cube.
        public override tawbn rbqzq(float width, float height, float depth)
        {
            tavuf cube = new tavuf(this);
            cube.rbfkj = PrimitiveTopology.TriangleList;

            // vertexCount is the write cursor. Each position assignment below leaves it in place,
            // and the following normal assignment post-increments it, so both fields land on the
            // same vertex.
            int vertexCount = 0;

            // Half extents centre the cube on the origin; a width of 2 gives x values from -1 to
            // 1.
            var w = width / 2.0f;
            var h = height / 2.0f;
            var d = depth / 2.0f;

            // 24 vertices are 6 faces of 4 corners each. Corners are not shared between faces, so
            // every face keeps its own flat normal.
            var vertices = new tavsf[24];
            // This is the face at z = -d, with every corner's normal pointing along -Z.
            vertices[vertexCount].rbejm = new Vector3(-w, -h, -d);
            vertices[vertexCount++].rbejn = new Vector3(0f, 0f, -1f);
            vertices[vertexCount].rbejm = new Vector3(-w, h, -d);
            vertices[vertexCount++].rbejn = new Vector3(0f, 0f, -1f);
            vertices[vertexCount].rbejm = new Vector3(w, -h, -d);
            vertices[vertexCount++].rbejn = new Vector3(0f, 0f, -1f);
            vertices[vertexCount].rbejm = new Vector3(w, h, -d);
            vertices[vertexCount++].rbejn = new Vector3(0f, 0f, -1f);

            // The +X face at x = w.
            vertices[vertexCount].rbejm = new Vector3(w, -h, -d);
            vertices[vertexCount++].rbejn = new Vector3(1f, 0f, 0f);
            vertices[vertexCount].rbejm = new Vector3(w, h, -d);
            vertices[vertexCount++].rbejn = new Vector3(1f, 0f, 0f);
            vertices[vertexCount].rbejm = new Vector3(w, -h, d);
            vertices[vertexCount++].rbejn = new Vector3(1f, 0f, 0f);
            vertices[vertexCount].rbejm = new Vector3(w, h, d);
            vertices[vertexCount++].rbejn = new Vector3(1f, 0f, 0f);

            // The +Z face at z = d.
            vertices[vertexCount].rbejm = new Vector3(w, -h, d);
            vertices[vertexCount++].rbejn = new Vector3(0f, 0f, 1f);
            vertices[vertexCount].rbejm = new Vector3(w, h, d);
            vertices[vertexCount++].rbejn = new Vector3(0f, 0f, 1f);
            vertices[vertexCount].rbejm = new Vector3(-w, -h, d);
            vertices[vertexCount++].rbejn = new Vector3(0f, 0f, 1f);
            vertices[vertexCount].rbejm = new Vector3(-w, h, d);
            vertices[vertexCount++].rbejn = new Vector3(0f, 0f, 1f);

            // The -X face at x = -w.
            vertices[vertexCount].rbejm = new Vector3(-w, -h, d);
            vertices[vertexCount++].rbejn = new Vector3(-1f, 0f, 0f);
            vertices[vertexCount].rbejm = new Vector3(-w, h, d);
            vertices[vertexCount++].rbejn = new Vector3(-1f, 0f, 0f);
            vertices[vertexCount].rbejm = new Vector3(-w, -h, -d);
            vertices[vertexCount++].rbejn = new Vector3(-1f, 0f, 0f);
            vertices[vertexCount].rbejm = new Vector3(-w, h, -d);
            vertices[vertexCount++].rbejn = new Vector3(-1f, 0f, 0f);

            // The +Y face at y = h.
            vertices[vertexCount].rbejm = new Vector3(-w, h, -d);
            vertices[vertexCount++].rbejn = new Vector3(0f, 1f, 0f);
            vertices[vertexCount].rbejm = new Vector3(-w, h, d);
            vertices[vertexCount++].rbejn = new Vector3(0f, 1f, 0f);
            vertices[vertexCount].rbejm = new Vector3(w, h, -d);
            vertices[vertexCount++].rbejn = new Vector3(0f, 1f, 0f);
            vertices[vertexCount].rbejm = new Vector3(w, h, d);
            vertices[vertexCount++].rbejn = new Vector3(0f, 1f, 0f);

            // The -Y face at y = -h.
            vertices[vertexCount].rbejm = new Vector3(w, -h, -d);
            vertices[vertexCount++].rbejn = new Vector3(0f, -1f, 0f);
            vertices[vertexCount].rbejm = new Vector3(w, -h, d);
            vertices[vertexCount++].rbejn = new Vector3(0f, -1f, 0f);
            vertices[vertexCount].rbejm = new Vector3(-w, -h, -d);
            vertices[vertexCount++].rbejn = new Vector3(0f, -1f, 0f);
            vertices[vertexCount].rbejm = new Vector3(-w, -h, d);
            vertices[vertexCount++].rbejn = new Vector3(0f, -1f, 0f);

            // Every cube vertex gets the same white colour from ColorRD.White.rbhbh(); the loop
            // covers all 24 written vertices.
            var white = ColorRD.White.rbhbh();
            for (int i = 0; i < vertexCount; i++)
                vertices[i].Color = white;

            // Each face's four corners a, b, c, d form two triangles, (a,b,c) and (c,b,d). The
            // pattern 0,1,2,2,1,3 is repeated with an offset of 4 per face, giving 36 indices.
            var indices = new uint[36]
						{
						    0, 1, 2, 2, 1, 3,
						    4, 5, 6, 6, 5, 7,
						    8, 9, 10, 10, 9, 11,
						    12, 13, 14, 14, 13, 15,
						    16, 17, 18, 18, 17, 19,
						    20, 21, 22, 22, 21, 23
						};

            cube.rbfka = indices;
            cube.rbiah = true;
            // The count is the 24 vertices written, not the 36 indices.
            cube.rbfkk = vertexCount;
            cube.rbfkm = 28;
            cube.rbfjn = tavuf.ppejf.rbfju;
            cube.rbfju = vertices;
            return cube;
        }
        
        // Create Sphere.
        public override tawbn rbqzs(float radius, int sectors, int stacks)
        {
            tavuf sphere = new tavuf(this);
            sphere.rbfkj = PrimitiveTopology.TriangleList;
            sphere.rbfkm = 28;
            sphere.rbfjn = tavuf.ppejf.rbfju;

            float x;
            float y;
            float z;
            float r;
            float angle;
            float longitudeAngle;
            UInt32 vertexId = 0;

            var white = ColorRD.White.rbhbh();
            var vertlist = new tavsf[(2 + ((stacks + 1) * sectors))];
            // The size is 6*sectors for the two pole fans plus 6*sectors for each of the stacks-2
            // bands between rings, and it assumes stacks is at least 2. With sectors 8 and stacks
            // 4 that gives 48 + 96 = 144 indices.
            var indlist = new UInt32[(sectors * 3 * 2) + ((stacks - 2) * 6 * sectors)];

            // Vertex 0 is the north pole at +radius on Y. The top fan below depends on it being at
            // index 0.
            vertlist[vertexId].rbejm = new Vector3(0f, radius, 0f);
            vertlist[vertexId].Color = white;
            vertlist[vertexId++].rbejn = new Vector3(0f, 1f, 0f);

            // Ring k sits at polar angle k*π/stacks from +Y; with stacks 4, ring 2 is at π/2, the
            // equator.
            double latitudeWidth = Math.PI / stacks;
            double longitudeWidth = 2.0 * Math.PI / sectors;

            // Only the inner rings 1 to stacks-1 are generated, because both poles are single
            // vertices. Ring k therefore occupies vertices 1+(k-1)*sectors through k*sectors.
            for (int ring = 1; ring < stacks; ring++)//last one isn't needed
            {
                if (ring == stacks)
                {
                    angle = (float)Math.PI;
                }
                else
                {
                    angle = (float)(ring * latitudeWidth);
                }

                // y falls from +radius toward -radius as the angle grows, and the ring radius r is
                // radius*sin(angle). Ring 2 of 4 gives y = 0 and r = radius.
                y = (float)(radius * Math.Cos(angle));
                r = (float)(Math.Sin(angle) * radius);

                for (int i = 0; i < sectors; i++)
                {
                    if (i == sectors)
                    {
                        longitudeAngle = 0f;
                    }
                    else
                    {
                        longitudeAngle = (float)(i * longitudeWidth);
                    }

                    // Each ring's points go around the Y axis in the XZ plane, starting on +X at
                    // angle 0.
                    x = (float)(r * Math.Cos(longitudeAngle));
                    z = (float)(r * Math.Sin(longitudeAngle));

                    vertlist[vertexId].rbejm = new Vector3(x, y, z);
                    vertlist[vertexId].Color = white;
                    // The normal is the normalized position, which is the outward surface
                    // direction because the sphere is centred on the origin.
                    vertlist[vertexId++].rbejn = Vector3.Normalize(new Vector3(x, y, z));
                }
            }

            // The south pole is the last vertex written, and the bottom fan finds it as vertexId -
            // 1.
            vertlist[vertexId].rbejm = new Vector3(0, -radius, 0);
            vertlist[vertexId].Color = white;
            vertlist[vertexId++].rbejn = new Vector3(0, -1, 0);

            // This shrinks the array to the vertices actually written, so its length matches rbfkk
            // set below.
            if (vertlist.Length != (int)vertexId) Array.Resize(ref vertlist, (int)vertexId);

            int indexId = 0;

            // The top fan emits triangle (0, i+1, i) for each sector i from 1 to sectors,
            // connecting the pole to ring 1.
            for (UInt32 i = 1; i <= sectors; i++)
            {
                //top triangle fan
                indlist[indexId++] = 0;

                // The last sector wraps back to the first ring vertex; with 8 sectors, i = 8 gives
                // triangle (0, 1, 8).
                if (i == sectors)
                {
                    indlist[indexId++] = 1;
                }
                else
                {
                    indlist[indexId++] = i + 1;
                }

                indlist[indexId++] = i;
            }

            // Ring vertices start at index 1 because of the north pole, and each ring holds
            // blockSize = sectors vertices.
            UInt32 firstRing = 1;
            UInt32 blockSize = (UInt32)sectors;
            // Band j joins ring j+1, whose vertices start at firstRing + j*blockSize, to the ring
            // below it. stacks-2 bands connect the stacks-1 rings.
            for (UInt32 j = 0; j < stacks - 2; j++)
            {
                for (UInt32 i = 0; i < sectors; i++)
                {
                    UInt32 v2 = 0;
                    // v3 is the vertex directly below the current one on the next ring. v2 and v4
                    // are the next vertex along the upper and lower rings.
                    UInt32 v3 = firstRing + (j + 1) * blockSize + i;
                    UInt32 v4 = 0;

                    // On the last sector, v2 and v4 wrap to the first vertex of their rings. With
                    // sectors 8 and j 0, i 7 gives a=8, v2=1, v3=16, v4=9.
                    if (i == sectors - 1)
                    {
                        v2 = firstRing + j * blockSize;
                        v4 = firstRing + (j + 1) * blockSize;
                    }
                    else
                    {
                        v2 = firstRing + j * blockSize + i + 1;
                        v4 = firstRing + (j + 1) * blockSize + i + 1;
                    }

                    // The quad is split into (a, v2, v3) and (v3, v2, v4), the same turning order
                    // the two pole fans use.
                    indlist[indexId++] = firstRing + j * blockSize + i;
                    indlist[indexId++] = v2;
                    indlist[indexId++] = v3;

                    indlist[indexId++] = v3;
                    indlist[indexId++] = v2;
                    indlist[indexId++] = v4;
                }
            }

            //bottom triangle fan
            var lastVertId = vertexId - 1;
            // vertStart is the first vertex of the last ring. With stacks 4 and sectors 8, the
            // south pole is 25 and ring 3 spans 17 to 24, so vertStart is 17.
            var vertStart = (UInt32)(lastVertId - sectors);
            for (UInt32 i = 0; i < sectors; i++)
            {
                // Each bottom triangle is (south pole, vertStart+i, vertStart+i+1), the reverse
                // turning order of the top fan, because it faces the other way.
                indlist[indexId++] = lastVertId;
                if (i == sectors - 1)
                {
                    // lastVertId - 1 is the last ring's final vertex, vertStart + sectors - 1. In
                    // the example this closes the fan with triangle (25, 24, 17).
                    indlist[indexId++] = lastVertId - 1;
                    indlist[indexId++] = vertStart;
                }
                else
                {
                    indlist[indexId++] = vertStart + i;
                    indlist[indexId++] = vertStart + i + 1;
                }
            }

            sphere.rbfka = indlist;
            // rbeki records how many indices were actually written. That is the full indlist
            // length whenever stacks is at least 2.
            sphere.rbeki = indexId;
            sphere.rbiah = true;
            sphere.rbfju = vertlist;
            sphere.rbfkm = 28;
            sphere.rbfjn = tavuf.ppejf.rbfju;
            // The count is the number of vertices written, which equals the trimmed array length.
            sphere.rbfkk = (int)vertexId;

            return sphere;
        }

        // Create Cylinder/Cone.
        public override tawbn rbqzt(float bottomRadius, float topRadius, float height, int sectors, int levels)
        {
            // The public overload uses white for both ends, so its colour blend is uniform.
            var white = ColorRD.White.rbhbh();
            return rberm(bottomRadius, topRadius, height, sectors, levels, white, white);
        }

        // Create Cylinder/Cone.
        internal tawbn rberm(float bottomRadius, float topRadius, float height, int sectors, int levels, int topColor, int bottomColor)
        {
            // create vertex,index arrays and a new geometry.
            tavuf cylinder = new tavuf(this);
            cylinder.rbfkj = PrimitiveTopology.TriangleList;
            UInt32 index = 0;
            int indexId = 0;
            // The cylinder's axis is Z, and it spans z = -hh to +hh; the sphere above uses Y as
            // its axis.
            float hh = (float)height / 2.0f;

            // Each sector writes 3 bottom-cap vertices, 4 side vertices per level and 3 top-cap
            // vertices. With sectors 16 and levels 2 that is 96 + 128 = 224 vertices.
            int ns = 6 * sectors + (sectors * levels * 4);
            var vertlist = new tavsf[ns];
            // Each sector writes 3 + 6*levels + 3 indices, 288 for sectors 16 and levels 2. Index
            // values equal vertex ids, so no vertex is shared between triangles.
            UInt32[] indlist = new UInt32[6 * sectors + (sectors * levels * 6)];

            double angle = 0.0;
            // angle steps by step at the end of each sector, so sector i covers angle i*step to
            // (i+1)*step.
            double step = 2.0 * Math.PI / sectors;
            float colorPos;

            for (int i = 0; i < sectors; i++)
            {
                // The last sector starts at -step, the same direction as (sectors-1)*step, so its
                // far edge falls on exactly cos(0) and sin(0), where the first sector began.
                if (i == sectors - 1)
                {
                    angle = -step;
                }
                // The T values belong to the sector's start edge and the TT values to its end
                // edge. Every cap and side vertex of this sector is built from these four numbers.
                float cosT = (float)Math.Cos(angle);
                float cosTT = (float)Math.Cos(angle + step);
                float sinT = (float)Math.Sin(angle);
                float sinTT = (float)Math.Sin(angle + step);

                // create bottom cap triangle
                indlist[indexId++] = index;
                vertlist[index].rbejm = new Vector3(0.0f, 0.0f, -hh);
                vertlist[index].Color = bottomColor;
                vertlist[index++].rbejn = new Vector3(0.0f, 0.0f, -1.0f);

                // The bottom triangle is written as centre, end edge, start edge, all with the -Z
                // normal.
                float x = cosTT * bottomRadius;
                float y = sinTT * bottomRadius;
                indlist[indexId++] = index;
                vertlist[index].rbejm = new Vector3(x, y, -hh);
                vertlist[index].Color = bottomColor;
                vertlist[index++].rbejn = new Vector3(0.0f, 0.0f, -1.0f);

                // x2 and y2 start as the bottom start-edge point; the first side level reuses them
                // as its lower start corner.
                float x2 = cosT * bottomRadius;
                float y2 = sinT * bottomRadius;
                indlist[indexId++] = index;
                vertlist[index].rbejm = new Vector3(x2, y2, -hh);
                vertlist[index].Color = bottomColor;
                vertlist[index++].rbejn = new Vector3(0.0f, 0.0f, -1.0f);

                // create  rectangle at t-step for each specified LevelSegments
                float r1 = (float)(topRadius - bottomRadius) / (float)levels;
                // r2 is the radius at the current level's lower edge, and r1 is the radius change
                // per level. Bottom 2, top 1 and levels 2 give r1 = -0.5.
                float r2 = bottomRadius;

                // th is the height of one level; hUp and hUp2 are the z values of a level's lower
                // and upper edges.
                float th = (float)height / (float)levels;
                float hUp = -hh;

                // x1a/y1a carry the previous level's upper start-edge point and x2c/y2c its upper
                // end-edge point. This keeps the levels meeting without gaps.
                float x1a = x2;
                float y1a = y2;
                float x2c = x;
                float y2c = y;
                float hUp2 = hUp + th;
                int col1 = bottomColor;
                int col2 = topColor;

                for (int j = 0; j < levels; j++)
                {
                    // The last level snaps its heights and lower radius so that its upper edge
                    // reaches exactly topRadius and z = hh, whatever rounding has built up.
                    if (j == levels - 1) // aline to exact values og cap
                    {
                        r2 = topRadius - r1;
                        hUp = hh - th;
                        hUp2 = hh;
                    }
                    else
                    {
                        hUp2 = hUp + th;
                    }

                    // Colours are blended only when there is more than one level. With a single
                    // level, col1 and col2 keep their starting bottom and top colours.
                    if (1 < levels)
                    {
                        // color for base level.
                        if (j == 0)
                        {
                            col1 = bottomColor;
                        }
                        else
                        {
                            // Level j's lower edge is blended at j/(levels-1). With levels 3,
                            // level 1 gets 0.5, and level 0 always takes bottomColor.
                            colorPos = (float)j / (float)(levels - 1);
                            col1 = ColorLerp(bottomColor, topColor, colorPos);
                        }

                        // color for top level.
                        colorPos = (float)(j + 1) / (float)(levels - 1);
                        // The upper edge is blended at (j+1)/(levels-1). With levels 3, level 0
                        // gets 0.5 and levels 1 and 2 reach 1 or more, so they take topColor.
                        if (colorPos >= 1.0f)
                        {
                            col2 = topColor;
                        }
                        else
                        {
                            col2 = ColorLerp(bottomColor, topColor, colorPos);
                        }
                    }

                    // The lower start corner of this level's quad is the previous level's upper
                    // start point, or the bottom rim point for level 0.
                    x = x1a;
                    y = y1a;
                    indlist[indexId++] = index;
                    vertlist[index].rbejm = new Vector3(x, y, hUp);
                    vertlist[index++].Color = col1;

                    // Level 0 takes its lower end corner from the bottom radius; later levels
                    // reuse the previous level's upper end point.
                    if (j == 0)
                    {
                        x2 = cosTT * r2;
                        y2 = sinTT * r2;
                    }
                    else
                    {
                        x2 = x2c;
                        y2 = y2c;
                    }
                    indlist[indexId++] = index;
                    vertlist[index].rbejm = new Vector3(x2, y2, hUp);
                    vertlist[index++].Color = col1;

                    // The upper start corner is at radius r2 + r1 and is also stored in x1a/y1a
                    // for the next level.
                    x1a = x2 = cosT * (r2 + r1);
                    y1a = y2 = sinT * (r2 + r1);
                    indlist[indexId++] = index;
                    vertlist[index].rbejm = new Vector3(x2, y2, hUp2);
                    vertlist[index++].Color = col2;
                    // The second triangle reuses the upper start corner (index-1) and the lower
                    // end corner (index-2). Together the two triangles are (lowStart, lowEnd,
                    // upStart) and (upStart, lowEnd, upEnd).
                    indlist[indexId++] = index - 1;
                    indlist[indexId++] = index - 2;

                    // The upper end corner is also stored in x2c/y2c and becomes the next level's
                    // lower end corner.
                    x2c = x2 = cosTT * (r2 + r1);
                    y2c = y2 = sinTT * (r2 + r1);
                    indlist[indexId++] = index;
                    vertlist[index].rbejm = new Vector3(x2, y2, hUp2);
                    vertlist[index++].Color = col2;

                    r2 = r2 + r1;
                    hUp += th;

                    // make normals for sector faces.
                    int secFacesStartInd = (int)index - 4;
                    // rbese is given the first of the four vertices just written for this quad.
                    // Its result is used unless it is the zero vector.
                    Vector3 normVec = rbese(ref vertlist, secFacesStartInd);
                    // If rbese returned all zeros, the normal is computed again from the quad's
                    // second triangle.
                    if (normVec.X == 0 && normVec.Y == 0 && normVec.Z== 0)
                    {
                        // vec1 runs from the upper end corner to the upper start corner, and vec2
                        // from the upper end corner to the lower end corner. Their cross product
                        // gives the face direction.
                        var vec1 = new Vector3(vertlist[indlist[indexId - 3]].rbejm.X - vertlist[indlist[indexId - 1]].rbejm.X, vertlist[indlist[indexId - 3]].rbejm.Y - vertlist[indlist[indexId - 1]].rbejm.Y, vertlist[indlist[indexId - 3]].rbejm.Z - vertlist[indlist[indexId - 1]].rbejm.Z);
                        var vec2 = new Vector3(vertlist[indlist[indexId - 2]].rbejm.X - vertlist[indlist[indexId - 1]].rbejm.X, vertlist[indlist[indexId - 2]].rbejm.Y - vertlist[indlist[indexId - 1]].rbejm.Y, vertlist[indlist[indexId - 2]].rbejm.Z - vertlist[indlist[indexId - 1]].rbejm.Z);
                        normVec = Vector3.Normalize(Vector3.Cross(vec1, vec2));
                    }
                    // All four corners of the quad share one normal, so each side facet is
                    // flat-shaded.
                    for (UInt32 j1 = (uint)index - 4; j1 < index; j1++)
                    {
                        vertlist[j1].rbejn = normVec;
                    }
                }

                // create top cap triangle
                x = cosTT * topRadius;
                y = sinTT * topRadius;
                // The top triangle is written as end edge, centre, start edge. This is the
                // opposite turning order to the bottom cap's centre, end, start, matching its +Z
                // normal.
                indlist[indexId++] = index;
                vertlist[index].rbejm = new Vector3(x, y, hh);
                vertlist[index].Color = topColor;
                vertlist[index++].rbejn = new Vector3(0.0f, 0.0f, 1.0f);

                indlist[indexId++] = index;
                vertlist[index].rbejm = new Vector3(0.0f, 0.0f, hh);
                vertlist[index].Color = topColor;
                vertlist[index++].rbejn = new Vector3(0.0f, 0.0f, 1.0f);

                x = cosT * topRadius;
                y = sinT * topRadius;
                indlist[indexId++] = index;
                vertlist[index].rbejm = new Vector3(x, y, hh);
                vertlist[index].Color = topColor;
                vertlist[index++].rbejn = new Vector3(0.0f, 0.0f, 1.0f);

                // The angle advances only after the whole sector is built. The last sector's start
                // is already overridden to -step at the top of the loop.
                angle = angle + step;
            }
            cylinder.rbfka = indlist;
            cylinder.rbiah = true;
            // index now equals the number of vertices written, which is the full allocated length
            // ns.
            cylinder.rbfkk = (int)index;
            cylinder.rbfkm = 28;
            cylinder.rbfjn = tavuf.ppejf.rbfju;
            cylinder.rbfju = vertlist;

            return cylinder;
        }

        // Create Ring.
        public override tawbn rbqzu(float innerRadius, float outerRadius, int sideCount, int sliceCount)
        {
            float ax = 0.0f;
            float ay = 0.0f;
            int index = 0;
            uint newVertexId = 0;
            float x, y, z;
            // The side loop runs sideCount+1 times, but j = 0 writes nothing, so each slice
            // produces sideCount quads.
            int sides = sideCount + 1;
            int slices = sliceCount;

            // Both radii are scaled by 1.4 before use. With inner 1 and outer 2 they become 1.4
            // and 2.8.
            innerRadius *= 1.4f;
            outerRadius *= 1.4f;
            // torusThickness is the tube radius, and the tube is centred at the scaled inner
            // radius. In the example it spans 0.7 to 2.1 from the axis.
            float torusThickness = (outerRadius - innerRadius) / 2;

            tavuf ring = new tavuf(this);
            ring.rbfkj = PrimitiveTopology.TriangleList;

            // This allocates 6 vertices per quad, but only 4 are written per quad. rbfkk is later
            // set to the written count, for example 512 of 768 with sideCount 8 and sliceCount 16.
            int numVertecies = 6 * sideCount * sliceCount;
            var vertices = new tavsf[numVertecies];
            UInt32[] indices = new UInt32[6 * sideCount * sliceCount];
            var white = ColorRD.White.rbhbh();
            // step is the angle of one slice around the main Z axis; longitudeSlice is the angle
            // of one segment around the tube.
            float step = 2f * (float)Math.PI / sliceCount;
            float longitudeSlice = 2f * (float)Math.PI / sideCount;


            for (int i = 0; i < slices; i++)
            {
                // The last slice starts at -step, the same direction as (sliceCount-1)*step, so it
                // ends exactly at angle 0.
                if (i == sliceCount - 1)
                {
                    ax = -step;
                }
                else
                {
                    ax = step * i;
                }

                for (int j = 0; j < sides; j++)
                {
                    // Around the tube, j = sideCount-1 uses -longitudeSlice and j = sideCount
                    // lands on 2π. With sideCount 4, j = 1..4 gives ls, 2ls, -ls and 4ls, which
                    // covers each of the four segments once.
                    if (j == sideCount - 1)
                    {
                        ay = -longitudeSlice;
                    }
                    else
                    {
                        ay = longitudeSlice * j;
                    }

                    // This is a torus point: ax turns around the Z axis, and ay turns around the
                    // tube at distance innerRadius.
                    x = (float)Math.Cos(ax) * (innerRadius + torusThickness * (float)Math.Cos(ay));
                    y = (float)Math.Sin(ax) * (innerRadius + torusThickness * (float)Math.Cos(ay));
                    z = (float)Math.Sin(ay) * torusThickness;

                    // j = 0 is skipped because its segment is covered by the j = sideCount
                    // iteration at 2π.
                    if (j != 0)
                    {
                        // The quad corners are p1 at (ax, ay), p2 one slice further along ax, p3
                        // one segment further along ay, and p4 further along both.
                        indices[index++] = newVertexId;
                        vertices[newVertexId].rbejm = new Vector3(x, y, z);
                        vertices[newVertexId++].Color = white;

                        var x2 = (float)(Math.Cos(ax + step) * (innerRadius + torusThickness * (float)Math.Cos(ay)));
                        var y2 = (float)(Math.Sin(ax + step) * (innerRadius + torusThickness * (float)Math.Cos(ay)));
                        var z2 = (float)Math.Sin(ay) * torusThickness;
                        indices[index++] = newVertexId;
                        vertices[newVertexId].rbejm = new Vector3(x2, y2, z2);
                        vertices[newVertexId++].Color = white;

                        var x3 = (float)Math.Cos(ax) * (innerRadius + torusThickness * (float)Math.Cos(ay + longitudeSlice));
                        var y3 = (float)Math.Sin(ax) * (innerRadius + torusThickness * (float)Math.Cos(ay + longitudeSlice));
                        var z3 = (float)Math.Sin(ay + longitudeSlice) * torusThickness;
                        indices[index++] = newVertexId;
                        vertices[newVertexId].rbejm = new Vector3(x3, y3, z3);
                        vertices[newVertexId++].Color = white;

                        // A single normal computed by rbese from p1, p2 and p3 is copied to all
                        // four corners, so each quad is flat-shaded.
                        var normal = rbese(ref vertices, (int)(newVertexId - 3));
                        vertices[newVertexId - 3].rbejn = normal;
                        vertices[newVertexId - 2].rbejn = normal;
                        vertices[newVertexId - 1].rbejn = normal;

                        // After three vertices, newVertexId-2 is p2. After p4 is added,
                        // newVertexId-2 is p3. The second triangle is therefore (p2, p4, p3),
                        // sharing the p2-p3 edge with (p1, p2, p3).
                        indices[index++] = newVertexId - 2;
                        var x4 = (float)Math.Cos(ax + step) * (innerRadius + torusThickness * (float)Math.Cos(ay + longitudeSlice));
                        var y4 = (float)Math.Sin(ax + step) * (innerRadius + torusThickness * (float)Math.Cos(ay + longitudeSlice));
                        var z4 = (float)Math.Sin(ay + longitudeSlice) * torusThickness;
                        indices[index++] = newVertexId;
                        vertices[newVertexId].rbejm = new Vector3(x4, y4, z4);
                        vertices[newVertexId].Color = white;
                        vertices[newVertexId++].rbejn = normal;
                        indices[index++] = newVertexId - 2;
                    }
                }
            }

            ring.rbfka = indices;
            ring.rbiah = true;
            // The count is the vertices actually written, slices*sideCount*4, not the allocated
            // length.
            ring.rbfkk = (int)newVertexId;
            ring.rbfkm = 28;
            ring.rbfjn = tavuf.ppejf.rbfju;
            ring.rbfju = vertices;

            return ring;
        }

        /// <summary>
        /// Wraps the raw bytes, size and format in a new tavuk by passing them to rbrck, then
        /// returns it.
        /// </summary>
        public override tawcc rbqzv(byte[] data, int width, int height, int format)
        {
            tavuk result = new tavuk(this);
            rbrck(result, data, width, height, format);
            return result;
        }
        
        // Build GPU geometry for a mesh and all meshes chained to it.
        public override void rbqzp(tawbs mesh)
        {
            // color is shared across the whole chain. It starts as ColorRD.White.Color and becomes
            // -1 once an untextured shape has been processed, so later textured shapes in the same
            // chain use -1 as well.
            int color = ColorRD.White.Color;
            tawbs shape = mesh;
            // The point data and the winding flag come from the head mesh only and apply to every
            // shape in the chain.
            tawbw data = mesh.rbibj;
            bool flipWinding = mesh.rbgpg;

            // The loop follows rbibk until null and rebuilds each shape's rbgjc in turn.
            for (; shape != null; shape = shape.rbibk)
            {
                // Shapes with no rbibe.rbiba get tavsf vertices. The other branch builds tavsl
                // vertices, which also carry rbejt values from rbibd.
                if (shape.rbibe.rbiba == null)
                {
                    tavuf geometry = new tavuf(this);
                    // The geometry is not indexed: every three consecutive rbibf entries form one
                    // triangle, and every entry becomes its own vertex.
                    geometry.rbfka = null;
                    geometry.rbiah = true;
                    color = -1;

                    // rbiau builds a triangle list and rbiav a line list; any other value leaves
                    // the geometry without vertices.
                    if (shape.rbibi == tawbp.rbiau)
                    {
                        geometry.rbfkj = PrimitiveTopology.TriangleList;
                        // The triangle loop reads entries i+1 and i+2, so the rbibf count is
                        // expected to be a multiple of 3.
                        int count = shape.rbibf.Count;
                        var vertices = new tavsf[count];
                        Vector3 lastNormal = default(Vector3);
                        for (int i = 0; i < count; i += 3)
                        {
                            int first = shape.rbibf[i];

                            for (int j = 0; j < 3; j++)
                            {
                                tavsf vertex = default(tavsf);
                                int vertexIndex = i + j;
                                int pointIndex = shape.rbibf[vertexIndex];

                                // The position is looked up through rbibf, so several triangle
                                // corners can copy the same point.
                                vertex.rbejm = new Vector3(data.rbibb[pointIndex].X, data.rbibb[pointIndex].Y, data.rbibb[pointIndex].Z);

                                if (data.rbiby != null)
                                {
                                    vertex.Color = data.rbiby[pointIndex];
                                }
                                else
                                {
                                    vertex.Color = color;
                                }

                                // In this branch the normal index defaults to the point index. The
                                // textured branch defaults to int.MaxValue instead, so it falls
                                // back to face normals when rbibg is missing.
                                int normalIndex = pointIndex;
                                if (shape.rbibg != null && vertexIndex < shape.rbibg.Count)
                                {
                                    normalIndex = shape.rbibg[vertexIndex];
                                }

                                // A stored normal is used only if its index is in range, and it is
                                // normalized if needed. It then becomes lastNormal for the corners
                                // that follow.
                                if (data.rbibc != null && normalIndex < data.rbibc.Length)
                                {
                                    vertex.rbejn = data.rbibc[normalIndex];
                                    if (!vertex.rbejn.IsNormalized)
                                    {
                                        vertex.rbejn.Normalize();
                                    }
                                    lastNormal = vertex.rbejn;
                                }
                                else if (j == 0)
                                {
                                    // Without a stored normal, the first corner of each triangle
                                    // gets the face normal from the cross product of two edges.
                                    int second = shape.rbibf[i + 1];
                                    int third = shape.rbibf[i + 2];
                                    // flipWinding swaps the cross product operands and reverses
                                    // the direction. For points (0,0,0), (1,0,0) and (0,1,0), no
                                    // flip gives (0,0,-1) and flip gives (0,0,1).
                                    if (flipWinding)
                                    {
                                        vertex.rbejn = Vector3.Cross(data.rbibb[first] - data.rbibb[second], data.rbibb[first] - data.rbibb[third]);
                                    }
                                    else
                                    {
                                        vertex.rbejn = Vector3.Cross(data.rbibb[first] - data.rbibb[third], data.rbibb[first] - data.rbibb[second]);
                                    }

                                    vertex.rbejn.Normalize();

                                    // If the normalized face normal comes out all zeros, the
                                    // previous normal is reused. For the first triangle that is
                                    // default(Vector3).
                                    if (vertex.rbejn.X == 0 && vertex.rbejn.Y == 0 && vertex.rbejn.Z == 0)
                                    {
                                        vertex.rbejn = lastNormal;
                                    }

                                    lastNormal = vertex.rbejn;
                                }
                                else
                                {
                                    // Corners 1 and 2 without a stored normal copy lastNormal,
                                    // which is the face normal computed at corner 0 or the last
                                    // stored normal.
                                    vertex.rbejn = lastNormal;
                                }

                                vertices[vertexIndex] = vertex;
                            }
                        }
                        geometry.rbfju = vertices;
                        geometry.rbfkk = geometry.rbfju.Length;
                        geometry.rbfkm = 28;
                        geometry.rbfjn = tavuf.ppejf.rbfju;
                    }
                    else if (shape.rbibi == tawbp.rbiav)
                    {
                        // A line list pairs consecutive vertices, so each two rbibf entries make
                        // one segment.
                        geometry.rbfkj = PrimitiveTopology.LineList;

                        var lines = new List<tawbl>();
                        for (int count = shape.rbibf.Count, i = 0; i < count; i++)
                        {
                            tawbl vertex = default(tawbl);
                            // Line vertices take the shared color rather than per-point colours
                            // from rbiby.
                            vertex.rbejm = data.rbibb[shape.rbibf[i]];
                            vertex.Color = color;
                            lines.Add(vertex);
                        }

                        geometry.rbfjt = lines.ToArray();
                        geometry.rbfkk = geometry.rbfjt.Length;
                        geometry.rbfkm = 16;
                        geometry.rbfjn = tavuf.ppejf.rbfjt;
                    }

                    // The geometry goes through rbrfh and then rbery before it is attached to the
                    // shape.
                    geometry.rbrfh();
                    rbery(ref geometry, false);

                    // The previous geometry is disposed before it is replaced, so calling rbqzp
                    // repeatedly on the same mesh does not leave the old objects alive.
                    if (shape.rbgjc != null)
                    {
                        shape.rbgjc.Dispose();
                    }

                    shape.rbgjc = geometry;
                }
                else
                {
                    tavuf geometry = new tavuf(this);
                    // The texture from rbibe.rbiba is passed through rbesd with 255, and the
                    // result is stored in rbeke.
                    geometry.rbeke = rbesd(shape.rbibe.rbiba, 255);
                    geometry.rbfka = null;
                    geometry.rbiah = true;
                    int count = shape.rbibf.Count;

                    if (shape.rbibi == tawbp.rbiau)
                    {
                        geometry.rbfkj = PrimitiveTopology.TriangleList;
                        var vertices = new List<tavsl>();
                        Vector3 lastNormal = default(Vector3);

                        for (int i = 0; i < count; i += 3)
                        {
                            int first = shape.rbibf[i];

                            for (int j = 0; j < 3; j++)
                            {
                                tavsl vertex = default(tavsl);
                                int vertexIndex = i + j;
                                int pointIndex = shape.rbibf[vertexIndex];

                                // The position is copied whole from data.rbibb rather than
                                // component by component as in the untextured branch.
                                vertex.rbejm = data.rbibb[pointIndex];

                                if (shape.rbibh != null && vertexIndex < shape.rbibh.Count)
                                {
                                    int texCoordIndex = shape.rbibh[vertexIndex];

                                    // A texture-coordinate index past the end of rbibd leaves
                                    // rbejt at its default value.
                                    if (texCoordIndex < data.rbibd.Length)
                                    {
                                        vertex.rbejt = data.rbibd[texCoordIndex];
                                    }
                                }

                                if (data.rbiby != null)
                                {
                                    vertex.Color = data.rbiby[pointIndex];
                                }
                                else
                                {
                                    vertex.Color = color;
                                }

                                // int.MaxValue always fails the range check below, so without an
                                // rbibg entry the face-normal path is taken.
                                int normalIndex = int.MaxValue;
                                if (shape.rbibg != null && vertexIndex < shape.rbibg.Count)
                                {
                                    normalIndex = shape.rbibg[vertexIndex];
                                }

                                if (data.rbibc != null && normalIndex < data.rbibc.Length)
                                {
                                    vertex.rbejn = data.rbibc[normalIndex];
                                    if (!vertex.rbejn.IsNormalized)
                                    {
                                        vertex.rbejn.Normalize();
                                    }
                                    lastNormal = vertex.rbejn;
                                }
                                else if (j == 0)
                                {
                                    int second = shape.rbibf[i + 1];
                                    int third = shape.rbibf[i + 2];
                                    if (flipWinding)
                                    {
                                        vertex.rbejn = Vector3.Cross(data.rbibb[first] - data.rbibb[second], data.rbibb[first] - data.rbibb[third]);
                                    }
                                    else
                                    {
                                        vertex.rbejn = Vector3.Cross(data.rbibb[first] - data.rbibb[third], data.rbibb[first] - data.rbibb[second]);
                                    }

                                    vertex.rbejn.Normalize();

                                    if (vertex.rbejn.X == 0 && vertex.rbejn.Y == 0 && vertex.rbejn.Z == 0)
                                    {
                                        vertex.rbejn = lastNormal;
                                    }

                                    lastNormal = vertex.rbejn;
                                }
                                else
                                {
                                    vertex.rbejn = lastNormal;
                                }

                                vertices.Add(vertex);
                            }
                        }

                        geometry.rbfjq = vertices.ToArray();
                        geometry.rbfkk = geometry.rbfjq.Length;
                        // Textured triangle vertices pair with 36 and the rbfjq tag.
                        geometry.rbfkm = 36;
                        geometry.rbfjn = tavuf.ppejf.rbfjq;
                    }
                    else if (shape.rbibi == tawbp.rbiav)
                    {
                        geometry.rbfkj = PrimitiveTopology.LineList;

                        var lines = new List<tawbl>();
                        for (int i = 0; i < count; i++)
                        {
                            tawbl vertex = default(tawbl);
                            // The textured line branch reads positions from shape.rbibb by running
                            // position. The untextured branch goes through rbibf into data.rbibb.
                            vertex.rbejm = shape.rbibb[i];
                            vertex.Color = color;
                            lines.Add(vertex);
                        }

                        geometry.rbfjt = lines.ToArray();
                        geometry.rbfkk = geometry.rbfjt.Length;
                        geometry.rbfkm = 16;
                        geometry.rbfjn = tavuf.ppejf.rbfjt;
                    }

                    geometry.rbrfh();
                    rbery(ref geometry, false);

                    if (shape.rbgjc != null)
                    {
                        shape.rbgjc.Dispose();
                    }

                    shape.rbgjc = geometry;
                }
            }
        }

        /// <summary>
        /// A tawbs is handed to rbifc. A tavuf[] is flattened into parallel x, y and z arrays of
        /// vertex positions transformed by transform.
        /// </summary>
        public override void rbhqb(object geometry, SharpDX.Matrix transform, out float[] xValues, out float[] yValues, out float[] zValues)
        {
            if (geometry is tawbs) 
            {
                rbifc(geometry as tawbs, transform, out xValues, out yValues, out zValues); 
                return;
            }

            tavuf[] shapes = geometry as tavuf[];
            // Any other input, an empty array or null leaves all three outputs null.
            xValues = yValues = zValues = null;

            if (shapes != null && shapes.Length != 0)
            {
                // The output length is the sum of every shape's rbfkk. A shape with neither vertex
                // array adds slots it never fills, and those stay 0 at the end.
                int num = 0;
                for (int i = 0; i < shapes.Length; i++)
                {
                    num += shapes[i].rbfkk;
                }
                xValues = new float[num];
                yValues = new float[num];
                zValues = new float[num];
                int ind = 0;
                for (int i = 0; i < shapes.Length; i++)
                {
                    tavuf sc = shapes[i];
                    // tavsf shapes contribute their first rbfkk vertices, transformed with
                    // Vector3.Transform.
                    if (sc.rbfju != null && sc.rbfju.Length != 0)
                    {
                        for (int j = 0; j < sc.rbfkk; j++)
                        {
                            var tav = Vector3.Transform(sc.rbfju[j].rbejm, transform);
                            xValues[ind] = tav.X; 
                            yValues[ind] = tav.Y; 
                            zValues[ind] = tav.Z;
                            ind++;
                        }
                    }
                    else if (sc.rbfjq != null && sc.rbfjq.Length != 0)
                    {
                        for (int j = 0; j < sc.rbfjq.Length; j++)
                        {
                            // tavsl shapes contribute their whole array, each position extended
                            // with w = 1 before the matrix transform.
                            var tav = Vector4.Transform(new Vector4(sc.rbfjq[j].rbejm, 1), transform);
                            xValues[ind] = tav.X; 
                            yValues[ind] = tav.Y; 
                            zValues[ind] = tav.Z;
                            ind++;
                        }
                    }
                }
            }
        }

        public override void rbhqc(tawbs mesh, tavws texture)
        {
            if (mesh != null)
            {
                tawbs shape = mesh;
                // The texture is set on the head shape only, and then the whole chain is rebuilt.
                // A null mesh is ignored.
                shape.rbibe.rbiba = texture;
                rbqzp(shape); // re-initiate.
            }
        }

        public override void rbhoy(tawbs mesh, int[] values)
        {
            if (mesh != null)
            {
                tawbs shape = mesh;
                // The values go to the mesh through rbibt, and then the chain's geometry is
                // rebuilt so the new values show up in the vertex data.
                shape.rbibt(values);
                rbqzp(shape); // re-initiate.
            }
        }

        /// <summary>
        /// Returns the counting sequence 0 to count-1, for example {0,1,2} for 3; count 0 gives an
        /// empty array.
        /// </summary>
        private uint[] rbfyl(int count)
        {
            uint[] array = new uint[count];
            for (UInt32 i = 0; i < count; i++)
            {
                array[i] = i;
            }
            return array;
        }

        /// <summary>
        /// Maps each point to its position in sortedPoints, keeping the order of points; a point
        /// that is not found maps to 0.
        /// </summary>
        private uint[] rbfym(tavsf[] points, tavsf[] sortedPoints)
        {
            var list = new List<uint>();

            foreach (var pt in points)
            {
                list.Add(rbfyn(sortedPoints, pt));
            }

            return list.ToArray();
        }

        /// <summary>
        /// This is a binary search on position X over an array sorted ascending by X. Among entries
        /// with equal X, it scans outward from the midpoint for one that Equals the whole vertex.
        /// </summary>
        private UInt32 rbfyn(tavsf[] sortedPoints, tavsf point)
        {
            var l = 0;
            // r starts at Length, one past the last index, so m can reach Length. That read throws
            // and is caught below.
            var r = sortedPoints.Length;

            try
            {
                while (l <= r)
                {
                    var m = midValue(l, r);
                    // A matching X does not prove a match, because several vertices can share X;
                    // full equality is checked next.
                    if (sortedPoints[m].rbejm.X == point.rbejm.X)
                    {
                        if (sortedPoints[m].Equals(point))
                        {
                            return (UInt32)m;
                        }

                        // The scan moves left while X stays equal, and it stops at l.
                        for (var ind = (m - 1); ind >= l && sortedPoints[m].rbejm.X == sortedPoints[ind].rbejm.X; ind--)
                        {
                            if (sortedPoints[ind].Equals(point))
                            {
                                return (UInt32)ind;
                            }
                        }

                        // The scan moves right while X stays equal, up to r. Reading past the
                        // array end is caught below.
                        for (var ind = (m + 1); sortedPoints[m].rbejm.X == sortedPoints[ind].rbejm.X && ind <= r; ind++)
                        {
                            if (sortedPoints[ind].Equals(point))
                            {
                                return (UInt32)ind;
                            }
                        }

                        // When a run of equal X holds no equal vertex, the search ends with 0, the
                        // same value as a match at position 0.
                        return (UInt32)0;
                    }
                    else if (sortedPoints[m].rbejm.X < point.rbejm.X)
                    {
                        l = m + 1;
                    }
                    else
                    {
                        r = m - 1;
                    }
                }
            }
            catch (IndexOutOfRangeException)
            {
                // Any index outside the array during the search is reported as 0.
                return (UInt32)0;
            }

            return (UInt32)0;
        }

        /// <summary>
        /// Computing low + (high-low)/2 gives the same midpoint as (low+high)/2 without the sum
        /// overflowing for large values; low 2 and high 7 give 4.
        /// </summary>
        private int midValue(int low, int high)
        {
            return ((high - low) / 2) + low;
        }
    }
}
