/*
 * Turns point lists and rectangles into triangle-list vertex arrays for the rendering engine, and
 * configures its blend state. mtqjw and mtrrr thicken a polyline to lineWidth by offsetting each
 * segment sideways by half the width. In connected mode they also emit joint triangles between
 * consecutive segments; in separate mode they take the points in pairs. The rectangle builders
 * scale and rotate a unit square about a centre: mtqkm makes a textured quad, mtqhd makes a border
 * frame and returns its inner corners through an out array, and mtqhe hands its corners to mtqhh,
 * which assigns stroke and fill colour indices. mtqjc and mtqjd push blend settings through mtter,
 * and mtrrs replaces zero fields of a blend description with alpha-blending defaults.
 */
using System;
using System.Runtime.InteropServices;
using ElvaRo.RenderingEngine;

internal partial class jjklj : RenderingEngineBase, jjknq
{
    /// <summary>
    /// Builds a triangle list for a thick polyline in which each vertex carries a position (mtpzl)
    /// and a scalar (mtpzn) taken from pointValues. Fewer than two points return null. pointValues
    /// is indexed by segment number, so it needs at least pointCount - 1 entries; a shorter array
    /// throws IndexOutOfRangeException. Every vertex of segment i, and every vertex of the joint
    /// triangles emitted just before segment i, gets pointValues[i].
    /// </summary>
    private jjkjf[] mtqjw(ElvaRo.RenderingDefinitions.PointFloat[] points, bool separateSegments, float lineWidth, float[] pointValues)
    {
        int pointCount = points.Length;
        if (pointCount < 2)
        {
            return null;
        }
        // There is one segment fewer than there are points, so 4 points give 3 segments.
        int numberOfPolylines = pointCount - 1;
        int requiredSize = 0;
        if (separateSegments)
        {
            // In separate mode the loop visits only every other segment, so fewer slots are
            // written than allocated. For example, 4 points give 3 segments and 18 slots, but the
            // loop visits segments 0 and 2 and writes 12; the last 6 keep their default values
            // because this method does not trim the array.
            requiredSize = numberOfPolylines * 6;//2 triangles per curve segment
        }
        else
        {
            // In connected mode each segment takes 6 vertices and each of the segments - 1 joints
            // takes 6 more. For 3 points that gives 2 segments and (2 - 1) * 12 + 6 = 18 vertices:
            // the first quad, one joint, then the second quad.
            requiredSize = (numberOfPolylines - 1) * 6 * 2 + 6;//2 triangles per curve segment (connecting)
        }
        jjkjf[] retval = new jjkjf[requiredSize];
        // The curve* points hold the current segment's centre endpoints and their two offset
        // copies. The curveNext* points hold the following segment, computed one iteration early
        // so the joint between the two can be built. The connecting points are the joint triangle
        // corners, saved for the next iteration to emit.
        ElvaRo.RenderingDefinitions.PointFloat curveStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curvePlusRadiusStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveMinusRadiusStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curvePlusRadiusEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveMinusRadiusEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveNextStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveNextPlusRadiusStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveNextMinusRadiusStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveNextEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveNextPlusRadiusEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveNextMinusRadiusEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curve1Plus2IconnectingCurvePlusRadiusStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curve1Plus2IconnectingCurvePlusRadiusEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curve2Plus1IconnectingCurvePlusRadiusStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curve2Plus1IconnectingCurveMinusRadiusStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curve2Plus1IconnectingCurvePlusRadiusEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curve2Plus1IconnectingCurveMinusRadiusEndPoint = new();
        // angle is the current segment's direction and angle2 the next segment's. Both keep their
        // previous value when a segment has zero length, so a repeated point reuses the last
        // direction. Before any segment has been measured that direction is 0, which is along +X.
        float angle = 0;
        float angle2 = 0;
        // Each edge sits radiusHalf away from the centre line, so the two edges together span
        // lineWidth.
        float radiusHalf = lineWidth / 2;
        bool leftSide = false;
        int triangleCount = 0;
        bool bIconnectingCurve = false;
        // Starting at true means the toggle at the top of the loop yields false on the first
        // iteration.
        if (separateSegments)
        {
            leftSide = true;
        }

        // In connected mode only the last segment is marked leftSide, which stops it from looking
        // ahead to a segment that does not exist.
        int index_numberOfPolylines_1 = numberOfPolylines - 1;
        for (int curveIndex = 0; curveIndex < numberOfPolylines; curveIndex++)
        {
            bool IsItFirstCurve;
            if (!separateSegments)
            {
                // In connected mode only segment 0 computes its offsets from points; every later
                // segment takes the values its predecessor precomputed in the look-ahead block.
                IsItFirstCurve = (curveIndex == 0) ? true : false;
                _ = points[curveIndex];

                leftSide = (curveIndex == index_numberOfPolylines_1) ? true : false;
            }
            else
            {
                // In separate mode every visited pair of points is a fresh segment, so each
                // iteration computes its offsets directly from points.
                leftSide = !leftSide;
                IsItFirstCurve = true;
            }

            // The joint saved by the previous iteration is emitted before this segment's quad. The
            // first triangle joins the previous plus-side end, this plus-side start and the shared
            // centre point. The second joins the shared point, this minus-side start and the
            // previous minus-side end. Whichever side of a bend opens a gap is covered by one of
            // them; the other lies inside the overlap of the two quads.
            if (bIconnectingCurve && !separateSegments)
            {
                retval[triangleCount].mtpzl.X = curve1Plus2IconnectingCurvePlusRadiusStartPoint.X;
                retval[triangleCount].mtpzl.Y = curve1Plus2IconnectingCurvePlusRadiusStartPoint.Y;
                retval[triangleCount].mtpzn = pointValues[curveIndex];
                triangleCount++;
                retval[triangleCount].mtpzl.X = curve1Plus2IconnectingCurvePlusRadiusEndPoint.X;
                retval[triangleCount].mtpzl.Y = curve1Plus2IconnectingCurvePlusRadiusEndPoint.Y;
                retval[triangleCount].mtpzn = pointValues[curveIndex];
                triangleCount++;
                retval[triangleCount].mtpzl.X = curve2Plus1IconnectingCurvePlusRadiusEndPoint.X;
                retval[triangleCount].mtpzl.Y = curve2Plus1IconnectingCurvePlusRadiusEndPoint.Y;
                retval[triangleCount].mtpzn = pointValues[curveIndex];
                triangleCount++;
                retval[triangleCount].mtpzl.X = curve2Plus1IconnectingCurvePlusRadiusStartPoint.X;
                retval[triangleCount].mtpzl.Y = curve2Plus1IconnectingCurvePlusRadiusStartPoint.Y;
                retval[triangleCount].mtpzn = pointValues[curveIndex];
                triangleCount++;
                retval[triangleCount].mtpzl.X = curve2Plus1IconnectingCurveMinusRadiusEndPoint.X;
                retval[triangleCount].mtpzl.Y = curve2Plus1IconnectingCurveMinusRadiusEndPoint.Y;
                retval[triangleCount].mtpzn = pointValues[curveIndex];
                triangleCount++;
                retval[triangleCount].mtpzl.X = curve2Plus1IconnectingCurveMinusRadiusStartPoint.X;
                retval[triangleCount].mtpzl.Y = curve2Plus1IconnectingCurveMinusRadiusStartPoint.Y;
                retval[triangleCount].mtpzn = pointValues[curveIndex];
                triangleCount++;
                bIconnectingCurve = false;
            }
            if (IsItFirstCurve) //First curve
            {
                curveStartPoint = points[curveIndex];
                curveEndPoint = points[curveIndex + 1];

                // A zero-length segment skips Atan2, whose result would be meaningless there, and
                // keeps the previous angle.
                if (curveStartPoint.X != curveEndPoint.X || curveStartPoint.Y != curveEndPoint.Y)
                {
                    float dx = curveEndPoint.X - curveStartPoint.X;
                    angle = (float)Math.Atan2(curveEndPoint.Y - curveStartPoint.Y, dx);
                }

                // Sin and cos of the angle, scaled by half the width, give the offset
                // perpendicular to the segment; a vertical segment is offset sideways by
                // lineWidth/2.
                float right_sin = radiusHalf * (float)Math.Sin(angle);
                float ulos_cos = -radiusHalf * (float)Math.Cos(angle);
                // For example, angle 0 (a segment along +X) with lineWidth 4 gives right_sin 0 and
                // ulos_cos -2, so the plus edge runs at y - 2 and the minus edge at y + 2.
                curvePlusRadiusStartPoint.X = curveStartPoint.X + right_sin;
                curvePlusRadiusStartPoint.Y = curveStartPoint.Y + ulos_cos;
                curvePlusRadiusEndPoint.X = curveEndPoint.X + right_sin;
                curvePlusRadiusEndPoint.Y = curveEndPoint.Y + ulos_cos;
                curveMinusRadiusStartPoint.X = curveStartPoint.X - right_sin;
                curveMinusRadiusStartPoint.Y = curveStartPoint.Y - ulos_cos;
                curveMinusRadiusEndPoint.X = curveEndPoint.X - right_sin;
                curveMinusRadiusEndPoint.Y = curveEndPoint.Y - ulos_cos;
            }
            else//copy previous data
            {
                // Consecutive segments share a point, so the look-ahead's start equals the
                // previous end, and its angle and offset points can be reused without recomputing.
                angle = angle2;
                curveStartPoint = curveNextStartPoint;
                curveEndPoint = curveNextEndPoint;
                curvePlusRadiusStartPoint = curveNextPlusRadiusStartPoint;
                curvePlusRadiusEndPoint = curveNextPlusRadiusEndPoint;
                curveMinusRadiusStartPoint = curveNextMinusRadiusStartPoint;
                curveMinusRadiusEndPoint = curveNextMinusRadiusEndPoint;
            }

            // In connected mode this look-ahead runs for every segment except the last. It
            // prepares the next segment and the joint corners between the two.
            if (!leftSide)
            {
                if (curveIndex < numberOfPolylines - 1)
                {
                    curveNextStartPoint = curveEndPoint;
                    // The guard above keeps this index in range: for the second-to-last segment,
                    // curveIndex + 2 equals pointCount - 1.
                    curveNextEndPoint = points[curveIndex + 2];
                    float test = curveNextEndPoint.Y;
                    test = curveNextStartPoint.Y;
                    // This is the same zero-length rule as for the current segment; angle2 keeps
                    // its previous value.
                    if (curveNextStartPoint.X != curveNextEndPoint.X || curveNextStartPoint.Y != curveNextEndPoint.Y)
                    {
                        float dxNext = curveNextEndPoint.X - curveNextStartPoint.X;
                        angle2 = (float)Math.Atan2(curveNextEndPoint.Y - curveNextStartPoint.Y, dxNext);
                    }

                    float right_sin = radiusHalf * (float)Math.Sin(angle2);
                    float ulos_cos = -radiusHalf * (float)Math.Cos(angle2);

                    curveNextPlusRadiusStartPoint.X = curveNextStartPoint.X + right_sin;
                    curveNextPlusRadiusStartPoint.Y = curveNextStartPoint.Y + ulos_cos;
                    curveNextPlusRadiusEndPoint.X = curveNextEndPoint.X + right_sin;
                    curveNextPlusRadiusEndPoint.Y = curveNextEndPoint.Y + ulos_cos;
                    curveNextMinusRadiusStartPoint.X = curveNextStartPoint.X - right_sin;
                    curveNextMinusRadiusStartPoint.Y = curveNextStartPoint.Y - ulos_cos;
                    curveNextMinusRadiusEndPoint.X = curveNextEndPoint.X - right_sin;
                    curveNextMinusRadiusEndPoint.Y = curveNextEndPoint.Y - ulos_cos;

                    // The joint corners are saved here in order: this segment's plus end, the next
                    // segment's plus start, the shared point (twice), the next segment's minus
                    // start and this segment's minus end. They are emitted at the top of the next
                    // iteration.
                    curve1Plus2IconnectingCurvePlusRadiusStartPoint = curvePlusRadiusEndPoint;
                    curve1Plus2IconnectingCurvePlusRadiusEndPoint = curveNextPlusRadiusStartPoint;
                    curve2Plus1IconnectingCurvePlusRadiusEndPoint = curveNextStartPoint;
                    curve2Plus1IconnectingCurvePlusRadiusStartPoint = curveNextStartPoint;
                    curve2Plus1IconnectingCurveMinusRadiusEndPoint = curveNextMinusRadiusStartPoint;
                    curve2Plus1IconnectingCurveMinusRadiusStartPoint = curveMinusRadiusEndPoint;

                    bIconnectingCurve = true;
                }
            }

            // The segment quad is split into the triangles (plus start, minus end, minus start)
            // and (plus start, plus end, minus end), which share the diagonal from plus start to
            // minus end.
            retval[triangleCount].mtpzl.X = curvePlusRadiusStartPoint.X;
            retval[triangleCount].mtpzl.Y = curvePlusRadiusStartPoint.Y;
            retval[triangleCount].mtpzn = pointValues[curveIndex];
            triangleCount++;
            retval[triangleCount].mtpzl.X = curveMinusRadiusEndPoint.X;
            retval[triangleCount].mtpzl.Y = curveMinusRadiusEndPoint.Y;
            retval[triangleCount].mtpzn = pointValues[curveIndex];
            triangleCount++;
            retval[triangleCount].mtpzl.X = curveMinusRadiusStartPoint.X;
            retval[triangleCount].mtpzl.Y = curveMinusRadiusStartPoint.Y;
            retval[triangleCount].mtpzn = pointValues[curveIndex];
            triangleCount++;
            retval[triangleCount].mtpzl.X = curvePlusRadiusStartPoint.X;
            retval[triangleCount].mtpzl.Y = curvePlusRadiusStartPoint.Y;
            retval[triangleCount].mtpzn = pointValues[curveIndex];
            triangleCount++;
            retval[triangleCount].mtpzl.X = curvePlusRadiusEndPoint.X;
            retval[triangleCount].mtpzl.Y = curvePlusRadiusEndPoint.Y;
            retval[triangleCount].mtpzn = pointValues[curveIndex];
            triangleCount++;
            retval[triangleCount].mtpzl.X = curveMinusRadiusEndPoint.X;
            retval[triangleCount].mtpzl.Y = curveMinusRadiusEndPoint.Y;
            retval[triangleCount].mtpzn = pointValues[curveIndex];
            triangleCount++;
            // This extra increment makes separate mode step by two, pairing points as (0,1), (2,3)
            // and so on. With an odd point count the last point has no partner and is ignored; for
            // example, 3 points draw only (0,1).
            if (separateSegments)
            {
                curveIndex++;
            }
        }

        // Unlike mtrrr, the array is returned at its full requiredSize length.
        return retval;
    }

    /// <summary>
    /// Uses the same extrusion as mtqjw, but writes positions to mtpzo/mtpzp and a colour index to
    /// mtpzj. A segment's start-side vertices take the colour index of its start point and its
    /// end-side vertices that of its end point, so colour can change along the segment. Fewer than
    /// two points return null.
    /// </summary>
    private jjkje[] mtrrr(ElvaRo.RenderingDefinitions.PointFloat[] points, bool separateSegments, float lineWidth, int colorIndex, int[] colorIndices)
    {
        int pointCount = points.Length;
        if (pointCount < 2)
        {
            return null;
        }

        int srcColorIndex = colorIndex;
        // A null colorIndices array, or one whose length differs from points, is replaced by a new
        // array filled with colorIndex, so the whole line gets one colour. For example, 5 points
        // with 4 indices all use colorIndex.
        if (colorIndices == null || colorIndices.Length != points.Length)
        {
            colorIndices = new int[pointCount];
            for (int i = 0; i < pointCount; i++)
            {
                colorIndices[i] = srcColorIndex;
            }
        }
        int numberOfPolylines = pointCount - 1;
        int requiredSize = 0;
        if (separateSegments)
        {
            // In separate mode each pair of points makes one 6-vertex quad. For example, 5 points
            // give 5 / 2 = 2 pairs and 12 vertices; the odd last point is dropped.
            requiredSize = (pointCount / 2) * 6;//2 triangles per curve segment
        }
        else
        {
            // In connected mode the size is segments * 6 plus (segments - 1) * 6 for the joints,
            // the same count as in mtqjw.
            requiredSize = (numberOfPolylines - 1) * 6 * 2 + 6;//2 triangles per curve segment
        }

        jjkje[] retval = new jjkje[requiredSize];
        ElvaRo.RenderingDefinitions.PointFloat curveStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curvePlusRadiusStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveMinusRadiusStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curvePlusRadiusEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveMinusRadiusEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveNextStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveNextPlusRadiusStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveNextMinusRadiusStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveNextEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveNextPlusRadiusEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curveNextMinusRadiusEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curve1Plus2IconnectingCurvePlusRadiusStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curve1Plus2IconnectingCurvePlusRadiusEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curve2Plus1IconnectingCurvePlusRadiusStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curve2Plus1IconnectingCurveMinusRadiusStartPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curve2Plus1IconnectingCurvePlusRadiusEndPoint = new();
        ElvaRo.RenderingDefinitions.PointFloat curve2Plus1IconnectingCurveMinusRadiusEndPoint = new();
        float angle = 0;
        float angle2 = 0;
        float radiusHalf = (lineWidth / 2);
        bool leftSide = false;
        int triangleCount = 0;
        bool bIconnectingCurve = false;
        // srcIndex and destIndex hold the colour indices of the current segment's start and end.
        // destIndex survives from one iteration to the next, so at the top of an iteration it
        // still holds the shared point's colour.
        int srcIndex;
        int destIndex = 0;
        if (separateSegments)
        {
            leftSide = true;
        }

        int indexPolylinesMinusOne = numberOfPolylines - 1;

        for (int curveIndex = 0; curveIndex < numberOfPolylines; curveIndex++)
        {
            bool isItFirstCurve;
            if (!separateSegments)
            {
                isItFirstCurve = (curveIndex == 0) ? true : false;
                _ = points[curveIndex];

                leftSide = (curveIndex == indexPolylinesMinusOne) ? true : false;
            }
            else
            {
                leftSide = !leftSide;
                isItFirstCurve = true;
            }

            // All joint vertices use destIndex, which is still the colour of the point the two
            // segments share, so every joint is a single flat colour.
            if (bIconnectingCurve && !separateSegments)
            {
                retval[triangleCount].mtpzo = curve1Plus2IconnectingCurvePlusRadiusStartPoint.X;
                retval[triangleCount].mtpzp = curve1Plus2IconnectingCurvePlusRadiusStartPoint.Y;
                retval[triangleCount].mtpzj = destIndex;
                triangleCount++;
                retval[triangleCount].mtpzo = curve1Plus2IconnectingCurvePlusRadiusEndPoint.X;
                retval[triangleCount].mtpzp = curve1Plus2IconnectingCurvePlusRadiusEndPoint.Y;
                retval[triangleCount].mtpzj = destIndex;
                triangleCount++;
                retval[triangleCount].mtpzo = curve2Plus1IconnectingCurvePlusRadiusEndPoint.X;
                retval[triangleCount].mtpzp = curve2Plus1IconnectingCurvePlusRadiusEndPoint.Y;
                retval[triangleCount].mtpzj = destIndex;
                triangleCount++;
                retval[triangleCount].mtpzo = curve2Plus1IconnectingCurvePlusRadiusStartPoint.X;
                retval[triangleCount].mtpzp = curve2Plus1IconnectingCurvePlusRadiusStartPoint.Y;
                retval[triangleCount].mtpzj = destIndex;
                triangleCount++;
                retval[triangleCount].mtpzo = curve2Plus1IconnectingCurveMinusRadiusEndPoint.X;
                retval[triangleCount].mtpzp = curve2Plus1IconnectingCurveMinusRadiusEndPoint.Y;
                retval[triangleCount].mtpzj = destIndex;
                triangleCount++;
                retval[triangleCount].mtpzo = curve2Plus1IconnectingCurveMinusRadiusStartPoint.X;
                retval[triangleCount].mtpzp = curve2Plus1IconnectingCurveMinusRadiusStartPoint.Y;
                retval[triangleCount].mtpzj = destIndex;
                triangleCount++;
                bIconnectingCurve = false;
            }

            if (isItFirstCurve) //First curve
            {
                curveStartPoint = points[curveIndex];
                curveEndPoint = points[curveIndex + 1];
                // Colour indices come from the same positions as the endpoints: point i for the
                // start and point i + 1 for the end.
                srcIndex = colorIndices[curveIndex];
                destIndex = colorIndices[curveIndex + 1];
                if (curveStartPoint.X != curveEndPoint.X || curveStartPoint.Y != curveEndPoint.Y)
                {
                    float dx = curveEndPoint.X - curveStartPoint.X;
                    angle = (float)Math.Atan2(curveEndPoint.Y - curveStartPoint.Y, dx);
                }

                float right_sin = radiusHalf * (float)Math.Sin(angle);
                float ulos_cos = -radiusHalf * (float)Math.Cos(angle);
                curvePlusRadiusStartPoint.X = curveStartPoint.X + right_sin;
                curvePlusRadiusStartPoint.Y = curveStartPoint.Y + ulos_cos;
                curvePlusRadiusEndPoint.X = curveEndPoint.X + right_sin;
                curvePlusRadiusEndPoint.Y = curveEndPoint.Y + ulos_cos;
                curveMinusRadiusStartPoint.X = curveStartPoint.X - right_sin;
                curveMinusRadiusStartPoint.Y = curveStartPoint.Y - ulos_cos;
                curveMinusRadiusEndPoint.X = curveEndPoint.X - right_sin;
                curveMinusRadiusEndPoint.Y = curveEndPoint.Y - ulos_cos;
            }
            else//copy previous data
            {
                angle = angle2;
                curveStartPoint = curveNextStartPoint;
                curveEndPoint = curveNextEndPoint;
                // The previous segment's end colour becomes this segment's start colour, matching
                // the shared point, so the gradient is continuous across the joint.
                srcIndex = destIndex;
                destIndex = colorIndices[curveIndex + 1];
                curvePlusRadiusStartPoint = curveNextPlusRadiusStartPoint;
                curvePlusRadiusEndPoint = curveNextPlusRadiusEndPoint;
                curveMinusRadiusStartPoint = curveNextMinusRadiusStartPoint;
                curveMinusRadiusEndPoint = curveNextMinusRadiusEndPoint;
            }

            // Unlike mtqjw, this look-ahead also tests !separateSegments, so separate mode never
            // prepares a next segment.
            if (!leftSide && !separateSegments && (curveIndex < (numberOfPolylines - 1)))
            {
                curveNextStartPoint = curveEndPoint;
                curveNextEndPoint = points[curveIndex + 2];
                float test = curveNextEndPoint.Y;
                test = curveNextStartPoint.Y;
                if (curveNextStartPoint.X != curveNextEndPoint.X || curveNextStartPoint.Y != curveNextEndPoint.Y)
                {
                    float dxNext = curveNextEndPoint.X - curveNextStartPoint.X;
                    angle2 = (float)Math.Atan2(curveNextEndPoint.Y - curveNextStartPoint.Y, dxNext);
                }

                float right_sin = radiusHalf * (float)Math.Sin(angle2);
                float ulos_cos = -radiusHalf * (float)Math.Cos(angle2);

                curveNextPlusRadiusStartPoint.X = curveNextStartPoint.X + right_sin;
                curveNextPlusRadiusStartPoint.Y = curveNextStartPoint.Y + ulos_cos;
                curveNextPlusRadiusEndPoint.X = curveNextEndPoint.X + right_sin;
                curveNextPlusRadiusEndPoint.Y = curveNextEndPoint.Y + ulos_cos;
                curveNextMinusRadiusStartPoint.X = curveNextStartPoint.X - right_sin;
                curveNextMinusRadiusStartPoint.Y = curveNextStartPoint.Y - ulos_cos;
                curveNextMinusRadiusEndPoint.X = curveNextEndPoint.X - right_sin;
                curveNextMinusRadiusEndPoint.Y = curveNextEndPoint.Y - ulos_cos;

                curve1Plus2IconnectingCurvePlusRadiusStartPoint = curvePlusRadiusEndPoint;
                curve1Plus2IconnectingCurvePlusRadiusEndPoint = curveNextPlusRadiusStartPoint;
                curve2Plus1IconnectingCurvePlusRadiusEndPoint = curveNextStartPoint;
                curve2Plus1IconnectingCurvePlusRadiusStartPoint = curveNextStartPoint;
                curve2Plus1IconnectingCurveMinusRadiusEndPoint = curveNextMinusRadiusStartPoint;
                curve2Plus1IconnectingCurveMinusRadiusStartPoint = curveMinusRadiusEndPoint;
                bIconnectingCurve = true;
            }

            retval[triangleCount].mtpzo = curvePlusRadiusStartPoint.X;
            retval[triangleCount].mtpzp = curvePlusRadiusStartPoint.Y;
            // Start-side corners get srcIndex and end-side corners get destIndex, so interpolation
            // across the quad blends from the start point's colour to the end point's.
            retval[triangleCount].mtpzj = srcIndex;
            triangleCount++;
            retval[triangleCount].mtpzo = curveMinusRadiusEndPoint.X;
            retval[triangleCount].mtpzp = curveMinusRadiusEndPoint.Y;
            retval[triangleCount].mtpzj = destIndex;
            triangleCount++;
            retval[triangleCount].mtpzo = curveMinusRadiusStartPoint.X;
            retval[triangleCount].mtpzp = curveMinusRadiusStartPoint.Y;
            retval[triangleCount].mtpzj = srcIndex;
            triangleCount++;
            retval[triangleCount].mtpzo = curvePlusRadiusStartPoint.X;
            retval[triangleCount].mtpzp = curvePlusRadiusStartPoint.Y;
            retval[triangleCount].mtpzj = srcIndex;
            triangleCount++;
            retval[triangleCount].mtpzo = curvePlusRadiusEndPoint.X;
            retval[triangleCount].mtpzp = curvePlusRadiusEndPoint.Y;
            retval[triangleCount].mtpzj = destIndex;
            triangleCount++;
            retval[triangleCount].mtpzo = curveMinusRadiusEndPoint.X;
            retval[triangleCount].mtpzp = curveMinusRadiusEndPoint.Y;
            retval[triangleCount].mtpzj = destIndex;
            triangleCount++;
            // As in mtqjw, this extra increment steps through the points in pairs.
            if (separateSegments)
            {
                curveIndex++;
            }
        }

        // Trims the array to the number of vertices actually written. For the sizes computed above
        // the two agree; for example, 5 points in separate mode allocate 12 and write 12.
        Array.Resize(ref retval, triangleCount);
        return retval;
    }

    /// <summary>
    /// Sets the jjklw.mtsdy state to whether m_uiAntiAliasFactor exceeds 1, and records the
    /// matching m_AntiAliasState value, so a factor of 0 or 1 counts as off. It then applies
    /// BlendOperation.Add with factors lhklw.mtrul and lhklw.mtrum through mtqjd.
    /// </summary>
    private void mtqjc()
    {
        mtter(jjklw.mtsdy, (m_uiAntiAliasFactor > 1));
        m_AntiAliasState = (m_uiAntiAliasFactor > 1) ? RenderingEngineBase.xwbyy.xwbyw : RenderingEngineBase.xwbyy.xwbyx;
        mtqjd(SharpDX.Direct3D11.BlendOperation.Add, lhklw.mtrul, lhklw.mtrum);
    }

    /// <summary>
    /// Writes eight settings through mtter in a fixed order. The first four are a flag set to true,
    /// then the given operation and the two given factors. The last four are a second flag set to
    /// true, then Add with lhklw.mtruo and lhklw.mtrur. Only the first group depends on the
    /// arguments.
    /// </summary>
    private void mtqjd(SharpDX.Direct3D11.BlendOperation blendOperation, lhklw sourceBlend, lhklw destinationBlend)
    {
        mtter(jjklw.mtscf, true);
        mtter(jjklw.mtseg, blendOperation);
        mtter(jjklw.mtsby, sourceBlend);
        mtter(jjklw.mtsbz, destinationBlend);
        mtter(jjklw.mtsfl, true);
        mtter(jjklw.mtsfo, SharpDX.Direct3D11.BlendOperation.Add);
        mtter(jjklw.mtsfm, lhklw.mtruo);
        mtter(jjklw.mtsfn, lhklw.mtrur);
    }

    /// <summary>
    /// Only RenderTarget[0] is checked. In Direct3D 11 the blend-option and blend-operation
    /// enumerations start at 1, so 0 is not a valid value. Each zero field gets a default that
    /// together gives source-over alpha blending: Add for both operations, SourceAlpha for the
    /// source factors and InverseSourceAlpha for the destination factors. Fields that are already
    /// set are left unchanged.
    /// </summary>
    private static SharpDX.Direct3D11.BlendStateDescription mtrrs(SharpDX.Direct3D11.BlendStateDescription description)
    {
        //Fix to prevent crash when some struct values are left at 0.
        if (description.RenderTarget[0].BlendOperation == 0)
        {
            description.RenderTarget[0].BlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
        }

        if (description.RenderTarget[0].AlphaBlendOperation == 0)
        {
            description.RenderTarget[0].AlphaBlendOperation = SharpDX.Direct3D11.BlendOperation.Add;
        }

        if (description.RenderTarget[0].DestinationAlphaBlend == 0)
        {
            description.RenderTarget[0].DestinationAlphaBlend = SharpDX.Direct3D11.BlendOption.InverseSourceAlpha;
        }

        if (description.RenderTarget[0].DestinationBlend == 0)
        {
            description.RenderTarget[0].DestinationBlend = SharpDX.Direct3D11.BlendOption.InverseSourceAlpha;
        }

        // A None mask would block writes to every channel, so an unset mask is widened to All.
        if (description.RenderTarget[0].RenderTargetWriteMask == SharpDX.Direct3D11.ColorWriteMaskFlags.None)
        {
            description.RenderTarget[0].RenderTargetWriteMask = SharpDX.Direct3D11.ColorWriteMaskFlags.All;
        }

        if (description.RenderTarget[0].SourceAlphaBlend == 0)
        {
            description.RenderTarget[0].SourceAlphaBlend = SharpDX.Direct3D11.BlendOption.SourceAlpha;
        }

        if (description.RenderTarget[0].SourceBlend == 0)
        {
            description.RenderTarget[0].SourceBlend = SharpDX.Direct3D11.BlendOption.SourceAlpha;
        }

        return description;
    }

    /// <summary>
    /// Builds six vertices for a textured rectangle of width by height, centred on center and
    /// rotated by angle degrees. Every vertex gets z 0, w 1 and colour index color. Texture
    /// coordinates map corner 3 to (0,0), corner 0 to (1,0), corner 2 to (0,1) and corner 1 to
    /// (1,1), so u grows with local x and v with local y.
    /// </summary>
    private jjkjh[] mtqkm(ElvaRo.RenderingDefinitions.PointFloat center, float width, float height, float depth, float angle, int color)
    {
        int colorIndex = color;
        int vertexCount = 4; //Need 4 vertex no matter what in order to prevent artifacts

        /* Vertex0 (1,-1)
         * Vertex1 (1, 1)
         * Vertex2 (-, 1)
         * Vertex3 (-1,-1)
         */

        SharpDX.Matrix sizeMatix = SharpDX.Matrix.Scaling(width / 2, height / 2, 0);
        // The angle is converted from degrees to radians and negated. In SharpDX's row-vector
        // order sizeMatix * angleMatix scales first and then rotates, so the rectangle turns about
        // its own centre before it is moved to center.
        SharpDX.Matrix angleMatix = SharpDX.Matrix.RotationZ(-angle * (float)Math.PI / 180);
        SharpDX.Vector2[] vertexArray = new SharpDX.Vector2[vertexCount];
        // These are the corners of a square from -1 to 1; the scaling maps them to plus or minus
        // half the width and height.
        vertexArray[0].X = 1;
        vertexArray[0].Y = -1;
        vertexArray[1].X = 1;
        vertexArray[1].Y = 1;
        vertexArray[2].X = -1;
        vertexArray[2].Y = 1;
        vertexArray[3].X = -1;
        vertexArray[3].Y = -1;
        for (int i = 0; i < vertexCount; i++)
        {
            // For example, width 10, height 4, angle 0 and center (100,50) turn corner 3 into
            // (-5,-2), which lands at (95,48), and corner 1 into (5,2), which lands at (105,52).
            vertexArray[i] = SharpDX.Vector2.TransformCoordinate(vertexArray[i], sizeMatix * angleMatix);
        }

        // Corners 0 and 2 are read twice because both triangles share the diagonal between them.
        float v3x = vertexArray[3].X;
        float v0x = vertexArray[0].X;
        float v2x = vertexArray[2].X;
        float v3y = vertexArray[3].Y;
        float v0y = vertexArray[0].Y;
        float v2y = vertexArray[2].Y;
        float v0tx = vertexArray[0].X;
        float v1tx = vertexArray[1].X;
        float v2tx = vertexArray[2].X;
        float v0ty = vertexArray[0].Y;
        float v1ty = vertexArray[1].Y;
        float v2ty = vertexArray[2].Y;
        int numberOfTriangles = 2;
        int verticesPerTriangle = 3;
        jjkjh[] retval = new jjkjh[numberOfTriangles * verticesPerTriangle];
        int index = 0;
        float u1 = 0, u2 = 1, v1 = 0, v2 = 1;
        float x = center.X;
        float y = center.Y;

        // The two triangles are (3,0,2) and (0,1,2); together they cover the rectangle.
        retval[index++] = new jjkjh(x + v3x, y + v3y, 0, 1, colorIndex, u1, v1);
        retval[index++] = new jjkjh(x + v0x, y + v0y, 0, 1, colorIndex, u2, v1);
        retval[index++] = new jjkjh(x + v2x, y + v2y, 0, 1, colorIndex, u1, v2);
        retval[index++] = new jjkjh(x + v0tx, y + v0ty, 0, 1, colorIndex, u2, v1);
        retval[index++] = new jjkjh(x + v1tx, y + v1ty, 0, 1, colorIndex, u2, v2);
        retval[index++] = new jjkjh(x + v2tx, y + v2ty, 0, 1, colorIndex, u1, v2);
        return retval;
    }

    /// <summary>
    /// Builds a rectangular frame of width by height whose border is borderWidth thick, as 8
    /// triangles (24 vertices) that all share one colour index. The frame's inner corners are
    /// returned through innerVertices, rotated but relative to the centre rather than translated,
    /// in the same corner order as the outer corners. That lets a caller fill the hole, for example
    /// by passing them to mtqhh.
    /// </summary>
    private jjkje[] mtqhd(ElvaRo.RenderingDefinitions.PointFloat center, jjkmt shapeStyle, jjksx fillStyle, bool useFill, float width, float height, float borderWidth, float angle, out SharpDX.Vector2[] innerVertices, int color)
    {
        int colorIndex = color;

        jjkje[] retval = null;

        int vertexCount = 4; //Need 4 vertex no matter what in order to prevent artifacts

        /* Vertex0 (1,-1)
         * Vertex1 (1, 1)
         * Vertex2 (-, 1)
         * Vertex3 (-1,-1)
         */

        innerVertices = new SharpDX.Vector2[vertexCount];
        SharpDX.Vector2[] vertexArray = new SharpDX.Vector2[vertexCount];
        vertexArray[0].X = width / 2;
        vertexArray[0].Y = -height / 2;
        vertexArray[1].X = width / 2;
        vertexArray[1].Y = height / 2;
        vertexArray[2].X = -width / 2;
        vertexArray[2].Y = height / 2;
        vertexArray[3].X = -width / 2;
        vertexArray[3].Y = -height / 2;

        // Each side of the inner rectangle moves in by borderWidth. For example, width 10, height
        // 6 and border 1 give outer corners at (±5, ±3) and inner corners at (±4, ±2). If
        // borderWidth exceeds half a dimension, the inner coordinates change sign and cross the
        // centre, and the border strips overlap.
        innerVertices[0].X = (width - borderWidth * 2) / 2;
        innerVertices[0].Y = -(height - borderWidth * 2) / 2;
        innerVertices[1].X = (width - borderWidth * 2) / 2;
        innerVertices[1].Y = (height - borderWidth * 2) / 2;
        innerVertices[2].X = -(width - borderWidth * 2) / 2;
        innerVertices[2].Y = (height - borderWidth * 2) / 2;
        innerVertices[3].X = -(width - borderWidth * 2) / 2;
        innerVertices[3].Y = -(height - borderWidth * 2) / 2;

        // Rotation is skipped for multiples of 360, including negative ones, because -360 % 360 is
        // -0, which compares equal to 0. The rotation by -angle gives the same result as the
        // RotationZ matrix used in mtqkm and mtqhe.
        if (angle % 360 != 0)
        {
            float cosTheta = (float)Math.Cos(-angle * (float)Math.PI / 180);
            float sinTheta = (float)Math.Sin(-angle * (float)Math.PI / 180);
            for (int i = 0; i < vertexCount; i++)
            {
                float newX = vertexArray[i].X * cosTheta - vertexArray[i].Y * sinTheta;
                float newY = vertexArray[i].X * sinTheta + vertexArray[i].Y * cosTheta;
                vertexArray[i].X = newX;
                vertexArray[i].Y = newY;

                newX = innerVertices[i].X * cosTheta - innerVertices[i].Y * sinTheta;
                newY = innerVertices[i].X * sinTheta + innerVertices[i].Y * cosTheta;
                innerVertices[i].X = newX;
                innerVertices[i].Y = newY;
            }
        }

        // The combined array holds outer corners at 0 to 3 and inner corners at 4 to 7, so inner
        // corner i + 4 sits inside outer corner i.
        int vertexArrayLength = vertexCount * 2;
        SharpDX.Vector2[] vertexArray2 = new SharpDX.Vector2[vertexArrayLength];
        for (int i = 0; i < 4; i++)
        {
            vertexArray2[i] = vertexArray[i];
        }

        for (int i = 0; i < 4; i++)
        {
            vertexArray2[i + 4] = innerVertices[i];
        }

        int V0 = 0, V1 = 1, V2 = 2, V3 = 3, V4 = 4, V5 = 5, V6 = 6, V7 = 7;
        // Each pair of triangles forms one border strip. (4,1,5) and (4,0,1) make the local +x
        // side, (3,4,7) and (3,0,4) the -y side, (3,7,6) and (3,6,2) the -x side, and (6,5,1) and
        // (6,1,2) the +y side.
        int[] indexArray = { V4, V1, V5, V4, V0, V1, V3, V4, V7, V3, V0, V4, V3, V7, V6, V3, V6, V2, V6, V5, V1, V6, V1, V2 };

        int numberOfTriangles = 8;
        int verticesPerTriangle = 3;
        retval = new jjkje[numberOfTriangles * verticesPerTriangle];
        int index = 0;
        for (int i = 0; i < indexArray.Length; i++)
        {
            // The corners are relative until this point; adding center places them.
            retval[index].mtpzp = center.Y + vertexArray2[indexArray[i]].Y;
            retval[index].mtpzo = center.X + vertexArray2[indexArray[i]].X;
            retval[index].mtpzj = colorIndex;
            index++;
        }

        return retval;
    }

    /// <summary>
    /// Colours a quad given as four corners relative to center. Before rotation the corner order is
    /// 0 (+x,-y), 1 (+x,+y), 2 (-x,+y) and 3 (-x,-y), as mtqhe and mtqhd produce it. The quad comes
    /// out in one of two layouts. Either two triangles whose corners take stroke or fill by
    /// colorDirection, giving a linear blend, or a four-triangle fan with stroke at the centre and
    /// fill at the corners.
    /// </summary>
    private jjkje[] mtqhh(ElvaRo.RenderingDefinitions.PointFloat center, int strokeColor, int fillColor, jjkms colorMode, jjkmp colorDirection, SharpDX.Vector2[] vertices)
    {
        int strokeColorIndex = strokeColor;
        int fillColorIndex = fillColor;
        int vertexCount = 4;
        jjkje[] retval = null;

        // Collapses to a single colour when colorMode is its zero value, or when it is mtsiz and
        // colorDirection is the zero value.
        if ((colorMode == jjkms.mtsiz && colorDirection == 0) || colorMode == 0)
        {
            fillColorIndex = strokeColorIndex;
        }

        // The two-triangle layout is used for mtsiz, for the zero mode, or when both colours are
        // equal; any other combination takes the centre fan below.
        if (colorMode == jjkms.mtsiz || colorMode == 0 || strokeColor == fillColor)
        {
            // The output below gives the value of inputVertex0_ to corner 3 and the value of
            // inputVertex3_ to corner 0. This default therefore colours corners 3 and 0 (the local
            // -y edge) with stroke and corners 1 and 2 (the +y edge) with fill. Any direction not
            // matched below keeps this default.
            int inputVertex0_Triangle01ColorIndex = strokeColorIndex;
            int inputVertex2_Triangle12ColorIndex = fillColorIndex;
            int inputVertex3_Triangle23ColorIndex = strokeColorIndex;
            int inputVertex1_Triangle30ColorIndex = fillColorIndex;
            // mtsiu and mtsiv repeat the default: the -y edge is stroke and the +y edge is fill.
            if (colorDirection == jjkmp.mtsiu || colorDirection == jjkmp.mtsiv)
            {
                inputVertex0_Triangle01ColorIndex = strokeColorIndex;
                inputVertex1_Triangle30ColorIndex = fillColorIndex;
                inputVertex3_Triangle23ColorIndex = strokeColorIndex;
                inputVertex2_Triangle12ColorIndex = fillColorIndex;
            }
            else if (colorDirection == jjkmp.mtsit)
            {
                // mtsit reverses the default: corners 3 and 0 get fill, and corners 1 and 2 get
                // stroke.
                inputVertex0_Triangle01ColorIndex = fillColorIndex;
                inputVertex1_Triangle30ColorIndex = strokeColorIndex;
                inputVertex3_Triangle23ColorIndex = fillColorIndex;
                inputVertex2_Triangle12ColorIndex = strokeColorIndex;
            }
            else if (colorDirection == jjkmp.mtsis || colorDirection == jjkmp.mtsiw)
            {
                // mtsis and mtsiw split along x: corners 3 and 2 (the -x side) get stroke, and
                // corners 0 and 1 get fill.
                inputVertex0_Triangle01ColorIndex = strokeColorIndex;
                inputVertex1_Triangle30ColorIndex = fillColorIndex;
                inputVertex3_Triangle23ColorIndex = fillColorIndex;
                inputVertex2_Triangle12ColorIndex = strokeColorIndex;
            }
            else if (colorDirection == jjkmp.mtrvs)
            {
                // mtrvs mirrors mtsis: corners 0 and 1 (the +x side) get stroke, and corners 2 and
                // 3 get fill.
                inputVertex0_Triangle01ColorIndex = fillColorIndex;
                inputVertex1_Triangle30ColorIndex = strokeColorIndex;
                inputVertex3_Triangle23ColorIndex = strokeColorIndex;
                inputVertex2_Triangle12ColorIndex = fillColorIndex;
            }

            // Corners 0 and 2 are read twice because the two triangles share that diagonal.
            float v3x = vertices[3].X;
            float v0x = vertices[0].X;
            float v2x = vertices[2].X;
            float v3y = vertices[3].Y;
            float v0y = vertices[0].Y;
            float v2y = vertices[2].Y;
            float v0tx = vertices[0].X;
            float v1tx = vertices[1].X;
            float v2tx = vertices[2].X;
            float v0ty = vertices[0].Y;
            float v1ty = vertices[1].Y;
            float v2ty = vertices[2].Y;
            int numberOfTriangles = 2;
            int verticesPerTriangle = 3;
            retval = new jjkje[numberOfTriangles * verticesPerTriangle];
            int index = 0;
            // The triangles are (3,0,2) and (0,1,2), the same split as in mtqkm, with the colour
            // chosen for each corner above.
            retval[index].mtpzo = center.X + v3x;
            retval[index].mtpzp = center.Y + v3y;
            retval[index].mtpzj = inputVertex0_Triangle01ColorIndex;
            index++;
            retval[index].mtpzo = center.X + v0x;
            retval[index].mtpzp = center.Y + v0y;
            retval[index].mtpzj = inputVertex3_Triangle23ColorIndex;
            index++;
            retval[index].mtpzo = center.X + v2x;
            retval[index].mtpzp = center.Y + v2y;
            retval[index].mtpzj = inputVertex2_Triangle12ColorIndex;
            index++;
            retval[index].mtpzo = center.X + v0tx;
            retval[index].mtpzp = center.Y + v0ty;
            retval[index].mtpzj = inputVertex3_Triangle23ColorIndex;
            index++;
            retval[index].mtpzo = center.X + v1tx;
            retval[index].mtpzp = center.Y + v1ty;
            retval[index].mtpzj = inputVertex1_Triangle30ColorIndex;
            index++;
            retval[index].mtpzo = center.X + v2tx;
            retval[index].mtpzp = center.Y + v2ty;
            retval[index].mtpzj = inputVertex2_Triangle12ColorIndex;
            index++;
        }
        else
        {
            // The fan has four triangles (12 vertices). The centre takes the stroke colour and
            // every corner the fill colour, so colour blends from the centre outwards.
            int lineStrokeColor = strokeColorIndex;
            int lineFillColor = fillColorIndex;
            int numberOfTriangles = vertexCount;
            int verticesPerTriangle = 3;

            retval = new jjkje[numberOfTriangles * verticesPerTriangle];
            int index = 0;

            for (int nCntr = 0; nCntr < vertexCount; nCntr++)
            {
                retval[index].mtpzo = center.X;
                retval[index].mtpzp = center.Y;
                retval[index].mtpzj = lineStrokeColor;
                index++;
                retval[index].mtpzo = center.X + vertices[nCntr].X;
                retval[index].mtpzp = center.Y + vertices[nCntr].Y;
                retval[index].mtpzj = lineFillColor;
                index++;
                // The last triangle wraps back to corner 0, giving (c,0,1), (c,1,2), (c,2,3) and
                // (c,3,0).
                int n = nCntr + 1;
                if (nCntr == vertexCount - 1)
                {
                    n = 0;
                }

                retval[index].mtpzo = center.X + vertices[n].X;
                retval[index].mtpzp = center.Y + vertices[n].Y;
                retval[index].mtpzj = lineFillColor;
                index++;
            }
        }

        return retval;
    }

    /// <summary>
    /// Builds the vertices of a filled rectangle. When angle is exactly 0 and width or height is
    /// exactly 1, it returns a one-unit strip directly. Otherwise it turns a unit square into the
    /// rotated, sized corners, as mtqkm does, and passes them to mtqhh for colouring.
    /// </summary>
    private jjkje[] mtqhe(ElvaRo.RenderingDefinitions.PointFloat center, jjksx fillStyle, bool useFill, float width, float height, float thickness, float angle, int polylineStrokeColor, int polylineFillColor, jjkms colorMode, jjkmp colorDirection)
    {
        if (angle == 0)
        {
            // These are exact float comparisons, so only a value of exactly 1 takes this shortcut.
            // When both width and height are 1, the height branch wins.
            if (height == 1 || width == 1)
            {
                jjkje[] retval = new jjkje[6];
                if (height == 1)
                {
                    // The horizontal strip spans x from center.X - width/2 to center.X + width/2,
                    // and y from center.Y to center.Y + 1, so it lies below the centre rather than
                    // straddling it. For example, center (10,20) and width 8 give x 6 to 14 and y
                    // 20 to 21. The triangles are (0,1,2) and (3,4,5).
                    float xOffSet = width / 2;
                    retval[0].mtpzo = (center.X - xOffSet);
                    retval[0].mtpzp = (center.Y);
                    retval[1].mtpzo = center.X + xOffSet;
                    retval[1].mtpzp = center.Y;
                    retval[2].mtpzo = center.X - xOffSet;
                    retval[2].mtpzp = center.Y + 1;
                    retval[3].mtpzo = center.X + xOffSet;
                    retval[3].mtpzp = center.Y;
                    retval[4].mtpzo = center.X + xOffSet;
                    retval[4].mtpzp = center.Y + 1;
                    retval[5].mtpzo = center.X - xOffSet;
                    retval[5].mtpzp = center.Y + 1;
                    // In mtsiz mode only the horizontal directions split the colour: mtsis and
                    // mtsiw put stroke at the left end and fill at the right, and mtrvs does the
                    // reverse. These match mtqhh's corner choices. Any other direction gives the
                    // whole strip the stroke colour.
                    if (colorMode == jjkms.mtsiz)
                    {
                        switch (colorDirection)
                        {
                            default:
                                for (int numCntr = 0; numCntr < retval.Length; numCntr++)
                                {
                                    retval[numCntr].mtpzj = polylineStrokeColor;
                                }
                                break;
                            case jjkmp.mtsis:
                            case jjkmp.mtsiw:
                                retval[0].mtpzj = polylineStrokeColor;
                                retval[1].mtpzj = polylineFillColor;
                                retval[2].mtpzj = polylineStrokeColor;
                                retval[3].mtpzj = polylineFillColor;
                                retval[4].mtpzj = polylineFillColor;
                                retval[5].mtpzj = polylineStrokeColor;
                                break;
                            case jjkmp.mtrvs:
                                retval[0].mtpzj = polylineFillColor;
                                retval[1].mtpzj = polylineStrokeColor;
                                retval[2].mtpzj = polylineFillColor;
                                retval[3].mtpzj = polylineStrokeColor;
                                retval[4].mtpzj = polylineStrokeColor;
                                retval[5].mtpzj = polylineFillColor;
                                break;
                        }
                    }
                    else
                    {
                        // In any other mode the whole strip takes the stroke colour; unlike mtqhh,
                        // these strips never use the centre fan.
                        for (int numCntr = 0; numCntr < retval.Length; numCntr++)
                        {
                            retval[numCntr].mtpzj = polylineStrokeColor;
                        }
                    }
                }
                else
                {
                    // The vertical strip spans x from center.X to center.X + 1, and y from
                    // center.Y - height/2 to center.Y + height/2.
                    float yOffSet = height / 2;
                    retval[0].mtpzo = center.X;
                    retval[0].mtpzp = center.Y - yOffSet;
                    retval[1].mtpzo = center.X + 1;
                    retval[1].mtpzp = center.Y - yOffSet;
                    retval[2].mtpzo = center.X;
                    retval[2].mtpzp = center.Y + yOffSet;
                    retval[3].mtpzo = center.X + 1;
                    retval[3].mtpzp = center.Y - yOffSet;
                    retval[4].mtpzo = center.X + 1;
                    retval[4].mtpzp = center.Y + yOffSet;
                    retval[5].mtpzo = center.X;
                    retval[5].mtpzp = center.Y + yOffSet;
                    if (colorMode == jjkms.mtsiz)
                    {
                        switch (colorDirection)
                        {
                            default:
                                for (int numCntr = 0; numCntr < retval.Length; numCntr++)
                                {
                                    retval[numCntr].mtpzj = polylineStrokeColor;
                                }
                                break;
                            // For vertical strips only the vertical directions split the colour:
                            // mtsit puts fill at the top (center.Y - yOffSet) and stroke at the
                            // bottom, and mtsiu and mtsiv do the reverse.
                            case jjkmp.mtsit:
                                retval[0].mtpzj = polylineFillColor;
                                retval[1].mtpzj = polylineFillColor;
                                retval[2].mtpzj = polylineStrokeColor;
                                retval[3].mtpzj = polylineFillColor;
                                retval[4].mtpzj = polylineStrokeColor;
                                retval[5].mtpzj = polylineStrokeColor;
                                break;
                            case jjkmp.mtsiu:
                            case jjkmp.mtsiv:
                                retval[0].mtpzj = polylineStrokeColor;
                                retval[1].mtpzj = polylineStrokeColor;
                                retval[2].mtpzj = polylineFillColor;
                                retval[3].mtpzj = polylineStrokeColor;
                                retval[4].mtpzj = polylineFillColor;
                                retval[5].mtpzj = polylineFillColor;
                                break;
                        }
                    }
                    else
                    {
                        for (int numCntr = 0; numCntr < retval.Length; numCntr++)
                        {
                            retval[numCntr].mtpzj = polylineStrokeColor;
                        }
                    }
                }

                return retval;
            }
        }

        int vertexCount = 4; //Need 4 vertex no matter what in order to prevent artifacts

        /* Vertex0 (1,-1)
         * Vertex1 (1, 1)
         * Vertex2 (-, 1)
         * Vertex3 (-1,-1)
         */

        SharpDX.Matrix sizeMatix = SharpDX.Matrix.Scaling(width / 2, height / 2, 0);
        // The rotation is the same as in mtqkm: convert degrees to radians, negate, and apply
        // after scaling so the rectangle turns about its centre.
        SharpDX.Matrix angleMatix = SharpDX.Matrix.RotationZ(-angle * (float)Math.PI / 180);
        SharpDX.Vector2[] vertexArray = new SharpDX.Vector2[vertexCount];
        vertexArray[0].X = 1;
        vertexArray[0].Y = -1;
        vertexArray[1].X = 1;
        vertexArray[1].Y = 1;
        vertexArray[2].X = -1;
        vertexArray[2].Y = 1;
        vertexArray[3].X = -1;
        vertexArray[3].Y = -1;
        for (int i = 0; i < vertexCount; i++)
        {
            vertexArray[i] = SharpDX.Vector2.TransformCoordinate(vertexArray[i], sizeMatix * angleMatix);
        }

        // The corners are still relative to the centre here; mtqhh adds center and chooses between
        // the two-triangle and fan layouts.
        return mtqhh(center, polylineStrokeColor, polylineFillColor, colorMode, colorDirection, vertexArray);
    }

}
