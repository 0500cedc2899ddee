/*
 * Builds CPU-side triangle lists for thick 2D lines. Each segment becomes two triangles spanning
 * its corner points, and the rounded variants add a disc fan of arcPointsCount triangles at chosen
 * end points. The polyline methods walk the points in order. They compute the first segment's
 * corners from its points, and every later segment's corners one pass ahead, so the joint between
 * the two can be emitted. Separated modes treat the points as independent pairs (0,1), (2,3) and
 * so on, and a trailing odd point is ignored. Outputs are flat arrays of three vertices per
 * triangle, each carrying a packed int colour or a float value. Fewer than two points give null.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System;
using System.Linq;

#pragma warning disable IDE0060
#pragma warning disable IDE1006
#pragma warning disable IDE0044

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region polyline triangulation with joints
        /// <summary>
        /// Triangulates each point pair (0,1), (2,3) and so on as its own segment. Each pair gets a
        /// disc fan around its first point and two body triangles; the final pair also gets a disc
        /// at its second point. Each vertex takes the colour of the end point it belongs to, so
        /// colours blend along a segment. The returned array is filled exactly: arcPointsCount + 2
        /// triangles per pair, plus the closing disc.
        /// </summary>
        private Vector2ColorInt[] TriangulateThickLineRoundedSeparated(PointFloat[] linePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, int[] colors)
        {
            int len = linePoints.Length;
            int cFallbackColor = lineColor;
            // A null or wrongly sized colour array is replaced by one holding lineColor for every
            // point, so colors[i * 2 + 1] is always in range. This replacement happens before the
            // point-count check, so it also runs when null is returned.
            if (colors == null || colors.Length != len)
            {
                //force colors
                colors = new int[len];
                for (int i = 0; i < len; i++)
                {
                    colors[i] = cFallbackColor;
                }
            }
            // Half the width is both the disc radius and the distance of each body edge from the
            // segment.
            float radius = width / 2;

            // Fewer than two points cannot form a pair.
            if (len < 2)
                return null;

            //calculate amount of points that represent arc
            int arcPointsCount = 4 + 2 * (int)Math.Sqrt(width + width);

            //prepare short-arc radius vector
            SharpDX.Vector2 rVector = new SharpDX.Vector2(1, 0);
            // arcPointsCount grows with the square root of twice the width, so wider lines get
            // smoother discs: width 8 gives 4 + 2 * 4 = 12 points, and width 2 gives 4 + 2 * 2 =
            // 8. The loop fills arc with that many offsets of length radius, evenly spaced around
            // a full circle, starting at (radius, 0).
            SharpDX.Matrix smTmp = SharpDX.Matrix.Scaling(radius, radius, 0);
            SharpDX.Matrix rmTmp = SharpDX.Matrix.Identity;
            SharpDX.Vector2[] arc = new SharpDX.Vector2[arcPointsCount];
            for (int i = 0; i < arcPointsCount; i++)
            {
                arc[i] = rVector;
                arc[i] = SharpDX.Vector2.TransformCoordinate(arc[i], rmTmp * smTmp);
                // The rotation is prepared for the next pass, which is why arc[0] is only scaled,
                // through the identity matrix.
                rmTmp = SharpDX.Matrix.RotationZ(((i + 1) * 2 * (float)Math.PI) / arcPointsCount);
            }

            // This counts triangles, not vertices. Each of the len / 2 pairs adds two body
            // triangles and one disc, and one more disc closes the last pair. For example, len = 4
            // and arcPointsCount = 12 give 2 * 2 + 3 * 12 = 40 triangles.
            int verticesCount = (len / 2) * 2 + ((len / 2) + 1) * arcPointsCount;

            // There are three vertices per triangle, so the 40-triangle example needs 120 entries,
            // and every one of them is written.
            int indicesCount = verticesCount * 3;

            Vector2ColorInt[] vertices = new Vector2ColorInt[indicesCount];

            // These corner variables are overwritten for every pair. The "Center" pair lies on the
            // side opposite the "Bottom" pair.
            PointFloat leftCurrBottom = new PointFloat(), leftCurrTop = new PointFloat(), rightCurrBottom = new PointFloat(), rightCurrTop = new PointFloat(), lcCenter = new PointFloat(), rcCenter = new PointFloat();
            //compute second corner point
            float angleCurr = 0;
            // curIndex is the next free vertex slot. Each write advances it by one, so three
            // writes make one triangle.
            int curIndex = 0, curColorLeft = 0, curColorRight = 0;

            //setup augmenting goals
            int triangleConnEnd = len / 2 - 1;
            // Integer division drops a trailing odd point; len = 5 draws pairs (0,1) and (2,3)
            // only.
            for (int i = 0; i < len / 2; i++)
            {
                leftCurrTop = linePoints[i * 2];
                rightCurrTop = linePoints[i * 2 + 1];
                // A pair reads its own two colour entries, so the colour array lines up one-to-one
                // with linePoints.
                curColorLeft = colors[i * 2];
                curColorRight = colors[i * 2 + 1];

                //create joint
                for (int l = 0; l < arcPointsCount; l++)
                {
                    // Disc fan: each triangle joins the centre point to two neighbouring arc
                    // offsets.
                    vertices[curIndex].X = leftCurrTop.X;
                    vertices[curIndex].Y = leftCurrTop.Y;
                    vertices[curIndex++].Color = curColorLeft;

                    vertices[curIndex].X = leftCurrTop.X + arc[l].X;
                    vertices[curIndex].Y = leftCurrTop.Y + arc[l].Y;
                    vertices[curIndex++].Color = curColorLeft;

                    // next wraps to 0 on the last step, so the final triangle closes the circle
                    // back to arc[0].
                    int next = l + 1;
                    if (l == arcPointsCount - 1)
                        next = 0;

                    vertices[curIndex].X = leftCurrTop.X + arc[next].X;
                    vertices[curIndex].Y = leftCurrTop.Y + arc[next].Y;
                    vertices[curIndex++].Color = curColorLeft;
                }

                //compute second corner point
                if (leftCurrTop.X == rightCurrTop.X && leftCurrTop.Y == rightCurrTop.Y)
                {

                }
                else
                {
                    // When the pair's two points coincide they give no direction, so angleCurr
                    // keeps the previous pair's angle (0 for the first pair).
                    angleCurr = CalcAngleOfLineVectorFloat(leftCurrTop.X, leftCurrTop.Y, rightCurrTop.X, rightCurrTop.Y);
                }
                float vecXTmp, vecYTmp;
                // Two offsets of length radius are taken, at angleCurr - cfPI_Per2 and angleCurr +
                // cfPI_Per2. The first moves both end points to the Bottom corners, and the second
                // moves them to lcCenter and rcCenter on the other side.
                vecXTmp = radius * (float)Math.Cos(angleCurr - cfPI_Per2);
                vecYTmp = radius * (float)Math.Sin(angleCurr - cfPI_Per2);
                leftCurrBottom.X = leftCurrTop.X + vecXTmp;
                leftCurrBottom.Y = leftCurrTop.Y + vecYTmp;
                rightCurrBottom.X = rightCurrTop.X + vecXTmp;
                rightCurrBottom.Y = rightCurrTop.Y + vecYTmp;
                vecXTmp = radius * (float)Math.Cos(angleCurr + cfPI_Per2);
                vecYTmp = radius * (float)Math.Sin(angleCurr + cfPI_Per2);
                lcCenter.X = leftCurrTop.X + vecXTmp;
                lcCenter.Y = leftCurrTop.Y + vecYTmp;
                rcCenter.X = rightCurrTop.X + vecXTmp;
                rcCenter.Y = rightCurrTop.Y + vecYTmp;

                // This triangle and the next cover the four corners leftCurrBottom,
                // rightCurrBottom, rcCenter and lcCenter, which bound the body. Left corners carry
                // the left colour and right corners the right colour.
                vertices[curIndex].X = leftCurrBottom.X;
                vertices[curIndex].Y = leftCurrBottom.Y;
                vertices[curIndex++].Color = curColorLeft;
                vertices[curIndex].X = rcCenter.X;
                vertices[curIndex].Y = rcCenter.Y;
                vertices[curIndex++].Color = curColorRight;
                vertices[curIndex].X = lcCenter.X;
                vertices[curIndex].Y = lcCenter.Y;
                vertices[curIndex++].Color = curColorLeft;

                //build body
                vertices[curIndex].X = leftCurrBottom.X;
                vertices[curIndex].Y = leftCurrBottom.Y;
                vertices[curIndex++].Color = curColorLeft;
                vertices[curIndex].X = rightCurrBottom.X;
                vertices[curIndex].Y = rightCurrBottom.Y;
                vertices[curIndex++].Color = curColorRight;
                vertices[curIndex].X = rcCenter.X;
                vertices[curIndex].Y = rcCenter.Y;
                vertices[curIndex++].Color = curColorRight;

                // Only the final pair gets a disc at its second point; earlier pairs end flat
                // there.
                if (i == len / 2 - 1)
                {
                    for (int l = 0; l < arcPointsCount; l++)
                    {
                        vertices[curIndex].X = rightCurrTop.X;
                        vertices[curIndex].Y = rightCurrTop.Y;
                        vertices[curIndex++].Color = curColorRight;

                        vertices[curIndex].X = rightCurrTop.X + arc[l].X;
                        vertices[curIndex].Y = rightCurrTop.Y + arc[l].Y;
                        vertices[curIndex++].Color = curColorRight;

                        int next = l + 1;
                        if (l == arcPointsCount - 1)
                            next = 0;

                        vertices[curIndex].X = rightCurrTop.X + arc[next].X;
                        vertices[curIndex].Y = rightCurrTop.Y + arc[next].Y;
                        vertices[curIndex++].Color = curColorRight;
                    }
                }
            }

            return vertices;
        }
        /// <summary>
        /// Writes two triangles per point pair (0,1), (2,3) and so on, with no discs, into the
        /// caller's buffer. Corner points come from CalculateLineCornerPoints using the angle
        /// supplied for each pair. angles is indexed by pair, not by point, so it needs at least
        /// len / 2 entries.
        /// </summary>
        private void TriangulateSeparatedLinesNoJoints(ref Vector2ColorInt[] vertices, PointFloat[] lineEnds, float[] angles, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, int[] colors)
        {
            int len = lineEnds.Length;
            int cFallbackColor = lineColor;
            bool noColors = false;
            // A null colour array is only flagged, and every vertex then gets lineColor. A
            // non-null array of the wrong length is swapped for one filled with lineColor.
            if (colors == null)
            {
                noColors = true;
            }
            else if (colors.Length != lineEnds.Length)
            {
                //force colors
                colors = new int[len];
                for (int i = 0; i < len; i++)
                {
                    colors[i] = cFallbackColor;
                }
            }
            float radius = width / 2;

            // Fewer than two points set the caller's buffer to null instead of leaving it
            // unchanged.
            if (len < 2)
            {
                vertices = null;
                return;
            }
            int linesCount = len / 2;
            // This counts real vertices here, six per pair: len = 5 gives 2 pairs and 12 vertices,
            // and the fifth point is ignored.
            int verticesCount = linesCount * 6;

            // The caller's array is written in place when its length already matches. Otherwise a
            // new one is allocated and handed back through ref, so callers must use the ref value
            // afterwards.
            if (vertices == null || vertices.Length != verticesCount)
                vertices = new Vector2ColorInt[verticesCount];

            //prepare stuff
            PointFloat leftCurrBottom = new PointFloat(), leftCurrTop = new PointFloat(), rightCurrBottom = new PointFloat(),
                rightCurrTop = new PointFloat();

            // These keep lineColor for the whole call when noColors is set.
            int curColorLeft = cFallbackColor, curColorRight = cFallbackColor;
            int leftIndex = 0, rightIndex = 0;
            int curIndex = 0;

            for (int i = 0; i < linesCount; i++)
            {
                leftIndex = i * 2;
                rightIndex = leftIndex + 1;

                // The out corners for this pair replace the previous pair's corners; each pair's
                // corners depend only on its two points, angles[i] and radius.
                CalculateLineCornerPoints(angles[i], radius, lineEnds[leftIndex], lineEnds[rightIndex], out leftCurrBottom, out rightCurrBottom, out leftCurrTop,
                    out rightCurrTop);

                if (!noColors)
                {
                    curColorLeft = colors[leftIndex];
                    curColorRight = colors[rightIndex];
                }
                // Triangles (leftBottom, rightTop, rightBottom) and (leftBottom, leftTop,
                // rightTop) share the diagonal from leftCurrBottom to rightCurrTop, and together
                // they cover the quad.
                vertices[curIndex].X = leftCurrBottom.X;
                vertices[curIndex].Y = leftCurrBottom.Y;
                vertices[curIndex++].Color = curColorLeft;
                vertices[curIndex].X = rightCurrTop.X;
                vertices[curIndex].Y = rightCurrTop.Y;
                vertices[curIndex++].Color = curColorRight;
                vertices[curIndex].X = rightCurrBottom.X;
                vertices[curIndex].Y = rightCurrBottom.Y;
                vertices[curIndex++].Color = curColorLeft;

                //create
                vertices[curIndex].X = leftCurrBottom.X;
                vertices[curIndex].Y = leftCurrBottom.Y;
                vertices[curIndex++].Color = curColorLeft;
                vertices[curIndex].X = leftCurrTop.X;
                vertices[curIndex].Y = leftCurrTop.Y;
                vertices[curIndex++].Color = curColorRight;
                vertices[curIndex].X = rightCurrTop.X;
                vertices[curIndex].Y = rightCurrTop.Y;
                vertices[curIndex++].Color = curColorRight;
            }
        }
        #region line triangulation with rounded joints
        /// <summary>
        /// Triangulates a polyline, or its point pairs when separateLines is set, into two
        /// triangles per segment plus disc fans. In joined mode the first segment's corners come
        /// from its points, and each pass also computes the next segment's corners for the
        /// following pass. Every interior segment end gets a disc that rounds the bend. The last
        /// end, or every pair when separated, gets a disc only with allowEndJoint. forceBeginJoint
        /// adds a disc at the first point, or at each pair's first point when separated. The array
        /// is sized generously and trimmed to the vertices written.
        /// </summary>
        private Vector2ColorInt[] TriangulatePolyLineRounded(PointFloat[] polyLinePoints,
            bool separateLines, float width, LinePattern linePattern, int patternScale,
            LineAntialias aa, int lineColor, LineJointMitering lineJointMitering, bool allowEndJoint, bool forceBeginJoint, int[] colors)
        {
            int len = polyLinePoints.Length;
            int cFallbackColor = lineColor;
            // Every point needs a colour, so a null or wrongly sized array becomes lineColor for
            // every point.
            if (colors == null || colors.Length != polyLinePoints.Length)
            {
                //force colors
                colors = new int[len];
                for (int i = 0; i < len; i++)
                {
                    colors[i] = cFallbackColor;
                }
            }

            //calculate point offsets from zero vector aka radius
            float radius = width / 2;

            // Fewer than two points give no segment.
            if (len < 2)
            {
                return null;
            }
            //calculate amount of points that represent arc
            int arcPointsCount = 4 + 2 * (int)Math.Sqrt(width + width);

            //prepare short-arc radius vector
            SharpDX.Vector2 rVector = new SharpDX.Vector2(1, 0);
            // This builds the same circle of arcPointsCount offsets of length radius, starting at
            // (radius, 0), as TriangulateThickLineRoundedSeparated.
            SharpDX.Matrix smTmp = SharpDX.Matrix.Scaling(radius, radius, 0);
            SharpDX.Matrix rmTmp = SharpDX.Matrix.Identity;
            SharpDX.Vector2[] arc = new SharpDX.Vector2[arcPointsCount];
            for (int i = 0; i < arcPointsCount; i++)
            {
                arc[i] = rVector;
                arc[i] = SharpDX.Vector2.TransformCoordinate(arc[i], rmTmp * smTmp);
                rmTmp = SharpDX.Matrix.RotationZ(((i + 1) * 2 * (float)Math.PI) / arcPointsCount);
            }

            // Joined mode draws a segment between each pair of neighbouring points, so len points
            // give len - 1 segments.
            int linesCount = len - 1;
            int verticesCount;
            // These counts are triangles and act as upper bounds; the unused tail is cut off by
            // Array.Resize at the end. Separated mode reserves len triangles for the bodies, plus
            // one disc per pair for each enabled joint kind. Joined mode reserves two triangles
            // per segment and a disc per interior joint, one more end disc with allowEndJoint, and
            // one start disc with forceBeginJoint. For example, len = 4, arcPointsCount = 12 and
            // no flags give 6 + 2 * 12 = 30 triangles.
            if (separateLines)
            {
                verticesCount = len;
                if (allowEndJoint)
                    verticesCount += (len / 2) * arcPointsCount;
                if (forceBeginJoint)
                    verticesCount += (len / 2) * arcPointsCount;
            }
            else
            {
                verticesCount = (linesCount) * 2 + (linesCount - 1) * arcPointsCount;
                if (allowEndJoint)
                    verticesCount = (linesCount) * 2 + (linesCount) * arcPointsCount;
                if (forceBeginJoint)
                    verticesCount += arcPointsCount;
            }

            int indicesCount = verticesCount * 3;

            Vector2ColorInt[] vertices = new Vector2ColorInt[indicesCount];

            PointFloat lineStart = new PointFloat(), lineEnd = new PointFloat(), leftCurrBottom = new PointFloat(), leftCurrTop = new PointFloat(), rightCurrBottom = new PointFloat(), rightCurrTop = new PointFloat();
            PointFloat nextLineStart = new PointFloat(), nextLineEnd = new PointFloat(), leftNextBottom = new PointFloat(), leftNextTop = new PointFloat(), rightNextBottom = new PointFloat(), rightNextTop = new PointFloat();
            float angleCurr = 0, angleNext = 0;
            // shortLineForHalfUsed marks the segment being drawn as the last one, or every pair
            // when separated. It turns off lookahead and changes the end-disc decision.
            bool shortLineForHalfUsed = false;
            int triangleCounter = 0;

            //setup augmenting goals
            int triangleConnEnd = linesCount - 1;
            PointFloat lastP = new PointFloat();
            // closeLine is true when the first and last points are equal.
            bool closeLine = polyLinePoints[0].X == polyLinePoints[polyLinePoints.Length - 1].X && polyLinePoints[0].Y == polyLinePoints[polyLinePoints.Length - 1].Y;

            if (separateLines)
                shortLineForHalfUsed = true;
            int curAmountOfColors = colors.Length;
            // curColorLeft and curColorRight are the colours of the current segment's start and
            // end points.
            int curColorLeft = 0, curColorRight = 0;
            for (int i = 0; i < linesCount; i++)
            {
                // cornersSet means this segment's corners must come from its own points. That is
                // true only for the first segment in joined mode, and for every pair when
                // separated.
                bool cornersSet = false;
                if (!separateLines)
                {
                    cornersSet = i == 0;
                    lastP = polyLinePoints[i];
                    shortLineForHalfUsed = i == triangleConnEnd;
                }
                else
                {
                    cornersSet = true;
                }

                // The loop stops once colors has no entry for the segment's end point.
                if (curAmountOfColors <= i + 1)
                {
                    break;
                }
                if (cornersSet)
                {
                    lineStart = polyLinePoints[i];
                    lineEnd = polyLinePoints[i + 1];
                    curColorLeft = colors[i];
                    curColorRight = colors[i + 1];

                    // The begin disc is coloured with the end-point colour, curColorRight, not the
                    // start colour.
                    if (forceBeginJoint)
                    {
                        //joint at beginning
                        for (int l = 0; l < arcPointsCount; l++)
                        {
                            vertices[triangleCounter].X = lineStart.X;
                            vertices[triangleCounter].Y = lineStart.Y;
                            vertices[triangleCounter++].Color = curColorRight;

                            vertices[triangleCounter].X = lineStart.X + arc[l].X;
                            vertices[triangleCounter].Y = lineStart.Y + arc[l].Y;
                            vertices[triangleCounter++].Color = curColorRight;

                            int next = l + 1;
                            if (l == arcPointsCount - 1)
                                next = 0;

                            vertices[triangleCounter].X = lineStart.X + arc[next].X;
                            vertices[triangleCounter].Y = lineStart.Y + arc[next].Y;
                            vertices[triangleCounter++].Color = curColorRight;
                        }
                    }

                    //compute second corner point
                    if (lineStart.X == lineEnd.X && lineStart.Y == lineEnd.Y)
                    {

                    }
                    else
                    {
                        // Coincident points give no direction, so angleCurr keeps its previous
                        // value (0 at the start).
                        double diffXTmp = lineEnd.X - lineStart.X;
                        double diffYTmp = lineEnd.Y - lineStart.Y;
                        angleCurr = (float)Math.Atan2(diffYTmp, diffXTmp);
                    }

                    float vecXTmp, vecYTmp, tmpAngle = angleCurr;
                    // Sin and cos of the angle give the
                    // offset (r·sinθ, -r·cosθ), which is perpendicular to the direction.
                    vecXTmp = (float)(radius * (float)Math.Sin(tmpAngle));
                    vecYTmp = (float)(-radius * (float)Math.Cos(tmpAngle));

                    // Worked example: a segment from (0,0) to (10,0) with width 4 has angle 0 and
                    // offset (0,-2). That gives leftCurrBottom (0,-2), rightCurrBottom (10,-2),
                    // leftCurrTop (0,2) and rightCurrTop (10,2).
                    leftCurrBottom.X = lineStart.X + vecXTmp;
                    leftCurrBottom.Y = lineStart.Y + vecYTmp;
                    rightCurrBottom.X = lineEnd.X + vecXTmp;
                    rightCurrBottom.Y = lineEnd.Y + vecYTmp;
                    leftCurrTop.X = lineStart.X - vecXTmp;
                    leftCurrTop.Y = lineStart.Y - vecYTmp;
                    rightCurrTop.X = lineEnd.X - vecXTmp;
                    rightCurrTop.Y = lineEnd.Y - vecYTmp;

                }
                else
                {
                    // Later joined segments reuse the angle and corners from the previous pass's
                    // lookahead. Colours shift one point forward, so the old end colour becomes
                    // the new start colour.
                    angleCurr = angleNext;
                    lineStart = nextLineStart;
                    lineEnd = nextLineEnd;
                    leftCurrBottom = leftNextBottom;
                    rightCurrBottom = rightNextBottom;
                    leftCurrTop = leftNextTop;
                    rightCurrTop = rightNextTop;

                    curColorLeft = curColorRight;
                    curColorRight = colors[i + 1];
                }
                // Lookahead: while another segment follows, its corners are computed from lineEnd
                // to polyLinePoints[i + 2] for the next pass. The guard keeps i + 2 within the
                // array.
                if (!shortLineForHalfUsed && !separateLines && i < linesCount - 1)
                {
                    nextLineStart = lineEnd;
                    nextLineEnd = polyLinePoints[i + 2];
                    if (nextLineEnd.Y == nextLineStart.Y)
                    {

                    }
                    if (nextLineStart.X == nextLineEnd.X && nextLineStart.Y == nextLineEnd.Y)
                    {

                    }
                    else
                    {
                        double diffXTmp = nextLineEnd.X - nextLineStart.X;
                        double diffYTmp = nextLineEnd.Y - nextLineStart.Y;
                        // A zero-length next segment keeps angleNext from before.
                        angleNext = (float)Math.Atan2(diffYTmp, diffXTmp);
                    }

                    float vecXTmp, vecYTmp, tmpAngle = angleNext;
                    vecXTmp = (float)(radius * (float)Math.Sin(tmpAngle));
                    vecYTmp = (float)(-radius * (float)Math.Cos(tmpAngle));

                    leftNextBottom.X = nextLineStart.X + vecXTmp;
                    leftNextBottom.Y = nextLineStart.Y + vecYTmp;
                    rightNextBottom.X = nextLineEnd.X + vecXTmp;
                    rightNextBottom.Y = nextLineEnd.Y + vecYTmp;
                    leftNextTop.X = nextLineStart.X - vecXTmp;
                    leftNextTop.Y = nextLineStart.Y - vecYTmp;
                    rightNextTop.X = nextLineEnd.X - vecXTmp;
                    rightNextTop.Y = nextLineEnd.Y - vecYTmp;
                }
                // triangle #1
                vertices[triangleCounter].X = leftCurrBottom.X;
                vertices[triangleCounter].Y = leftCurrBottom.Y;
                vertices[triangleCounter++].Color = curColorLeft;
                vertices[triangleCounter].X = rightCurrTop.X;
                vertices[triangleCounter].Y = rightCurrTop.Y;
                vertices[triangleCounter++].Color = curColorRight;
                vertices[triangleCounter].X = leftCurrTop.X;
                vertices[triangleCounter].Y = leftCurrTop.Y;
                vertices[triangleCounter++].Color = curColorLeft;

                // triangle #2
                vertices[triangleCounter].X = leftCurrBottom.X;
                vertices[triangleCounter].Y = leftCurrBottom.Y;
                vertices[triangleCounter++].Color = curColorLeft;
                vertices[triangleCounter].X = rightCurrBottom.X;
                vertices[triangleCounter].Y = rightCurrBottom.Y;
                vertices[triangleCounter++].Color = curColorRight;
                vertices[triangleCounter].X = rightCurrTop.X;
                vertices[triangleCounter].Y = rightCurrTop.Y;
                vertices[triangleCounter++].Color = curColorRight;

                //create joint
                if (!((shortLineForHalfUsed || len == 2) && !(shortLineForHalfUsed && closeLine && allowEndJoint)) || shortLineForHalfUsed && allowEndJoint)
                {
                    for (int l = 0; l < arcPointsCount; l++)
                    {
                        vertices[triangleCounter].X = lineEnd.X;
                        vertices[triangleCounter].Y = lineEnd.Y;
                        vertices[triangleCounter++].Color = curColorRight;

                        vertices[triangleCounter].X = lineEnd.X + arc[l].X;
                        vertices[triangleCounter].Y = lineEnd.Y + arc[l].Y;
                        vertices[triangleCounter++].Color = curColorRight;

                        int next = l + 1;
                        if (l == arcPointsCount - 1)
                            next = 0;

                        vertices[triangleCounter].X = lineEnd.X + arc[next].X;
                        vertices[triangleCounter].Y = lineEnd.Y + arc[next].Y;
                        vertices[triangleCounter++].Color = curColorRight;
                    }
                }

                // The extra increment steps separated mode through pairs (0,1), (2,3), so the
                // segment from point 1 to point 2 is never drawn.
                if (separateLines)
                    i++;
            }


            // The conservatively sized array is trimmed to the triangleCounter vertices actually
            // written, three per triangle.
            Array.Resize(ref vertices, triangleCounter);
            return vertices;
        }
        /// <summary>
        /// Same triangulation as the colour overload, but each vertex carries a float from values
        /// instead of a colour. Start corners take values[i]; end corners, end discs and begin
        /// discs take values[i + 1]. values is used as given and is not padded. Unlike the colour
        /// overload, a closed polyline, with its first point equal to its last, gets an end disc
        /// even without allowEndJoint.
        /// </summary>
        private Vector2Value[] TriangulatePolyLineRounded(PointFloat[] polyLinePoints,
            bool separateLines, float width, LinePattern linePattern, int patternScale,
            LineAntialias aa, LineJointMitering lineJointMitering, bool allowEndJoint, bool forceBeginJoint, float[] values)
        {
            int len = polyLinePoints.Length;
            //calculate point offsets from zero vector aka radius
            float radius = width / 2;

            if (len < 2)
            {
                return null;
            }
            //calculate amount of points that represent arc
            int arcPointsCount = 4 + 2 * (int)Math.Sqrt(width + width);

            //prepare short-arc radius vector
            SharpDX.Vector2 rVector = new SharpDX.Vector2(1, 0);
            SharpDX.Matrix smTmp = SharpDX.Matrix.Scaling(radius, radius, 0);
            SharpDX.Matrix rmTmp = SharpDX.Matrix.Identity;
            SharpDX.Vector2[] arc = new SharpDX.Vector2[arcPointsCount];
            for (int i = 0; i < arcPointsCount; i++)
            {
                arc[i] = rVector;
                arc[i] = SharpDX.Vector2.TransformCoordinate(arc[i], rmTmp * smTmp);
                rmTmp = SharpDX.Matrix.RotationZ(((i + 1) * 2 * (float)Math.PI) / arcPointsCount);
            }
            int linesCount = len - 1;
            int verticesCount;
            // Triangle counts, used as upper bounds and trimmed at the end: two per segment plus a
            // disc per interior joint. allowEndJoint adds the end disc; without it, a closed
            // joined polyline adds one instead. For example, len = 3, arcPointsCount = 8 and no
            // flags give 4 + 8 = 12 triangles, which is 36 vertices.
            verticesCount = (linesCount) * 2 + (linesCount - 1) * arcPointsCount;
            if (allowEndJoint)
                verticesCount = (linesCount) * 2 + (linesCount) * arcPointsCount;
            else if (!separateLines && polyLinePoints[0].X == polyLinePoints[len - 1].X && polyLinePoints[0].Y == polyLinePoints[len - 1].Y)
                verticesCount += arcPointsCount;

            if (forceBeginJoint)
                verticesCount += arcPointsCount;

            // Separated mode reserves one more disc, and another when there is only a single
            // segment.
            if (separateLines)
            {
                verticesCount += arcPointsCount;
                if (linesCount == 1)
                    verticesCount += arcPointsCount;
            }
            int indicesCount = verticesCount * 3;

            Vector2Value[] vertices = new Vector2Value[indicesCount];

            PointFloat lineStart = new PointFloat(), lineEnd = new PointFloat(), leftCurrBottom = new PointFloat(), leftCurrTop = new PointFloat(), rightCurrBottom = new PointFloat(), rightCurrTop = new PointFloat();
            PointFloat nextLineStart = new PointFloat(), nextLineEnd = new PointFloat(), leftNextBottom = new PointFloat(), leftNextTop = new PointFloat(), rightNextBottom = new PointFloat(), rightNextTop = new PointFloat();
            float angleCurr = 0, angleNext = 0;
            bool shortLineForHalfUsed = false;
            int triangleCounter = 0;

            //setup augmenting goals
            int triangleConnEnd = linesCount - 1;
            PointFloat lastP = new PointFloat();
            bool closeLine = polyLinePoints[0].X == polyLinePoints[polyLinePoints.Length - 1].X && polyLinePoints[0].Y == polyLinePoints[polyLinePoints.Length - 1].Y;

            if (separateLines)
                shortLineForHalfUsed = true;
            // curAmountOfColors holds values.Length here.
            int curAmountOfColors = values.Length;
            for (int i = 0; i < linesCount; i++)
            {
                bool cornersSet = false;
                if (!separateLines)
                {
                    cornersSet = i == 0;
                    lastP = polyLinePoints[i];
                    shortLineForHalfUsed = i == triangleConnEnd;
                }
                else
                {
                    // In separated mode the flag stays true on every pass, as in the colour
                    // overload, so every pair gets the same end-disc decision.
                    shortLineForHalfUsed = true;
                    cornersSet = true;
                }

                // Segment i reads values[i + 1], so a values array shorter than the points ends
                // the loop early and drops the remaining segments.
                if (curAmountOfColors <= i + 1)
                {
                    break;
                }
                if (cornersSet)
                {
                    lineStart = polyLinePoints[i];
                    lineEnd = polyLinePoints[i + 1];

                    if (forceBeginJoint)
                    {
                        //joint at beginning
                        for (int l = 0; l < arcPointsCount; l++)
                        {
                            vertices[triangleCounter].Position.X = lineStart.X;
                            vertices[triangleCounter].Position.Y = lineStart.Y;
                            // Begin-disc vertices take the segment's end value, values[i + 1].
                            vertices[triangleCounter++].Value = values[i + 1];

                            vertices[triangleCounter].Position.X = lineStart.X + arc[l].X;
                            vertices[triangleCounter].Position.Y = lineStart.Y + arc[l].Y;
                            vertices[triangleCounter++].Value = values[i + 1];

                            int next = l + 1;
                            if (l == arcPointsCount - 1)
                                next = 0;

                            vertices[triangleCounter].Position.X = lineStart.X + arc[next].X;
                            vertices[triangleCounter].Position.Y = lineStart.Y + arc[next].Y;
                            vertices[triangleCounter++].Value = values[i + 1];
                        }
                    }

                    //compute second corner point
                    if (lineStart.X == lineEnd.X && lineStart.Y == lineEnd.Y)
                    {

                    }
                    else
                    {
                        // A zero-length segment keeps the previous angleCurr, which is 0 for the
                        // first segment.
                        double diffXTmp = lineEnd.X - lineStart.X;
                        double diffYTmp = lineEnd.Y - lineStart.Y;
                        angleCurr = (float)Math.Atan2(diffYTmp, diffXTmp);
                    }

                    float vecXTmp, vecYTmp, tmpAngle = angleCurr;
                    vecXTmp = (float)(radius * (float)Math.Sin(tmpAngle));
                    vecYTmp = (float)(-radius * (float)Math.Cos(tmpAngle));

                    leftCurrBottom.X = lineStart.X + vecXTmp;
                    leftCurrBottom.Y = lineStart.Y + vecYTmp;
                    rightCurrBottom.X = lineEnd.X + vecXTmp;
                    rightCurrBottom.Y = lineEnd.Y + vecYTmp;
                    leftCurrTop.X = lineStart.X - vecXTmp;
                    leftCurrTop.Y = lineStart.Y - vecYTmp;
                    rightCurrTop.X = lineEnd.X - vecXTmp;
                    rightCurrTop.Y = lineEnd.Y - vecYTmp;

                }
                else
                {
                    // No value shift is needed here, because values are read by i directly.
                    angleCurr = angleNext;
                    lineStart = nextLineStart;
                    lineEnd = nextLineEnd;
                    leftCurrBottom = leftNextBottom;
                    rightCurrBottom = rightNextBottom;
                    leftCurrTop = leftNextTop;
                    rightCurrTop = rightNextTop;
                }
                // Lookahead as in the colour overload. shortLineForHalfUsed is always true when
                // separated, so this never runs in that mode.
                if (!shortLineForHalfUsed && i < linesCount - 1)
                {
                    nextLineStart = lineEnd;
                    nextLineEnd = polyLinePoints[i + 2];
                    if (nextLineEnd.Y == nextLineStart.Y)
                    {

                    }
                    if (nextLineStart.X == nextLineEnd.X && nextLineStart.Y == nextLineEnd.Y)
                    {

                    }
                    else
                    {
                        double diffXTmp = nextLineEnd.X - nextLineStart.X;
                        double diffYTmp = nextLineEnd.Y - nextLineStart.Y;
                        angleNext = (float)Math.Atan2(diffYTmp, diffXTmp);
                    }

                    float vecXTmp, vecYTmp, tmpAngle = angleNext;
                    vecXTmp = (float)(radius * (float)Math.Sin(tmpAngle));
                    vecYTmp = (float)(-radius * (float)Math.Cos(tmpAngle));

                    leftNextBottom.X = nextLineStart.X + vecXTmp;
                    leftNextBottom.Y = nextLineStart.Y + vecYTmp;
                    rightNextBottom.X = nextLineEnd.X + vecXTmp;
                    rightNextBottom.Y = nextLineEnd.Y + vecYTmp;
                    leftNextTop.X = nextLineStart.X - vecXTmp;
                    leftNextTop.Y = nextLineStart.Y - vecYTmp;
                    rightNextTop.X = nextLineEnd.X - vecXTmp;
                    rightNextTop.Y = nextLineEnd.Y - vecYTmp;
                }
                // triangle #1
                vertices[triangleCounter].Position.X = leftCurrBottom.X;
                vertices[triangleCounter].Position.Y = leftCurrBottom.Y;
                vertices[triangleCounter++].Value = values[i];
                vertices[triangleCounter].Position.X = rightCurrTop.X;
                vertices[triangleCounter].Position.Y = rightCurrTop.Y;
                vertices[triangleCounter++].Value = values[i + 1];
                vertices[triangleCounter].Position.X = leftCurrTop.X;
                vertices[triangleCounter].Position.Y = leftCurrTop.Y;
                vertices[triangleCounter++].Value = values[i];

                // triangle #2
                vertices[triangleCounter].Position.X = leftCurrBottom.X;
                vertices[triangleCounter].Position.Y = leftCurrBottom.Y;
                vertices[triangleCounter++].Value = values[i];
                vertices[triangleCounter].Position.X = rightCurrBottom.X;
                vertices[triangleCounter].Position.Y = rightCurrBottom.Y;
                vertices[triangleCounter++].Value = values[i + 1];
                vertices[triangleCounter].Position.X = rightCurrTop.X;
                vertices[triangleCounter].Position.Y = rightCurrTop.Y;
                vertices[triangleCounter++].Value = values[i + 1];

                //create joint
                if (!(shortLineForHalfUsed && !(shortLineForHalfUsed && closeLine)) || shortLineForHalfUsed && allowEndJoint)
                {
                    // Case by case, the test above is true on every interior segment. On the last
                    // segment, or on a separated pair, it is true when closeLine or allowEndJoint
                    // is set.
                    for (int l = 0; l < arcPointsCount; l++)
                    {
                        vertices[triangleCounter].Position.X = lineEnd.X;
                        vertices[triangleCounter].Position.Y = lineEnd.Y;
                        vertices[triangleCounter++].Value = values[i + 1];

                        vertices[triangleCounter].Position.X = lineEnd.X + arc[l].X;
                        vertices[triangleCounter].Position.Y = lineEnd.Y + arc[l].Y;
                        vertices[triangleCounter++].Value = values[i + 1];

                        int next = l + 1;
                        if (l == arcPointsCount - 1)
                            next = 0;

                        vertices[triangleCounter].Position.X = lineEnd.X + arc[next].X;
                        vertices[triangleCounter].Position.Y = lineEnd.Y + arc[next].Y;
                        vertices[triangleCounter++].Value = values[i + 1];
                    }
                }

                // This moves to the next point pair, so the segment between pairs is skipped.
                if (separateLines)
                    i++;
            }


            // Trims to the vertices actually written.
            Array.Resize(ref vertices, triangleCounter);
            return vertices;
        }
        #endregion
        #region line triangulation with mitered joints
        /// <summary>
        /// Triangulates a polyline, or its point pairs, in one colour without discs. Each segment
        /// gets two triangles. In joined mode each bend also gets two triangles from the shared
        /// point: one to the incoming segment's bottom end corner and the outgoing segment's bottom
        /// start corner, and one likewise on the top side. Together they fill the wedge the two
        /// rectangles leave open. As in the rounded methods, each later segment's corners come from
        /// the previous pass's lookahead.
        /// </summary>
        private Vector2ColorInt[] TriangulatePolyLineMitered(PointFloat[] polyLinePoints,
            bool separateLines, float width, int lineColor)
        {
            int len = polyLinePoints.Length;
            if (len < 2)
            {
                return null;
            }

            int linesCount = len - 1;
            int verticesCount;
            if (separateLines)
            {
                // Vertex counts: six per pair when separated. Joined mode has six per segment plus
                // six per joint, which is (linesCount - 1) * 12 + 6; for example, 4 points give 2
                // * 12 + 6 = 30.
                verticesCount = (len / 2) * 6;
            }
            else
            {
                verticesCount = (linesCount - 1) * 12 + 6;
            }
            Vector2ColorInt[] vertices = new Vector2ColorInt[verticesCount];

            //these points will only work as storage for calculated corners. They might not reflect the actual polyline

            PointFloat segment1 = new PointFloat(), segment2 = new PointFloat(), linePoints = new PointFloat(), linePointsNext = new PointFloat();

            PointFloat cornerLCTmpBottom, cornerRCTmpBottom, cornerLNTmpBottom, cornerRNTmpBottom, cornerLCTmpTop, cornerRCTmpTop, cornerLNTmpTop, cornerRNTmpTop;

            cornerLCTmpBottom = new PointFloat();
            cornerRCTmpBottom = new PointFloat();
            cornerLNTmpBottom = new PointFloat();
            cornerRNTmpBottom = new PointFloat();

            cornerLCTmpTop = new PointFloat();
            cornerRCTmpTop = new PointFloat();
            cornerLNTmpTop = new PointFloat();
            cornerRNTmpTop = new PointFloat();

            // These six points hold the corners of the two bend triangles. They are set during one
            // pass's lookahead and read at the start of the next.
            PointFloat rightNextBottomPrev = new PointFloat();
            PointFloat leftNextBottomPrev = new PointFloat();
            PointFloat rightNextTopPrev = new PointFloat();
            PointFloat leftNextTopPrev = new PointFloat();
            PointFloat rightNextTop = new PointFloat();
            PointFloat leftNextTop = new PointFloat();


            // currRadius is half the width, the distance of each corner from the centre line.
            float angleCurr = 0, angleNext = 0, currRadius = width / 2;
            // polygonJointOn is set when a pass has prepared a bend, and cleared once that bend is
            // emitted.
            bool endTriangle = false, polygonJointOn = false;
            int triangleCounter = 0;

            // Every colour variable starts and stays at lineColor, so the output is a single
            // colour.
            int lineColorCurrLeft = lineColor, lineColorCurrRight = lineColor, lineColorNextLeft = lineColor, lineColorNextRight = lineColor;

            if (separateLines)
                endTriangle = true;
            int last = linesCount - 1;
            for (int i = 0; i < linesCount; i++)
            {
                //simple offset of current line to the left and right
                bool noCornerSet;
                if (!separateLines)
                {
                    // Joined mode computes corners from points only for the first segment, and
                    // flags the last one so it does no lookahead.
                    noCornerSet = i == 0;
                    endTriangle = i == last;
                }
                else
                {
                    endTriangle = !endTriangle;
                    noCornerSet = true;
                }
                // The bend prepared by the previous pass is emitted before this segment's own
                // triangles. The first pass never has one, and no bend follows the last segment.
                if (polygonJointOn && !separateLines)
                {
                    vertices[triangleCounter].X = rightNextTopPrev.X;
                    vertices[triangleCounter].Y = rightNextTopPrev.Y;
                    vertices[triangleCounter++].Color = lineColorNextLeft;
                    vertices[triangleCounter].X = rightNextBottomPrev.X;
                    vertices[triangleCounter].Y = rightNextBottomPrev.Y;
                    vertices[triangleCounter++].Color = lineColorNextLeft;
                    vertices[triangleCounter].X = rightNextTop.X;
                    vertices[triangleCounter].Y = rightNextTop.Y;
                    vertices[triangleCounter++].Color = lineColorNextLeft;


                    vertices[triangleCounter].X = leftNextTopPrev.X;
                    vertices[triangleCounter].Y = leftNextTopPrev.Y;
                    vertices[triangleCounter++].Color = lineColorNextRight;
                    vertices[triangleCounter].X = leftNextBottomPrev.X;
                    vertices[triangleCounter].Y = leftNextBottomPrev.Y;
                    vertices[triangleCounter++].Color = lineColorNextRight;
                    vertices[triangleCounter].X = leftNextTop.X;
                    vertices[triangleCounter].Y = leftNextTop.Y;
                    vertices[triangleCounter++].Color = lineColorNextRight;
                    polygonJointOn = false;
                }
                if (noCornerSet)
                {
                    segment1 = polyLinePoints[i];
                    segment2 = polyLinePoints[i + 1];
                    // Coincident points keep the previous angleCurr, which is 0 at the start.
                    if (segment1.X == segment2.X && segment1.Y == segment2.Y)
                    {
                    }
                    else
                    {
                        double dx = segment2.X - segment1.X;
                        double dy = segment2.Y - segment1.Y;
                        angleCurr = (float)Math.Atan2(dy, dx);
                    }
                    if (angleCurr == 0)
                    {

                    }
                    float vecX, vecY, tmpAngle = angleCurr;
                    // The offset (r·sinθ, -r·cosθ) is perpendicular to the segment: bottom corners
                    // add it and top corners subtract it.
                    vecX = (float)(currRadius * (float)Math.Sin(tmpAngle));
                    vecY = (float)(-currRadius * (float)Math.Cos(tmpAngle));

                    cornerLCTmpBottom.X = segment1.X + vecX;
                    cornerLCTmpBottom.Y = segment1.Y + vecY;
                    cornerRCTmpBottom.X = segment2.X + vecX;
                    cornerRCTmpBottom.Y = segment2.Y + vecY;
                    cornerLCTmpTop.X = segment1.X - vecX;
                    cornerLCTmpTop.Y = segment1.Y - vecY;
                    cornerRCTmpTop.X = segment2.X - vecX;
                    cornerRCTmpTop.Y = segment2.Y - vecY;
                }
                else
                {
                    // Later segments take the angle and corners computed by the previous pass's
                    // lookahead.
                    angleCurr = angleNext;
                    segment1 = linePoints;
                    segment2 = linePointsNext;
                    cornerLCTmpBottom = cornerLNTmpBottom;
                    cornerRCTmpBottom = cornerRNTmpBottom;
                    cornerLCTmpTop = cornerLNTmpTop;
                    cornerRCTmpTop = cornerRNTmpTop;
                }

                // Lookahead for every joined segment except the last: compute the next segment's
                // corners, then record the bend triangles for the next pass.
                if (!endTriangle && !separateLines && i < linesCount - 1)
                {
                    linePoints = segment2;
                    linePointsNext = polyLinePoints[i + 2];
                    if (linePointsNext.Y == linePoints.Y)
                    {

                    }
                    if (linePoints.X == linePointsNext.X && linePoints.Y == linePointsNext.Y)
                    {
                    }
                    else
                    {
                        double dx = linePointsNext.X - linePoints.X;
                        double dy = linePointsNext.Y - linePoints.Y;
                        angleNext = (float)Math.Atan2(dy, dx);
                    }
                    float vecX, vecY, tmpAngle = angleNext;
                    vecX = (float)(currRadius * (float)Math.Sin(tmpAngle));
                    vecY = (float)(-currRadius * (float)Math.Cos(tmpAngle));

                    cornerLNTmpBottom.X = linePoints.X + vecX;
                    cornerLNTmpBottom.Y = linePoints.Y + vecY;
                    cornerRNTmpBottom.X = linePointsNext.X + vecX;
                    cornerRNTmpBottom.Y = linePointsNext.Y + vecY;
                    cornerLNTmpTop.X = linePoints.X - vecX;
                    cornerLNTmpTop.Y = linePoints.Y - vecY;
                    cornerRNTmpTop.X = linePointsNext.X - vecX;
                    cornerRNTmpTop.Y = linePointsNext.Y - vecY;

                    // The bend is recorded from this segment's end corners, the next segment's
                    // start corners and the shared point segment2.
                    rightNextTopPrev = cornerRCTmpBottom;
                    rightNextBottomPrev = cornerLNTmpBottom;
                    rightNextTop = segment2;
                    leftNextTopPrev = segment2;
                    leftNextBottomPrev = cornerLNTmpTop;
                    leftNextTop = cornerRCTmpTop;
                    polygonJointOn = true;
                }

                //create single color triangles of the outline
                vertices[triangleCounter].X = cornerLCTmpBottom.X;
                vertices[triangleCounter].Y = cornerLCTmpBottom.Y;
                vertices[triangleCounter++].Color = lineColorCurrLeft;
                vertices[triangleCounter].X = cornerRCTmpTop.X;
                vertices[triangleCounter].Y = cornerRCTmpTop.Y;
                vertices[triangleCounter++].Color = lineColorCurrLeft;
                vertices[triangleCounter].X = cornerLCTmpTop.X;
                vertices[triangleCounter].Y = cornerLCTmpTop.Y;
                vertices[triangleCounter++].Color = lineColorCurrLeft;

                vertices[triangleCounter].X = cornerLCTmpBottom.X;
                vertices[triangleCounter].Y = cornerLCTmpBottom.Y;
                vertices[triangleCounter++].Color = lineColorCurrRight;
                vertices[triangleCounter].X = cornerRCTmpBottom.X;
                vertices[triangleCounter].Y = cornerRCTmpBottom.Y;
                vertices[triangleCounter++].Color = lineColorCurrRight;
                vertices[triangleCounter].X = cornerRCTmpTop.X;
                vertices[triangleCounter].Y = cornerRCTmpTop.Y;
                vertices[triangleCounter++].Color = lineColorCurrRight;

                // The extra increment steps separated mode through pairs (0,1), (2,3), so segments
                // between pairs are not drawn.
                if (separateLines)
                    i++;
            }

            // Trims the array to the vertices actually written.
            Array.Resize(ref vertices, triangleCounter);
            return vertices;
        }
        #endregion
        #endregion
    }
}
