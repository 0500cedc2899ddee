/*
 * Builds triangle meshes as tavsq shapes: a box, a sphere, a cone or cylinder, a torus, and a pair
 * of shapes made from tavwl helper output. It also transforms shape vertices and mesh normals, and
 * draws chains of shapes with an opaque pass before a translucent one. Each builder fills a tavth
 * array (rbejm position, rbejn normal, Color) and an index list read in groups of three. The
 * indices are stored either converted by rbetw in rbekb or as plain uint in rbekc, as rbeqg
 * decides, and rbhpb prefers rbekb when both are filled. The sphere, cone and torus builders call
 * rbrfh after attaching vertices and indices, and rbhpb calls it after transforming. Drawing turns
 * NormalizeNormals on before the shapes and off after them.
 */
using System;
using System.Collections.Generic;
using SharpDX;
using SharpDX.Direct3D9;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    internal partial class tavsu : RenderingEngineBase
    {
        #region Single Object Building operations

        #region Build Volumetric objects

        /// <summary>
        /// Builds a box centred on the origin, with width along X, height along Y and depth along
        /// Z; for example, width 2 puts the X faces at -1 and +1. Each face has its own four
        /// corners carrying that face's normal, so shading is flat within a face and breaks at the
        /// edges. Every vertex is white. Unlike the sphere, cone and torus builders, this one does
        /// not call rbrfh.
        /// </summary>
        public override tawbn rbqzq(float width, float height, float depth)
        {
            // Define the vertex format, in a box there are
            //  36 vertexes / 12 triangles but 24 vertexes is enough because of indexed polygons
            tavsq roundBox = new tavsq(this)
            {
                rbekj = tavvy.rbelq
            };

            int localVertexCount = 0;
            // The box spans -half to +half on each axis, so it stays centred however large it is.
            float halfX = width /2;
            float halfY = height /2;
            float halfZ = depth /2;

            //     v4 ------ v8		// front face is v1, v2, v3, v4
            //     / |      /|		// back face is v5, v6, v7, v8
            //    /  |     / |
            //  v2------v6  |
            //   |  v3---|-v7
            //   |  /    |  /
            //  v1------v5/
            // y
            // |_ x
            // z
            tavth[] vertices = new tavth[24];
            // The position is written at the current slot and the normal line then post-increments
            // the counter, so each pair of lines fills one vertex. Swapping the two lines would
            // shift every normal one slot away from its position. This group is the -Z face.
            vertices[localVertexCount].rbejm = new Vector3(-halfX, -halfY, -halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, 0, -1);
            vertices[localVertexCount].rbejm = new Vector3(-halfX, halfY, -halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, 0, -1);
            vertices[localVertexCount].rbejm = new Vector3(halfX, -halfY, -halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, 0, -1);
            vertices[localVertexCount].rbejm = new Vector3(halfX, halfY, -halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, 0, -1);

            // The faces follow in the order -Z, +X, +Z, -X, +Y, -Y, at slots 0–3, 4–7, 8–11,
            // 12–15, 16–19 and 20–23. In every face, corners 0 and 1 share one edge and corners 2
            // and 3 share the opposite edge, so one index pattern serves all six faces.
            vertices[localVertexCount].rbejm = new Vector3(halfX, -halfY, -halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(1, 0, 0);
            vertices[localVertexCount].rbejm = new Vector3(halfX, halfY, -halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(1, 0, 0);
            vertices[localVertexCount].rbejm = new Vector3(halfX, -halfY, halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(1, 0, 0);
            vertices[localVertexCount].rbejm = new Vector3(halfX, halfY, halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(1, 0, 0);

            vertices[localVertexCount].rbejm = new Vector3(halfX, -halfY, halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, 0, 1);
            vertices[localVertexCount].rbejm = new Vector3(halfX, halfY, halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, 0, 1);
            vertices[localVertexCount].rbejm = new Vector3(-halfX, -halfY, halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, 0, 1);
            vertices[localVertexCount].rbejm = new Vector3(-halfX, halfY, halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, 0, 1);

            vertices[localVertexCount].rbejm = new Vector3(-halfX, -halfY, halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(-1, 0, 0);
            vertices[localVertexCount].rbejm = new Vector3(-halfX, halfY, halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(-1, 0, 0);
            vertices[localVertexCount].rbejm = new Vector3(-halfX, -halfY, -halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(-1, 0, 0);
            vertices[localVertexCount].rbejm = new Vector3(-halfX, halfY, -halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(-1, 0, 0);

            vertices[localVertexCount].rbejm = new Vector3(-halfX, halfY, -halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, 1, 0);
            vertices[localVertexCount].rbejm = new Vector3(-halfX, halfY, halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, 1, 0);
            vertices[localVertexCount].rbejm = new Vector3(halfX, halfY, -halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, 1, 0);
            vertices[localVertexCount].rbejm = new Vector3(halfX, halfY, halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, 1, 0);

            vertices[localVertexCount].rbejm = new Vector3(halfX, -halfY, -halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, -1, 0);
            vertices[localVertexCount].rbejm = new Vector3(halfX, -halfY, halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, -1, 0);
            vertices[localVertexCount].rbejm = new Vector3(-halfX, -halfY, -halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, -1, 0);
            vertices[localVertexCount].rbejm = new Vector3(-halfX, -halfY, halfZ);
            vertices[localVertexCount++].rbejn = new Vector3(0, -1, 0);

            // Must set color
            int alpha = ColorRD.White.rbhbh();
            // The count is 24 after the faces are filled, so every vertex gets the same colour.
            for (int i = 0; i < localVertexCount; i++)
            {
                vertices[i].Color = alpha;
            }

            // Face f occupies slots 4f to 4f+3. The triangles (4f, 4f+1, 4f+2) and (4f+2, 4f+1,
            // 4f+3) split each face along its 4f+1 to 4f+2 diagonal, giving 36 indices for 12
            // triangles; for example, the +X face uses 4,5,6 and 6,5,7.
            uint[] indices = new uint[] { 
                0,1,2, 2,1,3, 4,5,6, 6,5,7, 8,9,10, 10,9,11, 12,13,14, 14,13,15, 16,17,18, 18,17,19, 20,21,22, 22,21,23
            };

            // When rbeqg equals xtxvx.rbgvb, the uint list is converted by rbetw and kept in
            // rbekb; otherwise it is stored unchanged in rbekc. Only one of the two is set here.
            if (rbeqg == xtxvx.rbgvb)
            {
                roundBox.rbekb = rbetw(indices);
            }
            else
            {
                roundBox.rbekc = indices;
            }
            roundBox.rbekk = vertices;

            return roundBox;
        }

        #endregion

        /// <summary>
        /// Fills two shapes from one tavwl description. obj1 receives the vertices, normals and
        /// index list produced by the helper that sizingType selects, all in one colour. obj2 is
        /// replaced by a new object that rbqyx builds from the helper's second vertex set after
        /// rbido has processed it. Either ref argument may arrive null or as another tawbn type;
        /// such a value is swapped for a fresh tavsq, so the caller's variable ends up pointing at
        /// a filled shape.
        /// </summary>
        public override void rbqzr(ref tawbn obj1, ref tawbn obj2, tavwl shape, bool reverseNormals, Vector3 normalizeVector, Vector3 bottomPoint, int color, tavvz mappingMode, int tileSize, tavwa tileMode, int tileColor, tavwk sizingType)
        {
            // Assigned objects
            tavsq obj1Shape = null;
            tavsq obj2Shape = null;

            if (obj1 is tavsq)
            {
                obj1Shape = obj1 as tavsq;
            }
            else
            {   // Build a new shape object.
                obj1Shape = new tavsq(this);
                obj1Shape.rbekj = tavvy.rbelq;
                obj1 = obj1Shape;
            }

            if (obj2 is tavsq)
            {
                obj2Shape = obj2 as tavsq;
            }
            else
            {   // Build a new shape object.
                obj2Shape = new tavsq(this);
                // The fallback for obj2 gets tavvy.rbelm, while the fallback for obj1 gets rbelq.
                obj2Shape.rbekj = tavvy.rbelm;
                obj2 = obj2Shape;
            }

            Vector3[] normals = null;
            Vector3[] vertices = null;
            uint[] indices = null;
            Vector3[] prevVertices = null;
            uint[] prevIndices = null;

            // Choose right shape/type and get vertices.
            if (sizingType == tavwk.rbgui)
            {
                // sizingType must be rbgui, rbguj or rbguk. With any other value no helper runs,
                // the out arrays stay null, and the Length read below throws a
                // NullReferenceException.
                rbieb(shape, reverseNormals, normalizeVector, bottomPoint,
                    out vertices, out normals, out indices,
                    out prevVertices, out prevIndices);
            }
            else if (sizingType == tavwk.rbguj)
            {
                rbiec(shape, reverseNormals, normalizeVector, bottomPoint,
                    out vertices, out normals, out indices,
                    out prevVertices, out prevIndices);
            }
            else if (sizingType == tavwk.rbguk)
            {
                rbied(shape, reverseNormals, normalizeVector, bottomPoint,
                    out vertices, out normals, out indices,
                    out prevVertices, out prevIndices);
            }

            #region Current shape	

            // The helper's position and normal arrays are copied element by element into a new
            // tavth array. normals needs at least as many entries as vertices.
            int verticesAmount = vertices.Length;

            obj1Shape.rbekk = new tavth[verticesAmount];

            // Set Vertices and normals.
            for (int localVertexCount = 0; localVertexCount < verticesAmount; localVertexCount++)
            {
                // Every vertex gets the single colour argument; there is no per-vertex colour
                // here.
                obj1Shape.rbekk[localVertexCount].rbejm = vertices[localVertexCount];
                obj1Shape.rbekk[localVertexCount].rbejn = normals[localVertexCount];
                obj1Shape.rbekk[localVertexCount].Color = color;
            }

            // The index list goes straight into rbekc without the rbeqg check the other builders
            // make, so obj1 never receives an rbekb buffer from this method.
            obj1Shape.rbekc = indices;

            #endregion

            verticesAmount = prevVertices.Length;
            // An existing rbekl array is kept when its length already equals the count of
            // prevVertices; otherwise a new one of that length replaces it.
            if (obj2Shape.rbekl == null || obj2Shape.rbekl.Length != verticesAmount)
            {
                obj2Shape.rbekl = new tavtd[verticesAmount];
            }

            // rbido is called with rbicv, the second vertex set and 0.5f, and its result replaces
            // prevVertices before the index expansion below.
            prevVertices = rbido(rbicv, prevVertices, 0.5f);

            verticesAmount = prevIndices.Length;
            // prevIndices is unrolled into one position per index, so shared vertices are
            // duplicated. For example, indices {0,1,2, 2,1,3} over four points give six positions:
            // two triangles with no index list. Every index must lie inside prevVertices.
            Vector3[] prevSmoothVertices = new Vector3[verticesAmount];
            for (int localVertexCount = 0; localVertexCount < verticesAmount; localVertexCount++)
            {
                prevSmoothVertices[localVertexCount] = prevVertices[(int)prevIndices[localVertexCount]];
            }

            // rbqyx builds the second object from the unrolled positions. Its result is cast to
            // tavsq, so it must be of that type. It replaces whatever obj2 held, including the
            // object prepared above.
            tawbn temp = (tavsq)rbqyx(prevSmoothVertices, true, 1, tavwb.rbfjx, mappingMode, tileSize, tileMode, (ColorRD)tileColor, tavwd.rbgtu);
            obj2 = temp;
        }







        /// <summary>
        /// Builds a sphere centred on the origin from a pole at +Y, pieces2 - 1 rings of pieces1
        /// points each, and a pole at -Y, joined by two triangle fans and bands of quads. Every
        /// point lies at distance diameter from the origin, and each normal is the normalized
        /// position, so shading is smooth. pieces2 must be at least 2 so the band count pieces2 - 2
        /// is not negative.
        /// </summary>
        public override tawbn rbqzs(float diameter, int pieces1, int pieces2)
        {
            tavsq ball = new tavsq(this);
            ball.rbekj = tavvy.rbelq;

            uint nVertices = 0;		// The number of coordinates in the ball

            double theta;					// Angle between circles
            double phi;						// Angle between points on a circle
            float x, y, z;
            float ty, tz;

            uint i, j, k;					// Loop indices
            uint a, b, c;

            int alpha = ColorRD.White.rbhbh();
            // Actual amount of vertices
            tavth[] vertices = new tavth[2 + (pieces2 + 1) * pieces1];
            // The vertex array is allocated for pieces2 + 1 rings but only pieces2 - 1 are filled,
            // so it is trimmed later; pieces1 8 and pieces2 4 allocate 42 slots and fill 26. The
            // index count allows pieces1 triangles per fan and two per quad in each of the pieces2
            // - 2 bands: 24 + 24 + 96 = 144 for the same numbers.
            uint[] indices = new uint[pieces1 * 3 * 2 + (pieces2 - 2) * 6 * pieces1];

            // Create the vertices for the actual data.
            vertices[nVertices].rbejm = new Vector3(0, diameter, 0);
                // Vertex 0 is the +Y pole, and its normal points straight up.
                vertices[nVertices].Color = alpha;
            vertices[nVertices++].rbejn = new Vector3(0, 1, 0);

            // theta divides the half turn from pole to pole and phi the full turn around Y. With
            // pieces2 4, the rings sit 45, 90 and 135 degrees away from +Y.
            theta = 3.141592653589793 / pieces2;
            phi = System.Math.PI * 2 / pieces1;

            float r;
            // Only the inner rings j = 1 to pieces2 - 1 are generated here; the two poles are
            // added before and after the loop.
            for (j = 1; j < pieces2; j++)
            {
                if (j == pieces2)
                {
                    tz = (float)System.Math.PI;
                }
                else
                {
                    tz = (float)(j * theta);
                }
                // y is the ring's height and r its radius on a circle of radius diameter. At 45
                // degrees both are about 0.707 times diameter; at 90 degrees y is 0 and r equals
                // diameter.
                y = (float)(diameter * System.Math.Cos(tz));

                r = (float)(System.Math.Sin(tz) * diameter);

                for (i = 0; i < pieces1; i++)
                {
                    if (i == pieces1)
                    {
                        ty = 0;
                    }
                    else
                    {
                        ty = (float)(i * phi);
                    }

                    x = (float)(r * System.Math.Cos(ty));
                    z = (float)(r * System.Math.Sin(ty));
                    vertices[nVertices].rbejm = new Vector3(x, y, z);
                        vertices[nVertices].Color = alpha;
                    // The normal is the unit direction from the centre to the point.
                    vertices[nVertices++].rbejn = Vector3.Normalize(new Vector3(x, y, z));
                }
            }
            vertices[nVertices].rbejm = new Vector3(0, -diameter, 0);
                vertices[nVertices].Color = alpha;
            vertices[nVertices++].rbejn = new Vector3(0, -1, 0);

            // Shrinks the array to the vertices actually written, so its length matches nVertices.
            if (vertices.Length != nVertices)
            {
                Array.Resize<tavth>(ref vertices, (int)nVertices);
            }

            // Create the connectivity (polygon set definitions) for a TRIANGLELIST
            int index = 0;
            // Top fan: vertex 0 is the pole and the first ring uses vertices 1 to pieces1. Each
            // triangle is (pole, next point, current point), and the last triangle wraps back to
            // vertex 1.
            for (i = 1; i <= pieces1; i++)
            {
                a = 0;
                if (i == pieces1)
                {
                    b = 1;
                }
                else
                {
                    b = (uint)i + 1;
                }

                c = (uint)i;

                indices[index++] = a;
                indices[index++] = b;
                indices[index++] = c;
            }

            k = (uint)pieces1;

            // Bands: ring j starts at j × pieces1 + 1. The quad from point i on ring j to ring j +
            // 1 becomes the triangles (a1, a2, b1) and (b1, a2, a3), and the last point of a ring
            // pairs with that ring's first. For example, pieces1 8, j 0 and i 7 give a1 8, a2 1,
            // b1 16 and a3 9.
            for (j = 0; j < pieces2 - 2; j++)
            {
                for (i = 0; i < pieces1; i++)
                {
                    uint a1, a2, a3, b1;
                    a1 = j * k + 1 + i;	// Current offset
                    b1 = (j + 1) * k + 1 + i;	// Next offset

                    if (i == pieces1 - 1)
                    {
                        a2 = (j * k) + 1;			// Beginning
                        a3 = ((j + 1) * k) + 1;		// Beginning next
                    }
                    else
                    {
                        a2 = j * k + i + 1 + 1;			// Next
                        a3 = (j + 1) * k + i + 1 + 1;		// Next next
                    }

                    indices[index++] = a1;
                    indices[index++] = a2;
                    indices[index++] = b1;

                    indices[index++] = b1;
                    indices[index++] = a2;
                    indices[index++] = a3;
                }
            }

            // Bottom fan: a is the -Y pole (the last vertex after trimming) and b is the first
            // point of the last ring. Triangles run (pole, b + i, b + i + 1), and the final one,
            // (pole, a - 1, b), joins the ring's last point to its first. With pieces1 8 and
            // pieces2 4, a is 25 and b is 17.
            a = nVertices - 1;
            b = a - k;
            for (i = 0; i < pieces1; i++)
            {
                indices[index++] = a;
                if (i == pieces1 - 1)
                {
                    indices[index++] = a - 1;
                    indices[index++] = b;
                }
                else
                {
                    indices[index++] = b + i;
                    indices[index++] = b + i + 1;
                }
            }

            // Uses the same index storage choice as the box. rbrfh is called last, once both
            // vertices and indices are attached.
            if (rbeqg == xtxvx.rbgvb)
            {
                ball.rbekb = rbetw(indices);
            }
            else
            {
                ball.rbekc = indices;
            }
            ball.rbekk = vertices;
            ball.rbrfh();

            return ball;
        }


        /// <summary>
        /// Passes -1 for both colours. -1 has all 32 bits set, so the vertex-colour test in rbhqe
        /// reads a top byte of 0xff and does not defer these shapes to the translucent pass.
        /// </summary>
        public override tawbn rbqzt(float d1, float d2, float height, int amountOfSegmentsInCircle, int amountOfSegmentsInHeight)
        {
            return rberm(d1, d2, height, amountOfSegmentsInCircle, amountOfSegmentsInHeight, -1, -1);
        }

        /// <summary>
        /// Builds a cone or cylinder along Z, centred on the origin: radius d1 on the bottom cap at
        /// z = -height/2 and radius d2 on the top cap at z = +height/2. It uses
        /// amountOfSegmentsInCircle wedges around the axis and amountOfSegmentsInHeight bands up
        /// the side. Each wedge is built whole (bottom cap triangle, side quads, top cap triangle)
        /// from its own unshared vertices, with one flat normal per quad. Side colours blend from
        /// colorBottom up to colorTop.
        /// </summary>
        internal tawbn rberm(float d1, float d2, float height, int amountOfSegmentsInCircle, int amountOfSegmentsInHeight, int colorTop, int colorBottom)
        {
            tavsq sOttaider = new tavsq(this);
            sOttaider.rbekj = tavvy.rbelq;

            uint nVertices = 0;		// The number of vertices
            int indiCount = 0;
            float actualHeight = height / 2;

            // vertices counted by all the triangles:
            // surfaceCount * ((6 * amountOfSegmentsInCircle) + (amountOfSegmentsInCircle * amountOfSegmentsInHeight * 4))
            tavth[] vertices = new tavth[(6 * amountOfSegmentsInCircle) + (amountOfSegmentsInCircle * amountOfSegmentsInHeight * (3 + 1))];
            // Each wedge uses 3 bottom-cap and 3 top-cap vertices, plus 4 vertices and 6 indices
            // per side band. For example, 16 wedges and 2 bands need 96 + 128 = 224 vertices and
            // 96 + 192 = 288 indices.
            uint[] indices = new uint[(6 * amountOfSegmentsInCircle) + (amountOfSegmentsInCircle * amountOfSegmentsInHeight * (3 + 3))];

            double currentRadianPos = 0;
            double increment = System.Math.PI * 2 / amountOfSegmentsInCircle;

            float actualColorPos = 0;


            //START Building surfaces

            for (int counter = 0; counter < amountOfSegmentsInCircle; counter++)
            {
                // The last wedge is built from -increment to 0 instead of from the accumulated
                // angle, so it ends exactly at angle 0, where the first wedge began. With 4 wedges
                // the spans are 0–90, 90–180, 180–270 and -90–0 degrees.
                if (counter == amountOfSegmentsInCircle - 1)
                {
                    currentRadianPos = -increment;
                }
                float nextCos = (float)System.Math.Cos(currentRadianPos);
                float afterCos = (float)System.Math.Cos(currentRadianPos + increment);

                float nextSin = (float)System.Math.Sin(currentRadianPos);
                float afterSin = (float)System.Math.Sin(currentRadianPos + increment);

                // Bottom cap triangle: the centre, the point at the wedge's end angle, then the
                // point at its start angle. All three face -Z and carry colorBottom.
                indices[indiCount++] = nVertices;
                vertices[nVertices].rbejm = new Vector3(0, 0, -actualHeight);
                    vertices[nVertices].Color = colorBottom;
                vertices[nVertices++].rbejn = new Vector3(0, 0, -1);

                float topCornerX = afterCos * d1;
                float topCornerY = afterSin * d1;
                indices[indiCount++] = nVertices;
                vertices[nVertices].rbejm = new Vector3(topCornerX, topCornerY, -actualHeight);
                    vertices[nVertices].Color = colorBottom;
                vertices[nVertices++].rbejn = new Vector3(0, 0, -1);

                float nextTopCornerX = nextCos * d1;
                float nextTopCornerY = nextSin * d1;
                indices[indiCount++] = nVertices;
                vertices[nVertices].rbejm = new Vector3(nextTopCornerX, nextTopCornerY, -actualHeight);
                vertices[nVertices].Color = colorBottom;
                vertices[nVertices++].rbejn = new Vector3(0, 0, -1);
                
                //increment actual cylinder/cone surface.
                float actualAdd = (d2 - d1) / amountOfSegmentsInHeight;
                // actualAdd and heightStep are the change in radius and height per band.
                // actualCorner* and actualNext* carry each band's upper corners forward so that
                // the next band's lower corners reuse exactly the same coordinates.
                float actualRadius = d1;
                float heightStep = height / amountOfSegmentsInHeight;
                float actualHeightLevel = -actualHeight;
                float actualNextXPoint = topCornerX;
                float actualNextYPoint = topCornerY;
                float actualCornerX = nextTopCornerX;
                float actualCornerY = nextTopCornerY;

                float actualStepingHeight = actualHeightLevel + heightStep;
                int actualColor = colorBottom;
                int actualNextColor = colorTop;
                for (int segmentCounter = 0; segmentCounter < amountOfSegmentsInHeight; segmentCounter++)
                {
                    // The last band is pinned to start at d2 - actualAdd and height/2 - heightStep
                    // and to end at height/2. Its upper corners, placed at actualRadius +
                    // actualAdd, therefore land exactly on radius d2 and match the top cap despite
                    // rounding.
                    if (segmentCounter == amountOfSegmentsInHeight - 1)
                    {
                        actualRadius = d2 - actualAdd;
                        actualHeightLevel = actualHeight - heightStep;
                        actualStepingHeight = actualHeight;
                    }
                    else
                    {
                        actualStepingHeight = actualHeightLevel + heightStep;
                    }

                    //coloring based on height.
                    if (1 < amountOfSegmentsInHeight)
                    {
                        // With more than one band, a band's lower edge gets the blend at
                        // segmentCounter / (bands - 1) and its upper edge at (segmentCounter + 1)
                        // / (bands - 1), capped at colorTop. With 3 bands, band 0 runs from bottom
                        // to midway, band 1 from midway to position 1, and band 2 uses position 1
                        // below and colorTop above. With one band the lower edge stays colorBottom
                        // and the upper edge colorTop.
                        if (segmentCounter == 0)
                        {
                            actualColor = colorBottom;
                        }
                        else
                        {
                            actualColorPos = (float)segmentCounter / ((float)amountOfSegmentsInHeight - 1);
                            actualColor = ColorLerp(colorBottom, colorTop, actualColorPos);
                        }
                        actualColorPos = (float)(segmentCounter + 1) / ((float)amountOfSegmentsInHeight - 1);
                        if (1 <= actualColorPos) { actualNextColor = colorTop; }
                        else
                            actualNextColor = ColorLerp(colorBottom, colorTop, actualColorPos);
                    }
                    
                    // Quad corners are written in the order lower start, lower end, upper start,
                    // upper end. The triangles are (0, 1, 2) and (2, 1, 3).
                    topCornerX = actualCornerX;
                    topCornerY = actualCornerY;
                    indices[indiCount++] = nVertices;
                    vertices[nVertices].rbejm = new Vector3(topCornerX, topCornerY, actualHeightLevel);
                    vertices[nVertices++].Color = actualColor;
                    if (segmentCounter == 0)
                    {
                        // The first band computes its lower end point from actualRadius; later
                        // bands reuse the previous band's upper end point, so no gap opens between
                        // bands.
                        nextTopCornerX = afterCos * actualRadius;
                        nextTopCornerY = afterSin * actualRadius;
                    }
                    else
                    {
                        nextTopCornerX = actualNextXPoint;
                        nextTopCornerY = actualNextYPoint;
                    }
                    indices[indiCount++] = nVertices;
                    vertices[nVertices].rbejm = new Vector3(nextTopCornerX, nextTopCornerY, actualHeightLevel);
                    vertices[nVertices++].Color = actualColor;

                    // The upper start corner is also saved in actualCorner* as the next band's
                    // lower start.
                    actualCornerX = nextTopCornerX = nextCos * (actualRadius + actualAdd);
                    actualCornerY = nextTopCornerY = nextSin * (actualRadius + actualAdd);
                    indices[indiCount++] = nVertices;
                    vertices[nVertices].rbejm = new Vector3(nextTopCornerX, nextTopCornerY, actualStepingHeight);
                    vertices[nVertices++].Color = actualNextColor;

                    // These two indices reuse the upper-start and lower-end vertices just written,
                    // forming the second triangle without adding vertices.
                    indices[indiCount++] = nVertices - 1;
                    indices[indiCount++] = nVertices - 2;

                    actualNextXPoint = nextTopCornerX = afterCos * (actualRadius + actualAdd);
                    actualNextYPoint = nextTopCornerY = afterSin * (actualRadius + actualAdd);
                    indices[indiCount++] = nVertices;
                    vertices[nVertices].rbejm = new Vector3(nextTopCornerX, nextTopCornerY, actualStepingHeight);
                    vertices[nVertices++].Color = actualNextColor;

                    // rbese is given the index of the quad's first vertex, and its result becomes
                    // the flat normal for all four corners.
                    Vector3 normal = rbese(ref vertices, (int)nVertices - 4);
                    // A zero result falls back to the normalized cross product of two edges of the
                    // second triangle, both measured from its last corner, the upper end.
                    if (normal.X == 0 && normal.Y == 0 && normal.Z == 0)
                    {
                        Vector3 v1 = new Vector3(vertices[indices[indiCount - 3]].rbejm.X - vertices[indices[indiCount - 1]].rbejm.X, vertices[indices[indiCount - 3]].rbejm.Y - vertices[indices[indiCount - 1]].rbejm.Y, vertices[indices[indiCount - 3]].rbejm.Z - vertices[indices[indiCount - 1]].rbejm.Z);
                        Vector3 v2 = new Vector3(vertices[indices[indiCount - 2]].rbejm.X - vertices[indices[indiCount - 1]].rbejm.X, vertices[indices[indiCount - 2]].rbejm.Y - vertices[indices[indiCount - 1]].rbejm.Y, vertices[indices[indiCount - 2]].rbejm.Z - vertices[indices[indiCount - 1]].rbejm.Z);
                        normal = Vector3.Normalize(Vector3.Cross(v1, v2));
                    }
                    for (uint iterationCount = nVertices - 4; iterationCount < nVertices; iterationCount++)
                    {
                        vertices[iterationCount].rbejn = normal;
                    }

                    // Advances radius and height for the next band. The last band overrides both
                    // at its start anyway.
                    actualRadius += actualAdd;
                    actualHeightLevel += heightStep;
                }

                //wrapping the top/end ring
                topCornerX = (float)(afterCos * d2);
                // Top cap triangle: the end point, the centre, then the start point. Swapping the
                // centre and end point relative to the bottom cap reverses the winding, which
                // matches the opposite +Z normal.
                topCornerY = (float)(afterSin * d2);
                indices[indiCount++] = nVertices;
                vertices[nVertices].rbejm = new Vector3(topCornerX, topCornerY, actualHeight);
                    vertices[nVertices].Color = colorTop;
                vertices[nVertices++].rbejn = new Vector3(0, 0, 1);

                indices[indiCount++] = nVertices;
                vertices[nVertices].rbejm = new Vector3(0, 0, actualHeight);
                    vertices[nVertices].Color = colorTop;
                vertices[nVertices++].rbejn = new Vector3(0, 0, 1);

                topCornerX = (float)(nextCos * d2);
                topCornerY = (float)(nextSin * d2);
                indices[indiCount++] = nVertices;
                vertices[nVertices].rbejm = new Vector3(topCornerX, topCornerY, actualHeight);
                    vertices[nVertices].Color = colorTop;
                vertices[nVertices++].rbejn = new Vector3(0, 0, 1);

                currentRadianPos += increment;
            }

            //END Building surfaces

            if (rbeqg == xtxvx.rbgvb)
            {
                // Uses the same index storage choice as the other builders, followed by rbrfh.
                sOttaider.rbekb = rbetw(indices);

            }
            else
            {
                sOttaider.rbekc = indices;
            }
            sOttaider.rbekk = vertices;
            sOttaider.rbrfh();

            return sOttaider;
        }


        // Only for better algorithm development purposes.
        private object rbern(float d1, float d2, float height, int amountOfSegmentsInCircle, int amountOfSegmentsInHeight, int colorTop, int colorBottom)
        {
            // Has the same geometry and array sizes as rberm, with these differences: the bottom
            // cap takes colorTop and the top cap colorBottom, and the side blend runs from
            // colorTop to colorBottom. Inside each side quad, the lower start corner gets the
            // upper-edge colour, the lower end gets colorBottom, and both upper corners get the
            // lower-edge colour. It does not call rbrfh and returns object.
            tavsq sOttaider = new tavsq(this);
            sOttaider.rbekj = tavvy.rbelq;

            uint nVertices = 0;		// The number of vertices
            int indiCount = 0;
            float actualHeight = height / 2;

            // vertices counted by all the triangles:
            // surfaceCount * ((6 * amountOfSegmentsInCircle) + (amountOfSegmentsInCircle * amountOfSegmentsInHeight * 4))
            tavth[] vertices = new tavth[(6 * amountOfSegmentsInCircle) + (amountOfSegmentsInCircle * amountOfSegmentsInHeight * 4)];
            uint[] indices = new uint[(6 * amountOfSegmentsInCircle) + (amountOfSegmentsInCircle * amountOfSegmentsInHeight * 6)];

            double currentRadianPos = 0;
            double increment = System.Math.PI * 2 / amountOfSegmentsInCircle;

            //START Building surfaces

            for (int counter = 0; counter < amountOfSegmentsInCircle; counter++)
            {
                if (counter == amountOfSegmentsInCircle - 1)
                {
                    currentRadianPos = -increment;
                }
                float nextCos = (float)System.Math.Cos(currentRadianPos);
                float afterCos = (float)System.Math.Cos(currentRadianPos + increment);

                float nextSin = (float)System.Math.Sin(currentRadianPos);
                float afterSin = (float)System.Math.Sin(currentRadianPos + increment);

                indices[indiCount++] = nVertices;
                vertices[nVertices].rbejm = new Vector3(0, 0, -actualHeight);
                    vertices[nVertices].Color = colorTop;
                vertices[nVertices++].rbejn = new Vector3(0, 0, -1);

                float topCornerX = afterCos * d1;
                float topCornerY = afterSin * d1;
                indices[indiCount++] = nVertices;
                vertices[nVertices].rbejm = new Vector3(topCornerX, topCornerY, -actualHeight);
                    vertices[nVertices].Color = colorTop;
                vertices[nVertices++].rbejn = new Vector3(0, 0, -1);

                float nextTopCornerX = nextCos * d1;
                float nextTopCornerY = nextSin * d1;
                indices[indiCount++] = nVertices;
                vertices[nVertices].rbejm = new Vector3(nextTopCornerX, nextTopCornerY, -actualHeight);
                    vertices[nVertices].Color = colorTop;
                vertices[nVertices++].rbejn = new Vector3(0, 0, -1);

                //increment actual cylinder/cone surface.
                float actualAdd = (d2 - d1) / amountOfSegmentsInHeight;
                float actualRadius = d1;
                float heightStep = height / amountOfSegmentsInHeight;
                float actualHeightLevel = -actualHeight;
                float actualNextXPoint = topCornerX;
                float actualNextYPoint = topCornerY;
                float actualCornerX = nextTopCornerX;
                float actualCornerY = nextTopCornerY;

                float actualStepingHeight = actualHeightLevel + heightStep;
                int actualColor = colorTop;
                int actualNextColor = colorBottom;
                float actualColorPos = 0;
                for (int segmentCounter = 0; segmentCounter < amountOfSegmentsInHeight; segmentCounter++)
                {
                    if (segmentCounter == amountOfSegmentsInHeight - 1)
                    {
                        actualRadius = d2 - actualAdd;
                        actualHeightLevel = actualHeight - heightStep;
                        actualStepingHeight = actualHeight;
                    }
                    else
                    {
                        actualStepingHeight = actualHeightLevel + heightStep;
                    }

                    //coloring based on height.
                    if (1 < amountOfSegmentsInHeight)
                    {
                        if (segmentCounter == 0)
                        {
                            actualColor = colorTop;
                        }
                        else
                        {
                            actualColorPos = (float)segmentCounter / ((float)amountOfSegmentsInHeight - 1);
                            actualColor = ColorLerp(colorTop, colorBottom, actualColorPos);
                        }
                        actualColorPos = (float)(segmentCounter + 1) / ((float)amountOfSegmentsInHeight - 1);
                        if (1 <= actualColorPos) { actualNextColor = colorBottom; }
                        else
                            actualNextColor = ColorLerp(colorTop, colorBottom, actualColorPos);
                    }

                    topCornerX = actualCornerX;
                    topCornerY = actualCornerY;
                    indices[indiCount++] = nVertices;
                    vertices[nVertices].rbejm = new Vector3(topCornerX, topCornerY, actualHeightLevel);
                    vertices[nVertices++].Color = actualNextColor;
                    if (segmentCounter == 0)
                    {
                        nextTopCornerX = afterCos * actualRadius;
                        nextTopCornerY = afterSin * actualRadius;
                    }
                    else
                    {
                        nextTopCornerX = actualNextXPoint;
                        nextTopCornerY = actualNextYPoint;
                    }
                    indices[indiCount++] = nVertices;
                    vertices[nVertices].rbejm = new Vector3(nextTopCornerX, nextTopCornerY, actualHeightLevel);
                    vertices[nVertices++].Color = colorBottom;

                    actualCornerX = nextTopCornerX = nextCos * (actualRadius + actualAdd);
                    actualCornerY = nextTopCornerY = nextSin * (actualRadius + actualAdd);
                    indices[indiCount++] = nVertices;
                    vertices[nVertices].rbejm = new Vector3(nextTopCornerX, nextTopCornerY, actualStepingHeight);
                    vertices[nVertices++].Color = actualColor;

                    indices[indiCount++] = nVertices - 1;
                    indices[indiCount++] = nVertices - 2;

                    actualNextXPoint = nextTopCornerX = afterCos * (actualRadius + actualAdd);
                    actualNextYPoint = nextTopCornerY = afterSin * (actualRadius + actualAdd);
                    indices[indiCount++] = nVertices;
                    vertices[nVertices].rbejm = new Vector3(nextTopCornerX, nextTopCornerY, actualStepingHeight);
                    vertices[nVertices++].Color = actualColor;

                    Vector3 normal = rbese(ref vertices, (int)nVertices - 4);
                    if (normal.X == 0 && normal.Y == 0 && normal.Z == 0)
                    {
                        Vector3 v1 = new Vector3(vertices[indices[indiCount - 3]].rbejm.X - vertices[indices[indiCount - 1]].rbejm.X, vertices[indices[indiCount - 3]].rbejm.Y - vertices[indices[indiCount - 1]].rbejm.Y, vertices[indices[indiCount - 3]].rbejm.Z - vertices[indices[indiCount - 1]].rbejm.Z);
                        Vector3 v2 = new Vector3(vertices[indices[indiCount - 2]].rbejm.X - vertices[indices[indiCount - 1]].rbejm.X, vertices[indices[indiCount - 2]].rbejm.Y - vertices[indices[indiCount - 1]].rbejm.Y, vertices[indices[indiCount - 2]].rbejm.Z - vertices[indices[indiCount - 1]].rbejm.Z);
                        normal = Vector3.Normalize(Vector3.Cross(v1, v2));
                    }
                    for (uint iterationCount = nVertices - 4; iterationCount < nVertices; iterationCount++)
                    {
                        vertices[iterationCount].rbejn = normal;
                    }

                    actualRadius += actualAdd;
                    actualHeightLevel += heightStep;
                }

                //wrapping the top/end ring
                topCornerX = (float)(afterCos * d2);
                topCornerY = (float)(afterSin * d2);
                indices[indiCount++] = nVertices;
                vertices[nVertices].rbejm = new Vector3(topCornerX, topCornerY, actualHeight);
                    vertices[nVertices].Color = colorBottom;
                vertices[nVertices++].rbejn = new Vector3(0, 0, 1);

                indices[indiCount++] = nVertices;
                vertices[nVertices].rbejm = new Vector3(0, 0, actualHeight);
                    vertices[nVertices].Color = colorBottom;
                vertices[nVertices++].rbejn = new Vector3(0, 0, 1);

                topCornerX = (float)(nextCos * d2);
                topCornerY = (float)(nextSin * d2);
                indices[indiCount++] = nVertices;
                vertices[nVertices].rbejm = new Vector3(topCornerX, topCornerY, actualHeight);
                    vertices[nVertices].Color = colorBottom;
                vertices[nVertices++].rbejn = new Vector3(0, 0, 1);

                currentRadianPos += increment;
            }

            //END Building surfaces

            if (rbeqg == xtxvx.rbgvb)
            {
                sOttaider.rbekb = rbetw(indices);

            }
            else
            {
                sOttaider.rbekc = indices;
            }
            sOttaider.rbekk = vertices;

            return sOttaider;
        }


        /// <summary>
        /// Builds a torus around the Z axis. The tube's centre circle has radius d1 and the tube
        /// radius is half of d2 - d1, both taken after scaling by 1.4. amountOfSegmentsInHeight
        /// sets the steps around Z and amountOfSegmentsInCircle the steps around the tube. Each
        /// pair of steps gives one quad of four unshared vertices with one flat normal. Example: d1
        /// 1 and d2 2 scale to 1.4 and 2.8, giving a tube radius of 0.7, so the surface lies 0.7 to
        /// 2.1 from the Z axis.
        /// </summary>
        public override tawbn rbqzu(float d1, float d2, int amountOfSegmentsInCircle, int amountOfSegmentsInHeight)
        {
            float segmentVerticalSize = 0;
            float segmentHorizontalSize = 0;
            int indicesPtr = 0;
            uint currentVertex = 0;

            // Circulation variables.
            float current_x;
            float current_y;
            float current_z;
            float next_x;
            float next_y;
            float next_z;
            float after_x;
            float after_y;
            float one_level_curr_x;
            float one_level_curr_y;
            float one_level_curr_z;
            float one_level_next_x;
            float one_level_next_y;
            float one_level_next_z;

            // Amount of heightLevels including bottom!!!
            int actualSegmentAmount = amountOfSegmentsInCircle + 1;
            // Amount of radianLevels (surfaces)
            int totalSegmentAmount = amountOfSegmentsInHeight;
            // Test scaling factor;
            d1 *= 1.4f;
            // Both radii are scaled before the tube radius is derived from them.
            d2 *= 1.4f;

            float ringRadius = (d2 - d1) / 2;

            tavsq torus = new tavsq(this);
            torus.rbekj = tavvy.rbelq;

            // The index array holds exactly 6 entries per quad, for amountOfSegmentsInCircle ×
            // amountOfSegmentsInHeight quads.
            tavth[] vertices = new tavth[6 * amountOfSegmentsInCircle * amountOfSegmentsInHeight];
            uint[] indices = new uint[6 * amountOfSegmentsInCircle * amountOfSegmentsInHeight];

            int alpha = ColorRD.White.rbhbh();

            // segmentHorizontalSize is the step around Z and segmentVerticalSize the step around
            // the tube; for example, 4 steps give 90 degrees each.
            segmentHorizontalSize = 2 * (float)System.Math.PI / amountOfSegmentsInHeight;
            segmentVerticalSize = 2 * (float)System.Math.PI / amountOfSegmentsInCircle;

            //START Building surfaces.
            for (int radian_count = 0; radian_count < totalSegmentAmount; radian_count++)
            {
                // The last step around Z covers -step to 0 instead of the accumulated angle, so
                // the ring closes exactly at angle 0.
                if (radian_count == amountOfSegmentsInHeight - 1)
                {
                    current_x = -segmentHorizontalSize;
                }
                else
                {
                    current_x = segmentHorizontalSize * radian_count;
                }

                // The tube loop runs circle + 1 times and skips count 0. Counts 1 to circle - 2
                // cover step to (circle - 1) × step, count circle - 1 is forced to -step to 0, and
                // count circle covers 2π to 2π + step, the same as 0 to step. With 4 steps this
                // gives 90–180, 180–270, -90–0 and 360–450 degrees, so each quarter is covered
                // once.
                for (int height_count = 0; height_count < actualSegmentAmount; height_count++)
                {
                    if (height_count == amountOfSegmentsInCircle - 1)
                    {
                        current_y = -segmentVerticalSize;
                    }
                    else
                    {
                        current_y = segmentVerticalSize * height_count;
                    }

                    // With u = current_x around Z, v = current_y around the tube, and R the tube
                    // radius, a point is (cos u × (d1 + R cos v), sin u × (d1 + R cos v), R sin
                    // v). current_z, after_y and after_x hold these X, Y and Z values, in that
                    // order.
                    current_z = (float)(System.Math.Cos(current_x) * (d1 + ringRadius * System.Math.Cos(current_y)));
                    after_y = (float)(System.Math.Sin(current_x) * (d1 + ringRadius * System.Math.Cos(current_y)));
                    after_x = (float)(System.Math.Sin((float)current_y) * ringRadius);
                    // Count 0 produces no quad, because its angles are covered by the last count.
                    if (height_count != 0)
                    {
                        // The corners are (u, v), (u + du, v), (u, v + dv), then (u + du, v + dv).
                        // The triangles are (0, 1, 2) and (1, 3, 2), with the reused corners
                        // entered as currentVertex - 2.
                        indices[indicesPtr++] = currentVertex;
                        vertices[currentVertex].rbejm = new Vector3(current_z, after_y, after_x);
                        vertices[currentVertex++].Color = alpha;


                        next_z = (float)(System.Math.Cos(current_x + segmentHorizontalSize) * (d1 + ringRadius * System.Math.Cos(current_y)));
                        next_y = (float)(System.Math.Sin(current_x + segmentHorizontalSize) * (d1 + ringRadius * System.Math.Cos(current_y)));
                        next_x = (float)(System.Math.Sin((float)current_y) * ringRadius);
                        indices[indicesPtr++] = currentVertex;
                        vertices[currentVertex].rbejm = new Vector3(next_z, next_y, next_x);
                        vertices[currentVertex++].Color = alpha;


                        one_level_curr_z = (float)(System.Math.Cos(current_x) * (d1 + ringRadius * System.Math.Cos(current_y + segmentVerticalSize)));
                        one_level_curr_y = (float)(System.Math.Sin(current_x) * (d1 + ringRadius * System.Math.Cos(current_y + segmentVerticalSize)));
                        one_level_curr_x = (float)(System.Math.Sin((float)current_y + segmentVerticalSize) * ringRadius);
                        indices[indicesPtr++] = currentVertex;
                        vertices[currentVertex].rbejm = new Vector3(one_level_curr_z, one_level_curr_y, one_level_curr_x);
                        vertices[currentVertex++].Color = alpha;


                        // rbese is applied to the first three corners, and its result is copied to
                        // all four. The fourth corner receives it as that corner is written.
                        Vector3 normalized = rbese(ref vertices, (int)(currentVertex - 3));
                        vertices[currentVertex - 3].rbejn = normalized;
                        vertices[currentVertex - 2].rbejn = normalized;
                        vertices[currentVertex - 1].rbejn = normalized;
                        // At this point currentVertex - 2 is the second corner, (u + du, v).
                        indices[indicesPtr++] = currentVertex - 2;


                        one_level_next_z = (float)(System.Math.Cos(current_x + segmentHorizontalSize) * (d1 + ringRadius * System.Math.Cos(current_y + segmentVerticalSize)));
                        one_level_next_y = (float)(System.Math.Sin(current_x + segmentHorizontalSize) * (d1 + ringRadius * System.Math.Cos(current_y + segmentVerticalSize)));
                        one_level_next_x = (float)(System.Math.Sin((float)current_y + segmentVerticalSize) * ringRadius);
                        indices[indicesPtr++] = currentVertex;
                        vertices[currentVertex].rbejm = new Vector3(one_level_next_z, one_level_next_y, one_level_next_x);
                        vertices[currentVertex].Color = alpha;
                        vertices[currentVertex++].rbejn = normalized;


                        // After the fourth corner is written, currentVertex - 2 is the third
                        // corner, (u, v + dv), which closes the triangle (1, 3, 2).
                        indices[indicesPtr++] = currentVertex - 2;
                    }
                }
            }
            //END Surface building.

            if (rbeqg == xtxvx.rbgvb)
            {
                torus.rbekb = rbetw(indices);
            }
            else
            {
                torus.rbekc = indices;
            }
            torus.rbekk = vertices;
            torus.rbrfh();

            return torus;
        }


        /// <summary>
        /// Returns null for every voxel array and size, so callers must handle a null result.
        /// </summary>
        public override tawcc rbqzv(byte[] voxels, int width, int length, int height)
        {
            return null;
        }

        #endregion

        #region Multi Object Transforming operations

        /// <summary>
        /// Applies the matrix to every vertex position of a tavsq using Vector3.TransformNormal,
        /// which uses only the upper 3×3 part. Rotation and scale therefore take effect, but
        /// translation does not. Other tawbn types, and shapes with no vertices, are left
        /// unchanged.
        /// </summary>
        public override void rbhpb(tawbn obj, ref Matrix matrix)
        {
            if (obj is tavsq)
            {
                tavsq shape = obj as tavsq;
                // Any vertices to transform ?
                if (shape.rbekk != null && 0 < shape.rbekk.Length)
                {
                    for (int pointCount = 0; pointCount < shape.rbekk.Length; pointCount++)
                    {
                        // Reads and writes the same element through ref and out, replacing each
                        // position in place.
                        Vector3.TransformNormal(ref shape.rbekk[pointCount].rbejm, ref matrix, out shape.rbekk[pointCount].rbejm);
                    }

                    // After the positions change, the vertices are passed with true to rbeue
                    // together with the filled index data, checked in the order rbekb (via rbeuc)
                    // then rbekc. When neither has entries they go to rbetz alone.
                    if (shape.rbekb != null && 0 < shape.rbekb.Length) // Indexed.
                    {
                        rbeue(shape.rbekk, rbeuc(shape.rbekb), true);
                    }
                    else if (shape.rbekc != null && 0 < shape.rbekc.Length) // Normal Buffer.
                    {
                        rbeue(shape.rbekk, shape.rbekc, true);
                    }
                    else // Self Indexed
                    {
                        rbetz(shape.rbekk, true);
                    }

                    // rbrfh runs once all positions and the follow-up call are done.
                    shape.rbrfh();
                }
            }
        }

        public override void rbqzw(object obj)
        {
        }


        /// <summary>
        /// Rotates the normals in a Direct3D 9 mesh's vertex buffer in place and leaves positions
        /// unchanged. The layout is chosen from the FVF: with no texture-coordinate count bits the
        /// buffer is read as tavtg at 24 bytes each, otherwise as tavtl at tavtl.rbfbe bytes each.
        /// The whole buffer is locked, read into an array, each normal passed through
        /// Vector3.TransformNormal, written back from offset 0, and unlocked.
        /// </summary>
        internal static void rbero(SharpDX.Direct3D9.Mesh tMesh, Matrix rotateMatrix)
        {
            SharpDX.Direct3D9.VertexBuffer vertices = tMesh.VertexBuffer;


            if ((vertices.Description.Fvf & VertexFormat.TextureCountMask) == 0)
            {
                // Lock the vertex buffer.
                using (DataStream pVertexData = vertices.Lock(0, vertices.Description.SizeInBytes, 0))
                {
                    // The element count comes from integer division, so 240 bytes give 10 elements
                    // and any partial trailing element is ignored. The 24 must equal the size of
                    // tavtg for ReadRange to line up.
                    int amount = vertices.Description.SizeInBytes / 24;
                    tavtg[] pArray = new tavtg[amount];
                    pVertexData.ReadRange<tavtg>(pArray, 0, amount);

                    // Loop through the array's elements and update the normals.
                    for (int counter = 0; counter < amount; counter++)
                    {
                        pArray[counter].rbejn = Vector3.TransformNormal(pArray[counter].rbejn, rotateMatrix);
                    }
                    // Update the data in the vertex buffer.
                    pVertexData.Position = 0;
                    // Position was reset to 0 just before this, because ReadRange had advanced the
                    // stream past the data.
                    pVertexData.WriteRange<tavtg>(pArray, 0, amount);
                    vertices.Unlock();
                }
            }
            else
            {
                // Lock the vertex buffer.
                using (DataStream pVertexData = vertices.Lock(0, vertices.Description.SizeInBytes, 0))
                {
                    // Counts elements the same way, using the tavtl stride.
                    int amount = vertices.Description.SizeInBytes / tavtl.rbfbe;
                    tavtl[] pArray = new tavtl[amount];
                    pVertexData.ReadRange<tavtl>(pArray, 0, amount);

                    // Loop through the array's elements and update the normals.
                    for (int counter = 0; counter < amount; counter++)
                    {
                        pArray[counter].rbejn = Vector3.TransformNormal(pArray[counter].rbejn, rotateMatrix);
                    }
                    // Update the data in the vertex buffer.
                    pVertexData.Position = 0;
                    pVertexData.WriteRange<tavtl>(pArray, 0, amount);
                    vertices.Unlock();
                }
            }
            // The VertexBuffer object taken from tMesh is disposed after either branch; the mesh
            // itself stays with the caller.
            vertices.Dispose();
        }

        #endregion

        #region Visualise Engine objects

        /// <summary>
        /// Draws either a chain of tawbs entries linked through rbibk or a single tavsq; null and
        /// any other object draw nothing. In a chain, each entry's material is applied with rbmko
        /// and rbqyl before drawing. Entries that look translucent are held back and drawn after
        /// all the opaque ones, in their chain order.
        /// </summary>
        public override void rbhqe(object obj)
        {
            if (obj == null)
            {
                return;
            }

            if (obj is tawbs)
            {
                List<tawbs> passThroughList = new List<tawbs>(); // Transparent shapes are drawn in a second pass.
                tawbs current = obj as tawbs;

                rbeph.SetRenderState(RenderState.NormalizeNormals, true);

                // Do for all assigned.
                while (current != null)
                {
                    rbmko(current.rbibe.rbiay);
                    tavsq tavsq = current.rbgjc as tavsq;

                    // A negative rbeke means the value has not been computed yet. The rbesd result
                    // from rbiba and 255 is cached on the shape, so later calls skip the
                    // computation.
                    if (current.rbibe.rbiba != null && tavsq.rbeke < 0)
                    {
                        tavsq.rbeke = rbesd(current.rbibe.rbiba, 255);
                    }

                    rbqyl(0, tavsq.rbeke);

                    // If transparency, draw in the second pass.
                    bool materialWithTransparency = false;
                    if (tavsq != null && tavsq.rbekk != null && 0 < tavsq.rbekk.Length)
                    {
                        // An entry is treated as translucent when the top byte of its first vertex
                        // colour, or the A of its material colour, is below 0xff; a colour of
                        // 0x80FFFFFF, for example, gives 0x80 and is deferred. Only vertex 0 is
                        // checked.
                        if (0xff > ((uint)tavsq.rbekk[0].Color >> 24) || 0xff > current.rbibe.rbiay.rbgzr.A)
                        {
                            materialWithTransparency = true;
                            passThroughList.Add(current);
                        }
                    }

                    // Opaque shapes are drawn right away.
                    if (materialWithTransparency == false)
                    {
                        // Opaque entries are drawn immediately, in chain order.
                        rbrap(current.rbgjc);
                    }

                    // Next
                    current = current.rbibk;
                }
                // The second pass applies each deferred entry's material and rbeke again, because
                // the state set by the last entry of the first pass would otherwise carry over.
                foreach (tawbs material in passThroughList)
                {
                    rbmko(material.rbibe.rbiay);
                    tavsq tavsq = material.rbgjc as tavsq;
                    rbqyl(0, tavsq.rbeke);

                    // Draw the transparent shape.
                    rbrap(material.rbgjc);
                }

                // NormalizeNormals is reset to false and rbqyl is called with -1 once both passes
                // are done.
                rbeph.SetRenderState(RenderState.NormalizeNormals, false);

                rbqyl(0, -1);
            }
            else
            {
                // A bare tavsq is drawn without any material setup, between the same
                // NormalizeNormals on and off calls.
                tavsq voxel = obj as tavsq;
                if (voxel != null)
                {
                    rbeph.SetRenderState(RenderState.NormalizeNormals, true);
                    rbrap(voxel);
                    rbeph.SetRenderState(RenderState.NormalizeNormals, false);
                }
            }

        }

        #endregion

        /// <summary>
        /// Passes the argument straight to RenderingEngineBase.rbifd and returns its result.
        /// </summary>
        public override object rbhqa(object mesh)
        {
            return RenderingEngineBase.rbifd(mesh);
        }

    }
}
