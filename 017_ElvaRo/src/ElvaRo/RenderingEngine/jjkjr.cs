/*
 * Builds three solid-color meshes for the jjkjr renderer: a box whose edges and corners are cut by
 * flat bevels, a pyramid over a rectangular base, and a vertical cylinder sector with rounded top
 * and bottom rims. Each method turns the ColorRD into one packed int via mtssf and writes every
 * vertex as a jjkke with that value and three zero floats, in consecutive triples. Each then wraps
 * the array in a new jjkjn bound to this renderer with mtqam set to jjkmv.mtqbt, passes the mesh's
 * vertex array to mtqkc with true, and returns the mesh. No state is kept between calls, and every
 * vertex array is sized exactly to the number of vertices written into it.
 */
using SharpDX;
using System;
namespace ElvaRo.RenderingEngine {
    partial class jjkjr : ElvaRo.RenderingEngine.RenderingEngineBase {
        /// <summary>
        /// Box centered on center, sized width by height by depth, with each edge replaced by a
        /// flat bevel strip and each corner by a triangle, cutting cornerRadius in from every face.
        /// Vertices run bottom first (inner face, four corner triangles, four edge strips), then
        /// the sides (four inset faces, four vertical strips), then the top in mirrored order
        /// ending with its inner face: 6 + 12 + 24 + 48 + 24 + 12 + 6 = 132 vertices, 44 triangles.
        /// </summary>
        public override jjksk mudwt(float width, float height, float depth, float cornerRadius, SharpDX.Vector3 center, ElvaRo.RenderingDefinitions.ColorRD color) {
            int argb = color.mtssf();
            // A negative radius becomes no bevel. With radius 0 every inset bound equals its outer
            // bound, so corner triangles and edge strips have zero area and the result is a plain
            // box, still written as all 132 vertices.
            if (cornerRadius < 0) {
                cornerRadius = 0;
            }
            float minX = center.X - width / 2;
            float maxX = center.X + width / 2;
            float minY = center.Y - height / 2;
            float maxY = center.Y + height / 2;
            float minZ = center.Z - depth / 2;
            float maxZ = center.Z + depth / 2;
            // The radius is capped at half the smallest extent so opposite inset bounds never
            // cross. Example: width 10, height 4, depth 6, radius 3 is cut to 2 by the height
            // test; inMinY then equals inMaxY and the side faces and vertical strips collapse to
            // zero height.
            if ((maxX - minX) / 2 < cornerRadius) {
                cornerRadius = (maxX - minX) / 2;
            }
            if ((maxY - minY) / 2 < cornerRadius) {
                cornerRadius = (maxY - minY) / 2;
            }
            if ((maxZ - minZ) / 2 < cornerRadius) {
                cornerRadius = (maxZ - minZ) / 2;
            }
            // Inset bounds, the range each flat face covers. Example: width 4 at center.X 0 with
            // radius 0.5 gives minX -2, maxX 2, inMinX -1.5, inMaxX 1.5.
            float inMinX = minX + cornerRadius;
            float inMaxX = maxX - cornerRadius;
            float inMinY = minY + cornerRadius;
            float inMaxY = maxY - cornerRadius;
            float inMinZ = minZ + cornerRadius;
            float inMaxZ = maxZ - cornerRadius;
            // 22 groups of six vertices; the writes below must fill exactly this many, so adding
            // or removing a triangle means changing this constant.
            const int vertexCount = 6*22;
            int index = 0;
            jjkke[] vertices = new jjkke[vertexCount];
            // Bottom face at minY: two triangles over the inset X/Z rectangle.
            vertices[index++] = new jjkke(inMaxX, minY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, minY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, minY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, minY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, minY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, minY, inMaxZ, 0f, 0f, 0f, argb);
            // Four bottom corner triangles, each joining the points where one corner's bevels meet
            // the bottom face and its two neighbouring side faces.
            vertices[index++] = new jjkke(inMinX, minY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMinY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMinY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, minY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMinY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMinY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, minY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMinY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMinY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, minY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMinY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMinY, minZ, 0f, 0f, 0f, argb);
            // Four bottom edge strips, one quad as two triangles per edge, linking the bottom
            // face's inset edge to the lower inset edge of a side face.
            vertices[index++] = new jjkke(minX, inMinY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, minY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMinY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, minY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMinY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, minY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMinY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, minY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMinY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, minY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMinY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, minY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMinY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, minY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMinY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, minY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMinY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, minY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMinY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, minY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMinY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, minY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMinY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, minY, inMinZ, 0f, 0f, 0f, argb);
            // Four side faces, at minX, maxZ, maxX and minZ in that order, each a quad over the
            // inset ranges of the other horizontal axis and Y.
            vertices[index++] = new jjkke(minX, inMaxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMaxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMinY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMinY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMinY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMaxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMaxY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMaxY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMinY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMinY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMinY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMaxY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMaxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMaxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMinY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMinY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMinY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMaxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMaxY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMaxY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMinY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMinY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMinY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMaxY, minZ, 0f, 0f, 0f, argb);
            // Four vertical bevel strips, one at each vertical edge, joining neighbouring side
            // faces.
            vertices[index++] = new jjkke(minX, inMaxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMaxY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMinY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMinY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMinY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMaxY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMaxY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMaxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMinY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMinY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMinY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMaxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMaxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMaxY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMinY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMinY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMinY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMaxY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMaxY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMaxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMinY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMinY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMinY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMaxY, inMinZ, 0f, 0f, 0f, argb);
            // Four top corner triangles at maxY, matching the bottom ones.
            vertices[index++] = new jjkke(inMaxX, maxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMaxY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMaxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, maxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMaxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMaxY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, maxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMaxY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMaxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, maxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMaxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMaxY, maxZ, 0f, 0f, 0f, argb);
            // Four top edge strips, linking the upper inset edges of the side faces to the top
            // face.
            vertices[index++] = new jjkke(inMaxX, maxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, maxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMaxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMaxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(maxX, inMaxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, maxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, maxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, maxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMaxY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMaxY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMaxY, minZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, maxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMaxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMaxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, maxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, maxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, maxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(minX, inMaxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, inMaxY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMaxY, maxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, maxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, maxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, maxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, inMaxY, maxZ, 0f, 0f, 0f, argb);
            // Top face at maxY over the inset X/Z rectangle, written last so the count reaches
            // 132.
            vertices[index++] = new jjkke(inMinX, maxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, maxY, inMaxZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, maxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, maxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMinX, maxY, inMinZ, 0f, 0f, 0f, argb);
            vertices[index++] = new jjkke(inMaxX, maxY, inMaxZ, 0f, 0f, 0f, argb);
            // The same three finishing steps close every method in this class: wrap in jjkjn, pass
            // the vertex array to mtqkc, return.
            jjkjn mesh = new jjkjn(this) { mtqam = jjkmv.mtqbt, mtqan = vertices };
            mtqkc(mesh.mtqan, true);
            return mesh;
        }
        /// <summary>
        /// Pyramid with a rectangular width by depth base and an apex over the base's center,
        /// height apart, centered on center. apexDown puts the base at maxY and the apex at
        /// (center.X, minY, center.Z); otherwise the base is at minY and the apex at maxY. Either
        /// way six triangles: two for the base and one per side, 18 vertices.
        /// </summary>
        public override jjksk mudwu(float width, float height, float depth, SharpDX.Vector3 center, ElvaRo.RenderingDefinitions.ColorRD color, bool apexDown) {
            int argb = color.mtssf();
            float minX = center.X - width / 2;
            float maxX = center.X + width / 2;
            float minY = center.Y - height / 2;
            float maxY = center.Y + height / 2;
            float minZ = center.Z - depth / 2;
            float maxZ = center.Z + depth / 2;
            // Apex X and Z only; base corners come from the min/max bounds.
            float centerX = center.X;
            float centerZ = center.Z;
            const int vertexCount = 6*3;
            int index = 0;
            jjkke[] vertices = new jjkke[vertexCount];
            if (apexDown) {
                // Base at maxY as two triangles. Its corners are the apex-up base corners mirrored
                // in Z, which reverses the turn direction of each base triangle as seen from +Y.
                vertices[index++] = new jjkke(minX, maxY, maxZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(maxX, maxY, maxZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(minX, maxY, minZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(maxX, maxY, minZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(minX, maxY, minZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(maxX, maxY, maxZ, 0f, 0f, 0f, argb);
                // Four side triangles from the apex to one base edge each, in the order maxX,
                // minZ, minX, maxZ.
                vertices[index++] = new jjkke(centerX, minY, centerZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(maxX, maxY, minZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(maxX, maxY, maxZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(centerX, minY, centerZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(minX, maxY, minZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(maxX, maxY, minZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(centerX, minY, centerZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(minX, maxY, maxZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(minX, maxY, minZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(centerX, minY, centerZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(maxX, maxY, maxZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(minX, maxY, maxZ, 0f, 0f, 0f, argb);
            } else {
                // Base at minY as two triangles, corners listed in the unmirrored order.
                vertices[index++] = new jjkke(minX, minY, minZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(maxX, minY, minZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(minX, minY, maxZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(maxX, minY, maxZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(minX, minY, maxZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(maxX, minY, minZ, 0f, 0f, 0f, argb);
                // Same four sides in the same edge order, each with its two base corners swapped
                // relative to the apex-down branch.
                vertices[index++] = new jjkke(centerX, maxY, centerZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(maxX, minY, maxZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(maxX, minY, minZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(centerX, maxY, centerZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(maxX, minY, minZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(minX, minY, minZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(centerX, maxY, centerZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(minX, minY, minZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(minX, minY, maxZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(centerX, maxY, centerZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(minX, minY, maxZ, 0f, 0f, 0f, argb);
                vertices[index++] = new jjkke(maxX, minY, maxZ, 0f, 0f, 0f, argb);
            }
            jjkjn mesh = new jjkjn(this) { mtqam = jjkmv.mtqbt, mtqan = vertices };
            mtqkc(mesh.mtqan, true);
            return mesh;
        }
        /// <summary>
        /// Solid sector of a vertical cylinder: radius around the Y axis through center, height
        /// tall, swept from startAngle to endAngle in sectorDivisions slices, with the outer top
        /// and bottom rims rounded by quarter arcs of roundingRadius in roundingDivisions steps. A
        /// 2D profile in the X/Y plane is built once, rotated about Y for each slice boundary, and
        /// consecutive rotated profiles are stitched with triangles; a flat cap closes each end.
        /// The out points give one point at the middle angle and one beside each end face.
        /// </summary>
        public override jjksk mudwv(float radius, float height, float roundingRadius, int sectorDivisions, int roundingDivisions, double startAngle, double endAngle, SharpDX.Vector3 center, ElvaRo.RenderingDefinitions.ColorRD color, out SharpDX.Vector3 midPoint, out SharpDX.Vector3 startFacePoint, out SharpDX.Vector3 endFacePoint) {
            int argb = color.mtssf();
            // Two caps on roundingRadius: this one sets it to height / 2 when height is below half
            // the radius; the test after minY/maxY caps it at half the height in every other case.
            // Example: height 1, radius 4 gives 0.5 here; height 3, radius 4 passes here and
            // becomes 1.5 below.
            if (height < roundingRadius / 2) {
                roundingRadius = height / 2;
            }
            // At least one step per arc, so each arc has two points and angleStep has no zero
            // divisor.
            if (roundingDivisions < 1) {
                roundingDivisions = 1;
            }
            float minY = center.Y - height / 2;
            float maxY = center.Y + height / 2;
            if ((maxY - minY) / 2 < roundingRadius) {
                roundingRadius = (maxY - minY) / 2;
            }
            // Y of the bottom and top arc centers; the straight outer wall runs between them.
            float innerMinY = (float)(minY + roundingRadius);
            float innerMaxY = (float)(maxY - roundingRadius);
            // Profile points and arc centers are built around the origin in X/Z and rotated there;
            // center.X and center.Z are only added as vertices are written, so rotation pivots on
            // the vertical axis through center. Y values already include center.Y.
            float offsetX = center.X;
            float offsetZ = center.Z;
            // Angle per arc step, pi / (2 * roundingDivisions), so roundingDivisions steps sweep a
            // quarter turn. Example: 2 divisions gives pi/4 per step, 3 points per arc, a profile
            // of 6.
            double angleStep = Math.PI / roundingDivisions / 2;
            // With n = roundingDivisions, indices 0..n hold the bottom arc and n+1..2n+1 the top
            // arc. Points n and n+1 sit at x = radius, at innerMinY and innerMaxY, and bound the
            // outer wall.
            SharpDX.Vector3[] profile = new SharpDX.Vector3[(roundingDivisions + 1) * 2];
            float pointX = 0;
            float pointY = 0;
            int profileCount = 0;
            // bottomCenter and topCenter lie on the axis (X and Z 0 before the offset) and are the
            // hubs of the bottom and top disc wedges and of the caps' inner triangles.
            SharpDX.Vector3 bottomCenter = new SharpDX.Vector3(0f, minY, 0f);
            SharpDX.Vector3 bottomArcCenter = new SharpDX.Vector3(radius - roundingRadius, innerMinY, 0f);
            // The bottom arc walks roundingDivisions steps from this angle; the final step is
            // forced to 0 so the arc ends exactly at (radius, innerMinY) rather than at a sum of
            // float steps.
            double angle = 4.71238898038469;
            for (int step = 0; step < roundingDivisions + 1; step++) {
                if (step == roundingDivisions) {
                    angle = 0;
                }
                pointX = radius - roundingRadius + (float)(Math.Cos(angle) * roundingRadius);
                pointY = innerMinY + (float)(Math.Sin(angle) * roundingRadius);
                profile[profileCount++] = new SharpDX.Vector3(pointX, pointY, 0f);
                angle = angle + angleStep;
            }
            innerMinY = (float)(minY + roundingRadius);
            innerMaxY = (float)(maxY - roundingRadius);
            SharpDX.Vector3 topArcCenter = new SharpDX.Vector3(radius - roundingRadius, innerMaxY, 0f);
            // The top arc starts at angle 0, so its first point is (radius, innerMaxY); its final
            // step is forced to PI_Per2Double to pin the last point.
            angle = 0;
            for (int step = 0; step < roundingDivisions + 1; step++) {
                if (step == roundingDivisions) {
                    angle = PI_Per2Double;
                }
                pointX = radius - roundingRadius + (float)(Math.Cos(angle) * roundingRadius);
                pointY = innerMaxY + (float)(Math.Sin(angle) * roundingRadius);
                profile[profileCount++] = new SharpDX.Vector3(pointX, pointY, 0f);
                angle = angle + angleStep;
            }
            SharpDX.Vector3 topCenter = new SharpDX.Vector3(0f, maxY, 0f);
            double sectorAngle = startAngle;
            // previous holds the profile rotated to startAngle; the first slice stitches from it
            // and the start cap is built from it.
            SharpDX.Matrix rotation = SharpDX.Matrix.RotationY((float)sectorAngle);
            SharpDX.Vector3[] current = null;
            SharpDX.Vector3[] previous = new SharpDX.Vector3[profile.Length];
            SharpDX.Vector3.TransformCoordinate(profile, ref rotation, previous);
            // Arc centers are rotated to both end angles because each cap fans its rounded corners
            // from them.
            SharpDX.Vector3[] arcCenters = new SharpDX.Vector3[] { bottomArcCenter, topArcCenter };
            SharpDX.Vector3[] startArcCenters = new SharpDX.Vector3[arcCenters.Length];
            SharpDX.Vector3.TransformCoordinate(arcCenters, ref rotation, startArcCenters);
            SharpDX.Matrix endRotation = SharpDX.Matrix.RotationY((float)endAngle);
            SharpDX.Vector3[] endArcCenters = new SharpDX.Vector3[arcCenters.Length];
            SharpDX.Vector3.TransformCoordinate(arcCenters, ref endRotation, endArcCenters);
            // Face reference point at X = center.X + radius / 2, mid-height, rotated about Y by
            // startAngle minus PI_Per2Double for startFacePoint and by endAngle plus PI_Per2Double
            // for endFacePoint.
            SharpDX.Matrix startFaceRotation = SharpDX.Matrix.RotationY((float)(startAngle - PI_Per2Double));
            SharpDX.Vector3 faceReference = new SharpDX.Vector3(center.X + radius / 2, (maxY + minY) / 2, 0f);
            SharpDX.Vector3.TransformCoordinate(ref faceReference, ref startFaceRotation, out startFacePoint);
            SharpDX.Matrix endFaceRotation = SharpDX.Matrix.RotationY((float)(endAngle + PI_Per2Double));
            SharpDX.Vector3.TransformCoordinate(ref faceReference, ref endFaceRotation, out endFacePoint);
            // midPoint starts halfway in X between center.X and the arc centers' X (radius -
            // roundingRadius), at mid-height, and is rotated by the mean angle; the float cast
            // applies to the sum before the division.
            SharpDX.Matrix midRotation = SharpDX.Matrix.RotationY((float)(startAngle + endAngle) / 2);
            midPoint = new SharpDX.Vector3((center.X + topArcCenter.X) / 2, (minY + maxY) / 2, 0f);
            SharpDX.Vector3 rotatedMidPoint;
            SharpDX.Vector3.TransformCoordinate(ref midPoint, ref midRotation, out rotatedMidPoint);
            midPoint = rotatedMidPoint;
            // Each cap has 2n fan triangles, 2 for the outer wall strip and 2 for the inner part,
            // 6n + 12 vertices; each slice has 2 disc wedges, 2n arc quads and one wall quad, 12n
            // + 12 vertices. Example: n = 2, sectorDivisions = 4 gives 2 * 24 + 4 * 36 = 192.
            jjkke[] vertices = new jjkke[2 * (roundingDivisions * 2 * 3 + 12) + sectorDivisions * (12 + roundingDivisions * 2 * 6)];
            int vertexIndex = 0;
            int pointIndex = 0;
            // Start cap, bottom corner: a fan from the rotated bottom arc center through
            // consecutive bottom-arc points 0..n.
            for (int step = 0; step < roundingDivisions; step++) {
                vertices[vertexIndex++] = new jjkke(startArcCenters[0].X + offsetX, startArcCenters[0].Y, startArcCenters[0].Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(previous[pointIndex].X + offsetX, previous[pointIndex].Y, previous[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(previous[pointIndex + 1].X + offsetX, previous[pointIndex + 1].Y, previous[pointIndex + 1].Z + offsetZ, 0f, 0f, 0f, argb);
                pointIndex++;
            }
            // Steps from n to n + 1 so the top fan does not bridge the two arcs; that gap is
            // filled by the wall strip next.
            pointIndex++;
            for (int step = 0; step < roundingDivisions; step++) {
                vertices[vertexIndex++] = new jjkke(startArcCenters[1].X + offsetX, startArcCenters[1].Y, startArcCenters[1].Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(previous[pointIndex].X + offsetX, previous[pointIndex].Y, previous[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(previous[pointIndex + 1].X + offsetX, previous[pointIndex + 1].Y, previous[pointIndex + 1].Z + offsetZ, 0f, 0f, 0f, argb);
                pointIndex++;
            }
            // Two triangles between the two arc centers and profile points n and n + 1 fill the
            // cap out to the outer wall.
            vertices[vertexIndex++] = new jjkke(startArcCenters[0].X + offsetX, startArcCenters[0].Y, startArcCenters[0].Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(previous[roundingDivisions].X + offsetX, previous[roundingDivisions].Y, previous[roundingDivisions].Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(startArcCenters[1].X + offsetX, startArcCenters[1].Y, startArcCenters[1].Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(startArcCenters[1].X + offsetX, startArcCenters[1].Y, startArcCenters[1].Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(previous[roundingDivisions].X + offsetX, previous[roundingDivisions].Y, previous[roundingDivisions].Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(previous[roundingDivisions + 1].X + offsetX, previous[roundingDivisions + 1].Y, previous[roundingDivisions + 1].Z + offsetZ, 0f, 0f, 0f, argb);
            // Two triangles join the axis points to the first and last profile points, covering
            // the cap from the axis out to the arc corners.
            vertices[vertexIndex++] = new jjkke(topCenter.X + offsetX, topCenter.Y, topCenter.Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(bottomCenter.X + offsetX, bottomCenter.Y, bottomCenter.Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(previous[0].X + offsetX, previous[0].Y, previous[0].Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(topCenter.X + offsetX, topCenter.Y, topCenter.Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(previous[0].X + offsetX, previous[0].Y, previous[0].Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(previous[profileCount - 1].X + offsetX, previous[profileCount - 1].Y, previous[profileCount - 1].Z + offsetZ, 0f, 0f, 0f, argb);
            // When sectorDivisions is 0 the loop never runs and the end cap is built from the
            // start profile.
            double sectorStep = (endAngle - startAngle) / sectorDivisions;
            for (int sector = 0; sector < sectorDivisions; sector++) {
                // On the last slice the angle is reset so its rotation is exactly endAngle,
                // matching endArcCenters, instead of startAngle plus accumulated steps. Example:
                // start 0, end pi, 3 slices gives steps of pi/3 and a last rotation of pi.
                if (sector == sectorDivisions - 1) {
                    sectorAngle = endAngle - sectorStep;
                }
                rotation = SharpDX.Matrix.RotationY((float)(sectorAngle + sectorStep));
                // A new array each slice, so handing it to previous later never shares storage
                // with the next slice's target.
                current = new SharpDX.Vector3[profile.Length];
                SharpDX.Vector3.TransformCoordinate(profile, ref rotation, current);
                pointIndex = 0;
                // Bottom disc wedge from the axis to point 0 of both profiles.
                vertices[vertexIndex++] = new jjkke(bottomCenter.X + offsetX, bottomCenter.Y, bottomCenter.Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(previous[pointIndex].X + offsetX, previous[pointIndex].Y, previous[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                // Bottom arc band: one quad per arc step between the previous and current
                // profiles, as two triangles; pointIndex ends at n.
                for (int step = 0; step < roundingDivisions; step++) {
                    vertices[vertexIndex++] = new jjkke(previous[pointIndex].X + offsetX, previous[pointIndex].Y, previous[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                    vertices[vertexIndex++] = new jjkke(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                    vertices[vertexIndex++] = new jjkke(previous[pointIndex + 1].X + offsetX, previous[pointIndex + 1].Y, previous[pointIndex + 1].Z + offsetZ, 0f, 0f, 0f, argb);
                    vertices[vertexIndex++] = new jjkke(previous[pointIndex + 1].X + offsetX, previous[pointIndex + 1].Y, previous[pointIndex + 1].Z + offsetZ, 0f, 0f, 0f, argb);
                    vertices[vertexIndex++] = new jjkke(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                    vertices[vertexIndex++] = new jjkke(current[pointIndex + 1].X + offsetX, current[pointIndex + 1].Y, current[pointIndex + 1].Z + offsetZ, 0f, 0f, 0f, argb);
                    pointIndex++;
                }
                // Outer wall quad between points n and n + 1 of both profiles.
                vertices[vertexIndex++] = new jjkke(previous[pointIndex].X + offsetX, previous[pointIndex].Y, previous[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(previous[pointIndex + 1].X + offsetX, previous[pointIndex + 1].Y, previous[pointIndex + 1].Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(previous[pointIndex + 1].X + offsetX, previous[pointIndex + 1].Y, previous[pointIndex + 1].Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(current[pointIndex + 1].X + offsetX, current[pointIndex + 1].Y, current[pointIndex + 1].Z + offsetZ, 0f, 0f, 0f, argb);
                // Top arc band: pointIndex advances before each quad, so the quads cover points
                // n+1 through 2n+1.
                for (int step = 0; step < roundingDivisions; step++) {
                    pointIndex++;
                    vertices[vertexIndex++] = new jjkke(previous[pointIndex].X + offsetX, previous[pointIndex].Y, previous[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                    vertices[vertexIndex++] = new jjkke(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                    vertices[vertexIndex++] = new jjkke(previous[pointIndex + 1].X + offsetX, previous[pointIndex + 1].Y, previous[pointIndex + 1].Z + offsetZ, 0f, 0f, 0f, argb);
                    vertices[vertexIndex++] = new jjkke(previous[pointIndex + 1].X + offsetX, previous[pointIndex + 1].Y, previous[pointIndex + 1].Z + offsetZ, 0f, 0f, 0f, argb);
                    vertices[vertexIndex++] = new jjkke(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                    vertices[vertexIndex++] = new jjkke(current[pointIndex + 1].X + offsetX, current[pointIndex + 1].Y, current[pointIndex + 1].Z + offsetZ, 0f, 0f, 0f, argb);
                }
                // pointIndex becomes 2n + 1, the last profile point, for the top disc wedge.
                pointIndex++;
                vertices[vertexIndex++] = new jjkke(topCenter.X + offsetX, topCenter.Y, topCenter.Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(previous[pointIndex].X + offsetX, previous[pointIndex].Y, previous[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                // The current profile becomes the trailing edge of the next slice and, after the
                // loop, the source of the end cap.
                previous = current;
                sectorAngle = sectorAngle + sectorStep;
            }
            // End cap: the same triangles as the start cap, around the end-angle profile, with the
            // last two vertices of each triangle swapped, reversing the turn direction for the
            // face on the opposite side.
            pointIndex = 0;
            for (int step = 0; step < roundingDivisions; step++) {
                vertices[vertexIndex++] = new jjkke(endArcCenters[0].X + offsetX, endArcCenters[0].Y, endArcCenters[0].Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(previous[pointIndex + 1].X + offsetX, previous[pointIndex + 1].Y, previous[pointIndex + 1].Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(previous[pointIndex].X + offsetX, previous[pointIndex].Y, previous[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                pointIndex++;
            }
            pointIndex++;
            for (int step = 0; step < roundingDivisions; step++) {
                vertices[vertexIndex++] = new jjkke(endArcCenters[1].X + offsetX, endArcCenters[1].Y, endArcCenters[1].Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(previous[pointIndex + 1].X + offsetX, previous[pointIndex + 1].Y, previous[pointIndex + 1].Z + offsetZ, 0f, 0f, 0f, argb);
                vertices[vertexIndex++] = new jjkke(previous[pointIndex].X + offsetX, previous[pointIndex].Y, previous[pointIndex].Z + offsetZ, 0f, 0f, 0f, argb);
                pointIndex++;
            }
            // Wall strip and inner triangles of the end cap, each the start cap's triangle with
            // two vertices swapped.
            vertices[vertexIndex++] = new jjkke(endArcCenters[0].X + offsetX, endArcCenters[0].Y, endArcCenters[0].Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(endArcCenters[1].X + offsetX, endArcCenters[1].Y, endArcCenters[1].Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(previous[roundingDivisions].X + offsetX, previous[roundingDivisions].Y, previous[roundingDivisions].Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(endArcCenters[1].X + offsetX, endArcCenters[1].Y, endArcCenters[1].Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(previous[roundingDivisions + 1].X + offsetX, previous[roundingDivisions + 1].Y, previous[roundingDivisions + 1].Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(previous[roundingDivisions].X + offsetX, previous[roundingDivisions].Y, previous[roundingDivisions].Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(topCenter.X + offsetX, topCenter.Y, topCenter.Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(previous[0].X + offsetX, previous[0].Y, previous[0].Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(bottomCenter.X + offsetX, bottomCenter.Y, bottomCenter.Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(topCenter.X + offsetX, topCenter.Y, topCenter.Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(previous[profileCount - 1].X + offsetX, previous[profileCount - 1].Y, previous[profileCount - 1].Z + offsetZ, 0f, 0f, 0f, argb);
            vertices[vertexIndex++] = new jjkke(previous[0].X + offsetX, previous[0].Y, previous[0].Z + offsetZ, 0f, 0f, 0f, argb);
            jjkjn mesh = new jjkjn(this) { mtqam = jjkmv.mtqbt, mtqan = vertices };
            mtqkc(mesh.mtqan, true);
            return mesh;
        }
    }
}
