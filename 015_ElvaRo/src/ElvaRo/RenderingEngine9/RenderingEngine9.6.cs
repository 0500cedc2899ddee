/*
 * Builds DirectX triangle-list draw data for a rounded ring sector swept around the Y axis, for a
 * polygon given as ready triangle corners, and for a wall joined from two vertex arrays, and
 * refreshes world-space copies of a draw data's vertex positions. Each builder creates a
 * DrawData3DDirectX bound to this engine, marks it TriangleListPrimitives and fills
 * PrimitiveVerticesWithNormals as a flat, non-indexed list in which every three consecutive
 * entries form one triangle. Normals are either computed over the finished list by
 * CalculateNormalsForNonIndexedTriangleList or copied from input vertices. The methods share no
 * fields; data moves only through parameters, out and ref arguments and the returned objects.
 */
namespace ElvaRo.RenderingEngine9
{
    #region << Using >>

    using System;
    using ElvaRo.RenderingDefinitions;
    using System.Linq;
    using ElvaRo.RenderingEngine;
    using System.Threading.Tasks;

    using SharpDX;

    #endregion

    internal partial class RenderingEngine9 : RenderingEngineBase
    {




        #region Drawing code

        #region 3D objects definition

        /// <summary>
        /// Sweeps a closed rounded-rectangle profile around the world Y axis from startAngle to
        /// endAngle and returns it as one non-indexed triangle list. The profile spans radiusInner
        /// to radiusOuter horizontally and height vertically, with four quarter-circle corners of
        /// radius cornerRadiusOuter, each split into roundCount segments. Output order is start
        /// cap, then sectorCount side bands, then end cap. All vertices share one color and are
        /// created with zero normals, which are filled in at the end. The out vectors are a
        /// mid-profile point at the bisecting angle and two points a quarter turn before the start
        /// and past the end.
        /// </summary>
        public override DrawData MakePieSliceDrawData3DTorus(
            float radiusOuter,
            float radiusInner,
            float height,
            float cornerRadiusOuter,
            int sectorCount,
            int roundCount,
            double startAngle,
            double endAngle,
            Vector3 center,
            ColorRD color,
            out Vector3 vectorCenter,
            out Vector3 vectorDirectionStart,
            out Vector3 vectorDirectionEnd)
        {
            #region Initialization

            // Packed ARGB value written into every vertex of the shape.
            int iColor = color.ToArgb();
            //we don't have to check for minimal count of sectors (sectorCount) because
            //design of this control will automatically enlarge it below minimal value. 

            if (height < cornerRadiusOuter / 2)
                cornerRadiusOuter = height / 2;

            // A roundCount of zero or less becomes 1, so each corner arc keeps at least its two
            // end points, dRoundAngle is at most a quarter turn, and the size formula below is
            // built from a positive segment count.
            if (roundCount < 1)
                roundCount = 1;   //one round at least

            // torusTop is the smaller Y of the slab and torusBottom the larger; with center.Y 0
            // and height 4 they are -2 and 2.
            var torusTop = center.Y - height / 2;
            var torusBottom = center.Y + height / 2;
            // Caps the corner radius at half the height so the upper and lower arcs cannot cross.
            // Example: height 4 and radius 3 give a radius of 2, which puts both rows of arc
            // centers at Y 0 and leaves the straight inner and outer wall strips with zero height.
            if ((torusBottom - torusTop) / 2 < cornerRadiusOuter)
                cornerRadiusOuter = (float)((torusBottom - torusTop) / 2);

            // Y of the upper and lower corner-arc centers, one radius in from the top and bottom
            // edges.
            float heightTop = (float)(torusTop + cornerRadiusOuter);
            float heightBottom = (float)(torusBottom - cornerRadiusOuter);
            // x and z are added to each rotated point as it is written into the vertex list; the
            // rotations turn about the world Y axis through the origin, and the profile points
            // already contain center.X and z when they are rotated.
            float x = center.X;
            float z = center.Z;

            // Angular width of one side band; startAngle 0, endAngle PI/2 and sectorCount 3 give
            // PI/6 per band.
            double dSectorAngle = (endAngle - startAngle) / sectorCount;
            // Angle step along one corner arc: a quarter turn split into roundCount parts, so
            // roundCount 2 gives PI/4 and each arc gets points at 0, PI/4 and PI/2 past its
            // starting angle.
            double dRoundAngle = Math.PI / roundCount / 2.0;

            //Vertices in one piece of the torus:
            // Centre of torus: 7 - one on second pos in 1st round, 
            //                      second on 4th position first round.
            //                      start round - two, 
            //                      end round - two,
            //                      start round direction - two,
            //                      end sector direction -two
            // in Round angles: Add to Centre or Round centre         
            // Round centre-  One point in every round
            //                     Startround - +1,
            //                     End round - +1
            int vertexInSectorCount = (roundCount + 1) * 4;
            // Base profile before any rotation: four arcs of roundCount + 1 points each, stored
            // back to back so arc k uses indices k*(roundCount+1) through
            // k*(roundCount+1)+roundCount. Walking the array goes from the inner wall over the top
            // edge, down the outer wall, along the bottom edge and back to the inner wall, so
            // index 0 is (inner radius, heightTop) and index n-1 is (inner radius, heightBottom).
            // With roundCount 1 the arcs use 0-1, 2-3, 4-5 and 6-7.
            Vector3[] aRoundsOfCentreCenterPoints = new Vector3[vertexInSectorCount];
            float xTmp = 0;
            float yTmp = 0;

            // n counts the profile points written by the four arc loops; it ends equal to the
            // array length, and n-1 is used later as the index of the closing inner-wall point.
            int n = 0;
            //first pos in 1st round
            Vector3 torusStart1 = new Vector3(center.X + radiusInner + cornerRadiusOuter, heightTop, z);
            // Center of the first corner arc, and the same X moved onto torusTop; that second
            // point is also where this arc ends and is one corner of the caps' central band.
            Vector3 torusDirectionStart1 = new Vector3(center.X + radiusInner + cornerRadiusOuter, torusTop, z);
            double angle = Math.PI;
            // Arc 1 runs from PI to 3PI/2 around its center, and the last point is pinned to
            // exactly 3PI/2 rather than reached by adding steps, so rounding cannot leave it off
            // the top edge. Example: center.X 0, radiusInner 2, radius 1, roundCount 2 gives X 2,
            // about 2.29 and 3, with Y heightTop, about heightTop - 0.71 and torusTop.
            for (int i = 0; i < roundCount + 1; i++)
            {
                if (i == roundCount)
                    angle = 3 * Math.PI / 2;

                xTmp = center.X + radiusInner + (float)cornerRadiusOuter + (float)(Math.Cos(angle) * cornerRadiusOuter);
                yTmp = heightTop + (float)(Math.Sin(angle) * cornerRadiusOuter);
                aRoundsOfCentreCenterPoints[n++] = new Vector3(xTmp, yTmp, z);
                angle += dRoundAngle;
            }

            //second pos in 1st round
            Vector3 torus2 = new Vector3(center.X + radiusOuter - (float)cornerRadiusOuter, heightTop, z);
            // Arc 2 is centered one radius inside the outer wall and runs from 3PI/2 on the top
            // edge to the outer wall; its final angle is pinned to 0.0, which has the same cosine
            // and sine as 2PI without the drift of repeated additions.
            Vector3 torusDirection2 = new Vector3(center.X + radiusOuter - (float)cornerRadiusOuter, torusTop, z);
            angle = 3 * Math.PI / 2;
            for (int i = 0; i < roundCount + 1; i++)
            {
                if (i == roundCount)
                    angle = 0.0;

                xTmp = center.X + radiusOuter - cornerRadiusOuter + (float)(Math.Cos(angle) * cornerRadiusOuter);
                yTmp = heightTop + (float)(Math.Sin(angle) * cornerRadiusOuter);
                aRoundsOfCentreCenterPoints[n++] = new Vector3(xTmp, yTmp, z);
                angle += dRoundAngle;
            }

            heightTop = (float)(torusTop + cornerRadiusOuter);
            heightBottom = (float)(torusBottom - cornerRadiusOuter);
            //Forth pos in 1st round
            Vector3 torus4 = new Vector3(center.X + radiusOuter - (float)cornerRadiusOuter, heightBottom, z);
            Vector3 torusDirection4 = new Vector3(center.X + radiusOuter - (float)cornerRadiusOuter, torusBottom, z);
            // Arc 3 shares arc 2's X center but sits on heightBottom; it runs from angle 0 on the
            // outer wall to PI/2, where Y reaches torusBottom.
            angle = 0;
            for (int i = 0; i < roundCount + 1; i++)
            {
                if (i == roundCount)
                    angle = Math.PI / 2;

                xTmp = center.X + radiusOuter - (float)cornerRadiusOuter + (float)(Math.Cos(angle) * cornerRadiusOuter);
                yTmp = heightBottom + (float)(Math.Sin(angle) * cornerRadiusOuter);
                aRoundsOfCentreCenterPoints[n++] = new Vector3(xTmp, yTmp, z);
                angle += dRoundAngle;
            }
            //Third pos in 1st round
            Vector3 torus3 = new Vector3(center.X + radiusInner + (float)cornerRadiusOuter, heightBottom, z);
            Vector3 torusDirection3 = new Vector3(center.X + radiusInner + (float)cornerRadiusOuter, torusBottom, z);
            // Arc 4 closes the profile, going from PI/2 on the bottom edge to PI on the inner
            // wall; its final point is index n-1, straight below index 0 on the inner wall.
            angle = Math.PI / 2;
            for (int i = 0; i < roundCount + 1; i++)
            {
                if (i == roundCount)
                    angle = Math.PI;

                xTmp = center.X + radiusInner + (float)cornerRadiusOuter + (float)(Math.Cos(angle) * cornerRadiusOuter);
                yTmp = heightBottom + (float)(Math.Sin(angle) * cornerRadiusOuter);
                aRoundsOfCentreCenterPoints[n++] = new Vector3(xTmp, yTmp, z);
                angle += dRoundAngle;
            }

            // angleCurr marks the near edge of the side band being built; it starts at startAngle
            // and advances by dSectorAngle after each band.
            double angleCurr = startAngle;

            // ---------------------------- Start angles points ------------------------
            Matrix matRotationStart = Matrix.RotationY((float)angleCurr);
            // Profile turned to startAngle; it serves the start cap and the near edge of the first
            // band, and is later replaced by each band's far edge.
            Vector3[] aRoundsOfCentreCenterPointsStart = new Vector3[aRoundsOfCentreCenterPoints.Length];
            Vector3.TransformCoordinate(aRoundsOfCentreCenterPoints, ref matRotationStart,
                aRoundsOfCentreCenterPointsStart);
            // Corner-arc centers in arc order (top inner, top outer, bottom outer, bottom inner),
            // so index k is the fan hub for arc k when the caps are built.
            Vector3[] aCentreOfCentreArrayStart = new Vector3[]
                {torusStart1, torus2, torus4, torus3};
            // The same four X positions moved onto torusTop and torusBottom; they bound the
            // full-height central band of a cap, between radiusInner + radius and radiusOuter -
            // radius, which each cap fills with two triangles.
            Vector3[] aCentreOfCentreArrayStart2 = new Vector3[]
                {torusDirectionStart1, torusDirection2, torusDirection4, torusDirection3};
            Vector3[] aCentreOfCentreArrayStartedByRotate = new Vector3[aCentreOfCentreArrayStart.Length];
            Vector3.TransformCoordinate(aCentreOfCentreArrayStart, ref matRotationStart,
                aCentreOfCentreArrayStartedByRotate);
            Vector3[] aCentreDirectionOfCentreArrayStart = new Vector3[aCentreOfCentreArrayStart.Length];
            Vector3.TransformCoordinate(aCentreOfCentreArrayStart2, ref matRotationStart,
                aCentreDirectionOfCentreArrayStart);

            // ------------------------ end angles ----------------
            Matrix matRotationEnd = Matrix.RotationY((float)endAngle);  
            // Hubs and band corners turned to endAngle for the end cap; the end cap's arc points
            // come from the last band's far edge instead.
            Vector3[] aCentreOfCentreArrayEnd = new Vector3[aCentreOfCentreArrayStart.Length];
            Vector3.TransformCoordinate(aCentreOfCentreArrayStart, ref matRotationEnd, aCentreOfCentreArrayEnd);

            Vector3[] aCentreOfCentreArrayEnd2 = new Vector3[aCentreOfCentreArrayStart.Length];
            Vector3.TransformCoordinate(aCentreOfCentreArrayStart2, ref matRotationEnd, aCentreOfCentreArrayEnd2);

            // ------ centre of whole Tors start up 

            Matrix matRotationCenter = Matrix.RotationY((float)(startAngle + endAngle) / 2);
            // Both direction outputs turn the point (center.X + radiusOuter, mid-height, 0) about
            // Y, here by startAngle - PI/2 and below by endAngle + PI/2, so they lie a quarter
            // turn before the start edge and past the end edge. Unlike the vertices they get no x
            // or z offset.
            Matrix matRotationDirectionStart = Matrix.RotationY((float)(startAngle - Math.PI / 2));
            Vector3 vectorCenterNotTransformed =
                new Vector3(center.X + radiusOuter, (torusBottom + torusTop) / 2, 0);
            Vector3.TransformCoordinate(ref vectorCenterNotTransformed, ref matRotationDirectionStart,
                out vectorDirectionStart);
            Matrix matRotationDirectionEnd = Matrix.RotationY((float)(endAngle + Math.PI / 2));
            Vector3.TransformCoordinate(ref vectorCenterNotTransformed, ref matRotationDirectionEnd,
                out vectorDirectionEnd);

            #region Center Of Torus not Transformed

            //Center of torus
            vectorCenter = new Vector3(center.X + radiusInner + ((radiusOuter - radiusInner) / 2),
                (torusBottom + torusTop) / 2, 0);
            // vectorCenter starts halfway between the inner and outer radii at mid-height and is
            // turned to the bisecting angle, so startAngle 0 and endAngle PI/2 put it at PI/4; it
            // also gets no x or z offset.
            Vector3.TransformCoordinate(ref vectorCenter, ref matRotationCenter, out vectorCenter);

            #endregion


            #endregion

            #region Vertices

            #region Vertices Arrays initialisations

            //2 for round and every point - every round two triangles ans four points

            int cntPointsInArray = 2 * (roundCount * 4 * 3 + 3 * 6) + (sectorCount * (4 * 6 + roundCount * 4 * 6));

            // The total above is exact: each cap has 4*roundCount fan triangles plus six more
            // (inner strip, central band, outer strip), that is 12*roundCount + 18 vertices, and
            // each band has four flat strips and 4*roundCount arc quads at six vertices per quad.
            // Example: roundCount 2 and sectorCount 10 give 2*42 + 10*72 = 804. Any change to the
            // triangles written below must keep this count in step with them.
            PositionNormalColored[] primitiveListForFlatObjects = new PositionNormalColored[cntPointsInArray];

            #endregion
            #region end  rounds

            // The start cap is written first. cnt walks the start-rotated profile and cnt2 is the
            // write position in the output; both begin at 0.
            int cnt = 0;
            int cnt2 = 0;
            //vertices for the end rounds (first, second, third and forth)
            for (int i = 0; i < roundCount; i++)
            {
                //first point after centre first round
                primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                    aCentreOfCentreArrayStartedByRotate[0].X + x,
                    aCentreOfCentreArrayStartedByRotate[0].Y,
                    aCentreOfCentreArrayStartedByRotate[0].Z + z,
                    0, 0, 0, iColor);
                // Each pass adds one fan slice made of the arc's hub and profile points cnt and
                // cnt+1, so roundCount slices cover the arc's roundCount segments.
                primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt].Y,
                    aRoundsOfCentreCenterPointsStart[cnt].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt + 1].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt + 1].Y,
                    aRoundsOfCentreCenterPointsStart[cnt + 1].Z + z,
                    0, 0, 0, iColor);
                cnt++;
            }
            // Skips the arc's last point so cnt lands on the next arc's first point; with
            // roundCount 2, arc 1 uses indices 0-2 and cnt moves from 2 to 3. Without it every
            // later fan would be shifted by one point per arc.
            cnt++;
            for (int i = 0; i < roundCount; i++)
            {
                //Second point next to centre 
                primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                    aCentreOfCentreArrayStartedByRotate[1].X + x,
                    aCentreOfCentreArrayStartedByRotate[1].Y,
                    aCentreOfCentreArrayStartedByRotate[1].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt].Y,
                    aRoundsOfCentreCenterPointsStart[cnt].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt + 1].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt + 1].Y,
                    aRoundsOfCentreCenterPointsStart[cnt + 1].Z + z,
                    0, 0, 0, iColor);
                cnt++;
            }
            // Same skip between arcs 2 and 3.
            cnt++;
            for (int i = 0; i < roundCount; i++)
            {
                //third point last
                primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                    aCentreOfCentreArrayStartedByRotate[2].X + x,
                    aCentreOfCentreArrayStartedByRotate[2].Y,
                    aCentreOfCentreArrayStartedByRotate[2].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt].Y,
                    aRoundsOfCentreCenterPointsStart[cnt].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt + 1].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt + 1].Y,
                    aRoundsOfCentreCenterPointsStart[cnt + 1].Z + z,
                    0, 0, 0, iColor);
                cnt++;
            }
            // Same skip between arcs 3 and 4.
            cnt++;
            for (int i = 0; i < roundCount; i++)
            {
                //forth point third
                primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                    aCentreOfCentreArrayStartedByRotate[3].X + x,
                    aCentreOfCentreArrayStartedByRotate[3].Y,
                    aCentreOfCentreArrayStartedByRotate[3].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt].Y,
                    aRoundsOfCentreCenterPointsStart[cnt].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt + 1].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt + 1].Y,
                    aRoundsOfCentreCenterPointsStart[cnt + 1].Z + z,
                    0, 0, 0, iColor);
                cnt++;
            }

            #endregion
            #region Start rounds

            cnt = n - 1;

            //first round
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aCentreOfCentreArrayStartedByRotate[0].X + x,
                aCentreOfCentreArrayStartedByRotate[0].Y,
                aCentreOfCentreArrayStartedByRotate[0].Z + z,
                0, 0, 0, iColor);
            // The remaining six start-cap triangles fill the straight parts between the fans. This
            // one and the next span the inner wall strip: points n-1 and 0 lie on the inner wall
            // at heightBottom and heightTop, and hubs 3 and 0 sit one radius further out at those
            // heights.
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aCentreOfCentreArrayStartedByRotate[3].X + x,
                aCentreOfCentreArrayStartedByRotate[3].Y,
                aCentreOfCentreArrayStartedByRotate[3].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aRoundsOfCentreCenterPointsStart[cnt].X + x,
                aRoundsOfCentreCenterPointsStart[cnt].Y,
                aRoundsOfCentreCenterPointsStart[cnt].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aRoundsOfCentreCenterPointsStart[0].X + x,
                aRoundsOfCentreCenterPointsStart[0].Y,
                aRoundsOfCentreCenterPointsStart[0].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aCentreOfCentreArrayStartedByRotate[0].X + x,
                aCentreOfCentreArrayStartedByRotate[0].Y,
                aCentreOfCentreArrayStartedByRotate[0].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aRoundsOfCentreCenterPointsStart[cnt].X + x,
                aRoundsOfCentreCenterPointsStart[cnt].Y,
                aRoundsOfCentreCenterPointsStart[cnt].Z + z,
                0, 0, 0, iColor);
            // Two triangles over the direction points fill the central band from torusTop to
            // torusBottom between the two columns of hubs.
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aCentreDirectionOfCentreArrayStart[0].X + x,
                aCentreDirectionOfCentreArrayStart[0].Y,
                aCentreDirectionOfCentreArrayStart[0].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aCentreDirectionOfCentreArrayStart[1].X + x,
                aCentreDirectionOfCentreArrayStart[1].Y,
                aCentreDirectionOfCentreArrayStart[1].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aCentreDirectionOfCentreArrayStart[2].X + x,
                aCentreDirectionOfCentreArrayStart[2].Y,
                aCentreDirectionOfCentreArrayStart[2].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aCentreDirectionOfCentreArrayStart[0].X + x,
                aCentreDirectionOfCentreArrayStart[0].Y,
                aCentreDirectionOfCentreArrayStart[0].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aCentreDirectionOfCentreArrayStart[2].X + x,
                aCentreDirectionOfCentreArrayStart[2].Y,
                aCentreDirectionOfCentreArrayStart[2].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aCentreDirectionOfCentreArrayStart[3].X + x,
                aCentreDirectionOfCentreArrayStart[3].Y,
                aCentreDirectionOfCentreArrayStart[3].Z + z,
                0, 0, 0, iColor);


            // forth
            //rounds start

            cnt = roundCount * 2 + 1;
            // cnt was just set to roundCount*2+1, the last point of arc 2 on the outer wall at
            // heightTop, and cnt+1 is arc 3's first point at heightBottom; with roundCount 1 these
            // are indices 3 and 4. Hubs 1 and 2 and these two points close the outer wall strip.
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aCentreOfCentreArrayStartedByRotate[1].X + x,
                aCentreOfCentreArrayStartedByRotate[1].Y,
                aCentreOfCentreArrayStartedByRotate[1].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aRoundsOfCentreCenterPointsStart[cnt].X + x,
                aRoundsOfCentreCenterPointsStart[cnt].Y,
                aRoundsOfCentreCenterPointsStart[cnt].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aCentreOfCentreArrayStartedByRotate[2].X + x,
                aCentreOfCentreArrayStartedByRotate[2].Y,
                aCentreOfCentreArrayStartedByRotate[2].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aCentreOfCentreArrayStartedByRotate[2].X + x,
                aCentreOfCentreArrayStartedByRotate[2].Y,
                aCentreOfCentreArrayStartedByRotate[2].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aRoundsOfCentreCenterPointsStart[cnt].X + x,
                aRoundsOfCentreCenterPointsStart[cnt].Y,
                aRoundsOfCentreCenterPointsStart[cnt].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt2++] = new PositionNormalColored(
                aRoundsOfCentreCenterPointsStart[cnt + 1].X + x,
                aRoundsOfCentreCenterPointsStart[cnt + 1].Y,
                aRoundsOfCentreCenterPointsStart[cnt + 1].Z + z,
                0, 0, 0, iColor);

            #endregion

            #region Rounds Vertices

            //sector point arrays
            Vector3[] aRoundsOfCentreCenterPointsONE =
                new Vector3[aRoundsOfCentreCenterPoints.Length];

            //vertex writing continues after the start rounds
            cnt = cnt2;

            // Each pass builds one side band between the near edge in
            // aRoundsOfCentreCenterPointsStart and a freshly rotated far edge, joining equal
            // profile indices on the two edges.
            for (int iCurr = 0; iCurr < sectorCount; iCurr++)
            {
                //to avoid accumulation of rounding errors
                if (iCurr == sectorCount - 1)
                    angleCurr = endAngle - dSectorAngle;

                // On the last band angleCurr is set from endAngle, so its far edge is turned by
                // exactly endAngle and the swept surface meets the end cap even after repeated
                // additions of dSectorAngle have drifted.
                Matrix matRotationPrimitiveKnifeBegin =
                    Matrix.RotationY((float)(angleCurr + dSectorAngle));
                // A new array is needed on every pass because the far edge becomes the next near
                // edge by reference at the bottom of the loop; transforming into one shared array
                // would overwrite the near edge it is still joined with.
                aRoundsOfCentreCenterPointsONE = new Vector3[aRoundsOfCentreCenterPoints.Length];
                Vector3.TransformCoordinate(aRoundsOfCentreCenterPoints,
                    ref matRotationPrimitiveKnifeBegin,
                    aRoundsOfCentreCenterPointsONE);

                // cnt2 now indexes profile points on both edges, while cnt carries on as the write
                // position after the start cap.
                cnt2 = 0;
                //-----	NEW Rounds
                //Centre end start sector

                //first round
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsONE[n - 1].X + x,
                    aRoundsOfCentreCenterPointsONE[n - 1].Y,
                    aRoundsOfCentreCenterPointsONE[n - 1].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsONE[cnt2].X + x,
                    aRoundsOfCentreCenterPointsONE[cnt2].Y,
                    aRoundsOfCentreCenterPointsONE[cnt2].Z + z,
                    0, 0, 0, iColor);

                // With the triangle above, covers the inner wall strip between profile points n-1
                // and 0, because that wall joins the end of the profile array to its start.
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[n - 1].X + x,
                    aRoundsOfCentreCenterPointsStart[n - 1].Y,
                    aRoundsOfCentreCenterPointsStart[n - 1].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsONE[n - 1].X + x,
                    aRoundsOfCentreCenterPointsONE[n - 1].Y,
                    aRoundsOfCentreCenterPointsONE[n - 1].Z + z,
                    0, 0, 0, iColor);


                // Arc 1 quads: each segment's points cnt2 and cnt2+1 on the near and far edges
                // make two triangles; cnt2 ends at roundCount, the arc's last point.
                for (int i = 0; i < roundCount; i++)
                {
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                        aRoundsOfCentreCenterPointsStart[cnt2].Y,
                        aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsONE[cnt2].X + x,
                        aRoundsOfCentreCenterPointsONE[cnt2].Y,
                        aRoundsOfCentreCenterPointsONE[cnt2].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsONE[cnt2].X + x,
                        aRoundsOfCentreCenterPointsONE[cnt2].Y,
                        aRoundsOfCentreCenterPointsONE[cnt2].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsONE[cnt2 + 1].X + x,
                        aRoundsOfCentreCenterPointsONE[cnt2 + 1].Y,
                        aRoundsOfCentreCenterPointsONE[cnt2 + 1].Z + z,
                        0, 0, 0, iColor);
                    cnt2++;
                }

                // Flat top strip between arc 1's last point (cnt2) and arc 2's first point
                // (cnt2+1).
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsONE[cnt2].X + x,
                    aRoundsOfCentreCenterPointsONE[cnt2].Y,
                    aRoundsOfCentreCenterPointsONE[cnt2].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsONE[cnt2 + 1].X + x,
                    aRoundsOfCentreCenterPointsONE[cnt2 + 1].Y,
                    aRoundsOfCentreCenterPointsONE[cnt2 + 1].Z + z,
                    0, 0, 0, iColor);

                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsONE[cnt2 + 1].X + x,
                    aRoundsOfCentreCenterPointsONE[cnt2 + 1].Y,
                    aRoundsOfCentreCenterPointsONE[cnt2 + 1].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                    0, 0, 0, iColor);

                // Arc 2 quads. cnt2 is raised before each quad, so with roundCount 2 the quads use
                // pairs 3-4 and 4-5 and cnt2 ends at 4, one short of the arc's last point; the
                // next step adds one to reach it.
                for (int i = 0; i < roundCount; i++)
                {
                    cnt2++;
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                        aRoundsOfCentreCenterPointsStart[cnt2].Y,
                        aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsONE[cnt2].X + x,
                        aRoundsOfCentreCenterPointsONE[cnt2].Y,
                        aRoundsOfCentreCenterPointsONE[cnt2].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsONE[cnt2].X + x,
                        aRoundsOfCentreCenterPointsONE[cnt2].Y,
                        aRoundsOfCentreCenterPointsONE[cnt2].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsONE[cnt2 + 1].X + x,
                        aRoundsOfCentreCenterPointsONE[cnt2 + 1].Y,
                        aRoundsOfCentreCenterPointsONE[cnt2 + 1].Z + z,
                        0, 0, 0, iColor);
                }

                //----------- Second

                //first
                cnt2 = cnt2 + 1;
                // Outer wall strip between arc 2's last point and arc 3's first, both on the outer
                // wall, at heightTop and heightBottom.
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsONE[cnt2].X + x,
                    aRoundsOfCentreCenterPointsONE[cnt2].Y,
                    aRoundsOfCentreCenterPointsONE[cnt2].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsONE[cnt2].X + x,
                    aRoundsOfCentreCenterPointsONE[cnt2].Y,
                    aRoundsOfCentreCenterPointsONE[cnt2].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsONE[cnt2 + 1].X + x,
                    aRoundsOfCentreCenterPointsONE[cnt2 + 1].Y,
                    aRoundsOfCentreCenterPointsONE[cnt2 + 1].Z + z,
                    0, 0, 0, iColor);

                // Arc 3 quads, indexed the same way; cnt2 again finishes one short of the arc's
                // last point.
                for (int i = 0; i < roundCount; i++)
                {
                    cnt2++;
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                        aRoundsOfCentreCenterPointsStart[cnt2].Y,
                        aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsONE[cnt2].X + x,
                        aRoundsOfCentreCenterPointsONE[cnt2].Y,
                        aRoundsOfCentreCenterPointsONE[cnt2].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsONE[cnt2].X + x,
                        aRoundsOfCentreCenterPointsONE[cnt2].Y,
                        aRoundsOfCentreCenterPointsONE[cnt2].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsONE[cnt2 + 1].X + x,
                        aRoundsOfCentreCenterPointsONE[cnt2 + 1].Y,
                        aRoundsOfCentreCenterPointsONE[cnt2 + 1].Z + z,
                        0, 0, 0, iColor);
                }

                //---------------------- third
                cnt2 = cnt2 + 1;
                // Flat bottom strip between arc 3's last point and arc 4's first, with its corners
                // listed in the same order as the top strip.
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsONE[cnt2].X + x,
                    aRoundsOfCentreCenterPointsONE[cnt2].Y,
                    aRoundsOfCentreCenterPointsONE[cnt2].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsONE[cnt2 + 1].X + x,
                    aRoundsOfCentreCenterPointsONE[cnt2 + 1].Y,
                    aRoundsOfCentreCenterPointsONE[cnt2 + 1].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsONE[cnt2 + 1].X + x,
                    aRoundsOfCentreCenterPointsONE[cnt2 + 1].Y,
                    aRoundsOfCentreCenterPointsONE[cnt2 + 1].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                    0, 0, 0, iColor);
                // Arc 4 quads; the final quad reaches index n-1, so with roundCount 1 (n 8) the
                // single quad uses points 6 and 7.
                for (int i = 0; i < roundCount; i++)
                {
                    cnt2++;
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                        aRoundsOfCentreCenterPointsStart[cnt2].Y,
                        aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsONE[cnt2].X + x,
                        aRoundsOfCentreCenterPointsONE[cnt2].Y,
                        aRoundsOfCentreCenterPointsONE[cnt2].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                        aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsONE[cnt2].X + x,
                        aRoundsOfCentreCenterPointsONE[cnt2].Y,
                        aRoundsOfCentreCenterPointsONE[cnt2].Z + z,
                        0, 0, 0, iColor);
                    primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                        aRoundsOfCentreCenterPointsONE[cnt2 + 1].X + x,
                        aRoundsOfCentreCenterPointsONE[cnt2 + 1].Y,
                        aRoundsOfCentreCenterPointsONE[cnt2 + 1].Z + z,
                        0, 0, 0, iColor);
                }

                //------------------ For next sector it will be start angle points so result matrix points
                // will become start points so we should take it outside
                aRoundsOfCentreCenterPointsStart = aRoundsOfCentreCenterPointsONE;
                // After the last pass aRoundsOfCentreCenterPointsStart holds the profile at
                // exactly endAngle, which the end cap below reads.
                angleCurr += dSectorAngle;
            }
            #endregion

            #region Sides

            // End cap: the same fans, strips and band as the start cap, but each triangle lists
            // its points in reverse order compared with its start-cap counterpart, giving the
            // opposite winding.
            cnt2 = 0;
            //left side:
            for (int i = 0; i < roundCount; i++)
            {
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aCentreOfCentreArrayEnd[0].X + x,
                    aCentreOfCentreArrayEnd[0].Y,
                    aCentreOfCentreArrayEnd[0].Z + z,
                    0, 0, 0, iColor);
                // Point cnt2+1 comes before cnt2 here, the reverse of the start-cap fans.
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                    0, 0, 0, iColor);
                cnt2++;
            }
            // Skips arc 1's last point, as in the start cap.
            cnt2++;
            for (int i = 0; i < roundCount; i++)
            {
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aCentreOfCentreArrayEnd[1].X + x,
                    aCentreOfCentreArrayEnd[1].Y,
                    aCentreOfCentreArrayEnd[1].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                    0, 0, 0, iColor);
                cnt2++;
            }
            // Skips arc 2's last point.
            cnt2++;
            for (int i = 0; i < roundCount; i++)
            {
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aCentreOfCentreArrayEnd[2].X + x,
                    aCentreOfCentreArrayEnd[2].Y,
                    aCentreOfCentreArrayEnd[2].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                    0, 0, 0, iColor);
                cnt2++;
            }
            // Skips arc 3's last point.
            cnt2++;
            for (int i = 0; i < roundCount; i++)
            {
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aCentreOfCentreArrayEnd[3].X + x,
                    aCentreOfCentreArrayEnd[3].Y,
                    aCentreOfCentreArrayEnd[3].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                    0, 0, 0, iColor);
                primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                    aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                    aRoundsOfCentreCenterPointsStart[cnt2].Y,
                    aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                    0, 0, 0, iColor);
                cnt2++;
            }


            //right side:
            //round small

            cnt2 = n - 1;
            // Inner wall strip of the end cap, between profile points n-1 and 0 and hubs 0 and 3
            // at endAngle.
            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aCentreOfCentreArrayEnd[0].X + x,
                aCentreOfCentreArrayEnd[0].Y,
                aCentreOfCentreArrayEnd[0].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                aRoundsOfCentreCenterPointsStart[cnt2].Y,
                aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aCentreOfCentreArrayEnd[3].X + x,
                aCentreOfCentreArrayEnd[3].Y,
                aCentreOfCentreArrayEnd[3].Z + z,
                0, 0, 0, iColor);

            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aRoundsOfCentreCenterPointsStart[0].X + x,
                aRoundsOfCentreCenterPointsStart[0].Y,
                aRoundsOfCentreCenterPointsStart[0].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                aRoundsOfCentreCenterPointsStart[cnt2].Y,
                aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aCentreOfCentreArrayEnd[0].X + x,
                aCentreOfCentreArrayEnd[0].Y,
                aCentreOfCentreArrayEnd[0].Z + z,
                0, 0, 0, iColor);

            // Central band from the end-rotated direction points, with the second and third
            // corners swapped compared with the start cap.
            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aCentreOfCentreArrayEnd2[0].X + x,
                aCentreOfCentreArrayEnd2[0].Y,
                aCentreOfCentreArrayEnd2[0].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aCentreOfCentreArrayEnd2[2].X + x,
                aCentreOfCentreArrayEnd2[2].Y,
                aCentreOfCentreArrayEnd2[2].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aCentreOfCentreArrayEnd2[1].X + x,
                aCentreOfCentreArrayEnd2[1].Y,
                aCentreOfCentreArrayEnd2[1].Z + z,
                0, 0, 0, iColor);

            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aCentreOfCentreArrayEnd2[0].X + x,
                aCentreOfCentreArrayEnd2[0].Y,
                aCentreOfCentreArrayEnd2[0].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aCentreOfCentreArrayEnd2[3].X + x,
                aCentreOfCentreArrayEnd2[3].Y,
                aCentreOfCentreArrayEnd2[3].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aCentreOfCentreArrayEnd2[2].X + x,
                aCentreOfCentreArrayEnd2[2].Y,
                aCentreOfCentreArrayEnd2[2].Z + z,
                0, 0, 0, iColor);


            // forth
            //rounds start

            cnt2 = roundCount * 2 + 1;
            // Outer wall strip at endAngle; cnt2 is roundCount*2+1 again, the last point of arc 2.
            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aCentreOfCentreArrayEnd[1].X + x,
                aCentreOfCentreArrayEnd[1].Y,
                aCentreOfCentreArrayEnd[1].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aCentreOfCentreArrayEnd[2].X + x,
                aCentreOfCentreArrayEnd[2].Y,
                aCentreOfCentreArrayEnd[2].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                aRoundsOfCentreCenterPointsStart[cnt2].Y,
                aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                0, 0, 0, iColor);

            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aCentreOfCentreArrayEnd[2].X + x,
                aCentreOfCentreArrayEnd[2].Y,
                aCentreOfCentreArrayEnd[2].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aRoundsOfCentreCenterPointsStart[cnt2 + 1].X + x,
                aRoundsOfCentreCenterPointsStart[cnt2 + 1].Y,
                aRoundsOfCentreCenterPointsStart[cnt2 + 1].Z + z,
                0, 0, 0, iColor);
            primitiveListForFlatObjects[cnt++] = new PositionNormalColored(
                aRoundsOfCentreCenterPointsStart[cnt2].X + x,
                aRoundsOfCentreCenterPointsStart[cnt2].Y,
                aRoundsOfCentreCenterPointsStart[cnt2].Z + z,
                0, 0, 0, iColor);


            //---------------------------------

            #endregion

            #endregion

            DrawData3DDirectX dd = new DrawData3DDirectX(this);
            // Triangle-list type: every three consecutive vertices form one triangle, with no
            // index buffer.
            dd.Type = DrawDataType3D.TriangleListPrimitives;

            // The finished list is attached first and normals are computed over it next, since
            // every vertex above was created with a zero normal.
            dd.PrimitiveVerticesWithNormals = primitiveListForFlatObjects;

            //calculate normals for both
            CalculateNormalsForNonIndexedTriangleList(dd.PrimitiveVerticesWithNormals, true);

            return dd;
        }



        /// <summary>
        /// Turns aPointsW into a triangle list as given, three consecutive points per triangle, all
        /// in iColor, with coordinates narrowed from double to float, and computes normals for it.
        /// When the material's diffuse alpha is below 255, a second draw data holding the same
        /// vertices with flipped normals comes back through ddClockwise; otherwise ddClockwise is
        /// null.
        /// </summary>
        public override DrawData MakePolygon3DDrawData(PointDouble3D[] aPointsW,
            int iColor, Material material, out DrawData ddClockwise)
        {
            #region << Initialize >>

            DrawData3DDirectX dd = new DrawData3DDirectX(this);
            dd.Type = DrawDataType3D.TriangleListPrimitives;


            #region Points

            //draw triangles
            int cntPoints = aPointsW.Length;
            // One output vertex per input point; the points are used directly as triangle corners,
            // with no triangulation.
            dd.PrimitiveVerticesWithNormals = new PositionNormalColored[cntPoints];
            // Each iteration writes only its own index, so the parallel loop needs no locking;
            // only position and color are set here.
            System.Threading.Tasks.Parallel.For(0, cntPoints, SM.DefaultParallelOptions,(int i) =>
                {
                    dd.PrimitiveVerticesWithNormals[i].Position.X = (float)aPointsW[i].X;
                    dd.PrimitiveVerticesWithNormals[i].Position.Y = (float)aPointsW[i].Y;
                    dd.PrimitiveVerticesWithNormals[i].Position.Z = (float)aPointsW[i].Z;
                    dd.PrimitiveVerticesWithNormals[i].Color = iColor;
                });

            //Calculate normals only for one side
            CalculateNormalsForNonIndexedTriangleList(dd.PrimitiveVerticesWithNormals, true);

            //duplicate and revert normals for flat objects to make all sides lightened
            if (material.m_diffuseColor.A < 255)
            {
                // Only non-opaque materials get this second draw data: alpha 255 skips it and
                // leaves ddClockwise null. It gets its own array of cntPoints entries filled by
                // Array.Copy, and FlipNormals is given that array before it is handed out through
                // ddClockwise.
                DrawData3DDirectX ddCounterClockwise = new DrawData3DDirectX(this);
                ddCounterClockwise.Type = dd.Type;
                ddCounterClockwise.PrimitiveVerticesWithNormals = new PositionNormalColored[cntPoints];
                Array.Copy(dd.PrimitiveVerticesWithNormals, ddCounterClockwise.PrimitiveVerticesWithNormals, cntPoints);
                FlipNormals(ddCounterClockwise.PrimitiveVerticesWithNormals);
                ddClockwise = ddCounterClockwise;
            }
            else
                ddClockwise = null;
            #endregion


            #endregion - Initialize

            // dd keeps the normals computed above, unflipped.
            return dd;
        }

        /// <summary>
        /// Refreshes world-space positions for a draw data's vertices by transforming each one with
        /// worldTransform. Textured vertices take priority: if PositionNormalTextured is set,
        /// results go to aV3NormalTextured and aV3NormalNonTextured becomes null; otherwise
        /// PrimitiveVerticesWithNormals feeds aV3NormalNonTextured and aV3NormalTextured becomes
        /// null. If dd is not a DrawData3DDirectX, or both vertex arrays are null, both refs are
        /// left as they were.
        /// </summary>
        public override void UpdatePolygon3DMousePoints(DrawData dd, ref SharpDX.Matrix worldTransform, ref SharpDX.Vector3[] aV3NormalTextured, ref SharpDX.Vector3[] aV3NormalNonTextured)
        {
            var ddd = dd as DrawData3DDirectX;
            if (ddd == null)
                return;

            Vector3 v3;
            if (ddd.PositionNormalTextured != null)
            {
                aV3NormalNonTextured = null;
                var cnt = ddd.PositionNormalTextured.Length;
                // The output array is reused when its length already matches and replaced
                // otherwise, so repeated calls on the same shape allocate nothing; its Length is
                // read, so the array passed for this branch must not be null.
                if (cnt != aV3NormalTextured.Length)
                    aV3NormalTextured = new Vector3[cnt];
                var pnt = ddd.PositionNormalTextured;
                for (int i = 0; i < cnt; i++)
                {
                    // Only X, Y and Z of the transformed position are kept; normals and texture
                    // data are not copied.
                    Vector3.Transform(ref pnt[i].Position, ref worldTransform, out v3);
                    aV3NormalTextured[i].X = v3.X;
                    aV3NormalTextured[i].Y = v3.Y;
                    aV3NormalTextured[i].Z = v3.Z;
                }
            }
            else if (ddd.PrimitiveVerticesWithNormals != null)
            {
                aV3NormalTextured = null;
                var cnt = ddd.PrimitiveVerticesWithNormals.Length;
                // Same reuse rule as the textured branch, applied to aV3NormalNonTextured, which
                // must not be null here.
                if (cnt != aV3NormalNonTextured.Length)
                    aV3NormalNonTextured = new Vector3[cnt];
                var pnn = ddd.PrimitiveVerticesWithNormals;
                for (int i = 0; i < cnt; i++)
                {
                    Vector3.Transform(ref pnn[i].Position, ref worldTransform, out v3);
                    aV3NormalNonTextured[i].X = v3.X;
                    aV3NormalNonTextured[i].Y = v3.Y;
                    aV3NormalNonTextured[i].Z = v3.Z;
                }
            }
        }

        /// <summary>
        /// Builds one triangle list from aRegularVerts followed by aGridWallVerts, copying
        /// position, normal and color field by field so each vertex keeps its own Color.
        /// CalculateNormalsForNonIndexedTrianglesForPointFloat3D runs over aRegularVerts before
        /// their NX, NY and NZ are read, while aGridWallVerts go through no such call and are
        /// copied as they arrive.
        /// </summary>
        public override DrawData MakeWallDrawDataFromTriangleList(PointFloat3DNormal[] aRegularVerts, PointFloat3DNormal[] aGridWallVerts)
        {
            //render flat

            //Calculate normal ... the TriangleList input method
            CalculateNormalsForNonIndexedTrianglesForPointFloat3D(aRegularVerts, true, true);

            DrawData3DDirectX dd = new DrawData3DDirectX(this);
            dd.Type = DrawDataType3D.TriangleListPrimitives;

            //copy data from input straight to PositionNormalColored
            int cntVerts = aRegularVerts.Length;
            // A null aGridWallVerts counts as zero vertices, so the second parallel loop below
            // runs no iterations.
            int cntVerts2 = 0;
            if (aGridWallVerts != null)
                cntVerts2 = aGridWallVerts.Length;
            // Layout: regular vertices at indices 0 to cntVerts-1, grid vertices right after them.
            dd.PrimitiveVerticesWithNormals = new PositionNormalColored[cntVerts+cntVerts2];
            // Each iteration writes one distinct output slot, so the loop runs without locking; j
            // equals i for this first block.
            Parallel.For(0, cntVerts, SM.DefaultParallelOptions, (i) =>{
                int j = i;
                dd.PrimitiveVerticesWithNormals[j].Position.X = aRegularVerts[i].X;
                dd.PrimitiveVerticesWithNormals[j].Position.Y = aRegularVerts[i].Y;
                dd.PrimitiveVerticesWithNormals[j].Position.Z = aRegularVerts[i].Z;
                dd.PrimitiveVerticesWithNormals[j].Normal.X = aRegularVerts[i].NX;
                dd.PrimitiveVerticesWithNormals[j].Normal.Y = aRegularVerts[i].NY;
                dd.PrimitiveVerticesWithNormals[j].Normal.Z = aRegularVerts[i].NZ;
                dd.PrimitiveVerticesWithNormals[j].Color = aRegularVerts[i].Color;
            });

            //-----------------------------------

            int iVertexStartIndex = cntVerts;

            // Grid vertices are offset by cntVerts, so with 6 regular and 3 grid vertices they
            // land in slots 6, 7 and 8.
            Parallel.For(0, cntVerts2, SM.DefaultParallelOptions, (i) =>{
                int j = iVertexStartIndex + i;
                dd.PrimitiveVerticesWithNormals[j].Position.X = aGridWallVerts[i].X;
                dd.PrimitiveVerticesWithNormals[j].Position.Y = aGridWallVerts[i].Y;
                dd.PrimitiveVerticesWithNormals[j].Position.Z = aGridWallVerts[i].Z;
                dd.PrimitiveVerticesWithNormals[j].Normal.X = aGridWallVerts[i].NX;
                dd.PrimitiveVerticesWithNormals[j].Normal.Y = aGridWallVerts[i].NY;
                dd.PrimitiveVerticesWithNormals[j].Normal.Z = aGridWallVerts[i].NZ;
                dd.PrimitiveVerticesWithNormals[j].Color = aGridWallVerts[i].Color;
            }
);
            // No normals pass runs on the combined list; it carries the normals read from the two
            // inputs.
            return dd;
        }

        #endregion

        #endregion
    }
}
