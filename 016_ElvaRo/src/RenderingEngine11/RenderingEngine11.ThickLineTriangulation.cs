// LanneRen.NET/RendereingEngine/RenderingEngine11/DxTriangulators.cs
// Contains functionality for mesh based 2D shape triangulation & buffering

using SharpDX;

using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Linq;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

using RE = ElvaRo.RenderingEngine;
using RD = ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine11
{
    /// <summary>
    /// DxWindow mesh based two-dimensional shape triangulation and buffering implementation.
    /// </summary>
    internal partial class RenderingEngine11 : RE.RenderingEngineBase, RD.IDebugRE
    {
        #region Triangulate thick series
        #region Rounded
        /// <summary>
        /// Builds a triangle list for independent thick lines. linePoints is read in pairs (0-1,
        /// 2-3, ...), and each pair becomes a quad of two triangles with a round disk at its start.
        /// Only the final pair also gets a disk at its end. Fewer than two points returns null.
        /// Colors are per point, so each quad blends from its start color to its end color.
        /// </summary>
        private Vector2ColorInt[] TriangulateThickLineRoundedSeparated(RD.PointFloat[] linePoints, float width,
            RD.LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, int[] colors)
        {
            int nLinePoints = linePoints.Length;
            int pColor = lineColor;
            // A missing colors array, or one whose length differs from the point count, is
            // replaced by one filled with lineColor. Every later colors[...] read therefore has
            // one value per point. This runs before the point-count check.
            if (colors == null || colors.Length != nLinePoints)
            {
                colors = new int[nLinePoints];
                for (int i = 0; i < nLinePoints; i++)
                {
                    colors[i] = pColor;
                }
            }

            float hWidth = width / 2f;

            // Fewer than two points cannot form a line, so the caller receives null rather than an
            // empty array.
            if (nLinePoints < 2)
                return null;

            // Segment count of each round cap grows with the square root of twice the width, and
            // it is always even and at least 4 for a non-negative width. For example, width 8
            // gives 4 + 2·(int)√16 = 12, width 2 gives 8, and width 0.5 gives 6.
            int nCirclePoints = 4 + 2 * (int)(Math.Sqrt(width + width)); // Tessellation factor.
            Vector2 circleVectorBase = new Vector2(1, 0);
            // Uniform scaling by the half width turns the unit vector (1, 0) into an offset of
            // radius hWidth. Only X and Y of the transformed result are used.
            Matrix transformationScaleMatrix = Matrix.Scaling(hWidth, hWidth, 0);
            Matrix transformationRotationMatrix = Matrix.Identity;
            Vector2[] circlePoints = new Vector2[nCirclePoints];
            // Point i is the base vector rotated by i·2π/n and then scaled, because the rotation
            // for the next point is set only after the current one is transformed. Point 0 is
            // (hWidth, 0). Example: with n = 8 and hWidth = 4, point 2 is about (0, 4).
            for (int i = 0; i < nCirclePoints; i++)
            {
                circlePoints[i] = circleVectorBase; // Taking a copy.
                circlePoints[i] = Vector2.TransformCoordinate(circlePoints[i], transformationRotationMatrix * transformationScaleMatrix);
                transformationRotationMatrix =
                    Matrix.RotationZ((float)(i + 1) * 2f * (float)Math.PI / nCirclePoints);  // Included TransformationRotation to allow different angle points defining.
            }

            // Lines are disjoint pairs and the division truncates, so 5 points give 2 lines and
            // the fifth point is dropped.
            int nLines = nLinePoints / 2;
            // Sized exactly. Each line writes one start disk of nCirclePoints triangles plus two
            // quad triangles, the last line adds one end disk, and each triangle has three
            // vertices. Example: 4 points with 8 circle points gives (2·2 + 3·8)·3 = 84 vertices.
            Vector2ColorInt[] trianglesBuffer = new Vector2ColorInt[(nLines * 2 + (nLines + 1) * nCirclePoints) * 3];

            RD.PointFloat ptA = default(RD.PointFloat);
            RD.PointFloat ptAA = default(RD.PointFloat);
            RD.PointFloat ptB = default(RD.PointFloat);
            RD.PointFloat ptBB = default(RD.PointFloat);

            RD.PointFloat ptCC = default(RD.PointFloat);
            RD.PointFloat ptDD = default(RD.PointFloat);

            // Keeps its value across passes. A zero-length line reuses the previous line's angle,
            // or 0 if it is the first.
            float pAngle = 0;
            int iTrBf = 0;
            int ptAColor = 0, ptBColor = 0;

            // Each pass appends the start disk, then the quad, then the end disk on the last pass
            // only. iTrBf is the running write index through the buffer.
            for (int i = 0; i < nLines; i++)
            {
                ptA = linePoints[i * 2];
                ptB = linePoints[i * 2 + 1];

                // After the fallback above, colors has one entry per point, so indices 2i and 2i +
                // 1 are always in range.
                ptAColor = colors[i * 2];
                ptBColor = colors[i * 2 + 1];

                #region Circle On Beginning
                // Triangle fan: centre, point j, point j + 1. Every vertex takes the start point's
                // color.
                for (int j = 0; j < nCirclePoints; j++)
                {
                    trianglesBuffer[iTrBf].X = ptA.X;
                    trianglesBuffer[iTrBf].Y = ptA.Y;
                    trianglesBuffer[iTrBf].Color = ptAColor;
                    iTrBf += 1;

                    trianglesBuffer[iTrBf].X = ptA.X + circlePoints[j].X;
                    trianglesBuffer[iTrBf].Y = ptA.Y + circlePoints[j].Y;
                    trianglesBuffer[iTrBf].Color = ptAColor;
                    iTrBf += 1;

                    int jPlusOne = j + 1;
                    // Wrap-around closes the fan. For n = 12, the last triangle joins point 11
                    // back to point 0.
                    if (j == nCirclePoints - 1)
                    {
                        jPlusOne = 0;
                    }

                    trianglesBuffer[iTrBf].X = ptA.X + circlePoints[jPlusOne].X;
                    trianglesBuffer[iTrBf].Y = ptA.Y + circlePoints[jPlusOne].Y;
                    trianglesBuffer[iTrBf].Color = ptAColor;
                    iTrBf += 1;
                }
                #endregion

                // The angle is only updated for a line whose ends differ. Coincident ends keep the
                // previous angle, and the quad collapses to zero area.
                if ((ptA.X != ptB.X) || (ptA.Y != ptB.Y))
                {
                    pAngle = CalcAngleOfLineVectorFloat(ptA.X, ptA.Y, ptB.X, ptB.Y);
                }

                // AA and BB are the two ends shifted by hWidth in direction pAngle - cfPI_Per2. CC
                // and DD are the ends shifted by hWidth in direction pAngle + cfPI_Per2. Together
                // they form the two long edges of the quad.
                float dx = hWidth * (float)Math.Cos(pAngle - cfPI_Per2);
                float dy = hWidth * (float)Math.Sin(pAngle - cfPI_Per2);

                ptAA.X = ptA.X + dx;
                ptAA.Y = ptA.Y + dy;
                ptBB.X = ptB.X + dx;
                ptBB.Y = ptB.Y + dy;

                dx = hWidth * (float)Math.Cos(pAngle + cfPI_Per2);
                dy = hWidth * (float)Math.Sin(pAngle + cfPI_Per2);

                ptCC.X = ptA.X + dx;
                ptCC.Y = ptA.Y + dy;
                ptDD.X = ptB.X + dx;
                ptDD.Y = ptB.Y + dy;

                #region Main Rect
                // First triangle in line square
                trianglesBuffer[iTrBf].X = ptAA.X;
                trianglesBuffer[iTrBf].Y = ptAA.Y;
                trianglesBuffer[iTrBf].Color = ptAColor;
                iTrBf += 1;

                // Triangles AA-DD-CC and AA-BB-DD share the diagonal AA-DD and together cover the
                // quad. Vertices at B take ptBColor, so the color blends along the line.
                trianglesBuffer[iTrBf].X = ptDD.X;
                trianglesBuffer[iTrBf].Y = ptDD.Y;
                trianglesBuffer[iTrBf].Color = ptBColor;
                iTrBf += 1;

                trianglesBuffer[iTrBf].X = ptCC.X;
                trianglesBuffer[iTrBf].Y = ptCC.Y;
                trianglesBuffer[iTrBf].Color = ptAColor;
                iTrBf += 1;

                // Second.
                trianglesBuffer[iTrBf].X = ptAA.X;
                trianglesBuffer[iTrBf].Y = ptAA.Y;
                trianglesBuffer[iTrBf].Color = ptAColor;
                iTrBf += 1;

                trianglesBuffer[iTrBf].X = ptBB.X;
                trianglesBuffer[iTrBf].Y = ptBB.Y;
                trianglesBuffer[iTrBf].Color = ptBColor;
                iTrBf += 1;

                trianglesBuffer[iTrBf].X = ptDD.X;
                trianglesBuffer[iTrBf].Y = ptDD.Y;
                trianglesBuffer[iTrBf].Color = ptBColor;
                iTrBf += 1;
                #endregion

                #region Circle on end
                // Only the last line gets an end disk. This matches the (nLines + 1) disks counted
                // in the buffer size.
                if (i == nLines - 1)
                {
                    for (int j = 0; j < nCirclePoints; j++)
                    {
                        // Same closed fan as the start disk, centred on B and colored with the end
                        // color.
                        trianglesBuffer[iTrBf].X = ptB.X;
                        trianglesBuffer[iTrBf].Y = ptB.Y;
                        trianglesBuffer[iTrBf].Color = ptBColor;
                        iTrBf += 1;

                        trianglesBuffer[iTrBf].X = ptB.X + circlePoints[j].X;
                        trianglesBuffer[iTrBf].Y = ptB.Y + circlePoints[j].Y;
                        trianglesBuffer[iTrBf].Color = ptBColor;
                        iTrBf += 1;

                        int jPlusOne = j + 1;
                        if (j == nCirclePoints - 1)
                        {
                            jPlusOne = 0;
                        }

                        trianglesBuffer[iTrBf].X = ptB.X + circlePoints[jPlusOne].X;
                        trianglesBuffer[iTrBf].Y = ptB.Y + circlePoints[jPlusOne].Y;
                        trianglesBuffer[iTrBf].Color = ptBColor;
                        iTrBf += 1;
                    }
                }
                #endregion
            }

            // Every slot was written, so the buffer is returned without trimming.
            return trianglesBuffer;
        }
        #endregion

        /// <summary>
        /// Fills vertices with two triangles per line, taking lineEnds in disjoint pairs; no caps
        /// or joints are added. Each line uses angles[i] and corner points from
        /// CalculateLineCornerPoints, so angles must hold at least one entry per line. The
        /// passed-in array is reused when its length already equals six vertices per line;
        /// otherwise it is replaced. It is set to null when fewer than two ends are given.
        /// </summary>
        private void TriangulateSeparatedLinesNoJoints(ref Vector2ColorInt[] vertices, RD.PointFloat[] lineEnds, float[] angles,
            float width, RD.LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, int[] colors)
        {
            int nLineEnds = lineEnds.Length;
            int pColor = lineColor;

            // mono means colors was null. Every vertex then gets lineColor without allocating a
            // per-end array.
            bool mono = false;

            if (colors == null)
            {
                mono = true;
            }
            else if (colors.Length != lineEnds.Length)
            {
                // A colors array of the wrong length is replaced by one filled with lineColor. The
                // output matches the mono case but is read from the array.
                colors = new int[nLineEnds];
                for (int i = 0; i < nLineEnds; i++)
                {
                    colors[i] = pColor;
                }
            }

            float hWidth = width / 2f;

            // The caller's reference is cleared here, so callers must expect a null buffer after
            // this call.
            if (nLineEnds < 2)
            {
                vertices = null;
                return;
            }

            // An odd count of ends drops the last one. Example: 7 ends give 3 lines and 18
            // vertices.
            int nLines = nLineEnds / 2;
            int nVertices = nLines * 6;
            // Reusing a matching array keeps the caller's allocation across calls. Every slot is
            // overwritten below, so no stale vertex survives.
            if (vertices == null || vertices.Length != nVertices)
            {
                vertices = new Vector2ColorInt[nVertices];
            }

            RD.PointFloat ptPerspA = default(RD.PointFloat);
            RD.PointFloat ptPerspB = default(RD.PointFloat);
            RD.PointFloat ptPerspC = default(RD.PointFloat);
            RD.PointFloat ptPerspD = default(RD.PointFloat);

            // These starting values serve the mono case, where they never change.
            int colA = pColor;
            int colB = pColor;

            int pIx_A = 0, pIx_B = 0, iTrBf = 0;

            for (int i = 0; i < nLines; i++)
            {
                // pIx_A and pIx_B are the two ends of line i, at positions 2i and 2i + 1.
                pIx_A = i * 2;
                pIx_B = pIx_A + 1;

                // Corner points for line i come from its stored angle, the half width and its two
                // ends. Below, A and B carry the start color and C and D carry the end color.
                CalculateLineCornerPoints(angles[i], hWidth, lineEnds[pIx_A], lineEnds[pIx_B],
                    out ptPerspA, out ptPerspB, out ptPerspC, out ptPerspD);

                // Triangle:

                if (!mono)
                {
                    colA = colors[pIx_A];
                    colB = colors[pIx_B];
                }

                // Triangles A-D-B and A-C-D share the edge A-D and together cover the four
                // corners.
                vertices[iTrBf].X = ptPerspA.X;
                vertices[iTrBf].Y = ptPerspA.Y;
                vertices[iTrBf].Color = colA;
                iTrBf += 1;


                vertices[iTrBf].X = ptPerspD.X;
                vertices[iTrBf].Y = ptPerspD.Y;
                vertices[iTrBf].Color = colB;
                iTrBf += 1;

                vertices[iTrBf].X = ptPerspB.X;
                vertices[iTrBf].Y = ptPerspB.Y;
                vertices[iTrBf].Color = colA;
                iTrBf += 1;

                // Triangle:

                vertices[iTrBf].X = ptPerspA.X;
                vertices[iTrBf].Y = ptPerspA.Y;
                vertices[iTrBf].Color = colA;
                iTrBf += 1;

                vertices[iTrBf].X = ptPerspC.X;
                vertices[iTrBf].Y = ptPerspC.Y;
                vertices[iTrBf].Color = colB;
                iTrBf += 1;

                vertices[iTrBf].X = ptPerspD.X;
                vertices[iTrBf].Y = ptPerspD.Y;
                vertices[iTrBf].Color = colB;
                iTrBf += 1;
            }

            return;

        }

        #region Rounded
        /// <summary>
        /// Builds a triangle list for a thick polyline with round caps and joints. In continuous
        /// mode, each segment between consecutive points becomes a two-triangle quad and every
        /// interior vertex gets a disk joint. forceBeginJoint and allowEndJoint add disks at the
        /// first and last points. In separate mode, disjoint point pairs are independent lines,
        /// each capped at start or end by the same two flags. Fewer than two points returns null.
        /// The result is trimmed to the vertices actually written.
        /// </summary>
        private Vector2ColorInt[] TriangulatePolyLineRounded(RD.PointFloat[] polyLinePoints, bool separateLines, float width,
            RD.LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMitering,
            bool allowEndJoint, bool forceBeginJoint, int[] colors)
        {
            int nPolyLinePoints = polyLinePoints.Length;
            int pColor = lineColor;

            // Per-point colors: a null or wrong-length array is replaced by one filled with
            // lineColor, so colors.Length equals the point count from here on.
            if (colors == null || colors.Length != polyLinePoints.Length)
            {
                colors = new int[nPolyLinePoints];
                for(int i = 0; i < nPolyLinePoints; i++)
                {
                    colors[i] = pColor;
                }
            }

            float hWidth = width / 2f;

            // Fewer than two points returns null, not an empty buffer.
            if (nPolyLinePoints < 2)
                return null;

            // Same tessellation as the separated-line builder. For example, width 8 gives 12 disk
            // segments.
            int nCirclePoints = 4 + 2 * (int)(Math.Sqrt(width + width)); // Tessellation factor.
            Vector2 circleVectorBase = new Vector2(1, 0);
            Matrix transformationScaleMatrix = Matrix.Scaling(hWidth, hWidth, 0);
            Matrix transformationRotationMatrix = Matrix.Identity;
            Vector2[] circlePoints = new Vector2[nCirclePoints];
            for (int i = 0; i < nCirclePoints; i++)
            {
                circlePoints[i] = circleVectorBase; // Taking a copy.
                circlePoints[i] = Vector2.TransformCoordinate(circlePoints[i], transformationRotationMatrix * transformationScaleMatrix);
                transformationRotationMatrix =
                    Matrix.RotationZ((float)(i + 1) * 2f * (float)Math.PI / nCirclePoints);  // Included TransformationRotation to allow different angle points defining.
            }

            // Segment count, one less than the point count.
            int nPrePolyTrPts = nPolyLinePoints - 1; // Number of "pure" polyline points without "connection" points.
            int nTrianglePoints;
            // nTrianglePoints counts triangles; the buffer below holds three vertices per
            // triangle. In separate mode, n/2 lines with 2 quad triangles each gives n triangles
            // for even n, plus n/2 disks for each enabled cap flag. Example: 6 points, 8 circle
            // points and both flags give 6 + 24 + 24 = 54 triangles.
            if(separateLines)
            {
                // Separate lines have 2 triangles for each pair of points, plus optional round caps on each line.
                nTrianglePoints = nPolyLinePoints;
                if (allowEndJoint)
                {
                    nTrianglePoints += nPolyLinePoints / 2 * nCirclePoints;
                }

                if (forceBeginJoint)
                {
                    nTrianglePoints += nPolyLinePoints / 2 * nCirclePoints;
                }
            }
            else
            {
                // For continues polyline there are twice number of pure (prePolyTr) points plus between each 2 there is "joint/round" with nCirclePoints.
                nTrianglePoints = nPrePolyTrPts * 2 + (nPrePolyTrPts - 1) * nCirclePoints;
                // allowEndJoint recounts with one disk per segment, which adds the disk at the
                // last point. Example: 4 points with 8 circle points gives 3·2 + 2·8 = 22
                // triangles, 30 with allowEndJoint, and 38 if forceBeginJoint is also set.
                if (allowEndJoint)
                {
                    nTrianglePoints = nPrePolyTrPts * 2 + nPrePolyTrPts * nCirclePoints;
                }

                if(forceBeginJoint)
                {
                    nTrianglePoints += nCirclePoints;
                }
            }

            // Allocated as an upper bound. Array.Resize at the end cuts it to the vertices
            // actually written.
            Vector2ColorInt[] trianglesBuffer = new Vector2ColorInt[nTrianglePoints * 3];

            // line1* describes the segment being emitted. line2* is the next segment, computed one
            // pass ahead and handed to line1 on the following pass. Upper and lower points are the
            // ends shifted to either side by the half width.
            RD.PointFloat line1StartPt = default(RD.PointFloat);
            RD.PointFloat line1StartUpperPt = default(RD.PointFloat);
            RD.PointFloat line1StartLowerPt = default(RD.PointFloat);
            RD.PointFloat line1EndPt = default(RD.PointFloat);
            RD.PointFloat line1EndUpperPt = default(RD.PointFloat);
            RD.PointFloat line1EndLowerPt = default(RD.PointFloat);

            RD.PointFloat line2StartPt = default(RD.PointFloat);
            RD.PointFloat line2StartUpperPt = default(RD.PointFloat);
            RD.PointFloat line2StartLowerPt = default(RD.PointFloat);
            RD.PointFloat line2EndPt = default(RD.PointFloat);
            RD.PointFloat line2EndUpperPt = default(RD.PointFloat);
            RD.PointFloat line2EndLowerPt = default(RD.PointFloat);
            
            // Both angles keep their values across passes so zero-length segments can reuse them.
            float line1Angle = 0;
            float line2Angle = 0;
            bool separatedNextTriangle = false;

            int trBufIx = 0;
            int lineColorA = 0;
            int lineColorB = 0;

            int lastPointIx = polyLinePoints.Length - 1;
            // cycle is true when the first and last points are equal, as in a closed polyline.
            bool cycle = (polyLinePoints[0].X == polyLinePoints[lastPointIx].X && polyLinePoints[0].Y == polyLinePoints[lastPointIx].Y);

            // Index of the final segment in continuous mode. On that pass no next segment is
            // predicted.
            int iForLoopIncrementLimit = nPrePolyTrPts - 1; // If polyline, then last point does not have link-triangle. If separate good line -
                                                            // always draw new line.
            if(separateLines)
            {
                // Separate mode keeps this flag true for the whole loop. That disables
                // next-segment prediction and makes end disks depend on allowEndJoint.
                separatedNextTriangle = true;
            }

            int colorCount = colors.Length;

            // Continuous mode visits each segment once. Separate mode advances i by two per pass
            // (the loop increment plus the extra step at the bottom), so pass k handles points 2k
            // and 2k + 1.
            for (int i = 0; i < nPrePolyTrPts; i++)
            {
                bool continuationPossible;

                if(!separateLines)
                {
                    // Only the first continuous pass computes line1 from scratch; later passes
                    // take the geometry predicted on the previous pass. separatedNextTriangle
                    // marks the final segment.
                    continuationPossible = (i == 0);
                    separatedNextTriangle = (i == iForLoopIncrementLimit);

                }
                else
                {
                    continuationPossible = true;
                }

                // Stops before colors[i + 1] would be read past the end of the array.
                if(colorCount <= i + 1)
                {
                    break;
                }

                if (continuationPossible)
                {
                    // In separate mode every line starts here; in continuous mode only the first.
                    line1StartPt = polyLinePoints[i];
                    line1EndPt = polyLinePoints[i + 1];
                    lineColorA = colors[i];
                    lineColorB = colors[i + 1];

                    // Start disk: in continuous mode only before the first segment, in separate
                    // mode before every line. All its vertices take lineColorB, the color of the
                    // line's end point.
                    if (forceBeginJoint)
                    {
                        #region Circle On Beginning
                        for (int j = 0; j < nCirclePoints; j++)
                        {
                            trianglesBuffer[trBufIx].X = line1StartPt.X;
                            trianglesBuffer[trBufIx].Y = line1StartPt.Y;
                            trianglesBuffer[trBufIx].Color = lineColorB;
                            trBufIx += 1;

                            trianglesBuffer[trBufIx].X = line1StartPt.X + circlePoints[j].X;
                            trianglesBuffer[trBufIx].Y = line1StartPt.Y + circlePoints[j].Y;
                            trianglesBuffer[trBufIx].Color = lineColorB;
                            trBufIx += 1;

                            int jPlusOne = j + 1;
                            if (j == nCirclePoints - 1)
                            {
                                jPlusOne = 0;
                            }

                            trianglesBuffer[trBufIx].X = line1StartPt.X + circlePoints[jPlusOne].X;
                            trianglesBuffer[trBufIx].Y = line1StartPt.Y + circlePoints[jPlusOne].Y;
                            trianglesBuffer[trBufIx].Color = lineColorB;
                            trBufIx += 1;
                        }
                        #endregion
                    }

                    // Zero-length segments skip this and keep the previous angle, which is
                    // initially 0.
                    if (line1StartPt.X != line1EndPt.X || line1StartPt.Y != line1EndPt.Y)
                    {
                        float dx = (line1EndPt.X - line1StartPt.X);
                        line1Angle = (float)Math.Atan2(line1EndPt.Y - line1StartPt.Y, dx);
                    }

                    // ddx = hWidth·sin(angle), ddy = -hWidth·cos(angle), so (ddx, ddy) is the
                    // unit normal at angle - π/2 scaled by the half width. Example: angle 0 gives
                    // (0, -hWidth).
                    float ddx = hWidth * (float)Math.Sin(line1Angle);

                    float ddy = -hWidth * (float)Math.Cos(line1Angle);

                    // Upper points lie on the +(ddx, ddy) side and lower points on the opposite
                    // side. With hWidth 2, a segment from (0,0) to (10,0) gives upper
                    // (0,-2)-(10,-2) and lower (0,2)-(10,2).
                    line1StartUpperPt.X = line1StartPt.X + ddx;
                    line1StartUpperPt.Y = line1StartPt.Y + ddy;

                    line1EndUpperPt.X = line1EndPt.X + ddx;
                    line1EndUpperPt.Y = line1EndPt.Y + ddy;

                    line1StartLowerPt.X = line1StartPt.X - ddx;
                    line1StartLowerPt.Y = line1StartPt.Y - ddy;

                    line1EndLowerPt.X = line1EndPt.X - ddx;
                    line1EndLowerPt.Y = line1EndPt.Y - ddy;
                }
                else
                {
                    // Don't calculate again, already consistent with points assignment chain.
                    line1Angle = line2Angle;

                    line1StartPt = line2StartPt;
                    line1EndPt = line2EndPt;
                    line1StartUpperPt = line2StartUpperPt;
                    line1EndUpperPt = line2EndUpperPt;
                    line1StartLowerPt = line2StartLowerPt;
                    line1EndLowerPt = line2EndLowerPt;

                    // Colors advance by one step: the previous end color becomes this segment's
                    // start color, and the next point supplies the end color.
                    lineColorA = lineColorB;
                    lineColorB = colors[i + 1];
                }

                // Next line of the polyline, starting from the end of the current one.
                if (!separatedNextTriangle && !separateLines && i < nPrePolyTrPts - 1)
                {
                    // Prediction runs on every continuous pass except the last, and i <
                    // nPrePolyTrPts - 1 keeps polyLinePoints[i + 2] in range. The next segment
                    // starts exactly at line1EndPt. The disk drawn there has radius hWidth, so it
                    // covers the wedge left between the two quads.
                    line2StartPt = line1EndPt;
                    line2EndPt = polyLinePoints[i + 2];
                    // A zero-length next segment keeps line2Angle from the previous prediction.
                    if (line2StartPt.X != line2EndPt.X || line2StartPt.Y != line2EndPt.Y)
                    {
                        float dx = (line2EndPt.X - line2StartPt.X);
                        line2Angle = (float)Math.Atan2(line2EndPt.Y - line2StartPt.Y, dx);
                    }

                    float ddx = hWidth * (float)Math.Sin(line2Angle);
                    float ddy = -hWidth * (float)Math.Cos(line2Angle);

                    line2StartUpperPt.X = line2StartPt.X + ddx;
                    line2StartUpperPt.Y = line2StartPt.Y + ddy;

                    line2EndUpperPt.X = line2EndPt.X + ddx;
                    line2EndUpperPt.Y = line2EndPt.Y + ddy;

                    line2StartLowerPt.X = line2StartPt.X - ddx;
                    line2StartLowerPt.Y = line2StartPt.Y - ddy;

                    line2EndLowerPt.X = line2EndPt.X - ddx;
                    line2EndLowerPt.Y = line2EndPt.Y - ddy;
                }

                // Now when we have previous line buffers and possible new line set parameters preset in local buffers, we must construct

                trianglesBuffer[trBufIx].X = line1StartUpperPt.X;
                trianglesBuffer[trBufIx].Y = line1StartUpperPt.Y;
                trianglesBuffer[trBufIx].Color = lineColorA;
                trBufIx += 1;

                // The quad is split into triangles StartUpper-EndLower-StartLower and
                // StartUpper-EndUpper-EndLower, sharing the StartUpper-EndLower diagonal. Start
                // vertices take lineColorA and end vertices take lineColorB.
                trianglesBuffer[trBufIx].X = line1EndLowerPt.X;
                trianglesBuffer[trBufIx].Y = line1EndLowerPt.Y;
                trianglesBuffer[trBufIx].Color = lineColorB;
                trBufIx += 1;

                trianglesBuffer[trBufIx].X = line1StartLowerPt.X;
                trianglesBuffer[trBufIx].Y = line1StartLowerPt.Y;
                trianglesBuffer[trBufIx].Color = lineColorA;
                trBufIx += 1;

                trianglesBuffer[trBufIx].X = line1StartUpperPt.X;
                trianglesBuffer[trBufIx].Y = line1StartUpperPt.Y;
                trianglesBuffer[trBufIx].Color = lineColorA;
                trBufIx += 1;

                trianglesBuffer[trBufIx].X = line1EndUpperPt.X;
                trianglesBuffer[trBufIx].Y = line1EndUpperPt.Y;
                trianglesBuffer[trBufIx].Color = lineColorB;
                trBufIx += 1;

                trianglesBuffer[trBufIx].X = line1EndLowerPt.X;
                trianglesBuffer[trBufIx].Y = line1EndLowerPt.Y;
                trianglesBuffer[trBufIx].Color = lineColorB;
                trBufIx += 1;
              

                // In effect, a disk is drawn after every segment except the last in continuous
                // mode. After the last segment, or after each separate line, a disk is drawn only
                // when allowEndJoint is set. Because the third term covers the second, cycle alone
                // adds no disk. With two points the only segment is already the last, so the
                // nPolyLinePoints test changes nothing there.
                if((!separatedNextTriangle && nPolyLinePoints != 2) || (separatedNextTriangle && cycle && allowEndJoint) ||
                    (separatedNextTriangle && allowEndJoint))
                {
                    #region Circle On end
                    
                    for (int j = 0; j < nCirclePoints; j++)
                    {
                        // Closed fan around the segment's end point, in the end color. In
                        // continuous mode this is the round joint to the next segment.
                        trianglesBuffer[trBufIx].X = line1EndPt.X;
                        trianglesBuffer[trBufIx].Y = line1EndPt.Y;
                        trianglesBuffer[trBufIx].Color = lineColorB;
                        trBufIx += 1;

                        trianglesBuffer[trBufIx].X = line1EndPt.X + circlePoints[j].X;
                        trianglesBuffer[trBufIx].Y = line1EndPt.Y + circlePoints[j].Y;
                        trianglesBuffer[trBufIx].Color = lineColorB;
                        trBufIx += 1;

                        int jPlusOne = j + 1;
                        if (j == nCirclePoints - 1)
                        {
                            jPlusOne = 0;
                        }

                        trianglesBuffer[trBufIx].X = line1EndPt.X + circlePoints[jPlusOne].X;
                        trianglesBuffer[trBufIx].Y = line1EndPt.Y + circlePoints[jPlusOne].Y;
                        trianglesBuffer[trBufIx].Color = lineColorB;
                        trBufIx += 1;
                    }
                    #endregion
                }


                // Extra step that makes separate mode consume points in pairs. Together with the
                // loop increment, i goes 0, 2, 4, ...
                if (separateLines)
                {
                    i += 1;
                }
            }

            // Trims the preallocated buffer to the vertices written, for example after an early
            // break or when the upper bound was not reached.
            Array.Resize(ref trianglesBuffer, trBufIx);

            return trianglesBuffer;
        }



        /// <summary>
        /// Same geometry as the color overload, but each vertex carries a float from values instead
        /// of a color. Start vertices get values[i]; end vertices and disks get values[i + 1].
        /// values has no fallback, so it must not be null, and the loop stops at the first segment
        /// whose end has no value. A closed polyline (first point equals last) is treated like
        /// allowEndJoint, both in sizing and in drawing the final disk.
        /// </summary>
        private Vector2Value[] TriangulatePolyLineRounded(RD.PointFloat[] polyLinePoints, bool separateLines, float width,
            RD.LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering lineJointMitering,
            bool allowEndJoint, bool forceBeginJoint, float[] values)
        {
            int nPolyLinePoints = polyLinePoints.Length;

            float hWidth = width / 2f;

            if (nPolyLinePoints < 2)
                return null;

            // Same tessellation as the other rounded builders, so disks match those of a
            // color-mode line of the same width.
            int nCirclePoints = 4 + 2 * (int)(Math.Sqrt(width + width)); // Tessellation factor.
            Vector2 circleVectorBase = new Vector2(1, 0);
            Matrix transformationScaleMatrix = Matrix.Scaling(hWidth, hWidth, 0);
            Matrix transformationRotationMatrix = Matrix.Identity;
            Vector2[] circlePoints = new Vector2[nCirclePoints];
            for (int i = 0; i < nCirclePoints; i++)
            {
                circlePoints[i] = circleVectorBase; // Taking a copy.
                circlePoints[i] = Vector2.TransformCoordinate(circlePoints[i], transformationRotationMatrix * transformationScaleMatrix);
                transformationRotationMatrix =
                    Matrix.RotationZ((float)(i + 1) * 2f * (float)Math.PI / nCirclePoints);  // Included TransformationRotation to allow different angle points defining.
            }

            int nPrePolyTrPts = nPolyLinePoints - 1; // Number of "pure" polyline points without "connection" points.
            int nTrianglePoints;
            // Base count is two quad triangles per segment plus one disk per interior vertex. A
            // closed line or allowEndJoint adds the disk at the last point, and forceBeginJoint
            // adds one at the first. Example: 4 points with 8 circle points gives 22 triangles, or
            // 30 if closed.
            nTrianglePoints = nPrePolyTrPts * 2 + (nPrePolyTrPts - 1) * nCirclePoints;

            if (allowEndJoint || (polyLinePoints[0].X == polyLinePoints[nPolyLinePoints - 1].X && polyLinePoints[0].Y == polyLinePoints[nPolyLinePoints - 1].Y))
            {
                nTrianglePoints = nPrePolyTrPts * 2 + nPrePolyTrPts * nCirclePoints;
            }

            if (forceBeginJoint)
            {
                nTrianglePoints += nCirclePoints;
            }

            if (separateLines)
            {
                // Separate mode reserves one extra disk, and a second one when there is a single
                // segment.
                nTrianglePoints += nCirclePoints;
                
                if(nPrePolyTrPts == 1)
                {
                    nTrianglePoints += nCirclePoints; // For second join
                }
            }


            // Upper bound in vertices; trimmed by Array.Resize after the loop.
            Vector2Value[] trianglesBuffer = new Vector2Value[nTrianglePoints * 3];

            RD.PointFloat line1StartPt = default(RD.PointFloat);
            RD.PointFloat line1StartUpperPt = default(RD.PointFloat);
            RD.PointFloat line1StartLowerPt = default(RD.PointFloat);
            RD.PointFloat line1EndPt = default(RD.PointFloat);
            RD.PointFloat line1EndUpperPt = default(RD.PointFloat);
            RD.PointFloat line1EndLowerPt = default(RD.PointFloat);

            RD.PointFloat line2StartPt = default(RD.PointFloat);
            RD.PointFloat line2StartUpperPt = default(RD.PointFloat);
            RD.PointFloat line2StartLowerPt = default(RD.PointFloat);
            RD.PointFloat line2EndPt = default(RD.PointFloat);
            RD.PointFloat line2EndUpperPt = default(RD.PointFloat);
            RD.PointFloat line2EndLowerPt = default(RD.PointFloat);

            float line1Angle = 0;
            float line2Angle = 0;
            bool separatedNextTriangle = false;

            int trBufIx = 0;

            int lastPointIx = polyLinePoints.Length - 1;
            bool cycle = (polyLinePoints[0].X == polyLinePoints[lastPointIx].X && polyLinePoints[0].Y == polyLinePoints[lastPointIx].Y);

            int iForLoopIncrementLimit = nPrePolyTrPts - 1; // If polyline, then last point does not have link-triangle. If separate good line -
                                                            // always draw new line.
            if (separateLines)
            {
                separatedNextTriangle = true;
            }

            // Holds the number of values, not colors. Reading values.Length requires values to be
            // non-null.
            int colorCount = values.Length;

            // Continuous mode visits each segment once. Separate mode steps i by two, handling
            // points 2k and 2k + 1 on pass k.
            for (int i = 0; i < nPrePolyTrPts; i++)
            {
                bool continuationPossible;

                if (!separateLines)
                {
                    // Only the first continuous pass builds line1 from the points;
                    // separatedNextTriangle marks the final segment.
                    continuationPossible = (i == 0);
                    separatedNextTriangle = (i == iForLoopIncrementLimit);

                }
                else
                {
                    // In separate mode the flag stays true on every pass, and that gates the line2
                    // prediction below.
                    separatedNextTriangle = true;
                    continuationPossible = true;
                }

                // Stops once values has no entry for the segment's end. Example: 5 points with 3
                // values draws segments 0 and 1, then breaks at i = 2.
                if (colorCount <= i + 1)
                {
                    break;
                }

                if (continuationPossible)
                {
                    line1StartPt = polyLinePoints[i];
                    line1EndPt = polyLinePoints[i + 1];

                    // All start-disk vertices take values[i + 1], the value at the segment's end
                    // point.
                    if (forceBeginJoint)
                    {
                        #region Circle On Beginning
                        for (int j = 0; j < nCirclePoints; j++)
                        {
                            trianglesBuffer[trBufIx].Position.X = line1StartPt.X;
                            trianglesBuffer[trBufIx].Position.Y = line1StartPt.Y;
                            trianglesBuffer[trBufIx].Value = values[i + 1];
                            trBufIx += 1;

                            trianglesBuffer[trBufIx].Position.X = line1StartPt.X + circlePoints[j].X;
                            trianglesBuffer[trBufIx].Position.Y = line1StartPt.Y + circlePoints[j].Y;
                            trianglesBuffer[trBufIx].Value = values[i + 1];
                            trBufIx += 1;

                            int jPlusOne = j + 1;
                            if (j == nCirclePoints - 1)
                            {
                                jPlusOne = 0;
                            }

                            trianglesBuffer[trBufIx].Position.X = line1StartPt.X + circlePoints[jPlusOne].X;
                            trianglesBuffer[trBufIx].Position.Y = line1StartPt.Y + circlePoints[jPlusOne].Y;
                            trianglesBuffer[trBufIx].Value = values[i + 1];
                            trBufIx += 1;
                        }
                        #endregion
                    }

                    // A zero-length segment keeps the previous angle, initially 0.
                    if (line1StartPt.X != line1EndPt.X || line1StartPt.Y != line1EndPt.Y)
                    {
                        float dx = (line1EndPt.X - line1StartPt.X);
                        line1Angle = (float)Math.Atan2(line1EndPt.Y - line1StartPt.Y, dx);
                    }

                    // Same half-width normal as in the color overload: angle 0 gives (0, -hWidth).
                    float ddx = hWidth * (float)Math.Sin(line1Angle);

                    float ddy = -hWidth * (float)Math.Cos(line1Angle);

                    line1StartUpperPt.X = line1StartPt.X + ddx;
                    line1StartUpperPt.Y = line1StartPt.Y + ddy;

                    line1EndUpperPt.X = line1EndPt.X + ddx;
                    line1EndUpperPt.Y = line1EndPt.Y + ddy;

                    line1StartLowerPt.X = line1StartPt.X - ddx;
                    line1StartLowerPt.Y = line1StartPt.Y - ddy;

                    line1EndLowerPt.X = line1EndPt.X - ddx;
                    line1EndLowerPt.Y = line1EndPt.Y - ddy;
                }
                else
                {
                    // Don't calculate again, already consistent with points assignment chain.
                    line1Angle = line2Angle;

                    // On a continuous pass after the first, the segment predicted on the previous
                    // pass is reused, so its start equals the last segment's end.
                    line1StartPt = line2StartPt;
                    line1EndPt = line2EndPt;
                    line1StartUpperPt = line2StartUpperPt;
                    line1EndUpperPt = line2EndUpperPt;
                    line1StartLowerPt = line2StartLowerPt;
                    line1EndLowerPt = line2EndLowerPt;
                }

                // Next line, starting from the end of the current one.
                if (!separatedNextTriangle && i < nPrePolyTrPts - 1)
                {
                    // Only continuous passes before the last predict the next segment.
                    // separatedNextTriangle is true on the last pass and on every separate-mode
                    // pass.
                    line2StartPt = line1EndPt;
                    line2EndPt = polyLinePoints[i + 2];
                    if (line2StartPt.X != line2EndPt.X || line2StartPt.Y != line2EndPt.Y)
                    {
                        float dx = (line2EndPt.X - line2StartPt.X);
                        line2Angle = (float)Math.Atan2(line2EndPt.Y - line2StartPt.Y, dx);
                    }

                    float ddx = hWidth * (float)Math.Sin(line2Angle);
                    float ddy = -hWidth * (float)Math.Cos(line2Angle);

                    line2StartUpperPt.X = line2StartPt.X + ddx;
                    line2StartUpperPt.Y = line2StartPt.Y + ddy;

                    line2EndUpperPt.X = line2EndPt.X + ddx;
                    line2EndUpperPt.Y = line2EndPt.Y + ddy;

                    line2StartLowerPt.X = line2StartPt.X - ddx;
                    line2StartLowerPt.Y = line2StartPt.Y - ddy;

                    line2EndLowerPt.X = line2EndPt.X - ddx;
                    line2EndLowerPt.Y = line2EndPt.Y - ddy;
                }

                // Now when we have previous line buffers and possible new line set parameters preset in local buffers, we must construct

                trianglesBuffer[trBufIx].Position.X = line1StartUpperPt.X;
                trianglesBuffer[trBufIx].Position.Y = line1StartUpperPt.Y;
                trianglesBuffer[trBufIx].Value = values[i];
                trBufIx += 1;

                // Start vertices take values[i] and end vertices take values[i + 1], so the value
                // interpolates along the segment.
                trianglesBuffer[trBufIx].Position.X = line1EndLowerPt.X;
                trianglesBuffer[trBufIx].Position.Y = line1EndLowerPt.Y;
                trianglesBuffer[trBufIx].Value = values[i + 1];
                trBufIx += 1;

                trianglesBuffer[trBufIx].Position.X = line1StartLowerPt.X;
                trianglesBuffer[trBufIx].Position.Y = line1StartLowerPt.Y;
                trianglesBuffer[trBufIx].Value = values[i];
                trBufIx += 1;

                trianglesBuffer[trBufIx].Position.X = line1StartUpperPt.X;
                trianglesBuffer[trBufIx].Position.Y = line1StartUpperPt.Y;
                trianglesBuffer[trBufIx].Value = values[i];
                trBufIx += 1;

                trianglesBuffer[trBufIx].Position.X = line1EndUpperPt.X;
                trianglesBuffer[trBufIx].Position.Y = line1EndUpperPt.Y;
                trianglesBuffer[trBufIx].Value = values[i + 1];
                trBufIx += 1;

                trianglesBuffer[trBufIx].Position.X = line1EndLowerPt.X;
                trianglesBuffer[trBufIx].Position.Y = line1EndLowerPt.Y;
                trianglesBuffer[trBufIx].Value = values[i + 1];
                trBufIx += 1;


                // End disk: always at interior vertices of a continuous polyline. After the last
                // segment, or after every separate line, it is drawn only when the polyline is
                // closed or allowEndJoint is set.
                if (!separatedNextTriangle || (separatedNextTriangle && cycle) ||
                    (separatedNextTriangle && allowEndJoint))
                {
                    #region Circle On end

                    for (int j = 0; j < nCirclePoints; j++)
                    {
                        // All vertices of this fan take the end point's value, values[i + 1].
                        trianglesBuffer[trBufIx].Position.X = line1EndPt.X;
                        trianglesBuffer[trBufIx].Position.Y = line1EndPt.Y;
                        trianglesBuffer[trBufIx].Value = values[i + 1];
                        trBufIx += 1;

                        trianglesBuffer[trBufIx].Position.X = line1EndPt.X + circlePoints[j].X;
                        trianglesBuffer[trBufIx].Position.Y = line1EndPt.Y + circlePoints[j].Y;
                        trianglesBuffer[trBufIx].Value = values[i + 1];
                        trBufIx += 1;

                        int jPlusOne = j + 1;
                        if (j == nCirclePoints - 1)
                        {
                            jPlusOne = 0;
                        }

                        trianglesBuffer[trBufIx].Position.X = line1EndPt.X + circlePoints[jPlusOne].X;
                        trianglesBuffer[trBufIx].Position.Y = line1EndPt.Y + circlePoints[jPlusOne].Y;
                        trianglesBuffer[trBufIx].Value = values[i + 1];
                        trBufIx += 1;
                    }
                    #endregion
                }


                // Extra step so separate mode consumes points in pairs.
                if (separateLines)
                {
                    i += 1;
                }
            }

            // Cuts the upper-bound buffer down to the vertices written.
            Array.Resize(ref trianglesBuffer, trBufIx);

            return trianglesBuffer;
        }
        #endregion

        #region Mitered

        /// <summary>
        /// Builds a single-color thick polyline without round caps. Each segment is two triangles,
        /// and in continuous mode each interior vertex gets two wedge triangles that fill the gap
        /// between neighbouring quads. Separate mode treats disjoint point pairs as independent
        /// lines with no wedges. Fewer than two points returns null, and the preallocated size is
        /// exact for both modes.
        /// </summary>
        private Vector2ColorInt[] TriangulatePolyLineMitered(RD.PointFloat[] polyLinePoints, bool separateLines, float width, int lineColor)
        {
            int nPolyLinePoints = polyLinePoints.Length;

            if (nPolyLinePoints < 2)
                return null;

            #region Memory Init
            int nPolyLineSegments = nPolyLinePoints - 1;

            int nTrianglePoints;
            // Vertex counts: separate mode uses 6 per pair; continuous mode uses 6 per segment
            // plus 6 per interior joint. Example: 4 points give 2·12 + 6 = 30 vertices, for 3
            // quads and 2 joints.
            if (separateLines)
            {
                nTrianglePoints = nPolyLinePoints / 2 * 6;
            }
            else
            {
                nTrianglePoints = (nPolyLineSegments - 1) * 12 + 6;
            }

            Vector2ColorInt[] trianglesBuffer = new Vector2ColorInt[nTrianglePoints]; // Memory prealloc. of total number of triangles.
            #endregion


            RD.PointFloat ptLine1StartPt = default(RD.PointFloat);
            RD.PointFloat ptLine1StartUpperPt = default(RD.PointFloat);
            RD.PointFloat ptLine1StartLowerPt = default(RD.PointFloat);
            RD.PointFloat ptLine1EndPt = default(RD.PointFloat);
            RD.PointFloat ptLine1EndUpperPt = default(RD.PointFloat);
            RD.PointFloat ptLine1EndLowerPt = default(RD.PointFloat);

            RD.PointFloat ptLine2StartPt = default(RD.PointFloat);
            RD.PointFloat ptLine2StartUpperPt = default(RD.PointFloat);
            RD.PointFloat ptLine2StartLowerPt = default(RD.PointFloat);
            RD.PointFloat ptLine2EndPt = default(RD.PointFloat);
            RD.PointFloat ptLine2EndUpperPt = default(RD.PointFloat);
            RD.PointFloat ptLine2EndLowerPt = default(RD.PointFloat);

            RD.PointFloat ptLink1Pt1 = default(RD.PointFloat);
            RD.PointFloat ptLink1Pt2 = default(RD.PointFloat);
            RD.PointFloat ptLink1Pt3 = default(RD.PointFloat);
            RD.PointFloat ptLink2Pt1 = default(RD.PointFloat);
            RD.PointFloat ptLink2Pt2 = default(RD.PointFloat);
            RD.PointFloat ptLink2Pt3 = default(RD.PointFloat);

            float line1Angle = 0;
            float line2Angle = 0;

            float hWidth = width / 2f;
            bool separatedNextTriangle = false;

            bool linkTriangle = false;

            // All four color variables hold lineColor and are never reassigned, so every vertex
            // has the same color.
            int lineColorA = lineColor;
            int lineColorB = lineColor;
            int lineColorA_Copy = lineColor;
            int lineColorB_Copy = lineColor;


            // Running write index into trianglesBuffer, in vertices.
            int vertexIndex = 0;

            if (separateLines)
            {
                separatedNextTriangle = true;
            }

            // Index of the last segment; on that pass no link is prepared, so no joint is left
            // pending after the loop.
            int lastPointIx = nPolyLinePoints - 2;

            for (int i = 0; i < nPolyLineSegments; i++)
            {
                bool continuationPossible;

                if (!separateLines)
                {
                    // Continuous mode builds line1 from the points only on the first pass. Later
                    // passes reuse the segment predicted one pass earlier.
                    continuationPossible = (i == 0);
                    separatedNextTriangle = (i == lastPointIx);
                }
                else
                {
                    separatedNextTriangle = !separatedNextTriangle;
                    // In separate mode every pass computes its line fresh from its own pair of
                    // points.
                    continuationPossible = true;
                }

                // Link triangles between the previous line and this one.
                if (linkTriangle && !separateLines)
                {
                    // Link triangles prepared on the previous pass are written before this
                    // segment's quad, so each joint lies between the two quads it connects in the
                    // buffer. Clearing linkTriangle ensures each joint is written once.
                    trianglesBuffer[vertexIndex].X = ptLink1Pt1.X;
                    trianglesBuffer[vertexIndex].Y = ptLink1Pt1.Y;
                    trianglesBuffer[vertexIndex].Color = lineColorA_Copy;
                    vertexIndex += 1;

                    trianglesBuffer[vertexIndex].X = ptLink1Pt2.X;
                    trianglesBuffer[vertexIndex].Y = ptLink1Pt2.Y;
                    trianglesBuffer[vertexIndex].Color = lineColorA_Copy;
                    vertexIndex += 1;

                    trianglesBuffer[vertexIndex].X = ptLink1Pt3.X;
                    trianglesBuffer[vertexIndex].Y = ptLink1Pt3.Y;
                    trianglesBuffer[vertexIndex].Color = lineColorA_Copy;
                    vertexIndex += 1;

                    trianglesBuffer[vertexIndex].X = ptLink2Pt1.X;
                    trianglesBuffer[vertexIndex].Y = ptLink2Pt1.Y;
                    trianglesBuffer[vertexIndex].Color = lineColorB_Copy;
                    vertexIndex += 1;

                    trianglesBuffer[vertexIndex].X = ptLink2Pt2.X;
                    trianglesBuffer[vertexIndex].Y = ptLink2Pt2.Y;
                    trianglesBuffer[vertexIndex].Color = lineColorB_Copy;
                    vertexIndex += 1;

                    trianglesBuffer[vertexIndex].X = ptLink2Pt3.X;
                    trianglesBuffer[vertexIndex].Y = ptLink2Pt3.Y;
                    trianglesBuffer[vertexIndex].Color = lineColorB_Copy;
                    vertexIndex += 1;
                    linkTriangle = false;
                }

                if (continuationPossible) // This is a new line with new starting points.
                {
                    ptLine1StartPt = polyLinePoints[i];
                    ptLine1EndPt = polyLinePoints[i + 1];


                    // Coincident ends keep the previous angle, initially 0.
                    if (ptLine1StartPt.X != ptLine1EndPt.X || ptLine1StartPt.Y != ptLine1EndPt.Y)
                    {
                        float diffX = ptLine1EndPt.X - ptLine1StartPt.X;
                        line1Angle = (float)Math.Atan2(ptLine1EndPt.Y - ptLine1StartPt.Y, diffX);
                    }

                    // As in the rounded variant, the line is offset by half the width along the
                    // normal at angle - π/2.
                    float diffPerspX = hWidth * (float)Math.Sin(line1Angle);
                    float diffPerspY = -hWidth * (float)Math.Cos(line1Angle);

                    ptLine1StartUpperPt.X = ptLine1StartPt.X + diffPerspX;
                    ptLine1StartUpperPt.Y = ptLine1StartPt.Y + diffPerspY;

                    ptLine1EndUpperPt.X = ptLine1EndPt.X + diffPerspX;
                    ptLine1EndUpperPt.Y = ptLine1EndPt.Y + diffPerspY;

                    ptLine1StartLowerPt.X = ptLine1StartPt.X - diffPerspX;
                    ptLine1StartLowerPt.Y = ptLine1StartPt.Y - diffPerspY;

                    ptLine1EndLowerPt.X = ptLine1EndPt.X - diffPerspX;
                    ptLine1EndLowerPt.Y = ptLine1EndPt.Y - diffPerspY;
                }
                else // Line2 depends from Line1 end. Points can be taken from memory.
                {
                    // Angle and all six points come from the prediction made on the previous pass,
                    // which started at that pass's line1 end.
                    line1Angle = line2Angle;

                    ptLine1StartPt = ptLine2StartPt;
                    ptLine1EndPt = ptLine2EndPt;
                    ptLine1StartUpperPt = ptLine2StartUpperPt;
                    ptLine1EndUpperPt = ptLine2EndUpperPt;
                    ptLine1StartLowerPt = ptLine2StartLowerPt;
                    ptLine1EndLowerPt = ptLine2EndLowerPt;
                }

                #region Link1 (Pre-Triangle)
                if (!separatedNextTriangle && !separateLines && i < nPolyLineSegments - 1)
                {
                    // Runs only on continuous passes before the last, and the i bound keeps
                    // polyLinePoints[i + 2] in range.
                    ptLine2StartPt = ptLine1EndPt;
                    ptLine2EndPt = polyLinePoints[i + 2];

                    if (ptLine2StartPt.X != ptLine2EndPt.X || ptLine2StartPt.Y != ptLine2EndPt.Y)
                    {
                        float diffX = ptLine2EndPt.X - ptLine2StartPt.X;
                        line2Angle = (float)Math.Atan2(ptLine2EndPt.Y - ptLine2StartPt.Y, diffX);
                    }

                    float diffPerspX = hWidth * (float)Math.Sin(line2Angle);
                    float diffPerspY = -hWidth * (float)Math.Cos(line2Angle);

                    ptLine2StartUpperPt.X = ptLine2StartPt.X + diffPerspX;
                    ptLine2StartUpperPt.Y = ptLine2StartPt.Y + diffPerspY;

                    ptLine2EndUpperPt.X = ptLine2EndPt.X + diffPerspX;
                    ptLine2EndUpperPt.Y = ptLine2EndPt.Y + diffPerspY;

                    ptLine2StartLowerPt.X = ptLine2StartPt.X - diffPerspX;
                    ptLine2StartLowerPt.Y = ptLine2StartPt.Y - diffPerspY;

                    ptLine2EndLowerPt.X = ptLine2EndPt.X - diffPerspX;
                    ptLine2EndLowerPt.Y = ptLine2EndPt.Y - diffPerspY;

                    // Joint between line 1 end and line 2 start, drawn on the next round.
                    ptLink1Pt1 = ptLine1EndUpperPt;
                    ptLink1Pt2 = ptLine2StartUpperPt;
                    ptLink1Pt3 = ptLine1EndPt;
                    // The upper wedge is line1 end-upper, line2 start-upper and the shared vertex.
                    // The lower wedge is the shared vertex, line2 start-lower and line1 end-lower.
                    // Both are emitted regardless of turn direction, so the outer side of the bend
                    // is filled whichever way the polyline turns.
                    ptLink2Pt1 = ptLine1EndPt;
                    ptLink2Pt2 = ptLine2StartLowerPt;
                    ptLink2Pt3 = ptLine1EndLowerPt;

                    linkTriangle = true;
                }
                #endregion

                // Same quad split as the rounded builders: StartUpper-EndLower-StartLower, then
                // StartUpper-EndUpper-EndLower.
                trianglesBuffer[vertexIndex].X = ptLine1StartUpperPt.X;
                trianglesBuffer[vertexIndex].Y = ptLine1StartUpperPt.Y;
                trianglesBuffer[vertexIndex].Color = lineColorA;
                vertexIndex += 1;

                trianglesBuffer[vertexIndex].X = ptLine1EndLowerPt.X;
                trianglesBuffer[vertexIndex].Y = ptLine1EndLowerPt.Y;
                trianglesBuffer[vertexIndex].Color = lineColorA;
                vertexIndex += 1;

                trianglesBuffer[vertexIndex].X = ptLine1StartLowerPt.X;
                trianglesBuffer[vertexIndex].Y = ptLine1StartLowerPt.Y;
                trianglesBuffer[vertexIndex].Color = lineColorA;
                vertexIndex += 1;

                trianglesBuffer[vertexIndex].X = ptLine1StartUpperPt.X;
                trianglesBuffer[vertexIndex].Y = ptLine1StartUpperPt.Y;
                trianglesBuffer[vertexIndex].Color = lineColorB;
                vertexIndex += 1;

                trianglesBuffer[vertexIndex].X = ptLine1EndUpperPt.X;
                trianglesBuffer[vertexIndex].Y = ptLine1EndUpperPt.Y;
                trianglesBuffer[vertexIndex].Color = lineColorB;
                vertexIndex += 1;

                trianglesBuffer[vertexIndex].X = ptLine1EndLowerPt.X;
                trianglesBuffer[vertexIndex].Y = ptLine1EndLowerPt.Y;
                trianglesBuffer[vertexIndex].Color = lineColorB;
                vertexIndex += 1;

                // Extra step so separate mode consumes points in pairs, with i going 0, 2, 4, ...
                if (separateLines)
                {
                    i += 1;
                }
            }

            // The preallocated size already matches the vertices written in both modes, so this
            // leaves the length unchanged.
            Array.Resize(ref trianglesBuffer, vertexIndex);

            return trianglesBuffer;
        }
        #endregion
        #endregion
    }
}
