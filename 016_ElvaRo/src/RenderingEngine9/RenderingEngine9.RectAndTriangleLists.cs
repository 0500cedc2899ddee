/*
 * Builds the vertex arrays that the Direct3D 9 renderer keeps in its draw data for single 2D point
 * shapes, and measures how near 3D draw data comes to the camera. UpdatePointShapeDrawData chooses
 * a triangulation routine by shape. It joins any border vertices and fill vertices into one array
 * and stores that array on a DrawDataDirectX, which it hands back through its ref parameter.
 * Bordered rectangles and triangles take two passes. The border routine returns the inner corner
 * offsets of its band, and the fill routine uses those offsets as its own corners, so the fill
 * sits exactly inside the band. Borderless rectangles and triangles work out their corners first
 * and then delegate to the same inner fill routines. Bitmaps become textured quads whose
 * coordinates are snapped to pixels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine9
{
    partial class RenderingEngine9 : RenderingEngineBase
    {
    
        #region CalculateWallDistance
        /// <summary>
        /// Returns the smallest squared distance from camLocation to any vertex of 3D draw data and
        /// leaves the same value in fRefDistance. Values are squared, so a vertex 3 units away
        /// yields 9. Draw data that is not DrawData3DDirectX yields NaN and leaves fRefDistance as
        /// it was.
        /// </summary>
        public override float CalculateWallDistance(DrawData dd, ref SharpDX.Vector3 camLocation, ref float fRefDistance)
        {
            // Only DrawData3DDirectX carries vertices with normals. Anything else, null included,
            // falls through to the NaN return at the end.
            DrawData3DDirectX dd9 = dd as DrawData3DDirectX;
            if (dd9 != null)
            {
                float fDistance = float.NaN;
                PositionNormalColored[] aVertices = dd9.PrimitiveVerticesWithNormals;
                int iLength = aVertices.Length;
                // Seeded with the largest float so that the first vertex always replaces it.
                fRefDistance = float.MaxValue;

                for (int i = 0; i < iLength; i++)
                {
                    // Ordering by squared distance gives the same nearest vertex as ordering by
                    // true distance.
                    fDistance = SharpDX.Vector3.DistanceSquared(camLocation, aVertices[i].Position);

                    if (fDistance < fRefDistance)
                    {
                        fRefDistance = fDistance;
                    }
                }
                // With no vertices the loop never runs, so the result is the NaN seed of fDistance
                // while fRefDistance stays at float.MaxValue.
                return iLength == 0 ? fDistance : fRefDistance;
            }
            return float.NaN;
        }

        #endregion

        #region UpdatePointShapeDrawData


        /// <summary>
        /// Rebuilds or moves the draw data of one 2D point shape centred at (x, y). On return dd is
        /// the same object, a new DrawDataDirectX, or null (a bitmap with a negative texture ID).
        /// When no branch produces vertices, dd comes back exactly as passed.
        /// </summary>
        public override void UpdatePointShapeDrawData(ref DrawData dd, int x, int y, PointShapeData pointShapeData)
        {
            if (dd is DrawDataDirectX)
            {
                // When only the position differs, the existing vertices are translated by the
                // offset from the stored position2D to (x, y) rather than rebuilt. A stored (100,
                // 50) and a new (104, 47) shift every vertex by (4, -3). This needs dd to already
                // be a DrawDataDirectX; otherwise the full rebuild below runs.
                if (pointShapeData.OnlyPositionChanged)
                {
                    ShiftDrawDataXY((dd as DrawDataDirectX), x - pointShapeData.position2D.X, y - pointShapeData.position2D.Y);
                    return;
                }
            }

            Shape shape = pointShapeData.shape;
            int textureID = pointShapeData.textureID;
            bool antialiasing = pointShapeData.antialiasing;
            float width = pointShapeData.width;
            float height = pointShapeData.height;
            int color1 = pointShapeData.color1;
            int color2 = pointShapeData.color2;
            int color3 = pointShapeData.color3;
            GradientFillPoint gFillPoint = pointShapeData.gradientFillPoint;
            Direction gDirection = pointShapeData.gradientDirection;

            float borderWidth = pointShapeData.borderWidth;
            int colorBorder = pointShapeData.colorBorder;
            float angle = pointShapeData.angle;
            int colorBitmapTint = pointShapeData.colorBitmapTint;

            float bodyThickness = pointShapeData.bodyThickness;

            // Looked up once for every shape. The bitmap branch stores it on the draw data, and
            // the triangulation calls receive it as an argument.
            TextureUV texture = m_TextureUVContainer.GetItem(textureID) as TextureUV;

            if (shape == Shape.Bitmap)
            {
                // A negative texture ID means there is nothing to draw, so the caller's draw data
                // is disposed and dd comes back null.
                if (textureID < 0)
                {
                    DrawData.DisposeAndNull(ref dd);
                    return;
                }

                // Builds the textured quad for the single centre point; borderWidth and angle are
                // passed through, and colorBitmapTint becomes the vertex colour.
                TransformedColoredTextured[] aVertices = TriangulateTexturedRectList(new PointFloat[] { new PointFloat(x, y) }, width, height, borderWidth, angle, colorBitmapTint);
                int iVertices = aVertices.Length;
                for (int i = 0; i < iVertices; i++)
                {
                    // Snaps every vertex to whole pixels plus a half-pixel offset: X becomes its
                    // integer part plus 0.5, Y its integer part minus 0.5, so (10.7, 20.3) becomes
                    // (10.5, 19.5). The int cast truncates toward zero, so an X of -3.7 becomes
                    // -2.5.
                    aVertices[i].X = ((int)(aVertices[i].X) + 0.5f);
                    aVertices[i].Y = ((int)(aVertices[i].Y) - 0.5f);
                }

                // An existing DirectX draw data is not kept. One more reference to the requested
                // texture is taken first, then the old object is disposed and the variable
                // cleared, so the block below always creates a fresh DrawDataDirectX.
                DrawDataDirectX dd9 = dd as DrawDataDirectX;
                if (dd9 != null)
                {
                    m_TextureUVContainer.AddRef(textureID, 1);
                    dd9.Dispose();
                    dd9 = null;
                }

                if (dd9 == null)
                {
                    dd9 = new DrawDataDirectX(this);
                    dd9.TextureID = textureID;
                }
                else if (dd9.TextureID != textureID)
                {
                    RemoveReferenceFromTexture(dd9.Texture as TextureUV, 1);
                    m_TextureUVContainer.DisposeItem(dd9.TextureID);
                    AddReferenceToTexture(texture, 1);
                    m_TextureUVContainer.AddRef(textureID, 1);
                }

                // The quad is stored only as textured vertices: PrimitiveVertices is cleared and
                // the type marks the data as a textured triangle list.
                dd9.Texture = texture;
                dd9.PrimitiveVertices = null;
                dd9.TextureVertices = aVertices;
                dd9.Type = DrawDataType.TexturedTriangleListPrimitives;

                dd = dd9;
                return;
            }

            

            FastColored2DVertexDirectX[] vertices = null;
            FastColored2DVertexDirectX[] verticesBorder = null;
            FastColored2DVertexDirectX[] verticesAll = null;


            // Outer size including the border on both sides, so width 40 with borderWidth 3 gives
            // fWidth 46. Border routines get this outer size, while the fill keeps the plain width
            // so it fits inside the band.
            float fWidth = width + 2f * borderWidth;
            float fHeight = height + 2f * borderWidth;
            GradientFillPoint gFPoint = gFillPoint;

            // Cast once so the circle branch can reuse its vertex array and the final step can
            // update the object in place. It is null when dd is null or of another type.
            DrawDataDirectX ddDirect = dd as DrawDataDirectX;

            if (shape == Shape.Circle)
            {
                if (borderWidth > 0f)
                {
                    SharpDX.Vector2[] aSectorVectors;
                    // The circle's border ring is built first. Its aSectorVectors output fixes how
                    // many fill vertices the circle needs.
                    PointFloatColored[] verticesSector = TriangulateSector(new PointFloat(x, y), texture, antialiasing, fWidth, fHeight, borderWidth, angle, out aSectorVectors, colorBorder);
                    // Three fill vertices per sector vector, so 32 vectors give 96 fill vertices,
                    // placed ahead of the ring vertices in one array.
                    int bpVertexCount = aSectorVectors.Length * 3;

                    // The previous fast vertex array is reused only when its length is exactly
                    // fill plus ring; any other length allocates a new array.
                    if (ddDirect != null && ddDirect.FastPrimitiveVertices != null && ddDirect.FastPrimitiveVertices.Length == bpVertexCount + verticesSector.Length)
                    {
                        vertices = ddDirect.FastPrimitiveVertices;
                    }
                    else
                    {
                        vertices = new FastColored2DVertexDirectX[bpVertexCount + verticesSector.Length];
                    }

                    // The fill is written into vertices by reference. The ring vertices are then
                    // copied into the slots starting at bpVertexCount, so for circles the fill
                    // comes first and the border after it.
                    RenderingEngineBase.TriangulateCircleList<FastColored2DVertexDirectX>(new PointFloat(x, y), texture, antialiasing, width, height, borderWidth, angle, aSectorVectors,
                                                                         ref vertices, color1, color2, gFPoint);
                    for (int i = 0; i < verticesSector.Length; i++)
                    {
                        vertices[i + bpVertexCount].X = verticesSector[i].X;
                        vertices[i + bpVertexCount].Y = verticesSector[i].Y;
                        vertices[i + bpVertexCount].Color = verticesSector[i].Color;
                    }
                }
                else
                {
                    // Without a border the circle fill is built alone from the plain width and
                    // height.
                    vertices = TriangulateCircleList(new PointFloat[] { new PointFloat(x, y) },
                                                                        shape, texture, antialiasing, width, height, borderWidth, angle,
                                                                        color1, color2, gFPoint);
                }
            }
            else if (shape == Shape.Rectangle)
            {
                if (borderWidth > 0f)
                {
                    SharpDX.Vector2[] aSectorVectors;
                    // Builds the rectangle's border band from the outer size. aSectorVectors
                    // receives the rotated inner corner offsets, which TriangulateRectListInner
                    // then uses as the fill's corners, so fill and band share one edge.
                    verticesBorder = TriangulateRectBorderList(new PointFloat[] { new PointFloat(x, y) },
                                                                 shape, texture, antialiasing, fWidth, fHeight, borderWidth, angle,
                                                                 out aSectorVectors, colorBorder);
                    vertices = TriangulateRectListInner(new PointFloat(x, y), shape, texture, antialiasing, width, height, borderWidth, angle, aSectorVectors, 
                                                         color1, color2, gFPoint, gDirection);
                }
                else
                {
                    vertices = TriangulateRectList(new PointFloat[] { new PointFloat(x, y) },
                                                shape, texture, antialiasing, width, height, borderWidth, angle,
                                                color1, color2, gFPoint, gDirection);
                }
            }
            else if (shape == Shape.Triangle)
            {
                if (borderWidth > 0f)
                {
                    SharpDX.Vector2[] aSectorVectors;
                    // The overload with an out parameter builds the triangle's border band. Its
                    // inner corners are scaled from fWidth minus twice the border, which is the
                    // plain width, and they become the corners of the fill built next.
                    verticesBorder = TriangulateTriangleList(new PointFloat[] { new PointFloat(x, y) },
                                                              shape, texture, antialiasing, fWidth, fHeight, borderWidth, angle,
                                                             out aSectorVectors, colorBorder);
                    vertices = TriangulateTriangleListInner(new PointFloat[] { new PointFloat(x, y) },
                                                                                  shape, texture, antialiasing, width, height, borderWidth, angle, aSectorVectors,
                                                                                 color1, color2, gFPoint, gDirection);
                }
                else
                {
                    // Without a border, the overload taking gradient arguments computes the
                    // corners itself and fills the triangle.
                    vertices = TriangulateTriangleList(new PointFloat[] { new PointFloat(x, y) },
                                                    shape, texture, antialiasing, width, height, borderWidth, angle,
                                                    color1, color2, gFPoint, gDirection);
                }
            }
            else if (shape == Shape.Cross)
            {
                // Cross and flag triangulations return PointFloatColored, so each vertex is copied
                // field by field (X, Y, Color) into a new fast vertex array. These shapes take
                // colorBorder and bodyThickness directly instead of using the separate border
                // path.
                PointFloatColored[] verticesArray = RenderingEngineBase.TriangulateCrossList(new PointFloat(x, y), width, height, angle, borderWidth, shape, gFillPoint, color1, color2, color3, colorBorder, bodyThickness);
                int iVertices = verticesArray.Length;
                vertices = new FastColored2DVertexDirectX[iVertices];
                for (int i = 0; i < iVertices; i++)
                {
                    vertices[i].X = verticesArray[i].X;
                    vertices[i].Y = verticesArray[i].Y;
                    vertices[i].Color = verticesArray[i].Color;
                }
            }
            else if (shape == Shape.CrossAim)
            {
                vertices = TriangulateCrossAimList(new PointFloat[] { new PointFloat(x, y) }, shape, texture, antialiasing, width, height, borderWidth, colorBorder, angle, color1, color2, gFillPoint);
            }
            else if (shape == Shape.Flag || shape == Shape.FlagLightning)
            {
                PointFloatColored[] verticesArray = RenderingEngineBase.TriangulateFlagList(new PointFloat(x, y), shape, width, height, borderWidth, angle, color1, color2, color3, colorBorder, bodyThickness);
                int iVertices = verticesArray.Length;
                vertices = new FastColored2DVertexDirectX[iVertices];
                for (int i = 0; i < iVertices; i++)
                {
                    vertices[i].X = verticesArray[i].X;
                    vertices[i].Y = verticesArray[i].Y;
                    vertices[i].Color = verticesArray[i].Color;
                }
            }
            else if (shape == Shape.Basic)
            {
                // The cursor shapes from here on produce line-list vertices. The Type selection
                // further down must list each of them, or its vertices would be drawn as
                // triangles.
                vertices = CreateBasicActiveCursor(new PointFloat[] { new PointFloat(x, y) }, shape, width, height, angle, color1);
            }

            else if (shape == Shape.HollowBasic)
            {
                vertices = CreateBasicCursor(new PointFloat[] { new PointFloat(x, y) }, shape, width, height, angle, color1);

            }

            else if (shape == Shape.HollowTailedActive)
            {

                vertices = CreateTailedActiveCursor(new PointFloat[] { new PointFloat(x, y) }, shape, width, height, angle, color1);

            }

            else if (shape == Shape.HollowTailed)
            {

                vertices = CreateTailedCursor(new PointFloat[] { new PointFloat(x, y) }, shape, width, height, angle, color1);
            }

            else if (shape == Shape.HollowHarmonic)
            {
                vertices = CreateHarmonicCursor(new PointFloat[] { new PointFloat(x, y) }, shape, width, height, angle, color1);
            }

            else if (shape == Shape.HollowActiveSideband)
            {
                vertices = CreateActiveSidebandCursor(new PointFloat[] { new PointFloat(x, y) }, shape, width, height, angle, color1);
            }

            else if (shape == Shape.HollowSideband)
            {
                vertices = CreateSidebandCursor(new PointFloat[] { new PointFloat(x, y) }, shape, width, height, angle, color1);
            }
            
            // For bordered rectangles and triangles, the band vertices go first and the fill after
            // them in a single array; every other shape uses its vertices as they are.
            if (verticesBorder != null)
            {
                verticesAll = new FastColored2DVertexDirectX[verticesBorder.Length + vertices.Length];
                verticesBorder.CopyTo(verticesAll, 0);
                vertices.CopyTo(verticesAll, verticesBorder.Length);
            }
            else
            {
                verticesAll = vertices;
            }

            

            // If nothing was produced (an unlisted shape or an empty array), dd is left exactly as
            // the caller passed it.
            if (verticesAll != null && verticesAll.Length > 0)
            {
                // When dd was null or not a DrawDataDirectX, a new object is created and returned
                // through dd.
                if (ddDirect == null)
                {
                    ddDirect = new DrawDataDirectX(this);
                }

                // Clearing TextureVertices means draw data that earlier held a bitmap quad no
                // longer carries it next to the new shape.
                ddDirect.TextureVertices = null;
                // Only one primitive vertex set is kept, and the other is cleared. It is the fast
                // array when m_bFastVerticesSupported is set, otherwise a converted copy written
                // into PrimitiveVertices by reference.
                if (m_bFastVerticesSupported)
                {
                    ddDirect.PrimitiveVertices = null;
                    ddDirect.FastPrimitiveVertices = verticesAll;
                }
                else
                {
                    ConvertFastVerticesToVertices(verticesAll, ref ddDirect.PrimitiveVertices);
                    ddDirect.FastPrimitiveVertices = null;
                }
                

                // The seven cursor shapes are drawn as line lists; every other shape reaching this
                // point is a triangle list.
                if (shape == Shape.Basic ||
                    shape == Shape.HollowBasic ||
                    shape == Shape.HollowTailedActive ||
                    shape == Shape.HollowTailed ||
                    shape == Shape.HollowHarmonic ||
                    shape == Shape.HollowActiveSideband ||
                    shape == Shape.HollowSideband
                    )
                    ddDirect.Type = DrawDataType.LineListPrimitives;
                else
                    ddDirect.Type = DrawDataType.TriangleListPrimitives;

                dd = ddDirect; return;
            }
        }



        #endregion

        #region TriangulateRectList


        /// <summary>
        /// Builds the band between an outer rectangle of width × height and an inner one inset by
        /// borderWidth on each side. It emits 8 triangles (24 vertices) per centre point, all in
        /// color[i]. aEdge returns the four inner corner offsets, rotated but relative to the
        /// centre, for the caller's fill.
        /// </summary>
        private FastColored2DVertexDirectX[] TriangulateRectBorderList(PointFloat[] centerPoints, Shape shape, TextureUVBase texture, bool antialiasing, float width, float height, float borderWidth, float angle, out SharpDX.Vector2[] aEdge, ArgbColorArray color)
        {
            FastColored2DVertexDirectX[] verticesOut = null;
            int iSectors = 4;
            int centerPointsCount = centerPoints.Length;


            SharpDX.Vector2 vectorX = new SharpDX.Vector2(1f, -1f);

            aEdge = new SharpDX.Vector2[iSectors];
            SharpDX.Vector2[] aSectorVectors = new SharpDX.Vector2[iSectors];

            // Outer corner offsets, in the order (+x,−y), (+x,+y), (−x,+y), (−x,−y); the inner
            // corners below keep that order. For width 46 and height 26 they are (23,−13),
            // (23,13), (−23,13), (−23,−13).
            aSectorVectors[0].X = width / 2;
            aSectorVectors[0].Y = -height / 2;
            aSectorVectors[1].X = width / 2;
            aSectorVectors[1].Y = height / 2;
            aSectorVectors[2].X = -width / 2;
            aSectorVectors[2].Y = height / 2;
            aSectorVectors[3].X = -width / 2;
            aSectorVectors[3].Y = -height / 2;

            // Inner corners inset by borderWidth, so width 46, height 26 and border 3 give
            // (20,−10), (20,10), (−20,10), (−20,−10). A border of half the width or height or more
            // makes the inner box collapse or invert.
            aEdge[0].X = (width - borderWidth * 2) / 2;
            aEdge[0].Y = -(height - borderWidth * 2) / 2;
            aEdge[1].X = (width - borderWidth * 2) / 2;
            aEdge[1].Y = (height - borderWidth * 2) / 2;
            aEdge[2].X = -(width - borderWidth * 2) / 2;
            aEdge[2].Y = (height - borderWidth * 2) / 2;
            aEdge[3].X = -(width - borderWidth * 2) / 2;
            aEdge[3].Y = -(height - borderWidth * 2) / 2;

        

            // Rotation is skipped for multiples of 360 degrees. fSin is given cos(−angle) and fCos
            // sin(−angle), so the loop applies x' = x·cos − y·sin, y' = x·sin + y·cos to both
            // corner sets. At angle 90, (20,−10) becomes (−10,−20).
            if (angle % 360 != 0)
            {
                float fSin = (float)Math.Cos(-angle * Math.PI / 180);
                float fCos = (float)Math.Sin(-angle * Math.PI / 180);
                for (int i = 0; i < iSectors; i++)
                {
                    float fX = aSectorVectors[i].X * fSin - aSectorVectors[i].Y * fCos;
                    float fY = aSectorVectors[i].X * fCos + aSectorVectors[i].Y * fSin;
                    aSectorVectors[i].X = fX;
                    aSectorVectors[i].Y = fY;

                    fX = aEdge[i].X * fSin - aEdge[i].Y * fCos;
                    fY = aEdge[i].X * fCos + aEdge[i].Y * fSin;
                    aEdge[i].X = fX;
                    aEdge[i].Y = fY;
                }
            }

            SharpDX.Vector2[] aSectorVectorsGlobal;

            // Indices 0–3 hold the outer corners and 4–7 the inner ones, which is the numbering
            // the map below uses.
            aSectorVectorsGlobal = new SharpDX.Vector2[iSectors * 2];

            for (int i = 0; i < 4; i++)
            {
                aSectorVectorsGlobal[i] = aSectorVectors[i];
            }

            for (int i = 0; i < 4; i++)
            {
                aSectorVectorsGlobal[i + 4] = aEdge[i];
            }

            int m0 = 0;
            int m1 = 1;
            int m2 = 2;
            int m3 = 3;
            int m4 = 4;
            int m5 = 5;
            int m6 = 6;
            int m7 = 7;

            // Each row is one triangle. Rows 1–2 cover the band between outer corners 0–1 and
            // inner 4–5, rows 3–4 the 3–0 side, rows 5–6 the 3–2 side, and rows 7–8 the 1–2 side.
            // Reordering the corners above requires changing this map too.
            int[] mapSectorCoordinates = new[]{
            m4,m1,m5,
            m4,m0,m1,
            m3,m4,m7,
            m3,m0,m4,
            m3,m7,m6,
            m3,m6,m2,
            m6,m5,m1,
            m6,m1,m2
            };

            int indexesInSector = 8;
            int totalPrimVertices = 3;

            // 8 triangles × 3 vertices make 24 vertices per centre point. map runs across all
            // points, and each point's block uses color[i] of the same index.
            verticesOut = new FastColored2DVertexDirectX[centerPoints.Length * indexesInSector * totalPrimVertices];
            int map = 0;
            int countEdge = mapSectorCoordinates.Length;
            for (int i = 0; i < centerPointsCount; i++)
            {
                for (int k = 0; k < countEdge; k++)
                {
                    verticesOut[map].X = centerPoints[i].X + aSectorVectorsGlobal[mapSectorCoordinates[k]].X;
                    verticesOut[map].Y = centerPoints[i].Y + aSectorVectorsGlobal[mapSectorCoordinates[k]].Y;
                    verticesOut[map].Color = color[i];
                    map++;
                }
            }




            return verticesOut;
        }

        /// <summary>
        /// Computes the fill corners of a rectangle without border. The unit square's corners, in
        /// the same order as the border routine, are scaled to half width and height and rotated by
        /// −angle degrees. They are then handed as offsets to the TriangulateRectListInner overload
        /// that takes them.
        /// </summary>
        private FastColored2DVertexDirectX[] TriangulateRectList(PointFloat[] centerPoints, Shape shape, TextureUVBase texture, bool antialiasing, float width, float height, float borderWidth, float angle,
                                                                                            ArgbColorArray color1, ArgbColorArray color2, GradientFillPoint gradientFill, Direction gradientDirection)
        {
            int iSectors = 4;

            SharpDX.Vector2 vectorX = new SharpDX.Vector2(1f, -1f);


            // Scaling by half sizes turns the unit corners (±1, ±1) into (±width/2, ±height/2);
            // width 40 and height 20 give (20,−10) for the first corner.
            SharpDX.Matrix scaleMatrix = SharpDX.Matrix.Scaling(width / 2, height / 2, 0);
            SharpDX.Matrix rotationMatrix = SharpDX.Matrix.RotationZ(-angle * (float)Math.PI / 180f);

            SharpDX.Vector2[] aSectorVectors = new SharpDX.Vector2[iSectors];

            aSectorVectors[0].X = 1f;
            aSectorVectors[0].Y = -1f;
            aSectorVectors[1].X = 1f;
            aSectorVectors[1].Y = 1f;
            aSectorVectors[2].X = -1f;
            aSectorVectors[2].Y = 1f;
            aSectorVectors[3].X = -1f;
            aSectorVectors[3].Y = -1f;

            for (int i = 0; i < iSectors; i++)
            {
                // scaleMatrix * rotationMatrix scales each corner first and rotates it second.
                // Unlike the border routine, an angle of 0 is not skipped; it just produces an
                // identity rotation.
                aSectorVectors[i] = SharpDX.Vector2.TransformCoordinate(aSectorVectors[i], scaleMatrix * rotationMatrix);
            }

            return TriangulateRectListInner(centerPoints, color1, color2, gradientFill, gradientDirection, aSectorVectors);
        }




        #endregion

        #region TriangulateTriangleList

        /// <summary>
        /// Builds a triangle's border band for each centre point. Outer corners come from width and
        /// height, inner corners from those sizes reduced by twice borderWidth. Six triangles (18
        /// vertices) in color1[i] cover the area between them, and edge returns the inner offsets,
        /// relative to the centre, for the fill routine.
        /// </summary>
        private FastColored2DVertexDirectX[] TriangulateTriangleList(PointFloat[] centerPoints, Shape shape, TextureUVBase texture, bool antialiasing, float width, float height, float borderWidth, float angle, out SharpDX.Vector2[] edge, ArgbColorArray color1)
        {
            int iSectors = 3;

            ArgbColorArray aColor1 = color1;

            SharpDX.Vector2 vectorX = new SharpDX.Vector2(0f, -1f);
            // Multiplies the sizes in both scale matrices. Width 46 gives an x scale of about
            // 29.28 for the outer corners, and with border 3 the inner corners get 40 times this
            // factor, about 25.46.
            float ln = 0.63661975f;


            SharpDX.Matrix scaleMatrix = SharpDX.Matrix.Scaling(width * ln, height * ln, 0);
            SharpDX.Matrix edgeScaleMatrix = SharpDX.Matrix.Scaling((width - 2 * borderWidth) * ln, (height - 2 * borderWidth) * ln, 0);
            SharpDX.Matrix rotationMatrix = SharpDX.Matrix.RotationZ(-angle * (float)Math.PI / 180f);
            SharpDX.Vector2[] aSectorVectors = new SharpDX.Vector2[iSectors];
            SharpDX.Vector2[] aEdge = new SharpDX.Vector2[iSectors];

            for (int i = 0; i < iSectors; i++)
            {
                // Each corner starts from the unit vector (0, -1), turned by 0, 120 or 240
                // degrees. The first corner is therefore the one straight along (0, -1) before
                // scaling and rotation.
                SharpDX.Matrix _rotateionMatrix = SharpDX.Matrix.RotationZ(i * 2f * (float)Math.PI / iSectors);
                aSectorVectors[i] = SharpDX.Vector2.TransformCoordinate(vectorX, _rotateionMatrix);
                aSectorVectors[i] = SharpDX.Vector2.TransformCoordinate(aSectorVectors[i], scaleMatrix * rotationMatrix);

                aEdge[i] = SharpDX.Vector2.TransformCoordinate(vectorX, _rotateionMatrix);
                aEdge[i] = SharpDX.Vector2.TransformCoordinate(aEdge[i], edgeScaleMatrix * rotationMatrix);
            }

            // Only offsets are handed out; the fill routine adds each centre point itself.
            edge = aEdge;

            int centerPointsCount = centerPoints.Length;
            int totalVertices;
            int totalSectorPrimVertices;


            int indexesInSector = iSectors;
            int totalPrimVertices = 3; // total primitive instances
            FastColored2DVertexDirectX[] verticesOut;

            totalSectorPrimVertices = indexesInSector * totalPrimVertices;
            totalVertices = centerPointsCount * totalSectorPrimVertices;
            #region fill border vertices
            int j = 0;

            // Sized as twice the centre count × 9, which is 18 entries per point: exactly the six
            // band triangles written below.
            verticesOut = new FastColored2DVertexDirectX[totalVertices * 2];

            for (int i = 0; i < centerPointsCount; i++)
            {
                // Per point the triangles are (S0,E1,E0), (S0,S1,E1), (S0,E0,E2), (S0,E2,S2),
                // (E2,E1,S1) and (E2,S1,S2), where S are outer corners and E inner ones. j runs on
                // across points, so point i's block starts at 18·i.
                verticesOut[j].X = centerPoints[i].X + aSectorVectors[0].X;
                verticesOut[j].Y = centerPoints[i].Y + aSectorVectors[0].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                verticesOut[j].X = centerPoints[i].X + aEdge[1].X;
                verticesOut[j].Y = centerPoints[i].Y + aEdge[1].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                verticesOut[j].X = centerPoints[i].X + aEdge[0].X;
                verticesOut[j].Y = centerPoints[i].Y + aEdge[0].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                // second triangle
                verticesOut[j].X = centerPoints[i].X + aSectorVectors[0].X;
                verticesOut[j].Y = centerPoints[i].Y + aSectorVectors[0].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                verticesOut[j].X = centerPoints[i].X + aSectorVectors[1].X;
                verticesOut[j].Y = centerPoints[i].Y + aSectorVectors[1].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                verticesOut[j].X = centerPoints[i].X + aEdge[1].X;
                verticesOut[j].Y = centerPoints[i].Y + aEdge[1].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                // third triangle
                verticesOut[j].X = centerPoints[i].X + aSectorVectors[0].X;
                verticesOut[j].Y = centerPoints[i].Y + aSectorVectors[0].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                verticesOut[j].X = centerPoints[i].X + aEdge[0].X;
                verticesOut[j].Y = centerPoints[i].Y + aEdge[0].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                verticesOut[j].X = centerPoints[i].X + aEdge[2].X;
                verticesOut[j].Y = centerPoints[i].Y + aEdge[2].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                // 4 triangle
                verticesOut[j].X = centerPoints[i].X + aSectorVectors[0].X;
                verticesOut[j].Y = centerPoints[i].Y + aSectorVectors[0].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                verticesOut[j].X = centerPoints[i].X + aEdge[2].X;
                verticesOut[j].Y = centerPoints[i].Y + aEdge[2].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                verticesOut[j].X = centerPoints[i].X + aSectorVectors[2].X;
                verticesOut[j].Y = centerPoints[i].Y + aSectorVectors[2].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                // 5 triangle
                verticesOut[j].X = centerPoints[i].X + aEdge[2].X;
                verticesOut[j].Y = centerPoints[i].Y + aEdge[2].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                verticesOut[j].X = centerPoints[i].X + aEdge[1].X;
                verticesOut[j].Y = centerPoints[i].Y + aEdge[1].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                verticesOut[j].X = centerPoints[i].X + aSectorVectors[1].X;
                verticesOut[j].Y = centerPoints[i].Y + aSectorVectors[1].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                // 6 triangle
                verticesOut[j].X = centerPoints[i].X + aEdge[2].X;
                verticesOut[j].Y = centerPoints[i].Y + aEdge[2].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                verticesOut[j].X = centerPoints[i].X + aSectorVectors[1].X;
                verticesOut[j].Y = centerPoints[i].Y + aSectorVectors[1].Y;
                verticesOut[j].Color = aColor1[i];
                j++;

                verticesOut[j].X = centerPoints[i].X + aSectorVectors[2].X;
                verticesOut[j].Y = centerPoints[i].Y + aSectorVectors[2].Y;
                verticesOut[j].Color = aColor1[i];
                j++;
            }
            #endregion
            return verticesOut;
        }

        /// <summary>
        /// Fills a triangle from given corner offsets for each centre point. Linear or None fill,
        /// or color1 equal to color2, give one triangle (3 vertices per point) with a colour per
        /// corner. Any other fill mode gives a fan of three triangles from the centre (9 vertices
        /// per point).
        /// </summary>
        private FastColored2DVertexDirectX[] TriangulateTriangleListInner(PointFloat[] centerPoints, Shape shape, TextureUVBase texture, bool antialiasing, float width, float height, float borderWidth, float angle, SharpDX.Vector2[] aSectorVectors,
                                                                         ArgbColorArray color1, ArgbColorArray color2, GradientFillPoint gradientFill, Direction gradientDirection)
        {
            int iSectors = 3;
            int centerPointsCount = centerPoints.Length;
            FastColored2DVertexDirectX[] verticesOut = null;
            int j = 0;

            if (gradientFill == GradientFillPoint.Linear || gradientFill == GradientFillPoint.None || color1 == color2)
            {
                ArgbColorArray _color1 = color1;
                ArgbColorArray _color2 = color2;

                // Because && binds tighter than ||, this means Linear with Direction.None, or the
                // None mode; either becomes a solid fill with both colours equal to the first.
                if (gradientFill == GradientFillPoint.Linear && gradientDirection == Direction.None || gradientFill == GradientFillPoint.None)
                    _color2 = _color1;

                //asign color
                //vertice 1, gived color 1
                //other two gets color2

                ArgbColorArray v0 = _color1;
                ArgbColorArray v1 = _color2;
                ArgbColorArray v2 = _color2;


                // Before scaling and the −angle rotation, corner 0 lies along (0,−1), corner 1 on
                // the (+x,+y) side and corner 2 on the (−x,+y) side. Up gives corner 0 color2 and
                // the others color1. Right or Horizontal give color2 to corner 1 only, and Left to
                // corner 2 only. Any other direction gives corner 0 color1 and corners 1 and 2
                // color2.
                if (gradientDirection == Direction.Up)
                {
                    v0 = _color2;
                    v1 = _color1;
                    v2 = _color1;
                }
                else if (gradientDirection == Direction.Right || gradientDirection == ElvaRo.RenderingDefinitions.Direction.Horizontal)
                {
                    v0 = _color1;
                    v1 = _color2;
                    v2 = _color1;
                }
                else if (gradientDirection == Direction.Left)
                {
                    v0 = _color1;
                    v1 = _color1;
                    v2 = _color2;
                }

                // One triangle per point, with corners 0, 1 and 2 coloured v0, v1 and v2 at that
                // point's index.
                verticesOut = new FastColored2DVertexDirectX[centerPointsCount * 3];
                for (int i = 0; i < centerPointsCount; i++)
                {
                    verticesOut[j].X = centerPoints[i].X + aSectorVectors[0].X;
                    verticesOut[j].Y = centerPoints[i].Y + aSectorVectors[0].Y;
                    verticesOut[j].Color = v0[i];
                    j++;

                    verticesOut[j].X = centerPoints[i].X + aSectorVectors[1].X;
                    verticesOut[j].Y = centerPoints[i].Y + aSectorVectors[1].Y;
                    verticesOut[j].Color = v1[i];
                    j++;

                    verticesOut[j].X = centerPoints[i].X + aSectorVectors[2].X;
                    verticesOut[j].Y = centerPoints[i].Y + aSectorVectors[2].Y;
                    verticesOut[j].Color = v2[i];
                    j++;
                }
            }
            else
            {
                // radial fill
                ArgbColorArray _color1 = color1;
                ArgbColorArray _color2 = color2;
                int indexesInSector = iSectors;
                int totalPrimVertices = 3; // total primitive instances
                int totalSectorPrimVertices = indexesInSector * totalPrimVertices;
                int totalVertices = centerPointsCount * totalSectorPrimVertices;



                #region fill triangular display
                // Radial fill: for each corner k, a triangle runs from the centre in color1 to
                // corner k and the next corner in color2, wrapping from corner 2 back to 0. A
                // point therefore gives (C,0,1), (C,1,2) and (C,2,0).
                verticesOut = new FastColored2DVertexDirectX[totalVertices];

                for (int i = 0; i < centerPointsCount; i++)
                {
                    for (int k = 0; k < indexesInSector; k++)
                    {
                        verticesOut[j].X = centerPoints[i].X;
                        verticesOut[j].Y = centerPoints[i].Y;

                        verticesOut[j].Color = _color1[i];

                        j++;

                        verticesOut[j].X = centerPoints[i].X + aSectorVectors[k].X;
                        verticesOut[j].Y = centerPoints[i].Y + aSectorVectors[k].Y;
                        verticesOut[j].Color = _color2[i];
                        j++;

                        int index = k + 1;
                        if (k == indexesInSector - 1)
                            index = 0;

                        verticesOut[j].X = centerPoints[i].X + aSectorVectors[index].X;
                        verticesOut[j].Y = centerPoints[i].Y + aSectorVectors[index].Y;
                        verticesOut[j].Color = _color2[i];
                        j++;
                    }
                }
                #endregion
            }
            return verticesOut;
        }


        /// <summary>
        /// Computes fill corners for a triangle without border. The unit vector (0,−1) is turned by
        /// 0, 120 and 240 degrees, scaled by the sizes times the border routine's factor and
        /// rotated by −angle. A borderless triangle of a given width therefore matches the fill
        /// inside a bordered one of that width.
        /// </summary>
        private FastColored2DVertexDirectX[] TriangulateTriangleList(PointFloat[] centerPoints, Shape shape, TextureUVBase texture, bool antialiasing, float width, float height, float borderWidth, float angle,
                                                                                            ArgbColorArray color1, ArgbColorArray color2, GradientFillPoint gradientFill, Direction gradientDirection)
        {
            int iSectors = 3;

            SharpDX.Vector2 vectorX = new SharpDX.Vector2(0f, -1f);
            float ln = 0.63661975f;


            SharpDX.Matrix scaleMatrix = SharpDX.Matrix.Scaling(width * ln, height * ln, 0);
            SharpDX.Matrix rotationMatrix = SharpDX.Matrix.RotationZ(-angle * (float)Math.PI / 180f);
            SharpDX.Vector2[] aSectorVectors = new SharpDX.Vector2[iSectors];

            for (int i = 0; i < iSectors; i++)
            {
                SharpDX.Matrix _rotationMatrix = SharpDX.Matrix.RotationZ(i * 2f * (float)Math.PI / iSectors);
                aSectorVectors[i] = SharpDX.Vector2.TransformCoordinate(vectorX, _rotationMatrix);
                aSectorVectors[i] = SharpDX.Vector2.TransformCoordinate(aSectorVectors[i], scaleMatrix * rotationMatrix);
            }

            // All other arguments pass straight through; the colour and gradient choice happens
            // entirely in TriangulateTriangleListInner.
            return TriangulateTriangleListInner(centerPoints, shape, texture, antialiasing, width, height, borderWidth, angle, aSectorVectors, color1, color2, gradientFill, gradientDirection);
        }
        #endregion
      
    }
}
