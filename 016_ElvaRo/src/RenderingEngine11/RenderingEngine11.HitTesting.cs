/*
 * Implements hit testing for the Direct3D 11 renderer, deciding whether and where a pointer lands
 * on geometry. It takes either a pick ray or a 2D mouse position. It walks the vertex and index
 * arrays of a DrawData11, a VolumeData or a chain of EngineMesh objects and groups them into
 * lines, triangles or point quads. The 3D methods intersect the ray with each triangle and keep
 * the nearest hit, or return at the first hit when asked. The 2D methods test mouse coordinates
 * against line and triangle geometry shifted by per-instance offsets. Several methods read shared
 * engine state (the view, view-projection and world matrices, the eye position and the back-buffer
 * size), so that state must be current for the frame being picked; the remaining members report
 * texture and device state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;


namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region IDebugRE
        /// <summary>
        /// Returns the distance from the ray origin to the nearest triangle of the slice, or
        /// float.MaxValue when nothing is hit. collisionPoint and collisionDistance are filled by
        /// UpdateCollisionDistance only when a nearer hit is found; otherwise they keep the origin
        /// and -1.
        /// </summary>
        public override float IsMouseOver3DPieSlice(bool explode, Vector3 translation, DrawData pieDrawData, ref Ray pickRay, Vector3 vCamera, out Vector3 collisionPoint, out float collisionDistance)
        {
            // minDistance is both the running best and the return value, so float.MaxValue tells
            // callers there was no hit.
            float minDistance = float.MaxValue;
            float distance = -1.0f;
            collisionDistance = -1.0f;
            collisionPoint = new Vector3();

            Vector3 collisionVtmp;
            // A non-DrawData11 input skips every test and returns float.MaxValue with the outputs
            // at their defaults.
            var dd = pieDrawData as DrawData11;

            if (dd != null)
            {
                int length = 0;
                var normalV = new Vector3();
                // With an index array, every three consecutive indices form one triangle; this
                // branch does not look at the topology.
                if (dd.Index != null)
                {
                    length = dd.Index.Length;

                    for (int i = 0; i < length; i += 3)
                    {
                        // Facing is judged from the normal of the triangle's first vertex only; a
                        // zero dot product, an edge-on triangle, still passes.
                        normalV = dd.V3NCI[dd.Index[i]].Normal;
                        if ((vCamera.X * normalV.X + vCamera.Y * normalV.Y + vCamera.Z * normalV.Z) >= 0) //Render if normal is towards camera
                        {
                            var v0 = dd.V3NCI[dd.Index[i]].Position;
                            var vert0 = new Vector3(v0.X, v0.Y, v0.Z);
                            v0 = dd.V3NCI[dd.Index[i + 1]].Position;
                            var vert1 = new Vector3(v0.X, v0.Y, v0.Z);
                            v0 = dd.V3NCI[dd.Index[i + 2]].Position;
                            var vert2 = new Vector3(v0.X, v0.Y, v0.Z);

                            // An exploded slice is drawn displaced by translation, so instead of
                            // moving the triangles the ray origin is moved by the opposite amount,
                            // which gives the same intersection. For example, translation (2, 0,
                            // 0) and ray origin (5, 1, 0) give a test ray from (3, 1, 0) with the
                            // same direction.
                            if (explode)
                            {
                                var translationMatrix = Matrix.Translation(new Vector3(-translation.X, -translation.Y, -translation.Z));
                                Vector3 rayPos;
                                Vector3.TransformCoordinate(ref pickRay.Position, ref translationMatrix, out rayPos);
                                var expRay = new Ray(rayPos, pickRay.Direction);
                                if (expRay.Intersects(ref vert0, ref vert1, ref vert2, out collisionVtmp))
                                {
                                    // The distance is measured from the shifted ray origin, the
                                    // frame the hit was found in.
                                    distance = Vector3.Distance(expRay.Position, collisionVtmp);
                                    if (distance < minDistance)
                                    {
                                        // Copies are passed so that whatever
                                        // UpdateCollisionDistance does with its ref corner
                                        // arguments stays out of vert0, vert1 and vert2.
                                        var vertex0 = vert0;
                                        var vertex1 = vert1;
                                        var vertex2 = vert2;
                                        UpdateCollisionDistance(ref expRay, ref vertex0, ref vertex1, ref vertex2,
                                                                ref vCamera, out collisionPoint, out collisionDistance);
                                        // minDistance is raised only after the call, so
                                        // UpdateCollisionDistance runs once per improvement and
                                        // its last call belongs to the nearest triangle.
                                        minDistance = distance;
                                    }
                                }
                            }
                            else
                            {
                                // Without explode the pick ray is used unchanged, and distances
                                // are measured from its own origin.
                                if (pickRay.Intersects(ref vert0, ref vert1, ref vert2, out collisionVtmp))
                                {
                                    distance = Vector3.Distance(pickRay.Position, collisionVtmp);
                                    if (distance < minDistance)
                                    {
                                        var vertex0 = vert0;
                                        var vertex1 = vert1;
                                        var vertex2 = vert2;
                                        UpdateCollisionDistance(ref pickRay, ref vertex0, ref vertex1, ref vertex2,
                                                                ref vCamera, out collisionPoint, out collisionDistance);
                                        minDistance = distance;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without indices, only a TriangleList of V3NCI vertices is tested, three
                    // consecutive vertices per triangle; any other topology or a missing V3NCI
                    // leaves the result at float.MaxValue.
                    if (dd.V3NCI != null && dd.PrimitiveTopology == PrimitiveTopology.TriangleList)
                    {
                        int v3NciLen = dd.V3NCI.Length;

                        for (int i = 0; i < v3NciLen; i += 3)
                        {
                            // Same first-vertex facing test as the indexed branch.
                            normalV = dd.V3NCI[i].Normal;
                            if ((vCamera.X * normalV.X + vCamera.Y * normalV.Y + vCamera.Z * normalV.Z) >= 0) //Render if normal is towards camera
                            {
                                var v0 = dd.V3NCI[i].Position;
                                var vert0 = new Vector3(v0.X, v0.Y, v0.Z);
                                v0 = dd.V3NCI[i + 1].Position;
                                var vert1 = new Vector3(v0.X, v0.Y, v0.Z);
                                v0 = dd.V3NCI[i + 2].Position;
                                var vert2 = new Vector3(v0.X, v0.Y, v0.Z);

                                if (explode)
                                {
                                    var translationMatrix =
                                       Matrix.Translation(new Vector3(-translation.X, -translation.Y, -translation.Z));
                                    Vector3 rayPos;
                                    Vector3.TransformCoordinate(ref pickRay.Position, ref translationMatrix, out rayPos);
                                    var expRay = new Ray(rayPos, pickRay.Direction);
                                    if (expRay.Intersects(ref vert0, ref vert1, ref vert2, out collisionVtmp))
                                    {
                                        distance = Vector3.Distance(expRay.Position, collisionVtmp);
                                        if (distance < minDistance)
                                        {
                                            var vertex0 = vert0;
                                            var vertex1 = vert1;
                                            var vertex2 = vert2;
                                            UpdateCollisionDistance(ref expRay, ref vertex0, ref vertex1, ref vertex2,
                                                                    ref vCamera, out collisionPoint, out collisionDistance);
                                            minDistance = distance;
                                        }
                                    }
                                }
                                else
                                {
                                    if (pickRay.Intersects(ref vert0, ref vert1, ref vert2, out collisionVtmp))
                                    {
                                        distance = Vector3.Distance(pickRay.Position, collisionVtmp);
                                        if (distance < minDistance)
                                        {
                                            var vertex0 = vert0;
                                            var vertex1 = vert1;
                                            var vertex2 = vert2;
                                            UpdateCollisionDistance(ref pickRay, ref vertex0, ref vertex1, ref vertex2,
                                                                    ref vCamera, out collisionPoint, out collisionDistance);
                                            minDistance = distance;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return minDistance;
        }

        /// <summary>
        /// Tests a 2D mouse position against DrawData11 geometry according to its topology, taking
        /// the first usable vertex array in the order TV2, V2CI, V2V. Lines go to IsMouseOver or
        /// IsMouseOverThickGSLine and triangle lists go to PointIsInsideTriangleList. TriangleStrip
        /// and any topology not listed report no hit.
        /// </summary>
        public override bool IsMouseOverDrawData(DrawData data, float x, float y)
        {
            // A NaN x is rejected before any geometry is read.
            if (float.IsNaN(x)) return false;
            var dd = data as DrawData11;

            if (dd != null)
            {
                switch (dd.PrimitiveTopology)
                {
                    case PrimitiveTopology.LineList: //2 - 1D
                        if (dd.TV2 != null)
                        {
                            // LineList passes true as the last argument, while LineStrip below
                            // passes false; the same IsMouseOver overloads serve both topologies.
                            return IsMouseOver(dd.TV2, dd.Instance2DPos, x, y, true);
                        }
                        if (dd.V2CI != null)
                        {
                            return IsMouseOver(dd.V2CI, dd.Instance2DPos, x, y, true);
                        }
                        if (dd.V2V != null)
                        {
                            return IsMouseOver(dd.V2V, dd.Instance2DPos, x, y, true);
                        }
                        break;

                    case PrimitiveTopology.LineListWithAdjacency: //10 - 1D (Thick)
                        // Textured vertices are not tested as thick lines; the answer is false
                        // even if other arrays are also set.
                        if (dd.TV2 != null)
                        {
                            return false;
                        }
                        if (dd.V2CI != null)
                        {
                            // LineWidth is a full width and half of it is passed, e.g. 3 for a
                            // line width of 6.
                            return IsMouseOverThickGSLine(dd.V2CI, dd.Instance2DPos, x, y, dd.LineWidth/2.0f);
                        }
                        if (dd.V2V != null)
                        {
                            return IsMouseOverThickGSLine(dd.V2V, dd.Instance2DPos, x, y, dd.LineWidth/2.0f);
                        }
                        break;

                    // LineStrip has no V2V branch, so a strip held only in V2V reports no hit.
                    case PrimitiveTopology.LineStrip: //3 - Solid line
                        if (dd.TV2 != null)
                        {
                            return IsMouseOver(dd.TV2, dd.Instance2DPos, x, y, false);
                        }
                        if (dd.V2CI != null)
                        {
                            return IsMouseOver(dd.V2CI, dd.Instance2DPos, x, y, false);
                        }
                        break;

                    case PrimitiveTopology.TriangleList: //4
                        // Each array needs at least three vertices, and the length is part of each
                        // condition. A TV2 shorter than three therefore lets V2CI and then V2V be
                        // tried. A fixed tolerance of 1.0f is passed to PointIsInsideTriangleList.
                        if (dd.TV2 != null && dd.TV2.Length >= 3)
                        {
                            if (PointIsInsideTriangleList(x, y, 1.0f, dd.TV2, dd.Instance2DPos))
                                return true;
                        }
                        else if (dd.V2CI != null && dd.V2CI.Length >= 3)
                        {
                            if (PointIsInsideTriangleList(x, y, 1.0f, dd.V2CI, dd.Instance2DPos))
                                return true;
                        }
                        else if (dd.V2V != null && dd.V2V.Length >= 3)
                        {
                            if (PointIsInsideTriangleList(x, y, 1.0f, dd.V2V, dd.Instance2DPos))
                                return true;
                        }
                        break;

                    // Triangle strips are not hit-tested in 2D and fall through to false.
                    case PrimitiveTopology.TriangleStrip: //5
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Casts a pick ray against a DrawData11 in 3D and returns true when any triangle or point
        /// quad is hit. distance receives the nearest hit's distance from the ray origin and
        /// intersectionPoint its point, or float.MaxValue and NaN on a miss. With returnFirst the
        /// method stops at the first hit in array order, which need not be the nearest.
        /// </summary>
        public override bool IsPositionOverDrawData(DrawData drawData, float x, float y, Ray pickRay,
                                                    Vector3[] aV3NormalTextured, Vector3[] aV3NormalNonTextured,
                                                    out float distance, out Vector3 intersectionPoint, bool returnFirst)
        {
            distance = float.MaxValue;

            var dd = drawData as DrawData11;
            intersectionPoint = new Vector3(float.NaN, float.NaN, float.NaN);
            if ( dd == null)
            {
                return false;
            }
            float dist = 0.0f;
            
            Vector3[] normals = null;
            var normalsST = new List<Vector3>();
            Vector3 closestIntersectionPoint = new Vector3(float.NaN, float.NaN, float.NaN);

            // Caller-supplied arrays take priority over the draw data's own vertices and are used
            // directly as triangle corner positions, the textured array first.
            if (aV3NormalTextured != null)
            {
                normals = aV3NormalTextured;
            }
            else
            {
                if (aV3NormalNonTextured != null)
                {
                    normals = aV3NormalNonTextured;
                }
            }

            // The loop bound comes from the first source present: index array, caller array,
            // V3NCI, V3CI, then TV3. If none is set, length stays 0 and no triangle is tested.
            int length = 0;
            if (dd.Index != null)
            {
                length = dd.Index.Length;
            }
            else if (normals != null)
            {
                length = normals.Length;
            }
            else if (dd.V3NCI != null)
            {
                length = dd.V3NCI.Length;
            }
            else if (dd.V3CI != null)
            {
                length = dd.V3CI.Length;
            }
            else if (dd.TV3 != null)
            {
                length = dd.TV3.Length;
            }

            if (dd.PrimitiveTopology == PrimitiveTopology.TriangleList)
            {
                // i is unsigned but length - 2 is an int, so the comparison is done as long, and a
                // length under 3 gives a bound of 0 or less and no iterations. With length 7 the
                // triangles start at 0 and 3, and the seventh value is ignored.
                for (uint i = 0; i < length - 2; i += 3)
                {
                    var vertex0 = i;
                    var vertex1 = i + 1;
                    var vertex2 = i + 2;

                    if (dd.Index != null)
                    {
                        vertex0 = dd.Index[i];
                        vertex1 = dd.Index[i + 1];
                        vertex2 = dd.Index[i + 2];
                    }
                    var pos0 = new Vector3();
                    var pos1 = new Vector3();
                    var pos2 = new Vector3();
                    
                    // Corner positions follow the same priority as the length. If only Index is
                    // set, all three corners stay at the origin and form a degenerate triangle.
                    if (normals != null)
                    {
                        pos0 = normals[vertex0];
                        pos1 = normals[vertex1];
                        pos2 = normals[vertex2];
                    }
                    else if (dd.V3NCI != null)
                    {
                        pos0 = dd.V3NCI[vertex0].Position;
                        pos1 = dd.V3NCI[vertex1].Position;
                        pos2 = dd.V3NCI[vertex2].Position;
                    }
                    else if (dd.V3CI != null)
                    {
                        pos0 = dd.V3CI[vertex0].Position;
                        pos1 = dd.V3CI[vertex1].Position;
                        pos2 = dd.V3CI[vertex2].Position;
                    }
                    else if (dd.TV3 != null)
                    {
                        pos0.X = dd.TV3[vertex0].Position.X;
                        pos0.Y = dd.TV3[vertex0].Position.Y;
                        pos0.Z = dd.TV3[vertex0].Position.Z;

                        pos1.X = dd.TV3[vertex1].Position.X;
                        pos1.Y = dd.TV3[vertex1].Position.Y;
                        pos1.Z = dd.TV3[vertex1].Position.Z;

                        pos2.X = dd.TV3[vertex2].Position.X;
                        pos2.Y = dd.TV3[vertex2].Position.Y;
                        pos2.Z = dd.TV3[vertex2].Position.Z;
                    }

                    // Ray.Intersects writes intersectionPoint on every test, so the nearest point
                    // is kept separately in closestIntersectionPoint and copied back at the end.
                    if (pickRay.Intersects(ref pos0, ref pos1, ref pos2, out intersectionPoint))
                    {
                        dist = Vector3.Distance(pickRay.Position, intersectionPoint);
                        if (dist < distance)
                        {
                            distance = dist;
                            closestIntersectionPoint = intersectionPoint;
                        }                        
                        // An early return leaves intersectionPoint at this hit, as written by
                        // Intersects, and distance at its length.
                        if (returnFirst)
                            return true;
                    }
                }
            }
            else if (dd.PrimitiveTopology == PrimitiveTopology.TriangleStrip)
            {
                // For a non-indexed strip the corners start at (2, 0, 1) and each counter steps by
                // one per triangle, giving (i + 2, i, i + 1). A 5-vertex strip yields triangles
                // (2,0,1), (3,1,2) and (4,2,3); the indexed branch reads the same pattern from
                // Index.
                uint vertex0 = 2;
                uint vertex1 = 0;
                uint vertex2 = 1;
                
                // A strip of n values holds n - 2 triangles, hence the bound; the corner order is
                // the same for every triangle.
                for (int i = 0; i < length - 2; i++)
                {
                    if (dd.Index != null)
                    {
                        vertex0 = dd.Index[i + 2];
                        vertex1 = dd.Index[i];
                        vertex2 = dd.Index[i + 1];
                    }

                    var pos0 = new Vector3();
                    var pos1 = new Vector3();
                    var pos2 = new Vector3();

                    if (normals != null)
                    {
                        pos0 = normals[vertex0];
                        pos1 = normals[vertex1];
                        pos2 = normals[vertex2];
                    }
                    else if (dd.V3NCI != null)
                    {
                        pos0 = dd.V3NCI[vertex0].Position;
                        pos1 = dd.V3NCI[vertex1].Position;
                        pos2 = dd.V3NCI[vertex2].Position;
                    }
                    else if (dd.V3CI != null)
                    {
                        pos0 = dd.V3CI[vertex0].Position;
                        pos1 = dd.V3CI[vertex1].Position;
                        pos2 = dd.V3CI[vertex2].Position;
                    }
                    else if (dd.TV3 != null)
                    {
                        pos0.X = dd.TV3[vertex0].Position.X;
                        pos0.Y = dd.TV3[vertex0].Position.Y;
                        pos0.Z = dd.TV3[vertex0].Position.Z;

                        pos1.X = dd.TV3[vertex1].Position.X;
                        pos1.Y = dd.TV3[vertex1].Position.Y;
                        pos1.Z = dd.TV3[vertex1].Position.Z;

                        pos2.X = dd.TV3[vertex2].Position.X;
                        pos2.Y = dd.TV3[vertex2].Position.Y;
                        pos2.Z = dd.TV3[vertex2].Position.Z;
                    }

                    if (pickRay.Intersects(ref pos0, ref pos1, ref pos2, out intersectionPoint))
                    {
                        dist = Vector3.Distance(pickRay.Position, intersectionPoint);
                        if (dist < distance)
                        {
                            distance = dist;
                            closestIntersectionPoint = intersectionPoint;
                        }
                        if (returnFirst)
                            return true;
                    }

                    // Only the non-indexed counters advance here; the indexed case reloads all
                    // three from Index on each pass.
                    if (dd.Index == null)
                    {
                        vertex0++;
                        vertex1++;
                        vertex2++;
                    }
                }
            }
            else if (dd.PrimitiveTopology == PrimitiveTopology.PointList)//1
            {
                // A copy of the engine's view-projection matrix is transposed for use with
                // Vector4.Transform; Matrix is a struct, so the field itself is unchanged.
                Matrix viewAndProjection = m_viewAndProjectionMatrix;
                viewAndProjection.Transpose();

                {
                    // Point count and positions come from V3CI; the caller arrays and the other
                    // vertex sets are not used for points.
                    length = dd.V3CI.Length;
                    var pixWidth = dd.PointWidth;
                    var pixHeight = dd.PointHeight;

                    var rotateMatrix = Matrix.RotationZ(cfPI_Per2);
                    // Point size is turned from pixels into a fraction of the back buffer, e.g. a
                    // 10-pixel point on a 1000-pixel-wide buffer gives 0.01.
                    float pointModelWidth = 1.0f / m_iBackBufferW * pixWidth;
                    float pointModelHeight = 1.0f / m_iBackBufferH * pixHeight;

                    //From camera functions in SharpDX
                    Vector3 upVector = m_matrixView.Up;

                    // The quad is oriented against the pick ray: forward points back toward the
                    // ray origin, and right is its cross product with the view's up vector,
                    // normalized.
                    var forward = -pickRay.Direction;
                    forward.Normalize();

                    Vector3 right;
                    Vector3.Cross(ref forward, ref upVector, out right);
                    right.Normalize();

                    //Right, UP, Left
                    Vector3 vRight, vUp, vLeft;
                    // Three successive rotations about the Z axis by cfPI_Per2 derive further
                    // directions from right; these and right itself set the quad's corner offsets.
                    Vector3.Transform(ref right, ref rotateMatrix, out vRight);
                    Vector3.Transform(ref vRight, ref rotateMatrix, out vUp);
                    Vector3.Transform(ref vUp, ref rotateMatrix, out vLeft);

                    // Each point is tested on its own; with returnFirst the loop ends at the first
                    // point hit.
                    for (int i = 0; i < length; i++)
                    {
                        var drawDataPosition = new Vector3();
                        if (dd.V3CI != null)
                        {
                            drawDataPosition = dd.V3CI[i].Position;
                        }

                        var center = new Vector4(drawDataPosition, 1.0f);
                        Vector4 pointScreen;
                        // pointScreen.W is the point's clip-space w. Multiplying the offsets by it
                        // grows the quad with depth, so after the perspective divide it stays near
                        // the requested pixel size.
                        Vector4.Transform(ref center, ref viewAndProjection, out pointScreen);

                        var up = right * pointModelHeight * pointScreen.W;
                        var right1 = vRight * pointModelWidth * pointScreen.W;
                        var left = vLeft * pointModelWidth * pointScreen.W;
                        var down = vUp * pointModelHeight * pointScreen.W;

                        // Only three corners are built, and a single triangle (v12, v01, v11) is
                        // tested per point.
                        var v01 = up + right1 + drawDataPosition;
                        var v11 = left + down + drawDataPosition;
                        var v12 = up + left + drawDataPosition;


                        if (pickRay.Intersects(ref v12, ref v01, ref v11, out intersectionPoint))
                        {
                            dist = Vector3.Distance(pickRay.Position, intersectionPoint);
                            if (dist < distance)
                            {
                                distance = dist;
                                closestIntersectionPoint = intersectionPoint;
                            }
                            if (returnFirst)
                                return true;
                        }
                    }
                }
            }
            
            // Replaces whatever the last Intersects call wrote with the nearest hit, or with NaN
            // when nothing was hit.
            intersectionPoint = closestIntersectionPoint;
            return distance < float.MaxValue;
        }

        /// <summary>
        /// Finds which grid cell of a 3D surface the pick ray hits by passing one vertex array to
        /// DetectMouseHitCell. For a non-DrawData11 input, or when no branch below matches,
        /// distance stays NaN and both cell outputs stay -1.
        /// </summary>
        public override void IsMouseOverSurfaceSeries3D(DrawData drawData, int x, int y, Ray pickRay, int iIndicesPerRow,
                                                        out float distance, out int mouseHitColumn, out int mouseHitRow)
        {
            var dd = drawData as DrawData11;
            distance = float.NaN;
            mouseHitColumn = -1;
            mouseHitRow = -1;
            if (dd == null) return;
            // Indexed data passes OriginalIndex, not Index, to DetectMouseHitCell. V3NCI and TV3
            // are taken whatever the topology, while V3NV needs a TriangleList.
            if (dd.Index != null)
            {
                if (dd.V3NCI != null)
                {
                    DetectMouseHitCell(dd.V3NCI, dd.OriginalIndex, pickRay, iIndicesPerRow, out mouseHitColumn,
                                       out mouseHitRow, out distance);
                }
                else
                {
                    if (dd.TV3 != null)
                    {
                        DetectMouseHitCell(dd.TV3, dd.OriginalIndex, pickRay, iIndicesPerRow,
                                           out mouseHitColumn, out mouseHitRow, out distance);
                    }
                    else if (dd.V3NV != null)
                    {
                        if (dd.PrimitiveTopology == PrimitiveTopology.TriangleList)
                        {
                            DetectMouseHitCell(dd.V3NV, dd.OriginalIndex, pickRay, iIndicesPerRow,
                                               out mouseHitColumn, out mouseHitRow, out distance);
                        }
                    }
                }
            }
            else if (dd.V3NCI != null)
            {
                // Without indices, V3NCI or V3NV is used only for a TriangleList, and null is
                // passed in place of an index array.
                if (dd.PrimitiveTopology == PrimitiveTopology.TriangleList)
                {
                    DetectMouseHitCell(dd.V3NCI, null, pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow,
                                       out distance);
                }
            }
            else if (dd.V3NV != null)
            {
                if (dd.PrimitiveTopology == PrimitiveTopology.TriangleList)
                {
                    DetectMouseHitCell(dd.V3NV, null, pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow,
                                       out distance);
                }
            }
            else if (dd.V3V == null)
            {
                if (dd.TV3 != null)
                {
                    if (dd.PrimitiveTopology == PrimitiveTopology.TriangleList)
                    {
                        DetectMouseHitCell(dd.TV3, null, pickRay, iIndicesPerRow, out mouseHitColumn, out mouseHitRow,
                                           out distance);
                    }
                }
            }
        }

        /// <summary>
        /// Tests a 2D mouse position against the triangles of a TriangleList, repeated at each
        /// instance offset. It returns true at the first triangle that CheckIfPointIsInsideTriangle
        /// accepts within tolerance. Instances are checked in array order and triangles in index
        /// order, so overlapping geometry reports the earliest match.
        /// </summary>
        public override bool IsMouseOverTriangleDrawData(DrawData data, float x, float y, float tolerance, out int triangleHitIndex)
        {
            triangleHitIndex = -1;
            if (float.IsNaN(x)) return false;
            var dd = data as DrawData11;
            if (dd == null) return false;

            // The corners and the mouse position lie in the z = 0 plane; only X and Y are filled
            // for each triangle.
            Vector3 pt0;
            pt0.Z = 0.0f;
            Vector3 pt1;
            pt1.Z = 0.0f;
            Vector3 pt2;
            pt2.Z = 0.0f;
            Vector3 mousePos;
            mousePos.X = x;
            mousePos.Y = y;
            mousePos.Z = 0.0f;

            var aInstance2DPos = dd.Instance2DPos;

            // With no instance offsets, the geometry is tested once at its own coordinates.
            if (aInstance2DPos == null || aInstance2DPos.Length < 1)
            {
                aInstance2DPos = new[] { new PointFloat(0, 0) };
            }

            // Each instance offset shifts every vertex by (shiftX, shiftY), e.g. a triangle at
            // (0,0), (10,0), (0,10) with offset (5,5) is tested at (5,5), (15,5), (5,15).
            for (int dataCounter = 0; dataCounter < aInstance2DPos.Length; dataCounter++)
            {
                float shiftX = aInstance2DPos[dataCounter].X;
                float shiftY = aInstance2DPos[dataCounter].Y;

                if (dd.PrimitiveTopology == PrimitiveTopology.TriangleList)
                {
                    bool hasNdex = false;
                    int ndexLen = 0;
                    // An empty index array is treated the same as none, so vertices are read in
                    // order.
                    if (dd.Index != null && dd.Index.Length != 0)
                    {
                        hasNdex = true;
                        ndexLen = dd.Index.Length;
                    }

                    if (dd.TV2 != null && dd.TV2.Length >= 3)
                    {
                        // This path tests TV2 positions even when V2CI is also present.
                        var aTexCoord = dd.TV2;
                        int vertexCount = aTexCoord.Length;
                        if (hasNdex)
                        {
                            vertexCount = ndexLen;
                        }

                        // In the textured path, the loop stops once a triangle's first point lies
                        // past the last whole triangle, so a trailing partial triangle is skipped.
                        // For example, with 9 vertices the triangles starting at 0, 3 and 6 are
                        // checked.
                        var lastTrianglePointIndex = vertexCount - 3; // last index of triangle first point

                        //note: 3 indexes = One point of triangle. We go through points by offsetting by 3
                        for (int vNdex = 0; vNdex < vertexCount; vNdex += 3)
                        {
                            int vNdex0 = vNdex;
                            int vNdex1 = vNdex + 1;
                            int vNdex2 = vNdex + 2;

                            if (lastTrianglePointIndex < vNdex0)
                                break;

                            //next triangle optimization
                            if (hasNdex)
                            {
                                vNdex0 = (int)dd.Index[vNdex];
                                vNdex1 = (int)dd.Index[vNdex + 1];
                                vNdex2 = (int)dd.Index[vNdex + 2];
                            }

                            // Quick rejection: the triangle is skipped when the mouse lies
                            // strictly left of, right of, above or below all three shifted
                            // corners. A mouse coordinate equal to a corner coordinate still
                            // reaches the full test.
                            if (x < aTexCoord[vNdex0].X + shiftX && x < aTexCoord[vNdex1].X + shiftX &&
                                x < aTexCoord[vNdex2].X + shiftX)
                                continue;
                            if (aTexCoord[vNdex0].X + shiftX < x && aTexCoord[vNdex1].X + shiftX < x &&
                                aTexCoord[vNdex2].X + shiftX < x)
                                continue;
                            if (y < aTexCoord[vNdex0].Y + shiftY && y < aTexCoord[vNdex1].Y + shiftY &&
                                y < aTexCoord[vNdex2].Y + shiftY)
                                continue;
                            if (aTexCoord[vNdex0].Y + shiftY < y && aTexCoord[vNdex1].Y + shiftY < y &&
                                aTexCoord[vNdex2].Y + shiftY < y)
                                continue;

                            pt0.X = aTexCoord[vNdex0].X + shiftX;
                            pt0.Y = aTexCoord[vNdex0].Y + shiftY;
                            pt1.X = aTexCoord[vNdex1].X + shiftX;
                            pt1.Y = aTexCoord[vNdex1].Y + shiftY;
                            pt2.X = aTexCoord[vNdex2].X + shiftX;
                            pt2.Y = aTexCoord[vNdex2].Y + shiftY;

                            if (CheckIfPointIsInsideTriangle(pt0, pt1, pt2, mousePos, tolerance))
                            {
                                // The reported index depends on the data. Indexed data gives the
                                // triangle's ordinal, so index slot 6 gives 2. Non-indexed data
                                // gives the first vertex position itself, so the triangle starting
                                // at vertex 6 gives 6.
                                triangleHitIndex = hasNdex ? vNdex/3 : vNdex;
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // Reached only when TV2 is missing or shorter than three; V2V is not
                        // tested by this method.
                        if (dd.V2CI != null && dd.V2CI.Length >= 3)
                        {
                            var localV2CI = dd.V2CI;
                            var arrLength = localV2CI.Length;
                            if (hasNdex)
                            {
                                arrLength = ndexLen;
                            }

                            for (int vNdex = 0; vNdex < arrLength; vNdex += 3)
                            {
                                int vNdex0 = vNdex;
                                int vNdex1 = vNdex + 1;
                                int vNdex2 = vNdex + 2;

                                //next triangle optimization
                                if (hasNdex)
                                {
                                    vNdex0 = (int)dd.Index[vNdex];
                                    vNdex1 = (int)dd.Index[vNdex + 1];
                                    vNdex2 = (int)dd.Index[vNdex + 2];
                                }

                                // Unlike the textured path, the corners are shifted first and the
                                // bounding test then compares against the shifted values.
                                pt0.X = localV2CI[vNdex0].X + shiftX;
                                pt0.Y = localV2CI[vNdex0].Y + shiftY;
                                pt1.X = localV2CI[vNdex1].X + shiftX;
                                pt1.Y = localV2CI[vNdex1].Y + shiftY;
                                pt2.X = localV2CI[vNdex2].X + shiftX;
                                pt2.Y = localV2CI[vNdex2].Y + shiftY;

                                if (x < pt0.X && x < pt1.X && x < pt2.X)
                                    continue;
                                if (pt0.X < x && pt1.X < x && pt2.X < x)
                                    continue;
                                if (y < pt0.Y && y < pt1.Y && y < pt2.Y)
                                    continue;
                                if (pt0.Y < y && pt1.Y < y && pt2.Y < y)
                                    continue;

                                if (CheckIfPointIsInsideTriangle(pt0, pt1, pt2, mousePos, tolerance))
                                {
                                    // The hit index is the first corner's vertex index divided by
                                    // three. Non-indexed triangles give their ordinal (vertex 6
                                    // gives 2), while indexed ones use the looked-up vertex, e.g.
                                    // Index values 4, 5, 6 give 1.
                                    triangleHitIndex = vNdex0 / 3;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Casts a pick ray against a volume's triangles and reports true once a hit yields an eye
        /// distance. Corners come from a caller array if one is given, otherwise from m_boundaries
        /// scaled to the slice range.
        /// </summary>
        public override bool IsMouseOverVolumeData(VolumeData drawData, float x, float y, Ray pickRay,
                                                   Vector3[] aV3NormalTextured, Vector3[] aV3NormalNonTextured,
                                                   out float distance, bool returnFirst)
        {
            distance = float.MaxValue;

            var volume = drawData;

            if (volume == null)
            {
                return false;
            }
            float dist = 0.0f;

            Vector3[] normals = null;
            
            if (aV3NormalTextured != null)
            {
                normals = aV3NormalTextured;
            }
            else if (aV3NormalNonTextured != null)
            {
                normals = aV3NormalNonTextured;

            }
                

            else if (volume.m_boundaries != null)
            {
                var normalsST = new List<Vector3>();

                // The scaled boundary corners are rebuilt into a new array on every call.
                foreach (var bv in volume.m_boundaries)
                {
                    var b = bv;
                    var cur = new Vector3(b.Position.X, b.Position.Y, b.Position.Z);
                    // Each boundary component is scaled by the slice minimum when negative and by
                    // the maximum otherwise. For example, X = -1 with m_sliceRangeMin.X of 0.2
                    // becomes -0.2, and X = 1 with m_sliceRangeMax.X of 0.8 becomes 0.8; a zero
                    // component stays zero.
                    if (b.Position.X < 0)
                    {
                        cur.X *= volume.m_sliceRangeMin.X;
                    }
                    else
                    {
                        cur.X *= volume.m_sliceRangeMax.X;
                    }

                    if (b.Position.Y < 0)
                    {
                        cur.Y *= volume.m_sliceRangeMin.Y;
                    }
                    else
                    {
                        cur.Y *= volume.m_sliceRangeMax.Y;
                    }

                    if (b.Position.Z < 0)
                    {
                        cur.Z *= volume.m_sliceRangeMin.Z;
                    }
                    else
                    {
                        cur.Z *= volume.m_sliceRangeMax.Z;
                    }

                    normalsST.Add(cur);
                }
                normals = normalsST.ToArray();
            }

            // Without a caller array or boundaries, normals stays null and the method returns
            // false.
            if (normals != null)
            {
                int length = 0;

                // Triangles are read three indices at a time from m_index when present, otherwise
                // as three consecutive corners; with fewer than three values the loop does not
                // run.
                if (volume.m_index != null)
                {
                    length = volume.m_index.Length;
                }
                else
                {
                    length = normals.Length;
                }

                for (int i = 0; i < length - 2; i += 3)
                {
                    uint vertex0 = (uint)i;
                    uint vertex1 = (uint)(i + 1);
                    uint vertex2 = (uint)(i + 2);

                    if (volume.m_index != null)
                    {
                        vertex0 = volume.m_index[i];
                        vertex1 = volume.m_index[i + 1];
                        vertex2 = volume.m_index[i + 2];
                    }

                    Vector3 vVertexOut = new Vector3(0);

                    // The hit point from RayIntersectsTriangle is transformed with m_worldMatrix
                    // before its distance from m_eyePosition is measured.
                    if (RayIntersectsTriangle(ref pickRay, ref normals[(int)vertex0], ref normals[(int)vertex1],
                                              ref normals[(int)vertex2], out dist, out vVertexOut))
                    {
                        Vector3 vVertexColliOut = new Vector3(0);
                        Vector3.TransformCoordinate(ref vVertexOut, ref m_worldMatrix, out vVertexColliOut);

                        // The eye distance is recorded only when all three world coordinates are
                        // nonzero. Each recorded hit overwrites distance, so after the loop it
                        // reflects the last qualifying triangle in order, not a minimum.
                        if (vVertexColliOut.X != 0 && vVertexColliOut.Y != 0 && vVertexColliOut.Z != 0)
                            distance = (float)Math.Sqrt(
                                Math.Pow(vVertexColliOut.X - m_eyePosition.X, 2) +
                                Math.Pow(vVertexColliOut.Y - m_eyePosition.Y, 2) +
                                Math.Pow(vVertexColliOut.Z - m_eyePosition.Z, 2));

                        // With returnFirst the method answers true on the first intersection even
                        // if that hit's distance was not recorded.
                        if (returnFirst == true)
                            return true;
                    }
                }
            }

            return distance < float.MaxValue;
        }

        /// <summary>
        /// Walks an EngineMesh chain through Next and hit-tests every TriangleList in it. distance
        /// ends as the smallest eye distance found across the chain's meshes, and true means at
        /// least one was found.
        /// </summary>
        public override bool IsMouseOverEngineMesh(EngineMesh mesh, float x, float y, Ray pickRay, out float distance, out EngineMesh mouseOverMesh)
        {
            distance = float.MaxValue;
            
            // An explicit cast throws InvalidCastException when DrawData is some other DrawData
            // type. A null DrawData on the head mesh makes the method return false at once.
            var drawData = (DrawData11) mesh.DrawData;
            mouseOverMesh = null;
            
            if(drawData == null)
            {
                return false;
            }

            var localmesh = mesh;
            uint mouseMeshVrtIndex = 0;
            while(localmesh != null)
            {
                drawData = (DrawData11)localmesh.DrawData;
                // A mesh in the chain without draw data is skipped and adds nothing to the running
                // vertex offset.
                if(drawData == null)
                {
                    localmesh = localmesh.Next;
                    continue;
                }

                // The value count comes from Index, V3NCI, V3CI or TV3, in that order. It serves
                // both as the loop bound and as the amount added to the offset below.
                int length = 0;
                if(drawData.Index != null)
                {
                    length = drawData.Index.Length;
                }
                else if(drawData.V3NCI != null)
                {
                    length = drawData.V3NCI.Length;
                }
                else if(drawData.V3CI != null)
                {
                    length = drawData.V3CI.Length;
                }
                else if(drawData.TV3 != null)
                {
                    length = drawData.TV3.Length;
                }

                if(drawData.PrimitiveTopology == PrimitiveTopology.TriangleList)
                {
                    Vector3 intersectionPointVector = new Vector3();
                    // innerDistance is passed by ref to CheckIntersectionPoint for every triangle
                    // of this mesh, and minDistInner records when a new hit point is taken.
                    // intersectionPointVector therefore belongs to the smallest innerDistance
                    // seen; both restart at float.MaxValue for each mesh.
                    float innerDistance = float.MaxValue;
                    float minDistInner = float.MaxValue;

                    for(uint i = 0; i < length - 2; i += 3)
                    {
                        var vertex0 = i;
                        var vertex1 = i + 1;
                        var vertex2 = i + 2;

                        if(drawData.Index != null)
                        {
                            vertex0 = drawData.Index[i];
                            vertex1 = drawData.Index[i + 1];
                            vertex2 = drawData.Index[i + 2];
                        }

                        Vector3 pos0;
                        Vector3 pos1;
                        Vector3 pos2;

                        if (drawData.V3NCI != null)
                        {
                            pos0 = drawData.V3NCI[vertex0].Position;
                            pos1 = drawData.V3NCI[vertex1].Position;
                            pos2 = drawData.V3NCI[vertex2].Position;
                        }
                        else if (drawData.V3CI != null)
                        {
                            pos0 = drawData.V3CI[vertex0].Position;
                            pos1 = drawData.V3CI[vertex1].Position;
                            pos2 = drawData.V3CI[vertex2].Position;
                        }
                        else if (drawData.TV3 != null)
                        {
                            pos0 = new Vector3(drawData.TV3[vertex0].Position.X, drawData.TV3[vertex0].Position.Y, drawData.TV3[vertex0].Position.Z);
                            pos1 = new Vector3(drawData.TV3[vertex1].Position.X, drawData.TV3[vertex1].Position.Y, drawData.TV3[vertex1].Position.Z);
                            pos2 = new Vector3(drawData.TV3[vertex2].Position.X, drawData.TV3[vertex2].Position.Y, drawData.TV3[vertex2].Position.Z);
                        }
                        else
                        {
                            // With no position array the triangle collapses to the origin.
                            pos0 = pos1 = pos2 = new Vector3();
                        }
                        // mouseMeshVrtIndex + vertex0 gives a vertex number that runs on across
                        // the whole chain; the head mesh, not the current one, is passed.
                        var hitPoint = CheckIntersectionPoint(mesh, ref pickRay, ref innerDistance, ref mouseOverMesh, mouseMeshVrtIndex + vertex0, ref pos0, ref pos1,
                                                   ref pos2);

                        if (innerDistance < minDistInner)
                        {
                            minDistInner = innerDistance;
                            intersectionPointVector = hitPoint;
                        }
                    }

                    // Only a mesh with at least one hit, one where minDistInner fell below
                    // float.MaxValue, contributes an eye distance.
                    if (minDistInner < float.MaxValue)
                    {
                        Vector3 vVertexColliOut = new Vector3(0);
                        Vector3.TransformCoordinate(ref intersectionPointVector, ref m_worldMatrix, out vVertexColliOut);

                        // The eye distance of the closest triangle in each mesh is kept unless the
                        // world point is exactly the origin. A farther hit in a later mesh does
                        // not replace a nearer one.
                        if (vVertexColliOut.X != 0 || vVertexColliOut.Y != 0 || vVertexColliOut.Z != 0)
                            distance = Math.Min(distance, (float)Math.Sqrt(
                                Math.Pow(vVertexColliOut.X - m_eyePosition.X, 2) +
                                Math.Pow(vVertexColliOut.Y - m_eyePosition.Y, 2) +
                                Math.Pow(vVertexColliOut.Z - m_eyePosition.Z, 2)));
                    }
                }

                // The offset grows by this mesh's value count, e.g. after a first mesh of 36
                // indices, vertex 3 of the second mesh is reported as 39.
                mouseMeshVrtIndex += (uint) length;
                localmesh = localmesh.Next; 
            }
            return distance < float.MaxValue;
        }

        /// <summary>
        /// A negative id counts as disposed without any lookup. Otherwise the texture is fetched
        /// from m_TextureUVContainer, and a null result or an entry that is not a TextureUV also
        /// counts as disposed.
        /// </summary>
        public override bool IsTextureDisposed(int texture)
        {
            if(texture < 0)
                return true;
            TextureUV objTex = m_TextureUVContainer.GetItem(texture) as TextureUV;
            return IsTextureDisposed(objTex);
        }

        /// <summary>
        /// A TextureUV without a Texture2D counts as disposed; otherwise the Texture2D's own
        /// IsDisposed flag decides.
        /// </summary>
        private bool IsTextureDisposed(TextureUV t)
        {
            if(t == null)
                return true;
            return IsTextureDisposed(t.m_texture);
        }

        private bool IsTextureDisposed(Texture2D t)
        {
            if(t == null)
                return true;
            return t.IsDisposed;
        }

        public override bool IsUsingHardwareRendering()
        {
            return m_bHardwareDevice;
        }

        /// <summary>
        /// The device is valid only when it exists, is not disposed, and the engine itself is not
        /// disposed. The checks run in that order, so a null device is never dereferenced.
        /// </summary>
        public override bool IsValidDevice()
        {
            if (m_device == null) return false;
            if (m_device.IsDisposed) return false;
            return !m_bDisposed;
        }
        #endregion IDebugRE
    }
}
