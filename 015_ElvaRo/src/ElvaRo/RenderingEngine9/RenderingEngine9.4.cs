/*
 * Builds the vertex lists for two solid shapes for the Direct3D 9 rendering engine: a box whose
 * edges and corners are cut off by flat bevels, and a four-sided pyramid that can point up or
 * down. Both methods follow the same path. They derive the six bounding planes from the center and
 * the size, then write a fixed count of single-colored vertices in which each run of three forms
 * one triangle. They wrap the array in a DrawData3DDirectX marked as a non-indexed triangle list
 * and call CalculateNormalsForNonIndexedTriangleList to compute the normals, which were written as
 * zero. Neither method keeps state between calls, and each call returns a new array and a new
 * draw-data object.
 */
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using System.Windows;
using ElvaRo.RenderingEngine.UserRendering;

namespace ElvaRo.RenderingEngine9
{
    internal partial class RenderingEngine9 : RenderingEngineBase
    {
        /// <summary>
        /// Returns a box of the given size centered on center, in one color. Its twelve edges are
        /// replaced by flat strips and its eight corners by single triangles. bevelSize is how far
        /// each face is inset from its neighbors along each axis, and it is clamped to the range
        /// zero to half the smallest dimension before any vertex is made.
        /// </summary>
        public override DrawData MakeBeveledBoxDrawData3D(float width, float height, float depth, float bevelSize, 
            Vector3 center, ColorRD color)
        {
            // The color is converted once through ToArgb and the same int is written into every
            // vertex below.
            int colorInt = color.ToArgb();

            // A negative bevel becomes zero. At zero, every ...Bevel coordinate equals its outer
            // plane, so the corner triangles and edge strips collapse to zero area and the mesh
            // draws as a plain box. The vertex count stays 132.
            if (bevelSize < 0)
                bevelSize = 0;

            // The box spans width along X, height along Y and depth along Z, split evenly around
            // center. For example, center.X 1 and width 4 give left -1 and right 3.
            float left = center.X - width / 2f;
            float right = center.X + width / 2f;
            float bottom = center.Y - height / 2f;
            float top = center.Y + height / 2f;
            float back = center.Z - depth / 2f;
            float front = center.Z + depth / 2f;

            // The bevel may not exceed half of any side, or the inset planes would cross. Example:
            // width 2, height 1, depth 4 and bevelSize 0.8. The first test keeps 0.8 because 1 is
            // not below it. The second sets 0.5 because 0.5 < 0.8. The third leaves 0.5 because 2
            // is not below it. bottomBevel and topBevel then both equal center.Y, so the four side
            // faces have zero height.
            if ((right - left) / 2f < bevelSize)
                bevelSize = (right - left) / 2f;
            if ((top - bottom) / 2f < bevelSize)
                bevelSize = (top - bottom) / 2f;
            if ((front - back) / 2f < bevelSize)
                bevelSize = (front - back) / 2f;

            // center X and Z
            float centerX = center.X;
            float centerZ = center.Z;
            // left + bevel
            float leftBevel = left + bevelSize;
            // right - bevel
            float rightBevel = right - bevelSize;
            // bottom + bevel
            float bottomBevel = bottom + bevelSize;
            // top - bevel
            float topBevel = top - bevelSize;
            // back + bevel
            float backBevel = back + bevelSize;
            // front - bevel
            float frontBevel = front - bevelSize;

            // 132 vertices make 44 triangles: 2 bottom face, 4 bottom corners, 8 bottom edge
            // strips, 8 side faces, 8 vertical edge strips, 4 top corners, 8 top edge strips and 2
            // top face. Adding or removing a triangle means changing this count by three;
            // otherwise the writes below run past the array or leave unwritten entries at its end.
            int numberOfVertices = 132;
            int i = 0;
            PositionNormalColored[] vertices = new PositionNormalColored[numberOfVertices];
            // Bottom face: the inner rectangle at y = bottom, inset by the bevel on X and Z, as
            // two triangles sharing the diagonal from (rightBevel, frontBevel) to (leftBevel,
            // backBevel).
            vertices[i++] = new PositionNormalColored(rightBevel, bottom, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottom, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottom, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottom, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottom, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottom, frontBevel, 0, 0, 0, colorInt);
            // Bottom corner triangles, front-left then front-right. Each joins the three points
            // where the bottom face, a front strip and a side strip meet, e.g. (leftBevel, bottom,
            // frontBevel), (leftBevel, bottomBevel, front) and (left, bottomBevel, frontBevel).
            vertices[i++] = new PositionNormalColored(leftBevel, bottom, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottomBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, bottomBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottom, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, bottomBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottomBevel, front, 0, 0, 0, colorInt);
            // Back-right and back-left bottom corners, built the same way with back and backBevel
            // in place of front and frontBevel.
            vertices[i++] = new PositionNormalColored(rightBevel, bottom, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottomBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, bottomBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottom, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, bottomBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottomBevel, back, 0, 0, 0, colorInt);
            // Bottom edge strips, two triangles each, in the order left, front, right, back. Each
            // strip links an edge of the bottom face at y = bottom to the lower edge of a side
            // face at y = bottomBevel. The left strip spans backBevel to frontBevel between
            // (leftBevel, bottom) and (left, bottomBevel).
            vertices[i++] = new PositionNormalColored(left, bottomBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottom, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, bottomBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottom, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, bottomBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottom, backBevel, 0, 0, 0, colorInt);
            // Front bottom strip between z = frontBevel on the bottom face and z = front on the
            // front face, across leftBevel to rightBevel.
            vertices[i++] = new PositionNormalColored(leftBevel, bottomBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottom, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottomBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottom, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottomBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottom, frontBevel, 0, 0, 0, colorInt);
            // Right bottom strip, mirroring the left one at x = right and x = rightBevel.
            vertices[i++] = new PositionNormalColored(right, bottomBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottom, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, bottomBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottom, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, bottomBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottom, frontBevel, 0, 0, 0, colorInt);
            // Back bottom strip, mirroring the front one at z = back and z = backBevel.
            vertices[i++] = new PositionNormalColored(rightBevel, bottomBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottom, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottomBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottom, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottomBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottom, backBevel, 0, 0, 0, colorInt);
            // Side faces, two triangles each, in the order left, front, right, back. Each is the
            // flat rectangle on its outer plane between bottomBevel and topBevel, inset by the
            // bevel on its other horizontal axis. The left face spans backBevel to frontBevel on x
            // = left.
            vertices[i++] = new PositionNormalColored(left, topBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, topBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, bottomBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, bottomBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, bottomBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, topBevel, backBevel, 0, 0, 0, colorInt);
            // Front face on z = front, spanning leftBevel to rightBevel.
            vertices[i++] = new PositionNormalColored(rightBevel, topBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, topBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottomBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottomBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottomBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, topBevel, front, 0, 0, 0, colorInt);
            // Right face on x = right, spanning backBevel to frontBevel.
            vertices[i++] = new PositionNormalColored(right, topBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, topBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, bottomBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, bottomBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, bottomBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, topBevel, frontBevel, 0, 0, 0, colorInt);
            // Back face on z = back, spanning leftBevel to rightBevel.
            vertices[i++] = new PositionNormalColored(leftBevel, topBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, topBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottomBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottomBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottomBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, topBevel, back, 0, 0, 0, colorInt);
            // Vertical edge strips, in the order back-left, front-left, front-right, back-right.
            // Each runs from bottomBevel to topBevel and joins the edge of one side face to the
            // edge of its neighbor, here (left, backBevel) to (leftBevel, back).
            vertices[i++] = new PositionNormalColored(left, topBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, topBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, bottomBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottomBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, bottomBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, topBevel, back, 0, 0, 0, colorInt);
            // Front-left vertical strip, from (leftBevel, front) to (left, frontBevel).
            vertices[i++] = new PositionNormalColored(leftBevel, topBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, topBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottomBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, bottomBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, bottomBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, topBevel, frontBevel, 0, 0, 0, colorInt);
            // Front-right vertical strip, from (right, frontBevel) to (rightBevel, front).
            vertices[i++] = new PositionNormalColored(right, topBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, topBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, bottomBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottomBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, bottomBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, topBevel, front, 0, 0, 0, colorInt);
            // Back-right vertical strip, from (rightBevel, back) to (right, backBevel).
            vertices[i++] = new PositionNormalColored(rightBevel, topBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, topBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottomBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, bottomBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, bottomBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, topBevel, backBevel, 0, 0, 0, colorInt);
            // Top corner triangles in the order front-right, back-right, back-left, front-left.
            // Each joins the top face at y = top to the two neighboring side strips at y =
            // topBevel.
            vertices[i++] = new PositionNormalColored(rightBevel, top, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, topBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, topBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, top, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, topBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, topBevel, back, 0, 0, 0, colorInt);
            // Back-left then front-left top corners, same pattern as the two above.
            vertices[i++] = new PositionNormalColored(leftBevel, top, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, topBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, topBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, top, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, topBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, topBevel, front, 0, 0, 0, colorInt);
            // Top edge strips, two triangles each, in the order right, back, left, front. Each
            // links an edge of the top face at y = top to the upper edge of a side face at y =
            // topBevel.
            vertices[i++] = new PositionNormalColored(rightBevel, top, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, top, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, topBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, topBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(right, topBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, top, frontBevel, 0, 0, 0, colorInt);
            // Back top strip between z = backBevel at the top and z = back on the back face.
            vertices[i++] = new PositionNormalColored(leftBevel, top, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, top, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, topBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, topBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, topBevel, back, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, top, backBevel, 0, 0, 0, colorInt);
            // Left top strip between x = leftBevel at the top and x = left on the left face.
            vertices[i++] = new PositionNormalColored(left, topBevel, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, topBevel, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, top, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, top, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, top, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(left, topBevel, frontBevel, 0, 0, 0, colorInt);
            // Front top strip between z = frontBevel at the top and z = front on the front face.
            vertices[i++] = new PositionNormalColored(leftBevel, topBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, topBevel, front, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, top, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, top, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, top, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, topBevel, front, 0, 0, 0, colorInt);
            // Top face: inner rectangle at y = top, with its two triangles sharing the diagonal
            // from (rightBevel, frontBevel) to (leftBevel, backBevel). Its corners use exactly the
            // same coordinates as the top strips, so their edges coincide.
            vertices[i++] = new PositionNormalColored(leftBevel, top, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, top, frontBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, top, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, top, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(leftBevel, top, backBevel, 0, 0, 0, colorInt);
            vertices[i++] = new PositionNormalColored(rightBevel, top, frontBevel, 0, 0, 0, colorInt);

            // The draw data is tied to this engine and marked as a plain triangle list. Vertices
            // are read in threes with no index buffer, which is why a corner shared by several
            // triangles is written out again for each of them.
            DrawData3DDirectX drawingData = new DrawData3DDirectX(this);
            drawingData.Type = DrawDataType3D.TriangleListPrimitives;
            drawingData.PrimitiveVerticesWithNormals = vertices;
            // The normals were written as zero, and this call computes them from the triangles in
            // the array just assigned, so it must come after the assignment. The vertex order
            // inside each triangle is kept as written; reordering it changes the winding, which
            // Direct3D uses for back-face culling.
            CalculateNormalsForNonIndexedTriangleList(drawingData.PrimitiveVerticesWithNormals, sumNormals: true);

            return drawingData;
        }

        /// <summary>
        /// Returns a four-sided pyramid in one color with a rectangular base of width along X and
        /// depth along Z. The apex lies height away from the base, on the vertical line through
        /// center. With reversed false, the base lies at y = bottom and the apex at y = top. With
        /// reversed true, the base moves to y = top and the apex to y = bottom, so the pyramid
        /// points down.
        /// </summary>
        public override DrawData MakePyramidDrawData3D(float width, float height, float depth,
            Vector3 center, ColorRD color, bool reversed)
        {
            int colorInt = color.ToArgb();

            // Example: center (0, 0, 0), width 2, height 4 and depth 2 give base corners at x and
            // z equal to ±1 with y = -2, and the apex at (0, 2, 0) when not reversed.
            float left = center.X - width / 2f;
            float right = center.X + width / 2f;
            float bottom = center.Y - height / 2f;
            float top = center.Y + height / 2f;
            float back = center.Z - depth / 2f;
            float front = center.Z + depth / 2f;

            // center X and Z
            float centerX = center.X;
            float centerZ = center.Z;

            // 18 vertices are 6 triangles: two for the base and one for each of the four sides.
            // Both branches write exactly this many.
            int numberOfVertices = 18;
            int i = 0;
            PositionNormalColored[] vertices = new PositionNormalColored[numberOfVertices];
            // The reversed branch does more than swap top and bottom. Every triangle also lists
            // its corners in the opposite turn, because flipping the shape vertically would
            // otherwise reverse its winding. Keeping this order matters for culling and for the
            // per-triangle normal pass.
            if (reversed)
            {
                // Base at y = top, two triangles sharing the diagonal from (right, front) to
                // (left, back).
                vertices[i++] = new PositionNormalColored(left, top, front, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(right, top, front, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(left, top, back, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(right, top, back, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(left, top, back, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(right, top, front, 0, 0, 0, colorInt);
                // Sides, each written as the apex at (centerX, bottom, centerZ) followed by two
                // base corners, in the order right, back, left, front.
                vertices[i++] = new PositionNormalColored(centerX, bottom, centerZ, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(right, top, back, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(right, top, front, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(centerX, bottom, centerZ, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(left, top, back, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(right, top, back, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(centerX, bottom, centerZ, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(left, top, front, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(left, top, back, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(centerX, bottom, centerZ, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(right, top, front, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(left, top, front, 0, 0, 0, colorInt);
            }
            else
            {
                // Base at y = bottom, two triangles sharing the diagonal from (right, back) to
                // (left, front).
                vertices[i++] = new PositionNormalColored(left, bottom, back, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(right, bottom, back, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(left, bottom, front, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(right, bottom, front, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(left, bottom, front, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(right, bottom, back, 0, 0, 0, colorInt);
                // Sides, each written as the apex at (centerX, top, centerZ) followed by two base
                // corners, in the order right, back, left, front. The corners are taken in the
                // opposite turn from the reversed branch.
                vertices[i++] = new PositionNormalColored(centerX, top, centerZ, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(right, bottom, front, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(right, bottom, back, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(centerX, top, centerZ, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(right, bottom, back, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(left, bottom, back, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(centerX, top, centerZ, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(left, bottom, back, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(left, bottom, front, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(centerX, top, centerZ, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(left, bottom, front, 0, 0, 0, colorInt);
                vertices[i++] = new PositionNormalColored(right, bottom, front, 0, 0, 0, colorInt);
            }

            // Packaged like the beveled box: a non-indexed triangle list whose zero normals are
            // computed only after the array has been assigned to the draw data.
            DrawData3DDirectX drawingData = new DrawData3DDirectX(this);
            drawingData.Type = DrawDataType3D.TriangleListPrimitives;
            drawingData.PrimitiveVerticesWithNormals = vertices;
            CalculateNormalsForNonIndexedTriangleList(drawingData.PrimitiveVerticesWithNormals, sumNormals: true);

            return drawingData;
        }
    }
}
