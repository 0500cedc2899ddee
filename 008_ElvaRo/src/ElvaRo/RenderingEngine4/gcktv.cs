/*
 * Builds triangle-list vertex arrays for several kinds of geometry and answers two queries over
 * existing ones. welfq sweeps a rounded-rectangle cross-section around the Y axis from startAngle
 * to endAngle. It emits a flat cap at each end and one ring of quads per sector, and returns three
 * reference points through out parameters. welfv and welgp allocate one vertex slot per input
 * point and let Parallel.For fill the slots through callbacks on a per-call state object; welfv
 * also returns a second backside geometry when the style color is not fully opaque. welij
 * transforms the vertex positions of a built geometry into caller buffers, and wekzo finds the
 * smallest squared distance from a point to any vertex.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using System;
using System.Threading.Tasks;

namespace ElvaRo.RenderingEngine4
{
    /// <summary>
    /// Implementation of RenderingEngine using DirectX9.
    /// Handles creation and manipulation of DirectX 9 resources and drawing.
    /// </summary>
    partial class gcktv : ElvaRo.RenderingEngine.RenderingEngineBase
    {
        #region PIE, BORDER-AREA

        /// <summary>
        /// Sweeps a cross-section around the Y axis between startAngle and endAngle in sectorCount
        /// steps. The cross-section is a rectangle running from innerRadius to outerRadius across
        /// and height tall, with each corner rounded by a quarter circle of edgeRadius. The
        /// vertices form a plain triangle list in a fixed order: start cap, then one ring per
        /// sector, then end cap. The three out points come from the same angles and are not part of
        /// the vertex list.
        /// </summary>
        public override gcksy welfq(float outerRadius, float innerRadius, float height, float edgeRadius, int sectorCount, int edgeSegments, double startAngle, double endAngle, Vector3 position, ColorRD color, out Vector3 center, out Vector3 startEdgeCenter, out Vector3 endEdgeCenter)
        {
            // Packed once and given to every vertex below, each of which also gets zeros in the
            // three arguments before it.
            int colorRD = color.lkxel();
            // Together with the check further down, this keeps edgeRadius at most half the height,
            // so the two rounded corners on a side meet at most at mid-height. Example: height 2
            // with edgeRadius 8 gives 2 < 4, so edgeRadius becomes 1. Height 10 with edgeRadius 8
            // skips this step, and the later check cuts edgeRadius to 5.
            if (height < edgeRadius / 2)
            {
                edgeRadius = height / 2;
            }
            // Keeps at least one step per quarter circle; zero would make segmentAngle infinite
            // and shrink each arc to a single point.
            if (edgeSegments < 1)
            {
                edgeSegments = 1;
            }
            // The slab spans height centered on position.Y; below, the yMin side is called top and
            // the yMax side bottom.
            float yMin = position.Y - height / 2, yMax = position.Y + height / 2;
            if ((yMax - yMin) / 2 < edgeRadius)
            {
                edgeRadius = (yMax - yMin) / 2;
            }
            // Y of the arc centers, inset by edgeRadius from each face so that every arc touches
            // its face.
            float yTopCenter = (float)(yMin + edgeRadius), yBottomCenter = (float)(yMax - edgeRadius);
            float origoX = position.X, origoZ = position.Z;
            //-- width of one sector of the slice
            double sectorAngle = (endAngle - startAngle) / sectorCount;
            // A quarter turn split into edgeSegments steps; with edgeSegments 4 each step is π/8.
            double segmentAngle = Math.PI / edgeSegments / 2;

            //-- cross-section profile: four rounded corners
            Vector3[] profile = new Vector3[(edgeSegments + 1) * 4];
            // profile holds four arcs of edgeSegments + 1 points each, walked around the
            // cross-section in the plane z = origoZ. The arcs run inner wall to yMin face, yMin
            // face to outer wall, outer wall to yMax face, then yMax face back to inner wall. With
            // edgeSegments 2 they fill indices 0-2, 3-5, 6-8 and 9-11. No extra points join the
            // arcs: the straight faces are the gaps between e and e+1, 2e+1 and 2e+2, 3e+2 and
            // 3e+3, and the last index and 0.
            float profileX = 0, profileY = 0;
            int profileCount = 0;
            // innerTop is the first arc's center, and innerTopEdge is the point on the yMin face
            // in line with it; the caps use such pairs as fan centers and slab corners.
            Vector3 innerTop = new Vector3(position.X + innerRadius + edgeRadius, yTopCenter, origoZ);
            Vector3 innerTopEdge = new Vector3(position.X + innerRadius + edgeRadius, yMin, origoZ);
            // The first arc starts at π, the inner-wall point level with its center, and ends at
            // 3π/2, the point on the yMin face.
            double angle = Math.PI;
            for (int index = 0; index < edgeSegments + 1; index++)
            {
                // The last point takes the exact end angle instead of the running sum, so rounding
                // from the repeated additions cannot leave the arc short of the face.
                if (index == edgeSegments)
                {
                    angle = 3 * Math.PI / 2;
                }
                profileX = position.X + innerRadius + edgeRadius + (float)(Math.Cos(angle) * edgeRadius);
                profileY = yTopCenter + (float)(Math.Sin(angle) * edgeRadius);
                profile[profileCount++] = new Vector3(profileX, profileY, origoZ);
                angle += segmentAngle;
            }
            // The second arc is centered edgeRadius inside the outer radius and runs from the yMin
            // face to the outer wall.
            Vector3 outerTop = new Vector3(position.X + outerRadius - edgeRadius, yTopCenter, origoZ);
            Vector3 outerTopEdge = new Vector3(position.X + outerRadius - edgeRadius, yMin, origoZ);
            angle = 3 * Math.PI / 2;
            for (int index = 0; index < edgeSegments + 1; index++)
            {
                if (index == edgeSegments)
                {
                    // 0 has the same cosine and sine as 2π, the angle the steps would reach.
                    angle = 0;
                }
                profileX = position.X + outerRadius - edgeRadius + (float)(Math.Cos(angle) * edgeRadius);
                profileY = yTopCenter + (float)(Math.Sin(angle) * edgeRadius);
                profile[profileCount++] = new Vector3(profileX, profileY, origoZ);
                angle += segmentAngle;
            }

            yTopCenter = (float)(yMin + edgeRadius);
            yBottomCenter = (float)(yMax - edgeRadius);
            Vector3 outerBottom = new Vector3(position.X + outerRadius - edgeRadius, yBottomCenter, origoZ);
            Vector3 outerBottomEdge = new Vector3(position.X + outerRadius - edgeRadius, yMax, origoZ);
            // The third arc starts on the outer wall at angle 0 and turns toward the yMax face,
            // ending at PI_Per2Double, where the fourth arc begins.
            angle = 0;
            for (int index = 0; index < edgeSegments + 1; index++)
            {
                if (index == edgeSegments)
                {
                    angle = PI_Per2Double;
                }
                profileX = position.X + outerRadius - edgeRadius + (float)(Math.Cos(angle) * edgeRadius);
                profileY = yBottomCenter + (float)(Math.Sin(angle) * edgeRadius);
                profile[profileCount++] = new Vector3(profileX, profileY, origoZ);
                angle += segmentAngle;
            }
            Vector3 innerBottom = new Vector3(position.X + innerRadius + edgeRadius, yBottomCenter, origoZ);
            Vector3 innerBottomEdge = new Vector3(position.X + innerRadius + edgeRadius, yMax, origoZ);
            // The fourth arc runs from PI_Per2Double to π and ends on the inner wall at
            // yBottomCenter; that point is the last profile index.
            angle = PI_Per2Double;
            for (int index = 0; index < edgeSegments + 1; index++)
            {
                if (index == edgeSegments)
                {
                    angle = Math.PI;
                }
                profileX = position.X + innerRadius + edgeRadius + (float)(Math.Cos(angle) * edgeRadius);
                profileY = yBottomCenter + (float)(Math.Sin(angle) * edgeRadius);
                profile[profileCount++] = new Vector3(profileX, profileY, origoZ);
                angle += segmentAngle;
            }

            //-- start of the slice
            double currentAngle = startAngle;
            // previous always holds the profile rotated to the angle of the ring emitted last;
            // here that is startAngle, shared by the start cap and the first sector.
            Matrix rotation = Matrix.RotationY((float)currentAngle);
            Vector3[] previous = new Vector3[profile.Length];
            Vector3.TransformCoordinate(profile, ref rotation, previous);
            // corners are the four arc centers and edges the four face points in line with them.
            // The rotated copies at each end supply the fan centers and slab corners of that cap.
            Vector3[] corners = new Vector3[] { innerTop, outerTop, outerBottom, innerBottom },
                 edges = new Vector3[] { innerTopEdge, outerTopEdge, outerBottomEdge, innerBottomEdge };
            Vector3[] startCorners = new Vector3[corners.Length];
            Vector3.TransformCoordinate(corners, ref rotation, startCorners);
            Vector3[] startEdges = new Vector3[edges.Length];
            Vector3.TransformCoordinate(edges, ref rotation, startEdges);

            //-- end of the slice
            Matrix endRotation = Matrix.RotationY((float)endAngle);
            // The end copies use endAngle directly, the same angle the last sector's ring is
            // forced to, so the end cap meets the sweep.
            Vector3[] endCorners = new Vector3[corners.Length];
            Vector3.TransformCoordinate(corners, ref endRotation, endCorners);
            Vector3[] endEdges = new Vector3[edges.Length];
            Vector3.TransformCoordinate(edges, ref endRotation, endEdges);

            Matrix centerRotation = Matrix.RotationY((float)(startAngle + endAngle) / 2);
            // startEdgeCenter is a point on the outer radius at mid-height, rotated by startAngle
            // minus PI_Per2Double. endEdgeCenter is the same point rotated by endAngle plus
            // PI_Per2Double.
            Matrix startEdgeRotation = Matrix.RotationY((float)(startAngle - PI_Per2Double));
            Vector3 edgeCenter = new Vector3(position.X + outerRadius, (yMax + yMin) / 2, 0);
            Vector3.TransformCoordinate(ref edgeCenter, ref startEdgeRotation, out startEdgeCenter);

            Matrix endEdgeRotation = Matrix.RotationY((float)(endAngle + PI_Per2Double));
            Vector3.TransformCoordinate(ref edgeCenter, ref endEdgeRotation, out endEdgeCenter);

            // center lies halfway between the inner and outer radius at mid-height and is rotated
            // to the middle angle of the slice.
            center = new Vector3(position.X + innerRadius + (outerRadius - innerRadius) / 2, (yMin + yMax) / 2, 0);
            Vector3.TransformCoordinate(ref center, ref centerRotation, out center);

            //--Vertices
            gckui[] vertices = new gckui[2 * (edgeSegments * 4 * 3 + 18) + sectorCount * (24 + edgeSegments * 4 * 6)];

            // The vertex count comes from the emit order. Each cap has 4 arcs × edgeSegments fan
            // triangles plus 6 filler triangles, which is 12·e + 18 vertices. Each sector has 4
            // arcs × edgeSegments quads plus 4 straight quads, at 6 vertices per quad. With
            // edgeSegments 2 and sectorCount 10 that is 2·42 + 10·72 = 804. Any change to the
            // triangles emitted must keep this formula in step.
            int vertexIndex = 0;
            int profileIndex = 0;

            //-- start cap
            for (int index = 0; index < edgeSegments; index++)
            {
                // Each triangle fans from the arc's center to two neighboring arc points, filling
                // that rounded corner of the cap.
                vertices[vertexIndex++] = new gckui(startCorners[0].X + origoX, startCorners[0].Y, startCorners[0].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                profileIndex++;
            }
            // The loop leaves profileIndex on the arc's last point; this step moves it to the next
            // arc's first point. With edgeSegments 2, arc one uses pairs 0-1 and 1-2, then the
            // index jumps to 3.
            profileIndex++;

            for (int index = 0; index < edgeSegments; index++)
            {
                vertices[vertexIndex++] = new gckui(startCorners[1].X + origoX, startCorners[1].Y, startCorners[1].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                profileIndex++;
            }
            profileIndex++;

            for (int index = 0; index < edgeSegments; index++)
            {
                vertices[vertexIndex++] = new gckui(startCorners[2].X + origoX, startCorners[2].Y, startCorners[2].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                profileIndex++;
            }
            profileIndex++;

            for (int index = 0; index < edgeSegments; index++)
            {
                vertices[vertexIndex++] = new gckui(startCorners[3].X + origoX, startCorners[3].Y, startCorners[3].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                profileIndex++;
            }

            // The six filler triangles cover the square parts between the arcs. This pair fills
            // the band from the inner wall to the inner arc centers, between the last profile
            // point and index 0.
            int seamIndex = profileCount - 1;
            vertices[vertexIndex++] = new gckui(startCorners[0].X + origoX, startCorners[0].Y, startCorners[0].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(startCorners[3].X + origoX, startCorners[3].Y, startCorners[3].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(previous[seamIndex].X + origoX, previous[seamIndex].Y, previous[seamIndex].Z + origoZ, 0, 0, 0, colorRD);

            vertices[vertexIndex++] = new gckui(previous[0].X + origoX, previous[0].Y, previous[0].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(startCorners[0].X + origoX, startCorners[0].Y, startCorners[0].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(previous[seamIndex].X + origoX, previous[seamIndex].Y, previous[seamIndex].Z + origoZ, 0, 0, 0, colorRD);

            // These two fill the full-height block between the inner and outer arc centers, from
            // the yMin face to the yMax face.
            vertices[vertexIndex++] = new gckui(startEdges[0].X + origoX, startEdges[0].Y, startEdges[0].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(startEdges[1].X + origoX, startEdges[1].Y, startEdges[1].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(startEdges[2].X + origoX, startEdges[2].Y, startEdges[2].Z + origoZ, 0, 0, 0, colorRD);

            vertices[vertexIndex++] = new gckui(startEdges[0].X + origoX, startEdges[0].Y, startEdges[0].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(startEdges[2].X + origoX, startEdges[2].Y, startEdges[2].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(startEdges[3].X + origoX, startEdges[3].Y, startEdges[3].Z + origoZ, 0, 0, 0, colorRD);

            // Index 2e+1 is the outer-wall end of the second arc and 2e+2 the outer-wall start of
            // the third. This pair therefore fills the band between the outer arc centers and the
            // outer wall.
            seamIndex = edgeSegments * 2 + 1;

            vertices[vertexIndex++] = new gckui(startCorners[1].X + origoX, startCorners[1].Y, startCorners[1].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(previous[seamIndex].X + origoX, previous[seamIndex].Y, previous[seamIndex].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(startCorners[2].X + origoX, startCorners[2].Y, startCorners[2].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(startCorners[2].X + origoX, startCorners[2].Y, startCorners[2].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(previous[seamIndex].X + origoX, previous[seamIndex].Y, previous[seamIndex].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(previous[seamIndex + 1].X + origoX, previous[seamIndex + 1].Y, previous[seamIndex + 1].Z + origoZ, 0, 0, 0, colorRD);

            //-- repeating part of the slice, one sector at a time
            Vector3[] current = new Vector3[profile.Length];
            // Each pass rotates the profile to the next angle and joins previous and current with
            // quads along all four arcs and all four straight faces, 24 + 24·edgeSegments vertices
            // per pass.
            for (int sector = 0; sector < sectorCount; sector++)
            {
                // The last sector is realigned so that its ring lands exactly on endAngle,
                // matching endCorners, whatever rounding built up in currentAngle. Example: start
                // 0, end 1, three sectors: the last pass starts at 1 − 1/3 and rotates to 1.
                if (sector == (sectorCount - 1))
                {
                    currentAngle = endAngle - sectorAngle;
                }
                rotation = Matrix.RotationY((float)(currentAngle + sectorAngle));
                // A fresh array per pass is needed because previous is set to this array at the
                // end of the pass. Reusing one buffer would overwrite previous while it is still
                // being read.
                current = new Vector3[profile.Length];
                Vector3.TransformCoordinate(profile, ref rotation, current);

                profileIndex = 0;
                // Inner-wall quad, between the last profile point and index 0 of both rings.
                vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(current[profileCount - 1].X + origoX, current[profileCount - 1].Y, current[profileCount - 1].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(current[profileIndex].X + origoX, current[profileIndex].Y, current[profileIndex].Z + origoZ, 0, 0, 0, colorRD);

                vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileCount - 1].X + origoX, previous[profileCount - 1].Y, previous[profileCount - 1].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(current[profileCount - 1].X + origoX, current[profileCount - 1].Y, current[profileCount - 1].Z + origoZ, 0, 0, 0, colorRD);

                // Quads along the first arc use pairs (i, i+1) for i from 0 to edgeSegments−1.
                // This loop increments profileIndex after use, while the three later loops
                // increment before use; both forms land on matching indices.
                for (int segment = 0; segment < edgeSegments; segment++)
                {
                    vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(current[profileIndex].X + origoX, current[profileIndex].Y, current[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);

                    vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(current[profileIndex].X + origoX, current[profileIndex].Y, current[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(current[profileIndex + 1].X + origoX, current[profileIndex + 1].Y, current[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                    profileIndex++;
                }

                // Straight yMin face, between index edgeSegments and edgeSegments + 1; its
                // diagonal runs differently from the arc quads.
                vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(current[profileIndex].X + origoX, current[profileIndex].Y, current[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(current[profileIndex + 1].X + origoX, current[profileIndex + 1].Y, current[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);

                vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(current[profileIndex + 1].X + origoX, current[profileIndex + 1].Y, current[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);

                // Second arc: the pre-increment starts at edgeSegments + 1, and the last pair ends
                // at 2·edgeSegments + 1.
                for (int segment = 0; segment < edgeSegments; segment++)
                {
                    profileIndex++;
                    vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(current[profileIndex].X + origoX, current[profileIndex].Y, current[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);

                    vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(current[profileIndex].X + origoX, current[profileIndex].Y, current[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(current[profileIndex + 1].X + origoX, current[profileIndex + 1].Y, current[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                }
                // Outer-wall quad, between 2·edgeSegments + 1 and 2·edgeSegments + 2.
                profileIndex++;
                vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(current[profileIndex].X + origoX, current[profileIndex].Y, current[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);

                vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(current[profileIndex].X + origoX, current[profileIndex].Y, current[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(current[profileIndex + 1].X + origoX, current[profileIndex + 1].Y, current[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);

                // Third arc, whose last pair ends at 3·edgeSegments + 2.
                for (int segment = 0; segment < edgeSegments; segment++)
                {
                    profileIndex++;
                    vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(current[profileIndex].X + origoX, current[profileIndex].Y, current[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);

                    vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(current[profileIndex].X + origoX, current[profileIndex].Y, current[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(current[profileIndex + 1].X + origoX, current[profileIndex + 1].Y, current[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                }
                // Straight yMax face, between 3·edgeSegments + 2 and 3·edgeSegments + 3.
                profileIndex++;
                vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(current[profileIndex].X + origoX, current[profileIndex].Y, current[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(current[profileIndex + 1].X + origoX, current[profileIndex + 1].Y, current[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);

                vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(current[profileIndex + 1].X + origoX, current[profileIndex + 1].Y, current[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);

                // Fourth arc, whose last pair ends at 4·edgeSegments + 3, the final profile index.
                for (int segment = 0; segment < edgeSegments; segment++)
                {
                    profileIndex++;
                    vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(current[profileIndex].X + origoX, current[profileIndex].Y, current[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);

                    vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(current[profileIndex].X + origoX, current[profileIndex].Y, current[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                    vertices[vertexIndex++] = new gckui(current[profileIndex + 1].X + origoX, current[profileIndex + 1].Y, current[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                }

                // The next pass starts from this ring; after the final pass previous holds the
                // ring at endAngle, which the end cap reads.
                previous = current;
                currentAngle += sectorAngle;
            }

            //-- end cap
            profileIndex = 0;
            // The end cap repeats the start cap's fans and fillers over the ring at endAngle. Each
            // triangle lists its vertices in the opposite order to its start-cap counterpart, so
            // the two caps face opposite ways.
            for (int index = 0; index < edgeSegments; index++)
            {
                vertices[vertexIndex++] = new gckui(endCorners[0].X + origoX, endCorners[0].Y, endCorners[0].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                profileIndex++;
            }
            profileIndex++;

            for (int index = 0; index < edgeSegments; index++)
            {
                vertices[vertexIndex++] = new gckui(endCorners[1].X + origoX, endCorners[1].Y, endCorners[1].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                profileIndex++;
            }
            profileIndex++;

            for (int index = 0; index < edgeSegments; index++)
            {
                vertices[vertexIndex++] = new gckui(endCorners[2].X + origoX, endCorners[2].Y, endCorners[2].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                profileIndex++;
            }
            profileIndex++;

            for (int index = 0; index < edgeSegments; index++)
            {
                vertices[vertexIndex++] = new gckui(endCorners[3].X + origoX, endCorners[3].Y, endCorners[3].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex + 1].X + origoX, previous[profileIndex + 1].Y, previous[profileIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
                vertices[vertexIndex++] = new gckui(previous[profileIndex].X + origoX, previous[profileIndex].Y, previous[profileIndex].Z + origoZ, 0, 0, 0, colorRD);
                profileIndex++;
            }

            seamIndex = profileCount - 1;
            vertices[vertexIndex++] = new gckui(endCorners[0].X + origoX, endCorners[0].Y, endCorners[0].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(previous[seamIndex].X + origoX, previous[seamIndex].Y, previous[seamIndex].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(endCorners[3].X + origoX, endCorners[3].Y, endCorners[3].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(previous[0].X + origoX, previous[0].Y, previous[0].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(previous[seamIndex].X + origoX, previous[seamIndex].Y, previous[seamIndex].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(endCorners[0].X + origoX, endCorners[0].Y, endCorners[0].Z + origoZ, 0, 0, 0, colorRD);

            vertices[vertexIndex++] = new gckui(endEdges[0].X + origoX, endEdges[0].Y, endEdges[0].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(endEdges[2].X + origoX, endEdges[2].Y, endEdges[2].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(endEdges[1].X + origoX, endEdges[1].Y, endEdges[1].Z + origoZ, 0, 0, 0, colorRD);

            vertices[vertexIndex++] = new gckui(endEdges[0].X + origoX, endEdges[0].Y, endEdges[0].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(endEdges[3].X + origoX, endEdges[3].Y, endEdges[3].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(endEdges[2].X + origoX, endEdges[2].Y, endEdges[2].Z + origoZ, 0, 0, 0, colorRD);

            seamIndex = edgeSegments * 2 + 1;

            vertices[vertexIndex++] = new gckui(endCorners[1].X + origoX, endCorners[1].Y, endCorners[1].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(endCorners[2].X + origoX, endCorners[2].Y, endCorners[2].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(previous[seamIndex].X + origoX, previous[seamIndex].Y, previous[seamIndex].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(endCorners[2].X + origoX, endCorners[2].Y, endCorners[2].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(previous[seamIndex + 1].X + origoX, previous[seamIndex + 1].Y, previous[seamIndex + 1].Z + origoZ, 0, 0, 0, colorRD);
            vertices[vertexIndex++] = new gckui(previous[seamIndex].X + origoX, previous[seamIndex].Y, previous[seamIndex].Z + origoZ, 0, 0, 0, colorRD);

            // Here vertexIndex equals the array size computed above, so every slot has been
            // written exactly once.
            gcktr geometry = new gcktr(this);
            geometry.pnumg = gckwz.kupgp;
            geometry.pnumh = vertices;
            wekxu(geometry.pnumh, true);
            return geometry;
        }
        #endregion

        #region PIES

        /// <summary>
        /// Builds one vertex slot per entry of points and lets state.jbaab fill the slots in
        /// parallel; the points, index and target geometry are shared through the okvgl object. If
        /// the A component of style.hsnru is below 255, a second geometry with a copy of the vertex
        /// array goes through wekxw and is returned as backsideGeometry. Otherwise backsideGeometry
        /// is null.
        /// </summary>
        public override gcksy welfv(PointDouble3D[] points, int index, njwfu style, out gcksy backsideGeometry)
        {
            okvgl state = new okvgl();
            state.xixsk = points;
            state.xixsl = index;
            state.xixsj = new gcktr(this); state.xixsj.pnumg = gckwz.kupgp;
            int count = state.xixsk.Length;
            state.xixsj.pnumh = new gckui[count];

            // Each callback receives one index and may run concurrently with others in any order.
            // Parallel.For returns only after all of them finish, so the array is complete before
            // wekxu runs.
            Parallel.For(0, count, gckrs.airgy, state.jbaab);
            //-- colorOverride
            wekxu(state.xixsj.pnumh, true);

            // An A of 255 is the only value that skips the backside geometry.
            if (style.hsnru.A < 255)
            {
                //-- transparent geometry for 'backside'
                gcktr backside = new gcktr(this); backside.pnumg = state.xixsj.pnumg;
                backside.pnumh = new gckui[count];
                // The copy gives the backside its own array of the same length, so wekxw works on
                // that array rather than on the one held by the front geometry.
                System.Array.Copy(state.xixsj.pnumh, backside.pnumh, count);
                wekxw(backside.pnumh);
                backsideGeometry = backside;
            }
            else
            {
                backsideGeometry = null;
            }
            return state.xixsj;
        }
        /// <summary>
        /// Writes the vertex positions of a gcktr, each transformed by transform, into one of two
        /// caller buffers and sets the other to null, which shows which vertex kind was found.
        /// pnumk takes precedence over pnumh. When both are null, or the geometry is not a gcktr,
        /// neither buffer changes.
        /// </summary>
        public override void welij(gcksy geometry, ref Matrix transform, ref Vector3[] vertexPositions, ref Vector3[] colorVertexPositions)
        {
            gcktr mesh = geometry as gcktr;
            if (mesh == null)
            {
                return;
            }
            if (mesh.pnumk != null)
            {
                colorVertexPositions = null;
                int count = mesh.pnumk.Length;
                // The buffer is reallocated only on a length mismatch, so a buffer of the right
                // size is reused across calls. It must not be null here, since its Length is read.
                if (count != vertexPositions.Length) vertexPositions = new Vector3[count];
                gckuk[] source = mesh.pnumk;
                for (int index = 0; index < count; index++)
                {
                    // Only X, Y and Z of the transformed result are copied.
                    Vector3.Transform(ref source[index].opvoc, ref transform, out Vector3 transformed);
                    vertexPositions[index].X = transformed.X;
                    vertexPositions[index].Y = transformed.Y;
                    vertexPositions[index].Z = transformed.Z;
                }
            }
            else if (mesh.pnumh != null)
            {
                vertexPositions = null;
                int count = mesh.pnumh.Length;
                // Same reuse rule as above; colorVertexPositions must not be null on this path.
                if (count != colorVertexPositions.Length) colorVertexPositions = new Vector3[count];
                gckui[] source = mesh.pnumh;
                for (int index = 0; index < count; index++)
                {
                    Vector3.Transform(ref source[index].cotyl, ref transform, out Vector3 transformed);
                    colorVertexPositions[index].X = transformed.X;
                    colorVertexPositions[index].Y = transformed.Y;
                    colorVertexPositions[index].Z = transformed.Z;
                }
            }
        }
        #endregion

        #region SURFACES FOR DRAWGRIDSURFACE3D, DRAW3DPOINTSSURFACE

        /// <summary>
        /// Runs RenderingEngineBase.octkh over the surface points, then fills one vertex slot per
        /// surface point through mvard and one per extra point through mvare. The surface points'
        /// slots come first in the array. A null extraPoints counts as zero extra points.
        /// </summary>
        public override gcksy welgp(PointFloat3DNormal[] surfacePoints, PointFloat3DNormal[] extraPoints)
        {
            okvgm state = new okvgm();
            state.opkox = surfacePoints;
            state.opkoz = extraPoints;
            RenderingEngineBase.octkh(state.opkox, true, true);

            state.opkow = new gcktr(this); state.opkow.pnumg = gckwz.kupgp;
            int surfaceCount = state.opkox.Length;
            int extraCount = 0;
            if (state.opkoz != null)
            {
                extraCount = state.opkoz.Length;
            }
            state.opkow.pnumh = new gckui[surfaceCount + extraCount];
            Parallel.For(0, surfaceCount, gckrs.airgy, state.mvard);
            // Set only after the first Parallel.For has returned with all its iterations done. Its
            // value, surfaceCount, is the first slot after the surface points.
            state.opkoy = surfaceCount;
            // With no extra points the range is empty and mvare never runs.
            Parallel.For(0, extraCount, gckrs.airgy, state.mvare);

            return state.opkow;
        }
        #endregion

        #region TRIANGLES (TRISURFACE AND TRILIST)

        /// <summary>
        /// Returns the smallest squared distance from point to any vertex position in pnumh, and
        /// also stores it in minDistanceSquared. That parameter is reset to float.MaxValue first,
        /// so the value passed in is ignored. Example: vertices at (0,0,0) and (3,4,0) with point
        /// (3,0,0) give 9 and 16, so the result is 9.
        /// </summary>
        public override float wekzo(gcksy geometry, ref Vector3 point, ref float minDistanceSquared)
        {
            gcktr mesh = geometry as gcktr;
            if (mesh != null)
            {
                float distanceSquared = float.NaN;
                gckui[] vertices = mesh.pnumh;
                int count = vertices.Length;
                minDistanceSquared = float.MaxValue;
                for (int index = 0; index < count; index++)
                {
                    distanceSquared = Vector3.DistanceSquared(point, vertices[index].cotyl);
                    if (distanceSquared < minDistanceSquared)
                    {
                        minDistanceSquared = distanceSquared;
                    }
                }
                // With no vertices the result is NaN while minDistanceSquared stays at
                // float.MaxValue. Otherwise the two are equal.
                return count == 0 ? distanceSquared : minDistanceSquared;
            }
            // A geometry that is not a gcktr yields NaN and leaves minDistanceSquared unchanged.
            return float.NaN;
        }
        #endregion
    }
}
