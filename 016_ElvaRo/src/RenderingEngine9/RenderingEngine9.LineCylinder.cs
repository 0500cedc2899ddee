using System;
using System.Collections.Generic;
using ElvaRo;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine9
{
    internal partial class RenderingEngine9
    {
        private object CreateCylinderFor3DLine(float radius1, float radius2, float length, int slices, int stacks, int color1, int color2)
        {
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
            double deltaAngle = (2 * Math.PI) / slices;

            // first cap vertices
            float currentColor = 0;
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
                    // On the last slice the angle is set to minus one step, so its far edge lands
                    // on angle 0 and the ring closes on the same cosine and sine as the first
                    // slice instead of accumulating float drift.
                    angle = -deltaAngle;
                }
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

                // Radius and z advance in equal steps per stack, so the side tapers linearly from
                // radius1 at the front cap to radius2 at the back cap. Example: radius1 2, radius2
                // 1, stacks 4 gives radiusDelta -0.25.
                float radiusDelta = (radius2 - radius1) / stacks;
                float radius = radius1;
                float lengthDelta = length / stacks;
                float l = -zmin;
                float x1b = x2;
                float y1b = y2;
                float x0b = x;
                float y0b = y;
                float znext = l + lengthDelta;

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
                        // The last stack is pinned so it ends exactly at radius2 and z = zmin,
                        // regardless of rounding in the repeated additions.
                        radius = radius2 - radiusDelta;
                        l = zmin - lengthDelta;
                        znext = zmin;
                    }
                    else
                        znext = l + lengthDelta;

                    // With a single stack the colours stay color1 and color2 unchanged; the lerp
                    // would divide by zero here otherwise.
                    if (1 < stacks)
                    {
                        if (j == 0) color3 = color1;
                        else
                        {
                            currentColor = j / (float)(stacks - 1);
                            color3 = ColorLerp(color1, color2, currentColor);
                        }
                        // Colour fraction runs over stacks - 1, so with stacks 3 the stack edges
                        // get fractions 0, 0.5, 1 and any fraction at or past 1 is clamped to
                        // color2.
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
                    // A degenerate triangle (for example zero radius at one end) gives a zero
                    // normal, so the normal is recomputed from the last three indexed vertices
                    // instead.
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

                    for (uint k = vi - 4; k < vi; k++)
                        vertices[k].Normal = tmpNormal;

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

                angle += deltaAngle;
            }

            // set index data
            if (m_indexBufferFormat == IndexBufferFormat.Format16)
                mesh.Indices16 = ConvertIndices32To16(indices);
            else
                mesh.Indices32 = indices;
            mesh.PrimitiveVerticesWithNormals = vertices;

            // return mesh
            return mesh;
        }
    }
}
