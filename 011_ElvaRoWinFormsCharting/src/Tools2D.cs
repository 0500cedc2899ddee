/*
 * Static 2D geometry helpers built on SharpDX vectors and matrices. ComputeAlignedPosition and
 * IsInsideBox both place a box relative to an anchor point by rotating offsets about that anchor
 * and then translating. IsInsideBox then splits the placed box into two triangles and tests them
 * through FindTriangleIndex. The triangle tests rely on the signs of edge cross products. The
 * remaining methods convert arrays between point types or expand polylines into pairs of segment
 * endpoints, passing null input through as null.
 */
using System;
using System.ComponentModel;
using ElvaRo.WinForms.Charting;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using PointFloat = ElvaRo.WinForms.Charting.PointFloat;
using SizeFloat = ElvaRo.WinForms.Charting.SizeFloat;
using PointDouble2D = ElvaRo.WinForms.Charting.PointDouble2D;

/// <summary>
/// Static tools for 2D handling.
/// </summary>
[Description("Static tools for 2D handling.")]
internal class Tools2D
{
    internal const float HalfPiF = (float)(System.Math.PI / 2f);
    internal const double HalfPi = System.Math.PI / 2;

    /// <summary>
    /// The alignment output is the fractional anchor (0, 0.5 or 1) chosen by the alignment enums,
    /// and result is the handle point after rotating about position and rounding. Example with
    /// width 100, relativeAlign.X 0.5, margin 4, no rotation and position.X 200: Left gives
    /// handle.X -46 and result X 154, Center gives 0 and 200, and Right gives 46 and 246. The
    /// margin only applies to the Left/Top and Right/Bottom cases, where it pushes the handle
    /// inward.
    /// </summary>
    internal static void ComputeAlignedPosition(ElvaRo.RenderingDefinitions.SizeFloat size, ElvaRo.RenderingDefinitions.PointFloat position, ElvaRo.RenderingDefinitions.PointFloat relativeAlign, AlignmentHorizontal alignHorizontal, AlignmentVertical alignVertical, double angleDegrees, int margin, out ElvaRo.RenderingDefinitions.PointFloat result, out ElvaRo.RenderingDefinitions.PointFloat alignment)
    {
        float width = size.Width;
        float height = size.Height;
        // SharpDX uses clock rotation.
        float angle = -(float)(Math.PI / 180 * angleDegrees);

        Vector2 origin = new Vector2(position.X, position.Y);
        Vector2 handle;
        // Vector presents vector from rotation point to handle.
        handle = new Vector2();
        if (alignHorizontal == AlignmentHorizontal.Left)
        {
            alignment.X = 0;
            handle.X = -relativeAlign.X * width + margin;
        }
        else if (alignHorizontal == AlignmentHorizontal.Center)
        {
            alignment.X = 0.5F;
            handle.X = -relativeAlign.X * width + width / 2;
        }
        else
        {
            alignment.X = 1;
            handle.X = (1 - relativeAlign.X) * width - margin;
        }
        if (alignVertical == AlignmentVertical.Top)
        {
            alignment.Y = 0;
            handle.Y = -relativeAlign.Y * height + margin;
        }
        else if (alignVertical == AlignmentVertical.Center)
        {
            alignment.Y = 0.5F;
            handle.Y = -relativeAlign.Y * height + height / 2;
        }
        else
        {
            alignment.Y = 1;
            handle.Y = (1 - relativeAlign.Y) * height - margin;
        }
        // Rotation comes before translation, so the handle turns about position rather than about
        // the coordinate origin.
        Matrix rot = Matrix.RotationZ(angle) * Matrix.Translation(origin.X, origin.Y, 0);
        handle = Vector2.TransformCoordinate(handle, rot);
        // Rounds by adding 0.5 and truncating to int, then stores the whole numbers back as
        // floats.
        result = new ElvaRo.RenderingDefinitions.PointFloat((int)(handle.X + 0.5F), (int)(handle.Y + 0.5F));
    }
    /// <summary>
    /// Returns the factor t such that t * axis is the projection of vector on axis, and axis need
    /// not be unit length. For example, vector (3, 4) on axis (2, 0) gives 6 / 4 = 1.5. A zero axis
    /// gives 0 / 0, which is NaN.
    /// </summary>
    internal static float ProjectionFactor(Vector2 vector, Vector2 axis)
    {
        return Vector2.Dot(vector, axis) / Vector2.Dot(axis, axis);
    }
    internal static ElvaRo.RenderingDefinitions.PointFloat[] ToPointFloats(Vector2[] points)
    {
        // Copies only X and Y into a new array.
        if (points == null)
        {
            return null;
        }
        int count = points.Length;
        ElvaRo.RenderingDefinitions.PointFloat[] ret = new ElvaRo.RenderingDefinitions.PointFloat[count];
        for (int i = 0; i < count; i++)
        {
            ret[i].X = points[i].X;
            ret[i].Y = points[i].Y;
        }
        return ret;
    }
    internal static bool IsInsideTriangle(Vector3 point1, Vector3 point2, Vector3 point3, Vector3 testPoint)
    {
        // Each v is the cross product of an edge with the vector to the test point. The point
        // counts as inside only if all three share a sign, so either winding order works. A point
        // on an edge or vertex gives a zero and returns false, and Z is ignored. Example: triangle
        // (0,0), (1,0), (0,1) with test point (0.25, 0.25) gives v1 -0.25, v2 -0.5 and v3 -0.25,
        // so the result is true.
        float x = testPoint.X;
        float y = testPoint.Y;
        float v1 = (x - point1.X) * (point2.Y - point1.Y) - (y - point1.Y) * (point2.X - point1.X);
        float v2 = (x - point2.X) * (point3.Y - point2.Y) - (y - point2.Y) * (point3.X - point2.X);
        float v3 = (x - point3.X) * (point1.Y - point3.Y) - (y - point3.Y) * (point1.X - point3.X);
        return (v1 * v2 > 0 && v1 * v3 > 0);
    }
    internal static bool IsInsideExpandedTriangle(Vector3 point1, Vector3 point2, Vector3 point3, Vector3 testPoint, float delta)
    {
        // Moves each vertex coordinate delta away from the centroid along that axis only, so a
        // coordinate equal to the centroid's moves in the positive direction, and a negative delta
        // shrinks the triangle. The vertices are value copies, so the caller's points are
        // unchanged. Example: with delta 1, triangle (0,0), (3,0), (0,3) has centroid (1,1) and
        // becomes (-1,-1), (4,-1), (-1,4).
        if (delta != 0)
        {
            Vector3 center;
            center.X = (point1.X + point2.X + point3.X) / 3;
            center.Y = (point1.Y + point2.Y + point3.Y) / 3;
            center.Z = (point1.Z + point2.Z + point3.Z) / 3;
            if (point1.X < center.X)
            {
                point1.X -= delta;
            }
            else
            {
                point1.X += delta;
            }
            if (point1.Y < center.Y)
            {
                point1.Y -= delta;
            }
            else
            {
                point1.Y += delta;
            }
            if (point1.Z < center.Z)
            {
                point1.Z -= delta;
            }
            else
            {
                point1.Z += delta;
            }
            if (point2.X < center.X)
            {
                point2.X -= delta;
            }
            else
            {
                point2.X += delta;
            }
            if (point2.Y < center.Y)
            {
                point2.Y -= delta;
            }
            else
            {
                point2.Y += delta;
            }
            if (point2.Z < center.Z)
            {
                point2.Z -= delta;
            }
            else
            {
                point2.Z += delta;
            }
            if (point3.X < center.X)
            {
                point3.X -= delta;
            }
            else
            {
                point3.X += delta;
            }
            if (point3.Y < center.Y)
            {
                point3.Y -= delta;
            }
            else
            {
                point3.Y += delta;
            }
            if (point3.Z < center.Z)
            {
                point3.Z -= delta;
            }
            else
            {
                point3.Z += delta;
            }
        }
        return IsInsideTriangle(point1, point2, point3, testPoint);
    }
    /// <summary>
    /// Finds index of triangle.
    /// </summary>
    /// <param name="triangles">Array with records of triangle definitions.</param>
    /// <param name="point">Point for testing.</param>
    /// <returns>Index as zero based, else -1.</returns>
    internal static int FindTriangleIndex(gtaxz[] triangles, Vector3 point)
    {
        if (triangles == null)
        {
            return -1;
        }
        float x = point.X;
        float y = point.Y;
        // Only X is checked for NaN, so a NaN Y is passed on to hhjsx. The first matching triangle
        // wins, so with overlapping triangles the lower index is reported.
        if (float.IsNaN(x))
        {
            return -1;
        }
        int count = triangles.Length;
        for (int i = 0; i < count; i++)
        {
            if (triangles[i].hhjsx(x, y))
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Tests whether point is inside box body defined with the given parameters.
    /// </summary>
    /// <param name="testedPoint">Point to be tested.</param>
    /// <param name="boxTopLeft">Position point for the box.</param>
    /// <param name="boxRelAlign">Relative position from box top-left corner.</param>
    /// <param name="boxSize">Size of the box.</param>
    /// <param name="boxAngle">Angle in degrees.</param>
    /// <returns>True point is truly inside box body.</returns>
    internal static bool IsInsideBox(PointFloat testedPoint, PointFloat boxTopLeft, PointFloat boxRelAlign, SizeFloat boxSize, double boxAngle)
    {
        // Corners are measured from the anchor, which lies boxRelAlign of the way across the box.
        // For example, width 100 with X 0.5 gives left -50 and right 50, while X 0 puts the anchor
        // on the left edge.
        float left = -boxSize.Width * boxRelAlign.X;
        float right = left + boxSize.Width;
        float top = -boxSize.Height * boxRelAlign.Y;
        float bottom = top + boxSize.Height;
        Vector3 p1;
        p1.X = left;
        p1.Y = top;
        p1.Z = 0;
        Vector3 p2;
        p2.X = right;
        p2.Y = top;
        p2.Z = 0;
        Vector3 p3;
        p3.X = left;
        p3.Y = bottom;
        p3.Z = 0;
        Vector3 p4;
        p4.X = right;
        p4.Y = bottom;
        p4.Z = 0;
        // Transform points properly.
        // Angle is in clock-wise direction.
        Matrix trans;
        // An angle of exactly zero skips the rotation; otherwise the corners rotate about the
        // anchor and are then moved to boxTopLeft.
        if (boxAngle == 0)// No rotation.
        {
            trans = Matrix.Translation(boxTopLeft.X, boxTopLeft.Y, 0);
        }
        else
        {
            trans = Matrix.RotationZ((float)MathRoutines.DegreesAsRadians(boxAngle)) * Matrix.Translation(boxTopLeft.X, boxTopLeft.Y, 0);
        }
        Vector3.TransformCoordinate(ref p1, ref trans, out p1);
        Vector3.TransformCoordinate(ref p2, ref trans, out p2);
        Vector3.TransformCoordinate(ref p3, ref trans, out p3);
        Vector3.TransformCoordinate(ref p4, ref trans, out p4);
        // Build triangles.
        gtaxz[] triangles = new gtaxz[2];
        // The two triangles p1-p2-p3 and p3-p2-p4 share the diagonal p2-p3 and together cover the
        // box.
        triangles[0].cabek = p1.X;
        triangles[0].cabel = p1.Y;
        triangles[0].cabem = p2.X;
        triangles[0].caben = p2.Y;
        triangles[0].cabeo = p3.X;
        triangles[0].cabep = p3.Y;
        triangles[1].cabek = p3.X;
        triangles[1].cabel = p3.Y;
        triangles[1].cabem = p2.X;
        triangles[1].caben = p2.Y;
        triangles[1].cabeo = p4.X;
        triangles[1].cabep = p4.Y;
        // Comprare.
        int r = FindTriangleIndex(triangles, new Vector3(testedPoint.X, testedPoint.Y, 0));
        return r >= 0;
    }
    /// <summary>
    /// Converts from line-segments to lines.
    /// </summary>
    /// <param name="point">Points to be converted.</param>
    /// <returns>Passed parameters on success, null in failure.</returns>
    internal static ElvaRo.RenderingDefinitions.PointFloat[] SegmentsToLines(ElvaRo.RenderingDefinitions.PointFloat[] point)
    {
        if (point == null)
        {
            return null;
        }
        int count = point.Length;
        if (count == 0)
        {
            return new ElvaRo.RenderingDefinitions.PointFloat[0];
        }
        else if (count == 1)
        {
            return new ElvaRo.RenderingDefinitions.PointFloat[] { point[0] };
        }
        // Turns a polyline into separate segments by repeating every inner point, so A, B, C
        // becomes A, B, B, C and n points give 2(n - 1). A single point comes back alone in a new
        // array rather than as a segment.
        int l = count - 1;
        ElvaRo.RenderingDefinitions.PointFloat[] ret = new ElvaRo.RenderingDefinitions.PointFloat[l * 2];
        for (int i = 0; i < l; i++)
        {
            ret[i * 2] = point[i];
            ret[i * 2 + 1] = point[i + 1];
        }
        return ret;
    }
    /// <summary>
    /// Builds the same values as ToRenderingPointDouble2D but for the charting PointDouble2D chosen
    /// by the alias at the top. In both methods qckdw and qckdx become the first and second
    /// constructor arguments.
    /// </summary>
    internal static PointDouble2D[] ToPointDouble2D(gtaxl[] points)
    {
        if (points == null)
        {
            return null;
        }
        int count = points.Length;
        var ret = new PointDouble2D[count];
        for (int i = 0; i < count; i++)
        {
            ret[i] = new PointDouble2D(points[i].qckdw, points[i].qckdx);
        }
        return ret;
    }
    internal static ElvaRo.RenderingDefinitions.PointDouble2D[] ToRenderingPointDouble2D(gtaxl[] points)
    {
        if (points == null)
        {
            return null;
        }
        int count = points.Length;
        var ret = new ElvaRo.RenderingDefinitions.PointDouble2D[count];
        for (int i = 0; i < count; i++)
        {
            ret[i] = new ElvaRo.RenderingDefinitions.PointDouble2D(points[i].qckdw, points[i].qckdx);
        }
        return ret;
    }
    internal static int[] IndicesToLines(int[] indices)
    {
        if (indices == null)
        {
            return null;
        }
        int count = indices.Length;
        if (count == 0)
        {
            return new int[0];
        }
        else if (count == 1)
        {
            return new int[] { indices[0] };
        }
        // Index counterpart of SegmentsToLines: [0, 1, 2] becomes [0, 1, 1, 2], with the same
        // handling of null, empty and single-element input.
        int l = count - 1;
        int[] ret = new int[l * 2];
        for (int i = 0; i < l; i++)
        {
            ret[i * 2] = indices[i];
            ret[i * 2 + 1] = indices[i + 1];
        }
        return ret;
    }
}
