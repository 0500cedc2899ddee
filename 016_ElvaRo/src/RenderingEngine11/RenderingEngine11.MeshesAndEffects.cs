/*
 * Builds Direct3D 11 draw data for meshes and textures, and routes shader effect calls to
 * whichever effect is current. Geometry comes from two sources: a procedural torus, or a chain of
 * meshes linked through Next that share one object file data set of positions, colours, normals
 * and texture coordinates. Each mesh in the chain becomes its own unindexed vertex array, which is
 * uploaded through UpdateVertexBuffer and then replaces the mesh's old draw data. Textures are
 * created as dynamic shader resources, filled from bytes and stored in a container; its integer
 * ids are what callers pass back, and -1 means failure. The effect methods work on
 * m_currentEffect, and switching techniques first copies the old effect's shader variables into
 * the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpDX;
using SharpDX.DXGI;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using RenderingDevice = SharpDX.Direct3D11.Device;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Shaders11;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// Rendering engine build using DirectX11.
    /// </summary>
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        /// <summary>
        /// Emits a flat-shaded torus as a triangle list, one quad of four vertices and six indices
        /// per ring/side cell. Example: sides 4 and rings 3 give 12 quads, so 48 vertices and 72
        /// indices.
        /// </summary>
        public override DrawData CreateTorus(float innerRadius, float outerRadius, int sides, int rings)
        {
            float theta = 0;
            float phi = 0;
            int index = 0;
            uint vertex_count = 0;

            // The side loop runs sides + 1 times but skips j == 0, so exactly sides quads are
            // emitted per ring.
            int deltaSides = sides + 1;
            int deltaRings = rings;

            // Both radii are scaled by the same factor here, so the built torus is larger than the
            // arguments describe.
            innerRadius *= 1.4f;
            outerRadius *= 1.4f;

            // Half the gap between the radii is the tube radius, and the tube is centred on the
            // circle of the scaled inner radius. Example: inner 1 and outer 2 become 1.4 and 2.8,
            // giving a tube radius of 0.7.
            float tubeRadius = (outerRadius - innerRadius) / 2;

            DrawData11 drawData = new DrawData11(this);
            drawData.PrimitiveTopology = PrimitiveTopology.TriangleList;

            // Both arrays are sized by the index count; only the first vertex_count vertex entries
            // are filled, which is why VertexCount is later taken from the counter.
            Vector3Normal3ColorInt[] aVertex = new Vector3Normal3ColorInt[6 * sides * rings];
            uint[] aIndex = new uint[6 * sides * rings];

            // Every torus vertex gets the ARGB value of ColorRD.White, whatever the variable is
            // called.
            int cyan = ColorRD.White.ToArgb();

            // The angle steps split a full turn evenly. Example: rings 4 gives a step of about
            // 1.571 radians around the ring.
            float deltaTheta = (float)Math.PI * 2 / rings;
            float deltaPhi = (float)Math.PI * 2 / sides;

            for (int i = 0; i < deltaRings; i++)
            {
                // For the last ring, -deltaTheta is used instead of deltaTheta * (rings - 1); both
                // name the same angle modulo a full turn, so sin and cos give the same values.
                if (i == rings - 1) 
                    theta = -deltaTheta;
                else 
                    theta = deltaTheta * i;

                // Across j = 1..sides, phi takes every multiple of deltaPhi once: the one for j ==
                // sides - 1 is written as -deltaPhi, and the one for j == sides is a full turn,
                // which equals 0. Each quad therefore spans phi to phi + deltaPhi around the whole
                // tube.
                for (int j = 0; j < deltaSides; j++)
                {
                    if (j == sides - 1) 
                        phi = -deltaPhi;
                    else 
                        phi = deltaPhi * j;
                    // Standard torus parametrisation: theta sweeps around the main ring, phi
                    // around the tube cross-section, and z is the height on the tube.
                    float x = (float)Math.Cos(theta) * (innerRadius + tubeRadius * (float)Math.Cos(phi));
                    float y = (float)Math.Sin(theta) * (innerRadius + tubeRadius * (float)Math.Cos(phi));
                    float z = (float)Math.Sin(phi) * tubeRadius;

                    // Vertices are added in the order (theta,phi), (theta+dT,phi), (theta,phi+dP),
                    // (theta+dT,phi+dP); the first three form the first triangle.
                    if (j != 0)
                    {
                        aIndex[index++] = vertex_count;
                        aVertex[vertex_count].Position = new SharpDX.Vector3(x, y, z);
                        aVertex[vertex_count++].Color = cyan;

                        // This is the neighbour one step further around the ring at the same tube
                        // angle.
                        float x3 = (float)(Math.Cos(theta + deltaTheta) * (innerRadius + tubeRadius * (float)Math.Cos(phi)));
                        float y3 = (float)(Math.Sin(theta + deltaTheta) * (innerRadius + tubeRadius * (float)Math.Cos(phi)));
                        float z3 = (float)Math.Sin(phi) * tubeRadius;

                        aIndex[index++] = vertex_count;
                        aVertex[vertex_count].Position = new SharpDX.Vector3(x3, y3, z3);
                        aVertex[vertex_count++].Color = cyan;

                        // This is the neighbour one step further around the tube on the same ring.
                        float x2 = (float)Math.Cos(theta) * (innerRadius + tubeRadius * (float)Math.Cos(phi + deltaPhi));
                        float y2 = (float)Math.Sin(theta) * (innerRadius + tubeRadius * (float)Math.Cos(phi + deltaPhi));
                        float z2 = (float)Math.Sin(phi + deltaPhi) * tubeRadius;

                        aIndex[index++] = vertex_count;
                        aVertex[vertex_count].Position = new SharpDX.Vector3(x2, y2, z2);
                        aVertex[vertex_count++].Color = cyan;

                        // One face normal, taken from the first triangle, is shared by all four
                        // vertices of the quad, so shading is flat per cell.
                        SharpDX.Vector3 _normal = GetNormal(ref aVertex, (int)vertex_count - 3);
                        aVertex[vertex_count - 3].Normal = _normal;
                        aVertex[vertex_count - 2].Normal = _normal;
                        aVertex[vertex_count - 1].Normal = _normal;

                        // With vertex_count at base+3, the second triangle's indices are base+1,
                        // base+3 and base+2 (the last is read after the increment). The quad's
                        // second half therefore reuses two vertices of the first.
                        aIndex[index++] = vertex_count - 2;
                        float x4 = (float)Math.Cos(theta + deltaTheta) * (innerRadius + tubeRadius * (float)Math.Cos(phi + deltaPhi));
                        float y4 = (float)Math.Sin(theta + deltaTheta) * (innerRadius + tubeRadius * (float)Math.Cos(phi + deltaPhi));
                        float z4 = (float)Math.Sin(phi + deltaPhi) * tubeRadius;
                        aIndex[index++] = vertex_count;
                        aVertex[vertex_count].Position = new SharpDX.Vector3(x4, y4, z4);
                        aVertex[vertex_count].Color = cyan;
                        aVertex[vertex_count++].Normal = _normal;
                        aIndex[index++] = vertex_count - 2;
                    }
                }
            }
            // Setting IndexDataDirty tells the draw data that the index buffer must be rebuilt
            // from aIndex.
            drawData.Index = aIndex;
            drawData.IndexDataDirty = true;
            drawData.VertexCount = (int)vertex_count;
            // The stride must stay in step with the V3NCI vertex struct chosen on the next line.
            drawData.VertexStride = 28;
            drawData.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            drawData.V3NCI = aVertex;
            return drawData;
        }

        /// <summary>
        /// Wraps a fresh volume object and defers all sizing and byte handling to UpdateVolume.
        /// </summary>
        public override VolumeData CreateVolume(byte[] bytes, int width, int height, int AmountOfSlices)
        {
            VolumeData11 data = new VolumeData11(this);
            UpdateVolume(data, bytes, width, height, AmountOfSlices);
            return data;
        }

        /// <summary>
        /// Updates current mesh and its child objects drawing data
        /// </summary>
        /// <param name="rootMesh">LanneRen surface rendering engine moounted mesh object</param>
        public override void UpdateMeshDrawData(EngineMesh rootMesh)
        {
            // This fallback colour persists across iterations of the chain walk: the untextured
            // branch sets it to -1, and later textured meshes in the same call then use that
            // value.
            int cyan = ColorRD.White.Color;
            EngineMesh mesh = rootMesh;
            ObjectFileDataBase objectFileData = rootMesh.ObjectFileData;            
            bool clockwise = rootMesh.Clockwise;

            // Every mesh reachable through Next from rootMesh is rebuilt, and all of them read the
            // root's object file data and winding flag.
            while (mesh != null)
            {
                // Meshes without a texture get position/normal/colour or position/colour vertices;
                // textured meshes get TextureVector3 vertices and a newly created texture id.
                if (mesh.Material.texture == null)
                {
                    DrawData11 drawData = new DrawData11(this);
                    drawData.Index = null; //& all indexs removed
                    drawData.IndexDataDirty = true;
                    // As an int, -1 has every bit set.
                    cyan = -1;

                    if (mesh.MeshType == MeshType.Face) //Face type face indexing
                    {
                        drawData.PrimitiveTopology = PrimitiveTopology.TriangleList;

                        //Drawing type face
                        
                        int nbIndexs = mesh.VerticeIndex.Count;
                        // No vertices are shared: each entry of VerticeIndex becomes its own
                        // vertex, and every consecutive group of three forms one triangle.
                        Vector3Normal3ColorInt[] aVertex = new Vector3Normal3ColorInt[nbIndexs];
                        SharpDX.Vector3 _normal = new SharpDX.Vector3();
                        for (int i = 0; i < nbIndexs; i = i + 3) //Because type face 1 face -> 3 different vertexs
                        {
                            int index1 = mesh.VerticeIndex[i];

                            for (int j = 0; j < 3; j++)
                            {
                                Vector3Normal3ColorInt VNC = new Vector3Normal3ColorInt();

                                int index = i + j;
                                // indexIndex points into the shared vertex, colour and
                                // default-normal arrays; index is the position in this mesh's
                                // per-corner lists.
                                int indexIndex = mesh.VerticeIndex[index];

                                VNC.Position = new SharpDX.Vector3(objectFileData.Vertices[indexIndex].X, objectFileData.Vertices[indexIndex].Y, objectFileData.Vertices[indexIndex].Z);
                                if (objectFileData.VerticeColors != null)
                                {
                                    VNC.Color = objectFileData.VerticeColors[indexIndex];
                                }
                                else
                                {
                                    VNC.Color = cyan;
                                }
                                // Without a per-corner normal index, this branch falls back to the
                                // vertex index itself to look up a normal.
                                int normalIndex = indexIndex;
                                if (mesh.NormalIndex != null && index < mesh.NormalIndex.Count)
                                {
                                    normalIndex = mesh.NormalIndex[index];
                                }
                                // A normal outside the Normals array, or no Normals at all, leads
                                // to a computed face normal instead.
                                if (objectFileData.Normals != null && normalIndex < objectFileData.Normals.Length)
                                {
                                    VNC.Normal = objectFileData.Normals[normalIndex];
                                    // File normals are rescaled to unit length when needed, and
                                    // the result is remembered as the last normal for later
                                    // corners.
                                    if (VNC.Normal.IsNormalized == false)
                                    {
                                        VNC.Normal.Normalize();
                                    }
                                    _normal = VNC.Normal;
                                }
                                else
                                {
                                    //Calculate the normal
                                    if (j == 0) 
                                    {
                                        // The face normal is computed only at the triangle's first
                                        // corner; the other two corners reuse it through _normal.
                                        int index2 = mesh.VerticeIndex[i + 1];
                                        int index3 = mesh.VerticeIndex[i + 2];

                                        // The winding flag swaps the cross product operands, which
                                        // flips the normal. Example: corners (0,0,0), (1,0,0),
                                        // (0,1,0) give (0,0,1) when clockwise and (0,0,-1)
                                        // otherwise.
                                        if (clockwise)
                                            VNC.Normal = SharpDX.Vector3.Cross(objectFileData.Vertices[index1] - objectFileData.Vertices[index2], objectFileData.Vertices[index1] - objectFileData.Vertices[index3]);
                                        else
                                            VNC.Normal = SharpDX.Vector3.Cross(objectFileData.Vertices[index1] - objectFileData.Vertices[index3], objectFileData.Vertices[index1] - objectFileData.Vertices[index2]);

                                        VNC.Normal.Normalize();

                                        // A degenerate triangle gives a zero cross product, and
                                        // normalising it leaves it zero. In that case the previous
                                        // triangle's normal is used, or the zero vector if this is
                                        // the first triangle.
                                        if ((VNC.Normal.X == 0) && (VNC.Normal.Y == 0) && (VNC.Normal.Z == 0))
                                        {
                                            VNC.Normal = _normal;
                                        }

                                        _normal = VNC.Normal;
                                    }
                                    else
                                    {
                                        // Corners two and three copy whatever normal was last
                                        // stored, including a file normal from an earlier corner.
                                        VNC.Normal = _normal;
                                    }
                                }

                                //Assing to point (vertice)
                                aVertex[index] = VNC;
                            }
                        }
                        // Vertex count equals the number of entries in VerticeIndex, so the buffer
                        // is drawn without an index list.
                        drawData.V3NCI = aVertex;
                        drawData.VertexCount = drawData.V3NCI.Length;
                        drawData.VertexStride = 28;
                        drawData.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
                    }
                    else if (mesh.MeshType == MeshType.Line)//Line
                    {
                        // Each consecutive pair of vertices forms a line segment; lines carry no
                        // normal, hence the smaller stride.
                        drawData.PrimitiveTopology = PrimitiveTopology.LineList;

                        List<Vector3ColorInt> vnc = new List<Vector3ColorInt>();
                        for (int i = 0, len = mesh.VerticeIndex.Count; i < len; i++)
                        {
                            Vector3ColorInt v = new Vector3ColorInt();
                            v.Position = objectFileData.Vertices[mesh.VerticeIndex[i]];
                            v.Color = cyan;
                            vnc.Add(v);
                        }
                        drawData.V3CI = vnc.ToArray();
                        drawData.VertexCount = drawData.V3CI.Length;
                        drawData.VertexStride = 16;
                        drawData.CurrentVectorSource = DrawData11.VectorSource.V3CI;
                    }
                    // The vertex data is marked dirty before upload, so UpdateVertexBuffer writes
                    // the new array to the GPU.
                    drawData.MarkVertexDataDirty(); ;
                    UpdateVertexBuffer(ref drawData, false);
                    // The new draw data is built and uploaded before the old one is disposed, so
                    // the mesh is never left holding a disposed object.
                    if (mesh.DrawData != null)
                    {
                        mesh.DrawData.Dispose();
                    }
                    mesh.DrawData = drawData;
                }
                else
                {
                    DrawData11 drawData = new DrawData11(this);
                    // A new texture is created from the material's bitmap on every update at full
                    // opacity; the draw data keeps the returned id, which is -1 if creation
                    // failed.
                    drawData.TextureID = CreateTexture(mesh.Material.texture, 255);
                    drawData.Index = null; //& all indexs removed

                    drawData.IndexDataDirty = true;
                    int nbIndexs = mesh.VerticeIndex.Count;
                    if (mesh.MeshType == MeshType.Face)
                    {
                        drawData.PrimitiveTopology = PrimitiveTopology.TriangleList;
                        //Texture drawing 
                        List<TextureVector3> tVNC = new List<TextureVector3>();
                        SharpDX.Vector3 _normal = new SharpDX.Vector3();
                        for (int i = 0; i < nbIndexs; i = i + 3) //Because type face 1 face -> 3 different vertexs
                        {
                            int index1 = mesh.VerticeIndex[i];
                            for (int j = 0; j < 3; j++)
                            {
                                TextureVector3 TV = new TextureVector3();
                                int index = i + j;
                                int indexIndex = mesh.VerticeIndex[index];

                                TV.Position = objectFileData.Vertices[indexIndex];
                                // Texture coordinates are taken only when both the per-corner
                                // index and the TU entry exist; otherwise Tuv keeps its default
                                // value.
                                if ((mesh.TUIndex != null) && index < mesh.TUIndex.Count)
                                {
                                    int textureIndex = mesh.TUIndex[index];
                                    if (textureIndex < objectFileData.TU.Length)
                                    {
                                        TV.Tuv = objectFileData.TU[textureIndex];
                                    }
                                }
                                if (objectFileData.VerticeColors != null)
                                {
                                    TV.Color = objectFileData.VerticeColors[indexIndex];
                                }
                                else
                                {
                                    TV.Color = cyan;
                                }
                                // Unlike the untextured branch, a missing per-corner normal index
                                // here stays out of range, which forces a computed face normal.
                                int normalIndex = int.MaxValue;
                                if (mesh.NormalIndex != null && index < mesh.NormalIndex.Count)
                                {
                                    normalIndex = mesh.NormalIndex[index];
                                }
                                if (objectFileData.Normals != null && normalIndex < objectFileData.Normals.Length)
                                {
                                    TV.Normal = objectFileData.Normals[normalIndex];
                                    
                                    if (TV.Normal.IsNormalized == false)
                                    {
                                        TV.Normal.Normalize();
                                    }
                                    _normal = TV.Normal;
                                }
                                else
                                {
                                    //Calculate the normal
                                    if (j == 0)
                                    {
                                        int index2 = mesh.VerticeIndex[i + 1];
                                        int index3 = mesh.VerticeIndex[i + 2];
                                        if (clockwise)
                                            TV.Normal = SharpDX.Vector3.Cross(objectFileData.Vertices[index1] - objectFileData.Vertices[index2], objectFileData.Vertices[index1] - objectFileData.Vertices[index3]);
                                        else
                                            TV.Normal = SharpDX.Vector3.Cross(objectFileData.Vertices[index1] - objectFileData.Vertices[index3], objectFileData.Vertices[index1] - objectFileData.Vertices[index2]);
                                        TV.Normal.Normalize();

                                        if ((TV.Normal.X == 0) && (TV.Normal.Y == 0) && (TV.Normal.Z == 0))
                                        {
                                            TV.Normal = _normal;
                                        }

                                        _normal = TV.Normal;
                                    }
                                    else
                                    {
                                        TV.Normal = _normal;
                                    }
                                }

                                //Assing to point (vertice)
                                tVNC.Add(TV);
                            }
                        }
                        // Textured vertices use the largest stride of the three layouts, set to
                        // match the TV3 source.
                        drawData.TV3 = tVNC.ToArray();
                        drawData.VertexCount = drawData.TV3.Length;
                        drawData.VertexStride = 36;
                        drawData.CurrentVectorSource = DrawData11.VectorSource.TV3;
                    }
                    else if (mesh.MeshType == MeshType.Line)
                    {
                        drawData.PrimitiveTopology = PrimitiveTopology.LineList;

                        //Texture drawing 
                        List<Vector3ColorInt> vnc = new List<Vector3ColorInt>();
                        // Textured lines read positions from the mesh's own Vertices list by
                        // position, not through VerticeIndex into the shared object data, although
                        // the count still comes from VerticeIndex.
                        for (int i = 0; i < nbIndexs; i++)
                        {
                            Vector3ColorInt v = new Vector3ColorInt();

                            v.Position = mesh.Vertices[i];
                            v.Color = cyan;
                            vnc.Add(v);
                        }
                        drawData.V3CI = vnc.ToArray();
                        drawData.VertexCount = drawData.V3CI.Length;
                        drawData.VertexStride = 16;
                        drawData.CurrentVectorSource = DrawData11.VectorSource.V3CI;
                    }
                    drawData.MarkVertexDataDirty(); ;
                    UpdateVertexBuffer(ref drawData, false);
                    if (mesh.DrawData != null)
                    {
                        mesh.DrawData.Dispose();
                    }
                    mesh.DrawData = drawData;
                }
                // The walk ends when a mesh has no Next.
                mesh = mesh.Next;
            }            
        }

        /// <summary>
        /// Returns world-space coordinates of every vertex, split into three parallel arrays. The
        /// input may be an engine mesh, which is handled elsewhere, or an array of draw data; any
        /// other object yields three null arrays.
        /// </summary>
        public override void GetMeshPoints(object mesh, Matrix wMatrix, out float[] aX, out float[] aY, out float[] aZ)
        {
            if (mesh is EngineMesh)
            {
                GetEngineMeshPoints(mesh as EngineMesh, wMatrix, out aX, out aY, out aZ);
                return;
            }
            else
            {
                // The as-cast turns any non-array input into null, which leaves all three outputs
                // null.
                DrawData11[] meshes = mesh as DrawData11[];
                aX = null;
                aY = null;
                aZ = null;
                if (meshes != null && meshes.Length > 0)
                {
                    // Array sizes are the sum of VertexCount, so draw data holding only V3CI
                    // vertices adds entries that are never written and stay zero.
                    int nbVertexs = 0;
                    for (int i = 0; i < meshes.Length; i++)
                    {
                        nbVertexs += meshes[i].VertexCount;
                    }

                    aX = new float[nbVertexs];
                    aY = new float[nbVertexs];
                    aZ = new float[nbVertexs];

                    int j = 0;
                    for (int i = 0; i < meshes.Length; i++)
                    {
                        DrawData11 m = meshes[i];
                        // V3NCI takes precedence over TV3 when both are present.
                        if (m.V3NCI != null && m.V3NCI.Length > 0)
                        {
                            for (int k = 0; k < m.VertexCount; k++)
                            {
                                Vector4 point = SharpDX.Vector3.Transform(m.V3NCI[k].Position, wMatrix);
                                aX[j] = point.X;
                                aY[j] = point.Y;
                                aZ[j] = point.Z;
                                j++;
                            }
                        }
                        else if (m.TV3 != null && m.TV3.Length > 0)
                        {
                            // This loop is bounded by TV3.Length, while the V3NCI loop above uses
                            // VertexCount.
                            for (int k = 0; k < m.TV3.Length; k++)
                            {
                                // Both transforms use w = 1, so translation applies; X, Y and Z
                                // are read without dividing by W.
                                Vector4 point = SharpDX.Vector4.Transform(new SharpDX.Vector4(m.TV3[k].Position, 1), wMatrix);
                                aX[j] = point.X;
                                aY[j] = point.Y;
                                aZ[j] = point.Z;
                                j++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replacing the bitmap rebuilds draw data for this mesh and every mesh after it in the
        /// chain.
        /// </summary>
        public override void UpdateMeshBitmap(EngineMesh mesh, IBitmapData bitmap)
        {
            if (mesh != null)
            {
                EngineMesh root = mesh as EngineMesh;

                root.Material.texture = bitmap;

                UpdateMeshDrawData(root);
            }
        }

        /// <summary>
        /// Colours are pushed into the mesh first, then the whole chain from this mesh is rebuilt
        /// so the new colours reach the vertex buffers.
        /// </summary>
        public override void UpdateMeshColors(EngineMesh mesh, int[] colors)
        {
            if (mesh != null)
            {
                EngineMesh root = mesh as EngineMesh;

                root.UpdateColors(colors);

                UpdateMeshDrawData(root);
            }
        }

        /// <summary>
        /// Produces the identity index list 0..n-1. Example: 3 gives {0,1,2}.
        /// </summary>
        private uint[] GenerateIndexs(int indexListSize)
        {
            uint[] aIndexs = new uint[indexListSize];
            for (uint i = 0; i < indexListSize; i++)
            {
                aIndexs[i] = i;
            }
            return aIndexs;
        }

        //Remove double vertexs as nicely as possible without messing with directional normals
        private uint[] CleanIndexs(Vector3Normal3ColorInt[] vertexs, Vector3Normal3ColorInt[] cleanVertexs)
        {
            // Each input vertex is mapped to its position in cleanVertexs, and the result keeps
            // the input's order and length. A vertex with no match maps to 0.
            List<uint> cleanIndexs = new List<uint>();

            foreach (Vector3Normal3ColorInt v in vertexs)
            {
                cleanIndexs.Add(this.SearchForVertex(cleanVertexs, v));
            }

            return cleanIndexs.ToArray();
        }

        /// <summary>
        /// Binary search on Position.X, so cleanVertexs must be sorted ascending by X. Among
        /// entries with equal X, it looks for a full Equals match near the probe.
        /// </summary>
        private uint SearchForVertex(Vector3Normal3ColorInt[] cleanVertexs, Vector3Normal3ColorInt v)
        {
            int limit_min = 0;
            int limit_max = cleanVertexs.Length;
            try
            {
                // Example: X values [1,2,2,3] and a target with X 2. The first probe is index 2;
                // if that is not an exact match, index 1 is checked next, then index 3, which
                // stops the scan because its X differs.
                while (limit_min <= limit_max)
                {
                    int mid_value = this.midValue(limit_min, limit_max);
                    // The X values are compared exactly as floats, so positions that differ only
                    // by rounding fall into different search branches.
                    if (cleanVertexs[mid_value].Position.X == v.Position.X)
                    {
                        //Check for exact match
                        if (cleanVertexs[mid_value].Equals(v))
                        {
                            return (uint)mid_value;
                        }
                        else
                        {
                            //Bask untill match or no match
                            for (int i = mid_value - 1; (i >= limit_min) && (cleanVertexs[mid_value].Position.X == cleanVertexs[i].Position.X); i--)
                            {
                                // The scan stays inside the run of entries whose X equals the
                                // probe's X.
                                if (cleanVertexs[i].Equals(v))
                                {
                                    return (uint)i;
                                }
                            }
                            for (int i = mid_value + 1; (cleanVertexs[mid_value].Position.X == cleanVertexs[i].Position.X) && (i <= limit_max); i++)
                            {
                                if (cleanVertexs[i].Equals(v))
                                {
                                    return (uint)i;
                                }
                            }
                        }

                        // Once the X run has been searched without an exact match, the search
                        // ends, because no other region can hold this X.
                        break;
                    }
                    else if (cleanVertexs[mid_value].Position.X < v.Position.X)
                    {
                        limit_min = mid_value + 1;
                    }
                    else
                    {
                        limit_max = mid_value - 1;
                    }
                }
            }
            catch(IndexOutOfRangeException)
            {

            }
            //Vertex was not found
            return 0;
        }

        /// <summary>
        /// Writing the midpoint as (max - min) / 2 + min avoids overflowing min + max. Example: 4
        /// and 10 give 7.
        /// </summary>
        private int midValue(int min, int max)
        {
            return ((max - min) / 2 + min);
        }

        /// <summary>
        /// Returns the unit normal of the triangle made of three consecutive vertices starting at
        /// index, as the cross product of the edges to the second and third vertex. The array is
        /// only read.
        /// </summary>
        private SharpDX.Vector3 GetNormal(ref Vector3Normal3ColorInt[] aVertex, int index)
        {
            SharpDX.Vector3 p1 = aVertex[index].Position;
            float despX = (aVertex[index + 1].Position.X - p1.X);
            float despY = (aVertex[index + 1].Position.Y - p1.Y);
            float despZ = (aVertex[index + 1].Position.Z - p1.Z);
            SharpDX.Vector3 p2 = new SharpDX.Vector3(despX, despY, despZ);

            despX = (aVertex[index + 2].Position.X - p1.X);
            despY = (aVertex[index + 2].Position.Y - p1.Y);
            despZ = (aVertex[index + 2].Position.Z - p1.Z);
            SharpDX.Vector3 p3 = new SharpDX.Vector3(despX, despY, despZ);

            return SharpDX.Vector3.Normalize(SharpDX.Vector3.Cross(p2, p3));
        }

        public override int CreateNewRenderTarget(int width, int height)
        {
            return this.CreateRenderTargetTexture(width, height);
        }

        /// <summary>
        /// The render-target texture is wrapped and stored in the same container as ordinary
        /// textures, so it is addressed by the same kind of id.
        /// </summary>
        public override int CreateRenderTargetTexture(int width, int height)
        {
            Texture2D renderTarget = this.CreateTextureAsRenderTarget(width, height);
            TextureUV T = new TextureUV(this, renderTarget, false);            
            return m_TextureUVContainer.AddItem(T, true);
        }

        /// <summary>
        /// Expands a one-bit mask into a 4-byte-per-pixel image: set pixels take the given colour,
        /// and clear pixels stay all zero.
        /// </summary>
        public override int CreateTexture(bool[] pixels, ColorRD color, RectangleRD targetRectangle)
        {
            if (pixels == null)
            {
                return -1;
            }
            int width = (int)targetRectangle.Width;
            int height = (int)targetRectangle.Height;
            Int32 length = pixels.Length;
            byte[] bytes = new byte[length * 4];
            byte alpha = color.A;
            byte red = color.R;
            byte green = color.G;
            byte blue = color.B;
            Int32 rgbaColor = color.ToArgb();

            int RGBA = 0;
            for (int i = 0; i < length; i++)
            {
                // Bytes are written in blue, green, red, alpha order, four per pixel. Example:
                // pixel 3 fills bytes 12 to 15.
                if (pixels[i] == true)
                {
                    RGBA = 4 * i;
                    bytes[RGBA] = blue;
                    bytes[RGBA + 1] = green;
                    bytes[RGBA + 2] = red;
                    bytes[RGBA + 3] = alpha;
                }
            }

            // Width and height are the rectangle's sizes truncated to int, and the mask is laid
            // out row by row against them.
            return this.CreateTexture(bytes, width, height);
        }

        /// <summary>
        /// An alpha level of 255 gives the texture full opacity (m_alpha 1).
        /// </summary>
        public override int CreateTexture(byte[] bytes, int width, int height)
        {
            return this.CreateTexture(bytes, width, height, 255);
        }

        /// <summary>
        /// Creates a single-level dynamic texture that the CPU can write, fills it, and returns its
        /// container id. It returns -1 if there is no device, if a size is not positive or exceeds
        /// the device maximum, or if SharpDX throws.
        /// </summary>
        private int CreateTexture(byte[] bytes, int width, int height, int alphaLevel, ColorRD[] palette = null)
        {
            int maxTexSize = this.MaxTextureSize();

            // Example: with a maximum of 8192, a 9000 by 10 image is rejected before any GPU
            // allocation.
            if (this.m_device == null || width <= 0 || height <= 0 || maxTexSize < width || maxTexSize < height)
            {
                EmitEngineMessage(ElvaRo.WPF.BindableCharting.MessageSeverity.Warning
                    , ElvaRo.WPF.BindableCharting.EngineMessageType.TextureCreateError
                    , ElvaRo.WPF.BindableCharting.SharedExtensions.ToString(ElvaRo.WPF.BindableCharting.EngineMessageType.TextureCreateError)
                    , "Unable to create texture. Device not initialized or invalid image size.", this, null, DateTime.Now);
                return -1;
            }

            TextureUV tUV;

            try
            {
                Texture2DDescription description = new Texture2DDescription();

                description.ArraySize = 1;
                description.BindFlags = BindFlags.ShaderResource;
                description.CpuAccessFlags = CpuAccessFlags.Write;
                description.OptionFlags = ResourceOptionFlags.None;
                description.MipLevels = 1;
                // Without a palette, the texture uses the back buffer format; with a palette, each
                // texel is a single unsigned byte.
                if (palette == null)
                {
                    description.Format = this.m_formatBB;
                }
                else
                {
                    description.Format = Format.R8_UInt;
                }
                description.SampleDescription.Count = 1;
                description.SampleDescription.Quality = 0;
                // Dynamic usage with CPU write access lets SetTextureBytes fill the texture after
                // creation.
                description.Usage = ResourceUsage.Dynamic;

                description.Width = width;
                description.Height = height;

                Texture2D texture = new Texture2D(m_device, description);
                tUV = new TextureUV(this, texture, false);
                // The palette is applied before the bytes are written, and a null palette is
                // passed on as is.
                this.UpdatePalette(tUV, palette);
                tUV.m_renderDevice = this;
                this.SetTextureBytes(tUV, bytes);

                tUV.m_fU = 1f; tUV.m_fV = 1f;
                // The alpha level is stored as a 0-1 factor. Example: 128 gives about 0.502.
                tUV.m_alpha = alphaLevel / 255f;
            }
            catch (SharpDXException sdxEx)
            {
                // Only SharpDX exceptions are caught and reported as warnings; other exception
                // types propagate to the caller.
                EmitEngineMessage(ElvaRo.WPF.BindableCharting.MessageSeverity.Warning
                    , ElvaRo.WPF.BindableCharting.EngineMessageType.TextureCreateError
                    , ElvaRo.WPF.BindableCharting.SharedExtensions.ToString(ElvaRo.WPF.BindableCharting.EngineMessageType.TextureCreateError)
                    , "Unable to create texture. Invalid image data or parameter?" + sdxEx.ToString(), this, null, DateTime.Now);
                return -1;
            }

            // The texture is added to the container only after it has been fully set up.
            return this.m_TextureUVContainer.AddItem(tUV, true);
        }

        /// <summary>
        /// The bitmap's float size is truncated to int, and its palette is forwarded so palette
        /// images get the single-byte format.
        /// </summary>
        public override int CreateTexture(IBitmapData source, int alphaLevel)
        {
            if (source != null)
            {
                SizeFloat size = source.GetSize();
                return this.CreateTexture(source.GetData(true), (int)size.Width, (int)size.Height, alphaLevel, source.GetPalette());
            }
            return -1;
        }

        /// <summary>
        /// The in-use counter changes even when no effect is set, so every Begin must be paired
        /// with an End to keep it balanced.
        /// </summary>
        public override void CurrentEffectBegin()
        {
            if (this.m_currentEffect != null)
            {
                this.m_currentEffect.Begin();
            }
            this.m_iEffectInUse++;
        }

        public override void CurrentEffectBeginPass(int pass)
        {
            if (this.m_currentEffect != null)
            {
                this.m_currentEffect.BeginPass(pass);
            }
        }

        public override void CurrentEffectCommitChanges()
        {
            if (this.m_currentEffect != null)
            {
                this.m_currentEffect.CommitChanges();
            }
        }

        /// <summary>
        /// Decrements the same counter that CurrentEffectBegin increments.
        /// </summary>
        public override void CurrentEffectEnd()
        {
            if (this.m_currentEffect != null)
            {
                this.m_currentEffect.End();
            }
            this.m_iEffectInUse--;
        }

        public override void CurrentEffectEndPass()
        {
            if (this.m_currentEffect != null)
            {
                this.m_currentEffect.EndPass();
            }
        }

        public override bool CurrentEffectLoaded()
        {
            return this.m_currentEffect != null && this.m_currentEffect.IsValid;
        }

        /// <summary>
        /// A null value is accepted and clears the current effect; any other type that is not a
        /// ShaderEffectBase throws InvalidCastException.
        /// </summary>
        public override void CurrentEffectSet(object effect)
        {
            this.m_currentEffect = (ShaderEffectBase)effect;
        }

        /// <summary>
        /// Looks up the technique name within the effect family selected by m_effectFlagCurrent.
        /// The name is stored even when it matches nothing in that family, and in that case the
        /// current effect is left as it was.
        /// </summary>
        public override void CurrentEffectSetTechnique(string technique)
        {
            m_strEffectTechnique = technique;
            switch (this.m_effectFlagCurrent)
            {
                case EffectFlags.BasicEffect:
                    {
                        if (m_strEffectTechnique == "BasicEffect")
                        {
                            // Before switching, each variable of the outgoing effect is handed to
                            // the new effect, so values set earlier carry over; nothing is copied
                            // when the target is already current.
                            if (m_currentEffect != m_effectBasic && m_currentEffect != null)
                                foreach (object o in m_currentEffect.m_listShaderVariables)
                                    m_effectBasic.UpdateVariable(o);

                            m_currentEffect = m_effectBasic;
                            
                            break;
                        }
                        if (m_strEffectTechnique == "BasicEffectSolidColor")
                        {
                            if (m_currentEffect != m_effectBasicSolidColor && m_currentEffect != null)
                                foreach (object o in m_currentEffect.m_listShaderVariables)
                                    m_effectBasicSolidColor.UpdateVariable(o);

                            m_currentEffect = m_effectBasicSolidColor;

                            break;
                        }
                        // A name that belongs to another family falls through here without
                        // changing the effect.
                        break;
                    }
                case EffectFlags.BlurEffect:
                    {
                        if (m_strEffectTechnique == "EdgeDetect")
                        {
                            if (m_currentEffect != m_effectBlurEdgeDetect && m_currentEffect != null)
                                foreach (object o in m_currentEffect.m_listShaderVariables)
                                        m_effectBlurEdgeDetect.UpdateVariable(o);

                            m_currentEffect = m_effectBlurEdgeDetect;
                            break;
                        }
                        if (m_strEffectTechnique == "MultiplyAlpha")
                        {
                            if (m_currentEffect != m_effectBlurMultiplyAlpha && m_currentEffect != null)
                                foreach (object o in m_currentEffect.m_listShaderVariables)
                                    m_effectBlurMultiplyAlpha.UpdateVariable(o);

                            m_currentEffect = m_effectBlurMultiplyAlpha;
                            break;
                        }
                        break;
                    }
                case EffectFlags.PersistentIntensityEffect:
                    {
                        if (m_strEffectTechnique == "PersistentIntensityDecode")
                        {
                            if (m_currentEffect != m_effectPersistenceIntensityDecode && m_currentEffect != null)
                                foreach (object o in m_currentEffect.m_listShaderVariables)
                                    m_effectPersistenceIntensityDecode.UpdateVariable(o);

                            m_currentEffect = m_effectPersistenceIntensityDecode;
                            break;
                        }
                        if (m_strEffectTechnique == "PersistentIntensityEncode")
                        {
                            if (m_currentEffect != m_effectPersistenceIntensityEncode && m_currentEffect != null)
                                foreach (object o in m_currentEffect.m_listShaderVariables)
                                    m_effectPersistenceIntensityEncode.UpdateVariable(o);

                            m_currentEffect = m_effectPersistenceIntensityEncode;
                            break;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Looks up the texture by its container id; an item that is not a TextureUV reaches the
        /// effect as null.
        /// </summary>
        public override void CurrentEffectSetTexture(string valueDescription, int texture)
        {
            if (this.m_currentEffect != null)
            {
                this.m_currentEffect.UpdateVariable<TextureUV>(valueDescription, this.m_TextureUVContainer.GetItem(texture) as TextureUV);
            }
        }

        public override void CurrentEffectSetValue(string valueDescription, Matrix value)
        {
            if (this.m_currentEffect != null)
            {
                this.m_currentEffect.UpdateVariable(valueDescription, value);
            }
        }

        public override void CurrentEffectSetValue(string valueDescription, Vector3 value)
        {
            if (this.m_currentEffect != null)
            {
                this.m_currentEffect.UpdateVariable(valueDescription, value);
            }
        }

        public override void CurrentEffectSetValue(string valueDescription, bool value)
        {
            if (this.m_currentEffect != null)
            {
                this.m_currentEffect.UpdateVariable(valueDescription, value);
            }
        }

        /// <summary>
        /// Three keys are commands rather than shader variables: the pixel and vertex shader
        /// indices load shaders, and negative indices are ignored.
        /// </summary>
        public override void CurrentEffectSetValue(string valueDescription, int value)
        {
            if (this.m_currentEffect != null)
            {
                if ("ShaderIndex" == valueDescription)
                {
                    if (0 <= value)
                    {
                        this.m_currentEffect.LoadPixelShader(value);
                    }
                }
                else if ("VSShaderIndex" == valueDescription)
                {
                    if (0 <= value)
                    {
                        this.m_currentEffect.LoadVertexShader(value);
                    }
                }
                else if ("DecodeShaderIndex" == valueDescription)
                {
                    // The decode key switches to the decode effect whatever family flag is set,
                    // copies variables as CurrentEffectSetTechnique does, then loads the pixel
                    // shader without the negative check.
                    if (m_currentEffect != m_effectPersistenceIntensityDecode && m_currentEffect != null)
                        foreach (object o in m_currentEffect.m_listShaderVariables)
                            m_effectPersistenceIntensityDecode.UpdateVariable(o);

                    m_currentEffect = m_effectPersistenceIntensityDecode;
                    this.m_currentEffect.LoadPixelShader(value);
                }
                else
                {
                    this.m_currentEffect.UpdateVariable(valueDescription, value);
                }                
            }
        }

        public override void CurrentEffectSetValue(string valueDescription, float value)
        {
            if (this.m_currentEffect != null)
            {
                this.m_currentEffect.UpdateVariable(valueDescription, value);
            }
        }

        /// <summary>
        /// Converts the colour component by component into the raw colour type that the effect
        /// variables take.
        /// </summary>
        public override void CurrentEffectSetValue(string valueDescription, Color4 value)
        {
            if (this.m_currentEffect != null)
            {
                this.m_currentEffect.UpdateVariable(valueDescription, new SharpDX.Mathematics.Interop.RawColor4(value.Red, value.Green, value.Blue, value.Alpha));
            }
        }

        /// <summary>
        /// Generic fallback for value types that none of the overloads above cover; it is a no-op
        /// while no effect is set.
        /// </summary>
        public override void CurrentEffectSetValue<T>(string valueDescription, T value)
        {
            if (this.m_currentEffect != null)
            {
                this.m_currentEffect.UpdateVariable<T>(valueDescription, value);
            }
        }
    }
}
