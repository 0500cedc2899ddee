/*
 * Builds non-indexed triangle-list vertex data for two solid 3D shapes: a box with chamfered edges
 * and corners, and a square-based pyramid. Both are sized from a center point and full width,
 * height and depth. Each method fills a fixed-size PositionNormalColored array with one packed
 * color and zero normal components, then wraps it in a DrawData3DDirectX bound to this engine.
 * Each then passes the finished array to CalculateNormalsForNonIndexedTriangleList as its last
 * step. That call must come after every triangle is written, because it works on the complete
 * vertex list.
 */
using System;



using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.D3DCompiler;
using RenderingDefinitions = ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// Class with the tools for drawing 3D shapes with LightningChart.
    /// </summary>
    internal partial class RenderingEngine9 : RenderingEngine.RenderingEngineBase
    {
        /// <summary>
        /// Create points for Box with beveled edges
        /// </summary>
        /// <param name="width">Total Width of box</param>
        /// <param name="height">Total Height of box</param>
        /// <param name="depth">Total Depth of box</param>
        /// <param name="bevelSize">Beveled edge size</param>
        /// <param name="center">Center of box</param>
        /// <param name="color">Color of box</param>
        /// <returns>Data for box</returns>
        public override RenderingEngine.DrawData MakeBeveledBoxDrawData3D(float width, float height, float depth, float bevelSize, Vector3 center, RenderingDefinitions.ColorRD color)
        {
            // ToArgb packs the color into one int that every one of the 132 vertices shares, so
            // the box carries a single color.
            int col = color.ToArgb();

            // A negative bevel is clamped to zero. With zero bevel the inner coordinates equal the
            // outer ones, so every corner and edge-strip triangle collapses to zero area. Those
            // triangles are still written, which keeps the vertex count at 132.
            if (bevelSize < 0f)
            {
                bevelSize = 0f;
            }

            // Width, height and depth are full extents split evenly around the center. For
            // example, center (0,0,0) with width 10, height 4 and depth 6 gives x from -5 to 5, y
            // from -2 to 2 and z from -3 to 3.
            float x1 = center.X - width / 2f;
            float x2 = center.X + width / 2f;
            float y1 = center.Y - height / 2f;
            float y2 = center.Y + height / 2f;
            float z1 = center.Z - depth / 2f;
            float z2 = center.Z + depth / 2f;
            
            // The bevel is capped at half of each extent in turn, so it ends at no more than half
            // the smallest one and the inset planes cannot cross. With the example above and
            // bevelSize 3: half width 5 keeps 3, half height 2 lowers it to 2, and half depth 3
            // leaves it at 2.
            if ((x2 - x1) / 2f < bevelSize)
                bevelSize = (x2 - x1) / 2f;
            if ((y2 - y1) / 2f < bevelSize)
                bevelSize = (y2 - y1) / 2f;
            if ((z2 - z1) / 2f < bevelSize)
                bevelSize = (z2 - z1) / 2f;
            
            // Inset coordinates: u runs along X, v along Y and w along Z. Each flat face sits on
            // an outer plane and spans inset coordinates on the other two axes. In the example, u
            // is -3..3, v is 0..0 and w is -1..1, so the four side faces have zero height and only
            // the bevels join the top and bottom.
            float u1 = x1 + bevelSize;
            float u2 = x2 - bevelSize;
            float v1 = y1 + bevelSize;
            float v2 = y2 - bevelSize;
            float w1 = z1 + bevelSize;
            float w2 = z2 - bevelSize;

            // 132 is 44 triangles times 3. They break down as 2 per flat face (12), 1 per corner
            // (8), and 2 for each of the 12 edge strips (24). The array has exactly this size, so
            // adding a triangle without raising cnt throws IndexOutOfRangeException.
            int cnt = 132;
            int i = 0;
            PositionNormalColored[] vertexdata = new PositionNormalColored[cnt];

            // Bottom face
            vertexdata[i++] = new PositionNormalColored(u2, y1, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, y1, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, y1, w1, 0f, 0f, 0f, col);

            // With the triangle above, this closes the bottom quad at y1 over u1..u2 and w1..w2.
            // Both triangles share the diagonal from (u2,w2) to (u1,w1).
            vertexdata[i++] = new PositionNormalColored(u1, y1, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, y1, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, y1, w2, 0f, 0f, 0f, col);

            // Bottom corners
            vertexdata[i++] = new PositionNormalColored(u1, y1, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v1, z2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v1, w2, 0f, 0f, 0f, col);

            // Each corner is one triangle. It joins the bottom face's corner (u,y1,w) to the
            // lowest corner of the adjacent Z-facing side (u,v1,z) and of the adjacent X-facing
            // side (x,v1,w), filling the gap where two edge strips meet.
            vertexdata[i++] = new PositionNormalColored(u2, y1, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v1, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v1, z2, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u2, y1, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v1, z1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v1, w1, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u1, y1, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v1, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v1, z1, 0f, 0f, 0f, col);

            // Bottom edges
            vertexdata[i++] = new PositionNormalColored(x1, v1, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, y1, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v1, w2, 0f, 0f, 0f, col);

            // Each bottom edge strip is a quad of two triangles between one edge of the bottom
            // face and the lower edge (v1) of a side face. This first strip runs along Z from the
            // bottom face's u1 edge to the left face at x1. The next three follow at z2, x2 and
            // z1.
            vertexdata[i++] = new PositionNormalColored(u1, y1, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v1, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, y1, w1, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u1, v1, z2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, y1, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v1, z2, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u2, y1, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v1, z2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, y1, w2, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(x2, v1, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, y1, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v1, w1, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u2, y1, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v1, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, y1, w2, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u2, v1, z1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, y1, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v1, z1, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u1, y1, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v1, z1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, y1, w1, 0f, 0f, 0f, col);

            // Left
            vertexdata[i++] = new PositionNormalColored(x1, v2, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v2, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v1, w2, 0f, 0f, 0f, col);

            // The left face lies on the outer plane x1 but spans only v1..v2 and w1..w2, so its
            // borders meet the bevel strips rather than the box's outer edges. Back, right and
            // front follow the same pattern on z2, x2 and z1.
            vertexdata[i++] = new PositionNormalColored(x1, v1, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v1, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v2, w1, 0f, 0f, 0f, col);

            // Back
            vertexdata[i++] = new PositionNormalColored(u2, v2, z2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v2, z2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v1, z2, 0f, 0f, 0f, col);

            // The order of the three vertices in each triangle sets its winding, which decides
            // which side counts as front. When editing a triangle, keep that order: swapping two
            // vertices turns the triangle the opposite way from its neighbours.
            vertexdata[i++] = new PositionNormalColored(u1, v1, z2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v1, z2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v2, z2, 0f, 0f, 0f, col);

            // Right
            vertexdata[i++] = new PositionNormalColored(x2, v2, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v2, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v1, w1, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(x2, v1, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v1, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v2, w2, 0f, 0f, 0f, col);

            // Front
            vertexdata[i++] = new PositionNormalColored(u1, v2, z1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v2, z1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v1, z1, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u2, v1, z1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v1, z1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v2, z1, 0f, 0f, 0f, col);

            // Vertical edges
            vertexdata[i++] = new PositionNormalColored(x1, v2, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v2, z1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v1, w1, 0f, 0f, 0f, col);

            // Vertical edge strips join two neighbouring side faces over the full v1..v2 height.
            // This pair links the left face's w1 edge at x1 with the front face's u1 edge at z1.
            // The next pairs cover left with back, right with back, and right with front.
            vertexdata[i++] = new PositionNormalColored(u1, v1, z1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v1, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v2, z1, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u1, v2, z2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v2, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v1, z2, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(x1, v1, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v1, z2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v2, w2, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(x2, v2, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v2, z2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v1, w2, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u2, v1, z2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v1, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v2, z2, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u2, v2, z1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v2, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v1, z1, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(x2, v1, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v1, z1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v2, w1, 0f, 0f, 0f, col);

            // Top corners
            vertexdata[i++] = new PositionNormalColored(u2, y2, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v2, z2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v2, w2, 0f, 0f, 0f, col);

            // Top corners are the bottom corners mirrored in Y, joining each top-face corner at y2
            // with the v2 corners of the two adjacent sides. Their last two vertices are swapped
            // relative to the matching bottom corner, which keeps the winding consistent after the
            // mirror.
            vertexdata[i++] = new PositionNormalColored(u2, y2, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v2, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v2, z1, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u1, y2, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v2, z1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v2, w1, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u1, y2, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v2, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v2, z2, 0f, 0f, 0f, col);

            // Top edges
            vertexdata[i++] = new PositionNormalColored(u2, y2, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, y2, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v2, w1, 0f, 0f, 0f, col);

            // Top edge strips connect the top face's four edges to the upper edges (v2) of the
            // four side faces, mirroring the bottom strips in Y.
            vertexdata[i++] = new PositionNormalColored(x2, v2, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x2, v2, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, y2, w2, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u1, y2, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, y2, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v2, z1, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u2, v2, z1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, v2, z1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, y2, w1, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(x1, v2, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v2, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, y2, w1, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u1, y2, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, y2, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(x1, v2, w2, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u1, v2, z2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v2, z2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, y2, w2, 0f, 0f, 0f, col);

            vertexdata[i++] = new PositionNormalColored(u2, y2, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, y2, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, v2, z2, 0f, 0f, 0f, col);

            // Top face
            vertexdata[i++] = new PositionNormalColored(u1, y2, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, y2, w2, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, y2, w1, 0f, 0f, 0f, col);

            // This is the second triangle of the top quad at y2 over u1..u2 and w1..w2. After it,
            // i equals cnt, so every slot of the array has been written.
            vertexdata[i++] = new PositionNormalColored(u2, y2, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u1, y2, w1, 0f, 0f, 0f, col);
            vertexdata[i++] = new PositionNormalColored(u2, y2, w2, 0f, 0f, 0f, col);

            DrawData3DDirectX retDD = new DrawData3DDirectX(this);
            // TriangleListPrimitives makes every three consecutive entries one triangle, with no
            // index buffer; vertices shared by faces are repeated rather than reused.
            retDD.Type = RenderingDefinitions.DrawDataType3D.TriangleListPrimitives;
            retDD.PrimitiveVerticesWithNormals = vertexdata;
            // The normal components above are left at zero. This call, made only once all 44
            // triangles are in place, is the only step here that deals with normals, and it is
            // given the array read back from retDD.
            CalculateNormalsForNonIndexedTriangleList(retDD.PrimitiveVerticesWithNormals, true);
            return retDD;
        }

        /// <summary>
        /// Creates the draw point data for a parallel pyramid in 3D space.
        /// </summary>
        /// <param name="width">The width of the Pyramid <see cref="float"/>.</param>
        /// <param name="height">The height (Y-axis) of the Pyramid. <see cref="float"/>.</param>
        /// <param name="depth">The depth (Z-axis) of the Pyramid. <see cref="float"/>.</param>
        /// <param name="center">The center point. <see cref="Vector3"/>.</param>
        /// <param name="color">The main color. <see cref="RenderingDefinitions.ColorRD"/>.</param>
        /// <param name="reversed">The flag indicating whether the Pyramid should be reversed (pointing down). <see cref="bool"/>.</param>
        /// <returns>The <see cref="RenderingEngine.DrawData"/> of iterated point(s).</returns>
        public override RenderingEngine.DrawData MakePyramidDrawData3D(float width, float height, float depth, Vector3 center, RenderingDefinitions.ColorRD color, bool reversed)
        {
            // One packed ARGB value is shared by all 18 vertices.
            int col = color.ToArgb();

            // The square base spans x1..x2 and z1..z2, and the apex sits at the center's X and Z,
            // over the middle of the base. For example, center (0,0,0) with width 4, height 2 and
            // depth 4 gives base corners at (±2, -1, ±2) and apex (0, 1, 0) when not reversed.
            float x1 = center.X - width / 2f;
            float x2 = center.X + width / 2f;
            float y1 = center.Y - height / 2f;
            float y2 = center.Y + height / 2f;
            float z1 = center.Z - depth / 2f;
            float z2 = center.Z + depth / 2f;

            float xCenter = center.X;
            float zCenter = center.Z;

            // 18 is 6 triangles times 3: two for the base and one for each of the four sides. Both
            // branches write exactly 18 entries.
            int cnt = 18;
            int i = 0;

            PositionNormalColored[] vertexdata = new PositionNormalColored[cnt];

            // The reversed pyramid moves the base to y2 and the apex to y1. Its vertices are the
            // upright ones rotated 180 degrees about the X axis through the center, so both Y and
            // Z are mirrored. Two mirrors leave each triangle's winding as in the upright case,
            // which is why z1 and z2 trade places here as well.
            if (reversed)
            {
                // The trailing numbers label corners within this branch only: 1 is (x1,z2), 2 is
                // (x2,z2), 3 is (x1,z1), 4 is (x2,z1), and 5 is the apex. They name different
                // corners than the same numbers in the upright branch.
                vertexdata[i++] = new PositionNormalColored(x1, y2, z2, 0f, 0f, 0f, col);        //1
                vertexdata[i++] = new PositionNormalColored(x2, y2, z2, 0f, 0f, 0f, col);        //2
                vertexdata[i++] = new PositionNormalColored(x1, y2, z1, 0f, 0f, 0f, col);        //3

                vertexdata[i++] = new PositionNormalColored(x2, y2, z1, 0f, 0f, 0f, col);        //4
                vertexdata[i++] = new PositionNormalColored(x1, y2, z1, 0f, 0f, 0f, col);        //3
                vertexdata[i++] = new PositionNormalColored(x2, y2, z2, 0f, 0f, 0f, col);        //2

                // Each side triangle starts at apex 5 and takes one base edge in the direction
                // opposite to the way the base triangles run along it. Shared edges are therefore
                // walked both ways, as a consistent winding needs.
                vertexdata[i++] = new PositionNormalColored(xCenter, y1, zCenter, 0f, 0f, 0f, col);  //5
                vertexdata[i++] = new PositionNormalColored(x2, y2, z1, 0f, 0f, 0f, col);            //4
                vertexdata[i++] = new PositionNormalColored(x2, y2, z2, 0f, 0f, 0f, col);            //2

                vertexdata[i++] = new PositionNormalColored(xCenter, y1, zCenter, 0f, 0f, 0f, col);  //5
                vertexdata[i++] = new PositionNormalColored(x1, y2, z1, 0f, 0f, 0f, col);            //3
                vertexdata[i++] = new PositionNormalColored(x2, y2, z1, 0f, 0f, 0f, col);            //4

                vertexdata[i++] = new PositionNormalColored(xCenter, y1, zCenter, 0f, 0f, 0f, col);  //5
                vertexdata[i++] = new PositionNormalColored(x1, y2, z2, 0f, 0f, 0f, col);            //1
                vertexdata[i++] = new PositionNormalColored(x1, y2, z1, 0f, 0f, 0f, col);            //3

                vertexdata[i++] = new PositionNormalColored(xCenter, y1, zCenter, 0f, 0f, 0f, col);  //5
                vertexdata[i++] = new PositionNormalColored(x2, y2, z2, 0f, 0f, 0f, col);            //2
                vertexdata[i++] = new PositionNormalColored(x1, y2, z2, 0f, 0f, 0f, col);            //1
            }
            else
            {
                // Upright labels: 1 is (x1,z1), 2 is (x2,z1), 3 is (x1,z2), 4 is (x2,z2), all at
                // y1. The two base triangles 1-2-3 and 4-3-2 share the diagonal between 2 and 3.
                vertexdata[i++] = new PositionNormalColored(x1, y1, z1, 0f, 0f, 0f, col);       //1
                vertexdata[i++] = new PositionNormalColored(x2, y1, z1, 0f, 0f, 0f, col);       //2
                vertexdata[i++] = new PositionNormalColored(x1, y1, z2, 0f, 0f, 0f, col);       //3

                vertexdata[i++] = new PositionNormalColored(x2, y1, z2, 0f, 0f, 0f, col);       //4
                vertexdata[i++] = new PositionNormalColored(x1, y1, z2, 0f, 0f, 0f, col);       //3
                vertexdata[i++] = new PositionNormalColored(x2, y1, z1, 0f, 0f, 0f, col);       //2

                // The base's outer edges run 1→2, 2→4, 4→3 and 3→1. The four sides take them back
                // as 4→2, 2→1, 1→3 and 3→4, each paired with the apex at (xCenter, y2, zCenter). A
                // zero height puts the apex in the base plane and flattens all four sides.
                vertexdata[i++] = new PositionNormalColored(xCenter, y2, zCenter, 0f, 0f, 0f, col);  //5
                vertexdata[i++] = new PositionNormalColored(x2, y1, z2, 0f, 0f, 0f, col);            //4
                vertexdata[i++] = new PositionNormalColored(x2, y1, z1, 0f, 0f, 0f, col);            //2

                vertexdata[i++] = new PositionNormalColored(xCenter, y2, zCenter, 0f, 0f, 0f, col);  //5
                vertexdata[i++] = new PositionNormalColored(x2, y1, z1, 0f, 0f, 0f, col);            //2
                vertexdata[i++] = new PositionNormalColored(x1, y1, z1, 0f, 0f, 0f, col);            //1

                vertexdata[i++] = new PositionNormalColored(xCenter, y2, zCenter, 0f, 0f, 0f, col);  //5
                vertexdata[i++] = new PositionNormalColored(x1, y1, z1, 0f, 0f, 0f, col);            //1
                vertexdata[i++] = new PositionNormalColored(x1, y1, z2, 0f, 0f, 0f, col);            //3

                vertexdata[i++] = new PositionNormalColored(xCenter, y2, zCenter, 0f, 0f, 0f, col);  //5
                vertexdata[i++] = new PositionNormalColored(x1, y1, z2, 0f, 0f, 0f, col);            //3
                vertexdata[i++] = new PositionNormalColored(x2, y1, z2, 0f, 0f, 0f, col);            //4
            }

            DrawData3DDirectX pyramidDD = new DrawData3DDirectX(this);
            // The data is marked as a plain triangle list, so the 18 entries are read as six
            // independent triangles.
            pyramidDD.Type = RenderingDefinitions.DrawDataType3D.TriangleListPrimitives;
            pyramidDD.PrimitiveVerticesWithNormals = vertexdata;
            // Normals are handled only here, after both branches have filled all 18 entries, using
            // the array read back from pyramidDD.
            CalculateNormalsForNonIndexedTriangleList(pyramidDD.PrimitiveVerticesWithNormals, true);
            return pyramidDD;
        }
    }
}
