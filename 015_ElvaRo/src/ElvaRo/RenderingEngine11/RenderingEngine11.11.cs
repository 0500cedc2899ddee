/*
 * Hit-tests Direct3D 11 draw data for mouse picking. Pick rays are tested against the triangles of
 * pie slices, general draw data, volume boundaries, surface grids and chains of engine meshes, and
 * 2D screen points are tested against lines and triangles with per-instance offsets. Most tests
 * downcast the generic draw data to DrawData11, take the first non-null vertex array in a fixed
 * order, and walk triangles either through the index buffer or three vertices at a time. Ray tests
 * keep the nearest hit by distance from the ray origin. The volume and mesh tests instead move
 * hits into world space with m_worldMatrix and measure them to m_eyePosition, fields shared with
 * the rest of the partial class. Small queries at the end report texture disposal, hardware
 * rendering and device validity.
 */
using System;
using System.Collections.Generic;
namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngine.RenderingEngineBase, RenderingDefinitions.IDebugRE
    {
        #region IRenderingEngine Members

        #region Overridden Methods
        // --------------------------------------------------------------------------------------------------------------------------------------
        //	Mouse over operations

        public override float IsMouseOver3DPieSlice(
            bool explode,
            SharpDX.Vector3 translation,
            RenderingEngine.DrawData pieDrawData,
            ref SharpDX.Ray pickRay,
            SharpDX.Vector3 vCamera,
            out SharpDX.Vector3 collisionPoint,
            out float collisionDistance)
        {
            // Finds the nearest front-facing pie-slice triangle hit by the pick ray and returns
            // its distance from the ray origin. float.MaxValue means no hit, which includes data
            // that is not DrawData11, data with neither Index nor V3NCI, and unindexed data that
            // is not a triangle list. fDist is the running minimum that decides which triangle
            // UpdateCollisionDistance is called for.
            float fDist = float.MaxValue;
            float fNewDist = -1;
            // collisionDistance stays -1 and collisionPoint stays the zero vector unless a
            // triangle is hit. Otherwise both come from the UpdateCollisionDistance call made for
            // the nearest hit so far.
            collisionDistance = -1;
            collisionPoint = new SharpDX.Vector3();
            SharpDX.Vector3 vIntersectionPoint;
            var data11 = pieDrawData as ElvaRo.RenderingEngine11.DrawData11;
            if (data11 != null)
            {
                int length = 0;
                // With an index buffer, every three index entries form one triangle, so the index
                // count must be a multiple of three or Index[i + 2] runs past the end. The
                // topology is not checked on this path.
                if (data11.Index != null)
                {
                    length = data11.Index.Length;
                    for (int i = 0; i < length; i += 3)
                    {
                        // Back-face cull that uses only the first corner's normal: a negative dot
                        // product with vCamera skips the triangle. For example, vCamera (0,0,1)
                        // and normal (0,0,-1) give -1, so that triangle can never be picked.
                        var v3Normal = data11.V3NCI[data11.Index[i]].Normal;
                        if (vCamera.X * v3Normal.X + vCamera.Y * v3Normal.Y + vCamera.Z * v3Normal.Z < 0)
                        {
                            continue;
                        }
                        SharpDX.Vector3 tempVector = data11.V3NCI[data11.Index[i]].Position;
                        SharpDX.Vector3 vec1 = new SharpDX.Vector3(tempVector.X, tempVector.Y, tempVector.Z);
                        tempVector = data11.V3NCI[data11.Index[i + 1]].Position;
                        SharpDX.Vector3 vec2 = new SharpDX.Vector3(tempVector.X, tempVector.Y, tempVector.Z);
                        tempVector = data11.V3NCI[data11.Index[i + 2]].Position;
                        SharpDX.Vector3 vec3 = new SharpDX.Vector3(tempVector.X, tempVector.Y, tempVector.Z);
                        // When explode is set, the ray origin is shifted by -translation instead
                        // of moving the triangle, so the stored positions are tested as if
                        // displaced by translation. The ray direction is unchanged. For example,
                        // translation (1,0,0) and ray origin (5,2,3) give a test origin of
                        // (4,2,3).
                        if (explode)
                        {
                            SharpDX.Vector3 NegTranslation = new SharpDX.Vector3((-translation.X), (-translation.Y), (-translation.Z));
                            SharpDX.Matrix mat = SharpDX.Matrix.Translation(NegTranslation);
                            SharpDX.Vector3 tempV;
                            SharpDX.Vector3.TransformCoordinate(ref pickRay.Position, ref mat, out tempV);
                            SharpDX.Ray tempPickRay = new SharpDX.Ray(tempV, pickRay.Direction);
                            if (tempPickRay.Intersects(ref vec1, ref vec2, ref vec3, out vIntersectionPoint))
                            {
                                // Distance is measured from the shifted ray origin to the hit
                                // found in slice-local space, so it compares across slices.
                                fNewDist = SharpDX.Vector3.Distance(tempV, vIntersectionPoint);
                                // Only a strictly closer hit replaces the current one, so on equal
                                // distances the earlier triangle keeps the collision outputs.
                                if (fNewDist < fDist)
                                {
                                    SharpDX.Vector3 V1 = vec1;
                                    SharpDX.Vector3 V2 = vec2;
                                    SharpDX.Vector3 V3 = vec3;
                                    // The shifted ray is passed here, so the collision outputs are
                                    // computed from the same ray used for the hit test.
                                    UpdateCollisionDistance(ref tempPickRay, ref V1, ref V2, ref V3, ref vCamera, out collisionPoint, out collisionDistance);
                                    fDist = fNewDist;
                                }
                            }
                        }
                        else
                        {
                            // Without explode, the original pick ray is tested against the stored
                            // positions directly.
                            if (pickRay.Intersects(ref vec1, ref vec2, ref vec3, out vIntersectionPoint))
                            {
                                fNewDist = SharpDX.Vector3.Distance(pickRay.Position, vIntersectionPoint);
                                if (fNewDist < fDist)
                                {
                                    SharpDX.Vector3 V1 = vec1;
                                    SharpDX.Vector3 V2 = vec2;
                                    SharpDX.Vector3 V3 = vec3;
                                    UpdateCollisionDistance(ref pickRay, ref V1, ref V2, ref V3, ref vCamera, out collisionPoint, out collisionDistance);
                                    fDist = fNewDist;
                                }
                            }
                        }
                    }
                }
                else if (data11.V3NCI != null)
                {
                    // Without an index buffer, only triangle lists are tested, taking vertices
                    // three at a time. Other topologies leave the result at float.MaxValue. The
                    // vertex count must be a multiple of three or V3NCI[i + 2] overruns.
                    if (data11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.TriangleList)
                    {
                        int bound = data11.V3NCI.Length;
                        for (int i = 0; i < bound; i += 3)
                        {
                            var v3Normal = data11.V3NCI[i].Normal;
                            if (vCamera.X * v3Normal.X + vCamera.Y * v3Normal.Y + vCamera.Z * v3Normal.Z < 0)
                            {
                                continue;
                            }
                            SharpDX.Vector3 tempVector = data11.V3NCI[i].Position;
                            SharpDX.Vector3 vec1 = new SharpDX.Vector3(tempVector.X, tempVector.Y, tempVector.Z);
                            tempVector = data11.V3NCI[i + 1].Position;
                            SharpDX.Vector3 vec2 = new SharpDX.Vector3(tempVector.X, tempVector.Y, tempVector.Z);
                            tempVector = data11.V3NCI[i + 2].Position;
                            SharpDX.Vector3 vec3 = new SharpDX.Vector3(tempVector.X, tempVector.Y, tempVector.Z);
                            // Same explode handling and strictly-closer rule as the indexed path
                            // above.
                            if (explode)
                            {
                                SharpDX.Vector3 NegTranslation = new SharpDX.Vector3((-translation.X), (-translation.Y), (-translation.Z));
                                SharpDX.Matrix mat = SharpDX.Matrix.Translation(NegTranslation);
                                SharpDX.Vector3 tempV;
                                SharpDX.Vector3.TransformCoordinate(ref pickRay.Position, ref mat, out tempV);
                                SharpDX.Ray tempPickRay = new SharpDX.Ray(tempV, pickRay.Direction);
                                if (tempPickRay.Intersects(ref vec1, ref vec2, ref vec3, out vIntersectionPoint))
                                {
                                    fNewDist = SharpDX.Vector3.Distance(tempV, vIntersectionPoint);
                                    if (fNewDist < fDist)
                                    {
                                        SharpDX.Vector3 V1 = vec1;
                                        SharpDX.Vector3 V2 = vec2;
                                        SharpDX.Vector3 V3 = vec3;
                                        UpdateCollisionDistance(ref tempPickRay, ref V1, ref V2, ref V3, ref vCamera, out collisionPoint, out collisionDistance);
                                        fDist = fNewDist;
                                    }
                                }
                            }
                            else
                            {
                                if (pickRay.Intersects(ref vec1, ref vec2, ref vec3, out vIntersectionPoint))
                                {
                                    fNewDist = SharpDX.Vector3.Distance(pickRay.Position, vIntersectionPoint);
                                    if (fNewDist < fDist)
                                    {
                                        SharpDX.Vector3 V1 = vec1;
                                        SharpDX.Vector3 V2 = vec2;
                                        SharpDX.Vector3 V3 = vec3;
                                        UpdateCollisionDistance(ref pickRay, ref V1, ref V2, ref V3, ref vCamera, out collisionPoint, out collisionDistance);
                                        fDist = fNewDist;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The distance is measured from the ray origin actually tested, which is the shifted
            // origin for exploded slices.
            return fDist;
        }

        /// <summary>
        /// Screen-space hit test of 2D draw data against the point (x, y). The topology picks the
        /// test, and the first non-null 2D array in the order TV2, V2CI, V2V supplies the points,
        /// always paired with Instance2DPos. Data that is not DrawData11 is never hit.
        /// </summary>
        public override bool IsMouseOverDrawData(
            RenderingEngine.DrawData data,
            float x,
            float y)
        {
            // A NaN x returns false before any array is read.
            if (float.IsNaN(x))
                return false;
            var data11 = data as ElvaRo.RenderingEngine11.DrawData11;
            if (data11 != null)
            {
                switch (data11.PrimitiveTopology)
                {
                    // Line strips and line lists both go to IsMouseOver. The final argument is
                    // true for strips and false for lists.
                    case SharpDX.Direct3D.PrimitiveTopology.LineStrip:
                        if (data11.TV2 != null)
                            return IsMouseOver(data11.TV2, data11.Instance2DPos, x, y, true);
                        else if (data11.V2CI != null)
                            return IsMouseOver(data11.V2CI, data11.Instance2DPos, x, y, true);
                        else if (data11.V2V != null)
                            return IsMouseOver(data11.V2V, data11.Instance2DPos, x, y, true);
                        break;
                    // Adjacency strips use the thick-line test and are passed half of LineWidth,
                    // so a width of 4 becomes 2. Textured TV2 data never reports a hit here.
                    case SharpDX.Direct3D.PrimitiveTopology.LineStripWithAdjacency:
                        if (data11.TV2 != null)
                        {
                            return false;
                        }
                        else if (data11.V2CI != null)
                            return IsMouseOverThickGSLine(data11.V2CI, data11.Instance2DPos, x, y, data11.LineWidth / 2f);
                        else if (data11.V2V != null)
                            return IsMouseOverThickGSLine(data11.V2V, data11.Instance2DPos, x, y, data11.LineWidth / 2f);
                        break;
                    // Line lists only consult TV2 and V2CI. V2V data falls through to false.
                    case SharpDX.Direct3D.PrimitiveTopology.LineList:
                        if (data11.TV2 != null)
                            return IsMouseOver(data11.TV2, data11.Instance2DPos, x, y, false);
                        else if (data11.V2CI != null)
                            return IsMouseOver(data11.V2CI, data11.Instance2DPos, x, y, false);
                        break;
                    // Only the first array that is non-null and has at least three vertices is
                    // tried. A miss in it breaks to false without trying the next array. The third
                    // argument to PointIsInsideTriangleList is 1 in every branch.
                    case SharpDX.Direct3D.PrimitiveTopology.TriangleList:
                        if (data11.TV2 != null && data11.TV2.Length >= 3)
                        {
                            if (PointIsInsideTriangleList(x, y, 1, data11.TV2, data11.Instance2DPos))
                                return true;
                        }
                        else if (data11.V2CI != null && data11.V2CI.Length >= 3)
                        {
                            if (PointIsInsideTriangleList(x, y, 1, data11.V2CI, data11.Instance2DPos))
                                return true;
                        }
                        else if (data11.V2V != null && data11.V2V.Length >= 3)
                        {
                            if (PointIsInsideTriangleList(x, y, 1, data11.V2V, data11.Instance2DPos))
                                return true;
                        }
                        break;
                    // Triangle strips, and any topology without a case, return false.
                    case SharpDX.Direct3D.PrimitiveTopology.TriangleStrip:
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Ray-picks 3D draw data and reports the nearest hit distance and point, or, when
        /// returnFirst is set, the first hit found. Vertex positions come from the first non-null
        /// of aV3NormalTextured, aV3NormalNonTextured, V3NCI, V3CI and TV3.
        /// </summary>
        public override bool IsPositionOverDrawData(
            RenderingEngine.DrawData drawData,
            float x,
            float y,
            SharpDX.Ray pickRay,
            SharpDX.Vector3[] aV3NormalTextured,
            SharpDX.Vector3[] aV3NormalNonTextured,
            out float distance,
            out SharpDX.Vector3 intersectionPoint,
            bool returnFirst)
        {
            // distance starts at float.MaxValue as the no-hit value. The return value is only
            // whether it dropped below that.
            distance = float.MaxValue;
            var data11 = drawData as ElvaRo.RenderingEngine11.DrawData11;
            // intersectionPoint ends as NaN on every path that finishes without a hit, including
            // the early return for data that is not DrawData11.
            intersectionPoint = new SharpDX.Vector3(float.NaN, float.NaN, float.NaN);
            if (data11 == null)
                return false;

            float dist = 0;
            SharpDX.Vector3[] a3DPoints = null;
            List<SharpDX.Vector3> m_aV3Converted = new List<SharpDX.Vector3>();
            // The nearest hit is kept here because every Intersects call overwrites
            // intersectionPoint, even on a miss. It is copied back at the end.
            SharpDX.Vector3 v3IntersectionPoint = new SharpDX.Vector3(float.NaN, float.NaN, float.NaN);

            if (aV3NormalTextured != null)
                a3DPoints = aV3NormalTextured;
            else if (aV3NormalNonTextured != null)
                a3DPoints = aV3NormalNonTextured;

            int length = 0;
            // The loop bound is the index count when Index exists. Otherwise it is the length of
            // whichever position array will be read, using the same precedence as the corner
            // lookup below.
            if (data11.Index != null)
                length = data11.Index.Length;
            else if (a3DPoints != null)
                length = a3DPoints.Length;
            else if (data11.V3NCI != null)
                length = data11.V3NCI.Length;
            else if (data11.V3CI != null)
                length = data11.V3CI.Length;
            else if (data11.TV3 != null)
                length = data11.TV3.Length;


            if (data11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.TriangleList)
            {
                // Comparing uint i with int length - 2 promotes both to long, so a length below 3
                // gives a negative bound and the loop does not run instead of wrapping around.
                // Values from Index are used directly as positions in the chosen array.
                for (uint i = 0; i < length - 2; i = i + 3)
                {
                    uint index1 = i;
                    uint index2 = i + 1;
                    uint index3 = i + 2;

                    if (data11.Index != null)
                    {
                        index1 = data11.Index[i];
                        index2 = data11.Index[i + 1];
                        index3 = data11.Index[i + 2];
                    }

                    SharpDX.Vector3 tri1 = new SharpDX.Vector3();
                    tri1 = new SharpDX.Vector3();
                    SharpDX.Vector3 tri2 = new SharpDX.Vector3();
                    tri2 = new SharpDX.Vector3();
                    SharpDX.Vector3 tri3 = new SharpDX.Vector3();
                    tri3 = new SharpDX.Vector3();
                    // If no position array exists but Index does, all three corners stay at the
                    // origin and form a degenerate triangle.
                    if (a3DPoints != null)
                    {
                        tri1 = a3DPoints[index1];
                        tri2 = a3DPoints[index2];
                        tri3 = a3DPoints[index3];
                    }
                    else if (data11.V3NCI != null)
                    {
                        tri1 = data11.V3NCI[index1].Position;
                        tri2 = data11.V3NCI[index2].Position;
                        tri3 = data11.V3NCI[index3].Position;
                    }
                    else if (data11.V3CI != null)
                    {
                        tri1 = data11.V3CI[index1].Position;
                        tri2 = data11.V3CI[index2].Position;
                        tri3 = data11.V3CI[index3].Position;
                    }
                    else if (data11.TV3 != null)
                    {
                        tri1.X = data11.TV3[index1].Position.X;
                        tri1.Y = data11.TV3[index1].Position.Y;
                        tri1.Z = data11.TV3[index1].Position.Z;
                        tri2.X = data11.TV3[index2].Position.X;
                        tri2.Y = data11.TV3[index2].Position.Y;
                        tri2.Z = data11.TV3[index2].Position.Z;
                        tri3.X = data11.TV3[index3].Position.X;
                        tri3.Y = data11.TV3[index3].Position.Y;
                        tri3.Z = data11.TV3[index3].Position.Z;
                    }

                    // With returnFirst, the method returns on the first hit in buffer order, which
                    // need not be the nearest; distance and intersectionPoint then describe that
                    // hit. Without it, only strictly closer hits replace the stored one.
                    if (pickRay.Intersects(ref tri1, ref tri2, ref tri3, out intersectionPoint))
                    {
                        dist = SharpDX.Vector3.Distance(pickRay.Position, intersectionPoint);
                        if (dist < distance)
                        {
                            distance = dist;
                            v3IntersectionPoint = intersectionPoint;
                        }

                        if (returnFirst) // true for mouse-over check
                        {
                            return true;
                        }
                    }
                }
            }
            else if (data11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.TriangleStrip)
            {
                // A strip triangle is every run of three consecutive entries, so n entries give n
                // - 2 triangles. With 5 vertices the triples are (0,1,2), (1,2,3) and (2,3,4).
                // Without Index, the counters start at 0, 1 and 2.
                uint index3 = 2;
                uint index1 = 0;
                uint index2 = 1;

                for (int i = 0; i < length - 2; i++)
                {
                    if (data11.Index != null)
                    {
                        index3 = data11.Index[i + 2];
                        index1 = data11.Index[i];
                        index2 = data11.Index[i + 1];
                    }

                    SharpDX.Vector3 tri3 = new SharpDX.Vector3();
                    tri3 = new SharpDX.Vector3();
                    SharpDX.Vector3 tri1 = new SharpDX.Vector3();
                    tri1 = new SharpDX.Vector3();
                    SharpDX.Vector3 tri2 = new SharpDX.Vector3();
                    tri2 = new SharpDX.Vector3();
                    if (a3DPoints != null)
                    {
                        tri3 = a3DPoints[index3];
                        tri1 = a3DPoints[index1];
                        tri2 = a3DPoints[index2];
                    }
                    else if (data11.V3NCI != null)
                    {
                        tri3 = data11.V3NCI[index3].Position;
                        tri1 = data11.V3NCI[index1].Position;
                        tri2 = data11.V3NCI[index2].Position;
                    }
                    else if (data11.V3CI != null)
                    {
                        tri3 = data11.V3CI[index3].Position;
                        tri1 = data11.V3CI[index1].Position;
                        tri2 = data11.V3CI[index2].Position;
                    }
                    else if (data11.TV3 != null)
                    {
                        tri3.X = data11.TV3[index3].Position.X;
                        tri3.Y = data11.TV3[index3].Position.Y;
                        tri3.Z = data11.TV3[index3].Position.Z;
                        tri1.X = data11.TV3[index1].Position.X;
                        tri1.Y = data11.TV3[index1].Position.Y;
                        tri1.Z = data11.TV3[index1].Position.Z;
                        tri2.X = data11.TV3[index2].Position.X;
                        tri2.Y = data11.TV3[index2].Position.Y;
                        tri2.Z = data11.TV3[index2].Position.Z;
                    }


                    if (pickRay.Intersects(ref tri1, ref tri2, ref tri3, out intersectionPoint))
                    {
                        dist = SharpDX.Vector3.Distance(pickRay.Position, intersectionPoint);
                        if (dist < distance)
                        {
                            distance = dist;
                            v3IntersectionPoint = intersectionPoint;
                        }

                        if (returnFirst) return true;
                    }

                    // The counters advance only for unindexed strips. Indexed strips read fresh
                    // values from Index on each pass.
                    if (data11.Index == null)
                    {
                        index3++;
                        index1++;
                        index2++;
                    }
                }
            }
            else if (data11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.LineList ||
                data11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.LineStrip)
            {

            }
            else if (data11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.PointList)
            {
                // Point lists are tested as quads built around each point. The view-projection
                // matrix is transposed and used to project each position, and the projected W then
                // scales the quad together with PointWidth and PointHeight.
                var dataTransformed = m_viewAndProjectionMatrix;
                dataTransformed.Transpose();

                // This path reads positions only from V3CI and takes its length unconditionally,
                // so point lists need V3CI to be non-null.
                length = data11.V3CI.Length;

                float fPointWidth = data11.PointWidth;
                float fPointHeight = data11.PointHeight;

                SharpDX.Matrix matRot = SharpDX.Matrix.RotationZ(cfPI_Per2);

                // Size per back-buffer pixel. For PointWidth 10 and a back buffer 1000 pixels wide
                // this is 0.01, which is later multiplied by each point's W.
                float fWperBBW = 1.0f / m_iBackBufferW * fPointWidth;
                float fHperBBH = 1.0f / m_iBackBufferH * fPointHeight;

                SharpDX.Vector3 v3CamUp = m_matrixView.Up;
                // The camera direction is the reversed pick-ray direction. Crossing it with the
                // view's up vector gives the first quad axis, which is normalized to unit length.
                SharpDX.Vector3 v3CamDir = -pickRay.Direction;
                v3CamDir.Normalize();

                SharpDX.Vector3 v3VecH0;
                SharpDX.Vector3.Cross(ref v3CamDir, ref v3CamUp, out v3VecH0);
                v3VecH0.Normalize();

                // Y
                SharpDX.Vector3 v3VecW90;
                // Each further axis is the previous one transformed by matRot, a rotation about Z
                // by cfPI_Per2. Rotation keeps the unit length.
                SharpDX.Vector3.Transform(ref v3VecH0, ref matRot, out v3VecW90);
                // -X
                SharpDX.Vector3 v3VecH180;
                SharpDX.Vector3.Transform(ref v3VecW90, ref matRot, out v3VecH180);
                // -Y
                SharpDX.Vector3 v3VecW270;
                SharpDX.Vector3.Transform(ref v3VecH180, ref matRot, out v3VecW270);

                for (int i = 0; i < length; ++i)
                {
                    SharpDX.Vector3 v3Pos = new SharpDX.Vector3();
                    v3Pos = new SharpDX.Vector3();
                    if (data11.V3CI != null)
                    {
                        v3Pos = data11.V3CI[i].Position;
                    }

                    SharpDX.Vector4 v4Pos = new SharpDX.Vector4(v3Pos, 1.0f);
                    SharpDX.Vector4 v4ScreenPos;
                    // Only the W component of the projected position is used below.
                    SharpDX.Vector4.Transform(ref v4Pos, ref dataTransformed, out v4ScreenPos);

                    // SCREEN
                    // Vectors along local forward and up axes
                    SharpDX.Vector3 v3FwHalfSize = v3VecW90 * fWperBBW * v4ScreenPos.W;
                    // Because the axes are unit vectors, each half-size vector has length factor
                    // times W. With the 0.01 factor above and W = 5, that length is 0.05.
                    SharpDX.Vector3 v3HalfWRight = v3VecW270 * fWperBBW * v4ScreenPos.W;
                    SharpDX.Vector3 v3HalfHUp = v3VecH0 * fHperBBH * v4ScreenPos.W;
                    SharpDX.Vector3 v3HalfHDn = v3VecH180 * fHperBBH * v4ScreenPos.W;
                    // Each corner is the point position plus one up-or-down half vector and one
                    // side half vector.
                    SharpDX.Vector3 vTL = v3HalfHUp + v3FwHalfSize + v3Pos;
                    SharpDX.Vector3 vTR = v3HalfHUp + v3HalfWRight + v3Pos;
                    SharpDX.Vector3 vBR = v3HalfHDn + v3HalfWRight + v3Pos;
                    SharpDX.Vector3 vBL = v3HalfHDn + v3FwHalfSize + v3Pos;
                    if (pickRay.Intersects(ref vTR, ref vTL, ref vBR, out intersectionPoint))
                    {
                        // Debug.WriteLine is compiled only into builds that define DEBUG.
                        System.Diagnostics.Debug.WriteLine("{0} MouseOverDrawData: {1}", DateTime.Now.ToString(), intersectionPoint);
                        dist = SharpDX.Vector3.Distance(pickRay.Position, intersectionPoint);
                        if (dist < distance)
                        {
                            distance = dist;
                            v3IntersectionPoint = intersectionPoint;
                        }

                        if (returnFirst) return true;
                    }
                }
            }

            // Copies back the nearest hit, or NaN when nothing was hit.
            intersectionPoint = v3IntersectionPoint;
            return distance < float.MaxValue;
        }

        /// <summary>
        /// Finds which cell of a 3D surface grid the pick ray hits by handing a vertex array and
        /// index data to DetectMouseHitCell. iIndicesPerRow is passed through unchanged. The
        /// outputs stay NaN, -1 and -1 when the data is not DrawData11 or no branch calls
        /// DetectMouseHitCell.
        /// </summary>
        public override void IsMouseOverSurfaceSeries3D(RenderingEngine.DrawData drawData, int x, int y, SharpDX.Ray pickRay, int iIndicesPerRow,
            out float distance, out int mouseHitColumn, out int mouseHitRow)
        {
            var data11 = drawData as ElvaRo.RenderingEngine11.DrawData11;
            distance = float.NaN;
            mouseHitColumn = -1;
            mouseHitRow = -1;
            if (data11 == null) return;
            // With an index buffer, OriginalIndex rather than Index is passed, and the arrays are
            // tried in the order V3NCI, TV3, V3NV without checking the topology.
            if (data11.Index != null)
            {
                if (data11.V3NCI != null)
                {
                    DetectMouseHitCell(data11.V3NCI, data11.OriginalIndex, pickRay,
                        iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
                else if (data11.TV3 != null)
                {
                    DetectMouseHitCell(data11.TV3, data11.OriginalIndex, pickRay,
                        iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
                else if (data11.V3NV != null)
                {
                    DetectMouseHitCell(data11.V3NV, data11.OriginalIndex, pickRay,
                        iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
            }
            else if (data11.V3NCI != null)
            {
                // Without an index buffer, only triangle lists are handled and null is passed as
                // the index. The order here is V3NCI, V3NV, then TV3.
                if (data11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.TriangleList)
                {
                    DetectMouseHitCell(data11.V3NCI, null, pickRay,
                        iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
            }
            else if (data11.V3NV != null)
            {
                if (data11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.TriangleList)
                {
                    DetectMouseHitCell(data11.V3NV, null, pickRay,
                        iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
            }
            else if (data11.V3V != null)
            {
                if (data11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.TriangleList)
                { }
            }
            else if (data11.TV3 != null)
            {
                if (data11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.TriangleList)
                {
                    DetectMouseHitCell(data11.TV3, null, pickRay,
                        iIndicesPerRow, out mouseHitColumn, out mouseHitRow, out distance);
                }
            }
        }

        /// <summary>
        /// Checks if the mouse x,y location is over a triangle drawdata
        /// </summary>
        /// <returns>Returns 'true' if vertex x,y is inside triangle indices.</returns>
        public override bool IsMouseOverTriangleDrawData(RenderingEngine.DrawData data, float x, float y, float tolerance, out int triangleHitIndex)
        {
            // triangleHitIndex stays -1 unless a hit returns true. Only triangle lists are tested.
            // Each instance offset is added to every corner, and the first triangle containing (x,
            // y), scanning instances in order, ends the search.
            triangleHitIndex = -1;
            if (float.IsNaN(x))
                return false;
            var data11 = data as ElvaRo.RenderingEngine11.DrawData11;
            if (data11 == null) return false;

            // Z is zeroed once, and only X and Y are rewritten per triangle, so the containment
            // test always works in the plane Z = 0.
            SharpDX.Vector3 s1;
            s1.Z = 0;
            SharpDX.Vector3 s2;
            s2.Z = 0;
            SharpDX.Vector3 s3;
            s3.Z = 0;
            SharpDX.Vector3 p;
            p.X = x;
            p.Y = y;
            p.Z = 0;

            ElvaRo.RenderingDefinitions.PointFloat[] aV2Instances = data11.Instance2DPos;
            // With no instance offsets, a one-element array is used so the triangles are still
            // tested once, using its default element as the offset.
            if (aV2Instances == null || aV2Instances.Length < 1)
                aV2Instances = new ElvaRo.RenderingDefinitions.PointFloat[1];

            for (int ii = 0; ii < aV2Instances.Length; ++ii)
            {
                float xoffset = aV2Instances[ii].X;
                float yoffset = aV2Instances[ii].Y;

                switch (data11.PrimitiveTopology)
                {
                    case SharpDX.Direct3D.PrimitiveTopology.TriangleList:
                        {
                            bool bIndSuccess = false;
                            int indexCount = 0;
                            // An empty Index counts as absent. The vertices are then taken three
                            // at a time in order, and count is the vertex count.
                            if (data11.Index != null && data11.Index.Length != 0)
                            {
                                bIndSuccess = true;
                                indexCount = data11.Index.Length;
                            }

                            // check texcoords first
                            if (data11.TV2 != null && data11.TV2.Length >= 3)
                            {
                                TextureVector2[] tab = data11.TV2;
                                int count = tab.Length;
                                if (bIndSuccess)
                                    count = indexCount;
                                // test is the last start position that still has a full triangle.
                                // For a count of 7 it is 4, so triangles start at 0 and 3, and the
                                // pass at 6 breaks before reading past the end.
                                int test = count - 3;
                                for (int i = 0; i < count; )
                                {
                                    int index1 = i;
                                    int index2 = i + 1;
                                    int index3 = i + 2;
                                    if (test < i)
                                        break;

                                    if (bIndSuccess)
                                    {
                                        index1 = (int)data11.Index[i];
                                        index2 = (int)data11.Index[i + 1];
                                        index3 = (int)data11.Index[i + 2];
                                    }

                                    // try to rule out since a point cannot be inside these volumes
                                    if (x < (tab[index1].X + xoffset) && x < (tab[index2].X + xoffset) && x < (tab[index3].X + xoffset)
                                        || (tab[index1].X + xoffset) < x && (tab[index2].X + xoffset) < x && (tab[index3].X + xoffset) < x
                                        || y < (tab[index1].Y + yoffset) && y < (tab[index2].Y + yoffset) && y < (tab[index3].Y + yoffset)
                                        || (tab[index1].Y + yoffset) < y && (tab[index2].Y + yoffset) < y && (tab[index3].Y + yoffset) < y
                                        )
                                    {
                                    }
                                    else                            // triangle volume is big enough, check if point is right
                                    {
                                        // Reached only when the point is not strictly beyond all
                                        // three shifted corners on one side in X or Y. For x = 5
                                        // and corner X values 6, 7 and 8, the triangle is skipped
                                        // without the full test.
                                        s1.X = tab[index1].X + xoffset;
                                        s1.Y = tab[index1].Y + yoffset;

                                        s2.X = tab[index2].X + xoffset;
                                        s2.Y = tab[index2].Y + yoffset;

                                        s3.X = tab[index3].X + xoffset;
                                        s3.Y = tab[index3].Y + yoffset;

                                        // tolerance is handed to CheckIfPointIsInsideTriangle
                                        // unchanged.
                                        if (CheckIfPointIsInsideTriangle(s1, s2, s3, p, tolerance))
                                        {
                                            // Indexed data reports i / 3, so the triangle starting
                                            // at i = 6 gives 2. Unindexed data reports i itself,
                                            // so the same triangle gives 6.
                                            triangleHitIndex = ((bIndSuccess) ? i / 3 : i);
                                            return true;
                                        }
                                    }
                                    // The step sits at the end of the loop so the break above sees
                                    // the start of the next triangle.
                                    i += 3;
                                }
                            }
                            else if (data11.V2CI != null && data11.V2CI.Length >= 3)
                            {
                                Vector2ColorInt[] tab = data11.V2CI;
                                int count = tab.Length;
                                if (bIndSuccess)
                                    count = indexCount;
                                int test = count - 3;
                                for (int i = 0; i < count; i += 3)
                                {
                                    int index1 = i;
                                    int index2 = i + 1;
                                    int index3 = i + 2;
                                    if (bIndSuccess)
                                    {
                                        index1 = (int)data11.Index[i];
                                        index2 = (int)data11.Index[i + 1];
                                        index3 = (int)data11.Index[i + 2];
                                    }

                                    // In this branch the offsets are applied before the rejection
                                    // test, which then compares the point against the shifted
                                    // corners directly.
                                    s1.X = tab[index1].X + xoffset;
                                    s1.Y = tab[index1].Y + yoffset;

                                    s2.X = tab[index2].X + xoffset;
                                    s2.Y = tab[index2].Y + yoffset;

                                    s3.X = tab[index3].X + xoffset;
                                    s3.Y = tab[index3].Y + yoffset;

                                    // try to rule out since a point cannot be inside these volumes
                                    if (x < (s1.X) && x < (s2.X) && x < (s3.X)
                                        || (s1.X) < x && (s2.X) < x && (s3.X) < x
                                        || y < (s1.Y) && y < (s2.Y) && y < (s3.Y)
                                        || (s1.Y) < y && (s2.Y) < y && (s3.Y) < y
                                        )
                                    {
                                    }
                                    else                            // triangle volume is big enough, check if point is right
                                    {
                                        if (CheckIfPointIsInsideTriangle(s1, s2, s3, p, tolerance))
                                        {
                                            // The reported index is the first corner's vertex
                                            // index divided by three with integer division, so an
                                            // index1 of 7 gives 2.
                                            triangleHitIndex = index1 / 3;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Ray-picks volume data against a triangle mesh of its boundary and returns whether a
        /// counted hit was found. With returnFirst, it returns true on the first intersected
        /// triangle.
        /// </summary>
        public override bool IsMouseOverVolumeData(RenderingEngine.VolumeData drawData, float x, float y,
            SharpDX.Ray pickRay, SharpDX.Vector3[] aV3NormalTextured, SharpDX.Vector3[] aV3NormalNonTextured, out float distance,
            bool returnFirst)
        {
            distance = float.MaxValue;
            var volumeData = drawData;
            if (volumeData == null) return false;

            float dist = 0;
            SharpDX.Vector3[] a3DPoints = null;
            if (aV3NormalTextured != null)
                a3DPoints = aV3NormalTextured;
            else if (aV3NormalNonTextured != null)
                a3DPoints = aV3NormalNonTextured;
            else if (volumeData.m_boundaries != null)
            {
                // When no points are supplied, the boundary vertices are scaled per axis by the
                // slice range: a negative coordinate by m_sliceRangeMin and a non-negative one by
                // m_sliceRangeMax. For X = -1 and a minimum X of 0.2 the result is -0.2; for X = 1
                // and a maximum X of 0.8 it is 0.8.
                List<SharpDX.Vector3> m_aV3Converted = new List<SharpDX.Vector3>();
                foreach (RenderingEngine.VolumeData.Vector3Normal3 bv in volumeData.m_boundaries)
                {
                    RenderingEngine.VolumeData.Vector3Normal3 V3Bound = bv;
                    SharpDX.Vector3 convV = new SharpDX.Vector3(V3Bound.Position.X, V3Bound.Position.Y, V3Bound.Position.Z);
                    if (V3Bound.Position.X < 0)
                        convV.X *= volumeData.m_sliceRangeMin.X;
                    else
                        convV.X *= volumeData.m_sliceRangeMax.X;
                    if (V3Bound.Position.Y < 0)
                        convV.Y *= volumeData.m_sliceRangeMin.Y;
                    else
                        convV.Y *= volumeData.m_sliceRangeMax.Y;
                    if (V3Bound.Position.Z < 0)
                        convV.Z *= volumeData.m_sliceRangeMin.Z;
                    else
                        convV.Z *= volumeData.m_sliceRangeMax.Z;
                    m_aV3Converted.Add(convV);
                }
                a3DPoints = m_aV3Converted.ToArray();
            }

            if (a3DPoints != null)
            {
                int numTris = 0;
                // Triangles come from m_index when present, otherwise from each three consecutive
                // points. Every index must lie inside a3DPoints.
                if (volumeData.m_index != null)
                    numTris = volumeData.m_index.Length;
                else
                    numTris = a3DPoints.Length;
                for (int i = 0; i < numTris - 2; i += 3)
                {
                    uint p1 = (uint)i;
                    uint p2 = (uint)(i + 1);
                    uint p3 = (uint)(i + 2);
                    if (volumeData.m_index != null)
                    {
                        p1 = volumeData.m_index[i];
                        p2 = volumeData.m_index[i + 1];
                        p3 = volumeData.m_index[i + 2];
                    }
                    SharpDX.Vector3 intersectionPos;
                    // RayIntersectsTriangle gives the hit in the points' own space. Its dist
                    // output is not used for the result.
                    if (RenderingEngine.RenderingEngineBase.RayIntersectsTriangle(ref pickRay, ref a3DPoints[p1], ref a3DPoints[p2], ref a3DPoints[p3],
                        out dist, out intersectionPos))
                    {
                        SharpDX.Vector3 worldPos;
                        // The hit is moved to world space with m_worldMatrix and measured to
                        // m_eyePosition. Because the test uses &&, a hit with any world coordinate
                        // equal to zero, such as (0, 2, 3), leaves distance unchanged.
                        SharpDX.Vector3.TransformCoordinate(ref intersectionPos, ref m_worldMatrix, out worldPos);
                        if (worldPos.X != 0 && worldPos.Y != 0 && worldPos.Z != 0)
                            distance = (float)Math.Sqrt(Math.Pow(worldPos.X - m_eyePosition.X, 2) + Math.Pow(worldPos.Y - m_eyePosition.Y, 2) + Math.Pow(worldPos.Z - m_eyePosition.Z, 2));
                        if (returnFirst)
                        {
                            return true;
                        }
                    }
                }
            }
            // A hit excluded by the zero-coordinate rule still returns true when returnFirst is
            // set, but does not count here otherwise.
            return distance < float.MaxValue;
        }


        /// <summary>
        /// Walks the mesh chain from mesh through Next and returns whether any triangle-list mesh
        /// was hit. distance is the nearest world-space eye distance across all meshes.
        /// </summary>
        public override bool IsMouseOverEngineMesh(RenderingEngine.EngineMesh mesh, float x, float y, SharpDX.Ray pickRay,
            out float distance, out RenderingEngine.EngineMesh mouseOverMesh)
        {
            distance = float.MaxValue;
            mouseOverMesh = null;
            // This is a hard cast, so DrawData of another type throws. A null DrawData on the
            // first mesh returns false without walking the chain, while later null entries are
            // skipped.
            var data11 = (DrawData11)mesh.DrawData;
            if (data11 == null) return false;

            RenderingEngine.EngineMesh lastMesh = mesh;
            // verticeCount is the running total of the lengths of earlier meshes, added to index1
            // as an offset across the whole chain. For two meshes of 36 indices each, the second
            // mesh's triangles start at 36.
            uint verticeCount = 0;
            while (lastMesh != null)
            {
                data11 = (DrawData11)lastMesh.DrawData;
                if (data11 == null)
                {
                    lastMesh = lastMesh.Next;
                    continue;
                }
                int length = 0;
                if (data11.Index != null)
                    length = data11.Index.Length;
                else
                {
                    if (data11.V3NCI != null)
                        length = data11.V3NCI.Length;
                    else if (data11.V3CI != null)
                        length = data11.V3CI.Length;
                    else if (data11.TV3 != null)
                        length = data11.TV3.Length;
                }
                if (data11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.TriangleList)
                {
                    SharpDX.Vector3 currentIntersectPoint, tempIntersectPoint;
                    tempIntersectPoint = new SharpDX.Vector3();
                    // currentDist is passed by ref and persists across this mesh's triangles.
                    // minDist and tempIntersectPoint keep the nearest point reported for the mesh.
                    float currentDist = float.MaxValue;
                    float minDist = float.MaxValue;
                    // As with the other triangle loops, the comparison is done in long, so fewer
                    // than three entries gives no iteration.
                    for (uint i = 0; i < length - 2; i += 3)
                    {
                        uint index1 = i;
                        uint index2 = i + 1;
                        uint index3 = i + 2;

                        if (data11.Index != null)
                        {
                            index1 = data11.Index[i];
                            index2 = data11.Index[i + 1];
                            index3 = data11.Index[i + 2];
                        }

                        SharpDX.Vector3 tempVector1, tempVector2, tempVector3;
                        if (data11.V3NCI != null)
                        {
                            tempVector1 = data11.V3NCI[index1].Position;
                            tempVector2 = data11.V3NCI[index2].Position;
                            tempVector3 = data11.V3NCI[index3].Position;
                        }
                        else if (data11.V3CI != null)
                        {
                            tempVector1 = data11.V3CI[index1].Position;
                            tempVector2 = data11.V3CI[index2].Position;
                            tempVector3 = data11.V3CI[index3].Position;
                        }
                        else if (data11.TV3 != null)
                        {
                            tempVector1 = new SharpDX.Vector3(data11.TV3[index1].Position.X, data11.TV3[index1].Position.Y, data11.TV3[index1].Position.Z);
                            tempVector2 = new SharpDX.Vector3(data11.TV3[index2].Position.X, data11.TV3[index2].Position.Y, data11.TV3[index2].Position.Z);
                            tempVector3 = new SharpDX.Vector3(data11.TV3[index3].Position.X, data11.TV3[index3].Position.Y, data11.TV3[index3].Position.Z);
                        }
                        else
                        {
                            // With no position array, each triangle is three points at the origin.
                            tempVector3 = new SharpDX.Vector3();
                            tempVector1 = tempVector2 = tempVector3;
                        }
                        // The head mesh, not lastMesh, is passed here, and mouseOverMesh is passed
                        // by ref so this call can set the reported mesh.
                        currentIntersectPoint = RenderingEngine.RenderingEngineBase.CheckIntersectionPoint(mesh, ref pickRay, ref currentDist, ref mouseOverMesh, verticeCount + index1, ref tempVector1, ref tempVector2, ref tempVector3);
                        if (currentDist < minDist)
                        {
                            minDist = currentDist;
                            tempIntersectPoint = currentIntersectPoint;
                        }
                    }
                    if (minDist < float.MaxValue)
                    {
                        SharpDX.Vector3 worldPos;
                        SharpDX.Vector3.TransformCoordinate(ref tempIntersectPoint, ref m_worldMatrix, out worldPos);
                        // A world hit exactly at the origin is not used as the distance, and a
                        // farther hit in a later mesh does not replace a nearer one.
                        if (worldPos.X != 0 || worldPos.Y != 0 || worldPos.Z != 0)
                            distance = Math.Min(distance, (float)Math.Sqrt(Math.Pow(worldPos.X - m_eyePosition.X, 2) + Math.Pow(worldPos.Y - m_eyePosition.Y, 2) + Math.Pow(worldPos.Z - m_eyePosition.Z, 2)));
                    }
                }
                // Added after the mesh is processed, so its own triangles use only the total of
                // earlier meshes. Every mesh adds its length, whatever its topology.
                verticeCount += (uint)length;
                lastMesh = lastMesh.Next;
            }

            return distance < float.MaxValue;
        }

        /// <summary>
        /// A negative handle counts as disposed without a lookup. Otherwise the texture counts as
        /// disposed when the looked-up item is null or not a TextureUV, because the as cast then
        /// yields null.
        /// </summary>
        public override bool IsTextureDisposed(int texture)
        {
            if (texture < 0) return true;
            var tex = m_TextureUVContainer.GetItem(texture) as TextureUV;
            return IsTextureDisposed(tex);
        }

        /// <summary>
        /// A TextureUV counts as disposed when it is null, holds no Direct3D texture, or that
        /// texture reports IsDisposed.
        /// </summary>
        private bool IsTextureDisposed(TextureUV t)
        {
            return t == null || IsTextureDisposed(t.m_texture);
        }

        private bool IsTextureDisposed(SharpDX.Direct3D11.Texture2D t)
        {
            return t == null || t.IsDisposed;
        }


        /// <summary>
        /// Returns true if using hardware rendering
        /// </summary>
        /// <returns></returns>
        public override bool IsUsingHardwareRendering()
        {
            // Reports the stored hardware-device flag without querying the device.
            return m_bHardwareDevice;
        }

        /// <summary>
        /// Returns true if the device exists and is not disposed
        /// </summary>
        /// <returns></returns>
        public override bool IsValidDevice()
        {
            // Valid only while the device exists, the device is not disposed, and the engine's own
            // disposed flag is clear.
            return m_device != null && !m_device.IsDisposed && !m_bDisposed;
        }

        #endregion

        #endregion
    }
}
