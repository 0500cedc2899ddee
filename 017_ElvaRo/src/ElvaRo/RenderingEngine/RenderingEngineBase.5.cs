/*
 * Supplies static geometry and colour helpers for the rendering engine, plus two instance methods
 * that turn line geometry into triangle vertices. The geometry helpers cover 2D segment
 * intersection, points along a line, angles between vectors and per-polygon normals. The marker
 * builders share one pattern: SetSegment writes point pairs in unit coordinates, then every point
 * is transformed by a scale followed by a Z rotation. CreateLineTriangles walks points, optionally
 * through an index array, either as separate pairs or as a connected strip, and appends what mttwi
 * returns for each segment. Colours travel as packed ARGB ints and are converted to and from
 * RawColor4 for per-channel interpolation.
 */
using SharpDX;
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using RD = ElvaRo.RenderingDefinitions;
using SG = ElvaRo.SeriesForPopulating;


namespace ElvaRo.RenderingEngine
{
  internal abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
  {

    /// <summary>
    /// Solves the two segments in parametric form, p1 + ua·(p2 − p1) and p3 + ub·(p4 − p3). It
    /// reports a hit only when both parameters fall in [0, 1], so endpoints that merely touch count
    /// as a hit. Example: p1 (0,0), p2 (2,0), p3 (1,−1), p4 (1,1) give denominator 4, numeratorA 2
    /// and numeratorB 2, so ua = ub = 0.5 and the intersection is (1,0).
    /// </summary>
    public static bool SegmentIntersection(RD.PointFloat p1, RD.PointFloat p2, RD.PointFloat p3, RD.PointFloat p4, out RD.PointFloat intersection)
    {
      // The out parameter is set first because every false path returns without touching it again.
      intersection = new RD.PointFloat();

      // This is the 2D cross product of the two direction vectors. It is zero for parallel
      // segments, so collinear overlapping segments also return false.
      float denominator = (p4.Y - p3.Y) * (p2.X - p1.X) - (p4.X - p3.X) * (p2.Y - p1.Y);

      if (denominator == 0)
        return false;

      float numeratorA = (p4.X - p3.X) * (p1.Y - p3.Y) - (p4.Y - p3.Y) * (p1.X - p3.X);
      float numeratorB = (p2.X - p1.X) * (p1.Y - p3.Y) - (p2.Y - p1.Y) * (p1.X - p3.X);

      // ua locates the crossing along p1→p2 and ub along p3→p4; only ua is needed to build the
      // point.
      float ua = numeratorA / denominator;
      float ub = numeratorB / denominator;

      if (0 <= ua && ua <= 1 && 0 <= ub && ub <= 1)
      {
        intersection = new RD.PointFloat(p1.X + ua * (p2.X - p1.X), p1.Y + ua * (p2.Y - p1.Y));
        return true;
      }
      else
        return false;
    }

    /// <summary>
    /// Returns the point lying `distance` from `from` towards `to`, as a length-weighted average of
    /// the endpoints. Distance is not clamped, so values below 0 or above the length extrapolate
    /// past the ends. Example: from (0,0), to (3,4), distance 2 gives length 5 and remaining 3, so
    /// the point is ((3·0 + 2·3)/5, (3·0 + 2·4)/5) = (1.2, 1.6).
    /// </summary>
    public static bool PointAlongLine(RD.PointFloat from, RD.PointFloat to, float distance, out RD.PointFloat point)
    {
      point = new RD.PointFloat();

      float length = (float)System.Math.Sqrt((from.X - to.X) * (from.X - to.X)
                                        + (from.Y - to.Y) * (from.Y - to.Y));

      // Coincident endpoints would divide by zero below, so the method returns false and leaves
      // the point at its default value.
      if (length == 0)
        return false;

      float remaining = length - distance;

      point.X = (remaining * from.X + distance * to.X) / length;
      point.Y = (remaining * from.Y + distance * to.Y) / length;

      return true;
    }

    /// <summary>
    /// Convert radians to degrees.
    /// </summary>
    /// <param name="radians">The angle.</param>
    /// <returns>The angle in degrees.</returns>
    public static double RadiansToDegrees(double radians)
    {
      // Example: π/2 radians gives 90 degrees.
      return 180.0 * radians / System.Math.PI;
    }

    /// <summary>
    /// Returns the unsigned angle in radians, in the range 0 to π, from the cosine formed by the
    /// dot product divided by the product of the lengths. The division runs in float and is widened
    /// to double only for the clamp and Acos.
    /// </summary>
    public static double AngleBetween(Vector3 v1, Vector3 v2)
    {
      double angle = System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, (double)(Vector3.Dot(v1, v2) / (v1.Length() * v2.Length())))));

      // The cosine is clamped to [-1, 1] against rounding. Acos yields NaN when either vector has
      // zero length (0/0), which is reported as 0.
      if (double.IsNaN(angle))
      {
        return 0;
      }
      else
      {
        return angle;
      }
    }

    /// <summary>
    /// Overwrites NX, NY and NZ in place for consecutive groups of 3 (triangles) or 4 (quads)
    /// vertices. Each group's normal comes only from its first three vertices. The array length
    /// must be a multiple of the group size, because a partial group at the end indexes past the
    /// array. Example: (0,0,0), (1,0,0), (0,1,0) give a cross product of (0,0,1), which becomes
    /// (0,0,−1) when invert is false.
    /// </summary>
    public static void CalculateNormals(RD.PointFloat3DNormal[] points, bool invert, bool triangles)
    {
      int count = points.Length;
      Vector3 p0;
      Vector3 p1;
      Vector3 p2;
      Vector3 normal;
      float length;
      float scale;
      // Combined with the −sign factor in the scale, the stored normal is the negated cross
      // product when invert is false and the cross product itself when invert is true.
      float sign = invert ? -1 : +1;
      int index;
      Vector3 edgeA;
      Vector3 edgeB;
      int step = 0;

      if (triangles)
      {
        step = 3;
      }
      else
      {
        step = 4;
      }

      // The index advances at the bottom of the body by the group size, not in the loop header.
      for (index = 0; index < count;)
      {
        // Select three points aligned on the same polygon
        p0.X = points[index].X;
        p0.Y = points[index].Y;
        p0.Z = points[index].Z;
        p1.X = points[index + 1].X;
        p1.Y = points[index + 1].Y;
        p1.Z = points[index + 1].Z;
        p2.X = points[index + 2].X;
        p2.Y = points[index + 2].Y;
        p2.Z = points[index + 2].Z;

        // Compute the two vectors representing two consecutive edges of the polygon
        edgeA.X = p1.X - p0.X;
        edgeA.Y = p1.Y - p0.Y;
        edgeA.Z = p1.Z - p0.Z;

        edgeB.X = p2.X - p0.X;
        edgeB.Y = p2.Y - p0.Y;
        edgeB.Z = p2.Z - p0.Z;

        // Compute the normal vector (using cross product)
        normal.X = edgeA.Y * edgeB.Z - edgeA.Z * edgeB.Y;
        normal.Y = edgeA.Z * edgeB.X - edgeA.X * edgeB.Z;
        normal.Z = edgeA.X * edgeB.Y - edgeA.Y * edgeB.X;

        // Normalize normal vector
        length = (float)System.Math.Sqrt(normal.X * normal.X + normal.Y * normal.Y + normal.Z * normal.Z);

        // A degenerate polygon with collinear or repeated points yields a zero vector, which is
        // written unscaled instead of being divided by zero.
        if (length != 0)
        {
          scale = (-sign) / length;
          normal.X *= scale;
          normal.Y *= scale;
          normal.Z *= scale;
        }

        // Just copy the normal vector to each vertex used on the polygon
        points[index + 2].NX = points[index + 1].NX = points[index].NX = normal.X;
        points[index + 2].NY = points[index + 1].NY = points[index].NY = normal.Y;
        points[index + 2].NZ = points[index + 1].NZ = points[index].NZ = normal.Z;

        // Add the supplementary normals when using quads
        if (!triangles)
        {
          // A quad's fourth vertex receives the same normal but plays no part in computing it.
          points[index + 3].NX = normal.X;
          points[index + 3].NY = normal.Y;
          points[index + 3].NZ = normal.Z;
        }

        index += step;
      }
    }

    /// <summary>
    /// Maps each 0–255 byte channel of the colour to the 0–1 float range that SharpDX colours use;
    /// for example 255 becomes 1.0 and 51 becomes 0.2.
    /// </summary>
    public static RawColor4 ToRawColor4(RD.ColorRD color)
    {
      return new RawColor4()
      {
        A = color.A / 255f,
        B = color.B / 255f,
        G = color.G / 255f,
        R = color.R / 255f
      };
    }

    /// <summary>
    /// Writes one segment as two consecutive entries at index and index + 1 and gives both entries
    /// the same connected flag. Callers therefore pass even indices so that segments never overlap.
    /// </summary>
    public static void SetSegment(Vector2[] points, bool[] shapePointsConnected, int index,
                             float x1, float y1, float x2, float y2,
                             bool connected)
    {
      points[index].X = x1;
      points[index].Y = y1;
      shapePointsConnected[index] = connected;

      points[index + 1].X = x2;
      points[index + 1].Y = y2;
      shapePointsConnected[index + 1] = connected;
    }

    /// <summary>
    /// Creates and returns a box shape with a stem, with specified dimensions.
    /// </summary>
    /// <param name="width">The width of the object.</param>
    /// <param name="height">The height of the object.</param>
    /// <param name="rotation">The rotation of the object in degrees.</param>
    /// <param name="points">The points used for drawing the shape.</param>
    /// <param name="shapePointsConnected">The way the points should be interpreted.</param>
    public static void CreateBoxStemShape(float width, float height, float rotation, out Vector2[] points, out bool[] shapePointsConnected)
    {
      // Builds 16 segments (32 entries). Each segment starts where the previous one ended, so the
      // outline forms one continuous path: the box, side ticks on y = 0 and a stem down to y = −1.
      // Example with width 20 and height 10: bottom is −0.5 and scales to y = −5, box corners land
      // at x = ±4, the ticks span x = ±7 to ±10, and the stem ends at y = −10.
      points = new Vector2[32];
      shapePointsConnected = new bool[32];

      // X is scaled by half the width and Y by the full height, so unit x ±1 maps to ±width/2 and
      // unit y ±1 to ±height. The zero Z scale does not affect the 2D points.
      Matrix scale = Matrix.Scaling(width / 2, height, 0);
      // The angle is negated before converting degrees to radians. In the product below the scale
      // applies before the rotation, because SharpDX transforms row vectors.
      Matrix rotationMatrix = Matrix.RotationZ(-rotation * (float)System.Math.PI / 180f);

      // Dividing by height here cancels the later Y scaling, so the box always spans width/4 above
      // and below the centre whatever the height. A height of zero makes this value infinite.
      float bottom = -(width / height / 4);
      float top = -bottom;

      // The false entries retrace ground already reached, such as going from +1 back to +0.4 on y
      // = 0, which keeps each segment's start equal to the previous segment's end.
      SetSegment(points, shapePointsConnected, 0, -0.4f, bottom, +0.4f, bottom, true);
      SetSegment(points, shapePointsConnected, 2, +0.4f, bottom, +0.4f, 0, true);
      SetSegment(points, shapePointsConnected, 4, +0.4f, 0, +0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 6, +0.70000005f, 0, +1, 0, true);
      SetSegment(points, shapePointsConnected, 8, +1, 0, +0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 10, +0.70000005f, 0, +0.4f, 0, false);
      SetSegment(points, shapePointsConnected, 12, +0.4f, 0, +0.4f, top, true);
      SetSegment(points, shapePointsConnected, 14, +0.4f, top, -0.4f, top, true);
      SetSegment(points, shapePointsConnected, 16, -0.4f, top, -0.4f, 0, true);
      SetSegment(points, shapePointsConnected, 18, -0.4f, 0, -0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 20, -0.70000005f, 0, -1, 0, true);
      SetSegment(points, shapePointsConnected, 22, -1, 0, -0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 24, -0.70000005f, 0, -0.4f, 0, false);
      SetSegment(points, shapePointsConnected, 26, -0.4f, 0, -0.4f, bottom, true);
      SetSegment(points, shapePointsConnected, 28, -0.4f, bottom, 0, bottom, true);
      SetSegment(points, shapePointsConnected, 30, 0, bottom, 0, -1, true);

      // Scaling and rotation happen only after the whole unit outline is written, so SetSegment
      // always works in unit coordinates.
      for (int i = 0; i < 32; i++)
      {
        points[i] = Vector2.TransformCoordinate(points[i], scale * rotationMatrix);
      }

    }

    /// <summary>
    /// Works like CreateBoxStemShape but adds a diagonal wing at each box corner, for 28 segments
    /// (56 entries). Each wing is reached from the corner along a non-connected segment, drawn
    /// outward, and left along another non-connected segment back to the same corner.
    /// </summary>
    public static void CreateBoxStemWingsShape(float width, float height, float rotation, out Vector2[] points, out bool[] shapePointsConnected)
    {
      Matrix scale = Matrix.Scaling(width / 2, height, 0);
      Matrix rotationMatrix = Matrix.RotationZ(-rotation * (float)System.Math.PI / 180f);

      points = new Vector2[56];
      shapePointsConnected = new bool[56];

      float bottom = -(width / height / 4);
      float top = -bottom;


      // The wing offsets are in unit Y, so after scaling they sit 0.15·height and 0.3·height
      // beyond the box edge. The wings therefore depend on height, while the box depends on width.
      float bottomWing1 = bottom - 0.15f;
      float bottomWing2 = bottom - 0.3f;
      float topWing1 = top + 0.15f;
      float topWing2 = top + 0.3f;

      SetSegment(points, shapePointsConnected, 0, -0.4f, bottom, +0.4f, bottom, true);
      // Corner, then wing start, then wing tip, then back to the corner: only the middle of these
      // three segments is flagged connected.
      SetSegment(points, shapePointsConnected, 2, +0.4f, bottom, +0.70000005f, bottomWing1, false);
      SetSegment(points, shapePointsConnected, 4, +0.70000005f, bottomWing1, +1, bottomWing2, true);
      SetSegment(points, shapePointsConnected, 6, +1, bottomWing2, +0.4f, bottom, false);
      SetSegment(points, shapePointsConnected, 8, +0.4f, bottom, +0.4f, 0, true);
      SetSegment(points, shapePointsConnected, 10, +0.4f, 0, +0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 12, +0.70000005f, 0, +1, 0, true);
      SetSegment(points, shapePointsConnected, 14, +1, 0, +0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 16, +0.70000005f, 0, +0.4f, 0, false);
      SetSegment(points, shapePointsConnected, 18, +0.4f, 0, +0.4f, top, true);
      SetSegment(points, shapePointsConnected, 20, +0.4f, top, +0.70000005f, topWing1, false);
      SetSegment(points, shapePointsConnected, 22, +0.70000005f, topWing1, +1, topWing2, true);
      SetSegment(points, shapePointsConnected, 24, +1, topWing2, +0.4f, top, false);
      SetSegment(points, shapePointsConnected, 26, +0.4f, top, -0.4f, top, true);
      SetSegment(points, shapePointsConnected, 28, -0.4f, top, -0.70000005f, topWing1, false);
      SetSegment(points, shapePointsConnected, 30, -0.70000005f, topWing1, -1, topWing2, true);
      SetSegment(points, shapePointsConnected, 32, -1, topWing2, -0.4f, top, false);
      SetSegment(points, shapePointsConnected, 34, -0.4f, top, -0.4f, 0, true);
      SetSegment(points, shapePointsConnected, 36, -0.4f, 0, -0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 38, -0.70000005f, 0, -1, 0, true);
      SetSegment(points, shapePointsConnected, 40, -1, 0, -0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 42, -0.70000005f, 0, -0.4f, 0, false);
      SetSegment(points, shapePointsConnected, 44, -0.4f, 0, -0.4f, bottom, true);
      SetSegment(points, shapePointsConnected, 46, -0.4f, bottom, -0.70000005f, bottomWing1, false);
      SetSegment(points, shapePointsConnected, 48, -0.70000005f, bottomWing1, -1, bottomWing2, true);
      SetSegment(points, shapePointsConnected, 50, -1, bottomWing2, -0.4f, bottom, false);
      SetSegment(points, shapePointsConnected, 52, -0.4f, bottom, +0, bottom, true);
      SetSegment(points, shapePointsConnected, 54, +0, bottom, +0, -1, true);

      for (int i = 0; i < 56; i++)
      {
        points[i] = Vector2.TransformCoordinate(points[i], scale * rotationMatrix);
      }
    }

    /// <summary>
    /// Creates and returns a box shape with stems above and below, with specified dimensions.
    /// </summary>
    /// <param name="width">The width of the object.</param>
    /// <param name="height">The height of the object.</param>
    /// <param name="rotation">The rotation of the object in degrees.</param>
    /// <param name="points">The points used for drawing the shape.</param>
    /// <param name="shapePointsConnected">The way the points should be interpreted.</param>
    public static void CreateBoxDoubleStemShape(float width, float height, float rotation, out Vector2[] points, out bool[] shapePointsConnected)
    {
      // The box and side ticks are as in CreateBoxStemShape, with one stem rising from the top
      // edge to y = +1 and another falling from the bottom edge to y = −1, for 19 segments (38
      // entries).
      points = new Vector2[38];
      shapePointsConnected = new bool[38];

      Matrix scale = Matrix.Scaling(width / 2, height, 0);
      Matrix rotationMatrix = Matrix.RotationZ(-rotation * (float)System.Math.PI / 180f);

      float bottom = -(width / height / 4);
      float top = -bottom;
      float stemBottom = -1;
      float stemTop = 1;

      SetSegment(points, shapePointsConnected, 0, -0.4f, bottom, +0.4f, bottom, true);
      SetSegment(points, shapePointsConnected, 2, +0.4f, bottom, +0.4f, 0, true);
      SetSegment(points, shapePointsConnected, 4, +0.4f, 0, +0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 6, +0.70000005f, 0, +1, 0, true);
      SetSegment(points, shapePointsConnected, 8, +1, 0, +0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 10, +0.70000005f, 0, +0.4f, 0, false);
      SetSegment(points, shapePointsConnected, 12, +0.4f, 0, +0.4f, top, true);
      SetSegment(points, shapePointsConnected, 14, +0.4f, top, 0, top, true);
      SetSegment(points, shapePointsConnected, 16, 0, top, 0, stemTop, true);
      // Returning from the top of the upper stem to the box edge is flagged not connected, so the
      // path can carry on along the top edge from the point where the stem began.
      SetSegment(points, shapePointsConnected, 18, 0, stemTop, 0, top, false);
      SetSegment(points, shapePointsConnected, 20, 0, top, -0.4f, top, true);
      SetSegment(points, shapePointsConnected, 22, -0.4f, top, -0.4f, 0, true);
      SetSegment(points, shapePointsConnected, 24, -0.4f, 0, -0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 26, -0.70000005f, 0, -1, 0, true);
      SetSegment(points, shapePointsConnected, 28, -1, 0, -0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 30, -0.70000005f, 0, -0.4f, 0, false);
      SetSegment(points, shapePointsConnected, 32, -0.4f, 0, -0.4f, bottom, true);
      SetSegment(points, shapePointsConnected, 34, -0.4f, bottom, +0, bottom, true);
      SetSegment(points, shapePointsConnected, 36, +0, bottom, +0, stemBottom, true);

      for (int i = 0; i < 38; i++)
      {
        points[i] = Vector2.TransformCoordinate(points[i], scale * rotationMatrix);
      }
    }

    public static void CreateBoxDoubleStemWingsShape(float width, float height, float rotation, out Vector2[] points, out bool[] shapePointsConnected)
    {
      // Combines the corner wings of CreateBoxStemWingsShape with the upper and lower stems of
      // CreateBoxDoubleStemShape, for 31 segments (62 entries). The order of writes and the false
      // return segments follow the same pattern as those methods.
      points = new Vector2[62];
      shapePointsConnected = new bool[62];

      Matrix scale = Matrix.Scaling(width / 2, height, 0);
      Matrix rotationMatrix = Matrix.RotationZ(-rotation * (float)System.Math.PI / 180f);

      float bottom = -(width / height / 4);
      float top = -bottom;

      float bottomWing1 = bottom - 0.15f;
      float bottomWing2 = bottom - 0.3f;
      float topWing1 = top + 0.15f;
      float topWing2 = top + 0.3f;
      float stemBottom = -1;
      float stemTop = 1;

      SetSegment(points, shapePointsConnected, 0, -0.4f, bottom, +0.4f, bottom, true);
      SetSegment(points, shapePointsConnected, 2, +0.4f, bottom, +0.70000005f, bottomWing1, false);
      SetSegment(points, shapePointsConnected, 4, +0.70000005f, bottomWing1, +1, bottomWing2, true);
      SetSegment(points, shapePointsConnected, 6, +1, bottomWing2, +0.4f, bottom, false);
      SetSegment(points, shapePointsConnected, 8, +0.4f, bottom, +0.4f, 0, true);
      SetSegment(points, shapePointsConnected, 10, +0.4f, 0, +0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 12, +0.70000005f, 0, +1, 0, true);
      SetSegment(points, shapePointsConnected, 14, +1, 0, +0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 16, +0.70000005f, 0, +0.4f, 0, false);
      SetSegment(points, shapePointsConnected, 18, +0.4f, 0, +0.4f, top, true);
      SetSegment(points, shapePointsConnected, 20, +0.4f, top, +0.70000005f, topWing1, false);
      SetSegment(points, shapePointsConnected, 22, +0.70000005f, topWing1, +1, topWing2, true);
      SetSegment(points, shapePointsConnected, 24, +1, topWing2, +0.4f, top, false);
      SetSegment(points, shapePointsConnected, 26, +0.4f, top, +0, top, true);
      // The upper stem starts at the middle of the top edge, between the right and left halves of
      // that edge.
      SetSegment(points, shapePointsConnected, 28, +0, top, +0, stemTop, true);
      SetSegment(points, shapePointsConnected, 30, +0, stemTop, +0, top, false);
      SetSegment(points, shapePointsConnected, 32, +0, top, -0.4f, top, true);
      SetSegment(points, shapePointsConnected, 34, -0.4f, top, -0.70000005f, topWing1, false);
      SetSegment(points, shapePointsConnected, 36, -0.70000005f, topWing1, -1, topWing2, true);
      SetSegment(points, shapePointsConnected, 38, -1, topWing2, -0.4f, top, false);
      SetSegment(points, shapePointsConnected, 40, -0.4f, top, -0.4f, 0, true);
      SetSegment(points, shapePointsConnected, 42, -0.4f, 0, -0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 44, -0.70000005f, 0, -1, 0, true);
      SetSegment(points, shapePointsConnected, 46, -1, 0, -0.70000005f, 0, false);
      SetSegment(points, shapePointsConnected, 48, -0.70000005f, 0, -0.4f, 0, false);
      SetSegment(points, shapePointsConnected, 50, -0.4f, 0, -0.4f, bottom, true);
      SetSegment(points, shapePointsConnected, 52, -0.4f, bottom, -0.70000005f, bottomWing1, false);
      SetSegment(points, shapePointsConnected, 54, -0.70000005f, bottomWing1, -1, bottomWing2, true);
      SetSegment(points, shapePointsConnected, 56, -1, bottomWing2, -0.4f, bottom, false);
      SetSegment(points, shapePointsConnected, 58, -0.4f, bottom, +0, bottom, true);
      SetSegment(points, shapePointsConnected, 60, +0, bottom, +0, stemBottom, true);

      for (int i = 0; i < 62; i++)
      {
        points[i] = Vector2.TransformCoordinate(points[i], scale * rotationMatrix);
      }
    }


    /// <summary>
    /// Builds a closed polygonal circle plus one radial line, with every entry flagged connected.
    /// The circle radius is max(width, height)/4 and the line runs from the circle out to the full
    /// max(width, height). Example with width 8 and height 2: the radius basis is 8, segments = 4 +
    /// 2·⌊√16⌋ = 12, the circle radius is 2, and the output holds 24 circle entries plus 2 arrow
    /// entries.
    /// </summary>
    public static void CreateCircleArrowShape(float width, float height, float rotation, out Vector2[] points, out bool[] shapePointsConnected)
    {
      int index;

      float radiusX = System.Math.Max(width, height);
      float radiusY = radiusX;

      // The number of sides grows with the square root of the size, and the result is always even
      // and at least 4.
      int segments = 4 + 2 * (int)System.Math.Sqrt((double)(radiusY + radiusX));

      Vector2 unitPoint = new Vector2(1, 0);
      Matrix scale = Matrix.Scaling(radiusX / 4f, radiusY / 4f, 0);
      Matrix rot = Matrix.Identity;

      Vector2[] pts = new Vector2[segments];

      // Point k lies at angle k·2π/segments: the first point uses the identity rotation, and each
      // pass prepares the rotation for the next point.
      for (index = 0; index < segments; index++)
      {
        pts[index] = Vector2.TransformCoordinate(unitPoint, rot * scale);
        rot = Matrix.RotationZ((index + 1) * 2 * (float)System.Math.PI / segments);
      }

      // ToLineSegments closes the ring by pairing the last point with the first, which doubles the
      // number of entries.
      IList<Vector2> segmentPoints = ToLineSegments(pts);

      //Now for the arrow at the end
      rotation += 90;

      // Only the radial line is affected by the rotation; the quarter turn added just above shifts
      // where it points, and the circle is symmetric anyway.
      Matrix rotationMatrix = Matrix.RotationZ(-rotation * (float)System.Math.PI / 180f);
      // The unit point at x = 1 lands on the circle after the radiusX/4 scale. Changing it to x =
      // 4 makes the end point land at the full radiusX.
      Vector2 arrowStart = Vector2.TransformCoordinate(unitPoint, rotationMatrix * scale);
      unitPoint.X = 4;
      Vector2 arrowEnd = Vector2.TransformCoordinate(unitPoint, rotationMatrix * scale);

      segmentPoints.Add(arrowStart);
      segmentPoints.Add(arrowEnd);

      // The flags array is sized from the final list, so it covers both the circle and the arrow
      // entries.
      points = System.Linq.Enumerable.ToArray(segmentPoints);
      shapePointsConnected = new bool[segmentPoints.Count];

      for (int i = 0; i < shapePointsConnected.Length; i++)
      {
        shapePointsConnected[i] = true;
      }
    }


    /// <summary>
    /// Creates and returns a diamond shape with specified dimensions.
    /// </summary>
    /// <param name="width">The width of the object.</param>
    /// <param name="height">The height of the object.</param>
    /// <param name="rotation">The rotation of the object in degrees.</param>
    /// <param name="points">The points used for drawing the shape.</param>
    /// <param name="shapePointsConnected">The way the points should be interpreted.</param>
    public static void CreateDiamondShape(float width, float height, float rotation, out Vector2[] points, out bool[] shapePointsConnected)
    {
      // Builds a closed four-edge diamond (8 entries). The larger dimension is used for both axes,
      // so the diamond stays square before rotation. Example: width 10 and height 4 become 10 and
      // 10, the scale is 5, and the vertices land 4 units from the centre.
      points = new Vector2[8];
      shapePointsConnected = new bool[8];

      width = height = System.Math.Max(width, height);

      Matrix scale = Matrix.Scaling(width / 2, height / 2, 0);
      Matrix rotationMatrix = Matrix.RotationZ(-rotation * (float)System.Math.PI / 180f);

      // The edges go from bottom to right to top to left and back to bottom, each starting at the
      // previous edge's end.
      SetSegment(points, shapePointsConnected, 0, 0, -0.8f, +0.8f, 0, true);
      SetSegment(points, shapePointsConnected, 2, +0.8f, 0, 0, +0.8f, true);
      SetSegment(points, shapePointsConnected, 4, 0, +0.8f, -0.8f, 0, true);
      SetSegment(points, shapePointsConnected, 6, -0.8f, 0, 0, -0.8f, true);

      for (int i = 0; i < 8; i++)
      {
        points[i] = Vector2.TransformCoordinate(points[i], scale * rotationMatrix);
      }
    }

    /// <summary>
    /// Creates and returns a diamond shape with corner ticks with specified dimensions.
    /// </summary>
    /// <param name="width">The width of the object.</param>
    /// <param name="height">The height of the object.</param>
    /// <param name="rotation">The rotation of the object in degrees.</param>
    /// <param name="points">The points used for drawing the shape.</param>
    /// <param name="shapePointsConnected">The way the points should be interpreted.</param>
    public static void CreateDiamondWithTicksShape(float width, float height, float rotation, out Vector2[] points, out bool[] shapePointsConnected)
    {
      // Uses the same square diamond as CreateDiamondShape but splits each edge at its midpoint
      // (±0.4, ±0.4). There a diagonal tick is drawn outward from (±0.65, ±0.65) to (±1, ±1), for
      // 20 segments (40 entries).
      points = new Vector2[40];
      shapePointsConnected = new bool[40];

      width = height = System.Math.Max(width, height);

      Matrix scale = Matrix.Scaling(width / 2, height / 2, 0);
      Matrix rotationMatrix = Matrix.RotationZ(-rotation * (float)System.Math.PI / 180f);

      SetSegment(points, shapePointsConnected, 0, 0, -0.8f, +0.4f, -0.4f, true);
      // The move from the edge midpoint to the tick start and the return from the tick tip are
      // flagged not connected; the tick itself and both halves of the edge are connected.
      SetSegment(points, shapePointsConnected, 2, +0.4f, -0.4f, +0.65f, -0.65f, false);
      SetSegment(points, shapePointsConnected, 4, +0.65f, -0.65f, +1, -1, true);
      SetSegment(points, shapePointsConnected, 6, +1, -1, +0.4f, -0.4f, false);
      SetSegment(points, shapePointsConnected, 8, +0.4f, -0.4f, +0.8f, 0, true);
      SetSegment(points, shapePointsConnected, 10, +0.8f, 0, +0.4f, +0.4f, true);
      SetSegment(points, shapePointsConnected, 12, +0.4f, +0.4f, +0.65f, +0.65f, false);
      SetSegment(points, shapePointsConnected, 14, +0.65f, +0.65f, +1, +1, true);
      SetSegment(points, shapePointsConnected, 16, +1, +1, +0.4f, +0.4f, false);
      SetSegment(points, shapePointsConnected, 18, +0.4f, +0.4f, +0, +0.8f, true);
      SetSegment(points, shapePointsConnected, 20, +0, +0.8f, -0.4f, +0.4f, true);
      SetSegment(points, shapePointsConnected, 22, -0.4f, +0.4f, -0.65f, +0.65f, false);
      SetSegment(points, shapePointsConnected, 24, -0.65f, +0.65f, -1, +1, true);
      SetSegment(points, shapePointsConnected, 26, -1, +1, -0.4f, +0.4f, false);
      SetSegment(points, shapePointsConnected, 28, -0.4f, +0.4f, -0.8f, +0, true);
      SetSegment(points, shapePointsConnected, 30, -0.8f, +0, -0.4f, -0.4f, true);
      SetSegment(points, shapePointsConnected, 32, -0.4f, -0.4f, -0.65f, -0.65f, false);
      SetSegment(points, shapePointsConnected, 34, -0.65f, -0.65f, -1, -1, true);
      SetSegment(points, shapePointsConnected, 36, -1, -1, -0.4f, -0.4f, false);
      SetSegment(points, shapePointsConnected, 38, -0.4f, -0.4f, +0, -0.8f, true);

      for (int i = 0; i < 40; i++)
      {
        points[i] = Vector2.TransformCoordinate(points[i], scale * rotationMatrix);
      }
    }

    /// <summary>
    /// Turns n points into 2n entries that pair each point with the next, and the last point with
    /// the first. For example, [A, B, C] becomes A B, B C, C A. A single point is paired with
    /// itself, and an empty array gives an empty list.
    /// </summary>
    public static IList<Vector2> ToLineSegments(Vector2[] points)
    {
      List<Vector2> segments = new List<Vector2>();

      for (int i = 0; i < points.Length; i++)
      {
        segments.Add(points[i]);
        int next = i + 1;

        // Wrapping to index 0 is what closes the ring.
        if (next == points.Length)
        {
          next = 0;
        }

        segments.Add(points[next]);
      }

      return segments;
    }

    /// <summary>
    /// Converts lines into triangle vertices by calling mttwi once per segment with the same colour
    /// at both ends. With indices == null the points are used in order; otherwise each index entry
    /// selects a point. Line-list mode takes disjoint pairs (0,1), (2,3) and so on; strip mode
    /// takes overlapping pairs (0,1), (1,2) and so on.
    /// </summary>
    protected RD.VertexFormat[] CreateLineTriangles(Vector3[] points, uint[] indices, bool isLineList, SeriesForPopulating.GaugeStyle style, int lineWidth, int color)
    {
      List<RD.VertexFormat> triangles = null;
      float segmentOffset = 0;
      int segmentIndex = 0;
      bool isFirst = true;

      if (indices == null)
      {
        int count = points.Length;
        // The capacity is only an initial size for the list; the list still grows if the segments
        // return more vertices.
        triangles = new List<RD.VertexFormat>(count * lineWidth * 4);

        if (isLineList)
        {
          // Integer division drops a trailing unpaired point, so five points make two segments.
          for (int index = 0; index < (count / 2); index++)
          {
            Vector3 startPoint = points[index * 2];
            Vector3 endPoint = points[index * 2 + 1];

            var segment = mttwi(startPoint, endPoint, style, lineWidth, color, color,
                                   ref segmentOffset, ref segmentIndex, ref isFirst);
            triangles.AddRange(segment);

            // The three ref values are reset after every pair, so each list segment starts fresh.
            // In strip mode they are left to carry from one segment to the next.
            segmentOffset = 0;
            segmentIndex = 0;
            isFirst = true;
          }
        }
        else
        {
          // A strip of n points has n − 1 segments; zero or one point produces an empty array.
          for (int index = 0; index < (count - 1); index++)
          {
            Vector3 startPoint = points[index];
            Vector3 endPoint = points[index + 1];

            var segment = mttwi(startPoint, endPoint, style, lineWidth, color, color,
                                   ref segmentOffset, ref segmentIndex, ref isFirst);
            triangles.AddRange(segment);
          }
        }
      }
      else
      {
        // Indices are cast to int before indexing, and each must be a valid position in points.
        int count = indices.Length;
        triangles = new List<RD.VertexFormat>(count * lineWidth * 4);

        if (isLineList)
        {
          for (int index = 0; index < (count / 2); index++)
          {
            Vector3 startPoint = points[(int)indices[index * 2]];
            Vector3 endPoint = points[(int)indices[index * 2 + 1]];

            var segment = mttwi(startPoint, endPoint, style, lineWidth, color, color,
                                   ref segmentOffset, ref segmentIndex, ref isFirst);
            triangles.AddRange(segment);

            segmentOffset = 0;
            segmentIndex = 0;
            isFirst = true;
          }
        }
        else
        {
          for (int index = 0; index < (count - 1); index++)
          {
            Vector3 startPoint = points[(int)indices[index]];
            Vector3 endPoint = points[(int)indices[index + 1]];

            var segment = mttwi(startPoint, endPoint, style, lineWidth, color, color,
                                   ref segmentOffset, ref segmentIndex, ref isFirst);
            triangles.AddRange(segment);
          }
        }
      }

      return triangles.ToArray();
    }

    /// <summary>
    /// Same walk as the single-colour overload, but each segment gets its own start and end
    /// colours. The colours are indexed by the same loop position as the points or indices, so when
    /// indices are supplied, colors must be as long as the index array, not the point array.
    /// </summary>
    protected RD.VertexFormat[] CreateLineTriangles(Vector3[] points, uint[] indices, bool isLineList, SeriesForPopulating.GaugeStyle style, int lineWidth, int[] colors)
    {
      List<RD.VertexFormat> triangles = null;
      float segmentOffset = 0;
      int segmentIndex = 0;
      bool isFirst = true;

      if (indices == null)
      {
        int count = points.Length;
        triangles = new List<RD.VertexFormat>(count * lineWidth * 4);

        if (isLineList)
        {
          for (int index = 0; index < (count / 2); index++)
          {
            Vector3 startPoint = points[index * 2];
            Vector3 endPoint = points[index * 2 + 1];

            // The pair at positions 2k and 2k+1 gives the colours at both ends of the kth list
            // segment.
            var segment = mttwi(startPoint, endPoint, style, lineWidth, colors[index * 2], colors[index * 2 + 1],
                                         ref segmentOffset, ref segmentIndex, ref isFirst);
            triangles.AddRange(segment);

            segmentOffset = 0;
            segmentIndex = 0;
            isFirst = true;
          }
        }
        else
        {
          for (int index = 0; index < (count - 1); index++)
          {
            Vector3 startPoint = points[index];
            Vector3 endPoint = points[index + 1];

            // In strip mode each inner point's colour serves as the end of one segment and the
            // start of the next.
            var segment = mttwi(startPoint, endPoint, style, lineWidth, colors[index], colors[index + 1],
                                         ref segmentOffset, ref segmentIndex, ref isFirst);
            triangles.AddRange(segment);
          }
        }
      }
      else
      {
        int count = indices.Length;
        triangles = new List<RD.VertexFormat>(count * lineWidth * 4);

        if (isLineList)
        {
          for (int index = 0; index < (count / 2); index++)
          {
            Vector3 startPoint = points[(int)indices[index * 2]];
            Vector3 endPoint = points[(int)indices[index * 2 + 1]];

            // Here the colour is taken by position in indices, not by the point index stored
            // there.
            var segment = mttwi(startPoint, endPoint, style, lineWidth, colors[index * 2], colors[index * 2 + 1],
                                         ref segmentOffset, ref segmentIndex, ref isFirst);
            triangles.AddRange(segment);

            segmentOffset = 0;
            segmentIndex = 0;
            isFirst = true;
          }
        }
        else
        {
          for (int index = 0; index < (count - 1); index++)
          {
            Vector3 startPoint = points[(int)indices[index]];
            Vector3 endPoint = points[(int)indices[index + 1]];

            // Colour lookup again follows the position in indices, so two index entries that refer
            // to the same point can still have different colours.
            var segment = mttwi(startPoint, endPoint, style, lineWidth, colors[index], colors[index + 1],
                                         ref segmentOffset, ref segmentIndex, ref isFirst);
            triangles.AddRange(segment);
          }
        }
      }

      return triangles.ToArray();
    }

    /// <summary>
    /// Unpacks a colour laid out as alpha, red, green, blue from the high byte to the low byte. The
    /// mask after each shift removes the sign bits that an arithmetic shift brings in when alpha is
    /// 128 or more and the int is negative. Example: 0x80FF0000 gives A ≈ 0.502, R = 1, G = 0 and B
    /// = 0.
    /// </summary>
    protected static RawColor4 IntToRawColor4(int color)
    {
      return new RawColor4
      {
        B = (color & 255) / 255f,
        G = ((color >> 8) & 255) / 255f,
        R = ((color >> 16) & 255) / 255f,
        A = ((color >> 24) & 255) / 255f
      };
    }

    /// <summary>
    /// Packs channels back into the ARGB layout that IntToRawColor4 reads. Each channel is
    /// truncated rather than rounded, so 0.5 gives 127, and the bytes never overlap, so the
    /// additions act like bitwise OR. A channel outside 0–1 wraps through the mask: for example 1.2
    /// gives 306, which masks to 50.
    /// </summary>
    internal static int RawColor4ToInt(RawColor4 color)
    {
      return ((int)(255.0f * color.B) & 255)
           + ((((int)(255.0f * color.G)) & 255) << 8)
           + ((((int)(255.0f * color.R)) & 255) << 16)
           + ((((int)(255.0f * color.A)) & 255) << 24);
    }

    /// <summary>
    /// Blends every channel, alpha included, linearly in float space and then packs the result.
    /// Example: 0xFF000000 to 0xFFFFFFFF at ratio 0.5 gives 127.5 per colour channel, which
    /// truncates to 0xFF7F7F7F. Ratios outside 0–1 are not clamped and wrap as described for
    /// RawColor4ToInt.
    /// </summary>
    protected int InterpolateColor(int startColor, int endColor, float ratio)
    {
      RawColor4 sPt = IntToRawColor4(startColor);
      RawColor4 ePt = IntToRawColor4(endColor);

      RawColor4 result = new RawColor4();
      result.R = sPt.R + (ePt.R - sPt.R) * ratio;
      result.G = sPt.G + (ePt.G - sPt.G) * ratio;
      result.B = sPt.B + (ePt.B - sPt.B) * ratio;
      result.A = sPt.A + (ePt.A - sPt.A) * ratio;

      return RawColor4ToInt(result);
    }

    /// <summary>
    /// Plain linear interpolation with no clamping: start 10, end 20 and ratio 0.25 give 12.5, and
    /// ratio 1.5 gives 25.
    /// </summary>
    protected float Interpolate(float start, float end, float ratio)
    {
      return start + (end - start) * ratio;
    }

  } // RenderingEngineBase class
} // namespace
