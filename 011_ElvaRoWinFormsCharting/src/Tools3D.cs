using ElvaRo.RenderingDefinitions;
using System;
using System.ComponentModel;
using SharpDX;

/// <summary>
/// Static tools for 3D handling.
/// </summary>
[Description("Static tools for 3D handling.")]
internal class Tools3D
{
    internal const float HalfPiF = (float)(Math.PI / 2f);
    internal const double HalfPi = Math.PI / 2;
    internal const float SmallValue = 0.01f;

    /// <summary>
    /// Largest length of the rectangle's diagonals projected onto the direction, rotated by the
    /// angle; both diagonals are used because one alone misses the longer extent for some angles.
    /// </summary>
    internal static float MaxProjectedExtent(RectangleRD rectBounds, double angleDegrees, Vector2 direction)
    {
        Vector2 dir = direction;
        if (angleDegrees != 0)
        {
            // The positive angle turns into a radian rotation of the direction, the opposite sign
            // from the aligned position helper.
            dir = Vector2.TransformCoordinate(direction, Matrix.RotationZ((float)(angleDegrees * Math.PI / 180)));
        }
        var size = new Vector2(rectBounds.Width, rectBounds.Height);
        var size2 = new Vector2(rectBounds.Width, -rectBounds.Height);
        // Collide with two edges.
        Vector2 edge1 = Vector2.Dot(size, dir) / Vector2.Dot(dir, dir) * dir;
        Vector2 edge2 = Vector2.Dot(size2, dir) / Vector2.Dot(dir, dir) * dir;
        float dist1 = edge1.Length();
        float dist2 = edge2.Length();
        if (dist1 > dist2)
        {
            return dist1;
        }
        else
        {
            return dist2;
        }
    }
    /// <summary>
    /// Determines the intersection point of the line segment defined by points A and B with the line segment defined by points C and D.
    /// </summary>
    /// <param name="a">First point (start) of line segment AB.</param>
    /// <param name="b">Second point (end) of line segment AB.</param>
    /// <param name="c">First point (start) of line segment CD.</param>
    /// <param name="d">Second point (end) of line segment CD.</param>
    /// <param name="result1">The intersection point of lines AB and CB if there was one, else default value.</param>
    /// <param name="result2">The intersection point of lines CD and AB if there was one, else default value.</param>
    /// <returns>True if there was an intersection, else false.</returns>
    /// <remarks>
    /// https://web.archive.org/web/20080731181605/http://mathworld.wolfram.com/Line-LineIntersection.html
    /// </remarks>
    public static bool IntersectSegments(Vector3 a, Vector3 b, Vector3 c, Vector3 d, out Vector3 result1, out Vector3 result2)
    {
        result1 = default;
        result2 = default;
        Vector3 ca = a - c;
        Vector3 dc = d - c;

        /* If the line-segment is a point, return false */
        float c2dSquared = dc.LengthSquared();
        // float.Epsilon only rejects exact zero lengths, so near-degenerate segments still pass.
        float eps = float.Epsilon;
        if (c2dSquared < eps)
        {
            return false;
        }
        Vector3 ba = b - a;
        /* If the line-segment is a point, return false */
        if (ba.LengthSquared() < eps)
        {
            return false;
        }

        /* Using unitless parameter, s : A + s(B-A), t : C + t(D-C) */
        double cadot1 = (double)ca.X * dc.X + (double)ca.Y * dc.Y + (double)ca.Z * dc.Z;
        double dcdot2 = (double)dc.X * ba.X + (double)dc.Y * ba.Y + (double)dc.Z * ba.Z;
        double cadot2 = (double)ca.X * ba.X + (double)ca.Y * ba.Y + (double)ca.Z * ba.Z;
        double dcdot1 = (double)dc.X * dc.X + (double)dc.Y * dc.Y + (double)dc.Z * dc.Z;
        double divisor = ((double)ba.X * ba.X + (double)ba.Y * ba.Y + (double)ba.Z * ba.Z) * dcdot1 - (dcdot2 * dcdot2);
        // A zero divisor means parallel segments, which are reported as not intersecting even when
        // they overlap.
        if (Math.Abs(divisor) < eps)
        {
            return false;
        }
        double s = (cadot1 * dcdot2 - cadot2 * dcdot1) / divisor;
        double t = (cadot1 + dcdot2 * s) / dcdot1;

        // Only parameters within 0 to 1 lie on both segments; otherwise the lines meet outside
        // them.
        if (s < 0 || 1 < s || t < 0 || 1 < t)
        {
            return false;
        }

        result1.X = (float)(a.X + s * ba.X);
        result1.Y = (float)(a.Y + s * ba.Y);
        result1.Z = (float)(a.Z + s * ba.Z);
        result2.X = (float)(c.X + t * dc.X);
        result2.Y = (float)(c.Y + t * dc.Y);
        result2.Z = (float)(c.Z + t * dc.Z);
        return true;
    }
    internal static double AngleBetween(Vector3 a, Vector3 b)
    {
        // Rounding can push the cosine just past 1 or -1, so it is clamped; zero-length vectors
        // give NaN and return 0 radians.
        double ret = Math.Acos(Math.Max(-1.0, Math.Min(1.0, (double)(Vector3.Dot(a, b) / (a.Length() * b.Length())))));
        if (double.IsNaN(ret))
        {
            return 0;
        }
        return ret;
    }
}
