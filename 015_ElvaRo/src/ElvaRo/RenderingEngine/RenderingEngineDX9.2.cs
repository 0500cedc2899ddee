/*
 * Hit-tests 3D series batches and builds smoothed vertex normals for them. Screen batches are
 * tested in 2D: each line segment is checked by moving the cursor into the segment's own frame,
 * and each triangle is checked with rbidy. Mesh batches are tested by casting a ray at each
 * triangle and keeping the nearest hit. Normal smoothing sums face cross products per vertex. The
 * non-indexed versions add into the shared array under a lock. The indexed versions give each
 * partition its own normal array, then sum and normalize those arrays per vertex in a second
 * parallel pass. Smaller helpers transform mesh vertices, flip normals, widen indices, queue
 * batches under a lock and compare a count against a grid size.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;

namespace ElvaRo.RenderingEngine
{
    internal partial class RenderingEngineDX9 : RenderingEngineBase
    {
        /// <summary>
        /// Returns true when (x, y) lies on any primitive of a Series3DScreenBatch, within a
        /// tolerance of one unit on every side. Any other series type, or a geometry type with no
        /// case below, gives false. Each case reads the vertex array chosen by the batch's rbekj
        /// value and by which arrays are non-null.
        /// </summary>
        public override bool rbrdl(I3DSeriesWithCollisionDetection series, float x, float y)
        {
            // Rejects a NaN x before any geometry is read.
            if (float.IsNaN(x)) return false;
            // The as cast gives null for any other series type, and that goes straight to the
            // final false.
            Series3DScreenBatch batch = series as Series3DScreenBatch;
            if (batch != null)
            {
                switch (batch.rbekj)
                {
                    // Separate segments: vertices are taken in pairs (0-1, 2-3, ...), so with an
                    // odd count the last vertex is ignored. rbekl is used when it has at least two
                    // entries, otherwise rbelf.
                    case ScreenGeometryType.rbelm:
                        {
                            ScreenVertex[] vertices = batch.rbekl;
                            if (vertices != null && vertices.Length > 1)
                            {
                                // Integer division drops a trailing unpaired vertex. For example,
                                // 5 vertices give 2 segments, covering indices 0 to 3.
                                int segmentCount = vertices.Length / 2;
                                SharpDX.Vector2 start, end, point;
                                float angle, halfWidth;

                                // rbejy is treated as the full thickness; half of it bounds the
                                // distance allowed across the segment.
                                halfWidth = (batch.rbejy * 0.5f);
                                for (int i = 0; i < (segmentCount * 2); i += 2)
                                {
                                    start.X = vertices[i].rbejo;
                                    start.Y = vertices[i].rbejp;
                                    end.X = vertices[i + 1].rbejo;
                                    end.Y = vertices[i + 1].rbejp;
                                    point.X = x;
                                    point.Y = y;
                                    // The value rbidw gives for this segment is used as a rotation
                                    // angle. The point is rotated by its negative, and the test
                                    // below then treats the segment as lying along +X from the
                                    // origin.
                                    angle = rbidw(start.X, start.Y, end.X, end.Y);
                                    // Translates both the segment end and the cursor so the
                                    // segment start sits at the origin; after this, end.Length()
                                    // is the segment length.
                                    end.X = end.X - start.X; end.Y = end.Y - start.Y; point.X = point.X - start.X; point.Y = point.Y - start.Y;
                                    point = SharpDX.Vector2.TransformCoordinate(point, SharpDX.Matrix.RotationZ(-angle));

                                    // Accepts points from 1 unit before the start to 1 unit past
                                    // the end, and within halfWidth + 1 of the axis. Example:
                                    // segment length 10, rbejy 4 (halfWidth 2), rotated point (5,
                                    // 2.5): 2.5 ≤ 3, so it is a hit; (11.5, 0) is not, since 11.5
                                    // > 11.
                                    if ((point.X >= -1.0f) && (point.X <= (end.Length() + 1.0f)) && (point.Y >= -halfWidth - 1.0f) && (point.Y <= halfWidth + 1.0f)) return true;
                                }
                            }
                            else
                            {
                                // Fallback when rbekl is null or has fewer than two vertices; the
                                // same pairwise test runs on rbelf.
                                ScreenVertexVarying[] varyingVertices = batch.rbelf;
                                if (varyingVertices != null && varyingVertices.Length > 1)
                                {
                                    int segmentCount = varyingVertices.Length / 2;
                                    SharpDX.Vector2 start, end, point;
                                    float angle, halfWidth;
                                    halfWidth = (batch.rbejy * 0.5f);
                                    for (int i = 0; i < (segmentCount * 2); i += 2)
                                    {
                                        start.X = varyingVertices[i].rbejo;
                                        start.Y = varyingVertices[i].rbejp;
                                        end.X = varyingVertices[i + 1].rbejo;
                                        end.Y = varyingVertices[i + 1].rbejp;
                                        point.X = x;
                                        point.Y = y;
                                        angle = rbidw(start.X, start.Y, end.X, end.Y);
                                        end.X = end.X - start.X; end.Y = end.Y - start.Y; point.X = point.X - start.X; point.Y = point.Y - start.Y;
                                        point = SharpDX.Vector2.TransformCoordinate(point, SharpDX.Matrix.RotationZ(-angle));

                                        if ((point.X >= -1.0f) && (point.X <= (end.Length() + 1.0f)) && (point.Y >= -halfWidth - 1.0f) && (point.Y <= halfWidth + 1.0f)) return true;
                                    }
                                }
                            }
                            // A miss in both arrays falls through to the false at the end of the
                            // method.
                            break;
                        }
                    // Connected segments: each vertex joins the one before it, so n vertices give
                    // n - 1 segments. The arrays are tried in order rbekl, rbelf, rbelg, and the
                    // first one with two or more vertices is used.
                    case ScreenGeometryType.rbeln:
                        {
                            ScreenVertex[] vertices = batch.rbekl;
                            if (vertices != null && vertices.Length > 1)
                            {
                                int vertexCount = vertices.Length;
                                SharpDX.Vector2 start, end, point;
                                float angle, halfWidth;

                                halfWidth = (batch.rbejy * 0.5f);
                                // Starting at 1 pairs each vertex with its predecessor. For
                                // example, 4 vertices test segments 0-1, 1-2 and 2-3.
                                for (int i = 1; i < vertexCount; i += 1)
                                {
                                    start.X = vertices[i - 1].rbejo;
                                    start.Y = vertices[i - 1].rbejp;
                                    end.X = vertices[i].rbejo;
                                    end.Y = vertices[i].rbejp;
                                    point.X = x;
                                    point.Y = y;
                                    angle = rbidw(start.X, start.Y, end.X, end.Y);
                                    end.X = end.X - start.X; end.Y = end.Y - start.Y; point.X = point.X - start.X; point.Y = point.Y - start.Y;
                                    point = SharpDX.Vector2.TransformCoordinate(point, SharpDX.Matrix.RotationZ(-angle));

                                    if ((point.X >= -1.0f) && (point.X <= (end.Length() + 1.0f)) && (point.Y >= -halfWidth - 1.0f) && (point.Y <= halfWidth + 1.0f)) return true;
                                }
                            }
                            else
                            {
                                ScreenVertexVarying[] varyingVertices = batch.rbelf;
                                if (varyingVertices != null && varyingVertices.Length > 1)
                                {
                                    int vertexCount = varyingVertices.Length;
                                    SharpDX.Vector2 start, end, point;
                                    float angle, halfWidth;
                                    halfWidth = (batch.rbejy * 0.5f);
                                    for (int i = 1; i < vertexCount; i += 1)
                                    {
                                        start.X = varyingVertices[i - 1].rbejo;
                                        start.Y = varyingVertices[i - 1].rbejp;
                                        end.X = varyingVertices[i].rbejo;
                                        end.Y = varyingVertices[i].rbejp;
                                        point.X = x;
                                        point.Y = y;
                                        angle = rbidw(start.X, start.Y, end.X, end.Y);
                                        end.X = end.X - start.X; end.Y = end.Y - start.Y; point.X = point.X - start.X; point.Y = point.Y - start.Y;
                                        point = SharpDX.Vector2.TransformCoordinate(point, SharpDX.Matrix.RotationZ(-angle));

                                        if ((point.X >= -1.0f) && (point.X <= (end.Length() + 1.0f)) && (point.Y >= -halfWidth - 1.0f) && (point.Y <= halfWidth + 1.0f)) return true;
                                    }
                                }
                                else
                                {
                                    // Reached only when neither rbekl nor rbelf has two vertices;
                                    // the rbelm case has no such third array to try.
                                    ScreenVertexVaryingArgb[] argbVertices = batch.rbelg;
                                    if (argbVertices != null && argbVertices.Length > 1)
                                    {
                                        int vertexCount = argbVertices.Length;
                                        SharpDX.Vector2 start, end, point;
                                        float angle, halfWidth;
                                        halfWidth = (batch.rbejy * 0.5f);
                                        for (int i = 1; i < vertexCount; i += 1)
                                        {
                                            start.X = argbVertices[i - 1].rbejo;
                                            start.Y = argbVertices[i - 1].rbejp;
                                            end.X = argbVertices[i].rbejo;
                                            end.Y = argbVertices[i].rbejp;
                                            point.X = x;
                                            point.Y = y;
                                            angle = rbidw(start.X, start.Y, end.X, end.Y);
                                            end.X = end.X - start.X; end.Y = end.Y - start.Y; point.X = point.X - start.X; point.Y = point.Y - start.Y;
                                            point = SharpDX.Vector2.TransformCoordinate(point, SharpDX.Matrix.RotationZ(-angle));

                                            if ((point.X >= -1.0f) && (point.X <= (end.Length() + 1.0f)) && (point.Y >= -halfWidth - 1.0f) && (point.Y <= halfWidth + 1.0f)) return true;
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    // Pairwise segments from rbeli. The RawVector2 values are assigned straight
                    // into Vector2 locals, and the containment test is the same as for rbelm.
                    case ScreenGeometryType.rbelo:
                        {
                            SharpDX.Mathematics.Interop.RawVector2[] points = batch.rbeli;
                            if (points != null && points.Length > 1)
                            {
                                int segmentCount = points.Length / 2;
                                SharpDX.Vector2 start, end, point;
                                float angle, halfWidth;
                                halfWidth = (batch.rbejy * 0.5f);
                                for (int i = 0; i < (segmentCount * 2); i += 2)
                                {
                                    start = points[i];
                                    end = points[i + 1];
                                    point.X = x;
                                    point.Y = y;
                                    angle = rbidw(start.X, start.Y, end.X, end.Y);
                                    end.X = end.X - start.X; end.Y = end.Y - start.Y; point.X = point.X - start.X; point.Y = point.Y - start.Y;
                                    point = SharpDX.Vector2.TransformCoordinate(point, SharpDX.Matrix.RotationZ(-angle));

                                    if ((point.X >= -1.0f) && (point.X <= (end.Length() + 1.0f)) && (point.Y >= -halfWidth - 1.0f) && (point.Y <= halfWidth + 1.0f)) return true;
                                }
                            }
                            break;
                        }
                    // Connected segments over rbeli, with the same predecessor pairing as rbeln.
                    case ScreenGeometryType.rbelp:
                        {
                            SharpDX.Mathematics.Interop.RawVector2[] points = batch.rbeli;
                            if (points != null && points.Length > 1)
                            {
                                int pointCount = points.Length;
                                SharpDX.Vector2 start, end, point;
                                float angle, halfWidth;
                                halfWidth = (batch.rbejy * 0.5f);
                                for (int i = 1; i < pointCount; i += 1)
                                {
                                    start = points[i - 1];
                                    end = points[i];
                                    point.X = x;
                                    point.Y = y;
                                    angle = rbidw(start.X, start.Y, end.X, end.Y);
                                    end.X = end.X - start.X; end.Y = end.Y - start.Y; point.X = point.X - start.X; point.Y = point.Y - start.Y;
                                    point = SharpDX.Vector2.TransformCoordinate(point, SharpDX.Matrix.RotationZ(-angle));

                                    if ((point.X >= -1.0f) && (point.X <= (end.Length() + 1.0f)) && (point.Y >= -halfWidth - 1.0f) && (point.Y <= halfWidth + 1.0f)) return true;
                                }
                            }
                            break;
                        }
                    // Filled triangles, read as consecutive groups of three vertices. For rbekl
                    // and rbelf, the cursor itself goes to rbidy with an extra 1.0f argument. For
                    // rbelg, the four corners of a 2-by-2 square around the cursor are tested
                    // instead, and any corner inside a triangle counts as a hit.
                    case ScreenGeometryType.rbelq:
                        {
                            ScreenVertex[] vertices = batch.rbekl;
                            // Needs at least one full triangle; otherwise rbelf, then rbelg, are
                            // tried.
                            if (vertices != null && vertices.Length >= 3)
                            {
                                SharpDX.Vector3 corner1, corner2, corner3;
                                // Z is fixed at 0 once, outside the loop; only X and Y change per
                                // triangle.
                                corner1.Z = 0.0f; corner2.Z = 0.0f; corner3.Z = 0.0f;
                                SharpDX.Vector3 cursor = new SharpDX.Vector3(x, y, (0.0f));
                                // The loop steps by three and reads up to i + 2, so each group has
                                // to be complete: the array length is expected to be a multiple of
                                // three.
                                for (int count = vertices.Length, i = 0; i < count; i += 3)
                                {
                                    corner1.X = vertices[i].rbejo;
                                    corner1.Y = vertices[i].rbejp;
                                    corner2.X = vertices[i + 1].rbejo;
                                    corner2.Y = vertices[i + 1].rbejp;
                                    corner3.X = vertices[i + 2].rbejo;
                                    corner3.Y = vertices[i + 2].rbejp;
                                    if (rbidy(corner1, corner2, corner3, cursor, 1.0f)) return true;
                                }
                            }
                            else
                            {
                                ScreenVertexVarying[] varyingVertices = batch.rbelf;
                                if (varyingVertices != null && varyingVertices.Length >= 3)
                                {
                                    SharpDX.Vector3 corner1, corner2, corner3;
                                    corner1.Z = 0.0f; corner2.Z = 0.0f; corner3.Z = 0.0f;
                                    SharpDX.Vector3 cursor = new SharpDX.Vector3(x, y, (0.0f));
                                    for (int count = varyingVertices.Length, i = 0; i < count; i += 3)
                                    {
                                        corner1.X = varyingVertices[i].rbejo;
                                        corner1.Y = varyingVertices[i].rbejp;
                                        corner2.X = varyingVertices[i + 1].rbejo;
                                        corner2.Y = varyingVertices[i + 1].rbejp;
                                        corner3.X = varyingVertices[i + 2].rbejo;
                                        corner3.Y = varyingVertices[i + 2].rbejp;
                                        if (rbidy(corner1, corner2, corner3, cursor, 1.0f)) return true;
                                    }
                                }
                                else
                                {
                                    ScreenVertexVaryingArgb[] argbVertices = batch.rbelg;
                                    if (argbVertices != null && argbVertices.Length >= 3)
                                    {
                                        SharpDX.Vector3 corner1, corner2, corner3;
                                        corner1.Z = 0.0f; corner2.Z = 0.0f; corner3.Z = 0.0f;
                                        // Corners at (x ± 1, y ± 1), computed once and reused for
                                        // every triangle.
                                        SharpDX.Vector3 bottomLeft = new SharpDX.Vector3((x - 1.0f), (y - 1.0f), (0.0f));
                                        SharpDX.Vector3 bottomRight = new SharpDX.Vector3((x + 1.0f), (y - 1.0f), (0.0f));
                                        SharpDX.Vector3 topRight = new SharpDX.Vector3((x + 1.0f), (y + 1.0f), (0.0f));
                                        SharpDX.Vector3 topLeft = new SharpDX.Vector3((x - 1.0f), (y + 1.0f), (0.0f));
                                        for (int count = argbVertices.Length, i = 0; i < count; i += 3)
                                        {
                                            corner1.X = argbVertices[i].rbejo;
                                            corner1.Y = argbVertices[i].rbejp;
                                            corner2.X = argbVertices[i + 1].rbejo;
                                            corner2.Y = argbVertices[i + 1].rbejp;
                                            corner3.X = argbVertices[i + 2].rbejo;
                                            corner3.Y = argbVertices[i + 2].rbejp;
                                            // Short-circuit OR: once one corner falls inside the
                                            // triangle, the later corners are not tested.
                                            if (rbidy(corner1, corner2, corner3, bottomLeft) ||
                                                rbidy(corner1, corner2, corner3, bottomRight) ||
                                                rbidy(corner1, corner2, corner3, topRight) ||
                                                rbidy(corner1, corner2, corner3, topLeft)) return true;
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    // rbelk vertices are read in consecutive groups of three, like the triangle
                    // case, and tested with the same four-corner square.
                    case ScreenGeometryType.rbelt:
                        {
                            ScreenFanVertex[] fanVertices = batch.rbelk;
                            if (fanVertices != null && fanVertices.Length >= 3)
                            {
                                SharpDX.Vector3 corner1, corner2, corner3;
                                corner1.Z = 0.0f; corner2.Z = 0.0f; corner3.Z = 0.0f;
                                SharpDX.Vector3 bottomLeft = new SharpDX.Vector3((x - 1.0f), (y - 1.0f), (0.0f));
                                SharpDX.Vector3 bottomRight = new SharpDX.Vector3((x + 1.0f), (y - 1.0f), (0.0f));
                                SharpDX.Vector3 topRight = new SharpDX.Vector3((x + 1.0f), (y + 1.0f), (0.0f));
                                SharpDX.Vector3 topLeft = new SharpDX.Vector3((x - 1.0f), (y + 1.0f), (0.0f));
                                for (int count = fanVertices.Length, i = 0; i < count; i += 3)
                                {
                                    corner1.X = fanVertices[i].rbejo;
                                    corner1.Y = fanVertices[i].rbejp;
                                    corner2.X = fanVertices[i + 1].rbejo;
                                    corner2.Y = fanVertices[i + 1].rbejp;
                                    corner3.X = fanVertices[i + 2].rbejo;
                                    corner3.Y = fanVertices[i + 2].rbejp;
                                    if (rbidy(corner1, corner2, corner3, bottomLeft) ||
                                        rbidy(corner1, corner2, corner3, bottomRight) ||
                                        rbidy(corner1, corner2, corner3, topRight) ||
                                        rbidy(corner1, corner2, corner3, topLeft)) return true;
                                }
                            }
                            break;
                        }
                }
            }

            // Reached when nothing matched, including non-screen series and geometry types without
            // a case.
            return false;
        }

        /// <summary>
        /// Casts the ray against the triangles of a Series3DMeshBatch and reports the nearest hit
        /// found. Distance is measured from ray.Position to the intersection point, and the method
        /// returns true when any triangle was hit. The x and y parameters are not read here.
        /// </summary>
        public override bool rbrdm(
            I3DSeriesWithCollisionDetection series,
            float x,
            float y,
            SharpDX.Ray ray,
            SharpDX.Vector3[] positions,
            SharpDX.Vector3[] alternatePositions,
            out float distance,
            out SharpDX.Vector3 intersection,
            bool stopAtFirstHit)
        {
            // MaxValue stands for "no hit yet"; any real hit distance is smaller, and the final
            // return relies on that.
            distance = float.MaxValue;

            Series3DMeshBatch meshBatch = series as Series3DMeshBatch;
            // intersection is left as NaN on all three axes when nothing is hit.
            intersection = new SharpDX.Vector3(float.NaN, float.NaN, float.NaN);

            // Both out parameters are already set, so a non-mesh series returns false with
            // distance MaxValue and a NaN intersection.
            if (meshBatch == null) return false;

            float hitDistance;
            SharpDX.Vector3[] vertices = null;
            // Positions come from the first usable source, in this order: positions, then
            // alternatePositions (each only if non-empty), then the rbejm fields of rbekn, then
            // those of rbekk. If all are null, no triangle is tested and the method returns false.
            if (positions != null && positions.Length > 0)
            {
                vertices = positions;
            }
            else if (alternatePositions != null && alternatePositions.Length > 0)
            {
                vertices = alternatePositions;
            }
            else if (meshBatch.rbekn != null)
            {
                // Copies out just the rbejm field of each element, so the intersection loop can
                // work on a plain Vector3 array.
                List<SharpDX.Vector3> vertexList = new List<SharpDX.Vector3>(meshBatch.rbekn.Length);
                var geometryArray = meshBatch.rbekn;
                for (var i = 0; i < geometryArray.Length; i++)
                {
                    vertexList.Add(geometryArray[i].rbejm);
                }

                vertices = vertexList.ToArray();
            }
            else if (meshBatch.rbekk != null)
            {
                List<SharpDX.Vector3> vertexList = new List<SharpDX.Vector3>(meshBatch.rbekk.Length);
                var geometryArray = meshBatch.rbekk;
                for (var i = 0; i < geometryArray.Length; i++)
                {
                    vertexList.Add(geometryArray[i].rbejm);
                }

                vertices = vertexList.ToArray();
            }

            if (vertices != null)
            {
                int elementCount;
                bool useIndices = false;
                // When rbekb or rbekc is present (rbekb wins if both are), triangles are read
                // through that index array, and elementCount is its length. Otherwise vertices are
                // taken three at a time in order.
                if (meshBatch.rbekb != null)
                {
                    elementCount = meshBatch.rbekb.Length;
                    useIndices = true;
                }
                else if (meshBatch.rbekc != null)
                {
                    elementCount = meshBatch.rbekc.Length;
                    useIndices = true;
                }
                else elementCount = vertices.Length;

                // The bound elementCount - 2 keeps triangleStart + 2 in range, so a trailing
                // incomplete group is skipped. With 8 elements, triangles start at 0 and 3, and
                // elements 6 and 7 are ignored.
                for (int triangleStart = 0; triangleStart < elementCount - 2; triangleStart += 3)
                {
                    // These defaults are the triangle's own positions, used when there is no index
                    // array.
                    uint index0 = (uint)(triangleStart + 0);
                    uint index1 = (uint)(triangleStart + 1);
                    uint index2 = (uint)(triangleStart + 2);

                    if (useIndices)
                    {
                        if (meshBatch.rbekb != null)
                        {
                            index0 = meshBatch.rbekb[triangleStart + 0];
                            index1 = meshBatch.rbekb[triangleStart + 1];
                            index2 = meshBatch.rbekb[triangleStart + 2];
                        }
                        else
                        {
                            index0 = meshBatch.rbekc[triangleStart + 0];
                            index1 = meshBatch.rbekc[triangleStart + 1];
                            index2 = meshBatch.rbekc[triangleStart + 2];
                        }
                    }

                    SharpDX.Vector3 hitPoint;
                    // Array elements are passed by ref; an index beyond the vertex array throws
                    // IndexOutOfRangeException here.
                    if (ray.Intersects(ref vertices[index0], ref vertices[index1], ref vertices[index2], out hitPoint))
                    {
                        hitDistance = SharpDX.Vector3.Distance(ray.Position, hitPoint);
                        // Keeps only the nearest hit; a farther later hit leaves distance and
                        // intersection unchanged.
                        if (hitDistance < distance) { distance = hitDistance; intersection = hitPoint; }
                        // With stopAtFirstHit, the first triangle hit in array order is reported,
                        // which need not be the nearest.
                        if (stopAtFirstHit) return true;
                    }
                }
            }
            // True only if at least one hit lowered distance below MaxValue.
            return distance < float.MaxValue;
        }

        /// <summary>
        /// True only for a Series3DMeshBatch whose rbekk array is set; any other series gives
        /// false.
        /// </summary>
        public override bool rbrdn(I3DSeriesWithCollisionDetection series)
        {
            return series as Series3DMeshBatch is { } meshBatch && meshBatch.rbekk != null;
        }

        /// <summary>
        /// True for a Series3DMeshBatch that has either index array. This is the same condition
        /// under which rbrdm reads triangles through indices.
        /// </summary>
        public override bool rbrdo(I3DSeriesWithCollisionDetection series)
        {
            return series as Series3DMeshBatch is { } meshBatch && (meshBatch.rbekb != null || meshBatch.rbekc != null);
        }

        /// <summary>
        /// Gives the mesh batch's own rbekj value. Any other object, null included, gets
        /// Series3DGeometryType.rbelm.
        /// </summary>
        public override Series3DGeometryType rbhpc(object series)
        {
            if (series is Series3DMeshBatch meshBatch)
            {
                return meshBatch.rbekj;
            }
            else
            {
                return Series3DGeometryType.rbelm;
            }
        }

        /// <summary>
        /// Puts the X coordinate of a screen batch's first vertex in firstX. float.MinValue doubles
        /// as the not-found marker, so the method returns false for non-screen series, for geometry
        /// types not listed, and when the chosen array is null or empty.
        /// </summary>
        public override bool rbrdp(I3DSeriesWithCollisionDetection series, out float firstX)
        {
            firstX = float.MinValue;
            Series3DScreenBatch batch = series as Series3DScreenBatch;
            if (batch == null) return false;
            // For rbelu, rbelm and rbeln, rbelf is checked before rbekl; this is the reverse of
            // the order rbrdl uses for rbelm.
            if (batch.rbekj == ScreenGeometryType.rbelu || batch.rbekj == ScreenGeometryType.rbelm || batch.rbekj == ScreenGeometryType.rbeln)
            {
                if (batch.rbelf != null && batch.rbelf.Length > 0) firstX = (batch.rbelf[0].rbejo);
                else if (batch.rbekl != null && batch.rbekl.Length > 0) firstX = (batch.rbekl[0].rbejo);
            }
            else if (batch.rbekj == ScreenGeometryType.rbelq)
            {
                // Triangle batches use the same rbelf-then-rbekl order; rbelg is not consulted
                // here.
                if (batch.rbelf != null && batch.rbelf.Length > 0) firstX = (batch.rbelf[0].rbejo);
                else if (batch.rbekl != null && batch.rbekl.Length > 0) firstX = (batch.rbekl[0].rbejo);
            }
            else if (batch.rbekj == ScreenGeometryType.rbelp)
            {
                // Both rbeli-based types read X straight from the first RawVector2 entry.
                if (batch.rbeli != null && batch.rbeli.Length > 0) firstX = (batch.rbeli[0].X);
            }
            else if (batch.rbekj == ScreenGeometryType.rbelo)
            {
                if (batch.rbeli != null && batch.rbeli.Length > 0) firstX = (batch.rbeli[0].X);
            }
            return firstX > float.MinValue;
        }

        /// <summary>
        /// Compares rbeqh with six per cell of a (columns - 1) by (rows - 1) grid, that is, two
        /// groups of three per cell. Example: columns 4, rows 3 gives 2 * 3 * 2 * 3 = 36. With
        /// columns or rows equal to 1, the requirement is 0.
        /// </summary>
        internal bool rbetx(int columns, int rows)
        {
            int requiredCount = (2 * (columns - 1) * (rows - 1) * 3);
            return rbeqh >= requiredCount;
        }

        internal void rbety(Series3DBatchBase batch)
        {
            // Adds the batch to rbend while holding the lock on rbepk. The lock only guards rbend
            // if every other use of rbend also locks rbepk.
            lock (rbepk) { rbend.Add(batch); }
        }

        #region Normal smoothing


        /// <summary>
        /// Adds a face normal from each non-indexed group of three vertices into rbejn. The
        /// receiving vertices are the ones at the positions given by those entries' rbejo fields,
        /// cast to int. Work runs per triangle with Parallel.For, so the adds are made under a lock
        /// on the array. rbejn is added to, not reset, and the sums are not normalized here.
        /// </summary>
        internal static void rbetz(Series3DBatchBase.SurfaceGridGeometry[] vertices, bool invert)
        {
            // Integer division ignores a trailing incomplete group: 10 entries give 3 triangles.
            var count = vertices.Length/3;
            // The sign is applied to each contribution as it is added, not to the final sum.
            var m_fMultiplier = invert ? -1.0f : 1.0f;
            Parallel.For(0, count, ParallelSettings.rbegm,
                (int i) =>
                {
                    SharpDX.Vector3 v1, v2, n;
                    int index;

                    var index0 = i * 3 + 0;
                    var index1 = i * 3 + 1;
                    var index2 = i * 3 + 2;

                    // The order matters. v2 is read from index1 first, so v1 can become the edge
                    // from index0 to index1. v2 is then reused for the edge from index0 to index2.
                    v2 = vertices[index1].rbejm;
                    v1 = vertices[index0].rbejm;

                    v1.X = v2.X - v1.X;
                    v1.Y = v2.Y - v1.Y;
                    v1.Z = v2.Z - v1.Z;
                    v2 = vertices[index2].rbejm;

                    v2.X = v2.X - vertices[index0].rbejm.X;
                    v2.Y = v2.Y - vertices[index0].rbejm.Y;
                    v2.Z = v2.Z - vertices[index0].rbejm.Z;

                    // Skips the triangle when either edge has a Y difference of negative infinity;
                    // such a triangle adds nothing to any vertex.
                    if (v1.Y != float.NegativeInfinity && v2.Y != float.NegativeInfinity)
                    {
                        // Cross product of the two edges; its direction follows the winding
                        // index0, index1, index2.
                        n.X = v1.Y * v2.Z - v1.Z * v2.Y;
                        n.Y = v1.Z * v2.X - v1.X * v2.Z;
                        n.Z = v1.X * v2.Y - v1.Y * v2.X;

                        // fLength is the squared magnitude, and the vector is scaled by -1 /
                        // fLength. For example, (0, 0, 2) gives fLength 4 and becomes (0, 0,
                        // -0.5). A zero cross product, from a degenerate triangle, is left as
                        // zero.
                        float fLength = n.X * n.X + n.Y * n.Y + n.Z * n.Z;
                        if (fLength != 0)
                        {
                            float invL = -1.0f / fLength;
                            n.X *= invL;
                            n.Y *= invL;
                            n.Z *= invL;
                        }

                        // Different triangles can name the same receiving vertex, so the three
                        // read-modify-write updates are serialized on the array instance.
                        lock (vertices)
                        {
                        // The receiving vertex is the one at the position this entry's rbejo
                        // gives, which need not be index0 itself.
                        index = (int)vertices[index0].rbejo; vertices[index].rbejn.X += (n.X * m_fMultiplier); vertices[index].rbejn.Y += (n.Y * m_fMultiplier); vertices[index].rbejn.Z += (n.Z * m_fMultiplier);
                        index = (int)vertices[index1].rbejo; vertices[index].rbejn.X += (n.X * m_fMultiplier); vertices[index].rbejn.Y += (n.Y * m_fMultiplier); vertices[index].rbejn.Z += (n.Z * m_fMultiplier);
                        index = (int)vertices[index2].rbejo; vertices[index].rbejn.X += (n.X * m_fMultiplier); vertices[index].rbejn.Y += (n.Y * m_fMultiplier); vertices[index].rbejn.Z += (n.Z * m_fMultiplier);
                        }
                    }
                });
        }

        /// <summary>
        /// Same accumulation as the overload above, for SurfaceGridGeometryVarying entries; rbejo
        /// again selects the receiving vertex, and the lock is on this array.
        /// </summary>
        internal static void rbetz(Series3DBatchBase.SurfaceGridGeometryVarying[] vertices, bool invert)
        {
            var count = vertices.Length/3;
            var m_fMultiplier = invert ? -1.0f : 1.0f;
            Parallel.For(0, count, ParallelSettings.rbegm,
                (int i) =>
                {
                    SharpDX.Vector3 v1, v2, n;
                    int index;

                    var index0 = i * 3 + 0;
                    var index1 = i * 3 + 1;
                    var index2 = i * 3 + 2;

                    v2 = vertices[index1].rbejm;
                    v1 = vertices[index0].rbejm;

                    v1.X = v2.X - v1.X;
                    v1.Y = v2.Y - v1.Y;
                    v1.Z = v2.Z - v1.Z;
                    v2 = vertices[index2].rbejm;

                    v2.X = v2.X - vertices[index0].rbejm.X;
                    v2.Y = v2.Y - vertices[index0].rbejm.Y;
                    v2.Z = v2.Z - vertices[index0].rbejm.Z;

                    if (v1.Y != float.NegativeInfinity && v2.Y != float.NegativeInfinity)
                    {
                        n.X = v1.Y * v2.Z - v1.Z * v2.Y;
                        n.Y = v1.Z * v2.X - v1.X * v2.Z;
                        n.Z = v1.X * v2.Y - v1.Y * v2.X;

                        float fLength = n.X * n.X + n.Y * n.Y + n.Z * n.Z;
                        if (fLength != 0)
                        {
                            float invL = -1.0f / fLength;
                            n.X *= invL;
                            n.Y *= invL;
                            n.Z *= invL;
                        }

                        lock (vertices)
                        {
                        index = (int)vertices[index0].rbejo; vertices[index].rbejn.X += (n.X * m_fMultiplier); vertices[index].rbejn.Y += (n.Y * m_fMultiplier); vertices[index].rbejn.Z += (n.Z * m_fMultiplier);
                        index = (int)vertices[index1].rbejo; vertices[index].rbejn.X += (n.X * m_fMultiplier); vertices[index].rbejn.Y += (n.Y * m_fMultiplier); vertices[index].rbejn.Z += (n.Z * m_fMultiplier);
                        index = (int)vertices[index2].rbejo; vertices[index].rbejn.X += (n.X * m_fMultiplier); vertices[index].rbejn.Y += (n.Y * m_fMultiplier); vertices[index].rbejn.Z += (n.Z * m_fMultiplier);
                        }
                    }
                });
        }

        /// <summary>
        /// Negates every vertex normal in place, component by component; applying it twice restores
        /// the original values.
        /// </summary>
        internal static void rbeua(Series3DBatchBase.SurfaceGridGeometry[] vertices)
        {
            int vertexCount = vertices.Length;
             for (int i = 0; i < vertexCount; i++)
            {
                vertices[i].rbejn.X *= -1;
                vertices[i].rbejn.Y *= -1;
                vertices[i].rbejn.Z *= -1;
            }
        }

        /// <summary>
        /// The same in-place negation for SurfaceGridGeometryVaryingArgb vertices.
        /// </summary>
        internal static void rbeua(Series3DBatchBase.SurfaceGridGeometryVaryingArgb[] vertices)
        {
            int vertexCount = vertices.Length;
             for (int i = 0; i < vertexCount; i++)
            {
                vertices[i].rbejn.X *= -1;
                vertices[i].rbejn.Y *= -1;
                vertices[i].rbejn.Z *= -1;
            }
        }

        /// <summary>
        /// Moves a mesh batch's vertex positions in place by modelTransform and then viewTransform.
        /// rbekl is used when present, and only its positions change. Otherwise the rbekk positions
        /// change too, and their rbejn normals are transformed by the model matrix alone and
        /// renormalized.
        /// </summary>
        private void rbeub(ref Series3DMeshBatch meshBatch, ref SharpDX.Matrix modelTransform, ref SharpDX.Matrix viewTransform)
        {
            // Does nothing when the batch is null or has neither array.
            if (meshBatch == null || (meshBatch.rbekl == null && meshBatch.rbekk == null)) return;

            // SharpDX uses row vectors, so model * view applies the model transform first.
            SharpDX.Matrix combined = modelTransform * viewTransform;
            if (meshBatch.rbekl != null)
            {
                for (int i = 0; i < meshBatch.rbekl.Length; i++)
                {
                    SharpDX.Vector3 position = meshBatch.rbekl[i].rbejm;
                    // Vector3.Transform yields a Vector4; the cast keeps X, Y and Z and drops W
                    // without dividing by it.
                    meshBatch.rbekl[i].rbejm = (SharpDX.Vector3)SharpDX.Vector3.Transform(position, combined);
                }
            }
            else
            {
                for (int i = 0; i < meshBatch.rbekk.Length; i++)
                {
                    SharpDX.Vector3 position = meshBatch.rbekk[i].rbejm;
                    meshBatch.rbekk[i].rbejm = (SharpDX.Vector3)SharpDX.Vector3.Transform(position, combined);
                    // TransformNormal ignores translation. Normals get only the model matrix,
                    // while positions also get the view matrix. Normalize removes any scaling the
                    // matrix adds.
                    SharpDX.Vector3 normal = SharpDX.Vector3.TransformNormal(meshBatch.rbekk[i].rbejn, modelTransform);
                    meshBatch.rbekk[i].rbejn = SharpDX.Vector3.Normalize(normal);
                }
            }
        }

        /// <summary>
        /// Copies each 16-bit index into a new 32-bit array of the same length; an empty input
        /// gives an empty array. rbeue takes uint[], which this produces from ushort data.
        /// </summary>
        internal static uint[] rbeuc(ushort[] indices)
        {
            int indexCount = indices.Length;
            uint[] result = new uint[indexCount];
             for (int i = 0; i < indexCount; i++)
            {
                result[i] = indices[i];
            }

            return result;
        }

                // Helper method for awaiting ManualResetEvent handles
        private static void rbeud(object handles)
        {
            // Blocks until every event in the array is set. Anything other than a
            // ManualResetEvent[] becomes null through the as cast, and WaitAll then throws
            // ArgumentNullException. WaitAll also accepts at most 64 handles.
            var events = handles as System.Threading.ManualResetEvent[];
            System.Threading.WaitHandle.WaitAll(events);
        }

        /// <summary>
        /// Indexed normal generation
        /// </summary>
        internal static void rbeue(Series3DBatchBase.SurfaceGridGeometryVaryingArgb[] vertices, uint[] indices, bool invert)
        {
            // Splits the triangles into partitions with rbidi, and each partition sums its face
            // normals into its own array of vertexCount entries. Those arrays are then added per
            // vertex, the invert sign is applied, and the result is normalized into rbejn. No two
            // partitions write the same array, so the first parallel pass needs no lock; the cost
            // is partitionCount × vertexCount vectors of memory.
            int vertexCount = vertices.Length;
            int indexCount = indices.Length;
            // Indices left over after division are ignored; for example, 14 indices give 4
            // triangles.
            int triangleCount = indexCount / 3;
            var m_fMultiplier = invert ? -1.0f : 1.0f;

            // Get partition table
            var partitionTable = rbidi(triangleCount, RenderingEngine.RenderingEngineBase.m_iCoreCount);

            // Each table entry's rbfbj is used as a triangle count. Only the first entry's rbihs
            // is read, as the start of the first range.
            int partitionCount = partitionTable.Length;
            var partitions = new xtxvz[partitionCount];

            // Ranges are laid end to end from this start. If rbihs is 0 and the rbfbj values are 3
            // and 2, partition 0 covers indices 0 to 8 and partition 1 covers 9 to 14.
            int startIndex = partitionTable[0].rbihs;


            for (int i = 0; i < partitionCount; i++)
            {
                // Every partition shares the same vertex and index arrays but gets a fresh zeroed
                // normal array, rbevv. rbevt counts indices, hence the * 3.
                partitions[i] = new xtxvz
                {
                    rbevq = vertices,
                    rbevr = indices,
                    rbevs = startIndex,
                    rbevt = partitionTable[i].rbfbj * 3,
                    rbevu = invert,
                    rbevv = new SharpDX.Vector3[vertexCount],
                };

                // startIndex advances by the index count just assigned, so the next partition
                // starts where this one ends.
                startIndex += partitions[i].rbevt;
            }

            // Parallel.For returns only after every iteration completes, so all partition sums are
            // finished before the summing pass below reads them.
            Parallel.For(0, partitionCount, (int i) =>
            {
                rbeuf(partitions[i]);
            });

            // Adds the partition arrays together and normalizes the sum into each vertex, one
            // vertex per iteration in parallel.
            Parallel.For(0, vertexCount, ParallelSettings.rbegm, (int i) =>
            {
                SharpDX.Vector3 sum = SharpDX.Vector3.Zero;
                for (int j = 0; j < partitionCount; j++)
                {
                    sum += partitions[j].rbevv[i];
                }
                // The sign is applied before normalizing, so invert reverses the final direction.
                // The per-triangle scaling in rbeuf only changes how much each face weighs in the
                // sum.
                SharpDX.Vector3 normal = SharpDX.Vector3.Normalize(sum * m_fMultiplier);
                // Only the normal components are written. Earlier rbejn contents are overwritten
                // rather than added to, unlike in rbetz.
                vertices[i].rbejn.X = normal.X; vertices[i].rbejn.Y = normal.Y; vertices[i].rbejn.Z = normal.Z;
            });
        }

        /// <summary>
        /// Walks its own slice of the index array in steps of three. Each triangle's scaled cross
        /// product is added to the normals of all three referenced vertices in the partition's
        /// private rbevv array. Index values are used directly as positions in both the vertex and
        /// normal arrays.
        /// </summary>
        private static void rbeuf(xtxvz partition)
        {
            int start = partition.rbevs;
            int end = partition.rbevs + partition.rbevt;

            SharpDX.Vector3 tempV, v1, v2, v3;
            float fLength;

            uint index1, index2, index3;
            var indices = partition.rbevr;

            var vertices = partition.rbevq;
            var normals = partition.rbevv;

            for (int i = start; i < end; i += 3)
            {
                index1 = indices[i + 0];
                index2 = indices[i + 1];
                index3 = indices[i + 2];

                // v3 and v2 are loaded first so v1 becomes the edge from index1 to index2. v3 is
                // then reused as the edge from index1 to index3.
                v3 = vertices[index2].rbejm;
                v2 = vertices[index1].rbejm;

                v1.X = v3.X - v2.X;
                v1.Y = v3.Y - v2.Y;
                v1.Z = v3.Z - v2.Z;
                v3 = vertices[index3].rbejm;

                v3.X = v3.X - vertices[index1].rbejm.X;
                v3.Y = v3.Y - vertices[index1].rbejm.Y;
                v3.Z = v3.Z - vertices[index1].rbejm.Z;

                // A triangle whose edge Y difference is negative infinity adds nothing.
                if (v1.Y != float.NegativeInfinity && v3.Y != float.NegativeInfinity)
                {
                    tempV.X = v1.Y * v3.Z - v1.Z * v3.Y;
                    tempV.Y = v1.Z * v3.X - v1.X * v3.Z;
                    tempV.Z = v1.X * v3.Y - v1.Y * v3.X;

                    // Scaling matches rbetz: multiply by -1 over the squared length, and leave a
                    // zero vector as it is.
                    fLength = tempV.X * tempV.X + tempV.Y * tempV.Y + tempV.Z * tempV.Z;
                    if (fLength != 0f)
                    {
                        float invL = -1.0f / fLength;
                        tempV.X *= invL;
                        tempV.Y *= invL;
                        tempV.Z *= invL;
                    }

                    // No lock is needed: this normal array belongs to this partition alone, and
                    // one thread runs this whole loop, even where several of its triangles share a
                    // vertex.
                    normals[index1].X += tempV.X; normals[index1].Y += tempV.Y; normals[index1].Z += tempV.Z;
                    normals[index2].X += tempV.X; normals[index2].Y += tempV.Y; normals[index2].Z += tempV.Z;
                    normals[index3].X += tempV.X; normals[index3].Y += tempV.Y; normals[index3].Z += tempV.Z;
                }
            }
        }

        /// <summary>
        /// Indexed normal generation
        /// </summary>
        internal static void rbeue(Series3DBatchBase.SurfaceGridGeometry[] vertices, uint[] indices, bool invert)
        {
            // Same partitioned scheme as the ARGB overload, with xtxwa partitions and rbeug as the
            // per-partition worker.
            int vertexCount = vertices.Length;
            int indexCount = indices.Length;
            int triangleCount = indexCount / 3;
            var m_fMultiplier = invert ? -1.0f : 1.0f;

            // Get partition table
            var partitionTable = rbidi(triangleCount, RenderingEngine.RenderingEngineBase.m_iCoreCount);

            int partitionCount = partitionTable.Length;
            var partitions = new xtxwa[partitionCount];

            int startIndex = partitionTable[0].rbihs;


            for (int i = 0; i < partitionCount; i++)
            {
                partitions[i] = new xtxwa
                {
                    rbevq = vertices,
                    rbevr = indices,
                    rbevs = startIndex,
                    rbevt = partitionTable[i].rbfbj * 3,
                    rbevu = invert,
                    rbevv = new SharpDX.Vector3[vertexCount],
                };

                startIndex += partitions[i].rbevt;
            }

            // All partitions finish before the per-vertex summing begins.
            Parallel.For(0, partitionCount, (int i) =>
            {
                rbeug(partitions[i]);
            });

            Parallel.For(0, vertexCount, ParallelSettings.rbegm, (int i) =>
            {
                SharpDX.Vector3 sum = SharpDX.Vector3.Zero;
                for (int j = 0; j < partitionCount; j++)
                {
                    sum += partitions[j].rbevv[i];
                }
                // A vertex no triangle referenced sums to zero before this normalization.
                SharpDX.Vector3 normal = SharpDX.Vector3.Normalize(sum * m_fMultiplier);
                vertices[i].rbejn.X = normal.X; vertices[i].rbejn.Y = normal.Y; vertices[i].rbejn.Z = normal.Z;
            });
        }

        /// <summary>
        /// Per-partition worker for SurfaceGridGeometry vertices. It takes the same steps as rbeuf
        /// and writes only into the partition's own rbevv.
        /// </summary>
        private static void rbeug(xtxwa partition)
        {
            int start = partition.rbevs;
            int end = partition.rbevs + partition.rbevt;

            SharpDX.Vector3 tempV, v1, v2, v3;
            float fLength;

            uint index1, index2, index3;
            var indices = partition.rbevr;

            var vertices = partition.rbevq;
            var normals = partition.rbevv;

            for (int i = start; i < end; i += 3)
            {
                index1 = indices[i + 0];
                index2 = indices[i + 1];
                index3 = indices[i + 2];

                v3 = vertices[index2].rbejm;
                v2 = vertices[index1].rbejm;

                v1.X = v3.X - v2.X;
                v1.Y = v3.Y - v2.Y;
                v1.Z = v3.Z - v2.Z;
                v3 = vertices[index3].rbejm;

                v3.X = v3.X - vertices[index1].rbejm.X;
                v3.Y = v3.Y - vertices[index1].rbejm.Y;
                v3.Z = v3.Z - vertices[index1].rbejm.Z;

                if (v1.Y != float.NegativeInfinity && v3.Y != float.NegativeInfinity)
                {
                    tempV.X = v1.Y * v3.Z - v1.Z * v3.Y;
                    tempV.Y = v1.Z * v3.X - v1.X * v3.Z;
                    tempV.Z = v1.X * v3.Y - v1.Y * v3.X;

                    fLength = tempV.X * tempV.X + tempV.Y * tempV.Y + tempV.Z * tempV.Z;
                    if (fLength != 0f)
                    {
                        float invL = -1.0f / fLength;
                        tempV.X *= invL;
                        tempV.Y *= invL;
                        tempV.Z *= invL;
                    }

                    normals[index1].X += tempV.X; normals[index1].Y += tempV.Y; normals[index1].Z += tempV.Z;
                    normals[index2].X += tempV.X; normals[index2].Y += tempV.Y; normals[index2].Z += tempV.Z;
                    normals[index3].X += tempV.X; normals[index3].Y += tempV.Y; normals[index3].Z += tempV.Z;
                }
            }
        }

        /// <summary>
        /// Indexed normal generation
        /// </summary>
        internal static void rbeue(Series3DBatchBase.SurfaceGridGeometryVarying[] vertices, uint[] indices, bool invert)
        {
            // Same scheme for SurfaceGridGeometryVarying vertices: xtxwb partitions, each handed
            // to rbeuh.
            int vertexCount = vertices.Length;
            int indexCount = indices.Length;
            int triangleCount = indexCount / 3;
            var m_fMultiplier = invert ? -1.0f : 1.0f;

            // Get partition table
            var partitionTable = rbidi(triangleCount, RenderingEngine.RenderingEngineBase.m_iCoreCount);

            int partitionCount = partitionTable.Length;
            var partitions = new xtxwb[partitionCount];

            // As in the other overloads, only the first table entry's rbihs is read; later starts
            // are running sums.
            int startIndex = partitionTable[0].rbihs;


            for (int i = 0; i < partitionCount; i++)
            {
                partitions[i] = new xtxwb
                {
                    rbevq = vertices,
                    rbevr = indices,
                    rbevs = startIndex,
                    rbevt = partitionTable[i].rbfbj * 3,
                    rbevu = invert,
                    rbevv = new SharpDX.Vector3[vertexCount],
                };

                startIndex += partitions[i].rbevt;
            }

            Parallel.For(0, partitionCount, (int i) =>
            {
                rbeuh(partitions[i]);
            });

            Parallel.For(0, vertexCount, ParallelSettings.rbegm, (int i) =>
            {
                SharpDX.Vector3 sum = SharpDX.Vector3.Zero;
                for (int j = 0; j < partitionCount; j++)
                {
                    sum += partitions[j].rbevv[i];
                }
                // Writes the sign-adjusted, normalized sum over the vertex's previous normal.
                SharpDX.Vector3 normal = SharpDX.Vector3.Normalize(sum * m_fMultiplier);
                vertices[i].rbejn.X = normal.X; vertices[i].rbejn.Y = normal.Y; vertices[i].rbejn.Z = normal.Z;
            });
        }
        #endregion
    }
}
