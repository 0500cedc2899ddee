/*
 * Builds Direct3D 9 draw data for 3D scenes inside the RenderingEngine9 partial class. It covers
 * point shapes placed at many world positions, and single solids: a box, a plain or rounded
 * cylinder and two cone variants. Each solid is a non-indexed triangle list of
 * PositionNormalColored vertices in one color. Positions are laid out first, and normals stay zero
 * until CalculateNormalsForNonIndexedTriangleList runs over the finished array. The point method
 * reuses the DrawData3DDirectX it receives by ref: it either fills a dot list with a shared quad,
 * or builds one shape mesh, copies or shares its arrays into the result and attaches positions,
 * colors and sizes as instance arrays. The round solids split 2π into sectorCount equal steps
 * around the Y axis, and each sector fills its own fixed-size block of vertices.
 */
namespace ElvaRo.RenderingEngine9
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using ElvaRo.RenderingEngine;
    using ElvaRo.RenderingDefinitions;
    using SharpDX;
    using SharpDX.Direct3D9;
    using SharpDX.Mathematics.Interop;
    using Buffer = System.Buffer;
    using RenderingEngineStatics = ElvaRo.SM;

    /// <summary>
    /// RenderingEngine using the SharpDX and DirectX 9.
    /// </summary>
    internal partial class RenderingEngine9 : RenderingEngineBase
    {
        /// <summary>
        /// Turns world positions into point draw data and hands the result back through drawdata.
        /// An existing DrawData3DDirectX in drawdata is refilled rather than replaced. A basic
        /// rectangle without per-point 2D sizes becomes a dot list: one colored vertex per position
        /// plus a four-corner quad shared by all. Every other case builds the mesh of one point and
        /// places it at each position through the instance arrays.
        /// </summary>
        public override void MakePointDrawData3D(ref DrawData drawdata, Vector3[] coordsW, int[] colors, Vector2[] sizes2D, Vector3[] sizes3D, PointShapeData psd, bool useGeometryShader)
        {
            DrawData3DDirectX dd = drawdata as DrawData3DDirectX;

            // Null or empty positions dispose any existing 3D data and leave drawdata null, so
            // callers must expect a null result.
            if (coordsW == null || coordsW.Length < 1)
            {
                if (dd != null)
                {
                    dd.Dispose();                 
                }
                drawdata = null;
                return;
            }

            // The dot-list path needs all three conditions. If per-point 2D sizes are given, even
            // a basic rectangle takes the instanced path below.
            if (psd.ShapeType == ShapeType.Basic && psd.shape == Shape.Rectangle && sizes2D == null)
            {
                // A new object is made only when drawdata holds no DrawData3DDirectX. An existing
                // one keeps its Type and arrays and is overwritten in place.
                if (dd == null)
                {
                    dd = new DrawData3DDirectX(this);
                    dd.Type = DrawDataType3D.Dots;

                    dd.Instance3DGeometry = new Vector3[4];
                    drawdata = dd;
                }

                // This path has no per-instance positions; each position is stored in
                // PrimitiveVertices instead.
                dd.Instance3DPos = null;
                // The vertex array is reallocated only when the point count changes, so repeated
                // updates with the same count reuse it.
                if (dd.PrimitiveVertices == null || dd.PrimitiveVertices.Length != coordsW.Length)
                {
                    dd.PrimitiveVertices = new PositionColored[coordsW.Length];
                }

                // Each iteration writes only slot i, so the parallel loop needs no locking. A
                // colors array shorter than coordsW covers only its first entries; the rest, or
                // all points when colors is null, get psd.color1. Example: 5 points and 3 colors
                // give points 3 and 4 the color psd.color1.
                Parallel.For(0, coordsW.Length, RenderingEngineStatics.DefaultParallelOptions, (i) =>
                {
                    dd.PrimitiveVertices[i].Position = coordsW[i];
                    if (colors != null && i < colors.Length)
                    {
                        dd.PrimitiveVertices[i].Color = colors[i];
                    }
                    else
                    {
                        dd.PrimitiveVertices[i].Color = psd.color1;
                    }
                });

                dd.VertexDataDirty = true;

                // The four corners are centred on the origin, and only X and Y are written.
                // Example: width 4 and height 2 give (-2, 1), (-2, -1), (2, 1), (2, -1), in that
                // order.
                int ic = 0;
                float fstepX = psd.width / 2;
                float fstepY = psd.height / 2;

                dd.Instance3DGeometry[ic].X = -fstepX;
                dd.Instance3DGeometry[ic++].Y = fstepY;
                dd.Instance3DGeometry[ic].X = -fstepX;
                dd.Instance3DGeometry[ic++].Y = -fstepY;

                dd.Instance3DGeometry[ic].X = fstepX;
                dd.Instance3DGeometry[ic++].Y = fstepY;
                dd.Instance3DGeometry[ic].X = fstepX;
                dd.Instance3DGeometry[ic++].Y = -fstepY;

                dd.VertexDataDirty = true;
                dd.InstanceDataDirty = true;
            }
            else
            {
                // For every other shape, the mesh of a single point is built once. Afterwards the
                // instance arrays repeat it at each position in coordsW.
                DrawData drawdataind = null;
                if (psd.ShapeType == ShapeType.Basic)
                {
                    drawdataind = new DrawDataDirectX(this);
                    // The 2D shape is created at location (0, 0), so its vertices are offsets
                    // around the point rather than absolute positions.
                    UpdatePointShapeDrawData(ref drawdataind, 0, 0, psd);
                    // A bitmap shape that yields no data is retried as a rectangle. If that also
                    // gives nothing, drawdata becomes null and the method returns without filling
                    // instance data.
                    if (drawdataind == null)
                    {
                        if (psd.shape == Shape.Bitmap)
                        {
                            psd.shape = Shape.Rectangle;
                            UpdatePointShapeDrawData(ref drawdataind, 0, 0, psd);
                        }
                        if (drawdataind == null)
                        {
                            drawdata = null;
                            return;
                        }
                    }
                }
                else
                {
                    // Non-basic shape types get their mesh from CreateAndRotate3DPoint. It takes
                    // psd and drawdataind by ref and may change either.
                    CreateAndRotate3DPoint(ref psd, ref drawdataind);
                }

                dd = drawdata as DrawData3DDirectX;
                bool bDisposeMiddleData = false;
                // A 2D shape is copied into new 3D arrays. Only its first non-null vertex array is
                // used, in the order primitive, textured, fast paletted, fast colored. Y is
                // negated in every copy, which mirrors the shape vertically. Only primitive
                // vertices keep their Z; the other kinds get Z = 0.
                if (drawdataind is DrawDataDirectX)
                {
                    // dd receives copies of the intermediate arrays, so the intermediate
                    // data is released at the end.
                    bDisposeMiddleData = true;
                    if (dd == null)
                    {
                        dd = new DrawData3DDirectX(this);
                    }
                    DrawDataDirectX dpd = drawdataind as DrawDataDirectX;


                    if (dpd.PrimitiveVertices != null)
                    {
                        int iVertCount = dpd.PrimitiveVertices.Length;

                        dd.PrimitiveVertices = new PositionColored[iVertCount];
                        for (int i = 0; i < iVertCount; i++)
                        {
                            dd.PrimitiveVertices[i].X = dpd.PrimitiveVertices[i].X;
                            dd.PrimitiveVertices[i].Y = -dpd.PrimitiveVertices[i].Y;
                            dd.PrimitiveVertices[i].Z = dpd.PrimitiveVertices[i].Z;
                            dd.PrimitiveVertices[i].Color = dpd.PrimitiveVertices[i].Color;
                        }
                        // Only the two line types are mapped. Any other type leaves dd.Type
                        // unchanged: the default of a new object, or the previous type of a reused
                        // one.
                        if (dpd.Type == DrawDataType.LineListPrimitives)
                        {
                            dd.Type = DrawDataType3D.LineListPrimitives;
                        }
                        else if (dpd.Type == DrawDataType.LineStripPrimitives)
                        {
                            dd.Type = DrawDataType3D.LineStripPrimitives;
                        }
                    }
                    else if (dpd.TextureVertices != null)
                    {
                        int iVertCount = dpd.TextureVertices.Length;

                        dd.PositionInstancedTexColored = new PositionInstancedTexturedColored[iVertCount];
                        for (int i = 0; i < iVertCount; i++)
                        {
                            dd.PositionInstancedTexColored[i].Position.X = dpd.TextureVertices[i].X;
                            dd.PositionInstancedTexColored[i].Position.Y = -dpd.TextureVertices[i].Y;
                            dd.PositionInstancedTexColored[i].Position.Z = 0;
                            dd.PositionInstancedTexColored[i].Tuv.X = dpd.TextureVertices[i].Tu;
                            dd.PositionInstancedTexColored[i].Tuv.Y = dpd.TextureVertices[i].Tv;
                            dd.PositionInstancedTexColored[i].Color = dpd.TextureVertices[i].Color;
                        }
                        // The textured branch also takes the texture and its ID, so the check
                        // below sees a valid TextureID.
                        dd.Texture = dpd.Texture.ShallowCopy();
                        dd.TextureID = dpd.TextureID;
                    }
                    else if (dpd.FastPalettedPrimitiveVertices != null)
                    {
                        int iVertCount = dpd.FastPalettedPrimitiveVertices.Length;

                        dd.PrimitiveVerticesValue = new PositionValue[iVertCount];
                        for (int i = 0; i < iVertCount; i++)
                        {
                            dd.PrimitiveVerticesValue[i].X = dpd.FastPalettedPrimitiveVertices[i].X;
                            dd.PrimitiveVerticesValue[i].Y = -dpd.FastPalettedPrimitiveVertices[i].Y;
                            dd.PrimitiveVerticesValue[i].Z = 0;
                            dd.PrimitiveVerticesValue[i].Value = dpd.FastPalettedPrimitiveVertices[i].Value;
                        }
                    }
                    else if (dpd.FastPrimitiveVertices != null)
                    {
                        int iVertCount = dpd.FastPrimitiveVertices.Length;
                        dd.PrimitiveVertices = new PositionColored[iVertCount];
                        for (int i = 0; i < iVertCount; i++)
                        {
                            dd.PrimitiveVertices[i].X = dpd.FastPrimitiveVertices[i].X;
                            dd.PrimitiveVertices[i].Y = -dpd.FastPrimitiveVertices[i].Y;
                            dd.PrimitiveVertices[i].Z = 0;
                            dd.PrimitiveVertices[i].Color = dpd.FastPrimitiveVertices[i].Color;
                        }
                    }

                    drawdata = dd;
                    // A non-negative TextureID refers to an entry in m_TextureUVContainer. AddRef
                    // with 1 counts dd as one more holder of that entry, next to the intermediate
                    // data it came from. Example: a shape whose texture ID is 7 adds one reference
                    // to entry 7 here.
                    if (0 <= dd.TextureID)
                    {
                        if (dpd.Texture != null)
                        {
                            dd.Texture = dpd.Texture.ShallowCopy();
                        }
                        dd.TextureID = dpd.TextureID;
                        m_TextureUVContainer.AddRef(dd.TextureID, 1);
                    }
                }
                else if (drawdataind is DrawData3DDirectX)
                {
                    // A 3D mesh with nothing to reuse becomes the result itself and is not
                    // disposed. Otherwise its arrays, indices, type and texture are passed to the
                    // existing dd, and the intermediate object is disposed at the end.
                    if (dd == null)
                    {
                        dd = drawdataind as DrawData3DDirectX;
                    }
                    else
                    {
                        DrawData3DDirectX datain = drawdataind as DrawData3DDirectX;

                        // These assignments share the same array objects rather than copying them.
                        dd.PositionNormalTextured = datain.PositionNormalTextured;
                        dd.PositionNormalValue = datain.PositionNormalValue;

                        dd.PrimitiveVertices = datain.PrimitiveVertices;
                        dd.PrimitiveVerticesValue = datain.PrimitiveVerticesValue;
                        dd.PrimitiveVerticesWithNormals = datain.PrimitiveVerticesWithNormals;

                        if (0 <= datain.TextureID)
                        {
                            if (datain.Texture != null)
                            {
                                dd.Texture = datain.Texture.ShallowCopy();
                            }
                            dd.TextureID = datain.TextureID;
                            m_TextureUVContainer.AddRef(dd.TextureID, 1);
                        }
                        dd.Type = datain.Type;
                                             
                        dd.Indices16 = datain.Indices16;
                        dd.Indices32 = datain.Indices32;

                        bDisposeMiddleData = true; //if drawdata input to was specofied, free from memory
                    }
                }

                // The instance arrays are kept by reference, not copied. Both dirty flags are
                // raised because vertex and instance data changed together.
                dd.InstanceColor = colors;
                dd.Instance2DSizes = sizes2D;
                dd.Instance3DPos = coordsW;
                dd.Instance3DSizes = sizes3D;
                dd.VertexDataDirty = true;
                dd.InstanceDataDirty = true;
                // Instance width and height are fixed at 1. Basic shapes get PointDepth 0 and 3D
                // shapes get PointDepth 1.
                dd.PointWidth = 1;
                dd.PointHeight = 1;
                if (psd.ShapeType == ShapeType.Basic)
                {
                    dd.PointDepth = 0;

                }
                else
                {
                    dd.PointDepth = 1;
                    // Without per-instance colors, a 3D mesh is recolored as a whole with
                    // psd.color1. Basic shapes keep the colors their 2D vertices already carry.
                    if (dd.InstanceColor == null)
                    {
                        ChangeVerticeColors3D(dd, ColorRD.FromArgb(psd.color1));
                    }
                }

                drawdata = dd;

                // The intermediate object is disposed only after its data has been copied or
                // handed over to dd.
                if (bDisposeMiddleData)
                {
                    (drawdataind as DrawDataDirectXBase).Dispose();                
                }
                // This is true on this path, because Instance3DPos was just set to coordsW, which
                // was checked to be non-empty. The dot-list path does not set the flag.
                dd.Is3DPoints = dd.Instance3DPos != null;
            }
        }

        /// <summary>
        /// Builds an axis-aligned box centred on center with the given extents. It has 12
        /// triangles, so 36 non-indexed vertices, all in one color.
        /// </summary>
        public override DrawData MakeBoxDrawData3D(float width, float height, float depth, Vector3 center, ColorRD color)
        {
            DrawData3DDirectX drawData = new DrawData3DDirectX(this);
            drawData.Type = DrawDataType3D.TriangleListPrimitives;

            int iVertexCount = 12 * 3; //12 triangles
            PositionNormalColored[] primitives = new PositionNormalColored[iVertexCount];
            Vector3 boxMB = center;
            int iColor = color.ToArgb();

            for (int i = 0; i < iVertexCount; i++)
            {
                primitives[i].Color = iColor;
            }

            // Each corner is named vXYZ, where each digit is 0 for the minimum and 1 for the
            // maximum on that axis. Example: center (0,0,0), width 2, height 4 and depth 6 give
            // v000 = (-1,-2,-3) and v111 = (1,2,3).
            var v000 = new Vector3(boxMB.X - width / 2.0f, boxMB.Y - height / 2.0f, boxMB.Z - depth / 2.0f);
            var v100 = new Vector3(boxMB.X + width / 2.0f, boxMB.Y - height / 2.0f, boxMB.Z - depth / 2.0f);
            var v110 = new Vector3(boxMB.X + width / 2.0f, boxMB.Y + height / 2.0f, boxMB.Z - depth / 2.0f);
            var v010 = new Vector3(boxMB.X - width / 2.0f, boxMB.Y + height / 2.0f, boxMB.Z - depth / 2.0f);

            var v001 = new Vector3(boxMB.X - width / 2.0f, boxMB.Y - height / 2.0f, boxMB.Z + depth / 2.0f);
            var v101 = new Vector3(boxMB.X + width / 2.0f, boxMB.Y - height / 2.0f, boxMB.Z + depth / 2.0f);
            var v111 = new Vector3(boxMB.X + width / 2.0f, boxMB.Y + height / 2.0f, boxMB.Z + depth / 2.0f);
            var v011 = new Vector3(boxMB.X - width / 2.0f, boxMB.Y + height / 2.0f, boxMB.Z + depth / 2.0f);

            // Every face is two triangles written in sequence. Going by the corner digits, Aft
            // lies at minimum Z, Front at maximum Z, Left at minimum X and Right at maximum X. The
            // face labelled Top lies at minimum Y, and Bottom at maximum Y.
            int iVertex = 0;
            // Aft
            primitives[iVertex++].Position = v000;
            primitives[iVertex++].Position = v010;
            primitives[iVertex++].Position = v100;

            primitives[iVertex++].Position = v010;
            primitives[iVertex++].Position = v110;
            primitives[iVertex++].Position = v100;

            // Front
            primitives[iVertex++].Position = v101;
            primitives[iVertex++].Position = v111;
            primitives[iVertex++].Position = v001;

            primitives[iVertex++].Position = v111;
            primitives[iVertex++].Position = v011;
            primitives[iVertex++].Position = v001;

            // Left
            primitives[iVertex++].Position = v001;
            primitives[iVertex++].Position = v011;
            primitives[iVertex++].Position = v000;

            primitives[iVertex++].Position = v011;
            primitives[iVertex++].Position = v010;
            primitives[iVertex++].Position = v000;

            // Right
            primitives[iVertex++].Position = v110;
            primitives[iVertex++].Position = v111;
            primitives[iVertex++].Position = v101;

            primitives[iVertex++].Position = v101;
            primitives[iVertex++].Position = v100;
            primitives[iVertex++].Position = v110;

            // Top
            primitives[iVertex++].Position = v000;
            primitives[iVertex++].Position = v101;
            primitives[iVertex++].Position = v001;

            primitives[iVertex++].Position = v101;
            primitives[iVertex++].Position = v000;
            primitives[iVertex++].Position = v100;

            // Bottom
            primitives[iVertex++].Position = v010;
            primitives[iVertex++].Position = v011;
            primitives[iVertex++].Position = v110;

            primitives[iVertex++].Position = v011;
            primitives[iVertex++].Position = v111;
            primitives[iVertex++].Position = v110;

            // Normals are still zero here and are filled from the finished list. Any change to
            // vertex order or count must happen before this call.
            CalculateNormalsForNonIndexedTriangleList(primitives, true);

            drawData.PrimitiveVerticesWithNormals = primitives;

            return drawData;
        }


        /// <summary>
        /// Builds a cylinder with rounded edges around the vertical axis through center. A
        /// half-profile in the XY plane is swept around Y in sectorCount steps, and neighbouring
        /// profile copies are joined with triangles.
        /// </summary>
        public override DrawData MakeRoundedCylinderDrawData3D(float radius, float height, float cornerRadius, int sectorCount, int roundCount, Vector3 center, ColorRD color)
        {
            int iColor = color.ToArgb();

            // cornerRadius is capped at radius here and at half the height below, and roundCount
            // is raised to at least 1. Example: height 1 with cornerRadius 0.8 gives cornerRadius
            // 0.5, so the two arcs meet at mid-height and the straight side has zero height.
            if (radius < cornerRadius)
            {
                cornerRadius = radius;
            }

            if (roundCount < 1)
            {
                roundCount = 1;
            }

            float fBottom = center.Y - height / 2;
            float ftop = center.Y + height / 2;

            if ((ftop - fBottom) / 2 < cornerRadius)
            {
                cornerRadius = (ftop - fBottom) / 2;
            }

            float fBottomCorners = (float)(fBottom + cornerRadius);
            float ftopCorners = (float)(ftop - cornerRadius);

            float centerX = center.X;
            float centerZ = center.Z;

            // The first step is 2π / sectorCount around Y; 8 sectors give 45°. The second is π /
            // (2·roundCount) along each quarter arc; roundCount 2 gives 45°.
            double dAngleStepOnSector = Math.PI / sectorCount * 2;
            double dAngleStepOnRound = Math.PI / roundCount / 2;


            // Support points for sides
            int iBottomPosCount = 1 + (roundCount + 1) * 2 + 1;

            // Profile layout: index 0 is the bottom axis point, then roundCount+1 bottom-arc
            // points, then roundCount+1 top-arc points, then the top axis point. Example
            // roundCount 2: 8 points, bottom arc at indices 1–3, top arc at indices 4–6, top axis
            // point at index 7.
            var aBottomPositions = new Vector3[iBottomPosCount];

            // Profile X is the distance from the axis, and Y already includes center.Y. Center X
            // and Z are added only when the triangle vertices are emitted.
            aBottomPositions[0] = new Vector3(0, fBottom, 0);
            aBottomPositions[iBottomPosCount - 1] = new Vector3(0, ftop, 0);

            float x = 0;
            float y = 0;
            int iSupportPos = 1;
            // The bottom arc starts at 270°, at (radius - cornerRadius, fBottom), and ends at
            // (radius, fBottom + cornerRadius).
            double dAngle = 3 * Math.PI / 2;

            // bottom half sphere of corner
            for (int round = 0; round < roundCount + 1; round++)
            {
                // The last point sets the end angle exactly rather than using the summed steps, so
                // floating-point drift cannot move the arc's endpoint.
                if (round == roundCount)
                {
                    dAngle = 0.0;
                }

                x = radius - cornerRadius + (float)(Math.Cos(dAngle) * cornerRadius);
                y = fBottomCorners + (float)(Math.Sin(dAngle) * cornerRadius);
                aBottomPositions[iSupportPos++] = new Vector3(x, y, 0);

                dAngle += dAngleStepOnRound;
            }
            // The top arc runs from 0°, at (radius, ftop - cornerRadius), to 90°, at (radius -
            // cornerRadius, ftop). Its last angle is also set exactly.
            dAngle = 0.0;

            //top half sphere of corner
            for (int round = 0; round < roundCount + 1; round++)
            {
                if (round == roundCount)
                {
                    dAngle = Math.PI / 2.0;
                }
                x = radius - cornerRadius + (float)(Math.Cos(dAngle) * cornerRadius);
                y = ftopCorners + (float)(Math.Sin(dAngle) * cornerRadius);
                aBottomPositions[iSupportPos++] = new Vector3(x, y, 0);

                dAngle += dAngleStepOnRound;
            }


            // The profile is rotated once per sector edge. The previous rotation is kept, so each
            // sector joins two neighbouring copies.
            double dAngleRotatedSector = 0;
            Vector3[] aRotatedNext = null;
            Matrix matrix = Matrix.RotationY((float)dAngleRotatedSector);

            Vector3[] aRotatedPrevious = new Vector3[aBottomPositions.Length];

            Vector3.TransformCoordinate(aBottomPositions, ref matrix, aRotatedPrevious);

            // Per sector: 3 bottom-cap vertices, 6 per arc step on each of the two arcs
            // (2·roundCount steps), 6 for the straight side and 3 for the top cap. That totals
            // 12·roundCount + 12, the size allocated below. Example: roundCount 2 and 8 sectors
            // give 36 vertices per sector and 288 in all.
            int iRoundSegments = roundCount * 2;

            // 6 vertices for straight part + rounding
            var aPositions = new PositionNormalColored[sectorCount * (iRoundSegments * 6 + 6 + 6)];
            int iTriangleVertex = 0;

            for (int i = 0; i < sectorCount; i++)
            {
                matrix = Matrix.RotationY((float)(dAngleRotatedSector + dAngleStepOnSector));

                aRotatedNext = new Vector3[aBottomPositions.Length];

                Vector3.TransformCoordinate(aBottomPositions, ref matrix, aRotatedNext);

                // Bottom cap triangle: the axis point plus the first arc point of the next and the
                // previous profile.
                aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedPrevious[0].X + centerX, aRotatedPrevious[0].Y, aRotatedPrevious[0].Z + centerZ, 0, 0, 0, iColor);
                aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedNext[1].X + centerX, aRotatedNext[1].Y, aRotatedNext[1].Z + centerZ, 0, 0, 0, iColor);
                aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedPrevious[1].X + centerX, aRotatedPrevious[1].Y, aRotatedPrevious[1].Z + centerZ, 0, 0, 0, iColor);

                int iPos = 0;
                // Quads along the bottom arc. iPos runs from 1 to roundCount, joining point iPos
                // to point iPos+1 on both profiles with two triangles.
                for (int round = 0; round < roundCount; round++)
                {
                    iPos = round + 1;

                    aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedPrevious[iPos].X + centerX, aRotatedPrevious[iPos].Y, aRotatedPrevious[iPos].Z + centerZ, 0, 0, 0, iColor);
                    aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedNext[iPos].X + centerX, aRotatedNext[iPos].Y, aRotatedNext[iPos].Z + centerZ, 0, 0, 0, iColor);
                    aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedPrevious[iPos + 1].X + centerX, aRotatedPrevious[iPos + 1].Y, aRotatedPrevious[iPos + 1].Z + centerZ, 0, 0, 0, iColor);

                    aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedPrevious[iPos + 1].X + centerX, aRotatedPrevious[iPos + 1].Y, aRotatedPrevious[iPos + 1].Z + centerZ, 0, 0, 0, iColor);
                    aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedNext[iPos].X + centerX, aRotatedNext[iPos].Y, aRotatedNext[iPos].Z + centerZ, 0, 0, 0, iColor);
                    aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedNext[iPos + 1].X + centerX, aRotatedNext[iPos + 1].Y, aRotatedNext[iPos + 1].Z + centerZ, 0, 0, 0, iColor);
                }
                // iPos becomes roundCount+1, the last bottom-arc point. The following quad joins
                // it to the first top-arc point and forms the straight vertical side.
                iPos++;

                aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedPrevious[iPos].X + centerX, aRotatedPrevious[iPos].Y, aRotatedPrevious[iPos].Z + centerZ, 0, 0, 0, iColor);
                aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedNext[iPos].X + centerX, aRotatedNext[iPos].Y, aRotatedNext[iPos].Z + centerZ, 0, 0, 0, iColor);
                aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedPrevious[iPos + 1].X + centerX, aRotatedPrevious[iPos + 1].Y, aRotatedPrevious[iPos + 1].Z + centerZ, 0, 0, 0, iColor);

                aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedPrevious[iPos + 1].X + centerX, aRotatedPrevious[iPos + 1].Y, aRotatedPrevious[iPos + 1].Z + centerZ, 0, 0, 0, iColor);
                aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedNext[iPos].X + centerX, aRotatedNext[iPos].Y, aRotatedNext[iPos].Z + centerZ, 0, 0, 0, iColor);
                aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedNext[iPos + 1].X + centerX, aRotatedNext[iPos + 1].Y, aRotatedNext[iPos + 1].Z + centerZ, 0, 0, 0, iColor);
                // Quads along the top arc. iPos runs from roundCount+2 to 2·roundCount+1.
                for (int round = 0; round < roundCount; round++)
                {
                    iPos++;
                    aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedPrevious[iPos].X + centerX, aRotatedPrevious[iPos].Y, aRotatedPrevious[iPos].Z + centerZ, 0, 0, 0, iColor);
                    aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedNext[iPos].X + centerX, aRotatedNext[iPos].Y, aRotatedNext[iPos].Z + centerZ, 0, 0, 0, iColor);
                    aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedPrevious[iPos + 1].X + centerX, aRotatedPrevious[iPos + 1].Y, aRotatedPrevious[iPos + 1].Z + centerZ, 0, 0, 0, iColor);

                    aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedPrevious[iPos + 1].X + centerX, aRotatedPrevious[iPos + 1].Y, aRotatedPrevious[iPos + 1].Z + centerZ, 0, 0, 0, iColor);
                    aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedNext[iPos].X + centerX, aRotatedNext[iPos].Y, aRotatedNext[iPos].Z + centerZ, 0, 0, 0, iColor);
                    aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedNext[iPos + 1].X + centerX, aRotatedNext[iPos + 1].Y, aRotatedNext[iPos + 1].Z + centerZ, 0, 0, 0, iColor);
                }

                // iPos becomes 2·roundCount+2, the last top-arc point, and iPos+1 is the top axis
                // point, which closes the top cap. Example roundCount 2: indices 6 and 7.
                iPos++;
                aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedPrevious[iPos + 1].X + centerX, aRotatedPrevious[iPos + 1].Y, aRotatedPrevious[iPos + 1].Z + centerZ, 0, 0, 0, iColor);
                aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedPrevious[iPos].X + centerX, aRotatedPrevious[iPos].Y, aRotatedPrevious[iPos].Z + centerZ, 0, 0, 0, iColor);
                aPositions[iTriangleVertex++] = new PositionNormalColored(aRotatedNext[iPos].X + centerX, aRotatedNext[iPos].Y, aRotatedNext[iPos].Z + centerZ, 0, 0, 0, iColor);

                // The next profile becomes the previous one for the following sector, so each
                // rotation is computed only once.
                aRotatedPrevious = aRotatedNext;
                dAngleRotatedSector += dAngleStepOnSector;
            }

            //cylinder sides and ends produced
            var drawData = new DrawData3DDirectX(this)
            {
                Type = DrawDataType3D.TriangleListPrimitives,
                PrimitiveVerticesWithNormals = aPositions,
            };

            // Normals come from the completed triangle list, after every position is final.
            CalculateNormalsForNonIndexedTriangleList(drawData.PrimitiveVerticesWithNormals, true);

            return drawData;
        }

        /// <summary>
        /// Builds a closed cylinder around the vertical axis through center. Each sector has a
        /// bottom-cap triangle, two side triangles and a top-cap triangle, 12 vertices in all.
        /// </summary>
        public override DrawData MakeCylinderDrawData3D(float radius, float height, int sectorCount, Vector3 center, ColorRD color)
        {
            //    y|___
            // x/ 3/¯|
            ///  /| |
            //|  |0| |
            //| 1\|X| |
            //\__\| |¯
            //   2\_|2
            //      3\
            //         z
            //4 triangles per sector

            int iColor = color.ToArgb();

            float fYMin = center.Y - height / 2;
            float fYMax = center.Y + height / 2;
            float fCenterX = center.X;
            float fCenterZ = center.Z;

            // This is 2π / sectorCount; 6 sectors give 60° each.
            double dAngleStepOnSector = Math.PI / sectorCount * 2;

            int iVerticesPerSector = 3 * 4;
            int iTotalVertices = sectorCount * iVerticesPerSector;

            PositionNormalColored[] aPositions = new PositionNormalColored[iTotalVertices];
            // Each sector writes only its own 12 slots starting at iSector·12, so parallel
            // iterations never touch the same entry.
            Parallel.For(0, sectorCount, RenderingEngineStatics.DefaultParallelOptions, iSector =>
            {
                // Sector i spans angles i·step to (i+1)·step. The last sector ends at 0 instead of
                // 2π, so its edge lands exactly on the start of sector 0. Example: with 4 sectors,
                // sector 3 uses dAngle 0 and starts at −π/2, the same point as 3π/2.
                double dAngle = ((iSector + 1) * dAngleStepOnSector);
                if (iSector == sectorCount - 1)
                {
                    dAngle = 0;
                }
                float fX1 = fCenterX + (float)(Math.Cos(dAngle - dAngleStepOnSector) * radius);
                float fZ1 = fCenterZ + (float)(Math.Sin(dAngle - dAngleStepOnSector) * radius);
                float fX2 = fCenterX + (float)(Math.Cos(dAngle) * radius);
                float fZ2 = fCenterZ + (float)(Math.Sin(dAngle) * radius);

                int iVertexPos = iSector * iVerticesPerSector;
                // Bottom cap: center, p1, p2. The top cap below lists center, p2, p1, so the two
                // caps wind in opposite directions.
                aPositions[iVertexPos++] = new PositionNormalColored(fCenterX, fYMin, fCenterZ,  0, 0, 0, iColor);
                aPositions[iVertexPos++] = new PositionNormalColored(fX1, fYMin, fZ1,            0, 0, 0, iColor);
                aPositions[iVertexPos++] = new PositionNormalColored(fX2, fYMin, fZ2,            0, 0, 0, iColor);


                // The side between the two edge points is a quad split into two triangles from
                // fYMin to fYMax.
                aPositions[iVertexPos++] = new PositionNormalColored(fX1, fYMin, fZ1,            0, 0, 0, iColor);
                aPositions[iVertexPos++] = new PositionNormalColored(fX1, fYMax, fZ1,            0, 0, 0, iColor);
                aPositions[iVertexPos++] = new PositionNormalColored(fX2, fYMax, fZ2,            0, 0, 0, iColor);

                aPositions[iVertexPos++] = new PositionNormalColored(fX2, fYMin, fZ2,            0, 0, 0, iColor);
                aPositions[iVertexPos++] = new PositionNormalColored(fX1, fYMin, fZ1,            0, 0, 0, iColor);
                aPositions[iVertexPos++] = new PositionNormalColored(fX2, fYMax, fZ2,            0, 0, 0, iColor);

                aPositions[iVertexPos++] = new PositionNormalColored(fCenterX, fYMax, fCenterZ,  0, 0, 0, iColor);
                aPositions[iVertexPos++] = new PositionNormalColored(fX2, fYMax, fZ2,            0, 0, 0, iColor);
                aPositions[iVertexPos++] = new PositionNormalColored(fX1, fYMax, fZ1,            0, 0, 0, iColor);
            });

            //cylinder sides and ends produced
            var drawData = new DrawData3DDirectX(this)
            {
                Type = DrawDataType3D.TriangleListPrimitives,
                PrimitiveVerticesWithNormals = aPositions,
            };

            CalculateNormalsForNonIndexedTriangleList(drawData.PrimitiveVerticesWithNormals, true);

            return drawData;
        }

        /// <summary>
        /// Builds a cone around the origin, with its base at y = −height/2 and its apex at
        /// +height/2, and then moves every vertex by TransformMatrix.
        /// </summary>
        public override DrawData MakeConeDrawData3D(float radius, float height, int sectorCount, Matrix TransformMatrix, ColorRD color)
        {
            //    y|___
            // x/ 2/¯|
            ///  /| |
            //|  |0| |
            //| 1\|X|
            //\__\|
            //   2\
            //      1\
            //         z

            Vector3 center = new Vector3(0, 0, 0);

            int iColor = color.ToArgb();

            float fYMin = center.Y - height / 2;
            float fYMax = center.Y + height / 2;
            float fCenterX = center.X;
            float fCenterZ = center.Z;

            double dAngleStepOnSector = Math.PI / sectorCount * 2;

            // Two triangles per sector: a base fan triangle around the centre and a side triangle
            // up to the apex.
            int iVerticesPerSector = 2 * 3;
            int iTotalVertices = sectorCount * iVerticesPerSector;

            PositionNormalColored[] aPositions = new PositionNormalColored[iTotalVertices];
            Parallel.For(0, sectorCount, RenderingEngineStatics.DefaultParallelOptions, (iSector) =>
            {
                // This uses the same angle scheme as the cylinder: the last sector ends at 0 so
                // the surface closes exactly.
                double dAngle = ((iSector + 1) * dAngleStepOnSector);
                if (iSector == sectorCount - 1)
                {
                    dAngle = 0;
                }
                float fX1 = fCenterX + (float)(Math.Cos(dAngle - dAngleStepOnSector) * radius);
                float fZ1 = fCenterZ + (float)(Math.Sin(dAngle - dAngleStepOnSector) * radius);
                float fX2 = fCenterX + (float)(Math.Cos(dAngle) * radius);
                float fZ2 = fCenterZ + (float)(Math.Sin(dAngle) * radius);

                int iVertexPos = iSector * iVerticesPerSector;
                //triangle 1
                aPositions[iVertexPos++] = new PositionNormalColored(fCenterX, fYMin, fCenterZ, 0, 0, 0, iColor);
                aPositions[iVertexPos++] = new PositionNormalColored(fX1, fYMin, fZ1, 0, 0, 0, iColor);
                aPositions[iVertexPos++] = new PositionNormalColored(fX2, fYMin, fZ2, 0, 0, 0, iColor);

                //triangle 2
                aPositions[iVertexPos++] = new PositionNormalColored(fCenterX, fYMax, fCenterZ, 0, 0, 0, iColor);
                aPositions[iVertexPos++] = new PositionNormalColored(fX2, fYMin, fZ2, 0, 0, 0, iColor);
                aPositions[iVertexPos++] = new PositionNormalColored(fX1, fYMin, fZ1, 0, 0, 0, iColor);
            });

            // The transform runs after the parallel build. TransformCoordinate applies the full
            // 4×4 matrix and divides by the resulting w. Example: a translation by (0, 5, 0) moves
            // the base to y = 5 − height/2. Normals are computed afterwards, so they follow the
            // transformed shape.
            for (int i = 0; i < iTotalVertices; i++)
            {
                Vector3 coord;
                Vector3.TransformCoordinate(ref aPositions[i].Position, ref TransformMatrix, out coord);
                aPositions[i].Position.X = coord.X;
                aPositions[i].Position.Y = coord.Y;
                aPositions[i].Position.Z = coord.Z;
            }
            //cylinder sides and ends produced
            var drawData = new DrawData3DDirectX(this)
            {
                Type = DrawDataType3D.TriangleListPrimitives,
                PrimitiveVerticesWithNormals = aPositions,
            };

            CalculateNormalsForNonIndexedTriangleList(drawData.PrimitiveVerticesWithNormals, true);

            return drawData;
        }

        /// <summary>
        /// Builds the same cone at center without a matrix. reversed turns it upside down: the base
        /// lies at fYMax and the apex at fYMin.
        /// </summary>
        public override DrawData MakeConeDrawData3D(float radius, float height, int sectorCount, Vector3 center, ColorRD color, bool reversed)
        {
            //    y|___
            // x/ 3/¯|
            ///  /| |
            //|  |0| |
            //| 1\|X|
            //\__\|
            //   2\
            //      1\
            //         z
            //2 triangles per sector

            int iColor = color.ToArgb();

            float fYMin = center.Y - height / 2;
            float fYMax = center.Y + height / 2;
            float fCenterX = center.X;
            float fCenterZ = center.Z;

            double dAngleStepOnSector = Math.PI / sectorCount * 2;

            int iVerticesPerSector = 2 * 3;
            int iTotalVertices = sectorCount * iVerticesPerSector;

            PositionNormalColored[] aPositions = new PositionNormalColored[iTotalVertices];

            Parallel.For(0, sectorCount, RenderingEngineStatics.DefaultParallelOptions, (iSector) =>
            {
                // Each sector spans one angle step; the last ends at 0 instead of 2π so its edge
                // meets sector 0 exactly.
                double dAngle = ((iSector + 1) * dAngleStepOnSector);
                if (iSector == sectorCount - 1)
                {
                    dAngle = 0;
                }
                float fX1 = fCenterX + (float)(Math.Cos(dAngle - dAngleStepOnSector) * radius);
                float fZ1 = fCenterZ + (float)(Math.Sin(dAngle - dAngleStepOnSector) * radius);
                float fX2 = fCenterX + (float)(Math.Cos(dAngle) * radius);
                float fZ2 = fCenterZ + (float)(Math.Sin(dAngle) * radius);

                int iVertexPos = iSector * iVerticesPerSector;
                // In the reversed case, both triangles swap the order of their edge points
                // compared with the upright case, so their winding is mirrored along with the
                // shape.
                if (reversed)
                {
                    //triangle 1
                    aPositions[iVertexPos++] = new PositionNormalColored(fCenterX, fYMax, fCenterZ, 0, 0, 0, iColor);
                    aPositions[iVertexPos++] = new PositionNormalColored(fX2, fYMax, fZ2, 0, 0, 0, iColor);
                    aPositions[iVertexPos++] = new PositionNormalColored(fX1, fYMax, fZ1, 0, 0, 0, iColor);

                    //triangle 2
                    aPositions[iVertexPos++] = new PositionNormalColored(fCenterX, fYMin, fCenterZ, 0, 0, 0, iColor);
                    aPositions[iVertexPos++] = new PositionNormalColored(fX1, fYMax, fZ1, 0, 0, 0, iColor);
                    aPositions[iVertexPos++] = new PositionNormalColored(fX2, fYMax, fZ2, 0, 0, 0, iColor);
                }
                else
                {
                    //triangle 1
                    aPositions[iVertexPos++] = new PositionNormalColored(fCenterX, fYMin, fCenterZ, 0, 0, 0, iColor);
                    aPositions[iVertexPos++] = new PositionNormalColored(fX1, fYMin, fZ1, 0, 0, 0, iColor);
                    aPositions[iVertexPos++] = new PositionNormalColored(fX2, fYMin, fZ2, 0, 0, 0, iColor);

                    //triangle 2
                    aPositions[iVertexPos++] = new PositionNormalColored(fCenterX, fYMax, fCenterZ, 0, 0, 0, iColor);
                    aPositions[iVertexPos++] = new PositionNormalColored(fX2, fYMin, fZ2, 0, 0, 0, iColor);
                    aPositions[iVertexPos++] = new PositionNormalColored(fX1, fYMin, fZ1, 0, 0, 0, iColor);
                }
            });

            //cylinder sides and ends produced
            var drawData = new DrawData3DDirectX(this)
            {
                Type = DrawDataType3D.TriangleListPrimitives,
                PrimitiveVerticesWithNormals = aPositions,
            };

            // Normals are calculated from the finished triangle list, so they reflect the chosen
            // orientation.
            CalculateNormalsForNonIndexedTriangleList(drawData.PrimitiveVerticesWithNormals, true);

            return drawData;
        }
    }
}
