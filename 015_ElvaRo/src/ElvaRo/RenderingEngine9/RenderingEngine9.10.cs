/*
 * Builds DirectX 9 vertex and index data for engine meshes and for generated shapes.
 * UpdateMeshDrawData walks a chain of meshes linked through Next and expands each mesh's index
 * lists into flat per-vertex arrays. Those arrays hold colored triangles or lines, or textured
 * triangles when the material carries a bitmap, and each mesh's old DrawData3DDirectX is disposed
 * and replaced. UpdateMeshColors feeds new colors back through UpdateMeshDrawData, while
 * UpdateMeshBitmap only swaps the texture on draw data that must already exist. CreateBox,
 * CreateSphere and CreateCylinder build closed shapes with per-vertex normals and choose 16- or
 * 32-bit indices from m_indexBufferFormat, and Create3DBoxTube fills a tube and its outline from
 * plane-specific vertex builders.
 */
namespace ElvaRo.RenderingEngine9
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;
    using SharpDX;
    /// <summary>
    /// DirectX9 Rendering engine for LanneRen.
    /// </summary>
    internal partial class RenderingEngine9 : RenderingEngineBase
    {
        /// <summary>
        /// Every mesh in the chain reads vertices, colors, normals and UVs from the root's
        /// ObjectFileData and uses the root's winding flag. Face lists are read three indices at a
        /// time, and the normal fallback reads i+1 and i+2, so VerticeIndex.Count must be a
        /// multiple of three.
        /// </summary>
        public override void UpdateMeshDrawData(EngineMesh rootMesh)
        {
            EngineMesh mesh = rootMesh;
            ObjectFileDataBase obj = rootMesh.ObjectFileData;
            // Chooses the operand order of the face-normal cross product, so the computed normal
            // flips with the declared winding.
            bool cw = rootMesh.Clockwise;
            
            while (mesh != null)//Multimesh
            {
                
                // Meshes without a texture become colored triangles or colored lines, and meshes
                // with one become textured triangles.
                if (mesh.Material.texture == null) //Color faces
                {
                    DrawData3DDirectX dd = new DrawData3DDirectX(this);
                    // Used for every vertex of this mesh when the object has no per-vertex color
                    // table.
                    int meshColor = mesh.Material.material.m_diffuseColor.ToArgb();
                    if (mesh.MeshType == MeshType.Face)
                    {
                        dd.Type = DrawDataType3D.TriangleListPrimitives;
                        int i_ctr = mesh.VerticeIndex.Count;
                        // Both index arrays are cleared because the vertices are written out in
                        // draw order, with three consecutive entries per triangle and no shared
                        // vertices.
                        dd.Indices32 = null;
                        dd.Indices16 = null;
                        PositionNormalColored[] colorObj = new PositionNormalColored[i_ctr];

                        Vector3 lastnorm = new Vector3();
                        for (int i = 0; i < i_ctr; i += 3)
                        {
                            // First vertex of the current triangle, used as the shared corner of
                            // both edge vectors in the face normal.
                            int c0 = mesh.VerticeIndex[i];
                            for (int k = 0; k < 3; k++)
                            {
                                PositionNormalColored pnc = default(PositionNormalColored);
                                int id = i + k;
                                int cN = mesh.VerticeIndex[id];
                                pnc.Position = new Vector3(obj.Vertices[cN].X, obj.Vertices[cN].Y, obj.Vertices[cN].Z);
                                if (obj.VerticeColors != null)
                                    pnc.Color = obj.VerticeColors[cN];
                                else
                                    pnc.Color = meshColor;

                                // With no normal index list, normals are looked up by the vertex
                                // index itself, so Normals is expected to parallel Vertices.
                                int n3 = cN;

                                // A normal index list shorter than the vertex index list falls
                                // back to the vertex index for the missing entries.
                                if (mesh.NormalIndex != null && id < mesh.NormalIndex.Count)
                                    n3 = mesh.NormalIndex[id];

                                // An out-of-range normal index, or a missing normal table, drops
                                // through to the computed face normal.
                                if (obj.Normals != null && n3 < obj.Normals.Length)
                                {
                                    pnc.Normal = obj.Normals[n3];
                                    if (!pnc.Normal.IsNormalized)
                                        pnc.Normal.Normalize();
                                    lastnorm = pnc.Normal;
                                }
                                else if (k == 0)//calculate normal for only first vertex
                                {
                                    // The face normal is computed only at k == 0, and k = 1 and 2
                                    // then reuse it through lastnorm, so the triangle shades flat.
                                    // Example with cw and corners (0,0,0), (1,0,0), (0,1,0):
                                    // Cross((-1,0,0), (0,-1,0)) = (0,0,1), and the
                                    // counter-clockwise order gives (0,0,-1).
                                    int c1 = mesh.VerticeIndex[i + 1];
                                    int c2 = mesh.VerticeIndex[i + 2];
                                    if (cw)
                                        pnc.Normal = Vector3.Cross(obj.Vertices[c0] - obj.Vertices[c1], obj.Vertices[c0] - obj.Vertices[c2]);
                                    else pnc.Normal = Vector3.Cross(obj.Vertices[c0] - obj.Vertices[c2], obj.Vertices[c0] - obj.Vertices[c1]);

                                    pnc.Normal.Normalize();
                                    // A degenerate triangle with collinear or repeated corners
                                    // yields a zero cross product. On the very first triangle
                                    // lastnorm is still (0,0,0), so the zero normal stays.
                                    if (pnc.Normal.X == 0f && pnc.Normal.Y == 0f && pnc.Normal.Z == 0f)
                                        pnc.Normal = lastnorm;//If normalize vector is zero (happens with bad winding), use previous vector or it will cause divide by zero
                                    lastnorm = pnc.Normal;
                                }
                                else
                                    pnc.Normal = lastnorm;

                                // The output slot equals the position in VerticeIndex, so colorObj
                                // lines up one-to-one with the index list.
                                colorObj[id] = pnc;
                            }
                        }
                        dd.PrimitiveVerticesWithNormals = colorObj;
                    }
                    else
                    {
                        // Each index becomes one vertex, and consecutive pairs form line segments.
                        // Line vertices carry position and color only, with no normal.
                        dd.Type = DrawDataType3D.LineListPrimitives;
                        int i_ctr = mesh.VerticeIndex.Count;
                        PositionColored[] line = new PositionColored[i_ctr];
                        for (int i = 0; i < i_ctr; i++)
                        {
                            PositionColored pc = default(PositionColored);
                            int cN = mesh.VerticeIndex[i];
                            pc.Position = obj.Vertices[cN];

                            if (obj.VerticeColors != null)
                                pc.Color = obj.VerticeColors[cN];
                            else
                                pc.Color = meshColor;
                            line[i] = pc;
                        }
                        dd.PrimitiveVertices = line;
                    }

                    // The previous draw data is disposed before being replaced so that the
                    // resources it holds are released rather than orphaned.
                    if (mesh.DrawData != null)
                    {
                        mesh.DrawData.Dispose();
                    }
                    mesh.DrawData = dd;
                }
                else //texture faces
                {
                    DrawData3DDirectX dd = new DrawData3DDirectX(this);
                    // A fresh texture is created from the material bitmap on every rebuild.
                    dd.TextureID = CreateTexture(mesh.Material.texture, 255);
                    dd.Type = DrawDataType3D.TexturedTriangleListPrimitives;
                    EngineMesh current = mesh;
                    int i_ctr = current.VerticeIndex.Count;
                    dd.Indices32 = null;
                    dd.Indices16 = null;
                    // A list is grown here, but it ends up with exactly VerticeIndex.Count
                    // entries, just like the colored path's array.
                    List<PositionNormalTextured> texturedObject = new List<PositionNormalTextured>();
                    Vector3 lastnorm = new Vector3();

                    for (int i = 0; i < i_ctr; i += 3)
                    {
                        int firstVertexId = mesh.VerticeIndex[i];
                        for (int k = 0; k < 3; k++)
                        {
                            PositionNormalTextured pnt = default(PositionNormalTextured);
                            int id = i + k;
                            int cN = mesh.VerticeIndex[id];
                            pnt.Position = new Vector3(obj.Vertices[cN].X, obj.Vertices[cN].Y, obj.Vertices[cN].Z);

                            // A missing or out-of-range texture coordinate index leaves Tuv at its
                            // default of (0,0).
                            if (mesh.TUIndex != null && id < mesh.TUIndex.Count)
                            {
                                int tu = mesh.TUIndex[id];
                                if (tu < obj.TU.Length)
                                    pnt.Tuv = obj.TU[tu];
                            }

                            // Unlike the colored path, there is no fallback to the vertex index.
                            // Without a normal index entry, int.MaxValue fails the length check
                            // below, and the face normal is computed instead.
                            int n3 = int.MaxValue;

                            if (mesh.NormalIndex != null && id < mesh.NormalIndex.Count)
                                n3 = mesh.NormalIndex[id];

                            if (obj.Normals != null && n3 < obj.Normals.Length)
                            {
                                pnt.Normal = obj.Normals[n3];
                                // Normals that are not unit length are normalized in place rather
                                // than rejected.
                                if (!pnt.Normal.IsNormalized) //invalid normal, recalc
                                    pnt.Normal.Normalize();
                                lastnorm = pnt.Normal;

                            }
                            else if (k == 0) //calculate normal for only first vertex
                            {
                                int c1 = mesh.VerticeIndex[i + 1];
                                int c2 = mesh.VerticeIndex[i + 2];
                                if (cw)
                                    pnt.Normal = Vector3.Cross(obj.Vertices[firstVertexId] - obj.Vertices[c1], obj.Vertices[firstVertexId] - obj.Vertices[c2]);
                                else pnt.Normal = Vector3.Cross(obj.Vertices[firstVertexId] - obj.Vertices[c2], obj.Vertices[firstVertexId] - obj.Vertices[c1]);

                                pnt.Normal.Normalize();
                                if (pnt.Normal.X == 0f && pnt.Normal.Y == 0f && pnt.Normal.Z == 0f)
                                    pnt.Normal = lastnorm;//If normalize vector is zero (happens with bad winding), use previous vector or it will cause divide by zero
                                lastnorm = pnt.Normal;
                            }
                            else
                                pnt.Normal = lastnorm;

                            texturedObject.Add(pnt);
                        }

                    }
                    // The textured vertices go into their own array, and
                    // PrimitiveVerticesWithNormals and PrimitiveVertices stay unset on this draw
                    // data.
                    dd.PositionNormalTextured = texturedObject.ToArray();
                    if (mesh.DrawData != null)
                    {
                        mesh.DrawData.Dispose();
                    }
                    mesh.DrawData = dd;
                }
                // Advances along the chain, and the loop ends when Next is null.
                mesh = mesh.Next;
            }
        }

        public override void GetMeshPoints(object mesh, Matrix wMatrix, out float[] aX, out float[] aY, out float[] aZ)
        {
            // The cast yields null for anything that is not an EngineMesh, and that null is passed
            // straight on.
            GetEngineMeshPoints(mesh as EngineMesh, wMatrix, out aX, out aY, out aZ);
        }

        /// <summary>
        /// Only the material bitmap and the texture handle change, while vertex arrays and the draw
        /// type stay as built. DrawData must already be a DrawData3DDirectX, and a negative
        /// TextureID means there is no texture to dispose.
        /// </summary>
        public override void UpdateMeshBitmap(EngineMesh mesh, IBitmapData bitmap)
        {
            if (mesh != null)
            {
                EngineMesh cMesh = mesh;
                cMesh.Material.texture = bitmap;
                DrawData3DDirectX dd = cMesh.DrawData as DrawData3DDirectX;
                if (0 <= dd.TextureID)
                    DisposeTexture(dd.TextureID);
                dd.TextureID = CreateTexture(bitmap, 255);
            }
        }

        /// <summary>
        /// The rebuild starts at this mesh, so it and every mesh after it through Next are
        /// regenerated using this mesh's ObjectFileData and winding.
        /// </summary>
        public override void UpdateMeshColors(EngineMesh mesh, int[] colors)
        {
            if (mesh != null)
            {
                EngineMesh cMesh = mesh;
                cMesh.UpdateColors(colors);
                UpdateMeshDrawData(cMesh);
            }
        }

        /// <summary>
        /// Returns the identity index list 0..n-1, for example n = 4 gives {0,1,2,3}, which suits
        /// vertices already laid out in draw order.
        /// </summary>
        private ushort[] GenerateIndexs16(int indexListSize)
        {
            ushort[] rFaceIndex;
            ushort i;
            rFaceIndex = new ushort[indexListSize];
            for (i = 0; i < indexListSize; i++)
            {
                rFaceIndex[i] = i;
            }
            return rFaceIndex;
        }

        private uint[] GenerateIndexs32(int indexListSize)
        {
            uint[] rFaceIndex;
            uint i;
            rFaceIndex = new uint[indexListSize];
            for (i = 0; i < indexListSize; i++)
            {
                rFaceIndex[i] = i;
            }
            return rFaceIndex;
        }

        /// <summary>
        /// Parses Wavefront OBJ text into a flat triangle list colored a fixed grey (135,135,135).
        /// Lines are split on '\n' only, and each face line must carry at least three entries of
        /// the form v/vt/vn with 1-based indices. Only the first three entries of a face are read.
        /// </summary>
        private PositionNormalColored[] ObjParser(string modelString)
        {
            List<PositionNormalColored> rObject = new List<PositionNormalColored>();
            List<Vector3> v = new List<Vector3>();
            List<Vector3> vn = new List<Vector3>();
            char[] spliter1 = { '\n' };
            string[] strArr = modelString.Split(spliter1);

            char[] spliter = { ' ' };
            char[] spliter2 = { '/' };
            foreach (string strItem in strArr)
            {
                // Replace collapses each pair of spaces once, so four spaces become two. Runs
                // longer than two spaces still leave empty tokens.
                String[] s_split = strItem.Replace("  ", " ").Split(spliter);
                // The tests use Contains rather than an exact match, so "vn" and "vt" are checked
                // before "v", because both also contain 'v'.
                if (s_split[0].Contains("vn"))//Normals
                    vn.Add(new Vector3(float.Parse(s_split[1], CultureInfo.InvariantCulture), float.Parse(s_split[2], CultureInfo.InvariantCulture), float.Parse(s_split[3], CultureInfo.InvariantCulture)));
                else if (s_split[0].Contains("vt"))//UV's
                {
                    // Texture coordinates are ignored, because the output vertex type has no UV.
                    continue;
                }
                else if (s_split[0].Contains("v"))//Vertexes
                {
                    v.Add(new Vector3(float.Parse(s_split[1], CultureInfo.InvariantCulture), float.Parse(s_split[2], CultureInfo.InvariantCulture), float.Parse(s_split[3], CultureInfo.InvariantCulture)));
                }
                else if (s_split[0].Contains("f"))//Vertex order
                {
                    for (int i = 1; i <= 3; i++)
                    {
                        String[] s_split2 = (s_split[i].Split(spliter2));
                        PositionNormalColored positionObj;
                        // OBJ indices are 1-based: "f 3/1/2 ..." takes v[2] as the position and
                        // vn[1] as the normal. The middle texture field is skipped.
                        positionObj.Position = v[int.Parse(s_split2[0]) - 1];
                        positionObj.Normal = vn[int.Parse(s_split2[2]) - 1];
                        positionObj.Color = ColorRD.FromArgb(135, 135, 135).ToArgb();
                        rObject.Add(positionObj);
                    }
                }
            }
            return rObject.ToArray();
        }

        /// <summary>
        /// Builds an axis-aligned box centered on the origin, for example width 2 spans x from -1
        /// to 1. It has 24 vertices, four per face and unshared, so each face keeps its own flat
        /// normal.
        /// </summary>
        public override DrawData CreateBox(float width, float height, float depth)
        {
            DrawData3DDirectX dd = new DrawData3DDirectX(this);
            dd.Type = DrawDataType3D.TriangleListPrimitives;
            int j = 0;
            float x = width / 2;
            float y = height / 2;
            float z = depth / 2;
            PositionNormalColored[] vertObject = new PositionNormalColored[24];

            // Faces are written in the order -Z, +X, +Z, -X, +Y, -Y, with four corners each, and
            // the index table below depends on this order.
            vertObject[j].Position = new Vector3(-x, -y, -z);
            vertObject[j++].Normal = new Vector3(0, 0, -1);
            vertObject[j].Position = new Vector3(-x, y, -z);
            vertObject[j++].Normal = new Vector3(0, 0, -1);
            vertObject[j].Position = new Vector3(x, -y, -z);
            vertObject[j++].Normal = new Vector3(0, 0, -1);
            vertObject[j].Position = new Vector3(x, y, -z);
            vertObject[j++].Normal = new Vector3(0, 0, -1);
            vertObject[j].Position = new Vector3(x, -y, -z);
            vertObject[j++].Normal = new Vector3(1, 0, 0);
            vertObject[j].Position = new Vector3(x, y, -z);
            vertObject[j++].Normal = new Vector3(1, 0, 0);
            vertObject[j].Position = new Vector3(x, -y, z);
            vertObject[j++].Normal = new Vector3(1, 0, 0);
            vertObject[j].Position = new Vector3(x, y, z);
            vertObject[j++].Normal = new Vector3(1, 0, 0);
            vertObject[j].Position = new Vector3(x, -y, z);
            vertObject[j++].Normal = new Vector3(0, 0, 1);
            vertObject[j].Position = new Vector3(x, y, z);
            vertObject[j++].Normal = new Vector3(0, 0, 1);
            vertObject[j].Position = new Vector3(-x, -y, z);
            vertObject[j++].Normal = new Vector3(0, 0, 1);
            vertObject[j].Position = new Vector3(-x, y, z);
            vertObject[j++].Normal = new Vector3(0, 0, 1);
            vertObject[j].Position = new Vector3(-x, -y, z);
            vertObject[j++].Normal = new Vector3(-1, 0, 0);
            vertObject[j].Position = new Vector3(-x, y, z);
            vertObject[j++].Normal = new Vector3(-1, 0, 0);
            vertObject[j].Position = new Vector3(-x, -y, -z);
            vertObject[j++].Normal = new Vector3(-1, 0, 0);
            vertObject[j].Position = new Vector3(-x, y, -z);
            vertObject[j++].Normal = new Vector3(-1, 0, 0);
            vertObject[j].Position = new Vector3(-x, y, -z);
            vertObject[j++].Normal = new Vector3(0, 1, 0);
            vertObject[j].Position = new Vector3(-x, y, z);
            vertObject[j++].Normal = new Vector3(0, 1, 0);
            vertObject[j].Position = new Vector3(x, y, -z);
            vertObject[j++].Normal = new Vector3(0, 1, 0);
            vertObject[j].Position = new Vector3(x, y, z);
            vertObject[j++].Normal = new Vector3(0, 1, 0);
            vertObject[j].Position = new Vector3(x, -y, -z);
            vertObject[j++].Normal = new Vector3(0, -1, 0);
            vertObject[j].Position = new Vector3(x, -y, z);
            vertObject[j++].Normal = new Vector3(0, -1, 0);
            vertObject[j].Position = new Vector3(-x, -y, -z);
            vertObject[j++].Normal = new Vector3(0, -1, 0);
            vertObject[j].Position = new Vector3(-x, -y, z);
            vertObject[j++].Normal = new Vector3(0, -1, 0);

            // Every vertex is white, so any tint has to come from elsewhere.
            int white = ColorRD.White.ToArgb();
            for (int i = 0; i < j; i++)
                vertObject[i].Color = white;

            // Each face's four vertices a, b, c, d become triangles (a,b,c) and (c,b,d), giving 6
            // faces × 6 = 36 indices. The first face uses corners 0–3.
            uint[] indexBuffer = { 0, 1, 2, 2, 1, 3, 4, 5, 6, 6, 5, 7,
                                        8, 9, 10, 10, 9, 11, 12, 13, 14, 14, 13, 15,
                                        16, 17, 18, 18, 17, 19, 20, 21, 22, 22, 21, 23};

            // The 32-bit table is converted only when the engine's index buffer format is 16-bit.
            if (m_indexBufferFormat == IndexBufferFormat.Format16)
                dd.Indices16 = ConvertIndices32To16(indexBuffer);
            else
                dd.Indices32 = indexBuffer;

            dd.PrimitiveVerticesWithNormals = vertObject;

            return dd;
        }

        /// <summary>
        /// Reuses dd and ddEdge when they already hold DirectX draw data, and otherwise creates new
        /// objects and writes them back through the ref parameters. The plane argument (XY, XZ or
        /// YZ) selects which builder fills the tube and edge geometry.
        /// </summary>
        public override void Create3DBoxTube(ref DrawData dd, ref DrawData ddEdge, ZoomBoxStyle style, bool showZoomOutCross, Vector3 frontTopLeft, Vector3 backBottomRight, int color, LinePattern linePattern, int patternScale, LineAntialias lineAA, int colorEdge, Plane3D plane)
        {
            DrawData3DDirectX ddObj = null;
            DrawData3DDirectX edgeObj = null;

            Vector3[] vertices = null;
            Vector3[] normals = null;
            uint[] tubeIndexes = null;
            Vector3[] edgeVertices = null;
            uint[] edgeIndexes = null;

            if (dd is DrawData3DDirectX)
                ddObj = dd as DrawData3DDirectX;
            else
            {
                ddObj = new DrawData3DDirectX(this);
                ddObj.Type = DrawDataType3D.TriangleListPrimitives;
                dd = ddObj;
            }

            if (ddEdge is DrawData3DDirectX)
                edgeObj = ddEdge as DrawData3DDirectX;
            else
            {
                edgeObj = new DrawData3DDirectX(this);
                edgeObj.Type = DrawDataType3D.LineListPrimitives;
                ddEdge = edgeObj;
            }

            if (plane == Plane3D.XY)
                CreateBoxTube3DVerticesPlaneXY(style, showZoomOutCross, frontTopLeft, backBottomRight,
                    out vertices, out normals, out tubeIndexes, out edgeVertices, out edgeIndexes);
            else if (plane == Plane3D.XZ)
                CreateBoxTube3DVerticesPlaneXZ(style, showZoomOutCross, frontTopLeft, backBottomRight,
                    out vertices, out normals, out tubeIndexes, out edgeVertices, out edgeIndexes);
            else if (plane == Plane3D.YZ)
                CreateBoxTube3DVerticesPlaneYZ(style, showZoomOutCross, frontTopLeft, backBottomRight,
                    out vertices, out normals, out tubeIndexes, out edgeVertices, out edgeIndexes);

            // Every tube vertex gets the same color. The normals come from the builder, with one
            // per vertex.
            int ctr = vertices.Length;
            ddObj.PrimitiveVerticesWithNormals = new PositionNormalColored[ctr];
            for (int i = 0; i < ctr; i++)
            {
                ddObj.PrimitiveVerticesWithNormals[i].Position = vertices[i];
                ddObj.PrimitiveVerticesWithNormals[i].Normal = normals[i];
                ddObj.PrimitiveVerticesWithNormals[i].Color = color;
            }

            // Indices32 is set directly here, with no check of m_indexBufferFormat as the other
            // builders do.
            ddObj.Indices32 = tubeIndexes;

            ctr = edgeVertices.Length;

            // The array is reallocated only when it is missing or its length differs from the edge
            // vertex count.
            if (edgeObj.PrimitiveVertices == null || (edgeObj.PrimitiveVertices.Length != ctr))
                edgeObj.PrimitiveVertices = new PositionColored[ctr];

            // The edge points are shifted toward m_eyePosition with a factor of 0.5f, so the
            // outline does not depth-fight with the tube faces it lies on.
            edgeVertices = ShiftTowardsCameraRemoveZFight(m_eyePosition, edgeVertices, 0.5f);

            // Expands the indexed edges into a flat point list. For example, edgeIndexes {0,1,1,2}
            // gives v0, v1, v1, v2.
            ctr = edgeIndexes.Length;
            Vector3[] edgeV = new Vector3[ctr];

            for (int i = 0; i < ctr; i++)
                edgeV[i] = edgeVertices[(int)edgeIndexes[i]];

            // The old edge object is disposed, and ddEdge is then replaced by the closed hairline
            // built from edgeV, so the caller's reference ends up on the new object.
            edgeObj.Dispose();

            ddEdge = (DrawData3DDirectX)MakeLineDrawData3D(edgeV, 
                isClosed: true,
                width: 1f,
                lineOpt: LineOptimization.Hairline,
                linePattern: linePattern,
                patternScale: patternScale,
                aa: lineAA,
                colorLine: (ColorRD)colorEdge,
                jointMitering: LineJointMitering.Mitered);
        }

        /// <summary>
        /// Builds a sphere around the Y axis. Vertex 0 is the top pole, then come stacks-1 rings of
        /// slices vertices each, and the bottom pole is last. The index count is 6·slices for the
        /// two caps plus 6·slices per middle band.
        /// </summary>
        public override DrawData CreateSphere(float radius, int slices, int stacks)
        {
            DrawData3DDirectX dd = new DrawData3DDirectX(this);
            dd.Type = DrawDataType3D.TriangleListPrimitives;

            float dx;
            float dy;
            float dz;
            float angleY;
            float angleXZ;
            float cY;
            float r1;
            uint vertId = 0;
            int white = ColorRD.White.ToArgb();

            // The array is sized for stacks+1 rings but only stacks-1 are filled, so it is trimmed
            // below. For example, stacks = 4 and slices = 8 allocate 42 vertices and use 26.
            PositionNormalColored[] verts = new PositionNormalColored[2 + (stacks + 1) * slices];
            // For stacks = 4 and slices = 8 this is 48 + 96 = 144 indices: 8 triangles in each cap
            // plus 2 bands × 8 quads × 2 triangles.
            uint[] indices = new uint[slices * 3 * 2 + (stacks - 2) * 6 * slices];

            verts[vertId].Position = new Vector3(0, radius, 0);
            verts[vertId].Color = white;
            verts[vertId++].Normal = new Vector3(0, 1, 0);
            double deltaY = Math.PI / stacks;
            double deltaXZ = (2 * Math.PI) / slices;
            for (int i = 1; i < stacks; i++)
            {
                if (i == stacks)
                    angleY = (float)Math.PI;
                else
                    angleY = (float)(i * deltaY);
                // Ring i sits at polar angle i·π/stacks, with height r·cos and ring radius r·sin.
                // For stacks = 4, ring 2 is at π/2, which is the equator at y = 0 with ring radius
                // r.
                cY = (float)(radius * Math.Cos(angleY));
                r1 = (float)((Math.Sin(angleY)) * radius);
                for (int j = 0; j < slices; j++)
                {
                    if (j == slices)
                        angleXZ = 0;
                    else
                        angleXZ = (float)(j * deltaXZ);
                    dx = (float)(r1 * Math.Cos(angleXZ));
                    dz = (float)(r1 * Math.Sin(angleXZ));
                    verts[vertId].Position = new Vector3(dx, cY, dz);
                    verts[vertId].Color = white;
                    // On a sphere centered at the origin, the normalized position is the outward
                    // normal.
                    verts[vertId++].Normal = Vector3.Normalize(new Vector3(dx, cY, dz));
                }
            }
            verts[vertId].Position = new Vector3(0, -radius, 0);
            verts[vertId].Color = white;
            verts[vertId++].Normal = new Vector3(0, -1, 0);
            // Shrinks the array to the vertices actually written, so the vertex count matches what
            // the indices reference.
            if (verts.Length != vertId)
                Array.Resize(ref verts, (int)vertId);

            int indexId = 0;
			// Top cap fan triangles are (0, i+1, i), and the last slice wraps to vertex 1. For
			// slices = 8 the last one is (0,1,8).
			for (uint i = 1; i <= slices; i++)
			{
				indices[indexId++] = 0;
				if (i == slices)
					indices[indexId++] = 1;
                else
                    indices[indexId++] = i + 1;
                indices[indexId++] = i;
            }
            uint currVert = 1;
            uint last = (uint)slices;
			// The loop covers stacks-2 bands between adjacent rings, and ring i starts at vertex 1
			// + i·slices. Each quad becomes triangles (upper j, upper j+1, lower j) and (lower j,
			// upper j+1, lower j+1), and at j = slices-1 the "j+1" neighbors wrap to the start of
			// their rings.
			for (uint i = 0; i < stacks - 2; i++)
			{
				for (uint j = 0; j < slices; j++)
                {
                    uint nextVert = 0;
                    uint baseVert = currVert + (i + 1) * last + j;

                    uint baseVert2 = 0;
                    if (j == slices - 1)
                    {
                        nextVert = currVert + i * last;
                        baseVert2 = currVert + (i + 1) * last;
                    }
                    else
                    {
                        nextVert = currVert + i * last + j + 1;
                        baseVert2 = currVert + (i + 1) * last + j + 1;
                    }

                    indices[indexId++] = currVert + i * last + j;
                    indices[indexId++] = nextVert;
                    indices[indexId++] = baseVert;

                    indices[indexId++] = baseVert;
                    indices[indexId++] = nextVert;
                    indices[indexId++] = (uint)(baseVert2);
                }
            }

            // lastVert is the bottom pole, and currVert is the first vertex of the last ring. For
            // stacks = 4 and slices = 8, lastVert = 25 and currVert = 17, so the ring is 17–24 and
            // the closing triangle is (25, 24, 17).
            uint lastVert = vertId - 1;
            currVert = (uint)(lastVert - last);
            for (uint i = 0; i < slices; i++)
            {
                indices[indexId++] = lastVert;
                if (i == slices - 1)
                {
                    indices[indexId++] = lastVert - 1;
                    indices[indexId++] = currVert;
                }
                else
                {
                    indices[indexId++] = currVert + i;
                    indices[indexId++] = currVert + i + 1;
                }
            }

            if (m_indexBufferFormat == IndexBufferFormat.Format16)
                dd.Indices16 = ConvertIndices32To16(indices);
            else
                dd.Indices32 = indices;
            dd.PrimitiveVerticesWithNormals = verts;
            // Flags the newly assigned vertex data.
            dd.MarkVertexDataDirty();

            return dd;
        }

        public override DrawData CreateCylinder(float radius1, float radius2, float length, int slices, int stacks)
        {
            // -1 as an ARGB int is 0xFFFFFFFF, so both ends of the cylinder are opaque white.
            return CreateCylinder(radius1: radius1, radius2: radius2, length: length, slices: slices, stacks: stacks, color1: -1, color2: -1);
        }

        /// <summary>
        /// Builds a cylinder or cone along Z from -length/2 (radius1, cap color color2) to
        /// +length/2 (radius2, cap color color1). The side shades from color2 to color1 across
        /// stacks. Each slice adds a front cap triangle, stacks side quads of 4 vertices and 6
        /// indices, and a back cap triangle. For example, slices = 16 and stacks = 2 give 224
        /// vertices and 288 indices.
        /// </summary>
        internal DrawData CreateCylinder(float radius1, float radius2, float length, int slices, int stacks, int color1, int color2)
        {
            DrawData3DDirectX dd = new DrawData3DDirectX(this);
            dd.Type = DrawDataType3D.TriangleListPrimitives;

            uint vertNro = 0;
            int indNro = 0;
            float frontSide = length / 2;
            PositionNormalColored[] vertList = new PositionNormalColored[6 * slices + slices * stacks * 4];
            uint[] indList = new uint[6 * slices + slices * stacks * 6];

            double theta = 0;
            double delta = (Math.PI * 2) / slices;

            float hlerp = 0f;

            for (int i = 0; i < slices; i++)
            {
                // The last wedge runs from -delta to 0 instead of from the accumulated angle, so
                // the ring closes exactly at angle 0. For slices = 4 the start angles are 0, π/2,
                // π and -π/2.
                if (i == slices - 1)
                {
                    theta = -delta;
                }
                float xa = (float)Math.Cos(theta);
                float xb = (float)Math.Cos(theta + delta);

                float ya = (float)Math.Sin(theta);
                float yb = (float)Math.Sin(theta + delta);

                // Front
                indList[indNro++] = vertNro;
                vertList[vertNro].Position = new Vector3(0, 0, -frontSide);
                vertList[vertNro].Color = color2;
                vertList[vertNro++].Normal = new Vector3(0, 0, -1);

                float X1 = xb * radius1;
                float Y1 = yb * radius1;
                indList[indNro++] = vertNro;
                vertList[vertNro].Position = new Vector3(X1, Y1, -frontSide);
                vertList[vertNro].Color = color2;
                vertList[vertNro++].Normal = new Vector3(0, 0, -1);

                float X2 = xa * radius1;
                float Y2 = ya * radius1;
                indList[indNro++] = vertNro;
                vertList[vertNro].Position = new Vector3(X2, Y2, -frontSide);
                vertList[vertNro].Color = color2;
                vertList[vertNro++].Normal = new Vector3(0, 0, -1);

                // For example, radius1 = 1, radius2 = 2, length = 8 and stacks = 4 give
                // radiusDelta = 0.25 and lengthDelta = 2, with rows at z = -4, -2, 0, 2, 4.
                float radiusDelta = (radius2 - radius1) / stacks; //difference between points on same "row"
                float rv = radius1;
                float lengthDelta = length / stacks;//difference between points on same "row"
                float zv = -frontSide;
                float X3 = X2; //last bottom points
                float Y3 = Y2;
                float X4 = X1; //last top points
                float Y4 = Y1;
                
                float z = zv + lengthDelta;
                int lc = color2;
                int rc = color1;
                
                for (int j = 0; j < stacks; j++)
                {
                    // The last stack pins its far row to frontSide and radius2, so accumulated
                    // float steps cannot leave a gap at the back cap.
                    if (j == stacks - 1)
                    {
                        rv = radius2 - radiusDelta;
                        zv = frontSide - lengthDelta;
                        z = frontSide;
                    }
                    else
                    {
                        z = zv + lengthDelta;
                    }

                    // With a single stack, lc and rc keep their initial values color2 and color1.
                    // Otherwise the near row uses j/(stacks-1) and the far row uses
                    // (j+1)/(stacks-1), clamped to color1. For stacks = 3: j = 0 gives color2 →
                    // 0.5, and j = 1 gives 0.5 → color1.
                    if (1 < stacks)
                    {
                        if (j == 0)
                        {
                            lc = color2;
                        }
                        else
                        {
                            hlerp = (float)j / (float)(stacks - 1);
                            lc = ColorLerp(color2, color1, hlerp);
                        }

                        hlerp = (float)(j + 1) / (float)(stacks - 1);
                        if (1f <= hlerp)
                        {
                            rc = color1;
                        }
                        else
                        {
                            rc = ColorLerp(color2, color1, hlerp);
                        }
                    }


                    // The quad's near row reuses the previous stack's far-row points (X3, Y3 and
                    // X4, Y4), so adjacent stacks share exact rim positions.
                    indList[indNro++] = vertNro;
                    X1 = X3;
                    Y1 = Y3;
                    vertList[vertNro].Position = new Vector3(X1, Y1, zv);
                    vertList[vertNro++].Color = lc;

                    //Bottom row
                    if (j == 0)
                    {
                        X2 = xb * rv;
                        Y2 = yb * rv;
                    }
                    else
                    {
                        X2 = X4;
                        Y2 = Y4;
                    }

                    indList[indNro++] = vertNro;
                    vertList[vertNro].Position = new Vector3(X2, Y2, zv);
                    vertList[vertNro++].Color = lc;

                    X3 = X2 = xa * (rv + radiusDelta);
                    Y3 = Y2 = ya * (rv + radiusDelta);
                    indList[indNro++] = vertNro;
                    vertList[vertNro].Position = new Vector3(X2, Y2, z);
                    vertList[vertNro++].Color = rc;

                    // At this point vertNro-1 is the third quad vertex and vertNro-2 is the
                    // second, so the quad v0..v3 becomes triangles (v0,v1,v2) and (v2,v1,v3).
                    indList[indNro++] = vertNro - 1;
                    indList[indNro++] = vertNro - 2;

                    X4 = X2 = xb * (rv + radiusDelta);
                    Y4 = Y2 = yb * (rv + radiusDelta);
                    indList[indNro++] = vertNro;
                    vertList[vertNro].Position = new Vector3(X2, Y2, z);
                    vertList[vertNro++].Color = rc;

                    //Normal
                    Vector3 fNormal = GetNormal(ref vertList, (int)vertNro - 4);

                    // When the quad normal comes back zero, it is recomputed from the second
                    // triangle's edges v2−v3 and v1−v3.
                    if (fNormal.X == 0f && fNormal.Y == 0f && fNormal.Z == 0f)
                    {
                        Vector3 edge1 = new Vector3(vertList[indList[indNro - 3]].Position.X - vertList[indList[indNro - 1]].Position.X,
                                                    vertList[indList[indNro - 3]].Position.Y - vertList[indList[indNro - 1]].Position.Y,
                                                    vertList[indList[indNro - 3]].Position.Z - vertList[indList[indNro - 1]].Position.Z);
                        Vector3 edge2 = new Vector3(vertList[indList[indNro - 2]].Position.X - vertList[indList[indNro - 1]].Position.X,
                                                    vertList[indList[indNro - 2]].Position.Y - vertList[indList[indNro - 1]].Position.Y,
                                                    vertList[indList[indNro - 2]].Position.Z - vertList[indList[indNro - 1]].Position.Z);
                        fNormal = (Vector3)Vector3.Normalize(Vector3.Cross(edge1, edge2));
                    }
                    // All four quad vertices share one normal, so each side quad is shaded flat.
                    for (uint k = vertNro - 4; k < vertNro; k++)
                        vertList[k].Normal = fNormal;
                    //Normal End

                    rv += radiusDelta;
                    zv += lengthDelta;
                }

                //Back
                X1 = xb * radius2;
                Y1 = yb * radius2;
                // The back cap lists its corners as (rim xb, center, rim xa), which is the reverse
                // of the front cap's (center, rim xb, rim xa), so the two caps face opposite ways.
                indList[indNro++] = vertNro;
                vertList[vertNro].Position = new Vector3(X1, Y1, frontSide);
                vertList[vertNro].Color = color1;
                vertList[vertNro++].Normal = new Vector3(0, 0, 1);

                indList[indNro++] = vertNro;
                vertList[vertNro].Position = new Vector3(0, 0, frontSide);
                vertList[vertNro].Color = color1;
                vertList[vertNro++].Normal = new Vector3(0, 0, 1);

                X1 = xa * radius2;
                Y1 = ya * radius2;
                indList[indNro++] = vertNro;
                vertList[vertNro].Position = new Vector3(X1, Y1, frontSide);
                vertList[vertNro].Color = color1;
                vertList[vertNro++].Normal = new Vector3(0, 0, 1);

                theta += delta;
            }
            // The index list is converted to 16-bit only when the engine's index buffer format is
            // 16-bit, otherwise it is kept as 32-bit.
            if (m_indexBufferFormat == IndexBufferFormat.Format16)
                dd.Indices16 = ConvertIndices32To16(indList);
            else
                dd.Indices32 = indList;

            dd.PrimitiveVerticesWithNormals = vertList;
            dd.MarkVertexDataDirty();

            return dd;
        }
    }
}
