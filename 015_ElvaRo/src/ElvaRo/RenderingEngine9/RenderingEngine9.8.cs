/*
 * Builds Direct3D 9 vertex arrays in triangle-list order (three vertices per triangle) for marker
 * shapes at one or more centre points: triangles, rectangles, four-branch cross-aims, filled
 * ellipses and elliptical rings. Each builder first works out corner offsets once, by rotating,
 * scaling and then rotating by the marker angle a unit vector, and then adds those offsets to
 * every centre point. Solid or linear fills become a few flat triangles with a colour chosen per
 * corner, while other fills fan out from the centre, which takes the first colour, to edges that
 * take the second. The multi-point builders give each centre point its own fixed-size slice of the
 * output, so Parallel.For can fill the slices at the same time.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using System;
using System.Threading.Tasks;
using SharpDX.Direct3D9;

namespace ElvaRo.RenderingEngine9
{
    partial class RenderingEngine9 : RenderingEngineBase
    {


      
          
            #region Triangulation

      
            
            /// <summary>
            /// Turns each centre point into triangle-list vertices using the three corner offsets
            /// in aSectorVectors, which must hold at least three entries. It reads colours per
            /// point from color1 and color2 by point index. The result holds 3 vertices per point
            /// for solid or linear fills, or when the two colours convert to the same int, and 9
            /// vertices per point otherwise.
            /// </summary>
            FastColored2DVertexDirectX[] TriangulateTriangleListInner(PointFloat[] centerPoints, Shape shape, TextureUVBase texture, bool antialiasing, float width, float height, float borderWidth, float angle, Vector2[] aSectorVectors, ArgbColorArray color1, ArgbColorArray color2, GradientFillPoint gradientFill, Direction gradientDirection )
            {
                int branchCountTriangle = 3;
                int pointCount = centerPoints.Length;
                FastColored2DVertexDirectX[] aPrimitiveVertices = null;
                int vertexCount = 0;
                // One flat triangle per point is enough when its colours vary only from corner to
                // corner; any other fill takes the three-triangle fan in the else branch.
                if (gradientFill == GradientFillPoint.Linear || gradientFill == GradientFillPoint.Solid || (int)color1 == (int)color2)
                {
                    ArgbColorArray colorLeftTop = color1;
                    ArgbColorArray colorRightBottom = color2;
                    // A vertical linear gradient is drawn here with a single colour, the same as
                    // Solid, because both corner colours become color1.
                    if (((gradientFill == GradientFillPoint.Linear) && (gradientDirection == Direction.Vertical)) ||
                        gradientFill == GradientFillPoint.Solid)
                    {
                        colorRightBottom = colorLeftTop;
                    }

                    // This default ordering (corner 0 gets the first colour, corners 1 and 2 get
                    // the second) applies to Down, to Vertical, and to any direction not tested
                    // below.
                    ArgbColorArray colorDraw1 = colorLeftTop;
                    ArgbColorArray colorDraw2 = colorRightBottom;
                    ArgbColorArray colorDraw3 = colorRightBottom;

                    // Each direction only changes which corners get which colour: Up reverses the
                    // default, Right and Horizontal give corners 0 and 2 the first colour, and
                    // Left gives corners 0 and 1 the first colour.
                    if (gradientDirection == Direction.Up)
                    {
                        colorDraw1 = colorRightBottom;
                        colorDraw2 = colorLeftTop;
                        colorDraw3 = colorLeftTop;
                    }
                    else if (gradientDirection == Direction.Right || gradientDirection == Direction.Horizontal)
                    {
                        colorDraw1 = colorLeftTop;
                        colorDraw2 = colorRightBottom;
                        colorDraw3 = colorLeftTop;
                    }
                    else if (gradientDirection == Direction.Left)
                    {
                        colorDraw1 = colorLeftTop;
                        colorDraw2 = colorLeftTop;
                        colorDraw3 = colorRightBottom;
                    }

                    // Point i owns vertices 3*i to 3*i+2, and vertexCount advances in step with
                    // that layout.
                    aPrimitiveVertices = new FastColored2DVertexDirectX[pointCount * 3];
                    for (int iCenterPoint = 0; iCenterPoint < pointCount; iCenterPoint++)
                    {
                        aPrimitiveVertices[vertexCount].X = centerPoints[iCenterPoint].X + aSectorVectors[0].X;
                        aPrimitiveVertices[vertexCount].Y = centerPoints[iCenterPoint].Y + aSectorVectors[0].Y;
                        aPrimitiveVertices[vertexCount].Color = colorDraw1[iCenterPoint];
                        vertexCount++;

                        aPrimitiveVertices[vertexCount].X = centerPoints[iCenterPoint].X + aSectorVectors[1].X;
                        aPrimitiveVertices[vertexCount].Y = centerPoints[iCenterPoint].Y + aSectorVectors[1].Y;
                        aPrimitiveVertices[vertexCount].Color = colorDraw2[iCenterPoint];
                        vertexCount++;

                        aPrimitiveVertices[vertexCount].X = centerPoints[iCenterPoint].X + aSectorVectors[2].X;
                        aPrimitiveVertices[vertexCount].Y = centerPoints[iCenterPoint].Y + aSectorVectors[2].Y;
                        aPrimitiveVertices[vertexCount].Color = colorDraw3[iCenterPoint];
                        vertexCount++;
                    }
                }
                else
                {
                    // Radial-style fill: each point becomes three triangles that share the centre
                    // vertex, with color1 at the centre and color2 at the corners, so the colour
                    // blends outward.
                    ArgbColorArray aiColorCenter = color1;
                    ArgbColorArray aiColorEdge = color2;

                    // 3 branches times 3 vertices, so 9 vertices per point; for example, 2 points
                    // give 18 vertices.
                    aPrimitiveVertices = new FastColored2DVertexDirectX[pointCount * branchCountTriangle * 3];
                    for (int iCenterPoint = 0; iCenterPoint < pointCount; iCenterPoint++)
                    {
                        // Triangle i runs from the centre to corner i and then to the next corner,
                        // so together the triangles cover the whole shape.
                        for (int i = 0; i < branchCountTriangle; i++)
                        {
                            aPrimitiveVertices[vertexCount].X = centerPoints[iCenterPoint].X;
                            aPrimitiveVertices[vertexCount].Y = centerPoints[iCenterPoint].Y;
                            aPrimitiveVertices[vertexCount].Color = aiColorCenter[iCenterPoint];
                            vertexCount++;

                            aPrimitiveVertices[vertexCount].X = centerPoints[iCenterPoint].X + aSectorVectors[i].X;
                            aPrimitiveVertices[vertexCount].Y = centerPoints[iCenterPoint].Y + aSectorVectors[i].Y;
                            aPrimitiveVertices[vertexCount].Color = aiColorEdge[iCenterPoint];
                            vertexCount++;

                            // After the last corner the index wraps to 0; without this the third
                            // triangle would read past the three corner offsets.
                            int iVectorIndex = i + 1;
                            if (i == branchCountTriangle - 1)
                                iVectorIndex = 0;

                            aPrimitiveVertices[vertexCount].X = centerPoints[iCenterPoint].X + aSectorVectors[iVectorIndex].X;
                            aPrimitiveVertices[vertexCount].Y = centerPoints[iCenterPoint].Y + aSectorVectors[iVectorIndex].Y;
                            aPrimitiveVertices[vertexCount].Color = aiColorEdge[iCenterPoint];
                            vertexCount++;
                        }
                    }
                }
                return aPrimitiveVertices;

            }

            /// <summary>
            /// Works out the three corner offsets of an equilateral-style triangle sized by width
            /// and height and turned by angle in degrees, then hands them to
            /// TriangulateTriangleListInner, which applies them to every centre point.
            /// </summary>
            FastColored2DVertexDirectX[] TriangulateTriangleList(PointFloat[] centerPoints, Shape shape, TextureUVBase texture, bool antialiasing, float width, float height, float borderWidth, float angle, ArgbColorArray color1, ArgbColorArray color2, GradientFillPoint gradientFill, Direction gradientDirection)
            {
                int branchCountTriangle = 3;

                // The start vector points along negative Y, so corner 0 lies on that axis before
                // the marker rotation.
                Vector2 vec = new Vector2(0.0F, -1.0F);
                // Scale factor 1/(PI/2) = 2/PI, about 0.6366; with width = height = 30 each corner
                // lies about 19.1 units from the centre.
                float iSizeMultiplier = (float)(1 / (Math.PI / 2));
                // The Z scale of zero does not matter here, because only the X and Y of each
                // transformed 2D vector are used.
                Matrix matrixSize = Matrix.Scaling(width * iSizeMultiplier, height * iSizeMultiplier, 0.0F);
                // The angle is given in degrees; it is negated and converted to radians, so 90
                // becomes -PI/2.
                Matrix matrixRotation = Matrix.RotationZ(-angle * (float)Math.PI / 180);
                Vector2[] aSectorVectors = new Vector2[branchCountTriangle];

                for (int i = 0; i < branchCountTriangle; i++)
                {
                    // Corner i sits at i * 120 degrees from the start vector, so the first
                    // corner (0 degrees) lies on the start direction. Each corner is rotated on
                    // the unit vector first, then scaled, then rotated by the marker angle.
                    aSectorVectors[i] = Vector2.TransformCoordinate(vec, Matrix.RotationZ(i * 2 * (float)Math.PI / branchCountTriangle));
                    // SharpDX multiplies row vectors, so matrixSize * matrixRotation scales first
                    // and rotates second. With width = height = 30, corner 1 starts at (0.866,
                    // 0.5) after its 120-degree turn and becomes about (16.5, 9.55) before the
                    // angle rotation.
                    aSectorVectors[i] = Vector2.TransformCoordinate(aSectorVectors[i], matrixSize * matrixRotation);
                }

                // The shape, texture, antialiasing, size, border and angle arguments are passed
                // through unchanged; the geometry is already contained in aSectorVectors.
                return TriangulateTriangleListInner(centerPoints, shape, texture, antialiasing, width, height, borderWidth, angle, aSectorVectors, color1, color2, gradientFill, gradientDirection);


            }

      
            /// <summary>
            /// Builds the vertices for a single rectangle at centerPoint from four caller-supplied
            /// corner offsets in aSectorVectors, which must hold at least four entries. It returns
            /// 6 vertices (two triangles) for solid or linear fills or equal colours, and 12
            /// vertices (a four-triangle fan) otherwise.
            /// </summary>
            FastColored2DVertexDirectX[] TriangulateRectListInner(ElvaRo.RenderingDefinitions.PointFloat centerPoint, ElvaRo.RenderingDefinitions.Shape shape, ElvaRo.RenderingEngine.TextureUVBase texture, bool antialiasing, float width, float height, float borderWidth, float angle, Vector2[] aSectorVectors, int color1, int color2, GradientFillPoint newFillPoint, ElvaRo.RenderingDefinitions.Direction gradientDirection)
            {
                int _color1 = color1;
                int _color2 = color2;
                // Only one point is handled here, so the fan branch below produces 1 * 4 * 3 = 12
                // vertices.
                int pointCount = 1;
                int branchCountRect = 4;
                FastColored2DVertexDirectX[] aPrimitiveVertices = null;

                // Solid fills and vertical linear gradients collapse to color1 before any corner
                // colours are chosen, which makes all six vertices the same colour.
                if ((newFillPoint == GradientFillPoint.Linear && gradientDirection == Direction.Vertical) || newFillPoint == GradientFillPoint.Solid)
                {
                    _color2 = _color1;
                }

                // This condition compares the original color1 and color2, not the collapsed
                // values, so equal input colours also take the two-triangle path.
                if (newFillPoint == GradientFillPoint.Linear || newFillPoint == GradientFillPoint.Solid || color1 == color2)
                {
                    // The four draw colours map to corners: _color1Draw goes to corner 3,
                    // _color3Draw to corner 0, _color2Draw to corner 2 and _color4Draw to corner
                    // 1. The direction branches below therefore decide which pair of corners gets
                    // each colour.
                    int _color1Draw = _color1;
                    int _color2Draw = _color2;
                    int _color3Draw = _color1;
                    int _color4Draw = _color2;

                    // For Down or Vertical, corners 3 and 0 get the first colour and corners 2 and
                    // 1 get the second; Up swaps the two colours.
                    if (gradientDirection == Direction.Down || gradientDirection == Direction.Vertical )
                    {
                        _color1Draw = _color1;
                        _color2Draw = _color2;
                        _color3Draw = _color1;
                        _color4Draw = _color2;
                    }
                    else
                        if (gradientDirection == Direction.Up)
                    {
                        _color1Draw = _color2;
                        _color2Draw = _color1;
                        _color3Draw = _color2;
                        _color4Draw = _color1;
                    }
                    else
                        if (gradientDirection == Direction.Right || gradientDirection == Direction.Horizontal)
                    {
                        // For Right or Horizontal, corners 3 and 2 get the first colour and
                        // corners 0 and 1 get the second; Left swaps the two colours.
                        _color1Draw = _color1;
                        _color2Draw = _color1;
                        _color3Draw = _color2;
                        _color4Draw = _color2;
                    }
                    else if (gradientDirection == Direction.Left)
                    {
                        _color1Draw = _color2;
                        _color2Draw = _color2;
                        _color3Draw = _color1;
                        _color4Draw = _color1;
                    }

                    // The rectangle is split along the diagonal from corner 0 to corner 2 into
                    // triangles (3, 0, 2) and (0, 1, 2).
                    float iVector1X = aSectorVectors[3].X;
                    float iVector2X = aSectorVectors[0].X;
                    float iVector3X = aSectorVectors[2].X;

                    float iVector1Y = aSectorVectors[3].Y;
                    float iVector2Y = aSectorVectors[0].Y;
                    float iVector3Y = aSectorVectors[2].Y;


                    float iVector4X = aSectorVectors[0].X;
                    float iVector5X = aSectorVectors[1].X;
                    float iVector6X = aSectorVectors[2].X;

                    float iVector4Y = aSectorVectors[0].Y;
                    float iVector5Y = aSectorVectors[1].Y;
                    float iVector6Y = aSectorVectors[2].Y;

                    int iVectorsPerBranch = 2;
                    int iVectorsPerTripple = 3;
                    int iVectorsPerPoint = iVectorsPerTripple * iVectorsPerBranch;
                    int iPrimitiveVertexCount = iVectorsPerBranch * iVectorsPerTripple;

                    // Two triangles of three vertices each give exactly 6 entries.
                    aPrimitiveVertices = new FastColored2DVertexDirectX[iPrimitiveVertexCount];
                    int iVertexCount = 0;
                    // Corners 0 and 2 appear in both triangles and get the same colour each time
                    // (_color3Draw and _color2Draw), so the gradient has no seam along the shared
                    // diagonal.
                    aPrimitiveVertices[iVertexCount].X = centerPoint.X + iVector1X;
                    aPrimitiveVertices[iVertexCount].Y = centerPoint.Y + iVector1Y;
                    aPrimitiveVertices[iVertexCount].Color = _color1Draw;
                    iVertexCount++;

                    aPrimitiveVertices[iVertexCount].X = centerPoint.X + iVector2X;
                    aPrimitiveVertices[iVertexCount].Y = centerPoint.Y + iVector2Y;
                    aPrimitiveVertices[iVertexCount].Color = _color3Draw;
                    iVertexCount++;

                    aPrimitiveVertices[iVertexCount].X = centerPoint.X + iVector3X;
                    aPrimitiveVertices[iVertexCount].Y = centerPoint.Y + iVector3Y;
                    aPrimitiveVertices[iVertexCount].Color = _color2Draw;
                    iVertexCount++;

                    aPrimitiveVertices[iVertexCount].X = centerPoint.X + iVector4X;
                    aPrimitiveVertices[iVertexCount].Y = centerPoint.Y + iVector4Y;
                    aPrimitiveVertices[iVertexCount].Color = _color3Draw;
                    iVertexCount++;

                    aPrimitiveVertices[iVertexCount].X = centerPoint.X + iVector5X;
                    aPrimitiveVertices[iVertexCount].Y = centerPoint.Y + iVector5Y;
                    aPrimitiveVertices[iVertexCount].Color = _color4Draw;
                    iVertexCount++;

                    aPrimitiveVertices[iVertexCount].X = centerPoint.X + iVector6X;
                    aPrimitiveVertices[iVertexCount].Y = centerPoint.Y + iVector6Y;
                    aPrimitiveVertices[iVertexCount].Color = _color2Draw;
                    iVertexCount++;


                }
                else
                {
                    // Fan path: four triangles from the centre, with _color1 at the centre and
                    // _color2 at the corners. _color2 is still the caller's color2 here, because
                    // the collapse above only applies to fills that take the other branch.
                    int iPrimitiveVertexCount = pointCount * branchCountRect * 3;
                    aPrimitiveVertices = new FastColored2DVertexDirectX[iPrimitiveVertexCount];
                    int iVertexCount = 0;
                    for (int i = 0; i < branchCountRect; i++)
                    {
                        aPrimitiveVertices[iVertexCount].X = centerPoint.X;
                        aPrimitiveVertices[iVertexCount].Y = centerPoint.Y;
                        aPrimitiveVertices[iVertexCount].Color = _color1;
                        iVertexCount++;

                        aPrimitiveVertices[iVertexCount].X = centerPoint.X + aSectorVectors[i].X;
                        aPrimitiveVertices[iVertexCount].Y = centerPoint.Y + aSectorVectors[i].Y;
                        aPrimitiveVertices[iVertexCount].Color = _color2;
                        iVertexCount++;

                        // After corner 3 the index wraps back to corner 0, so the last triangle
                        // closes the fan.
                        int iVectorIndex = i + 1;
                        if (i == branchCountRect - 1)
                            iVectorIndex = 0;

                        aPrimitiveVertices[iVertexCount].X = centerPoint.X + aSectorVectors[iVectorIndex].X;
                        aPrimitiveVertices[iVertexCount].Y = centerPoint.Y + aSectorVectors[iVectorIndex].Y;
                        aPrimitiveVertices[iVertexCount].Color = _color2;
                        iVertexCount++;
                    }
                }
                return aPrimitiveVertices;
            }



            /// <summary>
            /// Builds a four-branch cross-aim marker at each centre point: four narrow triangles
            /// whose tips meet at the centre. When borderWidth is positive, it also adds a border
            /// band beyond the outer edge of each branch, written to the buffer before that point's
            /// fill triangles.
            /// </summary>
            FastColored2DVertexDirectX[] TriangulateCrossAimList(PointFloat[] centerPoints, Shape shape, TextureUVBase texture, bool antialiasing, float width, float height, float borderWidth, ArgbColorArray colorBorder, float angle, ArgbColorArray color1, ArgbColorArray color2, GradientFillPoint gradientFill)
            {
                ArgbColorArray aiColorCenter = color1;
                ArgbColorArray aiColorEdge = color2;

                // With a Solid fill the tips take the centre colour, so each branch is flat;
                // otherwise the branch blends from color1 at the centre to color2 at its outer
                // edge.
                if (gradientFill == GradientFillPoint.Solid)
                    aiColorEdge = aiColorCenter;
                
                ArgbColorArray aiColorBorder = colorBorder;

                int pointCount = centerPoints.Length;


                FastColored2DVertexDirectX[] aPrimitiveVertices = null;

                int iVectorsPerBranch = 3;
                int iBranchCount = 4;

                // The border width is taken relative to half the height, as a fraction; for
                // example, borderWidth 2 and height 20 give 0.2, so the border corners sit 20%
                // farther out than the branch corners.
                float iBorderThickness = (borderWidth/height)*2;

                bool bDrawBorder = false;
                if (borderWidth > 0)
                    bDrawBorder = true;


                // Unit branch shape: a tip at the origin and an outer edge from (-0.35, -1) to
                // (0.35, -1), which is 0.7 units wide.
                Vector2[] aVectorCrossAimSource = new Vector2[iVectorsPerBranch];
                aVectorCrossAimSource[0].X = 0;
                aVectorCrossAimSource[0].Y = 0;

                aVectorCrossAimSource[1].X = -(float)(7f / 20);
                aVectorCrossAimSource[1].Y = -1;

                aVectorCrossAimSource[2].X = (float)(7f / 20);
                aVectorCrossAimSource[2].Y = -1;



                // Scaling by half the width and height makes a branch that points along Y reach
                // height/2 from the centre before the marker rotation.
                Matrix SizeMatrix = Matrix.Scaling(width / 2, height / 2, 0);
                Matrix RotationMatrix = Matrix.Identity;
                Matrix TotalRotationMatrix = Matrix.RotationZ(-angle * (float)Math.PI / 180);


                Vector2[] aVectorsAim = new Vector2[iBranchCount * iVectorsPerBranch];
                float iRotationAngle = (float)(2 * Math.PI / iBranchCount);
                // Branch i is turned by i * 90 degrees; RotationMatrix is updated at the end of
                // each pass, so branch 0 uses the identity matrix.
                for (int i = 0; i < iBranchCount; i++)
                {
                    aVectorsAim[(i) * iVectorsPerBranch] = aVectorCrossAimSource[0];
                    aVectorsAim[(i) * iVectorsPerBranch + 1] = aVectorCrossAimSource[1];
                    aVectorsAim[(i) * iVectorsPerBranch + 2] = aVectorCrossAimSource[2];


                    // Per-branch rotation comes before the non-uniform scaling, so when width
                    // differs from height the sideways branches are stretched to width/2, not
                    // height/2.
                    aVectorsAim[(i) * iVectorsPerBranch] = Vector2.TransformCoordinate(aVectorsAim[(i) * iVectorsPerBranch], RotationMatrix * SizeMatrix * TotalRotationMatrix);
                    aVectorsAim[(i) * iVectorsPerBranch + 1] = Vector2.TransformCoordinate(aVectorsAim[(i) * iVectorsPerBranch + 1], RotationMatrix * SizeMatrix * TotalRotationMatrix);
                    aVectorsAim[(i) * iVectorsPerBranch + 2] = Vector2.TransformCoordinate(aVectorsAim[(i) * iVectorsPerBranch + 2], RotationMatrix * SizeMatrix * TotalRotationMatrix);
                    RotationMatrix = Matrix.RotationZ((i + 1) * iRotationAngle);
                }
                Vector2[] aVectorsBorder = null;

                // Only the two outer corners of each branch are recomputed for the border, with
                // the enlarged scale and the same per-branch and marker rotations.
                if (bDrawBorder == true)
                {
                    Matrix SizeMatrixBorder = Matrix.Scaling((width / 2) * (1 + iBorderThickness), (height / 2) * (1 + iBorderThickness), 0);
                    int iVectorsPerBorderBranch = iVectorsPerBranch - 1;
                    aVectorsBorder = new Vector2[iBranchCount * iVectorsPerBorderBranch];
                    // RotationMatrix is reset here because the loop above left it at the rotation
                    // for a fifth branch.
                    RotationMatrix = Matrix.Identity;
                    for (int i = 0; i < iBranchCount; i++)
                    {
                        aVectorsBorder[(i) * iVectorsPerBorderBranch] = aVectorCrossAimSource[1];
                        aVectorsBorder[(i) * iVectorsPerBorderBranch + 1] = aVectorCrossAimSource[2];

                        aVectorsBorder[(i) * iVectorsPerBorderBranch] = Vector2.TransformCoordinate(aVectorsBorder[(i) * iVectorsPerBorderBranch], RotationMatrix * SizeMatrixBorder * TotalRotationMatrix);
                        aVectorsBorder[(i) * iVectorsPerBorderBranch + 1] = Vector2.TransformCoordinate(aVectorsBorder[(i) * iVectorsPerBorderBranch + 1], RotationMatrix * SizeMatrixBorder * TotalRotationMatrix);
                        RotationMatrix = Matrix.RotationZ((i + 1) * iRotationAngle);
                    }
                }



                // Per point there are 4 branches * 3 = 12 fill vertices, plus 4 * 2 * 3 = 24
                // border vertices when a border is drawn, so 36 in total.
                int vertexCount = iBranchCount * 3;
                if (bDrawBorder == true) vertexCount += iBranchCount * 2 * 3;

                aPrimitiveVertices = new FastColored2DVertexDirectX[vertexCount * pointCount];

                // centerPoints must not be empty: with zero points this division throws
                // DivideByZeroException.
                int iVertexCountPerPoint = aPrimitiveVertices.Length / pointCount;


                // Each iteration writes only its own slice, from iCenterPoint *
                // iVertexCountPerPoint up to the next slice, so the parallel writes never overlap.
                Parallel.For(0, pointCount, SM.DefaultParallelOptions, iCenterPoint =>
                {
                    int iVertexStart = iCenterPoint * iVertexCountPerPoint;
                    int iVertexIndex = iVertexStart;

                    // Border triangles are placed before the fill triangles of the same point, so
                    // in draw order the fill is drawn over them.
                    if (bDrawBorder == true)
                    {
                        // iVectorIndexAim starts at 1 to point at the first outer corner of branch
                        // 0 in aVectorsAim, and moves 3 per branch; iVectorIndexBorder moves 2 per
                        // branch.
                        int iVectorIndexAim = 1;
                        int iVectorIndexBorder = 0;
                        for (int i = 0; i < iBranchCount; i++)
                        {
                            // First border triangle: both enlarged corners and the branch's right
                            // outer corner.
                            aPrimitiveVertices[iVertexIndex].X = centerPoints[iCenterPoint].X + aVectorsBorder[iVectorIndexBorder].X;
                            aPrimitiveVertices[iVertexIndex].Y = centerPoints[iCenterPoint].Y + aVectorsBorder[iVectorIndexBorder].Y;
                            aPrimitiveVertices[iVertexIndex].Color = aiColorBorder[iCenterPoint];
                            iVertexIndex++;

                            aPrimitiveVertices[iVertexIndex].X = centerPoints[iCenterPoint].X + aVectorsBorder[iVectorIndexBorder+1].X;
                            aPrimitiveVertices[iVertexIndex].Y = centerPoints[iCenterPoint].Y + aVectorsBorder[iVectorIndexBorder+1].Y;
                            aPrimitiveVertices[iVertexIndex].Color = aiColorBorder[iCenterPoint];
                            iVertexIndex++;

                            aPrimitiveVertices[iVertexIndex].X = centerPoints[iCenterPoint].X + aVectorsAim[iVectorIndexAim + 1].X;
                            aPrimitiveVertices[iVertexIndex].Y = centerPoints[iCenterPoint].Y + aVectorsAim[iVectorIndexAim + 1].Y;
                            aPrimitiveVertices[iVertexIndex].Color = aiColorBorder[iCenterPoint];
                            iVertexIndex++;


                            // Second border triangle: the first enlarged corner, the right outer
                            // corner and the left outer corner. Together with the first triangle
                            // it fills the band between the branch's outer edge and its enlarged
                            // copy.
                            aPrimitiveVertices[iVertexIndex].X = centerPoints[iCenterPoint].X + aVectorsBorder[iVectorIndexBorder].X;
                            aPrimitiveVertices[iVertexIndex].Y = centerPoints[iCenterPoint].Y + aVectorsBorder[iVectorIndexBorder].Y;
                            aPrimitiveVertices[iVertexIndex].Color = aiColorBorder[iCenterPoint];
                            iVertexIndex++;

                            aPrimitiveVertices[iVertexIndex].X = centerPoints[iCenterPoint].X + aVectorsAim[iVectorIndexAim + 1].X;
                            aPrimitiveVertices[iVertexIndex].Y = centerPoints[iCenterPoint].Y + aVectorsAim[iVectorIndexAim + 1].Y;
                            aPrimitiveVertices[iVertexIndex].Color = aiColorBorder[iCenterPoint];
                            iVertexIndex++;

                            aPrimitiveVertices[iVertexIndex].X = centerPoints[iCenterPoint].X + aVectorsAim[iVectorIndexAim].X;
                            aPrimitiveVertices[iVertexIndex].Y = centerPoints[iCenterPoint].Y + aVectorsAim[iVectorIndexAim].Y;
                            aPrimitiveVertices[iVertexIndex].Color = aiColorBorder[iCenterPoint];
                            iVertexIndex++;

                            iVectorIndexBorder += 2;
                            iVectorIndexAim += 3;
                        }

                    }


                    // Fill triangles: the tip gets the centre colour and both outer corners get
                    // the edge colour.
                    for (int i = 0; i < iBranchCount; i++)
                    {

                        aPrimitiveVertices[iVertexIndex].X = centerPoints[iCenterPoint].X + aVectorsAim[(i) * iVectorsPerBranch].X;
                        aPrimitiveVertices[iVertexIndex].Y = centerPoints[iCenterPoint].Y + aVectorsAim[(i) * iVectorsPerBranch].Y;
                        aPrimitiveVertices[iVertexIndex].Color = aiColorCenter[iCenterPoint];
                        iVertexIndex++;


                        aPrimitiveVertices[iVertexIndex].X = centerPoints[iCenterPoint].X + aVectorsAim[(i) * iVectorsPerBranch + 1].X;
                        aPrimitiveVertices[iVertexIndex].Y = centerPoints[iCenterPoint].Y + aVectorsAim[(i) * iVectorsPerBranch + 1].Y;
                        aPrimitiveVertices[iVertexIndex].Color = aiColorEdge[iCenterPoint];
                        iVertexIndex++;

                        aPrimitiveVertices[iVertexIndex].X = centerPoints[iCenterPoint].X + aVectorsAim[(i) * iVectorsPerBranch + 2].X;
                        aPrimitiveVertices[iVertexIndex].Y = centerPoints[iCenterPoint].Y + aVectorsAim[(i) * iVectorsPerBranch + 2].Y;
                        aPrimitiveVertices[iVertexIndex].Color = aiColorEdge[iCenterPoint];
                        iVertexIndex++;
                    }
                });
                return aPrimitiveVertices;
            }


            #region TriangulateSector
            /// <summary>
            /// Builds an elliptical ring at each centre point, made of quads between an inner
            /// ellipse (pointShapeWidth by pointShapeHeight) and an outer ellipse (width by
            /// height), all in color1. The inner-ellipse offsets are returned through edgePoints.
            /// </summary>
            internal static FastColored2DVertexDirectX[] TriangulateSector(PointFloat[] centerPoints, float pointShapeWidth, float pointShapeHeight, float width, float height, float angle, ArgbColorArray color1, out Vector2[] edgePoints)
            {
                // More sectors for larger shapes: width 40 and height 60 give sqrt(100) = 10, so 4
                // + 20 = 24 sectors. The cast truncates, so a sum of 99 gives 4 + 2 * 9 = 22.
                int iSectorCount = 4 + 2 * (int)Math.Sqrt(height + width);
                ArgbColorArray aiColorEdge = color1;
                FastColored2DVertexDirectX[] aPrimitiveVertices = null;

                Vector2 vec = new Vector2(1, 0);
                // The inner and outer ellipses share the same sector directions, so inner point i
                // and outer point i lie on the same ray from the centre.
                Matrix innerSizeMatrix = Matrix.Scaling(pointShapeWidth / 2, pointShapeHeight / 2, 0);
                Matrix sizeMatrix = Matrix.Scaling(width / 2, height / 2, 0);
                Matrix RotationMatrix = Matrix.Identity;
                Matrix TotalRotationMatrix = Matrix.RotationZ(-angle * (float)Math.PI / 180);
                Vector2[] aSectorVectorsOuter = new Vector2[iSectorCount];
                Vector2[] aSectorVectorsInner = new Vector2[iSectorCount];
                for (int i = 0; i < iSectorCount; i++)
                {

                    aSectorVectorsInner[i] = Vector2.TransformCoordinate(vec, RotationMatrix * innerSizeMatrix * TotalRotationMatrix);
                    aSectorVectorsOuter[i] = Vector2.TransformCoordinate(vec, RotationMatrix * sizeMatrix * TotalRotationMatrix);


                    // The rotation for the next sector is computed at the end of the pass, so
                    // sector 0 lies along the marker-rotated X axis.
                    RotationMatrix = Matrix.RotationZ((i + 1) * 2 * (float)Math.PI / iSectorCount);
                }

                // edgePoints refers to the same inner-offset array used below; the offsets are
                // relative to the centre and do not include any centre point.
                edgePoints = aSectorVectorsInner;

                int pointCount = centerPoints.Length;


                // Each sector is a quad of two triangles, so 6 vertices per sector per point; for
                // example, 24 sectors and 3 points give 432 vertices.
                int vertexCount = pointCount * iSectorCount * 3 * 2;
                aPrimitiveVertices = new FastColored2DVertexDirectX[vertexCount];

                // centerPoints must not be empty: with zero points this division throws
                // DivideByZeroException.
                int iVertexCountPerPoint = aPrimitiveVertices.Length / pointCount;



                // Fills one point's slice; the same delegate serves both the parallel path and the
                // serial path below.
                Action<int> createVertices = (iCenter) =>
                {
                    int iVertexIndex = iCenter * iVertexCountPerPoint;
                    for (int i = 0; i < iSectorCount; i++)
                    {
                        PointFloat centerPoint = centerPoints[iCenter];
                        // The last sector wraps to index 0 so the ring closes.
                        int iVectorIndex = i + 1;

                        if (i == iSectorCount - 1)
                            iVectorIndex = 0;

                        // First triangle of the sector quad: inner i, outer i, inner i+1.
                        aPrimitiveVertices[iVertexIndex].X = centerPoint.X + aSectorVectorsInner[i].X;
                        aPrimitiveVertices[iVertexIndex].Y = centerPoint.Y + aSectorVectorsInner[i].Y;
                        // iVertexIndex / iVertexCountPerPoint always equals iCenter, because
                        // iVertexIndex stays inside this point's slice.
                        aPrimitiveVertices[iVertexIndex].Color = aiColorEdge[iVertexIndex / iVertexCountPerPoint];
                        iVertexIndex++;

                        aPrimitiveVertices[iVertexIndex].X = centerPoint.X + aSectorVectorsOuter[i].X;
                        aPrimitiveVertices[iVertexIndex].Y = centerPoint.Y + aSectorVectorsOuter[i].Y;
                        aPrimitiveVertices[iVertexIndex].Color = aiColorEdge[iVertexIndex / iVertexCountPerPoint];
                        iVertexIndex++;

                        aPrimitiveVertices[iVertexIndex].X = centerPoint.X + aSectorVectorsInner[iVectorIndex].X;
                        aPrimitiveVertices[iVertexIndex].Y = centerPoint.Y + aSectorVectorsInner[iVectorIndex].Y;
                        aPrimitiveVertices[iVertexIndex].Color = aiColorEdge[iVertexIndex / iVertexCountPerPoint];
                        iVertexIndex++;

                        // Second triangle: outer i, outer i+1, inner i+1. The two triangles share
                        // the edge from outer i to inner i+1.
                        aPrimitiveVertices[iVertexIndex].X = centerPoint.X + aSectorVectorsOuter[i].X;
                        aPrimitiveVertices[iVertexIndex].Y = centerPoint.Y + aSectorVectorsOuter[i].Y;
                        aPrimitiveVertices[iVertexIndex].Color = aiColorEdge[iVertexIndex / iVertexCountPerPoint];
                        iVertexIndex++;

                        aPrimitiveVertices[iVertexIndex].X = centerPoint.X + aSectorVectorsOuter[iVectorIndex].X;
                        aPrimitiveVertices[iVertexIndex].Y = centerPoint.Y + aSectorVectorsOuter[iVectorIndex].Y;
                        aPrimitiveVertices[iVertexIndex].Color = aiColorEdge[iVertexIndex / iVertexCountPerPoint];
                        iVertexIndex++;

                        aPrimitiveVertices[iVertexIndex].X = centerPoint.X + aSectorVectorsInner[iVectorIndex].X;
                        aPrimitiveVertices[iVertexIndex].Y = centerPoint.Y + aSectorVectorsInner[iVectorIndex].Y;
                        aPrimitiveVertices[iVertexIndex].Color = aiColorEdge[iVertexIndex / iVertexCountPerPoint];
                        iVertexIndex++;

                    }

                };

                // Only two or more points are handed to Parallel.For; a single point is built on
                // the calling thread.
                if (1 < pointCount)
                {
                    Parallel.For(0, pointCount, SM.DefaultParallelOptions, iCenter =>
                    {
                        createVertices(iCenter);
                    });
                }
                else
                {
                    for (int iCenter = 0; iCenter < pointCount; iCenter++)
                        createVertices(iCenter);
                }
                return aPrimitiveVertices;

            }
            #endregion


            /// <summary>
            /// Builds a filled ellipse at each centre point as a fan of iSectorCount triangles. The
            /// centre vertex takes color1 and the rim takes color2, or color1 when the fill is
            /// Solid.
            /// </summary>
            FastColored2DVertexDirectX[] TriangulateCircleList(PointFloat[] centerPoints, Shape shape, TextureUVBase texture, bool antialiasing, float width, float height, float borderWidth, float angle, ArgbColorArray color1, ArgbColorArray color2, GradientFillPoint gradientFillPoint)
            {
                // Uses the same sector-count rule as TriangulateSector, so a ring and a disc of
                // the same size have matching rim points.
                int iSectorCount = 4 + 2 * (int)Math.Sqrt(height + width);
                ArgbColorArray aiColorCenter = color1;
                ArgbColorArray aiColorEdge = color2;

                if (gradientFillPoint == GradientFillPoint.Solid)
                    aiColorEdge = aiColorCenter;

                int pointCount = centerPoints.Length;


                FastColored2DVertexDirectX[] aPrimitiveVertices = null;

                Vector2 vec = new Vector2(1, 0);
                Matrix sizeMatrix = Matrix.Scaling(width / 2, height / 2, 0);
                Matrix RotationMatrix = Matrix.Identity;
                Matrix TotalRotationMatrix = Matrix.RotationZ(-angle * (float)Math.PI / 180);
                Vector2[] aSectorVectors = new Vector2[iSectorCount];
                for (int i = 0; i < iSectorCount; i++)
                {
                    // The unit vector is rotated first, then scaled to the half-axes, then turned
                    // by the marker angle, which gives an ellipse whose axes follow the marker
                    // angle.
                    aSectorVectors[i] = Vector2.TransformCoordinate(vec, RotationMatrix * sizeMatrix * TotalRotationMatrix);
                    RotationMatrix = Matrix.RotationZ((i + 1) * 2 * (float)Math.PI / iSectorCount);
                }

                // Each sector is one triangle, so 3 vertices per sector per point.
                int vertexCount = pointCount * iSectorCount * 3;
                aPrimitiveVertices = new FastColored2DVertexDirectX[vertexCount];

                int iVertexCountPerPoint = aPrimitiveVertices.Length / pointCount;


                // Each parallel iteration fills only its own slice of iSectorCount * 3 vertices.
                Parallel.For(0, pointCount, SM.DefaultParallelOptions, iCenterPoint =>
                {
                    int iVertexIndex = iCenterPoint * iVertexCountPerPoint;
                    for (int i = 0; i < iSectorCount; i++)
                    {
                        // Every sector triangle starts at the centre with the centre colour, so
                        // the colour blends from the centre out to the rim.
                        aPrimitiveVertices[iVertexIndex].X = centerPoints[iCenterPoint].X;
                        aPrimitiveVertices[iVertexIndex].Y = centerPoints[iCenterPoint].Y;
                        aPrimitiveVertices[iVertexIndex].Color = aiColorCenter[iCenterPoint];
                        iVertexIndex++;

                        aPrimitiveVertices[iVertexIndex].X = centerPoints[iCenterPoint].X + aSectorVectors[i].X;
                        aPrimitiveVertices[iVertexIndex].Y = centerPoints[iCenterPoint].Y + aSectorVectors[i].Y;
                        aPrimitiveVertices[iVertexIndex].Color = aiColorEdge[iCenterPoint];
                        iVertexIndex++;

                        // The last sector wraps back to rim point 0 so the fan closes without a
                        // gap.
                        int iVectorIndex = i + 1;
                        if (i == iSectorCount - 1)
                            iVectorIndex = 0;

                        aPrimitiveVertices[iVertexIndex].X = centerPoints[iCenterPoint].X + aSectorVectors[iVectorIndex].X;
                        aPrimitiveVertices[iVertexIndex].Y = centerPoints[iCenterPoint].Y + aSectorVectors[iVectorIndex].Y;
                        aPrimitiveVertices[iVertexIndex].Color = aiColorEdge[iCenterPoint];
                        iVertexIndex++;

                    }

                });
                return aPrimitiveVertices;
            }
            #endregion
     

        
      
    }

}
