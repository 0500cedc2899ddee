/*
 * Builds flat-shaded triangle-list meshes for a 3D line cylinder and a torus, adjusts positions
 * and normals of existing meshes, and draws meshes and screen-space textured quads through the
 * Direct3D9 device in m_dxDevice. The generators fill PositionNormalColored arrays plus a 32-bit
 * index list, and store it as 16-bit when m_indexBufferFormat asks for that. Engine meshes are
 * chains of parts linked by Next; opaque parts are drawn as they are met and transparent parts are
 * queued and drawn afterwards. The drawing methods change device render states and texture stage
 * 0, then reset them before returning, so callers see the same baseline state. Textures are looked
 * up by integer ID in m_TextureUVContainer, and palette textures go through the current effect
 * using the shared m_paletteTexture.
 */
using System;
using System.Collections.Generic;
using ElvaRo;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.ViewEngine;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
	/// DirectX9 Rendering engine for LightningChart. 
	/// </summary>
    internal partial class RenderingEngine9 : RenderingEngineBase
    {
        #region PRIMITIVES

        /// <summary>
        /// Builds a cylinder along the Z axis, centred on the origin, with radius1 at z = -length/2
        /// and radius2 at z = +length/2. Each slice adds a 3-vertex cap triangle at each end and a
        /// 4-vertex, 6-index quad per stack. That gives 6*slices + 4*slices*stacks vertices and
        /// 6*slices + 6*slices*stacks indices, which is exactly what the two arrays are sized to.
        /// Colors run from color1 at the -Z end to color2 at the +Z end.
        /// </summary>
        private object CreateCylinderFor3DLine(float radius1, float radius2, float length, int slices, int stacks, int color1, int color2)
        {
            // The mesh is a plain triangle list: every three indices form one triangle, and no
            // vertices are shared between quads.
            DrawData3DDirectX mesh = new DrawData3DDirectX(this);
            mesh.Type = DrawDataType3D.TriangleListPrimitives;
            uint vi = 0;
            int ii = 0;

            // half for shifting origin to front of cylinder
            float zmin = length / 2.0f;

            // array with cap vertices and stack vertices
            PositionNormalColored[] vertices = new PositionNormalColored[6 * slices + slices * stacks * 4];
            // temporary index buffer for cap and stack indices
            uint[] indices = new uint[6 * slices + slices * stacks * 6];

            // current angle
            double angle = 0;
            // delta angle
            double deltaAngle = (2 * Math.PI) / (double)slices;

            // first cap vertices
            float currentColor = 0;
            // angle advances by deltaAngle at the end of each slice, so slice i covers the arc
            // from i*deltaAngle to (i+1)*deltaAngle.
            for (int i = 0; i < slices; i++)
            {
                /*
                 *   1 --- 2
                 *    \ | /
                 *     \|/
                 *      3
                 * 
                 */
                if (i == slices - 1)
                {
                    // The last slice uses the arc from -deltaAngle to 0, which is the same arc as
                    // (slices-1)*deltaAngle to 2π. Its closing edge then reuses the exact cos/sin
                    // of angle 0 from slice 0, so no rounding seam opens. For example, with slices
                    // = 8 the last slice spans -π/4 to 0 instead of 7π/4 to 2π.
                    angle = -deltaAngle;
                }
                // c0/s0 give the direction of the slice's starting edge and c1/s1 its ending edge.
                // Every ring vertex of this slice is one of these directions scaled by a radius.
                float c0 = (float)Math.Cos(angle);
                float c1 = (float)Math.Cos(angle + deltaAngle);
                float s0 = (float)Math.Sin(angle);
                float s1 = (float)Math.Sin(angle + deltaAngle);

                // first cap first triangle
                // vertex 3
                indices[ii++] = vi;
                vertices[vi].Position.X = 0;
                vertices[vi].Position.Y = 0;
                vertices[vi].Position.Z = -zmin;
                vertices[vi].Color = color1;
                vertices[vi++].Normal = new Vector3(0, 0, -1);
                // vertex 2
                float x = c1 * radius1;
                float y = s1 * radius1;
                indices[ii++] = vi;
                vertices[vi].Position.X = x;
                vertices[vi].Position.Y = y;
                vertices[vi].Position.Z = -zmin;
                vertices[vi].Color = color1;
                vertices[vi++].Normal = new Vector3(0, 0, -1);
                // vertex 1
                float x2 = c0 * radius1;
                float y2 = s0 * radius1;
                indices[ii++] = vi;
                vertices[vi].Position.X = x2;
                vertices[vi].Position.Y = y2;
                vertices[vi].Position.Z = -zmin;
                vertices[vi].Color = color1;
                vertices[vi++].Normal = new Vector3(0, 0, -1);

                // The radius and z change linearly per stack. For example, radius1 = 1, radius2 =
                // 2, length = 4 and stacks = 4 give radiusDelta = 0.25 and lengthDelta = 1, so the
                // rings sit at z = -2, -1, 0, 1, 2.
                float radiusDelta = (radius2 - radius1) / (float)stacks;
                float radius = radius1;
                float lengthDelta = length / (float)stacks;
                float l = -zmin;
                // x1b/y1b and x0b/y0b carry the upper ring's two vertices of one stack into the
                // lower edge of the next stack. This keeps adjacent stacks exactly edge-aligned.
                // They start at the first cap's outer vertices.
                float x1b = x2;
                float y1b = y2;
                float x0b = x;
                float y0b = y;
                float znext = l + lengthDelta;

                // When stacks is 1 these defaults are kept, so the single stack is coloured color1
                // at its top ring and color2 at its bottom.
                int color3 = color1;
                int color4 = color2;

                for (int j = 0; j < stacks; j++)
                {
                    /*
                     * side vertices 2 triangles per stack
                     * looking straight onto cylinder 
                     *     1 - 3
                     *     |\  |(j and j+1 facing triangles)
                     *     | \ |
                     *     2-3'-1'
                     *       \ |
                     *        \|
                     *         2'
                     */
                    if (j == (stacks - 1))
                    {
                        radius = radius2 - radiusDelta;
                        l = zmin - lengthDelta;
                        znext = zmin;
                    }
                    else
                        znext = l + lengthDelta;

                    // The gradient fractions are j/(stacks-1) and (j+1)/(stacks-1), and color4 is
                    // clamped to color2 once the fraction reaches 1. For example, stacks = 3 gives
                    // fractions 0 and 0.5 at j = 0, 0.5 and 1 at j = 1, and 1 and 1.5 (clamped) at
                    // j = 2.
                    if (1 < stacks)
                    {
                        if (j == 0) color3 = color1;
                        else
                        {
                            currentColor = (float)j / (float)(stacks - 1);
                            color3 = ColorLerp(color1, color2, currentColor);
                        }
                        currentColor = (float)(j + 1) / (float)(stacks - 1);
                        if (currentColor >= 1f) color4 = color2;
                        else color4 = ColorLerp(color1, color2, currentColor);
                    }

                    /*
                     * j-1 face vectors for triangle 1
                     * last point of last j (first of next)
                     */
                    x = x1b;
                    y = y1b;
                    indices[ii++] = vi;
                    vertices[vi].Position.X = x;
                    vertices[vi].Position.Y = y;
                    vertices[vi].Position.Z = l;
                    vertices[vi++].Color = color4;

                    /*
                     * j-1 face vectors for triangle 2
                     * last point of last i (first of next)
                     */
                    if (j == 0)
                    {
                        x2 = c1 * radius;
                        y2 = s1 * radius;
                    }
                    else
                    {
                        x2 = x0b;
                        y2 = y0b;
                    }
                    indices[ii++] = vi;
                    vertices[vi].Position.X = x2;
                    vertices[vi].Position.Y = y2;
                    vertices[vi].Position.Z = l;
                    vertices[vi++].Color = color2;

                    /*
                     * j face vectors for triangle 1
                     * rotate current i+1 onto current i (replacing for j+1 triangle).
                     * next i (i+1)
                     */
                    x1b = x2 = c0 * (radius + radiusDelta);
                    y1b = y2 = s0 * (radius + radiusDelta);
                    indices[ii++] = vi;
                    vertices[vi].Position.X = x2;
                    vertices[vi].Position.Y = y2;
                    vertices[vi].Position.Z = znext;
                    vertices[vi++].Color = color3;

                    /*
                     * finalize face for triangle 1
                     * finish last j- face triangle (previous double triangle)
                     */
                    indices[ii++] = vi - 1;
                    indices[ii++] = vi - 2;

                    /*
                     * j face vectors for triangle 2
                     * right rotated j+1 moved for j
                     */
                    x0b = x2 = c1 * (radius + radiusDelta);
                    y0b = y2 = s1 * (radius + radiusDelta);
                    indices[ii++] = vi;
                    vertices[vi].Position.X = x2;
                    vertices[vi].Position.Y = y2;
                    vertices[vi].Position.Z = znext;
                    vertices[vi++].Color = color3;

                    /*
                     * triangle 2
                     */
                    Vector3 tmpNormal = GetNormal(ref vertices, ((int)vi) - 4);
                    // An all-zero normal means the first triangle gave no direction. This happens,
                    // for example, when radius1 is 0, because v0 and v1 then both sit on the axis
                    // at the first stack. The normal is then rebuilt from the second triangle's
                    // vertices (indices ii-3, ii-2 and ii-1) as the normalized cross product of
                    // its two edges measured from v3.
                    if (((tmpNormal.X == 0) && (tmpNormal.Y == 0)) && (tmpNormal.Z == 0))
                    {
                        Vector3 v1 = new Vector3(vertices[(int)indices[ii - 3]].Position.X - vertices[(int)indices[ii - 1]].Position.X,
                                                 vertices[(int)indices[ii - 3]].Position.Y - vertices[(int)indices[ii - 1]].Position.Y,
                                                 vertices[(int)indices[ii - 3]].Position.Z - vertices[(int)indices[ii - 1]].Position.Z);
                        Vector3 v2 = new Vector3(vertices[(int)indices[ii - 2]].Position.X - vertices[(int)indices[ii - 1]].Position.X,
                                                 vertices[(int)indices[ii - 2]].Position.Y - vertices[(int)indices[ii - 1]].Position.Y,
                                                 vertices[(int)indices[ii - 2]].Position.Z - vertices[(int)indices[ii - 1]].Position.Z);
                        tmpNormal = Vector3.Normalize(Vector3.Cross(v1, v2));
                    }

                    // All four quad vertices get the same normal, so each side face is lit flat
                    // rather than smoothed across slices.
                    for (uint k = vi - 4; k < vi; k++)
                        vertices[k].Normal = tmpNormal;

                    // The running radius and z move to the next ring. The last stack overrides
                    // them before use, as explained above.
                    radius += radiusDelta;
                    l += lengthDelta;
                }

                /*
                 * second cap first triangle
                 * vertex 1
                 */
                x = c1 * radius2;
                y = s1 * radius2;
                indices[ii++] = vi;
                vertices[vi].Position.X = x;
                vertices[vi].Position.Y = y;
                vertices[vi].Position.Z = zmin;
                vertices[vi].Color = color2;
                vertices[vi++].Normal = new Vector3(0, 0, 1);

                // vertex 2
                indices[ii++] = vi;
                vertices[vi].Position.X = 0;
                vertices[vi].Position.Y = 0;
                vertices[vi].Position.Z = zmin;
                vertices[vi].Color = color2;
                vertices[vi++].Normal = new Vector3(0, 0, 1);

                // vertex 3
                x2 = c0 * radius2;
                y2 = s0 * radius2;
                indices[ii++] = vi;
                vertices[vi].Position.X = x2;
                vertices[vi].Position.Y = y2;
                vertices[vi].Position.Z = zmin;
                vertices[vi].Color = color2;
                vertices[vi++].Normal = new Vector3(0, 0, 1);

                // Stepping the angle after the slice leaves the -deltaAngle override of the last
                // slice with no effect on earlier ones.
                angle += deltaAngle;
            }

            // set index data
            if (m_indexBufferFormat == IndexBufferFormat.Format16)
                mesh.Indices16 = ConvertIndices32To16(indices);
            else
                mesh.Indices32 = indices;
            // Unlike CreateTorus, this method does not call MarkVertexDataDirty on the mesh it
            // returns.
            mesh.PrimitiveVerticesWithNormals = vertices;

            // return mesh
            return mesh;
        }


        /// <summary>
        /// Builds a white torus whose tube centre follows a circle of radius 1.4*innerRadius, with
        /// a tube radius of half of 1.4*(outerRadius - innerRadius). For example, innerRadius 1 and
        /// outerRadius 2 give a ring radius of 1.4 and a tube radius of 0.7. The surface therefore
        /// spans radial distances 0.7 to 2.1.
        /// </summary>
        public override DrawData CreateTorus(float innerRadius, float outerRadius, int sides, int rings)
        {
            float s = 0f;
            float t = 0f;
            uint vi = 0;
            float x, y, z, x2, y2, z2; // Temp positions.

            // The sides loop runs sides+1 times but skips j = 0, so exactly sides quads are
            // written per ring, at j = 1..sides.
            int localSides = sides + 1;
            int localRings = rings;

            innerRadius *= 1.4f;
            outerRadius *= 1.4f;

            // int_ext is the tube radius. innerRadius, not the mean of the two radii, is used as
            // the distance from the origin to the tube centre.
            float int_ext = (outerRadius - innerRadius) / 2;

            // Method variables
            PositionNormalColored[] vertices; // Temp vertex array.
            uint[] indices;					  // Temp index array. 

            DrawData3DDirectX retVal = new DrawData3DDirectX(this);
            retVal.Type = DrawDataType3D.TriangleListPrimitives;
            // Each quad writes 4 vertices and 6 indices, so the index array is filled completely,
            // at 6*sides*rings entries.
            vertices = new PositionNormalColored[6 * sides * rings];
            indices = new uint[6 * sides * rings];

            // Generate
            // Outer construction
            int c = 0;
            float angleStep = (2f * (float)Math.PI) / ((float)localRings);
            float angleStepItem = (2f * (float)Math.PI) / ((float)sides);
            for (int i = 0; i < localRings; i++)
            {
                // As in the cylinder, the last ring uses the arc -angleStep to 0, so the seam
                // closes on the exact values at angle 0.
                if (i == rings - 1)
                {
                    s = -angleStep;
                }
                else
                    s = angleStep * i;
                for (int j = 0; j < localSides; j++)
                {
                    // The tube angles are chosen so the quads still cover the full circle. With
                    // sides = 4 (step π/2), j = 1 and 2 cover π/2 to 3π/2, j = 3 covers -π/2 to 0,
                    // and j = 4 covers 2π to 5π/2, which is the same as 0 to π/2.
                    if (j == sides - 1)
                    {
                        t = -angleStepItem;
                    }
                    else
                        t = angleStepItem * j;

                    // The standard torus parametrisation is used: s is the angle around the ring
                    // in the XY plane, and t is the angle around the tube, with the tube's Z
                    // offset being sin(t)*int_ext.
                    x = (float)Math.Cos(s) * (innerRadius + int_ext * (float)Math.Cos(t));
                    y = (float)Math.Sin(s) * (innerRadius + int_ext * (float)Math.Cos(t));
                    z = (float)Math.Sin(t) * int_ext;

                    if (j == 0) continue;

                    int col = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();

                    // Vertex v0 is at (s, t), v1 at (s+angleStep, t), and v2 at (s,
                    // t+angleStepItem). Together they form the quad's first triangle.
                    indices[c++] = vi;
                    vertices[vi].Position.X = x;
                    vertices[vi].Position.Y = y;
                    vertices[vi].Position.Z = z;
                    vertices[vi++].Color = col;

                    x2 = (float)(Math.Cos(s + angleStep) * (innerRadius + int_ext * (float)Math.Cos(t)));
                    y2 = (float)(Math.Sin(s + angleStep) * (innerRadius + int_ext * (float)Math.Cos(t)));
                    z2 = ((float)(Math.Sin(t))) * int_ext;

                    indices[c++] = vi;
                    vertices[vi].Position.X = x2;
                    vertices[vi].Position.Y = y2;
                    vertices[vi].Position.Z = z2;
                    vertices[vi++].Color = col;

                    float x3 = (float)((float)(Math.Cos(s))) * (innerRadius + int_ext * (float)((float)(Math.Cos(t + angleStepItem))));
                    float y3 = (float)((float)(Math.Sin(s))) * (innerRadius + int_ext * (float)((float)(Math.Cos(t + angleStepItem))));
                    float z3 = ((float)(Math.Sin(t + angleStepItem))) * int_ext;

                    indices[c++] = vi;
                    vertices[vi].Position.X = x3;
                    vertices[vi].Position.Y = y3;
                    vertices[vi].Position.Z = z3;
                    vertices[vi++].Color = col;

                    // The first triangle's normal is shared by all four quad vertices, giving flat
                    // shading per quad.
                    Vector3 normal = GetNormal(ref vertices, ((int)vi) - 3);
                    vertices[vi - 3].Normal = normal;
                    vertices[vi - 2].Normal = normal;
                    vertices[vi - 1].Normal = normal;

                    // After v2 is written, vi-2 is v1. The second triangle therefore reuses v1,
                    // adds v3 at (s+angleStep, t+angleStepItem), and closes on v2 through the vi-2
                    // taken after v3.
                    indices[c++] = vi - 2;

                    float x4 = (float)Math.Cos(s + angleStep) * (innerRadius + int_ext * (float)Math.Cos(t + angleStepItem));
                    float y4 = (float)Math.Sin(s + angleStep) * (innerRadius + int_ext * (float)Math.Cos(t + angleStepItem));
                    float z4 = (float)Math.Sin(t + angleStepItem) * int_ext;

                    indices[c++] = vi;
                    vertices[vi].Position.X = x4;
                    vertices[vi].Position.Y = y4;
                    vertices[vi].Position.Z = z4;
                    vertices[vi].Color = col;
                    vertices[vi++].Normal = normal;

                    indices[c++] = vi - 2;
                }
            }

            if (m_indexBufferFormat == IndexBufferFormat.Format16)
                retVal.Indices16 = ConvertIndices32To16(indices);
            else
                retVal.Indices32 = indices;
            retVal.PrimitiveVerticesWithNormals = vertices;
            // The vertex data is flagged as changed, so the new arrays are picked up when the mesh
            // is next drawn.
            retVal.MarkVertexDataDirty();
            return retVal;

        }

        #endregion PRIMITIVES

        #region VOLUME_DATA

        /// <summary>
        /// Always returns null, whatever the input, so no volume is created by this engine.
        /// </summary>
        public override VolumeData CreateVolume(byte[] bytes, int width, int height, int AmountOfSlices)
        {
            return null;
        }

        #endregion VOLUME_DATA

        #region HELPER_FUNCTIONS
        /// <summary>
        /// Transforms all positions of 3D drawdata mesh.
        /// </summary>
        /// <param name="mesh">3D drawdata mesh.</param>
        /// <param name="scaling">Scaling matrix used for scaling, only rotation data is used.</param>
        public override void Transform3DDrawDataPositions(ElvaRo.RenderingEngine.DrawData mesh, ref Matrix scaling)
        {
            // Meshes of other DrawData types, and meshes with no vertices, are left untouched.
            if (mesh is ElvaRo.RenderingEngine9.DrawData3DDirectX)
            {
                DrawData3DDirectX mesh3D = mesh as DrawData3DDirectX;

                if (mesh3D.PrimitiveVerticesWithNormals != null && mesh3D.PrimitiveVerticesWithNormals.Length != 0)
                {
                    for (int i = 0; i < mesh3D.PrimitiveVerticesWithNormals.Length; i++)
                    {
                        // Vector3.TransformNormal ignores the matrix's translation row. Positions
                        // are therefore only rotated and scaled by the upper 3x3 part, never
                        // moved.
                        Vector3.TransformNormal(ref mesh3D.PrimitiveVerticesWithNormals[i].Position, ref scaling, out mesh3D.PrimitiveVerticesWithNormals[i].Position);
                    }
                    // Normals are recomputed from the transformed positions, because scaling
                    // changes face directions. Indexed meshes use their 16-bit or 32-bit index
                    // list, checked in that order. A mesh with neither is treated as a plain
                    // sequential triangle list.
                    if (mesh3D.Indices16 != null && mesh3D.Indices16.Length != 0)
                        CalculateAvgNormalsForIndexedTriangleList(mesh3D.PrimitiveVerticesWithNormals, ConvertIndices16To32(mesh3D.Indices16), true);
                    else if (mesh3D.Indices32 != null && mesh3D.Indices32.Length != 0)
                        CalculateAvgNormalsForIndexedTriangleList(mesh3D.PrimitiveVerticesWithNormals, mesh3D.Indices32, true);
                    else
                        CalculateNormalsForNonIndexedTriangleList(mesh3D.PrimitiveVerticesWithNormals, true);

                    mesh3D.MarkVertexDataDirty();
                }
            }
        }

        /// <summary>
        /// Does nothing; meshes passed here keep their normals.
        /// </summary>
        public override void ComputeMeshNormals(object mesh)
        {
        }

        /// <summary>
        /// Clones a mesh.
        /// </summary>
        /// <param name="mesh">Mesh.</param>
        /// <returns></returns>
        public override object CloneMesh(object mesh)
        {
            // The copy is made by CopyMesh.
            return CopyMesh(mesh);
        }

        /// <summary>
        /// Fixes normals of given mesh to right orientation.
        /// </summary>
        /// <param name="mesh">Mesh.</param>
        /// <param name="scaleMatrix">Scaling matrix.</param>
        internal static void FixScaledMeshNormals(Mesh mesh, Matrix scaleMatrix)
        {
            // The vertex layout is chosen from the FVF. With no texture coordinate sets the buffer
            // holds PositionNormal vertices of 24 bytes (two 3-float vectors); otherwise it holds
            // PositionNormalTexturedForMesh vertices of their StrideSize.
            VertexBuffer vb = mesh.VertexBuffer;
            if ((vb.Description.Fvf & VertexFormat.TextureCountMask) == 0)
            {
                // The whole buffer is locked, read into an array, rewritten in place from offset
                // 0, and unlocked. The vertex count is the byte size divided by the stride, so any
                // trailing partial vertex is ignored.
                using (DataStream ds = vb.Lock(0, vb.Description.SizeInBytes, LockFlags.None))
                {
                    // Full number of bytes over struct size gives vertex count.
                    int count = (vb.Description.SizeInBytes / 24);
                    PositionNormal[] arr = new PositionNormal[count];

                    // Do the copy.
                    ds.ReadRange<PositionNormal>(arr, 0, count);
                    for (int i = 0; i < count; i++)
                    {
                        // Normals are only transformed, not renormalized, so scaled normals can
                        // change length. The draw methods turn on NormalizeNormals to compensate
                        // at render time.
                        arr[i].Normal = Vector3.TransformNormal(arr[i].Normal, scaleMatrix);
                    }

                    // Set back.
                    ds.Position = 0;
                    ds.WriteRange(arr, 0, count);
                    vb.Unlock();
                }
            }
            else
            {
                using (DataStream ds = vb.Lock(0, vb.Description.SizeInBytes, LockFlags.None))
                {
                    // Full number of bytes over struct size gives vertex count.
                    int count = (vb.Description.SizeInBytes / PositionNormalTexturedForMesh.StrideSize);
                    PositionNormalTexturedForMesh[] arr = new PositionNormalTexturedForMesh[count];

                    // Do the copy.
                    ds.ReadRange(arr, 0, count);
                    for (int i = 0; i < count; i++)
                    {
                        arr[i].Normal = Vector3.TransformNormal(arr[i].Normal, scaleMatrix);
                    }

                    // Set back.
                    ds.Position = 0;
                    ds.WriteRange(arr, 0, count);
                    vb.Unlock();
                }
            }
            // The vertex buffer object fetched from the mesh at the start is disposed once the
            // normals are written back.
            vb.Dispose();
        }

        #endregion HELPER_FUNCTIONS

        #region RENDERING

        /// <summary>
        /// Draw mesh that has been generated using DrawData functions (or ReadPrimitive3DMesh()).
        /// </summary>
        /// <param name="m">mesh data</param>
        public override void DrawMesh(object m)
        {
            // A null mesh draws nothing. Objects that are neither EngineMesh nor DrawData3DDirectX
            // are also ignored, through the else branch.
            if (m == null) return;

            if (m is ElvaRo.RenderingEngine.EngineMesh)
            {
                List<ElvaRo.RenderingEngine.EngineMesh> TransparentParts = new List<ElvaRo.RenderingEngine.EngineMesh>();
                ElvaRo.RenderingEngine.EngineMesh MeshPart = m as ElvaRo.RenderingEngine.EngineMesh;

                // Draw opaque parts
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.NormalizeNormals, true);

                while (MeshPart != null)
                {
                    SetMaterial(MeshPart.Material.material);
                    DrawData3DDirectX dd = (MeshPart.DrawData as DrawData3DDirectX);
                    // Textures are created lazily on first draw and cached in the part's
                    // TextureID. A negative ID means no texture has been made yet.
                    if (MeshPart.Material.texture != null && dd.TextureID < 0)
                        dd.TextureID = CreateTexture(MeshPart.Material.texture, 255);
                    SetTexture(0, dd.TextureID);
                    bool transparent = false;
                    if (dd != null && dd.PrimitiveVerticesWithNormals != null && dd.PrimitiveVerticesWithNormals.Length != 0)
                    {
                        int col = dd.PrimitiveVerticesWithNormals[0].Color;
                        // A part counts as transparent when the alpha of its first vertex colour,
                        // or of the material's diffuse colour, is below 255. For example, a colour
                        // of 0x80FFFFFF shifted right by 24 gives 128. Only vertex 0 is checked.
                        if (((uint)col >> 24) < 255 || MeshPart.Material.material.m_diffuseColor.A < 255)
                        {
                            // Transparent part, skip now, draw after opaques
                            transparent = true;
                            TransparentParts.Add(MeshPart);
                        }
                    }
                    // Opaque parts are drawn immediately, in chain order, so their depth is
                    // already in place before any blended part is drawn.
                    if (!transparent)
                        DrawWith3DDrawData(MeshPart.DrawData);
                    MeshPart = MeshPart.Next;
                }

                // Draw transparent parts
                foreach (ElvaRo.RenderingEngine.EngineMesh mesh in TransparentParts)
                {
                    SetMaterial(mesh.Material.material);
                    DrawData3DDirectX dd = (mesh.DrawData as DrawData3DDirectX);
                    SetTexture(0, dd.TextureID);
                    DrawWithDrawData(mesh.DrawData);
                }

                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.NormalizeNormals, false);

                // Clear texture if something was left active (engine mesh expected).
                SetTexture(0, -1);
            }
            else
            {
                // A bare DrawData3DDirectX is drawn on its own with normalize on, without material
                // or texture setup.
                DrawData3DDirectX drawData = m as DrawData3DDirectX;
                if (drawData != null)
                {
                    m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.NormalizeNormals, true);
                    DrawWith3DDrawData(drawData);
                    m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.NormalizeNormals, false);
                }
            }
        }


        /// <summary>
        /// Draws a filled chain and/or a wireframe chain with the given cull and shade modes.
        /// HighlightColor is written into each drawn part's material as its emissive colour. Depth
        /// testing is on during the fill pass. All touched render states are reset at the end.
        /// </summary>
        public override void DrawEngineMesh(ElvaRo.RenderingEngine.EngineMesh meshFill,
                                            ElvaRo.RenderingEngine.EngineMesh meshWireframe,
                                            bool drawFill,
                                            bool drawWireframe,
                                            ElvaRo.RenderingDefinitions.Cull cull,
                                            ElvaRo.RenderingDefinitions.ShadeMode shadeMode,
                                            ElvaRo.RenderingDefinitions.ColorRD HighlightColor)
        {
            bool AnyPartsTransparent = false;
            m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.NormalizeNormals, true);

            SetRenderState(RenderingDefinitions.RenderState.ZEnable, true);
            // Flat shading also turns lighting and specular off. Gouraud shading turns both on.
            if (drawFill)
            {
                // Select preferred shading mode flat/gouraud.
                if (shadeMode == RenderingDefinitions.ShadeMode.Flat)
                {
                    // Flat mode does not enable specular.
                    SetRenderState(RenderingDefinitions.RenderState.SpecularEnable, false);
                    SetRenderState(RenderingDefinitions.RenderState.ShadeMode, SharpDX.Direct3D9.ShadeMode.Flat);
                    SetRenderState(RenderingDefinitions.RenderState.Lighting, false);
                }
                else
                {
                    SetRenderState(RenderingDefinitions.RenderState.SpecularEnable, true);
                    SetRenderState(RenderingDefinitions.RenderState.ShadeMode, SharpDX.Direct3D9.ShadeMode.Gouraud);
                    SetRenderState(RenderingDefinitions.RenderState.Lighting, true);
                }

                List<ElvaRo.RenderingEngine.EngineMesh> TransparentParts = new List<ElvaRo.RenderingEngine.EngineMesh>();
                ElvaRo.RenderingEngine.EngineMesh MeshPart = meshFill;

                SetRenderState(RenderingDefinitions.RenderState.CullMode, cull);
                while (MeshPart != null)
                {
                    DrawData3DDirectX dd = (MeshPart.DrawData as DrawData3DDirectX);
                    if (MeshPart.Material.texture != null && dd.TextureID < 0)
                        dd.TextureID = CreateTexture(MeshPart.Material.texture, 255);
                    // Transparency here is decided by the part's own HasTransparentColors flag,
                    // not by sampling a vertex colour as DrawMesh does.
                    if (MeshPart.HasTransparentColors)
                    {
                        // Transparent part, skip now, draw after opaques
                        AnyPartsTransparent = true;
                        TransparentParts.Add(MeshPart);
                    }
                    else
                    {
                        // Draw opaque part
                        MeshPart.Material.material.m_emissiveColor = HighlightColor;
                        SetMaterial(MeshPart.Material.material);
                        SetTexture(0, dd.TextureID);

                        // When an effect is active, each part is wrapped in its own commit / begin
                        // / pass 0 / end pass / end sequence. The draw is skipped by none of these
                        // steps.
                        if (m_currentEffect != null)
                        {
                            CurrentEffectCommitChanges();
                            CurrentEffectBegin();
                            CurrentEffectBeginPass(0);
                        }
                        DrawWith3DDrawData(MeshPart.DrawData);
                        if (m_currentEffect != null)
                        {
                            CurrentEffectEndPass();
                            CurrentEffectEnd();
                        }
                    }

                    MeshPart = MeshPart.Next;
                }


                // Draw transparent parts
                foreach (ElvaRo.RenderingEngine.EngineMesh mesh in TransparentParts)
                {
                    mesh.Material.material.m_emissiveColor = HighlightColor;

                    SetMaterial(mesh.Material.material);
                    DrawData3DDirectX dd = (mesh.DrawData as DrawData3DDirectX);
                    SetTexture(0, dd.TextureID);

                    if (m_currentEffect != null)
                    {
                        CurrentEffectCommitChanges();
                        CurrentEffectBegin();
                        CurrentEffectBeginPass(0);
                    }
                    DrawWith3DDrawData(dd);
                    if (m_currentEffect != null)
                    {
                        CurrentEffectEndPass();
                        CurrentEffectEnd();
                    }
                }

                // Clear texture if something was left active (engine mesh expected).
                SetTexture(0, -1);
            }
            // AnyPartsTransparent is only set in the fill pass, so it is false whenever drawFill
            // is false.
            if (drawWireframe)
            {
                m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.FillMode, SharpDX.Direct3D9.FillMode.Wireframe);
                // Culling is turned off when there is no fill, or when part of the fill is
                // transparent. Depth testing is switched off only in the transparent case, so the
                // wireframe shows through the transparent fill. With an opaque fill, the caller's
                // cull mode is kept and depth stays on.
                if (!drawFill | AnyPartsTransparent)
                {
                    SetRenderState(RenderingDefinitions.RenderState.CullMode, RenderingDefinitions.Cull.None);

                    // Draw wireframe to fill the transparent mesh always
                    SetRenderState(RenderingDefinitions.RenderState.ZEnable, !AnyPartsTransparent);
                }
                else
                {
                    SetRenderState(RenderingDefinitions.RenderState.CullMode, cull);
                }
                // Lighting is off for wireframe lines, so their colour does not depend on the
                // light direction.
                SetRenderState(RenderingDefinitions.RenderState.Lighting, false);

                ElvaRo.RenderingEngine.EngineMesh MeshPart = meshWireframe;

                while (MeshPart != null)
                {
                    // Each part in the chain is drawn with its own texture.
                    DrawData3DDirectX dd = (MeshPart.DrawData as DrawData3DDirectX);
                    MeshPart.Material.material.m_emissiveColor = HighlightColor;

                    SetMaterial(MeshPart.Material.material);
                    SetTexture(0, dd.TextureID);
                    DrawWith3DDrawData(MeshPart.DrawData);
                    MeshPart = MeshPart.Next;
                }
            }

            // Reset rendering modes.
            SetRenderState(RenderingDefinitions.RenderState.CullMode, SharpDX.Direct3D9.Cull.None);
            m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.ShadeMode, SharpDX.Direct3D9.ShadeMode.Gouraud);
            m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.FillMode, SharpDX.Direct3D9.FillMode.Solid);
            SetRenderState(RenderingDefinitions.RenderState.ZEnable, false);
            SetRenderState(RenderingDefinitions.RenderState.Lighting, true);
        }

        /// <summary>
        /// Resolves the texture ID through m_TextureUVContainer. A missing or non-TextureUV entry
        /// becomes null, which the private overload then ignores.
        /// </summary>
        public override void DrawTexture(int tex, int left, int top, int width, int height)
        {
            TextureUV TextureObject = m_TextureUVContainer.GetItem(tex) as TextureUV;

            DrawTexture(TextureObject, left, top, width, height);
        }

        private void DrawTexture(TextureUV texture, int left, int top, int width, int height)
        {
            // Nothing is drawn without a texture object, a device texture or a device.
            if (!(texture != null && texture.m_texture != null) || m_dxDevice == null) return;

            // fU and fV are the largest texture coordinates used on the right and bottom edges.
            // When one is not 1, the opposite edge starts at fU/(width+1) or fV/(height+1) instead
            // of 0. For example, fU = 0.5 and width = 99 give a starting U of 0.005.
            float fU = texture.m_fU;
            float fV = texture.m_fV;

            float deltaU = 0f;
            float deltaV = 0f;
            if (fU != 1.0f) deltaU = fU / (width + 1);
            if (fV != 1.0f) deltaV = fV / (height + 1);

            // A paletted texture is drawn through the current effect, which gets both the palette
            // lookup texture and the texture itself. Its vertices are untransformed
            // PositionTextured.
            if (texture.Palette != null)
            {
                SetPaletteFromTexture(texture);

                // palette
                this.CurrentEffectSetTexture("PaletteColorTexture", m_paletteTexture);
                this.CurrentEffectSetTexture("BasicTexture", texture.m_texture);
                CurrentEffectCommitChanges();
                CurrentEffectBeginPass(0);
                PositionTextured[] vertexarray = new PositionTextured[4];

                // The vertices are ordered top-left, top-right, bottom-left, bottom-right, so a
                // two-triangle strip covers the rectangle.
                vertexarray[0] = new PositionTextured((float)left, (float)top, 0f, deltaU, deltaV);
                vertexarray[2] = new PositionTextured((float)left, (float)(top + height), 0f, deltaU, fV);
                vertexarray[1] = new PositionTextured((float)(left + width), (float)top, 0f, fU, deltaV);
                vertexarray[3] = new PositionTextured((float)(left + width), (float)(top + height), 0f, fU, fV);

                m_dxDevice.VertexFormat = VertexFormat.Position | VertexFormat.Texture1;
                m_dxDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, vertexarray);
                CurrentEffectEndPass();
            }
            else
            {
                // Without a palette, the quad uses pre-transformed RHW vertices in screen pixels,
                // with a white diffuse colour so the texture colours pass through unchanged. The
                // texture is unbound after drawing.
                m_dxDevice.SetTexture(0, texture.m_texture);

                TransformedColoredTextured[] vertexarray = new TransformedColoredTextured[4];
                int color = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();

                vertexarray[0] = new TransformedColoredTextured((float)left, (float)top, 0f, 1f, color, deltaU, deltaV);
                vertexarray[2] = new TransformedColoredTextured((float)left, (float)(top + height), 0f, 1f, color, deltaU, fV);
                vertexarray[1] = new TransformedColoredTextured((float)(left + width), (float)top, 0f, 1f, color, fU, deltaV);
                vertexarray[3] = new TransformedColoredTextured((float)(left + width), (float)(top + height), 0f, 1f, color, fU, fV);

                m_dxDevice.VertexFormat = VertexFormat.PositionRhw | VertexFormat.Diffuse | VertexFormat.Texture1;
                m_dxDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, 2, vertexarray);
                m_dxDevice.SetTexture(0, null);
            }
        }

        /// <summary>
        /// Uploads the palette as a count × 1 A8R8G8B8 texture, one texel per entry.
        /// </summary>
        private void SetPaletteFromTexture(TextureUV texture)
        {
            int count = texture.Palette.Length;

            // The texture is only recreated when none exists or when the palette length changes.
            // Otherwise the existing texture is refilled.
            if (m_paletteTexture == null || m_iPaletteTextureWidth != count)
            {
                // Size changed or initialize needed.
                ElvaRo.RenderingEngine.RenderingEngineBase.DisposeItem<SharpDX.Direct3D9.Texture>(ref m_paletteTexture);
                m_iPaletteTextureWidth = count;

                // WPF-hosted rendering uses a dynamic texture in the default pool; otherwise a
                // managed-pool texture with no usage flags is used.
                if (m_bIsWPFControl)
                    m_paletteTexture = new SharpDX.Direct3D9.Texture(m_dxDevice, count, 1, 0, SharpDX.Direct3D9.Usage.Dynamic, SharpDX.Direct3D9.Format.A8R8G8B8, SharpDX.Direct3D9.Pool.Default);
                else
                    m_paletteTexture = new SharpDX.Direct3D9.Texture(m_dxDevice, count, 1, 0, SharpDX.Direct3D9.Usage.None, SharpDX.Direct3D9.Format.A8R8G8B8, SharpDX.Direct3D9.Pool.Managed);
            }

            // Four bytes are written per palette entry at offset i*4. For example, 256 entries
            // give a 1024-byte buffer.
            byte[] colorData = new byte[count * 4];
            for (int i = 0; i < count; i++)
            {
                ColorRD color = ColorRD.FromArgb(texture.Palette[i]);
                color.WriteToByteArray(colorData, i * 4);
            }
            SetTextureBytes(m_paletteTexture, colorData, count, 1, null);
        }

        /// <summary>
        /// Draws the whole texture (UV 0 to 1) as a screen-space quad. mirrorX swaps the U values
        /// of the left and right edges, and mirrorY swaps the V values of the top and bottom edges.
        /// </summary>
        public override void DrawTexture(int tex, int left, int top, int width, int height, bool mirrorX, bool mirrorY)
        {
            TextureUV TextureObject = m_TextureUVContainer.GetItem(tex) as TextureUV;

            if (!(TextureObject != null && TextureObject.m_texture != null) || m_dxDevice == null) return;

            m_dxDevice.SetTexture(0, TextureObject.m_texture);

            int color = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();

            int primitiveCount = 2;

            TransformedColoredTextured[] vertexarray = new TransformedColoredTextured[4];

            float tluxp = 0.0f;
            float tluxa = 1.0f;
            float tluyp = 0.0f;
            float tluya = 1.0f;

            // With mirrorX, the left vertices get U = 1 and the right vertices get U = 0, so the
            // image is flipped horizontally.
            if (mirrorX)
            {
                float tmp = tluxa;
                tluxa = tluxp;
                tluxp = tmp;
            }

            if (mirrorY)
            {
                float t = tluyp;
                tluyp = tluya;
                tluya = t;
            }

            vertexarray[0] = new TransformedColoredTextured((float)left, (float)top, 0.0f, 1.0f, color, tluxp, tluyp);
            vertexarray[2] = new TransformedColoredTextured((float)left, (float)(top + height), 0.0f, 1.0f, color, tluxp, tluya);
            vertexarray[1] = new TransformedColoredTextured((float)(left + width), (float)top, 0.0f, 1.0f, color, tluxa, tluyp);
            vertexarray[3] = new TransformedColoredTextured((float)(left + width), (float)(top + height), 0.0f, 1.0f, color, tluxa, tluya);

            m_dxDevice.VertexFormat = VertexFormat.PositionRhw | VertexFormat.Diffuse | VertexFormat.Texture1;
            m_dxDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, primitiveCount, vertexarray);
            m_dxDevice.SetTexture(0, null);
        }
        #endregion RENDERING

        #region VOLUMETRIC_RENDERING

        /// <summary>
        /// Does nothing; no volume is drawn.
        /// </summary>
        public override void DrawVolume(VolumeData inputData, bool backFaceRerender) { }
        #endregion VOLUMETRIC_RENDERING


        /// <summary>
        /// Copies the rectCopy region of a texture's surface into the same region of the current
        /// render target. This is done only when the source surface is exactly width × height. The
        /// method returns true only when that copy was made.
        /// </summary>
        public override Boolean DrawMapTexture(int texture, int left, int top, int width, int height, ref RectangleRD rectCopy)
        {
            TextureUV textureitem = m_TextureUVContainer.GetItem(texture) as TextureUV;

            if (textureitem == null) return false;

            // The texture item is refreshed first. If it has no surface of its own, mip level 0 of
            // its texture is fetched and kept in m_surfaceFromTexture.
            textureitem.UpdateFromObject();
            Surface s = textureitem.m_surface;
            if (s == null) s = textureitem.m_surfaceFromTexture = textureitem.m_texture.GetSurfaceLevel(0);
            SurfaceDescription desc = s.Description;

            if (desc.Width == width && desc.Height == height)
            {
                int cur = GetRenderTarget();
                TextureUVBase dest = m_TextureUVContainer.GetItem(cur);
                Surface surf = (dest as TextureUV).m_surface;
                // The rectangle's coordinates are cast to int, which truncates toward zero; for
                // example, 10.7 becomes 10. The same rectangle is used for both source and
                // destination, so the region is not moved or scaled.
                RawRectangle rectSource = new RawRectangle((int)rectCopy.Left, (int)rectCopy.Top, (int)rectCopy.Right, (int)rectCopy.Bottom);
                m_dxDevice.StretchRectangle(s, rectSource, surf, rectSource, TextureFilter.None);
                // The render-target item is removed from the container afterwards, unless an aux
                // or save surface is in use or the target index is negative.
                if (!m_bUseAuxSurface && !m_bUseSaveSurface)
                    if (cur >= 0) m_TextureUVContainer.DisposeItem(cur);
                return true;
            }
            return false;
        }
    }
}
