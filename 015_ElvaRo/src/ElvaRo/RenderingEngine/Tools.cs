/*
 * Builds flat triangle-list vertex arrays for point markers. Each Triangulate method works out one
 * shape outline as offsets around the origin and rotates it by the negated angle in degrees with a
 * SharpDX Z rotation. It then copies those offsets onto every center point, three consecutive
 * vertices per triangle. The ring builder returns its inner ellipse through edgePoints, and
 * TriangulateCircleList takes an edge array of that form to fan-fill a disc. Cross, aim and flag
 * builders put optional border triangles before each center's fill triangles and read colors per
 * center from ArgbColorArray. Smaller helpers count indexes across a wraparound, swap two values
 * and intersect two segments.
 */
using System;
using SharpDX;
using ElvaRo.RenderingDefinitions;



namespace ElvaRo.RenderingEngine
{

    /// <summary>
    /// Holds only static methods and no fields, so calls don't depend on each other and may run in
    /// any order. Each result array is newly allocated, and its size is computed up front from the
    /// center count times a fixed vertex count per shape.
    /// </summary>
    internal class Tools
    {
        /// <summary>
        /// Builds an elliptical ring around each center. The outer radii are shapeWidth/2 and
        /// shapeHeight/2, and the inner radii shrink by width on each side. Each of the nSegment
        /// slices becomes two triangles, or six vertices. Every vertex gets the color argument, not
        /// the color stored in the center point.
        /// </summary>
        public static PointColored[] TriangulateSector(PointColored[] centerPoints, float shapeWidth, float shapeHeight, float angle, int color, float width, out Vector2[] edgePoints)
        {
            // The segment count grows with the square root of the size and is even and at least
            // four for non-negative sizes. For example, width 50 and height 50 give 4 + 2 * 10 =
            // 24 segments.
            int nSegment = 4 + 2 * (int)Math.Sqrt(shapeHeight + shapeWidth);
            int iColor = color;

            PointColored[] trianglePoints = null;

            Vector2 vs = new Vector2(1.0f, 0.0f);
            Matrix msOut = Matrix.Scaling(shapeWidth / 2.0f, shapeHeight / 2.0f, 0.0f);
            // The inner radii subtract width from both sides. For example, shapeWidth 40 and width
            // 5 give an inner X radius of (40 - 10) / 2 = 15 against an outer radius of 20.
            Matrix msIn = Matrix.Scaling((shapeWidth - width * 2.0f) / 2.0f, (shapeHeight - width * 2.0f) / 2.0f, 0.0f);
            Matrix mi = Matrix.Identity;
            // The angle is negated before conversion to radians, so 90 degrees becomes a RotationZ
            // of -π/2.
            Matrix mRot = Matrix.RotationZ(-angle * (float)Math.PI / 180.0f);

            Vector2[] pOut = new Vector2[nSegment];
            Vector2[] pIn = new Vector2[nSegment];
            for (int i = 0; i < nSegment; i++)
            {
                // SharpDX transforms row vectors, so the matrices apply left to right. The unit
                // vector (1,0) is first turned to the slice angle by mi, then stretched onto the
                // ellipse, then turned by the shape angle. Scaling before the final rotation keeps
                // the ellipse axes tilted along with the shape.
                pIn[i] = Vector2.TransformCoordinate(vs, mi * msIn * mRot);
                pOut[i] = Vector2.TransformCoordinate(vs, mi * msOut * mRot);
                // mi is prepared for the next pass, so slice 0 uses the identity and slice i is
                // turned by i * 2π / nSegment.
                mi = Matrix.RotationZ((i + 1) * 2 * (float)Math.PI / nSegment);
            }
            // The caller gets the inner ellipse points themselves. These have the form
            // TriangulateCircleList expects as aEdge, so the hole of the ring can be filled with a
            // fan.
            edgePoints = pIn;

            int nPoint = centerPoints.Length;
            // The array holds six vertices per slice per center. For example, 3 centers with 24
            // slices need 3 * 24 * 6 = 432 entries.
            trianglePoints = new PointColored[nPoint * nSegment * 3 * 2];

            int index = 0;
            for (int i = 0; i < nPoint; i++)
            {
                for (int j = 0; j < nSegment; j++)
                {
                    PointColored pc = centerPoints[i];
                    int jplus1 = j + 1;
                    // The last slice pairs with slice 0, which closes the ring without a gap.
                    if (j == nSegment - 1) jplus1 = 0;

                    // First triangle of the slice: inner j, outer j, inner j+1.
                    trianglePoints[index].X = pc.X + pIn[j].X;
                    trianglePoints[index].Y = pc.Y + pIn[j].Y;
                    trianglePoints[index].Color = iColor;
                    index++;
                    trianglePoints[index].X = pc.X + pOut[j].X;
                    trianglePoints[index].Y = pc.Y + pOut[j].Y;
                    trianglePoints[index].Color = iColor;
                    index++;
                    trianglePoints[index].X = pc.X + pIn[jplus1].X;
                    trianglePoints[index].Y = pc.Y + pIn[jplus1].Y;
                    trianglePoints[index].Color = iColor;
                    index++;

                    // Second triangle: outer j, outer j+1, inner j+1. Together with the first, it
                    // covers the quad between the two ellipses for this slice.
                    trianglePoints[index].X = pc.X + pOut[j].X;
                    trianglePoints[index].Y = pc.Y + pOut[j].Y;
                    trianglePoints[index].Color = iColor;
                    index++;
                    trianglePoints[index].X = pc.X + pOut[jplus1].X;
                    trianglePoints[index].Y = pc.Y + pOut[jplus1].Y;
                    trianglePoints[index].Color = iColor;
                    index++;
                    trianglePoints[index].X = pc.X + pIn[jplus1].X;
                    trianglePoints[index].Y = pc.Y + pIn[jplus1].Y;
                    trianglePoints[index].Color = iColor;
                    index++;
                }
            }
            return trianglePoints;

        }

        /// <summary>
        /// Builds the same ring geometry as the colored overload but writes only X and Y. The color
        /// argument is not written to the output, so each vertex keeps whatever else its default
        /// value holds.
        /// </summary>
        public static PointFloat[] TriangulateSector(PointFloat[] centerPoints, float shapeWidth, float shapeHeight, float angle, int color, float width, out Vector2[] edgePoints)
        {
            // Uses the same segment rule as the colored overload, so both produce the same number
            // of slices for equal sizes.
            int nSegment = 4 + 2 * (int)Math.Sqrt(shapeHeight + shapeWidth);
            int iColor = color;

            PointFloat[] trianglePoints = null;

            Vector2 vs = new Vector2(1.0f, 0.0f);
            Matrix msOut = Matrix.Scaling(shapeWidth / 2.0f, shapeHeight / 2.0f, 0.0f);
            Matrix msIn = Matrix.Scaling((shapeWidth - width * 2.0f) / 2.0f, (shapeHeight - width * 2.0f) / 2.0f, 0.0f);
            Matrix mi = Matrix.Identity;
            Matrix mRot = Matrix.RotationZ(-angle * (float)Math.PI / 180.0f);

            Vector2[] pOut = new Vector2[nSegment];
            Vector2[] pIn = new Vector2[nSegment];
            for (int i = 0; i < nSegment; i++)
            {
                // Row-vector order again: turn to the slice angle, scale onto the ellipse, then
                // rotate by the shape angle.
                pIn[i] = Vector2.TransformCoordinate(vs, mi * msIn * mRot);
                pOut[i] = Vector2.TransformCoordinate(vs, mi * msOut * mRot);
                mi = Matrix.RotationZ((i + 1) * 2 * (float)Math.PI / nSegment);
            }
            // As in the other overload, the inner ellipse points are handed back for filling the
            // center.
            edgePoints = pIn;

            int nPoint = centerPoints.Length;
            // Sized at six vertices per slice per center, matching the two triangles written in
            // each inner pass.
            trianglePoints = new PointFloat[nPoint * nSegment * 3 * 2];

            int index = 0;
            for (int i = 0; i < nPoint; i++)
            {
                for (int j = 0; j < nSegment; j++)
                {
                    PointFloat pc = centerPoints[i];
                    int jplus1 = j + 1;
                    // The wrap to index 0 joins the last slice to the first.
                    if (j == nSegment - 1) jplus1 = 0;

                    trianglePoints[index].X = pc.X + pIn[j].X;
                    trianglePoints[index].Y = pc.Y + pIn[j].Y;
                    index++;
                    trianglePoints[index].X = pc.X + pOut[j].X;
                    trianglePoints[index].Y = pc.Y + pOut[j].Y;
                    index++;
                    trianglePoints[index].X = pc.X + pIn[jplus1].X;
                    trianglePoints[index].Y = pc.Y + pIn[jplus1].Y;
                    index++;

                    // This triangle shares the edge outer j to inner j+1 with the previous one,
                    // completing the slice quad.
                    trianglePoints[index].X = pc.X + pOut[j].X;
                    trianglePoints[index].Y = pc.Y + pOut[j].Y;
                    index++;
                    trianglePoints[index].X = pc.X + pOut[jplus1].X;
                    trianglePoints[index].Y = pc.Y + pOut[jplus1].Y;
                    index++;
                    trianglePoints[index].X = pc.X + pIn[jplus1].X;
                    trianglePoints[index].Y = pc.Y + pIn[jplus1].Y;
                    index++;
                }
            }
            return trianglePoints;
        }

        /// <summary>
        /// Fans a disc around each center from the given edge ring. Each pair of edge points j and
        /// j+1 forms a triangle with the center, so nSegment edge points give nSegment triangles
        /// per center. Size and rotation come from aEdge, which already holds offsets relative to
        /// the center.
        /// </summary>
        public static PointFloatColored[] TriangulateCircleList(PointFloat[] centers, float shapeWidth, float shapeHeight, float angle, int color1, int color2, float width, GradientFillPoint gradientFillPoint, Vector2[] aEdge)
        {
            int nPointCenter = centers.Length;
            int nSegment = aEdge.Length;

            // Three vertices per edge point per center. An empty aEdge yields an empty array
            // whatever the center count.
            PointFloatColored[] tPoints = new PointFloatColored[nPointCenter * nSegment * 3];
            int iC1 = color1;
            int iC2 = color2;
            // With Solid fill the rim color equals the center color, so every vertex of the disc
            // has color1. Otherwise the center takes color1 and the rim color2, and interpolation
            // across each triangle blends the two.
            if (gradientFillPoint == GradientFillPoint.Solid) iC2 = iC1;

            int k = 0;
            for (int i = 0; i < nPointCenter; i++)
            {
                for (int j = 0; j < nSegment; j++)
                {
                    PointFloat vc = centers[i];
                    tPoints[k].X = vc.X;
                    tPoints[k].Y = vc.Y;
                    tPoints[k].Color = iC1;
                    k++;

                    tPoints[k].X = vc.X + aEdge[j].X;
                    tPoints[k].Y = vc.Y + aEdge[j].Y;
                    tPoints[k].Color = iC2;
                    k++;

                    int jplus1 = j + 1;
                    // The last triangle uses edge point 0 as its second rim vertex, closing the
                    // disc.
                    if (j == nSegment - 1) jplus1 = 0;
                    tPoints[k].X = vc.X + aEdge[jplus1].X;
                    tPoints[k].Y = vc.Y + aEdge[jplus1].Y;
                    tPoints[k].Color = iC2;
                    k++;
                }
            }
            return tPoints;
        }

        /// <summary>
        /// Make a list of triangles representing cross shapes for all points in the given centers array.
        /// </summary>
        public static PointFloatColored[] TriangulateCrossList(PointFloat[] centerPoints, float shapeWidth, float shapeHeight, float angle, ArgbColorArray color1, ArgbColorArray color2, ArgbColorArray colorBorder, float borderWidth, GradientFillPoint gradientFill)
        {
            // Each arm is always 1.5 units thick on each side of its axis. H is the half-length of
            // the vertical arms and W2 that of the horizontal arms. For example, shapeHeight 20
            // and shapeWidth 16 give arms reaching y -10 to 10 and x -8 to 8, each 3 units thick.
            float W = 1.50f;
            float H = shapeHeight / 2f;
            float W2 = shapeWidth/ 2f;
            ArgbColorArray iC1 = color1;
            ArgbColorArray iC2 = color2;
            if (gradientFill == GradientFillPoint.Solid) iC2 = iC1;
            // Any positive borderWidth adds 24 border triangles per center. Zero or a negative
            // value draws the fill only.
            bool hasBorder = (borderWidth > 0);
            ArgbColorArray borderColors = colorBorder;
            float borderWidthInPoints = borderWidth;


            int nPointCenter = centerPoints.Length;
            PointFloatColored[] tPoints = null;
            int nSegment = 12;
            // Twelve outline corners are listed so that consecutive indexes are adjacent corners
            // of the plus sign. The walk starts at the inner corner (-W, -W), so edge j runs from
            // corner j to corner j+1.
            Vector2[] edgePointsOriginal = new Vector2[nSegment];
            // normal cross shape
            edgePointsOriginal[0].X = -W;
            edgePointsOriginal[0].Y = -W;
            edgePointsOriginal[1].X = -W;
            edgePointsOriginal[1].Y = -H;
            edgePointsOriginal[2].X = +W;
            edgePointsOriginal[2].Y = -H;
            edgePointsOriginal[3].X = +W;
            edgePointsOriginal[3].Y = -W;
            edgePointsOriginal[4].X = +W2;
            edgePointsOriginal[4].Y = -W;
            edgePointsOriginal[5].X = +W2;
            edgePointsOriginal[5].Y = +W;
            edgePointsOriginal[6].X = +W;
            edgePointsOriginal[6].Y = +W;
            edgePointsOriginal[7].X = +W;
            edgePointsOriginal[7].Y = +H;
            edgePointsOriginal[8].X = -W;
            edgePointsOriginal[8].Y = +H;
            edgePointsOriginal[9].X = -W;
            edgePointsOriginal[9].Y = +W;
            edgePointsOriginal[10].X = -W2;
            edgePointsOriginal[10].Y = +W;
            edgePointsOriginal[11].X = -W2;
            edgePointsOriginal[11].Y = -W;

            // Rotation is applied once to the twelve offsets and not per center, so all centers
            // share the same rotated outline.
            Matrix mRot = Matrix.RotationZ(-angle * (float)Math.PI / 180.0f);
            Vector2[] edgePoints = new Vector2[nSegment];
            for (int i = 0; i < nSegment; i++)
            {
                Vector2 v = edgePointsOriginal[i];
                v = Vector2.TransformCoordinate(v, mRot);
                edgePoints[i] = v;
            }

            // border
            Vector2[] borderPoints = null;
            int nSegmentBorder = nSegment;
            if (hasBorder)
            {
                // The border outline is the same corner list with every half extent grown by
                // borderWidth, which gives the band that width along each straight edge. For
                // example, W 1.5 and border 2 give an outer arm half-thickness of 3.5.
                float mw = W + borderWidthInPoints;
                float mw2 = W2 + borderWidthInPoints;
                float mh = H + borderWidthInPoints;

                borderPoints = new Vector2[nSegmentBorder];

                borderPoints[0].X = - mw;
                borderPoints[0].Y = - mw;
                borderPoints[1].X = - mw;
                borderPoints[1].Y = - mh;
                borderPoints[2].X = + mw;
                borderPoints[2].Y = - mh;
                borderPoints[3].X = + mw;
                borderPoints[3].Y = - mw;
                borderPoints[4].X = + mw2;
                borderPoints[4].Y = - mw;
                borderPoints[5].X = + mw2;
                borderPoints[5].Y = + mw;
                borderPoints[6].X = + mw;
                borderPoints[6].Y = + mw;
                borderPoints[7].X = + mw;
                borderPoints[7].Y = + mh;
                borderPoints[8].X = - mw;
                borderPoints[8].Y = + mh;
                borderPoints[9].X = - mw;
                borderPoints[9].Y = + mw;
                borderPoints[10].X = - mw2;
                borderPoints[10].Y = + mw;
                borderPoints[11].X = - mw2;
                borderPoints[11].Y = - mw;

                // The border is rotated with the same matrix as the fill, so the two stay aligned
                // at any angle.
                for (int i = 0; i < nSegmentBorder; i++)
                {
                    Vector2 v = borderPoints[i];
                    v = Vector2.TransformCoordinate(v, mRot);
                    borderPoints[i] = v;
                }
            }

            // amount of verticed per point (number of triangles * 3)
            int verticeCount = nSegment; // edge
            int verticeCountBorder = 0;
            if (hasBorder)
                verticeCountBorder = 12 * 2; // the border part
            // Per center this reserves 12 fan triangles plus 24 border triangles when bordered,
            // three vertices each. That is 108 vertices with a border and 36 without.
            tPoints = new PointFloatColored[nPointCenter * (verticeCount+ verticeCountBorder) * 3];


            // loop all center points and make triangles.
            int k = 0;
            for (int i = 0; i < nPointCenter; i++)
            {
                // Border triangles are written before the fill triangles of the same center. Each
                // pair in pb covers the quad between one outline edge and the matching border
                // edge.
                if (hasBorder)
                {
                    // add the border triangles

                    Vector2[] pb = { borderPoints[1], borderPoints[2], edgePoints[2],// --
                                     borderPoints[1], edgePoints[2], edgePoints[1],

                                     borderPoints[2], borderPoints[3], edgePoints[2],
                                     edgePoints[2], borderPoints[3], edgePoints[3],

                                     borderPoints[3], borderPoints[4], edgePoints[4],// --
                                     borderPoints[3], edgePoints[4], edgePoints[3],

                                     borderPoints[4], borderPoints[5], edgePoints[4],
                                     edgePoints[4], borderPoints[5], edgePoints[5],

                                     edgePoints[5], borderPoints[5], borderPoints[6],// --
                                     edgePoints[6], edgePoints[5], borderPoints[6],

                                     borderPoints[6], borderPoints[7], edgePoints[7],
                                     edgePoints[6], borderPoints[6], edgePoints[7],

                                     edgePoints[8], borderPoints[7], borderPoints[8], // --
                                     edgePoints[8], edgePoints[7], borderPoints[7],

                                     borderPoints[9], edgePoints[8], borderPoints[8],
                                     edgePoints[9], edgePoints[8], borderPoints[9],

                                     edgePoints[10], borderPoints[9], borderPoints[10],// --
                                     edgePoints[10], edgePoints[9], borderPoints[9],

                                     borderPoints[11], edgePoints[10], borderPoints[10],
                                     borderPoints[11], edgePoints[11], edgePoints[10],

                                     borderPoints[11], borderPoints[0], edgePoints[11],// --
                                     borderPoints[0], edgePoints[0], edgePoints[11],

                                     borderPoints[1], edgePoints[1], borderPoints[0],
                                     edgePoints[1], edgePoints[0], borderPoints[0]};

                    // pb holds 72 vertices, exactly the 24 * 3 reserved per bordered center, so k
                    // stays in step with the allocation.
                    int nbpb = pb.Length;
                    for (int l = 0; l < nbpb; l++)
                    {
                        tPoints[k].X = centerPoints[i].X + pb[l].X;
                        tPoints[k].Y = centerPoints[i].Y + pb[l].Y;
                        // Colors are read by center index, so every ArgbColorArray passed in must
                        // have an entry for each center.
                        tPoints[k].Color = borderColors[i];
                        k++;
                    }
                }

                // A fan from the center covers the plus sign because every corner of the outline
                // can be reached from the center by a straight line inside the shape.
                for (int j = 0; j < nSegment; j++)
                {
                    // add the edge triangle

                    tPoints[k].X = centerPoints[i].X;
                    tPoints[k].Y = centerPoints[i].Y;
                    // The center vertex takes color1, and the rim vertices take color2, or color1
                    // again with Solid fill.
                    tPoints[k].Color = iC1[i];
                    k++;

                    tPoints[k].X = centerPoints[i].X + edgePoints[j].X;
                    tPoints[k].Y = centerPoints[i].Y + edgePoints[j].Y;
                    tPoints[k].Color = iC2[i];
                    k++;

                    int jplus1 = j + 1;
                    // Edge 11 connects back to corner 0, closing the outline.
                    if (j == nSegment - 1) jplus1 = 0;

                    tPoints[k].X = centerPoints[i].X + edgePoints[jplus1].X;
                    tPoints[k].Y = centerPoints[i].Y + edgePoints[jplus1].Y;
                    tPoints[k].Color = iC2[i];
                    k++;
                }
            }
            return tPoints;
        }

        // Cross
        public static PointFloatColored[] TriangulateCrossAimList(PointFloat[] centerPoints, float shapeWidth, float shapeHeight, float angle, ArgbColorArray color1, ArgbColorArray color2, ArgbColorArray colorBorder, float borderWidth, GradientFillPoint gradientFill)
        {
            // Builds four narrow triangles per center, one every 90 degrees. Their tips meet at
            // the center and their bases lie at the shape's half size. Each triangle can get a
            // border strip beyond its base, written before the fill triangles of that center.
            ArgbColorArray iC1 = color1;
            ArgbColorArray iC2 = color2;
            if (gradientFill == GradientFillPoint.Solid) iC2 = iC1;
            ArgbColorArray borderColors = colorBorder;


            int nPointCenter = centerPoints.Length;

            int nSegment = 4;
            int nVertices = 3;
            PointFloatColored[] tPoints = null;


            // The border width becomes a fraction of the half height so it can scale the bases
            // outward. For example, borderWidth 2 and shapeHeight 20 give 0.2, moving a base at 10
            // units out to 12. The same fraction is applied to the width axis.
            float borderWidthInPoints = (borderWidth / shapeHeight) * 2.0f;

            bool hasBorder = false;
            if (borderWidth > 0)
                hasBorder = true;

            // Template triangle in unit space: the tip is at the origin and the base lies at y =
            // -1, 0.7 units wide.
            Vector2[] verticesOriginal = new Vector2[nVertices];
            // normal cross shape
            verticesOriginal[0].X = 0.0f;
            verticesOriginal[0].Y = 0.0f;
            verticesOriginal[1].X = -0.35f;
            verticesOriginal[1].Y = -1.0f;
            verticesOriginal[2].X = +0.35f;
            verticesOriginal[2].Y = -1.0f;

            Matrix mScale = Matrix.Scaling(shapeWidth / 2.0f, shapeHeight / 2.0f, 0.0f);
            Matrix mIdentity = Matrix.Identity;
            Matrix mRotate = Matrix.RotationZ(-angle * (float)Math.PI / 180.0f);
            // Each triangle takes three entries: index 3i is the tip, and 3i+1 and 3i+2 are the
            // two base corners.
            Vector2[] edgePoints = new Vector2[nSegment * nVertices];
            float angleBetweenTriangles = 2 * (float)Math.PI / nSegment;
            for (int i = 0; i < nSegment; i++)
            {
                edgePoints[i * nVertices] = verticesOriginal[0];
                edgePoints[i * nVertices + 1] = verticesOriginal[1];
                edgePoints[i * nVertices + 2] = verticesOriginal[2];

                // Row-vector order: the template is first given this segment's quarter turn, then
                // scaled by the half sizes, then rotated by angle. Because scaling comes after the
                // quarter turn, the horizontal triangles get their length from shapeWidth and the
                // vertical ones from shapeHeight. For example, a 20 by 20 shape puts the base
                // corners at (-3.5, -10) and (3.5, -10) before the angle is applied.
                edgePoints[i * nVertices] = Vector2.TransformCoordinate(edgePoints[i * nVertices], mIdentity * mScale * mRotate);
                edgePoints[i * nVertices + 1] = Vector2.TransformCoordinate(edgePoints[i * nVertices + 1], mIdentity * mScale * mRotate);
                edgePoints[i * nVertices + 2] = Vector2.TransformCoordinate(edgePoints[i * nVertices + 2], mIdentity * mScale * mRotate);

                // Set for the next segment, so segment 0 gets no extra turn and segment i turns by
                // i * π / 2.
                mIdentity = Matrix.RotationZ((i + 1) * angleBetweenTriangles);
            }

            // border
            Vector2[] borderPoints = null;
            if (hasBorder)
            {
                // Only the base corners get a border copy, scaled further out. The tips need none,
                // so two border points are stored per triangle.
                Matrix mScaleBorder = Matrix.Scaling((shapeWidth / 2.0f) * (1.0f + borderWidthInPoints), (shapeHeight / 2.0f) * (1.0f + borderWidthInPoints), 0.0f);
                int nTrianglesPerShape = (nVertices - 1);
                borderPoints = new Vector2[nSegment * nTrianglesPerShape];

                // The quarter-turn matrix is reset because the fill loop left it at the turn after
                // the last segment.
                mIdentity = Matrix.Identity;

                for (int i = 0; i < nSegment; i++)
                {
                    borderPoints[i * nTrianglesPerShape] = verticesOriginal[1];
                    borderPoints[i * nTrianglesPerShape + 1] = verticesOriginal[2];

                    borderPoints[i * nTrianglesPerShape] = Vector2.TransformCoordinate(borderPoints[i * nTrianglesPerShape], mIdentity * mScaleBorder * mRotate);
                    borderPoints[i * nTrianglesPerShape + 1] = Vector2.TransformCoordinate(borderPoints[i * nTrianglesPerShape + 1], mIdentity * mScaleBorder * mRotate);

                    mIdentity = Matrix.RotationZ((i + 1) * angleBetweenTriangles);
                }
            }


            int verticesCount = nSegment * nPointCenter * nVertices;
            int verticesCountBorder = 0;
            if (hasBorder)
                verticesCountBorder = nSegment * nPointCenter * 2 * 3; // the border part
            // Per center this reserves 12 fill vertices, plus 24 border vertices when bordered.
            tPoints = new PointFloatColored[verticesCount + verticesCountBorder];


            // loop all center points and make triangles.
            int k = 0;
            for (int i = 0; i < nPointCenter; i++)
            {
                if (hasBorder)
                {
                    // add the border triangles
                    int begin = 1;
                    // begin points at the first base corner of triangle j in edgePoints (1, 4, 7,
                    // 10), and beginB at its scaled copy in borderPoints (0, 2, 4, 6). Each pass
                    // writes two triangles covering the quad between the base edge and its scaled
                    // copy.
                    int beginB = 0;
                    for (int j = 0; j < nSegment; j++)
                    {
                        tPoints[k].X = centerPoints[i].X + borderPoints[beginB].X;
                        tPoints[k].Y = centerPoints[i].Y + borderPoints[beginB].Y;
                        tPoints[k].Color = borderColors[i];
                        k++;

                        tPoints[k].X = centerPoints[i].X + borderPoints[beginB + 1].X;
                        tPoints[k].Y = centerPoints[i].Y + borderPoints[beginB + 1].Y;
                        tPoints[k].Color = borderColors[i];
                        k++;

                        tPoints[k].X = centerPoints[i].X + edgePoints[begin + 1].X;
                        tPoints[k].Y = centerPoints[i].Y + edgePoints[begin + 1].Y;
                        tPoints[k].Color = borderColors[i];
                        k++;

                        tPoints[k].X = centerPoints[i].X + borderPoints[beginB].X;
                        tPoints[k].Y = centerPoints[i].Y + borderPoints[beginB].Y;
                        tPoints[k].Color = borderColors[i];
                        k++;

                        tPoints[k].X = centerPoints[i].X + edgePoints[begin + 1].X;
                        tPoints[k].Y = centerPoints[i].Y + edgePoints[begin + 1].Y;
                        tPoints[k].Color = borderColors[i];
                        k++;

                        tPoints[k].X = centerPoints[i].X + edgePoints[begin].X;
                        tPoints[k].Y = centerPoints[i].Y + edgePoints[begin].Y;
                        tPoints[k].Color = borderColors[i];
                        k++;

                        // Both cursors advance by their own stride so the next segment's corners
                        // are read.
                        beginB += 2;
                        begin += nVertices;
                    }
                }
                // Fill triangles follow the border triangles of the same center. The tip takes
                // color1 and the base corners color2, or color1 with Solid fill.
                for (int j = 0; j < nSegment; j++)
                {
                    // add the main triangle

                    tPoints[k].X = centerPoints[i].X + edgePoints[j * nVertices].X;
                    tPoints[k].Y = centerPoints[i].Y + edgePoints[j * nVertices].Y;
                    tPoints[k].Color = iC1[i];
                    k++;

                    tPoints[k].X = centerPoints[i].X + edgePoints[j * nVertices + 1].X;
                    tPoints[k].Y = centerPoints[i].Y + edgePoints[j * nVertices + 1].Y;
                    tPoints[k].Color = iC2[i];
                    k++;

                    tPoints[k].X = centerPoints[i].X + edgePoints[j * nVertices + 2].X;
                    tPoints[k].Y = centerPoints[i].Y + edgePoints[j * nVertices + 2].Y;
                    tPoints[k].Color = iC2[i];
                    k++;
                }

            }

            return tPoints;
        }

        // Flag
        public static PointFloatColored[] TriangulateFlagList(PointFloat[] centerPoints, float shapeWidth, float shapeHeight, float angle, ArgbColorArray color1, ArgbColorArray color2, ArgbColorArray color3, ArgbColorArray colorBorder, float borderWidth, float stickThickness, Shape enumShape, GradientFillPoint gradientFill)
        {
            // Builds a flag marker for each center. A stick of width stickThickness runs from the
            // center to y = -shapeHeight, and a flag of half that height sits on the stick's side
            // at that far end. There is an optional border and, for FlagLightning, two triangles
            // inside the flag. Per center, vertices come in order: 42 border vertices when
            // bordered, six flag vertices in color1, six stick vertices in color2, and six
            // lightning vertices in color3.
            float stickWidth = stickThickness;

            // Triangle count for each:
            int nTriangle = 4; // stick + flag
            bool hasLightning = false;
            bool hasBorder = false;

            // For lightning
            Vector2 j1 = new Vector2(0.0f, 0.0f);
            Vector2 j2 = new Vector2(0.0f, 0.0f);
            Vector2 j3 = new Vector2(0.0f, 0.0f);
            Vector2 j4 = new Vector2(0.0f, 0.0f);
            Vector2 j5 = new Vector2(0.0f, 0.0f);
            Vector2 j6 = new Vector2(0.0f, 0.0f);

            Vector2 sp1 = new Vector2(0.0f, 0.0f);
            Vector2 sp2 = new Vector2(0.0f, 0.0f);
            Vector2 sp3 = new Vector2(0.0f, 0.0f);
            Vector2 sp4 = new Vector2(0.0f, 0.0f);

            Vector2 cp1 = new Vector2(0.0f, 0.0f);
            Vector2 cp2 = new Vector2(0.0f, 0.0f);
            Vector2 cp3 = new Vector2(0.0f, 0.0f);
            Vector2 cp4 = new Vector2(0.0f, 0.0f);
            Vector2 cp5 = new Vector2(0.0f, 0.0f);
            Vector2 cp6 = new Vector2(0.0f, 0.0f);
            Vector2 cp7 = new Vector2(0.0f, 0.0f);
            Vector2 cp8 = new Vector2(0.0f, 0.0f);
            Vector2 cp9 = new Vector2(0.0f, 0.0f);
            Vector2 cp10 = new Vector2(0.0f, 0.0f);
            Vector2 cp11 = new Vector2(0.0f, 0.0f);
            Vector2 cp12 = new Vector2(0.0f, 0.0f);
            Vector2 cp13 = new Vector2(0.0f, 0.0f);
            Vector2 cp14 = new Vector2(0.0f, 0.0f);
            Vector2 cp15 = new Vector2(0.0f, 0.0f);
            Vector2 cp16 = new Vector2(0.0f, 0.0f);


            Matrix mRotate = Matrix.RotationZ(-angle * (float)Math.PI / 180.0f);

            // calculate the Graphics shapes without rotation
            float wFlag = shapeWidth - stickWidth;

            float hFlag = shapeHeight / 2.0f;


            // For example, shapeWidth 20, shapeHeight 30 and stickThickness 2 give a stick
            // spanning x -1 to 1 and y -30 to 0. The flag then spans x 1 to 19 and y -30 to -15.
            sp1 = new Vector2(-stickWidth / 2.0f, -shapeHeight);
            sp2 = new Vector2(stickWidth / 2.0f, -shapeHeight);
            sp3 = new Vector2(stickWidth / 2.0f, 0.0f);
            sp4 = new Vector2(-stickWidth / 2.0f, 0.0f);
            cp1 = sp2;
            cp2 = new Vector2(cp1.X + wFlag, cp1.Y);
            cp3 = new Vector2(cp2.X, cp1.Y + hFlag);
            cp4 = new Vector2(cp1.X, cp1.Y + hFlag);

            if (borderWidth > 0)
            {
                // Fourteen border triangles are added: seven quads of two triangles each around
                // the stick and flag outlines.
                nTriangle += 14;
                hasBorder = true;
                float bw = borderWidth;
                // cp5 to cp8 form the stick rectangle grown by bw on every side. cp9 to cp12 form
                // the flag rectangle grown on its three free sides.
                cp5 = new Vector2(sp1.X - bw, sp1.Y - bw);
                cp6 = new Vector2(sp2.X + bw, sp2.Y - bw);
                cp7 = new Vector2(sp3.X + bw, sp3.Y + bw);
                cp8 = new Vector2(sp4.X - bw, sp4.Y + bw);

                cp9 = cp6;
                cp10 = new Vector2(cp2.X + bw, cp2.Y - bw);
                cp11 = new Vector2(cp10.X, cp3.Y + bw);
                cp12 = new Vector2(cp9.X, cp11.Y);
                // cp1 and cp4 are moved after cp2 and cp3 were derived from them. This narrows the
                // flag fill by bw on the stick side only and leaves room for the border strip
                // cp13, cp1, cp4, cp16.
                cp1.X += bw;
                cp4.X += bw;

                cp13 = sp2;
                cp14 = cp1;
                cp15 = cp4;
                cp16 = new Vector2(sp3.X, cp4.Y);
            }
            if (enumShape == Shape.FlagLightning)
            {
                // Lightning is added only when the flag has positive width and height. Otherwise
                // no extra triangles are reserved, and j1 to j6 stay at zero.
                if ((wFlag > 0) && (hFlag > 0))
                {
                    nTriangle += 2;
                    hasLightning = true;

                    float m = 18.0f; // the height used for building original SVG
                    float h = 28.0f; // the actual height of this svg code {M0 0 L11 0 L11 28 L0 28 L12.6 12.6 L0 0 Z}
                    float ratio = m / h;

                    // The width follows the flag height through the ratio, but is capped at wFlag
                    // if that is narrower. For example, hFlag 15 gives about 15 * 18 / 28 ≈ 9.64,
                    // which is below a wFlag of 18, so no cap applies.
                    float h_ = hFlag;
                    float w__ = h_ * ratio;
                    if (w__ > wFlag)
                    {
                        w__ = wFlag;
                        h_ = w__ / ratio;
                    }

                    // The center of the flag fill is computed after the border step, so a moved
                    // cp1 shifts it by bw / 2.
                    Vector2 pCenter = new Vector2((cp1.X + cp2.X) / 2.0f, (cp1.Y + cp4.Y) / 2.0f);

                    // Continuing the example, scale = 9.64 / 18 ≈ 0.54, so j3 lies about 11 * 0.54
                    // ≈ 5.9 units from pCenter along Y.
                    float scale = w__ / m;
                    // The two triangles j1-j2-j3 and j4-j5-j6 are point-symmetric around pCenter,
                    // since each offset in the second is the negated offset of the first.
                    j1 = new Vector2(-0.25f * scale, 1.0f * scale) + pCenter;
                    j2 = new Vector2(-8.0f * scale, 3.0f * scale) + pCenter;
                    j3 = new Vector2(+2.0f * scale, -11.0f * scale) + pCenter;
                    j4 = new Vector2(+0.25f * scale, -1.0f * scale) + pCenter;
                    j5 = new Vector2(+8.0f * scale, -3.0f * scale) + pCenter;
                    j6 = new Vector2(-2.0f * scale, +11.0f * scale) + pCenter;
                }
            }

            ArgbColorArray iC1 = color1;
            ArgbColorArray iC2 = color2;
            ArgbColorArray iC3 = color3;
            ArgbColorArray borderColors = colorBorder;

            int nPointCenter = centerPoints.Length;
            // nTriangle is 4, or 18 with a border, plus 2 with lightning. For example, a bordered
            // lightning flag needs 20 triangles, which is 60 vertices per center.
            PointFloatColored[] tPoints = new PointFloatColored[nPointCenter * nTriangle * 3];

            // prepare the rotation:
            if (angle != 0.0f)
            {
                // All offsets are rotated about the center only when angle is nonzero. This
                // happens after every derived point exists, so the rectangles, the border and the
                // lightning keep their layout relative to each other.
                sp1 = Vector2.TransformCoordinate(sp1, mRotate);
                sp2 = Vector2.TransformCoordinate(sp2, mRotate);
                sp3 = Vector2.TransformCoordinate(sp3, mRotate);
                sp4 = Vector2.TransformCoordinate(sp4, mRotate);
                cp1 = Vector2.TransformCoordinate(cp1, mRotate);
                cp2 = Vector2.TransformCoordinate(cp2, mRotate);
                cp3 = Vector2.TransformCoordinate(cp3, mRotate);
                cp4 = Vector2.TransformCoordinate(cp4, mRotate);
                if (hasBorder)
                {
                    cp5 = Vector2.TransformCoordinate(cp5, mRotate);
                    cp6 = Vector2.TransformCoordinate(cp6, mRotate);
                    cp7 = Vector2.TransformCoordinate(cp7, mRotate);
                    cp8 = Vector2.TransformCoordinate(cp8, mRotate);

                    cp9 = Vector2.TransformCoordinate(cp9, mRotate);
                    cp10 = Vector2.TransformCoordinate(cp10, mRotate);
                    cp11 = Vector2.TransformCoordinate(cp11, mRotate);
                    cp12 = Vector2.TransformCoordinate(cp12, mRotate);

                    cp13 = Vector2.TransformCoordinate(cp13, mRotate);
                    cp14 = Vector2.TransformCoordinate(cp14, mRotate);
                    cp15 = Vector2.TransformCoordinate(cp15, mRotate);
                    cp16 = Vector2.TransformCoordinate(cp16, mRotate);
                }
                if (hasLightning)
                {
                    j1 = Vector2.TransformCoordinate(j1, mRotate);
                    j2 = Vector2.TransformCoordinate(j2, mRotate);
                    j3 = Vector2.TransformCoordinate(j3, mRotate);
                    j4 = Vector2.TransformCoordinate(j4, mRotate);
                    j5 = Vector2.TransformCoordinate(j5, mRotate);
                    j6 = Vector2.TransformCoordinate(j6, mRotate);
                }
            }

            Vector2[] triangleOffsets = null;
            if (hasBorder)
            {
                // The last pair fills the strip between the stick's side and the shifted flag
                // fill. The other six pairs surround the outer edges of the stick and flag.
                triangleOffsets = new Vector2[] {
                    cp5, cp10, cp2, cp5, cp2, sp1,
                    cp10, cp11, cp2, cp2, cp11, cp3,
                    cp3, cp11, cp12, cp16, cp3, cp12,
                    cp12, cp7, sp3, cp16, cp12, sp3,
                    sp3, cp7, cp8, sp4, sp3, cp8,
                    cp5, sp4, cp8, cp5, sp1, sp4,
                    cp13, cp1, cp4, cp13, cp4, cp16};
            }
            // 42 vertices when bordered, 0 otherwise.
            int nVerticePerCenterPoint = triangleOffsets != null ? triangleOffsets.Length : 0;

            
            int itere = 0;
            PointFloat p = new PointFloat(0f, 0f);
            for (int i = 0; i < nPointCenter; i++)
            {
                // The same p is overwritten for each center and only supplies the translation.
                p.X = centerPoints[i].X;
                p.Y = centerPoints[i].Y;

                // add the border triangles:
                if (hasBorder)
                {
                    for (int b = 0; b < nVerticePerCenterPoint; b++)
                    {
                        // Border triangles come first for each center, all in the border color.
                        tPoints[itere].Color = borderColors[i];
                        tPoints[itere].X = p.X + triangleOffsets[b].X;
                        tPoints[itere].Y = p.Y + triangleOffsets[b].Y;
                        itere++;
                    }
                }
                // add inside color1 triangles:
                for (int x = 0; x < 6; x++)
                {
                    // The colors of the next six vertices are set first, then the positions are
                    // written while itere advances. The flag fill is the two triangles cp1-cp2-cp3
                    // and cp3-cp4-cp1.
                    tPoints[itere + x].Color = iC1[i];
                }
                tPoints[itere].X = p.X + cp1.X;
                tPoints[itere].Y = p.Y + cp1.Y;
                itere++;
                tPoints[itere].X = p.X + cp2.X;
                tPoints[itere].Y = p.Y + cp2.Y;
                itere++;
                tPoints[itere].X = p.X + cp3.X;
                tPoints[itere].Y = p.Y + cp3.Y;
                itere++;

                tPoints[itere].X = p.X + cp3.X;
                tPoints[itere].Y = p.Y + cp3.Y;
                itere++;
                tPoints[itere].X = p.X + cp4.X;
                tPoints[itere].Y = p.Y + cp4.Y;
                itere++;
                tPoints[itere].X = p.X + cp1.X;
                tPoints[itere].Y = p.Y + cp1.Y;

                itere++;

                // add inside color2 triangles:
                for (int x = 0; x < 6; x++)
                {
                    // Same pattern for the stick in color2: sp1-sp2-sp3 and sp3-sp4-sp1.
                    tPoints[itere + x].Color = iC2[i];
                }
                tPoints[itere].X = p.X + sp1.X;
                tPoints[itere].Y = p.Y + sp1.Y;
                itere++;

                tPoints[itere].X = p.X + sp2.X;
                tPoints[itere].Y = p.Y + sp2.Y;
                itere++;
                tPoints[itere].X = p.X + sp3.X;
                tPoints[itere].Y = p.Y + sp3.Y;

                itere++;

                tPoints[itere].X = p.X + sp3.X;
                tPoints[itere].Y = p.Y + sp3.Y;
                itere++;
                tPoints[itere].X = p.X + sp4.X;
                tPoints[itere].Y = p.Y + sp4.Y;

                itere++;
                tPoints[itere].X = p.X + sp1.X;
                tPoints[itere].Y = p.Y + sp1.Y;

                itere++;

                // add center
                if (hasLightning)
                {
                    for (int x = 0; x < 6; x++)
                    {
                        // The lightning is written last for each center, in color3. itere then
                        // lands exactly on the next center's first slot because the allocation
                        // counted these six vertices.
                        tPoints[itere + x].Color = iC3[i];
                    }
                    tPoints[itere].X = p.X + j1.X;
                    tPoints[itere].Y = p.Y + j1.Y;
                    itere++;

                    tPoints[itere].X = p.X + j2.X;
                    tPoints[itere].Y = p.Y + j2.Y;
                    itere++;
                    tPoints[itere].X = p.X + j3.X;
                    tPoints[itere].Y = p.Y + j3.Y;
                    itere++;


                    tPoints[itere].X = p.X + j4.X;
                    tPoints[itere].Y = p.Y + j4.Y;
                    itere++;
                    tPoints[itere].X = p.X + j5.X;
                    tPoints[itere].Y = p.Y + j5.Y;
                    itere++;
                    tPoints[itere].X = p.X + j6.X;
                    tPoints[itere].Y = p.Y + j6.Y;
                    itere++;
                }
            }
            return tPoints;
        }


        /// <summary>
        /// Exchanges the two variables through a temporary. Both are passed by reference, so it
        /// works for any type.
        /// </summary>
        public static void Swap<T>(ref T t1, ref T t2)
        {
            T tmp = t1;
            t1 = t2;
            t2 = tmp;
        }

        /// <summary>
        /// Calculate the amount of points between given indexes. 
        /// Example: Begin index = 18, End index = 2, Total count = 19, Calculated count = 4.
        /// Example: Begin index = 2, End index = 2, Total count = 19, Calculated count = 1.
        /// </summary>
        public static int CalculateCountBetweenIndexes(int beginIndex, int endIndex, int totalCount)
        {

            // Counts indexes inclusively, walking forward from beginIndex to endIndex and wrapping
            // past totalCount - 1 to 0 when the end comes before the begin. For example, begin 5,
            // end 3 and total 10 give c1 = 5 (indexes 5 to 9), then 5 + 3 + 1 = 9. totalCount
            // matters only in the wrapping case.
            int count = 0;
            if (beginIndex <= endIndex)
            {
                count = (endIndex - beginIndex) + 1;
            }
            else
            {
                int c1 = totalCount - beginIndex;
                count = (c1 + endIndex) + 1;
            }
            return count;
        }

        internal static bool LineIntersection(PointFloat a1, PointFloat a2, PointFloat b1, PointFloat b2, out PointFloat intersection)
        {
            // Treats both inputs as finite segments. It solves a1 + t1 * (a2 - a1) = b1 + t2 * (b2
            // - b1) and accepts only 0 <= t1, t2 <= 1, endpoints included. When false is returned,
            // intersection is left at default(PointFloat).
            intersection = default(PointFloat);

            // Get the segments' parameters.
            float dx12 = a2.X - a1.X;
            float dy12 = a2.Y - a1.Y;
            float dx34 = b2.X - b1.X;
            float dy34 = b2.Y - b1.Y;

            // Solve for t1 and t2
            float denominator = (dy12 * dx34 - dx12 * dy34);
            // A zero denominator covers parallel segments, collinear ones and zero-length ones,
            // and all of them are reported as no intersection.
            if (denominator == 0) // They are parallel.
                        return false;


            // Example: a from (0,0) to (2,2) and b from (0,2) to (2,0) give denominator 2 * 2 - 2
            // * (-2) = 8. Then t1 = (0 + 2 * 2) / 8 = 0.5 and t2 = (0 + (-2) * 2) / -8 = 0.5, so
            // the point is (1,1).
            float t1 = ((a1.X - b1.X) * dy34 + (b1.Y - a1.Y) * dx34) / denominator;
            float t2 = ((b1.X - a1.X) * dy12 + (a1.Y - b1.Y) * dx12) / -denominator;

            if ((t1 >= 0) && (t1 <= 1) && (t2 >= 0) && (t2 <= 1))
            {
                // The point is built from segment a and t1 only. t2 is used just for the range
                // check.
                intersection = new PointFloat(a1.X + t1 * (a2.X - a1.X), a1.Y + t1 * (a2.Y - a1.Y));
                return true;
            }
            return false;
        }
    }


}
