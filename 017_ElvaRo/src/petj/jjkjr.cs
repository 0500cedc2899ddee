/*
 * Answers ray picks against triangle shapes, trims leading vertices of a shape against a
 * threshold, copies a triangle-list shape through a parallel per-vertex pass, builds edge or
 * surface shapes from a grid of points, and overwrites one int per vertex in a locked vertex
 * buffer. Picking casts the shape to jjkjn, walks its triangles through an index array or in plain
 * list order, keeps the nearest hit, and passes that triangle to mtqjy for the hit point and
 * depth. Trimming, copying and building work on jjkjo shapes and pick a vertex array by the mode
 * field mtqam. They replace whole arrays instead of resizing them. The grid built by mueas is laid
 * out row by row, the same order mueat uses to write its values.
 */
using System;
using SharpDX;
using SharpDX.Direct3D9;

namespace petj
{
    /// <summary>
    /// Represents a renderer for handling DirectX 9 rendering operations.
    /// </summary>
    internal partial class jjkjr : ElvaRo.RenderingEngine.RenderingEngineBase
    {
        /// <summary>
        /// Hit test.
        /// </summary>
        /// <param name="isWorldShifted">Indicates when intersection test is done and world is shifted.</param>
        /// <param name="worldShift">World shift amount.</param>
        /// <param name="shapeObject">Shape object.</param>
        /// <param name="ray">Ray position and direction.</param>
        /// <param name="cameraDirection">Camera direction normalized vector.</param>
        /// <param name="hitPoint">Hit point in 3d space.</param>
        /// <param name="zDepth">Z-depth value of the triangle hit in Clip Space. (scale from -1f to 1f)</param>
        public override float mttge(bool isWorldShifted, SharpDX.Vector3 worldShift, jjksk shapeObject, ref SharpDX.Ray ray, SharpDX.Vector3 cameraDirection, out SharpDX.Vector3 hitPoint, out float zDepth)
        {
            // num holds the nearest hit distance found so far. float.MaxValue seeds the minimum
            // search and is also what the caller gets when nothing is hit; in that case hitPoint
            // stays at zero and zDepth at -1.
            float num = float.MaxValue;
            // Distance of the current triangle's hit only; it is overwritten for each hit and
            // compared against num.
            float distanceFar = -1;
            zDepth = -1;
            hitPoint = new SharpDX.Vector3();

            SharpDX.Vector3 hitLocation;

            // Any shape that is not a jjkjn skips every test, so the result is float.MaxValue.
            jjkjn shape = shapeObject as jjkjn;
            if (shape != null)
            {
                int indexes;

                SharpDX.Vector3 faceNormal;

                // Layouts are tried in order: index array mtqaf, else index array mtqae, else a
                // plain vertex list (only when mtqam is jjkmv.mtqbt) where each three consecutive
                // vertices form a triangle. A shape matching none of these reports no hit.
                if (shape.mtqaf != null)
                {
                    // Each step of 3 reads index entries i, i+1 and i+2 as one triangle, so the
                    // index count is taken as a multiple of three.
                    indexes = shape.mtqaf.Length;
                    for (int i = 0; i < indexes; i += 3)
                    {
                        // The face normal comes from the triangle's first vertex (mtpzm);
                        // positions come from mtpzl. The triangle is skipped when the dot product
                        // with cameraDirection is negative, so direction (0,0,1) with normal
                        // (0,0,-1) gives -1 and is skipped, while zero or positive is tested.
                        faceNormal = shape.mtqan[shape.mtqaf[i]].mtpzm;

                        // Check if triangle is facing camera.
                        if (!(cameraDirection.X * faceNormal.X + cameraDirection.Y * faceNormal.Y + cameraDirection.Z * faceNormal.Z < 0))
                        {
                            // With a shifted world the stored triangle positions stay as they are
                            // and the ray origin moves instead. The translation is -worldShift, so
                            // worldShift (10,0,0) moves origin (12,1,0) to (2,1,0). Direction is
                            // kept, since a translation does not change directions.
                            if (isWorldShifted)
                            {
                                // Shift ray
                                SharpDX.Matrix shiftMatrix = SharpDX.Matrix.Translation(new SharpDX.Vector3(-worldShift.X, -worldShift.Y, -worldShift.Z));
                                SharpDX.Vector3 shiftedPosition;
                                // TransformCoordinate includes the w divide, but for a pure
                                // translation w stays 1, so the result is plain subtraction of
                                // worldShift.
                                SharpDX.Vector3.TransformCoordinate(ref ray.Position, ref shiftMatrix, out shiftedPosition);
                                SharpDX.Ray shiftedRay = new SharpDX.Ray(shiftedPosition, ray.Direction);

                                // Check if ray intersects triangle.
                                if (shiftedRay.Intersects(ref shape.mtqan[shape.mtqaf[i]].mtpzl, ref shape.mtqan[shape.mtqaf[i + 1]].mtpzl,
                                    ref shape.mtqan[shape.mtqaf[i + 2]].mtpzl, out hitLocation))
                                {
                                    // The distance is measured from the shifted ray origin, the
                                    // frame the hit was found in.
                                    distanceFar = SharpDX.Vector3.Distance(shiftedRay.Position, hitLocation);
                                    // Strictly less, so on equal distances the triangle found
                                    // first keeps its hit point and depth.
                                    if (distanceFar < num)
                                    {
                                        // Positions are copied into locals and handed to mtqjy,
                                        // which recomputes the hit on the triangle's plane instead
                                        // of reusing hitLocation.
                                        SharpDX.Vector3 p0 = shape.mtqan[shape.mtqaf[i]].mtpzl;
                                        SharpDX.Vector3 p1 = shape.mtqan[shape.mtqaf[i + 1]].mtpzl;
                                        SharpDX.Vector3 p2 = shape.mtqan[shape.mtqaf[i + 2]].mtpzl;
                                        // The shifted ray is passed, so hitPoint comes out in the
                                        // shifted frame, the same frame the triangle positions are
                                        // stored in.
                                        mtqjy(ref shiftedRay, ref p0, ref p1, ref p2, ref cameraDirection, out hitPoint, out zDepth);
                                        num = distanceFar;
                                    }
                                }
                            }
                            else
                            {
                                // Check if ray intersects triangle.
                                if (ray.Intersects(ref shape.mtqan[shape.mtqaf[i]].mtpzl, ref shape.mtqan[shape.mtqaf[i + 1]].mtpzl,
                                    ref shape.mtqan[shape.mtqaf[i + 2]].mtpzl, out hitLocation))
                                {
                                    // Unshifted case: the distance is measured from the caller's
                                    // own ray origin.
                                    distanceFar = SharpDX.Vector3.Distance(ray.Position, hitLocation);
                                    if (distanceFar < num)
                                    {
                                        SharpDX.Vector3 p0 = shape.mtqan[shape.mtqaf[i]].mtpzl;
                                        SharpDX.Vector3 p1 = shape.mtqan[shape.mtqaf[i + 1]].mtpzl;
                                        SharpDX.Vector3 p2 = shape.mtqan[shape.mtqaf[i + 2]].mtpzl;
                                        mtqjy(ref ray, ref p0, ref p1, ref p2, ref cameraDirection, out hitPoint, out zDepth);
                                        num = distanceFar;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (shape.mtqae != null)
                {
                    // Same per-triangle steps as the mtqaf path, reading indices from mtqae
                    // instead.
                    indexes = shape.mtqae.Length;
                    for (int j = 0; j < indexes; j += 3)
                    {
                        faceNormal = shape.mtqan[shape.mtqae[j]].mtpzm;

                        // Check if triangle is facing camera.
                        if (!(cameraDirection.X * faceNormal.X + cameraDirection.Y * faceNormal.Y + cameraDirection.Z * faceNormal.Z < 0))
                        {
                            if (isWorldShifted)
                            {
                                // Shift ray
                                SharpDX.Matrix shiftMatrix = SharpDX.Matrix.Translation(new SharpDX.Vector3(-worldShift.X, -worldShift.Y, -worldShift.Z));
                                SharpDX.Vector3 shiftedPosition;
                                SharpDX.Vector3.TransformCoordinate(ref ray.Position, ref shiftMatrix, out shiftedPosition);
                                SharpDX.Ray shiftedRay = new SharpDX.Ray(shiftedPosition, ray.Direction);

                                // Check if ray intersects triangle.
                                if (shiftedRay.Intersects(ref shape.mtqan[shape.mtqae[j]].mtpzl, ref shape.mtqan[shape.mtqae[j + 1]].mtpzl,
                                    ref shape.mtqan[shape.mtqae[j + 2]].mtpzl, out hitLocation))
                                {
                                    distanceFar = SharpDX.Vector3.Distance(shiftedRay.Position, hitLocation);
                                    if (distanceFar < num)
                                    {
                                        SharpDX.Vector3 p0 = shape.mtqan[shape.mtqae[j]].mtpzl;
                                        SharpDX.Vector3 p1 = shape.mtqan[shape.mtqae[j + 1]].mtpzl;
                                        SharpDX.Vector3 p2 = shape.mtqan[shape.mtqae[j + 2]].mtpzl;
                                        mtqjy(ref shiftedRay, ref p0, ref p1, ref p2, ref cameraDirection, out hitPoint, out zDepth);
                                        num = distanceFar;
                                    }
                                }
                            }
                            else
                            {
                                // Check if ray intersects triangle.
                                if (ray.Intersects(ref shape.mtqan[shape.mtqae[j]].mtpzl, ref shape.mtqan[shape.mtqae[j + 1]].mtpzl,
                                    ref shape.mtqan[shape.mtqae[j + 2]].mtpzl, out hitLocation))
                                {
                                    distanceFar = SharpDX.Vector3.Distance(ray.Position, hitLocation);
                                    if (distanceFar < num)
                                    {
                                        SharpDX.Vector3 p0 = shape.mtqan[shape.mtqae[j]].mtpzl;
                                        SharpDX.Vector3 p1 = shape.mtqan[shape.mtqae[j + 1]].mtpzl;
                                        SharpDX.Vector3 p2 = shape.mtqan[shape.mtqae[j + 2]].mtpzl;
                                        mtqjy(ref ray, ref p0, ref p1, ref p2, ref cameraDirection, out hitPoint, out zDepth);
                                        num = distanceFar;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (shape.mtqan != null && shape.mtqam == jjkmv.mtqbt)
                {
                    // Triangle List.
                    indexes = shape.mtqan.Length;
                    // Plain list: vertices j, j+1 and j+2 form a triangle directly, without an
                    // index array.
                    for (int j = 0; j < indexes; j += 3)
                    {
                        // The normal is taken from vertex j, the first of the three.
                        faceNormal = shape.mtqan[j].mtpzm;

                        // Check if triangle is facing camera.
                        if (!(cameraDirection.X * faceNormal.X + cameraDirection.Y * faceNormal.Y + cameraDirection.Z * faceNormal.Z < 0))
                        {
                            if (isWorldShifted)
                            {
                                // Shift ray
                                SharpDX.Matrix shiftMatrix = SharpDX.Matrix.Translation(new SharpDX.Vector3(-worldShift.X, -worldShift.Y, -worldShift.Z));
                                SharpDX.Vector3 shiftedPosition;
                                SharpDX.Vector3.TransformCoordinate(ref ray.Position, ref shiftMatrix, out shiftedPosition);
                                SharpDX.Ray shiftedRay = new SharpDX.Ray(shiftedPosition, ray.Direction);

                                // Check if ray intersects triangle.
                                if (shiftedRay.Intersects(ref shape.mtqan[j].mtpzl, ref shape.mtqan[j + 1].mtpzl,
                                    ref shape.mtqan[j + 2].mtpzl, out hitLocation))
                                {
                                    distanceFar = SharpDX.Vector3.Distance(shiftedRay.Position, hitLocation);
                                    if (distanceFar < num)
                                    {
                                        SharpDX.Vector3 p0 = shape.mtqan[j].mtpzl;
                                        SharpDX.Vector3 p1 = shape.mtqan[j + 1].mtpzl;
                                        SharpDX.Vector3 p2 = shape.mtqan[j + 2].mtpzl;
                                        mtqjy(ref shiftedRay, ref p0, ref p1, ref p2, ref cameraDirection, out hitPoint, out zDepth);
                                        num = distanceFar;
                                    }
                                }
                            }
                            else
                            {
                                // Check if ray intersects triangle.
                                if (ray.Intersects(ref shape.mtqan[j].mtpzl, ref shape.mtqan[j + 1].mtpzl,
                                    ref shape.mtqan[j + 2].mtpzl, out hitLocation))
                                {
                                    distanceFar = SharpDX.Vector3.Distance(ray.Position, hitLocation);
                                    if (distanceFar < num)
                                    {
                                        SharpDX.Vector3 p0 = shape.mtqan[j].mtpzl;
                                        SharpDX.Vector3 p1 = shape.mtqan[j + 1].mtpzl;
                                        SharpDX.Vector3 p2 = shape.mtqan[j + 2].mtpzl;
                                        mtqjy(ref ray, ref p0, ref p1, ref p2, ref cameraDirection, out hitPoint, out zDepth);
                                        num = distanceFar;
                                    }
                                }
                            }
                        }
                    }
                }

            }

            // Either the smallest hit distance or float.MaxValue when no triangle passed both the
            // facing and intersection tests.
            return num;
        }

        /// <summary>
        /// Hit test.
        /// </summary>
        /// <param name="shapeObject">Shape object.</param>
        /// <param name="sizeX">Shape X index size</param>
        /// <param name="sizeY">Shape Y index size.</param>
        /// <param name="ray">Ray position and cast direction.</param>
        /// <param name="hitTestSize">Hit test size.</param>
        /// <param name="hitValue">When not NaN then there is hit point in 3d space.</param>
        /// <param name="nearestIndex">Index of nearst hit vertex. (When -1 then this feature is not available.)</param>
        /// <param name="distance">When index is -1 then distance not impemented.</param>
        public override void mueao(jjksk shapeObject, int sizeX, int sizeY, SharpDX.Ray ray, int hitTestSize, out float hitValue, out int nearestIndex, out int distance)
        {
            // First we assume there is not any hit.
            hitValue = float.NaN;
            // Both -1 values and the NaN also stand when no branch below calls mtqkl, for example
            // a plain vertex list whose mtqam does not match.
            nearestIndex = -1;
            distance = -1;

            jjkjn shape = shapeObject as jjkjn;

            // A shape that is not a jjkjn is reported as no hit.
            if (shape == null)
                return;

            // An index array is chosen first: mtqaf is passed as is. Then the first non-null
            // vertex array among mtqan, mtqaq and mtqar is used; only one mtqkl call is made.
            if (shape.mtqaf != null)
            {
                if (shape.mtqan != null)
                    mtqkl(shape.mtqan, shape.mtqaf, ray, hitTestSize, out nearestIndex, out distance, out hitValue);
                else if (shape.mtqaq != null)
                    mtqkl(shape.mtqaq, shape.mtqaf, ray, hitTestSize, out nearestIndex, out distance, out hitValue);
                else if (shape.mtqar != null)
                    mtqkl(shape.mtqar, shape.mtqaf, ray, hitTestSize, out nearestIndex, out distance, out hitValue);
            }
            else if (shape.mtqae != null)
            {
                // mtqae goes through mtqkf, and the result is passed in place of an index array;
                // the vertex array priority is the same as above.
                if (shape.mtqan != null)
                    mtqkl(shape.mtqan, mtqkf(shape.mtqae), ray, hitTestSize, out nearestIndex, out distance, out hitValue);
                else if (shape.mtqaq != null)
                    mtqkl(shape.mtqaq, mtqkf(shape.mtqae), ray, hitTestSize, out nearestIndex, out distance, out hitValue);
                else if (shape.mtqar != null)
                    mtqkl(shape.mtqar, mtqkf(shape.mtqae), ray, hitTestSize, out nearestIndex, out distance, out hitValue);
            }
            else if (shape.mtqan != null)
            {
                // Without index arrays mtqkl gets null indices, and only when the mode matches:
                // jjkmv.mtqbt for mtqan and mtqar, jjkmv.mtqbw for mtqaq.
                if (shape.mtqam == jjkmv.mtqbt)
                {
                    mtqkl(shape.mtqan, null, ray, hitTestSize, out nearestIndex, out distance, out hitValue);
                }
            }
            else if (shape.mtqaq != null)
            {
                if (shape.mtqam == jjkmv.mtqbw)
                {
                    mtqkl(shape.mtqaq, null, ray, hitTestSize, out nearestIndex, out distance, out hitValue);
                }
            }
            else if (shape.mtqar != null)
            {
                if (shape.mtqam == jjkmv.mtqbt)
                {
                    mtqkl(shape.mtqar, null, ray, hitTestSize, out nearestIndex, out distance, out hitValue);
                }
            }
        }

        #region Shape construction.

        /// <summary>
        /// Fills the hit point and depth for a ray known to hit the triangle given by the three
        /// vertices; mttge calls it only for a new nearest hit.
        /// </summary>
        private static void mtqjy(ref SharpDX.Ray ray, ref SharpDX.Vector3 vertex0, ref SharpDX.Vector3 vertex1, ref SharpDX.Vector3 vertex2, ref SharpDX.Vector3 cameraDirection, out SharpDX.Vector3 hitPoint, out float depth)
        {
            // The plane is built from the three positions in their stored order.
            SharpDX.Plane driftPlane = new SharpDX.Plane(vertex0, vertex1, vertex2);

            // The ray already hit the triangle, so it also meets the triangle's plane; hitPoint is
            // that meeting point.
            ray.Intersects(ref driftPlane, out hitPoint);

            // All three distances use the same two arguments, so their average at the end equals
            // this one distance from cameraDirection, taken as a point, to hitPoint. For example,
            // cameraDirection (0,0,1) and hitPoint (0,0,5) give depth 4.
            float p0 = SharpDX.Vector3.Distance(cameraDirection, hitPoint);
            float p1 = SharpDX.Vector3.Distance(cameraDirection, hitPoint);
            float p2 = SharpDX.Vector3.Distance(cameraDirection, hitPoint);

            depth = (p0 + p1 + p2) / 3;
        }

        /// <summary>
        /// Filter shape geometry.
        /// </summary>
        /// <param name="shapeObject">Shape object.</param>
        /// <param name="threshold">Principal coordinate.</param>
        public override void mueap(jjksk shapeObject, float threshold)
        {
            // Anything not a jjkjo is left unchanged.
            jjkjo shape = shapeObject as jjkjo;

            if (shape == null)
                return;

            // Modes mtqbx, mtqbp and mtqbq trim vertex by vertex. mtqbi (jjkjt) is checked first,
            // otherwise mtqao (jjkjw), so only one array is trimmed.
            if (shape.mtqam == jjkjp.mtqbx ||
                    shape.mtqam == jjkjp.mtqbp ||
                    shape.mtqam == jjkjp.mtqbq)
            {
                if (shape.mtqbi != null)
                {
                    jjkjt[] vertexArray = shape.mtqbi;
                    int totalVertexes = vertexArray.Length;

                    // Counts the leading run of vertices whose mtpzo exceeds threshold. The first
                    // vertex at or below it, or a NaN (comparison false), ends the run, so later
                    // vertices above threshold stay.
                    int firstNotFilteredTheshold = 0;
                    for (int i = 0; i < totalVertexes; i++)
                    {
                        if (!(vertexArray[i].mtpzo > threshold))
                            break;

                        firstNotFilteredTheshold++;
                    }

                    // Round up.
                    if (shape.mtqam == jjkjp.mtqbp &&
                            firstNotFilteredTheshold % 2 != 0)
                        firstNotFilteredTheshold--;

                    // Filter.
                    int vertexesAfterFilter = totalVertexes - firstNotFilteredTheshold;
                    // For mtqbp an odd count is lowered by one so only whole pairs go. Five
                    // leading vertices above threshold drop four and keep the fifth, so 9 vertices
                    // become 5. No vertex above threshold copies the whole array; all above gives
                    // an empty one.
                    jjkjt[] newVertexArray = new jjkjt[vertexesAfterFilter];
                    Array.Copy(vertexArray, firstNotFilteredTheshold, newVertexArray, 0, vertexesAfterFilter);
                    shape.mtqbi = newVertexArray;
                }
                else if (shape.mtqao != null)
                {
                    jjkjw[] vertexArray = shape.mtqao;
                    int totalVertexes = vertexArray.Length;

                    int firstNotFilteredTheshold = 0;
                    for (int i = 0; i < totalVertexes; i++)
                    {
                        if (!(vertexArray[i].mtpzo > threshold))
                            break;

                        firstNotFilteredTheshold++;
                    }

                    // Round up.
                    if (shape.mtqam == jjkjp.mtqbp &&
                            firstNotFilteredTheshold % 2 != 0)
                        firstNotFilteredTheshold--;

                    // Filter.
                    int vertexesAfterFilter = totalVertexes - firstNotFilteredTheshold;
                    // Same rule for jjkjw vertices, including the pair adjustment for mtqbp; a new
                    // array replaces mtqao.
                    jjkjw[] newVertexArray = new jjkjw[vertexesAfterFilter];
                    Array.Copy(vertexArray, firstNotFilteredTheshold, newVertexArray, 0, vertexesAfterFilter);
                    shape.mtqao = newVertexArray;
                }
                return;
            }
            else if (shape.mtqam == jjkjp.mtqbt)
            {
                if (shape.mtqbi != null)
                {
                    jjkjt[] vertexArray = shape.mtqbi;
                    int totalVertexes = vertexArray.Length;
                    // Triangle mode removes whole triangles, and only while all three vertices
                    // exceed threshold. With 10 vertices only 3 triangles are scanned, and the
                    // tenth vertex is never tested and always kept.
                    int totalTriangles = totalVertexes / 3;

                    int firstNotFilteredTriangle = 0;
                    for (int i = 0; i < totalTriangles; i++)
                    {
                        if (!(vertexArray[i * 3].mtpzo > threshold &&
                            vertexArray[i * 3 + 1].mtpzo > threshold &&
                            vertexArray[i * 3 + 2].mtpzo > threshold))
                            break;

                        firstNotFilteredTriangle++;
                    }

                    // Filter.
                    int vertexesAfterFilter = totalVertexes - firstNotFilteredTriangle * 3;
                    // Copies everything after the removed triangles; 2 removed from 10 vertices
                    // copies 4, starting at index 6.
                    jjkjt[] newVertexArray = new jjkjt[vertexesAfterFilter];
                    Array.Copy(vertexArray, firstNotFilteredTriangle * 3, newVertexArray, 0, vertexesAfterFilter);
                    shape.mtqbi = newVertexArray;
                }
                else if (shape.mtqao != null)
                {
                    jjkjw[] vertexArray = shape.mtqao;
                    int totalVertexes = vertexArray.Length;
                    int totalTriangles = totalVertexes / 3;

                    int firstNotFilteredTriangle = 0;
                    for (int i = 0; i < totalTriangles; i++)
                    {
                        if (!(vertexArray[i * 3].mtpzo > threshold &&
                            vertexArray[i * 3 + 1].mtpzo > threshold &&
                            vertexArray[i * 3 + 2].mtpzo > threshold))
                            break;

                        firstNotFilteredTriangle++;
                    }

                    // Filter.
                    int vertexesAfterFilter = totalVertexes - firstNotFilteredTriangle * 3;
                    jjkjw[] newVertexArray = new jjkjw[vertexesAfterFilter];
                    // Same triangle rule for jjkjw vertices in mtqao.
                    Array.Copy(vertexArray, firstNotFilteredTriangle * 3, newVertexArray, 0, vertexesAfterFilter);
                    shape.mtqao = newVertexArray;
                }
                return;
            }
            else if (shape.mtqam == jjkjp.mtqbs)
            {
                // Mode mtqbs holds 2D points in mtqbl and compares their X against threshold,
                // point by point.
                SharpDX.Mathematics.Interop.RawVector2[] vertexArray = shape.mtqbl;
                int totalVertexes = vertexArray.Length;

                int firstNotFilteredTheshold = 0;
                for (int i = 0; i < totalVertexes; i++)
                {
                    if (!(vertexArray[i].X > threshold))
                        break;

                    firstNotFilteredTheshold++;
                }

                // Filter.
                int vertexesAfterFilter = totalVertexes - firstNotFilteredTheshold;
                SharpDX.Mathematics.Interop.RawVector2[] newVertexArray = new SharpDX.Mathematics.Interop.RawVector2[vertexesAfterFilter];
                Array.Copy(vertexArray, firstNotFilteredTheshold, newVertexArray, 0, vertexesAfterFilter);
                shape.mtqbl = newVertexArray;
                return;
            }
            else if (shape.mtqam == jjkjp.mtqbr)
            {
                SharpDX.Mathematics.Interop.RawVector2[] vertexArray = shape.mtqbl;
                int totalVertexes = vertexArray.Length;
                // Mode mtqbr is scanned in pairs of vertices (length / 2); a pair goes only when
                // both X values exceed threshold.
                int totalTriangles = totalVertexes / 2;

                int firstNotFilteredTriangle = 0;
                for (int i = 0; i < totalTriangles; i++)
                {
                    if (!(vertexArray[i * 2].X > threshold &&
                        vertexArray[i * 2 + 1].X > threshold))
                        break;

                    firstNotFilteredTriangle++;
                }

                // Filter.
                int vertexesAfterFilter = totalVertexes - firstNotFilteredTriangle * 2;
                // With 7 vertices, 3 pairs are scanned; dropping 2 copies the remaining 3 from
                // index 4, keeping the odd last vertex.
                SharpDX.Mathematics.Interop.RawVector2[] newVertexArray = new SharpDX.Mathematics.Interop.RawVector2[vertexesAfterFilter];
                Array.Copy(vertexArray, firstNotFilteredTriangle * 2, newVertexArray, 0, vertexesAfterFilter);
                shape.mtqbl = newVertexArray;
                return;
            }
        } // mueap()

        /// <summary>
        /// Filter shape geometry.
        /// </summary>
        /// <param name="shapeObject">Shape object.</param>
        /// <param name="threshold">Principal coordinate.</param>
        public override void mueaq(jjksk shapeObject, float threshold)
        {
            // Mirror of mueap: trims leading vertices whose value is below threshold. A value
            // equal to threshold ends the run here too, so it is kept.
            jjkjo shape = shapeObject as jjkjo;

            if (shape == null)
                return;

            if (shape.mtqam == jjkjp.mtqbx ||
                    shape.mtqam == jjkjp.mtqbp ||
                    shape.mtqam == jjkjp.mtqbq)
            {
                if (shape.mtqbi != null)
                {
                    jjkjt[] vertexArray = shape.mtqbi;
                    int totalVertexes = vertexArray.Length;

                    int firstNotFilteredTheshold = 0;
                    for (int i = 0; i < totalVertexes; i++)
                    {
                        // Strict less-than: the run stops at the first vertex at or above
                        // threshold, or at a NaN.
                        if (!(vertexArray[i].mtpzo < threshold))
                            break;

                        firstNotFilteredTheshold++;
                    }

                    // Round up.
                    if (shape.mtqam == jjkjp.mtqbp &&
                            firstNotFilteredTheshold % 2 != 0)
                        firstNotFilteredTheshold--;

                    // Filter.
                    int vertexesAfterFilter = totalVertexes - firstNotFilteredTheshold;
                    // The new array is stored on the shape before the copy. The copy reads from
                    // the local reference to the old array, so its source is still intact.
                    shape.mtqbi = new jjkjt[vertexesAfterFilter];
                    Array.Copy(vertexArray, firstNotFilteredTheshold, shape.mtqbi, 0, vertexesAfterFilter);
                }
                else if (shape.mtqao != null)
                {
                    jjkjw[] vertexArray = shape.mtqao;
                    int totalVertexes = vertexArray.Length;

                    int firstNotFilteredTheshold = 0;
                    for (int i = 0; i < totalVertexes; i++)
                    {
                        if (!(vertexArray[i].mtpzo < threshold))
                            break;

                        firstNotFilteredTheshold++;
                    }

                    // Round up.
                    if (shape.mtqam == jjkjp.mtqbp &&
                            firstNotFilteredTheshold % 2 != 0)
                        firstNotFilteredTheshold--;

                    // Filter.
                    int vertexesAfterFilter = totalVertexes - firstNotFilteredTheshold;
                    // Same order for mtqao: assign the new array, then copy from the old one still
                    // held locally.
                    shape.mtqao = new jjkjw[vertexesAfterFilter];
                    Array.Copy(vertexArray, firstNotFilteredTheshold, shape.mtqao, 0, vertexesAfterFilter);
                }
                return;
            }
            else if (shape.mtqam == jjkjp.mtqbt)
            {
                if (shape.mtqbi != null)
                {
                    jjkjt[] vertexArray = shape.mtqbi;
                    int totalVertexes = vertexArray.Length;
                    int totalTriangles = totalVertexes / 3;

                    int firstNotFilteredTriangle = 0;
                    for (int i = 0; i < totalTriangles; i++)
                    {
                        // A triangle is dropped only when all three of its vertices are below
                        // threshold; any vertex at or above stops the scan.
                        if (!(vertexArray[i * 3].mtpzo < threshold &&
                            vertexArray[i * 3 + 1].mtpzo < threshold && vertexArray[i * 3 + 2].mtpzo < threshold))
                            break;

                        firstNotFilteredTriangle++;
                    }

                    // Filter.
                    int vertexesAfterFilter = totalVertexes - firstNotFilteredTriangle * 3;
                    shape.mtqbi = new jjkjt[vertexesAfterFilter];
                    Array.Copy(vertexArray, firstNotFilteredTriangle * 3, shape.mtqbi, 0, vertexesAfterFilter);
                }
                else if (shape.mtqao != null)
                {
                    jjkjw[] vertexArray = shape.mtqao;
                    int totalVertexes = vertexArray.Length;
                    int totalTriangles = totalVertexes / 3;

                    int firstNotFilteredTriangle = 0;
                    for (int i = 0; i < totalTriangles; i++)
                    {
                        // Same triangle rule for jjkjw vertices; a trailing partial triangle is
                        // never tested and always kept.
                        if (!(vertexArray[i * 3].mtpzo < threshold && vertexArray[i * 3 + 1].mtpzo < threshold
                            && vertexArray[i * 3 + 2].mtpzo < threshold))
                            break;

                        firstNotFilteredTriangle++;
                    }

                    // Filter.
                    int vertexesAfterFilter = totalVertexes - firstNotFilteredTriangle * 3;
                    shape.mtqao = new jjkjw[vertexesAfterFilter];
                    Array.Copy(vertexArray, firstNotFilteredTriangle * 3, shape.mtqao, 0, vertexesAfterFilter);
                }
                return;
            }
            else if (shape.mtqam == jjkjp.mtqbs)
            {
                SharpDX.Mathematics.Interop.RawVector2[] vertexArray = shape.mtqbl;
                int totalVertexes = vertexArray.Length;

                int firstNotFilteredTheshold = 0;
                for (int i = 0; i < totalVertexes; i++)
                {
                    // 2D points in mtqbl are compared by X for mode mtqbs.
                    if (!(vertexArray[i].X < threshold))
                        break;

                    firstNotFilteredTheshold++;
                }

                // Filter.
                int vertexesAfterFilter = totalVertexes - firstNotFilteredTheshold;
                shape.mtqbl = new SharpDX.Mathematics.Interop.RawVector2[vertexesAfterFilter];
                Array.Copy(vertexArray, firstNotFilteredTheshold, shape.mtqbl, 0, vertexesAfterFilter);
                return;
            }
            else if (shape.mtqam == jjkjp.mtqbr)
            {
                SharpDX.Mathematics.Interop.RawVector2[] vertexArray = shape.mtqbl;
                int totalVertexes = vertexArray.Length;
                int totalTriangles = totalVertexes / 2;

                int firstNotFilteredTriangle = 0;
                for (int i = 0; i < totalTriangles; i++)
                {
                    // A pair of vertices is dropped only when both X values are below threshold.
                    if (!(vertexArray[i * 2].X < threshold &&
                        vertexArray[i * 2 + 1].X < threshold))
                        break;

                    firstNotFilteredTriangle++;
                }

                // Filter.
                int vertexesAfterFilter = totalVertexes - firstNotFilteredTriangle * 2;
                shape.mtqbl = new SharpDX.Mathematics.Interop.RawVector2[vertexesAfterFilter];
                Array.Copy(vertexArray, firstNotFilteredTriangle * 2, shape.mtqbl, 0, vertexesAfterFilter);
                return;
            }
        } // mueaq()

        /// <summary>
        /// Returns a new jjkjo copied from a source shape of mode jjkjp.mtqbt, with each vertex
        /// written by a parallel loop body that reads color and amount. Other shapes, or a source
        /// of another mode, give null.
        /// </summary>
        public override jjksk muear(jjksk shapeObject, ElvaRo.RenderingDefinitions.ColorRD color, double amount)
        {
            // The osfgu state carries amount, source shape, destination shape and color. The loop
            // bodies mtqqo and mtqqp are members of this object, so each iteration reads these
            // shared fields.
            osfgu state = new osfgu();
            state.mtqqn = amount;
            state.mtqql = shapeObject as jjkjo;
            if (state.mtqql == null)
                return null;

            if (state.mtqql.mtqam != jjkjp.mtqbt)
                return null;

            // The copy takes the source mode; each destination array is sized to its source length
            // before its loop starts.
            state.mtqnf = new jjkjo(this);
            state.mtqnf.mtqam = state.mtqql.mtqam;
            // mtssf turns the color into the int stored on the state for the loop bodies.
            state.mtqqm = color.mtssf();

            if (state.mtqql.mtqbi != null)
            {
                int totalVertexes = state.mtqql.mtqbi.Length;
                state.mtqnf.mtqbi = new jjkjt[totalVertexes];

                // Runs mtqqo for every index 0..length-1, with jjkim.mtpwk as the loop options.
                // Parallel.For returns only after all iterations finish, so the array is complete
                // before the next step.
                System.Threading.Tasks.Parallel.For(0, totalVertexes,
                    jjkim.mtpwk, state.mtqqo);
            }

            // Unlike trimming, both vertex arrays are processed when both are present.
            if (state.mtqql.mtqao != null)
            {
                int totalVertexes = state.mtqql.mtqao.Length;
                state.mtqnf.mtqao = new jjkjw[totalVertexes];

                System.Threading.Tasks.Parallel.For(0, totalVertexes,
                    jjkim.mtpwk, state.mtqqp);
            }

            // Null only comes from the checks above; otherwise it is the filled copy.
            return state.mtqnf;
        }

        #endregion

        /// <summary>
        /// Create 3d shape object using given values for it.
        /// </summary>
        /// <param name="points">3d space points.</param>
        /// <param name="sizeX">Surface amount of subsets.</param>
        /// <param name="sizeY">Surface amount of major subsets.</param>
        /// <param name="drawType">Surface draw type.</param>
        /// <param name="color">RD color object.</param>
        /// <param name="edgeWidth">Edge width of shape.</param>
        /// <param name="edgeType">Edges enabled type. (jjkmw)</param>
        /// <param name="thresholds">Threshold values between colors.</param>
        /// <param name="valueType">Written value type description.</param>
        public override jjksk mueas(jjkof[][] points, int sizeX, int sizeY, jjkmk drawType, ElvaRo.RenderingDefinitions.ColorRD color, float edgeWidth, jjkmw edgeType, int thresholds, jjkmx valueType)
        {
            // Only drawType mtshz and mtsib take a per-point color from each point's mtpzj; the
            // others use the single color from color.mtssf().
            bool usingParameterArray = drawType == jjkmk.mtshz || drawType == jjkmk.mtsib;
            // From where to take surface color value, when not using dynamic palette.
            // Nothing to do with edges.
            jjkjo shape = null;
            int indexColor = color.mtssf();

            // EDGES.
            if (drawType == jjkmk.mtshx ||
                    drawType == jjkmk.mtshy ||
                    drawType == jjkmk.mtshz)
            {
                // Thick edges are chosen when the width exceeds 1 or edgeType is not mtsiy. This
                // check comes first, so mtshy with a thick width also builds a mode mtqbr shape.
                if (edgeWidth > 1 || edgeType != jjkmw.mtsiy)
                {
                    // Thick edges.
                    shape = new jjkjo(this);
                    shape.mtqam = jjkjp.mtqbr;
                    shape.mtqaa = edgeWidth;
                    shape.mtqad = System.Drawing.Color.FromArgb(indexColor);
                    shape.mtqab = edgeType;
                    shape.mtrvl = thresholds;
                    shape.mtqac = valueType;

                    // Each row adds sizeX-1 horizontal segments and each column adds sizeY-1
                    // vertical ones, so a 3 by 2 grid gives 2*2 + 3*1 = 7 segments and 14 points.
                    // Both sizes are taken as at least 1.
                    int totalTriangles =
                            sizeY * (sizeX - 1) +
                            sizeX * (sizeY - 1);

                    shape.mtqbl = new SharpDX.Mathematics.Interop.RawVector2[totalTriangles * 2];

                    // Horizontal segments come first, row by row in y order, then vertical
                    // segments column by column. vertexCounter ends exactly at the array length,
                    // and only mtpzo and mtpzp are stored as X and Y.
                    int vertexCounter = 0;
                    for (int y = 0; y < sizeY; y++)
                    {
                        for (int x = 1; x < sizeX; x++)
                        {
                            shape.mtqbl[vertexCounter].X = points[x - 1][y].mtpzo;
                            shape.mtqbl[vertexCounter].Y = points[x - 1][y].mtpzp;

                            shape.mtqbl[vertexCounter + 1].X = points[x][y].mtpzo;
                            shape.mtqbl[vertexCounter + 1].Y = points[x][y].mtpzp;

                            vertexCounter += 2;
                        }
                    }

                    // Vertical segments link point (x, y-1) to (x, y) within one column.
                    for (int x = 0; x < sizeX; x++)
                    {
                        for (int y = 1; y < sizeY; y++)
                        {
                            shape.mtqbl[vertexCounter].X = points[x][y - 1].mtpzo;
                            shape.mtqbl[vertexCounter].Y = points[x][y - 1].mtpzp;

                            shape.mtqbl[vertexCounter + 1].X = points[x][y].mtpzo;
                            shape.mtqbl[vertexCounter + 1].Y = points[x][y].mtpzp;

                            vertexCounter += 2;
                        }
                    }
                }
                else if (drawType == jjkmk.mtshy)
                {
                    // Create triangle list object with width effect or not.
                    shape = new jjkjo(this);
                    // Thin mtshy edges use the same segment order, but as jjkkn vertices carrying
                    // each point's mtpzn in mtqrx with mtqsc set to 1, stored in mtqbn.
                    shape.mtqam = jjkjp.mtqbp;

                    jjkkn[] vertexList = new jjkkn[(sizeY * (sizeX - 1) + sizeX * (sizeY - 1)) * 2];

                    int vertexCounter = 0;
                    for (int y = 0; y < sizeY; y++)
                    {
                        for (int x = 1; x < sizeX; x++)
                        {
                            vertexList[vertexCounter].mtpzo = points[x - 1][y].mtpzo;
                            vertexList[vertexCounter].mtpzp = points[x - 1][y].mtpzp;
                            vertexList[vertexCounter].mtqsc = 1;
                            vertexList[vertexCounter].mtqrx = points[x - 1][y].mtpzn;

                            vertexList[vertexCounter + 1].mtpzo = points[x][y].mtpzo;
                            vertexList[vertexCounter + 1].mtpzp = points[x][y].mtpzp;
                            vertexList[vertexCounter + 1].mtqsc = 1;
                            vertexList[vertexCounter + 1].mtqrx = points[x][y].mtpzn;

                            vertexCounter += 2;
                        }
                    }

                    for (int x = 0; x < sizeX; x++)
                    {
                        for (int y = 1; y < sizeY; y++)
                        {
                            vertexList[vertexCounter].mtpzo = points[x][y - 1].mtpzo;
                            vertexList[vertexCounter].mtpzp = points[x][y - 1].mtpzp;
                            vertexList[vertexCounter].mtqsc = 1;
                            vertexList[vertexCounter].mtqrx = points[x][y - 1].mtpzn;

                            vertexList[vertexCounter + 1].mtpzo = points[x][y].mtpzo;
                            vertexList[vertexCounter + 1].mtpzp = points[x][y].mtpzp;
                            vertexList[vertexCounter + 1].mtqsc = 1;
                            vertexList[vertexCounter + 1].mtqrx = points[x][y].mtpzn;

                            vertexCounter += 2;
                        }
                    }

                    // The segment list replaces nothing else on this new shape; mode mtqbp marks
                    // it as pairs of vertices.
                    shape.mtqbn = vertexList;
                }
                else
                {
                    // Create line object with width effect or not.
                    int totalVertexes =
                            sizeY * (sizeX - 1) +
                            sizeX * (sizeY - 1);

                    // The remaining thin edges (mtshx and mtshz) fill a segment point list and a
                    // color array of the same length, in the same horizontal-then-vertical order.
                    ElvaRo.RenderingDefinitions.PointFloat[] lines = new ElvaRo.RenderingDefinitions.PointFloat[totalVertexes * 2];
                    int[] indexColors = new int[totalVertexes * 2];

                    // Build builder vertex list.
                    int vertexCounter = 0;
                    for (int y = 0; y < sizeY; y++)
                    {
                        for (int x = 1; x < sizeX; x++)
                        {
                            lines[vertexCounter].X = points[x - 1][y].mtpzo;
                            lines[vertexCounter].Y = points[x - 1][y].mtpzp;

                            // The color is per point from mtpzj for mtshz, otherwise the single
                            // color; each endpoint gets its own entry.
                            if (usingParameterArray)
                                indexColors[vertexCounter] = points[x - 1][y].mtpzj;
                            else
                                indexColors[vertexCounter] = indexColor;


                            lines[vertexCounter + 1].X = points[x][y].mtpzo;
                            lines[vertexCounter + 1].Y = points[x][y].mtpzp;

                            if (usingParameterArray)
                                indexColors[vertexCounter + 1] = points[x][y].mtpzj;
                            else
                                indexColors[vertexCounter + 1] = indexColor;


                            vertexCounter += 2;
                        }
                    }
                    for (int x = 0; x < sizeX; x++)
                    {
                        for (int y = 1; y < sizeY; y++)
                        {
                            lines[vertexCounter].X = points[x][y - 1].mtpzo;
                            lines[vertexCounter].Y = points[x][y - 1].mtpzp;

                            if (usingParameterArray)
                                indexColors[vertexCounter] = points[x][y - 1].mtpzj;
                            else
                                indexColors[vertexCounter] = indexColor;


                            lines[vertexCounter + 1].X = points[x][y].mtpzo;
                            lines[vertexCounter + 1].Y = points[x][y].mtpzp;
                            if (usingParameterArray)
                                indexColors[vertexCounter + 1] = points[x][y].mtpzj;
                            else
                                indexColors[vertexCounter + 1] = indexColor;

                            vertexCounter += 2;
                        }
                    }

                    // shape is still null on this path, so mudwd starts from a null shape.
                    // Whatever it leaves in builtShape is cast back, and anything that is not a
                    // jjkjo becomes null.
                    jjksk builtShape = shape;

                    // Create line strips.
                    mudwd(jjknk.mtsld, ref builtShape,   // Shape definition type.
                    lines,       // Vertezes colection.
                    true,        // Edges are enabled.
                    1,              // Edge thickness.
                    jjkmw.mtsiy,    // Edge indexColor.
                    1,              // Line width.
                    jjkmx.mtrbe,    // Line indexColor.
                    indexColor,     // Surface indexColor.
                    jjkna.mtskj,  // Build parameters. 
                    true,           // Reverse.
                    false,
                    indexColors,    // Colors of surface indexColor (usingParameterArray)
                    true);          // Is 3d shape creation? Then geometric math is used.

                    // The result of mudwd is the edge shape returned for this draw type.
                    shape = builtShape as jjkjo;
                }
            }

            // SURFACE.
            if (drawType == jjkmk.mtqbx ||
                    drawType == jjkmk.mtsia ||
                    drawType == jjkmk.mtsib)
            {
                // Surface shapes are one vertex per grid point. mtsia uses jjkkn vertices carrying
                // mtpzn; the others use jjkjt vertices carrying a color. A shape built here
                // replaces any edge shape assigned above.
                if (drawType == jjkmk.mtsia)
                {
                    // Create triangle list object.
                    shape = new jjkjo(this);
                    shape.mtqam = jjkjp.mtqbx;

                    // Row-major with y outer: point (x,y) lands at y*sizeX + x, so (2,1) in a grid
                    // 3 wide is vertex 5.
                    jjkkn[] vertexList = new jjkkn[sizeY * sizeX];

                    int vertexCounter = 0;
                    for (int y = 0; y < sizeY; y++)
                    {
                        for (int x = 0; x < sizeX; x++)
                        {
                            vertexList[vertexCounter].mtpzo = points[x][y].mtpzo;
                            vertexList[vertexCounter].mtpzp = points[x][y].mtpzp;
                            vertexList[vertexCounter].mtqsc = 1;
                            vertexList[vertexCounter].mtqrx = points[x][y].mtpzn;

                            vertexCounter++;
                        }
                    }

                    shape.mtqbn = vertexList;
                }
                else
                {
                    // The single surface color is used only when no per-point colors are taken.
                    int indexSurfaceColor = indexColor;

                    // Create triangle list object.
                    shape = new jjkjo(this);
                    shape.mtqam = jjkjp.mtqbx;

                    jjkjt[] vertexList = new jjkjt[sizeY * sizeX];

                    int vertexCounter = 0;
                    for (int y = 0; y < sizeY; y++)
                    {
                        for (int x = 0; x < sizeX; x++)
                        {
                            vertexList[vertexCounter].mtpzo = points[x][y].mtpzo;
                            vertexList[vertexCounter].mtpzp = points[x][y].mtpzp;
                            if (usingParameterArray)
                            {
                                vertexList[vertexCounter].mtpzj = points[x][y].mtpzj;
                            }
                            else
                            {
                                vertexList[vertexCounter].mtpzj = indexSurfaceColor;
                            }

                            vertexCounter++;
                        }
                    }

                    // mtqcv decides between storing the jjkjt list as is in mtqbi or passing it
                    // through mtqjx into mtqao; the trimming methods check mtqbi first, then
                    // mtqao.
                    if (mtqcv)
                        shape.mtqbi = vertexList;
                    else
                        shape.mtqao = mtqjx(vertexList);
                }
            }

            // Null when drawType is in neither the edge set nor the surface set.
            return shape;
        }

        /// <summary>
        /// Writes one int per grid point of an m by n grid into an existing vertex buffer. The
        /// values come from the jagged values array, oriented by d, or from values2 when values is
        /// null.
        /// </summary>
        public override void mueat(object graphicsObject, int[][] values, int m, int n, bool d, int[,] values2)
        {
            jjkjk vertexBuffer = graphicsObject as jjkjk;
            if (vertexBuffer == null)
                return;

            // The buffer's Tag has to hold a jjkjy; a Tag of another type makes this cast throw.
            jjkjy bufferInfo = (jjkjy)vertexBuffer.Tag;

            // Nothing is written when mtqrn is below m*n; a 3 by 4 grid needs at least 12.
            if (bufferInfo.mtqrn < (m * n))
                return;

            int totalLenght = bufferInfo.mtqrm;

            // Locks mtqrm bytes from the start of the buffer with no lock flags.
            using (DataStream dataStream = vertexBuffer.Lock(0, totalLenght, LockFlags.None))
            {
                int floatStride = jjkkn.mtqri;

                int color;
                // Writes start at byte 16 and advance by jjkkn.mtqri per point, with y outer and x
                // inner, so point (x,y) goes to 16 + (y*m + x)*stride; this matches the row order
                // mueas uses.
                int dataOffset = 16;

                for (int y = 0; y < n; y++)
                {
                    for (int x = 0; x < m; x++)
                    {
                        if (values != null)
                        {
                            // With d set values is read as values[x][y] (outer index x), otherwise
                            // as values[y][x]; values2 is always read as [x, y].
                            if (d)
                                color = values[x][y];
                            else
                                color = values[y][x];
                        }
                        else
                        {
                            color = values2[x, y];
                        }

                        // Seeking to an absolute offset for each point replaces only the four
                        // bytes of the int and leaves the rest of each vertex as it was.
                        dataStream.Seek(dataOffset, System.IO.SeekOrigin.Begin);
                        dataStream.Write(color);

                        dataOffset += floatStride;
                    }
                }

                // Unlock runs inside the using block, before the stream is disposed.
                vertexBuffer.Unlock();
            }
        }
    }
}
