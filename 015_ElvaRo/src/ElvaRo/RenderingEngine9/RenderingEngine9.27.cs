/*
 * Hit-tests the pointer against geometry held in DirectX draw data for the DirectX9 engine. For 2D
 * triangle lists it walks the triangles of whichever vertex array is filled, with or without an
 * index buffer. It rejects each triangle with a bounding-box test, hands the rest to the base
 * class's point-in-triangle test and returns the first triangle that matches. For 3D meshes it
 * follows the linked chain of meshes, intersects the pick ray with each triangle through
 * CheckIntersectionPoint, converts the closest hit to world space and measures its distance from
 * the eye position. For pie slices it casts the ray at front-facing triangles, with the ray
 * shifted back by the explode translation when needed, and keeps the nearest hit.
 */
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System;
using SharpDX;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// DirectX9 Rendering engine for LanneRen.
    /// </summary>
    internal partial class RenderingEngine9 : RenderingEngineBase
    {
        /// <summary>
        /// Returns true and the zero-based number of the first triangle, in buffer order, that
        /// contains (x, y) within tolerance. The search stops at that first match and does not look
        /// for a better one. Only TriangleListPrimitives and TexturedTriangleListPrimitives are
        /// tested. Any other type, a non-DirectX draw data or a NaN x gives false with
        /// triangleHitIndex left at -1.
        /// </summary>
        public override bool IsMouseOverTriangleDrawData(DrawData data, float x, float y, float tolerance, out int triangleHitIndex)
        {
            // The caller gets -1 on every false return, so -1 means that no triangle was hit.
            triangleHitIndex = -1;

            // A NaN x would make every < comparison below false, so the bounding-box rejection
            // could never skip a triangle; returning early avoids that walk.
            if (float.IsNaN(x))
                return false;

            // The 'as' cast yields null for any other DrawData subclass, which is reported as no
            // hit instead of throwing.
            DrawDataDirectX drawData = data as DrawDataDirectX;

            // A null data argument also ends here, because 'as' maps null to null.
            if (drawData == null)
                return false;

            // These four points are declared once and reused for every triangle; only the X and Y
            // of the three corners change from triangle to triangle.
            Vector3 v3first;
            Vector3 v3second;
            Vector3 v3third;
            Vector3 currentPoint;

            // Z is fixed at 0 for all four points, so the base-class test works only in the screen
            // plane.
            v3first.Z = 0;
            v3second.Z = 0;
            v3third.Z = 0;
            currentPoint.X = x;
            currentPoint.Y = y;
            currentPoint.Z = 0;

            // Types other than the two triangle-list cases leave the switch with no test and reach
            // the final false.
            switch (drawData.Type)
            {
                // Only one vertex array is searched. PrimitiveVertices comes first, then
                // FastPrimitiveVertices, then FastPalettedPrimitiveVertices, and the first that is
                // non-null with at least three vertices is used. Within it, Indices32 wins over
                // Indices16, and with neither the vertices are read three at a time in order.
                case DrawDataType.TriangleListPrimitives:
                    {
                        // An array with fewer than three vertices cannot form a triangle, so it is
                        // passed over and the next candidate array is tried.
                        if (drawData.PrimitiveVertices != null && drawData.PrimitiveVertices.Length >= 3)
                        {
                            // The 32-bit index buffer takes priority even when Indices16 is also
                            // set.
                            if (drawData.Indices32 != null)
                            {
                                // Entries i, i+1 and i+2 of the index buffer name the three
                                // corners of triangle i/3. Each index must lie within
                                // PrimitiveVertices, or the vertex lookup throws.
                                uint[] Indices32 = drawData.Indices32;
                                Colored2DVertexDirectX[] vertices = drawData.PrimitiveVertices;
                                int len = Indices32.Length;
                                // The loop steps by whole triangles and reads i+1 and i+2, so the
                                // index count must be a multiple of three.
                                for (int i = 0; i < len; i += 3)
                                {

                                    // This is a quick bounding-box rejection: a triangle is
                                    // skipped when the point is strictly left of, right of, above
                                    // or below all three corners. Tolerance is not applied here,
                                    // so only points inside the triangle's box, edges included,
                                    // reach the exact test. Example: corners (0,0), (10,0), (0,10)
                                    // and point (12,5) give 12 greater than every X, so the second
                                    // test skips it. The point (4,4) passes all four tests.
                                    if (x < vertices[Indices32[i]].X && x < vertices[Indices32[i + 1]].X && x < vertices[Indices32[i + 2]].X)
                                        continue;
                                    else if (vertices[Indices32[i]].X < x && vertices[Indices32[i + 1]].X < x && vertices[Indices32[i + 2]].X < x)
                                        continue;
                                    else if (y < vertices[Indices32[i]].Y && y < vertices[Indices32[i + 1]].Y && y < vertices[Indices32[i + 2]].Y)
                                        continue;
                                    else if (vertices[Indices32[i]].Y < y && vertices[Indices32[i + 1]].Y < y && vertices[Indices32[i + 2]].Y < y)
                                        continue;

                                    // Only X and Y are copied into the test points, and Z stays 0.
                                    v3first.X = vertices[Indices32[i]].X;
                                    v3first.Y = vertices[Indices32[i]].Y;

                                    v3second.X = vertices[Indices32[i + 1]].X;
                                    v3second.Y = vertices[Indices32[i + 1]].Y;

                                    v3third.X = vertices[Indices32[i + 2]].X;
                                    v3third.Y = vertices[Indices32[i + 2]].Y;

                                    // The base-class test decides inclusion within tolerance, and
                                    // the first triangle it accepts ends the whole search.
                                    if (RenderingEngineBase.CheckIfPointIsInsideTriangle(v3first, v3second, v3third, currentPoint, tolerance))
                                    {

                                        // The triangle number counts from the start of the index
                                        // buffer, so i = 6 reports triangle 2.
                                        triangleHitIndex = i / 3;
                                        return true;
                                    }
                                }
                            }
                            else if (drawData.Indices16 != null)
                            {
                                // This is the same walk as the 32-bit case with 16-bit indices,
                                // used only when Indices32 is null.
                                ushort[] Indices16 = drawData.Indices16;
                                Colored2DVertexDirectX[] vertices = drawData.PrimitiveVertices;
                                int len = Indices16.Length;
                                for (int i = 0; i < len; i += 3)
                                {

                                    // This is the same strict four-way box rejection, reading
                                    // corners through the 16-bit indices.
                                    if (x < vertices[Indices16[i]].X && x < vertices[Indices16[i + 1]].X && x < vertices[Indices16[i + 2]].X)
                                        continue;
                                    else if (vertices[Indices16[i]].X < x && vertices[Indices16[i + 1]].X < x && vertices[Indices16[i + 2]].X < x)
                                        continue;
                                    else if (y < vertices[Indices16[i]].Y && y < vertices[Indices16[i + 1]].Y && y < vertices[Indices16[i + 2]].Y)
                                        continue;
                                    else if (vertices[Indices16[i]].Y < y && vertices[Indices16[i + 1]].Y < y && vertices[Indices16[i + 2]].Y < y)
                                        continue;

                                    v3first.X = vertices[Indices16[i]].X;
                                    v3first.Y = vertices[Indices16[i]].Y;

                                    v3second.X = vertices[Indices16[i + 1]].X;
                                    v3second.Y = vertices[Indices16[i + 1]].Y;

                                    v3third.X = vertices[Indices16[i + 2]].X;
                                    v3third.Y = vertices[Indices16[i + 2]].Y;

                                    // A point exactly on a box edge passed the rejection above, so
                                    // this test alone settles edge and tolerance cases.
                                    if (RenderingEngineBase.CheckIfPointIsInsideTriangle(v3first, v3second, v3third, currentPoint, tolerance))
                                    {
                                        // With 16-bit indices, i = 3 reports triangle 1.
                                        triangleHitIndex = i / 3;
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                // Without an index buffer, every three consecutive vertices form
                                // one triangle, so the vertex count must be a multiple of three.
                                Colored2DVertexDirectX[] vertices = drawData.PrimitiveVertices;
                                int len = (drawData.PrimitiveVertices).Length;
                                for (int i = 0; i < len; i += 3)
                                {
                                    // Here i indexes vertices directly instead of going through an
                                    // index buffer.
                                    if (x < vertices[i].X && x < vertices[i + 1].X && x < vertices[i + 2].X)
                                        continue;
                                    else if (vertices[i].X < x && vertices[i + 1].X < x && vertices[i + 2].X < x)
                                        continue;
                                    else if (y < vertices[i].Y && y < vertices[i + 1].Y && y < vertices[i + 2].Y)
                                        continue;
                                    else if (vertices[i].Y < y && vertices[i + 1].Y < y && vertices[i + 2].Y < y)
                                        continue;

                                    v3first.X = vertices[i].X;
                                    v3first.Y = vertices[i].Y;

                                    v3second.X = vertices[i + 1].X;
                                    v3second.Y = vertices[i + 1].Y;

                                    v3third.X = vertices[i + 2].X;
                                    v3third.Y = vertices[i + 2].Y;

                                    if (RenderingEngineBase.CheckIfPointIsInsideTriangle(v3first, v3second, v3third, currentPoint, tolerance))
                                    {
                                        // i counts vertices here, so i = 9 reports triangle 3.
                                        triangleHitIndex = i / 3;
                                        return true;
                                    }
                                }
                            }
                        }
                        else if (drawData.FastPrimitiveVertices != null && drawData.FastPrimitiveVertices.Length >= 3)
                        {
                            // This branch is reached only when PrimitiveVertices is null or has
                            // fewer than three vertices. The same three layouts, Indices32,
                            // Indices16 or consecutive triples, are tried in that order against
                            // this array.
                            FastColored2DVertexDirectX[] vertVal = drawData.FastPrimitiveVertices;
                            if (drawData.Indices32 != null)
                            {
                                uint[] Indices32 = drawData.Indices32;
                                int len = Indices32.Length;
                                for (int i = 0; i < len; i += 3)
                                {

                                    // The indices are read from the shared Indices32 buffer, so
                                    // they must be valid positions in FastPrimitiveVertices.
                                    if (x < vertVal[Indices32[i]].X && x < vertVal[Indices32[i + 1]].X && x < vertVal[Indices32[i + 2]].X)
                                        continue;
                                    else if (vertVal[Indices32[i]].X < x && vertVal[Indices32[i + 1]].X < x && vertVal[Indices32[i + 2]].X < x)
                                        continue;
                                    else if (y < vertVal[Indices32[i]].Y && y < vertVal[Indices32[i + 1]].Y && y < vertVal[Indices32[i + 2]].Y)
                                        continue;
                                    else if (vertVal[Indices32[i]].Y < y && vertVal[Indices32[i + 1]].Y < y && vertVal[Indices32[i + 2]].Y < y)
                                        continue;

                                    v3first.X = vertVal[Indices32[i]].X;
                                    v3first.Y = vertVal[Indices32[i]].Y;

                                    v3second.X = vertVal[Indices32[i + 1]].X;
                                    v3second.Y = vertVal[Indices32[i + 1]].Y;

                                    v3third.X = vertVal[Indices32[i + 2]].X;
                                    v3third.Y = vertVal[Indices32[i + 2]].Y;

                                    if (RenderingEngineBase.CheckIfPointIsInsideTriangle(v3first, v3second, v3third, currentPoint, tolerance))
                                    {

                                        // The reported number is the triangle's position in the
                                        // index buffer, independent of which vertex array supplied
                                        // the corners.
                                        triangleHitIndex = i / 3;
                                        return true;
                                    }
                                }
                            }
                            else if (drawData.Indices16 != null)
                            {
                                // This branch is used only when Indices32 is null and Indices16 is
                                // set.
                                ushort[] Indices16 = drawData.Indices16;
                                int len = Indices16.Length;
                                for (int i = 0; i < len; i += 3)
                                {

                                    if (x < vertVal[Indices16[i]].X && x < vertVal[Indices16[i + 1]].X && x < vertVal[Indices16[i + 2]].X)
                                        continue;
                                    else if (vertVal[Indices16[i]].X < x && vertVal[Indices16[i + 1]].X < x && vertVal[Indices16[i + 2]].X < x)
                                        continue;
                                    else if (y < vertVal[Indices16[i]].Y && y < vertVal[Indices16[i + 1]].Y && y < vertVal[Indices16[i + 2]].Y)
                                        continue;
                                    else if (vertVal[Indices16[i]].Y < y && vertVal[Indices16[i + 1]].Y < y && vertVal[Indices16[i + 2]].Y < y)
                                        continue;

                                    v3first.X = vertVal[Indices16[i]].X;
                                    v3first.Y = vertVal[Indices16[i]].Y;

                                    v3second.X = vertVal[Indices16[i + 1]].X;
                                    v3second.Y = vertVal[Indices16[i + 1]].Y;

                                    v3third.X = vertVal[Indices16[i + 2]].X;
                                    v3third.Y = vertVal[Indices16[i + 2]].Y;

                                    if (RenderingEngineBase.CheckIfPointIsInsideTriangle(v3first, v3second, v3third, currentPoint, tolerance))
                                    {
                                        triangleHitIndex = i / 3;
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                // In the non-indexed case, vertices i, i+1 and i+2 form triangle
                                // i/3.
                                int len = vertVal.Length;
                                for (int i = 0; i < len; i += 3)
                                {
                                    if (x < vertVal[i].X && x < vertVal[i + 1].X && x < vertVal[i + 2].X)
                                        continue;
                                    else if (vertVal[i].X < x && vertVal[i + 1].X < x && vertVal[i + 2].X < x)
                                        continue;
                                    else if (y < vertVal[i].Y && y < vertVal[i + 1].Y && y < vertVal[i + 2].Y)
                                        continue;
                                    else if (vertVal[i].Y < y && vertVal[i + 1].Y < y && vertVal[i + 2].Y < y)
                                        continue;

                                    v3first.X = vertVal[i].X;
                                    v3first.Y = vertVal[i].Y;

                                    v3second.X = vertVal[i + 1].X;
                                    v3second.Y = vertVal[i + 1].Y;

                                    v3third.X = vertVal[i + 2].X;
                                    v3third.Y = vertVal[i + 2].Y;

                                    if (RenderingEngineBase.CheckIfPointIsInsideTriangle(v3first, v3second, v3third, currentPoint, tolerance))
                                    {
                                        triangleHitIndex = i / 3;
                                        return true;
                                    }
                                }
                            }
                        }
                        else if (drawData.FastPalettedPrimitiveVertices != null && drawData.FastPalettedPrimitiveVertices.Length >= 3)
                        {
                            // This is the last candidate array, used only when neither earlier
                            // array qualified. If it also fails the null and length checks,
                            // nothing is tested and the method returns false.
                            FastPaletted2DVertexDirectX[] vertVal = drawData.FastPalettedPrimitiveVertices;
                            if (drawData.Indices32 != null)
                            {
                                uint[] Indices32 = drawData.Indices32;
                                int len = Indices32.Length;
                                for (int i = 0; i < len; i += 3)
                                {

                                    // This is the same box rejection over the paletted vertices' X
                                    // and Y.
                                    if (x < vertVal[Indices32[i]].X && x < vertVal[Indices32[i + 1]].X && x < vertVal[Indices32[i + 2]].X)
                                        continue;
                                    else if (vertVal[Indices32[i]].X < x && vertVal[Indices32[i + 1]].X < x && vertVal[Indices32[i + 2]].X < x)
                                        continue;
                                    else if (y < vertVal[Indices32[i]].Y && y < vertVal[Indices32[i + 1]].Y && y < vertVal[Indices32[i + 2]].Y)
                                        continue;
                                    else if (vertVal[Indices32[i]].Y < y && vertVal[Indices32[i + 1]].Y < y && vertVal[Indices32[i + 2]].Y < y)
                                        continue;

                                    v3first.X = vertVal[Indices32[i]].X;
                                    v3first.Y = vertVal[Indices32[i]].Y;

                                    v3second.X = vertVal[Indices32[i + 1]].X;
                                    v3second.Y = vertVal[Indices32[i + 1]].Y;

                                    v3third.X = vertVal[Indices32[i + 2]].X;
                                    v3third.Y = vertVal[Indices32[i + 2]].Y;

                                    // The first accepted triangle wins, even if a later one would
                                    // also contain the point.
                                    if (RenderingEngineBase.CheckIfPointIsInsideTriangle(v3first, v3second, v3third, currentPoint, tolerance))
                                    {

                                        triangleHitIndex = i / 3;
                                        return true;
                                    }
                                }
                            }
                            else if (drawData.Indices16 != null)
                            {
                                ushort[] Indices16 = drawData.Indices16;
                                int len = Indices16.Length;
                                for (int i = 0; i < len; i += 3)
                                {

                                    if (x < vertVal[Indices16[i]].X && x < vertVal[Indices16[i + 1]].X && x < vertVal[Indices16[i + 2]].X)
                                        continue;
                                    else if (vertVal[Indices16[i]].X < x && vertVal[Indices16[i + 1]].X < x && vertVal[Indices16[i + 2]].X < x)
                                        continue;
                                    else if (y < vertVal[Indices16[i]].Y && y < vertVal[Indices16[i + 1]].Y && y < vertVal[Indices16[i + 2]].Y)
                                        continue;
                                    else if (vertVal[Indices16[i]].Y < y && vertVal[Indices16[i + 1]].Y < y && vertVal[Indices16[i + 2]].Y < y)
                                        continue;

                                    v3first.X = vertVal[Indices16[i]].X;
                                    v3first.Y = vertVal[Indices16[i]].Y;

                                    v3second.X = vertVal[Indices16[i + 1]].X;
                                    v3second.Y = vertVal[Indices16[i + 1]].Y;

                                    v3third.X = vertVal[Indices16[i + 2]].X;
                                    v3third.Y = vertVal[Indices16[i + 2]].Y;

                                    if (RenderingEngineBase.CheckIfPointIsInsideTriangle(v3first, v3second, v3third, currentPoint, tolerance))
                                    {
                                        triangleHitIndex = i / 3;
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                int len = vertVal.Length;
                                // Consecutive triples are used when both index buffers are null.
                                for (int i = 0; i < len; i += 3)
                                {
                                    if (x < vertVal[i].X && x < vertVal[i + 1].X && x < vertVal[i + 2].X)
                                        continue;
                                    else if (vertVal[i].X < x && vertVal[i + 1].X < x && vertVal[i + 2].X < x)
                                        continue;
                                    else if (y < vertVal[i].Y && y < vertVal[i + 1].Y && y < vertVal[i + 2].Y)
                                        continue;
                                    else if (vertVal[i].Y < y && vertVal[i + 1].Y < y && vertVal[i + 2].Y < y)
                                        continue;

                                    v3first.X = vertVal[i].X;
                                    v3first.Y = vertVal[i].Y;

                                    v3second.X = vertVal[i + 1].X;
                                    v3second.Y = vertVal[i + 1].Y;

                                    v3third.X = vertVal[i + 2].X;
                                    v3third.Y = vertVal[i + 2].Y;

                                    if (RenderingEngineBase.CheckIfPointIsInsideTriangle(v3first, v3second, v3third, currentPoint, tolerance))
                                    {
                                        triangleHitIndex = i / 3;
                                        return true;
                                    }
                                }
                            }
                        }

                        // Control reaches here when no triangle matched or no vertex array
                        // qualified, and it falls through to return false.
                        break;
                    }
                // Textured lists are tested only against TextureVertices, with the same index
                // priority: Indices32, then Indices16, then consecutive triples.
                case DrawDataType.TexturedTriangleListPrimitives:
                    {
                        // With a null array or fewer than three texture vertices, nothing is
                        // tested and the result is false.
                        if (drawData.TextureVertices != null && drawData.TextureVertices.Length >= 3)
                        {
                            #region fort showing triangles
                            TransformedColoredTextured[] tempVertices = drawData.TextureVertices;
                            if (drawData.Indices32 != null)
                            {
                                uint[] Indices32 = drawData.Indices32;
                                int len = Indices32.Length;
                                for (int i = 0; i < len; i += 3)
                                {

                                    // Only the position part of each textured vertex takes part in
                                    // the test; texture coordinates play no role.
                                    if (x < tempVertices[Indices32[i]].X && x < tempVertices[Indices32[i + 1]].X && x < tempVertices[Indices32[i + 2]].X)
                                        continue;
                                    else if (tempVertices[Indices32[i]].X < x && tempVertices[Indices32[i + 1]].X < x && tempVertices[Indices32[i + 2]].X < x)
                                        continue;
                                    else if (y < tempVertices[Indices32[i]].Y && y < tempVertices[Indices32[i + 1]].Y && y < tempVertices[Indices32[i + 2]].Y)
                                        continue;
                                    else if (tempVertices[Indices32[i]].Y < y && tempVertices[Indices32[i + 1]].Y < y && tempVertices[Indices32[i + 2]].Y < y)
                                        continue;

                                    v3first.X = tempVertices[Indices32[i]].X;
                                    v3first.Y = tempVertices[Indices32[i]].Y;

                                    v3second.X = tempVertices[Indices32[i + 1]].X;
                                    v3second.Y = tempVertices[Indices32[i + 1]].Y;

                                    v3third.X = tempVertices[Indices32[i + 2]].X;
                                    v3third.Y = tempVertices[Indices32[i + 2]].Y;

                                    if (RenderingEngineBase.CheckIfPointIsInsideTriangle(v3first, v3second, v3third, currentPoint, tolerance))
                                    {

                                        // i / 3 gives the triangle's position in the index buffer,
                                        // as in the untextured case.
                                        triangleHitIndex = i / 3;
                                        return true;
                                    }
                                }
                            }
                            else if (drawData.Indices16 != null)
                            {
                                // 16-bit indices are used here only because Indices32 was null.
                                ushort[] Indices16 = drawData.Indices16;
                                int len = Indices16.Length;
                                for (int i = 0; i < len; i += 3)
                                {

                                    if (x < tempVertices[Indices16[i]].X && x < tempVertices[Indices16[i + 1]].X && x < tempVertices[Indices16[i + 2]].X)
                                        continue;
                                    else if (tempVertices[Indices16[i]].X < x && tempVertices[Indices16[i + 1]].X < x && tempVertices[Indices16[i + 2]].X < x)
                                        continue;
                                    else if (y < tempVertices[Indices16[i]].Y && y < tempVertices[Indices16[i + 1]].Y && y < tempVertices[Indices16[i + 2]].Y)
                                        continue;
                                    else if (tempVertices[Indices16[i]].Y < y && tempVertices[Indices16[i + 1]].Y < y && tempVertices[Indices16[i + 2]].Y < y)
                                        continue;

                                    v3first.X = tempVertices[Indices16[i]].X;
                                    v3first.Y = tempVertices[Indices16[i]].Y;

                                    v3second.X = tempVertices[Indices16[i + 1]].X;
                                    v3second.Y = tempVertices[Indices16[i + 1]].Y;

                                    v3third.X = tempVertices[Indices16[i + 2]].X;
                                    v3third.Y = tempVertices[Indices16[i + 2]].Y;

                                    if (RenderingEngineBase.CheckIfPointIsInsideTriangle(v3first, v3second, v3third, currentPoint, tolerance))
                                    {
                                        triangleHitIndex = i / 3;
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                // Without indices, each three consecutive textured vertices form
                                // one triangle.
                                int len = tempVertices.Length;
                                for (int i = 0; i < len; i += 3)
                                {
                                    if (x < drawData.TextureVertices[i].X && x < drawData.TextureVertices[i + 1].X && x < drawData.TextureVertices[i + 2].X)
                                        continue;
                                    else if (drawData.TextureVertices[i].X < x && drawData.TextureVertices[i + 1].X < x && drawData.TextureVertices[i + 2].X < x)
                                        continue;
                                    else if (y < drawData.TextureVertices[i].Y && y < drawData.TextureVertices[i + 1].Y && y < drawData.TextureVertices[i + 2].Y)
                                        continue;
                                    else if (drawData.TextureVertices[i].Y < y && drawData.TextureVertices[i + 1].Y < y && drawData.TextureVertices[i + 2].Y < y)
                                        continue;

                                    v3first.X = tempVertices[i].X;
                                    v3first.Y = tempVertices[i].Y;

                                    v3second.X = tempVertices[i + 1].X;
                                    v3second.Y = tempVertices[i + 1].Y;

                                    v3third.X = tempVertices[i + 2].X;
                                    v3third.Y = tempVertices[i + 2].Y;

                                    if (RenderingEngineBase.CheckIfPointIsInsideTriangle(v3first, v3second, v3third, currentPoint, tolerance))
                                    {
                                        // Here i counts textured vertices, so i = 0 reports
                                        // triangle 0.
                                        triangleHitIndex = i / 3;
                                        return true;
                                    }
                                }
                            }
                            #endregion
                        }

                        // No textured triangle contained the point.
                        break;
                    }
            }
            // Every path without a matching triangle ends here with triangleHitIndex still at -1.
            return false;
        }

        /// <summary>
        /// Volume data is not hit-tested here: for any arguments, distance is 0 and the result is
        /// false.
        /// </summary>
        public override bool IsMouseOverVolumeData(VolumeData drawData, float x, float y, Ray pickRay, Vector3[] aV3NormalTextured, Vector3[] aV3NormalNonTextured, out float distance, bool returnFirst)
        {
            distance = 0;
            return false;
        }

        /// <summary>
        /// Walks the linked list of meshes that starts at mesh and intersects pickRay with every
        /// triangle of each triangle-list mesh. It returns true when some mesh gave a usable hit.
        /// distance ends as the smallest eye-to-hit distance in world space, or float.MaxValue when
        /// nothing was hit. mouseOverMesh holds whatever CheckIntersectionPoint leaves in it.
        /// </summary>
        public override bool IsMouseOverEngineMesh(EngineMesh mesh, float x, float y, Ray pickRay, out float distance, out EngineMesh mouseOverMesh)
        {
            // float.MaxValue means that no hit has been found yet, and the final return compares
            // against it.
            distance = float.MaxValue;
            mouseOverMesh = null;

            // The direct cast throws InvalidCastException if DrawData holds another type. A null
            // DrawData on the first mesh ends the test with false, while a null DrawData further
            // down the chain is only skipped.
            DrawData3DDirectX drawData = (DrawData3DDirectX)mesh.DrawData;
            if (drawData == null)
                return false;

            EngineMesh currentMesh = mesh;
            // startIndex is a running offset over all meshes visited so far. It is added to each
            // vertex index passed to CheckIntersectionPoint. Example: if the first mesh has 6
            // entries, a second-mesh triangle whose first index is 2 is passed as 8.
            uint startIndex = 0;

            // The chain ends when Next is null. Each mesh is visited once, in list order, starting
            // with mesh itself.
            while (currentMesh != null)
            {
                drawData = (DrawData3DDirectX)currentMesh.DrawData;
                // A mesh without draw data is skipped without advancing startIndex.
                if (drawData == null)
                {
                    currentMesh = currentMesh.Next;
                    continue;
                }

                // curDataLen is the number of entries to walk. It is IndexCount when that is
                // positive. Otherwise it is the length of the first non-null array among
                // PositionNormalTextured, PrimitiveVerticesWithNormals and PrimitiveVertices, and
                // 0 when all three are null.
                int curDataLen = 0;

                if (0 < drawData.IndexCount)
                    curDataLen = drawData.IndexCount;
                else
                {
                    if (drawData.PositionNormalTextured != null)
                        curDataLen = drawData.PositionNormalTextured.Length;
                    else if (drawData.PrimitiveVerticesWithNormals != null)
                        curDataLen = drawData.PrimitiveVerticesWithNormals.Length;
                    else if (drawData.PrimitiveVertices != null)
                        curDataLen = drawData.PrimitiveVertices.Length;
                }

                // Only the two triangle-list types are intersected, but other meshes still add
                // their length to startIndex below.
                if (drawData.Type == DrawDataType3D.TriangleListPrimitives ||
                    drawData.Type == DrawDataType3D.TexturedTriangleListPrimitives)
                {
                    // hitPoint and minDistance are kept per mesh. They select this mesh's closest
                    // hit, which is then turned into a world-space distance.
                    Vector3 hit, hitPoint;
                    hitPoint = new Vector3();
                    // curHitDistance is passed by reference to CheckIntersectionPoint and compared
                    // after each call. It is not reset between triangles.
                    float curHitDistance = float.MaxValue;
                    float minDistance = float.MaxValue;

                    // Triangle Primitives collision detection.
                    for (uint i = 0; i < curDataLen - 2; i += 3)
                    {
                        // The loop runs while i < curDataLen - 2, so a trailing group of one or
                        // two entries is ignored: curDataLen 7 visits only i = 0 and i = 3. With
                        // curDataLen 0 the bound is -2, and the loop does not run. Without an
                        // index buffer, i, i+1 and i+2 serve directly as vertex indices.
                        uint index1 = i, index2 = i + 1, index3 = i + 2;

                        // Index has priority.
                        if (drawData.Indices16 != null)
                        {
                            // Unlike the 2D and pie-slice tests, 16-bit indices are preferred here
                            // when both buffers are set.
                            index1 = drawData.Indices16[i];
                            index2 = drawData.Indices16[i + 1];
                            index3 = drawData.Indices16[i + 2];
                        }
                        else if (drawData.Indices32 != null)
                        {
                            index1 = drawData.Indices32[i];
                            index2 = drawData.Indices32[i + 1];
                            index3 = drawData.Indices32[i + 2];
                        }

                        Vector3 v3A, v3B, v3C;
                        // Normal data has priority.
                        if (drawData.PositionNormalTextured != null)
                        {
                            // Corner positions come from the first non-null vertex array, in the
                            // same order used to size curDataLen.
                            v3A = drawData.PositionNormalTextured[index1].Position;
                            v3B = drawData.PositionNormalTextured[index2].Position;
                            v3C = drawData.PositionNormalTextured[index3].Position;
                        }
                        else if (drawData.PrimitiveVerticesWithNormals != null)
                        {
                            v3A = drawData.PrimitiveVerticesWithNormals[index1].Position;
                            v3B = drawData.PrimitiveVerticesWithNormals[index2].Position;
                            v3C = drawData.PrimitiveVerticesWithNormals[index3].Position;
                        }
                        else if (drawData.PrimitiveVertices != null)
                        {
                            v3A = drawData.PrimitiveVertices[index1].Position;
                            v3B = drawData.PrimitiveVertices[index2].Position;
                            v3C = drawData.PrimitiveVertices[index3].Position;
                        }
                        else
                        {
                            // With no vertex array, every corner is the origin, which gives a
                            // degenerate triangle.
                            v3A = v3B = v3C = new Vector3();
                        }

                        // startIndex + index1 turns the first corner's index into a position
                        // across the whole chain, and the returned vector is the hit point for
                        // this triangle.
                        hit = CheckIntersectionPoint(mesh, ref pickRay, ref curHitDistance, ref mouseOverMesh, startIndex + index1, ref v3A, ref v3B, ref v3C);

                        // This keeps the hit point that belongs to the smallest curHitDistance
                        // seen so far in this mesh.
                        if (curHitDistance < minDistance)
                        {
                            minDistance = curHitDistance;
                            hitPoint = hit;
                        }
                    }

                    // minDistance below float.MaxValue means that at least one call lowered
                    // curHitDistance for this mesh.
                    if (minDistance < float.MaxValue)
                    {
                        Vector3 p;
                        // hitPoint is taken through m_worldTransformMatrice into world space so it
                        // can be compared with m_eyePosition. Example: world point (3,4,0) with
                        // the eye at the origin gives sqrt(9 + 16) = 5.
                        Vector3.TransformCoordinate(ref hitPoint, ref m_worldTransformMatrice, out p);
                        // If the world point is exactly the origin, distance keeps its previous
                        // value. A farther hit in a later mesh does not replace a nearer one.
                        if (p.X != 0 || p.Y != 0 || p.Z != 0)
                            distance = Math.Min(distance, (float)Math.Sqrt(Math.Pow(p.X - m_eyePosition.X, 2) + Math.Pow(p.Y - m_eyePosition.Y, 2) + Math.Pow(p.Z - m_eyePosition.Z, 2)));
                    }
                }

                // startIndex advances by curDataLen for every mesh with draw data, including
                // non-triangle types, so later meshes' indices are offset past all earlier ones.
                startIndex += (uint)curDataLen;
                // The next mesh is taken after its predecessor's offset has been added.
                currentMesh = currentMesh.Next;
            }

            // The result is true only when some mesh produced a world hit away from the origin.
            return distance < float.MaxValue;
        }

        /// <summary>
        /// Returns the distance from the ray origin to the nearest front-facing triangle the ray
        /// hits, or float.MaxValue when none is hit. Vertex positions always come from
        /// PrimitiveVerticesWithNormals, and an index buffer picks them when present, with
        /// Indices32 preferred over Indices16. collisionPoint and collisionDistance are filled by
        /// UpdateCollisionDistance for the nearest hit. With no hit they stay at the zero vector
        /// and -1.
        /// </summary>
        public override float IsMouseOver3DPieSlice(bool explode, Vector3 translation, DrawData pieDrawData, ref Ray pickRay, Vector3 vCamera, out Vector3 collisionPoint, out float collisionDistance)
        {
            // nearestIntersection starts at float.MaxValue so the first hit always replaces it,
            // and this same value is what the method returns.
            float nearestIntersection = float.MaxValue;
            float distance = -1f;
            collisionDistance = -1f;
            collisionPoint = new Vector3();
            Vector3 intersectionPoint;

            // Draw data that is not 3D gives no hit and returns float.MaxValue.
            DrawData3DDirectX drawData = pieDrawData as DrawData3DDirectX;
            if (drawData != null)
            {
                // This holds the number of entries to walk, taken from whichever index buffer or
                // vertex array is used.
                int intersectionPointsLength = 0;

                // Note that index has priority and 32bit index would be picked by default.
                if (drawData.Indices32 != null)
                {
                    // Each group of three index entries is one triangle, so the count must be a
                    // multiple of three.
                    intersectionPointsLength = drawData.Indices32.Length;

                    for (int i = 0; i < intersectionPointsLength; i += 3)
                    {

                        // Facing is judged by the normal of the triangle's first corner alone. A
                        // negative dot product with vCamera skips the triangle. Example: vCamera
                        // (0,0,1) and normal (0,0,-1) give -1, so it is skipped, while a dot
                        // product of exactly 0 is kept.
                        Vector3 n = drawData.PrimitiveVerticesWithNormals[drawData.Indices32[i]].Normal;

                        // Facing away from the camera.
                        if (vCamera.X * n.X + vCamera.Y * n.Y + vCamera.Z * n.Z < 0)
                            continue;

                        // An exploded slice is drawn shifted by translation. Moving the ray origin
                        // by -translation instead lets the test run against the unmoved vertex
                        // positions, while the ray direction stays the same. Example: translation
                        // (2,0,0) moves an origin at (5,1,0) to (3,1,0).
                        if (explode)
                        {
                            Vector3 trans = new Vector3(-translation.X, -translation.Y, -translation.Z);
                            // A pure translation matrix affects only the position, which is why
                            // just the ray origin is transformed.
                            Matrix translationMatrix = Matrix.Translation(trans);
                            Vector3 newPos;
                            Vector3.TransformCoordinate(ref pickRay.Position, ref translationMatrix, out newPos);
                            Ray newRay = new Ray(newPos, pickRay.Direction);

                            // SharpDX's Ray.Intersects tests the ray against the triangle given by
                            // the three positions and outputs the hit point.
                            if (newRay.Intersects(ref drawData.PrimitiveVerticesWithNormals[drawData.Indices32[i]].Position,
                                                 ref drawData.PrimitiveVerticesWithNormals[drawData.Indices32[i + 1]].Position,
                                                 ref drawData.PrimitiveVerticesWithNormals[drawData.Indices32[i + 2]].Position,
                                                 out intersectionPoint))
                            {
                                // The distance is measured from the shifted ray origin to the hit
                                // point on the unmoved triangle.
                                distance = Vector3.Distance(newPos, intersectionPoint);
                                // Only a strictly nearer hit replaces the stored one, so between
                                // equal distances the earlier triangle wins.
                                if (distance < nearestIntersection)
                                {
                                    Vector3 v3V1, v3V2, v3V3;
                                    v3V1 = drawData.PrimitiveVerticesWithNormals[drawData.Indices32[i]].Position;
                                    v3V2 = drawData.PrimitiveVerticesWithNormals[drawData.Indices32[i + 1]].Position;
                                    v3V3 = drawData.PrimitiveVerticesWithNormals[drawData.Indices32[i + 2]].Position;
                                    // UpdateCollisionDistance receives the shifted ray, the same
                                    // ray used for the hit test above.
                                    UpdateCollisionDistance(ref newRay, ref v3V1, ref v3V2, ref v3V3, ref vCamera,
                                                            out collisionPoint, out collisionDistance);
                                    // nearestIntersection is updated after the call, so later
                                    // triangles are compared against this hit.
                                    nearestIntersection = distance;
                                }
                            }
                        }
                        else if (pickRay.Intersects(ref drawData.PrimitiveVerticesWithNormals[drawData.Indices32[i]].Position,
                                                    ref drawData.PrimitiveVerticesWithNormals[drawData.Indices32[i + 1]].Position,
                                                    ref drawData.PrimitiveVerticesWithNormals[drawData.Indices32[i + 2]].Position,
                                                    out intersectionPoint))
                        {
                            // Without explode, the distance is measured from the original ray
                            // origin.
                            distance = Vector3.Distance(pickRay.Position, intersectionPoint);
                            if (distance < nearestIntersection)
                            {
                                Vector3 v3V1, v3V2, v3V3;
                                v3V1 = drawData.PrimitiveVerticesWithNormals[drawData.Indices32[i]].Position;
                                v3V2 = drawData.PrimitiveVerticesWithNormals[drawData.Indices32[i + 1]].Position;
                                v3V3 = drawData.PrimitiveVerticesWithNormals[drawData.Indices32[i + 2]].Position;

                                // Each nearer hit overwrites collisionPoint and collisionDistance,
                                // so their final values come from the nearest triangle.
                                UpdateCollisionDistance(ref pickRay, ref v3V1, ref v3V2, ref v3V3, ref vCamera,
                                                        out collisionPoint, out collisionDistance);
                                nearestIntersection = distance;
                            }
                        }
                    }
                }
                else if (drawData.Indices16 != null)
                {
                    // This is the same test with 16-bit indices, used only when Indices32 is null.
                    intersectionPointsLength = drawData.Indices16.Length;

                    for (int i = 0; i < intersectionPointsLength; i += 3)
                    {

                        // The corners are picked through 16-bit indices, which must lie within
                        // PrimitiveVerticesWithNormals.
                        Vector3 n = drawData.PrimitiveVerticesWithNormals[drawData.Indices16[i]].Normal;

                        // Facing away from the camera.
                        if (vCamera.X * n.X + vCamera.Y * n.Y + vCamera.Z * n.Z < 0)
                            continue;

                        // The shifted origin does not depend on the triangle, but it is rebuilt
                        // for each one that passes the facing test.
                        if (explode)
                        {
                            Vector3 trans = new Vector3(-translation.X, -translation.Y, -translation.Z);
                            Matrix translationMatrix = Matrix.Translation(trans);
                            Vector3 newPos;
                            Vector3.TransformCoordinate(ref pickRay.Position, ref translationMatrix, out newPos);
                            Ray newRay = new Ray(newPos, pickRay.Direction);

                            if (newRay.Intersects(ref drawData.PrimitiveVerticesWithNormals[drawData.Indices16[i]].Position,
                                                 ref drawData.PrimitiveVerticesWithNormals[drawData.Indices16[i + 1]].Position,
                                                 ref drawData.PrimitiveVerticesWithNormals[drawData.Indices16[i + 2]].Position, out intersectionPoint))
                            {
                                // The distance is measured from the shifted origin, in the same
                                // space as the unmoved vertices.
                                distance = Vector3.Distance(newPos, intersectionPoint);
                                if (distance < nearestIntersection)
                                {
                                    Vector3 v3V1, v3V2, v3V3;
                                    v3V1 = drawData.PrimitiveVerticesWithNormals[drawData.Indices16[i]].Position;
                                    v3V2 = drawData.PrimitiveVerticesWithNormals[drawData.Indices16[i + 1]].Position;
                                    v3V3 = drawData.PrimitiveVerticesWithNormals[drawData.Indices16[i + 2]].Position;
                                    UpdateCollisionDistance(ref newRay, ref v3V1, ref v3V2, ref v3V3, ref vCamera,
                                                            out collisionPoint, out collisionDistance);
                                    nearestIntersection = distance;
                                }
                            }
                        }
                        else if (pickRay.Intersects(ref drawData.PrimitiveVerticesWithNormals[drawData.Indices16[i]].Position,
                                                    ref drawData.PrimitiveVerticesWithNormals[drawData.Indices16[i + 1]].Position,
                                                    ref drawData.PrimitiveVerticesWithNormals[drawData.Indices16[i + 2]].Position, out intersectionPoint))
                        {
                            // In the unexploded case, the original pickRay origin is the reference
                            // point.
                            distance = Vector3.Distance(pickRay.Position, intersectionPoint);
                            if (distance < nearestIntersection)
                            {
                                Vector3 v3V1, v3V2, v3V3;
                                v3V1 = drawData.PrimitiveVerticesWithNormals[drawData.Indices16[i]].Position;
                                v3V2 = drawData.PrimitiveVerticesWithNormals[drawData.Indices16[i + 1]].Position;
                                v3V3 = drawData.PrimitiveVerticesWithNormals[drawData.Indices16[i + 2]].Position;
                                UpdateCollisionDistance(ref pickRay, ref v3V1, ref v3V2, ref v3V3, ref vCamera,
                                                        out collisionPoint, out collisionDistance);
                                nearestIntersection = distance;
                            }
                        }
                    }
                }
                else if (drawData.PrimitiveVerticesWithNormals != null)
                {
                    // Non-indexed data is tested only for TriangleListPrimitives. Any other type
                    // leaves the result at float.MaxValue.
                    if (drawData.Type == DrawDataType3D.TriangleListPrimitives)
                    {

                        // Without indices, the vertex count itself bounds the loop, and it must be
                        // a multiple of three.
                        intersectionPointsLength = drawData.PrimitiveVerticesWithNormals.Length;

                        // Consecutive vertices i, i+1 and i+2 form one triangle here.
                        for (int i = 0; i < intersectionPointsLength; i += 3)
                        {

                            // As in the indexed cases, the first vertex's normal stands for the
                            // whole triangle.
                            Vector3 n = drawData.PrimitiveVerticesWithNormals[i].Normal;

                            // Facing away from the camera.
                            if (vCamera.X * n.X + vCamera.Y * n.Y + vCamera.Z * n.Z < 0)
                                continue;

                            // The explode handling matches the indexed branches: the origin is
                            // moved by -translation and the direction is kept.
                            if (explode)
                            {
                                Vector3 trans = new Vector3(-translation.X, -translation.Y, -translation.Z);
                                Matrix translationMatrix = Matrix.Translation(trans);
                                Vector3 newPos;
                                Vector3.TransformCoordinate(ref pickRay.Position, ref translationMatrix, out newPos);
                                Ray newRay = new Ray(newPos, pickRay.Direction);
                                if (newRay.Intersects(ref drawData.PrimitiveVerticesWithNormals[i].Position, ref drawData.PrimitiveVerticesWithNormals[i + 1].Position, ref drawData.PrimitiveVerticesWithNormals[i + 2].Position, out intersectionPoint))
                                {
                                    distance = Vector3.Distance(newPos, intersectionPoint);
                                    if (distance < nearestIntersection)
                                    {
                                        Vector3 v3V1, v3V2, v3V3;
                                        v3V1 = drawData.PrimitiveVerticesWithNormals[i].Position;
                                        v3V2 = drawData.PrimitiveVerticesWithNormals[i + 1].Position;
                                        v3V3 = drawData.PrimitiveVerticesWithNormals[i + 2].Position;

                                        UpdateCollisionDistance(ref newRay, ref v3V1, ref v3V2, ref v3V3, ref vCamera,
                                                                out collisionPoint, out collisionDistance);
                                        nearestIntersection = distance;
                                    }
                                }
                            }
                            else if (pickRay.Intersects(ref drawData.PrimitiveVerticesWithNormals[i].Position, ref drawData.PrimitiveVerticesWithNormals[i + 1].Position, ref drawData.PrimitiveVerticesWithNormals[i + 2].Position, out intersectionPoint))
                            {
                                // The distance is measured from the unshifted origin, as in the
                                // other unexploded branches.
                                distance = Vector3.Distance(pickRay.Position, intersectionPoint);
                                if (distance < nearestIntersection)
                                {
                                    Vector3 v3V1, v3V2, v3V3;
                                    v3V1 = drawData.PrimitiveVerticesWithNormals[i].Position;
                                    v3V2 = drawData.PrimitiveVerticesWithNormals[i + 1].Position;
                                    v3V3 = drawData.PrimitiveVerticesWithNormals[i + 2].Position;

                                    UpdateCollisionDistance(ref pickRay, ref v3V1, ref v3V2, ref v3V3, ref vCamera,
                                                            out collisionPoint, out collisionDistance);
                                    nearestIntersection = distance;
                                }
                            }
                        }
                    }
                }
            }

            // float.MaxValue tells the caller that no front-facing triangle was hit.
            return nearestIntersection;
        }
    }
}
