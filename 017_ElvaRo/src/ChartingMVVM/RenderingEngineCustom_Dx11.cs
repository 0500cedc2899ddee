/*
 * Builds Direct3D 11 chart elements: a swept rounded-rectangle bar solid, parallel-filled 2D brush
 * quads, per-point colored vertex lists, and instanced point-cloud shapes. Each Create method
 * fills a vertex array and stores it on a new ElementDx11 together with a topology, a buffer type
 * and a render-state number. The array is filled either directly or through a helper object whose
 * per-index fill method writes into a preallocated array. UpdateElementPointCloud works through a
 * ref parameter: it refills, replaces or nulls the caller's element. In the shaped case it takes
 * over the buffers and texture of a temporary shape element and converts that shape's 2D vertices
 * to 3D ones.
 */
using System;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine.Core;
using ElvaRo.RenderingEngine.Core.PlatformTypes;
using SharpDX;
using SharpDX.Direct3D;

namespace ChartingMVVM
{
    internal partial class RenderingEngineCustom_Dx11 : ElvaRo.RenderingEngine.RenderingEngineBase, IRenderingEngineDx11
    {
        #region Rendering methods
        /// <summary>
        /// Builds a rounded-rectangle profile in the XY plane and sweeps it about the Y axis from
        /// xStartAngle to xEndAngle in xCornerCoef segments, closing both ends with flat caps. The
        /// profile spans x from P0.X+xWidthLeft to P0.X+xWidthRight and y from P0.Y-yHeight/2 to
        /// P0.Y+yHeight/2. Each corner arc has radius yCorner and xAngleCoef segments. The vertex
        /// count is 2*(12m+18)+xCornerCoef*(24+24m) with m=xAngleCoef; for m=2 and xCornerCoef=3
        /// that is 84+216=300.
        /// </summary>
        public override ElementBase CreateElementBarQuad(float xWidthRight, float xWidthLeft, float yHeight, float yCorner, int xCornerCoef, int xAngleCoef, double xStartAngle, double xEndAngle, Vector3 P0, ColorRD xColor, out Vector3 rCenter, out Vector3 rEndPnLeft, out Vector3 rEndPnRight)
        {
            // The color is converted once and then passed by ref into every vertex constructor.
            int color = xColor.ToArgb();
            // Together with the check at 31, this keeps yCorner at no more than yHeight/2. For
            // example, yHeight 10 and yCorner 30 give 10<15, so the radius becomes 5.
            if (yHeight < (yCorner / 2))
            {
                yCorner = yHeight / 2;
            }

            // Forces at least one segment per corner arc, so teta stays finite and pn holds at
            // least eight points.
            if (xAngleCoef < 1)
            {
                xAngleCoef = 1;
            }

            // yUperLimit is the smaller Y value and yDownLimit the larger one; their difference
            // equals yHeight.
            float yUperLimit = P0.Y - yHeight / 2;
            float yDownLimit = P0.Y + yHeight / 2;
            // This second clamp catches radii that the first check lets through. For example,
            // yHeight 10 and yCorner 7 pass the first test (10<3.5 is false), but 5<7 here, so
            // yCorner becomes 5 and the upper and lower arcs cannot overlap.
            if (((yDownLimit - yUperLimit) / 2) < yCorner)
            {
                yCorner = (yDownLimit - yUperLimit) / 2;
            }

            // These are the Y values of the upper and lower arc centers, each inset from its edge
            // by the radius.
            float yUperLimitTemp = (float)(yUperLimit + yCorner);
            float yDownLimitTemp = (float)(yDownLimit - yCorner);
            float X0 = P0.X;
            float z0 = P0.Z;
            // This is the angle covered by each sweep segment; 0 to π with xCornerCoef 4 gives
            // π/4. With xCornerCoef 0 the double division yields infinity or NaN without throwing,
            // and the sweep loop below does not run.
            double interval_a = (xEndAngle - xStartAngle) / xCornerCoef;
            // This is the angle between neighbouring arc points, a quarter turn divided by
            // xAngleCoef; xAngleCoef 2 gives π/4.
            double teta = Math.PI / xAngleCoef / 2;
            // The array holds four arcs of xAngleCoef+1 points each, stored as top-left,
            // top-right, bottom-right, then bottom-left. Arc k occupies indices k*(m+1) through
            // k*(m+1)+m, so m=2 gives 12 points.
            Vector3[] pn = new Vector3[(xAngleCoef + 1) * 4];
            int m_NumVertices = xAngleCoef;
            float nx1 = 0, ny1 = 0;
            // This is the running write index into pn; after all four arcs it equals pn.Length.
            int jjj = 0;



            // p11 is the center of the top-left arc and p12 is the point above it on the top edge.
            // They become a start-cap fan center and a corner of the cap's middle rectangle.
            Vector3 p11 = new Vector3(P0.X + xWidthLeft + yCorner, yUperLimitTemp, z0);
            Vector3 p12 = new Vector3(P0.X + xWidthLeft + yCorner, yUperLimit, z0);


            double interval_top = Math.PI;
            // This arc runs from π to 3π/2. The final angle is assigned outright rather than
            // accumulated, so the last point lands exactly on the top edge despite float drift.
            // With m=2 the angles are π, 5π/4 and 3π/2; at π the point lies on the left edge at
            // yUperLimitTemp.
            for (int iCnt = 0; iCnt < (xAngleCoef + 1); iCnt++)
            {
                if (iCnt == m_NumVertices)
                {
                    interval_top = Math.PI + Math.PI / 2;
                }
                nx1 = P0.X + xWidthLeft + yCorner + (float)(Math.Cos(interval_top) * yCorner);
                ny1 = yUperLimitTemp + (float)(Math.Sin(interval_top) * yCorner);

                pn[jjj++] = new Vector3(nx1, ny1, z0);
                interval_top = interval_top + teta;
            }

            // This is the top-right arc center, inset by the radius from the right edge, with its
            // matching top-edge point.
            Vector3 p21 = new Vector3(P0.X + xWidthRight - yCorner, yUperLimitTemp, z0);
            Vector3 p22 = new Vector3(P0.X + xWidthRight - yCorner, yUperLimit, z0);

            // This arc runs from 3π/2 to 2π. The last angle is set to 0, which points the same way
            // as 2π, so the arc ends on the right edge at yUperLimitTemp.
            double interval_bottom = Math.PI + Math.PI / 2;
            for (int iCnt = 0; iCnt < m_NumVertices + 1; iCnt++)
            {
                if (iCnt == m_NumVertices)
                {
                    interval_bottom = 0;
                }

                nx1 = P0.X + xWidthRight - yCorner + (float)(Math.Cos(interval_bottom) * yCorner);
                ny1 = yUperLimitTemp + (float)(Math.Sin(interval_bottom) * yCorner);

                pn[jjj++] = new Vector3(nx1, ny1, z0);
                interval_bottom = interval_bottom + teta;
            }



            yUperLimitTemp = (float)(yUperLimit + yCorner);
            yDownLimitTemp = (float)(yDownLimit - yCorner);

            // These are the bottom-right arc center and the point below it on the bottom edge.
            Vector3 p31 = new Vector3(P0.X + xWidthRight - yCorner, yDownLimitTemp, z0);
            Vector3 p32 = new Vector3(P0.X + xWidthRight - yCorner, yDownLimit, z0);


            // This arc starts at angle 0, on the right edge at yDownLimitTemp. Its last angle is
            // set exactly to PI_Per2Double.
            double interval_circle = 0;
            for (int iCnt = 0; iCnt < m_NumVertices + 1; iCnt++)
            {
                if (iCnt == m_NumVertices)
                {
                    interval_circle = PI_Per2Double;
                }

                nx1 = P0.X + xWidthRight - yCorner + (float)(Math.Cos(interval_circle) * yCorner);
                ny1 = yDownLimitTemp + (float)(Math.Sin(interval_circle) * yCorner);

                pn[jjj++] = new Vector3(nx1, ny1, z0);
                interval_circle = interval_circle + teta;
            }

            // This arc starts at PI_Per2Double and ends exactly at π, on the left edge at
            // yDownLimitTemp; that last point becomes pn[n].
            Vector3 p41 = new Vector3(P0.X + xWidthLeft + yCorner, yDownLimitTemp, z0);
            Vector3 p42 = new Vector3(P0.X + xWidthLeft + yCorner, yDownLimit, z0);
            double interval_circle1 = PI_Per2Double;
            for (int iCnt = 0; iCnt < m_NumVertices + 1; iCnt++)
            {
                if (iCnt == m_NumVertices)
                {
                    interval_circle1 = Math.PI;
                }

                nx1 = P0.X + xWidthLeft + yCorner + (float)(Math.Cos(interval_circle1) * (yCorner));
                ny1 = yDownLimitTemp + (float)(Math.Sin(interval_circle1) * yCorner);

                pn[jjj++] = new Vector3(nx1, ny1, z0);
                interval_circle1 = interval_circle1 + teta;
            }

            // Rotating the whole profile by the start angle gives the first ring. v1 then serves
            // as the current ring throughout the sweep.
            double fi1 = xStartAngle;
            Matrix transFi1 = Matrix.RotationY((float)fi1);

            Vector3[] v1 = new Vector3[pn.Length];
            Vector3.TransformCoordinate(pn, ref transFi1, v1);

            // _l2 holds the four arc centers and _l the four edge points. They are rotated by the
            // start angle (v2, v3) for the start cap and by the end angle (v12, v13) for the end
            // cap.
            Vector3[] _l2 = new Vector3[] { p11, p21, p31, p41 };
            Vector3[] _l = new Vector3[] { p12, p22, p32, p42 };
            Vector3[] v2 = new Vector3[_l2.Length];
            Vector3.TransformCoordinate(_l2, ref transFi1, v2);
            Vector3[] v3 = new Vector3[_l.Length];
            Vector3.TransformCoordinate(_l, ref transFi1, v3);

            Matrix transFitEnd = Matrix.RotationY((float)xEndAngle);
            Vector3[] v12 = new Vector3[_l2.Length];
            Vector3.TransformCoordinate(_l2, ref transFitEnd, v12);
            Vector3[] v13 = new Vector3[_l.Length];
            Vector3.TransformCoordinate(_l, ref transFitEnd, v13);

            // rCenter uses the mid-angle of the sweep. The two end points start at the right edge
            // at mid-height with Z 0 and are turned PI_Per2Double before the start angle and past
            // the end angle. None of these outputs gets the X0 and z0 offsets that the emitted
            // vertices get.
            Matrix rotCenter = Matrix.RotationY((float)(xStartAngle + xEndAngle) / 2);
            Matrix rotLeft = Matrix.RotationY((float)(xStartAngle - PI_Per2Double));
            Vector3 cntLeft = new Vector3(P0.X + xWidthRight, (yDownLimit + yUperLimit) / 2, 0);
            Vector3.TransformCoordinate(ref cntLeft, ref rotLeft, out rEndPnLeft);
            Matrix rotRight = Matrix.RotationY((float)(xEndAngle + PI_Per2Double));
            Vector3.TransformCoordinate(ref cntLeft, ref rotRight, out rEndPnRight);

            rCenter = new Vector3(P0.X + xWidthLeft + (xWidthRight - xWidthLeft) / 2, (yUperLimit + yDownLimit) / 2, 0);
            Vector3.TransformCoordinate(ref rCenter, ref rotCenter, out rCenter);
            

            // Create Vertex Binding
            PositionColorVertex[] vertices = new PositionColorVertex[2 * (m_NumVertices * 4 * 3 + 18) + ((xCornerCoef * (24 + m_NumVertices * 4 * 6)))];
            // i is the write position in vertices; temp indexes the current profile point.
            int i = 0;
            int temp = 0;
            // The start cap fans each corner arc around its rotated center v2[k], giving m
            // triangles (center, pn[temp], pn[temp+1]) per arc. Every emitted point is shifted by
            // X0 in X and z0 in Z.
            for (int iCnt = 0; iCnt < m_NumVertices; iCnt++)
            {
                vertices[i++] = new PositionColorVertex(v2[0].X + X0, v2[0].Y, v2[0].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                temp++;
            }
            // Steps from the last point of one arc to the first point of the next. The gap between
            // arcs is covered by the straight pieces emitted below.
            temp++;
            for (int iCnt = 0; iCnt < m_NumVertices; iCnt++)
            {
                vertices[i++] = new PositionColorVertex(v2[1].X + X0, v2[1].Y, v2[1].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                temp++;
            }
            temp++;
            for (int iCnt = 0; iCnt < m_NumVertices; iCnt++)
            {
                vertices[i++] = new PositionColorVertex(v2[2].X + X0, v2[2].Y, v2[2].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                temp++;
            }
            temp++;
            for (int iCnt = 0; iCnt < m_NumVertices; iCnt++)
            {
                vertices[i++] = new PositionColorVertex(v2[3].X + X0, v2[3].Y, v2[3].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                temp++;
            }

            // n is the last profile point, on the left edge at the lower arc-center height, while
            // pn[0] is on the left edge at the upper one. The triangle list groups vertices in
            // threes across the blank lines: (v2[0], v2[3], v1[n]) and (v1[0], v2[0], v1[n]) fill
            // the left strip.
            int n = jjj - 1;
            vertices[i++] = new PositionColorVertex(v2[0].X + X0, v2[0].Y, v2[0].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v2[3].X + X0, v2[3].Y, v2[3].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v1[n].X + X0, v1[n].Y, v1[n].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v1[0].X + X0, v1[0].Y, v1[0].Z + z0, ref color);

            vertices[i++] = new PositionColorVertex(v2[0].X + X0, v2[0].Y, v2[0].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v1[n].X + X0, v1[n].Y, v1[n].Z + z0, ref color);
            // This vertex opens the triangle (v3[0], v3[1], v3[2]), followed by (v3[0], v3[2],
            // v3[3]). Together they cover the middle rectangle between the top and bottom edge
            // points.
            vertices[i++] = new PositionColorVertex(v3[0].X + X0, v3[0].Y, v3[0].Z + z0, ref color);

            vertices[i++] = new PositionColorVertex(v3[1].X + X0, v3[1].Y, v3[1].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v3[2].X + X0, v3[2].Y, v3[2].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v3[0].X + X0, v3[0].Y, v3[0].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v3[2].X + X0, v3[2].Y, v3[2].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v3[3].X + X0, v3[3].Y, v3[3].Z + z0, ref color);

            // i1 = 2m+1 is the end of the top-right arc and i1+1 is the start of the bottom-right
            // arc, both on the right edge. With m=2 these are pn[5] and pn[6], and the two
            // triangles fill the right strip.
            int i1 = m_NumVertices * 2 + 1;
            vertices[i++] = new PositionColorVertex(v2[1].X + X0, v2[1].Y, v2[1].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v1[i1].X + X0, v1[i1].Y, v1[i1].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v2[2].X + X0, v2[2].Y, v2[2].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v2[2].X + X0, v2[2].Y, v2[2].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v1[i1].X + X0, v1[i1].Y, v1[i1].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v1[i1 + 1].X + X0, v1[i1 + 1].Y, v1[i1 + 1].Z + z0, ref color);

            ////########################### middle rectangle#######################################################################
            Vector3[] v111 = new Vector3[pn.Length];
            // Each segment rotates the profile to the next angle into v111 and stitches two
            // triangles between each pair of neighbouring points on the v1 and v111 rings. It then
            // swaps the arrays, so the new ring becomes v1 for the next segment.
            for (int iCnt1 = 0; iCnt1 < xCornerCoef; iCnt1++)
            {
                // On the last segment fi1 is reset so that the rotation equals xEndAngle exactly
                // rather than a sum of steps, which keeps the last ring aligned with the end cap.
                // For start 0, end π and xCornerCoef 3, the rotations are π/3, 2π/3, then
                // (π-π/3)+π/3.
                if (iCnt1 == xCornerCoef - 1)
                {
                    fi1 = xEndAngle - interval_a;
                }

                transFi1 = Matrix.RotationY((float)(fi1 + interval_a));
                Vector3.TransformCoordinate(pn, ref transFi1, v111);

                // The first quad joins pn[n] back to pn[0] along the left edge, closing the
                // profile loop.
                temp = 0;
                vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v111[n].X + X0, v111[n].Y, v111[n].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v111[temp].X + X0, v111[temp].Y, v111[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[n].X + X0, v1[n].Y, v1[n].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v111[n].X + X0, v111[n].Y, v111[n].Z + z0, ref color);

                // These are the quads along the top-left arc, from pn[0] to pn[m].
                for (int iCnt = 0; iCnt < m_NumVertices; iCnt++)
                {
                    vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v111[temp].X + X0, v111[temp].Y, v111[temp].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v111[temp].X + X0, v111[temp].Y, v111[temp].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v111[temp + 1].X + X0, v111[temp + 1].Y, v111[temp + 1].Z + z0, ref color);
                    temp++;
                }

                // This quad covers the straight top edge from pn[m] to pn[m+1]. Its triangles use
                // a different vertex order from the arc quads.
                vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v111[temp].X + X0, v111[temp].Y, v111[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v111[temp + 1].X + X0, v111[temp + 1].Y, v111[temp + 1].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v111[temp + 1].X + X0, v111[temp + 1].Y, v111[temp + 1].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);

                // temp is incremented before use because it still holds the start index of the
                // edge quad just emitted; this loop covers pn[m+1] to pn[2m+1].
                for (int iCnt = 0; iCnt < m_NumVertices; iCnt++)
                {
                    temp++;
                    vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v111[temp].X + X0, v111[temp].Y, v111[temp].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v111[temp].X + X0, v111[temp].Y, v111[temp].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v111[temp + 1].X + X0, v111[temp + 1].Y, v111[temp + 1].Z + z0, ref color);
                }

                // This quad covers the straight right edge from pn[2m+1] to pn[2m+2].
                temp++;
                vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v111[temp].X + X0, v111[temp].Y, v111[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v111[temp].X + X0, v111[temp].Y, v111[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v111[temp + 1].X + X0, v111[temp + 1].Y, v111[temp + 1].Z + z0, ref color);

                for (int iCnt = 0; iCnt < m_NumVertices; iCnt++)
                {
                    temp++;
                    vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v111[temp].X + X0, v111[temp].Y, v111[temp].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v111[temp].X + X0, v111[temp].Y, v111[temp].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v111[temp + 1].X + X0, v111[temp + 1].Y, v111[temp + 1].Z + z0, ref color);
                }

                // This quad covers the straight bottom edge from pn[3m+2] to pn[3m+3]. The loop
                // after it finishes the last arc with temp+1 reaching n.
                temp++;
                vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v111[temp].X + X0, v111[temp].Y, v111[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v111[temp + 1].X + X0, v111[temp + 1].Y, v111[temp + 1].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v111[temp + 1].X + X0, v111[temp + 1].Y, v111[temp + 1].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);

                for (int iCnt = 0; iCnt < m_NumVertices; iCnt++)
                {
                    temp++;
                    vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v111[temp].X + X0, v111[temp].Y, v111[temp].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v111[temp].X + X0, v111[temp].Y, v111[temp].Z + z0, ref color);
                    vertices[i++] = new PositionColorVertex(v111[temp + 1].X + X0, v111[temp + 1].Y, v111[temp + 1].Z + z0, ref color);
                }

                // Swapping avoids a copy, and v111 is overwritten on the next pass. After the loop
                // v1 holds the final ring; with xCornerCoef 0 it is still the start ring.
                Vector3[] temp1 = v1;
                v1 = v111;
                v111 = temp1;
                fi1 = fi1 + interval_a;
            }

            // The end cap mirrors the start cap using v12 and v13, rotated by xEndAngle. Each fan
            // triangle lists pn[temp+1] before pn[temp], so its winding is the reverse of the
            // start cap's.
            temp = 0;
            for (int iCnt = 0; iCnt < m_NumVertices; iCnt++)
            {
                vertices[i++] = new PositionColorVertex(v12[0].X + X0, v12[0].Y, v12[0].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                temp++;
            }
            temp++;
            for (int iCnt = 0; iCnt < m_NumVertices; iCnt++)
            {
                vertices[i++] = new PositionColorVertex(v12[1].X + X0, v12[1].Y, v12[1].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                temp++;
            }
            temp++;

            for (int iCnt = 0; iCnt < m_NumVertices; iCnt++)
            {
                vertices[i++] = new PositionColorVertex(v12[2].X + X0, v12[2].Y, v12[2].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                temp++;
            }

            temp++;
            for (int iCnt = 0; iCnt < m_NumVertices; iCnt++)
            {
                vertices[i++] = new PositionColorVertex(v12[3].X + X0, v12[3].Y, v12[3].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp + 1].X + X0, v1[temp + 1].Y, v1[temp + 1].Z + z0, ref color);
                vertices[i++] = new PositionColorVertex(v1[temp].X + X0, v1[temp].Y, v1[temp].Z + z0, ref color);
                temp++;
            }

            // n has the same value as before. The left-strip and middle-rectangle triangles repeat
            // those of the start cap with their vertex order reversed.
            n = jjj - 1;
            vertices[i++] = new PositionColorVertex(v12[0].X + X0, v12[0].Y, v12[0].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v1[n].X + X0, v1[n].Y, v1[n].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v12[3].X + X0, v12[3].Y, v12[3].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v1[0].X + X0, v1[0].Y, v1[0].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v1[n].X + X0, v1[n].Y, v1[n].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v12[0].X + X0, v12[0].Y, v12[0].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v13[0].X + X0, v13[0].Y, v13[0].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v13[2].X + X0, v13[2].Y, v13[2].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v13[1].X + X0, v13[1].Y, v13[1].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v13[0].X + X0, v13[0].Y, v13[0].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v13[3].X + X0, v13[3].Y, v13[3].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v13[2].X + X0, v13[2].Y, v13[2].Z + z0, ref color);

            // The right-strip triangles also use the reversed order of the start cap's.
            i1 = m_NumVertices * 2 + 1;
            vertices[i++] = new PositionColorVertex(v12[1].X + X0, v12[1].Y, v12[1].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v12[2].X + X0, v12[2].Y, v12[2].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v1[i1].X + X0, v1[i1].Y, v1[i1].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v12[2].X + X0, v12[2].Y, v12[2].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v1[i1 + 1].X + X0, v1[i1 + 1].Y, v1[i1 + 1].Z + z0, ref color);
            vertices[i++] = new PositionColorVertex(v1[i1].X + X0, v1[i1].Y, v1[i1].Z + z0, ref color);

            //############################ create node end - create Vertex and Indices Buffer Rectangle ###################################################################################



            // prepare VertexBuffer element before drawing
            ElementDx11 element = new ElementDx11(this);
            // The fill above writes exactly vertices.Length entries, so mVertexBufferCount matches
            // the data.
            element.mTopology = PrimitiveTopology.TriangleList;
            element.mVertexBuffer = vertices;
            element.mRenderStates = 28;
            element.mBufferType = ElementDx11.RenderingBufferType.Array;
            element.mVertexBufferCount = vertices.Length;
            // The array is bound as soon as it is built; the last argument is true because the
            // topology was just set to TriangleList.
            BindVertexBufferArray<PositionColorVertex>(element.mVertexBuffer, true, element.mTopology == PrimitiveTopology.TriangleList);

            return element;
        }

        /// <summary>
        /// Produces one Brush2DVertex per entry of xPositions, filled in parallel by
        /// Brush2DFillBarQuad.FillBarQuad2D. If xPositions is null, the returned element has only
        /// its PointList topology set and carries no vertices, count or buffer type.
        /// </summary>
        public override ElementBase CreateElementBrush2D(PointFloat[] xPositions, ColorRD[] xColors)
        {
            Brush2DFillBarQuad proc = new Brush2DFillBarQuad();
            proc.mBarQuadCenters = xPositions;
            proc.mBarColors = xColors;
            ElementDx11 element = new ElementDx11(this);
            element.mTopology = PrimitiveTopology.PointList;

            if (proc.mBarQuadCenters != null)
            {
                int _count = proc.mBarQuadCenters.Length;
                proc.mFillColors = new Brush2DVertex[_count];
                // Parallel.For shares RenderingSettings.ParallelOptions, and each index writes
                // only its own slot of mFillColors.
                System.Threading.Tasks.Parallel.For(0, _count, RenderingSettings.ParallelOptions, proc.FillBarQuad2D);
                element.mBrush2DVertices = proc.mFillColors;
                element.mVertexBufferCount = proc.mFillColors.Length;
                element.mRenderStates = 12;
                element.mBufferType = ElementDx11.RenderingBufferType.Brush2DVertices;
            }

            return element;
        }

        // is used for high-performance rendering of bars only.
        public override ElementBase CreateElementBarHorFastVert(PointFloat3DWithIndex[] xPositions, ColorRD xColor, int xIndexCount)
        {
            // fillStruct gets xPositions.Length entries, but only the first xIndexCount are filled
            // and counted, so xIndexCount must not exceed that length. A null xPositions throws at
            // .Length.
            BarHorFastVertParallel_FillStructuredBuffer3D proc = new BarHorFastVertParallel_FillStructuredBuffer3D();
            proc.mPosXY = xPositions;
            ElementDx11 element = new ElementDx11(this);
            element.mTopology = PrimitiveTopology.PointList;
            int _count = proc.mPosXY.Length;
            proc.fillStruct = new PositionColor3D[_count];
            proc.mColor = xColor.ToArgb();

            element.mVertexBufferCount = xIndexCount;
            element.mRenderStates = 16;
            element.mBufferType = ElementDx11.RenderingBufferType.BarHorFastVert;

            // The parallel helper is used only when xIndexCount exceeds c_ParallelForMinCount.
            // Smaller counts are filled inline, copying X, Y and Z with the one shared color.
            if (ElvaRo.RenderingEngine.RenderingEngineBase.c_ParallelForMinCount < xIndexCount)
            {
                System.Threading.Tasks.Parallel.For(0, xIndexCount, RenderingSettings.ParallelOptions, proc.FillBarHorFastVert);
            }
            else
            {
                for (int iCnt = 0; iCnt < xIndexCount; iCnt++)
                {
                    proc.fillStruct[iCnt].Color = proc.mColor;
                    proc.fillStruct[iCnt].Position.X = proc.mPosXY[iCnt].X;
                    proc.fillStruct[iCnt].Position.Y = proc.mPosXY[iCnt].Y;
                    proc.fillStruct[iCnt].Position.Z = proc.mPosXY[iCnt].Z;
                }
            }

            element.mPositionColor3D = proc.fillStruct;

            return element;
        }

        // is used for high-performance rendering of bars only.
        public override ElementBase CreateElementBarHorFastVert(PointFloat3DWithIndex[] xPositions, ColorRD[] xColors, int xIndexCount)
        {
            // This overload gives each point its own color. fillStruct is sized to exactly
            // xIndexCount, so xPositions and xColors must each hold at least that many entries.
            BarHorFastVertParallel_FillStructuredBuffer3DListColor proc = new BarHorFastVertParallel_FillStructuredBuffer3DListColor();
            proc.mSliceColor = xColors;
            proc.mPosXY = xPositions;
            ElementDx11 element = new ElementDx11(this);
            element.mTopology = PrimitiveTopology.PointList;
            proc.fillStruct = new PositionColor3D[xIndexCount];

            if (ElvaRo.RenderingEngine.RenderingEngineBase.c_ParallelForMinCount < xIndexCount)
            {
                System.Threading.Tasks.Parallel.For(0, xIndexCount, RenderingSettings.ParallelOptions, proc.FillBarHorFastVert);
            }
            else
            {
                for (int ix = 0; ix < xIndexCount; ix++)
                {
                    // Each color is converted with ToArgb per point, unlike the single-color
                    // overload, which converts once.
                    proc.fillStruct[ix].Color = proc.mSliceColor[ix].ToArgb();
                    proc.fillStruct[ix].Position.X = proc.mPosXY[ix].X;
                    proc.fillStruct[ix].Position.Y = proc.mPosXY[ix].Y;
                    proc.fillStruct[ix].Position.Z = proc.mPosXY[ix].Z;
                }
            }

            element.mVertexBufferCount = xIndexCount;
            element.mRenderStates = 16;
            element.mBufferType = ElementDx11.RenderingBufferType.BarHorFastVert;
            element.mPositionColor3D = proc.fillStruct;

            return element;
        }

        public override void UpdateElementPointCloud(ref ElementBase xElement, Vector3[] xPositions, int[] xIndices, Vector2[] xTextureCoords, Vector3[] xNormals, PointShapeOptions xOptions, bool xSimplePoints)
        {
            // The ref element is refilled in place, replaced, or set to null, depending on the
            // inputs and the point options.
            PointCloudParallel_FillStructuredBuffer3D proc = new PointCloudParallel_FillStructuredBuffer3D();
            proc.mIndices = xIndices;
            proc.mOptions = xOptions;
            proc.mPosXY = xPositions;
            // The as cast yields null for an element that is not an ElementDx11, so such an
            // element is treated as absent and a new one replaces it.
            proc.mElement = xElement as ElementDx11;

            // Null or empty positions dispose any existing element and return null through the
            // ref.
            if (proc.mPosXY == null || proc.mPosXY.Length < 1)
            {
                if (proc.mElement != null)
                {
                    proc.mElement.Dispose();
                }
                xElement = null;
                return;
            }

            // plain points need no shape element
            if (xSimplePoints || (proc.mOptions.ShapeKind == PointShapeKind.Simple && proc.mOptions.Shape == PointShape.Rectangle && xTextureCoords == null))
            {
                int _count = proc.mPosXY.Length;
                // The point array is reused when its length matches and reallocated otherwise; 500
                // points followed by 600 allocate a new array, 500 followed by 500 reuse the old
                // one.
                if (proc.mElement == null)
                {
                    proc.mElement = new ElementDx11(this);
                    proc.mElement.mPositionColor3D = new PositionColor3D[_count];
                    xElement = proc.mElement;
                }
                else if (proc.mElement.mPositionColor3D == null || proc.mElement.mPositionColor3D.Length != _count)
                {
                    proc.mElement.mPositionColor3D = new PositionColor3D[_count];
                }

                proc.mElement.mTopology = PrimitiveTopology.PointList;
                proc.mElement.mVertexBufferCount = _count;
                System.Threading.Tasks.Parallel.For(0, _count, RenderingSettings.ParallelOptions, proc.FillBarHorFastVert);
                // The cast truncates the option sizes, so a width of 2.9 becomes 2.
                proc.mElement.mWidth = (int)proc.mOptions.Width;
                proc.mElement.mHeight = (int)proc.mOptions.Height;
                proc.mElement.mPointsOnly = true;
                proc.mElement.mRenderStates = 16;
                proc.mElement.mBufferType = ElementDx11.RenderingBufferType.BarHorFastVert;
                proc.mElement.mUpdateRequired = true;
                return;
            }

            ElementBase shapeElement = null;
            // Simple shapes are built into a fresh element by CreateElementPointShape, which can
            // null it through ref. A Bitmap shape then gets one retry as Rectangle, which changes
            // proc.mOptions.Shape.
            if (proc.mOptions.ShapeKind == PointShapeKind.Simple)
            {
                shapeElement = new ElementDx11(this);
                CreateElementPointShape(ref shapeElement, 0, 0, proc.mOptions);
                if (shapeElement == null)
                {
                    // fall back to the rectangle shape
                    if (proc.mOptions.Shape == PointShape.Bitmap)
                    {
                        proc.mOptions.Shape = PointShape.Rectangle;
                        CreateElementPointShape(ref shapeElement, 0, 0, proc.mOptions);
                    }

                    if (shapeElement == null)
                    {
                        xElement = null;
                        return;
                    }
                }
            }
            else
            {
                // Other shape kinds go through CreateElementPointBitmap, which receives
                // proc.mOptions by ref.
                CreateElementPointBitmap(ref proc.mOptions, ref shapeElement);
            }

            if (proc.mElement == null)
            {
                proc.mElement = new ElementDx11(this);
                xElement = proc.mElement;
            }

            // The target element keeps the caller's indices, positions, normals and texture
            // coordinates as its instance data.
            proc.mElement.mIndices = proc.mIndices;
            proc.mElement.mTextureCoords = xTextureCoords;
            proc.mElement.mPositions = proc.mPosXY;
            proc.mElement.mNormals = xNormals;

            // take over the buffers of the shape element
            ElementDx11 shape = shapeElement as ElementDx11;
            proc.mElement.mTexture = shape.mTexture;
            proc.mElement.mTextureView = shape.mTextureView;
            proc.mElement.mSamplerState = shape.mSamplerState;
            proc.mElement.mTextureKey = shape.mTextureKey;
            proc.mElement.mTopology = shape.mTopology;
            proc.mElement.mTexturedBrush2DVertices = shape.mTexturedBrush2DVertices;
            proc.mElement.mPositionColorTexture3D = shape.mPositionColorTexture3D;
            proc.mElement.mBrush2DVertices = shape.mBrush2DVertices;
            proc.mElement.mLineVertices = shape.mLineVertices;
            proc.mElement.mPositionColor3D = shape.mPositionColor3D;
            proc.mElement.mVertexBuffer = shape.mVertexBuffer;
            proc.mElement.mIndexBuffer = shape.mIndexBuffer;
            proc.mElement.mIndexArray = shape.mIndexArray;
            proc.mElement.mVertexBufferCount = shape.mVertexBufferCount;
            proc.mElement.mTextureSize = shape.mTextureSize;
            // The bitmap is cloned, so the target holds its own copy after the shape is disposed.
            if (shape.mBitmap != null)
            {
                proc.mElement.mBitmap = (TextureBitmap)shape.mBitmap.Clone();
            }
            proc.mElement.mRenderStates = shape.mRenderStates;
            // There is one instance per position, and instance render state 12 is paired with the
            // shape's own render state.
            proc.mElement.mInstanceCount = proc.mPosXY.Length;
            proc.mElement.mInstanceRenderStates = 12;
            proc.mElement.mBufferType = shape.mBufferType;
            proc.mElement.mUpdateInstances = true;
            proc.mElement.mUpdateIndices = true;
            proc.mElement.mUpdateRequired = true;
            proc.mElement.mPointsOnly = false;

            // 2D shape vertices are turned into 3D textured vertices
            if (proc.mElement.mBrush2DVertices != null)
            {
                int _count = proc.mElement.mBrush2DVertices.Length;
                proc.mElement.mPositionColorTexture3D = new PositionColorTexture3D[_count];
                for (int iCnt = 0; iCnt < _count; iCnt++)
                {
                    proc.mElement.mPositionColorTexture3D[iCnt].Position.X = proc.mElement.mBrush2DVertices[iCnt].X;
                    proc.mElement.mPositionColorTexture3D[iCnt].Position.Y = -proc.mElement.mBrush2DVertices[iCnt].Y;
                    proc.mElement.mPositionColorTexture3D[iCnt].Position.Z = 0f;
                    proc.mElement.mPositionColorTexture3D[iCnt].Color = proc.mElement.mBrush2DVertices[iCnt].Color;
                    proc.mElement.mPositionColorTexture3D[iCnt].TexCoord.X = 0f;
                    proc.mElement.mPositionColorTexture3D[iCnt].TexCoord.Y = 0f;
                }
                proc.mElement.mBrush2DVertices = null;
                proc.mElement.UpdateVertexBuffer();
            }
            else if (proc.mElement.mTexturedBrush2DVertices != null)
            {
                // Textured shape vertices convert the same way, but keep their UV as the texture
                // coordinate.
                int _count = proc.mElement.mTexturedBrush2DVertices.Length;
                proc.mElement.mPositionColorTexture3D = new PositionColorTexture3D[_count];
                for (int iCnt = 0; iCnt < _count; iCnt++)
                {
                    proc.mElement.mPositionColorTexture3D[iCnt].Position.X = proc.mElement.mTexturedBrush2DVertices[iCnt].X;
                    proc.mElement.mPositionColorTexture3D[iCnt].Position.Y = -proc.mElement.mTexturedBrush2DVertices[iCnt].Y;
                    proc.mElement.mPositionColorTexture3D[iCnt].Position.Z = 0f;
                    proc.mElement.mPositionColorTexture3D[iCnt].Color = proc.mElement.mTexturedBrush2DVertices[iCnt].Color;
                    proc.mElement.mPositionColorTexture3D[iCnt].TexCoord.X = proc.mElement.mTexturedBrush2DVertices[iCnt].UV.X;
                    proc.mElement.mPositionColorTexture3D[iCnt].TexCoord.Y = proc.mElement.mTexturedBrush2DVertices[iCnt].UV.Y;
                }
                proc.mElement.mTexturedBrush2DVertices = null;
                proc.mElement.UpdateVertexBuffer();
            }

            // Simple shapes use a unit width and height with zero depth. Other kinds take Size3D
            // and apply the option color unless mColorApplied is already set.
            if (proc.mOptions.ShapeKind == PointShapeKind.Simple)
            {
                proc.mElement.mWidth = 1f;
                proc.mElement.mHeight = 1f;
                proc.mElement.mDepth = 0f;
            }
            else
            {
                proc.mElement.mDepth = proc.mOptions.Size3D.Depth;
                proc.mElement.mWidth = proc.mOptions.Size3D.Width;
                proc.mElement.mHeight = proc.mOptions.Size3D.Height;
                if (!proc.mElement.mColorApplied)
                {
                    SetElementColor(proc.mElement, ColorRD.FromArgb(proc.mOptions.Color));
                }
            }

            // The temporary shape is disposed only after its members have been copied to the
            // target.
            shape.Dispose();
        }

        #endregion
    }
}
