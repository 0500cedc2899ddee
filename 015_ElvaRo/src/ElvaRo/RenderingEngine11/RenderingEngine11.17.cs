/*
 * Builds a non-indexed triangle list for a 3D pie slice: a wedge around a vertical axis whose
 * outer top and bottom edges are rounded. A cross-section profile of the rounded rim is computed
 * once in the XY plane at angle zero. It is then rotated about Y to the start angle, to each
 * sector boundary and to the end angle. Neighbouring rotated copies are joined with triangles into
 * the floor, roof, rounded corners and outer wall, and two flat caps close the straight sides.
 * Every vertex gets the same color and a center X/Z offset, and normals are computed only after
 * all positions are written.
 */
using System;
using System.Runtime.InteropServices;
using ElvaRo.RenderingEngine;

using LD = ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using SharpDX.DXGI;
using Buffer = SharpDX.Direct3D11.Buffer;
using DXGI_FORMAT = ElvaRo.RenderingDefinitions.DXGI_FORMAT;
using ElvaRo.RenderingEngine11.Helpers;
using ElvaRo.RenderingDefinitions;
using RDColorF = ElvaRo.RenderingDefinitions.ColorF;
using RDColor = ElvaRo.RenderingDefinitions.ColorRD;

namespace ElvaRo.RenderingEngine11
{
    partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {

        #region MakePieSliceDrawData3D
        /// <summary>
        /// The slice spans startAngle to endAngle in sectorCount equal steps; roundCount sets how
        /// many segments approximate each quarter-circle corner. The three out vectors are
        /// reference points rotated to angles derived from the start, end and mid angle.
        /// </summary>
        public override DrawData MakePieSliceDrawData3D(float radius, float height, float cornerRadius, int sectorCount, int roundCount, double startAngle, double endAngle, Vector3 center, RDColor color, out Vector3 vectorCenter, out Vector3 vectorDirectionStart, out Vector3 vectorDirectionEnd)
        {
            // One packed color is shared by every vertex and passed by ref to each vertex
            // constructor.
            int intColor = color.ToArgb();
            

            // cornerRadius is capped at half the height so the bottom and top corner arcs cannot
            // overlap; the check after bottomD and topD applies the same cap using those computed
            // levels.
            if (height < cornerRadius / 2) cornerRadius = height / 2;
            // At least one segment per corner keeps dx finite and gives each arc two or more
            // points.
            if (roundCount < 1) roundCount = 1;

            // Absolute Y levels of floor and roof, centered on center.Y. Y values go into vertices
            // unchanged; only X and Z get the center offset after rotation.
            float bottomD = center.Y - height / 2;
            float topD = center.Y + height / 2;
            if ((topD - bottomD) / 2 < cornerRadius) cornerRadius = (topD - bottomD) / 2;

            // Y of the centers of the bottom and top corner arcs.
            float bottomRounD = (float)(bottomD + cornerRadius);
            float topRounD = (float)(topD - cornerRadius);

            // Offsets added to every vertex after rotation, because all rotations turn about the
            // origin's Y axis and the slice must pivot around center.
            float x = center.X;
            float z = center.Z;

            // final shape template
            double dx = Math.PI / roundCount / 2;
            // Holds roundCount+1 bottom-arc points followed by roundCount+1 top-arc points, each
            // step dx being a quarter turn split by roundCount. For example, roundCount 2 gives dx
            // = π/4 and 6 points: the bottom arc at 3π/2, 7π/4 and a snapped 0, and the top arc at
            // 0, π/4 and a last angle snapped to PI_Per2Double.
            int templtCnt = (roundCount + 1) * 2;
            Vector3[] templt = new Vector3[templtCnt];
            float tx = 0;
            float ty = 0;
            int k = 0;

            // Axis point on the floor: the apex of every floor wedge and a corner of the inner cap
            // rectangles.
            Vector3 pntD = new Vector3(0, bottomD, 0);

            // Center of the bottom corner arc. Its arc runs from the floor point at radius −
            // cornerRadius to the outer wall at radius.
            Vector3 pntBR = new Vector3(radius - cornerRadius, bottomRounD, 0);
            double angleBR = 3 * Math.PI / 2;
            for (int i = 0; i < roundCount + 1; i++)
            {
                // The last point is snapped to 0 instead of the summed 3π/2 + roundCount·dx, which
                // is 2π in exact math with the same cosine and sine. This removes rounding drift
                // so the arc ends exactly on the wall.
                if (i == roundCount) angleBR = 0;
                tx = radius - cornerRadius + (float)(Math.Cos(angleBR) * cornerRadius);
                ty = bottomRounD + (float)(Math.Sin(angleBR) * cornerRadius);
                // k reaches roundCount+1 here and keeps counting through the top arc, ending at
                // the template length.
                templt[k++] = new Vector3(tx, ty, 0);
                angleBR += dx;
            }
            bottomRounD = (float)(bottomD + cornerRadius);
            topRounD = (float)(topD - cornerRadius);

            // Center of the top corner arc. It runs from the wall at angle 0 up to the roof point,
            // so templt[roundCount] and templt[roundCount+1] bound the straight vertical wall
            // between the two arcs.
            Vector3 pntTR = new Vector3(radius - cornerRadius, topRounD, 0);
            double angleTR = 0;
            for (int i = 0; i < roundCount + 1; i++)
            {
                // Final top point is snapped to PI_Per2Double rather than taken from the summed
                // steps.
                if (i == roundCount) angleTR = PI_Per2Double;
                tx = radius - cornerRadius + (float)(Math.Cos(angleTR) * cornerRadius);
                ty = topRounD + (float)(Math.Sin(angleTR) * cornerRadius);
                templt[k++] = new Vector3(tx, ty, 0);
                angleTR += dx;
            }

            // Axis point on the roof, the apex of every roof wedge.
            Vector3 pntT = new Vector3(0, topD, 0);


            // angle is the start of the current sector during the sector loop.
            double angle = startAngle;

            // rotate template
            Matrix mBegin = Matrix.RotationY((float)angle);
            // templtEnd is scratch for each sector's end boundary. templtBegin starts as the
            // profile rotated to startAngle and is later swapped with templtEnd.
            Vector3[] templtEnd = new Vector3[templt.Length];
            Vector3[] templtBegin = new Vector3[templt.Length];
            Vector3.TransformCoordinate(templt, ref mBegin, templtBegin);

            // The two arc centers are rotated to startAngle, and below to endAngle, because they
            // are the fan apexes of the corner pieces on each cap.
            Vector3[] pntArr = new Vector3[] {pntBR, pntTR};
            Vector3[] pntBeginRound = new Vector3[pntArr.Length];
            Vector3.TransformCoordinate(pntArr, ref mBegin, pntBeginRound);

            // rotate template for end angle
            Matrix mEnd = Matrix.RotationY((float)endAngle);
            Vector3[] pntEndRound = new Vector3[pntArr.Length];
            Vector3.TransformCoordinate(pntArr, ref mEnd, pntEndRound);

            // calculate rotated direction vectors
            Matrix mVectorStart = Matrix.RotationY((float)(startAngle - PI_Per2Double));
            // Reference point at center.X + radius/2 and mid height. It is rotated one
            // PI_Per2Double step before startAngle for vectorDirectionStart and one after endAngle
            // for vectorDirectionEnd.
            Vector3 vectDirectionBegin = new Vector3(center.X + radius / 2, (topD + bottomD) / 2, 0);
            Vector3.TransformCoordinate(ref vectDirectionBegin, ref mVectorStart, out vectorDirectionStart);
            Matrix mVectorEnd = Matrix.RotationY((float)(endAngle + PI_Per2Double));
            Vector3.TransformCoordinate(ref vectDirectionBegin, ref mVectorEnd, out vectorDirectionEnd);
            // The float cast binds before the division, so the mid angle is the float sum halved.
            // vectorCenter starts at half the arc-center distance, at mid height, and is rotated
            // to that angle.
            Matrix mVectorCenter = Matrix.RotationY((float)(startAngle + endAngle) / 2);
            vectorCenter = new Vector3(pntTR.X / 2, (bottomD + topD) / 2, 0);
            Vector3.TransformCoordinate(ref vectorCenter, ref mVectorCenter, out vectorCenter);



            // 3 groups (sides + corners + bases)
            int trianglesCount =
                2 * (roundCount * 2 * 3 + 12) // middle disk + surface round corner + surface straight
                + 
                sectorCount * (
                    12 + roundCount * 2 * 6);           // surface round corner + round corner edge + rounded ends
                
                 

            // The array holds vertices, three per triangle. Each cap needs 6·roundCount for two
            // corner fans plus 12 for two rectangles. Each sector needs 3 floor + 6·roundCount
            // bottom corner + 6 wall + 6·roundCount top corner + 3 roof. For roundCount 2 and
            // sectorCount 4 that is 2·24 + 4·36 = 192 vertices, 64 triangles. Any change to the
            // emitted triangles must keep this sum in step.
            Vector3Normal3ColorInt[] threeGroups = new Vector3Normal3ColorInt[trianglesCount];

            // dst is the write cursor into the vertex array; i1 walks template indices.
            int dst = 0;
            int i1 = 0;
            // Start cap, bottom corner: a fan from the rotated bottom arc center over consecutive
            // bottom-arc points.
            for (int i = 0; i < roundCount; i++)
            {
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    pntBeginRound[0].X + x, pntBeginRound[0].Y, pntBeginRound[0].Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtBegin[i1].X + x, templtBegin[i1].Y, templtBegin[i1].Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtBegin[i1 + 1].X + x, templtBegin[i1 + 1].Y, templtBegin[i1 + 1].Z + z,
                    ref intColor);
                i1++;
            }
            // Skips from roundCount to roundCount+1 so the top fan starts at the first top-arc
            // point; the wall rectangle covers the gap between the arcs.
            i1++;

            // Start cap, top corner: a fan from the rotated top arc center.
            for (int i = 0; i < roundCount; i++)
            {
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    pntBeginRound[1].X + x, pntBeginRound[1].Y, pntBeginRound[1].Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtBegin[i1].X + x, templtBegin[i1].Y, templtBegin[i1].Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtBegin[i1 + 1].X + x, templtBegin[i1 + 1].Y, templtBegin[i1 + 1].Z + z,
                    ref intColor);
                i1++;
            }

            // mid Vector3[2]
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                pntBeginRound[0].X + x, pntBeginRound[0].Y, pntBeginRound[0].Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                templtBegin[roundCount].X + x, templtBegin[roundCount].Y, templtBegin[roundCount].Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                pntBeginRound[1].X + x, pntBeginRound[1].Y, pntBeginRound[1].Z + z,
                ref intColor);

            // With the previous triangle, this fills the rectangle bounded by the two arc centers
            // and the wall ends templt[roundCount] and templt[roundCount+1].
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                pntBeginRound[1].X + x, pntBeginRound[1].Y, pntBeginRound[1].Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                templtBegin[roundCount].X + x, templtBegin[roundCount].Y, templtBegin[roundCount].Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                templtBegin[roundCount + 1].X + x, templtBegin[roundCount + 1].Y, templtBegin[roundCount + 1].Z + z,
                ref intColor);

            // mid Vertex 2
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                pntT.X + x, pntT.Y, pntT.Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                pntD.X + x, pntD.Y, pntD.Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                templtBegin[0].X + x, templtBegin[0].Y, templtBegin[0].Z + z,
                ref intColor);

            // With the previous triangle, this covers the inner rectangle from the axis out to
            // templt[0] and templt[k−1], the floor and roof points at radius − cornerRadius. The
            // two rectangles and two fans form the whole flat start face.
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                pntT.X + x, pntT.Y, pntT.Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                templtBegin[0].X + x, templtBegin[0].Y, templtBegin[0].Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                templtBegin[k - 1].X + x, templtBegin[k - 1].Y, templtBegin[k - 1].Z + z,
                ref intColor);


            // Angular width of each sector; for example, 0 to π/2 with sectorCount 4 gives π/8.
            double astep = (endAngle - startAngle) / sectorCount;
            for (int i = 0; i < sectorCount; i++)
            {
                // On the last sector, angle is reset so that angle + astep lands exactly on
                // endAngle, dropping drift from repeated additions.
                if (i == sectorCount - 1) angle = endAngle - astep;


                // Only the end boundary is rotated per sector; the begin boundary is reused from
                // the previous sector through the swap below.
                mBegin = Matrix.RotationY((float)(angle + astep));
                Vector3.TransformCoordinate(templt, ref mBegin, templtEnd);

                i1 = 0;

                // Floor wedge from the floor axis point to the begin and end copies of templt[0].
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    pntD.X + x, pntD.Y, pntD.Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtEnd[i1].X + x, templtEnd[i1].Y, templtEnd[i1].Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtBegin[i1].X + x, templtBegin[i1].Y, templtBegin[i1].Z + z,
                    ref intColor);

                // Bottom corner strip: each pair of neighbouring arc points on the begin and end
                // boundaries forms a quad split into two triangles.
                for (int j = 0; j < roundCount; j++)
                {
                    threeGroups[dst++] = new Vector3Normal3ColorInt(
                        templtBegin[i1].X + x, templtBegin[i1].Y, templtBegin[i1].Z + z,
                        ref intColor);
                    threeGroups[dst++] = new Vector3Normal3ColorInt(
                        templtEnd[i1].X + x, templtEnd[i1].Y, templtEnd[i1].Z + z,
                        ref intColor);
                    threeGroups[dst++] = new Vector3Normal3ColorInt(
                        templtBegin[i1 + 1].X + x, templtBegin[i1 + 1].Y, templtBegin[i1 + 1].Z + z,
                        ref intColor);
                    threeGroups[dst++] = new Vector3Normal3ColorInt(
                        templtBegin[i1 + 1].X + x, templtBegin[i1 + 1].Y, templtBegin[i1 + 1].Z + z,
                        ref intColor);
                    threeGroups[dst++] = new Vector3Normal3ColorInt(
                        templtEnd[i1].X + x, templtEnd[i1].Y, templtEnd[i1].Z + z,
                        ref intColor);
                    threeGroups[dst++] = new Vector3Normal3ColorInt(
                        templtEnd[i1 + 1].X + x, templtEnd[i1 + 1].Y, templtEnd[i1 + 1].Z + z,
                        ref intColor);
                    i1++;
                }

                // i1 equals roundCount here, so this quad joins the bottom arc's last point to the
                // top arc's first point, forming the straight outer wall.
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtBegin[i1].X + x, templtBegin[i1].Y, templtBegin[i1].Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtEnd[i1].X + x, templtEnd[i1].Y, templtEnd[i1].Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtBegin[i1 + 1].X + x, templtBegin[i1 + 1].Y, templtBegin[i1 + 1].Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtBegin[i1 + 1].X + x, templtBegin[i1 + 1].Y, templtBegin[i1 + 1].Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtEnd[i1].X + x, templtEnd[i1].Y, templtEnd[i1].Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtEnd[i1 + 1].X + x, templtEnd[i1 + 1].Y, templtEnd[i1 + 1].Z + z,
                    ref intColor);

                // Top corner strip. i1 is advanced before use, so it runs from roundCount+1 to
                // 2·roundCount, each time paired with the next point.
                for (int j = 0; j < roundCount; j++)
                {
                    i1++;

                    threeGroups[dst++] = new Vector3Normal3ColorInt(
                        templtBegin[i1].X + x, templtBegin[i1].Y, templtBegin[i1].Z + z,
                        ref intColor);
                    threeGroups[dst++] = new Vector3Normal3ColorInt(
                        templtEnd[i1].X + x, templtEnd[i1].Y, templtEnd[i1].Z + z,
                        ref intColor);
                    threeGroups[dst++] = new Vector3Normal3ColorInt(
                        templtBegin[i1 + 1].X + x, templtBegin[i1 + 1].Y, templtBegin[i1 + 1].Z + z,
                        ref intColor);
                    threeGroups[dst++] = new Vector3Normal3ColorInt(
                        templtBegin[i1 + 1].X + x, templtBegin[i1 + 1].Y, templtBegin[i1 + 1].Z + z,
                        ref intColor);
                    threeGroups[dst++] = new Vector3Normal3ColorInt(
                        templtEnd[i1].X + x, templtEnd[i1].Y, templtEnd[i1].Z + z,
                        ref intColor);
                    threeGroups[dst++] = new Vector3Normal3ColorInt(
                        templtEnd[i1 + 1].X + x, templtEnd[i1 + 1].Y, templtEnd[i1 + 1].Z + z,
                        ref intColor);
                }

                // i1 becomes k−1, the roof end of the top arc, for the roof wedge.
                i1++;

                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    pntT.X + x, pntT.Y, pntT.Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtBegin[i1].X + x, templtBegin[i1].Y, templtBegin[i1].Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtEnd[i1].X + x, templtEnd[i1].Y, templtEnd[i1].Z + z,
                    ref intColor);

                // copy new template
                Vector3[] tmp = templtBegin;
                // Swapping instead of copying makes this sector's end the next sector's begin and
                // recycles the old array as scratch. After the final sector, templtBegin holds the
                // profile at endAngle, which the end cap uses.
                templtBegin = templtEnd;
                templtEnd = tmp;

                angle += astep;
            }


            // End cap: the same pieces as the start cap, built from pntEndRound and the endAngle
            // profile. The last two vertices of each triangle are swapped relative to the start
            // cap, so every end-cap triangle winds the opposite way.
            i1 = 0;
            for (int i = 0; i < roundCount; i++)
            {

                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    pntEndRound[0].X + x, pntEndRound[0].Y, pntEndRound[0].Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtBegin[i1 + 1].X + x, templtBegin[i1 + 1].Y, templtBegin[i1 + 1].Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtBegin[i1].X + x, templtBegin[i1].Y, templtBegin[i1].Z + z,
                    ref intColor);
                i1++;
            }
            // Skips to the first top-arc point, as on the start cap.
            i1++;
            for (int i = 0; i < roundCount; i++)
            {
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    pntEndRound[1].X + x, pntEndRound[1].Y, pntEndRound[1].Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtBegin[i1 + 1].X + x, templtBegin[i1 + 1].Y, templtBegin[i1 + 1].Z + z,
                    ref intColor);
                threeGroups[dst++] = new Vector3Normal3ColorInt(
                    templtBegin[i1].X + x, templtBegin[i1].Y, templtBegin[i1].Z + z,
                    ref intColor);
                i1++;
            }

            // mid vertex 3
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                pntEndRound[0].X + x, pntEndRound[0].Y, pntEndRound[0].Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                pntEndRound[1].X + x, pntEndRound[1].Y, pntEndRound[1].Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                templtBegin[roundCount].X + x, templtBegin[roundCount].Y, templtBegin[roundCount].Z + z,
                ref intColor);


            // With the previous triangle, this is the reversed-winding rectangle between the end
            // arc centers and the wall ends.
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                pntEndRound[1].X + x, pntEndRound[1].Y, pntEndRound[1].Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                templtBegin[roundCount + 1].X + x, templtBegin[roundCount + 1].Y, templtBegin[roundCount + 1].Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                templtBegin[roundCount].X + x, templtBegin[roundCount].Y, templtBegin[roundCount].Z + z,
                ref intColor);

            // mid vertex 4
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                pntT.X + x, pntT.Y, pntT.Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                templtBegin[0].X + x, templtBegin[0].Y, templtBegin[0].Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                pntD.X + x, pntD.Y, pntD.Z + z,
                ref intColor);

            // With the previous triangle, this is the reversed-winding inner rectangle from the
            // axis to templt[0] and templt[k−1].
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                pntT.X + x, pntT.Y, pntT.Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                templtBegin[k - 1].X + x, templtBegin[k - 1].Y, templtBegin[k - 1].Z + z,
                ref intColor);
            threeGroups[dst++] = new Vector3Normal3ColorInt(
                templtBegin[0].X + x, templtBegin[0].Y, templtBegin[0].Z + z,
                ref intColor);



            // Packaged as a non-indexed triangle list over the V3NCI vertex array. VertexCount is
            // the array length, which equals the triangles written only while the count formula
            // matches the emitting code.
            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            dd.V3NCI = threeGroups;
            dd.VertexStride = Marshal.SizeOf(typeof(Vector3Normal3ColorInt));
            dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            dd.VertexCount = threeGroups.Length;

            // Normals are filled in only now, from the finished positions, because each vertex was
            // constructed from a position and color alone.
            CalculateNormalsForNonIndexedTriangles(dd.V3NCI, true, dd.PrimitiveTopology == PrimitiveTopology.TriangleList);

            return dd;
        }
        #endregion
    }
}
