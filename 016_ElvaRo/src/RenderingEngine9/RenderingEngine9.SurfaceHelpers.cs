/*
 * Provides the Direct3D 9 engine's geometry helpers: ray picking against 3D draw data and surface
 * grids, per-vertex normal generation, flipping and rigid transforms of vertex arrays, and small
 * queries about draw-data contents. Picking methods test a ray against each triangle, either in
 * order with an optional early exit or in parallel under a shared SpinLock, and keep the nearest
 * hit. Normal generation comes in two forms. Non-indexed lists get one flat normal per triangle,
 * written straight into its three vertices. Indexed lists get smoothed per-vertex normals: chunks
 * of triangles accumulate into private per-task arrays, and a second parallel pass sums and
 * normalizes those arrays. That second pass must run only after every chunk has finished. All
 * vertex arrays are modified in place.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ElvaRo.RenderingEngine9
{
    internal partial class RenderingEngine9 : RenderingEngineBase
    {
        /// <summary>
        /// Tests the pick ray against every triangle of 3D draw data. It returns true when any
        /// triangle is hit, and distance is the nearest hit from the ray origin. intersectionPoint
        /// is the point of that nearest hit.
        /// </summary>
        public override bool IsPositionOverDrawData(DrawData drawData, float x, float y, Ray pickRay, Vector3[] aV3NormalTextured, Vector3[] aV3NormalNonTextured, out float distance, out Vector3 intersectionPoint, bool returnFirst)
        {
            // Sentinels for "no hit": distance stays at float.MaxValue and intersectionPoint stays
            // NaN unless some triangle is hit, and the final return tests only distance.
            distance = float.MaxValue;
            DrawData3DDirectX dd3DDX = drawData as DrawData3DDirectX;
            intersectionPoint = new Vector3(float.NaN, float.NaN, float.NaN);
            if (dd3DDX == null)
                return false;

            float fDistance = 0;

            Vector3[] aDDVerts = null;
            // Vertex source priority: caller-supplied textured positions, then caller-supplied
            // non-textured positions, then positions copied from the draw data's textured
            // vertices, then from its coloured vertices with normals; an empty caller array falls
            // through to the next source.
            if (aV3NormalTextured != null && 0 < aV3NormalTextured.Length)
                aDDVerts = aV3NormalTextured;
            else if (aV3NormalNonTextured != null && 0 < aV3NormalNonTextured.Length)
                aDDVerts = aV3NormalNonTextured;
            else if (dd3DDX.PositionNormalTextured != null)
            {
                // Only Position is copied, so the picking loop works on a plain Vector3 array
                // whatever the vertex format.
                List<Vector3> listV3 = new List<Vector3>();
                foreach (PositionNormalTextured norm in dd3DDX.PositionNormalTextured)
                    listV3.Add(norm.Position);

                aDDVerts = listV3.ToArray();
            }
            else if (dd3DDX.PrimitiveVerticesWithNormals != null)
            {
                List<Vector3> listV3 = new List<Vector3>();
                foreach (PositionNormalColored norm in dd3DDX.PrimitiveVerticesWithNormals)
                    listV3.Add(norm.Position);

                aDDVerts = listV3.ToArray();
            }

            if (aDDVerts != null)
            {
                // With 16-bit indices preferred over 32-bit, the triangle count comes from the
                // index array; without indices every three consecutive vertices form one triangle.
                int iIndicesCount = 0;
                bool bIndexed = false;
                if (dd3DDX.Indices16 != null)
                {
                    iIndicesCount = dd3DDX.Indices16.Length;
                    bIndexed = true;
                }
                else if (dd3DDX.Indices32 != null)
                {
                    iIndicesCount = dd3DDX.Indices32.Length;
                    bIndexed = true;
                }
                else
                {
                    iIndicesCount = aDDVerts.Length;
                }

                // The bound i < count - 2 drops a trailing partial triangle: with 8 indices, i
                // takes 0 and 3 only, and indices 6 and 7 are ignored.
                for (int i = 0; i < iIndicesCount - 2; i += 3)
                {
                    // For non-indexed data these sequential positions are the vertex indices
                    // themselves; they are overwritten below when an index buffer exists.
                    uint i1 = (uint) i;
                    uint i2 = i1 + 1;
                    uint i3 = i1 + 2;
                    if (bIndexed)
                    {
                        if (dd3DDX.Indices16 != null)
                        {
                            i1 = dd3DDX.Indices16[i];
                            i2 = dd3DDX.Indices16[i + 1];
                            i3 = dd3DDX.Indices16[i + 2];
                        }
                        else
                        {
                            i1 = dd3DDX.Indices32[i];
                            i2 = dd3DDX.Indices32[i + 1];
                            i3 = dd3DDX.Indices32[i + 2];
                        }
                    }

                    Vector3 hitPoint;
                    // SharpDX's ray-triangle test returns the hit point, and the distance is
                    // measured from the ray origin to that point.
                    if (pickRay.Intersects(ref aDDVerts[i1], ref aDDVerts[i2], ref aDDVerts[i3], out hitPoint))
                    {
                        fDistance = Vector3.Distance(pickRay.Position, hitPoint);
                        // Keeps only the closest hit seen so far, so the order of triangles does
                        // not affect the result when the whole list is scanned.
                        if (fDistance < distance)
                        {
                            distance = fDistance;
                            intersectionPoint = hitPoint;
                        }

                        // With returnFirst the scan stops at the first triangle hit in index
                        // order, so distance and intersectionPoint describe that hit, which need
                        // not be the nearest.
                        if (returnFirst)
                            return true;
                    }
                }
            }

            // True only when some hit was recorded, because any real distance is below
            // float.MaxValue.
            return distance < float.MaxValue;
        }
        public override bool DrawData3DContainsPrimitiveVerticesWithNormals(DrawData drawData)
        {
            // Null or any other draw-data type yields false instead of throwing.
            return drawData is DrawData3DDirectX && (drawData as DrawData3DDirectX).PrimitiveVerticesWithNormals != null;
        }
        public override bool IsDrawData3DIndexed(DrawData drawData)
        {
            DrawData3DDirectX dd3DDX = drawData as DrawData3DDirectX;
            // Either 16-bit or 32-bit indices count as indexed; a null or non-3D draw data counts
            // as not indexed.
            return dd3DDX != null && (dd3DDX.Indices16 != null || dd3DDX.Indices32 != null);
        }
        public override DrawDataType3D Get3DDDType(object drawData)
        {
            if (drawData is DrawData3DDirectX)
                return (drawData as DrawData3DDirectX).Type;
            // Anything that is not DirectX 3D draw data, including null, is reported as a line
            // list.
            return ElvaRo.RenderingDefinitions.DrawDataType3D.LineListPrimitives;
        }
        public override bool GetFirstXCoord(DrawData dd, out float xCoord)
        {
            // float.MinValue marks "not found"; a first vertex whose X is exactly float.MinValue
            // is therefore reported as not found too.
            xCoord = float.MinValue;
            DrawDataDirectX ddDx = dd as DrawDataDirectX;
            if (ddDx == null)
                return false;

            // Dots and both primitive line kinds read the fast vertex array first and fall back to
            // the ordinary primitive vertices when it is null or empty.
            if (ddDx.Type == DrawDataType.Dots || ddDx.Type == DrawDataType.LineListPrimitives || ddDx.Type == DrawDataType.LineStripPrimitives)
            {
                if (ddDx.FastPrimitiveVertices != null && 0 < ddDx.FastPrimitiveVertices.Length)
                    xCoord = ddDx.FastPrimitiveVertices[0].X;
                else if (ddDx.PrimitiveVertices != null && 0 < ddDx.PrimitiveVertices.Length)
                    xCoord = ddDx.PrimitiveVertices[0].X;
            }
            else if (ddDx.Type == DrawDataType.TriangleListPrimitives)
            {
                // Triangle lists use the same fast-then-ordinary order as the point and line kinds
                // above.
                if (ddDx.FastPrimitiveVertices != null && 0 < ddDx.FastPrimitiveVertices.Length)
                    xCoord = ddDx.FastPrimitiveVertices[0].X;
                else if (ddDx.PrimitiveVertices != null && 0 < ddDx.PrimitiveVertices.Length)
                    xCoord = ddDx.PrimitiveVertices[0].X;
            }
            else if (ddDx.Type == DrawDataType.LineStripDxLine)
            {
                // Both DirectX line kinds read only the line vertex array; other draw types leave
                // xCoord at the sentinel and return false.
                if (ddDx.DxLineVertices != null && 0 < ddDx.DxLineVertices.Length)
                {
                    xCoord = ddDx.DxLineVertices[0].X;
                }
            }
            else if (ddDx.Type == DrawDataType.LinesDxLine)
            {
                if (ddDx.DxLineVertices != null && 0 < ddDx.DxLineVertices.Length)
                {
                    xCoord = ddDx.DxLineVertices[0].X;
                }
            }

            // True only when one of the branches above found a non-empty array for the draw type.
            return xCoord > float.MinValue;
        }

        #region surface helper methods

        internal bool CheckSurfaceSizeForGPU(int gridSizeX, int gridSizeZ)
        {
            // A grid of gridSizeX by gridSizeZ vertices has (gridSizeX-1)*(gridSizeZ-1) cells,
            // each drawn as two triangles of three indices; 101 by 101 vertices needs 100*100*6 =
            // 60000 indices.
            int usedIndexCount = 2 * (gridSizeX - 1) * (gridSizeZ - 1) * 3;

            // The grid fits when that index count does not exceed the index buffer limit held in
            // m_iIndexBufferMaxSize.
            return m_iIndexBufferMaxSize >= usedIndexCount;
        }

        internal void AddVertexBufferToList(VertexBufferExt vertexBuffer)
        {
            // Adds under the list's lock object so concurrent callers are serialized while the
            // list is changed.
            lock (m_lockListDeviceVertexBuffers)
            {
                m_listDeviceVertexBuffers.Add(vertexBuffer);
            }
        }

        /// <summary>
        /// calculates normals for vertices which form a triangle list without indices.
        /// </summary>
        internal static void CalculateNormalsForNonIndexedTriangleList(PositionNormalColored[] vertices, bool oppositeDirection)
        {
            // Integer division drops up to two trailing vertices, which keep whatever normals they
            // already had.
            int iTriangleCount = vertices.Length / 3;
            float fDirection = oppositeDirection ? -1 : 1;

            // Each iteration reads and writes only its own three vertices, so the parallel loop
            // needs no locking.
            System.Threading.Tasks.Parallel.For(0, iTriangleCount, SM.DefaultParallelOptions, iLoop =>
            {
                Vector3 p1, p2, p3, normal, edgeVector1, edgeVector2;
                float fLength, fDivider;
                int iActual = iLoop * 3;
                p1 = vertices[iActual].Position;
                p2 = vertices[iActual + 1].Position;
                p3 = vertices[iActual + 2].Position;

                edgeVector1.X = p2.X - p1.X;
                edgeVector1.Y = p2.Y - p1.Y;
                edgeVector1.Z = p2.Z - p1.Z;

                edgeVector2.X = p3.X - p1.X;
                edgeVector2.Y = p3.Y - p1.Y;
                edgeVector2.Z = p3.Z - p1.Z;

                // Cross product of the two edges from p1. For p1=(0,0,0), p2=(1,0,0), p3=(0,1,0)
                // the edges are (1,0,0) and (0,1,0), giving (0,0,1).
                normal.X = edgeVector1.Y * edgeVector2.Z - edgeVector1.Z * edgeVector2.Y;
                normal.Y = edgeVector1.Z * edgeVector2.X - edgeVector1.X * edgeVector2.Z;
                normal.Z = edgeVector1.X * edgeVector2.Y - edgeVector1.Y * edgeVector2.X;

                fLength = (float)Math.Sqrt(normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z);
                if (fLength != 0.0f)
                {
                    // Dividing by the length gives a unit normal, and the leading minus sign
                    // reverses it. The example above yields (0,0,-1) normally and (0,0,1) when
                    // oppositeDirection is true.
                    fDivider = -fDirection / fLength;
                    normal.X *= fDivider;
                    normal.Y *= fDivider;
                    normal.Z *= fDivider;
                }
                else
                {
                    // A degenerate triangle has a zero cross product, so its vertices get a zero
                    // normal rather than a division by zero.
                    fDivider = 1.0f;
                    normal.X *= fDivider;
                    normal.Y *= fDivider;
                    normal.Z *= fDivider;
                }

                // All three vertices share the same flat normal, so adjacent triangles are not
                // smoothed.
                vertices[iActual + 2].Normal.X = vertices[iActual + 1].Normal.X = vertices[iActual].Normal.X = normal.X;
                vertices[iActual + 2].Normal.Y = vertices[iActual + 1].Normal.Y = vertices[iActual].Normal.Y = normal.Y;
                vertices[iActual + 2].Normal.Z = vertices[iActual + 1].Normal.Z = vertices[iActual].Normal.Z = normal.Z;
            });
        }

        /// <summary>
        /// calculates normals for vertices which form a triangle list without indices.
        /// </summary>
        internal static void CalculateNormalsForNonIndexedTriangleList(PositionNormalValue[] vertices, bool oppositeDirection)
        {
            // Same flat-normal computation for value vertices; trailing vertices beyond a multiple
            // of three are left unchanged.
            int iTriangleCount = vertices.Length / 3;
            float fDirection = oppositeDirection ? -1 : 1;

            // Triangles write disjoint vertex ranges, so the parallel iterations do not interfere.
            System.Threading.Tasks.Parallel.For(0, iTriangleCount, SM.DefaultParallelOptions, iLoop =>
            {
                Vector3 p1, p2, p3, normal, edgeVector1, edgeVector2;
                float fLength, fDivider;
                int iActual = iLoop * 3;
                p1 = vertices[iActual].Position;
                p2 = vertices[iActual + 1].Position;
                p3 = vertices[iActual + 2].Position;

                edgeVector1.X = p2.X - p1.X;
                edgeVector1.Y = p2.Y - p1.Y;
                edgeVector1.Z = p2.Z - p1.Z;

                edgeVector2.X = p3.X - p1.X;
                edgeVector2.Y = p3.Y - p1.Y;
                edgeVector2.Z = p3.Z - p1.Z;

                normal.X = edgeVector1.Y * edgeVector2.Z - edgeVector1.Z * edgeVector2.Y;
                normal.Y = edgeVector1.Z * edgeVector2.X - edgeVector1.X * edgeVector2.Z;
                normal.Z = edgeVector1.X * edgeVector2.Y - edgeVector1.Y * edgeVector2.X;

                fLength = (float)Math.Sqrt(normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z);
                if (fLength != 0.0f)
                {
                    // Same sign rule as the coloured overload: the normal is the negated unit
                    // cross product unless oppositeDirection is set.
                    fDivider = -fDirection / fLength;
                    normal.X *= fDivider;
                    normal.Y *= fDivider;
                    normal.Z *= fDivider;
                }
                else
                {
                    // Zero-area triangles keep a zero normal.
                    fDivider = 1.0f;
                    normal.X *= fDivider;
                    normal.Y *= fDivider;
                    normal.Z *= fDivider;
                }

                vertices[iActual + 2].Normal.X = vertices[iActual + 1].Normal.X = vertices[iActual].Normal.X = normal.X;
                vertices[iActual + 2].Normal.Y = vertices[iActual + 1].Normal.Y = vertices[iActual].Normal.Y = normal.Y;
                vertices[iActual + 2].Normal.Z = vertices[iActual + 1].Normal.Z = vertices[iActual].Normal.Z = normal.Z;
            });
        }

        internal static void FlipNormals(PositionNormalColored[] vertices)
        {
            // Negates every normal in place, reversing the facing of the whole array without
            // touching positions.
            int iVertexCount = vertices.Length;
            for (int i = 0; i < iVertexCount; i++)
            {
                vertices[i].Normal *= -1;
            }
        }

        internal static void FlipNormals(PositionNormalTextured[] vertices)
        {
            // Same in-place negation for textured vertices.
            int iVertexCount = vertices.Length;

            for (int i = 0; i < iVertexCount; i++)
                vertices[i].Normal *= -1;
        }

        private void ApplyTransform(ref DrawData3DDirectX dd, ref Matrix mR, ref Matrix mT)
        {
            // Nothing to do for null draw data or when it has neither vertex array.
            if (dd == null || dd.PrimitiveVertices == null && dd.PrimitiveVerticesWithNormals == null)
                return;

            // With SharpDX's row-vector convention, mR * mT rotates first and then translates each
            // position.
            Matrix mRT = mR * mT;

            // The else-if means only one array is transformed: when PrimitiveVertices exists, any
            // vertices with normals are left untouched.
            if (dd.PrimitiveVertices != null)
            {
                for (int j = 0; j < dd.PrimitiveVertices.Length; j++)
                {
                    Vector3 v3 = dd.PrimitiveVertices[j].Position;
                    // Vector3.Transform yields a four-component result; the cast keeps X, Y and Z
                    // and does not divide by W.
                    dd.PrimitiveVertices[j].Position = (Vector3)Vector3.Transform(v3, mRT);
                }

            }
            else if (dd.PrimitiveVerticesWithNormals != null)
            {
                for (int j = 0; j < dd.PrimitiveVerticesWithNormals.Length; j++)
                {
                    Vector3 v3 = dd.PrimitiveVerticesWithNormals[j].Position;
                    dd.PrimitiveVerticesWithNormals[j].Position = (Vector3)Vector3.Transform(v3, mRT);
                    // Normals use mR only, so the translation in mT never shifts them.
                    RawVector4 n4 = Vector3.Transform(dd.PrimitiveVerticesWithNormals[j].Normal, mR);
                    // Renormalizing keeps the normal at unit length after the rotation matrix is
                    // applied.
                    dd.PrimitiveVerticesWithNormals[j].Normal = Vector3.Normalize(new Vector3(n4.X, n4.Y, n4.Z));
                }

            }
        }

        internal static uint[] ConvertIndices16To32(UInt16[] indices)
        {
            // Widens each 16-bit index into a new 32-bit array of the same length; the source
            // array is not modified.
            int iCount = indices.Length;
            uint[] indices32 = new uint[iCount];

            for (int i = 0; i < iCount; i++)
            {
                indices32[i] = indices[i];
            }

            return indices32;
        }

        private static void QuitPoolThread(object o)
        {
            ManualResetEvent[] mres = o as ManualResetEvent[];
            // Blocks the calling thread until every event in the array is set. WaitHandle.WaitAll
            // accepts at most 64 handles and throws on a null array.
            WaitHandle.WaitAll(mres);
        }

        internal static void CalculateAvgNormalsForIndexedTriangleList(PositionNormalTextured[] vertices, uint[] indices, bool oppositeDirection)
        {
            int iVertexCount = vertices.Length;
            int iIndexCount = indices.Length;
            int iTriangleCount = iIndexCount / 3;
            // oppositeDirection only affects the final normalization below; the per-chunk sums
            // always use the same sign.
            float fDirection = oppositeDirection ? -1 : 1;

            // Splits the triangle count into chunks for the worker tasks; the
            // ArrayProcessThreadInfo entries supply the chunk sizes.
            ArrayProcessThreadInfo[] aApti = DivideArrayForThreads(iIndexCount / 3, m_iCoreCount);
            int iTaskCount = aApti.Length;
            ThreadParamsAvgNormalsForIndexedTriangleListTextured[] aThreadParams = new ThreadParamsAvgNormalsForIndexedTriangleListTextured[iTaskCount];

            // Only the first chunk's StartIndex is read. Each later start is the previous start
            // plus Count*3 indices. Starting at 0 with counts 3, 3, 2, that gives starts 0, 9 and
            // 18.
            int iStart = aApti[0].StartIndex;
            for (int i = 0; i < iTaskCount; i++)
            {
                ThreadParamsAvgNormalsForIndexedTriangleListTextured tp = default(ThreadParamsAvgNormalsForIndexedTriangleListTextured);
                tp.verts = vertices;
                tp.indices = indices;
                tp.startIndex = iStart;
                tp.countToProcess = aApti[i].Count * 3;
                tp.oppositeDirection = oppositeDirection;
                // Every task gets its own zeroed normal array covering all vertices. A vertex
                // shared by triangles in different chunks can therefore be summed without locks,
                // at the cost of taskCount by vertexCount vectors.
                tp.normals = new Vector3[iVertexCount];
                aThreadParams[i] = tp;

                iStart += tp.countToProcess;
            }

            // First pass: each task accumulates its chunk's face normals; Parallel.For returns
            // only after all tasks finish, which the summing pass relies on.
            System.Threading.Tasks.Parallel.For(0, iTaskCount, i =>
            {
                ThreadProcAvgNormalsForIndexedTriangleListPositionNormalTextured(aThreadParams[i]);
            });
            // Second pass: for each vertex, adds the contributions from all task arrays, then
            // normalizes and applies the direction sign.
            System.Threading.Tasks.Parallel.For(0, iVertexCount, SM.DefaultParallelOptions, i =>
            {
                Vector3 normal;
                normal.X = 0;
                normal.Y = 0;
                normal.Z = 0;
                for (int k = 0; k < iTaskCount; k++)
                {
                    normal.X += aThreadParams[k].normals[i].X;
                    normal.Y += aThreadParams[k].normals[i].Y;
                    normal.Z += aThreadParams[k].normals[i].Z;
                }

                float fDiv = (float)Math.Sqrt(normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z);
                // A vertex used by no triangle, or whose contributions cancel out, keeps its
                // existing normal.
                if (fDiv != 0.0f)
                {
                    float fMul = fDirection / fDiv;
                    vertices[i].Normal.X = fMul * normal.X;
                    vertices[i].Normal.Y = fMul * normal.Y;
                    vertices[i].Normal.Z = fMul * normal.Z;
                }
            });
        }

        private static void ThreadProcAvgNormalsForIndexedTriangleListPositionNormalTextured(ThreadParamsAvgNormalsForIndexedTriangleListTextured tp)
        {
            // Walks indices from startIndex up to startIndex + countToProcess, three per triangle,
            // adding into this task's private normals array only.
            int iIndex = tp.startIndex;
            int iIndexUpper = iIndex + tp.countToProcess;
            int iTriangleCount = tp.indices.Length / 3;
            Vector3 normal, edgeVector1, edgeVector2, xyz;
            float fLength, fDivider;
            uint[] aIndices = tp.indices;
            bool bOpposite = tp.oppositeDirection;
            uint iIndex1, iIndex2, iIndex3;
            PositionNormalTextured[] verts = tp.verts;
            int iVertexCount = verts.Length;
            Vector3[] aNormals = tp.normals;
            for (; iIndex < iIndexUpper; iIndex += 3)
            {
                iIndex1 = aIndices[iIndex];
                iIndex2 = aIndices[iIndex + 1];
                iIndex3 = aIndices[iIndex + 2];

                // Edge vectors run from the first vertex of the triangle to the second and to the
                // third.
                xyz = verts[iIndex2].Position;

                xyz.X -= verts[iIndex1].Position.X;
                xyz.Y -= verts[iIndex1].Position.Y;
                xyz.Z -= verts[iIndex1].Position.Z;
                edgeVector1 = xyz;

                xyz = verts[iIndex3].Position;
                xyz.X -= verts[iIndex1].Position.X;
                xyz.Y -= verts[iIndex1].Position.Y;
                xyz.Z -= verts[iIndex1].Position.Z;
                edgeVector2 = xyz;

                // When the second or third vertex has Y of negative infinity and the first is
                // finite, the edge Y is negative infinity and the triangle adds nothing to any
                // vertex.
                if (edgeVector1.Y == float.NegativeInfinity || edgeVector2.Y == float.NegativeInfinity)
                {
                    continue;
                }

                normal.X = edgeVector1.Y * edgeVector2.Z - edgeVector1.Z * edgeVector2.Y;
                normal.Y = edgeVector1.Z * edgeVector2.X - edgeVector1.X * edgeVector2.Z;
                normal.Z = edgeVector1.X * edgeVector2.Y - edgeVector1.Y * edgeVector2.X;

                // fLength holds the squared length, not the length, so the division below scales
                // by 1/|n|^2.
                fLength = normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z;
                if (fLength != 0.0f)
                {
                    // The contribution has magnitude 1/|n|, so larger triangles weigh less. Legs
                    // of 1 give cross (0,0,1) and contribution (0,0,-1); legs of 2 give (0,0,4),
                    // squared length 16, contribution (0,0,-0.25).
                    fDivider = -1.0f / fLength;
                    normal.X *= fDivider;
                    normal.Y *= fDivider;
                    normal.Z *= fDivider;
                }

                // The same face contribution is added to all three corners; sums from the other
                // chunks are combined later by the caller.
                aNormals[iIndex1].X += normal.X;
                aNormals[iIndex1].Y += normal.Y;
                aNormals[iIndex1].Z += normal.Z;

                aNormals[iIndex2].X += normal.X;
                aNormals[iIndex2].Y += normal.Y;
                aNormals[iIndex2].Z += normal.Z;

                aNormals[iIndex3].X += normal.X;
                aNormals[iIndex3].Y += normal.Y;
                aNormals[iIndex3].Z += normal.Z;
            }
        }

        internal static void CalculateAvgNormalsForIndexedTriangleList(PositionNormalColored[] vertices, uint[] indices, bool oppositeDirection)
        {
            int iVertexCount = vertices.Length;
            int iIndexCount = indices.Length;
            int iTriangleCount = iIndexCount / 3;
            float fDirection = oppositeDirection ? -1 : 1;

            // Same chunked scheme as the textured overload, now over coloured vertices.
            ArrayProcessThreadInfo[] aApti = DivideArrayForThreads(iIndexCount / 3, m_iCoreCount);
            int iTaskCount = aApti.Length;
            ThreadParamsAvgNormalsForIndexedTriangleList[] aThreadParams = new ThreadParamsAvgNormalsForIndexedTriangleList[iTaskCount];

            int iStart = aApti[0].StartIndex;
            for (int i = 0; i < iTaskCount; i++)
            {
                ThreadParamsAvgNormalsForIndexedTriangleList tp = default(ThreadParamsAvgNormalsForIndexedTriangleList);
                tp.verts = vertices;
                tp.indices = indices;
                tp.startIndex = iStart;
                tp.countToProcess = aApti[i].Count * 3;
                tp.oppositeDirection = oppositeDirection;
                // Private per-task normal arrays avoid write races when chunks share vertices.
                tp.normals = new Vector3[iVertexCount];
                aThreadParams[i] = tp;

                iStart += tp.countToProcess;
            }


            // Must finish before summing; Parallel.For blocks until every chunk is done.
            System.Threading.Tasks.Parallel.For(0, iTaskCount, i =>
            {
                ThreadProcAvgNormalsForIndexedTriangleListPositionNormalColored(aThreadParams[i]);
            });
            // Sums each vertex's contributions over all tasks, then normalizes and applies the
            // direction sign.
            System.Threading.Tasks.Parallel.For(0, iVertexCount, SM.DefaultParallelOptions, i =>
            {
                Vector3 normal;
                normal.X = 0;
                normal.Y = 0;
                normal.Z = 0;
                for (int k = 0; k < iTaskCount; k++)
                {
                    normal.X += aThreadParams[k].normals[i].X;
                    normal.Y += aThreadParams[k].normals[i].Y;
                    normal.Z += aThreadParams[k].normals[i].Z;
                }

                float fDiv = (float)Math.Sqrt(normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z);
                // Zero sums leave the vertex's previous normal in place.
                if (fDiv != 0.0f)
                {
                    float fMul = fDirection / fDiv;
                    vertices[i].Normal.X = fMul * normal.X;
                    vertices[i].Normal.Y = fMul * normal.Y;
                    vertices[i].Normal.Z = fMul * normal.Z;
                }
            });
        }

        internal static void CalculateAvgNormalsForIndexedTriangleList(PositionNormalValue[] vertices, uint[] indices, bool oppositeDirection)
        {
            int iVertexCount = vertices.Length;
            int iIndexCount = indices.Length;
            int iTriangleCount = iIndexCount / 3;
            float fDirection = oppositeDirection ? -1 : 1;

            // Value vertices use the same triangle-chunk division and per-chunk start arithmetic
            // as the other overloads.
            ArrayProcessThreadInfo[] aApti = DivideArrayForThreads(iIndexCount / 3, m_iCoreCount);
            int iTaskCount = aApti.Length;
            ThreadParamsAvgNormalsValueForIndexedTriangleList[] aThreadParams = new ThreadParamsAvgNormalsValueForIndexedTriangleList[iTaskCount];

            int iStart = aApti[0].StartIndex;
            for (int i = 0; i < iTaskCount; i++)
            {
                ThreadParamsAvgNormalsValueForIndexedTriangleList tp = default(ThreadParamsAvgNormalsValueForIndexedTriangleList);
                tp.verts = vertices;
                tp.indices = indices;
                tp.startIndex = iStart;
                tp.countToProcess = aApti[i].Count * 3;
                tp.oppositeDirection = oppositeDirection;
                // One accumulation array per task, each with one entry per vertex.
                tp.normals = new Vector3[iVertexCount];
                aThreadParams[i] = tp;

                iStart += tp.countToProcess;
            }

            System.Threading.Tasks.Parallel.For(0, iTaskCount, i =>
            {
                ThreadProcAvgNormalsValueForIndexedTriangleListPositionNormalColored(aThreadParams[i]);
            });
            // Combines the per-task sums and writes a unit normal, flipped when oppositeDirection
            // is set.
            System.Threading.Tasks.Parallel.For(0, iVertexCount, SM.DefaultParallelOptions, i =>
            {
                Vector3 normal;
                normal.X = 0;
                normal.Y = 0;
                normal.Z = 0;
                for (int k = 0; k < iTaskCount; k++)
                {
                    normal.X += aThreadParams[k].normals[i].X;
                    normal.Y += aThreadParams[k].normals[i].Y;
                    normal.Z += aThreadParams[k].normals[i].Z;
                }

                float fDiv = (float)Math.Sqrt(normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z);
                if (fDiv != 0.0f)
                {
                    float fMul = fDirection / fDiv;
                    vertices[i].Normal.X = fMul * normal.X;
                    vertices[i].Normal.Y = fMul * normal.Y;
                    vertices[i].Normal.Z = fMul * normal.Z;
                }
            });
        }

        private static void ThreadProcAvgNormalsForIndexedTriangleListPositionNormalColored(ThreadParamsAvgNormalsForIndexedTriangleList tp)
        {
            int iIndex = tp.startIndex;
            int iIndexUpper = iIndex + tp.countToProcess;
            int iTriangleCount = tp.indices.Length / 3;
            Vector3 normal, edgeVector1, edgeVector2, xyz;
            float fLength, fDivider;
            uint[] aIndices = tp.indices;
            bool bOpposite = tp.oppositeDirection;
            uint iIndex1, iIndex2, iIndex3;
            PositionNormalColored[] verts = tp.verts;
            int iVertexCount = verts.Length;
            Vector3[] aNormals = tp.normals;
            // Processes this chunk's triangles, three indices per step, into the task's own
            // normals array.
            for (; iIndex < iIndexUpper; iIndex += 3)
            {
                iIndex1 = aIndices[iIndex];
                iIndex2 = aIndices[iIndex + 1];
                iIndex3 = aIndices[iIndex + 2];

                xyz = verts[iIndex2].Position;

                xyz.X -= verts[iIndex1].Position.X;
                xyz.Y -= verts[iIndex1].Position.Y;
                xyz.Z -= verts[iIndex1].Position.Z;
                edgeVector1 = xyz;

                xyz = verts[iIndex3].Position;
                xyz.X -= verts[iIndex1].Position.X;
                xyz.Y -= verts[iIndex1].Position.Y;
                xyz.Z -= verts[iIndex1].Position.Z;
                edgeVector2 = xyz;

                // Triangles whose second or third vertex has Y of negative infinity, with a finite
                // first vertex, are skipped.
                if (edgeVector1.Y == float.NegativeInfinity || edgeVector2.Y == float.NegativeInfinity)
                {
                    continue;
                }

                normal.X = edgeVector1.Y * edgeVector2.Z - edgeVector1.Z * edgeVector2.Y;
                normal.Y = edgeVector1.Z * edgeVector2.X - edgeVector1.X * edgeVector2.Z;
                normal.Z = edgeVector1.X * edgeVector2.Y - edgeVector1.Y * edgeVector2.X;

                // Squared length again, so each face adds a vector of magnitude 1/|cross| with the
                // negated direction.
                fLength = normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z;
                if (fLength != 0.0f)
                {
                    fDivider = -1.0f / fLength;
                    normal.X *= fDivider;
                    normal.Y *= fDivider;
                    normal.Z *= fDivider;
                }

                // Each corner of the triangle receives the same face contribution.
                aNormals[iIndex1].X += normal.X;
                aNormals[iIndex1].Y += normal.Y;
                aNormals[iIndex1].Z += normal.Z;

                aNormals[iIndex2].X += normal.X;
                aNormals[iIndex2].Y += normal.Y;
                aNormals[iIndex2].Z += normal.Z;

                aNormals[iIndex3].X += normal.X;
                aNormals[iIndex3].Y += normal.Y;
                aNormals[iIndex3].Z += normal.Z;
            }
        }

        private static void ThreadProcAvgNormalsValueForIndexedTriangleListPositionNormalColored(ThreadParamsAvgNormalsValueForIndexedTriangleList tp)
        {
            int iIndex = tp.startIndex;
            int iIndexUpper = iIndex + tp.countToProcess;
            int iTriangleCount = tp.indices.Length / 3;
            Vector3 normal, edgeVector1, edgeVector2, xyz;
            float fLength, fDivider;
            uint[] aIndices = tp.indices;
            bool bOpposite = tp.oppositeDirection;
            uint iIndex1, iIndex2, iIndex3;
            PositionNormalValue[] verts = tp.verts;
            int iVertexCount = verts.Length;
            Vector3[] aNormals = tp.normals;
            for (; iIndex < iIndexUpper; iIndex += 3)
            {
                iIndex1 = aIndices[iIndex];
                iIndex2 = aIndices[iIndex + 1];
                iIndex3 = aIndices[iIndex + 2];

                xyz = verts[iIndex2].Position;

                xyz.X -= verts[iIndex1].Position.X;
                xyz.Y -= verts[iIndex1].Position.Y;
                xyz.Z -= verts[iIndex1].Position.Z;
                edgeVector1 = xyz;

                xyz = verts[iIndex3].Position;
                xyz.X -= verts[iIndex1].Position.X;
                xyz.Y -= verts[iIndex1].Position.Y;
                xyz.Z -= verts[iIndex1].Position.Z;
                edgeVector2 = xyz;

                // Same negative-infinity skip as the other accumulation routines, here for value
                // vertices.
                if (edgeVector1.Y == float.NegativeInfinity || edgeVector2.Y == float.NegativeInfinity)
                {
                    continue;
                }

                normal.X = edgeVector1.Y * edgeVector2.Z - edgeVector1.Z * edgeVector2.Y;
                normal.Y = edgeVector1.Z * edgeVector2.X - edgeVector1.X * edgeVector2.Z;
                normal.Z = edgeVector1.X * edgeVector2.Y - edgeVector1.Y * edgeVector2.X;

                // Scaling by -1/|n|^2 gives the same weighting and sign as the coloured and
                // textured routines.
                fLength = normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z;
                if (fLength != 0.0f)
                {
                    fDivider = -1.0f / fLength;
                    normal.X *= fDivider;
                    normal.Y *= fDivider;
                    normal.Z *= fDivider;
                }

                // Adds the face contribution to all three corners in this task's array.
                aNormals[iIndex1].X += normal.X;
                aNormals[iIndex1].Y += normal.Y;
                aNormals[iIndex1].Z += normal.Z;

                aNormals[iIndex2].X += normal.X;
                aNormals[iIndex2].Y += normal.Y;
                aNormals[iIndex2].Z += normal.Z;

                aNormals[iIndex3].X += normal.X;
                aNormals[iIndex3].Y += normal.Y;
                aNormals[iIndex3].Z += normal.Z;
            }
        }

        private void DetectMouseHitCell(PositionNormalColored[] vertices, uint[] indices, Ray pickRay, int indicesPerRow, out int mouseHitCol, out int mouseHitRow, out float distance)
        {
            // Outputs start as "no hit": column and row -1, distance float.MaxValue.
            mouseHitCol = -1;
            mouseHitRow = -1;
            distance = float.MaxValue;

            // With indices, triangles come from the index array; without, from consecutive
            // vertices; any remainder after dividing by three is ignored.
            int iCount = vertices.Length;
            if (indices != null)
                iCount = indices.Length;
            int iMinCol = -1, iMinRow = -1;
            float fMinDist = float.MaxValue;
            int iMinIndex = -1;
            // The lambdas below capture this local, so all iterations share one SpinLock instance.
            // Copying it into another variable would give each copy its own independent lock.
            SpinLock sl = new SpinLock();

            if (indices != null)
            {
                // Triangles are tested in parallel; only updating the shared minimum needs the
                // lock.
                System.Threading.Tasks.Parallel.For(0, iCount / 3, SM.DefaultParallelOptions, i =>
                {
                    int iV0 = i * 3;
                    Vector3 posInters;
                    if (pickRay.Intersects(ref vertices[indices[iV0]].Position, ref vertices[indices[iV0 + 1]].Position, ref vertices[indices[iV0 + 2]].Position, out posInters))
                    {
                        float fDist = Vector3.Distance(pickRay.Position, posInters);
                        bool bLock = false;
                        // The compare and the update of fMinDist and iMinIndex happen together
                        // under the lock, so no iteration sees a half-written pair.
                        sl.Enter(ref bLock);
                        if (fDist < fMinDist)
                        {
                            fMinDist = fDist;
                            // Records the triangle's first index position. When two hits are
                            // equally near, which one wins depends on thread scheduling.
                            iMinIndex = iV0;
                        }
                        if (bLock)
                            sl.Exit(false);
                    }
                });
            }
            else
            {
                // Non-indexed grid: the vertex position of the triangle's first corner stands in
                // for an index position.
                System.Threading.Tasks.Parallel.For(0, iCount / 3, SM.DefaultParallelOptions, i =>
                {
                    int iV0 = i * 3;
                    Vector3 posInters;
                    if (pickRay.Intersects(ref vertices[iV0].Position, ref vertices[iV0 + 1].Position, ref vertices[iV0 + 2].Position, out posInters))
                    {
                        float fDist = Vector3.Distance(pickRay.Position, posInters);
                        bool bLock = false;
                        sl.Enter(ref bLock);
                        if (fDist < fMinDist)
                        {
                            fMinDist = fDist;
                            iMinIndex = iV0;
                        }
                        if (bLock)
                            sl.Exit(false);
                    }
                });
            }

            // Converts the winning index position to a grid cell. Each row holds indicesPerRow
            // indices and each cell uses six, which is two triangles.
            if (0 <= iMinIndex)
            {
                // Example: with indicesPerRow 600, position 1206 gives row 1206/600 = 2 and column
                // (1206-1200)/6 = 1.
                iMinRow = iMinIndex / indicesPerRow;
                iMinCol = (iMinIndex - iMinRow * indicesPerRow) / 6;
            }

            // Outputs are written only at the end, after all parallel iterations have finished.
            distance = fMinDist;
            mouseHitCol = iMinCol;
            mouseHitRow = iMinRow;
        }

        private void DetectMouseHitCell(PositionNormalTextured[] vertices, uint[] indices, Ray pickRay, int indicesPerRow, out int mouseHitCol, out int mouseHitRow, out float distance)
        {
            mouseHitCol = -1;
            mouseHitRow = -1;
            distance = float.MaxValue;

            int iCount = vertices.Length;
            if (indices != null)
                iCount = indices.Length;
            int iMinCol = -1, iMinRow = -1;
            float fMinDist = float.MaxValue;
            int iMinIndex = -1;
            // Same SpinLock sharing as the coloured overload: the lambdas capture this single
            // local.
            SpinLock sl = new SpinLock();

            if (indices != null)
            {
                // Parallel triangle test over indexed textured vertices, keeping the nearest hit
                // under the lock.
                System.Threading.Tasks.Parallel.For(0, iCount / 3, SM.DefaultParallelOptions, i =>
                {
                    int iV0 = i * 3;
                    Vector3 posInters;
                    if (pickRay.Intersects(ref vertices[indices[iV0]].Position, ref vertices[indices[iV0 + 1]].Position, ref vertices[indices[iV0 + 2]].Position, out posInters))
                    {
                        float fDist = Vector3.Distance(pickRay.Position, posInters);
                        bool bLock = false;
                        sl.Enter(ref bLock);
                        if (fDist < fMinDist)
                        {
                            fMinDist = fDist;
                            iMinIndex = iV0;
                        }
                        if (bLock)
                            sl.Exit(false);
                    }
                });
            }
            else
            {
                // Non-indexed textured grid: three consecutive vertices per triangle.
                System.Threading.Tasks.Parallel.For(0, iCount / 3, SM.DefaultParallelOptions, i =>
                {
                    int iV0 = i * 3;
                    Vector3 posInters;
                    if (pickRay.Intersects(ref vertices[iV0].Position, ref vertices[iV0 + 1].Position, ref vertices[iV0 + 2].Position, out posInters))
                    {
                        float fDist = Vector3.Distance(pickRay.Position, posInters);
                        bool bLock = false;
                        sl.Enter(ref bLock);
                        if (fDist < fMinDist)
                        {
                            fMinDist = fDist;
                            iMinIndex = iV0;
                        }
                        if (bLock)
                            sl.Exit(false);
                    }
                });
            }

            // Six indices per cell and indicesPerRow per row give the cell, as in the coloured
            // overload; no hit leaves -1 for both.
            if (0 <= iMinIndex)
            {
                iMinRow = iMinIndex / indicesPerRow;
                iMinCol = (iMinIndex - iMinRow * indicesPerRow) / 6;
            }

            distance = fMinDist;
            mouseHitCol = iMinCol;
            mouseHitRow = iMinRow;
        }
        private void DetectMouseHitCell(PositionNormalValue[] vertices, uint[] indices, Ray pickRay, int indicesPerRow, out int mouseHitCol, out int mouseHitRow, out float distance)
        {
            mouseHitCol = -1;
            mouseHitRow = -1;
            distance = float.MaxValue;

            int iCount = vertices.Length;
            if (indices != null)
                iCount = indices.Length;
            int iMinCol = -1, iMinRow = -1;
            float fMinDist = float.MaxValue;
            int iMinIndex = -1;
            // Shared SpinLock protecting the running minimum for value vertices.
            SpinLock sl = new SpinLock();

            if (indices != null)
            {
                // Indexed value vertices are tested in parallel with the same nearest-hit rule.
                System.Threading.Tasks.Parallel.For(0, iCount / 3, SM.DefaultParallelOptions, i =>
                {
                    int iV0 = i * 3;
                    Vector3 posInters;
                    if (pickRay.Intersects(ref vertices[indices[iV0]].Position, ref vertices[indices[iV0 + 1]].Position, ref vertices[indices[iV0 + 2]].Position, out posInters))
                    {
                        float fDist = Vector3.Distance(pickRay.Position, posInters);
                        bool bLock = false;
                        sl.Enter(ref bLock);
                        if (fDist < fMinDist)
                        {
                            fMinDist = fDist;
                            iMinIndex = iV0;
                        }
                        if (bLock)
                            sl.Exit(false);
                    }
                });
            }
            else
            {
                // Without indices, consecutive vertex triples form the triangles.
                System.Threading.Tasks.Parallel.For(0, iCount / 3, SM.DefaultParallelOptions, i =>
                {
                    int iV0 = i * 3;
                    Vector3 posInters;
                    if (pickRay.Intersects(ref vertices[iV0].Position, ref vertices[iV0 + 1].Position, ref vertices[iV0 + 2].Position, out posInters))
                    {
                        float fDist = Vector3.Distance(pickRay.Position, posInters);
                        bool bLock = false;
                        sl.Enter(ref bLock);
                        if (fDist < fMinDist)
                        {
                            fMinDist = fDist;
                            iMinIndex = iV0;
                        }
                        if (bLock)
                            sl.Exit(false);
                    }
                });
            }

            // Maps the nearest triangle's first index position to row and column with six indices
            // per cell.
            if (0 <= iMinIndex)
            {
                iMinRow = iMinIndex / indicesPerRow;
                iMinCol = (iMinIndex - iMinRow * indicesPerRow) / 6;
            }

            // Distance stays float.MaxValue when no triangle was hit.
            distance = fMinDist;
            mouseHitCol = iMinCol;
            mouseHitRow = iMinRow;
        }
        #endregion 
    }

}
