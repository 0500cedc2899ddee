/*
 * Turns polylines into flat triangle lists, two triangles per segment quad plus extra geometry at
 * the joints, for the engine's paletted-value and per-vertex-colour 2D vertex types. A dash
 * splitter cuts one segment into drawn pieces and keeps the pattern position in a PatternStatus
 * between calls, so consecutive segments of one polyline should be passed in order with the same
 * status object. The rounded triangulator adds a circle fan of radius half the width at joints,
 * while the two mitered triangulators fill each interior joint with two wedge triangles. All three
 * triangulators compute the next segment's edge offsets one step ahead and reuse them in the next
 * iteration. The legend helper maps a requested pattern to a pattern scale and delegates to
 * MakeLineDrawData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using SharpDX;

namespace ElvaRo.RenderingEngine9
{
	internal partial class RenderingEngine9 : RenderingEngineBase
	{
        #region Line Triangulation
        /// <summary>
        /// Cuts the segment p1→p2 into pieces along a repeating table of slot lengths, drawn or
        /// skipped according to state.bSlotDrawn, and returns six vertices (two triangles) per
        /// drawn piece, the first triangle carrying value1 and the second value2. Solid and any
        /// pattern not listed below give an empty array and leave an existing state unchanged. The
        /// out parameters return the outer corners of the first and last drawn pieces.
        /// </summary>
        private FastPaletted2DVertexDirectX[] CalculateLineTriangles(PointFloat p1, PointFloat p2, float width, LinePattern linePattern, int patternScale, float value1, float value2, ref PatternStatus state, out PointFloat firstL1, out PointFloat firstR1, out PointFloat lastL1, out PointFloat lastR1)
        {
            // A null state starts the pattern from a new PatternStatus; passing the same object
            // back with the next segment continues the dash sequence across the joint instead of
            // restarting it.
            if (state == null)
                state = new PatternStatus();
            // All four corners default to the zero point and stay there when nothing is drawn,
            // e.g. for an unpatterned line or a segment that lies entirely in a gap.
            firstL1 = new PointFloat();
            firstR1 = new PointFloat();
            lastL1 = new PointFloat();
            lastR1 = new PointFloat();
            List<FastPaletted2DVertexDirectX> results = new List<FastPaletted2DVertexDirectX>();

            //Pattern setup
            int[] pattern = null;

            // Slot lengths scale with patternScale, e.g. Dash with patternScale 2 gives two slots
            // of 32 each. Every table has an even length, so with bSlotDrawn flipping once per
            // slot the same slot indices stay drawn on each repeat.
            if (linePattern == LinePattern.Dash)//Dash
                pattern = new int[] { patternScale * 16, patternScale * 16 };
            else if (linePattern == LinePattern.DashDot)//DashDot
                pattern = new int[] { patternScale * 12, patternScale * 10, patternScale * 2, patternScale * 10 };
            else if (linePattern == LinePattern.Dot)//Dot
                pattern = new int[] { patternScale * 4, patternScale * 4 };
            else if (linePattern == LinePattern.SmallDot)//SmallDot
                pattern = new int[] { patternScale, patternScale };

            if (pattern != null)
            {
                float width2 = width / 2f;

                // v becomes the unit direction after its length is taken, so slot lengths map
                // directly onto distances along the segment.
                float angle = CalcAngleOfLineVectorFloat(p1.X, p1.Y, p2.X, p2.Y);
                Vector2 v = new Vector2(p2.X - p1.X, p2.Y - p1.Y);
                float length = v.Length();
                v.Normalize();

                // Half-width offsets at angle minus and plus cfPI_Per2; added to a centre-line
                // point they give the two long edges of a piece. They are computed once because
                // every piece of this segment shares its direction.
                float xcosA = width2 * (float)Math.Cos(angle - cfPI_Per2);
                float ycosA = width2 * (float)Math.Sin(angle - cfPI_Per2);
                float xsinA = width2 * (float)Math.Cos(angle + cfPI_Per2);
                float ysinA = width2 * (float)Math.Sin(angle + cfPI_Per2);

                PointFloat l, r, nl, nr;
                float consumed = 0;
                bool loop = true;
                // Example with slots [16, 16], a fresh state and a 40-unit segment: steps end at
                // 16 and 32, the third would reach 48, so it is clipped at p2 and 8 units of that
                // slot are recorded as covered; the next segment then starts with a step of 16 - 8
                // = 8.
                while (consumed < length)
                {
                    float nextPatternLength = pattern[state.iPatternSlotIndex];
                    // Only the part of the current slot not yet covered by the previous segment is
                    // consumed; the carried amount applies to the first step only and is cleared
                    // right after.
                    float actualConsumeLength = nextPatternLength - state.fProcessedPatternLength;
                    state.fProcessedPatternLength = 0;
                    consumed += actualConsumeLength;

                    PointFloat start = p1;
                    PointFloat end;
                    // The slot ends before p2, so the step stops at the slot boundary; otherwise
                    // the step is clipped at p2.
                    if (consumed < length)//movement doesn't complete this slot
                    {
                        // p1 is moved to each step's end further down, so adding
                        // actualConsumeLength to it lands on the next slot boundary.
                        end.X = p1.X + actualConsumeLength * v.X;
                        end.Y = p1.Y + actualConsumeLength * v.Y;
                    }
                    else//movement completes exactly this slot or more
                    {
                        end.X = p2.X;
                        end.Y = p2.Y;
                        loop = false;
                        // Stores how much of the current slot is covered: slot length minus the
                        // overshoot past p2. If the segment ends exactly on a slot boundary this
                        // is the full slot length, and the next call begins with a zero-length
                        // step for that slot before moving on.
                        state.fProcessedPatternLength = nextPatternLength - (consumed - length);
                    }
                    // Drawn slot: l and nr lie on the angle-minus side at the piece's start and
                    // end, r and nl on the angle-plus side, and the piece becomes triangles (l,
                    // nr, r) and (nr, nl, r).
                    if (state.bSlotDrawn)
                    {
                        l.X = start.X + xcosA;
                        l.Y = start.Y + ycosA;
                        nr.X = end.X + xcosA;
                        nr.Y = end.Y + ycosA;

                        r.X = start.X + xsinA;
                        r.Y = start.Y + ysinA;
                        nl.X = end.X + xsinA;
                        nl.Y = end.Y + ysinA;

                        // The first drawn piece sets firstL1/firstR1 and each drawn piece overwrites
                        // lastL1/lastR1, so the caller gets the start edges of the first and the end
                        // edges of the last drawn piece on this segment.
                        if (results.Count == 0)
                        {
                            firstL1 = l;
                            firstR1 = r;
                        }
                        lastL1 = nr;
                        lastR1 = nl;
                        
                        //First Triangle L,R,NR
                        results.Add(new FastPaletted2DVertexDirectX(l.X, l.Y, value1));
                        results.Add(new FastPaletted2DVertexDirectX(nr.X, nr.Y, value1));
                        results.Add(new FastPaletted2DVertexDirectX(r.X, r.Y, value1));

                        //Second Triangle NR,NL,R
                        results.Add(new FastPaletted2DVertexDirectX(nr.X, nr.Y, value2));
                        results.Add(new FastPaletted2DVertexDirectX(nl.X, nl.Y, value2));
                        results.Add(new FastPaletted2DVertexDirectX(r.X, r.Y, value2));
                    }
                    else
                    {
                        nr.X = end.X + xcosA;
                        nr.Y = end.Y + ycosA;
                        r.X = start.X + xsinA;
                        r.Y = start.Y + ysinA;
                        nl.X = end.X + xsinA;
                        nl.Y = end.Y + ysinA;
                    }

                    // Moves the start for the next step; p1 is a by-value struct parameter, so the
                    // caller's point is not changed.
                    p1 = end;

                    // On the clipped final step the slot index and drawn flag stay as they are, so
                    // the next call resumes inside the same slot; otherwise both advance, with the
                    // index wrapping to 0 after the last entry.
                    if (loop)
                    {
                        state.bSlotDrawn = !state.bSlotDrawn;
                        state.iPatternSlotIndex++;
                        if (pattern.Length <= state.iPatternSlotIndex)
                            state.iPatternSlotIndex = 0;
                    }
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Triangulates a polyline as a thick line with round joints: two triangles per segment,
        /// with values taken from the values array at each end point, and a fan of circleCount
        /// triangles around segment end points. Interior points always get a fan, the final point
        /// only when the line is closed or allowEndJoint is set, and the first point only with
        /// forceBeginJoint. Returns null for fewer than two points.
        /// </summary>
        private FastPaletted2DVertexDirectX[] TriangulatePolyLineRounded(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering lineJointMitering, bool allowEndJoint, bool forceBeginJoint, float[] values)
        {
            bool withoutJoints = false;

            int v = polyLinePoints.Length;
            float w = width / 2;
            if (v < 2)
                return null;

            // Fan resolution grows with the square root of the width: width 2 gives 4 + 2*2 = 8
            // triangles per fan, width 8 gives 4 + 2*4 = 12.
            int circleCount = 4 + 2 * (int)(Math.Sqrt(width + width));

            #region Create circle points
            // Unit vector from which every circle point is built.
            Vector2 v2 = new Vector2(1, 0);

            Matrix circleT = Matrix.Scaling(w, w, 0);
            Matrix rotT = Matrix.Identity;

            Vector2[] circlePoints = new Vector2[circleCount];
            for (int i = 0; i < circleCount; i++)
            {
                circlePoints[i] = v2;
                // Point i is (1, 0) rotated by i*2π/circleCount and scaled to radius w; rotT lags
                // one step behind i, so point 0 uses the identity and lies at (w, 0).
                circlePoints[i] = Vector2.TransformCoordinate(circlePoints[i], (rotT * circleT));
                rotT = Matrix.RotationZ((i + 1) * 2 * (float)Math.PI / circleCount);
            }
            #endregion

            #region Calculate count of triangles
            int _w = v - 1;

            // count is in triangles: two per segment plus one fan per interior point. Example: 3
            // points at width 8 give 2*2 + 1*12 = 16 triangles, i.e. 48 vertices.
            int count = _w * 2 + (_w - 1) * circleCount;

            // An end joint, or a closed line whose first and last points coincide, adds a fan at
            // the final point, so every segment then has one.
            if (allowEndJoint || (polyLinePoints[0].X == polyLinePoints[v - 1].X && polyLinePoints[0].Y == polyLinePoints[v - 1].Y))
                count = _w * 2 + _w * circleCount;

            // Room for the optional starting fan at the first point.
            if (forceBeginJoint)
                count += circleCount;

            if (withoutJoints)
            {
                count += circleCount;
                if (_w == 1)
                    count += circleCount;
            }

            // Three vertices per triangle; this is an upper bound, since the loop may stop early
            // and the array is trimmed at the end.
            int triangleCount = count * 3;

            FastPaletted2DVertexDirectX[] vertices = new FastPaletted2DVertexDirectX[triangleCount];
            #endregion

            #region coordinates

            PointFloat p1_R = new PointFloat();
            PointFloat p2_R = new PointFloat();
            PointFloat c1_R = new PointFloat();
            PointFloat c2_R = new PointFloat();

            PointFloat c1_L = new PointFloat();
            PointFloat c2_L = new PointFloat();

            PointFloat prevP1 = new PointFloat();
            PointFloat prevP2 = new PointFloat();
            PointFloat prevC1_R = new PointFloat();
            PointFloat prevC2_R = new PointFloat();
            PointFloat prevC1_L = new PointFloat();
            PointFloat prevC2_L = new PointFloat();
            #endregion

            float chi1 = 0;
            float chi2 = 0;

            bool reverse = false;

            int index = 0;

            int _v = polyLinePoints.Length - 1;
            // Same first-equals-last test as in the count; it decides whether the last segment
            // still gets an end fan.
            bool looped = polyLinePoints[0].X == (polyLinePoints[_v].X) && polyLinePoints[0].Y == (polyLinePoints[_v].Y);

            PointFloat cLine = new PointFloat();
            // Index of the last segment, where reverse becomes true.
            int rev = _w - 1;

            if (withoutJoints)
                reverse = true;

            int valCount = values.Length;
            for (int m = 0; m < _w; m++)
            {
                bool calculate;

                if (!withoutJoints)
                {
                    // Geometry is computed directly only for the first segment; each later segment
                    // takes the copy prepared by the look-ahead of the previous iteration.
                    calculate = m == 0;
                    cLine = polyLinePoints[m];
                    reverse = m == rev;
                }
                else
                {
                    reverse = !reverse;
                    calculate = true;
                }

                // values needs one entry per point; if it is shorter, the loop stops before the
                // segment whose end value is missing, and the result is trimmed to what was
                // written.
                if (valCount <= m + 1)
                    break;

                if (calculate)
                {
                    p1_R = polyLinePoints[m];
                    p2_R = polyLinePoints[m + 1];

                    // Optional start fan around the first point, written before the first
                    // segment's quad.
                    if (forceBeginJoint)
                    {
                        for (int i = 0; i < circleCount; i++)
                        {
                            vertices[index].X = p1_R.X;
                            vertices[index].Y = p1_R.Y;
                            vertices[index].Value = values[m + 1];
                            index++;
                            vertices[index].X = p1_R.X + circlePoints[i].X;
                            vertices[index].Y = p1_R.Y + circlePoints[i].Y;
                            vertices[index].Value = values[m + 1];
                            index++;

                            int indexOfNext = i + 1;
                            // The last fan triangle closes the circle back to point 0.
                            if (i == circleCount - 1)
                                indexOfNext = 0;

                            vertices[index].X = p1_R.X + circlePoints[indexOfNext].X;
                            vertices[index].Y = p1_R.Y + circlePoints[indexOfNext].Y;
                            vertices[index].Value = values[m + 1];
                            index++;
                        }
                    }

                    // For a zero-length segment the previous angle is kept (0 at the start), and
                    // its quad has zero area.
                    if (p1_R.X != p2_R.X || p1_R.Y != p2_R.Y)
                    {
                        float deltaX = p2_R.X - p1_R.X;
                        float deltaY = p2_R.Y - p1_R.Y;
                        chi1 = (float)Math.Atan2(deltaY, deltaX);
                    }

                    //cosinus and sinus

                    float cosinus = w * (float)Math.Sin(chi1);
                    // (cosinus, sinus) = (w·sin χ, −w·cos χ) is the segment direction turned by
                    // −90° and scaled to w; e.g. χ = 0, pointing along +X, gives (0, −w).
                    float sinus = -w * (float)Math.Cos(chi1);

                    // _R corners are the point plus that offset and _L corners the point minus it,
                    // so the two long edges lie w to either side of the centre line.
                    c1_R.X = p1_R.X + cosinus;
                    c1_R.Y = p1_R.Y + sinus;
                    c2_R.X = p2_R.X + cosinus;
                    c2_R.Y = p2_R.Y + sinus;

                    c1_L.X = p1_R.X - cosinus;
                    c1_L.Y = p1_R.Y - sinus;
                    c2_L.X = p2_R.X - cosinus;
                    c2_L.Y = p2_R.Y - sinus;
                }
                else
                {
                    // This reuses the geometry precomputed in the previous iteration for this
                    // segment, which saves a second Atan2 and sine/cosine evaluation.
                    chi1 = chi2;
                    p1_R = prevP1;
                    p2_R = prevP2;
                    c1_R = prevC1_R;
                    c2_R = prevC2_R;
                    c1_L = prevC1_L;
                    c2_L = prevC2_L;
                }

                // Look-ahead: prepares the next segment's points and edge corners for the next
                // iteration; skipped on the last segment, where point m + 2 does not exist.
                if (!reverse && m < _w - 1)
                {
                    prevP1 = p2_R;
                    prevP2 = polyLinePoints[m + 2];

                    // A zero-length next segment keeps the last chi2 (0 initially) rather than
                    // this segment's chi1.
                    if (prevP1.X != prevP2.X || prevP1.Y != prevP2.Y)
                    {
                        float deltaX = prevP2.X - prevP1.X;
                        float deltaY = prevP2.Y - prevP1.Y;
                        chi2 = (float)Math.Atan2(deltaY, deltaX);
                    }

                    //cosinus and sinus

                    float cosinus = w * (float)Math.Sin(chi2);
                    float sinus = -w * (float)Math.Cos(chi2);

                    prevC1_R.X = prevP1.X + cosinus;
                    prevC1_R.Y = prevP1.Y + sinus;
                    prevC2_R.X = prevP2.X + cosinus;
                    prevC2_R.Y = prevP2.Y + sinus;

                    prevC1_L.X = prevP1.X - cosinus;
                    prevC1_L.Y = prevP1.Y - sinus;
                    prevC2_L.X = prevP2.X - cosinus;
                    prevC2_L.Y = prevP2.Y - sinus;
                }
               
                //Triangle 1
                vertices[index].X = c1_R.X;
                vertices[index].Y = c1_R.Y;
                // Start corners take values[m] and end corners values[m + 1], so the value varies
                // along the segment; the two triangles together cover the quad c1_R, c2_R, c2_L,
                // c1_L.
                vertices[index].Value = values[m];
                index++;
                vertices[index].X = c2_L.X;
                vertices[index].Y = c2_L.Y;
                vertices[index].Value = values[m + 1];
                index++;
                vertices[index].X = c1_L.X;
                vertices[index].Y = c1_L.Y;
                vertices[index].Value = values[m];
                index++;

                //Triangle 2
                vertices[index].X = c1_R.X;
                vertices[index].Y = c1_R.Y;
                vertices[index].Value = values[m];
                index++;
                vertices[index].X = c2_R.X;
                vertices[index].Y = c2_R.Y;
                vertices[index].Value = values[m + 1];
                index++;
                vertices[index].X = c2_L.X;
                vertices[index].Y = c2_L.Y;
                vertices[index].Value = values[m + 1];
                index++;
                
                // Reduces to: not the last segment, or the line is closed, or allowEndJoint is
                // set, which matches the fans reserved in the count.
                if ((!reverse || !(reverse && !looped)) || (reverse && allowEndJoint))
                {
                    //Add circle
                    for (int i = 0; i < circleCount; i++)
                    {
                        vertices[index].X = p2_R.X;
                        vertices[index].Y = p2_R.Y;
                        vertices[index].Value = values[m + 1];
                        index++;
                        // Each fan triangle is centre, circle point i and circle point i + 1, all
                        // offset to the segment's end point.
                        vertices[index].X = p2_R.X + circlePoints[i].X;
                        vertices[index].Y = p2_R.Y + circlePoints[i].Y;
                        vertices[index].Value = values[m + 1];
                        index++;

                        int indexOfNext = i + 1;
                        if (i == circleCount - 1)
                            indexOfNext = 0;

                        vertices[index].X = p2_R.X + circlePoints[indexOfNext].X;
                        vertices[index].Y = p2_R.Y + circlePoints[indexOfNext].Y;
                        vertices[index].Value = values[m + 1];
                        index++;
                    }                   
                }

                if (withoutJoints)
                    m++;
            }

            // Trims the array to the vertices actually written, which differs from the reserved
            // size when the values check ended the loop early.
            Array.Resize(ref vertices, index);
            return vertices;
        }

        /// <summary>
        /// Triangulates a polyline as a thick line with per-vertex colours: each segment becomes a
        /// quad of two triangles, and each interior joint gets two triangles linking the end
        /// corners of one segment to the start corners of the next. Colours blend from a segment's
        /// start point to its end point. Returns null for fewer than two points.
        /// </summary>
        private FastColored2DVertexDirectX[] TriangulatePolyLineMitered(PointFloat[] polyLinePoints, float width, int lineColor, int[] colors)
        {
            int v = polyLinePoints.Length;
            if (v < 2)
                return null;

            int argb = lineColor;

            // Without exactly one colour per point, every point takes lineColor and the line is
            // drawn in one colour.
            if (colors == null || (colors.Length != polyLinePoints.Length))
            {
                colors = new int[v];
                for (int i = 0; i < v; i++)
                {
                    colors[i] = argb;
                }
            }

            int _v = v - 1;

            // Six vertices per segment plus six per interior joint: e.g. 4 points give 3 segments
            // and 2 joints, (3 - 1) * 12 + 6 = 30 vertices, which the loop fills exactly.
            int globalVertexCount = (_v - 1) * 12 + 6;
            FastColored2DVertexDirectX[] vertices = new FastColored2DVertexDirectX[globalVertexCount];

            PointFloat prevC = new PointFloat();
            PointFloat c1 = new PointFloat();
            PointFloat c2 = new PointFloat();
            PointFloat c11 = new PointFloat();
            PointFloat c22 = new PointFloat();
            PointFloat c2_1 = new PointFloat();

            PointFloat p1 = new PointFloat();
            PointFloat p2 = new PointFloat();
            PointFloat _p1 = new PointFloat();
            PointFloat _p2 = new PointFloat();
            PointFloat _p22 = new PointFloat();
            PointFloat _p1_1 = new PointFloat();
            PointFloat _p22_1 = new PointFloat();
            PointFloat _p2_1 = new PointFloat();

            PointFloat tempUpperStart = new PointFloat();
            PointFloat tempUpperEnd = new PointFloat();
            PointFloat tempLowerStart = new PointFloat();
            PointFloat tempLowerEnd = new PointFloat();

            float chiPrev = 0;
            float chi = 0;
            float w_2 = width / 2;

            bool onLast = false;

            int index = 0;

            // Set when the previous iteration prepared a joint; its triangles are written at the
            // start of the following iteration, between the two segments' quads.
            bool loopTemp = false;

            int firstPColor = 0;
            int lastPColor = 0;
            PointFloat cLine = new PointFloat();

            for (int i = 0; i < _v; i++)
            {
                cLine = polyLinePoints[i];
                onLast = i == _v - 1;

                // Joint triangles (previous end corner +, next start corner +, joint point) and
                // (joint point, next start corner −, previous end corner −). On the outer side of
                // a bend they fill the gap between the quads, on the inner side they overlap them.
                // They use lastPColor before it advances below, i.e. the colour of the shared
                // point.
                if (loopTemp)
                {
                    vertices[index].X = tempUpperEnd.X;
                    vertices[index].Y = tempUpperEnd.Y;
                    vertices[index].Color = lastPColor;
                    index++;
                    vertices[index].X = tempUpperStart.X;
                    vertices[index].Y = tempUpperStart.Y;
                    vertices[index].Color = lastPColor;
                    index++;
                    vertices[index].X = _p22.X;
                    vertices[index].Y = _p22.Y;
                    vertices[index].Color = lastPColor;
                    index++;
                    vertices[index].X = _p22_1.X;
                    vertices[index].Y = _p22_1.Y;
                    vertices[index].Color = lastPColor;
                    index++;
                    vertices[index].X = tempLowerStart.X;
                    vertices[index].Y = tempLowerStart.Y;
                    vertices[index].Color = lastPColor;
                    index++;
                    vertices[index].X = tempLowerEnd.X;
                    vertices[index].Y = tempLowerEnd.Y;
                    vertices[index].Color = lastPColor;
                    index++;
                    loopTemp = false;
                }

                // The first segment is computed directly from the input points.
                if (i == 0)
                {
                    p1 = polyLinePoints[i];
                    p2 = polyLinePoints[i + 1];

                    firstPColor = colors[i];
                    lastPColor = colors[i + 1];

                    // A zero-length first segment keeps chiPrev at 0, giving offsets as for a
                    // segment along +X.
                    if (p1.X != p2.X || p1.Y != p2.Y)
                    {
                        float _x = p2.X - p1.X;
                        float _y = p2.Y - p1.Y;
                        chiPrev = (float)Math.Atan2(_y, _x);
                    }

                    //cosinus and sinus
                    float cosinus = w_2 * (float)Math.Sin(chiPrev);
                    float sinus = -w_2 * (float)Math.Cos(chiPrev);

                    // _p1/_p2 are start and end plus the offset, _p1_1/_p2_1 start and end minus
                    // it, each w_2 away from the centre line.
                    _p1.X = p1.X + cosinus;
                    _p1.Y = p1.Y + sinus;
                    _p2.X = p2.X + cosinus;
                    _p2.Y = p2.Y + sinus;

                    _p1_1.X = p1.X - cosinus;
                    _p1_1.Y = p1.Y - sinus;
                    _p2_1.X = p2.X - cosinus;
                    _p2_1.Y = p2.Y - sinus;
                }
                else
                {
                    // Later segments reuse the corners from the previous look-ahead, and the
                    // colours shift so this segment starts with the previous end colour.
                    chiPrev = chi;
                    p1 = prevC;
                    p2 = c2;
                    _p1 = c11;
                    _p2 = c22;
                    _p1_1 = c1;
                    _p2_1 = c2_1;
                    firstPColor = lastPColor;
                    lastPColor = colors[i + 1];
                }


                // Look-ahead for segment i + 1 and setup of the joint at point i + 1. It must
                // follow the reuse above, because it overwrites c2, c11, c22, c1 and c2_1, which
                // were just read there.
                if (!onLast)
                {
                    prevC = p2;
                    c2 = polyLinePoints[i + 2];

                    // A zero-length next segment keeps the previous chi.
                    if (prevC.X != c2.X || prevC.Y != c2.Y)
                    {
                        float _x = c2.X - prevC.X;
                        float _y = c2.Y - prevC.Y;
                        chi = (float)Math.Atan2(_y, _x);
                    }
                    //cosinus and sinus
                    float cosinus = w_2 * (float)Math.Sin(chi);
                    float sinus = -w_2 * (float)Math.Cos(chi);

                    c11.X = prevC.X + cosinus;
                    c11.Y = prevC.Y + sinus;
                    c22.X = c2.X + cosinus;
                    c22.Y = c2.Y + sinus;

                    c1.X = prevC.X - cosinus;
                    c1.Y = prevC.Y - sinus;
                    c2_1.X = c2.X - cosinus;
                    c2_1.Y = c2.Y - sinus;

                    // Joint corners: this segment's end corners and the next segment's start
                    // corners around the shared point p2, consumed at the top of the next
                    // iteration.
                    tempUpperEnd = _p2;
                    tempUpperStart = c11;
                    _p22 = p2;
                    _p22_1 = p2;
                    tempLowerStart = c1;
                    tempLowerEnd = _p2_1;
                    loopTemp = true;
                }


                // Segment quad as triangles (_p1, _p2_1, _p1_1) and (_p1, _p2, _p2_1); start
                // corners get firstPColor, end corners lastPColor.
                vertices[index].X = _p1.X;
                vertices[index].Y = _p1.Y;
                vertices[index].Color = firstPColor;
                index++;
                vertices[index].X = _p2_1.X;
                vertices[index].Y = _p2_1.Y;
                vertices[index].Color = lastPColor;
                index++;
                vertices[index].X = _p1_1.X;
                vertices[index].Y = _p1_1.Y;
                vertices[index].Color = firstPColor;
                index++;
                vertices[index].X = _p1.X;
                vertices[index].Y = _p1.Y;
                vertices[index].Color = firstPColor;
                index++;
                vertices[index].X = _p2.X;
                vertices[index].Y = _p2.Y;
                vertices[index].Color = lastPColor;
                index++;
                vertices[index].X = _p2_1.X;
                vertices[index].Y = _p2_1.Y;
                vertices[index].Color = lastPColor;
                index++;                
            }

            // No trim is needed, since the loop writes exactly globalVertexCount vertices.
            return vertices;
        }

        /// <summary>
        /// Same triangulation as the colour overload, but carrying one float value per point in the
        /// Value field. It has no fallback: null or a value array whose length differs from the
        /// point count returns null, as do fewer than two points.
        /// </summary>
        private FastPaletted2DVertexDirectX[] TriangulatePolyLineMitered(PointFloat[] polyLinePoints, float width, float[] value)
        {
            int v = polyLinePoints.Length;
            if (v < 2)
                return null;

            if (value == null || (value.Length != polyLinePoints.Length))
                return null;

            int _v = v - 1;
            // Same sizing: e.g. 3 points give (2 - 1) * 12 + 6 = 18 vertices, two quads and one
            // joint.
            int globalVertexCount = (_v - 1) * 12 + 6;
            FastPaletted2DVertexDirectX[] vertices = new FastPaletted2DVertexDirectX[globalVertexCount];

            PointFloat prevC = new PointFloat();
            PointFloat c1 = new PointFloat();
            PointFloat c2 = new PointFloat();
            PointFloat c11 = new PointFloat();
            PointFloat c22 = new PointFloat();
            PointFloat c2_1 = new PointFloat();

            PointFloat p1 = new PointFloat();
            PointFloat p2 = new PointFloat();
            PointFloat _p1 = new PointFloat();
            PointFloat _p2 = new PointFloat();
            PointFloat _p22 = new PointFloat();
            PointFloat _p1_1 = new PointFloat();
            PointFloat _p22_1 = new PointFloat();
            PointFloat _p2_1 = new PointFloat();

            PointFloat tempUpperStart = new PointFloat();
            PointFloat tempUpperEnd = new PointFloat();
            PointFloat tempLowerStart = new PointFloat();
            PointFloat tempLowerEnd = new PointFloat();

            float chiPrev = 0;
            float chi = 0;
            float w_2 = width / 2;

            bool onLast = false;

            int index = 0;

            bool loopTemp = false;

            float firstValue = 0;
            float lastValue = 0;
            PointFloat cLine = new PointFloat();
            for (int i = 0; i < _v; i++)
            {
                cLine = polyLinePoints[i];
                onLast = i == _v - 1;

                // Joint triangles for the point shared with the previous segment, written with
                // lastValue before it advances, i.e. that point's value.
                if (loopTemp)
                {
                    vertices[index].X = tempUpperEnd.X;
                    vertices[index].Y = tempUpperEnd.Y;
                    vertices[index].Value = lastValue;
                    index++;
                    vertices[index].X = tempUpperStart.X;
                    vertices[index].Y = tempUpperStart.Y;
                    vertices[index].Value = lastValue;
                    index++;
                    vertices[index].X = _p22.X;
                    vertices[index].Y = _p22.Y;
                    vertices[index].Value = lastValue;
                    index++;
                    vertices[index].X = _p22_1.X;
                    vertices[index].Y = _p22_1.Y;
                    vertices[index].Value = lastValue;
                    index++;
                    vertices[index].X = tempLowerStart.X;
                    vertices[index].Y = tempLowerStart.Y;
                    vertices[index].Value = lastValue;
                    index++;
                    vertices[index].X = tempLowerEnd.X;
                    vertices[index].Y = tempLowerEnd.Y;
                    vertices[index].Value = lastValue;
                    index++;
                    loopTemp = false;
                }

                if (i == 0)
                {
                    p1 = polyLinePoints[i];
                    p2 = polyLinePoints[i + 1];

                    firstValue = value[i];
                    lastValue = value[i + 1];

                    if (p1.X != p2.X || p1.Y != p2.Y)
                    {
                        float _x = p2.X - p1.X;
                        float _y = p2.Y - p1.Y;
                        chiPrev = (float)Math.Atan2(_y, _x);
                    }
                    //cosinus and sinus

                    float cosinus = w_2 * (float)Math.Sin(chiPrev);
                    float sinus = -w_2 * (float)Math.Cos(chiPrev);
                    _p1.X = p1.X + cosinus;
                    _p1.Y = p1.Y + sinus;
                    _p2.X = p2.X + cosinus;
                    _p2.Y = p2.Y + sinus;

                    _p1_1.X = p1.X - cosinus;
                    _p1_1.Y = p1.Y - sinus;
                    _p2_1.X = p2.X - cosinus;
                    _p2_1.Y = p2.Y - sinus;
                }
                else
                {
                    chiPrev = chi;
                    p1 = prevC;
                    p2 = c2;
                    _p1 = c11;
                    _p2 = c22;
                    _p1_1 = c1;
                    _p2_1 = c2_1;
                    // The previous end value becomes this segment's start value.
                    firstValue = lastValue;
                    lastValue = value[i + 1];
                }


                // Look-ahead; it must come after the reuse above because it overwrites the corner
                // points read there.
                if (!onLast)
                {
                    prevC = p2;
                    c2 = polyLinePoints[i + 2];
                    if (prevC.X != c2.X || prevC.Y != c2.Y)
                    {
                        float _x = c2.X - prevC.X;
                        float _y = c2.Y - prevC.Y;
                        chi = (float)Math.Atan2(_y, _x);
                    }

                    //cosinus and sinus
                    float cosinus = w_2 * (float)Math.Sin(chi);
                    float sinus = -w_2 * (float)Math.Cos(chi);

                    c11.X = prevC.X + cosinus;
                    c11.Y = prevC.Y + sinus;
                    c22.X = c2.X + cosinus;
                    c22.Y = c2.Y + sinus;

                    c1.X = prevC.X - cosinus;
                    c1.Y = prevC.Y - sinus;
                    c2_1.X = c2.X - cosinus;
                    c2_1.Y = c2.Y - sinus;

                    tempUpperEnd = _p2;
                    tempUpperStart = c11;
                    _p22 = p2;
                    _p22_1 = p2;
                    tempLowerStart = c1;
                    tempLowerEnd = _p2_1;
                    loopTemp = true;
                }


                vertices[index].X = _p1.X;
                vertices[index].Y = _p1.Y;
                vertices[index].Value = firstValue;
                index++;
                vertices[index].X = _p2_1.X;
                vertices[index].Y = _p2_1.Y;
                vertices[index].Value = lastValue;
                index++;
                vertices[index].X = _p1_1.X;
                vertices[index].Y = _p1_1.Y;
                vertices[index].Value = firstValue;
                index++;
                vertices[index].X = _p1.X;
                vertices[index].Y = _p1.Y;
                vertices[index].Value = firstValue;
                index++;
                vertices[index].X = _p2.X;
                vertices[index].Y = _p2.Y;
                vertices[index].Value = lastValue;
                index++;
                vertices[index].X = _p2_1.X;
                vertices[index].Y = _p2_1.Y;
                vertices[index].Value = lastValue;
                index++;
            }

            return vertices;
        }
        #endregion

        /// <summary>
        /// Builds draw data for a line shown in a legend icon by choosing a pattern scale from the
        /// requested pattern and passing the points on to MakeLineDrawData. Returns null for a null
        /// array or fewer than two points; otherwise returns whatever MakeLineDrawData stores in
        /// dd.
        /// </summary>
        public override ElvaRo.RenderingEngine.DrawData MakeLegendIconLineDrawData(int iconWidth, ElvaRo.RenderingDefinitions.PointFloat[] points, bool separateLines, float width, ElvaRo.RenderingDefinitions.LinePattern linePattern, ElvaRo.RenderingDefinitions.LineAntialias aa, int lineColor, ElvaRo.RenderingDefinitions.LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint)
        {
            if (points == null || points.Length < 2)
                return null;

            // The pattern passed on is SmallDot for every request; only pScale, set below, differs
            // between requested patterns.
            ElvaRo.RenderingDefinitions.LinePattern linePatternLocal = ElvaRo.RenderingDefinitions.LinePattern.SmallDot;
            int pScale = 0;
            // Solid scales with the icon at 2*iconWidth; Dot uses iconWidth/5 rounded, e.g. 16
            // gives 3.2 and so 3; Dash, DashDot and SmallDot use fixed scales; any other pattern
            // leaves 0.
            if (linePattern == ElvaRo.RenderingDefinitions.LinePattern.Solid)
                pScale = 2 * iconWidth;
            else if (linePattern == ElvaRo.RenderingDefinitions.LinePattern.Dash)
                pScale = 9;
            else if (linePattern == ElvaRo.RenderingDefinitions.LinePattern.Dot)
                pScale = (int)(Math.Round((double)iconWidth / 5));
            else if (linePattern == ElvaRo.RenderingDefinitions.LinePattern.SmallDot)
                pScale = 1;
            else if (linePattern == ElvaRo.RenderingDefinitions.LinePattern.DashDot)
                pScale = 8;

            ElvaRo.RenderingEngine.DrawData dd = null;

            // dd starts as null and is filled through the ref parameter; the line type passed is
            // Undefined.
            MakeLineDrawData(LineDrawDataType.Undefined, ref dd, points, separateLines, width, linePatternLocal, pScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint, false);

            return dd;
        }
    }
}
