/*
 * Builds Direct3D 9 geometry for a gridded 3D surface: UpdateSurface fills the solid surface mesh,
 * UpdateWireframe fills its grid lines, and CreateWaterfallMesh turns point polylines into line or
 * strip meshes. Grid points arrive as points[x][z] and are flattened row by row, so the vertex for
 * column x of row z sits at z * width + x; per-point colours and triangle indices use the same
 * layout. State that must survive between calls is passed in and out by ref: the meshes, the
 * vertex and index buffers, the previous grid size and the vertex format. A caller must hand back
 * the values it received last time for faces and buffers to be reused. Wide, patterned or strip
 * lines are delegated to CreateSurfaceGridMeshInternal, CreatePatternedLine and CreateMeshesBatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D9;

namespace ElvaRo.DxEngine
{
    internal partial class RenderingEngine : RenderingEngineBase
    {
        #region Internal
        /// <summary>
        /// Rebuilds the surface mesh in place when surfaceMesh is already a DxSurfaceMesh,
        /// otherwise creates a coloured one and hands it back through surfaceMesh. pointCount must
        /// be at least sizeMultiplierX * sizeMultiplierZ, since vertex arrays are sized by the
        /// former and filled by the latter. triangleCount * 3 must hold six indices for every grid
        /// cell.
        /// </summary>
        public override void UpdateSurface(ref DxMeshBase surfaceMesh, ref DxMeshBase previousMesh, SurfaceFill fill, int pointCount, ColorRD color, SurfaceRectangle rectangleMatrix, int triangleCountX, bool flipX, bool flipZ, int sizeMultiplierX, int sizeMultiplierZ, ref Vector3[][] points, ref int[] colors, Vector2[][] coordinates, int triangleCount, bool createBuffers, ref int previousSizeX, ref int previousSizeZ, ref int sizeX, ref int sizeZ, bool clockwise, bool invertWinding, bool skipNormals, bool reuseMesh, bool keepNormals, bool calculateColorZ, ref object vertexBuffer, ref object indexBuffer, ref VertexDefinitionType vertexDefinitionType, float[,] altitudes)
        {
            DxSurfaceMesh mesh = null;
            if (surfaceMesh is DxSurfaceMesh)
                mesh = surfaceMesh as DxSurfaceMesh;
            else
            {
                mesh = new DxSurfaceMesh(this);
                mesh.VertexDefinitionType = VertexDefinitionType.PositionNormalColorDiffuse;
                surfaceMesh = mesh;
            }
            // Cell counts along each axis: n points on a side give n - 1 cells, so 4 × 3 points
            // give 3 × 2 cells. triangleCountY is paired with sizeMultiplierX and serves as the
            // column count in the face loop below.
            int triangleCountZ = sizeMultiplierZ - 1;
            int triangleCountY = sizeMultiplierX - 1;
            bool useColorTable = false;
            ushort[] oldIndices16 = null;
            uint[] oldIndices32 = null;
            DxSurfaceMesh oldSurfaceMesh = null;

            // oldSurfaceMesh falls back to the current mesh. Its face arrays are captured before
            // any branch below can overwrite them, so they can be restored when faces are reused.
            if (previousMesh is DxSurfaceMesh)
                oldSurfaceMesh = previousMesh as DxSurfaceMesh;
            else
                oldSurfaceMesh = mesh;

            if (oldSurfaceMesh != null)
            {
                oldIndices16 = oldSurfaceMesh.FacesUShort;
                oldIndices32 = oldSurfaceMesh.FacesUInt;
            }
            // Bitmap fill switches the mesh to textured vertices and drops the coloured array.
            // Arrays are only reallocated when the point count changes, so same-sized updates
            // write into the existing storage.
            if (fill == SurfaceFill.Bitmap)
            {
                mesh.Vertices = null;
                if (mesh.TexturedVertices == null || mesh.TexturedVertices.Length != pointCount)
                    mesh.TexturedVertices = new VertexPositionNormalTexture[pointCount];
                mesh.VertexDefinitionType = VertexDefinitionType.PositionNormalTexture;
                useColorTable = true;
            }
            else if (fill == SurfaceFill.Toned || fill == SurfaceFill.None || fill == SurfaceFill.SolidColor || fill == SurfaceFill.FromSurfacePoints)
            {
                // Colour-based fills use coloured vertices and write the single fill colour into
                // each one. FromSurfacePoints later overwrites it per point in the final vertex
                // loop.
                mesh.TexturedVertices = null;
                if (mesh.Vertices == null || mesh.Vertices.Length != pointCount)
                    mesh.Vertices = new VertexPositionNormalColorDiffuse[pointCount];
                mesh.VertexDefinitionType = VertexDefinitionType.PositionNormalColorDiffuse;
                int i1 = color.ToInteger();
                if (!useColorTable)
                    for (int i = 0; i < pointCount; i++)
                        mesh.Vertices[i].Color = i1;
            }
            // Only FromSurfacePoints takes per-vertex colours from colors. They are indexed in the
            // same flattened order as the vertices, so colors needs at least pointCount entries.
            bool usePointColors = fill == SurfaceFill.FromSurfacePoints;

            int ii = 0;
            // Texture coordinates come from coordinates when given. Otherwise they are spread
            // evenly from 0 to surfaceWidth2 and surfaceDepth2 across the grid.
            if (useColorTable)
            {
                // The default texture extent is 0..1. When mtqec is set, the extent is taken from
                // the rectangle's surface scale through GetDxScaleFactor.
                float surfaceWidth2 = 1f;
                float surfaceDepth2 = 1f;
                if (mtqec)
                {
                    SizeFloat surfaceScale = rectangleMatrix.GetSurfaceScale();
                    RenderingEngineBase.GetDxScaleFactor((int)surfaceScale.Width, (int)surfaceScale.Height, out surfaceWidth2, out surfaceDepth2);
                }
                // Step per grid point: with extent 1 and 5 points per row, x2 = 0.25. So x = 1
                // maps to U 0.25, or to 1 − 0.25 = 0.75 when flipped along X.
                float x2 = surfaceWidth2 / (sizeMultiplierX - 1);
                float y2 = surfaceDepth2 / (sizeMultiplierZ - 1);
                bool fx = flipX;
                bool fz = flipZ;

                // The four branches differ only in which axis is mirrored. flipX mirrors U; V is
                // mirrored when flipZ is false and kept as given when flipZ is true. Vertices are
                // written row by row (z outer, x inner), so ii equals z * sizeMultiplierX + x.
                if (fx && fz)
                {
                    for (int z = 0; z < sizeMultiplierZ; z++)
                    {
                        for (int x = 0; x < sizeMultiplierX; x++)
                        {
                            mesh.TexturedVertices[ii].Position = points[x][z];
                            if (coordinates != null)
                            {
                                mesh.TexturedVertices[ii].TextureCoordinate.X = 1f - coordinates[x][z].X;
                                mesh.TexturedVertices[ii].TextureCoordinate.Y = coordinates[x][z].Y;
                            }
                            else
                            {
                                mesh.TexturedVertices[ii].TextureCoordinate.X = surfaceWidth2 - x * x2;
                                mesh.TexturedVertices[ii].TextureCoordinate.Y = z * y2;
                            }
                            ii++;
                        }
                    }
                }
                else if (fx && !fz)
                {
                    for (int z = 0; z < sizeMultiplierZ; z++)
                    {
                        for (int x = 0; x < sizeMultiplierX; x++)
                        {
                            mesh.TexturedVertices[ii].Position = points[x][z];
                            if (coordinates != null)
                            {
                                mesh.TexturedVertices[ii].TextureCoordinate.X = 1f - coordinates[x][z].X;
                                mesh.TexturedVertices[ii].TextureCoordinate.Y = 1f - coordinates[x][z].Y;
                            }
                            else
                            {
                                mesh.TexturedVertices[ii].TextureCoordinate.X = surfaceWidth2 - x * x2;
                                mesh.TexturedVertices[ii].TextureCoordinate.Y = surfaceDepth2 - z * y2;
                            }
                            ii++;
                        }
                    }
                }
                else if (!fx && fz)
                {
                    for (int z = 0; z < sizeMultiplierZ; z++)
                    {
                        for (int x = 0; x < sizeMultiplierX; x++)
                        {
                            mesh.TexturedVertices[ii].Position = points[x][z];
                            if (coordinates != null)
                            {
                                mesh.TexturedVertices[ii].TextureCoordinate.X = coordinates[x][z].X;
                                mesh.TexturedVertices[ii].TextureCoordinate.Y = coordinates[x][z].Y;
                            }
                            else
                            {
                                mesh.TexturedVertices[ii].TextureCoordinate.X = x * x2;
                                mesh.TexturedVertices[ii].TextureCoordinate.Y = z * y2;
                            }
                            ii++;
                        }
                    }
                }
                else
                {
                    for (int z = 0; z < sizeMultiplierZ; z++)
                    {
                        for (int x = 0; x < sizeMultiplierX; x++)
                        {
                            mesh.TexturedVertices[ii].Position = points[x][z];
                            if (coordinates != null)
                            {
                                mesh.TexturedVertices[ii].TextureCoordinate.X = coordinates[x][z].X;
                                mesh.TexturedVertices[ii].TextureCoordinate.Y = 1f - coordinates[x][z].Y;
                            }
                            else
                            {
                                mesh.TexturedVertices[ii].TextureCoordinate.X = x * x2;
                                mesh.TexturedVertices[ii].TextureCoordinate.Y = surfaceDepth2 - z * y2;
                            }
                            ii++;
                        }
                    }
                }
            }
            else if (fill == SurfaceFill.Paletted)
            {
                // Paletted fill stores an altitude per vertex instead of a colour. Both other
                // vertex arrays are dropped, and altitudes[x, z] is paired with each position in
                // the same row-major order.
                mesh.TexturedVertices = null;
                mesh.Vertices = null;
                mesh.VertexDefinitionType = VertexDefinitionType.PositionNormalColorAltitudeF;
                if (mesh.VerticesAltitudeF == null || mesh.VerticesAltitudeF.Length != pointCount)
                    mesh.VerticesAltitudeF = new VertexPositionNormalColorAltitudeF[pointCount];
                if (!useColorTable)
                {
                    for (int z = 0; z < sizeMultiplierZ; z++)
                    {
                        for (int x = 0; x < sizeMultiplierX; x++)
                        {
                            mesh.VerticesAltitudeF[ii].Altitude = altitudes[x, z];
                            mesh.VerticesAltitudeF[ii++].Position = points[x][z];
                        }
                    }
                }
            }
            else
            {
                // The colour fills only refresh positions here, keeping the colour written above
                // unless point colours are in use.
                for (int z = 0; z < sizeMultiplierZ; z++)
                {
                    for (int x = 0; x < sizeMultiplierX; x++)
                    {
                        mesh.Vertices[ii].Position = points[x][z];
                        if (usePointColors)
                            mesh.Vertices[ii].Color = colors[ii];
                        ii++;
                    }
                }
            }
            // Faces are reused only when all of these hold: reuseMesh is set, the grid size
            // matches the one recorded at the last rebuild, the caller's index buffer is a live
            // Direct3D IndexBuffer, and the old mesh still holds a 16- or 32-bit face array.
            IndexBuffer tempBuffer = indexBuffer as IndexBuffer;
            bool reuseFaces = (oldSurfaceMesh != null && previousSizeX == sizeX && previousSizeZ == sizeZ && tempBuffer != null && !tempBuffer.IsDisposed) && reuseMesh;
            if (oldSurfaceMesh != null && oldSurfaceMesh.FacesUShort == null && oldSurfaceMesh.FacesUInt == null)
            {
                reuseFaces = false;
            }
            if (!reuseFaces)
            {
                // Builds two triangles per cell as an indexed list. With a row width of 3, the
                // cell at row 0, column 0 gives (0, 1, 3) and (3, 1, 4): top-left, top-right,
                // bottom-left, then bottom-left, top-right, bottom-right.
                uint[] qt = new uint[triangleCount * 3];
                int qtCounter = 0;
                for (int x = 0; x < triangleCountZ; x++)
                {
                    for (int z = 0; z < triangleCountY; z++)
                    {
                        qt[qtCounter] = (uint)((x * sizeMultiplierX) + z);
                        qt[qtCounter + 1] = (uint)((x * sizeMultiplierX) + z + 1);
                        qt[qtCounter + 2] = (uint)(((x + 1) * sizeMultiplierX) + z);
                        qt[qtCounter + 3] = qt[qtCounter + 2];
                        qt[qtCounter + 4] = qt[qtCounter + 1];
                        qt[qtCounter + 5] = (uint)(((x + 1) * sizeMultiplierX) + z + 1);
                        qtCounter += 6;
                    }
                }

                // When mtqgj is Index32, the 32-bit list is stored as is; otherwise
                // GenerateFacesIndices converts it to the 16-bit array.
                if (mtqgj == IndexFormat.Index32)
                {
                    mesh.FacesUInt = qt;
                }
                else
                {
                    mesh.FacesUShort = GenerateFacesIndices(qt);
                }
                // Recording the size here is what lets the next call with the same dimensions take
                // the reuse path.
                previousSizeX = sizeX;
                previousSizeZ = sizeZ;
            }
            else
            {
                // Reuse path: restores the face arrays captured from the old mesh before the
                // vertex branches ran.
                mesh.FacesUShort = oldIndices16;
                mesh.FacesUInt = oldIndices32;
            }

            // Winding flag passed to the normal routines. It is true for counter-clockwise input
            // and is reversed by invertWinding, so clockwise together with invertWinding also
            // gives true.
            bool useMeshWindingOrder_autoSort = (!clockwise);
            if (invertWinding)
                useMeshWindingOrder_autoSort = !useMeshWindingOrder_autoSort;
            // With reuseMesh or keepNormals, normals are recomputed from the indexed faces. The
            // routine takes uint indices, so 16-bit faces are widened with ExpandIndices first.
            // The vertex array used follows the active fill: textured, then coloured, then
            // altitude.
            if (!skipNormals && (reuseMesh || keepNormals))
            {
                uint[] faces = mesh.FacesUInt;
                if (mtqgj == IndexFormat.Index16)
                    faces = ExpandIndices(mesh.FacesUShort);

                if (useColorTable)
                    RecalculateSurfaceMesh(mesh.TexturedVertices, faces, useMeshWindingOrder_autoSort);
                else if (mesh.Vertices != null)
                    RecalculateSurfaceMesh(mesh.Vertices, faces, useMeshWindingOrder_autoSort);
                else if (mesh.VerticesAltitudeF != null)
                    RecalculateSurfaceMesh(mesh.VerticesAltitudeF, faces, useMeshWindingOrder_autoSort);
            }
            // Without reuseMesh the mesh is cloned. Unless normals are kept or skipped, the
            // clone's normals are then computed from its vertex array alone, without the face
            // list.
            if (!reuseMesh)
            {
                mesh = (DxSurfaceMesh)CloneMesh(mesh);
                if (!keepNormals && !skipNormals)
                {
                    if (useColorTable)
                        CalculateTexturedNormalVectors(mesh.TexturedVertices, useMeshWindingOrder_autoSort);
                    else if (mesh.Vertices != null)
                        CalculateNormalVectors(mesh.Vertices, useMeshWindingOrder_autoSort);
                    else if (mesh.VerticesAltitudeF != null)
                        CalculateNormalVectors(mesh.VerticesAltitudeF, useMeshWindingOrder_autoSort);
                }
            }
            // The previous mesh (or, when none was given, the mesh before cloning) has its
            // resources released if it is no longer the final mesh. When the same object is still
            // in use, nothing is released.
            if (oldSurfaceMesh != mesh)
                DxMeshBase.ReleaseResources(oldSurfaceMesh);
            // Both refs now point at the final mesh, so the next call sees it as both current and
            // previous.
            previousMesh = mesh;
            surfaceMesh = mesh;

            // When createBuffers is set, the vertex buffer is always rebuilt from the caller's old
            // one. The index buffer is rebuilt only when faces were regenerated or the mesh lacks
            // one, so reused faces keep their existing buffer. The resulting vertex format is
            // reported back through vertexDefinitionType.
            if (createBuffers)
            {
                vertexBuffer = mesh.VertexBuffer = CreateVertexBuffer(vertexBuffer, mesh, false) as DxVertexBuffer;
                if (!reuseFaces || mesh.IndexBuffer == null)
                    indexBuffer = mesh.IndexBuffer = CreateIndexBuffer(indexBuffer, mesh, false) as DxIndexBuffer;
                if (mesh.VertexDefinitionType == VertexDefinitionType.PositionNormalTexture)
                {
                    vertexDefinitionType = VertexDefinitionType.PositionNormalTexture;
                    return;
                }
                vertexDefinitionType = mesh.VertexDefinitionType;
            }
        }

        /// <summary>
        /// Fills a grid-line mesh with one segment from each point to its right neighbour and one
        /// to the next row, adding offset to every endpoint. Colours are read row-major as colors[x
        /// + z * sizeX] and altitudes as altitudes[x, z].
        /// </summary>
        public override void UpdateWireframe(int sizeX, int sizeZ, ref DxMeshBase wireframeMesh, ref Vector3[][] points, ref int[] colors, LineStyle lineStyle, int color, float lineWidth, LinePattern linePattern, int patternScale, Vector3 offset, bool useColors, bool useAltitudes, float[,] altitudes)
        {
            DxSurfaceMesh mesh = null;
            if (wireframeMesh is DxSurfaceMesh)
                mesh = wireframeMesh as DxSurfaceMesh;
            else
            {
                mesh = new DxSurfaceMesh(this);
                wireframeMesh = mesh;
            }

            // Total segments are the horizontal ones per row plus the vertical ones per column. A
            // 3 × 2 grid gives 2 × 2 + 3 × 1 = 7 segments and 14 endpoints.
            int lineCount = sizeZ * (sizeX - 1) + sizeX * (sizeZ - 1);
            // Non-thin styles first collect endpoint pairs with their altitudes or colours;
            // altitudes win when both flags are set. The mesh is then replaced by one built by the
            // grid mesh helpers.
            if (lineStyle != LineStyle.Thin)
            {
                int index = 0;
                Vector3[] linePoints = new Vector3[lineCount * 2];
                float[] lineAltitudes = null;
                ColorRD[] lineColors = null;
                if (useAltitudes)
                    lineAltitudes = new float[lineCount * 2];
                else if (useColors)
                    lineColors = new ColorRD[lineCount * 2];

                // Each grid point emits its rightward segment before its downward one. Every
                // branch visits points in this order, so the data at index and index + 1 belong to
                // the same segment.
                for (int z = 0; z < sizeZ; z++)
                {
                    for (int x = 0; x < sizeX; x++)
                    {
                        if (x < sizeX - 1)
                        {
                            if (useAltitudes)
                            {
                                lineAltitudes[index] = altitudes[x, z];
                                lineAltitudes[index + 1] = altitudes[x + 1, z];
                            }
                            else if (useColors)
                            {
                                lineColors[index] = ColorRD.FromArgb(colors[x + z * sizeX]);
                                lineColors[index + 1] = ColorRD.FromArgb(colors[x + 1 + z * sizeX]);
                            }
                            linePoints[index] = points[x][z] + offset;
                            linePoints[index + 1] = points[x + 1][z] + offset;
                            index += 2;
                        }
                        if (z < sizeZ - 1)
                        {
                            if (useAltitudes)
                            {
                                lineAltitudes[index] = altitudes[x, z];
                                lineAltitudes[index + 1] = altitudes[x, z + 1];
                            }
                            else if (useColors)
                            {
                                lineColors[index] = ColorRD.FromArgb(colors[x + z * sizeX]);
                                lineColors[index + 1] = ColorRD.FromArgb(colors[x + (z + 1) * sizeX]);
                            }
                            linePoints[index] = points[x][z] + offset;
                            linePoints[index + 1] = points[x][z + 1] + offset;
                            index += 2;
                        }
                    }
                }

                // The existing mesh, including one just created above, is disposed before the new
                // grid mesh takes its place in wireframeMesh.
                RenderingEngineBase.DisposeAndClear<DxMeshBase>(ref wireframeMesh);
                if (useAltitudes)
                {
                    wireframeMesh = CreateSurfaceGridMesh(linePoints, true, lineWidth, lineStyle, linePattern, patternScale, LineCap.Flat, lineAltitudes);
                    return;
                }
                if (useColors)
                {
                    wireframeMesh = CreateSurfaceGridMeshInternal(linePoints, true, lineWidth, lineStyle, linePattern, patternScale, LineCap.Flat, lineColors, LineAlignment.Center);
                    return;
                }
                wireframeMesh = CreateSurfaceGridMeshInternal(linePoints, true, lineWidth, lineStyle, linePattern, patternScale, LineCap.Flat, ColorRD.FromArgb(color), LineAlignment.Center);
                return;
            }

            // Thin lines are written directly into vertex arrays on the existing mesh. Dotted
            // patterns use point primitives, with an altitude-carrying variant; every other
            // pattern uses line lists.
            mesh.LinePattern = linePattern;
            mesh.PatternScale = patternScale;
            mesh.LineCap = LineCap.Flat;
            mesh.LineWidth = lineWidth;
            if (linePattern == LinePattern.Dotted)
                mesh.VertexDefinitionType = useAltitudes ? VertexDefinitionType.PointsAltitude : VertexDefinitionType.Points;
            else
                mesh.VertexDefinitionType = VertexDefinitionType.Lines;

            Vector3[] segmentPoints;
            int[] segmentColors;
            if (useAltitudes)
            {
                // Solid altitude lines: each endpoint carries its own altitude, filling exactly
                // lineCount * 2 vertices.
                if (linePattern == LinePattern.Solid)
                {
                    mesh.AltitudeLineVertices = new VertexPositionAltitude[lineCount * 2];
                    int index = 0;
                    for (int z = 0; z < sizeZ; z++)
                    {
                        for (int x = 0; x < sizeX; x++)
                        {
                            if (x < sizeX - 1)
                            {
                                mesh.AltitudeLineVertices[index++] = new VertexPositionAltitude(points[x][z] + offset, altitudes[x, z]);
                                mesh.AltitudeLineVertices[index++] = new VertexPositionAltitude(points[x + 1][z] + offset, altitudes[x + 1, z]);
                            }
                            if (z < sizeZ - 1)
                            {
                                mesh.AltitudeLineVertices[index++] = new VertexPositionAltitude(points[x][z] + offset, altitudes[x, z]);
                                mesh.AltitudeLineVertices[index++] = new VertexPositionAltitude(points[x][z + 1] + offset, altitudes[x, z + 1]);
                            }
                        }
                    }
                    return;
                }

                // Patterned altitude lines: CreatePatternedLine splits each segment, and altitude
                // is interpolated linearly along the returned vertices by k / (Length - 1). With 5
                // vertices running from altitude 10 to 20, k = 2 gets 15. The list capacity is
                // only a starting size and grows if patterns produce more vertices.
                List<VertexPositionAltitude> altitudeVertices = new List<VertexPositionAltitude>(lineCount * 2 * 2);
                segmentPoints = new Vector3[2];
                segmentColors = new int[] { 0, int.MaxValue };
                for (int z = 0; z < sizeZ; z++)
                {
                    for (int x = 0; x < sizeX; x++)
                    {
                        if (x < sizeX - 1)
                        {
                            segmentPoints[0] = points[x][z] + offset;
                            segmentPoints[1] = points[x + 1][z] + offset;
                            LineVertex[] patterned = CreatePatternedLine(segmentPoints, null, true, linePattern, patternScale, segmentColors);
                            for (int k = 0; k < patterned.Length; k++)
                            {
                                float altitude = altitudes[x, z] + (float)k / (patterned.Length - 1) * (altitudes[x + 1, z] - altitudes[x, z]);
                                altitudeVertices.Add(new VertexPositionAltitude(patterned[k].Position, altitude));
                            }
                        }
                        if (z < sizeZ - 1)
                        {
                            segmentPoints[0] = points[x][z] + offset;
                            segmentPoints[1] = points[x][z + 1] + offset;
                            LineVertex[] patterned = CreatePatternedLine(segmentPoints, null, true, linePattern, patternScale, segmentColors);
                            for (int k = 0; k < patterned.Length; k++)
                            {
                                float altitude = altitudes[x, z] + (float)k / (patterned.Length - 1) * (altitudes[x, z + 1] - altitudes[x, z]);
                                altitudeVertices.Add(new VertexPositionAltitude(patterned[k].Position, altitude));
                            }
                        }
                    }
                }
                mesh.AltitudeLineVertices = altitudeVertices.ToArray();
                return;
            }

            // Solid coloured lines: endpoint colours come from colors when useColors is set;
            // otherwise every vertex gets color.
            if (linePattern == LinePattern.Solid)
            {
                mesh.LineVertices = new VertexPositionColor[lineCount * 2];
                int index = 0;
                for (int z = 0; z < sizeZ; z++)
                {
                    for (int x = 0; x < sizeX; x++)
                    {
                        if (x < sizeX - 1)
                        {
                            mesh.LineVertices[index] = new VertexPositionColor(points[x][z] + offset, useColors ? colors[z * sizeX + x] : color);
                            mesh.LineVertices[index + 1] = new VertexPositionColor(points[x + 1][z] + offset, useColors ? colors[z * sizeX + x + 1] : color);
                            index += 2;
                        }
                        if (z < sizeZ - 1)
                        {
                            mesh.LineVertices[index] = new VertexPositionColor(points[x][z] + offset, useColors ? colors[z * sizeX + x] : color);
                            mesh.LineVertices[index + 1] = new VertexPositionColor(points[x][z + 1] + offset, useColors ? colors[(z + 1) * sizeX + x] : color);
                            index += 2;
                        }
                    }
                }
                return;
            }

            // Patterned coloured lines: each segment's end colours are passed to
            // CreatePatternedLine, and its vertices are copied with the colours it returns.
            // segmentPoints and segmentColors are refilled for every segment.
            List<VertexPositionColor> colorVertices = new List<VertexPositionColor>(lineCount * 2 * 2);
            segmentPoints = new Vector3[2];
            segmentColors = new int[] { 0, 1 };
            for (int z = 0; z < sizeZ; z++)
            {
                for (int x = 0; x < sizeX; x++)
                {
                    if (x < sizeX - 1)
                    {
                        segmentPoints[0] = points[x][z] + offset;
                        segmentPoints[1] = points[x + 1][z] + offset;
                        segmentColors[0] = useColors ? colors[z * sizeX + x] : color;
                        segmentColors[1] = useColors ? colors[z * sizeX + x + 1] : color;
                        foreach (LineVertex vertex in CreatePatternedLine(segmentPoints, null, true, linePattern, patternScale, segmentColors))
                            colorVertices.Add(new VertexPositionColor(vertex.Position, vertex.Color));
                    }
                    if (z < sizeZ - 1)
                    {
                        segmentPoints[0] = points[x][z] + offset;
                        segmentPoints[1] = points[x][z + 1] + offset;
                        segmentColors[0] = useColors ? colors[z * sizeX + x] : color;
                        segmentColors[1] = useColors ? colors[(z + 1) * sizeX + x] : color;
                        foreach (LineVertex vertex in CreatePatternedLine(segmentPoints, null, true, linePattern, patternScale, segmentColors))
                            colorVertices.Add(new VertexPositionColor(vertex.Position, vertex.Color));
                    }
                }
            }
            mesh.LineVertices = colorVertices.ToArray();
        }

        /// <summary>
        /// Builds a wide line mesh that carries altitudes instead of colours. Each endpoint's index
        /// i is encoded as its colour. After CreateSurfaceGridMeshInternal generates the geometry,
        /// each vertex's Color is read back as an index into altitudes, so a vertex derived from
        /// endpoint 7 gets altitudes[7].
        /// </summary>
        private DxMeshBase CreateSurfaceGridMesh(Vector3[] points, bool separateSegments, float lineWidth, LineStyle lineStyle, LinePattern linePattern, int patternScale, LineCap lineCap, float[] altitudes)
        {
            ColorRD[] colors = new ColorRD[altitudes.Length];
            for (int i = 0; i < colors.Length; i++)
                colors[i] = ColorRD.FromArgb(i);
            DxSurfaceMesh result = (DxSurfaceMesh)CreateSurfaceGridMeshInternal(points, separateSegments, lineWidth, lineStyle, linePattern, patternScale, lineCap, colors, LineAlignment.Center);
            // Positions and normals are copied into altitude vertices and the coloured array is
            // dropped. InitializeAltitudesAndColors then runs on the finished altitude data.
            result.VerticesAltitudeF = new VertexPositionNormalColorAltitudeF[result.Vertices.Length];
            for (int i = 0; i < result.Vertices.Length; i++)
            {
                result.VerticesAltitudeF[i].Position.X = result.Vertices[i].Position.X;
                result.VerticesAltitudeF[i].Position.Y = result.Vertices[i].Position.Y;
                result.VerticesAltitudeF[i].Position.Z = result.Vertices[i].Position.Z;
                result.VerticesAltitudeF[i].Normal = result.Vertices[i].Normal;
                result.VerticesAltitudeF[i].Altitude = altitudes[result.Vertices[i].Color];
            }
            result.Vertices = null;
            result.InitializeAltitudesAndColors();
            return result;
        }

        /// <summary>
        /// Turns each polyline in pointLines into waterfall geometry, reusing waterfallMesh when it
        /// is already a DxSurfaceMesh.
        /// </summary>
        public override void CreateWaterfallMesh(ref DxMeshBase waterfallMesh, int waterfallLineCount, List<Vector3[]> pointLines, int color, double lineWidth, Vector3 physicalAlignment, double depth = 0)
        {
            DxSurfaceMesh result = null;
            if (waterfallMesh is DxSurfaceMesh)
                result = waterfallMesh as DxSurfaceMesh;
            else
            {
                result = new DxSurfaceMesh(this);
                waterfallMesh = result;
            }

            // Widths up to 1 use a plain line list offset by physicalAlignment, with every vertex
            // in the single colour. Each consecutive pair of points becomes one segment, and
            // polylines with fewer than two points add nothing. waterfallLineCount must be at
            // least the total segment count; polylines of 4 and 3 points need 5.
            if (lineWidth <= 1)
            {
                result.LineVertices = new VertexPositionColor[waterfallLineCount * 2];
                result.VertexDefinitionType = VertexDefinitionType.Lines;
                Vector3 vector1, vector2;
                int index = 0;
                foreach (Vector3[] pointData in pointLines)
                {
                    int count = pointData.Length;
                    if (count > 1)
                    {
                        for (int j = 1; j < count; j++)
                        {
                            vector1 = pointData[j - 1];
                            vector2 = pointData[j];
                            result.LineVertices[index].X = vector1.X + physicalAlignment.X;
                            result.LineVertices[index].Y = vector1.Y + physicalAlignment.Y;
                            result.LineVertices[index].Z = vector1.Z + physicalAlignment.Z;
                            result.LineVertices[index].Color = color;
                            index++;
                            result.LineVertices[index].X = vector2.X + physicalAlignment.X;
                            result.LineVertices[index].Y = vector2.Y + physicalAlignment.Y;
                            result.LineVertices[index].Z = vector2.Z + physicalAlignment.Z;
                            result.LineVertices[index].Color = color;
                            index++;
                        }
                    }
                }
                return;
            }
            // Wider lines become one flat-capped, solid, edge-aligned strip mesh per polyline,
            // with depth passed as the width argument. The strips are batched into a single mesh
            // that replaces the disposed previous one.
            List<DxSurfaceMesh> lineMeshes = new List<DxSurfaceMesh>(pointLines.Count);
            foreach (Vector3[] pointData in pointLines)
            {
                DxSurfaceMesh mesh = (DxSurfaceMesh)CreateSurfaceGridMeshInternal(pointData, false, (float)depth, LineStyle.Wide, LinePattern.Solid, 1, LineCap.Flat, (ColorRD)color, LineAlignment.Edge);
                lineMeshes.Add(mesh);
            }
            DxMeshBase.DisposeMesh(ref waterfallMesh);
            waterfallMesh = CreateMeshesBatch(lineMeshes);
        }
        #endregion
    }
}
