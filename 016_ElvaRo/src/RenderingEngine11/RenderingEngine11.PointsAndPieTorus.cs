/*
 * Builds vertex data for the Direct3D 11 engine. It makes point lists from 2D or 3D coordinates,
 * with either one shared color or a color per point, and a solid triangle mesh for a slice of a
 * ring whose cross-section is a rectangle with rounded corners. Every method fills a new
 * DrawData11 with a vertex array, its stride, its count, its topology and the VectorSource tag for
 * the array field it used. The slice method builds one cross-section profile and rotates copies of
 * it about the vertical axis through the center to each sector boundary. It joins neighboring
 * copies with quads, closes both ends with caps, and then computes normals over the finished
 * triangle list.
 */
using System;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine11
{
    partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        /// <summary>
        /// Turns 2D points into a point list with one color per point. color is read at the same
        /// index as points, so it must hold at least points.Length entries. When points is null,
        /// the returned object has only its topology set, with no vertex array or count.
        /// </summary>
        public override DrawData MakePointDrawData(PointFloat[] points, ColorRD[] color)
        {
            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = PrimitiveTopology.PointList;
            if (points != null)
            {
                int pointCount = points.Length;
                Vector2ColorInt[] aPrimitiveVertices = new Vector2ColorInt[pointCount];
                // Each iteration writes only its own element, so the parallel loop needs no
                // locking. ToArgb packs each color into the int stored with the vertex.
                System.Threading.Tasks.Parallel.For(0, pointCount, SM.DefaultParallelOptions, i =>
                {
                    aPrimitiveVertices[i].X = points[i].X;
                    aPrimitiveVertices[i].Y = points[i].Y;
                    aPrimitiveVertices[i].Color = color[i].ToArgb();
                });

                // The array, count, stride and VectorSource tag are set together so that all four
                // describe the same V2CI data.
                dd.V2CI = aPrimitiveVertices;
                dd.VertexCount = aPrimitiveVertices.Length;
                dd.VertexStride = Vector2ColorInt.SizeInBytes;
                dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
            }
            return dd;
        }

        /// <summary>
        /// Builds a 3D point list with one color for all vertices. The vertex array is sized by
        /// coordsW.Length, but only the first count entries are filled and VertexCount is count, so
        /// entries past count stay default and are not counted.
        /// </summary>
        public override DrawData MakePointDrawData3D(PointFloat3DWithIndex[] coordsW, ColorRD color, int count)
        {
            DrawData11 dd = new DrawData11(this);
            dd.PrimitiveTopology = PrimitiveTopology.PointList;
            int vertexCount = coordsW.Length;
            Vector3ColorInt[] aVertices = new ElvaRo.RenderingEngine.Vector3ColorInt[vertexCount];
            // The color is converted once, outside the loop, and shared by every vertex.
            int iColor = color.ToArgb();
            // Only counts above c_ParallelForMinCount use Parallel.For. Smaller counts run the
            // plain loop below, which writes the same values.
            if (c_ParallelForMinCount < count)
            {
                System.Threading.Tasks.Parallel.For(0, count, SM.DefaultParallelOptions, i =>
                {
                    aVertices[i].Color = iColor;
                    aVertices[i].Position.X = coordsW[i].X;
                    aVertices[i].Position.Y = coordsW[i].Y;
                    aVertices[i].Position.Z = coordsW[i].Z;
                });
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    aVertices[i].Color = iColor;
                    aVertices[i].Position.X = coordsW[i].X;
                    aVertices[i].Position.Y = coordsW[i].Y;
                    aVertices[i].Position.Z = coordsW[i].Z;
                }
            }

            dd.V3CI = aVertices;
            dd.VertexCount = count;
            dd.VertexStride = Vector3ColorInt.SizeInBytes;
            dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;
            return dd;
        }

        /// <summary>
        /// Works like the single-color overload, but the array is sized by count and each vertex
        /// takes its color from aColor at its own index. coordsW and aColor must therefore both
        /// hold at least count entries.
        /// </summary>
        public override DrawData MakePointDrawData3D(PointFloat3DWithIndex[] coordsW, ColorRD[] aColor, int count)
        {
            DrawData11 dd = new DrawData11(this);  
            dd.PrimitiveTopology = PrimitiveTopology.PointList;
            Vector3ColorInt[] aVertices = new ElvaRo.RenderingEngine.Vector3ColorInt[count];
            // Both branches produce identical data; only the scheduling differs.
            if (c_ParallelForMinCount < count)
            {
                System.Threading.Tasks.Parallel.For(0, count, SM.DefaultParallelOptions,
                     i =>
                     {
                         aVertices[i].Color = aColor[i].ToArgb();
                         aVertices[i].Position.X = coordsW[i].X;
                         aVertices[i].Position.Y = coordsW[i].Y;
                         aVertices[i].Position.Z = coordsW[i].Z;
                     });
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    aVertices[i].Color = aColor[i].ToArgb();
                    aVertices[i].Position.X = coordsW[i].X;
                    aVertices[i].Position.Y = coordsW[i].Y;
                    aVertices[i].Position.Z = coordsW[i].Z;
                }
            }

            dd.V3CI = aVertices;
            dd.VertexCount = count;
            dd.VertexStride = Vector3ColorInt.SizeInBytes;
            dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;
            return dd;
        }

        /// <summary>
        /// Builds a solid ring slice between startAngle and endAngle, in radians, turned about the
        /// vertical axis through center. Its cross-section is a rectangle from radiusInner to
        /// radiusOuter, height tall, with corners rounded by cornerRadiusOuter. sectorCount sets
        /// how many angular segments the slice has, and roundCount sets how many segments each
        /// quarter-circle corner gets. The out vectors are computed from the same radii and heights
        /// but without the center's X and Z offsets.
        /// </summary>
        public override DrawData MakePieSliceDrawData3DTorus(float radiusOuter, float radiusInner, float height,
           float cornerRadiusOuter, int sectorCount, int roundCount,
           double startAngle, double endAngle, Vector3 center,
           ColorRD color, out Vector3 vectorCenter, out Vector3 vectorDirectionStart, out Vector3 vectorDirectionEnd)
        {
            int iColor = color.ToArgb();
            // The corner radius is clamped so the rounded corners fit the height. This first check
            // triggers only when height is below half the radius: height 1 and radius 4 gives 1 <
            // 2, so the radius becomes 0.5.
            if (height < (cornerRadiusOuter / 2))
                cornerRadiusOuter = height / 2;
            // At least one segment per corner is needed, because roundStep divides by roundCount
            // and each arc loop must emit two points.
            if (roundCount < 1) roundCount = 1;

            float yMin = (center.Y - (height / 2f));
            float yMax = (center.Y + (height / 2f));
            // The second clamp catches the cases the first misses. Height 4 and radius 3 pass the
            // first check (4 < 1.5 is false), but here 2 < 3, so the radius becomes 2 and yCRmin
            // equals yCRmax.
            if ((yMax - yMin) / 2f < cornerRadiusOuter) cornerRadiusOuter = (yMax - yMin) / 2f;

            // yCRmin and yCRmax are the heights of the arc centers for the bottom and top corners.
            float yCRmin = (float)(yMin + cornerRadiusOuter);
            float yCRmax = (float)(yMax - cornerRadiusOuter);
            float cxmin, czmin;
            cxmin = center.X;
            czmin = center.Z;

            // sectorStep is the angle one sector covers. roundStep is a quarter turn split into
            // roundCount steps, so roundCount 2 gives π/4.
            double sectorStep = (endAngle - startAngle) / sectorCount;
            double roundStep = Math.PI / roundCount / 2;
            // The profile holds four corner arcs of roundCount + 1 points each, stored in order
            // around the cross-section. With roundCount 2 that is 12 points: arcs at indices 0 to
            // 2, 3 to 5, 6 to 8 and 9 to 11, and vi ends at 12.
            Vector3[] v = new Vector3[(roundCount + 1) * 4];
            float xt = 0, yt = 0;
            int vi = 0;

            // The aCRnTop points are the corner arc centers, and the aCRnBot points are where each
            // arc meets the bottom or top edge. They become the fan centers and the central
            // rectangle of the end caps.
            Vector3 aCR1Top = new Vector3(center.X + radiusInner + cornerRadiusOuter, yCRmin, czmin);
            Vector3 aCR1Bot = new Vector3(center.X + radiusInner + cornerRadiusOuter, yMin, czmin);
            double aRound = Math.PI;
            // The first arc is the inner bottom corner, running from angle π (the inner wall at
            // yCRmin) to 1.5π (the bottom edge). On the last step the angle is set to its exact
            // end value instead of the accumulated sum, so rounding in roundStep cannot leave the
            // arc short or long.
            for (int ri = 0; ri <= roundCount; ri++)
            {
                if (ri == roundCount) aRound = Math.PI * 1.5;
                xt = center.X + radiusInner + cornerRadiusOuter + (float)(Math.Cos(aRound) * cornerRadiusOuter);
                yt = yCRmin + (float)(Math.Sin(aRound) * cornerRadiusOuter);
                v[vi++] = new Vector3(xt, yt, czmin);
                aRound += roundStep;
            }
            Vector3 aCR2Top = new Vector3(center.X + radiusOuter - cornerRadiusOuter, yCRmin, czmin);
            Vector3 aCR2Bot = new Vector3(center.X + radiusOuter - cornerRadiusOuter, yMin, czmin);
            aRound = Math.PI * 1.5;
            // The second arc is the outer bottom corner, running from 1.5π to 2π. Its final point
            // is forced to angle 0, the same direction, and lands on the outer wall at yCRmin.
            for (int ri = 0; ri <= roundCount; ri++)
            {
                if (ri == roundCount)
                    aRound = 0;
                xt = center.X + radiusOuter - cornerRadiusOuter + (float)(Math.Cos(aRound) * cornerRadiusOuter);
                yt = yCRmin + (float)(Math.Sin(aRound) * cornerRadiusOuter);
                v[vi++] = new Vector3(xt, yt, czmin);
                aRound += roundStep;
            }

            yCRmin = yMin + cornerRadiusOuter;
            yCRmax = yMax - cornerRadiusOuter;

            Vector3 aCR4Top = new Vector3(center.X + radiusOuter - cornerRadiusOuter, yCRmax, czmin);
            Vector3 aCR4Bot = new Vector3(center.X + radiusOuter - cornerRadiusOuter, yMax, czmin);

            // The third arc is the outer top corner around yCRmax, running from 0 to π/2 and
            // ending on the top edge.
            aRound = 0;
            for (int ri = 0; ri <= roundCount; ri++)
            {
                if (ri == roundCount)
                    aRound = PI_Per2Double;
                xt = center.X + radiusOuter - cornerRadiusOuter + (float)(Math.Cos(aRound) * cornerRadiusOuter);
                yt = yCRmax + (float)(Math.Sin(aRound) * cornerRadiusOuter);
                v[vi++] = new Vector3(xt, yt, czmin);
                aRound += roundStep;
            }

            Vector3 aCR3Top = new Vector3(center.X + radiusInner + cornerRadiusOuter, yCRmax, czmin);
            Vector3 aCR3Bot = new Vector3(center.X + radiusInner + cornerRadiusOuter, yMax, czmin);

            // The fourth arc is the inner top corner, running from π/2 to π and ending on the
            // inner wall at yCRmax. The sector loop then joins this last point back to point 0
            // across the inner wall.
            aRound = PI_Per2Double;
            for (int ri = 0; ri <= roundCount; ri++)
            {
                if (ri == roundCount) aRound = Math.PI;
                xt = center.X + radiusInner + cornerRadiusOuter + (float)(Math.Cos(aRound) * cornerRadiusOuter);
                yt = yCRmax + (float)(Math.Sin(aRound) * cornerRadiusOuter);
                v[vi++] = new Vector3(xt, yt, czmin);
                aRound += roundStep;
            }

            double vi_Alfa = startAngle;
            // Each transform moves the center to the origin and rotates about Y. X and Z of the
            // center are added back when vertices are written, while Y is never offset. vBegin is
            // the profile at startAngle, and CR1in and CR2in are the cap helper points at the same
            // angle.
            Matrix vectorMxInBegin = Matrix.Translation(-cxmin, 0.0f, -czmin) * Matrix.RotationY((float)vi_Alfa);
            Vector3[] vBegin = new Vector3[v.Length];
            Vector3.TransformCoordinate(v, ref vectorMxInBegin, vBegin);
            Vector3[] CR1 = new Vector3[] { aCR1Top, aCR2Top, aCR4Top, aCR3Top };
            Vector3[] CR2 = new Vector3[] { aCR1Bot, aCR2Bot, aCR4Bot, aCR3Bot };
            Vector3[] CR1in = new Vector3[CR1.Length];
            Vector3.TransformCoordinate(CR1, ref vectorMxInBegin, CR1in);
            Vector3[] CR2in = new Vector3[CR2.Length];
            Vector3.TransformCoordinate(CR2, ref vectorMxInBegin, CR2in);

            // Only the cap helper points are rotated to endAngle here: vEnd holds the four arc
            // centers and CR2end the four edge points. The profile ring at endAngle comes out of
            // the sector loop.
            Matrix vectorMxEnd = Matrix.Translation(-cxmin, 0.0f, -czmin) * Matrix.RotationY((float)endAngle);
            Vector3[] vEnd = new Vector3[CR1.Length];
            Vector3.TransformCoordinate(CR1, ref vectorMxEnd, vEnd);
            Vector3[] CR2end = new Vector3[CR2.Length];
            Vector3.TransformCoordinate(CR2, ref vectorMxEnd, CR2end);

            // The out vectors are rotated about the Y axis through the origin, and their starting
            // Z is 0. vectorDirectionStart comes from mxVectorDirectionEnd, which is startAngle
            // minus a quarter turn, and vectorDirectionEnd is endAngle plus a quarter turn; both
            // start from a point at center.X + radiusOuter and mid height.
            Matrix mxVectorDirectionStart = Matrix.RotationY((float)(startAngle + endAngle) / 2);
            Matrix mxVectorDirectionEnd = Matrix.RotationY((float)(startAngle - PI_Per2Double));
            Vector3 v1 = new Vector3(center.X + radiusOuter, ((yMax + yMin) / 2f), 0f);
            Vector3.TransformCoordinate(ref v1, ref mxVectorDirectionEnd, out vectorDirectionStart);
            Matrix mxVectorDirectionStop = Matrix.RotationY((float)(endAngle + PI_Per2Double));
            Vector3.TransformCoordinate(ref v1, ref mxVectorDirectionStop, out vectorDirectionEnd);

            // vectorCenter is the middle of the cross-section, halfway between the radii and at
            // mid height, turned by mxVectorDirectionStart to the mid angle (startAngle +
            // endAngle) / 2.
            vectorCenter = new Vector3(center.X + radiusInner + ((radiusOuter - radiusInner) / 2f), (yMin + yMax) / 2f, 0f);
            Vector3.TransformCoordinate(ref vectorCenter, ref mxVectorDirectionStart, out vectorCenter);

            // This is the exact vertex total. Each cap has 4 corner fans of roundCount triangles
            // plus 6 triangles for the straight parts (12*roundCount + 18 vertices), and each
            // sector has 4 straight quads plus 4*roundCount arc quads (24 + 24*roundCount
            // vertices). With roundCount 2 and sectorCount 3 that is (24 + 18)*2 + 3*72 = 300. v3i
            // writes into this array in sequence, so any change to the emitted triangles must keep
            // this formula in step.
            Vector3Normal3ColorInt[] v3NCI =
                new Vector3Normal3ColorInt[((roundCount * 4) * 3 + 18)* 2 + sectorCount * (24 + roundCount * 4 * 6)];
            int v3i = 0;
            {
                // In the start cap, each corner arc is filled as a fan from its arc center in
                // CR1in to consecutive profile points. The x2i++ after each loop skips from the
                // last point of one arc to the first point of the next, since those are separate
                // profile points.
                int x2i = 0;
                for (int ri = 0; ri < roundCount; ri++)
                {
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(CR1in[0].X + cxmin, CR1in[0].Y, CR1in[0].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    x2i++;

                }
                x2i++;
                for (int ri = 0; ri < roundCount; ri++)
                {
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(CR1in[1].X + cxmin, CR1in[1].Y, CR1in[1].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    x2i++;

                }
                x2i++;

                for (int ri = 0; ri < roundCount; ri++)
                {
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(CR1in[2].X + cxmin, CR1in[2].Y, CR1in[2].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    x2i++;

                }
                x2i++;
                for (int ri = 0; ri < roundCount; ri++)
                {
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(CR1in[3].X + cxmin, CR1in[3].Y, CR1in[3].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    x2i++;

                }

                // This is the cap's inner wall strip, between the last profile point (inner wall
                // at yCRmax), point 0 (inner wall at yCRmin) and the two inner arc centers.
                int xi1 = vi - 1; //div round
                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR1in[0].X + cxmin, CR1in[0].Y, CR1in[0].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR1in[3].X + cxmin, CR1in[3].Y, CR1in[3].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[xi1].X + cxmin, vBegin[xi1].Y, vBegin[xi1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[0].X + cxmin, vBegin[0].Y, vBegin[0].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR1in[0].X + cxmin, CR1in[0].Y, CR1in[0].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[xi1].X + cxmin, vBegin[xi1].Y, vBegin[xi1].Z + czmin, ref iColor);

                // The cap's central rectangle uses the four edge points in CR2in, split into two
                // triangles. It spans the full height between the inner and outer arc centers.
                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR2in[0].X + cxmin, CR2in[0].Y, CR2in[0].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR2in[1].X + cxmin, CR2in[1].Y, CR2in[1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR2in[2].X + cxmin, CR2in[2].Y, CR2in[2].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR2in[0].X + cxmin, CR2in[0].Y, CR2in[0].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR2in[2].X + cxmin, CR2in[2].Y, CR2in[2].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR2in[3].X + cxmin, CR2in[3].Y, CR2in[3].Z + czmin, ref iColor);

                // This is the cap's outer wall strip. Index 2*roundCount + 1 is the last point of
                // the second arc (outer wall at yCRmin), and the next index is the first point of
                // the third arc; with roundCount 2 these are 5 and 6.
                xi1 = roundCount * 2 + 1; //div round                    
                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR1in[1].X + cxmin, CR1in[1].Y, CR1in[1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[xi1].X + cxmin, vBegin[xi1].Y, vBegin[xi1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR1in[2].X + cxmin, CR1in[2].Y, CR1in[2].Z + czmin, ref iColor);

                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR1in[2].X + cxmin, CR1in[2].Y, CR1in[2].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[xi1].X + cxmin, vBegin[xi1].Y, vBegin[xi1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[xi1 + 1].X + cxmin, vBegin[xi1 + 1].Y, vBegin[xi1 + 1].Z + czmin, ref iColor);
            }

            // sector                
            Vector3[] v2 = new Vector3[v.Length];
            // Each sector rotates the base profile v to the next boundary angle into v2. It then
            // joins v2 to the previous ring in vBegin with two triangles per profile edge.
            for (int si = 0; si < sectorCount; si++)
            {
                // The last sector sets vi_Alfa so that its ring lands exactly at endAngle instead
                // of at the sum of repeated sectorStep additions.
                if (si == sectorCount - 1)
                    vi_Alfa = endAngle - sectorStep;
                Matrix vectorMx = Matrix.Translation(-cxmin, 0.0f, -czmin) * Matrix.RotationY((float)(vi_Alfa + sectorStep));
                Vector3.TransformCoordinate(v, ref vectorMx, v2);

                // This quad closes the profile, between the last point and point 0: the inner wall
                // from yCRmax down to yCRmin.
                int x2i = 0;
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[vi - 1].X + cxmin, v2[vi - 1].Y, v2[vi - 1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i].X + cxmin, v2[x2i].Y, v2[x2i].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[vi - 1].X + cxmin, vBegin[vi - 1].Y, vBegin[vi - 1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[vi - 1].X + cxmin, v2[vi - 1].Y, v2[vi - 1].Z + czmin, ref iColor);
                // Quads along the first arc, covering points 0 to roundCount.
                for (int ri = 0; ri < roundCount; ri++)
                {
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i].X + cxmin, v2[x2i].Y, v2[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i].X + cxmin, v2[x2i].Y, v2[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i + 1].X + cxmin, v2[x2i + 1].Y, v2[x2i + 1].Z + czmin, ref iColor);
                    x2i++;
                }
                // This straight edge runs from the end of arc one to the start of arc two and
                // forms the bottom face.
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i].X + cxmin, v2[x2i].Y, v2[x2i].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i + 1].X + cxmin, v2[x2i + 1].Y, v2[x2i + 1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i + 1].X + cxmin, v2[x2i + 1].Y, v2[x2i + 1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);

                // Arc two. x2i is advanced before use, so the quads cover indices roundCount + 1
                // to 2*roundCount + 1.
                for (int ri = 0; ri < roundCount; ri++)
                {
                    x2i++;
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i].X + cxmin, v2[x2i].Y, v2[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i].X + cxmin, v2[x2i].Y, v2[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i + 1].X + cxmin, v2[x2i + 1].Y, v2[x2i + 1].Z + czmin, ref iColor);

                }
                // The outer wall, between the end of arc two and the start of arc three.
                x2i++;
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i].X + cxmin, v2[x2i].Y, v2[x2i].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i].X + cxmin, v2[x2i].Y, v2[x2i].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i + 1].X + cxmin, v2[x2i + 1].Y, v2[x2i + 1].Z + czmin, ref iColor);
                // Quads along arc three.
                for (int ri = 0; ri < roundCount; ri++)
                {
                    x2i++;
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i].X + cxmin, v2[x2i].Y, v2[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i].X + cxmin, v2[x2i].Y, v2[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i + 1].X + cxmin, v2[x2i + 1].Y, v2[x2i + 1].Z + czmin, ref iColor);
                }
                // The top face, between the end of arc three and the start of arc four.
                x2i++;
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i].X + cxmin, v2[x2i].Y, v2[x2i].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i + 1].X + cxmin, v2[x2i + 1].Y, v2[x2i + 1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i + 1].X + cxmin, v2[x2i + 1].Y, v2[x2i + 1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);

                // Quads along arc four, ending at the last profile point vi - 1.
                for (int ri = 0; ri < roundCount; ri++)
                {
                    x2i++;
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i].X + cxmin, v2[x2i].Y, v2[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i].X + cxmin, v2[x2i].Y, v2[x2i].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(v2[x2i + 1].X + cxmin, v2[x2i + 1].Y, v2[x2i + 1].Z + czmin, ref iColor);

                }

                // Swapping the buffers makes this sector's ring the start of the next one and
                // reuses the old array as the next v2, so no array is allocated per sector. After
                // the loop, vBegin holds the ring at endAngle.
                Vector3[] t = vBegin;
                vBegin = v2;
                v2 = t;
                vi_Alfa = vi_Alfa + sectorStep;

            }

            // END
            //////// PieSliceEnd
            {
                // The end cap uses the same triangles as the start cap, built on the final ring in
                // vBegin with the helper points vEnd and CR2end. Two vertices of each triangle are
                // swapped, which reverses the winding order.
                int x2i = 0;
                for (int ri = 0; ri < roundCount; ri++)
                {
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vEnd[0].X + cxmin, vEnd[0].Y, vEnd[0].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                    x2i++;

                }
                x2i++;
                for (int ri = 0; ri < roundCount; ri++)
                {
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vEnd[1].X + cxmin, vEnd[1].Y, vEnd[1].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                    x2i++;

                }
                x2i++;
                for (int ri = 0; ri < roundCount; ri++)
                {
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vEnd[2].X + cxmin, vEnd[2].Y, vEnd[2].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                    x2i++;

                }
                x2i++;
                for (int ri = 0; ri < roundCount; ri++)
                {
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vEnd[3].X + cxmin, vEnd[3].Y, vEnd[3].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i + 1].X + cxmin, vBegin[x2i + 1].Y, vBegin[x2i + 1].Z + czmin, ref iColor);
                    v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[x2i].X + cxmin, vBegin[x2i].Y, vBegin[x2i].Z + czmin, ref iColor);
                    x2i++;

                }

                int xi1 = vi - 1; //div round
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vEnd[0].X + cxmin, vEnd[0].Y, vEnd[0].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[xi1].X + cxmin, vBegin[xi1].Y, vBegin[xi1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vEnd[3].X + cxmin, vEnd[3].Y, vEnd[3].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[0].X + cxmin, vBegin[0].Y, vBegin[0].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[xi1].X + cxmin, vBegin[xi1].Y, vBegin[xi1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vEnd[0].X + cxmin, vEnd[0].Y, vEnd[0].Z + czmin, ref iColor);

                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR2end[0].X + cxmin, CR2end[0].Y, CR2end[0].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR2end[2].X + cxmin, CR2end[2].Y, CR2end[2].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR2end[1].X + cxmin, CR2end[1].Y, CR2end[1].Z + czmin, ref iColor);

                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR2end[0].X + cxmin, CR2end[0].Y, CR2end[0].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR2end[3].X + cxmin, CR2end[3].Y, CR2end[3].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(CR2end[2].X + cxmin, CR2end[2].Y, CR2end[2].Z + czmin, ref iColor);

                xi1 = roundCount * 2 + 1; //div round                    
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vEnd[1].X + cxmin, vEnd[1].Y, vEnd[1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vEnd[2].X + cxmin, vEnd[2].Y, vEnd[2].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[xi1].X + cxmin, vBegin[xi1].Y, vBegin[xi1].Z + czmin, ref iColor);

                v3NCI[v3i++] = new Vector3Normal3ColorInt(vEnd[2].X + cxmin, vEnd[2].Y, vEnd[2].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[xi1 + 1].X + cxmin, vBegin[xi1 + 1].Y, vBegin[xi1 + 1].Z + czmin, ref iColor);
                v3NCI[v3i++] = new Vector3Normal3ColorInt(vBegin[xi1].X + cxmin, vBegin[xi1].Y, vBegin[xi1].Z + czmin, ref iColor);
            }

            // End
            DrawData11 dd = new DrawData11(this);
            // VertexCount is the full array length, which matches the number of vertices written
            // as long as the allocation formula holds.
            dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
            dd.V3NCI = v3NCI;
            dd.VertexStride = Vector3Normal3ColorInt.SizeInBytes;
            dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            dd.VertexCount = v3NCI.Length;
            // The vertices are constructed from position and color only. Normals are computed
            // afterwards over the finished array that dd.V3NCI refers to.
            CalculateNormalsForNonIndexedTriangles<Vector3Normal3ColorInt>(dd.V3NCI, true, dd.PrimitiveTopology == PrimitiveTopology.TriangleList);
            return dd;
        }

    }
}
