/*
 * Builds vertex primitives (tavuf) for this rendering engine: a swept ring with a
 * rounded-rectangle cross-section, coloured point lists from 2D or indexed 3D points, and an
 * in-place update that turns a point set into either a plain point list or a copy of a template
 * primitive built from tavxn settings. Each builder copies caller arrays into new vertex arrays,
 * then sets the topology, element count and ppejf tag on one tavuf. Point conversion runs through
 * small per-call state objects (daofj, daofk, daofl, daofm) whose delegates Parallel.For runs with
 * the tavrp.rbegm options. Counts at or below c_ParallelForMinCount are filled by an inline loop
 * instead.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D9;
using System;
using System.Threading.Tasks;

namespace ElvaRo.RenderingEngine
{
    internal partial class tavum : ElvaRo.RenderingEngine.RenderingEngineBase, tavwt
    {
        /// <summary>
        /// Sweeps a closed profile around the vertical axis through avwyp, from angle avwyn to
        /// avwyo in avwyl slices. The profile is a rectangle spanning radial offsets avwyi to
        /// avwyh, avwyj high and centred on avwyp.Y, with corners rounded to radius avwyk in avwym
        /// segments each. Both ends get flat caps. Every vertex takes one colour, and the whole
        /// shape goes into one triangle list. The out values are three reference points derived
        /// from the same geometry.
        /// </summary>
        public override ElvaRo.RenderingEngine.tawbn rbqzj(float avwyh, float avwyi, float avwyj, float avwyk, int avwyl, int avwym, double avwyn, double avwyo, SharpDX.Vector3 avwyp, ElvaRo.RenderingDefinitions.ColorRD color, out SharpDX.Vector3 avwyq, out SharpDX.Vector3 avwyr, out SharpDX.Vector3 avwys)
        {
            int argb = color.rbhbh();
            // First clamp on the corner radius; the check below is the one that keeps the radius
            // at most half the height.
            if ((double)avwyj < (double)avwyk / 2.0)
                avwyk = avwyj / 2f;
            // Each corner needs at least one segment, otherwise the arc loops would add only one
            // point and the fans would be empty.
            if (avwym < 1)
                avwym = 1;
            float bottomY = avwyp.Y - avwyj / 2f;
            float topY = avwyp.Y + avwyj / 2f;
            // Stops the lower and upper arc centres from crossing. For example, height 4 with
            // radius 3 sets the radius to 2, so lowerCenterY equals upperCenterY and the vertical
            // walls have zero length.
            if ((double)(topY - bottomY) / 2.0 < (double)avwyk)
                avwyk = (topY - bottomY) / 2f;
            float lowerCenterY = (float)((double)bottomY + (double)avwyk);
            float upperCenterY = (float)((double)topY - (double)avwyk);
            float centerX = avwyp.X;
            float centerZ = avwyp.Z;
            // Angular width of one slice. For example, avwyn 0, avwyo π and avwyl 4 give π/4.
            double sliceAngle = (avwyo - avwyn) / (double)avwyl;
            // Each corner is a quarter turn split into avwym steps, so avwym 2 gives π/4 per step.
            double segmentAngle = Math.PI / (double)avwym / 2.0;
            // Four arcs of avwym+1 points each, for example 12 points when avwym is 2.
            // Neighbouring arcs do not share endpoints, so the straight walls come from joining
            // one arc's last point to the next arc's first point.
            Vector3[] profile = new Vector3[((avwym + 1) * 4)];
            float pointX = 0.0f;
            float pointY = 0.0f;
            int profileCount = 0;
            // The arc centre and the matching bottom point are kept for the start and end caps,
            // which fan from the centre and fill the middle rectangle.
            Vector3 innerLowerCenter = new Vector3(avwyp.X + avwyi + avwyk, lowerCenterY, centerZ);
            Vector3 innerBottom = new Vector3(avwyp.X + avwyi + avwyk, bottomY, centerZ);
            double angle = Math.PI;
            // Inner lower corner, traced counterclockwise in the XY plane from π (leftmost) to
            // 1.5π (bottom).
            for (int i = 0; i < avwym + 1; ++i)
            {
                // On the last step the angle is snapped to the exact end value, so that summing
                // segmentAngle with rounding error cannot leave the end point off the flat wall it
                // meets.
                if (i == avwym)
                    angle = Math.PI * 1.5;
                pointX = avwyp.X + avwyi + avwyk + (float)(Math.Cos(angle) * (double)avwyk);
                pointY = lowerCenterY + (float)(Math.Sin(angle) * (double)avwyk);
                profile[profileCount++] = new Vector3(pointX, pointY, centerZ);
                angle += segmentAngle;
            }

            Vector3 outerLowerCenter = new Vector3(avwyp.X + avwyh - avwyk, lowerCenterY, centerZ);
            Vector3 outerBottom = new Vector3(avwyp.X + avwyh - avwyk, bottomY, centerZ);
            angle = Math.PI * 1.5;
            // Outer lower corner, from 1.5π down at the bottom round to 0 at the far right.
            for (int i = 0; i < avwym + 1; ++i)
            {
                if (i == avwym)
                    angle = 0.0;
                pointX = avwyp.X + avwyh - avwyk + (float)(Math.Cos(angle) * (double)avwyk);
                pointY = lowerCenterY + (float)(Math.Sin(angle) * (double)avwyk);
                profile[profileCount++] = new Vector3(pointX, pointY, centerZ);
                angle += segmentAngle;
            }

            Vector3 outerUpperCenter = new Vector3(avwyp.X + avwyh - avwyk, upperCenterY, centerZ);
            Vector3 outerTop = new Vector3(avwyp.X + avwyh - avwyk, topY, centerZ);
            angle = 0.0;
            // Outer upper corner, from 0 to π/2 at the top.
            for (int i = 0; i < avwym + 1; ++i)
            {
                if (i == avwym)
                    angle = Math.PI / 2.0;
                pointX = avwyp.X + avwyh - avwyk + (float)(Math.Cos(angle) * (double)avwyk);
                pointY = upperCenterY + (float)(Math.Sin(angle) * (double)avwyk);
                profile[profileCount++] = new Vector3(pointX, pointY, centerZ);
                angle += segmentAngle;
            }

            Vector3 innerUpperCenter = new Vector3(avwyp.X + avwyi + avwyk, upperCenterY, centerZ);
            Vector3 innerTop = new Vector3(avwyp.X + avwyi + avwyk, topY, centerZ);
            angle = Math.PI / 2.0;
            // Inner upper corner, from π/2 to π. Its last point sits straight above profile[0],
            // which closes the inner vertical wall.
            for (int i = 0; i < avwym + 1; ++i)
            {
                if (i == avwym)
                    angle = Math.PI;
                pointX = avwyp.X + avwyi + avwyk + (float)(Math.Cos(angle) * (double)avwyk);
                pointY = upperCenterY + (float)(Math.Sin(angle) * (double)avwyk);
                profile[profileCount++] = new Vector3(pointX, pointY, centerZ);
                angle += segmentAngle;
            }

            double sliceStart = avwyn;
            // The translation moves the sweep axis to the origin so that RotationY turns points
            // about avwyp's vertical line. SharpDX multiplies row vectors, so the translation is
            // applied first. Y is unchanged, and centerX and centerZ are added back on every
            // emitted vertex.
            Matrix startRotation = Matrix.Translation(-centerX, 0.0f, -centerZ) * Matrix.RotationY((float)sliceStart);
            Vector3[] current = new Vector3[profile.Length];
            // current holds the profile ring at the start angle and serves as the leading ring of
            // the first slice and of the start cap.
            Vector3.TransformCoordinate(profile, ref startRotation, current);
            // The order matches the four arcs in profile, so startCenters[k] is the fan centre for
            // arc k.
            Vector3[] arcCenters = new Vector3[4]
            {
                innerLowerCenter,
                outerLowerCenter,
                outerUpperCenter,
                innerUpperCenter
            };
            // These four points bound the rectangle between the inner and outer arc-centre X
            // values over the full height. That rectangle also covers the flat bottom and top
            // strips of the cap.
            Vector3[] edgePoints = new Vector3[4]
            {
                innerBottom,
                outerBottom,
                outerTop,
                innerTop
            };
            Vector3[] startCenters = new Vector3[arcCenters.Length];
            Vector3.TransformCoordinate(arcCenters, ref startRotation, startCenters);
            Vector3[] startEdges = new Vector3[edgePoints.Length];
            Vector3.TransformCoordinate(edgePoints, ref startRotation, startEdges);
            // The end-angle copies of the centres and edges feed the end cap once the slice loop
            // has finished.
            Matrix endRotation = Matrix.Translation(-centerX, 0.0f, -centerZ) * Matrix.RotationY((float)avwyo);
            Vector3[] endCenters = new Vector3[arcCenters.Length];
            Vector3.TransformCoordinate(arcCenters, ref endRotation, endCenters);
            Vector3[] endEdges = new Vector3[edgePoints.Length];
            Vector3.TransformCoordinate(edgePoints, ref endRotation, endEdges);
            // No translation is applied here, so this rotation and the two below turn points about
            // the vertical axis through the origin.
            Matrix midRotation = Matrix.RotationY((float)(avwyn + avwyo) / 2f);
            Matrix startSideRotation = Matrix.RotationY((float)(avwyn - Math.PI / 2.0));
            // Outer mid-height point at offset avwyh with Z of 0, rotated by avwyn − π/2 into
            // avwyr and by avwyo + π/2 into avwys.
            Vector3 outerMidPoint = new Vector3(avwyp.X + avwyh, (topY + bottomY) / 2f, 0.0f);
            Vector3.TransformCoordinate(ref outerMidPoint, ref startSideRotation, out avwyr);
            Matrix endSideRotation = Matrix.RotationY((float)(avwyo + Math.PI / 2.0));
            Vector3.TransformCoordinate(ref outerMidPoint, ref endSideRotation, out avwys);
            // Point halfway between offsets avwyi and avwyh at mid-height, rotated by the mid
            // angle. For example, avwyp.X 0, avwyi 2 and avwyh 6 give X = 4 before rotation.
            avwyq = new Vector3(avwyp.X + avwyi + (avwyh - avwyi) / 2f, (bottomY + topY) / 2f, 0.0f);
            Vector3.TransformCoordinate(ref avwyq, ref midRotation, out avwyq);
            // Each cap takes 12·avwym fan vertices plus 18 for three rectangle strips. Each slice
            // takes 24 for four flat walls plus 24·avwym for arc quads. For avwym 2 and avwyl 3
            // that is 2·(24+18) + 3·(24+48) = 300. The writes below fill exactly this many.
            tavsf[] vertices = new tavsf[2 * (avwym * 4 * 3 + 18) + avwyl * (24 + avwym * 4 * 6)];
            int vertexIndex = 0;
            // point walks the profile indices. The four fans below each advance it avwym times and
            // then skip once to the next arc.
            int point = 0;
            // Start cap fan over the inner lower arc, using triangles of centre, point and
            // point+1.
            for (int i = 0; i < avwym; ++i)
            {
                vertices[vertexIndex++] = new tavsf(startCenters[0].X + centerX, startCenters[0].Y, startCenters[0].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                ++point;
            }
            // Moves from the last point of one arc to the first point of the next. The straight
            // gap between them is filled by the rectangles after the fans.
            ++point;
            for (int i = 0; i < avwym; ++i)
            {
                vertices[vertexIndex++] = new tavsf(startCenters[1].X + centerX, startCenters[1].Y, startCenters[1].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                ++point;
            }
            ++point;
            for (int i = 0; i < avwym; ++i)
            {
                vertices[vertexIndex++] = new tavsf(startCenters[2].X + centerX, startCenters[2].Y, startCenters[2].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                ++point;
            }
            ++point;
            for (int i = 0; i < avwym; ++i)
            {
                vertices[vertexIndex++] = new tavsf(startCenters[3].X + centerX, startCenters[3].Y, startCenters[3].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                ++point;
            }
            // Index 4·avwym+3, the final point of the inner upper arc.
            int lastPoint = profileCount - 1;
            // Two triangles fill the strip left of the inner arc centres, between profile[0] and
            // lastPoint.
            vertices[vertexIndex++] = new tavsf(startCenters[0].X + centerX, startCenters[0].Y, startCenters[0].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(startCenters[3].X + centerX, startCenters[3].Y, startCenters[3].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(current[lastPoint].X + centerX, current[lastPoint].Y, current[lastPoint].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(current[0].X + centerX, current[0].Y, current[0].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(startCenters[0].X + centerX, startCenters[0].Y, startCenters[0].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(current[lastPoint].X + centerX, current[lastPoint].Y, current[lastPoint].Z + centerZ, ref argb);
            // Two triangles fill the central rectangle made by the edge points.
            vertices[vertexIndex++] = new tavsf(startEdges[0].X + centerX, startEdges[0].Y, startEdges[0].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(startEdges[1].X + centerX, startEdges[1].Y, startEdges[1].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(startEdges[2].X + centerX, startEdges[2].Y, startEdges[2].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(startEdges[0].X + centerX, startEdges[0].Y, startEdges[0].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(startEdges[2].X + centerX, startEdges[2].Y, startEdges[2].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(startEdges[3].X + centerX, startEdges[3].Y, startEdges[3].Z + centerZ, ref argb);
            // Last point of the outer lower arc, at angle 0. cornerPoint+1 is the first point of
            // the outer upper arc; for avwym 2 these are indices 5 and 6.
            int cornerPoint = avwym * 2 + 1;
            // Two triangles fill the strip right of the outer arc centres, closing the start cap.
            vertices[vertexIndex++] = new tavsf(startCenters[1].X + centerX, startCenters[1].Y, startCenters[1].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(current[cornerPoint].X + centerX, current[cornerPoint].Y, current[cornerPoint].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(startCenters[2].X + centerX, startCenters[2].Y, startCenters[2].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(startCenters[2].X + centerX, startCenters[2].Y, startCenters[2].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(current[cornerPoint].X + centerX, current[cornerPoint].Y, current[cornerPoint].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(current[cornerPoint + 1].X + centerX, current[cornerPoint + 1].Y, current[cornerPoint + 1].Z + centerZ, ref argb);
            // Trailing ring buffer. It is swapped with current after each slice, so no ring is
            // allocated per slice.
            Vector3[] next = new Vector3[profile.Length];
            for (int slice = 0; slice < avwyl; ++slice)
            {
                // The last slice is aimed directly at avwyo instead of the running sum, so its
                // ring matches endRotation exactly. For example, avwyn 0, avwyo π and avwyl 3 set
                // sliceStart to 2π/3 here.
                if (slice == avwyl - 1)
                    sliceStart = avwyo - sliceAngle;
                Matrix sliceRotation = Matrix.Translation(-centerX, 0.0f, -centerZ) * Matrix.RotationY((float)(sliceStart + sliceAngle));
                Vector3.TransformCoordinate(profile, ref sliceRotation, next);
                point = 0;
                // Quad between profile[0] and lastPoint on both rings, forming the flat inner
                // wall.
                vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(next[profileCount - 1].X + centerX, next[profileCount - 1].Y, next[profileCount - 1].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(next[point].X + centerX, next[point].Y, next[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[profileCount - 1].X + centerX, current[profileCount - 1].Y, current[profileCount - 1].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(next[profileCount - 1].X + centerX, next[profileCount - 1].Y, next[profileCount - 1].Z + centerZ, ref argb);
                // Quads along the inner lower arc. After this loop point equals avwym, the last
                // point of that arc.
                for (int j = 0; j < avwym; ++j)
                {
                    vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(next[point].X + centerX, next[point].Y, next[point].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(next[point].X + centerX, next[point].Y, next[point].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(next[point + 1].X + centerX, next[point + 1].Y, next[point + 1].Z + centerZ, ref argb);
                    ++point;
                }
                // Flat bottom wall from the end of arc one to the start of arc two. This quad
                // splits on the other diagonal from the arc quads.
                vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(next[point].X + centerX, next[point].Y, next[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(next[point + 1].X + centerX, next[point + 1].Y, next[point + 1].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(next[point + 1].X + centerX, next[point + 1].Y, next[point + 1].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                // Outer lower arc. point is increased before each quad, so the quads run from
                // avwym+1 up to the arc's last point.
                for (int j = 0; j < avwym; ++j)
                {
                    ++point;
                    vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(next[point].X + centerX, next[point].Y, next[point].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(next[point].X + centerX, next[point].Y, next[point].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(next[point + 1].X + centerX, next[point + 1].Y, next[point + 1].Z + centerZ, ref argb);
                }
                // Flat outer wall between the outer lower and outer upper arcs.
                ++point;
                vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(next[point].X + centerX, next[point].Y, next[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(next[point].X + centerX, next[point].Y, next[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(next[point + 1].X + centerX, next[point + 1].Y, next[point + 1].Z + centerZ, ref argb);
                // Quads along the outer upper arc.
                for (int j = 0; j < avwym; ++j)
                {
                    ++point;
                    vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(next[point].X + centerX, next[point].Y, next[point].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(next[point].X + centerX, next[point].Y, next[point].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(next[point + 1].X + centerX, next[point + 1].Y, next[point + 1].Z + centerZ, ref argb);
                }
                // Flat top wall between the outer upper and inner upper arcs.
                ++point;
                vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(next[point].X + centerX, next[point].Y, next[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(next[point + 1].X + centerX, next[point + 1].Y, next[point + 1].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(next[point + 1].X + centerX, next[point + 1].Y, next[point + 1].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                // Quads along the inner upper arc. The last quad ends at lastPoint.
                for (int j = 0; j < avwym; ++j)
                {
                    ++point;
                    vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(next[point].X + centerX, next[point].Y, next[point].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(next[point].X + centerX, next[point].Y, next[point].Z + centerZ, ref argb);
                    vertices[vertexIndex++] = new tavsf(next[point + 1].X + centerX, next[point + 1].Y, next[point + 1].Z + centerZ, ref argb);
                }
                // current becomes the ring just emitted, which is the leading ring of the next
                // slice. The old buffer is reused for the next transform.
                Vector3[] swap = current;
                current = next;
                next = swap;
                sliceStart += sliceAngle;
            }
            // When avwyl is at least 1, current now holds the ring at avwyo. The end cap repeats
            // the start cap with point and point+1 swapped, so its triangles wind the opposite
            // way.
            point = 0;
            for (int i = 0; i < avwym; ++i)
            {
                vertices[vertexIndex++] = new tavsf(endCenters[0].X + centerX, endCenters[0].Y, endCenters[0].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                ++point;
            }
            ++point;
            for (int i = 0; i < avwym; ++i)
            {
                vertices[vertexIndex++] = new tavsf(endCenters[1].X + centerX, endCenters[1].Y, endCenters[1].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                ++point;
            }
            ++point;
            for (int i = 0; i < avwym; ++i)
            {
                vertices[vertexIndex++] = new tavsf(endCenters[2].X + centerX, endCenters[2].Y, endCenters[2].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                ++point;
            }
            ++point;
            for (int i = 0; i < avwym; ++i)
            {
                vertices[vertexIndex++] = new tavsf(endCenters[3].X + centerX, endCenters[3].Y, endCenters[3].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point + 1].X + centerX, current[point + 1].Y, current[point + 1].Z + centerZ, ref argb);
                vertices[vertexIndex++] = new tavsf(current[point].X + centerX, current[point].Y, current[point].Z + centerZ, ref argb);
                ++point;
            }
            // Same left strip, centre rectangle and right strip as the start cap, with the vertex
            // order reversed.
            vertices[vertexIndex++] = new tavsf(endCenters[0].X + centerX, endCenters[0].Y, endCenters[0].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(current[lastPoint].X + centerX, current[lastPoint].Y, current[lastPoint].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(endCenters[3].X + centerX, endCenters[3].Y, endCenters[3].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(current[0].X + centerX, current[0].Y, current[0].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(current[lastPoint].X + centerX, current[lastPoint].Y, current[lastPoint].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(endCenters[0].X + centerX, endCenters[0].Y, endCenters[0].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(endEdges[0].X + centerX, endEdges[0].Y, endEdges[0].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(endEdges[2].X + centerX, endEdges[2].Y, endEdges[2].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(endEdges[1].X + centerX, endEdges[1].Y, endEdges[1].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(endEdges[0].X + centerX, endEdges[0].Y, endEdges[0].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(endEdges[3].X + centerX, endEdges[3].Y, endEdges[3].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(endEdges[2].X + centerX, endEdges[2].Y, endEdges[2].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(endCenters[1].X + centerX, endCenters[1].Y, endCenters[1].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(endCenters[2].X + centerX, endCenters[2].Y, endCenters[2].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(current[cornerPoint].X + centerX, current[cornerPoint].Y, current[cornerPoint].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(endCenters[2].X + centerX, endCenters[2].Y, endCenters[2].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(current[cornerPoint + 1].X + centerX, current[cornerPoint + 1].Y, current[cornerPoint + 1].Z + centerZ, ref argb);
            vertices[vertexIndex++] = new tavsf(current[cornerPoint].X + centerX, current[cornerPoint].Y, current[cornerPoint].Z + centerZ, ref argb);
            tavuf primitive = new tavuf(this);
            // A plain triangle list: every three consecutive vertices form one triangle, with no
            // index buffer.
            primitive.rbfkj = PrimitiveTopology.TriangleList;
            primitive.rbfju = vertices;
            primitive.rbfkm = 28;
            // The ppejf member named after rbfju marks that the vertices are held in that field.
            primitive.rbfjn = tavuf.ppejf.rbfju;
            // This is the vertex count, not the triangle count.
            primitive.rbfkk = vertices.Length;
            // Passes the finished vertices to rbgbt with true, and with the third flag set because
            // the topology is a triangle list.
            this.rbgbt<tavsf>(primitive.rbfju, true, primitive.rbfkj == PrimitiveTopology.TriangleList);
            return primitive;
        }

        /// <summary>
        /// Builds a point list from 2D points (avwyh) and one colour per point (color). The daofj
        /// state carries both arrays to its rbewa delegate, which writes into rbevz by index.
        /// </summary>
        public override ElvaRo.RenderingEngine.tawbn rbqyn(ElvaRo.RenderingDefinitions.PointFloat[] avwyh, ElvaRo.RenderingDefinitions.ColorRD[] color)
        {
            daofj state = new daofj();
            state.rbevy = avwyh;
            state.color = color;
            ElvaRo.RenderingEngine.tavuf primitive = new ElvaRo.RenderingEngine.tavuf(this);
            primitive.rbfkj = PrimitiveTopology.PointList;
            // A null point array returns a point-list primitive with no vertex array and no count
            // set.
            if (state.rbevy != null)
            {
                int count = state.rbevy.Length;
                state.rbevz = new tavsh[count];
                // Each index is written independently into rbevz, so the slots can be filled in
                // parallel under the tavrp.rbegm options.
                Parallel.For(0, count, tavrp.rbegm, state.rbewa);
                primitive.rbfjr = state.rbevz;
                primitive.rbfkk = state.rbevz.Length;
                primitive.rbfkm = 12;
                primitive.rbfjn = tavuf.ppejf.rbfjr;
            }
            return primitive;
        }

        /// <summary>
        /// Builds a point list from the first avwyi indexed 3D points, all in one colour. The
        /// vertex array is sized to the full input length, but only avwyi slots are filled and
        /// avwyi is the reported count. avwyi must not exceed avwyh.Length, and a null avwyh throws
        /// at Length.
        /// </summary>
        public override ElvaRo.RenderingEngine.tawbn rbqzb(ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] avwyh, ElvaRo.RenderingDefinitions.ColorRD color, int avwyi)
        {
            daofk state = new daofk();
            state.rbewd = avwyh;
            ElvaRo.RenderingEngine.tavuf primitive = new ElvaRo.RenderingEngine.tavuf(this);
            primitive.rbfkj = PrimitiveTopology.PointList;
            int length = state.rbewd.Length;
            state.rbewy = new tawbl[length];
            // The colour is converted once, and every vertex copies the same value.
            state.rbewg = color.rbhbh();
            // Counts at or below c_ParallelForMinCount are filled on the calling thread by the
            // loop below.
            if (tavum.c_ParallelForMinCount < avwyi)
                Parallel.For(0, avwyi, tavrp.rbegm, state.rbewz);
            else
                for (int index = 0; index < avwyi; ++index)
                {
                    // Copies the shared colour and the X, Y and Z of each point, ignoring any
                    // other fields of PointFloat3DWithIndex.
                    state.rbewy[index].Color = state.rbewg;
                    state.rbewy[index].rbejm.X = state.rbewd[index].X;
                    state.rbewy[index].rbejm.Y = state.rbewd[index].Y;
                    state.rbewy[index].rbejm.Z = state.rbewd[index].Z;
                }
            primitive.rbfjt = state.rbewy;
            primitive.rbfkk = avwyi;
            primitive.rbfkm = 16;
            primitive.rbfjn = tavuf.ppejf.rbfjt;
            return primitive;
        }

        /// <summary>
        /// Builds a point list from indexed 3D points with one colour each. Here the vertex array
        /// is sized to the count avwyj, so avwyh and avwyi must both have at least avwyj entries.
        /// </summary>
        public override ElvaRo.RenderingEngine.tawbn rbqzb(ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] avwyh, ElvaRo.RenderingDefinitions.ColorRD[] avwyi, int avwyj)
        {
            daofl state = new daofl();
            state.rbexa = avwyi;
            state.rbewd = avwyh;
            ElvaRo.RenderingEngine.tavuf primitive = new ElvaRo.RenderingEngine.tavuf(this);
            primitive.rbfkj = PrimitiveTopology.PointList;
            state.rbewy = new tawbl[avwyj];
            if (tavum.c_ParallelForMinCount < avwyj)
                Parallel.For(0, avwyj, tavrp.rbegm, state.rbewz);
            else
                for (int index = 0; index < avwyj; ++index)
                {
                    // Each vertex takes the colour at its own index, converted by rbhbh.
                    state.rbewy[index].Color = state.rbexa[index].rbhbh();
                    state.rbewy[index].rbejm.X = state.rbewd[index].X;
                    state.rbewy[index].rbejm.Y = state.rbewd[index].Y;
                    state.rbewy[index].rbejm.Z = state.rbewd[index].Z;
                }
            primitive.rbfjt = state.rbewy;
            primitive.rbfkk = avwyj;
            primitive.rbfkm = 16;
            primitive.rbfjn = tavuf.ppejf.rbfjt;
            return primitive;
        }

        /// <summary>
        /// Updates the primitive held in avwyh in place from the point set avwyi, or creates it
        /// when it is missing. An empty point set disposes the primitive and nulls the reference.
        /// Otherwise the points become either a plain point list or a copy of a template primitive
        /// that keeps the mesh arrays (avwyj, avwyk, avwyi, avwyl) and a per-point count. avwyn
        /// forces the plain point path.
        /// </summary>
        public override void rbqzb(ref tawbn avwyh, SharpDX.Vector3[] avwyi, int[] avwyj, SharpDX.Vector2[] avwyk, SharpDX.Vector3[] avwyl, tavxn avwym, bool avwyn)
        {
            daofm state = new daofm();
            state.rbexc = avwyj;
            state.rbexd = avwym;
            state.rbewd = avwyi;
            state.rbexb = avwyh as tavuf;
            // A null or empty point set leaves nothing to draw, so any existing primitive is
            // released and the caller's reference becomes null.
            if (state.rbewd == null || state.rbewd.Length < 1)
            {
                if (state.rbexb != null)
                    state.rbexb.Dispose();
                avwyh = null;
            }
            else
            {
                int length;
                // The plain point path is used when avwyn is set, or when rbhay is zero, rbhan is
                // tavvw.rbgsy and no avwyk array was given.
                if (avwyn || (int)state.rbexd.rbhay == 0 && state.rbexd.rbhan == tavvw.rbgsy && avwyk == null)
                {
                    length = state.rbewd.Length;
                    // A new primitive is created with an array matching the point count and handed
                    // back through avwyh. An existing one gets a new array only if its current
                    // array has a different length.
                    if (state.rbexb == null)
                    {
                        state.rbexb = new tavuf(this);
                        state.rbexb.rbfjt = new tawbl[length];
                        avwyh = (tawbn)state.rbexb;
                    }
                    else if (state.rbexb.rbfjt != null && state.rbexb.rbfjt.Length != length)
                        state.rbexb.rbfjt = new tawbl[length];
                    // rbfkk is the number of points, and all of them are filled in parallel by the
                    // daofm delegate rbewz.
                    state.rbexb.rbfkj = PrimitiveTopology.PointList;
                    state.rbexb.rbfkk = length;
                    System.Threading.Tasks.Parallel.For(0, length, tavrp.rbegm, state.rbewz);
                    // Both values are cast to int before being stored, so any fraction is dropped.
                    state.rbexb.rbeis = (int)state.rbexd.rbewf;
                    state.rbexb.rbeit = (int)state.rbexd.rbhaq;
                    state.rbexb.rbfjz = true;
                    state.rbexb.rbfkm = 16;
                    state.rbexb.rbfjn = tavuf.ppejf.rbfjt;
                    state.rbexb.rbiaf = true;
                }
                else
                {
                    // Template path: a primitive is built from the tavxn settings, its data is
                    // copied onto the target, and the template is then disposed.
                    tawbn template = (tawbn)null;
                    if ((int)state.rbexd.rbhay == 0)
                    {
                        template = (tawbn)new ElvaRo.RenderingEngine.tavuf(this);
                        // rbqzn may replace the template with null, and that is checked right
                        // after.
                        this.rbqzn(ref template, 0, 0, state.rbexd);
                        if (template == null)
                        {
                            // When rbhan is rbgte, it is set to rbgsy and the build is tried once
                            // more.
                            if (state.rbexd.rbhan == tavvw.rbgte)
                            {
                                state.rbexd.rbhan = tavvw.rbgsy;
                                this.rbqzn(ref template, 0, 0, state.rbexd);
                            }
                            if (template == null)
                            {
                                // No template could be built, so the method ends with the caller's
                                // reference set to null.
                                avwyh = (tawbn)null;
                                return;
                            }
                        }
                    }
                    else
                        this.rbifh(ref state.rbexd, ref template);
                    // The target is created only when none was passed in, and it is handed back
                    // through avwyh.
                    if (state.rbexb == null)
                    {
                        state.rbexb = new tavuf(this);
                        avwyh = (tawbn)state.rbexb;
                    }
                    // The point set and the mesh arrays are stored by reference, not copied.
                    state.rbexb.rbekz = state.rbexc;
                    state.rbexb.rbekw = avwyk;
                    state.rbexb.rbekx = state.rbewd;
                    state.rbexb.rbeky = avwyl;
                    tavuf templatePrimitive = template as ElvaRo.RenderingEngine.tavuf;
                    state.rbexb.rbfjx = templatePrimitive.rbfjx;
                    state.rbexb.rbfkc = templatePrimitive.rbfkc;
                    state.rbexb.rbfka = templatePrimitive.rbfka;
                    state.rbexb.rbeki = templatePrimitive.rbeki;
                    state.rbexb.rbfkj = templatePrimitive.rbfkj;
                    state.rbexb.rbfjp = templatePrimitive.rbfjp;
                    state.rbexb.rbfjq = templatePrimitive.rbfjq;
                    state.rbexb.rbfjr = templatePrimitive.rbfjr;
                    state.rbexb.rbfjs = templatePrimitive.rbfjs;
                    state.rbexb.rbfjt = templatePrimitive.rbfjt;
                    state.rbexb.rbfju = templatePrimitive.rbfju;
                    state.rbexb.rbfjv = templatePrimitive.rbfjv;
                    state.rbexb.rbfjw = templatePrimitive.rbfjw;
                    state.rbexb.rbfkk = templatePrimitive.rbfkk;
                    state.rbexb.rbeke = templatePrimitive.rbeke;
                    // rbekd is taken from the template's rbrem() result instead of sharing the
                    // template's own instance.
                    if (templatePrimitive.rbekd != null)
                        state.rbexb.rbekd = (tavur)templatePrimitive.rbekd.rbrem();
                    state.rbexb.rbfkm = templatePrimitive.rbfkm;
                    // The per-point count comes from the input point array, while rbfkk keeps the
                    // template's vertex count.
                    state.rbexb.rbfkl = state.rbewd.Length;
                    state.rbexb.rbfkn = 12;
                    state.rbexb.rbfjn = templatePrimitive.rbfjn;
                    state.rbexb.rbiag = true;
                    state.rbexb.rbiah = true;
                    state.rbexb.rbiaf = true;
                    state.rbexb.rbfjz = false;
                    // tavsh vertices are converted to tavsl: X is kept, Y is negated, Z is set to
                    // 0, the colour is copied and the texture coordinates are zeroed. The source
                    // array is then cleared and rbfks is called, so only rbfjq holds vertices.
                    if (state.rbexb.rbfjr != null)
                    {
                        state.rbexb.rbfjq = new tavsl[state.rbexb.rbfjr.Length];
                        for (int index = 0; index < state.rbexb.rbfjr.Length; ++index)
                        {
                            state.rbexb.rbfjq[index].rbejm.X = state.rbexb.rbfjr[index].rbejo;
                            state.rbexb.rbfjq[index].rbejm.Y = -state.rbexb.rbfjr[index].rbejp;
                            state.rbexb.rbfjq[index].rbejm.Z = 0.0f;
                            state.rbexb.rbfjq[index].Color = state.rbexb.rbfjr[index].Color;
                            state.rbexb.rbfjq[index].rbejt.X = 0.0f;
                            state.rbexb.rbfjq[index].rbejt.Y = 0.0f;
                        }
                        state.rbexb.rbfjr = (tavsh[])null;
                        state.rbexb.rbfks();
                    }
                    else if (state.rbexb.rbfjp != null)
                    {
                        // The same conversion for tavsj vertices, except that their rbejq
                        // coordinates are carried into rbejt instead of being zeroed.
                        state.rbexb.rbfjq = new tavsl[state.rbexb.rbfjp.Length];
                        for (int index = 0; index < state.rbexb.rbfjp.Length; ++index)
                        {
                            state.rbexb.rbfjq[index].rbejm.X = state.rbexb.rbfjp[index].rbejo;
                            state.rbexb.rbfjq[index].rbejm.Y = -state.rbexb.rbfjp[index].rbejp;
                            state.rbexb.rbfjq[index].rbejm.Z = 0.0f;
                            state.rbexb.rbfjq[index].Color = state.rbexb.rbfjp[index].Color;
                            state.rbexb.rbfjq[index].rbejt.X = state.rbexb.rbfjp[index].rbejq.X;
                            state.rbexb.rbfjq[index].rbejt.Y = state.rbexb.rbfjp[index].rbejq.Y;
                        }
                        state.rbexb.rbfjp = (tavsj[])null;
                        state.rbexb.rbfks();
                    }
                    // When rbhay is zero the template is used unscaled: rbeis and rbeit are 1 and
                    // rbeiu is 0. Otherwise all three come from the rbhaz size.
                    if ((int)state.rbexd.rbhay == 0)
                    {
                        state.rbexb.rbeis = 1f;
                        state.rbexb.rbeit = 1f;
                        state.rbexb.rbeiu = 0.0f;
                    }
                    else
                    {
                        state.rbexb.rbeiu = state.rbexd.rbhaz.Depth;
                        state.rbexb.rbeis = state.rbexd.rbhaz.Width;
                        state.rbexb.rbeit = state.rbexd.rbhaz.Height;
                        // rbesi is called with color1 only when the target's rbfkz is false.
                        if (!state.rbexb.rbfkz)
                            this.rbesi(state.rbexb, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(state.rbexd.color1));
                    }
                    (template as ElvaRo.RenderingEngine.tavuf).Dispose();
                }
            }
        }
    }
}
