/*
 * Turns 2D point lists into flat triangle-list vertex arrays (three vertices per triangle, no
 * index sharing) for drawing lines in the DirectX 9 engine. The vertices carry either a packed int
 * color or a float value. Each line segment becomes a quad of two triangles. The quad's corners
 * are the segment's end points shifted by half the line width to either side of the segment
 * direction. The thin methods build only these quads, while the rounded methods add circle fans at
 * points to round off ends and joints. The patterned method hands each segment to
 * CalculateLineTriangles and threads one PatternStatus through every call, so pattern state
 * carries from one segment to the next. All methods rely on class members declared elsewhere:
 * CalcAngleOfLineVectorFloat, cfPI_Per2, CalculateLineTriangles and LineIntersection.
 */
using System;
using SharpDX;
using SharpDX.Direct3D9;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingApplication;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// DirectX9 Rendering engine for LightningChart.
    /// </summary>
    internal partial class RenderingEngine9 : ElvaRo.RenderingEngine.RenderingEngineBase
    {
        /// <summary>
        /// Builds one quad per segment of a connected polyline, with each vertex carrying value[i]
        /// of the segment's first point index. Returns null for fewer than two points. A point
        /// within 1 unit on both axes of the last kept point does not start its own segment; the
        /// segment is anchored at the kept point instead. The width, angle and side points of each
        /// segment are carried into the next iteration so the next segment's offsets are computed
        /// only once.
        /// </summary>
        private FastPaletted2DVertexDirectX[] TriangulatePolyLineThin(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering lineJointMetering, float[] value)
        {
            int pointAmount = polyLinePoints.Length;

            if (pointAmount < 2)
                return null;

            // Example: 5 points give 4 segments, 8 triangles and 24 vertices; k advances by 6 per
            // loop pass.
            int lineAmount = (pointAmount - 1);
            int triangleAmount = (lineAmount * 2);
            int vertexAmount = (triangleAmount * 3);

            FastPaletted2DVertexDirectX[] triangles = new FastPaletted2DVertexDirectX[vertexAmount];

            // Naming: the first digit is the point (1 = segment start, 2 = segment end, 3 = next
            // segment's end) and the second digit is the role (1 = centre, 2/4 = offsets for the
            // current segment, 3/5 = offsets for the next segment).
            PointFloat p11 = new PointFloat();
            PointFloat p12 = new PointFloat();
            PointFloat p13 = new PointFloat();
            PointFloat p14 = new PointFloat();
            PointFloat p15 = new PointFloat();
            PointFloat p21 = new PointFloat();
            PointFloat p22 = new PointFloat();
            PointFloat p23 = new PointFloat();
            PointFloat p24 = new PointFloat();
            PointFloat p25 = new PointFloat();
            PointFloat p31 = new PointFloat();

            // angle1 is the current segment's direction and angle2 the next one's. Both start at
            // 0, so a zero-length first segment is offset as if it ran along +X.
            float angle1 = 0;
            float angle2 = 0;

            float halfWidth = width / 2;

            bool lastLine = false;

            float xOffset, yOffset;

            int k = 0;

            { //Cull check
                // A point lying within 1 unit of the last kept point on both axes does not start a
                // segment; that segment starts at the last kept point instead.
                float cullDistance = 1;
                // lastPoint is the most recent point that was not culled; culled points do not
                // replace it, so a run of close points is measured against the same kept point.
                PointFloat lastPoint = new PointFloat();
                bool restartSegment = false;

                // Iterates over segments, not points; index i is the start point of segment i and
                // i + 1 its end.
                for (int i = 0; i < pointAmount - 1; i++)
                {
                    if (i == 0)
                    {
                        lastPoint = polyLinePoints[0];
                    }
                    else
                    {
                        // The test is a square box of side 2·cullDistance around lastPoint,
                        // inclusive at the edges. Example: lastPoint (0,0) and point (0.5, 1) is
                        // inside, so it is culled.
                        if (polyLinePoints[i].X >= lastPoint.X - cullDistance &&
                            polyLinePoints[i].X <= lastPoint.X + cullDistance &&
                            polyLinePoints[i].Y >= lastPoint.Y - cullDistance &&
                            polyLinePoints[i].Y <= lastPoint.Y + cullDistance)
                        {
                            restartSegment = true;
                        }
                        else
                        {
                            lastPoint = polyLinePoints[i];
                        }
                    }

                    // lastLine is true only for the final segment, where there is no point i + 2
                    // to look ahead to.
                    lastLine = (i == (pointAmount - 2));

                    // On a restart the look-ahead values from the previous pass are discarded and
                    // the segment is rebuilt from lastPoint. Example: points (0,0), (0.5,0.5),
                    // (10,0): pass 0 draws (0,0)→(0.5,0.5); pass 1 culls (0.5,0.5) and draws
                    // (0,0)→(10,0).
                    if (i == 0 || restartSegment)
                    {
                        p11 = lastPoint;
                        p21 = polyLinePoints[i + 1];
                        restartSegment = false;

                        //if previous and current points are the same, keep the previous angle
                        if (p11.X != p21.X || p11.Y != p21.Y)
                        {
                            // Only computed for distinct points; a coincident pair keeps angle1
                            // from before, which for the first segment is 0.
                            angle1 = CalcAngleOfLineVectorFloat(p11.X, p11.Y, p21.X, p21.Y);
                        }

                        // calc and set triangles
                        xOffset = halfWidth * (float)Math.Cos(angle1 - cfPI_Per2);
                        yOffset = halfWidth * (float)Math.Sin(angle1 - cfPI_Per2);

                        // The two offset pairs use angles angle1 − cfPI_Per2 and angle1 +
                        // cfPI_Per2 with the same halfWidth, so p12/p22 and p14/p24 lie mirrored
                        // about the segment direction and form the quad's long edges.
                        p12.X = p11.X + xOffset;
                        p12.Y = p11.Y + yOffset;

                        p22.X = p21.X + xOffset;
                        p22.Y = p21.Y + yOffset;

                        xOffset = halfWidth * (float)Math.Cos(angle1 + cfPI_Per2);
                        yOffset = halfWidth * (float)Math.Sin(angle1 + cfPI_Per2);

                        p14.X = p11.X + xOffset;
                        p14.Y = p11.Y + yOffset;

                        p24.X = p21.X + xOffset;
                        p24.Y = p21.Y + yOffset;
                    }
                    else
                    {
                        // Shift the look-ahead state: the previous pass's end point and
                        // next-segment offsets become this segment's start point and side points.
                        // This works only because the previous pass was not the last one and
                        // computed p31, p13, p15, p23 and p25.
                        angle1 = angle2;

                        p11 = p21;
                        p21 = p31;

                        p12 = p13;
                        p22 = p23;

                        p14 = p15;
                        p24 = p25;
                    }

                    // now calculate angle from this to next point (if exists)
                    if (!lastLine)
                    {
                        // Needs i + 2 < pointAmount, which holds because lastLine is false here.
                        p31 = polyLinePoints[i + 2];
                        //if current and next points are the same, keep the previous angle
                        if (p31.X == p21.X && p21.Y == p31.Y)
                        {
                            // Coincident consecutive points reuse the current segment's angle.
                            angle2 = angle1;
                        }
                        else
                        {
                            // Precomputes the next segment's direction from this segment's end p21
                            // to p31.
                            angle2 = CalcAngleOfLineVectorFloat(p21.X, p21.Y, p31.X, p31.Y);
                        }

                        // calc and set triangles
                        xOffset = halfWidth * (float)Math.Cos(angle2 - cfPI_Per2);
                        yOffset = halfWidth * (float)Math.Sin(angle2 - cfPI_Per2);

                        // p13/p15 sit at this segment's end but use the next segment's angle, so
                        // at a bend they differ from p22/p24. Adjacent quads share the centre
                        // point, not their corners.
                        p13.X = p21.X + xOffset;
                        p13.Y = p21.Y + yOffset;

                        p23.X = p31.X + xOffset;
                        p23.Y = p31.Y + yOffset;

                        xOffset = halfWidth * (float)Math.Cos(angle2 + cfPI_Per2);
                        yOffset = halfWidth * (float)Math.Sin(angle2 + cfPI_Per2);

                        p15.X = p21.X + xOffset;
                        p15.Y = p21.Y + yOffset;

                        p25.X = p31.X + xOffset;
                        p25.Y = p31.Y + yOffset;
                    }

                    // The six vertices form triangles (p12, p24, p14) and (p12, p22, p24),
                    // splitting the quad along the p12–p24 diagonal. value must hold at least
                    // pointAmount − 1 entries.
                    triangles[k].X = p12.X;
                    triangles[k].Y = p12.Y;
                    triangles[k].Value = value[i];
                    k++;

                    triangles[k].X = p24.X;
                    triangles[k].Y = p24.Y;
                    triangles[k].Value = value[i];
                    k++;

                    triangles[k].X = p14.X;
                    triangles[k].Y = p14.Y;
                    triangles[k].Value = value[i];
                    k++;

                    triangles[k].X = p12.X;
                    triangles[k].Y = p12.Y;
                    triangles[k].Value = value[i];
                    k++;

                    triangles[k].X = p22.X;
                    triangles[k].Y = p22.Y;
                    triangles[k].Value = value[i];
                    k++;

                    triangles[k].X = p24.X;
                    triangles[k].Y = p24.Y;
                    triangles[k].Value = value[i];
                    k++;
                }
            }

            // Trims the array to the vertices actually written, k = 6 per segment.
            Array.Resize<FastPaletted2DVertexDirectX>(ref triangles, k);

            return triangles;
        }


        /// <summary>
        /// Treats the points as independent pairs (0,1), (2,3), … and emits one colored quad per
        /// pair with no joints between pairs. With colors given, each pair takes colors[i] of its
        /// even index; otherwise every pair uses color.
        /// </summary>
        private FastColored2DVertexDirectX[] TriangulateLineThinSeparated(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering lineJointMetering, int color, int[] colors = null)
        {
            int pointAmount = polyLinePoints.Length;

            if (pointAmount < 2)
                return null;

            int lineAmount = (pointAmount - 1);
            int triangleAmount = (lineAmount * 2);
            int vertexAmount = (triangleAmount * 3);

            FastColored2DVertexDirectX[] triangles = new FastColored2DVertexDirectX[vertexAmount];

            PointFloat p11 = new PointFloat();
            PointFloat p12 = new PointFloat();
            PointFloat p13 = new PointFloat();
            PointFloat p14 = new PointFloat();
            PointFloat p24 = new PointFloat();
            PointFloat p21 = new PointFloat();

            float angle = 0;

            float halfWidth = width / 2;

            float xOffset, yOffset;
            int k = 0;
            // Steps by two so each pass consumes one pair. With an odd point count the last point
            // has no partner and is skipped.
            for (int i = 0; i < pointAmount - 1; i += 2)
            {
                // p11/p12 here are the pair's start and end points. p13/p21 are the offsets on the
                // minus side, and p14/p24 the offsets on the plus side.
                p11 = polyLinePoints[i];
                p12 = polyLinePoints[i + 1];

                //if previous and current points are the same, keep the previous angle
                if (p11.X != p12.X || p11.Y != p12.Y)
                    angle = CalcAngleOfLineVectorFloat(p11.X, p11.Y, p12.X, p12.Y);

                // calc and set triangles
                xOffset = halfWidth * (float)Math.Cos(angle - cfPI_Per2);
                yOffset = halfWidth * (float)Math.Sin(angle - cfPI_Per2);

                // The start and end offsets use the same angle, so each pair produces a rectangle
                // of width halfWidth·2 around its segment.
                p13.X = p11.X + xOffset;
                p13.Y = p11.Y + yOffset;

                p21.X = p12.X + xOffset;
                p21.Y = p12.Y + yOffset;

                xOffset = halfWidth * (float)Math.Cos(angle + cfPI_Per2);
                yOffset = halfWidth * (float)Math.Sin(angle + cfPI_Per2);

                p14.X = p11.X + xOffset;
                p14.Y = p11.Y + yOffset;

                p24.X = p12.X + xOffset;
                p24.Y = p12.Y + yOffset;

                // colors is indexed by the pair's first point, so it needs at least pointAmount −
                // 1 entries.
                if (colors != null)
                    color = colors[i];

                // Triangles (p13, p24, p14) and (p13, p21, p24) cover the rectangle, split along
                // the p13–p24 diagonal.
                triangles[k].X = p13.X;
                triangles[k].Y = p13.Y;
                triangles[k].Color = color;
                k++;

                triangles[k].X = p24.X;
                triangles[k].Y = p24.Y;
                triangles[k].Color = color;
                k++;

                triangles[k].X = p14.X;
                triangles[k].Y = p14.Y;
                triangles[k].Color = color;
                k++;

                triangles[k].X = p13.X;
                triangles[k].Y = p13.Y;
                triangles[k].Color = color;
                k++;

                triangles[k].X = p21.X;
                triangles[k].Y = p21.Y;
                triangles[k].Color = color;
                k++;

                triangles[k].X = p24.X;
                triangles[k].Y = p24.Y;
                triangles[k].Color = color;
                k++;
            }
            // Returned without trimming; the array length is 6·(pointAmount − 1) while the loop
            // writes 6 vertices per pair.
            return triangles;
        }
        /// <summary>
        /// Paletted counterpart of the colored pair method: same pairing, angle and quad layout,
        /// but each vertex gets value[i] of the pair's even index instead of a color.
        /// </summary>
        private FastPaletted2DVertexDirectX[] TriangulateLineThinSeparated(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering lineJointMetering, float[] value)
        {
            int pointAmount = polyLinePoints.Length;

            if (pointAmount < 2)
                return null;

            int lineAmount = (pointAmount - 1);
            int triangleAmount = (lineAmount * 2);
            int vertexAmount = (triangleAmount * 3);

            FastPaletted2DVertexDirectX[] triangles = new FastPaletted2DVertexDirectX[vertexAmount];

            PointFloat p11 = new PointFloat();
            PointFloat p12 = new PointFloat();
            PointFloat p13 = new PointFloat();
            PointFloat p14 = new PointFloat();
            PointFloat p24 = new PointFloat();
            PointFloat p21 = new PointFloat();

            float angle = 0;

            float halfWidth = width / 2;

            float xOffset, yOffset;
            int k = 0;
            // Example: 6 points give pairs (0,1), (2,3) and (4,5), reading value[0], value[2] and
            // value[4].
            for (int i = 0; i < pointAmount - 1; i += 2)
            {
                p11 = polyLinePoints[i];
                p12 = polyLinePoints[i + 1];

                //if previous and current points are the same, keep the previous angle
                if (p11.X != p12.X || p11.Y != p12.Y)
                    angle = CalcAngleOfLineVectorFloat(p11.X, p11.Y, p12.X, p12.Y);

                // calc and set triangles
                xOffset = halfWidth * (float)Math.Cos(angle - cfPI_Per2);
                yOffset = halfWidth * (float)Math.Sin(angle - cfPI_Per2);

                p13.X = p11.X + xOffset;
                p13.Y = p11.Y + yOffset;

                p21.X = p12.X + xOffset;
                p21.Y = p12.Y + yOffset;

                xOffset = halfWidth * (float)Math.Cos(angle + cfPI_Per2);
                yOffset = halfWidth * (float)Math.Sin(angle + cfPI_Per2);

                p14.X = p11.X + xOffset;
                p14.Y = p11.Y + yOffset;

                p24.X = p12.X + xOffset;
                p24.Y = p12.Y + yOffset;

                // Same triangle order as the colored overload: (p13, p24, p14) then (p13, p21,
                // p24).
                triangles[k].X = p13.X;
                triangles[k].Y = p13.Y;
                triangles[k].Value = value[i];
                k++;

                triangles[k].X = p24.X;
                triangles[k].Y = p24.Y;
                triangles[k].Value = value[i];
                k++;

                triangles[k].X = p14.X;
                triangles[k].Y = p14.Y;
                triangles[k].Value = value[i];
                k++;

                triangles[k].X = p13.X;
                triangles[k].Y = p13.Y;
                triangles[k].Value = value[i];
                k++;

                triangles[k].X = p21.X;
                triangles[k].Y = p21.Y;
                triangles[k].Value = value[i];
                k++;

                triangles[k].X = p24.X;
                triangles[k].Y = p24.Y;
                triangles[k].Value = value[i];
                k++;
            }
            return triangles;
        }
        /// <summary>
        /// Emits thick independent segments from point pairs, each with a filled circle at its
        /// start point. Only the final pair also gets a circle at its end point. Quad corners at a
        /// segment's start take that point's color and corners at its end take the end point's
        /// color, so color can change along a segment.
        /// </summary>
        private FastColored2DVertexDirectX[] TriangulateThickLineRoundedSeparated(PointFloat[] linePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, int[] colors)
        {
            int pointAmount = linePoints.Length;
            int color = lineColor;

            // A missing colors array, or one whose length differs from the point count, is
            // replaced with lineColor for every point, so colors[i * 2 + 1] below is always in
            // range.
            if (colors == null || colors.Length != pointAmount)
            {
                colors = new int[pointAmount];
                for (int i = 0; i < pointAmount; i++)
                {
                    colors[i] = color;
                }
            }

            float halfWidth = width / 2;

            // Checked after the colors fill, so even the null result for a single point allocates
            // that array first.
            if (pointAmount < 2)
                return null;

            // make resolution dependent on width
            int segmentAmount = 4 + 2 * (int)Math.Sqrt(width + width);

            // circleTri is the unit vector (1,0) that each circle vertex is rotated and scaled
            // from.
            Vector2 circleTri = new Vector2(1, 0);
            // Scales x and y by halfWidth, so the circle's radius equals the line's half width.
            SharpDX.Matrix scale = SharpDX.Matrix.Scaling(halfWidth, halfWidth, 0);

            SharpDX.Matrix rotate = SharpDX.Matrix.Identity;

            // Circle resolution follows segmentAmount = 4 + 2·floor(√(2·width)). Example: width 8
            // gives √16 = 4 and 12 slices; width 2 gives 8 slices; width 0 gives 4.
            Vector2[] tris = new Vector2[segmentAmount];
            for (int i = 0; i < segmentAmount; i++)
            {
                tris[i] = circleTri;
                // Applies the rotation for index i and then the scale, giving tris[i] =
                // halfWidth·(cos θi, sin θi). rotate is identity on the first pass, so tris[0] =
                // (halfWidth, 0).
                tris[i] = Vector2.TransformCoordinate(tris[i], (rotate * scale));
                // Prepares the rotation for the next index, θ = (i + 1)·2π / segmentAmount.
                // Example: with 8 slices, tris[2] lies at 90°.
                rotate = SharpDX.Matrix.RotationZ((i + 1) * 2 * (float)Math.PI / segmentAmount);
            }

            // Integer division pairs the points, so with an odd count the last point is ignored.
            int lineAmount = pointAmount / 2;
            int capAmount = lineAmount * 2;
            // One circle per pair start plus one at the very end, lineAmount + 1 circles of
            // segmentAmount triangles each. Together with two quad triangles per pair, this fills
            // the array exactly.
            int jointAmount = (lineAmount + 1) * segmentAmount;
            int triangleAmount = (capAmount + jointAmount);
            int vertexAmount = (triangleAmount * 3);

            FastColored2DVertexDirectX[] triangles = new FastColored2DVertexDirectX[vertexAmount];

            PointFloat p11 = new PointFloat();
            PointFloat p12 = new PointFloat();
            PointFloat p13 = new PointFloat();
            PointFloat p21 = new PointFloat();
            PointFloat p22 = new PointFloat();
            PointFloat p23 = new PointFloat();

            float angle = 0;

            int k = 0;
            int c1 = 0;
            int c2 = 0;
            int lastLine = lineAmount - 1;
            for (int i = 0; i < lineAmount; i++)
            {
                // Pair i uses points 2i and 2i + 1, so consecutive pairs are not joined.
                p11 = linePoints[i * 2];
                p21 = linePoints[i * 2 + 1];

                // c1 colors the start circle and the quad's start corners, and c2 colors the
                // quad's end corners and the final end circle.
                c1 = colors[i * 2];
                c2 = colors[i * 2 + 1];
                // Triangle fan around p11: the centre, then circle vertex a, then vertex a + 1,
                // with the last slice wrapping to vertex 0 to close the disk.
                for (int a = 0; a < segmentAmount; a++)
                {
                    triangles[k].X = p11.X;
                    triangles[k].Y = p11.Y;
                    triangles[k].Color = c1;
                    k++;

                    triangles[k].X = p11.X + (tris[a].X);
                    triangles[k].Y = p11.Y + (tris[a].Y);
                    triangles[k].Color = c1;
                    k++;

                    // Wrapping next to 0 closes the circle without a duplicated vertex in tris.
                    int next = a + 1;
                    if (a == segmentAmount - 1)
                        next = 0;

                    triangles[k].X = p11.X + (tris[next].X);
                    triangles[k].Y = p11.Y + (tris[next].Y);
                    triangles[k].Color = c1;
                    k++;
                }

                //if previous and current points are the same, keep the previous angle
                if (p11.X != p21.X || p11.Y != p21.Y)
                    angle = CalcAngleOfLineVectorFloat(p11.X, p11.Y, p21.X, p21.Y);

                // calc and set triangles

                float xOffset = halfWidth * (float)Math.Cos(angle - cfPI_Per2);
                float yOffset = halfWidth * (float)Math.Sin(angle - cfPI_Per2);

                // p12/p22 and p13/p23 are the start/end points offset by halfWidth at angle ∓
                // cfPI_Per2, the long edges of the segment's quad.
                p12.X = p11.X + xOffset;
                p12.Y = p11.Y + yOffset;

                p22.X = p21.X + xOffset;
                p22.Y = p21.Y + yOffset;

                xOffset = halfWidth * (float)Math.Cos(angle + cfPI_Per2);
                yOffset = halfWidth * (float)Math.Sin(angle + cfPI_Per2);

                p13.X = p11.X + xOffset;
                p13.Y = p11.Y + yOffset;

                p23.X = p21.X + xOffset;
                p23.Y = p21.Y + yOffset;

                // Triangles (p12, p23, p13) and (p12, p22, p23) cover the quad along the p12–p23
                // diagonal.
                triangles[k].X = p12.X;
                triangles[k].Y = p12.Y;
                triangles[k].Color = c1;
                k++;

                triangles[k].X = p23.X;
                triangles[k].Y = p23.Y;
                triangles[k].Color = c2;
                k++;

                triangles[k].X = p13.X;
                triangles[k].Y = p13.Y;
                triangles[k].Color = c1;
                k++;

                triangles[k].X = p12.X;
                triangles[k].Y = p12.Y;
                triangles[k].Color = c1;
                k++;

                triangles[k].X = p22.X;
                triangles[k].Y = p22.Y;
                triangles[k].Color = c2;
                k++;

                triangles[k].X = p23.X;
                triangles[k].Y = p23.Y;
                triangles[k].Color = c2;
                k++;

                // Only the last pair gets an end circle; for earlier pairs the end point is left
                // square.
                if (i == lineAmount - 1)
                {
                    for (int a = 0; a < segmentAmount; a++)
                    {
                        triangles[k].X = p21.X;
                        triangles[k].Y = p21.Y;
                        triangles[k].Color = c2;
                        k++;

                        triangles[k].X = p21.X + (tris[a].X);
                        triangles[k].Y = p21.Y + (tris[a].Y);
                        triangles[k].Color = c2;
                        k++;

                        int next = a + 1;
                        if (a == segmentAmount - 1)
                            next = 0;

                        triangles[k].X = p21.X + (tris[next].X);
                        triangles[k].Y = p21.Y + (tris[next].Y);
                        triangles[k].Color = c2;
                        k++;
                    }
                }
            }

            // No trimming is needed here because the vertex count was computed exactly.
            return triangles;
        }
        /// <summary>
        /// Emits a thick connected polyline as one quad per segment plus circle fans that round the
        /// joints. A circle is placed at every interior point, at the last point when allowEndJoint
        /// is set, and at the first point when forceBeginJoint is set. Colors run per point, so
        /// each quad blends from its start point's color to its end point's.
        /// </summary>
        private FastColored2DVertexDirectX[] TriangulatePolyLineRounded(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, int[] colors)
        {
            int pointAmount = polyLinePoints.Length;
            int color = lineColor;

            // Missing or mismatched colors are replaced by lineColor for every point, so colors[i
            // + 1] below is always in range.
            if (colors == null || colors.Length != polyLinePoints.Length)
            {
                colors = new int[pointAmount];
                for (int i = 0; i < pointAmount; i++)
                {
                    colors[i] = color;
                }
            }

            float halfWidth = width / 2;

            if (pointAmount < 2)
                return null;

            // make resolution dependent on width
            int segmentAmount = 4 + 2 * (int)Math.Sqrt(width + width);

            // Same circle template as in the separated rounded method: segmentAmount vertices of
            // radius halfWidth starting at angle 0.
            Vector2 circleTri = new Vector2(1, 0);
            SharpDX.Matrix scale = SharpDX.Matrix.Scaling(halfWidth, halfWidth, 0);

            SharpDX.Matrix rotate = SharpDX.Matrix.Identity;
            Vector2[] tris = new Vector2[segmentAmount];
            for (int i = 0; i < segmentAmount; i++)
            {
                tris[i] = circleTri;
                tris[i] = Vector2.TransformCoordinate(tris[i], (rotate * scale));
                rotate = SharpDX.Matrix.RotationZ((i + 1) * 2 * (float)Math.PI / segmentAmount);
            }

            // Example: 4 points give 3 segments. Without flags that is 2 interior circles;
            // allowEndJoint makes it 3, and forceBeginJoint adds one more.
            int lineAmount = pointAmount - 1;
            int jointAmount = (lineAmount - 1) * segmentAmount;
            if (allowEndJoint)
                jointAmount = (lineAmount) * segmentAmount;

            if (forceBeginJoint)
                jointAmount += segmentAmount;
            // Two quad triangles per segment plus all joint triangles; this equals the number of
            // triangles the loop writes, so k ends at vertexAmount.
            int triangleAmount = (2 * lineAmount + jointAmount);
            int vertexAmount = (triangleAmount * 3);

            FastColored2DVertexDirectX[] triangles = new FastColored2DVertexDirectX[vertexAmount];

            PointFloat p11 = new PointFloat();
            PointFloat p12 = new PointFloat();
            PointFloat p13 = new PointFloat();
            PointFloat p15 = new PointFloat();
            PointFloat p16 = new PointFloat();
            PointFloat p21 = new PointFloat();
            PointFloat p22 = new PointFloat();
            PointFloat p23 = new PointFloat();
            PointFloat p25 = new PointFloat();
            PointFloat p26 = new PointFloat();
            PointFloat p31 = new PointFloat();

            float angle1 = 0;
            float angle2 = 0;
            bool lastLine = false;

            int k = 0;
            int c1 = 0;
            int c2 = 0;

            int last = polyLinePoints.Length - 1;

            bool zeroLength = polyLinePoints[0].X == polyLinePoints[last].X && polyLinePoints[0].Y == polyLinePoints[last].Y;

            PointFloat prevPoint = new PointFloat();

            // Index of the final segment, used to stop the look-ahead to point i + 2.
            int targetLineAmount = lineAmount - 1;
            for (int i = 0; i < lineAmount; i++)
            {
                prevPoint = polyLinePoints[i];
                lastLine = (i == targetLineAmount);
                // The first segment computes its own angle and side points. Later segments take
                // them from the previous pass's look-ahead.
                if (i == 0)
                {
                    p11 = polyLinePoints[i];
                    p21 = polyLinePoints[i + 1];
                    c1 = colors[i];
                    c2 = colors[i + 1];
                    // The begin circle is drawn before the first quad, so it sits underneath it in
                    // draw order.
                    if (forceBeginJoint)
                    {
                        for (int a = 0; a < segmentAmount; a++)
                        {
                            triangles[k].X = p11.X;
                            triangles[k].Y = p11.Y;
                            triangles[k].Color = c2;
                            k++;

                            triangles[k].X = p11.X + (tris[a].X);
                            triangles[k].Y = p11.Y + (tris[a].Y);
                            triangles[k].Color = c2;
                            k++;

                            int next = a + 1;
                            if (a == segmentAmount - 1)
                                next = 0;

                            triangles[k].X = p11.X + (tris[next].X);
                            triangles[k].Y = p11.Y + (tris[next].Y);
                            triangles[k].Color = c2;
                            k++;
                        }
                    }

                    //if previous and current points are the same, keep the previous angle
                    if (p11.X != p21.X || p11.Y != p21.Y)
                    {
                        // The angle comes from Atan2 here, not CalcAngleOfLineVectorFloat, so it
                        // stays in [−π, π] for the offset that follows.
                        float dx = (p21.X - p11.X);
                        float dy = (p21.Y - p11.Y);
                        angle1 = (float)Math.Atan2(dy, dx);
                    }

                    // calc and set triangles

                    float xOffset = halfWidth * (float)Math.Sin(angle1);
                    // xOffset is halfWidth·sin(angle1) and yOffset
                    // −halfWidth·cos(angle1). That is the same offset as halfWidth·(cos,
                    // sin)(angle1 − π/2) in the thin variants. Example: angle1 = 0 gives (0,
                    // −halfWidth). Atan2 keeps angle1 within [−π, π].
                    float yOffset = -halfWidth * (float)Math.Cos(angle1);

                    // p12/p22 lie on one side of the segment and p13/p23 on the mirrored side, at
                    // the same distance halfWidth.
                    p12.X = p11.X + xOffset;
                    p12.Y = p11.Y + yOffset;

                    p22.X = p21.X + xOffset;
                    p22.Y = p21.Y + yOffset;

                    p13.X = p11.X - xOffset;
                    p13.Y = p11.Y - yOffset;

                    p23.X = p21.X - xOffset;
                    p23.Y = p21.Y - yOffset;
                }
                else
                {
                    // Shift the look-ahead: the previous segment's end becomes this start, and its
                    // p15/p16/p25/p26 offsets become this segment's side points.
                    angle1 = angle2;

                    p11 = p21;
                    p21 = p31;

                    p12 = p15;
                    p22 = p25;

                    p13 = p16;
                    p23 = p26;

                    // The previous end color becomes the new start color, so the colors of
                    // adjacent segments match at the shared point.
                    c1 = c2;
                    c2 = colors[i + 1];
                }

                // now calculate angle from this to next point (if exists)
                if (lastLine == false)
                {
                    // Exists because lastLine is false, so at least one more point follows.
                    p31 = polyLinePoints[i + 2];

                    //if current and next points are the same, keep the previous angle
                    if (p21.X != p31.X || p21.Y != p31.Y)
                    {
                        float dx = (p31.X - p21.X);
                        float dy = (p31.Y - p21.Y);
                        angle2 = (float)Math.Atan2(dy, dx);
                    }

                    // calc and set triangles

                    float xOffset = halfWidth * (float)Math.Sin(angle2);
                    // Same offset as for angle1. p15/p16 become next iteration's
                    // p12/p13, so both segments meeting at p21 are offset by the same formula.
                    float yOffset = -halfWidth * (float)Math.Cos(angle2);

                    // Offsets for the next segment: p15/p16 at this segment's end point and
                    // p25/p26 at the next point.
                    p15.X = p21.X + xOffset;
                    p15.Y = p21.Y + yOffset;

                    p25.X = p31.X + xOffset;
                    p25.Y = p31.Y + yOffset;

                    p16.X = p21.X - xOffset;
                    p16.Y = p21.Y - yOffset;

                    p26.X = p31.X - xOffset;
                    p26.Y = p31.Y - yOffset;
                }

                // Triangles (p12, p23, p13) and (p12, p22, p23). Start corners take c1 and end
                // corners c2.
                triangles[k].X = p12.X;
                triangles[k].Y = p12.Y;
                triangles[k].Color = c1;
                k++;

                triangles[k].X = p23.X;
                triangles[k].Y = p23.Y;
                triangles[k].Color = c2;
                k++;

                triangles[k].X = p13.X;
                triangles[k].Y = p13.Y;
                triangles[k].Color = c1;
                k++;

                triangles[k].X = p12.X;
                triangles[k].Y = p12.Y;
                triangles[k].Color = c1;
                k++;

                triangles[k].X = p22.X;
                triangles[k].Y = p22.Y;
                triangles[k].Color = c2;
                k++;

                triangles[k].X = p23.X;
                triangles[k].Y = p23.Y;
                triangles[k].Color = c2;
                k++;

                // In effect, a circle is drawn at p21 for every non-final segment. The final
                // segment's end gets one only when allowEndJoint is set. With two points the only
                // segment is final, so it gets none without that flag.
                if ((lastLine == false && pointAmount != 2) || (lastLine && zeroLength && allowEndJoint) || (lastLine && allowEndJoint))
                {
                    for (int a = 0; a < segmentAmount; a++)
                    {
                        triangles[k].X = p21.X;
                        triangles[k].Y = p21.Y;
                        triangles[k].Color = c2;
                        k++;

                        triangles[k].X = p21.X + (tris[a].X);
                        triangles[k].Y = p21.Y + (tris[a].Y);
                        triangles[k].Color = c2;
                        k++;

                        int next = a + 1;
                        if (a == segmentAmount - 1)
                            next = 0;

                        triangles[k].X = p21.X + (tris[next].X);
                        triangles[k].Y = p21.Y + (tris[next].Y);
                        triangles[k].Color = c2;
                        k++;
                    }
                }
            }

            // Trims the array to the vertices actually written.
            Array.Resize<FastColored2DVertexDirectX>(ref triangles, k);

            return triangles;
        }
        /// <summary>
        /// Builds patterned (dashed) lines by asking CalculateLineTriangles for each segment's
        /// triangles. One PatternStatus is passed by ref through every call so pattern state
        /// continues across segments. In connected mode it also fills the corner between
        /// consecutive segments with two triangles when the previous segment ended while its
        /// pattern slot was drawn.
        /// </summary>
        private FastPaletted2DVertexDirectX[] TriangulatePolyLinePatterned(PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, float[] values)
        {
            int pointAmount = points.Length;

            // The capacity is only a size hint. Example: 10 points with patternScale 2 reserve
            // 1000 vertices; the list grows past that if needed.
            System.Collections.Generic.List<FastPaletted2DVertexDirectX> triangles = new System.Collections.Generic.List<FastPaletted2DVertexDirectX>(pointAmount * patternScale * 50);
            // Starts null, so the first segment begins with no prior pattern state.
            PatternStatus pStatus = null;

            if (separateLines)
            {
                PointFloat last1, last2, lastCap1, lastCap2;

                // Separated mode pairs the points (2j, 2j + 1) and reads their values at the same
                // indices; the out points are not used afterwards.
                for (int j = 0; j < pointAmount / 2; j++)
                {
                    // calc and set lines
                    FastPaletted2DVertexDirectX[] line = CalculateLineTriangles(points[j * 2], points[j * 2 + 1], width, linePattern, patternScale, values[j * 2], values[j * 2 + 1], ref pStatus
                        , out last1, out last2, out lastCap1, out lastCap2);
                    // Segments are appended in order, so the result follows the input order.
                    triangles.AddRange(line);
                }
            }
            else
            {
                // actCap1/actCap2 hold the saved out points from the previous segment. Their
                // initial defaults are never read, because pStatus is null on the first pass and
                // cornerDrawn is false.
                PointFloat actCap1 = new PointFloat();
                PointFloat actCap2 = new PointFloat();
                for (int j = 0; j < pointAmount - 1; j++)
                {
                    PointFloat p1 = points[j];
                    PointFloat p2 = points[j + 1];

                    PointFloat last1, last2, actCap1_, actCap2_;
                    // Read before the call, because the call updates pStatus; this captures the
                    // state left by the previous segment.
                    bool cornerDrawn = pStatus != null && pStatus.bSlotDrawn;
                    // In this branch the first two out points are this segment's
                    // actCap1_/actCap2_, and the last two are saved as last1/last2 for the next
                    // segment's corner.
                    FastPaletted2DVertexDirectX[] line = CalculateLineTriangles(p1, p2, width, linePattern, patternScale, values[j], values[j + 1], ref pStatus
                        , out actCap1_, out actCap2_, out last1, out last2);
                    if (line.Length > 0)
                        triangles.AddRange(line);

                    // Corners are filled only in connected mode, and only when the pattern was
                    // drawing at the end of the previous segment.
                    if (cornerDrawn)
                    {
                        PointFloat p;
                        // A corner is added only when LineIntersection reports an intersection.
                        // Its point p becomes the shared apex of both fill triangles.
                        if (LineIntersection(actCap1_, actCap2_, actCap1, actCap2, out p))
                        {
                            FastPaletted2DVertexDirectX[] cap = new FastPaletted2DVertexDirectX[3];

                            // Every corner vertex takes values[j], the value of the shared point
                            // between the two segments.
                            cap[0].X = p.X;
                            cap[0].Y = p.Y;
                            cap[0].Value = cap[1].Value = cap[2].Value = values[j];
                            cap[1].X = actCap1.X;
                            cap[1].Y = actCap1.Y;
                            cap[2].X = actCap1_.X;
                            cap[2].Y = actCap1_.Y;

                            triangles.AddRange(cap);

                            // The second triangle reuses the same array with only its outer points
                            // changed; it is added after the first AddRange.
                            cap[1].X = actCap2.X;
                            cap[1].Y = actCap2.Y;
                            cap[2].X = actCap2_.X;
                            cap[2].Y = actCap2_.Y;

                            triangles.AddRange(cap);
                        }
                    }
                    // Saves this segment's trailing out points for the corner test on the next
                    // pass.
                    actCap1 = last1;
                    actCap2 = last2;
                }
            }

            // Returns all vertices as one flat triangle list: three consecutive entries per
            // triangle.
            return triangles.ToArray();
        }

    }
}
