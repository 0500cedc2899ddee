/*
 * Builds triangle-list vertex arrays for two kinds of shape, each returned in a new jjklc bound to
 * this engine. The first places a rotated width-by-height rectangle on every 2D point and colours
 * it solid, with a corner gradient or with a centre-to-edge fan. The second makes a 3D cylinder
 * wedge with rounded top and bottom outer edges. It does this by sweeping a 2D cross-section
 * profile around the Y axis slice by slice and closing both ends with flat caps. Neither method
 * keeps state between calls; colours are packed through ColorRD.mtssf before being written to
 * vertices.
 */
using System;
using SharpDX;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    internal partial class jjklj : RenderingEngineBase, jjknq
    {
        /// <summary>
        /// Builds the rectangles for all points at once. It uses two triangles per point when the
        /// fill and colours call for it, and otherwise four triangles fanned from each centre.
        /// pointColors must hold at least points.Length entries. An empty points array yields an
        /// empty vertex array.
        /// </summary>
        public override jjksk mudxz(PointFloat[] points, System.Single width, System.Single height, System.Single lineWidth, System.Single angle, jjkmt shape, jjkms fill, jjkmp gradient, ColorRD color, ColorRD gradientColor, ColorRD lineColor, ColorRD lineGradientColor, int[] pointColors)
        {
            int pointCount = points.Length;

            int cornerCount = 4;
            // Corners start on a square from -1 to 1, so halving width and height makes the scaled
            // square exactly width by height; e.g. width 10, height 4 gives corners at (±5, ±2).
            Matrix scaling = Matrix.Scaling(width / 2.0f, height / 2.0f, 0.0f);
            // Converts angle from degrees to radians and negates it. With scaling * rotation the
            // corners are scaled first, then turned about Z.
            Matrix rotation = Matrix.RotationZ(-angle * 3.1415927f / 180f);
            // Corners go round the square in order (1,-1), (1,1), (-1,1), (-1,-1), so corner i and
            // corner i+1 always share an edge; the fan branch relies on this.
            Vector2[] corners = new Vector2[cornerCount];
            corners[0].X = 1f;
            corners[0].Y = -1f;
            corners[1].X = 1f;
            corners[1].Y = 1f;
            corners[2].X = -1f;
            corners[2].Y = 1f;
            corners[3].X = -1f;
            corners[3].Y = -1f;
            // The offsets are computed once and added to each point below, since every rectangle
            // has the same size and rotation.
            for (int cornerIndex = 0; cornerIndex < cornerCount; ++cornerIndex)
                corners[cornerIndex] = Vector2.TransformCoordinate(corners[cornerIndex], scaling * rotation);

            jjkje[] vertexArray;
            // The two-triangle branch is taken for fill mtsiz, for the default fill, or whenever
            // color equals gradientColor; any other fill draws a centre-to-edge fan.
            if (fill == jjkms.mtsiz || fill == default(jjkms) || color == gradientColor)
            {
                // Triangle one uses corners 3, 0, 2 and triangle two uses corners 0, 1, 2, so the
                // quad is split along the diagonal from corner 0 to corner 2.
                float triangle1X0 = corners[3].X;
                float triangle1X1 = corners[0].X;
                float triangle1X2 = corners[2].X;
                float triangle1Y0 = corners[3].Y;
                float triangle1Y1 = corners[0].Y;
                float triangle1Y2 = corners[2].Y;
                float triangle2X0 = corners[0].X;
                float triangle2X1 = corners[1].X;
                float triangle2X2 = corners[2].X;
                float triangle2Y0 = corners[0].Y;
                float triangle2Y1 = corners[1].Y;
                float triangle2Y2 = corners[2].Y;
                int trianglesPerPoint = 2;
                int verticesPerTriangle = 3;
                // Six vertices per point; e.g. 5 points need 30 vertices.
                vertexArray = new jjkje[points.Length * trianglesPerPoint * verticesPerTriangle];
                int vertexIndex = 0;
                // secondColor is the packed gradient colour unless the check below replaces it.
                int secondColor = gradientColor.mtssf();
                for (int pointIndex = 0; pointIndex < pointCount; ++pointIndex)
                {
                    int pointColor = pointColors[pointIndex];
                    // For the default fill, or fill mtsiz with the default gradient, both colour
                    // slots get the point's own colour, so the rectangle is one solid colour. The
                    // check repeats on each pass, so each point gets its own colour.
                    if ((fill == jjkms.mtsiz && gradient == default(jjkmp)) || fill == default(jjkms))
                        secondColor = pointColor;
                    // By default corners 3 and 0 (local y of -1) take the point colour, and
                    // corners 2 and 1 (local y of +1) take the second colour. This blends across
                    // the rectangle's height before rotation.
                    int cornerColor3 = pointColor;
                    int cornerColor2 = secondColor;
                    int cornerColor0 = pointColor;
                    int cornerColor1 = secondColor;
                    // mtsiu and mtsiv keep the default layout.
                    if (gradient == jjkmp.mtsiu || gradient == jjkmp.mtsiv)
                    {
                        cornerColor3 = pointColor;
                        cornerColor2 = secondColor;
                        cornerColor0 = pointColor;
                        cornerColor1 = secondColor;
                    }
                    else if (gradient == jjkmp.mtsit)
                    {
                        cornerColor3 = secondColor;
                        cornerColor2 = pointColor;
                        cornerColor0 = secondColor;
                        cornerColor1 = pointColor;
                    }
                    else if (gradient == jjkmp.mtsis || gradient == jjkmp.mtsiw)
                    {
                        cornerColor3 = pointColor;
                        cornerColor2 = pointColor;
                        cornerColor0 = secondColor;
                        cornerColor1 = secondColor;
                    }
                    else if (gradient == jjkmp.mtrvs)
                    {
                        cornerColor3 = secondColor;
                        cornerColor2 = secondColor;
                        cornerColor0 = pointColor;
                        cornerColor1 = pointColor;
                    }
                    // Each vertex is the point plus a corner offset, and its colour follows the
                    // corner rather than the vertex slot. The shared diagonal corners 0 and 2
                    // therefore carry the same colour in both triangles.
                    vertexArray[vertexIndex].mtpzo = points[pointIndex].X + triangle1X0;
                    vertexArray[vertexIndex].mtpzp = points[pointIndex].Y + triangle1Y0;
                    vertexArray[vertexIndex].mtpzj = cornerColor3;
                    ++vertexIndex;
                    vertexArray[vertexIndex].mtpzo = points[pointIndex].X + triangle1X1;
                    vertexArray[vertexIndex].mtpzp = points[pointIndex].Y + triangle1Y1;
                    vertexArray[vertexIndex].mtpzj = cornerColor0;
                    ++vertexIndex;
                    vertexArray[vertexIndex].mtpzo = points[pointIndex].X + triangle1X2;
                    vertexArray[vertexIndex].mtpzp = points[pointIndex].Y + triangle1Y2;
                    vertexArray[vertexIndex].mtpzj = cornerColor2;
                    ++vertexIndex;
                    vertexArray[vertexIndex].mtpzo = points[pointIndex].X + triangle2X0;
                    vertexArray[vertexIndex].mtpzp = points[pointIndex].Y + triangle2Y0;
                    vertexArray[vertexIndex].mtpzj = cornerColor0;
                    ++vertexIndex;
                    vertexArray[vertexIndex].mtpzo = points[pointIndex].X + triangle2X1;
                    vertexArray[vertexIndex].mtpzp = points[pointIndex].Y + triangle2Y1;
                    vertexArray[vertexIndex].mtpzj = cornerColor1;
                    ++vertexIndex;
                    vertexArray[vertexIndex].mtpzo = points[pointIndex].X + triangle2X2;
                    vertexArray[vertexIndex].mtpzp = points[pointIndex].Y + triangle2Y2;
                    vertexArray[vertexIndex].mtpzj = cornerColor2;
                    ++vertexIndex;
                }
            }
            else
            {
                int pointColor;
                int edgeColor = gradientColor.mtssf();
                // Four triangles per point of three vertices each; e.g. 5 points need 60 vertices.
                vertexArray = new jjkje[pointCount * cornerCount * 3];
                int vertexIndex = 0;
                for (int pointIndex = 0; pointIndex < pointCount; ++pointIndex)
                {
                    pointColor = pointColors[pointIndex];
                    float centerX = points[pointIndex].X;
                    float centerY = points[pointIndex].Y;
                    // Each corner pair (i, i+1) forms a triangle with the centre. The centre takes
                    // the point colour and both outer vertices take the gradient colour, blending
                    // from the centre out to the edge.
                    for (int cornerIndex = 0; cornerIndex < cornerCount; ++cornerIndex)
                    {
                        vertexArray[vertexIndex].mtpzo = centerX;
                        vertexArray[vertexIndex].mtpzp = centerY;
                        vertexArray[vertexIndex].mtpzj = pointColor;
                        ++vertexIndex;
                        vertexArray[vertexIndex].mtpzo = centerX + corners[cornerIndex].X;
                        vertexArray[vertexIndex].mtpzp = centerY + corners[cornerIndex].Y;
                        vertexArray[vertexIndex].mtpzj = edgeColor;
                        ++vertexIndex;
                        // Wraps the last corner back to corner 0 so the fourth triangle closes the
                        // fan; without it corners[4] would be read out of range.
                        int nextCorner = cornerIndex + 1;
                        if (cornerIndex == cornerCount - 1)
                            nextCorner = 0;
                        vertexArray[vertexIndex].mtpzo = centerX + corners[nextCorner].X;
                        vertexArray[vertexIndex].mtpzp = centerY + corners[nextCorner].Y;
                        vertexArray[vertexIndex].mtpzj = edgeColor;
                        ++vertexIndex;
                    }
                }
            }
            // mtrao takes the vertex count. mtraq and mtqzr get 12 and qmcfl.mtqzv here, against
            // 28 and qmcfl.mtqzy in the wedge method, matching which vertex field is filled.
            return new jjklc(this)
            {
                mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList,
                mtqzv = vertexArray,
                mtrao = vertexArray.Length,
                mtraq = 12,
                mtqzr = jjklc.qmcfl.mtqzv
            };
        }

        /// <summary>
        /// Builds a one-colour wedge spanning startAngle to endAngle about the Y axis. Both angles
        /// are in radians, as passed to RotationY. A cross-section profile in the XY plane is
        /// turned to each slice angle and stitched to the next. The out parameters give label and
        /// side points, turned to the middle, start and end angles.
        /// </summary>
        public override jjksk mudwv(System.Single radius, System.Single height, System.Single cornerRadius, int sliceCount, int cornerSegmentCount, double startAngle, double endAngle, SharpDX.Vector3 position, ColorRD color, out SharpDX.Vector3 labelPosition, out SharpDX.Vector3 startSidePosition, out SharpDX.Vector3 endSidePosition)
        {
            // Every vertex uses this one packed colour, passed by reference to each jjkjc.
            int colorValue = color.mtssf();
            // Together with the check below, this clamps cornerRadius to half the height so the
            // two arcs never overlap; e.g. height 4 with cornerRadius 3 ends with cornerRadius 2.
            if (height < cornerRadius / 2f)
                cornerRadius = height / 2f;
            // Forces at least one segment per arc, so angleStep and the loops below stay valid.
            if (cornerSegmentCount < 1)
                cornerSegmentCount = 1;
            float bottom = position.Y - height / 2.0f;
            float top = position.Y + height / 2.0f;
            if ((top - bottom) / 2f < cornerRadius)
                cornerRadius = (top - bottom) / 2f;
            float lowerArcCenterY = bottom + cornerRadius;
            float upperArcCenterY = top - cornerRadius;
            float offsetX = position.X;
            float offsetZ = position.Z;
            // Each rounded corner is a quarter circle split into cornerSegmentCount steps; e.g. 2
            // segments give steps of π/4.
            double angleStep = Math.PI / cornerSegmentCount / 2.0;
            // Holds cornerSegmentCount + 1 lower-arc points followed by as many upper-arc points;
            // e.g. 2 segments give 6 points, indices 0–2 lower and 3–5 upper.
            Vector3[] profile = new Vector3[(cornerSegmentCount + 1) * 2];
            float profileX = 0.0f;
            float profileY = 0.0f;
            int profileCount = 0;
            Vector3 bottomCenter = new Vector3(position.X, bottom, offsetZ);
            Vector3 lowerArcCenter = new Vector3(position.X + radius - cornerRadius, lowerArcCenterY, offsetZ);
            double arcAngle = 4.71238898038469;
            // Walks the lower arc around its centre. The last point is pinned to angle 0, so it
            // lies exactly level with the arc centre rather than carrying rounding from the summed
            // steps.
            for (int segment = 0; segment < cornerSegmentCount + 1; ++segment)
            {
                if (segment == cornerSegmentCount)
                    arcAngle = 0.0;
                // x is measured from radius - cornerRadius, so at angle 0 the arc reaches exactly
                // position.X + radius.
                profileX = position.X + radius - cornerRadius + (float)(Math.Cos(arcAngle) * cornerRadius);
                profileY = lowerArcCenterY + (float)(Math.Sin(arcAngle) * cornerRadius);
                profile[profileCount++] = new Vector3(profileX, profileY, offsetZ);
                arcAngle += angleStep;
            }
            lowerArcCenterY = bottom + cornerRadius;
            upperArcCenterY = top - cornerRadius;
            Vector3 upperArcCenter = new Vector3(position.X + radius - cornerRadius, upperArcCenterY, offsetZ);
            arcAngle = 0.0;
            // The upper arc runs from 0 up to PI_Per2Double, with its last point pinned the same
            // way. Profile points cornerSegmentCount and cornerSegmentCount + 1 are thus level
            // with the two arc centres and bound the straight outer side.
            for (int segment = 0; segment < cornerSegmentCount + 1; ++segment)
            {
                if (segment == cornerSegmentCount)
                    arcAngle = PI_Per2Double;
                profileX = position.X + radius - cornerRadius + (float)(Math.Cos(arcAngle) * cornerRadius);
                profileY = upperArcCenterY + (float)(Math.Sin(arcAngle) * cornerRadius);
                profile[profileCount++] = new Vector3(profileX, profileY, offsetZ);
                arcAngle += angleStep;
            }
            Vector3 topCenter = new Vector3(position.X, top, offsetZ);
            // sliceAngle moves by sliceStep each slice; currentProfile always holds the profile at
            // sliceAngle.
            double sliceAngle = startAngle;
            Matrix rotation = Matrix.RotationY((float)sliceAngle);
            Vector3[] nextProfile = new Vector3[profile.Length];
            Vector3[] currentProfile = new Vector3[profile.Length];
            // The start profile and both ends' arc centres are rotated once here, because the caps
            // need them and each slice only needs one new profile.
            Vector3.TransformCoordinate(profile, ref rotation, currentProfile);
            Vector3[] arcCenters = new Vector3[2] { lowerArcCenter, upperArcCenter };
            Vector3[] startArcCenters = new Vector3[arcCenters.Length];
            Vector3.TransformCoordinate(arcCenters, ref rotation, startArcCenters);
            Matrix endRotation = Matrix.RotationY((float)endAngle);
            Vector3[] endArcCenters = new Vector3[arcCenters.Length];
            Vector3.TransformCoordinate(arcCenters, ref endRotation, endArcCenters);
            // The side points sit halfway out along the radius at mid height, turned PI_Per2Double
            // before startAngle and after endAngle. They are not shifted by offsetX or offsetZ.
            Matrix startSideRotation = Matrix.RotationY((float)(startAngle - PI_Per2Double));
            Vector3 sideCenter = new Vector3(position.X + radius / 2.0f, (top + bottom) / 2f, 0.0f);
            Vector3.TransformCoordinate(ref sideCenter, ref startSideRotation, out startSidePosition);
            Matrix endSideRotation = Matrix.RotationY((float)(endAngle + PI_Per2Double));
            Vector3.TransformCoordinate(ref sideCenter, ref endSideRotation, out endSidePosition);
            // The label point is at half the upper arc centre's x and mid height, turned to the
            // angle midway between start and end.
            Matrix middleRotation = Matrix.RotationY((float)(startAngle + endAngle) / 2f);
            labelPosition = new Vector3(upperArcCenter.X / 2f, (bottom + top) / 2f, 0.0f);
            Vector3.TransformCoordinate(ref labelPosition, ref middleRotation, out labelPosition);
            // Each of the two caps takes 6·segments + 12 vertices. Each slice takes 12 +
            // 12·segments: two fan triangles, a six-vertex side and two arcs of 6 per segment.
            // E.g. 2 segments and 10 slices give 2·24 + 10·36 = 408.
            jjkjc[] vertices = new jjkjc[2 * (cornerSegmentCount * 2 * 3 + 12) + sliceCount * (12 + cornerSegmentCount * 2 * 6)];
            int vertexIndex = 0;
            int profileIndex = 0;
            // Start cap: fans each arc's segments from its arc centre. After this loop
            // profileIndex is cornerSegmentCount, and the increment below moves to the upper arc's
            // first point.
            for (int segment = 0; segment < cornerSegmentCount; ++segment)
            {
                vertices[vertexIndex++] = new jjkjc(startArcCenters[0].X + offsetX, startArcCenters[0].Y, startArcCenters[0].Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex].X + offsetX, currentProfile[profileIndex].Y, currentProfile[profileIndex].Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex + 1].X + offsetX, currentProfile[profileIndex + 1].Y, currentProfile[profileIndex + 1].Z + offsetZ, ref colorValue);
                ++profileIndex;
            }
            ++profileIndex;
            for (int segment = 0; segment < cornerSegmentCount; ++segment)
            {
                vertices[vertexIndex++] = new jjkjc(startArcCenters[1].X + offsetX, startArcCenters[1].Y, startArcCenters[1].Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex].X + offsetX, currentProfile[profileIndex].Y, currentProfile[profileIndex].Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex + 1].X + offsetX, currentProfile[profileIndex + 1].Y, currentProfile[profileIndex + 1].Z + offsetZ, ref colorValue);
                ++profileIndex;
            }
            // Two triangles fill the strip between the arc centres and the straight outer side.
            vertices[vertexIndex++] = new jjkjc(startArcCenters[0].X + offsetX, startArcCenters[0].Y, startArcCenters[0].Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(currentProfile[cornerSegmentCount].X + offsetX, currentProfile[cornerSegmentCount].Y, currentProfile[cornerSegmentCount].Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(startArcCenters[1].X + offsetX, startArcCenters[1].Y, startArcCenters[1].Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(startArcCenters[1].X + offsetX, startArcCenters[1].Y, startArcCenters[1].Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(currentProfile[cornerSegmentCount].X + offsetX, currentProfile[cornerSegmentCount].Y, currentProfile[cornerSegmentCount].Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(currentProfile[cornerSegmentCount + 1].X + offsetX, currentProfile[cornerSegmentCount + 1].Y, currentProfile[cornerSegmentCount + 1].Z + offsetZ, ref colorValue);
            // Two triangles fill the cross-section between the axis points topCenter and
            // bottomCenter and the arcs' inner ends, profile[0] and the last profile point.
            vertices[vertexIndex++] = new jjkjc(topCenter.X + offsetX, topCenter.Y, topCenter.Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(bottomCenter.X + offsetX, bottomCenter.Y, bottomCenter.Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(currentProfile[0].X + offsetX, currentProfile[0].Y, currentProfile[0].Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(topCenter.X + offsetX, topCenter.Y, topCenter.Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(currentProfile[0].X + offsetX, currentProfile[0].Y, currentProfile[0].Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(currentProfile[profileCount - 1].X + offsetX, currentProfile[profileCount - 1].Y, currentProfile[profileCount - 1].Z + offsetZ, ref colorValue);
            // With sliceCount 0 this division gives infinity or NaN. The loop is then skipped and
            // the end cap is built from the start profile.
            double sliceStep = (endAngle - startAngle) / (double)sliceCount;
            for (int slice = 0; slice < sliceCount; ++slice)
            {
                // Resets the last slice's angle so sliceAngle + sliceStep lands exactly on
                // endAngle instead of a sum drifted by rounding.
                if (slice == sliceCount - 1)
                    sliceAngle = endAngle - sliceStep;
                rotation = Matrix.RotationY((float)(sliceAngle + sliceStep));
                Vector3.TransformCoordinate(profile, ref rotation, nextProfile);
                profileIndex = 0;
                // One triangle to bottomCenter closes the slice's underside.
                vertices[vertexIndex++] = new jjkjc(bottomCenter.X + offsetX, bottomCenter.Y, bottomCenter.Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(nextProfile[profileIndex].X + offsetX, nextProfile[profileIndex].Y, nextProfile[profileIndex].Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex].X + offsetX, currentProfile[profileIndex].Y, currentProfile[profileIndex].Z + offsetZ, ref colorValue);
                // Each lower-arc segment becomes a quad of two triangles joining points i and i+1
                // of the current and next profiles.
                for (int segment = 0; segment < cornerSegmentCount; ++segment)
                {
                    vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex].X + offsetX, currentProfile[profileIndex].Y, currentProfile[profileIndex].Z + offsetZ, ref colorValue);
                    vertices[vertexIndex++] = new jjkjc(nextProfile[profileIndex].X + offsetX, nextProfile[profileIndex].Y, nextProfile[profileIndex].Z + offsetZ, ref colorValue);
                    vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex + 1].X + offsetX, currentProfile[profileIndex + 1].Y, currentProfile[profileIndex + 1].Z + offsetZ, ref colorValue);
                    vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex + 1].X + offsetX, currentProfile[profileIndex + 1].Y, currentProfile[profileIndex + 1].Z + offsetZ, ref colorValue);
                    vertices[vertexIndex++] = new jjkjc(nextProfile[profileIndex].X + offsetX, nextProfile[profileIndex].Y, nextProfile[profileIndex].Z + offsetZ, ref colorValue);
                    vertices[vertexIndex++] = new jjkjc(nextProfile[profileIndex + 1].X + offsetX, nextProfile[profileIndex + 1].Y, nextProfile[profileIndex + 1].Z + offsetZ, ref colorValue);
                    ++profileIndex;
                }
                // profileIndex is cornerSegmentCount here, so this quad is the straight outer
                // side.
                vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex].X + offsetX, currentProfile[profileIndex].Y, currentProfile[profileIndex].Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(nextProfile[profileIndex].X + offsetX, nextProfile[profileIndex].Y, nextProfile[profileIndex].Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex + 1].X + offsetX, currentProfile[profileIndex + 1].Y, currentProfile[profileIndex + 1].Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex + 1].X + offsetX, currentProfile[profileIndex + 1].Y, currentProfile[profileIndex + 1].Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(nextProfile[profileIndex].X + offsetX, nextProfile[profileIndex].Y, nextProfile[profileIndex].Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(nextProfile[profileIndex + 1].X + offsetX, nextProfile[profileIndex + 1].Y, nextProfile[profileIndex + 1].Z + offsetZ, ref colorValue);
                // The pre-increment steps onto the upper arc first, so this loop covers the pairs
                // from cornerSegmentCount + 1 to the last point.
                for (int segment = 0; segment < cornerSegmentCount; ++segment)
                {
                    ++profileIndex;
                    vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex].X + offsetX, currentProfile[profileIndex].Y, currentProfile[profileIndex].Z + offsetZ, ref colorValue);
                    vertices[vertexIndex++] = new jjkjc(nextProfile[profileIndex].X + offsetX, nextProfile[profileIndex].Y, nextProfile[profileIndex].Z + offsetZ, ref colorValue);
                    vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex + 1].X + offsetX, currentProfile[profileIndex + 1].Y, currentProfile[profileIndex + 1].Z + offsetZ, ref colorValue);
                    vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex + 1].X + offsetX, currentProfile[profileIndex + 1].Y, currentProfile[profileIndex + 1].Z + offsetZ, ref colorValue);
                    vertices[vertexIndex++] = new jjkjc(nextProfile[profileIndex].X + offsetX, nextProfile[profileIndex].Y, nextProfile[profileIndex].Z + offsetZ, ref colorValue);
                    vertices[vertexIndex++] = new jjkjc(nextProfile[profileIndex + 1].X + offsetX, nextProfile[profileIndex + 1].Y, nextProfile[profileIndex + 1].Z + offsetZ, ref colorValue);
                }
                // profileIndex is now the last profile point, the top edge, which is closed with a
                // triangle to topCenter.
                ++profileIndex;
                vertices[vertexIndex++] = new jjkjc(topCenter.X + offsetX, topCenter.Y, topCenter.Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex].X + offsetX, currentProfile[profileIndex].Y, currentProfile[profileIndex].Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(nextProfile[profileIndex].X + offsetX, nextProfile[profileIndex].Y, nextProfile[profileIndex].Z + offsetZ, ref colorValue);
                // Swapping reuses both arrays, so the next slice starts from this slice's far edge
                // without allocating. After the loop currentProfile holds the end-angle profile.
                Vector3[] swapProfile = currentProfile;
                currentProfile = nextProfile;
                nextProfile = swapProfile;
                sliceAngle += sliceStep;
            }
            // The end cap mirrors the start cap but lists each triangle's vertices in reverse
            // order, so it faces the opposite way.
            profileIndex = 0;
            for (int segment = 0; segment < cornerSegmentCount; ++segment)
            {
                vertices[vertexIndex++] = new jjkjc(endArcCenters[0].X + offsetX, endArcCenters[0].Y, endArcCenters[0].Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex + 1].X + offsetX, currentProfile[profileIndex + 1].Y, currentProfile[profileIndex + 1].Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex].X + offsetX, currentProfile[profileIndex].Y, currentProfile[profileIndex].Z + offsetZ, ref colorValue);
                ++profileIndex;
            }
            ++profileIndex;
            for (int segment = 0; segment < cornerSegmentCount; ++segment)
            {
                vertices[vertexIndex++] = new jjkjc(endArcCenters[1].X + offsetX, endArcCenters[1].Y, endArcCenters[1].Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex + 1].X + offsetX, currentProfile[profileIndex + 1].Y, currentProfile[profileIndex + 1].Z + offsetZ, ref colorValue);
                vertices[vertexIndex++] = new jjkjc(currentProfile[profileIndex].X + offsetX, currentProfile[profileIndex].Y, currentProfile[profileIndex].Z + offsetZ, ref colorValue);
                ++profileIndex;
            }
            vertices[vertexIndex++] = new jjkjc(endArcCenters[0].X + offsetX, endArcCenters[0].Y, endArcCenters[0].Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(endArcCenters[1].X + offsetX, endArcCenters[1].Y, endArcCenters[1].Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(currentProfile[cornerSegmentCount].X + offsetX, currentProfile[cornerSegmentCount].Y, currentProfile[cornerSegmentCount].Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(endArcCenters[1].X + offsetX, endArcCenters[1].Y, endArcCenters[1].Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(currentProfile[cornerSegmentCount + 1].X + offsetX, currentProfile[cornerSegmentCount + 1].Y, currentProfile[cornerSegmentCount + 1].Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(currentProfile[cornerSegmentCount].X + offsetX, currentProfile[cornerSegmentCount].Y, currentProfile[cornerSegmentCount].Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(topCenter.X + offsetX, topCenter.Y, topCenter.Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(currentProfile[0].X + offsetX, currentProfile[0].Y, currentProfile[0].Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(bottomCenter.X + offsetX, bottomCenter.Y, bottomCenter.Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(topCenter.X + offsetX, topCenter.Y, topCenter.Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(currentProfile[profileCount - 1].X + offsetX, currentProfile[profileCount - 1].Y, currentProfile[profileCount - 1].Z + offsetZ, ref colorValue);
            vertices[vertexIndex++] = new jjkjc(currentProfile[0].X + offsetX, currentProfile[0].Y, currentProfile[0].Z + offsetZ, ref colorValue);
            // The wedge vertices go in mtqzy, and mtqzr is set to the matching qmcfl.mtqzy.
            jjklc geometry = new jjklc(this);
            geometry.mtran = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
            geometry.mtqzy = vertices;
            geometry.mtraq = 28;
            geometry.mtqzr = jjklc.qmcfl.mtqzy;
            geometry.mtrao = vertices.Length;
            // mtrry receives the finished vertices, true, and a flag that is always true here,
            // because the topology was just set to TriangleList.
            mtrry<jjkjc>(geometry.mtqzy, true, geometry.mtran == SharpDX.Direct3D.PrimitiveTopology.TriangleList);
            return geometry;
        }
    }
}
