/*
 * Turns polylines into flat triangle lists, three vertices per triangle, with each vertex carrying
 * a float Value or an integer group in Color. rbetr walks the points and asks rbets for the dash
 * pieces of each segment, passing one xtxvy state by ref so the dash phase and on/off run carry
 * across segment and pair boundaries; in polyline mode it also fills the corner between two
 * visible runs. rbetq builds a solid line with a fan of circle triangles at joints and optional
 * caps, and the two rbett overloads build solid strips whose corners are filled with two wedge
 * triangles. rbhnl is the public entry: it checks the points, picks a dash scale from the pattern
 * and size, and hands the work to rbqyq, which returns its output through a ref argument.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Collections.Generic;
using ElvaRo.EngineParameters.DX;
using System.Windows.Threading;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.D3DCompiler;

namespace ElvaRo
{
    partial class tavsu : RenderingEngineBase
    {
        /// <summary>
        /// Returns the triangles of a dashed line. With segmentPairs the points are taken as
        /// independent segments (0,1), (2,3) and so on, and an odd last point is dropped by the
        /// integer halving; otherwise they form one connected polyline. values is read at the same
        /// indices as points, so it needs at least as many entries as the points used. Output only
        /// comes from the dash patterns rbets knows; for any other pattern every segment yields an
        /// empty array.
        /// </summary>
        private tavsx[] rbetr(PointFloat[] points, bool segmentPairs, float width, tavvz pattern, int patternScale, tavwa style, float[] values)
        {
            int pointCount = points.Length;
            // The capacity is only a starting size for the list; it grows if the dash pieces need
            // more.
            List<tavsx> vertices = new List<tavsx>(pointCount * patternScale * 50);
            // One state object, created by rbets on its first call, is shared by every segment, so
            // a dash cut off at a segment end resumes in the next segment or pair instead of
            // restarting.
            xtxvy state = null;
            if (segmentPairs == true)
            {
                for (int i = 0; i < pointCount / 2; i++)
                {
                    PointFloat firstLeft, firstRight, lastLeft, lastRight;
                    // The edge outputs are not used in pair mode, so no corner fill is made
                    // between pairs.
                    tavsx[] pieces = rbets(points[i * 2], points[i * 2 + 1], width, pattern, patternScale, values[i * 2], values[i * 2 + 1], ref state, out firstLeft, out firstRight, out lastLeft, out lastRight);
                    vertices.AddRange(pieces);
                }
            }
            else
            {
                // Edge corners of the last drawn piece of the previous segment. They are only read
                // once cornerVisible is true, which cannot happen on the first segment because
                // state is still null then.
                PointFloat previousLeft = new PointFloat();
                PointFloat previousRight = new PointFloat();
                for (int i = 0; i < pointCount - 1; i++)
                {
                    PointFloat start = points[i];
                    PointFloat end = points[i + 1];
                    PointFloat lastLeft, lastRight, firstLeft, firstRight;
                    // Read before rbets moves the state on. rbets checks the same flag before
                    // emitting its first piece, so whenever this is true and the segment has
                    // length, firstLeft and firstRight have been set by that piece.
                    bool cornerVisible = state != null && state.rbevo;
                    tavsx[] pieces = rbets(start, end, width, pattern, patternScale, values[i], values[i + 1], ref state, out firstLeft, out firstRight, out lastLeft, out lastRight);
                    if (pieces.Length > 0)
                    {
                        vertices.AddRange(pieces);
                    }
                    PointFloat intersection;
                    // The two corner triangles are added only when the run in progress at the
                    // corner where this segment starts is visible and rbiei yields a crossing
                    // point. One triangle fans to the left edges and one to the right edges.
                    if (cornerVisible && RenderingEngineBase.rbiei(firstLeft, firstRight, previousLeft, previousRight, out intersection))
                    {
                        // joint[0] keeps the crossing point for both triangles, while joint[1] and
                        // joint[2] are rewritten after the left triangle is added, to form the
                        // right one. Only the position fields are set, so Value keeps the default
                        // the new array holds.
                        tavsx[] joint = new tavsx[3];
                        joint[0].rbejo = intersection.X;
                        joint[0].rbejp = intersection.Y;

                        joint[1].rbejo = previousLeft.X;
                        joint[1].rbejp = previousLeft.Y;

                        joint[2].rbejo = firstLeft.X;
                        joint[2].rbejp = firstLeft.Y;
                        vertices.AddRange(joint);
                        joint[1].rbejo = previousRight.X;
                        joint[1].rbejp = previousRight.Y;
                        joint[2].rbejo = firstRight.X;
                        joint[2].rbejp = firstRight.Y;
                        vertices.AddRange(joint);
                    }
                    // Saved after the corner test so the next segment's corner compares its first
                    // edges with this segment's last drawn piece.
                    previousLeft = lastLeft;
                    previousRight = lastRight;
                }
            }
            return vertices.ToArray();
        }
        /// <summary>
        /// Cuts the segment from start to end into dash pieces and returns two triangles for each
        /// piece of a drawn run. state holds the dash index (rbevn), how much of the current dash
        /// is already used (rbevp) and whether the current run is drawn (rbevo). The piece that
        /// reaches the segment end leaves rbevn and rbevo unchanged, so the next call finishes that
        /// dash. patternScale must be at least 1, or every step is zero and the loop never reaches
        /// the end.
        /// </summary>
        private tavsx[] rbets(PointFloat start, PointFloat end, float width, tavvz pattern, int patternScale, float startValue, float endValue, ref xtxvy state, out PointFloat firstLeft, out PointFloat firstRight, out PointFloat lastLeft, out PointFloat lastRight)
        {
            if (state == null)
            {
                state = new xtxvy();
            }
            firstLeft = new PointFloat();
            firstRight = new PointFloat();
            lastLeft = new PointFloat();
            lastRight = new PointFloat();
            List<tavsx> vertices = new List<tavsx>();
            int[] dashes = null;
            // Each table lists run lengths in order, scaled by patternScale; for example rbgtm
            // with patternScale 8 gives runs of 96, 80, 16 and 80. Any other pattern leaves dashes
            // null and an empty array is returned.
            if (pattern == tavvz.rbgtl)
            {
                dashes = new int[] { patternScale * 16, patternScale * 16 };
            }
            else if (pattern == tavvz.rbgtm)
            {
                dashes = new int[] { patternScale * 12, patternScale * 10, patternScale * 2, patternScale * 10 };
            }
            else if (pattern == tavvz.rbgtj)
            {
                dashes = new int[] { patternScale * 4, patternScale * 4 };
            }
            else if (pattern == tavvz.rbgto)
            {
                dashes = new int[] { patternScale, patternScale };
            }
            if (dashes != null)
            {
                float halfWidth = width / 2;
                float angle = RenderingEngineBase.rbidw(start.X, start.Y, end.X, end.Y);
                Vector2 direction = new Vector2(end.X - start.X, end.Y - start.Y);
                float length = direction.Length();
                direction.Normalize();
                // The side offsets are halfWidth along rbidw's angle turned by cfPI_Per2 each way,
                // and stay the same for every piece of the segment.
                float leftX = halfWidth * (float)Math.Cos(angle - cfPI_Per2);
                float leftY = halfWidth * (float)Math.Sin(angle - cfPI_Per2);
                float rightX = halfWidth * (float)Math.Cos(angle + cfPI_Per2);
                float rightY = halfWidth * (float)Math.Sin(angle + cfPI_Per2);
                // travelled is the distance covered from the segment start; continues turns false
                // once a piece reaches end.
                float travelled = 0;
                bool continues = true;
                // A zero-length segment skips the loop, returns no vertices and leaves the state
                // as it was.
                while (travelled < length)
                {
                    // Worked example with dashes {4, 4}, rbevp 0 and a segment of length 10: steps
                    // of 4 end at 4 and 8; the third step would reach 12, so that piece is cut at
                    // 10 and rbevp becomes 4 - 2 = 2. The next segment then starts with a step of
                    // 4 - 2 = 2 to finish the same dash.
                    float dashLength = dashes[state.rbevn];
                    float step = dashLength - state.rbevp;
                    // The carried part applies only to the first piece of this call, so it is
                    // cleared once used.
                    state.rbevp = 0;
                    travelled = travelled + step;
                    PointFloat pieceStart = start;
                    PointFloat pieceEnd;
                    if (travelled < length)
                    {
                        // start has already been moved to the previous piece's end, so step is
                        // measured from there.
                        pieceEnd.X = start.X + step * direction.X;
                        pieceEnd.Y = start.Y + step * direction.Y;
                    }
                    else
                    {
                        pieceEnd.X = end.X;
                        pieceEnd.Y = end.Y;
                        continues = false;
                        // Total length of this dash used so far, the carried part plus the part
                        // used here; the next call subtracts it from the same dash length.
                        state.rbevp = dashLength - (travelled - length);
                    }
                    PointFloat leftStart = new PointFloat();
                    PointFloat rightStart = new PointFloat();
                    PointFloat leftEnd = new PointFloat();
                    PointFloat rightEnd = new PointFloat();
                    // Vertices are emitted only while the run is a drawn one; a gap piece just
                    // moves start on.
                    if (state.rbevo)
                    {
                        leftStart.X = pieceStart.X + leftX;
                        leftStart.Y = pieceStart.Y + leftY;
                        leftEnd.X = pieceEnd.X + leftX;
                        leftEnd.Y = pieceEnd.Y + leftY;
                        rightStart.X = pieceStart.X + rightX;
                        rightStart.Y = pieceStart.Y + rightY;
                        rightEnd.X = pieceEnd.X + rightX;
                        rightEnd.Y = pieceEnd.Y + rightY;
                        // The first outputs take the piece that opens the segment, and every
                        // drawn piece overwrites the last outputs, so after the loop those
                        // describe the last drawn piece of the segment. When no piece is drawn,
                        // they stay at the origin.
                        if (travelled == step)
                        {
                            firstLeft = leftStart;
                            firstRight = rightStart;
                        }
                        lastLeft = leftEnd;
                        lastRight = rightEnd;

                        // The piece's quad is split into (leftStart, leftEnd, rightStart) and
                        // (leftEnd, rightEnd, rightStart). Every vertex of the first triangle
                        // takes startValue and every vertex of the second endValue, so values
                        // follow the segment ends and are not spread along the dash.
                        vertices.Add(new tavsx(leftStart.X, leftStart.Y, startValue));
                        vertices.Add(new tavsx(leftEnd.X, leftEnd.Y, startValue));
                        vertices.Add(new tavsx(rightStart.X, rightStart.Y, startValue));
                        vertices.Add(new tavsx(leftEnd.X, leftEnd.Y, endValue));
                        vertices.Add(new tavsx(rightEnd.X, rightEnd.Y, endValue));
                        vertices.Add(new tavsx(rightStart.X, rightStart.Y, endValue));
                    }
                    else
                    {
                        leftEnd.X = pieceEnd.X + leftX;
                        leftEnd.Y = pieceEnd.Y + leftY;
                        rightStart.X = pieceStart.X + rightX;
                        rightStart.Y = pieceStart.Y + rightY;
                        rightEnd.X = pieceEnd.X + rightX;
                        rightEnd.Y = pieceEnd.Y + rightY;
                    }
                    // The next piece begins where this one ended.
                    start = pieceEnd;
                    // Only a piece that ended inside the segment completes its dash, so only then
                    // does the run flip between drawn and gap and the index move to the next dash,
                    // wrapping to 0 after the last.
                    if (continues)
                    {
                        state.rbevo = !state.rbevo;
                        state.rbevn = state.rbevn + 1;
                        if (dashes.Length <= state.rbevn)
                        {
                            state.rbevn = 0;
                        }
                    }
                }
            }
            return vertices.ToArray();
        }
        /// <summary>
        /// Builds a solid line as triangles: two per segment, a fan of sectorcount triangles
        /// forming a disc of radius width/2 at each inner joint, one at the last point when endCap
        /// is set or the line is closed, and one at the first point when startCap is set. Vertex
        /// values come from values at the point indices; the loop stops early when values has fewer
        /// entries than points. Returns null for fewer than two points.
        /// </summary>
        private tavsx[] rbetq(PointFloat[] points, float width, tavvz pattern, int patternScale, tavwa style, tavwd lineOptions, bool endCap, bool startCap, float[] values)
        {
            int count = points.Length;
            float radius = width / 2;
            if (count < 2)
            {
                return null;
            }
            // Wider lines get more sectors: width 8 gives 4 + 2 * (int)sqrt(16) = 12, and width 1
            // gives 4 + 2 * 1 = 6.
            int sectorcount = 4 + 2 * (int)Math.Sqrt((width + width));
            Vector2 vec2 = new Vector2(1, 0);
            SharpDX.Matrix mat1 = SharpDX.Matrix.Scaling(radius, radius, 0);
            SharpDX.Matrix mat2 = SharpDX.Matrix.Identity;
            // sectorvecs[i] is (radius, 0) turned by i * 2π / sectorcount; mat2 for the next index
            // is set after use, so entry 0 uses the identity. With 12 sectors and radius 4, entry
            // 3 is about (0, 4).
            Vector2[] sectorvecs = new Vector2[sectorcount];
            for (int i = 0; i < sectorcount; i++)
            {
                sectorvecs[i] = vec2;
                sectorvecs[i] = Vector2.TransformCoordinate(sectorvecs[i], mat2 * mat1);
                mat2 = SharpDX.Matrix.RotationZ((i + 1) * 2 * 3.1415927f / sectorcount);
            }
            int linecount = count - 1;
            // Two triangles per segment and one fan per inner joint, plus a fan at the last point
            // for endCap or a closed line and one at the first point for startCap. Example: 4 open
            // points, 12 sectors, no caps gives 3 * 2 + 2 * 12 = 30 triangles, 90 vertices.
            int trianglecount = linecount * 2 + (linecount - 1) * sectorcount;
            if (endCap == true || (points[0].X == points[linecount].X && points[0].Y == points[linecount].Y))
            {
                trianglecount = linecount * 2 + (linecount) * sectorcount;
            }
            if (startCap == true)
            {
                trianglecount += sectorcount;
            }
            tavsx[] vertices = new tavsx[trianglecount * 3];
            PointFloat p31 = new PointFloat();
            PointFloat p32 = new PointFloat();
            PointFloat p33 = new PointFloat();
            PointFloat p34 = new PointFloat();
            PointFloat p35 = new PointFloat();
            PointFloat p36 = new PointFloat();
            PointFloat p37 = new PointFloat();
            PointFloat p38 = new PointFloat();
            PointFloat p39 = new PointFloat();
            PointFloat p41 = new PointFloat();

            PointFloat p42 = new PointFloat();
            PointFloat p43 = new PointFloat();
            float angle = 0;
            float beginangle = 0;
            bool bdraw = false;
            int ivert = 0;
            int lastpoint = points.Length - 1;
            // Closed means the first and last points are exactly equal as floats.
            bool isclosed = points[0].X == points[lastpoint].X && points[0].Y == points[lastpoint].Y;
            int maxline = linecount - 1;
            int valcount = values.Length;
            // Each line after the first reuses the corners worked out for it in the previous pass
            // (p34 to p39), so every segment's corners are computed once.
            for (int i = 0; i < linecount; i++)
            {
                bool bnewpieces = i == 0;
                bdraw = i == maxline;
                // values must reach index i + 1; if it is shorter, drawing stops here and the
                // unwritten vertex slots are cut off by the resize at the end.
                if (valcount <= i + 1)
                {
                    break;
                }
                if (bnewpieces == true)
                {
                    p31 = points[i];
                    p41 = points[i + 1];
                    // The start cap fan is centred on the first point and takes values[1], the
                    // value at the first segment's end.
                    if (startCap == true)
                    {
                        for (int k = 0; k < sectorcount; k++)
                        {
                            vertices[ivert].rbejo = p31.X;
                            vertices[ivert].rbejp = p31.Y;
                            vertices[ivert].Value = values[i + 1];
                            ivert++;

                            vertices[ivert].rbejo = p31.X + sectorvecs[k].X;
                            vertices[ivert].rbejp = p31.Y + sectorvecs[k].Y;
                            vertices[ivert].Value = values[i + 1];
                            ivert++;

                            // k2 wraps to 0 so the last fan triangle closes the circle back to
                            // sector 0.
                            int k2 = k + 1;
                            if (k == sectorcount - 1)
                            {
                                k2 = 0;
                            }
                            vertices[ivert].rbejo = p31.X + sectorvecs[k2].X;
                            vertices[ivert].rbejp = p31.Y + sectorvecs[k2].Y;
                            vertices[ivert].Value = values[i + 1];
                            ivert++;
                        }
                    }
                    // A zero-length segment keeps the previous angle, 0 for the first segment, so
                    // its side offsets are still defined.
                    if (p31.X != p41.X || p31.Y != p41.Y)
                    {
                        float lx = p41.X - p31.X;
                        angle = (float)Math.Atan2(p41.Y - p31.Y, lx);
                    }

                    float angle2 = angle;
                    // These are radius*sin(a) and -radius*cos(a), an offset
                    // perpendicular to the direction (cos a, sin a). Example: a = π/2 with radius
                    // 4 gives about (4.0, 0.0).
                    float sin_noise1 = (radius * (float)Math.Sin(angle2));
                    float cos_noise1 = -(radius * (float)Math.Cos(angle2));


                    // p32 and p42 are the start and end on one side, p33 and p43 on the other.
                    p32.X = p31.X + sin_noise1;
                    p32.Y = p31.Y + cos_noise1;

                    p42.X = p41.X + sin_noise1;
                    p42.Y = p41.Y + cos_noise1;

                    p33.X = p31.X - sin_noise1;
                    p33.Y = p31.Y - cos_noise1;

                    p43.X = p41.X - sin_noise1;
                    p43.Y = p41.Y - cos_noise1;

                }
                else
                {
                    // Takes the corners prepared in the previous pass: p35 to p38 is the line, p36
                    // and p39 one side, p37 and p34 the other.
                    angle = beginangle;
                    p31 = p35;
                    p41 = p38;
                    p32 = p36;
                    p42 = p39;
                    p33 = p37;
                    p43 = p34;
                }
                // Prepares the next line's corners while the current line is not the last; bdraw
                // already says that, so both tests agree.
                if (bdraw == false && i < linecount - 1)
                {
                    p35 = p41;
                    p38 = points[i + 2];
                    if (p35.X != p38.X || p35.Y != p38.Y)
                    {
                        float lx = p38.X - p35.X;
                        beginangle = (float)Math.Atan2(p38.Y - p35.Y, lx);
                    }
                    float angle2 = beginangle;
                    float sin_noise1 = (radius * (float)Math.Sin(angle2));
                    float cos_noise1 = -(radius * (float)Math.Cos(angle2));

                    p36.X = p35.X + sin_noise1;
                    p36.Y = p35.Y + cos_noise1;

                    p39.X = p38.X + sin_noise1;
                    p39.Y = p38.Y + cos_noise1;

                    p37.X = p35.X - sin_noise1;
                    p37.Y = p35.Y - cos_noise1;

                    p34.X = p38.X - sin_noise1;
                    p34.Y = p38.Y - cos_noise1;
                }


                // The segment quad is split into (p32, p43, p33) and (p32, p42, p43); start
                // vertices take values[i] and end vertices values[i + 1].
                vertices[ivert].rbejo = p32.X;
                vertices[ivert].rbejp = p32.Y;
                vertices[ivert].Value = values[i];
                ivert++;

                vertices[ivert].rbejo = p43.X;
                vertices[ivert].rbejp = p43.Y;
                vertices[ivert].Value = values[i + 1];
                ivert++;

                vertices[ivert].rbejo = p33.X;
                vertices[ivert].rbejp = p33.Y;
                vertices[ivert].Value = values[i];
                ivert++;

                vertices[ivert].rbejo = p32.X;
                vertices[ivert].rbejp = p32.Y;
                vertices[ivert].Value = values[i];
                ivert++;

                vertices[ivert].rbejo = p42.X;
                vertices[ivert].rbejp = p42.Y;
                vertices[ivert].Value = values[i + 1];
                ivert++;

                vertices[ivert].rbejo = p43.X;
                vertices[ivert].rbejp = p43.Y;
                vertices[ivert].Value = values[i + 1];
                ivert++;

                // A joint disc at the segment end is drawn for every inner point, and at the last
                // point only for a closed line or endCap, matching the count used to size the
                // array.
                if (bdraw == false || (bdraw == true && isclosed == true) || (bdraw == true && endCap == true))
                {
                    for (int k = 0; k < sectorcount; k++)
                    {
                        vertices[ivert].rbejo = p41.X;
                        vertices[ivert].rbejp = p41.Y;
                        vertices[ivert].Value = values[i + 1];
                        ivert++;


                        vertices[ivert].rbejo = p41.X + sectorvecs[k].X;
                        vertices[ivert].rbejp = p41.Y + sectorvecs[k].Y;
                        vertices[ivert].Value = values[i + 1];
                        ivert++;

                        int k2 = k + 1;
                        if (k == sectorcount - 1)
                        {
                            k2 = 0;
                        }

                        vertices[ivert].rbejo = p41.X + sectorvecs[k2].X;
                        vertices[ivert].rbejp = p41.Y + sectorvecs[k2].Y;
                        vertices[ivert].Value = values[i + 1];
                        ivert++;
                    }
                }
            }
            // Trims the slots left unwritten when values ran short.
            System.Array.Resize(ref vertices, ivert);
            return vertices;
        }
        /// <summary>
        /// Builds a solid strip along the polyline: six vertices per segment and six more at each
        /// inner corner, tagging each vertex with a group number in Color. Returns null for fewer
        /// than two points.
        /// </summary>
        private tavsw[] rbett(PointFloat[] points, float width, int segmentGroup, int[] upGroups)
        {
            int pointCount = points.Length;
            // if (pointCount is less than 2)
            if (pointCount < 2)
            {
                return null;
            }
            int group = segmentGroup;

            // if (number of up group values does not match number of points)
            if (upGroups == null || upGroups.Length != points.Length)
            {
                // reset up group values
                upGroups = new int[pointCount];
                // for (int i = 0; i is less than number of points; increase i by 1)
                for (int i = 0; i < pointCount; i++)
                {
                    // up group value at index i = segment group
                    upGroups[i] = group;
                }

            }
            int lineCount = pointCount - 1;
            // Six vertices per segment plus six per inner corner; for 3 points that is 18, written
            // as first segment, corner, second segment.
            tavsw[] wireRectangleTriangles = new tavsw[(lineCount - 1) * 12 + 6];
            PointFloat startPoint = new PointFloat();
            PointFloat startUp = new PointFloat();
            PointFloat startDown = new PointFloat();
            PointFloat endPoint = new PointFloat();
            PointFloat endUp = new PointFloat();
            PointFloat endDown = new PointFloat();
            PointFloat nextStart = new PointFloat();
            PointFloat nextStartUp = new PointFloat();
            PointFloat nextStartDown = new PointFloat();
            PointFloat nextEnd = new PointFloat();
            PointFloat nextEndUp = new PointFloat();
            PointFloat nextEndDown = new PointFloat();
            PointFloat joint0 = new PointFloat();
            PointFloat joint1 = new PointFloat();
            PointFloat joint2 = new PointFloat();
            PointFloat joint3 = new PointFloat();
            PointFloat joint4 = new PointFloat();
            PointFloat joint5 = new PointFloat();

            float angle = 0;
            float nextAngle = 0;
            float halfWidth = width / 2;
            float offsetX, offsetY;
            int vertexIndex = 0;
            bool hasJoint = false;
            int startGroup = 0; int endGroup = 0;
            // Output per pass is the corner found in the previous pass, then this segment's two
            // triangles (startUp, endDown, startDown) and (startUp, endUp, endDown), with start
            // vertices in startGroup and end vertices in endGroup.
            for (int i = 0; i < lineCount; i++)
            {
                bool isLast = i == lineCount - 1;
                // Corner vertices are written at the top of the next pass, before endGroup moves
                // on, so they all take the group of the corner point itself, upGroups[i].
                if (hasJoint == true)
                {
                    //0
                    wireRectangleTriangles[vertexIndex].rbejo = joint0.X;
                    wireRectangleTriangles[vertexIndex].rbejp = joint0.Y;
                    wireRectangleTriangles[vertexIndex].Color = endGroup;
                    vertexIndex++;
                    //1 
                    wireRectangleTriangles[vertexIndex].rbejo = joint1.X;
                    wireRectangleTriangles[vertexIndex].rbejp = joint1.Y;
                    wireRectangleTriangles[vertexIndex].Color = endGroup;
                    vertexIndex++;
                    //2
                    wireRectangleTriangles[vertexIndex].rbejo = joint2.X;
                    wireRectangleTriangles[vertexIndex].rbejp = joint2.Y;
                    wireRectangleTriangles[vertexIndex].Color = endGroup;
                    vertexIndex++;
                    //3
                    wireRectangleTriangles[vertexIndex].rbejo = joint3.X;
                    wireRectangleTriangles[vertexIndex].rbejp = joint3.Y;
                    wireRectangleTriangles[vertexIndex].Color = endGroup;
                    vertexIndex++;
                    //4
                    wireRectangleTriangles[vertexIndex].rbejo = joint4.X;
                    wireRectangleTriangles[vertexIndex].rbejp = joint4.Y;
                    wireRectangleTriangles[vertexIndex].Color = endGroup;
                    vertexIndex++;
                    //5                                     
                    wireRectangleTriangles[vertexIndex].rbejo = joint5.X;
                    wireRectangleTriangles[vertexIndex].rbejp = joint5.Y;
                    wireRectangleTriangles[vertexIndex].Color = endGroup;
                    vertexIndex++;

                    hasJoint = false;
                }


                // Only the first segment is computed here; later ones come from the next* values
                // saved in the previous pass.
                if (i == 0)
                {
                    startPoint = points[i];
                    endPoint = points[i + 1];
                    startGroup = upGroups[i];
                    endGroup = upGroups[i + 1];

                    // Equal points keep the previous angle, 0 for the first segment.
                    if (startPoint.X != endPoint.X || startPoint.Y != endPoint.Y)
                    {
                        float dx = endPoint.X - startPoint.X;
                        angle = (float)Math.Atan2(endPoint.Y - startPoint.Y, dx);
                    }

                    // This uses the same sin/cos offset as the tube builder; at angle 0
                    // the up side lies at (0, -halfWidth).
                    offsetX = halfWidth * (float)Math.Sin(angle);
                    offsetY = -halfWidth * (float)Math.Cos(angle);


                    startUp.X = startPoint.X + offsetX;
                    startUp.Y = startPoint.Y + offsetY;

                    endUp.X = endPoint.X + offsetX;
                    endUp.Y = endPoint.Y + offsetY;

                    startDown.X = startPoint.X - offsetX;
                    startDown.Y = startPoint.Y - offsetY;
                    endDown.X = endPoint.X - offsetX;
                    endDown.Y = endPoint.Y - offsetY;
                }
                else
                {
                    angle = nextAngle;
                    startPoint = nextStart;
                    endPoint = nextEnd;
                    startUp = nextStartUp;
                    endUp = nextEndUp;
                    startDown = nextStartDown;
                    endDown = nextEndDown;

                    // The old end group becomes the start group, so groups carry forward point by
                    // point.
                    startGroup = endGroup;
                    endGroup = upGroups[i + 1];
                }

                if (isLast == false)
                {
                    nextStart = endPoint;
                    nextEnd = points[i + 2];
                    if (nextStart.X != nextEnd.X || nextStart.Y != nextEnd.Y)
                    {
                        float dx = nextEnd.X - nextStart.X;
                        nextAngle = (float)Math.Atan2(nextEnd.Y - nextStart.Y, dx);
                    }
                    offsetX = halfWidth * (float)Math.Sin(nextAngle);
                    offsetY = -halfWidth * (float)Math.Cos(nextAngle);

                    nextStartUp.X = nextStart.X + offsetX;
                    nextStartUp.Y = nextStart.Y + offsetY;

                    nextEndUp.X = nextEnd.X + offsetX;
                    nextEndUp.Y = nextEnd.Y + offsetY;

                    nextStartDown.X = nextStart.X - offsetX;
                    nextStartDown.Y = nextStart.Y - offsetY;

                    nextEndDown.X = nextEnd.X - offsetX;
                    nextEndDown.Y = nextEnd.Y - offsetY;

                    // Corner fill: (endUp, nextStartUp, endPoint) on one side and (endPoint,
                    // nextStartDown, endDown) on the other. On the side outside the turn it fills
                    // the wedge between the two segments' edges; on the inside it lies over the
                    // strips.
                    joint0 = endUp;
                    joint1 = nextStartUp;
                    joint2 = endPoint;
                    joint3 = endPoint;
                    joint4 = nextStartDown;
                    joint5 = endDown;
                    hasJoint = true;

                }

                //0
                wireRectangleTriangles[vertexIndex].rbejo = startUp.X;
                wireRectangleTriangles[vertexIndex].rbejp = startUp.Y;
                wireRectangleTriangles[vertexIndex].Color = startGroup;
                vertexIndex++;

                //1
                wireRectangleTriangles[vertexIndex].rbejo = endDown.X;
                wireRectangleTriangles[vertexIndex].rbejp = endDown.Y;
                wireRectangleTriangles[vertexIndex].Color = endGroup;
                vertexIndex++;

                //2
                wireRectangleTriangles[vertexIndex].rbejo = startDown.X;
                wireRectangleTriangles[vertexIndex].rbejp = startDown.Y;
                wireRectangleTriangles[vertexIndex].Color = startGroup;
                vertexIndex++;

                //3
                wireRectangleTriangles[vertexIndex].rbejo = startUp.X;
                wireRectangleTriangles[vertexIndex].rbejp = startUp.Y;
                wireRectangleTriangles[vertexIndex].Color = startGroup;
                vertexIndex++;

                //4
                wireRectangleTriangles[vertexIndex].rbejo = endUp.X;
                wireRectangleTriangles[vertexIndex].rbejp = endUp.Y;
                wireRectangleTriangles[vertexIndex].Color = endGroup;
                vertexIndex++;

                //5
                wireRectangleTriangles[vertexIndex].rbejo = endDown.X;
                wireRectangleTriangles[vertexIndex].rbejp = endDown.Y;
                wireRectangleTriangles[vertexIndex].Color = endGroup;
                vertexIndex++;


            }

            return wireRectangleTriangles;
        }
        /// <summary>
        /// Same strip and corner layout as the group overload, but each vertex carries a float
        /// Value taken from values at its point. values must have exactly one entry per point;
        /// otherwise null is returned rather than filling defaults.
        /// </summary>
        private tavsx[] rbett(PointFloat[] points, float width, float[] values)
        {
            int pointCount = points.Length;
            if (pointCount < 2)
            {
                return null;
            }
            if (values == null || values.Length != points.Length)
            {
                return null;
            }
            int lineCount = pointCount - 1;
            tavsx[] triangles = new tavsx[(lineCount - 1) * 12 + 6];
            PointFloat startPoint = new PointFloat();
            PointFloat startUp = new PointFloat();
            PointFloat startDown = new PointFloat();
            PointFloat endPoint = new PointFloat();
            PointFloat endUp = new PointFloat();
            PointFloat endDown = new PointFloat();
            PointFloat nextStart = new PointFloat();
            PointFloat nextStartUp = new PointFloat();
            PointFloat nextStartDown = new PointFloat();
            PointFloat nextEnd = new PointFloat();
            PointFloat nextEndUp = new PointFloat();
            PointFloat nextEndDown = new PointFloat();
            PointFloat joint0 = new PointFloat();
            PointFloat joint1 = new PointFloat();
            PointFloat joint2 = new PointFloat();
            PointFloat joint3 = new PointFloat();
            PointFloat joint4 = new PointFloat();
            PointFloat joint5 = new PointFloat();

            float angle = 0;
            float nextAngle = 0;
            float halfWidth = width / 2;
            float offsetX, offsetY;
            int vertexIndex = 0;
            bool hasJoint = false;
            float startValue = 0; float endValue = 0;
            for (int i = 0; i < lineCount; i++)
            {
                bool isLast = i == lineCount - 1;
                // Corner vertices take endValue before it moves on, which is the value at the
                // corner point, values[i].
                if (hasJoint == true)
                {
                    //0
                    triangles[vertexIndex].rbejo = joint0.X;
                    triangles[vertexIndex].rbejp = joint0.Y;
                    triangles[vertexIndex].Value = endValue;
                    vertexIndex++;

                    //1
                    triangles[vertexIndex].rbejo = joint1.X;
                    triangles[vertexIndex].rbejp = joint1.Y;
                    triangles[vertexIndex].Value = endValue;
                    vertexIndex++;

                    //2
                    triangles[vertexIndex].rbejo = joint2.X;
                    triangles[vertexIndex].rbejp = joint2.Y;
                    triangles[vertexIndex].Value = endValue;
                    vertexIndex++;

                    //3
                    triangles[vertexIndex].rbejo = joint3.X;
                    triangles[vertexIndex].rbejp = joint3.Y;
                    triangles[vertexIndex].Value = endValue;
                    vertexIndex++;

                    //4
                    triangles[vertexIndex].rbejo = joint4.X;
                    triangles[vertexIndex].rbejp = joint4.Y;
                    triangles[vertexIndex].Value = endValue;
                    vertexIndex++;

                    //5
                    triangles[vertexIndex].rbejo = joint5.X;
                    triangles[vertexIndex].rbejp = joint5.Y;
                    triangles[vertexIndex].Value = endValue;
                    vertexIndex++;

                    hasJoint = false;
                }


                if (i == 0)
                {
                    startPoint = points[i];
                    endPoint = points[i + 1];
                    startValue = values[i];
                    endValue = values[i + 1];

                    if (startPoint.X != endPoint.X || startPoint.Y != endPoint.Y)
                    {
                        float dx = endPoint.X - startPoint.X;
                        angle = (float)Math.Atan2(endPoint.Y - startPoint.Y, dx);
                    }


                    // Example: angle π/2 with halfWidth 2 gives an offset of about (2, 0), so up
                    // lies at +x and down at -x.
                    offsetX = halfWidth * (float)Math.Sin(angle);
                    offsetY = -halfWidth * (float)Math.Cos(angle);


                    startUp.X = startPoint.X + offsetX;
                    startUp.Y = startPoint.Y + offsetY;

                    endUp.X = endPoint.X + offsetX;
                    endUp.Y = endPoint.Y + offsetY;

                    startDown.X = startPoint.X - offsetX;
                    startDown.Y = startPoint.Y - offsetY;
                    endDown.X = endPoint.X - offsetX;
                    endDown.Y = endPoint.Y - offsetY;
                }
                else
                {
                    angle = nextAngle;
                    startPoint = nextStart;
                    endPoint = nextEnd;
                    startUp = nextStartUp;
                    endUp = nextEndUp;
                    startDown = nextStartDown;
                    endDown = nextEndDown;

                    // The old end value becomes the start value, so values carry forward point by
                    // point.
                    startValue = endValue;
                    endValue = values[i + 1];
                }

                if (isLast == false)
                {
                    nextStart = endPoint;
                    nextEnd = points[i + 2];
                    if (nextStart.X != nextEnd.X || nextStart.Y != nextEnd.Y)
                    {
                        float dx = nextEnd.X - nextStart.X;
                        nextAngle = (float)Math.Atan2(nextEnd.Y - nextStart.Y, dx);
                    }
                    offsetX = halfWidth * (float)Math.Sin(nextAngle);
                    offsetY = -halfWidth * (float)Math.Cos(nextAngle);

                    nextStartUp.X = nextStart.X + offsetX;
                    nextStartUp.Y = nextStart.Y + offsetY;

                    nextEndUp.X = nextEnd.X + offsetX;
                    nextEndUp.Y = nextEnd.Y + offsetY;

                    nextStartDown.X = nextStart.X - offsetX;
                    nextStartDown.Y = nextStart.Y - offsetY;

                    nextEndDown.X = nextEnd.X - offsetX;
                    nextEndDown.Y = nextEnd.Y - offsetY;

                    joint0 = endUp;
                    joint1 = nextStartUp;
                    joint2 = endPoint;
                    joint3 = endPoint;
                    joint4 = nextStartDown;
                    joint5 = endDown;

                    hasJoint = true;

                }

                //0
                triangles[vertexIndex].rbejo = startUp.X;
                triangles[vertexIndex].rbejp = startUp.Y;
                triangles[vertexIndex].Value = startValue;
                vertexIndex++;

                //1
                triangles[vertexIndex].rbejo = endDown.X;
                triangles[vertexIndex].rbejp = endDown.Y;
                triangles[vertexIndex].Value = endValue;
                vertexIndex++;

                //2
                triangles[vertexIndex].rbejo = startDown.X;
                triangles[vertexIndex].rbejp = startDown.Y;
                triangles[vertexIndex].Value = startValue;
                vertexIndex++;

                //3
                triangles[vertexIndex].rbejo = startUp.X;
                triangles[vertexIndex].rbejp = startUp.Y;
                triangles[vertexIndex].Value = startValue;
                vertexIndex++;

                //4
                triangles[vertexIndex].rbejo = endUp.X;
                triangles[vertexIndex].rbejp = endUp.Y;
                triangles[vertexIndex].Value = endValue;
                vertexIndex++;

                //5
                triangles[vertexIndex].rbejo = endDown.X;
                triangles[vertexIndex].rbejp = endDown.Y;
                triangles[vertexIndex].Value = endValue;
                vertexIndex++;


            }

            return triangles;
        }
        /// <summary>
        /// Public entry for a styled line: returns null when points is null or has fewer than two
        /// entries. Otherwise it picks patternScale from pattern and size and passes the points,
        /// width, style, color and cap options on to rbqyq, returning what rbqyq places in result.
        /// </summary>
        public override tawbn rbhnl(int size, PointFloat[] points, bool segmentPairs, float width, tavvz pattern, tavwa style, int color, tavwd lineOptions, bool endCap, bool startCap)
        {
            if (points == null || points.Length < 2)
            {
                return null;
            }
            // The pattern argument only chooses the scale; drawPattern, which stays rbgto, is what
            // rbqyq receives.
            tavvz drawPattern = tavvz.rbgto;
            int patternScale = 0;

            // Only the listed patterns set a scale; any other pattern leaves it at 0, which is
            // raised to 1 below.
            if (pattern == tavvz.rbgsl)
            {
                // rbgsl grows with size, so size 3 gives 6; rbgtl, rbgto and rbgtm use fixed
                // scales.
                patternScale = 2 * size;
            }
            else if (pattern == tavvz.rbgtl)
            {
                patternScale = 9;
            }
            else if (pattern == tavvz.rbgtj)
            {
                // Example: size 12 gives round(2.4) = 2; sizes 0 to 2 give 0, raised to 1 below.
                patternScale = (int)Math.Round((double)size / 5);
            }
            else if (pattern == tavvz.rbgto)
            {
                patternScale = 1;
            }
            else if (pattern == tavvz.rbgtm)
            {
                patternScale = 8;
            }
            // A scale of 0 gives zero-length dash runs, and rbets would never get along the line.
            if (patternScale < 1)
            {
                patternScale = 1;
            }
            tawbn result = null;
            // result starts as null and stays null unless rbqyq sets it through the ref argument.
            rbqyq(tavwn.rbgun, ref result, points, segmentPairs, width, drawPattern, patternScale, style, color, lineOptions, endCap, startCap, false);

            return result;
        }
    }
}
